/*
 * Moves the owning battle controller through a list of straight segments in the Y-Z plane and runs
 * movingSkillName at the start of each one. RunElement starts a sequence unless one is running.
 * StartMove turns off collider hits, the out-of-area check and gravity. The ExecMove coroutine
 * then runs ExecMoveOnce for each MoveInfo in array order. EndMove restores those settings and the
 * facing recorded at start. It runs after the last segment, on StopElement, and on destroy while
 * moving.
 */
using UnityEngine;
using System.Collections;


using System.Collections.Generic;

public class BriterenSkillMultiMovingElement : BriterenSkillBaseElement2 {

	/// <summary>
	/// The facing when the move started; EndMove turns the controller back to this side.
	/// </summary>
	private bool isRightDirStart = false;			// 移動開始時に向いた向きで動く.

	public string movingSkillName = string.Empty;		//!< 移動スキルの名前.

	public MoveInfo[] moveInfoArray = new MoveInfo[1];	//!< 移動情報の配列.

	[SerializeField]
	private bool hideGizmo = false;	//!< 完走でギズモ非表示.
	[SerializeField]
	private bool leftGizmo = false;	//!< 左向き用ギズモ表示.

	private bool isMoving = false;

	/// <summary>ムーブのパラメータ格納クラス.</summary>
	[System.Serializable]
	public class MoveInfo {
		public Vector3 startPosition = Vector3.zero;			//!< 移動開始位置.
		public float	dirAngle = 0f;							//!< 移動の向き.
		public float	length = 0f;								//!< 移動距離.
		public float	duration = 0f;							//!< 移動にかける時間.
		
		[HideInInspector]
		public Vector3	moveDirection = Vector3.zero;			//!< 移動の向き.

		/// <summary>
		/// The angle is in degrees in the Y-Z plane: 0 points along +Z and 90 along +Y. Facing left
		/// mirrors Z. Start (0,0,0), angle 30 and length 2 give about (0,1,1.73) facing right and
		/// (0,1,-1.73) facing left. The call also overwrites moveDirection.
		/// </summary>
		public Vector3 GetDestinationPos(Vector3 startPos, bool isRight) {
			float rad = this.dirAngle * Mathf.Deg2Rad;
			moveDirection.y = Mathf.Sin(rad);
			moveDirection.z = Mathf.Cos(rad);
			
			Vector3 dir = moveDirection;
			if (!isRight) {	//左向き.
				dir = Vector3.Reflect(dir, Vector3.forward);
			}

			Vector3 res = startPos + dir * length;
			return res;
		}
	}

	public override void GetAssetBundles(ArrayList abnames) {
		base.GetAssetBundles(abnames);
		abnames.Add(movingSkillName);
	}
	
	void OnDrawGizmos() {
	}
	
	// 移動経路のギズモ表示.
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void DrawMovingLineGizmos() {
		if (hideGizmo == true) {
			return;
		}

		if (Application.isPlaying) {
			if (isMoving) {
				if (!isRightDirStart) {
					leftGizmo = true;
				}
			}
		}

		// Each segment is drawn from the element's world position plus its startPosition, with Z
		// mirrored for the left-facing view.
		Vector3 targetPosition = this.myTransform.localPosition;

		for (int i = 0; i < this.moveInfoArray.Length; i++) {
			MoveInfo info = this.moveInfoArray[i];

			if (info == null) {
				continue;
			}
			
			// 始点位置取得.
			Vector3	startPos = info.startPosition;

			if (this.leftGizmo == true) {
				startPos.z *= -1f;
			}

			targetPosition = this.myTransform.position + startPos;

			// 角度を向きに変換.
			float rad = info.dirAngle * Mathf.Deg2Rad;
			info.moveDirection.y = Mathf.Sin(rad);
			info.moveDirection.z = Mathf.Cos(rad);

			Vector3 dir = info.moveDirection;

			// 左右に対応させるフラグ?での分岐.
			if (this.leftGizmo == true) {
				dir = Vector3.Reflect(dir, Vector3.forward);
			}

			// 目標位置を設定.
			Vector3 endPosition15Vector = targetPosition + (dir * info.length);

			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(targetPosition, endPosition15Vector);
			Gizmos.DrawSphere(endPosition15Vector, 0.5f);

			Gizmos.color = Color.cyan;
			Gizmos.DrawSphere(targetPosition, 0.5f);

			targetPosition = endPosition15Vector;
		}
	}

	public override void RunElement() {
		//すでに開始している
		if (recoveryFlag)
			return;

		//すでに移動中
		if (onceFlag)
			return;

		//移動中
		if (isMoving)
			return;

		StartMove();
	}

	// 移動開始.
	private void StartMove() {
		isMoving = true;

		//自分自身の当たり判定を無くす
		parentBattleController.SetColliderHit(false);

		//自分自身の位置が外に出ても移動させる
		parentBattleController.disableOutCheck = true;

		//重力を無効
		parentBattleController.myRigidbody.useGravity = false;

		//右に向いているか
		isRightDirStart = parentBattleController.CheckRightDirection();

		// Both coroutines are started by name, which is what lets StopMove stop them with
		// StopCoroutine by name.
		StartCoroutine("ExecMove");
	}

	// 移動実行処理.
	private IEnumerator ExecMove() {
		for (int i = 0; i < this.moveInfoArray.Length; i++) {
			yield return StartCoroutine("ExecMoveOnce", this.moveInfoArray[i]);
		}

		EndMove();
	}

	// 移動を1回実行.
	private IEnumerator ExecMoveOnce(MoveInfo info) {
		if (info == null) {
			yield break;
		}

		var bc = parentBattleController;
		if (bc == null) {
			yield break;
		}

		// Facing is read again for each step. The start point is the element's current position
		// plus startPosition, with Z mirrored when facing left.
		bool isRightDir = bc.CheckRightDirection();
		Vector3 fromPos	= myTransform.position;
		if (isRightDir) {
			fromPos += info.startPosition;
		} else {
			Vector3 pos	= info.startPosition;
			pos.z *= -1f;
			fromPos += pos;
		}
		Vector3 toPos	= info.GetDestinationPos(fromPos, isRightDir);
		
		
		// The controller is placed at the start, turned toward the end and direction-locked for
		// the step's duration before the move skill runs.
		bc.transform.position = fromPos;
		bc.myTransform.LookAt(toPos);
		bc.SetDirLock(info.duration);
		parentBattleController.GoDirectSkill(this.movingSkillName, false, false);

		// 移動時間算出.
		float lastTime = info.duration;

		// A zero or negative duration skips the loop and leaves the controller at the start point.
		while (lastTime > 0f) {
			// During hit stop lastTime is not reduced, so the step pauses rather than shortens.
			if (bc.mySkillManager.IsHitStop()) {
				yield return new WaitForEndOfFrame();
				continue;
			}

			// 進行度.
			float progress = (info.duration - lastTime) / info.duration;

			// Progress is elapsed time over duration: a duration of 1 with 0.25 left places the
			// controller 0.75 of the way from fromPos to toPos.
			Vector3 newPos = Vector3.Lerp(fromPos, toPos, progress);

			// X座標は動かさない.
			newPos.x = 0f;

			// ムーブ.
			bc.myTransform.position = newPos;

			lastTime -= Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}
	}

	// スキル終了時の処理.
	private void EndMove() {
		isMoving = false;

		//自分自身の位置チェックを有効
		parentBattleController.disableOutCheck = false;

		//重力を有効
		parentBattleController.myRigidbody.useGravity = true;

		// Collider hits and facing are restored only while the controller is still running. The
		// out-of-area check and gravity are restored either way.
		if (parentBattleController.IsRunning()) {
			parentBattleController.SetColliderHit(true);
			if (isRightDirStart) {
				parentBattleController.FixedRightTransform();
			} else {
				parentBattleController.FixedLeftTransform();
			}
		}
	}

	public override void StopElement() {
		base.StopElement();

		// EndMove runs even when no move was started, so stopping also turns gravity and the
		// out-of-area check back on.
		StopMove();
	}

	private void StopMove() {
		StopCoroutine("ExecMove");
		StopCoroutine("ExecMoveOnce");

		EndMove();
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		if (isMoving) {
			StopMove();
		}
	}
}
