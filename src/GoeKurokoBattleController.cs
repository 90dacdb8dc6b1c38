/*
 * Runs a player's attacks as a chain of teleports. A normal or tap skill first teleports the
 * player beside the targeted enemy, then fires the skill, then teleports to a landing spot; a
 * target farther than teleportMaxLength gets a forward teleport instead. Each step is a coroutine
 * started by name from ChangeKurokoAttackMode, which first stops all of them, and each step ends
 * by calling it with the next mode, so kurokoAttackMode is the state the chain advances. Incoming
 * damage or a bad buff can trigger an escape teleport, which sets a cooldown and a short
 * invulnerable window. Every teleport goes through GoTeleport, which clamps the target and runs
 * startTeleport, and teleportCancel lets a stopped chain abort a teleport partway.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorvaLix;


public class GoeKurokoBattleController : GoeMagicaPlayerBattleController
{
	/** テレポート時のスキル名：テレポート開始 */
	[Header("テレポート設定")]
	public string TeleportStartSkillName;
	/** テレポート時のスキル名：テレポート終了 */
	public string TeleportEndSkillName;
	/** テレポート開始後の待ち時間 */
	public float TeleportStartIntervalTime = 0.3f;
	/** テレポート終了後の待ち時間 */
	public float TeleportEndIntervalTime = 0.3f;

	/** テレポート終了後の待ち時間 */
	public float TeleportWaitTime = 0.3f;

	/** テレポートの間隔時間 */
	public float TeleportIntervalTime = 1.0f;

	/**
	 * 2Dテレポートの最大移動距離.
	 * 
	 * @version Ver1.0.0
	 */
	public float teleportMaxLength = 81.5f;

	/** 勝利テレポートを遅らせるか. */
	public bool stageWinTeleportWait = true;

	/** ダメージ後の無敵時間 */
	public float TeleportMutekiTime = 0.1f;

	/**
	 * 2Dの緊急回避開始モーションへの相対座標.
	 * 
	 * @version Ver1.0.0
	 */
	[Header("回避テレポート設定")]
	public Vector3 escapeStartOffsetPos = new Vector3(0, 5.0f, -5.0f);

	/**
	 * y座標方向のランダムオフセット座標.
	 * 
	 * @version Ver1.1.0
	 */
	public Vector2 escapeRandomOffsetY = new Vector2(3.0f, 8.0f);

	/**
	 * ランダムZ座標オフセット.
	 * 
	 * @version Ver1.1.0
	 */
	public float escapeRandomOffsetZ;

	/**
	 * 緊急回避の初回探索座標（相対）.
	 * 
	 * @version Ver1.0.0
	 */
	public float escapeFirstSearchZ = -15.0f;

	/**
	 * 緊急回避の二回目探索座標（相対）.
	 * 
	 * @version Ver1.0.0
	 */
	public float escapeSecondSearchZ = 10.0f;

	/**
	 * 緊急回避の垂直Y方向探索距離.
	 * 
	 * @version Ver1.0.0
	 */
	public float escapeSearchLengthY = 15.0f;

	/**
	 * 攻撃テレポート座標オフセット.
	 * 
	 * @version Ver1.0.0
	 */
	[Header("攻撃テレポート設定")]
	public Vector3 attackTeleportOffset;

	/**
	 * 攻撃回転角度.
	 * 
	 * @version Ver1.0.0
	 */
	public float attackRotationAngle = 30.0f;

	/**
	 * 攻撃時ドラッグ（摩擦）.
	 * 
	 * @version Ver1.0.0
	 */
	public float attackDrag = 3.0f;

	/** 攻撃座標にカメラをフォーカスさせるか. */
	public bool attackCameraFocus = true;

	/**
	 * カメラをフォーカスさせる時間.
	 * 
	 * @version Ver1.0.0
	 */
	public float attackCameraTime = 0.3f;

	/** 攻撃テレポート時の開始座標.（撤退テレポートで戻るため） */
	Vector3 attackTeleportStartPos;

	/**
	 * 攻撃後テレポート座標オフセット.
	 * 
	 * @version Ver1.0.0
	 */
	[Header("攻撃後テレポート設定")]
	public Vector3 afterTeleportOffset;

	/**
	 * ランダムZ座標オフセット.
	 * 
	 * @version Ver1.1.0
	 */
	public float afterRandomOffsetZ;

	/**
	 * 攻撃後テレポートの初回探索座標（相対）.
	 * 
	 * @version Ver1.0.0
	 */
	public float afterFirstSearchZ = -15.0f;

	/**
	 * 攻撃後テレポートの二回目探索座標（相対）.
	 * 
	 * @version Ver1.0.0
	 */
	public float afterSecondSearchZ = 10.0f;

	/**
	 * 攻撃後テレポートの垂直Y方向探索距離.
	 * 
	 * @version Ver1.0.0
	 */
	public float afterSearchLengthY = 15.0f;

	/**
	 * 攻撃後スキル降下時の開始地点からの推奨高さ.
	 * 
	 * @version Ver1.0.0
	 */
	public float afterTeleportLandingY = 3.0f;

	/** 今どのテレポートを行っているか. */
	TeleportMode teleportMode = TeleportMode.None;

	/**
	 * 次回テレポートを行える時刻.
	 * 
	 * @version Ver1.0.0
	 */
	float teleportEnableTime = 0.0f;

	/**
	 * 無敵状態の終了時刻.
	 * 
	 * @version Ver1.0.0
	 */
	float mutekiTime = 0.0f;

	/**
	 * 今どの攻撃モードか.
	 * 
	 * @version Ver1.0.0
	 */
	KurokoAttackMode kurokoAttackMode = KurokoAttackMode.None;

	/** 今どの攻撃モードか. */
	public enum KurokoAttackMode
	{
		/// <summary>
		/// None means no chain step is running; IsTapSkillInterval and Is2ndAttackMode return true
		/// for every other value.
		/// </summary>
		None,
		AttackTeleport,
		FirstAttack,
		LandingTeleport,
		ForwardTeleport,
	}

	/**
	 * 前進テレポート座標オフセット.
	 * 
	 * @version Ver1.0.0
	 */
	[Header("前進テレポート設定")]
	public Vector3 forwardTeleportOffsetPos = new Vector3(0, 5.0f, 15.0f);

	/**
	 * 前進テレポートの初回探索座標（相対）.
	 * 
	 * @version Ver1.0.0
	 */
	public float forwardFirstSearchZ = 15.0f;

	/**
	 * 前進テレポートの二回目探索座標（相対）.
	 * 
	 * @version Ver1.0.0
	 */
	public float forwardSecondSearchZ = -10.0f;

	/**
	 * 前進テレポートの垂直Y方向探索距離.
	 * 
	 * @version Ver1.0.0
	 */
	public float forwardSearchLengthY = 15.0f;

	/**
	 * 前進テレポート降下時の開始地点からの推奨高さ.
	 * 
	 * @version Ver1.0.0
	 */
	public float forwardTeleportOffsetY = 3.0f;

	protected override void getAssetBundleNames(ArrayList abnames)
	{
	    base.getAssetBundleNames(abnames);
	    
	    // The teleport start and end skill names are loaded with the other assets because
	    // startTeleport plays them through GoDirectSkill.
	    abnames.Add(TeleportStartSkillName);
	    abnames.Add(TeleportEndSkillName);
	}
	
	protected override void battleChangeMode(CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);
		// On death the avatar gets an alpha animation and its colliders move to the Invisible
		// layer.
		switch (nowMode) {
		case CharaMode.Dead:
			myAvatar.SetAlphaAnimation(1.0f, 0.0f, false);
			myAvatar.SetColliderLayer((int)(LayerType.Invisible));
			break;
		}
		
		// In these modes the rigidbody drag is put back to addRigidbodyDrag, so attack drag from
		// an interrupted chain does not carry over.
		switch(nowMode)
		{
		case CharaMode.Set:
		case CharaMode.Pull:
		case CharaMode.ShotWait:
		case CharaMode.Shot:
		case CharaMode.Dead:
		case CharaMode.Out:
		case CharaMode.Win:
		case CharaMode.Lose:
		case CharaMode.RouletteWait:
		case CharaMode.DeadOut:
			setAttackDrag (false);
			break;
		}
	}
	
	public override void SetColliderHit(bool sw)
	{
		// When hits are enabled, the colliders keep the object's own layer only while IsRunning is
		// true, and otherwise use Invisible. Disabling puts them on AllVisible.
		if (sw) {
			int layer = myGameObject.layer;
			if(IsRunning() == false){
				layer = (int)LayerType.Invisible;
			}
			if (myAvatar) {
				myAvatar.SetColliderLayer (layer);
			}
		} else {
			if (myAvatar) {
				myAvatar.SetColliderLayer ((int)LayerType.AllVisible);
			}
		}
	}

	/// <summary>
	/// Both skill entry points only record the attack type and index and then start the teleport
	/// chain. The skill itself fires later in startKurokoFirstAttack, and isMain is not used here.
	/// </summary>
	public override void GoNormalSkill(int index, bool isMain)
	{
		this.magicaAttackType = MagicaAttackType.NormalSkill;
		this.magicaAttackSkillIndex = index;
		StartMagicaAttack (MagicaAttackType.NormalSkill, index);
	}

	public override void GoTapSkill(int index)
	{
		this.magicaAttackType = MagicaAttackType.TapSkill;
		this.magicaAttackSkillIndex = index;
		StartMagicaAttack (MagicaAttackType.TapSkill, index);
	}
	
	protected override void resetMagicaData()
	{
		base.resetMagicaData();

		// stopAttackCoroutine also sets teleportCancel, so a teleport already in flight stops at
		// its next check.
		stopAttackCoroutine ();
		kurokoAttackMode = KurokoAttackMode.None;
	}

	protected override void CancelMagicaAttack()
	{
		base.CancelMagicaAttack ();
	}

	protected override void DiscardMagicaAttack()
	{
		base.DiscardMagicaAttack();

		kurokoAttackMode = KurokoAttackMode.None;
		stopAttackCoroutine ();
	}
	
	protected override void StartMagicaAttack(MagicaAttackType atkType, int index)
	{
		base.StartMagicaAttack (atkType, index);
		// The base attack setup runs first, and then the chain starts at its first step,
		// AttackTeleport.
		ChangeKurokoAttackMode (KurokoAttackMode.AttackTeleport);
	}
	
	private void ChangeKurokoAttackMode(KurokoAttackMode newmode)
	{
		// Each step coroutine calls this as its last action. Stopping the named coroutines here
		// ends the caller too, and then the next step starts.
		kurokoAttackMode = newmode;
		
		stopAttackCoroutine ();

		string coroutineName = null;
		switch (newmode) {
		case KurokoAttackMode.None:
			// Ending the chain gives normal movement back, faces the enemy again, releases the
			// hook target and resets the drag.
			setMagicaMove(false, true, true);
			
			ResetDirLockTime();
			this.SetDir(this.myTransform.forward);
			this.SetDirMode(NorvaLix.DirMode.TargetEnemy);
			releaseHookTarget();
			setAttackDrag (false);
			break;
		case KurokoAttackMode.AttackTeleport:
			coroutineName = "startKurokoAttackTeleport";
			break;
		case KurokoAttackMode.FirstAttack:
			coroutineName = "startKurokoFirstAttack";
			break;
		case KurokoAttackMode.LandingTeleport:
			coroutineName = "startKurokoLandingTeleport";
			break;
		case KurokoAttackMode.ForwardTeleport:
			coroutineName = "startKurokoForwardTeleport";
			break;
		}

		if (coroutineName != null) {
			// The coroutine is started by its string name so that stopAttackCoroutine can stop it
			// by the same name.
			StartCoroutine (coroutineName);
		}
	}

	/** 動きっぱなしのコルーチン全てを強制的にストップ. */
	private void stopAttackCoroutine()
	{
		// startTeleport is not stopped here, so this flag is what makes it quit at its next check.
		// GoTeleport clears the flag again when a new teleport starts.
		teleportCancel = true;
		StopCoroutine ("startKurokoAttackTeleport");
		StopCoroutine ("startKurokoFirstAttack");
		StopCoroutine ("startKurokoLandingTeleport");
		StopCoroutine ("startKurokoForwardTeleport");
	}


	/** ダブルタップ後のタップ攻撃絶対成立スキルを撃てるかのフラグ */
	protected override bool IsTapSkillInterval()
	{

		// Any running chain step counts as being in the interval.
		if(KurokoAttackMode.None != kurokoAttackMode)
		{
			return true;
		}

		return false;
	}

	/**攻撃2段目モードフラグ*/
	public override bool Is2ndAttackMode()
	{
		if(KurokoAttackMode.None != kurokoAttackMode)
		{
			return true;
		}

		return false;
	}

	#region 攻撃系

	/**
		 * 現在の攻撃テレポートコルーチン.
		 * 
		 * @version Ver1.0.0
		 */
	private IEnumerator startKurokoAttackTeleport()
	{
		// A target ID of 0 means there is no target: the facing is fixed, the coroutine waits one
		// second and the chain ends without teleporting.
		if (GetEnemyTargetID () == 0) 
		{
			FixedLeftRightTransform();
			yield return new WaitForSeconds(1.0f);
			ChangeKurokoAttackMode (KurokoAttackMode.None);
			yield break;
		}

		FixedLeftRightTransform ();

		this.SetDirMode(NorvaLix.DirMode.Free);
		float scl = mySkillManager.GetSkillScale ();
		Vector3 mypos = myTransform.position;
		// The start position is stored so the landing teleport can fall back to it when no landing
		// spot is found.
		attackTeleportStartPos = mypos;
		Vector3 tpos = GetEnemyTargetPoint();
		Vector3 v = tpos - mypos;
		// The straight-line distance to the target point decides between an attack teleport and a
		// forward teleport (81.5 by default).
		float len = v.magnitude;
		
		//２Dカメラ範囲外距離だったらテレポートしない
		if (len > teleportMaxLength) 
		{
			ChangeKurokoAttackMode (KurokoAttackMode.ForwardTeleport);
			yield break;
		}

		// The offset scales with the skill scale, and its z is mirrored when the enemy lies at a
		// lower z. For example, an offset z of -5 with the enemy behind becomes target z + 5.
		Vector3 offset = attackTeleportOffset * scl;
		if (v.z < 0) 
		{
			offset.z = -offset.z;
		}


		Vector3 telepos = tpos + offset;

		// The character faces +1 when the enemy is at an equal or higher z and -1 otherwise. This
		// value is passed to startTeleport as endDirection.
		int dir = (v.z >= 0) ? 1 : -1; 
		// endCollisionOn is false, so magica movement stays on for the skill that follows. The
		// returned time with the defaults is 0.3 + 0.3 + 0.3 = 0.9 s.
		float ttime = GoTeleport(telepos, TeleportWaitTime, false, true, attackRotationAngle, true, true, false, dir);

		// The camera follows the teleport only in Game battle mode.
		if (attackCameraFocus && NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Game) {
			NorvaLixManager.Instance.GetCameraScr ().SetAutoCameraToPosition (telepos, attackCameraTime);
		}

		yield return StartCoroutine (waitTime (ttime));

		ChangeKurokoAttackMode (KurokoAttackMode.FirstAttack);
	}
	
	/**
		 * 現在の初撃コルーチン.
		 * 
		 * @version Ver1.0.0
		 */
	private IEnumerator startKurokoFirstAttack()
	{
		// Gravity is turned on and the attack drag is applied while the skill plays.
		setMagicaGravity(true);
		setAttackDrag (true);
		
		string skillName = null;
		if (IsMagicaNormalSkill ()) {
			// The skill level is 1-based: level 1 picks index 0 of the normal or tap name array.
			skillName = normalSkillNames [magicaAttackSkillLv - 1];
		} else {
			skillName = tapSkillNames [magicaAttackSkillLv - 1];			
		}
		
		GameObject obj;
		obj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(),
		                                            skillName, 
		                                            GetAtkPower(), 
		                                            GetAtkAttribute(), 
		                                            GetAtkCriticalPower(), 
		                                            GetAtkHitRitu());
		
		GoeSkill2 skill = obj.GetComponent<GoeSkill2>();
		// The chain waits the skill's intervalTime before the landing teleport.
		yield return StartCoroutine(waitTime(skill.intervalTime));

		ChangeKurokoAttackMode (KurokoAttackMode.LandingTeleport);
	}
	
	/**
		 * 現在の着地テレポートコルーチン.
		 * 
		 * @version Ver1.0.0
		 */
	private IEnumerator startKurokoLandingTeleport()
	{
		Vector3 hitpos;
		// The landing search starts from afterTeleportOffset with a random z inside plus or minus
		// afterRandomOffsetZ. If nothing is hit, the start position saved by the attack teleport
		// is used.
		bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, 
		                                                         afterTeleportOffset + new Vector3(0.0f, 0.0f, Random.Range(-afterRandomOffsetZ, afterRandomOffsetZ)), 
		                                                         afterFirstSearchZ, 
		                                                         afterSecondSearchZ, 
		                                                         true, 
		                                                         afterSearchLengthY,
		                                                         out hitpos);
		if (!hit) {
			hitpos = attackTeleportStartPos;
		}

		// Setting x to 0 keeps the character on the 2D plane. Raising y by afterTeleportLandingY
		// (3 by default) puts it above the found spot.
		hitpos.x = 0.0f;
		hitpos.y += afterTeleportLandingY;

		// endCollisionOn is true here, so movement is restored when the teleport finishes.
		// endDirection 0 keeps the current facing.
		float ttime = GoTeleport(hitpos, TeleportWaitTime, true, false, 0.0f, false, true, false, 0);

		if (attackCameraFocus && NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Game) {
			NorvaLixManager.Instance.GetCameraScr ().SetAutoCameraToPosition (hitpos, attackCameraTime);
		}

		yield return StartCoroutine (waitTime (ttime));

		// The attack drag is reset only after the whole teleport time has passed, and then the
		// chain ends.
		setAttackDrag (false);
		
		ChangeKurokoAttackMode (KurokoAttackMode.None);
	}
	
	/**
		 * 現在の前進テレポートコルーチン.
		 * 
		 * @version Ver1.0.0
		 */
	private IEnumerator startKurokoForwardTeleport()
	{
		Vector3 hitpos;
		// The forward teleport searches from forwardTeleportOffsetPos. The search runs toward +z
		// first by default (15), then back (-10).
		bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight,
		                                                forwardTeleportOffsetPos, 
		                                                forwardFirstSearchZ, 
		                                                forwardSecondSearchZ, 
		                                                true, 
		                                                forwardSearchLengthY,
		                                                out hitpos);

		//方向は変えない
		var dir = 0;
		// If nothing is hit, the character stays at its current position on the x = 0 plane and is
		// only raised by forwardTeleportOffsetY.
		if (!hit) {
			hitpos = myTransform.position;
			hitpos.x = 0.0f;
		}
		hitpos.y += forwardTeleportOffsetY;
		
		float ttime = GoTeleport(hitpos, TeleportWaitTime, true, false, 0.0f, true, true, false, dir);
		yield return StartCoroutine (waitTime (ttime));

		ChangeKurokoAttackMode (KurokoAttackMode.None);
	}
	
	public override GoeDamageData AddDamage
	(
		NorvaLixController2 topAssailantBc,
		float atk,
		NorvaLix.AttributeType atkAttribute,
		NorvaLix.PartsType damageTarget,
		Vector3 hitpos,
		bool weak,
		float weakRitu,
		GoeCriticalData criticalData,
		int atkHitRitu,
		bool reflectDamage,
	    bool useBlock,
		bool invalidReflect,		
		NorvaLix.AttackFeature attackFeature,
	    bool nonStopRevival
	)
	{
		//撤退ジャスト回避・無敵判定追加
		if(reflectDamage == false)
		{
			//撤退できるか
			if(canEscapeTeleport(true) == true)
			{
				// For damage that is not reflected, an available escape replaces the hit: the
				// teleport starts and an empty damage result is returned. Reflected damage always
				// goes to the base.
				GoEscapeTeleport();
				return new GoeDamageData (false, 0, 0, NorvaLix.NotifyBlockType.BattleController);

			}
			//無敵中なら被弾しない
			if(mutekiTime > Time.time)
			{
				// During the invulnerable window set by an escape, hits also return an empty
				// result without reaching the base.
				return new GoeDamageData (false, 0, 0, NorvaLix.NotifyBlockType.BattleController);
			}
		}
	    return base.AddDamage (
	        topAssailantBc,
	        atk,
	        atkAttribute,
	        damageTarget,
	        hitpos,
	        weak,
	        weakRitu,
	        criticalData,
	        atkHitRitu,
	        reflectDamage,
	        useBlock,
	        invalidReflect,
	        attackFeature,
	        nonStopRevival);
	}
	/**
		* 撤退テレポートが可能かどうか.
		* 
		* @version Ver1.1.0
		* 
		* @param bool isDamage ダメージ時に呼ばれた場合にはtrueを。
		* @return bool true:可能.
		*/
	bool canEscapeTeleport (bool isDamage)
	{
		// Escape is allowed only in Shot, Standby, FrontBackStep or Surprise mode. Each check
		// below can only clear the result, so their order does not matter.
		bool b = false;
		
		switch (nowMode) {
		case CharaMode.Shot:
		case CharaMode.Standby:
		case CharaMode.FrontBackStep:
		case CharaMode.Surprise:
			b = true;
			break;
		}
		
		//自キャラの操作ができない時は回避テレポートしない
		if (IsRunning() == false)
		{
			b = false;
		}

		//スタン・呪詛。回避、カウントストップ時は回避テレポートしない。.
		if (GetBuff(NorvaLix.BuffType.Stun) != null || GetBuff(NorvaLix.BuffType.Curse) != null) {
			b = false;
		}
		
		//ダメージ無効時は回避テレポートしない.
		if( NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC( this ) )
		{
			b = false;
		}

		//あまあまシールド中はしない。
		if (isDamage && IsEnabledSweetsShield()) {
			// The sweets shield blocks the escape only on the damage path; CheckAddBuff passes
			// false.
			b = false;
		}
		
		// GoEscapeTeleport sets this to now + TeleportIntervalTime, so by default escapes are at
		// least 1 s apart.
		if (this.teleportEnableTime > Time.time) {
			b = false;
		}
		
		return b;
	}

	public override bool CheckAddBuff( NorvaLix.BuffType bufftype )
	{
		bool isInvalid = false;
		//デバフ付与の場合に無敵だったら緊急回避行動をとる
		if(GoeBuff2.IsBadBuff( bufftype ) && canEscapeTeleport(false))
		{
			// A bad buff triggers the escape. GoEscapeTeleport sets mutekiTime to now +
			// TeleportMutekiTime (0.1 s by default), so the check below then rejects this same
			// buff.
			GoEscapeTeleport();

		}
		//テレポ中の無敵状態
		if(mutekiTime > Time.time)
		{
			// Any buff, not only a bad one, is refused while the invulnerable window lasts.
			isInvalid = true;
		}

		if(isInvalid == true)
		{
			return false;
		}

		return base.CheckAddBuff( bufftype );

	}

	/**
		 * 現在の撤退テレポートの処理.
		 * 
		 * @version Ver1.0.0
		 */
	void GoEscapeTeleport()
	{
		Vector3 hitpos;
		// The escape searches from escapeStartOffsetPos with a random z inside plus or minus
		// escapeRandomOffsetZ, looking backward first by default (-15), then forward (10).
		bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight,
		                                                         escapeStartOffsetPos + new Vector3(0.0f, 0.0f, Random.Range(-escapeRandomOffsetZ, escapeRandomOffsetZ)), 
		                                                         escapeFirstSearchZ, 
		                                                         escapeSecondSearchZ, 
		                                                         true, 
		                                                         escapeSearchLengthY,
		                                                         out hitpos);
		if (!hit) {
			hitpos = myTransform.position;
			hitpos.x = 0.0f;
		}
		
		//達したY座標から少し上を目的地点とする.
		Vector3 teleportPos = hitpos;
		// The raised point is between escapeRandomOffsetY.x and .y above the spot (3 to 8 by
		// default).
		teleportPos.y += Random.Range(escapeRandomOffsetY.x, escapeRandomOffsetY.y);
		
		const int mask = (1 << 0) | (1 << 14) | (1 << 28) | (1 << 30);
		// The raised point is used only if a sphere with radius colliderHeight there touches no
		// non-trigger collider in the masked layers. Otherwise the character stays at the found
		// spot.
		if (false == Physics.CheckSphere (teleportPos, colliderHeight, mask, QueryTriggerInteraction.Ignore)) {
			hitpos = teleportPos;
		}
		
		// The cooldown and the invulnerable window both start now, before the teleport runs.
		this.teleportEnableTime = Time.time + TeleportIntervalTime;
		this.mutekiTime = Time.time + TeleportMutekiTime;
		
		// GoTeleport stops any running startTeleport, so an escape replaces a teleport in
		// progress. kurokoAttackMode is not changed.
		GoTeleport (hitpos, TeleportWaitTime, true, false, 0.0f, true, true, false, 0);
	}	

	#endregion
	


	
	/** 現在のテレポートコルーチン引数. */
	struct TeleportData
	{
		/** テレポート先座標. */
		public Vector3 teleportPosition;

		/** テレポート後の待ち時間. */
		public float teleportWaitTime;
		
		/** テレポート中の重力.  */
		public bool startCheckGravity;

		/** テレポート終了後の重力.  */
		public bool endCheckGraviyt;

		/** テレポート先でランダムに向きを変えるかどうか. */
		public bool targetRotation;

		/** 向き変え時回転角度. */
		public float targetAngle;

		/** true:終了後にあたり判定ONに. */
		public bool endCollisionOn;

		/** true:戻り時のスキルは流さない. */
		public bool disableEndSkill;

		/** テレポート先での横向き。0=流用プレイヤー区分 -1=左向、1=右向.  */
		public int endDirection;
	}
	
	/** テレポート場面. */
	enum TeleportMode
	{
		None,
		Start,
		Wait,
		End,
	}
	
	/** バトル開始時の移動設定. */
	public override void MoveShotSetPosition(float moveTime)
	{
		// The y position is the coma height plus an offset that depends on the collider. For
		// example, with colliderHeight 2 and center y 1 the offset is 2 - 1 - 0.7 = 0.3. With
		// power-up sweets and a y scale of 1.5 it is 1.5 × 1 - 0.7 = 0.8.
		StopCoroutine ("eventMoving");
		Vector3 pos = shotSetPosition;
		pos.y = getPlayerComaY ();
		
		//2Dキャラはコライダの位置で調整します
		//主人公で直流用したので5.0はずす
		CapsuleCollider col = (myAvatar.myColliders [0] as CapsuleCollider);
		float colCenterY = 0.0f;
		if (col != null) {
			colCenterY = col.center.y;
		}
		if(CheckPowerUpSweets() == true)
		{
			pos.y += (myTransform.localScale.y * (colliderHeight - colCenterY)) - 0.7f;
		}
		else
		{
			pos.y += (colliderHeight - colCenterY) - 0.7f;
		}
		
		this.SetDirMode (NorvaLix.DirMode.Right);

		// A wait of zero makes this teleport take only the start and end intervals.
		GoTeleport(pos, 0.0f, true, false, 0.0f, true, true, false, 0);
	}
	
	/** 次戦闘演出の目標位置. */
	public override void MoveShotWaitPosition(float moveTime)
	{
		StopCoroutine("eventMoving");
		Vector3 pos = shotWaitPosition;
		pos.y = getPlayerComaY();
		//2Dキャラはコライダの位置で調整します
		//main角倒したので−５はずした
		CapsuleCollider col = (myAvatar.myColliders [0] as CapsuleCollider);
		float colCenterY = 0.0f;
		if (col != null) {
			colCenterY = col.center.y;
		}
		if(CheckPowerUpSweets() == true)
		{
			pos.y += (myTransform.localScale.y * (colliderHeight - colCenterY)) - 0.7f;
		}
		else
		{
			pos.y += (colliderHeight - colCenterY) - 0.7f;

		}
		this.SetDirMode (NorvaLix.DirMode.Right);
		// After a win with stageWinTeleportWait on, the teleport skips the end skill.
		if (nowMode == CharaMode.Win && stageWinTeleportWait == true) {
			GoTeleport (pos, 0.0f, true, false, 0.0f, true, true, true, 0);
		} else {
			GoTeleport (pos, 0.0f, true, false, 0.0f, true, true, false, 0);
		}
		
	}
	
	/**
	 * テレポート終了処理.
	 * 座標設定、スキル
	 * @version Ver1.0.0
	 * @param Vector3 teleportPos テレポート先座標.
	 * @param float waitTime テレポート後の待ち時間.
	 * @param bool endCollisionOn テレポート終了後にあたり判定ONにするならtrue.
	 * @param bool targetRotation テレポート先でランダムに向きを変えるか.
	 * @param float targetAngle テレポート先変え時回転角度.
	 * @param bool startCheckGravity テレポート中の重力.
	 * @param bool endCheckGravity テレポート終了後の重力.
	 * @param bool disableEndSkill true:テレポート終了後のスキルは流さない.
	 * @return float テレポートにかかる時間.
	 */
	private float GoTeleport(Vector3 teleportPos, float waitTime, 
	                         bool endCollisionOn,  
	                         bool targetRotation, float targetAngle,
	                         bool startCheckGravity, bool endCheckGravity,
	                         bool disableEndSkill, int endDirection)
	{
		// Only one teleport runs at a time; a new call replaces the old one.
		StopCoroutine("startTeleport");


		//テレポート座標を、カメラが追従して画面がスクロールする上限に制限する。
		teleportPos = NorvaLixManager.Instance.ClampScreen (teleportPos);
		
		float ret = 0;
		TeleportData data;
		data.teleportPosition = teleportPos;
		data.teleportWaitTime = waitTime;
		data.endCollisionOn = endCollisionOn;
		data.targetRotation = targetRotation;
		data.targetAngle = targetAngle;
		data.startCheckGravity = startCheckGravity;
		data.endCheckGraviyt = endCheckGravity;
		data.disableEndSkill = disableEndSkill;
		data.endDirection = endDirection;

		// This clears a cancel left over from stopAttackCoroutine, so the new teleport is not
		// aborted right away.
		teleportCancel = false;

		// This is the time callers wait for the teleport to finish. The defaults give 0.3 + 0.3 +
		// 0.3 = 0.9 s.
		ret = TeleportStartIntervalTime + waitTime + TeleportEndIntervalTime;

		// The string form with a single argument is what lets the StopCoroutine call above find
		// it.
		StartCoroutine("startTeleport", data);		

		return ret;
	}

	/** テレポート中断フラグ. */
	private bool teleportCancel = false;

	IEnumerator startTeleport(TeleportData tdata)
	{
		// Magica movement turns on with the requested gravity, and the start skill plays before
		// the move.
		setMagicaMove (true, tdata.startCheckGravity);
		
		GoDirectSkill(TeleportStartSkillName);
		
		yield return StartCoroutine(waitTime(TeleportStartIntervalTime));

		// A cancel during the start interval leaves the character where it was.
		if (teleportCancel) {
			yield break;
		}

		// The avatar gets an alpha animation before the move, and one frame passes before the
		// position changes.
		myAvatar.SetAlphaAnimation (0.0f, 0.0f, false);
		yield return null;

		if (teleportCancel) {
			yield break;
		}

		Vector3 pos = tdata.teleportPosition;
		// x is forced to 0 to keep the character on the 2D plane.
		pos.x = 0.0f;
		myTransform.position = pos;
					
		// A positive endDirection sets the identity rotation and a negative one turns the
		// character 180° about y. A value of 0 leaves the facing alone.
		if( tdata.endDirection != 0 ){
			if( tdata.endDirection > 0 ){
				myTransform.rotation = Quaternion.identity;
			}else if( tdata.endDirection < 0 ){
				myTransform.rotation = new Quaternion(0,1,0,0);
			}
		}
		
		// After the facing is fixed, the character can be tilted about its right axis by
		// targetAngle; the attack teleport uses 30°.
		if ( tdata.targetRotation ) {
			FixedLeftRightTransform();
			Quaternion q = Quaternion.AngleAxis(tdata.targetAngle, myTransform.right);
			myTransform.rotation = q * myTransform.rotation;
		}else{
			FixedLeftRightTransform();
		}

		// Velocity is cleared only on a non-kinematic body, so momentum does not carry over to the
		// new spot.
		if (!myRigidbody.isKinematic) {
			myRigidbody.velocity = Vector3.zero;
		}
		
		float time = tdata.teleportWaitTime;
		// The wait does not count down during hit stop and ends early on a cancel. After a cancel
		// the end skill and end interval still run.
		while (time > 0.0f && !teleportCancel) {
			yield return null;
			if (!isHitStop) {
				time -= Time.deltaTime;
			}
		}

		if (!tdata.disableEndSkill) {
			GoDirectSkill(TeleportEndSkillName);
		}
		yield return StartCoroutine(waitTime(TeleportEndIntervalTime));
		
		// Movement is restored only when endCollisionOn is set. The attack teleport leaves it off
		// so the skill step keeps magica movement.
		if (tdata.endCollisionOn) {
			setMagicaMove(false, tdata.endCheckGraviyt);
		}
	}


	/** 魔法詠唱時別ドラッグ（摩擦） */
	private void setAttackDrag(bool sw)
	{
		// true applies attackDrag (3 by default); false restores addRigidbodyDrag.
		if (sw) {
			this.myRigidbody.drag = attackDrag;
		} else {
			this.myRigidbody.drag = addRigidbodyDrag;
		}
	}

	//次戦闘演出の目標位置.
	public override void SetWinStartPosition(Vector3 tarpos)
	{

	}
}
