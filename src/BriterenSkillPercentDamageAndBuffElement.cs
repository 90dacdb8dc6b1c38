/*
 * Replaces the damage step of the damage-and-buff element with percent-based damage. The hit
 * parameters are collected from the parent skill and sent to the battle controller's
 * AddPercentDamage. The returned damage data counts only when the hit succeeded and no blocking
 * buff was found, so the caller otherwise gets an empty result.
 */
using UnityEngine;

using BriterenCommonData;

public class BriterenSkillPercentDamageAndBuffElement : BriterenSkillDamageAndBuffElement
{
	/**
	 * ダメージ(%)
	 */
	public float percentDamage = 100.0f;
	public NorvaLix.PercentDamageType percentType;
	public bool useAtkPower;

	public bool useBlock = true;

	[SerializeField]
	private bool nonStopRevival = false;

	protected override GoeDamageData addDamage()
	{
		//パーセント指定ダメージを付与.
		return this.AddPercentDamage();
	}

	GoeDamageData AddPercentDamage()
	{
		// This empty result is also what the method returns when no skill manager or controller
		// exists.
		GoeDamageData res = new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.None);

		bool flg = false;
		if( parentSkillManagerScr != null )
		{
			//ダメージ情報の取得.
			NorvaLixController2 parentCtrl = parentSkillManagerScr.GetBattleController();
			if( parentCtrl != null )
			{
				//パーセント取得.
				float percent = 0f;
				// useAtkPower takes the skill's attack power instead of percentDamage and passes
				// it on unscaled.
				if( useAtkPower )
				{
					percent = parentSkill.GetSkillAtkPower();
				}
				else
				{
					// Constant passes the value as it stands. Every other type divides it by 100,
					// so 25 becomes 0.25.
					if( percentType == NorvaLix.PercentDamageType.Constant )
						percent = percentDamage;
					else
						percent = percentDamage * 0.01f;
				}
				//対象.
				NorvaLix.PartsType target = parentSkill.GetSkillDamageTarget();

				//DamageWeak.
				bool damageWeak = parentSkill.GetSkillDamageWeak();
				//DamageWeakの発動率.
				float damageWeakRitu = parentSkill.GetSkillDamageWeakRitu();

				//攻撃属性.
				NorvaLix.AttributeType attribute = parentSkill.GetSkillAtkAttribute();
				//クリティカル.
				GoeCriticalData criticalData = new GoeCriticalData(parentSkill.GetSkillCriticalPower(), GoeCriticalData.Type.Critical, false);
				//ヒット率.
				int hitRitu = parentSkill.GetSkillHitRitu();

				//バフビットフラグ.
				int blockBits = NorvaLixManager.Instance.GetBuffBitFlag(blockBuffs);

				//起動阻害バフ.
				bool isBlock = false;
				// The block check runs before the damage call. A blocked hit is still sent to
				// AddPercentDamage, and only its result is thrown away afterwards.
				if (this.abortIfBlockByBuff)
				{
					NorvaLix.BuffType isBuffType = parentCtrl.IsBuff(blockBits);
					if (isBuffType != NorvaLix.BuffType.None)
					{
						isBlock = true;
					}
				}

				//特殊攻撃フラグ.
				NorvaLix.AttackFeature feature = NorvaLix.AttackFeature.None;
				// The Dead type adds the InstantDeath feature on top of the percent value.
				if (this.percentType == NorvaLix.PercentDamageType.Dead)
				{
					feature |= NorvaLix.AttackFeature.InstantDeath;
				}

				//パーセント指定ダメージを付与.
				res = parentCtrl.AddPercentDamage( GetTopOwnerBattleController(), percent, percentType, blockBits,
					attribute, target, myTransform.position, damageWeak, damageWeakRitu, criticalData, hitRitu, this.useBlock,
					feature, invalidReflect == false, this.nonStopRevival );

				//成功フラグ.
				flg = res.IsSuccessDamage;

				//起動阻害バフ.
				if (flg == true && this.abortIfBlockByBuff)
				{
					if (isBlock)
					{
						//阻害バフ.
						flg = false;
					}
				}
			}
		}
		// The caller gets the real damage data only for a successful hit that was not blocked.
		return flg ? res : new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.None);
	}
}
