/*
 * Runs one character's special attack as a chain of coroutines and also stages a scripted victory
 * walk in one boss area. StartMagicaAttack enters TargetLock, and each step then calls
 * ChangeMagicaAttackMode to start the next: TargetLock, TimeStop, Dash, Attack1, then Attack2 and
 * Attack3 depending on skill level, then Landing, Bomb and None. ChangeMagicaAttackMode always
 * stops every step coroutine before starting the new one by name, so only one step runs at a time.
 * The steps share the hook target fields and attack4BulletObjects, which setBomb fills during the
 * attacks and startBomb triggers and clears. nowHomuraTimeStop keeps the global time stop's start
 * and end calls paired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ホムラ専用の魔法少女制御クラス
/// 空中ダッシュ→連続攻撃→着地→パイプ爆弾
/// </summary>
[ExecuteInEditMode]
public class GoeHomuraPlayerBattleController : GoeMagicaPlayerBattleController
{
	/// <summary>
	/// 魔法少女攻撃モード
	/// </summary>
	public enum MagicaAttackMode {
		None,                                         ///<なし
		TargetLock,                                   ///<ロック中
		TimeStop,                                     ///<時間停止直前
		Dash,                                         ///<ダッシュ直前
		Attack1,                                      ///<攻撃1
		Attack2,                                      ///<攻撃2
		Attack3,                                      ///<攻撃3
		Landing,                                      ///<着地中
		Bomb,                                         ///<爆発中
	};

	/// <summary>
	/// Current step of the chain; any value other than None makes IsTapSkillInterval and
	/// Is2ndAttackMode report true.
	/// </summary>
	MagicaAttackMode		magicaAttackMode;		///<魔法少女攻撃モード

	//パラメータ設定用
	/// @cond
	
	[Header("空中ダッシュ")]
	public string	dashMoveSkillName			= null;
	public float	dashDelayTime				= 0f;
	public Vector3	dashMoveOffset;
	public float	dashMoveTime				= 1f;
	public iTween.EaseType dashMoveEaseType		= iTween.EaseType.linear;
	/// <summary>
	/// Dash arc height is Mathf.Max(dashAttackHeightBy1m * distance, dashAttackMinHeight): a 15 m
	/// dash gives 3, while a 5 m dash gives 1, which is raised to the 2 minimum.
	/// </summary>
	public float	dashAttackHeightBy1m		= 0.2f;
	public float	dashAttackMinHeight			= 2f;
	public float	dashAttackHeightTime		= 0.8f;
	public float	attack1StartTime			= 0.9f;
	[Header("バックジャンプ判定距離")]
	public float	backjumpCheckLength			= 2f;							///<バックジャンプ判定距離
	[Header("空中バックジャンプ")]
	public string	dashBackMoveSkillName		= null;
	public float	dashBackJumpDelayTime		= 0.26f;
	public float	dashAttackBackJumpMoveTime	= 1f;
	public float	dashAttackBackJumpHeight	= 3f;
	public iTween.EaseType dashBackJumpMoveEaseType = iTween.EaseType.linear;
	public float	dashAttackBackJumpHeightTime= 1f;
	public float	attack1BackJumpStartTime	= 0.9f;
	public float	dashBackRunLength			= 0f;
	[Header("攻撃１：短銃攻撃")]
	public string[]	attack1SkillName			= null;
	[Header("攻撃２：マシンガン攻撃")]
	public string[]	attack2SkillName			= null;
	/// <summary>
	/// Scaled by the skill scale in startMagicaAttack2, and its z sign is flipped when the target
	/// is behind along z.
	/// </summary>
	public Vector3	attack2BackMoveOffset		= new Vector3(0f, 0, -3f);
	public float	attack2BackMoveHeight		= 1f;
	public float	attack2MoveStartTime		= 0.6f;
	/// <summary>
	/// The z value is the distance the Attack2 flight continues past the target along z, and y is
	/// added to the end height; both are multiplied by the skill scale.
	/// </summary>
	public Vector3	attack2EndPoint				= new Vector3(0,5,7);
	/// <summary>
	/// Added to the height difference between the target and the flight midpoint to get the arc
	/// height passed to startMoveWithHeight2.
	/// </summary>
	public float	attack2MoveMaxHeight		= -7f;
	public iTween.EaseType attack2MoveEaseType	= iTween.EaseType.linear;
	public float	attack2EndTime				= 0f;
	[Header("攻撃３：ロケットランチャー攻撃")]
	public string[]	attack3SkillName			= null;
	[Header("着地")]
	public string	landingSkillName			= null;
	public Vector3	landingSearchPos			= new Vector3(0, 5f, -7f);
	public float	landingSearchHeight			= 20f;
	public Vector2	landingSearchWidth			= new Vector2(-7f, 3f);
	public iTween.EaseType landingMoveEaseType	= iTween.EaseType.linear;
	public float	landingMoveTime				= 0.5f;
	public float	landingHeight				= 2f;
	public float	landingHeightTime			= 0.5f;
	Vector3			landingTargetPos;
	[Header("攻撃４：パイプ爆弾攻撃")]
	public string[]	attack4BulletName			= null;
	public float	attack4DelayTime			= 0.1f;
	public float	attack4BombRandomSize		= 2.0f;
	public float	attack4BombOffsetX			= 5.0f;
	public float	attack4BombOffsetTime		= 0.1f;
	public float	attack4EndTime				= 0.3f;
	/// <summary>
	/// Bombs placed by setBomb during the chain; startBomb hands each one its end delay and empties
	/// the list.
	/// </summary>
	List<GameObject>	attack4BulletObjects	= new List<GameObject>();

	public bool		enableHomuraTimeStop		= true;
	
	/// <summary>
	/// Guards setTimeStop so that StartTimeStop and EndTimeStop on the manager are each called only
	/// once per stop.
	/// </summary>
	bool			nowHomuraTimeStop			= false;			///<ホムラ専用タイムストップ中か	

	//勝利演出設定
	[Header("特殊勝利演出")]
	public float	homuraWinWaitTime			= 2f;				///<勝利演出開始まで待つ時間
	public float	homuraWinMoveSpeed			= 0.1f;				///<勝利演出移動速度
	public float	homuraWinBoxSize			= 8f;				///<勝利演出移動距離
	public float	homuraWinEyeCloseWaitTime	= 3f;				///<目つぶり後待つ時間
	/// @endcond
	//===============================================================================
	//使用アセットバンドルの名前取得
	//===============================================================================
	protected override void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);
		//自分専用
		abnames.Add(dashMoveSkillName);
		abnames.Add(dashBackMoveSkillName);
		abnames.Add(landingSkillName);
		if(attack1SkillName != null) {
			foreach(string str in attack1SkillName) {
				abnames.Add(str);
			}
		}
		if(attack2SkillName != null) {
			foreach(string str in attack2SkillName) {
				abnames.Add(str);
			}
		}
		if(attack3SkillName != null) {
			foreach(string str in attack3SkillName) {
				abnames.Add(str);
			}
		}
		if(attack4BulletName != null) {
			foreach(string str in attack4BulletName) {
				abnames.Add(str);
			}
		}
	}
	/// @brief 通常の攻撃を行う
	/// @param[in] index 攻撃ナンバー
	/// @param[in] isMain メイン魔法陣の時はtrue
	public override void GoNormalSkill(int index, bool isMain) {
		// The type and index are stored before the chain starts because later steps read
		// magicaAttackType, for example to adjust the camera only for normal skills.
		magicaAttackType = MagicaAttackType.NormalSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.NormalSkill,  index);
	}
	/// @brief 2nd攻撃を行う
	/// @param[in] index 攻撃ナンバー
	public override void GoTapSkill(int index) {
		magicaAttackType = MagicaAttackType.TapSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.TapSkill,  index);
	}

	//===============================================================================
	//プライベートメソッド
	//===============================================================================
	//魔法少女攻撃バッファクリア
	protected override void resetMagicaData() {
		base.resetMagicaData();
		stopAttackCoroutine();
		// Passing instant as true switches the overlay shader off without a transition when the
		// attack data is reset.
		setTimeStop(false, true);
		nowHomuraTimeStop = false;
		bool instant = true;
		GoePrincessBattleController2 princess = NorvaLixManager.Instance.princessUnit;
		// While a princess order other than None is in use, the moving animation is left running.
		if(princess != null && princess.UsingPrincessOrder() != GoePrincessBattleController2.PrincessType.None) {
			instant = false;
		}
		if(instant) {
			mySkillManager.StopMovingAnimation();
		}
		magicaAttackMode = MagicaAttackMode.None;
	}
	//魔法少女攻撃のキャンセル
	protected override void CancelMagicaAttack() {
		base.CancelMagicaAttack();
 	}

	//魔法少女攻撃を終了する
	protected override void DiscardMagicaAttack() {
		base.DiscardMagicaAttack();
		magicaAttackMode = MagicaAttackMode.None;
		stopAttackCoroutine();
		setTimeStop(false, false);
		// Any bombs still placed are triggered, the first with a 1 second end time and each later
		// one attack4BombOffsetTime after it.
		startBomb(1f);
	}

	//魔法少女攻撃の開始
	protected override void StartMagicaAttack(MagicaAttackType atkType,  int index) {
		base.StartMagicaAttack(atkType, index);
		// Entering TargetLock starts the whole coroutine chain.
		ChangeMagicaAttackMode(MagicaAttackMode.TargetLock);
	}
	//魔法少女攻撃コルーチンの切り替え
	void ChangeMagicaAttackMode(MagicaAttackMode newmode) {
		// A pending cancel turns every requested step into None, so cancellation takes effect at
		// the next step change.
		if(attackCancel) {
			newmode = MagicaAttackMode.None;
		}
		magicaAttackMode = newmode;
		// Coroutines are started and stopped by name string, so each string here must match its
		// method name exactly.
		stopAttackCoroutine();
		string func = null;
		switch(newmode) {
			case MagicaAttackMode.None:					//魔法少女攻撃なし
				// The None branch undoes everything the steps set up: time stop, movement, facing,
				// skill animation, hook target and rotation, the bomb list and the weapon.
				setTimeStop(false, false);
				setMagicaMove(false, true, true);
				ResetDirLockTime();
				SetDir(myTransform.forward);
				SetDirMode(NorvaLix.DirMode.TargetEnemy, false);
				StopSkillAnimation(false);
				releaseHookTarget();
				unlockHookRotation();
				attack4BulletObjects.Clear();
				SetWeapon(false);
				break;
			case MagicaAttackMode.TargetLock:			//ターゲットロック
				func = "startMagicaAttackTargetLock";
				break;
			case MagicaAttackMode.TimeStop:				//ホムラタイムストップ
				func = "startMagicaAttackTimeStop";
				break;
			case MagicaAttackMode.Dash:					//突進攻撃
				func = "startMagicaAttackDash";
				break;
			case MagicaAttackMode.Attack1:				//攻撃１
				func = "startMagicaAttack1";
				break;
			case MagicaAttackMode.Attack2:				//攻撃２
				func = "startMagicaAttack2";
				break;
			case MagicaAttackMode.Attack3:				//攻撃３
				func = "startMagicaAttack3";
				break;
			case MagicaAttackMode.Landing:				//着地
				func = "startMagicaAttackLanding";
				break;
			case MagicaAttackMode.Bomb:					//バクハツ
				func = "startMagicaAttackBomb";
				break;
		}
		if(func != null) {
			StartCoroutine(func);
		}
	}
	/// <summary>
	/// StopCoroutine with a string only stops coroutines started with the string overload, which is
	/// why ChangeMagicaAttackMode starts them by name.
	/// </summary>
	void stopAttackCoroutine() {
		StopCoroutine("startMagicaAttackTargetLock");
		StopCoroutine("startMagicaAttackTimeStop");
		StopCoroutine("startMagicaAttackDash");
		StopCoroutine("startMagicaAttack1");
		StopCoroutine("startMagicaAttack2");
		StopCoroutine("startMagicaAttack3");
		StopCoroutine("startMagicaAttackLanding");
		StopCoroutine("startMagicaAttackBomb");
	}
	//2nd間隔可能かどうか
	protected override bool IsTapSkillInterval() {
		if(magicaAttackMode != MagicaAttackMode.None) {
			return true;
		} else {
			return false;
		}
	}
	//2ndモード中チェック
	public override bool Is2ndAttackMode() {
		if(magicaAttackMode != MagicaAttackMode.None) {
			return true;
		}
		else {
			return false;
		}
	}
	//ターゲットロック
	IEnumerator startMagicaAttackTargetLock() {
		// Stops any tween still moving the character before a new target is chosen.
		iTween.Stop(myGameObject);
		attack4BulletObjects.Clear();
		// With no target found, the character waits one second and the chain ends in None;
		// otherwise the search area is set around the target and the time stop step follows.
		if(!setHookTarget(true, 0, myTransform.position, magicaPlayrBodyData, out hookTargetId, out hookTarget, out hookTargetPosition)) {
			FixedLeftRightTransform();
			yield return new WaitForSeconds(1f);
			ChangeMagicaAttackMode(MagicaAttackMode.None);
		} else {
			setSearchPositionAndDirection(hookTargetPosition, myTransform.forward.z);	//当たり判定その２
			ChangeMagicaAttackMode(MagicaAttackMode.TimeStop);
		}
	}

	//ホムラタイムストップ
	IEnumerator startMagicaAttackTimeStop() {

		//setMagicaMove(false, true);の設定だと座標更新が行われないので、一度frame待つペンディングしてtimescale反映させる
		yield return StartCoroutine(waitTime(0.01f));
		ChangeMagicaAttackMode(MagicaAttackMode.Dash);
	}
	
	//突進攻撃
	IEnumerator startMagicaAttackDash() {

		SetWeapon(true);
		setMagicaMove(true, true, true);
		AddAttackHistory(hookTargetId);
		SetDirMode(NorvaLix.DirMode.Free, false);
		// The camera close-up is applied only for normal skills, not for tap skills.
		if(magicaAttackType == MagicaAttackType.NormalSkill) {
			adjustCameraCharacter(0.3f, 0.3f);
		}
		float scl = mySkillManager.GetSkillScale();
		Vector3 mypos = myTransform.position;
		Vector3	tpos = hookTargetPosition;
		// The offset is scaled once below by the skill scale: with scale 2 and
		// dashMoveOffset.z = 1 the target point moves 2 along z.
		Vector3	offset = dashMoveOffset;
		//相手が後ろにいる場合はoffsetが逆
		if(tpos.z - mypos.z < 0f) {
			// For example, with the character at z 12 and the target at z 10 the difference is -2,
			// so the offset's z is negated to stay on the far side along the approach.
			offset.z = -offset.z;
		}
		tpos += offset * scl;
		Vector3 v = tpos - mypos;
		// x is dropped so that both the distance and the back-jump test use only y and z.
		v.x = 0f;
		float len = v.magnitude;
		bool backjump = false;
		// Facing +z with a check length of 2, a target point 1.5 ahead gives 1.5 - 2 < 0 and takes
		// the back-jump branch. Facing -z, any point with z difference of -2 or more does so.
		if(myTransform.forward.z >= 0f) {
			backjump = v.z - backjumpCheckLength < 0f;
		} else {
			backjump = v.z + backjumpCheckLength >= 0f;
		}
		if(!backjump) {
			float	height = Mathf.Max(dashAttackHeightBy1m * len, dashAttackMinHeight);
			float	movetime = dashMoveTime;
			
			//やり直しスキル発動
			GoDirectSkill(dashMoveSkillName, true, false);

			//ダッシュ開始タイミング待ち
			if(dashDelayTime > 0.01f) {
				yield return StartCoroutine(waitTime(dashDelayTime));
			}
			// The time stop begins only after the start delay, just before the arc movement.
			setTimeStop(true, false);
			startMoveWithHeight2(mypos, tpos, movetime, dashMoveEaseType, height, dashAttackHeightTime);
			// Attack1 starts after attack1StartTime, which can be before the dash movement of
			// dashMoveTime has finished.
			yield return StartCoroutine(waitTime(attack1StartTime));
		} else {
			//後ろにいるときはもう少し早め多い地点まで移動する
			float	height = dashAttackBackJumpHeight;
			float	movetime = dashAttackBackJumpMoveTime;
			
			//やり直しスキル発動
			GoDirectSkill(dashBackMoveSkillName, true, false);

			//ダッシュ開始タイミング待ち
			if(dashBackJumpDelayTime > 0.01f) {
				yield return StartCoroutine(waitTime(dashBackJumpDelayTime));
			}
			setTimeStop(true, false);
			startMoveWithHeight2(mypos, tpos, movetime, dashBackJumpMoveEaseType, height, dashAttackBackJumpHeightTime);
			yield return StartCoroutine(waitTime(attack1BackJumpStartTime));
		}
		ChangeMagicaAttackMode(MagicaAttackMode.Attack1);
	}
	//突進攻撃１
	IEnumerator startMagicaAttack1() {
		//短銃攻撃
		lockHookRotation(HookRotationMode.Ortho);	//ターゲットの方を確実に向く
		
		// Skill level indexes the name arrays as level - 1, so level 1 uses element 0 and each
		// array needs at least as many entries as the highest level.
		int skilllv = magicaAttackSkillLv;
		GameObject obj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), attack1SkillName[skilllv - 1], GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0, hookTarget, hookTargetPosition);
		GoeSkill2	skill = obj.GetComponent<GoeSkill2>();
		yield return StartCoroutine(waitTime(skill.intervalTime));
		// Level 5 places three bombs (Attack1, Attack2 and Attack3); level 4 places only the
		// Attack1 bomb and skips Attack2's attack, going from Attack1 to Landing if below 2.
		if(skilllv >= 4) {
			setBomb(hookTargetId);
		}
		if(skilllv >= 2) {
			ChangeMagicaAttackMode(MagicaAttackMode.Attack2);
		} else {
			ChangeMagicaAttackMode(MagicaAttackMode.Landing);
		}
	}
	//突進攻撃２
	IEnumerator startMagicaAttack2() {
		//マシンガン攻撃

		unlockHookRotation();									//ターゲットより相対角度を変更して見えても良い
		// A new target is searched while excluding IDs already recorded, and that target is then
		// added to the history.
		searchHookTargetDirection(true, 50f, 0f, SortHookMode.Length, SearchHookMode.ExcludeAllID);	//再度他のターゲットから
		AddAttackHistory(hookTargetId);
		float scl = mySkillManager.GetSkillScale();
		lockHookRotation(HookRotationMode.Pers);			//ターゲットの方を向いて移動する
		if(magicaAttackType == MagicaAttackType.NormalSkill) {
			adjustCameraCharacter(0.1f, 0.1f);
		}
		int skilllv = magicaAttackSkillLv;
		GameObject obj = mySkillManager.ExecMainAssetPoolSkill_ModelScale(GetTopOwnerID(), GetID(), attack2SkillName[skilllv - 1], GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0, hookTarget, hookTargetPosition);
		GoeSkill2	skill = obj.GetComponent<GoeSkill2>();

		//後ろに下がる
		mySkillManager.StopMovingAnimation();
		Vector3 mypos = myTransform.position;
		Vector3	tpos = hookTargetPosition;
		Vector3	mpos = attack2BackMoveOffset * scl;
		//相手が後ろにいる場合はoffsetが逆
		if(tpos.z - mypos.z < 0f) {
			mpos.z = -mpos.z;
		}
		Vector3	movpos = mypos + mpos;
		// A fixed 0.5 second hop backwards, with attack2BackMoveHeight as the arc height, before
		// the forward flight.
		startMoveWithHeight2(mypos, movpos, 0.5f, iTween.EaseType.easeOutQuad, attack2BackMoveHeight, 0.5f);
		yield return StartCoroutine(waitTime(attack2MoveStartTime));
		
		//ターゲット方向のベクトルを取得する
		mypos = myTransform.position;
		tpos = hookTargetPosition;
		Vector3	v = tpos - mypos;
		Vector3	v2 = v;
		v2.x = 0;
		v2.y = 0;
		v2.Normalize();
		// With attack2EndPoint (0,5,7), scale 1 and the target ahead in +z, the end point is 7
		// beyond the target along z and 5 above it.
		Vector3	addv = v2 * attack2EndPoint.z * scl;
		Vector3	endpos = tpos + addv;
		endpos.y += attack2EndPoint.y * scl;

		//最高地点までの高さを計算
		Vector3	hpos = (mypos + endpos) * 0.5f;
		// For a target at y 0 and a midpoint at y 2.5, h is -2.5 + -7 = -9.5 with the default
		// attack2MoveMaxHeight.
		float	h = tpos.y - hpos.y;
		h += attack2MoveMaxHeight;

		//移動待ち
		float	movetime = Mathf.Max(skill.intervalTime - 0.5f, 0.01f);
		float	endtime = movetime + attack2EndTime;
		startMoveWithHeight2(mypos, endpos, movetime, attack2MoveEaseType, h, movetime);
		// Runs alongside the flight and is not waited on; it returns moveXOffset to 0 by itself.
		StartCoroutine(startCircleOffsetX(movetime));
		yield return StartCoroutine(waitTime(endtime));
		unlockHookRotation();
		
		if(skilllv >= 5) {
			setBomb(hookTargetId);
		}
		if(skilllv >= 3) {
			ChangeMagicaAttackMode(MagicaAttackMode.Attack3);
		} else {
			ChangeMagicaAttackMode(MagicaAttackMode.Landing);
		}
	}
	//移動中にoffsetXを1周する
	IEnumerator startCircleOffsetX(float movetime) {
		float	offx = 0;
		float	nowtime = 0;
		// moveXOffset follows sin(t·π)·10, rising from 0 to 10 at the halfway point and back to 0.
		while(nowtime <= movetime) {
			float	t = Mathf.Clamp01((float) nowtime / movetime);
			float	value = Mathf.Sin(t * Mathf.PI);
			moveXOffset = value * 10f;
			yield return new WaitForEndOfFrame();
			// Time does not advance during hit stop, so the sweep pauses with the hit.
			if(!isHitStop) {
				nowtime += Time.deltaTime;
			}
		}
		moveXOffset = 0;
	}
	//突進攻撃３
	IEnumerator startMagicaAttack3() {
		//ロケットランチャー攻撃
		
		searchHookTargetDirection(true, 50f, 0f, SortHookMode.Length, SearchHookMode.ExcludeAllID);	//再度他のターゲットから
		AddAttackHistory(hookTargetId);
		float scl = mySkillManager.GetSkillScale();
		int skilllv = magicaAttackSkillLv;
		GameObject obj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), attack3SkillName[skilllv - 1], GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0, hookTarget, hookTargetPosition);
		GoeSkill2	skill = obj.GetComponent<GoeSkill2>();
		// The skill fires first, and rotation locks onto the target 0.2 seconds later; the second
		// wait makes up the rest of the skill interval.
		yield return StartCoroutine(waitTime(0.2f));
		lockHookRotation(HookRotationMode.Pers);			//ターゲットの方を向いて移動する
		yield return StartCoroutine(waitTime(skill.intervalTime - 0.2f));
		unlockHookRotation();
		if(skilllv >= 5) {
			setBomb(hookTargetId);
		}
		ChangeMagicaAttackMode(MagicaAttackMode.Landing);
	}

	//着地攻撃
	IEnumerator startMagicaAttackLanding() {
		//着地する
		SetWeapon(false);
		// Both the rotation lock and the hook target are released before landing, so the landing
		// is not tied to the enemy.
		unlockHookRotation();
		unlockHookTarget();

		mySkillManager.StopMovingAnimation();
		float scl = mySkillManager.GetSkillScale();
		GoDirectSkill(landingSkillName, true, false);
		Vector3 mypos = myTransform.position;
		Vector3	tpos;
		// The landing point is written to tpos by the manager from the search box fields; the
		// movement below uses it whatever the search reports.
		bool	hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, landingSearchPos, landingSearchWidth.x, landingSearchWidth.y, true, landingSearchHeight, out tpos, true, false, 0.866f, true);
		startMoveWithHeight(mypos, tpos, landingMoveTime, landingMoveEaseType, landingHeight * scl, landingHeightTime);
		adjustCameraAllCharacter(0.3f);
		Vector3	dir;
		// The character turns to face the opposite z direction from its landing move, back toward
		// where it came from.
		if((tpos - mypos).z >= 0f) {
			dir = Vector3.back;
		} else {
			dir = Vector3.forward;
		}
		startRotation(myTransform, dir, 0.3f, iTween.EaseType.easeOutQuad);
		yield return StartCoroutine(waitTime(landingMoveTime));
		// Magica movement ends only after the landing movement time has passed, and the bomb step
		// follows.
		setMagicaMove(false, true, true);
		ChangeMagicaAttackMode(MagicaAttackMode.Bomb);
	}

	//パイプ爆弾攻撃
	IEnumerator startMagicaAttackBomb() {
		//パイプ爆弾
		setTimeStop(false, false);
		// After the delay the placed bombs are triggered with no extra start offset, then the
		// chain ends after attack4EndTime.
		yield return StartCoroutine(waitTime(attack4DelayTime));
		startBomb(0f);
		yield return StartCoroutine(waitTime(attack4EndTime));
		ChangeMagicaAttackMode(MagicaAttackMode.None);
	}
	
	//爆弾の発射
	void startBomb(float offset) {
		// With an offset of 0 and attack4BombOffsetTime 0.1, three bombs get end times of 0, 0.1
		// and 0.2. Null entries are skipped and do not advance the delay.
		float	offsettime = offset;
		for(int i=0; i<attack4BulletObjects.Count; i++) {
			GameObject obj = attack4BulletObjects[i];
			if(obj != null) {
				obj.SendMessage("SetMoveEndTime", offsettime, SendMessageOptions.DontRequireReceiver);
				offsettime += attack4BombOffsetTime;
			}
		}
		// Clearing ensures each bomb is triggered only once, even if DiscardMagicaAttack runs
		// later.
		attack4BulletObjects.Clear();
	}
	//爆弾セット
	void setBomb(int eneid) {
		// The bomb is attached to the current hookTarget; with no target nothing is placed.
		Transform	target = hookTarget;
		if(target != null) {
			int		skilllv = magicaAttackSkillLv;
			string	bullname = attack4BulletName[skilllv - 1];
			Vector3	addv = target.position;
			// Only y and z stay random within attack4BombRandomSize, because x is replaced by the
			// fixed attack4BombOffsetX.
			Vector3	rand = UnityEngine.Random.insideUnitSphere * attack4BombRandomSize;
			rand.x = attack4BombOffsetX;
			addv += rand;
			// Each bomb gets a random rotation about x between -180 and 180 degrees.
			float	rotagle = UnityEngine.Random.Range(-180f, 180f);
			Quaternion	rot = Quaternion.Euler(rotagle, 0, 0);
			float	scl = mySkillManager.GetSkillScale();
			// The prefab is taken from the asset bundle named by skill level, one of the names
			// registered in getAssetBundleNames.
			GameObject	foresetPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, bullname) as GameObject;
			GameObject	obj = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, foresetPrefab, addv, rot);
			if(obj) {
				NorvaLixController2		battleUnit = obj.GetComponent<NorvaLixController2>();
				battleUnit.GetSkillManager().SetTopOwnerID(GetID());
				//	メッシュのロードタイミング順の関係です
	 			battleUnit.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
 				obj.layer = myGameObject.layer;
 				battleUnit.myTransform.localScale = new Vector3(scl, scl, scl);
 				battleUnit.GetSkillManager().SetSkillScale(scl);
 				battleUnit.atkPower = GetAtkPower();
			 	battleUnit.hitRituPower = GetAtkHitPower();
				battleUnit.SetParentBattleController(this);
				battleUnit.attributeType = attributeType;
				GoeExBulletBattleController	bullCon = battleUnit as GoeExBulletBattleController;
				if(bullCon != null) {
					bullCon.SetTargetTransform(target);
					// The same offset used for the spawn point is handed to the bullet controller
					// together with the target.
					bullCon.SetTargetOffset(rand);
				}
				// Only bombs that were actually created are queued for startBomb.
				attack4BulletObjects.Add(obj);
			}
		}
	}

	//タイムストップセットアップ
	void setTimeStop(bool sw, bool instant) {
		// When the feature is disabled, a request to start falls to the else branch, which ends
		// any stop already running.
		if(sw && enableHomuraTimeStop) {
			if(!nowHomuraTimeStop) {
				nowHomuraTimeStop = true;
				NorvaLixManager.Instance.EnableOverlayShader(true, instant);
				NorvaLixManager.Instance.StartTimeStop();
				mySkillManager.EndHomuraTimeStop();
			}
		} else {
			if(nowHomuraTimeStop) {
				nowHomuraTimeStop = false;
				NorvaLixManager.Instance.EnableOverlayShader(false, instant);
				NorvaLixManager.Instance.EndTimeStop();
			}
		}
	}

	//===============================================================================
	//AIによるイベント
	//===============================================================================
	//勝利確定
	public override void NotifyBattleWin() {
		//特殊演出用の場所かどうか確認
		if(!CheckHomuraSpecialWin()) {
			return;
		}
		//戦闘できる魔法少女かどうか確認
		if(!IsRunning()) {
			return;
		}
		//移動ルーチン
		StartCoroutine(startHomuraWin());
	}
	IEnumerator startHomuraWin() {
		float		stime = Time.time;
		// One 20 second limit covers both waits below, so the second loop gets only what the first
		// left over.
		float		limittime = Time.time + 20f;
		while(!Is2ndAttackEnd()) {		//2nd攻撃判定終わったかどうか
			if(Time.time >= limittime) {
				break;
			}
			yield return null;
		}
		while(NorvaLixManager.Instance.IsSceneTimeStop()) {				//時間停止終わったかどうか
			if(Time.time >= limittime) {
				break;
			}
			yield return null;
		}
		// After the waits, a further homuraWinWaitTime passes before the win mode starts.
		limittime = Time.time + homuraWinWaitTime;
		while(Time.time < limittime) {
			yield return new WaitForEndOfFrame();
		}

		SetNowMode(NorvaLix.CharaMode.Win);
		myAvatar.ResetFace();
		//前方移動処理
		GetRigidbody().isKinematic = true;
		GoeStage2	stage = NorvaLixManager.Instance.GetStageScr();
		Vector3		tpos = stage.enemyAreaObject.transform.position;
		// The target height is the collider height, multiplied by the power-up scale when a
		// power-up sweet applies.
		tpos.y = 0;
		if(CheckPowerUpSweets()) {
			tpos.y += colliderHeight * GetPowerUpScale();
		} else {
			tpos.y += colliderHeight;
		}
		// For example, at z 20 with the enemy area at z 0 and a box size of 8, add is 8, so the
		// target becomes z 8. The remaining 12 m times 0.1 gives a 1.2 second run. Within 8 m no
		// move happens.
		float		len = Mathf.Abs(myTransform.position.z - tpos.z);
		if(len >= homuraWinBoxSize) {
			//前方に移動する
			float		add = Mathf.Clamp(myTransform.position.z - tpos.z, -homuraWinBoxSize, homuraWinBoxSize);
			tpos.z += add;
			len -= homuraWinBoxSize;
			myAvatar.SetSkillAnimation("run", WrapMode.Loop, 0.1f, false);
			float		movetime = len * homuraWinMoveSpeed;
			Vector3		pos = myTransform.position;
			float		t = 0f;
			float		etime = 0f;
			// The loop runs one frame past t = 1; the position is clamped at the target.
			while(t <= 1f) {
				etime += Time.deltaTime;
				t = etime / movetime;
				myTransform.position = Vector3.Lerp(pos, tpos, Mathf.Clamp01(t));
				yield return new WaitForEndOfFrame();
			}
			myAvatar.StopSkillAnimation(false);
		}
		//勝利打ち止まり
		yield return new WaitForSeconds(homuraWinEyeCloseWaitTime);
		myAvatar.ChangeFace(BriterenAvatar.LooksType.Blink);
	}
	//勝利に移行する前のいち
	public override void SetWinStartPosition(Vector3 tarpos) {
		// Outside the special win the character is placed at the given start; inside it, the
		// position is left as it is.
		if(!CheckHomuraSpecialWin()) {
			myTransform.position = tarpos;
		} else {
			//勝利直線の動きはリザルト画面に移行するときに行うので、テンポや時間は現在値のまま移行する
		}
	}
	//勝利対象位置取得
	public override Vector3 GetWinTargetPosition(Vector3 tarpos, ref float moveTime) {
		if(!CheckHomuraSpecialWin()) {
			return tarpos;
		}
		GoeStage2	stage = NorvaLixManager.Instance.GetStageScr();
		Vector3		tpos = stage.enemyAreaObject.transform.position;
		//Ｚの距離が動かないように（余分なＺliteに通常移動）
		tarpos.z = myTransform.position.z;
		float		len = Mathf.Abs(myTransform.position.z - tarpos.z);
		moveTime = 0;
		return tarpos;
	}

	//勝利スキル
	public override void GoWinSkill() {
		if(!CheckHomuraSpecialWin()) {
			// The win skill is played only outside the special win.
			goSkill(winSkillName, true, false);
		} else {
			//勝利モーションは通常のものをそのまま使用する
		}
	}
	
	//前衛位置に戻って待機
	public override void MoveShotWaitPosition(float moveTime ) {
		// During the special win the character stays where the scripted walk left it instead of
		// returning to the wait position.
		if(nowMode == NorvaLix.CharaMode.Win &&
			NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Win &&
			CheckHomuraSpecialWin()) {
			return;		//前衛に戻らない
		}
		base.MoveShotWaitPosition(moveTime);
	}
	//正面を向いて待機する
	public override void SetDirMode(NorvaLix.DirMode value, bool instant) {
		// Requests to face front are ignored during the special win; all other direction modes
		// pass through.
		if(value == NorvaLix.DirMode.Front &&
			NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Win &&
			CheckHomuraSpecialWin()) {
			return;		//正面は向かない
		}
		base.SetDirMode(value, instant);
	}

	//===============================================================================
	//静的関数
	//===============================================================================
	//特殊勝利演出かどうか判定をチェックする
	public static bool CheckHomuraSpecialWin() {
		//ボスでのチェック
		if(NorvaLixManager.Instance.battleMode != NorvaLixManager.BattleMode.Game) {
			return false;
		}
		//ホムラボス専用のエリアのみ
		if(NorvaLixManager.Instance.nowAreaNo != 183) return false;
		//Wave6かどうか確認する
		if(NorvaLixManager.Instance.nowWaveIndex != 5) return false;
		return true;
	}
}
