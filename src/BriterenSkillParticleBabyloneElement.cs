/*
 * After the base particle playback, points the BriterenBabyloneDirection on the first played
 * effect's particle manager at the owner avatar's node named cutOutNodeName.
 */
using UnityEngine;


// バビロンソード対応を含めたパーティクル管理.
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Particle/BriterenSkillParticleBabyloneElement")]
public class BriterenSkillParticleBabyloneElement : BriterenSkillParticleElement2 {
	public string cutOutNodeName;	// 切断対象にするノード名.
	
	// 再生開始.
	protected override void playParticle() {
		base.playParticle();
		
		// 対象ノードを設定.
		if (effIds.Count > 0) {
			// Only the first effect id is used. Nothing is set when its manager, the component or
			// the avatar is missing.
			int id = (int)effIds[0];
			BriterenParticleManager pmanage = GoeSkillPoolManager.Instance.GetParticleManager(id);
			if (pmanage) {
				BriterenBabyloneDirection bab = pmanage.GetComponent<BriterenBabyloneDirection>();
				if (bab && parentBattleController.myAvatar) {
					bab.targetNode = parentBattleController.myAvatar.GetNode(cutOutNodeName);
				}
			}
		}
	}
}
