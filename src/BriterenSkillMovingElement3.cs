/*
 * Starts a skill-driven move through the skill manager's SetMovingAnimation when the element runs.
 * The target is either a world value or a local offset that is rotated, scaled and folded onto the
 * Y-Z plane. In world mode, WorldOffset passes movingPosition straight through. Every other
 * WorldMoveMode treats it as an absolute point and keeps only the axes the mode names.
 * isRevivalCollider and enableEscapeCollider are passed along unchanged.
 */
using UnityEngine;




/// <summary>
/// スキル用移動エフェクト.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Move/BriterenSkillMovingElement3")]
public class BriterenSkillMovingElement3 : BriterenSkillBaseElement2 {

	/// <summary>ワールド座標モード.</summary>
	public enum WorldMoveMode {
		WorldOffset	= 0,
		WorldXYZ	= 1,
		WorldX		= 2,
		WorldY		= 3,
		WorldZ		= 4,
		WorldYZ		= 5,
	}


	public Vector3 movingPosition;							//!< 移動先ポジション.
	public bool isWorld				= false;				//!< true: ワールド座標.
	public WorldMoveMode worldMoveMode				= WorldMoveMode.WorldOffset;				//!< ワールド座標単一値モード.
	public bool isDisableCollider	= false;				//!< コリジョンを無効にする?
	public bool manualCoinAndItemHitCheck	= false;		//!< コイン判定を手動チェック.
	public bool isRevivalCollider	= true;					//!< 補完終了後にコリジョンを復帰させるか?
	
	[Header("めり込み脱出設定")]
	public bool enableEscapeCollider = false;				//!< めり込み先で脱出待機するか.
	public float hokanTime = 1f;			//!< 自動補間で到着に使う時間.
	public float moveCurveSpeed = 2f;		//!< 移動の補間用カーブ値.
	

	/// <summary>
	/// エフェクトの処理実行、開始時に1回だけ処理される.
	/// </summary>
	public override void RunElement() {
		if (recoveryFlag) {
			return;
		}
		
		if (parentSkill && parentSkillManagerScr) {
			int move_opt = 0;
			if (manualCoinAndItemHitCheck) {
				move_opt = 8388608;
			}
			
			if (isWorld) {
				if (worldMoveMode == WorldMoveMode.WorldOffset) {
					parentSkillManagerScr.SetMovingAnimation(movingPosition, true, hokanTime, moveCurveSpeed, isDisableCollider, move_opt, isRevivalCollider, enableEscapeCollider);
				} else {
					// Here movingPosition is an absolute point, turned into an offset from this
					// element's own position, not the manager's. For WorldY, a target of (0,10,5)
					// seen from (0,4,2) gives (0,6,3), then (0,6,0).
					Vector3 newpos = movingPosition - myTransform.position;
					// X survives only for WorldX and WorldXYZ. Y survives only for WorldY, WorldYZ
					// and WorldXYZ. Z survives only for WorldZ, WorldYZ and WorldXYZ.
					if (worldMoveMode != WorldMoveMode.WorldX && worldMoveMode != WorldMoveMode.WorldXYZ) {
						newpos.x = 0f;
					}
					if (worldMoveMode != WorldMoveMode.WorldY && worldMoveMode != WorldMoveMode.WorldYZ && worldMoveMode != WorldMoveMode.WorldXYZ) {
						newpos.y = 0f;
					}
					if (worldMoveMode != WorldMoveMode.WorldZ && worldMoveMode != WorldMoveMode.WorldYZ && worldMoveMode != WorldMoveMode.WorldXYZ) {
						newpos.z = 0f;
					}
					parentSkillManagerScr.SetMovingAnimation(newpos, true, hokanTime, moveCurveSpeed, isDisableCollider, move_opt, isRevivalCollider, enableEscapeCollider);
				}
			} else {
				// The horizontal length goes into Z with Z's sign, X is dropped and Y is kept.
				// With identity rotation and scale 1, (3,2,-4) becomes (0,2,-5).
				Vector3 newpos = parentSkillManagerScr.myTransform.rotation * movingPosition * parentSkillManagerScr.GetSkillScale();
				float oldy = newpos.y;
				newpos.y = 0f;
				float newz = newpos.magnitude;
				
				//Skill_ExBullet_Movingエレメント判定時にZ方向は残したいので処理を追加
				if ( 0 <= newpos.z ) {
					newpos.z = newz;
				} else {
					newpos.z = -newz;
				}
				
				newpos.y = oldy;
				newpos.x = 0f;
				parentSkillManagerScr.SetMovingAnimation(newpos, true, hokanTime, moveCurveSpeed,isDisableCollider, move_opt, isRevivalCollider, enableEscapeCollider);
			}
		}
	}
}
