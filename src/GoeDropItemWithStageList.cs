/*
 * Builds and drives a scrollable grid of the items that can drop from the stage or stage group
 * chosen in sManager. StartDrawDropItemWithStageList does three things: it resets the tab to ALL,
 * turns table rows into AllDataList entries with owned flags and box types, and starts
 * CreateListCoroutine. That coroutine filters by tab and then, on each frame the scroll position
 * changes, creates only the icons in the visible row band and recycles the rest to
 * GoeIconPoolManager. Touch events from BriterenInputManager drag or flick listRootObject, and
 * Update eases flicks. Tapping an icon opens an item preview until EndDrawItemPreView. TapTab and
 * TapBackButton both call RecycleIcon before rebuilding or closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeDropItemWithStageList : MonoBehaviour {

	public GameObject	listRootObject;
	public GameObject	ItemPreviewPrafab;
	private GameObject	ItemPreviewObject; // ドロップアイテムプレビュー用Object : ItemPreviewPrafabのインスタンス

	public GoeStageSelectManager	sManager;
	public TweenPosition			tPosition;
	public TweenScale				tScale;
	public TweenPosition			BackButtonTween;

	public UIScrollBar ScrollBar;

	private GoeSlotScene2ItemPreView	ItemPreViewScr;

	/// <summary>
	/// Tab filter applied by CreateListCoroutine: ALL keeps every entry, NOT_GET keeps unowned ones
	/// and GET keeps owned ones.
	/// </summary>
	private ViewMode	currentViewMode;
	/// <summary>
	/// True while an item preview is open. It blocks icon taps and list dragging, and makes the
	/// back button go to the preview instead.
	/// </summary>
	public bool	DrawItemPreView = false;

	public GoeRangeSpecification	Range;
	public GoeScrollBarController	ScrollBarController;
	/// <summary>
	/// Works out which icon indexes fall in the visible band, and which indexes to create or delete
	/// when that band moves.
	/// </summary>
	public GoeCalcIconRowArea		goeCalcIconRowArea = new GoeCalcIconRowArea();
	/// <summary>
	/// Row count above which the list becomes draggable and the scroll bar is shown.
	/// </summary>
	public int	listMaxNum;
	/// <summary>
	/// Spacing used for both the columns and the rows of the icon grid, and passed to Range and to
	/// the visible band calculation.
	/// </summary>
	public int	intervalHeight;


	/// <summary>
	/// Near-zero scale that the panel starts from before tScale plays forward.
	/// </summary>
	private Vector3	StartScale = new Vector3(0.00001f, 0.00001f, 0.00001f);
	/// <summary>
	/// Local position of the icon at index 0; CreateIconPosition offsets every other icon from it.
	/// </summary>
	private Vector3	IconStartPos = new Vector3(-185.0f, 70.0f, -100.0f);

	/// <summary>
	/// Every drop item for the chosen stage, unfiltered; CreateListCoroutine builds its filtered
	/// copy from this list.
	/// </summary>
	private List<GoeDropItemClass> AllDataList = new List<GoeDropItemClass>();
	/// <summary>
	/// Icons per row. The row and column of an index are index / xMaxNum and index % xMaxNum.
	/// </summary>
	public int xMaxNum = 4;

	/// <summary>
	/// These three collections hold the live icons and must change together. The object and script
	/// lists are used for bulk recycling. The dictionary, keyed by index in the filtered list,
	/// tells whether an index already has an icon.
	/// </summary>
	private List<GameObject> ItemIconContentsObjectList = new List<GameObject>();
	private List<GoeItemIcon> ItemIconContentsScriptList = new List<GoeItemIcon>();
	private Dictionary<int,GoeItemIcon> dicItemIconContents = new Dictionary<int,GoeItemIcon>();
	
	/// <summary>
	/// Set by PressDragArea and cleared on touch up, cancel or flick; drag events are ignored
	/// unless it is set.
	/// </summary>
	private bool TapArea = false;
	/// <summary>
	/// Whether the filtered list has more rows than listMaxNum and so may be dragged.
	/// </summary>
	private bool MoveList = false;
	/// <summary>
	/// True while Update is easing listRootObject toward MovePos after a flick.
	/// </summary>
	private bool vMove = false;
	/// <summary>
	/// Velocity state that Vector3.SmoothDamp carries between frames in Update.
	/// </summary>
	protected Vector3 velocity = Vector3.zero;
	protected Vector3 MovePos;
	public float JudgeTapSecond = 0.6f;
	/// <summary>
	/// List position and time recorded at press; TapJudgmentCheck compares them to tell a tap from
	/// a swipe.
	/// </summary>
	private Vector3 TapPos;
	private float	TapTime;
	
//-------------------------------------------------
public UILabel lAcquisition;
/// <summary>
/// Tabs in ViewMode order; tab 0 is the one shown as selected on open.
/// </summary>
[SerializeField]
private GoeAchievementTab[]	tabArray = new GoeAchievementTab[3];
private enum ViewMode
{
	ALL,
	NOT_GET,
	GET
}
//-------------------------------------------------



	void Start() {
		// The panel stays hidden until StartDrawDropItemWithStageList shows it.
		tPosition.gameObject.SetActive(false);
	}
	
	void OnEnable() {
		// Handlers are added on enable and removed on disable, so the static input events do not
		// call into a disabled list.
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}
	
	void OnDisable() {
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}
	
	// START DROP ITEM LIST
	public void StartDrawDropItemWithStageList() {
		// The open tween starts at the opening button's horizontal position divided by a fixed
		// ratio.
		float startPosX = this.sManager.DropItemWithStageButtonPos.x/1.388889f;
		Vector3 initialPos = new Vector3(startPosX, 270.0f, -150.0f);
		tPosition.gameObject.transform.localScale = StartScale;
		tPosition.gameObject.transform.localPosition = initialPos;
		tPosition.from = initialPos;
		this.transform.localPosition = Vector3.zero;
		// Clears any scroll offset left over from a previous opening.
		listRootObject.transform.localPosition = Vector3.zero;
		
		// InitTab runs first so the coroutine starts in ALL mode. The data is built before the
		// owned percentage and the icons read it.
		this.InitTab();
		this.CreateDropItemListData();
		this.UpdateAcquisition();
		this.StartCoroutine("CreateListCoroutine");
		
		tPosition.gameObject.SetActive(true);
		tPosition.Play(true);
		tScale.Play(true);
		BackButtonTween.Play(true);
	}

	// DropItemList Instance Create
	private void CreateDropItemListData(){
		// Cleared first so that an early return below leaves an empty list and the coroutine draws
		// nothing.
		AllDataList.Clear();
		
		List<int>	itemIDList = new List<int>();
		// With no id list for the chosen stage there is nothing to show.
		if( GoeDynamicStatusManager.Instance.WorldMapDropItemIDList.ContainsKey(this.sManager.DorpItemWithStageID) ) {
			itemIDList = GoeDynamicStatusManager.Instance.WorldMapDropItemIDList[ this.sManager.DorpItemWithStageID ];
		} else {
			return;
		}
		if( itemIDList == null || itemIDList.Count == 0 ) {
			return;
		}
		
		// Map from item id to its box types, collected from every stage in the selection.
		Hashtable dataHash = this.GetBoxList();
		// AllDataList create
		for(int i=0; i<itemIDList.Count; i++) {
			int	itemid = itemIDList[i];
			
			// create instance
			GoeDropItemClass	tmpData = new GoeDropItemClass();
			tmpData.itemId = itemid;
			
			// An item counts as owned when the user's inventory returns any info for it.
			GoeInventoryInfo	iInfo = GoeUserStatusManager.Instance.GetItemInfo(itemid);
			if( iInfo == null ) {
				tmpData.haveFlg = false;
			} else {
				tmpData.haveFlg = true;
			}
			
			// Items with no matching table row get a null boxType, which is passed as is to the
			// icon pool.
			if(dataHash.ContainsKey(itemid)) {
				List<int> boxT = (List<int>)dataHash[ tmpData.itemId ];
				tmpData.boxType = new NorvaLix.DropItemType[ boxT.Count ];
				for(int l=0; l<boxT.Count; l++) {
					tmpData.boxType[l] = (NorvaLix.DropItemType)boxT[l];
				}
			} else {
				tmpData.boxType = null;
			}
			AllDataList.Add(tmpData);
		}
		
	}
	
	// USERの攻略ステージをもとに、DROP ITEMをテーブルからリストアップしてくる
	private Hashtable GetBoxList(){
		// 返り値
		Hashtable rHash = new Hashtable();
		
		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("world_map_drop_item_list");
		// A missing table yields an empty map, so every item gets a null boxType.
		if(tdata == null) {
			return rHash;
		}
		
		rHash = GetDropItemListHash(tdata, rHash);
		return rHash;
	}
	
	
	/// <summary>
	/// For each selected stage, scans every table row, keeps rows whose id matches that stage and
	/// whose area is open, and merges their item columns into rHash. A row id splits by division:
	/// for 1234567, id/10000 is 123, id/100 is 12345, and the remainder area is 67. Stage ids below
	/// StartEventStageID are matched against the id/10000 part; other stage ids are matched against
	/// the id/100 part.
	/// </summary>
	private Hashtable GetDropItemListHash(GoeTableData tdata, Hashtable rHash){
		
		List<int>	stageIDList = this.GetDropStageIDList();
		
		for(int l=0; l<stageIDList.Count; l++) {
			for(int i=0; i<tdata.GetDataCount(); i++) {
				int id = tdata.GetIntFromIndex(i, "id");
				int stageID = id/10000;
				int areaBase = id/100;
				int areaID = areaBase;
				int area = id -  (areaBase*100);
				if( stageIDList[l] < GoeUserStatusManager.Instance.StartEventStageID ){
					areaID = stageID;
				}
				if( stageIDList[l] == areaID ) {
					if( GoeDynamicStatusManager.Instance.CheckEventBuffStageIsOpen(areaBase, area) ) {
						// Reads columns item_id_1, item_id_2 and so on, up to DropItemListMaxNum,
						// stopping at the first id of zero, so columns after a zero are never
						// read.
						for(int j=1; j<=GoeDynamicStatusManager.Instance.DropItemListMaxNum; j++) {
							int iid = tdata.GetIntFromId(id, "item_id_" + j.ToString());
							if(	iid != 0 ) {
								int boxType = tdata.GetIntFromId(id, "box_type_" + j.ToString());
								List<int> bWList = new List<int>();
								// Each item keeps a list of distinct box types sorted in
								// descending order; for example, adding 5 to a list holding 2
								// gives 5, 2.
								if( ! rHash.ContainsKey(iid) ) {
									bWList.Add(boxType);
									rHash.Add( iid, bWList );
								} else {
									bWList = (List<int>)rHash[ iid ];
									if( bWList.IndexOf(boxType) < 0 ) {
										bWList.Add(boxType);
										bWList.Sort();
										bWList.Reverse();
										rHash[ iid ] = bWList;
									}
								}
							}else{
								break;
							}
						}
					}
				}
			}
		}
		return rHash;
	}
	
	/// <summary>
	/// Picks the stage ids whose drops are shown. The special top ids map to the manager's own
	/// lists, which are returned by reference rather than copied. Any other id is treated as a
	/// single stage.
	/// </summary>
	private List<int> GetDropStageIDList() {
		List<int>	stageIDList = new List<int>();
		
		if( this.sManager.DorpItemWithStageID == this.sManager.LimitStageTopID ) {
			stageIDList = this.sManager.LimitStageIDList;
		} else if( this.sManager.DorpItemWithStageID == this.sManager.WeakStageTopID ) {
			stageIDList = this.sManager.WeakStageIDList;
		} else if( this.sManager.DorpItemWithStageID == this.sManager.PreViewStageTopID ) {
			stageIDList = this.sManager.PreVirwStageIDList;
		} else if( this.sManager.DorpItemWithStageID == this.sManager.MvpBossStageTopID ) {
			// mvp boss stage id list
			stageIDList = this.sManager.MvpBossStageIDList;
		} else if(this.sManager.GroupStageBaseIDList.ContainsValue(this.sManager.DorpItemWithStageID)) {
			// group stage bundle id
			int groupID = this.sManager.DorpItemWithStageID/10;
			// The last digit selects the group. For 99803, groupID is 9980 and groupNum is 3.
			// Because 99803 minus 3 is 99800, the challenge list at index 3 is used.
			int groupNum = this.sManager.DorpItemWithStageID - (groupID*10);
			bool IsChallenge = false;
			
			if( (this.sManager.DorpItemWithStageID-groupNum) == 99800 ) {
				IsChallenge = true;
			}
			
			if(IsChallenge){
				stageIDList = this.sManager.ChallengeStageIDList[groupNum];
			} else {
				stageIDList = this.sManager.GroupStageIDList[groupNum];
			}
		} else {
			stageIDList.Add( this.sManager.DorpItemWithStageID );
		}
		
		return stageIDList;
	}

	
	//-----------------------------------------------
	private IEnumerator CreateListCoroutine() {
		// Nothing to draw when no data was built.
		if( AllDataList == null || AllDataList.Count == 0 ) {
			yield break;
		}
		// Waits until the end of the frame before laying out.
		yield return new WaitForEndOfFrame();
		int listcnt = 0;
		List<GoeDropItemClass> sortList = new List<GoeDropItemClass>();
		for(int i=0; i<AllDataList.Count; i++) {
			GoeDropItemClass	data = AllDataList[i];
			
			if( currentViewMode != ViewMode.ALL ) {
				if( currentViewMode == ViewMode.NOT_GET && data.haveFlg ) {
					continue;
				} else if( currentViewMode == ViewMode.GET && ! data.haveFlg ) {
					continue;
				}
			}
			sortList.Add(data);
			listcnt++;
		}
		
		// Row count rounds up: 10 items with xMaxNum 4 give 2 full rows plus 1 partial row, so 3
		// rows.
		int listnum = listcnt/this.xMaxNum;
		if( listcnt % this.xMaxNum != 0 ) {
			listnum++;
		}
		
		// Dragging and a visible scroll bar are enabled only when the rows do not all fit in
		// listMaxNum.
		if( listnum > this.listMaxNum ) {
			this.MoveList = true;
		} else {
			this.MoveList = false;
		}
		
		if( listnum > this.listMaxNum ) {
			this.ScrollBar.alpha = 1.0f;
		} else {
			this.ScrollBar.alpha = 0.0f;
		}
		
		// A tab with no matching items keeps the emptied list and stops here.
		if( listcnt <= 0 ) {
			yield break;
		}
		
		int max = listcnt-1;
		// The scroll limits are the corners spanned by the first and last icon positions.
		Vector3[] limit = new Vector3[4];
		limit[0] = CreateIconPosition(0);
		limit[1] = CreateIconPosition(max);
		limit[2] = CreateIconPosition(max);
		limit[3] = CreateIconPosition(0);
		
		this.Range.ResetOriginPos();
		this.Range.SetLimitClear();
		this.Range.SetLimitPos(limit, this.intervalHeight, this.intervalHeight, true);
		this.Range.StopCheckRange = false;
		this.ScrollBarController.SetScrollBar( this.Range.transform, this.ScrollBar, 3.1f, listnum, false, this.Range.GetLimitPos(false) );
		
		// int.MinValue makes the first pass compute the visible band.
		int	oldPos = int.MinValue;
		int	oldStart = 0;
		int	oldEnd = 0;
		// Runs until RecycleIcon stops it by name, which works because it is started by name. Each
		// frame it reads the y of Range's transform and rebuilds icons only when the visible index
		// band changes.
		while(true){
			int newPos = (int)this.Range.transform.localPosition.y;
			if( oldPos == newPos ) {
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			int	newStart = 0;
			int	newEnd   = 0;
			this.goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, 0, intervalHeight, xMaxNum, 6, listcnt);
			
			if( oldStart == newStart && oldEnd == newEnd ) {
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			// Icons leaving the band are returned before new ones are taken from the pool.
			this.DeleteDisableIcon(newStart, newEnd, oldStart, oldEnd);
			this.CreateEnableIcon(sortList, newStart, newEnd, oldStart, oldEnd);
			
			// The old values are updated only after a real change, so the next comparison is
			// against the band last built.
			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;
			
			yield return new WaitForEndOfFrame();
		}
	}
	
    /// <summary>
    /// Creates icons for the indexes that entered the band; CreateIconFromIndex skips indexes that
    /// already hold an icon.
    /// </summary>
    private void CreateEnableIcon(List<GoeDropItemClass> list, int newStart, int newEnd, int oldStart, int oldEnd) {
		int	start = int.MinValue;
		int	end   = int.MinValue;
		this.goeCalcIconRowArea.GetCreateIconIndex(ref start, ref end, newStart, newEnd, oldStart, oldEnd);
		
		for(int i=start; i<end; i++) {
			if(	! this.CreateIconFromIndex(i, list) ) {
				continue;
			}
		}
	}

    #region icon 作成、破棄関数 -----------------------------------------

    /// <summary>
    /// 指定したindexのリストアイコンを作成する.
    /// 作成した場合 trueを返し、指定したIconが すでに存在してたら なんもしないし、falseを返す
    /// </summary>
    private bool	CreateIconFromIndex( int index ,  List<GoeDropItemClass> list ) {
		if( this.dicItemIconContents.ContainsKey(index) ) {
			return false;
		}
		// index must lie within the filtered list passed in.
		GoeDropItemClass	data = list[index];
		
		// Icons are parented to Range.transform, so moving it moves every icon with it.
		GameObject sample = GoeIconPoolManager.Instance.CreateItemIcon(data.itemId, false, false, -1, -1, -1, false, Range.transform, data.boxType);
		
        if (sample != null) {
			sample.transform.localScale = new Vector3(1.2f, 1.2f, 0.0f);
			sample.transform.localPosition = this.CreateIconPosition(index);
			
			GoeItemIcon itemIcon = sample.GetComponent<GoeItemIcon>();
			
			if( itemIcon != null ) {
				itemIcon.DisableZIcon();
				// Pressing an icon calls PressDragArea on this object so a drag can start from the
				// icon; clicking calls IconClick with the icon.
				itemIcon.SetIconDown(gameObject, "PressDragArea");
				itemIcon.SetIconClick(gameObject, "IconClick");
				itemIcon.SetDisableAllText();
				itemIcon.DisableMaxSprite();
				// Unowned items are tinted dark grey. Owned items are set to white, so a pooled
				// icon loses any earlier tint.
				if( ! data.haveFlg ) {
					itemIcon.SetColor( new Color(0.2f, 0.2f, 0.2f, 1.0f) );
				} else {
					itemIcon.SetColor( new Color(1.0f, 1.0f, 1.0f, 1.0f) );
				}
			}
			
			this.ItemIconContentsScriptList.Add(itemIcon);
			this.ItemIconContentsObjectList.Add(sample);
			// The key is an index in the filtered list and is valid only until that list is
			// rebuilt, which is why TapTab recycles every icon first.
			this.dicItemIconContents[index] = itemIcon;
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns the icons for indexes that left the band; if both bounds are negative, there is
	/// nothing to remove.
	/// </summary>
	private void	DeleteDisableIcon(int newStart, int newEnd, int oldStart, int oldEnd) {
		int	start = int.MinValue;
		int	end   = int.MinValue;
		this.goeCalcIconRowArea.GetDeleteIconIndex(ref start, ref end, newStart, newEnd, oldStart, oldEnd);
		
		if( start < 0 && end < 0 ) {
			return;
		}
		
		for(int i=start; i<end; i++) {
			this.DeleteMenuFromIndex(i);
		}
	}
	
	// 指定したindexのリストアイコンを削除する. 存在していなかった場合は何もしない
	private void	DeleteMenuFromIndex(int index) {
		if( ! this.dicItemIconContents.ContainsKey(index) ) {
			return;
		}
		GoeItemIcon	itemIcon = this.dicItemIconContents[index];
		this.ItemIconContentsScriptList.Remove(itemIcon);
		this.ItemIconContentsObjectList.Remove(itemIcon.gameObject);
		this.dicItemIconContents.Remove(index);
		
		// The icon is dropped from all three collections before it goes back to the pool, so no
		// entry still points at a reused object.
		GoeIconPoolManager.Instance.RecycleItemIcon(itemIcon.gameObject);
	}
	
	/// <summary>
	/// Stops the band coroutine and the range checks, clears touch state and returns every live
	/// icon. Callers start a new coroutine afterwards if one is needed.
	/// </summary>
	private void	RecycleIcon() {
		this.Range.StopCheckRange = true;
		this.TapArea = false;
		this.vMove = false;
		this.StopCoroutine("CreateListCoroutine");
		
		for(int i=0; i<this.ItemIconContentsObjectList.Count; i++) {
			GoeIconPoolManager.Instance.RecycleItemIcon(this.ItemIconContentsObjectList[i]);
		}
		
		this.ItemIconContentsScriptList.Clear();
		this.ItemIconContentsObjectList.Clear();
		this.dicItemIconContents.Clear();
	}
    #endregion  // icon 作成、破棄関数

    #region アイコン位置取得

    /// <summary>
    /// 指定したindexの表示オブジェクトの位置を算出する.
    /// </summary>
    private Vector3 CreateIconPosition(int count) {
		// Example with xMaxNum 4: index 5 is row 1, column 1, so x is -185 plus intervalHeight and
		// y is 70 minus intervalHeight.
		Vector3	pos = this.IconStartPos;
		int	y = count / this.xMaxNum;
		int	x = count % this.xMaxNum;
		
		pos.x += x * (float)this.intervalHeight;
		pos.y -= y * (float)this.intervalHeight;
		
		return pos;
	}
	#endregion  // アイコン位置取得
//-----------------------------------------------


	//-----------------------------------------------
	//-----------------------------------------------
	//-----------------------------------------------
	//-----------------------------------------------
	//-----------------------------------------------
	public void InitTab() {
		// Opening always starts on ALL, with only tab 0 shown as selected.
		this.currentViewMode = ViewMode.ALL;
		bool flg = false;
		
		for(int i=0; i<this.tabArray.Length; i++) {
			if( i == 0 ) {
				flg = true;
			} else {
				flg = false;
			}
			this.tabArray[i].Init(flg);
		}
	}
	
	#region TAP操作

    /// <summary>
    /// スワイプじゃないかの判定
    /// </summary>
    public bool TapJudgmentCheck() {
		// A press counts as a tap when the list moved less than ClickCheckVal and no more than
		// JudgeTapSecond seconds have passed since PressDragArea.
		float val = Vector3.Distance( this.TapPos, this.listRootObject.transform.localPosition );
		if( Mathf.Abs(val) >= GoeDynamicStatusManager.Instance.ClickCheckVal ) {
			return false;
		}
		if( Time.time - this.TapTime > this.JudgeTapSecond ) {
			return false;
		}
		return true;
	}
	
	// drag areaを押したか
	public void PressDragArea() {
		this.TapArea = true;
		this.vMove = false;
		this.TapTime = Time.time;
		this.TapPos = this.listRootObject.transform.localPosition;
	}

	// Iconをクリックしたか
    // 呼ばれてるし！！！
    private void IconClick(GameObject gameobj) {
		// Opens an item preview for the tapped icon unless the press was a swipe, a preview is
		// already open, the panel tween is playing, or the menu controller is waiting for a tap.
		// The preview is placed at z -900 and is given this object and EndDrawItemPreView to call
		// when it closes.
		if( ! this.TapJudgmentCheck() ) {
			return;
		}
		if( this.DrawItemPreView ) {
			return;
		}
		if( tPosition.enabled ) {
			return;
		}
		if( this.sManager.sMenuController.CheckWaitTap() ) {
			return;
		}
		
		this.ItemPreviewObject = Instantiate(this.ItemPreviewPrafab);
		if(	this.ItemPreviewObject == null ) {
			return;
		}
		
		this.ItemPreViewScr = this.ItemPreviewObject.GetComponent<GoeSlotScene2ItemPreView>();
		if( this.ItemPreViewScr == null ) {
			// A prefab without the preview script is destroyed at once.
			DestroyObject(this.ItemPreviewObject);
			return;
		}
		
		this.ItemPreviewObject.transform.parent = this.transform;
		this.ItemPreviewObject.transform.localScale = Vector3.one;
		this.ItemPreviewObject.transform.localPosition = new Vector3(0.0f, 0.0f, -900.0f);
		
		GoeItemIcon	icon = gameobj.GetComponent<GoeItemIcon>();
		int[]	idList = new int[1];
		idList[0] = icon.iconId;
		
		this.ItemPreViewScr.DropItemWithStageList = this;
		this.ItemPreViewScr.SceneType = GoeSlotScene2ItemPreView.SCENE_TYPE.DROP_ITEM_LIST;
		this.ItemPreViewScr.InitItemPreView();
		this.ItemPreViewScr.EndTarget = gameObject;
		this.ItemPreViewScr.EndFunction = "EndDrawItemPreView";
		
		this.ItemPreViewScr.DrawItemPreView(idList);
		// Set after the preview is drawn; it blocks further taps and dragging until
		// EndDrawItemPreView runs.
		this.DrawItemPreView = true;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f); //message 決定音
	}

	/// <summary>
	/// Destroys the preview if one exists, and clears the flag either way.
	/// </summary>
	public void EndDrawItemPreView() {
		if(	this.ItemPreviewObject != null ) {
			DestroyObject( this.ItemPreviewObject );
			this.ItemPreviewObject = null;
			this.ItemPreViewScr = null;
		}
		
		this.DrawItemPreView = false;
	}
	
	private IEnumerator WaitCloseDrioItemList() {
		// The panel is deactivated 0.31 seconds after the reversed tweens start.
		yield return new WaitForSeconds(0.31f);
		tPosition.gameObject.SetActive(false);
	}
	
	// Backボタンを押したら
	public void TapBackButton() {
		// While a preview is open, the back button closes the preview rather than the list.
		if( this.DrawItemPreView ) {
			this.ItemPreViewScr.TapBackButton();
			return;
		}
		
		// Ignored while the open or close tween is still playing.
		if( tPosition.enabled ) {
			return;
		}
		
		tPosition.Play(false);
		tScale.Play(false);
		BackButtonTween.Play(false);
		// Icons are recycled right away, while the panel stays active until WaitCloseDrioItemList
		// hides it.
		this.RecycleIcon();
		
		this.sManager.UpdateMask(false);
		this.sManager.UpdateDragStageState(true);
		this.sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
		this.sManager.sMenuController.SetWaitTapBackKey();
		
		this.StartCoroutine(this.WaitCloseDrioItemList());
	}
	
	/// <summary>
	/// Maps tab id 0, 1 and 2 to ALL, NOT_GET and GET. Any other id keeps the current mode but
	/// still rebuilds the list.
	/// </summary>
	public void TapTab(int id) {
		switch (id) {
		case 0:
			this.currentViewMode = ViewMode.ALL;
			break;
		case 1:
			this.currentViewMode = ViewMode.NOT_GET;
			break;
		case 2:
			this.currentViewMode = ViewMode.GET;
			break;
		}

        // Listをクリア
		RecycleIcon();
        // Listのスクロールポジションを初期化
		listRootObject.transform.localPosition = Vector3.zero;

        // リストを再作成
		StartCoroutine("CreateListCoroutine");

		// Only the tab whose tabID equals id is shown as selected.
		foreach(GoeAchievementTab tab in this.tabArray) {
			if( tab.tabID == id ) {
				tab.SetEnable();
			} else {
				tab.SetDisable();
			}
		}
	}
	
	/// <summary>
	/// Dragging needs three things: no open preview, a list taller than listMaxNum, and a press
	/// that started on the drag area.
	/// </summary>
	private bool CheckMoveList() {
		if( this.DrawItemPreView ) {
			return false;
		}
		if( ! this.MoveList ) {
			return false;
		}
		if( ! TapArea ) {
			return false;
		}
		return true;
	}
    #endregion  // TAP操作
	
	private void Update(){
		// Eases the list toward the flick target. It stops once within 0.001 units, when
		// Range.reMove is set, or when the root is missing.
		if( vMove ) {
				 if( this.listRootObject != null && ! Range.reMove ) {
				listRootObject.transform.localPosition = Vector3.SmoothDamp(listRootObject.transform.localPosition, MovePos, ref velocity, 0.1f);
				if(Vector3.Distance(listRootObject.transform.localPosition,MovePos) <= 0.001f) {
					vMove = false;
				}
			} else {
				vMove = false;
			}
		}
	}
	//------------INPUT MANAGER EVENT---------------------------
	#region INPUT EVENT -------------------------------------------------------
	
	private void inputTouchMoveDeltaEvent(Vector2 pos) {
		if( ! this.CheckMoveList() ) {
			return;
		}
		
		Vector3 movePos = this.listRootObject.transform.localPosition;
		// Only the vertical part of the drag moves the list.
		movePos.y += pos.y;
		
		this.listRootObject.transform.localPosition = movePos;
	}
	
	private void inputTouchUpEvent(Vector2 pos) {
		if( ! this.CheckMoveList() ) {
			return;
		}
		// Touch up ends the drag, so a later drag needs a new press.
		this.TapArea = false;
		
	}
	
	private void inputTouchCancelEvent(Vector2 pos) {
		if( ! this.CheckMoveList() ) {
			return;
		}
		this.TapArea = false;
	}
	
	private void inputTouchFlickEvent(Vector2 pos) {
		if( ! this.CheckMoveList() ) {
			return;
		}
		this.TapArea = false;
		// A flick ends the drag and sets a target along y at the flick distance times
		// EquipListFlickRatioY, which Update eases toward.
		vMove = true;
		
		MovePos = this.listRootObject.transform.localPosition;
		MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
	}
	#endregion // INPUT EVENT
	
	//-----------------------------------------------
	private void UpdateAcquisition() {
		// Shows the owned share of all drop items, not only the filtered ones, floored to one
		// decimal. For 1 owned of 3, the ratio 0.3333 becomes 333.33, floors to 333, then 33.3,
		// shown as 33.3%. With no data or nothing owned, it shows 0%.
		float hNum = 0.0f;
		float ret = 0.0f;
		
		if( this.AllDataList != null && this.AllDataList.Count > 0 ) {
			for(int i=0; i<this.AllDataList.Count; i++) {
				if( this.AllDataList[i] == null ) {
					continue;
				}
				if( this.AllDataList[i].haveFlg ) {
					hNum = hNum+	1.0f;
				}
			}
		
			if( hNum > 0.0f ) {
				ret = hNum/this.AllDataList.Count;
				
				ret = Mathf.Floor(ret*1000.0f)/10.0f;
			}
		}
		
		this.lAcquisition.text = ret.ToString() + "%";
	}
}
