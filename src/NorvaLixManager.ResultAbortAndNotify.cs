/*
 * Applies a finished battle's server result to the user's saved status, checks quest achievements
 * after a battle, sends battle aborts, and passes in-battle events (damage, blocks, buffs,
 * recovery, drops, stage coins, skill taps) to the battle data and GUI managers. FinBattleResult
 * and FinBattleAbort are network callbacks that report their outcome through
 * GoeDynamicStatusManager.Instance.BattleData.state. The abort coroutines set that state to
 * Result, send the request, and wait frame by frame until FinBattleAbort moves it to Success. The
 * Notify methods use nowWaveIndex to find the current wave's records in BattleData, and each GUI
 * manager is touched only when it exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class NorvaLixManager : MonoBehaviour {

    /// <summary>
    /// On failure, sets state to ErrorServer and ReGetStartGameData, and saves nothing. On success,
    /// copies each field in BattleResultHash into GoeUserStatusManager, checks guerrilla boss
    /// notifications, and sets state to Success only as the last step, after every save has been
    /// made.
    /// </summary>
    void FinBattleResult(GalreBex.ErrorCode eCode) {
        if (eCode != GalreBex.ErrorCode.s_OK) {
            GoeDynamicStatusManager.Instance.BattleData.state = NorvaLixData2.DataState.ErrorServer;
            GoeDynamicStatusManager.Instance.ReGetStartGameData = true;
            return;
        }
        NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;

        // ゴールド
        long coin = 0;
        // "coin" is read without a ContainsKey check, so the result must contain it. It may be
        // boxed as Int64 or Int32, and unboxing needs the exact type, so the type is checked
        // before the cast.
        if (battleData.BattleResultHash["coin"].GetType() == typeof(System.Int64)) {
            coin = (long)battleData.BattleResultHash["coin"];
        } else { // BattleResultHash["coin"].GetType() == typeof(System.Int32)
            coin = (int)battleData.BattleResultHash["coin"];
        }
        GoeUserStatusManager.Instance.SaveGold(coin);

        // 友情ポイント
        if (battleData.BattleResultHash.ContainsKey("friend_point")) {
            // This key and the ticket keys below are optional. Their values are unboxed as int, so
            // they must arrive as boxed Int32.
            int friendpoint = (int)battleData.BattleResultHash["friend_point"];
            GoeUserStatusManager.Instance.SaveFriendPoint(friendpoint);
        }

        // チケット
        if (battleData.BattleResultHash.ContainsKey("charged_ticket")) {
            int ticket = (int)battleData.BattleResultHash["charged_ticket"];
            // The true flag is the same one that getTicket(true) reads back further down as the
            // red ticket count.
            GoeUserStatusManager.Instance.saveTicket(true, ticket);
        }
        // コンティニューチケット
        if (battleData.BattleResultHash.ContainsKey("cticket")) {
            int ticket = (int)battleData.BattleResultHash["cticket"];
            GoeUserStatusManager.Instance.saveContinueTicket(ticket);
        }
        // ゴールドチケット
        if (battleData.BattleResultHash.ContainsKey("gticket")) {
            int ticket = (int)battleData.BattleResultHash["gticket"];
            GoeUserStatusManager.Instance.saveGoldTicket(ticket);
        }
				// ナビゲーションチケット
        if (battleData.BattleResultHash.ContainsKey("nticket")) {
            int ticket = (int)battleData.BattleResultHash["nticket"];
            GoeUserStatusManager.Instance.saveNavigatingTicket(ticket);
        }

        // カジノメダル
        if (battleData.BattleResultHash.ContainsKey("ml")) {
            long ml = 0;
            // Same Int64/Int32 handling as "coin".
            if (battleData.BattleResultHash["ml"].GetType() == typeof(System.Int64)) {
                ml = (long)battleData.BattleResultHash["ml"];
            } else { // BattleResultHash["ml"].GetType() == typeof(System.Int32)
                ml = (int)battleData.BattleResultHash["ml"];
            }
            GoeUserStatusManager.Instance.SetCasinoMedal(ml);
        }

        // キャラクターデータ
        if (battleData.BattleResultHash.ContainsKey("chara_data")) {
            // Each entry in chara_data is a Hashtable. Its chara, weapon, acce, princess, hacce
            // and item sections are each optional and are applied independently. Null entries are
            // skipped.
            System.Collections.ArrayList arrayList = (System.Collections.ArrayList)battleData.BattleResultHash["chara_data"];
            if (null != arrayList && arrayList.Count > 0) {
                for (int i = 0; i < arrayList.Count; ++i) {
                    System.Collections.Hashtable objData = (System.Collections.Hashtable)arrayList[i] ;
                    if (null != objData) {
                        if (objData.ContainsKey("chara")) {
                            System.Collections.Hashtable charaData = (System.Collections.Hashtable)objData["chara"];
                            // Once a "chara" section is present, all four keys are required: a
                            // missing key gives null, and unboxing null to int throws.
                            int level = (int)charaData["chara_level"];
                            int charaExp = (int)charaData["chara_exp"];
                            int charaAtk = (int)charaData["chara_atk"];
                            int charaHp = (int)charaData["chara_hp"];
                            GoeUserStatusManager.Instance.SaveLevel(level);
                            GoeUserStatusManager.Instance.SaveExp(charaExp);
                            GoeUserStatusManager.Instance.SaveAtk(charaAtk);
                            GoeUserStatusManager.Instance.SaveHp(charaHp);
                        }
                        if (objData.ContainsKey("weapon")) {
                            System.Collections.Hashtable weaponData = (System.Collections.Hashtable)objData["weapon"];
                            int weaponItemId = (int)weaponData["weapon_item_id"];
                            int expBall = (int)weaponData["expball_count"];
                            int masterFlg = (int)weaponData["master_flg"];
                            int lockFlg = -1;
                            // Equipment sections pass -1 for the level and count arguments they do
                            // not carry, and lockFlg is always -1 here.
                            GoeUserStatusManager.Instance.SaveItemData(weaponItemId,-1,-1, expBall,masterFlg,lockFlg);
                        }
                        if (objData.ContainsKey("acce")) {
                            System.Collections.Hashtable acceData = (System.Collections.Hashtable)objData["acce"];
                            int acceItemId = (int)acceData["acce_item_id"];
                            int expBall = (int)acceData["expball_count"];
                            int masterFlg = (int)acceData["master_flg"];
                            int lockFlg = -1;
                            GoeUserStatusManager.Instance.SaveItemData(acceItemId, -1, -1, expBall, masterFlg, lockFlg);
                        }
                        if (objData.ContainsKey("princess")) {
                            System.Collections.Hashtable princessData = (System.Collections.Hashtable)objData["princess"];
                            int princessItemId = (int)princessData["hime_item_id"];
                            int expBall = (int)princessData["expball_count"];
                            int masterFlg = (int)princessData["master_flg"];
                            int lockFlg = -1;
                            GoeUserStatusManager.Instance.SaveItemData(princessItemId,-1,-1, expBall,masterFlg,lockFlg);
                        }
                        if (objData.ContainsKey("hacce")) {
                            System.Collections.Hashtable hacceData = (System.Collections.Hashtable)objData["hacce"];
                            int hacceItemId = (int)hacceData["hacce_item_id"];
                            int expBall = (int)hacceData["expball_count"];
                            int masterFlg = (int)hacceData["master_flg"];
                            int lockFlg = -1;
                            GoeUserStatusManager.Instance.SaveItemData(hacceItemId, -1, -1, expBall, masterFlg, lockFlg);
                        }
                        if (objData.ContainsKey("item")) {
                            System.Collections.ArrayList itemArray = (System.Collections.ArrayList)objData["item"];
                            if (null != itemArray) {
                                foreach (System.Collections.Hashtable itemData in itemArray) {
		                                int itemId = (int)itemData["item_id"];
		                                int itemNum = (int)itemData["item_num"];
		                                // item_level is optional and stays -1 when absent. Item
		                                // entries pass -1 for expBall, masterFlg and lockFlg
		                                // instead.
		                                int nItemLevel = -1;
		                                if (itemData.ContainsKey("item_level")) {
		                                    nItemLevel = (int)itemData["item_level"];
		                                }
		                                GoeUserStatusManager.Instance.SaveItemData(itemId, nItemLevel, itemNum, -1, -1, -1);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Compares the counts after saving with friendTicketCount and redTicketCount. A rise in
        // either one sets the matching GetBattle*Ticket flag. An equal or lower count leaves the
        // flag unchanged.
        int freeTicketCountAfter= GoeUserStatusManager.Instance.getTicket(false);
        int redTicketCountAfter = GoeUserStatusManager.Instance.getTicket(true);
        if(freeTicketCountAfter>friendTicketCount) {
            GoeDynamicStatusManager.Instance.GetBattleFreeTicket = true;
        }
        if(redTicketCountAfter > redTicketCount) {
            GoeDynamicStatusManager.Instance.GetBattleRedTicket = true;
        }

        //ステージクリア情報を獲得するのに必要
        if (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.NormalBattle)
        {
            // Normal battles recheck stage opening locally. Every other battle type reads
            // "stage_data" from the result without a ContainsKey check, so the result must contain
            // it.
            GoeGenericFunction.Instance.CheckStageOpen();
        }
        else
        {
            System.Collections.ArrayList eventStageArray = (System.Collections.ArrayList)GoeDynamicStatusManager.Instance.BattleData.BattleResultHash["stage_data"];
            GoeGenericFunction.Instance.SetEventStageStatusStrforBattleResult(eventStageArray); 
        }

        // Runs only when the selected stage is listed for guerrilla boss notifications. The scan
        // sets clear to true as soon as a counted enemy (nonzero ID, TotalHpForRecovery not -1)
        // still has HP. For example, values [0, -1, 0] leave clear false, while [0, 120] set it
        // true.
        if (GoeDynamicStatusManager.Instance.GuerrillaBossNotificationStageID.IndexOf(GoeDynamicStatusManager.Instance.SelectStageID) != -1)
        {
            bool clear = false;

            NorvaLixWaveData[] data = GoeDynamicStatusManager.Instance.BattleData.waveDatas;

            for (int i = 0; i < data.Length; i++)
            {
                if (clear)
                    break;

                if (data[i].enemyPops == null || data[i].enemyPops.Length <= 0)
                    continue;

                for (int j = 0; j < data[i].enemyPops.Length; j++)
                {
                    if (data[i].enemyPops[j].enemyID == 0 || data[i].enemyPops[j].TotalHpForRecovery == -1)
                        continue;

                    if (data[i].enemyPops[j].TotalHpForRecovery != 0)
                    {
                        clear = true;
                        break;
                    }
                }
            }

            if (!clear)
            {
                // Reached only when no counted enemy has HP left. Each stored notification ID for
                // category 5 is cancelled, then the stored list is emptied so the IDs are not
                // cancelled twice.
                ArrayList notificationList = GoeUserStatusManager.Instance.GetEventStageNotificationID(5);
                if (notificationList != null && notificationList.Count > 0)
                {
                    for (int i = 0; i < notificationList.Count; i++)
                        GoeNotificationManager.CancelLocalNotification((string)notificationList[i]);

                    GoeUserStatusManager.Instance.ClearEventStageNotificationID(5);
                }
            }
        }

        GoeDynamicStatusManager.Instance.BattleData.state = NorvaLixData2.DataState.Success;
    }

    /// <summary>
    /// Walks every enemy pop of every wave for boss-encounter and defeat conditions, reads counters
    /// from BattleResultHash, counts three-star missions across all areas, and checks user-level
    /// and item-master totals. Every check goes through CheckQuestNewClearedByCondition, and the
    /// method ends by requesting a quest list update.
    /// </summary>
    public void StartQuestAchievement()
    {
        NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;

        //モンスター討伐系イベント
        foreach (NorvaLixWaveData waveData in battleData.waveDatas)
        {
            if (waveData.enemyPops == null)
                continue;

            foreach (EnemyPopInfo2 info in waveData.enemyPops)
            {
                int enemyId = info.enemyID;
                if (enemyId == 0)
                    continue;

                // Enemies missing from the "enemys" table are skipped, so the label lookups below
                // only read rows that exist.
                if (!GoeDataTableManager.Instance.ContainsId("enemys", enemyId))
                    continue;
                
                // The boss test uses the tens and hundreds digits of the ID. For example, 12345 /
                // 10 % 100 = 34, which is not a boss, while 12805 / 10 % 100 = 80, which is a
                // boss.
                bool isBoss = ((enemyId / 10 % 100) >= 80);
                
                if (isBoss)
                {
                    // The boss-encounter condition is checked whether or not the boss was
                    // defeated. The quest_battle ID selects a mst_achievements row, and that row's
                    // condition1_num_1 must match exactly.
                    int questBattleId = GoeDataTableManager.Instance.GetIntFromLabel("enemys", enemyId, "quest_battle");
                    if (questBattleId > 0)
                    {
                        int mission1num1 = GoeDataTableManager.Instance.GetIntFromLabel("mst_achievements", questBattleId, "condition1_num_1");
                        if (mission1num1 > 0)
                            GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.FirstBattleMonsterMVPBoss, mission1num1, GoeQuestAchievementManagerParamater.CompareType.Equal);
                    }
                }

                //討伐済みかどうか
                if (info.deadFlg)
                {
                    //モンスターをやっつけた回数
                    int questKnockdownId = GoeDataTableManager.Instance.GetIntFromLabel("enemys", enemyId, "quest_knockdown");
                    if (questKnockdownId > 0)
                    {
                        int mission1num1 = GoeDataTableManager.Instance.GetIntFromLabel("mst_achievements", questKnockdownId, "condition1_num_1");
                        if (mission1num1 > 0)
                        {
                            // Defeated bosses feed the MVP boss condition, and all other defeated
                            // enemies feed DefeatMonsterBoss. Both use the achievement value
                            // looked up through quest_knockdown.
                            if (isBoss)
                                GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.DefeatMonsterMVPBoss, mission1num1, GoeQuestAchievementManagerParamater.CompareType.Equal);
                            else
                                GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.DefeatMonsterBoss, mission1num1, GoeQuestAchievementManagerParamater.CompareType.Equal);
                        }
                    }
                }
            }
        }

        //レアモンスター討伐数
        if (battleData.BattleResultHash.ContainsKey("rare_monster_total"))
        {
            // A running total, so it is compared with MoreThanAndEqual rather than Equal.
            int rareMonsterTotal = (int)battleData.BattleResultHash["rare_monster_total"];
            GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.DefeatRareMonsterTimes, rareMonsterTotal, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        }

        //星３でクリアしたミッションの数
        int clearNumber = 0;

        //エリアで星３になった数をカウント
        GoeTableData areaDataTable = GoeDataTableManager.Instance.GetTableData("areadata");
        // For each area row, builds a grid of 7 stage rows by MAX_PHASE_DATA + 5 mission columns.
        // A cell is 1 when that stage's mission has all three stars.
        for (int i=0; i < areaDataTable.GetDataCount(); i++)
        {
            int areaId = areaDataTable.GetIntFromIndex(i, "id");
            int stageNum = areaDataTable.GetIntFromIndex(i, "stage_num");
            
            int[][] missionThreeStarsDataList = new int[][] {new int[MAX_PHASE_DATA + 5], new int[MAX_PHASE_DATA + 5], new int[MAX_PHASE_DATA + 5], new int[MAX_PHASE_DATA + 5], new int[MAX_PHASE_DATA + 5], new int[MAX_PHASE_DATA + 5], new int[MAX_PHASE_DATA + 5]};
            for (int j = 0; j < 7; ++j) {
                for (int k = 0; k < MAX_PHASE_DATA + 5; ++k) {
                	missionThreeStarsDataList[j][k] = 0;
                }
            }
            
            for (int j = 0; j < stageNum; j++)
            {
                // Stage IDs are built as areaId * 100 + stage number. For example, area 3, stage 2
                // gives 302. The loop stops at the first stage that is missing or not open, so
                // stages after it in the area are never counted.
                int checkStageId = (areaId * 100) + (j + 1);
                StageStatusClass.StageStatusStr checkStageData = GoeUserStatusManager.Instance.GetStageClearData(checkStageId);
                if (checkStageData == null || !checkStageData.Open)
                    break;
                
                for (int k = 0; k < MAX_PHASE_DATA + 5; k++)
                {
                    // Only the missions the stage actually has are read. Each mission is an
                    // ArrayList of up to three star values.
                    if (k >= checkStageData.Mission.Count)
                        break;
                    
                    ArrayList checkMissionArray = (ArrayList)checkStageData.Mission[k];
                    
                    int checkCount = 0;
                    for (int l = 0; l < 3; l++)
                    {
                        if (l >= checkMissionArray.Count)
                            break;
                        
                        // A mission counts only when three nonzero values are present. For
                        // example, [1, 1, 0] gives 2 and is not counted.
                        if ((int)checkMissionArray[l] != 0)
                            checkCount++;
                    }
                    
                    if (checkCount == 3)
                    {
                        // clearNumber is not reset per area, so it sums three-star missions across
                        // all areas for ClaerStageCount.
                        clearNumber++;

                        missionThreeStarsDataList [j] [k] = 1;
                    }
                }
            }

            // The same grid is checked three times with different column limits. Each result feeds
            // a separate area condition keyed by areaId.
            bool clearCondition1 = GoeGenericFunction.Instance.Check3StarClear (missionThreeStarsDataList, 5);
            bool clearCondition2 = GoeGenericFunction.Instance.Check3StarClear (missionThreeStarsDataList, MAX_PHASE_DATA);
            bool clearCondition3 = GoeGenericFunction.Instance.Check3StarClear (missionThreeStarsDataList, MAX_PHASE_DATA + 5);
            if (clearCondition1)
                GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ClaerAreaAllStageStart3, areaId, GoeQuestAchievementManagerParamater.CompareType.Equal);

            if (clearCondition2)
                GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition (GoeQuestAchievementManagerParamater.QuestAchievementCondition.ClaerAreaAllStageRank10Start3, areaId, GoeQuestAchievementManagerParamater.CompareType.Equal);

            if (clearCondition3)
                GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ClaerAreaAllStageRank15Start3, areaId, GoeQuestAchievementManagerParamater.CompareType.Equal);
        }

        GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ClaerStageCount, clearNumber, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);

        //キック攻撃の回数
        if (battleData.BattleResultHash.ContainsKey("keri_total"))
        {
            int keriTotal = (int)battleData.BattleResultHash["keri_total"];
            GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.BattlePuntTimes, keriTotal, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        }

        //ゴールド獲得数
        if (battleData.BattleResultHash.ContainsKey("coin_total"))
        {
            long coinTotal = 0;
                
            // Int32 values are used as they are. Int64 values are capped at int.MaxValue because
            // the condition takes an int. For example, 3,000,000,000 becomes 2,147,483,647.
            if (battleData.BattleResultHash ["coin_total"].GetType () == typeof(System.Int32)) {
                coinTotal = (int)battleData.BattleResultHash ["coin_total"];
            } else { // BattleResultHash["coin_total"].GetType() == typeof(System.Int64)
                coinTotal = (long)battleData.BattleResultHash ["coin_total"];

                if (coinTotal > int.MaxValue)
                    coinTotal = int.MaxValue;
            }
            int totalCoinNumber = (int)coinTotal;
            GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.GetCoinNumber, totalCoinNumber, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        }

        //ゴールドボックス獲得数
        if (battleData.BattleResultHash.ContainsKey("goldbox_total"))
        {
            int goldnboxTotal = (int)battleData.BattleResultHash["goldbox_total"];
            GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.GetGoldenBoxNumber, goldnboxTotal, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        }

        //ジェムボックス獲得数
        if (battleData.BattleResultHash.ContainsKey("gembox_total"))
        {
            int gemboxTotal = (int)battleData.BattleResultHash["gembox_total"];
            GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.GetGemBoxNumber, gemboxTotal, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        }

        // These two checks read the current user status rather than the battle result.
        int userLevel = GoeUserStatusManager.Instance.GetLevel();
        GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UserLevel, userLevel, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        int itemMasterCount = GoeUserStatusManager.Instance.GetAllItemMasterCount();
        GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ItemMaxTimes, itemMasterCount, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);

        GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(null);
    }

    /// <summary>
    /// Coroutine that sends an abort built from this battle's live fields. Setting state to Result
    /// first makes the wait loop block until FinBattleAbort sets Success. That happens on success
    /// or failure alike, and afterwards the resume data for the selected slot is deleted and the
    /// resume and abort flags are cleared.
    /// </summary>
    public IEnumerator SendBattleAbort()
    {
        NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;
        battleData.state = NorvaLixData2.DataState.Result;

        // Cleared before the request, so after the wait ReGetStartGameData is true only if this
        // abort failed.
        GoeDynamicStatusManager.Instance.ReGetStartGameData = false;
        
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(this.FinBattleAbort);
        GalreBexVariable.Instance.BattleAbort(
            battleData.token,
            battleData.otr_token,
            battleRetryCount,
            nowWaveIndex,
            usePremiumTicketNum,
            userContinueTicketNum,
            usePayWaveTicket,
            useNavigatingTicket,
            useTiaraTicketBetNum,
            (int)GoeDynamicStatusManager.Instance.SelectBattleType,
            battleData.PlayerPrincessSkillCount,
            battleData.FriendPrincessSkillCount,
            GoeUserStatusManager.Instance.GetPrincessItemId(),
            battleData.GetFriendPrincessItemId(),
            GoeUserStatusManager.Instance.GetLevel(),
            battleData.GetFriendLevel(),
            cb);

        // Nothing in this method ends the wait other than the callback changing the state.
        while (battleData.state == NorvaLixData2.DataState.Result)
            yield return new WaitForEndOfFrame();

        NorvaLixResume.Instance.Init();
        NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);

        GoeDynamicStatusManager.Instance.isBattleResume = false;
        GoeDynamicStatusManager.Instance.isBattleAbort = false;

        yield break;
    }

    /// <summary>
    /// Same flow as SendBattleAbort, but the battle-specific arguments come from a stored
    /// NorvaLixResume.BattleAbortData. Princess skill counts, princess item IDs and levels still
    /// come from the current BattleData and user status.
    /// </summary>
    public IEnumerator SendBattleAbort2(NorvaLixResume.BattleAbortData battleAbortData)
    {
        NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;
        battleData.state = NorvaLixData2.DataState.Result;
        
        GoeDynamicStatusManager.Instance.ReGetStartGameData = false;
        
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(this.FinBattleAbort);
        GalreBexVariable.Instance.BattleAbort(
            battleAbortData.Token,
            battleAbortData.OtrToken,
            battleAbortData.BattleRetryCount,
            battleAbortData.NowWaveIndex,
            battleAbortData.UsePremiumTicketNum,
            battleAbortData.UserContinueTicketNum,
            battleAbortData.UsePayWaveTicket,
            battleAbortData.UseNavigatingTicket,
            battleAbortData.UseTiaraTicketBetNum,
            battleAbortData.SelectBattleType,
            battleData.PlayerPrincessSkillCount,
            battleData.FriendPrincessSkillCount,
            GoeUserStatusManager.Instance.GetPrincessItemId(),
            battleData.GetFriendPrincessItemId(),
            GoeUserStatusManager.Instance.GetLevel(),
            battleData.GetFriendLevel(),
            cb);
        
        while (battleData.state == NorvaLixData2.DataState.Result)
            yield return new WaitForEndOfFrame();
        
        NorvaLixResume.Instance.Init();
        NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);
        
        GoeDynamicStatusManager.Instance.isBattleResume = false;
        GoeDynamicStatusManager.Instance.isBattleAbort = false;
        
        yield break;
    }

    /// <summary>
    /// Unlike FinBattleResult, this sets Success even on error, so the waiting abort coroutines
    /// always continue. A failure shows up only through ReGetStartGameData.
    /// </summary>
    void FinBattleAbort(GalreBex.ErrorCode eCode) {
        if (eCode != GalreBex.ErrorCode.s_OK) {
            GoeDynamicStatusManager.Instance.ReGetStartGameData = true;
        }

        GoeDynamicStatusManager.Instance.BattleData.state = NorvaLixData2.DataState.Success;
    }

    /// <summary>
    /// Zero damage is ignored entirely. For enemy targets, a death is recorded by pop ID and the
    /// damage is subtracted from the wave's total HP: the raw value is converted to long, and
    /// truedamage also drives the stage HP bar. Criticals are counted only in score-attack battles.
    /// </summary>
    public void NotifyDamage(NorvaLixController2 assailant, NorvaLixController2 bc, float damage, float attributeDamage, long truedamage, Vector3 hitpos, bool dead, GoeCriticalData criticalData, NorvaLixDamageGUI.AnimeType animeTypeDamageGUI) {
        if (damage == 0)
            return;

        if (bc.myUnitType == NorvaLix.UnitType.Enemy) {
            GoeEnemyBattleController2 ebc = bc as GoeEnemyBattleController2;
            if (dead)
                GoeDynamicStatusManager.Instance.BattleData.SetQuestDeadFlag(nowWaveIndex, ebc.GetPopID());
            GoeDynamicStatusManager.Instance.BattleData.SubTotalHp(nowWaveIndex, UtilFunc.ToLong(damage), truedamage);
            if (battleStageGUI)
                battleStageGUI.AddHp(-truedamage);
            if (criticalData != null && criticalData.IsCriticalAttack() && Instance.IsScoreAttackActivityBattle()) {
                GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddCriticalHitCount();
            }
        }

        NorvaLixDamageGUI.DamageType dt = NorvaLixDamageGUI.DamageType.PlayerDamage;
        // Negative damage is shown as Recovery whatever the target is. Enemy and gimmick targets
        // share EnemyDamage, and the remaining targets get player damage, using the Ultimate
        // variant in Ultimate-rank battles.
        if (damage < 0)
            dt = NorvaLixDamageGUI.DamageType.Recovery;
        else if (bc.myUnitType == NorvaLix.UnitType.Enemy)
            dt = NorvaLixDamageGUI.DamageType.EnemyDamage;
        else if (bc.myUnitType == NorvaLix.UnitType.Gimmick)
            dt = NorvaLixDamageGUI.DamageType.EnemyDamage;
        else { // PLAYER_DAMAGE
            if (GetBattleRankType() == NorvaLix.BattleRankType.Ultimate)
                dt = NorvaLixDamageGUI.DamageType.UltimatePlayerDamage;
            else
                dt = NorvaLixDamageGUI.DamageType.PlayerDamage;
        }

        if (battleDamageManagerGUI) {
            // Jitters the number by up to 2 units: the circle's x is added to hitpos.y and its y
            // to hitpos.z. Abs keeps recovery amounts positive in the display.
            Vector3 hitOffset = UnityEngine.Random.insideUnitCircle * 2;
            hitpos += new Vector3(0, hitOffset.x, hitOffset.y);
            battleDamageManagerGUI.AddDamage(assailant, dt, UtilFunc.ToLong(Mathf.Abs(damage)), UtilFunc.ToLong(attributeDamage), hitpos, criticalData, animeTypeDamageGUI);
        }
        if (battleHpManagerGUI)
            battleHpManagerGUI.ShowId(bc.GetID(), 3);
        if (dead && battleShotLineManagerGUI)
            battleShotLineManagerGUI.DelWeakPoint(bc.GetID());

        // キャラクター死亡のドロップ処理
        if (dead && bc.myUnitType == NorvaLix.UnitType.Player && IsAttributeBattle() && !m_ForcedAttributeBattleData.IsForcedAttributeResurrectionBattle()) {
            BriterenPlayerBattleController2 pbc = bc as BriterenPlayerBattleController2;

            SetTurnEndMinimumtime(deadDropIntervalTime);

            StartCoroutine(spawnDeadHeartItem(bc, 0.8f, pbc.GetDeadDropItemAssetName()));
        }

        // Runs for every nonzero hit, whether the target is a player or an enemy.
        ScoreAttackJudgeNoDamageStageClear(bc);
    }

    public void NotifyBlock(NorvaLixController2 bc, Vector3 hitpos) {
        if (battleDamageManagerGUI) {
            // Raises the block marker by a random 0 to 1 units on y.
            hitpos += new Vector3(0,Random.Range(0.0f, 1.0f),0);
            battleDamageManagerGUI.AddBlock(hitpos);
        }

        // Player blocks count as avoids only in score-attack battles.
        if (bc.myUnitType == NorvaLix.UnitType.Player && Instance.IsScoreAttackActivityBattle()) {
            GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddAvoidCount();
        }
    }

    public void NotifySkillBuff(NorvaLixController2 bc, NorvaLix.BuffType buffType, int buffRank, float buffPower, Vector3 hitpos, bool critical) {
        if (battleDamageManagerGUI) {
            // The critical count is nested inside the battleDamageManagerGUI check, so no critical
            // is recorded when that GUI is absent. Only player targets in score-attack battles are
            // counted.
            if (critical) {
                battleDamageManagerGUI.AddCritical(hitpos);

                if (Instance.IsScoreAttackActivityBattle()) {
                    if (bc.myUnitType == NorvaLix.UnitType.Player) {
                        GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddCriticalHitCount();
                    }
                }
            }
        }
    }

    public void NotifyOutOfField(NorvaLixController2 bc, NorvaLix.CharaMode oldmode, bool deadHeart = true)
    {
        // Leaving the field drops a dead heart under the same attribute-battle rules as a death,
        // except for princess order units and their balls. deadHeart false turns the drop off.
        if (deadHeart && bc.myUnitType == NorvaLix.UnitType.Player && IsAttributeBattle() && !m_ForcedAttributeBattleData.IsForcedAttributeResurrectionBattle() && !bc.IsPrincessOrderUnit() && !bc.IsPrincessOrderUnitBall()) {
            BriterenPlayerBattleController2 pbc = bc as BriterenPlayerBattleController2;
            switch (oldmode) {
            // If the unit was already dead, out, or had lost the wave, no heart is dropped, so a
            // unit that died in the field does not drop a second one.
            case NorvaLix.CharaMode.Dead:
            case NorvaLix.CharaMode.Out:
            case NorvaLix.CharaMode.DeadOut:
            case NorvaLix.CharaMode.LoseAWave:
                break;
            default:
                SetTurnEndMinimumtime(deadDropIntervalTime);

                spawnDeadHeartItem(bc.GetTransform().position, true, pbc.GetDeadDropItemAssetName());
                break;
            }
        }
    }

    public void NotifyRecovery(NorvaLixController2 bc, int addhp, int tureAddHp, Vector3 hitpos, GoeCriticalData criticalData)
    {
        // Unlike NotifyDamage, there is no zero check here, and the marker is moved up by a fixed
        // DROP_YZ_RANDOM_LENGTH instead of a random offset.
        NorvaLixDamageGUI.DamageType ybc=NorvaLixDamageGUI.DamageType.Recovery;

        if (battleDamageManagerGUI) {
            hitpos += new Vector3(0,DROP_YZ_RANDOM_LENGTH,0);
            battleDamageManagerGUI.AddDamage(null, ybc, Mathf.Abs(addhp), 0, hitpos, criticalData, NorvaLixDamageGUI.AnimeType.None);
        }
        if (bc.myUnitType == NorvaLix.UnitType.Enemy) {
            // Enemy healing adds the amount back to the wave's total HP, and the stage bar moves
            // by the true amount.
            GoeDynamicStatusManager.Instance.BattleData.RecoveryTotalHp(nowWaveIndex, addhp, tureAddHp);
            if (battleStageGUI)
                battleStageGUI.AddHp(tureAddHp);
        }
        if (battleHpManagerGUI)
            battleHpManagerGUI.ShowId(bc.GetID(), 3);

        if (criticalData != null && criticalData.IsCriticalAttack() && Instance.IsScoreAttackActivityBattle()) {
            if (bc.myUnitType == NorvaLix.UnitType.Player) {
                GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddCriticalHitCount();
            }
        }
    }

    public void NotifyDropItem(int popid, int coinValue, List<BriterenDropItem> dropItems, NorvaLixController2 assailant, bool isPopUp) {
        int count = dropItems.Count;
        for (int i = 0; i < count; ++i) {
            BriterenDropItem dropItem = dropItems[i];
            // Battle data decides what each drop becomes from the wave, pop, drop index, coin
            // value and stolen flag. Coin results receive coinValue, and any other result only
            // changes the item type. The drops are then passed on to waitDropItem.
            NorvaLix.DropItemType underItemType = GoeDynamicStatusManager.Instance.BattleData.GetDropItemType(nowWaveIndex, popid, dropItem.Index, coinValue, dropItem.IsStolen);

            if (underItemType == NorvaLix.DropItemType.Coin) {
                dropItem.setCoin(coinValue);
            } else {
                dropItem.setDropItemType(underItemType);
            }
        }

        StartCoroutine(waitDropItem(dropItems, assailant, isPopUp));
    }

    public void NotifyGambleSlotItem(int result, int num, Vector3 pos) {
        int coinValue = 0;
        NorvaLix.DropItemType dropItemType = NorvaLix.DropItemType.None;
        // Maps slot result codes to drop types. Codes 7 and 507 are coins, whose value comes from
        // the golden-time value or the crown value. The codes in the last case spawn nothing. Any
        // code not listed keeps DropItemType.None and still spawns num items.
        switch (result) {
        case 1:
                dropItemType = NorvaLix.DropItemType.GoldBox;
                break;
        case 3:
                dropItemType = NorvaLix.DropItemType.ExpWeapon;
                break;
        case 4:
                dropItemType = NorvaLix.DropItemType.ExpPrincess;
                break;
        case 5:
                dropItemType = NorvaLix.DropItemType.ExpAcce;
                break;
        case 6:
                dropItemType = NorvaLix.DropItemType.ExpPrincessAcce;
                break;
        case 7:
                dropItemType = NorvaLix.DropItemType.Coin;
                coinValue = GoeDynamicStatusManager.Instance.BattleData.gamblerGoldenTimeValue;
                break;
        case 501:
                dropItemType = NorvaLix.DropItemType.PlatinumBox;
                break;
        case 504:
                dropItemType = NorvaLix.DropItemType.SilverBox;
                break;
        case 505:
                dropItemType = NorvaLix.DropItemType.WoodBox;
                break;
        case 507:
                dropItemType = NorvaLix.DropItemType.Coin;
                coinValue = GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.CrownValue;
                break;
        case 2: case 8: case 502: case 503: case 506: case 508:
                return;
        }

        List<BriterenDropItem> dropItems = new List<BriterenDropItem>();
        // Spawns num identical drops at pos. Only coin results carry a value and a true flag. A
        // num of zero or less passes an empty list on.
        for (int i = 0; i < num; ++i) {
            if (result == 7 || result == 507) {
                dropItems.Add(new BriterenDropItem(dropItemType, pos, coinValue, true));
            } else {
                dropItems.Add(new BriterenDropItem(dropItemType, pos, 0, false));
            }
        }

        StartCoroutine(waitDropItem(dropItems, null, true));
    }

    public void NotifyStageCoin(NorvaLix.StageCoin coinType, int waveIndex, int coinIndex, Vector3 wpos) {
        // The stage coin's value is capped at int.MaxValue for the popup. For example,
        // 5,000,000,000 is shown as 2,147,483,647.
        getStageCoin(coinType);
        long lcoinValue = GoeDynamicStatusManager.Instance.BattleData.GetStageCoinValue(waveIndex, coinType);
        if ( lcoinValue >= int.MaxValue ) {
            lcoinValue = int.MaxValue;
        }
        int coinValue = (int)lcoinValue;
        if (battleDamageManagerGUI) {
            battleDamageManagerGUI.AddDamage(null, NorvaLixDamageGUI.DamageType.Coin, coinValue, 0, wpos, null, NorvaLixDamageGUI.AnimeType.None);
        }
        if (battleStageGUI) {
            battleStageGUI.DispCrownCount();
            battleStageGUI.AddCrownCount();
        }
        // Only TypeA, TypeB and Tiara coins are removed from the wave data. Other coin types stay
        // recorded.
        if (coinType == NorvaLix.StageCoin.TypeA || coinType == NorvaLix.StageCoin.TypeB) {
            GoeDynamicStatusManager.Instance.BattleData.RemoveStageCoin(waveIndex,coinIndex);
        } else if (coinType == NorvaLix.StageCoin.Tiara) {
            GoeDynamicStatusManager.Instance.BattleData.RemoveStageTiara(waveIndex, coinIndex);
        }
    }

    public void NotifyDropCoin(int coinvalue, Vector3 wpos)
    {
        // Shows only the coin popup. Nothing is recorded in the battle data.
        if (battleDamageManagerGUI)
            battleDamageManagerGUI.AddDamage(null, NorvaLixDamageGUI.DamageType.Coin, coinvalue, 0, wpos, null, NorvaLixDamageGUI.AnimeType.None);
    }

    public void NotifyStageItem(NorvaLix.StageItem itemType, int itemIndex, Vector3 wpos) {
        NorvaLixWaveData waveData = GoeDynamicStatusManager.Instance.BattleData.GetWaveData(nowWaveIndex);
    }

    /// <summary>
    /// A skill tap is forwarded to the shot line GUI, and a skill hit resets that GUI's target.
    /// Both happen only when the GUI exists.
    /// </summary>
    public void NotifyTapSkill() {
        if (battleShotLineManagerGUI)
            battleShotLineManagerGUI.Tap();
    }
    public void NotifyHitSkill() {
        if (battleShotLineManagerGUI)
            battleShotLineManagerGUI.ResetTarget();
    }
}
