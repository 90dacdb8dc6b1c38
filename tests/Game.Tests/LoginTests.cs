using System;
using System.Collections;
using System.IO;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;

// The save slots: the slot screen's check, register and login, the account takeover and the
// deletion of a slot or of its data, and the ticket purchase, through GalreBexManager and the game
// server stand-in.
public class LoginTests
{
    // The slot screen with the objects its code looks up; Awake runs once they are set.
    static BriterenLoginScene LoginScene()
    {
        var go = new GameObject("LOGIN");
        go.SetActive(false);
        var scene = go.AddComponent<BriterenLoginScene>();
        scene.SLotName = new[] { Make<UILabel>(), Make<UILabel>(), Make<UILabel>() };
        scene.AdminMessage = Make<UILabel>();
        scene.BackButton = Make<GoeBackButton>();
        scene.TakeoverBackButton = Make<GoeBackButton>();
        scene.Button = new[] { Make<BoxCollider>() };
        scene.mTakeoverCollider = new BoxCollider[0];
        scene.GooglePlayGameObj = new GameObject("play");
        scene.mTakeoverTop = new GameObject("takeover");
        scene.mTapTakeoverButtonObject = new GameObject("takeover button");
        scene.MaskPanel = Make<UIPanel>();
        scene.ma = Mask();
        scene.NameChangeLabel = Make<UILabel>();
        scene.NameInputTop = new GameObject("name input");
        scene.NameTween = Make<TweenPosition>();
        scene.BackNameTween = Make<TweenPosition>();
        scene.mSlotSelectTween = Make<TweenPosition>();
        scene.mTakeoverTweenIn = Make<TweenPosition>();
        scene.TakeoverBackButtonTween = Make<TweenPosition>();
        go.SetActive(true);
        return scene;
    }

    // The slot screen after its slot check.
    internal static BriterenLoginScene SlotScreen()
    {
        BriterenLoginScene scene = LoginScene();
        scene.SceneInit();
        Assert.True(EngineHost.RunUntil(() => scene.Button[0].enabled, 300));
        return scene;
    }

    [Fact]
    public void TheSlotScreenRegistersANewPlayerAndLogsIn()
    {
        Setup("A");
        BriterenLoginScene scene = SlotScreen();
        Assert.Equal(string.Empty, scene.SLotName[0].text);

        scene.TapSlotButton(new GameObject("Button1"));
        EngineHost.Run(15);
        scene.NameChangeLabel.text = "Alice";
        scene.NameChangeOK();
        Assert.True(EngineHost.RunUntil(() => Server.Users.All.Any(u => u.Session.Length > 0), 600));
        UserRecord user = Server.Users.ByLogin(GoeUserStatusManager.Instance.getLoginID(0));
        Assert.Equal("Alice", user.Name);
        Assert.Equal(0, GoeUserStatusManager.Instance.SelectSlot);

        // The next slot check shows the account in its slot.
        scene = SlotScreen();
        Assert.Equal("Alice", scene.SLotName[0].text);
        Assert.Equal(user.FriendCode, GoeDynamicStatusManager.Instance.FriendCodeList[0]);
    }

    [Fact]
    public void AnEmptyNameIsRefusedBeforeAnythingIsSent()
    {
        Setup("A");
        BriterenLoginScene scene = SlotScreen();
        scene.TapSlotButton(new GameObject("Button1"));
        EngineHost.Run(15);
        scene.NameChangeLabel.text = string.Empty;
        scene.NameChangeOK();
        EngineHost.Run(30);

        Assert.True(DialogUp);
        Assert.Empty(Server.Users.All);
        Assert.False(scene.StopAllTap);
    }

    // Device A's profile shows a takeover code; device B enters A's shown friend code and that code.
    GoeTakeoverLogin Takeover(UserRecord account, string passCode, out string shownCode, int slot = 0)
    {
        var status = Make<GoeProfileMyStatus>();
        status.labelFriendCode = Make<UILabel>();
        status.labelFriendPassCode = Make<UILabel>();
        status.textFriendPassCode = new GameObject("pass text");
        status.buttonFriendPassCode = new GameObject("pass button");
        status.ParamPanel = new[] { Make<UIPanel>() };
        status.InitTakeover();
        status.SendMessage("TapTakeoverView");
        Assert.True(EngineHost.RunUntil(() => status.labelFriendPassCode.text.Length > 0, 600));
        Assert.Equal(account.PassCode, status.labelFriendPassCode.text);
        shownCode = status.labelFriendCode.text;
        string code = passCode ?? status.labelFriendPassCode.text;

        Setup("B", false);
        var takeover = Make<GoeTakeoverLogin>();
        takeover.mLoginScene = SlotScreen();
        takeover.inputLabelFriendCode = Make<UILabel>();
        takeover.inputLabelFriendPassCode = Make<UILabel>();
        takeover.buttonBoxRun = Make<BoxCollider>();
        takeover.labelRun = Make<UILabel>();
        takeover.inputLabelFriendCode.text = shownCode;
        takeover.inputLabelFriendPassCode.text = code;
        takeover.mSelectSlotIndex = slot;
        takeover.SendMessage("TapTakeover2");
        Press(Yes);
        return takeover;
    }

    [Fact]
    public void TheProfileIssuesATakeoverCodeThatMovesTheAccountToAnotherDevice()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        string oldLogin = account.LoginId, shown;
        Takeover(account, null, out shown, 1);

        Assert.True(EngineHost.RunUntil(() => GoeUserStatusManager.Instance.getLoginID(1) == account.LoginId, 600));
        Assert.NotEqual(oldLogin, account.LoginId);
        Assert.Null(Server.Users.ByLogin(oldLogin));
        Assert.Equal(string.Empty, account.PassCode);
        Assert.NotEqual(account.FriendCode.ToString(), shown.Replace(",", string.Empty));
        // The game restarts at the title, where this device's slot 2 now logs in to the account.
        Assert.True(EngineHost.RunUntil(() => GoeSceneManager.Instance.GetNowScene() == GoeSceneManager.SCENE.TITLE, 120));
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.Login(cb, 1)));

        // The device starts again on its saved data: its slot 2 still holds the account and logs in.
        Setup(null, false);
        BriterenLoginScene scene = SlotScreen();
        Assert.Equal("Alice", scene.SLotName[1].text);
        account.Session = string.Empty;
        scene.TapSlotButton(new GameObject("Button2"));
        Assert.True(EngineHost.RunUntil(() => account.Session.Length > 0, 600));
    }

    [Fact]
    public void AWrongTakeoverCodeLeavesBothDevicesAsTheyWere()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        string oldLogin = account.LoginId, shown;
        GoeTakeoverLogin takeover = Takeover(account, "WRONG123", out shown);
        string deviceLogin = GoeUserStatusManager.Instance.getLoginID(0);

        Assert.True(EngineHost.RunUntil(() => DialogUp, 600));
        EngineHost.Run(5);
        Assert.False(takeover.mLoginScene.StopAllTap);
        Assert.Equal(deviceLogin, GoeUserStatusManager.Instance.getLoginID(0));
        Assert.Equal(oldLogin, account.LoginId);
        Assert.NotEqual(string.Empty, account.PassCode);
    }

    [Fact]
    public void TheSlotScreenDeletesAnAccount()
    {
        Setup("A");
        Account("Alice");
        BriterenLoginScene scene = SlotScreen();
        Assert.Equal("Alice", scene.SLotName[0].text);

        scene.TapDeleateButton(0);
        Assert.True(EngineHost.RunUntil(() => DialogUp, 600));
        Assert.Empty(Server.Users.All);
        Press("OK");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void DeletingASlotWhoseAccountIsGoneKeepsTheSlot()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        BriterenLoginScene scene = SlotScreen();
        Server.Users.Remove(account);

        scene.TapDeleateButton(0);
        Assert.True(EngineHost.RunUntil(() => DialogUp, 600));
        Assert.False(EngineHost.QuitRequested);
        Assert.False(scene.StopAllTap);
        Assert.True(scene.Button[0].enabled);
        Assert.Equal("Alice", scene.SLotName[0].text);
    }

    // A login whose reply warns that the character data was cleared deletes it once the player says
    // OK; the name panel that opens then takes the new name.
    [Fact]
    public void ALoginToClearedCharacterDataAsksForANewName()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        BriterenLoginScene scene = SlotScreen();
        // As the slot tap leaves the screen while the login runs, and as the reply's warning sets the flag.
        scene.StopAllTap = true;
        GoeDynamicStatusManager.Instance.DeleateCharaData = true;
        scene.SendMessage("LoginCallBack", ErrorCode.s_OK);
        Assert.True(DialogUp);
        Press("OK");
        Assert.True(EngineHost.RunUntil(() => scene.NameInputTop.activeSelf, 600));
        EngineHost.Run(30);
        scene.NameChangeLabel.text = "Bob";
        scene.NameChangeOK();
        Assert.True(EngineHost.RunUntil(() => Server.Users.ByLogin(account.LoginId).Name == "Bob", 600));
    }

    // The option page's data delete starts the account over; the slot screen then shows the slot as
    // empty and naming it renames the same account.
    [Fact]
    public void DataDeleteStartsTheAccountOverUnderANewName()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        account.Gold = 99;
        GoeUserStatusManager.Instance.SetInviteTwitterID("21");
        GoeUserStatusManager.Instance.SetInviteFaceBookID("31");
        var page = Make<GoeOtherDataDelete>();
        page.WarningTween = Make<TweenPosition>();
        page.ma = Mask();
        page.SendMessage("TapOkButton");
        Press(Yes);
        Assert.True(EngineHost.RunUntil(() => Server.Users.ByLogin(account.LoginId).Name == "zenvitia", 600));
        Assert.Equal(3000, Server.Users.ByLogin(account.LoginId).Gold);
        // The invites are gone from the save too.
        GoeUserStatusManager.Instance.LoadUserData();
        Assert.Empty(GoeUserStatusManager.Instance.GetInviteTwitterID());
        Assert.Empty(GoeUserStatusManager.Instance.GetInviteFaceBookID());

        BriterenLoginScene scene = SlotScreen();
        Assert.Equal(string.Empty, scene.SLotName[0].text);
        scene.TapSlotButton(new GameObject("Button1"));
        EngineHost.Run(15);
        scene.NameChangeLabel.text = "Bob";
        scene.NameChangeOK();
        Assert.True(EngineHost.RunUntil(() => Server.Users.ByLogin(account.LoginId).Name == "Bob", 600));
        Assert.Single(Server.Users.All);
    }

    [Fact]
    public void AReplyWhoseChecksumFailsIsRefused()
    {
        Setup("A");
        Account("Alice");
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.SlotCheck(cb)));
        Server.AlterReply = text => text.Replace("Alice", "Mallory");
        Assert.Equal(ErrorCode.e_CheckSumError, Call(cb => GalreBexVariable.Instance.SlotCheck(cb)));
        Assert.Equal("Alice", GoeUserStatusManager.Instance.getUserName(0));
        Assert.True(DialogUp);

    }

    // A session the server no longer knows: the request logs in again first, then goes through.
    [Fact]
    public void ALostSessionLogsInAgainAndSendsTheRequest()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        account.Session = string.Empty;
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.ChangeUserName("Alicia", cb)));
        Assert.Equal("Alicia", account.Name);
        Assert.NotEqual(string.Empty, account.Session);
    }

    // An unfinished battle kept for slot 0 under a login id; the slot screen asks whether to resume it.
    BriterenLoginScene TapSlotWithABattleToResume(string loginId)
    {
        NorvaLixResume.Instance.Init();
        NorvaLixResume.Instance.AddUserInfo(loginId, GoeUserStatusManager.Instance.AppVersion);
        NorvaLixResume.Instance.SettingFinish();
        NorvaLixResume.Instance.Save(0);
        BriterenLoginScene scene = SlotScreen();
        scene.TapSlotButton(new GameObject("Button1"));
        Assert.True(DialogUp);
        Press(Yes);
        return scene;
    }

    [Fact]
    public void AnUnfinishedBattleIsResumedAfterTheLogin()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        account.Session = string.Empty;
        TapSlotWithABattleToResume(account.LoginId);
        Assert.True(EngineHost.RunUntil(() => account.Session.Length > 0, 600));
        Assert.True(GoeDynamicStatusManager.Instance.isBattleResume);
    }

    // A kept battle of another account can't be resumed: it is dropped, and the login goes on without it.
    [Fact]
    public void ABattleKeptForAnotherAccountIsDropped()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        account.Session = string.Empty;
        TapSlotWithABattleToResume("someone-else");
        Assert.True(DialogUp);
        Press("OK");
        Assert.True(EngineHost.RunUntil(() => account.Session.Length > 0, 600));
        Assert.False(GoeDynamicStatusManager.Instance.isBattleResume);
        Assert.False(NorvaLixResume.Instance.CheckData(0));
    }

    // The ticket shop's purchase: the billing stand-in answers unpaid, so nothing is granted; a
    // purchase the test pays reaches the server, which grants the product's tickets to the account.
    [Fact]
    public void ATicketIsGrantedOnlyForAPaidPurchase()
    {
        Setup("A");
        UserRecord account = Account("Alice");
        GoeTicketShop shop = GachaShopTests.TicketShop();

        shop.PushBuyButton(1);
        EngineHost.Run(60);
        Assert.Equal(GoePurchaseManager.ResultCode.e_Cancel, GoePurchaseManager.Instance.ResultCodeVal);
        Assert.Equal(0, account.ChargedTicket);

        GoePurchaseManager.Instance.SetPaidForTest("ticket_6");
        shop.PushBuyButton(1);
        Assert.True(EngineHost.RunUntil(() => GoePurchaseManager.Instance.ResultCodeVal == GoePurchaseManager.ResultCode.s_Ok, 600));
        Assert.Equal(6, account.ChargedTicket);
        Assert.Equal(6, GoeUserStatusManager.Instance.getTicket(true));
    }
}
