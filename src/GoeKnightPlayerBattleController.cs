/*
 * Drives a player character's step skill: depending on how far the current target lies along z, it
 * launches a forward jump, steps back, or does nothing. GoStepSkill cancels any running step or
 * jump and starts ExecStepSkill. ExecStepSkill measures the distance into targetZDist and, when
 * the target is far enough, runs ExecJump. ExecJump moves the character through two named iTween
 * value tweens whose callbacks write z and y directly, turns gravity off for the rise, and then
 * polls for overlaps until a time limit. EndJump restores gravity, stops both tweens and stops the
 * running skill, and is guarded by isJumping so repeated calls do no extra work.
 */
using System.Collections;
using UnityEngine;
using System;

[ExecuteInEditMode]
public class GoeKnightPlayerBattleController : GoeEvolvedPlayerBattleController
{
	[NonSerialized]
	private	const	string	COROUTINE_ExecStepSkill		= "ExecStepSkill";
	[NonSerialized]
	private	const	string	COROUTINE_ExecJump			= "ExecJump";

	[NonSerialized]
	private	const	string	TWEEN_H							= "tween_H";
	[NonSerialized]
	private	const	string	TWEEN_V							= "tween_V";

	[NonSerialized]
	private	float			targetZDist						= 0f;
	[NonSerialized]
	bool	isJumping = false;

	[HideInInspector]
	public float maxJumpHeight		= 5f;									// 最大のジャンプ高
	[HideInInspector]
	public float maxJumpDistance	= 10f;									// 最大のジャンプ距離

	[HideInInspector]
	public float jumpStartTime		= 0.3f;									// ジャンプ開始時間
	[HideInInspector]
	public float jumpSpeed = 10.0f;										// ジャンプの移動速度
	[HideInInspector]
	public float jumpTime = 2.0f;											// ジャンプが終了するまでの時間
	[HideInInspector]
	public float riseSpeed = 10.0f;										// 上昇する速度
	[HideInInspector]
	public float riseTime = 0.5f;											// 上昇する時間
	[HideInInspector]
	public iTween.EaseType horizonEase		= iTween.EaseType.easeOutQuad;	// 水平時のEase
	[HideInInspector]
	public iTween.EaseType verticalEase		= iTween.EaseType.easeOutQuad;	// 垂直時のEase
	[HideInInspector]
	public float topTime			= 0.5f;									// 最高点に居る時間
	[HideInInspector]
	public float stepLength			= 2.5f;									// 一距離のdiff
	private	float frontAdjust		= 3f;									// 敵に向かう最終位置の距離
	public	float	minJumpRate				= 0.2f;									// 精密なジャンプ
	private float rayLength			= 1f;
	private	float jumpEndLimit		= 5.0f;									// ジャンプ出来る時間は5秒まで

	private string nameTweenHorizon
	{
		get{ return TWEEN_H; }
	}

	private string nameTweenVertical
	{
		get{ return TWEEN_V; }
	}

	public void SetParamFromInspector(float height, float distance)
	{
		maxJumpHeight = height;
		maxJumpDistance = distance;
	}

	/// <summary>
	/// 一歩進むスキル実行.
	/// </summary>
	public override void GoStepSkill()
	{
		// Stopping by name first keeps only one step and one jump coroutine running when the skill
		// is triggered again mid-step.
		StopCoroutine(COROUTINE_ExecStepSkill);
		StopCoroutine(COROUTINE_ExecJump);
		// A coroutine stopped by name doesn't run the rest of its body, so the tweens and disabled
		// gravity of an interrupted jump are undone here by hand.
		if( isJumping )
		{
			isJumping = false;
			iTween.StopByName(myGameObject, nameTweenHorizon);
			iTween.StopByName(myGameObject, nameTweenVertical);
			myRigidbody.useGravity = true;
		}
		StartCoroutine(COROUTINE_ExecStepSkill);
	}


	/// <summary>
	/// 一歩進むスキル実行.
	/// </summary>
	private IEnumerator ExecStepSkill()
	{
		if( !isTargetPos )
		{
			yield break;
		}

		float scl = mySkillManager.GetSkillScale();

		//敵の方向調整
		int index = (int)nowEnemySearchMode;

		// The current search mode indexes the search boxes; a mode out of range or a missing box
		// leaves the skill without any movement.
		if( enemySeartchBoxs != null && index < enemySeartchBoxs.Length && index >= 0 )
		{
			BriterenEnemySearchBox es = enemySeartchBoxs[index];

			if( es )
			{
				//平面上での敵キャラとの距離
				Vector3	flatEnemyPos	= targetPos;
						// Copying x and y from this character leaves only the z difference, so the
						// distance below is measured along z.
						flatEnemyPos.x	= myTransform.position.x;
						flatEnemyPos.y	= myTransform.position.y;
				//平面上の距離
				targetZDist	= Vector3.Distance(myTransform.position, flatEnemyPos);

				// Takes off the target's radius and floors the result at 0, e.g. 7 units to a
				// target of radius 1 gives z = 6.
				float	z	= Mathf.Max(targetZDist-targetR, 0);

				// Both thresholds scale with the skill scale, and a search length under 0.01
				// disables its branch; a z between the two thresholds does nothing.
				if( z >= (es.maxSearchLength * scl) && es.maxSearchLength >=0.01f )
				{
					// Waits for the whole jump to finish; a later GoStepSkill call stops the
					// jump coroutine by name as well.
					yield return StartCoroutine(COROUTINE_ExecJump, z);
				}
				else if( z <= (es.minSearchLength * scl) && es.minSearchLength >= 0.01f )
				{
					GoBackStepSkill();//通常の背面ステップへ
					yield break;
				}
			}
		}
	}


	private IEnumerator ExecJump(float targetDist)
	{

		//カメラの移動速度をキャラクターに合わせる
		adjustCameraCharacter(0.3f, 0.3f);

		GoForwardStepSkill();

		// ステップ後にスキルが終了し
		yield return new WaitForSeconds(jumpStartTime);

		// Gravity is off while the tweens lift the character and back on once riseTime has passed,
		// so the descent is left to physics.
		myRigidbody.useGravity = false;

		Vector3	startPos	= myTransform.position;
		Vector3	nowPos		= myTransform.position;
		Vector3	endPos		= startPos;

		// The remaining gap once the target radius, the forward step and the final front offset
		// are taken off.
		float	tDist		= targetZDist - (targetR + stepLength + frontAdjust);

		// rate scales distance, height and duration together, clamped to [minJumpRate, 1]. With
		// the defaults, targetZDist 20 and targetR 1 give tDist 13.5, rate 1, a 10 unit move, a 5
		// unit rise and time max(2, 1) = 2; targetZDist 8 gives tDist 1.5, rate 0.2, a 2 unit
		// move, a 1 unit rise and time max(0.4, 1) = 1.
		float	rate		= Mathf.Clamp( tDist/maxJumpDistance, minJumpRate, 1.0f );
		// Only z moves, in the sign of the facing's z component.
		endPos.z			+= (maxJumpDistance * rate) * myTransform.forward.z;
		float	topHeight	= startPos.y + (maxJumpHeight * rate);
		float	realJumpTime	= Mathf.Max(jumpTime * rate, riseTime*2f);

		isJumping = true;

		//Horizon
		Hashtable config = new Hashtable();
		config.Add("name", nameTweenHorizon);
		config.Add("from", startPos.z);
		config.Add("to", endPos.z);
		config.Add ("onupdate","UpdateJumpHorizontal");
 		config.Add ("time", realJumpTime);
		config.Add ("easetype",horizonEase);
        iTween.ValueTo(gameObject,config);

		//Vertical
		config.Clear();
		config.Add("name", nameTweenVertical);
		config.Add("from", startPos.y);
		config.Add("to", topHeight);
		config.Add ("onupdate","UpdateJumpVertical");
		config.Add ("time",riseTime);
		config.Add ("easetype",verticalEase);
        iTween.ValueTo(gameObject,config);

		Vector3		oldPos		= Vector3.zero;

		// Both deadlines are taken after the tweens start, and the overall limit covers both rise
		// and fall.
		float		endTime		= Time.time + jumpEndLimit;
		float		riseEndTime	= Time.time + riseTime;

		while( riseEndTime > Time.time)
		{
			// oldPos keeps the last frame's position so a later overlap can be undone to it.
			yield return new WaitForEndOfFrame();
			oldPos = myTransform.position;
		}

		myRigidbody.useGravity = true;
		

		while( endTime > Time.time )
		{
			yield return new WaitForEndOfFrame();

			// On overlapping a solid collider, the character snaps back to the previous frame's
			// position and the jump ends early.
			if( IsInCollider() )
			{
				myTransform.position = oldPos;
				break;
			}

			oldPos = myTransform.position;
		}

		// Reached either on an overlap or once jumpEndLimit seconds have passed.
		EndJump();
	}

	private void UpdateJumpHorizontal(float length)
	{
		// Called each frame by the horizontal tween; only z is replaced.
		Vector3 pos = myTransform.position;
		pos.z = length;

		// Ray判定
		int mask			= (1 << 0) | (1 << 14) | (1 << 28) | (1 << 30);
		// A hit from the forward ray ends the jump, which also stops both tweens.
		if( RayToForward(myAvatar.GetScale(), mask) )
		{
			EndJump();
		}

		myTransform.position = pos;
	}

	private bool IsInCollider()
	{
		int		mask			= (1 << 0) | (1 << 14) | (1 << 28) | (1 << 30);
		bool	ret				= false;
		// The sphere is tested at x = 0 with the avatar's scale as its radius. Null entries and
		// trigger colliders are skipped, so only a solid collider counts as an overlap.
		Vector3	pos				= myTransform.position;
				pos.x			= 0f;
		Collider[]	colliders	= Physics.OverlapSphere(pos, myAvatar.GetScale(), mask);

		for(int i=0; i<colliders.Length; i++)
		{
			if(colliders[i] == null)
			{
				continue;
			}

			if(colliders[i].isTrigger)
			{
				continue;
			}

			ret = true;
			break;
		}


		return ret;
	}

	private void UpdateJumpVertical(float height)
	{
		Vector3 pos = myTransform.position;
		pos.y = height;
		myTransform.position = pos;
	}

	private void EndJump()
	{
		// Gravity is restored even when the jump has already ended, so calling this always leaves
		// gravity on.
		myRigidbody.useGravity = true;

		if(!isJumping)
		{
			// 既に終了済み
			return;
		}

		isJumping = false;

		iTween.StopByName(myGameObject, nameTweenHorizon);
		iTween.StopByName(myGameObject, nameTweenVertical);

		//ジャンプ中はアニメコールバックに飛べないので喰らってしまうのでここで判定
		GoeSkill2 skill = mySkillManager.GetRunningSkill();

		if( skill != null )
		{
			StopSkill(skill.name);
		}
	}

	protected void adjustCameraCharacter(float customMoveHokanTime=0.3f, float customDistHokanTime=0.3f )
	{
		NorvaLixManager	bm	= NorvaLixManager.Instance;
		// The camera follow is only set when the manager exists and is in Game battle mode.
		if(bm == null)
		{
			return;
		}

		if(bm.battleMode != NorvaLixManager.BattleMode.Game)
		{
			return;
		}

		bm.GetCameraScr().SetAutoCameraToCharacterLock(
				myGameObject,																//追跡対象
				5.0f,																		//最大速度
				customMoveHokanTime,														//追跡対象への移動時間
				customDistHokanTime,														//追跡対象までの距離
				false,																		//追跡対象に固定する
				0f,																			//メインカメラとの距離
				false,																		//メインカメラとの固定
				false,																		//カメラのはみ出し無し
				Goe2DCameraController.EndLimitMode.None										//戻さない、くっつけて終了
			);
	}

	private bool IsJumpStopped(Vector3 oldPos)
	{
		if(oldPos == myTransform.position)
		{
			return true;
		}

		return false;
	}


	#region implemented abstract members of NorvaLixController2

	public override void NotifyStartHitStop ()
	{
		// Pausing the iTweens freezes the jump during hit stop, while the coroutine's Time.time
		// deadlines keep counting.
		iTween.Pause(myGameObject);
	}

	public override void NotifyEndHitStop ()
	{
		iTween.Resume(myGameObject);

	}

	#endregion

	#region implemented abstract members of GoeEvolvedPlayerBattleController

	public override void NotifyBattleRetry ()
	{
		// Retry, continue and destroy each end any jump after the base handling, restoring gravity
		// and stopping the tweens.
		base.NotifyBattleRetry ();

		EndJump();
	}

	public override void NotifyBattleContinue (bool powerUpFlag)
	{
		base.NotifyBattleContinue (powerUpFlag);

		EndJump();
	}

	public override void NotifyBattleDestroy ()
	{
		base.NotifyBattleDestroy ();

		EndJump();
	}

	#endregion
}
