/*
 * Checks a condition on every run and, when AllEnemyDead holds, triggers an event skill on the
 * named stage gimmicks. The trigger is either immediate or deferred until the first named
 * gimmick's animation stops. The deferred path runs as a coroutine, which switches
 * m_TriggerSkillType to None and calls GoTargetSkill again so the immediate path runs. EndElement
 * stops that coroutine by name.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 条件式 - ステージギミック呼び出しスキルのエレメント
/// </summary>
[AddComponentMenu( "ZenviTia/Kerihime2/Skill/Stage/BriterenSkillStageGimmickElement" )]
public class BriterenSkillStageGimmickConditionElement : BriterenSkillBaseElement2
{
    //==================================================================
    // public
    //------------------------------------------------------------------

	//==================================================================
	// public : functions
	//------------------------------------------------------------------
	public override void RunElement( )
	{
		// Nothing runs while onceFlag or recoveryFlag is set.
		if ( ( this.onceFlag ) || ( this.recoveryFlag ) )
		{
			return;
		}

		if ( ( this.m_TargetStageGimmickNames == null) || ( this.m_TargetStageGimmickNames.Length <= 0 ) )
		{
			return;
		}

		// Only AllEnemyDead acts; the condition is re-evaluated on every call that passes the
		// checks above.
		switch ( this.m_ConditionType )
		{
			case ConditionType.AllEnemyDead:
			{
				if ( IsAllEnemyDead() )
				{
					GoTargetSkill();
				}
			}
			break;
			default:
			{
				
			}
			break;
		}
	}

	/// <summary>
	/// スキル終了処理
	/// </summary>
	public override void EndElement( )
	{
		base.EndElement();

		// Stopping by string works because GoTargetSkill starts the coroutine by the same string.
		StopCoroutine( "GoTargetSkillTriggerTopStageGimmickAnimationEnd" );
	}

	//==================================================================
	// private
	//------------------------------------------------------------------
	[HeaderAttribute("BriterenSkillStageGimmickConditionElement")]

	// ターゲットとなるステージギミック名組
	[SerializeField]
	private string[] m_TargetStageGimmickNames = null;			///< 対象名

	// 条件タイプ
	[SerializeField]
	private ConditionType m_ConditionType = ConditionType.None;	///< 条件タイプ

	// ターゲットのスキルタイプ
	[SerializeField]
	private TargetSkillType m_TargetSkillType = TargetSkillType.None;	///< ターゲットのスキルタイプ

	// ターゲットスキルとなるスキルインデックス
	[SerializeField]
	private int m_TargetSkillIndex = 0;							///< 対象のスキルインデックス

	/// <summary>
	/// None fires immediately; TopStageGimmickAnimationEnd defers firing to the coroutine.
	/// </summary>
	[SerializeField]
	private TriggerSkillType m_TriggerSkillType = TriggerSkillType.None; ///< トリガーとなるスキルタイプ

	/// <summary>
	/// Passed as the isMain argument of GoEventSkill.
	/// </summary>
	[SerializeField]
	private bool m_IsTargetSkillMain = true;					///< 対象のスキルはメインスキルか？


	// コールするスキルを決定
	private void GoTargetSkill()
	{
		switch ( m_TriggerSkillType )
		{
			case TriggerSkillType.None:
			{
				GoeGimmickBattleController2 gimmick = null;
				// Empty names are skipped; each remaining name is resolved through the skill pool,
				// and only the EventSkill target type calls GoEventSkill.
				for ( int i=0 ; i<this.m_TargetStageGimmickNames.Length ; i++ )
				{
					if ( string.IsNullOrEmpty( this.m_TargetStageGimmickNames[i] ) )
					{
						continue;
					}

					if ( NorvaLixManager.Instance != null )
					{
						gimmick = GetGimmickBattleController( this.m_TargetStageGimmickNames[i] );
					}

					if ( gimmick != null )
					{
						switch ( this.m_TargetSkillType )
						{
							case TargetSkillType.EventSkill:
							{
								gimmick.GoEventSkill( this.m_TargetSkillIndex, this.m_IsTargetSkillMain, false );
							}
							break;
							default:
							{
								continue;
							}
						}
					}
				}
			}
			break;
			// 上位ステージギミックのアニメーションが終了したら
			case TriggerSkillType.TopStageGimmickAnimationEnd:
			{
				StartCoroutine( "GoTargetSkillTriggerTopStageGimmickAnimationEnd" );
			}
			break;
		}
	}

	private IEnumerator GoTargetSkillTriggerTopStageGimmickAnimationEnd()
	{
		// Only the first name is used to decide when the deferred trigger fires.
		if ( string .IsNullOrEmpty( this.m_TargetStageGimmickNames[0] ) )
		{
			yield break;
		}

		GoeGimmickBattleController2 gimmick = GetGimmickBattleController( this.m_TargetStageGimmickNames[0] );
		if ( gimmick == null )
		{
			yield break;
		}

		BriterenAvatar avatar = gimmick.GetAvatar();
		if ( avatar == null )
		{
			yield break;
		}

		Animation animation = avatar.GetAnimation();
		if ( animation == null )
		{
			yield break;
		}

		AnimationState  animationState = avatar.GetEnabledAnimationState();
		if ( animationState != null )
		{
			// Wraps the state time into one cycle before stopping; for example, time 7.5 with
			// length 3 becomes 1.5.
			animationState.time = animationState.time%animationState.length;
		}

		avatar.StopSkillAnimation( false );

		// Polls once per frame until the animation stops playing or is destroyed.
		while ( ( animation != null ) && ( animation.isPlaying ) )
		{
			yield return null;
		}

		// The field change is permanent, so later triggers from this element fire immediately.
		this.m_TriggerSkillType = TriggerSkillType.None;

		GoTargetSkill();
	}

	// 全ての敵が死んでいるか
	private bool IsAllEnemyDead()
	{
		// Returns true when no GoeEnemyBattleController2 is running. Null entries and other
		// controller types are ignored, and a missing manager or an empty list also counts as all
		// dead.
		if ( NorvaLixManager.Instance != null )
		{
			for ( int i=0 ; i<NorvaLixManager.Instance.enemyUnits.Count ; i++ )
			{
				if ( NorvaLixManager.Instance.enemyUnits[i] == null )
				{
				  continue;
				}

				GoeEnemyBattleController2 enemyBattleController = NorvaLixManager.Instance.enemyUnits[i] as GoeEnemyBattleController2;
				if ( enemyBattleController == null )
				{
					continue;
				}

				if ( enemyBattleController.IsRunning() == true )
				{
					return false;
				}
			}
		}

		return true;
	}

	// ギミックコントローラーを取得する
	private GoeGimmickBattleController2 GetGimmickBattleController( string name )
	{
		if ( GoeSkillPoolManager.Instance != null )
		{
			// Gimmicks are found by name through the skill pool, not through the stage as in
			// BriterenSkillStageGimmickElement.
			BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager( name );
			if ( ( skillManager != null ) && ( skillManager.myBattleController != null ) )
			{
				GoeGimmickBattleController2 gimmickController = skillManager.myBattleController as GoeGimmickBattleController2;
				if ( gimmickController != null )
				{
					return gimmickController;
				}
			}
		}

		return null;
	}

	//! 条件タイプ
	private enum ConditionType
	{
		None,							//!< なし
		AllEnemyDead,					//!< 全ての敵がいなくなったら
	}

	//! ターゲットが持っているスキルの種類
	private enum TargetSkillType
	{
		None = 0,
		EventSkill,
	}

	//! 起点となるスキルの種類
	private enum TriggerSkillType
	{
		None = 0,						//!< 無し
		TopStageGimmickAnimationEnd,	//!< 上位ギミックのアニメーションが終わったら
	}

}// BriterenSkillStageGimmickConditionElement
