/*
 * Drives Hohenheim's magica attack, his landing jumps and his revival count. A skill start enters
 * TargetLock, where hover checks choose among an attack in place, a landing followed by an attack,
 * or a falling tap attack. After an attack in place, another hover check picks either a landing
 * jump or a short wait. Falling out of the stage is sent into the same landing coroutine with
 * OutLanding set, which can spend a revival. hohenheimAttackMode, landingType and landingMode are
 * shared across these coroutines, and ChangeHohenheimAttackMode stops every named coroutine before
 * starting the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BriterenHohenheimPlayerBattleController : GoeMagicaPlayerBattleController
{
	// ホーエンハイムの攻撃モード.
	public enum HohenheimAttackMode
    {
		None = 0,   // 無し.
		TargetLock,		// ターゲットロック.
		Attack,			// 攻撃.
		DropAttack,		// 落下時攻撃.
		DropLanding,	// 落下時の着地.
		AttackLanding,	// 攻撃時の着地.
		OutLanding,		// 場外時。
	};
	// 着地時のモード.
	private enum LandingMode
    {
		None = 0,   // 無し.
		AttackLanding,		// 攻撃時の着地.
		OutLanding,			// 場外時の着地.
		PrincessLanding,    // 姫様配置ぽ.
	};
	// 着地時のタイプ.
	private enum LandingType
    {
		None = 0,
		AttackLanding,
		OutLanding,
		AttackAfterLanding,	// 着地時に攻撃.
	};

	/// <summary>
	/// Current attack step. Any value but None makes IsTapSkillInterval and Is2ndAttackMode return
	/// true and makes SetOutMode return early.
	/// </summary>
	private HohenheimAttackMode hohenheimAttackMode;
	/// <summary>
	/// Chosen before the landing step. It decides the facing, which start and end skills run, and
	/// whether an attack follows the landing.
	/// </summary>
	private LandingType landingType;
	/// <summary>
	/// Where the landing coroutine searches. It moves to the next fallback as each search fails and
	/// is reset to None when the attack ends.
	/// </summary>
	private LandingMode landingMode;

	public float hoverCheckHeight = 2.0f;		// 浮き判定の長さ.
	public float hoverCheckRadius = 0.7f;		// 浮き判定の半径.
	[Header("着地基本設定")]
	public string landingStartSkillName;
	public string landingEndSkillName;
	public string outLandingStartSkillName;
	public string outLandingEndSkillName;
	public bool outLandingUseKenjaStone;
	/// <summary>
	/// Added per metre of height difference between the start and the landing point. For example, a
	/// 6 m difference adds 0.333 × 6 ≈ 2 m of jump height.
	/// </summary>
	public float landingAddHeightBy1m = 0.333f; // 1m毎に増やす高さ量.
	public iTween.EaseType landingMoveEaseType = iTween.EaseType.linear; // 着地時のイージングタイプ.
	public float dropLandingWaitTime = 1.0f;    // 空中落下時の着地地点へ戻るまでの待機時間.

	[Header("復活関連設定")]
	[SerializeField]
	private GoeReviveController reviveController = new GoeReviveController();
	/// <summary>
	/// When set and no revivals remain, going out of the stage uses the base handling instead of
	/// the landing jump.
	/// </summary>
	public bool outDeadKenjaStoneZero;
	[SerializeField]
	private int[] reviveCounts = new int[5];

	[Header("攻撃着地設定")]
	public Vector3 tapLandingSearchPos = new Vector3(0, 0, 0);  // タップスキルの着地.
	/// <summary>
	/// Replaces attackLandingSearchLength when the attack came from a tap skill. x and y are passed
	/// as the two search lengths.
	/// </summary>
	public Vector2 tapLandingSearchLength = new Vector3(10, -10);
	public float attackLandingMoveTime = 1.0f;  // 攻撃時の着地移動時間.
	public float attackLandingHeight = 2.0f;    // 攻撃時の着地ジャンプ高さ.
	public float attackLandingHeightTime = 0.5f;    // 攻撃時の着地時ジャンプ時間.
	public float attackLandingSearchHeight = 20.0f; // 着地探索時の探索開始高さ.
	public Vector3 attackLandingSearchPos = new Vector3(0, 0, 0);   // 攻撃時の着地.
	/// <summary>
	/// Also used by the out-of-stage search, negated half the time.
	/// </summary>
	public Vector2 attackLandingSearchLength = new Vector3(10, -10);

	[Header("場外着地設定")]
	public Vector3 outLandingSearchPos = new Vector3(0, 50, 0); // 場外着地位置の中心座標.
	public float outLandingSearchHeight = 100.0f;	// 着地探索時の探索開始高さ.

	[Header("攻撃設定")]
	public float attackHoverCheckHeight = 1.0f;	// 攻撃時の浮き判定の長さ.
	public float attackHoverCheckRadius = 0.7f;	// 攻撃時の浮き判定の半径.
	/// <summary>
	/// This tall check decides, in TargetLock, between a landing followed by an attack and a
	/// falling tap attack.
	/// </summary>
	public float tapHoverCheckHeight = 100.0f;  // タップ浮き判定の長さ.
	public float tapHoverCheckRadius = 0.7f;    // タップ浮き判定の半径.
	public override void Resume(string key)
	{
		base.Resume(key);

		// Saves the revival count so LateRecovery can restore it with the same key.
		NorvaLixResume.Instance.SetInt(key + "revival_count", reviveController.CurrentRevivalCount);
	}

	public override void LateRecovery(string key)
	{
		base.LateRecovery(key);

		reviveController.CurrentRevivalCount = NorvaLixResume.Instance.GetInt(key + "revival_count");
	}


	// 取得する当たり判定管理オブジェクト群の名称.
	protected override void getAssetBundleNames(ArrayList abnames)
    {
		base.getAssetBundleNames(abnames);

		// The names the revive controller needs are loaded alongside the four landing skills.
		abnames.AddRange(reviveController.GetAssetBundleNames());
		abnames.Add(landingStartSkillName);
		abnames.Add(landingEndSkillName);
		abnames.Add(outLandingStartSkillName);
		abnames.Add(outLandingEndSkillName);
	}

	protected override void Start()
    {
		base.Start();

		// The revive parameters are set once the base start has run.
		InitBattleStart();
	}

	protected override void Update()
    {
		base.Update();

		reviveController.UpdateProcess(this);
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
		base.battleChangeMode(oldmode);

        if (nowMode == NorvaLix.CharaMode.RouletteWait)
        {
			// ルーレット画面でステータスを再設定する.
			InitEveryWave();
        }
	}

	private void InitBattleStart()
    {
		// 初期化
		int lv = skillLevel - 1;
		// Clamped so any skill level maps into the five-entry reviveCounts. Level 1 uses index 0,
		// level 7 uses index 4, and level 0 also uses index 0.
		lv = Mathf.Clamp(lv, 0, 4);
		// The chosen count goes to the revive controller. Retry, continue and destroy each call
		// InitBattleStart again, which sets these parameters afresh.
		reviveController.SetParameters(reviveCounts[lv], 100);
		InitEveryWave();
	}
	private void InitEveryWave()
    {
	}

	public override void NotifyBattleRetry()
    {
		base.NotifyBattleRetry();

		InitBattleStart();
	}

	public override void NotifyBattleContinue(bool powerUpFlag)
    {
		base.NotifyBattleContinue(powerUpFlag);

		InitBattleStart();
	}

	public override void NotifyBattleDestroy()
    {
		base.NotifyBattleDestroy();

		InitBattleStart();
	}

	// 永続化処理に対して、復活するかどうか.
	public override GoeReviveController GetReviveController()
	{
		return reviveController;
    }

	public override void SetOutMode(bool deadHeart = true)
    {
		// Two early exits fall back to the base out handling: no revivals left while
		// outDeadKenjaStoneZero is set, or the game no longer running.
		if (outDeadKenjaStoneZero)
		{
			if (reviveController.CurrentRevivalCount == 0)
			{
				base.SetOutMode(deadHeart);
				return;
			}
		}
		if (!IsRunning())
        {
			// ゲームが終了している.
			base.SetOutMode(deadHeart);
			return;
		}

		// Motion and gravity are cleared first so the character does not keep falling while the
		// landing jump is set up.
		if (!myRigidbody.isKinematic)
        {
			myRigidbody.velocity = Vector3.zero;
			myRigidbody.angularVelocity = Vector3.zero;

			myRigidbody.useGravity = false;
		}

		if (hohenheimAttackMode != BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None)
        {
			// ココにきてしまうのはおかしいが、念のチェック.
			return;
        }
		// Prepares a scripted move: stops tweens, takes movement control, frees the facing and
		// faces left or right.
		iTween.Stop(myGameObject);// ITween停止.
		setMagicaMove(true, true, true);
		SetDirMode(NorvaLix.DirMode.Free, false);
		FixedLeftRightTransform();

		// A revival is spent only when the option is on and at least one remains. If none remain
		// and outDeadKenjaStoneZero is off, the landing still happens.
		if (outLandingUseKenjaStone && (reviveController.CurrentRevivalCount > 0))
		{
			// 賢者の石を消費して復帰する.
			reviveController.DecrementRevivalCount(this, true);
		}

		landingType = BriterenHohenheimPlayerBattleController.LandingType.OutLanding;
		landingMode = BriterenHohenheimPlayerBattleController.LandingMode.OutLanding;
		// The OutLanding landing mode is handled by the AttackLanding coroutine, whose search loop
		// starts at the out-of-stage step.
		ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.AttackLanding);
	}

	// ノーマルスキル攻撃開始.
	public override void GoNormalSkill(int index, bool isMain)
    {
		// Set before StartMagicaAttack because the override passes this field, not its argument,
		// to the base.
		magicaAttackType = GoeMagicaPlayerBattleController.MagicaAttackType.NormalSkill;
		magicaAttackSkillIndex = index;

		StartMagicaAttack(GoeMagicaPlayerBattleController.MagicaAttackType.NormalSkill, index);
	}

	// タップスキル攻撃開始.
	public override void GoTapSkill(int index)
    {
		magicaAttackType = GoeMagicaPlayerBattleController.MagicaAttackType.TapSkill;
		magicaAttackSkillIndex = index;

		StartMagicaAttack(GoeMagicaPlayerBattleController.MagicaAttackType.TapSkill, index);
	}

	protected override void resetMagicaData()
    {
		base.resetMagicaData();

		stopAttackCoroutine();
		hohenheimAttackMode = BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None;
	}

	// マジカスキルのキャンセル.
	protected override void CancelMagicaAttack()
    {
		base.CancelMagicaAttack();

	}
	protected override void DiscardMagicaAttack()
    {
		base.DiscardMagicaAttack();

		hohenheimAttackMode = BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None;
		stopAttackCoroutine();
	}

	// マジカスキルのスタート.
	protected override void StartMagicaAttack(GoeMagicaPlayerBattleController.MagicaAttackType atkType, int index)
    {
		base.StartMagicaAttack(magicaAttackType, index);

		ChangeHohenheimAttackMode(HohenheimAttackMode.TargetLock);
    }

	// アタックモードのチェンジ.
	private void ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode newmode)
	{
		hohenheimAttackMode = newmode;

		// Each state coroutine calls this as its final statement. Stopping all names here keeps at
		// most one step running.
		stopAttackCoroutine();

		string coroutineName = null;
		switch (newmode)
		{
			// None ends the attack. Movement control is handed back, the facing is reset toward
			// enemies, and both landing fields are cleared for the next attack.
			case BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None:
				setMagicaMove(false, true, true);
				ResetDirLockTime();
				SetDir(myTransform.forward);
				SetDirMode(NorvaLix.DirMode.TargetEnemy, false);
				landingType = BriterenHohenheimPlayerBattleController.LandingType.None;
				landingMode = BriterenHohenheimPlayerBattleController.LandingMode.None;
				break;
			case BriterenHohenheimPlayerBattleController.HohenheimAttackMode.TargetLock:
				coroutineName = "startHohenheimTargetLock";
				break;
			case BriterenHohenheimPlayerBattleController.HohenheimAttackMode.Attack:
				coroutineName = "startHohenheimAttack";
				break;
			case BriterenHohenheimPlayerBattleController.HohenheimAttackMode.DropAttack:
				coroutineName = "startHohenheimDropAttack";
				break;
			case BriterenHohenheimPlayerBattleController.HohenheimAttackMode.DropLanding:
				coroutineName = "startHohenheimDropLanding";
				break;
			case BriterenHohenheimPlayerBattleController.HohenheimAttackMode.AttackLanding:
				coroutineName = "startHohenheimAttackLanding";
				break;
			case BriterenHohenheimPlayerBattleController.HohenheimAttackMode.OutLanding:
				coroutineName = "startHohenheimOutLanding";
				break;
		}

		if (coroutineName != null)
		{
			// Started by name so the strings in stopAttackCoroutine can stop it.
			StartCoroutine(coroutineName);
		}
	}
	// コルーチンに使用している名称全てを停止する.
	private void stopAttackCoroutine()
	{
		StopCoroutine("startHohenheimTargetLock");
		StopCoroutine("startHohenheimAttack");
		StopCoroutine("startHohenheimDropAttack");
		StopCoroutine("startHohenheimDropLanding");
		StopCoroutine("startHohenheimAttackLanding");
		StopCoroutine("startHohenheimOutLanding");
	}
	// スキルのインターバル中かをチェック（タップスキルキャンセル以外でのチェック）.
	protected override bool IsTapSkillInterval()
	{
		if (hohenheimAttackMode != BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None)
        {
			return true;
        }

		return false;
	}

	// 二段目の攻撃かどうか.
	public override bool Is2ndAttackMode()
	{
		if (hohenheimAttackMode != BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None)
        {
			return true;
        }

		return false;
	}
	// ターゲットロック.
	private IEnumerator startHohenheimTargetLock()
	{
		// Hit stop is waited out first. Then tweens are stopped and the facing freed before the
		// hover checks.
		yield return StartCoroutine(waitHitStop());
		iTween.Stop(myGameObject);	// ITween停止.
		SetDirMode(NorvaLix.DirMode.Free, false);
		FixedLeftRightTransform();
		// If CheckHover with the attack values returns false, the attack happens in place.
		// Otherwise the tap values decide between a landing followed by an attack and a falling
		// tap attack.
		if (!CheckHover(attackHoverCheckHeight, attackHoverCheckRadius))
		{
			// 攻撃に移行.
			ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.Attack);
		}
		else
		{
			if (CheckHover(tapHoverCheckHeight, tapHoverCheckRadius))
			{
				// 着地攻撃へ移行.
				landingType = BriterenHohenheimPlayerBattleController.LandingType.AttackAfterLanding;
				landingMode = BriterenHohenheimPlayerBattleController.LandingMode.AttackLanding;
				ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.AttackLanding);
			}
			else
			{
				// 落下攻撃へ移行.
				ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.DropAttack);
			}
		}
	}

	// 落下時の攻撃.
	private IEnumerator startHohenheimDropAttack()
	{
		setMagicaMove(true, false, false);
		disableOutCheck = false;

		yield return StartCoroutine(waitHitStop());

		int skilllv = magicaAttackSkillLv;
		// Uses tapSkillNames at level minus one, so the level must be at least 1 and within that
		// array.
		string skillname = tapSkillNames[skilllv - 1];
		GameObject skillobj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(),GetID(), skillname, GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu());
		GoeSkill2 skill = skillobj.GetComponent<GoeSkill2>();

		bool isnull;
		// Polls every frame, for up to 5 s, until the running skill is gone or has changed. Trace:
		// if the tap skill ends after 2 s, nothing is running and the step ends at once. If
		// another skill took over, or the same one is still running at 5 s, that skill's interval
		// is waited, capped at 10 s.
		float limittime = Time.time + 5.0f;
		GoeSkill2 nowskill = null;
		while (Time.time < limittime)
        {
			nowskill = mySkillManager.GetRunningSkill();
			isnull = (nowskill == null);
			if (isnull)
			{
				// スキルが消えた.
				break;
			}
			if (nowskill != skill)
            {
				// 別のスキルになっている.
				break;
            }

			yield return null;
		}
		nowskill = mySkillManager.GetRunningSkill();

		if (nowskill != null)
		{
			setMagicaMove(true, false, false);

			if (!myRigidbody.isKinematic)
			{
				if (!myRigidbody.useGravity)
				{
					// たまに重力が無くなって上に行った状態で、固まってしまうので調整.
					myRigidbody.useGravity = true;
				}
			}

			// 時間で強制終了させているのは、落下中の特殊なバグを回避するため.
			float limitTime = Mathf.Min(nowskill.intervalTime, 10.0f);
			yield return StartCoroutine(waitTime(limitTime));
		}

		// Movement control is handed back before leaving, whichever way the wait ended.
		setMagicaMove(false, true, true);
		ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None);
	}

	// 通常攻撃.
	private IEnumerator startHohenheimAttack()
	{
		// Gravity is turned on and velocity cleared, so the attack starts from rest.
		setMagicaMove(true, false, false);
		if (!myRigidbody.isKinematic)
		{
			myRigidbody.useGravity = true;
			myRigidbody.velocity = Vector3.zero;
		}

		SetColliderHit(true);
		collisionOffFlag = false;

		yield return StartCoroutine(waitHitStop());

		int skilllv = magicaAttackSkillLv;
		// The attack in place always uses normalSkillNames at level minus one, for tap skills as
		// well.
		string skillname = normalSkillNames[skilllv - 1];
		GameObject skillobj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), skillname, GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu());
		GoeSkill2 skill = skillobj.GetComponent<GoeSkill2>();

		yield return StartCoroutine(waitTime(skill.intervalTime));

		// After the hit's interval, a true hover check leads to a landing jump. Otherwise the
		// character waits dropLandingWaitTime and the attack ends.
		if (CheckHover(hoverCheckHeight, hoverCheckRadius))
		{
			landingType = BriterenHohenheimPlayerBattleController.LandingType.AttackLanding;
			landingMode = BriterenHohenheimPlayerBattleController.LandingMode.AttackLanding;

			ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.AttackLanding);
		}
		else
		{
			// 落下しながら待機.
			ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.DropLanding);
		}
	}

	private IEnumerator startHohenheimDropLanding()
	{
		setMagicaMove(false, true, true);

		yield return StartCoroutine(waitTime(dropLandingWaitTime));

		ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None);
	}

	// 着地の工程へ移行.
	private IEnumerator startHohenheimAttackLanding()
	{
		setMagicaMove(true, true, true);

		yield return StartCoroutine(waitHitStop());

		float movtime = attackLandingMoveTime;// 攻撃時の着地移動時間.	
		float htime = attackLandingHeightTime;// 攻撃時の着地時ジャンプ時間.
		float height = attackLandingHeight;// 攻撃時の着地ジャンプ高さ.

		float scl = mySkillManager.GetSkillScale();

		GoeStage2 stage = NorvaLixManager.Instance.GetStageScr();

		Vector3 mypos = myTransform.position;
		// Starting destination is the princess area raised by the scaled collider height. It is
		// kept when landingMode is None on entry.
		Vector3 tpos = stage.PrincessAreaObject.transform.position;
		tpos.y += colliderHeight * mySkillManager.GetModelScale();

		// Runs at most three steps, falling back from AttackLanding to OutLanding to
		// PrincessLanding. Each failed search moves landingMode on and continues, and a successful
		// search or the princess spot breaks out.
		while (landingMode != BriterenHohenheimPlayerBattleController.LandingMode.None)
		{
			if (landingMode == BriterenHohenheimPlayerBattleController.LandingMode.AttackLanding)
			{
				Vector3 searchPos = attackLandingSearchPos;
				Vector2 searchLength = attackLandingSearchLength;
				// Tap skills search with their own position and lengths.
				if (IsMagicaTapSkill())
				{
					// タップスキル時.
					searchPos = tapLandingSearchPos;
					searchLength = tapLandingSearchLength;
				}

				bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, searchPos, searchLength.x, searchLength.y, true, attackLandingSearchHeight, out tpos, true, true);
				if (!hit)
				{
					// 場外.
					landingMode = BriterenHohenheimPlayerBattleController.LandingMode.OutLanding;
					continue;
				}
			}
			else if (landingMode == BriterenHohenheimPlayerBattleController.LandingMode.OutLanding)
			{
				// 左右どちらから探索するかをランダムに決める.
				Vector2 outLandingSearchLength = (UnityEngine.Random.Range(0, 100) < 50) ? attackLandingSearchLength : -attackLandingSearchLength;
				bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, outLandingSearchPos, outLandingSearchLength.x, outLandingSearchLength.y, true, outLandingSearchHeight, out tpos, false, true);
				if (!hit)
				{
					landingMode = BriterenHohenheimPlayerBattleController.LandingMode.PrincessLanding;
					continue;
				}
			}
			else if (landingMode == BriterenHohenheimPlayerBattleController.LandingMode.PrincessLanding)
			{
				tpos = stage.PrincessAreaObject.transform.position;
				// The princess fallback never fails: 2 m along z from the princess area, raised by
				// the scaled collider height.
				tpos.z += 2;
				tpos.y += colliderHeight * mySkillManager.GetModelScale();
			}
			break;
		}

		// 地点が変わったため修正.
		float h = Mathf.Abs(tpos.y - mypos.y);
		height += (landingAddHeightBy1m * h);

		// A landing that leads into an attack keeps the facing set in TargetLock.
		if (landingType == BriterenHohenheimPlayerBattleController.LandingType.AttackLanding || landingType == BriterenHohenheimPlayerBattleController.LandingType.OutLanding)
		{
			// 着地位置に合わせて前を向く.
			if ((tpos.z - mypos.z) >= 0)
			{
				FixedRightTransform();
			}
			else
			{
				FixedLeftTransform();
			}
		}

		// Out-of-stage landings use their own start and end skills. Null or empty names are
		// skipped.
		string landingStartSkill = (landingType == BriterenHohenheimPlayerBattleController.LandingType.OutLanding) ? outLandingStartSkillName : landingStartSkillName;
		string landingEndSkill = (landingType == BriterenHohenheimPlayerBattleController.LandingType.OutLanding) ? outLandingEndSkillName : landingEndSkillName;

		if (!string.IsNullOrEmpty(landingStartSkill))
		{
			ExecSkill(true, landingStartSkill);
		}
		startMoveWithHeight2(mypos, tpos, movtime, landingMoveEaseType, height * scl, htime);
		yield return StartCoroutine(waitTime(movtime));

		// The end skill runs on arrival, after waiting the full move time.
		if (!string.IsNullOrEmpty(landingEndSkill))
		{
			ExecSkill(true, landingEndSkill);
		}

		// A landing that leads into an attack chains straight to Attack. If that attack needs a
		// landing afterwards, it uses the AttackLanding type, so this chain does not repeat.
		if (landingType == BriterenHohenheimPlayerBattleController.LandingType.AttackAfterLanding)
		{
			// 着地後に攻撃.
			ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.Attack);
			yield break;
		}

		setMagicaMove(false, true, true);
		ChangeHohenheimAttackMode(BriterenHohenheimPlayerBattleController.HohenheimAttackMode.None);
	}
}
