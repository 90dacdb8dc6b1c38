/*
 * Supporter version of the shield, with a fixed target of shieldCount stacks instead of a level
 * table. RestoreShield builds the BehemothShield buff up one stack per AddShield call. It runs on
 * entering Enter, Set or RouletteWait, while SetNowMode clears all skill buffs on death, leaving
 * or losing a wave. Showing the HP gauge also sends a buff notification. Buff-breaking hits choose
 * the damage or break skill from the stacks left.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenBehemothSupporterBattleController2")]
public class BriterenBehemothSupporterBattleController2 : BriterenSupporterBattleController2 {

#region behemoth super armor
    public GameObject shieldPrefab;
    public Transform shieldRootPosition;
    public string buffIdleSkillName;
    public string buffInvalidSkillName;
    public string buffBreakSkillName;
    public string buffDamageSkillName;
    public string buffDamageBreakSkillName;
    public string buffAttackSkillName;
    /// <summary>
    /// This is the target stack count. With the default of 100, the first restore from no buff
    /// calls AddShield a hundred times.
    /// </summary>
    public int shieldCount = 100;
#endregion

    protected override void getAssetBundleNames(
                                                ArrayList abnames) { 
        base.getAssetBundleNames(abnames);
        abnames.Add(buffIdleSkillName);
        abnames.Add(buffInvalidSkillName);
        abnames.Add(buffBreakSkillName);
        abnames.Add(buffDamageSkillName);
        abnames.Add(buffDamageBreakSkillName);
        abnames.Add(buffAttackSkillName);
    }

    public override void SetNowMode(NorvaLix.CharaMode mode) {
        // Repeating the current mode returns early, so modeStartTime and the buffs are left as
        // they are.
        if (nowMode == mode) {
            return;
        }
        NorvaLix.CharaMode oldmode = nowMode;
        nowMode = mode;
        modeStartTime = Time.time;
        switch(nowMode) {
            case NorvaLix.CharaMode.Dead:
            case NorvaLix.CharaMode.Out:
            case NorvaLix.CharaMode.DeadOut:
            case NorvaLix.CharaMode.LoseAWave:
            ResetAllSkillBuff();
            break;

            case NorvaLix.CharaMode.Win:
            ResetAllSkillBuff(false);
            break;
        }
        battleChangeMode(oldmode);
    }

    protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
        base.battleChangeMode(oldmode);
        switch (nowMode) {
            // Unlike the player version, Enter also restores the shield, so the supporter enters
            // battle already holding the full stack.
            case NorvaLix.CharaMode.Enter:
            case NorvaLix.CharaMode.Set:
            case NorvaLix.CharaMode.RouletteWait:
            RestoreShield();
            break;
        }
    }

    protected override string getDamageSkillName(bool weak, 
                                                 bool damageBuffBreak,
                                                 NorvaLix.BuffType blockBuffType,
                                                 NorvaLixController2 assailantBC
                                                 ) {
        string skillname = base.getDamageSkillName(weak, damageBuffBreak,
                                                   blockBuffType, assailantBC);
        // もし現在シールドバフが着いていて、
        if (damageBuffBreak) {
            foreach (GoeBuff2 buff in buffStatus) {
                if (buff.buffType == NorvaLix.BuffType.BehemothShield) {
                    // More than one stack left gives buffDamageSkillName, and otherwise
                    // buffDamageBreakSkillName. With no shield buff, the base name stands.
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

    // 表示バフの再着
    public void RestoreShield() {
        int nowShieldCount = 0;

        GoeBuff2 buff = GetBuff(NorvaLix.BuffType.BehemothShield);
        if (buff != null) {
            nowShieldCount = buff.repeatCount;
        }
        // The local counter, moved one step per pass, decides when the loop ends. For example, 98
        // current stacks and a target of 100 make two AddShield calls.
        while (nowShieldCount != shieldCount) {
            if (nowShieldCount < shieldCount) {
                AddShield();
                nowShieldCount++;
            } else {
                ExpendShield();
                nowShieldCount--;
            }
        }
    }

    // 表示影の増加
    public void AddShield() {
        // A fixed 5 is passed where the player version passes skillLevel.
        SetSkillBuff(NorvaLix.BuffType.BehemothShield,
                     1, 0f,
                     5, buffIdleSkillName, buffInvalidSkillName,
                     buffBreakSkillName, buffDamageSkillName, buffAttackSkillName,
                     string.Empty, 0);
    }

    // 表示影の消失
    public void ExpendShield() {

    }

    public override void NotifyShowHPGUI() {
        base.NotifyShowHPGUI();
        // NotifyChangeBuff is called right after the base method, so the buff state is re-sent
        // whenever the HP gauge is shown.
        NotifyChangeBuff();
    }
}
// EOF
