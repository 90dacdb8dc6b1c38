/*
 * Turns the parent battle controller toward a fixed direction along the z axis. On the first run
 * frame it picks the target direction from directionMode; Flip mode chooses the opposite of the
 * current facing. On every run it rotates the transform toward that direction by at most
 * rotationSpeed degrees per second. targetDirection carries the choice between frames.
 */
using NorvaLix;
using UnityEngine;

/// <summary>
/// BriterenSkillDirectionFlipElement
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDirectionFlipElement")]
public class BriterenSkillDirectionFlipElement : BriterenSkillBaseElement2
{
    /// <summary>
    /// 挙動モード設定
    /// </summary>
    public enum DirectionMode
    {
        /// <summary>
        /// 逆転
        /// </summary>
        Flip = 0,

        /// <summary>
        /// 右
        /// </summary>
        Right,

        /// <summary>
        /// 左
        /// </summary>
        Left,
    }

    /// <summary>
    /// 挙動モード
    /// </summary>
    public DirectionMode directionMode = DirectionMode.Flip;

    /// <summary>
    /// X回転を弾道ずれに応じて補正する量
    /// </summary>
    public float rotationHoseiX = 0;

    /// <summary>
    /// 回転速度 (度/秒)
    /// </summary>
    public float rotationSpeed = 360f;

    /// <summary>
    /// Chosen once on run frame 1 and reused on later frames.
    /// </summary>
    private Vector3 targetDirection = Vector3.zero;

    /// <summary>
    /// 実行
    /// </summary>
    public override void RunElement()
    {
        if (recoveryFlag)
        {
            return;
        }

        if (parentSkillManagerScr)
        {
            var controller = parentSkillManagerScr.GetBattleController();
            if (controller != null)
            {
                var t = parentBattleController.myTransform;
                // Only frame 1 picks the direction, so later changes in facing do not move the
                // target.
                if (GetRunFrameCount() == 1)
                {
                    var f = t.forward;
                    if (directionMode == DirectionMode.Flip)
                    {
                        // A forward z of exactly 0 counts as facing +z, so it flips to back.
                        targetDirection = f.z >= 0 ? Vector3.back : Vector3.forward;
                    }
                    else if (directionMode == DirectionMode.Right)
                    {
                        targetDirection = Vector3.forward;
                    }
                    else if (directionMode == DirectionMode.Left)
                    {
                        targetDirection = Vector3.back;
                    }
                    else
                    {
                        targetDirection = f;
                    }

                    // 弾道ずれが有効な場合 rotationHoseiX を反映させる
                    if (Mathf.Abs(rotationHoseiX) >= 0.001f)
                    {
                        // The x offset follows the facing at frame 1. For example, hosei 0.2 on a
                        // back-facing transform in Flip mode gives (-0.2, 0, 1).
                        targetDirection.x = f.z >= 0 ? rotationHoseiX : -rotationHoseiX;
                    }
                }

                var newRot = Quaternion.LookRotation(targetDirection, Vector3.up);
                // RotateTowards caps each step; at 360 degrees per second and 1/60 s per frame the
                // transform turns at most 6 degrees per call.
                t.rotation = Quaternion.RotateTowards(t.rotation, newRot, rotationSpeed * Time.deltaTime);
            }
        }
    }
}
