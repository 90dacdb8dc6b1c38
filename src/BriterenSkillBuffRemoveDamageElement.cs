/*
 * Combines a chance-based removal of listed buffs from the owning battle controller with the
 * inherited damage calculation. RunElement rolls the removal and plays the success or failure
 * skill through GoDirectSkill. Then, depending on two flags, it calls the base RunElement for
 * damage. The IsInvalidReflect and IsUseBlock overrides feed two serialized settings into the
 * inherited damage path, and GetAssetBundles adds the two result skill names to the base list.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// バフ解除と通常攻撃を両方実行するダメージ計算クラス
/// 解除成功したかどうかでダメージ計算を挿入できる
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Buff/BriterenSkillBuffRemoveDamageElement")]
public class BriterenSkillBuffRemoveDamageElement : BriterenSkillDamageElement2
{
	#region variable

	/// <summary>
	/// 解除するパフ状態
	/// </summary>
	[SerializeField]
	private NorvaLix.BuffType[] m_RemoveBuffs;

	/// <summary>
	/// ダメージ計算を行うか
	/// </summary>
	[SerializeField]
	private bool m_RunDamageElement;

	/// <summary>
	/// 解除に成功したら、ダメージ計算を行うか
	/// </summary>
	[SerializeField]
	private bool m_RunDamageElementSuccess;

	/// <summary>
	/// バフ解除の結果を本体に反映するか
	/// </summary>
	[SerializeField]
	private bool m_IsMainSkillRemoveBuffResult;

	/// <summary>
	/// AutoNPC時にプレイヤーのスキルが無効になる際の代替スキルに変更して反射を防ぐか
	/// </summary>
	[SerializeField]
	private bool m_IsInvalidReflect;

	/// <summary>
	/// 必中扱いにするか
	/// </summary>
	[SerializeField]
	private bool m_CertainHit;

	/// <summary>
	/// バフ解除の成功率
	/// </summary>
	[SerializeField]
	private int m_RemoveBuffSuccessRate = 100;

	/// <summary>
	/// バフ解除成功時のスキル名
	/// </summary>
	[SerializeField]
	private string m_RemoveBuffSuccessSkillName = string.Empty;

	/// <summary>
	/// バフ解除失敗時のスキル名
	/// </summary>
	[SerializeField]
	private string m_RemoveBuffFailureSkillName = string.Empty;

	#endregion


    public override void GetAssetBundles( ArrayList assetBundles )
    {
        base.GetAssetBundles( assetBundles );

        // Null or empty names are left out of the list.
        if ( !string.IsNullOrEmpty( m_RemoveBuffSuccessSkillName ) )
        {
            assetBundles.Add( m_RemoveBuffSuccessSkillName );
        }

        if ( !string.IsNullOrEmpty( m_RemoveBuffFailureSkillName ) )
        {
            assetBundles.Add( m_RemoveBuffFailureSkillName );
        }
    }

	/// <summary>
	/// スキル実行
	/// </summary>
	public override void RunElement()
	{
        if ( onceFlag || recoveryFlag )
        {
            // 発動済み or 戻りタイミング
            return;
        }

		// 親のバトルコントローラー取得
		NorvaLixController2 parentBC = ( parentSkillManagerScr == null ) ? null : parentSkillManagerScr.GetBattleController();
		// Without a parent battle controller, neither removal nor damage runs.
		if ( parentBC != null )
		{
			// バフ解除に成功しているか
			bool removeBuffSuccess = false;

			NorvaLixController2 topBC = GetTopOwnerBattleController();
			// When the AutoNPC check invalidates damage for the top owner, nothing is removed and
			// the failure skill plays; removeBuffSuccess stays false.
			if ( topBC && NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC( topBC ) )
			{
				parentBC.GoDirectSkill( m_RemoveBuffFailureSkillName, m_IsMainSkillRemoveBuffResult, false );
			}
			else if ( m_RemoveBuffSuccessRate > Random.Range( 0, 100 ) )
			{
				removeBuffSuccess = true;

				// Success here means the roll passed, not that any of m_RemoveBuffs was actually
				// present.
				parentBC.DeleteSkillBuff( m_RemoveBuffs, true );
				parentBC.GoDirectSkill( m_RemoveBuffSuccessSkillName, m_IsMainSkillRemoveBuffResult, false );
			}
			else
			{
				parentBC.GoDirectSkill( m_RemoveBuffFailureSkillName, m_IsMainSkillRemoveBuffResult, false );
			}

			// With m_RunDamageElementSuccess set, damage runs only after a passed roll; without
			// it, damage runs whatever the removal result.
			if ( m_RunDamageElement )
            {
				if ( m_RunDamageElementSuccess )
				{
					// 成功したらダメージ
					if ( removeBuffSuccess )
					{
						// 継承元の実行
						base.RunElement();
					}
				}
				else
				{
					// 失敗したらダメージ
					base.RunElement();
				}
			}
		}
	}

    protected override bool IsInvalidReflect()
    {
        return m_IsInvalidReflect;
    }

    protected override bool IsUseBlock()
    {
		// Certain hit returns false before the base rule is consulted.
		if ( m_CertainHit )
		{
			return false;
		}

		return base.IsUseBlock();
    }
}
