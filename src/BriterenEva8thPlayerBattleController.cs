/*
 * Keeps a player unit centered on x while its skills run. A normal skill also suspends gravity and
 * collisions, while a tap skill only recenters and gives up after tapEndTime seconds. Each
 * coroutine polls until the skill ends or the unit wins, then ResetAdjust restores everything.
 * Wave start calls it too.
 */
using UnityEngine;
using System.Collections;

public class BriterenEva8thPlayerBattleController : BriterenEvaPlayerBattleController {

	[SerializeField]
	float tapEndTime = 5.60f;


	protected override void Init() {
		base.Init();
	}


	protected override void InitEveryWave() {
		base.InitEveryWave();

		ResetAdjust();
	}


	public override void GoNormalSkill(int index, bool isMain) {
		base.GoNormalSkill( index, isMain );

		StartCoroutine("AdjustBodyWhileNormalSkill");
	}


	IEnumerator AdjustBodyWhileNormalSkill() {
		StartAdjust( true );

		while( mySkillManager.CheckSkillRun() ) {
			if( nowMode == NorvaLix.CharaMode.Win ) {
				break;
			}

			yield return new WaitForEndOfFrame();
		}

		ResetAdjust();
	}


	/// <summary>
	/// With isNormal set, velocity is cleared only on a non-kinematic body.
	/// </summary>
	void StartAdjust( bool isNormal = false ) {
		AdjustBodyPositionX();

		if( isNormal ) {
			SetColliderHit( false );

			myRigidbody.useGravity = false;

			if (!myRigidbody.isKinematic)
			{
				myRigidbody.velocity = Vector3.zero;
				myRigidbody.angularVelocity = Vector3.zero;
			}
		}
	}


	void ResetAdjust() {
		ResetBodyPositionX();

		myRigidbody.useGravity = true;

		// Collisions return only while the unit is running on the field.
		if( IsRunning() && IsField() ) {
			SetColliderHit( true );
		}
	}


	public override void GoTapSkill(int index) {
		base.GoTapSkill (index);

		StartCoroutine("AdjustBodyWhileTapSkill");
	}


	IEnumerator AdjustBodyWhileTapSkill() {
		StartAdjust();

		float breakTime = Time.time + tapEndTime;
		while( mySkillManager.CheckSkillRun() ) {
			if( nowMode == NorvaLix.CharaMode.Win ) {
				break;
			}
			if( Time.time > breakTime ) {
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		ResetAdjust();
	}
}
