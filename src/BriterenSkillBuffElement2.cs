/*
 * Applies one configured buff to the battle controller of the owning skill manager. RunElement
 * forwards to addBuff, which passes a chain of gates before computing a power value: controller
 * present, running or allowed while dead, not blocked by the AutoNPC check on the top owner,
 * accepted by CheckAddBuff, rarity not excluded, and checkBuffPercent. That power goes to
 * SetSkillBuff together with the six skill names and the top owner ID. GetAssetBundles reports
 * those same six names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スキル.バフを実行する
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Buff/BriterenSkillBuffElement2")]
public class BriterenSkillBuffElement2 : BriterenSkillBaseElement2
{
	public NorvaLix.BuffType buffType;
	public BuffPowerBase buffPowerBase;
	/// <summary>
	/// Multiplier for the two attack-power bases, and the power itself for RealValue; the
	/// damage-based mode ignores it.
	/// </summary>
	public float buffPower = 1.0f;
	/// <summary>
	/// Passed to SetSkillBuff as the level; in the damage-based mode it also scales power in
	/// ten-thousandths, so level 200 gives 2% of the damage.
	/// </summary>
	public int buffLevel = 1;

	/// <summary>
	/// 攻撃スキルバフで攻撃表現のスキルを変更時は自動的に追加ロードしない為、
	/// 通常スキルはバフ毎にそれぞれ登録しておく必要がある。
	/// また、攻撃スキルバフはIdle,Damage,Breakを変更するとDamageSkill生成してしまうが、
	/// なるべく使わせない方針で
	/// </summary>
    public string buffIdleSkillName = null;
    public string buffInvalidSkillName = null;
    public string buffBreakSkillName = null;
    public string buffDamageSkillName = null;
    public string buffAttackSkillName = null;
    public string buffTurnEndSkillName = null;
	public bool noCritical = false;
	public bool runDeadMode = false;

	[SerializeField]
	protected List<NorvaLixHpGUI.RareType> invalidRareType = new List<NorvaLixHpGUI.RareType>();


	public enum BuffPowerBase
	{
		/// <summary>
		/// 実値
		/// </summary>
		RealValue,
		
		/// <summary>
		/// 自身の攻撃力
		/// </summary>
		OwnerAttackPower,
		
		/// <summary>
		/// 連携値
		/// ダメージ値を(バフレベル/10,000)でかけた値
		/// </summary>
		DamageValueMultipliedBy10000thOfBuffLevel,

		/// <summary>
		/// 対象の攻撃力
		/// </summary>
		TargetAttackPower,
	};
	
	
	public override void GetAssetBundles (ArrayList abnames)
	{
		abnames.Add (buffIdleSkillName);
		abnames.Add (buffInvalidSkillName);
		abnames.Add (buffBreakSkillName);
		abnames.Add (buffDamageSkillName);
		abnames.Add (buffAttackSkillName);
		abnames.Add (buffTurnEndSkillName);
	}
	
	
	public override void RunElement ()
	{
		if (onceFlag) {
			return;	// 発動済み
		}
		if (recoveryFlag) {
			return;	// 戻りタイミング？
		}
		
		// None means no buff is configured, so nothing runs.
		if (buffType != NorvaLix.BuffType.None) {
			addBuff ();
		}
	}
	
	
	protected void addBuff ()
	{
		addBuff (new GoeDamageData (true));
	}
	
	protected void addBuff (GoeDamageData damageData)
	{
		if (parentSkillManagerScr == null) {
			return;
			
		} else {
			NorvaLixController2	targetBC	= parentSkillManagerScr.GetBattleController ();
			if (targetBC == null) {
				return;
				
			} else {
				// 死んでる場合はここでスルー
				if (!runDeadMode || targetBC.GetNowMode () != NorvaLix.CharaMode.Dead) {
					if (!targetBC.IsRunning ()) {
						return;
					}
				}

                NorvaLixController2 topBC = GetTopOwnerBattleController();
                if (topBC && NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC(topBC))
                {
                    return;
                }

                bool success = targetBC.CheckAddBuff( buffType );
                if (!success)
                {
                    return;
                }
				
				if (invalidRareType.Count > 0) {
					if (invalidRareType.Contains ((NorvaLixHpGUI.RareType)targetBC.rare)) {
						return;	// スキル使用禁止のレアリティのため、無効
					}
				}

				// Runs after the rule gates; the base version always passes, and a subclass may
				// override it with a chance roll.
				if (!checkBuffPercent())
				{
					return;
				}

				float power = 0;
				switch (buffPowerBase) {
				case BuffPowerBase.RealValue:
					power = buffPower;
					break;

				case BuffPowerBase.OwnerAttackPower:
					power = parentSkill.GetSkillAtkPower () * buffPower;
					break;

				case BuffPowerBase.DamageValueMultipliedBy10000thOfBuffLevel:
					if (damageData.IsSuccessDamage) {
						// Example: 5000 damage with buffLevel 200 gives 5000 × 200 × 0.0001 = 100.
						// When the damage did not succeed, power stays 0 and the buff is still
						// set.
						power = damageData.DamageValueWithoutAttributeDamage * buffLevel * 0.0001f;
					}
					break;


				case BuffPowerBase.TargetAttackPower:
					power = targetBC.GetAtkPower() * buffPower;
					break;
				}
				
				if (!noCritical) {
					int criPowerInput = parentSkill.GetSkillCriticalPower();
					float criticalPower = 1.0f;
					bool criticalFlag = false;
					// The roll uses the skill's critical power against the target; on a hit, power
					// is multiplied by the returned factor and a notification is sent.
					criticalFlag = targetBC.CheckCritical(criPowerInput, out criticalPower);
					
					if (criticalFlag) {
						power *= criticalPower;
						if (NorvaLixManager.Instance) {
							NorvaLixManager.Instance.NotifySkillBuff (targetBC, buffType, 1, power, targetBC.GetTargetPoint (), true);
						}
					}
				}
				
				// Reached only once every gate has passed, with the count fixed at 1.
				targetBC.SetSkillBuff (buffType, 1, power, buffLevel, buffIdleSkillName, buffInvalidSkillName, buffBreakSkillName, buffDamageSkillName, buffAttackSkillName, buffTurnEndSkillName, GetTopOwnerID ());
				
			}
		}
	}

	protected virtual bool checkBuffPercent()
	{
		return true;
	}
}
