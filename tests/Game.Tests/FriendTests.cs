using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;
using static ScreenParts;

// The friends: the friend list and its status, message, gift and removal, the
// search by friend code and the request, the SNS invite, and the inbox's news, gifts and friend requests.
public class FriendTests
{
    /// <summary>Alice on this device, Bob elsewhere; friends when <paramref name="friends"/>.</summary>
    static UserRecord Bob(bool friends, out UserRecord alice)
    {
        UserRecord bob = Server.Users.Add("bob", "Bob");
        alice = Account("Alice");
        if (friends)
        {
            alice.Friends.Add(bob.FriendCode);
            bob.Friends.Add(alice.FriendCode);
            Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetFriendList(cb)));
        }
        return bob;
    }

    // The friend list with its status, message and gift pages; rows come from the pool's prefab.
    static GoeFriendList FriendList()
    {
        var row = Fill(Make<GoeFriendMenu>(), "Icon", "Icon.iconRenderer", "Honor", "PlayerName", "Atk", "Hp", "AvatarParamLabel", "SupporterLabel",
            "PrincessSkillName", "PanelContents", "ParamPanel", "Panel", "bCollider");
        Make<GoeFriendMenuPoolManager>().FriendMenuPrefab = Prefab(row);

        GoeFriendList list = Scene<GoeFriendList>("ScrollBar", "Range", "ViewCamera", "ObjectPanel", "ListPanel",
            "DragArea", "ScrollBarController", "FriendList", "BackButtonScr", "HelpButton", "ma", "SortButtonLabel", "SortButtonImage",
            "labelFriendCount", "MainPosition", "SortTween", "MessageTween", "DraggablePanel");
        list.HelpButton.bCollider = Make<BoxCollider>();
        list.FriendStatus = Screen<GoeFriendStatus>("Icon", "Icon.iconRenderer", "Honor", "PlayerName", "Atk", "Hp", "TwitterAccount", "FacebookAccount",
            "AvatarParamLabel", "SupporterLabel", "PrincessSkillName", "ParamPanel", "Panel", "bCollider");
        list.PopUpSendMessage = Screen<GoePopupSendMessage>("Name", "Message", "Panel", "bCollider");
        list.GiftSelect = GiftSelect();
        list.PopUp = new GoeFriendListPopUpBase[] { list.FriendStatus, list.PopUpSendMessage, list.GiftSelect };
        list.FriendStatus.FriendList = list.PopUpSendMessage.FriendList = list.GiftSelect.FriendList = list;
        return list;
    }

    static GoeGiftSelect GiftSelect()
    {
        var icon = Fill(Make<GoeGiftIcon>(), "Icon", "Max", "bCollider");
        var frame = Fill(Make<GoeGiftFrame>(), "ListBase", "Panel", "Range", "ScrollBar", "ScrollBarController");
        frame.IconPrefab = Prefab(icon);
        var gift = Screen<GoeGiftSelect>("Mask", "MaskCollider", "ListPanel", "H_Hit_Collider", "V_Hit_Collider", "Arrow_R", "Arrow_L",
            "ScrollBar", "Text", "TextBase", "horizontalScrollBar", "ListBase", "Arrow_R_Image", "Arrow_L_Image", "Arrow_R_Collider",
            "Arrow_L_Collider", "CheckText", "CheckTween", "RareTween", "ScrollbarFront", "ListTween", "Panel", "bCollider");
        gift.GiftIcon = Fill(Make<GoeGiftIcon>(), "Icon", "Max", "bCollider");
        gift.GiftSelectPrefab = new[] { Prefab(frame), frame.gameObject };
        return gift;
    }

    static GoeFriendMenu Row(string name)
    {
        return All<GoeFriendMenu>().FirstOrDefault(r => r.FriendData != null && r.FriendData.UserName == name);
    }

    // The list shows Bob; his row opens his status, from which a message and a gift reach his inbox and
    // the removal ends the friendship on both sides.
    [Fact]
    public void TheFriendListSendsAMessageAndAGiftAndRemovesAFriend()
    {
        Setup("A");
        DialogBox();
        CharaIcons();
        UserRecord alice, bob = Bob(true, out alice);
        alice.Items[10101] = 3;
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));

        GoeFriendList list = FriendList();
        list.SceneInit();
        Assert.True(EngineHost.RunUntil(() => Row("Bob") != null, 600));
        Assert.StartsWith("1/", list.labelFriendCount.text);
        Row("Bob").TapBase();
        Assert.Equal("Bob", list.FriendStatus.PlayerName.text);
        EngineHost.Run(15);

        list.FriendStatus.TapMessageButton();
        list.PopUpSendMessage.Message.text = "Hello";
        list.PopUpSendMessage.TapOkButton();
        Assert.True(EngineHost.RunUntil(() => bob.News.Any(n => (string)n["news_message"] == "Hello"), 600));
        TapOK();
        EngineHost.Run(15);

        list.FriendStatus.TapPresentButton();
        EngineHost.Run(30);
        GoeGiftIcon gift = All<GoeGiftIcon>().First(i => i.GiftSelect != null);
        Assert.Equal("2", gift.Max.text);
        gift.TapIcon();
        list.GiftSelect.GiftOKButtonTap();
        Assert.True(EngineHost.RunUntil(() => bob.News.Any(n => (int)n["news_item"] == 10101), 600));
        Assert.Equal(2, alice.Items[10101]);
        Assert.Equal(1, bob.Items[10101]);
        TapOK();
        Assert.Equal(2, GoeUserStatusManager.Instance.GetItemInfo(10101).itemNum);
        EngineHost.Run(15);

        list.FriendStatus.TapDeletButton();
        Press(Yes);
        Assert.True(EngineHost.RunUntil(() => GoeUserStatusManager.Instance.GetAllFriendData().Count == 0, 600));
        Assert.Empty(alice.Friends);
        Assert.Empty(bob.Friends);
        Assert.Equal(GoeFriendList.POPUPTYPE.TOP, list.PopUpType);
        NoExceptions();
    }

    // The list is asked for again only after ten minutes; until then the list kept on the device is drawn.
    [Fact]
    public void TheFriendListIsFetchedAgainOnlyAfterTenMinutes()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice, bob = Bob(true, out alice);
        FriendList().SceneInit();
        Assert.True(EngineHost.RunUntil(() => Row("Bob") != null, 600));
        UserRecord carol = Server.Users.Add("carol", "Carol");
        alice.Friends.Add(carol.FriendCode);

        GoeFriendList list = FriendList();
        list.SceneInit();
        EngineHost.Run(30);
        Assert.StartsWith("1/", list.labelFriendCount.text);

        GoeDynamicStatusManager.Instance.LastGetFriendListTime -= 601;
        list = FriendList();
        list.SceneInit();
        Assert.True(EngineHost.RunUntil(() => Row("Carol") != null, 600));
        Assert.StartsWith("2/", list.labelFriendCount.text);
        NoExceptions();
    }

    // A message counts one unit a letter and two a kana, 1 to 320 units; an empty or longer one is refused
    // on the device, and one to a player who is no longer a friend is refused by the Server.
    [Fact]
    public void AMessageMustHoldOneTo320UnitsAndGoToAFriend()
    {
        Setup("A");
        UserRecord alice, bob = Bob(true, out alice);
        GoePopupSendMessage send = Screen<GoePopupSendMessage>("Name", "Message");
        send.SetSendMessage(GoeUserStatusManager.Instance.GetAllFriendData()[0] as GoeFriendStatusClass.FriendStatusStr);
        foreach (string text in new[] { string.Empty, new string('\u3042', 161) })
        {
            send.Message.text = text;
            send.TapOkButton();
            Assert.True(DialogUp);
            Press("OK");
        }
        EngineHost.Run(30);
        Assert.Empty(bob.News);

        send.Message.text = new string('\u3042', 160);
        send.TapOkButton();
        Assert.True(EngineHost.RunUntil(() => bob.News.Count == 1, 600));

        bob.Friends.Clear();
        alice.Friends.Clear();
        send = Screen<GoePopupSendMessage>("Name", "Message");
        send.SetSendMessage(GoeUserStatusManager.Instance.GetAllFriendData()[0] as GoeFriendStatusClass.FriendStatusStr);
        send.Message.text = "Hello";
        send.TapOkButton();
        Assert.True(EngineHost.RunUntil(() => DialogUp, 600));
        Assert.Single(bob.News);
    }

    // The gift page offers the spare items of the categories (all held but one); a rare one asks once more.
    [Fact]
    public void OnlySpareItemsCanBeGivenAndARareOneAsksTwice()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice, bob = Bob(true, out alice);
        alice.Items[10101] = 1;
        alice.Items[1] = 5;
        alice.Items[980001] = 3;
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
        GoeGiftSelect gift = GiftSelect();
        gift.FriendList = Make<GoeFriendList>();
        gift.FriendList.PopUpType = GoeFriendList.POPUPTYPE.GIFT_SELECT;
        gift.SetGiftSelect(GoeUserStatusManager.Instance.GetAllFriendData()[0] as GoeFriendStatusClass.FriendStatusStr);
        EngineHost.Run(30);

        GoeGiftIcon icon = All<GoeGiftIcon>().Single(i => i.GiftSelect != null);
        Assert.Equal("2", icon.Max.text);
        icon.TapIcon();
        Assert.Equal(string.Empty, gift.GiftIcon.Max.text);
        gift.RareOKButtonTap();
        Assert.Equal("2", gift.GiftIcon.Max.text);
        gift.GiftOKButtonTap();
        Assert.True(EngineHost.RunUntil(() => bob.News.Count == 1, 600));
        Assert.Equal(2, alice.Items[980001]);
    }
    // A row of a friend's status as the popups show it.
    static GoeFriendMenu Card()
    {
        return Fill(Make<GoeFriendMenu>(), "Icon", "Icon.iconRenderer", "Honor", "PlayerName", "Atk", "Hp", "AvatarParamLabel",
            "SupporterLabel", "PrincessSkillName", "ParamPanel");
    }

    // The add-friend screen on its ID search page.
    static BriterenAddFriend AddFriendScreen()
    {
        BriterenAddFriend scene = Scene<BriterenAddFriend>("ma", "BackButton", "IDSearchPanel", "InvitePanel", "InviteListPanel",
            "ListTween", "IDResultTween");
        scene.IDSearch = Screen<GoeIDSearch>("YourID", "SearchID", "DrawLabel", "bCollider");
        scene.PopupAddFriend = Screen<GoePopupAddFriend>("TitleLabel");
        scene.PopupAddFriend.FrienMenu = Card();
        scene.IDSearch.AddFriend = scene.PopupAddFriend.AddFriend = scene;
        scene.SceneInit();
        scene.TapIDButton();
        return scene;
    }

    static string Shown(UserRecord u) { return GoeGenericFunction.Instance.ShuffleFriendCode(u.FriendCode.ToString()); }

    // The code Bob's profile shows finds him, and the request reaches his inbox; the friend
    // request offered after a battle for its helper goes the same way.
    [Fact]
    public void TheIDSearchFindsAPlayerAndSendsAFriendRequest()
    {
        Setup("A");
        DialogBox();
        CharaIcons();
        UserRecord alice, bob = Bob(false, out alice);
        BriterenAddFriend scene = AddFriendScreen();
        Assert.Equal(string.Format("{0:#,0}", int.Parse(Shown(alice))), scene.IDSearch.YourID.text);

        scene.IDSearch.SearchID.text = Shown(bob);
        scene.IDSearch.TapSearchButton();
        Assert.True(EngineHost.RunUntil(() => scene.PopupAddFriend.FrienMenu.PlayerName.text.Contains("Bob"), 600));
        scene.PopupAddFriend.TapOkButton();
        Assert.True(EngineHost.RunUntil(() => bob.News.Count == 1, 600));
        Assert.Equal(0, (int)bob.News[0]["news_type"]);
        Assert.Equal("Alice", (string)bob.News[0]["news_name"]);
        TapOK();
        EngineHost.Run(30);

        UserRecord carol = Server.Users.Add("carol", "Carol");
        GoeDynamicStatusManager.Instance.SelectFriendCode = carol.FriendCode;
        Screen<GoeStageSelectAddFriend>("Panel", "bCollider", "CharaIcon").TapOkButton();
        Assert.True(EngineHost.RunUntil(() => carol.News.Count == 1, 600));
        NoExceptions();
    }

    // A code of another length or the player's own is refused on the device; an unknown code finds no one;
    // a player who removed Alice takes no request from her.
    [Fact]
    public void ASearchNeedsAnotherPlayersNineDigitCode()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice, bob = Bob(false, out alice);
        BriterenAddFriend scene = AddFriendScreen();
        foreach (string code in new[] { "12345678", Shown(alice) })
        {
            scene.IDSearch.SearchID.text = code;
            scene.IDSearch.TapSearchButton();
            Assert.True(DialogUp);
            Press("OK");
        }
        scene.IDSearch.SearchID.text = "999999999";
        scene.IDSearch.TapSearchButton();
        EngineHost.Run(60);
        Assert.Equal(string.Empty, scene.PopupAddFriend.FrienMenu.PlayerName.text);

        bob.Banned.Add(alice.FriendCode);
        scene.IDSearch.SearchID.text = Shown(bob);
        scene.IDSearch.TapSearchButton();
        Assert.True(EngineHost.RunUntil(() => scene.PopupAddFriend.FrienMenu.PlayerName.text.Contains("Bob"), 600));
        scene.PopupAddFriend.TapOkButton();
        EngineHost.Run(60);
        Assert.False(DialogUp);
        Assert.Empty(bob.News);
        NoExceptions();
    }
    // The inbox, with the detail pages of a message and of a friend request.
    static GoeInfoList Inbox()
    {
        GoeInfoList inbox = Scene<GoeInfoList>("Offset", "PopUpBase", "DragArea", "H_ColliderSave", "V_ColliderSave", "AllReadButton",
            "InfoListPanel", "ScrollBar", "tPosition", "Range", "ScrollBarController", "BackButton", "ViewBackButton", "BackTween",
            "MessageTween", "ma", "ma2", "TimeLabel", "NameLabel", "OKLabel", "Icon", "ListPanel", "AllReadButtonPanel", "TabBase",
            "TabBase.TabList:4", "TabBase.TabList.NewLabel", "TabBase.TabList.NewIcon", "TabBase.TabList.BG", "TabBase.TabList.imageButton",
            "TabBase.TabList.bCollider");
        inbox.MenuPrefab = Prefab(Fill(Make<GoeInfoMenu>(), "TimeStamp", "Subject", "Template", "NewIcon", "TypeIcon", "DragPanel"));
        var request = Fill(Make<GoeInfoPopUpFriend>(), "Text");
        request.Menu = Card();
        inbox.ReturnMessageScr = Fill(Make<GoePopUpReturnMessage>(), "Name", "Message");
        inbox.ReturnMessageScr.InfoList = inbox;
        inbox.PopUpDetaile = new[] { Prefab(Fill(Make<GoeInfoPopUpMessage>(), "Message")), null, Prefab(request), null, null };
        inbox.SceneInit();
        return inbox;
    }

    // The subjects of the inbox's rows, from the top.
    static GoeInfoMenu[] Rows(GoeInfoList inbox)
    {
        return All<GoeInfoMenu>().Where(m => m.transform.parent == inbox.Offset.transform).OrderByDescending(m => m.transform.localPosition.y)
            .ThenBy(m => m.transform.localPosition.x).ToArray();
    }

    // The inbox lists Bob's friend request and message as new; opening the request and accepting it
    // makes them friends on both sides.
    [Fact]
    public void TheInboxAcceptsAFriendRequest()
    {
        Setup("A");
        DialogBox();
        CharaIcons();
        UserRecord alice, bob = Bob(false, out alice);
        Server.Users.Post(alice, 0, bob, string.Empty, 0);
        Server.Users.Post(alice, 3, bob, "Hello", 0);

        GoeInfoList inbox = Inbox();
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 2, 600));
        Assert.Equal("2", inbox.TabBase[0].TabList[0].NewLabel.text);
        Assert.Equal(new[] { "From Bob", "From Bob" }, Rows(inbox).Select(m => m.Subject.text));
        Rows(inbox).Single(m => m.Template.text == "A friend request").TapBase();
        Assert.Equal("1", inbox.TabBase[0].TabList[0].NewLabel.text);
        Assert.Equal("Bob would like to be your friend.", All<GoeInfoPopUpFriend>().Last().Text.text);

        inbox.TapOkButton();
        Assert.True(EngineHost.RunUntil(() => alice.Friends.Contains(bob.FriendCode), 600));
        Assert.Contains(alice.FriendCode, bob.Friends);
        TapOK();
        Assert.NotNull(GoeUserStatusManager.Instance.GetFriendData(bob.FriendCode.ToString()));
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 1, 600));
        NoExceptions();
    }
    // The tabs sort the news by kind with a count of the new ones; "all read" leaves no new news. A gift is in
    // the inbox's item count.
    [Fact]
    public void TheTabsSortTheNewsByKindAndAllReadLeavesNoneNew()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice, bob = Bob(true, out alice), carol = Server.Users.Add("carol", "Carol");
        alice.Items[10101] = 2;
        Server.Users.Post(alice, 0, carol, string.Empty, 0);
        Server.Users.Post(alice, 1, bob, string.Empty, 10101);
        Server.Users.Post(alice, 3, bob, "Hello", 0);

        GoeInfoList inbox = Inbox();
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 3, 600));
        Assert.Equal(new[] { "3", "1", "1", "1" }, inbox.TabBase[0].TabList.Select(t => t.NewLabel.text));
        Assert.Equal(2, GoeUserStatusManager.Instance.GetItemInfo(10101).itemNum);
        inbox.TapTabButton(GoeInfoList.SORT_TYPE.GIFT);
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 1, 60));
        Assert.Equal("A gift", Rows(inbox)[0].Template.text);

        inbox.TapTabButton(GoeInfoList.SORT_TYPE.NEW);
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 3, 60));
        inbox.TapAllReadButton();
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 0, 60));
        Assert.Equal(string.Empty, inbox.TabBase[0].TabList[0].NewLabel.text);
        inbox.TapTabButton(GoeInfoList.SORT_TYPE.MESSAGE);
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 1, 60));
        NoExceptions();
    }

    // A message is answered from its page in the inbox.
    [Fact]
    public void AMessageIsAnsweredFromTheInbox()
    {
        Setup("A");
        DialogBox();
        CharaIcons();
        UserRecord alice, bob = Bob(true, out alice);
        Server.Users.Post(alice, 3, bob, "Hello", 0);
        GoeInfoList inbox = Inbox();
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 1, 600));
        Rows(inbox)[0].TapBase();
        Assert.Equal("Hello", All<GoeInfoPopUpMessage>().Last().Message.text);
        EngineHost.Run(15);
        inbox.TapOkButton();
        Assert.Equal("Bob", inbox.ReturnMessageScr.Name.text);
        inbox.ReturnMessageScr.Message.text = "Thanks";
        inbox.ReturnMessageScr.TapOkButton();
        Assert.True(EngineHost.RunUntil(() => bob.News.Any(n => (string)n["news_message"] == "Thanks"), 600));
        TapOK();
        NoExceptions();
    }

    // A request from a player whose account is gone can't be accepted: the server refuses, and no one is added.
    [Fact]
    public void ARequestFromAGoneAccountIsRefused()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice, bob = Bob(false, out alice);
        Server.Users.Post(alice, 0, bob, string.Empty, 0);
        GoeInfoList inbox = Inbox();
        Assert.True(EngineHost.RunUntil(() => Rows(inbox).Length == 1, 600));
        Server.Users.Remove(bob);
        Rows(inbox)[0].TapBase();
        inbox.TapOkButton();
        Assert.True(EngineHost.RunUntil(() => DialogUp, 600));
        Assert.Empty(alice.Friends);
        Assert.Empty(GoeUserStatusManager.Instance.GetAllFriendData());
    }
    // The friends sort by attack or HP, highest first, or by their last play, latest first; the sort button
    // steps through the three and the choice is kept for the slot.
    [Fact]
    public void FriendsSortByAttackHPOrLastPlayAndTheChoiceIsKept()
    {
        Setup("A");
        CharaIcons();
        UserRecord alice, bob = Bob(true, out alice), carol = Server.Users.Add("carol", "Carol");
        carol.LastLogin = DateTime.Now.AddDays(-2);
        bob.LastLogin = DateTime.Now.AddHours(-1);
        alice.Friends.Add(carol.FriendCode);
        GoeFriendList list = FriendList();
        list.SceneInit();
        Assert.True(EngineHost.RunUntil(() => Row("Carol") != null, 600));
        list.TapSortButton();
        list.TapSortButton();
        EngineHost.Run(5);
        Assert.Equal(2, GoeUserStatusManager.Instance.SortFrendType);
        Assert.Equal(2, PlayerPrefs.GetInt("SortFrendType0"));
        Assert.True(Row("Bob").transform.localPosition.x < Row("Carol").transform.localPosition.x);

        var friends = new ArrayList();
        foreach (int power in new[] { 5, 9, 7 })
            friends.Add(new GoeFriendStatusClass.FriendStatusStr { Atk = power, HP = 10 - power });
        friends.Sort(new GoeFriendAtkSortClass());
        Assert.Equal(new[] { 9, 7, 5 }, friends.Cast<GoeFriendStatusClass.FriendStatusStr>().Select(f => f.Atk));
        friends.Sort(new GoeFriendHPSortClass());
        Assert.Equal(new[] { 5, 3, 1 }, friends.Cast<GoeFriendStatusClass.FriendStatusStr>().Select(f => f.HP));
        NoExceptions();
    }
}

// The parts of the screens that tests build: the objects a screen's code looks up, and its dialogs.
public static class ScreenParts
{
    /// <summary>A screen script on an object of its own, given new objects for the named fields before it wakes:
    /// a component on a child object for each (two for an array), or a child object.</summary>
    public static T Screen<T>(params string[] fields) where T : Component
    {
        return Build<T>(c => Fill(c, fields), null);
    }

    static int mark;

    /// <summary>A screen added over the world map: its window and the scene manager's tweens that show it.</summary>
    public static T Scene<T>(params string[] fields) where T : BriterenSceneBase
    {
        mark = EngineHost.Log.Count;
        return GameWorld.Scene<T>(s => Fill(s, fields), null);
    }

    /// <summary>Nothing the screen's code ran since the screen was made threw.</summary>
    public static void NoExceptions()
    {
        string[] thrown = EngineHost.Log.Skip(mark).Where(l => l.StartsWith("Exception")).ToArray();
        Assert.True(thrown.Length == 0, string.Join("\n", thrown));
    }

    public static T Fill<T>(T c, params string[] fields) where T : Component
    {
        // "A.b": field b of the object (or each of the objects) made for field A; "A:4": an array of 4; "*": every other
        // empty field the scene's inspector wires with objects, transforms or engine or NGUI parts (GameWorld.Widgets).
        foreach (string name in fields.Where(n => n != "*"))
        {
            string[] path = name.Split('.'), count = path[0].Split(':');
            FieldInfo f = c.GetType().GetField(count[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (path.Length > 1)
                foreach (object o in f.GetValue(c) as Array ?? new[] { f.GetValue(c) }) Fill((Component)o, name.Substring(name.IndexOf('.') + 1));
            else f.SetValue(c, Widget(f.FieldType, c.transform, count[0], count.Length > 1 ? int.Parse(count[1]) : 2));
        }
        return fields.Contains("*") ? Widgets(c, 2) : c;
    }

    /// <summary>The dialog box of the C_OK dialogs (the YES_NO and OK ones are the device's own).</summary>
    public static void DialogBox()
    {
        var box = Make<BriterenDialogOK>(typeof(UILabel));
        box.Text = box.GetComponent<UILabel>();
        box.Title = box.gameObject.AddComponent<UILabel>();
        GoePopUpManager.Instance.DialogManager.OK = Prefab(box);
    }

    /// <summary>Taps OK on the newest dialog box.</summary>
    public static void TapOK()
    {
        EngineHost.Run(2);
        All<BriterenDialogOK>().Last(d => d.name.EndsWith("(Clone)")).TapOK();
    }

    /// <summary>The live objects holding T.</summary>
    public static T[] All<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }
}
