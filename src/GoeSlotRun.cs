/*
 * Runs one slot spin for the slot scene, from the server request to the on-screen reveal.
 * StartSlot locks input and screen rotation, then sends the request through sendSlot and
 * SendSlotRun. The network callback FinSlotRun parses the reply into m_ResultSlotItemDatas and
 * stores tickets, coins, items and counters. StartSlot then lays out anchors, spawns one staggered
 * item per result, waits on timer coroutines that StopRotationEffect can cut short, runs the
 * new-item presentation, releases the items and restores input, tutorial and rotation state. The
 * steps hand over through the scene's slotRunState and the flags serverError, WaitRotationEffect,
 * ItemGetEndPerform and DrawTransmigrationTutorial, which are polled or read across coroutines and
 * callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoeSlotRun : MonoBehaviour {

	public GoeSlotScene2 SlotScene;

	public GoeMaskAnimation ma;
	public UISprite mask_OnSlotRoation;

	public bool goWorldMapFlag = false;

	/// <summary>
	/// Set by sendSlot once the request finishes; StartSlot reads it right after yielding to
	/// sendSlot and aborts the run when it is true.
	/// </summary>
	bool serverError = false;

	/// <summary>
	/// Anchors for spawned items. A lone result uses index 0, while several results use indices
	/// 1..num, the same range SetSlotItemPosition writes, so the array needs at least num+1
	/// entries.
	/// </summary>
	public Transform[] itemPositions;	
	public GameObject slotItemPrefab;
	public GameObject newItemGetPrefab;
	/// <summary>
	/// Filled by FinSlotRun through CreateResultSlotItemData, regular items first and item_plus
	/// entries after them; cleared at the start of each StartSlot.
	/// </summary>
	private List<ResultSlotItemData> m_ResultSlotItemDatas = new List<ResultSlotItemData>();

	/// <summary>
	/// Polled every frame by StartSlot. It is cleared by WaitRotationEffectFinish normally, or by
	/// WaitEndRotationEffect after StopRotationEffect.
	/// </summary>
	bool WaitRotationEffect = false;
	/// <summary>
	/// True while StartSlot waits for the reveal timers; StopRotationEffect clears it early.
	/// </summary>
	public bool NowRotationEffect = false;

	/// <summary>
	/// After the spawn loop this holds the delay of the last item plus one step; the end sound and
	/// the reveal wait are both measured from it.
	/// </summary>
	float showTime;
	float addTime;

	/// <summary>
	/// Item count above which the non-plus layout splits into two lines; exactly rowMax items stay
	/// on one line.
	/// </summary>
	public int rowMax = 5;


	private List<GoeSlotItem> slotItemList;

	/// <summary>
	/// Spacing and origin for the positionH coordinates, which are applied in horizontal aspect;
	/// with these initial values items sit 150 apart on both axes around (0, -5).
	/// </summary>
	public SlotItemSettingInfo H = new SlotItemSettingInfo(150, 150, 0, -5);
	/// <summary>
	/// Spacing and origin for the positionV coordinates used in vertical aspect: 210 between the
	/// two columns and 140 between items in a column.
	/// </summary>
	public SlotItemSettingInfo V = new SlotItemSettingInfo(210, 140, 0, 0);

	/// <summary>
	/// Raised when the new-item presentation is spawned and lowered by ItemGetPerformEnd; StartSlot
	/// waits in 0.1 s steps while it is true.
	/// </summary>
	public bool ItemGetEndPerform {
		get;
		set;
	}

	/// <summary>
	/// Played when the reveal ends, either on the timer in PlayEndSE or at once from
	/// StopRotationEffect.
	/// </summary>
	public string soundEndAssetPath;
	public float soundEndVolume = 1.0f;

	/// <summary>
	/// Integer x/y pair, serializable so it can be edited inside H and V in the Unity inspector.
	/// </summary>
	[Serializable]
	public class SlotItemPoint {

		public int x;
		public int y;

		public SlotItemPoint(int _x, int _y) {
			x = _x;
			y = _y;
		}
	}

	/// <summary>
	/// Holds item spacing (interval) and layout origin (basePosition) for one screen orientation.
	/// </summary>
	[Serializable]
	public class SlotItemSettingInfo {
	
		public SlotItemPoint interval;
		public SlotItemPoint basePosition;

		public SlotItemSettingInfo(int _interval_X, int _interval_Y, int _basePosition_X, int _basePosition_Y) {
			this.interval = new SlotItemPoint(_interval_X, _interval_Y);
			this.basePosition = new SlotItemPoint(_basePosition_X, _basePosition_Y);
		}
	}
	

	/// <summary>
	/// Raised by CreateResultSlotItemData when a result qualifies for the transmigration tutorial;
	/// reset at each StartSlot and read at its end.
	/// </summary>
	private bool DrawTransmigrationTutorial = false;

	/// <summary>
	///	スロット開始と回転
	/// </summary>
	public IEnumerator StartSlot(int num){
		// Rotation stays locked until the end of this coroutine, or until sendSlot unlocks it on a
		// OneTimeStop error.
		GoeSceneManager.Instance.LockScreenRotation();

		goWorldMapFlag = false;
		DrawTransmigrationTutorial = false;
		if(num>0) {
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.5f);
		}
		// The help button and scene colliders are disabled so no other input fires during the
		// spin; the success path below re-enables both.
		SlotScene.HelpButton.bCollider.enabled = false;
		m_ResultSlotItemDatas.Clear();
		SlotScene.ChangeCollider(false);

		serverError = false;
		GoePopUpManager.Instance.DrawWaitCircle(true);

		// 1発目はサーバから中身を取得してない為、API叩く前にチュートリアルがあるかどうか記憶しておきます
		bool PremiumTutorials = false;
		// A value of 0 means the SlotRun tutorial is still pending; sendSlot rechecks the same
		// value and sends the fixed tutorial request.
		if (GoeUserStatusManager.Instance.GetTutorialsList (NorvaLix.TutorialsType2.SlotRun) == 0)
		{
			PremiumTutorials = true;
			SlotScene.TutorialManager.EraseTutorials();
		}

		// Blocks until FinSlotRun has parsed the reply or set an error state.
		yield return StartCoroutine(sendSlot(num));
		
		GoePopUpManager.Instance.DrawWaitCircle(false);
		// On failure only the colliders come back here, and only at TutorialStep -1. For
		// OneTimeStop, sendSlot has already closed the mask and restored rotation.
		if(serverError == true) {
			if(SlotScene.TutorialManager.TutorialStep == -1){
				SlotScene.ChangeCollider(true);
			}
			yield break;
		}
		
		yield return new WaitForSeconds(0.3f);

		//新規プラス1があるかどうか
		if (GoeDynamicStatusManager.Instance.IsEnableTenSlotPlusOne()) {
			num = m_ResultSlotItemDatas.Count;
		}

		showTime = 0.2f;

		int index = 0;

		//全獲得アイテムの格納場所
		List<GoeItemGetInfo> listNewItemInfo = new List<GoeItemGetInfo>();

		// A lone result uses itemPositions[0]; several results start at index 1 to match the
		// 1-based layout in SetSlotItemPosition.
		if(num > 1) {
			index = 1;
		}

	    SetSlotItemPosition(num);

	    if(slotItemList != null) slotItemList.Clear();
		slotItemList = new List<GoeSlotItem>();

		for(int i=0; i<num; i++, index++) {
			GameObject obj = Instantiate(slotItemPrefab);
			Transform tran = obj.transform;
			Transform posTran = itemPositions[index];

			tran.parent = posTran;
			tran.localPosition = Vector3.zero;

			GoeSlotItem itemScr = obj.GetComponent<GoeSlotItem>();
			// An item without the component is skipped, but index still advances, so the next item
			// takes the next anchor.
			if(itemScr == null) continue;

			slotItemList.Add(itemScr);

			if(num == 1) {
				tran.localScale = new Vector3(1.5f, 1.5f, 1.0f);
			} else {
				tran.localScale = Vector3.one;
			}

			int id = 0;
			bool newFlag = false;
			bool isAdditional = false;
			// If fewer results were parsed than num, the remaining items are shown with id 0 and
			// no flags.
			if (i < m_ResultSlotItemDatas.Count) {
				id = m_ResultSlotItemDatas[i].ItemId;
				newFlag = m_ResultSlotItemDatas[i].IsNew;
				isAdditional = m_ResultSlotItemDatas[i].IsAdditional;
			}

			if(num == 1) {
				itemScr.destroyTime = 2.0f;
			} else {
				itemScr.destroyTime = 3.0f;
			}

			itemScr.Init(id, showTime, newFlag, (GoeSlotScene.SlotType)SlotScene.FrameManager.info.slotType, isAdditional);

			// Stagger of 0.05 s per item: with 10 items the delays run 0.2, 0.25, ..., 0.65, and
			// showTime ends at 0.7.
			showTime += 0.1f * 0.5f;

			// A friend spin that yields nothing new leaves the list empty, so the presentation
			// below is not spawned.
			if(SlotScene.FrameManager.info.slotType == (int)GoeSlotScene.SlotType.FRIEND && !newFlag) {
				continue;	//	フレンドスロットの所持アイテムはここから先に処理を行わない
			}

			GoeItemGetInfo itemGetInfo = new GoeItemGetInfo(id, newFlag);
			listNewItemInfo.Add(itemGetInfo);
		}

		// Collaboration, KAI, KAIWEAPON and enjoy spins get one extra second of base wait: 2.5 s
		// instead of 1.5 s.
		if( SlotScene.FrameManager.info.slotType == (int)GoeSlotScene.SlotType.COLABO_CHARA
		    || SlotScene.FrameManager.info.slotType == (int)GoeSlotScene.SlotType.COLABO_WEAPON
		    || SlotScene.FrameManager.info.slotType == (int)GoeSlotScene.SlotType.KAI
		    || SlotScene.FrameManager.info.slotType == (int)GoeSlotScene.SlotType.KAIWEAPON
		    || GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY ) {
			addTime = 1.0f * 0.5f + 2.0f;
		} else {
			addTime = 1.0f * 0.5f + 1.0f;
		}

		float seAddTime;

		// Worked example for 10 normal items: showTime is 0.7, so the end sound plays at 0.7 + 1.4
		// = 2.1 s and the wait ends at 0.7 + 1.5 + 3 = 5.2 s.
		if(num == 1) {
			addTime += 2;
			seAddTime = 1.4f;
		} else {
			addTime += 3;
			seAddTime = 1.4f;
		}

		// Started by name so StopRotationEffect can cancel it with StopCoroutine(string), which in
		// Unity only stops coroutines started by name.
		StartCoroutine("PlayEndSE", showTime + seAddTime);

		NowRotationEffect = true;
		WaitRotationEffect = true;
		StartCoroutine("WaitRotationEffectFinish", showTime + addTime);

		while(WaitRotationEffect) {
			yield return new WaitForEndOfFrame();
		}

		NowRotationEffect = false;

		// The presentation gets every collected item, and its finish message calls
		// ItemGetPerformEnd by name on this object.
		if(listNewItemInfo.Count > 0) {
			GameObject newItemGetObject = Instantiate(newItemGetPrefab);

			if(newItemGetObject != null) {
				ItemGetEndPerform = true;
				newItemGetObject.transform.parent = this.transform;
				newItemGetObject.transform.localPosition = Vector3.zero;
				newItemGetObject.transform.localRotation = Quaternion.identity;
				newItemGetObject.transform.localScale = Vector3.one;

				GoeNewItemGet newItemGetScr = newItemGetObject.GetComponent<GoeNewItemGet>();

				if(newItemGetScr != null) {
					newItemGetScr.SetFinishEventReceiver(this.gameObject, "ItemGetPerformEnd");
					newItemGetScr.Init(listNewItemInfo, true, true, (GoeSlotScene.SlotType)SlotScene.FrameManager.info.slotType, true);
				}
			}
		}

		// Waits for ItemGetPerformEnd to lower the flag raised above.
		while(ItemGetEndPerform) {
			yield return new WaitForSeconds(0.1f);
		}

		index = 0;
		if(num > 1) {
			index = 1;
		}
			
		foreach(GoeSlotItem slotItem in slotItemList) {
			int category = GoeUserStatusManager.Instance.GetItemCategory(slotItem.ItemId);

			// Items are released only after the presentation has finished.
			slotItem.Release();
			index++;
		}

		// A single item settles for a shorter time than a grid before the mask closes.
		if(num == 1) {		
			yield return new WaitForSeconds(0.3f);
		} else {			
			yield return new WaitForSeconds(0.7f);
		}

		GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		
		// チュートリアル直後のバトルなら、ここでコライダーを返却します
		// ここでコライダーを返すには色々な都合から、いくつかの反応が
		// 必要になるので、若干複雑になっています
		if (PremiumTutorials)
		{
			// At step 0 the tutorial advances to step 1 and moves on to gotoEquip without
			// restoring colliders here; at any other step they are restored.
			if (SlotScene.TutorialManager.TutorialStep == 0)
			{
				SlotScene.TutorialManager.TutorialStep = 1;
				SlotScene.TutorialManager.UpdateTutorials();
				SlotScene.TutorialManager.gotoEquip();
			}
			else 
			{
				SlotScene.ChangeCollider(true);
			}
		} 
		else if(SlotScene.TutorialManager.TutorialStep == -1)
		{
			SlotScene.ChangeCollider(true);
		}

		SlotScene.HelpButton.bCollider.enabled = true;
		GoeSceneManager.Instance.UnlockScreenRotation();

		//	転生チュートリアル
		if(DrawTransmigrationTutorial){
			// CloseTutorial is handed to the help popup as its callback.
			CallBack.TutorialCallBack tcb = CloseTutorial;
			GoePopUpManager.Instance.DrawHelp(1019, tcb);//転生チュートリアル
		}

		// Same 0.21 s pause as the OneTimeStop path in sendSlot before returning to the slot menu.
		yield return new WaitForSeconds(0.21f);
		SlotScene.ChangeSlotMode(BriterenSlotScene2Paramater.SlotMode.SlotMenu);

		// An enjoy spin leaves at once unless the transmigration tutorial is shown; in that case
		// FinSaveUserTutorial leaves after the tutorial state is saved.
		if(GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY && !DrawTransmigrationTutorial)
		{
			gotoBackWorldMapsoEnjoySlot();
		}
	}

	/// <summary>
	/// Records the enjoy-slot achievement and resets the slot type to NORMAL before pressing back,
	/// so the later ENJOY checks in this class no longer match, then leaves through the scene's
	/// back handler.
	/// </summary>
	private void gotoBackWorldMapsoEnjoySlot()
	{
		GoeUserStatusManager.Instance.SetClearAchievementList (GoeGenericFunction.Instance.GetEnjoySlotAchienvementID ());
		GoeDynamicStatusManager.Instance.SlotType = BriterenSlotScene2Paramater.SLOT_TYPE.NORMAL;
		this.SlotScene.TapBackButton ();
	}

	// 転生チュートリアルを読んでもう一度回して最初のワールドマップに戻る
	private void CloseTutorial()
	{
		// Stores the tutorial flag locally, then saves it to the server; FinSaveUserTutorial
		// handles the reply.
		GoeUserStatusManager.Instance.SetTutorialsList(19);
		CallBack.NetWorkCallBack _cb = FinSaveUserTutorial;
		GalreBexVariable.Instance.SaveUserTutorial( _cb );
	}

	private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
	{
		// Only a successful save during an enjoy spin leads back to the map; on failure nothing
		// further happens here.
		if(eCode == GalreBex.ErrorCode.s_OK)
		{
			if(GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY)
			{
				gotoBackWorldMapsoEnjoySlot();
			}
		}
	}

	/// <summary>
	///	スロット回し初期化
	/// </summary>
	private IEnumerator sendSlot(int num){

		//	チュートリアル初期値
		int slot_id = SlotScene.FrameManager.info.slotId;
		// The defaults come from the slot frame on screen, and repeat is the requested item count.
		int slot_type = SlotScene.FrameManager.info.slotType;
		int repeat = num;
		int slot_btn = SlotScene.FrameManager.info.slotBtnId;

		//	チュートリアル直後のスロットなら初期値を変更
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.SlotRun) == 0)
		{
			// The tutorial spin always sends MEDAL slot id 0 with one item and button 0, whatever
			// frame is selected.
			slot_id = 0;
			slot_type = (int)GoeSlotScene.SlotType.MEDAL;	//	メダルスロット
			repeat = 1;
			slot_btn = 0;
		}

		// 通信
		yield return StartCoroutine( SendSlotRun( slot_type, slot_id, repeat, slot_btn ) );

		//	エラーチェック
		if(SlotScene.slotRunState != BriterenSlotScene2Paramater.NetWorkState.Success) {
			// Any state other than Success marks the run as failed for StartSlot.
			serverError = true;

			// For OneTimeStop this coroutine also closes the mask, restores input and rotation,
			// and returns to the slot menu. For other errors, StartSlot only restores the
			// colliders.
			if(SlotScene.slotRunState == BriterenSlotScene2Paramater.NetWorkState.OneTimeStop) {
				GoeMaskManager.Instance.CloseMask(ma, 0.2f);

				if(SlotScene.TutorialManager.TutorialStep == -1){
					SlotScene.ChangeCollider(true);
				}

				SlotScene.HelpButton.bCollider.enabled = true;
				GoeSceneManager.Instance.UnlockScreenRotation();

				yield return new WaitForSeconds(0.21f);
				SlotScene.ChangeSlotMode(BriterenSlotScene2Paramater.SlotMode.SlotMenu);
			}
		} else {
			serverError = false;

			// チュートリアル終了から1戦闘目かどうかで処理を変更
			if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == (int)GoeUserStatus.TutorialFlag.FINISH )
			{
				SlotScene.UpdateTicketNum();
			}
			else
			{
				SlotScene.TutorialUpdateTicketNum();
			}
		}
	}

	/// <summary>
	///	スロット回し送信
	/// </summary>
	public IEnumerator SendSlotRun(int slot_type, int slot_id, int repeat, int slot_btn) {

		// 通信
		SlotScene.slotRunState = BriterenSlotScene2Paramater.NetWorkState.Download;

		// slotRunState is already Download during this wait, so anything polling it sees the run
		// as in progress.
		yield return StartCoroutine( BriterenPatchManager.Instance.WaitCheckHashList( ));

		bool isEnjoy = false;
		if(GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY)
		{
			isEnjoy = true;
		}

		// スロットの通信開始
		CallBack.NetWorkCallBack	_cb = FinSlotRun;
		// FinSlotRun moves slotRunState off Download, and the loop below checks for that once per
		// frame.
		GalreBexVariable.Instance.SlotRun( slot_type, slot_id, repeat, slot_btn, _cb, isEnjoy );
		while(SlotScene.slotRunState == BriterenSlotScene2Paramater.NetWorkState.Download) {
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Network callback for the spin. It maps error codes to a slotRunState, or parses
	/// SlotResultData and stores items, tickets, coins and counters, setting Success last so
	/// SendSlotRun's loop resumes only after everything is stored.
	/// </summary>
	private void FinSlotRun(GalreBex.ErrorCode eCode) {

		if( eCode != GalreBex.ErrorCode.s_OK ) {

			if( eCode == GalreBex.ErrorCode.e_SlotStopError ) {
				// 回してる途中での通信エラー
				SlotScene.slotRunState = BriterenSlotScene2Paramater.NetWorkState.OneTimeStop;
			}
			else {
				// その他通信エラー
				SlotScene.slotRunState = BriterenSlotScene2Paramater.NetWorkState.ErrorNetWork;
			}
			
			//マスターデータ取得中だった場合はエンジョイスロットを終了させる
			if(GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY)
			{
				BriterenPatchManager.Instance.restartGame();
			}

			// Returns without adding results, so StartSlot sees the error state and stops.
			return;
		}

		// スロット回し結果を取り出す
		Hashtable slot_result_data = GoeDynamicStatusManager.Instance.SlotData.SlotResultData;

		// Each entry is a Hashtable with item_id; equipment entries also carry item_level,
		// item_num, item_exp and master_flg.
		ArrayList item_info = (ArrayList)slot_result_data["item"];
		foreach (Hashtable ht in item_info)
		{
			CreateResultSlotItemData(ht, false);
		}

		//プラス補給拡張
		if (GoeDynamicStatusManager.Instance.IsEnableTenSlotPlusOne() && slot_result_data.ContainsKey("item_plus")) {
			// Bonus entries are appended after the regular ones and marked additional.
			ArrayList item_plus_info = (ArrayList)slot_result_data["item_plus"];
			foreach (Hashtable ht in item_plus_info) {
				CreateResultSlotItemData(ht, true);
			}
		}
		
		// 取得チケット数がある時がのみチケットを更新
		if(slot_result_data.ContainsKey("friend_point"))
		{
			int friend_point = (int)slot_result_data["friend_point"];
			// friend_point is saved with false as the first argument and charged_ticket with true,
			// so each updates its own ticket count.
			GoeUserStatusManager.Instance.saveTicket(false, friend_point);
		}
		
		if(slot_result_data.ContainsKey("charged_ticket"))
		{
			int charged_ticket = (int)slot_result_data["charged_ticket"];
			GoeUserStatusManager.Instance.saveTicket(true, charged_ticket);
		}

		// 金ガチャチケットの枚数更新
		if(slot_result_data.ContainsKey("gticket")){
			int gold_ticket = (int) slot_result_data["gticket"];
			GoeUserStatusManager.Instance.saveGoldTicket(gold_ticket);
		}
	
		// 帰還チケットの枚数更新
		if(slot_result_data.ContainsKey("nticket")){
			int Navigating_ticket = (int) slot_result_data["nticket"];
			GoeUserStatusManager.Instance.saveNavigatingTicket(Navigating_ticket);
		}

		// 続行チケットの枚数更新
		if(slot_result_data.ContainsKey("cticket")){
			int Continue_ticket = (int) slot_result_data["cticket"];
			GoeUserStatusManager.Instance.saveContinueTicket(Continue_ticket);
		}
		
		if(slot_result_data.ContainsKey("coin")){
			long save = 0;
			// coin may arrive boxed as int or long. Unboxing needs the exact boxed type, so a
			// direct (long) cast of a boxed int would throw InvalidCastException.
			if(slot_result_data["coin"].GetType() == typeof(int))
			{
				save = (int) slot_result_data["coin"];
			}
			else {
				save = (long) slot_result_data["coin"];
			}
			GoeUserStatusManager.Instance.SaveGold(save);
		}
		
		UpdateSlotRunCount();

		// 回し終わり
		SlotScene.slotRunState = BriterenSlotScene2Paramater.NetWorkState.Success;
	}

	/// <summary>
	/// Copies three progress counters from the reply into the slot info at TapManager.NowIndex. A
	/// missing key stores -1, so an older value never survives a reply that lacks it.
	/// </summary>
	private void UpdateSlotRunCount() {
		Hashtable slot_result_data = GoeDynamicStatusManager.Instance.SlotData.SlotResultData;
		GoeSlotInfo nowSlotInfo = GoeDynamicStatusManager.Instance.SlotData.SlotInfos[SlotScene.TapManager.NowIndex];

		if (slot_result_data.ContainsKey("srtc")) {
			nowSlotInfo.SlotRunTotalCount = (int)slot_result_data["srtc"];
		}
		else {
			nowSlotInfo.SlotRunTotalCount = -1;
		}
		
		if (slot_result_data.ContainsKey("ngi")) {
			nowSlotInfo.NextGetItem = (int)slot_result_data["ngi"];
		}
		else {
			nowSlotInfo.NextGetItem = -1;
		}
		
		if (slot_result_data.ContainsKey("nigsc")) {
			nowSlotInfo.NextItemGetSlotCount = (int)slot_result_data["nigsc"];
		}
		else {
			nowSlotInfo.NextItemGetSlotCount = -1;
		}
	}

	/// <summary>
	/// Turns one reply entry into a ResultSlotItemData. Point-type items are never marked new and
	/// are not saved as items; all others go through SaveItemData. It also raises the
	/// transmigration-tutorial flag and records held categories.
	/// </summary>
	private void CreateResultSlotItemData(Hashtable ht, bool isAdditional) {
		int itemId = (int)ht["item_id"];
		int category = GoeUserStatusManager.Instance.GetItemCategory(itemId);
		
		// 補給支援ポイントアイテムかどうかを確認
		if(category == (int)GoeMasterCategory.CATEGORY_ID.FRIENDSHIP_ADVENTURE
		   || category == (int)GoeMasterCategory.CATEGORY_ID.FRIENDSHIP_RETURN){

			m_ResultSlotItemDatas.Add(new ResultSlotItemData(false, itemId, isAdditional));

		}
		//ガチャポイントアイテムかどうか
		else if(category == (int)GoeMasterCategory.CATEGORY_ID.GACHA_POINT_CARD
		        || category == (int)GoeMasterCategory.CATEGORY_ID.TREASURE_EVENT_POINT){
			
			m_ResultSlotItemDatas.Add(new ResultSlotItemData(false, itemId, isAdditional));
		}
		// 装備品
		else {
			int itemlevel = (int)ht["item_level"];
			int itemNum = (int)ht["item_num"];
			int itemExp = (int)ht["item_exp"];
			int itemMasterFlg = (int)ht["master_flg"];
			bool newFlag = false;

			// The ownership check runs before SaveItemData, so it reflects the inventory before
			// this result is stored.
			if(GoeUserStatusManager.Instance.GetItemInfo(itemId) == null) {
				newFlag = true;
			}

			m_ResultSlotItemDatas.Add(new ResultSlotItemData(newFlag, itemId, isAdditional));

			GoeUserStatusManager.Instance.SaveItemData(itemId, itemlevel, itemNum, itemExp, itemMasterFlg, -1);
			
			//コラボアイテムなら、編成画面のリセットフラグを立てる（編成画面に表示する剣士表示をリセットするため）
			if(category == 0){
				if(GoeDynamicStatusManager.Instance.OldColaboCharaID.IndexOf(itemId) != -1){
					GoeDynamicStatusManager.Instance.ResetHelperList = true;
				}
                else if (itemId >= 200 && itemId <= 599) {
                    GoeDynamicStatusManager.Instance.ResetHelperList = true;
                }
			}
		}

		// 転生チュートリアル誘導
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == (int)GoeUserStatus.TutorialFlag.FINISH
		   && GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.Transmigration) == (int)GoeUserStatus.TutorialFlag.UNREAD
		    && GoeGenericFunction.Instance.PlayerTransmigrationRecipeIDCheck(category)
			|| (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == (int)GoeUserStatus.TutorialFlag.FINISH
				&& GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.Transmigration) == (int)GoeUserStatus.TutorialFlag.UNREAD
				&& GoeGenericFunction.Instance.PlayerTransmigrationCategoryCheck(category)))
		{
			// Since && binds tighter than ||, the condition reads: tutorial FINISH and
			// transmigration UNREAD and (recipe check or category check). One qualifying item in
			// the batch is enough.
			DrawTransmigrationTutorial = true;
		}
		
		//	転生玄人誘導チェック（プレイヤーが保持したか）
		if(GoeGenericFunction.Instance.PlayerTransmigrationCategoryCheck(category)	
		   && GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.IndexOf(category) == -1){
			// The IndexOf check keeps each category in the list only once across items and spins.
			GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.Add(category);
		}
	}

	/// <summary>
	///スロットアイテムのポジションを設定
	///アイテムの個数によるポジション計算部分はEnjoySlot側にもあるため注意
	///(EnjoySlotにおけるアイテム設定の参照 → enjoyslot.js 「getSlotItemList」)
	/// </summary>
	private void SetSlotItemPosition(int size) {
		// The plus-one grid is used only for more than 10 items. Any other count, including 10 or
		// fewer with the bonus on, uses the one- or two-line layout.
		if (GoeDynamicStatusManager.Instance.IsEnableTenSlotPlusOne() && size > 10) {
			bool isHorizontal = GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
			
			//0:一番上の列　1:真ん中の列　2:一番下の列
			int[] rowSizes = new int[]{4, 3, 4};
			
			//上から見たときに長い辺に沿った列(行)。上から0,1,2の数え方
			int rowIndex = 0;
			//上の列から順に数える。左から0,1,2,3の数え方
			int colomIndex = 0;
			// i is 1-based to match StartSlot. Entries past the array end, or without
			// BriterenScreenRotationStretch, are skipped and do not advance rowIndex or
			// colomIndex.
			for (int i = 1; i <= size; ++i) {
				if (itemPositions == null || i >= itemPositions.Length){
					continue;
				}

				BriterenScreenRotationStretch itemStretch = itemPositions[i].GetComponent<BriterenScreenRotationStretch>();
				if(itemStretch == null){
					continue;
				}

				//長い辺に対して垂直な方向における位置を求める
				int _x = -H.interval.x / 2 * (rowSizes[rowIndex] - 1) + H.basePosition.x;
				int basePosition_x = _x + H.interval.x * colomIndex;
				
				//長い辺に沿った方向における位置を求める
				float _y = isHorizontal ? 
					H.interval.y / 2 * (rowSizes.Length / 2f) :
					H.interval.y / 2 * (rowSizes.Length);
				// With interval.y 150, the top offset is 75 * 1.5 = 112.5, truncated to 112, in
				// horizontal aspect, or 75 * 3 = 225 otherwise. With basePosition.y -5, the rows
				// sit at 107, -43, -193 or at 220, 70, -80.
				int basePosition_y = H.basePosition.y + (int)_y;
				int y = basePosition_y - (H.interval.y * rowIndex);

				//次のアイテムの配置箇所に移る
				colomIndex++;
				if (colomIndex >= rowSizes[rowIndex]){
					colomIndex = 0;
					rowIndex++;
				}

				itemStretch.positionH = new Vector3(basePosition_x, y, 0);
				// In this layout both orientations get the same vector, computed from H only.
				itemStretch.positionV = new Vector3(basePosition_x, y, 0);
				if (isHorizontal){
					itemStretch.transform.localPosition = itemStretch.positionH;
				}
				else {
					itemStretch.transform.localPosition = itemStretch.positionV;
				}
			}
		} 
		else {
			int upper_num = 0, lower_num = 0, left_num = 0, right_num = 0;
			int upper_startPos = 0, lower_startPos = 0, left_startPos = 0, right_startPos = 0;
			int x = 0, y = 0;
			int basePosition_x = 0, basePosition_y = 0;

			GetSlotItemStartPositionH(size, ref upper_num, ref lower_num, ref upper_startPos, ref lower_startPos);
			GetSlotItemStartPositionV(size, ref left_num, ref right_num, ref left_startPos, ref right_startPos);

			// 縦に隣接できる制限数を越えているか
			if(IsOverMaxRow(size, rowMax)) {
				for(int i=1; i<=size; i++) {
					basePosition_x = GetIntervalOffsetH_X(i, upper_startPos, lower_startPos, upper_num, lower_num);
					basePosition_y = GetIntervalOffsetH_Y(i, upper_num);

					x = GetIntervalOffsetV_X(i, left_num);
					y = GetIntervalOffsetV_Y(i, left_startPos, right_startPos, left_num, right_num);

					SetItemPosition(i, basePosition_x, basePosition_y, x, y);
				}

			} else {
				for(int i=1; i<=size; i++) {
					// Single-line example with 3 items and the initial values: x = -150, 0, 150 at
					// y -5 in horizontal aspect; y = 140, 0, -140 at x 0 in vertical aspect.
					basePosition_x = upper_startPos + ((i-1) * H.interval.x);
					basePosition_y = H.basePosition.y;

					x = V.basePosition.x;
					y = left_startPos - ((i-1) * V.interval.y);

					SetItemPosition(i, basePosition_x, basePosition_y, x, y);
				}
			}
		}
	}

	/// <summary>
	/// スロットアイテムの横画面の開始ポジションを求める by X
	/// </summary>
	/// <param name="size">Slot item count</param>
	/// <param name="upperNum">Slot item count of upper row</param>
	/// <param name="lowerNum">Slot item count of lower row</param>
	/// <param name="upperStartPos">Upper row's start position</param>
	/// <param name="lowerStartPos">Lower row's start position</param>
	private void GetSlotItemStartPositionH(int size, ref int upperNum, ref int lowerNum, ref int upperStartPos, ref int lowerStartPos) {

		// On odd counts the upper row takes the extra item: 7 items give 4 above and 3 below. Each
		// row is centred, so the row of 4 starts at -75 * 3 = -225.
		if(IsOverMaxRow(size, rowMax)) {
			// 上半分のアイテム数
			upperNum = size / 2 + (size % 2);

			// 下半分のアイテム数
			lowerNum = size - upperNum;

			//上半分の列の開始ポジション
			upperStartPos = -(H.interval.x / 2) * ((upperNum - 1) % rowMax) + H.basePosition.x;

			//下半分の列の開始ポジション
			lowerStartPos = -(H.interval.x / 2) * ((lowerNum - 1) % rowMax) + H.basePosition.x;

		} else {
			// Here the counts keep the caller's values and only the start is set; for example, 5
			// items start at -75 * 4 = -300.
			upperStartPos = -(H.interval.x / 2) * ((size-1) % rowMax) + H.basePosition.x;
		}
	}

	/// <summary>
	/// スロットアイテムの縦画面の開始ポジションを求める by Y
	/// </summary>
	/// <param name="size">Slot item count</param>
	/// <param name="leftNum">Slot item count of left row</param>
	/// <param name="rightNum">Slot item count of right row</param>
	/// <param name="leftStartPos">Left row's start position</param>
	/// <param name="rightStartPos">Right row's start position</param>
	private void GetSlotItemStartPositionV(int size, ref int leftNum, ref int rightNum, ref int leftStartPos, ref int rightStartPos) {
		// Mirrors the horizontal split: the left column takes the extra item, and each column
		// starts at its top. A column of 5 starts at 70 * 4 = 280 with interval 140.
		if(IsOverMaxRow(size, rowMax)) {
			// 左半分のアイテム数
			leftNum = size / 2 + (size % 2);

			// 右半分のアイテム数
			rightNum = size - leftNum;

			//左半分の列の開始ポジション
			leftStartPos = (V.interval.y / 2) * ((leftNum - 1) % rowMax) + V.basePosition.y;

			//右半分の列の開始ポジション
			rightStartPos = (V.interval.y / 2) * ((rightNum - 1) % rowMax) + V.basePosition.y;

		} else {
			leftStartPos = (V.interval.y / 2) * ((size-1) % rowMax) + V.basePosition.y;
		}
	}

	/// <summary>
	/// Hの時のアイテム表示座標 by X
	/// </summary>
	private int GetIntervalOffsetH_X(int index, int upperStartPos, int lowerStartPos, int upperNum, int lowerNum) {
		// index is 1-based. The first upperNum items fill the upper row and the rest restart at
		// lowerStartPos; with upperNum 4, the fifth item is the first of the lower row.
		if(upperNum >= index) {
			return upperStartPos + ((index - 1) * H.interval.x);

		} else {
			return lowerStartPos + ((index - upperNum - 1) * H.interval.x);

		}
	}

	/// <summary>
	/// Hの時のアイテム表示座標 by Y
	/// </summary>
	private int GetIntervalOffsetH_Y(int index, int upperNum) {
		// The upper row sits half an interval above basePosition.y and the lower row half below:
		// 70 and -80 with the initial values.
		if(upperNum >= index) {
			return H.basePosition.y + (H.interval.y / 2);

		} else {
			return H.basePosition.y - (H.interval.y / 2);
		}
	}

	/// <summary>
	/// Vの時のアイテム表示座標 by X
	/// </summary>
	private int GetIntervalOffsetV_X(int index, int leftNum) {
		// The left column sits at -105 and the right at 105 with interval.x 210.
		if(leftNum >= index) {
			return V.basePosition.x - (V.interval.x / 2);

		} else {
			return V.basePosition.x + (V.interval.x / 2);

		}
	}

	/// <summary>
	/// Vの時のアイテム表示座標 by Y
	/// </summary>
	private int GetIntervalOffsetV_Y(int index, int leftStartPos, int rightStartPos, int leftNum, int rightNum) {
		if(leftNum >= index) {
			return leftStartPos - ((index-1) * V.interval.y);

		} else {
			return rightStartPos - ((index-leftNum-1) * V.interval.y);

		}
	}

	private bool IsOverMaxRow(int size , int max) {
		return size > max;
	}

	/// <summary>
	/// Stores both orientation positions on the anchor and applies the one for the current aspect
	/// at once; an anchor without BriterenScreenRotationStretch is left unchanged.
	/// </summary>
	private void SetItemPosition(int index, int h_x, int h_y, int v_x, int v_y) {
		BriterenScreenRotationStretch broSrs = itemPositions[index].GetComponent<BriterenScreenRotationStretch>();
		if(broSrs == null) return;
		
		broSrs.positionH = new Vector3(h_x, h_y, 0);
		broSrs.positionV = new Vector3(v_x, v_y, 0);

		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL){
			broSrs.transform.localPosition = broSrs.positionH;
		}else {
			broSrs.transform.localPosition = broSrs.positionV;
		}
	}

	/////////////////////////////////////////////////////

	public IEnumerator PlayEndSE(float time) {
		yield return new WaitForSeconds(time);
		GoeSoundManager2.Instance.PlayAssetSe (this.soundEndAssetPath, this.soundEndVolume, 1f);	//再生する
	}

	/// <summary>
	/// Normal end of the reveal wait; StopRotationEffect stops it by name before it fires.
	/// </summary>
	private IEnumerator WaitRotationEffectFinish(float time) {
		yield return new WaitForSeconds(time);
		WaitRotationEffect = false;
	}

	private void ItemGetPerformEnd() {
		ItemGetEndPerform = false;
	}

	/// <summary>
	/// Same body as WaitRotationEffectFinish under another name, so the StopCoroutine call in
	/// StopRotationEffect cannot cancel it.
	/// </summary>
	private IEnumerator WaitEndRotationEffect(float time) {
		yield return new WaitForSeconds(time);
		WaitRotationEffect = false;
	}

	/// <summary>
	/// Cuts the reveal short: cancels the timed sound and the timer, lets StartSlot's wait loop end
	/// one second later, ends each item's effect and plays the end sound immediately.
	/// </summary>
	public void StopRotationEffect() {
		NowRotationEffect = false;
		this.StopCoroutine("PlayEndSE");
		this.StopCoroutine("WaitRotationEffectFinish");
		this.StartCoroutine("WaitEndRotationEffect", 1.0f);

		foreach(GoeSlotItem slotItem in slotItemList) {
			slotItem.EndEffect();
		}
		GoeSoundManager2.Instance.PlayAssetSe (this.soundEndAssetPath, this.soundEndVolume, 1f);
	}

	/// <summary>
	/// Fixed record of one result entry: whether the item is new to the user, its id, and whether
	/// it came from the item_plus list.
	/// </summary>
	private class ResultSlotItemData {
		public ResultSlotItemData(bool isNew, int itemId, bool isAdditional) {
			this.IsNew = isNew;
			this.ItemId = itemId;
			this.IsAdditional = isAdditional;
		}

		public bool IsNew {
			get;
			private set;
		}
		
		public int ItemId {
			get;
			private set;
		}

		public bool IsAdditional {
			get;
			private set;
		}
	}
}
