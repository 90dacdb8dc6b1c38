/*
 * Delays each skill call until a move routine positions the pair, then splits the two child nodes
 * apart with iTween. `GoNormalSkill` and `GoTapSkill` store their arguments and start
 * `StartRinLenMove`. That coroutine waits out hitstop and dashes toward the target if it is far
 * away. It then starts the base skill and tweens the nodes forward and up and down through
 * callbacks. After a fixed attack time, `RinLenWaitAndBack` tweens them home and searches for a
 * landing point. `EndRinLenMove` then restores physics and facing. Node lookup and timing data are
 * read lazily in `Update` until the avatar body exists, and again after `resetMagicaData`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// --------------------------------------------------
// リン・レン
// --------------------------------------------------
public class GoeRinLenPlayerBattleController : GoeMagicaPlayerBattleController {

	// --------------------------------------------------
	// enum

	// 移動状態
	private enum MoveState {
		Default,
		TweenMoving,
		Waiting,
	}

	// --------------------------------------------------
	// 公開メンバ変数

	public Transform rootRin;
	/// <summary>
	/// Child node of the avatar body found in `SetUpRinLen`. Its local offset is driven by the
	/// tween callbacks.
	/// </summary>
	public Transform rootLen;
	/// <summary>
	/// Stays false until `SetUpRinLen` succeeds. `resetMagicaData` clears it so setup runs again.
	/// </summary>
	private bool isSetUp;
	private MoveState moveState;
	private IEnumerator moveCoroutine;
	private IEnumerator backCoroutine;
	/// <summary>
	/// `isTapSkill`, `tempSKillIndex` and `tempIsMain` carry the call arguments into the coroutine,
	/// which invokes the base skill later.
	/// </summary>
	private bool isTapSkill;
	private int tempSKillIndex;
	private bool tempIsMain;

	/// <summary>
	/// These defaults apply until `SetUpRinLen` finds body data. Indices 0 to 6 of that data
	/// overwrite them in this field order.
	/// </summary>
	private float moveStartTime = 0.175f;		// 攻撃開始時間
	private float moveDuration = 0.4f;			// 移動にかける時間
	private float moveLength = 5f;				// 前方に移動する距離
	private float moveHeight = 2f;				// 上に移動する距離
	private float attackEndTime = 2.82f;		// 攻撃時間
	private float backDuration = 0.4f;
	/// <summary>
	/// Written as the world X of both roots at the start of each move.
	/// </summary>
	private float offsetPosX = 25f;
	/// <summary>
	/// Base point for the landing search. Its z is shifted by `targetR` along the facing in
	/// `RinLenWaitAndBack`.
	/// </summary>
	public Vector3 landingSearchPos = new Vector3(0f, 5f, -1f);
	public float landingSearchHeight = 20f;
	/// <summary>
	/// Its x and y are passed as the two width bounds of the landing search.
	/// </summary>
	public Vector2 landingSearchWidth = new Vector2(-7f, 3f);
	/// <summary>
	/// Added to the asset bundle list and played during the dash toward a distant target.
	/// </summary>
	private string longMoveSkillName = "P_Vocal_RinRen_Skill:Vocal_RinRen_Dash";
	[SerializeField]
	private float longMoveDistance = 3f;
	/// <summary>
	/// Scaled by 0.1 into the per-frame growth of the lerp factor. At speed 2 and 60 fps, the
	/// factor grows by about 0.0033 each frame.
	/// </summary>
	[SerializeField]
	private float longMoveSpeed = 2f;

	// --------------------------------------------------
	// 内部から呼ばれる処理

	// 必要なアセットバンドル名列挙
	override protected void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);

		abnames.Add(longMoveSkillName);
	}


	// Updateを継承
	override protected void Update () {
		base.Update();

		if (!isSetUp) {
			// Retried every frame until setup returns true.
			isSetUp = SetUpRinLen();
		}
	}


	// リン＆レンの設定値取得
	private bool SetUpRinLen() {
		// A false return here means the avatar or body is not ready yet, so `Update` tries again
		// later.
		if (myAvatar == null) {
			return false;
		}

		GoeAvatarBody body = myAvatar.GetAvatarBody();

		if (body == null) {
			return false;
		}

		// 初期化
		rootRin = body.GetNode("root_rin");
		rootLen = body.GetNode("root_len");

		// Zeroed so every offset the callbacks write starts from the parent.
		rootRin.localPosition = Vector3.zero;
		rootLen.localPosition = Vector3.zero;

		// データ取得
		BriterenMagicaPlayerBodyData bodyData = body.GetComponent<BriterenMagicaPlayerBodyData>();

		// Missing data is logged, but setup still counts as done and the field defaults stay.
		if (bodyData == null) {
			Debug.LogError("Rin&Len Body data was not found....");
		}
		else {
			moveStartTime = bodyData.GetFloatData(0);
			moveDuration = bodyData.GetFloatData(1);
			moveLength = bodyData.GetFloatData(2);
			moveHeight = bodyData.GetFloatData(3);
			attackEndTime = bodyData.GetFloatData(4);
			backDuration = bodyData.GetFloatData(5);
			offsetPosX = bodyData.GetFloatData(6);
		}

		return true;
	}


	// MagicaFuncが初期化されるタイミングで一緒に初期化してもらうため継承
	override protected void resetMagicaData() {
		base.resetMagicaData();

		// Forces the nodes and timing data to be fetched again on the next `Update`.
		isSetUp = false;
	}


	// ボスヒットストップ時の処理
	public override void NotifyStartHitStop()
	{
		// 継承先
		base.NotifyStartHitStop();

		// Pauses every iTween on this object, so the split and move freeze during boss hitstop.
		iTween.Pause(myGameObject);
	}


	// ボスヒットストップ終了時の処理
	public override void NotifyEndHitStop()
	{
		// 継承先
		base.NotifyEndHitStop();

		// Resumes the tweens paused at hitstop start.
		iTween.Resume(myGameObject);
	}








	// --------------------------------------------------
	// 公開処理

	public override void GoNormalSkill(int index, bool isMain) {
		// The base skill is not called here. `StartRinLenMove` calls it after any dash.
		isTapSkill = false;
		tempSKillIndex = index;
		tempIsMain = isMain;
		RinLenMove(false);
	}


	/// <summary>
	/// `tempIsMain` is left unchanged here, because the tap path never reads it.
	/// </summary>
	public override void GoTapSkill(int index) {
		isTapSkill = true;
		tempSKillIndex = index;
		RinLenMove(true);
 	}


	// ------------------------------------------
	// 移動

	 // 移動
	private void RinLenMove(bool isTap) {
		// 移動位置の設定
		float offsetX = offsetPosX;

		// Only the world X of each root is overwritten. Y and z keep their current values.
		Vector3 posRin = rootRin.position;
		posRin.x = offsetX;
		rootRin.position = posRin;

		Vector3 posLen = rootLen.position;
		posLen.x = offsetX;
		rootLen.position = posLen;

		// 移動開始
		StartCoroutine("StartRinLenMove");
	}


	// 移動コルーチン
	private IEnumerator StartRinLenMove() {
		// The move does not begin until hitstop has ended.
		while (mySkillManager.IsHitStop()) {
			yield return new WaitForEndOfFrame();
		}
		// Physics and collisions are turned off while tweens move the body. `EndRinLenMove` turns
		// them back on.
		myRigidbody.isKinematic = true;
		SetColliderHit(false);
		SetDirMode(NorvaLix.DirMode.Free, true);

		iTween.EaseType easeType = iTween.EaseType.easeOutCirc;

		// 移動距離
		SearchingTarget();
		// Example: `targetDist` 8 and `targetR` 2 give 6. If `targetR` exceeds `targetDist`, the
		// clamp gives 0.
		float moveDist = Mathf.Clamp(this.targetDist - this.targetR, 0f, this.targetDist);

		// 一定距離より遠かったら、近づいてからスキル始動
		bool longMove = false;
		// Example: 6 is greater than the default `longMoveDistance` of 3, so the dash runs first.
		if (moveDist > longMoveDistance) {
			longMove = true;

			GoDirectSkill(longMoveSkillName, true, false);

			float delta = 0;
			while (moveDist > longMoveDistance) {
				// Lerps from the current position with a growing factor, so each step covers more
				// of the gap. The loop ends once the center distance is at most
				// `longMoveDistance`.
				myTransform.position = Vector3.Lerp(myTransform.position, targetPos, delta);
				delta += Time.deltaTime * (longMoveSpeed * 0.1f);
				yield return new WaitForEndOfFrame();
				moveDist = Vector3.Distance(myTransform.position, targetPos);

				// Hitstop pauses the dash between steps, but `delta` keeps its value.
				while (mySkillManager.IsHitStop()) {
					yield return new WaitForEndOfFrame();
				}
			}
		}

		// スキル始動
		if (isTapSkill) {
			// The base skill starts only after any dash has finished.
			base.GoTapSkill(tempSKillIndex);
		}
		else {
			base.GoNormalSkill(tempSKillIndex, tempIsMain);
		}

		// 移動開始
		float startTime = moveStartTime;
		if (longMove) {
			// After a dash, the tweens start with no delay.
			startTime = 0f;
		}

		// 位置移動
		if (isTargetPos) {
			// The whole object moves to `targetPos` only when a target position is set.
			Vector3 movePos = targetPos;
			Hashtable configM = new Hashtable();
			configM.Add("name", "RL_M");
			configM.Add("position", movePos);
			configM.Add("delay", startTime);
			configM.Add("time", moveDuration);
			configM.Add("easetype", easeType);
			iTween.MoveTo(myGameObject, configM);
		}

		// 前方に移動開始
		Hashtable configH = new Hashtable();
		// Feeds 0 to `moveLength` into `UpdateRinLenPosition`, which moves Rin by +val and Len by
		// -val.
		configH.Add("name", "RL_H_1");
		configH.Add("from", 0);
		configH.Add("to", moveLength);
		configH.Add("delay", startTime);
		configH.Add("time", moveDuration);
		configH.Add("easetype", easeType);
		configH.Add("onupdate", "UpdateRinLenPosition");
		configH.Add("onupdatetarget", myGameObject);
		iTween.ValueTo(myGameObject, configH);

		// 上に移動開始
		Hashtable configV = new Hashtable();
		// The up half and the down half each take half the duration, and the down tween is delayed
		// by that half. With `moveDuration` 0.4, the pair rises from 0 to 0.2 s, peaks at
		// `moveHeight`, and lands at 0.4 s.
		configV.Add("name", "RL_UP_1");
		configV.Add("from", 0);
		configV.Add("to", moveHeight);
		configV.Add("delay", startTime);
		configV.Add("time", moveDuration * 0.5f);
		configV.Add("easetype", easeType);
		configV.Add("onupdate", "UpdateRinLenHeight");
		configV.Add("onupdatetarget", myGameObject);
		iTween.ValueTo(myGameObject, configV);

		// 下に移動開始
		configV = new Hashtable();
		configV.Add("name", "RL_DW_1");
		configV.Add("from", moveHeight);
		configV.Add("to", 0);
		configV.Add("delay", startTime + (moveDuration * 0.5f));
		configV.Add("time", moveDuration * 0.5f);
		configV.Add("easetype", easeType);
		configV.Add("onupdate", "UpdateRinLenHeight");
		configV.Add("onupdatetarget", myGameObject);
		iTween.ValueTo(myGameObject, configV);

		// 攻撃時間
		float attackEndTime = Time.time + 2.82f;		// カットアトタイミング

		// Waits about 2.82 s after the tweens are queued. Hitstop frames extend the deadline, and
		// the wait ends early if the battle stops.
		while(attackEndTime > Time.time) {
			if (isHitStop) {
				attackEndTime += Time.deltaTime;
			}

			if (!this.IsBattle()) {
				break;
			}

			yield return new WaitForEndOfFrame();
		}

		// The return runs as its own coroutine.
		StartCoroutine(RinLenWaitAndBack());
	}


	// 待機後、元の場所に戻る
	private IEnumerator RinLenWaitAndBack() {
		iTween.EaseType easeType = iTween.EaseType.easeOutCirc;

		// 前に戻る
		Hashtable configRin = new Hashtable();
		// Reverses the forward split from `moveLength` back to 0 over `backDuration`, with no
		// delay.
		configRin.Add("name", "RL_H_2");
		configRin.Add("from", this.moveLength);
		configRin.Add("to", 0);
		configRin.Add("time", backDuration);
		configRin.Add("easetype", easeType);
		configRin.Add("onupdate", "UpdateRinLenPosition");
		configRin.Add("onupdatetarget", myGameObject);
		iTween.ValueTo(myGameObject, configRin);

		// 上に移動
		Hashtable configV = new Hashtable();
		configV.Add("name", "RL_UP_2");
		configV.Add("from", 0);
		configV.Add("to", this.moveHeight);
		configV.Add("time", backDuration * 0.5f);
		configV.Add("easetype", easeType);
		configV.Add("onupdate", "UpdateRinLenHeight");
		configV.Add("onupdatetarget", myGameObject);
		iTween.ValueTo(myGameObject, configV);

		// 下に移動
		configV = new Hashtable();
		configV.Add("name", "RL_DW_2");
		configV.Add("from", this.moveHeight);
		configV.Add("to", 0);
		configV.Add("delay", backDuration * 0.5f);
		configV.Add("time", backDuration * 0.5f);
		configV.Add("easetype", easeType);
		configV.Add("onupdate", "UpdateRinLenHeight");
		configV.Add("onupdatetarget", myGameObject);
		iTween.ValueTo(myGameObject, configV);

		// Clientで用意されていた元の場所に移動
		Vector3 searchPos = landingSearchPos;
		// Example: `targetR` 2 facing +z turns the default z of -1 into -3.
		searchPos.z = landingSearchPos.z - targetR * myTransform.forward.z;

		Vector3 movePos = Vector3.zero;
		// If no landing point is found, the object stays where it is. The nodes still tween home.
		bool find = NorvaLixManager.Instance.CalcLandingPosition(
					mySkillManager, colliderHeight, searchPos, landingSearchWidth.x, landingSearchWidth.y, true,
					landingSearchHeight, out movePos, true, false, 0.866f, true);

		if (find) {
			Hashtable configM = new Hashtable();
			configM.Add("name", "RL_M_2");
			configM.Add("position", movePos);
			configM.Add("time", backDuration);
			configM.Add("easetype", easeType);
			iTween.MoveTo(myGameObject, configM);
		}

		// 戻る時間
		yield return new WaitForSeconds(this.backDuration);

		// Runs once `backDuration` has passed, when the return tweens should be done.
		EndRinLenMove();
	}


	// ------------------------------------------
	// 移動コールバック

	// リン位置移動
	public void UpdateRinPosition(float val) {
		UpdatePosition(rootRin, val);
	}


	// レン位置移動
	public void UpdateLenPosition(float val) {
		UpdatePosition(rootLen, val);
	}


	// リン＆レン位置移動 単体用
	public void UpdateRinLenPosition(float val) {
		// Len gets the negated value, so the two nodes move apart symmetrically.
		UpdatePosition(rootRin, val);
		UpdatePosition(rootLen, val * -1f);
	}


	// リン＆レン共通
	private void UpdatePosition(Transform root, float val) {
		// With the power-up active, offsets shrink to 60%. For example, `moveLength` 5 becomes 3.
		if (CheckPowerUpSweets()) {
			val *= 0.6f;
		}

		Vector3 pos = root.localPosition;
		// The split value goes into the node's local y.
		pos.y = val;
		root.localPosition = pos;
	}


	// 高さの位置
	public void UpdateRinLenHeight(float val) {
		if (CheckPowerUpSweets()) {
			val *= 0.6f;
		}

		// The height goes into local z, and both nodes share the same height.
		Vector3 posRin = rootRin.localPosition;
		posRin.z = val;
		rootRin.localPosition = posRin;

		Vector3 posLen = rootLen.localPosition;
		posLen.z = val;
		rootLen.localPosition = posLen;
	}


	// 移動終了
	public void EndRinLenMove() {
		// Snaps both nodes back to the parent, whatever the tweens left behind.
		rootRin.localPosition = Vector3.zero;
		rootLen.localPosition = Vector3.zero;

		moveState = MoveState.Default;
		myRigidbody.isKinematic = false;
		myRigidbody.useGravity = true;

		// Colliders return only in battle or win mode. Otherwise they stay off.
		if (IsBattle() || nowMode == NorvaLix.CharaMode.Win) {
			SetColliderHit(true);
		}
		// Turns facing back toward the target enemy after the free facing used during the move.
		SetDirMode(NorvaLix.DirMode.TargetEnemy, false);
	}


	// ------------------------------------------
	// トゥインクルクリスタル状態

	// ボディのセットアップ処理
	public override void StartBodyScalingIn(NorvaLix.PowerUpType powtype, bool instant){
		base.StartBodyScalingIn(powtype, instant);

		if (isSetUp) {
			// Scales the current offsets by the same 0.6 factor that the callbacks apply under the
			// power-up. This is skipped until the nodes are found.
			rootRin.localPosition = rootRin.localPosition * 0.6f;
			rootLen.localPosition = rootLen.localPosition * 0.6f;
		}
	}
}
