/*
 * Runs a player character's magic attack as a chain of coroutine modes. It locks onto a nearby
 * enemy, arcs through the air to it, lands a first hit, then jumps back to ground found by a
 * search. It finishes with either rows of spears or a barrier skill, chosen by CheckSpecualWeapon.
 * Both skill entry points record the attack type and index and go through StartMagicaAttack into
 * TargetLock. ChangeMagicaAttackMode is the one transition point, and each mode coroutine ends by
 * asking it for the next mode. While the mode is not None, the tap, second-attack and skill
 * interval checks all report busy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BriterenKyokoPlayerBattleController : GoeMagicaPlayerBattleController
{
    // 魔法攻撃モード
    public enum MagicaAttackMode
    {
        None,				// なし
        TargetLock,			// ターゲットロック
        Dash,				// ダッシュ
        FirstAttack,		// 1回目の攻撃
        Landing,			// 着地
        SecondAttack,		// 巨大やり攻撃
        AmikomiAttack		// アミコミ結界
    }

    /// <summary>
    /// Current stage of the chain; None is the idle state that ChangeMagicaAttackMode,
    /// resetMagicaData and DiscardMagicaAttack all return to.
    /// </summary>
    private MagicaAttackMode magicaAttackMode;		// 魔法攻撃中のモード
    private int attackTargetId;						// 攻撃対象ＩＤ
    private Vector3 attackTargetPos;				// 攻撃対象位置
    private float attackTargetRadius;				// 攻撃対象アタック半径

    [Header("大ジャンプやり無双攻撃")]
    public string dashMoveSkillName;				// 突進後の本体スキル
    /// <summary>
    /// Every entry is also registered in getAssetBundleNames so the hit skills are loaded with the
    /// character.
    /// </summary>
    public string[] dashAttackHitSkillName;			// 突進攻撃ヒットスキル
    /// <summary>
    /// Waited only when above 0.01 seconds, so zero or tiny values skip the wait entirely.
    /// </summary>
    public float dashDelayTime;						// 類出剣からの１撃装備までの待機時間
    /// <summary>
    /// Scaled by the skill scale in the dash, and its z is flipped when the target lies at a lower
    /// z than the player.
    /// </summary>
    public Vector3 dashMoveOffset;					// 突進待機位置

    // ダッシュ攻撃
    public float dashMoveTime = 1.0f;				// 山なりの移動時間
    public iTween.EaseType dashMoveEaseType = iTween.EaseType.linear;				// 山なり補間タイプ

    /// <summary>
    /// Arc height is max(this × distance, dashAttackMinHeight): a 20 m distance gives 0.2 × 20 = 4,
    /// while 5 m gives 1 and is raised to the minimum 2.
    /// </summary>
    public float dashAttackHeightBy1m = 0.2f;		// ターゲットまのｙ比例値
    public float dashAttackMinHeight = 2.0f;		// y高さ最小値
    public float dashAttackHeightTime = 0.8f;		// 山なりの登りにかかる時間
    public float dashAttackStartTime = 1.0f;		// ダッシュ攻撃始めの時間

    public bool dashAttackLockAfter = true;         // 突進後、ターゲットをロックするか

    private Vector3 landingTargetPos;				// 着地位置（Ｙは検索しないため元のＹを保存しておく）
    [Header("着地")]
    public Vector3 landingSearchPos = new Vector3(0, 5, -7);		// 着地位置検索用位置調整
    public float landingSearchHeight = 20;			// 地形下向きレイキャストの高さ
    /// <summary>
    /// The x and y of this vector are passed as two separate width arguments to
    /// CalcLandingPosition.
    /// </summary>
    public Vector2 landingSearchWidth = new Vector2(-7, 3);			// 着地地形探索の縦方向幅

    public iTween.EaseType landingMoveEaseType = iTween.EaseType.linear;			// 山なり補間タイプ
    public float landingMoveTime = 0.5f;			// 山なりの移動時間
    public float landingHeight = 2.0f;				// 着地用ジャンプの最小高さ
    public float landingHeightTime = 0.5f;			// 着地ジャンプの登りにかかる時間

    /// <summary>
    /// Example: player at y 10 landing at y 4 gives h = 6, so height = 2 + 0.333 × 6 ≈ 4.0 before
    /// the skill scale is applied.
    /// </summary>
    public float landingAddHeightBy1m = 0.333f;		// 着地位置とターゲットとの高さ差Ｙ比例値

    // 愛工巨大槍
    [Header("巨大やり攻撃")]
    public string spearAttackSkillName;				// 槍アタックスキル
    /// <summary>
    /// Indexed by skill level minus one; it counts spawn steps, not spears, because the first step
    /// spawns one and each later step two, giving 2n − 1 spears.
    /// </summary>
    public int[] spearLevelNum;						// レベル毎の槍攻撃総数
    public string spearBulletAssetName;				// 巨大槍アセット

    public float spearAttackDelayTime = 0.5f;		// 槍攻撃モーション待機時間
    public float spearWidthInteval = 3.0f;			// 槍攻撃の横間隔
    public float spearPopIntervalTime = 0.3f;		// 槍攻撃のインターバル時間
    public Vector3 spearSpawnPos = new Vector3(-5, -20, 0);	// 槍攻撃のスポーン位置
    public float spearSpawnDelayTime = 0.5f;		// 槍攻撃のスポーン開始待ち時間

    /// <summary>
    /// Wait after the last spear before the mode returns to None.
    /// </summary>
    public float spearAttackWaitTime = 3.0f;		// 槍攻撃のインターバル時間

    // 愛工アミコミ結界
    [Header("アミコミ結界")]
    public string[] amikomiSkillNames;				// アミコミ結界スキル名
    public float amikomiAttackDelayTime = 0.5f;		// アミコミ結界待機時間


    /// <summary>
    /// The three single names are added even when null or empty; the two arrays are walked only
    /// when they are non-null.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        abnames.Add(dashMoveSkillName);
        abnames.Add(spearAttackSkillName);
        abnames.Add(spearBulletAssetName);
        if (dashAttackHitSkillName != null)
        {
            foreach (string s in dashAttackHitSkillName)
            {
                abnames.Add(s);
            }
        }
        if (amikomiSkillNames != null)
        {
            foreach (string s in amikomiSkillNames)
            {
                abnames.Add(s);
            }
        }
    }

    // 魔法系スキルの実行
    // 通常スキル
    override public void GoNormalSkill(int index, bool isMain)
    {
        // Type and index are stored before StartMagicaAttack so the mode coroutines can read them,
        // for example to decide the camera adjustment in the dash.
        magicaAttackType = MagicaAttackType.NormalSkill;
        magicaAttackSkillIndex = index;
        StartMagicaAttack(MagicaAttackType.NormalSkill, index);
    }
    // 特殊攻撃タッチ攻撃スキル
    override public void GoTapSkill(int index)
    {
        magicaAttackType = MagicaAttackType.TapSkill;
        magicaAttackSkillIndex = index;
        StartMagicaAttack(MagicaAttackType.TapSkill, index);
    }

    // 魔法データをリセット
    override protected void resetMagicaData()
    {
        base.resetMagicaData();

        // Stopping the coroutines first keeps a pending mode coroutine from later switching the
        // mode away from None.
        stopAttackCoroutine();
        magicaAttackMode = MagicaAttackMode.None;
    }
    // 魔法を使用した連続攻撃のキャンセル
    override protected void CancelMagicaAttack()
    {
        base.CancelMagicaAttack();
    }
    // 魔法連続攻撃の破棄
    override protected void DiscardMagicaAttack()
    {
        base.DiscardMagicaAttack();

        magicaAttackMode = MagicaAttackMode.None;

        stopAttackCoroutine();
    }
    // 魔法攻撃スタート
    override protected void StartMagicaAttack(MagicaAttackType atkType, int index)
    {
        base.StartMagicaAttack(atkType, index);

        // The base setup runs first, then the chain begins with target lock.
        ChangeMagicaAttackMode(MagicaAttackMode.TargetLock);
    }
    // 魔法攻撃モードの変更
    private void ChangeMagicaAttackMode(MagicaAttackMode newmode)
    {
        magicaAttackMode = newmode;

        // All mode coroutines are stopped by name before the next starts, so at most one mode
        // coroutine is running after each transition.
        stopAttackCoroutine();

        string coname = null;

        switch (newmode)
        {
            // Returning to idle disables magic movement, restores facing and the TargetEnemy
            // direction mode, interrupts the skill animation and releases the hook target.
            case MagicaAttackMode.None:    // モード解除
                setMagicaMove(false, true, true);		// ヒットストップ無効・自分の攻撃ヒットストップ無効・魔法攻撃移動無効
                ResetDirLockTime();
                SetDir(myTransform.forward);
                SetDirMode(NorvaLix.DirMode.TargetEnemy);          // モードを戻す
                StopSkillAnimation(false);	// 魔法攻撃の強制中断
                releaseHookTarget();    // ハックターゲットを解除
                break;
            case MagicaAttackMode.TargetLock:    // ターゲットをロックする
                coname = "startMagicaAttackTargetLock";
                break;
            case MagicaAttackMode.Dash:    // ダッシュ中
                coname = "startMagicaAttackDash";
                break;
            case MagicaAttackMode.FirstAttack:    // １撃目を当てる
                coname = "startMagicaAttackFirstAttack";
                break;
            case MagicaAttackMode.SecondAttack:    // ２撃目を当てる
                coname = "startMagicaAttackSecondAttack";
                break;
            case MagicaAttackMode.Landing:    // 着地中
                coname = "startMagicaAttackLanding";
                break;
            case MagicaAttackMode.AmikomiAttack:    // アミコミ結界
                coname = "startMagicaAttackAmikomiAttack";
                break;
        }

        if (coname != null)
        {
            // Started by string name so stopAttackCoroutine can stop it by the same string; the
            // method names must match these literals exactly.
            StartCoroutine(coname);
        }
    }
    // モード用コルーチンをストップ
    private void stopAttackCoroutine()
    {
        // Unity's string overload of StopCoroutine only stops coroutines started with the string
        // overload, which matches how ChangeMagicaAttackMode starts them.
        StopCoroutine("startMagicaAttackTargetLock");
        StopCoroutine("startMagicaAttackDash");
        StopCoroutine("startMagicaAttackFirstAttack");
        StopCoroutine("startMagicaAttackSecondAttack");
        StopCoroutine("startMagicaAttackLanding");
        StopCoroutine("startMagicaAttackAmikomiAttack");
    }

    // タッチタップ間隔中かどうか
    override protected bool IsTapSkillInterval()
    {
        return magicaAttackMode != MagicaAttackMode.None;
    }
    // ２撃目間隔中かどうか
    override public bool Is2ndAttackMode()
    {
        return (magicaAttackMode != MagicaAttackMode.None);
    }
    // ２撃目間隔中かどうか
    override public bool IsSkillInterval()
    {
        // Busy while any mode is active, or whenever the base class reports an interval.
        return (magicaAttackMode != MagicaAttackMode.None) || base.IsSkillInterval();
    }

    // ターゲットロックモード
    IEnumerator startMagicaAttackTargetLock()
	{
        iTween.Stop(myGameObject);

        // 近くの敵を検索。いない場合は動作をキャンセル
        BriterenMagicaPlayerBodyData data = magicaPlayrBodyData;
        // On success this fills hookTargetId, hookTarget and hookTargetPosition, which the dash
        // reads. With no enemy found, the character pauses one second and the chain ends.
        bool ret = setHookTarget(true, 0, myTransform.position, data, out hookTargetId, out hookTarget, out hookTargetPosition);
        if (ret == false)
        {
            FixedLeftRightTransform();		// 左右向きを固定する

			yield return new WaitForSeconds(1f);
            ChangeMagicaAttackMode(MagicaAttackMode.None);
            yield break;
        }

        ChangeMagicaAttackMode(MagicaAttackMode.Dash);
    }

    // ダッシュモード
    IEnumerator startMagicaAttackDash()
    {
        // タイムスケールが一定で、当たり判定がズレないようにする
        setMagicaMove(true, true, true);		// ヒットストップ効果CHECK・自分の攻撃ヒットストップ無効・魔法攻撃移動無効
        // Direction is set free so the arc movement is not turned toward the enemy.
        SetDirMode(NorvaLix.DirMode.Free, false);			// 魔法攻撃移動有効

        // The camera is adjusted only for normal skills, not tap skills.
        if (magicaAttackType == MagicaAttackType.NormalSkill)
        {
            adjustCameraCharacter(0.3f, 0.3f);	// カメラ補正
        }

        // ヒットストップの待機
        yield return StartCoroutine(waitHitStop());

        // 本体スキルの実行
        GoDirectSkill(dashMoveSkillName, true, false);
        if (dashDelayTime > 0.01f)
        {
            yield return StartCoroutine(waitTime(dashDelayTime));
        }

        // ２撃目の攻撃位置を予測する
        Vector3 mypos = myTransform.position;
        // Example: an offset of (0, 0, 3) with the target at a lower z than the player becomes (0,
        // 0, −3), so the landing point stays on the near side.
        Vector3 tpos = hookTargetPosition;
        Vector3 offset = dashMoveOffset * mySkillManager.GetSkillScale();	// スキルスケール値を考慮
        if (tpos.z - mypos.z < 0)
        {
            offset.z = -offset.z;   // x回転だけでなくｚ方向にも依存する
        }

        tpos += offset;		// オフセット分を考慮しておく
        Vector3 v = tpos - mypos;
        // Dropping x means only the y and z distance sets the arc height.
        v.x = 0;	// 縦方向は移動しない
        float len = v.magnitude;

        // 目標地点までの距離から山なりの高さを決める
        float height = Mathf.Max(dashAttackHeightBy1m * len, dashAttackMinHeight);

        float movetime = dashMoveTime;

        // 山なり移動させる
        startMoveWithHeight2HookTaret(mypos, movetime, dashMoveEaseType, height, dashAttackHeightTime, offset, dashAttackLockAfter);

        // FirstAttack begins this long after the arc move starts, independent of dashMoveTime.
        yield return StartCoroutine(waitTime(dashAttackStartTime));

		ChangeMagicaAttackMode(MagicaAttackMode.FirstAttack);
    }

    // １撃目を当てる
    IEnumerator startMagicaAttackFirstAttack()
    {
        // アニメーションを始める
        int skilllv = magicaAttackSkillLv;
        // The hit skill is chosen by skill level minus one, so dashAttackHitSkillName needs an
        // entry for each level. The returned object and its BriterenSkill2 are used without a null
        // check.
        GameObject o = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), dashAttackHitSkillName[skilllv - 1], GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu());
        GoeSkill2 skill = o.GetComponent<GoeSkill2>();

        // The dash stays in FirstAttack for the hit skill's own intervalTime.
        yield return StartCoroutine(waitTime(skill.intervalTime));

        // The lock is released here and again at the start of Landing, so the target is free
        // whichever way Landing is entered.
        unlockHookTarget();		// ターゲットのロックを解除
        ChangeMagicaAttackMode(MagicaAttackMode.Landing);
    }

    // 着地中モード
    IEnumerator startMagicaAttackLanding()
    {
        // モードが切り替わる場合は、ターゲットのロックを解除
        unlockHookTarget();

        float scl = mySkillManager.GetSkillScale();

        Vector3 mypos = myTransform.position;

        // 降りる位置を検索する
        Vector3 tpos;
        // tpos receives the landing point searched around the player using landingSearchPos, the
        // two width values and the downward ray height.
        bool hit = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, landingSearchPos, landingSearchWidth.x, landingSearchWidth.y, true, landingSearchHeight, out tpos, true, false, 0.866f, true);

        // Ｙ方向の上がり高さを着地位置から決定する
        float h = Mathf.Max(mypos.y - tpos.y, 0);
        // Only a drop (player above the landing point) adds height; landing higher uses just
        // landingHeight.
        float height = landingHeight + landingAddHeightBy1m * h;

        // 着地位置へ移動
        startMoveWithHeight(mypos, tpos, landingMoveTime, landingMoveEaseType, height * scl, landingHeightTime);

        // Magic movement is switched off only after the full landing move time has passed.
        yield return StartCoroutine(waitTime(landingMoveTime));

        setMagicaMove(false, true, true);

        // 攻撃対象検索をキャンセルしていたら、魔法攻撃力を止める
        if (attackCancel == true)
        {
            // A cancelled attack ends after landing, without the follow-up.
            ChangeMagicaAttackMode(MagicaAttackMode.None);
            yield break;
        }

        // CheckSpecualWeapon false leads to the spear rows; true leads to the barrier skill.
        if (CheckSpecualWeapon() == false)
        {
            ChangeMagicaAttackMode(MagicaAttackMode.SecondAttack);
        }
        else
        {
            ChangeMagicaAttackMode(MagicaAttackMode.AmikomiAttack);
        }
    }

    // ２撃目の攻撃
    IEnumerator startMagicaAttackSecondAttack()
    {
        // やり攻撃モーション
        yield return StartCoroutine(waitTime(spearAttackDelayTime));
        GoDirectSkill(spearAttackSkillName, true, false);
        yield return StartCoroutine(waitTime(spearSpawnDelayTime));

        int skilllv = magicaAttackSkillLv;
        // Uses magicaAttackSkillLv, so spearLevelNum needs one entry per level.
        int snum = spearLevelNum[skilllv - 1];

        Vector3 mypos = myTransform.position;
        Vector3 opos = mypos;
        // With the default offset the spears start 5 units left of and 20 units below the player.
        opos += spearSpawnPos;	// プレイヤーの上空から発動

        float shift = 0;

        bool usePowerUp = false;

        // Example with snum 3 and spacing 3: step 0 spawns at z 0, step 1 at ±3, step 2 at ±6,
        // giving five spears. The interval wait is skipped after the last step.
        for (int i = 0; i < snum; i++)
        {
            if (i == 0)
            {
                spawnBullet(spearBulletAssetName, opos, Quaternion.identity, true, usePowerUp);
            }
            else
            {
                // 奇数位置に攻撃
                spawnBullet(spearBulletAssetName, opos + new Vector3(0, 0, shift), Quaternion.identity, true, usePowerUp);

                // 偶数位置に攻撃
                spawnBullet(spearBulletAssetName, opos + new Vector3(0, 0, -shift), Quaternion.identity, true, usePowerUp);
            }
            if (i + 1 < snum)
            {
                yield return StartCoroutine(waitTime(spearPopIntervalTime));
            }

            shift += spearWidthInteval;
        }

        // 攻撃インターバルを待機
        yield return StartCoroutine(waitTime(spearAttackWaitTime));

        // 発動モードを解除させる
        ChangeMagicaAttackMode(MagicaAttackMode.None);
    }

    // アミコミ結界攻撃
    IEnumerator startMagicaAttackAmikomiAttack()
    {
        yield return StartCoroutine(waitTime(amikomiAttackDelayTime));

        // スキルを実行
        int skilllv = GetSkillLevel();
        // The level comes from GetSkillLevel here, not magicaAttackSkillLv as in the other modes.
        string skillName = amikomiSkillNames[skilllv - 1];
        GoeSkill2 skill = ExecSkill(true, skillName);

        // インターバル時間中は待機
        float wtime = (skill != null) ? skill.GetIntervalTime() : 0.5f;
        // A null result from ExecSkill falls back to a half-second wait, so the mode still returns
        // to None.
        yield return StartCoroutine(waitTime(wtime));

        // 魔法モード解除
        ChangeMagicaAttackMode(MagicaAttackMode.None);
    }
}
