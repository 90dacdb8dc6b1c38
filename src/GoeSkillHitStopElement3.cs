/*
 * Each non-recovery run starts a hit stop of pauseTime on the skill's own manager, on the owner's
 * manager and on the top controller's manager, each switched by its flag. The owner's manager is
 * found by owner id, and the top manager is reached through it.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillHitStopElement3")]
public class GoeSkillHitStopElement3 : BriterenSkillBaseElement2 {
	// ----------- Public 変数 ------------
	public float pauseTime = 0.3f; // ポーズさせる時間
	public bool self = true; // スキル群を時間停止させる
	public bool owner = true; // オーナー仲間を時間停止させる
	public bool topOwner = true; // オーナー仲間を時間停止させる

	protected override void editorSetup() {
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
		if (owner || topOwner)
		{
			// ownerのskillManager
			int id = parentSkill.GetOwnerID();
			BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(id);

			if (skillManager)
			{

				if (owner)
				{
					skillManager.StartHitStop(pauseTime);
				}

				if (topOwner)
				{

					NorvaLixController2 topBattleCon = skillManager.GetTopBattleController();

					if (topBattleCon != null)
					{
						BriterenSkillManager2 topSkillManager = topBattleCon.GetSkillManager();
						if (topSkillManager != null)
						{
							// When owner is set and the top manager is the owner's manager, it is
							// skipped so one manager does not get the hit stop twice.
							if ((owner && skillManager != topSkillManager) || !owner)
							{
								topSkillManager.StartHitStop(pauseTime);
							}
						}
					}
				}
			}
		}

	}

}
