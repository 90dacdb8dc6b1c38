using UnityEngine;

/// <summary>
/// A group of colliders switched on and off together (the taps of one panel).
/// </summary>
public class GoeUtilCollider : MonoBehaviour
{
	public BoxCollider[] boxColliderList = new BoxCollider[0];

	/// <summary>
	/// Empty slots are skipped.
	/// </summary>
	public void SetAllEnabled(bool flag)
	{
		foreach (BoxCollider box in boxColliderList)
		{
			if (box != null)
			{
				box.enabled = flag;
			}
		}
	}
}
