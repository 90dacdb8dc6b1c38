using System;
using System.Collections;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;
using static ScreenParts;

// The profile (status, name, title; the SNS link and invite list) and the rankings.
public class ProfileRankingTests
{
    /// <summary>The title list (the profile's and the collection's), with its rows' prefab.</summary>
    public static GameObject TitleListPrefab()
    {
        var row = Fill(Make<GoeProfileHornorListObject>(), "checkBox", "textNameLabel",
            "checkBox.gameObjectON", "checkBox.gameObjectOFF", "checkBox.boxObjectON", "checkBox.boxObjectOFF");
        var titles = Fill(Make<GoeProfileHornor>(), "listRootObject", "Range", "scrollBarController", "scrollBar", "anchorBackButton",
            "backButton", "tweenBackButton", "BackButton", "MaskObject", "ma", "moveObject", "tweenPosition");
        titles.hornorListObjectPrefab = Prefab(row);
        titles.tapApprovalTime = 1f;
        titles.tapApprovalDistance = 10f;
        return Prefab(titles);
    }

    // The profile screen, laid out across; its name and title windows come from prefabs.
    static BriterenProfileScene Profile()
    {
        // The world map under it, whose lobby avatar a new name updates.
        NorvaLixManager.Instance.bchara = Make<NorvaLixCharacter>();
        BriterenProfileScene scene = Scene<BriterenProfileScene>("SNSTween", "InviteTween", "SNSPanel", "InvitePanel", "ResultFriendTween", "ResultFriendLabel", "ResultTitleLabel", "ResultLabel", "ListTransform", "ListPanel",
            "maskBoxCollider", "maskSlicedSprits");
        GoeProfileMyStatus status = Screen<GoeProfileMyStatus>("Icon", "Icon.iconRenderer", "Honor", "PlayerName", "Atk", "HP",
            "AvatarParamLabel", "PlayerSubBonus", "PrincessAccseParamLabel1", "PrincessSkillName", "ParamPanel", "labelFriendCode",
            "labelFriendPassCode", "textFriendPassCode", "buttonFriendPassCode", "gameObjectTop");
        status.Profile = scene;
        status.gameObjectCallNameChange = scene.gameObject;
        status.prefabNameChange = Prefab(Fill(Make<GoeProfileNameChange>(), "labelName", "ma", "tweenPosition"));
        status.prefabHornor = TitleListPrefab();
        scene.MyStatus_H = status;
        scene.MyStatus_V = Make<GoeProfileMyStatus>();
        scene.MyGameObject_H = status.gameObject;
        scene.MyGameObject_V = scene.MyStatus_V.gameObject;
        scene.SNS = Screen<GoeProfilePopUpSNS>("TitleLabel", "MatterLabel", "OKButton", "ChancelButton");
        scene.SNS.Profile = scene;
        scene.Invite = Screen<GoeProfileInviteList>("InviteList", "backButton", "backButtonTween", "ScrollBar", "Table", "ListPanel");
        scene.Invite.Profile = scene;
        scene.Invite.InviteMenuPrefab = Prefab(Fill(Make<GoeProfileInviteMenu>(), "AccountName", "InviteButtonLabel", "InviteButtonBG",
            "DragContents", "DragContents2", "bCollider"));
        scene.SceneInit();
        return scene;
    }

    // The title list opened from the profile, once it has slid in: its rows from the top.
    static GoeProfileHornorListObject[] TitleList(GoeProfileMyStatus status)
    {
        status.TapHornorButton();
        GoeProfileHornor list = All<GoeProfileHornor>().Last();
        EngineHost.Step();
        Assert.True(EngineHost.RunUntil(() => !list.tweenPosition.enabled, 300));
        return All<GoeProfileHornorListObject>().Where(r => r.profileHornor == list).OrderByDescending(r => r.transform.localPosition.y).ToArray();
    }

    // The profile shows the player; a new name and a title of a cleared achievement reach the server and
    // the profile shows them.
    [Fact]
    public void TheProfileChangesTheNameAndTheTitle()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice = Account("Alice");
        alice.ClearedAchievements.Add(1);
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetAchievementList(cb)));
        BriterenProfileScene profile = Profile();
        GoeProfileMyStatus status = profile.MyStatus_H;
        Assert.Equal("Alice", status.PlayerName.text);
        Assert.Equal(string.Format("{0:#,0}", int.Parse(GoeGenericFunction.Instance.ShuffleFriendCode(alice.FriendCode.ToString()))),
            status.labelFriendCode.text);

        status.TapNameChangeButton();
        GoeProfileNameChange window = All<GoeProfileNameChange>().Last();
        EngineHost.Run(2);
        window.labelName.text = "Alicia";
        window.SendMessage("TapNameChangeOK");
        Assert.True(EngineHost.RunUntil(() => status.PlayerName.text == "Alicia", 600));
        Assert.Equal("Alicia", alice.Name);
        Assert.Equal((int)BriterenProfileScene.POPUPTYPE.MY_STATUS, profile.oldType);

        GoeProfileHornorListObject title = TitleList(status).Single();
        title.checkBox.SceneTap();
        title.checkBox.SendMessage("tapOn");
        title.profileHornor.TapBackButton();
        Assert.True(EngineHost.RunUntil(() => alice.TitleNameId == 1, 600));
        Assert.Equal(1, GoeUserStatusManager.Instance.GetTitleNameID());
        Assert.Equal(GoeGenericFunction.Instance.GetTitleName(1), status.Honor.text);
        NoExceptions();
    }

    // A name counts one unit a letter and two a kana: 1 to 12 units, holding no reserved word.
    [Fact]
    public void ANameMustHoldOneTo12UnitsAndNoReservedWord()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice = Account("Alice");
        GoeProfileMyStatus status = Profile().MyStatus_H;
        status.TapNameChangeButton();
        GoeProfileNameChange window = All<GoeProfileNameChange>().Last();
        EngineHost.Run(2);
        foreach (string name in new[] { string.Empty, new string('\u3042', 7), "SystemKid" })
        {
            window.labelName.text = name;
            window.SendMessage("TapNameChangeOK");
            Assert.True(DialogUp);
            Press("OK");
        }
        EngineHost.Run(30);
        Assert.Equal("Alice", alice.Name);

        window.labelName.text = new string('\u3042', 6);
        window.SendMessage("TapNameChangeOK");
        Assert.True(EngineHost.RunUntil(() => alice.Name == window.labelName.text, 600));
    }

    // The title list holds the cleared achievements that name a title, in their sort order, the player's own
    // ticked; closing it with the same title sends nothing.
    [Fact]
    public void TheTitleListHoldsTheNamedClearedAchievementsInSortOrder()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice = Account("Alice");
        alice.ClearedAchievements.AddRange(new[] { 1, 2, 3 });
        alice.TitleNameId = 1;
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetAchievementList(cb)));
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
        BriterenProfileScene profile = Profile();
        GoeProfileHornorListObject[] rows = TitleList(profile.MyStatus_H);
        Assert.Equal(new[] { GoeGenericFunction.Instance.GetTitleName(3), GoeGenericFunction.Instance.GetTitleName(1) },
            rows.Select(r => r.textNameLabel.text));
        Assert.Equal(new[] { false, true }, rows.Select(r => r.checkBox.gameObjectON.activeSelf));
        rows[0].profileHornor.TapBackButton();
        Assert.Equal((int)BriterenProfileScene.POPUPTYPE.MY_STATUS, profile.oldType);
        Assert.Equal(1, alice.TitleNameId);
        NoExceptions();
    }

    // SNS: linking Twitter on the profile tells the server the account; the invite list then shows the
    // mutual followers who don't play, one already invited without its button.
    [Fact]
    public void LinkingTwitterListsTheFollowersWhoDontPlay()
    {
        Setup("A");
        DialogBox();
        CharaIcons();
        Server.Users.Add("bob", "Bob").TwitterId = "21";
        UserRecord alice = Account("Alice");
        BriterenProfileScene profile = Profile();
        profile.MyStatus_H.TapTwitterButton();
        Assert.Equal((int)BriterenProfileScene.POPUPTYPE.SNS_CONNECT, profile.oldType);

        // The Twitter sign-in gives the device the account and its mutual followers.
        GoeUserStatusManager.Instance.SetMyTwitterData("11", "Alice", "alice_tw");
        GoeUserStatusManager.Instance.SetOtherTwitterData(new ArrayList { "21", "22", "23" }, new ArrayList { "Bob", "Dan", "Eve" },
            new ArrayList { "bob_tw", "dan_tw", "eve_tw" });
        GoeUserStatusManager.Instance.SetInviteTwitterID("23");
        profile.SNS.TapOkButton();
        Press("OK");
        Assert.True(EngineHost.RunUntil(() => alice.TwitterName == "alice_tw", 600));
        TapOK();
        Assert.Equal((int)BriterenProfileScene.POPUPTYPE.MY_STATUS, profile.oldType);

        profile.MyStatus_H.TapTwitterButton();
        Assert.True(EngineHost.RunUntil(() => All<GoeProfileInviteMenu>().Count(m => m.InviteList != null) == 2, 600));
        GoeProfileInviteMenu[] rows = All<GoeProfileInviteMenu>().Where(m => m.InviteList != null).OrderBy(m => m.Name).ToArray();
        Assert.Equal(new[] { "dan_tw", "eve_tw" }, rows.Select(m => m.AccountName.text));
        Assert.Equal(new[] { true, false }, rows.Select(m => m.bCollider.enabled));
        NoExceptions();
    }

    static readonly string[] RankItem = { "rankingUserName", "rankingUserScore", "rankingRank", "RankNumberIcon", "characterIcon",
        "characterIcon.iconRenderer", "ic_LimitrankingRank", "fr_LimitrankingRank", "ic_LimitrankingRankPm" };

    // The ranking screen: its top menu, the list page with two top places and a pool of rows for the rest.
    static GoeRankingScene2 Ranking()
    {
        GoeAvatarManager.Instance.presetAvatars = new[] { Preset("PresetPlayerEmpty"), Preset("PresetPrincessEmpty") };
        var item = Fill(Make<GoeRankingSubViewChildListItem>(), RankItem.Concat(new[] { "GoToStatusUIButtonMessage", "DragPanelContents" }).ToArray());
        Make<BriterenRankingListItemPoolManager>().RankingListItemPrefab = Prefab(item);
        GoeRankingScene2 scene = Scene<GoeRankingScene2>("BackButton", "BackButton.TitleLabel", "BackButton.TitleBase", "ObjectRoot", "ListButtons:4");
        scene.RankingListScene = Screen<GoeRankingListScene>("backBtnLimitLabel", "TabButton", "TabButton.target", "TabTween", "ObjectRoot",
            "TabButtonRoot", "TabButtonCollider");
        scene.RankingListController = Screen<GoeRankingListController>(new[] { "ScrollBar", "DraggablePanel", "Range", "ScrollBarController",
            "ListRoot", "ViewCamera", "DragArea", "TopRankingItemScript" }.Concat(RankItem.Select(f => "TopRankingItemScript." + f)).ToArray());
        scene.RankingListController.TopRankingItemObject = scene.RankingListController.TopRankingItemScript.Select(t => t.gameObject).ToArray();
        scene.RankingHistoryList = Screen<GoeRankingHistoryList>("ObjectRoot");
        scene.RankingListScene.RankingScene2 = scene.RankingListController.RankingScene2 = scene;
        scene.SceneInit();
        Assert.True(EngineHost.RunUntil(() => scene.FinInit, 300));
        return scene;
    }

    // The names on the list page, from the top: the two top places, then the rows.
    static string[] Names(GoeRankingScene2 scene)
    {
        Assert.True(EngineHost.RunUntil(() => !scene.WaitAllTap, 600));
        EngineHost.Run(2);
        return scene.RankingListController.TopRankingItemScript.Where(t => t.gameObject.activeSelf).Select(t => t.rankingUserName.text)
            .Concat(All<GoeRankingSubViewChildListItem>().Where(r => r.transform.parent == scene.RankingListController.ListRoot.transform)
                .OrderByDescending(r => r.transform.localPosition.y).Select(r => r.rankingUserName.text)).ToArray();
    }

    // The score ranking ranks every player by coins; its friends tab only Alice and her friends.
    [Fact]
    public void TheRankingShowsAllPlayersAndTheFriendsTab()
    {
        Setup("A");
        CharaIcons();
        UserRecord bob = Server.Users.Add("bob", "Bob"), carol = Server.Users.Add("carol", "Carol");
        bob.Gold = 5000;
        carol.Gold = 4000;
        UserRecord alice = Account("Alice");
        alice.Friends.Add(bob.FriendCode);
        GoeRankingScene2 scene = Ranking();

        scene.SendMessage("TapScoreRankingButton");
        Assert.Equal(new[] { "Bob", "Carol", "Alice" }, Names(scene));
        Assert.Equal("5000", scene.RankingListController.TopRankingItemScript[0].rankingUserScore.text);

        scene.SendMessage("TapSubViewOverAllFriend");
        Assert.Equal(new[] { "Bob", "Alice" }, Names(scene));
        NoExceptions();
    }

    // Players with the same coins share a place and the next place skips: 1, 2, 2, 4.
    [Fact]
    public void TiedPlayersShareAPlaceAndTheNextSkips()
    {
        Setup("A");
        CharaIcons();
        Server.Users.Add("bob", "Bob").Gold = 5000;
        Server.Users.Add("carol", "Carol").Gold = 3000;
        Server.Users.Add("dan", "Dan").Gold = 1000;
        Account("Alice");
        GoeRankingScene2 scene = Ranking();
        scene.SendMessage("TapScoreRankingButton");
        Assert.Equal(4, Names(scene).Length);
        Assert.Equal(new[] { 1, 2, 2, 4 }, GoeDynamicStatusManager.Instance.rankingOverAllData.ranking_data.Cast<Hashtable>().Select(e => (int)e["rank"]));
    }

    // The ranking of all players is asked for at most every 20 minutes, the friends' tab every 10 seconds;
    // in between the kept list is shown.
    [Fact]
    public void TheRankingOfAllIsKeptFor20Minutes()
    {
        Setup("A");
        CharaIcons();
        UserRecord bob = Server.Users.Add("bob", "Bob"), carol = Server.Users.Add("carol", "Carol");
        bob.Gold = 5000;
        carol.Gold = 4000;
        UserRecord alice = Account("Alice");
        alice.Friends.Add(carol.FriendCode);
        GoeRankingScene2 scene = Ranking();
        scene.SendMessage("TapScoreRankingButton");
        Assert.Equal(new[] { "Bob", "Carol", "Alice" }, Names(scene));

        carol.Gold = 9000;
        scene.SendMessage("TapSubViewOverAllFriend");
        Assert.Equal(new[] { "Carol", "Alice" }, Names(scene));
        scene.SendMessage("TapSubViewOverAllOverAll");
        Assert.Equal(new[] { "Bob", "Carol", "Alice" }, Names(scene));

        GoeDynamicStatusManager.Instance.requestRankingOverAllTime -= GoeRankingListScene.RequestRankingOverInterval;
        scene.SendMessage("TapSubViewOverAllFriend");
        Names(scene);
        scene.SendMessage("TapSubViewOverAllOverAll");
        Assert.Equal(new[] { "Carol", "Bob", "Alice" }, Names(scene));
        NoExceptions();
    }

    // A ranking reply that fails its check is dropped: the page opens empty, with a dialog, and takes taps.
    [Fact]
    public void AFailedRankingReplyLeavesThePageEmptyButUsable()
    {
        Setup("A");
        CharaIcons();
        Server.Users.Add("bob", "Bob");
        Account("Alice");
        GoeRankingScene2 scene = Ranking();
        Server.AlterReply = text => text.Replace("Bob", "Mallory");
        scene.SendMessage("TapScoreRankingButton");
        Assert.Empty(Names(scene));
        Assert.True(DialogUp);
        Assert.True(scene.FinInit);
        NoExceptions();
    }

    // The event ranking of the event in session: its players by their count, and the event's dates.
    [Fact]
    public void TheEventRankingShowsTheEventInSession()
    {
        Setup("A");
        CharaIcons();
        Server.Users.Add("bob", "Bob").Gold = 5000;
        Account("Alice");
        GoeDynamicStatusManager.Instance.InSessionLimitRankingID = 1;
        GoeRankingScene2 scene = Ranking();
        scene.SendMessage("TapEventRankingButton");
        Assert.Equal(new[] { "Bob", "Alice" }, Names(scene));
        Assert.True(GoeDynamicStatusManager.Instance.LimitRankingDataAll[1].IsValid(false));
        Assert.Equal(2, GoeDynamicStatusManager.Instance.LimitRankingDataAll[1].my_rank);
        Assert.StartsWith("2000", scene.RankingListScene.backBtnLimitLabel.text);
        NoExceptions();
    }

    // A player's status, as a ranking's row opens it: his level and what he wears; a code of no one is refused.
    [Fact]
    public void APlayersStatusReadsHisLevelAndWhatHeWears()
    {
        Setup("A");
        UserRecord bob = Server.Users.Add("bob", "Bob");
        bob.Level = 12;
        bob.Weapon = 10101;
        bob.Items[10101] = 1;
        Account("Alice");
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetRankingUserStatusData(bob.FriendCode, cb)));
        UserStatusData status = GoeDynamicStatusManager.Instance.tempUserStatusData;
        Assert.True(status.IsValid());
        Assert.Equal("Bob", status.user_name);
        Assert.Equal(12, status.chara_level);
        Assert.Equal(10101, status.chara_weapon.item_id);
        Assert.Equal(0, status.chara_acce.item_id);

        Assert.NotEqual(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetRankingUserStatusData(1, cb)));
    }
}
