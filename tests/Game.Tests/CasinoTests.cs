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

// The casino (jobs 26-30): the entrance, the slot, the poker table, the prize exchange and the medal
// purchase window, through their scenes' own code, GalreBexManager and the game server stand-in.
public class CasinoTests
{
	static GoeCasinoInfo casino { get { return GoeDynamicStatusManager.Instance.casinoInfo; } }

	/// <summary>An object the patch manager holds as loaded from an asset bundle ("Bundle:Name" or the
	/// bundle's main object): the casino's art is not shipped, so a test puts what the code looks up.</summary>
	static void Asset(string path, UnityEngine.Object obj)
	{
		BriterenPatchManager patch = BriterenPatchManager.Instance;
		string bundle = path.Split(':')[0], file = path.Contains(":") ? path.Split(':')[1] : path;
		var bundles = (Dictionary<string, BriterenAssetContents>)typeof(BriterenPatchManager)
			.GetField("req2abc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(patch);
		BriterenAssetContents contents;
		if (!bundles.TryGetValue(bundle, out contents))
		{
			contents = new GameObject(bundle).AddComponent<BriterenAssetContents>();
			contents.SetInfo(bundle, true);
			contents.resultCode = BriterenPatchManager.ResultCode.Success;
			bundles[bundle] = contents;
		}
		var files = (Dictionary<string, GoeAssetObjectContents>)typeof(BriterenAssetContents)
			.GetField("fname2aoc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(contents);
		var held = new GameObject(file).AddComponent<GoeAssetObjectContents>();
		held.SetInfo(contents, file, false);
		held.loadObject = obj;
		held.isGameObject = obj is GameObject;
		held.resultCode = BriterenPatchManager.ResultCode.Success;
		files[file] = held;
	}

	/// <summary>What an added scene's DrawAddScene moves: the scene manager's tweens and the window.</summary>
	static T Scene<T>(Action<T> fields) where T : BriterenSceneBase
	{
		GoeSceneManager.Instance.TPositon = Make<TweenPosition>();
		GoeSceneManager.Instance.BGMoveTween = Make<TweenPosition>();
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T scene = go.AddComponent<T>();
		scene.WindowBase = Make<BriterenWindowBase>();
		fields(scene);
		go.SetActive(true);
		return scene;
	}

	/// <summary>GameWorld.Account on a device whose slot screen gave slot 0 its login id.</summary>
	public static UserRecord Player(string name)
	{
		GoeUserStatusManager.Instance.setLoginID(Guid.NewGuid() + "-1", 0);
		return Account(name);
	}

	static GoeNumberAnimationGUI Number() { return Make<GoeNumberAnimationGUI>(typeof(UILabel)); }

	/// <summary>Sets a field the scene's inspector would have set (NGUI screens keep some private).</summary>
	static void Field(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
	}

	static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
	}

	/// <summary>The medal count and stamina gauge every casino screen shows.</summary>
	static BriterenCasinoCommonGUI CommonGUI()
	{
		var gui = Make<BriterenCasinoCommonGUI>();
		Field(gui, "labelMedal", Number());
		Field(gui, "labelStamina", Make<UILabel>());
		Field(gui, "fillStamina", Make<UIFilledSprite>());
		return gui;
	}

	static long ShownMedals(BriterenCasinoCommonGUI gui) { return ((GoeNumberAnimationGUI)Field(gui, "labelMedal")).nowNumber; }
	static string ShownStamina(BriterenCasinoCommonGUI gui) { return ((UILabel)Field(gui, "labelStamina")).text; }

	// ---------------------------------------------------------------- poker (job 28, client only)

	static GoeCasinoPokerScene PokerTable()
	{
		Asset("P_Poker_Default", Make<UIAtlas>().gameObject);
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
		return table.objCardPoint.Select(p => p.GetComponentsInChildren<GoeCasinoPokerCard>(true)[0].spriteFront.spriteName).ToArray();
	}

	/// <summary>Five cards in hand, as the faces name them ("s01" the ace of spades, "j01" a joker).</summary>
	static void Hand(GoeCasinoPokerScene table, params string[] cards)
	{
		var hand = (GoeCasinoPokerCardData[])typeof(GoeCasinoPokerScene).GetField("haveCards", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(table);
		for (int i = 0; i < 5; i++)
		{
			hand[i].CardMark = (POKER_CARD_MARK)(" cdhsj".IndexOf(cards[i][0]));
			hand[i].Number = int.Parse(cards[i].Substring(1));
		}
	}

	[Fact]
	public void APokerRoundDealsChangesTheChosenCardAndPaysTheHandsRatioOfTheBet()
	{
		Setup("A");
		GoeCasinoPokerScene table = PokerTable();
		table.SceneInit();
		Assert.True(EngineHost.RunUntil(() => table.gui.labelMainButton.text == "BET", 300));
		table.SendMessage("TapArrowButtonL");
		Assert.Equal(0, table.gui.labelBetCoin.nowNumber);
		table.SendMessage("TapArrowButtonR");
		table.SendMessage("TapArrowButtonR");

		table.SendMessage("TapMainButton");
		Assert.True(EngineHost.RunUntil(() => table.gui.boxChangeButtons[0].enabled, 600));
		string[] dealt = Faces(table);
		Assert.Equal(5, dealt.Distinct().Count());
		table.SendMessage("TapCard1");
		EngineHost.Run(10);
		table.SendMessage("TapMainButton");
		Assert.True(EngineHost.RunUntil(() => table.gui.labelMainButton.text.EndsWith("へ"), 900));

		string[] hand = Faces(table);
		Assert.DoesNotContain(hand[0], dealt);
		Assert.Equal(dealt.Skip(1), hand.Skip(1));
		int[] ratio = { 0, 2, 3, 5, 7, 8, 10, 12, 15, 20, 25 };
		GoeCasinoPokerScene.POKER_RESULT result = table.JudgeHand();
		int change = result == GoeCasinoPokerScene.POKER_RESULT.PR_NO_PAIR ? -200 : 200 * ratio[(int)result];
		EngineHost.Run(60);
		Assert.Equal(1000000 + change, table.gui.labelCoin.nowNumber);
	}

	// ---------------------------------------------------------------- entrance (job 26)

	static GoeCasinoEntrance Entrance()
	{
		Asset("P_CasinoStage_Model", new GameObject("CasinoStage"));
		return Scene<GoeCasinoEntrance>(s => { s.CasinoCommonGUI = CommonGUI(); s.StageRoot = new GameObject("StageRoot"); });
	}

	[Fact]
	public void TheEntranceShowsTheAccountsMedalsAndStaminaAndATapGoesToTheSlot()
	{
		Setup("A");
		UserRecord account = Player("Alice");
		account.Medal = 500;
		account.CasinoStamina = 3;
		GoeCasinoEntrance entrance = Entrance();
		entrance.SceneInit();
		Assert.True(EngineHost.RunUntil(() => entrance.StageRoot.transform.childCount == 1, 600));
		Assert.Equal(500, ShownMedals(entrance.CasinoCommonGUI));
		Assert.Equal("3/5", ShownStamina(entrance.CasinoCommonGUI));

		entrance.SendMessage("TapSlotButton");
		Assert.True(EngineHost.RunUntil(() => GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.CASINO_SLOT, 300));
		Assert.Equal(14000, GoeDynamicStatusManager.Instance.SelectStageID);
	}

	// A slot game saved at a pause resumes from the entrance at once; one saved by another account is
	// dropped and the entrance asks the server as usual.
	[Fact]
	public void ASavedSlotGameResumesOnlyForTheAccountThatSavedIt()
	{
		Setup("A");
		UserRecord account = Player("Alice");
		casino.GemeType = NorvaLix.CasinoGameType.Slot;
		casino.token = 7;
		casino.Save(0, "someone-else");
		GoeDynamicStatusManager.Instance.isCasinoResume = true;
		GoeCasinoEntrance entrance = Entrance();
		entrance.SceneInit();
		Assert.True(EngineHost.RunUntil(() => entrance.StageRoot.transform.childCount == 1, 600));
		Assert.False(casino.IsLoadResumeData());
		Assert.Equal(GoeSceneManager.SCENE.STAGE_SELECT, GoeDynamicStatusManager.Instance.NextAddScene);

		casino.Save(0, account.LoginId);
		GoeDynamicStatusManager.Instance.isCasinoResume = true;
		entrance = Entrance();
		entrance.SceneInit();
		Assert.True(EngineHost.RunUntil(() => GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.CASINO_SLOT, 300));
		Assert.True(casino.IsLoadResumeData());
		Assert.Equal(7, casino.token);
		Assert.Equal(0, entrance.StageRoot.transform.childCount);
	}
}
