using System;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;

public class WorldMapTests
{
    // A part of the world map on its own object with its widgets (sixteen to a list), pointed at the manager; Awake
    // runs once wire has set what else it looks up.
    static T Part<T>(GoeStageSelectManager manager, Action<T> wire = null) where T : Component
    {
        return Build<T>(part =>
        {
            var field = typeof(T).GetField("sManager");
            if (field != null) field.SetValue(part, manager);
            if (wire != null) wire(part);
        }, 16);
    }

    // The login bonus card: a day icon for each day of a month, each with its stamp and turning face, the tweens
    // telling the card and icons when they end, as the scene's editor set-up does.
    static GoeLoginBonus LoginBonusCard(GoeStageSelectManager m)
    {
        return Part<GoeLoginBonus>(m, card =>
        {
            card.NewGetPrefab = Make<GoeNewItemGet>().gameObject;
            card.tweenPosition.eventReceiver = card.gameObject;
            card.tweenPosition.callWhenFinished = "FinTween";
            card.Icon = Enumerable.Range(0, 31).Select(i => Part<GoeLoginItemIcon>(m, icon =>
            {
                icon.StampTween = new[] { Make<TweenScale>(), Make<TweenScale>() };
                icon.ParentGameObject = icon.gameObject;
                icon.TweenRot.eventReceiver = icon.gameObject;
                icon.TweenRot.callWhenFinished = "FinTween";
                icon.transform.parent = card.transform;
            })).ToArray();
        });
    }

    static GoeStageSelectManager built;

    // The world map screen with the objects its start-up looks up; Awake runs once they are set.
    static GoeStageSelectManager WorldMap()
    {
        var go = new GameObject("STAGE_SELECT");
        go.SetActive(false);
        var m = Widgets(go.AddComponent<GoeStageSelectManager>(), 16);
        m.AllAnchor = new UIAnchor[0];
        m.DailyQuest = new GameObject("daily");
        m.StageScale = new GameObject("scale");
        m.LimitRankingRankRoot = new GameObject("rank");
        ItemIcons();
        m.sController = Part<GoeStageSelectController>(m);
        m.sMenuController = Part<GoeStageSelectMenuController>(m);
        m.sModel = Part<GoeStageSelectModel>(m);
        m.sNetwork = Part<BriterenStageSelectNetwork>(m);
        m.sMiscellaneous = Part<GoeStageSelectMiscellaneous>(m);
        m.sDecision = Part<BriterenStageSelectDecision>(m);
        m.sTutorialManager = Part<GoeStageSelectTutorialManager>(m);
        m.sPopUpController = Part<GoeStageSelectPopUpController>(m);
        m.sBattle = Part<GoeStageSelectBattle>(m);
        m.ArrowScript = Part<GoeTutorialsArrow>(m);
        m.TreasureChallengeSystemContoller = Part<GoeTreasureChallengeSystemContoller>(m, t =>
        {
            t.NewUserButtonScr = Part<GoeTreasureChallengeButton>(m);
            t.LimitedTimeOfferButtonScr = Part<GoeTreasureChallengeButton>(m);
        });
        m.SearchSupporterController = Part<GoeSearchSupporterController>(m);
        m.WorldMapEventBuffIconController = Part<GoeWorldMapEventBuffIconController>(m);
        m.PartyVerification = Part<GoePartyVerification>(m);
        m.RankListController = Part<GoeRankListController>(m);
        m.LvUpAchievementListButton = Part<GoeLvUpAchievementListButton>(m);
        m.EventStageList = Part<GoeEventStageList>(m);
        m.TargetItem = Part<GoeTargetItem>(m);
        m.LoginBonus = LoginBonusCard(m);
        m.AdminPopUp = Part<GoeAdminPopUp>(m);
        m.NeedCoin = Part<GoeNeedCoinPopUp>(m);
        m.ReViewPopUp = Part<GoeReViewPopUp>(m);
        var oldMap = new GameObject("BriterenStageSelect");
        oldMap.SetActive(false);
        m.TickerController = Part<GoeTickerController>(m, t => t.UIScr = Part<GoeStageSelectUI>(m,
            u => u.StageSelect = oldMap.AddComponent<BriterenStageSelect>()));
        m.SelectBacker = Part<GoeSelectBacker>(m);
        m.BackButtonScr = Part<GoeBackButton>(m);
        go.SetActive(true);
        built = m;
        return m;
    }

    // A device whose slot 0 holds the account; the slot screen then logs in to it on a tap, and the world map is
    // built by WorldMap() when the login changes the scene.
    static UserRecord LoggedOutAccount()
    {
        Setup("A");
        built = null;
        UserRecord account = Account("Alice");
        account.Session = string.Empty;
        GoeIconManager2.Instance.Init();
        EngineHost.SceneLoader = (name, add) => { if (name == "STAGE_SELECT") WorldMap(); else SceneTable.Load(name, add); };
        return account;
    }

    // A casino slot game left unfinished on slot 0 (its planning's token kept in the casino record, saved under a
    // login id); tapping the slot asks whether to resume it.
    static GoeCasinoInfo TapSlotWithACasinoGame(string loginId)
    {
        GoeCasinoInfo info = GoeDynamicStatusManager.Instance.casinoInfo;
        info.GemeType = NorvaLix.CasinoGameType.Slot;
        Assert.Equal(ErrorCode.s_OK, Call(cb => new GoeCasinoNetwork().SendCasinoMessege(ConnectType.CasinoSlotPlanning, cb)));
        info.Save(0, loginId);
        LoginTests.SlotScreen().TapSlotButton(new GameObject("Button1"));
        Assert.True(DialogUp);
        return info;
    }

    [Fact]
    public void AnUnfinishedCasinoGameIsResumedAfterTheLogin()
    {
        UserRecord account = LoggedOutAccount();
        GoeCasinoInfo info = TapSlotWithACasinoGame(account.LoginId);
        Press(Yes);
        Assert.True(EngineHost.RunUntil(() => built != null, 600));
        Assert.True(GoeDynamicStatusManager.Instance.isCasinoResume);
        Assert.True(info.CheckData(0));
        Assert.NotEqual(0, account.CasinoToken);
    }

    // Declining the game ends it on the server (its result is sent as aborted, with the token) and drops the record.
    [Fact]
    public void ADeclinedCasinoGameIsAbortedAndDropped()
    {
        UserRecord account = LoggedOutAccount();
        GoeCasinoInfo info = TapSlotWithACasinoGame(account.LoginId);
        Press(GoeDataTableManager.Instance.GetText(4000159));
        Assert.True(EngineHost.RunUntil(() => built != null, 600));
        Assert.False(GoeDynamicStatusManager.Instance.isCasinoResume);
        Assert.False(info.CheckData(0));
        Assert.Equal(0, account.CasinoToken);
    }

    // A casino record kept for another account can't be resumed: a dialog says so, and the record is dropped
    // without an abort for this account.
    [Fact]
    public void ACasinoGameKeptForAnotherAccountIsDropped()
    {
        UserRecord account = LoggedOutAccount();
        GoeCasinoInfo info = TapSlotWithACasinoGame("someone-else");
        Press(Yes);
        Assert.True(DialogUp);
        Press("OK");
        Assert.True(EngineHost.RunUntil(() => built != null, 600));
        Assert.False(GoeDynamicStatusManager.Instance.isCasinoResume);
        Assert.False(info.CheckData(0));
        Assert.NotEqual(0, account.CasinoToken);
    }

    // The login's scene change opens the world map, whose start-up fetches the player's data in a chain of calls
    // and checks the tutorial; a new player starts the first one, and the popups wait until it is done. The
    // friend points gained since the last world map are told beside their total.
    [Fact]
    public void TheLoginOpensTheWorldMapWhichFetchesThePlayersDataAndStartsTheTutorial()
    {
        UserRecord account = LoggedOutAccount();
        UserRecord bob = GameWorld.Server.Users.Add("bob", "Bob");
        GameWorld.Server.Users.Post(account, 0, bob, "hi", 0);
        account.FriendPoint = 40;
        account.FriendPointSeen = 30;
        LoginTests.SlotScreen().TapSlotButton(new GameObject("Button1"));
        Assert.True(EngineHost.RunUntil(() => built != null && built.sTutorialManager.IsTutorial, 600));

        GoeDynamicStatusManager status = GoeDynamicStatusManager.Instance;
        Assert.False(status.GameStart);
        Assert.Equal(10, status.FriendRequstCount);
        Assert.Equal(40, status.TotalFriendRequstCount);
        Assert.Equal(40, account.FriendPointSeen);
        Assert.Equal(1, status.DrawLoginBonus);
        Assert.Equal(NorvaLix.TutorialsType2.StartTutorial, built.sTutorialManager.TutorialsType);
        Assert.Equal(101, GoeUserStatusManager.Instance.GetSelectStageID());
        Assert.Equal(NorvaLix.STAGE_PHASE.INIT_API, built.StagePhase);
        // The limited ranking in session (stage 102's; stage 101's has ended) is fetched in the chain.
        Assert.Equal(new[] { 102 }, status.InSessionLimitRankingIDList.Keys);
        Assert.True(status.LimitRankingDataAll.ContainsKey(2));

        // The start-up then lays out the stage icons, whose art can't be had; the popups it decides after them
        // (the total of 40 reaches the help call achievements for one and five):
        built.sDecision.CheckStageSelectEffect();
        Assert.Equal(new[] { NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR, NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR, NorvaLix.STAGE_PHASE.TUTORIAL_DRAW },
            built.GetTask());
        Assert.True(status.AfterLoginBonus);
        Assert.True(status.AfterInfoNum);
    }

    // A world map reply with an error code: the error is shown and the start-up's chain stops there, with no
    // tutorial check.
    [Fact]
    public void AWorldMapReplyWithAnErrorStopsTheStartUp()
    {
        LoggedOutAccount();
        GameWorld.Server.AlterReply = text => text.Contains("\"helperlist\"") ? "{\"errcode\":20000001}" : text;
        LoginTests.SlotScreen().TapSlotButton(new GameObject("Button1"));
        Assert.True(EngineHost.RunUntil(() => DialogUp, 600));
        EngineHost.Run(30);
        Assert.True(built.WaitInitAPI);
        Assert.False(built.sTutorialManager.IsTutorial);
    }

    // A player done with the first tutorials (and the help on title experience) and the help call achievements,
    // who has gained friend points since his last world map and whose friend Bob has sent him a friend request.
    static UserRecord Veteran()
    {
        UserRecord account = LoggedOutAccount();
        account.Tutorial = "2000007E";
        account.ClearedAchievements.AddRange(new[] { 2, 3 });
        account.FriendPoint = 10;
        GameWorld.Server.Users.Post(account, 0, GameWorld.Server.Users.Add("bob", "Bob"), "hi", 0);
        return account;
    }

    // The world map through the login, up to the stage icons (their art can't be had), then the popups it
    // decides there start one after another.
    static GoeStageSelectManager WorldMapPopups()
    {
        LoginTests.SlotScreen().TapSlotButton(new GameObject("Button1"));
        Assert.True(EngineHost.RunUntil(() => built != null && !built.WaitInitAPI, 600));
        EngineHost.Run(5);
        built.sDecision.CheckStageSelectEffect();
        built.sController.CheckEffectCount();
        return built;
    }

    // The popups the world map queued come one after another; OK on each clears what it told of.
    [Fact]
    public void TheWorldMapsPopupsComeOneAfterAnother()
    {
        UserRecord account = Veteran();
        account.BonusMonth = DateTime.Today.Year * 100 + DateTime.Today.Month;
        account.BonusStamps = 1 << (DateTime.Today.Day - 1);
        GoeStageSelectManager m = WorldMapPopups();
        Assert.Equal(new[] { NorvaLix.STAGE_PHASE.REQUEST_COUNT, NorvaLix.STAGE_PHASE.NEW_INFO_NUM }, m.GetTask());
        Assert.Equal(NorvaLix.STAGE_PHASE.REQUEST_COUNT, m.StagePhase);
        Assert.Equal("10 friend points gained (10 in all)", m.AdminPopUp.Text.text);

        m.sPopUpController.TapAdminOkButton();
        Assert.True(EngineHost.RunUntil(() => m.StagePhase == NorvaLix.STAGE_PHASE.NEW_INFO_NUM, 60));
        Assert.Equal(0, GoeDynamicStatusManager.Instance.FriendRequstCount);
        Assert.Equal("You have 1 new notices", m.AdminPopUp.Text.text);
        m.sPopUpController.TapAdminOkButton();
        Assert.True(EngineHost.RunUntil(() => m.StagePhase == NorvaLix.STAGE_PHASE.SELECT_STAGE, 60));
        Assert.Equal(0, GoeDynamicStatusManager.Instance.NewNewsCount);
        Assert.Empty(m.GetTask());
    }

    // The day's first world map shows the month's login bonus card: the days collected before are stamped, the
    // day's item is granted and shown as new, then today is stamped; OK goes on to the next popup.
    [Fact]
    public void TheDaysFirstWorldMapStampsTheLoginBonusCardAndGrantsTheDaysItem()
    {
        UserRecord account = Veteran();
        DateTime today = DateTime.Today;
        int days = DateTime.DaysInMonth(today.Year, today.Month), day = today.Day - 1;
        account.BonusMonth = today.Year * 100 + today.Month;
        account.BonusStamps = ((1 << days) - 1) & ~(1 << day);
        GoeStageSelectManager m = WorldMapPopups();
        GoeLoginBonus card = m.LoginBonus;
        Assert.Equal(NorvaLix.STAGE_PHASE.LOGIN_BONUS, m.StagePhase);
        Assert.Equal(days, card.Icon.Count(i => i.gameObject.activeSelf));
        Assert.All(card.Icon.Take(days).Where((icon, i) => i != day), icon => Assert.True(icon.Stamp.enabled));
        Assert.False(card.Icon[day].Stamp.enabled);
        int item = GameWorld.Server.LoginBonusItems[day % 3];
        Assert.Equal(1, account.Items[item]);
        Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(item).itemNum);

        // The new item shows first; OK is not taken until it is done.
        Assert.True(EngineHost.RunUntil(() => card.DrawNewGetEffect, 300));
        m.sPopUpController.TapLoginBonusdButton();
        Assert.Equal(1, GoeDynamicStatusManager.Instance.DrawLoginBonus);
        Assert.True(EngineHost.RunUntil(() => !card.DrawNewGetEffect && card.NextButton.enabled, 300));
        Assert.True(card.Icon[day].Stamp.enabled);
        Assert.Equal(0, GoeSceneManager.Instance.LockRotationCount);

        m.sPopUpController.TapLoginBonusdButton();
        Assert.True(EngineHost.RunUntil(() => m.StagePhase == NorvaLix.STAGE_PHASE.REQUEST_COUNT, 60));
        Assert.Equal(0, GoeDynamicStatusManager.Instance.DrawLoginBonus);
        Assert.False(card.gameObject.activeSelf);
    }

    // Days without a reward (item 0) show only their date: not stamped though collected, nothing to grant, and
    // the card can be closed once it has slid in.
    [Fact]
    public void ADayWithoutARewardIsNeitherStampedNorGranted()
    {
        UserRecord account = Veteran();
        GameWorld.Server.LoginBonusItems = new[] { 0 };
        account.BonusMonth = DateTime.Today.Year * 100 + DateTime.Today.Month;
        account.BonusStamps = -1 & ~(1 << (DateTime.Today.Day - 1));
        GoeLoginBonus card = WorldMapPopups().LoginBonus;
        Assert.True(EngineHost.RunUntil(() => card.NextButton.enabled, 60));
        Assert.All(card.Icon.Where(i => i.gameObject.activeSelf), icon => Assert.False(icon.Stamp.enabled));
        Assert.Empty(account.Items);
        Assert.Equal(0, GoeSceneManager.Instance.LockRotationCount);
    }

    // A veteran's world map with no popups (today's login bonus already taken), at the stage choice; the stage
    // tap's selection of stage 102 (its icon is art that can't be had).
    static GoeStageSelectManager StageChoice(UserRecord account)
    {
        account.Tutorial = "2000007E";
        account.BonusMonth = DateTime.Today.Year * 100 + DateTime.Today.Month;
        account.BonusStamps = 1 << (DateTime.Today.Day - 1);
        GoeStageSelectManager m = WorldMapPopups();
        Assert.True(EngineHost.RunUntil(() => m.StagePhase == NorvaLix.STAGE_PHASE.SELECT_STAGE, 60));
        GoeDynamicStatusManager.Instance.SelectStageID = m.SelectStageID = 102;
        GoeDynamicStatusManager.Instance.SelectBattleType = m.sBattle.GetEventStageType(102);
        return m;
    }

    // A rank with an entry cost asks for it, showing the price and the player's coins; OK goes on to the helper
    // choice. Taking a helper shows the party, and the kick-off with the selected deck sends the battle planning
    // for the stage and rank, then the battle scene follows.
    [Fact]
    public void ARankWithACostAsksForItThenGoesOnToTheHelperChoiceAndTheBattlePlanning()
    {
        UserRecord account = LoggedOutAccount();
        account.Weapon = 10101;
        foreach (int id in new[] { 1, 2, 3, 4, 10101, 970001, 980001 }) account.Items[id] = 1;
        account.Decks = "[{\"deck_id\":1,\"npc_1\":1,\"npc_2\":2,\"npc_3\":3,\"npc_4\":4,\"weapon\":10101,\"acces\":970001,\"dress\":980001}]";
        account.StageRanks[102] = 1; account.SkillLevels.Add(1);
        GameWorld.Server.Users.Add("bob", "Bob");
        GoeStageSelectManager m = StageChoice(account);
        m.sBattle.TapStageStartButton("LevelBase2");
        Assert.Equal(NorvaLix.STAGE_PHASE.NEED_COIN, m.StagePhase);
        Assert.Equal("100", m.NeedCoin.NeedLabel.text);
        Assert.Equal("3000", m.NeedCoin.HaveLabel.text);

        Assert.True(EngineHost.RunUntil(() => !m.NeedCoin.tPosition.enabled, 60));
        CharaIcons();
        Func<Component, NorvaLixRouletteIcon> icon = c => Part<NorvaLixRouletteIcon>(m, i => { i.iconFramePrefab = null; i.transform.parent = c.transform; });
        m.SelectBacker.FriendBasePrefab = Part<GoeFriendBase>(m, row => row.Icon = icon(row)).gameObject;
        m.NeedCoin.TapOKButton();
        Assert.Equal(NorvaLix.STAGE_PHASE.SELECT_BACKER, m.StagePhase);
        Assert.Equal(100, GoeDynamicStatusManager.Instance.eventStagePrice);
        Assert.True(m.SelectBacker.gameObject.activeSelf);

        m.SelectBacker.Range = Part<GoeRangeSpecification>(m);
        m.PartyVerification.CharaIcon = Enumerable.Range(0, 6).Select(i => icon(m.PartyVerification)).ToArray();
        m.StageIconBaseScript = Part<GoeStageIconBase>(m, b => b.StageIconTable = new System.Collections.Hashtable());
        BattleWorld.ManagerWithCameras();
        Func<GoeFriendBase> bob = () => UnityEngine.Object.FindObjectsOfType(typeof(GoeFriendBase)).Cast<GoeFriendBase>().SingleOrDefault(row => row.SelectBacker != null);
        Assert.True(EngineHost.RunUntil(() => bob() != null && !m.WaitBattlePanelTween, 60));
        bob().TapBase();
        Assert.Equal(NorvaLix.STAGE_PHASE.PARTY_INFO, m.StagePhase);
        Assert.True(EngineHost.RunUntil(() => !m.sMenuController.CheckWaitTap(), 60));
        m.sBattle.TapKickButton();
        Assert.True(EngineHost.RunUntil(() => account.BattleToken != 0, 600));
        Assert.Equal(new[] { 102, 2 }, new[] { account.BattleStage, account.BattleRank });
        Assert.Equal(2900, account.Gold);   // the rank's cost, taken by the server
        Assert.True(EngineHost.RunUntil(() => GoeSceneManager.Instance.GetNowScene() == GoeSceneManager.SCENE.BATTLE, 600));
        Assert.Equal(new[] { 1, 2, 3, 4 }, GoeUserStatusManager.Instance.GetPlayerCharacterInfo().partyNpcIds);
    }

    // Too few coins for the rank: a dialog says so and the stage choice comes back; a rank without a cost goes
    // straight to the helper choice.
    [Fact]
    public void TooFewCoinsAreRefusedAndAFreeRankAsksNothing()
    {
        UserRecord account = LoggedOutAccount();
        account.Gold = 50;
        GoeStageSelectManager m = StageChoice(account);
        m.sBattle.TapStageStartButton("LevelBase2");
        Assert.True(EngineHost.RunUntil(() => !m.NeedCoin.tPosition.enabled, 60));
        m.NeedCoin.TapOKButton();
        Assert.True(DialogUp);
        Assert.Equal(NorvaLix.STAGE_PHASE.NEED_COIN, m.StagePhase);
        Press("OK");
        Assert.True(EngineHost.RunUntil(() => !m.NeedCoin.gameObject.activeSelf, 60));
        Assert.Equal(NorvaLix.STAGE_PHASE.SELECT_STAGE, m.StagePhase);

        m.sBattle.TapStageStartButton("LevelBase1");
        Assert.Equal(NorvaLix.STAGE_PHASE.SELECT_BACKER, m.StagePhase);
    }

    // The world map's start-up registers the device for push: when the device answers with its token, the token
    // is posted; the ticker, set up after the stage icons, runs the server's news lines.
    [Fact]
    public void TheWorldMapPostsThePushTokenAndRunsTheTicker()
    {
        UserRecord account = LoggedOutAccount();
        GameWorld.Server.Ticker.Add("The spring event has begun");
        GoeStageSelectManager m = StageChoice(account);
        Assert.Equal(0, GoeUserStatusManager.Instance.GetFinishCheckPush());
        GoogleCloudMessagingManager.registrationSucceeded("device-token-1");
        Assert.True(EngineHost.RunUntil(() => GoeUserStatusManager.Instance.GetFinishCheckPush() == 1, 600));
        Assert.Equal("device-token-1", account.DeviceToken);

        GoeSceneManager.Instance.uiRoot = Make<UIRoot>();
        m.TickerController.SetupTicker();
        Assert.Equal("The spring event has begun", m.TickerController.UIScr.RSSLabel.text);
    }

    // The review prompt's OK records the review and opens the store; asked again, the server refuses a second
    // review, and the prompt is only closed, the device marked as having reviewed.
    [Fact]
    public void TheReviewPromptRecordsOneReview()
    {
        UserRecord account = LoggedOutAccount();
        GoeStageSelectManager m = StageChoice(account);
        for (int i = 0; i < 2; i++)
        {
            EngineHost.Log.Clear();
            m.SetTask(NorvaLix.STAGE_PHASE.WRITE_REVIEW);
            m.sController.CheckEffectCount();
            Assert.Equal(NorvaLix.STAGE_PHASE.WRITE_REVIEW, m.StagePhase);
            m.ReViewPopUp.TapOKButton();
            Assert.True(EngineHost.RunUntil(() => m.StagePhase == NorvaLix.STAGE_PHASE.SELECT_STAGE, 600));
            Assert.Equal(i == 0, EngineHost.Log.Any(line => line.StartsWith("Log: OpenURL")));
            Assert.Equal(i == 1, DialogUp);
            Assert.True(account.Reviewed);
            Assert.Equal(1, GoeUserStatusManager.Instance.GetPreReviewed());
            Assert.False(m.ReViewPopUp.gameObject.activeSelf);
        }
        Assert.Equal(10, GoeUserStatusManager.Instance.GetFriendPoint());
    }
}
