/*
 * Drives the owning character through a staged skill move. It waits briefly, drops along a speed
 * curve until a swept cast lands it, and pauses. Then it travels along the lane, hugging floors,
 * slopes and walls, turning back at the screen's z edges and firing a skill or spawn at intervals.
 * It ends with an optional impulse, then ends the parent skill. SetupElement resets state and
 * turns the collider off, FixedUpdate advances the phase through updateMoving, and RunElement
 * handles rotation and per-phase cameras. The phase methods share moveDirection, fitUpVector and
 * collisionVector, which calcMoveDirection writes, and isHorizonPlane, which hitCast writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// スキル演出移動コンポーネント
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillPerformerMovingElement2")]
public class BriterenSkillPerformerMovingElement2 : BriterenSkillBaseElement2
{
    //
    // 変数
    //
    #region 変数

    // 移動モード
    public enum MovingMode
    {
        /// <summary>
        /// Phases normally run DownDelay, Down, DownWait, FitMoving, then EndForce (only when
        /// endForcePower is above 0.01) and End; None makes updateMoving do nothing.
        /// </summary>
        None = 0,
        DownDelay,
        Down,
        DownWait,
        FitMoving,
        EndForce,
        End,
    }

    /// <summary>
    /// Sampled once per fixed step in downMove; the sample is a downward speed per second, scaled
    /// by the fixed step length.
    /// </summary>
    public BriterenAnimationCurve downSpeedCurveY;
    /// <summary>
    /// Seconds spent in DownDelay before the drop starts; SetupElement copies it into
    /// restDownWaitTime.
    /// </summary>
    public float downDelayTime = 0.2f;
    /// <summary>
    /// Seconds spent resting in DownWait after landing before FitMoving begins.
    /// </summary>
    public float downWaitTime = 0.7f;

    /// <summary>
    /// Once nowFitMoveLength reaches this, travel may end, but only on near-horizontal ground with
    /// no character nearby for fitMoveEndCheckTime seconds.
    /// </summary>
    public float fitMoveLength = 30;            // 水平方向の移動距離
    /// <summary>
    /// Hard stop at fitMoveLength plus this value; with both at 30, travel ends at 60 units
    /// whatever the ground is.
    /// </summary>
    public float fitMoveLimitLength = 30;       // 落下点がない時の最大移動距離
    /// <summary>
    /// Units per second; each fixed step moves speed times the step length, e.g. 10 × 0.02 = 0.2
    /// units.
    /// </summary>
    public float fitMoveSpeed = 10;             // 水平移動の速度
    /// <summary>
    /// Base sphere radius for the casts. getHitRadius scales it by model scale only when
    /// hitPowerUpScaling is set, while updateFitCollision always scales it. Below 0.01, hitCast
    /// uses a ray instead of a sphere.
    /// </summary>
    public float hitRadius = 0.6f;

    /// <summary>
    /// Added to the cast origin's y only in hitCast's sphere-cast branch, not in the ray branch.
    /// </summary>
    public float hitOffsetY = 0;              //<! 移動壁チェック時のOffsetY
    /// <summary>
    /// When true the radius follows model scale, so fitMove lifts or lowers the body by the radius
    /// change to keep the sphere on the surface.
    /// </summary>
    public bool hitPowerUpScaling = false;      // 壁チェック時にスケールアップを途中で入れていいか

    /// <summary>
    /// Radius recorded when FitMoving starts; fitMove compares against it each step to shift y by
    /// any change.
    /// </summary>
    [System.NonSerialized] 
    private float oldHitRadius = 0.6f;

    /// <summary>
    /// setMovingMode clears this on every phase change, so adjustCamera applies each phase's camera
    /// once unless that camera asks to keep being applied.
    /// </summary>
    private bool setCameraFlag = false;         //!< 条件にあったらカメラをセットしたかフラグ
    private MovingMode movingMode = MovingMode.None;
    /// <summary>
    /// Surfaces for the movement casts; set in SetupElement, with one extra bit when
    /// fitMovingHitGimmick is on.
    /// </summary>
    private int hitLayerMask = 0;               //!< 衝突判定マスク
    /// <summary>
    /// Chosen in SetupElement from the skill owner's layer; moveAndHitCheck tests it with a sphere
    /// at each new position.
    /// </summary>
    private int charaLayerMask = 0;             //!< キャラ衝突判定マスク

    /// <summary>
    /// Refreshed on every moveAndHitCheck; while true the soft end of travel is held off.
    /// </summary>
    private bool hitEnemy = false;              //!< trueなら敵が前方にいる

    private readonly Vector3 DIRECTION_AXIS = new Vector3(0, 0.141f, 0.99f); // お地蔵様の近くにぶつかって抜けないようにちょっと3D軸なやつ

    /// <summary>
    /// One countdown shared by DownDelay and DownWait, each reloading it on entry.
    /// </summary>
    private float restDownWaitTime = 0;         // 待ち時間

    /// <summary>
    /// Starts as straight down. calcMoveDirection sets it along the touched surface, flipRotation
    /// negates it, and fitMove forces it down when no probe finds ground. uturnOutScreen looks
    /// ahead along it.
    /// </summary>
    private Vector3 moveDirection = Vector3.forward;

    /// <summary>
    /// Maximum angle in degrees between a hit normal and up for the ground to count as horizontal;
    /// with 10, a normal tilted 8° counts.
    /// </summary>
    public float horizonPlaneAngle = 10;      //<! この角度以内は水平レーン
    /// <summary>
    /// Degrees per second passed to RotateTowards while facing the travel direction.
    /// </summary>
    public float rotationSpeed = 360f;

    // 水平レーン情報
    private bool isHorizonPlane = false;          // 直近で当たった地面は水平レーンか
    /// <summary>
    /// Actual displacement summed by moveAndHitCheck during FitMoving only; reset only in
    /// SetupElement.
    /// </summary>
    private float nowFitMoveLength = 0;           // 現在の速度の移動距離
    /// <summary>
    /// Seconds the soft end conditions have held in a row; cleared to zero whenever they fail.
    /// </summary>
    private float isFitMoveCompletElapseTime = 0; // 移動終了と判定できるかもしれない

    /// <summary>
    /// e.g. 0.1 s at 0.02 s steps means five consecutive qualifying steps before the soft end.
    /// </summary>
    public float fitMoveEndCheckTime = 0.1f;

    /// <summary>
    /// Previous position for the swept downward cast; SetupElement must seed it from the
    /// controller, otherwise the first sweep would start from a stale point.
    /// </summary>
    private Vector3 oldPosition;

    /// <summary>
    /// Records that SetupElement disabled the controller's collider, so EndElement and endFitMove
    /// switch it back on.
    /// </summary>
    private bool colliderOff;                     //!< コリジョンをオフにしたか

    /// <summary>
    /// Travel time between skill triggers during FitMoving; e.g. 0.1 s at 0.02 s steps fires
    /// roughly every fifth step.
    /// </summary>
    public float fitMovingSkillIntervalTime = 0.1f;   //!< fitMovingが発生してから次までの時間
    private float fitMovingSkillTime = 0;             //!< 経過時間

    /// <summary>
    /// Both names are always appended to the bundle list; at trigger time an empty name skips that
    /// skill or spawn.
    /// </summary>
    public string fitMovingSkillAssetName = null;
    public string fitMovingSpawnAssetName = null;

    /// <summary>
    /// Adds one more layer bit to hitLayerMask, so those objects also count as ground or walls.
    /// </summary>
    public bool fitMovingHitGimmick = true;

    // フレームガイド補正４
    private Vector3 fitUpVector;           //!< 軸を補正した際に回転させる回転ベクトル
    /// <summary>
    /// Controller forward with x cleared at setup. The sign of z picks which way calcMoveDirection
    /// points along a surface and the order of the probe fan. It is negated on each U-turn and
    /// passed to SetDir.
    /// </summary>
    private Vector3 fitMoveLR;             //!< 押したボタンの左右による向き

    // アニメーションステート
    public string startAnimationName;
    /// <summary>
    /// Each phase has a name, wrap mode and blend time handed to playAnimation; an empty name plays
    /// nothing.
    /// </summary>
    public WrapMode startAnimationWarpMode;
    public float startAnimationHokanTime = 0.1f;
    public WrapMode loopAnimationWarpMode = WrapMode.Loop;
    public float loopAnimationHokanTime = 0.1f;
    public string loopAnimationName;
    public WrapMode landingAnimationWarpMode = WrapMode.Loop;
    public float landingAnimationHokanTime = 0.1f;
    public string landingAnimationName;
    public WrapMode moveAnimationWarpMode = WrapMode.Loop;
    public float moveAnimationHokanTime = 0.1f;
    public string moveAnimationName;
    public string endAnimationName;
    public WrapMode endAnimationWarpMode;
    public float endAnimationHokanTime = 0.1f;

    // 地面衝突した時の進行方向
    private Vector3 collisionVector = Vector3.up;

    // EndForce
    public float endForcePower = 0;                 //!< 終了時に飛ぶ力
    /// <summary>
    /// Seconds spent in EndForce before End; counted by adding Time.deltaTime inside FixedUpdate,
    /// where Unity reports the fixed step.
    /// </summary>
    public float endForceWaitTime = 1;              //!< endForceにとどまる時間
    private float endForceElapseTime = 0;           //!< endForceに移行してからの経過時間
    /// <summary>
    /// Last position seen in EndForce, used as the start of the U-turn look-ahead there.
    /// </summary>
    private Vector3 endForceOldPos;                 //!< endForceに変わる瞬間の場所
    public bool endTargetSearch = false;            //!< 終了時に敵をロストしていた場合はSearchをするか

    // End System
    public bool endTargetEnemyRotation = false;
    /// <summary>
    /// Degrees per second when turning toward endTargetEnemyDirection during EndForce.
    /// </summary>
    public float targetEnemyRotationSpeed = 360f;
    /// <summary>
    /// Seconds into EndForce before the turn toward the enemy direction starts.
    /// </summary>
    public float endRotationStartTime = 0.0f;
    private Vector3 endTargetEnemyDirection;        //!< 終了時に向く敵の方向

    // 画面外判定
    Bounds outScreenBounds;
    /// <summary>
    /// Filled from the screen collider's bounds in SetupElement, and only when that object exists;
    /// the min y acts as a floor and the min/max z as the turn-back edges.
    /// </summary>
    Vector3 outScreenMin, outScreenMax;

    //
    // カメラ調整
    //
    public NorvaLixCameraFocusInfo downDelayCamera;        // 降下開始から少し待つカメラ情報
    public NorvaLixCameraFocusInfo downCamera;             // 降下カメラ情報
    public NorvaLixCameraFocusInfo downWaitCamera;         // 降下終了後のカメラ情報
    public NorvaLixCameraFocusInfo fitMovingCamera;        // 水平移動カメラ情報
    public NorvaLixCameraFocusInfo endForceCamera;         // 加速するフェーズに移行した時のカメラ情報
    public NorvaLixCameraFocusInfo endCamera;              // 移動終了後のカメラ情報
    #endregion


    //
    // コールバック
    //
    #region コールバック

    void OnDrawGizmosSelected()
    {
        // Editor-only aid: a red 30-unit ray along the object's forward while it is selected.
        Gizmos.color = Color.red;
        Vector3 direction = transform.TransformDirection(Vector3.forward) * 30;
        Gizmos.DrawRay(transform.position, direction);
    }

    /// <summary>
    /// When set, RunElement turns the character toward the travel direction during FitMoving and
    /// EndForce.
    /// </summary>
    public bool rotationMoveDirection = false;
#endregion

    //
    // メソッド
    //
    #region メソッド

    //! ダウンロードするアセットバンドル名を返す
    public override void GetAssetBundles(ArrayList abnames)
    {
        // Both names are added even when null or empty.
        abnames.Add(fitMovingSkillAssetName);
        abnames.Add(fitMovingSpawnAssetName);
    }
    
    //! 初期処理
    public override void SetupElement()
    {
        // リカバリー時は処理が不要
        if (true == recoveryFlag)
        {
            // Recovery runs skip all setup so existing state is kept.
            return;
        }

        // 一度しかしない処理を超えたら処理不要
        if (true == onceFlag)
        {
            return;
        }

        // Entry into the first phase: the DownDelay countdown and a downward direction, with the
        // interval timer and end-check state cleared.
        setMovingMode( MovingMode.DownDelay);
        restDownWaitTime = downDelayTime;
        moveDirection = Vector3.down;
        fitMovingSkillTime = 0;

        hitEnemy = false;
        isHorizonPlane = false;
        nowFitMoveLength = 0;
        isFitMoveCompletElapseTime = 0;

        fitUpVector = Vector3.up;

        // Seeds the drop sweep with the real start position.
        oldPosition = this.parentBattleController.GetTransform().position;
        fitMoveLR = this.parentBattleController.GetTransform().forward;
        // x is zeroed so only the lane direction (z) decides left or right travel.
        fitMoveLR.x = 0;

        // 衝突マスクセット
        hitLayerMask = 0x00004001;
        if (fitMovingHitGimmick == true)
        {
            hitLayerMask |= 0x10000000;
        }

        // キャラ衝突マスクセット
        int layer = this.parentSkillManagerScr.GetGameObject().layer;
        // The owner's layer selects one of three character masks used for the proximity test.
        if (layer == 31 || layer == 15)
        {
            charaLayerMask = 0x50000000;
        }
        else if (layer == 30)
        {
            charaLayerMask = unchecked((int)0x90000000);
        }
        else
        {
            charaLayerMask = unchecked((int)0xC0000000);
        }
                                                            
        // Collision is turned off during the move, and colliderOff remembers to restore it.
        parentBattleController.SetColliderHit(false);      // コリジョンオフ
        colliderOff = true;

        // rigidbodyが動いていたらストップさせる
        Rigidbody rigidbody = this.parentBattleController.GetRigidbody();
        // Velocity is only written on a non-kinematic body, so any leftover motion doesn't carry
        // into the drop.
        if (false == rigidbody.isKinematic)
        {
            rigidbody.velocity = Vector3.zero;
        }

        // 画面範囲を取得する
        GameObject outScreen =  NorvaLixManager.Instance.GetCameraScreenObject();
        // Screen bounds are read once here; if the object is missing, the screen-edge checks use
        // whatever values these fields already hold.
        if (outScreen)
        {
            outScreenBounds = outScreen.GetComponent<Collider>().bounds;
            outScreenMin = outScreenBounds.min;
            outScreenMax = outScreenBounds.max;
        }

        // 開始アニメーション再生
        playAnimation(startAnimationName, startAnimationWarpMode, startAnimationHokanTime);
    }

    //! 停止処理
    public override void StopElement()
    {
        // Only halts the phase machine; collider and gravity stay as they are until EndElement.
        setMovingMode( MovingMode.None);
        return;
    }

    //! 終了処理
    public override void EndElement()
    {
        // Stops phases, switches the collider back on if SetupElement disabled it, and re-enables
        // gravity.
        setMovingMode( MovingMode.None);
        if (true == colliderOff)
        {
            if (null != parentBattleController)
            {
                parentBattleController.SetColliderHit(true);                // コリジョンオフをオフに
            }
        }

        setGravity(true);
    }

    //! 実行
    public override void RunElement()
    {
        // Per-frame work. A missing or stopped controller ends the skill at once via endMove,
        // which never touches its Transform argument, so null is fine.
        if (!onceFlag && !recoveryFlag)
        {
            if (parentBattleController == null)
            {
                endMove(null);
                return;
            }

            if (parentBattleController.IsRunning() == false)
            {
                endMove(null);
                return;
            }

            // 回転
            if (rotationMoveDirection)
            {
                // Rotation is applied per frame, while position moves in FixedUpdate.
                updateCharacterRotation();
            }

            // 移動モードならカメラ調整
            if (false == ( movingMode == MovingMode.None ))
            {
                // Called every frame, but adjustCamera only acts again after a phase change or for
                // cameras marked keep.
                adjustCamera();
            }
        }
        
        return;
    }

    //! 物理演算（正確に言うと物理演算する前）
    void FixedUpdate()
    {
        // リカバリー時は処理が不要
        if (true == recoveryFlag)
        {
            // Recovery and one-time-done runs leave all physics-step movement alone.
            return;
        }

        // 一度しかしない処理を超えたら処理不要
        if ( true == onceFlag)
        {
            return;
        }

        // All phase movement happens here on the fixed step so casts and Rigidbody state stay in
        // step.
        updateMoving();

        return;
    }

    // 移動計算
    private void updateMoving()
    {
        // Once the element's end flag is set the phase becomes None, so nothing below moves this
        // step.
        if (GetEndFlag())
        {
            setMovingMode(MovingMode.None);
        }
        Transform t; 

        // Cleared every step; only a hit in hitCast sets it again, so fitMove's end check sees
        // only this step's ground.
        isHorizonPlane = false;
        if (parentSkillManagerScr)
        {
            // During hit stop every phase freezes, countdowns included.
            if (parentSkillManagerScr.IsHitStop() == false)
	        {
		        t = parentSkillManagerScr.GetTransform();

	            switch (movingMode)
	            {
	            case MovingMode.None:
	                break;

                case MovingMode.DownDelay:
                    downDelayMove(t);
                    break;

	            case MovingMode.Down:
	                downMove(t);
	                break;

                case MovingMode.DownWait:
	                downWaitMove(t);
                    break;

	            case MovingMode.FitMoving:
	                fitMove(t);
	                break;

                case MovingMode.EndForce:
                    endForceMove(t);
                    break;

                case MovingMode.End:
	                endMove(t);
                    break;
	            }
	        }
        }
    }

    // 移動状態をセットする
    private void setMovingMode( MovingMode mode)
    {
        // Every phase change clears setCameraFlag, so the new phase's camera gets applied.
        movingMode = mode;
        setCameraFlag = false;

        if ( mode == MovingMode.FitMoving )
        {
            // Captures the radius on entering FitMoving so later scale changes can be measured
            // from it.
            oldHitRadius = getHitRadius();
        }
    }
    
    // 回転
    private void updateCharacterRotation()
    {
        // Rotation pauses during hit stop, matching the frozen movement.
        if ( parentSkillManagerScr.IsHitStop() )
        {
            return;
        }

        // Only the travel and end-impulse phases rotate the body.
        if (movingMode != MovingMode.FitMoving && movingMode != MovingMode.EndForce)
        {
            return;
        }

        var battleController = this.parentBattleController;
        if (null == battleController)
        {
            return;
        }

        // rotation
        if (battleController.GetDirMode() != NorvaLix.DirMode.Free)
        {
            // Switches the controller to free facing so it doesn't override the rotation set
            // below.
            battleController.SetDirMode(NorvaLix.DirMode.Free, true);
        }

        Transform myselfT = parentSkillManagerScr.GetTransform();   //!< 自分のTransform

        // In EndForce with enemy facing on, the turn toward endTargetEnemyDirection waits until
        // endRotationStartTime has passed. Otherwise the body faces moveDirection, with the
        // surface normal as up so it tilts on slopes.
        if (movingMode == MovingMode.EndForce && endTargetEnemyRotation )
        {
            if (endForceElapseTime >= endRotationStartTime)
            {
                Quaternion targetQuaternion = Quaternion.LookRotation(endTargetEnemyDirection, Vector3.up);
                myselfT.rotation = Quaternion.RotateTowards(myselfT.rotation, targetQuaternion, targetEnemyRotationSpeed * Time.deltaTime);
            }
        }
        else
        {
            Quaternion targetQuaternion = Quaternion.LookRotation(moveDirection, fitUpVector);
            myselfT.rotation = Quaternion.RotateTowards(myselfT.rotation, targetQuaternion, rotationSpeed * Time.deltaTime);
        }
    }

    // ダウンの待ちモーション
    private void downDelayMove(Transform t)
    {
        // Called for its side effects: it snaps onto any ground crossed and advances oldPosition;
        // the result is not needed in this phase.
        RaycastHit hitInfo;
        if (downCollision(t, out hitInfo))
        {
        }

        // Keeps the body resting on ground within radius plus 0.5 below while it waits.
        updateFitCollision(t, 0.5f);            

        // e.g. 0.2 s at 0.02 s steps is about ten steps before the drop.
        restDownWaitTime -= Time.fixedDeltaTime;
        if (restDownWaitTime <= 0)
        {
            // ダウン処理させる
            setMovingMode(MovingMode.Down);
            restDownWaitTime = 0;

            // アニメーション再生
            playAnimation(loopAnimationName, loopAnimationWarpMode, loopAnimationHokanTime);
        }
    }

    // ダウン移動
    private void downMove(Transform t)
    {
        // e.g. a curve value of 15 moves 15 × 0.02 = 0.3 units down this step.
        float deltaSpeed = downSpeedCurveY.FixedUpdate();
        Vector3 speedVector = Vector3.down * deltaSpeed;
        speedVector *= Time.fixedDeltaTime;
        t.position += speedVector;

        RaycastHit hitInfo;
        // Sweeps from last step's position to the new one, so fast drops can't pass through thin
        // floors.
        if (downCollision(t, out hitInfo))
        {
            // 降った先を進行方向に向ける
            calcMoveDirection(ref hitInfo, t);
            
            // Landing sets the direction along the ground, starts the rest countdown, fires one
            // skill trigger, cuts gravity and plays the landing animation.
            setMovingMode(MovingMode.DownWait);
            restDownWaitTime = downWaitTime;
            fitMovingSkillTime = 0;

            goFitMovingSkill();

            // 重力を切る
            setGravity(false);

            // アニメーション再生
            playAnimation(landingAnimationName, landingAnimationWarpMode, landingAnimationHokanTime);
        }
    }

    // ダウン当たり判定
    private bool downCollision(Transform t, out RaycastHit hitInfo)
    {
        // Sweeps the sphere from oldPosition to the current position. On a hit it moves to the
        // returned point, which hitCast has already pushed out by the radius along the normal.
        // recast true allows the thinner retry. oldPosition always advances to the final position.
        Vector3 newPosition = t.position;
        Vector3 direction = newPosition - oldPosition;
        float distance = direction.magnitude;
        direction.Normalize();
        
        bool ret = hitCast(oldPosition, direction, out hitInfo, distance, hitLayerMask, true);
        if (true == ret)
        {
            newPosition = hitInfo.point;
            t.position = newPosition;
        }
        
        oldPosition = newPosition;
        
        return ret;
    }

    // ダウン移動後の待ちモーション
    private void downWaitMove(Transform t)
    {
        // When the rest ends, travel begins with a fresh interval timer; until then the body is
        // kept on the ground.
        restDownWaitTime -= Time.fixedDeltaTime;
        if (restDownWaitTime <= 0)
        {
            // 水平移動させる
            setMovingMode(MovingMode.FitMoving);
            fitMovingSkillTime = 0;

            // アニメーション再生
            playAnimation(moveAnimationName, moveAnimationWarpMode, moveAnimationHokanTime);
        }
        else
        {
            updateFitCollision(t, 0.5f);
        }
    }

    // フィット前方の衝突判定
    private void updateFitCollision(Transform t, float len)
    {
        // フィットの更新、MAX値まで振動して、上に乗せる
        RaycastHit hitInfo;

        // Casts a ray down from the centre, radius plus len long, and puts the centre one radius
        // above the hit. e.g. r 0.6 at scale 1 with len 0.5 gives a 1.1 ray; ground at y 2 puts
        // the centre at 2.6.
        float r = hitRadius;
        if (parentSkillManagerScr != null)
        {
            r *= parentSkillManagerScr.GetModelScale();
        }

        bool hit = GoePhysics.RaycastNoTrigger(t.position, Vector3.down, out hitInfo, r + len, hitLayerMask);
        if (hit == true)
        {
            Vector3 pt = hitInfo.point + Vector3.up * r;
            t.position = pt;
        }
    }

    // 回転
    private void flipRotation(Transform t)
    {
        // A U-turn: the body turns 180° about y, the travel and lane directions are negated, and a
        // Right or Left facing mode is swapped so the controller agrees with the new side.
        t.Rotate(0, 180, 0);
        moveDirection = -moveDirection;
        fitMoveLR = -fitMoveLR;

        parentBattleController.ResetDirLockTime();

        if (parentBattleController.dirMode == NorvaLix.DirMode.Right)
        {
            parentBattleController.SetDirMode(NorvaLix.DirMode.Left, true);
        }
        else if (parentBattleController.dirMode == NorvaLix.DirMode.Left)
        {
            parentBattleController.SetDirMode(NorvaLix.DirMode.Right, true);
        }
        // The controller's facing is set to the new lane direction.
        parentBattleController.SetDir(fitMoveLR);

    }

    // 水平移動
    private void fitMove(Transform t)
    {
        // 当たり判定を更新
        float rad = getHitRadius();
        // e.g. a radius going from 0.6 to 0.9 lifts the body by 0.3 so the larger sphere doesn't
        // sink into the ground.
        if (!Mathf.Approximately(rad, oldHitRadius))
        {
            float diffY = rad - oldHitRadius;
            Vector3 pos = t.position;
            pos.y += diffY;
            t.position = pos;
        }
        oldHitRadius = rad;

        // フィットの更新、MAX値まで振動して、上に乗せる
        Vector3 newPos;

        Vector3 oldPos = t.position;
        // Step length; every cast and look-ahead below uses this distance.
        float distance = fitMoveSpeed * Time.fixedDeltaTime;
        newPos = oldPos + moveDirection * distance;

        // 画面外U-Turn判定
        if (uturnOutScreen(oldPos, newPos, distance))
        {
            // Turning back replaces this step's movement entirely.
            flipRotation(t);
            return;
        }

        // 直進状態で床に引っかかった場合対策
        RaycastHit hitInfo;
        // A forward cast first catches a wall or step ahead. A dot product below -0.008 means
        // heading into the surface, so the direction turns along it (climbing it) and the probe
        // fan and end checks are skipped this step.
        if (hitCast(oldPos, moveDirection, out hitInfo, distance, hitLayerMask, false) == true)
        {
            if (Vector3.Dot(moveDirection, hitInfo.normal) < -0.008f)
            {
                newPos = hitInfo.point;
                calcMoveDirection(ref hitInfo, t);
                moveAndHitCheck(t, newPos, distance);
                return;
            }
        }
        
        // The lane side picks the probe order so the search starts from one end of the fan or the
        // other.
        bool isRightHuff = (fitMoveLR.z >= 0.0f);
        if (!isRightHuff)
        {
            // Probes run from +85° to -85° in 28-29° steps. hitCheck rotates the last contact
            // normal about x by each angle, starts 0.2 out along it from newPos, and casts back;
            // the first hit moves newPos and re-aims the direction. If none hits, the direction
            // becomes down, but newPos is still applied so the body steps off the edge and falls.
            if (hitCheck(ref newPos, oldPos, distance, t, 85) == false)
            {
                if (hitCheck(ref newPos, oldPos, distance, t, 56) == false)
                {
                    if (hitCheck(ref newPos, oldPos, distance, t, 28) == false)
                    {
                        if (hitCheck(ref newPos, oldPos, distance, t, 0) == false)
                        {
                            if (hitCheck(ref newPos, oldPos, distance, t, -28) == false)
                            {
                                if (hitCheck(ref newPos, oldPos, distance, t, -56) == false)
                                {
                                    if (hitCheck(ref newPos, oldPos, distance, t, -85) == false)
                                    {
                                        // どこにも当たらなければ落下させる
                                        moveDirection = Vector3.down;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Same fan from -85° to +85° for the other lane side.
            if (hitCheck(ref newPos, oldPos, distance, t, -85) == false)
            {
                if (hitCheck(ref newPos, oldPos, distance, t, -56) == false)
                {
                    if (hitCheck(ref newPos, oldPos, distance, t, -28) == false)
                    {
                        if (hitCheck(ref newPos, oldPos, distance, t, 0) == false)
                        {
                            if (hitCheck(ref newPos, oldPos, distance, t, 28) == false)
                            {
                                if (hitCheck(ref newPos, oldPos, distance, t, 56) == false)
                                {
                                    if (hitCheck(ref newPos, oldPos, distance, t, 85) == false)
                                    {
                                        // どこにも当たらなければ落下させる
                                            moveDirection = Vector3.down;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Applies the chosen position, updates hitEnemy and adds the step to the travelled length.
        moveAndHitCheck(t, newPos, distance);

        if (movingMode == MovingMode.FitMoving)
        {
            // Fires the travel skill or spawn each time the accumulated time passes the interval,
            // then restarts the count.
            fitMovingSkillTime   += Time.fixedDeltaTime;
	        if (fitMovingSkillTime >= fitMovingSkillIntervalTime)
	        {
	            goFitMovingSkill();
	            fitMovingSkillTime = 0;
	        }
        }

        // 移動終了判定（水平レーンの場合は誤差をみて）
        if (nowFitMoveLength >= fitMoveLength)
        {
            // 無限に落とさないためのチェック
            if (nowFitMoveLength >= fitMoveLength + fitMoveLimitLength)
            {
                // Hard limit reached: travel ends even mid-air or beside an enemy.
                endFitMove();

                // 終了アニメーション再生
                playAnimation(endAnimationName, endAnimationWarpMode, endAnimationHokanTime);
            }
            else if (isHorizonPlane && !hitEnemy)
            {
                // 落下地点が水平平面地形かつ、目標距離以上進んだ場合は判定する
                //   ※敵にあたったらすぐに終了判定をする
                isFitMoveCompletElapseTime += Time.fixedDeltaTime;
                // Soft end: past the target length on flat ground with no character nearby, held
                // for fitMoveEndCheckTime in a row.
                if (isFitMoveCompletElapseTime >= fitMoveEndCheckTime)
                {
                    endFitMove();

                    // 終了アニメーション再生
                    playAnimation(endAnimationName, endAnimationWarpMode, endAnimationHokanTime);
                }
            }
            else
            {
                // 条件を満たしていないならカウントを消す
                isFitMoveCompletElapseTime = 0;
            }
        }
    }

    /// <summary>
    /// Finishes travel. In free facing it flattens moveDirection to the lane axis, then either
    /// starts EndForce (collider and gravity back on, an impulse along z) or goes straight to End.
    /// It may also trigger a target search and store the end-facing direction.
    /// </summary>
    private void endFitMove()
    {
        var battleController = this.parentBattleController;
        if (battleController != null)
        {
            // 向き補足
            if (battleController.dirMode == NorvaLix.DirMode.Free)
            {
                // x and y are dropped; a z component under 0.01 in size falls back to right or
                // left chosen from the controller's forward z.
                moveDirection.x = 0;
                moveDirection.y = 0;
                if (Mathf.Abs(moveDirection.z) >= 0.01f)
                {
                    moveDirection.Normalize();
                }
                else if (battleController.GetTransform().forward.z >= 0)
                {
                    moveDirection = Vector3.right;
                }
                else
                {
                    moveDirection = Vector3.left;
                }
            }
        }

        // 終了のちょっとしたマヌケ表現をいれRigidBodyに力を加える
        if (endForcePower > 0.01f
        && battleController != null )
        {
            // EndForce restores physics before the impulse so the Rigidbody can actually fly and
            // land.
            setMovingMode(MovingMode.EndForce);
            endForceElapseTime = 0;
            endForceOldPos = battleController.GetTransform().position;
            if (true == colliderOff)
            {
                if (null != parentBattleController)
                {
                    parentBattleController.SetColliderHit(true);                // コリジョンオフをオフに
                }
            }

            // 重力をつける
            setGravity(true);
            
            // 体を飛ばす
            if (parentBattleController)
            {
                Rigidbody rigidbody = battleController.GetRigidbody();
                if (rigidbody != null)
                {
                    Vector3 force = moveDirection;
                    force.y = 0;
                    force.x = 0;
                    if (Mathf.Abs(force.z) >= 0.01f)
                    {
                        force.Normalize();
                    }
                    // e.g. a direction z of -1 with power 5 gives an impulse of (0, 0, -5); a z
                    // under 0.01 in size isn't normalized and stays near zero.
                    force *= endForcePower;
                    rigidbody.AddForce(force, ForceMode.Impulse);
                }

            }
        }
        else
        {
            // With no end impulse the next fixed step runs endMove and finishes the skill.
            setMovingMode(MovingMode.End);
        }

        // ターゲットを必ず一発で終了時に探してもらうツール
        if( endTargetSearch && this.parentBattleController != null ){
	        // The search only runs when the controller is a player battle controller.
	        BriterenPlayerBattleController2 player = parentBattleController as BriterenPlayerBattleController2;
	        if( player != null ){
		        player.SearchingTarget();
	        }
        }

        // 終了ターゲット系
        if (endTargetEnemyRotation && battleController != null)
        {
            // Defaults to the travel direction. With a target, it points along z toward the
            // target, with y removed and x set to ±0.05 by the controller's forward z.
            endTargetEnemyDirection = moveDirection;
            if (battleController.GetEnemyTargetID() != 0)
            {
                Transform tr = battleController.myTransform;
                Vector3 enemyDirection = battleController.GetEnemyTargetPoint() - tr.position;
                enemyDirection.y = 0;
                enemyDirection.x = tr.forward.z >= 0 ? 0.05f : -0.05f;

                endTargetEnemyDirection = enemyDirection;
            }
        }
    }

    //! ヌケ感が出ないように飛ばす用
    private void endForceMove(Transform t)
    {
        // Only position checks here; the Rigidbody moves the body. A screen-edge U-turn also
        // mirrors the z velocity so the impulse carries back on screen.
        Vector3 newPos = t.position;

        //画面外判定
        float distance = Vector3.Distance(endForceOldPos, newPos);
        if ( uturnOutScreen(endForceOldPos, newPos, distance) )
        {
            flipRotation(t);
            Rigidbody rigidbody = parentBattleController.GetRigidbody();
            Vector3 velocity = rigidbody.velocity;
            velocity.z = -velocity.z;
            rigidbody.velocity = velocity;
        }
        endForceOldPos = newPos;

	    // 時間経過を判断
	    endForceElapseTime += Time.deltaTime;
	    // After endForceWaitTime seconds the phase moves to End, which ends the skill next step.
	    if (endForceElapseTime >= endForceWaitTime)
	    {
	        setMovingMode(MovingMode.End);
	    }
    }

    //! 終了処理
    private void endMove( Transform t)
    {
        // The free-facing branch is empty, so this only stops the phases and ends the parent
        // skill.
        var battleController = this.parentBattleController;
	    if (battleController != null)
	    {
	        // 向き補足
	        if (battleController.dirMode == NorvaLix.DirMode.Free)
	        {
	        }
	    }
       
	
	    setMovingMode(MovingMode.None);
		
		// 終了処理
		parentSkill.EndSkill();
    }
    #endregion


    #region 判定計算系

    // 衝突状態を確認
    private void calcMoveDirection(ref RaycastHit hitInfo, Transform t)
    {
        // The normal's x is dropped because movement stays in the lane's y/z plane; the result
        // also becomes the up axis for rotation and spawns.
        Vector3 normal = hitInfo.normal;
        normal.x = 0;                                   // 衝突面は横方向にある線で、レーン移動をメインにしているので横移動は0に固定
        normal.Normalize();
        fitUpVector = normal;

        // Direction along the surface is right × normal. A floor normal (0,1,0) gives (0,0,1), a
        // wall facing -z gives (0,1,0) so the body climbs, and a negative lane z reverses either.
        moveDirection = Vector3.Cross(Vector3.right, normal);
        moveDirection.Normalize();

        if (fitMoveLR.z < 0)
        {
            moveDirection = -moveDirection;
        }

        // Stored as the base axis the probe fan in hitCheck rotates from.
        collisionVector = normal;
    }

    // 移動前と移動後の当たり判定
    private bool hitCheck(ref Vector3 newpos, Vector3 oldpos, float distance, Transform t, float angle)
    {
        // Rotating the contact normal about x sets the probe axis; for an up normal, positive
        // angles lean it toward +z. The cast starts 0.2 out along that axis and points back toward
        // the surface.
        Quaternion q = Quaternion.AngleAxis(angle, Vector3.right);
        Vector3 v = q * collisionVector;
        Vector3 pos = newpos + v * 0.2f;

        RaycastHit hitInfo;
        if (hitCast(pos, -v, out hitInfo, distance, hitLayerMask, false) == true)
        {
            // A hit replaces the candidate position and re-aims moveDirection along the found
            // surface.
            newpos = hitInfo.point;

            calcMoveDirection(ref hitInfo, t);
            return true;
        }

        return false;
    }

    // 当たり判定の半径を取得
    private float getHitRadius()
    {
        // Sphere radius for casts and the proximity test; model scale applies only when
        // hitPowerUpScaling is on.
        float radius = hitRadius;
        if (hitPowerUpScaling && parentSkillManagerScr != null)
        {
            radius *= parentSkillManagerScr.GetModelScale();
        }

        return radius;
    }

    // 移動して敵との接触を確認する
    private void moveAndHitCheck(Transform t, Vector3 newpos, float distance)
    {
        // 画面外U-Turn判定
        Vector3 oldpos = t.position;
        // Checked again against the real current position; a turn-back skips the move and the
        // distance count.
        if ( uturnOutScreen(oldpos, newpos, distance) )
        {
            flipRotation(t);
            return;
        }

        Vector3 direction = newpos - oldpos;
        float len = direction.magnitude;
        direction.Normalize();

        float radius = getHitRadius();

        hitEnemy = false;
        // Any collider on the character mask within the radius of the new position counts as a
        // character ahead.
        if (Physics.CheckSphere(newpos, radius, charaLayerMask))
        {
            hitEnemy = true;
        }

        // 計算したものをセット
        t.position = newpos;

        // 移動距離を記録
        if ( movingMode == MovingMode.FitMoving )
        {
            // The applied displacement, not the nominal step, is what counts toward the end
            // length.
            nowFitMoveLength += len;
        }
    }
    #endregion
    #region 攻撃出現関連

    // 水平移動時発生スキルを使用する
    private void goFitMovingSkill()
    {
        // Fires at the current position, rotated so its up matches the contact normal.
        if( parentSkillManagerScr == null ){
            return;
        }

	    Vector3 pos    = parentSkillManagerScr.GetTransform().position;
	    Quaternion qt = Quaternion.FromToRotation(Vector3.up, fitUpVector); 

	    // 攻撃チップ再生
	    if( !string.IsNullOrEmpty( fitMovingSkillAssetName ) ){
            // The attack skill gets the top owner ID and the parent skill's power, attribute,
            // critical and hit values.
            parentSkillManagerScr.ExecParallelAssetPoolSkill(pos, qt, GetTopOwnerID(), GetTopOwnerID(), fitMovingSkillAssetName, 
                                     parentSkill.GetSkillAtkPower(), 
                                     parentSkill.GetSkillAtkAttribute(), 
                                     parentSkill.GetSkillCriticalPower(),
                                     parentSkill.GetSkillHitRitu(),
                                     0);
	    }

	    // エネミー出現
	    if (!string.IsNullOrEmpty(fitMovingSpawnAssetName))
        {
            // Spawn size follows the skill scale, or 1 without a manager.
            float scale = 1;
            if (parentSkillManagerScr)
            {
                scale = parentSkillManagerScr.GetSkillScale();
            }

		    // The spawn comes from the pool under the battle objects node, takes the owner ID and
		    // the owner's layer (31 becomes 15), and copies attack values from the owner's
		    // controller.
		    GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject( myGameObject, fitMovingSpawnAssetName ) as GameObject;
		    GameObject instantiateObj = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, prefab, pos, qt);
		    if (instantiateObj != null)
		    {
		        // 立ち回り用の情報をセットする
		        NorvaLixController2 battle = instantiateObj.GetComponent<NorvaLixController2>();
		        battle.myTransform.parent    = NorvaLixManager.Instance.battleObjectsNode;		        
		        battle.GetSkillManager().SetTopOwnerID( GetTopOwnerID() );
                instantiateObj.layer = parentSkillManagerScr.myGameObject.layer;
				if (instantiateObj.layer == 31) {
					instantiateObj.layer = 15;
				}
				battle.myTransform.localScale = new Vector3(scale, scale, scale);
                battle.GetSkillManager().SetSkillScale(scale);

		        if (parentBattleController)
		        {
		            battle.atkPower= parentBattleController.GetAtkPower();
                    battle.hitRituPower = parentBattleController.GetAtkHitPower();
                    battle.SetParentBattleController(parentBattleController);
		            battle.attributeType = parentBattleController.GetAtkAttribute();
		        }
		    }
	    }
    }

    //! 重力の有無をセットする
    private void setGravity(bool sw)
    {
        // 重力設定
        if (parentBattleController)
        {
            // Only a non-kinematic body is touched; turning gravity off also stops any linear and
            // angular motion.
            Rigidbody rigidbody = parentBattleController.GetRigidbody();
            if (rigidbody != null && rigidbody.isKinematic == false)
            {
                rigidbody.useGravity = sw;
                if (false == sw)
                {
                    rigidbody.velocity = Vector3.zero;
                    rigidbody.angularVelocity = Vector3.zero;
                }
            }
        }
    }

    //! RayCastを使用するか、Shpere使用するか判定して使用！
    private bool hitCast(Vector3 oldpos, Vector3 direction, out RaycastHit hitInfo, float distance, int hitmask, bool recast)
    {
        // Casts a ray when the radius is under 0.01, otherwise a sphere from an origin lifted by
        // hitOffsetY. On a hit it records whether the ground is flat and moves the hit point out
        // to where the sphere centre would rest. In FitMoving the lower screen edge can also act
        // as a hit.
        bool ret = false;
        Vector3 newpos = oldpos + direction * distance;

        float r = getHitRadius();
        if (r < 0.01f)
        {
            ret = GoePhysics.RaycastNoTrigger(oldpos, direction, out hitInfo, distance, hitmask);
        }
        else
        {
            Vector3 v = oldpos;
            v.y += hitOffsetY;
            ret = Physics.SphereCast(v, r, direction, out hitInfo, distance, hitmask, QueryTriggerInteraction.Ignore);
            if ( !ret && recast )
            {
                //      キャラ味のあるギリギリスフィアチェックが抜ける問題
                //
                //  ＋      　衝突チェックしたい球
                //
                // ≡ 　肖像画       壁とか地面　（本当はこうやって触らせたい）
                // ____
                //
                //   ≡ 　　　　　　りょうり法
                // ____
                //
                float rGap = r-(r*0.4f);
                ret = Physics.SphereCast( v, r*0.4f, direction, out hitInfo, distance+rGap, hitmask, QueryTriggerInteraction.Ignore);
            }
        }
        
        if (ret == true)
        {
            // 水平レーン情報確認：角度が一定以下の場合は水平レーンと見做して、距離を超えた場合は終了できるようにする事に使用する
            float angle = Vector3.Angle( Vector3.up, hitInfo.normal);
            // Flatness check feeding the soft end in fitMove.
            isHorizonPlane = (angle <= horizonPlaneAngle);

            // 当たった位置をちょっと後ろに逆輸入してラインに沿って移動できるように調整
            hitInfo.point = hitInfo.point + hitInfo.normal * r;
            newpos = hitInfo.point;
            // The shortened distance feeds the screen-edge check below.
            distance = Vector3.Distance(oldpos, newpos);
        }

        // 画面外衝突
        Vector3 hitNormal;
        if (movingMode == MovingMode.FitMoving
        && hitOutScreen(oldpos, ref newpos, direction , out hitNormal, distance))
        {
            // A crossing of the screen floor replaces any surface hit, with an upward normal.
            ret = true;
            hitInfo.point = newpos;
            hitInfo.normal = hitNormal;
        }

        return ret;
    }
    #endregion

    #region カメラ調整

    /// <summary>
    /// Only tests crossing below outScreenMin.y. The crossing point is interpolated along the step:
    /// old y 1, floor 0, step y -2 gives fraction 0.5, then it is backed off 0.03 along the
    /// direction.
    /// </summary>
    private bool hitOutScreen(Vector3 oldpos, ref Vector3 newpos, Vector3 direction, out Vector3 hitNormal, float distance)
    {
        bool hited = false;
        hitNormal = Vector3.up;
        Vector3 v = direction * distance;
        if (oldpos.y >= outScreenMin.y && newpos.y < outScreenMin.y )  // 上面外判定
        {
            hited = true;
            hitNormal = Vector3.up;
            newpos = oldpos + v * ((oldpos.y - outScreenMin.y) / (-v.y));
            newpos = newpos +  -direction * 0.03f;
        }

        return hited;
    }


    /// <summary>
    /// Looks ahead along moveDirection by the step plus one radius, so the body turns before its
    /// sphere passes the edge. e.g. z 0.5, edge 0, step 0.2, radius 0.6 gives z -0.3, which
    /// triggers.
    /// </summary>
    bool uturnOutScreen(Vector3 oldpos, Vector3 newpos, float distance)
    {
        // 画面外に半分入った位置を取得したら画面内に戻ってこない状態を防ぐ目的
        float radius = getHitRadius();
        Vector3 incPos = oldpos + moveDirection * (distance + radius);
        if (oldpos.z >= outScreenMin.z && incPos.z < outScreenMin.z)
        {
            return true;
        }
        if (oldpos.z <= outScreenMax.z && incPos.z > outScreenMax.z)
        {
            return true;
        }

        return false;
    }

    //! カメラを調整する 
    private void adjustCamera()
    {
        // Once per phase unless the camera is marked keep; a null camera or controller does
        // nothing.
        if (setCameraFlag)
        {
            return;
        }

        NorvaLixCameraFocusInfo cameraInfo = null;
        switch( movingMode )
        {
        case MovingMode.DownDelay:
            cameraInfo = downDelayCamera;
            break;
        case MovingMode.Down:
            cameraInfo = downCamera;
            break;
        case MovingMode.DownWait:
            cameraInfo = downWaitCamera;
            break;
        case MovingMode.FitMoving:
            cameraInfo = fitMovingCamera;
            break;
        case MovingMode.EndForce:
            cameraInfo = endForceCamera;
            break;
        case MovingMode.End:
            cameraInfo = endCamera;
            break;
        }

        if (cameraInfo != null && parentBattleController != null)
        {
            parentBattleController.AdjustBattleCamera(cameraInfo, null);

            if (false == cameraInfo.keep)
            {
                setCameraFlag = true;
            }
        }
    }
    #endregion

    /// <summary>
    /// Plays through the owner's avatar; no manager, no avatar or an empty name means no change.
    /// </summary>
    private void playAnimation(string playAnimationName, WrapMode wrapMode, float hokanTime = 0.1f)
    {
        if (parentSkillManagerScr && !string.IsNullOrEmpty(playAnimationName))
        {
            BriterenAvatar avatar = parentSkillManagerScr.GetAvatar();
            if (avatar)
            {
                // 開始アニメーションを行う
                avatar.SetSkillAnimation( playAnimationName, wrapMode, hokanTime, false );
            }
        }
    }
}
