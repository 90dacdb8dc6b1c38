/*
 * Applies the inherited buff to the battle controller under the parent skill manager. It skips the
 * buff when no buff type is set, when the element already ran or is recovering, and for every unit
 * type listed in the switch, so only the other unit types receive it.
 */
using UnityEngine;

/// <summary>
/// 暗闇か否かで分岐.
/// </summary>

public class BriterenSkillDarknessBuffElement2 : BriterenSkillPercentBuffElement {
	/// <summary>
	/// エレメントの実行
	/// </summary>
	public override void RunElement() {
		
		if(onceFlag == true) {
			
			return;
		}
		
		if(recoveryFlag == true) {
			
			return;
		}

		if(buffType == NorvaLix.BuffType.None) {
			return;
		}

		if(parentSkillManagerScr == null) {
			
			return;
		}
		
		NorvaLixController2 battleController = parentSkillManagerScr.GetBattleController();

		if(battleController == null) {

			return;
		}

		switch (battleController.myUnitType) {
		case NorvaLix.UnitType.None:
		case NorvaLix.UnitType.Princess:
		case NorvaLix.UnitType.Gimmick:
		case NorvaLix.UnitType.Coin:
		case NorvaLix.UnitType.Bullet:
		case NorvaLix.UnitType.Item:
		case NorvaLix.UnitType.Supporter:
		case NorvaLix.UnitType.Summon:
			return;
		default:
			break;
		}

		addBuff();
	}
}
