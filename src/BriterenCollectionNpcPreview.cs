using UnityEngine;

/// <summary>
/// A collection companion's preview; ObjectSkillPreview is its skill preview while one shows.
/// </summary>
public class BriterenCollectionNpcPreview : MonoBehaviour
{
	[HideInInspector]
	public GameObject ObjectSkillPreview = null;
}
