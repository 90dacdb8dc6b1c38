using System;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static CasinoTests;
using static GameWorld;

// The gacha (job 23) and the ticket shop (jobs 24, 25): the gacha screen's machines and draws, the
// shop screen's list and purchase, and the package list's purchase, through their scenes' own code,
// GalreBexManager, the billing stand-in (which answers unpaid unless a test pays) and the server stand-in.
public class GachaShopTests
{
	/// <summary>The ticket shop part the gacha screen and the shop screen share.</summary>
	static GoeTicketShop TicketShop()
	{
		var go = new GameObject("TicketShop");
		go.SetActive(false);
		GoeTicketShop shop = Widgets(go.AddComponent<GoeTicketShop>());
		shop.CampainWebButton = new GameObject("Campaign");
		shop.BuyTicketNumButton = new GameObject("TicketNum");
		shop.PackageItemButton = new GameObject("Package");
		shop.ticketGrid = new GameObject("Grid").transform;
		shop.GUIPanel = new UIPanel[0];
		shop.listPanelTransform = shop.listPanel.transform;
		shop.ma = Mask();
		go.SetActive(true);
		return shop;
	}

	/// <summary>A player who has done the start tutorial and holds the given red tickets.</summary>
	static UserRecord Drawer(int tickets)
	{
		UserRecord account = Player("Alice");
		account.Tutorial = "7FFFFFFF";
		account.ChargedTicket = tickets;
		GoeUserStatusManager.Instance.SetTutorialsListAll(account.Tutorial);
		GoeUserStatusManager.Instance.saveTicket(true, tickets);
		return account;
	}

	// ---------------------------------------------------------------- gacha (job 23)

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
			Widgets(s);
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

		screen.PushSlot1Button();
		Drawn(screen);
		Assert.Equal(0, account.ChargedTicket);
		int item = account.Items.Single().Key;
		Assert.Contains(item, new[] { 10101, 970001, 980001 });
		Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(item).itemNum);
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
}
