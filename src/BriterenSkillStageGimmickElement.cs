/*
 * On each run, looks up a gimmick by name on the current stage. Depending on gimmickControllMode,
 * it starts one of the gimmick's normal skills, starts an event skill, or marks it dead; None does
 * nothing. Any missing manager, stage or gimmick ends the call silently.
 */
using UnityEngine;

/// <summary>
/// ステージギミック呼び出しスキルのエレメント
/// </summary>
[AddComponentMenu( "ZenviTia/Kerihime2/Skill/Stage/BriterenSkillStageGimmickElement" )]
public class BriterenSkillStageGimmickElement : BriterenSkillBaseElement2
{
//==================================================================
// public
//------------------------------------------------------------------
	public enum GimmickControllMode
	{
		None = 0,
		NormalSkill,
		EventSkill,
		Dead
	}

//==================================================================
// protected
//------------------------------------------------------------------
	public string				stageGimmickName;
	/// <summary>
	/// Chooses which call is made on the found gimmick; None and any unlisted value do nothing.
	/// </summary>
	public GimmickControllMode	gimmickControllMode;
	/// <summary>
	/// Passed together with isMainSkill to both GoNormalSkill and GoEventSkill; Dead ignores both.
	/// </summary>
	public int 					skillIndex;
	public bool					isMainSkill = true;

	/// <summary>
	/// BriterenSkillBaseElementのUpdate追加の条件
	/// </summary>
	public override void RunElement()
	{
		if ( onceFlag )
		{
			return;
		}

		if ( recoveryFlag )
		{
			return;
		}

		if ( string.IsNullOrEmpty( this.stageGimmickName ) )
		{
			return;
		}

		if ( NorvaLixManager.Instance == null )
		{
			return;
		}

		GoeStage2 stage = NorvaLixManager.Instance.GetStageScr();
		if ( stage == null )
		{
			return;
		}

		// The name is resolved through the stage's SearchGimmick.
		GoeGimmickBattleController2 gimmick = stage.SearchGimmick( this.stageGimmickName );
		if ( gimmick == null )
		{
			return;
		}

		switch ( this.gimmickControllMode )
		{
		case GimmickControllMode.NormalSkill:
			gimmick.GoNormalSkill( this.skillIndex, this.isMainSkill );
			break;
		case GimmickControllMode.EventSkill:
			gimmick.GoEventSkill( this.skillIndex, this.isMainSkill, false );
			break;
		case GimmickControllMode.Dead:
			gimmick.SetGimmickDead();
			break;
		default:
			break;
		}
	}
}
