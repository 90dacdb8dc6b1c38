/*
 * For a player battle controller that is in battle, refreshes its enemy target and then runs one
 * of two configured skills through GoDirectSkill. The generate skill runs when the target ID is
 * nonzero, and the no-target skill when it is zero. Each skill has its own main-skill flag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 敵索敵ボックスでターゲットを検索し、ターゲットがいる場合のスキル発生 or ターゲットがない場合のスキル発生を行うスキルエレメント
/// </summary>
public class BriterenSkillSearchTargetByEnemySeartchBoxElement : BriterenSkillBaseElement2
{
	[SerializeField]
	private bool		m_IsNoTargetSkillMain = false;		//!< ターゲットがいない際に発生させるスキルがメインスキルか

	[SerializeField]
	private string		m_GenerateSkillName = string.Empty;		//!<スキル生成の名前

	[SerializeField]
	private bool		m_IsGenerateSkillMain = true;		//!< 生成されたスキルがメインスキルか

	[SerializeField]
	private string		m_NoTargetSkillName = string.Empty;	//!< ターゲットがいない際に発生させるスキルの名前

	/// <summary>
	/// アセットバンドル集積
	/// </summary>
	/// <param name="abnames"></param>
	public override void GetAssetBundles( ArrayList abnames )
	{
		base.GetAssetBundles( abnames );

		if( !string.IsNullOrEmpty( m_GenerateSkillName ) )
		{
			abnames.Add( m_GenerateSkillName );
		}

		if( !string.IsNullOrEmpty( m_NoTargetSkillName ) )
		{
			abnames.Add( m_NoTargetSkillName );
		}
	}

	/// <summary>
	/// スキル毎に毎フレーム呼ばれる更新
	/// スキル条件を満たしていたらスキルを発動させる
	/// </summary>
	public override void RunElement()
	{
		if(onceFlag == true || recoveryFlag == true)	return;

		if( parentBattleController != null )
		{
			BriterenPlayerBattleController2	player = parentBattleController as BriterenPlayerBattleController2;
			// Non-player controllers, and players not in battle, do nothing.
			if(player != null && player.IsBattle())
			{
				//ターゲット検索
				player.SearchingTarget();

				//ターゲットの有無で発動するスキルを分岐
				if(player.GetEnemyTargetID() != 0 && !string.IsNullOrEmpty(m_GenerateSkillName))
				{
					// The target ID is read after SearchingTarget, so the choice reflects the
					// fresh search. A target with an empty generate name does not fall through to
					// the no-target skill.
					player.GoDirectSkill( m_GenerateSkillName, m_IsGenerateSkillMain, false );
				}
				else if(player.GetEnemyTargetID() == 0 && !string.IsNullOrEmpty(m_NoTargetSkillName))
				{
					player.GoDirectSkill( m_NoTargetSkillName, m_IsNoTargetSkillMain, false );
				}
			}
		}
	}
}
