/*
 * Runs the slot mini-game scene: it loads assets, fetches or resumes the shared casino state,
 * builds reel strips and a result-to-stop-position lookup from data tables, and then plays spins
 * whose outcomes come from a server-supplied list of result strings. Control starts in SceneInit
 * and runs through StartInitCoroutine and GameStartCoroutine. A main-button tap turns on auto-play
 * and starts StartSlotCoroutine, which may first request a planning token. PlaySlot then charges
 * the bet, works out payout and damage, and saves, and PerformSlotCoroutine plays the reels before
 * ResultCoroutine decides whether to continue. The slot state in the shared data gates input,
 * saving and the background result sender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


////////////////////////////////////////////////////////////////////////////////
// スロット
////////////////////////////////////////////////////////////////////////////////
public class GoeCasinoSlotScene : BriterenSceneBase
{
	// カジノ関連
	private GoeCasinoNetwork	casinoNetwork;						// カジノ通信関連クラス
	/// <summary>
	/// Plays the reel animation; it is initialised with the reel strips and the cut-in prefab once
	/// the preloaded bundles are ready.
	/// </summary>
	public	GoeCasinoSlotPlayer slotPlayer;							// スロット再生クラス
	public	BriterenCasinoCommonGUI	guiCommon;							// ミニゲーム共通スクリプト
	public	GoeCasinoSlotGUI	guiSlot;							// スロット専用スクリプト
	public	GoeCasinoSlotDefeatGUI	guiDefeat;						// 撃破専用スクリプト

	/// <summary>
	/// Each non-empty name is loaded against this scene's GameObject at start; null or empty
	/// entries are skipped.
	/// </summary>
	public	string[]			preloadAssetBundles = null;			// シーン開始時にプリロードするAssetBundle名

	public	GameObject			CasinoPurchasePrefab;				// ミニゲーム用コイン購入画面

	/// <summary>
	/// Stays non-null while the coin purchase screen is open. That blocks back-button input and
	/// pause saving, and the CloseCasinoPurchase callback clears it.
	/// </summary>
	private GameObject			CasinoPurchase;						// ミニゲーム用コイン購入画面

	public  GoeCasinoSlotDialogOdds dialogOdds;						// オッズダイアログ
	public  GoeCasinoWindowRate windowRate;							// 倍率変更ウィンドウ
	
	/// <summary>
	/// Holds a Time.time deadline; back-button input is ignored until the current time passes it.
	/// </summary>
	private float				isBackButtonWaitTime = 0.0f;		// ポーズしたときに連続でメニューを出したりしないように

	public GameObject			CasinoStageListPrefab;
	public GameObject			CenterRoot;

	private GameObject			CasinoStageList;
	private GoeCasinoStageList	CasinoStageListScript;

	/// <summary>
	/// Starts as the default DateTime, so IsResultSendTime stays true until SendCasinoSlotPlanning
	/// first stamps it.
	/// </summary>
	private System.DateTime		serverSendTime;						// サーバーに結果を送ったときの時間

	/// <summary>
	/// Indexed by CInfo.rateIndex through GetRate. It stays null if the rate text is empty, and an
	/// entry that fails to parse stays 0.
	/// </summary>
	private int[]				arrayBetRate;						// 倍率が入った配列

	// ポーズ、クラッシュで保存していいかのフラグ
	private bool				isCanPauseSave = false;

	// 初回起動かのフラグ
	private bool				isFirstPlay = false;

	// 最大の撃破レベル
	private int					maxDefeatCount = 0;

	// 保持しているスタミナ
	private int					oldStamina = 0;

	/// <summary>
	/// Result code compared with the first three characters of a result string; it marks a spin
	/// with no winning line.
	/// </summary>
	readonly string				OUT_HIT_STRING = "999";
	/// <summary>
	/// Used both as the bet step multiplier and as the per-line divisor of the bet; with a value of
	/// 1 the whole bet counts for the single line.
	/// </summary>
	readonly int				LINE_NUM = 1;								// かけるライン数
	/// <summary>
	/// Compared with whole seconds since serverSendTime in IsResultSendTime.
	/// </summary>
	readonly int				RESULT_SEND_TIME = 600;				// 10分間(秒)
	/// <summary>
	/// Once executionCount reaches this, IsSendResultSlotEnd forces a result send.
	/// </summary>
	readonly int				RESULT_SEND_PLAY_COUNT = 40;		// 40回勝負したら
	
	// リールのシンボルが入ったリストの配列
	List<int>[]					listReelSymbol	= new List<int>[3];

	// リール停止情報
	SLOT_SYMBOL[][]				reelSymbol		= new SLOT_SYMBOL[3][];

	// リールの停止辞書
	Dictionary<string, List<int>> dicStopReel	= new Dictionary<string, List<int>>();


	// カジノ情報保持クラス
	GoeCasinoInfo CInfo
	{
		// Reads the shared casino info on every access, so all state this scene keeps across a
		// resume lives there and is persisted by Save and SaveMini.
		get { return GoeDynamicStatusManager.Instance.casinoInfo; }
	}
	
	// カジノ通信関連クラス
	GoeCasinoNetwork CNetwork
	{
		get
		{
			// Created lazily; after SceneRelease sets it to null, any later access builds a fresh
			// instance.
			if (casinoNetwork == null)
			{
				casinoNetwork = new GoeCasinoNetwork();
			}
			
			return casinoNetwork;
		}
		set
		{
			casinoNetwork = value;
		}
	}
	
	
	// Unity側からに一時停止
	void OnApplicationPause(bool pause)
	{
		// Saving on pause only happens once init has settled the state (isCanPauseSave). It also
		// needs the game to be idle in the bet state with no result send in flight, no prize
		// dialog and no purchase screen open.
		if (pause && isCanPauseSave)
		{
			// 再開場所が終了時であれば、情報を保存する。
			if (CInfo.casinoSlotData.slotState == BriterenCasinoSlotData.SLOT_STATE.SS_BET &&
				CNetwork != null &&
				!CNetwork.IsSendCasinoSlotResult() &&
				!guiSlot.IsOpenMovePrizeDialog &&
				CasinoPurchase == null)
			{
				// Save is followed by SaveMini, the same pair used in PlaySlot and
				// CloseCasinoPurchase.
				CInfo.Save(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());
				CInfo.SaveMini(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());
				
			}
		}
	}

	
	public override void SceneInit()
	{
		// With resume data, saving on pause is allowed at once; otherwise it waits until
		// StartInitCoroutine has fetched fresh info and saved it.
		if (!CInfo.IsLoadResumeData())
		{
			isCanPauseSave = false;
		}
		else
		{
			isCanPauseSave = true;
		}

		// This subscription has to be paired with the unsubscribe in SceneRelease, or the handler
		// keeps firing after the scene is gone.
		BriterenInputManager.inputBackButtonEvent += this.inputBackButtonEvent;
		GoeSoundManager2.Instance.PlayAssetBgm("P_Casino", 0.25f);
		// Starting coroutines by name, as here, is what lets StopCoroutine with a string stop them
		// later, as SceneRelease does for the periodic sender.
		StartCoroutine("StartInitCoroutine");
	}


	public override void SceneRelease()
	{
		BriterenInputManager.inputBackButtonEvent -= this.inputBackButtonEvent;
		// Stops the periodic result sender, which otherwise loops forever.
		StopCoroutine("UpdateResultSendCoroutine");
		
		slotPlayer.Release();
		guiSlot.Release();
		guiCommon.Release();
		guiDefeat.Release();

		// Drops the network object; the lazy getter would rebuild it if something touched it
		// afterwards.
		CNetwork = null;

		BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject);
		GoeSceneManager.Instance.FinSceneRelease();

		// Uses the special-item BGM manager when it exists and otherwise plays the map-select BGM
		// directly.
		if (GoeSpecialItemBGMManager.Instance != null)
			GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", true);
		else
			GoeSoundManager2.Instance.PlayAssetBgm("P_BGM_MapSelect", 0.5f);
	}


	/// <summary>
	/// Before leaving, it sends pending results if a token is held, otherwise it deletes the resume
	/// save; then it saves the mini data, fades out and picks the next scene from sID. For example,
	/// 14001 selects poker and 99999 selects stage select, while an unlisted id leaves NextAddScene
	/// unchanged.
	/// </summary>
	System.Collections.IEnumerator ChangeScene(int sID)
	{
		// 情報送信
		if (CInfo.IsCasinoToken())
		{
			// Passes false so the enemy model is not reloaded on the way out.
			yield return StartCoroutine(SendCasinoSlotResult(false));
		}
		else
		{
			CInfo.Delete(GoeUserStatusManager.Instance.SelectSlot);
		}

		CInfo.SaveMini(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());
		// フェードアウト

		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));

		// シーン遷移
		if (sID == 14000)
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_SLOT; // スロット
		else if (sID == 14001)
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_POKER; // ポーカー
		else if (sID == 14099)
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_PRIZE; // 景品交換所
		else if (sID == 99999)
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT; // ステージセレクト

		// Removing this scene lets the scene manager move on to NextAddScene.
		GoeSceneManager.Instance.RemoveScene();
	}
	
	
	// Androidのバックボタンが押された
	void inputBackButtonEvent()
	{
		// 送信中は処理しない
		if (SceneMove || CNetwork.IsSendCasinoSlotResult() || CInfo.casinoSlotData.slotState != BriterenCasinoSlotData.SLOT_STATE.SS_BET)
		{
			// Back input only acts in the bet state while no scene move and no result send is in
			// progress.
			return;
		}

		// 連打しないように
		if (isBackButtonWaitTime > Time.time)
		{
			return;
		}

		// コイン購入画面が出ているときは、入力不可
		if (CasinoPurchase != null)
			return;

		// Dialogs are closed one at a time in priority order (prize dialog, odds, rate window)
		// before the back button opens the stage list.
		if (guiSlot.IsOpenMovePrizeDialog)
		{
			// 移動ダイアログが出ていたら、それを消す
			TapMovePrizeDialogCancel();
		}
		else if (dialogOdds.IsOpen)
		{
			// オッズダイアログだったら、それを閉じる
			TapOddsDialogCloseButton();
		}
		else if (windowRate.IsOpen)
		{
			// レートウィンドウだったら、それを閉じる
			TapCloseRateWindowButton();
		}
		else
		{
			TapBackButton();
		}
	}
	

	// シーンの最初に呼ばれるコルーチン
	System.Collections.IEnumerator StartInitCoroutine()
	{
		// Builds a 3x3 grid: reelSymbol[reel][0..2] holds the upper, centre and lower symbols
		// shown on each reel.
		for (int i = 0; i < reelSymbol.Length; i++)
			reelSymbol[i] = new SLOT_SYMBOL[3];

		// 初期化に必要な3Dモデル等のAssetBundleをプリロードする
		if (preloadAssetBundles != null)
		{
			foreach (string assetPath in preloadAssetBundles)
			{
				if (!string.IsNullOrEmpty(assetPath))
				{
					// The load is asynchronous; the loop further down waits for it before the
					// cut-in prefab is fetched.
					BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, assetPath, false);
				}
			}
		}

		// 保存された情報があるかによって処理が変わる
		if (!CInfo.IsLoadResumeData())
		{
			// With no resume data a new session starts, so the token, play count, bet and rate
			// index are all reset before the server fetch.
			CInfo.token					= 0;
			CInfo.executionCount		= 0;
			CInfo.betMedal				= 0;
			CInfo.rateIndex				= 0;
            CInfo.casinoSlotData.freeGameCount = 0;
			CInfo.GemeType				= NorvaLix.CasinoGameType.Slot;

			// カジノの情報を取得する
			yield return StartCoroutine("SendCasinoInfo");

			// 確実にデータを残す
            CInfo.LoadMini(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());
            // Loading the mini data and then saving at once leaves a resume file on disk before
            // play begins.
            CInfo.Save(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());

			// From here on, pausing may save.
			isCanPauseSave = true;
		}
		else
		{
			// 回復処理を挟む
			CInfo.RecoveryStamina();
		}

		// 倍率表作成
		CreateRateArray();
		
		// リール情報を取得してくる
		CreateReelSymbolList();

		// リールの停止情報を作成する
		DevelopReelStopData();

		// Polls every 0.1 s until every bundle requested for this GameObject has finished.
		while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(this.gameObject))
		{
			yield return new WaitForSeconds(0.1f);
		}

		// スロットカットインのプレハブを取得して、リールのスクリプトに渡す
		GameObject assetSlotCutIn = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, "P_Prefab_Casino_Slot_Cutin") as GameObject;
		// The reel strips must be built before this call, which is why CreateReelSymbolList runs
		// above.
		slotPlayer.Init(listReelSymbol, assetSlotCutIn);

		// Clears the scene-move flag so back input is accepted again.
		SceneMove = false;
		// Set false so that the first spin result after entering the scene always triggers a send
		// in IsSendResultSlotEnd.
		isFirstPlay		= false;

		// Fills in the enemy level shown on the defeat GUI.
		UpdateDefeatInfo();
		
		// 各スクリプトの初期化
		guiCommon.Init();
		guiSlot.Init();
		guiDefeat.Init();
		// The odds dialog and the rate window start inactive and are only activated when opened.
		EnableDialogOdds(false);
		EnableWindowRate(false);
		
		// 共通GUIの加算、減算ボタンのアクションを渡す
		guiCommon.SetButtonAction(() => {TapPlusButtonAction();}, () => {TapMinusButtonAction();});
		
		// 敵のモデルのロードと設定を行う
		yield return StartCoroutine("SetUpEnemyCoroutine");

		// 初期化
		int rate = GetRate(CInfo.rateIndex);
		// Both button groups stay disabled until GameStartCoroutine decides the starting state.
		guiCommon.EnableMainButton(false);
		guiCommon.EnableSystemButton(false);
		guiCommon.SetBetLabel(CInfo.betMedal);
		guiCommon.SetRateLabel(rate);
		guiCommon.SetRateSprite(CInfo.rateIndex);
		
		// Bet lines are shown only when some medals are bet.
		if (CInfo.betMedal > 0)
		{
			guiSlot.EnableAllLine(true);
		}
		else
		{
			guiSlot.EnableAllLine(false);
		}

		// The stage list is created once here and kept disabled; TapBackButton enables it.
		CasinoStageList = Instantiate(CasinoStageListPrefab);
		CasinoStageList.transform.parent = CenterRoot.transform;
		CasinoStageList.transform.localScale = Vector3.one;
		CasinoStageList.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);

		CasinoStageListScript = CasinoStageList.GetComponent<GoeCasinoStageList>();
		// Sets the Z position of the stage list's back button.
		CasinoStageListScript.SetBackButtonZPos(-4500.0f);
		EnableCasinoStageListSrc(false);

		// Waits a frame at a time until the defeat GUI reports its assets ready.
		while (!guiDefeat.IsAssetAllReady())
		{
			yield return 0;
		}


		// スロットから戻ってきたときは、コイン購入画面を開く
		if (GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType == GoeCasinoInfo.CHANGE_TYPE.SLOT)
		{
			// The flag is reset before the purchase screen opens, so that screen opens only once
			// per return.
			GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType = GoeCasinoInfo.CHANGE_TYPE.NONE;
			TapCasinoPurchaseButton();
		}


		// ゲームの開始
		yield return StartCoroutine("GameStartCoroutine");
		
		// The periodic sender starts only after the game state has been resolved, so it never
		// races the resume logic.
		StartCoroutine("UpdateResultSendCoroutine");

		yield return StartCoroutine("StartDrawScene");
	}

	
	// ゲームの開始
	System.Collections.IEnumerator GameStartCoroutine()
	{	
		// Mid-spin states are resumed only when the saved data also holds a token.
		if (CInfo.IsLoadResumeData() && CInfo.IsCasinoToken())
		{
			// Every mid-spin state is replayed from the saved reelStopIndex. PreCalcResult is not
			// run again, so the bet is not charged twice.
			switch (CInfo.casinoSlotData.slotState)
			{
				// リール回転中、待機中、停止中、フリーゲーム開始演出中
				case BriterenCasinoSlotData.SLOT_STATE.SS_SPIN_REEL:
				case BriterenCasinoSlotData.SLOT_STATE.SS_IDLE:
				case BriterenCasinoSlotData.SLOT_STATE.SS_STOP:
				case BriterenCasinoSlotData.SLOT_STATE.SS_FREE_GAME_LOT:
				case BriterenCasinoSlotData.SLOT_STATE.SS_RESULT:
					// ラインの表示を消す
					guiSlot.EnableAllLine(false);

					if(CInfo.casinoSlotData.isAutoPlay)
					{
						// オートプレイなら、オートに設定して、メインボタンを有効にする
						guiCommon.ModeAutoButton(true);
						guiCommon.EnableMainButton(true);
					}
					else
					{
						guiCommon.ModeAutoButton(false);
						guiCommon.EnableMainButton(false);
					}
					
					// 保存してあるスタミナなどを計算して、一番最後頭に戻して開始する
					CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_SPIN_REEL;
					// Passes true so the player knows this is a resumed spin.
					StartCoroutine(PerformSlotCoroutine(true));
					break;
				

				// ベット表示（操作待ち）
				default:
					// 結果をまだ送っていないかもしれないので送る
					yield return StartCoroutine(SendCasinoSlotResult(true));

					// From the bet state, results that may still be unsent are flushed first, and
					// then input is opened.
					CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_BET;
					guiCommon.EnableSystemButton(true);
					RefreshMainButton();
					break;
			}
		}
		else
		{
			// Fresh or tokenless start: go straight to betting.
			CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_BET;
			guiCommon.EnableSystemButton(true);
			RefreshMainButton();
			RefreshUI();
		}
	}


	// シーン描写を開始させる
	System.Collections.IEnumerator StartDrawScene()
	{
		// Draws the scene, waits 0.01 s, then fades in.
		DrawAddScene();
		yield return new WaitForSeconds(0.01f);
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}


	// 定期的にサーバーに結果を送って、敵のステータスを受け取る
	System.Collections.IEnumerator UpdateResultSendCoroutine()
	{
		// Keeps the stamina value last seen so that a change can re-check the main button.
		oldStamina = CInfo.stamina;

		while(true)
		{
			// Sends results in the background only while idle in the bet state with a token and at
			// least RESULT_SEND_TIME seconds since the last stamp.
			if (IsSendResultBetUpdate())
			{
				// スロット結果送信
				yield return StartCoroutine(SendCasinoSlotResult(true));
			}

			// Stamina can change over time, for example through CInfo.RecoveryStamina, so while
			// betting the main button is re-evaluated whenever it differs.
			if (oldStamina != CInfo.stamina && CInfo.casinoSlotData.slotState == BriterenCasinoSlotData.SLOT_STATE.SS_BET)
			{
				RefreshMainButton();
				oldStamina = CInfo.stamina;
			}

			// Checks once per second until SceneRelease stops it by name.
			yield return new WaitForSeconds(1.0f);
		}
	}


	// 倍率表づくり
	void CreateRateArray()
	{
		// Reads the rate table from a text entry split on '$'; three separators give four rates,
		// the count the four rate buttons use.
		string rateStr = GoeDataTableManager.Instance.GetText(800009920);

		if (!string.IsNullOrEmpty(rateStr))
		{
			string[] arrayStr = rateStr.Split('$');

			if (arrayStr.Length != 4)
			{
				// A wrong count is only logged; the array is still sized to whatever count was
				// split.
				GoeLogManager.Instance.LogError("Create Rate Array Error : " + arrayStr.Length);
			}

			arrayBetRate = new int[arrayStr.Length];

			for (int i = 0; i < arrayStr.Length; i++)
			{
				int val = 0;
				if (int.TryParse(arrayStr[i], out val))
				{
					arrayBetRate[i] = val;
				}
			}
		}
	}
	
	// 倍率を返す
	int GetRate(int _rateIndex)
	{
		// No bounds check is made here; rateIndex must be below the array length, and the array
		// must exist.
		return arrayBetRate[_rateIndex];
	}


	// 敵のクリア回数から、敵のレベルなど調整する
	void UpdateDefeatInfo()
	{
		// The data object recomputes its enemy values from its stored state, and the new level is
		// then shown.
		CInfo.casinoSlotData.UpdateDefeatInfo();
		guiDefeat.SetEnemyLV(CInfo.casinoSlotData.enemyLv);
	}
	
	// サーバーに結果を送った時間を更新する
	void UpdateServerSendTime()
	{
		serverSendTime = GoeGenericFunction.Instance.GetNowClientTime();
	}
	
	// サーバーに結果を送るタイミングか
	public bool IsResultSendTime()
	{
		// Whole seconds are compared after truncation, so a gap of 599.9 s gives false and 600 s
		// gives true.
		System.DateTime now = GoeGenericFunction.Instance.GetNowClientTime();
		System.TimeSpan diff = now - serverSendTime;
		
		if (RESULT_SEND_TIME <= (int)diff.TotalSeconds)
			return true;
		
		return false;
	}

	// スロットを回せる状態か
	public bool IsSlotPlay()
	{
		// Needs three things: the bet is at most the medals held, the bet is at least LINE_NUM,
		// and slotCP is at most stamina. For example, a bet of 10 with 50 medals but slotCP 5 and
		// stamina 3 returns false.
		long haveMedal = GoeUserStatusManager.Instance.GetCasinoMedal();

		// ベットしているメダルが所持枚数以下、かけたベットが1以上、かけたベットが自分のスロットCP以下なら
		if (CInfo.betMedal <= haveMedal && LINE_NUM <= CInfo.betMedal && CInfo.slotCP <= CInfo.stamina)
		{
			return true;
		}

		return false;
	}

	// リールのシンボルが入ったリストを作成
	void CreateReelSymbolList()
	{
		// 初期化
		for(int i=0; i<listReelSymbol.Length; i++)
		{
			// インスタンス化されていなかったら
			if (listReelSymbol[i] == null)
			{
				// Lists are created on first use and cleared on later calls, so calling this again
				// rebuilds them.
				listReelSymbol[i] = new List<int>();
			}
			else
			{
				listReelSymbol[i].Clear();
			}
		}

		// Each table row gives one position on all three reels (columns r1, r2, r3); position p is
		// stored at list index p-1.
		GoeTableData reelData = GoeDataTableManager.Instance.GetTableData("mst_casino_slot_reel");
		for (int i = 0; i < reelData.GetDataCount(); i++)
		{
			listReelSymbol[0].Add(reelData.GetIntFromIndex(i, "r1"));
			listReelSymbol[1].Add(reelData.GetIntFromIndex(i, "r2"));
			listReelSymbol[2].Add(reelData.GetIntFromIndex(i, "r3"));
		}
	}

	// リールの停止情報を作成する
	void DevelopReelStopData()
	{
		// Groups row indexes of the stop table by their result string, so GetHitStopSymbolIndex
		// can pick one at random without scanning the table.
		GoeTableData stopReelData = GoeDataTableManager.Instance.GetTableData("mst_casino_slot_reel_stop");

		for (int i = 0; i < stopReelData.GetDataCount(); i++)
		{
			string resultStr = stopReelData.GetStringFromIndex(i, "result");

			// 辞書の力で検索を速く
			if (dicStopReel.ContainsKey(resultStr))
			{
				// A result string that appears on several rows collects all of those row indexes,
				// which gives the variants a random pick chooses from.
				dicStopReel[resultStr].Add(i);
			}
			else
			{
				List<int> addList = new List<int>();
				addList.Add(i);
				dicStopReel[resultStr] = addList;
			}
		}
	}


	// スロット勝負開始
	System.Collections.IEnumerator StartSlotCoroutine()
	{
		// A token of 0 means no planned result batch exists, so a planning request is made first.
		if (CInfo.token == 0)
		{
			CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_PLAN;

			// スロット開始の通信を行う
			yield return StartCoroutine("SendCasinoSlotPlanning");

			// 通信が終わったら、メダルが足りているかを再調査
			bool isSlotPlay = IsSlotPlay();

			// If planning gave no token, or the refreshed medals and stamina no longer allow a
			// spin, auto-play is cancelled and the game returns to betting.
			if (CInfo.token == 0 || !isSlotPlay)
			{
				// オートプレイ解除
				guiCommon.ModeAutoButton(false);
				RefreshMainButton();
				guiCommon.EnableSystemButton(true);
				CInfo.casinoSlotData.isAutoPlay = false;
				CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_BET;
				yield break;
			}
		}
		else
		{
			// ダミーのスピナーを表示させて、演出に移る
			StartCoroutine("DummyNetworkCircleCoroutine");
		}
		
		// Reached with a valid token either way; an existing token skips the network and only
		// shows a short spinner.
		PlaySlot();
	}


	// スロットを回す
	void PlaySlot()
	{
		// 保存してある情報を元に、計算する
		PreCalcResult();

		// The spin state is set before saving, so a crash or pause resume replays this spin and
		// does not charge it again.
		CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_SPIN_REEL;

		// 保存
		CInfo.Save(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());
		// SaveMini is written right after the full Save.
		CInfo.SaveMini(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());

		// Passes false to show this is a new spin, not a resumed one.
		StartCoroutine(PerformSlotCoroutine(false));
	}

	
	// スロットの演出をおこなう
	System.Collections.IEnumerator PerformSlotCoroutine(bool _isResume)
	{		
		// リールの最終盤をセットする
		SetResultToReelSymbol(CInfo.casinoSlotData.reelStopIndex);

		// リーチ、当たりの判定
		int bitReach	= CheckReach();
		// Both masks use the same bit order: 0 centre row, 1 upper row, 2 lower row, 3 upper-left
		// to lower-right, 4 lower-left to upper-right.
		int bitHit		= JudgeResult();
		// A hit is decided from the server result code, not from the masks.
		bool isHit = !CInfo.casinoSlotData.strResult.Equals(OUT_HIT_STRING);

		// Releases the stamina UI wait when stamina was full before this spin's cost; the wait is
		// set again after the result.
		if (CInfo.casinoSlotData.isSendStaminaMax)
		{
			guiCommon.IsStaminaUpdateWait = false;
		}

		// Refreshes the UI so the new medal total and enemy state show before the reels run.
		RefreshUI();

		// スロット演出
		yield return StartCoroutine(slotPlayer.PerformSlotCoroutine(bitReach, bitHit, isHit, _isResume));

		// 結果
		yield return StartCoroutine(ResultCoroutine());
	}
	

	// 結果処理
	System.Collections.IEnumerator ResultCoroutine()
	{
		// Read before PostCalcResult, which may change the free-game state.
		bool isNextFreeGame = CInfo.casinoSlotData.IsNextFreeGame();

		// A spinner is shown whenever a send is not due, or a free game follows or starts.
		if (!IsSendResultSlotEnd() || isNextFreeGame || CInfo.casinoSlotData.isFreeGameStart)
		{
			// ネットワークサークルを出しながら、バックグラウンドで結果送信する
			StartCoroutine("DummyNetworkCircleCoroutine");
		}
		
		// 倒せるかどうかの判定
		CInfo.casinoSlotData.PostCalcResult(false);



		// Free-game chains skip the result handling here and spin again at the bottom.
		if (!isNextFreeGame && !CInfo.casinoSlotData.isFreeGameStart)
		{
			// レベルアップをしたか
			if (CInfo.casinoSlotData.isEnemyDead)
			{
				// The HP bar and level are updated, a tween plays, and a one-second pause follows,
				// before any send.
				guiDefeat.SetEnemyHpBar(CInfo.casinoSlotData.enemyHp, CInfo.casinoSlotData.enemyMaxHp, true);
				guiDefeat.SetEnemyLV(CInfo.casinoSlotData.enemyLv);
				guiDefeat.PlayLvTween();

				yield return new WaitForSeconds(1.0f);
			}
									
			// 前回送ってから40回以上ゲームしたか、10分たったか
			if (IsSendResultSlotEnd())
			{
				// Set true just before the send, so the !isFirstPlay rule in IsSendResultSlotEnd
				// fires only on the first spin after entering the scene.
				isFirstPlay = true;

				yield return StartCoroutine(SendCasinoSlotResult(true));
			}

			// スタミナが満タンになったか
			if (CInfo.casinoSlotData.isSendStaminaMax)
			{
				// After a send triggered by full stamina, the stamina UI is told to wait and is
				// refreshed.
				guiCommon.IsStaminaUpdateWait = true;
				guiCommon.RefreshStaminaUI();
			}

			// スタミナが満タンじゃなくて、CP全快バックのチェック外していいかのフラグ
			if (!CInfo.IsMaxStamina() && GoeOptionSettings.Instance.GetNoticeCPFull())
			{
				// Schedules the CP-full notice when stamina is below max and the option for it is
				// on.
				CInfo.SetNoticeCPFull(CInfo.GetCPFullTime());
			}
			
			
			// オートプレイか
			if (CInfo.casinoSlotData.isAutoPlay)
			{
				// メダルで回せるか
				if (IsSlotPlay())
				{
					// 再度、スロットを回しに行く
					if (IsClientConnectNetwork())
					{
						// The next spin is queued by name with a 0.1 s delay instead of being
						// called directly.
						Invoke("StartSlot", 0.1f);
					}
					else
					{
						// With no connection, auto-play is cancelled and the error dialog is
						// shown.
						ResultAutoPlayCancel();
						DispNetworkErrorDialog();
					}
				}
				else
				{
					// Auto-play stops once medals or stamina run short; OpenMovePrizeDialog then
					// picks the message.
					ResultAutoPlayCancel();

					// スロットを回せるか
					OpenMovePrizeDialog();
				}
			}
			else
			{
				// システムボタンを有効にする
				guiCommon.EnableSystemButton(true);
				// A manual spin returns to betting with the system buttons and lines restored.
				RefreshMainButton();
				guiSlot.EnableAllLine(true);

				CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_BET;
			}
		}
		else
		{
			// A free game goes straight into the next spin; PreCalcResult skips the cost for free
			// games.
			PlaySlot();
		}
	}


	// オートプレイのキャンセル
	void ResultAutoPlayCancel()
	{
		// Restores the betting UI and turns auto-play off; the bet state is set last.
		guiCommon.EnableSystemButton(true);
		guiCommon.ModeAutoButton(false);
		RefreshMainButton();

		CInfo.casinoSlotData.isAutoPlay = false;
		guiSlot.EnableAllLine(true);
		CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_BET;
	}


	// 結果を送るタイミングか
	bool IsSendResultSlotEnd()
	{
		// The comparison with ret binds only to isEnemyDead. The result is true when the play
		// count reaches 40, the send interval has passed, this is the first result since entering
		// the scene, stamina was full before the spin, or the enemy died.
		bool ret = true;
		return RESULT_SEND_PLAY_COUNT <= CInfo.executionCount || IsResultSendTime() || 
			   !isFirstPlay || CInfo.casinoSlotData.isSendStaminaMax || 
			   CInfo.casinoSlotData.isEnemyDead == ret;
	}


	// 結果だけ送れる状態か
	bool IsSendResultBetUpdate()
	{
		// The comparison with ret binds only to IsResultSendTime; all four conditions must hold.
		bool ret = true;
		
		// ベット中で結果を送るタイミングだったら、結果を送る
		return CInfo.casinoSlotData.slotState == BriterenCasinoSlotData.SLOT_STATE.SS_BET &&
			CInfo.IsCasinoToken() && !CNetwork.IsSendCasinoSlotResult() && IsResultSendTime() == ret;
	}
	
				
	// ダミーのスピナーを出しておく
	System.Collections.IEnumerator DummyNetworkCircleCoroutine()
	{
		// Shows the network spinner for 0.2 s without any network call.
		GoePopUpManager.Instance.DrawNetWorkCircle(true);
		yield return new WaitForSeconds(0.2f);
		GoePopUpManager.Instance.DrawNetWorkCircle(false);
	}

	
	// 敵の読み込みと設定を行う
	System.Collections.IEnumerator SetUpEnemyCoroutine()
	{
		// 撃破した敵のモデルを反映させる
		string assetPath = GetEnemyModelAssetPath(CInfo.casinoSlotData.enemyId);

		// AssetBundleを呼び出す
		if (!string.IsNullOrEmpty(assetPath))
		{
			// AssetBundle呼び出す
			BriterenPatchManager.Instance.LoadAssetBundleObject(this.gameObject, assetPath, false);

			// Waits on every pending bundle for this GameObject, including the enemy bundle just
			// requested.
			while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(this.gameObject))
			{
				yield return new WaitForSeconds(0.1f);
			}

			GameObject assetEnemy = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, assetPath) as GameObject;
			// Skipped when the table has no asset path for the enemy; the defeat info is still
			// refreshed below.
			guiDefeat.CreateEnemyModel(assetEnemy);
		}

		UpdateDefeatInfo();
	}


	// 敵のID経由でアセットバンドル名を取得する
	string GetEnemyModelAssetPath(int _enemyId)
	{
		// Looks up the asset_path column of the enemy model table by enemy id.
		GoeTableData data = GoeDataTableManager.Instance.GetTableData("mst_casino_enemy_model");

		return data.GetStringFromId(_enemyId, "asset_path");
	}


	// 結果を計算する
	void PreCalcResult()
	{
		// ベットコスト分を引いて、メダルを足す
		if (!CInfo.casinoSlotData.IsFreeGame())
		{
			// 1ゲーム目は減らす
			CostSubtractionProcess();
		}

		// The bet is recorded for every spin, free games included, and executionCount counts every
		// spin.
		CInfo.casinoSlotData.listBetNumber.Add(CInfo.betMedal);
		CInfo.executionCount++;

		// 保存してある結果保存リストから、数字を出す
		int idx = CInfo.executionCount - 1;		// 現在の回数を−１して、今やってる回を指定する

		// A short result list is only logged; execution still goes on to index the list on the
		// next line.
		if (CInfo.casinoSlotData.listSlotResult.Count <= idx)
		{
			GoeLogManager.Instance.LogError("PreCalcResult List Error " + CInfo.casinoSlotData.listSlotResult.Count + " "  + idx);
		}

		// A result string is three symbol digits, one per reel, optionally followed by a free-game
		// count.
		string result = CInfo.casinoSlotData.listSlotResult[idx];

		// 3.5桁
		CInfo.casinoSlotData.strResult = result.Substring(0, 3);

		// それを停止位置に変換する
		GetStopSymbolIndex(CInfo.casinoSlotData.strResult, ref CInfo.casinoSlotData.reelStopIndex);
		// Cleared each spin and set again only when this result carries a positive free-game
		// count.
		CInfo.casinoSlotData.isFreeGameStart = false;

		// 残りを得て、残り桁数があったら、フリーゲーム
		if (3 < result.Length)
		{
			// The digits after the first three are read as the number of free games.
			int ret = int.Parse(result.Substring(3));
			
			if (0 < ret)
			{
				CInfo.casinoSlotData.freeGameCount = ret;
				CInfo.casinoSlotData.isFreeGameStart = true;
			}
		}

		// メダル計算結果
		int allDamage = 0;
		// Payout and damage are summed over the three result digits, each cast to SLOT_SYMBOL.
		int medal		= 0;
		GoeTableData oddsData = GoeDataTableManager.Instance.GetTableData("mst_casino_slot_odds");

		for (int i = 0; i < 3; i++)
		{
			// Each character is parsed as a single digit, so symbol ids must fit in one digit.
			SLOT_SYMBOL symbol = (SLOT_SYMBOL)int.Parse(CInfo.casinoSlotData.strResult[i].ToString());

			// 未定値とシンボル指定は、計算しない
			if (symbol == SLOT_SYMBOL.SS_NONE || symbol == SLOT_SYMBOL.SS_INTO_SYMBOL)
				continue;

			// 倍率を出す
			int odds = oddsData.GetIntFromId((int)symbol, "odds");

			// 払出をとって、掛け金で足す
			medal += odds * (CInfo.betMedal / LINE_NUM);

			// Damage uses the same per-line bet as the payout, taken from the damage column of the
			// same row.
			int defeadValue = oddsData.GetIntFromId((int)symbol, "damage");

			// かけた枚数に比例して、敵のダメージが決まる
			allDamage += defeadValue * (CInfo.betMedal / LINE_NUM);
		}

		// メダルを足す
		CInfo.casinoSlotData.addMedal = medal;

		// ある程度の枚数掛けたら、全部足して、敵にたいして各スロットで与えるダメージ量から敵を倒せるか計算する
		CInfo.casinoSlotData.enemyTotalDamage += allDamage;

		// フリーゲームなら、今のゲームだけ
		if (CInfo.casinoSlotData.IsFreeGame())
		{
			// During a free-game chain the damage adds up across spins; a paid spin starts the
			// count fresh.
			CInfo.casinoSlotData.enemyAddDamage += allDamage;
		}
		else
		{
			CInfo.casinoSlotData.enemyAddDamage = allDamage;
		}

		// Reset first, so a spin that continues a free-game chain never reports a kill.
		CInfo.casinoSlotData.isEnemyDead = false;

		// 無限ループ抑止機能
		if (!CInfo.casinoSlotData.IsNextFreeGame())
		{
			// The kill check runs only when no further free game follows, so the whole chain's
			// damage is judged once.
			CInfo.casinoSlotData.isEnemyDead = CInfo.casinoSlotData.IsEnemyDead(CInfo.casinoSlotData.enemyAddDamage);
		}
	}

	// 計算用にメダル減算
	void CostSubtractionProcess()
	{
		// The added amount is the negative bet, so the stored total drops by the bet.
		long addMedal  = CInfo.GetAddCasinoMedal(-CInfo.betMedal);
		CInfo.SetCasinoMedal(addMedal);
		// The medal label is updated at once with the reduced total.
		guiCommon.SetMedalLabel(addMedal, true, false);

		// Records whether stamina was full before this spin's cost; this forces a result send and
		// drives the stamina UI wait.
		CInfo.casinoSlotData.isSendStaminaMax = CInfo.IsMaxStamina();
		// Each paid spin costs slotCP stamina.
		CInfo.stamina -= CInfo.slotCP;
	}
	
	// 停止するシンボルの位置を取得する
	void GetStopSymbolIndex(string _strResult, ref int[] _reelStopIndex)
	{
		// A miss code gets random non-winning stops; any other code is looked up in the stop
		// table.
		if (_strResult.Equals(OUT_HIT_STRING))
		{
			// 空振りならランダムで取る
			GetEmptyStopSymbolIndex(ref _reelStopIndex);
		}
		else
		{
			// ヒットありなら、vlook up的な方法から探す
			GetHitStopSymbolIndex(_strResult, ref _reelStopIndex);
		}
	}

	
	// 空振りのシンボルの取得
	void GetEmptyStopSymbolIndex(ref int[] _reelStopIndex)
	{
		// Positions are 1-based; Random.Range with int bounds excludes the maximum, so this gives
		// 1..Count.
		_reelStopIndex[0] = UnityEngine.Random.Range(1, listReelSymbol[0].Count+1);
		
		// 一回目のくじは完全に独立して取れるので、ランダムで数字を取った後、
		int c = UnityEngine.Random.Range(1, listReelSymbol[1].Count+1);
		
		// Tries up to Count positions on the second reel, stepping forward, to skip any window
		// that shows SS_INTO_SYMBOL.
		for(int i=0; i<listReelSymbol[1].Count; i++)
		{
			// 調査の結果、【当たりＢ】が当たっていなければ、于値で取ったところを使う
			if (!CheckHitIntoSymbol(c))
			{
				break;
			}
			else
			{
				// 当たりBが見つかったら、次の位置を取りに行くついでに、
				// リストの最大位置と最小位置は当たりBのシンボルが下限と上限に被ると
				// おかしなことになるので、調整も行っている
				c++;
				
				// Wraps from Count+1 back to position 1.
				if (c > listReelSymbol[1].Count)
				{
					c = 1;
				}
			}
		}
		
		_reelStopIndex[1] = c;
		
		// 当たりBが出たリール以外なら、もう取っちゃっていい
		c = UnityEngine.Random.Range(1, listReelSymbol[2].Count+1);
		
		// Steps the third reel until no line of the 3x3 window forms three of a kind. After Count
		// steps with no match, c has wrapped back to its random start.
		for(int i=0; i<listReelSymbol[2].Count; i++)
		{
			// 縦・斜めのチェックで当たらなかったら
			if (CheckOutHit(_reelStopIndex[0], _reelStopIndex[1], c))
			{
				break;
			}
			else
			{
				c++;
				
				if (c > listReelSymbol[2].Count)
				{
					c = 1;
				}
			}
		}

		_reelStopIndex[2] = c;
	}
	
	
	// 空振りの時の各リールの当たらないシンボルの取得
	bool CheckOutHit(int _c1, int _c2, int _c3)
	{
		// 次のチェック用に上、現在、下のシンボルを取得
		SLOT_SYMBOL L_uSymbol, L_cSymbol, L_lSymbol;
		// The windows are rebuilt from the reel positions under test, not from reelSymbol.
		GetReelSymbolFromIndex(listReelSymbol[0], _c1, out L_uSymbol, out L_cSymbol, out L_lSymbol);

		SLOT_SYMBOL C_uSymbol, C_cSymbol, C_lSymbol;
		GetReelSymbolFromIndex(listReelSymbol[1], _c2, out C_uSymbol, out C_cSymbol, out C_lSymbol);

		SLOT_SYMBOL R_uSymbol, R_cSymbol, R_lSymbol;
		GetReelSymbolFromIndex(listReelSymbol[2], _c3, out R_uSymbol, out R_cSymbol, out R_lSymbol);
		
		// 横調査
		if (CheckLineHit(L_uSymbol, C_uSymbol, R_uSymbol)){
			return false;
		}
		
		// 横調査
		if (CheckLineHit(L_cSymbol, C_cSymbol, R_cSymbol)){
			return false;
		}
		
		// 横調査
		if (CheckLineHit(L_lSymbol, C_lSymbol, R_lSymbol)){
			return false;
		}
			
		// 斜め（上段から下段）
		if (CheckLineHit(L_uSymbol, C_cSymbol, R_lSymbol)){
			return false;
		}
		
		// 斜め（下段から上段）
		if (CheckLineHit(L_lSymbol, C_cSymbol, R_uSymbol)){
			return false;
		}
		
		// True means none of the three rows or the two diagonals shows three equal symbols.
		return true;
	}
	
	
	// シンボルを各リールのための形にして別途保存しておく
	void SetResultToReelSymbol(int[] _reelStopIndex)
	{
		// Fills reelSymbol, which CheckReach and JudgeResult read next.
		GetReelSymbolFromIndex(listReelSymbol[0], _reelStopIndex[0], out reelSymbol[0][0], out reelSymbol[0][1], out reelSymbol[0][2]);
		GetReelSymbolFromIndex(listReelSymbol[1], _reelStopIndex[1], out reelSymbol[1][0], out reelSymbol[1][1], out reelSymbol[1][2]);
		GetReelSymbolFromIndex(listReelSymbol[2], _reelStopIndex[2], out reelSymbol[2][0], out reelSymbol[2][1], out reelSymbol[2][2]);
	}
	
	// 停止位置からのシンボル位置取得
	void GetReelSymbolFromIndex(List<int> _list, int _sIndex, out SLOT_SYMBOL _uSymbol, out SLOT_SYMBOL _cSymbol, out SLOT_SYMBOL _lSymbol)
	{
		// リストは０から始まるので調整
		int cIdx = _sIndex - 1; 
		// sIndex must be 1..Count. With Count 20 and sIndex 1, the indexes are centre 0, upper 19
		// and lower 1; with sIndex 20 they are centre 19, upper 18 and lower 0.
		int uIdx = cIdx - 1;
		int lIdx = cIdx + 1;
		
		// 下限は最大位置にする
		if (uIdx < 0)
		{
			// Wraps the row above position 1 to the end of the strip.
			uIdx += _list.Count;
		}
		
		// 上限のシンボルが決定したシンボルなら、下限のシンボルが上限に被るので、再調整
		if (_list.Count <= lIdx)
		{
			// Wraps the row below the last position to the start.
			lIdx -= _list.Count;
		}
		
		// 各シンボル位置が最大値、最小値の位置なら、折り返し
		_cSymbol = (SLOT_SYMBOL)_list[cIdx];
		_uSymbol = (SLOT_SYMBOL)_list[uIdx];
		_lSymbol = (SLOT_SYMBOL)_list[lIdx];
	}
	
	// 当たり判定
	int JudgeResult()
	{
		// Each bit is set when all three reels show the same symbol on that line.
		int result = 0;

		// 各横、縦、斜めライン（計5本）のヒット判定
		// 横
		if (CheckLineHit(reelSymbol[0][1], reelSymbol[1][1], reelSymbol[2][1])){
			result |= (1 << 0);
		}
		
		// 横
		if (CheckLineHit(reelSymbol[0][0], reelSymbol[1][0], reelSymbol[2][0])){
			result |= (1 << 1);
		}
		
		// 横
		if (CheckLineHit(reelSymbol[0][2], reelSymbol[1][2], reelSymbol[2][2])){
			result |= (1 << 2);
		}
		
		// 当たった後のことを考慮して、中央と下段
		if (CheckLineHit(reelSymbol[0][0], reelSymbol[1][1], reelSymbol[2][2])){
			result |= (1 << 3);
		}
		
		// 当たった後のことを考慮して、中央と上段
		if (CheckLineHit(reelSymbol[0][2], reelSymbol[1][1], reelSymbol[2][0])){
			result |= (1 << 4);
		}
	
		return result;
	}
	
	// リーチ判定
	int CheckReach()
	{
		// A reach bit is set when the first two reels match on a line, before the third reel
		// stops.
		int result = 0;
		
		// 横
		if (CheckReachHit(reelSymbol[0][1], reelSymbol[1][1])){
			result |= (1 << 0);
		}
		
		// 横
		if (CheckReachHit(reelSymbol[0][0], reelSymbol[1][0])){
			result |= (1 << 1);
		}
		
		// 横
		if (CheckReachHit(reelSymbol[0][2], reelSymbol[1][2])){
			result |= (1 << 2);
		}
		
		// 斜め
		if (CheckReachHit(reelSymbol[0][0], reelSymbol[1][1])){
			result |= (1 << 3);
		}
		
		// 斜め
		if (CheckReachHit(reelSymbol[0][2], reelSymbol[1][1])){
			result |= (1 << 4);
		}
		
		return result;
	}
	
	// 縦の判定
	bool CheckReachHit(SLOT_SYMBOL _lr, SLOT_SYMBOL _cr)
	{
		// 到達
		if (_lr == _cr)
			return true;
		
		// Only two symbols are compared; the third reel is ignored.
		return false;
	}

	
	// ラインの判定
	bool CheckLineHit(SLOT_SYMBOL _lr, SLOT_SYMBOL _cr, SLOT_SYMBOL _rr)
	{
		// 当たった場合
		if(_lr == _cr && _lr == _rr)
			return true;
		
		// True only when all three symbols are equal.
		return false;
	}

	// 当たりBの取得
	bool CheckHitIntoSymbol(int _c)
	{
		// 取得
		SLOT_SYMBOL L_uSymbol, L_cSymbol, L_lSymbol;
		// Checks the second reel's window (listReelSymbol[1]) at position _c.
		GetReelSymbolFromIndex(listReelSymbol[1], _c, out L_uSymbol, out L_cSymbol, out L_lSymbol);
		
		// を見つけたら
		if (L_uSymbol == SLOT_SYMBOL.SS_INTO_SYMBOL || L_cSymbol == SLOT_SYMBOL.SS_INTO_SYMBOL || L_lSymbol == SLOT_SYMBOL.SS_INTO_SYMBOL)
		{
			// True when any of the three visible cells shows SS_INTO_SYMBOL.
			return true;
		}
		
		return false;
	}

	
	// ヒットありのシンボルの取得
	void GetHitStopSymbolIndex(string _strResult, ref int[] _reelStopIndex)
	{
		List<int> makePict = null;

		// 辞書の力で検索を速く
		if (dicStopReel.ContainsKey(_strResult))
		{
			makePict = dicStopReel[_strResult];
		}

		// An unknown result code is logged and falls back to a random miss.
		if (makePict == null)
		{
			GoeLogManager.Instance.LogError("Reel Stop Error : " + _strResult);
			GetEmptyStopSymbolIndex(ref _reelStopIndex);
			return;
		}
		
		// 当節回数に比例して、リーチの数が増えるようにして、その中からランダムで結果を出す
		int calcIndex = UnityEngine.Random.Range(0, makePict.Count);
		int searchIndex = makePict[calcIndex];
        
        // Reads that row's r1, r2 and r3 columns as 1-based stop positions.
        GoeTableData reelData = GoeDataTableManager.Instance.GetTableData("mst_casino_slot_reel_stop");
        
        _reelStopIndex[0] = reelData.GetIntFromIndex(searchIndex, "r1");
        _reelStopIndex[1] = reelData.GetIntFromIndex(searchIndex, "r2");
        _reelStopIndex[2] = reelData.GetIntFromIndex(searchIndex, "r3");
	}

	
	// サーバーに情報を取得しに行く
	System.Collections.IEnumerator SendCasinoInfo()
	{
        // Every request first waits for the patch manager's hash list check.
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());
        
		// The request runs in the background and is polled each frame until it finishes.
		CNetwork.SendCasinoInfo();
		
		// 送り終わるまで
		while (CNetwork.IsSendCasinoInfo())
		{
			yield return 0;
		}

		// Refreshes the UI once the info has arrived.
		RefreshUI();
	}


	// スロット開始通信
	System.Collections.IEnumerator SendCasinoSlotPlanning()
	{
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());
        
		// Stored so a server-side enemy change can be detected after the call.
		int oldEnemyId = CInfo.casinoSlotData.enemyId;

		CNetwork.SendCasinoSlotPlanning();
		
		// 送り終わるまで
		while (CNetwork.IsSendCasinoSlotPlanning())
		{
			// Waits a frame at a time until planning finishes.
			yield return 0;
		}

		// アクセス時間を更新
		UpdateServerSendTime();


		// 敵が倒されて、更新されたなら
		if (oldEnemyId != CInfo.casinoSlotData.enemyId)
		{
			// A new enemy id means the old one was defeated on the server, so its model is loaded.
			yield return StartCoroutine("SetUpEnemyCoroutine");
		}

		RefreshUI();
	}
	
	// スロット結果通信
	System.Collections.IEnumerator SendCasinoSlotResult(bool _isEnemyChange)
	{
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());
        
		int oldEnemyId = CInfo.casinoSlotData.enemyId;
		
		// 送る
		CNetwork.SendCasinoSlotResult(false);
		
		// 送り終わるまで
		while (CNetwork.IsSendCasinoSlotResult())
		{
			// Waits a frame at a time until the result send finishes.
			yield return 0;
		}

        // Once results are sent, the local resume save is removed if one exists.
        if (CInfo.CheckData(GoeUserStatusManager.Instance.SelectSlot))
            CInfo.Delete(GoeUserStatusManager.Instance.SelectSlot);

		// 敵が倒されて、更新されたなら
		if (_isEnemyChange && oldEnemyId != CInfo.casinoSlotData.enemyId)
		{
			// Enemy model reloads can be turned off by the caller, as ChangeScene does when
			// leaving.
			yield return StartCoroutine("SetUpEnemyCoroutine");
		}

		RefreshUI();
	}


	// UIをリフレッシュさせにいく
	void RefreshUI()
	{
		// Refreshes the three GUI scripts; the defeat GUI gets the current enemy HP and max HP.
		guiCommon.RefreshUI();
		guiSlot.RefreshUI();
		guiDefeat.RefreshUI(CInfo.casinoSlotData.enemyHp, CInfo.casinoSlotData.enemyMaxHp);
	}


	// メインボタンをリフレッシュさせにいく
	void RefreshMainButton()
	{
		// Only changes the button when its state differs from what IsSlotPlay allows.
		bool isEnableMainButton = guiCommon.GetEnableMainButton();
		bool isSlotPlay = IsSlotPlay();
		
		if (isEnableMainButton && !isSlotPlay)
		{
			guiCommon.EnableMainButton(false);
		}
		else if (!isEnableMainButton && isSlotPlay)
		{
			guiCommon.EnableMainButton(true);
		}
	}


	// メインボタンを押した
	void TapMainButton()
	{
		// AUTOがONになっているなら
		if (CInfo.casinoSlotData.isAutoPlay)
		{
			// While auto-play is on, the main button works as a stop. The button stays enabled
			// only if already in the bet state and a spin is possible; mid-spin it is disabled
			// until ResultCoroutine finishes.
			CInfo.casinoSlotData.isAutoPlay = false;
			guiCommon.ModeAutoButton(false);

			if (CInfo.casinoSlotData.slotState == BriterenCasinoSlotData.SLOT_STATE.SS_BET)
			{
				RefreshMainButton();
			}
			else
			{
				guiCommon.EnableMainButton(false);
			}
			GoeSoundManager2.Instance.PlayAssetSe("P_SE03_032", 1.0f, 1.0f);
		}
		else
		{
			// ベット中以外なら、反応しないように
			if (CInfo.casinoSlotData.slotState != BriterenCasinoSlotData.SLOT_STATE.SS_BET)
			{
				// Starting a spin needs the bet state.
				return;
			}
				
			if (!IsSlotPlay())
			{
				// When a spin is not possible, the prize dialog explains whether stamina or medals
				// are short.
				OpenMovePrizeDialog();
			}
			else
			{
				if (IsClientConnectNetwork())
				{
					// Every manual start turns on auto-play, so spins repeat until stopped or
					// until medals or stamina run out.
					CInfo.casinoSlotData.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_TAP_MAIN_BUTTON;
					CInfo.casinoSlotData.isAutoPlay = true;
					guiCommon.EnableSystemButton(false);
					guiCommon.ModeAutoButton(true);
					guiCommon.EnableMainButton(true);
					GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Slot_Start", 1.0f, 1.0f);
					StartSlot();
				}
				else
				{
					DispNetworkErrorDialog();
				}
			}
		}
	}
	

	// スロットを開始する
	void StartSlot()
	{		
		// Started by name; ResultCoroutine also reaches this method through Invoke by name.
		StartCoroutine("StartSlotCoroutine");
	}
	

	// 掛けるメダルがない時や、Cpが足りない状態でメダルが足りないときは、スロットを回せないので、獲得場所移動ダイアログを出しに行く
	void OpenMovePrizeDialog()
	{
		// Stamina is checked before medals. For example, slotCP 5 with stamina 3 gives option 0
		// even when medals are short, and if neither is short no dialog opens.
		int option = 0;
		long haveCasinoMedal = GoeUserStatusManager.Instance.GetCasinoMedal();

		if (CInfo.slotCP > CInfo.stamina)
		{
			option = 0;
		}
		else if (CInfo.betMedal > haveCasinoMedal)
		{
			option = 1;
		}
		else
		{
			return;
		}

		guiSlot.OpenMovePrizeDialog(option);
	}


	// ネットワーク接続エラーダイアログ
	void ErrorConnectNetworkDialog(NorvaLix.CallBackType Type)
	{
		// Callback from the network error dialog; it only removes the dialog.
		GoePopUpManager.Instance.RemoveDialog();
	}


	// ヘルプボタンを押した
	void TapHelpButton()
	{
		// Acts only mid-spin with auto-play on, stopping auto-play after the current spin.
		if (CInfo.casinoSlotData.slotState == BriterenCasinoSlotData.SLOT_STATE.SS_BET)
			return;

		if (!CInfo.casinoSlotData.isAutoPlay)
			return;

		// 今回は連続回転をOFFにする
		CInfo.casinoSlotData.isAutoPlay = false;

		// ボタン二反映
		guiCommon.ModeAutoButton(false);
		guiCommon.EnableMainButton(false);
	}

	
	// オッズボタン
	void TapOddsButton()
	{
		// Ignored while the dialog is animating or outside the bet state.
		if (dialogOdds.IsOpenClose() || CInfo.casinoSlotData.slotState != BriterenCasinoSlotData.SLOT_STATE.SS_BET)
			return;

		// The object is activated before its open animation starts.
		EnableDialogOdds(true);
		StartCoroutine(dialogOdds.Open());

		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button1", 1.0f, 1.0f);
	}

	// オッズウィンドウを閉じるボタン
	void TapOddsDialogCloseButton()
	{
		// Ignored while an open or close animation is running.
		if (dialogOdds.IsOpenClose())
			return;

		StartCoroutine("CloseOddsDialogCoroutine");

		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button2", 1.0f, 1.0f);
	}


	// オッズウィンドウを閉じる
	System.Collections.IEnumerator CloseOddsDialogCoroutine()
	{
		// The object is deactivated only after the close animation has finished.
		yield return StartCoroutine(dialogOdds.Close());

		EnableDialogOdds(false);
	}


	// レートボタン
	void TapRateButton()
	{
		// Ignored while the window is animating or outside the bet state.
		if (windowRate.IsOpenClose() || CInfo.casinoSlotData.slotState != BriterenCasinoSlotData.SLOT_STATE.SS_BET)
			return;

		EnableWindowRate(true);
		StartCoroutine(windowRate.Open());

		// 倍率表の書き込み
		for (int i = 0; i < arrayBetRate.Length; i++)
		{
			// Each rate button label is written from arrayBetRate in order.
			windowRate.SetLabelRateNum(i, arrayBetRate[i]);
		}

		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button1", 1.0f, 1.0f);
	}

	// レート変更ボタン（１倍）
	void TapRateMedalButton1()
	{
		// The four wrappers map buttons to rate indexes 0-3 for TapRateMedalButton.
		TapRateMedalButton(0);
	}

	// レート変更ボタン（１０倍）
	void TapRateMedalButton2()
	{
		TapRateMedalButton(1);
	}

	// レート変更ボタン（１００倍）
	void TapRateMedalButton3()
	{
		TapRateMedalButton(2);
	}

	// レート変更ボタン（１０００倍）
	void TapRateMedalButton4()
	{
		TapRateMedalButton(3);
	}

	// レート変更ボタン
	void TapRateMedalButton(int _rateIndex)
	{
		// Ignored while the window is animating.
		if (windowRate.IsOpenClose())
			return;

		// The label and sprite update at once; the bet is reset once the window has closed.
		CInfo.rateIndex = _rateIndex;

		// レートの変更
		int rate = GetRate(CInfo.rateIndex);
		guiCommon.SetRateLabel(rate);
		guiCommon.SetRateSprite(CInfo.rateIndex);

		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button1", 1.0f, 1.0f);

		StartCoroutine("CloseRateWindowCoroutine");
	}


	// レートウィンドウを閉じるボタン
	void TapCloseRateWindowButton()
	{
		// Closing without a choice still runs the close coroutine, which resets the bet to one
		// step of the current rate.
		if (windowRate.IsOpenClose())
			return;

		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button2", 1.0f, 1.0f);

		StartCoroutine("CloseRateWindowCoroutine");
	}


	// レートウィンドウを閉じる
	System.Collections.IEnumerator CloseRateWindowCoroutine()
	{
		yield return StartCoroutine(windowRate.Close());

		EnableWindowRate(false);

		// 現在のレートの倍率からベット額を再設定する
		int rate = GetRate(CInfo.rateIndex);
		// Sets the bet to a single step of the rate; for example, rate 10 gives a bet of 10, or
		// opens the medal dialog if fewer medals are held.
		SetBet(rate);
	}
	
	
	// プラスボタン
	void TapPlusButtonAction()
	{
		// 計算して足す
		int rate = GetRate(CInfo.rateIndex);
		// Adds one step, so a bet of 20 at rate 10 becomes 30.
		int add = CInfo.betMedal + rate * LINE_NUM;

		// When medals are short, the plus button press is cancelled.
		if (!SetBet(add))
			guiCommon.CancelPlusButtonPress();

		// Reaching maxBet plays a different sound and a tween.
		if (CInfo.maxBet <= CInfo.betMedal)
		{
			GoeSoundManager2.Instance.PlayAssetSe("P_SE03_032", 1.0f, 1.0f);

			guiCommon.PlayPlusButtonTween();
		}
		else
		{
			GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button1", 1.0f, 1.0f);
		}
	}


	// ベット額を設定する
	bool SetBet(int _betMedal)
	{
		// Fails without changing the bet if it exceeds the medals held, and opens the medal-short
		// dialog.
		long haveMedal = GoeUserStatusManager.Instance.GetCasinoMedal();

		// ベットできない
		if (haveMedal < _betMedal)
		{
			guiSlot.OpenMovePrizeDialog(1);
			return false;
		}

		CInfo.betMedal = _betMedal;

		// 1000以上はかけれない
		if (CInfo.maxBet <= CInfo.betMedal)
		{
			// Clamps the bet to maxBet.
			CInfo.betMedal = CInfo.maxBet;
		}

		// ベットを更新
		guiCommon.SetBetLabel(CInfo.betMedal);
		
		// ベットがここに引っかかったら、ライン表示する
		if (CInfo.betMedal >= LINE_NUM)
		{
			// Lines are shown once the bet reaches LINE_NUM; hiding them is left to the minus
			// button.
			guiSlot.EnableAllLine(true);
		}

		// The main button is re-checked after the new bet.
		RefreshMainButton();

		return true;
	}

	// マイナスボタン
	void TapMinusButtonAction()
	{
		// 計算して引く
		int rate = GetRate(CInfo.rateIndex);
		// Subtracts one step and floors at zero; for example, a bet of 5 at rate 10 becomes 0.
		CInfo.betMedal -= rate * LINE_NUM;

		if (CInfo.betMedal <= 0)
			CInfo.betMedal = 0;

		// ベットを更新
		guiCommon.SetBetLabel(CInfo.betMedal);

		// ベットがここに引っかからなかったら、ライン表示を消す
		if (CInfo.betMedal < LINE_NUM)
		{
			// Lines are hidden below LINE_NUM.
			guiSlot.EnableAllLine(false);
		}

		// 0以下なら音変更
		if (CInfo.betMedal <= 0)
		{
			// Hitting zero plays the limit sound used elsewhere.
			GoeSoundManager2.Instance.PlayAssetSe("P_SE03_032", 1.0f, 1.0f);
		}
		else
		{
			GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button2", 1.0f, 1.0f);
		}

		RefreshMainButton();
	}

	/// <summary>
	/// Shows or hides the odds dialog object.
	/// </summary>
	void EnableDialogOdds(bool _flag)
	{
		dialogOdds.gameObject.SetActive(_flag);
	}

	/// <summary>
	/// Shows or hides the rate window object.
	/// </summary>
	void EnableWindowRate(bool _flag)
	{
		windowRate.gameObject.SetActive(_flag);
	}

	/// <summary>
	/// Blocks back input for 0.7 s and marks a scene move, which blocks further back input until
	/// the stage list answers.
	/// </summary>
	public void TapBackButton()
	{
		isBackButtonWaitTime = Time.time + 0.7f; // 連打されないように0.7秒待つ

		SceneMove = true;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button2", 1.0f, 1.0f);
			
		// The stage list calls TapCasinoStageList by name on this GameObject with the chosen id.
		EnableCasinoStageListSrc(true);
			
		CasinoStageListScript.SetUpStageList(NorvaLix.CasinoGameType.Slot, this.gameObject, "TapCasinoStageList");
	}

	void TapCasinoStageList(int sID)
	{
		// -1 means the list was dismissed, so scene moves are allowed again.
		if (sID == -1)
		{
			SceneMove = false;
		}
		else if (sID == 99999)
		{	// ステージ選択
			// Buttons are disabled before the scene change starts.
			EndMoveProcess();

			StartCoroutine(ChangeScene(sID));
		}
		else
		{
			EndMoveProcess();

			// Any id other than 99999 is also stored as the selected stage id.
			GoeDynamicStatusManager.Instance.SelectStageID = sID;
			StartCoroutine(ChangeScene(sID));
		}

		// The list is disabled again for every choice.
		EnableCasinoStageListSrc(false);
	}

	/// <summary>
	/// Disables the system and main buttons.
	/// </summary>
	void EndMoveProcess()
	{
		guiCommon.EnableSystemButton(false);
		guiCommon.EnableMainButton(false);
	}

	#region TapMovePrizeDialog

	// 戦いに戻るボタンが押された
	void TapMovePrizeDialogOK()
	{
		// 次の更新で移動する時間まで
		isBackButtonWaitTime = Time.time + 0.7f; // 連打されないように0.7秒待つ

		// 獲得場所への移動へ
		StartCoroutine("MoveCasinoPurchaseCoroutine");

		// The purchase move starts before the dialog closes; the coroutine sends any results
		// first.
		guiSlot.CloseMovePrizeDialog();

		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button1", 1.0f, 1.0f);
	}

	// 町へ戻るボタンが押された
	void TapMovePrizeDialogCancel()
	{
		// 出ていなかったらだめ
		if (!guiSlot.IsOpenMovePrizeDialog)
			return;

		// Only closes the dialog.
		guiSlot.CloseMovePrizeDialog();

		GoeSoundManager2.Instance.PlayAssetSe("P_SE_Casino_Common_Button2", 1.0f, 1.0f);
	}

	#endregion

    // クライアント側でネットワークの状態を確認
    bool IsClientConnectNetwork()
    {
        // Checks only the device's reachability setting; no server is contacted.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        else
        {
            return true;
        }
    }



	// 切断エラーダイアログの作成
	void DispNetworkErrorDialog()
	{
		// The dialog's callback is ErrorConnectNetworkDialog, which removes the dialog.
		CallBack.CallBack ErrCallBack = new CallBack.CallBack(ErrorConnectNetworkDialog);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, ErrCallBack, 20000059, null);
	}
    
	// コインを直接買える画面
	void TapCasinoPurchaseButton()
	{
		// Started by name.
		StartCoroutine("MoveCasinoPurchaseCoroutine");
	}

	System.Collections.IEnumerator MoveCasinoPurchaseCoroutine()
	{
		// Pending results are sent before the purchase screen opens; without a token, only a stale
		// local save is removed.
		if (CInfo.IsCasinoToken())
		{
			yield return StartCoroutine(SendCasinoSlotResult(true));
		}
		else if (CInfo.CheckData(GoeUserStatusManager.Instance.SelectSlot))
		{
			CInfo.Delete(GoeUserStatusManager.Instance.SelectSlot);
		}

		// Parented under this scene at Z -3700 with unit scale.
		CasinoPurchase = Instantiate(CasinoPurchasePrefab);
		if (CasinoPurchase != null)
		{
			CasinoPurchase.transform.parent = transform;
			CasinoPurchase.transform.localPosition = new Vector3(0.0f, 0.0f, -3700.0f);
			CasinoPurchase.transform.localScale = Vector3.one;

			GoeCasinoPurchase scr = CasinoPurchase.GetComponent<GoeCasinoPurchase>();
			// The purchase screen calls the close and update methods by name on this GameObject.
			if (scr != null)
				scr.SetCasinoPurchase(NorvaLix.CasinoGameType.Slot, this.gameObject, "CloseCasinoPurchase", "UpdateCasinoPurchase");
		}
	}

	// コイン購入画面閉じる
	void CloseCasinoPurchase()
	{
		// Clearing this re-enables back input and pause saving, and the state is saved at once.
		CasinoPurchase = null;

		CInfo.Save(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());
		CInfo.SaveMini(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());
	}

	// コイン購入画面でベットリセットしたときによばれる
	void UpdateCasinoPurchase()
	{
		// Called after a bet reset on the purchase screen so labels and the main button reflect
		// it.
		RefreshUI();
		RefreshMainButton();
	}

	/// <summary>
	/// Turns the stage list script on or off without destroying it.
	/// </summary>
	void EnableCasinoStageListSrc(bool _flag)
	{
		CasinoStageListScript.enabled = _flag;
	}
}
