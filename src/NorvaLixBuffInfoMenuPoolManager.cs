using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of the battle pause menu buff rows (NorvaLixBuffInfoMenu), reused instead of rebuilt.
/// </summary>
public class NorvaLixBuffInfoMenuPoolManager : MonoBehaviour
{
	private static NorvaLixBuffInfoMenuPoolManager instance = null;

	public static NorvaLixBuffInfoMenuPoolManager Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(NorvaLixBuffInfoMenuPoolManager)) as NorvaLixBuffInfoMenuPoolManager;
			}
			return instance;
		}
	}

	public GameObject BuffInfoMenuPrefab;

	// ゲームオブジェクトのプールリスト
	private List<GameObject> PoolList = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public GameObject CreateBattleBuffInfoMenu()
	{
		GameObject menu = null;
		// An empty pool makes a new instance; otherwise the oldest pooled entry is reused first.
		if (PoolList.Count <= 0)
		{
			if (BuffInfoMenuPrefab == null) return null;
			menu = (GameObject)Instantiate(BuffInfoMenuPrefab);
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
	public void RecycleBattleBuffInfoMenu(GameObject menu)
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
