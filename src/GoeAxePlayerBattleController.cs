/*
 * Adds a shot roulette to an evolved player character. The shared roulette GUI is bound to this
 * unit when it enters Set mode and released in RouletteWait, and the result it reports back is
 * stored. That stored result sets a flat over-critical power value and, on Excellent, launches an
 * extra parallel skill alongside each normal or tap skill. NPC units can swap in their own skill
 * name per index and fall back to the base name when a slot is empty. The result is saved to
 * resume data and restored from it under the key plus "sr_result".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeAxePlayerBattleController : GoeEvolvedPlayerBattleController
{
	/// <summary>
	/// Last roulette result. It holds the enum's default value until a result is reported or
	/// Recovery restores one.
	/// </summary>
	private NorvaLix.ShotRouletteResult fixedShotRouletteResult;
	/// <summary>
	/// The parallel skill started on an Excellent result, kept so SetOutMode can end it. A later
	/// skill run without Excellent clears it.
	/// </summary>
	private GoeSkill2 excellentSkill;

	[Header("覚醒闘士 専用設定")]
	[SerializeField]
	private float rouletteLapTime = 3f;
	[SerializeField]
	private float npcRouletteLapTime = 1f;
	[SerializeField]
	private int addRateNormal = 2800;
	[SerializeField]
	private int addRateGood = 5000;
	[SerializeField]
	private int addRateExcellent = 10000;
	[SerializeField]
	private string excellentParallelSkillName = string.Empty;
	[SerializeField]
	private string[] npcNormalSkillNames = new string[5];
	[SerializeField]
	private string[] npcTapSkillNames = new string[5];

	private NorvaLixShotRouletteGUI roulette;

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		// The extra skill names are listed along with the base ones so their asset bundles are
		// requested too.
		abnames.Add(excellentParallelSkillName);
		abnames.AddRange(npcNormalSkillNames);
		abnames.AddRange(npcTapSkillNames);
	}

	public override IEnumerator NotifyBattleInitialize()
	{
		// Only caches the roulette here; binding happens later, on the Set mode change.
		roulette = NorvaLixManager.Instance.shotRoulette;
		return base.NotifyBattleInitialize();
	}

	public override void NotifySummonedByPrincessOrder()
	{
		roulette = NorvaLixManager.Instance.shotRoulette;
		// A summoned unit is bound at once with the NPC lap time, before the base summoning logic
		// runs.
		roulette.SetUser(this, npcRouletteLapTime);
		base.NotifySummonedByPrincessOrder();
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);

		// Until the roulette has been cached, mode changes leave it untouched.
		if (roulette == null) return;

		if (nowMode == NorvaLix.CharaMode.Set)
		{
			var lapTime = IsNpc() ? npcRouletteLapTime : rouletteLapTime;
			roulette.SetUser(this, lapTime);
		}
		else if (nowMode == NorvaLix.CharaMode.RouletteWait)
		{
			// Passing null and 0 unbinds this unit from the roulette.
			roulette.SetUser(null, 0);
		}
	}

	public override void NotifyShotRouletetResult(NorvaLix.ShotRouletteResult result)
	{
		base.NotifyShotRouletetResult(result);
		fixedShotRouletteResult = result;
	}

	protected override string GetNormalSkillName(int index)
	{
		string skillName = string.Empty;

		// NPCかなー
		if (IsNpc() || CheckFeature(NorvaLix.UnitFeature.Npc))
		{
			skillName = npcNormalSkillNames[index];
			if (!string.IsNullOrEmpty(skillName))
			{
				return skillName;
			}
		}

		return base.GetNormalSkillName(index);
	}

	public override void GoNormalSkill(int index, bool isMain)
	{
		base.GoNormalSkill(index, isMain);

		// The base skill starts first. If GoDirectSkill returns null, the previous excellentSkill
		// reference stays in place.
		if (fixedShotRouletteResult == NorvaLix.ShotRouletteResult.Excellent)
		{
			GameObject parallelObj = GoDirectSkill(excellentParallelSkillName, false, false);
			if (parallelObj != null)
			{
				excellentSkill = parallelObj.GetComponent<GoeSkill2>();
			}
		}
		else
		{
			excellentSkill = null;
		}
	}

	protected override string GetTapSKillName(int index)
	{
		string skillName = string.Empty;

		// NPCかなー
		if (IsNpc() || CheckFeature(NorvaLix.UnitFeature.Npc))
		{
			skillName = npcTapSkillNames[index];
			if (!string.IsNullOrEmpty(skillName))
			{
				return skillName;
			}
		}

		return base.GetTapSKillName(index);
	}

	public override void GoTapSkill(int index)
	{
		base.GoTapSkill(index);

		if (fixedShotRouletteResult == NorvaLix.ShotRouletteResult.Excellent)
		{
			GameObject parallelObj = GoDirectSkill(excellentParallelSkillName, false, false);
			if (parallelObj != null)
			{
				excellentSkill = parallelObj.GetComponent<GoeSkill2>();
			}
		}
		else
		{
			excellentSkill = null;
		}
	}

	public override int GetOverCriticalPower()
	{
		int increaseValue = 0;
		// The base value is not added in. Any result other than the three listed cases returns 0.
		switch(fixedShotRouletteResult)
		{
		case NorvaLix.ShotRouletteResult.Normal:
			increaseValue += addRateNormal;
			break;
		case NorvaLix.ShotRouletteResult.Good:
			increaseValue += addRateGood;
			break;
		case NorvaLix.ShotRouletteResult.Excellent:
			increaseValue += addRateExcellent;
			break;
		}

		return increaseValue;
	}

	public override void SetOutMode(bool deadHeart = true)
	{
		base.SetOutMode(deadHeart);

		// Running skills are stopped first, and then the parallel Excellent skill is ended
		// separately.
		StopSkill();

		if (excellentSkill != null)
		{
			excellentSkill.EndSkill();
		}
	}

	public override void Resume(string key)
	{
		base.Resume(key);

		// Recovery reads this same key back, so the "sr_result" suffix must match in both methods.
		NorvaLixResume.Instance.SetInt(key + "sr_result", (int)fixedShotRouletteResult);
	}

	public override void Recovery(string key)
	{
		base.Recovery(key);
		fixedShotRouletteResult = (NorvaLix.ShotRouletteResult)NorvaLixResume.Instance.GetInt(key + "sr_result");
	}
}
