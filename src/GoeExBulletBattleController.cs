/*
 * Runs one bullet from spawn to destruction. Start enters Spawn, and each later state is entered
 * through setStatus, which starts that state's coroutine, so the order is Spawn, then Move, then
 * Dead. Spawn records the start point, runs the enter skill, resets the move counters and waits;
 * Move turns moveType into an internal MoveMode and runs the normal skill. Each Update calls
 * updateMove, which steers, steps the position and tests the end conditions (target reached, time
 * or length limit, forced end, collision); a hit fires the move-end skill and switches to Dead,
 * which fades, runs the dead skill and destroys the object. While the owner is in hit stop, the
 * waits and the per-frame movement pause, and LateUpdate keeps a piercing bullet pinned to what it
 * struck.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeExBulletBattleController")]
[ExecuteInEditMode]
public class GoeExBulletBattleController : NorvaLixController2
{
	/// <summary>
	/// Chooses where the collision-stop skill appears: HitPositin uses the raw hit point with
	/// identity rotation, and MyCenter falls to the default branch, which uses the backed-off
	/// bullet position and its current rotation.
	/// </summary>
	public enum CollisionStopSkillPosition
	{
		HitPositin,
		MyCenter
	}

	/// <summary>
	/// RayCast casts a ray lengthened by collisionRadius and falls back to a 0.01-radius overlap
	/// test at the segment end; SphereCast sweeps a sphere of collisionRadius and falls back to an
	/// overlap of that radius.
	/// </summary>
	public enum CollisionCastType
	{
		RayCast,
		SphereCast
	}

	/// <summary>
	/// Inspector movement choice, which startMoveStatus maps to a MoveMode. TakoBomb, VictoryGuest
	/// and CommanderWeapon have no branch there, so they land in Stop. TakoBomb also skips the
	/// bullet setup in Awake, and both TakoBomb and VictoryGuest skip the timed auto-destroy.
	/// </summary>
	public enum MoveType
	{
		StraightZ,
		Homing100,
		Reflection,
		Bound,
		Missile,
		None,
		TargetLock,
		TakoBomb,
		BackToOwner,
		StraightLimitZ,
		VictoryGuest,
		ArchimedeanSpiral,
		AstrologicalPlanet,
		CommanderWeapon,
		Homing3D
	}

	/// <summary>
	/// None makes updateMove return at once; Spawn, Move and Dead each start their own coroutine in
	/// setStatus.
	/// </summary>
	protected enum Status
	{
		None,
		Spawn,
		Move,
		Dead
	}

	/// <summary>
	/// Per-frame steering state read by updateMove. Stop halts all movement and end checks.
	/// Straight and None have no steering branch and keep nowMoveVector as it is; None starts with
	/// a zero vector, so the bullet stays put while the time and length limits still apply.
	/// </summary>
	private enum MoveMode
	{
		Stop,
		Straight,
		Homing,
		Reflection,
		Bound,
		Missile,
		None,
		TargetLock,
		BackToOwner,
		StraightLimit,
		ArchimedeanSpiral,
		Homing3D
	}

	public enum RotationMode
	{
		None,
		MoveDirection
	}

	/// <summary>
	/// Fired once at the target point during spawn, through goTargetSkill.
	/// </summary>
	public string targetLockOnSkillName;

	/// <summary>
	/// Above 0.01 the avatar alpha is set to 0 at once and then faded to 1 over this many seconds.
	/// </summary>
	public float enterFadeInTime;

	public MoveType moveType;

	/// <summary>
	/// When set, speed is moveSpeed times moveSpeedCurve evaluated at nowMoveTime /
	/// moveSpeedCurveMaxTime, clamped to 0..1; with a maximum time of 2, a bullet 1 second into its
	/// move samples the curve at 0.5.
	/// </summary>
	public bool useMoveSpeedCurve;

	public AnimationCurve moveSpeedCurve;

	public RotationMode rotationMode;

	/// <summary>
	/// Enables the per-frame physics cast along the step; any accepted hit ends the move.
	/// </summary>
	public bool collisionMoveStop;

	/// <summary>
	/// When no physics hit is found but the target check this frame succeeded (homing reach or
	/// return to the owner), the move is treated as a hit at the new position.
	/// </summary>
	public bool collisionGoalTarget;

	/// <summary>
	/// After a hit, the bullet follows the struck transform through updatePierce instead of staying
	/// at the hit point.
	/// </summary>
	public bool isPierce;

	public BriterenSkillLayerTarget collisionTarget;

	public CollisionCastType collisionCastType;

	public string collisionStopSkillName;

	public CollisionStopSkillPosition collisionStopSkillPosition;

	/// <summary>
	/// Drops physics hits whose rigidbody's controller id, or its parent's id for a part, differs
	/// from targetId.
	/// </summary>
	public bool collisionHitTargetOnly;

	/// <summary>
	/// At move end, true switches to Stop; false switches to Straight, except for None, TargetLock
	/// and Bound, which keep their mode.
	/// </summary>
	public bool stopMovingAtTheEnd;

	public bool stopAnimationAtTheEnd;

	/// <summary>
	/// When set, the maximum move time and length are multiplied by the owner's skill scale, but
	/// only for a BriterenPlayerBattleController2 owner.
	/// </summary>
	[HideInInspector]
	public bool refPowerUpScale;

	public string moveEndSkillName;

	public string targetHitSkillName;

	/// <summary>
	/// Snapshot of GetMaxMoveTime taken during spawn; SetMoveEndTime overwrites it, and the end
	/// check reads this instead of maxMoveTime.
	/// </summary>
	private float fixedMaxMoveTime;

	private float fixedMaxMoveLength;

	/// <summary>
	/// Dead waits exitStartTime, destroys the spawn skills, waits exitDelayTime, then fades or
	/// hides; values under 0.001 skip that wait.
	/// </summary>
	public float exitStartTime;

	public float exitDelayTime;

	public float exitFadeOutTime;

	/// <summary>
	/// When set, the enter skill object is kept so that Dead and OnDestroy can destroy it;
	/// otherwise it is not tracked.
	/// </summary>
	public bool exitDestroyEnterSkill;

	public bool exitDestroyNormalSkill;

	private GameObject enterSkillObject;

	private GameObject normalSkillObject;

	[Header("ターゲット情報設定")]
	public bool targetOnlySkillHit;

	/// <summary>
	/// When set, every skill this bullet spawns receives its target id and its target node or
	/// position through CopyTargetInfo.
	/// </summary>
	public bool copyTargetInfoToSkill;

	/// <summary>
	/// Set by SetTargetTransform or SetTargetPosition; once true, target lookups use
	/// targetLockPosition instead of searching by targetId.
	/// </summary>
	private bool isTargetLockPosition;

	private Vector3 targetLockPosition;

	/// <summary>
	/// While set, updateMove copies its position into targetLockPosition each frame with x forced
	/// to 0, so the aim stays in the y-z plane.
	/// </summary>
	private Transform targetTransform;

	[Header("放物線設定")]
	public bool enableAparabola;

	/// <summary>
	/// Arc height per 100 units of distance: a target 40 units away with a random factor of 10
	/// gives 40 × 0.01 × 10 = 4 units of peak height.
	/// </summary>
	public float aparabolaHeightBy100mMin;

	public float aparabolaHeightBy100mMax;

	/// <summary>
	/// Casts between the previous and current lifted arc positions instead of along the flat step.
	/// </summary>
	public bool enableAparabolaCollision;

	protected Status nowStatus;

	private MoveMode nowMoveMode;

	private float nowMoveTime;

	private float nowMoveLength;

	private float nowMoveSpeed;

	private Vector3 nowTargetPosition;

	private bool fixMoveEnd;

	private bool forceMoveEnd;

	private Vector3 spawnPosition;

	/// <summary>
	/// Flat, unlifted path position. With the arc enabled, movement steps from here rather than
	/// from the transform, so the height offset is re-added each frame instead of piling up.
	/// </summary>
	private Vector3 nowMovePosition;

	/// <summary>
	/// Half the spawn-to-target distance, where the arc peaks; it stays 0 when the target is 0.1 or
	/// less away, and the arc is only applied from 1 upward.
	/// </summary>
	private float aparabolaMaxLength;

	private float aparabolaMaxHeight;

	/// <summary>
	/// Reflection mode does not bounce until the bullet has first been seen inside the viewport.
	/// </summary>
	private bool onScreen;

	public float spiralStartAngle;

	/// <summary>
	/// Takes the spiral's start angle from the bullet's spawn facing instead of spiralStartAngle.
	/// </summary>
	public bool useRotXAsAngle;

	private float spiralAngle;

	/// <summary>
	/// Transform the bullet is attached to after a piercing hit; the two fields below hold its pose
	/// relative to that transform.
	/// </summary>
	private Transform pierceNode;

	private Vector3 pierceLocalPosition;

	private Quaternion pierceLocalRotation;

	/// <summary>
	/// Added to the homing power each frame in Homing mode while it stays under 1; 0 uses the
	/// distance-based ramp instead.
	/// </summary>
	public float accelerationHomingPower;

	[Header("Homing3D用")]
	public AnimationCurve homingPowerCurve;

	/// <summary>
	/// Homing3D ignores the target-reach test until the move has run this many seconds.
	/// </summary>
	public float homingHitStartTime;

	[Header("ここからExバレット設定")]
	public string[] extraEnterSkillName = new string[0];

	public Vector3 launchPositionOffset = Vector3.zero;

	/// <summary>
	/// Seconds to wait after spawn before the move starts, paused during owner hit stop.
	/// </summary>
	public float enterWaitTime = 0.5f;

	public float moveSpeed = 1f;

	public float moveSpeedCurveMaxTime = 2f;

	public float collisionRadius = 1f;

	/// <summary>
	/// Also sets the fallback destroy timer in SetAutoDestroy to this value plus 10 seconds.
	/// </summary>
	public float maxMoveTime = 10f;

	public float maxMoveLength = 100f;

	/// <summary>
	/// Reach radius around the target for homing hits, and around the owner for BackToOwner.
	/// </summary>
	public float moveEndRadius = 1f;

	public float moveEndSkillAtkPowerRate = 1f;

	public float targetHitSkillAtkPowerRate = 1f;

	public float exitWaitTime = 0.5f;

	/// <summary>
	/// Added to every lock position and target point, for both aiming and the TargetLock placement.
	/// </summary>
	private Vector3 targetLockOffset = Vector3.zero;

	/// <summary>
	/// Index 0 holds the previous lifted position and index 1 the current one; they form the arc
	/// collision segment.
	/// </summary>
	private Vector3[] aparabolaPositions = new Vector3[2];

	private Vector3 nowMoveVector = Vector3.forward;

	/// <summary>
	/// Fraction of the way nowMoveVector turns toward the target each frame through Slerp; above
	/// 0.999 it snaps straight to the target.
	/// </summary>
	private float nowHomingPower = 1f;

	public string reflectHitSkillName = string.Empty;

	[Header("バウンド弾用")]
	public string boundSkillName = string.Empty;

	/// <summary>
	/// Bound uses bounce as the upward y set on landing; friction, acceleration and Lean reach the
	/// motion scaled by 0.1 through the pw properties below.
	/// </summary>
	public float bounce = 2.6f;

	public float friction = 1f;

	public float acceleration = 2f;

	[HideInInspector]
	public float Lean = 1f;

	/// <summary>
	/// In Bound mode the z of the move vector is set to minus this each frame, so bound bullets
	/// travel toward negative z whatever their facing.
	/// </summary>
	public float movePower = 1f;

	/// <summary>
	/// Subtracted from moveSpeed on every landing, so each bounce slows the bullet.
	/// </summary>
	public float boundLossSpeed = 1f;

	[Header("ミサイル用")]
	public float homingStartTime = 0.5f;

	public float defaultSpeed = 5f;

	public float defaultAngle = -45f;

	/// <summary>
	/// Range, in degrees, of the random launch angle passed to GetLaunchVector for Missile and
	/// BackToOwner.
	/// </summary>
	public float minLaunchRange = 30f;

	public float maxLaunchRange = 120f;

	/// <summary>
	/// Range of the random starting homing power for Missile and BackToOwner.
	/// </summary>
	public float minHoming = 0.03f;

	public float maxHoming = 0.1f;

	[Header("アルキメデス螺旋用")]
	public float spiralRadius = 1f;

	public float spiralPower = 1f;

	/// <summary>
	/// False mirrors the spiral's z offset.
	/// </summary>
	public bool isLeftSpiral = true;

	private float spiralScale = 1f;

	/// <summary>
	/// Owner's forward z, which sets the spiral's turning direction and the base direction for
	/// useRotXAsAngle.
	/// </summary>
	private float spiralDirection = 1f;

	private Vector3 spiralNextPos = Vector3.zero;

	[Header("Homing100カスタム用")]
	public float startHomingPower = 1f;

	private float pwBounce
	{
		get
		{
			return bounce;
		}
	}

	/// <summary>
	/// The 0.1 factor means an inspector friction of 1 removes 0.1 from moveSpeed per frame.
	/// </summary>
	private float pwFriction
	{
		get
		{
			return friction * 0.1f;
		}
	}

	private float pwAcceleration
	{
		get
		{
			return acceleration * 0.1f;
		}
	}

	private float lean
	{
		get
		{
			return Lean * 0.1f;
		}
	}

	public float pwForce
	{
		get
		{
			return movePower;
		}
	}

	/// <summary>
	/// Launch vector for defaultAngle, read each frame during the missile's opening straight phase.
	/// </summary>
	public Vector3 defaultVector
	{
		get
		{
			return GetLaunchVector(defaultAngle);
		}
	}

	/// <summary>
	/// TakoBomb keeps the unit type and mode set by the base class; all other types become bullets
	/// with Status.None until Start.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (moveType != MoveType.TakoBomb)
		{
			myUnitType = NorvaLix.UnitType.Bullet;
			nowMode = NorvaLix.CharaMode.Bullet;
			nowStatus = Status.None;
		}
	}

	protected override void Start()
	{
		base.Start();
		setStatus(Status.Spawn);
		SetAutoDestroy();
	}

	/// <summary>
	/// Fallback removal 10 seconds after maxMoveTime, so with maxMoveTime 0 the object is destroyed
	/// after 10 seconds even when it is still moving.
	/// </summary>
	protected virtual void SetAutoDestroy()
	{
		if (moveType != MoveType.TakoBomb && moveType != MoveType.VictoryGuest)
		{
			float delay = maxMoveTime + 10f;
			UnityEngine.Object.Destroy(base.gameObject, delay);
		}
	}

	protected override void Update()
	{
		base.Update();
		updateMove();
	}

	/// <summary>
	/// Runs after Update's movement so that the pierce attachment overrides this frame's step.
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();
		updatePierce();
	}

	/// <summary>
	/// Keeps tracked enter and normal skill objects from outliving the bullet.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		destroySpawnSkill();
	}

	/// <summary>
	/// Reports every skill asset this bullet can spawn; among the extra enter names, only non-empty
	/// ones are added.
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		abnames.Add(targetLockOnSkillName);
		abnames.Add(targetHitSkillName);
		abnames.Add(moveEndSkillName);
		abnames.Add(reflectHitSkillName);
		abnames.Add(collisionStopSkillName);
		abnames.Add(boundSkillName);
		for (int i = 0; i < extraEnterSkillName.Length; i++)
		{
			if (!string.IsNullOrEmpty(extraEnterSkillName[i]))
			{
				abnames.Add(extraEnterSkillName[i]);
			}
		}
	}

	/// <summary>
	/// Draws the arc ray when arc collision with RayCast is active, otherwise a sphere of
	/// collisionRadius at the bullet.
	/// </summary>
	protected virtual void OnDrawGizmosSelected()
	{
		if (collisionMoveStop)
		{
			Gizmos.color = Color.blue;
			if (enableAparabolaCollision && collisionCastType == CollisionCastType.RayCast)
			{
				Vector3 origin = aparabolaPositions[0];
				Vector3 direction = aparabolaPositions[1] - aparabolaPositions[0];
				float length = direction.magnitude + collisionRadius;
				direction.Normalize();
				Gizmos.DrawRay(origin, direction * length);
			}
			else
			{
				Gizmos.DrawWireSphere(base.transform.position, collisionRadius);
			}
		}
	}

	/// <summary>
	/// A null transform is ignored and leaves any earlier target in place.
	/// </summary>
	public void SetTargetTransform(Transform t)
	{
		if (!(t == null))
		{
			isTargetLockPosition = true;
			targetTransform = t;
			if (t != null)
			{
				targetLockPosition = t.position;
			}
		}
	}

	/// <summary>
	/// Clears any followed transform, so the lock stays at this fixed point.
	/// </summary>
	public void SetTargetPosition(Vector3 pos)
	{
		isTargetLockPosition = true;
		targetTransform = null;
		targetLockPosition = pos;
	}

	public void SetTargetOffset(Vector3 offset)
	{
		targetLockOffset = offset;
	}

	/// <summary>
	/// Returns enterSkillName when there is no owner. Otherwise, for example, level 3 picks index
	/// 2, level 0 picks index 0 and level 9 picks index 4, and an empty or missing entry keeps the
	/// default.
	/// </summary>
	protected virtual string GetEnterSkillName()
	{
		string result = enterSkillName;
		NorvaLixController2 topBattleController = GetTopBattleController();
		if (topBattleController == null)
		{
			return enterSkillName;
		}
		int level = GetOwnerSkillLevel();
		int index = Mathf.Clamp(level - 1, 0, 4);
		if (index < extraEnterSkillName.Length)
		{
			string skillName = extraEnterSkillName[index];
			if (!string.IsNullOrEmpty(skillName))
			{
				result = skillName;
			}
		}
		return result;
	}

	/// <summary>
	/// Defaults to 1 unless the top owner is a player or rank-up enemy controller, which supply
	/// their own skillLevel.
	/// </summary>
	protected virtual int GetOwnerSkillLevel()
	{
		int level = 1;
		NorvaLixController2 topBattleController = GetTopBattleController();
		if ((bool)topBattleController)
		{
			BriterenPlayerBattleController2 goePlayerBattleController = topBattleController as BriterenPlayerBattleController2;
			if (goePlayerBattleController != null)
			{
				level = goePlayerBattleController.skillLevel;
			}
			else
			{
				GoeRankUpEnemyBattleController goeRankUpEnemyBattleController = topBattleController as GoeRankUpEnemyBattleController;
				if (goeRankUpEnemyBattleController != null)
				{
					level = goeRankUpEnemyBattleController.skillLevel;
				}
			}
		}
		return level;
	}

	/// <summary>
	/// Each call starts a new coroutine without stopping coroutines already running; None starts
	/// nothing.
	/// </summary>
	protected virtual void setStatus(Status newStatus)
	{
		nowStatus = newStatus;
		switch (nowStatus)
		{
		case Status.Spawn:
			StartCoroutine(startSpawnStatus());
			break;
		case Status.Move:
			StartCoroutine(startMoveStatus());
			break;
		case Status.Dead:
			StartCoroutine(startDeadStatus());
			break;
		}
	}

	/// <summary>
	/// Spawn runs, in order: registration, arc setup, a hit stop wait, the fade-in, collision
	/// setup, the TargetLock jump, the enter skill, the counter reset, the limit snapshot, the
	/// lock-on skill, the wait, then Move.
	/// </summary>
	private IEnumerator startSpawnStatus()
	{
		if (moveType == MoveType.VictoryGuest)
		{
			NorvaLixManager.Instance.victoryGuestUnits.Add(this);
		}
		NorvaLixController2 topBC = GetTopBattleController();
		if ((bool)topBC)
		{
			topBC.NotifySpawnedBullet(GetID());
		}
		spawnPosition = myTransform.position;
		nowMovePosition = spawnPosition;
		// For a target 20 units away the arc peaks 10 units along the path; the arc's previous
		// point is seeded with the spawn point.
		if (enableAparabola && isTargetLockPosition)
		{
			Vector3 v = targetLockPosition - spawnPosition;
			float len = v.magnitude;
			if (len > 0.1f)
			{
				aparabolaMaxLength = len * 0.5f;
				aparabolaMaxHeight = len * 0.01f * UnityEngine.Random.Range(aparabolaHeightBy100mMin, aparabolaHeightBy100mMax);
			}
			aparabolaPositions[1] = spawnPosition;
		}
		// Waits out the owner's hit stop before any visuals or skills start.
		if (isOwnerHitStop())
		{
			yield return StartCoroutine(waitHitStop());
		}
		if (enterFadeInTime > 0.01f)
		{
			setAlphaAnimation(0f, 0f);
			setAlphaAnimation(1f, enterFadeInTime);
		}
		SetDirMode(NorvaLix.DirMode.Free, true);
		// Prepares the hit mask for the per-frame casts and removes one layer from it.
		if (collisionMoveStop)
		{
			collisionTarget.Init(myGameObject);
			collisionTarget.RemoveHitLayer(26);
		}
		// TargetLock bullets jump to the lock point plus offset before the enter skill runs, so
		// that skill spawns there.
		if (moveType == MoveType.TargetLock)
		{
			myTransform.position = targetLockPosition + targetLockOffset;
			nowMovePosition = targetLockPosition + targetLockOffset;
		}
		string skillPath = GetEnterSkillName();
		if (!string.IsNullOrEmpty(skillPath))
		{
			GameObject skill = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), skillPath, GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0);
			if (exitDestroyEnterSkill)
			{
				enterSkillObject = skill;
			}
			if (copyTargetInfoToSkill)
			{
				CopyTargetInfo(skill);
			}
		}
		// Counters reset here, before the wait, so the limits only count from when the move
		// starts.
		nowHomingPower = 0f;
		nowMoveTime = 0f;
		nowMoveLength = 0f;
		nowMoveSpeed = moveSpeed;
		fixMoveEnd = false;
		setMoveMode(MoveMode.Stop);
		// Limits are taken once here; later changes to the owner's skill scale do not affect this
		// bullet.
		fixedMaxMoveTime = GetMaxMoveTime();
		fixedMaxMoveLength = GetMaxMoveLength();
		goTargetSkill(targetLockOnSkillName);
		if (enterWaitTime > 0f)
		{
			yield return StartCoroutine(waitTime(enterWaitTime));
		}
		setStatus(Status.Move);
	}

	/// <summary>
	/// Sets the initial move vector and mode for moveType, then runs the normal skill from wherever
	/// the bullet is at that point.
	/// </summary>
	private IEnumerator startMoveStatus()
	{
		if (moveType == MoveType.StraightZ)
		{
			nowMoveVector = myTransform.forward;
			setMoveMode(MoveMode.Straight);
		}
		else if (moveType == MoveType.StraightLimitZ)
		{
			nowMoveVector = myTransform.forward;
			setMoveMode(MoveMode.StraightLimit);
		}
		else if (moveType == MoveType.Homing100)
		{
			nowMoveVector = myTransform.forward;
			nowHomingPower = startHomingPower;
			setMoveMode(MoveMode.Homing);
		}
		else if (moveType == MoveType.Reflection)
		{
			nowMoveVector = myTransform.forward;
			setMoveMode(MoveMode.Reflection);
		}
		else if (moveType == MoveType.Bound)
		{
			nowMoveVector = myTransform.forward;
			setMoveMode(MoveMode.Bound);
		}
		else if (moveType == MoveType.Missile)
		{
			// Opening straight phase: forward is tilted by defaultAngle about the right axis and x
			// is zeroed. moveSpeed is swapped for defaultSpeed until the loop ends; the loop
			// follows Time.time, so owner hit stop does not extend it.
			if (0f < homingStartTime)
			{
				float homingTime = Time.time + homingStartTime;
				setMoveMode(MoveMode.Straight);
				Vector3 dir = myTransform.forward;
				Vector3 axis = myTransform.right;
				Quaternion q = Quaternion.AngleAxis(defaultAngle, axis);
				nowMoveVector = q * dir;
				nowMoveVector.x = 0f;
				nowMoveVector.Normalize();
				float savedSpeed = moveSpeed;
				moveSpeed = defaultSpeed;
				while (Time.time < homingTime || targetId == 0)
				{
					yield return new WaitForEndOfFrame();
					// On the ground the climb is removed, and in the air y follows defaultVector.
					if (IsLanded())
					{
						nowMoveVector.y = 0f;
					}
					else
					{
						nowMoveVector.y = this.defaultVector.y;
					}
				}
				moveSpeed = savedSpeed;
			}
			// Each missile gets a random turn rate and launch angle when homing begins.
			nowHomingPower = UnityEngine.Random.Range(minHoming, maxHoming);
			nowMoveVector = GetLaunchVector(UnityEngine.Random.Range(minLaunchRange, maxLaunchRange));
			setMoveMode(MoveMode.Missile);
		}
		else if (moveType == MoveType.None)
		{
			nowMoveVector = Vector3.zero;
			setMoveMode(MoveMode.None);
		}
		else if (moveType == MoveType.TargetLock)
		{
			nowMoveVector = Vector3.zero;
			setMoveMode(MoveMode.TargetLock);
		}
		else if (moveType == MoveType.BackToOwner)
		{
			// Aims at its own top owner. Beyond 10 units, speed and homing grow with distance: at
			// 25 units moveSpeed gains 30 and homing power gains 0.15. Both boosts change the
			// fields for the rest of the flight.
			targetId = GetTopOwnerID();
			if ((bool)GetTopBattleController())
			{
				nowMoveVector = GetLaunchVector(UnityEngine.Random.Range(minLaunchRange, maxLaunchRange));
				myTransform.rotation = Quaternion.LookRotation(nowMoveVector);
				nowHomingPower = UnityEngine.Random.Range(minHoming, maxHoming);
				float dist = Vector3.Distance(myTransform.position, GetTopBattleController().myTransform.position);
				if (dist > 10f)
				{
					moveSpeed += (dist - 10f) * 2f;
					nowHomingPower += dist * 0.006f;
				}
			}
			setMoveMode(MoveMode.BackToOwner);
		}
		else if (moveType == MoveType.ArchimedeanSpiral)
		{
			nowMoveVector = Vector3.zero;
			// Scale and direction default to 1 when the owner or its parts are missing.
			spiralScale = 1f;
			spiralDirection = 1f;
			NorvaLixController2 topBattleController = GetTopBattleController();
			if (topBattleController != null)
			{
				if (topBattleController.mySkillManager != null)
				{
					spiralScale = topBattleController.mySkillManager.GetSkillScale();
				}
				if (topBattleController.myTransform != null)
				{
					spiralDirection = topBattleController.myTransform.forward.z;
				}
			}
			spiralRadius *= spiralScale;
			if (useRotXAsAngle)
			{
				// The start angle comes from the spawn facing in the y-z plane. Facing straight
				// down gives 90 degrees, or π/2, and upward facings get π added. The rotation is
				// then reset, since the spiral no longer uses it.
				Vector3 myDir = myTransform.forward;
				myDir.x = 0f;
				myDir.Normalize();
				Vector3 baseDir = Vector3.forward;
				baseDir.z *= spiralDirection;
				Vector3 backDir = baseDir;
				backDir.z *= -1f;
				spiralAngle = Vector3.Angle(myDir, baseDir) * Mathf.Deg2Rad;
				if (myDir.y >= 0f && myDir != baseDir && myDir != backDir)
				{
					spiralAngle += Mathf.PI;
				}
				myTransform.rotation = Quaternion.identity;
			}
			else if (spiralStartAngle != 0f)
			{
				spiralAngle = spiralStartAngle * Mathf.Deg2Rad;
			}
			setMoveMode(MoveMode.ArchimedeanSpiral);
		}
		else if (moveType == MoveType.AstrologicalPlanet)
		{
			// Heads straight at the target if one is found, otherwise along the fixed down-forward
			// vector; after this it never steers.
			NorvaLixController2 battleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
			if (battleController != null)
			{
				nowMoveVector = battleController.myTransform.position - myTransform.position;
				nowMoveVector.Normalize();
			}
			else
			{
				Vector3 defaultVector = new Vector3(0f, -0.6f, 0.8f);
				nowMoveVector = defaultVector.normalized;
			}
			setMoveMode(MoveMode.Straight);
		}
		else if (moveType == MoveType.Homing3D)
		{
			nowMoveVector = myTransform.forward;
			nowHomingPower = startHomingPower;
			setMoveMode(MoveMode.Homing3D);
		}
		else
		{
			setMoveMode(MoveMode.Stop);
		}
		// The normal skill starts after the mode is set, and only receives the target id when
		// targetOnlySkillHit is set.
		string skillPath = GetNormalSkillName(0);
		if (!string.IsNullOrEmpty(skillPath))
		{
			GameObject skill = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), skillPath, GetAtkPower() * 1f, GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), (!targetOnlySkillHit) ? 0 : targetId);
			if (exitDestroyNormalSkill)
			{
				normalSkillObject = skill;
			}
			if (copyTargetInfoToSkill)
			{
				CopyTargetInfo(skill);
			}
		}
	}

	/// <summary>
	/// Exit sequence: fade thresholds between -0.01 and 0.01 neither fade nor hide. Setting None
	/// before Destroy stops updateMove from running in the final frame.
	/// </summary>
	private IEnumerator startDeadStatus()
	{
		if (exitStartTime >= 0.001f)
		{
			yield return StartCoroutine(waitTime(exitStartTime));
		}
		destroySpawnSkill();
		if (exitDelayTime >= 0.001f)
		{
			yield return StartCoroutine(waitTime(exitDelayTime));
		}
		if (exitFadeOutTime >= 0.01f)
		{
			setAlphaAnimation(0f, exitFadeOutTime);
		}
		else if (exitFadeOutTime < -0.01f)
		{
			SetDisplay(false, true);
		}
		GoDeadSkill();
		if (exitWaitTime > 0f)
		{
			yield return StartCoroutine(waitTime(exitWaitTime));
		}
		setStatus(Status.None);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Clears the references after destroying, so running this from both Dead and OnDestroy is
	/// harmless.
	/// </summary>
	private void destroySpawnSkill()
	{
		if (enterSkillObject != null)
		{
			UnityEngine.Object.Destroy(enterSkillObject);
			enterSkillObject = null;
		}
		if (normalSkillObject != null)
		{
			UnityEngine.Object.Destroy(normalSkillObject);
			normalSkillObject = null;
		}
	}

	private void setMoveMode(MoveMode newMoveMode)
	{
		nowMoveMode = newMoveMode;
	}

	/// <summary>
	/// Reapplies the pose stored at the hit relative to pierceNode, so the bullet moves and turns
	/// with what it struck.
	/// </summary>
	private void updatePierce()
	{
		if (isPierce && pierceNode != null)
		{
			Vector3 position = pierceNode.TransformPoint(pierceLocalPosition);
			Quaternion rotation = pierceNode.rotation * pierceLocalRotation;
			myTransform.position = position;
			myTransform.rotation = rotation;
		}
	}

	/// <summary>
	/// Per-frame movement. It steers by mode, caps the step, applies the speed curve, moves (in
	/// viewport space for Reflection), adds the arc lift, advances the counters, then tests the end
	/// conditions once until fixMoveEnd is set.
	/// </summary>
	protected virtual void updateMove()
	{
		// Also paused while the owner is in hit stop, and without a battle camera.
		if (nowStatus == Status.None || nowMoveMode == MoveMode.Stop || NorvaLixManager.Instance == null || NorvaLixManager.Instance.mainBattleCamera == null || isOwnerHitStop())
		{
			return;
		}
		if (isTargetLockPosition && targetTransform != null)
		{
			targetLockPosition = targetTransform.position;
			targetLockPosition.x = 0f;
		}
		// With the arc enabled, the step starts from the flat path point instead of the lifted
		// transform.
		Vector3 position = myTransform.position;
		if (enableAparabola)
		{
			position = nowMovePosition;
		}
		// Caps one frame's step. StraightLimit uses maxMoveLength as that per-frame cap; the
		// homing modes use the distance to the target so a step cannot pass it.
		float maxDistance = 1000f;
		if (nowMoveMode == MoveMode.StraightLimit)
		{
			if (maxMoveLength > 0.01f)
			{
				maxDistance = maxMoveLength;
			}
		}
		else if (nowMoveMode == MoveMode.Homing)
		{
			Vector3 targetPosition;
			bool hasTarget = getTargetLockPosition(out targetPosition);
			// Losing the target turns Homing into Straight along the current vector.
			if (!hasTarget)
			{
				setMoveMode(MoveMode.Straight);
			}
			else
			{
				nowTargetPosition = targetPosition;
				Vector3 toTarget = nowTargetPosition - position;
				float magnitude = toTarget.magnitude;
				if (magnitude > 0.01f)
				{
					toTarget.Normalize();
					if (nowHomingPower > 0.999f)
					{
						nowMoveVector = toTarget;
					}
					else
					{
						nowMoveVector = Vector3.Slerp(nowMoveVector, toTarget, Mathf.Clamp01(nowHomingPower));
						nowMoveVector.Normalize();
						if (accelerationHomingPower > 0f && nowHomingPower < 1f)
						{
							nowHomingPower = Mathf.Clamp01(nowHomingPower + accelerationHomingPower);
						}
						else if (nowHomingPower < 1f)
						{
							// Without acceleration, power ramps by distance. For a 20-unit
							// spawn-to-target distance at speed 10, travel time 2 clamps to 1, the
							// ratio is 0.6 and the threshold 12; at 18 units moved, 18/12 − 1 =
							// 0.5 puts power halfway from startHomingPower to 1.
							float spawnToTarget = Vector3.Distance(spawnPosition, nowTargetPosition);
							if (spawnToTarget > 0f)
							{
								float ratio = 0.5f;
								if (nowMoveSpeed > 0f)
								{
									float travelTime = spawnToTarget / nowMoveSpeed;
									ratio = Mathf.Lerp(0.3f, 0.6f, Mathf.Clamp01(travelTime));
								}
								float threshold = spawnToTarget * ratio;
								if (nowMoveLength > threshold)
								{
									nowHomingPower = Mathf.Lerp(startHomingPower, 1f, Mathf.Clamp01(nowMoveLength / threshold - 1f));
								}
							}
						}
					}
				}
				maxDistance = magnitude;
			}
		}
		else if (nowMoveMode == MoveMode.Reflection)
		{
			// Edge tests use the viewport position of localPosition; x outside 0..1 flips the z
			// component, and y outside 0..1 flips the y component.
			if (onScreen)
			{
				Vector3 viewportPos = Vector3.zero;
				Camera mainBattleCamera = NorvaLixManager.Instance.mainBattleCamera;
				if (mainBattleCamera != null)
				{
					viewportPos = mainBattleCamera.WorldToViewportPoint(base.transform.localPosition);
					if (viewportPos.x < 0f || 1f < viewportPos.x)
					{
						// Each side calls ReflectEvent only when neither the reflected vector nor
						// its projection on that normal equals the axis listed for that side.
						Vector3 reflectH = Vector3.Reflect(nowMoveVector, Vector3.forward);
						Vector3 projectH = Vector3.Project(reflectH, Vector3.forward);
						if (viewportPos.x < 0f && reflectH.normalized != Vector3.back && projectH.normalized != Vector3.back)
						{
							ReflectEvent(reflectH);
						}
						if (1f < viewportPos.x && reflectH.normalized != Vector3.forward && projectH.normalized != Vector3.forward)
						{
							ReflectEvent(reflectH);
						}
					}
					if (viewportPos.y < 0f || 1f < viewportPos.y)
					{
						Vector3 reflectV = Vector3.Reflect(nowMoveVector, Vector3.up);
						Vector3 projectV = Vector3.Project(reflectV, Vector3.up);
						if (viewportPos.y < 0f && reflectV != Vector3.down && projectV.normalized != Vector3.down)
						{
							ReflectEvent(reflectV);
						}
						if (1f < viewportPos.y && reflectV != Vector3.up && projectV.normalized != Vector3.up)
						{
							ReflectEvent(reflectV);
						}
					}
				}
			}
			else
			{
				onScreen = isOnScreen();
			}
		}
		else if (nowMoveMode == MoveMode.Bound)
		{
			// Bound: z is fixed at −movePower. Falling or level, y drops by lean and speed changes
			// by acceleration minus friction; landing sets y to bounce, removes boundLossSpeed and
			// fires the bound skill. Rising, y still drops by lean and friction applies.
			nowMoveVector.z = 0f - pwForce;
			if (nowMoveVector.y <= 0f)
			{
				nowMoveVector.y -= lean;
				moveSpeed += pwAcceleration;
				moveSpeed -= pwFriction;
				if (IsLanded())
				{
					nowMoveVector.y = pwBounce;
					moveSpeed -= boundLossSpeed;
					BoundEvent();
				}
			}
			else
			{
				nowMoveVector.y -= lean;
				moveSpeed -= pwFriction;
			}
		}
		else if (nowMoveMode == MoveMode.Missile)
		{
			UpdateMoveMissile(position);
		}
		else if (nowMoveMode == MoveMode.BackToOwner)
		{
			UpdateMoveMissile(position);
		}
		else if (nowMoveMode == MoveMode.TargetLock)
		{
			nowMoveVector = Vector3.zero;
		}
		else if (nowMoveMode == MoveMode.ArchimedeanSpiral)
		{
			// Steps the target point along the spiral: at moveSpeed 10 the angle grows by about
			// 0.098 radians per frame and the radius by spiralPower × 0.1 × scale.
			spiralRadius += spiralPower * 0.1f * spiralScale;
			spiralAngle += 0.09817477f * (moveSpeed * 0.1f) * spiralDirection;
			float spiralZ = spiralRadius * Mathf.Cos(spiralAngle);
			float spiralY = spiralRadius * Mathf.Sin(spiralAngle);
			if (!isLeftSpiral)
			{
				spiralZ *= -1f;
			}
			Vector3 spiralPos = spawnPosition;
			spiralPos.z += spiralZ;
			spiralPos.y += spiralY;
			// The vector to the spiral point is then scaled by speed and deltaTime like any other
			// move vector, so the bullet trails the point instead of landing on it.
			nowMoveVector = spiralPos - position;
		}
		else if (nowMoveMode == MoveMode.Homing3D)
		{
			Vector3 targetPosition;
			bool hasTarget = getTargetLockPosition(out targetPosition);
			nowTargetPosition = targetPosition;
			if (!hasTarget)
			{
				// Unlike Homing, losing the target stops Homing3D completely.
				setMoveMode(MoveMode.Stop);
			}
			else
			{
				Vector3 toTarget = targetPosition - position;
				float magnitude = toTarget.magnitude;
				if (magnitude > 0.01f)
				{
					toTarget.Normalize();
					float homingPower = homingPowerCurve.Evaluate(nowMoveTime);
					// For example, a curve value of 6 at 60 frames per second turns the vector 10
					// percent of the way each frame.
					nowMoveVector = Vector3.Slerp(nowMoveVector, toTarget, Mathf.Clamp01(homingPower * Time.deltaTime));
				}
				maxDistance = magnitude;
			}
		}
		switch (rotationMode)
		{
		case RotationMode.MoveDirection:
		{
			// Turns the transform so its forward matches the move vector; a zero vector in None or
			// TargetLock has no direction to turn toward.
			Quaternion quaternion = Quaternion.FromToRotation(myTransform.forward, nowMoveVector);
			myTransform.rotation = quaternion * myTransform.rotation;
			break;
		}
		}
		float speed = moveSpeed;
		if (useMoveSpeedCurve && moveSpeedCurveMaxTime != 0f)
		{
			float t = Mathf.Clamp01(nowMoveTime / moveSpeedCurveMaxTime);
			float curveRate = moveSpeedCurve.Evaluate(t);
			speed *= curveRate;
		}
		nowMoveSpeed = speed;
		Vector3 moveDelta = Vector3.zero;
		Vector3 nextPosition = Vector3.zero;
		// Reflection moves in viewport space: the move vector's z becomes screen x and its y
		// screen y, scaled by speed × deltaTime × 0.035. At speed 10 and 60 frames per second,
		// that is about 0.0058 of the screen per frame.
		if (nowMoveMode == MoveMode.Reflection)
		{
			Camera mainBattleCamera2 = NorvaLixManager.Instance.mainBattleCamera;
			if ((bool)mainBattleCamera2)
			{
				Vector3 screenMoveDir = new Vector3(nowMoveVector.z, nowMoveVector.y, 0f);
				Vector3 viewportNow = mainBattleCamera2.WorldToViewportPoint(position);
				moveDelta = screenMoveDir * (nowMoveSpeed * Time.deltaTime) * 0.035f;
				Vector3 viewportNext = viewportNow + moveDelta;
				nextPosition = mainBattleCamera2.ViewportToWorldPoint(viewportNext);
			}
			else
			{
				return;
			}
		}
		else if (nowMoveMode == MoveMode.TargetLock)
		{
			// TargetLock follows the lock point exactly and adds nothing to the length counter.
			moveDelta = Vector3.zero;
			nextPosition = targetLockPosition + targetLockOffset;
		}
		else
		{
			moveDelta = nowMoveVector * (nowMoveSpeed * Time.deltaTime);
			moveDelta = Vector3.ClampMagnitude(moveDelta, maxDistance);
			nextPosition = position + moveDelta;
		}
		// Recomputes the radius and angle from where the bullet actually landed, so the next frame
		// continues the spiral from its real position.
		if (nowMoveMode == MoveMode.ArchimedeanSpiral)
		{
			Vector3 spiralOffset = nextPosition - spawnPosition;
			spiralRadius = Mathf.Sqrt(spiralOffset.z * spiralOffset.z + spiralOffset.y * spiralOffset.y);
			spiralAngle = Mathf.Atan2(spiralOffset.y, spiralOffset.z);
		}
		nowMovePosition = nextPosition;
		// Lift is cos(rate·π/2) × max height. It peaks when the distance to the target equals
		// aparabolaMaxLength and falls to 0 at the spawn point and at the target: 10 units from a
		// 20-unit target gives rate 0 and full height.
		if (enableAparabola && isTargetLockPosition && aparabolaMaxLength >= 1f)
		{
			float distToTarget = Vector3.Distance(targetLockPosition, nowMovePosition);
			float rate = Mathf.Clamp01(Mathf.Abs(distToTarget - aparabolaMaxLength) / aparabolaMaxLength);
			float heightRate = Mathf.Cos(rate * Mathf.PI * 0.5f);
			aparabolaPositions[0] = aparabolaPositions[1];
			aparabolaPositions[1] = nextPosition + new Vector3(0f, heightRate * aparabolaMaxHeight, 0f);
			myTransform.position = aparabolaPositions[1];
		}
		else
		{
			myTransform.position = nextPosition;
		}
		// In Reflection mode moveDelta is in viewport units, so the length counter adds those
		// units.
		nowMoveTime += Time.deltaTime;
		nowMoveLength += moveDelta.magnitude;
		if (!fixMoveEnd)
		{
			bool stopBullet = false;
			bool collisionFeature = false;
			// Return check uses the position from before this frame's step and the owner's current
			// position.
			if (moveType == MoveType.BackToOwner)
			{
				NorvaLixController2 topBattleController = GetTopBattleController();
				if ((bool)topBattleController)
				{
					Vector3 ownerPosition = topBattleController.myTransform.position;
					float ownerDistance = Vector3.Distance(ownerPosition, position);
					if (ownerDistance < moveEndRadius)
					{
						stopBullet = true;
						collisionFeature = true;
						goTargetSkill(targetHitSkillName, nowTargetPosition, Quaternion.identity, targetHitSkillAtkPowerRate);
					}
				}
			}
			if (nowMoveMode == MoveMode.Homing)
			{
				// Tests this frame's segment against a sphere of moveEndRadius at the target.
				if (GoePhysics.TestLineSphere(position, nextPosition, nowTargetPosition, moveEndRadius))
				{
					stopBullet = true;
					collisionFeature = true;
					goTargetSkill(targetHitSkillName, nowTargetPosition, Quaternion.identity, targetHitSkillAtkPowerRate);
				}
			}
			else if (nowMoveMode == MoveMode.Homing3D && nowMoveTime >= homingHitStartTime && GoePhysics.TestLineSphere(position, nextPosition, nowTargetPosition, moveEndRadius))
			{
				stopBullet = true;
				collisionFeature = true;
				goTargetSkill(targetHitSkillName, nowTargetPosition, Quaternion.identity, targetHitSkillAtkPowerRate);
			}
			// A limit of 0.001 or less disables that limit.
			if (nowMoveTime >= fixedMaxMoveTime && fixedMaxMoveTime > 0.001f)
			{
				stopBullet = true;
			}
			if (nowMoveLength >= fixedMaxMoveLength && fixedMaxMoveLength > 0.001f)
			{
				stopBullet = true;
			}
			if (forceMoveEnd)
			{
				stopBullet = true;
			}
			if (collisionMoveStop)
			{
				Vector3 origin = Vector3.zero;
				Vector3 castEnd = Vector3.zero;
				// Reuses moveDelta as the cast direction; it is normalized below, which the
				// back-off after a hit relies on.
				if (enableAparabolaCollision)
				{
					moveDelta = aparabolaPositions[1] - aparabolaPositions[0];
					origin = aparabolaPositions[0];
					castEnd = aparabolaPositions[1];
				}
				else
				{
					moveDelta = nextPosition - position;
					origin = position;
					castEnd = nextPosition;
				}
				float castLength = moveDelta.magnitude;
				moveDelta.Normalize();
				bool isHit = false;
				Vector3 hitPoint = Vector3.zero;
				Collider collider = null;
				Transform hitTransform = null;
				RaycastHit hitInfo;
				// The ray reaches collisionRadius past the step end, so it finds surfaces the
				// bullet's radius would reach.
				if (collisionCastType == CollisionCastType.RayCast && GoePhysics.RaycastNoTrigger(origin, moveDelta, out hitInfo, castLength + collisionRadius, collisionTarget.GetHitLayer()))
				{
					isHit = true;
					hitPoint = hitInfo.point;
					collider = hitInfo.collider;
				}
				else if (collisionCastType == CollisionCastType.SphereCast && Physics.SphereCast(origin, collisionRadius, moveDelta, out hitInfo, castLength, collisionTarget.GetHitLayer(), QueryTriggerInteraction.Ignore))
				{
					isHit = true;
					hitPoint = hitInfo.point;
					collider = hitInfo.collider;
				}
				else
				{
					// When the cast misses, the first non-trigger collider overlapping the segment
					// end counts as a hit at that end point.
					float radius = (collisionCastType != CollisionCastType.RayCast) ? collisionRadius : 0.01f;
					Collider[] overlaps = Physics.OverlapSphere(castEnd, radius, collisionTarget.GetHitLayer());
					if (overlaps != null)
					{
						for (int i = 0; i < overlaps.Length; i++)
						{
							Collider overlap = overlaps[i];
							if (!overlap.isTrigger)
							{
								isHit = true;
								hitPoint = castEnd;
								collider = overlap;
								break;
							}
						}
					}
				}
				// Gives a goal-target hit a transform to pierce: the followed transform first,
				// otherwise the target controller's target transform.
				if (!isHit && collisionGoalTarget && collisionFeature)
				{
					isHit = true;
					hitPoint = nextPosition;
					if (isTargetLockPosition && targetTransform != null)
					{
						hitTransform = targetTransform;
					}
					else if (targetId != 0)
					{
						NorvaLixController2 battleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
						if (battleController != null)
						{
							hitTransform = battleController.GetTargetTransform();
						}
					}
				}
				// A hit collider's rigidbody object is looked up as a controller; a part is
				// resolved to its parent's id before comparing it with targetId.
				if (collisionHitTargetOnly && targetId != 0 && collider != null)
				{
					int hitId = collider.attachedRigidbody.gameObject.GetInstanceID();
					if (hitId != 0)
					{
						NorvaLixController2 hitController = GoeSkillPoolManager.Instance.GetBattleController(hitId);
						if (hitController != null && hitController.myUnitType == NorvaLix.UnitType.Parts)
						{
							hitController = hitController.GetParentBattleController();
							if (hitController != null)
							{
								hitId = hitController.GetID();
							}
						}
						if (targetId != hitId)
						{
							isHit = false;
							hitPoint = Vector3.zero;
							collider = null;
						}
					}
				}
				if (isHit)
				{
					stopBullet = true;
					// Backs off from the hit along the move direction by collisionRadius: a hit at
					// z = 10 moving along +z with radius 1 leaves the bullet at z = 9.
					nextPosition = hitPoint + -moveDelta * collisionRadius;
					myTransform.position = nextPosition;
					if (!string.IsNullOrEmpty(collisionStopSkillName))
					{
						Vector3 skillPosition = nextPosition;
						Quaternion skillRotation = myTransform.rotation;
						switch (collisionStopSkillPosition)
						{
						default:
							skillPosition = nextPosition;
							break;
						case CollisionStopSkillPosition.HitPositin:
							skillPosition = hitPoint;
							skillRotation = Quaternion.identity;
							break;
						}
						// The skill spawns on the x = 0 plane whichever position option is used.
						skillPosition.x = 0f;
						goSkillTarget(collisionStopSkillName, false, 0, 1f, skillPosition, skillRotation);
					}
					if (isPierce)
					{
						if ((bool)collider)
						{
							hitTransform = collider.transform;
						}
						if (hitTransform != null)
						{
							// Briefly parents to the hit transform to read the local pose relative
							// to it, then restores the parent, local pose and scale, so only the
							// stored offsets change.
							Vector3 localPosition = myTransform.localPosition;
							Quaternion localRotation = myTransform.localRotation;
							Vector3 localScale = myTransform.localScale;
							Transform parent = myTransform.parent;
							myTransform.parent = hitTransform;
							pierceNode = hitTransform;
							pierceLocalPosition = myTransform.localPosition;
							pierceLocalRotation = myTransform.localRotation;
							myTransform.parent = parent;
							myTransform.localPosition = localPosition;
							myTransform.localRotation = localRotation;
							myTransform.localScale = localScale;
						}
					}
				}
			}
			// Once a stop is found, the move-end skill fires, the mode changes, and fixMoveEnd
			// keeps these checks from firing again before Dead finishes.
			if (stopBullet)
			{
				goSkillTarget(moveEndSkillName, false, (!targetOnlySkillHit) ? 0 : targetId, moveEndSkillAtkPowerRate);
				if (stopMovingAtTheEnd)
				{
					setMoveMode(MoveMode.Stop);
				}
				else
				{
					if (nowMoveMode == MoveMode.Reflection)
					{
						// Reflection leaves with its last real step as the direction, since its
						// move vector is measured in screen axes.
						nowMoveVector = nextPosition - position;
						nowMoveVector.Normalize();
					}
					if (nowMoveMode != MoveMode.None && nowMoveMode != MoveMode.TargetLock && nowMoveMode != MoveMode.Bound)
					{
						setMoveMode(MoveMode.Straight);
					}
				}
				if (stopAnimationAtTheEnd)
				{
					stopAnimation();
				}
				fixMoveEnd = true;
				setStatus(Status.Dead);
			}
		}
	}

	/// <summary>
	/// Shared by Missile and BackToOwner. With no target, it picks the nearest living, searchable
	/// unit from the lists whose layers are in the hit mask, and ends the bullet when none is
	/// found. With a target, it speeds up and turns toward the target on the x = 0 plane.
	/// </summary>
	private void UpdateMoveMissile(Vector3 oldpos)
	{
		Vector3 targetPosition;
		bool targetLockPosition = getTargetLockPosition(out targetPosition);
		if (!targetLockPosition)
		{
			NorvaLixController2 temp = null;
			if (collisionTarget.CheckHitLayer(31))
			{
				GetNearestTargetDistance(NorvaLixManager.Instance.playerUnits, ref temp);
			}
			if (collisionTarget.CheckHitLayer(28))
			{
				GetNearestTargetDistance(NorvaLixManager.Instance.gimmickUnits, ref temp);
			}
			if (collisionTarget.CheckHitLayer(30))
			{
				GetNearestTargetDistance(NorvaLixManager.Instance.enemyUnits, ref temp);
			}
			if (temp == null)
			{
				setMoveMode(MoveMode.Stop);
				fixMoveEnd = true;
				setStatus(Status.Dead);
				GoDeadSkill();
			}
			else
			{
				targetId = temp.GetID();
			}
		}
		else
		{
			nowTargetPosition = targetPosition;
			nowTargetPosition.x = 0f;
			moveSpeed += pwAcceleration;
			Vector3 vector = nowTargetPosition - oldpos;
			vector.Normalize();
			if (nowHomingPower > 0.999f)
			{
				nowMoveVector = vector;
			}
			else
			{
				nowMoveVector = Vector3.Slerp(nowMoveVector, vector, Mathf.Clamp01(nowHomingPower));
				nowMoveVector.Normalize();
				// After half the time limit or half the length limit, power gains 0.05 per frame
				// for each half passed, so turning tightens late in the flight.
				if (fixedMaxMoveTime != 0f && fixedMaxMoveTime / 2f < nowMoveTime && nowHomingPower < 1f)
				{
					nowHomingPower = Mathf.Clamp01(nowHomingPower + 0.05f);
				}
				if (fixedMaxMoveLength != 0f && fixedMaxMoveLength / 2f < nowMoveLength && nowHomingPower < 1f)
				{
					nowHomingPower = Mathf.Clamp01(nowHomingPower + 0.05f);
				}
			}
		}
	}

	/// <summary>
	/// With scaling, a maxMoveTime of 4 and a skill scale of 1.5 give 6; non-positive values and
	/// non-player owners return the field unchanged.
	/// </summary>
	public float GetMaxMoveTime()
	{
		if (!refPowerUpScale || maxMoveTime <= 0f)
		{
			return maxMoveTime;
		}
		BriterenPlayerBattleController2 goePlayerBattleController = GetTopBattleController() as BriterenPlayerBattleController2;
		if (goePlayerBattleController == null)
		{
			return maxMoveTime;
		}
		float result = maxMoveTime;
		result *= goePlayerBattleController.GetSkillManager().GetSkillScale();
		return result;
	}

	public float GetMaxMoveLength()
	{
		if (!refPowerUpScale || maxMoveLength <= 0f)
		{
			return maxMoveLength;
		}
		BriterenPlayerBattleController2 goePlayerBattleController = GetTopBattleController() as BriterenPlayerBattleController2;
		if (goePlayerBattleController == null)
		{
			return maxMoveLength;
		}
		float result = maxMoveLength;
		result *= goePlayerBattleController.GetSkillManager().GetSkillScale();
		return result;
	}

	/// <summary>
	/// A lock position takes priority over targetId; a dead or missing target controller returns
	/// false with a zero position. Both paths zero x and add targetLockOffset.
	/// </summary>
	private bool getTargetLockPosition(out Vector3 lockPosition)
	{
		if (isTargetLockPosition)
		{
			lockPosition = targetLockPosition;
			lockPosition.x = 0f;
			lockPosition += targetLockOffset;
			return true;
		}
		NorvaLixController2 battleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
		if (battleController != null && !battleController.IsDead())
		{
			lockPosition = battleController.GetTargetPoint();
			lockPosition.x = 0f;
			lockPosition += targetLockOffset;
			return true;
		}
		lockPosition = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Counts as on screen only when the viewport position of localPosition is inside 0..1 on both
	/// axes; with no camera it is false.
	/// </summary>
	private bool isOnScreen()
	{
		bool result = true;
		Vector3 position = base.transform.position;
		Camera mainBattleCamera = NorvaLixManager.Instance.mainBattleCamera;
		if (mainBattleCamera != null)
		{
			position = mainBattleCamera.WorldToViewportPoint(base.transform.localPosition);
			result = isInsideHorizontal();
			if (result)
			{
				result = isInsideVertical();
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	private bool isInsideHorizontal()
	{
		bool result = true;
		Vector3 position = base.transform.position;
		Camera mainBattleCamera = NorvaLixManager.Instance.mainBattleCamera;
		if (mainBattleCamera != null)
		{
			position = mainBattleCamera.WorldToViewportPoint(base.transform.localPosition);
			if (position.x < 0f || 1f < position.x)
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	private bool isInsideVertical()
	{
		bool result = true;
		Vector3 position = base.transform.position;
		Camera mainBattleCamera = NorvaLixManager.Instance.mainBattleCamera;
		if (mainBattleCamera != null)
		{
			position = mainBattleCamera.WorldToViewportPoint(base.transform.localPosition);
			if (position.y < 0f || 1f < position.y)
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Clearing the running skill's hit list lets it hit the same units again after each bounce.
	/// </summary>
	protected virtual void ReflectEvent(Vector3 newVector)
	{
		nowMoveVector = newVector;
		goSkill(reflectHitSkillName, false, false);
		GoeSkill2 runningSkill = mySkillManager.GetRunningSkill();
		if (runningSkill != null)
		{
			runningSkill.gameObject.BroadcastMessage("ResetHitList", SendMessageOptions.DontRequireReceiver);
		}
	}

	protected virtual void BoundEvent()
	{
		goSkill(boundSkillName, false, false);
	}

	/// <summary>
	/// The angle is negated before rotating about the right axis, so positive angles tilt forward
	/// toward the bullet's up: 90 points straight up and larger values lean backward.
	/// </summary>
	private Vector3 GetLaunchVector(float angle)
	{
		Quaternion quaternion = Quaternion.AngleAxis(angle * -1f, myTransform.right);
		return quaternion * myTransform.forward;
	}

	/// <summary>
	/// Keeps the nearest unit across calls by starting from the current pick's distance, or 9999
	/// when there is none; dead, null or search-hidden units are skipped.
	/// </summary>
	private float GetNearestTargetDistance(ArrayList bcArray, ref NorvaLixController2 temp)
	{
		float nearest = (!(temp == null)) ? Vector3.Distance(myTransform.position, temp.transform.position) : 9999f;
		foreach (NorvaLixController2 bc in bcArray)
		{
			if (bc == null || bc.IsDead() || bc.CheckFeature(NorvaLix.UnitFeature.HideFromSearch))
			{
				continue;
			}
			float distance = Vector3.Distance(base.transform.position, bc.transform.position);
			if (distance < nearest)
			{
				nearest = distance;
				temp = bc;
			}
		}
		return nearest;
	}

	/// <summary>
	/// With a lock position, the skill runs through the owner's skill manager with target id 0.
	/// Otherwise it runs through the target's own manager, which must be in battle, with targetId,
	/// unless forceExecMyself sends it through the owner's. A missing piece skips it without error.
	/// </summary>
	protected void goTargetSkill(string skillPath, Vector3 pos, Quaternion rot, float atkPowerRate, bool forceExecMyself = false)
	{
		if (string.IsNullOrEmpty(skillPath))
		{
			return;
		}
		int id = GetID();
		float atkPower = GetAtkPower() * atkPowerRate;
		int atkCriticalPower = GetAtkCriticalPower();
		int atkHitRitu = GetAtkHitRitu();
		if (isTargetLockPosition)
		{
			NorvaLixController2 topBattleController = GetTopBattleController();
			if (topBattleController == null)
			{
				return;
			}
			BriterenSkillManager2 skillManager = topBattleController.GetSkillManager();
			if (skillManager == null)
			{
				return;
			}
			GameObject skill = skillManager.ExecParallelAssetPoolSkill(pos, rot, GetTopOwnerID(), id, skillPath, atkPower, GetAtkAttribute(), NorvaLix.PartsType.Body, false, 1f, atkCriticalPower, atkHitRitu, 0, false);
			if (copyTargetInfoToSkill)
			{
				CopyTargetInfo(skill);
			}
		}
		else if (targetId != 0)
		{
			BriterenSkillManager2 goeSkillManager = null;
			if (!forceExecMyself)
			{
				NorvaLixController2 battleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
				if (battleController == null)
				{
					return;
				}
				if (!battleController.IsBattle())
				{
					return;
				}
				goeSkillManager = battleController.GetSkillManager();
			}
			else
			{
				NorvaLixController2 topBattleController2 = GetTopBattleController();
				if (topBattleController2 == null)
				{
					return;
				}
				goeSkillManager = topBattleController2.GetSkillManager();
			}
			if (goeSkillManager == null)
			{
				return;
			}
			GameObject skill = goeSkillManager.ExecParallelAssetPoolSkill(pos, rot, GetTopOwnerID(), id, skillPath, atkPower, GetAtkAttribute(), NorvaLix.PartsType.Body, false, 1f, atkCriticalPower, atkHitRitu, targetId, false);
			if (copyTargetInfoToSkill)
			{
				CopyTargetInfo(skill);
			}
		}
	}

	/// <summary>
	/// Places the skill at the lock point plus offset, or at the target's target point; with
	/// neither, nothing runs.
	/// </summary>
	private void goTargetSkill(string skillPath)
	{
		if (!string.IsNullOrEmpty(skillPath))
		{
			if (isTargetLockPosition)
			{
				goTargetSkill(skillPath, targetLockPosition + targetLockOffset, Quaternion.identity, 1f);
			}
			else if (targetId != 0)
			{
				NorvaLixController2 battleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
				if (!(battleController == null))
				{
					goTargetSkill(skillPath, battleController.GetTargetPoint(), Quaternion.identity, 1f);
				}
			}
		}
	}

	private void setAlphaAnimation(float alpha, float fadeTime)
	{
		if ((bool)myAvatar)
		{
			myAvatar.SetAlphaAnimation(alpha, fadeTime, false);
		}
	}

	private void stopAnimation()
	{
		if ((bool)myAvatar)
		{
			myAvatar.StopSkillAnimation(true);
		}
	}

	/// <summary>
	/// The next updateMove that reaches the end checks ends the move.
	/// </summary>
	public void SetForceEndFlag()
	{
		forceMoveEnd = true;
	}

	/// <summary>
	/// Ends the move offsetTime after the current move time: at 3 seconds with an offset of 0.5,
	/// the move ends at 3.5.
	/// </summary>
	public void SetMoveEndTime(float offsetTime)
	{
		fixedMaxMoveTime = nowMoveTime + offsetTime;
	}

	/// <summary>
	/// Counts down after each frame's end, skipping frames where the owner is in hit stop.
	/// </summary>
	protected IEnumerator waitTime(float time)
	{
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!isOwnerHitStop())
			{
				time -= Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// The owner's hit stop; a bullet whose owner controller is gone never waits for one.
	/// </summary>
	private bool isOwnerHitStop()
	{
		NorvaLixController2 topBattleController = GetTopBattleController();
		return (bool)topBattleController && topBattleController.GetSkillManager().IsHitStop();
	}

	/// <summary>
	/// Only started after isOwnerHitStop returned true, which needs the owner to exist.
	/// </summary>
	protected IEnumerator waitHitStop()
	{
		while (GetTopBattleController().GetSkillManager().IsHitStop())
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Passes a followed transform when there is one, otherwise the lock position, which may never
	/// have been set.
	/// </summary>
	private void CopyTargetInfo(GameObject obj)
	{
		if (!obj)
		{
			return;
		}
		GoeSkill2 skill = obj.GetComponent<GoeSkill2>();
		if ((bool)skill)
		{
			skill.SetSkillTargetId(GetEnemyTargetID());
			if ((bool)targetTransform)
			{
				skill.SetSkillTargetNode(targetTransform);
			}
			else
			{
				skill.SetSkillTargetPosition(targetLockPosition);
			}
		}
	}
}
