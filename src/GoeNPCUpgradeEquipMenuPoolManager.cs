using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of the member rows (BriterenNPCUpgradeEquipMenu), reused instead of rebuilt. A row is handed out under the given parent.
/// </summary>
public class GoeNPCUpgradeEquipMenuPoolManager : MonoBehaviour
{
	private static GoeNPCUpgradeEquipMenuPoolManager instance = null;

	public static GoeNPCUpgradeEquipMenuPoolManager Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeNPCUpgradeEquipMenuPoolManager)) as GoeNPCUpgradeEquipMenuPoolManager;
			}
			return instance;
		}
	}

	public GameObject NPCUpgradeEquipMenuPrefab;

	// ゲームオブジェクトのプールリスト
	private List<GameObject> PoolList = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public GameObject CreateNPCUpgradeEquipMenu(Transform parent)
	{
		GameObject menu = null;
		// An empty pool makes a new instance; otherwise the oldest pooled entry is reused first.
		if (PoolList.Count <= 0)
		{
			if (NPCUpgradeEquipMenuPrefab == null) return null;
			menu = (GameObject)Instantiate(NPCUpgradeEquipMenuPrefab);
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

		return menu;
	}

	/// <summary>
	/// メニュー破棄
	/// </summary>
	public void RecycleNPCUpgradeEquipMenu(GameObject menu)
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
