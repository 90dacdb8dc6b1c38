/*
 * Plays a skill whose name is stored on the parent battle controller. The name is chosen by
 * category, and for normal, tap and event skills by runSkillIndex as well. It is run through
 * GoDirectSkill with runMainSkill as the main-skill flag.
 */
using UnityEngine;

/// <summary>
/// 外部から指定されたキャラクターのスキルを発生させる
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Hit/BriterenSkillRunCharacterSkillElement")]
public class BriterenSkillRunCharacterSkillElement : BriterenSkillBaseElement2
{
	/// <summary>
	/// スキルのカテゴリ
	/// </summary>
	public enum SkillCategory {
		None,
		EnterSkill,
		DeadSkill,
		NormalSkill,
		TapSkill,
		Win,
		Lose,
		EventSkill,
	}
	
	public SkillCategory	runSkillCategory;	//!< スキルのカテゴリ
	public int				runSkillIndex;		//!< インデックス
	public bool				runMainSkill = true;	//!< メインスキルならtrue

	/// <summary>
	/// スキル毎に毎フレーム呼ばれる更新
	/// </summary>
	public override void RunElement()
	{
		if( recoveryFlag == true )	return;		// リカバリー中
		if( onceFlag == true )	return;			// すでに表示されてしまっていた
		
		// スキル発生
		RunCharacterSkill();
	}

	/// <summary>
	/// キャラクターのスキルを発生させる
	/// </summary>
	private void RunCharacterSkill()
	{
		if( parentBattleController == null )	return;		// バトル情報がない

		// The None category, a non-player controller under TapSkill, or an empty stored name leave
		// this null or empty, and nothing runs.
		string	skillName = null;	// スキル名

		// カテゴリ毎の処理
		switch( runSkillCategory )
		{
		case SkillCategory.EnterSkill:
			skillName = parentBattleController.enterSkillName;
			break;
		case SkillCategory.DeadSkill:
			skillName = parentBattleController.deadSkillName;
			break;
		case SkillCategory.NormalSkill:
			skillName = parentBattleController.GetNormalSkillName( runSkillIndex );
			break;
		case SkillCategory.TapSkill:
			{
				BriterenPlayerBattleController2 pc = parentBattleController as BriterenPlayerBattleController2;
				if( pc != null )
				{
					// TapSkill applies only to player controllers, and runSkillIndex indexes the
					// array directly, so it has to be within tapSkillNames' bounds.
					skillName = pc.tapSkillNames[runSkillIndex];
				}
			}
			break;
		case SkillCategory.Win:
			skillName = parentBattleController.winSkillName;
			break;
		case SkillCategory.Lose:
			skillName = parentBattleController.loseSkillName;
			break;
		case SkillCategory.EventSkill:
			// eventSkillNames is also indexed directly by runSkillIndex with no range check.
			skillName = parentBattleController.eventSkillNames[runSkillIndex];
			break;
		}
		
		if( string.IsNullOrEmpty( skillName ) )	return;
		
		// スキルを中断してすぐにスキルを再生する
		parentBattleController.GoDirectSkill( skillName, runMainSkill, false );
	}
}
