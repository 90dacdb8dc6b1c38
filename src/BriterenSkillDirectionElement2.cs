/*
 * On each run outside recovery, sets the direction mode of the battle controller under the skill
 * manager to changeDirMode.
 */
using NorvaLix;
using UnityEngine;

/// <summary>
/// BriterenSkillDirectionElement2
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDirectionElement2")]
public class BriterenSkillDirectionElement2 : BriterenSkillBaseElement2
{
    /// <summary>
    /// 変更する向きモード
    /// </summary>
    public NorvaLix.DirMode changeDirMode;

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
                // Runs on every qualifying call, so the mode is reapplied for as long as the
                // element keeps running.
                controller.SetDirMode(changeDirMode, false);
            }
        }
    }
}
