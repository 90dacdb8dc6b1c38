/*
 * When run, removes skill buffs from the battle controller under the skill manager: all of them if
 * DeleteAll is set, otherwise the listed types.
 */
using NorvaLix;
using UnityEngine;

/// <summary>
/// BriterenSkillDeleteBuffElement
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDeleteBuffElement")]
public class BriterenSkillDeleteBuffElement : BriterenSkillBaseElement2
{
    public bool DeleteAll;

    public NorvaLix.BuffType[] DeleteBuffs;

    /// <summary>
    /// 実行
    /// </summary>
    public override void RunElement()
    {
        base.RunElement();

        if (parentSkillManagerScr != null)
        {
            var battleController = parentSkillManagerScr.GetBattleController();
            if (battleController != null)
            {
                // DeleteAll takes priority, and DeleteBuffs is ignored while it is set.
                if (DeleteAll)
                {
                    battleController.ResetAllSkillBuff();
                } 
                else if (DeleteBuffs != null)
                {
                    battleController.DeleteSkillBuff(DeleteBuffs);
                }
                else
                {
                    // Logged only when DeleteAll is off and no buff list is assigned.
                    GoeLogManager.Instance.LogError("BriterenSkillDeleteBuffElement->RunElement DeleteBuffs->" + DeleteBuffs);
                }
            }
            else
            {
                // A missing controller is logged, while a missing skill manager is skipped without
                // a log.
                GoeLogManager.Instance.LogError("BriterenSkillDeleteBuffElement->RunElement battleController->" + battleController);
            }
        }
    }
}
