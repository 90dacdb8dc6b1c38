/*
 * Drives a player unit whose normal and tap skills end in a scripted jump kick. Each entry point
 * first locks physics and records the start position, then hands off to the GoKickSkill coroutine,
 * which aims at the current target, arcs up, dives onto it and arcs back to a landing spot.
 * tweenSys moves the body, and kickState tracks the phase. Any state other than None makes
 * IsSkillInterval report busy and makes Update run item hit checks. StopKick aborts every kick
 * coroutine and the tween, while EndKick restores gravity, facing and collisions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BriterenEva2ndPlayerBattleController : BriterenEvaPlayerBattleController {

	private enum KickState {
		None = 0,
		Waiting,
		Jump,
		Kick,
		End,
	};

	public string endKickSkillName;
	/// <summary>
	/// Phase of the current kick. None means idle, and every other value counts as a skill in
	/// progress.
	/// </summary>
	KickState kickState;

	/// <summary>
	/// ============================================================
	/// 
	/// Inspector表示用変数
	/// 
	/// ============================================================
	/// </summary>

	// バックジャンプ関連設定

	[Header( "バックジャンプ関連設定" )]
	public float backJumpStartTime = 0.2f,
		backJumpTime = 0.5f;
	public Vector3 backJumpOffset = new Vector3( 0f, 10f, 5f );
	public iTween.EaseType backJumpEase = iTween.EaseType.linear;

	// ジャンプキック関連設定

	[Header( "ジャンプキック関連設定" )]
	public float kickRange = 10f;
	public float[] kickRangeByLevel = new float[5] { 5f, 5f, 10f, 10f, 15f };
	public string[] kickSkillNames = new string[5];

	[SerializeField]
	float readyWaitTime = 0.519f;
	[SerializeField]
	float jumpHeight = 15f;
	[SerializeField]
	float jumpTime = 1.2f;
	[SerializeField]
	float jumpWaitTime = 1f;
	[SerializeField]
	iTween.EaseType jumpEase = iTween.EaseType.linear;
	[SerializeField]
	float kickTime = 0.1f;
	[SerializeField]
	iTween.EaseType kickEase = iTween.EaseType.easeInQuart;
	[SerializeField]
	float endWaitTime = 0.2f;
	[SerializeField]
	float endJumpTime = 0.75f;
	[SerializeField]
	float endJumpHeight = 8f;
	[SerializeField]
	iTween.EaseType endKickEase = iTween.EaseType.linear;

	[SerializeField]
	Vector3 adjustPosition = new Vector3( 0f, 6f, -6f );

	/// <summary>
	/// A target whose popEnemyID is listed here is aimed at through GetTargetPoint rather than its
	/// nearest weak point.
	/// </summary>
	[SerializeField]
	List<int> invalidWeakPointEnemyIDList = new List<int> {
		8040, 8041, 8042, 8043,
		8540, 8541,
		108040, 108041, 108042, 108043,
		167040, 167042,
		622040, 622041, 622043, 622044
	};


	// サンダースピア関連設定

	[SerializeField]
	[Header( "サンダースピア関連設定" )]
	string[] thunderSpearSkillNames = new string[5];

	// 着地設定

	[Header( "着地設定" )]
	public Vector3 landingSearchPos = new Vector3( 0f, 5f, -20f );
	/// <summary>
	/// landingSearchPos, landingSearchHeight and the two values of landingSearchWidth are passed to
	/// CalcLandingPosition as its origin, height and width bounds.
	/// </summary>
	public float landingSearchHeight = 100f;
	public Vector2 landingSearchWidth = new Vector2( -7f, 3f );


	/// <summary>
	/// ============================================================
	/// 
	/// Inspector表示用変数
	/// 
	/// ============================================================
	/// </summary>


	Vector3 beforeSkillPosition = Vector3.zero;
	/// <summary>
	/// Item hit settings that Update reads on every frame while a kick is in any phase.
	/// </summary>
	public BriterenPlayerBattleController2.ItemCheckData itemCheckData = new BriterenPlayerBattleController2.ItemCheckData();
	/// <summary>
	/// Current kick destination. GetKickTargetPosition returns Vector3.zero to mean there is no
	/// usable target.
	/// </summary>
	Vector3 kickPos = Vector3.zero;

	/// <summary>
	/// Moves this unit for the back jump, the kick arcs and the return. It is paused and resumed
	/// around hit stops.
	/// </summary>
	GoeITweenSystem tweenSys = new GoeITweenSystem();



	/// <summary>
	/// Kick skill names and the end kick name are always added. Thunder spear names are added only
	/// when non-empty.
	/// </summary>
	protected override void getAssetBundleNames( ArrayList abnames ) {
		base.getAssetBundleNames( abnames );

		foreach( var skillName in kickSkillNames ) {
			abnames.Add( skillName );
		}
		abnames.Add( endKickSkillName );

		for( int i = 0; i < thunderSpearSkillNames.Length; i++ ) {
			if( !string.IsNullOrEmpty( thunderSpearSkillNames[i] ) ) {
				abnames.Add( thunderSpearSkillNames[i] );
			}
		}
	}


	protected override void Start() {
		base.Start();

		tweenSys.Initialize( this );
	}


	protected override void Update() {
		base.Update();

		if( kickState != KickState.None ) {
			updateItemHit( itemCheckData.Mode, itemCheckData.HitRadius, ref itemCheckData.m_OldPosition );
		}
	}


	protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
		base.battleChangeMode( oldmode );

		// Leaving the field or entering Win mid-kick aborts the kick, so gravity and collisions
		// are restored.
		if( !IsField() || nowMode == NorvaLix.CharaMode.Win ) {
			if( kickState != KickState.None ) {
				StopKick();
			}
		}
	}


	protected override void InitEveryWave() {
		base.InitEveryWave();

		// Wave start drops any pending kick coroutine and restores physics through EndKick. Unlike
		// StopKick, this leaves the running skill and the tween alone.
		StopCoroutine( "WaitForTapCommonSKill" );
		StopCoroutine( "GoBackJump" );
		StopCoroutine( "WaitForLanding" );
		StopCoroutine( "GoKickSkill" );
		EndKick();
	}



	/// <summary>
	/// StartSkill runs before the base tap skill, so gravity and collisions are already off when
	/// that skill begins.
	/// </summary>
	public override void GoTapSkill( int index ) {
		StartSkill();
		base.GoTapSkill( index );

		StartCoroutine( "WaitForTapCommonSKill" );
	}

	IEnumerator WaitForTapCommonSKill() {
		while( ViewingCutIn || mySkillManager.IsHitStop() || mySkillManager.CheckSkillRun() ) {
			yield return new WaitForEndOfFrame();
		}

		// Skill level maps to a kick index. For example, level 3 gives index 2 and a range of 10
		// from kickRangeByLevel. Levels above 5 use index 4, and levels below 1 use index 0.
		StartCoroutine( "GoKickSkill", Mathf.Clamp( skillLevel - 1, 0, 4 ) );
	}


	protected override IEnumerator WaitForLanding() {
		yield return StartCoroutine( base.WaitForLanding() );

		StartCoroutine( "GoKickSkill", Mathf.Clamp( skillLevel - 1, 0, 4 ) );
	}


	/// <summary>
	/// Records where the skill began. GoKickSkill falls back to this spot when no landing position
	/// is found.
	/// </summary>
	void StartSkill() {
		InitForKick();

		kickState = KickState.Waiting;
		beforeSkillPosition = myTransform.position;
	}


	public override bool IsSkillInterval() {
		switch( kickState ) {
		case KickState.Waiting:	return true;
		case KickState.Jump:	return true;
		case KickState.Kick:	return true;
		case KickState.End:		return true;
		default:				return base.IsSkillInterval();
		}
	}


	public override void GoNormalSkill(int index, bool isMain) {
		StartSkill();

		StartCoroutine( "GoBackJump", index );
	}

	IEnumerator GoBackJump(int index) {
		// Plays the cut-in skill, then waits for it and any hit stop to end before the normal
		// skill and the back jump start.
		goSkill( attackCutInSkillName );

		while( mySkillManager.CheckSkillRun() ) {
			yield return new WaitForEndOfFrame();
		}

		while( mySkillManager.IsHitStop() ) {
			yield return new WaitForEndOfFrame();
		}

		goSkill( normalSkillNames[index] );

		yield return StartCoroutine( WaitTime( backJumpStartTime ) );

		Vector3 offset = backJumpOffset;
		// Facing left mirrors the jump along z. For example, offset (0,10,5) becomes (0,10,-5).
		if( !CheckRightDirection() ) {
			offset.z *= -1f;
		}

		Vector3 backJumpPos = myTransform.position + offset;
		tweenSys.Start( backJumpPos, backJumpTime, backJumpEase );

		yield return new WaitForEndOfFrame();

		StartCoroutine("GoKickSkill", index );
	}



	public void TestKickSkill() {
		StartCoroutine("GoKickSkill", Mathf.Clamp( skillLevel - 1, 0, 4 ) );
	}


	/// <summary>
	/// Hands the body to tween control: gravity off, velocity cleared only on a non-kinematic body,
	/// collisions off and free facing. EndKick undoes each of these.
	/// </summary>
	void InitForKick() {
		myRigidbody.useGravity = false;
		if (!myRigidbody.isKinematic)
		{
			myRigidbody.velocity = Vector3.zero;
			myRigidbody.angularVelocity = Vector3.zero;
		}
		SetColliderHit( false );

		SetDirMode( NorvaLix.DirMode.Free, true );
	}


	IEnumerator GoKickSkill( int index ) {
		kickState = KickState.Waiting;

		while( mySkillManager.CheckSkillRun() ) {
			yield return new WaitForEndOfFrame();
		}

		// With no target id, the kick is abandoned before any movement.
		if( targetId == 0 ) {
			StopSkillAnimation( false );
			StopKick();
			yield break;
		}

		InitForKick();

		// ここからキック系スキル
		AdjustBodyPositionX();

		Vector3 startPos = myTransform.position;

		goSkill( GetFinishSkillName(index) );

		yield return StartCoroutine( WaitTime( readyWaitTime ) );

		// If the target is gone or no longer running after the ready wait, a new search runs. The
		// new target is used only if it is running.
		NorvaLixController2 kickTargetBC = GoeSkillPoolManager.Instance.GetBattleController(targetId);

		if( kickTargetBC == null || !kickTargetBC.IsRunning() ) {
			// 再検索
			SearchingTarget();

			NorvaLixController2 tbc = GoeSkillPoolManager.Instance.GetBattleController(targetId);
			if( tbc && tbc.IsRunning() ) {
				kickTargetBC = tbc;
			}
		}

		kickPos = GetKickTargetPosition( kickTargetBC ); // キック位置決定

		bool positionUpdate = true;

		// With coin search on, targetPos becomes a fixed destination that is never re-aimed later.
		// Otherwise the kick stops.
		if( kickPos == Vector3.zero ) {
			if( NorvaLixManager.Instance.CheckCoinSearch() ) {
				if( targetPos == Vector3.zero ) {
					StopKick();
					yield break;
				}

				kickPos = targetPos;
				positionUpdate = false;
			} else {
				StopKick();
				yield break;
			}
		} 

		// Range cap example: with index 2 (range 10), a target 25 away and the unit facing right,
		// kickPos becomes the start position plus 10 on z, at the start height.
		float dist = Vector3.Distance( startPos, kickPos );
		if( kickRangeByLevel[index] < dist ) {
			kickPos = startPos;
			kickPos.z += kickRangeByLevel[index] * ( CheckRightDirection() ? 1 : -1 );
		}

		Vector3 adjustPos = adjustPosition;

		// The power-up sweets scale the offset by twice GetScaleUpRate. For example, a rate of 1.5
		// turns (0,6,-6) into (0,18,-18).
		if( CheckPowerUpSweets() ) {
			adjustPos *= GetScaleUpRate() * 2f;
		}

		// Facing right adds the offset as it is. Facing left keeps the height change but mirrors
		// z, so (0,6,-6) moves z by +6.
		if( CheckRightDirection() ) {
			kickPos += adjustPos;
		} else {
			kickPos.y += adjustPos.y;
			kickPos.z -= adjustPos.z;
		}

		InitForKick();

		kickState = KickState.Jump;

		// The arc is timed by jumpTime but stopped after jumpWaitTime, so the kick begins from
		// wherever the arc has reached by then.
		tweenSys.Start( kickPos, jumpTime, jumpEase, jumpHeight );

		yield return StartCoroutine( WaitTime( jumpWaitTime ) );

		tweenSys.Stop();
		tweenSys.Reset();

		// Re-aims at the target's current point with the same offset, unless that point is zero or
		// the coin fallback fixed the destination.
		Vector3 newPos = GetKickTargetPosition( kickTargetBC );	// キック位置決定（補正）
		if( newPos != Vector3.zero && positionUpdate ) {
			kickPos = newPos;

			if( CheckRightDirection() ) {
				kickPos += adjustPos;
			} else {
				kickPos.y += adjustPos.y;
				kickPos.z -= adjustPos.z;
			}
		}

		kickState = KickState.Kick;
		tweenSys.Start( kickPos, kickTime, kickEase );

		// The kick phase lasts as long as the finish skill runs.
		while( mySkillManager.CheckSkillRun() ) {
			yield return new WaitForEndOfFrame();
		}

		kickState = KickState.End;

		if( !IsEquippingSpecialWeapon() ) {
			goSkill( endKickSkillName );
		}

		yield return StartCoroutine( WaitTime( endWaitTime ) );

		// ランディング位置計算

		Vector3 searchPos = landingSearchPos;

		Vector3 landPos = beforeSkillPosition;
		// When no landing spot is found, the unit returns to where the skill began.
		bool find = NorvaLixManager.Instance.CalcLandingPosition( mySkillManager, colliderHeight, searchPos, landingSearchWidth.x, landingSearchWidth.y,
																	true, landingSearchHeight, out landPos );
		if( !find ) {
			landPos = beforeSkillPosition;
		}

		tweenSys.Start( landPos, endJumpTime, endKickEase, endJumpHeight );

		yield return StartCoroutine( WaitTime( endJumpTime ) );

		// Gravity returns only after the return arc. The final drop is left to physics until
		// IsNodeLanded reports true.
		myRigidbody.useGravity = true;

		while( !IsNodeLanded() ) {
			yield return new WaitForEndOfFrame();
		}

		EndKick();
	}


	/// <summary>
	/// Returns Vector3.zero when there is no target or the aim point is out of stage. A target that
	/// is not running yields its transform position. Every result has x forced to 0.
	/// </summary>
	Vector3 GetKickTargetPosition( NorvaLixController2 kickTargetBC ) {
		if( kickTargetBC == null ) {
			return Vector3.zero;
		}

		if( !kickTargetBC.IsRunning() ) {
			Vector3 pos = kickTargetBC.myTransform.position;
			pos.x = 0f;

			return pos;
		}

		Vector3 tp = Vector3.zero;

		tp = targetPos;

		bool enableWeakPoint = true;	// 弱点設定を反映してよいか

		GoeEnemyBattleController2 kickTargetEnemy = kickTargetBC as GoeEnemyBattleController2;
		if( kickTargetEnemy != null ) {
			int popEnemyID = kickTargetEnemy.popEnemyID;
			if( invalidWeakPointEnemyIDList.Contains( popEnemyID ) ) {
				enableWeakPoint = false;
			}
		}

		// Nodeのターゲットポイント
		BriterenAvatarWeakPoint weakPoint = null;
		// The nearest weak point is measured from this unit's position. It is used only for
		// enemies not in invalidWeakPointEnemyIDList.
		if( kickTargetBC.myAvatar != null ) {
			weakPoint = kickTargetBC.myAvatar.GetNearWeakPoint( myTransform.position );
		}

		if( enableWeakPoint ) {
			if( weakPoint != null ) {
				tp = weakPoint.GetPosition();
			} else {
				tp = kickTargetBC.GetTargetPoint();
			}
		} else {
			tp = kickTargetBC.GetTargetPoint();
		}

		if( NorvaLixManager.Instance.CheckStageOut( tp ) ) {
			tp = Vector3.zero;
		}

		tp.x = 0f;

		return tp;
	}


	/// <summary>
	/// Picks from the thunder spear names when the special weapon is equipped, otherwise from the
	/// kick names. An index outside the chosen array gives string.Empty.
	/// </summary>
	string GetFinishSkillName( int useSkillIndex ) {
		string skillName = string.Empty;

		if( IsEquippingSpecialWeapon() ) {
			if( useSkillIndex >= 0 && useSkillIndex < thunderSpearSkillNames.Length ) {
				skillName = thunderSpearSkillNames[useSkillIndex];
			}
		} else {
			if( useSkillIndex >= 0 && useSkillIndex < kickSkillNames.Length ) {
				skillName = kickSkillNames[useSkillIndex];
			}
		}

		return skillName;
	}


	/// <summary>
	/// Collisions come back only while the unit is running on the field, so a dead or off-field
	/// unit stays non-colliding.
	/// </summary>
	void EndKick() {
		kickState = KickState.None;
		ResetBodyPositionX();

		myRigidbody.useGravity = true;

		SetDirMode( NorvaLix.DirMode.TargetEnemy, true );

		if( IsRunning() && IsField() ) {
			SetColliderHit( true );
		}
	}

	/// <summary>
	/// StopCoroutine by name only reaches coroutines started by name, which is how GoBackJump,
	/// GoKickSkill and WaitForTapCommonSKill are started here.
	/// </summary>
	void StopKick() {
		StopCoroutine( "WaitForTapCommonSKill" );
		StopCoroutine( "GoBackJump" );
		StopCoroutine( "WaitForLanding" );
		StopCoroutine( "GoKickSkill" );

		tweenSys.Stop();

		StopSkill();
		EndKick();
	}


	/// <summary>
	/// Forwards per-frame tween values to tweenSys, which Start initialized with this component.
	/// </summary>
	void OnUpdatePositionByITweenSystem( float value ) {
		tweenSys.UpdatePosition( value );
	}

	void OnUpdateHeightByITweenSystem( float value ) {
		tweenSys.UpdateHeight( value );
	}


	public override void NotifyStartHitStop() {
		base.NotifyStartHitStop();

		tweenSys.Pause();
	}


	public override void NotifyEndHitStop() {
		base.NotifyEndHitStop();

		tweenSys.Resume();

		if( kickState == KickState.Waiting ) {
			// スキル使用時のヒットストップへの対策
			InitForKick();
		}
	}


	/// <summary>
	/// Death, retry, continue and destroy all abort any kick in progress.
	/// </summary>
	public override void SetDeadMode() {
		base.SetDeadMode();

		StopKick();
	}


	public override void NotifyBattleRetry() {
		base.NotifyBattleRetry();

		StopKick();
	}


	public override void NotifyBattleContinue( bool powerUpFlag ) {
		base.NotifyBattleContinue( powerUpFlag );

		StopKick();
	}


	public override void NotifyBattleDestroy() {
		base.NotifyBattleDestroy();

		StopKick();
	}
}
