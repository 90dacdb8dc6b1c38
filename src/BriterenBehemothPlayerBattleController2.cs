/*
 * Player-side shield for this character. The maximum stack count comes from shieldCounts indexed
 * by skillLevel, and RestoreShield tops the current BehemothShield buff up to that maximum one
 * stack at a time through AddShield. Mode changes control the buff's lifetime. SetNowMode clears
 * all skill buffs when the character dies, leaves or loses a wave, and battleChangeMode restores
 * the shield on entering Set or RouletteWait. Preview restarts also refill the shield.
 * Buff-breaking hits choose the damage or break skill from the stacks left.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class BriterenBehemothPlayerBattleController2 : GoeSBPlayerBattleController {

#region behemoth super armor
    [Header("ベヒーモス専用設定")]
    public GameObject shieldPrefab;
    public Transform shieldRootPosition;
    public string buffIdleSkillName;
    public string buffInvalidSkillName;
    public string buffBreakSkillName;
    public string buffDamageSkillName;
    public string buffDamageBreakSkillName;
    public string buffAttackSkillName;
    /// <summary>
    /// There is one entry per skill level, and skillLevel must lie between 1 and
    /// shieldCounts.Length or maxShieldCount throws. With the defaults, level 3 gives 3 stacks.
    /// </summary>
    public int[] shieldCounts = { 1, 2, 3, 4, 5 };
    int maxShieldCount {
        get {
            return shieldCounts[skillLevel - 1];
        }
    }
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

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    protected override void Update() {
        base.Update();
    }

    protected override void LateUpdate() {
        base.LateUpdate();
    }

    public override void SetNowMode(NorvaLix.CharaMode mode) {
        // Setting the current mode again returns at once, so modeStartTime keeps the time the mode
        // was first entered.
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
            // Defeat-like modes clear every skill buff, the shield included. Win calls the same
            // reset with false instead.
            ResetAllSkillBuff();
            break;

            case NorvaLix.CharaMode.Win:
            ResetAllSkillBuff(false);
            break;
        }
        // battleChangeMode sees nowMode already updated and receives the previous mode as its
        // argument.
        battleChangeMode(oldmode);
    }

    protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
        base.battleChangeMode(oldmode);
        switch (nowMode) {
            case NorvaLix.CharaMode.Set:
            case NorvaLix.CharaMode.RouletteWait:
            // The shield is refilled at the start of each set and each roulette wait.
            RestoreShield();
            break;
        }
    }

    // プレビュー再開対応
    public override void RestartSkillPreView() {
        // Restarting a preview refills the shield up to maxShieldCount.
        RestoreShield();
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
            // As in the enemy version, the last BehemothShield buff decides. More than one stack
            // gives buffDamageSkillName, and one or fewer gives buffDamageBreakSkillName.
            foreach (GoeBuff2 buff in buffStatus) {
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

    // 表示バフの再着
    public void RestoreShield() {
        // Without a shield buff the count starts at zero, so every stack up to the maximum is
        // added.
        int nowShieldCount = 0;

        GoeBuff2 buff = GetBuff(NorvaLix.BuffType.BehemothShield);
        if (buff != null) {
            nowShieldCount = buff.repeatCount;
        }
        // A local counter steps toward maxShieldCount and calls AddShield once for each missing
        // stack. For example, 1 current stack and a maximum of 4 make three calls. The loop ends
        // on the local counter, not on the buff's own count.
        while (nowShieldCount != maxShieldCount) {
            if (nowShieldCount < maxShieldCount) {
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
        // Each call passes a count of 1 together with the current skillLevel, so RestoreShield
        // adds the shield one stack per call.
        SetSkillBuff(NorvaLix.BuffType.BehemothShield,
                     1, 0f,
                     skillLevel, buffIdleSkillName, buffInvalidSkillName,
                     buffBreakSkillName, buffDamageSkillName, buffAttackSkillName,
                     string.Empty, 0);
    }

    // 表示影の消失
    public void ExpendShield() {

    }
}
// EOF
