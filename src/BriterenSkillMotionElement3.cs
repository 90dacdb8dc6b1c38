/*
 * Works like BriterenSkillMotionElement2 but passes noRestart through to SetSkillAnimation. With
 * disableIfDead set, it skips playback when there is no battle controller or the controller is not
 * running.
 */
using UnityEngine;

/**
 * スキル要素：モーション一回再生（noRestart選択可能
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Motion/BriterenSkillMotionElement3")]
public class BriterenSkillMotionElement3 : BriterenSkillBaseElement2{
	
	// アニメ再生時間
	public string playAnimationName;
	public WrapMode wrapMode;
	public bool disableIfDead = false;
	public bool noRestart = false;
	public float hokanTime = 0.1f;
	
	/**
	 * 要素の内容を実行する
	 */
	public override void RunElement(){
		
		if( recoveryFlag == true){
			return;
		}

		// With disableIfDead off, playback does not check the controller at all.
		if( disableIfDead){
			// 死んでいる場合はモーションを再生しない
			if( parentBattleController == null){
				return;
			}
			if( parentBattleController.IsRunning() == false){
				return;
			}
		}

		if( parentSkillManagerScr && string.IsNullOrEmpty( playAnimationName) == false) {
			// 自身のモーションで設定
			BriterenAvatar av = parentSkillManagerScr.GetAvatar();
			if( av){
				
				// 再生する
				av.SetSkillAnimation( playAnimationName, wrapMode, hokanTime, noRestart);
			}
		}
	}
}
