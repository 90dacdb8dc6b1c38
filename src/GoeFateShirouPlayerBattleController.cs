/*
 * Replaces the hit, tap and normal skills with a scripted attack sequence run by one coroutine.
 * The sequence locks onto a target, plays a trace skill and a dash, and flies along a
 * GoeITweenSystem path to a point offset past the target. It then fires the tap or normal skill,
 * restores physics, and plays a regenerate skill chosen by skill level. While m_State is not None,
 * Update checks for item pickups and IsSkillInterval reports busy. EndProcess brings state,
 * item-check origin, tween, collider, gravity and model offset back to rest; it runs at the end of
 * the sequence, on retry, and on mode changes while IsRunning is false. Hit stop pauses and
 * resumes the tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using NorvaLix;

public class GoeFateShirouPlayerBattleController : GoeFatePlayerBattleController
{
	/// <summary>
	/// Chosen by GoHitSkill, GoTapSkill or GoNormalSkill; it decides which branch of
	/// StartAttackByShirou runs.
	/// </summary>
	enum AttackType { None = 0, Hit, Tap, Normal, }
	enum State { None = 0, StartAttack }

	[Header("GoeFateShirouPlayerBattleController")]
	[SerializeField] string m_TraceOnSkillName = string.Empty;
	/// <summary>
	/// Indexed by skillLevel - 1, so level 1 uses the first entry.
	/// </summary>
	[SerializeField] List<string> m_RegenerateSkillNames = new List<string>();
	/// <summary>
	/// Sets flight time as distance divided by speed: 20 units at 40 gives 0.5 s.
	/// </summary>
	[SerializeField] float m_MoveSpeed = 40f;
	[SerializeField] float m_MoveTargetHeight;
	[SerializeField] iTween.EaseType m_MoveEaseType = iTween.EaseType.linear;
	/// <summary>
	/// Scaled by the skill scale, with z mirrored when the target lies at lower z than the
	/// character.
	/// </summary>
	[SerializeField] Vector3 m_MoveToOffsetPosition = Vector3.zero;
	[SerializeField] float m_MoveAvatarModelOffsetX = 20f;
	[SerializeField] string m_DashSkillName = string.Empty;
	[SerializeField] float m_WaitTimeAfterDashSkill = 0.27f;
	/// <summary>
	/// Subtracted from the attack skill's end time, and waited again once gravity is back, before
	/// the regenerate skill.
	/// </summary>
	[SerializeField] float m_RollUpAttackEndTime = 0.6f;
	/// <summary>
	/// The attack skill fires this long before the flight tween ends.
	/// </summary>
	[SerializeField] float m_ActionAnimationLength = 0.2f;
	/// <summary>
	/// Applied only when SetKinematic(true) finds gravity was off and IsRunning is true, so the
	/// character starts falling after the kinematic flight.
	/// </summary>
	[SerializeField] Vector3 m_VelocityAfterAttack = new Vector3( 0, -2f, 0 );
	[SerializeField] BriterenPlayerBattleController2.ItemCheckData m_ItemCheckData = new BriterenPlayerBattleController2.ItemCheckData();

	/// <summary>
	/// Stays -1 until a tap or normal request sets it; the Use methods skip the skill when it is
	/// out of range.
	/// </summary>
	int m_UseSkillIndex = -1;
	AttackType m_AttackType;
	State m_State;

	Vector3 m_TargetPosition = Vector3.zero;
	int m_TargetId;

	/// <summary>
	/// Needs Initialize(this) in Start before any Start, Pause or Stop call.
	/// </summary>
	GoeITweenSystem m_ITweenSystem = new GoeITweenSystem();

	protected override void getAssetBundleNames (ArrayList abnames)
	{
		base.getAssetBundleNames (abnames);
		for( int i=0;i<m_RegenerateSkillNames.Count;i++ )
		{
			if( !string.IsNullOrEmpty ( m_RegenerateSkillNames[i] ) )
			{
				abnames.Add ( m_RegenerateSkillNames[i] );
			}
		}
		if( !string.IsNullOrEmpty( m_TraceOnSkillName ) )
		{
			abnames.Add ( m_TraceOnSkillName );
		}
		if( !string.IsNullOrEmpty( m_DashSkillName ) )
		{
			abnames.Add ( m_DashSkillName );
		}
	}

	protected override void Start ()
	{
		base.Start ();
		m_ITweenSystem.Initialize ( this );
	}

	protected override void Update ()
	{
		base.Update ();

		if( m_State != State.None )
		{
			// The old position is passed by ref so it can carry over between frames; it is reset
			// at the start and end of each sequence so checks never sweep from a stale point.
			updateItemHit ( m_ItemCheckData.Mode, m_ItemCheckData.HitRadius, ref m_ItemCheckData.m_OldPosition );
		}
	}

	/// <summary>
	/// Reports no interval only when both the base class and this controller are idle.
	/// </summary>
	public override bool IsSkillInterval()
	{
		if ( !base.IsSkillInterval() && m_State == State.None )
		{
			return false;
		}
		return true;
	}

	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry ();
		EndProcess ();
	}

	public override void GoHitSkill()
	{
		m_AttackType = AttackType.Hit;
		ChangeState ( State.StartAttack );
	}

	public override void GoTapSkill( int index )
	{
		m_AttackType = AttackType.Tap;
		m_UseSkillIndex = index;
		ChangeState ( State.StartAttack );
	}

	public override void GoNormalSkill( int index,bool isMain )
	{
		m_AttackType = AttackType.Normal;
		m_UseSkillIndex = index;
		ChangeState ( State.StartAttack );
	}

	/// <summary>
	/// Only while IsRunning is false: a Dead mode first escapes collision, then the sequence is
	/// torn down.
	/// </summary>
	protected override void battleChangeMode(CharaMode oldmode)
	{
		base.battleChangeMode (oldmode);
		if( !IsRunning () )
		{
			if( nowMode == CharaMode.Dead )
			{
				EscaleCollision();
			}
			EndProcess();
		}
	}

	void StopCoroutines()
	{
		StopCoroutine ( "StartAttackByShirou" );
	}

	/// <summary>
	/// Always stops the running sequence first, so a new request mid-flight restarts from the
	/// beginning without going through EndProcess; State.None starts nothing.
	/// </summary>
	void ChangeState( State state )
	{
		StopCoroutines ();

		m_State = state;
		string methodName = string.Empty;
		switch ( state )
		{
		case State.StartAttack: methodName = "StartAttackByShirou"; break;
		}
		if( !string.IsNullOrEmpty ( methodName ) )
		{
			StartCoroutine ( methodName );
		}
	}

	IEnumerator StartAttackByShirou()
	{
		float waitTime = 0f;

		m_ItemCheckData.Reset ( myTransform.position );

		//-----------------------------------------------------------------------------------
		// 攻撃位置の決定
		//-----------------------------------------------------------------------------------
		if( m_AttackType == AttackType.Hit )
		{
			// The hit path only plays the hit skill and waits its end time; it moves nothing.
			waitTime = UseHitSkill ();
			if( waitTime > 0f )
			{
				yield return StartCoroutine ( m_ITweenSystem.WaitForSeconds ( waitTime ) );
			}
		}
		else if( m_AttackType == AttackType.Tap || m_AttackType == AttackType.Normal )
		{
			if( TargetLock() )
			{
				// Faces the locked target before the trace skill plays.
				FixedTargetLeftRightTransform (m_TargetPosition );

				SetEnableAvatarModelOffset ( true );

				waitTime = UseTraceOnSkill ();
				if( waitTime > 0f )
				{
					yield return StartCoroutine ( m_ITweenSystem.WaitForSeconds ( waitTime ) );
				}

				//----------------------------------------------------------------------------
				// 移動する
				//----------------------------------------------------------------------------
				GoDirectSkill ( m_DashSkillName,true,false);
				// Waits for the dash skill before physics is turned off, so the flight starts
				// after the dash.
				yield return StartCoroutine ( m_ITweenSystem.WaitForSeconds ( m_WaitTimeAfterDashSkill ) );

				// Makes the body kinematic with no collider hits, so the tween alone drives
				// position.
				DisenableGravityAndCollider ();

				Vector3 toPos = m_TargetPosition;

				// Example: offset (0,0,5) at skill scale 2 becomes (0,0,10); if the target's z is
				// below the character's, it becomes (0,0,-10), so the end point always lies past
				// the target along the travel direction.
				var offsetPosition = m_MoveToOffsetPosition * mySkillManager.GetSkillScale();
				if( toPos.z - myTransform.position.z < 0f )
				{
					offsetPosition.z = -offsetPosition.z;
				}
				toPos += offsetPosition;

				// The 0.01 s fallback avoids dividing by zero when already at the point or when
				// speed is not positive.
				float moveTime = 0.01f;
				float distance = Vector3.Distance ( myTransform.position, toPos );
				if( distance > 0f && m_MoveSpeed > 0f )
				{
					moveTime = distance / m_MoveSpeed;
				}

				m_ITweenSystem.Start ( toPos, moveTime ,m_MoveEaseType,m_MoveTargetHeight);
				// Example: a 0.5 s flight with ActionAnimationLength 0.2 waits 0.3 s before firing
				// the attack.
				yield return StartCoroutine ( m_ITweenSystem.WaitForSeconds ( moveTime - m_ActionAnimationLength ) );

				if( m_AttackType == AttackType.Tap )
				{
					waitTime = UseTapSkill ();
				}
				else
				{
					waitTime = UseNormalSkill ();
				}
				// Example: a skill ending at 1.0 with RollUpAttackEndTime 0.6 waits 0.4 s here; a
				// shorter skill causes no wait.
				waitTime -= m_RollUpAttackEndTime;
				if( waitTime > 0f )
				{
					yield return StartCoroutine ( m_ITweenSystem.WaitForSeconds ( waitTime ) );
				}

				// カメラから外れた時に
				EscaleCollision();
			}
			else
			{
				// With no target, the character only fixes its facing, then goes on to the
				// regenerate step.
				FixedLeftRightTransform ();
			}
		}
		// Runs on every path, including the hit and no-target paths where physics was never turned
		// off.
		EnableGravityAndCollider ();
		//-----------------------------------------------------------------------------------
		// リロードスキル
		//-----------------------------------------------------------------------------------
		if( m_RollUpAttackEndTime > 0f )
		{
			yield return StartCoroutine ( m_ITweenSystem.WaitForSeconds ( m_RollUpAttackEndTime ) );
		}

		// Runs on every path, after the roll-up wait, and its end time is waited out before
		// cleanup.
		waitTime = UseRegenerateSkill ();
		if( waitTime > 0f )
		{
			yield return StartCoroutine ( m_ITweenSystem.WaitForSeconds ( waitTime ) );
		}

		EndProcess ();
		yield break;
	}

	/// <summary>
	/// Returns 0 when out of battle, when the list is null, when the index is out of range, or when
	/// no skill component comes back; the camera is adjusted even when the skill is null.
	/// </summary>
	float UseTapSkill()
	{
		float endTime = 0f;
		if( IsBattle() && tapSkillNames != null )
		{
			if( m_UseSkillIndex >= 0 && m_UseSkillIndex < tapSkillNames.Length )
			{
				GoeSkill2 skill = ExecMainAssetPoolSkill ( tapSkillNames[m_UseSkillIndex] );

				//------------------------------------------------
				// タップスキルカメラ調整処理
				//------------------------------------------------
				adjustTapSkillCamera();
				
				if( skill != null )
				{
					endTime = skill.endTime;
				}
			}
		}
		return endTime;
	}
	/// <summary>
	/// Uses normalSkillNames when facing right or when the left list is missing or empty, and
	/// leftNormalSkillNames when facing left.
	/// </summary>
	float UseNormalSkill()
	{
		float endTime = 0f;
		if( IsBattle() )
		{
			string[] baseNames = null;
			if( leftNormalSkillNames != null && leftNormalSkillNames.Length > 0 )
			{
				if( CheckRightDirection () )
				{
					baseNames = normalSkillNames;
				}
				else
				{
					baseNames = leftNormalSkillNames;
				}
			}
			else
			{
				baseNames = normalSkillNames;
			}
			
			if ( baseNames != null )
			{
				if( m_UseSkillIndex >= 0 && m_UseSkillIndex < baseNames.Length )
				{
					GoeSkill2 skill = ExecMainAssetPoolSkill ( baseNames[m_UseSkillIndex] );
					if( skill != null )
					{
						endTime = skill.endTime;
					}
				}
			}
		}
		return endTime;
	}

	float UseTraceOnSkill()
	{
		float endTime = 0f;
		if( IsBattle() )
		{
			GoeSkill2 skill = ExecMainAssetPoolSkill ( m_TraceOnSkillName );
			if( skill != null )
			{
				endTime = skill.endTime;
			}
		}
		return endTime;
	}

	/// <summary>
	/// Skill level 0, or a level above the list count, plays nothing and returns 0.
	/// </summary>
	float UseRegenerateSkill()
	{
		float endTime = 0f;
		if( IsBattle() )
		{
			int index = skillLevel - 1;
			if( index >= 0 && index < m_RegenerateSkillNames.Count )
			{
				GoeSkill2 skill = ExecMainAssetPoolSkill ( m_RegenerateSkillNames[index] );
				if( skill != null )
				{
					endTime = skill.endTime;
				}
			}
		}
		return endTime;
	}

	float UseHitSkill()
	{
		float endTime = 0f;
		if( IsBattle() )
		{
			GoeSkill2 skill = ExecMainAssetPoolSkill ( hitSkillName );
			if( skill != null )
			{
				endTime = skill.endTime;
			}
		}
		return endTime;
	}

	/// <summary>
	/// Stopping the coroutine comes first, so a running sequence cannot undo the restored physics
	/// or model offset afterwards.
	/// </summary>
	void EndProcess()
	{
		ChangeState ( State.None );

		m_ItemCheckData.Reset ( myTransform.position );

		m_ITweenSystem.Stop ();

		if( IsRunning () )
		{
			SetColliderHit(true);
		}
		EnableGravityAndCollider ();
		SetEnableAvatarModelOffset( false );
	}

	/// <summary>
	/// setHookTarget fills m_TargetId and m_TargetPosition directly; the target transform is
	/// discarded.
	/// </summary>
	bool TargetLock()
	{
		Transform taretTrans;

		if( setHookTarget ( false, 0,myTransform.position,null, out m_TargetId,out taretTrans,out m_TargetPosition ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null when there is no skill manager, when no object is spawned, or when the object
	/// lacks GoeSkill2; callers then treat the end time as 0.
	/// </summary>
	GoeSkill2 ExecMainAssetPoolSkill( string skillPath )
	{
		GoeSkill2 returnValue = null;

		if( mySkillManager != null )
		{
			GameObject obj = mySkillManager.ExecMainAssetPoolSkill( GetTopOwnerID(),GetID(),skillPath, GetAtkPower(),GetAtkAttribute(),GetAtkCriticalPower(),GetAtkHitRitu (),0 );
			if( obj != null )
			{
				returnValue = obj.GetComponent<GoeSkill2>();
			}
		}

		return returnValue;
	}

	/// <summary>
	/// true turns physics on (gravity, not kinematic); false clears velocities while the body is
	/// still dynamic, then makes it kinematic with no gravity.
	/// </summary>
	void SetKinematic( bool flag )
	{
		if( myRigidbody != null )
		{
			if( flag )
			{
				bool useGravity = myRigidbody.useGravity;
				myRigidbody.useGravity = true;
				myRigidbody.isKinematic = false;

				if( !useGravity && IsRunning () )
				{
					myRigidbody.velocity = m_VelocityAfterAttack;
				}
			}
			else
			{
				if( !myRigidbody.isKinematic )
				{
					myRigidbody.angularVelocity = Vector3.zero;
					myRigidbody.velocity = Vector3.zero;
				}
				myRigidbody.useGravity = false;
				myRigidbody.isKinematic = true;
			}
		}
	}

	/// <summary>
	/// Collider hits are changed only while IsRunning is true, but the kinematic state changes
	/// either way.
	/// </summary>
	void DisenableGravityAndCollider()
	{
		if( IsRunning () )
		{
			SetColliderHit ( false );
		}
		SetKinematic ( false );
	}

	void EnableGravityAndCollider()
	{
		if( IsRunning () )
		{
			SetColliderHit ( true );
		}
		SetKinematic ( true );
	}

	/// <summary>
	/// Shifts the model by m_MoveAvatarModelOffsetX during the flight and back to 0 in EndProcess;
	/// UpdateOffsetX applies the value.
	/// </summary>
	void SetEnableAvatarModelOffset( bool enable )
	{
		if( myAvatar != null )
		{
			if( enable )
			{
				myAvatar.modelOffsetX = m_MoveAvatarModelOffsetX;
			}
			else
			{
				myAvatar.modelOffsetX = 0f;
			}
			myAvatar.UpdateOffsetX ();
		}
	}

	/// <summary>
	/// Freezes the flight during hit stop; NotifyEndHitStop resumes it.
	/// </summary>
	public override void NotifyStartHitStop ()
	{
		base.NotifyStartHitStop ();

		m_ITweenSystem.Pause ();
	}
	
	public override void NotifyEndHitStop ()
	{
		base.NotifyEndHitStop ();

		m_ITweenSystem.Resume ();
	}

	/// <summary>
	/// No code in this class calls these three; they are reached by name and pass tween values on
	/// to m_ITweenSystem.
	/// </summary>
	void OnUpdatePositionByITweenSystem( float value )
	{
		m_ITweenSystem.UpdatePosition ( value );
	}

	void OnUpdateHeightByITweenSystem( float value )
	{
		m_ITweenSystem.UpdateHeight ( value );
	}
	void OnCompletePositionByITweenSystem()
	{
		m_ITweenSystem.CompletePosition ();
	}
	
	/// <summary>
	/// Hands this character to the NorvaLixManager singleton.
	/// </summary>
	void EscaleCollision()
	{
		NorvaLixManager.Instance.EscaleColisionCharacter ( this );
	}
}
