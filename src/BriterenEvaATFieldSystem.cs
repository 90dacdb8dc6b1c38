/*
 * Counts AT fields for one battle unit. Init picks a damage threshold and a field count by level.
 * GuardDamage absorbs hits and spends a field on each hit over the threshold. UseSkillATField
 * plays the matching effect skill on the owner. Resume and Recovery save and restore the count
 * under a key from the caller.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BriterenEvaATFieldSystem {

	NorvaLixController2 ownerBattleController;


	int limitDamage;
	int maxCount;
	int fieldCount;
	int defPower;

	bool isEnemy;

	int selectedIndex;

	[SerializeField]
	int[] limitDamageByLevel = new int[5];
	[SerializeField]
	int[] maxCountByLevel = new int[5];
	[SerializeField]
	string damageCutSkillName;
	[SerializeField]
	string breakFieldSkillName;

	[SerializeField]
	float limitTimeUseSkillATField = 0.3f;
	float lastTimeUseSkillATField;

	public int LimitDamage {
		get { return limitDamage; }
	}

	public int FieldCount {
		get { return fieldCount; }
	}

	public int SelectedIndex {
		get { return selectedIndex; }
	}


	public void getAssetBundleNames( ArrayList abnames ) {
		abnames.Add( damageCutSkillName );
		abnames.Add( breakFieldSkillName );
	}


	/// <summary>
	/// skillLevel is 1-based, so 3 reads entry 2. A level outside the arrays leaves zero fields, so
	/// GuardDamage never guards.
	/// </summary>
	public void Init( NorvaLixController2 owner, int skillLevel ) {
		if( !owner ) {
			return;
		}
		ownerBattleController = owner;

		int level = skillLevel - 1;

		if( level >= 0 && level < limitDamageByLevel.Length ) {
			limitDamage = limitDamageByLevel[level];
		} else {
			limitDamage = 0;
		}

		if( level >= 0 && level < maxCountByLevel.Length ) {
			maxCount = maxCountByLevel[level];
		} else {
			maxCount = 0;
		}

		fieldCount = maxCount;

		if( owner as GoeEnemyBattleController2 ) {
			isEnemy = true;
		}

		selectedIndex = level;
	}


	/// <summary>
	/// ダメージを交わせる場合は交わして true を返します。
	/// 交えない場合は false を返します。
	/// </summary>
	/// <returns><c>true</c>, if damage was guarded, <c>false</c> otherwise.</returns>
	public bool GuardDamage( ATFieldDamageInfo info ) {
		if( info == null ) {
			return false;
		}

		if( !ownerBattleController ) {
			return false;
		}

		// For an enemy owner, hits from a BriterenEvaPlayerBattleController pass through unless
		// that player's DisabledATFieldNeutralize is set.
		if( isEnemy && info.assailantBC != null ) {
			BriterenEvaPlayerBattleController assailantPlayerBC = info.assailantBC as BriterenEvaPlayerBattleController;
			if( assailantPlayerBC != null ) {
				if( !assailantPlayerBC.DisabledATFieldNeutralize ) {
					return false;
				}
			}
		}

		if( info.isPoison ) {
			return false;
		}

		if( fieldCount <= 0 ) {
			return false;
		}

		// Example with limitDamage 100 and two fields: a hit of 80 is absorbed and both fields
		// remain, while a hit of 150 is absorbed but leaves one.
		if( info.damageValue <= limitDamage ) {
			UseSkillATField( false );
		} else {
			fieldCount--;
			UseSkillATField( true );
		}

		return true;
	}


	public void TestATFieldSkill( bool isBreak ) {
		UseSkillATField( isBreak );
	}


	public void BreakAllATField() {
		BreakATField( fieldCount );
	}


	public void BreakATField( int count ) {
		if( fieldCount <= 0 ) {
			return;
		}

		// The count is clamped to what remains, so requesting 5 with 3 left takes 3. One break
		// skill plays whatever the count.
		count = Mathf.Min( count, fieldCount );

		fieldCount -= count;

		UseSkillATField( true );
	}


	void UseSkillATField( bool isBreak ) {
		if( !ownerBattleController ) {
			return;
		}

		if( isBreak ) {
			ownerBattleController.GoDirectSkill( breakFieldSkillName );
		} else {
			// Damage-cut effects are throttled to one per limitTimeUseSkillATField seconds. The
			// break effect always plays.
			if( Time.time - lastTimeUseSkillATField > limitTimeUseSkillATField ) {
				lastTimeUseSkillATField = Time.time;
				ownerBattleController.GoDirectSkill( damageCutSkillName );
			}
		}
	}


	public void Resume( string key ) {
		NorvaLixResume.Instance.SetInt( key + "at_field_count", fieldCount );
	}


	public void Recovery( string key ) {
		fieldCount = NorvaLixResume.Instance.GetInt( key + "at_field_count" );
	}
}



/// <summary>
/// GuardDamage reads only assailantBC, damageValue and isPoison from this.
/// </summary>
public class ATFieldDamageInfo {
	public NorvaLixController2 assailantBC;

	public float damageValue;
	public float atk;
	public NorvaLix.AttributeType attribute;

	public NorvaLix.PartsType damageTarget;

	public bool weak;
	public bool weakRate;
	public bool criticalRate;

	public bool isPoison;

	public bool isReflect;

}
