/*
 * Applies percent-based damage through the battle controller each time it runs, unless in
 * recovery. The percent comes from the skill's attack power or from percentDamage, scaled by the
 * type. The returned damage data is ignored, and there is no once-flag check or buff-based abort.
 */
using UnityEngine;

using BriterenCommonData;
using nsBriterenUtilityEx;

/**
 *	パーセント指定ダメージ(新バージョン).
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillPercentDamageElement2")]
public class BriterenSkillPercentDamageElement2 : BriterenSkillBaseElement2
{
	/**
	 * ダメージ(%)
	 */
	public float percentDamage = 100.0f;
	//効果.
	public NorvaLix.PercentDamageType percentType;

	/// <summary>
	/// These buff types are turned into a bit flag by NorvaLixManager before being passed to the
	/// damage call.
	/// </summary>
	public NorvaLix.BuffType[] blockBuffs;

	public bool useAtkPower;
	/*
	 * ブロック.
	 */
	public bool useBlock = true;
	/*
	 * 無効フラグ
	 */
	[SerializeField]
	private bool invalidReflect = false;

	[SerializeField]
	private bool nonStopRevival = false;

	public override void RunElement()
	{
		if( recoveryFlag )
			return;

		if( parentSkillManagerScr != null )
		{
			//バトルコントローラー取得.
			NorvaLixController2 parentCtrl = parentSkillManagerScr.GetBattleController();
			//ダメージ情報の取得.
			if( parentCtrl != null )
			{
				//パーセント取得
				float percent = 0f;
				// The attack power is used as it stands, without the divide by 100 that the other
				// types get.
				if( useAtkPower )
				{
					percent = parentSkill.GetSkillAtkPower();
				}
				else
				{
					// For example, percentDamage 50 is sent as 50 for Constant and as 0.5 for
					// every other type.
					if( percentType == NorvaLix.PercentDamageType.Constant )
					{
						percent = percentDamage;
					}
					else
					{
						percent = percentDamage * 0.01f;
					}
				}
				//対象
				NorvaLix.PartsType target = parentSkill.GetSkillDamageTarget();

				//DamageWeak
				bool damageWeak = parentSkill.GetSkillDamageWeak();
				//DamageWeakの発動率
				float damageWeakRitu = parentSkill.GetSkillDamageWeakRitu();

				//攻撃属性
				NorvaLix.AttributeType attribute = parentSkill.GetSkillAtkAttribute();
				//クリティカル
				GoeCriticalData criticalData = new GoeCriticalData( parentSkill.GetSkillCriticalPower(), GoeCriticalData.Type.Critical, false);
				//ヒット率.
				int hitRitu = parentSkill.GetSkillHitRitu();

				//バフビットフラグ.
				int blockBits = NorvaLixManager.Instance.GetBuffBitFlag( blockBuffs );

				//特殊攻撃フラグ.
				NorvaLix.AttackFeature feature = NorvaLix.AttackFeature.None;
				// The Dead type adds InstantDeath to the attack features.
				if (this.percentType == NorvaLix.PercentDamageType.Dead)
				{
					feature |= NorvaLix.AttackFeature.InstantDeath;
				}

				//ダメージ付与。
				parentCtrl.AddPercentDamage( GetTopOwnerBattleController(), percent, percentType, blockBits,
					attribute, target, myTransform.position, damageWeak, damageWeakRitu, criticalData, hitRitu, this.useBlock,
					feature, this.invalidReflect == false, this.nonStopRevival );
			}
		}
	}
}
