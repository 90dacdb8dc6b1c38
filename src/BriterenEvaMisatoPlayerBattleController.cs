/*
 * Calls SetMuteki for the length of each tap or normal skill, outside preview mode, and clears it
 * again on retry or destroy.
 */
using UnityEngine;
using System.Collections;

public class BriterenEvaMisatoPlayerBattleController : BriterenPlayerBattleController2 {

	public override void GoTapSkill( int index ) {
		base.GoTapSkill( index );

		StartCoroutine("KeepMutekiWhileSkill");
	}

	public override void GoNormalSkill( int index, bool isMain ) {
		base.GoNormalSkill( index, isMain );

		StartCoroutine("KeepMutekiWhileSkill");
	}


	IEnumerator KeepMutekiWhileSkill() {
		if( !NorvaLixManager.Instance ) {
			yield break;
		}
		if( NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview ) {
			yield break;
		}

		GoeSkill2 skill = mySkillManager.GetRunningSkill();
		if( skill == null ) {
			yield break;
		}

		// 操作性を損なわないように、スキルを使用している間だけ無敵にしています
		SetMuteki( true );
		disableOutCheck = true;

		// The hold time is the running skill's endTime, counted only outside hit stop.
		float duration = skill.endTime;

		yield return WaitTime( duration );

		SetMuteki( false );

		// disableOutCheck stays on while the manager reports damage invalidated by the auto NPC
		// for this unit.
		if( !NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC( this ) ) {
			disableOutCheck = false;
		}
	}


	/// <summary>
	/// Hit stop frames do not count, so 2 s with a 0.5 s hit stop inside lasts about 2.5 s.
	/// </summary>
	public IEnumerator WaitTime( float time ) {
		while( time > 0f ) {
			yield return new WaitForEndOfFrame();
			if( !mySkillManager.IsHitStop() ) {
				time -= Time.deltaTime;
			}
		}
	}


	/// <summary>
	/// Undoes KeepMutekiWhileSkill at once, even mid-skill.
	/// </summary>
	void Init() {
		if( !NorvaLixManager.Instance ) {
			return;
		}

		if( NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview ) {
			return;
		}

		SetMuteki( false );

		disableOutCheck = false;

		StopCoroutine("KeepMutekiWhileSkill");
	}


	public override void NotifyBattleRetry() {
		base.NotifyBattleRetry();

		Init();
	}


	public override void NotifyBattleDestroy() {
		base.NotifyBattleDestroy();

		Init();
	}
}
