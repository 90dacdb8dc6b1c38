/*
 * Builds and dismantles the battle's units, runs per-unit bookkeeping such as buff ticks,
 * head-info display, win and lose skills and notifications, and decides whether a wave is won.
 * Character creation is handed to bchara, while most other methods loop over enemyUnits,
 * supporterUnits and playerUnits and usually skip entries that are null or not running. Player
 * shooting order is kept as a column behind the princess, spaced by playerComaIntervalZ.
 * nowStageScr and nowShotPlayer are shared state: activeWave sets them, and UpdateArrowPosition,
 * setAvatar and the march methods read them, so a wave must be activated before units are placed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorvaLix;

public partial class NorvaLixManager : MonoBehaviour
{
	/// <summary>
	/// Creates the princess, then the player, then the NPC party only when loadNpc is true.
	/// </summary>
	public void LoadAllPlayerAndPrincess(bool loadNpc)
	{
		// プリンセス生成
		bchara.CreatePrincessAvatar();
		// プレイヤーキャラ生成
		bchara.CreatePlayerAvatar();
		// NPC生成
		if(loadNpc == true) {
			bchara.CreatePlayerNpcParty();
		}
	}
	public IEnumerator WaitPlayerPrincessNpcFriendCharacter()
	{
		// Runs bchara's coroutine as a nested coroutine on this MonoBehaviour, so the caller
		// resumes only after that wait has finished.
		yield return StartCoroutine(bchara.WaitPlayerPrincessNpcFriendCharacter());
	}
	public void UpdatePrincessAvatar()
	{
		bchara.CreatePrincessAvatar();
	}
	public void UpdatePlayerAvatar()
	{
		bchara.CreatePlayerAvatar();
	}
	public void UpdatePlayerSkillLevel()
	{
		bchara.UpdatePlayerSkillLevel();
	}
	public void UpdatePlayerName()
	{
		bchara.UpdatePlayerName();
	}
	public void UpdatePlayerParam()
	{
		bchara.UpdatePlayerParam();
	}
	public void UpdateNpcAvatar()
	{
		// Rebuilds the NPC party with the same call LoadAllPlayerAndPrincess uses.
		bchara.CreatePlayerNpcParty();
	}
	public void UpdateNpcStatus()
	{
		bchara.UpdateNpcStatus();
	}
	
	public GameObject GetArrowObject()
	{
		return arrowObject;
	}
	public void UpdateArrowPosition()
	{
		// Does nothing when the stage has no player coma area object. Otherwise the arrow takes
		// that object's position with x forced to 30 and y raised by the current shooter's offset.
		// For example, an area at (0,1,5) with an offset of 0.5 puts the arrow at (30,1.5,5).
		if(nowStageScr.playerComaAreaObject) {
			Vector3 newPos = nowStageScr.playerComaAreaObject.transform.position;
			newPos.x = 30.0f;
			if(nowShotPlayer != null) newPos.y += nowShotPlayer.ShotLimeYOffSet;
			arrowObject.transform.position = newPos;
		}
	}

	// ルーレットのインスペクタ
	public void SetBattleRouletteGUI(NorvaLixRouletteGUI scr)
	{
		battleRouletteGUI = scr;
	}
	public void DelBattleRouletteGUI()
	{
		battleRouletteGUI = null;
	}
	// ポーズダイアログのインスペクタ
	public void SetBattlePauseGUI(NorvaLixPauseGUI scr)
	{
		battlePauseGUI = scr;
	}
	public void DelBattlePauseGUI()
	{
		battlePauseGUI = null;
	}
	
	private IEnumerator startDispAllCharacterHeadInfo(float delay, float overrideShowTime, float weakdelaytime)
	{
		// Waits delay seconds of scaled game time before showing the gauges and weak-point timer.
		yield return new WaitForSeconds(delay);
		
		dispAllCharacterHeadInfo(overrideShowTime, weakdelaytime);
	}
	private void dispAllCharacterHeadInfo(float overrideShowTime, float weakdelaytime)
	{
		// Defaults are 5 seconds for HP gauges and 3 seconds for weak points. An override above
		// 0.1 sets weak points to the override and gauges to the override plus 0.5, so 2 gives 2.5
		// and 2. Values of 0.1 or less, including 0, keep the defaults.
		float showTime = 5.0f;
		float weakShowTime = 3.0f;
		if(overrideShowTime > 0.1f) {
			showTime = overrideShowTime + 0.5f;
			weakShowTime = overrideShowTime;
		}
		
		if(battleHpManagerGUI) {
			foreach (NorvaLixController2 ec in enemyUnits) {
				// An enemy's gauge is shown only if it is running and also reports IsShowHpGauge.
				// Supporters need only be running.
				if(ec && ec.IsRunning() && ec.IsShowHpGauge()) {
					int id = ec.GetID();
					battleHpManagerGUI.ShowId(id, showTime);
				}
			}
			foreach (NorvaLixController2 sup in supporterUnits) {
				if(sup && sup.IsRunning()) {
					int id = sup.GetID();
					battleHpManagerGUI.ShowId(id, showTime);
				}
			}
			
			foreach (NorvaLixController2 pc in playerUnits) {
				if(pc) {
					// A player in any of the listed modes gets no gauge. Only players in the
					// remaining modes that are also running are shown.
					switch(pc.GetNowMode()) {
					case CharaMode.None:
					case CharaMode.Enter:
					case CharaMode.Set:
					case CharaMode.Pull:
					case CharaMode.ShotWait:
					case CharaMode.Shot:
					case CharaMode.Dead:
					case CharaMode.Out:
					case CharaMode.Win:
					case CharaMode.Lose:
					case CharaMode.Bullet:
					case CharaMode.RouletteWait:
					case CharaMode.DeadOut:
					case CharaMode.LoseAWave:
						break;
					default:
						if(pc.IsRunning()) {
							int id = pc.GetID();
							battleHpManagerGUI.ShowId(id, showTime);
						}
						break;
					}
				}
			}
		}
		
		// The weak-point timer is started even when there is no HP manager.
		if(battleShotLineManagerGUI) {
			battleShotLineManagerGUI.ShowWeakPointTimer(weakShowTime, weakdelaytime);
		}
	}

	public void SetBattleCamera(Camera cam, bool enableFlag)
	{
		// A null camera is ignored. The previous camera is disabled before it is replaced, so only
		// the new one can render, and only if enableFlag is true.
		if(cam) {
			if(mainBattleCamera) {
				mainBattleCamera.enabled = false;
			}
			mainBattleCamera = cam;
			mainBattleCamera.enabled = enableFlag;
			if(GoeSceneManager.Instance) {
				var vertical = GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL;
				// DontRequireReceiver keeps a camera without a SetVirtical handler from raising an
				// error. The flag is true only for the vertical screen aspect.
				mainBattleCamera.SendMessage("SetVirtical", vertical, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	public void ResetBattleCamera(bool enableFlag)
	{
		// Switches back to the camera owned by battleCameraScr.
		SetBattleCamera(battleCameraScr.GetCamera(), enableFlag);
	}

	private void activeWave(int waveIndex)
	{
		// Selects the stage for waveIndex and sets up the camera for it. If nowWaveScr is null,
		// the previous nowStageScr is kept and used as before.
		var isPreviewMode = battleMode==BattleMode.Preview;
		
		if(nowWaveScr) {
			nowStageScr = nowWaveScr.GetStageScr(waveIndex);
		}
		
		float stageOffsetZ = 0.0f;
		CameraClearFlags flags = CameraClearFlags.Nothing;
		// Game mode offsets the stage by -10 on z and clears nothing, while Preview uses +2 and
		// clears depth. Any other mode keeps 0 and Nothing.
		switch(battleMode) {
		case BattleMode.Game:
			stageOffsetZ = -10.0f;
			flags = CameraClearFlags.Nothing;
			break;
		case BattleMode.Preview:
			stageOffsetZ = 2.0f;
			flags = CameraClearFlags.Depth;
			break;
		}
		battleCameraScr.SetupStageParam(isPreviewMode, nowStageScr.cameraMinSize, nowStageScr.cameraMaxSize, nowStageScr.startCameraSize, stageOffsetZ, flags);

		// The 2D camera's depth is set one above the battle camera so it renders afterwards, on
		// top.
		battle2DCamera.depth = battleCameraScr.GetCamera().depth+1;

		// The shooter is cleared before the arrow is placed, so the arrow gets no shooter y offset
		// for the new wave.
		nowShotPlayer = null;
		UpdateArrowPosition();
		if(battleShotLineManagerGUI) {
			battleShotLineManagerGUI.DelAllShotLine();
		}
		
		if(nowWaveScr) {
			nowWaveScr.ActiveWave(waveIndex, GetBattleRankType());
		}
	}
	private IEnumerator startPreloadAssetBundles()
	{
		// Loads the listed bundles one at a time and waits for each before starting the next. A
		// null list or empty paths are skipped.
		if(preloadAssetBundles != null) {
			foreach (string assetPath in preloadAssetBundles) {
				if(!string.IsNullOrEmpty(assetPath)) {
					yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, assetPath, false));
				}
			}
		}
	}
	private void loadingWarningDialogMessage(NorvaLix.CallBackType Type)
	{
		// The dialog is removed and the close flag set the same way for every callback type.
		GoePopUpManager.Instance.RemoveDialog();
		switch(Type) {
		default:
		case CallBackType.OK:
			break;
		case CallBackType.CANCEL:
			break;
		}
		loadingWarningDialogClose = true;
	}

	private IEnumerator startBattleWarmup()
	{
		// ドロップアイテムウォームアップ
		int itemindex = 0;
		// Each drop prefab is instantiated once on the warmup layer and destroyed after
		// DROP_INTERVAL_TIME. MAX_PHASE_DATA copies are pre-pooled, and null prefabs are skipped.
		while(itemindex < dropItemPrefabs.Length) {
			GameObject itemobj = getDropItemPrefab(itemindex);
			if(itemobj) {
				GameObject tmpobj = GameObject.Instantiate(itemobj);
				setWarmupLayer(tmpobj);
				GameObject.Destroy(tmpobj, DROP_INTERVAL_TIME);
				BriterenObjectPoolManager.Instance.PrePooled(itemobj, MAX_PHASE_DATA, true);
			}
			itemindex++;
		}
		// The one-frame yields between stages spread the warmup work across frames.
		yield return null;
		// ダメージウォームアップ
		battleDamageManagerGUI.SetWarmupFlag(true);
		// The damage displays are placed at the battle camera's position with x set to 0. The
		// warmup flag stays on for all three AddDamage calls and PrePoolPrefab, and is turned off
		// afterwards.
		var dtpos = battleCameraScr.GetCamera().transform.position;
		dtpos.x = 0.0f;
		battleDamageManagerGUI.AddDamage(null, NorvaLixDamageGUI.DamageType.EnemyDamage, 1234567890, 0, dtpos, null);
		battleDamageManagerGUI.AddDamage(null, NorvaLixDamageGUI.DamageType.PlayerDamage, 1234567890, 0, dtpos, null);
		battleDamageManagerGUI.AddDamage(null, NorvaLixDamageGUI.DamageType.Coin, 1234567890, 0, dtpos, null);
		yield return null;
		// 描画プレファブを生成プール化する
		battleDamageManagerGUI.PrePoolPrefab();
		battleDamageManagerGUI.SetWarmupFlag(false);
		// キリン矢印ウォームアップ
		if(arrowObject) {
			// The arrow is active for one frame, then hidden again.
			arrowObject.SetActiveRecursively(true);
			yield return null;
			arrowObject.SetActiveRecursively(false);
		}
		yield return null;
		// ルーレットを閉じる
		if(battleRouletteGUI) battleRouletteGUI.Close();
		// The coroutine ends 0.1 seconds after the roulette is closed.
		yield return new WaitForSeconds(0.1f);
	}
	private void setWarmupLayer(GameObject obj)
	{
		// Moves the object and every descendant to layer 21. GetComponentsInChildren already
		// includes the root, so the last assignment repeats it.
		int layer = 21;
		Transform[] all = obj.GetComponentsInChildren<Transform>();
		foreach(Transform tr in all) {
			tr.gameObject.layer = layer;
		}
		obj.layer = layer;
	}

	private void dispAllStageUnits(GoeEnemyBattleController2 boss, bool resumeRecovery)
	{
		// Running enemies and supporters go to Standby. Their facing is reset only when
		// resumeRecovery is false: enemies face back and supporters face forward. The boss is the
		// only enemy not made visible here.
		foreach (GoeEnemyBattleController2 ec in enemyUnits) {
			if(ec && ec.IsRunning()) {
				ec.SetNowModeWithParts(CharaMode.Standby);
				if(!resumeRecovery) {
					ec.SetDir(Vector3.back);
				}
				if(ec != boss) {
					ec.SetDisplay(true, false);
				}
			}
		}
		foreach (BriterenSupporterBattleController2 sup in supporterUnits) {
			if(sup && sup.IsRunning()) {
				sup.SetNowModeWithParts(CharaMode.Standby);
				if(!resumeRecovery) {
					sup.SetDir(Vector3.forward);
				}
				sup.SetDisplay(true, false);
			}
		}
	}

	private void resetAllPlayerSkillBuffAtContinue()
	{
		// Only running players and supporters get the continue reset. Enemies keep their buffs.
		foreach (NorvaLixController2 pc in playerUnits) {
			if(pc && pc.IsRunning()) {
				pc.ResetSkillBuffAtContinue();
			}
		}
		foreach (NorvaLixController2 sup in supporterUnits) {
			if(sup && sup.IsRunning()) {
				sup.ResetSkillBuffAtContinue();
			}
		}
	}

	private void resetAllPlayerSkillBuff(bool forced)
	{
		// Running players and supporters lose all buffs through AbsoluteResetAllSkillBuff. The
		// forced argument does not change the behaviour.
		foreach (NorvaLixController2 pc in playerUnits) {
			if(pc && pc.IsRunning()) {
				pc.AbsoluteResetAllSkillBuff();
			}
		}
		foreach (NorvaLixController2 sup in supporterUnits) {
			if(sup && sup.IsRunning()) {
				sup.AbsoluteResetAllSkillBuff();
			}
		}
	}
	private void decrementAllSkillBuff(bool turnEnd, bool player, bool supporter, bool enemy)
	{
		// The three flags choose which groups are processed. turnEnd false calls
		// GroupTurnEndAllSkillBuff, and true calls DecrementAllSkillBuff. Only running units in
		// each group are touched.
		if(player) {
			foreach (NorvaLixController2 pc in playerUnits) {
				if(pc && pc.IsRunning()) {
					if(!turnEnd) {
						pc.GroupTurnEndAllSkillBuff();
					}else{
						pc.DecrementAllSkillBuff();
					}
				}
			}
		}
		if(supporter) {
			foreach (NorvaLixController2 sup in supporterUnits) {
				if(sup && sup.IsRunning()) {
					if(!turnEnd) {
						sup.GroupTurnEndAllSkillBuff();
					}else{
						sup.DecrementAllSkillBuff();
					}
				}
			}
		}
		if(enemy) {
			for (int i = 0; i < enemyUnits.Count; i++){
				if(enemyUnits[i] == null) continue;
				GoeEnemyBattleController2 scr = enemyUnits[i] as GoeEnemyBattleController2;
				if(scr && scr.IsRunning()) {
					if(!turnEnd) {
						scr.GroupTurnEndAllSkillBuff();
					} else {
						scr.DecrementAllSkillBuff();
					}
				}
			}
		}
	}
	private void CheckAndLossSkillBuffAtShot()
	{
		// Every non-null unit in all three lists is processed, whether it is running or not.
		for (int i = 0; i < playerUnits.Count; i++){
			if(playerUnits[i] == null) continue;
			NorvaLixController2 scr = playerUnits[i] as NorvaLixController2;
			scr.DecrementBuffWhenShot();
		}

		for (int i = 0; i < supporterUnits.Count; i++){
			if(supporterUnits[i] == null) continue;
			NorvaLixController2 scr = supporterUnits[i] as NorvaLixController2;
			scr.DecrementBuffWhenShot();
		}

		for (int i = 0; i < enemyUnits.Count; i++){
			if(enemyUnits[i] == null) continue;
			NorvaLixController2 scr = enemyUnits[i] as NorvaLixController2;
			scr.DecrementBuffWhenShot();
		}
	}
	
	private GameObject createPrincessEffectModel(bool win, float dispTime = 0f)
	{
		// A win uses princessYoroPrefab offset -5 on x from the princess. Otherwise
		// princessPunPrefab is used at +7. Returns null when the prefab is missing.
		GameObject effectprefab = null;
		float effectposmagn = 7.0f;
		if(win) {
			effectprefab = princessYoroPrefab;
			effectposmagn = -5.0f;
		}else{
			effectprefab = princessPunPrefab;
		}

		if(effectprefab == null) return null;
		GameObject instObj = Instantiate(effectprefab);
		if(instObj == null) return null;
		Transform instTransform = instObj.transform;
		instTransform.parent = battleObjectsNode;
		instTransform.position = (princessUnit.GetTransform().position)+new Vector3(effectposmagn, 0, 0);
		instTransform.rotation = Quaternion.identity;
		instTransform.localScale = Vector3.one;
		
		// With a positive dispTime the effect destroys itself after that many seconds. Otherwise
		// the caller must remove it.
		if(dispTime > 0.0f) {
			GameObject.Destroy(instObj, dispTime);
		}
		
		return instObj;
	}
	
	private void checkMissionClear(out int keriCount, out int keriMission, out int coinPercent)
	{
		// Outputs start at 0. Each of the three mission slots is checked, and a cleared slot gets
		// completeMissions set to 1. This method never sets a slot back to 0.
		keriCount = 0;
		keriMission = 0;
		coinPercent = 0;
		for(int miselem=0; miselem<3; miselem++) {
			Mission miskind = (Mission)GoeDynamicStatusManager.Instance.BattleData.missions[miselem];
			int misval = GoeDynamicStatusManager.Instance.BattleData.missionValues[miselem];
			bool missionclear = false;
			int totalcount = 0;
			switch(miskind) {
			// StageClear always counts as cleared once this runs.
			case Mission.StageClear:
				missionclear = true;
				break;
			case Mission.ShotCount:
				// A value of 0 or less clears the mission. Otherwise the mission clears when total
				// shots do not exceed the value, so a limit of 5 with 5 shots clears.
				if(misval <= 0) {
					missionclear = true;
				}
				totalcount = GoeDynamicStatusManager.Instance.BattleData.GetTotalShotCount(false);
				if(totalcount <= misval) {
					missionclear = true;
				}
				// If more than one slot has this kind, the last slot's numbers are what the
				// outputs return.
				keriCount = totalcount;
				keriMission = misval;
				break;
			case Mission.GetCoin:
				if(misval <= 0) {
					missionclear = true;
				}
				totalcount = GoeDynamicStatusManager.Instance.BattleData.GetTotalCrownCount();
				// Clears when the crown total reaches the value.
				if(totalcount >= misval) {
					missionclear = true;
				}
				if(misval <= 0) {
					coinPercent = 100;
				}else{
					// Integer percentage clamped to 0 to 100. For example, 30 crowns against a
					// value of 40 gives 3000/40 = 75, and 50 against 40 gives 125, clamped to 100.
					coinPercent = Mathf.Clamp(((totalcount*100)/misval), 0, 100);
				}
				break;
			}
			
			if(missionclear) {
				GoeDynamicStatusManager.Instance.BattleData.completeMissions[miselem] = 1;
			}
		}
	}
	
	private void goWinSkill(bool nextwave)
	{
		// The win action always happens, except on the last wave of a Lupin wave type, where
		// CheckSpecialRuleVictory decides.
		bool winAction = true;
		if(!nextwave && IsBattleWaveType(NorvaLix.BattleWaveType.Lupin)) {
			winAction = GoeDynamicStatusManager.Instance.BattleData.CheckSpecialRuleVictory();
		}
		
		if(princessUnit) {
			if(winAction) princessUnit.GoWinSkill();
		}
		foreach (BriterenPlayerBattleController2 pc in playerUnits) {
			if(pc && pc.IsRunning()) {
				if(winAction) {
					pc.SetNowMode(CharaMode.Win);
					// Running players switch to Win mode. The win skill, and the pet's, plays on
					// the last wave, or between waves only for players with runNextWaveWinSkill
					// set.
					if(!nextwave || pc.runNextWaveWinSkill) {
						pc.GoWinSkill();
						var pet = pc.GetMyPet();
						if(pet != null) {
							pet.GoWinSkill();
						}
					}
				}
			}
		}
		foreach (NorvaLixController2 sup in supporterUnits) {
			if(sup && sup.IsRunning()) {
				// Thieves play the lose skill between waves. On the last wave they play the win
				// skill only when the special-rule win failed. All other supporters always play
				// the win skill.
				if(IsThief(sup)) {
					if(nextwave == true) {
						sup.SetNowMode(CharaMode.Lose);
						sup.GoLoseSkill();
					} else {
						if(winAction == false) {
							sup.SetNowMode(CharaMode.Win);
							sup.GoWinSkill();
						}
					}
				}else{
					sup.SetNowMode(CharaMode.Win);
					sup.GoWinSkill();
				}
			}
		}
	}
	private void goLoseSkill()
	{
		// Only the princess reacts to a loss here.
		if(princessUnit) {
			princessUnit.GoLoseSkill();
		}
	}

	private bool checkNextPlayer()
	{
		// True as soon as any player is in None or RouletteWait mode. Entries are not null-checked
		// here.
		foreach (BriterenPlayerBattleController2 pc in playerUnits) {
			switch(pc.GetNowMode()) {
			case CharaMode.None:
			case CharaMode.RouletteWait:
				return true;
			}
		}
		return false;
	}

	private void setNextPlayer()
	{
		// Always clears the current shooter. In a forbid-shot battle, the roulette turns to the
		// first player that is running, not on the field and has no ForbidShot buff.
		nowShotPlayer = null;
		if(m_ForbidShotBattleData.IsForbidShotBattle) {
			for (int i = 0; i < playerUnits.Count; i++){
				if(playerUnits[i] == null) continue;
				BriterenPlayerBattleController2 scr = playerUnits[i] as BriterenPlayerBattleController2;
				if(!scr.IsRunning()) continue;
				if(scr.IsField()) continue;
				if(scr.GetBuff(BuffType.ForbidShot) != null) continue;
				battleRouletteGUI.RotateToCharacter(scr.GetID());
				break;
			}
		}
	}

	private void ShiftMarchPlayer(bool escape)
	{
		// プリンセスの正面が基準の列開始点
		Vector3 playerComaPos = nowStageScr.PrincessAreaObject.transform.position;
		// The column starts in front of the princess: x is set to 0, z is moved back by
		// playerComaStartZ and y is raised by 0.75.
		playerComaPos.x = 0;
		playerComaPos.z -= playerComaStartZ;
		playerComaPos.y += 0.75f;
		// With no roulette GUI, targetId stays 0 and is then compared against each player's ID as
		// usual.
		int targetId = 0;
		if(battleRouletteGUI != null) {
			targetId = battleRouletteGUI.selectIconId;
		}

		BriterenPlayerBattleController2 scr = null;
		Vector3 targetPos = playerComaPos;
		for (int i = 0; i < playerUnits.Count; i++){
			scr = playerUnits[i] as BriterenPlayerBattleController2;
			// Only players waiting in the roulette or in Set mode are moved. The selected player
			// either escapes to the head of the column or goes to the shot set position.
			if(scr.GetNowMode() == NorvaLix.CharaMode.RouletteWait ||
			   scr.GetNowMode() == NorvaLix.CharaMode.Set) {
				if(scr.GetID() == targetId) {
					if(escape) {
						scr.SetShotWaitPosition(playerComaPos);
						scr.MoveShotWaitPosition(0.5f);
					}else{
						scr.SetNowMode(NorvaLix.CharaMode.Set);
						scr.MoveShotSetPosition(0.5f);
					}
				}else{
					Vector3 marchPos = targetPos;
					scr.SetNowMode(NorvaLix.CharaMode.RouletteWait);
					if(escape) {
						// When escaping, the others shift one extra interval back to leave the
						// head slot for the selected player. For example, with a start at z -3 and
						// an interval of 2, the target takes -3 and the others take -5 and -7.
						marchPos.z -= playerComaIntervalZ;
					}
					scr.SetShotWaitPosition(marchPos);
					scr.MoveShotWaitPosition(0.5f);
					targetPos.z -= playerComaIntervalZ;
				}
			}
		}
	}
	private void forwardMarchPlayer()
	{
		// 手前から縦並びの列にする
		int targetCount = 0;
		// Collects RouletteWait players into the front of the array. The remaining slots stay null
		// and stay at the end, because a swap needs both entries to be non-null.
		BriterenPlayerBattleController2[] targetArray = new BriterenPlayerBattleController2[playerUnits.Count];
		BriterenPlayerBattleController2 scr = null;
		for(int i = 0; i < playerUnits.Count; i++){
			scr = playerUnits[i] as BriterenPlayerBattleController2;
			if(scr.GetNowMode() == NorvaLix.CharaMode.RouletteWait) {
				targetArray[targetCount] = scr;
				targetCount++;
			}
		}

		// ターゲット
		for(int i = 0; i < targetArray.Length-1; i++){
			// Orders by current wait z, largest first, so the player nearest the princess stays at
			// the front.
			for(int i2 = i+1; i2 < targetArray.Length; i2++) {
				BriterenPlayerBattleController2 small = targetArray[i];
				BriterenPlayerBattleController2 large = targetArray[i2];
				if(small && large) {
					if(large.GetShotWaitPosition().z > small.GetShotWaitPosition().z) {
						targetArray[i] = targetArray[i2];
						targetArray[i2] = small;
					}
				}
			}
		}
		
		Vector3 playerComaPos = nowStageScr.PrincessAreaObject.transform.position;
		playerComaPos.x = 0;
		playerComaPos.z -= playerComaStartZ;
		playerComaPos.y += 0.75f;
		// Reassigns the slots from the front, closing any gaps while keeping the existing order.
		for(int i = 0; i < targetArray.Length; i++){
			scr = targetArray[i];
			if(scr != null) {
				scr.SetShotWaitPosition(playerComaPos);
				scr.MoveShotWaitPosition(0.5f);
				playerComaPos.z -= playerComaIntervalZ;
			}
		}
	}

	private void setPlayerID(int id)
	{
		// コマンド
		int targetCount = -1;
		BriterenPlayerBattleController2 target = null;
		// Players are matched by their GameObject instance ID. An unknown ID, or a player already
		// in Set mode, is ignored.
		for (int i = 0; i < playerUnits.Count; i++){
			target = playerUnits[i] as BriterenPlayerBattleController2;
			if(id == target.myGameObject.GetInstanceID()) {
				targetCount = i;
				break;
			}
		}
		if(targetCount < 0) return;
		if(target.GetNowMode() == NorvaLix.CharaMode.Set) return;
		if(target.GetNowMode() == NorvaLix.CharaMode.RouletteWait) {
			// コマンド設定
			int id1 = targetCount;
			BriterenPlayerBattleController2 scr = playerUnits[id1] as BriterenPlayerBattleController2;
			bool firstPlayDemo = false;
			// If someone was already shooting, they go back to RouletteWait and take the newly
			// selected player's wait slot. The column is re-packed only when there was no previous
			// shooter.
			if(nowShotPlayer) {
				firstPlayDemo = true;
				nowShotPlayer.SetNowMode(NorvaLix.CharaMode.RouletteWait);
				Vector3 scr_shotwait = scr.GetShotWaitPosition();
				nowShotPlayer.SetShotWaitPosition(scr_shotwait);
				nowShotPlayer.MoveShotWaitPosition(0.5f);
			}
			nowShotPlayer = scr;
			nowShotPlayer.SetNowMode(NorvaLix.CharaMode.Set);
			nowShotPlayer.MoveShotSetPosition(0.5f);
			if(firstPlayDemo == false) {
				forwardMarchPlayer();
			}
			float playerscale = nowShotPlayer.myTransform.localScale.x;
			Vector3 princessComaPos = nowStageScr.PrincessAreaObject.transform.position;
			// The princess moves back by (scale×0.7)−0.7 on z. A scale of 1 gives no shift, and a
			// scale of 2 moves her 0.7 back.
			princessComaPos.z -= (playerscale*0.7f) - 0.7f;
			princessUnit.SetBasePosition(princessComaPos);
			princessUnit.SetTargetPosition(princessComaPos);
		}
	}

	public bool CheckWin()
	{
		// True when no enemy is running, including when the list is empty.
		foreach(NorvaLixController2 ec in enemyUnits) {
			if(ec && ec.IsRunning()) {
				return false;
			}
		}
		return true;
	}

	public bool CheckCoinSearch()
	{
		// True only for the three treasure ship battle types.
		switch(GoeDynamicStatusManager.Instance.SelectBattleType) {
		case GoeDynamicStatusManager.BattleType.TreasureShip:
		case GoeDynamicStatusManager.BattleType.ExTreasureShip:
		case GoeDynamicStatusManager.BattleType.ChaseTreasureShip:
			return true;
		}
		return false;
	}

	public bool CheckTiaraMode()
	{
		var type = GoeDynamicStatusManager.Instance.SelectBattleType;
		// True only for ExTreasureShip.
		if(type == GoeDynamicStatusManager.BattleType.ExTreasureShip) {
			return true;
		}
		return false;
	}
	
	public bool CheckTiaraMode(int waveIndex)
	{
		// True when the stage for that wave needs at least one tiara.
		return GoeDynamicStatusManager.Instance.BattleData.GetStageTiaraCount(waveIndex) > 0;
	}
	
	private bool checkWinOfTreasureShip()
	{
		// Besides every enemy being down, the current wave's crown and tiara totals must reach the
		// stage's required counts. Meeting exactly the required count is enough.
		if (CheckWin()==false) {
			return false;
		}
		var holdCoin = GoeDynamicStatusManager.Instance.BattleData.GetTotalCrownCount(nowWaveIndex);
		var necessarilyCoin = GoeDynamicStatusManager.Instance.BattleData.GetStageCoinCount(nowWaveIndex);
		if (holdCoin < necessarilyCoin) {
			return false;
		}
		var holdTiara = GoeDynamicStatusManager.Instance.BattleData.GetTotalTiaraCount(nowWaveIndex);
		var necessarilyTiara = GoeDynamicStatusManager.Instance.BattleData.GetStageTiaraCount(nowWaveIndex);
		if (holdTiara < necessarilyTiara) {
			return false;
		}
		return true;
	}
	
	public bool CheckWinGeneral()
	{
		// ChaseTreasureShip falls to the default and uses only the enemy check.
		switch(GoeDynamicStatusManager.Instance.SelectBattleType) {
		case GoeDynamicStatusManager.BattleType.TreasureShip:
		case GoeDynamicStatusManager.BattleType.ExTreasureShip:
			return checkWinOfTreasureShip();
		default:
			return CheckWin();
		}
	}

	private void inactivePrincess()
	{
		// Ends any running skill and resets the mode. The princess avatar is recycled even when
		// princessUnit is null.
		if(princessUnit) {
			BriterenSkillManager2 sm = princessUnit.GetSkillManager();
			if(sm) {
				sm.EndSkill();
			}
			princessUnit.SetNowMode(NorvaLix.CharaMode.None);
		}
		GoeAvatarManager.Instance.RecycleAvatar("princess");
	}

	private void inactiveAllPlayer()
	{
		foreach (NorvaLixController2 pc in playerUnits) {
			if(pc) {
				BriterenSkillManager2 sm = pc.GetSkillManager();
				if(sm) {
					sm.EndSkill();
					sm.StopMovingAnimationFlagOnly();
				}
				
				// Players whose avatar is a Transform-type BriterenTransformAvatar are left in
				// Transform mode. All others go to None.
				BriterenTransformAvatar avatar = pc.GetAvatar() as BriterenTransformAvatar;
				if(avatar != null && avatar.transformAvatarType == TransformAvatarType.Transform) {
					pc.SetNowMode(CharaMode.Transform);
				}
				else {
					pc.SetNowMode(NorvaLix.CharaMode.None);
				}
			}
		}
		// Recycles the player avatars and every NPC avatar key held in bchara.npc2ava.
		GoeAvatarManager.Instance.RecycleAvatar("player");
		GoeAvatarManager.Instance.RecycleAvatar("playerT");
		foreach (string key in bchara.npc2ava.Keys) {
			GoeAvatarManager.Instance.RecycleAvatar(key);
		}
	}

	private void inactiveFriend()
	{
		GoeAvatarManager.Instance.RecycleAvatar("friend");
		GoeAvatarManager.Instance.RecycleAvatar("friendT");
	}

	private void snedBattleRetryToAllPlayer()
	{
		// Notifies every non-null player, whether running or not. The three methods that follow do
		// the same for continue, destroy and win.
		foreach (BriterenPlayerBattleController2 pc in playerUnits) {
			if(pc) {
				pc.NotifyBattleRetry();
			}
		}
	}
	private void snedBattleContinueToAllPlayer(bool powerUpFlag)
	{
		foreach (BriterenPlayerBattleController2 pc in playerUnits) {
			if(pc) {
				pc.NotifyBattleContinue(powerUpFlag);
			}
		}
	}
	private void snedBattleDestroyToAllPlayer()
	{
		foreach (BriterenPlayerBattleController2 pc in playerUnits) {
			if(pc) {
				pc.NotifyBattleDestroy();
			}
		}
	}
	private void snedBattleWinToAllPlayer()
	{
		foreach (BriterenPlayerBattleController2 pc in playerUnits) {
			if(pc) {
				pc.NotifyBattleWin();
			}
		}
	}

	private BriterenAvatar setAvatar(string avaName, Vector3 pos, UnitType unittype, bool addColliderHeight = false, int petId = 0, string petAvaName = null)
	{
		// Returns null when the avatar manager has nothing for avaName. Otherwise the avatar is
		// registered as a battle object and its transform is reset to pos with identity rotation
		// and unit scale.
		BriterenAvatar avatar = GoeAvatarManager.Instance.GetAvatar(avaName, true);
		if(avatar == null) {
			return null;
		}
		AddBattleObject(avatar.myGameObject, unittype);
		avatar.myTransform.position = pos;
		avatar.myTransform.rotation = Quaternion.identity;
		avatar.myTransform.localScale = Vector3.one;

		// Players get renderer layer 31 and collider layer 18, and a non-kinematic rigidbody with
		// gravity. They start in RouletteWait facing right, with their shot position at the
		// stage's player coma area and their wait position at pos.
		if(unittype == UnitType.Player) {
			avatar.SetRendererLayer(31);
			avatar.SetColliderLayer(18);
			
			avatar.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
			avatar.GetComponent<Rigidbody>().isKinematic = false;
			avatar.GetComponent<Rigidbody>().useGravity = true;
			
			avatar.SetScale(1.0f);
			BriterenPlayerBattleController2 sca = avatar.GetBattleController() as BriterenPlayerBattleController2;
			sca.SetNowMode(CharaMode.RouletteWait);
			sca.SetDirMode(DirMode.Right, true);
			if(addColliderHeight == true) {
				AddColliderHeightPosition(sca);
			}
			
			sca.SetPlayerComaTransform(nowStageScr.playerComaAreaObject.transform);
			sca.SetShotPosition(nowStageScr.playerComaAreaObject.transform.position);
			sca.SetShotWaitPosition(pos);

			sca.GetSkillManager().SetSkillScale(1.0f);

			// Buff values come from the princess's equipment. The third argument is 0, and the
			// last one is the main and sub reflect damage reduction added together.
			sca.SetBuff(
			   GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.HpUp),
			   GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.AttackUp),
			   0,
			   GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.ReflectDamageReduction)+
			   GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.SubEffectType.ReflectDamageReduction));

			sca.SetAlphaAnimation(1.0f, 0.0f, false);
			sca.SetAlphaAnimation(1.0f, 0.0f, true);
			
			// A positive petId creates the pet avatar at the same position and links it to this
			// player's controller.
			if(petId > 0) {
				BriterenAvatar petava = setAvatar(petAvaName, pos, UnitType.Pet);
				if(petava != null) {
					petava.GetBattleController().SetParentBattleController(sca);
				}
			}
		}else if(unittype == UnitType.Princess) {
			// The princess uses layer 29 for both renderer and collider and is scaled to 1.25.
			avatar.SetRendererLayer(29);
			avatar.SetColliderLayer(29);
			avatar.SetScale(1.25f);
			avatar.StopSkillAnimation(true);
		}
		
		// Stops any leftover motion, so a non-kinematic body starts at rest at its new position.
		if(avatar.GetComponent<Rigidbody>() && !avatar.GetComponent<Rigidbody>().isKinematic) {
			avatar.GetComponent<Rigidbody>().velocity = Vector3.zero;
			avatar.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		}

		return avatar;
	}

	private void AddColliderHeightPosition(BriterenPlayerBattleController2 bc)
	{
		Vector3 pos = bc.myTransform.position;
		Vector3 pos2 = pos;
		// Raises the player by (colliderHeight−0.7)×model scale and never lowers them. For
		// example, a height of 1.5 at scale 2 lifts by 1.6, while a height of 0.5 gives 0.
		pos2.y += Mathf.Max((bc.colliderHeight-0.7f) * bc.mySkillManager.GetModelScale(), 0.0f);
		bc.myTransform.position = pos2;
	}
	
	private void playBattleBgm(int waveIndex)
	{
		if(nowWaveScr) {
			GoeStage2 stageScr = nowWaveScr.GetStageScr(waveIndex);
			// A stage with no BGM name leaves the current track playing. The same name as the
			// current track is not restarted, so BGM carries across waves that share it.
			if(stageScr && !string.IsNullOrEmpty(stageScr.bgmAssetName)) {
				if(nowBattleBgmName != null && stageScr.bgmAssetName.CompareTo(nowBattleBgmName) == 0) {
					return;
				}
				GoeSoundManager2.Instance.PlayAssetBgm(stageScr.bgmAssetName, stageScr.bgmVolume);
				nowBattleBgmName = stageScr.bgmAssetName;
			}
		}
	}
}
