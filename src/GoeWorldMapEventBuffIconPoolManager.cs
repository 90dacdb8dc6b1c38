using UnityEngine;

/// <summary>
/// Pool of the world map event buff icons (GoeWorldMapEventBuffIcon), reused instead of rebuilt.
/// </summary>
public class GoeWorldMapEventBuffIconPoolManager : GoeMenuPoolManager<GoeWorldMapEventBuffIconPoolManager>
{
	public GameObject EventBuffIconPrefab;

	public GameObject CreateWorldMapEventBuffIcon()
	{
		return CreateMenu(EventBuffIconPrefab);
	}

	public void RecycleWorldMapEventBuffIcon(GameObject menu)
	{
		RecycleMenu(menu);
	}
}
