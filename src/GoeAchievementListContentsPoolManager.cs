using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of the achievement list rows (GoeAchievementListContents), reused instead of rebuilt. A row is handed out under the given parent, shown or hidden as asked.
/// </summary>
public class GoeAchievementListContentsPoolManager : MonoBehaviour
{
	private static GoeAchievementListContentsPoolManager instance = null;

	public static GoeAchievementListContentsPoolManager Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeAchievementListContentsPoolManager)) as GoeAchievementListContentsPoolManager;
			}
			return instance;
		}
	}

	public GameObject AchievementListContentsPrefab;

	// ゲームオブジェクトのプールリスト
	private List<GameObject> PoolList = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public GameObject CreateAchievementListContents(Transform parent, bool active)
	{
		GameObject menu = null;
		// An empty pool makes a new instance; otherwise the oldest pooled entry is reused first.
		if (PoolList.Count <= 0)
		{
			if (AchievementListContentsPrefab == null) return null;
			menu = (GameObject)Instantiate(AchievementListContentsPrefab);
			menu.transform.parent = transform;
			menu.transform.localScale = Vector3.one;
		}
		else
		{
			menu = PoolList[0];
			PoolList.RemoveAt(0);
		}
		menu.transform.parent = parent;
		menu.SetActive(active);

		return menu;
	}

	/// <summary>
	/// メニュー破棄
	/// </summary>
	public void RecycleAchievementListContents(GameObject menu)
	{
		if (menu == null)
		{
			return;
		}

		// A second return of the same object is refused, so it is never handed out twice.
		if (PoolList.IndexOf(menu) != -1)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("Double destruction of the menu !!");
			}
			return;
		}

		PoolList.Add(menu);
		menu.transform.parent = transform;
		menu.transform.localRotation = Quaternion.identity;
		menu.SetActive(false);
	}
}
