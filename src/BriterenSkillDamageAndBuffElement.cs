/*
 * Deals skill damage to the battle controller under the parent skill manager and, if the damage
 * succeeds, applies the inherited buff and fires a follow-up skill. addDamage takes attack power,
 * target part, weakness, attribute, critical power and hit rate from the parent skill. It scales
 * attack power by the BriterenSkillTargetUnitFeatureData found in SetupElement, when that
 * component is present, and can turn a successful hit into a buff-block result. GoSucceedSkill
 * then sends the named skill to either the top owner or the damaged controller.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// ダメージとバフのエレメント.
/// </summary> 
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDamageAndBuffElement")]

public class BriterenSkillDamageAndBuffElement : BriterenSkillPercentBuffElement {
	/// <summary>
	/// Chooses who receives succeedSkillName: the top owner's controller or parentBattleController.
	/// </summary>
	protected enum SkillTarget {
		SkillOwner,
		DamageTarget
	}

	[SerializeField]
	protected NorvaLix.BuffType[] blockBuffs;
	[SerializeField]
	protected bool abortIfBlockByBuff = false;
	[HideInInspector]
	public bool certainHit = false;
	[HideInInspector]
	public bool invalidReflect = false;
	[SerializeField]
	protected NorvaLix.AttackFeature attackFeature;
	[SerializeField]
	protected string succeedSkillName;

	[SerializeField]
	protected SkillTarget succeedSkillTarget;

	private BriterenSkillTargetUnitFeatureData targetUnitFeatureData = null;

	//! アセットバンドル名収集
	public override void GetAssetBundles(ArrayList abnames) {
		
		base.GetAssetBundles(abnames);

		// 成功時発動スキル.
		abnames.Add(succeedSkillName);
	}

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
		
		// ダメージを加算する
		GoeDamageData damageData = addDamage();

		// The buff and the follow-up skill depend only on IsSuccessDamage, so a hit replaced by
		// the buff-block result triggers neither.
		if (damageData.IsSuccessDamage) {
			// バフ状態を加算する
			if (buffType != NorvaLix.BuffType.None) {
				addBuff(damageData);
			}

			// カードで指定されたスキルを発動
			GoSucceedSkill();
		}
	}
	
	//! ダメージを加算する
	protected virtual GoeDamageData addDamage() {
		
		// The default is a failed hit with zero values, returned unchanged when the manager or its
		// battle controller is missing.
		GoeDamageData damageData = new GoeDamageData(false, 0, 0, NorvaLix.NotifyBlockType.None);
		
		if(parentSkillManagerScr != null) {
			
			NorvaLixController2 bc = parentSkillManagerScr.GetBattleController();
			
			if(bc != null) {
				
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
				GoeCriticalData critical = new GoeCriticalData(parentSkill.GetSkillCriticalPower()
																, GoeCriticalData.Type.Critical
																, false);
				
				// 命中率
				int hitRitu = parentSkill.GetSkillHitRitu();

				// ブロックで防がれるバフを受け取っていたら
				int blockFlag = NorvaLixManager.Instance.GetBuffBitFlag(blockBuffs);

				bool aeBlock = false;
				// The damage call below still runs when the target holds a blocking buff; only its
				// returned result is replaced afterwards.
				if (abortIfBlockByBuff) {
					NorvaLix.BuffType blockBuff = bc.IsBuff(blockFlag);
					if (blockBuff != NorvaLix.BuffType.None) {
						aeBlock = true;
					}
				}

				// certainHit is passed inverted as the block argument, so a certain hit disables
				// blocking; the reflect-damage argument is always false here.
				damageData = bc.AddDamage(GetTopOwnerBattleController(), attackPower, atkAttribute, target, myTransform.position, weak, weakRitu, critical, hitRitu, false, !certainHit, invalidReflect, attackFeature, false);

				// ダメージ成功でもバフでブロックされる場合
				if(damageData.IsSuccessDamage == true && 
				   abortIfBlockByBuff == true && 
				   aeBlock == true) {
					damageData = new GoeDamageData(false, 0, 0, NorvaLix.NotifyBlockType.BlockBuff);
				}
			}
		}
		
		return damageData;

	}

	void GoSucceedSkill () {
		if( string.IsNullOrEmpty(succeedSkillName) == true ) {
			return;
		}

		NorvaLixController2 battleController = null;
		switch (succeedSkillTarget) {
		case SkillTarget.SkillOwner:
			battleController = GetTopOwnerBattleController();
			break;
		case SkillTarget.DamageTarget:
			battleController = parentBattleController;
			break;
		}		

		if(battleController == null) {
			
			return;
		}

		battleController.GoDirectSkill(succeedSkillName, false, false);
	}

	public override void SetupElement() {
		base.SetupElement();
		// Looked up on this GameObject; if it is absent, attack power passes through unchanged.
		targetUnitFeatureData = GetComponent<BriterenSkillTargetUnitFeatureData>();
	}

	float AdjustAttackPowerForTargetUnitFeature (float attackPower) {
		if (targetUnitFeatureData != null && parentSkillManagerScr != null && targetUnitFeatureData.IsTargetUnitFeature(parentSkillManagerScr.GetBattleController())) {
			// Example: attack 100 with AddAttackPowerRate 1.5 against a matching unit gives 150.
			attackPower *= targetUnitFeatureData.AddAttackPowerRate;
		}
		return attackPower;
	}
}
