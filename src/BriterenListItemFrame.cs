/*
 * Builds a scrolling grid of item icons for one list of collection entries, keeping live only the
 * icons in rows near the visible area. CreateIconList must run first: it stores the entries,
 * reduces the category read from the first entry and may add a plate that pushes the grid down.
 * CreateItemIconStart then recycles old icons and restarts the CreateItemIcon coroutine, which
 * sets the scroll range and scroll bar and then polls the list position every frame, recycling
 * icons that leave the visible index range and taking new ones from the pool. Taps on icons record
 * a press time and position, and a short, nearly still tap opens a preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BriterenListItemFrame : MonoBehaviour
{
	public UnityEngine.GameObject TopObject
	{
		get;
		set;
	}

	public UnityEngine.GameObject iconListTop;

	public UnityEngine.GameObject ZokuseiPlatePrefab;

	public GoeRangeSpecification Range;

	public UIScrollBar ScrollBar;

	public GoeScrollBarController ScrollBarController;

	public UISlicedSprite SlicedSpriteScrollBarFor;

	public UISlicedSprite SlicedSpriteScrollBarBack;

	public GoeListItemCollection ListItemCollection;

	public int rowMaxNum;

	public int columnMaxNum;

	public float intervalRowPosition;

	public float intervalColumnPosition;

	private int ListCategory;

	private bool openRank6;

	private ArrayList IconObjectList = new ArrayList();

	private Hashtable IconDataList = new Hashtable();

	private Dictionary<int, GoeItemIcon> dicItemIcon = new Dictionary<int, GoeItemIcon>();

	public GoeCalcIconRowArea briterenCalcIconRowArea = new GoeCalcIconRowArea();

	private int IconCount
	{
		get;
		set;
	}

	private int[] CreateAreaYnum = new int[]
	{
		6,
		8
	};

	private Vector3 StartListPos
	{
		get;
		set;
	}

	public float tapApprovalTime;

	public float tapApprovalDistance;

	private Vector3 pressPosition;

	private float pressTime
	{
		get;
		set;
	}

	private List<GoeCollectionObjectInfo> InfoList;

	public void Awake()
	{
		// Kept so that Init and CreateItemIcon can put the list back at its unscrolled position.
		this.StartListPos = this.iconListTop.transform.localPosition;
	}

	public void Init()
	{
		// With fewer icons than one full grid of rowMaxNum by columnMaxNum, the scroll bar and its
		// sprites are switched off and the list is not reset.
		if (this.IconCount < this.rowMaxNum * this.columnMaxNum)
		{
			this.ScrollBar.enabled = false;
			this.ScrollBarController.enabled = false;
			this.SlicedSpriteScrollBarFor.enabled = false;
			this.SlicedSpriteScrollBarBack.enabled = false;
		}
		else
		{
			this.ScrollBar.enabled = true;
			this.ScrollBarController.enabled = true;
			this.SlicedSpriteScrollBarFor.enabled = true;
			this.SlicedSpriteScrollBarBack.enabled = true;
			this.iconListTop.transform.localPosition = this.StartListPos;
			this.ScrollBar.scrollValue = 0f;
			// Counts rows plus one, e.g. 23 icons at 5 per row give 23 / 5 + 1 = 5.
			int allPage = this.IconCount / this.rowMaxNum + 1;
			this.ScrollBarController.SetScrollBar(this.iconListTop.transform, this.ScrollBar, this.columnMaxNum, allPage, false, this.Range.GetLimitPos(false));
			this.ScrollBar.gameObject.SetActive(true);
		}
	}

	public void CreateIconList(List<GoeCollectionObjectInfo> listObject)
	{
		// A null or empty list returns early and leaves the previous InfoList in place.
		if (listObject == null)
		{
			return;
		}
		if (listObject.Count <= 0)
		{
			return;
		}
		this.InfoList = listObject;
		this.ListCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", listObject[0].dataId, "category");
		if (GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(this.ListCategory))
		{
			// A category the check accepts drops by 200, so one that reduces to 255 then falls
			// into the next branch and ends as 250.
			this.ListCategory -= 200;
		}
		if (this.ListCategory == 251 || this.ListCategory == 255 || this.ListCategory == 260)
		{
			this.ListCategory = 250;
		}
		if (this.ListCategory == 252 || this.ListCategory == 253)
		{
			this.ListCategory = 252;
		}
		// Reset on every call so a list that no longer qualifies does not keep the 65 unit shift.
		this.openRank6 = false;
		if (this.ZokuseiPlatePrefab != null && GoeGenericFunction.Instance.CheckOpenRank6() && GoeGenericFunction.Instance.WeaponCategoryCheck(this.ListCategory))
		{
			this.openRank6 = true;
			UnityEngine.GameObject zokuseiPlate = UnityEngine.Object.Instantiate(this.ZokuseiPlatePrefab);
			zokuseiPlate.transform.parent = this.Range.transform;
			zokuseiPlate.transform.localScale = UnityEngine.Vector3.one;
			if (this.rowMaxNum == 5)
			{
				// The plate sits further right on five-column grids.
				zokuseiPlate.transform.localPosition = new UnityEngine.Vector3(320f, 40f, -200f);
			}
			else
			{
				zokuseiPlate.transform.localPosition = new UnityEngine.Vector3(160f, 40f, -200f);
			}
			GoeZokuseiPlate component = zokuseiPlate.GetComponent<GoeZokuseiPlate>();
			component.SetZokusei(this.ListCategory);
		}
	}

	public void CreateItemIconStart()
	{
		// Recycling stops the running coroutine first, so only one polling loop ever works on the
		// icons; the string form of StartCoroutine is needed for StopCoroutine by name to stop it.
		this.RecycleItemIcon();
		base.StartCoroutine("CreateItemIcon");
	}

	public IEnumerator CreateItemIcon()
	{
		if (this.InfoList.Count > 0)
		{
			// Range checks are paused while the limits are replaced and resumed once the callback
			// is set.
			this.Range.StopCheckRange = true;
			this.iconListTop.transform.localPosition = this.StartListPos;
			int cnt = this.InfoList.Count;
			// Corners come from the first and last icon positions, with the last icon used twice
			// and the first icon used twice.
			Vector3[] limit = new Vector3[4];
			limit[0] = this.CreateIconPosition(0, false);
			limit[1] = this.CreateIconPosition(cnt - 1, this.openRank6);
			limit[2] = this.CreateIconPosition(cnt - 1, this.openRank6);
			limit[3] = this.CreateIconPosition(0, false);
			this.Range.SetLimitClear();
			this.Range.SetLimitPos(limit, 115f, 115f);
			CallBack.RangeCallBack cb = new CallBack.RangeCallBack(this.RangeCallBack);
			this.Range.cb = cb;
			this.Range.StopCheckRange = false;
		}
		int GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			GUIType = 1;
		}
		this.IconCount = this.InfoList.Count;
		this.Init();
		this.IconObjectList.Clear();
		this.IconDataList.Clear();
		this.dicItemIcon.Clear();
		// int.MinValue never matches a real position, so the first frame always computes the
		// visible range.
		int oldPos = -2147483648;
		int oldStart = 0;
		int oldEnd = 0;
		int iconYOffset = (int)Mathf.Abs(this.intervalColumnPosition);
		int xNum = this.rowMaxNum;
		// Vertical screens load 8 rows of icons, others 6.
		int yNum = this.CreateAreaYnum[GUIType];
		int listPosOffset = (int)this.StartListPos.y;
		if (this.openRank6)
		{
			// Matches the 65 unit drop CreateIconPosition applies when the plate is shown.
			listPosOffset += 65;
		}
		// Runs until RecycleItemIcon stops it by name.
		for (;;)
		{
			int newPos = (int)this.iconListTop.transform.localPosition.y;
			if (oldPos != newPos)
			{
				int newStart = 0;
				int newEnd = 0;
				this.briterenCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, listPosOffset, iconYOffset, xNum, yNum, this.InfoList.Count);
				// oldPos is only updated when the index range changes, so a small scroll is
				// measured again each frame until it crosses a row.
				if (oldStart != newStart || oldEnd != newEnd)
				{
					this.DeleteDisableIcon(newStart, newEnd, oldStart, oldEnd);
					this.CreateEnableIcon(newStart, newEnd, oldStart, oldEnd);
					oldPos = newPos;
					oldStart = newStart;
					oldEnd = newEnd;
					yield return new WaitForEndOfFrame();
					continue;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private void DeleteDisableIcon(int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int del_start = -1;
		int del_end = -1;
		this.briterenCalcIconRowArea.GetDeleteIconIndex(ref del_start, ref del_end, newStart, newEnd, oldStart, oldEnd);
		// Both bounds negative mean the old and new ranges leave nothing to delete; the range is
		// half-open.
		if (del_start < 0 && del_end < 0)
		{
			return;
		}
		for (int i = del_start; i < del_end; i++)
		{
			this.DeleteIconFromIndex(i);
		}
	}

	private void CreateEnableIcon(int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int createStart = -1;
		int createEnd = -1;
		this.briterenCalcIconRowArea.GetCreateIconIndex(ref createStart, ref createEnd, newStart, newEnd, oldStart, oldEnd);
		// With both bounds left at -1 the loop does not run.
		for (int i = createStart; i < createEnd; i++)
		{
			this.CreateIconFromIndex(i);
		}
	}

	private void CreateIconFromIndex(int index)
	{
		// Skips indices that already have a live icon, so overlapping ranges do not duplicate
		// icons.
		if (this.dicItemIcon.ContainsKey(index))
		{
			return;
		}
		GoeCollectionObjectInfo collection_info = this.InfoList[index];
		UnityEngine.GameObject icon;
		if (collection_info.possessionFlag)
		{
			GoeInventoryInfo inventory = collection_info.dataObject as GoeInventoryInfo;
			if (GoeGenericFunction.Instance.SupporterCategoryCheck(this.ListCategory))
			{
				// Supporter icons are created with level 0, while other owned items show their
				// item level.
				icon = GoeIconPoolManager.Instance.CreateItemIcon(inventory.itemId, false, false, 0, -1, -1, false, this.iconListTop.transform);
			}
			else
			{
				icon = GoeIconPoolManager.Instance.CreateItemIcon(inventory.itemId, false, false, inventory.itemLevel, -1, -1, false, this.iconListTop.transform);
			}
			// Keyed by item id rather than grid index, so IconClick can look it up from the icon
			// id; equal ids share one entry.
			this.IconDataList[inventory.itemId] = inventory;
		}
		else
		{
			icon = GoeIconPoolManager.Instance.CreateItemIcon(collection_info.dataId, false, false, 0, -1, -1, false, this.iconListTop.transform);
			int flag = 0;
			if (GoeGenericFunction.Instance.SupporterCategoryCheck(this.ListCategory))
			{
				flag = 1;
			}
			GoeInventoryInfo inventory = new GoeInventoryInfo(collection_info.dataId, flag, 0, 0, 0, 0);
			this.IconDataList[collection_info.dataId] = inventory;
		}
		if (icon != null)
		{
			icon.transform.localPosition = this.CreateIconPosition(index, this.openRank6);
			icon.transform.localRotation = UnityEngine.Quaternion.identity;
			icon.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
			GoeItemIcon refItemIcon = icon.GetComponent<GoeItemIcon>();
			if (!GoeGenericFunction.Instance.SupporterCategoryCheck(this.ListCategory))
			{
				refItemIcon.DisableZIcon();
			}
			refItemIcon.SetIconDown(base.gameObject, "SceneTap");
			refItemIcon.SetDisableAllText();
			if (collection_info.possessionFlag)
			{
				refItemIcon.SetColor(new UnityEngine.Color(1f, 1f, 1f, 1f));
			}
			else
			{
				// Unowned items are drawn at 20 percent brightness.
				refItemIcon.SetColor(new UnityEngine.Color(0.2f, 0.2f, 0.2f, 1f));
			}
			refItemIcon.SetIconClick(base.gameObject, "IconClick");
			this.IconObjectList.Add(icon);
			this.dicItemIcon[index] = refItemIcon;
		}
	}

	private void DeleteIconFromIndex(int index)
	{
		if (!this.dicItemIcon.ContainsKey(index))
		{
			return;
		}
		// The IconDataList entry stays behind, so a later recreation at this index finds it again.
		GoeItemIcon itemIcon = this.dicItemIcon[index];
		this.IconObjectList.Remove(itemIcon.gameObject);
		this.dicItemIcon.Remove(index);
		GoeIconPoolManager.Instance.RecycleItemIcon(itemIcon.gameObject);
	}

	private Vector3 CreateIconPosition(int count, bool openRank6)
	{
		Vector3 pos = Vector3.zero;
		// For rowMaxNum 5 and count 7, the icon goes in column 2 and row 1: x = 2 *
		// intervalRowPosition + 10 and y = intervalColumnPosition, then 65 lower with the plate.
		float x = this.intervalRowPosition * (count % this.rowMaxNum) + 10f;
		float y = this.intervalColumnPosition * (count / this.rowMaxNum);
		if (openRank6)
		{
			y -= 65f;
		}
		pos.x = x;
		pos.y = y;
		pos.z = -250f;
		return pos;
	}

	public void SceneTap()
	{
		this.ListItemCollection.SceneTap();
		// Press position and time are the reference IconClick checks against.
		this.pressPosition = Input.mousePosition;
		this.pressTime = Time.time;
	}

	public void IconClick(UnityEngine.GameObject gameobj)
	{
		// Clicks are ignored while the list scene is still tweening.
		if (this.ListItemCollection.ListScene.WaitTween)
		{
			return;
		}
		// Accepts only a tap shorter than tapApprovalTime seconds that moved less than
		// tapApprovalDistance in screen pixels, so a drag that ends on an icon does not open a
		// preview.
		if (null != gameobj && Time.time - this.pressTime < this.tapApprovalTime && Vector3.Distance(this.pressPosition, Input.mousePosition) < this.tapApprovalDistance)
		{
			GoeItemIcon itemIcon = gameobj.GetComponent<GoeItemIcon>();
			GoeInventoryInfo inventory = (GoeInventoryInfo)this.IconDataList[itemIcon.iconId];
			// Category is read for the tapped item itself, not taken from ListCategory.
			int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemIcon.iconId, "category");
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
			if (GoeGenericFunction.Instance.SupporterCategoryCheck(category))
			{
				this.ListItemCollection.StartSupporterPreview(inventory);
			}
			else
			{
				this.ListItemCollection.EnablePreview(inventory);
			}
		}
	}

	public void UpdateCheckRange(bool _state)
	{
		this.Range.StopCheckRange = _state;
	}

	public void RangeCallBack(GoeRangeSpecification.TYPE type)
	{
		this.ListItemCollection.RangeCallBack(type);
	}

	public void RecycleItemIcon()
	{
		// Stops the polling loop first so it cannot take icons from the pool again after the list
		// is cleared; dicItemIcon is cleared when the coroutine restarts.
		base.StopCoroutine("CreateItemIcon");
		foreach (UnityEngine.GameObject item in this.IconObjectList)
		{
			if (null != item)
			{
				GoeIconPoolManager.Instance.RecycleItemIcon(item);
			}
		}
		this.IconObjectList.Clear();
	}
}
