/*
 * Drives the casino screens through their own scene code. Each test starts with Setup, builds a
 * scene whose serialized fields are filled by hand or by Parts, calls SceneInit, and advances the
 * engine with EngineHost.RunUntil until some visible state appears. It then sends the same
 * messages a button tap would send and checks three things: the account record, the client
 * managers and what the widgets show. All the screens share one casino info object held by
 * GoeDynamicStatusManager. A later screen or step can therefore see bets, tokens and limits that
 * an earlier one left there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;

// The casino: the entrance, the slot, the poker table, the prize exchange and the medal
// purchase window, through their scenes' own code, GalreBexManager and the game server stand-in.
public class CasinoTests
{
	/// <summary>
	/// Read from the singleton on every use, so it always reaches the casinoInfo the status manager
	/// holds now, not one captured before Setup ran.
	/// </summary>
	static GoeCasinoInfo casino { get { return GoeDynamicStatusManager.Instance.casinoInfo; } }

	/// <summary>The medal count, stamina gauge and bet buttons every casino screen shows.</summary>
	static BriterenCasinoCommonGUI CommonGUI()
	{
		// labelMedal is given a number widget because ShownMedals reads its nowNumber.
		// labelStamina, which ShownStamina reads as a UILabel, gets no explicit value here and is
		// left to Widgets.
		var gui = Make<BriterenCasinoCommonGUI>();
		Field(gui, "labelMedal", Number());
		Widgets(gui);
		Field(gui, "imageChangeRateButton", Make<GoeImageChangeButtonSprite>());
		// Parts gives this animation five empty frame lists, so code that plays the flush
		// animation finds an entry for each id from 0 to 4.
		Field(gui, "animAutoLabelFlush", Parts(Make<GoeCasinoFrameAnimation>()));
		// An empty array, so the screen has no bet-button colliders to toggle.
		Field(gui, "boxButtons", new BoxCollider[0]);
		return gui;
	}

	/// <summary>Widgets, and each empty field holding one of the screen's own parts (a script that is no
	/// scene, manager or singleton) a fresh part of its own, filled the same way.</summary>
	static T Parts<T>(T script, int depth = 2) where T : Component
	{
		// Reflection fills every instance field, public or private, that passes the filter below.
		// Each chosen field gets a new child GameObject named after the field, and that child is
		// filled in turn with one less depth.
		Widgets(script);
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			Type type = f.FieldType;
			// Skipped fields: any field at depth 0, any field already set (so assignments made
			// before calling Parts survive), types that are not concrete MonoBehaviours from the
			// game's assembly, scenes, types whose name contains Manager, types with a public
			// static Instance property, and private fields without SerializeField.
			if (depth == 0 || f.GetValue(script) != null || !typeof(MonoBehaviour).IsAssignableFrom(type) || type.IsAbstract
				|| type.Assembly != typeof(GoeCasinoInfo).Assembly || typeof(BriterenSceneBase).IsAssignableFrom(type) || type.Name.Contains("Manager")
				|| type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static) != null
				|| (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
			var go = new GameObject(f.Name);
			go.transform.parent = script.transform;
			// Trace with the default depth 2: the script's fields get parts at depth 1, and their
			// fields get parts at depth 0. Depth 0 only runs Widgets, so the tree stops at
			// grandchildren.
			f.SetValue(script, Parts(go.AddComponent(type), depth - 1));
		}
		// Runs after the field loop, so every frame animation anywhere in the built tree gets the
		// five empty lists.
		var frames = script as GoeCasinoFrameAnimation;
		if (frames != null) frames.animList = Enumerable.Range(0, 5).Select(i => new GoeCasinoFrameAnimation.AnimationParameterList {
			id = i, list = new GoeCasinoFrameAnimation.AnimationParameter[0] }).ToArray();	// frame animations with no frames
		return script;
	}

	/// <summary>
	/// nowNumber is the value the label currently displays. A test waits or runs extra steps before
	/// reading it when the number animates.
	/// </summary>
	static long ShownMedals(BriterenCasinoCommonGUI gui) { return ((GoeNumberAnimationGUI)Field(gui, "labelMedal")).nowNumber; }
	static string ShownStamina(BriterenCasinoCommonGUI gui) { return ((UILabel)Field(gui, "labelStamina")).text; }

	// ---------------------------------------------------------------- poker (client only)

	static GoeCasinoPokerScene PokerTable()
	{
		// The poker table loads its card atlas under this asset name, so an empty UIAtlas is
		// registered before the scene starts.
		PutAsset("P_Poker_Default", Make<UIAtlas>().gameObject);
		// Card prefab: front and back sprites as children, plus the position and rotation tweens
		// the deal animation drives.
		var card = new GameObject("Card").AddComponent<GoeCasinoPokerCard>();
		card.spriteFront = Make<UISprite>();
		card.spriteBack = Make<UISprite>();
		card.spriteFront.transform.parent = card.transform;
		card.spriteBack.transform.parent = card.transform;
		card.tweenPos = card.gameObject.AddComponent<TweenPosition>();
		card.tweenRot = card.gameObject.AddComponent<TweenRotation>();
		return Scene<GoeCasinoPokerScene>(s =>
		{
			s.casinoCardPrefab = card.gameObject;
			s.objCardPoint = Enumerable.Range(0, 5).Select(i => new GameObject("Point" + i)).ToArray();
			// Four empty entries, one per path the result code may index, so lookups stay in
			// range.
			s.resultSkillAssetPath = new string[4];
			var gui = s.gui = Make<GoeCasinoPokerGUI>();
			gui.boxChangeButtons = Enumerable.Range(0, 5).Select(i => Make<BoxCollider>()).ToArray();
			gui.labelChanges = Enumerable.Range(0, 5).Select(i => Make<UILabel>()).ToArray();
			gui.labelCoin = Number();
			gui.labelPlusCoin = Number();
			gui.labelBetCoin = Number();
			gui.labelSign = Make<UILabel>();
			gui.betArrowButtons = new[] { new GameObject("L"), new GameObject("R") };
			gui.objMainButton = new GameObject("Main");
			gui.labelMainButton = Make<UILabel>();
			gui.labelResult = Make<UILabel>();
			gui.labelBonusGame = Make<UILabel>();
		});
	}

	/// <summary>The cards on the table, as their faces' sprite names ("h07": the seven of hearts).</summary>
	static string[] Faces(GoeCasinoPokerScene table)
	{
		// Each card point holds one card, so the first GoeCasinoPokerCard under it, inactive ones
		// included, is the card on that point. A point with no card would make the [0] index
		// throw.
		return table.objCardPoint.Select(p => p.GetComponentsInChildren<GoeCasinoPokerCard>(true)[0].spriteFront.spriteName).ToArray();
	}

	[Fact]
	public void APokerRoundDealsChangesTheChosenCardAndPaysTheHandsRatioOfTheBet()
	{
		Setup("A");
		GoeCasinoPokerScene table = PokerTable();
		table.SceneInit();
		// The table is ready once the main button reads "BET". RunUntil reports whether that
		// happened within the given step limit.
		Assert.True(EngineHost.RunUntil(() => table.gui.labelMainButton.text == "BET", 300));
		// A left tap on a zero bet leaves it at 0, so the bet has a floor. The two right taps then
		// raise it to the 200 that the payout check below assumes.
		table.SendMessage("TapArrowButtonL");
		Assert.Equal(0, table.gui.labelBetCoin.nowNumber);
		table.SendMessage("TapArrowButtonR");
		table.SendMessage("TapArrowButtonR");

		table.SendMessage("TapMainButton");
		// The change buttons become enabled only after the deal animation ends, which is the cue
		// to read the dealt faces.
		Assert.True(EngineHost.RunUntil(() => table.gui.boxChangeButtons[0].enabled, 600));
		string[] dealt = Faces(table);
		Assert.Equal(5, dealt.Distinct().Count());
		// TapCard1 marks the first card, index 0, for change. The assertions below expect only
		// that card to be new.
		table.SendMessage("TapCard1");
		EngineHost.Run(10);
		table.SendMessage("TapMainButton");
		// The round is over when the main button's label ends in "へ".
		Assert.True(EngineHost.RunUntil(() => table.gui.labelMainButton.text.EndsWith("へ"), 900));

		string[] hand = Faces(table);
		Assert.DoesNotContain(hand[0], dealt);
		Assert.Equal(dealt.Skip(1), hand.Skip(1));
		// Payout ratio indexed by the result's enum value. A losing hand costs the bet instead.
		int[] ratio = { 0, 2, 3, 5, 7, 8, 10, 12, 15, 20, 25 };
		GoeCasinoPokerScene.POKER_RESULT result = table.JudgeHand();
		// Worked example: a result with enum value 1 pays 200 * 2 = 400, so the coin shown becomes
		// 1000400. No pair gives 999800.
		int change = result == GoeCasinoPokerScene.POKER_RESULT.PR_NO_PAIR ? -200 : 200 * ratio[(int)result];
		// Lets the coin counter finish animating before nowNumber is compared.
		EngineHost.Run(60);
		Assert.Equal(1000000 + change, table.gui.labelCoin.nowNumber);
	}

	// The hands as JudgeHand ranks them: jokers stand in for any card, an ace is low or high but a
	// straight does not wrap, and a hand scores its best rank.
	[Fact]
	public void PokerHandsRankWithJokersAndAcesAsTheRulesSay()
	{
		// No Setup and no Scene here: JudgeHand only reads haveCards, so a bare component on a new
		// GameObject is enough.
		EngineHost.Reset();
		var table = new GameObject("Poker").AddComponent<GoeCasinoPokerScene>();
		// Field returns the scene's own array, so filling its five entries changes what JudgeHand
		// sees.
		var hand = (GoeCasinoPokerCardData[])Field(table, "haveCards");
		for (int i = 0; i < 5; i++) hand[i] = new GoeCasinoPokerCardData();
		var hands = new Dictionary<string, GoeCasinoPokerScene.POKER_RESULT> {
			{ "c03 d05 h09 s11 c13", GoeCasinoPokerScene.POKER_RESULT.PR_NO_PAIR },
			{ "s12 d13 c01 h02 s03", GoeCasinoPokerScene.POKER_RESULT.PR_NO_PAIR },
			{ "c03 d03 h09 s11 c13", GoeCasinoPokerScene.POKER_RESULT.PR_ONE_PAIR },
			{ "c03 j02 h09 s11 c13", GoeCasinoPokerScene.POKER_RESULT.PR_ONE_PAIR },
			{ "c03 d03 h09 s09 c13", GoeCasinoPokerScene.POKER_RESULT.PR_TWO_PAIR },
			{ "s01 d02 c03 h04 s05", GoeCasinoPokerScene.POKER_RESULT.PR_STRAIGHT },
			{ "c05 j01 d06 j02 h09", GoeCasinoPokerScene.POKER_RESULT.PR_STRAIGHT },
			{ "j01 h02 h05 h09 h13", GoeCasinoPokerScene.POKER_RESULT.PR_FLUSH },
			{ "c07 d07 h02 s02 j01", GoeCasinoPokerScene.POKER_RESULT.PR_FULL_HOUSE },
			{ "c07 d07 h07 s02 d02", GoeCasinoPokerScene.POKER_RESULT.PR_FULL_HOUSE },
			{ "c02 d09 j01 j02 j03", GoeCasinoPokerScene.POKER_RESULT.PR_FOUR_OF_A_KIND },
			{ "h05 j01 h06 j02 h09", GoeCasinoPokerScene.POKER_RESULT.PR_STRAIGHT_FLUSH },
			{ "h01 h13 h12 h11 h10", GoeCasinoPokerScene.POKER_RESULT.PR_ROYAL_STRAIGHT_FLUSH },
			{ "d01 j05 d12 d11 d10", GoeCasinoPokerScene.POKER_RESULT.PR_ROYAL_STRAIGHT_FLUSH },
			{ "s10 s11 s12 s13 j01", GoeCasinoPokerScene.POKER_RESULT.PR_ROYAL_STRAIGHT_FLUSH },
			{ "c07 d07 h07 s07 j01", GoeCasinoPokerScene.POKER_RESULT.PR_FIVE_OF_A_KIND },
			{ "c07 j01 j02 j03 j04", GoeCasinoPokerScene.POKER_RESULT.PR_FIVE_OF_A_KIND } };
		foreach (var h in hands)
		{
			string[] cards = h.Key.Split(' ');
			for (int i = 0; i < 5; i++)
			{
				// The leading space keeps index 0 unused, so c, d, h, s and j map to marks 1 to 5.
				// For example, "h07" becomes mark 3, number 7, and a joker such as "j02" carries
				// mark 5.
				hand[i].CardMark = (POKER_CARD_MARK)" cdhsj".IndexOf(cards[i][0]);
				hand[i].Number = int.Parse(cards[i].Substring(1));
			}
			// The failure message names the hand and the rank actually returned, so one wrong
			// entry is easy to spot among the seventeen.
			Assert.True(h.Value == table.JudgeHand(), h.Key + ": " + table.JudgeHand());
		}
	}

	// ---------------------------------------------------------------- entrance

	static GoeCasinoEntrance Entrance()
	{
		// The entrance loads this model under StageRoot. StageRoot having one child is the sign
		// that the entrance finished starting up.
		PutAsset("P_CasinoStage_Model", new GameObject("CasinoStage"));
		return Scene<GoeCasinoEntrance>(s => { s.CasinoCommonGUI = CommonGUI(); s.StageRoot = new GameObject("StageRoot"); });
	}

	[Fact]
	public void TheEntranceShowsTheAccountsMedalsAndStaminaAndATapGoesToTheSlot()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		account.Medal = 500;
		account.CasinoStamina = 3;
		GoeCasinoEntrance entrance = Entrance();
		entrance.SceneInit();
		Assert.True(EngineHost.RunUntil(() => entrance.StageRoot.transform.childCount == 1, 600));
		Assert.Equal(500, ShownMedals(entrance.CasinoCommonGUI));
		// The stamina label shows current over maximum. The maximum of 5 comes from the server's
		// reply, not from this setup.
		Assert.Equal("3/5", ShownStamina(entrance.CasinoCommonGUI));

		entrance.SendMessage("TapSlotButton");
		Assert.True(EngineHost.RunUntil(() => GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.CASINO_SLOT, 300));
		// Tapping the slot button records the next scene and the selected stage id on the status
		// manager rather than loading the slot here.
		Assert.Equal(14000, GoeDynamicStatusManager.Instance.SelectStageID);
	}

	// A slot game saved at a pause resumes from the entrance at once; one saved by another account is
	// dropped and the entrance asks the server as usual.
	[Fact]
	public void ASavedSlotGameResumesOnlyForTheAccountThatSavedIt()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		casino.GemeType = NorvaLix.CasinoGameType.Slot;
		casino.token = 7;
		// Saved under another login, so the entrance must reject it even though isCasinoResume
		// asks for a resume.
		casino.Save(0, "someone-else");
		GoeDynamicStatusManager.Instance.isCasinoResume = true;
		GoeCasinoEntrance entrance = Entrance();
		entrance.SceneInit();
		Assert.True(EngineHost.RunUntil(() => entrance.StageRoot.transform.childCount == 1, 600));
		// Rejected: no resume data is loaded, the stage model is built as usual, and the next
		// scene stays STAGE_SELECT.
		Assert.False(casino.IsLoadResumeData());
		Assert.Equal(GoeSceneManager.SCENE.STAGE_SELECT, GoeDynamicStatusManager.Instance.NextAddScene);

		casino.Save(0, account.LoginId);
		GoeDynamicStatusManager.Instance.isCasinoResume = true;
		entrance = Entrance();
		entrance.SceneInit();
		// With a matching login the entrance jumps straight to the slot, restores the saved token
		// and never loads its stage model, so StageRoot stays empty.
		Assert.True(EngineHost.RunUntil(() => GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.CASINO_SLOT, 300));
		Assert.True(casino.IsLoadResumeData());
		Assert.Equal(7, casino.token);
		Assert.Equal(0, entrance.StageRoot.transform.childCount);
	}

	// ---------------------------------------------------------------- prize exchange

	static GoeCasinoPrizeExChange PrizeCounter()
	{
		// Row prefab for the pool manager. Its two remaining-time labels are children, so the
		// copies the pool makes carry them too.
		var menu = Widgets(Make<GoeCasinoPrizeInfoMenu>());
		menu.RemainingTimeTitle = new[] { Make<UILabel>(), Make<UILabel>() };
		menu.RemainingTimeTitle[0].transform.parent = menu.transform;
		menu.RemainingTimeTitle[1].transform.parent = menu.transform;
		Make<GoeCasinoPrizeInfoMenuPoolManager>().PrizeInfoMenuPrefab = menu.gameObject;
		var stageList = Widgets(Make<GoeCasinoStageList>());
		return Scene<GoeCasinoPrizeExChange>(s =>
		{
			s.CasinoCommonGUI = CommonGUI();
			s.CasinoStageListPrefab = stageList.gameObject;
			s.CenterRoot = new GameObject("CenterRoot");
			s.ListRoot = new GameObject("ListRoot");
			s.newItemGetPrefab = new GameObject("NewItemGet");
			s.CategoryButton = Enumerable.Range(0, 5).Select(i => Widgets(Make<GoeCasinoPrizeCategoryButton>())).ToArray();
			s.ma = Mask();
			s.ma2 = Mask();
			s.Range = Make<GoeRangeSpecification>();
			s.ScrollBarController = Make<GoeScrollBarController>();
			s.PrizeExChangeNumSelectDialog = Widgets(Make<GoeCasinoPrizeExChangeNumSelectDialog>());
			// Each dialog needs a link back to the counter scene to report its choice.
			s.PrizeExChangeNumSelectDialog.PrizeExChange = s;
			s.PrizeExChangeConfirmationDialog = Widgets(Make<GoeCasinoPrizeExChangeConfirmationDialog>());
			s.PrizeExChangeConfirmationDialog.CasinoPrizeExChange = s;
		});
	}

	/// <summary>The counter after its casino and prize lists came, with the weapons' rows on show.</summary>
	static GoeCasinoPrizeInfoMenu[] OpenCounter(GoeCasinoPrizeExChange counter)
	{
		counter.SceneInit();
		// Rows appear under ListRoot only after both the casino info and the prize list have come
		// back.
		Assert.True(EngineHost.RunUntil(() => counter.ListRoot.transform.childCount > 0, 600));
		return counter.ListRoot.GetComponentsInChildren<GoeCasinoPrizeInfoMenu>();
	}

	[Fact]
	public void ThePrizeCounterExchangesTwoWeaponsForTheirMedalsAndCountsDownTheStock()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		account.Medal = 1000;
		GoeCasinoPrizeExChange counter = PrizeCounter();
		GoeCasinoPrizeInfoMenu[] rows = OpenCounter(counter);
		// Only one row is listed while three prizes are known in total: the counter opens on the
		// weapons category, and the other prizes belong to other categories.
		Assert.Single(rows);
		Assert.Equal("300", rows[0].MedalCost.text);
		Assert.StartsWith("3", rows[0].RemainingNum.text);
		Assert.Equal(3, casino.PrizeInfoList.Count);

		// The row is selected first, then its exchange button opens the count dialog.
		rows[0].SendMessage("TapAreaCollider");
		rows[0].SendMessage("TapExChangeButton");
		GoeCasinoPrizeExChangeNumSelectDialog count = counter.PrizeExChangeNumSelectDialog;
		// The dialog is usable once it is drawn and its slide-in tween has stopped.
		Assert.True(EngineHost.RunUntil(() => count.DrawDialog && !count.tPosition.enabled, 300));
		// Stands in for the right arrow, passed as an object with the right arrow's name. The
		// count goes from 1 to 2, so the cost is 2 * 300 = 600.
		count.TapArrowButton(new GameObject("RArrowButton"));
		Assert.Equal("600", count.UseMedalLabel.text);
		count.SendMessage("TapOKButton");
		GoeCasinoPrizeExChangeConfirmationDialog confirm = counter.PrizeExChangeConfirmationDialog;
		Assert.True(EngineHost.RunUntil(() => confirm.DrawDialog && !confirm.tPosition.enabled, 300));
		Assert.Equal("600", confirm.UseMedal.text);
		confirm.SendMessage("TapOKButton");

		// The private result-dialog flag turns true once the server has answered.
		Assert.True(EngineHost.RunUntil(() => (bool)Field(counter, "DrawResultDialogFlg"), 600));
		// 1000 - 600 = 400 medals, and the account and client managers must all agree. The stock
		// drops from 3 to 1.
		Assert.Equal(400, account.Medal);
		Assert.Equal(2, account.Items[10101]);
		Assert.Equal(400, GoeUserStatusManager.Instance.GetCasinoMedal());
		Assert.Equal(2, GoeUserStatusManager.Instance.GetItemInfo(10101).itemNum);
		Assert.Equal(1, casino.PrizeInfoList.First(p => p.ItemID == 10101).RemainingNumber);
		Assert.StartsWith("1", rows[0].RemainingNum.text);
		Assert.Equal(400, ShownMedals(counter.CasinoCommonGUI));
	}

	// A prize the medals can't pay for is masked, and its count dialog offers none: OK only explains. A
	// prize out of stock only explains. Nothing reaches the server.
	[Fact]
	public void AnExchangeBeyondTheMedalsOrTheStockIsExplainedAndNotSent()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		account.Medal = 250;
		GoeCasinoPrizeExChange counter = PrizeCounter();
		GoeCasinoPrizeInfoMenu row = OpenCounter(counter)[0];
		// 250 medals cannot pay the 300 cost, so the row is masked and its collider is disabled.
		// The test calls TapExChangeButton directly because a tap could no longer reach it.
		Assert.True(row.ButtonMask.enabled);
		Assert.False(row.bCollider.enabled);
		counter.TapExChangeButton(row.GetPrizeInfo());
		GoeCasinoPrizeExChangeNumSelectDialog count = counter.PrizeExChangeNumSelectDialog;
		Assert.True(EngineHost.RunUntil(() => !count.tPosition.enabled, 300));
		// Count 0: no affordable quantity. OK then opens an explanation while the count dialog
		// stays drawn.
		Assert.Equal(0, count.GetExChangeNum());
		count.SendMessage("TapOKButton");
		Assert.True(DialogUp);
		Assert.True(count.DrawDialog);
		Press("OK");
		Assert.False(DialogUp);

		account.Medal = 1000;
		// Prize 1 already taken three times uses up its stock of 3. The exchange button then goes
		// straight to an explanation and no count dialog opens.
		account.PrizesTaken[1] = 3;
		counter = PrizeCounter();
		row = OpenCounter(counter)[0];
		counter.TapExChangeButton(row.GetPrizeInfo());
		Assert.True(DialogUp);
		Assert.False(counter.PrizeExChangeNumSelectDialog.DrawDialog);
		Assert.Equal(1000, account.Medal);
		Assert.False(account.Items.ContainsKey(10101));
	}

	// ---------------------------------------------------------------- medals, limits and stamina

	/// <summary>The purchase window's prefab: the window, its bridge and its two dialogs in one tree.</summary>
	static GameObject PurchaseWindow()
	{
		var window = Widgets(Make<GoeCasinoPurchase>());
		Transform w = window.transform;
		window.ma = Mask();
		window.ma2 = Mask();
		window.Buttons = new GameObject[0];
		var bridge = window.BridgeController = Part<GoeCasinoPurchaseBridgeController>(w);
		bridge.CasinoPurchase = window;
		bridge.BuyMedalSlider = new GameObject[0];
		bridge.MedalExChangeEXPBar = Part<NorvaLixHpAnimation>(w);
		bridge.BetEXPBar = Part<NorvaLixHpAnimation>(w);
		var confirm = bridge.PurchaseConfirmationDialog = Part<GoeCasinoPurchaseConfirmationDialog>(w);
		confirm.BridgeController = bridge;
		// All four confirmation panels are one shared object under the window. Whatever the dialog
		// shows or hides for one of them, it does to all of them.
		confirm.BuyMedal = confirm.ExChangeMedalLimitUp = confirm.BetLimitUp = confirm.StaminaRecovery = new GameObject("Panel");
		confirm.BuyMedal.transform.parent = w;
		bridge.PurchaseMessageDialog = Part<GoeCasinoPurchaseMessageDialog>(w);
		bridge.PurchaseMessageDialog.BridgeController = bridge;
		return window.gameObject;
	}

	/// <summary>The entrance's medal window, open once its terms came from the server.</summary>
	static GoeCasinoPurchase OpenPurchase(GoeCasinoEntrance entrance)
	{
		// The prefab must be set before SceneInit for the entrance to build its window from it.
		entrance.CasinoPurchasePrefab = PurchaseWindow();
		entrance.SceneInit();
		Assert.True(EngineHost.RunUntil(() => entrance.StageRoot.transform.childCount == 1, 600));
		// Cleared after startup so that the wait below sees only the terms fetched because of the
		// tap.
		casino.MedalExChangeNow = 0;
		entrance.SendMessage("TapCasinoPurchaseButton");
		GoeCasinoPurchase window = entrance.GetComponentInChildren<GoeCasinoPurchase>();
		// The window is ready when the exchange terms have arrived and CheckPossibleTapFunctoin
		// allows taps.
		Assert.True(EngineHost.RunUntil(() => casino.MedalExChangeNow > 0 && window.CheckPossibleTapFunctoin(), 600));
		return window;
	}

	/// <summary>OK on the purchase page, then OK on its confirmation; true when the purchase went through.</summary>
	static bool Confirm(GoeCasinoPurchase window)
	{
		GoeCasinoPurchaseBridgeController bridge = window.BridgeController;
		Assert.True(EngineHost.RunUntil(() => window.CheckPossibleTapFunctoin(), 300));
		bridge.SendMessage("TapOKButton");
		// When OK leads to anything other than the confirmation step, such as an explanation or a
		// ticket check, the helper stops and reports false without tapping further.
		if (bridge.DialogType != GoeCasinoPurchaseBridgeController.DIALOG_TYPE.CONFIRMATION) return false;
		Assert.True(EngineHost.RunUntil(() => window.CheckPossibleTapFunctoin(), 300));
		bridge.PurchaseConfirmationDialog.SendMessage("TapOKButton");
		// True only if the message dialog, shown after the server answers, appears within the
		// limit.
		return EngineHost.RunUntil(() => bridge.DialogType == GoeCasinoPurchaseBridgeController.DIALOG_TYPE.MESSAGE, 600);
	}

	[Fact]
	public void TheEntrancesMedalWindowBuysMedalsForCoinsAndTheEntranceShowsThem()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		GoeCasinoEntrance entrance = Entrance();
		GoeCasinoPurchase window = OpenPurchase(entrance);
		GoeCasinoPurchaseBridgeController bridge = window.BridgeController;
		window.SendMessage("TapBuyMedalButton");
		// 300 medals at 10 coins each, which matches the 3000 coins the account starts with here.
		Assert.Equal(300, bridge.MaxBuyMedalNum);
		Assert.True(EngineHost.RunUntil(() => window.CheckPossibleTapFunctoin(), 300));
		// Half of the 300 maximum is 150 medals, which costs 1500 coins. The account ends with 150
		// medals and 1500 coins.
		bridge.OnSliderUseNumberChange(0.5f);
		Assert.Equal("1500", bridge.UseCoin.text);
		Assert.True(Confirm(window));

		Assert.Equal(150, account.Medal);
		Assert.Equal(1500, account.Gold);
		Assert.Equal(1500, GoeUserStatusManager.Instance.GetGold());
		// Closing the message dialog is what refreshes the entrance's medal count.
		bridge.PurchaseMessageDialog.TapOKButton();
		Assert.Equal(150, ShownMedals(entrance.CasinoCommonGUI));
	}

	// Medals are bought up to the holding limit only; a ticket raises the limit; with no ticket the window
	// offers the ticket shop instead, and at the limit it only explains.
	[Fact]
	public void TheHoldingLimitCapsTheMedalsBoughtAndATicketRaisesIt()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		account.Medal = 900;
		GoeCasinoPurchase window = OpenPurchase(Entrance());
		GoeCasinoPurchaseBridgeController bridge = window.BridgeController;
		window.SendMessage("TapBuyMedalButton");
		// Holding 900 medals under a limit of 1000 leaves room for only 100 more.
		Assert.Equal(100, bridge.MaxBuyMedalNum);
		Assert.True(EngineHost.RunUntil(() => window.CheckPossibleTapFunctoin(), 300));
		bridge.OnSliderUseNumberChange(1f);
		// A full slider followed by a right arrow still stays at 100, so the arrow cannot pass the
		// limit.
		bridge.TapArrowButton(new GameObject("RArrowButton"));
		Assert.Equal(100, bridge.BuyMedalNum);
		Assert.True(Confirm(window));
		Assert.Equal(1000, account.Medal);
		bridge.PurchaseMessageDialog.TapOKButton();

		window.SendMessage("TapBuyMedalButton");
		// At the limit, OK only explains. The dialog is closed and the page cancelled before the
		// next button is tried.
		Assert.False(Confirm(window));
		Assert.True(DialogUp);
		Press("OK");
		bridge.TapCancelButton();

		window.SendMessage("TapMedalChangeLimitUpButton");
		// With no ticket, the limit-up button ends on a ticket check instead of a confirmation.
		// Declining it and cancelling returns to the window.
		Assert.False(Confirm(window));
		Assert.Equal(GoeCasinoPurchaseBridgeController.DIALOG_TYPE.CHECK_TICKET, bridge.DialogType);
		bridge.TapCheckNOButton();
		bridge.TapCancelButton();

		account.ChargedTicket = 1;
		// The ticket is set on both the account record and the client's count, so the window sees
		// it too.
		GoeUserStatusManager.Instance.saveTicket(true, 1);
		window.SendMessage("TapMedalChangeLimitUpButton");
		Assert.True(Confirm(window));
		Assert.Equal(2000, account.CasinoMedalLimit);
		// MedalExChangeNow follows the raised limit of 2000.
		Assert.Equal(2000, casino.MedalExChangeNow);
		Assert.Equal(0, GoeUserStatusManager.Instance.getTicket(true));
		bridge.PurchaseMessageDialog.TapOKButton();
		window.SendMessage("TapBuyMedalButton");
		// Worked number: the new limit leaves room for 1000 medals, but 2000 coins at 10 each buy
		// only 200.
		Assert.Equal(200, bridge.MaxBuyMedalNum);	// now the 2000 coins left limit it
	}

	// A ticket raises the bet limit a step at a time, the last step up to the top as well.
	[Fact]
	public void TheLastBetLimitStepReachesTheTop()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		account.CasinoBetMax = 900;
		account.ChargedTicket = 1;
		GoeUserStatusManager.Instance.saveTicket(true, 1);
		GoeCasinoPurchase window = OpenPurchase(Entrance());
		window.SendMessage("TapBetLimitUpButton");
		Assert.True(Confirm(window));
		// One ticket takes the bet limit from 900 to 1000 and uses up the ticket.
		Assert.Equal(1000, account.CasinoBetMax);
		Assert.Equal(0, account.ChargedTicket);
	}

	// Stamina comes back a point a recovery time up to its top, keeping the part of a period already
	// waited; the window refills it for a ticket, and refuses when it is full.
	[Fact]
	public void StaminaRecoversUpToItsTopAndTheWindowRefillsItOnlyWhenNotFull()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		casino.stamina = 1;
		casino.maxStamina = 5;
		casino.staminaRecoveryTime = 30;
		// Last update 305 seconds ago with a 30-second period: ten whole periods plus 5 seconds.
		casino.staminaUpdateTime = DateTime.Now.AddSeconds(-10 * 30 - 5);
		Assert.True(casino.IsStaminaRecoveryTime());
		casino.RecoveryStamina();
		// Ten periods would give 11 points, but recovery caps at the maximum of 5.
		Assert.Equal(5, casino.stamina);
		Assert.False(casino.IsStaminaRecoveryTime());
		// The 5 seconds already waited are kept, so about 30 - 5 = 25 seconds remain. The range
		// allows for time passing during the test.
		Assert.InRange(casino.GetStaminaTimeUntilRecovery(), 24, 25);

		account.CasinoStamina = 2;
		account.ChargedTicket = 1;
		GoeUserStatusManager.Instance.saveTicket(true, 1);
		GoeCasinoPurchase window = OpenPurchase(Entrance());
		// Opening the window fetches stamina from the server, which replaces the 5 set above with
		// the account's 2.
		Assert.Equal(2, casino.stamina);
		window.SendMessage("TapStaminaRecoveryButton");
		Assert.True(Confirm(window));
		Assert.Equal(5, account.CasinoStamina);
		Assert.Equal(5, casino.stamina);
		Assert.Equal(0, account.ChargedTicket);
		window.BridgeController.PurchaseMessageDialog.TapOKButton();

		window.SendMessage("TapStaminaRecoveryButton");
		// Stamina is full, so OK only explains and no confirmation follows.
		Assert.False(Confirm(window));
		Assert.True(DialogUp);
	}

	// A saved casino game whose text was changed on the device does not load.
	[Fact]
	public void ASavedCasinoGameThatWasAlteredIsNotLoaded()
	{
		Setup("A");
		casino.GemeType = NorvaLix.CasinoGameType.Slot;
		casino.token = 7;
		casino.Save(0, "login-1");
		// key is the saved entry's name. saved is its decrypted text, kept so an edited copy can
		// be written back.
		string key = casino.GetKeyName(0), saved = GoeCryptPlayerPrefs.Instance.GetStringCrypt(key, null);
		casino.token = 0;
		// The unedited save loads and restores the token of 7.
		Assert.True(casino.LoadAndConsistency(0, "login-1"));
		Assert.Equal(7, casino.token);

		casino.token = 0;
		// Only the token's value is edited in the stored text. The load must then fail and leave
		// the token at 0.
		GoeCryptPlayerPrefs.Instance.SetStringCrypt(key, saved.Replace("\"token\":7", "\"token\":8"));
		Assert.False(casino.LoadAndConsistency(0, "login-1"));
		Assert.Equal(0, casino.token);
	}

	// ---------------------------------------------------------------- slot

	static GoeCasinoSlotScene SlotMachine()
	{
		// The princess beside the reels comes from the avatar manager's empty princess preset, an avatar
		// prefab as the editor leaves it.
		GoeAvatarManager.Instance.presetAvatars = new[] { Preset("PresetPrincessEmpty") };
		// The defeat screen loads its enemy under this asset name.
		PutAsset("P_Casino_Enemy_01", new GameObject("Enemy"));
		var symbol = Widgets(Make<GoeCasinoSlotSymbol>());
		symbol.objSpriteRoot = new GameObject("Root");
		symbol.objSpriteRoot.transform.parent = symbol.transform;
		symbol.FreeGameNumberPrefab = Make<UISprite>().gameObject;
		var reel = Widgets(Make<GoeCasinoSlotReel>());
		reel.slotSymbolPrefab = symbol.gameObject;
		var stageList = Widgets(Make<GoeCasinoStageList>());
		return Scene<GoeCasinoSlotScene>(s =>
		{
			s.guiCommon = CommonGUI();
			// spriteLines is assigned after Parts, one sprite per pay line, for five lines.
			s.guiSlot = Parts(Make<GoeCasinoSlotGUI>());
			s.guiSlot.spriteLines = Enumerable.Range(0, 5).Select(i => Make<UISprite>()).ToArray();
			s.guiDefeat = Parts(Make<GoeCasinoSlotDefeatGUI>());
			s.guiDefeat.rootAvatar = new GameObject("Avatars").transform;
			s.guiDefeat.rootPrincess = new GameObject("Princess").transform;
			s.guiDefeat.rootEnemy = new GameObject("Enemy").transform;
			var player = s.slotPlayer = Make<GoeCasinoSlotPlayer>();
			player.slotReelPrefab = reel.gameObject;
			player.guiCommon = s.guiCommon;
			player.guiSlot = s.guiSlot;
			player.guiDefeat = s.guiDefeat;
			player.objReelPoint = Enumerable.Range(0, 3).Select(i => new GameObject("Reel" + i)).ToArray();
			// Called after the explicit assignments above. Parts fills only null fields, so those
			// assignments stay.
			Parts(player);
			s.dialogOdds = Parts(Make<GoeCasinoSlotDialogOdds>());
			s.windowRate = Parts(Make<GoeCasinoWindowRate>());
			s.CasinoStageListPrefab = stageList.gameObject;
			s.CenterRoot = new GameObject("CenterRoot");
		});
	}

	/// <summary>The slot screen after its casino info came, ready for a bet.</summary>
	static GoeCasinoSlotScene OpenSlot()
	{
		GoeCasinoSlotScene slot = SlotMachine();
		slot.SceneInit();
		// The stage list under CenterRoot appears only after the casino info has come back. The
		// five extra steps let the screen settle into betting.
		Assert.True(EngineHost.RunUntil(() => slot.CenterRoot.transform.childCount == 1, 600));
		EngineHost.Run(5);
		return slot;
	}

	[Fact]
	public void ASlotSpinPaysTheResultsOddsAndTheServerGetsTheMedals()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		account.Medal = 1000;
		GoeCasinoSlotScene slot = OpenSlot();
		// Each tap adds one rate step, so ten taps make a bet of 10.
		for (int i = 0; i < 10; i++) slot.SendMessage("TapPlusButtonAction");
		Assert.Equal(10, casino.betMedal);
		Assert.True(slot.guiCommon.GetEnableMainButton());

		slot.SendMessage("TapMainButton");
		// A nonzero token means the server has accepted the spin and returned the results.
		Assert.True(EngineHost.RunUntil(() => casino.token != 0, 300));
		string result = casino.casinoSlotData.listSlotResult[0];
		slot.SendMessage("TapMainButton");
		// The spin is settled once the slot is back to betting and the token is cleared.
		Assert.True(EngineHost.RunUntil(() => casino.casinoSlotData.slotState == BriterenCasinoSlotData.SLOT_STATE.SS_BET && casino.token == 0, 1500));

		GoeTableData odds = GoeDataTableManager.Instance.GetTableData("mst_casino_slot_odds");
		// The first digit of the result is the symbol. Worked example: odds 5 and damage 2 give
		// won = 150 and damage = 60, so medals = 1000 - 10 + 150 = 1140. Damage of 100 or more
		// adds a further 10.
		int symbol = result[0] - '0', won = 3 * 10 * odds.GetIntFromId(symbol, "odds"), damage = 3 * 10 * odds.GetIntFromId(symbol, "damage");
		long medals = 1000 - 10 + won + (damage >= 100 ? 10 : 0);
		Assert.Equal(medals, GoeUserStatusManager.Instance.GetCasinoMedal());
		Assert.Equal(medals, account.Medal);

		// The reels show the result: its symbol across the middle row, or for a miss no line of three.
		Func<int, float, SLOT_SYMBOL> shown = (reel, y) => slot.slotPlayer.objReelPoint[reel].GetComponentsInChildren<GoeCasinoSlotSymbol>(true)
			.First(c => Math.Abs(c.transform.localPosition.y - y) < 1).SlotSymbol;
		// Reel y positions for the five pay lines: the middle row, the top row, the bottom row and
		// the two diagonals, with rows 110 units apart.
		var lines = new[] { new[] { 0f, 0, 0 }, new[] { 110f, 110, 110 }, new[] { -110f, -110, -110 }, new[] { 110f, 0, -110 }, new[] { -110f, 0, 110 } };
		var lined = lines.Where(l => shown(0, l[0]) == shown(1, l[1]) && shown(1, l[1]) == shown(2, l[2])).ToList();
		// "999" is a miss: no pay line shows three equal symbols. Any other result shows its
		// symbol on all three reels in the middle row.
		if (result == "999") Assert.Empty(lined);
		else Assert.Equal(new[] { symbol, symbol, symbol }, Enumerable.Range(0, 3).Select(r => (int)shown(r, 0)));
	}

	// The bet goes up a rate at a time to the bet limit; past the medals held it stays and the screen
	// offers the way to more medals.
	[Fact]
	public void TheBetStopsAtTheLimitAndAtTheMedalsHeld()
	{
		Setup("A");
		UserRecord account = Account("Alice");
		account.Medal = 1000;
		GoeCasinoSlotScene slot = OpenSlot();
		for (int i = 0; i < 120; i++) slot.SendMessage("TapPlusButtonAction");
		// 120 taps stop at the bet limit of 100, with medals to spare, so no prize dialog opens.
		Assert.Equal(100, casino.betMedal);
		Assert.False(slot.guiSlot.IsOpenMovePrizeDialog);

		account.Medal = 15;
		slot = OpenSlot();
		// The casino info is shared and still holds the bet of 100 from the first screen, so the
		// bet is cleared before counting up.
		casino.betMedal = 0;
		for (int i = 0; i < 20; i++) slot.SendMessage("TapPlusButtonAction");
		Assert.Equal(15, casino.betMedal);
		// The bet stops at the 15 medals held, and the screen opens the dialog leading to more
		// medals.
		Assert.True(slot.guiSlot.IsOpenMovePrizeDialog);
	}

	// A free-game run pays its medals each game but hurts the enemy once, at its end; a defeated enemy
	// pays its reward and the next comes at full strength. A game cut short settles the damage at once.
	[Fact]
	public void FreeGamesHurtTheEnemyAtTheirEndAndADefeatPaysItsReward()
	{
		Setup("A");
		BriterenCasinoSlotData slot = casino.casinoSlotData;
		slot.enemyId = 1;
		slot.enemyDefeatCount = 0;
		slot.UpdateDefeatInfo();
		// The first enemy, with no defeats yet, starts at its full 100 HP.
		slot.SetEnemyHp(slot.enemyMaxHp);
		Assert.Equal(100, slot.enemyHp);
		casino.SetCasinoMedal(0);
		slot.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_RESULT;
		slot.freeGameCount = 3;
		// Two games of a three-game run: each pays 50 medals, but the HP stays at 100 while the
		// run continues. The damage values here are given as running totals.
		foreach (int damage in new[] { 40, 80 })
		{
			slot.addMedal = 50;
			slot.enemyAddDamage = damage;
			slot.PostCalcResult(false);
			Assert.Equal(100, slot.enemyHp);
		}
		Assert.Equal(1, slot.freeGameCount);
		// The third game's total of 120 reaches the 100 HP, so the enemy is marked dead before the
		// run is settled.
		slot.isEnemyDead = slot.IsEnemyDead(120);
		slot.PostCalcResult(false);
		// 50 medals for each of the three games plus 10 for the defeat. The next enemy then starts
		// at full HP and the run is over.
		Assert.Equal(50 * 3 + 10, GoeUserStatusManager.Instance.GetCasinoMedal());
		Assert.Equal(1, slot.enemyDefeatCount);
		Assert.Equal(100, slot.enemyHp);
		Assert.Equal(0, slot.freeGameCount);

		// Cut short in the middle of a run of two: the damage so far counts now.
		slot.freeGameCount = 2;
		slot.isEnemyDead = false;
		slot.addMedal = 0;
		slot.enemyAddDamage = 30;
		// Passing true settles at once: the 30 damage brings the HP to 70 and the remaining free
		// games are dropped.
		slot.PostCalcResult(true);
		Assert.Equal(70, slot.enemyHp);
		Assert.Equal(0, slot.freeGameCount);

		// Nothing to settle while betting.
		slot.slotState = BriterenCasinoSlotData.SLOT_STATE.SS_BET;
		slot.enemyAddDamage = 30;
		// In the betting state even a forced settle changes nothing, and the HP stays at 70.
		slot.PostCalcResult(true);
		Assert.Equal(70, slot.enemyHp);
	}
}
