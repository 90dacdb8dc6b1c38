/*
 * Sets the parent skill's rotation to identity or a half turn about Y, chosen by
 * skillDirectionMode, and in several modes also fixes the top owner's left or right facing. Target
 * mode compares the owner's and target's Z, optionally aiming at the target's nearest weak point.
 * Nothing runs while recoveryFlag is set or when there is no top owner.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillCharacterDirectionElement")]
public class GoeSkillCharacterDirectionElement : BriterenSkillBaseElement2
{
	/// <summary>
	/// スキルの起動方向.
	/// </summary>
	public GoeSkill2.SkillDirectionMode skillDirectionMode;

	/// <summary>
	/// 弱点を狙う（Mode=Targetのみ）
	/// </summary>
	[HeaderAttribute("弱点を狙う（Mode=Targetのみ）")]
	[SerializeField]
	private bool aimTargetWeakPoint;

	/// <summary>
	/// 弱点を狙うのを無効化する敵のIDリスト.
	/// </summary>
	[SerializeField]
	private List<int> invalidWeakPointEnemyIDList = new List<int>(){
		8040, 8041, 8042, 8043,
		8540, 8541,
		108040, 108041, 108042, 108043,
		167040, 167042,
		622040, 622041, 622043, 622044
	};

	/// <summary>
	/// エディタ用初期設定.
	/// </summary>
	protected override void editorSetup()
	{
		// The same value that GetPriority returns.
		priority = 70;
	}

	/// <summary>
	/// エレメントの優先度.
	/// </summary>
	public override int GetPriority()
	{
		return 70;
	}

	/// <summary>
	/// エレメントの実行.
	/// </summary>
	public override void RunElement()
	{
		if( recoveryFlag ) {
			return;
		}

		NorvaLixController2 tbc = GetTopOwnerBattleController();
		if( tbc == null ) {
			return;
		}

		Transform tf = parentSkill.myTransform;
		// Modes not handled below keep the current rotation.
		Quaternion rot = tf.rotation;

		if( skillDirectionMode == GoeSkill2.SkillDirectionMode.HorizonLR ) {
			Vector3 dir = tf.forward;
			if( tbc != null ) {
				dir = tbc.myTransform.forward;
			}
			// A Z of exactly 0 counts as facing right and gives identity.
			if( dir.z >= 0.0f ) {
				rot = Quaternion.identity;
			} else {
				// (0, 1, 0, 0) is a 180 degree turn about the Y axis.
				rot = new Quaternion( 0.0f, 1.0f, 0.0f, 0.0f );
			}
		} else if( skillDirectionMode == GoeSkill2.SkillDirectionMode.SkillLR_OwnerLR ) {
			// Here the skill's own forward picks the facing, not the owner's.
			if( tf.forward.z >= 0.0f ) {
				rot = Quaternion.identity;
			} else {
				rot = new Quaternion( 0.0f, 1.0f, 0.0f, 0.0f );
			}
			if( tbc != null ) {
				tbc.FixedLeftRightTransform();
			}
		} else if( skillDirectionMode == GoeSkill2.SkillDirectionMode.SkillL_OwnerL ) {
			rot = new Quaternion( 0.0f, 1.0f, 0.0f, 0.0f );
			if( tbc != null ) {
				tbc.FixedLeftTransform();
			}
		} else if( skillDirectionMode == GoeSkill2.SkillDirectionMode.SkillR_OwnerR ) {
			rot = Quaternion.identity;
			if( tbc != null ) {
				tbc.FixedRightTransform();
			}
		} else if( skillDirectionMode == GoeSkill2.SkillDirectionMode.Target && tbc != null ) {
			bool right = false;
			Vector3 ownerPoint = tbc.GetTargetPoint();
			Vector3 targetPoint = tbc.GetEnemyTargetPoint();

			// 弱点を狙う.
			if (aimTargetWeakPoint) {
				int targetID = tbc.GetEnemyTargetID();
				NorvaLixController2 targetBC = GoeSkillPoolManager.Instance.GetBattleController(targetID);
				// The weak point nearest the owner replaces the target point only for enemy
				// controllers that are not in the exclusion list.
				if (targetBC != null && IsAimWeakPoint(targetBC)) {
					BriterenAvatarWeakPoint targerWeakPoint = targetBC.myAvatar.GetNearWeakPoint(ownerPoint);
					if (targerWeakPoint != null) {
						targetPoint = targerWeakPoint.GetPosition();
					}
				}
			}

			// Equal Z counts as left; an owner at Z 2 and a target at Z 5 give right.
			right = ownerPoint.z < targetPoint.z;
			if( right ) {
				tbc.FixedRightTransform();
				rot = Quaternion.identity;
			} else {
				tbc.FixedLeftTransform();
				rot = new Quaternion( 0.0f, 1.0f, 0.0f, 0.0f );
			}
		}

		tf.rotation = rot;
	}

	/// <summary>
	/// 弱点を狙うキャラクターかどうか.
	/// </summary>
	private bool IsAimWeakPoint(NorvaLixController2 tbc) {
		if (tbc == null) {
			return false;
		}

		GoeEnemyBattleController2 ebc = tbc as GoeEnemyBattleController2;
		if (ebc == null) {
			return false;	// 敵でない.
		}

		// popEnemyID is checked against invalidWeakPointEnemyIDList, which can be edited in the
		// inspector.
		if (invalidWeakPointEnemyIDList.Contains(ebc.popEnemyID)) {
			return false;	// 対象外IDリストに含まれている.
		}

		return true;
	}
}
