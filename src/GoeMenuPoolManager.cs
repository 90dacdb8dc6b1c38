using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The list rows' pools: a row is made from the prefab while the pool is empty, otherwise the oldest
/// pooled one is handed out again; a returned row is kept inactive under the pool. Each pool is the
/// scene's one T, found as its Instance.
/// </summary>
public abstract class GoeMenuPoolManager<T> : MonoBehaviour where T : GoeMenuPoolManager<T>
{
	private static T instance = null;

	public static T Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(T)) as T;
			}
			return instance;
		}
	}

	// ゲームオブジェクトのプールリスト
	private List<GameObject> PoolList = new List<GameObject>();

	void Awake()
	{
		instance = (T)this;
	}

	/// <summary>
	/// A row under <paramref name="parent"/> (the pool when null), active as asked; null without a prefab.
	/// </summary>
	protected GameObject CreateMenu(GameObject prefab, Transform parent = null, bool active = true)
	{
		GameObject menu = null;
		// An empty pool makes a new instance; otherwise the oldest pooled entry is reused first.
		if (PoolList.Count <= 0)
		{
			if (prefab == null) return null;
			menu = Instantiate(prefab);
			menu.transform.parent = transform;
			menu.transform.localScale = Vector3.one;
		}
		else
		{
			menu = PoolList[0];
			PoolList.RemoveAt(0);
		}
		if (parent != null)
		{
			menu.transform.parent = parent;
		}
		menu.SetActive(active);

		return menu;
	}

	/// <summary>
	/// メニュー破棄
	/// </summary>
	protected void RecycleMenu(GameObject menu)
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
