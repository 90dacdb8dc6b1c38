/*
 * Runs side tasks of the stage-select screen through the manager held in sManager. Purchased
 * campaign product IDs are checked with the server one ID per round trip. When that queue drains,
 * the screen resumes or aborts a saved battle, or loads the world map. Paired methods hide UI,
 * colliders and characters for a scene move and bring them back afterwards. Local notifications
 * are rebuilt per group: stored IDs are cancelled, new ones are scheduled from server time, and
 * their IDs are saved by group in GoeUserStatusManager for the next rebuild.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoeStageSelectMiscellaneous : MonoBehaviour
{
    /// <summary>
    /// Stage-select manager whose UI parts and network, model and controller helpers every method
    /// here uses. It is dereferenced without null checks, so it must be assigned before any method
    /// runs.
    /// </summary>
    public GoeStageSelectManager sManager;

    /// <summary>
    /// Product IDs still waiting for a server check, in send order. Index 0 is the request in
    /// flight, and FinCheckTicketBonusCampaign removes it when that check ends.
    /// </summary>
    private ArrayList isBuyCampaignProductIDCount = new ArrayList();

    /// <summary>
    /// GetFreeWordNotificationYMD writes these date and time parts from the server time.
    /// getNotificationTime reads year, month and day, so they must be refreshed first. A failed
    /// parse sets all five to 0, because the out parameters are zeroed before the length check.
    /// </summary>
    private int nowYear = 2014;

    private int nowMonth = 2;

    private int nowDay = 10;

    private int nowHour = 12;

    private int nowMinute = 30;

    /// <summary>
    /// Subscribes the GCM registration handlers on Android only. OnDisable removes the same two
    /// delegates, so repeated enable/disable cycles do not stack handlers.
    /// </summary>
    public void OnEnable()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            GoogleCloudMessagingManager.registrationSucceededEvent += gcmRegistrationSucceededEvent;
            GoogleCloudMessagingManager.registrationFailedEvent += gcmRegistrationFailedEvent;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

     public void OnDisable()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            GoogleCloudMessagingManager.registrationSucceededEvent -= gcmRegistrationSucceededEvent;
            GoogleCloudMessagingManager.registrationFailedEvent -= gcmRegistrationFailedEvent;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    /// <summary>
    /// Rebuilds the queue from the stored purchased-campaign IDs, keeping only those for which
    /// GetAccountingCommunication returns false, then sends the first one. If none are left, no
    /// request is sent. Example: stored [A, B, C] where B returns true gives queue [A, C], and A is
    /// sent.
    /// </summary>
    public void StartPostCheckTicketBonusCampaign()
    {
        // チェックがまだの商品一覧を作る
        isBuyCampaignProductIDCount.Clear();
        ArrayList tempList = GoeUserStatusManager.Instance.GetisBuyCampaignProductID();
        for (int i = 0; i < tempList.Count; i++)
        {
            // Each stored entry is cast to string, so the list must hold strings; any other
            // element type throws InvalidCastException here.
            string serchID = (string)tempList[i];
            if (!GoeUserStatusManager.Instance.GetAccountingCommunication(serchID))
            {
                isBuyCampaignProductIDCount.Add(serchID);
            }
        }
        StartPostTicketBonusCampaignAPI();
    }

    /// <summary>
    /// Sends only the head of the queue. The next ID is sent from FinCheckTicketBonusCampaign, so
    /// checks run one at a time in list order.
    /// </summary>
    private void StartPostTicketBonusCampaignAPI()
    {
        if (isBuyCampaignProductIDCount.Count > 0)
        {
            // TicketCampaignID is always taken from element 0 of the stock campaign ID list,
            // whatever product is at the queue head. That list must be non-empty and hold boxed
            // ints for the index and cast to succeed.
            GoeDynamicStatusManager.Instance.TicketCampaignID = (int)GoeUserStatusManager.Instance.GetStockBuyCampaignID()[0];
            sManager.sNetwork.StartCheckTicketBonusCampaign((string)isBuyCampaignProductIDCount[0]);
        }
    }

    /// <summary>
    /// Completes the head request: its ID is removed from the persistent list and from the local
    /// queue, then the next ID is sent. When the queue is empty, exactly one follow-up is chosen.
    /// Calling this with an empty queue throws ArgumentOutOfRangeException at index 0.
    /// </summary>
    public void FinCheckTicketBonusCampaign()
    {
        GoeUserStatusManager.Instance.RemoveisBuyCampaignProductID((string)isBuyCampaignProductIDCount[0]);
        isBuyCampaignProductIDCount.RemoveAt(0);
        if (isBuyCampaignProductIDCount.Count > 0)
        {
            StartPostTicketBonusCampaignAPI();
        }
        else
        {
            // ゲームを再開
            if (GoeDynamicStatusManager.Instance.isBattleResume)
            {
                // Resume is tested before abort, so if both flags are set the battle is resumed
                // and StartBattleAbort does not run.
                StartCoroutine(StartBattleResume());
            }
            else if (GoeDynamicStatusManager.Instance.isBattleAbort)
            {
                StartCoroutine(StartBattleAbort());
            }
            else
            {
                // With neither flag set, the normal path loads the world map.
                sManager.sNetwork.StartWorldMapAPI();
            }
        }
    }

	// ゲームの再開
	public IEnumerator StartBattleResume()
	{
        // バックアップのバトル処理
		yield return StartCoroutine(NorvaLixManager.Instance.SendBattleRecovery());

		// Any recovery state other than Success discards the resume data and clears both flags,
		// then falls back to the world map. Because the flags are cleared, a later pass through
		// FinCheckTicketBonusCampaign will not try again.
		if (GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success) {
			NorvaLixResume.Instance.Init();
			GoeDynamicStatusManager.Instance.isBattleResume = false;
			GoeDynamicStatusManager.Instance.isBattleAbort = false;
			sManager.sNetwork.StartWorldMapAPI();
		}
		else
		{
			// Success path: achievement checks are prepared, then the scene to reopen is read from
			// the saved resume data.
			GoeQuestAchievementManagerParamater.Instance.SetCheckAchievementList();
		
			GoeSceneManager.SCENE scene = NorvaLixResume.Instance.GetReopenScene();
			// GotoBattle is set before ChangeScene, so it is already true when the scene change
			// starts.
			GoeDynamicStatusManager.Instance.GotoBattle = true;

            // Players and the princess are loaded only when the reopened scene is the battle
            // itself; other scenes skip the load.
            if (scene == GoeSceneManager.SCENE.BATTLE)
                NorvaLixManager.Instance.LoadAllPlayerAndPrincess(true);

			sManager.PartyVerification.RecycleItemIcon();
			GoeSceneManager.Instance.ChangeScene(scene);
		}
	}

    // ゲームの再開キャンセル
    public IEnumerator StartBattleAbort() {
        // Waits until the abort data has been sent, then deletes the selected slot's resume save
        // without checking the send result, and loads the world map.
        yield return StartCoroutine(NorvaLixManager.Instance.SendBattleAbort2(NorvaLixResume.Instance.GetBattleAbortData()));
		NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);
		sManager.sNetwork.StartWorldMapAPI();
	}
    /// <summary>
    /// Refreshes world-map marks. The event button campaign icon is always hidden. The help icon
    /// follows DrawCaptureInformationMark, with the unread-help fallback in
    /// UpadteHelpButtonCampaignIcon. The treasure ship button shows how many ships are waiting.
    /// </summary>
    public void CheckEventStageMark()
    {
        sManager.EventButtonCampaignIcon.enabled = false;

        if (GoeDynamicStatusManager.Instance.DrawCaptureInformationMark)
        {
            UpadteHelpButtonCampaignIcon(true);
        }
        else
        {
            UpadteHelpButtonCampaignIcon(false);
        }

        // 宝箱船がアイテム待ち、ステージ未クリア状態であるならフラグをオンにする
        int denyTreasureShipNum = 0;
        int clearTreasureShipNum = 0;
        // TreasureShipList is enumerated as DictionaryEntry, so it is a non-generic dictionary
        // with keys cast to int. A null or empty list leaves both counts at 0.
        if (sManager.TreasureShipList != null && sManager.TreasureShipList.Count > 0)
        {
            foreach (DictionaryEntry item in sManager.TreasureShipList)
            {
                if (item.Key == null)
                {
                    continue;
                }
                // Each ship is counted at most once. It counts as cleared when IsTreasureShip with
                // true succeeds; only if that fails is it tested with false and counted as denied.
                // Example: three ships answering (true), (false, true), (false, false) give clear
                // 1 and deny 1.
                if (sManager.IsTreasureShip((int)item.Key, true, 0))
                {
                    clearTreasureShipNum++;
                }
                else if (sManager.IsTreasureShip((int)item.Key, false, 0))
                {
                    denyTreasureShipNum++;
                }
            }
        }

        // Icon, collider and label appear together only when at least one ship is denied; the
        // label shows the count, so 2 ships give "2".
        if (denyTreasureShipNum > 0)
        {
            sManager.TreasureShipIcon.enabled = true;
            sManager.TreasureShipCollider.enabled = true;
            sManager.TreasureShipLabel.enabled = true;
            sManager.TreasureShipLabel.text = denyTreasureShipNum.ToString();
        }
        else
        {
            sManager.TreasureShipIcon.enabled = false;
            sManager.TreasureShipCollider.enabled = false;
            sManager.TreasureShipLabel.enabled = false;
        }

        // The clear count is passed on every call, including 0.
        sManager.InitializeEventTreasureShipButton(clearTreasureShipNum);
    }

    // シーンの移動中に触れていないといけないものを
    // 全てここにDisableするような処理を組む。
    public void StartSceneMoveFunc()
    {
		// コライダーとドラッグを
		// 全て無効にする
		for (int i = 0; i < sManager.AllCollider.Length; i++)
		{
			// Every collider in AllCollider is turned off so nothing can be touched during the
			// move; ReStartUIFunc turns the same array back on.
			sManager.AllCollider[i].enabled = false;
		}
        // Stage dragging stops together with the colliders; ReStartUIFunc passes true to restore
        // it.
        sManager.UpdateDragStageState(false);

		// 全部のアイコンを同期変更
		for (int i = 0; i < sManager.StageIconBaseScript.StageIcon.Length; i++)
		{ 
			// Each stage icon switches its collider state through its own method; ReStartUIFunc
			// repeats this loop with true.
			sManager.StageIconBaseScript.StageIcon[i].UpdateColliderState(false);
		}

        // 宝箱チャレンジリセット
        sManager.TreasureChallengeSystemContoller.InitTreasureChallengeButtonRotation();
        // 報酬発生中の強制中断処理
        sManager.AchievementWithStageList.detailWindow.AllCashClear();
	}
    /// <summary>
    /// Hides the stage-select view after a scene move: anchors, child panels, base panel,
    /// background, area icons, characters, cameras and ship movement. ReStartUIFunc switches most
    /// of these back on when the screen returns.
    /// </summary>
    public void EndSceneMoveFunc()
    {
		sManager.UpdateAnchorPos(false);
		sManager.SetChildPanelState(false);
		sManager.StageIconBaseScript.UpdateBasePanel(false);
        GoeSceneManager.Instance.StageSelectBG.enabled = false;
        
		// ここでエリアを一度クリアにしないと、
		// 眠ったエリア込みの描画になってしまう
		for (int i = 0; i < sManager.StageIconBaseScript.AreaIconController.Length; i++)
		{
			// Each area controller is stopped and its state object hidden; ReStartUIFunc sets
			// StartController back to true.
			sManager.StageIconBaseScript.AreaIconController[i].StartController = false;
			sManager.StageIconBaseScript.AreaIconController[i].SetStateObject(false);
		}
        for (int i = 0; i < sManager.StageIconBaseScript.EventAreaIconController.Count; i++)
        {
            // EventAreaIconController is a non-generic list, so each element is cast; an element
            // of another type would throw.
            GoeAreaIconController scr = (GoeAreaIconController)sManager.StageIconBaseScript.EventAreaIconController[i];
            scr.StartController = false;
            scr.SetStateObject(false);
        }
		// Princess and Player are switched off without a null check, so both must exist. Pet and
		// SearchPet are optional and checked first.
		sManager.Princess.gameObject.SetActive(false);
		sManager.Player.gameObject.SetActive(false);
		if (sManager.Pet != null)
		{
            sManager.Pet.gameObject.SetActive(false);
        }
        if (sManager.SearchPet != null)
        {
            sManager.SearchPet.gameObject.SetActive(false);
            // The search supporter controller is stopped only when a search pet exists.
            sManager.SearchSupporterController.StopSearchSupporterController();
        }

        // 居場所リセット
		sManager.MenuPanelController.CharaIcon.gameObject.SetActive(false);
		sManager.HelpCamera.gameObject.SetActive(false);
		sManager.ViewCamera.gameObject.SetActive(false);

		sManager.TreasureShipController.stopMoveShip();
        
        // 全力ゲージ演出が表示されていればそれも同一時間で消す
		if (sManager.ResultEffectDraw)
		{
			// PlayerEndSkill runs only while ResultEffectDraw is true; otherwise nothing is ended
			// here.
			sManager.sBattle.PlayerEndSkill();
		}
    }
    /// <summary>
    /// Coroutine that reverses StartSceneMoveFunc and EndSceneMoveFunc; it must be started with
    /// StartCoroutine. The character icon and event stage icons are updated only after both avatar
    /// coroutines finish.
    /// </summary>
    public IEnumerator ReStartUIFunc()
    {
        // コライダーとドラッグを
        // 全て有効にする
        for (int i = 0; i < sManager.AllCollider.Length; i++)
        {
            // Re-enables the same AllCollider array that StartSceneMoveFunc disabled.
            sManager.AllCollider[i].enabled = true;
        }
        sManager.UpdateDragStageState(true);
        for (int i = 0; i < sManager.StageIconBaseScript.StageIcon.Length; i++)
        {
            sManager.StageIconBaseScript.StageIcon[i].UpdateColliderState(true);
        }

        // シーン移動でマスク閉じたらStaticEffectのAttachParticleが消える対応
        GoeMaskManager.Instance.CloseMask(GoeMaskManager.MaskType.StageSelectMask, 0.0f);

        // UIを戻したついでにステージに戻りたいので
        // アンカーの反転をいれる
        sManager.UpdateAnchorPos(true);
        // Panels, base panel and background are switched on with the same calls EndSceneMoveFunc
        // used, now with true.
        sManager.SetChildPanelState(true);
        sManager.StageIconBaseScript.UpdateBasePanel(true);
        GoeSceneManager.Instance.StageSelectBG.enabled = true;
        for (int i = 0; i < sManager.StageIconBaseScript.AreaIconController.Length; i++)
        {
            // Only StartController is set back to true for each area controller here.
            sManager.StageIconBaseScript.AreaIconController[i].StartController = true;
        }
        for (int i = 0; i < sManager.StageIconBaseScript.EventAreaIconController.Count; i++)
        {
            GoeAreaIconController scr = (GoeAreaIconController)sManager.StageIconBaseScript.EventAreaIconController[i];
            scr.StartController = true;
        }

        // 居場所更新
        yield return StartCoroutine(sManager.sModel.CreatePetAvatar());
        // Starts only after the pet avatar coroutine has finished; the model is built and placed
        // at the start stage only after both avatars exist.
        yield return StartCoroutine(sManager.sModel.CreateSearchPetAvatar());
        sManager.sModel.CreateModel(false);
        sManager.sModel.SetStartStagePotition();

        // EndSceneMoveFuncでアイコン消しているのでここで再出現
        sManager.MenuPanelController.CharaIcon.gameObject.SetActive(true);

        // 新ドロップアイテム取得率演出の終了、クリア、挑戦中アイコン初期化
        sManager.EventStageList.UpdateEventStageIconGetDropItemPercent();
        // These event stage icon updates run last, after the models and character icon are back.
        sManager.EventStageList.UpdateNewAndClearIcon();
        sManager.EventStageList.UpdateTargetItemIcon();
    }

    // WebViewの出力
    public void DrawWebView(string url)
    {
        // Callback関数の引渡し処理
        CallBack.WebViewCallBack del = CloseWebView;
        // Each call creates a new viewer from the prefab and parents it under this object.
        GameObject temp = GameObject.Instantiate(sManager.WebViewerPrefab);
        if (temp != null)
        {
            temp.transform.parent = transform;
            // The viewer component is kept on the manager so CloseWebView can clear it. If the
            // prefab has no WebViewer, no URL is set and the view is not started.
            sManager.WebViewerScr = temp.GetComponent<WebViewer>();
            if (sManager.WebViewerScr != null)
            {
                sManager.WebViewerScr.Url = url;
                // CloseWebView is passed as the callback, so the follow-up steps run when the
                // viewer invokes it.
                sManager.WebViewerScr.StartWebView(del);
            }
        }
    }

    /// <summary>
    /// WebView終了
    /// </summary>
    private void CloseWebView()
    {
        // 格納していた変数クリア
        if (sManager.WebViewerScr != null)
        {
            // Only the stored reference is dropped; the viewer object itself is not destroyed
            // here.
            sManager.WebViewerScr = null;
        }

		// What follows the close depends on the stage phase; any phase other than these two does
		// nothing more.
		if (sManager.StagePhase == NorvaLix.STAGE_PHASE.LATEST_INFO_DISPLAY)			// 最新情報表示からの遷移
		{
	        sManager.sController.CloseLatestInformationDisplay();
		}
		else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.AD_DISPLAY)				// 広告表示からの遷移
		{
			sManager.sController.CheckNextStageEffect();
		}
    }

    // キャンペーン中だったらボタンのマーク表示
    public void UpadteHelpButtonCampaignIcon(bool _state)
    {
        // Passing true always shows the mark. Passing false still shows it while any character
        // help preview is unviewed. Example: false with one unviewed character still enables the
        // icon.
        if (!_state)
        {
            if (!GoeUserStatusManager.Instance.AllViewedCharacterHelpPreView())
            {
                _state = true;       // 未読キャラクターがあればMarkを表示する
            }
        }
        sManager.HelpButtonCampaignIcon.enabled = _state;
    }

    // RSSボタンがついている場合はボタンの
    // ポジションを一段上げたりする。
    public void CheckHelpButtonPos()
    {
        // Default help button position. RSS on raises y to 105, and the OPEN_HELP phase moves z to
        // -1700. Example: RSS on during OPEN_HELP gives (65, 105, -1700).
        Vector3 setPos = new Vector3(65.0f, 65.0f, -300.0f);

        // RSSボタンオンだったら
        if (GoeOptionSettings.Instance.GetOptionRSS())
        {
            // 一段上にする
            setPos.y = 105.0f;
        }

        // 開始時のヘルプの時だけZ値を手前にズラす。
        // 手前にしないと衣装説明のパースボタンが覆われる為
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_HELP)
        {
            setPos.z = -1700.0f;
        }
        // The position is written on every call from fresh defaults, so turning RSS off puts the
        // button back at y 65.
        sManager.HelpButton.transform.localPosition = setPos;
    }

    // GetStartGameDataが終了された後に実行
    public void EndGetStartGameDataFunc() {
        // Unity's boolean test on the instance skips the receipt request when the purchase manager
        // is null or destroyed.
        if (GoePurchaseManager.Instance) {
            GoePurchaseManager.Instance.ReceiptRequest();
        }

        if (UnityEngine.Application.platform == RuntimePlatform.Android) {
            // 初回の登録処理を一度だけ行う
            if (GoeUserStatusManager.Instance.GetFinishGcmInit() == false) {
                // checkForNotifications runs only while the stored GCM init flag is false. The
                // flag is saved right after, so later calls skip it.
                GoogleCloudMessaging.checkForNotifications();
                GoeUserStatusManager.Instance.SetFinishGcmInit(true);
            }
            // Registration is requested on every Android call; the result arrives through the
            // events subscribed in OnEnable.
            GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");
        }
        else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
        }
    }

    /// <summary>
    /// Posts the token from remote registration through the same PostDeviceToken call that the GCM
    /// success handler uses; nothing in this class subscribes it.
    /// </summary>
    public void remoteRegistrationSucceededEvent(string deviceToken)
    {
        sManager.sNetwork.PostDeviceToken(deviceToken);
    }

    public void remoteRegistrationFailedEvent(string error)
    {
        // A failure is only logged; no retry is made.
        GoeLogManager.Instance.Log("remoteRegistrationFailedEvent: " + error);
    }

    private void gcmRegistrationSucceededEvent(string registrationId)
    {
        // The GCM registration ID is posted as the device token.
        sManager.sNetwork.PostDeviceToken(registrationId);
    }

    private void gcmRegistrationFailedEvent(string error)
    {
        GoeLogManager.Instance.Log("gcmRegistrationFailedEvent: " + error);
    }

    // 週代わり姫プレゼントログイン日数
    public void CheckLoginBonusLocalNotification()
    {
        // とりあえず、直近に起動した日付を現在の日にちとして扱う
        string nowTimeString = GoeDynamicStatusManager.Instance.NowServerTime.ToString();
        // The server time must print as exactly 12 characters for the parser. Otherwise the method
        // returns before cancelling or scheduling anything, with the date fields set to 0.
        if (!GetFreeWordNotificationYMD(nowTimeString, out nowYear, out nowMonth, out nowDay, out nowHour, out nowMinute))
            return;

        //今日何日目からチェックするか
        int weekPresentCount = nowDay;

        //現在チェックしているリストが次週のリストになっているかどうかのフラグ
        bool isNextList = false;

        // 今リストにいる週は何日か
        if (GoeDynamicStatusManager.Instance.LoginBonusList.Count <= weekPresentCount)
        {
            // The day of the month is used as the index into the weekly list; once it reaches the
            // list length, reading starts at index 0 of the next list. Example: a list of 7 with
            // day 10 starts at next[0], while day 3 starts at current[3].
            weekPresentCount = 0;
            isNextList = true;
        }

        //前回発行のノーティフィケーションをキャンセル
        DeleateNotification(0);
        // Groups 0 to 3 cover every notificationType value assigned below, so all previous login
        // bonus notifications are cancelled before new ones are scheduled.
        DeleateNotification(1);
        DeleateNotification(2);
        DeleateNotification(3);

        // The item table is used without a null check, so it must already be loaded.
        GoeTableData itemDatas = GoeDataTableManager.Instance.GetTableData("itemdatas");

        // Looks at most 20 days ahead; iteration i targets i + 1 days after the server date, and
        // each iteration uses up one list entry. Example: a list of 7 with day 5: i 0 reads
        // current[5] for day +1, i 1 reads current[6] and wraps, i 2 reads next[0] for day +3.
        for (int i = 0; i < 20; i++)
        {
			int presentID = 0;

			if(!isNextList)
			{
				// Entries are boxed ints; any other type throws on the cast.
				presentID = (int)GoeDynamicStatusManager.Instance.LoginBonusList[weekPresentCount];
			}
			else
			{
                // Stops once the next list is missing or has no entry at this index.
                if (GoeDynamicStatusManager.Instance.LoginBonusListNext == null || GoeDynamicStatusManager.Instance.LoginBonusListNext.Count <= weekPresentCount)
                {
                    break;
                }

				// Once isNextList is set, the same running index reads LoginBonusListNext. Scheduling
				// stops when it reaches the end of the next list.
				presentID  = (int)GoeDynamicStatusManager.Instance.LoginBonusListNext[weekPresentCount];
			}
            //プレゼントログイン日数
            weekPresentCount++;
            // The index advances before the skip checks below, so a skipped entry still uses up
            // its day.
            if (GoeDynamicStatusManager.Instance.LoginBonusList.Count <= weekPresentCount)
            {
                weekPresentCount = 0;
                isNextList = true;
				//次週が存在していなければ
				if(GoeDynamicStatusManager.Instance.LoginBonusListNext == null || GoeDynamicStatusManager.Instance.LoginBonusListNext.Count <= 0)
				{
					// Without a next-week list, scheduling ends after the last entry of the
					// current list.
					break;
				}
            }

            // IDs of 0 or less, and IDs missing from the item table, produce no notification.
            if (presentID <= 0)
            {
                continue;
            }

            if (!itemDatas.ContainsId(presentID))
            {
                continue;
            }

            // The category picks the group: upgrade categories first, then 91, then 95, then
            // supporter categories. Any other category leaves notificationID empty.
            int category = itemDatas.GetIntFromId(presentID, "category");

            // Stays empty when the player's option for the group is off or the target time has
            // passed; an empty ID is never stored.
            string notificationID = string.Empty;
            int notificationType = 0;
            if (GoeGenericFunction.Instance.UpgradeCategoryCheck(category))
            {
                notificationType = 2;
                if (GoeOptionSettings.Instance.GetNoticeLoginBonusStrengthStone())
                {
                    // Upgrade items and supporters pass the item's text column as the name text
                    // ID. The ticket groups pass 0 because getNotificationTime uses fixed name
                    // texts for them.
                    notificationID = getNotificationTime((i + 1), notificationType, itemDatas.GetIntFromId(presentID, "text"));
                }
            }
            else if (category == 91)
            {
                notificationType = 1;
                if (GoeOptionSettings.Instance.GetNoticeLoginBonusChallengeTicket())
                {
                    notificationID = getNotificationTime((i + 1), notificationType, 0);
                }
            }
            else if (category == 95)
            {
                notificationType = 0;
                if (GoeOptionSettings.Instance.GetNoticeLoginBonusPremiumTicket())
                {
                    notificationID = getNotificationTime((i + 1), notificationType, 0);
                }
            }
            else if (GoeGenericFunction.Instance.SupporterCategoryCheck(category))
            {
                notificationType = 3;
                if (GoeOptionSettings.Instance.GetNoticeLoginBonusSupporter())
                {
                    notificationID = getNotificationTime((i + 1), notificationType, itemDatas.GetIntFromId(presentID, "text"));
                }
            }

            if (!string.IsNullOrEmpty(notificationID))
            {
                // Stored under its type so that DeleateNotification cancels it on the next
                // rebuild.
                GoeUserStatusManager.Instance.SetLoginBonusNotificationID(notificationType, notificationID);
            }
        }
    }

    // ログインボーナスの通知日時を生成
    private string getNotificationTime(int day, int type, int nameID)
    {
        // Targets 12:00 on the server date from the shared fields, moved forward by day days.
        // Example: server day 10 and day 1 give 12:00 on day 11.
        DateTime now = new DateTime(nowYear, nowMonth, nowDay, 12, 0, 0);		// 日付更新時刻を12時に設定
        DateTime next = now.AddDays(day);
        // Both tick counts are shifted by the same constant and divided by TicksPerSecond, so dt
        // is the number of seconds from the device clock to the target.
        int diffNowTime = (int)((System.DateTime.Now.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond);
        int diffNextTime = (int)((next.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond);
        int dt = diffNextTime - diffNowTime;
        // A target at or before now returns an empty string, which the caller treats as not
        // scheduled.
        if (dt <= 0)
            return string.Empty;

        string titleString = string.Empty;
        // The body template's "%s" is filled with the name chosen by type; the title is a fixed
        // text.
        string loginBonusString = GoeDataTableManager.Instance.GetText(4000226);
		titleString = GoeDataTableManager.Instance.GetText(4000225);
        // Types 0 and 1 use fixed name texts, and types 2 and 3 use the nameID passed in. Any
        // other type leaves "%s" in the body.
        switch (type)
        {
            // メッセージ変更
            case 0:
                loginBonusString = loginBonusString.Replace("%s", GoeDataTableManager.Instance.GetText(950000));      // プレミアムチケット
                break;
            case 1:
                loginBonusString = loginBonusString.Replace("%s", GoeDataTableManager.Instance.GetText(910000));      // 挑戦チケット
                break;
            case 2:
                loginBonusString = loginBonusString.Replace("%s",GoeDataTableManager.Instance.GetText(nameID));  // 強化素材
                break;
            case 3:
                loginBonusString = loginBonusString.Replace("%s", GoeDataTableManager.Instance.GetText(nameID));      // サポーター
                break;
        }
        // Returns whatever ID SetLocalNotification gives back; the caller stores it only if it is
        // non-empty.
        return GoeNotificationManager.SetLocalNotification(dt, titleString, loginBonusString);
    }

    // 通知の破棄
    private void DeleateNotification(int type) {
        // Cancels every stored ID of the group, then clears the stored list even when it was null
        // or empty.
        ArrayList idArray = GoeUserStatusManager.Instance.GetLoginBonusNotificationID(type);
        if (idArray != null && idArray.Count > 0)
        {
            for (int i = 0; i < idArray.Count; i++)
            {
                GoeNotificationManager.CancelLocalNotification((string) idArray[i]);
            }
        }
        GoeUserStatusManager.Instance.ClearLoginBonusNotificationID(type);
    }
    
	// 通知に武器をもってない
	// おすすめ武器を表示するか
	// 強化アイテムを持ってない
	// 強化アイテムを表示するか
    public void CheckHavePlayerTransWeapon()
    {
        // Delegates entirely to the dynamic status manager.
        GoeDynamicStatusManager.Instance.CheckHavePlayerTransWeapon();
    }

	//カメラが勇者に戻る時間
    public void SetAutoCamBackLocalNotification()
    {
        // Only one camera-return ID is kept; it is cancelled and cleared before a new one is
        // scheduled.
        string notificationID = GoeUserStatusManager.Instance.GetAutoCamBackNotificationID();
        if (!string.IsNullOrEmpty(notificationID))
        {
            GoeNotificationManager.CancelLocalNotification(notificationID);
            GoeUserStatusManager.Instance.ClearAutoCamBackNotificationID();
        }

        string nowTimeString = GoeDynamicStatusManager.Instance.NowServerTime.ToString();
        // A failed parse returns after the old notification has been cancelled, leaving none
        // scheduled.
        if (!GetFreeWordNotificationYMD(nowTimeString, out nowYear, out nowMonth, out nowDay, out nowHour, out nowMinute))
            return;

        // Targets 18:00 on the server date, thirty days later; AddDays takes the float 30.0f as a
        // double.
        DateTime now = new DateTime(nowYear, nowMonth, nowDay, 18, 0, 0);           // 日付更新時刻を18時に設定
        DateTime next = now.AddDays(30.0f);
        int diffNowTime = (int)((System.DateTime.Now.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond);
        int diffNextTime = (int)((next.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond);
        int dt = diffNextTime - diffNowTime;
        // If that moment has already passed on the device clock, nothing is scheduled.
        if (dt <= 0)
            return;

        string titleString = GoeDataTableManager.Instance.GetText(4000231);
        string camReturnString = GoeDataTableManager.Instance.GetText(4000232);
        // Debug builds compare ServerURL with a fixed address chosen by useHTTPSNetWork. When they
        // differ, the title and body switch to another pair of text IDs.
        if (Debug.isDebugBuild)
        {
            string debugNetWorkURLString = string.Empty;
            if (GalreBexVariable.Instance.useHTTPSNetWork)
            {
                debugNetWorkURLString = "https://game-server.example/app/current/";
            }
            else
            {
                debugNetWorkURLString = "http://game-server.example/app/current/";
            }

            if (GalreBexVariable.Instance.ServerURL != debugNetWorkURLString)
            {
                titleString = GoeDataTableManager.Instance.GetText(4000235);
                camReturnString = GoeDataTableManager.Instance.GetText(4000236);
            }
        }

        string returnNotificationID = GoeNotificationManager.SetLocalNotification(dt, titleString, camReturnString);
        // The ID is stored only when a non-empty one comes back.
        if (!string.IsNullOrEmpty(returnNotificationID))
        {
            GoeUserStatusManager.Instance.SetAutoCamBackNotificationID(returnNotificationID);
        }
    }

	//フリーワードのポップアップ通知
    public void SetFreeWordNotification()
    {
        // A null or empty list returns before any cancel, so previously scheduled free-word
        // notifications stay in place.
        if (GoeDynamicStatusManager.Instance.FreeWordNotificationList == null || GoeDynamicStatusManager.Instance.FreeWordNotificationList.Count <= 0)
        {
            return;
        }

        // 前回発行のノーティフィケーションをキャンセル
        ArrayList idArray = GoeUserStatusManager.Instance.GetFreeWordNotificationID();
        if (idArray != null && idArray.Count > 0)
        {
            for (int i = 0; i < idArray.Count; i++)
            {
                GoeNotificationManager.CancelLocalNotification((string)idArray[i]);
            }
        }

        // max is read once, before the loop starts.
        for (int i = 0, max = GoeDynamicStatusManager.Instance.FreeWordNotificationList.Count; i < max; i++)
        {
            GoeFreeWordNotificationClass targetClass = GoeDynamicStatusManager.Instance.FreeWordNotificationList[i];

            int year, month, day, hour, minute;
            // Entries whose time is not exactly 12 characters are skipped.
            if (!GetFreeWordNotificationYMD(targetClass.time, out year, out month, out day, out hour, out minute))
                continue;

            // 通知時間がnow以前だったら無視する
            DateTime next = new DateTime(year, month, day, hour, minute, 0);
            int diffNowTime = (int)((System.DateTime.Now.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond);
            int diffNextTime = (int)((next.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond);
            // dt is the number of seconds from the device clock to the entry's time, worked out
            // the same way as in getNotificationTime.
            int dt = diffNextTime - diffNowTime;
            if (dt <= 0)
                continue;

            string titleString = targetClass.title;
            string loginBonusString = targetClass.text;

            // Title and body come unchanged from the server entry.
            string notificationID = GoeNotificationManager.SetLocalNotification(dt, titleString, loginBonusString);
            if (!string.IsNullOrEmpty(notificationID))
            {
                // Each scheduled ID is appended so the next call can cancel it.
                GoeUserStatusManager.Instance.SetFreeWordNotificationID(notificationID);
            }
        }
    }

	//フリーワードのポップアップ通知に入れる年月日時分を作る
    // string targetTimeを YYYYMMddhhmm の形で渡して、 year month day hour minute を取ってくる
    // timeが不完全だったらfalse
    private bool GetFreeWordNotificationYMD(string time, out int year, out int month, out int day, out int hour, out int minute)
    {
        // Reads fixed positions: characters 0-3 are the year, 4-5 the month, 6-7 the day, 8-9 the
        // hour and 10-11 the minute. Example: "123456789012" gives year 1234, month 56, day 78,
        // hour 90, minute 12. Ranges are not checked here, so values like these make the caller's
        // DateTime constructor throw.
        string targetTime = time;
        // All outputs are zeroed first, so a false return still writes 0 to the caller's
        // variables, including the class date fields.
        year = month = day = hour = minute = 0;
        // Null, empty or any length other than 12 returns false.
        if (string.IsNullOrEmpty(targetTime) || targetTime.Length < 12 || targetTime.Length > 12)
        {
            return false;
        }

        // Remove(4, 8) keeps the first four characters; each later step drops the prefix already
        // parsed and keeps the next two characters.
        year = int.Parse(string.Empty + targetTime.Remove(4, 8));
        string line1 = targetTime.Remove(0, 4);
        month = int.Parse(line1.Remove(2, 6));
        string line2 = line1.Remove(0, 2);
        day = int.Parse(line2.Remove(2, 4));
        string line3 = line2.Remove(0, 2);
        hour = int.Parse(line3.Remove(2, 2));
        // The minute is the last two characters, taken straight from the full string.
        minute = int.Parse(targetTime.Remove(0, 10));
        // Non-digit input never gets here: int.Parse throws FormatException above, and this method
        // does not catch it.
        return true;
    }

	//イベントステージの開放時間、終了時間の通知
    public void SetEventStageNotification()
    {
        // Returns before cancelling when there is no list, so earlier event notifications remain.
        if (GoeDynamicStatusManager.Instance.EventStageNotificationList == null || GoeDynamicStatusManager.Instance.EventStageNotificationList.Count <= 0)
        {
            return;
        }

        // 前回発行のノーティフィケーションをキャンセル
        DeleateEventStageNotification(0);
        // Groups 0 to 5 match the type values assigned after scheduling below.
        DeleateEventStageNotification(1);
        DeleateEventStageNotification(2);
        DeleateEventStageNotification(3);
        DeleateEventStageNotification(4);
        DeleateEventStageNotification(5);

        for (int i = 0, max = GoeDynamicStatusManager.Instance.EventStageNotificationList.Count; i < max; i++)
        {
            GoeFreeWordNotificationClass targetClass = GoeDynamicStatusManager.Instance.EventStageNotificationList[i];

            // The first stage ID list that contains param decides which option gates the entry,
            // and a param found in no list is skipped. Guerrilla boss stages are also skipped when
            // ClearGuerrillaBossStageId exists and lists them.
            if (GoeDynamicStatusManager.Instance.TreasureBoxAttackLocalNotificationStageID.IndexOf(targetClass.param) != -1)
            {
                if (!GoeOptionSettings.Instance.GetnoticeTreasureBoxAttack())
                {
                    continue;
                }
            }
            else if (GoeDynamicStatusManager.Instance.NightMareHalloweenLocalNotificationStageID.IndexOf(targetClass.param) != -1)
            {
                if (!GoeOptionSettings.Instance.GetnoticeNightMareHalloween())
                {
                    continue;
                }
            }
            else if (GoeDynamicStatusManager.Instance.TreasureHouseLocalNotificationStageID.IndexOf(targetClass.param) != -1)
            {
                if (!GoeOptionSettings.Instance.GetnoticeTreasureHouse())
                {
                    continue;
                }
            }
            else if (GoeDynamicStatusManager.Instance.IceLandNotificationStageID.IndexOf(targetClass.param) != -1)
            {
                if (!GoeOptionSettings.Instance.GetnoticeIceLand())
                {
                    continue;
                }
            }
            else if (GoeDynamicStatusManager.Instance.PurpleFlameNotificationStageID.IndexOf(targetClass.param) != -1)
            {
                if (!GoeOptionSettings.Instance.GetnoticePurpleFlame())
                {
                    continue;
                }
            }
            else if (GoeDynamicStatusManager.Instance.GuerrillaBossNotificationStageID.IndexOf(targetClass.param) != -1)
            {
                if (!GoeOptionSettings.Instance.GetnoticeGuerrillaBoss())
                {
                    continue;
                }
                else if (GoeDynamicStatusManager.Instance.ClearGuerrillaBossStageId != null
                    && GoeDynamicStatusManager.Instance.ClearGuerrillaBossStageId.IndexOf(targetClass.param) != -1)
                {
                    continue;
                }
            }
            else
            {
                continue;
            }

            int year, month, day, hour, minute;
            if (!GetFreeWordNotificationYMD(targetClass.time, out year, out month, out day, out hour, out minute))
                continue;

            // 通知時間がnow以前だったら無視する
            DateTime next = new DateTime(year, month, day, hour, minute, 0);
            int diffNowTime = (int)((System.DateTime.Now.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond);
            int diffNextTime = (int)((next.Ticks - 621355968000000000L) / TimeSpan.TicksPerSecond);
            int dt = diffNextTime - diffNowTime;
            if (dt <= 0)
                continue;

            // 通知の日付文字列
            string dateString = month.ToString() + "/" + day.ToString();

            // 通知の時間文字列
            string timeString = hour.ToString();

            // The minute is zero-padded to two digits, but the hour and the date parts are not.
            // Example: hour 9 and minute 5 give "9" and "05".
            string minuteString = string.Format("{0:D2}", minute);

            string notificationMessage = GoeDataTableManager.Instance.GetText(4000234);
            string notificationTailMessage = GoeDataTableManager.Instance.GetText(4000233);
            // Tail template placeholders: %s1 is the date, %s2 the hour, %s4 the minute and %s3
            // the event text. The title template's %s also takes the event text.
            notificationTailMessage = notificationTailMessage.Replace("%s1", dateString);
            notificationTailMessage = notificationTailMessage.Replace("%s2", timeString);
            notificationTailMessage = notificationTailMessage.Replace("%s4", minuteString);
            notificationTailMessage = notificationTailMessage.Replace("%s3", targetClass.text);
            notificationMessage = notificationMessage.Replace("%s", targetClass.text);
            // The filled title template becomes the notification title, and the tail text becomes
            // its body.
            string notificationID = GoeNotificationManager.SetLocalNotification(dt, notificationMessage, notificationTailMessage);
            if (!string.IsNullOrEmpty(notificationID))
            {
                // The group is looked up again in the same order as the filter above, so the ID is
                // stored in the group that DeleateEventStageNotification will cancel.
                int type = -1;
                if (GoeDynamicStatusManager.Instance.TreasureBoxAttackLocalNotificationStageID.IndexOf(targetClass.param) != -1)
                {
                    type = 0;
                }
                else if (GoeDynamicStatusManager.Instance.NightMareHalloweenLocalNotificationStageID.IndexOf(targetClass.param) != -1)
                {
                    type = 1;
                }
                else if (GoeDynamicStatusManager.Instance.TreasureHouseLocalNotificationStageID.IndexOf(targetClass.param) != -1)
                {
                    type = 2;
                }
                else if (GoeDynamicStatusManager.Instance.IceLandNotificationStageID.IndexOf(targetClass.param) != -1)
                {
                    type = 3;
                }
                else if (GoeDynamicStatusManager.Instance.PurpleFlameNotificationStageID.IndexOf(targetClass.param) != -1)
                {
                    type = 4;
                }
                else if (GoeDynamicStatusManager.Instance.GuerrillaBossNotificationStageID.IndexOf(targetClass.param) != -1)
                {
                    type = 5;
                }

                if (type != -1)
                {
                    GoeUserStatusManager.Instance.SetEventStageNotificationID(notificationID, type);
                }
            }
        }
    }

    // 通知の破棄
    private void DeleateEventStageNotification(int type)
    {
        // Cancels each stored ID of the group, then clears that group's list.
        ArrayList idArray = GoeUserStatusManager.Instance.GetEventStageNotificationID(type);
        if (idArray != null && idArray.Count > 0)
        {
            for (int i = 0; i < idArray.Count; i++)
            {
                GoeNotificationManager.CancelLocalNotification((string)idArray[i]);
            }
        }
        GoeUserStatusManager.Instance.ClearEventStageNotificationID(type);
    }

	//宝箱チャレンジ終了時間の通知
    public void SetNoticeTreasureChallenge(int remainingTime, int itemID)
    {
        // remainingTime is passed straight through as the delay, the same argument the other
        // schedulers fill with seconds. Zero or negative values schedule nothing.
        if (remainingTime <= 0)
            return;

        if (itemID <= 0)
            return;

        string titleString = GoeDataTableManager.Instance.GetText(2019032);
        string loginBonusString = GoeDataTableManager.Instance.GetText(2019031);
        GoeTableData itemDatas = GoeDataTableManager.Instance.GetTableData("itemdatas");
        // Needs the item table, its text column and this item; if any is missing, nothing is
        // scheduled.
        if (itemDatas == null || !itemDatas.ContainsKey("text") || !itemDatas.ContainsId(itemID))
        {
            return;
        }

        // The item's text column holds the text ID of its name, which fills %s in the body.
        loginBonusString = loginBonusString.Replace("%s", GoeDataTableManager.Instance.GetText(itemDatas.GetIntFromId(itemID, "text")));
        string notificationID = GoeNotificationManager.SetLocalNotification(remainingTime, titleString, loginBonusString);
        if (!string.IsNullOrEmpty(notificationID))
        {
            // Stored in other-notification slot 1, the slot DeleateOtherNotification cancels. No
            // earlier ID is cancelled here, so repeated calls add more.
            GoeUserStatusManager.Instance.SetOtherNotificationID(notificationID, 1);
        }
    }

    // 他の通知の破棄
    public void DeleateOtherNotification() {
        // Cancels every ID in other-notification slot 1, then clears that slot.
        ArrayList idArray = GoeUserStatusManager.Instance.GetOtherNotificationID(1);
        if (idArray != null && idArray.Count > 0)
        {
            for (int i = 0; i < idArray.Count; i++)
            {
                GoeNotificationManager.CancelLocalNotification((string)idArray[i]);
            }
        }
        GoeUserStatusManager.Instance.ClearOtherNotificationID(1);
    }

    /// <summary>
	/// キッズモード時、フォーカスが当たっているステージIDと、指定のステージIDが同じかどうか
	/// 開始ステージが0かイベントステージの先頭の場合、開始地点でも同じとみなす。
	/// NowAreaは常に1以上なので、存在しないIDの時には-1で返却している。
    /// </summary>
    public bool CheckActiveStage(int stageID)
    {
		// Stages below StartEventStageID are regular stages and match when NowArea equals stageID
		// - 1. Example: stageID 5 is active when NowArea is 4.
		if (stageID < GoeUserStatusManager.Instance.StartEventStageID)								// 描画位置がカットインと開始ステージで異なるため
		{
			if (sManager.StageIconBaseMoveManager.NowArea == stageID - 1)	// 未来数字なので -1 してます
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if (sManager.StageIconBaseMoveManager.NowArea >= 0)
        {
            // For an event stage ID, a non-negative NowArea means the focus is on a regular stage,
            // so the result is false.
            return false;
        }
		// A negative NowArea encodes an event stage slot: -1 gives index 0, and -3 gives index 2.
		int eventStageIndex =  sManager.StageIconBaseMoveManager.NowArea * -1 - 1;
        // The index must fall inside the event stage ID list, or this line throws.
        int nowStageID = sManager.StageIconBaseController.GetEventStageIDList()[eventStageIndex];
        if (nowStageID == stageID)
        {
            return true; 
        }
        return false;
    }

    /// <summary>
    /// ワールドマップにキャンペーンボタン表示有効条件処理
    /// </summary>
    public bool CheckEnableWorldMapCampainButton()
    {
        // チュートリアルが終了していない場合非表示
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) != 1)
        {
            // Hidden unless the finish-tutorial entry equals exactly 1.
            return false;
        }

        // キャンペーン情報がすべて取得完了してない場合は非表示する
        // GetStartGameDataConfirmを実行すると
        // 一時フラグによって新規キャンペーン情報が入ってくる
        if (!GoeDynamicStatusManager.Instance.SlotData.GetPresentItemEnableFlag())
        {
            // Hidden until the slot data's present item enable flag is set.
            return false;
        }

        return true;
    }

    // リミテッドランキング非ログイン(ID無し)の時はUI表示OFFにしておく
    public void DisabledLimitRankingRankUI()
    {
        // Hides both rank icons and the frame, then deactivates their root.
        sManager.ic_LimitrankingRank.enabled = false;
        sManager.ic_LimitrankingRankPm.enabled = false;
        sManager.fr_LimitrankingRank.enabled = false;
        sManager.LimitRankingRankRoot.SetActive(false);
    }

    //リミテッドランキングUI表示
    public void UpdateLimitRankingUI()
    {
        // Looks up the current session's ranking data by InSessionLimitRankingID.
        LimitRankingListData data = GoeDynamicStatusManager.Instance.LimitRankingDataAll[GoeDynamicStatusManager.Instance.InSessionLimitRankingID];
        int percentage = data.my_percent;
        // The player's percentage maps to a rank index. Text variant 0 of that rank names the icon
        // and frame, and variant 1 names the plus/minus mark.
        int rank = GoeGenericFunction.Instance.GetRankingIDIndex(percentage);
        string strIcon = GoeGenericFunction.Instance.GetRankingIDTxt(rank, 0);
        string strIconPm = GoeGenericFunction.Instance.GetRankingIDTxt(rank, 1);
        // An empty base name hides the whole rank UI.
        if (!string.IsNullOrEmpty(strIcon))
        {
            sManager.LimitRankingRankRoot.SetActive(true);
            //UI ON:TopランクUIは常時表示
            sManager.ic_LimitrankingRank.enabled = true;
            sManager.fr_LimitrankingRank.enabled = true;
            //UI設定
            sManager.ic_LimitrankingRank.spriteName = "ic" + strIcon;
            sManager.fr_LimitrankingRank.spriteName = "fr" + strIcon;
            //UI+-ON
            if (strIconPm.Length > 0)
            {
                sManager.ic_LimitrankingRankPm.enabled = true;
                sManager.ic_LimitrankingRankPm.spriteName = strIconPm;
            }
            else
            {
                // An empty plus/minus text hides only that mark, leaving the icon and frame shown.
                sManager.ic_LimitrankingRankPm.enabled = false;
            }
        }
        else
        {
            DisabledLimitRankingRankUI();
        }
    }
}
