/*
 * Player controller with a triggered group guard. A hit, a percent hit, or a refused buff calls
 * checkZenletorDefense, which sets kamojoDefenseFlag and runs ExecZenletorDefense at the current
 * skill level. That gives a Guard buff and hit effect to each battling player and supporter unit
 * behind a line in front of this character, then plays the level's defense skill. While the flag
 * is set, getDamageSkillName returns null. An active sweets shield stops hits from triggering the
 * defense.
 */
using System;
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class BriterenZenletorPlayerBattleController2 : BriterenPlayerBattleController2 {

	[Serializable]
	public class ZenletorDefense {
		/// <summary>
		/// guardAtkPowerRate scales this unit's attack power into the strength of the Guard buff.
		/// </summary>
		public string	zenletorDefenseSkillName;
		public float	guardAtkPowerRate							= 1f;
	}

	/// <summary>
	/// Indexed by skill level minus one, so level 1 uses element 0.
	/// </summary>
	public ZenletorDefense[]	zenletorDefenses;

	public string	guardHitSkillName;
	public string	guardBuffIdleSkillName;
	public string	guardBuffDamageSkillName;

	/// <summary>
	/// Distance ahead of the character, along its forward vector and multiplied by skill scale,
	/// where the guard line sits.
	/// </summary>
	public float	zenletorDefenseStartZ	= 2f;
	public NorvaLix.BuffType[]	zenletorIgnoreBuffs;

	/// <summary>
	/// Set by checkZenletorDefense; ExecZenletorDefense plays the defense skill only while it is
	/// true.
	/// </summary>
	private bool	kamojoDefenseFlag;

	/// <summary>
	/// Registers skill names for bundle loading; null defense entries are skipped, but the three
	/// guard names are always added.
	/// </summary>
	protected override void	getAssetBundleNames( ArrayList abnames ) {
		base.getAssetBundleNames( abnames );

		if( zenletorDefenses != null ) {
			foreach( ZenletorDefense zenletorDefense in zenletorDefenses ) {
				if( zenletorDefense != null ) {
					abnames.Add( zenletorDefense.zenletorDefenseSkillName );
				}
			}
		}

		abnames.Add( guardHitSkillName );
		abnames.Add( guardBuffIdleSkillName );
		abnames.Add( guardBuffDamageSkillName );
	}

	/*
	 * 継承メソッド
	 */

	public override GoeDamageData AddDamage( NorvaLixController2 topAssailantBc, float atk, NorvaLix.AttributeType atkAttribute, NorvaLix.PartsType damageTarget, Vector3 hitpos, bool weak, float weakRitu, GoeCriticalData criticalData, int atkHitRitu, bool reflectDamage, bool useBlock, bool invalidReflect, NorvaLix.AttackFeature attackFeature, bool nonStopRevival ) {
		// A unit with no HP left returns AlreadyDied before the defense can trigger.
		if( this.hpPower <= 0 ) {
			return new GoeDamageData( false, 0, 0, NorvaLix.NotifyBlockType.AlreadyDied );
		}

		// The defense runs before the base method handles the hit.
		if( !IsEnabledSweetsShield() ) {
			checkZenletorDefense();
		}

		return base.AddDamage( topAssailantBc, atk, atkAttribute, damageTarget, hitpos, weak, weakRitu, criticalData, atkHitRitu, reflectDamage, useBlock, invalidReflect, attackFeature, nonStopRevival );
	}

	public override GoeDamageData AddPercentDamage( NorvaLixController2 topAssailantBc, float atk, NorvaLix.PercentDamageType percentType, int blockBuffFlag, NorvaLix.AttributeType atkAttribute, NorvaLix.PartsType damageTarget, Vector3 hitpos, bool weak, float weakRitu, GoeCriticalData criticalData, int atkHitRitu, bool useBlock, NorvaLix.AttackFeature attackFeature, bool allowReflect, bool nonStopRevival ) {
		if( this.hpPower <= 0 ) {
			return new GoeDamageData( false, 0, 0, NorvaLix.NotifyBlockType.AlreadyDied );
		}

		if( !IsEnabledSweetsShield() ) {
			checkZenletorDefense();
			// Without a sweets shield, Dead-type percent damage is fully blocked; with a shield it
			// goes on to the base method.
			if( percentType == NorvaLix.PercentDamageType.Dead ) {
				return new GoeDamageData( false, 0, 0, NorvaLix.NotifyBlockType.BattleController );
			}
		}

		return base.AddPercentDamage( topAssailantBc, atk, percentType, blockBuffFlag, atkAttribute, damageTarget, hitpos, weak, weakRitu, criticalData, atkHitRitu, useBlock, attackFeature, allowReflect, nonStopRevival );
	}

	protected override string	getDamageSkillName( bool weak, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, NorvaLixController2 assailantBC ) {
		if( kamojoDefenseFlag ) {
			return null;
		}
		return base.getDamageSkillName( weak, damageBuffBreak, blockBuffType, assailantBC );
	}

	/*
	 * 継承メソッド
	 * 魔法無効.
	 */
	public override bool CheckAddBuff( NorvaLix.BuffType bufftype ) {
		if( zenletorIgnoreBuffs != null ) {
			for( int ii = 0; ii < zenletorIgnoreBuffs.Length; ii++ ) {
				NorvaLix.BuffType	t = zenletorIgnoreBuffs[ii];
				if( t == NorvaLix.BuffType.None ) {
					continue;
				}

				// A listed buff is refused and also triggers the defense; None entries are
				// skipped so unused slots never match.
				if( t == bufftype ) {
					checkZenletorDefense();
					return false;
				}
			}
		}
		return true;
	}

	public override void NotifyBlock( NorvaLix.NotifyBlockType notifyBlockType, Vector3 missPosition ) {
		// Any block notification plays the guard damage skill, whatever its type or position.
		goSkill( guardBuffDamageSkillName, false, false );
	}

	public void ExecZenletorDefense( int skilllv ) {
		// Targets are buffed first; the defense skill then plays for the level from GetSkillLevel.
		calcDefenseTarget( skilllv );

		if( kamojoDefenseFlag ) {
			ZenletorDefense	zenletorDefense = getDefenseData();
			if( zenletorDefense != null ) {
				goSkill( zenletorDefense.zenletorDefenseSkillName, false, false );
			}
		}
	}

	private void calcDefenseTarget( int skilllv ) {
		ZenletorDefense	zenletorDefense = getDefenseData( skilllv );
		if( zenletorDefense == null ) {
			return;
		}

		float	charaScale		= mySkillManager.GetSkillScale();

		bool	right			= true;
		// Facing is taken from the sign of forward z; zero counts as right.
		if( myTransform.forward.z < 0 ) {
			right = false;
		}

		// The guard line sits zenletorDefenseStartZ in front, scaled by skill scale, e.g. 2 * 1.5 =
		// 3 units ahead.
		Vector3	startPos		= myTransform.position + ( myTransform.forward * ( zenletorDefenseStartZ * charaScale ) );

		// Player units and supporter units go through the same test.
		judgeImagineBreaker( NorvaLixManager.Instance.playerUnits, skilllv, right, startPos );
		judgeImagineBreaker( NorvaLixManager.Instance.supporterUnits, skilllv, right, startPos );
	}

	private void judgeImagineBreaker( ArrayList unitList, int skilllv, bool right, Vector3 startPos ) {
		foreach( NorvaLixController2 bc in unitList ) {
			if( bc == null ) {
				continue;
			}

			if( !bc.IsBattle() ) {
				continue;
			}

			Vector3	targetPos;
			float	targetR	= 1f;
			bc.GetTargetPointAndRadius( out targetPos, out targetR );

			// Facing right, a unit is skipped when its near edge lies past the line. Example: line
			// at z = 5, r = 1, target at z = 5.5 gives 0.5 − 1 < 0, so it is buffed; a target at z
			// = 7 gives 1 > 0, so it is skipped.
			float	zz	= targetPos.z - startPos.z;
			if( right ) {
				if( ( zz - targetR ) > 0 ) {
					continue;
				}
			} else {
				if( ( zz + targetR ) < 0 ) {
					continue;
				}
			}
			addZenletorGuardBuff( bc, skilllv );

		}
	}

	private void addZenletorGuardBuff( NorvaLixController2 bc, int skilllv ) {
		NorvaLix.BuffType	btype				= NorvaLix.BuffType.Guard;

		ZenletorDefense	zenletorDefense		= getDefenseData( skilllv );
		// Example: attack 1000 with rate 1.5 gives a buff strength of 1500.
		float			attack				= this.GetAtkPower() * zenletorDefense.guardAtkPowerRate;

		int 			attackCri			= GetAtkCriticalPower();
		{
			float	limitCriRate		= 1f;
			//criticalDataによるクリティカルではないのでnonstopにしない.
			bool	hitAttackCritical	= false;
			// The target unit rolls the crit against this unit's crit power; on a crit the
			// strength is multiplied by limitCriRate and the manager is notified.
			hitAttackCritical			= bc.CheckCritical( attackCri, out limitCriRate );
			if( hitAttackCritical ) {
				attack					*= limitCriRate;
				if( NorvaLixManager.Instance ) {
					NorvaLixManager.Instance.NotifySkillBuff( bc, btype, 1, attack, bc.GetTargetPoint(), true );
				}
			}
		}

		// Applies a Guard buff with the computed strength, the idle and damage skill names, and
		// this unit's ID as owner.
		bc.SetSkillBuff( btype, 1, attack, 1, guardBuffIdleSkillName, null, null, guardBuffDamageSkillName, null, null, GetID() );

		BriterenSkillManager2	gsm		= bc.GetSkillManager();

		Vector3 startPos			= bc.GetAvatar().GetTargetPoint();
		Quaternion startRot			= bc.myTransform.rotation;
		// Plays the guard hit effect at the buffed unit's target point with that unit's rotation.
		GameObject	effobj			= gsm.ExecParallelAssetPoolSkill( startPos, startRot, GetID(), GetID(), guardHitSkillName, GetAtkPower(), GetAtkAttribute(), NorvaLix.PartsType.Body, false, 1f, GetAtkCriticalPower() );
	}

	private ZenletorDefense	getDefenseData() {
		return getDefenseData( GetSkillLevel() );
	}

	private ZenletorDefense	getDefenseData( int skilllv ) {
		// Level 0 or a level beyond the array gives null.
		int	idx	= skilllv - 1;
		if( ( idx < 0 ) || ( idx >= zenletorDefenses.Length ) ) {
			return null;
		}

		return zenletorDefenses[ idx ];
	}

	/*
	 * 発動条件のチェック.
	 */
	private void checkZenletorDefense() {
		// The flag is set before the defense runs, so ExecZenletorDefense goes on to play the
		// defense skill.
		kamojoDefenseFlag	= true;
		ExecZenletorDefense( GetSkillLevel() );
	}

}
