/*
 * A player unit whose skills fade it out, teleport it in front of the nearest live target, and
 * dash it back and forth along a line from that target to the farthest one before it fades back to
 * where it started. GoTapSkill and GoNormalSkill both call StartSkill after their base calls.
 * StartSkill sets skillRunning, turns off hit detection and the out-of-field check, adds the
 * reflect-damage immunity feature, and starts the StartSkillMove coroutine by name. EndSkill
 * undoes each of these. The death, retry, continue and destroy callbacks all go through StopSkill,
 * which halts the named coroutines and the tween before calling EndSkill. Dash movement runs
 * through GoeITweenSystem, and the two callbacks near the end of the class forward its progress
 * values into it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アサシン娘用の個別クラス
/// </summary>
public class GoeAssassinGirlsPlayerBattleController : GoeGirlsPlayerBattleController
{
        /// <summary>
        /// 専用処理：ワープ移動時間
        /// </summary>
        [SerializeField]
        [Header("娘メンバー＠仕事人用設定")]
        float warpMoveTime = 0.3f;

        /// <summary>
        /// 専用処理：ワープ移動終了待機時間
        /// </summary>
        [SerializeField]
        float warpEndWaitTime = 0.6f;

        /// <summary>
        /// 専用処理：攻撃移動時間
        /// </summary>
        [SerializeField]
        float attackMoveTime = 0.1f;

        /// <summary>
        /// 専用処理：折り返し待機時間
        /// </summary>
        [SerializeField]
        float returnWaitTime = 0.1f;

        /// <summary>
        /// 専用処理：移動時のスタート地点からの開始距離
        /// </summary>
        [SerializeField]
        float startDistance = 5;

        /// <summary>
        /// 専用処理：移動時のターゲット地点からの開始距離
        /// </summary>
        [SerializeField]
        float endDistance = 5;

        /// <summary>
        /// 攻撃移動時のイージングタイプ
        /// </summary>
        [SerializeField]
        iTween.EaseType attackEase = iTween.EaseType.linear;

        /// <summary>
        /// 単体化時の追加回数
        /// </summary>
        [SerializeField]
        int[] extraAtkCounts = new int[5] { 1, 1, 2, 2, 3 };

        /// <summary>
        /// 攻撃移動のスキル名
        /// </summary>
        [SerializeField]
        string[] attackMoveSkillNames = new string[5];

        /// <summary>
        /// ワープで戻る時のスキル名
        /// </summary>
        [SerializeField]
        string warpReturnSkillName;

        /// <summary>
        /// 攻撃開始時のアタック対象手前位置
        /// </summary>
        private Vector3 nearTarget = Vector3.zero;

        /// <summary>
        /// 攻撃開始時のアタック対象奥位置
        /// </summary>
        private Vector3 farTarget = Vector3.zero;

        /// <summary>
        /// 攻撃開始時の自分の向き先位置
        /// </summary>
        private Vector3 startDir = Vector3.zero;

        /// <summary>
        /// ITweenのシステム
        /// </summary>
        GoeITweenSystem tweenSys = new GoeITweenSystem();

        /// <summary>
        /// 1体を複数回攻撃する条件を達成しているかどうか
        /// </summary>
        private bool isSingleAttack = false;

        /// <summary>
        /// スキル進行中か
        /// </summary>
        private bool skillRunning = false;

        /// <summary>
        /// アセット名リストを取得する
        /// </summary>
        /// <param name="abnames"> アセット名リスト </param>
        protected override void getAssetBundleNames(ArrayList abnames)
        {
                // The base names come first. Then the warp-return skill and every attack-move
                // skill are added, so each skill StartSkillMove can fire is listed.
                base.getAssetBundleNames(abnames);

                // スキル
                abnames.Add(warpReturnSkillName);
                // attackMoveSkillNames is indexed by the skill index passed to StartSkill, as is
                // extraAtkCounts. Both arrays need an entry for every index a skill can pass.
                for (int i = 0; i < attackMoveSkillNames.Length; i++)
                {
                        abnames.Add(attackMoveSkillNames[i]);
                }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Start()
        {
                base.Start();

                // Binds the tween system to this component. tweenSys.Start in StartSkillMove
                // depends on this having run.
                tweenSys.Initialize(this);
        }


        /// <summary>
        /// スキル間隔を実働しているかどうか
        /// </summary>
        /// <returns> スキル間隔ならTrue </returns>
        public override bool IsSkillInterval()
        {
                // While the dash sequence is running, this reports an interval no matter what the
                // base class would say.
                if (skillRunning)
                {
                        return true;
                }

                return base.IsSkillInterval();
        }


        /// <summary>
        /// スキル間隔を実働しているかどうか
        /// </summary>
        /// <returns> スキル間隔ならTrue </returns>
        protected override bool IsTapSkillInterval()
        {
                // This check matches IsSkillInterval, so tap skills also report an interval until
                // EndSkill clears skillRunning.
                if (skillRunning)
                {
                        return true;
                }

                return base.IsTapSkillInterval();
        }

        /// <summary>
        /// タップスキルを起動する
        /// </summary>
        /// <param name="index"> タップスキルのインデックス </param>
        public override void GoTapSkill(int index)
        {
                // オリジンの処理
                base.GoTapSkill(index);

                // 処理開始
                StartSkill(index);
        }


        /// <summary>
        /// 通常スキルを起動する、スキルをキューから削除する
        /// </summary>
        /// <param name="index"> 通常スキルのインデックス </param>
        /// <param name="isMain"> メインスキルならＴｒｕｅ、サブスキルならＦａｌｓｅ </param>
        public override void GoNormalSkill(int index, bool isMain)
        {
                // オリジンの処理
                base.GoNormalSkill(index, isMain);

                // 処理開始
                StartSkill(index);
        }

        /// <summary>
        /// 攻撃処理を開始する
        /// </summary>
        /// <param name="index"> 攻撃パターンインデックス</param>
        private void StartSkill(int index)
        {
                // The flag is set before the coroutine starts, so both interval checks report busy
                // from the first frame. The coroutine is started by its string name because
                // StopSkill stops it with StopCoroutine by that same name.
                skillRunning = true;

                // 初期化
                ReadyForSkill();

                // 攻撃スキル待機コルーチン
                StartCoroutine("StartSkillMove", index);
        }

        /// <summary>
        /// 攻撃時の基本値を獲得する
        /// </summary>
        private void ReadyForSkill()
        {
                // The target points start at zero on every skill. If GetAttackLine finds no
                // running target, they stay at Vector3.zero.
                nearTarget = Vector3.zero;
                farTarget = Vector3.zero;
                // isSingleAttack is only ever set to true in GetAttackLine. Clearing it here stops
                // a previous skill's single-target result from adding extra passes.
                isSingleAttack = false;

                // 当たり判定を無効
                SetColliderHit(false);

                // 場外判定を無効化
                disableOutCheck = true;

                // 特性付与
                AddFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
        }

        /// <summary>
        /// 攻撃時の待機処理
        /// </summary>
        /// <param name="index"> 攻撃パターンインデックス</param>
        private IEnumerator StartSkillMove(int index)
        {
                // 基本座標の計算
                Vector3 startPosistion = myTransform.position;
                // startDir is a point one direction step ahead of the starting position.
                // GoWarpReturn turns the unit toward it, so the unit ends up facing its original
                // way.
                startDir = myTransform.position + GetDirection();
                // The bool result is ignored. The fields nearTarget and farTarget are written only
                // through these ref parameters, because GetAttackLine declares locals with the
                // same names.
                GetAttackLine(ref nearTarget, ref farTarget);

                //１．敵に近付く
                yield return StartCoroutine("GoWarpMove", nearTarget);

                // 攻撃回数の決定
                int attackTimes = index + 1;
                // The pass count is index + 1. For example, index 2 gives 3 passes. With a single
                // target, extraAtkCounts[2] (2 by default) is added, giving 5.
                if (isSingleAttack)
                {
                        attackTimes += extraAtkCounts[index];
                }
                // GetSortedTargetList targets coins when no enemy is alive, and in that case a
                // single pass is always used.
                if (NorvaLixManager.Instance.CheckAliveEnemyCount() == 0)
                {
                        attackTimes = 1;    //敵がいない時は1回に固定
                }

                //２．敵に近接攻撃
                for (int i = 0; i < attackTimes; ++i)
                {
                        // Every pass ends at nearTarget. So each pass after the first turns back
                        // toward farTarget and waits returnWaitTime before dashing again.
                        if (i > 0)
                        {
                                // 奥に戻る
                                FixedTargetLeftRightTransform(farTarget);
                                AdjustBodyPositionX();

                                // 戻り待ち
                                yield return StartCoroutine(WaitTime(returnWaitTime));
                        }

                        // 移動
                        SetDir(farTarget);
                        // Each leg tweens to its end point over attackMoveTime using attackEase.
                        tweenSys.Start(farTarget, attackMoveTime, attackEase);
                        // The same attack-move skill fires on both the outward and the return leg,
                        // so each pass triggers it twice.
                        GoDirectSkill(attackMoveSkillNames[index], true, false);
                        //現在地から向かう位置を向く
                        AdjustBodyPositionX();

                        // 攻撃
                        StartCoroutine("UpdateCheckSearchGimmick", attackMoveTime);

                        // 遅延
                        yield return StartCoroutine(WaitTime(attackMoveTime));

                        // 手前に戻る
                        FixedTargetLeftRightTransform(nearTarget);
                        // The unit turns toward nearTarget before the return leg, in the same way
                        // it turns toward farTarget before the outward leg.
                        AdjustBodyPositionX();

                        // 戻り待ち
                        yield return StartCoroutine(WaitTime(returnWaitTime));

                        // 移動
                        SetDir(nearTarget);
                        // The return leg mirrors the outward leg: same duration and easing, and
                        // the search-gimmick scan starts without a yield so it runs alongside the
                        // wait.
                        tweenSys.Start(nearTarget, attackMoveTime, attackEase);
                        GoDirectSkill(attackMoveSkillNames[index], true, false);

                        // 攻撃
                        StartCoroutine("UpdateCheckSearchGimmick", attackMoveTime);

                        // 遅延
                        yield return StartCoroutine(WaitTime(attackMoveTime));

                        // 敵がいなくなったら連続攻撃中止
                        if (NorvaLixManager.Instance.CheckAliveEnemyCount() == 0)
                        {
                                // The check only runs after a full out-and-back pass, so the loop
                                // always exits with the unit at nearTarget.
                                break;
                        }
                }

                //３．元の位置に戻る
                ResetBodyPositionX();
                // The unit returns to the position captured before the first warp, not to wherever
                // the dashes left it.
                yield return StartCoroutine("GoWarpReturn", startPosistion);

                //４．攻撃終了
                EndSkill();
        }

        /// <summary>
        /// サーチギミック取得を更新する
        /// </summary>
        /// <param name="keepTime"> 更新処理の持続時間(秒) </param>
        private IEnumerator UpdateCheckSearchGimmick(float keepTime)
        {
                // The loop checks, frame by frame, the segment the unit has moved along. prePos
                // holds the end of the last segment checked.
                float cTime = 0.0f;
                Vector3 prePos = myTransform.position;
                while (cTime < keepTime)
                {
                        // リトライされていたら処理を抜ける
                        if(IsBattle()==false)
                        {
                                // If the battle is no longer running (the existing comment notes a
                                // retry), the scan stops early.
                                break;
                        }
                        // The yield comes before the check, so the first segment covers the first
                        // frame of movement after the tween starts.
                        yield return new WaitForEndOfFrame();
                        // ヒットストップ中は移動扱いにしない
                        if(mySkillManager.IsHitStop())
                        {
                                // Hit-stop frames advance neither prePos nor cTime. The next
                                // segment then spans the whole stop, and the scan lasts longer in
                                // real time.
                                continue;
                        }
                        CheckSearchGimmick(prePos, myTransform.position, true);
                        prePos = myTransform.position;
                        cTime += Time.deltaTime;
                }
        }

        /// <summary>
        /// 指定位置へワープ移動する
        /// </summary>
        /// <param name="movePos"> 移動先座標 </param>
        private IEnumerator GoWarpMove(Vector3 movePos)
        {
                // 処理
                SetAlphaAnimation(0.0f, warpMoveTime * 0.5f, false);

                // 遅延
                yield return StartCoroutine(WaitTime(warpMoveTime));

                // 処理
                SetAlphaAnimation(1.0f, warpMoveTime * 0.5f, false);
                // Fade-out uses half of warpMoveTime and the wait uses the full time, so the unit
                // stays invisible for the second half before it moves. With the defaults: 0.15 s
                // fade-out, invisible until 0.3 s, then a 0.15 s fade-in inside a 0.6 s wait, 0.9
                // s in all.
                myTransform.position = movePos;
                // The unit faces the farTarget field because the first dash heads there.
                FixedTargetLeftRightTransform(farTarget);
                AdjustBodyPositionX();

                // 遅延
                yield return StartCoroutine(WaitTime(warpEndWaitTime));
        }

        /// <summary>
        /// 元の位置へワープで戻る
        /// </summary>
        /// <param name="movePos"> 戻り先座標 </param>
        private IEnumerator GoWarpReturn(Vector3 movePos)
        {
                // 処理
                SetAlphaAnimation(0.0f, warpMoveTime * 0.5f, false);
                // The warp-return skill fires as the fade-out begins, not when the unit arrives.
                GoDirectSkill(warpReturnSkillName, true, false);

                // 遅延
                yield return StartCoroutine(WaitTime(warpMoveTime));

                // 処理
                SetAlphaAnimation(1.0f, warpMoveTime * 0.5f, false);
                myTransform.position = movePos;
                // The unit turns toward startDir to restore the facing it had when the skill
                // began. ResetBodyPositionX has already been called before this coroutine starts.
                FixedTargetLeftRightTransform(startDir);

                // 遅延
                yield return StartCoroutine(WaitTime(warpEndWaitTime));
        }

        /// <summary>
        /// 攻撃優先度に基づく攻撃ラインを決定する
        /// </summary>
        /// <param name="startPos"> 攻撃開始座標 </param>
        /// <param name="endPos"> 攻撃終了座標 </param>
        /// <returns> True </returns>
        private bool GetAttackLine(ref Vector3 startPos, ref Vector3 endPos)
        {
                // 座標を決定する敵リストの取得
                List<NorvaLixController2> units = GetSortedTargetList();
                // A null list returns false and leaves both ref parameters unchanged.
                if (units == null)
                {
                        return false;
                }


                // 座標決定
                NorvaLixController2 nearTarget = null;
                // The list is sorted nearest-first, so the first non-null running unit is the
                // nearest one.
                for (int i = 0; i < units.Count; ++i)
                {
                        NorvaLixController2 unit = units[i];
                        if (unit == null)
                        {
                                continue;
                        }

                        // 戦闘中のユニット以外は除外
                        if (unit.IsRunning() == false)
                        {
                                continue;
                        }

                        // 近い方のターゲットを採用する
                        nearTarget = unit;
                        break;
                }

                NorvaLixController2 farTarget = null;
                // Scanning from the end of the same sorted list finds the farthest non-null
                // running unit.
                for (int i = 0; i < units.Count; ++i)
                {
                        NorvaLixController2 unit = units[units.Count - 1 - i];
                        if (unit == null)
                        {
                                continue;
                        }

                        // 戦闘中のユニット以外は除外
                        if (unit.IsRunning() == false)
                        {
                                continue;
                        }

                        // 遠い方のターゲットを採用する
                        farTarget = unit;
                        break;
                }

                // Both scans use the same filter, so if either finds a unit, the other does too.
                // This check therefore only fails when no running unit exists.
                if (nearTarget == null || farTarget == null)
                {
                        return false;
                }

                // ターゲットが一匹なら攻撃を複数回する
                if (nearTarget.GetID() == farTarget.GetID())
                {
                        isSingleAttack = true;
                }

                // 近い方の攻撃座標
                startPos = nearTarget.GetTargetPoint();
                // When the enemy allows weak-point targeting and has an avatar, the aim moves to
                // the weak point nearest this unit. Otherwise the target point is used.
                // TargetComparer uses the same rule.
                if (IsInvalidWeakPointEnemy(nearTarget) == false
                        && nearTarget.myAvatar != null)
                {
                        BriterenAvatarWeakPoint wp = nearTarget.myAvatar.GetNearWeakPoint(myTransform.position);
                        if (wp != null)
                        {
                                startPos = wp.myTransform.position;
                        }
                }
                // 遠い方の攻撃座標
                endPos = farTarget.GetTargetPoint();
                // The far end follows the same weak-point rule, measured from this unit's
                // position, not from the near target.
                if (IsInvalidWeakPointEnemy(farTarget) == false
                        && farTarget.myAvatar != null)
                {
                        BriterenAvatarWeakPoint wp = farTarget.myAvatar.GetNearWeakPoint(myTransform.position);
                        if (wp != null)
                        {
                                endPos = wp.myTransform.position;
                        }
                }


                // 攻撃向きを考慮して補正する
                Vector3 centerDir = Vector3.zero;
                // With one target, both end points are computed the same way and coincide, so
                // endPos - startPos would be zero. The direction is taken from the unit itself
                // instead.
                if(isSingleAttack)
                {
                        centerDir = (endPos - myTransform.position).normalized;
                }
                else
                {
                        centerDir = (endPos - startPos).normalized;
                }
                // The near point is pulled back by startDistance along the line, and the far point
                // is pushed past the target by endDistance. For example, a start of (0,0,10) and
                // an end of (0,0,20) with the defaults of 5 become (0,0,5) and (0,0,25).
                startPos = startPos + (centerDir * startDistance * -1);
                endPos = endPos + (centerDir * endDistance);

                // x is zeroed after the offsets are applied, so both end points, and the dashes
                // between them, lie in the x = 0 plane.
                startPos.x = 0;
                endPos.x = 0;
                return true;
        }

        /// <summary>
        /// 敵を優先度順に整列したリストを取得する
        /// </summary>
        /// <returns> 敵リスト </returns>
        private List<NorvaLixController2> GetSortedTargetList()
        {
                // Coins become the targets only when CheckAliveEnemyCount reports zero. Otherwise
                // enemies are used. Both lists are copied into a new List before sorting.
                List<NorvaLixController2> units;

                // 攻撃対象をコインと敵で変更する
                if (NorvaLixManager.Instance.CheckAliveEnemyCount() == 0)
                {
                        // 敵がいない時はコインを対象にする
                        units = new List<NorvaLixController2>(NorvaLixManager.Instance.coinUnits.ToArray(typeof(NorvaLixController2)) as NorvaLixController2[]);
                }
                else
                {
                        // 敵が残っている時
                        units = new List<NorvaLixController2>(NorvaLixManager.Instance.enemyUnits.ToArray(typeof(NorvaLixController2)) as NorvaLixController2[]);
                }

                // リストが取得できなかった場合
                if (units == null)
                {
                        // A null result makes GetAttackLine return false.
                        return null;
                }

                // 位置ベースで並べ替える
                units.Sort(TargetComparer);

                // The list is ordered nearest-first by TargetComparer, with null entries last.
                return units;
        }

        /// <summary>
        /// 攻撃終了処理
        /// </summary>
        private void EndSkill()
        {
                // Clearing skillRunning lets both interval checks fall back to the base class
                // again.
                skillRunning = false;

                // 変数初期化
                nearTarget = Vector3.zero;
                farTarget = Vector3.zero;
                isSingleAttack = false;

                // Hit detection comes back only if the unit is still running, so a unit stopped by
                // SetDeadMode keeps it off.
                if (IsRunning())
                {
                        // 当たり判定を有効
                        SetColliderHit(true);
                }

                // 場外判定を有効化
                disableOutCheck = false;

                // 特性解除
                DeleteInvalidReflectDamageFeature();
        }

        /// <summary>
        /// 反撃無効化特性を解除する
        /// </summary>
        private void DeleteInvalidReflectDamageFeature()
        {
                //ドレス効果“反撃無効”が無い場合は特性を解除する
                if (GoeDynamicStatusManager.Instance.BattleData == null || GoeDynamicStatusManager.Instance.BattleData.ExistSpecialStageDressBuff(GoeSpecialStageDressBuff.Types.InvalidReflectDamage) == false)
                {
                        // The feature is removed only when no battle data exists or the stage
                        // dress buff does not itself grant reflect-damage immunity. With that buff
                        // present, the unit keeps the feature after the skill.
                        DeleteFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
                }
        }

        /// <summary>
        /// 停止処理（リトライ・コンティニュー用）
        /// </summary>
        private void StopSkill()
        {
                // Stopping by name only affects coroutines that were started by name. The WaitTime
                // coroutines, which are started with an IEnumerator, end along with their parents.
                // StopSkill also runs when no skill is active, and then it simply resets state.
                StopCoroutine("GoWarpMove");
                StopCoroutine("StartSkillMove");
                StopCoroutine("GoWarpReturn");
                StopCoroutine("UpdateCheckSearchGimmick");

                // A duration of 0 makes the unit fully visible at once, even if it was stopped
                // mid-warp.
                SetAlphaAnimation(1.0f, 0.0f, false);

                // The tween is halted so no further position updates arrive after the skill is cut
                // off.
                tweenSys.Stop();

                ResetBodyPositionX();
                // EndSkill restores the out-of-field check and the reflect feature state. Hit
                // detection is restored only if IsRunning still holds.
                EndSkill();
        }



        #region User callback

        /// <summary>
        /// HPが０になった時に呼び出される
        /// </summary>
        public override void SetDeadMode()
        {
                // The base death handling runs first, then any dash in progress is cancelled.
                base.SetDeadMode();
                StopSkill();
        }

        /// <summary>
        /// リトライ時の処理
        /// </summary>
        public override void NotifyBattleRetry()
        {
                // Cancelling on retry keeps a half-finished warp or dash from carrying into the
                // restarted battle.
                base.NotifyBattleRetry();
                StopSkill();
        }

        /// <summary>
        ///  コンティニュー時の処理
        /// </summary>
        public override void NotifyBattleContinue(bool powerUpFlag)
        {
                // A continue also cancels the skill after the base continue handling has run.
                base.NotifyBattleContinue(powerUpFlag);
                StopSkill();
        }

        /// <summary>
        /// 戦場から消えた時に呼び出される
        /// </summary>
        public override void NotifyBattleDestroy()
        {
                // Cancelling here keeps the coroutines and the tween from touching the unit after
                // it leaves the field.
                base.NotifyBattleDestroy();
                StopSkill();
        }

        // 移動中の処理
        void OnUpdatePositionByITweenSystem(float value)
        {
                // This forwards the tween's position progress value to tweenSys, which moves the
                // unit during each dash.
                tweenSys.UpdatePosition(value);
        }

        // 位置調整の値を渡す
        void OnUpdateHeightByITweenSystem(float value)
        {
                // This forwards the tween's height value to tweenSys in the same way.
                tweenSys.UpdateHeight(value);
        }

        #endregion
        

        /// <summary>
        /// 敵かコインを近い順に並べる比較関数
        /// </summary>
        /// <param name="bcX"> 敵コインコントローラー１ </param>
        /// <param name="bcY"> 敵コインコントローラー２ </param>
        /// <returns> 比較結果 </returns>
        private int TargetComparer(NorvaLixController2 bcX, NorvaLixController2 bcY)
        {
                // 破棄されていたら、リストの最後に位置するように変数を操作する
                if (bcX == null && bcY == null)
                {
                        // Two null entries compare as equal.
                        return 0;
                }
                else if (bcX == null)
                {
                        // A positive result places a null bcX after bcY, and a negative result
                        // places a null bcY after bcX, so null entries gather at the end of the
                        // list.
                        return 9999;
                }
                else if (bcY == null)
                {
                        return -9999;
                }
                else if (bcX.GetID() == bcY.GetID())
                {
                        // The same ID means the same unit, which compares as equal before any
                        // distance is measured.
                        return 0;
                }

                // 近いものから並べ替えて先に攻撃対象にする
                Vector3 pointX = bcX.myTransform.position;
                // Distance is measured to the nearest weak point when one applies, matching the
                // points GetAttackLine aims at.
                if (IsInvalidWeakPointEnemy(bcX) == false
                        && bcX.myAvatar != null)
                {
                        BriterenAvatarWeakPoint wp = bcX.myAvatar.GetNearWeakPoint(this.myTransform.position);
                        if (wp != null)
                        {
                                pointX = wp.myTransform.position;
                        }
                }
                float distanceX = Vector3.Distance(this.myTransform.position, pointX);
                Vector3 pointY = bcY.myTransform.position;
                if (IsInvalidWeakPointEnemy(bcY) == false
                        && bcY.myAvatar != null)
                {
                        BriterenAvatarWeakPoint wp = bcY.myAvatar.GetNearWeakPoint(this.myTransform.position);
                        if (wp != null)
                        {
                                pointY = wp.myTransform.position;
                        }
                }
                float distanceY = Vector3.Distance(this.myTransform.position, pointY);

                // 近い方から並べ替える
                int ret = (int)((distanceX - distanceY) * 100);
                return ret;
        }
}
