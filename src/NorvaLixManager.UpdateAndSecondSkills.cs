/*
 * Runs the turn flow of a battle as Unity coroutines plus a per-frame update. updateBattle
 * refreshes enemy or player bounding boxes on alternate frames, watches for all enemies being gone
 * to move battleState to Win or NextWave, and opens or closes the roulette and princess skill
 * panels. The attack coroutines walk playerUnits, supporterUnits, petUnits, enemyUnits and
 * gimmickUnits, start each unit's skill and yield until it ends, add summon attacks after attack
 * orders, and fire turn-end buff skills. They share battleTurn, shotCount, nowWaveIndex and the
 * unit lists; setupPreViewStage resets these before loading a skill preview stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 戦闘管理
/// </summary>
public partial class NorvaLixManager : MonoBehaviour
{
    /// <summary>
    /// プレビュー用のステージを設定。ヒロインをセットしてスキルプレビューの準備を行う。
    /// </summary>
    /// <returns>The pre view stage.</returns>
    /// <param name="isDestroyBattle">Is destroy battle.</param>
    private IEnumerator setupPreViewStage(bool isDestroyBattle)
    {
        // The loading flag and the wait circle are raised here and lowered only after the stage
        // resources have loaded, so the circle covers the stage load, the one-frame wait and the
        // resource load together.
        preViewLoadingCircle = true;
        GoePopUpManager.Instance.DrawWaitCircle(true);

        // Per-battle results and counters are reset before loading, so a preview that follows
        // another battle starts at turn 1 with no shots taken and on the first wave.
        resultWin = false;
        GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.None;
        battleTurn = 1;
        shotCount = 0;
        continueFlag = false;
        GoeDynamicStatusManager.Instance.BattleData.Init(false);
        nowWaveIndex = 0;

        // The stage load is awaited in full before the preview UI camera is switched on, so the
        // camera is never set up while the stage is still loading.
        yield return StartCoroutine(loadPreViewStage(nowStageID, preViewSuffix, nowStageLv, 16, isDestroyBattle));

        GoeSceneManager.Instance.SetSkillPreViewUICamera(true);

        // 1フレーム待ち
        yield return new WaitForEndOfFrame();

        // The battle camera is enabled only after the end-of-frame wait, one frame after the
        // preview UI camera was set.
        battleCameraScr.GetCamera().enabled = true;

        List<Vector3> enemyPos = new List<Vector3>();

        // ステージリソースを取得しつつ、プリンセスを呼び出す
        yield return StartCoroutine(nowStageScr.LoadingStageResourceSkillPreView(nowStageID, nowStageLv, npcPreView, preViewEquipItemID));

        preViewLoadingCircle = false;
        GoePopUpManager.Instance.DrawWaitCircle(false);

        // 敵を表示する
        foreach (GoeEnemyBattleController2 ebc in enemyUnits)
        {
            // Unity's bool conversion is false for null entries and for enemies whose objects were
            // destroyed, so both kinds are skipped.
            if (!ebc)
            {
                continue;
            }
            ebc.SetDisplay(true, false);
            enemyPos.Add(ebc.myTransform.position);
        }
    }

    /// <summary>
    /// バトル更新関数
    /// </summary>
    void updateBattle()
    {
        // Each frame refreshes only one side's bounding boxes, chosen by frame parity. For
        // example, frame 100 recalculates the enemies and frame 101 the players, so each set is at
        // most one frame old.
        int f = Time.frameCount;
        if (f % 2 == 0)
        {
            calcAllEnemyBoundingBox();
        }
        else
        {
            calcAllPlayerBoundingBox();
        }

        // 戦闘中ならば勝利のチェック
        if (battleState == BattleState.Battle)
        {
            // Both treasure-ship battle types use their own win check. Unlike the default branch,
            // they skip the stage-gimmick wait, the enemy pop info update and the score-attack
            // judgment.
            switch (GoeDynamicStatusManager.Instance.SelectBattleType)
            {
            case GoeDynamicStatusManager.BattleType.TreasureShip:
            case GoeDynamicStatusManager.BattleType.ExTreasureShip:
                // 宝箱バトルで敵が0になったら
                if (checkWinOfTreasureShip())
                {
                    // 終了時にプリンセススキルが発動待ち待機中なら発動待ちをキャンセルする
                    if (princessUnit != null && princessUnit.UsingPrincessOrder() != GoePrincessBattleController2.PrincessType.None)
                    {
                        // A princess order that is only waiting for a shot is cancelled and the
                        // win goes ahead. Any other active order state breaks out of the switch
                        // with battleState still Battle, so the same check runs again on the next
                        // frame until the order has finished.
                        if (princessUnit.PrincessOrderState == GoePrincessBattleController2.PrincessOrderStates.WaitForShot)
                        {
                            CancelPrincessOrder();
                        }
                        else
                        // この条件に入っても、プリンセス完了待ちなので、まだWin状態に移行しない
                        {
                            break;
                        }
                    }

                    // Battle-state coroutines are stopped before battleState changes, so the turn
                    // flow that was running does not go on alongside the Win or NextWave state.
                    stopAllBattleStateCoroutine();
                    // clearWaveCount is one-based: clearing wave index 0 records 1.
                    clearWaveCount = nowWaveIndex + 1;
                    // ウエーブクリアをみて、クリアしたならばBattle.Winに。クリアしていなければ、次のウエーブに行く
                    if (GoeDynamicStatusManager.Instance.BattleData.CheckWaveClear(nowWaveIndex))
                    {
                        // CheckWaveClear decides between ending the battle and moving to the next
                        // wave, using the wave index that was just cleared.
                        changeBattleState(BattleState.Win);
                    }
                    else
                    {
                        changeBattleState(BattleState.NextWave);
                    }
                }
                break;
            default:
                // 敵が0になったら
                if (CheckWin())
                {
                    // ステージギミック動作中なら移行しない
                    if (runingStageGimmick)
                    {
                        // While a stage gimmick runs, win handling is put off. Nothing has been
                        // stopped or recorded yet, so the whole check repeats on the next frame.
                        break;
                    }

                    // 終了時にプリンセススキルが発動待ち待機中なら発動待ちをキャンセルする
                    if (princessUnit != null && princessUnit.UsingPrincessOrder() != GoePrincessBattleController2.PrincessType.None)
                    {
                        if (princessUnit.PrincessOrderState == GoePrincessBattleController2.PrincessOrderStates.WaitForShot)
                        {
                            CancelPrincessOrder();
                        }
                        else
                        // この条件に入っても、プリンセス完了待ちなので、まだWin状態に移行しない
                        {
                            break;
                        }
                    }

                    stopAllBattleStateCoroutine();
                    // The same one-based wave count as in the treasure-ship branch. It is set
                    // before UpdateEnemyPopInfo and the state change.
                    clearWaveCount = nowWaveIndex + 1;
                    // 敵ユニットからウエーブの出現情報に格納
                    UpdateEnemyPopInfo();

                    // ウエーブクリアをみて、クリアしたならばBattle.Winに。クリアしていなければ、次のウエーブに行く
                    if (GoeDynamicStatusManager.Instance.BattleData.CheckWaveClear(nowWaveIndex))
                    {
                        changeBattleState(BattleState.Win);
                    }
                    else
                    {
                        changeBattleState(BattleState.NextWave);
                    }
                    
                    // The score-attack judgment runs after the state change and receives the
                    // current battleTurn. It runs only for non-treasure-ship battle types and only
                    // on the frame the win is detected.
                    ScoreAttackJudgeTapSkillAllKill(battleTurn);
                }

                break;
            }

            // 戦闘中以外ならギミックフラグ矯正
            if (battleState != BattleState.Battle)
            {
                // This block is reached only when battleState was Battle at the top, so the check
                // picks up a state change made by the switch above in the same frame.
                EnabledSearchGimmick = false;
            }
        }
        
        // ポップアップ系のフォロー
        if (battleState != BattleState.Init)
        {
            // IDルーレット
            if (battleRouletteGUI)
            {
                // The roulette panel is opened only when rouletteFlag and rouletteUpdate are both
                // set and the camera is in roulette-draw state. Every other combination calls
                // Close, so Close runs on each frame while the roulette is inactive.
                if (rouletteFlag)
                {
                    // ルーレット更新中なら
                    if (rouletteUpdate)
                    {
                        // カメラがルーレット描画状態なら
                        if (battleCameraScr.IsRouletteDraw())
                        {
                            battleRouletteGUI.Open();
                            // 選択判定があったら
                            int rouletteID = battleRouletteGUI.selectIconId;
                            // A selectIconId of 0 means nothing is picked yet. Any other id is
                            // applied to the player and shown on the HP manager GUI on each frame
                            // while it stays nonzero.
                            if (rouletteID != 0)
                            {
                                setPlayerID(rouletteID);
                                if (battleHpManagerGUI)
                                {
                                    battleHpManagerGUI.ShowId(rouletteID, 0f);
                                }
                            }
                        }
                        else
                        {
                            battleRouletteGUI.Close();
                        }
                    }
                    else
                    {
                        battleRouletteGUI.Close();
                    }
                }
                else
                {
                    battleRouletteGUI.Close();
                }
            }
        }

        // プリンセススキル選択
        if (princessUnit && battlePrincessSkillGUI)
        {
            // The princess skill panel follows the roulette pattern: it opens only while
            // princessSkillFlag and princessSkillUpdate are set and the camera draws the roulette,
            // and it is closed in every other case.
            if (princessSkillFlag)
            {
                // プリンセススキル選択中
                if (princessSkillUpdate && battleCameraScr.IsRouletteDraw())
                {
                    battlePrincessSkillGUI.Open();
                }
                else
                {
                    battlePrincessSkillGUI.Close();
                }
            }
            else
            {
                battlePrincessSkillGUI.Close();
            }
        }

        // While pauseMenuWaitFlag is set, the pause menu is left as it is instead of being synced
        // to pauseMenuFlag.
        if (!pauseMenuWaitFlag)
        {
            dispPauseMenu(pauseMenuFlag);
        }
    }

    /// <summary>
    /// 敵ユニットからウエーブの出現情報に格納
    /// </summary>
    void UpdateEnemyPopInfo()
    {
        // Missing battle data makes this a silent no-op. An out-of-range nowWaveIndex leaves wdata
        // null, so no pop entry is touched either.
        if (GoeDynamicStatusManager.Instance == null
            || GoeDynamicStatusManager.Instance.BattleData == null
            || GoeDynamicStatusManager.Instance.BattleData.waveDatas == null)
        {
            return;
        }
        NorvaLixWaveData wdata = null;
        if (nowWaveIndex >= 0 && nowWaveIndex < GoeDynamicStatusManager.Instance.BattleData.waveDatas.Length)
        {
            wdata = GoeDynamicStatusManager.Instance.BattleData.waveDatas[nowWaveIndex];
        }
        if (wdata != null && wdata.enemyPops != null)
        {
            for (int popnum = 0; popnum < wdata.enemyPops.Length; popnum++)
            {
                // Only pop slots with a positive enemyID are updated. A unit matches a slot when
                // its pop ID is the slot index plus one and its popEnemyID equals the slot's
                // enemyID; for example, slot 2 matches a unit with GetPopID() 3.
                if (wdata.enemyPops[popnum] != null && wdata.enemyPops[popnum].enemyID > 0)
                {
                    GoeEnemyBattleController2 bc = null;
                    // 出現情報に対応する敵ユニットを見つける
                    for (int i = 0; i < enemyUnits.Count; i++)
                    {
                        if (enemyUnits[i] == null)
                        {
                            continue;
                        }
                        bc = enemyUnits[i] as GoeEnemyBattleController2;
                        if (bc == null)
                        {
                            continue;
                        }
                        // もし見つかったら
                        if (popnum == bc.GetPopID() - 1 && wdata.enemyPops[popnum].enemyID == bc.popEnemyID)
                        {
                            break;
                        }
                        // bc is cleared after every non-matching unit, so when no unit in
                        // enemyUnits matches, UpdateDataForRecovery receives null for that slot.
                        bc = null;
                    }
                    wdata.enemyPops[popnum].UpdateDataForRecovery(bc);
                }
            }
        }
    }

    /// <summary>
    /// 味方の攻撃処理コルーチン
    /// </summary>
    /// <returns>The player2nd skill.</returns>
    IEnumerator startPlayer2ndSkill()
    {
        // With no players the coroutine ends here, before the summon attack and before the
        // turn-end buffs that the end of this method triggers.
        if (playerUnits.Count == 0)
        {
            yield break;
        }

        bool skillPreviewFlag = IsSkillPreView();
        // シュートをランダムにしたときのせいで、遅いキャラは即死していないから、攻撃がスルーされてしまうから、一番遅いキャラの前にだけ召還攻撃があるように設定しなおします。
        int latestPlayerOrder = skillPreviewFlag ? (-1) : (shotCount - 1);

        // 召喚攻撃の発動
        yield return StartCoroutine("startSummonSkillByNowShotPlayer", latestPlayerOrder);

        bool firstOneMoreAttack = false;
        // Pass 0 runs the normal attacks; pass 1 runs only units holding a one-more-attack, again
        // in ascending attack order.
        for (int i = 0; i < 2; i++)
        {
            bool oneMoreAttack = (i == 1);
            // ショット順番の小さい順に処理
            for (int order = 0; order < shotCount; order++)
            {
                // For each order the player list is scanned. The first unit that reaches the
                // attack block ends the scan with the break at its end, so at most one player
                // attacks per order per pass.
                foreach (NorvaLixController2 bc in playerUnits)
                {
                    if (bc == null)
                    {
                        continue;
                    }
                    if (bc.GetAttackOrder() != order)
                    {
                        continue;
                    }
                    // In the one-more pass, the unit at the last shooter's order is skipped.
                    if (oneMoreAttack && order == latestPlayerOrder)
                    {
                        continue;
                    }
                    if (oneMoreAttack)
                    {
                        if (bc.CheckOneMoreAttack())
                        {
                            // Before the first one-more attack of this call, the coroutine waits
                            // once for every player to finish its battle action plus 0.2 seconds;
                            // later one-more attacks skip that wait.
                            if (!firstOneMoreAttack)
                            {
                                yield return StartCoroutine("startWaitAllPlayerAction");
                                firstOneMoreAttack = true;
                            }
                            // A direction-locked unit has its lock time reset and gets a 0.5
                            // second lead-in; other units wait 0.1 seconds.
                            if (bc.CheckDirLock())
                            {
                                bc.ResetDirLockTime();
                                yield return new WaitForSeconds(0.5f);
                            }
                            else
                            {
                                yield return new WaitForSeconds(0.1f);
                            }
                            // The one-more-attack buff's own skill is run with the InvalidSkill
                            // type and then the buff is deleted. This uses it up, so the unit does
                            // not qualify for a one-more attack again.
                            GoeBuff2 nma = bc.GetBuff(NorvaLix.BuffType.OneMoreAttack);
                            if (nma != null)
                            {
                                nma.ExecBuffSkill(bc.mySkillManager, GoeBuff2.BuffSkillType.InvalidSkill, false);
                            }
                            bc.DeleteSkillBuff(NorvaLix.BuffType.OneMoreAttack, true);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    // 通常含む、実行可能かのチェック
                    if (!bc.Check2ndSkillExec())
                    {
                        continue;
                    }
                    // The OneMoreAttack feature is cleared before every attack, and in the
                    // one-more pass it is added back just before the skill starts.
                    bc.DeleteFeature(NorvaLix.UnitFeature.OneMoreAttack);
                    bc.AddBattleTurn();
                    // The turn counter is raised just above, so a unit attacks only when its count
                    // after the increment is 2 or more; a unit that reaches only 1 here takes the
                    // increment but does not attack.
                    if (bc.GetBattleTurn() >= 2)
                    {
                        BriterenPlayerBattleController2 pbc = bc as BriterenPlayerBattleController2;
                        // 弱点避けられシーンのストップ回数をリセットする
                        if (!oneMoreAttack)
                        {
                            // The weak-hit stop count is reset only in the normal pass, so a
                            // one-more attack in the same turn keeps the count left by the normal
                            // attack.
                            pbc.ResetScoreWeakHitCount();
                        }
                        if (!IsSkillPreView())
                        {
                            // The auto camera that follows the attacker is not used in a skill
                            // preview.
                            GetCameraScr().SetAutoCameraToAllCharacter(0.5f, pbc.GetTransform(), 3.0f, false, false, Goe2DCameraController.EndLimitMode.None);
                        }
                        // A buff second attack skips skill selection and the front/back step; only
                        // normal attacks step before firing.
                        bool isBuff2ndAttack = bc.IsBuff2ndAttack();
                        if (!isBuff2ndAttack)
                        {
                            // 攻撃にバリエーションがあＯＫ
                            bc.SelectNormalSkill();

                            bc.SetNowMode(NorvaLix.CharaMode.FrontBackStep);
                            pbc.GoStepSkill();

                            // The coroutine waits until the step's skill interval ends or the unit
                            // stops running.
                            while (bc.IsRunning() && bc.IsSkillInterval())
                            {
                                yield return new WaitForEndOfFrame();
                            }
                        }

                        // The unit can die during the step, so the skill fires only if it is still
                        // running. The wait loops below are still passed through, and they exit at
                        // once for a unit that is not running.
                        if (bc.IsRunning())
                        {
                            // 有効となった
                            bc.SetNowMode(NorvaLix.CharaMode.SecondSkill);
                            if (!isBuff2ndAttack)
                            {
                                if (oneMoreAttack)
                                {
                                    bc.AddFeature(NorvaLix.UnitFeature.OneMoreAttack);
                                }
                                bc.GoNormalSkillNowIndex();
                            }
                            else
                            {
                                bc.GoBuff2ndAttack();
                                bc.DecrementBuffWhenAttack();
                            }
                        }

                        // Because && binds tighter than ||, the wait continues while the unit is
                        // running and in its skill interval, or while it is in second-attack mode
                        // whether or not it is running.
                        while (bc.IsRunning() && bc.IsSkillInterval() || bc.Is2ndAttackMode())
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        // The finish wait is capped at 15 seconds. For example, if Time.time is
                        // 100 the loop stops by 115 even while IsWaitForSkillFinish is still true.
                        float endTime = Time.time + 15.0f;
                        while (bc.IsWaitForSkillFinish() && Time.time < endTime)
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        if (bc.IsRunning())
                        {
                            bc.SetNowMode(NorvaLix.CharaMode.Standby);
                        }

                        // The feature added for the one-more attack is removed once the attack has
                        // ended.
                        if (oneMoreAttack)
                        {
                            bc.DeleteFeature(NorvaLix.UnitFeature.OneMoreAttack);
                        }
                        break;
                    }
                }
                // 通常攻撃の後かつ、最後のキャラ以外のときに召喚攻撃をはさむ
                if (order != latestPlayerOrder)
                {
                    System.Collections.Generic.List<BriterenSummonBattleController2> summons = createSummonAttackList(order, NorvaLix.UnitType.Player, oneMoreAttack ? 0 : -1);
                    if (summons.Count > 0)
                    {
                        yield return StartCoroutine("startSummon2ndSkill", summons);
                    }
                }
            }
        }
        // ターン終了バフの発動
        yield return StartCoroutine("startEndTurnBuffSkill", true);
    }

    /// <summary>
    /// ターン終了バフの発動
    /// </summary>
    /// <returns>The end turn buff skill.</returns>
    /// <param name="enemyGroup">If set to <c>true</c> enemy group.</param>
    IEnumerator startEndTurnBuffSkill(bool enemyGroup)
    {
        System.Collections.ArrayList units = null;
        // The player phase passes true and the enemy phase passes false, so each side's attack
        // phase ends by firing the opposite side's turn-end buffs.
        if (enemyGroup)
        {
            units = enemyUnits;
        }
        else
        {
            units = playerUnits;
        }

        // An empty unit list ends the coroutine before either timing wait.
        if (units.Count == 0)
        {
            yield break;
        }

        int totalAttackCount = 0;
        // Slot i holds unit i only if it is running and has at least one buff with a turn-end
        // skill name. totalAttackCount counts such units, not buffs.
        NorvaLixController2[] bcs = new NorvaLixController2[units.Count];
        for (int i = 0; i < units.Count; i++)
        {
            bcs[i] = null;
            NorvaLixController2 bc = units[i] as NorvaLixController2;
            if(bc != null && bc.buffStatus.Count > 0 && bc.IsRunning())
            {
                for(int j=0;j<bc.buffStatus.Count;j++)
                {
                    GoeBuff2 buff = bc.buffStatus[j];
                    if(!string.IsNullOrEmpty(buff.buffTurnEndSkillName))
                    {
                        bcs[i] = bc;
                        totalAttackCount++;
                        break;
                    }
                }
            }
        }
        // When no unit qualifies, both the start wait and the end wait are skipped.
        if(totalAttackCount == 0)
        {
            yield break;
        }

        // タイミング待ち
        yield return new WaitForSeconds(this.turnEndBuffStartTime);
        
        // After the start wait, candidates are handled one at a time in list order, and each of
        // their buffs is walked in turn.
        for (int i=0;i<bcs.Length;i++)
        {
            if (bcs[i] != null)
            {
                NorvaLixController2 bc = bcs[i];
                bool cameraMove = false;
                if(bc.buffStatus.Count > 0)
                {
                    // j is advanced by hand. It stays put when a buff is deleted, because the
                    // later buffs shift down into that index. For example, with buffs [A, B],
                    // deleting A moves B to index 0 and j stays 0; if deletion returns false, j
                    // moves on.
                    for(int j=0;j<bc.buffStatus.Count;)
                    {
                        GoeBuff2 buff = bc.buffStatus[j];
                        // IsRunning is checked again for each buff, because an earlier turn-end
                        // skill in this loop may have taken the unit out of play.
                        if(string.IsNullOrEmpty(buff.buffTurnEndSkillName) == false && bc.IsRunning())
                        {
                            Vector3 pos = bc.GetTargetPoint();
                            // The camera is moved only for the first buff that fires on each unit.
                            // Enemies are framed with all enemies and players with all units.
                            if(!cameraMove)
                            {
                                cameraMove = true;
                                bc.AdjustBattleCamera(enemyGroup ? NorvaLixCameraFocusInfo.CameraMode.AllEnemyAndCharacter : NorvaLixCameraFocusInfo.CameraMode.AllAndCharacter,
                                                      0.3f, 0f, null, false, false, Goe2DCameraController.EndLimitMode.None, false);
                            }
                            Quaternion rot = Quaternion.identity;
                            // The turn-end skill is launched at the unit's target point with no
                            // rotation. Its attribute comes from the buff, and the Body hit part
                            // is used.
                            GameObject hitskill = bc.GetSkillManager().ExecParallelAssetPoolSkill(
                                pos, rot,
                                0, 0, // typeList
                                buff.buffTurnEndSkillName,
                                buff.buffValue, // クリティカルボーナス
                                buff.GetAttributeType(),
                                NorvaLix.PartsType.Body, // ヒット部位
                                false, // 最終ショットフラグ
                                1f, // ステータスボーナス
                                0, // 必ずクリティカル
                                10000,
                                0,
                                false // ユニット変身と併用しない
                                );

                            if (hitskill)
                            {
                                GoeSkill2 skill = hitskill.GetComponent<GoeSkill2>();
                                if (skill)
                                {
                                    // The wait follows the launched skill's interval, clamped to
                                    // 0.6–3 seconds: 0.2 becomes 0.6, 5 becomes 3, and 1.2 stays
                                    // 1.2. If no skill object or component comes back, there is no
                                    // wait.
                                    float waittime = Mathf.Clamp(skill.intervalTime, 0.6f, 3.0f);
                                    yield return new WaitForSeconds(waittime);
                                }
                            }
                        }
                        // 攻撃の最中にキャラが死んだら終了する
                        if(bc == null)
                        {
                            break;
                        }
                        else if(bc.IsRunning() == false)
                        {
                            break;
                        }

                        // Every buff the loop reaches is checked for immediate end-of-turn
                        // removal, including buffs without a turn-end skill.
                        if(buff.CheckEndTurnImmediate())
                        {
                            // DeleteSkillBuff内でデリートバフすると、参照してしまってエラーになるので、ループ内でわざわざ切り分けました
                            if(!bc.DeleteSkillBuff(buff, true))
                            {
                                j++;
                            }
                        }
                        else
                        {
                            j++;
                        }
                    }
                }
            }
        }
        
        // チャージ、デバフ演出終了後の待機
        yield return new WaitForSeconds(this.turnEndBuffEndWaitTime);
    }

    /// <summary>
    /// ペットの攻撃処理コルーチン
    /// </summary>
    IEnumerator startPetSkill()
    {
        // Pets act one at a time in list order. Each one that is running gets a turn increment and
        // a normal skill, and the next pet starts only after its skill interval ends.
        if (petUnits.Count <= 0)
        {
            yield break;
        }

        foreach(GoePetBattleController petBC in petUnits)
        {
            if(petBC == null)
            {
                continue;
            }
            if(!petBC.IsRunning())
            {
                continue;
            }
            
            petBC.AddBattleTurn();
            petBC.SetNowMode(NorvaLix.CharaMode.SecondSkill);

            petBC.GoNormalSkill();
            
            while (petBC.IsRunning() && petBC.IsSkillInterval())
            {
                yield return new WaitForEndOfFrame();
            }

            // A pet that died during its skill is not returned to Standby.
            if (petBC.IsRunning())
            {
                petBC.SetNowMode(NorvaLix.CharaMode.Standby);
            }
        }
    }

    /// <summary>
    /// 味方優先処理の召喚獣の攻撃処理コルーチン
    /// </summary>
    IEnumerator startSummonSkillByNowShotPlayer(int attackOrder)
    {
        // These are the summons tied to the last shooter's attack order, passed with -1 as in the
        // normal pass.
        System.Collections.Generic.List<BriterenSummonBattleController2> summons = createSummonAttackList(attackOrder, NorvaLix.UnitType.Player, -1);
        if (summons.Count > 0)
        {
            // このあとで召喚攻撃が発生すると、プレイヤーの最後のグレネード攻撃のカメラセッティングを壊してしまう感じなので、たんに前の攻撃が終わった後の、ウェイトを入れる
            while (nowShotPlayer && nowShotPlayer.IsRunning() && nowShotPlayer.IsSkillInterval())
            {
                yield return new WaitForEndOfFrame();
            }

            yield return StartCoroutine("startSummon2ndSkill", summons);
        }
    }

    /// <summary>
    /// 召喚獣の攻撃処理
    /// </summary>
    IEnumerator startSummon2ndSkill(System.Collections.Generic.List<BriterenSummonBattleController2> summons)
    {
        // Summons attack one after another in list order. Entries that are null or not running are
        // skipped.
        foreach (BriterenSummonBattleController2 sbc in summons)
        {
            if (sbc == null)
            {
                continue;
            }
            if (!sbc.IsRunning())
            {
                continue;
            }
            
            sbc.AddBattleTurn();
            sbc.SetNowMode(NorvaLix.CharaMode.SecondSkill);

            sbc.GoNormalSkill();
            while (sbc.IsRunning() && sbc.IsSkillInterval())
            {
                yield return new WaitForEndOfFrame();
            }
            // After its skill, a summon flagged for destruction runs its destroy instead of
            // returning to Standby.
            if (sbc.CheckDestroy())
            {
                sbc.RunDestroy();
            }
            else if (sbc.IsRunning())
            {
                sbc.SetNowMode(NorvaLix.CharaMode.Standby);
            }
        }
    }

    /// <summary>
    /// サポーターキャラの攻撃処理
    /// </summary>
    /// <returns>The player2nd skill.</returns>
    IEnumerator startSupporter2ndSkill()
    {
        // With no supporters the coroutine ends at once.
        if (supporterUnits.Count == 0)
        {
            yield break;
        }

        // first stays true until a supporter actually attacks. Until then, each supporter that
        // reaches the attack block also gets the stage-start camera and wait, not only the action
        // ones.
        bool first = true;
        GoeStage2.SupporterTimeControll sinfo = null;

        // ワンモアセットへの対応
        bool firstOneMoreAttack = false;
        
        // Pass 0 is the normal attack and pass 1 the one-more-attack pass. Unlike the player loop,
        // supporters are taken in list order with no attack-order sorting.
        for (int i = 0; i < 2; i++)
        {
            bool oneMoreAttack = (i == 1);
            foreach (NorvaLixController2 bc in supporterUnits)
            {
                if (bc == null)
                {
                    continue;
                }

                if (oneMoreAttack)
                {
                    if (bc.CheckOneMoreAttack())
                    {
                        if (!firstOneMoreAttack)
                        {
                            // The first one-more attack among supporters is preceded once by
                            // supporterToPlayerIntervalTime.
                            yield return new WaitForSeconds(supporterToPlayerIntervalTime);
                            firstOneMoreAttack = true;
                        }
                        GoeBuff2 nma = bc.GetBuff(NorvaLix.BuffType.OneMoreAttack);
                        if (nma != null)
                        {
                            nma.ExecBuffSkill(bc.mySkillManager, GoeBuff2.BuffSkillType.InvalidSkill, false);
                        }
                        bc.DeleteSkillBuff(NorvaLix.BuffType.OneMoreAttack, true);
                    }
                    else
                    {
                        continue;
                    }
                }

                // 通常含む、実行可能かのチェック
                if (!bc.Check2ndSkillExec())
                {
                    continue;
                }
                bc.DeleteFeature(NorvaLix.UnitFeature.OneMoreAttack);
                bc.AddBattleTurn();
                // 攻撃可能かを判定する。
                if (bc.GetBattleTurn() >= 1)
                {
                    // 攻撃可ならば攻撃前処理。前処理をした場合を生成できるようにしている
                    if (first)
                    {
                        // ステージ開始時のサポーターのみ演出
                        sinfo = nowStageScr.supporterStartControll;
                        // For the first attacking supporter the start control and then the action
                        // control each set the camera and wait, so that supporter can get two
                        // camera moves and two waits.
                        if (sinfo != null)
                        {
                            setSupporterPreCamera(sinfo, bc);
                            // ウェイト時間0.01未満ならウェイトしない
                            if (sinfo.actionWaitTime >= 0.01f)
                            {
                                yield return new WaitForSeconds(sinfo.actionWaitTime);
                            }
                        }
                    }
                    sinfo = nowStageScr.supporterActionControll;
                    if (sinfo != null)
                    {
                        setSupporterPreCamera(sinfo, bc);
                        // ウェイト時間0.01未満ならウェイトしない
                        if (sinfo.actionWaitTime >= 0.01f)
                        {
                            yield return new WaitForSeconds(sinfo.actionWaitTime);
                        }
                    }

                    // With a buff second attack, normal skill selection is skipped and
                    // GoBuff2ndAttack is used below.
                    bool isBuff2ndAttack = bc.IsBuff2ndAttack();
                    if(!isBuff2ndAttack)
                    {
                        // 攻撃にバリエーションがあＯＫ
                        bc.SelectNormalSkill();
                    }

                    // 攻撃実行
                    if (bc.IsRunning())
                    {
                        // 有効となった
                        bc.SetNowMode(NorvaLix.CharaMode.SecondSkill);
                        if(!isBuff2ndAttack)
                        {
                            if (oneMoreAttack)
                            {
                                bc.AddFeature(NorvaLix.UnitFeature.OneMoreAttack);
                            }
                            bc.GoNormalSkillNowIndex();
                        }
                        else
                        {
                            bc.GoBuff2ndAttack();
                        }
                    }

                    // The coroutine waits only for the skill interval; there is no
                    // second-attack-mode wait or 15 second finish wait here.
                    while (bc.IsRunning() && bc.IsSkillInterval())
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    if (bc.IsRunning())
                    {
                        bc.SetNowMode(NorvaLix.CharaMode.Standby);
                    }
                    if (oneMoreAttack)
                    {
                        bc.DeleteFeature(NorvaLix.UnitFeature.OneMoreAttack);
                    }
                    // first is cleared only after an attack block has run, whether or not the unit
                    // was still running.
                    first = false;
                }
            }
        }
    }

    /// <summary>
    /// プリセット情報から、カメラコントローラにカメラセットを指示
    /// </summary>
    /// <param name="sinfo">Sinfo.</param>
    void setSupporterPreCamera(GoeStage2.SupporterTimeControll sinfo, NorvaLixController2 bc)
    {
        // A null control or a null unit leaves the camera as it is.
        if(sinfo == null)
        {
            return;
        }
        if(bc == null)
        {
            return;
        }
        // Each supporter camera mode maps to the focus mode of the same name, with cameraHokanTime
        // as the second argument. TargetObject only logs an error, and a mode not listed does
        // nothing.
        switch (sinfo.cameraMode)
        {
        case GoeStage2.SupporterCameraMode.Character:
            bc.AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode.CharacterLock,
                                  sinfo.cameraHokanTime, 0f,
                                  null, false, false, Goe2DCameraController.EndLimitMode.None, false);
            break;
        case GoeStage2.SupporterCameraMode.AllAndCharacter:
            bc.AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode.AllAndCharacter,
                                  sinfo.cameraHokanTime, 0f,
                                  null, false, false, Goe2DCameraController.EndLimitMode.None, false);
            break;
        case GoeStage2.SupporterCameraMode.AllEnemyAndCharacter:
            bc.AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode.AllEnemyAndCharacter,
                                  sinfo.cameraHokanTime, 0f,
                                  null, false, false, Goe2DCameraController.EndLimitMode.None, false);
            break;
        case GoeStage2.SupporterCameraMode.AllSupporterAndCharacter:
            bc.AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode.AllSupporterAndCharacter,
                                  sinfo.cameraHokanTime, 0f,
                                  null, false, false, Goe2DCameraController.EndLimitMode.None, false);
            break;
        case GoeStage2.SupporterCameraMode.AllSupporter:
            bc.AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode.AllSupporter,
                                  sinfo.cameraHokanTime, 0f,
                                  null, false, false, Goe2DCameraController.EndLimitMode.None, false);
            break;
        case GoeStage2.SupporterCameraMode.AllEnemy:
            bc.AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode.AllEnemy,
                                  sinfo.cameraHokanTime, 0f,
                                  null, false, false, Goe2DCameraController.EndLimitMode.None, false);
            break;
        case GoeStage2.SupporterCameraMode.TargetObject:
            Debug.LogError("未対応:setSupporterPreCamera() cameraMode:TargetObject");
            break;
        }
    }

    IEnumerator startSupporterPreProcess(GoeStage2.SupporterTimeControll info)
    {
        yield break;
    }

    /// <summary>
    /// 敵の攻撃処理
    /// </summary>
    IEnumerator startEnemy2ndSkill()
    {
        // The stage is notified before the empty check, so the notification happens even when
        // there are no enemies.
        GoeStage2 stage = GetStageScr();
        if(stage != null)
        {
            stage.NotifyStartEnemy2ndSkill();
        }
        if (enemyUnits.Count == 0)
        {
            yield break;
        }

        int totalAttackCount = 0;

        // 攻撃ターン経過
        if (battleTurn >= nowWaveScr.WaveStageExtensionData.StartEnemyAttackBattleTurn)
        {
            // All skill buffs are decremented once before any enemy attacks, and only when
            // battleTurn has reached the wave's enemy start turn. For example, with a start turn
            // of 3, turns 1 and 2 skip it.
            decrementAllSkillBuff(false, false, false, true);
        }

        int bccount = 0;
        // The bcs buffer is reused for every order. bccount is reset to 0 per order, so leftover
        // entries past bccount from an earlier order are ignored.
        NorvaLixController2[] bcs = new NorvaLixController2[enemyUnits.Count];
        // Orders run from 0 through MAX_PHASE_DATA inclusive. Enemies of one order attack
        // together, and the next order begins only after they have all finished.
        for (int order=0;order <= MAX_PHASE_DATA; order++)
        {
            bccount = 0;
            foreach (NorvaLixController2 bc in enemyUnits)
            {
                if (bc == null)
                {
                    continue;
                }
                if (bc.GetAttackOrder() != order)
                {
                    continue;
                }

                // 通常含む、実行可能かのチェック
                if (!bc.Check2ndSkillExec())
                {
                    continue;
                }
                bc.AddBattleTurn();
                // Each enemy's own turn count must also reach the wave's start turn before it
                // attacks; otherwise it just takes the increment.
                if (bc.GetBattleTurn() >= nowWaveScr.WaveStageExtensionData.StartEnemyAttackBattleTurn)
                {
                    totalAttackCount++;
                    bcs[bccount] = bc;
                    bccount++;
                    // 攻撃実行
                    GetCameraScr().SetAutoCameraToAllCharacter(0.5f, bc.GetTransform(), 3.0f, false, false, Goe2DCameraController.EndLimitMode.None);

                    // The attack is started by name without being awaited, so every enemy of this
                    // order attacks at once. The camera is retargeted for each launch, so it ends
                    // up on the last enemy launched.
                    StartCoroutine("runEnemy2ndAttack", bc);
                }
            }
            // 1フレ待ちして、ちゃんとスキルの動作インスタンスを生成させる
            yield return new WaitForEndOfFrame();
            // 敵の攻撃処理実行完了待ち
            for (int i=0; i < bccount; i++)
            {
                NorvaLixController2 bc = bcs[i];
                if (bc != null)
                {
                    // The enemies launched in this order are awaited one after another until none
                    // still has a running second skill.
                    while (bc.Is2ndSkillRunning())
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            // 召喚攻撃の発動
            System.Collections.Generic.List<BriterenSummonBattleController2> summons = createSummonAttackList(order, NorvaLix.UnitType.Enemy, -1);
            // Enemy summons tied to this order attack after the order's enemies have finished.
            if (summons.Count > 0)
            {
                yield return StartCoroutine("startSummon2ndSkill", summons);
            }
        }

        // ターン終了バフの発動
        yield return StartCoroutine("startEndTurnBuffSkill", false);

        // 何も実行しなかったならば、待ち0.0秒で終了し、時間のロスを減らしたぞ
        if (totalAttackCount > 0)
        {
            // The closing interval is added only if at least one enemy attacked this turn.
            yield return new WaitForSeconds(enemyToPlayerIntervalTime);
        }
    }

    IEnumerator runEnemy2ndAttack(NorvaLixController2 bc)
    {
        bc.SetNowMode(NorvaLix.CharaMode.SecondSkill);
        GoeEnemyBattleController2 ebc = bc as GoeEnemyBattleController2;
        // The unit is treated as an enemy controller for RecoverySpring before it attacks.
        ebc.RecoverySpring();
        bool isBuff2ndAttack = bc.IsBuff2ndAttack();
        if(!isBuff2ndAttack)
        {
            // A normal attack plays each skill of the sequence in order, for example indices 0, 1
            // and 2 for a count of 3. Each one waits out its interval and second-attack mode, and
            // the sequence stops early if the unit dies.
            int sequenceCount = bc.GetNromalSkillSequenceCount();
            for (int i = 0; i < sequenceCount; i++)
            {
                bc.GoNormalSkillSequence(i);
                while (bc.IsRunning() && bc.IsSkillInterval() || bc.Is2ndAttackMode())
                {
                    yield return new WaitForEndOfFrame();
                }
                if (!bc.IsRunning())
                {
                    break;
                }
            }
        }
        else
        {
            // A buff second attack is a single skill; the buff is decremented right after it
            // starts.
            bc.GoBuff2ndAttack();
            bc.DecrementBuffWhenAttack();
            while (bc.IsRunning() && bc.IsSkillInterval())
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (bc.IsRunning())
        {
            bc.SetNowMode(NorvaLix.CharaMode.Standby);
        }
    }

    /// <summary>
    /// プレイヤーキャラクターの攻撃完了を待つコルーチン。ワンモアセットがあるときだけ使います
    /// </summary>
    /// <returns>The player2nd action.</returns>
    IEnumerator startWaitAllPlayerAction()
    {
        // Players are awaited in list order until each reports a completed battle action. A player
        // that never completes keeps this coroutine and its caller waiting.
        foreach (NorvaLixController2 bc in playerUnits)
        {
            if (bc == null)
            {
                continue;
            }

            while (!bc.IsCompleteBattleAction())
            {
                yield return new WaitForEndOfFrame();
            }
        }
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// ギミックの攻撃処理
    /// </summary>
    /// <returns>The gimmick2nd skill.</returns>
    IEnumerator startGimmick2ndSkill()
    {
        if (gimmickUnits.Count == 0)
        {
            yield break;
        }

        int totalAttackCount = 0;
        // The shared end time starts at now. runGimmick2ndAttack raises it to the latest end of
        // any gimmick skill interval, and the loop after the launches waits for it.
        gimmick2ndAttackIntervalTime = Time.time;

        int bccount = 0;
        NorvaLixController2[] bcs = new NorvaLixController2[gimmickUnits.Count];
        // A gimmick qualifies when it can execute, its raised turn count has reached the wave's
        // gimmick start turn, and its selected normal skill can run now.
        foreach (NorvaLixController2 bc in gimmickUnits)
        {
            if (bc == null)
            {
                continue;
            }

            // 実行可能かのチェック
            if (!bc.Check2ndSkillExec())
            {
                continue;
            }
            bc.AddBattleTurn();
            if (bc.GetBattleTurn() >= nowWaveScr.WaveStageExtensionData.StartGimmickAttackBattleTurn)
            {
                bc.SelectNormalSkill();
                if (bc.CheckExecNormalSkillNowIndex())
                {
                    bcs[bccount] = bc;
                    bccount++;
                }
            }
        }
        // When no gimmick qualifies, the camera is not moved and no waits happen.
        if (bccount == 0)
        {
            yield break;
        }
        // The camera frames the qualifying gimmicks together with the bounds of all characters.
        Bounds bound = calcAllGimmickBoundingBox(bcs, bccount);
        bound.Encapsulate(allCharacterBounds);
        GetCameraScr().SetAutoCameraToBoundingBox(bound, 0.5f, null, false, false, Goe2DCameraController.EndLimitMode.None);
        
        yield return new WaitForSeconds(gimmickTurnCameraIntervalTime);
        for (int order=0;order <= MAX_PHASE_DATA; order++)
        {
            for (int i=0;i < bccount; i++)
            {
                NorvaLixController2 bc = bcs[i];
                if(bc == null)
                {
                    continue;
                }
                if (bc.GetAttackOrder() != order)
                {
                    continue;
                }
                // StartCoroutine runs runGimmick2ndAttack up to its first yield right away, so the
                // skill has already started when GetRunningSkill is read just below.
                StartCoroutine("runGimmick2ndAttack", bc);
                totalAttackCount++;

                if (bc.GetSkillManager())
                {
                    GoeSkill2 skill = bc.GetSkillManager().GetRunningSkill();
                    if (skill != null)
                    {
                        // Launches are staggered by each skill's interval, while the earlier ones
                        // keep running alongside.
                        yield return new WaitForSeconds(skill.intervalTime);
                    }
                }
                // The slot is cleared once its gimmick has been launched.
                bcs[i] = null;
            }
        }

        // For example, with skills of 1.5 and 2 seconds launched at times 10 and 11.5, the end
        // time is max(11.5, 13.5) = 13.5, and this loop waits until then.
        while (Time.time < gimmick2ndAttackIntervalTime)
        {
            yield return new WaitForEndOfFrame();
        }

        // 何も実行しなかったならば、待ち0.0秒で終了し、時間のロスを減らしたぞ
        if (totalAttackCount > 0)
        {
            // The closing interval is added only if at least one gimmick attacked.
            yield return new WaitForSeconds(gimmickToPlayerIntervalTime);
        }
    }

    IEnumerator runGimmick2ndAttack(NorvaLixController2 bc)
    {
        bc.SetNowMode(NorvaLix.CharaMode.SecondSkill);
        bc.GoNormalSkillNowIndex();

        if (bc.GetSkillManager())
        {
            GoeSkill2 skill = bc.GetSkillManager().GetRunningSkill();
            if (skill)
            {
                // Mathf.Max keeps the shared end time from moving earlier when a shorter skill
                // starts after a longer one.
                gimmick2ndAttackIntervalTime = Mathf.Max(Time.time + skill.intervalTime, gimmick2ndAttackIntervalTime);
            }
        }

        // bc is checked with Unity's bool conversion on each frame, because the gimmick object can
        // be destroyed while its skill runs.
        while (bc && bc.IsRunning() && bc.IsSkillInterval())
        {
            yield return new WaitForEndOfFrame();
        }

        if (bc && bc.IsRunning())
        {
            bc.SetNowMode(NorvaLix.CharaMode.Standby);
        }
    }
}
