/*
 * Preview enemy controller that puts one configured buff on itself each time preview setup or
 * re-setup completes. Its skill names go into the asset bundle list.
 */
using UnityEngine;

/// <summary>
/// ダメージ反射バフ
/// 反射側がOnly
/// </summary>
public class GoeDamageReflectForPreViewEnemyBattleController : GoeEnemyBattleController2
{
	[SerializeField]
	[Header("GoeDamageReflectForPreViewEnemyBattleController")]
	private NorvaLix.BuffType m_BuffType = NorvaLix.BuffType.None;
	[SerializeField]
	private int m_BuffCount = 0;
	[SerializeField]
	private float m_BuffPower = 0f;
	[SerializeField]
	private int m_BuffLevel = 0;
	[SerializeField]
	private string m_BuffIdleSkillName = string.Empty;
	[SerializeField]
	private string m_BuffInvalidSkillName = string.Empty;
	[SerializeField]
	private string m_BuffBreakSkillName = string.Empty;
	[SerializeField]
	private string m_BuffDamageSkillName = string.Empty;
	[SerializeField]
	private string m_BuffAttackSkillName = string.Empty;
	[SerializeField]
	private string m_BuffTurnEndSkillName = string.Empty;


	/// <summary>
	/// Only non-empty buff skill names are added, after the base names.
	/// </summary>
	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		if (string.IsNullOrEmpty(m_BuffIdleSkillName) == false)
		{
			abnames.Add(m_BuffIdleSkillName);
		}
		if (string.IsNullOrEmpty(m_BuffInvalidSkillName) == false)
		{
			abnames.Add(m_BuffInvalidSkillName);
		}
		if (string.IsNullOrEmpty(m_BuffBreakSkillName) == false)
		{
			abnames.Add(m_BuffBreakSkillName);
		}
		if (string.IsNullOrEmpty(m_BuffDamageSkillName) == false)
		{
			abnames.Add(m_BuffDamageSkillName);
		}
		if (string.IsNullOrEmpty(m_BuffAttackSkillName) == false)
		{
			abnames.Add(m_BuffAttackSkillName);
		}
		if (string.IsNullOrEmpty(m_BuffTurnEndSkillName) == false)
		{
			abnames.Add(m_BuffTurnEndSkillName);
		}
	}

	/// <summary>
	/// プレビュー用情報取得完了
	/// </summary>
	public override void NotifySetupPreView()
	{
		base.NotifySetupPreView();
		// The buff is applied after the base preview setup has run; the same happens on re-setup.
		this.Initialize();
	}

	/// <summary>
	/// 再生成プレビュー用情報取得通知受け取り
	/// </summary>
	public override void NotifyReSetupPreView()
	{
		base.NotifyReSetupPreView();
		this.Initialize();
	}

	private void Initialize()
	{
		// The count, power, level and six skill names are passed as configured, with this enemy's
		// own ID last.
		if (m_BuffType != NorvaLix.BuffType.None)
		{
			//自分側のダメージタイプ
			SetSkillBuff(m_BuffType, m_BuffCount, m_BuffPower, m_BuffLevel,
				m_BuffIdleSkillName, m_BuffInvalidSkillName,
				m_BuffBreakSkillName, m_BuffDamageSkillName,
				m_BuffAttackSkillName, m_BuffTurnEndSkillName, GetID());
		}
	}
}
