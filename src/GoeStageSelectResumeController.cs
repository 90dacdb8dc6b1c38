/*
 * Rebuilds the stage-select screen after a resume. UpdateResumeScene guards re-entry with
 * AfterResume and NowResume, refreshes stage buffs, icons and tickers, and destroys old event
 * objects. It then starts CreateEventStageAndTreasureShip, which waits each fixed update until the
 * event-stage, treasure-ship and special-raid flags are all clear. After the icons start and the
 * statuses update, StartResumeCheck moves PopUpPhase into StagePhase and reopens the matching
 * screen; the resume flags are cleared last. CheckDisabledScene is the counterpart that hides
 * those screens. All shared state lives on sManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeStageSelectResumeController : MonoBehaviour {
    public GoeStageSelectManager sManager;

    public void StartResumeCheck() {
        // The pop-up phase saved before the resume becomes the current phase. For example, a saved
        // FRIEND_REQUEST leads to ResumeFriendRequest.
        if(sManager.PopUpPhase != NorvaLix.STAGE_PHASE.NONE){
            //復帰前にポップアップ表示していたステージのフェイズを引き継ぐ
            sManager.StagePhase = sManager.PopUpPhase;
        }else{
            sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
        }
        

        //復帰前の画面の状態で切り替える.
        if (sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE) {
            switch (sManager.StagePhase) {
            case NorvaLix.STAGE_PHASE.EVENT_STAGE_LIST:
                ResumeEventStageList();
                break;
            case NorvaLix.STAGE_PHASE.OPEN_HELP:
                ResumeOpenHelp();
                break;
            case NorvaLix.STAGE_PHASE.PARTY_INFO:
                ResumePartyInfo();
                break;
            // SELECT_BACKER is restored through the same party-info path.
            case NorvaLix.STAGE_PHASE.SELECT_BACKER:
                ResumePartyInfo();
                break;
            case NorvaLix.STAGE_PHASE.FRIEND_REQUEST:
                ResumeFriendRequest();
                break;
            case NorvaLix.STAGE_PHASE.MENU_OPEN:
                ResumeOpenMenu();
                break;
            case NorvaLix.STAGE_PHASE.TC_LIST_POPUP:
                ResumeTCListPopUp();
                break;
            default:
                // Any phase without its own case, such as a menu or list phase not listed above,
                // just gets dragging frozen and the mask raised.
                ResumeDefault();
                break;
            }//switch
        } else {
            //選択中でなければステージ選択へ戻る.
            EndResumeCheck();
        }
    }//StartResumeCheck

    //イベントステージリスト復帰.
    public void ResumeEventStageList() {
        ResumeDefault();
    }//ResumeEventStageList
    
    //ヘルプ復帰
    public void ResumeOpenHelp() {
        sManager.sMiscellaneous.CheckHelpButtonPos();
        sManager.HelpList.EnabledHelpList();
        sManager.sMiscellaneous.UpadteHelpButtonCampaignIcon(false);
        ResumeDefault();
    }//ResumeOpenHelp
    
    // パーテイ編成画面復帰.
    public void ResumePartyInfo() {
        // The help camera is hidden only while the NPC friend's skill preview is drawn. A null
        // NPCFriendBase leaves the camera shown.
        if(sManager.SelectBacker.NPCFriendBase != null && sManager.SelectBacker.NPCFriendBase.DrawSkillPreView){
            sManager.HelpCamera.gameObject.SetActive(false);
        }else{
            sManager.HelpCamera.gameObject.SetActive(true);
        }
        sManager.SelectBacker.EnabledSelectBacker();
        sManager.PartyVerification.EnabledPartyVerification();
        sManager.PartyVerification.ResetPanel();
        sManager.PartyVerification.UpdateButtonState(true, 0.5f);
        sManager.PartyVerification.ReSetPartyData();
        ResumeDefault();
    }//ResumePartyInfo
    
    // フレンド申請復帰復帰.
    private void ResumeFriendRequest() {
        sManager.AddFriend.EnabledAddFriend();
        ResumeDefault();
    }//ResumeFriendRequest

    //メニュー復帰.
    private void ResumeOpenMenu() {
        sManager.MenuPanelController.ResumeOpenMenu();
        ResumeDefault();
    }//ResumeOpenMenu
    
    private void ResumeTCListPopUp(){
        sManager.TreasureChallengeSystemPopUp.ResumeTCListPopUp();
        ResumeDefault();
    }//ResumeTCListPopUp
    
    //デフォルトの復帰処理.
    private void ResumeDefault() {
        // Every restored phase ends here, with dragging off and the mask up, and then reaches
        // EndResumeCheck just as the plain SELECT_STAGE path does.
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        EndResumeCheck();
    }//ResumeDefault
    
    //復帰の最終防衛ライン.
    private void EndResumeCheck() {
        //残りの通過ステージがあったら次移動開始.
        sManager.TreasureShipController.CheckRemainingMoveShip();
    }//EndResumeCheck
    
    //復帰前にポップアップを開いていた場合は消しておく
    public void CheckDisabledScene() {
        // This switches on PopUpPhase, not StagePhase. Phases with no case here, such as MENU_OPEN
        // or TC_LIST_POPUP, are left as they are.
        switch (sManager.PopUpPhase) {
        case NorvaLix.STAGE_PHASE.OPEN_HELP://ヘルプを開いていた場合
            sManager.HelpList.DisabledHelpList();
            break;

        case NorvaLix.STAGE_PHASE.SELECT_BACKER:
        case NorvaLix.STAGE_PHASE.PARTY_INFO:
            sManager.SelectBacker.DisabledSelectBacker();
            sManager.PartyVerification.DisabledPartyVerification();
            break;

        case NorvaLix.STAGE_PHASE.FRIEND_REQUEST:
            sManager.AddFriend.DisabledAddFriend();
            break;
        }
    }
    
    //復帰シーンの情報の更新
    public void UpdateResumeScene() {
        //既に復帰済みの場合.
        if (sManager.AfterResume) {
            // When the resume has already finished, only the networking flag is cleared.
            sManager.IsNetWorking = false;
            return;
        }

        //既に復帰中の場合.
        if (sManager.NowResume) {
            // A resume that is already running is never started twice.
            return;
        }

        sManager.ResetHelperList = true;
        sManager.CreateCasinoStage = false;

        //復帰開始.
        sManager.NowResume = true;
        sManager.WorldMapInitStartTime = GoeGenericFunction.Instance.GetOffsetNowClientTime();
        // Colliders are turned on for the whole rebuild; this is undone by UpdateCollider(false)
        // at the end of CreateEventStageAndTreasureShip.
        GoePopUpManager.Instance.UpdateCollider(true);

        // An open stage list is closed first, so the rebuild starts from the plain map in the
        // SELECT_STAGE phase.
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST) {
            sManager.UpdateMask(false);
            sManager.UpdateDragStageState(true);
            sManager.BackButtonTween.Play(false);
            sManager.StageSelectList.CloseSelectStageList();
            sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
        }
        
        //バトル直後のエフェクトを終了.
        if(sManager.ResultEffectDraw){
            sManager.sBattle.PlayerEndSkill();
        }

        //イベントバフアイコンのリサイクル.
        sManager.WorldMapEventBuffIconController.RecycleEventBuffIcon();

        //イベントステージが有る場合の処理.
        sManager.sBattle.RecycleTreasureShip();
        sManager.sBattle.RecycleSpecialRaid();

        //生成済みイベントステージ/エリアの削除（初期化前に一応Destroyしておく）
        if (sManager.DestroyEventList.Count != 0) {
            for (int i = 0; i < sManager.DestroyEventList.Count; i++) {
                GameObject destroyObj = (GameObject)sManager.DestroyEventList[i];
                GameObject.DestroyObject(destroyObj);
            }//for
        }//if

        //イベントステージの表示名称が入れ替わったとき(ex.アトランティス)の名称文字再描画
        //イベントステージの表示・非表示/台座状態の再設定
        //ステージ開始位置の再設定
        sManager.StageIconBaseMoveManager.ReSetEventGUI();
        sManager.StageIconBaseMoveManager.SetAreaGUI();

        sManager.StageIconBaseScript.ChangeStageAreaColor();

        //stageStatusを参照し派生・生成をする.
        Hashtable stageHash = GoeUserStatusManager.Instance.GetAllStageClearData();
        foreach(StageStatusClass.StageStatusStr stageStatus in stageHash.Values) {
            // A stage ID with no entry in the table gives null, and that stage is skipped.
            GoeStageIcon region = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[stageStatus.StageID.ToString()];
            // Only open stages with an icon and an area within MaxAreaNum are reset. Stage 1203 is
            // in area 1203 / 100 = 12, so it is reset only when MaxAreaNum is 12 or more.
            if(region != null && stageStatus.Open && (stageStatus.StageID / 100) <= GoeDynamicStatusManager.Instance.MaxAreaNum){
                region.ResetStageBuff();
            }//if
        }//foreach

        //ステージ生成前にテロップ復帰.
        sManager.TickerController.SetupTicker();

        //生成に最低2フレーム掛かるので裏で生成開始.
        StartCoroutine(CreateEventStageAndTreasureShip());
    }//UpdateResumeScene
    
    //復帰シーンのイベントステージ在中宝船出現判定
    private IEnumerator CreateEventStageAndTreasureShip() {
        //ステージエリア表示を復帰.
        sManager.StageIconBaseScript.SetAreaIconController();

        //イベントステージ/特務艦生成用コルーチンを開始.
        StartCoroutine(sManager.StageIconBaseController.CreateEventStageIcon());
        sManager.SpecialRaidController.CreateSpecialRaidStage();
        sManager.TreasureShipController.CreateTreasureShip();

        //生成が終わらない限りループ.
        while (sManager.WaitCreateEventStage || sManager.WaitCreateTreasureShip || sManager.WaitCreateSpecialRaid) {
            yield return new WaitForFixedUpdate();
        }//while

        //ステージ位置を、ユーザーのステージ位置に戻しておく.
        //ステージ表示直後に位置が変わるのもおかしいのでこれを置いて終わり.
        //バレー移動コルーチンは並行で裏で動いてもらう.
        sManager.sModel.SetStartStagePotition();

        //ステージ表示開始.
        for (int i = 0; i < sManager.StageIconBaseScript.AreaIconController.Length; i++) {
            sManager.StageIconBaseScript.AreaIconController[i].StartController = true;
        }

        //パレ通常ステージ+イベントステージ表示開始.
        foreach (GoeAreaIconController scr in sManager.StageIconBaseScript.EventAreaIconController) {
            scr.StartController = true;
        }

        //イベントステージ情報を更新する.
        //EventStageListリストのウィンドウが見えていなくても、情報を更新する.
        //宇宙遊泳セットアップが、リストのウィンドウが開いていないと成立しないので.
        //その為、一旦ウィンドウを開いた後に、もとのステータスに戻す.
        bool state = sManager.EventStageList.gameObject.activeSelf;
        if (state == false) sManager.EventStageList.EnabledEvenstStageList();
        sManager.EventStageList.SetUpEventStageList();
        if (state == false) sManager.EventStageList.DisabledEvenstStageList();

        //実績の達成判定を行う.
        GoeQuestAchievementManagerParamater.Instance.SetCheckAchievementWithStageIDList(sManager);

        //バフアイコンをロード
        sManager.WorldMapEventBuffIconController.CreateEventBuffIconLargeCategory();

        //新しく目標を達成したステージの正式クリア情報を渡してあげる.
        sManager.sDecision.CheckNewQuestClear();

        //クエスト受付状況の確認と、新規解放ステージやクエストの通知を行う.
        sManager.sDecision.CheckStageSelectEffect();
        //とっておきチャレンジ.
        yield return StartCoroutine(sManager.TreasureChallengeSystemContoller.InitTreasureChallengeSystem());

        //キャンペーンマークの表示をチェック.
        sManager.sMenuController.UpdateCampaignMark();

        //艤装コストマークの表示をチェック.
        sManager.sMenuController.UpdateUpgradeCostOff();
        
        //宇宙遊泳アイコンの表示をチェック.
        sManager.sMenuController.UpdateSearchStatus();

        //すべて表示後に立ち位置状態を確認して復帰.
        sManager.sResumeController.StartResumeCheck();
        //復帰処理+アクションが終わった時点で、ステージ状態/マイルーム状態.
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SELECT_STAGE) sManager.sController.CheckEffectCount();

        //復帰処理の完了.
        sManager.IsResume = false;
        // Clearing NowResume lets the next UpdateResumeScene run again.
        sManager.IsNetWorking = false;
        sManager.NowResume = false;
        GoePopUpManager.Instance.UpdateCollider(false);

        //復帰時にタッチさせないのでメニューのタッチを復活
        if (sManager.ChangeSceneWaitResume) {
            // A phase change that was put off during the resume is carried out now, and the flag
            // is cleared first.
            sManager.ChangeSceneWaitResume = false;
            sManager.sController.ChangeStagePhaseWaitResume();
        }
    }//CreateEventStageAndTreasureShip
}
