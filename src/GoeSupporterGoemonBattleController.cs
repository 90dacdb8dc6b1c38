/*
 * Runs an extra skill, named by killedSkillName and added to the base class's asset bundle list,
 * when death damage is reported. A coroutine fires the skill and then waits until the running
 * skill ends or changes, or five seconds pass, while isKilling blocks overlapping runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeSupporterGoemonBattleController:BriterenSupporterBattleController2
{
	[HideInInspector]
	public string killedSkillName;

	private bool	isKilling = false;

	//=============================================================================
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		// 固有
		abnames.Add(killedSkillName);
	}

	//=============================================================================
	// 死亡ダメージ時の処理
	//-----------------------------------------------------------------------------
	public void NotifyExecDeathDamage()
	{
		if( isKilling )
		{
			return;
		}

		StartCoroutine(ExecKilledSkill());
	}


	//-----------------------------------------------------------------------------
	private IEnumerator ExecKilledSkill()
	{
		// すでに実行中だったら何もしない
		if( isKilling )
		{
			yield break;
		}

		// スキル実行
		isKilling = true;

		// The running skill is read right after this call so that its ID can be compared on later
		// frames.
		goSkill(killedSkillName, true);

		// 死亡スキルの取得
		GoeSkill2	sk = mySkillManager.GetRunningSkill();
		if( sk == null )
		{
			yield break;
		}
		
		// 死亡スキルが終わるまで待つ
		float	limitTime = Time.time + 5.0f;
		while( Time.time < limitTime )
		{
			yield return new WaitForEndOfFrame();

			GoeSkill2	newSk = mySkillManager.GetRunningSkill();
			// A different ID means another skill has taken over, and that also ends the wait.
			if( newSk == null || sk.GetID() != newSk.GetID())
			{
				break;
			}
		}

		isKilling = false;
	}
}
