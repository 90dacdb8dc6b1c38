/*
 * Moves the parent skill manager's transform through a fall-and-slide path, dealing contact damage
 * along the way, as a FixedUpdate state machine over MovingMode. SetupElement saves the start
 * position and direction and builds the layer masks; RunElement only switches None to Down. In
 * Down, speed grows with a power of elapsed time until a raycast hits ground; that plays a shock
 * skill and switches to Quake, which waits downQuakeStopTime before FitMoving. FitMoving slides
 * along surfaces using hit normals, drops back to Down when no probe finds ground, and after
 * fitMovingTime enters Return to steer toward the start. Every movement step goes through
 * moveAndHitCheck, which sphere-casts for characters and spawns a rate-limited hit skill on each
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillSunMovingElement2")]
public class BriterenSkillSunMovingElement2 : BriterenSkillBaseElement2
{
    /** 進行方向 */
    public enum FitMoveDirection
    {
        Left,
        Right,
        Random // ランダムで決定
    }

    // 動作状態
    public enum MovingMode
    {
        None,
        Down,
        Quake,
        FitMoving,
        Return,
    }
    /** 落下時の加速度 */
    public float downMoveAccelerate = 20.0f;

    /** 落下時の加速度の累乗 */
    public float downMoveAcceleratePow = 3.0f;

    /** 落下時の時間倍率 */
    public float downMoveTimeScale = 2.0f;

    /** 着地後に停止する秒数 */
    public float downQuakeStopTime = 1.0f;

    /** 移動作動時の動く速度 */
    public float fitMoveSpeed = 30.0f;

    /** 横移動の動作にかかる秒数 */
    public float fitMovingTime = 1.0f;

    /** 進行方向 */
    public FitMoveDirection fitMoveDirection;

    /** 着地時に再生するスキル */
    public string downShockSkillAssetName;

    /** 横移動中に再生する可能性があるスキルの間隔 */
    public float fitMovingSkillIntervalTime = 0.1f;

    /** 横移動中に再生する可能性があるスキル（再生関数はgoFitMovingSkill） */
    public string fitMovingSkillAssetName;

    /** 横移動中スキルの経過時間 */
    private float fitMovingSkillTime;

    /** キャラとの当たり判定の半径 */
    public float hitRadius = 2.0f;

    /** プレイヤーに反応するかどうか（プレイヤーのレイヤーが設定されていて当たったらチェックが入っています） */
    public bool hitPlayer = true;

    /** 敵の当たり判定を含める場合 */
    public bool hitEnemy = true;

    // 一度当たったキャラは再度
    // renzokuHitIntervalTime 以内に当たらないように
    // する処理
    private Dictionary<int, float> hitDict = new Dictionary<int, float>();

    //コンボ当たりをどれくらいの間隔であたっているか
    //Playerの投擲は0.3なのでそれを標準と考え0.3とする
    public float renzokuHitIntervalTime = 0.3f;

    /** プレイヤーが当たって発動するスキル */
    public string hitAttackSkillAssetName;

    //太陽の落下するまでの時間
    private float downTime;

    //補正考慮後の移動方向
    private Vector3 moveDirection = Vector3.forward;

    //当たり判定したポリゴンの法線ベクトル方向
    private Vector3 collisionVector = Vector3.up;

    // 動作モード
    private BriterenSkillSunMovingElement2.MovingMode movingMode;

    /// <summary>
    /// Current speed: in Down it is downMoveAccelerate × downTime^downMoveAcceleratePow, and in
    /// Return it is the distance-scaled speed.
    /// </summary>
    private float nowSpeed;
    /// <summary>
    /// Set when the first landing flips the slide direction; while FitMoving, later redirections
    /// flip the new direction too, so the slide keeps to its chosen side.
    /// </summary>
    private bool reverseMove;
    /// <summary>
    /// Ground mask; SetupElement sets it to 1, so ground raycasts only hit layer 0.
    /// </summary>
    private int hitLayerMask;
    /// <summary>
    /// Character mask built in SetupElement from bit 31 (hitPlayer) and bit 30 (hitEnemy).
    /// </summary>
    private int charaLayerMask;

    /** テスト用の距離（Down終了のタイミングに利用） */
    private float testDistance = 1.0f;

    /** シーン開始時の進行方向（サイドとして使用） */
    private bool startLeftDirection;

    /** 横移動の経過時間（所定の時間が経過したらReturnモードに移行する） */
    private float fitMovingRunningTime;

    /** デフォルトの半径位置補正 = 約 太陽の中心からプレイヤーのキャラを上方向にレイキャストした時に当たらない距離 */
    public float offsetNormal = 1.0f;

    /** 戻り開始時のサイド */
    private int returnSide;

    /// <summary>
    /// Slerp fraction per fixed step in Return; 0.04 turns the direction 4% of the way toward the
    /// start position each step.
    /// </summary>
    public float returnMoveAngle = 0.04f;

    /// <summary>
    /// Return speed per unit of remaining distance, clamped to 0.1 to 100.
    /// </summary>
    public float returnMoveSpeed = 1.5f;

    /// <summary>
    /// Position saved at setup; Return steers back toward it.
    /// </summary>
    private Vector3 originPosition;

    /// <summary>
    /// moveAndHitCheck works with x zeroed and then writes this x back, so the object stays in its
    /// starting x plane.
    /// </summary>
    private float originalX;
    /// <summary>
    /// Editor only: draws a 30-unit red ray along the transform's forward direction while the
    /// object is selected.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 direction = transform.TransformDirection(
            Vector3.forward) * 30.0f;
        Gizmos.DrawRay(transform.position, direction);
    }

    // AssetBundle名取得
    public override void GetAssetBundles (ArrayList abnames)
    {
        // すべてプレハブはここに記述。モジュールだとメモリ圧迫
        // 子スキルのAssetBundle名取得
        abnames.Add(hitAttackSkillAssetName);
        // 追加スキルのAssetBundleを取らせる
        abnames.Add(fitMovingSkillAssetName);
        // All three child skill names are added even when empty.
        abnames.Add(downShockSkillAssetName);
    }
    // スキルの処理
    public override void RunElement()
    {
        // 休憩中は処理しない
        if (recoveryFlag)
        {
            return;
        }
        // Onceは処理しない
        if (onceFlag)
        {
            return;
        }
        // ムーブタイプが指定されていない場合は、Down→FitMoving
        if (movingMode == BriterenSkillSunMovingElement2.MovingMode.None)
        {
            // RunElement only starts the motion; all movement happens in FixedUpdate, and once the
            // mode has left None, later runs change nothing.
            movingMode = BriterenSkillSunMovingElement2.MovingMode.Down;
        }
    }

    // 初期化
    public override void SetupElement()
    {
        if (recoveryFlag)
        {
            return;
        }
        if (onceFlag)
        {
            return;
        }

        // Resets per-run state. moveDirection starts as this element's forward, so the first Down
        // raycast points along forward, not straight down.
        movingMode = BriterenSkillSunMovingElement2.MovingMode.None;
        moveDirection = myTransform.forward;
        reverseMove = false;
        fitMovingSkillTime = 0;
        fitMovingRunningTime = 0;
        downTime = 0;
        hitLayerMask = 1;
        // Starting speed is 20% of fitMoveSpeed. Example: 30 gives 6, and testDistance becomes
        // 0.6.
        nowSpeed = fitMoveSpeed * 0.2f;
        testDistance = nowSpeed * 0.1f;

        // 上から落とす場合は初期位置を保存
        this.originPosition = this.myTransform.position;
        this.originalX = this.originPosition.x;

        // ヒットレイヤー設定
        if (hitPlayer)
        {
            charaLayerMask |= (1 << 31);
        }
        if (hitEnemy)
        {
            charaLayerMask |= (1 << 30);
        }
        // 左向きに進行している場合はフラグをtrue
        this.startLeftDirection = (this.moveDirection.z < 0.0f);
    }

    // スキルの停止
    public override void StopElement()
    {
        movingMode = BriterenSkillSunMovingElement2.MovingMode.None;

    }

    // スキルの終了
    public override void EndElement()
    {
        movingMode = BriterenSkillSunMovingElement2.MovingMode.None;
    }
    void FixedUpdate()
    {
        if (recoveryFlag)
        {
            return;
        }

        // An ended element stops moving on this step.
        if (GetEndFlag() == true)
        {
            movingMode = BriterenSkillSunMovingElement2.MovingMode.None;
        }

        switch (movingMode)
        {
            case BriterenSkillSunMovingElement2.MovingMode.None:
                // 何もしない
                break;
            case BriterenSkillSunMovingElement2.MovingMode.Down:
            case BriterenSkillSunMovingElement2.MovingMode.FitMoving:
            case BriterenSkillSunMovingElement2.MovingMode.Return:
                if (parentSkillManagerScr)
                {
                    // Down, FitMoving and Return freeze during hit stop, while Quake's timer keeps
                    // counting.
                    if(parentSkillManagerScr.IsHitStop())
                    {
                        return;
                    }
                    Transform t = parentSkillManagerScr.GetTransform();
                    if (t)
                    {
                        if (movingMode == BriterenSkillSunMovingElement2.MovingMode.Down)
                        {
                            downMove(t);
                        }
                        else if (movingMode == BriterenSkillSunMovingElement2.MovingMode.FitMoving)
                        {
                            fitMove(t);
                        }
                        else if (movingMode == BriterenSkillSunMovingElement2.MovingMode.Return)
                        {
                            returnMove(t);
                        }
                    }
                }
                break;
            case BriterenSkillSunMovingElement2.MovingMode.Quake:
                quakeWait();
                break;
        }
    }

    // Downの時の移動
    private void downMove(Transform t)
    {
        // Speed uses downTime before it advances. Example with defaults (20, power 3, scale 2) and
        // a 0.02 s step: downTime goes 0, 0.04, 0.08, so speed goes 0, then 0.00128, then 0.01024,
        // and ground is only tested from the third step.
        nowSpeed
            = this.downMoveAccelerate * Mathf.Pow(this.downTime, downMoveAcceleratePow);
        downTime += Time.fixedDeltaTime * downMoveTimeScale;

        Vector3 pos = t.position;
        // All position work happens in the y-z plane with x fixed at 0.
        pos.x = 0.0f;

        float stepMove = nowSpeed * Time.fixedDeltaTime;
        testDistance = nowSpeed * 0.1f;

        // 当たったらQuakeに切り替え
        Vector3 newpos;
        // 地面と当たり判定を取る
        RaycastHit hit;
        // The ray reaches one step plus offsetNormal, so ground is found before the object would
        // pass into it.
        if (nowSpeed > 0.01f
            && Physics.Raycast(pos, moveDirection, out hit,
                                nowSpeed * Time.fixedDeltaTime + this.offsetNormal,
                                hitLayerMask))
        {
            // Lands offsetNormal away from the hit along its normal, then turns moveDirection
            // along the surface.
            newpos = hit.point;
            // 法線に押し戻し
            newpos += hit.normal * this.offsetNormal;

            // 法線から移動方向を算出
            calcMoveDirection(ref hit);

            // 地震再生
            if (string.IsNullOrEmpty(downShockSkillAssetName) == false)
            {
                parentSkillManagerScr.ExecParallelAssetPoolSkill(this.downShockSkillAssetName);
            }

            // MoveをQuakeに変更
            this.downTime = 0.0f;
            movingMode = BriterenSkillSunMovingElement2.MovingMode.Quake;

            // Entering Quake restarts downTime, which quakeWait reuses as its timer, and presets
            // the fit-move speed and timers.
            nowSpeed = this.fitMoveSpeed;
            // テスト判定用の差分情報を減らして終端判定を取る
            testDistance = nowSpeed * 0.1f;

            // 最初の処理用に０入れておく
            fitMovingSkillTime = 0.0f;
            // 何秒間動くかのタイマー
            fitMovingRunningTime = 0.0f;
        }
        else
        {
            newpos = pos + moveDirection * stepMove;
        }
        moveAndHitCheck(t, newpos);
    }

    private void quakeWait()
    {
        // Counts time since landing; at downQuakeStopTime (1 s by default) the slide starts.
        this.downTime += Time.fixedDeltaTime;
        if (this.downTime >= this.downQuakeStopTime)
            this.movingMode = BriterenSkillSunMovingElement2.MovingMode.FitMoving;
    }

    /// <summary>
    /// Derives the slide direction as right × normal in the y-z plane. Example: a flat floor with
    /// normal (0,1,0) gives (0,0,1), along +z; on landing, Left, or Random on a roll of 1, flips it
    /// to -z.
    /// </summary>
    private void calcMoveDirection(ref RaycastHit hitInfo)
    {
        // 法線
        Vector3 nomal = hitInfo.normal;
        // x座標は0
        nomal.x = 0.0f;
        // 正規化する
        nomal.Normalize();

        //デバッグ用移動方向保存
        Vector3 oldMoveDirection = moveDirection;

        // プレイヤーの移動方向（上下補正+法線）
        // va = 法線とX(1,0,0)の外積
        moveDirection = Vector3.Cross(Vector3.right, nomal);
        moveDirection.Normalize();

        // 太陽が落下中（の処理）
        if (movingMode == BriterenSkillSunMovingElement2.MovingMode.Down)
        {
            // リバース移動は初期化
            reverseMove = false;

            // 左移動・右移動・（ランダムでランダムの場合）
            // 当たった後に反対方向に動かす
            if ((fitMoveDirection == FitMoveDirection.Left)
                || ((fitMoveDirection == FitMoveDirection.Random)
                    && (Random.Range(0, 2) == 1)))
            {
                moveDirection = -moveDirection;
                // リバース移動開始
                reverseMove = true;
            }
        }
        else if (movingMode == BriterenSkillSunMovingElement2.MovingMode.FitMoving)
        {
            if (reverseMove)
            {
                moveDirection = -moveDirection;
            }
        }
        // 法線ベクトル保存
        collisionVector = nomal;
    }

    private void fitMove(Transform t)
    {
        Vector3 pos = t.position;
        pos.x = 0.0f;

        // FitMoving steps by fitMoveSpeed, not nowSpeed.
        float stepMove = fitMoveSpeed * Time.fixedDeltaTime;

        Vector3 newpos = pos + moveDirection * stepMove;
        newpos.x = 0.0f;

        // 所定の時間が経過したら戻る
        if (this.fitMovingTime > 0.01f)
        {
            this.fitMovingRunningTime += Time.fixedDeltaTime;
            if (this.fitMovingRunningTime >= this.fitMovingTime)
            {
                // timeに戻る。
                this.movingMode = BriterenSkillSunMovingElement2.MovingMode.Return;
                // returnSide records the sign from side() at the moment Return starts.
                var ss = this.side(this.moveDirection, this.originPosition);
                this.returnSide = ss;
                return;
            }
        }
        // 移動線上にポリゴン（ｘ）から法線方向に発射
        RaycastHit hit;
        if (Physics.Raycast(pos, moveDirection, out hit,
                            stepMove + this.offsetNormal, hitLayerMask))
        {

            // 法線と進行方向が離れていたら
            float dot = Vector3.Dot(this.moveDirection, hit.normal);
            // Only a surface facing against the motion (dot below -0.008) redirects the slide
            // here; glancing hits fall through to the probe fan.
            if (dot < -0.008f)
            {
                newpos = hit.point;
                // 法線に押し戻し
                newpos += hit.normal * offsetNormal;

                // 法線から進行方向を算出
                calcMoveDirection(ref hit);
                moveAndHitCheck(t, newpos);
                return;
            }
        }

        // 当たり判定を７方向で取って行く
        if (false == hitCheck(ref newpos, 0.0f)
           && false == hitCheck(ref newpos, 28.0f)
           && false == hitCheck(ref newpos, 56.0f)
           && false == hitCheck(ref newpos, 85.0f)
           && false == hitCheck(ref newpos, -28.0f)
           && false == hitCheck(ref newpos, -56.0f)
           && false == hitCheck(ref newpos, -85.0f))
        {
            // 当たっていない場合はDownに変更
            this.movingMode = BriterenSkillSunMovingElement2.MovingMode.Down;
            this.moveDirection = Vector3.down;
            this.downTime = 0.0f;
        }

        moveAndHitCheck(t, newpos);

        // The interval skill fires only while still sliding, not on a step that switched to Down.
        if (movingMode == BriterenSkillSunMovingElement2.MovingMode.FitMoving)
        {
            fitMovingSkillTime += Time.fixedDeltaTime;
            if (fitMovingSkillTime >= fitMovingSkillIntervalTime)
            {
                goFitMovingSkill();
                fitMovingSkillTime = 0.0f;
            }
        }
    }

    private void returnMove(Transform t)
    {
        Vector3 nowPos = t.position;
        Vector3 v = originPosition - nowPos;
        // Within 0.01 of the start nothing moves, and the mode stays Return.
        float r = v.magnitude;
        if (r < 0.01f)
        {
            return;
        }

        // Example: 10 units away at rate 1.5 gives 15 per second; very close positions still move
        // at 0.1, and far ones cap at 100.
        nowSpeed = r * returnMoveSpeed;
        nowSpeed = Mathf.Clamp( nowSpeed, 0.1f, 100.0f);
        moveDirection = Vector3.Slerp(moveDirection, v, returnMoveAngle);
        moveDirection.Normalize();

        float stepMove = nowSpeed * Time.fixedDeltaTime;

        Vector3 newpos = nowPos + moveDirection * stepMove;
        // Return keeps the original x, and moveAndHitCheck restores it as well.
        newpos.x = this.originPosition.x;

        moveAndHitCheck(t, newpos);
    }

    private int side(Vector3 vec, Vector3 pos)
    {
        // Returns 1, -1 or 0 by the sign of this sum of products.
        float a = pos.z * vec.y + vec.z * pos.y;
        if (a > 0.0f) return 1;
        if (a < 0.0f) return -1;
        return 0;

    }

    /** 当たり判定を取る */
    private bool hitCheck(ref Vector3 newpos, float angle)
    {
        // Probes are skipped when testDistance is under 0.1; with the default fitMoveSpeed of 30,
        // testDistance is 3 after landing.
        if (testDistance < 0.1f)
        {
            return false;
        }

        // 法線ベクトルのangle方向ベクトル,Start
        Quaternion q = Quaternion.AngleAxis(angle, Vector3.right);
        // Rotates the stored normal by the angle about x, starts 0.2 out along it, and casts back
        // toward the surface.
        Vector3 ang = q * collisionVector;

        Vector3 p = newpos + ang * 0.2f;

        // ベクトルと反対方向にレイを飛ばす
        RaycastHit info;
        if (Physics.Raycast(p, -ang, out info,
                            testDistance + this.offsetNormal, hitLayerMask))
        {
            newpos = info.point;
            newpos = newpos + info.normal * offsetNormal;

            // 当たったら
            calcMoveDirection(ref info);

            return true;
        }
        return false;
    }

    /** 移動処理（横移動限定）＋物体にぶつかって判定 */
    private void moveAndHitCheck(Transform t, Vector3 newpos)
    {
        // The hit test sweeps from the current to the new position with x zeroed; the final
        // position gets originalX back.
        newpos.x = 0.0f;
        Vector3 posBase = t.position;
        posBase.x = 0.0f;

        Vector3 v = newpos - posBase;
        float magnitude = v.magnitude;
        v.Normalize();

        // 当たり判定
        if (isAttack())
        {

            // 攻撃判定をして当たったらコールバック
            RaycastHit[] hits
                = Physics.SphereCastAll(posBase, hitRadius, v, magnitude,
                                         charaLayerMask, QueryTriggerInteraction.Ignore);
            if (hits != null)
            {
                if (parentSkillManagerScr)
                {
                    // 親の攻撃力
                    NorvaLixController2 battleControllerScr
                        = parentSkillManagerScr.GetBattleController();
                    if (battleControllerScr)
                    {
                        float attackPower = battleControllerScr.GetAtkPower();
                        // 攻撃判定成立
                        foreach (var hit in hits)
                        {

                            if (hit.rigidbody)
                            {
                                int instanceId
                                    = hit.rigidbody.gameObject.GetInstanceID();
                                // プレイヤーまたは敵が再度ヒットする時間を超えてないか
                                if (hitDict.ContainsKey(instanceId)
                                    && Time.time < hitDict[instanceId])
                                {
                                    continue;
                                }
                                // プレイヤーまたは敵の場合バトルコントローラを取得して比較
                                NorvaLixController2 ownerBattleControllerScr
                                    = GoeSkillPoolManager.Instance.GetBattleController(
                                        instanceId);
                                if (ownerBattleControllerScr)
                                {
                                    // 最終アタック時刻を保存
                                    hitDict[instanceId]
                                        = Time.time + renzokuHitIntervalTime;

                                    // プレイヤーのスキルが再生されていなければ
                                    if (!onceFlag
                                        && string.IsNullOrEmpty(
                                            hitAttackSkillAssetName) == false)
                                    {
                                        // この関数内で子スキルを発事（spherecastでヒットして
                                        // 動いた分、イベントが止まらないので必要） 
                                        parentSkill.ownerDestroyAtTheEnd = false;
                                        GameObject childSkill
                                            = parentSkillManagerScr. ExecParallelAssetPoolSkill(
                                                GetTopOwnerID(),
                                                parentSkillManagerScr.GetID(),
                                                hitAttackSkillAssetName, attackPower,
                                                battleControllerScr.GetAtkAttribute(),
                                                battleControllerScr.GetAtkCriticalPower(),
                                                battleControllerScr.GetAtkHitRitu(), 0);
                                        // A sphere already overlapping at the start reports
                                        // distance 0 and point zero, so the body's own position is
                                        // used instead.
                                        Vector3 attackPos = (hit.distance == 0.0f && hit.point == Vector3.zero)
                                            ? hit.rigidbody.transform.position : hit.point;
                                        attackPos.x = 0.0f;
                                        childSkill.transform.position = attackPos;
                                    }
                                    continue;
                                }
                            }
                        } // end foreach
                    }
                }
            }
        }
        newpos.x = this.originalX;
        t.position = newpos;
    }

    private void goFitMovingSkill()
    {
        // Plays the interval skill through the parent manager.
        if (parentSkillManagerScr && !string.IsNullOrEmpty(this.fitMovingSkillAssetName))
        {
            Vector3 skillPos = parentSkillManagerScr.GetTransform().position;
            parentSkillManagerScr.ExecParallelAssetPoolSkill(this.fitMovingSkillAssetName);
        }
    }

    /// <summary>
    /// Down, Quake and FitMoving enable character hits; Return does not, so the trip back deals no
    /// damage.
    /// </summary>
    private bool isAttack()
    {
        switch (movingMode)
        {
            case BriterenSkillSunMovingElement2.MovingMode.Down:
            case BriterenSkillSunMovingElement2.MovingMode.Quake:
            case BriterenSkillSunMovingElement2.MovingMode.FitMoving:
                return true;
            default:
                return false;
        }
    }
}
