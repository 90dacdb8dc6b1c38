/*
 * Puts the battle controller into out mode with deadHeart, unless the element already ran or is
 * recovering. Units with the InvalidInstantDeath feature are spared: they show the block
 * notification and, if they hold an InvalidBadStatus buff, fire that buff's buffInvalidSkillName
 * skill instead.
 */
using UnityEngine;

/// <summary>
/// インスタント死を実行.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDeadOutElement")]

public class BriterenSkillDeadOutElement : BriterenSkillBaseElement2 {
	// 心が入っているかのチェック
	public bool deadHeart;

	// エレメントの実行
	public override void RunElement() {
		
		if(onceFlag == true) {
			
			return;
		}
		
		if(recoveryFlag == true) {
			
			return;
		}
		
		NorvaLixController2 battleController = GetBattleController();
		
		if(battleController != null) {
			// 死を無効化フラグがたっている場合
			if(battleController.CheckFeature(NorvaLix.UnitFeature.InvalidInstantDeath)) {
				// 状態異常無効バフを所持しているか
				GoeBuff2 invalidInstantDeathBuff = battleController.GetBuff(NorvaLix.BuffType.InvalidBadStatus);

				// 持っていた場合
				if(invalidInstantDeathBuff != null) {
					// スキルを発動
					battleController.GoDirectSkill(invalidInstantDeathBuff.buffInvalidSkillName, false, false);
				}

				// 持ってなくてもブロック演出は出す
				NorvaLixManager.Instance.NotifyBlock(battleController, battleController.GetTargetPoint());
				return;
			}

			battleController.SetOutMode(deadHeart);
		}
	}
}
