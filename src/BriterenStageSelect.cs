/*
 * Runs the stage-select map as a phase machine: changeStageSelectState records OldPhase, stores
 * the new phase in StagePhase and calls that phase's start method, and network callbacks advance
 * it by calling it again. SceneInit builds the map and enters INIT, which chains start-data,
 * world-map, deck and ticker requests before the models, event icons, treasure ships and MVP
 * bosses are placed. CheckNextStageEffect picks the next pop-up or map animation by a fixed
 * priority, and most of them hand control back to it until SELECT_STAGE is reached. Stage, level,
 * helper, party and menu taps lead on to a battle or an added sub-scene, and SceneReStart handles
 * the return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stage-select screen controller. Its state (StagePhase, PopUpPhase, the MVP-boss and
/// treasure-ship tables and the UI references) is inherited from GoeStageSelectVariable.
/// ExecuteInEditMode makes Unity call Awake, OnEnable and OnDisable in the editor as well, not only
/// in play mode.
/// </summary>
[ExecuteInEditMode]
public class BriterenStageSelect : GoeStageSelectVariable
{
    /// <summary>
    /// A release build forces the debug stage icon flag off, while a debug build keeps the value
    /// set on the component. The URL-scheme launch check runs on every Awake, and CheckResume runs
    /// it again after each return from pause.
    /// </summary>
    private void Awake()
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            DebugStageIcon = false;
        }
        BriterenCollaborationManager.Instance.CheckAllUrlSchemeLaunch();
    }

    /// <summary>
    /// Subscribes the two GCM handlers on Android only. OnDisable removes the same two, so each
    /// enable and disable cycle leaves at most one subscription of each. The iPhone branch attaches
    /// nothing.
    /// </summary>
    public void OnEnable()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            GoogleCloudMessagingManager.registrationSucceededEvent += gcmRegistrationSucceededEvent;
            GoogleCloudMessagingManager.registrationFailedEvent += gcmRegistrationFailedEvent;
        }
        else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    /// <summary>
    /// Must mirror OnEnable. A handler added twice to a C# event runs twice per registration
    /// result, which would post the device token twice.
    /// </summary>
    public void OnDisable()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            GoogleCloudMessagingManager.registrationSucceededEvent -= gcmRegistrationSucceededEvent;
            GoogleCloudMessagingManager.registrationFailedEvent -= gcmRegistrationFailedEvent;
        }
        else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    /// <summary>
    /// Builds the map when the scene is entered and starts the phase chain with INIT. The menu and
    /// ticket buttons stay disabled until WaitStartOpenEffectCheck or SceneReStart enable them
    /// again, so the player cannot leave the map while data is still loading.
    /// </summary>
    public override void SceneInit()
    {
        GoePopUpManager.Instance.DrawWaitCircleForce(true);
        UIScr.ButtonList[UIScr.MenuButtonIndex].enabled = false;
        UIScr.ButtonList[UIScr.TickeBtuttonIndex].enabled = false;
        // GUIType 0 selects the horizontal layout and 1 the vertical one. ChangeScreenRotation
        // recomputes it with the same test.
        GUIType = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;
        }
        UIScr.SetGUIPos();
        // A fresh icon base is instantiated on every SceneInit and parented under StageScale, so
        // UpdateCameraSize scales the icons, models, ships and bosses together.
        StageIconBase = UnityEngine.Object.Instantiate(StageIconBasePrefab);
        if (StageIconBase != null)
        {
            StageIconBase.transform.parent = UIScr.StageScale.transform;
            StageIcon = StageIconBase.GetComponent<GoeStageIconBase>();
            IconBaseTween = StageIconBase.GetComponent<TweenPosition>();
            Hashtable hashtable = GoeUserStatusManager.Instance.GetAllStageClearData();
            foreach (StageStatusClass.StageStatusStr stageStatusStr in hashtable.Values)
            {
                GoeStageIcon stageIcon = StageIcon.StageIconTable[stageStatusStr.StageID.ToString()] as GoeStageIcon;
            }
            // Setting transform.parent keeps the world scale by adjusting localScale, so the local
            // scale is reset to one here and only StageScale's scale applies.
            StageIconBase.transform.localScale = UnityEngine.Vector3.one;
        }
        MVPBossInfo.SetEnable(false);
        changeStageSelectState(PHASE.INIT);
        GoeAdMobManager.Instance.DispBunner();
        // Result effects are armed only when a battle was actually entered on this visit
        // (GotoBattle) and a result was stored. ResultState true means a win and selects the
        // celebration skills in ResultEffectFunction.
        if (GoeDynamicStatusManager.Instance.SelectBattleResult != GoeDynamicStatusManager.BattleResult.None && GoeDynamicStatusManager.Instance.GotoBattle)
        {
            ResultEffect = true;
            if (GoeDynamicStatusManager.Instance.SelectBattleResult == GoeDynamicStatusManager.BattleResult.Win)
            {
                ResultState = true;
            }
            // The review prompt needs a win on the seventh stage of an area at level 1 with no
            // earlier review. For example, stage 307 gives 307 % 100 = 7 and qualifies, while
            // stage 317 gives 17 and does not.
            if (GoeDynamicStatusManager.Instance.SelectBattleResult == GoeDynamicStatusManager.BattleResult.Win && GoeDynamicStatusManager.Instance.SelectStageID % 100 == 7 && GoeDynamicStatusManager.Instance.SelectStageLV == 1 && GoeUserStatusManager.Instance.GetPreReviewed() == 0)
            {
                DrawReVirwPopUp = true;
            }
            // The collaboration pop-up needs a won event-range stage, played at level 1, whose
            // stagedatas row has a nonzero event_stage_result_title.
            if (GoeDynamicStatusManager.Instance.SelectBattleResult == GoeDynamicStatusManager.BattleResult.Win && GoeDynamicStatusManager.Instance.SelectStageID >= GoeUserStatusManager.Instance.StartEventStageID)
            {
                GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedatas");
                int intVal = GoeDynamicStatusManager.Instance.SelectStageID;
                if (tableData.ContainsId(intVal) && tableData.GetIntFromId(intVal, "event_stage_result_title") != 0 && GoeDynamicStatusManager.Instance.SelectStageLV == 1)
                {
                    DrawCollaborationPopUp = true;
                }
            }
        }
        // Reset on every entry. It is set again only when a limit-stage time was recorded, and
        // StartBattleAbort can also set it after an aborted battle.
        DrawLimitStageUsedTime = false;
        if (GoeUserStatusManager.Instance.GetLimitStageUsedTime() != 0)
        {
            DrawLimitStageUsedTime = true;
        }
        // Any result other than a win drops a pending stage-open effect, so InitStageIcon and
        // CheckNextStageEffect see OpenStageID 0 and OPEN_STAGE_TYPE.NONE.
        if (GoeDynamicStatusManager.Instance.SelectBattleResult != GoeDynamicStatusManager.BattleResult.Win)
        {
            GoeDynamicStatusManager.Instance.OpenStageID = 0;
            GoeDynamicStatusManager.Instance.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE;
        }
        UIScr.EraseTutorials();
        // The login bonus panel is parked at its tween's start position, so a later
        // startLoginBonus plays forward from there. WaitEraseLoginBonus parks it the same way
        // after it closes.
        LoginBonus.transform.localPosition = LoginBonusTween.from;
        LoginBonus.EraseLoginBonus();
        StartCoroutine(GoeFadeSingleton.Instance.LoadTipsTable(false));
        UpdateMask(false);
    }

    /// <summary>
    /// Callback of the quest list refresh started in FinGetStartGameData. Only s_OK records it; any
    /// other code leaves the flag unset.
    /// </summary>
    private void FinGetQuestID(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            GoeUserStatusManager.Instance.SetGetQuestID();
        }
    }

    /// <summary>
    /// Release only reports completion to the scene manager. No map objects are torn down here.
    /// </summary>
    public override void SceneRelease()
    {
        GoeSceneManager.Instance.FinSceneRelease();
    }

    /// <summary>
    /// Re-lays out each sub-view for the new orientation. GUIType is read from GoeSceneManager's
    /// current aspect, not from the argument, which is only passed on to the friend status view.
    /// </summary>
    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        GUIType = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;
        }
        UIScr.ChangeScreenRotation();
        StageIconBaseMoveController.ChangeScreenRotation();
        UIScr.UpdateMenuOpenClose();
        SelectBackerScr.ChangeScreenRotation();
        PartyVerification.ChangeScreenRotation();
        UIScr.UpdateLevelBase();
        // The login bonus view needs a new layout only while it is the current phase.
        if (StagePhase == PHASE.LOGIN_BONUS)
        {
            LoginBonus.ChangeScreenRotation();
        }
        // Event effects are switched on for every event icon first. The ADD_SCENE branch below
        // switches them off again when a sub-scene covers the map.
        foreach (UnityEngine.GameObject iObj in EventStageIcon.Values)
        {
            GoeStageIcon stageIcon = iObj.GetComponent<GoeStageIcon>();
            if (stageIcon != null)
            {
                stageIcon.UpdateEventEffect(true);
            }
        }
        EventStageList.ChangeScreenRotation();
        UpdateCameraSize();
        // While a sub-scene is added, the rotation must not bring back map UI: the level base,
        // tutorials, buttons, child panels and event effects are hidden again after the re-layout
        // above.
        if (StagePhase == PHASE.ADD_SCENE)
        {
            UIScr.EraseLevelBase();
            UIScr.EraseTutorials();
            UIScr.UpdateAllButtonState(false);
            SetChildPanelState(false);
            foreach (UnityEngine.GameObject iObj2 in EventStageIcon.Values)
            {
                GoeStageIcon otherStageIcon = iObj2.GetComponent<GoeStageIcon>();
                if (otherStageIcon != null)
                {
                    otherStageIcon.UpdateEventEffect(false);
                }
            }
        }
        // FriendStatus is non-null only between DrawFriendStatus and EraseFriendStatus.
        if (FriendStatus != null)
        {
            GoeFrinedStatus friendStatus = FriendStatus.GetComponent<GoeFrinedStatus>();
            friendStatus.ChangeScreenRotation(screenAspect);
        }
    }

    /// <summary>
    /// Called when an added sub-scene returns to the map. If another sub-scene is queued in
    /// NextAddScene, control passes straight to it and none of the map is restored.
    /// </summary>
    public void SceneReStart()
    {
        if (GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.STAGE_SELECT)
        {
            GoeSceneManager.Instance.FinishSceneReStartToNext();
            GoeSceneManager.Instance.AddingScene(GoeDynamicStatusManager.Instance.NextAddScene);
            return;
        }
        // Undoes the 100-unit anchor shift that ChangeAddingScene applied before the sub-scene was
        // added.
        UpdateAnchorPos(true);
        UIScr.ButtonList[UIScr.MenuButtonIndex].enabled = false;
        UIScr.ButtonList[UIScr.TickeBtuttonIndex].enabled = false;
        // The help button is also disabled here; it is enabled again further down, or after the
        // fade.
        UIScr.ButtonList[UIScr.HelpButtonIndex].enabled = false;
        UIScr.FirestCheckTutorials();
        UIScr.UpdateMenuButtonDrawState(MenuType);
        SetChildPanelState(true);
        StageIcon.UpdateBasePanel(true);
        GoeSceneManager.Instance.StageSelectBG.enabled = true;
        CharaIcon.gameObject.SetActiveRecursively(true);
        PartyVerification.ResetPanel();
        UIScr.UpdateMenuPanel();
        UpdateParamater();
        // Player and princess are fetched again by name, reactivated and put on renderer layer 8,
        // the same layer CreateModel uses. Their battle controllers are refreshed because
        // ResultEffectFunction and PlayerEndSkill use them.
        Princess = GoeAvatarManager.Instance.GetAvatar("princess", true);
        Player = GoeAvatarManager.Instance.GetAvatar("player", true);
        // Bosses and ships were deactivated by EraseStageSelectObject when the sub-scene opened.
        // They are reactivated here without being rebuilt, so their positions and queues are
        // unchanged.
        if (MVPBossList.Count != 0)
        {
            foreach (BriterenAvatar mvpBoss in MVPBossList.Values)
            {
                mvpBoss.gameObject.SetActiveRecursively(true);
            }
        }
        if (TreasureShipList.Count != 0)
        {
            foreach (BriterenAvatar treasureShip in TreasureShipList.Values)
            {
                treasureShip.gameObject.SetActiveRecursively(true);
            }
        }
        Princess.gameObject.SetActiveRecursively(true);
        Player.gameObject.SetActiveRecursively(true);
        Princess.SetRendererLayer(8);
        Player.SetRendererLayer(8);
        PrincessSkill = Princess.GetBattleController();
        PlayerSkill = Player.GetBattleController();
        // UpdateModel(true) lets an event-stage selection reposition the models through
        // CheckEventStagePosition.
        UpdateModel(true);
        GetClearQuestIDList();
        UpdateStageIconState(true);
        UpdatePopUpCollider(true);
        UpdateStageObjectState(true);
        PartyVerification.UpdateButtonState(true, 0.5f);
        BackButtonCollider.enabled = true;
        // With no side window open, the mask returns only if a pop-up was left open (PopUpPhase
        // not NONE). With the party window open, its data is reloaded instead.
        if (WindowType == WINDOW_TYPE.NONE)
        {
            if (PopUpPhase != PHASE.NONE)
            {
                UpdateMask(true);
            }
            else
            {
                UpdateMask(false);
            }
        }
        else if (WindowType == WINDOW_TYPE.PARTY)
        {
            PartyVerification.ReSetPartyData();
        }
        // StagePhase is set directly rather than through changeStageSelectState. This restores the
        // phase that was current before ADD_SCENE without running its start method again.
        StagePhase = OldPhase;
        NeedNPCPopUp.SetUp(StageNeedNPC);
        // Pending pop-ups and map effects resume unless the helper or party window is open. In
        // those phases CheckNextStageEffect would only set WaitResumePopUp, and the back button
        // later picks that up.
        if (OldPhase != PHASE.PARTY_INFO && OldPhase != PHASE.SELECT_BACKER)
        {
            CheckNextStageEffect();
        }
        GoeSceneManager.Instance.FinishSceneReStart();
        GoeAdMobManager.Instance.DispBunner();
        HelperCamera.active = true;
        if (GoeOptionSettings.Instance.GetOptionRSS())
        {
            UIScr.UpdateRSSState(true);
            UIScr.StartRSS();
        }
        else
        {
            UIScr.UpdateRSSState(false);
        }
        // A helper list refresh requested elsewhere is done now. FinReGetHelperList then marks the
        // backer list for reset.
        if (GoeDynamicStatusManager.Instance.GetHelperList)
        {
            startReGetHelperList();
        }
        // When returning through a fade, the menu, ticket and help buttons are enabled by
        // ReleaseAddScene once the fade has finished.
        if (FadeInOut)
        {
            StartCoroutine(ReleaseAddScene());
        }
        else
        {
            UIScr.ButtonList[UIScr.MenuButtonIndex].enabled = true;
            UIScr.ButtonList[UIScr.TickeBtuttonIndex].enabled = true;
            UIScr.ButtonList[UIScr.HelpButtonIndex].enabled = true;
        }
        // A long pause that happened while the sub-scene was up (see CheckResume) is handled now
        // that the map is visible: world-map data is fetched again and FinReGetStageInfo rebuilds
        // the event layer.
        if (AfterResume)
        {
            CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinReGetStageInfo);
            GalreBexVariable.Instance.WorldMap(cb);
        }
    }

    /// <summary>
    /// Waits 0.6 s, fades in over FadeTime, then enables the buttons. For example, a FadeTime of
    /// 0.5 s gives the buttons back 1.1 s after the coroutine starts.
    /// </summary>
    private IEnumerator ReleaseAddScene()
    {
        yield return new WaitForSeconds(0.6f);
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
        UIScr.ButtonList[UIScr.MenuButtonIndex].enabled = true;
        UIScr.ButtonList[UIScr.TickeBtuttonIndex].enabled = true;
        UIScr.ButtonList[UIScr.HelpButtonIndex].enabled = true;
    }

    /// <summary>
    /// Enables or disables every UIPanel that SetChildPanel collected. childPanel must be filled
    /// before the first call.
    /// </summary>
    private void SetChildPanelState(bool _State)
    {
        for (int i = 0; i < childPanel.Length; i++)
        {
            childPanel[i].enabled = _State;
        }
    }

    /// <summary>
    /// GET_FIRST_DATA. FinGetStartGameData continues the chain.
    /// </summary>
    private void startGetFirstData()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetStartGameData);
        GalreBexVariable.Instance.GetStartGameData(cb);
    }

    /// <summary>
    /// Handles the start-game data in both the first fetch and the refetch from
    /// startReGetFirstData.
    /// </summary>
    private void FinGetStartGameData(GalreBex.ErrorCode eCode)
    {
        // On any code other than s_OK nothing advances, and the screen stays in the phase that
        // made the request.
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            // GameStart and, below, ReGetStartGameData are cleared, so a later INIT skips the
            // login chain and goes straight to GET_ALWAYS_DATA (see startInitState).
            GoeDynamicStatusManager.Instance.GameStart = false;
            GoeDynamicStatusManager.Instance.SetLastGetFriendListTime();
            // Purchase receipts are requested only on a first fetch, not on a ReGetStartGameData
            // refetch, and only when a purchase manager instance exists. Unity's object-to-bool
            // conversion treats a destroyed instance as false.
            if (!GoeDynamicStatusManager.Instance.ReGetStartGameData && GoePurchaseManager.Instance)
            {
                GoePurchaseManager.Instance.ReceiptRequest();
            }
            GoeDynamicStatusManager.Instance.ReGetStartGameData = false;
            // The first-billing info is shown once: it needs a campaign ID and a stored flag that
            // is still 0. startFirstBillingInfo writes 1 to that flag.
            if (GoeDynamicStatusManager.Instance.TicketCampaignID != 0 && GoeUserStatusManager.Instance.GetFirstBillingCampaignInfo() == 0)
            {
                DrawFirstBillingCampaignInfo = true;
                FirstBillingCampaignInfoPopUp.SetUp(GoeFirstBillingCampaignInfoPopUp.INFO_TYPE.FIRST_BILING);
            }
            // On Android the notification check runs once, tracked by GetFinishGcmInit.
            // Registration is requested on every successful fetch, and its result arrives through
            // the handlers subscribed in OnEnable.
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                if (GoeUserStatusManager.Instance.GetFinishGcmInit() == false)
                {
                    GoogleCloudMessaging.checkForNotifications();
                    GoeUserStatusManager.Instance.SetFinishGcmInit(true);
                }
                GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            // The next step follows a fixed priority: pending campaign purchases, then battle
            // resume, then battle abort, else the normal world-map chain.
            // FinCheckTicketBonusCampaign applies the same priority once the purchases are
            // handled.
            if (GoeUserStatusManager.Instance.GetisBuyCampaignProductID().Count != 0)
            {
                StartPostCheckTicketBonusCampaign();
            }
            else if (GoeDynamicStatusManager.Instance.isBattleResume)
            {
                StartCoroutine(StartBattleResume());
            }
            else if (GoeDynamicStatusManager.Instance.isBattleAbort)
            {
                StartCoroutine(StartBattleAbort());
            }
            else
            {
                changeStageSelectState(PHASE.GET_ALWAYS_DATA);
            }
            // The quest list refresh is sent whichever branch above was taken.
            CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetQuestID);
            GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(cb);
        }
        else
        {
        }
    }

    /// <summary>
    /// Push token handler for the iPhone side. It posts the token through the same endpoint as the
    /// GCM path, and FinPostApnsDevice records success.
    /// </summary>
    public void remoteRegistrationSucceededEvent(string deviceToken)
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinPostApnsDevice);
        GalreBexVariable.Instance.PostApnsDevice(deviceToken, cb);
    }

    public void remoteRegistrationFailedEvent(string error)
    {
    }

    /// <summary>
    /// Posts the GCM registration ID as the device token. The ID is also written to the log.
    /// </summary>
    private void gcmRegistrationSucceededEvent(string registrationId)
    {
        GoeLogManager.Instance.Log("gcmRegistrationSucceededEvent: " + registrationId);
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinPostApnsDevice);
        GalreBexVariable.Instance.PostApnsDevice(registrationId, cb);
    }

    private void gcmRegistrationFailedEvent(string error)
    {
        GoeLogManager.Instance.Log("gcmRegistrationFailedEvent: " + error);
    }

    /// <summary>
    /// Builds the work queue isBuyCampaignProductIDCount from the purchased campaign product IDs
    /// for which GetAccountingCommunication returns false. IDs that return true are left out.
    /// </summary>
    private void StartPostCheckTicketBonusCampaign()
    {
        isBuyCampaignProductIDCount.Clear();
        ArrayList isBuyCampaignProductID = GoeUserStatusManager.Instance.GetisBuyCampaignProductID();
        for (int i = 0; i < isBuyCampaignProductID.Count; i++)
        {
            string productId = (string)isBuyCampaignProductID[i];
            if (!GoeUserStatusManager.Instance.GetAccountingCommunication(productId))
            {
                isBuyCampaignProductIDCount.Add(productId);
            }
        }
        // Started by name so that FinCheckTicketBonusCampaign can stop it with
        // StopCoroutine(string). In Unity that overload only stops coroutines started by name.
        StartCoroutine("PostCheckTicketBonusCampaign");
    }

    /// <summary>
    /// Sends the check for the head of the queue, then waits frame by frame until the callback
    /// clears WaitCheckTicketBonusCampaign.
    /// </summary>
    private IEnumerator PostCheckTicketBonusCampaign()
    {
        if (isBuyCampaignProductIDCount.Count > 0)
        {
            WaitCheckTicketBonusCampaign = true;
            // TicketCampaignID is taken from the first stocked campaign on every round, whichever
            // product is at the head of the queue.
            GoeDynamicStatusManager.Instance.TicketCampaignID = (int)GoeUserStatusManager.Instance.GetStockBuyCampaignID()[0];
            CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinCheckTicketBonusCampaign);
            // The integer argument 2 and the product ID at the head of the queue go to
            // CheckTicketBonusCampaign. The head is removed only in the callback.
            GalreBexVariable.Instance.CheckTicketBonusCampaign(cb, 2, (string)isBuyCampaignProductIDCount[0]);
            while (WaitCheckTicketBonusCampaign)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Runs for any error code. The head product is removed from both the stored list and the local
    /// queue, then the next product is sent, or the resume, abort or normal step is chosen as in
    /// FinGetStartGameData.
    /// </summary>
    private void FinCheckTicketBonusCampaign(GalreBex.ErrorCode eCode)
    {
        WaitCheckTicketBonusCampaign = false;
        StopCoroutine("PostCheckTicketBonusCampaign");
        GoeUserStatusManager.Instance.RemoveisBuyCampaignProductID((string)isBuyCampaignProductIDCount[0]);
        isBuyCampaignProductIDCount.RemoveAt(0);
        if (isBuyCampaignProductIDCount.Count > 0)
        {
            StartCoroutine("PostCheckTicketBonusCampaign");
        }
        else if (GoeDynamicStatusManager.Instance.isBattleResume)
        {
            StartCoroutine(StartBattleResume());
        }
        else if (GoeDynamicStatusManager.Instance.isBattleAbort)
        {
            StartCoroutine(StartBattleAbort());
        }
        else
        {
            changeStageSelectState(PHASE.GET_ALWAYS_DATA);
        }
    }

    /// <summary>
    /// Asks the server to recover an interrupted battle. On failure the local resume data is reset,
    /// both the resume and abort flags are cleared and the normal data chain continues. On success
    /// the scene named by the resume data is opened, and player and princess are loaded first only
    /// when that scene is BATTLE.
    /// </summary>
    private IEnumerator StartBattleResume()
    {
        yield return StartCoroutine(NorvaLixManager.Instance.SendBattleRecovery());
        if (GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success)
        {
            NorvaLixResume.Instance.Init();
            GoeDynamicStatusManager.Instance.isBattleResume = false;
            GoeDynamicStatusManager.Instance.isBattleAbort = false;
            changeStageSelectState(PHASE.GET_ALWAYS_DATA);
        }
        else
        {
            GoeSceneManager.SCENE resumeScene = NorvaLixResume.Instance.GetReopenScene();
            GoeDynamicStatusManager.Instance.GotoBattle = true;
            if (resumeScene == GoeSceneManager.SCENE.BATTLE)
            {
                NorvaLixManager.Instance.LoadAllPlayerAndPrincess(true);
            }
            PartyVerification.RecycleItemIcon();
            GoeSceneManager.Instance.ChangeScene(resumeScene);
            GoeAdMobManager.Instance.HideBunner();
        }
    }

    /// <summary>
    /// Reports an aborted battle, deletes the resume data for the selected slot and re-arms the
    /// limit-stage pop-up if a used time is stored, then continues with the normal data chain.
    /// </summary>
    private IEnumerator StartBattleAbort()
    {
        yield return StartCoroutine(NorvaLixManager.Instance.SendBattleAbort2(NorvaLixResume.Instance.GetBattleAbortData()));
        NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);
        if (GoeUserStatusManager.Instance.GetLimitStageUsedTime() != 0)
        {
            DrawLimitStageUsedTime = true;
        }
        changeStageSelectState(PHASE.GET_ALWAYS_DATA);
    }

    /// <summary>
    /// GET_CHARACTER_INFO is the first request of the login chain. Its callback advances to
    /// GET_FIRST_DATA.
    /// </summary>
    private void startGetCharacterInfo()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetCharacterData);
        GalreBexVariable.Instance.GetCharacterMoive(cb);
    }

    /// <summary>
    /// GET_ALWAYS_DATA starts the map BGM, rechecks patch hashes and fetches world-map data. Its
    /// callback is FinGetUserPopup, so this path moves straight on to GET_USER_DECK without the
    /// helper-list and pop-up-info requests.
    /// </summary>
    private void startGetAlwaysData()
    {
        GoeSoundManager2.Instance.PlayAssetBgm("P_BGM_MapSelect", 0.5f);
        BriterenPatchManager.Instance.CheckHashList();
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetUserPopup);
        GalreBexVariable.Instance.WorldMap(cb);
    }

    /// <summary>
    /// Success advances to GET_HELPER_LIST. That request's callback leads to GET_POPUP_INFO and
    /// then to FinGetUserPopup.
    /// </summary>
    private void FinGetStageInfo(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            changeStageSelectState(PHASE.GET_HELPER_LIST);
        }
        else
        {
        }
    }

    /// <summary>
    /// Refresh path after a resume or a return with AfterResume set. It recomputes quest clears,
    /// rank-6 notices and the premium slot list, then fetches the ticker again; ReFinGetTicker then
    /// rebuilds the event layer in UpdateResumeScene.
    /// </summary>
    private void FinReGetStageInfo(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            // A pending friend request count arms the free-ticket flag that CheckNextStageEffect
            // reads.
            if (GoeDynamicStatusManager.Instance.FriendRequstCount != 0)
            {
                GoeDynamicStatusManager.Instance.GetBattleFreeTicket = true;
            }
            CheckNewQuestClear();
            CheckOpenTechnicalBattle();
            PremiumSlotLimitTime.Clear();
            GoeDynamicStatusManager.Instance.DrawSlotLimit = false;
            GoeSlotData slotData = GoeDynamicStatusManager.Instance.SlotData;
            // Collects slots flagged for display whose limit is set (-1 means none) and at most
            // 18000 away. LimitTime is in seconds, as startPremiumSlotLimit converts it to hours,
            // so this is a five-hour window: 7200 qualifies, 20000 does not.
            foreach (GoeSlotInfo slotInfo in slotData.SlotInfos)
            {
                int limitTime = slotInfo.LimitTime;
                if (slotInfo.DisplayLimitTime == 1 && limitTime != -1 && limitTime <= 18000)
                {
                    PremiumSlotLimitTime.Add(slotInfo);
                }
            }
            RestartGetTicker();
        }
        else
        {
        }
    }

    /// <summary>
    /// GET_HELPER_LIST. The result is handled by FinGetHelperList.
    /// </summary>
    private void startGetHelperList()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetHelperList);
        GalreBexVariable.Instance.GetHelperList(cb);
    }

    private void FinGetHelperList(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            changeStageSelectState(PHASE.GET_POPUP_INFO);
        }
        else
        {
        }
    }

    /// <summary>
    /// Out-of-chain helper list refresh, used by SceneReStart. Its callback does not change the
    /// phase.
    /// </summary>
    public void startReGetHelperList()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinReGetHelperList);
        GalreBexVariable.Instance.GetHelperList(cb);
    }

    /// <summary>
    /// Runs for any error code. It clears the request flag and makes the next TapSelectBacker reset
    /// the backer list.
    /// </summary>
    private void FinReGetHelperList(GalreBex.ErrorCode eCode)
    {
        GoeDynamicStatusManager.Instance.GetHelperList = false;
        ResetHelperList = true;
    }

    /// <summary>
    /// GET_POPUP_INFO shares its success handler with the world-map request.
    /// </summary>
    private void startGetPopUpInfo()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetUserPopup);
        GalreBexVariable.Instance.GetUserPopup(cb);
    }

    private void FinGetCharacterData(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            changeStageSelectState(PHASE.GET_FIRST_DATA);
        }
    }

    /// <summary>
    /// Common success handler for the world-map and user-popup requests. It builds the help list,
    /// checks quests and rank-6 notices, optionally builds the premium slot list, sets up the event
    /// stage list and then moves to GET_USER_DECK.
    /// </summary>
    private void FinGetUserPopup(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            if (GoeDynamicStatusManager.Instance.FriendRequstCount != 0)
            {
                GoeDynamicStatusManager.Instance.GetBattleFreeTicket = true;
            }
            HelpList.StartCerateHelpList();
            CheckNewQuestClear();
            // The wait circle stays up through the deck and ticker requests.
            // WaitStartOpenEffectCheck hides it on the first entry.
            GoePopUpManager.Instance.DrawWaitCircle(true);
            CheckOpenTechnicalBattle();
            PremiumSlotLimitTime.Clear();
            // Unlike FinReGetStageInfo, this handler rebuilds the premium slot list only when the
            // server set DrawSlotLimit, and it consumes that flag.
            if (GoeDynamicStatusManager.Instance.DrawSlotLimit)
            {
                GoeDynamicStatusManager.Instance.DrawSlotLimit = false;
                GoeSlotData slotData = GoeDynamicStatusManager.Instance.SlotData;
                foreach (GoeSlotInfo slotInfo in slotData.SlotInfos)
                {
                    int limitTime = slotInfo.LimitTime;
                    if (slotInfo.DisplayLimitTime == 1 && limitTime != -1 && limitTime <= 18000)
                    {
                        PremiumSlotLimitTime.Add(slotInfo);
                    }
                }
            }
            EventStageList.SetUpEventStageList();
            changeStageSelectState(PHASE.GET_USER_DECK);
        }
        else
        {
        }
    }

    /// <summary>
    /// Stores the total friend-request count and, if that total now meets a HelpCallTimes quest
    /// (greater than or equal), requests a quest list update with no callback. A total of zero
    /// skips all of this.
    /// </summary>
    private void CheckNewQuestClear()
    {
        if (GoeDynamicStatusManager.Instance.TotalFriendRequstCount != 0)
        {
            GoeUserStatusManager.Instance.SetTotalFriendRequstCount(GoeDynamicStatusManager.Instance.TotalFriendRequstCount);
            GoeQuestAchievementManagerParamater.QuestAchievementCondition condition = GoeQuestAchievementManagerParamater.QuestAchievementCondition.HelpCallTimes;
            bool newCleared = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(condition, GoeUserStatusManager.Instance.GetTotalFriendRequstCount(), GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
            if (newCleared)
            {
                GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(null);
            }
        }
    }

    /// <summary>
    /// Rebuilds TechnicalBattleOoenNoticeList. The list holds two kinds of value: area numbers (1
    /// to MaxAreaNum) and event stage IDs. startCloseRank6 tells them apart by comparing each value
    /// with StartEventStageID.
    /// </summary>
    private void CheckOpenTechnicalBattle()
    {
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedatas");
        TechnicalBattleOoenNoticeList.Clear();
        for (int i = 0; i < GoeDynamicStatusManager.Instance.MaxAreaNum; i++)
        {
            // Each area is represented by its first stage: index i gives (i + 1) * 100 + 1, so i =
            // 2 checks stage 301.
            int intVal = (i + 1) * 100 + 1;
            // An area is announced when its first stage has both rank-6 columns set, its notice
            // has not been shown yet and the area is already in OpenUltimateBattle.
            if (tableData.GetIntFromId(intVal, "open_flg_rank6") != 0 && tableData.GetIntFromId(intVal, "open_rank6_text") != 0 && !GoeUserStatusManager.Instance.GetTechnicalBattleOoenNotice(i + 1) && GoeDynamicStatusManager.Instance.OpenUltimateBattle.IndexOf(i + 1) != -1)
            {
                TechnicalBattleOoenNoticeList.Add(i + 1);
            }
        }
        ArrayList stageEventData = GoeDynamicStatusManager.Instance.StageEventData;
        foreach (object obj in stageEventData)
        {
            Hashtable hashtable = (Hashtable)obj;
            int stageId = (int)hashtable["stage_id"];
            int eventType = (int)hashtable["event_type"];
            // Event types 1, 3 and 5 are left out, the same filter CreateEventStageIcon uses. The
            // remaining event stages need both rank-6 columns to be nonzero.
            if (stageId >= GoeUserStatusManager.Instance.StartEventStageID && eventType != 1 && eventType != 5 && eventType != 3 && tableData.GetIntFromId(stageId, "open_flg_rank6") != 0 && tableData.GetIntFromId(stageId, "open_rank6_text") != 0)
            {
                StageStatusClass.StageStatusStr stageClearData = GoeUserStatusManager.Instance.GetStageClearData(stageId);
                // An event stage whose OpenRank has reached 6 is added to OpenUltimateBattle once,
                // and it is announced if its notice has not been shown.
                if (stageClearData != null && stageClearData.OpenRank >= 6)
                {
                    if (GoeDynamicStatusManager.Instance.OpenUltimateBattle.IndexOf(stageId) == -1)
                    {
                        GoeDynamicStatusManager.Instance.OpenUltimateBattle.Add(stageId);
                    }
                    if (!GoeUserStatusManager.Instance.GetTechnicalBattleOoenNotice(stageId))
                    {
                        TechnicalBattleOoenNoticeList.Add(stageId);
                    }
                }
            }
        }
        // Sorting gives ascending order, so area numbers come before event stage IDs whenever
        // StartEventStageID is above MaxAreaNum, and the notices are shown in that order.
        TechnicalBattleOoenNoticeList.Sort();
    }

    /// <summary>
    /// Handles the review posting result. Success marks the review done, closes the prompt and
    /// opens the store page for the platform; other platforms get ZenvitiaMobileURL.
    /// </summary>
    private void FinPostReView(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            GoeUserStatusManager.Instance.SetPreReviewed();
            CloseDrawReView();
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                UnityEngine.Application.OpenURL(GoeDynamicStatusManager.Instance.GooglePlayURL);
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                UnityEngine.Application.OpenURL(GoeDynamicStatusManager.Instance.iTunesURL);
            }
            else
            {
                UnityEngine.Application.OpenURL(GoeDynamicStatusManager.Instance.ZenvitiaMobileURL);
            }
        }
        else if (eCode == GalreBex.ErrorCode.e_ReViewError)
        {
            // A review error still marks the prompt as handled and closes it, but it opens no
            // page. Any other code leaves the prompt open.
            GoeUserStatusManager.Instance.SetPreReviewed();
            CloseDrawReView();
        }
    }

    /// <summary>
    /// Success is recorded with SetFinishCheckPush(1). A failure is only logged.
    /// </summary>
    private void FinPostApnsDevice(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            GoeLogManager.Instance.Log("FinPostApnsDevice success!!");
            GoeUserStatusManager.Instance.SetFinishCheckPush(1);
        }
        else
        {
            GoeLogManager.Instance.Log("FinPostApnsDevice failed... eCode: " + eCode);
        }
    }

    /// <summary>
    /// RE_GET_FIRST_DATA uses the refetch request but the same callback as the first fetch.
    /// </summary>
    private void startReGetFirstData()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetStartGameData);
        GalreBexVariable.Instance.ReGetStartGameData(cb);
    }

    /// <summary>
    /// GET_USER_DECK, reached from FinGetUserPopup. Success advances to GET_TICKER.
    /// </summary>
    private void startGetUserDeck()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetUserDeck);
        GalreBexVariable.Instance.GetUserDeck(cb);
    }

    private void FinGetUserDeck(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            changeStageSelectState(PHASE.GET_TICKER);
        }
        else
        {
        }
    }

    /// <summary>
    /// GET_TICKER. Success advances to UPDATE_PARAM, the last step of the login chain.
    /// </summary>
    private void startGetTicker()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinGetTicker);
        GalreBexVariable.Instance.GetTicker(cb);
    }

    private void FinGetTicker(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            changeStageSelectState(PHASE.UPDATE_PARAM);
        }
    }

    /// <summary>
    /// Ticker refetch used after a resume. Its own callback leads to UpdateResumeScene instead of
    /// UPDATE_PARAM.
    /// </summary>
    private void RestartGetTicker()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(ReFinGetTicker);
        GalreBexVariable.Instance.GetTicker(cb);
    }

    private void ReFinGetTicker(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            UpdateResumeScene();
        }
    }

    /// <summary>
    /// After a deck change succeeds, player and princess are reloaded from the new deck and
    /// ChangeScene starts the battle.
    /// </summary>
    private void FinChangeCurrentDeck(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            NorvaLixManager.Instance.LoadAllPlayerAndPrincess(false);
            StartCoroutine(ChangeScene());
        }
    }

    /// <summary>
    /// SELECT_STAGE is the idle map state in which stage taps are accepted.
    /// </summary>
    private void startStageSelect()
    {
        // Clearing the battle result here means the friend-request check in CheckNextStageEffect
        // can fire only before the map first reaches SELECT_STAGE.
        GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.None;
        // Map dragging is allowed only while the menu is closed.
        if (MenuState != MENU_STATE.CLOSE)
        {
            UIScr.UpdateDragStageState(false);
        }
        else
        {
            UIScr.UpdateDragStageState(true);
        }
        // An open helper or party window is re-entered as its phase, so that
        // TapBattlePlanBackButton and the phase guards see the right state.
        if (WindowType == WINDOW_TYPE.HELPER)
        {
            changeStageSelectState(PHASE.SELECT_BACKER);
        }
        if (WindowType == WINDOW_TYPE.PARTY)
        {
            changeStageSelectState(PHASE.PARTY_INFO);
        }
        // Goto104 is a one-shot request to open stage 104's level base, as if its button had been
        // tapped.
        if (GoeDynamicStatusManager.Instance.Goto104)
        {
            GoeDynamicStatusManager.Instance.Goto104 = false;
            TapStageButton("Button104");
        }
        UIScr.CheckTutorials();
    }

    /// <summary>
    /// Centres the map on the area holding the stage to open or the saved selection.
    /// </summary>
    private void SetStartStagePotition()
    {
        GoeStageIcon stageIcon = null;
        // A stage waiting for its open effect takes priority. Otherwise the saved selection is
        // used only when it is a normal stage below StartEventStageID, and event selections leave
        // the position to CheckEventStagePosition.
        if (GoeDynamicStatusManager.Instance.OpenStageID != 0)
        {
            stageIcon = (StageIcon.StageIconTable[GoeDynamicStatusManager.Instance.OpenStageID.ToString()] as GoeStageIcon);
            StageIconBaseMoveController.SetSelectAreaID(GoeDynamicStatusManager.Instance.OpenStageID);
        }
        else if (GoeUserStatusManager.Instance.GetSelectStageID() < GoeUserStatusManager.Instance.StartEventStageID)
        {
            stageIcon = (StageIcon.StageIconTable[GoeUserStatusManager.Instance.GetSelectStageID().ToString()] as GoeStageIcon);
            StageIconBaseMoveController.SetSelectAreaID(GoeUserStatusManager.Instance.GetSelectStageID());
        }
        if (stageIcon != null)
        {
            int stageID = stageIcon.GetStageID();
            // The area index is the hundreds part minus one: stage 305 gives 305 / 100 - 1 = 2,
            // the third entry of AreaTrans. Negating that area's position moves the base so that
            // the area sits at the base's origin.
            int area = stageID / 100 - 1;
            StageIconBaseMoveController.NowArea = area;
            UnityEngine.GameObject areaObject = StageIcon.AreaTrans[area];
            UnityEngine.Vector3 localPosition = areaObject.transform.localPosition * -1f;
            StageIconBase.transform.localPosition = localPosition;
            StageIconBaseMoveController.UpdateCursorUI();
        }
    }

    /// <summary>
    /// INIT disables the menu and dragging and the colliders of every stage icon, then picks how
    /// much data to load.
    /// </summary>
    private void startInitState()
    {
        UIScr.startInitState();
        UIScr.UpdateMenuButtonState(false);
        UIScr.UpdateDragStageState(false);
        UpdateCameraSize();
        foreach (GoeStageIcon stageIcon in StageIcon.StageIconTable.Values)
        {
            stageIcon.UpdateColliderState(false);
        }
        // GameStart or ReGetStartGameData run the whole login chain from GET_CHARACTER_INFO.
        // ReGetStartGamaData, a separate flag, only refetches start data and is consumed here.
        // Otherwise only the world-map data is fetched.
        if (GoeDynamicStatusManager.Instance.GameStart || GoeDynamicStatusManager.Instance.ReGetStartGameData)
        {
            changeStageSelectState(PHASE.GET_CHARACTER_INFO);
        }
        else if (GoeDynamicStatusManager.Instance.ReGetStartGamaData)
        {
            GoeDynamicStatusManager.Instance.ReGetStartGamaData = false;
            changeStageSelectState(PHASE.RE_GET_FIRST_DATA);
        }
        else
        {
            changeStageSelectState(PHASE.GET_ALWAYS_DATA);
        }
    }

    /// <summary>
    /// Scales StageScale, and so the whole map, for the screen aspect and orientation.
    /// </summary>
    private void UpdateCameraSize()
    {
        // An aspect of 1.5 or more uses H_Scale or V_Scale unchanged. Narrower screens multiply
        // H_Scale by the UI root's manualHeight divided by 614 in landscape or 1024 in portrait;
        // for example, manualHeight 768 in landscape gives H_Scale * 1.25.
        if (GoeGenericFunction.Instance.ScreenAcpect >= 1.5f)
        {
            if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
            {
                UIScr.StageScale.transform.localScale = new UnityEngine.Vector3(H_Scale, H_Scale, H_Scale);
            }
            else
            {
                UIScr.StageScale.transform.localScale = new UnityEngine.Vector3(V_Scale, V_Scale, V_Scale);
            }
        }
        else if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            float heightScale = GoeSceneManager.Instance.uiRoot.manualHeight / 614f;
            UIScr.StageScale.transform.localScale = new UnityEngine.Vector3(H_Scale * heightScale, H_Scale * heightScale, H_Scale * heightScale);
        }
        else
        {
            float tallHeightScale = GoeSceneManager.Instance.uiRoot.manualHeight / 1024f;
            UIScr.StageScale.transform.localScale = new UnityEngine.Vector3(H_Scale * tallHeightScale, H_Scale * tallHeightScale, H_Scale * tallHeightScale);
        }
        // Avatar edge sizes are adjusted after every scale change, because the avatars are
        // children of the scaled base.
        GoeAvatarManager.Instance.AdjustAllAvatarEdgeSize();
    }

    /// <summary>
    /// Rebuilds ClearQuestList, which startQuestClear and CloseSNSPopUp consume from the front.
    /// </summary>
    private void GetClearQuestIDList()
    {
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_quests");
        ClearQuestList.Clear();
        int[] questIds = GoeQuestAchievementManagerParamater.Instance.LoadNewQuestIDList();
        if (questIds != null)
        {
            for (int i = 0; i < questIds.Length; i++)
            {
                int intVal = questIds[i];
                // A quest is kept only if mst_quests has its row and an mPopupFlag column equal to
                // 1. IDs missing from the table are dropped, and a null ID list leaves the queue
                // empty.
                if (tableData.ContainsId(intVal) && tableData.ContainsKey("mPopupFlag") && tableData.GetIntFromId(intVal, "mPopupFlag") == 1)
                {
                    ClearQuestList.Add(questIds[i]);
                }
            }
        }
    }

    /// <summary>
    /// Last step of the login chain. StartOpenEffectCheck places the map, waits for the event icons
    /// and finally calls CheckNextStageEffect.
    /// </summary>
    private void startUpdateParam()
    {
        GetClearQuestIDList();
        UIScr.FirestCheckTutorials();
        CreateModel(false);
        StartOpenEffectCheck();
        UpdateParamater();
    }

    /// <summary>
    /// Passing false loads player and princess from the current deck first. Passing true reuses
    /// avatars that are already loaded.
    /// </summary>
    public void CreateModel(bool _re)
    {
        if (!_re)
        {
            NorvaLixManager.Instance.LoadAllPlayerAndPrincess(false);
        }
        Princess = GoeAvatarManager.Instance.GetAvatar("princess", true);
        Player = GoeAvatarManager.Instance.GetAvatar("player", true);
        Princess.SetRendererLayer(8);
        Player.SetRendererLayer(8);
        PrincessSkill = Princess.GetBattleController();
        PlayerSkill = Player.GetBattleController();
        UpdateModel(false);
    }

    /// <summary>
    /// Attaches player and princess to the icon base so they scroll and scale with the map, then
    /// sets their fixed scale and facing.
    /// </summary>
    private void UpdateModel(bool isRestart)
    {
        Princess.transform.parent = StageIconBase.transform;
        Player.transform.parent = StageIconBase.transform;
        // A kinematic Rigidbody is not moved by physics, so the player stays where SetModelPos
        // puts it.
        Player.GetComponent<UnityEngine.Rigidbody>().isKinematic = true;
        float scale = 80f;
        Princess.SetScale(scale, scale, 1f);
        Player.SetScale(scale, scale, 0.7f);
        GoeGenericFunction.Instance.RotateObject(Princess.transform, 13f, 160f, 350f);
        GoeGenericFunction.Instance.RotateObject(Player.transform, 12f, 157f, 0f);
        // Normal selections put the models at the saved stage's icon, falling back to stage 101
        // when that icon is missing. Event selections are positioned by CheckEventStagePosition
        // only on restart; on first entry CreateEventStageIcon calls it once the icons exist.
        if (GoeUserStatusManager.Instance.GetSelectStageID() < GoeUserStatusManager.Instance.StartEventStageID)
        {
            GoeStageIcon stageIcon = StageIcon.StageIconTable[GoeUserStatusManager.Instance.GetSelectStageID().ToString()] as GoeStageIcon;
            if (stageIcon != null)
            {
                SetModelPos(stageIcon.transform.localPosition);
            }
            else
            {
                stageIcon = (StageIcon.StageIconTable["101"] as GoeStageIcon);
                if (stageIcon != null)
                {
                    SetModelPos(stageIcon.transform.localPosition);
                }
            }
        }
        else if (isRestart)
        {
            CheckEventStagePosition();
        }
    }

    /// <summary>
    /// Places princess and player at fixed offsets and depths from a stage position. An icon at
    /// (400, 120) puts the princess at (465, 120, -350) and the player at (535, 175, -250). A
    /// non-win result animation that is still waiting is ended first, so the models do not move
    /// mid-skill.
    /// </summary>
    private void SetModelPos(UnityEngine.Vector3 pos)
    {
        Princess.transform.localPosition = new UnityEngine.Vector3(pos.x + 65f, pos.y, -350f);
        Player.transform.localPosition = new UnityEngine.Vector3(pos.x + 135f, pos.y + 55f, -250f);
        if (WaitPlayerEndSkill)
        {
            PlayerEndSkill();
        }
    }

    /// <summary>
    /// Model creation starts only when the server listed at least one MVP boss.
    /// </summary>
    private void CreateMVPBoss()
    {
        ArrayList entryMVPBoass = GoeDynamicStatusManager.Instance.EntryMVPBoass;
        if (entryMVPBoass != null && entryMVPBoass.Count != 0)
        {
            StartCoroutine(CreateMVPBossModel(entryMVPBoass));
        }
    }

    /// <summary>
    /// Sorts every MVP boss entry into one of four queues (appearance, move, escape, dead) or skips
    /// it, creates a model for each queued boss and stores the model, battle controller and tween
    /// keyed by area. StartOpenEffectCheck follows once all are placed.
    /// </summary>
    private IEnumerator CreateMVPBossModel(ArrayList arr)
    {
        int cnt = 0;
        EffectMVPBoss.Clear();
        MVPBossList.Clear();
        MoveMVPBoss.Clear();
        DeadMVPBoss.Clear();
        EscapeMVPBoss.Clear();
        MVPBossStageID.Clear();
        while (cnt < arr.Count)
        {
            bool ModelCreate = true;
            Hashtable ht = arr[cnt] as Hashtable;
            int rTime = (int)ht["remaining_time"];
            int rHP = (int)ht["remaining_hp"];
            int AreaID = (int)ht["area_id"];
            int uid = GoeUserStatusManager.Instance.GetMVPBossAppearance(AreaID);
            // A live boss with time left whose boss_id differs from the stored one is new and gets
            // the appearance effect. The same live boss with time left moves. A live boss with no
            // time left escapes, and a boss with no HP dies, but each of those plays only once
            // (effect flag 0) and only if a boss was stored before (uid not 0). Every other entry
            // gets no model.
            if (rTime > 0 && rHP > 0 && uid != (int)ht["boss_id"])
            {
                EffectMVPBoss.Add(AreaID);
                GoeUserStatusManager.Instance.SetMVPBossAppearance(AreaID, (int)ht["boss_id"]);
            }
            else if (rHP > 0)
            {
                if (rTime > 0)
                {
                    MoveMVPBoss.Add(AreaID);
                }
                else if (GoeUserStatusManager.Instance.GetMVPBossEffect(AreaID) == 0 && uid != 0)
                {
                    GoeUserStatusManager.Instance.SetMVPBossEffect(AreaID, 1);
                    EscapeMVPBoss.Add(AreaID);
                }
                else
                {
                    ModelCreate = false;
                }
            }
            else if (GoeUserStatusManager.Instance.GetMVPBossEffect(AreaID) == 0 && uid != 0)
            {
                GoeUserStatusManager.Instance.SetMVPBossEffect(AreaID, 1);
                DeadMVPBoss.Add(AreaID);
            }
            else
            {
                ModelCreate = false;
            }
            if (!ModelCreate)
            {
                cnt++;
            }
            else
            {
                // The model is created from the asset bundle only if no avatar named map_kame can
                // be obtained.
                BriterenAvatar ava = GoeAvatarManager.Instance.GetAvatar("map_kame", true);
                if (ava == null)
                {
                    yield return StartCoroutine(GoeAvatarManager.Instance.CreateAssetBundleAvatar(base.gameObject, "map_kame", "P_Map_MagmaTortoise_01", base.transform.position, base.transform.rotation, true));
                    ava = GoeAvatarManager.Instance.GetAvatar("map_kame", true);
                }
                ava.SetRendererLayer(8);
                ava.myTransform.parent = StageIconBase.transform;
                // A boss seen for the first time (no stored uid, or a different boss_id) gets a
                // random stage in its area: area 3 with stage_num 8 picks 301 to 308, since
                // Random.Range excludes its upper bound. The choice and a cleared effect flag are
                // saved. A known boss returns to its saved stage.
                if (uid == 0 || uid != (int)ht["boss_id"])
                {
                    int StageNum = GoeDataTableManager.Instance.GetIntFromLabel("areadata", AreaID, "stage_num");
                    int StageID = UnityEngine.Random.Range(1, StageNum + 1);
                    GoeStageIcon Icon = StageIcon.StageIconTable[(AreaID * 100 + StageID).ToString()] as GoeStageIcon;
                    ava.transform.localPosition = new UnityEngine.Vector3(Icon.transform.localPosition.x, Icon.transform.localPosition.y, MVPBossZPos);
                    GoeUserStatusManager.Instance.SetMVPBossPosition(AreaID, StageID);
                    GoeUserStatusManager.Instance.SetMVPBossEffect(AreaID, 0);
                    MVPBossStageID.Add(AreaID * 100 + StageID);
                }
                else
                {
                    int StageID = GoeUserStatusManager.Instance.GetMVPBossPosition(AreaID);
                    GoeStageIcon Icon = StageIcon.StageIconTable[(AreaID * 100 + StageID).ToString()] as GoeStageIcon;
                    ava.transform.localPosition = new UnityEngine.Vector3(Icon.transform.localPosition.x, Icon.transform.localPosition.y, MVPBossZPos);
                }
                ava.SetScale(100f);
                GoeGenericFunction.Instance.RotateObject(ava.transform, 15f, 227f, 16f);
                // The tween is added disabled and is used only by MoveMVPBossFunction for the
                // step-by-step walk.
                TweenPosition tPos = ava.gameObject.AddComponent<TweenPosition>();
                tPos.enabled = false;
                MVPBossList[AreaID] = ava;
                MVPBossSkill[AreaID] = ava.GetBattleController();
                MVPBossTween[AreaID] = tPos;
                cnt++;
            }
        }
        // Routes are decided after every model exists. Each DecisionMVPBossMove stores its route
        // and already saves the boss's final stage.
        if (MoveMVPBoss.Count != 0)
        {
            MoveStageIDList.Clear();
            MVPDirection.Clear();
            int i = 0;
            while (i < MoveMVPBoss.Count)
            {
                DecisionMVPBossMove((int)MoveMVPBoss[i]);
                i++;
            }
        }
        StartOpenEffectCheck();
    }

    /// <summary>
    /// Treasure-ship events are types 3 and 5 whose stage_id lies below StartEventStageID, so the
    /// area can be read from the ID with / 100.
    /// </summary>
    private void CreateTreasureShip()
    {
        ArrayList arrayList = new ArrayList();
        ArrayList stageEventData = GoeDynamicStatusManager.Instance.StageEventData;
        foreach (object obj in stageEventData)
        {
            Hashtable hashtable = (Hashtable)obj;
            int stageId = (int)hashtable["stage_id"];
            int eventType = (int)hashtable["event_type"];
            if (stageId < GoeUserStatusManager.Instance.StartEventStageID && (eventType == 3 || eventType == 5))
            {
                arrayList.Add(stageId);
            }
        }
        StartCoroutine(CreateTreasureShipModel(arrayList));
    }

    /// <summary>
    /// Places one ship model per ship event in an open area and records which map stage holds it in
    /// TreasureEventID (map stage to event ID). A ship already on the map is moved to a new stage
    /// on scene entry; a new ship is dropped on a random free stage.
    /// </summary>
    private IEnumerator CreateTreasureShipModel(ArrayList arr)
    {
        int cnt = 0;
        ArrayList AreaDList = new ArrayList();
        ArrayList StageIDList = new ArrayList();
        TreasureShipList.Clear();
        TreasureShipTween.Clear();
        MoveTreasureShip.Clear();
        MoveShipStageIDList.Clear();
        TreasureShipStageID.Clear();
        EventStageID.Clear();
        TreasureEventID.Clear();
        GoeTableData sdata = GoeDataTableManager.Instance.GetTableData("stagedatas");
        GoeTableData adata = GoeDataTableManager.Instance.GetTableData("areadata");
        while (cnt < arr.Count)
        {
            bool ModelCreate = false;
            int ID = (int)arr[cnt];
            int AreaID = ID / 100;
            // Ships in areas that are not open yet, or beyond MaxAreaNum, are skipped without a
            // model.
            if (GoeDynamicStatusManager.Instance.OpenAreaList.IndexOf(AreaID) == -1 || AreaID > GoeDynamicStatusManager.Instance.MaxAreaNum)
            {
                cnt++;
            }
            else
            {
                // Any ship that is shown turns on the event button's campaign mark.
                DraeEventInfoMark = true;
                BriterenAvatar ava = GoeAvatarManager.Instance.GetAvatar("map_treasure_ship" + ID, true);
                // If no avatar is cached, the ship is new: its model name comes from stagedatas,
                // and a missing row or a name that is none or empty skips it with an error log.
                if (ava == null)
                {
                    string ModelName = string.Empty;
                    if (sdata.ContainsId(ID))
                    {
                        ModelName = sdata.GetStringFromId(ID, "event_stage_model_name");
                        if (ModelName != "none" && !string.IsNullOrEmpty(ModelName))
                        {
                            yield return StartCoroutine(GoeAvatarManager.Instance.CreateAssetBundleAvatar(base.gameObject, "map_treasure_ship" + ID, ModelName, base.transform.position, base.transform.rotation, true));
                        }
                        else
                        {
                            cnt++;
                            UnityEngine.Debug.LogError("Non Area Treasure Ship Model Name!!");
                            continue;
                        }
                    }
                    else
                    {
                        cnt++;
                        UnityEngine.Debug.LogError("Not Area Treasure Ship stagedatas!!");
                        continue;
                    }
                    ava = GoeAvatarManager.Instance.GetAvatar("map_treasure_ship" + ID, true);
                    ModelCreate = true;
                }
                ava.SetRendererLayer(8);
                ava.myTransform.parent = StageIconBase.transform;
                // A new ship gets a random stage in its area, avoiding OpenStageID's stage and
                // stages that already hold a ship. Area 1 starts at stage 4, so with stage_num 10
                // it picks 104 to 110.
                if (ModelCreate)
                {
                    int StageNum = adata.GetIntFromId(AreaID, "stage_num");
                    int StageID;
                    for (;;)
                    {
                        if (AreaID == 1)
                        {
                            StageID = UnityEngine.Random.Range(4, StageNum + 1);
                        }
                        else
                        {
                            StageID = UnityEngine.Random.Range(1, StageNum + 1);
                        }
                        if (GoeDynamicStatusManager.Instance.OpenStageID != AreaID * 100 + StageID)
                        {
                            if (!TreasureEventID.ContainsKey(AreaID * 100 + StageID))
                            {
                                break;
                            }
                        }
                    }
                    GoeStageIcon Icon = StageIcon.StageIconTable[(AreaID * 100 + StageID).ToString()] as GoeStageIcon;
                    // Ships sit 100 units to the right of their stage icon, at depth
                    // TreasureShipZPos. DecisionTreasureShipMove uses the same offset for its
                    // route.
                    ava.transform.localPosition = new UnityEngine.Vector3(Icon.transform.localPosition.x + 100f, Icon.transform.localPosition.y, TreasureShipZPos);
                    GoeUserStatusManager.Instance.SetTreasureShipPosition(ID, AreaID * 100 + StageID);
                    TreasureShipStageID.Add(AreaID * 100 + StageID);
                    TreasureEventID[AreaID * 100 + StageID] = ID;
                }
                else
                {
                    // An existing ship is first placed at its saved stage. On scene entry it is
                    // queued to move, with its area and start stage in parallel lists; otherwise
                    // it stays there and is registered at that stage.
                    int BeforeID = GoeUserStatusManager.Instance.GetTreasureShipPosition(ID);
                    GoeStageIcon BeforeIcon = StageIcon.StageIconTable[BeforeID.ToString()] as GoeStageIcon;
                    ava.transform.localPosition = new UnityEngine.Vector3(BeforeIcon.transform.localPosition.x + 100f, BeforeIcon.transform.localPosition.y, TreasureShipZPos);
                    if (isSceneInit)
                    {
                        MoveTreasureShip.Add(ID);
                        AreaDList.Add(AreaID);
                        StageIDList.Add(BeforeID);
                    }
                    else
                    {
                        TreasureShipStageID.Add(BeforeID);
                        TreasureEventID[BeforeID] = ID;
                    }
                }
                ava.SetScale(100f);
                GoeGenericFunction.Instance.RotateObject(ava.transform, 15f, 227f, 16f);
                TweenPosition tPos = ava.gameObject.AddComponent<TweenPosition>();
                tPos.enabled = false;
                // The ship's area is registered as an event entry keyed by area number, and the
                // area's own transform serves as its icon.
                EventStageIcon[AreaID] = StageIcon.AreaTrans[AreaID - 1];
                EventStageID.Add(AreaID);
                EventStageIDList.Add(AreaID);
                TreasureShipList[ID] = ava;
                TreasureShipTween[ID] = tPos;
                cnt++;
            }
        }
        // Routes are decided once all ships are placed. MaxMoveTreasureShipCount is reset first,
        // so it ends as the longest route.
        if (MoveTreasureShip.Count != 0)
        {
            MaxMoveTreasureShipCount = 0;
            int i = 0;
            while (i < MoveTreasureShip.Count)
            {
                DecisionTreasureShipMove((int)AreaDList[i], (int)MoveTreasureShip[i], (int)StageIDList[i]);
                i++;
            }
        }
        // On scene entry the open-effect check follows. On any other call the event icons are
        // built instead.
        if (isSceneInit)
        {
            StartOpenEffectCheck();
        }
        else
        {
            StartCoroutine(CreateEventStageIcon());
        }
    }

    /// <summary>
    /// Refreshes the header labels and menu badges from the user and dynamic status managers.
    /// </summary>
    public void UpdateParamater()
    {
        GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
        UserName.text = GoeUserStatusManager.Instance.getUserName();
        UserGold.text = GoeUserStatusManager.Instance.GetGold().ToString();
        FreeTicket.text = playerCharacterInfo.charaAtk.ToString();
        ChargedTicket.text = playerCharacterInfo.charaHp.ToString();
        CharaIcon.SetLevel(GoeUserStatusManager.Instance.GetLevel());
        CharaIcon.SetIconJob(GoeUserStatusManager.Instance.GetJobID(), false);
        // The news badge is hidden when there are no new items, and otherwise shows the count.
        if (GoeDynamicStatusManager.Instance.NewNewsCount == 0)
        {
            NewInfoLabel.text = string.Empty;
            NewInfoSprite.enabled = false;
        }
        else
        {
            NewInfoLabel.text = GoeDynamicStatusManager.Instance.NewNewsCount.ToString();
            NewInfoSprite.enabled = true;
        }
        NewTicketSprite.enabled = GoeDynamicStatusManager.Instance.SlotData.GetPresentEnableFlag();
        // When the slot campaign is off, a set slot campaign icon flag is reset to 0, so the menu
        // badge below can show again for the next campaign.
        if (GoeDynamicStatusManager.Instance.SlotData.GetSlotCampaignFlag())
        {
            SlotCampaignSlotSprite.enabled = true;
        }
        else
        {
            SlotCampaignSlotSprite.enabled = false;
            if (GoeUserStatusManager.Instance.GetSlotEventCampaignIconFlg() == 1)
            {
                GoeUserStatusManager.Instance.SetSlotEventCampaignIconFlg(0);
            }
        }
        SlotCampaignMenuSprite.enabled = false;
        // The menu campaign badge is on if any of the item, skill or member upgrade discounts, or
        // the slot campaign, is active while its matching icon flag is still 0.
        if ((GoeDynamicStatusManager.Instance.ItemUpGradeCostOff && GoeUserStatusManager.Instance.GetItemUpgradeCampaignIconFlg() == 0) || (GoeDynamicStatusManager.Instance.SkillUpGradeCostOff && GoeUserStatusManager.Instance.GetSkillUpgradeCampaignIconFlg() == 0) || (GoeDynamicStatusManager.Instance.MemberUpGradeCostOff && GoeUserStatusManager.Instance.GetMemberUpgradeCampaignIconFlg() == 0) || (GoeDynamicStatusManager.Instance.SlotData.GetSlotCampaignFlag() && GoeUserStatusManager.Instance.GetSlotEventCampaignIconFlg() == 0))
        {
            SlotCampaignMenuSprite.enabled = true;
        }
        UIScr.UpdateUpgradeCampaignIcon();
    }

    /// <summary>
    /// Single entry to the map placement and open-effect step. Both startUpdateParam and the MVP
    /// and ship model builders call it.
    /// </summary>
    private void StartOpenEffectCheck()
    {
        StartCoroutine(WaitStartOpenEffectCheck());
    }

    private IEnumerator WaitStartOpenEffectCheck()
    {
        // This is set before InitStageIcon starts CreateEventStageIcon. That coroutine runs
        // synchronously up to its first yield and clears the flag when it finishes, so setting the
        // flag afterwards could undo a completion and stall the wait below.
        WaitCreateEventStage = true;
        SetStartStagePotition();
        InitStageIcon();
        // Waits until the patch manager reports no downloads in progress, then until the event
        // icons exist.
        while (BriterenPatchManager.Instance.GetProgressCount() > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        while (WaitCreateEventStage)
        {
            yield return new WaitForEndOfFrame();
        }
        if (GoeOptionSettings.Instance.GetOptionRSS())
        {
            UIScr.UpdateRSSState(true);
            UIScr.StartRSS();
        }
        else
        {
            UIScr.UpdateRSSState(false);
        }
        // Only the first pass after SceneInit hides the wait circle and fades in. It waits 0.05 s
        // less than FadeTime before enabling the buttons.
        if (isSceneInit)
        {
            isSceneInit = false;
            GoePopUpManager.Instance.DrawWaitCircle(false);
            GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
            yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime - 0.05f);
        }
        UIScr.ButtonList[UIScr.MenuButtonIndex].enabled = true;
        UIScr.ButtonList[UIScr.TickeBtuttonIndex].enabled = true;
        // The menu and ticket buttons are enabled before the pop-up and effect chain starts.
        CheckNextStageEffect();
    }

    /// <summary>
    /// Passing false still shows the icon while any character help preview remains unviewed.
    /// </summary>
    public void UpadteHelpButtonCampaignIcon(bool _state)
    {
        if (!_state && !GoeUserStatusManager.Instance.AllViewedCharacterHelpPreView())
        {
            _state = true;
        }
        UIScr.HelpButtonCampaignIcon.enabled = _state;
    }

    /// <summary>
    /// Hides the icons that must not be seen yet, then starts building the event icons and passes
    /// the area GUI to the move controller.
    /// </summary>
    private void InitStageIcon()
    {
        Hashtable hashtable = GoeUserStatusManager.Instance.GetAllStageClearData();
        foreach (StageStatusClass.StageStatusStr stageStatusStr in hashtable.Values)
        {
            GoeStageIcon stageIcon = StageIcon.StageIconTable[stageStatusStr.StageID.ToString()] as GoeStageIcon;
            if (stageIcon != null)
            {
                // The stage awaiting its open effect is hidden, as are unopened stages and open
                // stages in areas beyond MaxAreaNum.
                if (stageStatusStr.StageID == GoeDynamicStatusManager.Instance.OpenStageID)
                {
                    stageIcon.EraseIcon();
                }
                else if (!stageStatusStr.Open)
                {
                    stageIcon.EraseIcon();
                }
                else if (stageStatusStr.Open && stageStatusStr.StageID / 100 > GoeDynamicStatusManager.Instance.MaxAreaNum)
                {
                    stageIcon.EraseIcon();
                }
            }
        }
        // The event icons are built asynchronously; SetAreaGUI runs straight away without waiting
        // for them.
        StartCoroutine(CreateEventStageIcon());
        StageIconBaseMoveController.SetAreaGUI(StageIcon, IconBaseTween);
    }

    /// <summary>
    /// Decides whether an event stage gets its own map icon, and also records weekday-bound stages.
    /// </summary>
    private bool CheckCreateEventIcon(int ID, int type, Hashtable stage, int stageId)
    {
        // Every entry that reaches here must carry weekday: unboxing a missing value throws before
        // the type is even checked.
        int weekday = (int)stage["weekday"];
        // Types 2, 7, 8 and 9 always get an icon, and so do types 6 and 4 with a weekday of 0 or
        // less.
        if (type == 2 || type == 7 || type == 8 || type == 9)
        {
            return true;
        }
        if (type == 6 || type == 4)
        {
            if (weekday <= 0)
            {
                return true;
            }
            GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedatas");
            string modelName = string.Empty;
            if (tableData.ContainsId(stageId))
            {
                modelName = tableData.GetStringFromId(stageId, "event_stage_model_name");
            }
            // Weekday-bound type 6 goes to the weak list and type 4 to the limit list, each with
            // its weekday, and the last one processed sets WeakStageWeak or LimitStageWeak. Such a
            // stage gets an icon only when it has a model name.
            if (type == 6)
            {
                WeakStageIDList.Add(ID);
            }
            else
            {
                LimitStageIDList.Add(ID);
            }
            if (type == 6)
            {
                WeakStageWeak = weekday;
            }
            else
            {
                LimitStageWeak = weekday;
            }
            if (!string.IsNullOrEmpty(modelName) && modelName != "none")
            {
                return true;
            }
            return false;
        }
        // All other types get no icon.
        return false;
    }

    /// <summary>
    /// Builds the event stage icons from StageEventData, places them in slots ordered by event_sort
    /// and sets up the event GUI, then clears WaitCreateEventStage. It may wait on asset loads, so
    /// callers poll that flag.
    /// </summary>
    private IEnumerator CreateEventStageIcon()
    {
        ArrayList Arr = GoeDynamicStatusManager.Instance.StageEventData;
        int EventStagePosCnt = 0;
        List<GoeStageSelectVariable.GoeEventStagePointInfo> ListInfo = new List<GoeStageSelectVariable.GoeEventStagePointInfo>();
        ListInfo.Clear();
        GoeTableData sdata = GoeDataTableManager.Instance.GetTableData("stagedatas");
        if (Arr != null && Arr.Count > 0)
        {
            string assetPath = string.Empty;
            Hashtable EventIDList = new Hashtable();
            ArrayList SortIDList = new ArrayList();
            Hashtable StageSortID = new Hashtable();
            // The weak and limit lists are rebuilt here because CheckCreateEventIcon fills them.
            WeakStageIDList.Clear();
            LimitStageIDList.Clear();
            foreach (object obj in Arr)
            {
                Hashtable stage = (Hashtable)obj;
                int ID = (int)stage["stage_id"];
                int type = (int)stage["event_type"];
                // Only event-range stages outside types 1, 3 and 5 are considered. A type 4 stage
                // turns the event mark on even when it gets no icon.
                if (ID >= GoeUserStatusManager.Instance.StartEventStageID && type != 1 && type != 5 && type != 3)
                {
                    if (type == 4)
                    {
                        DraeEventInfoMark = true;
                    }
                    // CheckCreateEventIcon fills the weak and limit lists, so it runs for every
                    // candidate even when no icon follows.
                    bool CreateModel = CheckCreateEventIcon(ID, type, stage, ID);
                    if (CreateModel)
                    {
                        int week = (int)stage["weekday"];
                        // WeakStageTopID and LimitStageTopID keep the last ID of each type that
                        // received an icon. CheckEventStagePosition and the list buttons use it to
                        // stand for the whole group.
                        if (type == 6)
                        {
                            WeakStageTopID = ID;
                        }
                        if (type == 4)
                        {
                            LimitStageTopID = ID;
                        }
                        ArrayList SortID = null;
                        // Stages are grouped by their event_sort value; each distinct value later
                        // becomes one slot on the map.
                        int EventSort = sdata.GetIntFromId(ID, "event_sort");
                        if (SortIDList.IndexOf(sdata.GetIntFromId(ID, "event_sort")) == -1)
                        {
                            SortIDList.Add(sdata.GetIntFromId(ID, "event_sort"));
                        }
                        if (EventIDList.ContainsKey(sdata.GetIntFromId(ID, "event_sort")))
                        {
                            SortID = (EventIDList[sdata.GetIntFromId(ID, "event_sort")] as ArrayList);
                        }
                        else
                        {
                            SortID = new ArrayList();
                        }
                        SortID.Add(ID);
                        EventIDList[sdata.GetIntFromId(ID, "event_sort")] = SortID;
                        assetPath = "P_EventStage:EventStage_" + ID;
                        // Each icon prefab is loaded from the asset bundle named EventStage_ plus
                        // the stage ID.
                        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(base.gameObject, assetPath, false));
                        UnityEngine.GameObject Prefab = BriterenPatchManager.Instance.GetAssetBundleObject(base.gameObject, assetPath) as UnityEngine.GameObject;
                        UnityEngine.GameObject EventIcon = UnityEngine.Object.Instantiate(Prefab);
                        EventIcon.transform.parent = StageIcon.EventBase.transform;
                        EventIcon.transform.localScale = UnityEngine.Vector3.one;
                        // The icon is parked at y = -5000 and kept inactive until every icon
                        // exists; the placement loop below moves it into its slot.
                        EventIcon.transform.localPosition = new UnityEngine.Vector3(0f, -5000f, 0f);
                        EventIcon.SetActiveRecursively(false);
                        GoeStageIcon Icon = EventIcon.GetComponent<GoeStageIcon>();
                        if (Icon != null)
                        {
                            assetPath = string.Empty;
                            if (sdata.ContainsId(ID))
                            {
                                assetPath = sdata.GetStringFromId(ID, "event_stage_model_name");
                            }
                            // An optional 3D model is loaded into EventModelBase, scaled 300 for
                            // type 4 and 200 otherwise. Only stages with a model are added to
                            // ListInfo.
                            if (!string.IsNullOrEmpty(assetPath) && assetPath != "none" && Icon.EventModelBase != null)
                            {
                                yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(base.gameObject, assetPath, false));
                                EventIcon.transform.localPosition = UnityEngine.Vector3.zero;
                                Prefab = (BriterenPatchManager.Instance.GetAssetBundleObject(base.gameObject, assetPath) as UnityEngine.GameObject);
                                UnityEngine.GameObject EventModel = UnityEngine.Object.Instantiate(Prefab);
                                EventModel.transform.parent = Icon.EventModelBase.transform;
                                if (type == 4)
                                {
                                    EventModel.transform.localScale = new UnityEngine.Vector3(300f, 300f, 1f);
                                }
                                else
                                {
                                    EventModel.transform.localScale = new UnityEngine.Vector3(200f, 200f, 1f);
                                }
                                EventModel.transform.localPosition = UnityEngine.Vector3.zero;
                                EventIcon.transform.localPosition = new UnityEngine.Vector3(0f, -5000f, 0f);
                                GoeStageSelectVariable.GoeEventStagePointInfo Info = new GoeStageSelectVariable.GoeEventStagePointInfo();
                                Info.Id = ID;
                                Info.sortId = sdata.GetIntFromId(ID, "event_sort");
                                ListInfo.Add(Info);
                                Icon.AreaIconController.Model = EventModel;
                            }
                            // The icon's UI atlas is loaded by the name the icon itself carries.
                            assetPath = Icon.AtlasName;
                            yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(base.gameObject, assetPath, false));
                            UnityEngine.GameObject AtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(base.gameObject, assetPath) as UnityEngine.GameObject;
                            UIAtlas Atlas = AtlasPrefab.GetComponent<UIAtlas>();
                            Icon.SetUIAtlas(Atlas);
                            // When the icon has an item info anchor, the item info object's
                            // ObjectList is appended after the icon's own entries, so the area
                            // icon controller drives both. For example, 3 entries plus 2 give a
                            // list of 5.
                            if (Icon.ItemInfoTra != null)
                            {
                                UnityEngine.GameObject ItemInfoObject = UnityEngine.Object.Instantiate(ItemInfo);
                                ItemInfoObject.transform.parent = Icon.ItemInfoTra;
                                ItemInfoObject.transform.localScale = new UnityEngine.Vector3(0.5f, 0.5f, 1f);
                                ItemInfoObject.transform.localPosition = UnityEngine.Vector3.zero;
                                ItemInfoObject.transform.localEulerAngles = new UnityEngine.Vector3(0f, 0f, 12f);
                                GoeEventItemInfo eventItemInfo = ItemInfoObject.GetComponent<GoeEventItemInfo>();
                                UnityEngine.Transform[] mergedArray = new UnityEngine.Transform[Icon.AreaIconController.ObjectList.Length + eventItemInfo.ObjectList.Length];
                                Array.Copy(Icon.AreaIconController.ObjectList, mergedArray, Icon.AreaIconController.ObjectList.Length);
                                Array.Copy(eventItemInfo.ObjectList, 0, mergedArray, Icon.AreaIconController.ObjectList.Length, eventItemInfo.ObjectList.Length);
                                Icon.AreaIconController.ObjectList = new UnityEngine.Transform[mergedArray.Length];
                                Array.Copy(mergedArray, Icon.AreaIconController.ObjectList, mergedArray.Length);
                                mergedArray = null;
                                eventItemInfo.SetItemIcon(ID);
                            }
                            Icon.gameObject.SetActiveRecursively(false);
                            // The icon is registered under its stage ID in EventStageIcon,
                            // EventStageIconTable and EventStageID, and in DstroyEventList, which
                            // UpdateResumeScene destroys on rebuild.
                            EventStageIcon[ID] = EventIcon;
                            StageSortID[EventSort] = ID;
                            DstroyEventList.Add(EventIcon);
                            StageIcon.EventStageIconTable[ID.ToString()] = Icon;
                            EventStageID.Add(ID);
                            // A time-limit object is attached only to types 2, 7, 8 and 9, and
                            // only when the event data has time_limit. It sits at a fixed offset
                            // from the icon's stand point, or from the icon itself.
                            if (type == 2 || type == 7 || type == 8 || type == 9)
                            {
                                if (stage.ContainsKey("time_limit"))
                                {
                                    UnityEngine.GameObject TimeLimitObject = UnityEngine.Object.Instantiate(TimeLimitPrefab);
                                    TimeLimitObject.transform.parent = Icon.transform;
                                    TimeLimitObject.transform.localScale = new UnityEngine.Vector3(1.5f, 1.5f, 1f);
                                    if (Icon.StandPoint != null)
                                    {
                                        TimeLimitObject.transform.localPosition = Icon.StandPoint.transform.localPosition + new UnityEngine.Vector3(80f, 230f, -120f);
                                    }
                                    else
                                    {
                                        TimeLimitObject.transform.localPosition = new UnityEngine.Vector3(80f, 230f, -120f);
                                    }
                                    int TimeLimit = (int)stage["time_limit"];
                                    int MaxTime = 60;
                                    if (stage.ContainsKey("event_playtime"))
                                    {
                                        MaxTime = (int)stage["event_playtime"];
                                    }
                                    GoeTimeLimit TimeLimitScr = TimeLimitObject.GetComponent<GoeTimeLimit>();
                                }
                            }
                        }
                    }
                }
            }
            // Sorted sort values map to slots: values {30, 10, 10} give the list [10, 30], so both
            // sort-10 stages go to EventAreaTrans[0] and the sort-30 stage to slot 1. Icons in one
            // group share a position, with y forced to 0.
            SortIDList.Sort();
            for (int i = 0; i < SortIDList.Count; i++)
            {
                int SortList = (int)SortIDList[i];
                ArrayList eID = (ArrayList)EventIDList[SortList];
                for (int j = 0; j < eID.Count; j++)
                {
                    UnityEngine.GameObject Icon = (UnityEngine.GameObject)EventStageIcon[eID[j]];
                    UnityEngine.Vector3 Pos = StageIcon.EventAreaTrans[i].transform.localPosition;
                    Pos.y = 0f;
                    Icon.transform.localPosition = Pos;
                    Icon.SetActiveRecursively(true);
                    GoeStageIcon Scr = Icon.GetComponent<GoeStageIcon>();
                    Scr.UpdateEventEffect(true);
                }
            }
            // ListInfo is ordered by sortId and appended to EventStageIDList, which the move
            // controller uses as the event order.
            ListInfo.Sort(delegate(GoeStageSelectVariable.GoeEventStagePointInfo c1, GoeStageSelectVariable.GoeEventStagePointInfo c2)
            {
                return c1.sortId - c2.sortId;
            });
            foreach (object obj2 in ListInfo)
            {
                GoeStageSelectVariable.GoeEventStagePointInfo listInfo = (GoeStageSelectVariable.GoeEventStagePointInfo)obj2;
                EventStageIDList.Add(listInfo.Id);
            }
            // The slot count, one per distinct event_sort, is passed to SetEventGUI.
            EventStagePosCnt = SortIDList.Count;
        }
        // The models are placed now, because an event-stage selection needs the icons to exist.
        CheckEventStagePosition();
        UIScr.SetEventButton(EventStageID);
        StageIconBaseMoveController.SetEventGUI(EventStageIcon, EventStageIDList, EventStagePosCnt);
        // Releases WaitStartOpenEffectCheck and WaitCreateEventStageIcon.
        WaitCreateEventStage = false;
        if (DraeEventInfoMark)
        {
            UIScr.EventButtonCampaignIcon.enabled = true;
        }
        else
        {
            UIScr.EventButtonCampaignIcon.enabled = false;
        }
        if (GoeDynamicStatusManager.Instance.DrawCaptureInformationMark)
        {
            UpadteHelpButtonCampaignIcon(true);
        }
        else
        {
            UpadteHelpButtonCampaignIcon(false);
        }
        // The ship counter shows how many treasure-ship avatars CreateTreasureShipModel placed.
        if (TreasureShipList != null && TreasureShipList.Count > 0)
        {
            UIScr.TreasureShipIcon.enabled = true;
            UIScr.TreasureShipLabel.enabled = true;
            UIScr.TreasureShipLabel.text = TreasureShipList.Count.ToString();
        }
        else
        {
            UIScr.TreasureShipIcon.enabled = false;
            UIScr.TreasureShipLabel.enabled = false;
        }
        yield break;
    }

    /// <summary>
    /// For a saved selection in the event range, scrolls the map to that event icon and stands the
    /// models on it. Normal selections are not handled here.
    /// </summary>
    private void CheckEventStagePosition()
    {
        if (GoeUserStatusManager.Instance.GetSelectStageID() >= GoeUserStatusManager.Instance.StartEventStageID)
        {
            if (EventStageID.IndexOf(GoeUserStatusManager.Instance.GetSelectStageID()) != -1 || WeakStageIDList.IndexOf(GoeUserStatusManager.Instance.GetSelectStageID()) != -1 || LimitStageIDList.IndexOf(GoeUserStatusManager.Instance.GetSelectStageID()) != -1)
            {
                int stageId = GoeUserStatusManager.Instance.GetSelectStageID();
                // Weak-list and limit-list stages share one icon, the group's top ID.
                if (WeakStageIDList.IndexOf(GoeUserStatusManager.Instance.GetSelectStageID()) != -1)
                {
                    stageId = WeakStageTopID;
                }
                if (LimitStageIDList.IndexOf(GoeUserStatusManager.Instance.GetSelectStageID()) != -1)
                {
                    stageId = LimitStageTopID;
                }
                UnityEngine.GameObject eventIcon = (UnityEngine.GameObject)EventStageIcon[stageId];
                if (eventIcon != null)
                {
                    bool hasStandPoint = false;
                    GoeStageIcon stageIcon = eventIcon.GetComponent<GoeStageIcon>();
                    if (stageIcon != null && stageIcon.StandPoint != null)
                    {
                        hasStandPoint = true;
                    }
                    UnityEngine.Vector3 localPosition = eventIcon.transform.localPosition;
                    // The event area is read from the icon's x position: x 2500 gives (int)(2500 /
                    // 1200) = 2. The base then shifts to -x at a fixed y of -70.
                    int eventArea = (int)(localPosition.x / 1200f);
                    StageIconBaseMoveController.NowArea = eventArea;
                    StageIconBaseMoveController.SetSelectEventAreaID(eventArea);
                    StageIconBase.transform.localPosition = new UnityEngine.Vector3(localPosition.x * -1f, -70f, 0f);
                    if (hasStandPoint)
                    {
                        // With a stand point, the models stand at the icon position plus the stand
                        // point's offset; without one, at the icon itself.
                        SetModelPos(eventIcon.transform.localPosition + stageIcon.StandPoint.transform.localPosition);
                    }
                    else
                    {
                        SetModelPos(localPosition);
                    }
                }
                else
                {
                    SetModelPos(UnityEngine.Vector3.zero);
                }
            }
            else
            {
                // An event selection that has no icon falls back to stage 101 and its area, as on
                // a first start.
                GoeStageIcon stageIcon = StageIcon.StageIconTable["101"] as GoeStageIcon;
                StageIconBaseMoveController.SetSelectAreaID(101);
                int stageID = stageIcon.GetStageID();
                int area = stageID / 100 - 1;
                StageIconBaseMoveController.NowArea = area;
                StageIconBaseMoveController.SetSelectAreaID(101);
                UnityEngine.GameObject areaObject = StageIcon.AreaTrans[area];
                UnityEngine.Vector3 areaPosition = areaObject.transform.localPosition * -1f;
                StageIconBase.transform.localPosition = areaPosition;
                SetModelPos(stageIcon.transform.localPosition);
            }
        }
    }

    /// <summary>
    /// FIRST_OPEN_STAGE marks the first-play effect and queues opening stage 101 as an area
    /// opening, then enters OPEN_STAGE.
    /// </summary>
    private void startFirstOpenStage()
    {
        GoeUserStatusManager.Instance.SetFirstPlayEffect();
        GoeDynamicStatusManager.Instance.OpenStageID = 101;
        GoeDynamicStatusManager.Instance.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.AREA;
        GoeDynamicStatusManager.Instance.NextArea = 1;
        changeStageSelectState(PHASE.OPEN_STAGE);
    }

    /// <summary>
    /// Plays the opening effect selected by OpenStageType.
    /// </summary>
    private void startOpenStage()
    {
        // This does not return: the result animation starts and the open effect below continues in
        // parallel.
        if (ResultEffect)
        {
            changeStageSelectState(PHASE.RESULT_EFFECT);
        }
        UIScr.UpdateMenuButtonState(false);
        UIScr.UpdateDragStageState(false);
        // LEVEL opens the level base with its start animation and calls CheckNextStageEffect again
        // after 1 s. OpenStageType is cleared first, so that call moves past OPEN_STAGE.
        if (GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.LEVEL)
        {
            LevelState = MENU_STATE.OPEN;
            UIScr.UpdateLevelBase();
            UIScr.OpenLevelBase(true);
            UIScr.OpenLevelBaseStart(true);
            GoeDynamicStatusManager.Instance.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE;
            base.Invoke("CheckNextStageEffect", 1f);
        }
        else if (GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.RANK6)
        {
            // RANK6 sets the battle type for the stage chosen by startCloseRank6, moves the models
            // to it, and runs EfffectMoveLevelBasePosition before continuing the chain.
            if (GoeDynamicStatusManager.Instance.SelectStageID < GoeUserStatusManager.Instance.StartEventStageID)
            {
                GoeDynamicStatusManager.Instance.SelectBattleType = GoeDynamicStatusManager.BattleType.NormalBattle;
            }
            else
            {
                GoeDynamicStatusManager.Instance.SelectBattleType = GetEventStageType(GoeDynamicStatusManager.Instance.SelectStageID);
            }
            LevelState = MENU_STATE.OPEN;
            UIScr.UpdateLevelBase();
            UIScr.OpenLevelBase(true);
            if (GoeDynamicStatusManager.Instance.SelectStageID < GoeUserStatusManager.Instance.StartEventStageID)
            {
                GoeStageIcon stageIcon = StageIcon.StageIconTable[GoeDynamicStatusManager.Instance.SelectStageID.ToString()] as GoeStageIcon;
                SetModelPos(stageIcon.transform.localPosition);
                SetStartStagePotition();
            }
            else
            {
                UnityEngine.GameObject eventIcon = (UnityEngine.GameObject)EventStageIcon[GoeDynamicStatusManager.Instance.SelectStageID];
                SetModelPos(eventIcon.transform.localPosition);
                CheckEventStagePosition();
            }
            StartCoroutine(EfffectMoveLevelBasePosition());
            GoeDynamicStatusManager.Instance.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE;
        }
        else if (GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.STAGE || GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.AREA)
        {
            int openStageId = GoeDynamicStatusManager.Instance.OpenStageID;
            GoeStageIcon openStageIcon = StageIcon.StageIconTable[openStageId.ToString()] as GoeStageIcon;
        }
    }

    /// <summary>
    /// Resets the level-base entries from index 5 upward in the active layout (H for GUIType 0, V
    /// for 1). After 0.5 s it moves the level base, after another 1 s it ends the start state, and
    /// after a further 1 s it calls CheckNextStageEffect: 2.5 s in total.
    /// </summary>
    private IEnumerator EfffectMoveLevelBasePosition()
    {
        if (GUIType == 0)
        {
            int i = 5;
            while (i < UIScr.LevelBaseScriptH.Length)
            {
                UIScr.LevelBaseScriptH[i].ResetBase();
                i++;
            }
        }
        else
        {
            int i = 5;
            while (i < UIScr.LevelBaseScriptV.Length)
            {
                UIScr.LevelBaseScriptV[i].ResetBase();
                i++;
            }
        }
        yield return new WaitForSeconds(0.5f);
        StageIconBaseMoveController.EfffectMoveLevelBasePosition();
        yield return new WaitForSeconds(1f);
        UIScr.OpenLevelBaseStart(false);
        yield return new WaitForSeconds(1f);
        CheckNextStageEffect();
        yield break;
    }

    /// <summary>
    /// Called when an icon's opening effect finishes. It clears the open type and selects the
    /// opened stage, then continues the chain.
    /// </summary>
    public void FinIconOpenEffect()
    {
        GoeDynamicStatusManager.Instance.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE;
        SetSelectStageInfo(GoeDynamicStatusManager.Instance.OpenStageID);
        CheckNextStageEffect();
    }

    /// <summary>
    /// Toggles every pop-up collider together; it is used when a sub-scene opens and closes.
    /// </summary>
    private void UpdatePopUpCollider(bool _enabled)
    {
        for (int i = 0; i < PopUpCollider.Length; i++)
        {
            PopUpCollider[i].enabled = _enabled;
        }
    }

    private void UpdateStageIconState(bool _enabled)
    {
        Hashtable hashtable = GoeUserStatusManager.Instance.GetAllStageClearData();
        foreach (StageStatusClass.StageStatusStr stageStatusStr in hashtable.Values)
        {
            GoeStageIcon stageIcon = StageIcon.StageIconTable[stageStatusStr.StageID.ToString()] as GoeStageIcon;
        }
        foreach (UnityEngine.GameObject iObj in EventStageIcon.Values)
        {
            GoeStageIcon stageIcon = iObj.GetComponent<GoeStageIcon>();
        }
    }

    /// <summary>
    /// Shows or hides every event icon with its effect, and the menu base collider.
    /// </summary>
    private void UpdateStageObjectState(bool _enabled)
    {
        Hashtable hashtable = GoeUserStatusManager.Instance.GetAllStageClearData();
        foreach (StageStatusClass.StageStatusStr stageStatusStr in hashtable.Values)
        {
            GoeStageIcon stageIcon = StageIcon.StageIconTable[stageStatusStr.StageID.ToString()] as GoeStageIcon;
        }
        foreach (UnityEngine.GameObject iObj in EventStageIcon.Values)
        {
            GoeStageIcon stageIcon = iObj.GetComponent<GoeStageIcon>();
            iObj.SetActiveRecursively(_enabled);
            if (stageIcon != null)
            {
                stageIcon.UpdateEventEffect(_enabled);
            }
        }
        MenuBaseCollider.enabled = _enabled;
    }

    /// <summary>
    /// OldPhase is overwritten on every call, so it remembers only one step. SceneReStart and
    /// EraseFriendStatus rely on it holding the phase from before ADD_SCENE or the friend status
    /// view. Phases with no case here, such as LEVEL_SELECT, ADD_SCENE, PARTY_INFO and
    /// SELECT_BACKER, only record the state.
    /// </summary>
    public void changeStageSelectState(PHASE phase)
    {
        OldPhase = StagePhase;
        StagePhase = phase;
        switch (StagePhase)
        {
            case PHASE.INIT:
                startInitState();
                break;
            case PHASE.GET_FIRST_DATA:
                startGetFirstData();
                break;
            case PHASE.RE_GET_FIRST_DATA:
                startReGetFirstData();
                break;
            case PHASE.GET_CHARACTER_INFO:
                startGetCharacterInfo();
                break;
            case PHASE.GET_ALWAYS_DATA:
                startGetAlwaysData();
                break;
            case PHASE.GET_HELPER_LIST:
                startGetHelperList();
                break;
            case PHASE.FIRST_OPEN_STAGE:
                startFirstOpenStage();
                break;
            case PHASE.OPEN_STAGE:
                startOpenStage();
                break;
            case PHASE.UPDATE_PARAM:
                startUpdateParam();
                break;
            case PHASE.ENTRY_MVPBOSS:
                startEffectMVPBoss();
                break;
            case PHASE.MOVE_MVPBOSS:
                startMoveMVPBoss();
                break;
            case PHASE.ESCAPE_MVPBOSS:
                startEscapeMVPBoss();
                break;
            case PHASE.DEAD_MVPBOSS:
                startDeadMVPBoss();
                break;
            case PHASE.FRIEND_REQUEST:
                startFriendRequest();
                break;
            case PHASE.SELECT_STAGE:
                startStageSelect();
                break;
            case PHASE.RESULT_EFFECT:
                startResultEffect();
                break;
            case PHASE.GET_POPUP_INFO:
                startGetPopUpInfo();
                break;
            case PHASE.ADMIN_MESSAGE:
                startAdminMessage();
                break;
            case PHASE.REQUEST_COUNT:
                startRequestCount();
                break;
            case PHASE.NEW_INFO_NUM:
                startNewNewsNum();
                break;
            case PHASE.LOGIN_BONUS:
                startLoginBonus();
                break;
            case PHASE.GET_RED_TICKET:
                startGetRedTicket();
                break;
            case PHASE.GET_FREE_TICKET:
                startGetFreeTicket();
                break;
            case PHASE.PREMIUM_SLOT_LIMIT:
                startPremiumSlotLimit();
                break;
            case PHASE.FIRST_BILLING_INFO:
                startFirstBillingInfo();
                break;
            case PHASE.TICKET_TUTORIAL:
                startTicketTutorial();
                break;
            case PHASE.TUTORIALS_BONUS:
                startGetTutorialsBonus();
                break;
            case PHASE.LIMIT_CHECK:
                startLimitCheck();
                break;
            case PHASE.DRAW_LIMIT_USED:
                startDrawLimitStageUsed();
                break;
            case PHASE.NEED_COIN:
                startNeedCoin();
                break;
            case PHASE.NEED_NPC:
                startNeedNPC();
                break;
            case PHASE.MOVE_SHIP:
                startMoveShip();
                break;
            case PHASE.QUEST_CLEAR:
                startQuestClear();
                break;
            case PHASE.WRITE_REVIEW:
                startDrawReView();
                break;
            case PHASE.COLLABORATION:
                startDrawCollabo();
                break;
            case PHASE.OPEN_RANK6:
                startOpenRank6();
                break;
            case PHASE.GET_TICKER:
                startGetTicker();
                break;
            case PHASE.GET_USER_DECK:
                startGetUserDeck();
                break;
            case PHASE.STAGE_SELECT_LIST:
                startStageSelectList();
                break;
            case PHASE.EVENT_STAGE_LIST:
                startEventStageList();
                break;
        }
    }

    /// <summary>
    /// Picks the next thing to show, in this order: friend request, rank-6 notices, stage opening,
    /// result animation, then the MVP boss and ship queues, and finally SELECT_STAGE. Each pop-up
    /// or effect calls back here when it ends, and each queue shrinks, so the chain reaches
    /// SELECT_STAGE.
    /// </summary>
    public void CheckNextStageEffect()
    {
        // While a pop-up or a helper or party window is open, the check is deferred through
        // WaitResumePopUp, which the closing handlers test.
        if (PopUpPhase != PHASE.NONE)
        {
            WaitResumePopUp = true;
            return;
        }
        if (StagePhase == PHASE.PARTY_INFO || StagePhase == PHASE.SELECT_BACKER)
        {
            WaitResumePopUp = true;
            return;
        }
        // Many checks below require !skipPopUps, but skipPopUps is always true, so those pop-ups never show
        // from this method.
        bool skipPopUps = true;
        if (GoeDynamicStatusManager.Instance.DrawLoginBonus == 1 && !skipPopUps)
        {
            changeStageSelectState(PHASE.LOGIN_BONUS);
            return;
        }
        if (GoeDynamicStatusManager.Instance.FriendRequstCount != 0 && !skipPopUps)
        {
            changeStageSelectState(PHASE.REQUEST_COUNT);
            return;
        }
        if (GoeDynamicStatusManager.Instance.NewNewsCount != 0 && !skipPopUps)
        {
            changeStageSelectState(PHASE.NEW_INFO_NUM);
            return;
        }
        // After a won battle without a chosen friend (SelectFriendFlag 0), or when the UI forces
        // it, a helper_stat of 1 in the battle result opens the friend request. The battle result
        // is cleared, so the request shows once.
        if ((GoeDynamicStatusManager.Instance.GotoBattle && GoeDynamicStatusManager.Instance.SelectFriendFlag == 0 && GoeDynamicStatusManager.Instance.SelectBattleResult == GoeDynamicStatusManager.BattleResult.Win) || UIScr.ForceRequestFriends)
        {
            if (GoeDynamicStatusManager.Instance.BattleData.BattleResultHash != null)
            {
                int helperStat = (int)GoeDynamicStatusManager.Instance.BattleData.BattleResultHash["helper_stat"];
                if (helperStat == 1)
                {
                    GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.None;
                    FriendRequestData = GoeDynamicStatusManager.Instance.BattleData.friendInfo;
                    changeStageSelectState(PHASE.FRIEND_REQUEST);
                    return;
                }
            }
        }
        if (DrawReVirwPopUp && !skipPopUps)
        {
            changeStageSelectState(PHASE.WRITE_REVIEW);
            return;
        }
        if (DrawCollaborationPopUp && !skipPopUps)
        {
            changeStageSelectState(PHASE.COLLABORATION);
            return;
        }
        if (GoeDynamicStatusManager.Instance.GetBattleFreeTicket && !skipPopUps)
        {
            GoeDynamicStatusManager.Instance.GetBattleFreeTicket = false;
            if (GoeDynamicStatusManager.Instance.SlotData.CheckSlotPopup(false, GoeUserStatusManager.Instance.getTicket(false)))
            {
                changeStageSelectState(PHASE.GET_FREE_TICKET);
                return;
            }
        }
        if (DrawFirstBillingCampaignInfo && !skipPopUps)
        {
            changeStageSelectState(PHASE.FIRST_BILLING_INFO);
            return;
        }
        if (DrawLimitStageUsedTime && !skipPopUps)
        {
            changeStageSelectState(PHASE.DRAW_LIMIT_USED);
            return;
        }
        if (PremiumSlotLimitTime.Count != 0 && !skipPopUps)
        {
            changeStageSelectState(PHASE.PREMIUM_SLOT_LIMIT);
            return;
        }
        // Every pass that gets this far marks the first-play effect as seen.
        GoeUserStatusManager.Instance.SetFirstPlayEffect();
        // Notices are shown one at a time. WaitCloseRank6Notic removes the head and calls back
        // here.
        if (TechnicalBattleOoenNoticeList.Count != 0)
        {
            changeStageSelectState(PHASE.OPEN_RANK6);
            return;
        }
        if (GoeDynamicStatusManager.Instance.OpenStageType != GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE)
        {
            changeStageSelectState(PHASE.OPEN_STAGE);
            return;
        }
        // RESULT_EFFECT does not return: its animation runs while the phase below is entered, so
        // StagePhase moves on at once.
        if (ResultEffect)
        {
            changeStageSelectState(PHASE.RESULT_EFFECT);
        }
        // Only the first non-empty queue is entered. Each queue's start method calls back here
        // once it is empty, so the queues play in this order.
        if (EffectMVPBoss.Count != 0)
        {
            changeStageSelectState(PHASE.ENTRY_MVPBOSS);
        }
        else if (MoveMVPBoss.Count != 0)
        {
            changeStageSelectState(PHASE.MOVE_MVPBOSS);
        }
        else if (EscapeMVPBoss.Count != 0)
        {
            changeStageSelectState(PHASE.ESCAPE_MVPBOSS);
        }
        else if (DeadMVPBoss.Count != 0)
        {
            changeStageSelectState(PHASE.DEAD_MVPBOSS);
        }
        else if (MoveTreasureShip.Count != 0)
        {
            changeStageSelectState(PHASE.MOVE_SHIP);
        }
        else
        {
            changeStageSelectState(PHASE.SELECT_STAGE);
        }
    }

    /// <summary>
    /// Turns the buttons off and dragging on, consumes ResultEffect, and starts the animation by
    /// name so that PlayerEndSkill can stop it.
    /// </summary>
    private void startResultEffect()
    {
        UIScr.UpdateAllButtonState(false);
        UIScr.UpdateDragStageState(true);
        ResultEffect = false;
        StartCoroutine("ResultEffectFunction");
    }

    /// <summary>
    /// A win plays event skill 0 and anything else plays event skill 1. In the non-win case the
    /// skills are ended after 4 s through PlayerEndSkill, unless something has already ended them.
    /// WaitFriendRequest waits on ResultEffectDraw.
    /// </summary>
    private IEnumerator ResultEffectFunction()
    {
        ResultEffectDraw = true;
        if (ResultState)
        {
            PrincessSkill.GoEventSkill(0, false);
            PlayerSkill.GoEventSkill(0, false);
            yield return new WaitForSeconds(4f);
        }
        else
        {
            PrincessSkill.GoEventSkill(1, false);
            PlayerSkill.GoEventSkill(1, false);
            WaitPlayerEndSkill = true;
            yield return new WaitForSeconds(4f);
        }
        ResultEffectDraw = false;
        if (WaitPlayerEndSkill)
        {
            PlayerEndSkill();
        }
        yield break;
    }

    /// <summary>
    /// Restores the buttons and ends both result skills. It is also reached from SetModelPos and
    /// EraseStageSelectObject while WaitPlayerEndSkill is set, so moving the models or hiding the
    /// map cuts the animation short.
    /// </summary>
    public void PlayerEndSkill()
    {
        UIScr.UpdateAllButtonState(true);
        UIScr.UpdateMenuButtonDrawState(MenuType);
        WaitPlayerEndSkill = false;
        PrincessSkill.GetSkillManager().EndSkill();
        PlayerSkill.GetSkillManager().EndSkill();
        base.StopCoroutine("ResultEffectFunction");
    }

    /// <summary>
    /// Plays the appearance effect for the head of EffectMVPBoss. The coroutine removes the head
    /// and calls back here, so the queue drains one boss at a time and then returns to
    /// CheckNextStageEffect.
    /// </summary>
    private void startEffectMVPBoss()
    {
        if (EffectMVPBoss.Count != 0)
        {
            base.StartCoroutine(EffectMVPBossAppearance((int)EffectMVPBoss[0]));
        }
        else
        {
            CheckNextStageEffect();
        }
    }

    /// <summary>
    /// Per boss: 1.5 s banner and skill, a 0.3 s scroll to the boss's stage while waiting 0.5 s,
    /// then normal skill 0 and 2 s more, about 4 s in all.
    /// </summary>
    private IEnumerator EffectMVPBossAppearance(int _area)
    {
        MVPBossInfo.SetEnable(true);
        if (SkillManager != null)
        {
            SkillManager.ExecMainAssetSkill("P_GUI_Skill:MVPBossAppearance");
        }
        yield return new WaitForSeconds(1.5f);
        MVPBossInfo.SetEnable(false);
        int StageID = GoeUserStatusManager.Instance.GetMVPBossPosition(_area);
        GoeStageIcon Icon = StageIcon.StageIconTable[(_area * 100 + StageID).ToString()] as GoeStageIcon;
        IconBaseTween.duration = 0.3f;
        IconBaseTween.from = StageIconBase.transform.localPosition;
        IconBaseTween.to = Icon.transform.localPosition * -1f;
        IconBaseTween.Reset();
        IconBaseTween.Play(true);
        yield return new WaitForSeconds(0.5f);
        NorvaLixController2 bc = MVPBossSkill[_area] as NorvaLixController2;
        if (bc != null)
        {
            bc.GoNormalSkill(0);
        }
        yield return new WaitForSeconds(2f);
        EffectMVPBoss.RemoveAt(0);
        startEffectMVPBoss();
        yield break;
    }

    /// <summary>
    /// Every moving boss starts its walk skill (normal skill 1) at once, and MoveMVPBossFunction
    /// steps them together. When that coroutine clears the list it calls back here, and the empty
    /// list returns control to CheckNextStageEffect.
    /// </summary>
    private void startMoveMVPBoss()
    {
        if (MoveMVPBoss.Count != 0)
        {
            for (int i = 0; i < MoveMVPBoss.Count; i++)
            {
                EffectMVPBossMove((int)MoveMVPBoss[i]);
            }
            MoveMVPBossCount = 0;
            MoveWaitTime = 0f;
            base.StartCoroutine(MoveMVPBossFunction());
        }
        else
        {
            CheckNextStageEffect();
        }
    }

    /// <summary>
    /// Plans a random walk of 1 or 2 stages (Random.Range(1, 3)) for one boss, storing a position
    /// and a facing per step. The final stage is saved right away, before any animation.
    /// </summary>
    private void DecisionMVPBossMove(int _area)
    {
        int moveCount = UnityEngine.Random.Range(1, 3);
        int stageId = _area * 100 + GoeUserStatusManager.Instance.GetMVPBossPosition(_area);
        int fromStageId = stageId;
        int steps = 0;
        int stageNum = GoeDataTableManager.Instance.GetIntFromLabel("areadata", _area, "stage_num");
        ArrayList route = new ArrayList();
        ArrayList routePositions = new ArrayList();
        ArrayList routeDirections = new ArrayList();
        for (;;)
        {
            // Each try steps one stage down or up. A step past stage 1 or past stage_num is taken
            // back and retried without being recorded: at 301, a step down reaches 300 (% 100 =
            // 0), returns to 301 and is tried again.
            int direction = UnityEngine.Random.Range(1, 3);
            if (direction == 1)
            {
                stageId--;
            }
            else
            {
                stageId++;
            }
            if (stageId % 100 <= 0)
            {
                stageId++;
            }
            else
            {
                if (stageId % 100 <= stageNum)
                {
                    route.Add(stageId);
                    steps++;
                    if (steps >= moveCount)
                    {
                        break;
                    }
                    continue;
                }
                stageId--;
            }
        }
        for (int i = 0; i < route.Count; i++)
        {
            int nextStageId = (int)route[i];
            GoeStageIcon nextIcon = StageIcon.StageIconTable[nextStageId.ToString()] as GoeStageIcon;
            GoeStageIcon fromIcon = StageIcon.StageIconTable[fromStageId.ToString()] as GoeStageIcon;
            float f = fromIcon.transform.localPosition.x - nextIcon.transform.localPosition.x;
            float f2 = fromIcon.transform.localPosition.y - nextIcon.transform.localPosition.y;
            // The angle is measured from the new stage to the previous one, and each quadrant picks a
            // facing.
            float angle = UnityEngine.Mathf.Atan2(f2, f) * UnityEngine.Mathf.Rad2Deg;
            // A step to a stage with smaller x and smaller y gives an angle between 0 and 90, so
            // the boss faces BL. Larger x with smaller y gives BR, smaller x with larger y gives
            // TL, and larger x with larger y gives TR.
            if (angle >= 0f && angle <= 90f)
            {
                routeDirections.Add(GoeStageSelectVariable.DIRECTION.BL);
            }
            else if (angle > 90f && angle <= 180f)
            {
                routeDirections.Add(GoeStageSelectVariable.DIRECTION.BR);
            }
            else if (angle < 0f && angle >= -90f)
            {
                routeDirections.Add(GoeStageSelectVariable.DIRECTION.TL);
            }
            else
            {
                routeDirections.Add(GoeStageSelectVariable.DIRECTION.TR);
            }
            UnityEngine.Vector3 localPosition = nextIcon.transform.localPosition;
            localPosition.z = MVPBossZPos;
            routePositions.Add(localPosition);
            fromStageId = nextStageId;
        }
        // The longest route among all bosses sets how many 1 s steps MoveMVPBossFunction runs.
        if (MaxMoveMVPBossCount < route.Count)
        {
            MaxMoveMVPBossCount = route.Count;
        }
        MoveStageIDList[_area] = routePositions;
        MVPDirection[_area] = routeDirections;
        // Only the stage number within the area is saved: a route ending at 305 stores 5.
        GoeUserStatusManager.Instance.SetMVPBossPosition(_area, fromStageId % 100);
        MVPBossStageID.Add(fromStageId);
    }

    /// <summary>
    /// Normal skill 1 is the walk animation started for each moving boss.
    /// </summary>
    private void EffectMVPBossMove(int _area)
    {
        NorvaLixController2 norvaLixController = MVPBossSkill[_area] as NorvaLixController2;
        if (norvaLixController != null)
        {
            norvaLixController.GoNormalSkill(1);
        }
    }

    /// <summary>
    /// Plays the escape for the head of EscapeMVPBoss, then drains the queue as startEffectMVPBoss
    /// does.
    /// </summary>
    private void startEscapeMVPBoss()
    {
        if (EscapeMVPBoss.Count != 0)
        {
            base.StartCoroutine(EffectMVPBossEscape((int)EscapeMVPBoss[0]));
        }
        else
        {
            CheckNextStageEffect();
        }
    }

    /// <summary>
    /// Waits 1 s, then recycles the avatar named map_kame and moves on to the next escape.
    /// </summary>
    private IEnumerator EffectMVPBossEscape(int _area)
    {
        yield return new WaitForSeconds(1f);
        GoeAvatarManager.Instance.RecycleAvatar("map_kame");
        EscapeMVPBoss.RemoveAt(0);
        startEscapeMVPBoss();
        yield break;
    }

    /// <summary>
    /// Plays the defeat for the head of DeadMVPBoss, then drains the queue the same way.
    /// </summary>
    private void startDeadMVPBoss()
    {
        if (DeadMVPBoss.Count != 0)
        {
            base.StartCoroutine(EffectMVPBossDead((int)DeadMVPBoss[0]));
        }
        else
        {
            CheckNextStageEffect();
        }
    }

    /// <summary>
    /// Scrolls to the boss's saved stage, waits 0.5 s, plays its dead skill, then recycles the
    /// map_kame avatar after 2 s more.
    /// </summary>
    private IEnumerator EffectMVPBossDead(int _area)
    {
        int StageID = GoeUserStatusManager.Instance.GetMVPBossPosition(_area);
        GoeStageIcon Icon = StageIcon.StageIconTable[(_area * 100 + StageID).ToString()] as GoeStageIcon;
        IconBaseTween.duration = 0.3f;
        IconBaseTween.from = StageIconBase.transform.localPosition;
        IconBaseTween.to = Icon.transform.localPosition * -1f;
        IconBaseTween.Play(true);
        yield return new WaitForSeconds(0.5f);
        NorvaLixController2 bc = MVPBossSkill[_area] as NorvaLixController2;
        if (bc)
        {
            bc.GoDeadSkill();
        }
        yield return new WaitForSeconds(2f);
        GoeAvatarManager.Instance.RecycleAvatar("map_kame");
        DeadMVPBoss.RemoveAt(0);
        startDeadMVPBoss();
        yield break;
    }

    /// <summary>
    /// Sets the avatar's rotation for a facing. BL matches the rotation given to bosses and ships
    /// when they are created.
    /// </summary>
    private void ChangeMVPBossDirection(GoeStageSelectVariable.DIRECTION _dic, BriterenAvatar ava)
    {
        switch (_dic)
        {
            case GoeStageSelectVariable.DIRECTION.BL:
                GoeGenericFunction.Instance.RotateObject(ava.transform, 15f, 227f, 16f);
                break;
            case GoeStageSelectVariable.DIRECTION.BR:
                GoeGenericFunction.Instance.RotateObject(ava.transform, 24f, 131f, 340f);
                break;
            case GoeStageSelectVariable.DIRECTION.TL:
                GoeGenericFunction.Instance.RotateObject(ava.transform, 336f, 312f, 10f);
                break;
            case GoeStageSelectVariable.DIRECTION.TR:
                GoeGenericFunction.Instance.RotateObject(ava.transform, 347f, 50f, 330f);
                break;
        }
    }

    /// <summary>
    /// Moves every boss one step each second until the longest path ends. A boss with a shorter
    /// path stops and keeps its last facing.
    /// </summary>
    private IEnumerator MoveMVPBossFunction()
    {
        for (;;)
        {
            int i = 0;
            while (i < MoveMVPBoss.Count)
            {
                int Area = (int)MoveMVPBoss[i];
                BriterenAvatar ava = MVPBossList[Area] as BriterenAvatar;
                ArrayList arr = MoveStageIDList[Area] as ArrayList;
                // Each tween lasts 1 s, matching the 1 s wait, so the steps follow one another
                // without overlap.
                if (arr != null && arr.Count > MoveMVPBossCount)
                {
                    UnityEngine.Vector3 pos = (UnityEngine.Vector3)arr[MoveMVPBossCount];
                    TweenPosition tPos = MVPBossTween[Area] as TweenPosition;
                    tPos.from = ava.transform.localPosition;
                    tPos.to = pos;
                    tPos.duration = 1f;
                    tPos.Reset();
                    tPos.Play(true);
                    ArrayList darr = MVPDirection[Area] as ArrayList;
                    ChangeMVPBossDirection((GoeStageSelectVariable.DIRECTION)((int)darr[MoveMVPBossCount]), ava);
                }
                i++;
            }
            yield return new WaitForSeconds(1f);
            MoveMVPBossCount++;
            if (MoveMVPBossCount >= MaxMoveMVPBossCount)
            {
                break;
            }
        }
        {
            // After the last step every boss faces BL again and its walk skill is ended.
            int i = 0;
            while (i < MoveMVPBoss.Count)
            {
                int Area = (int)MoveMVPBoss[i];
                BriterenAvatar ava = MVPBossList[Area] as BriterenAvatar;
                ChangeMVPBossDirection(GoeStageSelectVariable.DIRECTION.BL, ava);
                NorvaLixController2 bc = MVPBossSkill[Area] as NorvaLixController2;
                if (bc != null)
                {
                    bc.GetSkillManager().EndSkill();
                }
                i++;
            }
        }
        // Clearing the list makes startMoveMVPBoss hand control back to CheckNextStageEffect.
        MoveMVPBoss.Clear();
        startMoveMVPBoss();
        yield break;
    }

    /// <summary>
    /// Picks a new free stage in the ship's area and builds the stage-by-stage path to it from its
    /// current stage, then saves the target as the ship's position.
    /// </summary>
    private void DecisionTreasureShipMove(int _area, int _eventid, int _stageid)
    {
        int shipStageId = 0;
        int position = GoeUserStatusManager.Instance.GetTreasureShipPosition(_eventid);
        // The target is a random stage in the area that holds no ship and is not the current
        // stage. It is claimed in TreasureEventID at once, so later ships avoid it.
        for (;;)
        {
            int stageNum = GoeDataTableManager.Instance.GetIntFromLabel("areadata", _area, "stage_num");
            int stageNo = UnityEngine.Random.Range(1, stageNum + 1);
            int candidateId = _area * 100 + stageNo;
            if (!TreasureEventID.ContainsKey(candidateId) && candidateId != _stageid)
            {
                shipStageId = candidateId;
                TreasureEventID[shipStageId] = _eventid;
                break;
            }
        }
        int routeStageId = _stageid;
        ArrayList routePositions = new ArrayList();
        // The path walks one stage at a time toward the target, adding each icon position with the
        // ship's 100-unit x offset. From 302 to 305 it adds the positions of 303, 304 and 305,
        // three steps.
        for (;;)
        {
            if (shipStageId < _stageid)
            {
                routeStageId--;
            }
            else
            {
                routeStageId++;
            }
            int intVal = routeStageId;
            GoeStageIcon stageIcon = StageIcon.StageIconTable[intVal.ToString()] as GoeStageIcon;
            UnityEngine.Vector3 localPosition = stageIcon.transform.localPosition;
            localPosition.x += 100f;
            localPosition.z = TreasureShipZPos;
            routePositions.Add(localPosition);
            // The assignment does not change routeStageId.
            routeStageId = intVal;
            if (routeStageId == shipStageId)
            {
                break;
            }
        }
        // The longest ship path sets how many steps MoveTreasureShipFunction runs.
        if (MaxMoveTreasureShipCount < routePositions.Count)
        {
            MaxMoveTreasureShipCount = routePositions.Count;
        }
        MoveShipStageIDList[_eventid] = routePositions;
        GoeUserStatusManager.Instance.SetTreasureShipPosition(_eventid, routeStageId);
        TreasureShipStageID.Add(routeStageId);
    }

    /// <summary>
    /// Starts the ship walk if any ship is queued; otherwise control returns to
    /// CheckNextStageEffect.
    /// </summary>
    private void startMoveShip()
    {
        if (MoveTreasureShip.Count != 0)
        {
            MoveTreasureShipCount = 0;
            MoveWaitTime = 0f;
            StartCoroutine(MoveTreasureShipFunction());
        }
        else
        {
            CheckNextStageEffect();
        }
    }

    /// <summary>
    /// Steps every ship one position per second until the longest path ends. Ships with shorter
    /// paths stop early, and clearing the list afterwards returns control through startMoveShip.
    /// </summary>
    private IEnumerator MoveTreasureShipFunction()
    {
        for (;;)
        {
            int i = 0;
            while (i < MoveTreasureShip.Count)
            {
                int eID = (int)MoveTreasureShip[i];
                BriterenAvatar ava = TreasureShipList[eID] as BriterenAvatar;
                ArrayList arr = MoveShipStageIDList[eID] as ArrayList;
                if (arr != null && arr.Count > MoveTreasureShipCount)
                {
                    UnityEngine.Vector3 pos = (UnityEngine.Vector3)arr[MoveTreasureShipCount];
                    TweenPosition tPos = TreasureShipTween[eID] as TweenPosition;
                    tPos.from = ava.transform.localPosition;
                    tPos.to = pos;
                    tPos.duration = 1f;
                    tPos.Reset();
                    tPos.Play(true);
                }
                i++;
            }
            yield return new WaitForSeconds(1f);
            MoveTreasureShipCount++;
            if (MoveTreasureShipCount >= MaxMoveTreasureShipCount)
            {
                break;
            }
        }
        MoveTreasureShip.Clear();
        startMoveShip();
        yield break;
    }

    /// <summary>
    /// The admin message uses the shared PopUpPanel. TapOkButton closes it and clears the message.
    /// </summary>
    private void startAdminMessage()
    {
        PopUpPhase = PHASE.ADMIN_MESSAGE;
        PopUpPanel.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -100f);
        PopUpTitle.text = GoeDataTableManager.Instance.GetText(4000115);
        PopUpText.text = GoeDynamicStatusManager.Instance.AdminMessage;
        PopUpTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// The friend request count replaces %d in the message text. TapOkButton sets the count to 0
    /// when the pop-up closes.
    /// </summary>
    private void startRequestCount()
    {
        PopUpPhase = PHASE.REQUEST_COUNT;
        PopUpPanel.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -100f);
        PopUpPanel.clipRange = new UnityEngine.Vector4(0f, 25f, 500f, 270f);
        PopUpTitle.text = GoeDataTableManager.Instance.GetText(4000116);
        string message = GoeDataTableManager.Instance.GetText(4000113);
        message = message.Replace("%d", GoeDynamicStatusManager.Instance.FriendRequstCount.ToString());
        PopUpText.text = message;
        PopUpTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// The new-news count replaces %d. TapOkButton sets the count to 0 when the pop-up closes.
    /// </summary>
    private void startNewNewsNum()
    {
        PopUpPhase = PHASE.NEW_INFO_NUM;
        PopUpPanel.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -100f);
        PopUpPanel.clipRange = new UnityEngine.Vector4(0f, 25f, 500f, 270f);
        PopUpTitle.text = GoeDataTableManager.Instance.GetText(4000117);
        string message = GoeDataTableManager.Instance.GetText(4000114);
        message = message.Replace("%d", GoeDynamicStatusManager.Instance.NewNewsCount.ToString());
        PopUpText.text = message;
        PopUpTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// LOGIN_BONUS has its own panel and tween. TapLoginBonusdButton closes it.
    /// </summary>
    private void startLoginBonus()
    {
        PopUpPhase = PHASE.LOGIN_BONUS;
        LoginBonus.UpdateLoginBonus();
        LoginBonusTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// The value behind the open pop-up, chosen by StagePhase, is cleared so the pop-up is not
    /// shown again. StagePhase still names the pop-up because its start method was entered through
    /// changeStageSelectState.
    /// </summary>
    public void TapOkButton()
    {
        PopUpPhase = PHASE.NONE;
        PopUpTween.Play(false);
        switch (StagePhase)
        {
            case PHASE.ADMIN_MESSAGE:
                GoeDynamicStatusManager.Instance.AdminMessage = string.Empty;
                break;
            case PHASE.REQUEST_COUNT:
                GoeDynamicStatusManager.Instance.FriendRequstCount = 0;
                break;
            case PHASE.NEW_INFO_NUM:
                GoeDynamicStatusManager.Instance.NewNewsCount = 0;
                break;
        }
        UpdateMask(false);
        StartCoroutine(WaitErasePopUp());
    }

    /// <summary>
    /// Waits 0.51 s before enabling the buttons and continuing the chain.
    /// </summary>
    private IEnumerator WaitErasePopUp()
    {
        yield return new WaitForSeconds(0.51f);
        UIScr.UpdateAllButtonState(true);
        CheckNextStageEffect();
        yield break;
    }

    /// <summary>
    /// Shows the used time and the penalty time with their unit texts, then consumes the flag and
    /// sets both stored times to zero, so the pop-up shows once.
    /// </summary>
    private void startDrawLimitStageUsed()
    {
        PopUpPhase = PHASE.DRAW_LIMIT_USED;
        LimitStageUsedTimeLabel03.text = GoeUserStatusManager.Instance.GetLimitStageUsedTime().ToString() + GoeDataTableManager.Instance.GetText(2002109);
        LimitStageUsedTimeLabel05.text = GoeUserStatusManager.Instance.GetLimitSTagePenaltyTime().ToString() + GoeDataTableManager.Instance.GetText(2002111);
        LimitStageUsedTimeTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
        DrawLimitStageUsedTime = false;
        GoeUserStatusManager.Instance.SetLimitStageTime(0, 0);
    }

    public void TapUsedOkButton()
    {
        PopUpPhase = PHASE.NONE;
        LimitStageUsedTimeTween.Play(false);
        UpdateMask(false);
        StartCoroutine(WaitEraseLimitPopUp());
    }

    private IEnumerator WaitEraseLimitPopUp()
    {
        yield return new WaitForSeconds(0.51f);
        UIScr.UpdateAllButtonState(true);
        CheckNextStageEffect();
        yield break;
    }

    /// <summary>
    /// Lists the expiring premium slots under at most three headers, each added before its first
    /// slot: IDs below 100, below 10000, and the rest. Slots with an empty name are skipped.
    /// </summary>
    private void startPremiumSlotLimit()
    {
        PopUpPhase = PHASE.PREMIUM_SLOT_LIMIT;
        PremiumPopUpPanel.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -100f);
        PremiumPopUpPanel.clipRange = new UnityEngine.Vector4(0f, 35f, 500f, 260f);
        string message = string.Empty;
        bool normalHeaderAdded = false;
        bool eventHeaderAdded = false;
        bool otherHeaderAdded = false;
        message = GoeDataTableManager.Instance.GetText(2002101) + "\n";
        foreach (GoeSlotInfo slotInfo in PremiumSlotLimitTime)
        {
            if (!string.IsNullOrEmpty(slotInfo.SlotName))
            {
                if (slotInfo.slotId < 100)
                {
                    if (!normalHeaderAdded)
                    {
                        normalHeaderAdded = true;
                        message += GoeDataTableManager.Instance.GetText(2002102);
                        message += "\n";
                    }
                }
                else if (slotInfo.slotId < 10000)
                {
                    if (!eventHeaderAdded)
                    {
                        eventHeaderAdded = true;
                        message += GoeDataTableManager.Instance.GetText(2002103);
                        message += "\n";
                    }
                }
                else if (!otherHeaderAdded)
                {
                    otherHeaderAdded = true;
                    message += GoeDataTableManager.Instance.GetText(2002104);
                    message += "\n";
                }
                message += slotInfo.SlotName;
                message += "[ffaa00]";
                string hoursText = GoeDataTableManager.Instance.GetText(4000166);
                // Hours are rounded up by adding one after integer division: 7200 s gives 2 + 1 =
                // 3, and 3599 s gives 0 + 1 = 1.
                int hours = slotInfo.LimitTime / 60 / 60 + 1;
                message += hoursText.Replace("%d", hours.ToString());
                message += GoeDataTableManager.Instance.GetText(2002116);
            }
        }
        SlotInfoPopUpText.text = message;
        SlotInfoPopUpTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// Clearing the list keeps the premium pop-up from showing again.
    /// </summary>
    public void TapSlotOKButton()
    {
        PopUpPhase = PHASE.NONE;
        SlotInfoPopUpTween.Play(false);
        PremiumSlotLimitTime.Clear();
        UpdateMask(false);
        StartCoroutine(WaitErasePopUp());
    }

    /// <summary>
    /// Closes the pop-up and opens the slot sub-scene. CheckNextStageEffect runs only after the
    /// return, through SceneReStart.
    /// </summary>
    public void TapSlotGotoButton()
    {
        PopUpPhase = PHASE.NONE;
        SlotInfoPopUpTween.Play(false);
        PremiumSlotLimitTime.Clear();
        UpdateMask(false);
        TapMenuButton("Slot");
    }

    /// <summary>
    /// The flag is consumed and stored as 1, so the first-billing info shows once.
    /// </summary>
    private void startFirstBillingInfo()
    {
        DrawFirstBillingCampaignInfo = false;
        GoeUserStatusManager.Instance.SetFirstBillingCampaignInfo(1);
        PopUpPhase = PHASE.FIRST_BILLING_INFO;
        FirstBillingCampaignInfoPopUpTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// Closes the pop-up and opens the ticket sub-scene.
    /// </summary>
    public void gotoTicket()
    {
        PopUpPhase = PHASE.NONE;
        FirstBillingCampaignInfoPopUpTween.Play(false);
        UpdateMask(false);
        TapMenuButton("Ticket");
    }

    /// <summary>
    /// Shares the bonus pop-up's delayed close, which re-enables the buttons and continues the
    /// chain.
    /// </summary>
    public void TapClose()
    {
        PopUpPhase = PHASE.NONE;
        FirstBillingCampaignInfoPopUpTween.Play(false);
        UpdateMask(false);
        StartCoroutine(WaitEraseBonusPopUp());
    }

    /// <summary>
    /// Waits 0.51 s and then opens the ticket sub-scene.
    /// </summary>
    private IEnumerator WaitEraseTicketPopUp()
    {
        yield return new WaitForSeconds(0.51f);
        TapMenuButton("Ticket");
        yield break;
    }

    /// <summary>
    /// The first-billing pop-up is reused with the TUTORIAL content.
    /// </summary>
    private void startTicketTutorial()
    {
        PopUpPhase = PHASE.TICKET_TUTORIAL;
        FirstBillingCampaignInfoPopUp.SetUp(GoeFirstBillingCampaignInfoPopUp.INFO_TYPE.TUTORIAL);
        FirstBillingCampaignInfoPopUpTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// Consumes the red-ticket flag and shows the CHARGED bonus pop-up.
    /// </summary>
    private void startGetRedTicket()
    {
        PopUpPhase = PHASE.GET_RED_TICKET;
        GoeDynamicStatusManager.Instance.GetBattleRedTicket = false;
        DrawBonusPopUp(GoeBonusPopUp.BONUS_TYPE.CHARGED);
    }

    /// <summary>
    /// Consumes the free-ticket flag and shows the FREE bonus pop-up.
    /// </summary>
    private void startGetFreeTicket()
    {
        PopUpPhase = PHASE.GET_FREE_TICKET;
        GoeDynamicStatusManager.Instance.GetBattleFreeTicket = false;
        DrawBonusPopUp(GoeBonusPopUp.BONUS_TYPE.FREE);
    }

    private void startGetTutorialsBonus()
    {
        PopUpPhase = PHASE.TUTORIALS_BONUS;
        DrawBonusPopUp(GoeBonusPopUp.BONUS_TYPE.TUTORIALS);
        // The ticket-get effect plays only on the first showing, tracked by TutorialsBonusEffect.
        // A prefab without BriterenTicketGetPerform is left uninitialised.
        if (GoeUserStatusManager.Instance.GetTutorialsBonusEffect() == 0)
        {
            GoeUserStatusManager.Instance.SetTutorialsBonusEffect();
            UnityEngine.GameObject perform = UnityEngine.Object.Instantiate(ticketGetPerformPrefab);
            perform.transform.parent = base.transform;
            perform.transform.localPosition = UnityEngine.Vector3.zero;
            perform.transform.localRotation = UnityEngine.Quaternion.identity;
            perform.transform.localScale = UnityEngine.Vector3.one;
            BriterenTicketGetPerform ticketGetPerform = perform.GetComponent<BriterenTicketGetPerform>();
            if (ticketGetPerform == null)
            {
                return;
            }
            ticketGetPerform.Init(950009, true);
        }
    }

    /// <summary>
    /// Public entry to the tutorials bonus pop-up.
    /// </summary>
    public void DrawTutorialsBonus()
    {
        changeStageSelectState(PHASE.TUTORIALS_BONUS);
    }

    /// <summary>
    /// Fills the shared bonus pop-up, shows it with the mask and turns off the map buttons.
    /// </summary>
    private void DrawBonusPopUp(GoeBonusPopUp.BONUS_TYPE _type)
    {
        BonusPopUp.SetUp(_type);
        BonusPopUpTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// Closes the bonus pop-up and opens the slot sub-scene.
    /// </summary>
    public void gotoSlot()
    {
        PopUpPhase = PHASE.NONE;
        BonusPopUpTween.Play(false);
        UpdateMask(false);
        TapMenuButton("Slot");
    }

    /// <summary>
    /// Closes the bonus pop-up and continues the chain after the tween.
    /// </summary>
    public void closeBonusPopUp()
    {
        PopUpPhase = PHASE.NONE;
        BonusPopUpTween.Play(false);
        UpdateMask(false);
        StartCoroutine(WaitEraseBonusPopUp());
    }

    private IEnumerator WaitEraseBonusPopUp()
    {
        yield return new WaitForSeconds(0.51f);
        UIScr.UpdateAllButtonState(true);
        CheckNextStageEffect();
        yield break;
    }

    /// <summary>
    /// The limit-stage check reuses the first-billing pop-up with the LIMIT_STAGE content.
    /// SetSelectEventStageInfo enters it for type 4 event stages.
    /// </summary>
    private void startLimitCheck()
    {
        PopUpPhase = PHASE.LIMIT_CHECK;
        FirstBillingCampaignInfoPopUp.SetUp(GoeFirstBillingCampaignInfoPopUp.INFO_TYPE.LIMIT_STAGE);
        FirstBillingCampaignInfoPopUpTween.Play(true);
        UpdateMask(true);
        UIScr.UpdateAllButtonState(false);
    }

    /// <summary>
    /// Accepting the limit-stage pop-up continues toward the level base after the tween.
    /// </summary>
    public void gotoNPC()
    {
        PopUpPhase = PHASE.NONE;
        FirstBillingCampaignInfoPopUpTween.Play(false);
        UpdateMask(false);
        StartCoroutine(WaitEraseLimitCheckPopUp());
    }

    /// <summary>
    /// After the limit check, a stage that needs an NPC (nonzero need_npc_id in stagedatas) shows
    /// the NPC pop-up. Otherwise the level base opens.
    /// </summary>
    private IEnumerator WaitEraseLimitCheckPopUp()
    {
        yield return new WaitForSeconds(0.51f);
        UIScr.UpdateAllButtonState(true);
        bool gotoLevelBase = true;
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedatas");
        int intVal = GoeDynamicStatusManager.Instance.SelectStageID;
        if (tableData.ContainsId(intVal) && tableData.ContainsKey("need_npc_id"))
        {
            int needNpcId = tableData.GetIntFromId(intVal, "need_npc_id");
            if (needNpcId != 0)
            {
                gotoLevelBase = false;
                UpdateNeedNPCPopUp(needNpcId);
            }
        }
        if (gotoLevelBase)
        {
            UpdateLevelBase();
        }
        yield break;
    }

    /// <summary>
    /// Declining the limit check backs out of the selection. A deferred chain is resumed; otherwise
    /// the map returns to SELECT_STAGE.
    /// </summary>
    public void TapLimitClose()
    {
        PopUpPhase = PHASE.NONE;
        FirstBillingCampaignInfoPopUpTween.Play(false);
        UpdateMask(false);
        TapBattlePlanBackButton();
        if (WaitResumePopUp)
        {
            WaitResumePopUp = false;
            CheckNextStageEffect();
        }
        else
        {
            changeStageSelectState(PHASE.SELECT_STAGE);
        }
    }

    /// <summary>
    /// Stores the coin cost and fills the pop-up, then enters NEED_COIN.
    /// </summary>
    private void UpdateNeedCoinPopUp(int _coin, bool isSecond)
    {
        StageNeedCoin = _coin;
        NeedCoinPopUp.SetUp(_coin, isSecond);
        changeStageSelectState(PHASE.NEED_COIN);
    }

    private void startNeedCoin()
    {
        PopUpPhase = PHASE.NEED_COIN;
        NeedCoinPopUpTween.Play(true);
        UpdateMask(true);
    }

    private void UpdateNeedNPCPopUp(int _npc)
    {
        StageNeedNPC = _npc;
        NeedNPCPopUp.SetUp(_npc);
        changeStageSelectState(PHASE.NEED_NPC);
    }

    /// <summary>
    /// DrawNeedNPCPopup marks the NPC pop-up as open until one of its close paths clears it.
    /// </summary>
    private void startNeedNPC()
    {
        DrawNeedNPCPopup = true;
        PopUpPhase = PHASE.NEED_NPC;
        NeedNPCPopUpTween.Play(true);
        UpdateMask(true);
    }

    /// <summary>
    /// A second-time event stage is paid in tickets and must have at least NeedEventStageTicketNum
    /// of them; any other stage needs StageNeedCoin gold. On shortfall an error dialog opens, and
    /// its close callback backs out of the selection.
    /// </summary>
    public void gotoHelperListCoin()
    {
        if (EventStageisSecond)
        {
            if (GoeDynamicStatusManager.Instance.NeedEventStageTicketNum > GoeUserStatusManager.Instance.getTicket(true))
            {
                CallBack.CallBack cb = new CallBack.CallBack(CloseNeedCoinError);
                GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000066, null);
                return;
            }
        }
        else if (StageNeedCoin > GoeUserStatusManager.Instance.GetGold())
        {
            CallBack.CallBack cb2 = new CallBack.CallBack(CloseNeedCoinError);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb2, 20000017, null);
            return;
        }
        PopUpPhase = PHASE.NONE;
        NeedCoinPopUpTween.Play(false);
        UpdateMask(false);
        TapSelectBacker();
    }

    /// <summary>
    /// The required NPC must be owned (GetItemInfo not null) and be in the current party. Either
    /// failure shows the same error dialog.
    /// </summary>
    public void gotoHelperListNPC()
    {
        GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(StageNeedNPC);
        if (itemInfo == null)
        {
            CallBack.CallBack cb = new CallBack.CallBack(CloseNeedNPCError);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000058, null);
            return;
        }
        bool inParty = false;
        GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
        for (int i = 0; i < playerCharacterInfo.partyNpcIds.Length; i++)
        {
            if (playerCharacterInfo.partyNpcIds[i] == StageNeedNPC)
            {
                inParty = true;
            }
        }
        if (!inParty)
        {
            CallBack.CallBack cb2 = new CallBack.CallBack(CloseNeedNPCError);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb2, 20000058, null);
            return;
        }
        PopUpPhase = PHASE.NONE;
        DrawNeedNPCPopup = false;
        NeedNPCPopUpTween.Play(false);
        UpdateMask(false);
        UpdateLevelBase();
    }

    /// <summary>
    /// Closes the error dialog and the coin pop-up, backs out of the selection, then resumes a
    /// deferred chain or returns to SELECT_STAGE.
    /// </summary>
    private void CloseNeedCoinError(NorvaLix.CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
        PopUpPhase = PHASE.NONE;
        UpdateMask(false);
        NeedCoinPopUpTween.Play(false);
        TapBattlePlanBackButton();
        if (WaitResumePopUp)
        {
            WaitResumePopUp = false;
            CheckNextStageEffect();
        }
        else
        {
            changeStageSelectState(PHASE.SELECT_STAGE);
        }
    }

    /// <summary>
    /// Same back-out as CloseNeedCoinError, for the NPC pop-up.
    /// </summary>
    private void CloseNeedNPCError(NorvaLix.CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
        PopUpPhase = PHASE.NONE;
        DrawNeedNPCPopup = false;
        UpdateMask(false);
        NeedNPCPopUpTween.Play(false);
        TapBattlePlanBackButton();
        if (WaitResumePopUp)
        {
            WaitResumePopUp = false;
            CheckNextStageEffect();
        }
        else
        {
            changeStageSelectState(PHASE.SELECT_STAGE);
        }
    }

    /// <summary>
    /// Declining the coin pop-up backs out the same way.
    /// </summary>
    public void closeNeedCoinPopUp()
    {
        PopUpPhase = PHASE.NONE;
        UpdateMask(false);
        NeedCoinPopUpTween.Play(false);
        TapBattlePlanBackButton();
        if (WaitResumePopUp)
        {
            WaitResumePopUp = false;
            CheckNextStageEffect();
        }
        else
        {
            changeStageSelectState(PHASE.SELECT_STAGE);
        }
    }

    /// <summary>
    /// Declining the NPC pop-up backs out the same way.
    /// </summary>
    public void closeNeedNPCPopUp()
    {
        PopUpPhase = PHASE.NONE;
        DrawNeedNPCPopup = false;
        UpdateMask(false);
        NeedNPCPopUpTween.Play(false);
        TapBattlePlanBackButton();
        if (WaitResumePopUp)
        {
            WaitResumePopUp = false;
            CheckNextStageEffect();
        }
        else
        {
            changeStageSelectState(PHASE.SELECT_STAGE);
        }
    }

    /// <summary>
    /// Shows the share pop-up for the head of ClearQuestList, which must not be empty.
    /// </summary>
    private void startQuestClear()
    {
        PopUpPhase = PHASE.QUEST_CLEAR;
        SNSPopUp.SetSNS((int)ClearQuestList[0]);
        SNSTween.Play(true);
        UpdateMask(true);
    }

    /// <summary>
    /// Removes the head quest, so each cleared quest is shown once.
    /// </summary>
    public void CloseSNSPopUp()
    {
        int id = (int)ClearQuestList[0];
        ClearQuestList.RemoveAt(0);
        PopUpPhase = PHASE.NONE;
        SNSTween.Play(false);
        UpdateMask(false);
        StartCoroutine(WaitEraseSNSPopUp());
    }

    private IEnumerator WaitEraseSNSPopUp()
    {
        yield return new WaitForSeconds(0.51f);
        CheckNextStageEffect();
        yield break;
    }

    private void startDrawReView()
    {
        PopUpPhase = PHASE.WRITE_REVIEW;
        ReViewTween.Play(true);
        UpdateMask(true);
    }

    public void CloseDrawReView()
    {
        PopUpPhase = PHASE.NONE;
        ReViewTween.Play(false);
        UpdateMask(false);
        DrawReVirwPopUp = false;
        CheckNextStageEffect();
    }

    /// <summary>
    /// Tells the server the review prompt was acted on. FinPostReView opens the store page on
    /// success.
    /// </summary>
    public void PostReView()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinPostReView);
        GalreBexVariable.Instance.ReviewWrote(cb);
    }

    /// <summary>
    /// The collaboration pop-up is filled for the battle's stage. CloseDrawCollabo consumes the
    /// flag.
    /// </summary>
    private void startDrawCollabo()
    {
        PopUpPhase = PHASE.COLLABORATION;
        CollaborationPopUp.UpdatePopUp(GoeDynamicStatusManager.Instance.SelectStageID);
    }

    public void CloseDrawCollabo()
    {
        PopUpPhase = PHASE.NONE;
        DrawCollaborationPopUp = false;
        CheckNextStageEffect();
    }

    /// <summary>
    /// Shows the head notice and sets OpenStageType to RANK6. Once the list is empty,
    /// CheckNextStageEffect enters OPEN_STAGE and startOpenStage plays the rank-6 opening.
    /// </summary>
    private void startOpenRank6()
    {
        OpenRank6NoticePopUp.SetText((int)TechnicalBattleOoenNoticeList[0], true);
        PopUpPhase = PHASE.OPEN_RANK6;
        penRank6Tween.Play(true);
        UpdateMask(true);
        GoeDynamicStatusManager.Instance.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.RANK6;
    }

    /// <summary>
    /// The noticed value becomes the selection at level 5. An area number maps to that area's first
    /// stage (area 4 gives 401), and an event stage ID is used as it is.
    /// </summary>
    public void startCloseRank6()
    {
        PopUpPhase = PHASE.NONE;
        penRank6Tween.Play(false);
        UpdateMask(false);
        GoeUserStatusManager.Instance.SetTechnicalBattleOoenNotice((int)TechnicalBattleOoenNoticeList[0]);
        if ((int)TechnicalBattleOoenNoticeList[0] < GoeUserStatusManager.Instance.StartEventStageID)
        {
            GoeDynamicStatusManager.Instance.SelectStageID = (int)TechnicalBattleOoenNoticeList[0] * 100 + 1;
            GoeDynamicStatusManager.Instance.SelectStageLV = 5;
        }
        else
        {
            GoeDynamicStatusManager.Instance.SelectStageID = (int)TechnicalBattleOoenNoticeList[0];
            GoeDynamicStatusManager.Instance.SelectStageLV = 5;
        }
        GoeUserStatusManager.Instance.SetSelectStageID(GoeDynamicStatusManager.Instance.SelectStageID);
        StartCoroutine(WaitCloseRank6Notic());
    }

    /// <summary>
    /// The head is removed 0.3 s after closing, then the chain continues with the next notice or
    /// the rank-6 opening.
    /// </summary>
    private IEnumerator WaitCloseRank6Notic()
    {
        yield return new WaitForSeconds(0.3f);
        TechnicalBattleOoenNoticeList.RemoveAt(0);
        CheckNextStageEffect();
        yield break;
    }

    /// <summary>
    /// Opens the weak or limit stage list with a title chosen by the recorded weekday, 1 to 7. Any
    /// other value leaves the title ID at 0.
    /// </summary>
    private void startStageSelectList()
    {
        PopUpPhase = PHASE.STAGE_SELECT_LIST;
        UIScr.UpdateMenuButtonState(false);
        UIScr.UpdateDragStageState(false);
        int titleTextId = 0;
        int n;
        if (ListStageType == GoeStageSelectList.STAGE_TYPE.WEAK)
        {
            n = WeakStageWeak;
        }
        else
        {
            n = LimitStageWeak;
        }
        if (ListStageType == GoeStageSelectList.STAGE_TYPE.WEAK)
        {
            switch (n)
            {
                case 1:
                    titleTextId = 400020101;
                    break;
                case 2:
                    titleTextId = 400020201;
                    break;
                case 3:
                    titleTextId = 400020301;
                    break;
                case 4:
                    titleTextId = 400020401;
                    break;
                case 5:
                    titleTextId = 400020501;
                    break;
                case 6:
                    titleTextId = 400020601;
                    break;
                case 7:
                    titleTextId = 400020701;
                    break;
            }
        }
        else
        {
            switch (n)
            {
                case 1:
                    titleTextId = 410000001;
                    break;
                case 2:
                    titleTextId = 410000002;
                    break;
                case 3:
                    titleTextId = 410000003;
                    break;
                case 4:
                    titleTextId = 410000004;
                    break;
                case 5:
                    titleTextId = 410000005;
                    break;
                case 6:
                    titleTextId = 410000006;
                    break;
                case 7:
                    titleTextId = 410000007;
                    break;
            }
        }
        BackButtonScr.SetTitleLabel(titleTextId);
        BackButtonTween.Play(true);
        UpdateMask(true);
        StageSelectList.SetUp(ListStageType);
    }

    /// <summary>
    /// Opens the event stage list with the back button; TapBattlePlanBackButton closes it.
    /// </summary>
    private void startEventStageList()
    {
        UpdateMask(true);
        UIScr.UpdateMenuButtonState(false);
        UIScr.UpdateDragStageState(false);
        BackButtonScr.SetTitleLabel(2002122);
        BackButtonTween.Play(true);
        EventStageList.EnabledEvenstStageList();
    }

    /// <summary>
    /// Fills the friend data at once, but shows the pop-up only after the result animation ends.
    /// </summary>
    private void startFriendRequest()
    {
        PopUpPhase = PHASE.FRIEND_REQUEST;
        AddFriend.SetFriendData();
        StartCoroutine(WaitFriendRequest());
    }

    private IEnumerator WaitFriendRequest()
    {
        while (ResultEffectDraw)
        {
            yield return new WaitForFixedUpdate();
        }
        FriendTween.Play(true);
        UpdateMask(true);
        yield break;
    }

    /// <summary>
    /// A forced friend request also reruns the first tutorial check.
    /// </summary>
    public void closeFriendRequest()
    {
        PopUpPhase = PHASE.NONE;
        FriendTween.Play(false);
        UpdateMask(false);
        if (UIScr.ForceRequestFriends)
        {
            UIScr.ForceRequestFriends = false;
            UIScr.FirestCheckTutorials();
        }
        CheckNextStageEffect();
    }

    /// <summary>
    /// The menu opens only from level 3 up, not within 0.3 s after TapBattlePlanBackButton, and not
    /// while the helper list or a level base is open.
    /// </summary>
    public void TapMenuOpenButton()
    {
        if (GoeUserStatusManager.Instance.GetLevel() < 3)
        {
            UnityEngine.Debug.LogWarning("TapMenuOpenButton() don't player level 3!");
            return;
        }
        if (menuOpenLockTime > 0f && menuOpenLockTime >= Time.time)
        {
            UnityEngine.Debug.LogWarning("TapMenuOpenButton() menuOpenLockTime is enabled!");
            return;
        }
        if (StagePhase != PHASE.SELECT_BACKER && StagePhase != PHASE.LEVEL_SELECT)
        {
            UIScr.MenuOpenClose();
            return;
        }
        UnityEngine.Debug.LogWarning("TapMenuOpenButton() stage phase lock!");
    }

    public void TapMenuButton(UnityEngine.GameObject tapped)
    {
        string name = tapped.name;
        TapMenuButton(name);
    }

    /// <summary>
    /// Dispatches a menu button by its GameObject name. Friend and Member only switch the menu
    /// page. Every other name, including unknown ones, then enters ADD_SCENE and hides the map, so
    /// a new entry must start its sub-scene or view in the switch.
    /// </summary>
    public void TapMenuButton(string name)
    {
        if (SceneMove)
        {
            return;
        }
        if (StagePhase == PHASE.ADD_SCENE)
        {
            return;
        }
        // Only these names are checked by CheckOpen, and only MemberUpGrade can be locked there.
        if (name == "ItemUpGrade" || name == "SkillUpGrade" || name == "MemberUpGrade" || name == "Member")
        {
            if (!CheckOpen(name))
            {
                return;
            }
        }
        // Ignored while the party window's list is scrolling.
        if (StagePhase == PHASE.PARTY_INFO && PartyVerification.CheckListMove())
        {
            return;
        }
        // Cleared here and set again by ChangeAddingScene, so SceneReStart fades in only after a
        // sub-scene that was entered with a fade.
        FadeInOut = false;
        switch (name)
        {
            case "Friend":
                ChangeMenuButtonDraw(GoeStageSelectUI.MENU_TYPE.FRIEND);
                return;
            case "Member":
                ChangeMenuButtonDraw(GoeStageSelectUI.MENU_TYPE.MEMBER);
                return;
            case "Slot":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.SLOT));
                break;
            case "Other":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.OTHER));
                break;
            case "Info":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.INFOLIST));
                break;
            case "Ranking":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.RANKING));
                break;
            case "EquipUpGrade":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.EQUIP));
                break;
            case "Party":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.MEMBER_CHANGE));
                break;
            case "Quest":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.QUEST));
                break;
            case "MemberUpGrade":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.MEMBER_UPGRADE));
                break;
            case "FriendList":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.FRIEND_LIST));
                break;
            case "AddFriend":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.ADD_FRIEND));
                break;
            case "Profile":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.PROFILE));
                break;
            case "ItemSell":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.ITEMSELL));
                break;
            case "Ticket":
                this.StartCoroutine(ChangeAddingScene(GoeSceneManager.SCENE.TICKET));
                break;
            case "FriendInfo":
                DrawFriendStatus();
                break;
        }
        // The previous phase is saved in OldPhase, so SceneReStart can restore it on return.
        changeStageSelectState(PHASE.ADD_SCENE);
        UpdateStageIconState(false);
        UpdatePopUpCollider(false);
        UIScr.UpdateMenuButtonState(false);
        UIScr.UpdateDragStageState(false);
        PartyVerification.UpdateButtonState(false, GoeDynamicStatusManager.Instance.FadeTime);
        BackButtonCollider.enabled = false;
        // The map objects are hidden only after FadeTime, once the screen has blacked out.
        base.Invoke("EraseStageSelectObject", GoeDynamicStatusManager.Instance.FadeTime);
        GoeAdMobManager.Instance.HideBunner();
    }

    /// <summary>
    /// MemberUpGrade needs the player level to be at least DrawNPCUpGradeLevel. Below that, a
    /// dialog naming the required level opens and the tap is refused.
    /// </summary>
    private bool CheckOpen(string _name)
    {
        bool locked = false;
        int intVal = 0;
        ArrayList arrayList = new ArrayList();
        string name = _name;
        if (name != null && name == "MemberUpGrade")
        {
            if (GoeUserStatusManager.Instance.GetLevel() < GoeDynamicStatusManager.Instance.DrawNPCUpGradeLevel)
            {
                locked = true;
                arrayList.Add(GoeDynamicStatusManager.Instance.DrawNPCUpGradeLevel);
                intVal = 20000039;
            }
        }
        if (locked)
        {
            CallBack.CallBack cb = new CallBack.CallBack(LVisnotEnough);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, intVal, arrayList);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Common close callback for refusal dialogs. It restores the menu and dragging and returns to
    /// SELECT_STAGE.
    /// </summary>
    private void LVisnotEnough(NorvaLix.CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
        UIScr.UpdateMenuButtonState(true);
        UIScr.UpdateDragStageState(true);
        UpdateMask(false);
        PopUpPhase = PHASE.NONE;
        changeStageSelectState(PHASE.SELECT_STAGE);
    }

    /// <summary>
    /// Shows the status of the backer currently picked in the helper list.
    /// </summary>
    private void DrawFriendStatus()
    {
        int cd = (int)SelectBackerScr.SelectFriendData["friend_cd"];
        DrawFriendStatus(cd);
    }

    /// <summary>
    /// OldPhase is saved so EraseFriendStatus can return to it. The method name EraseFriendStatus
    /// is handed to the view for when it closes.
    /// </summary>
    public void DrawFriendStatus(int cd)
    {
        FriendStatus = UnityEngine.Object.Instantiate(FriendStatusPrefab);
        if (FriendStatus != null)
        {
            OldPhase = StagePhase;
            FriendStatus.transform.parent = base.transform;
            FriendStatus.transform.localScale = UnityEngine.Vector3.one;
            GoeFrinedStatus friendStatus = FriendStatus.GetComponent<GoeFrinedStatus>();
            friendStatus.StartDrawFriendStatus(cd, base.transform, "EraseFriendStatus", new UnityEngine.Vector3(0f, 0f, -700f));
        }
    }

    /// <summary>
    /// Destroys the friend status view and restores the map as SceneReStart does, returning to
    /// OldPhase through changeStageSelectState. That reruns the phase's start method, unlike
    /// SceneReStart.
    /// </summary>
    private void EraseFriendStatus()
    {
        UIScr.ButtonList[UIScr.MenuButtonIndex].enabled = false;
        UIScr.ButtonList[UIScr.TickeBtuttonIndex].enabled = false;
        UIScr.FirestCheckTutorials();
        changeStageSelectState(OldPhase);
        UnityEngine.Object.DestroyObject(FriendStatus);
        FriendStatus = null;
        SetChildPanelState(true);
        StageIcon.UpdateBasePanel(true);
        GoeSceneManager.Instance.StageSelectBG.enabled = true;
        CharaIcon.gameObject.SetActiveRecursively(true);
        PartyVerification.ResetPanel();
        UIScr.UpdateMenuPanel();
        if (MVPBossList.Count != 0)
        {
            foreach (BriterenAvatar mvpBoss in MVPBossList.Values)
            {
                mvpBoss.gameObject.SetActiveRecursively(true);
            }
        }
        if (TreasureShipList.Count != 0)
        {
            foreach (BriterenAvatar treasureShip in TreasureShipList.Values)
            {
                treasureShip.gameObject.SetActiveRecursively(true);
            }
        }
        Princess.gameObject.SetActiveRecursively(true);
        Player.gameObject.SetActiveRecursively(true);
        UpdateStageIconState(true);
        UpdatePopUpCollider(true);
        UpdateStageObjectState(true);
        PartyVerification.UpdateButtonState(true, 0.1f);
        BackButtonCollider.enabled = true;
        if (WindowType == WINDOW_TYPE.NONE)
        {
            // If the view was opened over the friend request pop-up, the mask stays on because
            // that pop-up is still showing.
            if (OldPhase == PHASE.FRIEND_REQUEST)
            {
                UpdateMask(true);
            }
            else
            {
                UpdateMask(false);
            }
        }
        UIScr.ButtonList[UIScr.MenuButtonIndex].enabled = true;
        UIScr.ButtonList[UIScr.TickeBtuttonIndex].enabled = true;
        HelperCamera.active = true;
        if (GoeOptionSettings.Instance.GetOptionRSS())
        {
            UIScr.UpdateRSSState(true);
            UIScr.StartRSS();
        }
        else
        {
            UIScr.UpdateRSSState(false);
        }
        if (AfterResume)
        {
            CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinReGetStageInfo);
            GalreBexVariable.Instance.WorldMap(cb);
        }
    }

    /// <summary>
    /// Switches the menu to another page of buttons.
    /// </summary>
    private void ChangeMenuButtonDraw(GoeStageSelectUI.MENU_TYPE _type)
    {
        MenuType = _type;
        UIScr.StartMenuButtonTween(_type);
        UIScr.UpdateMenuButtonDrawState(_type);
        UIScr.MenuOpenSecond();
    }

    /// <summary>
    /// Waits for the blackout to finish (FadeTime plus 0.2 s), then shifts every anchor down 100
    /// units and adds the sub-scene. SceneReStart undoes the shift.
    /// </summary>
    private IEnumerator ChangeAddingScene(GoeSceneManager.SCENE Scene)
    {
        FadeInOut = true;
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime + 0.2f));
        UpdateAnchorPos(false);
        GoeSceneManager.Instance.AddingScene(Scene);
        yield break;
    }

    /// <summary>
    /// Moves every collected anchor between its normal offset and 100 units down. AllAnchor must be
    /// filled by SetAllAnchor.
    /// </summary>
    private void UpdateAnchorPos(bool _fadein)
    {
        for (int i = 0; i < AllAnchor.Length; i++)
        {
            if (_fadein)
            {
                AllAnchor[i].relativeOffset = UnityEngine.Vector2.zero;
            }
            else
            {
                AllAnchor[i].relativeOffset = new UnityEngine.Vector2(0f, -100f);
            }
        }
    }

    /// <summary>
    /// Hides the map under an added sub-scene. A pending result animation is ended first so it does
    /// not continue out of sight.
    /// </summary>
    private void EraseStageSelectObject()
    {
        if (WaitPlayerEndSkill)
        {
            PlayerEndSkill();
        }
        SetChildPanelState(false);
        StageIcon.UpdateBasePanel(false);
        Princess.gameObject.SetActiveRecursively(false);
        Player.gameObject.SetActiveRecursively(false);
        if (MVPBossList.Count != 0)
        {
            foreach (BriterenAvatar mvpBoss in MVPBossList.Values)
            {
                mvpBoss.gameObject.SetActiveRecursively(false);
            }
        }
        if (TreasureShipList.Count != 0)
        {
            foreach (BriterenAvatar treasureShip in TreasureShipList.Values)
            {
                treasureShip.gameObject.SetActiveRecursively(false);
            }
        }
        GoeSceneManager.Instance.StageSelectBG.enabled = false;
        UpdateStageObjectState(false);
        CharaIcon.gameObject.SetActiveRecursively(false);
        UIScr.EraseTutorials();
        HelperCamera.active = false;
    }

    /// <summary>
    /// The mask image and its collider always change together, so a visible mask also blocks taps
    /// to the map.
    /// </summary>
    public void UpdateMask(bool _state)
    {
        MaskImage.enabled = _state;
        MaskCollider.enabled = _state;
    }

    /// <summary>
    /// Opens the helper list by sliding the battle plan panels from 0 to -1512. The party window is
    /// reached by sliding further to -3024, and TapBattlePlanBackButton slides back one step.
    /// </summary>
    public void TapSelectBacker()
    {
        WindowType = WINDOW_TYPE.HELPER;
        changeStageSelectState(PHASE.SELECT_BACKER);
        UIScr.UpdateMenuButtonState(false);
        UIScr.UpdateDragStageState(false);
        SelectBackerScr.ResetList(ResetHelperList);
        SelectBackerScr.SetFriend();
        BackButtonScr.SetTitleLabel(2014008);
        ResetHelperList = false;
        BattlePlanTween.from = UnityEngine.Vector3.zero;
        BattlePlanTween.to = new UnityEngine.Vector3(-1512f, 0f, 0f);
        BattlePlanTween.Reset();
        BattlePlanTween.Play(true);
        BackButtonTween.Play(true);
        UpdateMask(true);
    }

    private void FinDrawTutorials()
    {
    }

    /// <summary>
    /// Saves the tutorial state on the server; the result is not acted on.
    /// </summary>
    private void FinDrawTutorialsTechnicalStage()
    {
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinSaveUserTutorial);
        GalreBexVariable.Instance.SaveUserTutorial(cb);
    }

    private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
        }
    }

    /// <summary>
    /// Steps back one level: from the helper list to the map, from the party window to the helper
    /// list, or out of the stage list or event list. The menu button is then locked for 0.3 s (see
    /// TapMenuOpenButton).
    /// </summary>
    public void TapBattlePlanBackButton()
    {
        bool playPlanTween = false;
        // Leaving the helper list clears the selection flags and resumes a deferred chain.
        if (StagePhase == PHASE.SELECT_BACKER)
        {
            WindowType = WINDOW_TYPE.NONE;
            BattlePlanTween.from = new UnityEngine.Vector3(-1512f, 0f, 0f);
            BattlePlanTween.to = UnityEngine.Vector3.zero;
            BackButtonTween.Play(false);
            SelectBackerScr.Range.StopCheckRange = true;
            UpdateMask(false);
            MoveLevelBase = false;
            isTreasureShipStage = false;
            isMVPBossStage = false;
            changeStageSelectState(PHASE.SELECT_STAGE);
            if (WaitResumePopUp)
            {
                WaitResumePopUp = false;
                CheckNextStageEffect();
            }
            playPlanTween = true;
        }
        else if (StagePhase == PHASE.PARTY_INFO)
        {
            WindowType = WINDOW_TYPE.HELPER;
            changeStageSelectState(PHASE.SELECT_BACKER);
            BattlePlanTween.from = new UnityEngine.Vector3(-3024f, 0f, 0f);
            BattlePlanTween.to = new UnityEngine.Vector3(-1512f, 0f, 0f);
            BackButtonScr.StartChangeEffect(2014008);
            SelectBackerScr.Range.StopCheckRange = false;
            playPlanTween = true;
        }
        else if (StagePhase == PHASE.STAGE_SELECT_LIST)
        {
            PopUpPhase = PHASE.NONE;
            StageSelectList.CloseSelectStageList();
            BackButtonTween.Play(false);
            StageSelectList.Range.StopCheckRange = true;
            UpdateMask(false);
            changeStageSelectState(PHASE.SELECT_STAGE);
            if (WaitResumePopUp)
            {
                WaitResumePopUp = false;
                CheckNextStageEffect();
            }
        }
        else if (StagePhase == PHASE.EVENT_STAGE_LIST)
        {
            UpdateMask(false);
            UIScr.UpdateMenuButtonState(true);
            UIScr.UpdateDragStageState(true);
            BackButtonTween.Play(false);
            EventStageList.DisabledEvenstStageList();
            changeStageSelectState(PHASE.SELECT_STAGE);
        }
        if (playPlanTween)
        {
            BattlePlanTween.Reset();
            BattlePlanTween.Play(true);
        }
        menuOpenLockTime = Time.time + 0.3f;
    }

    /// <summary>
    /// Selects again the stage last tapped.
    /// </summary>
    private void WaitCloseLevelBase()
    {
        SetSelectStageInfo(SelectStageID);
    }

    /// <summary>
    /// A background tap closes the level base when LevelState is CLOSE, and otherwise passes the
    /// tap to the move controller. It is ignored during a scene change, map scrolling or level-base
    /// movement.
    /// </summary>
    public void TapStageSelectBG()
    {
        if (SceneMove)
        {
            return;
        }
        if (StageIconBaseMoveController.MoveStage)
        {
            return;
        }
        if (MoveLevelBase)
        {
            return;
        }
        if (LevelState == MENU_STATE.CLOSE)
        {
            CloseLevelBaseForDrag();
        }
        else
        {
            StageIconBaseMoveController.TapHitArea();
        }
    }

    public void TapStageButton(UnityEngine.GameObject tapped)
    {
        string name = tapped.name;
        TapStageButton(name);
    }

    /// <summary>
    /// The stage ID is parsed from the button name: "Button305" gives 305. It is stored before the
    /// guards, so a refused tap still updates SelectStageID.
    /// </summary>
    public void TapStageButton(string ID)
    {
        SelectStageID = int.Parse(ID.Replace("Button", string.Empty));
        if (SceneMove)
        {
            return;
        }
        if (StageIconBaseMoveController.MoveStage)
        {
            return;
        }
        if (MoveLevelBase)
        {
            return;
        }
        // The tap is accepted only with the menu and help closed and with StagePhase from INIT up
        // to, but not including, FIRST_OPEN_STAGE, which relies on the declared order of PHASE.
        if (MenuState == MENU_STATE.CLOSE && StagePhase >= PHASE.INIT && StagePhase < PHASE.FIRST_OPEN_STAGE && HelpState == MENU_STATE.CLOSE)
        {
            StageIconBaseMoveController.TapHitArea();
            StageIconBaseMoveController.TapScreen = false;
            MoveLevelBase = true;
            SetSelectStageInfo(SelectStageID);
        }
    }

    /// <summary>
    /// Selects a normal stage and opens its level base. Ship stages skip the level base and go
    /// straight to level 1.
    /// </summary>
    public void SetSelectStageInfo(int sID)
    {
        // The per-selection values are reset to defaults first: no second-time flag, no required
        // NPC, no weekday, no discount and 100 % coin ratio.
        EventStageisSecond = false;
        StageNeedNPC = -1;
        GoeDynamicStatusManager.Instance.SelectStageWeek = -1;
        GoeDynamicStatusManager.Instance.SelectStageRatioEnt = 0;
        GoeDynamicStatusManager.Instance.SelectStageRatioCoin = 100;
        // Unopened stages are ignored. GetStageClearData must return an entry for sID.
        if (!GoeUserStatusManager.Instance.GetStageClearData(sID).Open)
        {
            return;
        }
        StageIconBaseMoveController.SetSelectAreaID(sID);
        UIScr.UpdateMenuButtonState(false);
        GoeDynamicStatusManager.Instance.SelectStageID = sID;
        Hashtable hashtable = GoeUserStatusManager.Instance.GetAllStageClearData();
        StageStatusClass.StageStatusStr stageStatusStr = (StageStatusClass.StageStatusStr)hashtable[sID.ToString()];
        if (stageStatusStr != null)
        {
            GoeDynamicStatusManager.Instance.SelectStageRatioEnt = stageStatusStr.RatioEnt;
            GoeDynamicStatusManager.Instance.SelectStageRatioCoin = stageStatusStr.RatioCoin;
        }
        GoeStageIcon stageIcon = StageIcon.StageIconTable[sID.ToString()] as GoeStageIcon;
        SetModelPos(stageIcon.transform.localPosition);
        changeStageSelectState(PHASE.LEVEL_SELECT);
        GoeUserStatusManager.Instance.SetSelectStageID(sID);
        isMVPBossStage = false;
        int mvpBossIndex = MVPBossStageID.IndexOf(sID);
        isTreasureShipStage = false;
        int treasureShipIndex = TreasureShipStageID.IndexOf(sID);
        // An MVP boss stage is checked first and leaves the flags cleared. Otherwise a ship stage
        // is checked, and only then is the stage treated as normal.
        if (mvpBossIndex != -1)
        {
        }
        else if (treasureShipIndex != -1)
        {
            // For a ship stage the map stage is swapped for the ship's event stage ID from
            // TreasureEventID, and the story is dropped.
            isTreasureShipStage = true;
            int eventStageId = (int)TreasureEventID[sID];
            GoeDynamicStatusManager.Instance.SelectStageID = eventStageId;
            GoeDynamicStatusManager.Instance.SelectBattleType = GetEventStageType(eventStageId);
            GoeDynamicStatusManager.Instance.SelectStory = string.Empty;
        }
        else
        {
            GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedatas");
            if (tableData.ContainsId(sID))
            {
                // A story_before of none means no pre-battle story. A value is played before the
                // battle through the STORY scene chosen in ChangeScene.
                if (tableData.GetStringFromId(sID, "story_before") != "none")
                {
                    GoeDynamicStatusManager.Instance.SelectStory = tableData.GetStringFromId(sID, "story_before");
                    GoeDynamicStatusManager.Instance.isAfterBattle = false;
                }
                else
                {
                    GoeDynamicStatusManager.Instance.SelectStory = string.Empty;
                }
            }
            // Normal battle unless the ID is in one of the event lists; event IDs get their type
            // from GetEventStageType.
            if (EventStageID.IndexOf(sID) == -1 && WeakStageIDList.IndexOf(sID) == -1 && LimitStageIDList.IndexOf(sID) == -1)
            {
                GoeDynamicStatusManager.Instance.SelectBattleType = GoeDynamicStatusManager.BattleType.NormalBattle;
            }
            else
            {
                GoeDynamicStatusManager.Instance.SelectBattleType = GetEventStageType(sID);
            }
        }
        UpdateLevelBase();
    }

    private void WaitCloseEventLevelBase()
    {
        SetSelectEventStageInfo(SelectStageID);
    }

    public void TapEventStageButton(UnityEngine.GameObject tapped)
    {
        string name = tapped.name;
        TapEventStageIDButton(name);
    }

    /// <summary>
    /// Handles a tap on an event icon. The weak and limit buttons open a stage list instead of a
    /// level base, and a type 4 stage with no time left is refused.
    /// </summary>
    public void TapEventStageIDButton(string ID)
    {
        SelectStageID = int.Parse(ID.Replace("Button", string.Empty));
        if (SceneMove)
        {
            return;
        }
        if (StageIconBaseMoveController.MoveStage)
        {
            return;
        }
        if (MoveLevelBase)
        {
            return;
        }
        GoeDynamicStatusManager.Instance.SelectStageWeek = -1;
        GoeDynamicStatusManager.Instance.SelectStageRatioEnt = 0;
        GoeDynamicStatusManager.Instance.SelectStageRatioCoin = 100;
        if (MenuState == MENU_STATE.CLOSE && StagePhase >= PHASE.INIT && StagePhase < PHASE.FIRST_OPEN_STAGE && HelpState == MENU_STATE.CLOSE)
        {
            // The model moves to the group's top icon and that ID is saved as the selection, but
            // no level base opens: the list is shown instead.
            if (SelectStageID == WeakButtonID || SelectStageID == LimitButtonID)
            {
                if (SelectStageID == WeakButtonID)
                {
                    ListStageType = GoeStageSelectList.STAGE_TYPE.WEAK;
                }
                else
                {
                    ListStageType = GoeStageSelectList.STAGE_TYPE.LIMIT;
                }
                changeStageSelectState(PHASE.STAGE_SELECT_LIST);
                int stageId;
                if (SelectStageID == WeakButtonID)
                {
                    stageId = WeakStageTopID;
                }
                else
                {
                    stageId = LimitStageTopID;
                }
                UnityEngine.GameObject eventIcon = (UnityEngine.GameObject)EventStageIcon[stageId];
                if (eventIcon != null)
                {
                    GoeStageIcon stageIcon = eventIcon.GetComponent<GoeStageIcon>();
                    if (stageIcon != null && stageIcon.StandPoint != null)
                    {
                        SetModelPos(eventIcon.transform.localPosition + stageIcon.StandPoint.transform.localPosition);
                    }
                    else
                    {
                        SetModelPos(eventIcon.transform.localPosition);
                    }
                }
                else
                {
                    SetModelPos(UnityEngine.Vector3.zero);
                }
                GoeUserStatusManager.Instance.SetSelectStageID(stageId);
                return;
            }
            ArrayList stageEventData = GoeDynamicStatusManager.Instance.StageEventData;
            Hashtable hashtable = null;
            foreach (object obj in stageEventData)
            {
                Hashtable eventData = (Hashtable)obj;
                int eventStageId = (int)eventData["stage_id"];
                if (SelectStageID == eventStageId)
                {
                    hashtable = eventData;
                    break;
                }
            }
            // Type 4 needs a positive time_limit, and its weekday is recorded for the battle.
            if (hashtable != null && (int)hashtable["event_type"] == 4)
            {
                int timeLimit = (int)hashtable["time_limit"];
                if (timeLimit <= 0)
                {
                    CallBack.CallBack cb = new CallBack.CallBack(LVisnotEnough);
                    GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000080, null);
                    return;
                }
                GoeDynamicStatusManager.Instance.SelectStageWeek = (int)hashtable["weekday"];
            }
            StageIconBaseMoveController.TapHitArea();
            StageIconBaseMoveController.TapScreen = false;
            SetSelectEventStageInfo(SelectStageID);
        }
    }

    /// <summary>
    /// Like SetSelectStageInfo, for event stages. It adds the limit check for type 4 and the
    /// required-NPC check before the level base opens.
    /// </summary>
    public void SetSelectEventStageInfo(int sID)
    {
        EventStageisSecond = false;
        StageNeedNPC = -1;
        UIScr.UpdateMenuButtonState(false);
        GoeDynamicStatusManager.Instance.SelectStageID = sID;
        Hashtable hashtable = GoeUserStatusManager.Instance.GetAllStageClearData();
        StageStatusClass.StageStatusStr stageStatusStr = (StageStatusClass.StageStatusStr)hashtable[sID.ToString()];
        if (stageStatusStr != null)
        {
            GoeDynamicStatusManager.Instance.SelectStageRatioEnt = stageStatusStr.RatioEnt;
            GoeDynamicStatusManager.Instance.SelectStageRatioCoin = stageStatusStr.RatioCoin;
        }
        GoeUserStatusManager.Instance.SetSelectStageID(sID);
        // NotUpdateModelPos is a one-shot skip of the model move, consumed here.
        if (!NotUpdateModelPos)
        {
            UnityEngine.GameObject eventIcon = (UnityEngine.GameObject)EventStageIcon[sID];
            if (eventIcon != null)
            {
                GoeStageIcon stageIcon = eventIcon.GetComponent<GoeStageIcon>();
                if (stageIcon != null)
                {
                    if (stageIcon.StandPoint != null)
                    {
                        SetModelPos(eventIcon.transform.localPosition + stageIcon.StandPoint.transform.localPosition);
                    }
                    else
                    {
                        SetModelPos(eventIcon.transform.localPosition);
                    }
                }
                else
                {
                    SetModelPos(eventIcon.transform.localPosition);
                }
            }
            else
            {
                SetModelPos(UnityEngine.Vector3.zero);
            }
        }
        else
        {
            NotUpdateModelPos = false;
        }
        changeStageSelectState(PHASE.LEVEL_SELECT);
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedatas");
        if (tableData.ContainsId(sID))
        {
            if (tableData.GetStringFromId(sID, "story_before") != "none")
            {
                GoeDynamicStatusManager.Instance.SelectStory = tableData.GetStringFromId(sID, "story_before");
                GoeDynamicStatusManager.Instance.isAfterBattle = false;
            }
            else
            {
                GoeDynamicStatusManager.Instance.SelectStory = string.Empty;
            }
        }
        if (EventStageID.IndexOf(sID) == -1 && WeakStageIDList.IndexOf(sID) == -1 && LimitStageIDList.IndexOf(sID) == -1)
        {
            GoeDynamicStatusManager.Instance.SelectBattleType = GoeDynamicStatusManager.BattleType.NormalBattle;
        }
        else
        {
            GoeDynamicStatusManager.Instance.SelectBattleType = GetEventStageType(sID);
        }
        bool openLevelBase = true;
        int intVal = GoeDynamicStatusManager.Instance.SelectStageID;
        if (tableData.ContainsId(intVal))
        {
            ArrayList stageEventData = GoeDynamicStatusManager.Instance.StageEventData;
            Hashtable selectedEvent = null;
            foreach (object obj in stageEventData)
            {
                Hashtable eventData = (Hashtable)obj;
                int stageId = (int)eventData["stage_id"];
                if (SelectStageID == stageId)
                {
                    selectedEvent = eventData;
                    break;
                }
            }
            // Type 4 stops at LIMIT_CHECK. WaitEraseLimitCheckPopUp continues after the player
            // accepts.
            if (selectedEvent != null && (int)selectedEvent["event_type"] == 4)
            {
                changeStageSelectState(PHASE.LIMIT_CHECK);
                return;
            }
            // A nonzero need_npc_id shows the NPC pop-up instead of the level base; zero clears
            // the mask.
            if (tableData.ContainsKey("need_npc_id"))
            {
                int needNpcId = tableData.GetIntFromId(intVal, "need_npc_id");
                if (needNpcId != 0)
                {
                    openLevelBase = false;
                    UpdateNeedNPCPopUp(needNpcId);
                }
                else
                {
                    UpdateMask(false);
                }
            }
        }
        if (openLevelBase)
        {
            UpdateLevelBase();
        }
    }

    /// <summary>
    /// Maps the event type of sID to a battle type: 4 Guerrilla, 3 TreasureShip, 5 ExTreasureShip,
    /// 13 ChaseTreasureShip. Other types and unknown IDs give EventStage, and only the first
    /// matching entry counts.
    /// </summary>
    private GoeDynamicStatusManager.BattleType GetEventStageType(int sID)
    {
        GoeDynamicStatusManager.BattleType result = GoeDynamicStatusManager.BattleType.EventStage;
        ArrayList stageEventData = GoeDynamicStatusManager.Instance.StageEventData;
        foreach (object obj in stageEventData)
        {
            Hashtable hashtable = (Hashtable)obj;
            int stageId = (int)hashtable["stage_id"];
            if (stageId == sID)
            {
                int eventType = (int)hashtable["event_type"];
                if (eventType == 4)
                {
                    result = GoeDynamicStatusManager.BattleType.Guerrilla;
                }
                else if (eventType == 3)
                {
                    result = GoeDynamicStatusManager.BattleType.TreasureShip;
                }
                else if (eventType == 5)
                {
                    result = GoeDynamicStatusManager.BattleType.ExTreasureShip;
                }
                else if (eventType == 13)
                {
                    result = GoeDynamicStatusManager.BattleType.ChaseTreasureShip;
                }
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Invoked 0.3 s after the level base opens, so taps are blocked while it moves.
    /// </summary>
    private void WaitLevelBaseMove()
    {
        MoveLevelBase = false;
    }

    /// <summary>
    /// Normal stages open the level base at level 1 and block taps for 0.3 s. MVP and ship stages
    /// go straight to TapStageStartButton with level 1.
    /// </summary>
    private void UpdateLevelBase()
    {
        if (!isMVPBossStage && !isTreasureShipStage)
        {
            GoeDynamicStatusManager.Instance.SelectStageLV = 1;
            MoveLevelBase = true;
            UIScr.UpdateLevelBase();
            if (LevelState == MENU_STATE.CLOSE)
            {
                UIScr.OpenLevelBase(true);
            }
            LevelState = MENU_STATE.OPEN;
            UIScr.SetArrowPos();
            base.Invoke("WaitLevelBaseMove", 0.3f);
        }
        else
        {
            TapStageStartButton("LevelBase1");
        }
    }

    /// <summary>
    /// Closes the level base from its button, enabling the menu again and clearing the ship and MVP
    /// flags.
    /// </summary>
    public void TapCloseLevelBase()
    {
        LevelState = MENU_STATE.CLOSE;
        UIScr.UpdateMenuButtonState(true);
        UIScr.CloseLevelBase();
        changeStageSelectState(PHASE.SELECT_STAGE);
        StageIconBaseMoveController.TapScreen = false;
        isTreasureShipStage = false;
        isMVPBossStage = false;
    }

    /// <summary>
    /// Closes the level base without touching the menu button state.
    /// </summary>
    public void CloseLevelBaseForDrag()
    {
        LevelState = MENU_STATE.CLOSE;
        UIScr.CloseLevelBase();
        changeStageSelectState(PHASE.SELECT_STAGE);
    }

    /// <summary>
    /// Opens the party window for the picked backer by sliding the panels from -1512 to -3024.
    /// </summary>
    public void TapFriendButton()
    {
        WindowType = WINDOW_TYPE.PARTY;
        changeStageSelectState(PHASE.PARTY_INFO);
        PartyVerification.SetPartyData(SelectBackerScr.SelectFriendData);
        GoeDynamicStatusManager.Instance.SelectFriendData = SelectBackerScr.SelectFriendData;
        BattlePlanTween.from = new UnityEngine.Vector3(-1512f, 0f, 0f);
        BattlePlanTween.to = new UnityEngine.Vector3(-3024f, 0f, 0f);
        BattlePlanTween.Reset();
        BattlePlanTween.Play(true);
        BackButtonScr.StartChangeEffect(2002063);
    }

    /// <summary>
    /// All four deck slots must hold an NPC (ID above 0), and a required NPC must be in the
    /// selected deck. Either failure shows a dialog that returns to the map.
    /// </summary>
    public void TapKickButton()
    {
        GoeDeckInfo selectDeck = PartyVerification.GetSelectDeck();
        int[] npcIDs = selectDeck.NpcIDs;
        if (npcIDs[0] <= 0 || npcIDs[1] <= 0 || npcIDs[2] <= 0 || npcIDs[3] <= 0)
        {
            CallBack.CallBack cb = new CallBack.CallBack(LVisnotEnough);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000075, null);
            return;
        }
        if (StageNeedNPC != -1)
        {
            bool inDeck = false;
            GoeDeckInfo deckInfo = GoeUserStatusManager.Instance.GetDeckInfo(PartyVerification.NowIndex);
            for (int i = 0; i < deckInfo.NpcIDs.Length; i++)
            {
                if (deckInfo.NpcIDs[i] == StageNeedNPC)
                {
                    inDeck = true;
                }
            }
            if (!inDeck)
            {
                CallBack.CallBack cb2 = new CallBack.CallBack(LVisnotEnough);
                GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb2, 20000058, null);
                return;
            }
        }
        StartCoroutine(ChangeScene());
    }

    /// <summary>
    /// The close is ignored while the new-item effect is playing.
    /// </summary>
    public void TapLoginBonusdButton()
    {
        if (LoginBonus.DrawNewGetEffect)
        {
            return;
        }
        PopUpPhase = PHASE.NONE;
        GoeDynamicStatusManager.Instance.DrawLoginBonus = 0;
        LoginBonusTween.Play(false);
        UpdateMask(false);
        StartCoroutine(WaitEraseLoginBonus());
    }

    /// <summary>
    /// Waits 0.31 s, then parks and clears the panel before continuing the chain.
    /// </summary>
    private IEnumerator WaitEraseLoginBonus()
    {
        yield return new WaitForSeconds(0.31f);
        LoginBonus.transform.localPosition = LoginBonusTween.from;
        LoginBonus.EraseLoginBonus();
        CheckNextStageEffect();
        yield break;
    }

    public void TapStageStartButton(UnityEngine.GameObject tapped)
    {
        string name = tapped.name;
        TapStageStartButton(name);
    }

    /// <summary>
    /// The level is parsed from the button name: "LevelBase3" gives 3. Levels other than 1 drop the
    /// pre-battle story.
    /// </summary>
    private void TapStageStartButton(string ID)
    {
        int level = int.Parse(ID.Replace("LevelBase", string.Empty));
        GoeDynamicStatusManager.Instance.SelectStageLV = level;
        if (level != 1)
        {
            GoeDynamicStatusManager.Instance.SelectStory = string.Empty;
        }
        GoeDynamicStatusManager.Instance.eventStagePrice = 0L;
        LevelState = MENU_STATE.CLOSE;
        UIScr.CloseLevelBase();
        bool selectBacker = true;
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedatas");
        int intVal = GoeDynamicStatusManager.Instance.SelectStageID;
        if (tableData.ContainsId(intVal))
        {
            string col = "need_coin_rank" + level.ToString();
            if (tableData.ContainsKey(col))
            {
                int needCoin = tableData.GetIntFromId(intVal, col);
                StageStatusClass.StageStatusStr stageClearData = GoeUserStatusManager.Instance.GetStageClearData(GoeDynamicStatusManager.Instance.SelectStageID);
                if (stageClearData != null && stageClearData.RatioEnt != 0)
                {
                    // The cost comes from need_coin_rank plus the level, reduced by RatioEnt
                    // percent with integer division: 500 coins at 20 % gives 500 - 500 * 20 / 100
                    // = 400.
                    needCoin -= needCoin * stageClearData.RatioEnt / 100;
                }
                if (needCoin != 0)
                {
                    ArrayList stageEventData = GoeDynamicStatusManager.Instance.StageEventData;
                    foreach (object obj in stageEventData)
                    {
                        Hashtable hashtable = (Hashtable)obj;
                        int stageId = (int)hashtable["stage_id"];
                        int eventType = (int)hashtable["event_type"];
                        if (stageId == GoeDynamicStatusManager.Instance.SelectStageID)
                        {
                            // A type 4 event with second_time 1 is paid in tickets;
                            // gotoHelperListCoin and ChangeScene read EventStageisSecond.
                            if (eventType == 4 && hashtable.ContainsKey("second_time") && (int)hashtable["second_time"] == 1)
                            {
                                EventStageisSecond = true;
                            }
                            break;
                        }
                    }
                    selectBacker = false;
                    UpdateNeedCoinPopUp(needCoin, EventStageisSecond);
                    GoeDynamicStatusManager.Instance.eventStagePrice = needCoin;
                }
            }
        }
        // A stage with no cost goes straight to the helper list.
        if (selectBacker)
        {
            TapSelectBacker();
        }
    }

    /// <summary>
    /// Starts the battle. SceneMove is set first, so repeated taps do nothing.
    /// </summary>
    private IEnumerator ChangeScene()
    {
        if (SceneMove)
        {
            yield break;
        }
        SceneMove = true;
        if (EventStageisSecond)
        {
            // A second-time event entry takes one ticket before the battle.
            GoeUserStatusManager.Instance.setTicket(true, -1);
            NorvaLixManager.Instance.EventStageisSecond = true;
        }
        else
        {
            NorvaLixManager.Instance.EventStageisSecond = false;
        }
        GoeDynamicStatusManager.Instance.OpenStageID = 0;
        WindowType = WINDOW_TYPE.NONE;
        GoeSoundManager2.Instance.StopBgm(0.5f);
        // Waits until the tips screen covers the map, then shows the wait circle during the server
        // check.
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));
        GoePopUpManager.Instance.DrawWaitCircle(true);
        if (!NorvaLixManager.Instance.CheckBattleInitData())
        {
            yield return StartCoroutine(NorvaLixManager.Instance.StartBattleInitErrorDialog(20000089, true));
        }
        else
        {
            NorvaLixManager.Instance.UpdateNpcAvatar();
            yield return StartCoroutine(NorvaLixManager.Instance.SendBattlePlanning(null, null));
            // If battle planning fails, the selection is backed out and the screen fades in again.
            if (GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success)
            {
                TapBattlePlanBackButton();
                GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
            }
            else
            {
                GoeAvatarManager.Instance.RecycleAvatar("princess");
                GoeAvatarManager.Instance.RecycleAvatar("player");
                if (MVPBossList.Count != 0)
                {
                    foreach (BriterenAvatar mvpBoss in MVPBossList.Values)
                    {
                        GoeAvatarManager.Instance.RecycleAvatar(mvpBoss);
                    }
                }
                if (TreasureShipList.Count != 0)
                {
                    foreach (BriterenAvatar treasureShip in TreasureShipList.Values)
                    {
                        GoeAvatarManager.Instance.RecycleAvatar(treasureShip);
                    }
                }
                PartyVerification.RecycleItemIcon();
                GoeDynamicStatusManager.Instance.GotoBattle = true;
                // An empty SelectStory goes straight to BATTLE; otherwise STORY plays first.
                if (GoeDynamicStatusManager.Instance.SelectStory.Length == 0)
                {
                    GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.BATTLE);
                }
                else
                {
                    GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.STORY);
                }
                GoeAdMobManager.Instance.HideBunner();
            }
        }
        yield break;
    }

    /// <summary>
    /// Returns to login: blacks out, destroys all avatars and clears both status stores. It waits
    /// one frame before changing scene.
    /// </summary>
    public IEnumerator ChangeLoginScene()
    {
        if (SceneMove)
        {
            yield break;
        }
        SceneMove = true;
        GoeDynamicStatusManager.Instance.GameStart = true;
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
        GoeAvatarManager.Instance.DestroyAllAvatar();
        GoeUserStatusManager.Instance.ClearAllData();
        GoeDynamicStatusManager.Instance.ClearAllData();
        PartyVerification.RecycleItemIcon();
        yield return new WaitForEndOfFrame();
        GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.LOGIN);
        yield break;
    }

    private void WaitBGMove()
    {
        UIScr.UpdateDragStageState(true);
    }

    public bool GetSceneMove()
    {
        return SceneMove;
    }

    /// <summary>
    /// Collects all UIPanel components under this object for SetChildPanelState.
    /// GetComponentsInChildren skips inactive objects by default.
    /// </summary>
    public void SetChildPanel()
    {
        UIPanel[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIPanel>();
        if (componentsInChildren != null)
        {
            childPanel = componentsInChildren;
        }
    }

    /// <summary>
    /// Points every child anchor at UICamera.
    /// </summary>
    public void SetAnchor()
    {
        UIAnchor[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIAnchor>();
        if (componentsInChildren != null)
        {
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                componentsInChildren[i].uiCamera = this.UICamera;
            }
        }
    }

    /// <summary>
    /// Collects all child anchors for UpdateAnchorPos.
    /// </summary>
    public void SetAllAnchor()
    {
        UIAnchor[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIAnchor>();
        if (componentsInChildren != null)
        {
            AllAnchor = componentsInChildren;
        }
    }

    /// <summary>
    /// Pauses during the first scene setup are ignored.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (isSceneInit)
        {
            return;
        }
        StartCoroutine(CheckResume(pause));
    }

    /// <summary>
    /// On pause, stores the current time in whole seconds since 1970-01-01 UTC: the tick value of
    /// that date is subtracted and the rest divided by ticks per second. On resume, more than 300 s
    /// later, data is refreshed.
    /// </summary>
    private IEnumerator CheckResume(bool pause)
    {
        if (pause)
        {
            ResumeTime = (int)((DateTime.UtcNow.Ticks - 621355968000000000L) / 10000000L);
        }
        else
        {
            int ReturnTime = (int)((DateTime.UtcNow.Ticks - 621355968000000000L) / 10000000L);
            // The test is strict: away 301 s refreshes, 300 s does not. In ADD_SCENE the refresh
            // is deferred through AfterResume until the map is shown again.
            if (ResumeTime + 300 < ReturnTime)
            {
                yield return StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());
                GoeDynamicStatusManager.Instance.DrawCaptureInformationMark = false;
                if (StagePhase != PHASE.ADD_SCENE)
                {
                    CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinReGetStageInfo);
                    GalreBexVariable.Instance.WorldMap(cb);
                }
                else
                {
                    AfterResume = true;
                }
            }
            BriterenCollaborationManager.Instance.CheckAllUrlSchemeLaunch();
        }
        yield break;
    }

    /// <summary>
    /// Tears down the ships and event icons and rebuilds the event layer from the new data.
    /// </summary>
    private void UpdateResumeScene()
    {
        AfterResume = false;
        if (TreasureShipList.Count != 0)
        {
            foreach (BriterenAvatar ava in TreasureShipList.Values)
            {
                GoeAvatarManager.Instance.RecycleAvatar(ava);
            }
        }
        if (DstroyEventList.Count != 0)
        {
            foreach (UnityEngine.GameObject iObj in DstroyEventList)
            {
                UnityEngine.Object.DestroyObject(iObj);
            }
        }
        TreasureShipList.Clear();
        EventStageIcon.Clear();
        EventStageID.Clear();
        EventStageIDList.Clear();
        DstroyEventList.Clear();
        DraeEventInfoMark = false;
        StageIconBaseMoveController.ReSetEventGUI();
        StageIconBaseMoveController.SetAreaGUI(StageIcon, IconBaseTween);
        Hashtable hashtable = GoeUserStatusManager.Instance.GetAllStageClearData();
        foreach (StageStatusClass.StageStatusStr stageStatusStr in hashtable.Values)
        {
            GoeStageIcon stageIcon = StageIcon.StageIconTable[stageStatusStr.StageID.ToString()] as GoeStageIcon;
            if (stageIcon != null && stageStatusStr.Open && stageStatusStr.StageID / 100 <= GoeDynamicStatusManager.Instance.MaxAreaNum)
            {
                stageIcon.ResetStageBuff();
            }
        }
        // Set before CreateEventStageIcon starts, for the same reason as in
        // WaitStartOpenEffectCheck, so that WaitCreateEventStageIcon waits for the rebuild.
        WaitCreateEventStage = true;
        StartCoroutine(CreateEventStageIcon());
        StartCoroutine(WaitCreateEventStageIcon());
        EventStageList.SetUpEventStageList();
        if (GoeOptionSettings.Instance.GetOptionRSS())
        {
            UIScr.InitRSS();
            UIScr.UpdateRSSState(true);
            UIScr.StartRSS();
        }
        else
        {
            UIScr.UpdateRSSState(false);
        }
    }

    /// <summary>
    /// After the rebuild, re-arms the free-ticket flag, rechecks quests and rank-6 notices, and
    /// continues the chain.
    /// </summary>
    private IEnumerator WaitCreateEventStageIcon()
    {
        while (WaitCreateEventStage)
        {
            yield return new WaitForEndOfFrame();
        }
        if (GoeDynamicStatusManager.Instance.FriendRequstCount != 0)
        {
            GoeDynamicStatusManager.Instance.GetBattleFreeTicket = true;
        }
        CheckNewQuestClear();
        GetClearQuestIDList();
        CheckOpenTechnicalBattle();
        CheckNextStageEffect();
        yield break;
    }

    /// <summary>
    /// Returns the live list, not a copy; callers share it with CreateEventStageIcon, which clears
    /// and refills it.
    /// </summary>
    public ArrayList GetWeakStageIDList()
    {
        return WeakStageIDList;
    }

    public ArrayList GetLimitStageIDList()
    {
        return LimitStageIDList;
    }

    /// <summary>
    /// True if any ship stage lies in the given area: stage 512 belongs to area 5.
    /// </summary>
    public bool IsAreaIdTreasureShip(int id)
    {
        bool result = false;
        foreach (int shipStageId in TreasureShipStageID)
        {
            int area = shipStageId / 100;
            if (id == area)
            {
                result = true;
                break;
            }
        }
        return result;
    }
}
