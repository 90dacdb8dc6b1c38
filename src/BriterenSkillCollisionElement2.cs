/*
 * On a hit against the owning character, optionally ends the parent skill and launches a child
 * skill by asset name, passing on the battle controller's attack power, attribute, critical power
 * and hit rate. RunElement exits early when recovering, when the element isn't running, when there
 * is no battle controller, or when CheckCollision reports no hit.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// コリジョンエレメント.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillCollisionElement2")]

public class BriterenSkillCollisionElement2 : BriterenSkillBaseElement2 {
	
	/// <summary>
	/// コリジョン発生時にスキルを終了するかどうかのフラグ.
	/// </summary>
	public bool skillEnd = false;

	/// <summary>
	/// コリジョン発生時に子スキルを実行する.
	/// </summary>
	public string ganerateSkillAssetName;
	
	/// <summary>
	/// コリジョンを実行するスキルなので、このフラグをtrueに.
	/// </summary>
	protected override void editorSetup() {
		base.editorSetup();
		
		// Set after the base call so the value chosen by the base setup does not stay in effect.
		isCollision = true;
	}

	//! アセットバンドル名収集
	public override void GetAssetBundles(ArrayList abnames) {
	
		abnames.Add(ganerateSkillAssetName);
	}

	/// <summary>
	/// エレメントの実行
	/// </summary>
	public override void RunElement() {

		if(recoveryFlag == true) {
			
			return;
		}

		// 実行中でなければ何もしません
		if(IsRunning() == false) {
			
			return;
		}

		// バトルコントローラーがなければ何もしません
		NorvaLixController2 battleController = GetBattleController();
		if(!battleController) {
		
			return;
		}

		// このキャラクターに対して、他の攻撃が命中していないなら返します
		if(battleController.CheckCollision() == false) {
			
			return;
		}

		BriterenSkillManager2 skillMan = parentSkillManagerScr;

		// スキル終了フラグが立っていたら
		if(skillEnd == true) {
			
			// EndSkill is called before the child launch, so one hit can both end the skill and
			// spawn a child.
			parentSkill.EndSkill();
		}
		
		// 子供のスキルを生成するスキルアセット名が登録されていて、スキルマネージャーもあるなら、生成を行います
		if(string.IsNullOrEmpty(ganerateSkillAssetName) == false) {
			
			if(skillMan) {

				// 攻撃力
				float atkPower = battleController.GetAtkPower();

				// ブロック中ならスキルは実行しません
				if(onceFlag == false) {
					
					// The launch is skipped while onceFlag is set; the child is owned by the top
					// owner ID and parented to this manager's ID.
					skillMan.ExecMainAssetPoolSkill(GetTopOwnerID(), skillMan.GetID(), ganerateSkillAssetName,
					                atkPower, battleController.GetAtkAttribute(), battleController.GetAtkCriticalPower()
					                        ,battleController.GetAtkHitRitu());
				}
			}
		}
	}
}
