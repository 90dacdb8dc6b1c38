/*
 * Immutable record of one damage outcome. The constructor fixes whether damage landed, the total
 * amount, the part of it that is attribute damage and a block-notification type. Read-only
 * properties expose these values, and one property derives the non-attribute share from them.
 */
using UnityEngine;

/// <summary>
/// ダメージ結果データ
/// </summary>
public struct GoeDamageData
{
    private bool m_IsSuccessDamage;
    private float m_DamageValue;
    private float m_AttributeDamageValue;
    private NorvaLix.NotifyBlockType m_NotifyBlockType;

    public GoeDamageData(bool isSuccessDamage, float damageValue = 0f, float attributeDamageValue = 0f, NorvaLix.NotifyBlockType notifyBlockType = NorvaLix.NotifyBlockType.None)
    {
        m_IsSuccessDamage = isSuccessDamage;
        m_DamageValue = damageValue;
        m_AttributeDamageValue = attributeDamageValue;
        m_NotifyBlockType = notifyBlockType;
    }

    public bool IsSuccessDamage
    {
        get
        {
            return m_IsSuccessDamage;
        }
    }

    public float DamageValue
    {
        get
        {
            return m_DamageValue;
        }
    }

    public float AttributeDamageValue
    {
        get
        {
            return m_AttributeDamageValue;
        }
    }

    /// <summary>
    /// 属性ダメージを除いたダメージ値(0未満にはならない)
    /// </summary>
    public float DamageValueWithoutAttributeDamage
    {
        get
        {
            // Subtracts the attribute share from the total and floors the result at zero: 100 - 30
            // gives 70, while 20 - 30 gives 0 instead of -10.
            return Mathf.Max(m_DamageValue - m_AttributeDamageValue, 0.0f);
        }
    }

    public NorvaLix.NotifyBlockType NotifyBlockType
    {
        get
        {
            return m_NotifyBlockType;
        }
    }
}
