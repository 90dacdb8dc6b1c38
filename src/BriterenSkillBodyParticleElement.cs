/*
 * Stops or winds down the body particles of the avatar reached through parentSkillManagerScr. It
 * does nothing when the manager or the avatar is missing, or when recoveryFlag or onceFlag is set.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Particle/BriterenSkillBodyParticleElement")]
public class BriterenSkillBodyParticleElement : BriterenSkillBaseElement2 {

	public enum ParticleMode{
		Stop, 	// 停止する
		EmissionOff, // 出ているパーティクルが消滅したら全部消す.
	};
	public ParticleMode particleMode;
	
	//呼び出し元から呼ばれる基本関数.
	public override void RunElement(){
		//既に一回復帰し終わっていたら抜ける.
		if( recoveryFlag == true ){
			return;
		}
		//発動済みだったら抜ける.
		if( onceFlag == true ){
			return;
		}

		if( parentSkillManagerScr ){
			BriterenAvatar avatar = parentSkillManagerScr.GetAvatar();
			if( avatar ){
				
				if( particleMode == ParticleMode.Stop ){
					avatar.StopBodyParticle();
				}
				else if( particleMode == ParticleMode.EmissionOff ){
					avatar.EmissonOffBodyParticle();
				}
				
			}
		}

	}
}
