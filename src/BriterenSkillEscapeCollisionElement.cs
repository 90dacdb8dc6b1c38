/*
 * When run, asks the manager to separate the parent battle controller from characters it collides
 * with, skipping recovery runs and runs with onceFlag set.
 */
using UnityEngine;

#region BriterenSkillEscapeCollisionElement

/// <summary>
/// BriterenSkillEscapeCollisionElement
/// 同じ人同士の衝突回避用 ※現状敵同士の回避を想定しているが、使われているのはボスの部分嵌め込みのみ。
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Physics/BriterenSkillEscapeCollisionElement")]
public class BriterenSkillEscapeCollisionElement : BriterenSkillBaseElement2
{
    #region public types

    /// <summary>
    /// 実行
    /// </summary>
    public override void RunElement()
    {
        if (onceFlag)
        {
            return;
        }

        if (recoveryFlag)
        {
            return;
        }

        // The manager performs the separation; this element only passes its parent controller.
        NorvaLixManager.Instance.EscaleColisionCharacter(parentBattleController);
    }

    #endregion
}

#endregion
