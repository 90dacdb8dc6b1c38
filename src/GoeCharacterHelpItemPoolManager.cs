using UnityEngine;

/// <summary>
/// Pool of the character help items (GoeCharacterHelpItem), reused instead of rebuilt.
/// </summary>
public class GoeCharacterHelpItemPoolManager : GoeMenuPoolManager<GoeCharacterHelpItemPoolManager>
{
	public GameObject HelpItemPrefab;

	public GameObject CreateHelpItem()
	{
		return CreateMenu(HelpItemPrefab);
	}

	public void RecycleHelpItem(GameObject menu)
	{
		RecycleMenu(menu);
	}
}
