/*
 * Flies the skill manager's transform forward along its facing in the YZ plane, turning toward an
 * aim point each frame until a random travel distance is used up, then ends the parent skill and
 * can launch a follow-up skill. SetupElement must run first: it records the start position and
 * owner skill scale, takes the aim point from the parent bullet controller, and rolls the turn
 * rate and travel limit. RunElement then calls moveHoming each frame, which advances speed-curve
 * time, turns via updateHoming, moves and adds to the travelled distance. The mode goes from
 * Homing to HomingEnd once the element passes the aim point, after which it flies straight.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillHomingMoveElement2")]
public class BriterenSkillHomingMoveElement2 : BriterenSkillBaseElement2 {

	//===============================================================
	// Element共通
	//===============================================================

	private enum MovingMode {
		None,
		Homing,
		HomingBrake,
		HomingEnd,
	};

	public bool targetRealtimeHorming;		// ターゲットをリアルタイムで追従するかどうか
	/// <summary>
	/// Maximum pitch in degrees, either way, applied to the aim vector in setupTarget; zero or less
	/// skips the offset.
	/// </summary>
	public float targetRandomAngle = 25f;	// ターゲットのランダムずらしオフセット

	public bool homingUpward;		// なめらかホーミング
	/// <summary>
	/// Bounds of the turn rate rolled once per setup and used as degrees per second in
	/// RotateTowards; a negative roll is clamped to zero, which disables turning.
	/// </summary>
	public float homingPowerMin = 1f;		// ホーミングを決定する値
	public float homingPowerMax = 2f;

	public AnimationCurve moveSpeedCurve;	// 速度Curve
	public float moveSpeedScale = 1f;	// 速度Curve倍率
	/// <summary>
	/// Seconds over which moveSpeedCurve is sampled from 0 to 1; after that the curve's value at 1
	/// is held.
	/// </summary>
	public float moveSpeedMaxTime = 2f;	// 速度Curveの最大時間

	/// <summary>
	/// Bounds of the travel distance rolled per setup and multiplied by the owner's skill scale; a
	/// roll of 25 with scale 2 gives endMoveLength 50.
	/// </summary>
	public float lifeMoveMinLength = 20f;		// 一度決めてからの動く時間
	public float lifeMoveMaxLength = 30f;
	public string lifeEndSkillAssetName;	// 動く時間の上限寿命に到達したらこのスキルを呼ぶ

	private int targetID;			// ターゲット取得ID
	private Vector3 targetPosition;

	private MovingMode nowMode;		// 現在のモード
	private Vector3 startPosition;	// 開始位置

	/// <summary>
	/// Position at setup, paired with the aim point to detect when the element has passed it.
	/// </summary>
	private Vector3 startMovePos;

	private float nowMoveTime;		// 繰り返し移動が始まってからの時間
	private float nowMoveSpeed;		// 現在の移動スピードの速さ

	private float moveHomingPower;	// ホーミングを決定する値

	private float parentScl = 1f;	// スキルマネージャのスケール
	private float endMoveLength;			// 繰り返し移動における動く長さの決めた値
	private float moveLength;				// 繰り返し移動における動く長さ
	private NorvaLixController2 ownerbc;		// 打った人（スキルTopOwner）
	private Transform ownert;				// 打った人（スキルTopOwner）のTransform

	//===============================================================
	// ゲーム用制御コード
	//===============================================================

	// アセットバンドルシートにセットする用のハンドル
	public override void GetAssetBundles(ArrayList abnames) {
		abnames.Add(lifeEndSkillAssetName);
	}

	// このスキルにかかる前に呼ばれるスキル初期化ハンドル
	public override void SetupElement() {
		// Skipped while recovering or when onceFlag is set, so the previous run's state is kept.
		if (recoveryFlag) return;
		if (onceFlag) return;

		if (parentSkillManagerScr == null) return;

		Transform mytran = parentSkillManagerScr.myTransform;

		// 設定情報
		startPosition = mytran.position;
		ownerbc = getOwnerBattleController();
		if (ownerbc) {
			ownert = ownerbc.GetTransform();
			parentScl = ownerbc.GetSkillManager().GetSkillScale();
		}
		// 狙う相手情報
		setupTarget();

		// ホーミングから始める
		nowMode = MovingMode.Homing;
		startMovePos = startPosition;

		// ホーミング情報
		nowMoveTime = 0f;
		moveHomingPower = Mathf.Max(UnityEngine.Random.Range(homingPowerMin, homingPowerMax), 0f);

		// 生きている間に移動する情報
		nowMoveSpeed = 0f;
		moveLength = 0f;
		endMoveLength = Mathf.Max(UnityEngine.Random.Range(lifeMoveMinLength, lifeMoveMaxLength), 0f) * parentScl;

	}

	// スキル停止ハンドル
	public override void StopElement() {
		nowMode = MovingMode.None;
	}

	// スキル終了ハンドル
	public override void EndElement() {
		nowMode = MovingMode.None;
	}

	// スキル実行中毎フレーム呼ばれる
	public override void RunElement() {
		if (recoveryFlag) return;	// リカバリー実行中は動かない
		// An ended skill drops to None so no further movement or life-end check happens.
		if (this.GetEndFlag()) {
			nowMode = MovingMode.None;
		}

		if (nowMode == MovingMode.None) return;

		if (parentSkillManagerScr == null) return;

		// ホーミング移動ハンドル
		Transform mytran = parentSkillManagerScr.GetTransform();

		// ヒットストップ中はおやすみ
		if (parentSkillManagerScr.IsHitStop()) {
			return;
		}

		// HommingCurveに従い前に進む
		if (nowMode == MovingMode.Homing || nowMode == MovingMode.HomingBrake || nowMode == MovingMode.HomingEnd) {
			moveHoming(mytran);

			// ライフ移動値が設定値になれば、ライフ切れ。スキルを終了する。
			if (moveLength >= endMoveLength) {
				nowMode = MovingMode.None;
				goLifeEndSkill();
			}
		}
	}

	// ターゲット設定
	private void setupTarget() {
		// ターゲット取得
		BriterenBulletBattleController2 bulletbc = parentBattleController as BriterenBulletBattleController2;
		if (bulletbc) {
			// 狙う相手の位置
			targetID = bulletbc.GetEnemyTargetID();
			// 射撃開始位置と敵位置
			Vector3 startpos = bulletbc.GetHomingStartPosition();
			Vector3 endpos = bulletbc.GetHomingTargetPosition();
			// オフセット上下
			if (targetRandomAngle > 0f) {
				// オフセット値
				Vector3 rndvec = (endpos - startpos);
				rndvec.x = 0f;		// 左右は無い
				Quaternion rndqrn = Quaternion.Euler(UnityEngine.Random.Range(-targetRandomAngle, targetRandomAngle), 0f, 0);
		
				endpos += rndqrn * rndvec;
			}
			targetPosition = endpos;
		} else {
			// Without a bullet controller there is no target; zeroing both life lengths makes
			// endMoveLength zero in SetupElement.
			targetID = 0;
			targetPosition = Vector3.zero;
			lifeMoveMinLength = 0;
			lifeMoveMaxLength = 0;
		}
	}

	// スキル持ち主のバトルコントローラーを手に入れる
	private NorvaLixController2 getOwnerBattleController() {
		if (parentBattleController) {
			return parentBattleController.GetParentBattleController();
		}
		return null;
	}

	// ホーミング移動
	private void moveHoming(Transform tran) {

		// ホーミングがターゲットを追跡
		nowMoveTime += Time.deltaTime;
		// Real-time tracking replaces the aim point with the enemy's current target point,
		// flattened to x = 0; if the enemy is not found the last aim point is kept.
		if (targetRealtimeHorming) {
			if (targetID != 0) {
				NorvaLixController2 enemybc = GoeSkillPoolManager.Instance.GetBattleController(targetID);
				if (enemybc) {
					targetPosition = enemybc.GetTargetPoint();
					targetPosition.x = 0f;
				}
			}
		}

		// 移動スピード計算
		float ct = Mathf.Clamp01(nowMoveTime / moveSpeedMaxTime);
		nowMoveSpeed = moveSpeedCurve.Evaluate(ct) * moveSpeedScale;

		Vector3 startpos = tran.position;

		// ホーミング計算
		updateHoming(tran);

		// 前に向かって移動
		Vector3 mv = tran.forward * nowMoveSpeed * Time.deltaTime;
		// Movement stays in the YZ plane, and the distance added below is that of the flattened
		// step.
		mv.x = 0;
		Vector3 nowpos = startpos + mv;
		tran.position = nowpos;

		// 移動距離
		moveLength += mv.magnitude;

		// ブレーキ判定（ホーミング終了判定）
		if (nowMode == MovingMode.Homing) {
			// An angle of 135 degrees or more between start-minus-target and now-minus-target
			// means the element has gone past the target, so homing stops.
			Vector3 startToTargetPosVec = (startMovePos - targetPosition);
			Vector3 nowTargetPosVec = (nowpos - targetPosition);
			float betweenAngle = Vector3.Angle(startToTargetPosVec, nowTargetPosVec);

			if ((180f - betweenAngle) <= 45f) {	// → 45度になるとやめる
				nowMode = MovingMode.HomingEnd;
			}
		}
	}

	// ホーミング計算
	private void updateHoming(Transform tran) {
		// なめらかホーミング
		if (nowMode == MovingMode.HomingEnd) {
			// Zeroing the power skips all turning for the rest of the run.
			moveHomingPower = 0f;
		}

		if (moveHomingPower > 0f) {
			// これから向かうターゲット位置
			Vector3 targetBaseVecter = targetPosition - tran.position;
			targetBaseVecter.x = 0f;

			// Upward mode acts only while the facing's Z and the target's Z point opposite ways;
			// it turns over the top and is switched off once they agree.
			if (homingUpward) {
				targetBaseVecter.Normalize();
				// 現在向かっている方向
				Vector3 nowVector = tran.forward;
				nowVector.x = 0f;
				
				// 方向がちがったら上方向へずらす
				if (nowVector.z * targetBaseVecter.z < 0) {
					// 逆
					{
						Quaternion ownerrot = tran.rotation;
						Vector3 myfw = tran.TransformPoint(0, 0, 1);

						// World X as the up hint keeps roll fixed while turning in the YZ plane;
						// each step is at most moveHomingPower * deltaTime degrees.
						Quaternion someQ = Quaternion.LookRotation(targetBaseVecter, Vector3.right);
						tran.rotation = Quaternion.RotateTowards(tran.rotation, someQ, (moveHomingPower * Time.deltaTime));

						Vector3 myfw2 = tran.TransformPoint(0, 0, 1);
						
						// If that turn lowered the point one unit ahead, it is discarded and the
						// original rotation is pitched by the same clamped step instead, its sign
						// chosen by the target's Z, so the turn goes upward.
						if (myfw2.y < myfw.y) {
							float overAngle = Vector3.Angle(tran.forward, targetBaseVecter);
							overAngle = Mathf.Clamp(overAngle, 0f, moveHomingPower * Time.deltaTime);
							if (targetBaseVecter.z < 0) {
								overAngle = - overAngle;	// Zプラスを下にする
							}
							Quaternion angQ = Quaternion.Euler(overAngle, 0, 0);

							tran.rotation = angQ * ownerrot;	// 逆の向きに行く
							
							// 無理して終わる
							nowVector = tran.forward;
							nowVector.x = 0f;
							if (nowVector.z * targetBaseVecter.z >= 0) {
								homingUpward = false;
							}
						}
					}
				} else {
					homingUpward = false;

					Quaternion someQ = Quaternion.LookRotation(targetBaseVecter, Vector3.right);
					tran.rotation = Quaternion.RotateTowards(tran.rotation, someQ, (moveHomingPower * Time.deltaTime));
				}

			} else {
				Quaternion someQ = Quaternion.LookRotation(targetBaseVecter, Vector3.right);
				tran.rotation = Quaternion.RotateTowards(tran.rotation, someQ, (moveHomingPower * Time.deltaTime));
			}
		}
	}

	// ライフ切れスキルを呼ぶ
	public void goLifeEndSkill() {
		NorvaLixController2 ownerbc = GetBattleController();
		if (ownerbc) {
			BriterenSkillManager2 mgr = parentSkillManagerScr;
			// Runs only when a battle controller is found; the follow-up uses the manager taken
			// before ending the skill and the owner's attack power, attribute, critical power and
			// hit rate.
			parentSkill.EndSkill();

			if (!string.IsNullOrEmpty(lifeEndSkillAssetName) && mgr) {
				var atkpower   = ownerbc.GetAtkPower();
				mgr.ExecMainAssetPoolSkill(GetTopOwnerID(), mgr.GetID(), lifeEndSkillAssetName, atkpower, ownerbc.GetAtkAttribute(), ownerbc.GetAtkCriticalPower(), ownerbc.GetAtkHitRitu(), 0);
			}
		}
	}

}
