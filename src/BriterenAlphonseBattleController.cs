/*
 * Runs Alphonse's magica attack as a chain of coroutines: a target lock, a jumping dash to the
 * hooked target, a first hit, a drop onto the ground or an enemy below, and a second hit. Normal
 * and tap skills both enter through StartMagicaAttack, which switches to TargetLock. Each state
 * coroutine ends by calling ChangeAlphonseAttackMode with the next state. That method stops every
 * state coroutine by name before starting the new one, so at most one runs. alphonseAttackMode is
 * the shared state: while it is not None the character reports itself busy, and reset or discard
 * put it back to None.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BriterenAlphonseBattleController : GoeMagicaPlayerBattleController
{
    // アルフォンスの攻撃モード.
    public enum AlphonseAttackMode
    {
        None = 0,   // 無し.
        TargetLock, // ターゲットロック.
        Dash,       // 初撃用の突進.
        FirstAttack,    // 1撃目用.
        Down,       // 2撃目用の落下攻撃.
        SecondAttack,   // 2撃目用のアタック.
    }

    /// <summary>
    /// Current step of the attack chain. None means no attack is in progress, and that is what
    /// IsTapSkillInterval and Is2ndAttackMode test.
    /// </summary>
    private AlphonseAttackMode alphonseAttackMode;

    [Header("大ジャンプ移動攻撃")]
    public string dashMoveSkillName;        // スキル名.
    /// <summary>
    /// Dash skill used in place of dashMoveSkillName when the attack came from a tap skill.
    /// </summary>
    public string dashMoveSkillNameTap;     // スキル名.
    /// <summary>
    /// Indexed by skill level minus one in the first attack, so level 1 uses entry 0. The array
    /// needs an entry for every level that can occur.
    /// </summary>
    public string[] dashAttackHitSkillName; // レベル別の攻撃エフェクトのスキル名.
    public float dashMoveTime = 1.0f;       // 移動時間.
    /// <summary>
    /// The distance to the target is divided by this to give the dash time, which
    /// dashMoveSpeedMinMax then clamps.
    /// </summary>
    public float dashMoveSpeed = 30.0f;     // 移動速度.
    /// <summary>
    /// x is the shortest and y the longest dash time in seconds. The clamp keeps a near target from
    /// being reached instantly and a far one from taking more than y.
    /// </summary>
    public Vector2 dashMoveSpeedMinMax = new Vector2(0.2f, 1.5f);   // 移動速度Min・Max.
    public iTween.EaseType dashMoveEaseType = iTween.EaseType.linear;   // 初撃時のイージングタイプ.
    /// <summary>
    /// Jump height per metre of dash distance. The height used is the larger of this times the
    /// distance and dashAttackMinHeight.
    /// </summary>
    public float dashAttackHeightBy1m = 0.2f;     // 初撃時のジャンプ高さ係数.
    public float dashAttackMinHeight = 2.0f;    // 初撃時のジャンプ最低の高さ.
    public float dashAttackHeightTime = 0.8f;   // 初撃時のジャンプ時間.
    public float dashDelayTime = 0.0f;      // 初撃時の止める時間.
    public float dashAttackStartTime = 1.0f;    // 初撃時のアタック開始時間.
    public bool dashAttackLockAfter = true; // 攻撃後に固定するか.
    /// <summary>
    /// Scaled by the skill scale. Its z sign is flipped when the target lies toward negative z, so
    /// a positive z always points along the direction of travel.
    /// </summary>
    public Vector3 dashMoveOffset = new Vector3(0, 0, 0);    // 初撃時の対象の位置に対するオフセット.

    /// <summary>
    /// Skill started as the drop begins. It is also added to the asset bundle list.
    /// </summary>
    public string downSkillName = null; // 落下スキル名.
    [Header("錬成落下")]
    public float alphonseColliderSize = 0.9f;   // 落下スキルの当たり判定サイズ.
    public float downSpeed = 30.0f;     // 落下速度.
    /// <summary>
    /// Length of the terrain sphere cast. It is also the fall distance used when neither cast hits.
    /// </summary>
    public float downMaxLength = 30.0f; // 落下最大長さ.
    /// <summary>
    /// The enemy cast starts this much lower than the terrain cast and is shortened by the same
    /// amount.
    /// </summary>
    public float downEnemySearchHeight = 5.0f;  // 敵をサーチする高さ.
    public iTween.EaseType downMoveEaseType = iTween.EaseType.linear;   // 落下時のイージングタイプ.
    /// <summary>
    /// Indexed by skill level minus one for the second attack, with the same rule as
    /// dashAttackHitSkillName.
    /// </summary>
    public string[] downAttackSkillName; // レベル別の落下攻撃スキル.

    // 取得する当たり判定管理オブジェクト群の名称.
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        // Each configured skill name is appended so its assets are gathered with the base set. The
        // two arrays are skipped when null.
        base.getAssetBundleNames(abnames);

        abnames.Add(dashMoveSkillName);
        abnames.Add(dashMoveSkillNameTap);
        if (dashAttackHitSkillName != null)
        {
            foreach (string hskillname in dashAttackHitSkillName)
            {
                abnames.Add(hskillname);
            }
        }

        abnames.Add(downSkillName);
        if (downAttackSkillName != null)
        {
            foreach (string downskillname in downAttackSkillName)
            {
                abnames.Add(downskillname);
            }
        }
    }

    // ノーマルスキル攻撃開始.
    public override void GoNormalSkill(int index, bool isMain)
    {
        GoeMagicaPlayerBattleController.MagicaAttackType attackType = GoeMagicaPlayerBattleController.MagicaAttackType.NormalSkill;
        // The field is set before StartMagicaAttack because the override passes magicaAttackType,
        // not its argument, to the base. The dash later reads it to choose between the normal and
        // tap skill.
        magicaAttackType = attackType;
        magicaAttackSkillIndex = index;

        StartMagicaAttack(GoeMagicaPlayerBattleController.MagicaAttackType.NormalSkill, index);
    }

    // タップスキル攻撃開始.
    public override void GoTapSkill(int index)
    {
        GoeMagicaPlayerBattleController.MagicaAttackType attackType = GoeMagicaPlayerBattleController.MagicaAttackType.TapSkill;
        // Same order as GoNormalSkill: the field must hold TapSkill before the start, so the dash
        // picks dashMoveSkillNameTap.
        magicaAttackType = attackType;
        magicaAttackSkillIndex = index;

        StartMagicaAttack(GoeMagicaPlayerBattleController.MagicaAttackType.TapSkill, index);
    }
    // マジカスキルステート変数の初期化.
    protected override void resetMagicaData()
    {
        base.resetMagicaData();

        // Stops any running step of the chain before the mode is cleared. Otherwise a coroutine
        // could later switch the mode away from None.
        stopAttackCoroutine();

        alphonseAttackMode = BriterenAlphonseBattleController.AlphonseAttackMode.None;
    }

    // マジカスキルのキャンセル.
    protected override void CancelMagicaAttack()
    {
        base.CancelMagicaAttack();

    }
    // マジカスキルの破棄.
    protected override void DiscardMagicaAttack()
    {
        base.DiscardMagicaAttack();

        alphonseAttackMode = BriterenAlphonseBattleController.AlphonseAttackMode.None;
        // Same teardown as resetMagicaData, done after the base discard.
        stopAttackCoroutine();
    }

    // マジカスキルのスタート.
    protected override void StartMagicaAttack(GoeMagicaPlayerBattleController.MagicaAttackType atkType, int index)
    {
        base.StartMagicaAttack(magicaAttackType, index);

        // Entering TargetLock begins the coroutine chain. The attack counts as in progress from
        // here until the chain returns to None.
        ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode.TargetLock);
    }
    // アタックモードのチェンジ.
    private void ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode newmode)
    {
        alphonseAttackMode = newmode;

        // Stopping all five names first keeps at most one state coroutine alive. Each state
        // coroutine calls this as its final statement, so nothing of it remains to run.
        stopAttackCoroutine();

        string coroutineName = null;
        // None ends the attack. Movement control is handed back, the facing is reset to the
        // current forward with enemy targeting, and the hook target is released.
        if (newmode == BriterenAlphonseBattleController.AlphonseAttackMode.None)
        {
            setMagicaMove(false, true, true);
            ResetDirLockTime();
            SetDir(myTransform.forward);
            SetDirMode(NorvaLix.DirMode.TargetEnemy, false);
            releaseHookTarget();
        }
        else if (newmode == BriterenAlphonseBattleController.AlphonseAttackMode.TargetLock)
        {
            coroutineName = "startAlphonseAttackTargetLock";
        }
        else if (newmode == BriterenAlphonseBattleController.AlphonseAttackMode.Dash)
        {
            coroutineName = "startAlphonseAttackDash";
        }
        else if (newmode == BriterenAlphonseBattleController.AlphonseAttackMode.FirstAttack)
        {
            coroutineName = "startAlphonseAttackFirstAttack";
        }
        else if (newmode == BriterenAlphonseBattleController.AlphonseAttackMode.Down)
        {
            coroutineName = "startAlphonseAttackDown";
        }
        else if (newmode == BriterenAlphonseBattleController.AlphonseAttackMode.SecondAttack)
        {
            coroutineName = "startAlphonseAttackSecondAttack";
        }

        if (coroutineName != null)
        {
            // Started by name so that stopAttackCoroutine can stop it with the same string. Each
            // string must match a coroutine method name below.
            StartCoroutine(coroutineName);
        }
    }
    // コルーチンに使用している名称全てを停止する.
    private void stopAttackCoroutine()
    {
        StopCoroutine("startAlphonseAttackTargetLock");
        StopCoroutine("startAlphonseAttackDash");
        StopCoroutine("startAlphonseAttackFirstAttack");
        StopCoroutine("startAlphonseAttackDown");
        StopCoroutine("startAlphonseAttackSecondAttack");
    }

    // スキルのインターバル中かをチェック（タップスキルキャンセル以外でのチェック）.
    protected override bool IsTapSkillInterval()
    {
        // Any step other than None counts as an interval. This covers the whole chain, including
        // the one-second wait after a failed lock.
        if (alphonseAttackMode != BriterenAlphonseBattleController.AlphonseAttackMode.None)
        {
            return true;
        }

        return false;
    }

    // 二段目の攻撃かどうか.
    public override bool Is2ndAttackMode()
    {
        // Same condition as IsTapSkillInterval: any active step is reported as the second-stage
        // attack.
        if (alphonseAttackMode != BriterenAlphonseBattleController.AlphonseAttackMode.None)
        {
            return true;
        }

        return false;
    }

    // ターゲットロック.
    private IEnumerator startAlphonseAttackTargetLock()
    {
        // Any running iTween move is stopped before a new hook target is looked for.
        iTween.Stop(myGameObject);// ITween停止.

        // setHookTarget fills hookTargetId, hookTarget and hookTargetPosition, which the dash and
        // the first attack read later.
        if (setHookTarget(false, 0, myTransform.position, magicaPlayrBodyData, out hookTargetId, out hookTarget, out hookTargetPosition))
        {
            ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode.Dash);
        }
        else
        {
            // No target: the character faces left or right, waits one second and ends the attack
            // without moving.
            FixedLeftRightTransform();
            yield return new WaitForSeconds(1.0f);
            ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode.None);
        }
    }

    // 初撃時の突進.
    private IEnumerator startAlphonseAttackDash()
    {
        setMagicaMove(true, true, true);
        SetDirMode(NorvaLix.DirMode.Free, false);

        // Only normal skills adjust the camera. Both kinds then wait out any hit stop before the
        // dash skill starts.
        if (magicaAttackType == GoeMagicaPlayerBattleController.MagicaAttackType.NormalSkill)
        {
            adjustCameraCharacter(0.3f, 0.3f);
        }
        yield return StartCoroutine(waitHitStop());

        if (magicaAttackType == GoeMagicaPlayerBattleController.MagicaAttackType.TapSkill)
        {
            GoDirectSkill(dashMoveSkillNameTap, true, false);
        }
        else
        {
            GoDirectSkill(dashMoveSkillName, true, false);
        }
        if (dashDelayTime > 0.01f)
        {
            yield return StartCoroutine(waitTime(dashDelayTime));
        }

        Vector3 mypos = myTransform.position;
        Vector3 tpos = hookTargetPosition;
        Vector3 offset = dashMoveOffset * mySkillManager.GetSkillScale();
        // Trace: standing at (0,0,0) with the target at (0,0,-10) and an offset of (0,0,1), the
        // target lies toward negative z. The offset becomes (0,0,-1) and the destination
        // (0,0,-11).
        if ((tpos.z - mypos.z) < 0)
        {
            offset.z = -offset.z;
        }
        tpos += offset;

        Vector3 len = tpos - mypos;
        // x is dropped, so only the y-z distance sets the height and the time.
        len.x = 0;
        float length = len.magnitude;
        // With the defaults, a 12 m dash gives height max(2.4, 2.0) = 2.4 and time 12 / 30 = 0.4
        // s, which is inside 0.2–1.5. A 3 m dash gives height 2.0 and time 0.1 s, which is clamped
        // up to 0.2 s.
        float height = Mathf.Max(dashAttackHeightBy1m * length, dashAttackMinHeight);
        float movetime = length / dashMoveSpeed;
        // 移動時間をMinからMaxの間に収めるように修正.
        movetime = Mathf.Clamp(movetime, dashMoveSpeedMinMax.x, dashMoveSpeedMinMax.y);
        // The same clamped time is passed as both the move time and the jump-height time. The
        // coroutine waits exactly that long before the first attack.
        startMoveWithHeight2HookTaret(mypos, movetime, dashMoveEaseType, height, movetime, offset, dashAttackLockAfter);
        yield return StartCoroutine(waitTime(movetime));

        ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode.FirstAttack);
    }

    // 一撃目の攻撃.
    private IEnumerator startAlphonseAttackFirstAttack()
    {
        // A zero id means no hook target is held, and the facing is then left unchanged.
        if (hookTargetId != 0)
        {
            FixedTargetLeftRightTransform(hookTargetPosition);
        }

        // エフェクト実行.
        int skilllv = magicaAttackSkillLv;

        // Needs magicaAttackSkillLv of at least 1 and within dashAttackHitSkillName. The returned
        // object must carry a GoeSkill2, whose intervalTime sets how long this step lasts.
        GameObject skillobj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), dashAttackHitSkillName[skilllv - 1], GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu());
        GoeSkill2 skill = skillobj.GetComponent<GoeSkill2>();
        yield return StartCoroutine(waitTime(skill.intervalTime));
        // The hook target lock is kept through the hit's interval and released before the drop.
        unlockHookTarget();

        ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode.Down);
    }

    // 落下に移行.
    private IEnumerator startAlphonseAttackDown()
    {
        unlockHookTarget();
        EscapeCollisionInfo();
        Vector3 nowpos = myTransform.position;
        // The terrain cast starts 5 m above the current position, so ground right under the feet
        // can still be found.
        Vector3 downStartPos = nowpos + new Vector3(0, 5, 0);
        float radius = 0.5f;

        // Fallback target when nothing is hit: straight down by downMaxLength.
        Vector3 tarpos = nowpos + (Vector3.down * downMaxLength);
        // 一撃目の当たり判定がある地形を検索.
        int hitmask = 268451841;
        Vector3 hitpos;
        if (calcDownPoint(downStartPos, radius, downMaxLength, hitmask, out hitpos))
        {
            tarpos = hitpos;
        }
        // 二段目の当たり判定がある敵を検索.
        hitmask = 1073741824;
        // The enemy cast starts downEnemySearchHeight below the terrain cast's start and ends at
        // the same depth. An enemy hit replaces the target only when it is higher than the terrain
        // hit, so the drop stops on whichever surface comes first.
        if (calcDownPoint(downStartPos + (Vector3.down * downEnemySearchHeight), radius, downMaxLength - downEnemySearchHeight, hitmask, out hitpos))
        {
            if (hitpos.y > tarpos.y)
            {
                tarpos = hitpos;
            }
        }

        // x is forced to 0, which keeps the landing point on the x = 0 plane.
        tarpos.x = 0;
        float h = alphonseColliderSize * mySkillManager.GetModelScale();
        tarpos.y += h;
        // Trace: falling from y = 10 onto ground at y = 0 with model scale 1 gives a target y of
        // 0.9, a drop of 9.1 and a time of 9.1 / 30 ≈ 0.30 s. Drops shorter than 3 m use the 0.1 s
        // floor.
        float downlen = Mathf.Abs(nowpos.y - tarpos.y);
        float downtime = Mathf.Max(0.1f, downlen / downSpeed);
        startMove(nowpos, tarpos, downtime, downMoveEaseType);

        GoDirectSkill(downSkillName, true, false);

        yield return StartCoroutine(waitTime(downtime));
        setMagicaMove(true, true, true);

        // When attackCancel is set, the chain ends after landing and the second attack is skipped.
        if (attackCancel)
        {
            ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode.None);
        }
        else
        {
            ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode.SecondAttack);
        }
    }

    // 落下地点計算.
    private bool calcDownPoint(Vector3 spos, float radius, float len, int hitmask, out Vector3 hitpos)
    {
        RaycastHit hitinfo;
        // Sweeps a sphere of the given radius straight down for len metres against the hitmask
        // layers. On a miss hitpos is Vector3.zero, so callers must rely on the return value.
        if (Physics.SphereCast(spos, radius, Vector3.down, out hitinfo, len, hitmask))
        {
            hitpos = hitinfo.point;
            return true;
        }

        hitpos = Vector3.zero;
        return false;
    }

    // 二撃目の攻撃.
    private IEnumerator startAlphonseAttackSecondAttack()
    {
        // The same movement setting used by the None state is applied before the second hit.
        setMagicaMove(false, true, true);

        yield return StartCoroutine(waitHitStop());

        // The current enemy target, if any, is refreshed and faced. With no target, the second hit
        // goes off in the current facing.
        if (GetEnemyTargetID() != 0)
        {
            SetEnemyTargetData(GetEnemyTargetID());
            FixedTargetLeftRightTransform(GetEnemyTargetPoint());
        }
        int skilllv = magicaAttackSkillLv;

        // Same level-indexing rule as the first attack, using downAttackSkillName.
        GameObject skillobj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), downAttackSkillName[skilllv - 1], GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu());
        GoeSkill2 skill = skillobj.GetComponent<GoeSkill2>();

        yield return StartCoroutine(waitTime(skill.intervalTime));

        ChangeAlphonseAttackMode(BriterenAlphonseBattleController.AlphonseAttackMode.None);
    }

    private void EscapeCollisionInfo()
    {
        NorvaLixManager.Instance.EscaleColisionCharacter(this);
    }
}
