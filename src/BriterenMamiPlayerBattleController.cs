/*
 * Runs a character's special attack as a chain of coroutines, one per MagicaAttackMode, where each
 * coroutine ends by asking ChangeMagicaAttackMode for the next mode. A normal skill goes target
 * lock, jump, wait, landing. A tap skill takes the same path with its own timings and a fixed
 * offset move. When CheckSpecualWeapon holds, a normal skill branches at target lock into cannon
 * jump, cannon attack and cannon landing: a train object is summoned, a skill is fired at a chosen
 * position, and the character lands. Every transition stops all attack coroutines before starting
 * the next, so at most one runs at a time. Private fields such as attackPosition, attackHooked and
 * trainEndPosition carry values from one mode to the next.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class BriterenMamiPlayerBattleController : GoeMagicaPlayerBattleController
{
	/// <summary>
	/// Steps of the attack sequence. None is idle, and both IsTapSkillInterval and Is2ndAttackMode
	/// report true for every other value.
	/// </summary>
	public enum MagicaAttackMode
	{
		None = 0,
		TargetLock,
		Jump,
		AttackWait,
		Landing,
		CannonJump,
		CannonAttack,
		CannonLanding,
	}
	
	/// <summary>
	/// Set only by ChangeMagicaAttackMode and DiscardMagicaAttack; resetMagicaData sets it directly
	/// to None.
	/// </summary>
	private MagicaAttackMode magicaAttackMode;
	/// <summary>
	/// Handed to the summoned train through SetEnemyTargetData in SummonTrain.
	/// </summary>
	private int attackTargetId;
	private Vector3 attackTargetPos;
	private float attackTargetRadius;
	/// <summary>
	/// Recorded at target lock. Landing uses the height difference from here to shift the ground
	/// search back toward the starting height.
	/// </summary>
	private Vector3 attackStartPos;

	[Header("タップ攻撃移動")]
	public float tapDelayTime;
	public float tapMoveTime = 1;
	public iTween.EaseType tapMoveEaseType = iTween.EaseType.linear;
	/// <summary>
	/// Tap move offset, multiplied by the model scale, with z mirrored when the character faces
	/// negative z.
	/// </summary>
	public Vector3 tapMovePos;

	[Header("通常攻撃移動")]
	public float jumpDelayTime;
	public float jumpMoveTime = 1;
	public iTween.EaseType jumpMoveEaseType = iTween.EaseType.linear;
	private Vector3 jumpStartPos;
	/// <summary>
	/// Set 50 units ahead along z at target lock, but the jump reads only its y.
	/// </summary>
	private Vector3 attackPosition;
	/// <summary>
	/// True only when setHookTarget succeeded in this attack, which makes the jump follow the
	/// hooked target's height.
	/// </summary>
	private bool attackHooked;
	
	[Header("攻撃")]
	public float attackWaitTime = 1;
	public float tapAttackWaitTime = 1;
	
	[Header("着地")]
	public float landingMoveTime = 1;
	public float landingTapMoveTime = 1;
	public float landingSearchLength = 3f;
	public float landingTapSearchLength = 3f;
	public float landingSearchHeight = 20f;
	public Vector3 landingSearchPos = new Vector3(0,0,0);
	public Vector3 landingTapSearchPos = new Vector3(0, 0, 0);
	public iTween.EaseType landingMoveEaseType = iTween.EaseType.linear;
	public float landingHeight = 2f;
	public float landingHeightTime = 0.5f;
	public float landingTapHeight = 2f;
	public float landingTapHeightTime = 0.5f;
	/// <summary>
	/// Extra arc height per unit of drop. For example, a base height of 2 and a fall of 6 gives 2 +
	/// 0.333 * 6 ≈ 4.0, before the skill scale is applied.
	/// </summary>
	public float landingAddHeightBy1m = 0.333f;

	public float landingCannonMoveTime = 1;
	public float landingCannonSearchLength = 3f;
	public Vector3 landingCannonSearchPos = new Vector3(0, 0, 0);
	public float landingCannonHeight = 2f;
	public float landingCannonHeightTime = 0.5f;

	[Header("列車砲")]
	public string cannonJumpStartSkillName;
	public string cannonJumpEndSkillName;
	public string cannonFireSkillName;
	public string cannonLandingSkillName;
	public float trainMoveZ = 100f;
	public float trainBaseScale = 1.0f;
	/// <summary>
	/// Computed in the cannon jump, then reused by the cannon attack as the base of its default
	/// fire position.
	/// </summary>
	private Vector3 trainEndPosition;
	public Vector3 trainEndPositionPrincessOffset;
	public Vector3 mamiDropOffsetPosition;
	public float mamiDropStartY;
	public float cannonDropDelayTime = 1.0f;
	private Vector3 mamiEndPosition;
	public string trainAssetName;

	[Header("列車砲カメラ")]
	public bool useTrainCamera = true;
	public float trainCameraFocusTime = 0.2f;
	public float trainCameraFocusSize = 5f;
	public Vector3 trainCameraOffsetPosition;

	[Header("列車砲攻撃")]
	public float cannonAttackDelayTime = 1.0f;
	public float cannonAttackCameraDelayTime = 1.0f;
	public float cannonAttackHitDelayTime = 1.0f;
	public float cannonAttackWaitTime = 4f;
	public Vector3 trainAttackPositionOffset;
	public BriterenSkillTargetSelector cannonAttackTargetSelector = new BriterenSkillTargetSelector();
	public string[] cannonAttackSkillName;

	[Header("列車砲着弾カメラ")]
	public bool useFireCamera = true;
	public float fireCameraFocusTime = 0.2f;
	public float fireCameraFocusSize = 5f;
	public Vector3 fireCameraOffsetPosition;


	/// <summary>
	/// Adds the cannon skills and the train asset to the bundle list so they are loaded along with
	/// the base ones. Only the array is null-checked; the single names are added as they are.
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		abnames.Add(cannonJumpStartSkillName);
		abnames.Add(cannonJumpEndSkillName);
		abnames.Add(cannonFireSkillName);
		abnames.Add(cannonLandingSkillName);
		abnames.Add(trainAssetName);
		if (cannonAttackSkillName != null)
		{
			for (int index = 0; index < cannonAttackSkillName.Length; ++index)
			{
				abnames.Add(cannonAttackSkillName[index]);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Without the special weapon, the magica skill preview data is dropped.
		if (!CheckSpecualWeapon())
		{
			IgnoreMagicaSkillPreviewData();
		}
	}

	/// <summary>
	/// Only records the type and index here. The base skill itself is started later, in the jump
	/// coroutine, so that it begins together with the jump.
	/// </summary>
	public override void GoNormalSkill(int index, bool isMain)
	{
		// 通常攻撃
		magicaAttackType = MagicaAttackType.NormalSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.NormalSkill,index);
	}

	public override void GoTapSkill(int index)
	{
		// タップ攻撃
		magicaAttackType = MagicaAttackType.TapSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.TapSkill,index);
	}

	protected override void resetMagicaData()
	{
		base.resetMagicaData();
		// Coroutines are stopped before the mode is cleared, so that no running step can move the
		// mode on again afterwards.
		stopAttackCoroutine();
		magicaAttackMode = MagicaAttackMode.None;
	}
	
	protected override void CancelMagicaAttack()
	{
		base.CancelMagicaAttack();
	}

	protected override void DiscardMagicaAttack()
	{
		base.DiscardMagicaAttack();
		magicaAttackMode = MagicaAttackMode.None;
		stopAttackCoroutine();
	}

	protected override void StartMagicaAttack(MagicaAttackType atkType,int index)
	{
		base.StartMagicaAttack(atkType,index);
		// Every attack begins at TargetLock, which then picks the jump or the cannon path.
		ChangeMagicaAttackMode(MagicaAttackMode.TargetLock);
	}
	
	/// <summary>
	/// Central transition. Coroutines are started by string name, so each name here must match a
	/// method name exactly; renaming a coroutine silently stops the chain. A step that calls this
	/// as its last statement is itself stopped by stopAttackCoroutine, which is harmless because it
	/// has nothing left to run.
	/// </summary>
	private void ChangeMagicaAttackMode(MagicaAttackMode newmode)
	{
		// A pending cancel turns any requested mode into None, so the chain ends at the next
		// transition.
		if(attackCancel){
			newmode = MagicaAttackMode.None;
		}
		this.magicaAttackMode = newmode;
		stopAttackCoroutine();

		string funcName = null;
		switch (newmode)
		{
		case MagicaAttackMode.None:
			{
				// Leaving the attack restores movement and facing, stops the skill animation,
				// releases any hook and hides the weapon.
				setMagicaMove(false, true, true);
				ResetDirLockTime();
				SetDir(myTransform.forward);
				SetDirMode(NorvaLix.DirMode.TargetEnemy, false);
				StopSkillAnimation(false);
				releaseHookTarget();

				SetWeapon(false);
			}
			break;
		case MagicaAttackMode.TargetLock:
			funcName = "startMagicaAttackTargetLock";
			break;
		case MagicaAttackMode.Jump:
			funcName = "startMagicaAttackJump";
			break;
		case MagicaAttackMode.AttackWait:
			funcName = "startMagicaAttackWait";
			break;
		case MagicaAttackMode.Landing:
			funcName = "startMagicaAttackLanding";
			break;
		case MagicaAttackMode.CannonJump:
			funcName = "startMagicaAttackCannonJump";
			break;
		case MagicaAttackMode.CannonAttack:
			funcName = "startMagicaAttackCannonAttack";
			break;
		case MagicaAttackMode.CannonLanding:
			funcName = "startMagicaAttackCannonLanding";
			break;
		}

		if (funcName != null)
		{
			StartCoroutine(funcName);
		}
	}

	/// <summary>
	/// StopCoroutine with a string only affects coroutines started by that same name, which matches
	/// how ChangeMagicaAttackMode starts them.
	/// </summary>
	private void stopAttackCoroutine()
	{
		StopCoroutine("startMagicaAttackTargetLock");
		StopCoroutine("startMagicaAttackJump");
		StopCoroutine("startMagicaAttackWait");
		StopCoroutine("startMagicaAttackLanding");
		StopCoroutine("startMagicaAttackCannonJump");
		StopCoroutine("startMagicaAttackCannonAttack");
		StopCoroutine("startMagicaAttackCannonLanding");
	}
	
	//-------------------------------


	protected override bool IsTapSkillInterval()
	{
		if (magicaAttackMode != MagicaAttackMode.None)
		{
			return true;
		}
		return false;
	}

	public override bool Is2ndAttackMode()
	{
		// 2撃目状態
		if (magicaAttackMode != MagicaAttackMode.None)
		{
			return true;
		}
		return false;
	}
	//-------------------------------
	
	/// <summary>
	/// ターゲット追従
	/// </summary>
	/// <returns>The magica attack target lock.</returns>
	IEnumerator startMagicaAttackTargetLock()
	{
		// Stops any running tween and waits out hit stop before the attack shows the weapon and
		// takes over movement.
		iTween.Stop(myGameObject);
		yield return StartCoroutine(waitHitStop());

		SetWeapon(true);
		setMagicaMove(true, true, true);
		attackStartPos = myTransform.position;
		attackPosition = myTransform.position;
		attackHooked = false;
		// Zeroing x and y keeps only the z part of forward. For example, forward (0.6, 0, 0.8)
		// moves attackPosition 40 units along z.
		Vector3 fv = myTransform.forward;
		fv.x = 0;
		fv.y = 0;
		attackPosition += fv * 50f;

		if (magicaAttackType == MagicaAttackType.NormalSkill)
		{
			// 列車砲
			if (CheckSpecualWeapon())
			{
				// The cannon path skips hooking and the normal jump entirely.
				ChangeMagicaAttackMode(MagicaAttackMode.CannonJump);
				yield break;
			}

			// 通常
			if (setHookTarget(true, 0, myTransform.position, magicaPlayrBodyData, out hookTargetId, out hookTarget, out hookTargetPosition))
			{
				attackHooked = true;
				attackPosition.y = hookTargetPosition.y;
			}
		}
		// Tap skills and normal skills without the special weapon both continue to the jump.
		ChangeMagicaAttackMode(MagicaAttackMode.Jump);
	}

	/// <summary>
	/// ジャンプ開始
	/// </summary>
	/// <returns>The magica attack jump.</returns>
	IEnumerator startMagicaAttackJump()
	{
		SetDirMode(NorvaLix.DirMode.Free, false);
		jumpStartPos = myTransform.position;

		if (magicaAttackType == MagicaAttackType.NormalSkill)
		{
			// 通常攻撃開始
			base.GoNormalSkill(magicaAttackSkillIndex, true);

			// Delays of 0.01 or less are skipped, so no wait is started for them.
			if (jumpDelayTime > 0.01f)
			{
				yield return StartCoroutine(waitTime(jumpDelayTime));
			}

			// Only y changes, so the jump rises or falls straight to the target height without
			// moving horizontally.
			Vector3 mypos = myTransform.position;
			Vector3 tpos = mypos;
			// hookTargetPosition is read only when setHookTarget found a target; otherwise the
			// height set at target lock is kept.
			if (attackHooked)
			{
				attackPosition.y = hookTargetPosition.y;
			}
			tpos.y = attackPosition.y;

			startMove(mypos, tpos, jumpMoveTime, jumpMoveEaseType);
			yield return StartCoroutine(waitTime(jumpMoveTime));
		}
		else if (magicaAttackType == MagicaAttackType.TapSkill)
		{
			// タップ攻撃
			base.GoTapSkill(magicaAttackSkillIndex);

			if (tapDelayTime > 0.01f)
			{
				yield return StartCoroutine(waitTime(tapDelayTime));
			}

			float scl = mySkillManager.GetModelScale();
			Vector3 mypos = myTransform.position;
			Vector3 offset = tapMovePos * scl;
			// Mirrors the offset for a character facing negative z. For example, tapMovePos (0, 1,
			// 2) at scale 1.5 becomes (0, 1.5, -3).
			if (myTransform.forward.z < 0)
			{
				offset.z = -offset.z;
			}
			Vector3 tpos = mypos + offset;
			startMove(mypos, tpos, tapMoveTime, tapMoveEaseType);
			yield return StartCoroutine(waitTime(tapMoveTime));
		}
		ChangeMagicaAttackMode(MagicaAttackMode.AttackWait);
	}
	
	/// <summary>
	/// 攻撃時間待ち
	/// </summary>
	/// <returns>The magica attack wait.</returns>
	IEnumerator startMagicaAttackWait()
	{
		// Attack types other than normal and tap skip the wait and go straight to landing.
		if (magicaAttackType == MagicaAttackType.NormalSkill)
		{
			yield return StartCoroutine(waitTime(attackWaitTime));
		}
		else if (magicaAttackType == MagicaAttackType.TapSkill)
		{
			yield return StartCoroutine(waitTime(tapAttackWaitTime));
		}
		ChangeMagicaAttackMode(MagicaAttackMode.Landing);
	}

	/// <summary>
	/// 着地
	/// </summary>
	/// <returns>The magica attack landing.</returns>
	IEnumerator startMagicaAttackLanding()
	{
		// Fallback values used when the attack type is neither normal nor tap.
		float movtime = 1.0f;
		float htime = 1.0f;
		float height = 1.0f;
		if (magicaAttackType == MagicaAttackType.NormalSkill)
		{
			movtime = landingMoveTime;
			htime = landingHeightTime;
			height = landingHeight;
		}
		else if (magicaAttackType == MagicaAttackType.TapSkill)
		{
			movtime = landingTapMoveTime;
			htime = landingTapHeightTime;
			height = landingTapHeight;
		}
		// The arc height uses the skill scale, while the tap move uses the model scale.
		float scl = mySkillManager.GetSkillScale();
		Vector3 mypos = myTransform.position;
		Vector3 tpos = Vector3.zero;
		// For example, starting at y 0 and now at y 5 gives -5, which lowers the search origin to
		// the starting height.
		float offsetY = attackStartPos.y - mypos.y;
		
		if (magicaAttackType == MagicaAttackType.NormalSkill)
		{
			//地面探し1
			bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, landingSearchPos + new Vector3(0,offsetY,0), landingSearchLength, 0f, true, landingSearchHeight, out tpos);
		}
		else if (magicaAttackType == MagicaAttackType.TapSkill)
		{
			bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, landingTapSearchPos + new Vector3(0,offsetY,0), landingTapSearchLength, 0f, true, landingSearchHeight, out tpos);
		}

		// Clamped at zero, so a landing spot above the character adds no extra arc height.
		float h = Mathf.Max(mypos.y - tpos.y, 0);
		height += landingAddHeightBy1m * h;
		
		// tpos comes from the landing search's out value, or stays zero when neither branch ran.
		startMoveWithHeight2(mypos, tpos, movtime, landingMoveEaseType, height * scl, htime);
		yield return StartCoroutine(waitTime(movtime));
		
		setMagicaMove(false, true, true);
		ChangeMagicaAttackMode(MagicaAttackMode.None);
	}

	/// <summary>
	/// 列車砲ジャンプ開始.
	/// </summary>
	/// <returns>The magica attack cannon jump.</returns>
	IEnumerator startMagicaAttackCannonJump()
	{
		SetDirMode(NorvaLix.DirMode.Free, false);
		// Hides the HP display for the cannon sequence.
		CloseHpPoint();

		trainEndPosition = myTransform.position;

		// 列車砲開始 -> スキル
		GoeSkill2 skill = ExecSkill(true, cannonJumpStartSkillName);

		trainEndPosition = myTransform.position;

		// Without a stage, the train ends at the character's own position; with a stage, it ends
		// at the princess area plus the offset scaled by trainBaseScale.
		GoeStage2 stage = NorvaLixManager.Instance.GetStageScr();
		if (stage)
		{
			Vector3 princessPos = stage.PrincessAreaObject.transform.position;
			trainEndPosition = princessPos + trainEndPositionPrincessOffset * trainBaseScale;
		}

		// x is forced to 0, which puts the train on the center line.
		trainEndPosition.x = 0;

		// Waits for the start skill's interval, or 0.5 seconds when no skill object was returned.
		float wtime = skill != null ? skill.GetIntervalTime() : 0.5f;
		yield return StartCoroutine(waitTime(wtime));

		
		// 列車召喚 -> 列車
		Vector3 trainStartPosition = trainEndPosition;
		// The train spawns trainMoveZ behind its end point. For example, an end z of 10 and
		// trainMoveZ of 100 gives a start z of -90.
		trainStartPosition.z -= trainMoveZ;
		SummonTrain(trainStartPosition, trainBaseScale);
		
		// カメラ移動 -> 列車
		if(useTrainCamera && !NorvaLixManager.Instance.GetCameraScr().CheckAutoCameraLock())
		{
			if (NorvaLixManager.Instance.battleMode != NorvaLixManager.BattleMode.Preview)//プレビュー以外
			{
				Vector3 cpos = trainEndPosition + trainCameraOffsetPosition;
				NorvaLixManager.Instance.GetCameraScr().setAutoCameraToPosition(cpos, trainCameraFocusSize, trainCameraFocusTime, false, false, true, false, Goe2DCameraController.EndLimitMode.None);
			}
		}
		yield return StartCoroutine(waitTime(cannonDropDelayTime));
		
		// あとは落下だけ -> まみ
		mamiEndPosition = trainEndPosition + mamiDropOffsetPosition * trainBaseScale;
		mamiEndPosition.y += colliderHeight * (CheckPowerUpSweets() ? GetPowerUpScale() : 1);
		mamiEndPosition.y += mamiDropStartY;
		// The character is placed directly, with rotation reset, rather than tweened.
		myTransform.rotation = Quaternion.identity;
		myTransform.position = mamiEndPosition;
		ExecSkill(true, cannonJumpEndSkillName);

		yield return StartCoroutine(waitTime(cannonAttackDelayTime));
		ChangeMagicaAttackMode(MagicaAttackMode.CannonAttack);
	}

	/// <summary>
	/// 列車砲撃ち出し開始.
	/// </summary>
	/// <returns>The magica attack cannon attack.</returns>
	IEnumerator startMagicaAttackCannonAttack()
	{
		// 列車砲発射 -> スキル
		ExecSkill(true, cannonFireSkillName);

		bool setToFirePosition = false;
		// Fallback aim 50 units along z from the train end, used when neither targeting mode
		// applies and no stage exists.
		Vector3 firePosition = trainEndPosition + new Vector3(0,0,50f);
		// Int slot 0 of the body data chooses the aim: 2 targets the center of all enemies'
		// bounding box, 1 targets an enemy picked by the selector, and any other value uses the
		// enemy area.
		if (IsTrainCannonAttackToEnemiesCenter())
		{
			// 敵集団の中心
			NorvaLixManager.Instance.calcAllEnemyBoundingBox();
			Bounds bounds = NorvaLixManager.Instance.GetAllEnemyBoundingBox();
			firePosition = bounds.center;
			setToFirePosition = true;
		}
		else if (IsTrainCannonAttackToEnemy())
		{
			// 敵
			InitializeCannonAttackTargetSelector();
			SetCannonAttackTarget();
			// An id of 0 means no enemy was chosen, so the aim falls through to the enemy area.
			if (GetEnemyTargetID() != 0)
			{
				firePosition = GetEnemyTargetPoint();
				setToFirePosition = true;
			}
		}

		if (setToFirePosition)
		{
			GoeStage2 stage = NorvaLixManager.Instance.GetStageScr();
			if (stage != null)
			{
				// Enforces a minimum z distance from the character's own target point. For
				// example, with its own z at 0, a limit of 8 and an enemy at z 5, the aim becomes
				// z 8 before the stage adjusts it.
				Vector3 distanceToTarget = firePosition - GetTargetPoint();
				if (distanceToTarget.z > GetMinLimitDistanceTrainCannonAttack())
				{
					firePosition = stage.AdjustPositionBetweenPlayerAndEnemyArea(firePosition, true) + trainAttackPositionOffset;
				}
				else
				{
					Vector3 targetPoint = GetTargetPoint();
					targetPoint.z += GetMinLimitDistanceTrainCannonAttack();
					firePosition = stage.AdjustPositionBetweenPlayerAndEnemyArea(targetPoint, true) + trainAttackPositionOffset;
				}
			}
		}
		else
		{
			// ターゲットなしは、敵フィールドの中心位置に
			GoeStage2 stage = NorvaLixManager.Instance.GetStageScr();
			// With no target, aims at the enemy area plus the offset. Without a stage, the
			// fallback aim is kept.
			if (stage)
			{
				Vector3 enemyGroupPos = stage.enemyAreaObject.transform.position;
				firePosition = enemyGroupPos + trainAttackPositionOffset;
			}
		}

		// 発射カメラ移動はちょっとディレイ
		yield return StartCoroutine(waitTime(cannonAttackCameraDelayTime));
		if (useFireCamera)
		{
			if (NorvaLixManager.Instance.battleMode != NorvaLixManager.BattleMode.Preview)//プレビュー以外
			{
				// Frames all enemies for the impact, again skipped in preview.
				AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode.AllEnemy, fireCameraFocusTime, fireCameraFocusSize, null, false, false, Goe2DCameraController.EndLimitMode.None);
			}
		}
		yield return StartCoroutine(waitTime(cannonAttackHitDelayTime));

		// 攻撃発射 -> スキル
		int skilllv = GetSkillLevel();
		// The skill level selects the entry, so level 1 uses index 0.
		string fireSkillName = cannonAttackSkillName[skilllv - 1];
		// Fired at the chosen position with identity rotation and a scale of 1.
		GoDirectSkill(fireSkillName, false, firePosition, Quaternion.identity, 1f);

		// 攻撃時間は？
		yield return StartCoroutine(waitTime(cannonAttackWaitTime));//着弾まで
		// Landing starts after the fixed wait, not after the fired skill reports anything.
		ChangeMagicaAttackMode(MagicaAttackMode.CannonLanding);
	}

	/// <summary>
	/// 着地
	/// </summary>
	/// <returns>The magica attack cannonj landing.</returns>
	IEnumerator startMagicaAttackCannonLanding()
	{
		// 通常攻撃着地 -> スキル
		ExecSkill(true, cannonLandingSkillName);

		float movtime = landingCannonMoveTime;
		float htime = landingCannonHeightTime;
		float height = landingCannonHeight;

		float scl = mySkillManager.GetSkillScale();
		Vector3 mypos = myTransform.position;
		Vector3 tpos = Vector3.zero;
		// Unlike the normal landing, no start-height offset is applied, so the search is relative
		// to the position the character was placed at.
		float offsetY = 0;
		bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, landingCannonSearchPos + new Vector3(0,offsetY,0), landingCannonSearchLength, 0f, true, landingSearchHeight, out tpos);
		
		// Same extra-height rule as the normal landing, using the cannon's own base height and
		// timing.
		float h = Mathf.Max(mypos.y - tpos.y, 0);
		height += landingAddHeightBy1m * h;
		
		startMoveWithHeight2(mypos, tpos, movtime, landingMoveEaseType, height * scl, htime);
		yield return StartCoroutine(waitTime(movtime));
		
		setMagicaMove(false, true, true);
		ChangeMagicaAttackMode(MagicaAttackMode.None);
	}


	//-- 列車召喚 ----------------
	private GameObject SummonTrain(Vector3 pos, float modelScl)
	{
		// Takes the train from the object pool at the given position. When creation fails, it
		// returns null and configures nothing.
		Quaternion rot = Quaternion.identity;
		GameObject asset = BriterenPatchManager.Instance.GetAssetBundleObject (myGameObject, trainAssetName) as GameObject;
		GameObject summonObject = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, asset, pos, rot);
		if(summonObject)
		{
			GoeExBulletBattleController bulletCtrl = summonObject.GetComponent<GoeExBulletBattleController>();

			// Sets this unit as the top owner of the train's skills.
			bulletCtrl.GetSkillManager().SetTopOwnerID(GetID());
			bulletCtrl.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

			float o_scl = mySkillManager.GetSkillScale();		   	   // ユニット全体のプレビューで指定されているスケール
			bulletCtrl.myTransform.localScale = new Vector3(modelScl,modelScl,modelScl);	   // カードに指定されているスケール
			bulletCtrl.GetSkillManager().SetSkillScale(o_scl);	   // 親から受け継いだスケール
			// The train inherits this unit's attack power, hit power, attribute and enemy target,
			// so its hits count as this unit's attack.
			bulletCtrl.atkPower = GetAtkPower();
			bulletCtrl.hitRituPower = GetAtkHitPower();
			bulletCtrl.SetParentBattleController(this);
			bulletCtrl.attributeType = GetAtkAttribute();
			bulletCtrl.SetEnemyTargetData(attackTargetId);
			bulletCtrl.myAvatar.AdjustEdgeSizeNow(true);
		}
		
		return summonObject;
	}
	
	//-- 列車砲 -----------------
	/// <summary>
	/// プレイヤーが装備している武器がオートターゲットの列車砲か否か
	/// </summary>
	/// <returns><c>true</c> 列車砲 <c>false</c> 通常武器</returns>
	private bool IsTrainCannonAttackToEnemy()
	{
		// True only when int slot 0 of the body data equals 1. A value of 2 is handled by
		// IsTrainCannonAttackToEnemiesCenter.
		if(magicaPlayrBodyData != null && magicaPlayrBodyData.GetIntData(0) == 1)
		{
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// プレイヤーが装備している武器が、敵単体を対象とせず、
	/// ひたすら敵グループの座標に飛ばす列車砲かどうか
	/// </summary>
	/// <returns><c>true</c> 単体を追跡しない列車砲 <c>false</c> 単体追跡可能な列車砲</returns>
	private bool IsTrainCannonAttackToEnemiesCenter()
	{
		if(magicaPlayrBodyData != null && magicaPlayrBodyData.GetIntData(0) == 2)
		{
			return true;	
		}
		return false;
	}
	
	private float GetMinLimitDistanceTrainCannonAttack()
	{
		// Returns float slot 0 when it is positive; otherwise 0, which leaves the minimum-distance
		// check with no extra margin.
		if(magicaPlayrBodyData != null)
		{
			float distance = magicaPlayrBodyData.GetFloatData(0);
			if(distance > 0)
			{
				return distance;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// 現在、装備している武器の戦略に基づいて、列車砲のターゲット件場数を初期化する.
	/// </summary>
	private void InitializeCannonAttackTargetSelector()
	{
		if(magicaPlayrBodyData != null && cannonAttackTargetSelector != null)
		{
			// Int slot 1 of the body data is cast directly to the selector's mode.
			cannonAttackTargetSelector.targetSelectMode = (BriterenSkillTargetSelector.TargetSelectMode)magicaPlayrBodyData.GetIntData(1);
		}
	}
	
	/// <summary>
	/// 装備武器の列車砲のターゲットを設定する
	/// </summary>
	private void SetCannonAttackTarget()
	{
		// Searches from the character's position with the hit mask. A choice of 0 is ignored, so
		// the previously stored enemy target stays in place.
		if(this.myTransform != null && this.mySkillManager != null)
		{
			// 現在、装備している武器に設定された対象条件で射撃。
			cannonAttackTargetSelector.SearchTarget(myTransform.position,GetHitLayerMask(false,true,false,false),this.mySkillManager.GetSkillScale(), true);
			if(cannonAttackTargetSelector.GetTargetCount() > 0)
			{
				int id = cannonAttackTargetSelector.ChoiceTarget();
				if(id != 0)
				{
					this.SetEnemyTargetData(id);
				}
			}
		}
	}
}
