/*
 * Moves the parent skill object in the Y-Z plane and lets it crawl over wall and ground surfaces,
 * one step per FixedUpdate. It starts in FreeMoving along its forward direction. When a ray along
 * the move direction hits the surface mask, it snaps to the hit point, turns to run along the
 * surface and switches to FitMoving. In FitMoving it keeps probing the surface and falls back to
 * FreeMoving once no probe hits. Every step is swept against characters; a hit switches to Attack,
 * which stops all further movement, and fires the hit attack skill. SetupElement must run first to
 * set the direction, masks and probe distance.
 */
using UnityEngine;
using System.Collections;
using System;
using GameDataEnums;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillPolygonFitMovingElement2")]
public class BriterenSkillPolygonFitMovingElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// None and Attack both leave the object where it is; only FreeMoving and FitMoving move it.
	/// </summary>
	public enum MovingMode
	{
		None,
		FreeMoving,
		FitMoving,
		Attack,
	}
	/// <summary>
	/// Axis of the 180-degree turn applied to the reverse rotation node.
	/// </summary>
	public enum ReverseAxis
	{
		X,
		Y,
		Z,
	}

	public string hitAttackSkillAssetName;	// 攻撃時に出すスキル
	public string fitMovingSkillAssetName;	// 移動時に出すスキル
	public float moveSpeed = 1.0f;		// 移動速度
	public float hitRadius = 1.0f;		// ヒット判定量
	public float fitMovingTime = 1.0f;	// 壁ずりモードでいる時間(0の時は無制限。親は勝手にいないからスキルには注意)
	public float fitMovingSkillIntervalTime = 0.1f;		// 壁ずり中のスキルの間隔

	public string reverseMovingRotationNodeName = "axis";	// 角度を反転させるノードの名前

	public ReverseAxis reverseAxis;	// 角度を反転させる時の角度軸

	float fitMovingSkillTime;	// 壁擦りスキルの時間

	MovingMode movingMode;			// モード
	/// <summary>
	/// Once a surface has been hit, this stays unit length in the Y-Z plane, because
	/// calcMoveDirection zeroes the normal's X and crosses it with the X axis.
	/// </summary>
	Vector3 moveDirection = Vector3.forward;	// 移動方向
	/// <summary>
	/// Set when the tangent chosen at first contact was negated, so that later tangents in
	/// FitMoving are negated the same way and the direction of travel stays constant.
	/// </summary>
	bool reverseMove;				// 今の移動を反転させて動いているか
	/// <summary>
	/// Normal of the last surface touched; hitCheck rotates it to get its probe directions.
	/// </summary>
	Vector3 collisionVector = Vector3.up;
	int hitLayerMask;				// 判定を行うレイヤー
	int charaLayerMask;				// キャラにあたる時のレイヤー
	float testDistance = 1.0f;		// テストする距離

	/// <summary>
	/// True when the starting forward has negative Z; it sets the starting parity that decides
	/// whether the reverse rotation node is turned.
	/// </summary>
	bool startLeftDirection;	// 開始時の左右方向

	float fitMovingRunningTime;	// 壁ずり時間計測
	

	// デバッグ用セットアップ
	void OnDrawGizmosSelected()
	{
		// 前方向に赤い線を描画する
		Gizmos.color = Color.red;

		// Editor aid: a 30-unit red ray along the object's forward.
		Vector3 dir = transform.TransformDirection(Vector3.forward) * 30.0f;
		Gizmos.DrawRay(transform.position, dir);
	}

    // アセットバンドルを取得する
    public override void GetAssetBundles(ArrayList abnames)
	{
		abnames.Add(hitAttackSkillAssetName);
		abnames.Add(fitMovingSkillAssetName);
	}

	// セットアップ時の処理
	public override void SetupElement()
	{
		if (recoveryFlag) {
			return;
		}
		if (onceFlag) {
			return;
		}

		// 初期パラメータ設定
		movingMode = MovingMode.FreeMoving;
		moveDirection = myTransform.forward;	// 移動方向は前方固定からスタートする
		reverseMove = false;
		fitMovingSkillTime = 0.0f;
		fitMovingRunningTime = 0.0f;

		hitLayerMask = 1<<14 | 1<<0;		// NearWall + Ground
		// Probe reach scales with speed: moveSpeed 5 gives 0.5.
		testDistance = moveSpeed * 0.1f; 

		// The character mask depends on the owning object's layer: layers 31 and 15 share one
		// mask, layer 30 gets another, and every other layer gets the third.
		int myLayer = parentSkillManagerScr.GetGameObject().layer;
		if (myLayer == 31 || myLayer == 15) {
			charaLayerMask = 1<<30 | 1<<28;		// Friend + レイヤー28
		}
		else if (myLayer == 30) {
			charaLayerMask = 1<<31 | 1<<28;		// InverseEnemy + レイヤー28
		} else {
			charaLayerMask = 1<<31 | 1<<30;		// InverseEnemy + Friend
		}

		// 大きさを反映させる
		hitRadius *= parentSkillManagerScr.GetSkillScale();

		// 向きの設定確認のためにどっち向きか記憶しておく
		startLeftDirection = moveDirection.z < 0.0f;
	}
	
	// アクション終了時の処理
	public override void StopElement()
	{
		movingMode = MovingMode.None;
	}
	
	// エレメント終了時の処理
	public override void EndElement()
	{
		movingMode = MovingMode.None;
	}
		
	// エレメント実行中の処理
	void FixedUpdate()
	{
		if (recoveryFlag) {
			return;
		}
		// Once the end flag is set, movement stops in this step and all later ones.
		if (GetEndFlag()) {
			movingMode = MovingMode.None;
		}

		switch (movingMode) {
		case MovingMode.None:
			break;

		case MovingMode.FreeMoving:
		case MovingMode.FitMoving:
			if (parentSkillManagerScr) {
				// スキルにかかるポーズ中の動きは止める
				if (parentSkillManagerScr.IsHitStop()) {
					break;
				}

				Transform tran = parentSkillManagerScr.GetTransform();
				if (tran) {
					if (movingMode == MovingMode.FreeMoving) {
						freeMove(tran);
					} else {
						fitMove(tran);
					}
				}
			}

			break;

		case MovingMode.Attack:
			break;
		}
	}

	// 自由行動
	void freeMove(Transform t) {
		Vector3 pos = t.position;
		float moveDist = moveSpeed * Time.fixedDeltaTime;
		Vector3 newpos;
		RaycastHit hitInfo;
		// The ray reaches exactly one step ahead, so a surface closer than moveSpeed *
		// fixedDeltaTime stops the object on it in this step.
		if (GoePhysics.RaycastNoTrigger(pos, moveDirection, out hitInfo, moveSpeed * Time.fixedDeltaTime, hitLayerMask)) {
			newpos = hitInfo.point;
			calcMoveDirection(ref hitInfo);
			movingMode = MovingMode.FitMoving;
			fitMovingSkillTime = 0.0f;
			fitMovingRunningTime = 0.0f;
			// Entering FitMoving restarts both timers and fires the fit-moving skill at once.
			goFitMovingSkill();
		} else {
			newpos = pos + moveDirection * moveDist;
		}
		// 移動と当たり判定
		moveAndHitCheck(t, newpos);
	}

	// ぶつかった場合の移動方向を計算しなおす
	void calcMoveDirection(ref RaycastHit hitInfo) {
		// ヒットした面の法線で移動方向に垂直な方向を求める
		Vector3 normal = hitInfo.normal;
		// Dropping X keeps the new direction in the Y-Z plane. Example: a ground normal (0,1,0)
		// gives Cross(right, up) = (0,0,1); a wall with normal (0,0,-1) gives (0,1,0), so the
		// object climbs; a wall with normal (0,0,1) gives (0,-1,0).
		normal.x = 0.0f;
		normal.Normalize();
		
		// 今の移動方向を取っておいて外積方向を求める
		Vector3 oldMoveDirection = moveDirection;
		moveDirection = Vector3.Cross(Vector3.right, normal);
		moveDirection.Normalize();

		// 自由移動モードの場合
		if (movingMode == MovingMode.FreeMoving) {
			// 元の方向の設定に移動方向が合致しているか確認しておく
			// 前に向きなおった場合はスタートと逆向きに動いているはずなのでその場合は反転させる命令を出す
			bool flippedDirection = false;
			// flippedDirection starts from the starting side and toggles on each negation, and the
			// node is turned only when it ends up true. For example, starting toward -Z with no
			// negation turns it, and so does starting toward +Z with one negation.
			if (startLeftDirection) {
				flippedDirection = true;		// 今で左向きなので右向きになってる可能性あり
			}

			reverseMove = false;
			// If the new tangent reverses the sign of Z compared with the previous direction, it
			// is negated so horizontal travel keeps its sense; the 0.01 margin ignores nearly
			// vertical tangents.
			if (oldMoveDirection.z > 0.0f && moveDirection.z < -0.01f
			 || oldMoveDirection.z < 0.00f && moveDirection.z > 0.01f
			 ) {
				moveDirection = -moveDirection;
				reverseMove = true;
				flippedDirection = !flippedDirection;
			}

			// 天井から落ちてきた場合は180も反転させる
			else if (moveDirection.y < -0.999f) {
				// A tangent pointing almost straight down (Y below -0.999) is negated so it points
				// up.
				moveDirection = -moveDirection;
				reverseMove = true;
				flippedDirection = !flippedDirection;
			}

			// 反転させる指示があるのにさらに向きが反転してる場合は180度反転させる指示
			if (flippedDirection && string.IsNullOrEmpty(reverseMovingRotationNodeName) == false) {
				setReverseRotationAxis();
			}
		}

		// 張り付きモード時に移動方向が反対だった場合は反転
		else if (movingMode == MovingMode.FitMoving && reverseMove) {
			// In FitMoving no parity check is made; the tangent is negated only if the first
			// contact negated it.
			moveDirection = -moveDirection;
		}
		// The stored normal is the one with X zeroed.
		collisionVector = normal;
	}

	// ぶつかってる間は当たった方向を向いて左右で再度やりなおし
	void fitMove(Transform t) {
		Vector3 pos = t.position;
		float moveDist = moveSpeed * Time.fixedDeltaTime;
		Vector3 newpos = pos + moveDirection * moveDist;

		// 張り付きモードスキルの継続時間を反映させる
		if (fitMovingTime > 0.01f) {
			// The timer runs only when fitMovingTime is above 0.01. For example, 1.0 with a 0.02
			// fixed step ends the parent skill on the 50th step, before that step's move.
			fitMovingRunningTime += Time.fixedDeltaTime;
			if (fitMovingRunningTime >= fitMovingTime) {
				parentSkill.EndSkill();
				return;
			}
		}
		RaycastHit hitInfo;
		if (GoePhysics.RaycastNoTrigger(pos, moveDirection, out hitInfo, moveDist, hitLayerMask)) {
			// 当たった場合移動先を止める
			float dot = Vector3.Dot(moveDirection, hitInfo.normal);
			// Only a surface faced head-on (dot below -0.008) stops the step; grazing hits are
			// left to the probes below.
			if (dot < -0.008f) {
				newpos = hitInfo.point;
				calcMoveDirection(ref hitInfo);
				moveAndHitCheck(t, newpos);
				return;
			}
		}

		// 普通に張り付きモードで移動させる
		if (hitCheck(ref newpos, 0.0f)
		 || hitCheck(ref newpos, 28.0f)
		 || hitCheck(ref newpos, 56.0f)
		 || hitCheck(ref newpos, 85.0f)
		 || hitCheck(ref newpos, -28.0f)
		 || hitCheck(ref newpos, -56.0f)
		 || hitCheck(ref newpos, -85.0f)
		) {
			// 当たっていれば張り付きモードを続ける
		} else {
			// 当たってなかったら自由移動に戻る
			movingMode = MovingMode.FreeMoving;
		}

		// 移動と当たり判定
		moveAndHitCheck(t, newpos);

		// The fit-moving skill repeats every fitMovingSkillIntervalTime while contact holds; with
		// 0.1 and a 0.02 step it fires on every fifth step.
		if (movingMode == MovingMode.FitMoving) {
			// 壁ずり中のスキルの間隔
			fitMovingSkillTime += Time.fixedDeltaTime;
			if (fitMovingSkillTime >= fitMovingSkillIntervalTime) {
				goFitMovingSkill();
				fitMovingSkillTime = 0.0f;
			}
		}
	}

	// 角度を反転させる指示
	void setReverseRotationAxis() {
		BriterenAvatar aScr = parentSkillManagerScr.GetAvatar();
		if (aScr) {
			Transform tar = aScr.GetNode(reverseMovingRotationNodeName);
			if (tar) {
				Quaternion rot = new Quaternion();
				switch (reverseAxis) {
				case ReverseAxis.X:
					rot = Quaternion.AngleAxis(180.0f, Vector3.right);
					break;
				case ReverseAxis.Y:
					rot = Quaternion.AngleAxis(180.0f, Vector3.up);
					break;
				case ReverseAxis.Z:
					rot = Quaternion.AngleAxis(180.0f, Vector3.forward);
					break;
				}
				// The turn is multiplied onto the current local rotation, so two calls bring the
				// node back to where it started.
				tar.localRotation = tar.localRotation * rot;
			}
		}
	}

	// 当たれば張り付きのために回転させる
	bool hitCheck(ref Vector3 newpos, float angle) {
		// fitMove probes at 0, 28, 56, 85, -28, -56 and -85 degrees around the X axis from
		// collisionVector, in that order, and stops at the first hit. That hit moves newpos onto
		// the surface and updates the direction and normal.
		Quaternion q = Quaternion.AngleAxis(angle, Vector3.right);
		Vector3 vec = q * collisionVector;
		// Starts 0.2 units out from the surface and casts back toward it, so a point slightly
		// inside still registers. The ray covers those 0.2 units and then testDistance past the
		// surface.
		Vector3 testpos = newpos + vec * 0.2f;
		RaycastHit hitInfo;
		if (GoePhysics.RaycastNoTrigger(testpos, -vec, out hitInfo, testDistance + 0.2f, hitLayerMask)) {
			newpos = hitInfo.point;
			calcMoveDirection(ref hitInfo);
			return true;
		}
		return false;
	}

	// 移動と当たり判定
	void moveAndHitCheck(Transform t, Vector3 newpos) {
		Vector3 pos = t.position;

		// 新しい座標に移動(沿面判定がいる)
		Vector3 hitVector = newpos - pos;
		// The sweep covers the whole step from the current position to newpos, so a character
		// anywhere along it is caught.
		float hitDist = hitVector.magnitude;
		hitVector.Normalize();

		bool hitChara = false;
		// キャラにスフィアキャストした判定を取る
		RaycastHit hitInfo;
		// Triggers are ignored; the mask chosen in SetupElement decides which characters count.
		if (Physics.SphereCast(pos, hitRadius, hitVector, out hitInfo, hitDist, charaLayerMask, QueryTriggerInteraction.Ignore)) {
			hitChara = true;

			// 攻撃状態に変更
			movingMode = MovingMode.Attack;

		}

		// コインとアイテムの判定を行う
		hitCheckCoinAndItem(pos, hitVector, hitDist);

		// Coins and items are checked along the same segment before the position is written.
		t.position = newpos;

		// 当たった場合ポジションを設定してから攻撃を出す
		if (hitChara && string.IsNullOrEmpty(hitAttackSkillAssetName) == false) {
			if (parentSkillManagerScr) {
				NorvaLixController2 btlCtrl = parentSkillManagerScr.GetBattleController();
				if (btlCtrl) {
					// スキルの攻撃力を取得する
					float atkPower = btlCtrl.GetAtkPower();
					// With onceFlag set, a hit still stops movement, but no attack skill is fired.
					if (onceFlag == false) {
						parentSkill.ownerDestroyAtTheEnd = false;	// スキルの親から削除されても消滅するように
						parentSkillManagerScr.ExecMainAssetPoolSkill(GetTopOwnerID(), parentSkillManagerScr.GetID(), hitAttackSkillAssetName, atkPower, btlCtrl.GetAtkAttribute(), btlCtrl.GetAtkCriticalPower(), btlCtrl.GetAtkHitRitu(), 0);
					}
				}
			}
		}
	}

	// コインとアイテムの判定を行う
	void hitCheckCoinAndItem(Vector3 origin, Vector3 direction, float distance)
	{
		NorvaLixController2 bc = parentSkillManagerScr.GetBattleController();
		if (bc == null) {
			return;
		}

		Vector3 endpos = origin + direction * distance;
		float radius = hitRadius;
		// The item sweep uses the scaled hitRadius, the same radius as the character sweep.
		NorvaLixManager.Instance.GeneralItemHit(origin, endpos, radius, bc);
	}

	// 移動時に出す攻撃のスキルを出す
	void goFitMovingSkill() {
		if (parentSkillManagerScr && string.IsNullOrEmpty(fitMovingSkillAssetName) == false) {
			Vector3 pos = parentSkillManagerScr.GetTransform().position;
			// Nothing is fired when the fit-moving skill name is empty.
			parentSkillManagerScr.ExecParallelAssetPoolSkill(fitMovingSkillAssetName);
		}
	}
}
