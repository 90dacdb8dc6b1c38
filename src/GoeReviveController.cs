/*
 * Holds a unit's remaining revive count and the HP fraction each revive restores. SetParameters
 * fills both, Revive spends one revive, sets HP, makes the unit invincible, and stamps the start
 * time. UpdateProcess, called every frame, ends invincibility after m_InvincibleTimeSeconds. From
 * 0.5 seconds before that point, it applies the pending revive HP once (to the wave totals and GUI
 * for enemies), fires the revival skill, and notifies the unit. The remaining methods convert
 * between current HP and a total that counts the HP of unused revives.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リバイブ処理コントローラ.
/// </summary>
[System.Serializable]
public class GoeReviveController
{
	#region Public properties.

	/// <summary>
	/// 現在の残復活数を公開.
	/// </summary>
	public int CurrentRevivalCount { get; set; }

	/// <summary>
	/// スプライト復活の種類の列挙体.
	/// </summary>
	public enum SpriteRevivalTypes
	{
		/// <summary>
		/// 使用しない.
		/// </summary>
		None = 0,

		/// <summary>
		/// はがれん敵スキル用.
		/// </summary>
		HagarenEnemy = 1,

		/// <summary>
		/// FSN バーサーカースキル用.
		/// </summary>
		FateBerserker = 2,

		/// <summary>
		/// キングダムヒーローズ用.
		/// </summary>
		KingdomHeroes = 3,

		/// <summary>
		/// 共通用.
		/// </summary>
		Common = 4,

		/// <summary>
		/// 巨大ロボ用.
		/// </summary>
		SuperRobot = 5,
	};

	/// <summary>
	/// SpriteRevivalTypes を公開取得.
	/// </summary>
	public SpriteRevivalTypes SpriteRevivalType
	{
		get
		{
			return m_SpriteRevivalType;
		}
	}
	#endregion

	#region Public methods.

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public GoeReviveController()
	{
		// A new controller has no revives until SetParameters is called.
		CurrentRevivalCount = 0;
	}

	/// <summary>
	/// リバイブに必要なアセットバンドル名を取得.
	/// </summary>
	/// <returns>アセットバンドル名リスト.</returns>
	public List<string> GetAssetBundleNames()
	{
		List<string> retList = new List<string>();

		// An empty skill name adds nothing, so the list can be empty.
		if (!string.IsNullOrEmpty(m_RevivalSkillName))
		{
			retList.Add(m_RevivalSkillName);
		}

		return retList;
	}

	/// <summary>
	/// リバイブコントローラのアップデート処理.
	/// </summary>
	public void UpdateProcess(NorvaLixController2 bc)
	{
		if (bc == null)
		{
			return;
		}

		// 無敵の間は待機、無敵終了0.5秒前に回復と復活スキルを行う.
		if (bc.IsMuteki())
		{
			// Elapsed time since Revive stamped m_StartTimeSeconds.
			float muteTimeSeconds = Time.time - m_StartTimeSeconds;
			if (muteTimeSeconds > m_InvincibleTimeSeconds)
			{
				bc.SetMuteki(false);
			}

			// With 3 seconds of invincibility, this fires once elapsed time passes 2.5 seconds.
			// Clearing m_StackReviveHp makes it run only once per revive. If the duration is under
			// 0.5 seconds, it fires on the first update. A pending amount of 0 never fires the
			// skill.
			if (muteTimeSeconds > m_InvincibleTimeSeconds - 0.5f && m_StackReviveHp > 0)
			{
				// 敵なら回復
				if (bc.myUnitType == NorvaLix.UnitType.Enemy)
				{
					// Only enemies add the HP to the wave totals and the stage GUI; other unit
					// types still get the skill and the notification.
					GoeDynamicStatusManager.Instance.BattleData.RecoveryTotalHp(NorvaLixManager.Instance.nowWaveIndex, m_StackReviveHp, m_StackReviveHp);
					if (NorvaLixManager.Instance.battleStageGUI != null)
					{
						NorvaLixManager.Instance.battleStageGUI.AddHp(m_StackReviveHp);
					}
				}
				m_StackReviveHp = 0;

				GoRevivalSkill(bc);	// 復活時スキル発動.
				bc.NotifyRevive();
			}
		}
	}

    /// <summary>
    /// リバイブの回数を設定.
    /// </summary>
    /// <param name="maxRevivalCount">最大復活回数</param>
    /// <param name="revivalValue">復活HP%</param>
    public void SetParameters(int maxRevivalCount, int revivalValue)
	{
		m_MaxRevivalCount = maxRevivalCount;
        CurrentRevivalCount = m_MaxRevivalCount;
        // The value is a percentage; for example, 50 becomes 0.5. The remaining count is reset to
        // the new maximum.
        m_CurrentRevivalValue = revivalValue / 100f;
    }

	/// <summary>
	/// 復活回数を0にする.
	/// </summary>
	public void SetZeroRevivalCount()
	{
		CurrentRevivalCount = 0;
	}

	/// <summary>
	/// 復活回数を減らす.
	/// </summary>
	/// <param name="num"></param>
	public void DownRevivalCount(int num)
	{
		// The count never drops below 0.
		CurrentRevivalCount = Mathf.Max(CurrentRevivalCount - num, 0);
	}

	/// <summary>
	/// リバイブを行う.
	/// </summary>
	/// <returns>true: 復活成功</returns>
	public bool Revive(NorvaLixController2 bc)
	{
        if (bc != null && this.CurrentRevivalCount > 0)
        {
            this.CurrentRevivalCount--;

            // 復活量計算、HPはMAXHPを超過させない.
            int nMaxHp = (int)bc.GetMaxHp();
            // For example, a maximum HP of 1000 at 0.5 gives 500. The cast truncates, and the cap
            // only matters for values above 100%.
            int nReviveHp = (int)(nMaxHp * m_CurrentRevivalValue);
            if (nReviveHp > nMaxHp)
            {
                nReviveHp = nMaxHp;
            }
            m_StackReviveHp = nReviveHp;
            // HP is set to the revive amount, not added to it, and the same amount is kept pending
            // for UpdateProcess.
            bc.hpPower = m_StackReviveHp;
            bc.SetMuteki(true);     // ダメージを受けないようにしておく

            m_StartTimeSeconds = Time.time;   // 復活開始時間を保存.

            return true;
        }
        return false;
	}

    /// <summary>
    /// Spends a revive with no HP change and no invincibility; the unit is notified only when
    /// asked.
    /// </summary>
    public bool DecrementRevivalCount(NorvaLixController2 bc, bool notify = false)
    {
        if (bc != null && this.CurrentRevivalCount > 0)
        {
            this.CurrentRevivalCount--;
            if (notify)
            {
                bc.NotifyRevive();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// リバイブ数を考慮したパーセントを取得.
    /// </summary>
    public float GetHpPercentIncludedRevival(NorvaLixController2 bc)
    {
        if (m_MaxRevivalCount <= 0)
        {
            // Without configured revives, this is the plain HP percentage.
            return bc.GetHpPercent();
        }

        // リバイブ分の最大HP
        float maxRevivalHp = m_MaxRevivalCount * (bc.hpMaxPower * this.m_CurrentRevivalValue);

        // 残リバイブ分を計算
        float remainRevivalHp = this.CurrentRevivalCount * (bc.hpMaxPower * this.m_CurrentRevivalValue);

        // HP上限は最大HP+リバイブ分.
        float maxHp = bc.GetMaxHp() + maxRevivalHp;

		if (maxHp > 0f)
		{
			return Mathf.Min((bc.hpPower + remainRevivalHp) / maxHp, 1.0f);
		}
		return 0f;
    }

    public void GoRevivalSkill(NorvaLixController2 bc)
    {
        // Passes the stored name even when it is empty.
        bc.GoDirectSkill(m_RevivalSkillName, false, false);
    }

    public int CalculateNowHp(NorvaLixController2 bc, long totalHp)
    {
        if (bc != null)
        {
            if (CurrentRevivalCount > 0)
            {
                // This is the inverse of CalculateTotalHp: it removes one revive's HP for each
                // remaining revive. For example, a total of 1800 with 2 revives of 500 left gives
                // 800. A negative result or one above int range returns 0.
                long plusHp = (int)(bc.hpMaxPower * m_CurrentRevivalValue);
                for (int i = 0; i < CurrentRevivalCount; i++)
                {
                    totalHp -= plusHp;
                }

                if (totalHp <= int.MaxValue && totalHp >= 0)
                {
                    return (int)totalHp;
                }
            }
            else
            {
                if (totalHp <= int.MaxValue && totalHp >= 0)
                {
                    return (int)totalHp;
                }
            }
        }
        return 0;
    }

    public long CalculateTotalHp(NorvaLixController2 bc)
    {
        if (bc != null)
        {
            // 現在のHP
            long totalHp = (long)bc.hpPower;

            // Revive含めた最大HP
            int nRevivalValue = (int)(bc.hpMaxPower * m_CurrentRevivalValue);
            for (int i = 0; i < CurrentRevivalCount; i++)
            {
                // Revive回数分HPをプラスしていく.
                totalHp += nRevivalValue;
            }
            return totalHp;
        }
        return 0;
    }

    /// <summary>
    /// Lets other code read or replace the HP that UpdateProcess will apply.
    /// </summary>
    public int GetStackReviveHp()
    {
        return m_StackReviveHp;
    }

    public void SetStackReviveHp(int reviveHp)
    {
        m_StackReviveHp = reviveHp;
    }
	#endregion

	#region Private properties.

	/// <summary>
	/// 復活無敵時間.
	/// </summary>
	[SerializeField]
	private float m_InvincibleTimeSeconds = 0f;

	/// <summary>
	/// 復活演出用スプライトの種類.
	/// </summary>
	[SerializeField]
	private SpriteRevivalTypes m_SpriteRevivalType = SpriteRevivalTypes.None;

    #endregion

    #region Private properties.

    /// <summary>
    /// 復活分を含めて、スタック中のぶんの回復量
    /// </summary>
    private int m_StackReviveHp = 0;

    /// <summary>
    /// 復活演出開始時間.
    /// </summary>
    private float m_StartTimeSeconds = 0;

    /// <summary>
    /// 復活スキル.
    /// </summary>
    [SerializeField]
    private string m_RevivalSkillName = string.Empty;

    /// <summary>
    /// スキルで指定された復活HPの割合.
    /// リバイブごとの復活量.
    /// </summary>
    private float m_CurrentRevivalValue = 0;
    /// <summary>
    /// スキルで指定されているリバイブの回数.
    /// リバイブごとのHP量 = hpMaxPower * m_CurrentRevivalValue.
    /// </summary>
    private int m_MaxRevivalCount = 0;
	#endregion
}
