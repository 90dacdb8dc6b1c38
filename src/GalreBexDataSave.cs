/*
 * Copies fields from parsed server responses, each a Hashtable keyed by short strings, into the
 * game's shared singletons. GoeUserStatusManager holds the player's persistent values,
 * GoeDynamicStatusManager holds session and screen state, and GoeGenericFunction converts stage,
 * character, item and friend records. Each protected method handles one kind of response and is
 * reached from derived classes. Almost every field is applied only when its key is present, so a
 * missing key leaves the earlier value in place. Some handlers reuse others on the same table:
 * SaveWorldMap runs several stage and popup savers, and SaveStartGameData ends by calling
 * SaveQuestListData.
 */
using UnityEngine;
using System.Collections;

//! データセーブクラス(派生用)
/*! データセーブの実装はこのクラスを派生して実装する */
public class GalreBexDataSave : GalreBexAPI
{

    /// <summary>
    /// Rebuilds the per-slot user names and friend codes from a "slotdata" list. Exactly three
    /// slots are always written, whether the server sends fewer or more entries. Example: a list
    /// with one entry holding name "A" and fcd 7 gives names ["A", "", ""] and friend codes [7, 0,
    /// 0]. When "slotdata" is absent, nothing changes, including the existing friend code list.
    /// </summary>
    protected void SaveSlotData(Hashtable _ht)
    {
        if (_ht.ContainsKey("slotdata"))
        {
            // The list is emptied before the loop appends one code per slot, so after this method
            // it holds three entries in slot order rather than growing across calls.
            GoeDynamicStatusManager.Instance.FriendCodeList.Clear();
            ArrayList slotData_al = (ArrayList)_ht["slotdata"];
            // A null "slotdata" value leaves the count at 0, so all three slots take the
            // empty-slot branch below.
            int dataCount = 0;
            if (slotData_al != null)
            {
                dataCount = slotData_al.Count;
            }

            // The bound 3 is fixed here, independent of the list length. Entries beyond the third
            // are ignored, and missing ones are filled with blanks.
            for (int index = 0; index < 3; ++index)
            {
                if (index < dataCount)
                {
                    // Each entry must be a Hashtable with a string "user_name"; a wrong type makes
                    // the cast throw.
                    Hashtable slotData_ht = (Hashtable)slotData_al[index];
                    GoeUserStatusManager.Instance.setUserName((string)slotData_ht["user_name"], index);
                    if (slotData_ht.ContainsKey("fcd"))
                    {
                        // A slot without "fcd" still appends 0, which keeps each friend code at
                        // the same index as its slot.
                        GoeDynamicStatusManager.Instance.FriendCodeList.Add((int)slotData_ht["fcd"]);
                    }
                    else
                    {
                        GoeDynamicStatusManager.Instance.FriendCodeList.Add(0);
                    }

                }
                else
                {
                    // Slots with no server entry are cleared to an empty name and code 0, so names
                    // left from a previous login do not linger.
                    GoeUserStatusManager.Instance.setUserName(string.Empty, index);
                    GoeDynamicStatusManager.Instance.FriendCodeList.Add(0);
                }
            }
        }
    }

    /// <summary>
    /// Sets DeleateCharaData from the login reply's error code, so that later screens can act on
    /// it.
    /// </summary>
    protected void SaveLogin(Hashtable _ht)
    {
        // The flag is reset before anything else. A reply without "errcode" therefore clears a
        // flag left from an earlier login instead of keeping it.
        GoeDynamicStatusManager.Instance.DeleateCharaData = false;
        if (_ht.ContainsKey("errcode"))
        {
            // The code must arrive as a boxed int; any other boxed type makes the unboxing cast
            // throw.
            int errorCode = (int)_ht["errcode"];
            if (errorCode == 10000099) { // 相棒の削除注意のエラー処理
                GoeDynamicStatusManager.Instance.DeleateCharaData = true;
            }
            else
            {
                // Every error code other than the one tested above leaves the flag false.
                GoeDynamicStatusManager.Instance.DeleateCharaData = false;
            }
        }
    }
    
    /// <summary>
    /// Applies the full player snapshot returned when a game session starts: currencies, tickets,
    /// profile, stages, characters, items, skills, tutorials, friends and quests. Each field is
    /// written only if its key exists. After that, the locally counted tap and invite counters are
    /// zeroed and the server time and material points are stored.
    /// </summary>
    protected void SaveStartGameData(Hashtable _ht)
    {
        if (_ht.ContainsKey("coin")){
            // A boxed value can be unboxed only to its exact type. The runtime type therefore
            // decides between the int and long casts; SaveGold takes the long either way.
            if (_ht["coin"].GetType() == typeof(int))
            {
                int tempCoin = (int)_ht["coin"];
                GoeUserStatusManager.Instance.SaveGold(tempCoin);
            }
            else
            {
                GoeUserStatusManager.Instance.SaveGold((long)_ht["coin"]);
            }
        }
        if (_ht.ContainsKey("cticket")){
            GoeUserStatusManager.Instance.saveContinueTicket((int)_ht["cticket"]);
        }
        if (_ht.ContainsKey("charged_ticket")){
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        if (_ht.ContainsKey("gticket"))
        {
            GoeUserStatusManager.Instance.saveGoldTicket((int)_ht["gticket"]);
        }
        if (_ht.ContainsKey("nticket")){
            GoeUserStatusManager.Instance.saveNavigatingTicket((int)_ht["nticket"]);
        }
        if(_ht.ContainsKey("friend_point")){
            GoeUserStatusManager.Instance.SaveFriendPoint((int)_ht["friend_point"]);
        }
        if(_ht.ContainsKey("title_name_id")){
            GoeUserStatusManager.Instance.SetTitleNameID((int)_ht["title_name_id"]);
        }
        if (_ht.ContainsKey("friend_cd"))
        {
            GoeUserStatusManager.Instance.SetFriendCode((int)_ht["friend_cd"]);
        }
        if (_ht.ContainsKey("twitter_screen_name")) {
            // Only the screen name comes from the server. The other two arguments are passed as
            // empty strings.
            GoeUserStatusManager.Instance.SetMyTwitterData(string.Empty, string.Empty, (string)_ht["twitter_screen_name"]);
        }
        if (_ht.ContainsKey("facebook_name")) {
            // As above, only the display name is filled and the first argument is passed empty.
            GoeUserStatusManager.Instance.SetMyFaceBookData(string.Empty,(string)_ht["facebook_name"]);
        }
        if (_ht.ContainsKey("title_name_id_list")) {
            GoeUserStatusManager.Instance.SetTitleNameList((ArrayList)_ht["title_name_id_list"]);
        }
        if (_ht.ContainsKey("stage_data")){
            GoeGenericFunction.Instance.SetStageStatusStr((ArrayList)_ht["stage_data"]);
        }
        if (_ht.ContainsKey("chara_data"))
        {
            GoeGenericFunction.Instance.SetCharacterData((Hashtable)_ht["chara_data"]);
        }
        if (_ht.ContainsKey("item_data"))
        {
            GoeGenericFunction.Instance.SetItemData((ArrayList)_ht["item_data"]);
        }
        if (_ht.ContainsKey("npc_data"))
        {
            GoeGenericFunction.Instance.SetNPCWeaponInfo((ArrayList)_ht["npc_data"]);
        }
        if (_ht.ContainsKey("skill_level")) {
            GoeUserStatusManager.Instance.SetSkillLevel((ArrayList)_ht["skill_level"]);
        }
        if (_ht.ContainsKey("skill_levelt")) {
            GoeUserStatusManager.Instance.SetTSkillLevel((ArrayList)_ht["skill_levelt"]);
        }
        if (_ht.ContainsKey("tutorial_data")){
            GoeUserStatusManager.Instance.SetTutorialsListAll((string)_ht["tutorial_data"]);
        }
        if (_ht.ContainsKey("ticket_data")) {
            GoeDynamicStatusManager.Instance.SlotData.SetTicketList((ArrayList)_ht["ticket_data"]);
        }
        if (_ht.ContainsKey("ticket_bonus_campaign_id"))
        {
            // The campaign ID is stored before CheckTicketCampain runs, so the check sees the
            // value from this reply.
            GoeDynamicStatusManager.Instance.TicketCampaignID = (int)_ht["ticket_bonus_campaign_id"];
            GoeDynamicStatusManager.Instance.CheckTicketCampain();
        }
        if (_ht.ContainsKey("friend_data"))
        {
            // A null list skips the update and keeps the current friends. An empty list still
            // calls SetAllFriendData, with no entries.
            ArrayList friendList = (ArrayList)_ht["friend_data"];
            if (friendList != null)
            {
                ArrayList tempfrendList = new ArrayList();
                // Each raw Hashtable is converted into a FriendStatusStr in the same order, and
                // the whole converted list is handed over in one call.
                for (int idx = 0; idx < friendList.Count; ++idx)
                {
                    GoeFriendStatusClass.FriendStatusStr friendStatStr = GoeGenericFunction.Instance.SetFriendStatusStr((Hashtable)friendList[idx]);
                    tempfrendList.Add(friendStatStr);
                }
                GoeUserStatusManager.Instance.SetAllFriendData(tempfrendList);
            }
        }
        if (_ht.ContainsKey("ratio_coin"))
        {
            GoeGenericFunction.Instance.SetNormalStageCoinRatio((string)_ht["ratio_coin"]);
        }
        // Quest data comes in the same table, so SaveQuestListData reads it here, together with
        // its post-ID keys.
        SaveQuestListData(_ht);
        // The tap, invite and banner counters are reset only when they are non-zero. Each reset
        // runs every time a session starts, whatever keys the reply contains.
        if (GoeUserStatusManager.Instance.GetTapMoreNum() != 0)
        {
            GoeUserStatusManager.Instance.ResetTapMoreNum();
        }
        if (GoeUserStatusManager.Instance.GetSNSInviteNum() != 0) {
            GoeUserStatusManager.Instance.ResetSNSInviteNum();
        }
        // The title banner counter is reset if either banner type has recorded taps.
        if (GoeUserStatusManager.Instance.GetTapTitleBannerNum((int)BriterenDefine.TITLE_BANNER_TYPE.BANNER_TYPE_1).Count != 0 
            || GoeUserStatusManager.Instance.GetTapTitleBannerNum((int)BriterenDefine.TITLE_BANNER_TYPE.BANNER_TYPE_2).Count != 0)
        {
            GoeUserStatusManager.Instance.ResetTapTitleBannerNum();
        }
        // The battle banner counter uses the same either-type test as the title banner counter.
        if (GoeUserStatusManager.Instance.GetTapBattleBannerNum((int)BriterenDefine.TITLE_BANNER_TYPE.BANNER_TYPE_1).Count != 0 
            || GoeUserStatusManager.Instance.GetTapBattleBannerNum((int)BriterenDefine.TITLE_BANNER_TYPE.BANNER_TYPE_2).Count != 0)
        {
            GoeUserStatusManager.Instance.ResetTapBattleBannerNum();
        }
        if (_ht.ContainsKey("nst"))
        {
            // The server time is kept as the raw string from the reply; no parsing happens here.
            GoeDynamicStatusManager.Instance.NowServerTime = (string)_ht["nst"];
        }
        if (_ht.ContainsKey("mp"))
        {
            // Material points use the same int-or-long type test as coins.
            if (_ht["mp"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SaveMaterialPoint((int)_ht["mp"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SaveMaterialPoint((long)_ht["mp"]);
            }
        }
        if (_ht.ContainsKey("ep")) {
            GoeUserStatusManager.Instance.SetPoolEXP((ArrayList)_ht["ep"]);
        }
    }

    /// <summary>
    /// On a restart, only the stage progress list is refreshed; every other player value keeps its
    /// current state.
    /// </summary>
    protected void SaveReStartGameData(Hashtable _ht)
    {
        if (_ht.ContainsKey("stage_data")) {
            GoeGenericFunction.Instance.SetStageStatusStr((ArrayList)_ht["stage_data"]);
        }
    }

    /// <summary>
    /// Stores stage-related lists for the world map: event stages, boss entries, rankings, slot
    /// data and total friend point.
    /// </summary>
    protected void SaveStageInfo(Hashtable _ht)
    {
        // イベントステージ
        if (_ht.ContainsKey("stage_event_data")) {
            // The list is stored first, and the stored reference is what goes to
            // SetEventStageStatusStr, so both refer to the same ArrayList.
            GoeDynamicStatusManager.Instance.StageEventData = (ArrayList)_ht["stage_event_data"];
            GoeGenericFunction.Instance.SetEventStageStatusStr(GoeDynamicStatusManager.Instance.StageEventData);
        }
        // Guerrilla Boss
        if (_ht.ContainsKey("entry_mvpboss"))
        {
            GoeDynamicStatusManager.Instance.EntryMVPBoass = (ArrayList)_ht["entry_mvpboss"];
        }
        // ランキング情報
        if (_ht.ContainsKey("ranking_data")) {
            GoeDynamicStatusManager.Instance.StageRanking = (ArrayList)_ht["ranking_data"];
            // The score report runs only when a reply carries "ranking_data", after StageRanking
            // has been replaced.
            GoeGooglePlayGameServiceManager.Instance.ReportScore();
        }
        // Guerrilla Bossのランキング情報
        if (_ht.ContainsKey("ranking_data_mvp"))
        {
            GoeDynamicStatusManager.Instance.StageRankingMVP = (ArrayList)_ht["ranking_data_mvp"];
        }
        if (_ht.ContainsKey("slot_data"))
        {
            object slotData_obj = _ht["slot_data"];
            // The slot value is passed as an untyped object; SlotData.Init decides how to read it.
            GoeDynamicStatusManager.Instance.SlotData.Init(slotData_obj);
        }
        if (_ht.ContainsKey("total_friend_point")) {
            // The server sends "total_friend_point", and its value is written into
            // TotalFriendRequstCount.
            GoeDynamicStatusManager.Instance.TotalFriendRequstCount = (int)_ht["total_friend_point"];
        }
    }

    protected void SaveStageDetail(Hashtable _ht)
    {
        // ボーナス情報
        if (_ht.ContainsKey("bonus_power")) {
            // The list replaces BonusPowerList only when the key exists; otherwise the previous
            // bonuses stay.
            GoeDynamicStatusManager.Instance.BonusPowerList = (ArrayList)_ht["bonus_power"];
        }
    }

    /// <summary>
    /// Replaces the whole friend list the same way SaveStartGameData does, and also stores the raw
    /// "result_list" for the friend screen.
    /// </summary>
    protected void SaveFriendData(Hashtable _ht)
    {
        if (_ht.ContainsKey("friend_data")){
            ArrayList friendList = (ArrayList)_ht["friend_data"];
            if (friendList != null)
            {
                ArrayList tempfrendList = new ArrayList();
                for (int idx = 0; idx < friendList.Count; ++idx)
                {
                    GoeFriendStatusClass.FriendStatusStr friendStatStr = GoeGenericFunction.Instance.SetFriendStatusStr((Hashtable)friendList[idx]);
                    tempfrendList.Add(friendStatStr);
                }
                GoeUserStatusManager.Instance.SetAllFriendData(tempfrendList);
            }
       }
        if (_ht.ContainsKey("result_list"))
        {
            GoeDynamicStatusManager.Instance.FriendResultList = (ArrayList)_ht["result_list"];
        }
    }

    /// <summary>
    /// Both this method and SaveFaceBookFriend read the same "keri2notuser_lists" key. The caller
    /// picks the handler, and with it which field receives the IDs.
    /// </summary>
    protected void SaveMutualFollower(Hashtable _ht)
    {
        // 相互フォロワー
        // 内容を変更
        if (_ht.ContainsKey("keri2notuser_lists")) {
            GoeDynamicStatusManager.Instance.MutualFollowerID = (ArrayList)_ht["keri2notuser_lists"];
        }
    }

    protected void SaveFaceBookFriend(Hashtable _ht)
    {
        // FaceBookフレンド
        // 内容を変更
        if (_ht.ContainsKey("keri2notuser_lists")) {
            // Same key as in SaveMutualFollower, stored into FaceBookFriendID instead.
            GoeDynamicStatusManager.Instance.FaceBookFriendID = (ArrayList)_ht["keri2notuser_lists"];
        }
    }
    /// <summary>
    /// Records the outcome of a friend-code search. SearchResult is 0 for none and 1 for found, and
    /// SearchFriendData holds the match.
    /// </summary>
    protected void SaveSearchFriendcd(Hashtable _ht)
    {
        // The result is reset before checking the reply. A missing key, a null list or an empty
        // list all leave it at 0.
        GoeDynamicStatusManager.Instance.SearchResult = 0;
        if (_ht.ContainsKey("friend_data")){
            ArrayList friendList = (ArrayList)_ht["friend_data"];
            if (friendList != null)
            {
                if (friendList.Count > 0)
                {
                    GoeDynamicStatusManager.Instance.SearchResult = 1;
                    // Only the first entry is used; any further matches in the list are ignored.
                    GoeFriendStatusClass.FriendStatusStr friendStatStr = GoeGenericFunction.Instance.SetFriendStatusStr((Hashtable)friendList[0]);
                    // SearchFriendData is assigned only on a hit. After a miss it keeps the match
                    // from an earlier search, so readers should check SearchResult first.
                    GoeDynamicStatusManager.Instance.SearchFriendData = friendStatStr;
                }
            }
        }
    }

    protected void SaveFriendRequest(Hashtable _ht)
    {
        if (_ht.ContainsKey("request_sucsses"))
        {
            // RequestResult changes only when the key exists, so a reply without it keeps the
            // previous result.
            GoeDynamicStatusManager.Instance.RequestResult = (int)_ht["request_sucsses"];
        }
        if (_ht.ContainsKey("friend_data"))
        {
            ArrayList friendList = (ArrayList)_ht["friend_data"];
            if (friendList != null)
            {
                if (friendList.Count > 0)
                {
                    GoeFriendStatusClass.FriendStatusStr friendStatStr = GoeGenericFunction.Instance.SetFriendStatusStr((Hashtable)friendList[0]);
                    // Only the first friend entry is applied, through SetFriendData for a single
                    // friend, rather than replacing the whole list.
                    GoeUserStatusManager.Instance.SetFriendData(friendStatStr);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the helper list used on stage selection; it is also called from SaveWorldMap.
    /// </summary>
    protected void SaveHelperList(Hashtable _ht)
    {
        // 協力者一覧
        if (_ht.ContainsKey("helperlist"))
        {
            GoeDynamicStatusManager.Instance.HelperList = (ArrayList)_ht["helperlist"];
        }
    }

    /// <summary>
    /// Stores the raw "mejpsh" list without conversion; SaveWorldMap calls this as well.
    /// </summary>
    protected void SaveMejpsh(Hashtable _ht)
    {
        // 道具効果Hash
        // 内容を変更
        if (_ht.ContainsKey("mejpsh"))
        {
            GoeDynamicStatusManager.Instance.Mejpsh = (ArrayList)_ht["mejpsh"];
        }
    }

    /// <summary>
    /// The planning hash is stored as received; battle code reads it from BattleData.
    /// </summary>
    protected void SaveBattlePlanning(Hashtable _ht)
    {
        if (_ht.ContainsKey("battle_planning"))
        {
            GoeDynamicStatusManager.Instance.BattleData.BattlePlanningHash = (Hashtable)_ht["battle_planning"];
        }
    }

    /// <summary>
    /// The recovery reply's hash is written into the same BattlePlanningHash field that
    /// SaveBattlePlanning uses.
    /// </summary>
    protected void SaveBattleRecovery(Hashtable _ht)
    {
        if (_ht.ContainsKey("battle_recovery"))
        {
            GoeDynamicStatusManager.Instance.BattleData.BattlePlanningHash = (Hashtable)_ht["battle_recovery"];
        }
    }

    /// <summary>
    /// Stores the battle result hash, then applies the parts of it that change persistent player
    /// state: tutorials, achievements, stage time and pooled experience.
    /// </summary>
    protected void SaveBattleResult(Hashtable _ht)
    {
        if (_ht.ContainsKey("battle_result"))
        {
            GoeDynamicStatusManager.Instance.BattleData.BattleResultHash = (Hashtable)_ht["battle_result"];
            // The optional fields are read back from the stored hash, which is the same object as
            // the "battle_result" value.
            if (GoeDynamicStatusManager.Instance.BattleData.BattleResultHash.ContainsKey("tutorial_data"))
            {
                string tutorial = (string)GoeDynamicStatusManager.Instance.BattleData.BattleResultHash["tutorial_data"];
                GoeUserStatusManager.Instance.SetTutorialsListAll(tutorial);
            }
            if (GoeDynamicStatusManager.Instance.BattleData.BattleResultHash.ContainsKey("cal"))
            {
                // Only the presence of "cal" is tested here; SetBattleClearAcievement reads its
                // data on its own.
                GoeDynamicStatusManager.Instance.SetBattleClearAcievement();
            }
            //ステージ残り時間保存
            if (GoeDynamicStatusManager.Instance.BattleData.BattleResultHash.ContainsKey("used_time") && GoeDynamicStatusManager.Instance.BattleData.BattleResultHash.ContainsKey("penalty_time"))
            {
                // The stage time is saved only when both values are present, because
                // SetLimitStageTime takes them together.
                GoeUserStatusManager.Instance.SetLimitStageTime((int)GoeDynamicStatusManager.Instance.BattleData.BattleResultHash["used_time"], (int)GoeDynamicStatusManager.Instance.BattleData.BattleResultHash["penalty_time"]);
            }

            // ep
            if (GoeDynamicStatusManager.Instance.BattleData.BattleResultHash.ContainsKey("ep")) {
                GoeUserStatusManager.Instance.SetPoolEXP((ArrayList)GoeDynamicStatusManager.Instance.BattleData.BattleResultHash["ep"]);
            }
        }
    }

    /// <summary>
    /// Applies the ticket, coin and stage-time values returned when a battle is abandoned. Each key
    /// is optional.
    /// </summary>
    protected void SaveBattleAbort(Hashtable _ht)
    {
        // コンティニューチケット
        if (_ht.ContainsKey("cticket")){
            GoeUserStatusManager.Instance.saveContinueTicket((int)_ht["cticket"]);
        }
        // 課金チケット
        if (_ht.ContainsKey("charged_ticket")){
            int num = (int)_ht["charged_ticket"];
            GoeUserStatusManager.Instance.saveTicket(true, num);
        }
        // ナビチケット
        if (_ht.ContainsKey("nticket")){
            int num = (int)_ht["nticket"];
            GoeUserStatusManager.Instance.saveNavigatingTicket(num);
        }
        // コイン
        if (_ht.ContainsKey("coin")){
            // The coin is widened to long on both paths, so SaveGold is called once whichever
            // boxed type arrived.
            long tempCoin = 0;
            if (_ht["coin"].GetType() == typeof(int))
            {
                tempCoin = (int)_ht["coin"];
            }
            else
            {
                tempCoin = (long)_ht["coin"];
            }
            GoeUserStatusManager.Instance.SaveGold(tempCoin);
        }
        //ステージ残り時間保存
        if (_ht.ContainsKey("used_time") && _ht.ContainsKey("penalty_time"))
        {
            GoeUserStatusManager.Instance.SetLimitStageTime((int)_ht["used_time"], (int)_ht["penalty_time"]);
        }
    }

    /// <summary>
    /// Handles the news list and the rewards that come with it. The first fetch replaces the list;
    /// later fetches append pages to it. Ticket, point, item, coin and medal fields are applied as
    /// in the other handlers.
    /// </summary>
    protected void SaveNewsList(Hashtable _ht)
    {
        if (_ht.ContainsKey("news_info"))
        {
            // FirstGetNewsList marks the first fetch. It is cleared here, so every later reply
            // takes the append branch until other code sets the flag again.
            if (GoeDynamicStatusManager.Instance.FirstGetNewsList)
            {
                GoeDynamicStatusManager.Instance.FirstGetNewsList = false;
                // On the first fetch, the list is replaced even when the reply's value is null or
                // empty.
                GoeDynamicStatusManager.Instance.InfoList = (ArrayList)_ht["news_info"];
            }
            else
            {
                ArrayList news_info = (ArrayList)_ht["news_info"];
                if ((news_info != null) && (news_info.Count > 0))
                {
                    // Later pages are appended only when non-empty. Example: a first fetch of 10
                    // items and then a page of 5 gives 15 entries; an empty page leaves 15.
                    GoeDynamicStatusManager.Instance.InfoList.AddRange(news_info);
                }
            }
        }
        if (_ht.ContainsKey("cticket")) {
            GoeUserStatusManager.Instance.saveContinueTicket((int)_ht["cticket"]);
        }
        if (_ht.ContainsKey("charged_ticket")){
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        if (_ht.ContainsKey("friend_point")) {
            GoeUserStatusManager.Instance.SaveFriendPoint((int)_ht["friend_point"]);
        }
        if (_ht.ContainsKey("gticket"))
        {
            GoeUserStatusManager.Instance.saveGoldTicket((int)_ht["gticket"]);
        }
        if (_ht.ContainsKey("nticket")) {
            GoeUserStatusManager.Instance.saveNavigatingTicket((int)_ht["nticket"]);
        }
        if (_ht.ContainsKey("item")){
            // The new-item list is rebuilt from this reply alone, so IDs from earlier replies do
            // not carry over.
            GoeDynamicStatusManager.Instance.GetInfoNewItemList.Clear();
            ArrayList itemList_al = (ArrayList)_ht["item"];
            GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
            // Each element must be a Hashtable, because foreach casts it; "item_id" must be a
            // boxed int.
            foreach (Hashtable itemData_ht in itemList_al){
                int itemID = (int)itemData_ht["item_id"];
                bool isNewItem = GoeGenericFunction.Instance.SetGetItemInfoForGetNewsList(itemData_ht);
                // Only items for which SetGetItemInfoForGetNewsList returns true are recorded as
                // new. Every item still goes through that call.
                if (isNewItem){
                    GoeDynamicStatusManager.Instance.GetInfoNewItemList.Add(itemID);
                }
            }
        }
        if (_ht.ContainsKey("min_friend_req_news_id"))
        {
            // Stores "min_friend_req_news_id" through SetOldNewsID.
            GoeUserStatusManager.Instance.SetOldNewsID((int)_ht["min_friend_req_news_id"]);
        }
        if (_ht.ContainsKey("coin")){
            if (_ht["coin"].GetType() == typeof(int))
            {
                int tempCoin = (int)_ht["coin"];
                GoeUserStatusManager.Instance.SaveGold(tempCoin);
            }
            else
            {
                GoeUserStatusManager.Instance.SaveGold((long)_ht["coin"]);
            }
        }
        // カジノ用メダル
        if (_ht.ContainsKey("ml"))
        {
            // Casino medals use the same int-or-long type test as coins.
            if (_ht["ml"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((int)_ht["ml"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((long)_ht["ml"]);
            }
        }
    }

    /// <summary>
    /// Here "friend_data" is a single Hashtable, not a list as in the other friend replies, and it
    /// updates just that one friend.
    /// </summary>
    protected void SaveApprovalFriendRequest(Hashtable _ht)
    {
        if (_ht.ContainsKey("friend_data"))
        {
            GoeFriendStatusClass.FriendStatusStr friendStatStr = GoeGenericFunction.Instance.SetFriendStatusStr((Hashtable)_ht["friend_data"]);
            GoeUserStatusManager.Instance.SetFriendData(friendStatStr);
        }
    }

    /// <summary>
    /// After an equipment change, refreshes the character data and the tutorial progress.
    /// </summary>
    protected void SaveChangeUserEquip(Hashtable _ht)
    {
        if (_ht.ContainsKey("chara_info")){
            GoeGenericFunction.Instance.SetCharacterData((Hashtable)_ht["chara_info"]);
        }
        if (_ht.ContainsKey("tutorial_data")){
            GoeUserStatusManager.Instance.SetTutorialsListAll((string)_ht["tutorial_data"]);
        }
    }

    protected void SaveHireNPC(Hashtable _ht)
    {
        // Hiring an NPC reports the gold left afterwards as "after_gold", which is saved the same
        // way as "coin".
        if (_ht.ContainsKey("after_gold"))
        {
            if (_ht["after_gold"].GetType() == typeof(int))
            {
                int tempCoin = (int)_ht["after_gold"];
                GoeUserStatusManager.Instance.SaveGold(tempCoin);
            }
            else
            {
                GoeUserStatusManager.Instance.SaveGold((long)_ht["after_gold"]);
            }
        }

        if (_ht.ContainsKey("item_data"))
        {
            ArrayList itemList_al = (ArrayList)_ht["item_data"];
            GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
            // Each element of "item_data" must be a Hashtable and is applied through
            // SetGetItemInfo in order.
            for (int i = 0; i < itemList_al.Count; ++i)
            {
                Hashtable itemData_ht = (Hashtable)itemList_al[i];
                GoeGenericFunction.Instance.SetGetItemInfo(itemData_ht);
            }
        }
        if (_ht.ContainsKey("npc_data"))
        {
            GoeGenericFunction.Instance.SetNPCWeaponInfo((ArrayList)_ht["npc_data"]);
        }
    }

    /// <summary>
    /// Saves the gold left and the new skill levels after learning a skill.
    /// </summary>
    protected void SaveLearnSkill(Hashtable _ht)
    {
        if (_ht.ContainsKey("after_gold"))
        {
            if (_ht["after_gold"].GetType() == typeof(int))
            {
                int tempCoin = (int)_ht["after_gold"];
                GoeUserStatusManager.Instance.SaveGold(tempCoin);
            }
            else
            {
                GoeUserStatusManager.Instance.SaveGold((long)_ht["after_gold"]);
            }
        }
        
        if (_ht.ContainsKey("skill_level")) {
            GoeUserStatusManager.Instance.SetSkillLevel((ArrayList)_ht["skill_level"]);
        }
        if (_ht.ContainsKey("skill_levelt")) {
            GoeUserStatusManager.Instance.SetTSkillLevel((ArrayList)_ht["skill_levelt"]);
        }
        // バトルに影響するので、アップデートする
        if (NorvaLixManager.Instance != null) NorvaLixManager.Instance.UpdatePlayerSkillLevel();
    }

    /// <summary>
    /// Routes a ranking reply to one of four holders chosen by the connection type. A holder is
    /// created on first use and then updated in place. Only the overall ranking passes true as the
    /// second argument to SaveRankingListData. Any other type returns without changes.
    /// </summary>
    protected void SaveRankingListData(Hashtable _ht, GalreBex.ConnectType type)
    {
        if (type == GalreBex.ConnectType.GetRankingOverAll)
        {
            if(GoeDynamicStatusManager.Instance.rankingOverAllData == null)
            {
                GoeDynamicStatusManager.Instance.rankingOverAllData = new RankingListData();
            }
            // The table is passed by ref, so SaveRankingListData could replace the caller's
            // variable; this method does not use _ht afterwards.
            GoeDynamicStatusManager.Instance.rankingOverAllData.SaveRankingListData(ref _ht, true);
        }
        else if(type == GalreBex.ConnectType.GetRankingOverAllFriendList)
        {
            if(GoeDynamicStatusManager.Instance.rankingOverAllFriendData == null)
            {
                GoeDynamicStatusManager.Instance.rankingOverAllFriendData = new RankingListData();
            }
            GoeDynamicStatusManager.Instance.rankingOverAllFriendData.SaveRankingListData(ref _ht, false);
        }
        else if(type == GalreBex.ConnectType.GetRankingMVP)
        {
            if(GoeDynamicStatusManager.Instance.rankingMvpData == null)
            {
                GoeDynamicStatusManager.Instance.rankingMvpData = new RankingListData();
            }
            GoeDynamicStatusManager.Instance.rankingMvpData.SaveRankingListData(ref _ht, false);
        }
        else if(type == GalreBex.ConnectType.GetRankingMVPFriendList)
        {
            if(GoeDynamicStatusManager.Instance.rankingMvpFriendData == null)
            {
                GoeDynamicStatusManager.Instance.rankingMvpFriendData = new RankingListData();
            }
            GoeDynamicStatusManager.Instance.rankingMvpFriendData.SaveRankingListData(ref _ht, false);
        }
        else
        {
            return;
        }
    }

    // 期間限定ランキングのデータをランキングIDごとに保存
    protected void SaveLimitRankingListData(Hashtable _ht, GalreBex.ConnectType type)
    {
        if (type == GalreBex.ConnectType.GetLimitRankingDataAll)
        {
            var rankingID = GoeDynamicStatusManager.Instance.PostRankigDataID;
            LimitRankingListData rankingData;
            // An existing entry is reused and updated in place. A missing one is created, filled,
            // and then stored.
            if (GoeDynamicStatusManager.Instance.LimitRankingDataAll.ContainsKey(rankingID))
            {
                rankingData = GoeDynamicStatusManager.Instance.LimitRankingDataAll[rankingID];
            }
            else
            {
                rankingData = new LimitRankingListData();
            }
            rankingData.SaveRankingListData(ref _ht);
            // Writing through the indexer inserts the new entry, or reassigns the same reference
            // when the entry already existed.
            GoeDynamicStatusManager.Instance.LimitRankingDataAll[rankingID] = rankingData;
        }
        else if (type == GalreBex.ConnectType.GetLimitRankingDataFriend)
        {
            var rankingID = GoeDynamicStatusManager.Instance.PostRankigDataID;
            LimitRankingListData rankingData;
            if (GoeDynamicStatusManager.Instance.LimitRankingDataFriend.ContainsKey(rankingID))
            {
                rankingData = GoeDynamicStatusManager.Instance.LimitRankingDataFriend[rankingID];
            }
            else
            {
                rankingData = new LimitRankingListData();
            }
            rankingData.SaveRankingListData(ref _ht);
            // Friend rankings are kept in a dictionary separate from the overall ones, under the
            // same ID.
            GoeDynamicStatusManager.Instance.LimitRankingDataFriend[rankingID] = rankingData;
        }
    }

    // 進化進化素材合成後の結果画面に表示するデータのセット
    protected void SaveUpgradeResultData(Hashtable _ht)
    {
        // Character data is applied before the upgrade result is saved, so both hold values from
        // the same reply.
        if(_ht.ContainsKey("chara_info"))
        {
            GoeGenericFunction.Instance.SetCharacterData((Hashtable)_ht["chara_info"]);
        }
        if(_ht.ContainsKey("cal"))
        {
            // The whole table goes to SetMixedClearAcievement, which reads "cal" itself.
            GoeDynamicStatusManager.Instance.SetMixedClearAcievement(_ht);
        }
        if(_ht.ContainsKey("ep"))
        {
            GoeUserStatusManager.Instance.SetPoolEXP((ArrayList)_ht["ep"]);
        }
        // コンティニューチケット
        if(_ht.ContainsKey("cticket")){
            GoeUserStatusManager.Instance.saveContinueTicket((int)_ht["cticket"]);
        }
        // 課金チケット
        if(_ht.ContainsKey("charged_ticket")){
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        // 相棒ポイント
        if(_ht.ContainsKey("friend_point")) {
            GoeUserStatusManager.Instance.SaveFriendPoint((int)_ht["friend_point"]);
        }
        // 推し勧誘チケット
        if(_ht.ContainsKey("gticket"))
        {
            GoeUserStatusManager.Instance.saveGoldTicket((int)_ht["gticket"]);
        }
        // ナビチケット
        if(_ht.ContainsKey("nticket")) {
            GoeUserStatusManager.Instance.saveNavigatingTicket((int)_ht["nticket"]);
        }

        // The result holder is created only once and then reused; SaveUpgradeResultData fills it
        // from this reply.
        if (GoeDynamicStatusManager.Instance.upgradeResultData == null)
        {
            GoeDynamicStatusManager.Instance.upgradeResultData = new UpgradeResultData();
        }
        GoeDynamicStatusManager.Instance.upgradeResultData.SaveUpgradeResultData(ref _ht);
    }

    /// <summary>
    /// Each call discards the previous tempUserStatusData and fills a new UserStatusData from this
    /// reply.
    /// </summary>
    protected void SaveUserStatus(Hashtable _ht)
    {
        if (GoeDynamicStatusManager.Instance.tempUserStatusData != null)
        {
            GoeDynamicStatusManager.Instance.tempUserStatusData = null;
        }
        GoeDynamicStatusManager.Instance.tempUserStatusData = new UserStatusData();
        GoeDynamicStatusManager.Instance.tempUserStatusData.SaveUserStatusData(ref _ht);
    }

    /// <summary>
    /// Lazily creates the quest list holder and fills it from the table. It then stores the lists
    /// of quest IDs already posted to each social service. SaveStartGameData reaches this method
    /// too.
    /// </summary>
    protected void SaveQuestListData(Hashtable _ht)
    {
        if (GoeDynamicStatusManager.Instance.questListData == null)
            GoeDynamicStatusManager.Instance.questListData = new QuestListData();
        GoeDynamicStatusManager.Instance.questListData.SaveQuestListData(ref _ht);
        // ポスト済みクエストID取得
        if (_ht.ContainsKey("tw_post_quest_ids")) {
            GoeUserStatusManager.Instance.SetPostTwitterQuestID((ArrayList)_ht["tw_post_quest_ids"]);
        }
        if (_ht.ContainsKey("fb_post_quest_ids")) {
            GoeUserStatusManager.Instance.SetPostFaceBookQuestID((ArrayList)_ht["fb_post_quest_ids"]);
        }
    }

    /// <summary>
    /// After a sale, saves the remaining gold and material points and sets each sold item's new
    /// count.
    /// </summary>
    protected void SaveSellItem(Hashtable _ht)
    {
        if (_ht.ContainsKey("after_gold"))
        {
            if(_ht["after_gold"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SaveGold((int)_ht["after_gold"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SaveGold((long)_ht["after_gold"]);
            }
        }

        if(_ht.ContainsKey("after_point")) {
            // "after_point" is stored through SaveMaterialPoint with the same int-or-long test
            // used for coins.
            if(_ht["after_point"].GetType() == typeof(int)) {
                GoeUserStatusManager.Instance.SaveMaterialPoint((int)_ht["after_point"]);
            } else {
                GoeUserStatusManager.Instance.SaveMaterialPoint((long)_ht["after_point"]);
            }
        }

        if (_ht.ContainsKey("item_data"))
        {
            ArrayList itemlist = (ArrayList)_ht["item_data"];
            foreach (Hashtable ht in itemlist)
            {
                // Each entry must hold boxed int "item_id" and "item_num"; the count is set
                // directly, not added.
                GoeUserStatusManager.Instance.SetItemNumInfo((int)ht["item_id"], (int)ht["item_num"]);
            }
        }
    }

    /// <summary>
    /// Replaces the whole friend list. The conversion matches SaveFriendData, but "result_list" is
    /// not read here.
    /// </summary>
    protected void SaveFriendList(Hashtable _ht)
    {
        if (_ht.ContainsKey("friend_data")){
            ArrayList friendList = (ArrayList)_ht["friend_data"];
            if (friendList != null)
            {
                ArrayList tempfrendList = new ArrayList();
                for (int idx = 0; idx < friendList.Count; ++idx)
                {
                    GoeFriendStatusClass.FriendStatusStr friendStatStr = GoeGenericFunction.Instance.SetFriendStatusStr((Hashtable)friendList[idx]);
                    tempfrendList.Add(friendStatStr);
                }
                GoeUserStatusManager.Instance.SetAllFriendData(tempfrendList);
            }
        }        
    }

    protected void SaveSlotView(Hashtable _ht)
    {
        // Logs the handler name before any data is applied.
        GoeLogManager.Instance.Log("SaveSlotView()");
        if (_ht.ContainsKey("slot_data"))
        {
            object slotData_obj = _ht["slot_data"];
            // Passes the raw "slot_data" value to Init, the same step SaveStageInfo performs.
            GoeDynamicStatusManager.Instance.SlotData.Init(slotData_obj);
        }
    }

    protected void SaveSlotRun(Hashtable _ht)
    {
        GoeLogManager.Instance.Log("SaveSlotRun()");

        if (_ht.ContainsKey("slot_data"))
        {
            Hashtable slotData_ht = (Hashtable)_ht["slot_data"];
            // The spin result replaces SlotResultData as a Hashtable. Unlike the view reply, it
            // does not go through Init.
            GoeDynamicStatusManager.Instance.SlotData.SlotResultData = slotData_ht;
        }

        if (_ht.ContainsKey("tutorial_data")){
            GoeUserStatusManager.Instance.SetTutorialsListAll((string)_ht["tutorial_data"]);
        }

        if (_ht.ContainsKey("cal"))
        {
            GoeDynamicStatusManager.Instance.SetMixedClearAcievement(_ht);
        }

    }

    /// <summary>
    /// Applies the charged ticket count after an Android purchase and tells NorvaLixManager to
    /// refresh its ticket display.
    /// </summary>
    protected void BuyItemForAndroid(Hashtable _ht)
    {
        GoeLogManager.Instance.Log("BuyItemForAndroid()");
        if (_ht.ContainsKey("charged_ticket"))
        {
            int tempTicket = (int)_ht["charged_ticket"];
            GoeUserStatusManager.Instance.saveTicket(true, tempTicket);
            // Unlike SaveLearnSkill, this does not test the instance for null first.
            NorvaLixManager.Instance.UpdateTicket();
        }
    }

    /// <summary>
    /// The same steps as the Android handler, for an iOS purchase reply.
    /// </summary>
    protected void BuyItemForIos(Hashtable _ht)
    {
        GoeLogManager.Instance.Log("BuyItemForIos()");
        if (_ht.ContainsKey("charged_ticket"))
        {
            int tempTicket = (int)_ht["charged_ticket"];
            GoeUserStatusManager.Instance.saveTicket(true, tempTicket);
            NorvaLixManager.Instance.UpdateTicket();
        }
    }

    /// <summary>
    /// A name change can advance the tutorial and change the charged ticket count, so both are
    /// saved.
    /// </summary>
    protected void SaveNameChange(Hashtable _ht)
    {
        if(_ht.ContainsKey("tutorial_data"))
        {
            GoeUserStatusManager.Instance.SetTutorialsListAll((string)_ht["tutorial_data"]);
        }
        if (_ht.ContainsKey("charged_ticket"))
        {
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
    }

    /// <summary>
    /// Here "popup_data" must be a Hashtable, and "news_message" inside it becomes the admin
    /// message; a missing message stores null.
    /// </summary>
    protected void SaveAdminPopup(Hashtable _ht)
    {
        if(_ht.ContainsKey("popup_data"))
        {
            Hashtable popup_ht = (Hashtable)_ht["popup_data"];
            GoeDynamicStatusManager.Instance.AdminMessage = (string)popup_ht["news_message"];
        }
    }

    /// <summary>
    /// Applies the popup data from the world-map reply: admin message, friend request count, news
    /// count, the login bonus fields and any granted currencies or item. Unlike SaveAdminPopup,
    /// each inner field is optional, and the block runs only when "popup_data" is a Hashtable.
    /// </summary>
    protected void SaveUserPopup(Hashtable _ht)
    {
        if (_ht.ContainsKey("popup_data") && (_ht["popup_data"].GetType() == typeof(Hashtable)))
        {
            Hashtable popup_ht = (Hashtable)_ht["popup_data"];

            if (popup_ht.ContainsKey("news_message"))
            {
                GoeDynamicStatusManager.Instance.AdminMessage = (string)popup_ht["news_message"];
            }

            if (popup_ht.ContainsKey("friend_point_diff"))
            {
                GoeDynamicStatusManager.Instance.FriendRequstCount = (int)popup_ht["friend_point_diff"];
            }
            if (popup_ht.ContainsKey("info_count")){
                GoeDynamicStatusManager.Instance.NewNewsCount = (int)popup_ht["info_count"];
            }
            if (popup_ht.ContainsKey("login_bonus")){
                GoeDynamicStatusManager.Instance.DrawLoginBonus = (int)popup_ht["login_bonus"];
            }
            if (popup_ht.ContainsKey("login_bonus_list"))
            {
                GoeDynamicStatusManager.Instance.LoginBonusList = (ArrayList)popup_ht["login_bonus_list"];
            }
            if (popup_ht.ContainsKey("login_bonus_listn"))
            {
                // A value of any type other than ArrayList clears LoginBonusListNext to null
                // rather than keeping the old list.
                if (popup_ht["login_bonus_listn"].GetType() == typeof(ArrayList)) {
                    GoeDynamicStatusManager.Instance.LoginBonusListNext = (ArrayList)popup_ht["login_bonus_listn"];
                }
                else
                {
                    GoeDynamicStatusManager.Instance.LoginBonusListNext = null;
                }
            }
            if (popup_ht.ContainsKey("login_max")){
                GoeDynamicStatusManager.Instance.LoginBonusDay = (int)popup_ht["login_max"];
            }
            if (popup_ht.ContainsKey("login_bonus_today"))
            {
                GoeDynamicStatusManager.Instance.LoginBonusToday = (int)popup_ht["login_bonus_today"];
            }
            if (popup_ht.ContainsKey("login_bonus_getdata")) {
                // "login_bonus_getdata" arrives as a single int and is stored in
                // LoginBonusStampList as is.
                GoeDynamicStatusManager.Instance.LoginBonusStampList = (int)popup_ht["login_bonus_getdata"];
            }    
            if (popup_ht.ContainsKey("coin")){
                if (popup_ht["coin"].GetType() == typeof(int))
                {
                    // The int value is widened to long before SaveGold, the same as the long
                    // branch.
                    long tempCoin = (int)popup_ht["coin"];
                    GoeUserStatusManager.Instance.SaveGold(tempCoin);
                }
                else
                {
                    GoeUserStatusManager.Instance.SaveGold((long)popup_ht["coin"]);
                }
            }
            if (popup_ht.ContainsKey("cticket")){
                GoeUserStatusManager.Instance.saveContinueTicket((int)popup_ht["cticket"]);
            }
            if (popup_ht.ContainsKey("charged_ticket")){
                GoeUserStatusManager.Instance.saveTicket(true, (int)popup_ht["charged_ticket"]);
            }
            if (popup_ht.ContainsKey("friend_point")) {
                GoeUserStatusManager.Instance.SaveFriendPoint((int)popup_ht["friend_point"]);
            }
            if (popup_ht.ContainsKey("gticket"))
            {
                GoeUserStatusManager.Instance.saveGoldTicket((int)popup_ht["gticket"]);
            }
            if (popup_ht.ContainsKey("nticket")) {
                GoeUserStatusManager.Instance.saveNavigatingTicket((int)popup_ht["nticket"]);
            }
            if (popup_ht.ContainsKey("item"))
            {
                // The item here is a single Hashtable, not a list, and goes to SetGetItemInfo
                // once.
                Hashtable item_ht = (Hashtable)popup_ht["item"];
                GoeGenericFunction.Instance.SetGetItemInfo(item_ht);
            }
        }
    }

    /// <summary>
    /// CollectToday is updated only when "today" is a boxed int; any other type is skipped and the
    /// old value stays.
    /// </summary>
    protected void SaveCollection(Hashtable _ht)
    {
        if(_ht.ContainsKey("today"))
        {
            if(_ht["today"].GetType() == typeof(int))
            {
                GoeDynamicStatusManager.Instance.CollectToday = (int)_ht["today"];
            }
        }
    }

    /// <summary>
    /// Decrypts the transfer pass code with the "iv" sent alongside it and stores it as the
    /// player's pass code. The reply must include "iv" whenever "friend_pass_cd" is present.
    /// </summary>
    protected void SaveTakeoverView(Hashtable _ht)
    {
        if (_ht.ContainsKey("friend_pass_cd"))
        {
            string code = (string)_ht["friend_pass_cd"];
            string iv = (string)_ht["iv"];
            code = GoeOtherTripleDES.TripleDesDecode(code, iv);
            GoeUserStatusManager.Instance.SetFriendPassCode(code);
        }
    }

    /// <summary>
    /// Same decryption as SaveTakeoverView, but the result goes to SetTempFriendPassCode, keeping
    /// the stored pass code unchanged.
    /// </summary>
    protected void SaveTakeoverViewForTitle(Hashtable _ht)
    {
        if (_ht.ContainsKey("friend_pass_cd"))
        {
            string code = (string)_ht["friend_pass_cd"];
            string iv = (string)_ht["iv"];
            code = GoeOtherTripleDES.TripleDesDecode(code, iv);
            GoeUserStatusManager.Instance.SetTempFriendPassCode(code);
        }
    }

    /// <summary>
    /// Decrypts the login ID with its "iv" and stores it in the slot currently held in SelectSlot.
    /// The slot must be chosen before this reply arrives.
    /// </summary>
    protected void SaveTakeoverRun(Hashtable _ht)
    {
        if (_ht.ContainsKey("loginid"))
        {
            string loginid = (string)_ht["loginid"];
            string iv = (string)_ht["iv"];
            loginid = GoeOtherTripleDES.TripleDesDecode(loginid, iv);
            GoeUserStatusManager.Instance.setLoginID(loginid, GoeUserStatusManager.Instance.SelectSlot);
        }
    }

    /// <summary>
    /// A single gift Hashtable goes to SetGetItemInfo; a missing key does nothing.
    /// </summary>
    protected void SavePostFriendGift(Hashtable _ht)
    {
        if (_ht.ContainsKey("item_data"))
        {
            Hashtable itemData_ht = (Hashtable)_ht["item_data"];
            GoeGenericFunction.Instance.SetGetItemInfo(itemData_ht);
        }
    }

    /// <summary>
    /// Saves the ticket, friend point and continue ticket values granted by the social popup.
    /// </summary>
    protected void SaveSNSPopUp(Hashtable _ht)
    {
        if(_ht.ContainsKey("charged_ticket")){
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        if(_ht.ContainsKey("friend_point")){
            GoeUserStatusManager.Instance.SaveFriendPoint((int)_ht["friend_point"]);
        }
        if (_ht.ContainsKey("cticket")){
            GoeUserStatusManager.Instance.saveContinueTicket((int)_ht["cticket"]);
        }
    }

    /// <summary>
    /// Replaces the banner list with the server's list only when the key exists.
    /// </summary>
    protected void SaveGetBanner(Hashtable _ht)
    {
        if(_ht.ContainsKey("banner"))
        {
            GoeDynamicStatusManager.Instance.BannerData = (ArrayList)_ht["banner"];
        }
    }

    /// <summary>
    /// Saves the charged ticket and friend point values returned after a stage review is written.
    /// </summary>
    protected void StageReViewWrote(Hashtable _ht)
    {
        if(_ht.ContainsKey("charged_ticket"))
        {
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        if(_ht.ContainsKey("friend_point"))
        {
            GoeUserStatusManager.Instance.SaveFriendPoint((int)_ht["friend_point"]);
        }
    }

    /// <summary>
    /// Handles the world-map reply by running the stage, helper, mejpsh, popup and collection
    /// savers on the same table, then caching times. It then applies banners, the coin ratio, user
    /// type, event notification hash, achievements, backer data, deck needs, time offset, cleared
    /// boss stages and the treasure challenge list.
    /// </summary>
    protected void SaveWorldMap(Hashtable _ht)
    {
        SaveStageInfo(_ht);
        SaveHelperList(_ht);
        SaveMejpsh(_ht);
        SaveUserPopup(_ht);
        SaveCollection(_ht);
        // The whole table is handed to SetChachedTime, which reads its own keys.
        GoeFadeSingleton.Instance.SetChachedTime(_ht);

        //最新バナーIDがあるならば、バナーID更新
        if (_ht.ContainsKey("last_banner_id")){
            int maxBannerID = (int)_ht["last_banner_id"];
            // The banner mark is set only when the server's latest ID exceeds the stored one.
            // Example: stored 5 and server 7 store 7 and raise the mark; a server value of 5
            // changes nothing and does not clear the mark.
            if (GoeUserStatusManager.Instance.GetNewBannerID() < maxBannerID){
                GoeDynamicStatusManager.Instance.MaxNewBannerID = maxBannerID;
                GoeDynamicStatusManager.Instance.DrawCaptureInformationMark = true;
            }
        }
            
        if(_ht.ContainsKey("coin_ratio"))
        {
            GoeDynamicStatusManager.Instance.SetUpGradeOffStatus((Hashtable)_ht["coin_ratio"]);
        }
        if(_ht.ContainsKey("user_type"))
        {
            GoeUserStatusManager.Instance.UserType = (int)_ht["user_type"];
        }
        if (_ht.ContainsKey("esph"))
        {
            GoeDynamicStatusManager.Instance.NowEventStageLocalNotificationHash = (string)_ht["esph"];
        }
        if (_ht.ContainsKey("cal"))
        {
            GoeDynamicStatusManager.Instance.SetMixedClearAcievement(_ht);
        }
        //受け取り情報
        if (_ht.ContainsKey("osd"))
        {
            GoeDynamicStatusManager.Instance.RecommendedBackerData = (Hashtable)_ht["osd"];
        }
        if (_ht.ContainsKey("nrc"))
        {
            GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber = (int)_ht["nrc"];
        }

        //追加デッキ解放までに必要な人数
        if(_ht.ContainsKey("ntrde")) {
            GoeDynamicStatusManager.Instance.NeedExtensionDeckNum = (int)_ht["ntrde"];
        }
        //サーバー基準時からの（セル号から見た）時刻の差
        if(_ht.ContainsKey("onst")) {
            // The offset is stored as a string, as sent; SaveGetServerTime writes the same field.
            GoeDynamicStatusManager.Instance.OffsetNowServerTimeSecond = (string)_ht["onst"];
        }

        // The list is made to exist and be empty before "cgbsi" is read. A reply without the key
        // therefore leaves no cleared stage IDs from the last map load.
        if (GoeDynamicStatusManager.Instance.ClearGuerrillaBossStageId == null)
        {
            GoeDynamicStatusManager.Instance.ClearGuerrillaBossStageId = new ArrayList();
        }
        else
        {
            GoeDynamicStatusManager.Instance.ClearGuerrillaBossStageId.Clear();
        }
        
        // クリアしたゲリラボスのステージID
        if(_ht.ContainsKey("cgbsi")) {
            // When the key exists, the emptied list is replaced by the reply's own ArrayList,
            // which may be null.
            GoeDynamicStatusManager.Instance.ClearGuerrillaBossStageId = (ArrayList)_ht["cgbsi"];
            
            // ゲリラボス出現用のローカルプッシュ通知をキャンセル
            // お知らせの代行
            if (GoeDynamicStatusManager.Instance.ClearGuerrillaBossStageId != null && GoeDynamicStatusManager.Instance.ClearGuerrillaBossStageId.Count > 0) {
                // 登録されているゲリラボス関連プッシュIDを取得
                ArrayList localPushIDList = GoeUserStatusManager.Instance.GetEventStageNotificationID((int)GoeStageRegion.eEventStageRegion.GuerrillaBoss);
                // If any boss stage is cleared, every stored boss notification ID is cancelled,
                // not only those for the cleared stages. The stored IDs are then dropped.
                if (localPushIDList != null && localPushIDList.Count > 0) {
                    // クリア済のステージはキャンセルする
                    for (int idx = 0; idx < localPushIDList.Count; ++idx) {
                        GoeNotificationManager.CancelLocalNotification((string)localPushIDList[idx]);
                    }
                    // 取得済で不要になったプッシュIDを削除
                    GoeUserStatusManager.Instance.ClearEventStageNotificationID((int)GoeStageRegion.eEventStageRegion.GuerrillaBoss);
                }
            }
        }


        if (_ht.ContainsKey("nutail")) 
		{
            GoeDynamicStatusManager.Instance.NewUserTreausreChallengeAchievementIDList.Clear();
            // The list is replaced by the reply's list right after being cleared.
            GoeDynamicStatusManager.Instance.NewUserTreausreChallengeAchievementIDList = (ArrayList)_ht["nutail"];
		}
    }

    /// <summary>
    /// Saves the ticket list and the purchase campaign flags. Unlike SaveStartGameData, the
    /// campaign ID is set without calling CheckTicketCampain.
    /// </summary>
    protected void SaveTicketData(Hashtable _ht)
    {
        if (_ht.ContainsKey("ticket_data"))
        {
            GoeDynamicStatusManager.Instance.SlotData.SetTicketList((ArrayList)_ht["ticket_data"]);
        }
        if (_ht.ContainsKey("campaign_id"))
        {
            GoeDynamicStatusManager.Instance.TicketCampaignID = (int)_ht["campaign_id"];
        }
        if (_ht.ContainsKey("purchased"))
        {
            GoeDynamicStatusManager.Instance.FirstPurchaseFlag = (int)_ht["purchased"];
        }
        if (_ht.ContainsKey("first_campaign_flg")){
            GoeDynamicStatusManager.Instance.FirstPurchaseCampaignFlag = (int)_ht["first_campaign_flg"];
        }
        if (_ht.ContainsKey("first_campaign_product_id")){
            // The first-purchase campaign product ID is kept as a string.
            GoeDynamicStatusManager.Instance.FirstPurchaseCampaignProductId = (string)_ht["first_campaign_product_id"];
        }
    }

    /// <summary>
    /// Stores the present state and collab ID returned for a URL-scheme present, each only when
    /// present.
    /// </summary>
    protected void SaveUrlSchemePresent(Hashtable _ht) 
    {
        if (_ht.ContainsKey("present_state")) 
        {
            GoeDynamicStatusManager.Instance.UrlSchemePresentStat = (int)_ht["present_state"];
        }
        if (_ht.ContainsKey("collab_id")) 
        {
            GoeDynamicStatusManager.Instance.UrlSchemePresentCollabId = (int)_ht["collab_id"];
        }
    }

    /// <summary>
    /// Stores the purchase count and the bought and gifted ticket counts, each only when present.
    /// </summary>
    protected void SavePurchaseHistory(Hashtable _ht)
    {
        if (_ht.ContainsKey("purchased"))
        {
            GoeDynamicStatusManager.Instance.PurchaseHistory = (int)_ht["purchased"];
        }
        if (_ht.ContainsKey("buy_ticket"))
        {
            GoeDynamicStatusManager.Instance.BuyTicket = (int)_ht["buy_ticket"];
        }
        if (_ht.ContainsKey("gift_ticket"))
        {
            GoeDynamicStatusManager.Instance.GiftTicket = (int)_ht["gift_ticket"];
        }
    }

    protected void SaveTicker(Hashtable _ht)
    {
        if (_ht.ContainsKey("ticker"))
        {
            // Replaces the ticker list only when the key exists; otherwise the old ticker stays.
            GoeDynamicStatusManager.Instance.TickerData = (ArrayList)_ht["ticker"];
        }
    }

    protected void SaveTips(Hashtable _ht)
    {
        if (_ht.ContainsKey("tips"))
        {
            // Replaces the tips list only when the key exists.
            GoeDynamicStatusManager.Instance.TipsData = (ArrayList)_ht["tips"];
        }
    }
    
    /// <summary>
    /// Saves the selected deck, the number of opened decks and the NPC formation for every deck.
    /// </summary>
    protected void SaveUserDeck(Hashtable _ht)
    {
        if (_ht.ContainsKey("select_deck"))
        {
            GoeDynamicStatusManager.Instance.SelectDeck = (int)_ht["select_deck"];
        }
        if (_ht.ContainsKey("deck_num"))
        {
            GoeDynamicStatusManager.Instance.OpenDeckNum = (int)_ht["deck_num"];
        }
        if (_ht.ContainsKey("npc_formation_arr"))
        {
            GoeGenericFunction.Instance.SaveUserDeckInfo((ArrayList)_ht["npc_formation_arr"]);
        }
    }

    /// <summary>
    /// Switching the current deck refreshes only the character data.
    /// </summary>
    protected void SaveChangeCurrentDeck(Hashtable _ht) {
		// キャラ情報
		if(_ht.ContainsKey("chara_info"))
		{
			GoeGenericFunction.Instance.SetCharacterData((Hashtable)_ht["chara_info"]);
		}
    }

    /// <summary>
    /// After a formation change, the character data is refreshed first and then the deck
    /// formations.
    /// </summary>
    protected void SaveChangeNPCFormation(Hashtable _ht)
    {
        // キャラ情報
        if(_ht.ContainsKey("chara_info"))
        {
            GoeGenericFunction.Instance.SetCharacterData((Hashtable)_ht["chara_info"]);
        }
        // 編成内容
        if (_ht.ContainsKey("npc_formation_arr"))
        {
            GoeGenericFunction.Instance.SaveUserDeckInfo((ArrayList)_ht["npc_formation_arr"]);
        }
    }

    /// <summary>
    /// Records the purchase state for the product in CheckTicketBonusCampaignProductID, but only
    /// when both flags came back. -1 marks a flag as missing. Example: pushed 1 and completed 0
    /// call SetTicketPurchaseData(productID, 1, 0); a reply missing either flag changes nothing.
    /// </summary>
    protected void SaveCheckTicketBonusCampaign(Hashtable _ht)
    {
        int pushed_flg = -1;
        int completed_flg = -1;
        //連打防止既存
        if (_ht.ContainsKey("pushed_flg"))
        {
            pushed_flg = (int)_ht["pushed_flg"];
        }
        if (_ht.ContainsKey("completed_flg"))
        {
            completed_flg = (int)_ht["completed_flg"];
        }

        if(pushed_flg != -1 && completed_flg != -1) {
            GoeDynamicStatusManager.Instance.SlotData.SetTicketPurchaseData(GoeDynamicStatusManager.Instance.CheckTicketBonusCampaignProductID, pushed_flg, completed_flg);
            // The product ID is cleared after use, so each stored ID is applied only once.
            GoeDynamicStatusManager.Instance.CheckTicketBonusCampaignProductID = string.Empty;
        }
    }

    protected void SaveCharacterMovie(Hashtable _ht)
    {
        // The movie list is accepted only when its value is an ArrayList; any other type leaves
        // the old list.
        if (_ht.ContainsKey("character_movie") && (_ht["character_movie"].GetType() == typeof(ArrayList)))
        {
            GoeDynamicStatusManager.Instance.CharacterMovieList = (ArrayList)_ht["character_movie"];
        }
    }

    protected void SaveGetAchievementList(Hashtable _ht)
    {
        if(_ht.ContainsKey("cal"))
        {
            // The full clear list replaces the stored one through SetClearAchievementList.
            GoeUserStatusManager.Instance.SetClearAchievementList((ArrayList)_ht["cal"]);
        }
    }
    
    // 進化合成後の結果画面に表示するデータのセット
    protected void SaveMixedResultData(Hashtable _ht)
    {
        // キャラ情報
        if(_ht.ContainsKey("chara_info"))
        {
            GoeGenericFunction.Instance.SetCharacterData((Hashtable)_ht["chara_info"]);
        }

        // The result holder is created once, then filled from this reply after the character data
        // has been applied.
        if (GoeDynamicStatusManager.Instance.mixedResultData == null)
            GoeDynamicStatusManager.Instance.mixedResultData = new GoeMixedResultData();
        GoeDynamicStatusManager.Instance.mixedResultData.SaveMixedResultData(ref _ht);

        if(_ht.ContainsKey("tutorial_data"))
        {
            GoeUserStatusManager.Instance.SetTutorialsListAll((string)_ht["tutorial_data"]);
        }
        // For a Hashtable, Contains is the same test as ContainsKey.
        if(_ht.Contains("cal"))
        {
            GoeDynamicStatusManager.Instance.SetMixedClearAcievement(_ht);
        }
        // コンティニューチケット
        if(_ht.ContainsKey("cticket"))
        {
            GoeUserStatusManager.Instance.saveContinueTicket((int)_ht["cticket"]);
        }
        // 課金チケット
        if(_ht.ContainsKey("charged_ticket"))
        {
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        // 相棒ポイント
        if(_ht.ContainsKey("friend_point"))
        {
            GoeUserStatusManager.Instance.SaveFriendPoint((int)_ht["friend_point"]);
        }
    }

    /// <summary>
    /// Applies the rewards of a cleared achievement: items from "cal_item", then coins, tickets,
    /// friend points and casino medals.
    /// </summary>
    protected void SaveAchievementClear(Hashtable _ht)
    {
        //クリア_itemアチーブメントもらえるもの
        if (_ht.ContainsKey("cal_item"))
        {
            ArrayList itemList_al = (ArrayList)_ht["cal_item"];
            // Each element must be a Hashtable; each is applied in order through SetGetItemInfo.
            for(int i = 0; i < itemList_al.Count; i++)
            {
                Hashtable itemData_ht = (Hashtable)itemList_al[i];
                GoeGenericFunction.Instance.SetGetItemInfo(itemData_ht);
            }
        }
        if (_ht.ContainsKey("coin"))
        {
            if (_ht["coin"].GetType() == typeof(int))
            {
                int tempCoin = (int)_ht["coin"];
                GoeUserStatusManager.Instance.SaveGold(tempCoin);
            }
            else
            {
                GoeUserStatusManager.Instance.SaveGold((long)_ht["coin"]);
            }
        }
        if (_ht.ContainsKey("cticket"))
        {
            GoeUserStatusManager.Instance.saveContinueTicket((int)_ht["cticket"]);
        }
        if (_ht.ContainsKey("charged_ticket"))
        {
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        if (_ht.ContainsKey("friend_point"))
        {
            GoeUserStatusManager.Instance.SaveFriendPoint((int)_ht["friend_point"]);
        }
        if (_ht.ContainsKey("gticket"))
        {
            GoeUserStatusManager.Instance.saveGoldTicket((int)_ht["gticket"]);
        }
        if (_ht.ContainsKey("nticket"))
        {
            GoeUserStatusManager.Instance.saveNavigatingTicket((int)_ht["nticket"]);
        }
        if (_ht.ContainsKey("ml"))
        {
            if (_ht["ml"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((int)_ht["ml"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((long)_ht["ml"]);
            }
        }

    }

    protected void SaveGetEventStageLocalNotification(Hashtable _ht)
    {
        // The whole table is passed to SetEventStageLocalNotificationData, which reads its own
        // keys.
        GoeGenericFunction.Instance.SetEventStageLocalNotificationData(_ht);
    }

    protected void SaveGetPurchaseCampain(Hashtable _ht)
    {
        // The table itself is stored, so TicketCampainData refers to the same Hashtable object the
        // caller passed.
        GoeDynamicStatusManager.Instance.TicketCampainData = _ht;
    }

    /// <summary>
    /// Opening an extra deck saves the charged tickets spent and the new open deck count.
    /// </summary>
    protected void SaveExtensionDeck(Hashtable _ht)
    {
        if (_ht.ContainsKey("charged_ticket"))
        {
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        if (_ht.ContainsKey("deck_num"))
        {
            GoeDynamicStatusManager.Instance.OpenDeckNum = (int)_ht["deck_num"];
        }
    }

    protected void SaveStartSearch(Hashtable _ht)
    {
        if (_ht.ContainsKey("set"))
        {
            // The search end time is stored as a string in the search settings.
            GoeDynamicStatusManager.Instance.SSD.SearchEndTime = (string)_ht["set"];
        }
        if (_ht.ContainsKey("token"))
        {
            // A token here marks a running search; SaveResultSearch and SaveGetSearchInfo set it
            // to -1 when there is none.
            GoeDynamicStatusManager.Instance.SearchToken = (int)_ht["token"];
        }
    }

    protected void SaveResultSearch(Hashtable _ht)
    {
        // A null reply keeps the last result data but still resets the token below.
        if (_ht != null)
        {
            GoeDynamicStatusManager.Instance.ResultSearchData = _ht;
        }
        // After a result arrives, the token is always -1, which marks no active search.
        GoeDynamicStatusManager.Instance.SearchToken = -1;
    }

    /// <summary>
    /// Restores the state of a running search: server time, token, supporter, destination,
    /// auxiliary item, time type and end time.
    /// </summary>
    protected void SaveGetSearchInfo(Hashtable _ht)
    {
        if (_ht.ContainsKey("nst"))
        {
            GoeDynamicStatusManager.Instance.NowServerTimeSecond = (string)_ht["nst"];
        }
        if (_ht.ContainsKey("token"))
        {
            GoeDynamicStatusManager.Instance.SearchToken = (int)_ht["token"];
        }
        if (_ht.ContainsKey("sid"))
        {
            GoeDynamicStatusManager.Instance.SSD.SupporterID = (int)_ht["sid"];
        }
        if (_ht.ContainsKey("sl"))
        {
            GoeDynamicStatusManager.Instance.SSD.SearchDestination = (int)_ht["sl"];
        }
        if (_ht.ContainsKey("ai"))
        {
            GoeDynamicStatusManager.Instance.SSD.AuxiliaryItem = (int)_ht["ai"];
        }
        if (_ht.ContainsKey("st"))
        {
            // The boxed int is unboxed first and then cast to the enum, because a boxed int cannot
            // be unboxed straight to an enum type.
            GoeDynamicStatusManager.Instance.SSD.SearchTimeType = (SearchSettingsData.SEARCH_TIME_TYPE)(int)_ht["st"];
        }
        if (_ht.ContainsKey("set"))
        {
            GoeDynamicStatusManager.Instance.SSD.SearchEndTime = (string)_ht["set"];
        }
        // If the token is still -1 after the reply, no search is running, and the auxiliary item
        // is set to -1 even if "ai" was sent. Example: a reply without "token" after a finished
        // search leaves -1 and clears the item.
        if (GoeDynamicStatusManager.Instance.SearchToken == -1)
        {
            GoeDynamicStatusManager.Instance.SSD.AuxiliaryItem = -1;
        }
    }

    // 進化促す相棒詳細
    protected void SaveGEvolutionSupporter(Hashtable _ht)
    {
        // The whole reply is stored as the evolution supporter details.
        GoeDynamicStatusManager.Instance.ResultEvolutionSupporterData = _ht;
    }

    /// <summary>
    /// Applies the casino status: medals, stamina, its maximum and recovery timing, maximum bet and
    /// slot CP, plus the current enemy in casinoSlotData.
    /// </summary>
    protected void SaveCasinoInfo(Hashtable _ht)
    {
        BriterenCasinoSlotData steCasinoData = GoeDynamicStatusManager.Instance.casinoInfo.casinoSlotData;
        if (_ht.ContainsKey("cm"))
        {
            if (_ht["cm"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((int)_ht["cm"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((long)_ht["cm"]);
            }
        }
        if (_ht.ContainsKey("cs"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.stamina = (int)_ht["cs"];
        }
        if (_ht.ContainsKey("cms"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.maxStamina = (int)_ht["cms"];
        }
        if (_ht.ContainsKey("mb"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.maxBet = (int)_ht["mb"];
        }
        if (_ht.ContainsKey("scp"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.slotCP = (int)_ht["scp"];
        }
        if (_ht.ContainsKey("st"))
        {
            // The stamina update time comes as a string; SetStaminaUpdateTime does the reading.
            GoeDynamicStatusManager.Instance.casinoInfo.SetStaminaUpdateTime((string)_ht["st"]);
        }
        if (_ht.ContainsKey("srt"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.staminaRecoveryTime = (int)_ht["srt"];
        }
        if (_ht.ContainsKey("sei"))
        {
            steCasinoData.enemyId = (int)_ht["sei"];
        }
        if (_ht.ContainsKey("seh"))
        {
            steCasinoData.enemyHp = (int)_ht["seh"];
        }
        if (_ht.ContainsKey("sdc"))
        {
            steCasinoData.enemyDefeatCount = (int)_ht["sdc"];
        }
        if (_ht.ContainsKey("sevi"))
        {
            steCasinoData.defeatEventId = (int)_ht["sevi"];
        }
    }

    /// <summary>
    /// Applies a slot planning reply. It carries the same casino fields as SaveCasinoInfo, plus the
    /// play token, the free game counts and the encoded slot result.
    /// </summary>
    protected void SaveCasinoSlotPlanning(Hashtable _ht)
    {
        BriterenCasinoSlotData steCasinoData = GoeDynamicStatusManager.Instance.casinoInfo.casinoSlotData;
        if (_ht.ContainsKey("cm"))
        {
            if (_ht["cm"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((int)_ht["cm"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((long)_ht["cm"]);
            }
        }
        if (_ht.ContainsKey("token"))
        {
            // The token stored here is zeroed by SaveCasinoSlotResult when the round ends.
            GoeDynamicStatusManager.Instance.casinoInfo.token = (int)_ht["token"];
        }
        if (_ht.ContainsKey("cs"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.stamina = (int)_ht["cs"];
        }
        if (_ht.ContainsKey("cms"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.maxStamina = (int)_ht["cms"];
        }
        if (_ht.ContainsKey("mb"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.maxBet = (int)_ht["mb"];
        }
        if (_ht.ContainsKey("scp"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.slotCP = (int)_ht["scp"];
        }
        if (_ht.ContainsKey("fgn"))
        {
            steCasinoData.SetFreeGameCountFromServer((ArrayList)_ht["fgn"]);
        }
        if (_ht.ContainsKey("sr"))
        {
            // The "sr" string goes through RatioDecript before SetSlotResultString receives it.
            steCasinoData.SetSlotResultString( GoeGenericFunction.Instance.RatioDecript((string)_ht["sr"]) );
        }
        if (_ht.ContainsKey("st"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.SetStaminaUpdateTime((string)_ht["st"]);
        }
        if (_ht.ContainsKey("srt"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.staminaRecoveryTime = (int)_ht["srt"];
        }
        if (_ht.ContainsKey("sei"))
        {
            steCasinoData.enemyId = (int)_ht["sei"];
        }
        if (_ht.ContainsKey("seh"))
        {
            steCasinoData.enemyHp = (int)_ht["seh"];
        }
        if (_ht.ContainsKey("sdc"))
        {
            steCasinoData.enemyDefeatCount = (int)_ht["sdc"];
        }
        if (_ht.ContainsKey("sevi"))
        {
            steCasinoData.defeatEventId = (int)_ht["sevi"];
        }
    }

    /// <summary>
    /// Applies the end of a slot round: the token is cleared, then medals, stamina and enemy fields
    /// are saved and clear achievements are recorded.
    /// </summary>
    protected void SaveCasinoSlotResult(Hashtable _ht)
    {
        BriterenCasinoSlotData steCasinoData = GoeDynamicStatusManager.Instance.casinoInfo.casinoSlotData;
        // The token is zeroed before any key is read, so the round counts as finished even when
        // the reply holds no other fields.
        GoeDynamicStatusManager.Instance.casinoInfo.token = 0;
        if (_ht.ContainsKey("cm"))
        {
            if (_ht["cm"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((int)_ht["cm"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((long)_ht["cm"]);
            }
        }
        if (_ht.ContainsKey("cs"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.stamina = (int)_ht["cs"];
        }
        if (_ht.ContainsKey("cms"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.maxStamina = (int)_ht["cms"];
        }
        if (_ht.ContainsKey("st"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.SetStaminaUpdateTime((string)_ht["st"]);
        }
        if (_ht.ContainsKey("srt"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.staminaRecoveryTime = (int)_ht["srt"];
        }
        if (_ht.ContainsKey("sei"))
        {
            steCasinoData.enemyId = (int)_ht["sei"];
        }
        if (_ht.ContainsKey("seh"))
        {
            steCasinoData.enemyHp = (int)_ht["seh"];
        }
        if (_ht.ContainsKey("sdc"))
        {
            steCasinoData.enemyDefeatCount = (int)_ht["sdc"];
        }
        if (_ht.ContainsKey("sevi"))
        {
            steCasinoData.defeatEventId = (int)_ht["sevi"];
        }
        if (_ht.Contains("cal"))
        {
            GoeDynamicStatusManager.Instance.SetMixedClearAcievement(_ht);
        }
    }

    /// <summary>
    /// Applies a casino purchase: tickets spent, coins, medals and stamina, plus the medal exchange
    /// count and the bet maximum.
    /// </summary>
    protected void SaveCasinoPurchase(Hashtable _ht)
    {
        if (_ht.ContainsKey("charged_ticket"))
        {
            GoeUserStatusManager.Instance.saveTicket(true, (int)_ht["charged_ticket"]);
        }
        if (_ht.ContainsKey("coin"))
        {
            if (_ht["coin"].GetType() == typeof(int))
            {
                int tempCoin = (int)_ht["coin"];
                GoeUserStatusManager.Instance.SaveGold(tempCoin);
            }
            else
            {
                GoeUserStatusManager.Instance.SaveGold((long)_ht["coin"]);
            }
        }
        if (_ht.ContainsKey("cm"))
        {
            if (_ht["cm"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((int)_ht["cm"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((long)_ht["cm"]);
            }
        }
        if (_ht.ContainsKey("cs"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.stamina = (int)_ht["cs"];
        }
        if (_ht.ContainsKey("mem"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow = (int)_ht["mem"];
        }
        if (_ht.ContainsKey("bm"))
        {
            // The bet maximum goes through SetGameBetMax rather than a direct field write.
            GoeDynamicStatusManager.Instance.casinoInfo.SetGameBetMax((int)_ht["bm"]);
        }
    }

    protected void SaveCasinoPurchaseInfo(Hashtable _ht)
    {
        // The whole table goes to SetPurchaseInfo, which reads its own keys.
        GoeDynamicStatusManager.Instance.casinoInfo.SetPurchaseInfo(_ht);
    }

    protected void SaveCasinoPrizeExchange(Hashtable _ht)
    {
        // The prize item is applied only when it is a Hashtable.
        if (_ht.ContainsKey("item") && _ht["item"].GetType() == typeof(Hashtable))
        {
            Hashtable itemData_ht = (Hashtable)_ht["item"];
            GoeGenericFunction.Instance.SetGetItemInfo(itemData_ht);
        }
        if (_ht.ContainsKey("cm"))
        {
            if (_ht["cm"].GetType() == typeof(int))
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((int)_ht["cm"]);
            }
            else
            {
                GoeUserStatusManager.Instance.SetCasinoMedal((long)_ht["cm"]);
            }
        }
        if (_ht.ContainsKey("cs"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.stamina = (int)_ht["cs"];
        }
        if (_ht.ContainsKey("cms"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.maxStamina = (int)_ht["cms"];
        }
        if (_ht.ContainsKey("st"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.SetStaminaUpdateTime((string)_ht["st"]);
        }
        if (_ht.ContainsKey("erc"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.ExchangeRateCoin = (int)_ht["erc"];
        }
        if (_ht.ContainsKey("gticket"))
        {
            GoeUserStatusManager.Instance.saveGoldTicket((int)_ht["gticket"]);
        }
    }

    protected void SaveCasinoPrizeExchangeInfo(Hashtable _ht)
    {
        // The prize list is filled from the whole table first; then the coin exchange rate and the
        // prize info hash are stored.
        GoeDynamicStatusManager.Instance.casinoInfo.SetPrizeInfoList(_ht);
        if (_ht.ContainsKey("erc"))
        {
            GoeDynamicStatusManager.Instance.casinoInfo.ExchangeRateCoin = (int)_ht["erc"];
        }
        if (_ht.ContainsKey("hash"))
        {
            GoeDynamicStatusManager.Instance.CasinoPrizeInfoHash = (string)_ht["hash"];
        }
    }

    // 営業中の会社のアチーブメント数確認
    protected void SaveGetNumberOfAchievement(Hashtable _ht)
    {
        if (_ht.ContainsKey("val"))
        {
            // The count may arrive as int or long and is stored in the same property on either
            // path.
            if (_ht["val"].GetType() == typeof(int))
            {
                int tempVal = (int)_ht["val"];
                GoeDynamicStatusManager.Instance.NumberOfAchievement = tempVal;
            }
            else
            {
                long tempVal = (long)_ht["val"];
                GoeDynamicStatusManager.Instance.NumberOfAchievement = tempVal;
            }
        }

        if (_ht.ContainsKey("et"))
        {
            // The end date is kept as the raw string.
            GoeDynamicStatusManager.Instance.AchievementEndDate = (string)_ht["et"];
        }
    }

    // メンバ＋１時のデータ更新
    protected void SaveMemberPlusOne(Hashtable _ht)
    {
        // u_item_dataの更新
        if (_ht.ContainsKey("ui"))
        {
            // Either value is applied only when it is a Hashtable. Both "ui" and "pc" go through
            // the same SaveItemData call.
            if (_ht["ui"].GetType() == typeof(Hashtable))
            {
                Hashtable itemData_ht = (Hashtable)_ht["ui"];
                GoeUserStatusManager.Instance.SaveItemData(itemData_ht);
            }
        }

        // p_item_dataの更新
        if(_ht.ContainsKey("pc"))
        {
            if(_ht["pc"].GetType() == typeof(Hashtable))
            {
                Hashtable itemData_ht = (Hashtable)_ht["pc"];
                GoeUserStatusManager.Instance.SaveItemData(itemData_ht);
            }
        }
    }

    protected void SaveGetServerTime(Hashtable _ht) {
        if(_ht.ContainsKey("onst"))
        {
            // Writes the same offset field that SaveWorldMap sets from "onst".
            GoeDynamicStatusManager.Instance.OffsetNowServerTimeSecond = (string)_ht["onst"];
        }
    }
}
