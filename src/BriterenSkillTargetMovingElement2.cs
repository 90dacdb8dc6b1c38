/*
 * Starts a forward move of the owning unit, pitched up or down toward its current enemy target.
 * RunElement turns the target point into a direction local to this element and limits the pitch by
 * upRangeAngle and downRangeAngle. When IsTargetInRange fails it moves straight forward instead.
 * It then passes a movement vector, scaled by the skill scale, to the skill manager's
 * SetMovingAnimation.
 */
using UnityEngine;

/// <summary>
/// ターゲット方向への移動を行うスキルエレメント
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillTargetMovingElement2")]
public class BriterenSkillTargetMovingElement2 : BriterenSkillBaseElement2
{
    public float movingLength = 5f;	// 移動量
    public float upRangeAngle = 20f;	//!< 上方向の角度範囲
    public float downRangeAngle = 20f;	//!< 下方向の角度範囲
    /// <summary>
    /// Zero or less turns off both the distance and the angle checks, so the target always counts
    /// as in range.
    /// </summary>
    public float limitDistance;         //!< ターゲットを見るのに有効な距離
        
    public float hokanTime = 1f;		// 補完時間
    private const float moveCurveSpeed = 2f;
    public bool isDisableCollider;	// コリジョンを無効なるか？
    public bool manualCoinAndItemHitCheck;  //!< アイテムとコインのヒットチェックを手動で行うか？

    /// <summary>
    /// めり込み防止を有効にするか（速度も増える）
    /// </summary>
    [Header("めり込み脱出設定")]
    public bool enableEscapeCollider;

    void OnDrawGizmos()
    {
        // Draws the limit distance in red, the move length in green and the up and down angle
        // limits in cyan, all in local space without the skill scale.
        if (limitDistance > 0f)
        {
            Gizmos.color = Color.red;
            Vector3 worldPosDir = Vector3.forward * limitDistance;
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
            Gizmos.DrawRay(Vector3.zero, worldPosDir);
        }

        Gizmos.color = Color.green;
        Vector3 moveDir = Vector3.forward * movingLength;
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
        Gizmos.DrawRay(Vector3.zero, moveDir);

        Gizmos.color = Color.cyan;
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation * Quaternion.AngleAxis(-upRangeAngle, Vector3.right), transform.localScale);
        Gizmos.DrawRay(Vector3.zero, moveDir);
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation * Quaternion.AngleAxis(downRangeAngle, Vector3.right), transform.localScale);
        Gizmos.DrawRay(Vector3.zero, moveDir);

        Gizmos.matrix = Matrix4x4.identity;
    }


    // エレメントの開始処理
    public override void RunElement ()
    {
        // 一回だけ実行なら終了！
        if (onceFlag)
        {
            return;
        }

        if (recoveryFlag)
        {
            return;
        }

        if (parentSkill == null || parentSkillManagerScr == null)
        {
            return;
        }

        Vector3 targetDir = Vector3.forward; // 前方
        Quaternion ul0 = Quaternion.identity;
        Quaternion ul1 = Quaternion.identity;
        NorvaLixController2 myBC = parentSkillManagerScr.GetBattleController();
        // With no enemy target, the move stays straight forward.
        if (myBC && myBC.CheckEnemyTarget())
        {
            targetDir = myTransform.InverseTransformPoint(myBC.GetEnemyTargetPoint());
            targetDir.Normalize();
            // ul0 first turns forward fully onto the target direction, sideways included; the
            // range check below may replace it.
            ul0 = Quaternion.FromToRotation(Vector3.forward , targetDir);
        }

        if (IsTargetInRange(myBC))
        {
            // 超えていたら限界まで回転する
            float ang = Vector3.Angle(Vector3.forward, targetDir.normalized);
            
            // The clamp can only change ul0 when limitDistance is 0 or less, because otherwise
            // IsTargetInRange already requires the angle to be below the limit.
            if (targetDir.y > 0)
            {
                // 上
                if (ang > upRangeAngle)
                {
                    // A negative angle about x tilts forward upward; the clamped rotation keeps
                    // only pitch, so any sideways part is dropped.
                    ul0 = Quaternion.AngleAxis(-upRangeAngle, Vector3.right);
                }
            }
            else
            {
                // 下
                if (ang > downRangeAngle)
                {
                    ul0 = Quaternion.AngleAxis(downRangeAngle, Vector3.right);
                }
            }
        }
        else
        {
            ul0 = Quaternion.identity;
        }

        ul1 = myTransform.rotation * ul0;

        // Built from myTransform.rotation with a length of movingLength times the skill scale,
        // before the adjustments below.
        Vector3 moveVec = ul1 * (Vector3.forward * movingLength * parentSkillManagerScr.GetSkillScale());
        float tmpY = moveVec.y;

        // 横ブレ補正
        moveVec.y = 0f;
        // The horizontal length is moved onto z with its sign kept, and x is cleared later: for
        // example (3, 1, 4) becomes (0, 1, 5).
        float dis = moveVec.magnitude;
        if (moveVec.z >= 0f)
        {
            moveVec.z = dis;
        }
        else
        {
            moveVec.z = -dis;
        }
        moveVec.y = tmpY;

        int logicMask = 0;
        if (manualCoinAndItemHitCheck)
        {
            // Passed as the logic mask to SetMovingAnimation only when manual coin and item hit
            // checks are on; otherwise it is 0.
            logicMask = 1 << 23;
        }
        
        moveVec.x = 0f;
        parentSkillManagerScr.SetMovingAnimation(moveVec, true, hokanTime, moveCurveSpeed, isDisableCollider , logicMask, true , enableEscapeCollider);
    }


    /// <summary>
    /// ターゲットが射程内にいるか？
    /// </summary>
    /// <param name="myBC"></param>
    /// <returns></returns>
    private bool IsTargetInRange(NorvaLixController2 myBC)
    {
        // Any target passes here, even a missing one, because the limit is turned off.
        if (limitDistance <= 0f)
        {
            return true;
        }

        if (myBC == null)
        {
            return false;
        }

        if (!myBC.CheckEnemyTarget())
        {
            return false;
        }

        // 射程距離を調べる
        Vector3 myPos = myBC.myTransform.position;
        // Distance is measured from the battle controller's transform, but the angle below is
        // measured from this element's transform.
        Vector3 targetPos = myBC.GetEnemyTargetPoint();
        float dis = Vector3.Distance(myPos, targetPos);
        if (dis > limitDistance)
        {
            return false;
        }

        // 射程角度を調べる
        Vector3 targetDir = myTransform.InverseTransformPoint(myBC.GetEnemyTargetPoint());
        targetDir.Normalize();
        float targetAngle = Vector3.Angle(Vector3.forward, targetDir.normalized);
        float downAngle = 0f;
        if (targetDir.y > 0)
        {
            // 上
            downAngle = upRangeAngle;
        }
        else
        {
            // 下
            downAngle = downRangeAngle;
        }

        // The comparison is strict, so a target exactly at the limit angle is out of range.
        bool ret = (targetAngle < downAngle);
        return ret;
    }
}
