/*
 * Starts a skill-driven move when the element runs, handing a target to the skill manager's
 * SetMovingAnimation, which then drives the move. In world mode movingPosition is passed as given.
 * Otherwise it is first turned by the manager's rotation, scaled by the skill scale and folded
 * onto the Y-Z plane. StopElement clears the manager's moving flag only when stopAtDead is set.
 */
using UnityEngine;




/// <summary>
/// スキル用移動エフェクト.
/// スキルマネージャが実行中はずっと実行される.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillMovingElement2")]
public class BriterenSkillMovingElement2 : BriterenSkillBaseElement2 {

	/// <summary>移動の補間用カーブ定数.</summary>
	private const float moveCurveSpeed = 2f;
	
	
	public Vector3 movingPosition;			//!< 移動先ポジション.
	public bool isWorld = false;				//!< true: ワールド座標.
	[SerializeField]
	protected bool stopAtDead = false;			//!< true: 死亡時に処理停止.
	public float hokanTime = 1f;			//!< 自動補間で到着に使う時間.
	public bool isDisableCollider = false;			//!< コリジョンを無効にする?
	public bool manualCoinAndItemHitCheck = false;		//!< コイン判定を手動チェック.
	
	[Header("めり込み脱出設定")]
	public bool enableEscapeCollider = false;		//!< めり込み先で脱出待機するか.
	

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
				// The option value handed to SetMovingAnimation is 8388608 when
				// manualCoinAndItemHitCheck is on, and 0 otherwise.
				move_opt = 8388608;
			}
			
			if (isWorld) {
				parentSkillManagerScr.SetMovingAnimation(movingPosition, true, hokanTime, moveCurveSpeed, isDisableCollider, move_opt, true, enableEscapeCollider);
			} else {
				// The horizontal length moves into Z with Z's sign, X is dropped and Y is kept.
				// With identity rotation and scale 1, (3,2,4) becomes (0,2,5), (3,2,-4) becomes
				// (0,2,-5), and (3,0,0) becomes (0,0,3).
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
				parentSkillManagerScr.SetMovingAnimation(newpos, true, hokanTime, moveCurveSpeed,isDisableCollider, move_opt, true, enableEscapeCollider);
			}
			// 特に何もせず、SkillManagerに任せる.
		}
	}

	/// <summary>
	/// エフェクトの処理停止、終了時に1回だけ処理される.
	/// </summary>
	public override void StopElement() {
		base.StopElement();
		if (stopAtDead) {
			parentSkillManagerScr.StopMovingAnimationFlagOnly();
		}
	}

}
