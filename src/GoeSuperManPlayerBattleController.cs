/*
 * Player controller whose damage reaction name defaults to a level-based extra damage skill but
 * yields to a buff's damage skill when the damage breaks buffs. ExecuteInEditMode makes its Unity
 * callbacks run in the editor as well.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GoeSuperManPlayerBattleController : GoeEvolvedPlayerBattleController
{
    public string[] extraDamageSkillName = new string[5];


    protected override void getAssetBundleNames( ArrayList abnames )
    {
        base.getAssetBundleNames(abnames);

        // Empty slots are skipped, so only configured skills are requested.
        foreach(string name in extraDamageSkillName)
        {
            if(string.IsNullOrEmpty(name))
                continue;

            abnames.Add( name );
        }
    }

    //-------
    // ダメージを受けた時のエフェクト名称を取得する
    protected override string getDamageSkillName(bool weak, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, NorvaLixController2 assailantBC)
    {
        string name = string.Empty;

		if(extraDamageSkillName != null)
		{
		    // Clamped to slots 0 to 4, so level 0 or 1 uses slot 0. An empty slot leaves the name
		    // as an empty string.
		    int index = Mathf.Clamp(skillLevel - 1, 0 , 4);
			if(!string.IsNullOrEmpty(extraDamageSkillName[index]))
			{
				name = extraDamageSkillName[index];
			}
		}
		
		// 属性防御をまとっているならば優先。
        if( damageBuffBreak )
        {
            // 受けるダメージのブレイク効果無視設定があればそちらを優先
            foreach(GoeBuff2 buff in buffStatus)
            {
                if(string.IsNullOrEmpty(buff.buffDamageSkillName))
                    continue;

                if(blockBuffType != NorvaLix.BuffType.None)
                {
                    if(buff.buffType == blockBuffType)
                    {
                        name = buff.buffDamageSkillName;
                        break;
                    }
                }
                else
                {
                    // 相手スキルの属性が不明の場合、壁を出す
                    name = buff.buffDamageSkillName;
                    break;
                }

            }

        }


        return name;
    }

    // 強制的にダメージを受けた時のスキルを再生する
    public void GoExtraDamageSkill(int index)
    {
        // Checks the index range and logs a missing name instead of playing it, reporting index +
        // 1 as the level.
        if(extraDamageSkillName == null)
            return;
        if(index < 0 || index >= extraDamageSkillName.Length)
            return;
        if(string.IsNullOrEmpty(extraDamageSkillName[index]) )
        {
            Debug.LogError("レベル[" + ( index + 1 ).ToString() + "]のダメージスキル名が設定されていません" );
            return;
        }

        goSkill( extraDamageSkillName[index], false, false );
    }

}
