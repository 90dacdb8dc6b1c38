/*
 * Drives a player character that switches between a normal body and a soul-gem form and performs
 * boosted attack moves toward enemy targets. Mode changes arrive through battleChangeMode, which
 * calls TransformSoulGem; its coroutine swaps idle animations and mesh visibility and waits out
 * hit stop. LateUpdate reapplies the mesh state once changeSoulGemInvalidTime has run down. Attack
 * moves pick a target with searchHookTarget or searchHookTargetDirection, then move the transform
 * through iTween value tweens named "movePos", "moveHeight" and "moveRot", whose onupdate
 * callbacks write the position or rotation and which hit stop pauses. setMagicaMove brackets a
 * move by toggling gravity, collider and the sideways model offset, and resetMagicaData returns
 * all of this state to its defaults on retry, continue or destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GoeMagicaPlayerBattleController : GoeFlightPlayerBattleController
{
	// アイドル
	public const string IDLE_NORMAL = "idle";
	/// <summary>
	/// Base idle animation while in gem form; NotifyStartHitStop resets the playback speed of both
	/// idle clips by these names.
	/// </summary>
	public const string IDLE_SOUL_GEM = "idle2";
	
//----------------------------
// 魔法少女固定パラメータ
//----------------------------
	// 回避の距離
	[HeaderAttribute("魔法少女固有設定")]
	public float offsetX = 20.0f;
	
	// 回避モーション状態
	public enum MagicaAttackType {
		/// <summary>
		/// None is the value resetMagicaData restores; IsMagicaNormalSkill and IsMagicaTapSkill
		/// only compare against this field.
		/// </summary>
		None = 0,
		TapSkill,
		NormalSkill,
	};
	
//----------------------------
// 魔法少女ジェムスキル状態
//----------------------------
	// 現在の回避モーション状態
	protected MagicaAttackType magicaAttackType = MagicaAttackType.None;
	
	// まじ技のインデックス
	protected int magicaAttackSkillIndex = 0;

	// まじ技レベル
	protected int magicaAttackSkillLv = 1;

//----------------------------
// 移動
//----------------------------	
	// 現在の横オフセット
	protected float nowOffsetX = 0;
	
	// 当たり判定オフフラグ
	protected bool collisionOffFlag = false;
	
	// 重力オフフラグ
	protected bool gravityOffFlag = false;
	
	// 移動開始時の座標
	protected Vector3 moveStartPos = Vector3.zero;
	
	// 移動終了時の座標
	protected Vector3 moveEndPos = Vector3.zero;
	
	// 現在の座標
	protected Vector3 moveNowPos = Vector3.zero;
	
	// 移動タイプ
	protected iTween.EaseType movePosEaseType = iTween.EaseType.linear;
	
	// 移動時に針をロックするか
	protected bool moveHookTarget = false;
	
	// 移動時のターゲットのオフセット
	protected Vector3 moveHookTargetOffset = Vector3.zero;
	
	// 移動後にターゲットをロックするか
	protected bool moveHookLockAfter = false;
	
	// ターゲットをロックするか
	protected bool lockHookTargetFlag = false;
	
	// 現在の高さ差分
	protected float moveNowHeight = 0;
	
	// 上昇にかかる時間
	protected float moveHeightTime = 0;
	
	// 上昇高さ
	protected float moveTargetHeight = 0;
	
	// 回転
	protected Quaternion magicaMoveStartQuat = Quaternion.identity;
	/// <summary>
	/// startRotation sets the start and end rotations, and updateRot writes the slerped result into
	/// the now value and the transform on each tween step.
	/// </summary>
	protected Quaternion magicaMoveEndQuat = Quaternion.identity;
	protected Quaternion magicaMoveNowQuat = Quaternion.identity;
	protected iTween.EaseType magicaMoveQuatEaseType = iTween.EaseType.linear;

	// スローダウン速度
	protected Vector3 slowdownDir = Vector3.zero;
	/// <summary>
	/// Read by updateSlowdown, which moves slowdownSpeed * slowdownDir per second, scaled by the
	/// falling tween value.
	/// </summary>
	protected float slowdownSpeed = 0;
	
	// 実行中のターゲットID
	protected int hookTargetId = 0;
	/// <summary>
	/// A non-zero id means a target is being tracked; LateUpdate clears the id and transform when
	/// the target is gone or stopped, but leaves the last copied position in hookTargetPosition.
	/// </summary>
	protected Transform hookTarget = null;
	protected Vector3 hookTargetPosition = Vector3.zero;
	
	// 前のターゲットID
	protected List<int> attackHistoryIds = new List<int> ();
	
	// 回転ロック
	protected enum HookRotationMode {
		None = 0,
		Ortho,
		Pers,
	}
	/// <summary>
	/// Ortho zeroes the x part of the facing direction so turning stays in the y-z plane; Pers
	/// turns toward the full 3D direction.
	/// </summary>
	protected HookRotationMode hookRotationMode = HookRotationMode.None;
	
	// 移動時の横オフセット
	protected float moveXOffset = 0;
	
	// ヒットストップ中か
	protected bool isHitStop = false;

	// 前回の座標
	protected Vector3 oldPos;

	// 検索の基準方向と基準位置
	protected float nowSearchDirectionZ;
	/// <summary>
	/// Base for searchHookTargetDirection; only z values are kept, the direction sign can be
	/// flipped by a failed search, and the position moves to the found target's z after each
	/// search.
	/// </summary>
	protected float nowSearchPositionZ;

	// 攻撃のキャンセル・破棄フラグ
	protected bool attackCancel;
	/// <summary>
	/// CancelMagicaAttack sets attackCancel and DiscardMagicaAttack sets attackDiscard; both are
	/// cleared when an attack or boost starts and on several mode changes.
	/// </summary>
	protected bool attackDiscard;

//----------------------------
// ソウルジェム
//----------------------------	
	// ソウルジェム状態切り替えフラグ
	[System.NonSerialized]
	private bool isSoulGemInit = false;
	/// <summary>
	/// While isSoulGemInit is false, TransformSoulGem runs the switch even when the requested form
	/// matches isSoulGem, so the first request always applies meshes and animation.
	/// </summary>
	private bool isSoulGem = false; //false:通常　true:ジェム化
	
	// ソウルジェムが有効か
	public bool enableSoulGem = true;
	
	// 魔女ステージ能力テロップタイプ
	[HeaderAttribute("魔女ステージ能力テロップタイプ")]
	public BriterenNpcBuff.Types majoStageTelopType;
	
	// 特殊武器フラグ
	[HeaderAttribute("特殊武器フラグ")]	
	public int specialWeaponId = 0;
	public bool enableSpecialWeapon = false;
	
	// リーチ判別モード（ゲームパッド操作）
	public BriterenPlayerBattleController2.ItemCheckMode itemCheckMode = BriterenPlayerBattleController2.ItemCheckMode.Line;
	/// <summary>
	/// Passed to updateItemHit every Update while in 2nd attack mode; ItemCheckMode.None turns the
	/// check off.
	/// </summary>
	public float itemHitRadius = 2.0f;
	
	// メッシュ読み込みフラグ
	[System.NonSerialized]
	private bool meshLoaded = false;
	
	// 本体メッシュ(ジェム化時非表示)
	[SerializeField]
	protected int indexBody = 0;

	// 変更ジェムの有効時間
	[System.NonSerialized]
	private float changeSoulGemInvalidTime = 0;

#region ソウルジェム切り替え時のスキル

	// 通常化スキル
	[SerializeField]
	private string changeFromGemSkillName = string.Empty;
	// 通常化スキルを使用するかどうか
	private bool useChangeFromGemSkill = true;
	
	// ソウルジェムの攻撃へ切り替わる時間
	public float gemTransformHitDelayTime = 0.21f;
	
	// ソウルジェムの状態を維持する時間
	public float gemTransformStandbyDelayTime = 0.1f;
	
	// 直接叩いてソウルジェムへ切り替わるアタック時間
	public float gemTransformTapDelayTime = 0.21f;
	
	// ソウルジェムのダメージスキル名
	public string soulGemDamageSkillName;
	
	// 特殊回避スキル名
	[HeaderAttribute("特殊回避スキル名")]
	[SerializeField]
	private string blockSkillName = string.Empty;
	
#endregion


#region メッシュ群
	
	// 武器・ジェムランプ
	[SerializeField]
	protected int indexSoulGem = 1;
	[SerializeField]
	protected int indexWeapon = 2;
	
	/// <summary>
	/// Filled by SetMyMeshs from the current equip's skin renderers; an out-of-range index leaves
	/// the field null, and ChangeBodyToGem and SetWeapon skip null renderers.
	/// </summary>
	protected SkinnedMeshRenderer meshBody;
	protected SkinnedMeshRenderer meshSoulGem;
	protected SkinnedMeshRenderer meshWeapon;
	
	// ジェム状態を待機させるか
	private bool standbySoulGem = false;


#endregion

	// まじ技の設定リスト
	[SerializeField]
	private List<BriterenMagicaSkillPreviewData> magicaSkillPreviewDatas = new List<BriterenMagicaSkillPreviewData>();

	/// <summary>
	/// Adds the gem-change and block skill bundles only when their names are set; the soul-gem
	/// damage skill name is added whatever its value.
	/// </summary>
	protected override void getAssetBundleNames( ArrayList abnames )
	{
		base.getAssetBundleNames ( abnames );
		
		// ソウルジェム状態へ変化するとき
		if( ! string.IsNullOrEmpty( changeFromGemSkillName ) )
		{
			abnames.Add( changeFromGemSkillName );
		}
		
		// ソウルジェムの攻撃
		abnames.Add( soulGemDamageSkillName );
		
		// 回避スキル
		if( ! string.IsNullOrEmpty( blockSkillName ) )
		{
			abnames.Add( blockSkillName );
		}
	}
	
	/// <summary>
	/// Only in preview mode with entries present: Find returns the first entry whose loop index
	/// matches the manager's start skill number, and without a match both flags keep their
	/// defaults.
	/// </summary>
	protected override void Awake () {
		base.Awake ();
		
		if( NorvaLixManager.Instance != null && NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview
			&& magicaSkillPreviewDatas.Count > 0 ) {
			// 前回プレビューしたループ番号から
			var data = magicaSkillPreviewDatas.Find(
				(_data) => { return _data.PreviewLoopIndex == NorvaLixManager.Instance.PreviewStartSkillNo; });
			if( data != null ) {
				standbySoulGem = data.StandbySoulGem;
				useChangeFromGemSkill = data.UseChangeFromGemSkill;
			}
		}

	}
	
	/// <summary>
	/// In preview, a standby gem is applied directly here rather than through the coroutine;
	/// isSoulGemInit is set too, so a later TransformSoulGem(true) does nothing.
	/// </summary>
	protected override void Start () {
		base.Start ();
		
		if( NorvaLixManager.Instance != null && NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview
			&& enableSoulGem ) {
			if( ! meshLoaded ){
				// SetMyMeshs returns false until an equip exists; Update keeps retrying each frame
				// until it succeeds.
				meshLoaded = SetMyMeshs();
			}
			
			// 状態チェック
			if( standbySoulGem ) {
				// 待機状態_ソウルジェム
				isSoulGem = true;
				isSoulGemInit = true;
				
				// ジェム化状態に変更
				myAvatar.SetBaseAnimation(IDLE_SOUL_GEM);
				ChangeBodyToGem( true,false );
				
				// 武器を消す
				SetWeapon ( false );
			}
		}
	}

	protected override void Update () {
		base.Update ();
		
		// 移動中は重力を切る
		if (myRigidbody.useGravity && gravityOffFlag) {
			// gravityOffFlag is set by setMagicaMove and setMagicaGravity; if anything turns
			// gravity back on, this turns it off again and stops a non-kinematic body so it does
			// not keep falling.
			myRigidbody.useGravity = false;
			if( ! myRigidbody.isKinematic ) {
				myRigidbody.velocity = Vector3.zero;
				myRigidbody.angularVelocity = Vector3.zero;
			}
		}
		
		// avatar offset
		myAvatar.modelOffsetX = Mathf.Min(nowOffsetX / Mathf.Max(myTransform.localScale.z, 0.01f), 30.0f);
		
		// 一撃法以外ならアイテムヒットチェック
		if (this.Is2ndAttackMode() && itemCheckMode != BriterenPlayerBattleController2.ItemCheckMode.None) {
			// oldPos is passed by ref so updateItemHit can carry the previous position between
			// frames; StartMagicaAttack and setMagicaMove reset it to the current position.
			updateItemHit(itemCheckMode, itemHitRadius, ref oldPos);
		}
		
		if( enableSoulGem ) {
			// メッシュの取得チェック
			if( !meshLoaded ){
				meshLoaded = SetMyMeshs();
			}
		}
		
		// ソウルジェム状態戻り無効フレーム
		if( changeSoulGemInvalidTime > 0 && ! isHitStop ) {
			// Counts down only outside hit stop, so the 0.25 s window set in
			// TransformSoulGemUpdate lasts 0.25 s of unpaused time.
			changeSoulGemInvalidTime -= Time.deltaTime;
		}
	}
	
	protected override void LateUpdate () {
		base.LateUpdate ();
		
		if (hookTargetId != 0 && hookTarget != null) {
			// The target is dropped when its controller can no longer be found or has stopped
			// running; otherwise its position is copied each frame.
			NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(hookTargetId);
			if( bc == null ) {
				hookTargetId = 0;
				hookTarget = null;
			}
			else if (bc.IsRunning () == false) {
				hookTargetId = 0;
				hookTarget = null;
			} else if (hookTarget != null) {
				// 針の位置更新
				hookTargetPosition = hookTarget.position;
				
				// ターゲットの位置にキャラをロックするか
				if (lockHookTargetFlag) {
					Vector3 newPos = hookTargetPosition + moveHookTargetOffset;
					// Runs in LateUpdate, after Update-time movement, so the lock wins over other
					// position writes; the offset comes from lockHookTarget.
					myTransform.position = newPos;
				}
			}
		}
		
		// 回転ロック
		if (hookRotationMode != HookRotationMode.None) {		
			Vector3 hookDir = Vector3.zero;
			bool hookDirEnable = false;
			
			// hookTargetPosition is the value copied above or the last value left after the target
			// was dropped.
			if (hookRotationMode == HookRotationMode.Ortho) {
				hookDir = hookTargetPosition - myTransform.position;
				hookDir.x = 0;
				hookDirEnable = true;
			} else if (hookRotationMode == HookRotationMode.Pers) {
				Vector3 camPos = myTransform.position;
				hookDir = hookTargetPosition - camPos;
				hookDirEnable = true;
			}
			
			// ターゲットを向く
			if (hookDirEnable && hookDir.magnitude > 0.01f) {
				Quaternion start = myTransform.rotation;
				Quaternion hook = Quaternion.LookRotation (hookDir.normalized, Vector3.up);
				// The blend factor is Clamp01(deltaTime * 50): at 60 fps (about 0.0167 s) it turns
				// about 83% of the way per frame, and at 50 fps or slower (0.02 s or more) it
				// snaps fully.
				myTransform.rotation = Quaternion.Slerp (start, hook, Mathf.Clamp01(Time.deltaTime * 50.0f));
				myAvatar.UpdateOffsetX(); // チラつく回避
			}
		}
		
		// ソウルジェムスキルで消えていたら戻す 
		if( changeSoulGemInvalidTime <= 0 && ! isHitStop ) {
			// Once the change window is over and no hit stop is running, the meshes for the
			// current form are reapplied every frame; ChangeBodyToGem writes only when a
			// renderer's state differs.
			if( isSoulGem ) {
				ChangeBodyToGem( true,false);
			} else {
				ChangeBodyToGem( false,false );
			}
		}
	}

	// ヒットストップ開始
	public override void NotifyStartHitStop()
	{
		// for itween
		isHitStop = true;
		// Pausing every tween on this object freezes the movePos, moveHeight and moveRot tweens
		// along with their callbacks.
		iTween.Pause(myGameObject);
		
		// 待機モーションの速度とジャンプモーションの重みを調整する
		if( changeSoulGemInvalidTime > 0 && myAvatar) {
			// Only during the gem-change window: idle clips are set to normal speed and both jump
			// clips get zero weight.
			Animation anim = myAvatar.GetAnimation();
			if( anim ) {
				foreach (AnimationState ani in anim) {
					if( ani.name == IDLE_NORMAL || ani.name == IDLE_SOUL_GEM ) {
						ani.speed = 1.0f;
					} else if( ani.name == "jump" || ani.name == "jump - Queued Clone" ) {
						ani.weight = 0;
					}
				}
			}
		}
	}

	// ヒットストップ終了
	public override void NotifyEndHitStop()
	{
		// for itween
		isHitStop = false;
		// Resumes the tweens paused in NotifyStartHitStop.
		iTween.Resume(myGameObject);
	}

	// 時間待つ関数(ヒットストップ考慮つき)
	protected IEnumerator waitTime(float time)
	{
		// Waits one frame per loop and subtracts deltaTime only outside hit stop; a time of zero
		// or less returns at once, and 0.21 takes about 13 unpaused frames at 60 fps.
		while( time > 0 ) {
			yield return new WaitForEndOfFrame();
			if( ! isHitStop ) {
				time -= Time.deltaTime;
			}
		}
	}
	
	// ヒットストップが終わるまで待つ
	protected IEnumerator waitHitStop()
	{
		// Ends on the first frame-end at which isHitStop is false; returns at once if no hit stop
		// is running.
		while( isHitStop ) {
			yield return new WaitForEndOfFrame();
		}
	}

	// 最初の１回だけ行う初期化演出
	public override IEnumerator NotifyBattleInitialize()
	{
		// The flag makes the GetComponent lookup happen once even if it returns null;
		// RestartSkillPreView shares the flag, so whichever runs first does the lookup.
		if (magicaPlayrBodyData == null && magicaPlayerBodyDataFlag == false) {
			magicaPlayerBodyDataFlag = true;
			magicaPlayrBodyData = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
		}

		yield break;
	}

	// スキルプレビュー再生開始時処理
	public override void RestartSkillPreView()
	{
		base.RestartSkillPreView ();
		
		if (magicaPlayrBodyData == null && magicaPlayerBodyDataFlag == false) {
			magicaPlayerBodyDataFlag = true;
			magicaPlayrBodyData = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
		}
	}
	
	// 通知 やり直し
	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry ();
		// Each battle notification below calls the base first and then resetMagicaData.
		resetMagicaData ();
	}

	// 通知 コンティニュー
	public override void NotifyBattleContinue(bool powerUpFlag)
	{
		base.NotifyBattleContinue (powerUpFlag);
		resetMagicaData ();
	}
	
	// 通知 戦闘終了
	public override void NotifyBattleDestroy()
	{
		base.NotifyBattleDestroy();
		resetMagicaData ();
	}
	
	// 回避成功
	public override void NotifyBlock(NorvaLix.NotifyBlockType notifyBlockType, Vector3 missPosition)
	{
		base.NotifyBlock(notifyBlockType, missPosition);
		// Every block notification triggers the block skill when one is named.
		GoBlockSkill();
	}
	public void GoBlockSkill()
	{
		// 回避スキルを使う
		if( ! string.IsNullOrEmpty( blockSkillName ) )
		{
			// Does nothing when blockSkillName is empty.
			GoDirectSkill(blockSkillName, false, false);
		}
	}
	
	// レア度ごとの優先ポイント
	private static readonly int[] RarePoint = {-10000, -20000, -50000, -60000, -40000, -70000, 0, -80000, -30000};

	/// <summary>
	/// Order matters: tweens are stopped, hit stop is ended so tweens resume and waits finish, and
	/// setMagicaMove(false, ...) restores gravity, collider and the centered x position before the
	/// fields are cleared.
	/// </summary>
	protected virtual void resetMagicaData()
	{
		// iTween停止
		iTween.Stop (myGameObject);
		
		// ポーズ解除
		NotifyEndHitStop ();
		
		// 攻撃停止
		setMagicaMove (false, true, true);

		// ソウルジェム化解除
		isSoulGemInit = false;
		// Clearing isSoulGemInit makes the next TransformSoulGem apply its form even if it
		// matches.
		isSoulGem = false;
		
		// ロック解除
		unlockHookTarget ();
		
		// 諸々の解除
		magicaAttackType = MagicaAttackType.None;
		magicaAttackSkillIndex = 0;
		magicaAttackSkillLv = 0;
		hookTargetId = 0;
		hookTarget = null;
		hookTargetPosition = Vector3.zero;
		moveHookTarget = false;
		moveHookTargetOffset = Vector3.zero;
		moveHookLockAfter = false;
		nowOffsetX = 0;
		// nowOffsetX is zeroed here after setMagicaMove set it to 0.01, and the avatar offset is
		// applied at once.
		if( myAvatar != null ) {
			myAvatar.modelOffsetX = 0;
			myAvatar.UpdateOffsetX();
		}
		collisionOffFlag = false;
		gravityOffFlag = false;
		moveStartPos = Vector3.zero;
		moveEndPos = Vector3.zero;
		moveNowPos = Vector3.zero;
		moveNowHeight = 0;
		moveHeightTime = 0;
		moveTargetHeight = 0;
		magicaMoveStartQuat = Quaternion.identity;
		magicaMoveEndQuat = Quaternion.identity;
		magicaMoveNowQuat = Quaternion.identity;
		slowdownDir = Vector3.zero;
		slowdownSpeed = 0;
		hookRotationMode = HookRotationMode.None;
		moveXOffset = 0;
		isHitStop = false;
		oldPos = Vector3.zero;
		attackHistoryIds.Clear ();
		nowSearchDirectionZ = 0;
		nowSearchPositionZ = 0;
		attackCancel = false;
		attackDiscard = false;
	}
	

	/// <summary>
	/// With soul gems enabled and in gem form, both normal and weak damage use
	/// soulGemDamageSkillName; otherwise the base names are used.
	/// </summary>
	protected override string getNormalDamageSkillName(){
		if (enableSoulGem && isSoulGem) return soulGemDamageSkillName;
		return base.getNormalDamageSkillName ();
	}
	protected override string getWeakDamageSkillName(){
		if (enableSoulGem && isSoulGem) return soulGemDamageSkillName;
		return base.getWeakDamageSkillName ();
	}

	// 状態が変わった
	protected override void battleChangeMode( NorvaLix.CharaMode oldmode ) {
		// nowMode already holds the new mode; the handling here runs before base.battleChangeMode.
		switch( nowMode ) {
		case NorvaLix.CharaMode.None:
			isSoulGemInit = false;
			DiscardMagicaAttack();
			break;
		case NorvaLix.CharaMode.RouletteWait:
			// RouletteWait does a full reset before switching to gem form, so the switch always
			// runs because isSoulGemInit is cleared.
			resetMagicaData();
			TransformSoulGem(true);
			attackCancel = false;
			attackDiscard = false;
			break;
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
			TransformSoulGem(true);
			attackCancel = false;
			attackDiscard = false;
			break;
		case NorvaLix.CharaMode.HitSkill:
		case NorvaLix.CharaMode.TapSkill:
			// HitSkill and TapSkill return to the normal body; TransformSoulGemUpdate picks its
			// delay from these two modes.
			TransformSoulGem(false);
			break;
		case NorvaLix.CharaMode.Standby:
			// Standby goes to gem form only while standbySoulGem is set; any switch to normal
			// clears that flag.
			if( standbySoulGem ) {
				TransformSoulGem(true);
				attackCancel = false;
				attackDiscard = false;
			}
			else {
				TransformSoulGem(false);
			}
			break;
		case NorvaLix.CharaMode.Win:
		case NorvaLix.CharaMode.Lose:
		case NorvaLix.CharaMode.Transform:
			// Hit stop is ended first so the switch coroutine and any waits are not held up.
			NotifyEndHitStop();
			TransformSoulGem(false);
			CancelMagicaAttack();
			break;
		case NorvaLix.CharaMode.Dead:
			NotifyEndHitStop();
			// Dead also ends the boost, restoring gravity, collider and the centered position.
			setMagicaMove (false, true, true);
			TransformSoulGem(false);
			DiscardMagicaAttack();
			break;
		case NorvaLix.CharaMode.Out:
		case NorvaLix.CharaMode.DeadOut:
		case NorvaLix.CharaMode.LoseAWave:
			NotifyEndHitStop();
			DiscardMagicaAttack();
			break;
		}
		
		base.battleChangeMode (oldmode);
	}
	/// <summary>
	/// With soul gems enabled, the running skill runs only on the field; without them it always
	/// passes to the base.
	/// </summary>
	public override void GoRunningSkill()
	{
		// フィールドとソウルジェムスキル以外は無視
		if( enableSoulGem && ! IsField() ) {
			return;
		}
		base.GoRunningSkill();
	}

#region ソウルジェム制御

	// ソウルジェムに切り替え
	protected void TransformSoulGem(bool isGem)
	{
		// 切り替えが存在する場合
		if( enableSoulGem ) {
			// 切り替えずに待機状態にする場合
			if( ! isGem ) {
				// A switch to normal clears standbySoulGem, so later Standby modes stay in normal
				// form.
				standbySoulGem = false;
			}
			
			// 前回とは違う状態か
			if (isSoulGemInit == false || isGem != IsSoulGem) {
				// Started by name so it can be stopped by name: a pending switch is dropped and
				// only the latest request completes.
				StopCoroutine ("TransformSoulGemUpdate");
				StartCoroutine ("TransformSoulGemUpdate", isGem);
			} 
		}
	}

	// ソウルジェムに切り替え(実行用)
	private IEnumerator TransformSoulGemUpdate(bool isGem)
	{	
		// ヒットストップが解除されるまで待機
		while( isHitStop ) {
			// The form is not changed while a hit stop is running.
			yield return new WaitForEndOfFrame();
		}
		
		// 同じ状態だったら中断
		if (isSoulGemInit == true && isGem == IsSoulGem) {
			// Checked again after the wait because another request or reset may have changed the
			// state.
			yield break;
		}

		// ステータス更新
		isSoulGem = isGem;
		isSoulGemInit = true;
			
		// まずモード設定による処理
		if (isSoulGem == true) {
			// ジェム化状態に変更
			myAvatar.SetBaseAnimation(IDLE_SOUL_GEM);
			ChangeBodyToGem( true,false );
			
			// 武器を消す
			SetWeapon ( false );

		// ジェム化状態変更:ジェム化状態解除
		}else{
			// モーションを待機に戻す
			// ※ステータス じぇん に変わるスキルでAnimationの揺らぎを防ぐ
			myAvatar.SetSkillAnimation(IDLE_NORMAL, WrapMode.Default, 0f, false);
			// In gem form the weapon mesh is also hidden; here the base idle is restored.
			myAvatar.SetBaseAnimation(IDLE_NORMAL);
			
			// 通常スキルに戻る時間に変更
			// 状態変更スキルを使う
			if( useChangeFromGemSkill )
			{
				// 事前通知スキルを発動
				goSkill(changeFromGemSkillName, false, false);
			}
			
			// 時間を求める
			float delay = 0;
			// Delay by mode: HitSkill uses gemTransformHitDelayTime, TapSkill uses
			// gemTransformTapDelayTime and shows the body at once while leaving the gem mesh, and
			// any other mode uses gemTransformStandbyDelayTime.
			if( nowMode == NorvaLix.CharaMode.HitSkill ) {
				delay = gemTransformHitDelayTime;
			}
			else if( nowMode == NorvaLix.CharaMode.TapSkill ) {
				delay = gemTransformTapDelayTime;
				// 直接叩いた場合は攻撃スキルにあわせて切り替え
				ChangeBodyToGem( false, true );
			}
			else {
				delay = gemTransformStandbyDelayTime;
			}
			
			// ボディ切り替え
			changeSoulGemInvalidTime = 0.25f;
			// After the delay and any hit stop, the gem mesh is hidden and the body shown.
			yield return StartCoroutine(waitTime(delay));

			// ヒットストップが解除されるまで待機
			while( isHitStop ) {
				yield return null;
			}
			ChangeBodyToGem( false,false );
		}
	}

	// ボディ類切り替え
	protected virtual void ChangeBodyToGem( bool isGem, bool bodyOnly ) {
		// The body is always set opposite to isGem; bodyOnly leaves the gem mesh as it is. Each
		// renderer is written only when its state differs.
		if( ! bodyOnly && meshSoulGem && meshSoulGem.enabled != isGem ) {
			meshSoulGem.enabled = isGem;
		}
		if( meshBody && meshBody.enabled != !isGem ) {
			meshBody.enabled = !isGem;
		}
	}
	
	// 武器切り替え
	protected virtual void SetWeapon ( bool enable ) {
		// Skips a missing weapon renderer and writes only when the state changes.
		if( meshWeapon && meshWeapon.enabled != enable ) {
			meshWeapon.enabled = enable;
		}
	}

	// GoeBodyOption主に装着時取得
	private bool SetMyMeshs()
	{
		// スキン測定（基本装備をすぐ装着しない場合があるから）
		var nowEquipData = myAvatar.GetNowEquip();
		// Without an equip nothing is assigned and false is returned, so the caller retries later;
		// on success the current form is applied and the weapon hidden.
		if (nowEquipData == null) {
			return false;
		}

		if (0 <= indexBody && indexBody < nowEquipData.equipSkinRenderers.Count)
			meshBody = nowEquipData.equipSkinRenderers[indexBody];
		
		if (0 <= indexSoulGem && indexSoulGem < nowEquipData.equipSkinRenderers.Count)
			meshSoulGem  = nowEquipData.equipSkinRenderers[indexSoulGem];
		
		if (0 <= indexWeapon && indexWeapon < nowEquipData.equipSkinRenderers.Count)
			meshWeapon = nowEquipData.equipSkinRenderers[indexWeapon];

		// ソウルジェム化状態
		ChangeBodyToGem( isSoulGem, false);
		
		// 武器は元の状態に戻しておく
		SetWeapon (false);
		
		return true;
	}
	
#endregion
	
	// 現在の回避アクション取得
	public bool IsMagicaNormalSkill() {
		// Read-only views of magicaAttackType for other classes.
		return magicaAttackType == MagicaAttackType.NormalSkill;
	}
	public bool IsMagicaTapSkill() {
		return magicaAttackType == MagicaAttackType.TapSkill;
	}

	// プロパティ
	public bool IsSoulGem { get { return isSoulGem; } }

	// 共通の目標地点を設定
	protected void setSearchPositionAndDirection(Vector3 pos, float dir) {
		// Only the z part of the position is kept; searches work along z only.
		nowSearchPositionZ = pos.z;
		nowSearchDirectionZ = dir;
	}

	// ターゲット検索
	protected enum SearchHookMode {
		None = 0,
		ExcludePrevID,		// 前回攻撃した敵以外
		ExcludeAllID,		// 今回回避中に攻撃した敵以外
	}
	protected enum SortHookMode {
		None = 0,
		Random,		// ランダム
		Length,		// 近い新
		Rare,
	}
	/// <summary>
	/// Collects enemies inside a z range in front of and behind basez and picks the first after
	/// sorting. With basez 10, forwardLen 8 and backLen 2, a basedir of 1 gives min 8 and max 18,
	/// and a basedir of -1 gives min 2 and max 12.
	/// </summary>
	protected bool searchHookTarget (bool weakPoint, float basez, float basedir, float forwardLen, float backLen, SortHookMode sortMode, SearchHookMode searchMode) {
		// 攻撃範囲にターゲットがいるかどうか
		float min;
		float max;
		
		if (basedir < 0) {
			min = basez - forwardLen;
			max = basez + backLen;
		} else {
			min = basez - backLen;
			max = basez + forwardLen;
		}
		
		// ターゲット抽出
		List<int> tergetList = new List<int> ();
		List<float> tergetListPriority = new List<float>();
		// Entries that are not NorvaLixController2 become null through the as cast and are
		// skipped.
		ArrayList enemys = NorvaLixManager.Instance.enemyUnits;
		
		for (int i = 0;i < enemys.Count; i++) {
			NorvaLixController2 bc = enemys [i] as NorvaLixController2;
			
			if (bc != null) {
				// 攻撃対象外のキャラ
				if (!bc.IsBattle ()) {
					continue;
				}

				// 判定エリア内にいるかチェック
				Vector3 p = Vector3.zero;
				float radius = 1.0f;
				bc.GetTargetPointAndRadius(out p, out radius);
				// An enemy counts when its sphere along z, from p.z - radius to p.z + radius,
				// overlaps the range.
				if( p.z+radius >= min && p.z-radius <= max ) {
					int id = bc.GetID ();
					
					// 攻撃履歴がある場合
					if (attackHistoryIds.Count > 0) {
						// 前回攻撃した敵以外を対象にする場合
						if (searchMode == SearchHookMode.ExcludePrevID) {
							// History filters apply only when the history is not empty;
							// SearchHookMode.None ignores it.
							if (attackHistoryIds [ attackHistoryIds.Count-1] == id) {
								continue;
							}
						}
						// 今回回避中に攻撃した敵以外を対象にする場合
						else if (searchMode == SearchHookMode.ExcludeAllID) {
							if( attackHistoryIds.IndexOf( id ) >= 0 ) {
								continue;
							}
						}
					}
					
					// 攻撃ターゲットに追加
					if( sortMode == SortHookMode.Random ) {
						// Each new id is added at the end and swapped with a random index in
						// 0..Count-1, which shuffles the list as it grows, so element 0 is a
						// random pick.
						tergetList.Add (id);
						
						// ランダムに入れ替える
						if( tergetList.Count > 1) {
							int last = tergetList.Count-1;
							int nr = UnityEngine.Random.Range(0, tergetList.Count);
							int tmp = tergetList[last]; tergetList[last] = tergetList[nr]; tergetList[nr] = tmp;
						}
					}
					// 近い順に入れる
					else if( sortMode == SortHookMode.Length || sortMode == SortHookMode.Rare ) {
						// The list is kept sorted by ascending priority, which is the z distance
						// plus, in Rare mode, a negative rarity point. For example, an enemy at
						// distance 3 with rare 0 gets 3 - 10000 = -9997 and goes ahead of one at
						// distance 5 with rare 6 (5 + 0).
						float dist = Mathf.Abs( p.z - basez );
						// レア度を考慮した優先度
						if( sortMode == SortHookMode.Rare )
						{
							dist += GetRarePoint(bc);
						}
						if( tergetList.Count > 0 ) {
							int insertIndex = -1;
							for( int j=0; j<tergetList.Count; j++ ) {
								// 入れるべき場所を探す
								if( tergetListPriority[j] > dist ) {
									insertIndex = j;
									break;
								}
							}
							// 入れる場所を取得
							if( insertIndex >= 0 ) {
								tergetList.Insert( insertIndex, id );
								tergetListPriority.Insert( insertIndex, dist );
							}
							else {
								tergetList.Add( id );
								tergetListPriority.Add( dist );
							}
						}
						else {
							tergetList.Add( id );
							tergetListPriority.Add( dist );
						}
					}
					// そのまま入れる
					else {
						// SortHookMode.None keeps the enemy list order.
						tergetList.Add (id);
					}
				} // エリアチェック終わり
			} // 敵でないならコンティニュー
		} // ループ終わり
		
		// ターゲットいないなら終わり
		if( tergetList.Count == 0 ) {
			return false;
		}
		
		// ターゲットを決定
		int hookId = tergetList [0];
		return setHookTarget( weakPoint, hookId, myTransform.position, magicaPlayrBodyData, out hookTargetId, out hookTarget, out hookTargetPosition );
	}
	
	// レア度から使われやすさポイントを計算
	private int GetRarePoint(NorvaLixController2 bc) {
		// The rare value indexes RarePoint; a negative or out-of-range value gets -1000000, which
		// is lower than any table entry and so sorts first.
		int rare = bc.GetRare();
		// レアが大きいほどマイナス
		int point = -1000000;
		if( rare >= 0 && rare < RarePoint.Length ) {
			point = RarePoint[rare];
		}
		return point;
	}
	
	// 方向に合わせてターゲットを探す
	protected bool searchHookTargetDirection (bool weakPoint, float forwardLen, float backLen, SortHookMode sortMode, SearchHookMode searchMode) {
		// 通常方向で探す
		bool hitHookTarget = searchHookTarget (weakPoint, nowSearchPositionZ, nowSearchDirectionZ, forwardLen, backLen, sortMode, searchMode);
		
		// 中間地点 反対方向でまず探す
		if (!hitHookTarget) {
			// The flip is kept in nowSearchDirectionZ, so later searches start in the reversed
			// direction.
			nowSearchDirectionZ = -nowSearchDirectionZ;
			hitHookTarget = searchHookTarget (weakPoint, nowSearchPositionZ, nowSearchDirectionZ, forwardLen, backLen, sortMode, searchMode);
		}
		
		// 攻撃履歴を消して探す
		if (!hitHookTarget) {
			// Clearing the history lets previously attacked enemies be picked again.
			attackHistoryIds.Clear();
			hitHookTarget = searchHookTarget (weakPoint, nowSearchPositionZ, nowSearchDirectionZ, forwardLen, backLen, sortMode, searchMode);
		}
		
		// 次回の基準を算出ヒットターゲットの位置
		nowSearchPositionZ = hookTargetPosition.z;
		
		return hitHookTarget;
	}
	
	// 次の方向を探すため攻撃終了
	protected void releaseHookTarget ()	{
		// With the id zeroed, LateUpdate stops tracking and moves toward the target read
		// Vector3.zero until a new target is set.
		hookTargetId = 0;
		hookTarget = null;
		hookTargetPosition = Vector3.zero;
	}
	
	// 回避攻撃開始
	protected virtual void StartMagicaAttack (MagicaAttackType atkType, int index)
	{
		// The skill level is the index plus one, so index 0 gives level 1; magicaAttackType is not
		// changed here.
		attackCancel = false;
		attackDiscard = false;
		
		magicaAttackSkillLv = index + 1;
		
		oldPos = myTransform.position;
	}

	// 回避攻撃キャンセル
	protected virtual void CancelMagicaAttack ()
	{
		// Only raises the flag; movement and locks are left running.
		attackCancel = true;
	}
	
	// 回避攻撃終了
	protected virtual void DiscardMagicaAttack ()
	{
		// Unlike a cancel, this also drops the lock and stops the movement tweens; the moveRot
		// tween keeps running.
		attackDiscard = true;
		unlockHookTarget();
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
		FixedLeftRightTransform ();
	}
	
	// 攻撃移動等の制御
	protected void setMagicaMove (
			bool sw,					// True:ブーストを行う / False:ブーストを行わない
			bool changeGravity,			// ブースト移動中は重力を切る
			bool changeCollider = true	// ブースト移動中は当たり判定を切る
		)
	{
		// Turning on sets nowOffsetX to offsetX, which Update turns into the model offset
		// min(nowOffsetX / max(scale.z, 0.01), 30): with offsetX 20, a scale.z of 1 gives 20 and a
		// scale.z of 0.5 gives 40, capped to 30.
		if (sw) {
			// 重力変更
			if (changeGravity) {
				myRigidbody.useGravity = false;
				if( ! myRigidbody.isKinematic ) {
					myRigidbody.velocity = Vector3.zero;
				}
				gravityOffFlag = true;
			} else {
				gravityOffFlag = false;
			}
			
			// 当たり判定
			if (changeCollider) {
				SetColliderHit (false);
				collisionOffFlag = true;
			}
			
			// モデル横移動　開始
			nowOffsetX = offsetX;
			oldPos = myTransform.position;
			
			attackHistoryIds.Clear();
			attackCancel = false;
			attackDiscard = false;
			
			// disableOutCheck stays set for the whole boost and is cleared when it is turned off.
			disableOutCheck = true;
			
		} else {
			// 重力変更
			if (changeGravity) {
				myRigidbody.useGravity = true;
				if( ! myRigidbody.isKinematic ) {
					myRigidbody.velocity = Vector3.zero;
				}
				gravityOffFlag = false;
			} else {
				gravityOffFlag = false;
			}
			
			// 当たり判定
			if (changeCollider) {
				SetColliderHit (true);
				collisionOffFlag = false;
			}
			
			// モデル横移動
			nowOffsetX = 0.01f;
			Vector3 cpos = myTransform.position; cpos.x = 0; myTransform.position = cpos;

			attackHistoryIds.Clear();
			
			disableOutCheck = false;
		}
	}
	
	// 重力切り替え
	protected void setMagicaGravity (bool sw, float velocityPower = 0.0f) {
		// velocityPower scales the current velocity of a non-kinematic body: the default 0 stops
		// it, 1 keeps it and 0.5 halves it. The flag is updated so Update's gravity check agrees.
		if (sw) {
			// 重力変更
			myRigidbody.useGravity = true;
			if( ! myRigidbody.isKinematic ) {
				myRigidbody.velocity = myRigidbody.velocity * velocityPower;
			}
			gravityOffFlag = false;
		} else {
			myRigidbody.useGravity = false;
			if( ! myRigidbody.isKinematic ) {
				myRigidbody.velocity = myRigidbody.velocity * velocityPower;
			}
			gravityOffFlag = true;
		}
	}
	
	// 魔法少女だけを強調するカメラ処理を行う
	protected void adjustCameraCharacter (
			float customMoveHokanTime = 0.3f,
			float customDistHokanTime = 0.3f)
	{
		// Only in Game mode and outside the battle states CheckCameraMove excludes.
		NorvaLixManager pm = NorvaLixManager.Instance;
		if (pm == null) {
			return;
		}
		
		if (pm.battleMode != NorvaLixManager.BattleMode.Game) {
			return;
		}
		
		// 限定状態なら中断
		if( ! CheckCameraMove() ) {
			return;
		}
		
		pm.GetCameraScr().SetAutoCameraToCharacterLock (
			myGameObject, 5, customMoveHokanTime, customDistHokanTime,
			false, 0.0f, false, false, Goe2DCameraController.EndLimitMode.None);
	}
	
	// 魔法少女と敵キャラボス全体が映るようにカメラを制御する
	protected void adjustCameraAllCharacter (
			float customHokanTime = 0.6f)
	{
		// Same conditions as adjustCameraCharacter, but frames this character together with all
		// others.
		NorvaLixManager pm = NorvaLixManager.Instance;
		if (pm == null) {
			return;
		}
		
		if (pm.battleMode != NorvaLixManager.BattleMode.Game) {
			return;
		}
		
		// 限定状態なら中断
		if( ! CheckCameraMove() ) {
			return;
		}
		
		pm.GetCameraScr().SetAutoCameraToAllCharacter (
			customHokanTime, myTransform, 3, false,
			false, Goe2DCameraController.EndLimitMode.None);	
	}
	
	// ターゲットをロックする
	protected void lockHookTarget (Vector3 offset)
	{
		// 動作を止める
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
		
		// 座標更新
		moveHookTargetOffset = offset;
		lockHookTargetFlag = true;
	}
	
	// ターゲットロック解除
	protected void unlockHookTarget ()
	{
		moveHookTargetOffset = Vector3.zero;
		lockHookTargetFlag = false;
	}
	
	// 座標移動を止める
	protected void stopMove ()
	{
		// The lock is released too, so LateUpdate no longer pins the character.
		unlockHookTarget ();
		
		// 動作を止める
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
	}
	
	// 座標移動する
	protected void startMove (Vector3 spos, Vector3 epos, float movetime, iTween.EaseType easeType)
	{
		// Every start method first drops the lock and stops both movement tweens, so only one
		// movement runs at a time; the 0 to 1 tween value is the lerp factor for updatePos.
		unlockHookTarget ();
		
		// 動作を止める
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
		
		// 座標更新
		moveStartPos = spos;
		moveEndPos = epos;
		moveNowPos = spos;
		movePosEaseType = easeType;
		moveHookTarget = false;
		
		// 移動開始
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "movePos",
				"from", 0.0f,
				"to",  1.0f,
				"time", movetime,
				"easetype", easeType,
				"onupdate", "updatePos"
			));
	}
	
	// 目標地点に座標移動する
	protected void startMoveHookTarget (Vector3 spos, float movetime, iTween.EaseType easeType, Vector3 offset)
	{
		// No end point is stored: updatePos reads hookTargetPosition on every step, so the move
		// follows a target that moves.
		unlockHookTarget();
		
		// 動作を止める
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
		
		// 座標更新
		moveStartPos = spos;
		moveNowPos = spos;
		movePosEaseType = easeType;
		moveHookTarget = true;
		moveHookTargetOffset = offset;
		
		// 移動開始
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "movePos",
				"from", 0.0f,
				"to",  1.0f,
				"time", movetime,
				"easetype", easeType,
				"onupdate", "updatePos"
			));
	}
	
	// 座標移動の更新処理
	private void updatePos (float value)
	{
		// 目標地点へ
		if (moveHookTarget) {
			// The sideways moveXOffset is added on x after the lerp.
			moveNowPos = Vector3.Lerp (moveStartPos, hookTargetPosition + moveHookTargetOffset, value);
		}
		// 座標指定
		else {
			moveNowPos = Vector3.Lerp (moveStartPos, moveEndPos, value);
		}
		
		// 移動量更新
		myTransform.position = moveNowPos + new Vector3(moveXOffset, 0, 0);
	}

	// 高さ付き座標移動する
	protected void startMoveWithHeight (Vector3 spos, Vector3 epos, float movetime, iTween.EaseType easeType, float height, float heightTime)
	{
		// The height tween rises over half of heightTime with easeOutSine, and completeHeight
		// falls over the other half with easeInSine; a heightTime of 1.0 gives 0.5 s up and 0.5 s
		// down.
		unlockHookTarget ();
		
		// 動作を止める
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
		
		// 座標更新
		moveNowHeight = 0;
		moveHeightTime = heightTime*0.5f;
		moveStartPos = spos;
		moveEndPos = epos;
		moveNowPos = spos;
		movePosEaseType = easeType;
		moveHookTarget = false;

		// 時間更新
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "movePos",
				"from", 0.0f,
				"to",  1.0f,
				"time", movetime,
				"easetype", easeType,
				"onupdate", "updatePosWithHeight"
		));
		// Both tweens write the position from moveNowPos plus moveNowHeight, so the result does
		// not depend on which callback runs first.
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "moveHeight",
				"from", 0.0f,
				"to",  height,
				"time", moveHeightTime,
				"easetype", iTween.EaseType.easeOutSine,
				"onupdate", "updateHeight",
				"oncomplete", "completeHeight"
		));
	}

	// 高さ付き座標移動の更新処理
	private void updatePosWithHeight (float value)
	{
		// 目標地点へ
		if (moveHookTarget) {
			moveNowPos = Vector3.Lerp (moveStartPos, hookTargetPosition + moveHookTargetOffset, value);
		}
		// 座標指定
		else {
			moveNowPos = Vector3.Lerp (moveStartPos, moveEndPos, value);
		}
		
		// 移動量更新
		Vector3 adjustPos = moveNowPos;
		adjustPos.y += moveNowHeight;
		myTransform.position = adjustPos + new Vector3(moveXOffset, 0, 0);
	}

	// 高さ付き座標移動の高さ処理
	private void updateHeight (float value)
	{
		// Shared by the rise and fall tweens of startMoveWithHeight.
		moveNowHeight = value;
		Vector3 adjustPos = moveNowPos;
		adjustPos.y += moveNowHeight;
		myTransform.position = adjustPos + new Vector3(moveXOffset, 0, 0);
	}
	
	// 高さ付き座標移動の高さ終了
	private void completeHeight ()
	{
		// 下がる時間実行
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "moveHeight",
				"from", moveNowHeight,
				"to",  0.0f,
				"time", moveHeightTime,
				"easetype", iTween.EaseType.easeInSine,
				"onupdate", "updateHeight"
			));
	}

	// 高さ保持付き座標移動
	protected void startMoveWithHeight2 (Vector3 spos, Vector3 epos, float movetime, iTween.EaseType easeType, float height, float heightTime)
	{
		// Here the height tween runs linearly from 0 to 1 over the whole heightTime, and
		// updateHeight2 shapes that into an arc scaled by moveTargetHeight.
		unlockHookTarget ();
		
		// 動作を止める
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
		
		// 座標更新
		moveNowHeight = 0;
		moveHeightTime = heightTime;
		moveTargetHeight = height;
		moveStartPos = spos;
		moveNowPos = spos;
		moveEndPos = epos;
		movePosEaseType = easeType;
		moveHookTarget = false;
		moveHookTargetOffset = Vector3.zero;
		moveHookLockAfter = false;
		
		// 移動開始
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "movePos",
				"from", 0.0f,
				"to",  1.0f,
				"time", movetime,
				"easetype", easeType,
				"onupdate", "updatePosWithHeight2"
			));
		
		// 高さ更新
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "moveHeight",
				"from", 0.0f,
				"to",  1.0f,
				"time", moveHeightTime,
				"easetype", iTween.EaseType.linear,
				"onupdate", "updateHeight2"
			));
	}
	
	// 目標地点に高さ保持付き座標移動する
	protected void startMoveWithHeight2HookTaret (Vector3 spos, float movetime, iTween.EaseType easeType, float height, float heightTime, Vector3 offset, bool lockAfter)
	{
		// Like startMoveWithHeight2, but the end point follows hookTargetPosition; with lockAfter
		// set, completePosWithHeight locks onto the target when the position tween ends.
		unlockHookTarget ();
		
		// 動作を止める
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
		
		// 座標更新
		moveNowHeight = 0;
		moveHeightTime = heightTime;
		moveTargetHeight = height;
		moveStartPos = spos;
		moveNowPos = spos;
		movePosEaseType = easeType;
		moveHookTarget = true;
		moveHookTargetOffset = offset;
		moveHookLockAfter = lockAfter;
		
		// 移動開始
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "movePos",
				"from", 0.0f,
				"to",  1.0f,
				"time", movetime,
				"easetype", easeType,
				"onupdate", "updatePosWithHeight2",
				"oncomplete", "completePosWithHeight"
		));
		
		// 高さ更新
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "moveHeight",
				"from", 0.0f,
				"to",  1.0f,
				"time", moveHeightTime,
				"easetype", iTween.EaseType.linear,
				"onupdate", "updateHeight2"
		));
	}
	
	// 座標も高さ移動と同時に変更
	private void updatePosWithHeight2 (float value)
	{
		// 目標地点へ
		if (moveHookTarget) {
			moveNowPos = Vector3.Lerp (moveStartPos, hookTargetPosition + moveHookTargetOffset, value);
		}
		// 座標指定
		else {
			moveNowPos = Vector3.Lerp (moveStartPos, moveEndPos, value);
		}
		
		// 移動量更新
		Vector3 adjustPos = moveNowPos;
		adjustPos.y += moveNowHeight;
		myTransform.position = adjustPos + new Vector3(moveXOffset, 0, 0);
	}
	
	// 座標も移動完了時
	private void completePosWithHeight ()
	{
		// ロックするか
		if (moveHookLockAfter) {
			// Keeps the offset used during the move, so the lock starts where the move ended.
			lockHookTarget (moveHookTargetOffset);
		}
	}
	
	// 高さ移動と同時に変更
	private void updateHeight2 (float value)
	{
		// 山形に変換（ゼロで小さく！）
		float mul = value;
		if (mul > 0.5f) { mul = 1.0f - mul; }	// 0～1～0～
		mul = Mathf.Clamp01 (mul * 2.0f);		// 0～1～1～
		
		// 減速のイージング
		mul = 1.0f - mul;
		mul = mul * mul;						// 0～x
		mul = Mathf.Clamp01 (1.0f - mul);		// 1～0
		
		// 山形とかけて変更
		moveNowHeight = moveTargetHeight * mul;
		Vector3 adjustPos = moveNowPos;
		adjustPos.y += moveNowHeight;
		adjustPos.x += moveXOffset;
		myTransform.position = adjustPos;
	}

	// 移動後減速
	protected void startSlowdownMove (Vector3 dir, float speed, float mtime, iTween.EaseType easeType)
	{
		// The tween runs from 1 to 0 and is used as a speed factor; the hook lock is not released
		// here.
		iTween.StopByName (myGameObject, "movePos");
		iTween.StopByName (myGameObject, "moveHeight");
		
		slowdownDir = dir;
		slowdownSpeed = speed;
		
		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "movePos",
				"from", 1.0f,
				"to",  0.0f,
				"time", mtime,
				"easetype", easeType,
				"onupdate", "updateSlowdown"
		));
	}
	
	// 移動後減速の更新処理
	private void updateSlowdown (float value)
	{
		// Moves speed * dir * deltaTime * value per frame: with speed 10, value 0.5 and a 0.02 s
		// frame, the step is 0.1 units.
		Vector3 cpos = myTransform.position - new Vector3 (moveXOffset, 0, 0);
		Vector3 mdir = slowdownSpeed * slowdownDir * Time.deltaTime * value;
		// moveXOffset is taken out of the current position and added back, so the sideways offset
		// stays fixed while this tween runs.
		myTransform.position = cpos + mdir + new Vector3 (moveXOffset, 0, 0);
	}

	// 回転する
	protected void startRotation (Quaternion sq, Quaternion eq, float mtime, iTween.EaseType easeType)
	{
		// Uses its own tween name, so the movement stop calls leave the rotation running.
		iTween.StopByName (myGameObject, "moveRot");
		magicaMoveStartQuat = sq;
		magicaMoveEndQuat = eq;
		magicaMoveNowQuat = sq;

		iTween.ValueTo (
			myGameObject,
			iTween.Hash (
				"name", "moveRot",
				"from", 0.0f,
				"to", 1.0f,
				"time", mtime,
				"easetype", easeType,
				"onupdate", "updateRot"
		 ));
	}
	
	protected void startRotation (Transform t, Vector3 dir, float mtime, iTween.EaseType easeType)
	{
		Quaternion sq = t.rotation;
		// The end rotation looks along dir with world up; the start is the transform's current
		// rotation.
		Quaternion eq = Quaternion.LookRotation (dir, Vector3.up);
		startRotation (sq, eq, mtime, easeType);
	}

	// 回転の更新処理
	private void updateRot (float value)
	{
		// The tween value 0 to 1 is the slerp factor between the stored rotations.
		magicaMoveNowQuat = Quaternion.Slerp (magicaMoveStartQuat, magicaMoveEndQuat, value);
		myTransform.rotation = magicaMoveNowQuat;
	}

	// 弾の生成
	protected void spawnBullet (string assetName, Vector3 pos, Quaternion rot, bool copyAtkPower, bool usePowerUp)
	{
		// With usePowerUp the skill scale sets both the bullet's transform scale and its skill
		// scale; otherwise both are 1.
		float scale = 1.0f;
		if (usePowerUp) {
			scale = mySkillManager.GetSkillScale();
		}
		
		GameObject myObject = BriterenPatchManager.Instance.GetAssetBundleObject (myGameObject, assetName) as GameObject;
		GameObject bullet = BriterenObjectPoolManager.Instance.CreatePooled (myGameObject, myObject, pos, rot);
		
		if (bullet) {
			NorvaLixController2 bcon = bullet.GetComponent<NorvaLixController2> ();
			// The bullet is tagged with this controller's id as top owner and parented under the
			// battle objects node.
			bcon.GetSkillManager ().SetTopOwnerID (GetID ());
			bcon.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
			bcon.myTransform.localScale = new Vector3(scale, scale, scale);
			bcon.GetSkillManager().SetSkillScale(scale);
			
			if (copyAtkPower) {
				bcon.atkPower = GetAtkPower ();
			}
			// Hit power is always copied, while attack power is copied only when copyAtkPower is
			// set.
			bcon.hitRituPower = GetAtkHitPower ();
			
			// パワーアップセットアップ↑じゃないとレベルダウン食らう
			bcon.SetParentBattleController(this);
			
			// 武器属性
			bcon.attributeType = GetAtkAttribute();
		}
	}

	// ターゲットへ最後まで回転を止める
	protected void lockHookRotation (HookRotationMode rmode) {
		// LateUpdate keeps turning toward hookTargetPosition until unlockHookRotation sets the
		// mode back to None.
		hookRotationMode = rmode;
	}
	
	// ターゲットへの回転を止める
	protected void unlockHookRotation () {
		hookRotationMode = HookRotationMode.None;
	}
	
	// 弾が対象にする場所を取得（対象は弱点ならしている）
	protected Transform getBombTarget (int eneid)
	{
		// An id of 0, a missing controller or a stopped one gives null. An avatar with weak points
		// gives a random weak point, falling back to the avatar's target transform when that entry
		// is null; without an avatar, the controller's own target transform is used.
		Transform bombTarget = null;
		if (eneid != 0) {
			NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(eneid);
			if (bc == null) {
				return null;
			}
			
			if (!bc.IsRunning ()) {
				return null;
			}
			
			BriterenAvatar av = bc.GetAvatar ();
			if (av) {
				List<BriterenAvatarWeakPoint> weakList = av.GetWeakPointList ();
				if (weakList != null && weakList.Count > 0) {
					int r = UnityEngine.Random.Range(0, weakList.Count);
					BriterenAvatarWeakPoint wp = weakList [r];
					
					if (wp != null) {
						bombTarget = wp.myTransform;
					} else {
						bombTarget = av.GetTargetTransform ();
					}
				} else {
					bombTarget = av.GetTargetTransform ();
				}
			} else {
				bombTarget = bc.GetTargetTransform ();
			}
		}
		
		return bombTarget;
	}
	
	// 攻撃した経歴を追加する
	protected void AddAttackHistory(int id) {
		// Appended at the end, so this id is what ExcludePrevID compares against until the next
		// add or clear.
		attackHistoryIds.Add(id);
	}
	
	
	// 状態変更スキル前のまじ技設定を無視する
	protected void IgnoreMagicaSkillPreviewData() {
		// Restores the defaults that Awake may have replaced from preview data.
		standbySoulGem = false;
		useChangeFromGemSkill = true;
	}
	
	// 魔女ステージのお知らせ内容
	protected bool CheckMajoStageSpecialBuffTelop() {
		// Outside Game mode this is always false; in Game mode it is true only for the two area
		// numbers checked.
		if( NorvaLixManager.Instance.battleMode != NorvaLixManager.BattleMode.Game ) {
			return false;
		}
		if( NorvaLixManager.Instance.nowAreaNo == 183 || NorvaLixManager.Instance.nowAreaNo == 856 ) {
			return true;
		}
		return false;
	}
	
	// 敵に状態変更ステータスを付与
	public override BriterenNpcBuff GetSpecialBuffAbility(){
		// The default enum value means no type is set; otherwise a new buff with this type, 0 as
		// its second argument, the job id and the NPC flag is returned.
		if( majoStageTelopType != default(BriterenNpcBuff.Types) && CheckMajoStageSpecialBuffTelop() ) {
			return new BriterenNpcBuff(majoStageTelopType, 0) { JobID = GetJob(), charaNpcFlag = true };
		}
		return null;
	}
	
	// 装備補正の回避
	public override int GetDefBlockPower() {
		// The body data bonus is added to the base value and the sum clamped to 0..10000; 9500 +
		// 800 gives 10000.
		int power = base.GetDefBlockPower();
		// ソウルジェム補正
		if( magicaPlayrBodyData != null ) {
			power += magicaPlayrBodyData.GetIntData((int)MagicaPlayerBodyDataIndex.I_BlockDamage);
		}
		return Mathf.Clamp(power, 0, 10000);
	}
	/// <summary>
	/// Same pattern: base value plus the body data entry, clamped to 0..10000.
	/// </summary>
	protected override int GetBadStatusBlockPower() {
		int power = base.GetBadStatusBlockPower();
		// ソウルジェム補正
		if( magicaPlayrBodyData != null ) {
			power += magicaPlayrBodyData.GetIntData((int)MagicaPlayerBodyDataIndex.I_BlockBadStatus);
		}
		return Mathf.Clamp(power, 0, 10000);
	}
	/// <summary>
	/// Same pattern, reading the body data entry at I_BlockBadStatus.
	/// </summary>
	protected override int GetDeathDamageBlockPower() {
		int power = base.GetDeathDamageBlockPower();
		// ソウルジェム補正
		if( magicaPlayrBodyData != null ) {
			power += magicaPlayrBodyData.GetIntData((int)MagicaPlayerBodyDataIndex.I_BlockBadStatus);
		}
		return Mathf.Clamp(power, 0, 10000);
	}
	
	// ボディの値取得構造
	protected enum MagicaPlayerBodyDataIndex
	{
		/// <summary>
		/// The values are indices passed to GetIntData of the body data.
		/// </summary>
		I_BlockDamage = 10,
		I_BlockBadStatus = 11,
	}
	/// <summary>
	/// Looked up once in NotifyBattleInitialize or RestartSkillPreView and guarded by
	/// magicaPlayerBodyDataFlag.
	/// </summary>
	protected BriterenMagicaPlayerBodyData magicaPlayrBodyData = null;
	private bool magicaPlayerBodyDataFlag = false;
	
	// 指定の特殊装備をしているか
	protected bool CheckSpecualWeapon() {
		// Game mode compares the equipped weapon and other modes compare the preview weapon id; an
		// id of 0 never matches.
		if( GoeUserStatusManager.Instance == null ) {
			return false;
		}
		
		// 装備ID
		int nowWeaponId = 0;
		if( NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Game ) {
			nowWeaponId = GetEquipWeaponItemId();
		}
		else {
			// プレビュー用の武器ID
			nowWeaponId = NorvaLixManager.Instance.preViewEquipItemID;
		}
		
		if( nowWeaponId != 0 && nowWeaponId == specialWeaponId ) {
			return true;
		}
		return false;
	}
	
	// アセットバンドルからメインスキルを取得
	protected GoeSkill2 ExecSkill(bool main, string skillName) {
		// エフェクト実行
		GameObject go = null;
		// main selects the main pool skill call and otherwise the parallel one; both take this
		// controller's attack values. The skill component is returned, or null when nothing was
		// created.
		if (main) {
			go = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), skillName, GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0 );
		} else {
			go = mySkillManager.ExecParallelAssetPoolSkill(GetTopOwnerID(), GetID(), skillName, GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0 );
		}
		
		// 念のためチェック
		if (go != null) {
			return go.GetComponent<GoeSkill2>();
		}
		
		// 取得できなかった
		return null;
	}
	
	// カメラの強制移動を行うかどうか
	protected bool CheckCameraMove() {
		// 表示切替ならチェック
		switch( NorvaLixManager.Instance.battleState ) {
		// Camera moves are skipped during wave changes, wave selection, win and lose.
		case NorvaLixManager.BattleState.NextWave:
		case NorvaLixManager.BattleState.SelectExWave:
		case NorvaLixManager.BattleState.SelectPayWave:
		case NorvaLixManager.BattleState.Win:
		case NorvaLixManager.BattleState.Lose:
			return false;
		default:
			break;
		}
		return true;
	}
	
	// カメラ移動の比較調整
	protected void AdjustBattleCameraPosition(float hokanTime, bool mine, Vector3 pos1, float size1, Vector3 pos2, float size2, float cameraSize, 
		bool usePositionCamera = false, bool freeY = false,  bool limitOff = false, Goe2DCameraController.EndLimitMode endLimitMode = Goe2DCameraController.EndLimitMode.None, bool enablePreView = false) {
		
		// Only in Game mode unless enablePreView is set, and only when CheckCameraMove allows it.
		NorvaLixManager pm = NorvaLixManager.Instance;
		if (pm == null) {
			return;
		}
		
		if (pm.battleMode != NorvaLixManager.BattleMode.Game && enablePreView == false) {
			return;
		}
		
		// 限定状態なら中断
		if( ! CheckCameraMove() ) {
			return;
		}
		
		Bounds bound = GetBounds();
		// With mine set, the boxes are added to this character's bounds; otherwise the first box
		// of size above 0.001 replaces them, and if neither box qualifies, the own bounds are used
		// as they are.
		bool hitFlag = mine;
		if(size1 > 0.001f)
		{
			Bounds addBound1 = new Bounds(pos1, Vector3.one * size1);
			if (hitFlag == true) {
				bound.Encapsulate(addBound1);
			} else {
				bound = addBound1;
				hitFlag = true;
			}
		}
		if(size2 > 0.001f)
		{
			Bounds addBound2 = new Bounds(pos2, Vector3.one * size2);
			if (hitFlag == true) {
				bound.Encapsulate(addBound2);
			} else {
				bound = addBound2;
				hitFlag = true;
			}
		}
		
		// 拡張
		bound.Expand(cameraSize);
		
		// 移動ビューを表示するか
		if( usePositionCamera ) {
			// バウンディングボックスからカメラサイズを求めてセットする、スピードの変化は徐々に分かれる様にしてあります
			if(pm.GetCameraScr().CheckAutoCameraLock() == false)
			{
				// Used only while no auto camera lock is active: the view centers on the box with
				// size extents.y, raised to at least cameraMinSize.
				Vector3 pos = bound.center;
				float size = bound.extents.y;
				
				// 最低でもminSizeはあるように
				size = Mathf.Max(size, pm.GetCameraScr().cameraMinSize);
				
				pm.GetCameraScr().setAutoCameraToPosition(pos, size, hokanTime, false, false, freeY, limitOff, endLimitMode);
			}
		}
		else {
			// カメラ移動を設定する
			pm.SetAllCharacterBoundingBox(bound);
			pm.GetCameraScr().SetAutoCameraToAllCharacter(hokanTime, null, 0.0f, freeY, limitOff, endLimitMode);
		}
	}
	
	// 自身のHPを消す
	protected void CloseHpPoint() {
		// Skipped when there is no manager or no HP GUI.
		if( NorvaLixManager.Instance && NorvaLixManager.Instance.battleHpManagerGUI ) {
			NorvaLixManager.Instance.battleHpManagerGUI.CloseId( GetID() );
		}
	}
	
	// 現在地に宙に浮くかチェック
	protected bool CheckHover(float hoverCheckHeight, float hovercheckRadius)
	{
		// Sphere cast straight down from the current position with x = 0; the distance is 0.7 *
		// model scale + hoverCheckHeight, so a scale of 2 and a height of 0.5 give 1.9, and the
		// radius is scaled the same way.
		float ratio = mySkillManager.GetModelScale();
		int layerMask = (1 <<  0);
		layerMask |= ( 1 << 14);	// skycol
		layerMask |= (1 << 28);	// PlayerBullet
		layerMask |= (1 << 30);	// EnemyBullet

		// 下になにもない場合
		Vector3 rayPos = myTransform.position; rayPos.x = 0;
		float distance = 0.7f * ratio + hoverCheckHeight;
		RaycastHit hit;
		bool success = Physics.SphereCast(rayPos, hovercheckRadius * ratio, Vector3.down, out hit, distance, layerMask);

		// 画面外なら判定しない
		if(!NorvaLixManager.Instance.ContainsScreen(hit.point)) success = false;
		
		// Returns true (hovering) when nothing was hit, or when the hit point lies outside the
		// screen.
		return (!success);
	}
}
