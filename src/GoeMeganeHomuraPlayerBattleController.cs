/*
 * Runs a player special attack as a chain of coroutine steps: time stop, a physics jump toward the
 * targeted enemy, the attack skill, then an end wait. Each step hands over to the next through
 * ChangeMagicaAttackMode, which first stops any step still running. The shared magicaAttackMode
 * field makes the tap-interval and second-attack checks report busy while any step is active.
 * During the dash, CheckEnemyHit can end the jump early and go straight to the attack. The class
 * also rolls critical hits and, when CheckHomuraSpecialWin passes on a battle win, replaces the
 * usual win position, skill and facing with a walk toward the enemy area.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;

/// <summary>
/// めがね（個人戦）日村のバトルコントローラです。
/// </summary>
[ExecuteInEditMode]
public class GoeMeganeHomuraPlayerBattleController : GoeMagicaPlayerBattleController {

	/// <summary>
	/// The normal order is TimeStop, Dash, Attack, AttackEnd and back to None; None is the idle
	/// state that every cleanup path returns to.
	/// </summary>
	public enum MagicaAttackMode
	{
		None = 0,
		TimeStop = 1,
		Dash = 2,
		Attack = 3,
		AttackEnd = 4,
	}


	/// <summary>
	/// The current step, read by CheckEnemyHit, IsTapSkillInterval and Is2ndAttackMode.
	/// </summary>
	private MagicaAttackMode magicaAttackMode;

	//個人戦日村専用
	/// <summary>
	/// 時間停止を有効にするか? 
	/// </summary>
	[Header("時間停止")]
	public bool enableHomuraTimeStop = true;

	[Header("ジャンプ移動")]
	public string jumpTapMoveSkillName;
	/// <summary>
	/// The attack type picks which dash skill plays, so both names are requested as asset bundles
	/// in getAssetBundleNames.
	/// </summary>
	public string jumpNormalMoveSkillName;
	/// <summary>
	/// Seconds waited after the dash skill starts and before the jump impulse is applied; each
	/// value is used only for its own attack type.
	/// </summary>
	public float jumpTapMoveWaitTime = 0.1f;
	public float jumpNormalMoveWaitTime = 0.1f;
	/// <summary>
	/// The target distance is mapped through this range to 0..1 by InverseLerp, which clamps, and
	/// that fraction then picks a flight time from jumpTimeMinMax.
	/// </summary>
	public Vector2 jumpTimeLengthMinMax;
	public Vector2 jumpTimeMinMax;
	/// <summary>
	/// Cap on the impulse length; Vector3.ClampMagnitude keeps the direction and shortens only the
	/// length.
	/// </summary>
	public float jumpForceMaxPower = 20f;
	/// <summary>
	/// Set only after the impulse is applied, so contacts from before take-off never count; cleared
	/// on a hit, on reset, on discard and when the attack step starts.
	/// </summary>
	private bool jumpMoveEnemyCheck;
	
	[Header("攻撃")]
	public float attackHoverCheckHeight = 2f;
	/// <summary>
	/// Passed to CheckHover when the attack step starts; the result picks the tap or normal skill
	/// list.
	/// </summary>
	public float attackHoverCheckRadius = 0.5f;
	public float attackEndWaitTime = 0.5f;
	/// <summary>
	/// Records whether this controller turned time stop on, so setTimeStop calls the manager only
	/// on a real on/off change.
	/// </summary>
	private bool nowHomuraTimeStop;

	//個人戦限定予定
	[Header("特殊勝利演出")]
	public float homuraWinWaitTime = 2f;
	/// <summary>
	/// Seconds of walking per unit of distance in the win walk; for example, 12 units left to walk
	/// at 0.1 gives a 1.2 second walk.
	/// </summary>
	public float homuraWinMoveSpeed = 0.1f;
	/// <summary>
	/// Half-width along z of the zone around the enemy area; a player who starts inside it does not
	/// walk at all.
	/// </summary>
	public float homuraWinBoxSize = 8f;
	public float homuraWinEyeCloseWaitTime = 3f;

	/// <summary>
	/// アセットバンドル名の取得
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		abnames.Add(jumpTapMoveSkillName);
		abnames.Add(jumpNormalMoveSkillName);
	}


	/// <summary>
	/// 当たり判定
	/// </summary>
	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
		// Both enter and stay run the check, so a contact that already exists when the dash starts
		// still ends it.
		CheckEnemyHit(collision);
	}
	/// <summary>
	/// 当たり判定
	/// </summary>
	protected override void OnCollisionStay(Collision collision)
	{
		base.OnCollisionStay(collision);
		CheckEnemyHit(collision);
	}

	private void CheckEnemyHit(Collision collision)
	{
		// The check acts only during Dash after take-off.
		if(jumpMoveEnemyCheck && magicaAttackMode == MagicaAttackMode.Dash){

			int loutmask = collision.gameObject.layer;
			// Clearing the flag and leaving Dash stops later contact callbacks from starting the
			// attack again; ChangeMagicaAttackMode also stops the dash coroutine, which cuts its
			// flight timer short.
			if(loutmask == 30){
				jumpMoveEnemyCheck = false;
				ChangeMagicaAttackMode(MagicaAttackMode.Attack);
			}
		}
	}



	/// <summary>
	/// 通常スキル
	/// </summary>
	public override void GoNormalSkill(int index, bool isMain)
	{
		// Type and index are stored before the sequence starts, because the dash step reads
		// magicaAttackType to choose its skill and wait.
		magicaAttackType = MagicaAttackType.NormalSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.NormalSkill, index);
	}

	/// <summary>
	/// タップスキル
	/// </summary>
	public override void GoTapSkill(int index)
	{
		magicaAttackType = MagicaAttackType.TapSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.TapSkill, index);
	}
	
	/// <summary>
	/// 魔砲の数値リセット
	/// </summary>
	protected override void resetMagicaData()
	{
		base.resetMagicaData();
		// Steps are stopped before their effects are undone, so no running coroutine turns time
		// stop or the speed limit back on afterward; instant true removes the overlay without a
		// transition.
		stopAttackCoroutine();
		setTimeStop(false, true);
		nowHomuraTimeStop = false;
		SetSpeedLimit(true);
		jumpMoveEnemyCheck = false;
		magicaAttackMode = MagicaAttackMode.None;
	}
	/// <summary>
	/// 魔砲攻撃中止
	/// </summary>
	protected override void CancelMagicaAttack()
	{
		base.CancelMagicaAttack();
	}

	/// <summary>
	/// 魔砲攻撃放棄
	/// </summary>
	protected override void DiscardMagicaAttack()
	{
		base.DiscardMagicaAttack();
		// The mode is set directly rather than through ChangeMagicaAttackMode, so the None branch
		// cleanup of setMagicaMove and SetWeapon does not run here.
		magicaAttackMode = MagicaAttackMode.None;
		stopAttackCoroutine();
		setTimeStop(false, false);
		SetSpeedLimit(true);
		jumpMoveEnemyCheck = false;
	}


	/// <summary>
	/// 魔砲攻撃開始
	/// </summary>
	protected override void StartMagicaAttack(MagicaAttackType atkType, int index)
	{
		base.StartMagicaAttack(atkType, index);
		SetWeapon(true);
		// Cleared before the sequence starts, so a check left on by an earlier attack cannot skip
		// this dash.
		jumpMoveEnemyCheck = false;
		ChangeMagicaAttackMode(MagicaAttackMode.TimeStop);
	}

	private void ChangeMagicaAttackMode(MagicaAttackMode newmode)
	{
		// A pending cancel turns any requested step into None, so it takes effect at the next step
		// change.
		if(attackCancel){
			newmode = MagicaAttackMode.None;
		}
		magicaAttackMode = newmode;

		// StopCoroutine with a string stops only coroutines started with the same string, which is
		// why every step is started by its name.
		stopAttackCoroutine();
		string func = null;
		switch (newmode) {
		// None is the only branch that starts nothing; it undoes time stop, movement, weapon and
		// speed limit in one place.
		case MagicaAttackMode.None:
			setTimeStop(false, false);
			setMagicaMove(false, true, false);
			SetWeapon(false);
			SetSpeedLimit(true);
			jumpMoveEnemyCheck = false;
			break;
		case MagicaAttackMode.TimeStop:
			func = "startMagicaAttackTimeStop";
			break;
		case MagicaAttackMode.Dash:
			func = "startMagicaAttackDash";
			break;
		case MagicaAttackMode.Attack:
			func = "startMagicaAttack";
			break;
		case MagicaAttackMode.AttackEnd:
			func = "startMagicaAttackEnd";
			break;
		}
		if(func != null){
			StartCoroutine(func);
		}
	}

	private void stopAttackCoroutine()
	{
		StopCoroutine("startMagicaAttackTimeStop");
		StopCoroutine("startMagicaAttackDash");
		StopCoroutine("startMagicaAttack");
		StopCoroutine("startMagicaAttackEnd");
	}


	/// <summary>
	/// タップスキルインターバル中か
	/// </summary>
	protected override bool IsTapSkillInterval()
	{
		// Any step other than None counts as busy.
		if(magicaAttackMode != MagicaAttackMode.None){
			return true;
		}
		return false;
	}

	/// <summary>
	/// スキル2アタック中か
	/// </summary>
	public override bool Is2ndAttackMode()
	{
		if(magicaAttackMode != MagicaAttackMode.None){
			return true;
		}
		return false;
	}

	private IEnumerator startMagicaAttackTimeStop()
	{
		iTween.Stop(myGameObject);
		jumpMoveEnemyCheck = false;
		setMagicaMove(true, true, false);
		FixedLeftRightTransform();

		yield return StartCoroutine(waitTime(0.01f));

		// Time stop turns on only after movement and facing are fixed and the short wait has
		// passed; the chain then moves on to Dash.
		setTimeStop(true, false);
		ChangeMagicaAttackMode(MagicaAttackMode.Dash);
	}

	private IEnumerator startMagicaAttackDash()
	{
		if(magicaAttackType == MagicaAttackType.TapSkill){
			GoDirectSkill(jumpTapMoveSkillName, true, false);
			// The speed limit is raised to 10 before the jump so the coming impulse is not held to
			// the normal limit.
			SetSpeedLimit(false);
			yield return StartCoroutine(waitTime(jumpTapMoveWaitTime));
		}else{
			GoDirectSkill(jumpNormalMoveSkillName, true, false);
			SetSpeedLimit(false);
			yield return StartCoroutine(waitTime(jumpNormalMoveWaitTime));
		}

		//発射！（上方向・前方向）
		myRigidbody.useGravity = true;
		gravityOffFlag = false;
		// Without a target, the jump uses this fixed impulse and a one second flight.
		Vector3 forceVector = new Vector3(0f, 3f, 6f);
		float goalTime = 1f;
		if(GetEnemyTargetID() != 0){
			Vector3 tpos = GetEnemyTargetPoint();
			Vector3 dpos = tpos - myTransform.position;
			dpos.x = 0f; //横は動作に従う


			float len = dpos.magnitude;
			// Example with jumpTimeLengthMinMax (5,15) and jumpTimeMinMax (0.5,1): distance 10
			// gives t 0.5 and goalTime 0.75.
			float t = Mathf.InverseLerp(jumpTimeLengthMinMax.x, jumpTimeLengthMinMax.y, len);
			goalTime = Mathf.Lerp(jumpTimeMinMax.x, jumpTimeMinMax.y, t);

			float forceZ = dpos.z / goalTime;
			float downY = -12f * goalTime * goalTime;
			// Continuing the example with dz 6 and dy 0: forceZ is 8, downY is -6.75 and forceY is
			// 3.375 / 0.75 = 4.5. The half of downY added back is what lifts the jump above the
			// straight line.
			float forceY = (dpos.y - (downY * 0.5f)) / goalTime;

			forceVector.y = forceY;
			forceVector.z = forceZ;
		}else if(!CheckRightDirection()){
			// With no target and not facing right, only z is mirrored. The upward 3 stays.
			forceVector.z *= -1f;
		}
		// In the example the length is about 9.2, under the default cap of 20, so the vector is
		// unchanged.
		forceVector = Vector3.ClampMagnitude(forceVector, jumpForceMaxPower);
		myRigidbody.AddForce(forceVector, ForceMode.Impulse);
		// From here on, a contact on layer 30 can end the jump before the timer does.
		jumpMoveEnemyCheck = true;

		float jtime = goalTime;
		// The timer pauses while isHitStop is set, so the flight lasts goalTime seconds of time
		// without hit stop.
		while(jtime > 0f){
			yield return null;
			if(isHitStop == false){
				jtime -= Time.deltaTime;
			}
		}

		ChangeMagicaAttackMode(MagicaAttackMode.Attack);
	}

	private IEnumerator startMagicaAttack()
	{
		jumpMoveEnemyCheck = false;
		SetSpeedLimit(true);
		// The speed limit is restored and gravityOffFlag set as the attack begins, undoing what
		// the dash step set.
		gravityOffFlag = true;
		bool hover = CheckHover(attackHoverCheckHeight, attackHoverCheckRadius);
		int skilllv = magicaAttackSkillLv;
		// The hover result, not the attack type, picks the list; skill level 1 reads index 0, so
		// the level must be at least 1 and within the list.
		string skillname = hover ? tapSkillNames[skilllv - 1] : normalSkillNames[skilllv - 1];
		GameObject keepObject = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), skillname, 
					GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0);
		GoeSkill2 keepSkill = keepObject.GetComponent<GoeSkill2>();
		// The next step waits for the spawned skill's own intervalTime.
		yield return StartCoroutine(waitTime(keepSkill.intervalTime));

		ChangeMagicaAttackMode(MagicaAttackMode.AttackEnd);
	}

	private IEnumerator startMagicaAttackEnd()
	{
		// Time stop and magic movement end first, then the step waits attackEndWaitTime before
		// returning to None.
		setTimeStop(false, false);
		setMagicaMove(false, true, false);
		yield return StartCoroutine(waitTime(attackEndWaitTime));

		ChangeMagicaAttackMode(MagicaAttackMode.None);
	}

	private void setTimeStop(bool sw, bool instant)
	{
		// When enableHomuraTimeStop is false, an on request falls to the off branch, which does
		// nothing unless time stop is already on.
		if(sw && enableHomuraTimeStop){
			if(nowHomuraTimeStop == false){
				nowHomuraTimeStop = true;
				NorvaLixManager.Instance.EnableOverlayShader(true, instant);
				NorvaLixManager.Instance.StartTimeStop();
				//日村専用
				mySkillManager.EndHomuraTimeStop();
			}
		}else{
			if(nowHomuraTimeStop){
				nowHomuraTimeStop = false;
				NorvaLixManager.Instance.EnableOverlayShader(false, instant);
				NorvaLixManager.Instance.EndTimeStop();
			}
		}
	}

	private void SetSpeedLimit(bool sw)
	{
		// False passes 10 to SetInvalidSkillSpeedLimit for the dash; true undoes it with
		// ResetInvalidSkillSpeedLimit.
		if(sw == false){
			SetInvalidSkillSpeedLimit(10f);
		}else{
			ResetInvalidSkillSpeedLimit();
		}
	}

	//攻撃力は通常のほうで暫定計算する
	public override int GetAtkCriticalPower()
	{
		// Shot mode never crits, and HitSkill returns the rate itself instead of rolling for it.
		if(nowMode == NorvaLix.CharaMode.Shot){
			return 0;
		}
		if(nowMode == NorvaLix.CharaMode.HitSkill){
			return CalcNormalCriticalPower();
		}

		//魔砲の中でバフを変えない限りかならずカウンター依存ではない共通計算をすること
		int randomPower = CalcNormalCriticalPower();
		if(magicaPlayrBodyData != null){
			//魔砲主要部分：tapか通常
			int skilllv = magicaAttackSkillLv;
			// The body data adds a per-level bonus, with level 1 reading entry 0; this sum is not
			// clamped.
			randomPower += magicaPlayrBodyData.GetIntData(skilllv-1);
		}

		float n = UnityEngine.Random.Range(0, 10000);
		// Random.Range with int bounds gives 0 to 9999, so a rate of 2500 returns 20000 about a
		// quarter of the time, and a rate of 10000 or more always does.
		if(n < randomPower){
			return 20000; //数値で返して、チカラで補正しない攻撃用コードに渡す
		}
		return 0;
	}

	private int CalcNormalCriticalPower()
	{
		//バフ攻撃力はチカラで補正しない攻撃用コードで
		int randomPower = 0;

		//プレイヤー基本
		randomPower = GoeDynamicStatusManager.Instance.battleBaseCriticalRate;


		//攻撃力アップショートカット本体(基本0)		※要素ランダム可能
		randomPower += GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.CriticalUp);

		//攻撃力アップフィーバー中(×)
		//攻撃力アップフィールドスキル中(×)

		//クリティカルヒット率上昇のみ
		//攻撃力アップ系はすべてダメージ計算倍率へ集約されているという情報

		//クリティカル率はランダムで決定
		randomPower = Mathf.Clamp(randomPower, 0, 10000);

		// The clamp keeps the base rate between 0 and 10000, the same scale as the roll in
		// GetAtkCriticalPower.
		return randomPower;
	}

	/// <summary>
	/// バトルの勝利通知
	/// </summary>
	public override void NotifyBattleWin()
	{
		//（個人戦選択時）日村
		if(!GoeHomuraPlayerBattleController.CheckHomuraSpecialWin())
		{
			// Both guards must pass before the special win sequence starts.
			return;
		}

		//アクティブか
		if(!IsRunning()){
			return;
		}

		StartCoroutine(startHomuraWin());
	}

	private IEnumerator startHomuraWin()
	{
		float stime = Time.time;
		// Both waiting loops share this one 20 second deadline, so the wait for time stop to end
		// gets only what the first loop left.
		float limittime = Time.time + 20f;
		while(!Is2ndAttackEnd()){ //タップ攻撃まで
			if(Time.time >= limittime){
				break;
			}
			yield return null;
		}
		while(NorvaLixManager.Instance.IsSceneTimeStop()){
			if(Time.time >= limittime){
				break;
			}
			yield return null;
		}

		limittime = Time.time + homuraWinWaitTime;
		while(Time.time < limittime){
			yield return new WaitForEndOfFrame();
		}

		SetNowMode(NorvaLix.CharaMode.Win);
		myAvatar.ResetFace();

		// Kinematic mode keeps physics from moving the body while its position is interpolated
		// below.
		GetRigidbody().isKinematic = true;


		GoeStage2 stageScr = NorvaLixManager.Instance.GetStageScr();
		Vector3 tpos = stageScr.enemyAreaObject.transform.position;
		tpos.y = 0f; //地面
		if(CheckPowerUpSweets()){
			// The target height is one collider height above ground, scaled when the power-up
			// applies.
			tpos.y += colliderHeight * GetPowerUpScale(); //ぷっちで大きさを考慮
		}else{
			tpos.y += colliderHeight;
		}


		float len = Mathf.Abs(myTransform.position.z - tpos.z);
		if(len >= homuraWinBoxSize){
			// The target is moved to the edge of the box on the player's side. For example, player
			// z 30, area z 10 and box 8 give a target z of 18 and 12 units left to walk.
			float add = Mathf.Clamp(myTransform.position.z - tpos.z, -homuraWinBoxSize, homuraWinBoxSize);
			tpos.z += add;

			len -= homuraWinBoxSize; //距離辞退

			myAvatar.SetSkillAnimation("run", WrapMode.Loop, 0.1f, false);
			float moveTime = len * homuraWinMoveSpeed;
			Vector3 pos = myTransform.position;
			float tt = 0f;
			float etime = 0f;
			while(tt <= 1f){
				etime += Time.deltaTime;
				tt = etime / moveTime;
				// The target x and y are lerped toward as well, and the clamp puts the last frame
				// exactly on tpos; inside the box none of this runs and the position is left as it
				// is.
				myTransform.position = Vector3.Lerp(pos, tpos, Mathf.Clamp01(tt));
				yield return new WaitForEndOfFrame();
			}
			myAvatar.StopSkillAnimation(false);
		}

		yield return new WaitForSeconds(homuraWinEyeCloseWaitTime);
	}




	/// <summary>
	/// 勝利ポーズ位置：開始位置
	/// </summary>
	public override void SetWinStartPosition(Vector3 tarpos)
	{
		//下の処理で決まるか
		if(!GoeHomuraPlayerBattleController.CheckHomuraSpecialWin()){
			// During the special win, startHomuraWin sets the position, so the passed position is
			// ignored.
			myTransform.position = tarpos;
		}
	}

	/// <summary>
	/// 勝利ポーズ位置：移動位置
	/// </summary>
	public override Vector3 GetWinTargetPosition(Vector3 tarpos, ref float moveTime)
	{
		if(!GoeHomuraPlayerBattleController.CheckHomuraSpecialWin()){
			return tarpos;
		}

		GoeStage2 stageScr = NorvaLixManager.Instance.GetStageScr();
		Vector3 objpos = stageScr.enemyAreaObject.transform.position;

		// The passed x and y are kept but z stays at the current z; with moveTime set to 0, the
		// caller does not move the player.
		tarpos.z = myTransform.position.z;
		float len = Mathf.Abs(myTransform.position.z - tarpos.z);//移動時間計算だけ修正してます

		//演出スキルを主要攻撃と同時に動く演出なので、移動しないことにする（１秒）
		moveTime = 0f; 

		return tarpos;
	}

	/// <summary>
	/// 勝利スキルを実行
	/// </summary>
	public override void GoWinSkill()
	{
		if(!GoeHomuraPlayerBattleController.CheckHomuraSpecialWin()){
			// During the special win, no win skill is played.
			goSkill(winSkillName, true, false);
		}
	}

	/// <summary>
	/// 射撃モードのときの移動
	/// 日村勝利時の対応
	/// </summary>
	public override void MoveShotWaitPosition(float moveTime)
	{
		// The base move is skipped only when win mode, win battle state and the special win check
		// all hold together.
		if(nowMode == NorvaLix.CharaMode.Win){
			if(NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Win){
				if(GoeHomuraPlayerBattleController.CheckHomuraSpecialWin()){
					//射撃判定ポーズではなく、勝利ポーズで固定
					return;
				}
			}
		}

		base.MoveShotWaitPosition(moveTime);
	}

	public override void SetDirMode(NorvaLix.DirMode value, bool instant)
	{
		// Only requests to face front are blocked during the special win; other directions still
		// go to the base.
		if(value == NorvaLix.DirMode.Front){
			if(NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Win){
				if(GoeHomuraPlayerBattleController.CheckHomuraSpecialWin()){
					//射撃判定ポーズではなく、勝利ポーズで固定
					return;
				}
			}
		}

		base.SetDirMode(value, instant);
	}
}
