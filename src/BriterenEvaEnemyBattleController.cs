/*
 * An enemy controller with an AT field. Start sets up the field system from the clamped stage
 * level, and execDamage lets it try to absorb every hit before normal damage. It shows as the
 * ATField buff while fields remain and is fully broken when that buff is removed. Resume saves its
 * count and LateRecovery restores it.
 */
using UnityEngine;
using System.Collections;

public class BriterenEvaEnemyBattleController : GoeEnemyBattleController2 {

	[SerializeField]
	BriterenEvaATFieldSystem ATFieldSys = new BriterenEvaATFieldSystem();


	public BriterenEvaATFieldSystem ATFieldSystem {
		get { return ATFieldSys; }
	}


	/// <summary>
	/// Stage level is limited to 1..5, defaulting to 1 without a manager. For example, stage level
	/// 7 gives 5, the last entry in the field arrays.
	/// </summary>
	public int fieldLevel {
		get {
			if( !NorvaLixManager.Instance ) {
				return 1;
			}

			int lv = Mathf.Clamp( NorvaLixManager.Instance.nowStageLv, 1, 5 );
			return lv;
		}
	}


	protected override void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);

		ATFieldSys.getAssetBundleNames( abnames );
	}


	protected override void Start() {
		base.Start();

		ATFieldSys.Init( this, fieldLevel );
	}



	public override NorvaLix.BuffType IsBuff(int buffBitFlag) {
		NorvaLix.BuffType ret = base.IsBuff( buffBitFlag );

		int bitFlag = (int) NorvaLix.BuffType.ATField;
		if( ( buffBitFlag & bitFlag ) != 0 && ATFieldSys.FieldCount > 0 ) {
			ret = NorvaLix.BuffType.ATField;
		}

		return ret;
	}


	public override bool DeleteSkillBuff( NorvaLix.BuffType[] buffTypes, bool isShow ) {
		bool isDelete = base.DeleteSkillBuff( buffTypes, isShow );

		// Any ATField entry in the list breaks every field, but the return value still comes from
		// the base class alone.
		for( int i = 0; i < buffTypes.Length; i++ ) {
			if( buffTypes[i] == NorvaLix.BuffType.ATField ) {
				ATFieldSys.BreakAllATField();
				break;
			}
		}

		return isDelete;
	}

	protected override GoeDamageData execDamage( NorvaLixController2 topAssailantBc, float alldamage, float attributeDamage, NorvaLix.PartsType damageTarget,
		Vector3 hitpos, bool weak, GoeCriticalData criticalData, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, bool allowReflect,
		NorvaLixDamageGUI.AnimeType animeTypeDamageGUI, bool nonStopRevival, int modifiedHpPower) {

		ATFieldDamageInfo info = new ATFieldDamageInfo();
		info.assailantBC = topAssailantBc;
		info.damageValue = alldamage;
		bool guardResult = ATFieldSys.GuardDamage( info );
		// Absorbed hits come back as blocked with the shield type and the full damage values,
		// without reaching base damage handling.
		if( guardResult ) {
			return new GoeDamageData( true, alldamage, attributeDamage, NorvaLix.NotifyBlockType.Shield );
		}

		return base.execDamage(
			topAssailantBc, alldamage, attributeDamage, damageTarget, hitpos, weak, criticalData, damageBuffBreak, blockBuffType,
			allowReflect, animeTypeDamageGUI, nonStopRevival, modifiedHpPower );
	}


	public override void Resume(string key) {
		base.Resume(key);

		// ATフィールドの残数記録
		ATFieldSys.Resume( key );
	}


	public override void LateRecovery(string key) {
		base.LateRecovery(key);

		ATFieldSys.Recovery( key );
	}
}
