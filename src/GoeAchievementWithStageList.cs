/*
 * Shows a scrolling pop-up of achievements for one stage, or for the level-up list when
 * sManager.AchievementWithStageID is 999999. StartDrawAchievementWithStageList builds sortedList
 * from the achievements table and computes the clear rate. It then starts CreateListCoroutine,
 * which filters rows by the selected tab and keeps only the visible rows alive, taking them from a
 * pool and returning them as the list scrolls. Touch events drag or flick listRootObject while
 * CheckMoveList allows it, and Update eases a flick toward its target. TapTab and TapBackButton
 * both go through RecycleMenu, which stops the coroutine and returns every live row before the
 * list is rebuilt or closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using P31RestKit;

public class GoeAchievementWithStageList : MonoBehaviour
{
	public int MaxOneFrameCreateListCount = 5;

	public GoeStageSelectManager sManager;
	public TweenPosition tPosition;
	public TweenScale tScale;
	public TweenPosition BackButtonTween;
	public UIScrollBar ScrollBar;

	public GoeAchievementDetailWindow detailWindow;
	public GameObject listRootObject;
	public GameObject detailWindowRoot;
	public GoeRangeSpecification Range;
	public GoeScrollBarController ScrollBarController;

	/// <summary>
	/// Row count above which the list becomes draggable and the scroll bar is shown;
	/// CreateListCoroutine compares the filtered count against it.
	/// </summary>
	public int listMaxNum;
	/// <summary>
	/// Vertical spacing between rows in local units: row i sits at y = 70 - i * intervalHeight, and
	/// the scroll limits use the same formula.
	/// </summary>
	public int intervalHeight;

	/// <summary>
	/// Set by PressDragArea when a press starts on the drag area, and cleared on touch up, cancel
	/// or flick; scrolling only follows touches while it is true.
	/// </summary>
	private bool TapArea;
	private bool MoveList;
	/// <summary>
	/// True while a flick glide is running; Update moves the list toward MovePos and clears it on
	/// arrival.
	/// </summary>
	private bool vMove;
	protected Vector3 MovePos;
	/// <summary>
	/// Press position and time recorded by PressDragArea, read by TapJudgmentCheck.
	/// </summary>
	private Vector3 TapPos;
	private float TapTime;

	[SerializeField]
	private GoeAchievementTab[] tabArray = new GoeAchievementTab[3];
	private enum ViewMode{
		ALL,
		NOT_YET,
		CLEARED
	}
	private ViewMode	currentViewMode;

	private Vector3 StartScale = new Vector3(.00001f, .00001f, .00001f);
	/// <summary>
	/// True during the 0.31 s close delay, so repeated back taps are ignored until the pop-up is
	/// hidden.
	/// </summary>
	private bool CloseListWait;

	public GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();

	/// <summary>
	/// Every shown achievement for the current stage, in display order and before tab filtering;
	/// the rate label is computed from it.
	/// </summary>
	ArrayList sortedList = new ArrayList();

	/// <summary>
	/// These three collections track the live pooled rows. The dictionary key is the row index in
	/// the filtered list, which lets CreateIconFromIndex skip rows already built and lets
	/// DeleteMenuFromIndex find them.
	/// </summary>
	private List<GameObject> AchievementListContentsObjectList = new List<GameObject>();
	private List<GoeAchievementListContents> AchievementListContentsScriptList = new List<GoeAchievementListContents>();
	private Dictionary<int, GoeAchievementListContents> dicAchievementListContents = new Dictionary<int, GoeAchievementListContents>();

	/// <summary>
	/// Smoothing state carried between frames by Vector3.SmoothDamp in Update.
	/// </summary>
	protected Vector3 velocity = Vector3.zero;
	public float JudgeTapSecond = 0.6f;

	/// <summary>
	/// Hides the detail window and the pop-up, so nothing shows until
	/// StartDrawAchievementWithStageList runs.
	/// </summary>
	void Start()
	{
		if(detailWindow != null ){
			detailWindow.Disable();
		}
		tPosition.gameObject.SetActive(false);
		detailWindowRoot.SetActive(false);
	}

	void OnEnable(){
		// The input events are static, so each subscription here is paired with a removal in
		// OnDisable; this keeps a disabled list from receiving touches.
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}

	void OnDisable(){
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}

	public void StartDrawAchievementWithStageList(){

		// The tween starts at the tapped button's x divided by a fixed factor, with fixed y and z,
		// and at a near-zero scale, so the pop-up grows out from that point.
		float x = sManager.AchievementWithStageButtonPos.x / 1.388889f;
		Vector3 Pos = new Vector3(x, 270.0f, -150.0f);

		// 倍率 0.00001 to 1
		tPosition.gameObject.transform.localScale = StartScale ;
		// pos
		tPosition.gameObject.transform.localPosition = Pos ;
		tPosition.from = Pos;

		transform.localPosition = Vector3.zero;
		listRootObject.transform.localPosition = Vector3.zero;

		// InitTab runs first because it resets the view mode to ALL, and CreateListCoroutine
		// filters rows by that mode.
		InitTab();

		// sortedList must be built before the rate label and the coroutine read it. The coroutine
		// is started by name because Unity's StopCoroutine(string), used in RecycleMenu, only
		// stops coroutines that were started by name.
		CreateAchievementListData();
		UpdateAchievementRate();
		StartCoroutine("CreateListCoroutine");

		tPosition.gameObject.SetActive(true);

		StartCoroutine(RefreshDetailesWindow());

		// Play(true) runs the tweens forward; TapBackButton plays them in reverse to close.
		tPosition.Play(true);
		tScale.Play(true);
		BackButtonTween.Play(true);

	}

	/// <summary>
	/// Reads the achievement IDs for the current stage and skips entries that are hidden or that
	/// don't match the user's character type. It wraps each remaining entry with its clear flag and
	/// new flag, then sorts the list.
	/// </summary>
	private void CreateAchievementListData(){

		GoeTableData tableData;
		tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");

		if( tableData == null){
			return ;
		}

		List<int> AchievementIDList = null;
		sortedList.Clear() ;
		// 999999 is the fixed ID set by the level-up list button; that mode reads
		// LvUpAchievementIDList and uses a different title text.
		if ( sManager.AchievementWithStageID == 999999){
			Title.text = GoeDataTableManager.Instance.GetText(2002244);
			AchievementIDList = GoeQuestAchievementManagerParamater.Instance.LvUpAchievementIDList;
			// If the list is empty, sortedList stays empty, because it is cleared before the early
			// return.
			if(AchievementIDList == null || AchievementIDList.Count <= 0){
				return ;
			}

		} else{
			Title.text = GoeDataTableManager.Instance.GetText(2002209);
			// A stage with no entry in AchievementWithStageIDList leaves sortedList empty, so no
			// rows are built and the rate shows 0%.
			if(GoeQuestAchievementManagerParamater.Instance.AchievementWithStageIDList.ContainsKey(sManager.AchievementWithStageID) == false){
				return ;
			}
			AchievementIDList = GoeQuestAchievementManagerParamater.Instance.AchievementWithStageIDList[sManager.AchievementWithStageID];
			if(AchievementIDList == null || AchievementIDList.Count <= 0){
				return ;
			}

		}

		List<int> ClearAchievementList = GoeUserStatusManager.Instance.GetClearAchievementList();

		for(int i = 0 ; i < AchievementIDList.Count ; i++){

			int id =  AchievementIDList[i];

			if(tableData.GetIntFromId(id, "mflg") == 0){
				// 非表示クエストは作らない
				continue;
			}

			if( GoeGenericFunction.Instance.CheckAchievementCharaType(tableData, id, GoeUserStatusManager.Instance.UserType) == false){
				continue ;
			}

			AchievementListContents acData = new AchievementListContents(tableData, tableData.GetKeyIndex(id));
			// An ID of 0 is never counted as cleared, even if the clear list contains 0.
			if( acData.ID != 0 && ClearAchievementList.Contains(acData.ID) == true ){
				acData.SetClearFlag(true);
			} else {
				acData.SetClearFlag(false);
			}

			acData.NewFlg = tableData.GetIntFromId(id, "mNewDate");

			sortedList.Add(acData);
		}


		// The sort puts uncleared entries first, then orders them by ascending myRecordSort.
		GoeAchievementWithStageSortClass stClass = new GoeAchievementWithStageSortClass();
		sortedList.Sort(stClass);
	}


	/// <summary>
	/// Filters sortedList by the current tab and sets up the scroll limits and the scroll bar. It
	/// then loops for as long as the list is open, building the rows that scroll into view and
	/// recycling those that leave; only RecycleMenu stops it.
	/// </summary>
	private IEnumerator CreateListCoroutine(){

		if(sortedList == null || sortedList.Count <= 0){
			yield break;
		}

		// Waits for the end of the frame before touching layout.
		yield return new WaitForEndOfFrame();

		int listcnt = 0;
		List<AchievementListContents> sortList = new List<AchievementListContents>();
		for(int i = 0 ; i < sortedList.Count ; i++){

			AchievementListContents acData = (AchievementListContents)sortedList[i];

			if( currentViewMode != ViewMode.ALL){
				if(currentViewMode == ViewMode.NOT_YET && acData.isCleared == true){
					continue;
				} 
				if(currentViewMode == ViewMode.CLEARED && acData.isCleared == false){
					continue;
				}
			}


			sortList.Add(acData);

			listcnt++;
		}

		// For example, with listMaxNum 5, six filtered rows make the list draggable and show the
		// scroll bar, while five rows do neither.
		if(listcnt > listMaxNum){
			MoveList = true;
		} else{
			MoveList = false;
		}

		// 枠を出すかどうか
		if( listcnt > listMaxNum){
			ScrollBar.alpha = 1 ;
		} else{
			ScrollBar.alpha = 0 ;
		}


		// If the tab filters out every row, no rows are built and the scroll range is not set up.
		if(listcnt <= 0){
			yield break;
		}


		// The limits span the y of the first and last rows. For example, intervalHeight 100 with 5
		// rows gives y from 70 down to 70 - 4 * 100 = -330.
		Vector3[] limit = new Vector3[4];
		limit[0].Set(0 , intervalHeight * 0 + 70 , 0);
		limit[1].Set(0 , intervalHeight * (-1 * (listcnt -1)) + 70 , 0);
		limit[2].Set(0 , intervalHeight * (-1 * (listcnt-1)) + 70 , 0);
		limit[3].Set(0 , intervalHeight * 0 + 70 , 0);

		Range.ResetOriginPos();
		Range.SetLimitClear();
		Range.SetLimitPos(limit, 500 , intervalHeight , true);
		Range.StopCheckRange = false;
		ScrollBarController.SetScrollBar(Range.transform, ScrollBar, 3.5f , listcnt , false , Range.GetLimitPos(false));


		// oldPos starts at int.MinValue so the first pass always computes a range; oldStart and
		// oldEnd at 0 mean no rows are built yet.
		int oldPos = int.MinValue;
		int oldStart = 0;
		int oldEnd = 0;

		while(true){

			// The position is cast to an int, so sub-unit moves don't trigger a recompute.
			int newPos = (int)	Range.transform.localPosition.y;

			if(oldPos == newPos){
				yield return new WaitForEndOfFrame();
				continue ;
			}

			int newStart = 0;
			int newEnd = 0;
			// Asks goeCalcIconRowArea for the index range to draw at the current scroll position,
			// limited by listcnt.
			goeCalcIconRowArea.GetDrawIconIndex( ref newStart, ref newEnd , newPos , 0 , intervalHeight , 1, 6 , listcnt);

			if( oldStart == newStart && oldEnd == newEnd ){
				yield return new WaitForEndOfFrame();
				continue;
			}

			// 必要のないものは消す
			DeleteDisableMenu(newStart  , newEnd , oldStart , oldEnd);

			// 必要な物は作る
			CreateEnableMenu(sortList, newStart , newEnd , oldStart , oldEnd );

			// The range is remembered only after the rows are updated, so the next comparison is
			// made against what is actually built.
			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;

			yield return new WaitForEndOfFrame();

		}


	}


	/// <summary>
	/// Builds each row in the [start, end) range that GetCreateIconIndex derives from the old and
	/// new visible ranges.
	/// </summary>
	private void CreateEnableMenu(List<AchievementListContents> list, int newStart , int newEnd , int oldStart , int oldEnd ){

		int start = int.MinValue;
		int end = int.MinValue;
		goeCalcIconRowArea.GetCreateIconIndex(ref start, ref end , newStart , newEnd , oldStart , oldEnd);	

		for(int i = start ; i < end ; i++){
			if( CreateIconFromIndex(i , list) == false){
				continue;
			}
		}
	}


	/// <summary>
	/// Returns false when the index already has a live row, which keeps a row from being built
	/// twice. Otherwise it takes a row from the pool, places it at y = 70 - index * intervalHeight,
	/// fills it with the data and gives it a reference back to this list.
	/// </summary>
	private bool CreateIconFromIndex(int index, List<AchievementListContents> list){

		if( dicAchievementListContents.ContainsKey(index) == true){
			return false;
		}

		AchievementListContents info = list[index];

		GameObject menu = GoeAchievementListContentsPoolManager.Instance.CreateAchievementListContents( listRootObject.transform ,true);

		if(menu != null)
		{
			menu.transform.localScale = Vector3.one;
			menu.transform.localPosition = new Vector3(0 , intervalHeight * (-index) + 70 , 0);
			GoeAchievementListContents ListC = menu.GetComponent<GoeAchievementListContents>();
			if( ListC != null){
				ListC.SetAchievementData(info , null);
				ListC.SetParentObject(this);
			}

			AchievementListContentsScriptList.Add(ListC);
			AchievementListContentsObjectList.Add(menu);
			dicAchievementListContents[index] = ListC;
		}

		return true;

	}

	/// <summary>
	/// Recycles each row in the [start, end) range from GetDeleteIconIndex. Negative start and end
	/// together mean nothing left view.
	/// </summary>
	private void DeleteDisableMenu(int newStart , int newEnd , int oldStart , int oldEnd ){
		int start = int.MinValue;
		int end = int.MinValue;
		goeCalcIconRowArea.GetDeleteIconIndex(ref start, ref end , newStart , newEnd , oldStart , oldEnd);		

		// 削除なし
		if(start < 0 && end < 0){
			return ;
		}


		for(int i = start ; i < end ; i++){
			DeleteMenuFromIndex(i);
		}

	}


	/// <summary>
	/// Indices with no live row are ignored, so a delete range may cover rows that were never
	/// built.
	/// </summary>
	private void DeleteMenuFromIndex(int index){

		if( dicAchievementListContents.ContainsKey(index) == false){
			return ;
		}

		GoeAchievementListContents ListC = dicAchievementListContents[index];
		AchievementListContentsScriptList.Remove(ListC);
		AchievementListContentsObjectList.Remove(ListC.gameObject);
		dicAchievementListContents.Remove(index);

		GoeAchievementListContentsPoolManager.Instance.RecycleAchievementListContents(ListC.gameObject);

	}


	/// <summary>
	/// Stops range checks and touch handling, stops the row coroutine, and returns every live row
	/// to the pool.
	/// </summary>
	private void RecycleMenu(){
		
		Range.StopCheckRange = true;
		TapArea = false ;
		vMove = false;

		// The coroutine must stop before the dictionary is cleared. Otherwise its remembered
		// oldStart and oldEnd would still count as built the rows just returned, and those rows
		// would not be recreated.
		StopCoroutine("CreateListCoroutine");

		for(int i = 0 ; i < AchievementListContentsObjectList.Count ; i++){
			GoeAchievementListContentsPoolManager.Instance.RecycleAchievementListContents(AchievementListContentsObjectList[i]);
		}
		AchievementListContentsScriptList.Clear();
		AchievementListContentsObjectList.Clear();
		dicAchievementListContents.Clear();

	}


	/// <summary>
	/// Turns the detail window's list root off and then back on, one frame apart.
	/// </summary>
	private IEnumerator RefreshDetailesWindow(){

		yield return new WaitForEndOfFrame();
		detailWindow.GetlistRoot().SetActive(false);

		yield return new WaitForEndOfFrame();
		detailWindow.GetlistRoot().SetActive(true);

	}




	/// <summary>
	/// The list follows touches only when the detail window is closed, the list has more rows than
	/// listMaxNum, and the press began on the drag area.
	/// </summary>
	private bool CheckMoveList(){

		if(detailWindow.isEnable == true){
			return false;
		}

		if(MoveList == false){
			return false ;
		}

		if(TapArea == false){
			return false ;
		}

		return true ;
	}


	/// <summary>
	/// A press counts as a tap only if the list moved less than ClickCheckVal from where the press
	/// began and no more than JudgeTapSecond seconds have passed since it.
	/// </summary>
	public bool TapJudgmentCheck(){  
		float dis = Vector3.Distance(TapPos, listRootObject.transform.localPosition);
		if(Mathf.Abs(dis)  >= GoeDynamicStatusManager.Instance.ClickCheckVal){
			return false ;
		}
		if(Time.time - TapTime > JudgeTapSecond ){
			return false ;
		}
		return true ;
	}
	/// <summary>
	/// Records the start of a press so the touch handlers and TapJudgmentCheck can use it, and
	/// cancels any flick glide that is running.
	/// </summary>
	public void PressDragArea(){
		        TapArea = true ;
		        vMove = false ;	
		TapTime = Time.time ;
		TapPos = listRootObject.transform.localPosition ;
	}

	/// <summary>
	/// Resets the mode to ALL and marks tab 0 as active and all other tabs as inactive.
	/// </summary>
	public void InitTab(){
		currentViewMode = ViewMode.ALL ;
		bool i = false;
		for(int t = 0 ; t < tabArray.Length ; t++){
			if(t==0){
				i = true;
			} else{
				i = false;
			}
			tabArray[t].Init(i);
		}
	}

	/// <summary>
	/// An id other than 0, 1 or 2 keeps the current mode but still rebuilds the list. The list is
	/// scrolled back to the top before the coroutine restarts.
	/// </summary>
	public void TapTab (int id){

		switch(id){
		case 0:
			currentViewMode = ViewMode.ALL ;
			break ;
		case 1:
			currentViewMode = ViewMode.NOT_YET ;
			break ;
		case 2:
			currentViewMode = ViewMode.CLEARED ;
			break ;
		}
		RecycleMenu() ;
		listRootObject.transform.localPosition = Vector3.zero ;
		StartCoroutine("CreateListCoroutine");

		foreach(GoeAchievementTab tab in tabArray){
			if(tab.tabID == id){
				tab.SetEnable();
			} else{
				tab.SetDisable();
			}
		}
	}

	public void TapListContents(AchievementListContents selectedData){
		detailWindowRoot.SetActive(true);
		detailWindow.Init(selectedData);
	}

	/// <summary>
	/// Ignored while the detail window is open or a close is still running.
	/// </summary>
	public void TapBackButton(){
		if( detailWindow.isEnable == true){
			return;
		}
		if(CloseListWait == true){
			return;
		}

		tPosition.Play(false);
		tScale.Play(false);
		BackButtonTween.Play(false);
		// Live rows go back to the pool before the stage selection state is restored.
		RecycleMenu();

		sManager.UpdateMask(false);
		sManager.UpdateDragStageState(true);
		sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE , NorvaLix.STAGE_PHASE.NONE);
		StartCoroutine(WaitCloseAchievementWithStageList());
		sManager.sMenuController.SetWaitTapBackKey();

	}
	/// <summary>
	/// Waits 0.31 s before hiding the pop-up and the detail window.
	/// </summary>
	private IEnumerator WaitCloseAchievementWithStageList(){

		CloseListWait = true ;
		yield return new WaitForSeconds(0.31f);
		CloseListWait = false ;

		tPosition.gameObject.SetActive(false);
		detailWindowRoot.SetActive(false);

	}

	void Update()
	{
		if(vMove){
			// The glide is cancelled when Range.reMove is set or the list root is missing.
			if( listRootObject != null && Range.reMove == false){
				listRootObject.transform.localPosition = Vector3.SmoothDamp( listRootObject.transform.localPosition, MovePos, ref velocity, 0.1f );
				if( Vector3.Distance(listRootObject.transform.localPosition , MovePos) <= 0.001f){
					vMove = false;
				}
			} else{
				vMove = false;
			}
		}
	}
	/// <summary>
	/// Drags the list vertically by the touch's y delta; the x delta is ignored.
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos){
		if(! CheckMoveList() ){
			return ;
		}

		Vector3 p = listRootObject.transform.localPosition;
		p.y += pos.y ;
		listRootObject.transform.localPosition = p;
	}

	private void inputTouchUpEvent(Vector2 pos){
		if(! CheckMoveList() ){
			return ;
		}

		TapArea = false ;
	}

	private void inputTouchCancelEvent(Vector2 pos){
		if(! CheckMoveList() ){
			return ;
		}

		TapArea = false ;
	}

	/// <summary>
	/// Ends the drag and sets a glide target. The target is the current position plus the flick's y
	/// scaled by EquipListFlickRatioY.
	/// </summary>
	private void inputTouchFlickEvent(Vector2 pos){
		if(! CheckMoveList() ){
			return ;
		}

		TapArea = false ;
		vMove = true ;

		MovePos = listRootObject.transform.localPosition;

		MovePos.y += (pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY);
	}

	/// <summary>
	/// The rate is taken over all of sortedList, whatever tab is selected, and truncated to one
	/// decimal place. For example, 2 cleared of 3 gives 0.6667 → Floor(666.7) = 666 → 66.6, shown
	/// as "66.6%". With none cleared it shows "0%".
	/// </summary>
	private void UpdateAchievementRate(){

		float clearCnt = 0;
		float rate = 0 ;
		if(sortedList != null && sortedList.Count > 0){
			for(int i = 0 ; i < sortedList.Count ; i ++){
				if( sortedList[i] == null ){
					continue ;
				}
				AchievementListContents aData = (AchievementListContents)sortedList[i];
				if( aData.isCleared == true){
					clearCnt++;
				}
			}
			if(clearCnt > 0){
				rate = clearCnt / sortedList.Count ;
				// 小数点以下三位を切り捨て
				rate = Mathf.Floor(rate * 1000) / 10;
			}
		}

		lAchievementRate.text = rate.ToString() + "%";
	}


	public UILabel Title;
	public UILabel lAchievementRate;

}

/// <summary>
/// Also used by GoeLvUpAchievementListButton. Nulls sort first, then uncleared before cleared, then
/// ascending myRecordSort.
/// </summary>
public class GoeAchievementWithStageSortClass : IComparer
{
	public int Compare(object x, object y){

		if( x == null && y == null){
			return 0 ;
		}
		if( x == null){
			return -1 ;
		}
		if( y == null){
			return 1;
		}

		AchievementListContents xdata = x as AchievementListContents ;
		AchievementListContents ydata = y as AchievementListContents ;

		int xs = xdata.myRecordSort;
		int ys = ydata.myRecordSort;

		// Cleared maps to 1 and uncleared to 0, so uncleared entries compare lower and come first.
		int xi = xdata.isCleared == true ? 1 : 0 ;
		int yi = ydata.isCleared == true ? 1 : 0 ;


		if( xi < yi){
			// x の方が 優先度が上
			return -1 ;
		} else if( xi > yi){
			// y の方が優先度が上
			return 1 ;
		} 


		if( xs < ys){
			// x の方が 優先度が上
			return -1 ;
		} 
		return  1 ;

	}

}
