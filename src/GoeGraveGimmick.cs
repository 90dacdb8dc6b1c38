/*
 * Gimmick that answers damage by casting a revenge skill at the attacker when the attacker's unit
 * type is listed in targetType. Both damage entry points call GoRevengeSkill before handing the
 * hit to the base class, and each bullet it spawns is given its current targetId.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// GoeGraveGimmick.
/// </summary>
public class GoeGraveGimmick : GoeGimmickBattleController3
{
    [SerializeField]
    string revengeSkillName = string.Empty;

    /// <summary>
    /// Unit types that trigger revenge; the default array holds one element with the enum's default
    /// value.
    /// </summary>
    [SerializeField]

    NorvaLix.UnitType[] targetType = new NorvaLix.UnitType[1];

    /// <summary>
    /// Loads the assets of link.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);
        abnames.Add(revengeSkillName);
    }


    /// <summary>
    /// ダメージ情報を追加.
    /// </summary>
    public override GoeDamageData AddDamage(NorvaLixController2 topAssailantBc, float atk, NorvaLix.AttributeType atkAttribute, NorvaLix.PartsType damageTarget, Vector3 hitpos, bool weak, float weakRitu, GoeCriticalData criticalData, int atkHitRitu, bool reflectDamage, bool useBlock, bool invalidReflect, NorvaLix.AttackFeature attackFeature, bool nonStopRevival)
    {
        // Revenge is checked on every hit, before the base damage is applied, whatever the damage
        // amount.
        GoRevengeSkill(topAssailantBc);
        return base.AddDamage(topAssailantBc, atk, atkAttribute, damageTarget, hitpos, weak, weakRitu, criticalData, atkHitRitu, reflectDamage, useBlock, invalidReflect, attackFeature, nonStopRevival);
    }

    /// <summary>
    /// 割合ダメージ情報を追加.
    /// </summary>
    public override GoeDamageData AddPercentDamage(NorvaLixController2 topAssailantBc, float atk, NorvaLix.PercentDamageType percentType, int blockBuffFlag, NorvaLix.AttributeType atkAttribute, NorvaLix.PartsType damageTarget, Vector3 hitpos, bool weak, float weakRitu, GoeCriticalData criticalData, int atkHitRitu, bool useBlock, NorvaLix.AttackFeature attackFeature, bool allowReflect, bool nonStopRevival)
    {
        GoRevengeSkill(topAssailantBc);
        return base.AddPercentDamage(topAssailantBc, atk, percentType, blockBuffFlag,atkAttribute, damageTarget, hitpos, weak, weakRitu, criticalData, atkHitRitu, useBlock, attackFeature, allowReflect, nonStopRevival);
    }

    /// <summary>
    /// 生成されたバレットのタイプ反映.
    /// </summary>
    /// <param name="bulletID">バレットID</param>
    public override void NotifySpawnedBullet(int bulletID)
    {
        base.NotifySpawnedBullet(bulletID);

        // The bullet is looked up by id in the skill pool; an id with no controller, or with a
        // controller of another type, is ignored.
        NorvaLixController2 targetBc = GoeSkillPoolManager.Instance.GetBattleController(bulletID);
        if (targetBc == null)
            return;

        GoeExBulletBattleController bulletBc = targetBc as GoeExBulletBattleController;
        if (bulletBc == null)
            return;

        bulletBc.SetEnemyTargetData(this.targetId);
    }

    private void GoRevengeSkill(NorvaLixController2 targetBC)
    {
        if (targetBC == null)
            return;

        // Damage from itself never triggers revenge.
        if (targetBC.GetID() == this.GetID())
            return;

        bool isRevengeSkillInvocation = false;

        // A match anywhere in targetType is enough to cast the skill.
        for (int i = 0; i < this.targetType.Length; i++)
        {
            if (this.targetType[i] != targetBC.myUnitType)
                continue;

            isRevengeSkillInvocation = true;
            break;
        }

        if (!isRevengeSkillInvocation)
            return;

        // The target is set before goSkill, so the skill is cast with the attacker as its target.
        this.SetEnemyTargetData(targetBC.GetID());
        this.goSkill(this.revengeSkillName, true, false);
    }

    public void TestRevengeSkill(NorvaLixController2 tbc = null)
    {
        // Unlike GoRevengeSkill, this skips the unit type check; with no controller it logs a
        // warning and fires at whatever target is already set.
        if (tbc != null)
        {
            SetEnemyTargetData(tbc.GetID());
        }
        else
        {
            Debug.LogWarning("ターゲットは見つかりませんでした");
        }
        goSkill(revengeSkillName, true, false);
    }
}
