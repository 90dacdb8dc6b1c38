/*
 * Drives a scrollable ticket campaign popup. SetUpTicketCampainPopUp requests campaign data over
 * the network, and FinGetPurchaseCampain either returns to the shop on error or parses the
 * received Hashtable data into GoeTicketCampainDataClass objects. It then instantiates one row per
 * shown campaign, stacked downward, adds a note row, and after a fixed update lets Range compute
 * scroll limits. Input events scroll the list by drag or flick, short taps close the popup or open
 * an item preview, and the DrawItemPreView flag keeps the list and preview from acting at the same
 * time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ガチャチケットキャンペーンポップアップクラス
/// </summary>
public class GoeTicketCampainPopUp : MonoBehaviour {

	/// <summary>
	/// リスト用パネル
	/// </summary>
	public GameObject ListPanel;

	/// <summary>
	/// メインの戻るボタンスクリプト
	/// </summary>
	public GoeBackButton BackButton;

	/// <summary>
	/// Prefab制御スクリプトが入ったプレハブ
	/// </summary>
	public GameObject TicketCampainInfoPrefab;

	/// <summary>
	/// TicketCampainNoteOfCautionPrefab
	/// </summary>
	public GameObject TicketCampainNoteOfCautionPrefab;

	/// <summary>
	/// Maskオブジェクト
	/// </summary>
	public GameObject Mask;

	/// <summary>
	/// アイテムプレビューのプレハブ
	/// </summary>
	public GameObject ItemPreviewPrafab;


	/// <summary>
	/// Preview instance created in DrawItemPreViewStart and destroyed and set to null in
	/// EndDrawItemPreView; non-null means a preview object exists.
	/// </summary>
	private GameObject ItemPreviewObject = null;

	/// <summary>
	/// アニメーションクラス
	/// </summary>
	public TweenPosition MainTween;

	/// <summary>
	/// マスクアニメクラス
	/// </summary>
	public GoeMaskAnimation ma;

	/// <summary>
	/// 親クラスへのスクリプト
	/// </summary>
	public GoeTicketShop TicketShop;

	/// <summary>
	/// リスト範囲制限用
	/// </summary>
	public GoeRangeSpecification Range;

	/// <summary>
	/// メインの戻るボタンのアンカー
	/// </summary>
	public UIAnchor MainBackButtonAnchor;

	/// <summary>
	/// アイテムプレビュー戻るボタンのアンカー
	/// </summary>
	public UIAnchor ItemPreViewBackButtonAnchor;

	/// <summary>
	/// GoeSlotScene2ItemPreView
	/// </summary>
	private GoeSlotScene2ItemPreView ItemPreViewScr = null;


	/// <summary>
	/// True while an item preview is open. While it is set, TapCheck blocks list scrolling,
	/// DrawItemPreViewStart refuses a second preview and TappBackKey sends the back key to the
	/// preview.
	/// </summary>
	public bool DrawItemPreView		= false;

	/// <summary>
	/// 通信処理待ちかどうか
	/// </summary>
	public bool WaitGetPurchaseCampain	= false;

	/// <summary>
	/// 戻るボタンを押したかどうか
	/// </summary>
	private bool WaitCloseTicketCampainPopUp = false;

	/// <summary>
	/// タップした時間
	/// </summary>
	public float tapApprovalTime;
	/// <summary>
	/// タップ時のずれた距離
	/// </summary>
	public float tapApprovalDistance;

	/// <summary>
	/// Mouse position saved by SceneTap; CheckClickAction compares it with the current position to
	/// tell a tap from a drag.
	/// </summary>
	private Vector3 pressPosition;

	/// <summary>
	/// ガチャチケットキャンペーンデータ
	/// </summary>
	private List<GoeTicketCampainDataClass> TicketCampainData = new List<GoeTicketCampainDataClass>();

	/// <summary>
	/// ガチャチケットキャンペーン作成用
	/// </summary>
	private List<BriterenTicketCampainInfo> TicketCampainInfo = new List<BriterenTicketCampainInfo>();

	/// <summary>
	/// 作成したオブジェクトを入れておく
	/// </summary>
	private List<GameObject> ListObject = new List<GameObject>();

	/// <summary>
	/// ガチャ情報を複数表示するときの開始位置
	/// </summary>
	private Vector3 InfoStartPos = new Vector3(0.0f, 130.0f, -50.0f);

	/// <summary>
	/// 間隔の補正値
	/// </summary>
	private int NormalInterval		= 310;

	/// <summary>
	/// 間隔の補正値（アイテムの表示が無いタイプのガチャ間隔）
	/// </summary>
	private int NonItemInterval	= 170;

	/// <summary>
	/// タップ時の移動量
	/// </summary>
	Vector3 MovePos;
	/// <summary>
	/// 速度
	/// </summary>
	Vector3 velocity		= Vector3.zero;
	/// <summary>
	/// Set by a flick and read by Update, which eases the list toward MovePos until it is within
	/// 0.001 or Range.reMove turns true.
	/// </summary>
	bool vMove;

	/// <summary>
	/// Time.time at the last SceneTap, used with tapApprovalTime in CheckClickAction.
	/// </summary>
	float pressTime { get; set; }

	void Awake(){
		Mask.SetActive(false);
		Range.reMove				= false;
		//最初にリストの場所を決めるために座標が決まってから動かす
		Range.StopCheckRange		= true;

		//アンカーの設定
		SetAnchorDepth();

		// Gives the back button anchor the scene's UI camera; a button without a UIAnchor is left
		// unchanged.
		UIAnchor uia 				= BackButton.GetComponent<UIAnchor>();
		if(uia != null){
			uia.uiCamera			= GoeSceneManager.Instance.UICamera;
		}
	}

	/// <summary>
	/// Paired with OnDisable so a disabled popup gets no scroll events and its handlers are not
	/// left registered.
	/// </summary>
	void OnEnable(){
		//移動操作のイベント登録
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}

	void OnDisable(){
		//移動操作のイベント解除
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}


	/// <summary>
	/// ガチャチケットキャンペーンポップアップを作成する
	/// </summary>
	public void SetUpTicketCampainPopUp(){
		// Cleared in UpdateTicketCampainPopUp; on an error result the callback goes back to the
		// shop and leaves this flag set.
		WaitGetPurchaseCampain			= true;

		CallBack.NetWorkCallBack callback	= FinGetPurchaseCampain;
		GalreBexVariable.Instance.GetPurchaseCampain(callback);
	}

	/// <summary>
	/// ガチャチケットキャンペーン情報取得の通信完了後のコールバック
	/// </summary>
	/// <param name="eCode">通信の結果</param>
	private void FinGetPurchaseCampain(GalreBex.ErrorCode eCode){
		// Any error code other than s_OK goes straight back to the shop without building the list,
		// so no campaign rows or mask are ever shown for a failed fetch.
		if(eCode == GalreBex.ErrorCode.s_OK) {
			//正常にキャンペーン情報が取得できれば
			UpdateTicketCampainPopUp();
		}
		else{
			//失敗したら（エラー文が表示されるようにしているのでガチャに関連する表示は再表示しないように）
			TicketShop.TapTicketCampainPopUpBackButton();
		}
	}

	/// <summary>
	/// ポップアップを更新
	/// </summary>
	private void UpdateTicketCampainPopUp() {
		WaitGetPurchaseCampain	= false;

		// Data must be parsed before rows are built, and the mask and tween only start once the
		// rows exist.
		SetTicketCampainData();

		//ガチャチケットキャンペーン情報作成
		CreateTicketCampainInfo();

		//マスク
		UpdateMask(true);

		MainTween.Play(true);
	}

	/// <summary>
	/// ガチャチケットキャンペーンデータをセットアップ
	/// </summary>
	private void SetTicketCampainData(){
		// Both lists are emptied first, so a missing or empty "c_data" leaves nothing to build and
		// CreateTicketCampainInfo returns early.
		TicketCampainData.Clear();
		TicketCampainInfo.Clear();
		if(!GoeDynamicStatusManager.Instance.TicketCampainData.ContainsKey("c_data")){
			return;
		}

		ArrayList campainDataList	= (ArrayList)GoeDynamicStatusManager.Instance.TicketCampainData["c_data"];
		if(campainDataList == null || campainDataList.Count <= 0){
			return;
		}

		for(int idx = 0; idx < campainDataList.Count; ++idx){
			// Null entries are skipped. Each key is optional, so an absent one keeps the
			// constructor default (empty string, 0 or empty list); a value of the wrong type makes
			// the cast throw.
			Hashtable campainData		= (Hashtable)campainDataList[idx];
			if(campainData == null) {
				continue;
			}

			GoeTicketCampainDataClass ticketCampain = new GoeTicketCampainDataClass();
			if(campainData.ContainsKey("pid")){
				ticketCampain.pid				= (string)campainData["pid"];
			}
			if(campainData.ContainsKey("tc")){
				ticketCampain.ticket_count		= (int)campainData["tc"];
			}
			if(campainData.ContainsKey("cet")){
				ticketCampain.campain_end_time	= (string)campainData["cet"];
			}
			if(campainData.ContainsKey("pc")){
				ticketCampain.purchase_count	= (int)campainData["pc"];
			}
			if(campainData.ContainsKey("nc")){
				ticketCampain.next_count		= (int)campainData["nc"];
			}
			if(campainData.ContainsKey("item")){
				ArrayList tmpList = (ArrayList)campainData["item"];
				if(tmpList != null && tmpList.Count > 0){
					for(int i = 0; i < tmpList.Count; ++i) {
						ticketCampain.item.Add((int)tmpList[i]);
					}
				}
			}

			TicketCampainData.Add(ticketCampain);
		}
	}

	/// <summary>
	/// ガチャチケットキャンペーン情報作成
	/// </summary>
	private void CreateTicketCampainInfo(){
		if(TicketCampainData == null || TicketCampainData.Count <= 0){
			return;
		}

		//リストのスクロールバーを一番下（0）位置に戻しておく
		ListPanel.transform.localPosition	= Vector3.zero;

		// nonItemBefore and beforePos carry the previous row's result and position into
		// CreateInfoPos. index counts only rows that were created, so skipped campaigns leave no
		// gap.
		bool nonItemBefore					= false;
		Vector3 beforePos					= Vector3.zero;
		int index							= 0;
		for(int i = 0; i < TicketCampainData.Count; ++i){
			//プレミアムチケットを購入したことがないユーザー
			if (GoeDynamicStatusManager.Instance.IsEnableBuyPremiumTicketForFirstTime()){
				//通常ガチャ専用または全ガチャ共有のキャンペーンでないもの
				if (!IsNeedCampainInformation(TicketCampainData[i])) {
					continue;
				}
			}

			GameObject popUp					= Instantiate(TicketCampainInfoPrefab);
			if(popUp == null){
				continue;
			}

			popUp.transform.parent				= ListPanel.transform;
			popUp.transform.localScale			= Vector3.one;
			// The position uses the previous row's flag, because this row's own flag is only known
			// after SetTicketCampainInfo.
			popUp.transform.localPosition		= CreateInfoPos(index, nonItemBefore, beforePos);

			BriterenTicketCampainInfo clScript		= popUp.GetComponent<BriterenTicketCampainInfo>();
			if(clScript == null){
				DestroyObject(popUp);
				continue;
			}

			//キャンペーン情報を帰す
			nonItemBefore						= clScript.SetTicketCampainInfo(TicketCampainData[i]);
			beforePos							= popUp.transform.localPosition;
			clScript.TicketCampainPopUp			= this;
			if(nonItemBefore){
				clScript.RangeGUI.yScale		= 310.0f;
			}
			else{
				clScript.RangeGUI.yScale		= 135.0f;
			}

			TicketCampainInfo.Add(clScript);
			//削除用にオブジェクトを登録
			ListObject.Add(popUp);

			++index;
		}

		//注意書きオブジェクト作成
		GameObject noteOfCaution			= Instantiate(TicketCampainNoteOfCautionPrefab);
		if(noteOfCaution == null){
			return;
		}
		// Raises the note's gap by 70. Example: last row at y 130 with flag true gives 130 − 70 −
		// 310 = −250. With no rows, index is 0 and the note sits at InfoStartPos, so the −70 is
		// ignored.
		beforePos.y -= 70.0f;
		noteOfCaution.transform.parent				= ListPanel.transform;
		noteOfCaution.transform.localScale			= Vector3.one;
		noteOfCaution.transform.localPosition		= CreateInfoPos(index, nonItemBefore, beforePos);

		BriterenTicketCampainNoteOfCaution clScriptt			= noteOfCaution.GetComponent<BriterenTicketCampainNoteOfCaution>();
		if(clScriptt == null){
			DestroyObject(noteOfCaution);
			return;
		}
		clScriptt.Initialize();
		clScriptt.TicketCampainPopUp					= this;
		//削除用にオブジェクトを登録
		ListObject.Add(noteOfCaution);

		// Scroll limits are set one fixed update later, once the new rows are in place, and only
		// then is range checking enabled again.
		StartCoroutine(WaitCreateTicketCampainInfo());
	}

	/// <summary>
	/// オブジェクトが作成されてからリスト情報を更新する
	/// </summary>
	private IEnumerator WaitCreateTicketCampainInfo(){
		//リストの初期位置を設定
		yield return new WaitForFixedUpdate();

		//座標の初期化
		Range.ResetOriginPos();
		//スクロールバーの移動範囲のクリア
		Range.SetLimitClear();
		//スクロールバーの移動範囲の設定
		Range.SetLimitPos();
		//最初にリストの場所を決めたので移動可能にする
		Range.StopCheckRange		= false;
	}

	/// <summary>
	/// ガチャチケットキャンペーン情報の描画位置を決定する
	/// <param name="index">何番目に表示する情報かを示す</param>
	/// <param name="NonItemBefore">1つ前に表示した情報が表示アイテムが無いガチャだったかどうか</param>
	/// <param name="beforePos">1つ前のスクリプトの座標</param>
	/// </summary>
	private Vector3 CreateInfoPos(int index, bool NonItemBefore, Vector3 beforePos){
		// First row: (0, 130, −50). Later rows: previous y minus 310 when the previous flag is
		// true, or minus 170 when false. Example: 130 → −180 after a true row, or 130 → −40 after
		// a false one.
		Vector3 pos				= Vector3.zero;
		if(index == 0){
			pos					= InfoStartPos;
		}
		else{
			pos					= beforePos;
		}

		if(index != 0){
			if(NonItemBefore){
				pos.y			-= NormalInterval;
			}
			else{
				pos.y			-= NonItemInterval;
			}
		}

		return pos;
	}

	/// <summary>
	/// マスク表示制御
	/// </summary>
	/// <param name="_state">true : 表示 / false : 非表示</param>
	public void UpdateMask(bool _state){
		if(_state){
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
		}
		else{
			GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		}
	}

	/// <summary>
	/// 画面をタップした
	/// </summary>
	public void SceneTap() {
		// Starts a possible tap. Clearing vMove also stops any flick glide that is still running.
		pressPosition = Input.mousePosition;
		pressTime = Time.time;

		vMove = false;
	}

	/// <summary>
	/// マスクをクリックした
	/// </summary>
	public void ClickMask(){
		// Closes only on a short, nearly still tap, so ending a drag on the mask does not close
		// the popup.
		if(CheckClickAction()){
			TapBackButton();
		}
	}

	/// <summary>
	/// 戻るボタンを押した時の処理
	/// </summary>
	private void TapBackButton() {
		// Makes closing run once. Nothing in this class sets the flag back to false, so later
		// calls on the same instance do nothing.
		if(WaitCloseTicketCampainPopUp){
			return;
		}
		WaitCloseTicketCampainPopUp = true;

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);

		// Item icons are released before the rows are hidden and the shop takes over.
		for(int i = 0; i < TicketCampainInfo.Count; ++i) {
			TicketCampainInfo[i].RecycleItemIcon();
		}

		//マスク
		UpdateMask(false);

		MainTween.Play(false);
		BackButton.Tween.Play(false);

		TicketShop.TapTicketCampainPopUpBackButton();
	}

	/// <summary>
	/// リストの生成物の削除
	/// </summary>
	public void DestroyListObject(){
		// Destroys every row and the note object; the list itself keeps its entries.
		for(int i = 0; i < ListObject.Count; ++i){
			DestroyObject(ListObject[i]);
		}
	}

	/// <summary>
	/// クリックしたと判断出来るかどうか
	/// </summary>
	public bool CheckClickAction() {
		// Both limits are strict. Example: tapApprovalTime 0.3 with a press at 10.0 and a release
		// at 10.4 gives 0.4 ≥ 0.3, so it is not a click.
		if (Time.time - pressTime >= tapApprovalTime)
			return false;

		if (Vector3.Distance(pressPosition, Input.mousePosition) >= tapApprovalDistance)
			return false;

		return true;
	}

	/// <summary>
	/// タップして検証処理などを行っていいかどうか
	/// </summary>
	private bool TapCheck(){
		// Scrolling is refused while any managed popup is shown or an item preview is open.
		if(GoePopUpManager.Instance.CheckDrawPopUp()){
			return false;
		}
		if(DrawItemPreView){
			return false;
		}

		return true;
	}

	/// <summary>
	/// アイテムプレビューの位置
	/// </summary>
	private void SetItemPreViewPosition(){
		if(ItemPreViewScr == null){
			return;
		}

		//シーンタイプ
		GoeSceneManager.SCENE scene			= GoeSceneManager.Instance.GetNowScene();
		// Each scene gets its own preview z and back button depth; other scenes keep the prefab
		// values.
		if(scene == GoeSceneManager.SCENE.SLOT){
			ItemPreViewScr.gameObject.transform.localPosition	= new Vector3(0.0f, 0.0f, -500.0f);
			ItemPreViewScr.BackButtonAnchor.depthOffset			= -10.0f;
		}
		else if(scene == GoeSceneManager.SCENE.TICKET){
			ItemPreViewScr.gameObject.transform.localPosition	= new Vector3(0.0f, 0.0f, -100.0f);
			ItemPreViewScr.BackButtonAnchor.depthOffset			= -15.0f;
		}
		else if(scene == GoeSceneManager.SCENE.BATTLE){
			ItemPreViewScr.gameObject.transform.localPosition	= new Vector3(0.0f, 0.0f, -500.0f);
			ItemPreViewScr.BackButtonAnchor.depthOffset			= -15.0f;
		}
	}


	/// <summary>
	/// キャンペーン用のリンク先に行く
	/// </summary>
	public void TapCampainURL(){
		//タップチェック
		if(!CheckClickAction()){
			return;
		}

		//テキストを取得
		string url				= GoeDataTableManager.Instance.GetText(800002007);
		if(string.IsNullOrEmpty(url)){
			return;
		}

		Application.OpenURL(url);
	}
	
	/// <summary>
	/// アイテムプレビュー表示Start
	/// </summary>
	/// <param name="itemID">アイテムID</param>
	public void DrawItemPreViewStart(int itemID){
		//タップチェック
		if(!CheckClickAction()){
			return;
		}

		// Only one preview can exist; a tap during an open preview is ignored.
		if(DrawItemPreView){
	   		return;
		}

		ItemPreviewObject										= Instantiate(ItemPreviewPrafab);
		if(ItemPreviewObject == null){
			return;
		}

		ItemPreViewScr											= ItemPreviewObject.GetComponent<GoeSlotScene2ItemPreView>();
		if(ItemPreViewScr == null){
			DestroyObject(ItemPreviewObject);
			return;
		}
		// Parenting to this popup before scaling keeps the preview's scale and position local to
		// it.
		ItemPreviewObject.transform.parent						= this.transform;
		ItemPreviewObject.transform.localScale					= Vector3.one;

		//大きさに反映させないように、スクリプトを登録した後に、設定
		SetItemPreViewPosition();

		// The preview takes an array, so the single ID is wrapped in a one-element array.
		int[] itemIDArray										= new int[1];
		itemIDArray[0]											= itemID;

		//コールバック登録
		ItemPreViewScr.TicketCampainPopUp						= this;
		ItemPreViewScr.SceneType								= GoeSlotScene2ItemPreView.SCENE_TYPE.TICKET_CAMPAIN;
		ItemPreViewScr.InitItemPreView();
		ItemPreViewScr.EndTarget								= this.gameObject;
		// This string must match the EndDrawItemPreView method name, which is how the preview
		// reports that it has ended.
		ItemPreViewScr.EndFunction								= "EndDrawItemPreView";
		ItemPreViewScr.DrawItemPreView(itemIDArray);
		// Set only after every setup step has succeeded, so an early return leaves scrolling
		// enabled.
		DrawItemPreView											= true;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f);
	}

	/// <summary>
	/// アイテムプレビュー表示End
	/// </summary>
	public void EndDrawItemPreView(){
		// Releases the preview's object and script reference together so a later preview starts
		// clean.
		if(ItemPreviewObject != null){
			DestroyObject(ItemPreviewObject);
			ItemPreviewObject									= null;
			ItemPreViewScr										= null;
		}

		//少し待ってマスクを非表示にしてちらつきを押さえる
		WaitItemPreViewCloseMask();
	}

	/// <summary>
	/// アイテムプレビューが終了する前にマスクだけ非表示にしてしまうとちらつきが見えるので少し待ってから終了
	/// </summary>
	private void WaitItemPreViewCloseMask(){
		// Clears the flag right away, which lets the list scroll again and allows a new preview.
		DrawItemPreView										= false;
	}

	/// <summary>
	/// シーンに合わせてアンカーのdepthを変更
	/// </summary>
	private void SetAnchorDepth() {
		//シーンタイプ
		GoeSceneManager.SCENE scene			= GoeSceneManager.Instance.GetNowScene();
		// Depth and mask z depend on the current scene; in the TICKET scene the mask is pushed to
		// z 400.
		if(scene == GoeSceneManager.SCENE.SLOT){
			MainBackButtonAnchor.depthOffset	= -4.0f;

			Mask.gameObject.transform.localPosition = Vector3.zero;
		}
		else if(scene == GoeSceneManager.SCENE.TICKET){
			MainBackButtonAnchor.depthOffset	= -7.0f;

			Mask.gameObject.transform.localPosition = new Vector3(0, 0, 400.0f);
		}
		else if(scene == GoeSceneManager.SCENE.BATTLE){
			MainBackButtonAnchor.depthOffset	= -7.0f;

			Mask.gameObject.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// タップした場合の戻る処理
	/// </summary>
	public void TappBackKey() {
		// The back key first closes an open preview. Only with no preview does it close the popup;
		// a set flag with a null script does nothing.
		if(DrawItemPreView){
			if(ItemPreViewScr != null)
			{
				ItemPreViewScr.TapBackButton();
			}
		}
		else{
			TapBackButton();
		}
	}


	void Update() {
		if(vMove) {
			// A null panel or Range.reMove cancels the glide so Range's own repositioning is not
			// fought.
			if(ListPanel != null && !Range.reMove){
				// SmoothDamp with a 0.1 s smoothing time; velocity is kept across frames so the
				// easing stays continuous.
				ListPanel.transform.localPosition = Vector3.SmoothDamp(ListPanel.transform.localPosition, MovePos, ref velocity, 0.1f);
				if(Vector3.Distance(ListPanel.transform.localPosition, MovePos) <= 0.001f) {
					vMove = false;
				}
			}
			else{
				vMove	= false;
			}
		}
	}

	#region 移動

	//リスト移動
	void inputTouchMoveDeltaEvent(Vector2 pos) {

		if(!TapCheck()){
			return;
		}

		// A drag adds its y delta directly, with no limit applied here.
		Vector3 tmp				= ListPanel.transform.localPosition;
		tmp.y					+= pos.y;
		ListPanel.transform.localPosition = tmp;
	}

	//リスト移動
	void inputTouchFlickEvent(Vector2 pos) {
		if(!TapCheck()){
			return;
		}

		if(ListPanel != null) {
			vMove = true;
			MovePos = ListPanel.transform.localPosition;
			// Flick target = current y + flick y × EquipListFlickRatioY. Update then eases toward
			// that target.
			MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;

		}

	}

	#endregion

	/// <summary>
	/// 個別キャンペーンもしくは両ガチャチケット対象のキャンペーンを表示するか判定
	/// </summary>
	private bool IsNeedCampainInformation(GoeTicketCampainDataClass ticketCampainData){
		// A null entry, or any entry with next_count other than −1 or a null item list, is always
		// shown.
		if (ticketCampainData == null) {
			return true;
		}

		if (ticketCampainData.next_count != -1 || ticketCampainData.item == null) {
			return true;
		}

		bool existsPremiumTicket = false;
		for (int i = 0; i < ticketCampainData.item.Count; i++) {
			int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", ticketCampainData.item [i], "category");
			// The first item whose data table category is 95 hides the campaign. If no item
			// matches, or the list is empty, it is shown.
			existsPremiumTicket = category == 95;
			if (existsPremiumTicket) {
				return false;
			}
		}

		return true;
	}
}

/// <summary>
/// ガチャチケットキャンペーンデータクラス
/// </summary>
public class GoeTicketCampainDataClass {
	/// <summary>
	/// ポイント設定ID
	/// </summary>
	public string pid;
	/// <summary>
	/// ガチャ挑戦前に表示するチケット枚数
	/// </summary>
	public int ticket_count;
	/// <summary>
	/// キャンペーン終了日時
	/// </summary>
	public string campain_end_time;
	/// <summary>
	/// 購入回数
	/// </summary>
	public int purchase_count;
	/// <summary>
	/// 次の購入条件
	/// </summary>
	public int next_count;
	/// <summary>
	/// 表示アイテム
	/// </summary>
	public List<int> item;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public GoeTicketCampainDataClass(){
		// Gives each field a defined value so keys missing in SetTicketCampainData leave empty
		// strings, zeros and an empty item list.
		pid						= string.Empty;
		ticket_count			= 0;
		campain_end_time		= string.Empty;
		purchase_count			= 0;
		next_count				= 0;
		item					= new List<int>();
		item.Clear();
	}
}
