/*
 * Gives an enemy a stacked BehemothShield buff and chooses its hit animations from the number of
 * stacks left. ResetData puts the shield back at full strength each time it runs.
 * getDamageSkillName replaces the base animation choice only on hits that break a buff. The five
 * skill names are added to the asset bundle list, so the buff and hit skills load together with
 * the base's assets.
 */
using UnityEngine;
using System.Collections; 

[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenBehemothEnemyBattleController2")]
[ExecuteInEditMode]
public class BriterenBehemothEnemyBattleController2 : GoeEnemyBattleController2 {

#region behemoth super armor
    [SerializeField]
    int maxShieldCount;
    int shieldCount;
#endregion

    public string buffIdleSkillName;
    public string buffInvalidSkillName;
    public string buffBreakSkillName;
    public string buffDamageSkillName;
    public string buffDamageBreakSkillName;

    protected override void getAssetBundleNames(
        ArrayList abnames) {
        base.getAssetBundleNames(abnames);
        abnames.Add(buffIdleSkillName);
        abnames.Add(buffInvalidSkillName);
        abnames.Add(buffBreakSkillName);
        abnames.Add(buffDamageSkillName);
        abnames.Add(buffDamageBreakSkillName);
    }

    public override void ResetData() {
        base.ResetData();
        // The shield is reapplied after the base reset, so each reset ends with maxShieldCount
        // stacks.
        RestoreShield();
    }

    // 表示バフの再着
    public void RestoreShield() {
        // The count is copied from the serialized maximum on every call. The shield is therefore
        // always set back to full rather than topped up.
        shieldCount = maxShieldCount;
        SetSkillBuff(NorvaLix.BuffType.BehemothShield,
                     shieldCount, 0f,
                     1, buffIdleSkillName, buffInvalidSkillName,
                     buffBreakSkillName, buffDamageSkillName,
                     string.Empty, string.Empty, 0);
    }

    protected override string getDamageSkillName(bool weak,
                                                 bool damageBuffBreak,
                                                 NorvaLix.BuffType blockBuffType,
                                                 NorvaLixController2 assailantBC) {
        string skillname = base.getDamageSkillName(weak, damageBuffBreak,
                                                   blockBuffType, assailantBC);
        // Only buff-breaking hits change the name. If several BehemothShield buffs are present,
        // the last one decides. For example, repeatCount 3 gives buffDamageSkillName and 1 gives
        // buffDamageBreakSkillName. Without a shield buff, the base name is returned.
        if (damageBuffBreak) {
            foreach(GoeBuff2 buff in buffStatus) {
                if (buff.buffType == NorvaLix.BuffType.BehemothShield) {
                    if (1 < buff.repeatCount) {
                        skillname = buffDamageSkillName;
                    } else {
                        skillname = buffDamageBreakSkillName;
                    }
                }
            }
        }
        return skillname;
    }
}
// EOF
