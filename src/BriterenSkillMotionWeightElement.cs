/*
 * Changes the blend weight of one animation on the owner's avatar to weight over hokanTime. If
 * animationName is set, that animation is the target; otherwise the first enabled state on layer 5
 * with a weight above 0.95 is used. If no state matches, nothing changes.
 */
using UnityEngine;

/**
 * スキル要素：モーションの比率変更.
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Motion/BriterenSkillMotionWeightElement")]
public class BriterenSkillMotionWeightElement : BriterenSkillBaseElement2{
	
	// 対象のアニメーション
	public string animationName;
	public float weight = 0.0f;
	public float hokanTime = 1.0f;


	/**
	 * 要素の内容を実行する
	 */
	public override void RunElement(){
		
		if( recoveryFlag == true){
			return;
		}
		if( onceFlag == true){
			return;
		}
		
		if( parentSkillManagerScr ) {
			// Overrideレイヤーのアニメーションを手動で適用させる
			BriterenAvatar av = parentSkillManagerScr.GetAvatar();
			if( av){
				
				// 適用させる
				if( string.IsNullOrEmpty( animationName) == false){
					av.SetBlendWeight( animationName, weight, hokanTime);
					
				}else{
					Animation anim = av.GetAnimation();
					
					// レイヤー５に含まれるアニメーションを取得して一致した物に適用する
					foreach(AnimationState ste in anim){
						if( ste.enabled == true && ste.layer == 5 && ste.weight > 0.95f){
							av.SetBlendWeight( ste.name, weight, hokanTime);
							break;
						}
					}
				}
				
			}
		}
	}

}
