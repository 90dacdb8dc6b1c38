using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The battle's rules checked where they can go wrong: the damage formula (defence, spread,
// critical, block, invincibility, the floor of 1), the poison table and the wave checks that
// decide between the next wave, a pay wave and the win.
public class BattleRuleTests
{
	readonly ITestOutputHelper output;
	public BattleRuleTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void DamageRules()
	{
		using (BattleWorld w = new BattleWorld())
		{
			w.LogTo(l => output.WriteLine(l));
			w.StartBattle();
			NorvaLixController2 slime = w.Enemy(1, 1);	// def 5, HP 100
			BriterenPlayerBattleController2 player = w.PlayerUnit;
			Vector3 at = slime.GetTargetPoint();

			// atk 50 - def 5, plus 1 to 1 + 45/16
			GoeDamageData hit = slime.AddDamage(player, 50f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, at);
			Assert.True(hit.IsSuccessDamage);
			Assert.InRange(hit.DamageValue, 46f, 48.82f);
			Assert.Equal(100f - hit.DamageValue, slime.hpPower, 3);

			// below the defence a hit still takes 1
			float before = slime.hpPower;
			GoeDamageData weak = slime.AddDamage(player, 1f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, at);
			Assert.Equal(1f, weak.DamageValue);
			Assert.Equal(before - 1f, slime.hpPower, 3);

			// a sure critical multiplies by the battle's critical rate (1.5)
			GoeDamageData crit = slime.AddDamage(player, 21f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, at,
				false, 1f, new GoeCriticalData(10000, GoeCriticalData.Type.Critical));
			Assert.InRange(crit.DamageValue, 17f * 1.5f, (17f + 16f / 16f) * 1.5f);

			// an invincible unit takes nothing
			slime.SetMuteki(true);
			before = slime.hpPower;
			GoeDamageData none = slime.AddDamage(player, 50f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, at);
			Assert.Equal(NorvaLix.NotifyBlockType.MutekiUnit, none.NotifyBlockType);
			Assert.Equal(before, slime.hpPower);
			slime.SetMuteki(false);

			// a player blocks by the battle's block rate (out of 10000)
			GoeDynamicStatusManager.Instance.battleBaseBlockRate = 10000;
			before = player.hpPower;
			GoeDamageData blocked = player.AddDamage(slime, 50f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, player.GetTargetPoint());
			Assert.False(blocked.IsSuccessDamage);
			Assert.Equal(NorvaLix.NotifyBlockType.Dodge, blocked.NotifyBlockType);
			Assert.Equal(before, player.hpPower);
			GoeDynamicStatusManager.Instance.battleBaseBlockRate = 0;
			Assert.True(player.AddDamage(slime, 50f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, player.GetTargetPoint()).IsSuccessDamage);
			Assert.True(player.hpPower < before);

			// a dead unit takes no more damage
			slime.AddDamage(player, 10000f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, at);
			Assert.Equal(0f, slime.hpPower);
			Assert.Equal(NorvaLix.NotifyBlockType.AlreadyDied,
				slime.AddDamage(player, 50f, NorvaLix.AttributeType.None, NorvaLix.PartsType.Body, at).NotifyBlockType);
		}
	}

	[Fact]
	public void PoisonTable()
	{
		using (BattleWorld w = new BattleWorld())
		{
			w.Managers();
			// poisonadd: atk 0-1000 adds 10 (5 deadly); poisonvalue: effect 0-100 is level 1, values 0..4
			NorvaLixPoisonTable table = new NorvaLixPoisonTable();
			table.CreateTable();
			Assert.Equal(10, table.GetPoisonAdd(500, NorvaLixPoisonTable.PoisonType.NormalPoison));
			Assert.Equal(5, table.GetPoisonAdd(1000, NorvaLixPoisonTable.PoisonType.DeadlyPoison));
			Assert.Equal(0, table.GetPoisonAdd(1001, NorvaLixPoisonTable.PoisonType.NormalPoison));
			Assert.Equal(1, table.GetPoisonLevel(50));
			Assert.Equal(1, table.GetPoisonLevel(500));	// no row: level 1
			Assert.Equal(3, table.GetPoisonValueFromLevel(1, 3, NorvaLixPoisonTable.PoisonType.NormalPoison));
			Assert.Equal(0, table.GetPoisonValueFromLevel(1, 5, NorvaLixPoisonTable.PoisonType.NormalPoison));	// no value5 column
			Assert.Equal(0, table.GetPoisonValueFromLevel(1, 3, NorvaLixPoisonTable.PoisonType.DeadlyPoison));	// no _D columns
			Assert.Equal(0, table.GetPoisonValueFromLevel(2, 3, NorvaLixPoisonTable.PoisonType.NormalPoison));	// no level 2
		}
	}

	[Fact]
	public void WaveChecks()
	{
		using (BattleWorld w = new BattleWorld())
		{
			w.Managers();
			NorvaLixData2 data = GoeDynamicStatusManager.Instance.BattleData;
			data.Init(true);
			data.AddWaveData();
			data.AddWaveData().stagePayTicketNumber = 1;
			data.AddWaveData();
			// three waves, the second one paid
			Assert.False(data.CheckWaveClear(0));
			Assert.False(data.CheckWaveClear(1));
			Assert.True(data.CheckWaveClear(2));
			Assert.True(data.CheckNextWaveIsPay(0));
			Assert.False(data.CheckNextWaveIsPay(1));
			Assert.False(data.CheckNextWaveIsPay(2));
			Assert.False(data.CheckNextWaveIsEx(1));
			// with an EX wave the last one is the EX wave: the one before it clears the stage
			data.exWaveFlag = true;
			Assert.True(data.CheckExWave(2));
			Assert.False(data.CheckExWave(1));
			Assert.True(data.CheckNextWaveIsEx(1));
			Assert.True(data.CheckWaveClear(1));
			Assert.False(data.CheckWaveClear(0));
		}
	}

	// The two fades multiply and one that has ended keeps its value: a unit faded out stays hidden
	// while the ultimate's background fades the others with the second one.
	[Fact]
	public void AnEndedFadeKeepsItsValueUnderTheOther()
	{
		using (BattleWorld w = new BattleWorld())
		{
			w.StartBattle();
			NorvaLixController2 slime = w.Enemy(1, 1);
			slime.SetAlphaAnimation(0f, 0f);
			slime.SetAlphaAnimation(0.5f, 0f, true);
			Assert.Equal(0f, (float)GameWorld.Field(slime.GetAvatar(), "nowModelAlpha"));
			slime.SetAlphaAnimation(1f, 0f);
			Assert.Equal(0.5f, (float)GameWorld.Field(slime.GetAvatar(), "nowModelAlpha"));
		}
	}
}

/// <summary>A skill element that writes its runs into a log and ends after a number of them.</summary>
public class LoggingElement : BriterenSkillBaseElement2
{
	public static readonly System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
	public int runsToEnd = 1;
	int runs;

	public override void SetupElement() { runs = 0; }

	public override void RunElement()
	{
		log.Add(name);
		if (++runs >= runsToEnd) SetEndFlag(true);
	}

	public override void EndElement() { log.Add(name + " ends"); }
}

public class BattleSkillTests
{
	readonly ITestOutputHelper output;
	public BattleSkillTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void ASkillRunsItsElementsByPriorityEachUntilItEnds()
	{
		using (BattleWorld w = new BattleWorld())
		{
			w.LogTo(l => output.WriteLine(l));
			w.StartBattle();
			var log = LoggingElement.log;
			log.Clear();
			GameObject skill = w.Skill("P_Test:Order");
			skill.GetComponent<GoeSkill2>().endTime = 0f;	// ends with its elements
			foreach (var e in new[] { new { n = "low", p = 1, r = 3 }, new { n = "high", p = 5, r = 2 } }) {
				GameObject go = new GameObject(e.n);
				go.transform.parent = skill.transform;
				LoggingElement el = go.AddComponent<LoggingElement>();
				el.priority = e.p;
				el.runsToEnd = e.r;
				el.keepTime = 10f;	// runs until it ends itself
			}
			GameWorld.EditorSetup(skill);
			GameObject run = w.PlayerUnit.GoDirectSkill("P_Test:Order", false, false);
			Assert.NotNull(run);
			Assert.True(EngineHost.RunUntil(() => log.Count >= 7, 60));
			EngineHost.Run(3);
			// each frame the higher priority runs first; each runs until it ends itself
			Assert.Equal(new[] { "high", "low", "high", "high ends", "low", "low", "low ends" }, log.ToArray());
			// with every element ended the skill ends
			Assert.False(run.GetComponent<GoeSkill2>().IsRunning());
		}
	}
}
