/*
 * Moves the parent battle character to a landing point found by a search, along a jump arc or a
 * straight drop, and plays a skill at each stage of the move. RunElement calls GoLandingMove.
 * GoLandingMove asks NorvaLixManager for a landing position, then either plays the failure skill
 * or starts the MoveLandPosition and WatchHitStopStatus coroutines. MoveLandPosition turns off
 * gravity and collider hits and drives Y with iTween value tweens, whose UpdatePositionY callback
 * also moves Z. The rise tween's completion calls StartFall, and the fall tween's completion calls
 * NotifyMoveEndY, which finishes with EndMove. The shared moveState field orders these steps, lets
 * the hit-stop watcher pause and resume the tweens, and is set to End by EndMove to stop the
 * polling loops.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 着地移動要素.
/// </summary>
public class BriterenSkillLandingMoveElement : BriterenSkillBaseElement2 {

	/*------------------------------------------------------------------------------------*/
	// メンバ変数
	/*------------------------------------------------------------------------------------*/

	enum MoveState : int{
		/// <summary>
		/// Starting state: GoLandingMove proceeds only from here, and OnDrawGizmos and
		/// GetJumpTopPosition treat it as not started.
		/// </summary>
		None,
		Ready,
		Moving,
		Jump,
		Fall,
		/// <summary>
		/// Set by WatchHitStopStatus while hit stop holds the tweens; the state before it is
		/// restored when hit stop ends.
		/// </summary>
		Pause,
		/// <summary>
		/// Final state: EndMove returns early once it is set, and the watcher and WaitForMoveEnd
		/// loops leave on it.
		/// </summary>
		End,
	}

	[Header("着地設定")]
	public Vector3 landingSearchPos = new Vector3( 0.0f, 5.0f, -20.0f);
	public float landingSearchHeight = 100.0f;	// 着地する高さによって決まるので、マップの一番高い場所になるようにしておくとよし
	public Vector2 landingSearchWidth = new Vector2( -7.0f, 3.0f);	// 着地範囲
	/// <summary>
	/// When true, GoLandingMove skips the IsRunning check, so the move is attempted even when the
	/// parent controller is not running.
	/// </summary>
	public bool runAtDead = false;	// インスタンス生成と同時に着地をするか
	public bool hitEnemyAndGimmick = false;	// 敵とも着地判定をするか
	public float colliderHeight = 0.7f;
	
	[Header("移動設定")]
	public float jumpHeight = 5.0f;	// ジャンプする高さ
	public float moveWaitTime = 0.0f;	// 移動を開始するまでの時間
	public float moveTime = 0.75f;	// 移動時間
	/// <summary>
	/// Subtracted from the fall time to schedule WaitAndLandingSkill; with a fall time of 0.375 and
	/// -0.2 the wait is 0.375 + 0.2 = 0.575 seconds.
	/// </summary>
	public float landingStartTime = -0.2f;	// 着地予約開始の時間　-1でマイナス1秒前。五段ぐらいだからとりあえず-0.2
	/// <summary>
	/// When true, MoveLandPosition overwrites both ease types based on the shape of the move, and
	/// StartFall scales the fall time.
	/// </summary>
	[HideInInspector] public bool autoAdjust = true;	// 上昇か降下かで勝手に補正踏む
	[HideInInspector] public iTween.EaseType moveEaseUP = iTween.EaseType.easeOutCirc;
	[HideInInspector] public iTween.EaseType moveEaseDown = iTween.EaseType.easeInCirc;
	/// <summary>
	/// Either this or autoAdjust turns on the height ratio in StartFall, which can lengthen the
	/// fall up to moveTime.
	/// </summary>
	[HideInInspector] public bool limitFallSpeed = true;	// 落下が一定時間を過ぎると小さすぎて見えないので補正かける

	[Header("着地失敗時のスキル")]
	[SerializeField] string landingFailedSkillName = string.Empty;
	
	[SerializeField] string moveStartSkillName;		// 着地移動前に再生するスキル
	[SerializeField] string movingSkillName;		// 着地移動中に再生するスキル
	[SerializeField] string landingSkillName;		// 着地を再生するスキル
	/// <summary>
	/// Read by WaitForMoveEnd, which keeps pushing parentSkill.endTime later by 0.1 until the move
	/// reaches End.
	/// </summary>
	public bool extendSkilEndTime = false;	// 移動終了までスキルの終了時間を延長する
	/// <summary>
	/// Shared guard between NotifyMoveEndY and WaitAndLandingSkill: whichever runs first plays the
	/// landing skill and sets it, and the other then skips it.
	/// </summary>
	private bool doneLandingSkill = false;
	
	// 移動用
	private Vector3 startPos = Vector3.zero;
	/// <summary>
	/// Top of the arc, and the start of the fall's Z interpolation in UpdatePositionY; drawn as a
	/// green gizmo when not at the origin.
	/// </summary>
	private Vector3 jumpTopPos = Vector3.zero;
	/// <summary>
	/// Written by CalcLandingPosition; the target of the fall tween and of the final X snap in
	/// EndMove.
	/// </summary>
	private Vector3 landPos = Vector3.zero;
	
	/// <summary>
	/// Cached iTween component whose Percentage drives Z in UpdatePositionY; StartFall clears it so
	/// the next update looks the component up again.
	/// </summary>
	iTween jumpTween;
	MoveState moveState = MoveState.None;
	bool moveEndZ;	// 移動端確認
	bool moveEndY;




	/*------------------------------------------------------------------------------------*/
	// 初期化関連
	/*------------------------------------------------------------------------------------*/

	/**
	 * アセットバンドルの設定を行う.
	 */
	public override void GetAssetBundles( System.Collections.ArrayList abnames ){
		// Adds the names of all four skills this element can play, on top of whatever the base
		// adds.
		base.GetAssetBundles( abnames );
		
		abnames.Add( moveStartSkillName);
		abnames.Add( movingSkillName);
		abnames.Add( landingSkillName);
		abnames.Add( landingFailedSkillName);
	}
	
	// デバックGUI
	void OnDrawGizmos(){
		// Gizmos are drawn only while a move is under way.
		if( moveState == MoveState.None || moveState == MoveState.End){
			return;
		}

		// A zero jumpTopPos means no apex has been computed yet, so only the red landing sphere is
		// drawn.
		if( Vector3.Distance( jumpTopPos, Vector3.zero) > 0.0f){
			Gizmos.color = Color.green;
			Gizmos.DrawSphere( jumpTopPos, 1.0f);
		}
		Gizmos.color = Color.red;
		Gizmos.DrawSphere( landPos, 1.0f);
	}

	/**
	 * 要素の内容を実行する
	 */
	public override void RunElement(){
		base.RunElement();
		
		// Either base-class flag stops the move from being started.
		if( onceFlag == true){
			return;
		}
		if( recoveryFlag == true){
			return;
		}

		// GoLandingMove guards itself with moveState, so running the element repeatedly starts at
		// most one move.
		GoLandingMove();
	}
	
	/**
	 * 着地タイプ移動.
	 */
	void GoLandingMove(){
		if( moveState != MoveState.None){
			return;
		}
		// Set before any early return, so a skipped or failed attempt is not retried on later
		// RunElement calls.
		moveState = MoveState.Ready;	// 二度読み対策
		
		if( parentBattleController == null){
			return;
		}
		// Unless runAtDead is set, a controller that is not running gets no move.
		if( runAtDead == false){
			if( parentBattleController.IsRunning() == false){
				// 起動中じゃなきゃ生成しない
				return;
			}
		}
		
		Vector3 startSearch = landingSearchPos;

		// The out argument of the search below overwrites this value either way.
		landPos = parentBattleController.myTransform.position;

		// Returns false when no landing point is found; the failure skill then plays instead of
		// the move.
		bool hitLand = NorvaLixManager.Instance.CalcLandingPosition( parentBattleController.mySkillManager, colliderHeight, startSearch,
		                                                             landingSearchWidth.x, landingSearchWidth.y, hitEnemyAndGimmick, landingSearchHeight, out landPos,
			                                                         true, true, 0.866f, true);

		if( hitLand == false){
			// 着地出来る地点がなかったので終了
			FailedLanding();
			return;
		}

		// 移動開始前にスキルを再生させる
		parentBattleController.GoDirectSkill( moveStartSkillName, false, false);

		// 移動開始
		StartCoroutine("MoveLandPosition");
		
		// ヒットストップの挙動監視開始
		StartCoroutine("WatchHitStopStatus");
	}
	
	/// <summary>
	/// Plays the failure skill and leaves moveState at Ready, so no coroutine starts and gravity
	/// and colliders are not touched.
	/// </summary>
	void FailedLanding(){
		Debug.Log("landing failed..");

		parentBattleController.GoDirectSkill( landingFailedSkillName, false, false);
	}
	
	
	/**
	 * 着地位置にむかってスキルを移動させる
	 */
	IEnumerator MoveLandPosition(){
		// 移動開始時間チェック
		if( moveWaitTime > 0.0f){
			// WaitTime does not count frames under hit stop, so the delay is moveWaitTime seconds
			// of time outside hit stop.
			yield return StartCoroutine(WaitTime(moveWaitTime));
		}

		// 移動開始せそう
		parentBattleController.GoDirectSkill( movingSkillName, false, false);

		// From here the hit-stop watcher can pause the move.
		moveState = MoveState.Moving;
		
		// とりあえずバトルキャラが接触しないように無理矢理やる
		parentBattleController.myRigidbody.useGravity = false;
		if( parentBattleController.myRigidbody.isKinematic == false){
			// これやると例外吐く
			parentBattleController.myRigidbody.velocity = Vector3.zero;
			parentBattleController.myRigidbody.angularVelocity = Vector3.zero;
		}
		
		// Collider hits stay off until EndMove turns them back on for a running controller.
		parentBattleController.SetColliderHit(false);

		// 開始位置保存
		startPos = parentBattleController.myTransform.position;

		// 最高到達点を取得
		jumpTopPos = GetJumpTopPosition();
		
		// 高さと横移動距離を取得
		float width = Mathf.Abs(startPos.z - landPos.z);
		float height = Mathf.Abs(startPos.y - landPos.y);
		
		// 自動ease補正が必要な場合は補正しておく
		if( autoAdjust == true){
			// width is the Z distance and height the Y distance; a mostly horizontal move gets
			// Circ eases and a mostly vertical one gets Sine eases.
			if( width > height){
				moveEaseUP = iTween.EaseType.easeOutCirc;
				moveEaseDown = iTween.EaseType.easeInCirc;
			}else{
				moveEaseUP = iTween.EaseType.easeOutSine;
				moveEaseDown = iTween.EaseType.easeInSine;
			}
		}
		
		// Zero or negative jumpHeight means no rise tween: the apex becomes the current position
		// and StartFall runs at once.
		if( jumpHeight <= 0.0f){

			// 直線的に移動後、地面に落ちる
			jumpTopPos = parentBattleController.myTransform.position;

			moveTime *= 2.0f;	// 直線かつreverseで往復なので倍

			StartFall();

		}else{
			// 放物線
			float topY = jumpHeight;
			// The apex Y is jumpHeight above the higher end; for example, start Y 2, land Y 6 and
			// jumpHeight 5 give topY 11.
			if( startPos.y > landPos.y){
				topY += startPos.y;
			}else{
				topY += landPos.y;
			}
			
			// The rise takes half of moveTime, sets Y through UpdatePositionY on each step, and
			// calls StartFall when done.
			Hashtable configY = iTween.Hash( "from", startPos.y,
			                                "to", topY,
			                                "time", moveTime * 0.5f,
			                                "easetype", moveEaseUP,
			                                "onupdate", "UpdatePositionY",
			                                "oncomplete", "StartFall");
			iTween.ValueTo( base.gameObject, configY);

			// UpdatePositionY reads this state to choose the rise segment for Z.
			moveState = MoveState.Jump;
		}

		// One frame later WaitForMoveEnd starts, and it extends the parent skill only if
		// extendSkilEndTime is set.
		yield return new WaitForEndOfFrame();
		StartCoroutine( "WaitForMoveEnd");
	}

	/**
	 * 下降開始
	 */
	public void StartFall(){
		// Reached from the rise tween's oncomplete or directly on the straight path.
		jumpTween = null;

		// 移動倍率を取得
		float ratio = 1.0f;
		if( autoAdjust == true || limitFallSpeed == true){
			float height = jumpTopPos.y - landPos.y;
			// ratio compares the drop from the apex with twice jumpHeight; for example, apex 11,
			// land 2 and jumpHeight 5 give 9 / 10 = 0.9, so the fall keeps half of moveTime.
			ratio = height / (jumpHeight * 2.0f);
		}

		float endTime = moveTime * 0.5f;
		// Only a drop of more than four times jumpHeight lengthens the fall; for example, ratio 3
		// with moveTime 0.75 gives 1.125, which is capped to 0.75.
		if( ratio > 2.0f){
			// 2倍以上なら倍率をくわえて最大moveTimeまで
			endTime = moveTime * (ratio * 0.5f);	// moveEADDownのスピードは２倍速いので、０．５かける
			endTime = Mathf.Min( endTime, moveTime);
		}

		// The fall starts from the current Y rather than jumpTopPos.y, and its completion calls
		// NotifyMoveEndY.
		Hashtable configY = iTween.Hash( "from", parentBattleController.myTransform.position.y,
		                                "to", landPos.y,
		                                "time", endTime,
		                                "easetype", moveEaseDown,
		                                "onupdate", "UpdatePositionY",
		                                "oncomplete", "NotifyMoveEndY");
		iTween.ValueTo( myGameObject, configY);
		
		// Started by name so that StopElement can stop it with StopCoroutine.
		StartCoroutine( "WaitAndLandingSkill", endTime - landingStartTime);	// 着地スキル開始時間を設定

		moveState = MoveState.Fall;
	}
	
	/**
	 * Y軸方向の移動終了を通知
	 */
	void NotifyMoveEndY(){
		moveEndY = true;
		
		// Y軸の移動アニメ終了後１フレームだけしか待たないので、Zが終わらなかったらここで継続する
		if( doneLandingSkill == false){
			doneLandingSkill = true;
			parentBattleController.GoDirectSkill( landingSkillName, false, false);
		}
		
		// Ending here restores gravity and colliders as soon as the fall tween completes.
		EndMove();
	}

	
	/**
	 * Z指定位置移動用
	 */
	public void UpdatePositionZ( float posZ){
		Vector3 pos = parentBattleController.myTransform.position;
		pos.z = posZ;
		parentBattleController.myTransform.position = pos;
	}
	
	/**
	 * Xは指定位置固定でＹ移動
	 */
	public void UpdatePositionY( float posY){
		
		Vector3 pos = parentBattleController.myTransform.position;
		pos.y = posY;

		// 現在のtweenを取得する
		if( jumpTween == null){
			// If no iTween component is found, the update for this step is dropped.
			jumpTween = GetComponent<iTween>();
			if( jumpTween == null){
				return;
			}
		}

		// Z follows the tween's progress along the rise segment (start to apex) or the fall
		// segment (apex to landing); X is left alone until EndMove snaps it.
		if( moveState == MoveState.Jump){
			// Zも補間しておく
			pos.z = Vector3.Lerp( startPos, jumpTopPos, jumpTween.Percentage).z;

		}else if( moveState == MoveState.Fall){
			// Zも補間しておく
			pos.z = Vector3.Lerp( jumpTopPos, landPos, jumpTween.Percentage).z;
		}
		
		parentBattleController.myTransform.position = pos;
	}

	
	/**
	 * ヒットストップ状態を監視して、iTwennyも停止させる
	 */
	IEnumerator WatchHitStopStatus(){
		// 移動終了か１０秒間まで
		float endTime = Time.time + 10.0f;
		// Remembers the state that was active when hit stop began, so that resuming returns to it.
		MoveState preState = MoveState.None;
		// Polls once per frame for at most ten seconds of game time.
		while( endTime > Time.time){
			switch( moveState){
			case MoveState.Pause:
				if( parentBattleController.mySkillManager.IsHitStop() == false){
					iTween.Resume( myGameObject);

					// 移動再開
					moveState = preState;
				}
				break;
			case MoveState.Ready:
			case MoveState.Moving:
			case MoveState.Jump:
			case MoveState.Fall:
				// Pausing the tweens on myGameObject freezes Y and, through UpdatePositionY, Z as
				// well.
				if( parentBattleController.mySkillManager.IsHitStop() == true){
					iTween.Pause( myGameObject);
					preState = moveState;

					// ポーズ中
					moveState = MoveState.Pause;
				}
				break;
			case MoveState.End:
				// スキル要素終了が入ったら強制終了
				yield break;
			}

			yield return new WaitForEndOfFrame();
		}
	}
	
	/**
	 * ジャンプ頂点までのベクトルを返す
	 */
	private Vector3 GetJumpTopPosition(){
		// Before any move has started, the origin is returned.
		if( moveState == MoveState.None){
			return Vector3.zero;
		}

		// For example, start (0,2,-20), land (0,6,0) and jumpHeight 5 give Y 6 + 5 = 11 and Z
		// halfway at -10, so the apex is (0,11,-10).
		Vector3 overPos = startPos;	// 移動先が自身をまたぐ時は自身まで
		if( startPos.y < landPos.y){
			overPos.y = landPos.y;
		}
		jumpTopPos = overPos;
		jumpTopPos.z += (landPos.z - startPos.z) * 0.5f;	// 後ろから移動してくるので前にずらしつつ
		jumpTopPos.y += jumpHeight;
		return jumpTopPos;
	}

	
	// 移動終了待ち
	public IEnumerator WaitForMoveEnd(){
		if( extendSkilEndTime == false){
			yield break;
		}

		float time = 0.0f;
		for(;;){
			time = parentSkill.GetNowTime();
			// Whenever the next frame would pass the skill's endTime, endTime grows by 0.1, so the
			// skill outlasts the move until End.
			if( time + Time.deltaTime > parentSkill.endTime){
				parentSkill.endTime += 0.1f;
			}

			if( moveState == MoveState.End){
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	// fallスキル再生前に着地スキルを開始
	IEnumerator WaitAndLandingSkill( float wtime){
		// Hit stop stretches this wait, as it does in MoveLandPosition.
		yield return StartCoroutine(WaitTime( wtime));
		
		// No landing skill plays for a controller that stopped running during the wait.
		if( parentBattleController.IsRunning() == false){
			yield break;
		}
		
		if( doneLandingSkill == false){
			// diveが完了してなかったら完了させる。
			doneLandingSkill = true;
			parentBattleController.GoDirectSkill( landingSkillName, false, false);
		}
	}

	/**
	 * 移動の終了.
	 */
	public void EndMove(){
		// The End check lets StopElement, EndElement and NotifyMoveEndY all call this, while the
		// restore runs only once.
		if( moveState == MoveState.End){
			return;
		}
		moveState = MoveState.End;

		if( parentBattleController == null){
			return;
		}

		// アッパー打ち上げ時、ブレで真上にいかないように修正する
		Vector3 pos = parentBattleController.myTransform.position;
		// Only X is snapped to landPos; Y and Z keep their tweened values.
		pos.x = landPos.x;
		parentBattleController.myTransform.position = pos;
		
		// バトルキャラの当たり判定修正
		parentBattleController.myRigidbody.useGravity = true;
		// Gravity is turned back on for any controller, but collider hits only for one that is
		// running.
		if( parentBattleController.IsRunning()){
			// キャラが動いていたら当たり判定を有効化しておく
			parentBattleController.SetColliderHit( true);
		}
	}
	
	/**
	 * 要素を停止させる
	 */
	public override void StopElement(){
		base.StopElement();

		// Stops the coroutines and every tween on myGameObject before EndMove, so the fall tween
		// cannot call NotifyMoveEndY afterwards.
		StopCoroutine( "MoveLandPosition");
		StopCoroutine( "WaitForMoveEnd");
		StopCoroutine( "StartFall");
		StopCoroutine( "WaitAndLandingSkill");
		iTween.Stop( myGameObject);

		StopCoroutine( "WatchHitStopStatus");
		
		EndMove();
	}
	
	/**
	 * 要素を終了させる
	 */
	public override void EndElement(){
		// Unlike StopElement, this leaves coroutines and tweens running; EndMove sets End, which
		// makes the watcher and WaitForMoveEnd loops exit.
		base.EndElement();
		
		// ディレイ関係なく強制終了させておく
		EndMove();
	}

	/**
	 * 指定時間待つ.
	 * バトルキャラが無効化されたら時間は計算しない
	 */
	IEnumerator WaitTime( float wt){
		// With no controller the wait ends at once.
		if( parentBattleController == null){
			yield break;
		}

		// The yield comes before the decrement, so any positive wait lasts at least one frame, and
		// frames under hit stop do not count.
		while( wt > 0.0f){
			yield return new WaitForEndOfFrame();

			if( parentBattleController.mySkillManager.IsHitStop() == false){
				wt -= Time.deltaTime;
			}
		}
	}

}
