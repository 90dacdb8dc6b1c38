/*
 * Shows a scrolling grid of item icons for selling, and keeps only the icons whose rows are near
 * the visible area, taking them from a shared pool and returning them to it. UpdateFrame stores
 * the list, category and layout, and StartCreateItemIcon then runs the CreateItemIcon coroutine.
 * That coroutine sorts the list and sets the scroll limits, then each frame turns the list's y
 * position into an index window and deletes or creates icons at its edges. ScriptList and
 * dicItemIcon track the same live icons and are always changed together. The bulk selection and
 * count methods act only on those live icons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenSellFrame :MonoBehaviour{
	public GameObject ListBase;
	public GameObject IconPrefab;
	public GameObject ZokuseiPlatePrefab;
	public UIPanel Panel;
	public UIPanel BGPanel;
	public GoeShopSell ShopSell;
	public GoeRangeSpecification Range;
	public UIScrollBar ScrollBar;
	public GoeScrollBarController ScrollBarController;
	/// <summary>
	/// ScriptList keeps live icons in creation order for bulk operations, while dicItemIcon maps a
	/// list index to its icon to block duplicates and to find icons to recycle.
	/// </summary>
	private ArrayList ScriptList = new ArrayList();
	private Dictionary<int, GoeItemIcon> dicItemIcon = new Dictionary<int, GoeItemIcon>();
	private List<GoeItemClass> ItemList;
	public Vector3 StartPos;
	private int GUIType;
	/// <summary>
	/// Each layout array is indexed by GUIType, which is 0 for horizontal screens and 1 for
	/// vertical ones; for example, horizontal uses 4 columns spaced 148 apart.
	/// </summary>
	private int[] XOffset = new int[]{148,184};
	private int[] YOffset = new int[]{148,148};
	private int[] XListNum = new int[]{ 4, 2 };
	private float[] YListNum = new float[]{ 2.5f, 4.0f };
	private int[] CreateAreaYnum = new int[]{ 5, 7 };
	public GoeCalcIconRowArea briterenCalcIconRowArea = new GoeCalcIconRowArea();
	public bool TapAll;
	public bool TapRank;
	private bool nowRecycle;
	private bool openRank6 = false;
	private GameObject ZokuseiPlate = null;
	/// <summary>
	/// Captured in Awake and restored at every rebuild, so a new list always starts scrolled to the
	/// top.
	/// </summary>
	private Vector3 DedaultListPos;

	void Awake() {
		DedaultListPos = Range.transform.localPosition;
	}
	
	public void ReleaseFrame() {
		RecycleItemIcon();
	}

	private int ListCategory;
	public bool AfterSortUpdateRankSell;

	/// <summary>
	/// Does not build icons; StartCreateItemIcon must run afterwards and reads GUIType, ItemList
	/// and openRank6 set here.
	/// </summary>
	public void UpdateFrame( List<GoeItemClass> list, int category ) {
		ListCategory = category;
		GUIType = 0;
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ) {
			GUIType = 1;
		}
		ItemList = list;

		// Any plate from the previous list is destroyed first, so at most one plate exists.
		if( ZokuseiPlate != null ) {
			Destroy( ZokuseiPlate );
			ZokuseiPlate = null;
		}
		if( ItemList != null ) {
			openRank6 = false;
			// The plate appears only when rank 6 is open and the category is a weapon one, and
			// openRank6 then pushes every icon down by 65 units to leave room for it.
			if( GoeGenericFunction.Instance.CheckOpenRank6() && GoeGenericFunction.Instance.WeaponCategoryCheck( category ) ) {
				openRank6 = true;
				ZokuseiPlate = Instantiate( ZokuseiPlatePrefab );
				ZokuseiPlate.transform.parent = Range.transform;
				ZokuseiPlate.transform.localScale = Vector3.one;
				if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
					ZokuseiPlate.transform.localPosition = new Vector3( 0.0f, 35.0f, -100.0f );
				}
				else {
					ZokuseiPlate.transform.localPosition = new Vector3( 0.0f, 270.0f, -100.0f );
				}
				GoeZokuseiPlate zokusei = ZokuseiPlate.GetComponent<GoeZokuseiPlate>();
				zokusei.SetZokusei( category );
			}
		}
	}

	public void RecycleItemIcon() {
		nowRecycle = true;
		// Stopping by name works because the coroutine is always started by the same string name.
		StopCoroutine( "CreateItemIcon" );
		for( int i = 0; i < ScriptList.Count; i++ ) {
			GoeIconPoolManager.Instance.RecycleItemIcon( ( ( GoeItemIcon )ScriptList[ i ] ).gameObject );
		}
		ScriptList.Clear();
		dicItemIcon.Clear();
		nowRecycle = false;
	}

	public void StartCreateItemIcon() {
		StartCoroutine( "CreateItemIcon" );
	}

	/// <summary>
	/// Pads the count so that uncaught items start on a fresh row; for example, 7 caught items in 4
	/// columns leave a remainder of 3, so the offset is 1, while 8 items give 0.
	/// </summary>
	private int CalculationNotCatchFilterPointOffset() {
		int offset = 0;
		int filterIdCount = BriterenSortMain.CcatchFilterItemIDCount;
		int remder = filterIdCount % XListNum[GUIType];
		if( remder != 0 ) {
			offset = XListNum[GUIType] - remder;
		}
		return offset;
	}

	/// <summary>
	/// Runs until stopped by RecycleItemIcon, and polls the scroll position once per frame.
	/// </summary>
	public IEnumerator CreateItemIcon() {

		if( nowRecycle ) {
			yield return new WaitForEndOfFrame();
		}

		if( ItemList == null ) {
			ScrollBar.alpha = 0.0f;
			yield break;
		}

		if( ItemList != null ) {
			ItemList = ShopSell.SortItemList( ItemList );
		}

		// Range checking is paused while the old limits are cleared and the new ones are set.
		Range.StopCheckRange = true;
		Range.transform.localPosition = DedaultListPos;
		int NotCatchFilterPointOffset = CalculationNotCatchFilterPointOffset();

		// With the padding added, the bottom limit covers the last shifted uncaught item.
		int itemMax = ItemList.Count - 1;
		if( BriterenSortMain.NoCcatchFilterItemID ) {
			itemMax += NotCatchFilterPointOffset;
		}
		// The limit corners run first, last, last, first icon position, so the scroll stays
		// between the top and bottom rows.
		Vector3[] limit = new Vector3[4];
		limit[ 0 ] = CreatePosition( 0, false );
		limit[ 1 ] = CreatePosition( itemMax, openRank6 );
		limit[ 2 ] = CreatePosition( itemMax, openRank6 );
		limit[ 3 ] = CreatePosition( 0, false );
		CallBack.RangeCallBack cb = new CallBack.RangeCallBack( RangeCallBack );
		Range.cb = cb;
		Range.SetLimitClear();
		Range.SetLimitPos( limit, 120, 120 );
		Range.StopCheckRange = false;

		// Rows are found by ceiling division; for example, 10 items in 4 columns give 2 rows with
		// a remainder of 2, which makes 3 rows.
		int cnt = ItemList.Count;
		int total = cnt / XListNum[ GUIType ];
		if( ( cnt % XListNum[ GUIType ] ) != 0 ) {
			total++;
		}
		ScrollBarController.SetScrollBar(ListBase.transform,ScrollBar,YListNum[GUIType],total,false,Range.GetLimitPos(false));

		// The int.MinValue start makes the first pass always work out a window.
		int oldPos = int.MinValue;
		int oldStart = 0;
		int oldEnd = 0;

		int iconYOffset = Mathf.Abs( YOffset[ GUIType ] );
		int xNum = XListNum[ GUIType ];
		int yNum = CreateAreaYnum[ GUIType ];
		int listPosOffset = ( int )DedaultListPos.y;
		if(openRank6) {
			// Matches the 65 unit shift in CreatePosition so that the row maths agrees with the
			// drawn positions.
			listPosOffset += 65;
		}
		while (true) {

			// The position is truncated to whole units, so changes smaller than one unit cause no
			// work.
			int newPos = (int)ListBase.transform.localPosition.y;
			if (oldPos == newPos) {
				yield return new WaitForEndOfFrame();
				continue;
			}

			int newStart = 0;
			int newEnd = 0;
			briterenCalcIconRowArea.GetDrawIconIndex( ref newStart, ref newEnd, newPos, listPosOffset, iconYOffset, xNum, yNum, ItemList.Count );
			if( oldStart == newStart && oldEnd == newEnd ) {
				yield return new WaitForEndOfFrame();
				continue;
			}

			// Icons leaving the window go back to the pool before new ones are requested.
			DeleteDisableIcon( newStart, newEnd, oldStart, oldEnd );

			CreateEnableIcon( newStart, newEnd, oldStart, oldEnd, NotCatchFilterPointOffset );

			// The old values change only after an update, so an unchanged window costs one range
			// call per frame.
			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// The indices in the delete range have an exclusive end, and both set to -1 means nothing is
	/// to be deleted.
	/// </summary>
	private void DeleteDisableIcon(int newStart, int newEnd, int oldStart, int oldEnd ) {

		int deleteIconStart = -1;
		int deleteIconEnd = -1;
		briterenCalcIconRowArea.GetDeleteIconIndex( ref deleteIconStart, ref deleteIconEnd, newStart, newEnd, oldStart, oldEnd );

		if( deleteIconStart < 0 && deleteIconEnd < 0 ) {
			return;
		}
		// Indices with no live icon are skipped inside DeleteIconFromIndex.
		for( int index = deleteIconStart; index < deleteIconEnd; index++ ) {
			DeleteIconFromIndex( index );
		}
	}

	private void CreateEnableIcon(int newStart, int newEnd, int oldStart, int oldEnd, int NotCatchFilterPointOffset) {
		int createStart = -1;
		int createEnd = -1;
		briterenCalcIconRowArea.GetCreateIconIndex( ref createStart, ref createEnd, newStart, newEnd, oldStart, oldEnd );
		// If the range is left at -1 and -1, the loop does not run.
		for( int index = createStart; index < createEnd; index++ ) {
			CreateIconFromIndex( index, NotCatchFilterPointOffset );
		}
	}

	/// <summary>
	/// The index is the position in the sorted ItemList, and the placement slot can differ from it.
	/// </summary>
	private void CreateIconFromIndex(int index, int NotCatchFilterPointOffset) {
		if( dicItemIcon.ContainsKey( index ) ) {
			return;
		}
		GoeItemClass item = ItemList[ index ];
		if( item == null ) {
			return;
		}

		// Uncaught items move by the padding; with 7 caught items and an offset of 1, index 7 is
		// drawn in slot 8, which is row 2, column 0.
		int iconPosCalcIndex = index;
		if( !BriterenSortMain.CaughtFilterItemID[ item.itemId ] ) {
			iconPosCalcIndex += NotCatchFilterPointOffset;
		}

		// The count already set for sale comes from the sell list, but only when the item is in
		// ShopSell.IndexList.
		int useNum = 0;
		if( ShopSell.IndexList.IndexOf( item.itemId ) != -1 ) {
			Hashtable userSoldList = ShopSell.GetSellList();
			GoeSellItem itemInfo = ( GoeSellItem )userSoldList[ item.itemId ];
			useNum = itemInfo.Num;
		}
		GameObject iconObj;
		if( !GoeGenericFunction.Instance.SupporterCategoryCheck( ListCategory ) ) {
			iconObj = GoeIconPoolManager.Instance.CreateItemIcon( item.itemId, false, false, item.itemLevel, item.itemNum, useNum, false, ListBase.transform );
		}
		else {
			// Supporter categories create the icon with level 0 instead of the item's level.
			iconObj = GoeIconPoolManager.Instance.CreateItemIcon( item.itemId, false, false, 0, item.itemNum, useNum, false, ListBase.transform );
		}
		// When the pool returns null, nothing is recorded, so the index is tried again only after
		// the window changes.
		if( iconObj != null ) {
			iconObj.transform.parent = ListBase.transform;
			iconObj.transform.localPosition = CreatePosition( iconPosCalcIndex, openRank6 );
			iconObj.transform.localScale = new Vector3( 1.2f, 1.2f, 1.0f );
			GoeItemIcon GIS = iconObj.GetComponent<GoeItemIcon>();
			GIS.DisableZIcon();
			GIS.SetIconDown( ShopSell.gameObject, "SceneTap" );
			GIS.SetIconClick( gameObject, "IconClick" );
			GIS.SetDisableUse( false );
			ScriptList.Add( GIS );
			dicItemIcon[ index ] = GIS;

			// Uncaught items are dimmed, and their collider is off so they cannot be tapped.
			if( !BriterenSortMain.CaughtFilterItemID[ item.itemId ] ) {
				GIS.SetColor( new Color( 0.2F, 0.2F, 0.2F, 1.0F ) );
				GIS.bCollider.enabled = false;
			}
			else {
				GIS.SetColor( new Color( 1.0F, 1.0F, 1.0F, 1.0F ) );
				GIS.bCollider.enabled = true;
			}

			//売却アイテム情報セット
			if( ShopSell.IndexList.IndexOf( item.itemId ) != -1 ) {
				GIS.CheckIconSet( true );
			}
			else {
				GIS.CheckIconSet( false );
			}
		}
	}

	private void DeleteIconFromIndex(int index) {
		if( !dicItemIcon.ContainsKey( index ) ) {
			return;
		}
		GoeItemIcon item = dicItemIcon[ index ];
		ScriptList.Remove( item );
		dicItemIcon.Remove( index );
		GoeIconPoolManager.Instance.RecycleItemIcon( item.gameObject );
	}

	/// <summary>
	/// For example, with GUIType 0 and index 5, the column is 5 % 4 = 1 and the row is 5 / 4 = 1,
	/// giving StartPos plus 148 on x and minus 148 on y.
	/// </summary>
	public Vector3 CreatePosition(int index, bool openRank6) {
		Vector3 pos = StartPos;

		pos.x = pos.x + XOffset[ GUIType ] * ( index % XListNum[ GUIType ] );
		pos.y = pos.y - YOffset[ GUIType ] * ( index / XListNum[ GUIType ] );
		
		if( openRank6 ) {
			pos.y -= 65;
		}

		return pos;
	}

	/// <summary>
	/// Range checking is switched on and off with the panel, and the clip rectangle depends on the
	/// orientation.
	/// </summary>
	public void UpdatePanel (bool _state, bool scroll) {
		Panel.enabled = _state;

		if( !scroll ) {
			ScrollBar.alpha = 0.0f;
		}
		if( _state ) {
			Panel.clipping = UIDrawCall.Clipping.AlphaClip;
			if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
				Panel.clipRange = new Vector4( 0.0f, 25.0f, 630.0f, 340.0f );
			}
			else {
				Panel.clipRange = new Vector4( 0.0f, 10.0f, 400.0f, 600.0f );
			}
		}
		if( _state ) {
			Range.StopCheckRange = false;
		}
		else {
			Range.StopCheckRange = true;
		}
	}

	/// <summary>
	/// Only icons created at this moment are marked, and selecting all clears the rank mode.
	/// </summary>
	public void AllSelctItem () {
		TapAll = true;

		if (TapRank) {
			TapRank = false;
		}

		foreach (GoeItemIcon gii in ScriptList) {
			gii.CheckIconSet (true);
		}
	}

	public void AllEraseItem () {
		TapAll = false;

		foreach (GoeItemIcon gii in ScriptList) {
			gii.CheckIconSet (false);
		}
	}
	
	/// <summary>
	/// Ignored while TapAll is set, and it marks only caught items of rank 1 or lower whose
	/// category passes CategoryCheck.
	/// </summary>
	public void RankSelctItem () {
		if (!TapAll) {
			TapRank = true;
			
			GoeTableData table = GoeDataTableManager.Instance.GetTableData ("itemdatas");
			foreach (GoeItemIcon gii in ScriptList) {
				if( !BriterenSortMain.CaughtFilterItemID[ gii.iconId ] ) {
					continue;
				}
				int category = table.GetIntFromId (gii.iconId, "category");
				int rank = table.GetIntFromId (gii.iconId, "rank");
				
				if (rank <= 1) {//ランク1つまでが対象
					if( GoeGenericFunction.Instance.CategoryCheck( category ) ) {
						gii.CheckIconSet (true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the same filter as RankSelctItem, so it clears exactly the icons that RankSelctItem
	/// would mark.
	/// </summary>
	public void RankEraseItem () {
		if (!TapAll) {
			TapRank = false;
			
			GoeTableData table = GoeDataTableManager.Instance.GetTableData ("itemdatas");
			foreach (GoeItemIcon gii in ScriptList) {
				if( !BriterenSortMain.CaughtFilterItemID[ gii.iconId ] ) {
					continue;
				}
				int category = table.GetIntFromId (gii.iconId, "category");
				int rank = table.GetIntFromId (gii.iconId, "rank");
				if (rank <= 1) {
					if( GoeGenericFunction.Instance.CategoryCheck( category ) ) {
						gii.CheckIconSet (false);
					}
				}
			}
		}
	}

	/// <summary>
	/// The count shown is the full owned number when the category can be sold in full, and
	/// otherwise one less; for example, 3 owned show as 2.
	/// </summary>
	public void AllUpdateNum () {
		GoeTableData table = GoeDataTableManager.Instance.GetTableData ("itemdatas");

		foreach (GoeItemIcon gii in ScriptList) {
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo( gii.iconId );
			int category = table.GetIntFromId (gii.iconId, "category");
			int num = 0;
			int use = 0;

			if( ShopSell.CheckAllSellItem( category ) ) {
				num = info.itemNum;
			}
			else {
				num = info.itemNum - 1;
			}

			//売却アイテムの更新
			Hashtable userSoldList = ShopSell.GetSellList();
			if( userSoldList.ContainsKey( gii.iconId ) ) {
				GoeSellItem itemInfo = ( GoeSellItem )userSoldList[ gii.iconId ];
				use = itemInfo.Num;
			}
			gii.SetHaveNum (num );
			gii.SetUseNum (use);
		}
	}

	/// <summary>
	/// Returns the first live icon with a matching id, or null when that item is scrolled out of
	/// the window.
	/// </summary>
	public GoeItemIcon GetSelectShopIcon ( int id ) {
		GoeItemIcon ret = null;

		foreach (GoeItemIcon gii in ScriptList) {
			if (gii.iconId == id) {
				ret = gii;
				break;
			}
		}

		return ret;
	}
	public void IconClick( GameObject gameobj ) {
		if( gameobj != null ) {
			// A click is ignored unless ShopSell.TapCheck allows it.
			if (!ShopSell.TapCheck()) {
				return;
			}
			GoeItemIcon itemIcon = gameobj.GetComponent<GoeItemIcon>();
			ShopSell.SetSellItemInfo( itemIcon.iconId, itemIcon );
			
		}
	}

	public void UpdateCheckRange( bool _state ) {
		Range.StopCheckRange = _state;
	}

	/// <summary>
	/// Only range results other than NONE are passed on to the shop.
	/// </summary>
	public void RangeCallBack( GoeRangeSpecification.TYPE type ) {

		if( type != GoeRangeSpecification.TYPE.NONE ) {
			ShopSell.RangeCallBack();
		}
	}

	public List<GoeItemClass> GetItemList () {
		return ItemList;
	}

	public int getListCategory()
	{
		return ListCategory;
	}
}
