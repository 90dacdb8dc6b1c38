/*
 * A gimmick carrying the HideFromSearch feature while asleep. Start adds the feature if it is
 * missing, SetSleepMode adds it, and SetStandbyMode removes it before switching modes. Everything
 * else, including the transition skills, matches the base gimmick.
 */
using UnityEngine;

[ExecuteInEditMode, AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeHiddenGimmickBattleController2")]
/// <summary>
/// 敵を探す対象にならないギミック（死亡時、帰還では対象になる）
/// </summary>
public class GoeHiddenGimmickBattleController2 : GoeGimmickBattleController2
{
    protected override void Start()
    {
        base.Start();

        if (!CheckFeature(NorvaLix.UnitFeature.HideFromSearch))
        {
            AddFeature(NorvaLix.UnitFeature.HideFromSearch);
        }
    }

    public override void SetStandbyMode(bool force)
    {
        if (IsDead())
        {
            return;
        }

        // Repeats the base check rather than calling the base method, so the feature changes only
        // when the mode switch actually happens.
        if (nowMode != NorvaLix.CharaMode.Standby || force)
        {
            // 特徴を外す
            DeleteFeature(NorvaLix.UnitFeature.HideFromSearch);

            SetNowMode(NorvaLix.CharaMode.Standby);
            GoDirectSkill(sleepToStandbySkillName, false, false);
        }
    }

    public override void SetSleepMode(bool force)
    {
        if (IsDead())
        {
            return;
        }

        if (nowMode != NorvaLix.CharaMode.Sleep || force)
        {
            // 特徴を付ける
            AddFeature(NorvaLix.UnitFeature.HideFromSearch);

            SetNowMode(NorvaLix.CharaMode.Sleep);
            GoDirectSkill(standbytoSleepSkillName, false, false);
        }
    }
}
