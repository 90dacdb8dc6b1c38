/*
 * Turns a critical result into a damage multiplier for this component. The configured mode chooses
 * which GoeCriticalData types are reduced, and m_ReduceRate chooses by how much.
 */
using UnityEngine;

/*!
 * @file	GoeReduceCriticalData.cs
 *
 * @brief	会心データ軽減率システム
 */
public class GoeReduceCriticalData : MonoBehaviour
{
    /// 軽減の種類.
    private enum ReduceCriticalTypes
    {
        /// 軽減しない.
        None = 0,

        /// 通常攻撃は軽減しない
        AllCritical = 1,

        /// クリティカルのみ軽減.
        OnlyCritical = 2,

        /// オーバークリティカルのみ軽減.
        OnlyOverCritical = 3,
    }

    /// 軽減の種類.
    [SerializeField]
    private ReduceCriticalTypes m_ReduceCriticalType;

    /// 軽減率
    [SerializeField]
    private float       m_ReduceRate;

    /// 会心データの軽減率を取得
    public float GetReduceRate(GoeCriticalData criticalData)
    {
        // The default of 1.0 means no reduction. It covers a null criticalData, the None mode and
        // any type the mode does not match.
        float result = 1.0f;

        if (criticalData != null)
        {
            // AllCritical reduces both Critical and OverCritical hits; the other two modes each
            // match a single type.
            if (m_ReduceCriticalType == ReduceCriticalTypes.AllCritical)
            {
                if (criticalData.type != GoeCriticalData.Type.NormalAttack)
                {
                    result = GetReduceRate();
                }
            }
            else if (m_ReduceCriticalType == ReduceCriticalTypes.OnlyCritical)
            {
                if (criticalData.type == GoeCriticalData.Type.Critical)
                {
                    result = GetReduceRate();
                }
            }
            else if (m_ReduceCriticalType == ReduceCriticalTypes.OnlyOverCritical)
            {
                if (criticalData.type == GoeCriticalData.Type.OverCritical)
                {
                    result = GetReduceRate();
                }
            }
        }

        return result;
    }

    /// 軽減率
    private float GetReduceRate()
    {
        // A rate of 1 or more cancels the damage completely, giving a multiplier of 0.
        if (m_ReduceRate >= 1.0f)
        {
            return 0.0f;
        }
        else if (m_ReduceRate > 0.0f && m_ReduceRate < 1.0f)
        {
            // The rate is the fraction removed. For example, 0.3 gives 0.7.
            return 1.0f - m_ReduceRate;
        }

        // Zero or negative rates leave damage unchanged.
        return 1.0f;
    }
}
