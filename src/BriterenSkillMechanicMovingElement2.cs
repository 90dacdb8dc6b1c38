/*
 * Moves the parent character vertically toward its enemy target, holds it there, then returns it
 * to where it started, stepping frame by frame from RunElement. SetupElement records the start
 * position, keeps only the Y offset to the target, turns colliders off and enters Move1.
 * RunElement then steps through Move1, Stop and Move2, each with its own timer, and skips frames
 * under hit stop. Colliders come back on after Move2, or when releaseMoving cuts the move short.
 * If coinAndItemHitCheck is set, each frame's movement is checked for item pickups.
 */
using UnityEngine;

/**
 * スキル要素：力学的な移動処理.
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillMechanicMovingElement2")]
public class BriterenSkillMechanicMovingElement2 : BriterenSkillBaseElement2{

	public float movingInTime = 1.0f;
	public float movingOutTime = 1.0f;
	public float moveCurveSpeed = 2.0f;
	public float stopTime = 1.0f;
	public bool coinAndItemHitCheck = true;
	/// <summary>
	/// Exponent of the ease in move; copied from moveCurveSpeed at the start of each moving phase.
	/// </summary>
	private float moveCurve = 1.0f;
	
	private MovingMode nowMode = MovingMode.None;
	
	private Vector3 startPosition;
	private Vector3 startMovePos;
	private Vector3 endMovePos;
	private float startMoveTime;
	private float endMoveTime;
	/// <summary>
	/// A nonzero value turns on the per-frame item check in move.
	/// </summary>
	private int moveManualHitLayer;

	private enum MovingMode{
		None = 0,
		Move1,
		Stop,
        Move2
	}


	/**
	 * 要素の開始処理
	 */
	public override void SetupElement(){
		
		if( recoveryFlag == true){
			return;
		}

		// 基底のコールは行わない
		if( onceFlag == true){
			return;
		}
		if( parentSkillManagerScr == null){
			return;
		}
		
		// 自身の現在値
		Transform tran = parentSkillManagerScr.myTransform;
		startPosition = tran.position;	// 保存

		NorvaLixController2 bc = parentBattleController;
		if( bc == null){
			return;
		}
		// Without an enemy target nothing starts, and nowMode stays None, so RunElement does
		// nothing.
		if( bc.CheckEnemyTarget() == false){
			return;
		}
		
		// ターゲットの位置をターゲットする
		Vector3 targetPos = bc.GetEnemyTargetPoint();
		float targetRadius = bc.GetEnemyTargetRadius();
		
		// 敵が探索ボックス内に入っているかチェック
		BriterenPlayerBattleController2 bcpc = bc as BriterenPlayerBattleController2;
		if( bcpc){
			// For a player controller, a target outside its search box is replaced by the start,
			// which gives a zero-length move that still runs its timers.
			if( bcpc.CheckSearchBox( targetPos, targetRadius) == false){
				// 範囲外なので行かない
				targetPos = startPosition;
			}
		}
		
		// 進行方向
		Vector3 moveDir = targetPos - startPosition;
		
		// Ｙ移動だけ残す
		moveDir.x = 0.0f;
		// Only the Y offset survives; for example, start (0,1,0) and target (3,4,5) give an end
		// point of (0,4,0).
		moveDir.z = 0.0f;
		
		
		// 判定指定
		int hitLayer = 0;
		if( coinAndItemHitCheck == true){
			hitLayer = 1 << 23;
		}

		// 移動開始
		nowMode = MovingMode.Move1;
		startMovePos = startPosition;
		endMovePos = startMovePos + moveDir;
		startMoveTime = 0.0f;
		endMoveTime = movingInTime;
		moveCurve = moveCurveSpeed;
		moveManualHitLayer = hitLayer;
		
		// Colliders stay off until Move2 finishes or the move is stopped or ended early.
		bc.SetColliderHit(false);
	}

	
	/**
	 * 要素を停止させる
	 */
	public override void StopElement(){

		releaseMoving();
	}
	
	/**
	 * 要素を終了させる
	 */
	public override void EndElement(){
		
		releaseMoving();
	}

	
	/////////////////////////////////////////////////////////////
	// 更新
	////////////////////////////////////////////////////////////
	/**
	 * 要素の内容を実行する
	 */
	public override void RunElement(){

		if( recoveryFlag == true){
			return;
		}

		// 自動で停止させるようにしておく
		if( GetEndFlag() == true){
			// Releasing before the mode check stops the move on the same frame the base reports
			// its end.
			releaseMoving();
		}
		if( nowMode == MovingMode.None){
			return;
		}
		
		if( parentSkillManagerScr == null){
			return;
		}
		Transform tran = parentSkillManagerScr.GetTransform();
		
		// Hit stop freezes the timers as well as the position, because the timers advance only
		// inside move and stop.
		if( parentSkillManagerScr.IsHitStop() == true){
			// ヒットストップ中は更新しない
			return;
		}
		
		bool bMovingEnd = false;
		if( nowMode == MovingMode.Move1 || nowMode == MovingMode.Move2){
			
			bMovingEnd = move( tran);
			
		}else if( nowMode == MovingMode.Stop){
			
			bMovingEnd = stop( tran);
		}
		
		// Each finished phase sets up the next from the current position: Stop holds for stopTime,
		// Move2 returns to startPosition over movingOutTime, and the end of Move2 turns colliders
		// back on.
		if( bMovingEnd == true){
			if( nowMode == MovingMode.Move1){
				nowMode = MovingMode.Stop;
				startMovePos = tran.position;
				endMovePos = startMovePos;
				startMoveTime = 0.0f;
				endMoveTime = stopTime;
				
			}else if( nowMode == MovingMode.Stop){
				nowMode = MovingMode.Move2;
				startMovePos = tran.position;
				endMovePos = startPosition;
				startMoveTime = 0.0f;
				endMoveTime = movingOutTime;
				moveCurve = moveCurveSpeed;
				
			}else if( nowMode == MovingMode.Move2){
				nowMode = MovingMode.None;
				parentBattleController.SetColliderHit(true);
			}
		}
	}

	
	// 移動中なら判定を戻して停止する
	private void releaseMoving()
	{
		// Colliders are restored only when a move was in progress, so calling this with nothing
		// running leaves them as they are.
		if( nowMode != MovingMode.None){
			parentBattleController.SetColliderHit(true);
		}
		nowMode = MovingMode.None;
	}
	
	//モードstop
	private bool stop( Transform tran)
	{
		// 移動が完了するまで位置補正
		startMoveTime += Time.deltaTime;

		// Sets the transform to the held position on every frame of the hold.
		tran.position = endMovePos;
		
		// 移動した時間
		if( startMoveTime >= endMoveTime){
			// 移動時間が完了したら終了
			return true;
		}
		
		return false;
	}
	
	
	//モードmove
	private bool move( Transform tran)
	{
		// 移動が完了するまで位置補正
		startMoveTime += Time.deltaTime;
		
		// 正規化した距離
		float endMove = Mathf.Clamp01(startMoveTime / endMoveTime);
		// Ease-out of 1 - (1 - t)^moveCurve; with moveCurve 2 and t 0.5 the progress is 0.75.
		endMove = 1.0f - Mathf.Pow(1.0f - endMove, moveCurve);
		
		// 移動
		Vector3 oldPos = tran.position;
		Vector3 newPos = startMovePos * (1.0f - endMove) + endMovePos * endMove;
		tran.position = newPos;
		
		if( moveManualHitLayer != 0){
			// 移動量
			Vector3 moveVel = newPos - oldPos;
			hitCheckCoinAndItem(oldPos, moveVel);
		}
		
		// 漸近値によってフラグを変更する
		if( endMove > 0.999f){
			// With moveCurve 2, progress passes 0.999 once t exceeds about 0.97 of the phase time.
			return true;
		}
		
		return false;
	}


	/**
	 * 移動ベクトル上にあるアイテムを収集する
	 */
	private void hitCheckCoinAndItem(Vector3 origin, Vector3 dir){
		NorvaLixController2 bc = parentSkillManagerScr.GetBattleController();
		if( bc == null){
			return;
		}
		
		float radius = bc.GetTargetRadius();
		
		// Checks the segment from the previous position to the new one, using the controller's own
		// target radius.
		Vector3 targetPos = origin + dir;
		float useRadius = radius;

		NorvaLixManager.Instance.GeneralItemHit( origin, targetPos, useRadius, bc);
	}
}
