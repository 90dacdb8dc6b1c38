// Stand-in for the game server's accounts: one small record per account, kept in memory while the server runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace GameServerStandIn
{
    public class UserRecord
    {
        public string LoginId, Name, Session = string.Empty, PassCode = string.Empty;
        public int FriendCode, LangType, TimeZone;
        public long Gold = 3000, MaterialPoint, Medal;
        public int ChargedTicket, ContinueTicket = 1, GoldTicket, NaviTicket, FriendPoint;
        /// <summary>The friend points the last world map told of; the next tells the points gained since.</summary>
        public int FriendPointSeen;
        public int Level = 1, TitleNameId;
        public long Exp;
        /// <summary>The tutorial flags, as the client's hex text.</summary>
        public string Tutorial = "0";
        /// <summary>Equipment: weapon, accessory, princess, her two accessories, supporter (0 = none).</summary>
        public int Weapon, Accessory, Princess, PrincessAcc1, PrincessAcc2, Supporter;
        public Dictionary<int, int> Items = new Dictionary<int, int>();
        public Dictionary<int, int> ItemLevels = new Dictionary<int, int>();
        /// <summary>Each item's upgrade gauge, and its master flag (1: mastered, may be upgraded).</summary>
        public Dictionary<int, int> ItemGages = new Dictionary<int, int>(), ItemMasters = new Dictionary<int, int>();
        /// <summary>The experience battles gave each piece of equipment.</summary>
        public Dictionary<int, int> ItemExps = new Dictionary<int, int>();
        /// <summary>The skills' levels, by skill index.</summary>
        public List<int> SkillLevels = new List<int>();
        public Dictionary<int, int> NpcLevels = new Dictionary<int, int>();
        public Dictionary<int, int> NpcWeapons = new Dictionary<int, int>();
        /// <summary>The decks as the client last sent them (JSON array text).</summary>
        public string Decks = "[]";
        public int SelectDeck = 1, DeckNum = 1;
        /// <summary>Stage id to the best rank cleared.</summary>
        public Dictionary<int, int> StageRanks = new Dictionary<int, int>();
        public List<int> Titles = new List<int>(), Friends = new List<int>(), Banned = new List<int>();
        public List<int> ClearedAchievements = new List<int>(), ClearedQuests = new List<int>();
        public List<Dictionary<string, object>> News = new List<Dictionary<string, object>>();
        public string TwitterName = string.Empty, FacebookName = string.Empty, TwitterId = string.Empty, FacebookId = string.Empty;
        public int BattleToken, BattleStage, BattleRank;
        /// <summary>The battle on, as it was dealt (the battle planning's reply).</summary>
        public Dictionary<string, object> BattlePlan;
        public int SearchToken = -1, SearchSupporter, SearchPlace, SearchItem = -1, SearchTime;
        public DateTime SearchEnd;
        public int CasinoStamina = 5, CasinoMaxStamina = 5, CasinoToken, CasinoEnemyHp = 100, CasinoDefeats;
        public DateTime CasinoStaminaTime = DateTime.Now;
        public int CasinoMedalLimit = 1000, CasinoBetMax = 100;
        /// <summary>Casino prizes exchanged, by exchange id.</summary>
        public Dictionary<int, int> PrizesTaken = new Dictionary<int, int>();
        public HashSet<string> Orders = new HashSet<string>();
        /// <summary>Purchases by product id (the packages allow a few).</summary>
        public Dictionary<string, int> Bought = new Dictionary<string, int>();
        public int Purchased;
        public bool Reviewed;
        /// <summary>The push token of the account's device.</summary>
        public string DeviceToken = string.Empty;
        /// <summary>The login bonus card's month (yyyyMM) and its stamped days (bit n: day n + 1).</summary>
        public int BonusMonth, BonusStamps;
        public DateTime LastLogin = DateTime.Now;
    }

    public class UserStore
    {
        readonly Dictionary<string, UserRecord> byLogin = new Dictionary<string, UserRecord>();
        int nextNews = 1;

        public IEnumerable<UserRecord> All { get { return byLogin.Values; } }

        public UserRecord ByLogin(string loginId)
        {
            UserRecord user;
            return loginId != null && byLogin.TryGetValue(loginId, out user) ? user : null;
        }

        public UserRecord ByFriendCode(int code) { return All.FirstOrDefault(u => u.FriendCode == code); }

        public UserRecord BySession(string session)
        {
            return string.IsNullOrEmpty(session) ? null : All.FirstOrDefault(u => u.Session == session);
        }

        /// <summary>A new account with a free nine-digit friend code.</summary>
        public UserRecord Add(string loginId, string name)
        {
            int code;
            do code = RandomNumberGenerator.GetInt32(100000000, 1000000000); while (ByFriendCode(code) != null);
            var user = new UserRecord { LoginId = loginId, Name = name, FriendCode = code };
            byLogin[loginId] = user;
            return user;
        }

        public void Remove(UserRecord user)
        {
            byLogin.Remove(user.LoginId);
            foreach (UserRecord other in All) other.Friends.Remove(user.FriendCode);
        }

        /// <summary>Starts an account's game over; it keeps its login, friend code and session, named "zenvitia"
        /// (the client shows that name as an empty slot).</summary>
        public void Reset(UserRecord user)
        {
            byLogin[user.LoginId] = new UserRecord {
                LoginId = user.LoginId, FriendCode = user.FriendCode, Session = user.Session, Name = "zenvitia" };
        }

        /// <summary>Moves an account to a new login id; the old one no longer logs in.</summary>
        public void Rekey(UserRecord user, string loginId)
        {
            byLogin.Remove(user.LoginId);
            user.LoginId = loginId;
            user.Session = string.Empty;
            byLogin[loginId] = user;
        }

        /// <summary>Puts a friend request (type 0), a gift (1) or a message (3) in an account's inbox; its title is
        /// text 2004100 + type, a request's text 2004110 (2004111 once they are friends).</summary>
        public void Post(UserRecord to, int type, UserRecord from, string message, int itemId)
        {
            to.News.Add(new Dictionary<string, object> {
                { "news_id", nextNews++ }, { "news_type", type }, { "news_time", GameServer.Now() }, { "news_title", 2004100 + type },
                { "news_friend", GameServer.FriendEntry(from) }, { "news_name", from.Name },
                { "news_message", message }, { "news_text", type == 0 ? 2004110 : 0 }, { "news_item", itemId } });
        }
    }
}
