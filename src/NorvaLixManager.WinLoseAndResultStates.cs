public partial class NorvaLixManager : UnityEngine.MonoBehaviour {
  /// <summary>
  /// Runs the win screen. It scores the stage, fills and opens the clear window, credits the coins,
  /// plays star events for missions cleared in this battle, and grants the ticket reward when that
  /// completes all three. Setting cancelClearGUI (startClearGUINextButton does this) makes each
  /// wait loop below exit early.
  /// </summary>
  private System.Collections.IEnumerator startWinGUIState() {
    dispMask();
    int keriCount = 0;
    int keriMission = 0;
    int coinPer = 0;
    // checkMissionClear fills the three out values. They feed the score-attack calculation only;
    // the clear window below reads its counts from BattleData.
    checkMissionClear(out keriCount, out keriMission, out coinPer);
    if (IsScoreAttackBattle()) {
      GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.CalcScore(nowStageID, keriCount, keriMission, coinPer);
    }
    // The bool cast on a Unity object tests whether the object still exists, so the clear window
    // is optional here.
    if ((bool)battleClearGUI) {
      int kickCnt = 0;
      int kickMax = 0;
      // Ordinary battles rate shots against the available turns. ExTreasureShip battles rate
      // collected tiaras against the tiaras placed on the stage.
      if (GoeDynamicStatusManager.Instance.SelectBattleType != GoeDynamicStatusManager.BattleType.ExTreasureShip) {
        kickCnt = GoeDynamicStatusManager.Instance.BattleData.GetTotalShotCount();
        // Each continue adds one extra round of turns. Ex waves count only when the Ex wave was
        // selected. Example: 4 player units, 3 waves and 1 continue give kickMax = 4 * (1 + 3) =
        // 16.
        int waveCnt = totalContinueCount;
        if (GoeDynamicStatusManager.Instance.BattleData.CheckSelectExWave()) {
          waveCnt += GoeDynamicStatusManager.Instance.BattleData.GetWaveCount();
        } else {
          waveCnt += GoeDynamicStatusManager.Instance.BattleData.GetWaveCountNotEx();
        }
        kickMax = playerUnits.Count * waveCnt;
      } else {
        kickCnt = GoeDynamicStatusManager.Instance.BattleData.GetTotalStageTiara();
        kickMax = GoeDynamicStatusManager.Instance.BattleData.GetStageTiaraPutCount();
      }
      int crownCnt = GoeDynamicStatusManager.Instance.BattleData.GetTotalCrownCount();
      int crownMax = GoeDynamicStatusManager.Instance.BattleData.GetStageCoinPutCount();
      battleClearGUI.Init(kickCnt, kickMax, crownCnt, crownMax, CheckTiaraMode());
      battleClearGUI.SetMissionClear2(nowStageID, nowStageLv);
      battleClearGUI.ShowWindow(true);
    }
    // The battle's total coin value is passed to SetGold before any animation, so the amount is
    // settled even if the window is skipped.
    long getcoin = GoeDynamicStatusManager.Instance.BattleData.GetTotalCoinValue();
    GoeUserStatusManager.Instance.SetGold(getcoin);
    float delay = clearMissionStartStartTime;
    bool newFlag = false;
    bool CompreteFlag = true;
    // For each of the three missions, a star event is queued only when the mission went from 0 to
    // 1 in this battle. Each next star starts clearMissionStartDelayTime later, so delay ends up
    // as the time the last star starts.
    for (int i = 0; i < 3 && !cancelClearGUI; i++) {
      int oldClear = GoeDynamicStatusManager.Instance.BattleData.oldCompleteMissions[i];
      int newClear = GoeDynamicStatusManager.Instance.BattleData.completeMissions[i];
      if (newClear == 1 && oldClear == 0) {
        if ((bool)battleClearGUI) {
          StartCoroutine(battleClearGUI.StartStarEvent(i, delay));
          delay += clearMissionStartDelayTime;
        }
        newFlag = true;
      }
      // CompreteFlag stays true only if every mission checked is cleared, now or earlier. newFlag
      // records that at least one was cleared in this battle.
      if (newClear != 1 && oldClear != 1) {
        CompreteFlag = false;
      }
    }
    // The next button is enabled at once unless this battle completed all missions. In that case
    // it waits for the ticket performance below.
    if (!newFlag || !CompreteFlag) {
      battleClearGUI.EnableNextButton(true, false);
    }
    // Waits until the last queued star event has started.
    yield return new UnityEngine.WaitForSeconds(delay);
    int missionGetCoin = 0;
    if (newFlag && CompreteFlag && !cancelClearGUI) {
      battleClearGUI.TicketGetPerform(GoeDynamicStatusManager.Instance.SelectStageID, GoeDynamicStatusManager.Instance.SelectStageLV);
      // Polls every 0.02 s until the ticket performance finishes or the window is cancelled. Only
      // then is its coin count read.
      while (!cancelClearGUI && battleClearGUI.TicketPeformFlag) {
        yield return new UnityEngine.WaitForSeconds(0.02f);
      }
      missionGetCoin = battleClearGUI.GetCoinCount();
      GoeUserStatusManager.Instance.SetGold(missionGetCoin);
      battleClearGUI.EnableNextButton(true, true);
    }
    float endtime = UnityEngine.Time.time + 0.1f;
    if ((bool)battleStageGUI) {
      battleStageGUI.SetCoinZero();
      battleStageGUI.SetHeartZero();
    }
    // The first coin count-up shows the battle coins with and without tiara coins. The mission
    // reward coins then run as a separate count-up 0.5 s later, with the last argument set to
    // false.
    if ((bool)battleClearGUI) {
      long getcoinWithoutTiara = GoeDynamicStatusManager.Instance.BattleData.GetTotalCoinValueWithoutTiara();
      battleClearGUI.StartEvent(getcoin, getcoinWithoutTiara, true);
    }
    if ((missionGetCoin > 0) && (bool)battleClearGUI) {
      yield return new UnityEngine.WaitForSeconds(0.5f);
      battleClearGUI.StartEvent(missionGetCoin, missionGetCoin, false);
    }
    // Holds for 0.4 s, checked once per frame so a cancel ends the hold at once.
    endtime = UnityEngine.Time.time + 0.4f;
    while (!cancelClearGUI && (UnityEngine.Time.time < endtime)) {
      yield return new UnityEngine.WaitForEndOfFrame();
    }
    // The string overload stops only coroutines that were started by that name. This ends the
    // win-run sequence once the clear window is done.
    StopCoroutine("runningWinPosition");
    yield break;
  }

  /// <summary>
  /// Plays the victory run. Every active player unit is walked to a formation beside the princess,
  /// the victory guests are spawned, and then win skills fire with the marked player first.
  /// winLoseEventEndFlag is false while this runs and becomes true 3 s after the last skills start.
  /// </summary>
  private System.Collections.IEnumerator runningWinPosition() {
    winLoseEventEndFlag = false;
    int index = 0;
    // The formation base point sits at x = -1 on the player area's height and depth, with its z
    // then taken from the princess. The princess is placed at x = 1.
    UnityEngine.Vector3 ppos = nowStageScr.playerComaAreaObject.transform.position;
    ppos.x = 0f;
    UnityEngine.Vector3 bpos = ppos;
    bpos.x = -1f;
    UnityEngine.Vector3 pos = princessUnit.GetTransform().position;
    pos.x = 1f;
    princessUnit.myTransform.position = pos;
    bpos.z = pos.z;
    princessUnit.SetNowMode(NorvaLix.CharaMode.Win);
    BriterenPlayerBattleController2 player = null;
    for (int k = 0; k < playerUnits.Count; k++) {
      BriterenPlayerBattleController2 bc = playerUnits[k] as BriterenPlayerBattleController2;
      if (bc == null) {
        continue;
      }
      // Units that are not running are left out, unless players are resurrected for the next wave.
      if (!IsResurrectedPlayerNextWave() && !bc.IsRunning()) {
        continue;
      }
      BriterenAvatar ava = bc.GetAvatar();
      // A hidden unit is shown again. If it is the temporary form of another unit, the
      // transformation is ended, and the rest of the loop works on the owning controller.
      if (!bc.myGameObject.active) {
        bc.GetGameObject().SetActive(true);
        BriterenPlayerBattleController2 obc = bc.GetTransformOwnerPlayerBattleController();
        if (obc != bc) {
          bc.StartTransform(false, null, 0f);
          bc = obc;
        }
      }
      bc.myAvatar.ResetFace();
      bc.SetColliderHit(false);
      bc.GetRigidbody().isKinematic = true;
      if (bc.IsDead()) {
        bc.ReleaseDeadSKill();
      }
      bc.SetNowMode(NorvaLix.CharaMode.Win);
      bc.ForceStopSkill();
      pos = bc.GetTransform().position;
      UnityEngine.Vector3 spos = (pos - bpos);
      // A unit more than 25 units in front of or behind the base on z is pulled back to a random
      // 25 to 35 on that side, keeping the formation compact.
      if (spos.z < -25f) {
        pos.z = bpos.z - (25f + UnityEngine.Random.Range(0f, 10f));
      } else if (spos.z > 25f) {
        pos.z = bpos.z + (25f + UnityEngine.Random.Range(0f, 10f));
      }
      UnityEngine.CapsuleCollider capCol = bc.myAvatar.myColliders[0] as UnityEngine.CapsuleCollider;
      float offSetY = 0f;
      if (capCol != null) {
        offSetY = capCol.center.y;
      }
      // Units are seated by collider height less the capsule's centre offset. A power-up scales
      // that height. Example: colliderHeight 2, centre y 0.5 and scale 1.5 give base y + 1.5 * 1.5
      // - 0.75 = base y + 1.5.
      if (bc.CheckPowerUpSweets()) {
        pos.y = bpos.y + (bc.colliderHeight - offSetY) * bc.GetPowerUpScale() - 0.75f;
      } else {
        pos.y = bpos.y + bc.colliderHeight - offSetY - 0.75f;
      }
      // The avatar named "player" starts 2 units further along x and is remembered so its win
      // skill can play first.
      if (ava.GetAvatarName().CompareTo("player") == 0) {
        pos.x += 2;
        player = bc;
      }
      bc.SetWinStartPosition(pos);
      GoePetBattleController pbc = bc.GetMyPet();
      if (pbc != null) {
        pbc.RedyForWinningRun();
      }
      UnityEngine.Vector3 tarpos = bpos;
      // i alternates the side (0 is in front, 1 is behind) and j grows every second unit.
      // Kingdom-hero controllers use their own target offsets instead.
      int i = index % 2;
      int j = (index + 1) / 2;
      GoeKingdomHeroesBattleController khbc = bc as GoeKingdomHeroesBattleController;
      if ((khbc != null) && bc.IsPlayer()) {
        tarpos.x = khbc.StageWinPlayerTargetPosition.x;
        tarpos.z = tarpos.z + khbc.StageWinPlayerTargetPosition.z;
      } else if ((khbc != null) && bc.IsFriend()) {
        tarpos.x = khbc.StageWinFriendTargetPosition.x;
        tarpos.z = tarpos.z + khbc.StageWinFriendTargetPosition.z;
      } else if (khbc != null) {
        tarpos.x = khbc.StageWinNpcTargetPosition.x;
        tarpos.z = tarpos.z + khbc.StageWinNpcTargetPosition.z;
      } else {
        // Default formation. Index 0 gives x = 0 and z = base + 2. Index 1 gives x = 0 and z =
        // base - DROP_YZ_RANDOM_LENGTH - 0.5. Index 2 gives x = -1 * lossyScale.z and z = base +
        // DROP_YZ_RANDOM_LENGTH + 2.
        tarpos.x = -1 * UnityEngine.Mathf.FloorToInt(index / 2) * bc.transform.lossyScale.z;
        tarpos.z = tarpos.z + j * DROP_YZ_RANDOM_LENGTH * (i == 0 ? 1 : -1);
        tarpos.z = tarpos.z + 1 * (i == 0 ? 2 : -0.5f);
      }
      index++;
      float mtime = 0.8f;
      // The unit may adjust both the target and the move time, which starts at 0.8 s, through the
      // ref argument before it moves.
      tarpos = bc.GetWinTargetPosition(tarpos, ref mtime);
      bc.SetShotWaitPosition(tarpos);
      bc.ResetDirLockTime();
      bc.MoveShotWaitPosition(mtime);
    }
    // Skipping is allowed only after every unit has been given its target.
    winLoseEventSkipPermission = true;
    if (nowWaveScr.victoryGuestSupporters != null) {
      for (int i = 0; i < nowWaveScr.victoryGuestSupporters.Length; i++) {
        // Each victory guest runs as its own coroutine, so their pop delays overlap and do not add
        // up.
        StartCoroutine("startVictoryGuestSupporters", i);
      }
    }
    yield return new UnityEngine.WaitForSeconds(0.24f);
    princessUnit.SetDirMode(NorvaLix.DirMode.Front);
    yield return new UnityEngine.WaitForSeconds(0.56f);
    // After 0.8 s in total, everyone turns to face front as the princess effect appears.
    UnityEngine.GameObject obj = createPrincessEffectModel(true, 3.6f);
    foreach (BriterenPlayerBattleController2 bc in playerUnits) {
      if (bc == null) {
        continue;
      }
      bc.ResetDirLockTime();
      bc.SetDirMode(NorvaLix.DirMode.Front);
    }
    if ((nowWaveScr.victoryGuestSupporters != null) && (nowWaveScr.victoryGuestWaitTime >= 0.001f)) {
      yield return new UnityEngine.WaitForSeconds(nowWaveScr.victoryGuestWaitTime);
    }
    bool isTrulyWin = true;
    // In Lupin waves the special-rule check decides whether the victory voice plays.
    if (IsBattleWaveType(NorvaLix.BattleWaveType.Lupin)) { 
      isTrulyWin = GoeDynamicStatusManager.Instance.BattleData.CheckSpecialRuleVictory();
    }
    if (isTrulyWin && (GoePrincessVoiceManager.Instance != null)) {
      GoePrincessVoiceManager.Instance.PlayBattleWinVoice();
    }
    yield return new UnityEngine.WaitForSeconds(0.1f);
    // The remembered player takes its win skill alone and is given 0.5 s before the others start.
    // The others use the same running and resurrection filter as the movement loop.
    if (player && player.IsRunning()) {
      player.GoStageWinSkill();
      yield return new UnityEngine.WaitForSeconds(0.5f);
    }
    foreach (BriterenPlayerBattleController2 bc in playerUnits) {
      if (bc == null) {
        continue;
      }
      if (bc == player) {
        continue;
      }
      if (!IsResurrectedPlayerNextWave() && !bc.IsRunning()) {
        continue;
      }
      bc.GoStageWinSkill();
    }
    if (petUnits.Count > 0) {
      foreach (GoePetBattleController pbc in petUnits) {
        if (pbc == null) {
          continue;
        }
        if (!IsResurrectedPlayerNextWave() && !pbc.masterBattleController.IsRunning()) {
          continue;
        }
        pbc.GoWinSkill();
      }
    }
    yield return new UnityEngine.WaitForSeconds(3f);
    winLoseEventEndFlag = true;
    yield break;
  }

  /// <summary>
  /// Spawns one victory guest from its asset bundle, relative to the princess's position, after its
  /// own pop delay. The guest then optionally fades in and plays its victory skill.
  /// </summary>
  private System.Collections.IEnumerator startVictoryGuestSupporters(int index) {
    UnityEngine.Vector3 ppos = princessUnit.myTransform.position;
    BriterenWaveStage.VictoryGuestSupporter vs = nowWaveScr.victoryGuestSupporters[index];
    if (!string.IsNullOrEmpty(vs.guestAssetName)) {
      UnityEngine.Vector3 pos = ppos + vs.position;
      UnityEngine.Quaternion rot = UnityEngine.Quaternion.Euler(0, 90f, 0);
      // The index makes each guest's avatar name unique, and the same name is used to look the
      // avatar up after creation.
      string avaName = "win_supporter_" + index;
      if (vs.popDelayTime >= 0.001f) {
        yield return new UnityEngine.WaitForSeconds(vs.popDelayTime);
      }
      // Waits for the asset bundle avatar to be created, so GetAvatar can find it.
      yield return StartCoroutine(GoeAvatarManager.Instance.CreateAssetBundleAvatar(nowWaveScr.gameObject, avaName, vs.guestAssetName, pos, rot, true));
      BriterenAvatar ava = GoeAvatarManager.Instance.GetAvatar(avaName, true);
      if ((bool)ava) {
        ava.SetScale(vs.scale);
        BriterenSupporterBattleController2 bc = ava.GetBattleController() as BriterenSupporterBattleController2;
        bc.GetSkillManager().SetSkillScale(vs.scale);
        // The guest is registered as a VictoryGuest battle object.
        Instance.AddBattleObject(ava.myGameObject, NorvaLix.UnitType.VictoryGuest);
        if (vs.popMode == BriterenWaveStage.VictoryGuestPopMode.FadeIn) {
          // FadeIn mode sets the alpha with (0, 0) before (1, 1), so the fade starts from the
          // first setting.
          bc.SetAlphaAnimation(0, 0);
          bc.SetAlphaAnimation(1, 1);
        }
        if (!string.IsNullOrEmpty(vs.victorySkillName)) {
          bc.GoDirectSkill(vs.victorySkillName);
        }
      }
    }
  }

  private System.Collections.IEnumerator startClearGUINextButton() {
    // Setting this flag makes every wait loop in startWinGUIState exit.
    cancelClearGUI = true;
    if ((bool)battleClearGUI) {
      battleClearGUI.ShowWindow(false);
    }
    // Only a stage level equal to ScoreBattleRank goes through the score window. That path stops
    // the music later, in startScoreGUINextButton.
    if (GoeDynamicStatusManager.Instance.SelectStageLV != GoeDynamicStatusManager.Instance.ScoreBattleRank) {
      GoeSoundManager2.Instance.StopBgm(0.5f);
      changeBattleState(BattleState.Result);
    } else {
      changeBattleState(BattleState.ScoreGUI);
    }
    yield break;
  }

  private System.Collections.IEnumerator startScoreGUINextButton() {
    GoeSoundManager2.Instance.StopBgm(0.5f);
    if ((bool)battleScoreGUI) {
      battleScoreGUI.ShowWindow(false);
    }
    changeBattleState(BattleState.Result);
    yield break;
  }
    
  /// <summary>
  /// Starts the lose screen. It records the loss, closes the battle menus and aids, plays the stage
  /// animation, moves the camera to the princess, optionally runs the lose tutorial, and then opens
  /// the game-over window with tips and voice.
  /// </summary>
  private System.Collections.IEnumerator startLoseState() {
    ResumeSnapshot(false, true);
    tutorialFreeContinue = false;
    resultWin = false;
    GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.Lose;
    battleShotLineManagerGUI.DelAllShotLine();
    GetArrowObject().SetActive(false);
    SetCameraControl(false);
    HideBattleTotalDamageManager();
    if ((bool)battleMenuGUI_H) {
      battleMenuGUI_H.ShowWindow(false);
    }
    if ((bool)battleMenuGUI_V) {
      battleMenuGUI_V.ShowWindow(false);
    }
    if ((bool)battleScene) {
      battleScene.CloseWebView();
    }
    if ((bool)battleMenuMissionGUI) {
      battleMenuMissionGUI.ShowWindow(false);
    }
    if ((bool)battleMenuMaskGUI) {
      battleMenuMaskGUI.ShowWindow(false);
    }
    SetPauseMenuOpenFlag(false);
    endTutorial();
    if ((bool)battleStageGUI) {
      battleStageGUI.SetActive(true);
    }
    // The stage GUI is reactivated before this wait so its animation can start afterwards.
    yield return new UnityEngine.WaitForSeconds(playerLoseIntervalTime);
    if ((bool)battleStageGUI) {
      battleStageGUI.SetPanelZ(true);
      battleStageGUI.StartAnimation(false);
    }
    yield return new UnityEngine.WaitForSeconds(0.5f);
    GetCameraScr().SetAutoCameraToPrincess(0.5f, 5f, false);
    yield return new UnityEngine.WaitForSeconds(0.5f);
    dispMask();
    // The lose tutorial is tried only outside chase treasure-ship and challenge stages. The
    // short-circuit means startTutorialLose is not even called there.
    if (!(GoeDynamicStatusManager.Instance.IsChaseTreasureShipBattle() || GoeDynamicStatusManager.Instance.isChallengeStage) && startTutorialLose()) {
      yield return StartCoroutine("waitTutorialLose");
    }
    if ((bool)battleOverGUI) {
      battleOverGUI.ShowWindow(true);
      battleOverGUI.SettingTips();
      if (GoePrincessVoiceManager.Instance != null) {
        GoePrincessVoiceManager.Instance.PlayBattleLoseVoice();
      }
    }
    yield break;
  }

  /// <summary>
  /// Plays the defeat before returning to the world map. Skipping is blocked for the first 0.9 s,
  /// while the lose sound and lose skills start, and EndBattle runs 3.5 s after the princess
  /// effect.
  /// </summary>
  private System.Collections.IEnumerator startLoseToWorldState() {
    winLoseEventSkipPermission = false;
    ResumeSnapshot(false);
    GoeSoundManager2.Instance.StopBgm(0.5f);
    yield return new UnityEngine.WaitForSeconds(0.4f);
    GoeSoundManager2.Instance.PlayAssetSe("P_LoseSound", loseSoundVolume);
    goLoseSkill();
    yield return new UnityEngine.WaitForSeconds(0.5f);
    winLoseEventSkipPermission = true;
    createPrincessEffectModel(false);
    yield return new UnityEngine.WaitForSeconds(3.5f);
    EndBattle();
    yield break;
  }

  private System.Collections.IEnumerator startRestartState() {
    yield break;
  }

  private System.Collections.IEnumerator startContinueState() {
    yield break;
  }

  private System.Collections.IEnumerator startScoreGUIState() {
    // The clear window's closing tween starts first. The score window opens 0.51 s later.
    if ((bool)battleClearGUI) {
      battleClearGUI.EndTween.Play(true);
    }
    yield return new UnityEngine.WaitForSeconds(0.51f);
    if ((bool)battleScoreGUI) {
      battleScoreGUI.ShowWindow(true);
      battleScoreGUI.Init();
    }
    yield break;
  }

  /// <summary>
  /// endProcess runs as a separate coroutine, so this state's coroutine returns at once.
  /// </summary>
  private System.Collections.IEnumerator startResultState() {
    StartCoroutine(endProcess());
    yield break;
  }

  /// <summary>
  /// Loops a skill preview forever. The first pass sets up the preview stage and records the
  /// starting positions of players, enemies and princess. Later passes either restore those
  /// positions or rebuild the stage, then replay the player skill, an optional princess-assisted
  /// shot, second attacks and enemy turns. The only exit is the yield break when playerUnits is
  /// null.
  /// </summary>
  private System.Collections.IEnumerator startPreViewState() {
    InitSkillPreView = false;
    battleCameraScr.GetCamera().enabled = false;
    if (BriterenCameraQuakeManager.Instance) {
      BriterenCameraQuakeManager.Instance.StopCameraQuake();
    }
    // The stage id, level and suffix are captured once and written back before each stage setup.
    int stageid = nowStageID;
    int stagelv = nowStageLv;
    string suffix = preViewSuffix;
    BriterenPlayerBattleController2 pbc = null;
    GoePrincessBattleController2 princessBc = null;
    bool shotMode = false;
    float shotAngle = 0;
    float shotPower = 0;
    UnityEngine.Vector3[] playersPos = null;
    float[] playersColliderHeight = null;
    UnityEngine.Quaternion[] playersRot = null;
    NorvaLix.DirMode[] playersDirMode = null;
    UnityEngine.Vector3 princessPos = UnityEngine.Vector3.zero;
    UnityEngine.Quaternion princessRot = UnityEngine.Quaternion.identity;
    System.Collections.Generic.List<UnityEngine.Vector3> enemyPos = new System.Collections.Generic.List<UnityEngine.Vector3>();
    bool isDestroyBattle = false;
    bool isLoadPreViewStage = true;
    UpdateSkillPreviewLabelCallback(nowStageID, preViewEquipItemID, preViewStartSkillNo, nowStageLv);
    // Asset bundles are preloaded once, before the loop.
    yield return StartCoroutine(startPreloadAssetBundles());
    while(true) {
      if (isLoadPreViewStage) {
        nowStageID = stageid;
        nowStageLv = stagelv;
        preViewSuffix = suffix;
        InitSkillPreView = false;
        // InitSkillPreView is false only while the stage is being set up.
        yield return StartCoroutine(setupPreViewStage(isDestroyBattle));
        InitSkillPreView = true;
        enemyPos.Clear();
        // Only existing enemies add a position. The restore loop below advances its index only for
        // existing enemies, so the two lists stay aligned.
        foreach (GoeEnemyBattleController2 ebc in enemyUnits) {
          if ((bool)ebc) {
            ebc.AddFeature(NorvaLix.UnitFeature.Enemy);
            ebc.NotifySetupPreView();
            ebc.SetDisplay(true);
            enemyPos.Add(ebc.myTransform.position);
          }
        }
        pbc = null;
        if (playerUnits == null) {
          yield break;
        }
        pbc = nowStageScr.myPutSkillPreViewPlayer.GetBC();
        shotAngle = 0;
        shotPower = 0;
        shotMode = false;
        princessBc = null;
        // A placed preview princess switches the preview to shot mode, taking its angle and power
        // from that placement.
        if (nowStageScr.myPutSkillPreViewPrincess != null) {
          princessBc = nowStageScr.myPutSkillPreViewPrincess.GetBC();
          shotAngle = nowStageScr.myPutSkillPreViewPrincess.shotAngle;
          shotPower = nowStageScr.myPutSkillPreViewPrincess.shotPower;
          shotMode = true;
        }
        // The arrays are indexed in playerUnits order, so the restore pass needs the same units in
        // the same order.
        playersPos = new UnityEngine.Vector3[playerUnits.Count];
        playersColliderHeight = new float[playerUnits.Count];
        playersRot = new UnityEngine.Quaternion[playerUnits.Count];
        playersDirMode = new NorvaLix.DirMode[playerUnits.Count];
        for (int i = 0; i < playerUnits.Count; i++) {
          // This cast assumes every player unit is a NorvaLixController2. A null entry would
          // throw when its transform is read.
          NorvaLixController2 bc = playerUnits[i] as NorvaLixController2;
          playersPos[i] = bc.myTransform.position;
          playersRot[i] = bc.myTransform.rotation;
          playersDirMode[i] = bc.GetDirMode();
          bc.AddBattleTurn();
          BriterenPlayerBattleController2 playerBc = bc as BriterenPlayerBattleController2;
          if ((bool)playerBc) {
            // The preview player gets the Player feature unless npcPreView is set. Every other
            // player unit gets Npc.
            if ((pbc == playerBc) && !npcPreView) {
              playerBc.AddFeature(NorvaLix.UnitFeature.Player);
            } else {
              playerBc.AddFeature(NorvaLix.UnitFeature.Npc);
            }
            playerBc.AddFeature(NorvaLix.UnitFeature.Preview);
            playersColliderHeight[i] = playerBc.GetColliderHeight();
          } else {
            playersColliderHeight[i] = 0f;
          }
        }
        princessPos = UnityEngine.Vector3.zero;
        princessRot = UnityEngine.Quaternion.identity;
        if (princessBc) {
          princessPos = princessBc.myTransform.position;
          princessRot = princessBc.myTransform.rotation;
        }
      } else {
        // The preview player is reactivated, re-parented to its placement and has its avatar reset
        // when the previous pass left it inactive.
        if (!pbc.myGameObject.activeSelf) {
          pbc.myGameObject.SetActiveRecursively(true);
          pbc.myTransform.parent = nowStageScr.myPutSkillPreViewPlayer.transform;
          pbc.myAvatar.ResetData();
        }
        int index = 0;
        foreach (NorvaLixController2 bc in playerUnits) {
          UnityEngine.Vector3 offset = UnityEngine.Vector3.zero;
          BriterenPlayerBattleController2 playerBc = bc as BriterenPlayerBattleController2;
          // Compensates for a power-up collider height change since capture. Example: a captured
          // height of 1.0 and a current height of 1.5 raise the unit by 0.5.
          if ((bool)playerBc && playerBc.CheckPowerUpSweets()) {
            float ch = playerBc.GetColliderHeight();
            offset.y = ch - playersColliderHeight[index];
          }
          bc.myTransform.position = playersPos[index] + offset;
          bc.myTransform.rotation = playersRot[index];
          bc.SetDirMode(playersDirMode[index], true);
          index++;
        }
        index = 0;
        foreach (GoeEnemyBattleController2 ebc in enemyUnits) {
          if ((bool)ebc) {
            ebc.myTransform.position = enemyPos[index];
            ebc.ResetAllSkillBuff(true);
            ebc.NotifyReSetupPreView();
            index++;
          }
        }
        if (princessBc) {
          princessBc.myTransform.position = princessPos;
          princessBc.myTransform.rotation = princessRot;
        }
      }
      resetAllPlayerSkillBuff(true);
      if (shotMode) {
        pbc.SetNowMode(NorvaLix.CharaMode.PreViewSet);
      }
      // One frame passes between resetting buffs and restarting the preview skill.
      yield return null;
      pbc.RestartSkillPreView();
      pbc.SetAlphaAnimation(1, 0);
      if (nowStageScr.myPutEnemys != null) {
        foreach (NorvaLixController2 bc in playerUnits) {
          BriterenPlayerBattleController2 playerBc = bc as BriterenPlayerBattleController2;
          if ((playerBc != null) && (playerBc != pbc)) {
            // cameraZoomSize is truncated to an index into the placed enemies (2.7 becomes 2).
            // Out-of-range values are ignored.
            int index = (int)playerBc.cameraZoomSize;
            if ((index >= 0) && (index < nowStageScr.myPutEnemys.Length)) {
              BriterenPutEnemy2 pene = nowStageScr.myPutEnemys[index];
              switch (pene.directPutStatus) {
              // PlayerDead kills the unit only when it is not already dead. StandbySkill runs the
              // named skill directly.
              case BriterenPutEnemy2.DirectPutStatus.PlayerDead:
                if (playerBc.GetNowMode() != NorvaLix.CharaMode.Dead) {
                  playerBc.SetDeadMode();
                  playerBc.GoDeadSkill();
                }
                break;
              case BriterenPutEnemy2.DirectPutStatus.StandbySkill:
                playerBc.GoDirectSkill(pene.StandbySkillName);
                break;
              default:
                break;
              }
            }
          }
        }
      }
      if (shotMode) {
        pbc.ResetDirLockTime();
        pbc.SetDirMode(NorvaLix.DirMode.Right, true);
        // Velocity is cleared only for a non-kinematic body, before the shot impulse is applied.
        if (!pbc.myRigidbody.isKinematic) {
          pbc.myRigidbody.velocity = UnityEngine.Vector3.zero;
          pbc.myRigidbody.angularVelocity = UnityEngine.Vector3.zero;
        }
      }
      yield return new UnityEngine.WaitForSeconds(0.5f);
      if (princessBc != null) {
        princessBc.GoNormalSkill(0);
        yield return new UnityEngine.WaitForSeconds(0.5f);
        if (nowStageScr.myPutSkillPreViewPrincess != null) {
          shotAngle = nowStageScr.myPutSkillPreViewPrincess.shotAngle;
          shotPower = nowStageScr.myPutSkillPreViewPrincess.shotPower;
        }
        // Rotating forward about the left axis tilts the shot upward. Example: an angle of 30
        // gives (0, 0.5, 0.866), which is then scaled by shotPower as an impulse.
        UnityEngine.Quaternion q = UnityEngine.Quaternion.AngleAxis(shotAngle, UnityEngine.Vector3.left);
        UnityEngine.Vector3 shotVector = q * UnityEngine.Vector3.forward;
        pbc.SetNowMode(NorvaLix.CharaMode.PreViewShot);
        pbc.SetDir(shotVector);
        pbc.SetDirMode(NorvaLix.DirMode.MoveRight);
        pbc.GoShotSkill();
        pbc.myRigidbody.AddForce(shotVector * shotPower, UnityEngine.ForceMode.Impulse);
        // The tap skill fires after tapSkillTime, and only if the shot unit is still running.
        // Times below 0.01 skip the step.
        if (nowStageScr.myPutSkillPreViewPrincess.tapSkillTime >= 0.01f) {
          yield return new UnityEngine.WaitForSeconds(nowStageScr.myPutSkillPreViewPrincess.tapSkillTime);
          if (pbc.IsRunning()) {
            pbc.SetNowMode(NorvaLix.CharaMode.TapSkill);
            pbc.GoTapSkill();
          }
        }
        if (nowStageScr.myPutSkillPreViewPrincess.endWaitTime >= 0.01f) {
          yield return new UnityEngine.WaitForSeconds(nowStageScr.myPutSkillPreViewPrincess.endWaitTime);
        }
      } else {
        pbc.GoNormalSkill();
        // Without a princess, the normal skill runs to the end of its interval and second-attack
        // mode before summons attack.
        while (pbc.IsSkillInterval()) {
          yield return new UnityEngine.WaitForSeconds(0.1f);
        }
        while (pbc.Is2ndAttackMode()) {
          yield return new UnityEngine.WaitForEndOfFrame();
        }
        System.Collections.Generic.List<BriterenSummonBattleController2> summons = createSummonAttackList(shotCount, NorvaLix.UnitType.Player);
        if (summons.Count > 0) {
          yield return StartCoroutine("startSummon2ndSkill", summons);
        }
      }
      if (nowStageScr.runSkillPreView2ndAttack) {
        // shotCount is set to the player count before the players' second skills run.
        shotCount = playerUnits.Count;
        yield return StartCoroutine("startPlayer2ndSkill");
        yield return new UnityEngine.WaitForSeconds(playerToEnemyIntervalTime);
      } else {
        yield return StartCoroutine("startEndTurnBuffSkill", true);
      }
      foreach (GoeEnemyBattleController2 ebc in enemyUnits) {
        if ((bool)ebc) {
          // Enemies with a buffed second attack start it without waiting. The others finish their
          // skill interval, or stop running, before the next enemy acts.
          bool isBuff2ndAttack = ebc.IsBuff2ndAttack();
          if (!isBuff2ndAttack) {
            ebc.GoNormalSkill();
            while (ebc.IsRunning() && ebc.IsSkillInterval()) {
              yield return null;
            }
          } else {
            ebc.GoBuff2ndAttack();
          }
        }
      }
      if (nowStageScr.runSkillPreViewResurrection) {
        yield return StartCoroutine("WaitAndNotifyTurnEnd");
      }
      yield return new UnityEngine.WaitForSeconds(nowStageScr.skillPreViewIntervalTime);
      // PREVIEW_TEST, and any loop count of 1 or less, replays on the same stage by restoring
      // positions. A loop count above 1 rebuilds the stage and advances the skill number
      // cyclically. Example: with 3 skills, number 2 becomes 0.
      if (GoeDynamicStatusManager.Instance.BattleData.skillPreviewType == NorvaLix.SkillPreviewType.PREVIEW_TEST) {
        isDestroyBattle = false;
        isLoadPreViewStage = false;
      } else if (preViewLoopCount > 1) {
        isDestroyBattle = true;
        isLoadPreViewStage = true;
        preViewStartSkillNo = (preViewStartSkillNo + 1) % preViewLoopCount;
      } else {
        isDestroyBattle = false;
        isLoadPreViewStage = false;
      }
      // The label is updated after the next skill number is chosen, so it shows the upcoming
      // preview.
      UpdateSkillPreviewLabelCallback(nowStageID, preViewEquipItemID, preViewStartSkillNo, nowStageLv);
    }
  }
}
