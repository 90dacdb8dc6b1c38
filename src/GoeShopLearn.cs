/*
 * Runs the skill-learning screen. It builds one frame per skill under ListBase, lets the player
 * page through the frames by arrows, drag, flick or scrollbar, and buys skill levels locally. Each
 * purchase lowers NowGold, adds to TotalNeedGold and raises NowLevel on screen only. The total is
 * posted through LearnSkill when the player leaves, and the scene closes once the server answers
 * OK. Paging shares NowIndex, OldIndex, MoveOffset and the isMove, isFlick and DownInput flags,
 * and every move ends in WaitListMove. The UI arrays hold a landscape and a vertical variant,
 * indexed by GUIType.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeShopLearn : BriterenSceneBase {
	
	public UISprite[]			ArrowRImage;					// 矢印
	public UISprite[]			ArrowLImage;					// 矢印	
	public UISprite[]			ButtonImage;					// ボタン
	public UILabel[]			ButtonPrice;					// ボタンの値段
	public UILabel[]			ButtonText;						// ボタンのテキスト
	public UILabel[]			Gold;							// 所持金
	public UILabel[]			Title;							// タイトル
	public UIPanel				ListPanel;						// パネル
	public UIPanel[]			ObjectPanel;					// パネル
	public UISprite[]			ScrollbarFront;
	public TweenPosition		tPotision;

	public UIScrollBar[] horizontalScrollBar;

	public BoxCollider			BackButton;
	public BoxCollider[]		ArrwoR;
	public BoxCollider[]		ArrwoL;
	public BoxCollider[]		BuyButton;					// 購入ボタン
	public GameObject			ListBase;					// 格納ベース
	public GameObject[]			FramePrefab;				// フレーム
	public BoxCollider			ScreenCollider;				// 画面入力受付コライダー
	public BoxCollider[]		ScrollbarCollider;
	public GoeBackButton		BackButtonScr;				// GoeBackButtonスクリプト

	/// <summary>
	/// Set in UpdteScene: 0 for any non-vertical aspect and 1 for vertical. It picks the entry of
	/// every two-layout UI array.
	/// </summary>
	private int					GUIType;					// GUIの種類
	private int					NowIndex;					// 現在のインデックス
	private int					MaxIndex;					// 最大インデックス
	/// <summary>
	/// Target x of ListBase: 0 for the first frame and −index × XOffset for the others, so index 2
	/// gives −1494.
	/// </summary>
	private float				MoveOffset;
	/// <summary>
	/// isMove is true while the list tweens or the not-enough-gold dialog is open. isFlick stays
	/// true from a flick until WaitListMove. DownInput is true from SceneTap until release or
	/// cancel, and only then do drags move the list.
	/// </summary>
	private bool				isMove;
	private bool				isFlick;
	private bool				DownInput;
	private bool				WaitTapScrollBar;
	private float				WaitTapScrollBarTime;

	/// <summary>
	/// Set by a local level-up. It makes the back button post to the server instead of leaving
	/// straight away.
	/// </summary>
	private bool				LevelUPSkill;				// 強化したか
	private int					NowLevel;					// 現在のレベル
	private int					UpLevel;					// レベルアップした回数
	/// <summary>
	/// Sum of the prices of all level-ups bought on this screen; it is charged in one post when
	/// leaving.
	/// </summary>
	private long				TotalNeedGold;				// 強化に必要なゴールド総額
	/// <summary>
	/// Gold shown after local purchases, copied from the user status in SceneInit. ButtonTap checks
	/// prices against this copy.
	/// </summary>
	private long				NowGold;					// 現在のゴールド
	/// <summary>
	/// When set, closing the not-enough-gold dialog also leaves the scene.
	/// </summary>
	private bool				RemoveShopLearn;			// ショップに戻る

	/// <summary>
	/// Spacing between frames in ListBase local units; index and position convert through it.
	/// </summary>
	private float XOffset = 747.0f;
	/// <summary>
	/// True while frames must be built. CreateSkillList clears it and ChangeScreenRotation sets it
	/// again.
	/// </summary>
	private bool isInit = true;
	/// <summary>
	/// Index whose preview is playing, or -1 when none has been started on the current frames.
	/// </summary>
	private int OldIndex = -1;

	/// <summary>
	/// NowLevel is read from the user status only on the first CheckStartListPos. Later calls, such
	/// as after rotation, keep the levels bought locally but not yet posted.
	/// </summary>
	private bool CheckLevel = true;

	/// <summary>
	/// SkillList holds skill IDs. ListObject holds the spawned frame objects and ScriptList their
	/// GoeLearnFrame components, both at the same indices as SkillList.
	/// </summary>
	private ArrayList SkillList = new ArrayList();
	private ArrayList ListObject = new ArrayList();
	private ArrayList ScriptList = new ArrayList();

	/// <summary>
	/// Scrollbar track length and starting offset used by UpdateScrollBar.
	/// </summary>
	private int BackGroundSize = 558;
	private int PagePointSize = 35;

	/// <summary>
	/// Delay in seconds used by WaitUpdateListMove before it schedules WaitListMove.
	/// </summary>
	public float WaitListMoveTime = 0.5f;

	//-------------------------------------------------------------------
	/// <summary>
	/// Raises the enable event. 有効時にデリゲートに追加
	/// </summary>
	//-------------------------------------------------------------------
	void OnEnable()
	{
		// Paired with OnDisable, so the back handler is registered only while enabled and never
		// twice across enable cycles.
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	//-------------------------------------------------------------------
	void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}

	/// <summary>
	/// Scene の初期化用（必ず Awake() で定義）
	/// </summary>
	public override void SceneInit()
	{
		// All panels are hidden first. Then the layout for the current aspect is shown with init
		// true, which snaps the list to its first frame.
		EraseScene();
		UpdteScene( true );
		BackButtonScr.SetTitleLabel(2012000);
		
		NowGold = GoeUserStatusManager.Instance.GetGold();
		
		// フェードFINタイミング待ち
		StartCoroutine (StartDrawScene ());
	}
	
	//-------------------------------------------------------------------
	/// <summary>
	/// シーン解放後の処理
	/// </summary>
	//-------------------------------------------------------------------
	public override void SceneRelease()
	{
		// UIカメラOFF
		GoeSceneManager.Instance.UICamera2.active = false;

		GoeSceneManager.Instance.FinSceneRelease();
	}

	// Event.
	/// <summary>
	/// 画面方向変更後の処理（必ず ChangeScreenRotation() で定義）
	/// </summary>
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{		
		// Frames come from a layout-specific prefab, so rotation destroys them all and sets isInit
		// so UpdteScene rebuilds them. OldIndex goes back to -1 so the new frame's preview starts
		// without stopping a destroyed one.
		EraseScene();
		GoeSceneManager.Instance.UICamera2.active = true;

		isInit = true;
		OldIndex = -1;
		ScriptList.Clear();
		for (int i = 0; i < ListObject.Count; ++i) {
			Object.DestroyObject(ListObject[i] as GameObject);
		}
		ListObject.Clear();

		// バトル
		NorvaLixManager.Instance.DestroyBattle(true);
		
		// init false keeps NowLevel and the list position set by CheckStartListPos.
		UpdteScene(false);
		UpdateScrollBar();
	}

	/// <summary>
	/// フェードイン表示タイミング待ち
	/// </summary>
	/// <returns>The draw scene.</returns>
	public IEnumerator StartDrawScene()
	{
		// 表示開始
		DrawAddScene();

		yield return new WaitForSeconds(0.01f);
		
		// フェードイン
		GoeFadeSingleton.Instance.FadeIn (GoeDynamicStatusManager.Instance.FadeTime);
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// 初期化時にパネルを 非表示にするため
	/// </summary>
	//-------------------------------------------------------------------
	public void EraseScene()
	{
		// Loops over both layouts, so each of these arrays needs at least two entries.
		for (int i = 0; i < 2; ++i) {
			ObjectPanel[i].enabled = false;
			ArrwoR[i].enabled = false;
			ArrwoL[i].enabled = false;
			BuyButton[i].enabled = false;
			ScrollbarCollider[i].enabled = false;
		}
		BackButton.enabled = false;
		ScreenCollider.enabled = false;

		// UIカメラOFF
		GoeSceneManager.Instance.UICamera2.active = false;
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// 変数類初期化と GUI のパネルを表示する
	/// </summary>
	//-------------------------------------------------------------------
	public void UpdteScene(bool init)
	{
		// UIカメラON
		GoeSceneManager.Instance.UICamera2.active = true;
		
		GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
			GUIType = 1;
		}

		ObjectPanel[GUIType].enabled = true;
		
		BackButton.enabled = true;
		BuyButton[GUIType].enabled = true;
		ScrollbarCollider[GUIType].enabled = true;
		ScreenCollider.enabled = true;
		
		Gold[GUIType].text = GoeUserStatusManager.Instance.GetGold ().ToString ();
		

		// Order matters. CheckSkill fills SkillList, CheckStartListPos finds the job in it, and
		// CreateSkillList builds ScriptList. The arrow, button and preview updates then read
		// NowIndex and ScriptList.
		CheckSkill ();
		CheckStartListPos ();
		
		ListPanel.enabled = true;
		CreateSkillList( init );
		
		UpdateArrowState ();
		UpdateBuyButton ();
		UpdatePreView ();
	}

	private void CheckStartListPos()
	{
		int jobId = GoeUserStatusManager.Instance.GetJobID();
		// IndexOf gives the job's position in SkillList, or -1 if it is absent.
		NowIndex = SkillList.IndexOf(jobId);

		MoveOffset = NowIndex * XOffset * -1;
		Vector3 pos = ListBase.transform.localPosition;
		pos.x = MoveOffset;
		ListBase.transform.localPosition = pos;

		if (CheckLevel) {
			// Skill levels are looked up by skill ID minus 1, so skill 3 reads level slot 2.
			NowLevel = GoeUserStatusManager.Instance.GetSkillLevel( (int)SkillList[NowIndex] - 1 );
		}
		CheckLevel = false;
	}
	
	private void CheckSkill()
	{
		// Runs only before the first build or after rotation; otherwise the existing list is kept.
		if (!isInit) {
			return;
		}
		SkillList.Clear ();
		// The list gets one entry, the current job ID, so MaxIndex becomes 1.
		SkillList.Add(GoeUserStatusManager.Instance.GetJobID());
		MaxIndex = SkillList.Count;
	}
	
	private void CreateSkillList(bool init)
	{
		// init true snaps the list back to the first frame, whatever CheckStartListPos chose.
		if (init) {
			ListBase.transform.localPosition = Vector3.zero;
			NowIndex = 0;
			MoveOffset = 0;
		}
		
		// When frames already exist, only their name plates are hidden.
		if (!isInit) {
			foreach (GoeLearnFrame target in ScriptList) {
				target.UpdateNamePlate (false);
			}
			return;
		}
		
		if (SkillList != null && SkillList.Count != 0) {
			for (int i = 0; i < SkillList.Count; ++i) {
				// Frame i is placed at x = i × XOffset, so a ListBase offset of −i × XOffset
				// brings it into view.
				GameObject obj = Instantiate(FramePrefab[GUIType]);
				obj.transform.parent = ListBase.transform;
				obj.transform.localPosition = CreatePosition(i);
				obj.transform.localScale = Vector3.one;
				GoeLearnFrame frame = obj.GetComponent<GoeLearnFrame>();
				frame.ShopLearn = this;
				frame.UpdateFrame( (int)SkillList[i] );
				ScriptList.Add( frame );
				ListObject.Add( obj );
			}
		}
		
		// On the first build the name plates stay hidden until WaitSceneTween shows them 0.55 s
		// later.
		if (init) {
			foreach (GoeLearnFrame target1 in ScriptList) {
				target1.UpdateNamePlate (false);
			}		
			Invoke ("WaitSceneTween", 0.55f);
		}
		isInit = false;
		
	}
	
	private void WaitSceneTween()
	{
		ListPanel.enabled = true;
		
		foreach (GoeLearnFrame target in ScriptList) {
			target.UpdateNamePlate (true);
		}
	}

	private Vector3 CreatePosition(int index)
	{
		Vector3 pos = Vector3.zero;

		// Index 2 gives x = 1494.
		pos.x = index * XOffset;

		return pos;
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// 購入ボタンを更新
	/// </summary>
	//-------------------------------------------------------------------
	private void UpdateBuyButton()
	{
		// 強化可能か
		if (NowLevel < GoeUserStatusManager.Instance.MaxSkillLevel) {
			// Below the max level the button stays usable and shows the price of the next level.
			BuyButton[GUIType].enabled = true;
			ButtonText[GUIType].text = GoeDataTableManager.Instance.GetText(4000083);
			
			// 値段
			int nameId = (int)SkillList[NowIndex] * 100 + NowLevel;
			// The price row ID is skill ID × 100 + current level, so skill 3 at level 2 reads row
			// 302 of skilldatas.
			ButtonPrice[GUIType].text = GoeDataTableManager.Instance.GetIntFromLabel("skilldatas", nameId, "price").ToString();
		} else {
			// At the max level the button is disabled and the price reads "-".
			BuyButton[GUIType].enabled = false;
			ButtonText[GUIType].text = GoeDataTableManager.Instance.GetText(4000087);
			// 値段
			ButtonPrice[GUIType].text = "-";
		}
	}
	
	// 予感図を開始
	private void UpdatePreView()
	{
		// The preview changes only when the index moved. OldIndex -1 means there is nothing to
		// stop. After FinLevelUpSkill sets OldIndex to NowIndex, this step is skipped.
		if (OldIndex != NowIndex) {
			if (OldIndex != -1) {
				// 前回の表示を停止
				GoeLearnFrame OldScr = (GoeLearnFrame)ScriptList[OldIndex];
				OldScr.StopPreView();
			}
			// 次回の表示を開始
			GoeLearnFrame NowScr = (GoeLearnFrame)ScriptList[NowIndex];
			NowScr.StartPreView();
		}
	}

	/// <summary>
	/// 矢印表示更新
	/// </summary>
	private void UpdateArrowState()
	{
		// All four arrow colliders are cleared, then only the current layout's are re-enabled.
		// Left shows when NowIndex > 0 and right when NowIndex < MaxIndex − 1, so with one skill
		// both stay hidden.
		ArrwoR[0].enabled = false;		
		ArrwoR[1].enabled = false;		
		ArrwoL[0].enabled = false;	
		ArrwoL[1].enabled = false;		

		if (NowIndex <= 0) {
			ArrwoL[GUIType].enabled = false;
			ArrowLImage[GUIType].enabled = false;
			
		} else {
			ArrwoL[GUIType].enabled = true;
			ArrowLImage[GUIType].enabled = true;
		}
		
		if (NowIndex >= MaxIndex-1) {
			ArrwoR[GUIType].enabled = false;
			ArrowRImage[GUIType].enabled = false;
		} else {	
			ArrwoR[GUIType].enabled = true;
			ArrowRImage[GUIType].enabled = true;
		}
	}

	public void ButtonTap()
	{
		int skillId = (int)SkillList[NowIndex];
		GoeInventoryInfo item = GoeUserStatusManager.Instance.GetItemInfo(skillId);
		int needGold = 0;
		int nameId = (int)SkillList[NowIndex] * 100 + NowLevel;
		// Uses the same row ID as UpdateBuyButton, so the tapped price matches the shown one.
		needGold = GoeDataTableManager.Instance.GetIntFromLabel( "skilldatas", nameId, "price");

		// 所持金が足りているか
		if (needGold > NowGold)
		{
			// isMove blocks paging and the back button while the dialog is open; ErrorCallBack
			// clears it.
			isMove = true;
			int message = 20000002;
			
			// OKコールバック取得
			CallBack.CallBack callBack = new CallBack.CallBack(ErrorCallBack);
			// ポップアップ
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, message, null);
		} 
		else {
			// The purchase is local only: nothing is sent until the player leaves through
			// TapBackTopButton.
			TotalNeedGold += needGold;
			NowGold -= needGold;
			FinLevelUpSkill();
		} // end if
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// 所持金足りないコールバック
	/// </summary>
	//-------------------------------------------------------------------
	private void ErrorCallBack(NorvaLix.CallBackType Type)
	{
		// ポップアップ消去
		GoePopUpManager.Instance.RemoveDialog();
		// Paging is allowed again once the dialog is gone.
		isMove = false;

		// 所持金足りないなければシーン戻す場合
		if (RemoveShopLearn) {
			// シーン移動
			StartCoroutine("ChangeScene");
		}
	}
	
	/// <summary>
	/// レベルアップ成功
	/// </summary>
	private void FinLevelUpSkill()
	{
		NowLevel += 1;			// 現在のレベルを1つ上げる
		UpLevel += 1;			// 何回レベルアップしたかどうか
		
		// 購入ボタン更新
		UpdateBuyButton();		
		
		GoeLearnFrame NowScr = (GoeLearnFrame)ScriptList[NowIndex];
		// The frame is redrawn and its preview restarted for the new level.
		NowScr.UpdateFrame( (int)SkillList[NowIndex] );
		StartCoroutine(NowScr.UpdatePreView ());

		// Marks the current index as the previewed one, so a later UpdatePreView at the same index
		// does not start it twice.
		OldIndex = NowIndex;
		
		// ゴールド表示更新
		Gold[GUIType].text = NowGold.ToString();
		
		// サーバーに送る
		LevelUPSkill = true;
	}
	
	/// <summary>
	/// レベルアップシーン移動
	/// </summary>
	/// <param name="Gameobject">Gameobject.</param>
	public void ArrowButtonTap( GameObject Gameobject )
	{
		// Arrows are ignored while a finger is down on the list or a move is running.
		if (DownInput) {
			return;
		}
		
		if (isMove) {
			return;
		}
		
		OldIndex = NowIndex;
		
		// "ButtonR" becomes "R" and moves forward; any other name moves back.
		string Name = Gameobject.name.Replace("Button", string.Empty);
		if( Name == "R" ){
			NowIndex++;
		} else {
			NowIndex--;
		} // end if
		
		// The index is clamped to 0 … MaxIndex − 1, so with one skill the arrows cannot move it.
		if (NowIndex < 0) {
			NowIndex = 0;
		}
		if (NowIndex >= MaxIndex) {
			NowIndex = MaxIndex - 1;
		}
		
		MoveOffset = NowIndex * XOffset * -1;

		// 前とインデェクスが違った場合
		if(OldIndex != NowIndex){
			// The list tweens from where it is now. WaitListMove runs 0.35 s later to clear isMove
			// and refresh the UI. If the index did not change, nothing moves and isMove stays
			// false.
			tPotision.from = ListBase.transform.localPosition;
			tPotision.to = new Vector3(NowIndex * XOffset * -1, tPotision.from.y, tPotision.from.z);
			tPotision.Reset();
			tPotision.Play(true);

			isMove = true;

			Invoke("WaitListMove", 0.35f);
		}
	}

	/// <summary>
	/// Snaps the list after a drag. The list moves one page when it was dragged more than 100 units
	/// from the current page; otherwise it tweens back. At NowIndex 0 with MoveOffset −150: |0 −
	/// 150| = 150 &gt; 100 and 0 &gt; −150, so the index becomes 1 before clamping. A drag to −60
	/// stays on page 0.
	/// </summary>
	private void CheckNextMove()
	{
		DownInput = false;		
		OldIndex = NowIndex;
		
		float moveNow = NowIndex * XOffset * -1;
		if (Mathf.Abs( Mathf.Abs(moveNow) - Mathf.Abs(MoveOffset)) > 100) {
			if (moveNow > MoveOffset) {
				NowIndex++;
			} else if (moveNow < MoveOffset) {
				NowIndex--;
			}
			
			if (NowIndex < 0) {
				NowIndex = 0;
			}
			if (NowIndex >= MaxIndex) {
				NowIndex = MaxIndex - 1;
			}
		}
		MoveOffset = NowIndex * XOffset * -1;
		
		tPotision.from = ListBase.transform.localPosition;
		tPotision.to = new Vector3(NowIndex * XOffset * -1, tPotision.from.y, tPotision.from.z);
		tPotision.Reset();
		tPotision.Play(true);
		
		isMove = true;
		
		Invoke("WaitListMove", 0.35f);
	}

	/// <summary>
	/// Ends every move: clears the move and flick flags, then refreshes the arrows, buy button,
	/// preview and scrollbar for the new NowIndex.
	/// </summary>
	private void WaitListMove()
	{
		isFlick = false;
		isMove = false;
		UpdateArrowState();
		UpdateBuyButton();
		UpdatePreView();

		UpdateScrollBar();
	}

	/// <summary>
	/// 戻る
	/// </summary>
	public void TapBackTopButton()
	{
		// Ignored while the list moves or a flick is settling.
		if (!TapCheck()) {
			return;
		}

		// 強化フラグがたっている場合
		if(LevelUPSkill)
		{
			int skillId = (int)SkillList[NowIndex];
			// The live gold is checked against the whole TotalNeedGold. If it covers the total,
			// LearnSkill gets the total cost, the gold left, the skill ID, the final NowLevel and
			// the cost-off value, and FinPostLevelUpSkill handles the reply.
			long nowSold = GoeUserStatusManager.Instance.GetGold();
			
			// 強化に必要なお金を支払う
			// 所持ゴールドが足りない
			if (TotalNeedGold > nowSold)
			{
				// The dialog is shown and its close leaves the scene without posting anything.
				RemoveShopLearn = true;
				int message = 20000002;
				
				// OKコールバック取得
				CallBack.CallBack callBack = new CallBack.CallBack(ErrorCallBack);
				// ポップアップ
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, message, null);
			}
			else { // 足りているとき
				
				// 通信完了時の関数
				CallBack.NetWorkCallBack netCallBack =
					new CallBack.NetWorkCallBack(FinPostLevelUpSkill);
				
				// サーバーにスキルレベルを送る
				GalreBexVariable.Instance.LearnSkill(
					TotalNeedGold, 
					nowSold - TotalNeedGold,
					skillId,  			// スキルID 
					NowLevel, 			// スキルレベル
					GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal,
					netCallBack
				);
			}
		}
		else { // そのままシーン戻る場合
			// シーン移動
			StartCoroutine("ChangeScene");
		}
	}
	
	/// <summary>
	/// サーバーにスキルレベルを送る(完了後)
	/// </summary>
	/// <param name="eCode">Error code.</param>
	private void FinPostLevelUpSkill(GalreBex.ErrorCode eCode)
	{
		// Only s_OK clears the flag, checks quests and leaves. Any other code leaves the scene
		// open with LevelUPSkill still set, so the next back press posts again.
		if (eCode == GalreBex.ErrorCode.s_OK) {
			// レベルアップを停止
			LevelUPSkill = false;

			// クエストのチェック
			QuestCheck();

			// シーン戻る
			StartCoroutine("ChangeScene");
		}
	}

	private void QuestCheck()
	{
		// Each character ID that has an inventory entry is checked against condition 701 + ID − 1,
		// so ID 1 maps to 701. The check compares that character's skill level as at-least, and
		// the quest list update is requested once after the loop.
		for (int i = 0; i < GoeDynamicStatusManager.Instance.CharacterIDList.Count; ++i) {
			int nowId = GoeDynamicStatusManager.Instance.CharacterIDList[i];
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(nowId);

			if (info != null) {
				// クエストチェック
				GoeQuestAchievementManagerParamater.QuestAchievementCondition condition1 = (GoeQuestAchievementManagerParamater.QuestAchievementCondition)(701 + nowId - 1);
				int val = GoeUserStatusManager.Instance.GetSkillLevel(nowId - 1);
				bool result = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(condition1, val, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
			}
		}
		GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(null);
	}
	
	/// <summary>
	/// シーン変更
	/// </summary>
	/// <returns>The scene.</returns>
	IEnumerator ChangeScene()
	{
		// SceneMove makes the back key ignored during the fade and removal.
		SceneMove = true;
		
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut (GoeDynamicStatusManager.Instance.FadeTime));

		foreach (GoeLearnFrame scr in ScriptList) {
			scr.UpdateNamePlate (false);
		}
		ListPanel.enabled = false;
		
		// Stops the preview that is running: the one at OldIndex when set, otherwise the one at
		// NowIndex.
		if (OldIndex != -1) {
			// 前回の表示を停止
			GoeLearnFrame OldScr = (GoeLearnFrame)ScriptList[OldIndex];
			OldScr.StopPreView();
		} else {
			GoeLearnFrame NowScr = (GoeLearnFrame)ScriptList[NowIndex];
			NowScr.StopPreView();
		}

		// シーン削除
		GoeSceneManager.Instance.RemoveScene();
	}


	private void UpdateScrollBar()
	{

		Vector3 pos;
		pos = ScrollbarFront[GUIType].transform.localPosition;
		
		if (MaxIndex > 1) {
			// Integer division. With MaxIndex 3 and NowIndex 2: 558 / 2 = 279, × 2 = 558, + 35 =
			// 593.
			pos.x = ((BackGroundSize / (MaxIndex - 1)) * NowIndex) + PagePointSize;
		} else {
			// With one skill NowIndex is 0, so x is 35.
			pos.x = ((BackGroundSize / MaxIndex) * NowIndex) + PagePointSize;
		}
		
		ScrollbarFront[GUIType].transform.localPosition = pos;
	}


	//-------------------------------------------------------------------
	/// <summary>
	/// タップ
	/// </summary>
	//-------------------------------------------------------------------
	public void SceneTap()
	{
		// 演出不可の場合
		if (!TapCheck()) {
			return;
		}
		// Lets inputTouchMoveDeltaEvent drag the list until CheckNextMove clears it.
		DownInput = true;
	}
	private bool TapCheck()
	{
		if (isFlick) {
			return false;
		}
		
		if (isMove) {
			return false;
		}
		return true;
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// ドラッグで動かそうと思ったら
	/// </summary>
	//-------------------------------------------------------------------
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{

		if (!TapCheck()) {
			return;
		}
		
		if (DownInput) {
			// The drag is clamped between 0 and −(MaxIndex − 1) × 747, so with one skill the list
			// stays at 0.
			MoveOffset += pos.x;
			
			if (MoveOffset > 0) {
				MoveOffset = 0;
			}
			if (MoveOffset < ((MaxIndex - 1) * XOffset * -1)) {
				MoveOffset = ((MaxIndex - 1) * XOffset * -1);
			}
			
			Vector3 tPos = ListBase.transform.localPosition;
			tPos.x = MoveOffset;
			ListBase.transform.localPosition = tPos;
		}
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// 画面タップ終了
	/// </summary>
	//-------------------------------------------------------------------
	private void inputTouchUpEvent(Vector2 pos)
	{
		if (!TapCheck()) {
			return;
		}
		
		if (DownInput) {
			// Release and cancel both snap the list through CheckNextMove.
			CheckNextMove();
		}
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// 画面タップ終了
	/// </summary>
	//-------------------------------------------------------------------
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if (!TapCheck()) {
			return;
		}
		
		if (DownInput) {
			CheckNextMove();
		}		
	}

	private void inputTouchFlickDeltaEvent(Vector2 pos)
	{		
		if (!TapCheck()) {
			return;
		}
		
		isFlick = true;
		OldIndex = NowIndex;
		
		// A flick with negative x goes to the next frame and any other flick to the previous one,
		// clamped to the list.
		if (pos.x < 0) {
			NowIndex++;
		} else {
			NowIndex--;
		}
		
		if (NowIndex < 0) {
			NowIndex = 0;
		}
		if (NowIndex >= MaxIndex) {
			NowIndex = MaxIndex - 1;
		}
		
		MoveOffset = NowIndex * XOffset * -1;

		tPotision.from = ListBase.transform.localPosition;
		tPotision.to = new Vector3(NowIndex * XOffset * -1, tPotision.from.y, tPotision.from.z);
		tPotision.Reset();
		tPotision.Play(true);
		
		isMove = true;
		
		Invoke("WaitListMove", 0.35f);
	}
	
	/// <summary>
	/// スクロールバー用
	/// </summary>
	/// <param name="sb"></param>
	private void OnHorizontalBar(UIScrollBar sb)
	{
		// Ignored until the frames are built.
		if (isInit) {
			return;
		}
		
		if (!TapCheck()) {
			return;
		}
		isMove = true;
		
		DownInput = false;		
		OldIndex = NowIndex;
		
		float moveNow = (horizontalScrollBar [GUIType] != null) ? horizontalScrollBar [GUIType].scrollValue : 0;
		// The scrollbar value is split into MaxIndex equal bands. 0.7 with MaxIndex 3 gives 0.7 /
		// 0.333 = 2.1, so index 2. A value of 1.0 gives 3, which is clamped to 2.
		NowIndex = (int)(moveNow / (1.0f / MaxIndex));
		
		if (NowIndex < 0) {
			NowIndex = 0;
		}
		if (NowIndex >= MaxIndex) {
			NowIndex = MaxIndex - 1;
		}
		
		MoveOffset = NowIndex * XOffset * -1;
		Vector3 pos = ListBase.transform.localPosition;
		pos.x = MoveOffset;
		ListBase.transform.localPosition = pos;
		
		// The position is set directly with no tween, so WaitListMove follows after a shorter
		// delay.
		Invoke("WaitListMove", 0.1f);
	}

	private IEnumerator WaitUpdateListMove()
	{
		while(true) {
			// Adds up frame time until WaitListMoveTime is reached, then schedules WaitListMove
			// and ends.
			WaitTapScrollBarTime += Time.deltaTime;
			if (WaitTapScrollBarTime >= WaitListMoveTime) {
				WaitTapScrollBarTime = 0;
				WaitTapScrollBar = false;
				Invoke("WaitListMove", 0.1f);
				break;
			} else {
				yield return new WaitForEndOfFrame();
			}
		} // end while
	}
	
	public int GetNowLevel()
	{
		return NowLevel;
	}
	
	//-------------------------------------------------------------------
	/// <summary>
	/// Backボタン
	/// </summary>
	//-------------------------------------------------------------------
	private void inputBackButtonEvent()
	{				
		// ポップアップ表示中
		if (GoePopUpManager.Instance.CheckDrawPopUp()) {
			// Ignored while a popup is shown or the scene is changing. Otherwise it plays the
			// button sound and takes the same path as the on-screen back button.
			return;
		}
		// シーン移動中
		if (SceneMove) {
			return;
		}

		GoeSoundManager2.Instance.PlayAssetSe ("P_SE01_006", 1.0f, 1.0f);
		
		// 戻る
		TapBackTopButton();
	}

	public void StartLevelUpEfffect()
	{
		
	}
}
