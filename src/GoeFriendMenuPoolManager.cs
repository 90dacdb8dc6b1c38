using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of the friend list rows (GoeFriendMenu), reused instead of rebuilt.
/// </summary>
public class GoeFriendMenuPoolManager : MonoBehaviour
{
	private static GoeFriendMenuPoolManager instance = null;

	public static GoeFriendMenuPoolManager Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeFriendMenuPoolManager)) as GoeFriendMenuPoolManager;
			}
			return instance;
		}
	}

	public GameObject FriendMenuPrefab;

	// ゲームオブジェクトのプールリスト
	private List<GameObject> PoolList = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public GameObject CreateFriendMenu()
	{
		GameObject menu = null;
		// An empty pool makes a new instance; otherwise the oldest pooled entry is reused first.
		if (PoolList.Count <= 0)
		{
			if (FriendMenuPrefab == null) return null;
			menu = (GameObject)Instantiate(FriendMenuPrefab);
			menu.transform.parent = transform;
			menu.transform.localScale = Vector3.one;
		}
		else
		{
			menu = PoolList[0];
			PoolList.RemoveAt(0);
		}
		menu.SetActive(true);

		return menu;
	}

	/// <summary>
	/// メニュー破棄
	/// </summary>
	public void RecycleFriendMenuIcon(GameObject menu)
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
