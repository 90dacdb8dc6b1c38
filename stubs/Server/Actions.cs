// Stand-in for the game server's API actions: one handler per action that the client's GalreBexAPI sends. Each
// builds its reply from the session's account record and the request, with the keys GalreBexDataSave reads for it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        /// <summary>The ticket products on sale: product id, price, tickets, bonus tickets.</summary>
        public static readonly object[][] Products = {
            new object[] { "ticket_1", 120, 1, 0 }, new object[] { "ticket_6", 600, 5, 1 }, new object[] { "ticket_15", 1200, 12, 3 } };

        /// <summary>The gacha machines: slot type, slot id, button id, tickets a draw costs, the items a draw picks from.
        /// Type 0 (friend) draws cost friend points, 5 gold tickets, 11 and 12 navigation tickets, the others charged tickets.</summary>
        public static readonly object[][] Machines = {
            new object[] { 0, 1, 1, 10, new[] { 1, 2, 3, 4 } }, new object[] { 1, 2, 2, 5, new[] { 10101, 970001, 980001 } },
            new object[] { 5, 3, 3, 1, new[] { 10101, 970001 } } };

        static void PayTickets(UserRecord u, int slotType, int num)
        {
            int have = slotType == 0 ? u.FriendPoint : slotType == 5 ? u.GoldTicket : slotType == 11 || slotType == 12 ? u.NaviTicket : u.ChargedTicket;
            if (have < num) throw new ApiError(ErrorCodes.CostOff);
            if (slotType == 0) u.FriendPoint -= num;
            else if (slotType == 5) u.GoldTicket -= num;
            else if (slotType == 11 || slotType == 12) u.NaviTicket -= num;
            else u.ChargedTicket -= num;
        }

        /// <summary>The casino's prizes: exchange id, item id, medal cost, stock per account (-1 = no limit), sort.</summary>
        public static readonly int[][] Prizes = {
            new[] { 1, 10101, 300, 3, 1 }, new[] { 2, 970001, 500, -1, 2 }, new[] { 3, 980001, 800, -1, 3 } };

        /// <summary>The casino's terms: coins a medal costs; the medal holding limit's top and step; the bet
        /// limit's top and step.</summary>
        const int CasinoMedalCoins = 10, CasinoMedalTop = 5000, CasinoMedalStep = 1000, CasinoBetTop = 1000, CasinoBetStep = 100;

        static void UseTicket(UserRecord u, int num)
        {
            if (u.ChargedTicket < num) throw new ApiError(ErrorCodes.CostOff);
            u.ChargedTicket -= num;
        }

        static int PrizesLeft(UserRecord u, int[] prize)
        {
            int taken;
            u.PrizesTaken.TryGetValue(prize[0], out taken);
            return prize[3] == -1 ? -1 : prize[3] - taken;
        }

        /// <summary>Actions that run before a login, with no session.</summary>
        static readonly HashSet<string> sessionless = new HashSet<string> {
            "slotchk", "regist", "login", "admin_popup", "banner", "ticker", "tips", "Takeover_Run" };

        Dictionary<string, Func<Request, Dictionary<string, object>>> actionTable;
        Dictionary<string, Func<Request, Dictionary<string, object>>> actions { get { return actionTable ?? (actionTable = Table()); } }

        public static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }

        static Dictionary<string, object> R(params object[] pairs)
        {
            var reply = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2) reply[(string)pairs[i]] = pairs[i + 1];
            return reply;
        }

        static Dictionary<string, object> Wallet(UserRecord u, Dictionary<string, object> reply)
        {
            reply["coin"] = u.Gold; reply["cticket"] = u.ContinueTicket; reply["charged_ticket"] = u.ChargedTicket;
            reply["gticket"] = u.GoldTicket; reply["nticket"] = u.NaviTicket; reply["friend_point"] = u.FriendPoint;
            return reply;
        }

        public static Dictionary<string, object> CharaInfo(UserRecord u)
        {
            var chara = R("chara_name", u.Name, "chara_level", u.Level, "chara_exp", u.Exp, "chara_job", 0, "chara_weapon", u.Weapon,
                "chara_acce", u.Accessory, "chara_princess", u.Princess, "chara_p_acc1", u.PrincessAcc1, "chara_p_acc2", u.PrincessAcc2,
                "chara_sup", u.Supporter, "title_name_id", u.TitleNameId);
            Party(u, chara);
            return chara;
        }

        public static Dictionary<string, object> FriendEntry(UserRecord u)
        {
            return R("friend_cd", u.FriendCode, "user_name", u.Name, "title_name_id", u.TitleNameId,
                "last_time", u.LastLogin.ToString("yyyy-MM-dd HH:mm:ss"),
                "chara_data", R("chara_level", u.Level, "chara_weapon", u.Weapon, "chara_acce", u.Accessory,
                    "chara_princess", u.Princess, "chara_p_acc1", u.PrincessAcc1, "chara_p_acc2", u.PrincessAcc2, "chara_sup", u.Supporter));
        }

        static List<object> ItemData(UserRecord u, IEnumerable<int> ids = null)
        {
            return (ids ?? u.Items.Keys).Distinct().Select(id => (object)R("item_id", id, "item_num", u.Items.ContainsKey(id) ? u.Items[id] : 0,
                "item_level", u.ItemLevels.ContainsKey(id) ? u.ItemLevels[id] : 1, "item_exp", PieceExp(u, id),
                "item_gage", u.ItemGages.ContainsKey(id) ? u.ItemGages[id] : 0, "master_flg", u.ItemMasters.ContainsKey(id) ? u.ItemMasters[id] : 0)).ToList();
        }

        List<object> Friends(Request q)
        {
            return q.User.Friends.Select(c => Users.ByFriendCode(c)).Where(f => f != null).Select(f => (object)FriendEntry(f)).ToList();
        }

        /// <summary>The ten deck slots the client keeps (GoePartyScene.DeckInfo), as it last sent them; a slot not
        /// sent yet is an empty deck.</summary>
        static List<object> Formations(UserRecord u)
        {
            var decks = JsonSerializer.Deserialize<List<JsonElement>>(u.Decks).Cast<object>().ToList();
            for (int i = decks.Count + 1; i <= 10; i++) decks.Add(R("deck_id", i));
            return decks;
        }

        static List<object> TicketData(UserRecord u)
        {
            return Products.Select(p => (object)R("product_id", p[0], "price", p[1], "ticket_count", p[2], "ticket_bonus_count", p[3],
                "item_id", 0, "buy_ok", 1, "pushed_flg", 0, "completed_flg", 0)).Concat(Packages.Select(p => (object)R("product_id", p[0],
                "price", p[1], "ticket_count", p[2], "ticket_bonus_count", 0, "item_id", ((int[])p[3])[0],
                "buy_ok", Bought(u, p) < (int)p[4] ? 1 : 0, "pushed_flg", 0, "completed_flg", 0))).ToList();
        }

        /// <summary>The packages on sale: product id, price, tickets, the items that come with them, purchases allowed an account.</summary>
        public static readonly object[][] Packages = { new object[] { "package_1", 980, 10, new[] { 980001 }, 1 } };

        /// <summary>When the packages' sale ends.</summary>
        public DateTime PackageSaleEnd = DateTime.Now.AddDays(7);

        static int Bought(UserRecord u, object[] package)
        {
            int n;
            u.Bought.TryGetValue((string)package[0], out n);
            return n;
        }

        static void Pay(UserRecord u, long gold)
        {
            if (gold < 0 || u.Gold < gold) throw new ApiError(ErrorCodes.CostOff);
            u.Gold -= gold;
        }

        static void UseItem(UserRecord u, int id, int num)
        {
            int have;
            if (!u.Items.TryGetValue(id, out have) || have < num) throw new ApiError(ErrorCodes.CostOff);
            u.Items[id] = have - num;
        }

        static void AddItem(UserRecord u, int id, int num)
        {
            int have;
            u.Items.TryGetValue(id, out have);
            u.Items[id] = have + num;
        }

        static void Rename(UserRecord u, string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ApiError(ErrorCodes.UserName);
            u.Name = name;
        }

        Dictionary<string, Func<Request, Dictionary<string, object>>> Table()
        {
            var t = new Dictionary<string, Func<Request, Dictionary<string, object>>>();
            // --- slots, accounts, login
            t["slotchk"] = q => R("slotdata", Enumerable.Range(1, 3).Select(i => Users.ByLogin(q.S("loginid" + i)))
                .Select(u => (object)(u == null ? R("user_name", string.Empty, "fcd", 0) : R("user_name", u.Name, "fcd", u.FriendCode))).ToList());
            t["regist"] = q =>
            {
                if (string.IsNullOrEmpty(q.S("loginid"))) throw new ApiError(ErrorCodes.DbSearch);
                if (Users.ByLogin(q.S("loginid")) != null) throw new ApiError(20000002);
                if (string.IsNullOrEmpty(q.S("user_name"))) throw new ApiError(ErrorCodes.UserName);
                UserRecord u = Users.Add(q.S("loginid"), q.S("user_name"));
                u.LangType = q.I("lang_type");
                u.TimeZone = q.I("time_zone");
                return R();
            };
            t["login"] = q =>
            {
                UserRecord u = Users.ByLogin(q.S("loginid"));
                if (u == null) throw new ApiError(ErrorCodes.DbSearch);
                u.Session = Security.RandomText(16);
                u.LastLogin = DateTime.Now;
                return R("skey", u.Session, "friend_cd", u.FriendCode);
            };
            t["userdelete"] = q => { Users.Remove(q.User); return R(); };
            // A reset account keeps its login and friend code; the client shows the name "zenvitia" as an empty slot.
            t["user_reset"] = q => { Users.Reset(q.User); return R(); };
            t["change_user_name"] = q => { Rename(q.User, q.S("user_name")); return R("tutorial_data", q.User.Tutorial, "charged_ticket", q.User.ChargedTicket); };
            t["save_user_tutorial"] = q => { q.User.Tutorial = q.S("tutorials"); return R(); };
            t["sns_linked_cancel"] = q => { if (q.I("sns_type") == 1) q.User.TwitterName = string.Empty; else q.User.FacebookName = string.Empty; return R(); };
            t["post_apns_device"] = q => { q.User.DeviceToken = q.S("device_token"); return R(); };
            t["log_user_billing_err"] = q => R();
            // --- takeover: a pass code for the account, then a new login id for whoever gives code and pass code
            t["Takeover_View"] = q =>
            {
                if (q.User.PassCode.Length == 0) q.User.PassCode = Security.RandomText(8);
                string iv = Security.RandomText(8);
                return R("friend_pass_cd", Security.DesEncode(q.User.PassCode, iv), "iv", iv);
            };
            t["Takeover_Run"] = q =>
            {
                UserRecord u = Users.ByFriendCode(q.I("friend_cd"));
                string pass;
                try { pass = Security.DesDecode(q.S("friend_pass_cd"), q.S("iv")); }
                catch (Exception) { throw new ApiError(ErrorCodes.NotFriendCode); }
                if (u == null || u.PassCode.Length == 0 || pass != u.PassCode) throw new ApiError(ErrorCodes.NotFriendCode);
                u.PassCode = string.Empty;
                Users.Rekey(u, Guid.NewGuid().ToString());
                string iv = Security.RandomText(8);
                return R("loginid", Security.DesEncode(u.LoginId, iv), "iv", iv);
            };
            // --- start of play and the world map
            t["getstartgamedata"] = q =>
            {
                UserRecord u = q.User;
                return Wallet(u, R("title_name_id", u.TitleNameId, "friend_cd", u.FriendCode, "title_name_id_list", u.Titles,
                    "stage_data", Stages(u), "chara_data", CharaInfo(u), "item_data", ItemData(u),
                    "npc_data", NpcData(u), "skill_level", u.SkillLevels, "skill_levelt", new List<int>(),
                    "tutorial_data", u.Tutorial, "ticket_data", TicketData(u), "friend_data", Friends(q), "nst", Now(),
                    "mp", u.MaterialPoint, "ep", new List<int>(), "clear_quest_ids", u.ClearedQuests,
                    "twitter_screen_name", u.TwitterName, "facebook_name", u.FacebookName));
            };
            t["getstageinfo"] = q => R("stage_event_data", new List<object>(), "total_friend_point", q.User.FriendPoint);
            t["getstagedetail"] = q => R("bonus_power", new List<object>());
            t["world_map"] = q =>
            {
                UserRecord u = q.User;
                var news = u.News.Where(n => (int)n["news_id"] > q.I("news_id")).ToList();
                // friend_point_diff: the friend points gained since the last world map, shown beside the total.
                int gained = Math.Max(0, u.FriendPoint - u.FriendPointSeen);
                u.FriendPointSeen = u.FriendPoint;
                return R("stage_event_data", new List<object>(), "total_friend_point", u.FriendPoint,
                    "helperlist", Helpers(q), "popup_data", LoginBonus(u, Wallet(u, R("info_count", news.Count, "friend_point_diff", gained))),
                    "user_type", 0, "onst", "0", "cgbsi", new List<object>(),
                    "ntrde", 1);    // the tickets a deck slot costs (extensiondeck)
            };
            t["admin_popup"] = q => R("popup_data", R("news_message", string.Empty));
            t["user_popup"] = q => R("popup_data", Wallet(q.User, R("info_count", q.User.News.Count(n => (int)n["news_id"] > q.I("news_id")))));
            t["banner"] = q => R("banner", new List<object>());
            t["ticker"] = q => R("ticker", Ticker.Select(line => (object)R("ticker_text", line, "ticker_url", string.Empty)).ToList());
            t["tips"] = q => R("tips", new List<object>());
            // The character help's rows: the characters (itemdatas category 0), each with its text and sort.
            t["character_movie"] = q => R("character_movie", Table("itemdatas").Values.Where(row => Cell(row, "category") == 0)
                .Select(row => (object)R("id", Cell(row, "item_id"), "btn_text_id", Cell(row, "text"), "sort_id", Cell(row, "sort"),
                    "enable_flg", 1)).ToList());
            t["get_server_time"] = q =>
            {
                DateTime client;
                bool ok = DateTime.TryParseExact(q.S("nct"), "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out client);
                return R("onst", ok ? ((long)(DateTime.Now - client).TotalSeconds).ToString() : "0");
            };
            t["get_event_stage_push"] = q => R("esph", q.S("esph"), "event_stage_push", new List<object>());
            t["url_scheme_present"] = q => R("present_state", 0, "collab_id", q.I("collab_id"));
            t["review_wrote"] = q =>
            {
                if (q.User.Reviewed) throw new ApiError(10000069);
                q.User.Reviewed = true; q.User.FriendPoint += 10;
                return R("charged_ticket", q.User.ChargedTicket, "friend_point", q.User.FriendPoint);
            };
            // --- friends and inbox
            t["getfriendlist"] = q => R("friend_data", Friends(q));
            t["searchfriendcd"] = q =>
            {
                UserRecord f = Users.ByFriendCode(q.I("friend_cd"));
                return R("friend_data", f == null || f == q.User ? new List<object>() : new List<object> { FriendEntry(f) });
            };
            t["friendrequest"] = q =>
            {
                UserRecord f = Users.ByFriendCode(q.I("friend_cd"));
                if (f == null || f == q.User || f.Banned.Contains(q.User.FriendCode)) return R("request_sucsses", 0);
                if (q.User.Friends.Contains(f.FriendCode)) throw new ApiError(ErrorCodes.AlreadyFriend);
                Users.Post(f, 0, q.User, string.Empty, 0);
                return R("request_sucsses", 1, "friend_data", new List<object> { FriendEntry(f) });
            };
            t["approvalfriendrequest"] = q =>
            {
                var news = q.User.News.FirstOrDefault(n => (int)n["news_id"] == q.I("news_id") && (int)n["news_type"] == 0);
                UserRecord f = news == null ? null : Users.ByFriendCode((int)((Dictionary<string, object>)news["news_friend"])["friend_cd"]);
                if (f == null) throw new ApiError(ErrorCodes.NotFriendCode);
                if (q.User.Friends.Count >= 50) throw new ApiError(ErrorCodes.MyFriendMax);
                q.User.News.Remove(news);
                if (!q.User.Friends.Contains(f.FriendCode)) { q.User.Friends.Add(f.FriendCode); f.Friends.Add(q.User.FriendCode); }
                return R("friend_data", FriendEntry(f));
            };
            t["friend_ban"] = q =>
            {
                int code = q.I("friend_cd");
                q.User.Friends.Remove(code); q.User.Banned.Add(code);
                UserRecord f = Users.ByFriendCode(code);
                if (f != null) f.Friends.Remove(q.User.FriendCode);
                return R();
            };
            t["postfriendmessage"] = q => Send(q, 3, q.S("message"), 0);
            t["postfriendgift"] = q =>
            {
                UseItem(q.User, q.I("item_id"), 1);
                Send(q, 1, string.Empty, q.I("item_id"));
                AddItem(Users.ByFriendCode(q.I("friend_cd")), q.I("item_id"), 1);
                return R("item_data", ItemData(q.User, new[] { q.I("item_id") })[0]);
            };
            t["getnewslist"] = q =>
            {
                UserRecord u = q.User;
                var news = u.News.Where(n => (int)n["news_id"] > q.I("news_id")).ToList();
                return Wallet(u, R("news_info", news.Cast<object>().ToList(),
                    "item", ItemData(u, news.Where(n => (int)n["news_type"] == 1).Select(n => (int)n["news_item"])),
                    "min_friend_req_news_id", u.News.Where(n => (int)n["news_type"] == 0).Select(n => (int)n["news_id"]).DefaultIfEmpty(0).Min(),
                    "ml", u.Medal));
            };
            t["getHelperList"] = q => R("helperlist", Helpers(q));
            t["postmutualfollower"] = q => { q.User.TwitterName = q.S("twitter_screen_name"); q.User.TwitterId = q.S("twitter_id"); return R("friend_data", Friends(q), "result_list", new List<object>()); };
            t["postfacebookfriend"] = q => { q.User.FacebookName = q.S("facebook_name"); q.User.FacebookId = q.S("facebook_id"); return R("friend_data", Friends(q), "result_list", new List<object>()); };
            // The ids of the given SNS friends who don't play.
            t["getmutualfollower"] = q => R("keri2notuser_lists", Split(q.S("friend_mutualfollower_ids")).Where(id => !Users.All.Any(u => u.TwitterId == id)).ToList());
            t["getfacebookfriend"] = q => R("keri2notuser_lists", Split(q.S("friend_facebook_ids")).Where(id => !Users.All.Any(u => u.FacebookId == id)).ToList());
            t["getuserstatus"] = q =>
            {
                UserRecord f = Users.ByFriendCode(q.I("friend_cd"));
                if (f == null) throw new ApiError(ErrorCodes.NotFriendCode);
                // The player's status as the status view reads it: his character and each piece he wears.
                return R("stat", 1, "friend_cd", f.FriendCode, "user_name", f.Name, "title_name_id", f.TitleNameId, "chara_level", f.Level,
                    "chara_job", 0, "chara_atk", 0, "chara_hp", 0, "chara_exp", (int)f.Exp, "skill_lv", 1,
                    "chara_weapon", Worn(f, f.Weapon), "chara_acce", Worn(f, f.Accessory), "chara_princess", Worn(f, f.Princess),
                    "chara_p_acc1", Worn(f, f.PrincessAcc1), "chara_p_acc2", Worn(f, f.PrincessAcc2), "chara_sup", Worn(f, f.Supporter));
            };
            t["getrankingdata"] = q => Ranking(q, q.I("ranking_type") == 2);
            t["GetLimitRankingData"] = q =>
            {
                var list = Rank(q, q.I("rt") == 2);
                int mine = list.FindIndex(e => (int)e["friend_cd"] == q.User.FriendCode);
                return R("mr", mine + 1, "mc", (int)q.User.Gold, "mp", list.Count == 0 ? 0 : 100 * (mine + 1) / list.Count,
                    "rd", list.Select(e => { e["per"] = 0; return (object)e; }).ToList());
            };
            // --- equipment, party, growth
            t["changeuserequip"] = q =>
            {
                // -1: the slot did not change.
                UserRecord u = q.User;
                Func<string, int, int> slot = (key, now) => q.I(key, -1) == -1 ? now : q.I(key);
                u.Weapon = slot("weapon_id", u.Weapon); u.Accessory = slot("weapon_accessories", u.Accessory); u.Princess = slot("princess_avatar_id", u.Princess);
                u.PrincessAcc1 = slot("p_acc_1", u.PrincessAcc1); u.PrincessAcc2 = slot("p_acc_2", u.PrincessAcc2); u.Supporter = slot("s_id", u.Supporter);
                return R("chara_info", CharaInfo(u), "tutorial_data", u.Tutorial);
            };
            t["getuserdeck"] = q => R("select_deck", q.User.SelectDeck, "deck_num", q.User.DeckNum, "npc_formation_arr", Formations(q.User));
            t["changecurrentdeck"] = q => { q.User.SelectDeck = q.I("deck_id"); return R("chara_info", CharaInfo(q.User)); };
            t["changenpcformation"] = q =>
            {
                if (q.I("select_deck") < 1 || q.I("select_deck") > q.User.DeckNum || !q.S("npc_formation").StartsWith("[")) throw new ApiError(ErrorCodes.DbSearch);
                q.User.SelectDeck = q.I("select_deck");
                q.User.Decks = q.S("npc_formation");
                return R("chara_info", CharaInfo(q.User), "npc_formation_arr", Formations(q.User));
            };
            t["extensiondeck"] = q =>
            {
                if (q.User.ChargedTicket < 1) throw new ApiError(10000105);
                q.User.ChargedTicket--; q.User.DeckNum++;
                return R("charged_ticket", q.User.ChargedTicket, "deck_num", q.User.DeckNum);
            };
            t["hirenpc"] = q =>
            {
                Pay(q.User, q.L("use_gold"));
                q.User.NpcLevels[q.I("npc_id")] = 1;
                return R("after_gold", q.User.Gold, "item_data", new List<object>(), "npc_data", NpcData(q.User));
            };
            t["levelupnpc"] = q =>
            {
                // npc_level: the levels each companion (its character item, npc_id) gained.
                UserRecord u = q.User;
                Pay(u, q.L("use_gold"));
                List<int> ids = q.Ints("npc_id"), levels = q.Ints("npc_level"), wnpc = q.Ints("weapon_npc_id"), wids = q.Ints("weapon_item_id");
                for (int i = 0; i < ids.Count && i < levels.Count; i++)
                {
                    if (ids[i] == 0) continue;
                    if (!u.Items.ContainsKey(ids[i])) throw new ApiError(ErrorCodes.DbSearch);
                    int level;
                    u.ItemLevels[ids[i]] = u.NpcLevels[ids[i]] = (u.ItemLevels.TryGetValue(ids[i], out level) ? level : 1) + levels[i];
                }
                for (int i = 0; i < wnpc.Count && i < wids.Count; i++) if (wnpc[i] != 0) u.NpcWeapons[wnpc[i]] = wids[i];
                return R("after_gold", u.Gold, "item_data", ItemData(u, ids.Where(id => id != 0)), "npc_data", NpcData(u));
            };
            t["learnskill"] = q =>
            {
                Pay(q.User, q.L("use_gold"));
                // skill_id is the job id (from 1); the levels are kept by job id - 1.
                int skill = q.I("skill_id") - 1;
                if (skill < 0 || skill > 1000) throw new ApiError(ErrorCodes.DbSearch);
                while (q.User.SkillLevels.Count <= skill) q.User.SkillLevels.Add(1);
                q.User.SkillLevels[skill] = q.I("after_level");
                return R("after_gold", q.User.Gold, "skill_level", q.User.SkillLevels);
            };
            t["refiningitem"] = q =>
            {
                // Each copy used fills the item's gauge by its refining value (twice for a copy of the item itself).
                // An item (at 1, mastered) whose gauge reaches itemmasters gage_lv<level> goes up a level and empties;
                // a supporter (at 0) spends its gauge on the levels' supporter_data exp, up to its rank's top level.
                // No great success is rolled here (gsf 0).
                UserRecord u = q.User;
                int item = q.I("refining_item_id"), level, gage, master;
                u.ItemMasters.TryGetValue(item, out master);
                if (!u.Items.ContainsKey(item) || q.I("at") != 0 && master != 1) throw new ApiError(ErrorCodes.DbSearch);
                Pay(u, q.L("use_gold"));
                level = u.ItemLevels.TryGetValue(item, out level) ? level : 1;
                u.ItemGages.TryGetValue(item, out gage);
                foreach (int id in q.Ints("coist_item_id"))
                {
                    UseItem(u, id, 1);
                    gage += PatchFiles.Int("itemdatas", id, "refining_value") * (id == item ? 2 : 1);
                }
                if (q.I("at") == 0)
                {
                    string[] tops = PatchFiles.Cell("textdatas", 800004004, "text").Split('$');
                    int top = int.Parse(tops[Math.Clamp(PatchFiles.Int("itemdatas", item, "rank"), 0, tops.Length - 1)]), exp;
                    while (level < top && (exp = PatchFiles.Int("supporter_data", item * 100 + level, "exp")) > 0 && gage >= exp) { level++; gage -= exp; }
                }
                else if (gage >= PatchFiles.Int("itemmasters", item, "gage_lv" + level)) { level++; gage = 0; }
                u.ItemLevels[item] = level;
                u.ItemGages[item] = gage;
                return Wallet(u, R("after_gold", u.Gold, "chara_info", CharaInfo(u), "refining_item_level", level,
                    "refining_item_exp", 0, "refining_item_gage", gage, "refining_item_master_flag", master, "gsf", 0, "item_data", ItemData(u)));
            };
            t["mixed"] = q =>
            {
                UserRecord u = q.User;
                Pay(u, q.L("need_gold"));
                List<int> ids = q.Ints("mix_item_id"), nums = q.Ints("mix_item_num");
                for (int i = 0; i < ids.Count && i < nums.Count; i++) UseItem(u, ids[i], nums[i]);
                AddItem(u, q.I("comp_id"), 1);
                return Wallet(u, R("after_gold", u.Gold, "chara_info", CharaInfo(u), "item_data", ItemData(u, ids.Concat(new[] { q.I("comp_id") })),
                    "get_item", ItemData(u, new[] { q.I("comp_id") })[0], "mix_result", 0, "tutorial_data", u.Tutorial));
            };
            t["sellitem"] = q =>
            {
                UserRecord u = q.User;
                List<int> ids = q.Ints("sell_item_id"), nums = q.Ints("sell_item_num");
                for (int i = 0; i < ids.Count && i < nums.Count; i++) UseItem(u, ids[i], nums[i]);
                u.Gold += Math.Max(0, q.L("sell_gold"));
                return R("after_gold", u.Gold, "after_point", u.MaterialPoint, "item_data", ItemData(u, ids));
            };
            t["evolutionSupporter"] = q =>
            {
                // The supporter (sid) and its materials (umid, un) become the evolved supporter (asid).
                UserRecord u = q.User;
                if (!u.Items.ContainsKey(q.I("sid"))) throw new ApiError(ErrorCodes.DbSearch);
                Pay(u, q.L("use_gold"));
                UseItem(u, q.I("umid"), q.I("un"));
                UseItem(u, q.I("sid"), 1);
                AddItem(u, q.I("asid"), 1);
                if (q.S("npc_formation").StartsWith("[")) u.Decks = q.S("npc_formation");
                return R("after_gold", u.Gold, "bsid", ItemData(u, new[] { q.I("sid") })[0], "asid", ItemData(u, new[] { q.I("asid") })[0],
                    "aumn", u.Items[q.I("umid")], "npc_formation", Formations(u), "chara_info", CharaInfo(u));
            };
            t["plus_one"] = q =>
            {
                // The +1 item (iid) a companion (cid, its plus_one_item) takes: one copy more of the companion.
                UserRecord u = q.User;
                if (!u.Items.ContainsKey(q.I("cid")) || PatchFiles.Int("itemdatas", q.I("cid"), "plus_one_item") != q.I("iid")) throw new ApiError(ErrorCodes.DbSearch);
                UseItem(u, q.I("iid"), 1);
                AddItem(u, q.I("cid"), 1);
                return R("ui", ItemData(u, new[] { q.I("iid") })[0], "pc", ItemData(u, new[] { q.I("cid") })[0]);
            };
            // --- battle
            t["battleplanning"] = q =>
            {
                UserRecord u = q.User;
                // the rank's entry cost, as the cost popup shows it (stagedatas need_coin_rank<rank>)
                int cost = PatchFiles.Int("stagedatas", q.I("stage_id"), "need_coin_rank" + q.I("stage_rank"));
                if (u.Gold < cost) throw new ApiError(ErrorCodes.CheetCoin);
                u.Gold -= cost;
                u.BattleToken = RandomNumberGenerator.GetInt32(1, int.MaxValue);
                u.BattleStage = q.I("stage_id"); u.BattleRank = q.I("stage_rank");
                Dictionary<string, object> plan = u.BattlePlan = PlanStage(u.BattleStage, u.BattleRank);
                plan["token"] = u.BattleToken; plan["stage_id"] = u.BattleStage; plan["stage_rank"] = u.BattleRank;
                plan["ep"] = new List<int>(); plan["s_atk"] = 0; plan["s_hp"] = 0;
                return R("battle_planning", plan);
            };
            t["battle_recovery"] = q =>
            {
                if (q.I("token") != q.User.BattleToken || q.User.BattleToken == 0) throw new ApiError(10000070);
                // the battle dealt again: the plan the planning gave
                return R("battle_recovery", q.User.BattlePlan);
            };
            t["battleresult"] = q =>
            {
                UserRecord u = q.User;
                if (q.I("token") != u.BattleToken || u.BattleToken == 0) throw new ApiError(10000070);
                u.BattleToken = 0;
                u.Gold += Math.Max(0, ParseInt(q.Plain("small_coin"))) + Math.Max(0, ParseInt(q.Plain("big_coin")));
                SpendBattleTickets(q, u);
                int best;
                u.StageRanks.TryGetValue(u.BattleStage, out best);
                u.StageRanks[u.BattleStage] = Math.Max(best, u.BattleRank);
                return R("battle_result", Wallet(u, R("coin_total", u.Gold, "chara_data", GrantBattle(u), "item_data", ItemData(u),
                    "stage_data", Stages(u), "tutorial_data", u.Tutorial, "ml", u.Medal, "ep", new List<int>())));
            };
            t["battle_abort"] = q =>
            {
                if (q.User.BattleToken != 0 && q.I("token") == q.User.BattleToken) SpendBattleTickets(q, q.User);
                q.User.BattleToken = 0;
                return Wallet(q.User, R());
            };
            // --- gacha, tickets, purchases (the store's receipts come from the billing stand-in: unpaid unless a test pays)
            t["SlotView"] = q => R("slot_data", R("slot_message", R("news_message", string.Empty, "news_url", string.Empty),
                "slot_infos", Machines.Select(m => (object)R("slot_type", m[0], "slot_id", m[1], "btn_id", m[2], "btn_pict_id", 0,
                    "need_ticket", m[3], "level_interval", 5, "campaign_flg", 0, "pict_url", string.Empty)).ToList()));
            t["SlotRun"] = q =>
            {
                UserRecord u = q.User;
                int times = q.I("repeat");
                // The start tutorial's one free draw: a medal machine (type 6) with slot id 0, while its flag is unset.
                bool tutorial = q.I("slot_type") == 6 && q.I("slot_id") == 0 && (Convert.ToInt32(u.Tutorial, 16) & (1 << 4)) == 0;
                object[] machine = tutorial ? Machines[1] : Machines.FirstOrDefault(m => (int)m[1] == q.I("slot_id") && (int)m[0] == q.I("slot_type"));
                if (machine == null || (times != 1 && times != 10) || (tutorial && times != 1)) throw new ApiError(ErrorCodes.SlotId);
                if (!tutorial) PayTickets(u, (int)machine[0], (int)machine[3] * times);
                int[] lineup = (int[])machine[4];
                var items = new List<object>();
                for (int i = 0; i < times; i++)
                {
                    int id = lineup[RandomNumberGenerator.GetInt32(lineup.Length)];
                    AddItem(u, id, 1);
                    items.Add(R("item_id", id, "item_level", 1, "item_num", u.Items[id], "item_exp", 0, "master_flg", 0));
                }
                return R("slot_data", R("item", items, "friend_point", u.FriendPoint, "charged_ticket", u.ChargedTicket,
                    "gticket", u.GoldTicket, "nticket", u.NaviTicket, "cticket", u.ContinueTicket), "tutorial_data", u.Tutorial);
            };
            t["getticketdata"] = q => R("ticket_data", TicketData(q.User), "campaign_id", 0, "purchased", q.User.Purchased > 0 ? 1 : 0,
                "first_campaign_flg", 0, "first_campaign_product_id", string.Empty);
            t["GetPurchaseCampain"] = q => R("c_data", Packages.Select(p => (object)R("pid", p[0], "tc", p[2],
                "cet", PackageSaleEnd.ToString("yyyy-MM-dd HH:mm:ss"), "pc", Bought(q.User, p), "nc", 0, "item", p[3])).ToList());
            t["check_ticket_bonus_campaign"] = q => R("pushed_flg", q.I("type") == 1 ? 1 : 0, "completed_flg", 0);
            t["purchase_history"] = q => R("purchased", q.User.Purchased > 0 ? 1 : 0, "buy_ticket", q.User.ChargedTicket, "gift_ticket", 0);
            t["buyitemforandroid"] = q => Buy(q, q.S("purchase_data"));
            t["buyitemforios"] = q => Buy(q, q.S("receipt"));
            // --- quests and achievements
            t["quest_view"] = q => R("clear_quest_ids", q.User.ClearedQuests);
            t["quest_clear"] = q =>
            {
                foreach (int id in q.Ints("quest_ids")) if (!q.User.ClearedQuests.Contains(id)) q.User.ClearedQuests.Add(id);
                return R("clear_quest_ids", q.User.ClearedQuests);
            };
            t["changetitlename"] = q => { q.User.TitleNameId = q.I("title_name_id"); return R(); };
            t["sns_popup"] = q => { q.User.FriendPoint += 5; return R("charged_ticket", q.User.ChargedTicket, "friend_point", q.User.FriendPoint, "cticket", q.User.ContinueTicket); };
            t["get_clear_achievement"] = q => R("cal", q.User.ClearedAchievements);
            t["achievement_clear"] = q =>
            {
                var added = q.Ints("achievement_ids").Where(id => !q.User.ClearedAchievements.Contains(id)).ToList();
                q.User.ClearedAchievements.AddRange(added);
                // Each newly cleared achievement's rewards: item_id_n x item_num_n of mst_achievements, up to the first 0.
                var items = new List<int>();
                foreach (int id in added)
                    for (int n = 1, item; (item = PatchFiles.Int("mst_achievements", id, "item_id_" + n)) > 0; n++)
                    {
                        AddItem(q.User, item, PatchFiles.Int("mst_achievements", id, "item_num_" + n));
                        items.Add(item);
                    }
                return Wallet(q.User, R("cal_item", ItemData(q.User, items), "ml", q.User.Medal));
            };
            t["get_number_of_achievement"] = q => R("val", Users.All.Count(u => u.ClearedAchievements.Contains(q.I("aid"))), "et", DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"));
            // --- supporter search
            t["get_search_info"] = q =>
            {
                UserRecord u = q.User;
                return R("nst", Now(), "token", u.SearchToken, "sid", u.SearchSupporter, "sl", u.SearchPlace, "ai", u.SearchItem,
                    "st", u.SearchTime, "set", u.SearchToken == -1 ? string.Empty : u.SearchEnd.ToString("yyyy-MM-dd HH:mm:ss"));
            };
            t["start_search"] = q =>
            {
                UserRecord u = q.User;
                if (u.SearchToken != -1) throw new ApiError(ErrorCodes.DbSearch);
                if (q.I("ai") > 0) UseItem(u, q.I("ai"), 1);
                u.SearchToken = RandomNumberGenerator.GetInt32(1, int.MaxValue);
                u.SearchSupporter = q.I("sid"); u.SearchPlace = q.I("sl"); u.SearchItem = q.I("ai"); u.SearchTime = q.I("st");
                // The search lasts as long as the client's scale shows: 60, 180 or 540 minutes.
                u.SearchEnd = DateTime.Now.AddMinutes(new[] { 0, 60, 180, 540 }[Math.Max(0, Math.Min(3, u.SearchTime))]);
                return R("set", u.SearchEnd.ToString("yyyy-MM-dd HH:mm:ss"), "token", u.SearchToken);
            };
            t["result_search"] = q =>
            {
                UserRecord u = q.User;
                if (u.SearchToken == -1 || q.I("token") != u.SearchToken) throw new ApiError(10000070);
                bool done = DateTime.Now >= u.SearchEnd;
                u.SearchToken = -1;
                // A finished search finds one of the item it looked for.
                if (done) AddItem(u, u.SearchPlace, 1);
                return R("result", done ? 1 : 0, "sid", u.SearchSupporter, "sl", u.SearchPlace,
                    "item", done ? ItemData(u, new[] { u.SearchPlace }) : new List<object>());
            };
            // --- casino
            t["casino_info"] = q => Casino(q.User, R());
            t["casino_slot_planning"] = q =>
            {
                UserRecord u = q.User;
                if (u.CasinoStamina <= 0) throw new ApiError(ErrorCodes.CostOff);
                u.CasinoStamina--;
                u.CasinoToken = RandomNumberGenerator.GetInt32(1, int.MaxValue);
                // The results of the forty spins the client plays before it sends them (its RESULT_SEND_PLAY_COUNT): a
                // miss ("999") or three of a paying symbol, among those the client's mst_casino_slot_reel_stop table shows.
                var results = Enumerable.Range(0, 40).Select(i => RandomNumberGenerator.GetInt32(10) < 6 ? "999"
                    : RandomNumberGenerator.GetInt32(2) == 0 ? "222" : "333").ToArray();
                q.Encrypt.Add("sr");
                return Casino(u, R("token", u.CasinoToken, "fgn", new List<int> { 3, 5 }, "sr", string.Join(",", results)));
            };
            t["casino_slot_result"] = q =>
            {
                UserRecord u = q.User;
                if (u.CasinoToken == 0 || q.I("token") != u.CasinoToken) throw new ApiError(ErrorCodes.CasinoToken);
                u.CasinoToken = 0;
                long medal = q.L("cm", u.Medal);
                u.Medal = Math.Max(0, medal);
                u.CasinoEnemyHp = Math.Max(0, ParseInt(q.Plain("seh")));
                u.CasinoDefeats += Math.Max(0, ParseInt(q.Plain("sdc")));
                return Casino(u, R());
            };
            // The purchase window's terms: bet limit, its step and price; the medal holding limit, its first
            // value, top, step and price; the stamina's price; the coins a medal costs.
            t["casino_purchase_info"] = q => R("stage_id", q.I("stage_id"), "bm", CasinoBetTop, "bu", CasinoBetStep, "bf", 100,
                "btp", 1, "mef", 1000, "mem", q.User.CasinoMedalLimit, "meem", CasinoMedalTop, "meu", CasinoMedalStep, "metp", 1,
                "stp", 1, "erc", CasinoMedalCoins);
            t["casino_purchase"] = q =>
            {
                UserRecord u = q.User;
                switch (q.I("type"))
                {
                    case 1:     // medals for coins, up to the holding limit
                        if (q.I("men") <= 0 || u.Medal + q.I("men") > u.CasinoMedalLimit) throw new ApiError(ErrorCodes.CostOff);
                        Pay(u, (long)q.I("men") * CasinoMedalCoins);
                        u.Medal += q.I("men");
                        break;
                    case 2:     // a higher medal holding limit for a ticket
                        if (u.CasinoMedalLimit + CasinoMedalStep > CasinoMedalTop) throw new ApiError(ErrorCodes.CostOff);
                        UseTicket(u, 1);
                        u.CasinoMedalLimit += CasinoMedalStep;
                        break;
                    case -1:    // a higher bet limit for a ticket
                        if (u.CasinoBetMax + CasinoBetStep > CasinoBetTop) throw new ApiError(ErrorCodes.CostOff);
                        UseTicket(u, 1);
                        u.CasinoBetMax += CasinoBetStep;
                        break;
                    case 3:     // full stamina for a ticket
                        UseTicket(u, 1);
                        u.CasinoStamina = u.CasinoMaxStamina;
                        break;
                    default: throw new ApiError(ErrorCodes.DbSearch);
                }
                return R("charged_ticket", u.ChargedTicket, "coin", u.Gold, "cm", u.Medal, "cs", u.CasinoStamina,
                    "mem", u.CasinoMedalLimit, "bm", u.CasinoBetMax);
            };
            t["casino_prize_exchange_info"] = q => R("pil", Prizes.Select(p => (object)R("eid", p[0], "iid", p[1], "mc", p[2],
                "rn", PrizesLeft(q.User, p), "st", string.Empty, "et", string.Empty, "sort", p[4])).ToList(), "erc", 10, "hash", "1");
            t["casino_prize_exchange"] = q =>
            {
                UserRecord u = q.User;
                int[] prize = Prizes.FirstOrDefault(p => p[0] == q.I("eid") && p[1] == q.I("iid"));
                int num = q.I("in");
                if (prize == null) throw new ApiError(ErrorCodes.DbSearch);
                long cost = (long)prize[2] * num;
                if (num <= 0 || u.Medal < cost || (prize[3] != -1 && PrizesLeft(u, prize) < num)) throw new ApiError(ErrorCodes.CostOff);
                u.Medal -= cost;
                int taken;
                u.PrizesTaken.TryGetValue(prize[0], out taken);
                u.PrizesTaken[prize[0]] = taken + num;
                AddItem(u, prize[1], num);
                return Casino(u, R("item", ItemData(u, new[] { q.I("iid") })[0], "erc", 10, "gticket", u.GoldTicket));
            };
            return t;
        }

        static List<object> Stages(UserRecord u)
        {
            return u.StageRanks.Select(p => (object)R("stage_id", p.Key, "rank", p.Value, "clear", 1)).ToList();
        }

        static int ParseInt(string s) { int n; return int.TryParse(s, out n) ? n : 0; }

        static List<string> Split(string ids)
        {
            return ids.Split(',').Where(s => s.Length > 0).ToList();
        }

        static List<object> NpcData(UserRecord u)
        {
            return u.NpcLevels.Select(p => (object)R("npc_id", p.Key, "npc_level", p.Value,
                "npc_weapon", u.NpcWeapons.ContainsKey(p.Key) ? u.NpcWeapons[p.Key] : 0)).ToList();
        }

        List<object> Helpers(Request q)
        {
            return Users.All.Where(u => u != q.User && !q.User.Banned.Contains(u.FriendCode))
                .OrderByDescending(u => q.User.Friends.Contains(u.FriendCode)).Take(10).Select(u => (object)HelperEntry(u, q.User)).ToList();
        }

        /// <summary>A helper as the helper choice reads it: the player and his equipment (0 = none), friend_flg 1 for
        /// a friend, else 2, and the friend points taking him earns. The stand-in keeps no stats: atk and hp are 0.</summary>
        static Dictionary<string, object> HelperEntry(UserRecord u, UserRecord me)
        {
            bool friend = me.Friends.Contains(u.FriendCode);
            Func<int, int> id = item => Math.Max(0, item);
            Func<int, int> lv = item => u.ItemLevels.ContainsKey(item) ? u.ItemLevels[item] : 1;
            return R("friend_cd", u.FriendCode, "user_name", u.Name, "title_name_id", u.TitleNameId, "level", u.Level, "job_id", 0,
                "weapon_id", id(u.Weapon), "weapon_level", lv(u.Weapon), "acce_id", id(u.Accessory), "acce_level", lv(u.Accessory),
                "princess_id", id(u.Princess), "princess_level", lv(u.Princess), "chara_p_acc1", id(u.PrincessAcc1),
                "chara_p_acc1_lv", lv(u.PrincessAcc1), "chara_p_acc2", id(u.PrincessAcc2), "chara_p_acc2_lv", lv(u.PrincessAcc2),
                "chara_sup", id(u.Supporter), "chara_sup_lv", lv(u.Supporter), "atk", 0, "hp", 0, "skill_level", 1,
                "friend_flg", friend ? 1 : 2, "get_point", friend ? 10 : 5);
        }

        Dictionary<string, object> Send(Request q, int type, string message, int itemId)
        {
            UserRecord f = Users.ByFriendCode(q.I("friend_cd"));
            if (f == null || !q.User.Friends.Contains(f.FriendCode)) throw new ApiError(ErrorCodes.NotFriendCode);
            Users.Post(f, type, q.User, message, itemId);
            return R();
        }

        List<Dictionary<string, object>> Rank(Request q, bool friendsOnly)
        {
            return Users.All.Where(u => !friendsOnly || u == q.User || q.User.Friends.Contains(u.FriendCode)).OrderByDescending(u => u.Gold)
                .Select((u, i) => { var e = FriendEntry(u); e["rank"] = i + 1; e["coin"] = e["value"] = u.Gold; Party(u, (Dictionary<string, object>)e["chara_data"]); return e; }).ToList();
        }

        /// <summary>The job and the party of the selected deck, as the player's character and a ranking's entry show them.</summary>
        static void Party(UserRecord u, Dictionary<string, object> chara)
        {
            List<object> decks = Formations(u);
            object selected = u.SelectDeck >= 1 && u.SelectDeck <= decks.Count ? decks[u.SelectDeck - 1] : null;
            JsonElement deck = selected is JsonElement ? (JsonElement)selected : default(JsonElement), npc;
            chara["chara_job"] = 0;
            for (int n = 1; n <= 4; n++)
                chara["chara_party_" + n] = deck.ValueKind == JsonValueKind.Object
                    && deck.TryGetProperty("npc_" + n, out npc) && npc.ValueKind == JsonValueKind.Number ? npc.GetInt32() : 0;
        }

        /// <summary>A piece a player wears (item 0 when none).</summary>
        static Dictionary<string, object> Worn(UserRecord u, int id)
        {
            int num, level;
            return R("item_id", Math.Max(0, id), "item_level", u.ItemLevels.TryGetValue(id, out level) ? level : (id > 0 ? 1 : 0),
                "item_num", u.Items.TryGetValue(id, out num) ? num : 0, "item_exp", 0, "master_flg", 0);
        }

        static int Unix(DateTime t) { return (int)new DateTimeOffset(t).ToUnixTimeSeconds(); }

        Dictionary<string, object> Ranking(Request q, bool friendsOnly)
        {
            var list = Rank(q, friendsOnly);
            return R("myrank", list.FindIndex(e => (int)e["friend_cd"] == q.User.FriendCode) + 1, "mycoin", q.User.Gold,
                "update_period", q.I("update_period"), "start_period", Unix(DateTime.Today),
                "end_period", Unix(DateTime.Today.AddDays(7)), "ranking_data", list.Cast<object>().ToList());
        }

        /// <summary>The news lines of the world map's ticker.</summary>
        public List<string> Ticker = new List<string>();

        /// <summary>The login bonus items of a month's days, in turn from day 1 on.</summary>
        public int[] LoginBonusItems = { 970001, 980001, 2500001 };

        /// <summary>The month's login bonus card; the first call of a day grants that day's item and stamps the day.</summary>
        Dictionary<string, object> LoginBonus(UserRecord u, Dictionary<string, object> popup)
        {
            DateTime today = DateTime.Today;
            if (u.BonusMonth != today.Year * 100 + today.Month) { u.BonusMonth = today.Year * 100 + today.Month; u.BonusStamps = 0; }
            int days = DateTime.DaysInMonth(today.Year, today.Month), bit = 1 << (today.Day - 1);
            List<int> list = Enumerable.Range(0, days).Select(d => LoginBonusItems[d % LoginBonusItems.Length]).ToList();
            int item = list[today.Day - 1];
            popup["login_bonus"] = (u.BonusStamps & bit) == 0 ? 1 : 0;
            if ((u.BonusStamps & bit) == 0 && item > 0)
            {
                AddItem(u, item, 1);
                popup["item"] = ItemData(u, new[] { item })[0];
            }
            u.BonusStamps |= bit;
            popup["login_bonus_list"] = list; popup["login_max"] = days;
            popup["login_bonus_today"] = int.Parse(today.ToString("yyyyMMdd")); popup["login_bonus_getdata"] = u.BonusStamps;
            return popup;
        }

        static Dictionary<string, object> Casino(UserRecord u, Dictionary<string, object> reply)
        {
            if (u.CasinoStamina < u.CasinoMaxStamina && DateTime.Now - u.CasinoStaminaTime > TimeSpan.FromMinutes(30))
            {
                u.CasinoStamina++;
                u.CasinoStaminaTime = DateTime.Now;
            }
            reply["cm"] = u.Medal; reply["cs"] = u.CasinoStamina; reply["cms"] = u.CasinoMaxStamina; reply["mb"] = u.CasinoBetMax; reply["scp"] = 0;
            reply["st"] = u.CasinoStaminaTime.ToString("yyyy-MM-dd HH:mm:ss"); reply["srt"] = 1800;
            reply["sei"] = 1; reply["seh"] = u.CasinoEnemyHp; reply["sdc"] = u.CasinoDefeats; reply["sevi"] = 0;
            return reply;
        }

        /// <summary>Grants the tickets of a store receipt once per order id.</summary>
        static Dictionary<string, object> Buy(Request q, string receipt)
        {
            string product = string.Empty, order = string.Empty;
            try
            {
                using (var doc = JsonDocument.Parse(receipt))
                {
                    product = doc.RootElement.GetProperty("productId").GetString();
                    order = doc.RootElement.GetProperty("orderId").GetString();
                }
            }
            catch (Exception) { throw new ApiError(10000049); }
            object[] item = Products.FirstOrDefault(p => (string)p[0] == product);
            object[] package = Packages.FirstOrDefault(p => (string)p[0] == product);
            if (item == null && package == null) throw new ApiError(10000101);
            if (package != null && Bought(q.User, package) >= (int)package[4]) throw new ApiError(ErrorCodes.CostOff);
            if (!q.User.Orders.Add(order)) throw new ApiError(ErrorCodes.DuplicationOrder);
            if (package != null)
            {
                q.User.Bought[product] = Bought(q.User, package) + 1;
                foreach (int id in (int[])package[3]) AddItem(q.User, id, 1);
                item = new object[] { product, package[1], package[2], 0 };
            }
            q.User.ChargedTicket += (int)item[2] + (int)item[3];
            q.User.Purchased++;
            return R("charged_ticket", q.User.ChargedTicket);
        }
    }
}
