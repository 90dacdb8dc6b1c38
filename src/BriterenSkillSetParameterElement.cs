/*
 * Rewrites the parent skill's attack settings by reading every value back from the skill and
 * passing them to SetSkillAtkPower. Only the attack power is replaced, with the parent battle
 * controller's, when m_AtkBattleControllerToSkill is set, and nothing happens unless both parents
 * exist.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Hit/" + "BriterenSkillSetParameterElement")]
public class BriterenSkillSetParameterElement : BriterenSkillBaseElement2
{
    [SerializeField]
    [Header("スキルパラメータ変更")]
    private bool m_AtkBattleControllerToSkill = false;

    public override void RunElement()
    {
        if (onceFlag || recoveryFlag)
            return;

        if (parentBattleController != null && parentSkill != null)
        {
            float atkPower = parentSkill.GetSkillAtkPower();
            NorvaLix.AttributeType atkAttribute = parentSkill.GetSkillAtkAttribute();
            NorvaLix.PartsType damageParameters = parentSkill.GetSkillDamageTarget();
            bool isDamageWeak = parentSkill.GetSkillDamageWeak();
            float damageWeakRitu = parentSkill.GetSkillDamageWeakRitu();
            int criticalPower = parentSkill.GetSkillCriticalPower();
            int hitRitu = parentSkill.GetSkillHitRitu();

            // 攻撃力をバトル側で変更
            if (m_AtkBattleControllerToSkill)
            {
                atkPower = parentBattleController.GetAtkPower();
            }

            // With the flag off, the same values are written back unchanged.
            parentSkill.SetSkillAtkPower(atkPower, atkAttribute, damageParameters, isDamageWeak, damageWeakRitu, criticalPower, hitRitu);
        }
    }
}
