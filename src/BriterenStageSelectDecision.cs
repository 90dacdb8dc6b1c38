using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ACタスク処理管理スクリプト
/// </summary>
public class BriterenStageSelectDecision : MonoBehaviour {

	/// <summary>ステージセレクトマネージャースクリプト</summary>
	public BriterenStageSelectManager	sManager = null;

	/// <summary>
	/// Stageselect演出処理(アイテム錬成クリア処理：ガチャ処理：称号クリア処理)
	/// </summary>
	public void CheckStageSelectEffect() {
		/// アイテム錬成クリア処理
		if(!sManager.sTutorialManager.IsTutorial || (sManager.sTutorialManager.IsTutorial && sManager.sTutorialManager.TutorialsType != NorvaLix.TutorialsType2.ItemMixed)) {
			CheckDrawItemMasterNotice(false);
		}

		/// ログインボーナス演出
		if(BriterenDynamicStatusManager.Instance.DrawLoginBonus == 1 && !sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.LOGIN_BONUS);
		}
		else if(BriterenDynamicStatusManager.Instance.DrawLoginBonus == 1 && sManager.sTutorialManager.IsTutorial) {
			BriterenDynamicStatusManager.Instance.AfterLoginBonus = true;
		}

		/// フレンド申請演出処理
		if(BriterenDynamicStatusManager.Instance.FriendRequstCount != 0 && !sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.REQUEST_COUNT);
		}

		/// お知らせ通知
		if(BriterenDynamicStatusManager.Instance.NewNewsCount != 0) {
			sManager.NewInfoNum = BriterenDynamicStatusManager.Instance.NewNewsCount;
			if(!sManager.sTutorialManager.IsTutorial) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.NEW_INFO_NUM);
			}
			else if(sManager.sTutorialManager.IsTutorial) {
				BriterenDynamicStatusManager.Instance.AfterInfoNum = true;
			}
		}

		/// 称号クリア処理
		if(BriterenDynamicStatusManager.Instance.ClearAchievementList.Count != 0) {
			int count = BriterenDynamicStatusManager.Instance.ClearAchievementList.Count;
			for (int i = 0; i < count; i++) {
				BriterenAcievementSalariesClass clearAchievement = (BriterenAcievementSalariesClass) BriterenDynamicStatusManager.Instance.ClearAchievementList[i];

				if (BriterenDynamicStatusManager.Instance.ClearAchievementIDList.IndexOf (clearAchievement.AcievementID) == -1) {
					sManager.SetTask (NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR);
					BriterenDynamicStatusManager.Instance.ClearAchievementIDList.Add (clearAchievement.AcievementID);
				}
			}
		}

		CheckAddFriend ();
		CheckDrawLimitStageUsed ();
		CheckOpenTechnicalBattle ();
		CheckOpenUltimateBattle ();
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
		CheckItemMixedAppeal(BriterenOptionSettings.Instance.GetOptionNoticeUnionItem());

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


		BriterenDynamicStatusManager.Instance.SelectBattleResult = BriterenDynamicStatusManager.BattleResult.None;
		BriterenDynamicStatusManager.Instance.GotoBattle = false;

		//ローカル通知関連の設定
		if(BriterenDynamicStatusManager.Instance.DrawLoginBonus == 1) {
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
			return;
		}

		/// 戦闘結果がvictoryではない場合は処理しない
		if(!_force) {
			if(!BriterenDynamicStatusManager.Instance.GotoBattle
				|| BriterenDynamicStatusManager.Instance.SelectBattleResult != BriterenDynamicStatusManager.BattleResult.Win)
			{
				return;
			}
		}

		/// アイテム錬成は終了しているか
		if(BriterenUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1) {
			bool isShowedItemMaster;
			bool isShowedItemForceBuff;
			bool isShowedItemCounter;
			bool isShowedBattleStageAddTime = false;
			BriterenGenericFunction.Instance.CheckCurrnetEquipItemMaster(out isShowedItemMaster, out isShowedItemForceBuff, out isShowedItemCounter, out isShowedBattleStageAddTime);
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
		if(BriterenDynamicStatusManager.Instance.TotalFriendRequstCount != 0) {
			BriterenUserStatusManager.Instance.SetTotalFriendRequstCount(BriterenDynamicStatusManager.Instance.TotalFriendRequstCount);

			BriterenQuestAchievementManagerParamater.QuestAchievementCondition condition = BriterenQuestAchievementManagerParamater.QuestAchievementCondition.HelpCallTimes;
			bool isUpdate = BriterenQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(condition, BriterenUserStatusManager.Instance.GetTotalFriendRequstCount(),
			                                                                                             BriterenQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
		}

		//ステージクリア称号でクリアしていないものを、カウントが進んでいるので再度判定処理を通す
		BriterenQuestAchievementManagerParamater.Instance.CheckStageClearAchivement();
		//集計している称号クリアを確認する
		BriterenQuestAchievementManagerParamater.Instance.CheckAchivementGroupClear();

		//新規クリアされたクエスト称号のIDリストをセット
		int[] questIdArray = BriterenQuestAchievementManagerParamater.Instance.LoadNewQuestIDList();
		if(questIdArray != null) {
			for (int i = 0; i < questIdArray.Length; i++) {
				BriterenDynamicStatusManager.Instance.SetClearAchievementID(questIdArray[i]);
			}
			//クリアされた称号情報が取得中にクエスト称号がクリアされた場合、クエストで取得されたものだけソートする
			BriterenAcievementSalariesSortAscendingOrderClass sortStatus = new BriterenAcievementSalariesSortAscendingOrderClass();
			BriterenDynamicStatusManager.Instance.ClearAchievementList.Sort(sortStatus);
		}
	}


	/// <summary>
	/// リスタート時のクエスト達成称号クリア処理
	/// </summary>
	public void CheckNewQuestClearRestart()
	{
		// ユーザーのクリスタル所持数を取得し、クリア称号を確認する
		BriterenQuestAchievementManagerParamater.Instance.CheckGetCharaAchievement();
		//集計している称号クリアを確認する
		BriterenQuestAchievementManagerParamater.Instance.CheckAchivementGroupClear();
		//新規クリアされたクエスト称号のIDリストをセット
		int[] questIdArray = BriterenQuestAchievementManagerParamater.Instance.LoadNewQuestIDList();
		if(questIdArray != null) {
			for (int i = 0; i < questIdArray.Length; i++) {
				BriterenDynamicStatusManager.Instance.SetClearAchievementID(questIdArray[i]);
			}
			//クリアされた称号情報が取得中にクエスト称号がクリアされた場合、クエストで取得されたものだけソートする
			BriterenAcievementSalariesSortAscendingOrderClass sortStatus = new BriterenAcievementSalariesSortAscendingOrderClass();
			BriterenDynamicStatusManager.Instance.ClearAchievementList.Sort(sortStatus);
		}


		if(BriterenDynamicStatusManager.Instance.ClearAchievementList.Count != 0) {
			int count = BriterenDynamicStatusManager.Instance.ClearAchievementList.Count;
			for (int i = 0; i < count; i++) {
				BriterenAcievementSalariesClass clearAchievement = (BriterenAcievementSalariesClass) BriterenDynamicStatusManager.Instance.ClearAchievementList[i];
				
				if (BriterenDynamicStatusManager.Instance.ClearAchievementIDList.IndexOf (clearAchievement.AcievementID) == -1) {
					sManager.SetTask (NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR);
					BriterenDynamicStatusManager.Instance.ClearAchievementIDList.Add (clearAchievement.AcievementID);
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
		if(BriterenDynamicStatusManager.Instance.GotoBattle 
			&& BriterenDynamicStatusManager.Instance.SelectFriendFlag == 0 
			&& BriterenDynamicStatusManager.Instance.SelectBattleResult == BriterenDynamicStatusManager.BattleResult.Win
			&& BriterenDynamicStatusManager.Instance.BattleData.BattleResultHash != null) {
			int helper_stat = (int) BriterenDynamicStatusManager.Instance.BattleData.BattleResultHash["helper_stat"];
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
		if(BriterenDynamicStatusManager.Instance.SelectBattleResult == BriterenDynamicStatusManager.BattleResult.Win
			&& BriterenDynamicStatusManager.Instance.SelectStageID >= BriterenUserStatusManager.Instance.StartEventStageID) {
			BriterenTableData stageDatas = BriterenDataTableManager.Instance.GetTableData("stagedatas");
			int selectStageID = BriterenDynamicStatusManager.Instance.SelectStageID;
			if (stageDatas.ContainsId(selectStageID)) {
				int result_title = stageDatas.GetIntFromId(selectStageID, "event_stage_result_title");
				int selectStageLv = BriterenDynamicStatusManager.Instance.SelectStageLV;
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
		if(BriterenDynamicStatusManager.Instance.GetBattleFreeTicket) {
			BriterenDynamicStatusManager.Instance.GetBattleFreeTicket = false;
			if(BriterenDynamicStatusManager.Instance.SlotData.CheckSlotPopup(false , BriterenUserStatusManager.Instance.getTicket(false))) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.GET_FREE_TICKET);
			}
		}
	}
	#endregion

	#region レッドコインチケット結果表示
	private void CheckRedTicket() {
		/// 無料のチケットを獲得したかどうか
		if(BriterenDynamicStatusManager.Instance.GetBattleRedTicket) {
			BriterenDynamicStatusManager.Instance.GetBattleRedTicket = false;
			if(BriterenDynamicStatusManager.Instance.SlotData.CheckSlotPopup(true , BriterenUserStatusManager.Instance.getTicket(true))) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.GET_RED_TICKET);
			}
		}
	}
	#endregion

	#region 初回課金時のウインドウ表示
	private void CheckFirstBillingCampaignInfo() {
		/// 初回課金キャンペーン期間中かどうか
		if(BriterenDynamicStatusManager.Instance.TicketCampaignID != 0) {
			/// 初回購入情報が表示されていないかどうか
			if(BriterenUserStatusManager.Instance.GetFirstBillingCampaignInfo() == 0) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.FIRST_BILLING_INFO);
			}
		}
	}
	#endregion

	#region 制限ステージ表示
	private void CheckDrawLimitStageUsed() {
		/// 最後に使用した制限付きパーティを表示するか
		if(BriterenUserStatusManager.Instance.GetLimitStageUsedTime() != 0) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.DRAW_LIMIT_USED);
		}
	}
	#endregion

	#region プレミアムスロット時間制限通知表示
	private void CheckPremiumSlot(){
		sManager.PremiumSlotLimitTime.Clear();
		if(BriterenDynamicStatusManager.Instance.DrawSlotLimit) {
			BriterenDynamicStatusManager.Instance.DrawSlotLimit = false;
			BriterenSlotData SlotData = BriterenDynamicStatusManager.Instance.SlotData;
			foreach(BriterenSlotInfo SlotInfo in SlotData.SlotInfos) {
				int limitTime = SlotInfo.LimitTime;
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

		sManager.ItemMixedAppealID = 0;
		sManager.ItemMixedAppealNum = 0;
		int sortIndex = 999999999;
		
		/// チュートリアルが終了しているか
		if(BriterenUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.ItemMixed) != 1)
			return;
		
		/// 錬成アイテムがあるか確認
		BriterenTableData itemData;
		itemData = BriterenDataTableManager.Instance.GetTableData("itemdatas");
		
		Dictionary<int , BriterenInventoryInfo> inventory_scheme = BriterenUserStatusManager.Instance.InventoryInfoDict;
		
		foreach (BriterenInventoryInfo inventoryInfo in inventory_scheme.Values) 
		{
			
			if(inventoryInfo == null)
				continue;
			
			if(!itemData.ContainsId(inventoryInfo.itemId))
				continue;

			int category = itemData.GetIntFromId(inventoryInfo.itemId , "category");
			if(!BriterenGenericFunction.Instance.RecipeCategoryCheck(category))
				continue;

			if(inventoryInfo.itemNum <= 0)
				continue;
			
			/// 錬成条件を満たしているか
			if(!BriterenGenericFunction.Instance.CheckItemCanBeCreated(inventoryInfo.itemId))
				continue;

			/// 錬成可能なレシピの総数
			sManager.ItemMixedAppealNum++;

			/// 最もSortが小さい錬成アイテムを求める
			int sort = itemData.GetIntFromId(inventoryInfo.itemId , "sort");
			if(sortIndex <= sort)
				continue;

			sortIndex = sort;
			sManager.ItemMixedAppealID = inventoryInfo.itemId;
		}


		bool isPrm = false;
		int currentTime = (int)((System.DateTime.UtcNow.Ticks - new System.DateTime(1970 , 1 , 1 , 0 , 0 , 0).Ticks) / 10000000);
		/// 前回ポップアップ表示した日時
		int popupDisplayTime = BriterenUserStatusManager.Instance.GetItemsCreatedAppealPopupDisplayTime();
		/// 24時間経過したらポップアップ表示
		if(popupDisplayTime + sManager.OverItemsCreatedAppealPopupDisplayTime <= currentTime && isPopup) {
			isPrm = true;
			BriterenUserStatusManager.Instance.SetItemsCreatedAppealPopupDisplayTime(currentTime);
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
		if(sManager.TechnicalBattleOoenNoticeList.Count > 0) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.OPEN_RANK6);
		}
	}
	#endregion
	
		#region 闘技場解放ポップアップ表示
	private void CheckOpenUltimateBattle() {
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
			return;
		}
		
		// 解放ステージIDが0かつ解放タイプがNONEの場合は演出なし
		if(BriterenDynamicStatusManager.Instance.SelectBattleResult != BriterenDynamicStatusManager.BattleResult.Win) {
			BriterenDynamicStatusManager.Instance.OpenStageID = 0;
			BriterenDynamicStatusManager.Instance.OpenStageType = BriterenDynamicStatusManager.OPEN_STAGE_TYPE.NONE;
		}
		else if(BriterenDynamicStatusManager.Instance.OpenStageType != BriterenDynamicStatusManager.OPEN_STAGE_TYPE.NONE) {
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
		if(sManager.CheckTask(NorvaLix.STAGE_PHASE.OPEN_STAGE)) {
			return;
		}
		
		// 戦闘結果がvictoryではない場合
		if(BriterenDynamicStatusManager.Instance.SelectBattleResult != BriterenDynamicStatusManager.BattleResult.Win) {
			return;
		}

		if(BriterenDynamicStatusManager.Instance.SelectBattleType == BriterenDynamicStatusManager.BattleType.None) {
			return;
		}

		// 強襲ガチャの場合は例外処理
		if(BriterenDynamicStatusManager.Instance.SelectBattleType == BriterenDynamicStatusManager.BattleType.Guerrilla) return;
		
		//宝船ガチャ撃破の場合は例外処理
		if(BriterenDynamicStatusManager.Instance.SelectBattleType == BriterenDynamicStatusManager.BattleType.TreasureShip) return;
		
		//ドリーム宝船ガチャ撃破の場合は例外処理
		if(BriterenDynamicStatusManager.Instance.SelectBattleType == BriterenDynamicStatusManager.BattleType.ExTreasureShip) return;
		
		//カジノの場合は例外処理
		if(BriterenDynamicStatusManager.Instance.SelectBattleType == BriterenDynamicStatusManager.BattleType.Casino) return;
		
		// 期間限定ステージリストをセットしていない場合
		if(sManager.AllEventStageIDList == null || sManager.AllEventStageIDList.Count <= 0) {
			return;
		}
		
		// クリアしたステージが期間限定ステージリストになかった場合
		if(sManager.AllEventStageIDList.IndexOf(BriterenDynamicStatusManager.Instance.SelectStageID) == -1) {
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
		sManager.ResultEffect = false;
		
		// 戦闘結果がTRANSITIONだった場合
		if(BriterenDynamicStatusManager.Instance.SelectBattleResult != BriterenDynamicStatusManager.BattleResult.None 
			&& BriterenDynamicStatusManager.Instance.GotoBattle) {
			sManager.ResultEffect = true;
			
			// 戦闘結果がvictoryだった場合
			if(BriterenDynamicStatusManager.Instance.SelectBattleResult == BriterenDynamicStatusManager.BattleResult.Win) {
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
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.SlotOpenAchievement;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// 装備変更
		case NorvaLix.TutorialsType2.EquipChange: {
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.gotoEquipTutorial;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// タイプ変更
		case NorvaLix.TutorialsType2.FinishTutorial: {
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.FinishTutorial;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// メンバー強化
		case NorvaLix.TutorialsType2.MemberUpgrade: {
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.MemberUpGrade;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// スキル強化
		case NorvaLix.TutorialsType2.SkillUpgrade: {
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.SkillUpGrade;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// アイテム強化
		case NorvaLix.TutorialsType2.ItemUpgrade: {
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.ItemUpGrade;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// アイテム錬成
		case NorvaLix.TutorialsType2.ItemMixed: {
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.ItemMixed;
				sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
		}
		break;
		/// アイテム装備
		case NorvaLix.TutorialsType2.MemberEquip: {
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.MemberEquip;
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
				sManager.GenericMessagePopUp.AchievementID = BriterenStageSelectTutorialManager.SearchSupporter;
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
		for(int i = 0; i < BriterenDynamicStatusManager.Instance.ClearAchievementList.Count; i ++)
		{
			BriterenAcievementSalariesClass achData = (BriterenAcievementSalariesClass)BriterenDynamicStatusManager.Instance.ClearAchievementList[i];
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
		BriterenAcievementSalariesClass clearAchievement = new BriterenAcievementSalariesClass();
		clearAchievement.AcievementID = _id;
		clearAchievement.ItemID = _item;
		BriterenDynamicStatusManager.Instance.ClearAchievementList.Add(clearAchievement);
		sManager.SetTaskTop(NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR);
	}
	#endregion
	
	#region Enjoy Slot作品 ポップアップ表示処理
	/// <summary>
	/// ポップアップ表示処理
	/// </summary>
	private void CheckEnjoySlotPopUp() {

		string text = BriterenDataTableManager.Instance.GetText(800002030);

		if(text != "1")
		{
			return;
		}

		/// 最新の称号IDを取得
		int achievment_id = BriterenGenericFunction.Instance.GetEnjoySlotAchienvementID();

		/// 最新の称号を取得しているかどうか
		if(BriterenUserStatusManager.Instance.GetClearAchievementList(achievment_id)) return;

		if(BriterenDynamicStatusManager.Instance.GotoBattle) {
			if(!sManager.sTutorialManager.IsTutorial) {
				sManager.SetTask(NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP);
			}
			else {
				BriterenDynamicStatusManager.Instance.AfterEnjoySlot = true;	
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
		if(PlayerPrefs.GetInt("wmebih" + BriterenUserStatusManager.Instance.SelectSlot.ToString() ,0) == 1) return;


		/// イベント緊急クエスト対象のステージリストに要素が入っていない場合スルー
		if(BriterenDynamicStatusManager.Instance.WorldMapEventBuffStageIDList.Count <= 0) return;
		
		
		/// ポップアップが出た後に表示させる。
		if(!sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.EVENT_ICON_HELP);
		}
		else {
			BriterenDynamicStatusManager.Instance.AfterWorldMapEventBuffIconHelp = true;	
		}
	}
	#endregion

	#region  強襲ガチャが解禁したこと、フレンド画面に申請が来ていることの掲示。表示→消えるまで行ったら二度と表示しない
	/// <summary>
	/// 強襲ガチャが解禁したこと、フレンド画面に申請が来ていることの掲示。表示→消えるまで行ったら二度と表示しない
	/// </summary>
	public void CheckSpecialRaidHelp() {
		/// 表示済みの場合はスルー
		if(PlayerPrefs.GetInt("srh" + BriterenUserStatusManager.Instance.SelectSlot.ToString() ,0) == 1) return;
		
		
		/// ステージ情報が無ければスルー
		if(!sManager.CreateSpecialRaid) return;
		
		
		/// 表示
		if(!sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.SPECIAL_RAID_HELP);
		}
		else {
			BriterenDynamicStatusManager.Instance.AfterSpecialRaidHelp = true;
		}
	}
	#endregion

	#region  「獣神化収穫祭」でクリアを行っているかチェック
	private void CheckGrantEXPHelp() {
		if(BriterenUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.GrantExpHelp) == 1) return;

		if(!sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.GRANT_EXP_HELP);
		}
		else {
			BriterenDynamicStatusManager.Instance.AfterGrantEXPHelp = true;	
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
		if(BriterenDynamicStatusManager.Instance.SearchToken == -1) {
			return;
		}
		
		int searchEndTimeYear = 0;
		int searchEndTimeMonth = 0;
		int searchEndTimeDay = 0;
		int searchEndTimeHour = 0;
		int searchEndTimeMinute = 0;
		int searchEndTimeSecond = 0;
		BriterenGenericFunction.Instance.GetFreeWordNotificationYMD(BriterenDynamicStatusManager.Instance.SSD.SearchEndTime, out searchEndTimeYear, out searchEndTimeMonth, out searchEndTimeDay, out searchEndTimeHour, out searchEndTimeMinute, out searchEndTimeSecond);
		int remainingTime = BriterenGenericFunction.Instance.GetReainingTime(searchEndTimeYear, searchEndTimeMonth, searchEndTimeDay,searchEndTimeHour, searchEndTimeMinute, searchEndTimeSecond);

		/// 捜索終了時刻を超えていなければ、終了処理を行わない
		if(remainingTime > 0) {
			return;
		}
		
		int oldToken = BriterenCryptPlayerPrefs.Instance.GetIntCrypt("enolseto" + BriterenUserStatusManager.Instance.SelectSlot.ToString());
		/// 以前の捜索者を表示済みの場合はスルー
		if(BriterenDynamicStatusManager.Instance.SearchToken == oldToken) {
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
		if(int.TryParse(BriterenDataTableManager.Instance.GetText(800002056) , out cngflg)){
			if(cngflg != 1) return;
		}
		else return;
		
		bool isMD5 = BriterenPatchManager.Instance.IsChangeMD5();
		
		/// 日付確認
		int myday = -1;
		System.DateTime nowTime = BriterenGenericFunction.Instance.GetNowClientTime();
		myday = nowTime.Day;
		
		/// 日付確認
		int oldday = PlayerPrefs.GetInt("olidtd" , 0);
		if(myday == oldday && !isMD5) return;
		
		
		/// ポップアップが出た後に表示させる。
		if(!sManager.sTutorialManager.IsTutorial) {
			sManager.SetTask(NorvaLix.STAGE_PHASE.LATEST_INFO_DISPLAY);
		}
		else {
			BriterenDynamicStatusManager.Instance.AfterLatestInfoDisplay = true;	
		}
	}
	#endregion
	
	
	#region  バナー
	/// <summary>
	/// バナー表示
	/// </summary>
	private void CheckAdvertisementDisplay() {
		int cngflg = 0;
		if(int.TryParse(BriterenDataTableManager.Instance.GetText(800002057) , out cngflg)){
			if(cngflg != 1) return;
		}
		else return;
		
		if(BriterenDynamicStatusManager.Instance.AdvertisementDisplayList == null || BriterenDynamicStatusManager.Instance.AdvertisementDisplayList.Count <= 0) return;
		
		bool isMD5 = BriterenPatchManager.Instance.IsChangeMD5();
		
		/// 日付確認
		int myday = -1;
		System.DateTime nowTime = BriterenGenericFunction.Instance.GetNowClientTime();
		myday = nowTime.Day;
		

		int oldday = PlayerPrefs.GetInt("oaddtd" , 0);
		if(myday != oldday || isMD5){
			BriterenDynamicStatusManager.Instance.VisitedAdvertisementIDList.Clear();
			PlayerPrefs.DeleteKey("vail");
			BriterenDynamicStatusManager.Instance.LastDrawAdvertisementDisplayTime = 0;
		}
		
		long currentTime = (System.DateTime.UtcNow.Ticks - new System.DateTime(1970 , 1 , 1 , 0 , 0 , 0).Ticks) / 10000000;
		
		/// 設定(1時間おき)以下だったら素通り
		if (BriterenDynamicStatusManager.Instance.LastDrawAdvertisementDisplayTime + 3600 > currentTime) { 
			return;
		}
		
		/// 順番に回って、表示IDがなくて見てないIDがあったら、
		BriterenTableData madTableData = BriterenDataTableManager.Instance.GetTableData("mst_advertisement_datas");

		for(int i = 0; i < BriterenDynamicStatusManager.Instance.AdvertisementDisplayList.Count; i++) {
			
			int aid = BriterenDynamicStatusManager.Instance.AdvertisementDisplayList[i];
			
			//BotderでIDが取得できていたら
			if(BriterenDynamicStatusManager.Instance.VisitedAdvertisementIDList.IndexOf(aid) == -1) {
				
				int type = madTableData.GetIntFromId(aid, "type");
				if(type == 3) {
					if(!BriterenDynamicStatusManager.Instance.SlotData.GetPresentItemEnableFlag()) continue;
					
					/// セットで購入できない場合は除く
					if(!CheckPurchaseCount(madTableData,aid)) continue;
				}
				
				BriterenDynamicStatusManager.Instance.DrawAdvertisementDisplayID = aid;
				
				/// ポップアップが出た後に表示させる。
				if(!sManager.sTutorialManager.IsTutorial) {
					sManager.SetTask(NorvaLix.STAGE_PHASE.AD_DISPLAY);
				}
				else {
					BriterenDynamicStatusManager.Instance.AfterAdDisplay = true;	
				}
				break;
			}
		}
	}

	private bool CheckPurchaseCount(BriterenTableData tdata , int aid){
		if(tdata == null) return false;
		if(!BriterenDynamicStatusManager.Instance.TicketCampainData.ContainsKey("c_data")) return false;
		ArrayList dataList = (ArrayList)BriterenDynamicStatusManager.Instance.TicketCampainData["c_data"];
		if(dataList == null || dataList.Count <= 0) return false;
		
		BriterenTableData purchaseData = BriterenDataTableManager.Instance.GetTableData("mst_package_item_datas");
		if(purchaseData == null) return false;
		
		string product_id = tdata.GetStringFromId(aid , "product_id");
		int pc = -1;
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
		
		if(pc < mbc) return true;
		
		return false;
	}
	#endregion
}
