using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of the character help items (GoeCharacterHelpItem), reused instead of rebuilt.
/// </summary>
public class GoeCharacterHelpItemPoolManager : MonoBehaviour
{
	private static GoeCharacterHelpItemPoolManager instance = null;

	public static GoeCharacterHelpItemPoolManager Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeCharacterHelpItemPoolManager)) as GoeCharacterHelpItemPoolManager;
			}
			return instance;
		}
	}

	public GameObject HelpItemPrefab;

	// ゲームオブジェクトのプールリスト
	private List<GameObject> PoolList = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public GameObject CreateHelpItem()
	{
		GameObject menu = null;
		// An empty pool makes a new instance; otherwise the oldest pooled entry is reused first.
		if (PoolList.Count <= 0)
		{
			if (HelpItemPrefab == null) return null;
			menu = (GameObject)Instantiate(HelpItemPrefab);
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
	public void RecycleHelpItem(GameObject menu)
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
