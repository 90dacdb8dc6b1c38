/*
 * Decides, when the stage select screen is entered, which popups and effects to queue on the stage
 * select manager held in sManager. It reads battle result, tutorial, achievement, ticket, slot and
 * notice state from the GoeDynamicStatusManager and GoeUserStatusManager singletons.
 * CheckStageSelectEffect is the entry point: it runs the checks in a fixed order, and each check
 * calls sManager.SetTask with a STAGE_PHASE when its condition holds. While a tutorial is running,
 * several checks set an After... flag on the dynamic status instead of queuing a task, so the
 * effect can be shown later. Several checks read SelectBattleResult and GotoBattle, which the
 * entry point resets only after all of them have run. Some checks also see tasks queued by earlier
 * ones through sManager.CheckTask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ACタスク処理管理スクリプト
/// </summary>
public class BriterenStageSelectDecision : MonoBehaviour {

	/// <summary>ステージセレクトマネージャースクリプト</summary>
	public GoeStageSelectManager	sManager = null;

	/// <summary>
	/// Stageselect演出処理(アイテム錬成クリア処理：ガチャ処理：称号クリア処理)
	/// </summary>
	public void CheckStageSelectEffect() {
		/// アイテム錬成クリア処理
		if(!sManager.sTutorialManager.IsTutorial || (sManager.sTutorialManager.IsTutorial && sManager.sTutorialManager.TutorialsType != NorvaLix.TutorialsType2.ItemMixed)) {
			// This condition is the exact complement of the one guarding the second call further
			// down. Each pass therefore makes one call: here outside the ItemMixed tutorial, and
			// after CheckDrawTutorial when inside it.
			CheckDrawItemMasterNotice(false);
		}

		/// ログインボーナス演出
		if(GoeDynamicStatusManager.Instance.DrawLoginBonus == 1 && !sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.LOGIN_BONUS);
		}
		else if(GoeDynamicStatusManager.Instance.DrawLoginBonus == 1 && sManager.sTutorialManager.IsTutorial) {
			// During a tutorial the login bonus is not queued. The flag records that it is still
			// owed.
			GoeDynamicStatusManager.Instance.AfterLoginBonus = true;
		}

		/// フレンド申請演出処理
		if(GoeDynamicStatusManager.Instance.FriendRequstCount != 0 && !sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.REQUEST_COUNT);
		}

		/// お知らせ通知
		if(GoeDynamicStatusManager.Instance.NewNewsCount != 0) {
			// The count is copied to the manager whether or not a tutorial is running. Only the
			// task itself is deferred during a tutorial.
			sManager.NewInfoNum = GoeDynamicStatusManager.Instance.NewNewsCount;
			if(!sManager.sTutorialManager.IsTutorial) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.NEW_INFO_NUM);
			}
			else if(sManager.sTutorialManager.IsTutorial) {
				GoeDynamicStatusManager.Instance.AfterInfoNum = true;
			}
		}

		/// 称号クリア処理
		if(GoeDynamicStatusManager.Instance.ClearAchievementList.Count != 0) {
			// Queues one ACHIEVEMENT_CLEAR task per achievement whose ID is not yet in
			// ClearAchievementIDList, then records the ID. A later pass over the same list queues
			// nothing new. If the list holds IDs 5, 7, 5 and none are recorded, two tasks are
			// queued, because the second 5 is already recorded when it is reached.
			int count = GoeDynamicStatusManager.Instance.ClearAchievementList.Count;
			for (int i = 0; i < count; i++) {
				GoeAcievementSalariesClass clearAchievement = (GoeAcievementSalariesClass) GoeDynamicStatusManager.Instance.ClearAchievementList[i];

				if (GoeDynamicStatusManager.Instance.ClearAchievementIDList.IndexOf (clearAchievement.AcievementID) == -1) {
					sManager.SetTask (NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR);
					GoeDynamicStatusManager.Instance.ClearAchievementIDList.Add (clearAchievement.AcievementID);
				}
			}
		}

		// The order of these calls matters. CheckOpenAreaStage may queue OPEN_STAGE, and
		// CheckDrawEventStageRankList then skips itself when it sees that task.
		CheckAddFriend ();
		CheckDrawLimitStageUsed ();
		CheckOpenTechnicalBattle ();
		CheckOpenUltimateBattle ();
		// Ticket, first-purchase and premium slot notices are never evaluated during a tutorial.
		// The ticket flags stay set until a later pass outside the tutorial consumes them.
		if(!sManager.sTutorialManager.IsTutorial) {
			CheckFreeTicket ();
			CheckRedTicket ();
			CheckFirstBillingCampaignInfo ();
			CheckPremiumSlot();
		}
		CheckOpenAreaStage ();
		CheckDrawEventStageRankList ();
		CheckFinBattleEffect ();
		CheckDrawTutorial ();

		/// アイテム錬成クリア処理
		if(sManager.sTutorialManager.IsTutorial && sManager.sTutorialManager.TutorialsType == NorvaLix.TutorialsType2.ItemMixed) {
			CheckDrawItemMasterNotice(false);
		}
		
		/// アイテム錬成アピール
		CheckItemMixedAppeal(GoeOptionSettings.Instance.GetOptionNoticeUnionItem());

		/// Enjoy Slot作品 ポップアップ表示処理
		CheckEnjoySlotPopUp ();

		//ワールドマップのイベント緊急クエストのアイコンについて表示処理
		CheckWorldMapEventBuffIconHelp();

		//強襲ガチャのName表示処理
		CheckSpecialRaidHelp ();

		//獣神化収穫祭案内
		CheckGrantEXPHelp ();

		//捜索アイテム終了処理
		CheckSearchEnd ();

		//最新情報表示
		CheckLatestInformationDisplay();

		//バナー表示
		CheckAdvertisementDisplay();


		// The battle result and the GotoBattle flag are cleared only here, after every check that
		// reads them has run. Moving this earlier would make the item master, friend, area stage,
		// event rank, battle end and Enjoy Slot checks see no battle. Re-entering the screen
		// without a new battle then shows none of those effects again.
		GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.None;
		GoeDynamicStatusManager.Instance.GotoBattle = false;

		//ローカル通知関連の設定
		if(GoeDynamicStatusManager.Instance.DrawLoginBonus == 1) {
			// Login bonus and auto-return local notifications are scheduled only on a pass where
			// the login bonus was drawn. The event stage notification is set on every pass.
			sManager.sMiscellaneous.CheckLoginBonusLocalNotification();
			sManager.sMiscellaneous.SetAutoCamBackLocalNotification();
		}
		sManager.sMiscellaneous.SetEventStageNotification();
	}

	#region アイテム錬成クリア処理
	/// <summary>
	/// アイテム錬成クリア処理
	/// </summary>
	/// <param name="_force">If set to <c>true</c> force.</param>
	public void CheckDrawItemMasterNotice(bool _force)
	{
		//ステージセレクトシーンから戻ってきた場合は処理しない
		if(sManager.IsResume) {
			// A resumed stage select skips the notice entirely, even when _force is true.
			return;
		}

		/// 戦闘結果がvictoryではない場合は処理しない
		if(!_force) {
			// Without _force, the notice needs a battle that was entered and won. With _force,
			// only the resume and tutorial-finished checks apply.
			if(!GoeDynamicStatusManager.Instance.GotoBattle
				|| GoeDynamicStatusManager.Instance.SelectBattleResult != GoeDynamicStatusManager.BattleResult.Win)
			{
				return;
			}
		}

		/// アイテム錬成は終了しているか
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1) {
			bool isShowedItemMaster;
			bool isShowedItemForceBuff;
			bool isShowedItemCounter;
			bool isShowedBattleStageAddTime = false;
			// The helper reports through four out flags which kinds of equipped item effect apply.
			// Any one of them being true queues a single ITEMMASTER_NOTICE task.
			GoeGenericFunction.Instance.CheckCurrnetEquipItemMaster(out isShowedItemMaster, out isShowedItemForceBuff, out isShowedItemCounter, out isShowedBattleStageAddTime);
			if(isShowedItemMaster || isShowedItemForceBuff || isShowedItemCounter || isShowedBattleStageAddTime) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.ITEMMASTER_NOTICE);
			}
		}
	}
	#endregion


	#region クエスト達成称号クリア処理
	/// <summary>
	/// クエスト達成称号クリア処理
	/// </summary>
	public void CheckNewQuestClear()
	{
		//強襲ガチャの報酬条件はWS側で行っているので、ここではクライアント側が持っているデータを送信する
		if(GoeDynamicStatusManager.Instance.TotalFriendRequstCount != 0) {
			// The dynamic total is stored on the user status first. The condition check below then
			// reads it back through GetTotalFriendRequstCount and compares it against
			// HelpCallTimes achievements with a greater-than-or-equal rule.
			GoeUserStatusManager.Instance.SetTotalFriendRequstCount(GoeDynamicStatusManager.Instance.TotalFriendRequstCount);

			GoeQuestAchievementManagerParamater.QuestAchievementCondition condition = GoeQuestAchievementManagerParamater.QuestAchievementCondition.HelpCallTimes;
			bool isUpdate = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(condition, GoeUserStatusManager.Instance.GetTotalFriendRequstCount(),
			                                                                                             GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
		}

		//ステージクリア称号でクリアしていないものを、カウントが進んでいるので再度判定処理を通す
		GoeQuestAchievementManagerParamater.Instance.CheckStageClearAchivement();
		//集計している称号クリアを確認する
		GoeQuestAchievementManagerParamater.Instance.CheckAchivementGroupClear();

		//新規クリアされたクエスト称号のIDリストをセット
		int[] questIdArray = GoeQuestAchievementManagerParamater.Instance.LoadNewQuestIDList();
		// A null array means no newly cleared quest achievements. The achievement list is then
		// left unsorted.
		if(questIdArray != null) {
			for (int i = 0; i < questIdArray.Length; i++) {
				GoeDynamicStatusManager.Instance.SetClearAchievementID(questIdArray[i]);
			}
			//クリアされた称号情報が取得中にクエスト称号がクリアされた場合、クエストで取得されたものだけソートする
			GoeAcievementSalariesSortAscendingOrderClass sortStatus = new GoeAcievementSalariesSortAscendingOrderClass();
			// Sorts the whole clear list with the ascending comparer after the new IDs have been
			// added through SetClearAchievementID.
			GoeDynamicStatusManager.Instance.ClearAchievementList.Sort(sortStatus);
		}
	}


	/// <summary>
	/// リスタート時のクエスト達成称号クリア処理
	/// </summary>
	public void CheckNewQuestClearRestart()
	{
		// ユーザーのクリスタル所持数を取得し、クリア称号を確認する
		GoeQuestAchievementManagerParamater.Instance.CheckGetCharaAchievement();
		//集計している称号クリアを確認する
		GoeQuestAchievementManagerParamater.Instance.CheckAchivementGroupClear();
		//新規クリアされたクエスト称号のIDリストをセット
		int[] questIdArray = GoeQuestAchievementManagerParamater.Instance.LoadNewQuestIDList();
		// Same loading and sorting as CheckNewQuestClear. This path starts from the character
		// achievement check instead of the friend request and stage clear checks.
		if(questIdArray != null) {
			for (int i = 0; i < questIdArray.Length; i++) {
				GoeDynamicStatusManager.Instance.SetClearAchievementID(questIdArray[i]);
			}
			//クリアされた称号情報が取得中にクエスト称号がクリアされた場合、クエストで取得されたものだけソートする
			GoeAcievementSalariesSortAscendingOrderClass sortStatus = new GoeAcievementSalariesSortAscendingOrderClass();
			GoeDynamicStatusManager.Instance.ClearAchievementList.Sort(sortStatus);
		}


		// Repeats the queuing loop from CheckStageSelectEffect. Achievements already recorded in
		// ClearAchievementIDList are not queued a second time.
		if(GoeDynamicStatusManager.Instance.ClearAchievementList.Count != 0) {
			int count = GoeDynamicStatusManager.Instance.ClearAchievementList.Count;
			for (int i = 0; i < count; i++) {
				GoeAcievementSalariesClass clearAchievement = (GoeAcievementSalariesClass) GoeDynamicStatusManager.Instance.ClearAchievementList[i];
				
				if (GoeDynamicStatusManager.Instance.ClearAchievementIDList.IndexOf (clearAchievement.AcievementID) == -1) {
					sManager.SetTask (NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR);
					GoeDynamicStatusManager.Instance.ClearAchievementIDList.Add (clearAchievement.AcievementID);
				}
			}
		}
	}
	#endregion

	#region フレンド演出処理
	/// <summary>
	/// フレンド演出処理
	/// </summary>
	private void CheckAddFriend()
	{
		/// バトルに行って勝利した場合
		/// フレンドの承認を行っていないかつ新規フレンドの場合、フレンド申請演出セット
		if(GoeDynamicStatusManager.Instance.GotoBattle 
			&& GoeDynamicStatusManager.Instance.SelectFriendFlag == 0 
			&& GoeDynamicStatusManager.Instance.SelectBattleResult == GoeDynamicStatusManager.BattleResult.Win
			&& GoeDynamicStatusManager.Instance.BattleData.BattleResultHash != null) {
			// The value is unboxed straight to int from the battle result hash. Only a value of 1
			// queues the friend request effect.
			int helper_stat = (int) GoeDynamicStatusManager.Instance.BattleData.BattleResultHash["helper_stat"];
			if(helper_stat == 1) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.FRIEND_REQUEST);
			}
		}
	}
	#endregion

	#region アプリレビュー促進シーンの表示
	/// <summary>
	/// アプリレビュー促進シーンの表示
	/// </summary>
	private void CheckReview()
	{
	}
	#endregion

	#region コラボステージレビュー促進シーンの表示
	/// <summary>
	/// アプリレビュー促進シーンの表示
	/// </summary>
	private void CheckCollabo()
	{
		/// バトルに行って勝利した場合
		if(GoeDynamicStatusManager.Instance.SelectBattleResult == GoeDynamicStatusManager.BattleResult.Win
			&& GoeDynamicStatusManager.Instance.SelectStageID >= GoeUserStatusManager.Instance.StartEventStageID) {
			// Reached only for a won stage whose ID is at or above the user's first event stage
			// ID. The effect also needs a stage row with a nonzero event_stage_result_title and a
			// selected stage level of 1.
			GoeTableData stageDatas = GoeDataTableManager.Instance.GetTableData("stagedatas");
			int selectStageID = GoeDynamicStatusManager.Instance.SelectStageID;
			if (stageDatas.ContainsId(selectStageID)) {
				int result_title = stageDatas.GetIntFromId(selectStageID, "event_stage_result_title");
				int selectStageLv = GoeDynamicStatusManager.Instance.SelectStageLV;
				if(result_title != 0 && selectStageLv == 1) {
					/// 演出を開始
					sManager.SetTask(NorvaLix.STAGE_PHASE.COLLABORATION);
				}
			}
		}
	}
	#endregion

	#region フリーコインチケット結果表示
	private void CheckFreeTicket() {
		/// 無料のチケットを獲得したかどうか
		if(GoeDynamicStatusManager.Instance.GetBattleFreeTicket) {
			// The flag is consumed before the popup check. The popup decision is made once per
			// ticket award, whether or not a popup is queued.
			GoeDynamicStatusManager.Instance.GetBattleFreeTicket = false;
			if(GoeDynamicStatusManager.Instance.SlotData.CheckSlotPopup(false , GoeUserStatusManager.Instance.getTicket(false))) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.GET_FREE_TICKET);
			}
		}
	}
	#endregion

	#region レッドコインチケット結果表示
	private void CheckRedTicket() {
		/// 無料のチケットを獲得したかどうか
		if(GoeDynamicStatusManager.Instance.GetBattleRedTicket) {
			GoeDynamicStatusManager.Instance.GetBattleRedTicket = false;
			// Same flow as CheckFreeTicket, with true selecting the red ticket in both the ticket
			// count lookup and the popup check.
			if(GoeDynamicStatusManager.Instance.SlotData.CheckSlotPopup(true , GoeUserStatusManager.Instance.getTicket(true))) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.GET_RED_TICKET);
			}
		}
	}
	#endregion

	#region 初回課金時のウインドウ表示
	private void CheckFirstBillingCampaignInfo() {
		/// 初回課金キャンペーン期間中かどうか
		if(GoeDynamicStatusManager.Instance.TicketCampaignID != 0) {
			/// 初回購入情報が表示されていないかどうか
			if(GoeUserStatusManager.Instance.GetFirstBillingCampaignInfo() == 0) {
				// Queued only while a campaign ID is set and the stored first-purchase info value
				// is still 0.
				sManager.SetTask(NorvaLix.STAGE_PHASE.FIRST_BILLING_INFO);
			}
		}
	}
	#endregion

	#region 制限ステージ表示
	private void CheckDrawLimitStageUsed() {
		/// 最後に使用した制限付きパーティを表示するか
		if(GoeUserStatusManager.Instance.GetLimitStageUsedTime() != 0) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.DRAW_LIMIT_USED);
		}
	}
	#endregion

	#region プレミアムスロット時間制限通知表示
	private void CheckPremiumSlot(){
		// The list is cleared on every call. A count above zero below can therefore only come from
		// slots collected on this pass, which happens only when DrawSlotLimit was set.
		sManager.PremiumSlotLimitTime.Clear();
		if(GoeDynamicStatusManager.Instance.DrawSlotLimit) {
			GoeDynamicStatusManager.Instance.DrawSlotLimit = false;
			GoeSlotData SlotData = GoeDynamicStatusManager.Instance.SlotData;
			foreach(GoeSlotInfo SlotInfo in SlotData.SlotInfos) {
				int limitTime = SlotInfo.LimitTime;
				// A slot with LimitTime 18000 is included and one with 18001 is not. A LimitTime
				// of -1 is always excluded, as is any slot whose DisplayLimitTime is not 1.
				if (SlotInfo.DisplayLimitTime == 1 && limitTime != -1 && limitTime <= 18000) {	// 5時間 = 60秒 x 60分 x 5時間 = 18000秒
					sManager.PremiumSlotLimitTime.Add(SlotInfo);
				}
			}
		}
		
		if(sManager.PremiumSlotLimitTime.Count > 0) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.PREMIUM_SLOT_LIMIT);
		}
	}
	#endregion

	#region  アイテム錬成アピール
	/// <summary>
	/// アイテム錬成アピール
	/// </summary>
	public void CheckItemMixedAppeal(bool isPopup) {

		// The ID and count are reset before the tutorial check. An early return therefore leaves
		// both at 0, and in that case the menu badge is not updated.
		sManager.ItemMixedAppealID = 0;
		sManager.ItemMixedAppealNum = 0;
		// Starting value for the smallest sort search. Any item with a lower sort replaces it.
		int sortIndex = 999999999;
		
		/// チュートリアルが終了しているか
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.ItemMixed) != 1)
			return;
		
		/// 錬成アイテムがあるか確認
		GoeTableData itemData;
		itemData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		
		Dictionary<int , GoeInventoryInfo> inventory_scheme = GoeUserStatusManager.Instance.InventoryInfoDict;
		
		// Counts every inventory entry that exists in itemdatas, has a recipe category, has a
		// positive quantity and can be created. Among those it keeps the item with the smallest
		// sort.
		foreach (GoeInventoryInfo inventoryInfo in inventory_scheme.Values) 
		{
			
			if(inventoryInfo == null)
				continue;
			
			if(!itemData.ContainsId(inventoryInfo.itemId))
				continue;

			int category = itemData.GetIntFromId(inventoryInfo.itemId , "category");
			if(!GoeGenericFunction.Instance.RecipeCategoryCheck(category))
				continue;

			if(inventoryInfo.itemNum <= 0)
				continue;
			
			/// 錬成条件を満たしているか
			if(!GoeGenericFunction.Instance.CheckItemCanBeCreated(inventoryInfo.itemId))
				continue;

			/// 錬成可能なレシピの総数
			sManager.ItemMixedAppealNum++;

			/// 最もSortが小さい錬成アイテムを求める
			int sort = itemData.GetIntFromId(inventoryInfo.itemId , "sort");
			// With sorts 30, 10, 20 in visiting order, 30 is taken first, 10 replaces it, and 20
			// is skipped. ItemMixedAppealID ends as the item with sort 10. A tie keeps the item
			// met first, because equal sorts are skipped.
			if(sortIndex <= sort)
				continue;

			sortIndex = sort;
			sManager.ItemMixedAppealID = inventoryInfo.itemId;
		}


		bool isPrm = false;
		// Seconds since 1970-01-01, from the difference in 100-nanosecond ticks divided by
		// 10,000,000.
		int currentTime = (int)((System.DateTime.UtcNow.Ticks - new System.DateTime(1970 , 1 , 1 , 0 , 0 , 0).Ticks) / 10000000);
		/// 前回ポップアップ表示した日時
		int popupDisplayTime = GoeUserStatusManager.Instance.GetItemsCreatedAppealPopupDisplayTime();
		/// 24時間経過したらポップアップ表示
		if(popupDisplayTime + sManager.OverItemsCreatedAppealPopupDisplayTime <= currentTime && isPopup) {
			isPrm = true;
			GoeUserStatusManager.Instance.SetItemsCreatedAppealPopupDisplayTime(currentTime);
		}
		
		if(sManager.ItemMixedAppealID != 0 && isPrm) { 
			sManager.SetTask(NorvaLix.STAGE_PHASE.ITEM_MIXED_APPEAL);
		}

		/// お知らせ数の表示
		sManager.MenuPanelController.UpdateMixedItemNum(sManager.ItemMixedAppealNum);
	}
	#endregion


	#region 技能バトル解放ポップアップ表示
	private void CheckOpenTechnicalBattle() {
		// Any pending entry in the manager's notice list queues the OPEN_RANK6 task. The list
		// itself is not changed here.
		if(sManager.TechnicalBattleOoenNoticeList.Count > 0) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.OPEN_RANK6);
		}
	}
	#endregion
	
		#region 闘技場解放ポップアップ表示
	private void CheckOpenUltimateBattle() {
		// Same pattern as the technical battle check, using the ultimate battle notice list and
		// OPEN_RANK11.
		if(sManager.UltimateBattleOoenNoticeList.Count > 0) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.OPEN_RANK11);
		}
	}
	#endregion

	#region 各エリアのステージ解放ポップアップ表示
	/// <summary>
	/// 技能バトル解放、インチキモルフ大放出、闘技場解放、各エリアのステージ解放演出処理
	/// </summary>
	private void CheckOpenAreaStage()
	{
		//エリアのステージ開放演出は技能バトル解放演出、闘技場解放演出より優先して演出する。（演出１つで解放されることはないので、複数の演出が行われない）
		//技能バトル解放演出、インチキモルフ大放出演出、闘技場解放演出の解放開始タスクがセットされているか
		if(sManager.CheckTask(NorvaLix.STAGE_PHASE.OPEN_STAGE)) {
			// If OPEN_STAGE is already queued, the stored open stage values are left untouched and
			// no second task is added.
			return;
		}
		
		// 解放ステージIDが0かつ解放タイプがNONEの場合は演出なし
		if(GoeDynamicStatusManager.Instance.SelectBattleResult != GoeDynamicStatusManager.BattleResult.Win) {
			// After any result other than a win, the open stage ID and type are cleared. A stale
			// value then cannot trigger the effect after a later win that opens nothing.
			GoeDynamicStatusManager.Instance.OpenStageID = 0;
			GoeDynamicStatusManager.Instance.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE;
		}
		else if(GoeDynamicStatusManager.Instance.OpenStageType != GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.OPEN_STAGE);
		}
	}
	#endregion

	#region 各期間限定イベントの順位取得
	/// <summary>
	/// 各期間限定イベントの順位取得
	/// </summary>
	private void CheckDrawEventStageRankList()
	{
		// A stage opening queued on this pass, including by CheckOpenAreaStage just before,
		// suppresses the event rank effect.
		if(sManager.CheckTask(NorvaLix.STAGE_PHASE.OPEN_STAGE)) {
			return;
		}
		
		// 戦闘結果がvictoryではない場合
		if(GoeDynamicStatusManager.Instance.SelectBattleResult != GoeDynamicStatusManager.BattleResult.Win) {
			return;
		}

		if(GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.None) {
			return;
		}

		// 強襲ガチャの場合は例外処理
		if(GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.Guerrilla) return;
		
		//宝船ガチャ撃破の場合は例外処理
		if(GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.TreasureShip) return;
		
		//ドリーム宝船ガチャ撃破の場合は例外処理
		if(GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.ExTreasureShip) return;
		
		//カジノの場合は例外処理
		if(GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.Casino) return;
		
		// 期間限定ステージリストをセットしていない場合
		if(sManager.AllEventStageIDList == null || sManager.AllEventStageIDList.Count <= 0) {
			return;
		}
		
		// クリアしたステージが期間限定ステージリストになかった場合
		if(sManager.AllEventStageIDList.IndexOf(GoeDynamicStatusManager.Instance.SelectStageID) == -1) {
			return;
		}
		
		// 期間限定ステージの処理が行われているか
		if(sManager.CheckTask(NorvaLix.STAGE_PHASE.OPEN_EVENT_STAGE_RANK)) {
			return;
		}
		
		// 各期間限定イベントのランキング情報を取得する演出処理
		sManager.SetTask(NorvaLix.STAGE_PHASE.OPEN_EVENT_STAGE_RANK);
	}
	#endregion

	#region バトル終了演出処理
	/// <summary>
	/// バトル終了演出処理
	/// </summary>
	private void CheckFinBattleEffect()
	{
		// Reset on every call. ResultEffect is true only after an entered battle that produced a
		// result, and BattleResultState is true only when that result was a win.
		sManager.ResultEffect = false;
		
		// 戦闘結果がTRANSITIONだった場合
		if(GoeDynamicStatusManager.Instance.SelectBattleResult != GoeDynamicStatusManager.BattleResult.None 
			&& GoeDynamicStatusManager.Instance.GotoBattle) {
			sManager.ResultEffect = true;
			
			// 戦闘結果がvictoryだった場合
			if(GoeDynamicStatusManager.Instance.SelectBattleResult == GoeDynamicStatusManager.BattleResult.Win) {
				sManager.BattleResultState = true;
			}
			else {
				sManager.BattleResultState = false;
			}
		}
	}
	#endregion

	#region チュートリアル演出処理
	/// <summary>
	/// チュートリアル演出処理
	/// </summary>
	public void CheckDrawTutorial()
	{
		// Outside a tutorial nothing is queued. Inside one, tutorial types without a case here
		// also queue nothing.
		if(!sManager.sTutorialManager.IsTutorial)
			return;
		
		/// 各フラグに応じた演出
		switch(sManager.sTutorialManager.TutorialsType) {
		case NorvaLix.TutorialsType2.StartTutorial: {
			sManager.SetTask(NorvaLix.STAGE_PHASE.TUTORIAL_DRAW);
		}
		break;		
		/// 初回戦闘終了
		case NorvaLix.TutorialsType2.Battle1_2: {
			// Adds achievement 1 with item 10000 unless it is already in the clear list or
			// EndAchievementClear is set. The flag is cleared afterwards in both cases, so it
			// suppresses the addition only once.
			if(!CheckAchievementList(1) && !sManager.EndAchievementClear) {
				SetAchievementList(1 , 10000);
			}
			sManager.EndAchievementClear = false;
		}
		break;
		/// 二回戦闘終了
		case NorvaLix.TutorialsType2.Battle1_3: {
			if(!CheckAchievementList(2) && !sManager.EndAchievementClear) {
				SetAchievementList(2 , 10001);
			}
			sManager.EndAchievementClear = false;
		}
		break;
		/// スロット起動
		case NorvaLix.TutorialsType2.SlotRun: {
				// Most tutorial steps share the GENERIC_MESSAGE task. They differ only in the
				// achievement ID set on the generic message popup before queuing.
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.SlotOpenAchievement;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// 装備変更
		case NorvaLix.TutorialsType2.EquipChange: {
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.gotoEquipTutorial;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// タイプ変更
		case NorvaLix.TutorialsType2.FinishTutorial: {
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.FinishTutorial;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// メンバー強化
		case NorvaLix.TutorialsType2.MemberUpgrade: {
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.MemberUpGrade;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// スキル強化
		case NorvaLix.TutorialsType2.SkillUpgrade: {
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.SkillUpGrade;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// アイテム強化
		case NorvaLix.TutorialsType2.ItemUpgrade: {
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.ItemUpGrade;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// アイテム錬成
		case NorvaLix.TutorialsType2.ItemMixed: {
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.ItemMixed;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// アイテム装備
		case NorvaLix.TutorialsType2.MemberEquip: {
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.MemberEquip;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// 技能掲示板解放
		case NorvaLix.TutorialsType2.TechnicalBattle: {
			sManager.SetTask(NorvaLix.STAGE_PHASE.TUTORIAL_DRAW);
		}
		break;
		/// 転生解放
		case NorvaLix.TutorialsType2.Transmigration: {
			sManager.SetTask(NorvaLix.STAGE_PHASE.TUTORIAL_DRAW);
		}
		break;
			/// 捜索者
		case NorvaLix.TutorialsType2.SearchSupporter: {
				sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.SearchSupporter;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		}
	}

	/// <summary>
	/// 称号リスト情報チェック
	/// </summary>
	/// <returns><c>true</c>, if achievement list was checked, <c>false</c> otherwise.</returns>
	/// <param name="_id">Identifier.</param>
	private bool CheckAchievementList(int _id)
	{
		// Linear scan of the clear list. It returns true at the first entry with a matching ID,
		// and false for an empty list.
		for(int i = 0; i < GoeDynamicStatusManager.Instance.ClearAchievementList.Count; i ++)
		{
			GoeAcievementSalariesClass achData = (GoeAcievementSalariesClass)GoeDynamicStatusManager.Instance.ClearAchievementList[i];
			if(achData.AcievementID == _id)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// 称号リスト情報セット
	/// </summary>
	/// <param name="_id">Identifier.</param>
	/// <param name="_item">Item.</param>
	private void SetAchievementList(int _id, int _item)
	{
		GoeAcievementSalariesClass clearAchievement = new GoeAcievementSalariesClass();
		clearAchievement.AcievementID = _id;
		clearAchievement.ItemID = _item;
		GoeDynamicStatusManager.Instance.ClearAchievementList.Add(clearAchievement);
		// Uses SetTaskTop rather than SetTask, unlike the queuing loops elsewhere in this class.
		sManager.SetTaskTop(NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR);
	}
	#endregion
	
	#region Enjoy Slot作品 ポップアップ表示処理
	/// <summary>
	/// ポップアップ表示処理
	/// </summary>
	private void CheckEnjoySlotPopUp() {

		string text = GoeDataTableManager.Instance.GetText(800002030);

		// Only a text value of exactly "1" enables the popup. Any other value, including
		// surrounding spaces, disables it.
		if(text != "1")
		{
			return;
		}

		/// 最新の称号IDを取得
		int achievment_id = GoeGenericFunction.Instance.GetEnjoySlotAchienvementID();

		/// 最新の称号を取得しているかどうか
		if(GoeUserStatusManager.Instance.GetClearAchievementList(achievment_id)) return;

		// Shown only right after a battle. During a tutorial it is deferred through
		// AfterEnjoySlot.
		if(GoeDynamicStatusManager.Instance.GotoBattle) {
			if(!sManager.sTutorialManager.IsTutorial) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP);
			}
			else {
				GoeDynamicStatusManager.Instance.AfterEnjoySlot = true;	
			}
		}
	}
	#endregion

	#region ワールドマップのイベント緊急クエストのアイコンについて表示処理
	/// <summary>
	/// ワールドマップのイベント緊急クエストのアイコンについて表示処理
	/// </summary>
	private void CheckWorldMapEventBuffIconHelp() {
	
		/// 表示済みの場合はスルー(最初の演出にだけ表示させたいのでFirstDisplaySupportをみている)
		if(PlayerPrefs.GetInt("wmebih" + GoeUserStatusManager.Instance.SelectSlot.ToString() ,0) == 1) return;


		/// イベント緊急クエスト対象のステージリストに要素が入っていない場合スルー
		if(GoeDynamicStatusManager.Instance.WorldMapEventBuffStageIDList.Count <= 0) return;
		
		
		/// ポップアップが出た後に表示させる。
		if(!sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.EVENT_ICON_HELP);
		}
		else {
			GoeDynamicStatusManager.Instance.AfterWorldMapEventBuffIconHelp = true;	
		}
	}
	#endregion

	#region  強襲ガチャが解禁したこと、フレンド画面に申請が来ていることの掲示。表示→消えるまで行ったら二度と表示しない
	/// <summary>
	/// 強襲ガチャが解禁したこと、フレンド画面に申請が来ていることの掲示。表示→消えるまで行ったら二度と表示しない
	/// </summary>
	public void CheckSpecialRaidHelp() {
		/// 表示済みの場合はスルー
		if(PlayerPrefs.GetInt("srh" + GoeUserStatusManager.Instance.SelectSlot.ToString() ,0) == 1) return;
		
		
		/// ステージ情報が無ければスルー
		if(!sManager.CreateSpecialRaid) return;
		
		
		/// 表示
		if(!sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.SPECIAL_RAID_HELP);
		}
		else {
			GoeDynamicStatusManager.Instance.AfterSpecialRaidHelp = true;
		}
	}
	#endregion

	#region  「獣神化収穫祭」でクリアを行っているかチェック
	private void CheckGrantEXPHelp() {
		// Apart from the tutorial deferral, no other condition applies. The help is requested on
		// every pass until the GrantExpHelp tutorial flag reaches 1.
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.GrantExpHelp) == 1) return;

		if(!sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.GRANT_EXP_HELP);
		}
		else {
			GoeDynamicStatusManager.Instance.AfterGrantEXPHelp = true;	
		}
	}
	#endregion

	#region 捜索アイテム終了処理
	/// <summary>
	/// 捜索アイテム終了処理
	/// </summary>
	private void CheckSearchEnd()
	{
		/// 表示済みの場合はスルー
		if(GoeDynamicStatusManager.Instance.SearchToken == -1) {
			// A SearchToken of -1 skips the check before any time is parsed.
			return;
		}
		
		int searchEndTimeYear = 0;
		int searchEndTimeMonth = 0;
		int searchEndTimeDay = 0;
		int searchEndTimeHour = 0;
		int searchEndTimeMinute = 0;
		int searchEndTimeSecond = 0;
		GoeGenericFunction.Instance.GetFreeWordNotificationYMD(GoeDynamicStatusManager.Instance.SSD.SearchEndTime, out searchEndTimeYear, out searchEndTimeMonth, out searchEndTimeDay, out searchEndTimeHour, out searchEndTimeMinute, out searchEndTimeSecond);
		// The stored end time is split into date and time parts and turned into a remaining time.
		// Zero or less means the search has ended.
		int remainingTime = GoeGenericFunction.Instance.GetReainingTime(searchEndTimeYear, searchEndTimeMonth, searchEndTimeDay,searchEndTimeHour, searchEndTimeMinute, searchEndTimeSecond);

		/// 捜索終了時刻を超えていなければ、終了処理を行わない
		if(remainingTime > 0) {
			return;
		}
		
		// Compares against a token stored per slot in encrypted prefs. The end effect is queued
		// only when the current search token differs from it.
		int oldToken = GoeCryptPlayerPrefs.Instance.GetIntCrypt("enolseto" + GoeUserStatusManager.Instance.SelectSlot.ToString());
		/// 以前の捜索者を表示済みの場合はスルー
		if(GoeDynamicStatusManager.Instance.SearchToken == oldToken) {
			return;
		}
		
		/// 捜索アイテム終了演出セット
		sManager.SetTask(NorvaLix.STAGE_PHASE.SEARCH_END);
	}
	#endregion
	
	#region  最新情報表示
	/// <summary>
	/// 最新情報表示
	/// </summary>
	private void CheckLatestInformationDisplay() {
		
		int cngflg = 0;
		// The enabling text must parse as an integer equal to 1. A non-numeric text disables the
		// display the same way as any other number.
		if(int.TryParse(GoeDataTableManager.Instance.GetText(800002056) , out cngflg)){
			if(cngflg != 1) return;
		}
		else return;
		
		bool isMD5 = BriterenPatchManager.Instance.IsChangeMD5();
		
		/// 日付確認
		int myday = -1;
		System.DateTime nowTime = GoeGenericFunction.Instance.GetNowClientTime();
		myday = nowTime.Day;
		
		/// 日付確認
		int oldday = PlayerPrefs.GetInt("olidtd" , 0);
		// Skips when the current day of the month equals the stored day and the MD5 check reports
		// no change. A change in either one triggers the display.
		if(myday == oldday && !isMD5) return;
		
		
		/// ポップアップが出た後に表示させる。
		if(!sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.LATEST_INFO_DISPLAY);
		}
		else {
			GoeDynamicStatusManager.Instance.AfterLatestInfoDisplay = true;	
		}
	}
	#endregion
	
	
	#region  バナー
	/// <summary>
	/// バナー表示
	/// </summary>
	private void CheckAdvertisementDisplay() {
		int cngflg = 0;
		if(int.TryParse(GoeDataTableManager.Instance.GetText(800002057) , out cngflg)){
			if(cngflg != 1) return;
		}
		else return;
		
		if(GoeDynamicStatusManager.Instance.AdvertisementDisplayList == null || GoeDynamicStatusManager.Instance.AdvertisementDisplayList.Count <= 0) return;
		
		bool isMD5 = BriterenPatchManager.Instance.IsChangeMD5();
		
		/// 日付確認
		int myday = -1;
		System.DateTime nowTime = GoeGenericFunction.Instance.GetNowClientTime();
		myday = nowTime.Day;
		

		int oldday = PlayerPrefs.GetInt("oaddtd" , 0);
		// On a new day, or when MD5 changed, the visited list and its saved key are cleared and
		// the last draw time is zeroed. This makes the hourly gate below pass on this call.
		if(myday != oldday || isMD5){
			GoeDynamicStatusManager.Instance.VisitedAdvertisementIDList.Clear();
			PlayerPrefs.DeleteKey("vail");
			GoeDynamicStatusManager.Instance.LastDrawAdvertisementDisplayTime = 0;
		}
		
		long currentTime = (System.DateTime.UtcNow.Ticks - new System.DateTime(1970 , 1 , 1 , 0 , 0 , 0).Ticks) / 10000000;
		
		/// 設定(1時間おき)以下だったら素通り
		if (GoeDynamicStatusManager.Instance.LastDrawAdvertisementDisplayTime + 3600 > currentTime) { 
			return;
		}
		
		/// 順番に回って、表示IDがなくて見てないIDがあったら、
		GoeTableData madTableData = GoeDataTableManager.Instance.GetTableData("mst_advertisement_datas");

		// Walks the display list in order and picks the first ID not yet visited. Type 3 entries
		// are skipped unless present items are enabled and the package can still be bought. At
		// most one advertisement is chosen per call.
		for(int i = 0; i < GoeDynamicStatusManager.Instance.AdvertisementDisplayList.Count; i++) {
			
			int aid = GoeDynamicStatusManager.Instance.AdvertisementDisplayList[i];
			
			//BotderでIDが取得できていたら
			if(GoeDynamicStatusManager.Instance.VisitedAdvertisementIDList.IndexOf(aid) == -1) {
				
				int type = madTableData.GetIntFromId(aid, "type");
				if(type == 3) {
					if(!GoeDynamicStatusManager.Instance.SlotData.GetPresentItemEnableFlag()) continue;
					
					/// セットで購入できない場合は除く
					if(!CheckPurchaseCount(madTableData,aid)) continue;
				}
				
				GoeDynamicStatusManager.Instance.DrawAdvertisementDisplayID = aid;
				
				/// ポップアップが出た後に表示させる。
				if(!sManager.sTutorialManager.IsTutorial) {
					sManager.SetTask(NorvaLix.STAGE_PHASE.AD_DISPLAY);
				}
				else {
					GoeDynamicStatusManager.Instance.AfterAdDisplay = true;	
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns false whenever any needed data is missing: the table, the campaign c_data list, the
	/// package table, a matching pid, or a matching package row.
	/// </summary>
	private bool CheckPurchaseCount(GoeTableData tdata , int aid){
		if(tdata == null) return false;
		if(!GoeDynamicStatusManager.Instance.TicketCampainData.ContainsKey("c_data")) return false;
		ArrayList dataList = (ArrayList)GoeDynamicStatusManager.Instance.TicketCampainData["c_data"];
		if(dataList == null || dataList.Count <= 0) return false;
		
		GoeTableData purchaseData = GoeDataTableManager.Instance.GetTableData("mst_package_item_datas");
		if(purchaseData == null) return false;
		
		string product_id = tdata.GetStringFromId(aid , "product_id");
		int pc = -1;
		// Finds the campaign entry whose pid equals the advertisement's product_id and reads its
		// purchase count. When several entries match, the first one wins.
		for(int i=0 ; i<dataList.Count ; i++) {
			Hashtable data_hash = (Hashtable)dataList[i];
			if(data_hash == null) continue;
			string pidstr = (string)data_hash["pid"];

			/// pidが不一致ならコンティニュー
			if(pidstr != product_id) continue;
			/// 購入数
			pc = (int) data_hash["pc"];
			break;
		}
		if(pc == -1) return false;
		
		int index = -1;
		if(purchaseData.ContainsKey("product_id")) {
			// Searches the package table rows by index for the same product_id. The row found
			// supplies the max_buy_count.
			for(int i = 0; i < purchaseData.GetDataCount(); i++) {
				string pidman = purchaseData.GetStringFromIndex(i , "product_id");
				if(product_id.Equals(pidman)) {
					index = i;
					break;
				}
			}
		}
		if(index == -1) return false;

		
		/// 購入可能数
		int mbc = purchaseData.GetIntFromIndex(index , "max_buy_count");
		
		// With 2 purchases and a maximum of 3 this returns true. With 3 purchases it returns
		// false, so the advertisement is skipped.
		if(pc < mbc) return true;
		
		return false;
	}
	#endregion
}
