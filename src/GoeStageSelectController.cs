/*
 * Runs the stage-select world map screen as a phase machine whose state lives on the shared
 * sManager object. ChangeStagePhase stores the previous, new and popup phases and hands each phase
 * to a starter method here or on a popup, tutorial or icon controller; while sManager.IsResume is
 * set, it records, drops or parks the request instead. StartInitCommunication is a coroutine for
 * first entry: it polls manager flags that other components clear, builds icons, models and lists,
 * and finally switches to SELECT_STAGE. Queued presentation tasks run one at a time:
 * CheckEffectCount starts the top task, the help and information close handlers call
 * CheckNextStageEffect to drop it, and an empty queue runs FinAllEffect to restore the plain
 * select state. Leaving for login or an added scene, returning through SceneReStart,
 * WaitResumeCheck and ReleaseAddScene, and app resume through ResumeReturnFunc all coordinate
 * through flags on the manager.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The only state kept here is the parked resume phase pair and the two title-key tables; every
/// other flag, phase and sub-controller is read from or written to sManager.
/// </summary>
public class GoeStageSelectController : MonoBehaviour 
{

	/// <summary>
    /// <para>ステージセレクトマネージャー参照</para>
    /// </summary>
    public GoeStageSelectManager sManager;
    
    /// <summary>
    /// 終了待機中のフェーズ
    /// </summary>
    private NorvaLix.STAGE_PHASE WaitPhase;
    
    /// <summary>
    /// 終了待機中のポップアップ
    /// </summary>
    private NorvaLix.STAGE_PHASE WaitPopUp;

    /// <summary>
    /// クエスト名を取得するためのキーのテーブル（武将ごとに違う）
    /// </summary>
    private int[] WeakTitleID = new int[]{ 0, 
                                           400020101, 
                                           400020201, 
                                           400020301, 
                                           400020401, 
                                           400020501, 
                                           400020601,
                                           400020701
    };

    /// <summary>
    /// クエスト名を取得するためのキーのテーブル（武将ごとに違う）
    /// </summary>
    private int[] LimitTitleID = new int[]{ 0, 
                                            410000001, 
                                            410000002, 
                                            410000003, 
                                            410000004, 
                                            410000005, 
                                            410000006,
                                            410000007
    };

    /// <summary>
    /// ステージフェーズを切り替える
    /// </summary>
    /// <param name="_phase">切り替えたいフェーズ</param>
    /// <param name="_popup">切り替えたいポップアップフェーズ</param>
    public void ChangeStagePhase (NorvaLix.STAGE_PHASE _phase , NorvaLix.STAGE_PHASE _popup)
    {
		// While a resume is in progress no starter runs. The request is recorded only for
		// ADD_SCENE, dropped in some cases, or parked for ChangeStagePhaseWaitResume.
		if (sManager.IsResume)
		{
			// リジューム中は、追加シーンへ移動中であればフェーズの記録だけを行い、
			// そうでなければ復帰後に切り替えるフェーズとして待機させる。
			if ( GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.STAGE_SELECT ) {
				// In this branch only ADD_SCENE is recorded. Any other requested phase is
				// discarded, the popup argument is ignored, and neither PopUpPhase nor the
				// back-key wait is touched.
				if (_phase == NorvaLix.STAGE_PHASE.ADD_SCENE) {
					// 追加シーンへの移動時は、直前のフェーズを退避してから追加シーンのフェーズにする。
					if ( sManager.StagePhase != NorvaLix.STAGE_PHASE.ADD_SCENE ) {
						// OldPhase is saved only when the phase is not already ADD_SCENE. A second
						// ADD_SCENE request therefore cannot overwrite the phase that was current
						// before the added scene with ADD_SCENE itself.
						sManager.OldPhase = sManager.StagePhase;
					}
					sManager.StagePhase = _phase;
				}
				// Returns before the normal path, so none of the bookkeeping below runs during
				// this kind of resume.
				return;
			}
			
			// If the current scene is TICKET and the phase is already ADD_SCENE, the request is
			// dropped rather than parked. Otherwise the resume would later replay a phase switch
			// over the ticket scene.
			if ( (GoeSceneManager.Instance.GetNowScene() == GoeSceneManager.SCENE.TICKET)
					 && (sManager.StagePhase == NorvaLix.STAGE_PHASE.ADD_SCENE)
			   ) {
				// ここのフェーズの退避は最初のフェーズ切り替えで行うので不要
				return;
			}

	        // Only the latest parked pair is kept. Two requests during one resume leave just the
	        // second, which ChangeStagePhaseWaitResume later passes back into this method.
	        WaitPhase = _phase;
	        WaitPopUp = _popup;
	        // Tells the manager that a phase switch is pending until the resume finishes.
	        sManager.ChangeSceneWaitResume = true;
	        return;
		}
        
        // The order matters: OldPhase must read StagePhase before the new phase is written.
        // Otherwise OldPhase would just equal the requested phase.
        sManager.OldPhase = sManager.StagePhase;
        sManager.StagePhase = _phase;
        sManager.PopUpPhase = _popup;
        // Runs on every non-resume phase change, before the starter, so each starter begins with
        // the back-key wait state already set.
        sManager.sMenuController.SetWaitTapBackKey();
 
        // Phases with no case here, such as SCENE_MOVE, ADD_SCENE, OPEN_HELP or NONE, only update
        // the three manager fields above. Callers use them purely as state markers.
        switch (_phase)
        {
            case NorvaLix.STAGE_PHASE.INIT_API:
                // Started by method name, so the coroutine must stay a method of this component
                // named exactly StartInitCommunication.
                StartCoroutine("StartInitCommunication");
                break;
			case NorvaLix.STAGE_PHASE.EVENT_STAGE_LIST:
				this.StartEventStageList();
				break;
			case NorvaLix.STAGE_PHASE.RANK_LIST:
				this.StartRankList();
				break;
            case NorvaLix.STAGE_PHASE.SELECT_STAGE:
				this.StartSelectStage();
				break;
			case NorvaLix.STAGE_PHASE.SELECT_BACKER:
				this.StartSelectBacker();
				break;
			case NorvaLix.STAGE_PHASE.PARTY_INFO:
				StartPartyInfo();
				break;
			case NorvaLix.STAGE_PHASE.NEED_COIN:
				StartNeedCoin();
				break;
			case NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST:
				this.StartStageSelectList();
				break;
			case NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR:
				this.StartAcievementClear();
				break;
			case NorvaLix.STAGE_PHASE.GENERIC_MESSAGE:
				this.StartGenericMessage();
				break;
			case NorvaLix.STAGE_PHASE.TUTORIAL_DRAW:
				// TUTORIAL_DRAW is the only phase routed to the tutorial manager. Most of the
				// phases that follow are forwarded to sPopUpController, which then owns the popup
				// until it ends.
				sManager.sTutorialManager.StartDrawTutorial();
				break;
			case NorvaLix.STAGE_PHASE.LOGIN_BONUS:
				sManager.sPopUpController.StartDrawLoginBonus();
				break;
			case NorvaLix.STAGE_PHASE.REQUEST_COUNT:
				sManager.sPopUpController.startRequestCount();
				break;
			case NorvaLix.STAGE_PHASE.NEW_INFO_NUM:
				sManager.sPopUpController.startNewNewsNum();
				break;
			case NorvaLix.STAGE_PHASE.FRIEND_REQUEST:
				sManager.sPopUpController.startFriendRequest();
				break;
			case NorvaLix.STAGE_PHASE.WRITE_REVIEW:
				sManager.sPopUpController.startDrawReView();
				break;
			case NorvaLix.STAGE_PHASE.COLLABORATION:
				sManager.sPopUpController.startDrawCollabo();
				break;
			case NorvaLix.STAGE_PHASE.GET_FREE_TICKET:
				sManager.sPopUpController.startGetFreeTicket();
				break;
			case NorvaLix.STAGE_PHASE.GET_RED_TICKET:
				sManager.sPopUpController.startGetRedTicket();
				break;
			case NorvaLix.STAGE_PHASE.FIRST_BILLING_INFO:
				sManager.sPopUpController.startFirstBillingInfo();
				break;
			case NorvaLix.STAGE_PHASE.DRAW_LIMIT_USED:
				sManager.sPopUpController.startDrawLimitStageUsed();
				break;
			case NorvaLix.STAGE_PHASE.PREMIUM_SLOT_LIMIT:
				sManager.sPopUpController.startPremiumSlotLimit();
				break;
			case NorvaLix.STAGE_PHASE.OPEN_RANK6:
				sManager.sPopUpController.startOpenRank6();
				break;
			case NorvaLix.STAGE_PHASE.OPEN_RANK11:
				sManager.sPopUpController.startOpenRank11();
				break;
			case NorvaLix.STAGE_PHASE.TICKET_TUTORIAL:
				sManager.sPopUpController.startTicketTutorial();
				break;
			case NorvaLix.STAGE_PHASE.OPEN_STAGE:
				// OPEN_STAGE, and OPEN_EVENT_STAGE_RANK below, are the two phases handed to the
				// stage icon base controller.
				sManager.StageIconBaseController.startOpenStage();
				break;
			case NorvaLix.STAGE_PHASE.LIMIT_STAGE_CHECK:
				sManager.sPopUpController.startLimitStageCheckPopUp();
				break;
			case NorvaLix.STAGE_PHASE.RECIPE_LIST:
				sManager.sPopUpController.startRecipeList();
				break;
			case NorvaLix.STAGE_PHASE.ITEM_MIXED_APPEAL:
				sManager.sPopUpController.startItemMixedAppeal();
				break;
			case NorvaLix.STAGE_PHASE.ITEMMASTER_NOTICE:
				// This is the only dispatch that passes arguments, fixed at true and -1.
				sManager.sPopUpController.startItemMasterNotice(true, -1);
				break;
			case NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP:
				sManager.sPopUpController.startEnjoySlotPopUp();
				break;
			case NorvaLix.STAGE_PHASE.EVENT_ICON_HELP:
				StartWorldMapEventBuffIconHelp();
				break;
			case NorvaLix.STAGE_PHASE.ACHIEVEMENT_WITH_STAGE:
				StartAchievementWithStage();
				break;
			case NorvaLix.STAGE_PHASE.SPECIAL_RAID_HELP:
				StartSpecialRaidHelp();
				break;
			case NorvaLix.STAGE_PHASE.GRANT_EXP_HELP:
				StartGrantEXPHelp();
				break;
			case NorvaLix.STAGE_PHASE.SEARCH_END:
				sManager.sPopUpController.startSearchEndPopUp();
				break;
			case NorvaLix.STAGE_PHASE.LATEST_INFO_DISPLAY:
				StartLatestInformationDisplay();
				break;
			case NorvaLix.STAGE_PHASE.DROP_ITEM_WITH_STAGE:
				StartDropItemWithStage();
				break;
			case NorvaLix.STAGE_PHASE.AD_DISPLAY:
				sManager.sPopUpController.startAdDisplayPopUp();
				break;
			case NorvaLix.STAGE_PHASE.TC_LIST_POPUP:
				sManager.sPopUpController.startTreasureChallengeListPopUp();
				break;
			case NorvaLix.STAGE_PHASE.OPEN_EVENT_STAGE_RANK:
				sManager.StageIconBaseController.OpenEventStageRankList();
				break;
			case NorvaLix.STAGE_PHASE.TARGET_ITEM_ROOT:
				sManager.sPopUpController.StartTargetItemRoot();
				break;
        }
    }

    /// <summary>
    /// ステージセレクトの初期化
    /// </summary>
    public void InitStageSelect ()
    {
        // Keeps whatever PopUpPhase is current while switching to INIT_API. That case starts
        // StartInitCommunication.
        ChangeStagePhase(NorvaLix.STAGE_PHASE.INIT_API, sManager.PopUpPhase);
    }
    
    /// <summary>
    /// 通信クラスの初期化を呼び出し、通信終了を待つ
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartInitCommunication()
    {
        // Set before the network call, so the wait loop below cannot slip through before the
        // network side finishes. The loop only ends once another component sets this flag back to
        // false.
        sManager.WaitInitAPI = true;

        // まずはオプションの設定を行う。
        GoeOptionSettings.Instance.ReflectionOptionFrameRate(false);

        // Model sizes are updated before any network work. ChangeScreenRotation repeats this same
        // call on rotation.
        sManager.sModel.UpdateStageModelSize();

        sManager.sNetwork.StartInitCommunication();
        
        //通信オブジェクトの初期化が終了するまで待機
        while (sManager.WaitInitAPI)
        {
            // Yields one frame per check, so the init waits without blocking the main loop.
            yield return null;
        }
        
        //世界マップを表示する時間を取得
        sManager.WorldMapInitStartTime = GoeGenericFunction.Instance.GetOffsetNowClientTime();

        //制限ランキング時間の取得前にrank用を消しておく
        sManager.sMiscellaneous.DisabledLimitRankingRankUI();

        //制限ランキング取得
        yield return StartCoroutine(sManager.sNetwork.GetLimitRankingData());

        //チュートリアルを開始する
        sManager.sTutorialManager.CheckTutorial();

        //工房解放チェック
        GoeGenericFunction.Instance.CheckOpenTechnicalBattle(sManager);

        //真戦闘解放チェック
        GoeGenericFunction.Instance.CheckOpenUltimateBattle(sManager);

        // The icon base must be fully loaded before the event-buff and drop-item stage IDs are set
        // and the stage icons are initialized.
        yield return StartCoroutine(sManager.StageIconBaseController.StartStageIconBaseLoad());
        // These two stage-ID setups come after the icon base load and before InitStageIcon, which
        // is the order this coroutine relies on.
        GoeDynamicStatusManager.Instance.SetWorlMapEventBuffStageID();
        GoeDynamicStatusManager.Instance.SetWorlMapDropItemListStageID();
        sManager.StageIconBaseController.InitStageIcon();
        // Event stage icon creation is not awaited here. Special raid and treasure ship creation
        // also start right after it, and all three are tracked by the Wait flags polled below.
        StartCoroutine(sManager.StageIconBaseController.CreateEventStageIcon());
        sManager.SpecialRaidController.CreateSpecialRaidStage();
        sManager.TreasureShipController.CreateTreasureShip();

        // Continues only when all three creation flags are false. One flag left true keeps the
        // init waiting here frame after frame.
        while(sManager.WaitCreateEventStage || sManager.WaitCreateTreasureShip || sManager.WaitCreateSpecialRaid)
        {
            yield return null;
        }

        // The two pet avatar coroutines run one after the other, and both finish before
        // CreateModel builds the characters.
        yield return StartCoroutine(sManager.sModel.CreatePetAvatar());
        yield return StartCoroutine(sManager.sModel.CreateSearchPetAvatar());

        // キャラを作る
        sManager.sModel.CreateModel(false);

        // 初期位置を配置する
        sManager.sModel.SetStartStagePotition();

        // イベントクエスト覧設定
        sManager.EventStageList.SetUpEventStageList();
        // The event quest list is built and then hidden at once. StartEventStageList shows it
        // later through InitCurrentViewMode and EnabledEvenstStageList.
        sManager.EventStageList.DisabledEvenstStageList();
        
        // Fills the manager's list of stage IDs that have achievements, after the event stage list
        // is set up.
        GoeQuestAchievementManagerParamater.Instance.SetCheckAchievementWithStageIDList(sManager);

        // Event-buff category icons are created only once the FinishTutorial entry equals 1.
        // During the tutorial the map has none.
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1)
        {
            sManager.WorldMapEventBuffIconController.CreateEventBuffIconLargeCategory();
        }
        
        // Area icon controllers are switched on only after icons, models and lists exist.
        // AreaIconController is an array, so Length is used here.
        for (int i = 0; i < sManager.StageIconBaseScript.AreaIconController.Length; i++)
        {
            sManager.StageIconBaseScript.AreaIconController[i].StartController = true;
        }
        
        for (int i = 0; i < sManager.StageIconBaseScript.EventAreaIconController.Count; i++)
        {
            // EventAreaIconController is an untyped collection read through Count and an explicit
            // cast. Any element that is not a GoeAreaIconController throws InvalidCastException
            // here.
            GoeAreaIconController scr = (GoeAreaIconController)sManager.StageIconBaseScript.EventAreaIconController[i];
            scr.StartController = true;
        }
    
		// 姫音声ロード
		yield return StartCoroutine( GoePrincessVoiceManager.Instance.LoadAllPrincessVoice( GoeUserStatusManager.Instance.GetPrincessItemId() ) );

		// ★8獲得時姫音声ロード
		yield return StartCoroutine( GoePrincessVoiceManager.Instance.LoadGetStar8DressVoice() );

        // 流れるお知らせの処理
        sManager.TickerController.SetupTicker();
        
        // 左のメニューの情報を更新
        sManager.MenuPanelController.UpdateParamater();

        // HELPリストの作成開始
        sManager.HelpList.StartCerateHelpList();

        // 称号獲得報酬リストボタンの情報を更新
        sManager.LvUpAchievementListButton.UpdateLvUpAchievementListButton();

        // マスク画面にButtonMassageを設定
        GoeMaskManager.Instance.SetButtonMessage(sManager.sMenuController.gameObject, "TapMaskScreen");
        // Both mask button messages point at TapMaskScreen on the menu controller's object.
        // ChangeLoginScene clears both again.
        GoeMaskManager.Instance.SetButtonMessage2(sManager.sMenuController.gameObject, "TapMaskScreen");

        // もし戦場キャンペーンボタンのアトラスが読み込まれていなければ、読み込む
        if(sManager.sMiscellaneous.CheckEnableWorldMapCampainButton()){
            // The campaign button atlas is loaded once and cached on GoeDynamicStatusManager. A
            // later init finds it non-null and skips the asset bundle load.
            if (GoeDynamicStatusManager.Instance.WorldMapCampainButtonAtlas == null) {
                yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, "P_WorldMapCampainButton", false));
                GameObject AtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, "P_WorldMapCampainButton") as GameObject;
                // Only the UIAtlas component is cached, not the prefab object.
                GoeDynamicStatusManager.Instance.WorldMapCampainButtonAtlas = AtlasPrefab.GetComponent<UIAtlas>();
            }
        }

        // 特別報酬の初期化とTipsの読み込み
        yield return StartCoroutine(sManager.TreasureChallengeSystemContoller.InitTreasureChallengeSystem());
        // The tips table load is started without waiting, so the init goes on while it runs.
        StartCoroutine(GoeFadeSingleton.Instance.LoadTipsTable(false));

        // 基本的な初期化処理が終わったのでフラグを立てる
        LastInit();
        
        // キャラの読み込みが終わるまで待つ。
        while (true)
        {
            // 読み込んでいるキャラがいた場合は待つ
            if(!LoadCheck())
            {
                // While LoadCheck reports a character still loading, waits one frame and checks
                // again. The loop ends only on a true result.
                yield return null;
                continue;
            }
            
            // Reached only after both the princess and player characters report they are not
            // loading.
            break;
        }
        
        // ステージセレクトの演出
        sManager.sDecision.CheckStageSelectEffect();
        
        // A pending casino resume has three outcomes: discard it during the tutorial, discard it
        // when the saved game type is not a casino stage, or jump straight back into the casino.
        if( GoeDynamicStatusManager.Instance.isCasinoResume ) {
            // Before the tutorial is finished, the saved casino info is deleted and the flag
            // cleared, and the normal map entry continues.
            if ( GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0 ) {
                GoeDynamicStatusManager.Instance.isCasinoResume = false;
                GoeUserStatusManager.Instance.DeleteCasinoInfo();
            } else if ( sManager.CasinoStageIDList.IndexOf((int)GoeDynamicStatusManager.Instance.casinoInfo.GemeType) == -1 ) {
                // The saved game type is cast to int and searched in CasinoStageIDList. On -1 the
                // saved info is deleted for the current slot.
                GoeDynamicStatusManager.Instance.isCasinoResume = false;
                GoeDynamicStatusManager.Instance.casinoInfo.Delete(GoeUserStatusManager.Instance.SelectSlot);
            } else {
                // The yield break below skips the fade-in and the SELECT_STAGE switch, so
                // InitStageSelect must be cleared here, before leaving.
                sManager.InitStageSelect = false;
                // Reuses the menu button path to enter the casino slot. The isCasinoResume flag
                // stays set, and ChangeAddingScene consumes it to skip its fade.
                sManager.sMenuController.TapMenuButton("CasinoSlot");
                if (GoeSpecialItemBGMManager.Instance != null) { GoeSpecialItemBGMManager.Instance.StopAllBGMCoroutine(); }
                // Hides the waiting indicator, since the normal fade-in path is not taken.
                GoePopUpManager.Instance.DrawWaitCircle(false);
                yield break;
            }
        }
        
        // フェードイン開始
        sManager.StartFadeIn();
        
        //通信が終わったのでフラグを下げる
        sManager.InitStageSelect = false;

        // フェードイン開始から操作受付までに0.3秒の待ちを入れる。
        yield return new WaitForSeconds(0.3f);

        //ステージセレクトの操作受付を開始する
        ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);        
    }

    /// <summary>
    /// スクリーンの回転時の処理
    /// </summary>
    public void ChangeScreenRotation ()
    {
        // Screen rotation only recomputes the stage model sizes. Phase and mask state are left as
        // they are.
        sManager.sModel.UpdateStageModelSize();
    }

    /// <summary>
    /// 初期化処理が終わった後で行う処理
    /// </summary>
    private void LastInit ()
    {
        // LastInit is shared by the first init and by WaitSceneReStart. It unmasks the screen,
        // enables stage dragging and refreshes menu marks and the target item.
        sManager.UpdateMask(false);
        sManager.UpdateDragStageState(true);
        sManager.sMiscellaneous.CheckEventStageMark();
        sManager.ArrowScript.DisabledArrow();
        sManager.sMenuController.UpdateCampaignMark();
        sManager.sMenuController.UpdateUpgradeCostOff();
        sManager.sMenuController.UpdateSearchStatus();
        sManager.TargetItem.UpdateTargetItem();

        // Tutorial UI is laid out last, on top of the state set above.
        if (sManager.sTutorialManager.IsTutorial)
        {
            sManager.sTutorialManager.SetTutorialUI();
        }
    }
    
    /// <summary>
    /// 読み込み中のキャラクターがいるかどうかの確認
    /// </summary>
    /// <returns></returns>
    private bool LoadCheck ()
    {
        //姿を読み込んでいたらfalse
        if(!sManager.Princess.CheckLoading()){return false;}
        //ケットシー読み込んでいたら
        if(!sManager.Player.CheckLoading()){return false;}
        
        // 読み込んでいなかったらtrue
        return true;
    }

    /// <summary>
    /// イベントクエスト一覧を表示する
    /// </summary>
    private void StartEventStageList()
    {
        // Follows the common pattern for full-screen list phases: show the list, mask the map,
        // stop stage dragging, set the back button title, and play its tween forward.
        sManager.EventStageList.InitCurrentViewMode();
        sManager.EventStageList.EnabledEvenstStageList();
        sManager.UpdateMask(true);
        sManager.UpdateDragStageState(false);
        // The number is a text key for the back button title.
        sManager.BackButtonScr.SetTitleLabel(2002122);
        sManager.BackButtonTween.Play(true);
    }

	/// <summary>
	/// 常設ランキングのマップ画面に戻ってくる時の演出
	/// </summary>
	private void StartRankList()
	{
		// Same masking pattern as StartEventStageList. The rank list is enabled last, after the
		// back button is set up.
		sManager.UpdateMask(true);
		sManager.UpdateDragStageState(false);
		sManager.BackButtonScr.SetTitleLabel(2002129);
		sManager.BackButtonTween.Play(true);

		sManager.RankListController.EnabledRankList();
	}

    /// <summary>
    /// スロット選択画面に戻るか確認するダイアログを開く
    /// </summary>
    public void CheckBackSlotCheck()
    {
        // Opens a YES_NO dialog with a text key. The answer comes back through
        // CheckBackSlotCheckCallBack.
        CallBack.CallBack cb;
        cb = new CallBack.CallBack(CheckBackSlotCheckCallBack);
        GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, cb, 20000079);
    }

    /// <summary>
    /// スロット選択画面に戻るか確認するダイアログのコールバック
    /// </summary>
    /// <param name="Type">CallBackType</param>
    private void CheckBackSlotCheckCallBack(NorvaLix.CallBackType Type)
    {
        // The dialog is removed for every answer, and only YES starts the move to the login scene.
        GoePopUpManager.Instance.RemoveDialog();
        if (Type == NorvaLix.CallBackType.YES)
        {
            StartCoroutine(ChangeLoginScene());
        }
    }
    
    /// <summary>
    /// スロット選択画面に移動する
    /// </summary>
    /// <returns></returns>
    private IEnumerator ChangeLoginScene()
    {
        // Guards against a second run. After the first pass sets SCENE_MOVE, a repeated YES
        // returns at once.
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SCENE_MOVE)
        {
            yield break;
        }
        
        // SCENE_MOVE has no starter in ChangeStagePhase. It only marks the state, which makes the
        // guard above work and makes ResumeReturnFunc wait.
        ChangeStagePhase(NorvaLix.STAGE_PHASE.SCENE_MOVE, sManager.PopUpPhase);
        
        GoeDynamicStatusManager.Instance.GameStart = true;
        
        //シーンを移動する前の黒画面演出
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
        
        // The mask is closed only after the blackout coroutine ends, so the screen is already
        // black when it goes.
        GoeMaskManager.Instance.CloseMask(GoeMaskManager.MaskType.StageSelectMask);
                
        // Avatars are destroyed before user and game status data are cleared, then pooled icons
        // are recycled list by list.
        GoeAvatarManager.Instance.DestroyAllAvatar();
        
        //ユーザーステータスデータを消す
        GoeUserStatusManager.Instance.ClearAllData();
        //ゲーム状況データを消す
        GoeDynamicStatusManager.Instance.ClearAllData();
        
        // Recycles party verification icons. The next lines do the same for the rank list,
        // achievement list button, event stage list and target item.
        sManager.PartyVerification.RecycleItemIcon();
        
        sManager.RankListController.RecycleItemIcon();

        // 称号獲得報酬リストの残骸を消す
        sManager.LvUpAchievementListButton.RecycleItemIcon();
        
        //イベントクエスト画面を片付ける
        sManager.EventStageList.RecycleStageListIcon();
        
        //目標アイテムを捨てる
        sManager.TargetItem.RecycleIcon();

        // マスク画面のButtonMassageをクリア
        GoeMaskManager.Instance.ClearButtonMessage();
        // Clears both mask button messages that StartInitCommunication set to TapMaskScreen.
        GoeMaskManager.Instance.ClearButtonMessage2();
        
        // 購入処理のログイン状態をリセットする
        GoePurchaseManager.Instance.EndLoginAccount = false;
        // マップイベント関連のデータを初期化
        GoeDynamicStatusManager.Instance.WorldMapEventBuffStageIDList.Clear();
        // The world-map event buff and drop-item lists are cleared so that the next login starts
        // with them empty.
        GoeDynamicStatusManager.Instance.WorldMapEventBuffDataIDList.Clear();
        GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList.Clear();
        GoeDynamicStatusManager.Instance.WorldMapEventBuffSmallCategoryList.Clear();
        GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryListEachStageID.Clear();
        sManager.WorldMapEventBuffIconController.RecycleEventBuffIcon();
        
        // 獲得効果リストを初期化
        GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog.Clear();
        // Clears the effect-item lists from achievement dialogs here as well as in FinAllEffect.
        GoeDynamicStatusManager.Instance.AlreadySetNewGetEffectItemIDList.Clear();
        // drop_item_list 初期化
        GoeDynamicStatusManager.Instance.WorldMapDropItemListStageIDList.Clear();
        GoeDynamicStatusManager.Instance.WorldMapDropItemListDataIDList.Clear();
        GoeDynamicStatusManager.Instance.WorldMapDropItemIDList.Clear();

        // Treasure challenge achievement ID lists are cleared with the rest of the session data.
        GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList.Clear();
        GoeDynamicStatusManager.Instance.NewUserTreausreChallengeAchievementIDList.Clear();
        
        // The BGM manager instance is checked for null before use, as it is elsewhere in this
        // class.
        if (GoeSpecialItemBGMManager.Instance != null) { GoeSpecialItemBGMManager.Instance.StopAllBGMCoroutine(); }
        // The scene change comes last, after all cleanup has run.
        GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.LOGIN);
    }
    
    /// <summary>
    /// 追加シーンへ移行する
    /// 追加したいシーンが複数ある可能性もありそうなので
    /// NextAddSceneを使わずに引数でシーンを渡す
    /// </summary>
    /// <param name="Scene">移動するシーン名。</param>
    public IEnumerator ChangeAddingScene(GoeSceneManager.SCENE Scene)
    {
        //ステージセレクトから移動するときの演出を開始
        ChangeStagePhase(NorvaLix.STAGE_PHASE.SCENE_MOVE, sManager.PopUpPhase);
        
        // Paired with EndSceneMoveFunc below. The two bracket the fade and the mask close.
        sManager.sMiscellaneous.StartSceneMoveFunc();
        
        // カジノ復帰中ならフェード演出を行わない。
        if ( GoeDynamicStatusManager.Instance.isCasinoResume ) {
            // isCasinoResume is a one-shot flag. It is cleared here, and no fade runs for this
            // transition.
            GoeDynamicStatusManager.Instance.isCasinoResume = false;
        } else {
            // Casino scenes fade out through the tips screen, and every other scene through a
            // blackout. Both add 0.2 s, so a FadeTime of 0.5 gives 0.7 s.
            if (Scene == GoeSceneManager.SCENE.CASINO_SLOT
                || Scene == GoeSceneManager.SCENE.CASINO_POKER
                || Scene == GoeSceneManager.SCENE.CASINO_PRIZE
            ) {
                // 0.2 秒足して世界マップの経路と時間をあわせる。
                yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime+ 0.2f, true));
            } else {
                //0.2秒足して世界マップの経路と時間を合わせる
                yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime + 0.2f));
            }
        }
        
        //マスクを消す
        GoeMaskManager.Instance.CloseMask(GoeMaskManager.MaskType.StageSelectMask);
        
        // 追加シーンのフェーズを設定する。
        ChangeStagePhase(NorvaLix.STAGE_PHASE.ADD_SCENE, sManager.PopUpPhase);

        // 無効なシーンのチェック
        sManager.sResumeController.CheckDisabledScene();
        sManager.sMiscellaneous.EndSceneMoveFunc();
        // The added scene is requested only after the phase is ADD_SCENE and the disabled-scene
        // check has run.
        GoeSceneManager.Instance.AddingScene(Scene);
    }

    /// <summary>
    /// シーン復帰後に行う処理
    /// </summary>
    public void SceneReStart()
    {
        // Wraps the restart coroutine so callers can trigger it with a plain method call.
        StartCoroutine(WaitSceneReStart());
    }

    /// <summary>
    /// Sets WaitWorldMapSceneReStart true at the start. ReleaseAddScene clears it at the very end
    /// of the restart chain.
    /// </summary>
    private IEnumerator WaitSceneReStart()
    {

        sManager.WaitWorldMapSceneReStart = true;
        if (GoeDynamicStatusManager.Instance.GetHelperList)
		{
			// The helper list is fetched again only when GetHelperList is set.
			sManager.sNetwork.startReGetHelperList();
		}

        //ステージを作る（ここでyield returnで待つ）
        yield return StartCoroutine(sManager.sMiscellaneous.ReStartUIFunc());
        
        // 流れるお知らせの復帰処理
        sManager.TickerController.SetupTicker();
        
        //左のメニューの情報更新
        sManager.MenuPanelController.UpdateParamater();

        // The tutorial check runs only when CheckTutorials is set and TUTORIAL_DRAW is not already
        // queued. Clearing the flag afterward makes it run once per request.
        if (GoeDynamicStatusManager.Instance.CheckTutorials && GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(NorvaLix.STAGE_PHASE.TUTORIAL_DRAW) == -1)
        {
            //チュートリアルのチェック
            sManager.sTutorialManager.CheckTutorial();

            //ステージ内容確認の演出
            sManager.sDecision.CheckDrawTutorial();
            
            GoeDynamicStatusManager.Instance.CheckTutorials = false;
        }
        
        // エンジョイスロットから帰ってきた時のPOPUP表示
        if (GoeDynamicStatusManager.Instance.AfterEnjoySlot && GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1)
        {
            // Each After* flag adds its task only if that phase is not already in the task queue,
            // so repeated returns never queue duplicates. The flag is cleared either way.
            if (GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP) == -1)
            {
                sManager.SetTask(NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP);
            }
            GoeDynamicStatusManager.Instance.AfterEnjoySlot = false;
        }

        // These three popups are queued only after the tutorial is finished. Before that their
        // flags stay set and are handled on a later return.
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1)
        {
            // 称号への経験値付与ヘルプを表示
            if(GoeDynamicStatusManager.Instance.AfterGrantEXPHelp){
                
                if(GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(NorvaLix.STAGE_PHASE.GRANT_EXP_HELP) == -1)
                {
                    sManager.SetTask(NorvaLix.STAGE_PHASE.GRANT_EXP_HELP);
                }
                
                GoeDynamicStatusManager.Instance.AfterGrantEXPHelp = false;
            }

            // 新着情報ページを表示したor初回起動の場合
            if (GoeDynamicStatusManager.Instance.AfterLatestInfoDisplay) {
                
                if (GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(NorvaLix.STAGE_PHASE.LATEST_INFO_DISPLAY) == -1)
                {
                    sManager.SetTask(NorvaLix.STAGE_PHASE.LATEST_INFO_DISPLAY);
                }
                
                GoeDynamicStatusManager.Instance.AfterLatestInfoDisplay = false;
            }
            
            // 広告表示
            if (GoeDynamicStatusManager.Instance.AfterAdDisplay) {
                
                if (GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(NorvaLix.STAGE_PHASE.AD_DISPLAY) == -1)
                {
                    sManager.SetTask(NorvaLix.STAGE_PHASE.AD_DISPLAY);
                }
                
                GoeDynamicStatusManager.Instance.AfterAdDisplay = false;
            }
        }
        
        // アイテム錬金アピールを出すかどうかのチェック
        sManager.sDecision.CheckItemMixedAppeal(false);

        // 装備錬金へ飛ばしたならば、通知ダイアログのチェックを行う
        if (sManager.GotoEquipFromItemMasterNotice)
        {
            // The flag is reset before the check, so the notice check runs once per jump to
            // equipment mixing.
            sManager.GotoEquipFromItemMasterNotice = false;
            sManager.sDecision.CheckDrawItemMasterNotice(true);
        }

        // 基本的な初期化処理が終わったのでフラグを立てる
        LastInit();
        
        // WaitResumeCheck is started but not awaited, so this coroutine ends here while the resume
        // check goes on.
        StartCoroutine(WaitResumeCheck());
        
    }
   
    /// <summary>
    /// 各種シーンから帰ってきた時の演出やタスククエストと称号のチェックなどをやる。
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitResumeCheck ()
    {
        // WaitResume is cleared only by FinCheckGetItemCategory on s_OK. Until then the loop below
        // keeps waiting.
        sManager.WaitResume = true;

        sManager.sResumeController.StartResumeCheck();
        
        CallBack.NetWorkCallBack cb;
        cb = new CallBack.NetWorkCallBack(FinCheckGetItemCategory);
        GoeQuestAchievementManagerParamater.Instance.CheckGetItemCategory_PossessionNumber(cb);
        
        //続いている通信処理などに復帰処理を委任する。
        while (sManager.WaitResume)
        {
            // Polls once per physics step rather than once per frame.
            yield return new WaitForFixedUpdate();
        }

        // このタイミングでクエスト達成状況を確認する。
        sManager.sDecision.CheckNewQuestClearRestart();

        // 特別報酬の開催状態の確認
        yield return StartCoroutine( sManager.TreasureChallengeSystemContoller.InitTreasureChallengeSystem() );

        // GaveExperienceValueFlag is a one-shot flag. It is cleared before the list button is
        // refreshed.
        if (GoeDynamicStatusManager.Instance.GaveExperienceValueFlag)
        {//称号経験値付与画面から戻ってきた
	        GoeDynamicStatusManager.Instance.GaveExperienceValueFlag = false;
            //称号獲得報酬リストボタンの更新
            sManager.LvUpAchievementListButton.UpdateLvUpAchievementListButton();
        }
        
        //シーンの再開が終わったことをシーンマネージャーに知らせる
        GoeSceneManager.Instance.FinishSceneReStart();
        
		// チュートリアル中はステージ選択画面のメイン状態に戻す
        if (sManager.sTutorialManager.IsTutorial)
        {
	        // During the tutorial the screen is forced back to SELECT_STAGE, closing the menu or
	        // the party screens if they are open.
	        DrawStageSelectMain();
        }

		// ReleaseAddScene runs last and finishes the restart chain by clearing
		// WaitWorldMapSceneReStart.
		StartCoroutine(ReleaseAddScene());
    }
    
    /// <summary>
    /// ステージ選択画面に戻す。
    /// </summary>
	private void DrawStageSelectMain()
	{
        // An open menu is closed by a coroutine that is not awaited.
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.MENU_OPEN)
        {
        	StartCoroutine(sManager.MenuPanelController.ForceCloseMenu());
        } 
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.PARTY_INFO)
        {
	        // Undoes what StartSelectBacker and StartPartyInfo set up: the back button tween plays
	        // in reverse, range checking stops, the map is unmasked and draggable, and the help
	        // camera is hidden.
	        sManager.BackButtonTween.Play(false);
	        sManager.SelectBacker.Range.StopCheckRange = true;
	        sManager.UpdateMask(false);
	        sManager.UpdateDragStageState(true);
	        sManager.HelpCamera.gameObject.SetActive(false);
	        // Snaps the battle plan panel straight back to zero, the start position of
	        // StartSelectBacker's slide, with no tween.
	        sManager.BattlePlanTween.transform.localPosition = Vector3.zero;
            sManager.SelectBacker.DisabledSelectBacker();
			sManager.PartyVerification.DisabledPartyVerification();
		}
		
		// Both phases are written directly rather than through ChangeStagePhase. OldPhase stays
		// unchanged and no starter runs.
		sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		sManager.PopUpPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
	}
	
	/// <summary>
	/// Network callback for the item-category check. Any code other than s_OK leaves WaitResume
	/// true, so WaitResumeCheck keeps looping.
	/// </summary>
	private void FinCheckGetItemCategory(GalreBex.ErrorCode eCode)
	{
        // 通信が正常終了したら、新規クエストの保存データを削除
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            // Only a successful result clears the saved new-quest data and releases WaitResume.
            GoeQuestAchievementManagerParamater.Instance.ClearNewQuestSaveDataAll();
            sManager.WaitResume = false;
        }
	}

    /// <summary>
    /// 追加シーンの管理をリリースするのを待つ
    /// </summary>
    /// <returns></returns>
    public IEnumerator ReleaseAddScene()
    {

        // メニューを元に戻るまで待つ
        yield return new WaitForSeconds(0.6f);

        // The fade-in starts only after the 0.6 s wait, and the checks below run after a further
        // FadeTime. A FadeTime of 0.5 gives 1.1 s in all.
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);

        // フェードインが終わるまで待つ
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
        
        //演出中じゃなければ演出チェック
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SELECT_STAGE
            && !sManager.AfterResume
        )
        {
            // Queued effects start only when the screen is back in SELECT_STAGE and no resume from
            // inside an added scene is pending.
            CheckEffectCount();
        }
        
        // 追加シーン中のリジュームからの復帰
        if (sManager.AfterResume)
        {
            // AfterResume is set by ResumeReturnFunc when a resume hits during ADD_SCENE. It is
            // cleared before the resume scene update runs.
            sManager.AfterResume = false;
            sManager.sResumeController.UpdateResumeScene();
        }

        // ステージセレクト画面の起動フローが終了したことを通知する
        sManager.WaitWorldMapSceneReStart = false;
    }
    
    /// <summary>
    /// ヘルプを開く行為の分岐
    /// </summary>
	public void StartHelpOpenClose()
    {
        // Help cannot be toggled while a resume is in progress.
        if (sManager.IsResume)
        {
            return;
        }
        
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_HELP)
        {//今ヘルプを開いている
            // Closing: dragging, mask and list are restored first, then the phase returns to
            // SELECT_STAGE, which starts any queued effects.
            sManager.UpdateDragStageState(true);
            sManager.UpdateMask(false);
            sManager.HelpList.DisabledHelpList();
            ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
        }
        else
        {//今ヘルプを開いていない

            // Opening: the phase changes first, with OPEN_HELP as both the stage and popup phase.
            // OPEN_HELP has no starter, so the help list is enabled here.
            ChangeStagePhase(NorvaLix.STAGE_PHASE.OPEN_HELP, NorvaLix.STAGE_PHASE.OPEN_HELP);
            sManager.UpdateDragStageState(false);
            sManager.UpdateMask(true);
            sManager.HelpList.EnabledHelpList();
        }
        
        // Runs after either branch, so the help button position always matches the new state.
        sManager.sMiscellaneous.CheckHelpButtonPos();
	}
    
    /// <summary>
    /// ヘルプを閉じる開始演出
    /// </summary>
    public void StartHelpClose()
    {
        // Resets all three phase fields directly, with no ChangeStagePhase call, so no queued
        // effects start. Stage dragging is left as it is.
        sManager.OldPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
        sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
        sManager.PopUpPhase = NorvaLix.STAGE_PHASE.NONE;
        sManager.UpdateMask(false);
        sManager.HelpList.DisabledHelpList();
        sManager.sMiscellaneous.CheckHelpButtonPos();
    }
    
    /// <summary>
    /// バトルパネルのTween完了までの待機時間
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitBattlePanelTween ()
    {
        // 0.31秒待機
        yield return new WaitForSeconds(0.31f);
        // 待機状態を切る
        sManager.WaitBattlePanelTween = false;
    }
    
    /// <summary>
    /// バッカー選択画面に移動
    /// </summary>
    private void StartSelectBacker()
    {
        // 画面演出開始
        sManager.UpdateDragStageState(false);
        // Masks the map, shows the help camera and enables the backer list. The list is reset only
        // when ResetHelperList is set, and that flag is consumed just below.
        sManager.UpdateMask(true);
        sManager.HelpCamera.gameObject.SetActive(true);
        sManager.SelectBacker.EnabledSelectBacker();
        sManager.SelectBacker.ResetList(sManager.ResetHelperList);
        sManager.SelectBacker.SetFriend();
        sManager.ResetHelperList = false;
        // 戦利品クエストの場合、スライド演出は行わない
        // スライド中にタブ切り替えを行うと不都合が有るので、強制的にスライド済みの状態にしておく
        if ( sManager.IsTreasureShipStage || 0 > sManager.BackButtonTween.transform.localPosition.x ) {
            // On a treasure ship stage, or when the back button is already slid out (x below 0),
            // the title is set and the tween played directly. Otherwise the animated title change
            // is used.
            sManager.BackButtonScr.SetTitleLabel(2014008);
            sManager.BackButtonTween.Play(true);
        } else {
	        sManager.BackButtonScr.StartChangeEffect(2014008);
        }
        // Slides the battle plan panel from 0 to -1512. StartPartyInfo continues from -1512 to
        // -3024, one 1512-unit step per screen.
        sManager.BattlePlanTween.from = Vector3.zero;
        sManager.BattlePlanTween.to = new Vector3(-1512, 0, 0);
        sManager.BattlePlanTween.Reset();
        sManager.BattlePlanTween.Play(true);
        sManager.PartyVerification.EnabledPartyVerification();
        
        // セレクトから遷移した場合はTween処理状態に設定
        sManager.WaitBattlePanelTween = true;
        // Tween時間分待機して、タップ待機状態を0に戻す
        StartCoroutine(WaitBattlePanelTween());
    }
    
    /// <summary>
    /// 編成画面に移動
    /// </summary>
    private void StartPartyInfo()
    {
        // Range checking stops before the party data is taken from the selected friend, so the
        // selection cannot change during the slide.
        sManager.SelectBacker.Range.StopCheckRange = true;
        sManager.PartyVerification.SetPartyData(sManager.SelectBacker.SelectFriendData);
        sManager.BattlePlanTween.from = new Vector3(-1512, 0, 0);
        sManager.BattlePlanTween.to = new Vector3(-3024, 0, 0);
        sManager.BattlePlanTween.Reset();
        sManager.BattlePlanTween.Play(true);
        sManager.BackButtonScr.StartChangeEffect(2002063);
        
        // セレクトから編成画面へ遷移した場合はTween処理状態に設定
        sManager.WaitBattlePanelTween = true;
        // Tween時間分待機して、タップ待機状態を0に戻す
        StartCoroutine(WaitBattlePanelTween());
    }

    /// <summary>
    /// ステージ選択状態に入ったので、溜まっている演出を開始する
    /// </summary>
    private void StartSelectStage()
    {
        // Entering SELECT_STAGE runs the next queued effect, or FinAllEffect when the queue is
        // empty.
        CheckEffectCount();
    }
    
    /// <summary>
    /// 無料alm、有料almが足りない演出
    /// </summary>
    private void StartNeedCoin()
    {
        // The back button tween plays in reverse before the need-coin popup is enabled with the
        // stage cost.
        sManager.BackButtonTween.Play(false);
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.NeedCoin.EnabledNeedCoinPopUp();
        sManager.NeedCoin.SetUp(sManager.StageNeedCoin, sManager.EventStageisSecond);
    }
    
    /// <summary>
    /// ステージセレクトリスト画面への移動
    /// </summary>
    private void StartStageSelectList()
    {
        // TitleIndex stays 0 for a list type that matches none of the branches below, and Index
        // stays 0 for types other than WEAK, LIMIT and PREVIEW.
        int TitleIndex = 0;
        int Index = 0;

        if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.WEAK)
        {//弱いクエスト
            Index = sManager.WeakStageWeak;
        }
        else if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.LIMIT)
        {//期間限定クエスト
            Index = sManager.LimitStageWeak;
        }
        else if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.PREVIEW)
        {//御用達の逸材
            // The PREVIEW index is read but not used, because PREVIEW's title key below is fixed.
            Index = sManager.PreViewStageWeek;
        }

        if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.WEAK)
        {//弱いクエスト

            // Index is used directly, so it must be from 0 to 7 for these eight-entry tables.
            // Index 0 gives key 0.
            TitleIndex = WeakTitleID[Index];
        }
        else if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.LIMIT)
        {//期間限定クエスト
            TitleIndex = LimitTitleID[Index];
        }
        else if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.PREVIEW)
        {//御用達の逸材
            TitleIndex = 400100000;
        }
        else if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.MVPBOSS)
        {//MVPボス
            TitleIndex = 400200000;
        }
        else if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.CASINO)
        {//宝物遊戯場
            TitleIndex = 2002194;
        }
        else if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.CHALLENGE)
        {//チャレンジ
            // Page is the offset from stage ID 99801. For example, SelectStageID 99803 gives Page
            // 2 and title key 2002224.
            int Page = sManager.SelectStageID - 99800 - 1;
            TitleIndex = 2002222 + Page;
        }
        else if (sManager.ListStageType == GoeStageSelectList.STAGE_TYPE.GROUP)
        {//グループ
            // Same offset scheme from 99811. For example, SelectStageID 99812 gives Page 1 and
            // title key 2002232.
            int Page = sManager.SelectStageID - 99810 - 1;
            TitleIndex = 2002231 + Page;
        }
        
        // The back button and mask are set up before the list is enabled and filled for
        // ListStageType.
        sManager.BackButtonScr.SetTitleLabel(TitleIndex);
        sManager.BackButtonTween.Play(true);
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.StageSelectList.EnabledStageList();
        sManager.StageSelectList.SetUp(sManager.ListStageType);

    }
    
    /// <summary>
    /// 称号クリア演出
    /// </summary>
    private void StartAcievementClear()
    {
        // Stops dragging and masks the map before enabling the achievement clear popup and
        // starting its display.
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.AchievementClearPopUp.EnabledAchievementClearPopUp();
        sManager.AchievementClearPopUp.StartAcievementClear();
    }
    
    /// <summary>
    /// 汎用メッセージ演出
    /// </summary>
    private void StartGenericMessage()
    {
        // Same masking order as the achievement clear popup.
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.GenericMessagePopUp.EnabledGenericMessagePopUp();
        sManager.GenericMessagePopUp.StartGenericMessage();
    }

    /// <summary>
    /// Shows the help with a numeric key. Closing it calls CloseTutorial, which moves on to the
    /// next queued effect.
    /// </summary>
    private void StartWorldMapEventBuffIconHelp()
    {
        // イベントバフアイコンのヘルプを表示
        CallBack.TutorialCallBack cbw;
        cbw = new CallBack.TutorialCallBack(CloseTutorial);
        GoePopUpManager.Instance.DrawHelp(1038, cbw);
    }
    
    /// <summary>
    /// Tutorial終了
    /// </summary>
    private void CloseTutorial()
    {
        // The key is the prefix plus the selected slot number, so slot 2 writes under "wmebih2".
        // The value is always 1.
        PlayerPrefs.SetInt ("wmebih" + GoeUserStatusManager.Instance.SelectSlot.ToString(), 1);
        CheckNextStageEffect();
    }
    
    // ステージごとの称号一覧を表示する
    // API通信は行わない。
    private void StartAchievementWithStage()
    {
        // Only masks the map and starts the per-stage achievement list, with no network call.
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.AchievementWithStageList.StartDrawAchievementWithStageList();
    }
    
    // ステージごとのドロップアイテム一覧を表示する
    private void StartDropItemWithStage()
    {
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        // Same pattern as StartAchievementWithStage, for the per-stage drop item list.
        sManager.DropItemWithStageList.StartDrawDropItemWithStageList();
    }
    
    /// <summary>
    /// Same help pattern as the event-buff help, with its own key and close handler.
    /// </summary>
    private void StartSpecialRaidHelp()
    {
        // 特別レイドのヘルプを表示
        CallBack.TutorialCallBack cbw;
        cbw = new CallBack.TutorialCallBack(CloseSpecialRaidTutorial);
        GoePopUpManager.Instance.DrawHelp(1055, cbw);
    }
    
    /// <summary>
    /// Tutorial終了
    /// </summary>
    private void CloseSpecialRaidTutorial()
    {
        // Stores a per-slot flag the same way as CloseTutorial, then advances the task queue.
        PlayerPrefs.SetInt ("srh" + GoeUserStatusManager.Instance.SelectSlot.ToString(), 1);
        CheckNextStageEffect();
    }

    /// <summary>
    /// Same help pattern again. Here the close handler also saves tutorial progress to the server.
    /// </summary>
    private void StartGrantEXPHelp()
    {
        // 称号経験値付与のヘルプを表示
        CallBack.TutorialCallBack cbw;
        cbw = new CallBack.TutorialCallBack(CloseGrantExpTutorial);
        GoePopUpManager.Instance.DrawHelp(1056, cbw);
    }
    
    /// <summary>
    /// Tutorial終了
    /// </summary>
    private void CloseGrantExpTutorial()
    {
        // Marks tutorial entry 29 locally and then saves it over the network. The queue advances
        // only in the save callback.
        GoeUserStatusManager.Instance.SetTutorialsList(29);
        CallBack.NetWorkCallBack cb;
        cb = new CallBack.NetWorkCallBack(FinSaveUserTutorial);
        GalreBexVariable.Instance.SaveUserTutorial(cb);
    }
    
    /// <summary>
    /// SaveUserTutorial終了
    /// </summary>
    private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
    {
        // Advances the queue whatever error code the save returned.
        CheckNextStageEffect();
    }

    private void StartLatestInformationDisplay()
    {
        //メッセージが流れるところ。
        sManager.sMiscellaneous.DrawWebView(GoeDataTableManager.Instance.GetText(800002055));

        //この画面に入ってくるときにはパッチ情報は確認済みなのでそれを保存して、表示状態をクリアする。
        BriterenPatchManager.Instance.SaveAndClearLocalMD5();

        //画面表示をしたので新着情報が来たときのフラグを日付で書き換えて、表示しないようにする。
        System.DateTime TimeData = default(System.DateTime);
        int PlayerPrefsIntData = -1;
        TimeData = GoeGenericFunction.Instance.GetNowClientTime();
        // Only the day of the month, 1 to 31, is stored. A time on the 17th stores 17.
        PlayerPrefsIntData = TimeData.Day;
        // Save flushes PlayerPrefs to storage at once.
        PlayerPrefs.SetInt("olidtd", PlayerPrefsIntData);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// 新着情報からの復帰。
    /// </summary>
    public void CloseLatestInformationDisplay()
    {
        // Returning from the information page advances the task queue like the help close
        // handlers.
        CheckNextStageEffect();
    }
    
    /// <summary>
    /// 制限ランキング開催中バナータップ
    /// </summary>
    public void GotoLimitRankingDataScene(int stageID)
    {
        // A run of guards: the tap is ignored during resume, a pending tap wait, scene moves,
        // added scenes, stage opening, battle entry or the tutorial.
        if (sManager.IsResume)
        {
            return;
        }
        
        if (sManager.sMenuController.CheckWaitTap())
        {
            return;
        }

        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SCENE_MOVE)
        {
            return;
        }
        
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ADD_SCENE)
        {
            return;
        }
        
        if(sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_STAGE)
        {
            return;
        }

        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.GOTO_BATTLE)
        {
            return;
        }

        if (sManager.sTutorialManager.IsTutorial)
        {
            return;
        }
        
        //●制限ランキングのデータIDを現在行けるステージの制限ランキングの配列から取り出す
        if(GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList.ContainsKey(stageID))
        {
            // If stageID has no entry in InSessionLimitRankingIDList, LimitRankingDataID keeps
            // whatever value it had before.
            GoeDynamicStatusManager.Instance.LimitRankingDataID = GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList[stageID];
        }
        
        GoeDynamicStatusManager.Instance.FromWorldMapLimitRankingButton = true;
        
        // The ranking scene is entered through the same menu path as the menu button.
        // FromWorldMapLimitRankingButton marks where it came from.
        sManager.sMenuController.TapMenuButton("LimitRanking");
    }
    
    /// <summary>
    /// 演出が入っているかチェックして
    /// 次の演出を設定する。
    /// </summary>
    public void CheckNextStageEffect()
    {
        
        // Drops the head task, which is the one that just finished. An empty queue is left alone,
        // and the queue check still runs.
        if (sManager.GetTask().Count > 0)
        {
            sManager.GetTask().RemoveAt(0);
        }
        
        CheckEffectCount();
    }
    
    /// <summary>
    /// 演出を一個ずつ開始していくようにする。
    /// </summary>
    public void CheckEffectCount()
    {
	    // Starts only the head task. The next one runs once that task's close path calls
	    // CheckNextStageEffect.
	    if (sManager.GetTask().Count > 0)
	    {
	    	StartNexEffect();   
	    } 
	    else 
	    {
	    	// With an empty queue the screen goes back to the idle select state.
	    	StartCoroutine(FinAllEffect());   
	    }
    }
    
	/// <summary>
	/// Clears the effect-item lists and waits to the end of the frame before resetting the phases
	/// to SELECT_STAGE with popup NONE.
	/// </summary>
	private IEnumerator FinAllEffect()
	{
        // マスクを解除
        sManager.sMenuController.SetWaitTapBackKey();

        // 獲得効果リストを初期化
        GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog.Clear();
        GoeDynamicStatusManager.Instance.AlreadySetNewGetEffectItemIDList.Clear();
        GoeDynamicStatusManager.Instance.NewGetEffectAchievementIDRegistrationOrder.Clear();
        
        yield return new WaitForEndOfFrame();
        // 終了したので初期状態に設定しておく。

        sManager.OldPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
        sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
        sManager.PopUpPhase = NorvaLix.STAGE_PHASE.NONE;
        // Stage dragging is re-enabled only outside the tutorial. During the tutorial the arrow is
        // set further below instead.
        if (!sManager.sTutorialManager.IsTutorial)
        {
        	sManager.UpdateDragStageState(true);
        }
        sManager.UpdateMask(false);
        
        // Result effects and treasure ship moves start only after all queued effects are done and
        // the phases are reset.
        if (sManager.ResultEffect)
        {
            sManager.sBattle.startResultEffect();
        }
        
        if (sManager.MoveTreasureShip.Count != 0)
        {
            sManager.TreasureShipController.startMoveShip();
        }
        
        if (sManager.sTutorialManager.IsTutorial)
        {
        	sManager.sTutorialManager.SetArrow();
        }
        
        sManager.sMiscellaneous.CheckEventStageMark();
	
        // カーソルエフェクトの状態を初期化する        
		sManager.StageIconBaseMoveManager.UpdateCursorUI();
		sManager.StageIconBaseMoveManager.ResetFocusTreasureShip();
		
		sManager.TargetItem.UpdateTargetItem();
		
	}
	
    /// <summary>
    /// 演出開始
    /// </summary>
    private void StartNexEffect()
    {
        // The top task is used as both the stage phase and the popup phase.
        NorvaLix.STAGE_PHASE NextPhase = sManager.GetTopTask();
        ChangeStagePhase(NextPhase, NextPhase);
    }
	
	/// <summary>
	/// フィールド戻り時の処理(各スクリプトのOnResumeで実行する)
	/// </summary>
	public IEnumerator ResumeReturnFunc ()
	{
        // Leaves at once if another script's network path has already begun the resume action, or
        // if the tutorial is running.
        if (sManager.IsStartResumeAction)
        {// 他スクリプトの通信処理によるリジュームコールが始まっていたら処理を抜ける
            yield break;
        }

        if (sManager.sTutorialManager.IsTutorial)
        {// チュートリアルが始まっていたら、処理を抜ける
            yield break;
        }
        
        // シーン移動が終了するまで待機
        while (sManager.StagePhase == NorvaLix.STAGE_PHASE.SCENE_MOVE)
        {
            // Waits out any scene move before deciding how to resume.
            yield return null;
        }
        
        // もし通信をしていたら、通信の終了を待ってから
        // WorldMapInit通信を改めて行う
        if (sManager.IsNetWorking)
        {
            // When a request is already in flight, it waits for that request to end, then takes
            // the networking flag itself and calls the second resume API. It returns so the normal
            // resume path below does not also run.
            sManager.IsStartResumeAction = true;
            while (sManager.IsNetWorking)
            {// 前処理の通信が終わるまで、ループ処理し、処理はループから抜ける
                yield return null;
            }
            sManager.IsNetWorking = true;
            sManager.IsStartResumeAction = false;
            sManager.sNetwork.ResumeStartWorldMapAPISecond();
            yield break;
        }

        // ステージ選択処理の通信が開始されたので、タップ操作をロックする。
        sManager.IsResume = true;
        // IsResume and IsNetWorking are both set before the patch wait. Taps and phase changes are
        // locked from this point.
        sManager.IsNetWorking = true;
        
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ADD_SCENE) {
            // A resume inside an added scene is recorded so that ReleaseAddScene later calls
            // UpdateResumeScene.
            sManager.AfterResume = true;
        }

		// パッチチェックが走っていたら待つ。
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());

		// The capture information mark is turned off before the world map resume API call.
		GoeDynamicStatusManager.Instance.DrawCaptureInformationMark = false;

        //ステージ選択への移動時に行う通信処理を開始する
        sManager.sNetwork.ResumeStartWorldMapAPI();
	}

    /// <summary>
    /// ステージ開放演出終了後の処理
    /// </summary>
    public void FinIconOpenEffect()
    {
		// Checks for remaining ship moves and resets the model to the start stage position after
		// the open effect.
		sManager.TreasureShipController.CheckRemainingMoveShip();   
            
        sManager.sModel.SetStartStagePotition();
        
        // During the tutorial, or when an enjoy-slot task is queued, only the effect queue
        // continues. Otherwise the selected stage is tapped by its ID as a string.
        if (sManager.sTutorialManager.IsTutorial || sManager.CheckEnjoySlotTaskQue())
        {
            // このとき初期化作業を行っているので、演出のみ
            CheckEffectCount();
        }
        else
        {
	        sManager.sBattle.TapStageButton(sManager.SelectStageID.ToString());
		}
    }
    
    /// <summary>
    /// リジューム終了待ちだったフェーズへ切り替える
    /// </summary>
    public void ChangeStagePhaseWaitResume ()
    {
        // Replays the pair parked during resume. If none was ever parked, both fields still hold
        // the enum's zero value.
        ChangeStagePhase(WaitPhase,WaitPopUp);      
    }

	// デバッグ
    public void StartGetServerTime()
    {
        // Asks the network component for the server time.
        sManager.sNetwork.GetServerTime();
    }
    
    private void DebugChangeScene()
    {
    }
    
}
