/*
 * Decides, each time Judge is called, whether a character's next attack is critical, and holds the
 * names of its critical skills. Initialize marks the owner as a player when it is a
 * BriterenPlayerBattleController2. Judge sums the base rate and buffs for players, or only the
 * item bonus for others, and rolls against 0–9999. It leaves m_CriticalPower at 0, 10000 or 20000
 * for GetCriticalPower and IsCritical to read. The skill-name lists supply asset bundle names and
 * critical skill lookups by index.
 */
using UnityEngine;
using System.Collections.Generic;

// クリティカルシステム.
[System.Serializable]
public class GoeCriticalSystem
{
	/// クリティカルパワー.
	[SerializeField] private int m_AddCriticalPower;
	/// 貫通攻撃であるか.
	[SerializeField] private bool m_IsPenetration;
	/// クリティカルタップスキル名.
	[SerializeField] private List<string> m_CriticalTapSkillNames = new List<string>();
	/// クリティカル攻撃スキル名.
	[SerializeField] private List<string> m_CriticalNormalSkillNames = new List<string>();
	/// クリティカル攻撃スキル名.
	[SerializeField] private List<string> m_CriticalLeftNormalSkillNames = new List<string>();
	/// クリティカルデッシュスキル名.
	[SerializeField] private string m_CriticalDashSkillName = string.Empty;

	/// プレイヤーであるか.
	private bool m_IsPlayer = false;
	/// クリティカル算出数値.
	private int m_CriticalPower = 0;

	/// @brief	AssetBundle化された名前があるかを返す.
	public bool IsExistAssetBundle()
	{
		// Builds the full name list only to count it, so this is true when at least one configured
		// name is non-empty.
		List<string> names = GetAssetBundleNames();
		return names.Count > 0;
	}

	/// @brief	AssetBundle化された名前を返す.
	public List<string> GetAssetBundleNames()
	{
		// Names come out in a fixed order: tap, normal, left normal, then dash. Null and empty
		// entries are skipped and duplicates are kept.
		List<string> names = new List<string>();

		for (int i = 0; i < m_CriticalTapSkillNames.Count; ++i)
		{
			if (!string.IsNullOrEmpty(m_CriticalTapSkillNames[i]))
			{
				names.Add(m_CriticalTapSkillNames[i]);
			}
		}

		for (int i = 0; i < m_CriticalNormalSkillNames.Count; ++i)
		{
			if (!string.IsNullOrEmpty(m_CriticalNormalSkillNames[i]))
			{
				names.Add(m_CriticalNormalSkillNames[i]);
			}
		}

		for (int i = 0; i < m_CriticalLeftNormalSkillNames.Count; ++i)
		{
			if (!string.IsNullOrEmpty(m_CriticalLeftNormalSkillNames[i]))
			{
				names.Add(m_CriticalLeftNormalSkillNames[i]);
			}
		}

		if (!string.IsNullOrEmpty(m_CriticalDashSkillName))
		{
			names.Add(m_CriticalDashSkillName);
		}

		return names;
	}

    /// @brief	会心攻撃初期化.
    public void Initialize(NorvaLixController2 owner)
    {
		// With a null or non-player owner, m_IsPlayer keeps its current value, which starts as
		// false.
		if (owner != null)
		{
			BriterenPlayerBattleController2 controller2 = owner as BriterenPlayerBattleController2;
			if (controller2 != null)
			{
				m_IsPlayer = true;
			}
		}
    }

	/// @brief	会心パワーを返す.
	public int GetCriticalPower()
	{
        return this.m_CriticalPower;
    }

    /// @brief	会心パワーを加算する.
    public void SetAddCriticalPower(int criticalPwr)
    {
        // Overwrites the stored item bonus rather than adding to it. The value only takes effect
        // when Judge next sums it.
        m_AddCriticalPower = criticalPwr;
    }

	/// @brief	会心攻撃かを返す.
	public bool IsCritical()
	{
		// Meaningful only after Judge, which leaves the power at 0, 10000 or 20000.
		return (m_CriticalPower != 0);
	}

	/// @brief	会心攻撃かの判断を行う.
	public void Judge()
	{
        m_CriticalPower = 0;
		if (m_IsPlayer)
        {
            // Only players get the base rate and the user and supporter CriticalUp buffs. For
            // example, base 500 plus buff 300 plus item 200 gives 1000, about a one-in-ten chance.
            m_CriticalPower = GoeDynamicStatusManager.Instance.battleBaseCriticalRate;

            // ユーザーの会心上昇効果を付与する
            if (GoeDynamicStatusManager.Instance.BattleData != null)
            {
                m_CriticalPower += GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.CriticalUp);
            }

            // サポーターの会心上昇効果
            if (GoeGenericFunction.Instance != null)
            {
                m_CriticalPower += GoeGenericFunction.Instance.GetSupporterBuffBalue(GoePrincessEquipItem.MainEffectType.CriticalUp);
            }
            // アイテムの会心上昇効果
            m_CriticalPower += m_AddCriticalPower;
        }
        else
        {
            m_CriticalPower = 0;
            // アイテムの会心上昇効果
            m_CriticalPower += m_AddCriticalPower;
        }

		// Compares the summed power against a roll of 0..9999, so a total of 10000 or more always
		// crits and 0 or less never does.
		if (m_CriticalPower > UnityEngine.Random.Range(0, 10000))
        {
            if (m_IsPenetration)
			{
                // The result collapses to a fixed value. 20000 matches the threshold
                // GoeCriticalData.IsPenetrationAttack treats as penetrating.
                m_CriticalPower = 20000;
            }
            else
            {
                m_CriticalPower = 10000;
            }
        }
		else
		{
            m_CriticalPower = 0;
        }
	}

	/// @brief	会心攻撃デッシュスキル名を返す.
	public string GetCriticalDashSkillName()
	{
		return m_CriticalDashSkillName;
	}

	/// @brief	会心攻撃タップスキル名を返す.
	public string GetCriticalTapSkillName(int useSkillIndex)
	{
		// Out-of-range indices, including negative ones, return string.Empty instead of throwing.
		// The other two index getters below behave the same way.
		if (useSkillIndex >= 0 && useSkillIndex < m_CriticalTapSkillNames.Count)
		{
			return m_CriticalTapSkillNames[useSkillIndex];
		}

		return string.Empty;
	}

	/// @brief	会心攻撃スキル名を返す.
	public string GetCriticalNormalSkillName(int useSkillIndex)
	{
		if (useSkillIndex >= 0 && useSkillIndex < m_CriticalNormalSkillNames.Count)
		{
			return m_CriticalNormalSkillNames[useSkillIndex];
		}

		return string.Empty;
	}

	/// @brief	会心攻撃スキル名を返す.
	public string GetCriticalLeftNormalSkillName(int useSkillIndex)
	{
		if (useSkillIndex >= 0 && useSkillIndex < m_CriticalLeftNormalSkillNames.Count)
		{
			return m_CriticalLeftNormalSkillNames[useSkillIndex];
		}

		return string.Empty;
	}
}
