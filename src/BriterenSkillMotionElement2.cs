/*
 * Each time the element runs, plays playAnimationName on the skill owner's avatar with the set
 * wrap mode and blend time, unless recovery is active or the name is empty.
 */
using UnityEngine;

/**
 * スキル要素：モーション一回再生.
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Motion/BriterenSkillMotionElement2")]
public class BriterenSkillMotionElement2 : BriterenSkillBaseElement2{
	
	// アニメ再生時間
	public string playAnimationName;
	public WrapMode wrapMode;
	public float hokanTime = 0.1f;


	/**
	 * 要素の内容を実行する
	 */
	public override void RunElement(){
		
		if( recoveryFlag == true){
			return;
		}

		if( parentSkillManagerScr && string.IsNullOrEmpty( playAnimationName) == false) {
			// 自身のモーションで設定
			BriterenAvatar av = parentSkillManagerScr.GetAvatar();
			if( av){
				
				// 再生する
				av.SetSkillAnimation( playAnimationName, wrapMode, hokanTime, false);
			}
		}
	}
}
