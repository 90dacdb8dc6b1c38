/*
 * Enemy controller that replaces its damage reactions with a per-level extra damage skill, chosen
 * from extraDamageSkillName by skill level clamped to slots 0 to 4.
 */
using UnityEngine;
using System.Collections;

public class GoeSuperManEnemyBattleController : GoeRankUpEnemyBattleController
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

    //--------
    // ダメージ -> 通常覚醒拡張技へ変更
    public override void GoNormalDamageSkill()
    {
		// Example: skill level 0 or 1 uses slot 0, level 3 uses slot 2, and level 5 and above use
		// slot 4. The base normal damage skill is not called.
		int index = Mathf.Clamp(skillLevel - 1, 0 , 4);
        string damageSkill = extraDamageSkillName[index];
        goSkill( damageSkill, false, false );
    }

    //--------
    // ダメージ -> 弱ダメージつき拡張技　を切り替える
    public override void GoWeakDamageSkill()
    {
        // Weak damage first runs the base reaction and then also plays the extra damage skill.
        base.GoWeakDamageSkill();

		int index = Mathf.Clamp(skillLevel - 1, 0 , 4);
        string damageSkill = extraDamageSkillName[index];
        goSkill( damageSkill, false, false );
    }

    //-------
    // ダメージを受けた時のエフェクト名称を取得する
    protected override string getDamageSkillName(bool weak, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, NorvaLixController2 assailantBC)
    {
	
		int index = Mathf.Clamp(skillLevel - 1, 0 , 4);
		// Every damage case gets the same level-based name, whatever the arguments are.
		return extraDamageSkillName[index];
    }

    // 強制的にダメージを受けた時のスキルを再生する
    public void GoExtraDamageSkill(int index)
    {
        // Unlike the level-based calls, the index here is range-checked, and an empty name is
        // logged instead of played, with the log showing index + 1 as the level.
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
