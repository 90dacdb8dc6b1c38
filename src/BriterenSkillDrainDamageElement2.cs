/*
 * Deals the parent skill's damage to the battle controller under the skill manager and credits the
 * hit to the top owner. Attack power, target part, weak-point data, attribute, critical power and
 * hit rate all come from the parent skill. When the damage lands, StartDrain runs
 * skillDrainParticleName as a parallel pooled skill at the damaged unit's position on the owner's
 * behalf.
 */
using NorvaLix;
using System.Collections;
using UnityEngine;

/// <summary>
/// BriterenSkillDrainDamageElement2
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDrainDamageElement2")]
public class BriterenSkillDrainDamageElement2 : BriterenSkillDamageElement2
{
    /// <summary>
    /// Name of the skill started at the damaged unit when damage lands; when set, it is also listed
    /// for bundle loading.
    /// </summary>
    public string skillDrainParticleName;

    /// <summary>
    /// 使用する patch data の取得
    /// </summary>
    /// <param name="abnames"></param>
    public override void GetAssetBundles(ArrayList abnames)
    {
        base.GetAssetBundles(abnames);

        if (!string.IsNullOrEmpty(skillDrainParticleName))
        {
            abnames.Add(skillDrainParticleName);
        }
    }

    /// <summary>
    /// 実行
    /// </summary>
    public override void RunElement()
    {
        if (recoveryFlag)
        {
            return;
        }

        //ダメージを与える
        if (parentSkillManagerScr)
        {
            var controller = parentSkillManagerScr.GetBattleController();
            if (controller != null)
            {
                float damage = parentSkill.GetSkillAtkPower();
                var targetpart = parentSkill.GetSkillDamageTarget();
                var isWeak = parentSkill.GetSkillDamageWeak();
                var weakRitu = parentSkill.GetSkillDamageWeakRitu();
                var attribute = parentSkill.GetSkillAtkAttribute();
                var critData = new GoeCriticalData(parentSkill.GetSkillCriticalPower());
                var ritu = parentSkill.GetSkillHitRitu();
                // Credits the owner at the top of the chain rather than the direct parent, and
                // passes the element's attackFeature.
                var data = controller.AddDamage(
                    GetTopOwnerBattleController(), 
                    damage, 
                    attribute, 
                    targetpart, 
                    myTransform.position, 
                    isWeak, 
                    weakRitu, 
                    critData, 
                    ritu, 
                    false,
                    true,
                    false, 
                    attackFeature);

                // The drain effect starts only on a hit that lands, so a miss shows nothing.
                if (data.IsSuccessDamage)
                {
                    StartDrain();
                }
            }
        }
    }

    /// <summary>
    /// 吸収演出開始
    /// </summary>
    private void StartDrain()
    {
        // 吸収演出用エフェクトの生成
        if (parentSkillManagerScr == null)
        {
            return;
        }

        var playerController = parentSkillManagerScr.GetBattleController();
        if (playerController == null)
        {
            return;
        }

        var targetBattle = GetTopOwnerBattleController();
        if (targetBattle == null)
        {
            return;
        }

        // The owner's skill manager runs the effect at the damaged unit's position with no
        // rotation, using the owner's id for each id argument and the owner's attack power-up. The
        // returned skill is not used.
        var skill = targetBattle.mySkillManager.ExecParallelAssetPoolSkill(
            playerController.myTransform.position,
            Quaternion.identity,
            targetBattle.GetID(),
            targetBattle.GetID(),
            this.skillDrainParticleName,
            targetBattle.GetatkPowerUp(),
            NorvaLix.AttributeType.None,
            0,
            10000,
            targetBattle.GetID());

    }
}
