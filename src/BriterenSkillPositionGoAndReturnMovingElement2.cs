/*
 * Drives a three-phase trip for the parent skill object: it eases from its position at setup to an
 * offset point, holds there for stopTime, then eases back to the start. SetupElement computes the
 * target and starts phase Move1. RunElement advances the current phase using Time.deltaTime and,
 * when enabled, sweeps each step against coins and items. The owning battle controller's collider
 * is switched off on the first run frame and switched back on by endMoving or when the return
 * finishes.
 */
using UnityEngine;

//
// スキルに対して位置の移動を行う(オブジェクト生成時位置から指定位置へ行って、開始地点へ戻る)
//

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillPositionGoAndReturnMovingElement2")]
public class BriterenSkillPositionGoAndReturnMovingElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// Phases run Move1, Stop, Move2, then None; None means no movement and no collider change.
	/// </summary>
	enum MovingMode
	{
		None,
		Move1,			// 移動１
		Stop,			// 停止
		Move2,			// 移動２
	}

	public bool isLocalPosition = true;	// 移動処理はローカル座標系か

	public Vector3 movingPosition;		// 移動位置
	public float movingInTime = 1.0f;		// 移動時間
	public float movingOutTime = 1.0f;		// 移動時間
	public float moveCurveSpeed = 2.0f;		// 移動の補間の乗算数値(大きいほど早くなる)

	public float stopTime = 1.0f;	// 停止時間

	public bool coinAndItemHitCheck = true;	// コインとアイテムに当たり判定を行うかどうか
	/// <summary>
	/// Used only as an on/off flag: a non-zero value means each movement step is swept for coins
	/// and items.
	/// </summary>
	int moveManualHitLayer;		// 手動移動時にあたり判定を行うレイヤー

	public bool useSkillScale = true;	// 移動場所にスケールを反映させるかどうか

	MovingMode nowMode;
	Vector3 startPosition;		// スキル開始位置
	Vector3 startMovePos;		// 動き始める位置
	Vector3 endMovePos;			// 動く終わる位置
	float startMoveTime;		// 開始からの時間
	float endMoveTime;			// 終了までの時間

	float moveCurve = 1.0f;		// 移動の補間の乗算数値

	// セットアップ時の処理
	public override void SetupElement()
	{
		if (recoveryFlag) {
			return;
		}
		if (onceFlag) {
			return;
		}
		if (parentSkillManagerScr == null) {
			return;
		}

		// スキルの初期パラメータを取る
		Transform myTran = parentSkillManagerScr.myTransform;
		startPosition = myTran.position;

		// 判定レイヤーの選択
		int checkLayer = 0;
		if (coinAndItemHitCheck) {
			checkLayer |= (1 << 23);	// CoinItem
		}

		// 移動場所の設定
		Vector3 movePosition = movingPosition;
		// With local coordinates, the offset is rotated by the skill transform's orientation.
		if (isLocalPosition)
		{
			// ローカル座標系
			movePosition = myTran.TransformDirection(movingPosition);
		}
		else
		{
			// ワールド座標系
		}

		// Xは0に戻す
		movePosition.x = 0.0f;

		// 移動時の大きさ
		if (useSkillScale) {
			float skillScale = parentSkillManagerScr.GetSkillScale();
			// Example: an offset of (0,2,0) with skill scale 1.5 becomes (0,3,0). X has already
			// been zeroed, so travel stays in the Y-Z plane.
			movePosition *= skillScale;
		}

		nowMode = MovingMode.Move1;
		startMovePos = startPosition;
		endMovePos = startMovePos + movePosition;
		startMoveTime = 0.0f;
		endMoveTime = movingInTime;
		moveCurve = moveCurveSpeed;

		moveManualHitLayer = checkLayer;
	}
	
	// アクション終了時の処理
	public override void StopElement()
	{
		endMoving();
	}
	
	// エレメント終了時の処理
	public override void EndElement()
	{
		endMoving();
	}

	// 移動を終了し、あたり判定をONに戻す
	void endMoving()
	{
		// Because the mode is set to None right after, the collider is restored at most once, even
		// when both StopElement and EndElement run.
		if (nowMode != MovingMode.None && parentBattleController != null) {
			parentBattleController.SetColliderHit(true);
		}
		nowMode = MovingMode.None;
	}

	// エレメント実行中の処理
	public override void RunElement ()
	{
		if (recoveryFlag) {
			return;
		}
		// Collider is turned off on the first run frame and turned back on after the return
		// move completes or when the element ends early.
		if (GetRunFrameCount() == 1 && parentBattleController != null) {
			// あたり判定をOFFにしておく
			parentBattleController.SetColliderHit(false);
		}
		
		if (GetEndFlag()) {
			endMoving();
		}

		if (nowMode == MovingMode.None) {
			return;
		}
		if (parentSkillManagerScr == null) {
			return;
		}
		Transform tran = parentSkillManagerScr.GetTransform();

		// スキルにかかるポーズ中の動きは止める
		if (parentSkillManagerScr.IsHitStop()) {
			return;
		}

		bool moveEnd = false;

		// 移動中
		if (nowMode == MovingMode.Move1 || nowMode == MovingMode.Move2) {
			moveEnd = move(tran);
		}

		// 停止中
		else if (nowMode == MovingMode.Stop) {
			moveEnd = stop(tran);
		}

		// モード終了時にモードを変更する
		if (moveEnd) {
			// Each phase change resets the timer. Stop starts and ends at the reached position,
			// and Move2 aims back at startPosition over movingOutTime.
			if (nowMode == MovingMode.Move1) {
				nowMode = MovingMode.Stop;
				startMovePos = tran.position;
				endMovePos = startMovePos;
				startMoveTime = 0.0f;
				endMoveTime = stopTime;
			} else if (nowMode == MovingMode.Stop) {
				nowMode = MovingMode.Move2;
				startMovePos = tran.position;
				endMovePos = startPosition;
				startMoveTime = 0.0f;
				endMoveTime = movingOutTime;
				moveCurve = moveCurveSpeed;
			} else if (nowMode == MovingMode.Move2) {
				nowMode = MovingMode.None;
				// あたり判定をONにしておく
				if (parentBattleController != null) {
					parentBattleController.SetColliderHit(true);
				}
			}
		}
	}

	// 停止状態(何もしない)
	bool stop(Transform tran) {
		startMoveTime = startMoveTime + Time.deltaTime;
		// The position is pinned again every frame during the hold.
		tran.position = endMovePos;

		// 移動時間が過ぎたら終了
		if (startMoveTime >= endMoveTime) {
			return true;
		}

		return false;
	}

	// 移動状態
	bool move(Transform tran) {
		startMoveTime = startMoveTime + Time.deltaTime;
		float percent = Mathf.Clamp01(startMoveTime / endMoveTime);
		// Ease-out: with moveCurve 2 at half time, percent is 1 - 0.5^2 = 0.75; a curve of 1 is
		// linear.
		percent = 1.0f - Mathf.Pow(1.0f - percent, moveCurve);
		Vector3 oldpos = tran.position;
		Vector3 newpos = startMovePos * (1.0f - percent) + endMovePos * percent;
		tran.position = newpos;

		// コインとアイテムと接触してるかどうか
		if (moveManualHitLayer != 0) {
			Vector3 dir = newpos - oldpos;

			// コインとアイテム
			hitCheckCoinAndItem(oldpos, dir);
		}

		// 移動時間が過ぎたら終了
		if (percent > 0.999f) {
			// The clamp makes sure percent reaches 1 once the time has passed, so the phase always
			// ends. With curve 2 it already ends after about 97% of the time, when (1 - t)^2 drops
			// below 0.001.
			return true;
		}

		return false;
	}

	// コインとアイテムと接触したか判定
	void hitCheckCoinAndItem(Vector3 origin, Vector3 direction) {
		NorvaLixController2 selfBtlCtrl = parentSkillManagerScr.GetBattleController();
		if (selfBtlCtrl == null) {
			return;
		}

		// The sweep radius is the controller's target radius, and the sweep runs from the previous
		// position to the new one.
		float myRadius = selfBtlCtrl.GetTargetRadius();

		Vector3 endpos = origin + direction;
		float radius = myRadius;

		NorvaLixManager.Instance.GeneralItemHit(origin, endpos, radius, selfBtlCtrl);	// アイテムの当たり判定を行う
	}
}
