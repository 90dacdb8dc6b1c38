/*
 * Each run decides whether the hit becomes an instant death or ordinary damage. CheckDeathDamage
 * needs both the top owner's and the target's controllers. It fails if the target has a death
 * damage block or instant-death immunity, and otherwise rolls 1 to 100 against odds in percent.
 * The odds are either a fixed percent or the owner's attack over the target's HP, scaled by a
 * per-skill-level rate and capped by a per-level limit. On success AddDeathDamage applies Dead
 * percent damage, and only if that lands it sends the configured message and starts the death
 * follow-up skill. On failure the base damage runs, followed by the normal follow-up skill.
 */
using NorvaLix;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// BriterenDeathSkillDamageElement2
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDeathDamageElement2")]
public class BriterenSkillDeathDamageElement2 : BriterenSkillDamageElement2
{
    /// <summary>
    /// 死亡やられ判定専用の設定項目を公開するための記述
    /// </summary>
    public enum CheckType
    {
        /// <summary>
        /// ゴエモン：ゴエモンカードのスキルに対して使用
        /// </summary>
        Goemon,

        /// <summary>
        /// ダイレクト：割合を直接入力した場合に設定
        /// </summary>
        Direct,
    }

    /// <summary>
    ///  通知先を設定するための列挙型
    /// </summary>
    public enum NotifyTaeget
    {
        /// <summary>
        ///  スキルの持ち主
        /// </summary>
        SkillOwner,

        /// <summary>
        /// スキルの持ち主の敵
        /// </summary>
        OwnersEnemy,
    }

    /// <summary>
    /// Rate read for the Goemon check; it is rewritten on every Goemon roll.
    /// </summary>
    private float checkRate;

    /// <summary>
    /// Rate per skill level, indexed by level minus one and clamped to the array ends.
    /// </summary>
    [SerializeField]
    private int[] checkRates = new int[5];

    /// <summary>
    /// Cap in percent on the computed odds for each skill level, indexed the same way as
    /// checkRates.
    /// </summary>
    [SerializeField]
    private float[] oddsLimits = new float[5];

    /// <summary>
    /// Odds in percent used as is by the Direct check type. A value of 0 or below never succeeds,
    /// because the roll is at least 1.
    /// </summary>
    [SerializeField]
    private int directPercent = 10;

    /// <summary>
    /// Turned into a bit flag and passed to the percent damage call.
    /// </summary>
    public BuffType[] blockBuffs;

    /// <summary>
    /// Picks which controller receives callMethodName after a death that lands.
    /// </summary>
    [HideInInspector]
    public NotifyTaeget notifyTarget;

    /// <summary>
    /// Chooses how CheckDeathDamage computes the odds.
    /// </summary>
    public CheckType checkType;

    /// <summary>
    /// Name of the method sent through SendMessage; an empty name skips the message.
    /// </summary>
    [HideInInspector]
    public string callMethodName;

    /// <summary>
    /// Picks which controller starts the normal or death follow-up skill.
    /// </summary>
    [HideInInspector]
    public NotifyTaeget skillTarget;

    [HideInInspector]
    public string normalDamageSkillName;

    [HideInInspector]
    public string deathDamageSkillName;

    /// <summary>
    /// 必ず死亡する判定を通すかどうか
    /// </summary>
    public bool testDeathDamage = false;

    /// <summary>
    /// 使用する patch data の取得
    /// </summary>
    /// <param name="abnames"></param>
    public override void GetAssetBundles(ArrayList abnames)
    {
        // Follow-up skill names are added only when set, so empty names never reach the bundle
        // list.
        base.GetAssetBundles(abnames);
        if (!string.IsNullOrEmpty(normalDamageSkillName))
        {
            abnames.Add(normalDamageSkillName);
        }

        if (!string.IsNullOrEmpty(deathDamageSkillName))
        {
            abnames.Add(deathDamageSkillName);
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

        if (parentSkillManagerScr)
        {
            // On a death result the base damage is skipped entirely and only the percent death
            // damage is attempted.
            if (CheckDeathDamage() == true)
            {
                AddDeathDamage();
            }
            else
            {
                // Ordinary damage from the base class, followed by the normal follow-up skill.
                base.RunElement();
                AddNormalDamage();
            }
        }
    }

    /// <summary>
    /// 通常ダメージを追加する場合
    /// </summary>
    private void AddNormalDamage()
    {
        if (!string.IsNullOrEmpty(normalDamageSkillName))
        {
            // The owner is the top of the ownership chain, and the controller under the skill
            // manager is treated as the owner's enemy.
            NorvaLixController2 ownerBattleController = GetTopOwnerBattleController();
            NorvaLixController2 targetEnemyBattleController = parentSkillManagerScr.GetBattleController();
            NorvaLixController2 target = null;
            switch (this.skillTarget)
            {
                case NotifyTaeget.SkillOwner:
                    target = ownerBattleController;
                    break;
                case NotifyTaeget.OwnersEnemy:
                    target = targetEnemyBattleController;
                    break;
            }

            // A null target, such as a missing controller, skips the skill.
            if (target != null)
            {
                target.GoDirectSkill(normalDamageSkillName);
            }
        }
    }

    /// <summary>
    /// 死亡ダメージを追加
    /// </summary>
    private void AddDeathDamage()
    {
        NorvaLixController2 ownerBattleController = GetTopOwnerBattleController();
        NorvaLixController2 targetEnemyBattleController = parentSkillManagerScr.GetBattleController();
        var buffBitFlag = NorvaLixManager.Instance.GetBuffBitFlag(blockBuffs);

        // Passes a percent of 1 with the Dead damage type and the InstantDeath attack feature. The
        // returned data says whether it landed.
        var data = targetEnemyBattleController.AddPercentDamage(
            ownerBattleController,
            1f,
            NorvaLix.PercentDamageType.Dead,
            buffBitFlag,
            NorvaLix.AttributeType.None,
            NorvaLix.PartsType.Body,
            this.myTransform.position,
            false,
            1f,
            null,
            1,
            false,
            NorvaLix.AttackFeature.InstantDeath);

        // If the death damage did not land, no message is sent and no follow-up skill starts.
        if (data.IsSuccessDamage == false)
        {
            return;
        }

        if (!string.IsNullOrEmpty(callMethodName))
        {
            NorvaLixController2 target = null;
            switch (this.notifyTarget)
            {
                case NotifyTaeget.SkillOwner:
                    target = ownerBattleController;
                    break;
                case NotifyTaeget.OwnersEnemy:
                    target = targetEnemyBattleController;
                    break;
            }

            if (target != null)
            {
                // Unity's SendMessage calls the named method on every script on the target's game
                // object.
                target.SendMessage(callMethodName);
            }
        }

        if (!string.IsNullOrEmpty(deathDamageSkillName))
        {
            NorvaLixController2 target = null;
            switch (this.skillTarget)
            {
                case NotifyTaeget.SkillOwner:
                    target = ownerBattleController;
                    break;
                case NotifyTaeget.OwnersEnemy:
                    target = targetEnemyBattleController;
                    break;
            }

            if (target != null)
            {
                target.GoDirectSkill(deathDamageSkillName);
            }
        }
    }

    /// <summary>
    /// 死亡ダメージ判定
    /// </summary>
    /// <returns></returns>
    public bool CheckDeathDamage()
    {
        // Both controllers are needed. If either is missing there is no death roll, and RunElement
        // falls back to ordinary damage.
        NorvaLixController2 ownerBattleController = GetTopOwnerBattleController();
        if (ownerBattleController == null)
        {
            return false;
        }

        NorvaLixController2 targetEnemyBattleController = parentSkillManagerScr.GetBattleController();
        if(targetEnemyBattleController == null)
        {
            return false;
        }

        // The test flag forces a death after the null checks but before the block and immunity
        // checks, so it bypasses both.
        if (testDeathDamage)
        {
            return true;
        }

        if (targetEnemyBattleController.CheckDeathDamageBlock())
        {
            return false;
        }

        if (targetEnemyBattleController.CheckFeature(UnitFeature.InvalidInstantDeath))
        {
            return false;
        }

        float odds = 0;
        switch (this.checkType)
        {
            case CheckType.Goemon:
                // The Goemon odds need a player controller with a skill level. Any other owner
                // leaves the odds at 0, so the roll always fails.
                BriterenPlayerBattleController2 briteren = ownerBattleController as BriterenPlayerBattleController2;
                if (briteren != null)
                {
                    // Skill level 1 reads index 0, and levels beyond the array reuse the last
                    // entry.
                    checkRate = GetCheckRate(briteren.GetSkillLevel() - 1);
                    float oddsLimit = GetOddsLimit(briteren.GetSkillLevel() - 1);
                    // Example: attack 200, target HP 1000 and rate 50 give 200 / 1000 * 50 = 10,
                    // which the level's limit then caps.
                    odds = CalcOdds(ownerBattleController.GetAtkPower(), targetEnemyBattleController.hpPower, checkRate, oddsLimit);
                }
                break;
            case CheckType.Direct:
                odds = directPercent;
                break;
        }

        // Range with int arguments excludes the top, so num is 1 to 100; with less-than-or-equal,
        // odds of 10 succeed on 10 of 100 rolls and odds of 100 or more always succeed.
        int num = UnityEngine.Random.Range(1, 101);
        if (num <= odds)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 死亡オッズ判定を行う
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public float GetCheckRate(int index)
    {
        // Without rates the odds become 0, so the Goemon check never succeeds.
        if (checkRates == null || checkRates.Length <= 0)
        {
            return 0;
        }

        // The clamp keeps out-of-range levels in bounds; with five entries, index -1 reads entry 0
        // and index 7 reads entry 4.
        index = Mathf.Clamp(index, 0, checkRates.Length - 1);
        int checkRate = checkRates[index];
        return checkRate;
    }

    /// <summary>
    /// オッズを算出する
    /// </summary>
    /// <param name="attack"></param>
    /// <param name="targetHP"></param>
    /// <param name="rate"></param>
    /// <param name="limit"></param>
    /// <returns></returns>
    public float CalcOdds(float attack, float targetHP, float rate, float limit)
    {
        // Example: attack 500, HP 1000 and rate 40 give 20 percent, and a limit of 15 lowers it to
        // 15.
        float odds = attack / targetHP * rate;
        odds = Mathf.Min(odds, limit);
        return odds; // percent
    }

    /// <summary>
    /// スキルレベルごとのオッズの上限値をとってくる
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private float GetOddsLimit(int index)
    {
        // Without limits the cap is 100, which allows any odds up to certain success.
        if (oddsLimits == null || oddsLimits.Length <= 0)
        {
            return 100;
        }

        index = Mathf.Clamp(index, 0, oddsLimits.Length - 1);
        float oddsLimit = oddsLimits[index];
        return oddsLimit;
    }

}
