/*
 * Adds block rates from a BriterenMagicaPlayerBodyData component on the avatar body to the base
 * block values. The component is looked up on battle init or preview restart and kept once found.
 * Each block getter adds its own entry to the base value and clamps the sum. Going out also stops
 * any running skill.
 */
using System.Collections;

using UnityEngine;

public class GoeCleanerLeviAckermanPlayerBattleController : BriterenPlayerBattleController2
{

    /// <summary>
    /// Stays null when the avatar, body or component is missing; each getter then returns the base
    /// value, clamped.
    /// </summary>
    BriterenMagicaPlayerBodyData m_MagicaPlayerBodyData = null;

    private enum MagicaPlayerBodyDataIndex
    {
          /// <summary>
          /// These enum values are the indices passed to GetIntData.
          /// </summary>
          I_BlockDamage = 10    // 物理：ダメージブロック率
        , I_BlockBadStatus = 11 // 魔法：デバフブロック率
    }

    // ====================================================================
    // 継承
    // ====================================================================
    public override void SetOutMode(bool deadHeart)
    {
        base.SetOutMode(deadHeart);
        // Any skill that is running stops as soon as the character goes out.
        StopSkill();
    }

    // ====================================================================
    // 継承: 汎用通知系
    // ====================================================================

    public override IEnumerator NotifyBattleInitialize()
    {
        if (m_MagicaPlayerBodyData == null)
        {
            m_MagicaPlayerBodyData = GetMagicaPlayerBodyData();
        }

        return base.NotifyBattleInitialize();
    }

    public override void RestartSkillPreView()
    {
        base.RestartSkillPreView();

        if (m_MagicaPlayerBodyData == null)
        {
            m_MagicaPlayerBodyData = GetMagicaPlayerBodyData();
        }
    }

    // ====================================================================
    // 継承：プレイヤーのみ：ステータス計算
    // ====================================================================

    public override int GetDefBlockPower()
    {
        int ret = base.GetDefBlockPower();

        if (m_MagicaPlayerBodyData != null)
        {
            ret += m_MagicaPlayerBodyData.GetIntData((int)MagicaPlayerBodyDataIndex.I_BlockDamage);
        }

        // Clamped to 0–10000; for example, a base of 9500 plus 800 gives 10000.
        return Mathf.Clamp(ret, 0, 10000);
    }

    protected override int GetBadStatusBlockPower()
    {
        int ret = base.GetBadStatusBlockPower();

        if (m_MagicaPlayerBodyData != null)
        {
            ret += m_MagicaPlayerBodyData.GetIntData((int)MagicaPlayerBodyDataIndex.I_BlockBadStatus);
        }

        return Mathf.Clamp(ret, 0, 10000);
    }

    protected override int GetDeathDamageBlockPower()
    {
        int ret = base.GetDeathDamageBlockPower();

        if (m_MagicaPlayerBodyData != null)
        {
            // Death damage block reads the same I_BlockBadStatus entry as bad-status block.
            ret += m_MagicaPlayerBodyData.GetIntData((int)MagicaPlayerBodyDataIndex.I_BlockBadStatus);
        }

        return Mathf.Clamp(ret, 0, 10000);
    }

    // ====================================================================
    // private メソッド
    // ====================================================================

    BriterenMagicaPlayerBodyData GetMagicaPlayerBodyData()
    {
        if (myAvatar != null)
        {
            var avatarBody = myAvatar.GetAvatarBody();
            if (avatarBody != null)
            {
                return avatarBody.GetComponent<BriterenMagicaPlayerBodyData>();
            }
        }

        return null;
    }


}
