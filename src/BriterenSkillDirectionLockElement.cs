/*
 * On each run outside recovery, locks the direction of the battle controller under the skill
 * manager for lockTime seconds.
 */
using NorvaLix;
using UnityEngine;

/// <summary>
/// BriterenSkillDirectionLockElement
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDirectionLockElement")]
public class BriterenSkillDirectionLockElement : BriterenSkillBaseElement2
{
    /// <summary>
    /// ロック時間 sec
    /// </summary>
    public float lockTime = 0;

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
            // A lockTime of 0.001 or less counts as no lock and skips the call.
            if (controller != null && lockTime > 0.001f)
            {
                controller.SetDirLock(lockTime);
            }
        }
    }
}
