/*
 * Runs a four-stage attack for one battle controller by registering coroutine modes with a
 * NorvaLixCommon mode runner. The first stage captures a hook target and plays a transform skill.
 * The second dashes the character at the target, and the third searches for a landing spot and
 * arcs down to it before the runner returns to the idle mode. Init must run first: it binds the
 * controller, registers the four modes and points the GoeMagicaMove tweener, which the modes use
 * for position and rotation tweens, at the controller's object. Update and LateUpdate forward to
 * the common system each frame, and LateUpdate also keeps the dash trail glued to the controller.
 * Hit-stop notifications pause and resume both helpers together.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BriterenElzaSystem
{
    /// <summary>
    /// Mode IDs given to AddMode, StartAttack, ChangeMode and EndAttack; Init maps each one to one
    /// of the coroutines below, and the attack runs TransformIn, then AttackMove, then
    /// TransformOutLanding, then None.
    /// </summary>
    public const int Mode_None = 0;
    public const int Mode_TransformIn = 1;
    public const int Mode_AttackMove = 2;
    public const int Mode_TransformOutLanding = 3;

    [Header("エルザ固有設定")]
    public float attackOffsetX;

	[Header("エルザ攻撃変身")]
    public string transformInTapSkillName;
    public string transformInNormalSkillName;
    [Header("エルザ攻撃バックステップ")]
    public float backStepLength = 5f;

	[Header("エルザ攻撃移動")]
	public string attackMoveSkillName;
	public float attackMoveDelayTime = 0.5f;
	/// <summary>
	/// The dash covers everything beyond this distance from the target at constant speed, and only
	/// this last stretch uses the eased second move.
	/// </summary>
	public float attackMoveUnifomDistance = 10f;
	public float attackMoveUnifomSpeed = 100f;
	public float attackMoveOffsetY;
    [Header("エルザ攻撃")]
    public string attackMove2SkillName;
    public float attackMove2Length = 5f;
    public float attackMove2Time = 0.5f;
    public iTween.EaseType attackMove2EaseType = iTween.EaseType.linear;
    public float attackMove2WaitTime = 1f;

    [Header("突撃用トレイルエフェクト")]
    public GameObject trailEffectPrefab;

    /// <summary>
    /// trailLink tells UpdateTrail to keep moving trailObject; stopTrail clears both so that the
    /// fading object is left alone afterwards.
    /// </summary>
    Transform trailObject;
    bool trailLink;

    [Header("エルザ変身解除着地")]
    public string transformOutLandingSkillName;
    /// <summary>
    /// Landing search settings are passed straight to NorvaLixManager.CalcLandingPosition in
    /// startModeTransformOutLanding.
    /// </summary>
    public Vector3 landingSearchPos = new Vector3(0f, 5f, -7f);
    public float landingSearchHeight = 20f;
    public Vector2 landingSearchWidth = new Vector2(-7f, 3f);
    public iTween.EaseType landingMoveEaseType = iTween.EaseType.linear;
	public float landingMoveTime = 0.5f;
	public float landingHeight = 2f;
	public float landingHeightTime = 0.5f;
	public float landingRotationTime = 0.8f;
	public iTween.EaseType landingRotationEaseType = iTween.EaseType.linear;
    public float landingWaitTime = 0.5f;

    [Header("（敵）エルザ設定")]
    public float enemyLandingColliderHeight;
    /// <summary>
    /// Used as the z clamp range (x as minimum, y as maximum) for an enemy's landing point when
    /// areaLimit is true.
    /// </summary>
    public Vector2 areaLimitMinMax;
    public string enemyBackstepSkillName;
    public float enemyBackStepLength;

	[Header("エルザコスチューム設定")]
    public string initCostumeName = "init";
    public string attackStartCostumeName = "start_attack";
    public string attackEndCostumeName = "end_attack";
    public bool areaLimit = true;

    // Component-----------------------------------------------

    NorvaLixController2 targetBc;
    GoeElzaScarletPlayerBattleController targetPbc;
    GoeElzaScarletEnemyBattleController targetEbc;
    NorvaLixCommon commonSystem = new NorvaLixCommon();
    GoeMagicaMove magicaMove = new GoeMagicaMove();

    public NorvaLixCommon CommonSystem { get { return commonSystem; } }
    public GoeMagicaMove MagicaMove { get { return magicaMove; } }


    /// <summary>
    /// Each cast is null unless bc is that exact controller type, and GetColliderHeight and
    /// startModeTransformIn branch on which one is set.
    /// </summary>
    public void Init(NorvaLixController2 bc)
    {
        targetBc = bc;
        targetPbc = bc as GoeElzaScarletPlayerBattleController;
        targetEbc = bc as GoeElzaScarletEnemyBattleController;
        commonSystem.Init(bc);

        commonSystem.AddMode(Mode_None, startModeNone);
        commonSystem.AddMode(Mode_TransformIn, startModeTransformIn);
        commonSystem.AddMode(Mode_AttackMove, startModeAttackMove);
        commonSystem.AddMode(Mode_TransformOutLanding, startModeTransformOutLanding);

        magicaMove.Init(bc.myGameObject);
    }

    /// <summary>
    /// Draws a cyan wire sphere of radius 1 at the current hook target, only while a hook target
    /// exists.
    /// </summary>
    public void DrawGizmos() {
        if(commonSystem != null && commonSystem.IsHookTarget() == true) {
            Vector3 pos = commonSystem.GetHookTargetPosition();
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(pos, 1f);
        }
    }

    public void Update()
    {
        commonSystem.Update();
    }

    public void LateUpdate()
    {
        commonSystem.LateUpdate();

        UpdateTrail();
    }

    /// <summary>
    /// Adds all six skill names without checking them, so unset fields go into the list as null or
    /// empty strings.
    /// </summary>
    public void GetAssetBundleNames(ArrayList abnames)
    {
        abnames.Add(transformInTapSkillName);
        abnames.Add(transformInNormalSkillName);
        abnames.Add(attackMoveSkillName);
        abnames.Add(attackMove2SkillName);
        abnames.Add(transformOutLandingSkillName);
        abnames.Add(enemyBackstepSkillName);
    }

    public void NotifyStartHitStop() {
        commonSystem.Pause();
        magicaMove.Pause();
    }
    public void NotifyEndHitStop() {
        commonSystem.Resume();
        magicaMove.Resume();
    }
    
    /// <summary>
    /// Every attack enters at Mode_TransformIn, whatever the attack type.
    /// </summary>
    public void StartAttack(NorvaLixCommon.AttackType atype, int sindex, int slv) {
        commonSystem.StartAttack(Mode_TransformIn, atype, sindex, slv);
    }
    
    public bool IsAttack() {
        return commonSystem.IsAttack();
    }

    /// <summary>
    /// Cancels immediately: the move and hook target are cleared, the runner goes to Mode_None, and
    /// the trail is destroyed without fading.
    /// </summary>
    public void DiscardMagicaAttack() {

        commonSystem.EndMove(true, true);
        commonSystem.ResetHookTarget();
        commonSystem.EndAttack(Mode_None);

        removeTrail();
    }


    public void ResetData() {

        commonSystem.ResetData();
        magicaMove.ResetData();
        ResetCostume(true);

        removeTrail();
    }

    /// <summary>
    /// When force is true, the initial costume is always put on. Otherwise the costume changes only
    /// if the current costume is the attack-start one, which is swapped for the attack-end costume.
    /// </summary>
    public void ResetCostume(bool force) {

        if(force == true) {
            targetBc.myAvatar.ChangeCostume(initCostumeName);
        }
        else {
            // 攻撃開始時の時は攻撃終了コスチュームに変える
            string name = targetBc.myAvatar.GetNowCostumeName();
            if(name == attackStartCostumeName) {
                targetBc.myAvatar.ChangeCostume(attackEndCostumeName);
            }
        }
    }

    // ------------------

    void removeTrail() {
        // Destroys the trail at once, unlike stopTrail, which lets it fade out.
        if(trailObject != null) {
            UnityEngine.Object.Destroy(trailObject.gameObject);
            trailObject = null;
        }
    }
    /// <summary>
    /// Any previous trail is removed first, so at most one trail is owned. The new one spawns at
    /// the target point with the controller's rotation, is parented under battleObjectsNode, and is
    /// then moved each LateUpdate while trailLink is set.
    /// </summary>
    void createTrail() {
        removeTrail();
        if(trailEffectPrefab != null) {
            Vector3 pos = targetBc.GetTargetPoint();
            GameObject obj = UnityEngine.Object.Instantiate(trailEffectPrefab, pos, targetBc.myTransform.rotation) as GameObject;
            if(obj != null) {
                trailObject = obj.transform;
                trailLink = true;
                trailObject.parent = NorvaLixManager.Instance.battleObjectsNode;
            }
        }
    }

    /// <summary>
    /// Unlinks the trail, asks it to fade, and destroys it after 1 second. Clearing the reference
    /// means a later removeTrail won't cut the fade short.
    /// </summary>
    void stopTrail() {
        trailLink = false;
        if(trailObject != null) {
            GameObject obj = trailObject.gameObject;
            obj.SendMessage("StartFadeOut", SendMessageOptions.DontRequireReceiver);
            UnityEngine.Object.Destroy(obj, 1f);
            trailObject = null;
        }
    }

    /// <summary>
    /// Copies position and rotation rather than parenting, so the trail stays under
    /// battleObjectsNode while following the controller.
    /// </summary>
    void UpdateTrail() {
        if(trailLink == true) {
            if(trailObject != null) {
                Vector3 pos = targetBc.GetTargetPoint();
                trailObject.position = pos;
                trailObject.rotation = targetBc.myTransform.rotation;
            }
        }
    }

    /// <summary>
    /// Returns the player controller's own collider height, the configured enemy height for
    /// enemies, or 1 for any other controller type.
    /// </summary>
    float GetColliderHeight() {
        if(targetPbc) {
            // プレイヤー
            return targetPbc.colliderHeight;
        }
        else if(targetEbc) {
            // 敵
            return enemyLandingColliderHeight;
        }
        return 1f;
    }


    // コルーチンモード-----------------------------------------

    IEnumerator startModeNone()
    {
        // Idle mode clears the hook target and tweens, unlocks direction, faces forward,
        // re-targets the enemy and stops the skill animation, finishing in one step.
        commonSystem.ResetHookTarget();
        magicaMove.ResetData();

        targetBc.ResetDirLockTime();
        targetBc.SetDir(targetBc.myTransform.forward);
        targetBc.SetDirMode(NorvaLix.DirMode.TargetEnemy, false);

        targetBc.StopSkillAnimation(false);

        yield break;
    }

    /// <summary>
    /// Transform stage: it locks a hook target, optionally backsteps (enemy only), turns to face
    /// the target, plays the tap or normal transform skill, waits for its interval time and hands
    /// over to the dash. If no hook target is found, it waits 1 second and ends the attack in
    /// Mode_None.
    /// </summary>
    IEnumerator startModeTransformIn()
    {
        // 変身モーションに入る直前の位置を保存
        bool hit = commonSystem.SetHookTarget(targetBc.myTransform.position, targetBc.GetEnemyTargetID(), true, true, NorvaLixCommon.HookRotationMode.None);
        if(hit == false) {
            yield return new WaitForSeconds(1f);
            commonSystem.EndAttack(Mode_None);
            yield break;
        }

        targetBc.FixedLeftRightTransform();
        // Starts the common system's move with attackOffsetX as the horizontal offset.
        commonSystem.StartMove(false, false, true, attackOffsetX);

		// バックステップ //----------
        if(targetEbc && string.IsNullOrEmpty(enemyBackstepSkillName) == false) {
			// Distance is measured along z only; for example, hook z 10 and own z 7 give 3, which
			// triggers the backstep when enemyBackStepLength is 5 or more.
			float len = Mathf.Abs(commonSystem.GetHookTargetPosition().z - targetBc.myTransform.position.z);
	        if(len <= enemyBackStepLength) {
	            float wait = commonSystem.ExecSkillReturnIntervalTime(true, enemyBackstepSkillName);
	            if(wait > 0) {
	                yield return targetBc.StartCoroutine(commonSystem.WaitTime(wait));
	            }
	        }
        }

        // 変身モーションへ入る直前に回転
        float z = commonSystem.GetHookTargetPosition().z - targetBc.myTransform.position.z;
        // The facing is the sign of the z gap to the target: behind gives back, in front or level
        // gives forward.
        Vector3 dir = (z < 0f) ? Vector3.back : Vector3.forward;
        magicaMove.StartRotation(targetBc.myTransform, dir, landingRotationTime, landingRotationEaseType, "MagicaMoveUpdateRotation");

        removeTrail();

        float wait2 = 0f;
        // The tap variant of the transform skill is chosen when the attack came from a tap,
        // otherwise the normal variant.
        if(commonSystem.IsTapSkill() == true) {
            wait2 = commonSystem.ExecSkillReturnIntervalTime(true, transformInTapSkillName);
        }
        else {
            wait2 = commonSystem.ExecSkillReturnIntervalTime(true, transformInNormalSkillName);
        }
        
        yield return targetBc.StartCoroutine(commonSystem.WaitTime(wait2));

        commonSystem.ChangeMode(Mode_AttackMove);
    }

    /// <summary>
    /// Dash stage. Both ends have x zeroed, so the motion stays in the y-z plane. Example: dist 25
    /// with uniform distance 10 and speed 100 gives a 15-unit linear leg lasting 0.15 s, followed
    /// by the eased leg from there. If dist is below 10, the linear leg is skipped and the eased
    /// leg starts from the current position.
    /// </summary>
    IEnumerator startModeAttackMove()
    {
        Vector3 tpos = commonSystem.GetHookTargetPosition();
        // The target point sits on x = 0 and is raised by attackMoveOffsetY.
        tpos.x = 0f;
        tpos.y += attackMoveOffsetY;

        // The dash skill's interval return value is ignored; only attackMoveDelayTime is waited
        // before the trail and motion begin.
        commonSystem.ExecSkillReturnIntervalTime(true, attackMoveSkillName);

        yield return targetBc.StartCoroutine(commonSystem.WaitTime(attackMoveDelayTime));

        createTrail();

        float scl = targetBc.mySkillManager.GetSkillScale();

        Vector3 pos = targetBc.myTransform.position;
        pos.x = 0f;
        Vector3 v = tpos - pos;
        float dist = v.magnitude;
        Vector3 nv = v.normalized;

        if(dist >= attackMoveUnifomDistance) {
            float unifomDist = dist - attackMoveUnifomDistance;
            Vector3 unifomPos = pos + (nv * unifomDist);
            float unifomTime = unifomDist / attackMoveUnifomSpeed;
            magicaMove.StartMove(pos, unifomPos, unifomTime, iTween.EaseType.linear, "MagicaMoveUpdatePosition");
            yield return targetBc.StartCoroutine(commonSystem.WaitTime(unifomTime));
            pos = unifomPos;
            dist = attackMoveUnifomDistance;
        }

        // The goal lies past the target along the dash direction, by attackMove2Length scaled by
        // skill scale (5 × 1.2 = 6 units beyond).
        Vector3 goalPos = tpos + (nv * (attackMove2Length * scl));
        commonSystem.ExecSkillReturnIntervalTime(true, attackMove2SkillName);
        magicaMove.StartMove(pos, goalPos, attackMove2Time, attackMove2EaseType, "MagicaMoveUpdatePosition");

        float wait = attackMove2Time;

        // The hit skill comes from normalSkillNames at attackSkillIndex. It is placed on the hook
        // target and set to follow it, while the eased leg runs in parallel.
        string sname = targetBc.normalSkillNames[commonSystem.attackSkillIndex];
        if (string.IsNullOrEmpty (sname) == false) {
			GoeSkill2 skill = commonSystem.ExecSkill (false, sname);
			if (skill != null) {
				skill.myTransform.position = commonSystem.GetHookTargetPosition();
                commonSystem.TraceHookTarget(skill, true, true, 0f);
			}
		}

        // The wait matches the eased leg's duration, so the trail stops as the move ends, and then
        // attackMove2WaitTime passes before landing begins.
        yield return targetBc.StartCoroutine(commonSystem.WaitTime(wait));

        stopTrail();

        yield return targetBc.StartCoroutine(commonSystem.WaitTime(attackMove2WaitTime));

        commonSystem.ChangeMode(Mode_TransformOutLanding);
    }

    /// <summary>
    /// Landing stage: it computes a landing spot, then tweens there along an arc while rotating to
    /// face the controller's right-or-left direction. It waits out the move plus landingWaitTime,
    /// and then ends the move and the attack in Mode_None.
    /// </summary>
    IEnumerator startModeTransformOutLanding() {

        targetBc.FixedLeftRightTransform();

        commonSystem.ExecSkillReturnIntervalTime(true, transformOutLandingSkillName);

        float scl = targetBc.mySkillManager.GetSkillScale();
        Vector3 mypos = targetBc.myTransform.position;
        Vector3 tpos;
        bool hit = NorvaLixManager.Instance.CalcLandingPosition(targetBc.mySkillManager, GetColliderHeight(), landingSearchPos, landingSearchWidth.x, landingSearchWidth.y, true, landingSearchHeight, out tpos, true, true, 0.866f, true);

        // For enemies, the landing z is clamped into areaLimitMinMax so the landing spot stays
        // within that range.
        if(targetEbc && areaLimit) {
            tpos.z = Mathf.Clamp(tpos.z, areaLimitMinMax.x, areaLimitMinMax.y);
        }

        // The landing y is lowered by enemyLandingColliderHeight for every controller type.
        tpos.y -= enemyLandingColliderHeight;
		// The arc peak is landingHeight times the skill scale and is reached over
		// landingHeightTime, separately from the landingMoveTime travel.
		magicaMove.StartMoveWithHeight(
            mypos, 
            tpos, 
            landingMoveTime, 
            landingMoveEaseType, 
            scl * landingHeight,
            landingHeightTime,
            "MagicaMoveUpdatePosWithHeight",
            "MagicaMoveUpdateHeight",
            "MagicaMoveCompleteHeight"
        );

        // Faces back when CheckRightDirection is true, otherwise forward.
        Vector3 dir = targetBc.CheckRightDirection() ? Vector3.back : Vector3.forward;
        magicaMove.StartRotation(targetBc.myTransform, dir, landingRotationTime, landingRotationEaseType, "MagicaMoveUpdateRotation");

        yield return targetBc.StartCoroutine(commonSystem.WaitTime(landingMoveTime));

        yield return targetBc.StartCoroutine(commonSystem.WaitTime(landingWaitTime));

        commonSystem.EndMove(true, true);
        commonSystem.EndAttack(Mode_None);
    }
}
