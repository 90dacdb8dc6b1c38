using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of the casino prize rows (GoeCasinoPrizeInfoMenu), reused instead of rebuilt. A row is handed out under the given parent, showing the given prize.
/// </summary>
public class GoeCasinoPrizeInfoMenuPoolManager : MonoBehaviour
{
	private static GoeCasinoPrizeInfoMenuPoolManager instance = null;

	public static GoeCasinoPrizeInfoMenuPoolManager Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeCasinoPrizeInfoMenuPoolManager)) as GoeCasinoPrizeInfoMenuPoolManager;
			}
			return instance;
		}
	}

	public GameObject PrizeInfoMenuPrefab;

	// ゲームオブジェクトのプールリスト
	private List<GameObject> PoolList = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public GameObject CreatePrizeInfoMenu(PrizeInfo info, Transform parent, GoeCasinoPrizeExChange scene)
	{
		GameObject menu = null;
		// An empty pool makes a new instance; otherwise the oldest pooled entry is reused first.
		if (PoolList.Count <= 0)
		{
			if (PrizeInfoMenuPrefab == null) return null;
			menu = (GameObject)Instantiate(PrizeInfoMenuPrefab);
			menu.transform.parent = transform;
			menu.transform.localScale = Vector3.one;
		}
		else
		{
			menu = PoolList[0];
			PoolList.RemoveAt(0);
		}
		menu.transform.parent = parent;
		menu.SetActive(true);
		GoeCasinoPrizeInfoMenu script = menu.GetComponent<GoeCasinoPrizeInfoMenu>();
		if (script != null)
		{
			script.SetIcon(info, scene);
		}

		return menu;
	}

	/// <summary>
	/// メニュー破棄
	/// </summary>
	public void RecyclePrizeInfoMenuIcon(GameObject menu)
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
