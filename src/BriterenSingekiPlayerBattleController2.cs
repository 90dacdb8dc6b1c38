/*
 * Drives a player's aerial wire-and-dash attack, in which a skill request runs a chain of stages
 * through deviceMoveMode: HookShot picks a target point and fires the wire, Jet pulls the body
 * toward a spot beyond the target, Attack dashes through the target and spawns the sword skill,
 * and Drop lands and hands control back. Each stage runs as a coroutine started by name and ends
 * by calling ChangeDeviceMoveMode for the next one, while the movement itself is done by iTween
 * ValueTo callbacks on myGameObject. Physics and colliders are switched off during the move and
 * restored afterwards. Hit stop pauses the tweens and the wire animation, and the coroutines also
 * wait it out through waitTime or IsHitStop loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BriterenSingekiPlayerBattleController2 : BriterenPlayerBattleController2 {
    
    public enum DeviceAttackMode {
        None,
        TapSkill,
        NormalSkill,
    }

	public enum DeviceMoveMode {
		None,
		HookShot,
		Jet,
		Attack,
		Drop
	}
	
	public enum DeviceTargetMode {
		WeakPoint,
		CenterPoint,
	}
    
    public enum MoveType {
        Elen,
        Rivai,
        Mikasa,
    }

    [HeaderAttribute("ここから立体機動装置設定")]
	public MoveType moveType;
	
    /// <summary>
    /// Current stage of the aerial move; None means idle, and Update, Is2ndAttackMode and
    /// IsTapSkillInterval all read it.
    /// </summary>
    private DeviceMoveMode deviceMoveMode = DeviceMoveMode.None;
	public DeviceTargetMode deviceTargetMode = DeviceTargetMode.WeakPoint;
    protected DeviceAttackMode deviceAttackMode = DeviceAttackMode.None;
    /// <summary>
    /// Index into the skill name arrays for the skill that started the move; set by
    /// StartDeviceAttack.
    /// </summary>
    protected int deviceAttackIndex = 0;
	private bool collisionOffFlag = false;
    public bool tapSkillToDeviceAttack = true;

	// スキル名称
    public string tapHookShotSkillName;
    public string tapDeviceMoveSkillName;
    public string tapAttackSkillName;
    public string tapAttack2SkillName;
	public string tapDropSkillName;
    public string hookShotSkillName;
    public string deviceMoveSkillName;
    public string attackSkillName;
    public string attack2SkillName;
    public string dropSkillName;
    public string[] normal2SkillNames;
    public string[] tap2SkillNames;

	// 自動射出設定
	public float autoMoveTargetUpAngle = -5.0f;
	public float autoMoveTargetDownAngle = 30.0f;
	public float autoMoveTargetDistMin = 10.0f;
	/// <summary>
	/// Range for the random distance of the move end point beyond the hook target.
	/// </summary>
	public float autoMoveTargetDistMax = 15.0f;
	public float autoJetTargetAngle = 45.0f;
	public float hookShotTime = 0.2f;
	/// <summary>
	/// Duration of the pull tween and the jet tween, which run side by side during the Jet stage.
	/// </summary>
	public float pullTime = 1.2f;
	public iTween.EaseType pullEaseType = iTween.EaseType.easeOutCubic;
	public iTween.EaseType jetEaseType = iTween.EaseType.easeOutQuad;
	public float jetPower = 1.0f;

	// プレイヤー追跡
	private int hookTargetId = 0;
	private Transform hookTarget;
	private Vector3 hookTargetPosition;
	private Vector3 moveTargetPosition;
	private Vector3 jetTargetPosition;

	// 引っ張り・ジェット
	private Vector3 pullDirection;
	private float pullDist;
	private Vector3 jetDirection;
	private float jetDist;

	// アタック方向
	public bool attackDistSkillScale = false;
	/// <summary>
	/// When true, the pull tween hands over to startAttack once its value drops to autoAttackValue
	/// or below.
	/// </summary>
	private bool autoAttack = true;
	public float autoAttackValue = 0.01f;
	public float attackDist = 10.0f;
	public float attackTime = 0.3f;
	public iTween.EaseType attackEaseType = iTween.EaseType.easeOutCubic;
	public float attackSkillTime = 0.15f;
	public float mikasaAttackRotationDelayTime = 0.6f;
	public float mikasaAttackRotationTime = 0.2f;
	public float mikasa2ndAttackDist = 10.0f;
	public float mikasa2ndAttackTime = 0.3f;
	public iTween.EaseType mikasa2ndAttackEaseType = iTween.EaseType.easeOutCubic;
	public float mikasa2ndAttackSkillTime = 0.15f;
	/// <summary>
	/// The dash tween counts as finished once its value reaches this, so the end step runs without
	/// waiting for exactly 1.
	/// </summary>
	public float attackEndValue = 0.99f;
	public float attackEndForce = 0.2f;
	private Vector3 attackStartPosition;
	private Vector3 attackDirection;
	/// <summary>
	/// Dashes done in the current move; 0 selects the first-hit settings and skill names, 1 selects
	/// the second-hit ones.
	/// </summary>
	private int attackCount;

	// 後ろに倒れる・前に倒れる
	public float rotationPullDelayTime;
	public iTween.EaseType rotationPullEaseType = iTween.EaseType.easeInQuart;
	/// <summary>
	/// Fraction of pullTime used as the duration of the pull rotation tween.
	/// </summary>
	public float rotatoinPullEndTimeRatio = 0.65f;
	private Quaternion rotationStartQuat;
	public float rotatoinAttackEndTime = 0.5f;
	public iTween.EaseType rotationAttackEndEaseType = iTween.EaseType.easeOutQuad;
	private Quaternion rotationAttackEndQuat;
	public float skillEndWaitTime = 0.5f;

	// 武器スキルでのモーションオフセット
	public float offsetX = 8.0f;
	/// <summary>
	/// Current model offset; Update divides it by scale and hands it to the avatar each frame.
	/// </summary>
	private float nowOffsetX;
    public bool adjustNormalAttackCamera = true;

	// アイテムチェック
	public float itemHitRadius = 2.0f;

	// ワイヤー
	public GameObject wirePrefab;
	public Transform wireAttachTarget;
	/// <summary>
	/// Local position the wire attach target had when the wire was created; updateWireTargetOffsetX
	/// adds the offset to this base so repeated frames do not pile up.
	/// </summary>
	private Vector3 wireAttachTargetLocalOffset;
	private BriterenSingekiWire myWireScr;

	// 吹き飛ばし移動計算
	private Vector3 oldPos;

	// 足下補正
	public bool enableLandingExtension = true;
	public float landingExtensionLength = 15.0f;
	public float landingForceLength = 0.5f;
	public float landingHeight = 30.0f;
	public float limitDropHeight = 10.0f;

	// 地上データ
    private BriterenMagicaPlayerBodyData playrBodyData = null;
    /// <summary>
    /// Set after the first lookup so the body data component is searched only once, even when the
    /// lookup finds nothing.
    /// </summary>
    private bool playerBodyDataFlag = false;

	// めり込み脱出
    [HeaderAttribute("めり込み脱出設定")]
	public bool enableEscapeCollider;

    // 延長した長さを保管
	private float extensionLength;

    /// <summary>
    /// Adds every configured skill name to the list the base class loads as asset bundles, so each
    /// motion and attack skill used by the stages is available; the two arrays are added only when
    /// they are non-null.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames) {
        base.getAssetBundleNames(abnames);
        abnames.Add(tapHookShotSkillName);
        abnames.Add(tapDeviceMoveSkillName);
        abnames.Add(tapAttackSkillName);
        abnames.Add(tapAttack2SkillName);
        abnames.Add(tapDropSkillName);
        abnames.Add(hookShotSkillName);
        abnames.Add(deviceMoveSkillName);
        abnames.Add(attackSkillName);
        abnames.Add(attack2SkillName);
        abnames.Add(dropSkillName);
        if (tap2SkillNames != null) {
            foreach (string name in tap2SkillNames) { abnames.Add(name); }
        }
        if (normal2SkillNames != null) {
            foreach (string name in normal2SkillNames) { abnames.Add(name); }
        }
    }

    protected override void Awake() {
        base.Awake();
        createWireObject();
	}

	protected override void Update() {

		base.Update();

		// スキル時のモーションオフセット
        myAvatar.modelOffsetX = Mathf.Min(nowOffsetX / Mathf.Max(myTransform.localScale.z, 0.01f), 30.0f);

		// 立体機動中のアイテム取得チェック
		if(deviceMoveMode != DeviceMoveMode.None) {
			// Checks for item pickups along the line from oldPos, so items passed at high speed
			// between frames are not missed.
			updateItemHit(ItemCheckMode.Line, itemHitRadius, ref oldPos);
		}
	}

	protected override void LateUpdate() {

		base.LateUpdate();
		
		// ワイヤーの移動
		if(hookTargetId != 0 && hookTarget != null) {
			NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(hookTargetId);
			if(bc == null) {
				hookTargetId = 0;
				hookTarget = null;
				resetWireTarget();
			}
			else if(!bc.IsRunning()) {
				hookTargetId = 0;
				hookTarget = null;
				resetWireTarget();
			}
			else if(hookTarget != null) {
				// Refreshing hookTargetPosition here means later stages, such as the attack skill
				// spawn point, use where the target is now.
				hookTargetPosition = hookTarget.position;
				setWireTarget(hookTarget);
			}
		}

		// ワイヤーのオフセット
		updateWireTargetOffsetX();

		// ワイヤーの更新
		if(myWireScr) {
			myWireScr.UpdateWire(myTransform.localScale.z);
		}
    }

	// 地上データの取得
	protected BriterenMagicaPlayerBodyData getPlayerBodyData() {
		// 地上接している情報
		if(playerBodyDataFlag == false) {
			playerBodyDataFlag = true;
			playrBodyData = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
		}
		return playrBodyData;
	}

	/// <summary>
	/// Retry, continue and destroy all clear the aerial move state after the base class has handled
	/// the event.
	/// </summary>
	public override void NotifyBattleRetry() {
		base.NotifyBattleRetry();
		resetSingekiData();
	}
	public override void NotifyBattleContinue(bool powerUpFlag) {
		base.NotifyBattleContinue(powerUpFlag);
		resetSingekiData();
	}
	public override void NotifyBattleDestroy() {
		
		base.NotifyBattleDestroy();
		resetSingekiData();
	}
	
	// 立体機動情報を初期化
	protected virtual void resetSingekiData() {
		
        iTween.Stop(myGameObject);
        stopDeviceMoveCoroutine();
        StopDeviceAttack();
        setSingekiMove(false);
		// Resuming here keeps a paused hit stop state from carrying into the next move.
		NotifyEndHitStop();
		deviceMoveMode = DeviceMoveMode.None;
        deviceAttackMode = DeviceAttackMode.None;
        deviceAttackIndex = 0;

		collisionOffFlag = false;
		hookTargetId = 0;
		hookTarget = null;
		hookTargetPosition = Vector3.zero;
		moveTargetPosition = Vector3.zero;
		jetTargetPosition = Vector3.zero;
		pullDirection = Vector3.zero;
		pullDist = 0.0f;
		jetDirection = Vector3.zero;
		jetDist = 0.0f;
		autoAttack = true;
		attackStartPosition = Vector3.zero;
		attackDirection = Vector3.zero;
		rotationStartQuat = Quaternion.identity;
		rotationAttackEndQuat = Quaternion.identity;
        nowOffsetX = 0.0f;
        if(myAvatar != null) {
            myAvatar.modelOffsetX = 0.0f;
            myAvatar.UpdateOffsetX();
        }
		wireAttachTargetLocalOffset = Vector3.zero;
		oldPos = Vector3.zero;
	}

	// モードチェンジ
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {

		switch(this.nowMode) {
		case NorvaLix.CharaMode.RouletteWait:
		case NorvaLix.CharaMode.None:
			resetSingekiData();
			break;

		case NorvaLix.CharaMode.Dead:
		case NorvaLix.CharaMode.Win:
		case NorvaLix.CharaMode.Lose:
		case NorvaLix.CharaMode.Transform:
			// 地上専用の処理のため立体機動終了
            stopDeviceMoveCoroutine();
            StopDeviceAttack();
            setSingekiMove(false);
			FixedLeftRightTransform();
			break;

		case NorvaLix.CharaMode.Out:
		case NorvaLix.CharaMode.DeadOut:
		case NorvaLix.CharaMode.LoseAWave:
			// 画面外に落ちるときは立体機動を終了する
            stopDeviceMoveCoroutine();
            StopDeviceAttack();
			break;
		}

		base.battleChangeMode(oldmode);
	}

	/// <summary>
	/// Reports the second attack mode for the whole time any stage, including Drop, is running.
	/// </summary>
	public override bool Is2ndAttackMode() {
		if(deviceMoveMode != DeviceMoveMode.None) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reports the interval for every stage except None and Drop, so the Drop stage does not count.
	/// </summary>
	protected override bool IsTapSkillInterval() {

		if(deviceMoveMode != DeviceMoveMode.None &&
		   deviceMoveMode != DeviceMoveMode.Drop) {
			return true;
		}
		
		return false;
	}

	// スキル発動
	public override void GoNormalSkill(int index, bool isMain) {
        // Every normal skill request starts the aerial attack with the requested index; isMain is
        // not used here.
        StartDeviceAttack(DeviceAttackMode.NormalSkill, index);
	}

	// Tapスキル発動
	public override void GoTapSkill(int index) {
		if(tapSkillToDeviceAttack) {
            StartDeviceAttack(DeviceAttackMode.TapSkill, index);
        }
        else {
            // Falls back to the base implementation, passing skillLevel - 1 rather than index.
            base.GoTapSkill(skillLevel - 1);
        }
	}

	// ヒットストップに入ったので停止
	public override void NotifyStartHitStop() {
		// iTween.Pause freezes every tween on this object, so pull, jet, dash and rotation all
		// stop together.
		iTween.Pause(myGameObject);

		// ワイヤーも停止
		if(myWireScr) {
			myWireScr.SetAnimationSpeed(0.0f);
		}
	}
	// ヒットストップが終わったので再開
	public override void NotifyEndHitStop() {
		iTween.Resume(myGameObject);

		// ワイヤーも再開
		if(myWireScr) {
			myWireScr.SetAnimationSpeed(1.0f);
		}
	}

	// 立体機動制御
	// 立体機動モードに移行
	public void ChangeDeviceMoveMode(DeviceMoveMode newmode) {
		deviceMoveMode = newmode;
		stopDeviceMoveCoroutine();
		string cor = null;
		switch(newmode) {
		case DeviceMoveMode.None:
			hookTarget = null;
			hookTargetId = 0;
			resetWireTarget();
			break;
		case DeviceMoveMode.HookShot:
			cor = "startDeviceMoveHookShot";
			break;
		case DeviceMoveMode.Jet:
			cor = "startDeviceMoveJet";
			break;
		case DeviceMoveMode.Attack:
			cor = "startDeviceMoveAttack";
			break;
		case DeviceMoveMode.Drop:
			cor = "startDeviceMoveDrop";
			break;
		}
		if(cor != null) {
			// Starting by string is what lets stopDeviceMoveCoroutine stop these coroutines by
			// name.
			StartCoroutine(cor);
		}
	}

	// 全コルーチンを停止する
	private void stopDeviceMoveCoroutine() {
		StopCoroutine("startDeviceMoveHookShot");
		StopCoroutine("startDeviceMoveJet");
		StopCoroutine("startDeviceMoveAttack");
		StopCoroutine("startDeviceMoveDrop");
	}

	// 立体機動用のコルーチン
	// ターゲットを決めて、フック射出
	private IEnumerator startDeviceMoveHookShot() {
        while (mySkillManager.IsHitStop()) {
            yield return new WaitForEndOfFrame();
        }

		// Clears leftover tweens so the hook rotation below starts from a clean state.
		iTween.Stop(myGameObject);
		
		if(!autoTarget()) {
			// ターゲットが選択できない場合は、射出中断
			ChangeDeviceMoveMode(DeviceMoveMode.None);
			yield break;
		}

		// アイテムチェック用に位置情報を保存
		oldPos = myTransform.position;

        // 通常攻撃・特殊攻撃の場合はカメラ補正
        if (adjustNormalAttackCamera && deviceAttackMode == DeviceAttackMode.NormalSkill) {
            adjustCamera();
        }

		// DirModeをFreeに変更
		SetDirMode(NorvaLix.DirMode.Free, false);

		// 体の向きの徐々に変更する
		startRotationHook();
		
		// 射出動作開始
        if (deviceAttackMode == DeviceAttackMode.TapSkill && !string.IsNullOrEmpty(tapHookShotSkillName)) {
            GoDirectSkill(tapHookShotSkillName, false, false);
        }
        else {
		    GoDirectSkill(hookShotSkillName, false, false);
        }

		// The offset is applied at once for the hook motion and is eased back to near zero after
		// the dash.
		startModelOffsetX(offsetX, true);
		setWireLink(true);
		startWireShot();

		yield return StartCoroutine(waitTime(hookShotTime));
		ChangeDeviceMoveMode(DeviceMoveMode.Jet);
	}

	// ターゲットまで移動開始
	private IEnumerator startDeviceMoveJet() {

		// DirModeをFreeに変更
		SetDirMode(NorvaLix.DirMode.Free, false);

		// 物理を無効
		setSingekiMove(true);

        while (mySkillManager.IsHitStop()) {
            yield return new WaitForEndOfFrame();
        }

		// 引っ張りを実行
		startPull();

		// ジェットを実行
		startJet();

		// 体の向きの徐々に変更する
		startRotationPull();

		// 引っ張り動作開始
        if (deviceAttackMode == DeviceAttackMode.TapSkill && !string.IsNullOrEmpty(tapDeviceMoveSkillName)) {
            GoDirectSkill(tapDeviceMoveSkillName, false, false);
        }
        else {
		    GoDirectSkill(deviceMoveSkillName, false, false);
        }
 	}

	// ターゲットに攻撃
	private IEnumerator startDeviceMoveAttack() {

		// 攻撃モーションを開始
        if (deviceAttackMode == DeviceAttackMode.TapSkill && !string.IsNullOrEmpty(tapAttackSkillName)) {
            if (attackCount == 0) {
                GoDirectSkill(tapAttackSkillName, false, false);
            }
            else {
                GoDirectSkill(tapAttack2SkillName, false, false);
            }
        }
        else {
            if (attackCount == 0) {
                GoDirectSkill(attackSkillName, false, false);
            }
            else {
                GoDirectSkill(attack2SkillName, false, false);
            }
        }

        // モーションで突入するのをちょっとだけ待つ
        if (attackCount == 0) {
		    yield return StartCoroutine(waitTime(attackSkillTime));
        }
        else {
            yield return StartCoroutine(waitTime(mikasa2ndAttackSkillTime));
        }

		// 攻撃スキル発生
        goDeviceAttackSkill();
	}

	// ターゲットから落下
	protected virtual IEnumerator startDeviceMoveDrop() {

        if (deviceAttackMode == DeviceAttackMode.TapSkill && !string.IsNullOrEmpty(tapDropSkillName)) {
            GoDirectSkill(tapDropSkillName, false, false);
        }
        else {
		    GoDirectSkill(dropSkillName, false, false); // 落下スキル開始
        }
		while(mySkillManager.IsHitStop()) {
			yield return new WaitForEndOfFrame();
		}

		resetWireTarget();
		endWireShot();

		yield return StartCoroutine(waitTime(skillEndWaitTime));

		ResetDirLockTime();
		Vector3 dir = myTransform.forward;
		dir.x = 0.0f;
		dir.Normalize();
		SetDir(dir);
		SetDirMode(NorvaLix.DirMode.TargetEnemy, false);
		ChangeDeviceMoveMode(DeviceMoveMode.None);
	}

	// 攻撃スキル発生
	private void goDeviceAttackSkill() {
        string skillName = null;
		Vector3 spawnPos = hookTargetPosition;
		Quaternion spawnRot = myTransform.rotation;
        // 剣のスキル名
        switch (deviceAttackMode) {
            case DeviceAttackMode.TapSkill:
                if (attackCount == 0) {
                    skillName = GetTapSkillName();
                }
                else {
                    skillName = tap2SkillNames[deviceAttackIndex];
                }
                break;
            case DeviceAttackMode.NormalSkill:
                if (attackCount == 0) {
                    skillName = GetNormalSkillName();
                }
                else {
                    skillName = normal2SkillNames[deviceAttackIndex];
                }
                break;
        }
        if (!string.IsNullOrEmpty(skillName)) {
            // スキル発動
		    mySkillManager.ExecMainAssetPoolSkill(spawnPos, spawnRot,
											      GetTopOwnerID(), GetID(), skillName,
											      GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0);
        
            if (deviceAttackMode == DeviceAttackMode.TapSkill) {
            	// Only tap skills reframe the camera here; normal skills adjusted it when the hook
            	// was fired.
            	adjustTapSkillCamera();
            }
        }
	}

	// 立体機動制御
	// 攻撃モードに移行
	public void StartDeviceAttack(DeviceAttackMode atkMode, int index) {
        iTween.Stop(myGameObject);
        deviceAttackMode = atkMode;
        deviceAttackIndex = index;
		attackCount = 0;
		ChangeDeviceMoveMode(DeviceMoveMode.HookShot);
	}

	// 立体機動処理中止
	public void StopDeviceAttack() {
        iTween.Stop(myGameObject);
		nowOffsetX = 0.01f;
		hookTargetId = 0;
		hookTarget = null;
		resetWireTarget();
		endWireShot();
		setWireLink(false);
		ChangeDeviceMoveMode(DeviceMoveMode.None);
	}

	// ワイヤーのターゲットを設定
	private void setWireTarget(Transform t) {
		myWireScr.wireTarget = t;
	}
	// ワイヤーのターゲットをリセット
	protected void resetWireTarget() {
		myWireScr.wireTarget = null;
	}
	
	// ワイヤーのリンクを行うかを設定
	private void setWireLink(bool sw) {
		myWireScr.wireLinking = sw;
	}

	// ワイヤーショットを開始
	private void startWireShot() {
		myWireScr.StartWireAnimation();
	}

	// ワイヤーショットを終了
	protected void endWireShot() {
		myWireScr.EndWireAnimation();
	}

	// ターゲットを決める
	// 成功失敗を返す
	private bool autoTarget() {
		// Target決定
		hookTargetId = GetEnemyTargetID();
		hookTarget = null;
		if(hookTargetId != 0) {
			NorvaLixController2 targetBc = GoeSkillPoolManager.Instance.GetBattleController(hookTargetId);
			if(targetBc == null) {
				return false;
			}
			else if(!targetBc.IsRunning()) {
				return false;
			}
			
			// ターゲットの格好い位置を取得する
            BriterenAvatar targetAvatar = targetBc.GetAvatar();
			if(targetAvatar) {
				bool isWeak = (deviceTargetMode == DeviceTargetMode.WeakPoint);

				// 落ちて攻撃受けてない敵は通常ポイントを指定
				if(getPlayerBodyData() != null) {
                    GoeEnemyBattleController2 en = targetBc as GoeEnemyBattleController2;
					if(en != null && getPlayerBodyData().SearchIdList(en.popEnemyID)) {
						isWeak = false;
					}
				}

				if(isWeak) {
					// 弱点の近い位置を選択
					BriterenAvatarWeakPoint weak = targetAvatar.GetNearWeakPoint(myTransform.position);
					if(weak) {
						hookTarget = weak.myTransform;
					}
					else {
						hookTarget = targetAvatar.GetTargetTransform();
					}
				}
				else {
					hookTarget = targetAvatar.GetTargetTransform();
				}
			}
            else {
			    hookTarget = targetBc.GetTargetTransform();
            }
			hookTargetPosition = hookTarget.position;
		}
		else {
			return false;
		}
		
		// 移動終了地点の計算
		calcMoveEndPoint();

		// ジェット方向の計算
		calcJetDirectionPoint();
		
		return true;
	}
	
	// 移動終了地点の計算
	private void calcMoveEndPoint() {
		Vector3 vec = hookTargetPosition - myTransform.position;
		vec.x = 0.0f;
		vec.Normalize();
		Vector3 newVec = vec;
		newVec.y = 0.0f;
		if(Mathf.Abs(newVec.z) > 0.01f) {
			newVec.Normalize();
		}
		else {
			// When the target is almost straight above or below, the horizontal part is too small
			// to normalize, so +z is used.
			newVec = Vector3.forward;
		}
		Vector3 forcePoint = Vector3.right;
		// Using the left axis on the -z side mirrors the tilt, so the same angle gives the same up
		// or down lean on both sides.
		if(newVec.z < 0.0f) {
			forcePoint = Vector3.left;
		}
		// 回転軸の計算
		float upDownAngle =
			UnityEngine.Random.Range(autoMoveTargetUpAngle, autoMoveTargetDownAngle);
		Quaternion q = Quaternion.AngleAxis(upDownAngle, forcePoint);
		newVec = q * newVec;
		// 距離の計算
		float dist = UnityEngine.Random.Range(autoMoveTargetDistMin, autoMoveTargetDistMax);
		newVec *= dist;
		// 移動先座標を計算
		Vector3 resultPoint = hookTargetPosition + newVec;
		moveTargetPosition = resultPoint;
	}

	// ジェット方向の計算
	private void calcJetDirectionPoint() {
		Vector3 vec = moveTargetPosition - myTransform.position;
		vec.x = 0.0f;
		Vector3 forcePoint = Vector3.right;
		if(vec.z < 0.0f) {
			forcePoint = Vector3.left;
		}
		// 回転軸の計算
		Quaternion q = Quaternion.AngleAxis(autoJetTargetAngle, forcePoint);
		vec = q * vec;
		vec *= 0.5f;
		// jetの方向指定地点を保存
		jetTargetPosition = myTransform.position + vec;
	}

	// 移動時の体の向き徐々に変更開始
	private void startRotationHook() {
		Vector3 vec = myTransform.forward;
		vec.x = 0.05f;
		vec.y = 0.0f;
		vec.z = Mathf.Sign(vec.z);
		rotationStartQuat = Quaternion.LookRotation(vec);
		iTween.ValueTo(myGameObject, iTween.Hash(
																			"from", 0.0f, "to", 1.0f,
																			"time", 0.09f,
																			"easetype", iTween.EaseType.easeOutQuad,
																			"onupdate", "updateRotationHook")
									);
	}
	// 移動時の体の向き徐々に変更中
	private void updateRotationHook(float value) {
		Vector3 vec = hookTargetPosition - this.myTransform.position;
		vec.x = 0.0f;
		vec.y = 0.0f;
		// Mathf.Sign returns 1 for zero, so a target at the same z is treated as being on the +z
		// side.
		vec.z = Mathf.Sign(vec.z);
		Quaternion quat = Quaternion.LookRotation(vec);
		Quaternion resultQuat = Quaternion.Slerp(rotationStartQuat, quat, value);
		myTransform.rotation = resultQuat;
	}

	// 目的地まで引っ張られる動き
	private void startPull() {
		pullDirection = myTransform.position - moveTargetPosition;
		pullDirection.x = 0.0f;
		pullDist = pullDirection.magnitude;
		pullDirection.Normalize();
		iTween.ValueTo(myGameObject, iTween.Hash(
																	"from", 1.0f, "to", 0.0f,
																	"time", pullTime,
																	"easetype", pullEaseType,
																	"onupdate", "updatePull")
				   					);
	}
	// 目的地まで引っ張られる動き中
	private void updatePull(float value) {
		Vector3 vec = myTransform.position - moveTargetPosition;
		vec.x = 0.0f;
		float distance = vec.magnitude;
		// Near the destination the vector is too short to normalize, so the last direction is
		// kept.
		if(distance > 0.01f) {
			// 方向算出が可能な場合は方向を補正しておく
			pullDirection = vec;
			pullDirection.Normalize();
		}
		// 引っ張られる力
		float resultDist = pullDist * value;
		// 再反映
		Vector3 resultVec = pullDirection * resultDist;
		Vector3 res = resultVec + moveTargetPosition;
		res.x = 0.0f;
		myTransform.position = res;
		if(autoAttack && value <= autoAttackValue) {
			// Stops every tween on the object, including jet and rotation, before the dash starts.
			iTween.Stop(myGameObject);
			startAttack();
		}
	}

	// ターゲットの移動地点に移動する
	private void startJet() {
		jetDirection = jetTargetPosition - myTransform.position;
		jetDirection.x = 0.0f;
		jetDist = (moveTargetPosition - myTransform.position).magnitude;
		jetDirection.Normalize();
		iTween.ValueTo(myGameObject, iTween.Hash(
																	"from", 1.0f, "to", 0.0f,
																	"time", pullTime,
																	"easetype", jetEaseType,
																	"onupdate", "updateJet")
									);
	}
	
	// ターゲットの移動地点に移動する中
	private void updateJet(float value) {
		float spd = jetPower * jetDist * value * Time.deltaTime;
		Vector3 vec = jetDirection * spd;
		Vector3 res = myTransform.position;
		res += vec;
		myTransform.position = res;
	}
	
	// 移動時の体の向きを徐々に変更開始（移動地点）
	private void startRotationPull() {
		Vector3 vec = myTransform.forward;
		vec.x = -0.05f;
		rotationStartQuat = Quaternion.LookRotation(vec);
		iTween.ValueTo(myGameObject, iTween.Hash(
																	"from", 0.0f, "to", 1.0f,
																	"delay", rotationPullDelayTime,
																	"time", pullTime * rotatoinPullEndTimeRatio,
																	"easetype", rotationPullEaseType,
																	"onupdate", "updateRotationPull")
									);
	}
	// 移動時の体の向きを徐々に変更中（移動地点）
	private void updateRotationPull(float value) {
		// Uses the destination, not the live position, so the final facing is fixed for the whole
		// pull.
		Vector3 vec = hookTargetPosition - moveTargetPosition;
		vec.x = 0.0f;
		vec.Normalize();
		Quaternion quat = Quaternion.LookRotation(vec);
		Quaternion resultQuat = Quaternion.Slerp(rotationStartQuat, quat, value);
		myTransform.rotation = resultQuat;
	}

	// ターゲットへの攻撃
	private void startAttack() {
        float baseAttackDist = attackDist;
		float baseAttackTime = attackTime;
		iTween.EaseType baseAttackEaseType = attackEaseType;
		if(attackCount == 1) {
			baseAttackDist = mikasa2ndAttackDist;
			baseAttackTime = mikasa2ndAttackTime;
			baseAttackEaseType = mikasa2ndAttackEaseType;
		}
		if(attackDistSkillScale && CheckPowerUpSweets()) {
			baseAttackDist *= 1.3f;
		}
		attackStartPosition = myTransform.position;
		Vector3 atkVec = hookTargetPosition - attackStartPosition;
		atkVec.x = 0.0f;
		float height = atkVec.magnitude;
		atkVec.Normalize();
		attackDirection = atkVec * (baseAttackDist + height);
		extensionLength = 0.0f;
		if(enableLandingExtension) {
			// 足下補正をする
			if(moveType == MoveType.Elen || moveType == MoveType.Rivai || (moveType == MoveType.Mikasa && attackCount == 1)) {
				Vector3 resultPos = Vector3.zero;
				float resultDist = 0.0f;
				Vector3 landDir = Vector3.down;
				Vector3 landPos = attackStartPosition + attackDirection;
				bool landingFlag = NorvaLixManager.Instance.CalcLandingPositionFromVector(
					mySkillManager.GetSkillScale(),
					mySkillManager.GetModelScale(),
					colliderHeight,
					landPos,
					atkVec,
					landDir,
					landingExtensionLength,
					0.0f,
					false,
					landingHeight,
					out resultPos,
					out resultDist,
					false,
					0.866f,
					true
				);
				if(landingFlag == true) {

					Vector3 dropPos = landPos + atkVec * resultDist;

					// ドロップ取得位置を徐々に
					float dropHeight = dropPos.y - resultPos.y;
					// Shortens the extension by the drop height, clamped to limitDropHeight, times
					// landingForceLength; the extension can end up negative and shorten the dash.
					float adjustDist = Mathf.Clamp(dropHeight, 0.0f, limitDropHeight) * landingForceLength;
					resultDist -= adjustDist;

					extensionLength = resultDist;
				}
			}
		}

		// 移動速度を考慮して進行時間を調整する
		float diffRatio = Mathf.Max(1.0f + extensionLength / (baseAttackDist + height), 1.0f);
		attackDirection += atkVec * extensionLength;

		// 終了時間も調整
		baseAttackTime *= diffRatio;	// 加速も考慮する

		myTransform.rotation = Quaternion.LookRotation(atkVec);
		iTween.ValueTo(myGameObject, iTween.Hash(
																		"from", 0.0f, "to", 1.0f,
																		"time", baseAttackTime,
																		"easetype", baseAttackEaseType,
																		"onupdate", "updateAttack")
									);
		if(moveType == MoveType.Mikasa) {
			// Setting the destination to the dash end makes updateRotationPull aim from there back
			// toward the target for Mikasa's delayed forward turn.
			moveTargetPosition = attackStartPosition + attackDirection;

			// 前方への回転
			if(attackCount == 0) {
				atkVec = myTransform.forward;
				atkVec.x = 0.05f;
				rotationStartQuat = Quaternion.LookRotation(atkVec);
				iTween.ValueTo(myGameObject, iTween.Hash(
																		"from", 0.0f, "to", 1.0f,
																		"delay", mikasaAttackRotationDelayTime,
																		"time", mikasaAttackRotationTime,
																		"easetype", rotationPullEaseType,
																		"onupdate", "updateRotationPull")
											);
			}
		}
		
		// Restarts the Attack stage coroutine, which plays the motion and spawns the skill for
		// this hit.
		ChangeDeviceMoveMode(DeviceMoveMode.Attack);
	}
	
	// ターゲットへの攻撃中
	private void updateAttack(float value) {
		Vector3 vec = attackDirection * value;
		Vector3 resPos = attackStartPosition + vec;
		resPos.x = 0.0f;
		myTransform.position = resPos;
		if(value >= attackEndValue) {
			attackCount++;
			iTween.Stop(myGameObject);

			bool nextFlag = true;
			if(moveType == MoveType.Mikasa && attackCount < 2) {
				// ミカサは2回攻撃
				nextFlag = false;
				startAttack();
			}
			if(nextFlag) {

				// Runs before physics is restored, and only when enableEscapeCollider is set.
				EscaleCollision();

				// setSingekiMove(false) zeroes velocity, so the impulse must come after it to take
				// effect.
				setSingekiMove(false);
				myRigidbody.AddForce(attackDirection.normalized * attackEndForce,
					ForceMode.Impulse
				);
				
				rotationStartQuat = myTransform.rotation;
				vec.x = 0.0f;
				vec.y = 0.0f;
				// Faces the body toward the opposite z side from the dash direction.
				vec.z = -Mathf.Sign(vec.z);
				rotationAttackEndQuat = Quaternion.LookRotation(vec);
				iTween.ValueTo(myGameObject, iTween.Hash(
																				"from", 0.0f, "to", 1.0f,
																				"time", rotatoinAttackEndTime,
																				"easetype", rotationAttackEndEaseType,
																				"onupdate", "updateRotationAttackEnd")
											);
				startModelOffsetX(0.01f, false);
				
				SetDir(vec);
				
				ChangeDeviceMoveMode(DeviceMoveMode.Drop);
			}
		}
	}
	
	// 攻撃後の体の向きを変更中
	private void updateRotationAttackEnd(float value) {
		Quaternion newQuat = Quaternion.Slerp(rotationStartQuat, rotationAttackEndQuat, value);
		myTransform.rotation = newQuat;
	}

	// モーションが無効距離分ズレて見えるのを補正
	private void startModelOffsetX(float targetX, bool instant) {
		if(instant) {
			nowOffsetX = targetX;
		}
		else {
			iTween.ValueTo(myGameObject, iTween.Hash(
																	"from", nowOffsetX, "to", targetX,
																	"time", 0.3f,
																	"onupdate", "updateModelOffsetX")
										);
		}
	}
	private void updateModelOffsetX(float value) {
		nowOffsetX = value;
	}

	// 立体機動時の物理処理切り替え
	private void setSingekiMove(bool sw) {
		if(sw) {
			myRigidbody.useGravity = false;
			if(!myRigidbody.isKinematic) {
				myRigidbody.velocity = Vector3.zero;
			}
			SetColliderHit(false);
			collisionOffFlag = true;
		}
		else {
			myRigidbody.useGravity = true;
			if(!myRigidbody.isKinematic) {
				myRigidbody.velocity = Vector3.zero;
			}
			SetColliderHit(true);
			collisionOffFlag = false;
		}
	}

	// ワイヤーオブジェクトの作成
	private void createWireObject() {
		if(myWireScr) {
			// ワイヤー作成済み
			return;
		}
		// ワイヤープレハブが未指定
		if(wirePrefab == null) {
			return;
		}
		GameObject obj = GameObject.Instantiate(wirePrefab);
		if(obj) {
			myWireScr = obj.GetComponent<BriterenSingekiWire>();
			if(myWireScr) {
				Transform parent = myTransform;
				if(wireAttachTarget) {
					parent = wireAttachTarget;
					wireAttachTargetLocalOffset = parent.localPosition;
				}

				myWireScr.myTransform.parent = parent;
				myWireScr.myTransform.localPosition = Vector3.zero;
				myWireScr.myTransform.localRotation = Quaternion.identity;
			}
		}
	}

	// ワイヤーの起点のオフセットを更新
	private void updateWireTargetOffsetX() {
		if(wireAttachTarget) {
			float dist = myAvatar.modelOffsetX;
			Vector3 moveVec = myTransform.InverseTransformDirection(1.0f, 0.0f, 0.0f);
			moveVec *= dist;
			wireAttachTarget.localPosition = wireAttachTargetLocalOffset + moveVec;
		}
	}
	
	// 立体機動時のカメラ補正
	private void adjustCamera() {

		NorvaLixManager mng = NorvaLixManager.Instance;
		if(mng == null) {
			return;
		}
		
		// The camera is reframed only in Game mode battles.
		if(mng.battleMode != NorvaLixManager.BattleMode.Game) {
			// マルチの場合はカメラ追尾しない
			return;
		}

		// 敵の現在のBoundingBoxを計算
		mng.calcAllEnemyBoundingBox();
		
		Bounds bn = mng.GetAllEnemyBoundingBox();
		bn.Encapsulate(moveTargetPosition);
		bn.Encapsulate(mng.GetAllPlayerBoundingBox());
		mng.SetAllCharacterBoundingBox(bn);

		mng.GetCameraScr().SetAutoCameraToAllCharacter(0.5f, myTransform, 3.0f, false, false, Goe2DCameraController.EndLimitMode.None);
    }

	/// <summary>
	/// Waits at least one frame and counts down only frames outside hit stop, so stage timings
	/// stretch by however long hit stop lasts; at 60 frames a second, 0.2 seconds is about 12
	/// counted frames.
	/// </summary>
	protected IEnumerator waitTime(float time) {
        while (time > 0.0f) {
            yield return new WaitForEndOfFrame();
            if (!(mySkillManager.IsHitStop())) {
                time -= Time.deltaTime;
            }
        }
    }

    // 通常攻撃スキル名
    protected virtual string GetNormalSkillName() {
        if (normalSkillNames != null && deviceAttackIndex >= 0 && deviceAttackIndex < normalSkillNames.Length && !string.IsNullOrEmpty(normalSkillNames[deviceAttackIndex])) {
            return normalSkillNames[deviceAttackIndex];
        }
        return string.Empty;
    }

    // タップスキル名
    protected virtual string GetTapSkillName() {
        if (tapSkillNames != null && deviceAttackIndex >= 0 && deviceAttackIndex < tapSkillNames.Length && !string.IsNullOrEmpty(tapSkillNames[deviceAttackIndex])) {
            return tapSkillNames[deviceAttackIndex];
        }
        return string.Empty;
    }

    // めり込み脱出
    protected void EscaleCollision() {
        if (enableEscapeCollider) {
            NorvaLixManager.Instance.EscaleColisionCharacter(this);
        }
    }
}
