/*
 * Runs the stage-select screen's chain of pop-ups. Each start method stops stage dragging, raises
 * the mask, enables one pop-up held on sManager and fills it. Each close method starts a coroutine
 * that waits 0.31 seconds and then disables that pop-up; most of them also reverse its tween and
 * re-arm back-key handling. Most coroutines then call sController.CheckNextStageEffect so the next
 * queued effect can run. The two rank notices work through their lists front-first and reopen
 * until the list is empty. The controller keeps no state beyond its sManager reference; everything
 * else is read from and written to sManager and the singleton status managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeStageSelectPopUpController : MonoBehaviour {
    /// <summary>
    /// Every method dereferences this shared manager, so it must be assigned before any start or
    /// close call.
    /// </summary>
    public GoeStageSelectManager sManager;

    /// <summary>
    /// The same freeze-then-enable order opens every pop-up here. Dragging is turned off and the
    /// mask raised before the pop-up appears.
    /// </summary>
    public void StartDrawLoginBonus(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.LoginBonus.EnabledLoginBonus();
        sManager.LoginBonus.UpdateLoginBonus();
    }
    
    public void TapLoginBonusdButton(){
        // While the new-item effect is still drawing, the tap is ignored completely. The pop-up
        // stays up and back-key handling is not re-armed.
        if(sManager.LoginBonus.DrawNewGetEffect){ return; }
        
        // The flag is cleared at once on tap, not after the pop-up has finished closing.
        GoeDynamicStatusManager.Instance.DrawLoginBonus = 0;
        sManager.LoginBonus.tweenPosition.Play(false);
        StartCoroutine( WaitEraseLoginBonus() );
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//TapLoginBonusdButton
    
    
    IEnumerator WaitEraseLoginBonus(){
        // Every erase coroutine here uses this 0.31 second delay, so the pop-up is disabled only
        // after its reverse tween has had time to play.
        yield return new WaitForSeconds(0.31f);
        sManager.LoginBonus.DisabledLoginBonus();
        // Control goes back to the effect chain only after the pop-up is disabled, so the next
        // effect starts with this one gone.
        sManager.sController.CheckNextStageEffect();
    }//WaitEraseLoginBonus
    
    
    /// <summary>
    /// Opens the shared AdminPopUp with the current and total friend request counts;
    /// TapAdminOkButton closes it.
    /// </summary>
    public void startRequestCount(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        
        //管理人の管理画面を出す.
        sManager.AdminPopUp.EnabledAdminPopUp();
        sManager.AdminPopUp.UpdateAdminPopUpForFriendPoint(
            4000116,
            4000113,
            GoeDynamicStatusManager.Instance.FriendRequstCount,
            GoeDynamicStatusManager.Instance.TotalFriendRequstCount);
    }//startRequestCount
    
    /// <summary>
    /// The request-count and new-news pop-ups share this handler. StagePhase decides which counter
    /// goes to zero. In any other phase no counter is reset, but the pop-up still closes.
    /// </summary>
    public void TapAdminOkButton(){
        sManager.AdminPopUp.tPosition.Play(false);
        switch(sManager.StagePhase){
            case NorvaLix.STAGE_PHASE.REQUEST_COUNT:
                GoeDynamicStatusManager.Instance.FriendRequstCount = 0;
                break;
            case NorvaLix.STAGE_PHASE.NEW_INFO_NUM:
                GoeDynamicStatusManager.Instance.NewNewsCount = 0;
                break;
        }
        
        StartCoroutine(WaitErasePopUp());
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//TapAdminOkButton
    
    
    IEnumerator WaitErasePopUp(){
        yield return new WaitForSeconds(0.31f);
        sManager.AdminPopUp.DisabledAdminPopUp();
        sManager.sController.CheckNextStageEffect();
    }//WaitErasePopUp
    
    
    /// <summary>
    /// Reuses AdminPopUp with sManager.NewInfoNum; it is closed through TapAdminOkButton under the
    /// NEW_INFO_NUM phase.
    /// </summary>
    public void startNewNewsNum(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        
        //管理人の管理画面を出す. //「お知らせがたくさんあるよ」
        sManager.AdminPopUp.EnabledAdminPopUp();
        sManager.AdminPopUp.UpdateAdminPopUp(4000117, 4000114, sManager.NewInfoNum);
    }//startNewNewsNum
    
    public void startFriendRequest(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.AddFriend.EnabledAddFriend();
        sManager.AddFriend.SetFriendData();
        // The friend-screen help appears only when a tutorial is running and its type is
        // Battle1_3. It is shown after the friend data is set and gets a null callback.
        if (sManager.sTutorialManager.IsTutorial && sManager.sTutorialManager.TutorialsType == NorvaLix.TutorialsType2.Battle1_3) {
            //フレンド画面説明表示.
            GoePopUpManager.Instance.DrawHelp(1005, null);
        }

    }//startFriendRequest
    
    
    public void closeFriendRequest(){
        // The close runs in three steps: reverse the tween now, disable the pop-up after the
        // delay, then hand control on.
        sManager.AddFriend.tPosition.Play(false);
        StartCoroutine( WaitEraseAddFriend() );
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//closeFriendRequest
    
    
    IEnumerator WaitEraseAddFriend(){
        yield return new WaitForSeconds(0.31f);
        sManager.AddFriend.DisabledAddFriend();
        sManager.sController.CheckNextStageEffect();
    }//WaitEraseAddFriend
    
    
    
    public void startDrawReView(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        
        sManager.ReViewPopUp.EnabledReViewPopUp();
        // Unlike the other pop-ups, the review pop-up has its forward tween played directly here.
        sManager.ReViewPopUp.tPosition.Play(true);
    }//startDrawReView
    
    public void CloseDrawReView(){
        sManager.ReViewPopUp.tPosition.Play(false);
        StartCoroutine(WaitEraseReView());
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//CloseDrawReView
    
    
    IEnumerator WaitEraseReView(){
        yield return new WaitForSeconds(0.31f);
        sManager.ReViewPopUp.DisabledReViewPopUp();
        sManager.sController.CheckNextStageEffect();
    }//WaitEraseReView
    
    
    public void startDrawCollabo(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.CollaborationPopUp.EnabledCollaborationPopUp();
        sManager.CollaborationPopUp.UpdatePopUp(GoeDynamicStatusManager.Instance.SelectStageID);
    }//startDrawCollabo
    
    public void CloseDrawCollabo(){
        // No tween is reversed here. The collaboration pop-up is simply disabled once the delay
        // has passed.
        StartCoroutine(WaitCloseDrawCollabo());
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//CloseDrawCollabo
    
    IEnumerator WaitCloseDrawCollabo(){
        yield return new WaitForSeconds(0.31f);
        sManager.CollaborationPopUp.DisabledCollaborationPopUp();
        sManager.sController.CheckNextStageEffect();
    }//WaitCloseDrawCollabo
    
    
    public void startGetFreeTicket(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.BonusPopUp.EnabledBonusPopUp();
        // The free-ticket and red-ticket bonuses share BonusPopUp and differ only in BONUS_TYPE;
        // both close through closeBonusPopUp.
        sManager.BonusPopUp.SetUp(GoeBonusPopUp.BONUS_TYPE.FREE);
    }//startGetFreeTicket
    
    
    public void startGetRedTicket(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.BonusPopUp.EnabledBonusPopUp();
        sManager.BonusPopUp.SetUp(GoeBonusPopUp.BONUS_TYPE.CHARGED);
    }//startGetRedTicket
    
    public void closeBonusPopUp(){
        sManager.BonusPopUp.tPosition.Play(false);
        StartCoroutine( WaitEraseBonusPopUp() );
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//closeBonusPopUp
    
    
    
    IEnumerator WaitEraseBonusPopUp(){
        yield return new WaitForSeconds(0.31f);
        sManager.BonusPopUp.DisabledBonusPopUp();
        sManager.sController.CheckNextStageEffect();
    }//WaitEraseBonusPopUp
    
    
    public void startFirstBillingInfo(){
        // The campaign-info flag is written as soon as the pop-up opens, so it is set even if the
        // pop-up is dismissed right away.
        GoeUserStatusManager.Instance.SetFirstBillingCampaignInfo(1);
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.FirstBillingCampaignInfoPopUp.EnabledFirstBillingCampaignInfoPopUp();
        // FirstBillingCampaignInfoPopUp is reused for the FIRST_BILING, TUTORIAL, LIMIT_STAGE and
        // ENJOY_SLOT types. Only LIMIT_STAGE has its own close path.
        sManager.FirstBillingCampaignInfoPopUp.SetUp(GoeFirstBillingCampaignInfoPopUp.INFO_TYPE.FIRST_BILING);
    }//open
    
    public void TapCloseFirstBillingInfo(){
        sManager.FirstBillingCampaignInfoPopUp.tPosition.Play(false);
        StartCoroutine( WaitEraseFirstBillingInfo() );
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//close
    
    
    IEnumerator WaitEraseFirstBillingInfo(){
        yield return new WaitForSeconds(0.31f);
        sManager.FirstBillingCampaignInfoPopUp.DisabledFirstBillingCampaignInfoPopUp();
        sManager.sController.CheckNextStageEffect();
    }//WaitEraseFirstBillingInfo
    
    
    
    public void startDrawLimitStageUsed(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.LimitStageUsedPopUp.EnabledLimitStageUsedPopUp();
        sManager.LimitStageUsedPopUp.UpdateLimitStageUsedPopUp();
        // This reset runs after UpdateLimitStageUsedPopUp, so the pop-up is filled before the
        // stored limit-stage time is zeroed.
        GoeUserStatusManager.Instance.SetLimitStageTime(0, 0);
    }//startDrawLimitStageUsed
    
    
    public void TapUsedOkButton(){
        sManager.LimitStageUsedPopUp.tPosition.Play(false);
        StartCoroutine( WaitEraseLimitStageUsedPopUp() );
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//TapUsedOkButton
    
    
    IEnumerator WaitEraseLimitStageUsedPopUp(){
        yield return new WaitForSeconds(0.31f);
        sManager.LimitStageUsedPopUp.DisabledLimitStageUsedPopUp();
        sManager.sController.CheckNextStageEffect();
    }//WaitEraseLimitStageUsedPopUp

    
    public void startPremiumSlotLimit(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.PremiumSlotLimitPopUp.EnabledPremiumSlotLimit();
        sManager.PremiumSlotLimitPopUp.UpdatePremiumSlotLimit();
    }//startPremiumSlotLimit
    
    
    public void TapClosePremiumSlotLimit(){
        sManager.PremiumSlotLimitPopUp.tPosition.Play(false);
        StartCoroutine( WaitErasePremiumSlotLimitPopUp() );
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//TapClosePremiumSlotLimit
    
    
    IEnumerator WaitErasePremiumSlotLimitPopUp(){
        yield return new WaitForSeconds(0.31f);
        sManager.PremiumSlotLimitPopUp.DisabledPremiumSlotLimit();
        sManager.sController.CheckNextStageEffect();
    }//WaitErasePremiumSlotLimitPopUp
    
    public void startOpenRank6(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.OpenRank6NoticePopUp.EnabledOpenRank6NoticePopUp();
        // Shows the front entry of TechnicalBattleOoenNoticeList, so the list must not be empty.
        // Unlike most openers, this one re-arms back-key handling at open time.
        sManager.OpenRank6NoticePopUp.SetText(sManager.TechnicalBattleOoenNoticeList[0], true);
        
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//startOpenRank6
    
    public void startCloseRank6(){
        //ポップアップリストから自分のエリアを削除
        if(sManager.OpenRank6NoticePopUp.tPosition.enabled) {//ポップアップ出現中は処理しない.
            return;
        }
        GoeUserStatusManager.Instance.SetTechnicalBattleOoenNotice(sManager.TechnicalBattleOoenNoticeList[0]);
        
        int area = sManager.TechnicalBattleOoenNoticeList[0];
        // Entries below StartEventStageID are area numbers and become the area's first stage: area
        // 12 gives 12 * 100 + 1 = 1201. Other entries are already stage IDs and are used as they
        // are. Either way the level is set to 5.
        if (area < GoeUserStatusManager.Instance.StartEventStageID) {
            GoeDynamicStatusManager.Instance.SelectStageID = area * 100 + 1;
            GoeDynamicStatusManager.Instance.SelectStageLV = 5;
        } else {
            GoeDynamicStatusManager.Instance.SelectStageID = area;
            GoeDynamicStatusManager.Instance.SelectStageLV = 5;
        }
        // Stores the chosen stage in the user status as well, not only in the dynamic state.
        GoeUserStatusManager.Instance.SetSelectStageID(GoeDynamicStatusManager.Instance.SelectStageID);

        sManager.OpenRank6NoticePopUp.tPosition.Play(false);
        StartCoroutine( WaitCloseRank6Notic() );
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//startCloseRank6
    
    
    IEnumerator WaitCloseRank6Notic(){
        yield return new WaitForSeconds(0.31f);
        // Pops the entry that was just shown and reopens for the next one. For a list [3, 7], 3 is
        // shown and removed, then 7 is shown and removed, and only then does the effect chain
        // continue.
        sManager.TechnicalBattleOoenNoticeList.RemoveAt(0);
        if(sManager.TechnicalBattleOoenNoticeList.Count > 0){
            startOpenRank6();
        }else{
            sManager.sController.CheckNextStageEffect();
        }
    }//WaitCloseRank6Notic
    
    
    /// <summary>
    /// Shares OpenRank6NoticePopUp with the rank-6 notice. SetText gets false here instead of true,
    /// and the entries come from UltimateBattleOoenNoticeList.
    /// </summary>
    public void startOpenRank11(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.OpenRank6NoticePopUp.EnabledOpenRank6NoticePopUp();
        sManager.OpenRank6NoticePopUp.SetText(sManager.UltimateBattleOoenNoticeList[0], false);
        
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//startOpenRank11
    
    
    public void startCloseRank11(){
        //ポップアップリストから自分のエリアを削除
        if(sManager.OpenRank6NoticePopUp.tPosition.enabled) {//ポップアップ出現中は処理しない.
            return;
        }
        GoeUserStatusManager.Instance.SetUltimateBattleOoenNotice(sManager.UltimateBattleOoenNoticeList[0]);
        
        // With no branch at all, every entry is used directly as the stage ID, at level 10.
        int area = sManager.UltimateBattleOoenNoticeList[0];
        GoeDynamicStatusManager.Instance.SelectStageID = area;
        GoeDynamicStatusManager.Instance.SelectStageLV = 10;
        GoeUserStatusManager.Instance.SetSelectStageID(GoeDynamicStatusManager.Instance.SelectStageID);
        
        sManager.OpenRank6NoticePopUp.tPosition.Play(false);
        StartCoroutine( WaitCloseRank11Notic() );
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//startCloseRank11
    
    
    IEnumerator WaitCloseRank11Notic(){
        yield return new WaitForSeconds(0.31f);
        // Works the same way as the rank-6 loop, but over UltimateBattleOoenNoticeList.
        sManager.UltimateBattleOoenNoticeList.RemoveAt(0);
        if(sManager.UltimateBattleOoenNoticeList.Count > 0){
            startOpenRank11();
        }else{
            sManager.sController.CheckNextStageEffect();
        }
    }//WaitCloseRank11Notic
    
    //チュートリアル用(赤チケ購入時)
    public void startTicketTutorial(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.FirstBillingCampaignInfoPopUp.EnabledFirstBillingCampaignInfoPopUp();
        sManager.FirstBillingCampaignInfoPopUp.SetUp(GoeFirstBillingCampaignInfoPopUp.INFO_TYPE.TUTORIAL);
    }//startTicketTutorial
    
    /// <summary>
    /// Returns all three phases to their idle values and drops the head of the task list, which
    /// must not be empty. The effect chain is not advanced here.
    /// </summary>
    public void RemoveNowEffect() {
        sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
        sManager.OldPhase   = NorvaLix.STAGE_PHASE.SELECT_STAGE;
        sManager.PopUpPhase = NorvaLix.STAGE_PHASE.NONE;
        sManager.GetTask().RemoveAt(0);
    }

    /// <summary>
    /// This type closes through TapCloseLimitStageCheckPopUp, which ends in sBattle and not in
    /// CheckNextStageEffect.
    /// </summary>
    public void startLimitStageCheckPopUp() {
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.FirstBillingCampaignInfoPopUp.EnabledFirstBillingCampaignInfoPopUp();
        sManager.FirstBillingCampaignInfoPopUp.SetUp(GoeFirstBillingCampaignInfoPopUp.INFO_TYPE.LIMIT_STAGE);
    }

    public void TapCloseLimitStageCheckPopUp()
    {
        sManager.FirstBillingCampaignInfoPopUp.tPosition.Play(false);
        StartCoroutine(WaitEraseLimitStageCheckPopUp());
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//TapCloseLimitStageCheckPopUp

    IEnumerator WaitEraseLimitStageCheckPopUp()
    {
        yield return new WaitForSeconds(0.31f);
        sManager.FirstBillingCampaignInfoPopUp.DisabledFirstBillingCampaignInfoPopUp();
        sManager.sBattle.CloseLimitStageCheckPopup();
    }//WaitEraseLimitStageCheckPopUp

    public void startRecipeList()
    {
        // Any existing instance is destroyed first, so at most one recipe list lives at a time.
        if (sManager.RecipeList != null) {
            GameObject.DestroyObject(sManager.RecipeList);
            sManager.RecipeList = null;
        }
        sManager.RecipeList = GameObject.Instantiate(sManager.RecipeListPrefab);
        //例外.
        if (sManager.RecipeList == null) {
            sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
            return;
        }
        // Assigning transform.parent keeps the world transform, so the local position and scale
        // are reset afterwards to place the list relative to CenterTrans.
        sManager.RecipeList.transform.parent = sManager.CenterTrans;
        sManager.RecipeList.transform.localPosition = new Vector3(0f, 0f, -2000f);
        sManager.RecipeList.transform.localScale = Vector3.one;

        GoeRecipeList recipeList = sManager.RecipeList.GetComponent<GoeRecipeList>();
        // This object and the method name go in as a string, so any rename of CloseRecipeList has
        // to keep that string in step.
        recipeList.InitRecipeList(this.gameObject, "CloseRecipeList");
    }

    /// <summary> レシピリスト削除 </summary>
    public void CloseRecipeList() {
        if (sManager.RecipeList != null) {
            GameObject.DestroyObject(sManager.RecipeList);
            sManager.RecipeList = null;
        }
        // Returns to MENU_OPEN for both phases rather than to stage selection, so the menu stays
        // the active screen.
        sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.MENU_OPEN, NorvaLix.STAGE_PHASE.MENU_OPEN);
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//CloseRecipeList

    public void startItemMixedAppeal(){
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        
        sManager.ItemMixedOKPopUp.EnabledItemMixedOKPopUp();
        // When SetUp reports false, the pop-up closes at once through the normal close path, delay
        // and effect handoff included.
        if(!sManager.ItemMixedOKPopUp.SetUp()){
            CloseItemMixedAppeal();
        }//if
    }//startItemMixedAppeal
    
    public void CloseItemMixedAppeal(){
        sManager.ItemMixedOKPopUp.tPosition.Play(false);
        StartCoroutine(WaitCloseItemMixedAppeal());
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//CloseItemMixedAppeal
    
    IEnumerator WaitCloseItemMixedAppeal(){
        yield return new WaitForSeconds(0.31f);
        sManager.ItemMixedOKPopUp.DisabledItemMixedOKPopUp();
        sManager.sController.CheckNextStageEffect();
    }//WaitCloseItemMixedAppeal

    /// <summary>
    /// With index -1, mixed items are checked as well; any other index checks only the permanent
    /// masters at that index. This pop-up uses GoeMaskManager's own mask and does not freeze stage
    /// dragging.
    /// </summary>
    public void startItemMasterNotice(bool isTask, int index = -1) {//WorldMapInit中にindexを設定すると、常設アイテムマスター通知が表示される
        bool isShopMaster = false;
        bool isDMBuffMaster = false;
        bool isPhotoItemMaster = false;
        bool isEnergyItemMaster = false;
        if(index != -1) {//常設アイテムマスター通知が表示される。常設のマスターのみ。配合アイテムは表示しない。
            GoeGenericFunction.Instance.CheckCurrnetEquipItemMaster(out isShopMaster, out isDMBuffMaster, out isPhotoItemMaster, out isEnergyItemMaster, index);
        } else {//配合アイテムを含めて処理する
            GoeGenericFunction.Instance.CheckCurrnetEquipItemMaster(out isShopMaster, out isDMBuffMaster, out isPhotoItemMaster, out isEnergyItemMaster);
        }
        // When none of the four master kinds applies, nothing is shown. The effect chain advances
        // only if this call came from the task queue.
        if(!isShopMaster && !isDMBuffMaster && !isPhotoItemMaster && !isEnergyItemMaster) {
            if (isTask) {
                sManager.sController.CheckNextStageEffect();
            }
            return;
        }
        GoeMaskManager.Instance.OpenMask(GoeMaskManager.MaskType.ItemMasterNoticeMask);
        sManager.ItemMasterNotificationPopUp.EnabledItemMasterNotificationPopUp();
        sManager.ItemMasterNotificationPopUp.SetUpItemMasterNotificationPopUp(isShopMaster, isDMBuffMaster, isPhotoItemMaster, isEnergyItemMaster, isTask);
    }//startItemMasterNotice
    public void CloseItemMasterNotice(bool isTask, bool gotoBattle) {
        sManager.ItemMasterNotificationPopUp.mTwwen.Play(false);
        // The mask closes right away, before the reverse tween and the delay have finished.
        GoeMaskManager.Instance.CloseMask(GoeMaskManager.MaskType.ItemMasterNoticeMask);
        StartCoroutine(WaitCloseItemMasterNotice(isTask, gotoBattle));
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//CloseItemMasterNotice
    IEnumerator WaitCloseItemMasterNotice(bool isTask, bool gotoBattle){
        yield return new WaitForSeconds(0.31f);
        sManager.DrawItemMasterNotice = false;
        sManager.ItemMasterNotificationPopUp.DisabledItemMasterNotificationPopUp();
        // isTask takes priority over gotoBattle. If both are false, the pop-up is just disabled
        // and no handoff happens.
        if (isTask) {
            sManager.sController.CheckNextStageEffect();
        }else if (gotoBattle) {
            sManager.sBattle.CloseItemMasterNoticegotoBattle();
        }
    }//WaitCloseItemMasterNotice

    public void startEnjoySlotPopUp() {
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.FirstBillingCampaignInfoPopUp.EnabledFirstBillingCampaignInfoPopUp();
        sManager.FirstBillingCampaignInfoPopUp.SetUp(GoeFirstBillingCampaignInfoPopUp.INFO_TYPE.ENJOY_SLOT);
    }

    /// <summary>
    /// The pop-up is skipped when SearchToken is -1. Both skip paths clear DrawSearchEndPopUp and
    /// advance the effect chain.
    /// </summary>
    public void startSearchEndPopUp() {
        //使用中では無い場合は表示を行わない.
        if (GoeDynamicStatusManager.Instance.SearchToken == -1) {
            sManager.DrawSearchEndPopUp = false;
            sManager.sController.CheckNextStageEffect();
            return;
        }

        //終了日時の確認.
        int year, month, day, hour, min, sec;
        year = 0;
        month = 0;
        day = 0;
        hour = 0;
        min = 0;
        sec = 0;
        GoeGenericFunction.Instance.GetFreeWordNotificationYMD(
            GoeDynamicStatusManager.Instance.SSD.SearchEndTime,
            out year, out month, out day, out hour, out min, out sec);

        // Splits SearchEndTime into its parts and turns them into remaining seconds.
        int diffSec = GoeGenericFunction.Instance.GetReainingTime(
            year, month, day, hour, min, sec);
        // Any positive remaining time means the search has not ended, for example 120 seconds
        // left. A value of 0 or below falls through, and the pop-up is shown.
        if (0 < diffSec) {
            sManager.DrawSearchEndPopUp = false;
            sManager.sController.CheckNextStageEffect();
            return;
        }

        //表示を開始.
        sManager.DrawSearchEndPopUp = true;
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        // No Enabled call is made here; SetSearchEndInfo is the only setup step.
        sManager.SearchEndPopUp.SetSearchEndInfo();
    }//startSearchEndPopUp

    public void startAdDisplayPopUp() {
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.AdDisplayPopUp.EnabledAdDisplayPopUp();
        sManager.AdDisplayPopUp.SetUp();
    }

    public void TapCloseAdDisplayPopUp()
    {
        // Unlike the other close paths, this one neither reverses a tween nor re-arms back-key
        // handling.
        StartCoroutine(WaitEraseAdDisplayPopUp());
    }

    IEnumerator WaitEraseAdDisplayPopUp()
    {
        yield return new WaitForSeconds(0.31f);
        sManager.AdDisplayPopUp.DisabledAdDisplayPopUp();
        sManager.sController.CheckNextStageEffect();
    }

    public void startTreasureChallengeListPopUp()
    {
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.TreasureChallengeSystemPopUp.EnabledTreasureChallengeSystemPopUp();
        sManager.TreasureChallengeSystemPopUp.OpenTreasureChallengeListPopUp();
    }
    
    
    public void StartTargetItemRoot() {
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);
        sManager.TargetItemRootPopUp.EnabledTargetItemRootPopUp();
        //SetUpで対象のコールドスリープアイテムがあるかを判定した後.
        if (!sManager.TargetItemRootPopUp.SetUp()) {
            CloseTargetItemRoot();
        }
    }//StartTargetItemRoot
    
    public void CloseTargetItemRoot() {
        sManager.TargetItemRootPopUp.tPosition.Play(false);
        StartCoroutine(WaitCloseTargetItemRoot());
        //ボタンの受付を開始
        sManager.sMenuController.SetWaitTapBackKey();
    }//CloseTargetItemRoot
    
    IEnumerator WaitCloseTargetItemRoot() {
        yield return new WaitForSeconds(0.31f);
        // Unlike the other close paths, this coroutine lowers the mask and re-enables dragging
        // itself, then sets the phase directly instead of calling CheckNextStageEffect.
        sManager.UpdateMask(false);
        sManager.UpdateDragStageState(true);
        sManager.TargetItemRootPopUp.DisabledTargetItemRootPopUp();
        sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
    }//WaitCloseTargetItemRoot
    
}//GoeStageSelectPopUpController
