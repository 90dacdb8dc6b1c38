/*
 * Applies one hit of parent-skill damage to the battle controller under the parent skill manager.
 * It uses the same attack stats and target-feature scaling as the damage-and-buff element, but
 * applies no buff and doesn't check the result. Subclasses can override IsReflectDamage,
 * IsUseBlock and IsInvalidReflect to change how AddDamage treats reflection and blocking.
 */
using UnityEngine;

/// <summary>
/// ダメージのエレメント.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDamageElement2")]

public class BriterenSkillDamageElement2 : BriterenSkillBaseElement2 {
	[SerializeField]
	protected NorvaLix.AttackFeature attackFeature;
	/// <summary>
	/// Filled in SetupElement; while it is null, attack power stays unscaled.
	/// </summary>
	private BriterenSkillTargetUnitFeatureData targetUnitFeatureData = null;

	/// <summary>
	/// エレメントの実行
	/// </summary>
	public override void RunElement() {
        
        if(recoveryFlag == true) {

            return;
        }
        
        if(parentSkillManagerScr) {
            
            // バトルコントローラーがあるなら
            NorvaLixController2 bc = parentSkillManagerScr.GetBattleController();
            if(bc) {

				// 攻撃力を計算
				float attackPower = AdjustAttackPowerForTargetUnitFeature(parentSkill.GetSkillAtkPower());

                // ダメージの対象
                NorvaLix.PartsType target = parentSkill.GetSkillDamageTarget();

                // 弱点フラグ
                bool weak = parentSkill.GetSkillDamageWeak();

                // 弱点割合
                float weakRitu = parentSkill.GetSkillDamageWeakRitu();

                // 攻撃属性を記録
                NorvaLix.AttributeType atkAttribute = parentSkill.GetSkillAtkAttribute();

                // クリティカル
                GoeCriticalData critical =new GoeCriticalData(parentSkill.GetSkillCriticalPower()
                                                                    , GoeCriticalData.Type.Critical
																	, false);

                // 命中率
                int hitRitu = parentSkill.GetSkillHitRitu();

                // ダメージを追加
                bc.AddDamage(GetTopOwnerBattleController(), attackPower, atkAttribute, target, myTransform.position, weak, weakRitu, critical, hitRitu, IsReflectDamage(), IsUseBlock(), IsInvalidReflect(), attackFeature, false);
            }
        }
	}

	protected virtual bool IsReflectDamage() {
		return false;
	}

	/// <summary>
	/// By default, blocking follows reflection: reflected damage can't be blocked and ordinary
	/// damage can, so overriding IsReflectDamage alone changes both.
	/// </summary>
	protected virtual bool IsUseBlock() {
		return !IsReflectDamage();
	}

	protected virtual bool IsInvalidReflect() {
		return false;
	}

	public override void SetupElement() {
		base.SetupElement();
		targetUnitFeatureData = GetComponent<BriterenSkillTargetUnitFeatureData>();
	}

	float AdjustAttackPowerForTargetUnitFeature (float attackPower) {
		// The rate applies only when the data component exists and reports the manager's battle
		// controller as a target feature.
		if (targetUnitFeatureData != null && parentSkillManagerScr != null && targetUnitFeatureData.IsTargetUnitFeature(parentSkillManagerScr.GetBattleController())) {
			attackPower *= targetUnitFeatureData.AddAttackPowerRate;
		}
		return attackPower;
	}
}
