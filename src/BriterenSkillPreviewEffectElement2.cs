/*
 * Fires skillAssetName in parallel from this element's position, only while the battle runs in
 * Preview mode, and optionally only when the owning controller carries targetBuff.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillPreviewEffectElement2")]
public class BriterenSkillPreviewEffectElement2 : BriterenSkillBaseElement2
{
	public NorvaLix.BuffType targetBuff = NorvaLix.BuffType.None;		// パラメータ、指定したバフがある時発動する

	public string skillAssetName;	// 発動するスキル

    // アセットバンドルを取得する
    public override void GetAssetBundles(ArrayList abnames)
	{
		abnames.Add(skillAssetName);
	}
	
	// エレメント実行時の処理
	public override void RunElement()
	{
		if (recoveryFlag) {
			return;
		}

		// このエフェクトはプレビュー中しか動かない
		if (NorvaLixManager.Instance.battleMode != NorvaLixManager.BattleMode.Preview) {
			return;
		}
		
		if (parentSkillManagerScr) {
			NorvaLixController2 targetBtlCtrl = parentSkillManagerScr.GetBattleController();
			if (targetBtlCtrl) {
				// 状態を見ておく
				bool evt = true;
				// None means no buff is required; otherwise a missing buff stops the skill from
				// firing.
				if (targetBuff != NorvaLix.BuffType.None) {
					if (targetBtlCtrl.GetBuff(targetBuff) == null) {
						evt = false;
					}
				}

				if (evt) {
					// スキルを出す
					Vector3 pos = myTransform.position;
					Quaternion rot = Quaternion.identity;

					// The spawned skill takes the parent skill's power, attribute, critical and
					// hit values, with identity rotation.
					parentSkillManagerScr.ExecParallelAssetPoolSkill(pos, rot, GetTopOwnerID(), parentSkillManagerScr.GetID(), skillAssetName, parentSkill.GetSkillAtkPower(), parentSkill.GetSkillAtkAttribute(), NorvaLix.PartsType.Body, false, 1.0f, parentSkill.GetSkillCriticalPower(), parentSkill.GetSkillHitRitu(), 0, false);
				}
			}
		}
	}
}
