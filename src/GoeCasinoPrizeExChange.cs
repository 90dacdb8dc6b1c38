/*
 * Runs the casino prize exchange screen. InitScene asks the server for the casino info and then
 * the exchange info, and waits for both replies. It then sorts the shared PrizeInfoList into
 * weapon, accessory, dress and other lists by item category and exchange window, and lays out the
 * list for the chosen tab. Rows are pooled and created lazily by a coroutine that keeps alive only
 * the rows near the current scroll position; three collections track those rows and must change
 * together. An exchange goes from the row tap to the count dialog, the confirmation dialog and a
 * server request, then updates counts, refreshes rows and shows the result dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//=================================================================================================
//! カジノ交換所シーン
//-------------------------------------------------------------------------------------------------
public class GoeCasinoPrizeExChange : BriterenSceneBase {

//=================================================================================================
//変数定義
//-------------------------------------------------------------------------------------------------
	private enum PRIZE_TYPE {
		/// <summary>
		/// Values double as indexes into CategoryButton in UpdateCategoryButton, so their order
		/// must match the button array set in the inspector.
		/// </summary>
		MEDAL = 0,
		WEAPON,
		ACCSE,
		DRESS,
		OTHER,
	};

	/// <summary>
	/// Starts on the weapon tab; CreatePrizeInfoList reads it to choose which category list to lay
	/// out.
	/// </summary>
	private PRIZE_TYPE PrizeType = PRIZE_TYPE.WEAPON;
	/// <summary>
	/// Written back to the panel's clipRange every time a tab is laid out, undoing any clip offset
	/// left by earlier scrolling.
	/// </summary>
	private Vector4 PanelClipRange = new Vector4(97f, -72f, 700f, 412f);
	private Vector3 StartMenuPos = new Vector3(96f, 75f, -10f);
	/// <summary>
	/// Row i sits at StartMenuPos.y minus yInterval times i, so row 3 is at y = 75 - 390 = -315.
	/// </summary>
	private int yInterval = 130;
	/// <summary>
	/// Lists with fewer rows than this neither scroll nor show the scroll bar.
	/// </summary>
	private int SpringStartNum = 4;
	/// <summary>
	/// Carried from frame to frame by Vector3.SmoothDamp in Update while a flick glides.
	/// </summary>
	protected Vector3 velocity = Vector3.zero;

	public GameObject ListRoot;
	public GameObject CasinoPurchasePrefab;
	public GameObject newItemGetPrefab;
	public GameObject CasinoStageListPrefab;
	public GameObject CenterRoot;
	public GameObject ItemPreviewPrafab;

	//生成したアイテム一覧
	private List<GameObject> PrizeInfoMenuList = new List<GameObject>();

	//交換可能アイテム一覧
	private List<PrizeInfo> WeaponPrizeInfoList = new List<PrizeInfo>();
	private List<PrizeInfo> AccsePrizeInfoList = new List<PrizeInfo>();
	private List<PrizeInfo> DressPrizeInfoList = new List<PrizeInfo>();
	private List<PrizeInfo> OtherPrizeInfoList = new List<PrizeInfo>();
	
	//交換可能アイテムスクリプト一覧 Key:itemid_eid
	private Dictionary<string, GoeCasinoPrizeInfoMenu> PrizeInfoMenuScriptList = new Dictionary<string, GoeCasinoPrizeInfoMenu>();

	//交換アイテム表示用
	private GameObject ItemPreviewObject;

	//カジノ購入ダイアログ
	private GameObject CasinoPurchase;
	/// <summary>
	/// Created once in Start and kept for the scene; TapBackButton asks its script to show the
	/// stage choices.
	/// </summary>
	private GameObject CasinoStageList;

	public UIPanel ListRootPanel;
	public BriterenCasinoCommonGUI CasinoCommonGUI;
	public UIScrollBar ScrollBar;
	public GoeScrollBarController ScrollBarController;

	public TweenPosition ResultDialogTween;
	public UILabel ResultDialogLabel;

	public GoeCasinoPrizeCategoryButton[] CategoryButton;
	public GoeMaskAnimation ma;
	public GoeMaskAnimation ma2;

	private GoeCasinoStageList CasinoStageListScript;
	private GoeSlotScene2ItemPreView ItemPreViewScr;

	/// <summary>
	/// Held true by InitScene until both server replies have arrived with success.
	/// </summary>
	private bool WaitAPI = false;
	/// <summary>
	/// True while the result dialog is shown, so the back button closes that dialog instead of
	/// leaving.
	/// </summary>
	private bool DrawResultDialogFlg = false;
	/// <summary>
	/// Set when a touch lands on the list area collider and cleared on touch up, cancel or flick;
	/// dragging moves the list only while it is set.
	/// </summary>
	private bool TapArea = false;
	/// <summary>
	/// False when the current tab has fewer than SpringStartNum rows, which blocks drag and flick.
	/// </summary>
	private bool MoveList = false;
	/// <summary>
	/// True while Update glides the list toward MovePos after a flick.
	/// </summary>
	private bool vMove = false;

	//アイテム詳細表示中
	public bool DrawItemPreView = false;

	public GoeRangeSpecification Range;
	public GoeCasinoPrizeExChangeNumSelectDialog PrizeExChangeNumSelectDialog;
	public GoeCasinoPrizeExChangeConfirmationDialog PrizeExChangeConfirmationDialog;
	protected Vector3 MovePos;
	/// <summary>
	/// Set while the new item effect plays and cleared by ItemGetPerformEnd, which the effect calls
	/// by name; the back button is ignored meanwhile.
	/// </summary>
	public bool ItemGetEndPerform {get; set;}
	/// <summary>
	/// The prize chosen in TapExChangeButton; every later step of the exchange reads it.
	/// </summary>
	private PrizeInfo SelectPrizeInfo;
	/// <summary>
	/// Keyed by row index, this map, the key string map and PrizeInfoMenuList describe the same
	/// live rows: CreateIconFromIndex adds to all three, DeleteListFromIndex removes from all three
	/// and RecyclePrizeInfoMenu clears all three.
	/// </summary>
	protected Dictionary<int, GoeCasinoPrizeInfoMenu> dicPrizeInfoMenu = new Dictionary<int, GoeCasinoPrizeInfoMenu>();
	/// <summary>
	/// Works out which row indexes should exist for the current scroll position.
	/// </summary>
	public GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();

//=================================================================================================
//API
//-------------------------------------------------------------------------------------------------
	void Start() {

		// A time of 0 closes both masks at once, so the scene starts with them shut.
		GoeMaskManager.Instance.CloseMask(ma, 0f);
		GoeMaskManager.Instance.CloseMask(ma2, 0f);
		ItemGetEndPerform = false;

		CasinoStageList = Instantiate(CasinoStageListPrefab);
		CasinoStageList.transform.parent = CenterRoot.transform;
		CasinoStageList.transform.localScale = Vector3.one;
		// Created once here under CenterRoot, and its script is kept for TapBackButton.
		CasinoStageList.transform.localPosition = new Vector3(0f, 0f, -1000f);
		CasinoStageListScript = CasinoStageList.GetComponent<GoeCasinoStageList>();
	}

	void OnEnable () {
		// Each handler added here is removed in OnDisable; the two lists must stay matched so the
		// static manager events never call a disabled scene.
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}

	void OnDisable () {
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}

	public override void SceneInit() {
		// Setup runs as a coroutine because it has to wait on the server.
		StartCoroutine(InitScene());
	}

	public override void SceneRelease() {
		// Rows go back to the pool before the scene manager is told the release is done.
		RecyclePrizeInfoMenu();
		GoeSceneManager.Instance.FinSceneRelease();
	}

	public IEnumerator StartDrawScene() {
		DrawAddSceneNonBG();
		// The short wait lets the added scene draw before the fade-in starts.
		yield return new WaitForSeconds(0.01f);
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}
	//=================================================================================================
	//ユーザー定義関数
	//-------------------------------------------------------------------------------------------------
	//初期化
	IEnumerator InitScene() {

		// Set before the request so the loop below waits until RecvExChangeInfo clears it; if
		// either request returns a non-OK code it stays true and setup does not go on.
		WaitAPI = true;
		//交換アイテム一覧取得
		CallBack.NetWorkCallBack cb = RecvCasinoInfo;
		// 14099 is the ID that ChangeScene maps to the CASINO_PRIZE scene.
		GalreBexVariable.Instance.CasinoInfo(14099,cb);
		while(WaitAPI){
			yield return new WaitForEndOfFrame();
		}

		//範囲指定初期化
		CallBack.RangeCallBack rcb = RangeCallBack;
		Range.cb = rcb;
		// The range callback is wired here, but range checks stay off until CreatePrizeInfoList
		// sets limits for a non-empty list.
		Range.StopCheckRange = true;

		// Order matters: the lists are cleared, then refilled from the server data, then the
		// current tab is laid out from them.
		RefreshUI();
		UpdateCategoryButton();
		InitPrizeInfoList();
		CheckPrizeInfoList();
		CreatePrizeInfoList();

		//賞品カジノ販売画面から戻ってきた場合は、カジノ購入ダイアログを開く
		if (GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType == GoeCasinoInfo.CHANGE_TYPE.PRIZE) {
			// Reset first so that coming back to this scene later does not reopen the purchase
			// dialog.
			GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType = GoeCasinoInfo.CHANGE_TYPE.NONE;
			TapCasinoPurchaseButton();
		}

		StartCoroutine(StartDrawScene());
	}

	//=================================================================================================
	//ws系
	void RecvCasinoInfo (GalreBex.ErrorCode eCode) {
		if (eCode == GalreBex.ErrorCode.s_OK) {
			// The exchange info request starts only after the casino info succeeds, so the two
			// calls run one after the other.
			CallBack.NetWorkCallBack cb = RecvExChangeInfo;
			GalreBexVariable.Instance.CasinoPrizeExchangeInfo(cb);
		}
	}

	void RecvExChangeInfo(GalreBex.ErrorCode eCode) {
		if (eCode == GalreBex.ErrorCode.s_OK) {
			WaitAPI = false;
		}
	}

//=================================================================================================
//RefreshUI
//-------------------------------------------------------------------------------------------------
	void RefreshUI() {
		CasinoCommonGUI.Init();
		// Medal and stamina are read from the shared status managers, so calling this again after
		// a purchase or exchange shows the new values.
		CasinoCommonGUI.SetMedalLabel(GoeUserStatusManager.Instance.GetCasinoMedal(), false, false);
		CasinoCommonGUI.SetStaminaValue(
			GoeDynamicStatusManager.Instance.casinoInfo.stamina,
			GoeDynamicStatusManager.Instance.casinoInfo.maxStamina,
			true
		);
	}

	void UpdateCategoryButton() {

		// Only the button whose index equals the current PRIZE_TYPE is marked selected; WEAPON (1)
		// selects CategoryButton[1].
		for (int i = 0; i < CategoryButton.Length; i++) {
			if (i == (int)PrizeType) {
				CategoryButton[i].SetSelect(true);
			} else {
				CategoryButton[i].SetSelect(false);
			}
		}
	}

	void InitPrizeInfoList() {
		// Called only from InitScene, before any row objects have been created.
		PrizeInfoMenuList.Clear();
		
		WeaponPrizeInfoList.Clear();
		AccsePrizeInfoList.Clear();
		DressPrizeInfoList.Clear();
		OtherPrizeInfoList.Clear();

		PrizeInfoMenuScriptList.Clear();

		dicPrizeInfoMenu.Clear();
	}

	void CheckPrizeInfoList() {
		// The shared list that the exchange info request fills and UpdatePrizeInfoList edits.
		List<PrizeInfo> TmpPrizeInfoList = GoeDynamicStatusManager.Instance.casinoInfo.PrizeInfoList;
			
		//交換可能アイテム一覧がある場合
		if (TmpPrizeInfoList != null && TmpPrizeInfoList.Count > 0) {
			//武器・アクセサリ・着ぐるみ・その他に振り分け
			for (int i = 0; i < TmpPrizeInfoList.Count; i++) {
				PrizeInfo Info = TmpPrizeInfoList[i];

				// 交換期間確認
				if (!CheckBeforeTheStartTime(Info)) { continue; }
				// カテゴリ確認 
				int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", Info.ItemID, "category");

				// The weapon check comes first; otherwise category 97 goes to accessories, 98 to
				// dresses and anything else to other.
				if (GoeGenericFunction.Instance.CheckWeaponCategory(category)) {		//武器
					WeaponPrizeInfoList.Add(Info);
				} else if (category == 97) {											//アクセサリ
					AccsePrizeInfoList.Add(Info);
				} else if (category == 98) {											//着ぐるみ
					DressPrizeInfoList.Add(Info);
				} else {																//その他
					OtherPrizeInfoList.Add(Info);
				}
			}
		}
	}

	// 交換期間確認処理
	bool CheckBeforeTheStartTime(PrizeInfo info){
		// Returns false if a start time parses and is still ahead (offset above 0) or an end time
		// parses and has passed (offset 0 or below); a time that fails to parse sets no limit on
		// that side, so a prize with neither is always kept.
		int Year;
		int Month;
		int Day;
		int Hour;
		int Minute;
		int Week = 0;

		// まずは、交換期間開始日が設定されていたかを確認
		if (GoeGenericFunction.Instance.GetFreeWordNotificationYMD(info.StartTime, out Year, out Month, out Day, out Hour, out Minute, out Week)) {
			// 開始日時を取得
			long StartOffset = GoeGenericFunction.Instance.GetOffsetReainingTime(Year,Month,Day,Hour,Minute,Week);

			// 開始日時前であればfalseを返却
			if (StartOffset > 0) { return false; }
		}

		// 次に、交換期間終了日が設定されていたかを確認
		if (GoeGenericFunction.Instance.GetFreeWordNotificationYMD(info.EndTime, out Year, out Month, out Day, out Hour, out Minute, out Week)) {
			// 終了日時を取得
			long EndOffset = GoeGenericFunction.Instance.GetOffsetReainingTime(Year,Month,Day,Hour,Minute,Week);
			 
			// 終了日時を過ぎているかどうか、過ぎているようであればfalseを返却
			if (EndOffset <= 0) { return false;	}
		}

		return true;
	}

	void InitUIbeforeCreateList() {
		//リスト初期化
		ListRootPanel.clipRange = PanelClipRange;
		// The list root goes back to its origin and old rows are pooled, so each tab starts
		// unscrolled.
		ListRoot.transform.localPosition = Vector3.zero;

		RecyclePrizeInfoMenu();
	}

	void CreatePrizeInfoList() {

		//UI初期化
		InitUIbeforeCreateList();
		// The lazy row loop never ends on its own, so the old tab's loop is stopped here even when
		// the new tab is the medal tab or empty; the string form stops only coroutines started by
		// name, as done below.
		StopCoroutine("CreatePrizeInfoListObject");

		//メダルをクリックした場合はリストを表示しなくてよい
		if (PrizeType == PRIZE_TYPE.MEDAL) return;

		List<PrizeInfo> TmpList = null;

		switch (PrizeType) {
		case PRIZE_TYPE.WEAPON:
			TmpList = WeaponPrizeInfoList;
			break;
		case PRIZE_TYPE.ACCSE:
			TmpList = AccsePrizeInfoList;
			break;
		case PRIZE_TYPE.DRESS:
			TmpList = DressPrizeInfoList;
			break;
		case PRIZE_TYPE.OTHER:
			TmpList = OtherPrizeInfoList;
			break;
		}

		//リストに描画
		if (TmpList == null || TmpList.Count <= 0) return;

		vMove = false;

		// Index of the last row, e.g. 5 prizes give 4; its position marks the far limit of
		// scrolling.
		int PosCount = TmpList.Count - 1;

		// The first and last row positions set the range limits and the scroll bar's range.
		Vector3[] PosList = new Vector3[4];
		PosList[0] = CreatePosition(0);
		PosList[1] = CreatePosition(PosCount);
		PosList[2] = CreatePosition(PosCount);
		PosList[3] = CreatePosition(0);
		Range.ResetOriginPos();
		Range.SetLimitClear();
		Range.SetLimitPos(PosList,670f,yInterval);
		Range.StopCheckRange = false;
		ScrollBarController.SetScrollBar(Range.transform,ScrollBar,SpringStartNum,PosCount, false, Range.GetLimitPos(false));

		StopCoroutine("CreatePrizeInfoListObject");
		// Started by name so that the StopCoroutine calls using the same name can end it.
		StartCoroutine("CreatePrizeInfoListObject",TmpList);
		// With SpringStartNum at 4, a list of 3 prizes stays still with the bar hidden, while 4 or
		// more can be dragged and flicked.
		if (TmpList.Count < SpringStartNum) {
			MoveList = false;
		} else {
			MoveList = true;
		}

		if (TmpList.Count < SpringStartNum) {
			ScrollBar.alpha = 0f;
		} else {
			ScrollBar.alpha = 1f;
		}
	}

	IEnumerator CreatePrizeInfoListObject (List<PrizeInfo> list) {

		// Runs for as long as the tab is shown and does work only when the list root's y position
		// changes.
		if (list == null || list.Count <= 0) yield break;

		// int.MinValue never matches a real position, so the first pass always works out the
		// visible range.
		int oldPos = int.MinValue;
		int oldStart = 0;
		int oldEnd = 0;

		while (true) {
			// Truncates the list root's y and adds 100 before asking which rows should exist.
			int newPos = (int)ListRoot.transform.localPosition.y + 100;
			if (oldPos == newPos) {
				yield return new WaitForEndOfFrame();
				continue;
			}

			int newStart = 0;
			int newEnd = 0;
			goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, 0, yInterval, 1, 5, list.Count);
			// Only the index range matters, so small scrolls that keep the same range skip all
			// work.
			if (oldStart == newStart && oldEnd == newEnd) {
				yield return new WaitForEndOfFrame();
				continue;
			}

			//①　oldStart <= newStart の場合、oldStartから不要なアイコンを削除
			//②　oldEnd >= newEnd の場合、newEndから不要なアイコンを削除
			DeleteDisableIList(newStart, newEnd, oldStart, oldEnd);

			//③　oldStart > newStart の場合、newStartから必要なアイコンを作成
			//④　oldEnd < newEnd の場合、oldEndから必要なアイコンを作成
			CreateEnableList(list, newStart, newEnd, oldStart, oldEnd);

			// Remembered so the next pass touches only rows that entered or left the range; the
			// first pass compares against a 0 to 0 range, so every row in view is created.
			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;
			yield return new WaitForEndOfFrame();
		}
	}
	
	void CreateEnableList(List<PrizeInfo> arr, int newStart, int newEnd, int oldStart, int oldEnd) {

		int start = int.MinValue;
		int end = int.MinValue;

		// start and end begin at int.MinValue; end is exclusive in the loop below.
		goeCalcIconRowArea.GetCreateIconIndex (ref start, ref end, newStart, newEnd, oldStart, oldEnd);
		for (int index = start; index < end; index++) {
			// A skipped index, already present or refused by the pool, does not stop the loop.
			if(! CreateIconFromIndex(index, arr)) { continue; }
		}
	}

	bool CreateIconFromIndex(int index, List<PrizeInfo> arr) {

		// An index that already has a row is left as it is, so overlapping ranges never make
		// duplicate rows.
		if (dicPrizeInfoMenu.ContainsKey(index)) {
			return false;
		}

		PrizeInfo Info = arr[index];

		// Rows come from the pool and are parented to ListRoot, so they scroll with it.
		GameObject PrizeInfoObject = GoeCasinoPrizeInfoMenuPoolManager.Instance.CreatePrizeInfoMenu(Info,ListRoot.transform,this);
		if (PrizeInfoObject == null) {
			return false;
		}

		PrizeInfoObject.transform.localPosition = CreatePosition(index);
		PrizeInfoObject.transform.localScale = Vector3.one;
		PrizeInfoMenuList.Add(PrizeInfoObject);

		GoeCasinoPrizeInfoMenu PrizeInfoMenu = PrizeInfoObject.GetComponent<GoeCasinoPrizeInfoMenu>();
		// The key is ItemID and eID joined as text; UpdatePrizeInfoList looks up the selected row
		// by the same key.
		PrizeInfoMenuScriptList[Info.ItemID.ToString() + Info.eID.ToString()] = PrizeInfoMenu;

		dicPrizeInfoMenu[index] = PrizeInfoMenu;

		return true;
	}

	void DeleteDisableIList(int newStart, int newEnd, int oldStart, int oldEnd) {

		int start = int.MinValue;
		int end = int.MinValue;

		goeCalcIconRowArea.GetDeleteIconIndex (ref start, ref end, newStart, newEnd, oldStart, oldEnd);
		// Both bounds below 0 mean no row left the range.
		if (start < 0 && end < 0) {
			return;
		}

		for (int index = start; index < end; index++) {
			DeleteListFromIndex(index);
		}
	}

	void DeleteListFromIndex(int index) {

		// Indexes with no live row are ignored.
		if (!dicPrizeInfoMenu.ContainsKey(index)) {
			return;
		}

		GoeCasinoPrizeInfoMenu result = dicPrizeInfoMenu[index];

		PrizeInfo Info = result.GetPrizeInfo();
		// The row is removed from all three collections before its object goes back to the pool.
		PrizeInfoMenuScriptList.Remove(Info.ItemID.ToString() + Info.eID.ToString());	//スクリプト一覧から削除
		PrizeInfoMenuList.Remove(result.gameObject);									//オブジェクト一覧から削除
		dicPrizeInfoMenu.Remove(index);													//作成済みリストから削除

		//プール削除
		GoeCasinoPrizeInfoMenuPoolManager.Instance.RecyclePrizeInfoMenuIcon(result.gameObject);
	}

	Vector3 CreatePosition(int index) {
		// Vector3 is a value type, so changing pos leaves StartMenuPos unchanged; index 2 gives y
		// = 75 - 260 = -185.
		Vector3 pos = StartMenuPos;
		pos.y -= yInterval * index;
		return pos;
	}

	//オブジェクト一覧のオブジェクトをプールにすべて格納
	void RecyclePrizeInfoMenu() {
		if (PrizeInfoMenuList == null || PrizeInfoMenuList.Count == 0) return;

		// Null entries are skipped, but all three collections are still cleared afterwards.
		for (int i = 0; i < PrizeInfoMenuList.Count; i++) {
			if (PrizeInfoMenuList[i] != null) {
				GoeCasinoPrizeInfoMenuPoolManager.Instance.RecyclePrizeInfoMenuIcon(PrizeInfoMenuList[i]);
			}
		}

		PrizeInfoMenuList.Clear();
		PrizeInfoMenuScriptList.Clear();
		dicPrizeInfoMenu.Clear();
	}

	public void ClosePrizeExChangeNumSelectDialog(bool _ok) {
		// OK waits for the count dialog's tween to finish before opening the confirmation dialog;
		// cancel only closes the mask.
		if (_ok) {
			StartCoroutine(WaitClosePrizeExChangeNumSelectDialog());
		} else {
			GoeMaskManager.Instance.CloseMask(ma, 0.3f);
		}
	}

	IEnumerator WaitClosePrizeExChangeNumSelectDialog() {
		// Polls each frame until the count dialog's position tween is disabled.
		while(PrizeExChangeNumSelectDialog.tPosition.enabled)
		{
			yield return new WaitForEndOfFrame();
		}
		PrizeExChangeConfirmationDialog.DrawPrizeExChangeConfirmationDialog(SelectPrizeInfo, PrizeExChangeNumSelectDialog.GetExChangeNum());
	}

	public void ClosePrizeExChangeConfirmationDialog(bool _ok) {
		if (_ok) {
			//公式アイテムライセンス証を交換する場合
			if (SelectPrizeInfo.ItemID < 1000) {
				//交換アイテムを所持している
				GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(SelectPrizeInfo.ItemID);
				if (info != null) {
					//所持数が11以上の場合：エラー
					if (info.itemNum >= 11) {
						GoeMaskManager.Instance.CloseMask(ma, 0.3f);
						CallBack.CallBack callBack = CloseDialog;
						GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000126, null);
						return;
					}
				}
			}

			// Cost is count times unit cost: 3 at 500 medals uses 1500, and a user holding 2000 is
			// sent an after value of 500.
			int UseCasinoMedal = PrizeExChangeNumSelectDialog.GetExChangeNum() * SelectPrizeInfo.MedalCost;
			long AfterCasinoMedal = GoeUserStatusManager.Instance.GetCasinoMedal() - UseCasinoMedal;

			CallBack.NetWorkCallBack cb = FinCasinoPrizeExchange;

			// This step, UpdatePrizeInfoList and DrawResultDialog all read the count from the
			// dialog, not from a saved copy.
			GalreBexVariable.Instance.CasinoPrizeExchange(SelectPrizeInfo.ItemID, SelectPrizeInfo.eID
				, PrizeExChangeNumSelectDialog.GetExChangeNum(), UseCasinoMedal, AfterCasinoMedal, cb);
		} else {
			GoeMaskManager.Instance.CloseMask(ma, 0.3f);
		}
	}

	void FinCasinoPrizeExchange(GalreBex.ErrorCode eCode) {
		// Only a successful exchange updates counts and shows the result; on any other code
		// nothing here runs.
		if (eCode == GalreBex.ErrorCode.s_OK) {
			UpdatePrizeInfoList();
			StartCoroutine(ResetScene());
		}
	}

	void UpdatePrizeInfoList() {

		//交換個数更新
		if (SelectPrizeInfo.RemainingNumber != -1) {
			int decreaseNum = PrizeExChangeNumSelectDialog.GetExChangeNum();
			SelectPrizeInfo.RemainingNumber -= decreaseNum;
			List<PrizeInfo> TmpList = GoeDynamicStatusManager.Instance.casinoInfo.PrizeInfoList;
			// Finds the entry with the same ItemID and eID in the shared list, lowers it by the
			// same count and writes it back.
			for (int i = 0; i < TmpList.Count; i++) {
				if (TmpList[i].ItemID == SelectPrizeInfo.ItemID
				&& TmpList[i].eID == SelectPrizeInfo.eID) {
					PrizeInfo DecreaseList = TmpList[i];
					DecreaseList.RemainingNumber -= decreaseNum;
					GoeDynamicStatusManager.Instance.casinoInfo.PrizeInfoList[i] = DecreaseList;
					break;
				}
			}
		}

		//表示アイテム更新
		GoeCasinoPrizeInfoMenu script =	PrizeInfoMenuScriptList[SelectPrizeInfo.ItemID.ToString() + SelectPrizeInfo.eID.ToString()];
		script.SetIcon(SelectPrizeInfo, this);

		foreach (GoeCasinoPrizeInfoMenu menu in PrizeInfoMenuScriptList.Values) {
			menu.UpdateInfo();
		}

		//リスト再構築
		WeaponPrizeInfoList.Clear();
		AccsePrizeInfoList.Clear();
		DressPrizeInfoList.Clear();
		OtherPrizeInfoList.Clear();

		CheckPrizeInfoList();

	}

	IEnumerator ResetScene() {
		RefreshUI();

		//エフェクト再生
		if (PrizeExChangeConfirmationDialog.DrawNewGetEffect) {
			GameObject newItemGetObject = Instantiate (newItemGetPrefab);
			if (newItemGetObject == null) {
				ItemGetEndPerform = false;
				yield break;
			} else {
				ItemGetEndPerform = true;
				newItemGetObject.transform.parent = transform;
				newItemGetObject.transform.localPosition = new Vector3(0f, 0f, -1500f);
				newItemGetObject.transform.localRotation = Quaternion.identity;
				newItemGetObject.transform.localScale = Vector3.one;
				GoeNewItemGet newItemGetScr = newItemGetObject.GetComponent<GoeNewItemGet>();
				if (newItemGetScr != null) {
					//アイテム共通演出用
					List<GoeItemGetInfo> listNewItemInfo = new List<GoeItemGetInfo>();
					GoeItemGetInfo itemGetInfo = new GoeItemGetInfo(SelectPrizeInfo.ItemID, PrizeExChangeConfirmationDialog.NewGetEffect);
					listNewItemInfo.Add(itemGetInfo);
					// When it finishes, the effect calls ItemGetPerformEnd on this object by name,
					// which clears ItemGetEndPerform.
					newItemGetScr.SetFinishEventReceiver(gameObject, "ItemGetPerformEnd");
					newItemGetScr.Init(listNewItemInfo, true, true, true);
				}
			}
		}

		DrawResultDialog();
	}

	void DrawResultDialog() {
		DrawResultDialogFlg = true;
		ResultDialogTween.Play(true);
		// In this text, %s becomes the item's name text and %d the exchanged count.
		string text = GoeDataTableManager.Instance.GetText(2021215);
		text = text.Replace("%s" ,
			GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel(
			"itemdatas", SelectPrizeInfo.ItemID, "text")));
		text = text.Replace("%d", PrizeExChangeNumSelectDialog.GetExChangeNum().ToString());
		ResultDialogLabel.text = text;
	}

	void ItemGetPerformEnd() {
		ItemGetEndPerform = false;
	}

	public void UpdateSecondMask(bool _state) {
		if (_state) {
			GoeMaskManager.Instance.OpenMask(ma2, 0.3f, 0.5f);
		} else {
			GoeMaskManager.Instance.CloseMask(ma2, 0.3f);
		}
	}

//=================================================================================================
//タッチイベント
//-------------------------------------------------------------------------------------------------
	public void TapItemInfoButton(PrizeInfo info) {
		
		//アイテム表示
		if (DrawItemPreView) return;

		// Only one preview may exist; DrawItemPreView blocks a second one until EndDrawItemPreView
		// runs.
		ItemPreviewObject = Instantiate(ItemPreviewPrafab);

		if (ItemPreviewObject == null) return;

		ItemPreViewScr = ItemPreviewObject.GetComponent<GoeSlotScene2ItemPreView>();

		// A prefab without the preview script is destroyed at once, so no bare object is left
		// behind.
		if (ItemPreViewScr == null) {
			DestroyObject(ItemPreviewObject);
			return;
		}

		ItemPreviewObject.transform.parent = transform;
		ItemPreviewObject.transform.localScale = Vector3.one;
		ItemPreviewObject.transform.localPosition = new Vector3(0f,0f, -500f);

		int[] ItemIDs = new int[1];
		ItemIDs[0] = info.ItemID;
		ItemPreViewScr.CasinoPrizeExChange = this;
		ItemPreViewScr.SceneType = GoeSlotScene2ItemPreView.SCENE_TYPE.EXCHANGE_ITEM;
		ItemPreViewScr.InitItemPreView();
		// The preview calls EndDrawItemPreView on this object by name when it closes.
		ItemPreViewScr.EndTarget = gameObject;
		ItemPreViewScr.EndFunction = "EndDrawItemPreView";
		ItemPreViewScr.DrawItemPreView(ItemIDs);
		DrawItemPreView = true;

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
	}

	public void EndDrawItemPreView () {
		// Clearing both references stops the back button from sending input to a destroyed
		// preview.
		if (ItemPreviewObject != null) {
			DestroyObject(ItemPreviewObject);
			ItemPreviewObject = null;
			ItemPreViewScr = null;
		}

		WaitItemPreViewCloseMask();
	}

	void WaitItemPreViewCloseMask() {
		DrawItemPreView = false;
	}

	public void TapExChangeButton(PrizeInfo info) {

		//交換数無しの場合エラーダイアログを表示
		if (info.RemainingNumber == 0) {
			// Only a remaining count of exactly 0 is refused; -1, used for unlimited prizes,
			// passes.
			CallBack.CallBack callBack = CloseDialog;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000116, null);
			return;
		}

		// Saved before the dialog opens because every later exchange step reads it.
		SelectPrizeInfo = info;
		GoeMaskManager.Instance.OpenMask(ma, 0.3f, 0.5f);
		PrizeExChangeNumSelectDialog.DrawPrizeExChangeNumSelectDialog(info);
	}

	void CloseDialog(NorvaLix.CallBackType Type) {
		GoePopUpManager.Instance.RemoveDialog();
	}

	void TapCasinoPurchaseButton() {
		// Opened on return from the prize sales screen; CloseCasinoPurchase and
		// UpdateCasinoPurchase are called back by name.
		CasinoPurchase = Instantiate(CasinoPurchasePrefab);
		if (CasinoPurchase != null) {
			CasinoPurchase.transform.parent = transform;
			CasinoPurchase.transform.localPosition = new Vector3(0f, 0f, -2700f);
			CasinoPurchase.transform.localScale = Vector3.one;
			GoeCasinoPurchase Scr = CasinoPurchase.GetComponent<GoeCasinoPurchase>();
			if (Scr != null) {
				Scr.SetCasinoPurchase(NorvaLix.CasinoGameType.Other, gameObject,"CloseCasinoPurchase","UpdateCasinoPurchase");
			}
		}
	}

	void TapResultOKButton() {
		// Also reached from the back button while the result dialog is up.
		DrawResultDialogFlg = false;
		GoeMaskManager.Instance.CloseMask(ma, 0.3f);
		ResultDialogTween.Play(false);
	}
//=================================================================================================
//CasinoStageList fin
//-------------------------------------------------------------------------------------------------
	void TapCasinoStageList(int sID) {

		// -1 clears SceneMove so the back button works again; 99999 leaves without setting
		// SelectStageID; any other ID is stored and the special item BGM coroutines are stopped.
		if (sID == -1) {
			SceneMove = false;
		} else if (sID == 99999) {
			StartCoroutine(ChangeScene(sID));
		} else {
			GoeDynamicStatusManager.Instance.SelectStageID = sID;
			StartCoroutine(ChangeScene(sID));
			if (GoeSpecialItemBGMManager.Instance != null) {
				GoeSpecialItemBGMManager.Instance.StopAllBGMCoroutine();
			}
		}
	}

	IEnumerator ChangeScene(int sID) {

		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));

		// The scene is chosen only after the tips fade-out ends; an ID not listed here leaves
		// NextAddScene as it was.
		if (sID == 14000) {
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_SLOT;
		} else if (sID == 14001) {
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_POKER;
		} else if (sID == 14099) {
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_PRIZE;
		} else if (sID == 99999) {
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
		}

		GoeSceneManager.Instance.RemoveScene();
	}
//=================================================================================================
//ゲーム終了ボタン
//-------------------------------------------------------------------------------------------------
	void TapBackButton() {

		// SceneMove stops the stage list from opening twice; TapCasinoStageList clears it when the
		// choice is cancelled with -1.
		if (SceneMove) {
			return;
		}
		SceneMove = true;

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
		CasinoStageListScript.SetUpStageList(NorvaLix.CasinoGameType.Exchange, gameObject, "TapCasinoStageList");
	}
//=================================================================================================
//ダイアログ終了
//-------------------------------------------------------------------------------------------------
	void CloseCasinoPurchase() {
		// Drops the reference so the back button, blocked while CasinoPurchase is set, works
		// again.
		CasinoPurchase = null;
		RefreshUI();
	}

	void UpdateCasinoPurchase() {
		RefreshUI();
		// Every live row refreshes after the purchase dialog reports an update.
		foreach (GoeCasinoPrizeInfoMenu Script in PrizeInfoMenuScriptList.Values) {
			Script.UpdateInfo();
		}
	}
//=================================================================================================
//タップ処理
//-------------------------------------------------------------------------------------------------
	private void TapPrizeCategoryButton(GameObject _object) {
		// The tab is chosen by the tapped object's name; an unknown name keeps the current tab but
		// still lays out the list again.
		switch(_object.name) {
		case "MedalButton":
			PrizeType = PRIZE_TYPE.MEDAL;
			break;
		case "WeaponButton":
			PrizeType = PRIZE_TYPE.WEAPON;
			break;
		case "AccseButton":
			PrizeType = PRIZE_TYPE.ACCSE;
			break;
		case "DressButton":
			PrizeType = PRIZE_TYPE.DRESS;
			break;
		case "OtherButton":
			PrizeType = PRIZE_TYPE.OTHER;
			break;
		default:
			break;
		}

		UpdateCategoryButton();
		CreatePrizeInfoList();
	}

	public void TapAreaCollider() {
		// Also stops any glide, so a new touch takes over from a flick.
		TapArea = true;
		vMove = false;
	}

//=================================================================================================
//リストの特定の場所へ移動しようとしているときにタッチ情報が
//リストに入らないように若干の余裕をもって移動を無効にする
//------------------------------------------------------------------------------------------------
	public void RangeCallBack(GoeRangeSpecification.TYPE type) {
		// Any range event other than SPECIFIED ends the flick glide, so Update stops moving the
		// list.
		if(type != GoeRangeSpecification.TYPE.SPECIFIED) {
			vMove = false;
		}
	}

	bool CheckMoveList() {
		// Drag, flick and touch release are all ignored while a preview is open, while the list is
		// too short to scroll, or when the touch did not start on the list area.
		if (DrawItemPreView) return false;
		if (!MoveList) return false;
		if (!TapArea) return false;
		return true;
	}
//=================================================================================================
//描画処理
//-------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () {

		if (vMove) {

			// SmoothDamp with a 0.1 second smooth time eases toward MovePos; the glide ends within
			// 0.001 of it, or as soon as Range.reMove is set or ListRoot is missing.
			if (ListRoot != null && Range.reMove == false) {
				ListRoot.transform.localPosition = Vector3.SmoothDamp(ListRoot.transform.localPosition, MovePos, ref velocity, 0.1f);
				if (Vector3.Distance(ListRoot.transform.localPosition, MovePos) <= 0.001f) {
					vMove = false;
				}
			}else{
				vMove = false;
			}
		}
	}
//=================================================================================================
//フリック時に長尺を超えてフリックできない時対策
//-------------------------------------------------------------------------------------------------
	void inputTouchMoveDeltaEvent(Vector2 pos){

		if (!CheckMoveList()) return;

		//リスト移動
		Vector3 vec = ListRoot.transform.localPosition;

		// Moves the list by the raw vertical delta on each event; horizontal movement is ignored.
		vec.y += pos.y;

		ListRoot.transform.localPosition = vec;
	}

	void inputTouchUpEvent(Vector2 pos){
		if (!CheckMoveList()) { return; }
		// Ending the touch means a later drag must start on the list area again.
		TapArea = false;
	}

	void inputTouchCancelEvent(Vector2 pos){
		if (!CheckMoveList()) { return; }
		TapArea = false;
	}
//=================================================================================================
//フリック
//-------------------------------------------------------------------------------------------------
	void inputTouchFlickEvent (Vector2 pos){
		
		if (!CheckMoveList()) { return; }

		//リスト移動フラグを解除
		TapArea = false;
		
		// The target is the current position plus the flick's y times EquipListFlickRatioY, so a
		// flick of 100 with a ratio of 3 aims 300 units higher; Update then glides there.
		vMove = true;
		MovePos = ListRoot.transform.localPosition;
		MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
	}
	
	void inputBackButtonEvent () {
		//前の画面へ遷移
		if(SceneMove) return;
		//ダイアログ表示中は戻れなくする
		if(PrizeExChangeNumSelectDialog.DramReel.DramReelTweeen.enabled) return;
		if(PrizeExChangeNumSelectDialog.tPosition.enabled) return;
		if(PrizeExChangeConfirmationDialog.tPosition.enabled) return;
		if(ResultDialogTween.enabled) return;

		// Nothing happens while the purchase dialog or the new item effect is up.
		if (CasinoPurchase != null) return;
		if(ItemGetEndPerform) return;
		
		// Otherwise the top open layer closes in a fixed order: preview, result dialog, count
		// reel, count dialog, confirmation dialog; only when none is open does the stage list
		// appear.
		if (DrawItemPreView) {
			if (ItemPreViewScr != null) ItemPreViewScr.TapBackButton();
			return;
		}

		//結果ダイアログ表示中はダイアログを閉じる
		if (DrawResultDialogFlg) {
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
			TapResultOKButton();
			return;
		}
		if (PrizeExChangeNumSelectDialog.DramReel.DrawDramReel) {
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
			PrizeExChangeNumSelectDialog.DramReel.TapCancelButton();
			return;
		}
		if (PrizeExChangeNumSelectDialog.DrawDialog) {
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
			PrizeExChangeNumSelectDialog.TapCancelButton();
			return;
		}

		if (PrizeExChangeConfirmationDialog.DrawDialog) {
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
			PrizeExChangeConfirmationDialog.TapCancelButton();
			return;
		}

		TapBackButton();
	}
}
