/*
 * After each tap or normal skill, adds an extra sword skill, chosen by the target's stun-resist
 * class and a damage-to-HP ratio. While it runs, the character floats without gravity, collision
 * or screen-out checks. A jump coroutine waits for skills and hit stop to end, keeps the spot if
 * it is safe, and otherwise searches a landing point and tweens there. EndExtraSkill restores
 * physics, collision and reflect handling. Init, run on Start, retry, continue and destroy, stops
 * the coroutines and tween and resets wave state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoeKengouPlayerBattleController : GoeEvolvedPlayerBattleController {

	/// <summary>
	/// Number of weights per rate-table row.
	/// </summary>
	public const int SKILL_VARIETY = 4;
	/// <summary>
	/// Marker in the body float data that closes one rate row and starts the next.
	/// </summary>
	public const int DELIMIT_DATA = -99999;

	/// <summary>
	/// True from StartExtraSkill until EndExtraSkill. While true, Update keeps physics off and the
	/// body pinned, and both interval checks report busy.
	/// </summary>
	private bool extraSkillRunning = false;

	#region Data
	[SerializeField]
	private float delayAtNormalSkill;

	[SerializeField]
	private float delayAtTapSKill;

	/// <summary>
	/// Only battleChangeMode sets this. The load that Init runs at Start leaves it false, so the
	/// first mode change parses body data again.
	/// </summary>
	private bool dataLoaded = false;
	#endregion Data


	#region ExtraSkills
	[SerializeField]
	private string safeJumpSkillName;

	[SerializeField]
	private string safeJumpEndSkillName;

	public bool testJumpBefore;

	[SerializeField]
	private string[] the3rdSwordSkillNames = new string[5];

	[SerializeField]
	private string[] the4thSwordSkillNames = new string[5];
	
	[SerializeField]
	private string[] the5thSwordSkillNames = new string[5];
	
	[SerializeField]
	private string[] the6thSwordSkillNames = new string[5];

	[HideInInspector]
	public float[][] buffRateTable = new float[9][];
	
	/// <summary>
	/// Defaults listed in the same order as GetDefaultRateTable uses them for resist numbers 0 to
	/// 8.
	/// </summary>
	[HideInInspector]
	public float[] buffRateZako = { 60.0f, 5.0f, 5.0f, 30.0f };
	[HideInInspector]
	public float[] buffRateZakoBoss = { 65.0f, 5.0f, 5.0f, 25.0f };
	[HideInInspector]
	public float[] buffRateZakoRare = { 70.0f, 5.0f, 5.0f, 20.0f };
	[HideInInspector]
	public float[] buffRateBoss = { 75.0f, 5.0f, 5.0f, 15.0f };
	[HideInInspector]
	public float[] buffRateRareBoss = { 80.0f, 5.0f, 5.0f, 10.0f };
	[HideInInspector]
	public float[] buffRateMVPBoss = { 850.0f, 5.0f, 5.0f, 5.0f };
	[HideInInspector]
	public float[] buffRateExBoss = { 80.0f, 5.0f, 5.0f, 10.0f };
	[HideInInspector]
	public float[] buffRateTreasureBox = { 80.0f, 5.0f, 5.0f, 10.0f };
	[HideInInspector]
	public float[] buffRateRaidBoss = { 85.0f, 5.0f, 5.0f, 5.0f };
	#endregion ExtraSkills


	#region Damage
	/// <summary>
	/// Per skill index multiplier applied to attack power / target HP in GetExecExtraSkillName.
	/// </summary>
	public float[] deathDamageRate = { 1.0f, 1.0f, 1.0f, 2.0f, 2.0f };
	#endregion Damage


	#region Land
	[SerializeField]
	private float safeLandDepth = 100.0f;

	[SerializeField]
	private float safeJumpWait = 0.2f;

	[SerializeField]
	private float safeJumpTime = 1.0f;

	[SerializeField]
	private iTween.EaseType safeJumpEase = iTween.EaseType.easeInOutQuad;

	[SerializeField]
	private float safeJumpHeight = 5.0f;
	#endregion Land


	#region Position Adjustment
	[Header("着地設定")]
	[SerializeField]
	public Vector3 landingSearchPos = new Vector3(0.0f, 20.0f, 5.0f);

	[SerializeField]
	public float landingSearchHeight = 100.0f;

	[SerializeField]
	public Vector2 landingSearchWidth = new Vector2(10.0f, -10.0f);
	#endregion Position Adjustment


	private Vector3 lastPos = Vector3.zero;
	
	/// <summary>
	/// Moves the character along the jump arc. It receives the tween callbacks below and pauses
	/// during hit stop.
	/// </summary>
	private GoeITweenSystem tweenSys = new GoeITweenSystem();

	protected override void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);
		foreach (string friendlyname in the3rdSwordSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in the4thSwordSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in the5thSwordSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in the6thSwordSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		// The two jump names are added without the empty check used for the arrays.
		abnames.Add(safeJumpSkillName);
		abnames.Add(safeJumpEndSkillName);
	}

	protected override void Start() {
		base.Start();
		// Init runs before the tween system is initialized.
		Init();

		tweenSys.Initialize(this);
	}

	protected override void Update() {
		base.Update();
		// Reapplied every frame while the extra skill runs, keeping colliders off, the body's x at
		// 40 and physics frozen.
		if (extraSkillRunning) {
			SetColliderHit(false);
			AdjustBodyPositionX();
			ReadyForExtraSkill();
		}
		if (myTransform) {
			lastPos = myTransform.position;	
		}
	}

	private void Init() {
		// StopExtraSkill ends with EndExtraSkill, so after Init gravity and colliders are on even
		// if nothing was running.
		SetBodyData();
		InitEveryWave();
		StopExtraSkill();
	}

	/// <summary>
	/// Fills buffRateTable from bdata.fdatas. Values go into the current row left to right, and
	/// each DELIMIT_DATA moves to the next row at column 0. For example, [60, 5, 5, 30, -99999, 65,
	/// ...] fills row 0, then starts row 1. Rows never reached stay null and use the defaults.
	/// </summary>
	private bool SetBodyData() {
		// AvaterBody取得
		GoeAvatarBody body = myAvatar.GetAvatarBody();
		if (body == null) { 
			return false;
		}
		
		// バトルデータゲット
		BriterenMagicaPlayerBodyData bdata = body.GetComponent<BriterenMagicaPlayerBodyData>();
		if (bdata == null) { 
			return false;
		}
		
		// データ取得
		int datacounts = buffRateTable.Length * SKILL_VARIETY;
		int arraynum = 0;
		int valuelocation = 0;
		for (int num = 0; num < bdata.fdatas.Length; num++) {
			if (buffRateTable[arraynum] == null) {
				buffRateTable[arraynum] = new float[SKILL_VARIETY];
			}
			if (bdata.fdatas[num] == DELIMIT_DATA) {
				arraynum++;
				valuelocation = 0;
				continue;
			}
			buffRateTable[arraynum][valuelocation] = bdata.fdatas[num];
			valuelocation++;
		}
		return true;
	}
	
	private void InitEveryWave() {
		extraSkillRunning = false;
		disableOutCheck = false;
		ResetBodyPositionX();
	}


	/// <summary>
	/// Moves only the avatar body to world x 40 while the controller keeps its position.
	/// ResetBodyPositionX returns it to local origin.
	/// </summary>
	protected void AdjustBodyPositionX() {
		// AvaterBody取得
		GoeAvatarBody body = myAvatar.GetAvatarBody();
		if (body == null) { 
			return;
		}
		
		Vector3 pos = body.transform.position;
		pos.x = 40.0f;
		body.transform.position = pos;
	}
	
	protected void ResetBodyPositionX() {
		// AvaterBody取得
		GoeAvatarBody body = myAvatar.GetAvatarBody();
		if (body == null) { 
			return;
		}
		
		body.transform.localPosition = Vector3.zero;
	}


	protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
		if (!dataLoaded) {
			// Body data loads before the base reacts to the mode.
			dataLoaded = SetBodyData();
		}
		
		base.battleChangeMode(oldmode);

		// モードをチェック
		if (nowMode == NorvaLix.CharaMode.RouletteWait) {
			// 各バトル変数初期化
			InitEveryWave();
		}

		// If the character stopped running mid extra skill, the coroutines, skill and tween are
		// all stopped and state restored.
		if (extraSkillRunning && !IsRunning()) {
			StopExtraSkill();
		}
	}

	protected override bool IsTapSkillInterval() {
		// Reporting busy during the extra skill or a skill interval holds off new tap skills and
		// second attacks.
		if (extraSkillRunning) { 
			return true;
		}
		if (IsSkillInterval()) {
			return true;
		}
		return base.IsTapSkillInterval();
	}

	public override bool Is2ndAttackMode() {
		if (extraSkillRunning) { 
			return true;
		}
		if (IsSkillInterval()) {
			return true;
		}
		return base.Is2ndAttackMode();
	}
	
	#region スキル
	public override void GoTapSkill(int index) {
		base.GoTapSkill(index);
		
		StartExtraSkill(index, true);
	}

	public override void GoNormalSkill(int index, bool isMain) {
		base.GoNormalSkill(index, isMain);

		StartExtraSkill(index, false);
	}

	private void StartExtraSkill(int index, bool isTap) {
		// Starts the delayed extra-skill coroutine and the safe-jump coroutine together. Both are
		// started by name so StopExtraSkill can stop them by name.
		extraSkillRunning = true;
		
		// 反射出来ないスキル
		AddFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
		
		// 通常攻撃スキルの本体使用前
		if (isTap) { 
			StartCoroutine("WaitAndGoExtraTapSkill", index);
		} else {
			StartCoroutine("WaitAndGoExtraNormalSkill",  index);
		}
		
		// ランディングの前にジャンプを行わせる
		StartCoroutine("GoSafeJump");
	}

	private void ReadyForExtraSkill() {
		// 落下も重力も関与しないようにジャンプ系の処理
		myRigidbody.useGravity = false;
		// Velocities are only cleared on non-kinematic bodies.
		if (!myRigidbody.isKinematic) {
			myRigidbody.velocity = Vector3.zero;
			myRigidbody.angularVelocity = Vector3.zero;
		}
		
		// 画面枠チェックから除外
		disableOutCheck = true;
		
		// 安全のためにヒット判定は OFF
		SetColliderHit(false);
	}

	private void ExecExtraSkill(int index) { 
		ReadyForExtraSkill();
		
		// A target id of 0 triggers a search first. An empty chosen name skips the skill.
		if (targetId == 0) {
			SearchingTarget();
		}
		string exec = GetExecExtraSkillName(index, targetId);
		if (!string.IsNullOrEmpty(exec)) {
			goSkill(exec, false);
		}
	}
	
	private IEnumerator WaitAndGoExtraTapSkill(int index) { 
		// The tap path first waits out hit stop, freezes the character, then applies its own
		// delay.
		yield return StartCoroutine(waitHitStop());

		ReadyForExtraSkill();
		yield return StartCoroutine(WaitTime(delayAtTapSKill));

		ExecExtraSkill(index);
	}

	private IEnumerator WaitAndGoExtraNormalSkill(int index) {
		yield return StartCoroutine(WaitTime(delayAtNormalSkill));

		ExecExtraSkill(index);
	}

	// 安全な場所にジャンフ
	private IEnumerator GoSafeJump() {
		
		// 技終了待ち
		while (mySkillManager.CheckSkillRun() || mySkillManager.IsHitStop()) {
			// Polls once per frame while any skill runs or hit stop is active.
			yield return new WaitForEndOfFrame();
		}

		// 安全ならおわり
		if (IsSafePoint(myTransform.position)) {
			
			// An already safe position ends the extra skill without jumping.
			EndExtraSkill();
			yield break;
		}

		Vector3 landPos = myTransform.position;
		Vector3 pos = landingSearchPos;
		if (!NorvaLixManager.Instance.ContainsScreen(landPos) && landPos.y > 0.0f) {
			
			pos.y = 0.0f;
		}
		
		// 着地
		bool find = NorvaLixManager.Instance.CalcLandingPosition(
			mySkillManager, 
			colliderHeight,
			pos,
			landingSearchWidth.x,
			landingSearchWidth.y,
			true,
			landingSearchHeight,
			out landPos,
			true, 
			true,
			0.866f,
			true);
		
		// When no landing point is found, the extra-skill state still ends without moving.
		if (find) {
			goSkill(safeJumpSkillName, true);
			
			yield return StartCoroutine(WaitTime(safeJumpWait));
			
			// Order: jump-start skill, short wait, tween to landPos, wait for the tween's
			// duration, then jump-end skill.
			tweenSys.Start(landPos, safeJumpTime, safeJumpEase, safeJumpHeight);
			yield return StartCoroutine(WaitTime(safeJumpTime));
			
			goSkill(safeJumpEndSkillName, true);
		}
		
		EndExtraSkill();
	}

	// 何の技にするか
	private string GetExecExtraSkillName(int index, int target) {
		NorvaLixController2 targetController = GoeSkillPoolManager.Instance.GetBattleController(target);
		// A missing or non-running target yields an empty name, so ExecExtraSkill fires nothing.
		if (targetController == null) { 
			return string.Empty;
		}
		if (!targetController.IsRunning()) { 
			return string.Empty;
		}
		
		// A null row 0 is taken to mean the body data is not loaded yet.
		if (buffRateTable[0] == null) {
			SetBodyData();
		}
		
		// stunResistNo indexes both buffRateTable and the default list, so it is expected to be in
		// 0 to 8.
		int resistNo = targetController.stunResistNo;
		float[] rateTable = buffRateTable[resistNo];
		if (rateTable == null) {
			rateTable = GetDefaultRateTable(resistNo);
		}
		
		// ここに HP 比
		float hprate = 0.0f;
		float atkpower = GetAtkPower();
		float targethp = targetController.hpPower;
		// For example, attack 500, HP 2000 and deathDamageRate 2 give 0.5, then capped by entry 3.
		// Zero HP gives infinity, which Mathf.Min reduces to entry 3. r < 0.5 then picks the 4th
		// sword, r < 5.5 the 5th, and so on.
		hprate = atkpower / targethp * deathDamageRate[index];
		hprate = Mathf.Min(hprate, rateTable[3]);
		
		float range2 = rateTable[1];
		float range3 = rateTable[2];
		float r = UnityEngine.Random.Range(0.0f, 100.0f);
		
		if (r < hprate) {
			return the4thSwordSkillNames[index];
		} else if (r < (hprate + range2)) {
			return the5thSwordSkillNames[index];
		} else if (r < (hprate + range2 + range3)) {
			return the6thSwordSkillNames[index];
		}
		
		return the3rdSwordSkillNames[index];
	}

	private float[] GetDefaultRateTable(int resistNo) {
		float[][] defaults = { buffRateZako, buffRateZakoBoss, buffRateZakoRare, buffRateBoss, buffRateRareBoss,
			buffRateMVPBoss, buffRateExBoss, buffRateTreasureBox, buffRateRaidBoss };
		// Array order maps resist numbers to enemy classes.
		return defaults[resistNo];
	}

	private void EndExtraSkill() {
		// ゲーム的な挙動で戻す
		extraSkillRunning = false;
		myRigidbody.useGravity = true;
		disableOutCheck = false;
		
		// Undoes ReadyForExtraSkill and StartExtraSkill, and puts the body back at local origin.
		SetColliderHit(true);
		
		DeleteInvalidReflectDamageFeature();
		
		ResetBodyPositionX();
	}

	private void DeleteInvalidReflectDamageFeature() {
		// Reflect immunity stays when the stage's dress buff grants it. Otherwise it is removed,
		// including when there is no battle data.
		if (GoeDynamicStatusManager.Instance.BattleData == null || 
			!GoeDynamicStatusManager.Instance.BattleData.ExistSpecialStageDressBuff(GoeSpecialStageDressBuff.Types.InvalidReflectDamage)) {
			DeleteFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
		}
	}	
	
	private void StopExtraSkill() {
		StopCoroutine("GoSafeJump");
		StopCoroutine("WaitAndGoExtraTapSkill");
		StopCoroutine("WaitAndGoExtraNormalSkill");
		// Stops the coroutines before the skill and tween, then restores state through
		// EndExtraSkill.
		StopSkill();
		tweenSys.Stop();
		
		EndExtraSkill();
	}
	#endregion スキル




	#region Safety
	/// <summary>
	/// A point is safe only if it is on screen, no collider in the mask overlaps a sphere there (x
	/// zeroed, radius scaled by power-up), and RayToLand finds ground within safeLandDepth.
	/// </summary>
	private bool IsSafePoint(Vector3 pos) {
		// 画面外チェック
		if (!NorvaLixManager.Instance.ContainsScreen(pos)) {
			return false;
		}
		
		pos.x = 0.0f;
		
		// 多少大きめのコライダー
		float radius = 0.5f;
		int layerMask = GetHitLayerMask(false, true, true, true);
		layerMask |= 1;
		if (CheckPowerUpSweets()) {
			radius *= GetPowerUpScale();
		}
		
		Collider[] cols = Physics.OverlapSphere(pos, radius, layerMask);
		if (cols.Length > 0) {
			return false;
		}
		
		// 注意：高速移動中はコライダーヒットしない・・・
		
		// 足元の下方向にレイを打つ
		int landingLayerMask = 1;
		landingLayerMask |= 268435456;
		if (!RayToLand(safeLandDepth, landingLayerMask)) {
			return false;
		}
		
		return true;
	}
	
	private bool GetSafePoint(ref Vector3 safePos) {
		if (IsSafePoint(safePos)) { 
			return true;
		}
		
		// 安全な場所を探す
		Vector3 pos = myTransform.position;
		bool find = NorvaLixManager.Instance.CalcLandingPosition(
			mySkillManager,
			colliderHeight,
			landingSearchPos,
			landingSearchWidth.x,
			landingSearchWidth.y,
			true,
			landingSearchHeight,
			out pos,
			true,
			false,
			0.866f,
			true);
		return true;
	}
	#endregion Safety
	
	
	#region Test
	// 剣本数から技を取得
	public string TestGetExtraSkillName(int swordNum) {
		// Returns the index-0 name for sword counts 3 to 6, and empty for any other count.
		string rt = string.Empty;
		
		switch (swordNum) {
		case 3:
			rt = the3rdSwordSkillNames[0];
			break;

		case 4:
			rt = the4thSwordSkillNames[0];
			break;
		
		case 5:
			rt = the5thSwordSkillNames[0];
			break;
		
		case 6:
			rt = the6thSwordSkillNames[0];
			break;
		}
		
		return rt;
	}
	
	public string TestSelectSkill(int index) {
		// Runs the same random selection as a real skill against the current target, so repeated
		// calls can differ.
		return GetExecExtraSkillName(index, targetId);
	}
	
	public void TestSafePoint() { 
		TestSafePoint(myTransform.position);
	}
	
	public void TestSafePoint(Vector3 pos) { 
		Debug.Log("IS SAFE? = " + IsSafePoint(pos));
	}
	#endregion Test





	#region NorvaLixController 
	public override void NotifyBattleRetry() {
		base.NotifyBattleRetry();
		// Retry, continue and destroy each re-run Init after the base has handled the event.
		Init();
	}
	
	public override void NotifyBattleContinue(bool powerUpFlag) {
		base.NotifyBattleContinue(powerUpFlag);
		Init();
	}
	
	public override void NotifyBattleDestroy() {
		base.NotifyBattleDestroy();
		Init();
	}
	
	private void OnUpdatePositionByITweenSystem(float value) {
		// Callback targets for the tween system; they forward the tweened value unchanged.
		tweenSys.UpdatePosition(value);
	}
	
	private void OnUpdateHeightByITweenSystem(float value) {
		tweenSys.UpdateHeight(value);
	}
	
	public override void NotifyStartHitStop() {
		base.NotifyStartHitStop();
		// The jump tween freezes during hit stop and resumes when it ends.
		tweenSys.Pause();
	}
	
	public override void NotifyEndHitStop() {
		base.NotifyEndHitStop();
		tweenSys.Resume();
	}
	#endregion NorvaLixController
}
