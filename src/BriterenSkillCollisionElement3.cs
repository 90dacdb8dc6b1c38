/*
 * On a hit against the owning character, optionally ends the parent skill, rescales the velocity
 * of the character's rigidbody or turns on its gravity, then launches a child skill by asset name
 * in parallel or main pooled mode. The early exits are recovery, an element that isn't running, a
 * missing battle controller, or CheckCollision returning false.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// コリジョンエレメント.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillCollisionElement3")]

public class BriterenSkillCollisionElement3 : BriterenSkillBaseElement2 {
	
	/// <summary>
	/// コリジョン発生時にスキルを終了するかどうかのフラグ.
	/// </summary>
	public bool skillEnd = false;

	/// <summary>
	/// 子スキル生成を並列で行うかどうか.
	/// </summary>
	public bool useParallelSkill;

	/// <summary>
	/// コリジョン発生時に子スキルを実行する.
	/// </summary>
	public string ganerateSkillAssetName;

	/// <summary>
	/// 相対速度をかけるかどうかのフラグ.
	/// </summary>
	public bool useMultiplyVector;
	
	/// <summary>
	/// 重力を有効にするかどうかのフラグ.
	/// </summary>
	public bool useGravity;

	/// <summary>
	/// 相対速度倍率をかけるベクトル.
	/// </summary>
	public Vector3 multiplyVector = Vector3.zero;

	/// <summary>
	/// コリジョンを実行するスキルなので、このフラグをtrueに.
	/// </summary>
	protected override void editorSetup() {
		base.editorSetup();
		
		// Marks the element as collision-driven, after the base setup has run.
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
			
			parentSkill.EndSkill();
		}

		 // 相対速度に倍率を掛ける場合
		if(battleController.myRigidbody != null && 
		   battleController.myRigidbody.isKinematic == false) {
		
			if(useMultiplyVector == true) {
			
				Vector3 newVector = battleController.myRigidbody.velocity;
				
				// Per-axis scaling: velocity (4, -2, 0) with multiplyVector (0.5, 1, 0) gives (2,
				// -2, 0); a zero component stops motion on that axis, and the default zero vector
				// stops it entirely.
				newVector.x *= multiplyVector.x;
				newVector.y *= multiplyVector.y;
				newVector.z *= multiplyVector.z;

				battleController.myRigidbody.velocity = newVector;
			}

			// 重力を有効にする場合
			if(useGravity == true) {
				
				// Gravity is only switched on here, never off.
				battleController.myRigidbody.useGravity = true;
			}
		}
		
		// 子供のスキルを生成するスキルアセット名が登録されていて、スキルマネージャーもあるなら、生成を行います
		if(string.IsNullOrEmpty(ganerateSkillAssetName) == false) {
			
			if(skillMan) {
				
				// 攻撃力
				float atkPower = battleController.GetAtkPower();
				
				// ブロック中ならスキルは実行しません
				if(onceFlag == false) {
					
					// Both launch paths receive the same owner IDs and attack stats; only the
					// manager call differs, and useParallelSkill chooses it.
					if(useParallelSkill == true) {
						
						// 並列実行
						skillMan.ExecParallelAssetSkill(GetTopOwnerID(), skillMan.GetID(), ganerateSkillAssetName,
						                                atkPower, battleController.GetAtkAttribute(), battleController.GetAtkCriticalPower()
						                                ,battleController.GetAtkHitRitu());
					} else {
						
						skillMan.ExecMainAssetPoolSkill(GetTopOwnerID(), skillMan.GetID(), ganerateSkillAssetName,
						                                atkPower, battleController.GetAtkAttribute(), battleController.GetAtkCriticalPower()
						                                ,battleController.GetAtkHitRitu());
					}
				}
			}
		}
	}
}
