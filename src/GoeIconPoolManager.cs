using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of item icons (GoeItemIcon), reused instead of rebuilt. An icon is handed out under the
/// given parent, initialised with the item, level and counts asked for; returned icons are erased
/// and hidden under this object.
/// </summary>
public class GoeIconPoolManager : MonoBehaviour
{
	private static GoeIconPoolManager instance = null;

	public static GoeIconPoolManager Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeIconPoolManager)) as GoeIconPoolManager;
			}
			return instance;
		}
	}

	public GameObject ItemIconPrefab;

	// アイコンのプールリスト
	private List<GameObject> ItemIconPoolList = new List<GameObject>();

	// プールから再利用されたアイコン(Startは済んでいる)
	private HashSet<GameObject> reusedIcons = new HashSet<GameObject>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// アイコン生成
	/// </summary>
	public GameObject CreateItemIcon(int id, bool anime, bool newicon, int level, int have, int use, bool _point, Transform parent)
	{
		return CreateItemIcon(id, anime, newicon, level, have, use, _point, parent, false, false);
	}

	/// <summary>
	/// アイコン生成(経験値表示、ターゲット表示つき)
	/// </summary>
	public GameObject CreateItemIcon(int id, bool anime, bool newicon, int level, int have, int use, bool _point, Transform parent, bool exp, bool targetItem)
	{
		GoeItemIcon icon = PopIcon(parent);
		if (icon == null) return null;

		icon.Init(id, anime, newicon, level, have, use, _point, true, exp, targetItem);
		return DrawIcon(icon);
	}

	/// <summary>
	/// アイコン生成(宝箱の種類つき)
	/// </summary>
	public GameObject CreateItemIcon(int id, bool anime, bool newicon, int level, int have, int use, bool _point, Transform parent, NorvaLix.DropItemType[] boxType)
	{
		GoeItemIcon icon = PopIcon(parent);
		if (icon == null) return null;

		icon.Init(id, anime, newicon, level, have, use, _point, true, false, false, boxType);
		return DrawIcon(icon);
	}

	/// <summary>
	/// アイコン生成(宝箱の種類ひとつ)
	/// </summary>
	public GameObject CreateItemIcon(int id, bool anime, bool newicon, int level, int have, int use, bool _point, Transform parent, int boxType)
	{
		GoeItemIcon icon = PopIcon(parent);
		if (icon == null) return null;

		icon.InitBase(id, anime, newicon, level, have, use, _point, true, false, false, (NorvaLix.DropItemType)boxType);
		return DrawIcon(icon);
	}

	/// <summary>
	/// アイコン生成(所持数と使用数は常に表示)
	/// </summary>
	public GameObject CreateItemIconBase(int id, bool anime, bool newicon, int level, int have, int use, bool exp, Transform parent, bool targetItem)
	{
		GoeItemIcon icon = PopIcon(parent);
		if (icon == null) return null;

		icon.InitBase(id, anime, newicon, level, have, use, false, false, exp, targetItem, NorvaLix.DropItemType.None);
		return DrawIcon(icon);
	}

	/// <summary>
	/// An empty pool makes a new icon (drawn by its Start); otherwise the oldest pooled one is reused.
	/// </summary>
	private GoeItemIcon PopIcon(Transform parent)
	{
		GameObject obj = null;
		if (ItemIconPoolList.Count <= 0)
		{
			if (ItemIconPrefab == null) return null;
			obj = Instantiate(ItemIconPrefab);
		}
		else
		{
			obj = ItemIconPoolList[0];
			ItemIconPoolList.RemoveAt(0);
		}

		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.SetActive(true);

		GoeItemIcon icon = obj.GetComponent<GoeItemIcon>();
		if (icon == null)
		{
			RecycleItemIcon(obj);
		}
		return icon;
	}

	/// <summary>
	/// A reused icon has run its Start already, so it is drawn here.
	/// </summary>
	private GameObject DrawIcon(GoeItemIcon icon)
	{
		if (reusedIcons.Remove(icon.gameObject))
		{
			icon.changeComit(false);
		}
		return icon.gameObject;
	}

	/// <summary>
	/// アイコン破棄
	/// </summary>
	public void RecycleItemIcon(GameObject icon)
	{
		if (icon == null)
		{
			return;
		}

		// A second return of the same icon is refused, so it is never handed out twice.
		if (ItemIconPoolList.IndexOf(icon) != -1)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("Double destruction of the icon !!");
			}
			return;
		}

		GoeItemIcon script = icon.GetComponent<GoeItemIcon>();
		if (script != null)
		{
			script.AllErase();
			reusedIcons.Add(icon);
		}

		ItemIconPoolList.Add(icon);
		icon.transform.parent = transform;
		icon.transform.localRotation = Quaternion.identity;
		icon.SetActive(false);
	}
}
