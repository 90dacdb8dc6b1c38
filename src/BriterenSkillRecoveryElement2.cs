/*
 * Heals the battle controller of the parent skill manager. The amount is a base value (that
 * controller's max HP or the skill's attack power) times a rate, a flat amount, or the gap up to a
 * fixed HP, and the rate may be scaled by a buff value. When IsSuccessRecovery rejects the heal
 * the amount becomes zero, but HpRecoveryValue is still called, with critical data built from the
 * skill's critical power.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillRecoveryElement2")]
public class BriterenSkillRecoveryElement2 : BriterenSkillBaseElement2
{
	public enum RecoveryBase
	{
		TargetMaxHp,		//!< ターゲットの最大HPが基礎
		OwnerAttackPower,	//!< オーナーの攻撃力が基礎
		Add,				//!< 回復量の数値が回復量
		Constant,			//!< 確定数値でその数値になるまで回復する
	}
	public RecoveryBase	recoveryBase;					//!< 回復の基礎

	/// <summary>
	/// 回復率/回復量の数値の基
	/// </summary>
	public enum RecoveryRituMode
	{
		Percent,			//!<回復率は%値
		BuffValue,			//!<回復率をバフのパーセント値から取得する
	}
	public RecoveryRituMode	recoveryRituMode;			//!< 回復率の数値モード

	public NorvaLix.BuffType recoveryRituBuffType;		//!< 回復率をバフのパーセント値から取得する際に使うバフタイプ

	public bool demeritSatanFlag;						//!< サタンのデメリットを有効にするかどうか
	
	private enum DemeritSatanLimitUnitTypes
	{
		None,					//!< なし
		OnlyPlayer,				//!< 連合プレイヤーに居る場合のみ有効
	}
	
	[SerializeField]
	private DemeritSatanLimitUnitTypes		demeritSatanLimitUnitType;		//!< サタンのデメリットを有効にする条件

	public float		recoveryRitu = 1.0f;			//!< 回復率

	public override void RunElement()
	{
		if( onceFlag == true )	return;			// すでに実行された
		if( recoveryFlag == true )	return;		// リカバリ中は無効

		if( parentSkillManagerScr )
		{
			NorvaLixController2	bc = parentSkillManagerScr.GetBattleController();
			if( bc )
			{
				// The base value stays 0 for Add and Constant, which use only the rate.
				float	baseVal = 0.0f;		// 基礎数値

				// 1.基本数値を取得する
				switch( recoveryBase )
				{
				case RecoveryBase.TargetMaxHp:
					baseVal = bc.GetMaxHp();
					break;
				case RecoveryBase.OwnerAttackPower:
					baseVal = parentSkill.GetSkillAtkPower();
					break;
				}

				// クリティカル情報
				GoeCriticalData	criData = new GoeCriticalData( parentSkill.GetSkillCriticalPower(), GoeCriticalData.Type.Critical, false );
				
				// 2.回復率を取得する
				float ritu = recoveryRitu;
				switch( recoveryRituMode )
				{
				case RecoveryRituMode.Percent:
					// パーセントモードなら特に計算をしない
					break;
				case RecoveryRituMode.BuffValue:
					// 回復率をバフから取得する
					float	val = 0;
					bc.GetBuffValue( recoveryRituBuffType, out val );
					// 能力値に係数を掛けたものを、回復率として認識する
					ritu = val * recoveryRitu;
					break;
				}
				
				// 3.回復後の体力を計算する
				float recoveryHp = 0.0f;		// 回復後のHP
				switch( recoveryBase )
				{
				case RecoveryBase.TargetMaxHp:	// この場合は基礎の数値に、回復率を掛けて回復量を算出する
				case RecoveryBase.OwnerAttackPower:	// この場合はアタックパワーの基礎の数値に、回復率を掛けて回復量を算出する
					// The floor of 1 means a tiny product still heals one point: 500 max HP at
					// rate 0.001 gives 0.5, which is raised to 1.
					recoveryHp = Mathf.Max( baseVal * ritu, 1.0f );
					break;
				case RecoveryBase.Add:			// この場合は数値そのものを回復量と見なす
					recoveryHp = ritu;
					break;
				case RecoveryBase.Constant:		// この場合はHPが指定した数値になるまで回復する
					// Example: a target of 300 with 120 HP left gives 180. HP above 300 gives a
					// negative value, which the step below turns into 0.
					recoveryHp = ritu - bc.hpPower;
					break;
				}

				// デメリット効果発動中はデメリット適用
				if(IsSuccessRecovery(bc) == true){
					// Only negative results change here; Add with a negative rate also ends at 0.
					recoveryHp = Mathf.Max( recoveryHp, 0.0f );
				}else{
					recoveryHp = 0;
				}

				// 実際にヒット処理を実行
				bc.HpRecoveryValue( parentSkill.GetOwnerID(), recoveryHp, myTransform.position, criData );
			}
		}
	}
	
	/// <summary>
	/// サタンのデメリット判定
	/// </summary>
	/// <param name="battleController"></param>
	/// <returns></returns>
	private bool IsSuccessRecovery(NorvaLixController2 battleController)
	{
		// Without a battle controller or a manager instance the method returns true, so nothing
		// blocks the heal.
		if(battleController != null && NorvaLixManager.Instance != null)
		{
			// An active NotRecoveryHp buff blocks healing whatever the demerit settings are.
			if(battleController.GetBuff(NorvaLix.BuffType.NotRecoveryHp) != null)
			{
				return false;
			}

			if(demeritSatanFlag && NorvaLixManager.Instance.IsExistInParty(24))
			{
				// With None the demerit blocks healing for every unit type. With OnlyPlayer it
				// blocks only player units, and other units still heal.
				if(demeritSatanLimitUnitType == DemeritSatanLimitUnitTypes.None)
				{
					return false;
				}

				if(demeritSatanLimitUnitType == DemeritSatanLimitUnitTypes.OnlyPlayer && battleController.myUnitType == NorvaLix.UnitType.Player)
				{
					return false;
				}
			}
		}

		return true;
	}

}
