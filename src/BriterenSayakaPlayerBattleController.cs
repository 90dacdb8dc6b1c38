/*
 * Runs a multi-stage special attack as a chain of coroutines: lock a target, jump back, dash
 * through the target, make a second arcing strike, land on a searched foothold, then either heal
 * or summon a pooled companion object. ChangeMagicaAttackMode is the single switch between stages.
 * It stores the mode, stops every stage coroutine by name and starts the next one, and each stage
 * ends by calling it with the following mode. Fields such as the target id and position and the
 * jump and second-attack points carry data from one stage to the next. During the dash, LateUpdate
 * makes a trail effect follow the character, and getAssetBundleNames registers every skill and
 * asset name the stages use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using NorvaLix;

/// <summary>
/// さやか専用キャラクター Battle用
/// </summary>
[ExecuteInEditMode]
public class BriterenSayakaPlayerBattleController : GoeMagicaPlayerBattleController {

	// マジック攻撃モード
	public enum MagicaAttackMode
	{
		/// <summary>
		/// Idle state; IsTapSkillInterval and Is2ndAttackMode return true for every other value.
		/// </summary>
		None,
		TargetLock,
		MagicJump,
		Dash,
		SecondAttack,
		Landing,
		Rijene,
		Summon
	}

	/// <summary>
	/// Current stage; it is written only in ChangeMagicaAttackMode, resetMagicaData and
	/// DiscardMagicaAttack.
	/// </summary>
	private MagicaAttackMode	magicaAttackMode;
	/// <summary>
	/// Captured in TargetLock, where 0 means no target and ends the attack; it is replaced later
	/// only when SelectTargetForOctavia picks a new target.
	/// </summary>
	private int					attackTargetId;
	/// <summary>
	/// Target point with x forced to 0, so all jump, dash and second-attack math stays in the y-z
	/// plane.
	/// </summary>
	private Vector3				attackTargetPos;
	private float				attackTargetRadius;

	[Header("魔法陣バックジャンプから突進攻撃")]
	public	string		magicJumpAttackTapSkillName;		// 魔法陣バックジャンプスキル名
	public	string		magicJumpAttackNormalSkillName;		// 魔法陣バックジャンプスキル名
	public	string		magicJumpEffectSkillName;			// 移動先に出るエフェクトスキル名
	public	float		magicJumpWaitTime = 0.5f;			// バックジャンプ終了待ち

	/// <summary>
	/// Offset from the start point for the normal-skill jump. Its z sign flips when the target has
	/// lower z, and the result is multiplied by the skill scale: (0,5,-5) with the target behind
	/// and scale 2 becomes (0,10,10).
	/// </summary>
	public	Vector3		magicJumpMoveVector = new Vector3 (0f, 5f, -5f);	// バックジャンプ通常移動ベクトル
	public	float		magicJumpMoveTime = 0.5f;			// バックジャンプ通常移動時間

	public	Vector3		magicJumpMoveVectorTap = new Vector3 (0f, 4f, -4f);	// タップ用バックジャンプ通常移動ベクトル
	public	float		magicJumpMoveTimeTap = 0.5f;		// タップ用バックジャンプ通常移動時間

	public	iTween.EaseType		magicJumpMoveEaseType = iTween.EaseType.linear;	// バックジャンプ移動イージングタイプ
	public	iTween.EaseType		magicJumpRotEaseType = iTween.EaseType.linear;	// バックジャンプ回転イージングタイプ
	/// <summary>
	/// Wait measured from the start of the jump move, not from its end; if it is shorter than the
	/// move time, the dash begins while the jump is still moving.
	/// </summary>
	public	float		magicJumpMoveDashStartTime = 0.5f;			// バックジャンプ終了後突進開始時間
	public	float		magicJumpMoveDashStartTimeTap = 0.5f;		// バックジャンプ終了後突進開始時間
	/// <summary>
	/// Added to the jump move time to get the magic-circle delay, and a negative sum clamps to
	/// zero: 0.5 plus -0.5 shows the circle at once.
	/// </summary>
	public	float		magicCircleOffsetTime = -0.5f;				// 魔法陣出現オフセットタイム
	Vector3		magicJumpTargetPos;									// バックジャンプ移動点

	/// <summary>
	/// Indexed by skill level minus one, so it needs an entry for each level starting at 1.
	/// </summary>
	public	string[]	dashAttackHitSkillName;				// 突進攻撃ヒットスキル名(中間)
	public	float		dashAttackHitDelayTime = 0.05f;		// 突進攻撃ヒットスキル開始ディレイ
	/// <summary>
	/// Units per second; dash duration is (distance + extension) / speed, so 20 units at 100 takes
	/// 0.2 s.
	/// </summary>
	public	float		dashMoveSpeed = 100f;				// 突進スピード
	/// <summary>
	/// Added beyond the target only while CheckPowerUpSweets returns true.
	/// </summary>
	public	float		dashExtendLength = 1f;				// 巨大化時の突進伸び距離
	Vector3		dashTargetPos;								// 突進移動点

	public	string		dashAttackEndSkillName;				// 突進攻撃終了スキル名
	/// <summary>
	/// Follow-through distance past the hit, along the dash direction; it yields
	/// secondAttackStartPos.
	/// </summary>
	public	float		dashEndLength = 5f;					// 突進攻撃終了後の移動距離
	public	iTween.EaseType	dashEndEaseType = iTween.EaseType.linear;	// 突進攻撃終了後の移動イージングタイプ
	public	float		dashEndMoveTime = 0.5f;				// 突進攻撃終了後の移動時間

	[Header("突進攻撃後の２次攻撃")]
	public	string		secondAttackSkillName;				// ２次攻撃スキル名
	/// <summary>
	/// Only y and z are read. z is the distance from the target toward the current position, y is
	/// the height above the target, and both are multiplied by the skill scale.
	/// </summary>
	public	Vector3		secondAttackShiftLength = new Vector3 (0f, 1f, 2f);		// ２次攻撃移動位置シフト距離
	public	float		secondAttackDelayTime = 0.1f;		// ２次攻撃開始ディレイ

	public	iTween.EaseType	secondAttackMoveEaseType = iTween.EaseType.linear;	// ２次攻撃移動イージングタイプ
	public	float		secondAttackMoveTime = 0.5f;		// ２次攻撃移動時間
	public	float		secondAttackHeight = 1f;			// ２次攻撃送り高さ
	public	float		secondAttackHeightTime = 0.5f;		// ２次攻撃送り高さ到達時間
	public	float		secondAttackRotTime = 0.2f;			// ２次攻撃回転時間

	public	string[]	secondAttackHitSkillName;			// ２次攻撃ヒットスキル名
	public	float		secondAttackWaitTime = 0.5f;		// ２次攻撃待ち時間
	public	string		magicJumpEffect02SkillName;			// 二次移動先に出るエフェクトスキル名
	public	float		secondAttackPentagramStartTime = 0.0f;	// ２次魔法陣出現待ち
	public	float		secondAttackPentagramLength = 7.0f;	// ２次魔方陣距離
	/// <summary>
	/// Degrees by which the second magic circle's facing is tilted; the rotation axis is chosen by
	/// the dash direction.
	/// </summary>
	public	float		secondAttackPentagramAngle = 45f;	// ２次魔方陣角度
	/// <summary>
	/// Set at the end of the dash, then overwritten with the actual position when the second attack
	/// starts.
	/// </summary>
	Vector3		secondAttackStartPos;						// ２次攻撃移動開始点
	Vector3		secondAttackTargetPos;						// ２次攻撃移動終了点


	[Header("着地")]
	public	Vector3		landingSearchPos = new Vector3 (0f, 5f, -7f);	// 着地検索基準位置
	public	float		landingSearchHeight = 20;			// 着地検索高さ
	/// <summary>
	/// x and y are passed to CalcLandingPosition as the left and right bounds of the search.
	/// </summary>
	public	Vector2		landingSearchWidth = new Vector2 (-7f, 3f);		// 着地検索左右幅(x->左　y->右 )
	public	iTween.EaseType	landingMoveEaseType = iTween.EaseType.linear;	// 着地移動イージングタイプ
	public	float		landingMoveTime = 0.5f;				// 着地移動時間
	public	float		landingHeight = 2f;					// 着地送り高さ
	public	float		landingHeightTime = 0.5f;			// 着地送り高さ到達時間
	public	string		landingSkillName;					// 着地スキル名
	Vector3		landingTargetPos;							// 着地移動点

	[Header("自動回復")]
	public	string[]	rijeneSkillName;					// 回復スキル名
	public	float		rijeneDelayTime;					// 回復スキル開始ディレイ
	public	float		rijeneWaitTime;						// 回復作動待ち時間


	[Header("突撃用トレイルエフェクト")]
	public	GameObject	sayakaTrailEffectPrefab;			// エフェクトプレハブ
	private Transform	sayakaTrailObject;					// エフェクトインスタンス
	/// <summary>
	/// True only between createTrail and stopTrail; while it is true, LateUpdate copies the
	/// character's pose to the trail each frame.
	/// </summary>
	private	bool		sayakaTrailLink;					// エフェクト追随フラグ。

	[Header("オクタヴィア召喚")]
	public	string		octaviaAssetName;					// オクタヴィアアセット名
	public	Vector3		octaviaSummonOffset;				// オクタヴィア召喚オフセット位置
	public	string		octaviaSummonSkillName;				// オクタヴィア召喚スキル名
	public	float		octaviaBaseScl = 1.0f;				// オクタヴィア基準拡大率
	public	float		octaviaMaxScale = 1.3f;				// オクタヴィア最大拡大率
	public	float		octaviaSummonDelayTime = 0.5f;		// オクタヴィア召喚までの時間
	public	float		octaviaCameraFocusTime = 0.1f;		// オクタヴィアカメラフォーカス時間
	public	float		octaviaCameraFocusSize = 5f;		// オクタヴィアカメラフォーカス倍率
	public	float		octaviaCameraBodySize = 10f;		// オクタヴィアカメラ本体距離
	public	float		octaviaCameraBodyY = 5f;			// オクタヴィアカメラ本体高さ
	public	float		octaviaRotationDelayTime = 0.5f;	// オクタヴィア回転までの時間
	public	float		octaviaRotationTime = 0.3f;			// オクタヴィア回転時間
	public	iTween.EaseType	octaviaRotationEaseType = iTween.EaseType.easeOutQuad;	// オクタヴィアの回転イージング
	/// <summary>
	/// Its areaWidth can be overwritten at each attack start by InitializeOctaviaTargetSelector.
	/// </summary>
	public	BriterenSkillTargetSelector octaviaTargetSelector = new BriterenSkillTargetSelector();	// オクタビア用ターゲットセレクター


	#region METHOD

	// 読み込むアセット名の取得
	// マジックアタックの際にはここに要素が足されていく。
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		// Base names come first. Single names are added with no null check, while arrays are
		// skipped when null.
		base.getAssetBundleNames(abnames);
		abnames.Add(magicJumpAttackNormalSkillName);
		abnames.Add(magicJumpAttackTapSkillName);
		abnames.Add(dashAttackEndSkillName);
		abnames.Add(secondAttackSkillName);
		abnames.Add(landingSkillName);
		if (dashAttackHitSkillName != null)
		{
			foreach(string s in dashAttackHitSkillName) abnames.Add(s);
		}
		if (secondAttackHitSkillName != null)
		{
			foreach(string s in secondAttackHitSkillName) abnames.Add(s);
		}
	
		abnames.Add (magicJumpEffectSkillName);
		abnames.Add (magicJumpEffect02SkillName);

		if (rijeneSkillName != null)
		{
			foreach(string s in rijeneSkillName) abnames.Add(s);
		}

		abnames.Add (octaviaSummonSkillName);
		abnames.Add (octaviaAssetName);
	}

	protected override void LateUpdate()
	{
		// Runs after the base LateUpdate, so the trail copies the position as it stands after the
		// base has run.
		base.LateUpdate ();

		// 突撃エフェクト
		if (sayakaTrailLink && sayakaTrailObject != null)
		{
			var v = myTransform.position;
			// The trail is shifted by offsetX on x only; rotation is copied unchanged.
			v.x += offsetX;
			sayakaTrailObject.position = v;
			sayakaTrailObject.rotation = myTransform.rotation;
		}

	}
	/// <summary>
	/// 通常スキル実行
	/// </summary>
	public override void GoNormalSkill(int index, bool isMain)
	{
		// Type and index are stored before starting, because the jump stage reads magicaAttackType
		// to choose between normal and tap values.
		magicaAttackType = MagicaAttackType.NormalSkill;
		magicaAttackSkillIndex = index;

		StartMagicaAttack (MagicaAttackType.NormalSkill,index);
	}

	/// <summary>
	/// タップスキル実行
	/// </summary>
	public override void GoTapSkill(int index)
	{
		magicaAttackType = MagicaAttackType.TapSkill;
		magicaAttackSkillIndex = index;

		StartMagicaAttack (MagicaAttackType.TapSkill,index);
	}

	/// <summary>
	/// 通常状態にする
	/// </summary>
	protected override void resetMagicaData()
	{
		base.resetMagicaData();

		// 攻撃関連初期化待ち
		stopAttackCoroutine ();
		removeTrail();
		magicaAttackMode = MagicaAttackMode.None;
	}

	/// <summary>
	/// キャンセルして最終移動位置へ
	/// </summary>
	protected override void CancelMagicaAttack()
	{
		base.CancelMagicaAttack();
	}

	/// <summary>
	/// キャンセルして移動開始位置へ戻る
	/// </summary>
	protected override void DiscardMagicaAttack()
	{
		base.DiscardMagicaAttack();

		// 攻撃キャンセル
		magicaAttackMode = MagicaAttackMode.None;
		// Mode is cleared and stages stopped after the base discard; the None-case restore steps
		// are not run.
		stopAttackCoroutine ();
		removeTrail();
	}

	/// <summary>
	/// マジック攻撃開始
	/// </summary>
	protected override void StartMagicaAttack(MagicaAttackType atkType,int index)
	{
		// Base start first, then the selector's search width is refreshed, then the chain begins
		// at TargetLock.
		base.StartMagicaAttack(atkType,index);

		// オクタヴィアのターゲットセレクターを初期化
		InitializeOctaviaTargetSelector();

		ChangeMagicaAttackMode(MagicaAttackMode.TargetLock);
	}

	/// <summary>
	/// モードを変更して新たにコルーチン発動
	/// </summary>
	private void	ChangeMagicaAttackMode (MagicaAttackMode newmode)
	{
		// A pending cancel turns any requested transition into None, so the next stage change ends
		// the attack.
		if (attackCancel)
			newmode = MagicaAttackMode.None;
		
		magicaAttackMode = newmode;

		// Stopping all stages by name before starting one keeps a single stage coroutine active; a
		// stage that calls this at its own end stops itself, which is harmless there.
		stopAttackCoroutine ();

		string corname = null;

		switch (newmode)
		{

			// 攻撃終了
			case MagicaAttackMode.None:
				// The None case restores normal movement, facing and animation and drops the
				// trail.
				setMagicaMove(false,true,true);
				ResetDirLockTime();
				SetDir(myTransform.forward);
				SetDirMode (DirMode.TargetEnemy, false);
				StopSkillAnimation(false);
				removeTrail();

				break;

			// 攻撃ターゲット決め
			case MagicaAttackMode.TargetLock:
				corname = "startMagicaAttackTargetLock";
				break;

			// バックジャンプ
			case MagicaAttackMode.MagicJump:
				corname = "startMagicaAttackMagicJump";
				break;

			// 突進
			case MagicaAttackMode.Dash:
				corname = "startMagicaAttackDash";
				break;

			// 二次攻撃
			case MagicaAttackMode.SecondAttack:
				corname = "startMagicaAttackSecondAttack";
				break;

			// 着地
			case MagicaAttackMode.Landing:
				corname = "startMagicaAttackLanding";
				break;

			// 回復
			case MagicaAttackMode.Rijene:
				corname = "startMagicaAttackRijene";
				break;

			// オクタヴィア
			case MagicaAttackMode.Summon:
				corname = "startMagicaAttackSummon";
				break;

		}
		// Started by string so stopAttackCoroutine can stop it by the same name.
		if (corname != null) StartCoroutine (corname);
			
	}

	/// <summary>
	/// 攻撃状態を止める
	/// </summary>
	private void stopAttackCoroutine ()
	{
		StopCoroutine ("setSayakaMagicCircle");
		StopCoroutine ("startMagicaAttackTargetLock");
		StopCoroutine ("startMagicaAttackMagicJump");
		StopCoroutine ("startMagicaAttackDash");
		StopCoroutine ("startMagicaAttackSecondAttack");
		StopCoroutine ("startMagicaAttackLanding");
		StopCoroutine ("startMagicaAttackRijene");
		StopCoroutine ("startMagicaAttackSummon");
	}

	/// <summary>
	/// タップスキルの全中断時間中はtrueを返してはいけません。
	/// </summary>
	protected override bool IsTapSkillInterval()
	{
		// Any stage still in progress counts as an interval.
		if (magicaAttackMode != MagicaAttackMode.None) return true;
		return false;
	}

	/// <summary>
	/// マジカル攻撃モード中かどうか
	/// </summary>
	public override	bool Is2ndAttackMode()
	{
		if (magicaAttackMode != MagicaAttackMode.None) return true;
		return false;
	}

	#endregion

	#region COROUTINE

	/// <summary>
	/// Reads the current enemy target; with no target it waits 1 s and ends, otherwise it moves on
	/// to MagicJump.
	/// </summary>
	private IEnumerator	startMagicaAttackTargetLock ()
	{
		// 突進直後にトレイルが出るエフェクトを出しているのでとりあえずここで消す
		removeTrail();

		// ロックオンしている場合
		attackTargetId = GetEnemyTargetID ();
		attackTargetPos = GetEnemyTargetPoint ();
		// x is zeroed to match the y-z plane used by every later stage.
		attackTargetPos.x = 0f;
		attackTargetRadius = GetEnemyTargetRadius ();
		// Id 0 means no locked target: facing is fixed, then the attack ends after one second.
		if (attackTargetId == 0)
		{
			FixedLeftRightTransform ();
			yield return new WaitForSeconds (1f);
			ChangeMagicaAttackMode (MagicaAttackMode.None);
			yield break;
		}

		ChangeMagicaAttackMode (MagicaAttackMode.MagicJump);
	}

	/// <summary>
	/// マジックジャンプ（バック転）→　次の突進攻撃へ
	/// </summary>
	private IEnumerator	startMagicaAttackMagicJump ()
	{
		// Stops any iTween still running on this object before the jump's own tweens begin.
		iTween.Stop (myGameObject);
		setMagicaMove(true,true,true);
		SetDirMode (DirMode.Free,false);

		// 弾発射の場合はカメラをキャラクターに寄せる。
		if (magicaAttackType == MagicaAttackType.NormalSkill)
		{
			adjustCameraCharacter (0.3f, 0.3f);
		}
		
		// ヒット停止を待つ
		yield return StartCoroutine (waitHitStop ());

		// ターゲット方向に合わせて移動方向を決める
		Vector3 mypos = myTransform.position;
		Vector3 tpos;

		// 通常スキルの場合
		if (magicaAttackType == MagicaAttackType.NormalSkill)
		{
			tpos = magicJumpMoveVector;
		}
		// タップ攻撃の場合
		else
		{
			tpos = magicJumpMoveVectorTap;
		}

		// ターゲットが後ろ側にいる場合は飛ぶ方向を反転
		if (attackTargetPos.z < mypos.z)
		{
			// Flip so the jump goes away from the target: with self at z=2 and target at z=-3,
			// (0,5,-5) becomes (0,5,5).
			tpos.z = -tpos.z;
		}

		// スキルスケール
		tpos *= mySkillManager.GetSkillScale ();

		// ターゲット位置
		magicJumpTargetPos = mypos + tpos;

		// モーションの時間調整。
		float	movetime = 0f;
		float	dashtime = 0f;
		// The normal skill waits magicJumpWaitTime after its skill starts before moving, while the
		// tap skill waits only 0.01 s.
		if (magicaAttackType == MagicaAttackType.NormalSkill)
		{
			GoDirectSkill (magicJumpAttackNormalSkillName,true,false);
			yield return StartCoroutine (waitTime (magicJumpWaitTime));
			movetime = magicJumpMoveTime;
			dashtime = magicJumpMoveDashStartTime;
		}
		else
		{
			GoDirectSkill (magicJumpAttackTapSkillName,true,false);
			yield return StartCoroutine (waitTime (0.01f));
			movetime = magicJumpMoveTimeTap;
			dashtime = magicJumpMoveDashStartTimeTap;
		}

		// 移動開始
		startMove (mypos, magicJumpTargetPos, movetime, magicJumpMoveEaseType);

		// ビームと平行向き位置出し
		Vector3	v = attackTargetPos - magicJumpTargetPos;
		v.x=0f;
		v.Normalize();

		// 回転開始
		startRotation(myTransform,v,movetime,magicJumpRotEaseType);

		// オフセット時間後にエフェクト表示開始
		StartCoroutine (setSayakaMagicCircle (movetime + magicCircleOffsetTime, magicJumpEffectSkillName,magicJumpTargetPos,v));
		
		// 突進開始まで待つ
		yield return StartCoroutine (waitTime (dashtime));

		// The dash starts from wherever the character is at this moment, even if the jump move has
		// not finished.
		ChangeMagicaAttackMode (MagicaAttackMode.Dash);
	}

	/// <summary>
	/// Waits the offset, clamped at zero, then fires the named skill at pos facing dir.
	/// </summary>
	private	IEnumerator setSayakaMagicCircle (float offsettime,string skillname,Vector3 pos,Vector3 dir)
	{
		// オフセット時間だけ待つ
		offsettime = Mathf.Max (offsettime, 0f);
		// No wait at all when the offset is zero.
		if (offsettime > 0f) yield return StartCoroutine (waitTime (offsettime));

		Quaternion q = Quaternion.LookRotation (dir, Vector3.up);

		// スキル実行
		GoDirectSkill (skillname,false,pos,q,1f);
	}


	/// <summary>
	/// 突進攻撃の実行
	/// </summary>
	private IEnumerator	startMagicaAttackDash ()
	{

		// Dashes to the target, fires the hit just before arrival, follows through past the
		// target, places the second magic circle and stops the trail.
		Vector3 mypos = myTransform.position;

		// 目的地をコントローラーz位置にぴったり持ってくる。
		Vector3	v = attackTargetPos - mypos;
		v.x=0f;

		// 残りの距離
		float len = v.magnitude;

		// トレイルエフェクトを出す
		createTrail();

		// 拡大していたら突進終了点を延長
		float	elen = CheckPowerUpSweets () ? dashExtendLength : 0f;

		v.Normalize ();

		// Example: target 10 units away, powered up with an extension of 1, speed 100 gives 0.11
		// s.
		float	moveTime = (len + elen) / dashMoveSpeed;
		// End point lies beyond the target by the extension, along the dash direction.
		startMove(mypos, attackTargetPos + v * elen, moveTime, iTween.EaseType.linear);

		// The hit fires dashAttackHitDelayTime before arrival, with a 0.01 s minimum: 0.11 - 0.05
		// waits 0.06 s.
		float	moveTime1 = Mathf.Max (moveTime - dashAttackHitDelayTime, 0.01f);
		yield return StartCoroutine (waitTime (moveTime1));

		// Skill level is used as a 1-based index into dashAttackHitSkillName.
		int skilllv = magicaAttackSkillLv;

		// 攻撃ヒット(パラレルスキル)
		mySkillManager.ExecParallelAssetPoolSkill (attackTargetPos, myTransform.rotation, GetTopOwnerID(), GetID(), dashAttackHitSkillName[skilllv-1]
			, GetAtkPower (), GetAtkAttribute (), GetAtkCriticalPower (), GetAtkHitRitu (), 0);
		
		// しばらく待つ
		if (dashAttackHitDelayTime > 0.001f)
		{
			// Waits out the rest of the dash before the end skill.
			yield return StartCoroutine (waitTime (dashAttackHitDelayTime));
		}

		// 即座に次のスキルを実行
		GoDirectSkill (dashAttackEndSkillName,true,false);

		// 次のフレーム後の移動終了点
		Vector3 addpos = v * dashMoveSpeed * Time.deltaTime;
		// The follow-through begins one frame's dash distance ahead, so motion continues without a
		// visible stop.
		mypos = myTransform.position + addpos;

		// 移動終了点は敵より先
		secondAttackStartPos = mypos + v * dashEndLength;

		// Moves dashEndLength past that point over dashEndMoveTime.
		startMove (mypos, secondAttackStartPos, dashEndMoveTime, dashEndEaseType);


		// ビームと平行向き位置出し
		Vector3	penpos = secondAttackStartPos;

		// ビームと平行向き位置出し
		v = attackTargetPos - penpos;
		// Points from the follow-through end back toward the target.
		v.Normalize();


		// 魔法陣発動
		Quaternion	q;
		// Either axis tilts the direction upward by the angle: with 45, (0,0,1) about left and
		// (0,0,-1) about right become about (0,0.71,0.71) and (0,0.71,-0.71).
		if (v.z >= 0f)
		{
			q = Quaternion.AngleAxis(secondAttackPentagramAngle,Vector3.left);
		}
		else
		{
			q = Quaternion.AngleAxis(secondAttackPentagramAngle,Vector3.right);
		}

		v = q * v;

		// 待ち時間後にエフェクト表示開始
		StartCoroutine (setSayakaMagicCircle (secondAttackPentagramStartTime, magicJumpEffect02SkillName,penpos,v));

		// 突進移動が終わるまで待つ
		float delay = dashEndMoveTime;
		// Waits out the follow-through before stopping the trail and moving to the second attack.
		yield return StartCoroutine (waitTime (delay));


		// トレイルを止める
		stopTrail();



		// 次の攻撃に移す
		ChangeMagicaAttackMode (MagicaAttackMode.SecondAttack);
	}



	/// <summary>
	/// 2次攻撃の実行
	/// </summary>
	private IEnumerator	startMagicaAttackSecondAttack ()
	{
		// スキルスタート
		GoDirectSkill (secondAttackSkillName,true,false);

		// Skill scale is multiplied into both the shift distance and the arc height.
		float scl = mySkillManager.GetSkillScale ();

		// 現在位置を移動開始点にする
		Vector3 mypos = myTransform.position;
		secondAttackStartPos = mypos;

		// 方向成分を求める
		Vector3	v = mypos - attackTargetPos;
		// Example: target at origin, self at (0,1,5), shift (0,1,2), scale 1: v ≈ (0,0.39,1.96),
		// then y is set to 1, giving an end point of about (0,1,1.96).
		v.Normalize ();
		v *= secondAttackShiftLength.z * scl;

		// 攻撃終了位置はターゲットを挟んで反対
		Vector3	tpos = attackTargetPos + v;
		tpos.y = attackTargetPos.y + secondAttackShiftLength.y * scl;
		secondAttackTargetPos = tpos;

		// 向きを移動方向へ向き直す
		Vector3	v2 = secondAttackTargetPos - secondAttackStartPos;
		v2.x = 0f;
		v2.y = 0f;
		// Facing is reduced to pure +z or -z, toward the end point.
		v2.z = Mathf.Sign (v2.z);
		startRotation (myTransform, v2, secondAttackRotTime, iTween.EaseType.easeOutQuad);

		// 待ち時間
		yield return StartCoroutine (waitTime (secondAttackDelayTime));

		// 移動開始
		startMoveWithHeight (mypos, secondAttackTargetPos, secondAttackMoveTime, secondAttackMoveEaseType, secondAttackHeight * scl, secondAttackHeightTime);

		// The hit fires at the end point once the move time has passed.
		yield return StartCoroutine (waitTime (secondAttackMoveTime));

		var skilllv = magicaAttackSkillLv;

		// 攻撃ヒット(並列スキル)
		mySkillManager.ExecParallelAssetPoolSkill (secondAttackTargetPos, myTransform.rotation, GetTopOwnerID(), GetID(), secondAttackHitSkillName[skilllv-1]
			, GetAtkPower (), GetAtkAttribute (), GetAtkCriticalPower (), GetAtkHitRitu (), 0);
		

		yield return StartCoroutine (waitTime (secondAttackWaitTime));

		ChangeMagicaAttackMode (MagicaAttackMode.Landing);
	}

	/// <summary>
	/// さやかのランディング攻撃
	/// </summary>
	private IEnumerator	startMagicaAttackLanding ()
	{
		// 足場ガリガリ検索開始
		float scl = mySkillManager.GetSkillScale ();
		Vector3	tpos;
		// The result point is used for the move whether or not hit is true; hit only decides
		// whether the landing skill fires.
		bool hit = NorvaLixManager.Instance.CalcLandingPosition (mySkillManager,colliderHeight, landingSearchPos, landingSearchWidth.x, landingSearchWidth.y, true,landingSearchHeight, out tpos,true,false,0.866f,true);

		Vector3 mypos = myTransform.position;

		// 向きと高さから位置を決めて移動開始
		startMoveWithHeight (mypos, tpos, landingMoveTime, landingMoveEaseType, landingHeight * scl, landingHeightTime);

		// 移動終了待ち
		yield return StartCoroutine (waitTime (landingMoveTime));


		// Ends the special movement once the landing move time has passed.
		setMagicaMove (false,true,true);

		// 着地攻撃　　画面内にいない場合はキャンセルして良し。
		if (hit)
		{
			GoDirectSkill (landingSkillName,false,false);
		}

		// 特殊武装ならば次はオクタヴィア召喚、通常ならば自己回復
		if (CheckSpecualWeapon())
		{
			// オクタヴィア再ターゲット
			if (IsReTargetForOctavia ())
			{
				// Retargeting happens only when body data asks for it, and before Summon reads
				// attackTargetPos.
				SelectTargetForOctavia ();
			}

			ChangeMagicaAttackMode (MagicaAttackMode.Summon);
		}
		else
		{
			// Without the special weapon, the chain ends with the healing stage.
			ChangeMagicaAttackMode (MagicaAttackMode.Rijene);
		}
			

	}

	/// <summary>
	/// 自己回復
	/// </summary>
	private IEnumerator	startMagicaAttackRijene ()
	{
		// 回復攻撃
		yield return StartCoroutine (waitTime (rijeneDelayTime));

		// Skill level indexes rijeneSkillName starting from 1.
		int skilllv = magicaAttackSkillLv;

		// 攻撃スキル実行
		mySkillManager.ExecParallelAssetPoolSkill (myTransform.position, myTransform.rotation, GetTopOwnerID(), GetID(), rijeneSkillName[skilllv-1]
			, GetAtkPower (), GetAtkAttribute (), GetAtkCriticalPower (), GetAtkHitRitu (), 0);


		yield return StartCoroutine (waitTime (rijeneWaitTime));

		// Last stage, so the attack ends here.
		ChangeMagicaAttackMode (MagicaAttackMode.None);

	}
	
	/// <summary>
	/// オクタヴィアの召喚
	/// </summary>
	private IEnumerator	startMagicaAttackSummon ()
	{
		// 攻撃スキル実行
		int skilllv = magicaAttackSkillLv;
		// The summon stage also fires the per-level rijeneSkillName entry first, at the
		// character's position.
		mySkillManager.ExecParallelAssetPoolSkill (myTransform.position, myTransform.rotation, GetTopOwnerID(), GetID(), rijeneSkillName[skilllv-1]
			, GetAtkPower (), GetAtkAttribute (), GetAtkCriticalPower (), GetAtkHitRitu (), 0);


		// 召喚スキル実行
		var	skill = ExecSkill (true, octaviaSummonSkillName);

		// イベント開始
		float etime = 0f;

		var pos = attackTargetPos;
		// This side decides the offset's z sign and the summoned object's final y rotation.
		bool octaviaRight = CheckRightDirection ();

		float skillScale = mySkillManager.GetSkillScale();
		// The model scale caps the skill scale before applying the base: skill 1.5, max 1.3, base
		// 1 gives 1.3.
		float modelScal = Mathf.Min (skillScale, octaviaMaxScale);
		modelScal *= octaviaBaseScl;

		var	offpos = octaviaSummonOffset;
		if (!octaviaRight)
		{
			offpos.z = -offpos.z;
		}
		// The offset grows with model scale and is mirrored on z when not facing right.
		pos += offpos * modelScal;

		yield return StartCoroutine (waitTime (octaviaSummonDelayTime));
		// etime tracks time already spent, so the final wait covers the rest of the skill
		// interval: interval 2.0 minus delay 0.5 leaves 1.5.
		etime += octaviaSummonDelayTime;

		// オクタヴィアの出現
		SummonOctavia (pos, octaviaRight,modelScal);

		// スキルが登録されていれば、そのスキルの表示時間だけ視点がそちらになる。
		AdjustBattleCameraPosition
		(
			octaviaCameraFocusTime,
			true,
			pos + Vector3.up * octaviaCameraBodyY * modelScal,
			octaviaCameraBodySize * modelScal,
			attackTargetPos,
			10f,
			octaviaCameraFocusSize,
			true,
			true,
			false,
			Goe2DCameraController.EndLimitMode.None,
			false
		);

		// 0.5 s is used when ExecSkill returned null.
		var wtime = skill != null ? skill.GetIntervalTime() : 0.5f;
		yield return StartCoroutine (waitTime (wtime - etime));



		ChangeMagicaAttackMode (MagicaAttackMode.None);
	}

	#endregion


	#region TRAIL

	/// <summary>
	/// Destroys the trail instance immediately; stopTrail instead lets it fade.
	/// </summary>
	private void	removeTrail ()
	{
		if (sayakaTrailObject != null)
		{
			Destroy (sayakaTrailObject.gameObject);
			sayakaTrailObject = null;
		}
	}

	private void createTrail ()
	{
		// Any previous trail is removed first, so at most one instance is tracked.
		removeTrail ();

		if (sayakaTrailEffectPrefab != null)
		{
			var go = Instantiate (sayakaTrailEffectPrefab,myTransform.position,myTransform.rotation) as GameObject;
			if (go != null)
			{
				sayakaTrailObject = go.transform;
				sayakaTrailLink = true;
				// Reparented under the battle objects node instead of the character, so LateUpdate
				// moves it explicitly.
				sayakaTrailObject.parent = NorvaLixManager.Instance.battleObjectsNode;
			}
		}
	}

	private	void	stopTrail ()
	{
		// Clearing the link first stops LateUpdate from moving the fading trail.
		sayakaTrailLink = false;
		if (sayakaTrailObject != null)
		{
			var go = sayakaTrailObject.gameObject;
			// 突撃エフェクトをフェードアウト開始させる（プレハブによっては効かないものもある）
			go.SendMessage ("StartFadeOut",SendMessageOptions.DontRequireReceiver);
			// 念のためフェードアウト開始から１秒後に消滅
			Destroy (go, 1f);
			// Reference dropped so the instance is no longer tracked; the delayed Destroy removes
			// it.
			sayakaTrailObject = null;
		}
	}

	#endregion

	#region OTHER

	/// <summary>
	/// オクタヴィアを召喚
	/// </summary>
	GameObject	SummonOctavia(Vector3 pos,bool isRight,float modelScl)
	{
		// Spawned facing +x; the later y rotation turns it to its side.
		Quaternion q = Quaternion.LookRotation (Vector3.right);

		// Loaded by the name that getAssetBundleNames registered for loading.
		UnityEngine.Object prafab =  BriterenPatchManager.Instance.GetAssetBundleObject (myGameObject, octaviaAssetName);
		var go = prafab as GameObject;

		GameObject	summonGo =  BriterenObjectPoolManager.Instance.CreatePooled (myGameObject, go, pos, q);

		// When the pool returns nothing, setup is skipped and null is returned.
		if (summonGo)
		{
			GoeExBulletBattleController con = summonGo.GetComponent<GoeExBulletBattleController>();

			// オクタヴィアの親はさやか。TopOwenerもさやか
			con.GetSkillManager ().SetTopOwnerID (GetID ());


			// プールなどに入れたので、解放前にオブジェクトノードを再設定
			con.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

			float	skillScale = mySkillManager.GetSkillScale();

			// Uniform model scale from the clamped value, while the skill manager gets the
			// unclamped skill scale.
			con.myTransform.localScale = new Vector3 (modelScl, modelScl, modelScl);
			con.GetSkillManager ().SetSkillScale (skillScale);
			
			// Attack stats, attribute and the current attackTargetId are copied from this
			// character.
			con.atkPower = GetAtkPower ();
			con.hitRituPower = GetAtkHitPower ();
			con.SetParentBattleController (this);
			con.attributeType = GetAtkAttribute();
			con.SetEnemyTargetData (attackTargetId);
			con.myAvatar.AdjustEdgeSizeNow (true);

			// オクタヴィアが奥側にいる場合は回転していない。
			float	angle = isRight ? 180f : 0f;
			// Delayed tween to y=180 when on the right side, or to 0 otherwise.
			iTween.RotateTo (summonGo, iTween.Hash ("y", angle, "time", octaviaRotationTime, "delay", octaviaRotationDelayTime, "easetype", octaviaRotationEaseType));

		}
		return summonGo;
	}


	#endregion

	#region ターゲットセレクト

	/// <summary>
	/// オクタヴィア再ターゲット？
	/// </summary>
	private bool IsReTargetForOctavia ()
	{
		// データ未設定時のNull対策

		if ((magicaPlayrBodyData != null) && (magicaPlayrBodyData.GetIntData (0) == 1) )
		{
			// True only when body data exists and its int slot 0 equals 1.
			return true;
		}
		return false;
	}

	/// <summary>
	/// オクタヴィア用ターゲットセレクターの初期化
	/// </summary>
	private void InitializeOctaviaTargetSelector ()
	{
		if (magicaPlayrBodyData != null && octaviaTargetSelector != null)
		{
			// A positive float in slot 0 overrides the width; otherwise the selector keeps
			// whatever width it already had.
			float searchRange = magicaPlayrBodyData.GetFloatData (0);
			if (searchRange > 0.0f)
			{
				octaviaTargetSelector.areaWidth = searchRange;
			}
		}
	}

	/// <summary>
	/// オクタヴィア用のターゲット取り直し
	/// </summary>
	private void SelectTargetForOctavia ()
	{
		if (GoeSkillPoolManager.Instance == null)
		{
			return;
		}

		// 古いターゲットが生きていればそのまま
		NorvaLixController2 tBtlCon = GoeSkillPoolManager.Instance.GetBattleController(attackTargetId);
		// The current target is kept while its controller still reports being in battle.
		if (tBtlCon != null && tBtlCon.IsBattle() == true)
		{
			return;
		}

		// 参照設定
		if (myTransform == null || mySkillManager == null)
		{
			return;
		}

		// 検索の実行
		octaviaTargetSelector.SearchTarget(myTransform.position, GetHitLayerMask(false, true, false, false), mySkillManager.GetSkillScale(), true);

		// ターゲット選択
		if(octaviaTargetSelector.GetTargetCount() <= 0)
		{
			// ターゲットがいないので対象セットせずにリターン
			return;
		}
		// 0 means no target was chosen, so the old target data stays.
		int tTargetID = octaviaTargetSelector.ChoiceTarget();
		if(tTargetID == 0)
		{
			// ターゲットをセットしていないのでそのままリターン
			return;
		}
		// The target fields are reread from the controller after setting, with x zeroed as in
		// TargetLock, so the Summon stage uses the new target.
		SetEnemyTargetData(tTargetID);
		attackTargetId 		= GetEnemyTargetID();
		attackTargetPos 	= GetEnemyTargetPoint();
		attackTargetPos.x 	= 0f;
		attackTargetRadius 	= GetEnemyTargetRadius();
	}

	#endregion

}
