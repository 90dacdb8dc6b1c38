/*
 * Lays out a scrolling grid of collection icons and routes taps on them. CreateIconList stores the
 * entry list, may add an attribute plate for weapon lists, and builds plain icons right away
 * unless isItem is set; item grids are built later by CreateItemIcon, which takes pooled icons a
 * few per frame. ProcessStart decides whether the scroll bar is needed from IconCount, so it
 * belongs after the icons are built. SceneTap records when and where a press began, so IconClick
 * can accept only short, still taps, and RecycleItemIcon stops the builder and returns its icons
 * to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeCollectionFrameControl : MonoBehaviour
{
	public GameObject iconPrefab;

	public GameObject iconListTop;

	public GameObject ZokuseiPlatePrefab;

	public GoeRangeSpecification Range;

	public UIScrollBar ScrollBar;

	public GoeScrollBarController ScrollBarController;

	public UISlicedSprite SlicedSpriteScrollBarFor;

	public UISlicedSprite SlicedSpriteScrollBarBack;

	public GoeCollectionListControl CollectionListControl;

	public int rowMaxNum;

	public int columnMaxNum;

	public float intervalRowPosition;

	public float intervalColumnPosition;

	/// <summary>
	/// Set when the attribute plate is shown; it moves every icon row down by 65 units to make
	/// room.
	/// </summary>
	private bool openRank6;

	/// <summary>
	/// Pooled icons created by CreateItemIcon, kept so RecycleItemIcon can return them.
	/// </summary>
	private ArrayList IconObjectList = new ArrayList();

	/// <summary>
	/// Inventory entries keyed by item ID, which IconClick looks up from the tapped icon's iconId.
	/// </summary>
	private Hashtable IconDataList = new Hashtable();

	/// <summary>
	/// Limits for IconClick: a press-to-click time in seconds and a pointer travel distance in
	/// screen pixels.
	/// </summary>
	public float tapApprovalTime;

	public float tapApprovalDistance;

	private Vector3 pressPosition;

	private List<GoeCollectionObjectInfo> InfoList;

	public GameObject TopObject { get; set; }

	private int IconCount { get; set; }

	private Vector3 StartListPos { get; set; }

	private float pressTime { get; set; }

	public void Awake()
	{
		StartListPos = iconListTop.transform.localPosition;
	}

	public void ProcessStart()
	{
		// A grid with fewer icons than one full page hides the scroll bar; exactly a page's worth
		// still takes the scrolling path.
		if (IconCount < rowMaxNum * columnMaxNum)
		{
			ScrollBar.enabled = false;
			ScrollBarController.enabled = false;
			SlicedSpriteScrollBarFor.enabled = false;
			SlicedSpriteScrollBarBack.enabled = false;
		}
		else
		{
			iconListTop.transform.localPosition = StartListPos;
			ScrollBar.scrollValue = 0f;
			// One more row than the whole rows, e.g. 23 icons at 5 per row gives 23 / 5 + 1 = 5.
			int divcount = IconCount / rowMaxNum + 1;
			ScrollBarController.SetScrollBar(iconListTop.transform, ScrollBar, columnMaxNum, divcount, false, Range.GetLimitPos(false));
			ScrollBar.gameObject.SetActiveRecursively(state: true);
		}
	}

	public void CreateIconList(List<GoeCollectionObjectInfo> listObject, bool isItem)
	{
		if (listObject == null || listObject.Count <= 0)
		{
			return;
		}
		InfoList = listObject;
		GoeCollectionObjectInfo goeCollectionObjectInfo = listObject[0];
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		openRank6 = false;
		// Only the first entry's category decides whether the plate is shown.
		if (ZokuseiPlatePrefab != null && GoeGenericFunction.Instance.CheckOpenRank6() && GoeGenericFunction.Instance.WeaponCategoryCheck(tableData.GetIntFromId(goeCollectionObjectInfo.dataId, "category")))
		{
			openRank6 = true;
			GameObject icon = Object.Instantiate(ZokuseiPlatePrefab);
			icon.transform.parent = Range.transform;
			icon.transform.localScale = Vector3.one;
			// The plate's x depends on row width, 320 for five-wide grids and 160 otherwise.
			if (rowMaxNum == 5)
			{
				icon.transform.localPosition = new Vector3(320f, 40f, -200f);
			}
			else
			{
				icon.transform.localPosition = new Vector3(160f, 40f, -200f);
			}
			GoeZokuseiPlate zokuseiPlate = icon.GetComponent<GoeZokuseiPlate>();
			zokuseiPlate.SetZokusei(tableData.GetIntFromId(goeCollectionObjectInfo.dataId, "category"));
		}
		if (isItem)
		{
			// Item lists stop after the plate; CreateItemIconStart builds their icons from
			// InfoList.
			return;
		}
		int index = 0;
		while (index < listObject.Count)
		{
			// Index to grid: column is index % rowMaxNum and row index / rowMaxNum, e.g. index 7 with
			// 5 per row sits at column 2, row 1.
			float x = intervalRowPosition * (index % rowMaxNum);
			float y = intervalColumnPosition * (index / rowMaxNum);
			if (openRank6)
			{
				y -= 65f;
			}
			GameObject icon = Object.Instantiate(iconPrefab);
			icon.transform.parent = iconListTop.transform;
			icon.transform.localPosition = new Vector3(x, y, 0f);
			icon.transform.localRotation = Quaternion.identity;
			icon.transform.localScale = Vector3.one;
			GoeCollectionIconControl iconControl = icon.GetComponent<GoeCollectionIconControl>();
			iconControl.TopObject = TopObject;
			if (CollectionListControl != null)
			{
				iconControl.CollectionListControl = CollectionListControl;
			}
			iconControl.SettingIconList(listObject[index]);
			index++;
		}
		IconCount = index;
		// The range component is set up only once icons exist, with this class's RangeCallBack as
		// its callback.
		if (IconCount > 0)
		{
			CallBack.RangeCallBack cb = RangeCallBack;
			Range.cb = cb;
			Range.StopCheckRange = false;
			Range.ResetOriginPos();
			Range.SetLimitClear();
			Range.SetLimitPos();
		}
	}

	public void CreateItemIconStart()
	{
		StartCoroutine("CreateItemIcon");
	}

	/// <summary>
	/// Needs InfoList from CreateIconList first. Range checks pause while the list is reset to its
	/// start position and limits are set from the first and last icon positions with a 115 unit
	/// margin.
	/// </summary>
	public IEnumerator CreateItemIcon()
	{
		if (InfoList.Count > 0)
		{
			Range.StopCheckRange = true;
			iconListTop.transform.localPosition = StartListPos;
			int cnt = InfoList.Count;
			Vector3[] limit = new Vector3[4];
			limit[0] = CreateIconPosition(0, bOpenRank6: false);
			limit[1] = CreateIconPosition(cnt - 1, openRank6);
			limit[2] = CreateIconPosition(cnt - 1, openRank6);
			limit[3] = CreateIconPosition(0, bOpenRank6: false);
			Range.SetLimitClear();
			Range.SetLimitPos(limit, 115f, 115f);
			CallBack.RangeCallBack cb = RangeCallBack;
			Range.cb = cb;
			Range.StopCheckRange = false;
		}
		IconObjectList.Clear();
		IconDataList.Clear();
		int count = 0;
		int icnt = 0;
		while (count < InfoList.Count)
		{
			GoeCollectionObjectInfo Info = InfoList[count];
			GameObject go;
			// Owned entries get their real item icon and a click handler; others get an item ID 0
			// placeholder that reacts only to presses.
			if (Info.possessionFlag)
			{
				GoeInventoryInfo goeInventoryInfo = Info.dataObject as GoeInventoryInfo;
				go = GoeIconPoolManager.Instance.CreateItemIcon(goeInventoryInfo.itemId, false, false, goeInventoryInfo.itemLevel, -1, -1, false, iconListTop.transform);
				// A repeated item ID overwrites the earlier entry, so the later one wins.
				IconDataList[goeInventoryInfo.itemId] = goeInventoryInfo;
			}
			else
			{
				go = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, iconListTop.transform);
			}
			if (go != null)
			{
				go.transform.localPosition = CreateIconPosition(count, openRank6);
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
				GoeItemIcon Scr = go.GetComponent<GoeItemIcon>();
				Scr.DisableZIcon();
				Scr.SetIconDown(base.gameObject, "SceneTap");
				Scr.SetDisableAllText();
				if (Info.possessionFlag)
				{
					Scr.SetIconClick(base.gameObject, "IconClick");
				}
				IconObjectList.Add(go);
			}
			icnt++;
			// Yields after each batch, so with a batch size of 10, 25 icons pause after the 10th
			// and 20th and finish on the third frame.
			if (icnt >= GoeDynamicStatusManager.Instance.CreateIconCount)
			{
				icnt = 0;
				yield return new WaitForEndOfFrame();
			}
			count++;
		}
		IconCount = count;
	}

	/// <summary>
	/// Matches the grid in CreateIconList but adds 10 to x and puts icons at z -250; for count 12
	/// with 5 per row, x = 2 * intervalRowPosition + 10 and y = 2 * intervalColumnPosition.
	/// </summary>
	private Vector3 CreateIconPosition(int count, bool bOpenRank6)
	{
		Vector3 result = Vector3.zero;
		float x = intervalRowPosition * (count % rowMaxNum) + 10f;
		float y = intervalColumnPosition * (count / rowMaxNum);
		if (bOpenRank6)
		{
			y -= 65f;
		}
		result.x = x;
		result.y = y;
		result.z = -250f;
		return result;
	}

	public void SceneTap()
	{
		CollectionListControl.SceneTap();
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
	}

	/// <summary>
	/// A click counts only if it comes within tapApprovalTime seconds of the last SceneTap and the
	/// pointer has moved less than tapApprovalDistance; otherwise it is taken as a drag.
	/// </summary>
	public void IconClick(GameObject gameobj)
	{
		if (!(gameobj != null) || !(Time.time - pressTime < tapApprovalTime) || !(Vector3.Distance(pressPosition, Input.mousePosition) < tapApprovalDistance))
		{
			return;
		}
		GoeItemIcon itemIcon = gameobj.GetComponent<GoeItemIcon>();
		GoeInventoryInfo info = (GoeInventoryInfo)IconDataList[itemIcon.iconId];
		TopObject.SendMessage("EnablePreview", info);
	}

	public void UpdateCheckRange(bool _state)
	{
		Range.StopCheckRange = _state;
	}

	public void RangeCallBack(GoeRangeSpecification.TYPE type)
	{
		// Every range type except the enum's zero value is passed on to the list control.
		if (type != 0)
		{
			CollectionListControl.RangeCallBack();
		}
	}

	public void RecycleItemIcon()
	{
		// The by-name stop reaches CreateItemIcon because CreateItemIconStart starts it by name.
		StopCoroutine("CreateItemIcon");
		foreach (GameObject item in IconObjectList)
		{
			if (item != null)
			{
				GoeIconPoolManager.Instance.RecycleItemIcon(item);
			}
		}
		IconObjectList.Clear();
	}
}
