using UnityEngine;

/// <summary>
/// Pool of the achievement list rows (GoeAchievementListContents), reused instead of rebuilt. A row is handed out under the given parent, shown or hidden as asked.
/// </summary>
public class GoeAchievementListContentsPoolManager : GoeMenuPoolManager<GoeAchievementListContentsPoolManager>
{
	public GameObject AchievementListContentsPrefab;

	public GameObject CreateAchievementListContents(Transform parent, bool active)
	{
		return CreateMenu(AchievementListContentsPrefab, parent, active);
	}

	public void RecycleAchievementListContents(GameObject menu)
	{
		RecycleMenu(menu);
	}
}
