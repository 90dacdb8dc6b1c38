/*
 * Enemy controller that picks its death skill by whether any other enemy is alive, and adds the
 * last-enemy line skill to asset loading. On entry it aims the camera at the enemy area and, one
 * frame later, shows every enemy unit. It reports an enemy-type HP bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeQbeeEnemyBattleController :GoeEnemyBattleController2
{
    public string DeadSerifuSkillName;
    public float ExDeadCharacterOffsetX = 25f;
    public override void GoDeadSkill()
    {
		// With a count above 0 the ordinary death skill plays; otherwise the model shifts by
		// ExDeadCharacterOffsetX and DeadSerifuSkillName plays.
		if(NorvaLixManager.Instance.CheckAliveEnemyCount() > 0){
	        //敵残存数が0より多い場合は通常のＱべぇが死んだ時のスキルで
	        goSkill(deadSkillName, true, false);
		}else{
            //敵残存数が0以下の場合は良夫＆Ｑべぇ専用の台詞に加え立ち絵の位置変更で
            myAvatar.modelOffsetX = ExDeadCharacterOffsetX;
            goSkill(DeadSerifuSkillName, true, false);
		}
    }
    
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames( abnames );
        // Requested here so the last-enemy path can play its skill.
        abnames.Add(DeadSerifuSkillName);
    }
    
    
    public override void GoEnterSkill()
    {
        base.GoEnterSkill();

		//カメラ設定
		if((NorvaLixManager.Instance != null)){
			Goe2DCameraController cameraScr = NorvaLixManager.Instance.GetCameraScr();
			if(cameraScr != null){
				cameraScr.SetAutoCameraToEnemyArea(0f, 15f, false);
			}
		}

        // Units are shown only after the base entry skill has started.
        StartCoroutine(ShowDisplayEnemyUnits());
    }
    
    private IEnumerator ShowDisplayEnemyUnits()
    {
        // A one-frame delay comes before the reveal. Entries that are null or not a
        // NorvaLixController2 are skipped.
        yield return null;
        {
      // Entries are cast with as, so items of other types are skipped rather than throwing.
      System.Collections.ArrayList enemies = NorvaLixManager.Instance.enemyUnits;
      if (enemies != null && enemies.Count > 0){
        for (int i = 0; i < enemies.Count; i++){
                  if (enemies[i] == null){
                      continue;
                  }
                  NorvaLixController2 bc = enemies[i] as NorvaLixController2;
                  if (bc == null){
                      continue;
                  }
                  bc.SetDisplay(true, false);
        }
      }
        }
    }



	public override NorvaLixHpGUI.HpType GetHpType()
	{
		return NorvaLixHpGUI.HpType.Enemy;
	}

}
