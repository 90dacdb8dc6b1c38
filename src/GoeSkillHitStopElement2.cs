/*
 * Each non-recovery run starts a hit stop of pauseTime on the skill's own manager when self is
 * set. When owner is set, it also starts one on the owner's manager, found by owner id through the
 * pool manager.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillHitStopElement2")]
public class GoeSkillHitStopElement2 : BriterenSkillBaseElement2 {
	// ----------- Public 変数 ------------
	public float pauseTime = 0.3f; // ポーズさせる時間
	public bool self = true; // スキル群を時間停止させる
	public bool owner = true; // オーナー仲間を時間停止させる

	protected override void editorSetup() {
		// Priority 100 is set for the editor and returned at runtime.
		priority = 100;
	}

	public override int GetPriority() {
		return 100;
	}

	public override void RunElement() {
		if (recoveryFlag) {
			//回復ならリターン
			return;
		}

		// skill事態のポーズ設定
		if (self && parentSkillManagerScr) {
			parentSkillManagerScr.StartHitStop(pauseTime);
		}

		// オーナーのポーズ設定
		if (owner) {
			// ownerのskillManager
			int id = parentSkill.GetOwnerID();
			BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(id);

			if (skillManager) {
				skillManager.StartHitStop(pauseTime);
			}
		}
	}

}
