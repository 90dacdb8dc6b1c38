/*
 * Commander wiring for an evolved player character, matching the enemy version: bundle names,
 * Start, target search with fallback, bullet redirect and gizmos. On top of that it drives the
 * priority-range marker by mode. Pull and ShotWait show the marker, Shot shows it and starts a
 * coroutine that keeps it at the player's z, and every other mode hides it. GoTapSkill records
 * when the running skill ends, and IsWaitForSkillFinish reports true until that time. The
 * weak-point damage rate is multiplied by the deck effect rate when the manager exists.
 */
using UnityEngine;
using System.Collections;

public class GoeCommanderPlayerBattleController : GoeEvolvedPlayerBattleController
{
	[SerializeField]
	[Header("司令官専用設定")]
	private GoeCharacterCommander chrCommander = new GoeCharacterCommander();

	/// <summary>
	/// The absolute Time.time at which the last tap skill ends. It starts at 0, so no wait happens
	/// before the first tap skill.
	/// </summary>
	private float skillEndTime;

	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		chrCommander.getAssetBundleNames(abnames);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void OnDrawGizmos()
	{
		if (!IsRunning()) return;

		// 司令官の戦域領域を描画する
		var targetPosition = targetPos;
		targetPosition.x += 10f;
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(targetPosition, 0.5f);

		var settings = chrCommander.skillRangeSettings;

		Vector3 from = myTransform.position;
		Vector3 to = myTransform.position;
		for(int i = 0; i < settings.Length; ++i)
		{
			if (settings[i] == null) continue;
			if (settings[i].maxDist <= 0f) continue;

			from = myTransform.position;
			// The band is drawn from the player toward the facing direction, scaled by its min and
			// max distances.
			from.z += settings[i].minDist * (CheckRightDirection() ? 1 : -1);

			to = myTransform.position;
			to.z += settings[i].maxDist * (CheckRightDirection() ? 1 : -1);

			switch(settings[i].priority)
			{
			default:
				Gizmos.color = Color.blue;
				break;
			case 1:
				Gizmos.color = Color.red;
				break;
			case 2:
				Gizmos.color = Color.yellow;
				break;
			case 3:
				Gizmos.color = Color.green;
				break;
			}

			Gizmos.DrawLine(from, to);
		}
	}

	protected override void Start()
	{
		base.Start();

		chrCommander.Initialize(this);
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);

		switch(nowMode)
		{
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
			chrCommander.ShowTopPriorityRange();
			break;
		case NorvaLix.CharaMode.Shot:
			chrCommander.ShowTopPriorityRange();
			// The coroutine runs on this component until the marker goes inactive or the player
			// stops running.
			StartCoroutine(chrCommander.UpdatePriorityRangePos());
			break;
		default:
			chrCommander.HideTopPriorityRange();
			break;
		}
	}

	public override void GoTapSkill(int index)
	{
		base.GoTapSkill(index);

		var sk = mySkillManager.GetRunningSkill();
		if (sk == null) return;
		// At Time.time 12.0 with an endTime of 1.5, the wait lasts until 13.5. With no running
		// skill, the previous end time is kept.
		skillEndTime = Time.time + sk.endTime;
	}

	public override bool IsWaitForSkillFinish()
	{
		return Time.time < skillEndTime;
	}

	public override void NotifySpawnedBullet(int bulletID)
	{
		base.NotifySpawnedBullet(bulletID);
		chrCommander.GoHugeWeaponAttack(bulletID);
	}

	protected override bool searchTargetPoint(bool far, NorvaLix.UnitType ttype, out Vector3 outpos, out float outr, out float outdist, out int outtargetid)
	{
		// 司令官独自の狙い先探索 ※
		bool b = chrCommander.SearchTopPriorityTarget(out outpos, out outr, out outdist, out outtargetid);

		// だめなら従来の探索方法で探す。
		if (!b)
		{
			b = base.searchTargetPoint(far, ttype, out outpos, out outr, out outdist, out outtargetid);
		}
		return b;
	}

	protected override float AdjustWeakDamageRate(bool isWeakDamage, float weakDamageRate)
	{
		if (NorvaLixManager.Instance != null)
		{
			// A rate of 1.2 and a deck effect of 1.5 give 1.8.
			weakDamageRate *= NorvaLixManager.Instance.GetDeckEffectRate(BriterenDeckEffectData.EffectTypes.WeakDamage, this);
		}
		return weakDamageRate;
	}
}
