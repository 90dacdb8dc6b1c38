/*
 * After each normal skill, reinitializes the AT field at fieldLevel when the skill index is in
 * restoreSkillIndexArray, which defaults to 2 and 4.
 */
using UnityEngine;

public class GoeEva10thEnemyBattleController : BriterenEvaEnemyBattleController
{
	public int[] restoreSkillIndexArray = new int[]{2,4};

	public override void GoNormalSkill(int index, bool isMain) {
		base.GoNormalSkill(index,isMain);

		if(CheckRestoreSkillIndex(index)){
			ATFieldSystem.Init(this,fieldLevel);
		}

	}


	private bool CheckRestoreSkillIndex(int index){

		for(var i=0;i<restoreSkillIndexArray.Length;i++){

			if(index == restoreSkillIndexArray[i]){
				return true;
			}
		}

		return false;
	}
}
