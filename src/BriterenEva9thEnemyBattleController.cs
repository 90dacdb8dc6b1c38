/*
 * An enemy controller guarded by an AT field. Start sets up ATFieldSys from the stage level, and
 * execDamage asks it to absorb each hit before normal damage. IsBuff reports the field while any
 * remain, and removing the ATField buff breaks all of them. The remaining count is saved and
 * restored by key with the resume data.
 */
using UnityEngine;
using System.Collections;


public class BriterenEva9thEnemyBattleController : GoeWrathEnemyBattleController {

	[SerializeField]
	[Header("ATフィールド設定")]
	BriterenEvaATFieldSystem ATFieldSys = new BriterenEvaATFieldSystem();


	public BriterenEvaATFieldSystem ATFieldSystem {
		get { return ATFieldSys; }
	}


	/// <summary>
	/// Stage level is clamped to 1..5, or 1 when there is no manager. ATFieldSys treats it as a
	/// 1-based index, so level 3 selects entry 2.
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



	protected override void getAssetBundleNames( ArrayList abnames ) {
		base.getAssetBundleNames( abnames );

		ATFieldSys.getAssetBundleNames( abnames );
	}


	protected override void Start() {
		base.Start();

		ATFieldSys.Init( this, fieldLevel );
	}



	public override NorvaLix.BuffType IsBuff(int buffBitFlag) {
		NorvaLix.BuffType ret = base.IsBuff( buffBitFlag );

		int bitFlag = (int) NorvaLix.BuffType.ATField;
		// Reports ATField only when the caller asked for that bit and at least one field remains.
		// This replaces the base result.
		if( ( buffBitFlag & bitFlag ) != 0 && ATFieldSys.FieldCount > 0 ) {
			ret = NorvaLix.BuffType.ATField;
		}

		return ret;
	}


	public override bool DeleteSkillBuff( NorvaLix.BuffType[] buffTypes, bool isShow ) {
		bool isDelete = base.DeleteSkillBuff( buffTypes, isShow );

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
		// A guarded hit returns shield-blocked damage data and skips base damage handling
		// entirely.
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
