/*
 * Works out which achievements from the "mst_achievements" master table the player has newly
 * cleared, records them and reports them to the server. SetCheckAchievementList fills a pending
 * dictionary (achievement id to table row index) that CheckQuestNewClearedByCondition scans
 * whenever gameplay reports a condition value, while stage-clear and character-get achievements
 * use their own id lists built by matching list builders. Each batch of newly cleared ids is
 * appended to a per-slot PlayerPrefs list, removed from the pending dictionary and added to the
 * user and dynamic status clear lists. RequestUpdateQuestListData later sends the saved ids as one
 * comma-separated string; the default response handler deletes the saved list on success. A
 * separate stage id to achievement id index, built once and then projected onto the stage select
 * icons, tells the stage select screen which achievements belong to each stage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton MonoBehaviour whose lookups live in the parameter base class. Awake registers this
/// object and empties those lookups, so the Set/Check builder methods must run before the check
/// methods find anything.
/// </summary>
public class GoeQuestAchievementManager : GoeQuestAchievementManagerParamater 
{
    /// <summary>
    /// Rows with this type value are coin treasure achievements; every builder skips them, and only
    /// SetCheckAchievementList keeps them, as limited-time treasure challenges.
    /// </summary>
    private const int CoinTreasureAchievementType = 12;
    /// <summary>
    /// condition1 value whose achievement ids are collected into LvUpAchievementIDList.
    /// </summary>
    private const int LevelUpAchievementCondition = 1;
    /// <summary>
    /// condition1 value that marks a row as a limited-time treasure challenge in
    /// CheckLimitedTimeOfferTreausreChallengeAchievementID.
    /// </summary>
    private const int LimitedTimeTreasureChallengeCondition = 3001;
    /// <summary>
    /// Upper bound on the limited-time challenge id list; the list is sorted first, so the smallest
    /// ids are the ones kept.
    /// </summary>
    private const int MaxLimitedTimeTreasureChallengeCount = 7;
    /// <summary>
    /// Stage ids from this value through this value plus StageGroupRange, both ends included, map
    /// to ChallengeStageIDList by their offset from it.
    /// </summary>
    private const int ChallengeTopStageID = 99800;
    /// <summary>
    /// Group stage ids map by offset as well, but this value itself is excluded, so valid offsets
    /// run from 1 to StageGroupRange.
    /// </summary>
    private const int GroupStageTopID = 99810;
    private const int StageGroupRange = 10;

    private void Awake()
    {
        // インスタンス
        GoeQuestAchievementManagerParamater.instance = this;
        // Emptied here so that lookups from an earlier instance never survive into this one.
        CheckAchievementList.Clear();
        AchievementWithStageIDList.Clear();
        AllAchievementWithStageIDList.Clear();
        LvUpAchievementIDList.Clear();
    }

    /// <summary>
    /// === クエスト、実績判定処理関係 ===
    /// </summary>
    public void SetCheckAchievementList()
    {
        // Rebuilds everything on each call. The limited-time list on GoeDynamicStatusManager is
        // cleared and refilled here as well.
        CheckAchievementList.Clear();
        LvUpAchievementIDList.Clear();
        GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList.Clear();

        GoeTableData td_achievement = GoeDataTableManager.Instance.GetTableData("mst_achievements");

        for (int i = 0; i < td_achievement.GetDataCount(); i++)
        {
            int id = td_achievement.GetIntFromIndex(i, "id");

            // Rows with an id of zero or less count as unused and are skipped, as they are in
            // every other table scan here.
            if (id <= 0)
            {
                continue;
            }

            int mflg = td_achievement.GetIntFromIndex(i, "mflg"); // 1：進行中（無条件で常に対象）, 0：完了済 or 移行対象外

            if (mflg <= 0)
            {
                continue;
            }

            int nType = td_achievement.GetIntFromIndex(i, "type");
            // Coin treasure rows never enter the pending dictionary. They go to the limited-time
            // list only while their date window is open, and are skipped either way.
            if (nType == CoinTreasureAchievementType)
            {
                if (CheckLimitedTimeOfferTreausreChallengeAchievementID(td_achievement, i))
                {
                    GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList.Add(id);
                }
                continue;
            }

            // Rows meant for another character type than the user's UserType are dropped before
            // both the level-up list and the pending dictionary.
            if (!GoeGenericFunction.Instance.CheckAchievementCharaTypeFromIndex(td_achievement, i, GoeUserStatusManager.Instance.UserType))
            {
                continue;
            }

            var cond1 = td_achievement.GetIntFromIndex(i, "condition1");
            // Added before the cleared check, so LvUpAchievementIDList also holds level-up
            // achievements that are already cleared.
            if (cond1 == LevelUpAchievementCondition)
            {
                LvUpAchievementIDList.Add(id);
            }

            // 達成済みなら移行対象外
            if (GoeUserStatusManager.Instance.GetClearAchievementList(id))
            {
                // Cleared ids never enter CheckAchievementList. Dictionary.Add on the next
                // statement throws if two rows share an id.
                continue;
            }

            //idから、マスターテーブルのindexを割り出すため、keyをマスターテーブルのidに、valueを、マスターtableindexにする
            CheckAchievementList.Add(id, i);
        }

        //リミテッド宝箱検証の配列数を制限内にする
        int listCount = GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList.Count;
        // Example: 10 ids collected → sorted ascending, then RemoveRange(7, 3) drops the three
        // largest, leaving 7.
        if (listCount > MaxLimitedTimeTreasureChallengeCount)
        {
            GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList.Sort();
            GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList.RemoveRange(MaxLimitedTimeTreasureChallengeCount, listCount - MaxLimitedTimeTreasureChallengeCount);
        }
    }
    /// <summary>
    /// Builds the full stage id to achievement id index just once. Until
    /// ResetInitAchievementWithStageIDList clears the flag, later calls return at once, even if the
    /// table or the user type has changed since.
    /// </summary>
    public void SetCheckALLAchievementWithStageIDList()
    {
        if (InitAchievementWithStageIDList)
        {
            return;
        }
        // Cleared only on a real rebuild, so the index still holds the previous data whenever the
        // early return is taken.
        AllAchievementWithStageIDList.Clear();
        GoeTableData td_achievement = GoeDataTableManager.Instance.GetTableData("mst_achievements");

        for (int i = 0; i < td_achievement.GetDataCount(); i++)
        {
            int id = td_achievement.GetIntFromIndex(i, "id");

            if (id <= 0)
            {
                continue;
            }

            int mflg = td_achievement.GetIntFromIndex(i, "mflg"); // 1：進行中（無条件で常に対象）, 0：完了済 or 移行対象外

            if (mflg <= 0)
            {
                continue;
            }

            int nType = td_achievement.GetIntFromIndex(i, "type");
            // Unlike SetCheckAchievementList, cleared achievements stay in this index; only
            // unused, inactive, coin treasure and wrong character type rows are dropped.
            if (nType == CoinTreasureAchievementType)
            {
                continue;
            }

            if (!GoeGenericFunction.Instance.CheckAchievementCharaTypeFromIndex(td_achievement, i, GoeUserStatusManager.Instance.UserType))
            {
                continue;
            }

            // Reads mStageID1 to mStageID5 in order. The first zero ends the scan, so any column
            // after a zero is ignored.
            for (int m = 1; m <= 5; m++)
            {
                int stageID = td_achievement.GetIntFromIndex(i, "mStageID" + m.ToString());
                if (stageID == 0)
                {
                    break;
                }
                // Stage ids below the user's StartEventStageID are integer-divided by 100, e.g.
                // 12345 becomes key 123, so several stages share one key; ids at or above it are
                // used whole.
                if(stageID < GoeUserStatusManager.Instance.StartEventStageID)
                {
                    stageID = stageID / 100;
                }
                // idから、マスターテーブルのindexを割り出すため、keyをマスターテーブルのidに、valueを、マスターtableindexにする
                List<int> AchievementList;
                // Reuses the list already stored under the key. If two stage columns of one row
                // reduce to the same key, that row's id is added to the list twice.
                if (AllAchievementWithStageIDList.ContainsKey(stageID))
                {
                    AchievementList = AllAchievementWithStageIDList[stageID];
                }
                else
                {
                    AchievementList = new List<int>();
                }
                AchievementList.Add(id);
                // Needed for a newly created list; for an existing one it writes back the same
                // reference.
                AllAchievementWithStageIDList[stageID] = AchievementList;
            }
        }

        // Set only after the loop, so an exception inside it leaves the index to be rebuilt on the
        // next call.
        InitAchievementWithStageIDList = true;
    }
    /// <summary>
    /// Projects the full index onto the area icons of the given stage select manager, so
    /// SetCheckALLAchievementWithStageIDList must have run first. A stage id that heads a group
    /// collects the achievements of all its member stages.
    /// </summary>
    public void SetCheckAchievementWithStageIDList(GoeStageSelectManager sManager)
    {
        AchievementWithStageIDList.Clear();

        foreach (int sid in sManager.AllAreaIconController.Keys)
        {
            // null means the icon is an ordinary stage rather than the head of a group.
            List<int> top_sid = GetTopStageID(sid, sManager);
            if (top_sid == null)
            {
                // An ordinary stage gets the very list object held in the full index, not a copy;
                // stages without achievements get no entry at all.
                if (AllAchievementWithStageIDList.ContainsKey(sid))
                {
                    AchievementWithStageIDList[sid] = AllAchievementWithStageIDList[sid];
                }
                continue;
            }

            List<int> idList = new List<int>();

            // Merges the lists of all member stages in order. Members that have no entry in the
            // full index are skipped.
            for(int i = 0; i< top_sid.Count; i++)
            {
                int t_sid = top_sid[i];
                // まだオープンしてないSIDならスキップ
                if (!AllAchievementWithStageIDList.ContainsKey(t_sid))
                {
                    continue;
                }

                List<int> ldata = AllAchievementWithStageIDList[t_sid];
                for (int j = 0; j < ldata.Count; j++)
                {
                    int id = ldata[j];
                    //まだ入ってないデータだったら
                    if (idList.IndexOf(id) == -1)
                    {
                        idList.Add(id);
                    }
                }
            }

            // Groups with no achievements are left out, so callers see a missing key rather than
            // an empty list.
            if (idList.Count > 0)
            {
                AchievementWithStageIDList[sid] = idList;
            }
        }

        // 特定レイド
        if (sManager.CreateSpecialRaid)
        {
            // The special raid stage's achievements are merged into the entry under key 1, after
            // any ids already there, skipping duplicates.
            if (AllAchievementWithStageIDList.ContainsKey(sManager.SpecialRaidStageID))
            {
                List<int> idList;
                if (AchievementWithStageIDList.ContainsKey(1))
                {
                    idList = AchievementWithStageIDList[1];
                }
                else
                {
                    idList = new List<int>();
                }

                List<int> ldata = AllAchievementWithStageIDList[sManager.SpecialRaidStageID];
                for (int j = 0; j < ldata.Count; j++)
                {
                    int id = ldata[j];
                    //まだ入ってないデータだったら
                    if (idList.IndexOf(id) == -1)
                    {
                        idList.Add(id);
                    }
                }

                AchievementWithStageIDList[1] = idList;
            }
        }
    }
    /// <summary>
    /// Returns the member stage id list for a stage id that heads a grouped category, or null for
    /// any other id. The fixed top ids are tested before the numeric ranges, so a fixed top id that
    /// falls inside a range is matched first.
    /// </summary>
    private List<int> GetTopStageID(int _sid, GoeStageSelectManager sManager)
    {
        //弱くなったモンスター
        if (_sid == sManager.WeakStageTopID)
        {
                return sManager.WeakStageIDList;
        }
        //強くなったモンスター
        if (_sid == sManager.LimitStageTopID)
        {
            return sManager.LimitStageIDList;
        }
        //幻想界
        if (_sid == sManager.PreViewStageTopID)
        {
            return sManager.PreVirwStageIDList;
        }
        //MVPボス。
        if (_sid == sManager.MvpBossStageTopID)
        {
            return sManager.MvpBossStageIDList;
        }
        //カジノ。
        if (_sid == sManager.CasinoStageTopID)
        {
            return sManager.CasinoStageIDList;
        }
        //チャレンジステージ
        if (_sid >= ChallengeTopStageID && _sid <= ChallengeTopStageID + StageGroupRange)
        {
            // Example: _sid 99803 → offset 3 → ChallengeStageIDList[3]. The offset must be a valid
            // index of that list.
            int id = _sid - ChallengeTopStageID;
            return sManager.ChallengeStageIDList[id];
        }
        //グループステージ
        if (_sid > GroupStageTopID && _sid <= GroupStageTopID + StageGroupRange)
        {
            int id = _sid - GroupStageTopID;
            return sManager.GroupStageIDList[id];
        }
        return null;
    }

    /// <summary>
    /// Checks only the pending rows in CheckAchievementList. A row clears when its condition1
    /// equals pCondition, or for any condition when pCondition is All, and when pConditionValue
    /// compared against condition1_num_1 passes pCompareType. Returns true if at least one row
    /// matched.
    /// </summary>
    public bool CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition pCondition, int pConditionValue, GoeQuestAchievementManagerParamater.CompareType pCompareType)
    {
        bool bFlag = false;

        List<int> newClearedQuestTable = new List<int>();

        GoeTableData td_achievement = GoeDataTableManager.Instance.GetTableData("mst_achievements");

        // Values are table row indexes, so each row is read by index with no id lookup.
        foreach (int value in CheckAchievementList.Values)
        {
            bool matchCondition = false;
            int id = td_achievement.GetIntFromIndex(value, "id");

            if (id <= 0)
            {
                continue;
            }

            int mflg = td_achievement.GetIntFromIndex(value, "mflg");
            if (mflg <= 0)
            {
                continue;
            }
            int nType = td_achievement.GetIntFromIndex(value, "type");
            if (nType == CoinTreasureAchievementType)
            {
                continue;
            }

            int nCondition = td_achievement.GetIntFromIndex(value, "condition1");
            int nConditionNum = td_achievement.GetIntFromIndex(value, "condition1_num_1");

            // The table's int is cast straight to the enum, so a condition1 missing from the enum
            // simply never equals a named pCondition.
            if (pCondition == (GoeQuestAchievementManagerParamater.QuestAchievementCondition)nCondition || pCondition == GoeQuestAchievementManagerParamater.QuestAchievementCondition.All)
            {
                // The reported value sits on the left of each comparison. For example,
                // MoreThanAndEqual with value 5 clears rows whose condition1_num_1 is 5 or less.
                if (pCompareType == GoeQuestAchievementManagerParamater.CompareType.Equal && pConditionValue == nConditionNum)
                {
                    matchCondition = true;
                }
                else if (pCompareType == GoeQuestAchievementManagerParamater.CompareType.MoreThan && pConditionValue > nConditionNum)
                {
                    matchCondition = true;
                }
                else if (pCompareType == GoeQuestAchievementManagerParamater.CompareType.LessThan && pConditionValue < nConditionNum)
                {
                    matchCondition = true;
                }
                else if (pCompareType == GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual && pConditionValue >= nConditionNum)
                {
                    matchCondition = true;
                }
                else if (pCompareType == GoeQuestAchievementManagerParamater.CompareType.LessThanAndEqual && pConditionValue <= nConditionNum)
                {
                    matchCondition = true;
                }
            }

            if (matchCondition)
            {
                // Guards against adding the same id twice within this batch.
                if (newClearedQuestTable.IndexOf(id) == -1)
                {
                    newClearedQuestTable.Add(id);
                }

                bFlag = true;

                string googleId = td_achievement.GetStringFromIndex(value, "mGpgsId");

                // An empty or "-" mGpgsId means the row has no Google Play Games achievement to
                // unlock.
                if (!string.IsNullOrEmpty(googleId) && googleId != "-")
                {
                    int txtId = td_achievement.GetIntFromIndex(value, "mDetailTxtID");
                    GoeLogManager.Instance.Log("Call GPGS UnlockAchievement:" + googleId + " " + GoeDataTableManager.Instance.GetText(txtId));
                    // GPGS実績解除
                    GoeGooglePlayGameServiceManager.Instance.UnlockAchievement(googleId);
                }
            }
        }

        // Runs after the loop because it removes cleared ids from CheckAchievementList, which must
        // not change while its Values are enumerated. It runs even when nothing matched, which
        // still rewrites the saved list.
        SaveNewQuestMessageIDList(newClearedQuestTable);

        // User status is updated for the whole batch first, then each id is registered with the
        // dynamic status manager.
        GoeUserStatusManager.Instance.AddClearAchievementList(newClearedQuestTable); 
        for(int i = 0; i < newClearedQuestTable.Count; i++)
        {
            GoeDynamicStatusManager.Instance.SetClearAchievementID(newClearedQuestTable[i]);
        }

        GoeAcievementSalariesSortAscendingOrderClass comparerForCombatPower = new GoeAcievementSalariesSortAscendingOrderClass();
        // The dynamic clear list is re-sorted with this comparer after every batch.
        GoeDynamicStatusManager.Instance.ClearAchievementList.Sort(comparerForCombatPower);

        return bFlag;
    }
    /// <summary>
    /// Only the item upgrade conditions are forwarded, each compared with MoreThanAndEqual. Any
    /// other condition returns false without scanning.
    /// </summary>
    public bool CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition pCondition, int pConditionValue)
    {
        bool bFlag = false;

        switch (pCondition)
        {
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeItemTimes:
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar1:
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar2:
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar3:
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar4:
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar5:
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar6:
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar7:
            case GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar8:
                bFlag = CheckQuestNewClearedByCondition(pCondition, pConditionValue, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
                break;
        }

        return bFlag;
    }
    /// <summary>
    /// Counts owned inventory entries per item category, runs the six item-get checks with those
    /// totals, then sends the saved clear ids, passing cb on.
    /// </summary>
    public void CheckGetItemCategory_PossessionNumber(CallBack.NetWorkCallBack cb)
    {
        // The public totals are reset on each call, so they always reflect the latest count.
        TotalWeaponGetNum = 0;
        TotalAccseGetNum = 0;
        TotalDressGetNum = 0;
        TotalPrincessAccseGetNum = 0;
        TotalRecipeGetNum = 0;
        TotalEvolutionSupporter = 0;

        foreach (GoeInventoryInfo info in GoeUserStatusManager.Instance.InventoryInfoDict.Values)
        {
            int id = info.itemId;
            // Category is the item id divided by 10000 and floored, e.g. 123456 → 12.
            int category = (int)Math.Floor((double)id / 10000); //itemIDの1桁目以降を切り捨てる＝カテゴリ

            //非広告カテゴリーの場合は処理しない
            if (!GoeGenericFunction.Instance.NonSaleCategoryCheck(category))
            {
                continue;
            }
            //強化詳細パーツはカウントに入れない
            if (GoeGenericFunction.Instance.UpgradeCategoryCheck(category))
            {
                continue;
            }

            // Else-if chain: each entry is counted in at most one total, and the first check that
            // accepts its category wins.
            if (GoeGenericFunction.Instance.WeaponCategoryCheck(category))
            {
                TotalWeaponGetNum++;
            }
            else if (category == (int)NorvaLix.ItemCategory.ACCSE)
            {
                TotalAccseGetNum++;
            }
            else if (category == (int)NorvaLix.ItemCategory.PRINCESS)
            {
                TotalDressGetNum++;
            }
            else if (GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category))
            {
                TotalPrincessAccseGetNum++;
            }
            else if (GoeGenericFunction.Instance.RecipeCategoryCheck(category))
            {
                TotalRecipeGetNum++;
            }
            else if (category == (int)NorvaLix.ItemCategory.EVOLUTION_SUPPORTER)
            {
                TotalEvolutionSupporter++;
            }
        }
        // Each call rescans the pending rows. Ids cleared by an earlier call have already been
        // removed from CheckAchievementList, so they cannot match again.
        CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ItemGetWeapon, TotalWeaponGetNum, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ItemGetAccse, TotalAccseGetNum, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ItemGetDress, TotalDressGetNum, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ItemGetRecipe, TotalRecipeGetNum, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ItemGetPrincessAccse, TotalPrincessAccseGetNum, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.GetEvolutionSupporter, TotalEvolutionSupporter, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);

        // Runs after the checks, so ids cleared just above are part of the request.
        RequestUpdateQuestListData(cb);
    }

    /// <summary>
    /// Collects STAGE type rows whose condition1 is StageClear. Already-cleared ids are kept here
    /// and filtered out later in CheckStageClearAchivement.
    /// </summary>
    public void CheckStageClearAchivementList()
    {
        StageClearAchivementIDList.Clear();

        GoeTableData td_achievement = GoeDataTableManager.Instance.GetTableData("mst_achievements");

        for (int i = 0; i < td_achievement.GetDataCount(); i++)
        {
            int id = td_achievement.GetIntFromIndex(i, "id");

            if (id <= 0)
            {
                continue;
            }

            int mflg = td_achievement.GetIntFromIndex(i, "mflg"); // 1：進行中（無条件で常に対象）, 0：完了済 or 移行対象外

            if (mflg <= 0)
            {
                continue;
            }
            int nType = td_achievement.GetIntFromIndex(i, "type");
            if (nType == CoinTreasureAchievementType)
            {
                continue;
            }

            if (!GoeGenericFunction.Instance.CheckAchievementCharaTypeFromIndex(td_achievement, i, GoeUserStatusManager.Instance.UserType))
            {
                continue;
            }

            int type = td_achievement.GetIntFromIndex(i, "type");
            int _condition = td_achievement.GetIntFromIndex(i, "condition1");

            if (type != (int)GoeQuestAchievementManagerParamater.ACHIEVEMENT_TYPE.STAGE || _condition != (int)GoeQuestAchievementManagerParamater.QuestAchievementCondition.StageClear)
            {
                continue;
            }

            StageClearAchivementIDList.Add(id);
        }
    }
    /// <summary>
    /// condition1_num_1 names a stage and condition1_num_2 a 1-based mission number. The
    /// achievement clears when that stage's OpenRank is above the mission number and the mission's
    /// first flag is 1. Example: mission 2 reads Mission[1] and needs OpenRank of 3 or more.
    /// </summary>
    public void CheckStageClearAchivement()
    {
        List<int> newClearedQuestTable = new List<int>();

        bool bClear = false;

        GoeTableData td_achievement = GoeDataTableManager.Instance.GetTableData("mst_achievements");

        for (int i = 0; i < StageClearAchivementIDList.Count; i++)
        {
            var value = StageClearAchivementIDList[i];
            // 達成済みなら移行対象外
            if (GoeUserStatusManager.Instance.GetClearAchievementList(value))
            {
                continue;
            }

            if(!td_achievement.ContainsId(value))
            {
                continue;
            }

            if(!td_achievement.ContainsKey("condition1_num_1"))
            {
                continue;
            }

            if (!td_achievement.ContainsKey("condition1_num_2"))
            {
                continue;
            }

            int id = td_achievement.GetIntFromId(value, "condition1_num_1");
            int mission = td_achievement.GetIntFromId(value, "condition1_num_2");

            if(id <= 0)
            {
                continue;
            }

            StageStatusClass.StageStatusStr statusData = GoeUserStatusManager.Instance.GetStageClearData(id);
            // No saved clear data means the stage was never cleared, so the achievement stays
            // pending.
            if (statusData == null)
            {
                continue;
            }

            // Mission entries are ArrayLists whose element 0 holds the mission's clear flag.
            var mission_flg = (ArrayList)statusData.Mission[mission - 1];

            if (statusData.OpenRank > mission && (int)mission_flg[0] == 1)
            {
                if (newClearedQuestTable.IndexOf(value) == -1)
                {
                    newClearedQuestTable.Add(value);
                }

                bClear = true;

                SetGoeGooglePlayGameServiceUnlockAchievement(value);
            }
        }

        // Saving happens after the loop, one batch for all ids cleared in this pass.
        SetClearAchievementToSaveData(newClearedQuestTable);
    }
    /// <summary>
    /// Collects MEMBER type rows whose condition1 is GetChara, already-cleared ones included, for
    /// CheckGetCharaAchievement.
    /// </summary>
    public void CheckGetCharaAchivementList()
    {
        GetCharaAchivementIDList.Clear();

        GoeTableData td_achievement = GoeDataTableManager.Instance.GetTableData("mst_achievements");

        for (int i = 0; i < td_achievement.GetDataCount(); i++)
        {
            int id = td_achievement.GetIntFromIndex(i, "id");

            if (id <= 0)
            {
                continue;
            }

            int mflg = td_achievement.GetIntFromIndex(i, "mflg"); // 1：進行中（無条件で常に対象）, 0：完了済 or 移行対象外

            if (mflg <= 0)
            {
                continue;
            }
            int nType = td_achievement.GetIntFromIndex(i, "type");
            if (nType == CoinTreasureAchievementType)
            {
                continue;
            }

            if (!GoeGenericFunction.Instance.CheckAchievementCharaTypeFromIndex(td_achievement, i, GoeUserStatusManager.Instance.UserType))
            {
                continue;
            }

            int type = td_achievement.GetIntFromIndex(i, "type");
            int _condition = td_achievement.GetIntFromIndex(i, "condition1");

            if (type != (int)GoeQuestAchievementManagerParamater.ACHIEVEMENT_TYPE.MEMBER || _condition != (int)GoeQuestAchievementManagerParamater.QuestAchievementCondition.GetChara)
            {
                continue;
            }

            GetCharaAchivementIDList.Add(id);
        }
    }
    /// <summary>
    /// An achievement clears when the inventory holds the item id given in condition1_num_1; having
    /// it at all is enough.
    /// </summary>
    public void CheckGetCharaAchievement()
    {
        List<int> newClearedQuestTable = new List<int>();

        bool bClear = false;

        GoeTableData td_achievement = GoeDataTableManager.Instance.GetTableData("mst_achievements");

        for (int i = 0; i < GetCharaAchivementIDList.Count; i++)
        {
            var value = GetCharaAchivementIDList[i];
            // 達成済みなら移行対象外
            if (GoeUserStatusManager.Instance.GetClearAchievementList(value))
            {
                continue;
            }

            if (!td_achievement.ContainsId(value))
            {
                continue;
            }

            if (!td_achievement.ContainsKey("condition1_num_1"))
            {
                continue;
            }

            int id = td_achievement.GetIntFromId(value, "condition1_num_1");

            if (id <= 0)
            {
                continue;
            }

            // A null result means the item is not owned, so the achievement stays pending.
            GoeInventoryInfo _goeInv = GoeUserStatusManager.Instance.GetItemInfo(id);         
            if (_goeInv == null)
            {
                continue;
            }

            if (newClearedQuestTable.IndexOf(value) == -1)
            {
                newClearedQuestTable.Add(value);
            }

            bClear = true;

            SetGoeGooglePlayGameServiceUnlockAchievement(value);
        }

        SetClearAchievementToSaveData(newClearedQuestTable);
    }
    /// <summary>
    /// Looks the row up by achievement id, not by row index, and unlocks the matching Google Play
    /// Games achievement when mGpgsId is set and not "-".
    /// </summary>
    private void SetGoeGooglePlayGameServiceUnlockAchievement(int id)
    {
        GoeTableData td_achievement = GoeDataTableManager.Instance.GetTableData("mst_achievements");

        if (!td_achievement.ContainsKey("mDetailTxtID"))
        {
            return;
        }
        if (!td_achievement.ContainsKey("mGpgsId"))
        {
            return;
        }

        int textId = td_achievement.GetIntFromId(id, "mDetailTxtID");
        string googleId = td_achievement.GetStringFromId(id, "mGpgsId");

        if (!string.IsNullOrEmpty(googleId) && googleId != "-")
        {
            GoeLogManager.Instance.Log("Call GPGS UnlockAchievement:" + googleId + " " + GoeDataTableManager.Instance.GetText(textId));
            // GPGS実績解除
            GoeGooglePlayGameServiceManager.Instance.UnlockAchievement(googleId);
        }
    }
    /// <summary>
    /// Shared save path for the stage and character checks. Unlike CheckQuestNewClearedByCondition,
    /// it returns early on an empty batch, so PlayerPrefs is left untouched.
    /// </summary>
    private void SetClearAchievementToSaveData(List<int> newClearedQuestTable)
    {
        if (newClearedQuestTable == null || newClearedQuestTable.Count <= 0)
        {
            return;
        }

        SaveNewQuestMessageIDList(newClearedQuestTable);

        GoeUserStatusManager.Instance.AddClearAchievementList(newClearedQuestTable);
        for (int i = 0; i < newClearedQuestTable.Count; i++)
        {
            GoeDynamicStatusManager.Instance.SetClearAchievementID(newClearedQuestTable[i]);
        }

        GoeAcievementSalariesSortAscendingOrderClass comparerForCombatPower = new GoeAcievementSalariesSortAscendingOrderClass();
        GoeDynamicStatusManager.Instance.ClearAchievementList.Sort(comparerForCombatPower);
    }
    /// <summary>
    /// Each row of "mst_achievements_group" lists member achievement ids in its non-key columns.
    /// The row's own id is cleared once every positive member id is cleared. A row whose members
    /// are all zero or less never clears, because isFlg stays false.
    /// </summary>
    public void CheckAchivementGroupClear()
    {
        GoeTableData td_achievementGroup = GoeDataTableManager.Instance.GetTableData("mst_achievements_group");
        if (td_achievementGroup == null || td_achievementGroup.GetDataCount() <= 0)
        {
            return;
        }

        List<int> newClearedQuestTable = new List<int>();

        for (int i = 0; i < td_achievementGroup.GetDataCount(); i++)
        {
            if (GoeUserStatusManager.Instance.GetClearAchievementList(td_achievementGroup.GetIntFromIndex(i, "id")))
            {
                continue;
            }

            bool isFlg = false;
            // Example: members 101, 102 and 0 → 0 is skipped, and if 101 and 102 are cleared,
            // isFlg ends true.
            for (int j = 0; j < td_achievementGroup.tableDatas.Length; j++)
            {
                // The master key column holds the group's own id, not a member.
                if (j == td_achievementGroup.masterKeyIndex)
                {
                    continue;
                }

                // Reads the raw column arrays directly by row index i.
                int aId = td_achievementGroup.tableDatas[j].intDatas[i];
                if (aId <= 0)
                {
                    continue;
                }

                if (!GoeUserStatusManager.Instance.GetClearAchievementList(aId))
                {
                    isFlg = false;
                    break;
                }

                isFlg = true;
            }

            if (isFlg)
            {
                newClearedQuestTable.Add(td_achievementGroup.GetIntFromIndex(i, "id"));
            }
        }

        // Unlike SetClearAchievementToSaveData, this updates user status and the saved list but
        // not the dynamic status clear list.
        if (newClearedQuestTable.Count > 0)
        {
            GoeUserStatusManager.Instance.AddClearAchievementList(newClearedQuestTable);
            SaveNewQuestMessageIDList(newClearedQuestTable);
        }
    }
    /// <summary>
    /// Sends every saved clear id as one comma-separated string, e.g. [10101, 10205] →
    /// "10101,10205". With nothing saved, no request is sent and cb, if given, gets s_OK at once.
    /// </summary>
    public void RequestUpdateQuestListData(CallBack.NetWorkCallBack cb)
    {
        int[] idList = LoadNewQuestIDList();
        if (idList != null)
        {
            //保存されているクエスト達成クリアIDSから送信する、ID文字列を作成
            string questID = string.Empty;
            for (int i = 0; i < idList.Length; i++)
            {
                questID += idList[i];
                if (i != idList.Length - 1)
                {
                    questID += ",";
                }
                // Each id is also registered for the new-item effect in the achievement dialog.
                GoeDynamicStatusManager.Instance.SetNewGetEffectItemIDListFromAchievementDialog(idList[i]);
            }

            // A caller's callback receives the server result directly. OnResponseOK, used when
            // none is given, deletes the saved ids on success.
            if (cb != null)
            {
                GalreBexVariable.Instance.AchievementClear(questID, cb);
            }
            else
            {
                CallBack.NetWorkCallBack networkCb = OnResponseOK;
                GalreBexVariable.Instance.AchievementClear(questID, networkCb);
            }            
        }
        else
        {
            if (cb != null)
            {
                cb(GalreBex.ErrorCode.s_OK);
            }
        }
    }
    private void OnResponseOK(GalreBex.ErrorCode eCode)
    {
        // Any other error code keeps the saved ids, so the next request sends them again.
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            ClearNewQuestSaveDataAll();
        }
    }

    //クエスト達成したsaveセーブデータのIDを保存
    private void SaveNewQuestMessageIDList(List<int> pNewClearedQuestIDTable)
    {
        //既存のリストがあったら、継ぎ足して保存
        int[] loadList = LoadNewQuestIDList();
        // Saved ids come first, then the new positive ids that are not already there.
        List<int> l_List = new List<int>();
        if (loadList != null)
        {
            for (int i = 0; i < loadList.Length; i++)
            {
                l_List.Add(loadList[i]);
            }
        }

        //クエスト達成IDS
        for (int i = 0; i < pNewClearedQuestIDTable.Count; i++)
        {
            var value = pNewClearedQuestIDTable[i];
            if (value <= 0)
            {
                continue;
            }

            if (l_List.IndexOf(value) == -1)
            {
                l_List.Add(value);
            }
        }
        
        // An empty list is stored as a single -1, which LoadNewQuestIDList reads back as null.
        if (l_List.Count == 0)
        {
            l_List.Add(-1);
        }

        // Every merged id, old or new, is removed from the pending dictionary so it is not matched
        // again.
        for (int i = 0; i < l_List.Count; i++)
        {
            int id = l_List[i];
            if (!CheckAchievementList.ContainsKey(id))
            {
                continue;
            }

            if (id == -1)
            {
                continue;
            }
            CheckAchievementList.Remove(id);
        }

        // The key is the prefix plus the save slot, e.g. slot 2 → "NewQuestIDList2", so each slot
        // keeps its own list.
        PlayerPrefsX.SetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot, l_List.ToArray());
        PlayerPrefs.Save();
    }
    //クエスト達成したsaveセーブデータID一覧を取得
    public int[] LoadNewQuestIDList()
    {
        int[] pNewClearedQuestIDs = PlayerPrefsX.GetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot);
        // Returns null for a missing key, an empty array or the -1 marker.
        if (pNewClearedQuestIDs.Length > 0 && pNewClearedQuestIDs[0] != -1)
        {
            return pNewClearedQuestIDs;
        }
        else
        {
            return null;
        }
    }
    //クリア済みクエストのセーブデータ削除
    public void ClearNewQuestSaveDataAll()
    {
        string saveKey = GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot;
        // Deletes the key only when it exists, so Save runs only after a real change.
        if (PlayerPrefs.HasKey(saveKey))
        {
            PlayerPrefs.DeleteKey(saveKey);
            PlayerPrefs.Save();
        }
    }
    #region 3.0.3.0以下の4桁ID対策

    /// <summary>
    /// One-time migration per save slot, guarded by a flag. Saved ids below 1000 get 10000 added,
    /// e.g. 205 → 10205; the flag is set even when nothing was saved.
    /// </summary>
    public void UpdateTo3030Quest()
    {
        if (PlayerPrefs.GetInt(GoeQuestAchievementManagerParamater.UpdateTo3030QuestID + GoeUserStatusManager.Instance.SelectSlot) == 0)
        {
            int[] pNewClearedQuestIDs = PlayerPrefsX.GetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot);

            if (pNewClearedQuestIDs.Length > 0 && pNewClearedQuestIDs[0] != -1)
            {
                List<int> idList = new List<int>();
                for (int i = 0; i < pNewClearedQuestIDs.Length; i++)
                {
                    int id = pNewClearedQuestIDs[i];
                    if (id < 1000)
                    {
                        id += 10000;
                    }
                    idList.Add(id);
                }

                PlayerPrefsX.SetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot, idList.ToArray());
            }
            // Set whether or not ids were rewritten, so the migration never runs twice for the
            // same slot.
            PlayerPrefs.SetInt(GoeQuestAchievementManagerParamater.UpdateTo3030QuestID + GoeUserStatusManager.Instance.SelectSlot, 1);
            PlayerPrefs.Save();
        }
    }
    #endregion
    /// <summary>
    /// Forces the next SetCheckALLAchievementWithStageIDList call to rebuild the full index.
    /// </summary>
    public void ResetInitAchievementWithStageIDList()
    {
        InitAchievementWithStageIDList = false;
    }
    /// <summary>
    /// True only for rows whose condition1 is the limited-time challenge value and when the offset
    /// client time lies within start_date to end_date, both ends included. DateTime.Parse throws if
    /// either date string cannot be parsed.
    /// </summary>
    private bool CheckLimitedTimeOfferTreausreChallengeAchievementID(GoeTableData tdata, int tindex)
    {
        // 限定配信中の宝箱チャレンジ実績条件
        int nCondition = tdata.GetIntFromIndex(tindex, "condition1");
        if (nCondition != LimitedTimeTreasureChallengeCondition)
        {
            return false;
        }

        DateTime currentDatetime = GoeGenericFunction.Instance.GetOffsetNowClientTime();

        long currentUnixTime = 0;
        long startUnixTime = 0;
        long endUnixTime = 0;

        string strStartTime = tdata.GetStringFromIndex(tindex, "start_date");
        string strEndTime = tdata.GetStringFromIndex(tindex, "end_date");

        DateTime startDatetime = DateTime.Parse(strStartTime);
        DateTime endDatetime = DateTime.Parse(strEndTime);

        {
            // All three times become whole seconds since the Unix epoch by integer division, so a
            // current time half a second past the end second still counts as inside.
            startUnixTime = (startDatetime.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
            endUnixTime = (endDatetime.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
            currentUnixTime = (currentDatetime.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
        }

        if (currentUnixTime < startUnixTime || currentUnixTime > endUnixTime)
        {
            return false;
        }
        return true;
    }
}
/// <summary>
/// Holds the enums, PlayerPrefs key prefixes and shared lookups that GoeQuestAchievementManager
/// fills and reads, plus the static Instance accessor.
/// </summary>
public class GoeQuestAchievementManagerParamater : MonoBehaviour 
{
    /// <summary>
    /// Values start at NONE = 0 and are compared with the table's "type" column, so MEMBER is 2 and
    /// STAGE is 4.
    /// </summary>
    public enum ACHIEVEMENT_TYPE
    {
        NONE,
        LEVEL,
        MEMBER,
        SKILL,
        STAGE,
        ITEM,
        MONSTER,
        COIN_TREASURE,
        OTHER,
        SEARCH,
    }

    /// <summary>
    /// Values are compared with the table's condition1 column. CheckQuestNewClearedByCondition
    /// treats All as matching every condition.
    /// </summary>
    public enum QuestAchievementCondition 
    {
        All = -1,
        ItemGetRecipe = 10, // レシピをG個集める
        ItemGetWeapon = 11, // 装備品武器をG個集める
        ItemGetAccse = 12, // 装備品アクセをG個集める
        ItemGetDress = 13, // 装備品ドレスをG個集める
        ItemGetPrincessAccse = 14, // 装備品姫アクセをG個集める
        DefeatMonsterBoss = 101, // EBOSSを倒したシーンから開始
        FirstBattleMonsterMVPBoss = 102, // FBOSSと初戦闘した
        DefeatMonsterMVPBoss = 103, // FBOSSを倒したシーンから開始
        DefeatRareMonsterTimes = 104, // FBOSS以外のレア敵をG体倒したシーンから開始
        ClearAreaAllStage = 201, // 任意のエリアC1のステージをすべてクリア
        ClaerAreaAllStageStart3 = 202, // 任意のエリアの初踏破が3スタであるステージをすべてクリアしたとき
        ClaerStageCount = 203, // 任意のエリアの初踏破が3スタであるステージをすべてクリアしたとき
        ClearAreaAllRank10 = 204, // 任意のエリアの初踏破が3スタであるステージをすべてクリアしたとき
        ClaerAreaAllStageRank10Start3 = 205, // エリア　任意のステージの敵ランク10以上をすべ踏破した時 
        ClearAreaAllRank15 = 206, // エリア　任意のステージの敵ランク15以上をすべ踏破した時
        ClaerAreaAllStageRank15Start3 = 207, // エリア　任意のすべてのステージの敵ランク15以上をすべて踏破した
        BattlePuntTimes = 301, // 宝箱チャレンジにG回参加する
        GetCoinNumber = 401, // 宝箱ＳＰＴを　G点獲得する（累計）
        GetGoldenBoxNumber = 402, // 金箱を　G個獲得する（累計）
        GetGemBoxNumber = 403, // 虹箱を　G個獲得する（累計）
        UserLevel = 500, // プレイヤーＬｖを　G個達成する
        Member1Level = 501, // シンデレラMAXの人数を　G人達成する
        ItemMaxTimes = 601, // 装備品MAXの数を　G個達成する
        UpgradeItemTimes = 602, // シンデレラ装備交換の数を　G回達成する
        UpgradeRareItemStar1 = 603, // レアリティが任意 かつ 覚醒段階初期の　Sの装備品交換を　G個達成する
        UpgradeRareItemStar2 = 604, // レアリティが任意 かつ 覚醒段階＋Ａ２個配置の　Sの装備品交換を　G個達成する
        UpgradeRareItemStar3 = 605, // レアリティが任意 かつ 覚醒段階＋Ｓ１個配置の　Sの装備品交換を　G個達成する
        UpgradeRareItemStar4 = 606, // レアリティが任意 かつ 覚醒段階＋Ｓ１個配置＋Ａ１個配置の　Sの装備品交換を　G個達成する
        UpgradeRareItemStar5 = 607, // レアリティが任意 かつ 覚醒段階＋Ｓ２個配置の　Sの装備品交換を　G個達成する
        UpgradeRareItemStar6 = 608, // レアリティが任意 かつ 覚醒段階＋Ａ３個配置の　Sの装備品交換を　G個達成する
        UpgradeRareItemStar7 = 609, // レアリティが任意 かつ 覚醒段階＋Ｓ３個配置の　Sの装備品交換を　G個達成する
        UpgradeRareItemStar8 = 610, // レアリティが任意 かつ 覚醒段階＋Ｓ２個配置＋Ａ２個配置の　Sの装備品交換を　G個達成する
        SkillLevel1 = 701, // スペシャルスキルのレベルＭＡＸを　G回達成する
        HelpCallTimes = 801, // 助っ人を　G回呼ぶ
        TransMember1Level = 1101, // G人が経験値移行の対象となる
        TransSkillLevel1 = 1301, // G個スペシャルスキル移行対象となる

        StageClear = 250, //ステージクリア
        GetChara = 52, //キャラ獲得（最初のガチャ）
        GetEvolutionSupporter = 60, // 進化サポーターを　G個集める
    }
    /// <summary>
    /// Applied as reported value against table value, so MoreThan means the reported value is
    /// larger.
    /// </summary>
    public enum CompareType
    {
        Equal, MoreThan, LessThan, MoreThanAndEqual, LessThanAndEqual
    }

    /// <summary>
    /// Key prefixes; the save slot number is appended to each before use.
    /// </summary>
    public static string NewQuestIDList = "NewQuestIDList";
    public static string UpdateTo3030QuestID = "UpdateTo3030QuestID";

    /// <summary>
    /// Inventory totals written by CheckGetItemCategory_PossessionNumber, public so other code can
    /// read them.
    /// </summary>
    public int TotalWeaponGetNum;
    public int TotalAccseGetNum;
    public int TotalDressGetNum;
    public int TotalPrincessAccseGetNum;
    public int TotalRecipeGetNum;
    public int TotalEvolutionSupporter;

    /// <summary>
    /// Set once the full stage index is built; cleared by ResetInitAchievementWithStageIDList.
    /// </summary>
    protected bool InitAchievementWithStageIDList = false;

    //静的...他のクラスから参照可能に。
    protected static GoeQuestAchievementManager instance;
    /// <summary>
    /// Stage-clear achievement ids from CheckStageClearAchivementList, read by
    /// CheckStageClearAchivement.
    /// </summary>
    protected List<int> StageClearAchivementIDList = new List<int>();
    /// <summary>
    /// Character-get achievement ids from CheckGetCharaAchivementList, read by
    /// CheckGetCharaAchievement.
    /// </summary>
    protected List<int> GetCharaAchivementIDList = new List<int>();

    /// <summary>
    /// Maps pending achievement id to row index in "mst_achievements". Only uncleared ids are
    /// added, and each one is removed once it is saved as cleared.
    /// </summary>
    protected Dictionary<int, int> CheckAchievementList = new Dictionary<int, int>();
    // エリア内にワールドマップから表示遷移するとき用の、エリア内の紐づいてる実績対象データ ( KEY = StageID,　VALUE = AchievementTablesIndexered )
    public Dictionary<int, List<int>> AchievementWithStageIDList = new Dictionary<int, List<int>>();
    // 上の強化型の、ALLバージョン( KEY = StageID, VALUE = AchievementTablesIndexered )
    public Dictionary<int, List<int>> AllAchievementWithStageIDList = new Dictionary<int, List<int>>();
    /// <summary>
    /// Level-up achievement ids for the user's character type, cleared ones included.
    /// </summary>
    public List<int> LvUpAchievementIDList = new List<int>();
    /// <summary>
    /// Returns null outside play mode. If Awake has not set the instance yet, it falls back to a
    /// FindObjectOfType search and caches the result.
    /// </summary>
    public static GoeQuestAchievementManager Instance
    {
        get
        {
            if (!Application.isPlaying)
            {
                return null;
            }

            if (instance == null)
            {
                instance = FindObjectOfType(typeof(GoeQuestAchievementManager)) as GoeQuestAchievementManager;
            }
            return instance;
        }
    }
}
