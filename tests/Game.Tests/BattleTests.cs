using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleTests
{
	readonly ITestOutputHelper output;
	public BattleTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void SetupReachesTheFirstTurn()
	{
		using (BattleWorld w = new BattleWorld())
		{
			EngineHost.LogWritten += l => output.WriteLine(l);
			w.StartBattle();
			NorvaLixManager m = w.Manager;
			output.WriteLine("phase " + m.battlePhase + " mode " + w.PlayerUnit.GetNowMode() + " enemy " + w.Enemy(1, 1).hpPower + "/" + w.Enemy(1,1).hpMaxPower + " at " + w.Enemy(1,1).transform.position + " player at " + w.PlayerUnit.transform.position);
			Assert.Equal(NorvaLixManager.BattlePhase.Shot, m.battlePhase);
			Assert.Same(w.PlayerUnit, m.NowShotPlayer);
			Assert.Equal(1, m.enemyUnits.Count);
			Assert.Equal(100, w.Enemy(1, 1).hpPower);
		}
	}
}
