using System;
using System.Collections;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;
using static ScreenParts;

// The other screens: achievements and quests, the supporter search, and the options,
// collection and help pages; the input rules of the codes players type.
public class OtherScreensTests
{
    static readonly string[] AchievementRow = { "labelRewardName", "labelRewardNum", "labelCondition", "labelConditionBase", "iconSprite",
        "iconRoot", "spriteIconClear", "spriteBG", "spriteIconTreasureBox", "spriteIconTreasureBox2", "QuestIcon", "IconBG", "New", "SubIcon" };

    // The achievement screen: its category menu, the list window with its three tabs and rows from the pool,
    // and the detail window.
    static GoeAchievementListBase Achievements()
    {
        ItemIcons();
        Make<GoeAchievementListContentsPoolManager>().AchievementListContentsPrefab = Prefab(Fill(Make<GoeAchievementListContents>(), AchievementRow));
        GoeAchievementListBase scene = Scene<GoeAchievementListBase>("MainTween", "SortButton", "SortLabel", "backButtonScr",
            "backButtonScr.Tween");
        var menu = Screen<GoeAchievementTopMenu>("MainPanel", "ListRoot");
        menu.ContentPrefab = Prefab(Fill(Make<GoeAchievementTopObject>(), "Label", "Icon", "New", "DragPanelContents"));
        menu.ListBase = scene;
        var window = Screen<GoeAchievementListWindow>("labelType", "labelPoint", "objectPoint", "listRootObject", "ScrollBar", "Range",
            "ScrollBarController", "anchorBackButton", "tweenBackButton", "tabArray:3", "tabArray.spriteBG", "tabArray.buttonColider",
            "tabArray.labelButtonText");
        window.ListBase = scene;
        window.listMaxNum = 5;
        window.intervalHeight = 100;
        var detail = Screen<GoeAchievementDetailWindow>("objMask", "objBackButton", "mainTween", "BackTween", "listRoot", "listGrid",
            "labelRewardBase", "ma", "ScrollBar", "AchivementNum", "TimeLabel", "EXPBar");
        detail.objBackButton.AddComponent<GoeBackButton>();
        detail.myContents = Fill(Make<GoeAchievementListContents>(), AchievementRow);
        Field(detail, "contentsPrefab", Prefab(Fill(Make<GoeAchievementDetailContents>(), "labelRewardName", "labelRewardNum", "iconRoot",
            "QuestIcon", "IconBG")));
        window.detailWindow = detail;
        var tabs = (GoeAchievementTab[])Field(window, "tabArray");
        for (int i = 0; i < tabs.Length; i++) { tabs[i].tabID = i; tabs[i].parent = window; }
        Field(scene, "achievementWindow", window);
        Field(scene, "TopMenu", menu);
        scene.SceneInit();
        return scene;
    }

    // The rows of the achievement list on show.
    static GoeAchievementListContents[] AchievementRows()
    {
        EngineHost.Run(10);
        return All<GoeAchievementListContents>().Where(r => r.parentObject != null).OrderByDescending(r => r.transform.localPosition.y).ToArray();
    }

    // A help call reaches the achievement for one; the world map reports it and the server records it and
    // grants its reward; the achievement list shows it cleared, and the one for five calls open with its progress.
    [Fact]
    public void AReachedAchievementIsReportedAndListedAsCleared()
    {
        Setup("A");
        UserRecord alice = Account("Alice");
        GoeQuestAchievementManager quests = GoeQuestAchievementManager.Instance;
        quests.SetCheckAchievementList();
        // As the world map does with the help calls its stage info tells.
        GoeDynamicStatusManager.Instance.TotalFriendRequstCount = 1;
        GoeUserStatusManager.Instance.SetTotalFriendRequstCount(1);
        Assert.True(quests.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.HelpCallTimes, 1,
            GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual));
        quests.RequestUpdateQuestListData(null);
        Assert.True(EngineHost.RunUntil(() => alice.ClearedAchievements.Contains(2), 600));
        Assert.DoesNotContain(3, alice.ClearedAchievements);
        EngineHost.Run(2);
        Assert.Null(quests.LoadNewQuestIDList());
        // achievement 2's reward in mst_achievements: item 3000001 x1, on the server and the device
        Assert.Equal(1, alice.Items[3000001]);
        Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(3000001).itemNum);

        GoeAchievementListBase scene = Achievements();
        EngineHost.Run(30);
        scene.TapTopMenuListContentsButton((int)NorvaLix.AchievementDisplayType.Other);
        GoeAchievementListContents[] rows = AchievementRows();
        Assert.Equal(new[] { 3, 2 }, rows.Select(r => r.myData.ID));
        Assert.Equal(new[] { false, true }, rows.Select(r => r.myData.isCleared));
        GoeAchievementListWindow window = rows[0].parentObject;
        window.TapTab(2);
        Assert.Equal(new[] { 2 }, AchievementRows().Select(r => r.myData.ID));
        window.TapTab(1);
        rows = AchievementRows();
        Assert.Equal(new[] { 3 }, rows.Select(r => r.myData.ID));
        window.TapListContents(rows[0].myData);
        Assert.Equal("1" + GoeDataTableManager.Instance.GetText(2015031) + "5", window.detailWindow.AchivementNum.text);
        // The item reward's row shows the item and its count, though the achievement has a quest icon.
        GoeAchievementDetailContents reward = All<GoeAchievementDetailContents>().Single();
        Assert.Equal("×1", ((UILabel)Field(reward, "labelRewardNum")).text);
        // The detail's own row has no window to hand a tap to.
        window.detailWindow.myContents.OnClickListContents();
        NoExceptions();
    }

    // Achievements reached wait on the device until the server takes them: a failed reply keeps them for the
    // next report. A category holding no achievement says so.
    [Fact]
    public void ReachedAchievementsWaitUntilTheServerTakesThem()
    {
        Setup("A");
        UserRecord alice = Account("Alice");
        GoeQuestAchievementManager quests = GoeQuestAchievementManager.Instance;
        quests.SetCheckAchievementList();
        GoeDynamicStatusManager.Instance.TotalFriendRequstCount = 5;
        quests.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.HelpCallTimes, 5,
            GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        Server.AlterReply = text => text.Replace("\"ml\"", "\"mm\"");
        quests.RequestUpdateQuestListData(null);
        Assert.True(EngineHost.RunUntil(() => DialogUp, 600));
        Assert.Equal(new[] { 2, 3 }, quests.LoadNewQuestIDList());

        Server.AlterReply = null;
        quests.RequestUpdateQuestListData(null);
        Assert.True(EngineHost.RunUntil(() => quests.LoadNewQuestIDList() == null, 600));
        Assert.Equal(new[] { 2, 3 }, alice.ClearedAchievements);

        GoeAchievementListBase scene = Achievements();
        EngineHost.Run(30);
        scene.TapTopMenuListContentsButton((int)NorvaLix.AchievementDisplayType.Level);
        Assert.True(DialogUp);
        Assert.Equal(GoeAchievementListBase.SCENE_TYPE.TOP, scene.SceneType);
    }

    // Quests: the quest screen asks for the quests cleared and keeps them.
    [Fact]
    public void TheQuestScreenAsksForTheClearedQuests()
    {
        Setup("A");
        Account("Alice").ClearedQuests.Add(1);
        var go = new GameObject("QUEST");
        go.SetActive(false);
        GoeQuestScene scene = Fill(go.AddComponent<GoeQuestScene>(), "mainUIPanels", "scrollViewCamera", "viewH", "viewV", "backBtn",
            "PopupMenuRef", "PopupMenuBackgroundRef", "collideBtnArr", "WindowBase");
        scene.scrollViewCamera.gameObject.AddComponent<UIViewport>();
        Fill(go.AddComponent<GoeQuestList>(), "listParent", "TopLeftHV", "BottomRightHV");
        Fill(GoeSceneManager.Instance, "TPositon", "BGMoveTween");
        go.SetActive(true);
        scene.SceneInit();
        Assert.True(EngineHost.RunUntil(() => GoeDynamicStatusManager.Instance.questListData != null
            && GoeDynamicStatusManager.Instance.questListData.IsValid(), 600));
    }

    // A quest opens at its level once the quest it follows is cleared; the open ones not yet cleared are the
    // ones in progress.
    [Fact]
    public void AQuestOpensAtItsLevelAfterTheQuestItFollows()
    {
        Setup("A");
        Account("Alice");
        var quests = Make<OldQuestManager>();
        quests.UpdateQuestList(new ArrayList());
        Assert.Equal(new[] { 1 }, quests.processingQusetList);
        quests.UpdateQuestList(new ArrayList { 1 });
        Assert.Equal(new[] { 1 }, quests.clearedQusetList);
        Assert.Equal(new[] { 2 }, quests.processingQusetList);
    }

    // The supporter search screen with its parts; item icons come from the icon pool's prefab.
    static GoeEmployeeSearch SupporterSearch()
    {
        ItemIcons();
        GoeEmployeeSearch scene = Scene<GoeEmployeeSearch>("*", "ma", "BackButton");
        scene.SupporterInfo = Screen<GoeSearchSupporterInfo>("*");
        scene.Destination = Screen<GoeSearchDestination>("*");
        scene.AuxiliaryItems = Screen<GoeSearchAuxiliaryItems>("*");
        scene.SearchScale = Screen<GoeSearchScale>("*");
        scene.ResultList = Screen<GoeSearchResultList>("*", "Range", "ScrollBarController", "RangeCheckController");
        scene.ResultList.ItemIcon = Prefab(Screen<GoeSearchItemIcon>("*"));
        scene.ListInfo = Screen<GoeSearchListInfo>("*");
        scene.SelectList = Screen<GoeSearchSelectList>("*");
        scene.StartCheckDialog = Screen<GoeSearchStartCheckDialog>("*");
        scene.SupporterInfo.EmployeeSearch = scene.Destination.EmployeeSearch = scene.AuxiliaryItems.EmployeeSearch = scene.SearchScale.EmployeeSearch
            = scene.ResultList.EmployeeSearch = scene.ListInfo.EmployeeSearch = scene.SelectList.EmployeeSearch = scene.StartCheckDialog.EmployeeSearch = scene;
        scene.SceneInit();
        EngineHost.Run(30);
        return scene;
    }

    // A supporter goes to look for an item; once the time is up the result brings it home.
    [Fact]
    public void ASupporterSearchFindsItsItem()
    {
        Setup("A");
        UserRecord alice = Account("Alice");
        alice.Items[2500001] = 1;
        alice.Items[5000001] = 1;
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
        GoeEmployeeSearch scene = SupporterSearch();
        scene.SetSelectSupporter(2500001);
        scene.SetSelectMap(5000001);
        scene.SetSearchTimeType((int)SearchSettingsData.SEARCH_TIME_TYPE.Little);
        // The supporter's speed, 10 percent, takes six minutes off the hour the scale shows.
        bool cut;
        Assert.Equal(54, scene.SearchScale.TimeCrunchCheck(60, out cut));
        Assert.True(cut);
        scene.SendMessage("TapSearchStartButton");
        scene.StartCheckDialog.TapYesButton();
        Assert.True(EngineHost.RunUntil(() => scene.GetSceneType() == GoeEmployeeSearch.SCENE_TYPE.SEARCHING, 600));
        Assert.Equal(2500001, alice.SearchSupporter);
        Assert.InRange((alice.SearchEnd - DateTime.Now).TotalMinutes, 59, 60);

        // An hour later the world map learns the search is over, and the screen shows its result.
        alice.SearchEnd = DateTime.Now.AddMinutes(-1);
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetSearchInfo(cb)));
        scene = SupporterSearch();
        Assert.Equal(GoeEmployeeSearch.SCENE_TYPE.SEARCH_END, scene.GetSceneType());
        scene.SendMessage("TapResultButton");
        Assert.True(EngineHost.RunUntil(() => GoeUserStatusManager.Instance.GetItemInfo(5000001).itemNum == 2, 600));
        Assert.Equal(2, alice.Items[5000001]);
        Assert.Equal(3000, alice.Gold);     // the item alone, no coins
        Assert.Equal(-1, GoeDynamicStatusManager.Instance.SearchToken);
        NoExceptions();
    }

    // A search needs a supporter and an item to look for; one the player no longer holds isn't chosen.
    [Fact]
    public void ASearchNeedsASupporterAndAnItemToLookFor()
    {
        Setup("A");
        UserRecord alice = Account("Alice");
        GoeDynamicStatusManager.Instance.SSD.SupporterID = 2500001;
        GoeEmployeeSearch scene = SupporterSearch();
        Assert.Equal(-1, scene.GetSSD().SupporterID);
        foreach (int supporter in new[] { -1, 2500001 })
        {
            scene.SetSelectSupporter(supporter);
            scene.SendMessage("TapSearchStartButton");
            Assert.True(DialogUp);
            Press("OK");
            EngineHost.Run(15);
        }
        Assert.Equal(GoeEmployeeSearch.SCENE_TYPE.MAIN, scene.GetSceneType());
        Assert.Equal(-1, alice.SearchToken);
    }

    // A search stopped before its time finds nothing and leaves the supporter free for the next one.
    [Fact]
    public void ASearchStoppedEarlyFindsNothing()
    {
        Setup("A");
        UserRecord alice = Account("Alice");
        alice.Items[2500001] = 1;
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
        GoeEmployeeSearch scene = SupporterSearch();
        scene.SetSelectSupporter(2500001);
        scene.SetSelectMap(5000001);
        scene.SetSearchTimeType((int)SearchSettingsData.SEARCH_TIME_TYPE.Carefully);
        scene.SendMessage("TapSearchStartButton");
        scene.StartCheckDialog.TapYesButton();
        Assert.True(EngineHost.RunUntil(() => scene.GetSceneType() == GoeEmployeeSearch.SCENE_TYPE.SEARCHING && scene.TapPossibleCheck(), 600));
        Assert.InRange((alice.SearchEnd - DateTime.Now).TotalMinutes, 539, 540);

        scene.SendMessage("TapStopButton");
        Assert.True(EngineHost.RunUntil(() => scene.TapPossibleCheck(), 300));
        scene.SendMessage("TapStopOKButton");
        Assert.True(EngineHost.RunUntil(() => scene.GetSceneType() == GoeEmployeeSearch.SCENE_TYPE.MAIN, 600));
        Assert.Equal(-1, alice.SearchToken);
        Assert.False(alice.Items.ContainsKey(5000001));
        Assert.Equal(-1, GoeDynamicStatusManager.Instance.SearchToken);
        NoExceptions();
    }

    // The "other" menu with the given pages (prefabs of their type).
    static BriterenOtherMainScene OtherMenu(params GoeOtherBase[] pages)
    {
        BriterenOtherMainScene scene = Scene<BriterenOtherMainScene>("sceneBase", "backButton", "backButtonCollider", "HelpButton",
            "HelpButton.bCollider");
        scene.duration = 0.3f;
        scene.otherEntryArray = pages.Select(p => new BriterenOtherMainScene.OtherEntry { otherType = p.otherType, otherPrefabObject = p }).ToArray();
        foreach (GoeOtherBase page in pages) Prefab(page);
        scene.SceneInit();
        EngineHost.Run(30);
        return scene;
    }

    static T Page<T>(GoeOtherBase.OTHER_TYPE type, params string[] fields) where T : GoeOtherBase
    {
        T page = Screen<T>(new[] { "*" }.Concat(fields).ToArray());
        page.otherType = type;
        page.prevOtherType = GoeOtherBase.OTHER_TYPE.OT_TOP;
        return page;
    }

    // Opens a page from the one on show and waits for the slide to end.
    static T Open<T>(BriterenOtherMainScene menu, GoeOtherBase from, string tap) where T : GoeOtherBase
    {
        from.SendMessage(tap);
        Assert.True(EngineHost.RunUntil(() => !menu.PlayPerform, 300));
        return All<T>().Single();
    }

    // The option menu's sound page turns the music off and the notice page the search's notice; both
    // are kept for the next start.
    [Fact]
    public void TheOptionsKeepTheMusicAndTheNoticesForTheNextStart()
    {
        Setup("A");
        Account("Alice");
        GoeOptionSettings.Instance.GameStartReflection();
        BriterenOtherMainScene menu = OtherMenu(Page<GoeOptionTop>(GoeOtherBase.OTHER_TYPE.OT_TOP),
            Page<GoeOptionSound>(GoeOtherBase.OTHER_TYPE.OT_OPTION_SOUND), Page<GoeOtherNotificationSettings>(GoeOtherBase.OTHER_TYPE.OT_NOTICE_SETTINGS));
        GoeOptionTop top = All<GoeOptionTop>().Single();

        GoeOptionSound sound = Open<GoeOptionSound>(menu, top, "TapSound");
        Assert.True(sound.objectBGMON.activeSelf);
        sound.SendMessage("TapButtonBGM");
        Assert.True(sound.objectBGMOFF.activeSelf);
        sound.TapBackButton();
        Assert.True(EngineHost.RunUntil(() => !menu.PlayPerform, 300));

        GoeOtherNotificationSettings notices = Open<GoeOtherNotificationSettings>(menu, top, "TapNoticeSettings");
        Assert.True(notices.mSearchEnd.isChecked);
        notices.mSearchEnd.isChecked = false;
        notices.TapBackButton();

        GoeOptionSettings.Instance.GameStartReflection();
        Assert.False(GoeOptionSettings.Instance.GetOptionBGM());
        Assert.True(GoeOptionSettings.Instance.GetOptionSE());
        Assert.False(GoeOptionSettings.Instance.GetNoticeOtherSearchEnd());
        NoExceptions();
    }

    // Collection: the titles of the cleared achievements are listed, and one chosen there becomes the
    // player's title.
    [Fact]
    public void TheCollectionListsTheTitlesAndSetsOne()
    {
        Setup("A");
        UserRecord alice = Account("Alice");
        alice.ClearedAchievements.AddRange(new[] { 1, 3 });
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetAchievementList(cb)));
        GoeListScene collection = Page<GoeListScene>(GoeOtherBase.OTHER_TYPE.OT_LIST);
        collection.HornorPrefab = ProfileRankingTests.TitleListPrefab();
        // The page's slide tells it when it has stopped.
        collection.TopTween.eventReceiver = collection.gameObject;
        collection.TopTween.callWhenFinished = "PositionTweenEnd";
        BriterenOtherMainScene menu = OtherMenu(Page<GoeOptionTop>(GoeOtherBase.OTHER_TYPE.OT_TOP), collection);
        GoeOptionTop top = All<GoeOptionTop>().Single();
        top.nextOtherType = GoeOtherBase.OTHER_TYPE.OT_LIST;
        collection = Open<GoeListScene>(menu, top, "Forward");

        collection.SendMessage("TapTitle");
        Assert.True(EngineHost.RunUntil(() => !collection.WaitTapBackKey, 300));
        GoeProfileHornorListObject[] rows = All<GoeProfileHornorListObject>().OrderByDescending(r => r.transform.localPosition.y).ToArray();
        Assert.Equal(new[] { GoeGenericFunction.Instance.GetTitleName(3), GoeGenericFunction.Instance.GetTitleName(1) },
            rows.Select(r => r.textNameLabel.text));
        rows[1].checkBox.SceneTap();
        rows[1].checkBox.SendMessage("tapOn");
        collection.TapBackButton();
        Assert.True(EngineHost.RunUntil(() => alice.TitleNameId == 1 && collection.ListScene == GoeListScene.LISTSCENE.TOP, 600));
        Assert.Equal(1, GoeUserStatusManager.Instance.GetTitleNameID());
        NoExceptions();
    }

    // How to play: the topics of the help table are listed in their order, and one opens its help page.
    [Fact]
    public void HowToPlayListsTheTopicsAndOpensOne()
    {
        Setup("A");
        Account("Alice");
        GoeOtherHowToPlay howTo = Page<GoeOtherHowToPlay>(GoeOtherBase.OTHER_TYPE.OT_HOWTOPLAY);
        howTo.howToPlayListObjectPrefab = Prefab(Fill(Make<GoeOtherHowToPlayListObject>(), "textNameLabel"));
        howTo.rowMaxNum_H = howTo.rowMaxNum_V = 2;
        howTo.intervalRowPosition = howTo.intervalColumnPosition = 100;
        BriterenOtherMainScene menu = OtherMenu(Page<GoeOptionTop>(GoeOtherBase.OTHER_TYPE.OT_TOP), howTo);
        GoeOptionTop top = All<GoeOptionTop>().Single();
        top.nextOtherType = GoeOtherBase.OTHER_TYPE.OT_HOWTOPLAY;
        howTo = Open<GoeOtherHowToPlay>(menu, top, "Forward");

        GoeOtherHowToPlayListObject[] topics = All<GoeOtherHowToPlayListObject>().Where(t => t.transform.parent == howTo.listRootObjectH.transform)
            .OrderBy(t => t.transform.localPosition.x).ToArray();
        Assert.Equal(new[] { GoeDataTableManager.Instance.GetText(1950001), GoeDataTableManager.Instance.GetText(1950002) },
            topics.Select(t => t.textNameLabel.text));
        topics[1].SendMessage("TapHowToPlay");
        Assert.Equal(2, GoePopUpManager.Instance.HelpID);
        GoePopUpManager.Instance.CloseTutorials2();
        Assert.Equal(0, GoePopUpManager.Instance.HelpID);
        NoExceptions();
    }

    // The codes players type: a friend code keeps its digits only, nine at most, shown in groups of three, and
    // runs a takeover only with all nine (a leading 0 is lost); a pass code keeps letters and digits and can't
    // be empty. The ID search shows what is typed the same way.
    [Fact]
    public void TypedCodesKeepTheirDigitsAndLetters()
    {
        EngineHost.Reset();
        var form = Screen<GoeTakeoverLogin>("inputLabelFriendCode", "inputLabelFriendPassCode", "buttonBoxRun", "labelRun");
        form.SetUpdate(true);
        Func<string, string, bool> run = (code, pass) =>
        {
            form.inputLabelFriendCode.text = code;
            form.inputLabelFriendPassCode.text = pass;
            EngineHost.Step();
            return form.buttonBoxRun.enabled;
        };
        Assert.True(run("12a3-456 78901", "ab-1 2!"));
        Assert.Equal("123,456,789", form.inputLabelFriendCode.text);
        Assert.Equal("ab12", form.inputLabelFriendPassCode.text);
        Assert.False(run("12345", "ab12"));
        Assert.False(run("012345678", "ab12"));
        Assert.Equal("12,345,678", form.inputLabelFriendCode.text);
        Assert.False(run("123456789", "-!"));

        var search = Screen<GoeIDSearch>("SearchID", "DrawLabel", "bCollider");
        search.SearchID.text = "12x3456789|";
        EngineHost.Step();
        Assert.Equal("123,456,789|", search.DrawLabel.text);
    }
}
