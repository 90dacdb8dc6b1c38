using System;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;

// The gacha and the ticket shop: the gacha screen's machines and draws, the
// shop screen's list and purchase, and the package list's purchase, through their scenes' own code,
// GalreBexManager, the billing stand-in (which answers unpaid unless a test pays) and the server stand-in.
public class GachaShopTests
{
	/// <summary>The ticket shop part the gacha screen and the shop screen share.</summary>
	internal static GoeTicketShop TicketShop()
	{
		return Build<GoeTicketShop>(shop =>
		{
			shop.CampainWebButton = new GameObject("Campaign");
			shop.BuyTicketNumButton = new GameObject("TicketNum");
			shop.PackageItemButton = new GameObject("Package");
			shop.ticketGrid = new GameObject("Grid").transform;
			shop.GUIPanel = new UIPanel[0];
			shop.listPanelTransform = shop.listPanel.transform;
			shop.ma = Mask();
		});
	}

	/// <summary>A player who has done the start tutorial and holds the given red tickets.</summary>
	static UserRecord Drawer(int tickets)
	{
		UserRecord account = Account("Alice");
		account.Tutorial = "7FFFFFFF";
		account.ChargedTicket = tickets;
		GoeUserStatusManager.Instance.SetTutorialsListAll(account.Tutorial);
		GoeUserStatusManager.Instance.saveTicket(true, tickets);
		return account;
	}

	// ---------------------------------------------------------------- gacha

	static GoeSlotScene2 GachaScreen()
	{
		var ball = Widgets(Make<BriterenNumBall>());
		var frame = Widgets(Make<BriterenSlotFrameManager>());
		frame.Panel = new UIPanel[0];
		var card = Widgets(Make<GoeSlotItem>());
		var tutorial = Make<BriterenSloScene2TutorialManager>();
		var taps = Make<BriterenSlotScene2TapManager>();
		var run = Widgets(Make<GoeSlotRun>());
		return Scene<GoeSlotScene2>(s =>
		{
			s.redTicketNumberGUI = Number();
			s.whiteTicketNumberGUI = Number();
			s.blueTicketNumberGUI = Number();
			s.coinNumberGUI = Number();
			s.CoinLabel = Number();
			s.TicketLabel = Number();
			s.TicketInfoRoot = new GameObject("TicketInfo");
			s.BackButtonRoot = new GameObject("BackButton");
			s.TicketBuyButton = new GameObject("TicketBuy");
			s.ticketShopScr = TicketShop();
			s.Slotma = Mask();
			s.HelpButton = Widgets(Make<GoeHelpButton>());
			s.mainFramePrefab = frame.gameObject;
			s.mainFrameGroup = new GameObject("Frames").transform;
			s.DefaultImage = new Texture2D(1, 1);
			s.TutorialManager = tutorial;
			tutorial.SlotScene = s;
			s.TapManager = taps;
			taps.SlotScene = s;
			taps.NumBallPrefab = ball.gameObject;
			taps.SlotNumRoot = new GameObject("Balls");
			s.SlotRun = run;
			run.SlotScene = s;
			run.ma = Mask();
			run.slotItemPrefab = card.gameObject;
			run.newItemGetPrefab = Make<GoeNewItemGet>().gameObject;
			run.itemPositions = Enumerable.Range(0, 12).Select(i => new GameObject("Item" + i).transform).ToArray();
		});
	}

	/// <summary>The gacha screen after its machine list came, showing machine <paramref name="page"/>.</summary>
	static GoeSlotScene2 OpenGacha(int page)
	{
		GoeSlotScene2 screen = GachaScreen();
		screen.SceneInit();
		Assert.True(EngineHost.RunUntil(() => screen.slotMode == BriterenSlotScene2Paramater.SlotMode.SlotMenu && screen.FrameManager != null, 600));
		Turn(screen, page);
		return screen;
	}

	/// <summary>A tap on the page ball of machine <paramref name="page"/>; waits for the pages to scroll.</summary>
	static void Turn(GoeSlotScene2 screen, int page)
	{
		screen.TapManager.TapBallMove(page + 1);
		Assert.True(EngineHost.RunUntil(() => screen.FrameManager == screen.mainFrameManagers[page]
			&& !(bool)Field(screen.TapManager, "isMoveList"), 300));
	}

	/// <summary>Waits for a draw to run and the screen to come back to its machines.</summary>
	static void Drawn(GoeSlotScene2 screen)
	{
		Assert.Equal(BriterenSlotScene2Paramater.SlotMode.SlotRunning, screen.slotMode);
		Assert.True(EngineHost.RunUntil(() => screen.slotMode == BriterenSlotScene2Paramater.SlotMode.SlotMenu, 3000));
	}

	[Fact]
	public void TheGachaScreenShowsTheServersMachinesAndADrawGivesOneOfItsItems()
	{
		Setup("A");
		UserRecord account = Drawer(5);
		GoeSlotScene2 screen = OpenGacha(1);
		Assert.Equal(new[] { GoeSlotTypes.FriendSlot, GoeSlotTypes.PremiumSlot, GoeSlotTypes.GoldSlot },
			screen.mainFrameManagers.Select(f => f.SlotType));
		Assert.Equal("5", screen.FrameManager.Run1PriceLabel.text);
		// The party's status, as the map shows it before the gacha, builds the mastery list.
		GoeUserStatusManager.Instance.SetPlayerDeckCharacterStatus(GoeUserStatusManager.Instance.GetPlayerCharacterInfo());

		screen.PushSlot1Button();
		Drawn(screen);
		Assert.Equal(0, account.ChargedTicket);
		int item = account.Items.Single().Key;
		Assert.Contains(item, new[] { 10101, 970001, 980001 });
		Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(item).itemNum);
		// The drawn item comes at level 1, so it adds to the player's mastery bonuses.
		Assert.Contains(GoeUserStatusManager.Instance.GetAllMasterItemList().Values, l => l.Any(c => c.itemId == item));
		Assert.Equal(0, GoeUserStatusManager.Instance.getTicket(true));
		Assert.Equal(0, screen.redTicketNumberGUI.nowNumber);
	}

	// A ten-draw costs ten draws' tickets and brings ten items, each item's count saved as the server
	// counts it.
	[Fact]
	public void ATenDrawBringsTenItemsAndSavesTheServersCountOfEach()
	{
		Setup("A");
		UserRecord account = Drawer(50);
		GoeSlotScene2 screen = OpenGacha(1);
		Assert.Equal("50", screen.FrameManager.Run10PriceLabel.text);
		screen.PushSlot10Button();
		Drawn(screen);
		Assert.Equal(0, account.ChargedTicket);
		Assert.Equal(10, account.Items.Values.Sum());
		foreach (var held in account.Items) Assert.Equal(held.Value, GoeUserStatusManager.Instance.GetItemInfo(held.Key).itemNum);
	}

	// With too few tickets nothing is sent: a red-ticket machine opens the ticket shop, and the friend
	// machine only explains.
	[Fact]
	public void ADrawWithTooFewTicketsOpensTheShopOrExplains()
	{
		Setup("A");
		UserRecord account = Drawer(4);
		GoeSlotScene2 screen = OpenGacha(1);
		screen.PushSlot1Button();
		Assert.Equal(BriterenSlotScene2Paramater.SlotMode.TicketShop, screen.slotMode);
		screen.TapBackButton();
		Assert.Equal(BriterenSlotScene2Paramater.SlotMode.SlotMenu, screen.slotMode);

		Turn(screen, 0);
		screen.PushSlot1Button();
		Assert.True(DialogUp);
		Assert.Equal(BriterenSlotScene2Paramater.SlotMode.SlotMenu, screen.slotMode);
		Assert.Equal(4, account.ChargedTicket);
		Assert.Empty(account.Items);
	}

	// ---------------------------------------------------------------- ticket shop and packages

	static GameObject Child(Component parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>The shop screen, its product row and its package list (the frame manager, a frame, a page ball).</summary>
	static BriterenShopMainScene ShopScreen()
	{
		var row = Widgets(Make<GoeSlotRedTicketItem>());
		row.Button.target = Part<UISprite>(row);
		row.ticket1 = Child(row, "Ticket1");
		row.ticket2 = Child(row, "Ticket2");
		row.presentItem = Child(row, "Present");
		row.objXicon = Child(row, "X");
		var frame = Widgets(Make<BriterenPackageFrame>());
		frame.Panel = new UIPanel[0];
		foreach (string part in new[] { "SlotImage", "BuyButton", "MovieButton", "LineupButton", "InfoButton", "MessageRoot" })
			Field(frame, part, Child(frame, part));
		var packages = Widgets(Make<BriterenPackageFrameManager>());
		packages.PackageFrameObject = frame.gameObject;
		packages.NoPackageLabel = Child(packages, "NoPackage");
		packages.FrameListTop = Child(packages, "Frames");
		packages.TapManager = Part<BriterenPackageFrmaeTapManager>(packages);
		packages.TapManager.NumBallPrefab = Widgets(Make<BriterenNumBall>()).gameObject;
		packages.TapManager.SlotNumRoot = Child(packages, "Balls");
		return Scene<BriterenShopMainScene>(s =>
		{
			s.Ticket = TicketShop();
			s.Ticket.redTicketPrefab = row.gameObject;
			s.Ticket.PackageFrameManagerPrefab = packages.gameObject;
			s.TicketLabel = new[] { Make<UILabel>(), Make<UILabel>() };
			s.TicketPanel = new[] { Make<UIPanel>(), Make<UIPanel>() };
			s.redTicketNumberGUI = new[] { Number(), Number() };
			s.MenuCollider = new BoxCollider[0];
			s.BackButtonScr = Widgets(Make<GoeBackButton>());
		});
	}

	/// <summary>The shop screen with its rows on show, once the player chose an age (class 3: no consent asked).</summary>
	static GoeSlotRedTicketItem[] OpenShop(BriterenShopMainScene screen)
	{
		screen.SceneInit();
		screen.Ticket.TapThreeButton();
		Assert.True(EngineHost.RunUntil(() => screen.Ticket.redTicketItems.Count > 0 && !screen.Ticket.refreshTicketDataFlag, 600));
		return screen.Ticket.redTicketItems.Cast<GoeSlotRedTicketItem>().ToArray();
	}

	[Fact]
	public void TheShopScreenListsTheProductsAndARowsPaidPurchaseShowsItsTickets()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		BriterenShopMainScene screen = ShopScreen();
		GoeSlotRedTicketItem[] rows = OpenShop(screen);
		Assert.Equal(GameServer.Products.Length + GameServer.Packages.Length, rows.Length);
		Assert.Equal("6", rows[1].ticket1Label.text);	// 5 and the bonus 1
		Assert.Equal("600 yen", rows[1].priceLabel.text);

		GoePurchaseManager.Instance.SetPaidForTest("ticket_6");
		rows[1].PushBuyButton();
		Assert.True(EngineHost.RunUntil(() => account.ChargedTicket == 6 && !screen.Ticket.BuyRequestFlag, 600));
		Assert.True(EngineHost.RunUntil(() => screen.redTicketNumberGUI[0].nowNumber == 6, 300));
	}

	/// <summary>The package list opened from its product's row, with the package's frame on show.</summary>
	static BriterenPackageFrameManager OpenPackages(BriterenShopMainScene screen)
	{
		GoeSlotRedTicketItem row = OpenShop(screen).Last();
		row.PushBuyButton();
		Assert.True(EngineHost.RunUntil(() => screen.Ticket.PackageFrameManager != null && screen.Ticket.PackageFrameManager.EndCreateFrame, 600));
		return screen.Ticket.PackageFrameManager;
	}

	// A package's row opens the package list; its frame's buy button buys it as paid, which brings its tickets
	// and its item, once: the list then shows no purchase left.
	[Fact]
	public void APackageIsBoughtFromItsFrameOnceAndBringsItsTicketsAndItem()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		BriterenShopMainScene screen = ShopScreen();
		BriterenPackageFrameManager packages = OpenPackages(screen);
		BriterenPackageFrame frame = packages.FrameManager;
		Assert.Equal("10", frame.TicketNumLabel.text);
		Assert.True(frame.BuyButton.activeSelf);

		GoePurchaseManager.Instance.SetPaidForTest("package_1");
		packages.PushBuyButton();
		Assert.True(EngineHost.RunUntil(() => account.ChargedTicket == 10 && !screen.Ticket.BuyRequestFlag, 600));
		Assert.Equal(1, account.Items[980001]);
		Assert.Equal(0, GoeDynamicStatusManager.Instance.SlotData.GetTicketPurchaseData(3).BuyOKFlg);
	}

	// A package whose sale ended by the server's clock is not bought: a notice is shown instead.
	[Fact]
	public void APackageWhoseSaleEndedIsNotBought()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		Server.PackageSaleEnd = DateTime.Now.AddMinutes(-2);
		BriterenShopMainScene screen = ShopScreen();
		BriterenPackageFrameManager packages = OpenPackages(screen);
		GoePurchaseManager.Instance.SetPaidForTest("package_1");
		packages.PushBuyButton();
		Assert.True(EngineHost.RunUntil(() => DialogUp, 300));
		EngineHost.Run(60);
		Assert.Equal(0, account.ChargedTicket);
		Assert.Empty(account.Items);
	}
}
