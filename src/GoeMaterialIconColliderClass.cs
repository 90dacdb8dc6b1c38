using UnityEngine;

/// <summary>
/// A material icon's collider in the mix check, by material item.
/// </summary>
[System.Serializable]
public class GoeMaterialIconColliderClass
{
	public int itemId;
	public BoxCollider collider;
}
