/*
 * Replaces tap and normal skills with a coroutine that chains index + 1 hits, each aimed at the
 * next running target from a cached list sorted by distance, then plays a configured end skill.
 * While the chain runs, waitForSkillFinish blocks further skill and tap input and gravity is off;
 * FinishSkill restores both and clears the target list and last target. Death, leaving the field,
 * retry and battle destroy stop the coroutine by name and then run FinishSkill. The end skill's
 * name is also added to the asset bundle list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeMorgianaPlayerBattleController : GoeMagiPlayerBattleController
{
	/// <summary>
	/// Running targets in sorted order, rebuilt by UpdateTargetList when CheckNeedFotListUpdate
	/// asks for it.
	/// </summary>
	private List<NorvaLixController2> skillTargetList = new List<NorvaLixController2>(125);

	[Header("GoeMorgianaPlayerBattleController")]
	[SerializeField]
	private string endSkillName = string.Empty;

	/// <summary>
	/// ID of the most recently picked target; 0 means none, and the comparer sorts this ID to the
	/// end so a rebuilt list prefers another target.
	/// </summary>
	private int lastTargetID;

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		abnames.Add(endSkillName);
	}

	public override void SetDeadMode()
	{
		base.SetDeadMode();
		StopAttackSkill();
	}

	public override void GoTapSkill(int index)
	{
		// Started by name so StopAttackSkill can stop it with StopCoroutine("ExecSkillAction").
		StartCoroutine("ExecSkillAction", index);
	}

	public override void GoNormalSkill(int index, bool isMain)
	{
		StartCoroutine("ExecSkillAction", index);
	}

	public override bool IsSkillInterval()
	{
		if (waitForSkillFinish)
		{
			return true;
		}
		return base.IsSkillInterval();
	}

	protected override bool IsTapSkillInterval()
	{
		return waitForSkillFinish;
	}

	private IEnumerator ExecSkillAction(int index)
	{
		waitForSkillFinish = true;
		myRigidbody.useGravity = false;
		if (NorvaLixManager.Instance.IsSkillPreView())
		{
			SetDirMode(NorvaLix.DirMode.Free, true);
		}
		// Index 0 gives one hit and index 2 gives three; a target ID of 0 leaves the loop early
		// and goes straight to the end skill.
		for (int i = 0; i < index + 1; i++)
		{
			int targetID = GetTargetID(i);
			if (targetID == 0)
			{
				break;
			}
			SetEnemyTargetData(targetID);
			FixedTargetLeftRightTransform(targetPos);
			if (nowMode == NorvaLix.CharaMode.TapSkill)
			{
				base.GoTapSkill(index);
			}
			else
			{
				base.GoNormalSkill(index, true);
			}
			GoeSkill2 skill = mySkillManager.GetRunningSkill();
			if (skill == null)
			{
				// Without a running skill the chain stops here and restores gravity and skill input.
				FinishSkill();
				yield break;
			}
			// Waits the hit's endTime, with hit-stop frames not counted.
			yield return StartCoroutine("WaitTime", skill.endTime);
		}
		GameObject skillObj = GoDirectSkill(endSkillName, true, false);
		GoeSkill2 endSkill = skillObj.GetComponent<GoeSkill2>();
		if (endSkill == null)
		{
			yield break;
		}
		yield return StartCoroutine("WaitTime", endSkill.endTime);
		FinishSkill();
	}

	protected IEnumerator WaitTime(float time)
	{
		// Counts down only on frames without hit stop; a time of zero or less finishes at once.
		// Example: 0.5 at 60 fps takes about 30 frames plus any hit-stop frames.
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!mySkillManager.IsHitStop())
			{
				time -= Time.deltaTime;
			}
		}
	}

	private void FinishSkill()
	{
		skillTargetList.Clear();
		lastTargetID = 0;
		myRigidbody.useGravity = true;
		waitForSkillFinish = false;
	}

	private void StopAttackSkill()
	{
		StopCoroutine("ExecSkillAction");
		FinishSkill();
	}

	/// <summary>
	/// Example with 3 listed targets: index 4 wraps to 1, then the scan moves forward to the first
	/// running entry; if none runs from there to the end, 0 is returned without wrapping again.
	/// </summary>
	private int GetTargetID(int index)
	{
		if (CheckNeedFotListUpdate(index))
		{
			UpdateTargetList();
		}
		if (skillTargetList.Count == 0)
		{
			return 0;
		}
		if (index >= skillTargetList.Count)
		{
			index = Mathf.Min(index % skillTargetList.Count, skillTargetList.Count - 1);
		}
		NorvaLixController2 norvaLixController = null;
		for (; index < skillTargetList.Count; index++)
		{
			norvaLixController = skillTargetList[index];
			if (norvaLixController != null && norvaLixController.IsRunning())
			{
				break;
			}
		}
		if (norvaLixController == null || index >= skillTargetList.Count)
		{
			return 0;
		}
		lastTargetID = norvaLixController.GetID();
		return norvaLixController.GetID();
	}

	private bool CheckNeedFotListUpdate(int index)
	{
		if (skillTargetList == null || skillTargetList.Count == 0)
		{
			return true;
		}
		// Example: with 3 cached targets, hit index 3 rebuilds the list before wrapping.
		if (index == skillTargetList.Count)
		{
			return true;
		}
		bool noneRunning = true;
		for (int i = 0; i < skillTargetList.Count; i++)
		{
			if (!(skillTargetList[i] == null) && skillTargetList[i].IsRunning())
			{
				noneRunning = false;
				break;
			}
		}
		if (noneRunning)
		{
			return true;
		}
		return false;
	}

	private void UpdateTargetList()
	{
		ArrayList units;
		// Coins become targets only while coin search is on and no enemy is alive.
		if (NorvaLixManager.Instance.CheckCoinSearch() && NorvaLixManager.Instance.CheckAliveEnemyCount() == 0)
		{
			units = NorvaLixManager.Instance.coinUnits;
		}
		else
		{
			units = NorvaLixManager.Instance.enemyUnits;
		}
		skillTargetList.Clear();
		for (int i = 0; i < units.Count; i++)
		{
			NorvaLixController2 norvaLixController = units[i] as NorvaLixController2;
			if (!(norvaLixController == null) && norvaLixController.IsRunning())
			{
				skillTargetList.Add(norvaLixController);
			}
		}
		skillTargetList.Sort(DistanceComparer);
	}

	/// <summary>
	/// Orders null entries, non-coin units not in battle, and the last target after the rest, then
	/// nearer first by distance with x zeroed. The difference is scaled by 100 and truncated, so
	/// gaps under 0.01 compare equal; example: 2.5 against 1.2 gives 130, placing the second unit
	/// first.
	/// </summary>
	private int DistanceComparer(NorvaLixController2 bcX, NorvaLixController2 bcY)
	{
		if (bcX == null && bcY == null)
		{
			return 0;
		}
		if (bcX == null)
		{
			return 9999;
		}
		if (bcY == null)
		{
			return -9999;
		}
		if (bcX.GetID() == bcY.GetID())
		{
			return 0;
		}
		if (bcX.myUnitType != NorvaLix.UnitType.Coin && !bcX.IsBattle())
		{
			return 9999;
		}
		if (bcY.myUnitType != NorvaLix.UnitType.Coin && !bcY.IsBattle())
		{
			return -9999;
		}
		if (bcX.GetID() == lastTargetID)
		{
			return 9999;
		}
		if (bcY.GetID() == lastTargetID)
		{
			return -9999;
		}
		Vector3 targetPoint = GetTargetPoint();
		targetPoint.x = 0f;
		Vector3 targetPointX = bcX.GetTargetPoint();
		targetPointX.x = 0f;
		float distanceX = Vector3.Distance(targetPoint, targetPointX);
		Vector3 targetPointY = bcY.GetTargetPoint();
		targetPointY.x = 0f;
		float distanceY = Vector3.Distance(targetPoint, targetPointY);
		int result = (int)((distanceX - distanceY) * 100f);
		return result;
	}

	public override void SetOutMode(bool deadHeart = true)
	{
		base.SetOutMode(deadHeart);
		StopAttackSkill();
	}

	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry();
		StopAttackSkill();
	}

	public override void NotifyBattleDestroy()
	{
		base.NotifyBattleDestroy();
		StopAttackSkill();
	}
}
