/*
 * Handles what happens after a battle is lost or extended: continuing with a ticket, paying for an
 * extra wave, leaving the battle, and moving between battle states. The ticket handlers check and
 * deduct the stored ticket count, update the continue window, then either call ContinueBattle or
 * switch straight back to the Battle state. continueProcess rebuilds the player and pet units,
 * reapplies power-up scaling and ends by entering the Battle state. changeBattleState is the
 * single place that sets battleState, clears the per-state roulette and skill flags and starts the
 * matching state coroutine by name, which is what lets stopAllBattleStateCoroutine stop those
 * coroutines by the same names. EndBattle stops every coroutine on this object and runs the exit
 * path through endProcess, goMapSelect and startGoMapSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using CallBack;
using P31;
using Battle;

public partial class NorvaLixManager : MonoBehaviour
{
  /// <summary>
  /// Rebuilds the battle after a continue. With powerUpFlag true every unit gets the ContinueMax
  /// power-up; with it false each unit's own CheckPowerUpSweets result decides.
  /// </summary>
  IEnumerator continueProcess(bool powerUpFlag)
  {
    if (null != GoePrincessVoiceManager.Instance) {
      GoePrincessVoiceManager.Instance.PlayBattleContinueVoice(1.0f, 1.0f);
    }

    if (battlePrincessSkillGUI && powerUpFlag) {
      battlePrincessSkillGUI.ChangeActiveSkillButton(GoePrincessBattleController2.PrincessType.Player);
      battlePrincessSkillGUI.ChangeActiveSkillButton(GoePrincessBattleController2.PrincessType.Friend);
    }

    // The power-up choices are recorded per index now, before playerUnits is cleared, and are read
    // back by the same index once the list has been refilled after the resource loads.
    bool[] playerPowerUps = new bool[playerUnits.Count];
    if (powerUpFlag) {
      for (int i = 0; i < playerPowerUps.Length; ++i) {
        playerPowerUps[i] = true;
      }
    } else {
      for (int i = 0; i < playerUnits.Count; ++i) {
        BriterenPlayerBattleController2 bc = playerUnits[i] as BriterenPlayerBattleController2;
        playerPowerUps[i] = bc.CheckPowerUpSweets();
      }
    }

    // This reset runs on the current units here and again after the stage resources have been
    // reloaded, so the rebuilt units are covered too.
    resumeRecoveryTurn = false;
    resetAllPlayerSkillBuffAtContinue();
    snedBattleContinueToAllPlayer(powerUpFlag);
    inactiveAllPlayer();

    // despawn remaining ex bullets.
    if (battleObjectsNode) {
      // The children are copied to a list first, so despawning does not act on the Transform's
      // child enumeration while it is being walked.
      var trans = new List<Transform>();
      foreach (Transform t in battleObjectsNode) {
        trans.Add(t);
      }
      for (int i = 0; i < trans.Count; ++i) {
        NorvaLixController2 bc = trans[i].GetComponent<NorvaLixController2>();
        if (null != bc) {
          bool kill = false;
          // Only GoeExBulletBattleController objects are despawned; every other
          // NorvaLixController2 under the node is left in place.
          if (null != bc as GoeExBulletBattleController) { // high-speed ex bullet
            kill = true;
          }

          if (kill) {
            BriterenObjectPoolManager.Instance.Despawn(bc.gameObject);
          }
        }
      }
      trans.Clear();
    }

    // remove all icon.
    if (battleRouletteGUI) {
      battleRouletteGUI.AllDelIcon();
    }

    // param reset.
    playerUnits.Clear();
    nowShotPlayer = null;
    petUnits.Clear();

    if (battleCameraScr != null) {
      battleCameraScr.NotifyContinueProcess();
    }
    InitializeToaruEndymionStage();

    totalContinueCount++;
    battleContinueCount++;

    if (IsScoreAttackActivityBattle()) {
      GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddContinueCount();
    }

    if (arrowObject) {
      arrowObject.SetActive(false);
    }

    yield return StartCoroutine(loadBattleStagePrincessResource());
    yield return StartCoroutine(loadBattleStagePlayerResource());

    SetInstallationEquipParam();

    for (int i = 0; i < playerUnits.Count; ++i) {
      var bc = playerUnits[i] as BriterenPlayerBattleController2;
      if (playerPowerUps[i]) {
        // When a power-up was bought, every unit gets the ContinueMax type. Otherwise only units whose
        // sweets check passed get Continue.
        bc.StartBodyScalingIn(powerUpFlag ? NorvaLix.PowerUpType.ContinueMax : NorvaLix.PowerUpType.Continue, true);
        // Lifts the unit so the enlarged collider does not sink below its old footing. For
        // example, localScale.x 1.5 and colliderHeight 2 give scl 0.5 and a rise of 1.0; any scale
        // at or below 1 gives a rise of 0 through Mathf.Max. The scale is read right after
        // StartBodyScalingIn, so the rise depends on the scale that call has already set.
        Vector3 v = bc.myTransform.localScale;
        float scl = Mathf.Max((v.x - 1.0f), 0);
        float upy = bc.colliderHeight * scl;
        bc.myTransform.position += new Vector3(0, upy, 0);
      }
    }

    foreach (BriterenPlayerBattleController2 pbc in playerUnits) {
      if (pbc.IsRunning()) {
        pbc.GetAvatar().ChangeFace(BriterenAvatar.LooksType.Default);
        pbc.GetAvatar().StartBlink();
        pbc.GetAvatar().ResetCostume();
      }
    }

    for (int i = 0; i < petUnits.Count; ++i) {
      GoePetBattleController bc = petUnits[i] as GoePetBattleController;
      if (null != bc && bc.IsRunning()) {
        bc.GetAvatar().ResetFace();
        bc.GetAvatar().ResetCostume();
      }
    }

    resetAllPlayerSkillBuffAtContinue();

    SetCameraControl(true);
    dispMask(false);

    continueFlag = true;
    ClearPauseButtonInvisibleCount();

    nowWaveScr.NotifyBattleContinue();

    ReCreateNPCBuffList();

    battleMenuMissionGUI.SetContinueTimePosition();

    // The phase is set before changeBattleState because Unity runs a started coroutine
    // synchronously up to its first yield, so startBattleState sees Shot from its first step.
    battlePhase = NorvaLixManager.BattlePhase.Shot;

    changeBattleState(NorvaLixManager.BattleState.Battle);
  }

  /// <summary>
  /// StopAllCoroutines halts every coroutine on this MonoBehaviour, including the state and turn
  /// coroutines. Setting battleState to None without calling changeBattleState means no new state
  /// coroutine is started.
  /// </summary>
  public void EndBattle()
  {
    StopAllCoroutines();

    battleState = NorvaLixManager.BattleState.None;
    StartCoroutine(endProcess());
  }

  /// <summary>
  /// Music is stopped (0.5 fade) and an abort is sent only on a loss, and the abort is skipped
  /// while debugMessageObject exists. The map change waits until the fade has finished and the
  /// "friend" avatar has been destroyed.
  /// </summary>
  IEnumerator endProcess()
  {
    NorvaLixResume.Instance.EndResumeProcess(GoeUserStatusManager.Instance.SelectSlot);

    if (!resultWin) {
      GoeSoundManager2.Instance.StopBgm(0.5f);
    }

    GoePopUpManager.Instance.DrawWaitCircle(true);
    yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));

    GoeAvatarManager.Instance.DestroyAvatar("friend");

    if (!resultWin && null == debugMessageObject) {
      yield return StartCoroutine(SendBattleAbort());
    }

    goMapSelect();
  }

  /// <summary>
  /// Tears the battle down, turns off multi-touch, and hands the scene change to a coroutine.
  /// </summary>
  void goMapSelect()
  {
    DestroyBattle(true);

    Input.multiTouchEnabled = false;

    StartCoroutine(startGoMapSelect());
  }

  IEnumerator startGoMapSelect()
  {
    // Waits one frame before asking the scene to go to map select.
    yield return null;

    if (battleScene) {
      battleScene.GoMapSelect();
    }
  }


  /// Continue OK.
  IEnumerator continueOkProcess()
  {
    // The free tutorial continue spends no ticket; the flag is cleared after the server call, so
    // it is used only once.
    if (tutorialFreeContinue) {
      yield return StartCoroutine(startTutorialSendServer());
      tutorialFreeContinue = false;
    } else {
      int nowRedTicket = GoeUserStatusManager.Instance.getTicket(true);
      // With no premium tickets the coroutine stops here without continuing; the dialog's callback
      // re-enables the continue window so another choice can be made.
      if (nowRedTicket <= 0) {
        CallBack.CallBack cb = new CallBack.CallBack(continueTicketZeroErrorDialogMessage);
        GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000036, null);
        yield break;
      }

      yield return new WaitForSeconds(0.3f);

      // One ticket is taken from the count read before the 0.3 s wait, the new value is saved, and
      // usePremiumTicketNum counts the spend.
      nowRedTicket--;
      GoeUserStatusManager.Instance.saveTicket(true, nowRedTicket);
      usePremiumTicketNum++;
      battleContinueGUI.SetTicketCount(nowRedTicket, true, false);
      battleContinueGUI.ShowWindow(false);
    }

    ContinueBattle(true);
  }

  /// <summary>
  /// Same flow as continueOkProcess but spends a continue ticket and passes false to ContinueBattle
  /// where the premium path passes true.
  /// </summary>
  IEnumerator continueTicketOkProcess()
  {
    int nowContinueTicket = GoeUserStatusManager.Instance.getContinueTicket();
    if (nowContinueTicket <= 0) {
      CallBack.CallBack cb = new CallBack.CallBack(continueTicketZeroErrorDialogMessage);
      GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000085, null);
      yield break;
    }

    yield return new WaitForSeconds(0.3f);

    nowContinueTicket--;
    GoeUserStatusManager.Instance.saveContinueTicket(nowContinueTicket);
    userContinueTicketNum++;
    battleContinueGUI.SetTicketCount(GoeUserStatusManager.Instance.getTicket(true), true, false);
    battleContinueGUI.ShowWindow(false);

    ContinueBattle(false);
  }

  /// <summary>
  /// Closes the error dialog, re-enables the continue buttons and clears the recorded selection, so
  /// the player is back at the choice.
  /// </summary>
  void continueTicketZeroErrorDialogMessage(NorvaLix.CallBackType Type)
  {
    GoePopUpManager.Instance.RemoveDialog();

    battleContinueGUI.EnableButton();
    battleContinueGUI.selectButtonInfo = NorvaLixContinueGUI.SelectButtonInfo.None;
  }


  /// <summary>
  /// usePayWaveTicket 1 records payment with premium tickets; the continue-ticket variant sets 2.
  /// If battleExShipBonusGUI is missing, useTiaraTicketBetNum keeps its earlier value as the cost.
  /// </summary>
  IEnumerator payWaveOkProcess()
  {
    usePayWaveTicket = 1;

    if (battleExShipBonusGUI) {
      useTiaraTicketBetNum = battleExShipBonusGUI.useTicketNum;
    }

    int nowRedTicket = GoeUserStatusManager.Instance.getTicket(true);

    yield return new WaitForSeconds(0.3f);

    int needRedTicket = useTiaraTicketBetNum;
    // The whole bet is taken at once: 10 tickets with a bet of 3 saves 7 and adds 3 to
    // totalPayWaveTicketCount.
    nowRedTicket -= needRedTicket;
    GoeUserStatusManager.Instance.saveTicket(true, nowRedTicket);
    totalPayWaveTicketCount += needRedTicket;
    battleContinueGUI.SetTicketCount(nowRedTicket, true, false);
    battleContinueGUI.ShowWindow(false);

    if (battleExShipBonusGUI) {
      battleExShipBonusGUI.SetAllActive(false);
    }

    // resultWin is cleared because the battle goes on into the paid wave rather than ending.
    resultWin = false;
    SetCameraControl(true);

    if (battleStageGUI) {
      battleStageGUI.SetPanelZ(false);
      battleStageGUI.StartAnimation(true);
    }

    battlePhase = NorvaLixManager.BattlePhase.Shot;

    changeBattleState(NorvaLixManager.BattleState.Battle);
  }

  /// <summary>
  /// Mirror of payWaveOkProcess, paid with continue tickets and totalled in
  /// totalPayWaveContinueTicketCount.
  /// </summary>
  IEnumerator payWaveContinueTicketOkProcess()
  {
    usePayWaveTicket = 2;

    if (battleExShipBonusGUI) {
      useTiaraTicketBetNum = battleExShipBonusGUI.useTicketNum;
    }

    int nowContinueTicket = GoeUserStatusManager.Instance.getContinueTicket();

    yield return new WaitForSeconds(0.3f);

    int needRedTicket = useTiaraTicketBetNum;
    nowContinueTicket -= needRedTicket;
    GoeUserStatusManager.Instance.saveContinueTicket(nowContinueTicket);
    totalPayWaveContinueTicketCount += needRedTicket;
    battleContinueGUI.SetTicketCount(nowContinueTicket, true, false);
    battleContinueGUI.ShowWindow(false);

    if (battleExShipBonusGUI) {
      battleExShipBonusGUI.SetAllActive(false);
    }

    resultWin = false;
    SetCameraControl(true);

    if (battleStageGUI) {
      battleStageGUI.SetPanelZ(false);
      battleStageGUI.StartAnimation(true);
    }

    battlePhase = NorvaLixManager.BattlePhase.Shot;

    changeBattleState(NorvaLixManager.BattleState.Battle);
  }

  /// <summary>
  /// Every transition clears the roulette and princess-skill flags. pauseMenuFlag starts true and
  /// is cleared by every started state except Battle and ScoreGUI. MvpBounus and any state missing
  /// from the second switch start no coroutine and leave pauseMenuFlag true.
  /// </summary>
  void changeBattleState(NorvaLixManager.BattleState state)
  {
    battleState = state;
    rouletteFlag = false;
    rouletteUpdate = false;

    princessSkillFlag = false;
    princessSkillUpdate = false;
    pauseMenuFlag = true;

    // During a resume, the setup states (Init, Enter, Restart, Continue, Result, PreView,
    // ResumeRecovery) keep the resume process open, and the play and post-battle states close it.
    // For example, startResumeRecoveryState moves to Init with the resume still open, and a later
    // move to Battle ends it.
    bool isResume = NorvaLixResume.Instance.IsResumeProcess();
    if (isResume) {
      switch(battleState) {
        case NorvaLixManager.BattleState.Init:
        case NorvaLixManager.BattleState.Enter:
        case NorvaLixManager.BattleState.Restart:
        case NorvaLixManager.BattleState.Continue:
        case NorvaLixManager.BattleState.Result:
        case NorvaLixManager.BattleState.PreView:
        case NorvaLixManager.BattleState.ResumeRecovery:
          break;
        case NorvaLixManager.BattleState.Battle:
        case NorvaLixManager.BattleState.WinWait:
        case NorvaLixManager.BattleState.Win:
        case NorvaLixManager.BattleState.WinGUI:
        case NorvaLixManager.BattleState.Lose:
        case NorvaLixManager.BattleState.MvpBounus:
        case NorvaLixManager.BattleState.LoseToWorld:
        case NorvaLixManager.BattleState.NextWave:
        case NorvaLixManager.BattleState.SelectExWave:
        case NorvaLixManager.BattleState.SelectPayWave:
        case NorvaLixManager.BattleState.ScoreGUI:
          NorvaLixResume.Instance.EndResumeProcess(GoeUserStatusManager.Instance.SelectSlot);
          break;
        default:
          break;
      }
    }

    // States are started by string name because Unity's StopCoroutine(string) only stops
    // coroutines that were started with that same string.
    switch(battleState) {
      case NorvaLixManager.BattleState.Init:
        pauseMenuFlag = false;
        StartCoroutine("startInitState");
        break;
      case NorvaLixManager.BattleState.Enter:
        pauseMenuFlag = false;
        StartCoroutine("startEnterState");
        break;
      case NorvaLixManager.BattleState.Battle:
        StartCoroutine("startBattleState");
        break;
      case NorvaLixManager.BattleState.WinWait:
        pauseMenuFlag = false;
        StartCoroutine("startWinWaitState");
        break;
      case NorvaLixManager.BattleState.Win:
        pauseMenuFlag = false;
        StartCoroutine("startWinState");
        break;
      case NorvaLixManager.BattleState.WinGUI:
        pauseMenuFlag = false;
        StartCoroutine("startWinGUIState");
        break;
      case NorvaLixManager.BattleState.Lose:
        pauseMenuFlag = false;
        StartCoroutine("startLoseState");
        break;
      case NorvaLixManager.BattleState.Restart:
        pauseMenuFlag = false;
        StartCoroutine("startRestartState");
        break;
      case NorvaLixManager.BattleState.Continue:
        pauseMenuFlag = false;
        StartCoroutine("startContinueState");
        break;
      case NorvaLixManager.BattleState.ScoreGUI:
        StartCoroutine("startScoreGUIState");
        break;
      case NorvaLixManager.BattleState.Result:
        pauseMenuFlag = false;
        StartCoroutine("startResultState");
        break;
      case NorvaLixManager.BattleState.PreView:
        pauseMenuFlag = false;
        StartCoroutine("startPreViewState");
        break;
      case NorvaLixManager.BattleState.LoseToWorld:
        pauseMenuFlag = false;
        StartCoroutine("startLoseToWorldState");
        break;
      case NorvaLixManager.BattleState.NextWave:
        pauseMenuFlag = false;
        StartCoroutine("startNextWaveState");
        break;
      case NorvaLixManager.BattleState.SelectExWave:
        pauseMenuFlag = false;
        StartCoroutine("startSelectExWaveState");
        break;
      case NorvaLixManager.BattleState.ResumeRecovery:
        pauseMenuFlag = false;
        StartCoroutine("startResumeRecoveryState");
        break;
      case NorvaLixManager.BattleState.SelectPayWave:
        pauseMenuFlag = false;
        StartCoroutine("startSelectPayWaveState");
        break;
    }
  }

  /// <summary>
  /// WaitForSeconds uses scaled time, so a change to Time.timeScale stretches or shortens the delay
  /// before the transition.
  /// </summary>
  IEnumerator waitChangeBattleState(NorvaLixManager.BattleState state, float time)
  {
    yield return new WaitForSeconds(time);
    changeBattleState(state);
  }

  /// <summary>
  /// Stops the named state and turn coroutines, plus the tutorial and auto-NPC ones, without
  /// changing battleState; a coroutine started by IEnumerator rather than by name is not affected.
  /// </summary>
  void stopAllBattleStateCoroutine()
  {
    StopCoroutine("startInitState");
    StopCoroutine("startEnterState");
    StopCoroutine("startBattleState");
    StopCoroutine("startWinWaitState");
    StopCoroutine("startWinState");
    StopCoroutine("startWinGUIState");
    StopCoroutine("startLoseState");
    StopCoroutine("startRestartState");
    StopCoroutine("startContinueState");
    StopCoroutine("startScoreGUIState");
    StopCoroutine("startResultState");
    StopCoroutine("startNextWaveState");
    StopCoroutine("startSelectExWaveState");
    StopCoroutine("startResumeRecoveryState");
    StopCoroutine("startSelectPayWaveState");

    // turn
    StopCoroutine("startPetSkill");
    StopCoroutine("startPlayer2ndSkill");
    StopCoroutine("startSummonSkillByNowShotPlayer");
    StopCoroutine("startSummon2ndSkill");
    StopCoroutine("startEnemy2ndSkill");
    StopCoroutine("startWaitAllPlayerAction");
    StopCoroutine("startGimmick2ndSkill");
    StopCoroutine("runEnemy2ndAttack");
    StopCoroutine("runGimmick2ndAttack");
    StopCoroutine("startSupporter2ndSkill");
    StopCoroutine("waitPlayerGroupSkillIntervalTime");
    StopCoroutine("WaitAndNotifyTurnEnd");
    StopCoroutine("WaitForPlayersSkillFinish");
    StopCoroutine("WaitForMySkillFinish");
    StopCoroutine("startEndTurnBuffSkill");
    StopCoroutine("startVictoryGuestSupporters");

    // extra
    stopTutorialCoroutine();

    // auto NPC
    StopCoroutineForAutoNPC();
  }

  // 勝利待ち: 味方のスキルが終わってから勝利へ
  IEnumerator startWinWaitState()
  {
    yield return StartCoroutine(WaitForPlayersSkillFinish());
    changeBattleState(NorvaLixManager.BattleState.Win);
  }

  /// <summary>
  /// Restores an interrupted battle from resume data. resumeRecoveryTurn set here is cleared again
  /// by continueProcess.
  /// </summary>
  IEnumerator startResumeRecoveryState()
  {
    resumeRecoveryFlag = true;
    resumeRecoveryTurn = true;

    NorvaLixResume.Instance.StartResumeProcess();
    ResumeRecoveryDataMember();

    int stageId, rank, waveIndex, battleType, friendCode, friendFlag;
    // Only waveIndex is used from the stage info here.
    NorvaLixResume.Instance.GetStageInfo(out stageId, out rank, out waveIndex, out battleType, out friendCode, out friendFlag);
    nowWaveIndex = waveIndex;

    NorvaLixResume.Instance.GetDynamicStatusManagerData();

    // Premium tickets already spent in the interrupted battle are taken off the stored count: 12
    // stored with 2 used saves 10. Gold is overwritten with the saved resume value.
    int ticket = GoeUserStatusManager.Instance.getTicket(true);
    ticket -= GetTotalBattleUsePremiumTicketCount();
    GoeUserStatusManager.Instance.saveTicket(true, ticket);
    GoeUserStatusManager.Instance.SaveGold(NorvaLixResume.Instance.GetGoldCount());

    // Init is one of the setup states, so the resume process stays open through it.
    changeBattleState(NorvaLixManager.BattleState.Init);
    yield break;
  }
}
