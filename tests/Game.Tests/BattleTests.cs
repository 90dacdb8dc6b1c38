using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The battle jobs, driven through NorvaLixManager as the battle scene joins it (BattleWorld
// builds what they look up). Stage 102 has two waves with one slime (HP 100, def 5) each; the
// player (job 1) kicks once per wave.
public class BattleTests
{
	readonly ITestOutputHelper output;
	public BattleTests(ITestOutputHelper output) { this.output = output; }

	BattleWorld world()
	{
		BattleWorld w = new BattleWorld();
		w.LogTo(l => output.WriteLine(l));
		return w;
	}

	static bool run(Func<bool> until, int frames = 3000)
	{
		return EngineHost.RunUntil(until, frames);
	}

	[Fact]
	public void SetupReachesTheFirstTurn()
	{
		using (BattleWorld w = world())
		{
			w.StartBattle();
			NorvaLixManager m = w.Manager;
			Assert.Equal(NorvaLixManager.BattlePhase.Shot, m.battlePhase);
			Assert.Same(w.PlayerUnit, m.NowShotPlayer);
			Assert.Equal(NorvaLix.CharaMode.Set, w.PlayerUnit.GetNowMode());
			Assert.Single(m.enemyUnits);
			Assert.Equal(100, w.Enemy(1, 1).hpPower);
			Assert.Equal(0, m.nowWaveIndex);
		}
	}

	// A companion in the party whose item is not in the inventory, as the debug battle sets them,
	// joins at level 1.
	[Fact]
	public void ACompanionWithoutItsItemJoinsAtLevelOne()
	{
		using (BattleWorld w = world())
		{
			w.Build();
			GoeUserStatusManager.Instance.CreateNPCWeaponInfo();	// as the login makes them
			GoeUserStatusManager.Instance.GetPlayerCharacterInfo().partyNpcIds[0] = 1;
			w.Plan(102, 1);
			w.EnterScene();
			w.WaitTurn();
			BriterenAvatar npc = GoeAvatarManager.Instance.GetAvatar("npc_1");
			Assert.Equal(1, npc.GetBattleController().level);
		}
	}

	[Fact]
	public void AShotDamagesTheEnemy()
	{
		using (BattleWorld w = world())
		{
			w.StartBattle();
			NorvaLixController2 enemy = w.Enemy(1, 1);
			// a full pull; while it is held, the guide's dots stand one navigatePointInterval (1)
			// apart along the path, none stacked where a time step covers more than that
			w.Shoot(8f, () => {
				List<float> z = new List<float>();
				foreach (GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
					if (g.name.StartsWith("NavigatePoint") && g.activeSelf) z.Add(g.transform.position.z);
				z.Sort();
				Assert.True(z.Count > 2);
				for (int i = 1; i < z.Count; i++) Assert.InRange(z[i] - z[i - 1], 0.9f, 1.001f);
			});
			Assert.True(run(() => enemy.hpPower < 100, 600));
			// atk 100 - def 5, plus 1 to 1 + 95/16
			float damage = 100 - enemy.hpPower;
			Assert.InRange(damage, 96f, 102f);
			Assert.Equal(1, GoeDynamicStatusManager.Instance.BattleData.GetTotalShotCount());
		}
	}

	[Fact]
	public void AKillClearsTheWave()
	{
		using (BattleWorld w = world())
		{
			w.StartBattle(atk: 1000);
			w.Shoot(4f);
			Assert.True(run(() => w.Manager.battleState == NorvaLixManager.BattleState.NextWave));
			Assert.True(w.Enemy(1, 1).IsDead());
			Assert.True(run(() => w.Manager.battleState == NorvaLixManager.BattleState.Battle && w.Manager.NowShotPlayer != null));
			Assert.Equal(1, w.Manager.nowWaveIndex);
			Assert.Equal(100, w.Enemy(2, 1).hpPower);
			Assert.Same(w.PlayerUnit, w.Manager.NowShotPlayer);
		}
	}

	[Fact]
	public void TheLastWaveWinsAndTheResultIsSent()
	{
		using (BattleWorld w = world())
		{
			w.StartBattle(atk: 1000, plannedByServer: true);
			int token = GoeDynamicStatusManager.Instance.BattleData.token;
			Assert.Equal(w.User.BattleToken, token);
			w.Win();
			Assert.True(w.Manager.resultWin);
			// the battle scene gives way to the result scene, which sends the result
			Assert.True(run(() => w.ResultScene != null && w.ResultScene.FinishResultSceneInit));
			Assert.Equal(NorvaLixData2.DataState.Success, GoeDynamicStatusManager.Instance.BattleData.state);
			Assert.Equal(0, w.User.BattleToken);
			Assert.Equal(1, w.User.StageRanks[102]);
		}
	}

	[Fact]
	public void ALossOffersAContinue()
	{
		using (BattleWorld w = world())
		{
			w.StartBattle(atk: 10, plannedByServer: true);
			GoeUserStatusManager.Instance.saveContinueTicket(w.User.ContinueTicket);	// the account's one, as the start of play gives it
			w.Shoot(4f);
			// one kick per wave: the slime lives, so the battle is lost
			Assert.True(run(() => w.Manager.battleState == NorvaLixManager.BattleState.Lose));
			Assert.True(run(() => w.Manager.battleOverGUI.IsOpen(), 300));
			w.Manager.battleOverGUI.TapContinueButton();
			Assert.True(w.Manager.battleContinueGUI.IsOpen());
			w.Manager.battleContinueGUI.TapContinueOkButton();
			Assert.True(run(() => w.Manager.battleState == NorvaLixManager.BattleState.Battle && w.Manager.NowShotPlayer != null));
			Assert.Equal(0, GoeUserStatusManager.Instance.getContinueTicket());
			Assert.Equal(0, w.Manager.nowWaveIndex);
			Assert.True(w.Enemy(1, 1).hpPower < 100);	// the wave goes on where it was
			Assert.Equal(NorvaLix.CharaMode.Set, w.Manager.NowShotPlayer.GetNowMode());
			// giving up now, the abort (as the retire sends it) tells the server the ticket was spent
			w.Run(w.Manager.SendBattleAbort());
			Assert.Equal(0, w.User.BattleToken);
			Assert.Equal(0, w.User.ContinueTicket);
			Assert.Equal(0, GoeUserStatusManager.Instance.getContinueTicket());
		}
	}

	[Fact]
	public void ARetireSendsTheAbort()
	{
		using (BattleWorld w = world())
		{
			w.StartBattle(plannedByServer: true);
			Assert.NotEqual(0, w.User.BattleToken);
			w.Manager.battlePauseGUI.TapPauseButton();
			Assert.True(run(() => w.Manager.battleMenuGUI_H.IsOpen(), 60));
			w.Manager.battleMenuGUI_H.TapWorldButton();
			Assert.True(run(() => w.User.BattleToken == 0, 600));
			Assert.Equal(GoeDynamicStatusManager.BattleResult.Lose, GoeDynamicStatusManager.Instance.SelectBattleResult);
			// back to the map
			Assert.True(run(() => w.SceneLoads.Contains("STAGE_SELECT"), 600));
			Assert.Equal(NorvaLixManager.BattleState.None, w.Manager.battleState);
		}
	}

	[Fact]
	public void AResumedBattleGoesOnFromItsWave()
	{
		using (BattleWorld w = world())
		{
			w.StartBattle(atk: 1000, plannedByServer: true);
			w.Shoot(4f);
			Assert.True(run(() => w.Manager.nowWaveIndex == 1 && w.Manager.battleState == NorvaLixManager.BattleState.Battle && w.Manager.NowShotPlayer != null));
			EngineHost.Pause(true);	// the app goes to the background: the battle is saved
			Assert.True(NorvaLixResume.Instance.CheckData(0));

			w.Restart();
			w.Build(atk: 1000);
			// the login finds the battle; the stage select deals it again and reopens it
			Assert.True(NorvaLixResume.Instance.LoadAndConsistency(0, w.User.LoginId));
			Assert.Equal(GoeSceneManager.SCENE.BATTLE, NorvaLixResume.Instance.GetReopenScene());
			w.Run(w.Manager.SendBattleRecovery());
			Assert.Equal(NorvaLixData2.DataState.Success, GoeDynamicStatusManager.Instance.BattleData.state);
			w.Manager.LoadAllPlayerAndPrincess(true);
			w.EnterScene();
			w.WaitTurn();
			Assert.Equal(1, w.Manager.nowWaveIndex);
			Assert.Equal(100, w.Enemy(2, 1).hpPower);
			Assert.Single(w.Manager.enemyUnits);
		}
	}

	[Fact]
	public void TheTutorialExplainsThePullThenWaitsForTheShot()
	{
		using (BattleWorld w = world())
		{
			w.Build(tutorialDone: false);	// a new player
			w.Manager.InitTutorialData();	// as the title does
			w.Plan(101, 1);	// stagetutorialdata 1: area 1, stage 1, wave 1
			w.EnterScene();
			// the first phase shows help page 1 and waits for it to close
			Assert.True(run(() => GoePopUpManager.Instance.HelpID == 1));
			Assert.True(w.Manager.CheckTutorial());
			GoePopUpManager.Instance.CloseTutorials2();
			w.WaitTurn();
			// the pull hint, then the shot, which takes the hinted direction
			Assert.True(w.Manager.CheckTutorial());
			w.Shoot(10f);
			Assert.True(run(() => !w.Manager.CheckTutorial(), 300));
			Assert.True(run(() => w.Enemy(1, 1).hpPower < 100, 300));
		}
	}

	[Fact]
	public void TheCharacterHelpPreviewsAJobsSkill()
	{
		using (BattleWorld w = world())
		{
			w.Build();
			w.PreviewStage(GoeDynamicStatusManager.Instance.MaxSkillLevel);
			GameObject previewWindow = w.WiredPrefab<GoeCharacterSkillPreView>("CharacterSkillPreView");
			GoeCharacterSkillPreView window = previewWindow.GetComponent<GoeCharacterSkillPreView>();
			window.BackBtn.AddComponent<UIAnchor>();
			window.RssGUI.RSSPanel = new UIPanel[] { window.RssGUI.gameObject.AddComponent<UIPanel>() };
			GameWorld.Build<GoeCharacterHelpItemPoolManager>(p => p.HelpItemPrefab = GameWorld.Prefab<GoeCharacterHelpItem>());
			GoeCharacterHelp help = w.Gui<GoeCharacterHelp>("CharacterHelp", h => {
				h.SkillPreViewPrefab = new GameObject[] { previewWindow, previewWindow };
			});
			// the list holds the characters the server tells, in their order; job 1's row opens its preview
			help.SceneInit();
			Assert.True(run(() => help.GridTransform.childCount == 4, 600));
			help.GridTransform.GetChild(0).gameObject.SendMessage("OnClick");
			Assert.Equal(1000001, help.CurrentSkillPreView.SlotBtnTextCtrl.TextID);
			NorvaLixManager m = w.Manager;
			Assert.Equal(NorvaLixManager.BattleMode.Preview, m.battleMode);
			Assert.True(run(() => m.InitSkillPreView && m.GetStageScr() != null, 600));
			BriterenPlayerBattleController2 player = m.GetStageScr().myPutSkillPreViewPlayer.GetBC();
			Assert.Equal(5, player.skillLevel);
			NorvaLixController2 slime = (NorvaLixController2)m.enemyUnits[0];
			Assert.True(slime.IsMuteki());	// a preview's enemies take no damage
			// the loop plays the level's skill again and again
			int runs = 0;
			GoeSkill2 last = null;
			Assert.True(run(() => {
				GoeSkill2 sk = player.mySkillManager.GetRunningSkill();
				if (sk && sk != last && sk.name.StartsWith("P_Job1_Skill")) runs++;
				last = sk;
				return runs >= 2;
			}, 900));
			help.CurrentSkillPreView.StopPreView();
			Assert.Null(help.CurrentSkillPreView);
			Assert.Equal(NorvaLixManager.BattleState.None, m.battleState);
		}
	}

	[Fact]
	public void TheResultScreenGivesTheExperienceAndTheTreasure()
	{
		using (BattleWorld w = world())
		{
			// the stand-in deals stage 102: each slime drops a weapon experience ball when hit (worth
			// the stage's 10) and a gold chest (stagedrops 10203: item 3000001) when it dies
			w.StartBattle(atk: 1000, plannedByServer: true);
			w.User.Weapon = 10101;
			w.ResultScreen();
			w.Win();
			Assert.True(run(() => w.ResultScene != null && w.ResultScene.FinishResultSceneInit));
			Assert.Equal(0, w.User.BattleToken);	// the result was sent
			// the server granted what it dealt, and the reply gave the client its share
			Assert.Equal(20, w.User.Exp);
			Assert.Equal(20, w.User.ItemExps[10101]);
			Assert.Equal(2, w.User.Items[3000001]);
			Assert.Equal(20, GoeUserStatusManager.Instance.GetExp());
			Assert.Equal(2, GoeUserStatusManager.Instance.GetItemInfo(3000001).itemNum);
			NorvaLixResultManager result = NorvaLixResultManager.Instance;
			Assert.Equal(2, result.treasureBoxCount);
			Assert.Equal(2, result.getResultArray(QuataTec.ResultType.weapon).Count);

			// "get all": the balls go to the weapon and the player
			int exp = result.UserExp;
			w.ResultController.getAllAction();
			Assert.True(run(() => result.getItemArray.Count == 2, 600));
			Assert.Equal(exp + 20, result.UserExp);
			// then the treasure screen: the chests open on the item
			Assert.True(run(() => result.isMovedTreasure, 600));
			w.TreasureController.getAllAction();
			Assert.True(run(() => result.treasureArray.Count == 2, 600));
			ST_BATTLE_RESULT_ITEM_DATA item = (ST_BATTLE_RESULT_ITEM_DATA)result.treasureArray[0];
			Assert.Equal(3000001, item.itemID);
			// and back to the map
			Assert.True(run(() => w.SceneLoads.Contains("STAGE_SELECT"), 600));
		}
	}
}
