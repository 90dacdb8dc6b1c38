using System;
using System.Collections;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;

public class WorldMapTests
{
    // A part of the world map on its own object, pointed at the manager.
    static T Part<T>(GoeStageSelectManager manager, params Type[] with) where T : Component
    {
        T part = Make<T>(with);
        var field = typeof(T).GetField("sManager");
        if (field != null) field.SetValue(part, manager);
        return part;
    }

    static GoeStageSelectManager built;

    // The world map screen with the objects its start-up looks up; Awake runs once they are set.
    static GoeStageSelectManager WorldMap()
    {
        var go = new GameObject("STAGE_SELECT");
        go.SetActive(false);
        var m = go.AddComponent<GoeStageSelectManager>();
        m.AllAnchor = new UIAnchor[0];
        m.DailyQuest = new GameObject("daily");
        m.HelpCamera = Make<Camera>();
        m.StageScale = new GameObject("scale");
        Make<GoeAvatarManager>();
        m.sController = Part<GoeStageSelectController>(m);
        m.sMenuController = Part<GoeStageSelectMenuController>(m);
        m.sModel = Part<GoeStageSelectModel>(m);
        m.sNetwork = Part<BriterenStageSelectNetwork>(m);
        m.sMiscellaneous = Part<GoeStageSelectMiscellaneous>(m);
        m.sDecision = Part<BriterenStageSelectDecision>(m);
        m.sTutorialManager = Part<GoeStageSelectTutorialManager>(m);
        m.ic_LimitrankingRank = Make<UISprite>();
        m.ic_LimitrankingRankPm = Make<UISprite>();
        m.fr_LimitrankingRank = Make<UISprite>();
        m.LimitRankingRankRoot = new GameObject("rank");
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
        LoginTests.SlotScreen();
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
        LoginTests.Press(LoginTests.Yes);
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
        LoginTests.Press(GoeDataTableManager.Instance.GetText(4000159));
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
        LoginTests.Press(LoginTests.Yes);
        Assert.True(DialogUp);
        LoginTests.Press("OK");
        Assert.True(EngineHost.RunUntil(() => built != null, 600));
        Assert.False(GoeDynamicStatusManager.Instance.isCasinoResume);
        Assert.False(info.CheckData(0));
        Assert.NotEqual(0, account.CasinoToken);
    }
}
