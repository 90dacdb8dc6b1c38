/*
 * Checks GoeGenericFunction's rules against bare singletons rather than a full login. Each test
 * calls Setup to reset the engine host and make the data table, dynamic status, user status and
 * generic function objects. It then loads only the master rows it needs through Table and feeds
 * state in through dsm. Results are read back from gf's return values or through user. The tests
 * cover casino admission, rank openings and job ids, the server clock and date parsing, deck and
 * item round trips, and friend code shuffling.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// The rules GoeGenericFunction decides for the screens: casino admission, ranks and transmigrated jobs,
// the server's clock, the player's data from the server (decks, items) and the shown friend code.
public class GenericFunctionTests
{
    /// <summary>
    /// Set anew by each Setup, so every test must call Setup before touching them.
    /// </summary>
    GoeGenericFunction gf;
    GoeDynamicStatusManager dsm;
    GoeUserStatusManager user;

    // The "login" scene's singletons these helpers read.
    void Setup()
    {
        EngineHost.Reset();
        // No reference is kept: Table and the helpers reach this object through
        // GoeDataTableManager.Instance.
        new GameObject("GoeDataTableManager").AddComponent<GoeDataTableManager>();
        dsm = new GameObject("GoeDynamicStatusManager").AddComponent<GoeDynamicStatusManager>();
        user = new GameObject("GoeUserStatusManager").AddComponent<GoeUserStatusManager>();
        gf = new GameObject("GoeGenericFunction").AddComponent<GoeGenericFunction>();
    }

    // A master table from CSV text, loaded as the game loads one (a TextAsset).
    static void Table(string name, string csv)
    {
        // The CSV is written under the test's base directory and read back with Resources.Load by
        // the path without its extension. A second call with the same name overwrites the first
        // file.
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "GenericFunctionTests");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, name + ".csv"), csv);
        GoeDataTableManager.Instance.LoadTextTable(name, null, (TextAsset)Resources.Load("GenericFunctionTests/" + name, typeof(TextAsset)));
    }

    /// <summary>
    /// One stage event row as the casino check reads it: stage id, the casino event type, and one
    /// limit key (time_limit or end_time).
    /// </summary>
    static Hashtable Event(int stageId, string key, object value)
    {
        return new Hashtable { { "stage_id", stageId }, { "event_type", (int)NorvaLix.EventStageType.Casino }, { key, value } };
    }

    [Fact]
    public void CasinoAdmitsToARunningGameAndTurnsAwayFromAnEndedOneOrANonCasinoStage()
    {
        Setup();
        Table("textdatas", "text_id,text\n2021018,Poker\n2060003, is closed now.\n");
        // An end time five minutes gone, in the yyyyMMddHHmmss form the rows use, so stage 14099
        // counts as ended.
        string past = DateTime.Now.AddMinutes(-5).ToString("yyyyMMddHHmmss");
        dsm.StageEventData = new ArrayList { Event(14000, "time_limit", 30), Event(14001, "time_limit", 0), Event(14099, "end_time", past) };
        int result;
        string scene;

        // Stage 14000 (time_limit 30) is let into CasinoSlot with no reasons. Stage 14001
        // (time_limit 0) is refused with text 2021018 joined to text 2060003.
        ArrayList reasons = gf.CasinoAdmissionLimitCheck(14000, out result, out scene);
        Assert.Equal(1, result);
        Assert.Equal("CasinoSlot", scene);
        Assert.Empty(reasons);

        reasons = gf.CasinoAdmissionLimitCheck(14001, out result, out scene);
        Assert.Equal(0, result);
        Assert.Equal("CasinoPoker", scene);
        Assert.Equal(new ArrayList { "Poker is closed now." }, reasons);

        gf.CasinoAdmissionLimitCheck(14099, out result, out scene);
        Assert.Equal(0, result);
        // Stage 101 has no event row, so it is refused and no scene is named.
        gf.CasinoAdmissionLimitCheck(101, out result, out scene);
        Assert.Equal(0, result);
        Assert.Equal(string.Empty, scene);

        // A resumed game at login, before the world map sent the events, is let in.
        dsm.StageEventData = new ArrayList();
        // The Poker game type is passed as the stage id while no events are loaded.
        gf.CasinoAdmissionLimitCheck((int)NorvaLix.CasinoGameType.Poker, out result, out scene);
        Assert.Equal(1, result);
    }

    [Fact]
    public void RankSixAndEightStarsAndTransmigratedJobsFollowTheTablesAndRanges()
    {
        Setup();
        Table("itemdatas", "item_id,category,rank\n10101,1,6\n10102,1,7\n");
        Assert.False(gf.CheckItemRankIsOver8(10101));
        Assert.True(gf.CheckItemRankIsOver8(10102));
        Assert.False(gf.CheckItemRankIsOver8(99999));

        Assert.False(gf.CheckOpenRank6());
        gf.SetStageStatusStr(new ArrayList { new Hashtable { { "stage_id", 101 }, { "rank", 5 } } });
        Assert.False(gf.CheckOpenRank6());
        gf.SetStageStatusStr(new ArrayList { new Hashtable { { "stage_id", 102 }, { "rank", 6 }, { "missions", new ArrayList { "1,1,1", "1,0,0" } } } });
        Assert.True(gf.CheckOpenRank6());
        // Missions "1,1,1" and "1,0,0" hold 4 stars, and 4 of 45 is 8.88 percent, which comes out
        // as 8, so the fraction is truncated.
        Assert.Equal(8, user.GetStageClearData(102).ClearPercent);   // 4 of 45 stars

        Assert.Equal(new[] { true, true, false, false }, new[] { gf.CheckTransJobCategory(605), gf.CheckTransJobCategory(889), gf.CheckTransJobCategory(89), gf.CheckTransJobCategory(700) });
        Assert.Equal(new[] { 5, 5, 89 }, new[] { gf.ChangeTransJobIDtoNormalJobID(605), gf.ChangeTransJobIDtoNormalJobID(805), gf.ChangeTransJobIDtoNormalJobID(89) });
    }

    [Fact]
    public void TheServerClockMovesTheOffsetTimeAndTheEventAndStaminaTimesReadTheirDates()
    {
        Setup();
        // SetTimeOffset(true) reads OffsetNowServerTimeSecond as seconds: 3600 moves client time
        // one hour ahead.
        dsm.OffsetNowServerTimeSecond = "3600";
        gf.SetTimeOffset(true);
        Assert.InRange((gf.GetOffsetNowClientTime() - DateTime.Now).TotalMinutes, 59.9, 60.1);
        // The search info's server time, in the server's own writing.
        dsm.NowServerTimeSecond = DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss");
        // SetTimeOffset(false) instead reads NowServerTimeSecond as a date, here two hours back,
        // giving -120 minutes.
        gf.SetTimeOffset(false);
        Assert.InRange((gf.GetOffsetNowClientTime() - DateTime.Now).TotalMinutes, -120.1, -119.9);
        // An unparsable offset leaves the earlier offset in place, as the same -120 range below
        // shows.
        dsm.OffsetNowServerTimeSecond = "later";
        gf.SetTimeOffset(true);
        Assert.InRange((gf.GetOffsetNowClientTime() - DateTime.Now).TotalMinutes, -120.1, -119.9);

        int y, mo, d, h, mi, s, left;
        Assert.True(gf.GetFreeWordNotificationYMD("20150430153005", out y, out mo, out d, out h, out mi, out s));
        Assert.Equal(new[] { 2015, 4, 30, 15, 30, 5 }, new[] { y, mo, d, h, mi, s });
        // February 30 is rejected, so the date is checked as a calendar date, not digit by digit.
        Assert.False(gf.GetFreeWordNotificationYMD("20150230153005", out y, out mo, out d, out h, out mi, out s));

        string end = gf.GetOffsetNowClientTime().AddMinutes(10).ToString("yyyyMMddHHmmss");
        // With the end 10 minutes ahead, a limit of 60 gives 10 left and a limit of 5 caps it at
        // 5. An empty end time returns false.
        Assert.True(gf.CheckDifferenceEndTimeAndNowTime(end, 60, out left));
        Assert.Equal(10, left);
        Assert.True(gf.CheckDifferenceEndTimeAndNowTime(end, 5, out left));
        Assert.Equal(5, left);
        Assert.False(gf.CheckDifferenceEndTimeAndNowTime(string.Empty, 60, out left));

        // The casino's stamina comes back one point a recovery time since its saved update time.
        GoeCasinoInfo casino = dsm.casinoInfo;
        casino.stamina = 1;
        casino.maxStamina = 10;
        casino.staminaRecoveryTime = 30;
        // An update 95 s ago with a 30 s recovery gives 3 whole recoveries (95 / 30), so stamina
        // goes from 1 to 4, under the max of 10.
        casino.SetStaminaUpdateTime(DateTime.Now.AddSeconds(-95).ToString("yyyyMMddHHmmss"));
        casino.RecoveryStamina();
        Assert.Equal(4, casino.stamina);
    }

    [Fact]
    public void DecksPostedToTheServerComeBackAsTheSameDecksAndItemsKeepWhatAReplyLeavesOut()
    {
        Setup();
        var deck = new GoeDeckInfo();
        deck.Init();
        deck.DeckID = 2;
        deck.NpcIDs = new[] { 1, 2, 0, 4 };
        deck.WeaponID = 10101;
        deck.PrincessAccesID[1] = 2000001;
        deck.SupporterID = 2500001;
        string posted = gf.CreatePostFormString(new[] { deck });

        // The posted form string decodes as JSON to the ArrayList that SaveUserDeckInfo takes.
        gf.SaveUserDeckInfo((ArrayList)GoeJsonDecoder.JsonDecode(posted));
        GoeDeckInfo back = user.GetDeckInfo(1);
        // The one deck posted with DeckID 2 is read back by GetDeckInfo(1), and the deck array
        // then holds two decks.
        Assert.Equal(2, user.GetDeckInfo().Length);
        Assert.Equal(new[] { 1, 2, 0, 4 }, back.NpcIDs);
        Assert.Equal(new[] { 10101, 2000001, 2500001 }, new[] { back.WeaponID, back.PrincessAccesID[1], back.SupporterID });

        gf.SetItemData(new ArrayList { new Hashtable { { "item_id", 10101 }, { "item_level", 3 }, { "item_num", 2 }, { "master_flg", 1 } } });
        // A news row carrying only item_id and item_num sets the count to 5 and keeps level 3 and
        // master flag 1. It returns false for a held item and true for 970001, which SetItemData
        // never set.
        Assert.False(gf.SetGetItemInfoForGetNewsList(new Hashtable { { "item_id", 10101 }, { "item_num", 5 } }));
        GoeInventoryInfo item = user.GetItemInfo(10101);
        Assert.Equal(new[] { 3, 5, 1 }, new[] { item.itemLevel, item.itemNum, item.itemMaster });
        Assert.True(gf.SetGetItemInfoForGetNewsList(new Hashtable { { "item_id", 970001 } }));
    }

    [Fact]
    public void AShownFriendCodeDecodesToTheCodeAndNeverStartsWithZero()
    {
        Setup();
        // A nine-digit code is shuffled but keeps its leading '1' and decodes back, while a
        // five-digit code comes back unchanged.
        string shown = gf.ShuffleFriendCode("102030405");
        Assert.NotEqual("102030405", shown);
        Assert.Equal('1', shown[0]);
        Assert.Equal("102030405", gf.DecodeFriendCode(shown));
        Assert.Equal("12345", gf.ShuffleFriendCode("12345"));
    }
}
