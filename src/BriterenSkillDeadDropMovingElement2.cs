/*
 * Moves the skill manager's transform from its current position to a random point on a circle
 * around a target offset, easing out over keepTime and adding a decaying sine wobble along z.
 * SetupElement records the start and target and sets moveFlag; FixedUpdate advances the motion on
 * each physics step; StopElement and EndElement clear the flag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// インスタンスが画面外からポコっとここ座標へ出てくる演出 決め打ち、作りこみの関係上編集無し.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDeadDropMovingElement2")]

public class BriterenSkillDeadDropMovingElement2 : BriterenSkillBaseElement2 {
	
	/// <summary>
	/// 移動ターゲット位置.
	/// </summary>
	public Vector3 moveTargetPosition = new Vector3(0, 7f, 0);

	/// <summary>
	/// 移動ターゲットを中心にした球の半径.
	/// </summary>
	public float moveTargetRadiuse = 3;
	
	/// <summary>
	/// sin波の効果をかけるどうか.
	/// </summary>
	public float moveSinZ = 1;

	/// <summary>
	/// sin波のスタート方向.
	/// </summary>
	private float moveSinDirection = 1f;
	/// <summary>
	/// Sine sweep, in degrees, over the whole move; SetupElement draws a new value between 360 and
	/// 540.
	/// </summary>
	private float moveSinPower = 360f;

	/// <summary>
	/// 出現回数（sin波の方向を交互に変える用）.
	/// </summary>
	private static int popCount = 0;

	/// <summary>
	/// 移動終点.
	/// </summary>
	private Vector3 targetPos;

	/// <summary>
	/// 移動始点.
	/// </summary>
	private Vector3 startPos;

	/// <summary>
	/// 移動に掛ける時間.
	/// </summary>
	private float moveEndTime;

	/// <summary>
	/// 現在の移動時間.
	/// </summary>
	private float moveNowTime;

	/// <summary>
	/// 移動を行っているかのフラグ.
	/// </summary>
	private bool moveFlag;

	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.green;
		Vector3 localTargetMovingPosi = transform.TransformPoint(moveTargetPosition);

		Gizmos.DrawWireSphere(localTargetMovingPosi, moveTargetRadiuse);
	}

	//! アセットバンドル名収集
	public override void GetAssetBundles(ArrayList abnames) {
		
		// 何もせず.
	}

	//! セットアップ
	public override void SetupElement() {

		// リカバリーで始めているエレメントなら何もしません
		if(recoveryFlag == true) {
			
			return;
		}

		// 既に実行されているなら何もしません
		if(onceFlag == true) {
			
			return;
		}
		
		startPos = parentSkillManagerScr.GetTransform().position;
		Vector3 localTargetMovingPosi = transform.TransformPoint(moveTargetPosition);

		// When the start lies outside the stage, the target is rebuilt on the line from the player
		// area to the enemy area at the start's z, then the offset is added and x is forced to 0.
		if(NorvaLixManager.Instance.CheckStageOut(startPos)){
			// X軸修正入れないと実装場所がズレるので変える
			GoeStage2 tStageScr = NorvaLixManager.Instance.GetStageScr();
			Vector3 tPlayerPos = tStageScr.playerAreaObject.transform.position;
			Vector3 tEnemyPos = tStageScr.enemyAreaObject.transform.position;

			Vector3 tDirection = tEnemyPos - tPlayerPos;

			// The start's fraction of the player-to-enemy distance in z: player z 0, enemy z 10
			// and start z 4 give 0.4.
			float tLate = (startPos.z - tPlayerPos.z)/(tEnemyPos.z - tPlayerPos.z);
			localTargetMovingPosi = tPlayerPos + (tDirection * tLate);
			localTargetMovingPosi += moveTargetPosition;

			localTargetMovingPosi.x = 0;
		}


		// 最終目的地指定
		Quaternion rot = Quaternion.AngleAxis(Random.Range(-180f, 180f), Vector3.right);  
		// Rotating up about the x axis keeps the offset in the y-z plane, so the target lies on a
		// circle of radius moveTargetRadiuse, not anywhere on the gizmo sphere.
		Vector3 radiusMovingPosVec = rot * Vector3.up;
		radiusMovingPosVec *= moveTargetRadiuse;

		targetPos = localTargetMovingPosi + radiusMovingPosVec;

		moveSinPower = Random.Range(360f, 540f);

		// 静的変数でカウントして交互に変える
		if(popCount % 2 == 0) 
		{
			moveSinDirection = 1f;
		} 
		else 
		{
			moveSinDirection = -1f;
		}
		// popCount is static, so the wobble direction alternates across all instances of this
		// element.
		popCount++;

		// 移動に掛かる時間
		moveEndTime = keepTime;
		
		// 移動関連初期化
		moveNowTime = 0;
		
		// 移動を有効に
		moveFlag = true;

	}

	//! ストップ
	public override void StopElement() {
		
		// 移動を止める
		moveFlag = false;
	}

	//! エンドエレメント
	public override void EndElement() {

		// 移動を止める
		moveFlag = false;
	}

	//! 実行
	private void FixedUpdate() {
		
		// リカバリーで始めているエレメントなら何もしません
		if(recoveryFlag == true) {
			
			return;
		}
		
		// 終了したなら何もしません
		if(GetEndFlag() == true) {
			
			return;
		}
		
		// 移動フラグが立っていたら
		if(moveFlag == true) {
			
			// 時間経過
			moveNowTime += Time.fixedDeltaTime;
			
			// 次の移動ポジションの座標を算出
			float t = Mathf.Clamp01(moveNowTime/moveEndTime);

			// さらにイージング
			float easeT = 1-Mathf.Pow(1-t, 2);
			
			// Ease-out: t 0.5 gives easeT 0.75, so three quarters of the distance is covered at
			// half the time.
			Vector3 pos = Vector3.Lerp (startPos, targetPos, easeT);

			// この時点でのサインカーブを求める
			
			// 移動にかかる時間をパラメータとし、かかる時間の分だけパラメータを増加させる
			// それをsin関数に渡すことによって、きれいなサインカーブを得ることができる
			// あとは色んな計算で値を調整
			float parameter = Mathf.Sin(0.01745329f * t * moveSinPower);
			
			// 計算したsin波の値分だけランダム移動
			float height = parameter * moveSinZ * (1-t) * moveSinDirection ;

			// 座標を加算
			pos.z += height;
			
			// 座標を渡してあげる
			parentSkillManagerScr.GetTransform().position = pos;
			
			// 移動終了
			if(moveNowTime >= moveEndTime) {
				
				// On the last step t is 1, so easeT is 1 and the wobble term (1-t) is 0, which
				// leaves the transform exactly at targetPos.
				moveFlag = false;
			}
		}
	}
}
