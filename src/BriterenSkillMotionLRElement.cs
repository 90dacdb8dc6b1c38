/*
 * Extends the one-shot motion element to choose between two animations by the skill's facing: a
 * forward vector with z of 0 or more plays playAnimationName, and a negative z plays
 * leftPlayAnimationName.
 */
using UnityEngine;

/**
 * スキル要素：モーション一回再生（利キー側のアニメ再生を選択可能にした版
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Motion/BriterenSkillMotionLRElement")]
public class BriterenSkillMotionLRElement : BriterenSkillMotionElement2{
	
	// アニメ再生時間
	public string leftPlayAnimationName;
	
	/**
	 * 要素の内容を実行する
	 */
	public override void RunElement(){
		
		if( recoveryFlag == true){
			return;
		}

		if( parentSkillManagerScr) {
			// 再生するアニメーションを取得する
			Vector3 pos = parentSkill.myTransform.forward;
			// Facing exactly along X counts as the first case, because the test is z >= 0.
			string playAnim = (pos.z >= 0) ? playAnimationName : leftPlayAnimationName;
			
			
			if( string.IsNullOrEmpty( playAnim) == false){
				// 自身のモーションで設定
				BriterenAvatar av = parentSkillManagerScr.GetAvatar();
				if( av){
					
					// 再生する
					av.SetSkillAnimation( playAnim, wrapMode, hokanTime, false);
				}
			}
		}
	}
}
