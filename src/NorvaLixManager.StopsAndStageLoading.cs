/*
 * Drives pauses and stage setup for the battle manager. Scene stop and time stop are guarded flag
 * pairs that fan out to the skill pool, the battle camera and the current wave stage. Battle-type
 * queries read the current rank, stage level, wave index and stage scripts. Resume recovery
 * restores saved counters, then characters, gimmicks, items and summons, then the stage GUI. The
 * loading coroutines pick a stage asset name, wait for the asset bundle, instantiate it as a child
 * of this object and wire the cameras and the first wave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class NorvaLixManager : MonoBehaviour
{
	#region property
	/// <summary>
	/// A second call while a stop is active is ignored, so the first call's duration wins. The end
	/// time is kept as an absolute Time.time value. The battle camera script stays disabled until
	/// EndSceneStop.
	/// </summary>
	public void StartSceneStop(float time)
	{
		if(sceneStopFlag)	return;

		sceneStopFlag = true;
		sceneStopEndTime = Time.time + time;
		battleCameraScr.enabled = false;
		GoeSkillPoolManager.Instance.AllHitStop(time);
	}

	public void EndSceneStop()
	{
		// The flag check means a stray call without a matching start leaves the camera script
		// untouched.
		if(sceneStopFlag)
		{
			battleCameraScr.enabled = true;
			sceneStopFlag = false;
		}
	}
	public bool IsSceneStop() { return sceneStopFlag; }

	public void StartTimeStop()
	{
		// Nested starts are ignored. The skill pool is frozen first, then the current wave stage
		// if one is loaded. EndTimeStop undoes both in the same order.
		if(sceneTimeStopFlag)	return;
		
		sceneTimeStopFlag = true;
		GoeSkillPoolManager.Instance.StartAllTimeStop();

		if(nowWaveScr != null)
		{
			nowWaveScr.StartTimeStop();
		}
	}
	public void EndTimeStop()
	{
		// Only a call that follows a real StartTimeStop resumes the pool and the wave, so
		// unmatched ends do nothing.
		if(sceneTimeStopFlag==false)	return;
		
		sceneTimeStopFlag = false;
		GoeSkillPoolManager.Instance.EndAllTimeStop();

		if(nowWaveScr != null)
		{
			nowWaveScr.EndTimeStop();
		}
	}
	public bool IsSceneTimeStop() { return sceneTimeStopFlag; }

	public bool CheckSearchGimmickRunning()
	{
		// 時間停止中で 謎を動かない,時謎々はすとゆっぷにされている
		if(IsSceneTimeStop() && disableTimeStopTheSearchGimmick)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// 時間停止電梯谜題 時間停止期間,不允許 謎 動作
	/// </summary>
	public void SetDisableTimeStopTheSearchGimmick(bool sw)
	{
		disableTimeStopTheSearchGimmick = sw;
	}

	public void SetPauseMenuOpenFlag(bool flag)
	{
		pauseMenuOpenFlag = flag;
	}
	private bool IsPauseMenuOpen()
	{
		return pauseMenuOpenFlag;
	}

	public bool IsRunningOtherProcess()
	{
		// Reports true when the pause menu flag is set, or when the princess skill window exists
		// and reports itself open.
		if(IsPauseMenuOpen())
		{
			return true;
		}
		else if( battlePrincessSkillGUIWindow
			  && battlePrincessSkillGUIWindow.IsPrincessSkillWindowOpen())
		{
			return true;
		}
		return false;
	}

	public int GetTotalBattleUsePremiumTicketCount()
	{
		// Sums the premium tickets spent directly and the tickets spent on paid waves. For
		// example, 2 plus 1 gives 3.
		int totalTicketCount = 0;
		
		totalTicketCount += usePremiumTicketNum;
		totalTicketCount += totalPayWaveTicketCount;

		return totalTicketCount;
	}

	public void UpdateTicket()
	{
		// Takes the stored premium ticket count and subtracts the battle total, then saves the
		// result. With 10 stored and 3 used, 7 is saved. Each call subtracts the full battle total
		// again from whatever is stored at that moment.
		if(battleScene == null)	return;

		int nowTicketCount = GoeUserStatusManager.Instance.getTicket(true);
		int useTicketCount = 0;

		useTicketCount = GetTotalBattleUsePremiumTicketCount();

		nowTicketCount -= useTicketCount;
		GoeUserStatusManager.Instance.saveTicket(true, nowTicketCount);
	}

	public NorvaLix.BattleRankType GetBattleRankType()
	{
		return nowRankType;
	}

	public bool IsSkillPreView()
	{
		return battleMode == BattleMode.Preview;
	}
	// 搏死戦かどうかのチェック
	public bool IsUltimateBattle()
	{
		// True only for the Ultimate rank.
		return GetBattleRankType() == NorvaLix.BattleRankType.Ultimate;
	}
	// 属性戦かどうかのチェック
	public bool IsAttributeBattle()
	{
		// True for any forced attribute battle, and for any rank other than Normal, Ultimate
		// included.
		return m_ForcedAttributeBattleData.IsForcedAttributeBattle() || GetBattleRankType() != NorvaLix.BattleRankType.Normal;
	}
	// 強制属性戦かどうかのチェック
	public bool IsForcedAttributeBattle()
	{
		return m_ForcedAttributeBattleData.IsForcedAttributeBattle();
	}
	// 次に進む時にプレイヤーをHPMAXの状態で引っ越すかどうかチェック
	private bool IsResurrectedPlayerNextWave()
	{
		// Returns false only for an attribute battle that is not a forced-attribute resurrection
		// battle. Normal battles and resurrection battles return true.
		if (IsAttributeBattle() && false == m_ForcedAttributeBattleData.IsForcedAttributeResurrectionBattle())
		{
		    return false;
		}
		return true;
	}
	// スコアアタック戦かどうかのチェック
	public bool IsScoreAttackBattle()
	{
		bool flag = false;

		// Preview mode is excluded first. Otherwise the result depends only on nowStageLv being
		// exactly 15.
		if(battleMode == BattleMode.Preview)		return false;
		
		if(nowStageLv == 15)	flag = true;

		return flag;
	}
	// スコアアタックのイベント戦かどうかのチェック
	public bool IsScoreAttackActivityBattle()
	{
		// True only for a score attack battle whose current wave is not an ex wave.
		if(IsScoreAttackBattle()==false)	return false;

		if(IsExWaveBattle())	return false;
		return true;
	}
	// 現在の波が拡張波かどうか	
	public bool IsExWaveBattle()
	{
		return GoeDynamicStatusManager.Instance.BattleData.CheckExWave(nowWaveIndex);
	}
	// バトルステージがこのタイプかどうかチェック
	public bool IsBattleStageType(NorvaLix.BattleStageType battleStageType)
	{
		// Reads the stage type from the wave stage and returns false while no wave stage is
		// loaded.
		if (nowWaveScr != null)
		{
		    return nowWaveScr.battleStageType == battleStageType;
		}
		return false;
	}
	// ステージ波がこのバトルタイプかどうかチェック
	public bool IsBattleWaveType(NorvaLix.BattleWaveType battleWaveType)
	{
		// Unlike IsBattleStageType, this reads the single stage script nowStageScr.
		if(nowStageScr !=null && nowStageScr.battleWaveType == battleWaveType)
		{
			return true;
		}

		return false;
	}

	// 指定のBuffがこのステージがもってるかどうかチェック
	public int GetBuffBitFlag(NorvaLix.BuffType[] buffs)
	{
		// A null or empty array gives 0, the same as an array holding only None entries.
		if(buffs !=null && buffs.Length>0)
		{
			int bitFlag = 0;
		   	for(int index=0; index<buffs.Length; index++)
			{
				NorvaLix.BuffType buff = buffs[index];
				// None entries add no bit; any other buff sets bit (int)buff, e.g. a buff with
				// value 3 sets 1 << 3 = 8.
				if(buff == NorvaLix.BuffType.None)	continue;

				bitFlag = bitFlag | (1 << (int)buff);
			}
			return bitFlag;
		}
		return 0;
	}

	#endregion

	#region event drop item

	/// <summary>
	/// The int overload casts straight to the enum, so the index must be a valid drop type value.
	/// </summary>
	GameObject getDropItemPrefab(int index)
	{
		return getDropItemPrefab((NorvaLix.DropItemType)index);
	}
	// ドロップアイテムプレハブにとって（）
	GameObject getDropItemPrefab(NorvaLix.DropItemType type)
	{
		GameObject prefab = null;

		// A custom prefab from the current wave stage takes precedence. The shared dropItemPrefabs
		// table is used only when there is no wave stage or it returns null, and that table is
		// indexed by the enum's numeric value.
		if(nowWaveScr)
		{
			prefab = nowWaveScr.GetCustomDropItemPrefab((int)type);
		}

		if(prefab == null)
		{
			prefab = dropItemPrefabs[(int)type];
		}
		
		return prefab;
	}
	#endregion

	#region Touch

	public Collider Hit2DGUI(Vector2 pos)
	{
		// select main camera
		Camera cam = Camera.main;
		// Returns null when there is no main camera or it is inactive or disabled, so callers must
		// handle a miss.
		if((cam == null) || (cam.gameObject.active == false) || (cam.enabled == false)) return null;
		
		// Casts from the screen point on the near clip plane along the camera's forward axis, so
		// it works for any projection.
		Vector3 startPoint = cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, cam.nearClipPlane));

		// The mask selects only physics layer 8, so colliders on other layers are never returned.
		int layer = 1 << 8;
		RaycastHit hit;
		if (Physics.Raycast(startPoint, cam.transform.forward, out hit, Mathf.Infinity, layer) == false )
		{
		    return null;
		}		
		
		return hit.collider;
	}

	#endregion

	#region battle controll


	// ===========================
	//	戦場構築
	// ===========================

	public void ResumeRecoveryStageData()
	{
		// Saved stage state is written into the already loaded wave stage before RecoveryFix runs,
		// so nowWaveScr must be set by a stage load first.
		NorvaLixResume.Instance.GetStageData(nowWaveScr);
		nowWaveScr.RecoveryFix();
	}

	public void ResumeRecoveryDataMember()
	{
		// Every listed field is overwritten from the resume data. The argument order must match
		// the order of the resume call's out parameters, because same-typed values would silently
		// land in the wrong fields.
		NorvaLixResume.Instance.GetBattleManagerData(	out battleTurn,
		                                              	out shotCount,
		                                              	out totalContinueCount,
		                                              	out battleShotCount,
		                                              	out battleRetryCount,
		                                              	out battleContinueCount,
		                                              	out friendTicketCount,
		                                              	out redTicketCount,
		                                              	out clearWaveCount,
		                                              	out totalPayWaveTicketCount,
														out totalPayWaveContinueTicketCount,
													  	out usePremiumTicketNum,
		                                              	out userContinueTicketNum,
		                                              	out usePayWaveTicket,
														out useTiaraTicketBetNum,
													    out useNavigatingTicket,
														out m_BattleTurnToaruEndymion);

	}
	/// <summary>
	/// Restores units in this order: players, enemies, supporters, gimmicks, then re-spawns saved
	/// stage items, dead drops and summons. Each unit is matched to its saved data by its
	/// GameObject name.
	/// </summary>
	private void resumeRecoveryCharacter()
	{
		BriterenPlayerBattleController2  pbc = null;
		GoeEnemyBattleController2 ebc = null;
		for(int index=0; index<playerUnits.Count; index++)
		{
			pbc = playerUnits[index] as BriterenPlayerBattleController2;
			resumeRecoveryOnePlayerCharacter(pbc, true, index);
			// Each player slot is restored twice: first the unit in the list as owner, then its
			// transform counterpart. The second pass may replace the list entry at this index.
			resumeRecoveryOnePlayerCharacter((pbc != null) ? pbc.GetTransformPlayerBattleController() : null, false, index);
		}

		for(int index=0; index<enemyUnits.Count; index++)
		{
			ebc = enemyUnits[index] as GoeEnemyBattleController2;

			NorvaLixResume.Instance.GetEnemyData(ebc.GetGameObject().name, ebc);
			// Enemies in a finished mode only have their skills torn down. Any other mode revives
			// parts and restarts skill buffs without a new start.
			switch(ebc.GetNowMode())
			{
			case NorvaLix.CharaMode.LoseAWave:
			case NorvaLix.CharaMode.Runaway:
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.Out:
				ebc.GetSkillManager().DestroySkillEnd();
				break;

			default:
				ebc.RecoveryPartsDead();
				ebc.RestartSkillBuff(false);
				if(ebc.myRigidbody.isKinematic == true)
				{
					// Clearing isKinematic before rewriting the same position lets the body accept
					// the placement before it is made kinematic again.
					ebc.myRigidbody.isKinematic = false;			// 強制的にactiv化するためにOFFにする
					ebc.myTransform.position = ebc.myTransform.position;
					ebc.myRigidbody.isKinematic = true;
				}
				break;
			}
		}
		BriterenSupporterBattleController2 sbc = null;
		for(int index=0; index<supporterUnits.Count; index++)
		{
			sbc = supporterUnits[index] as BriterenSupporterBattleController2;
			NorvaLixResume.Instance.GetSupporterData(sbc.GetGameObject().name, sbc);
		}

		// ギミック
		GoeGimmickBattleController2 gbc = null;
		for(int index=0; index<gimmickUnits.Count; index++)
		{
			gbc = gimmickUnits[index] as GoeGimmickBattleController2;
			
			NorvaLixResume.Instance.GetGimmickData(gbc.GetGameObject().name, gbc);
			gbc.RecoveryPartsDead();
			// A dead gimmick that stays on stage keeps a visible husk. Its parts are removed, then
			// either its collider is switched off or its avatar colliders move to layer 0, and
			// then its recovery dead skill runs, or the default dead skill when none is named.
			if(gbc.GetNowMode() == NorvaLix.CharaMode.Dead && gbc.stayOnStageAfterDestroy)
			{
				gbc.DestroyPartsObject();
				if(gbc.stayColliderAfterDestroy == false)
				{
					gbc.SetColliderHit(false);
				}
				else if(gbc.myAvatar)
				{
					gbc.myAvatar.SetColliderLayer(0);
				}
				if(string.IsNullOrEmpty(gbc.recoveryDeadSkill))
				{
					gbc.GoDeadSkill();
				}
				else
				{
					gbc.GoDirectSkill(gbc.recoveryDeadSkill,true,false);
				}
			}
			else if(gbc.GetNowMode() == NorvaLix.CharaMode.Standby)
			{
				gbc.SetStandbyMode(true);
			}
			else if(gbc.GetNowMode() == NorvaLix.CharaMode.Sleep)
			{
				gbc.SetSleepMode(true);
			}
			else
			{
				// Reached for Dead only when stayOnStageAfterDestroy is false. Dead, Out and
				// LoseAWave gimmicks lose their parts and skills.
				switch(gbc.GetNowMode())
				{
					case NorvaLix.CharaMode.Dead:
					case NorvaLix.CharaMode.Out:
					case NorvaLix.CharaMode.LoseAWave:
						gbc.DestroyPartsObject();
						gbc.GetSkillManager().DestroySkillEnd();
						break;
				}
			}
			if(gbc.IsRunning())
			{
				gbc.RestartSkillBuff(false);
			}
		}

		// Each restore loop is driven by a count saved under its own key. A missing or zero count
		// restores nothing.
		int count = NorvaLixResume.Instance.GetInt("StageItemCount");
		for(int index=0; index<count; index++)
		{
			Vector3 pos;
			int itemType;
			string summonPath;
			NorvaLixResume.Instance.GetItemData(index, out pos, out itemType, out summonPath);
			SpawnStageItem(pos, (NorvaLix.StageItem)itemType, summonPath);
		}
		count = NorvaLixResume.Instance.GetInt("DeadDropCount");
		for(int index=0; index<count; index++)
		{
			Vector3 pos;
			int itemVaule;
			string key;
			NorvaLixResume.Instance.GetDeadDropItemData("DeadDropItem", index, out pos, out itemVaule, out key);
			spawnDeadHeartItem(pos, false, key);
		}

		count = NorvaLixResume.Instance.GetInt("StageSummonCount");
		for(int index=0; index < count; index++)
		{
			string summonPath = NorvaLixResume.Instance.GetSummonAssetPath(index);
			// Entries without a saved asset path are skipped. A spawn that returns nothing gets no
			// saved data applied.
			if(string.IsNullOrEmpty(summonPath))	continue;
			Vector3 pos = NorvaLixResume.Instance.GetSummonPosition(index);
			BriterenSummonBattleController2 sbc2 = SpawnStageSummon(pos, summonPath);
			if(sbc2)
			{
				NorvaLixResume.Instance.GetSummonData(index, sbc2);
				if(sbc2.IsRunning())
				{
					sbc2.RestartSkillBuff(false);
				}
				
			}
		}
		
	}

	#region プレイヤーキャラ復旧
	private void resumeRecoveryOnePlayerCharacter(BriterenPlayerBattleController2 pbc, bool owner, int playerUnitIndex)
	{
		// Handles both the list's own unit (owner true) and its transform counterpart (owner
		// false). A null counterpart is skipped.
		if(pbc == null)		return;

		NorvaLixResume.Instance.GetPlayerData(pbc.GetGameObject().name, pbc);
		GoePetBattleController pet = pbc.GetMyPet();
		if(pet)
		{
			NorvaLixResume.Instance.GetPetData(pet.myGameObject.name, pet);
		}

		// アバターの復旧
		if(owner==false && pbc.GetNowMode()!= NorvaLix.CharaMode.Transform)
		{
			// The counterpart is active in a normal mode, so it takes over this list slot under
			// battleObjectsNode. The controller that GetTransformPlayerBattleController returns is
			// swapped out of the shot turn, the HP bar and the roulette icons.
			pbc.myTransform.parent = battleObjectsNode;
			playerUnits[playerUnitIndex] = pbc;
			pbc.myGameObject.SetActiveRecursively(true);

			// 前衛と変身モードプレイヤーが同じなら後衛にする
			BriterenPlayerBattleController2 bossControl = pbc.GetTransformPlayerBattleController();
			if(nowShotPlayer == bossControl)	nowShotPlayer = pbc;
			if(battleHpManagerGUI)
			{
				battleHpManagerGUI.ChangeCharacterHp(bossControl.GetID(), pbc);
			}
			if(battleRouletteGUI)
			{
				battleRouletteGUI.DelIcon(bossControl.GetID());
			}

		}
		else if(battleHpManagerGUI)
		{
			// In every other case the existing HP bar is rebound to this controller.
			NorvaLixHpGUI hpGUI = pbc.GetMyHPGUI();
			if(hpGUI)
			{
				hpGUI.ReInit(pbc);
			}
		}
		// Mode decides the final state. Out keeps 1 HP but hides the unit, DeadOut sets 0 HP,
		// hides it and drops its roulette icon, and Transform and LoseAWave only hide it. Any
		// other mode re-enables hits and restarts buffs.
		switch(pbc.GetNowMode())
		{
		case NorvaLix.CharaMode.Dead:
			pbc.SetDeadMode();
			pbc.GoBattleRecoveryDeadSkill();
			break;
		case NorvaLix.CharaMode.Out:
			pbc.hpPower = 1;
			pbc.myGameObject.SetActiveRecursively(false);
			break;
		case NorvaLix.CharaMode.DeadOut:
			pbc.hpPower = 0;
			pbc.GetGameObject().SetActiveRecursively(false);
			if(battleRouletteGUI)
			{
				battleRouletteGUI.DelIcon(pbc.GetID());
			}
			break;
		case NorvaLix.CharaMode.Transform:
			pbc.GetGameObject().SetActiveRecursively(false);
			break;
		case NorvaLix.CharaMode.LoseAWave:
			pbc.myGameObject.SetActive(false);
			break;
		default:
			pbc.SetColliderHit(true);
			pbc.RestartSkillBuff(false);
			break;
		}
	}
	#endregion

	#region GUI
	private void resumeRecoveryGUI()
	{
		NorvaLixData2 data = GoeDynamicStatusManager.Instance.BattleData;

		// Rebuilds the GUI box tally from scratch by replaying every wave's saved defeat flags, so
		// it must run only once per resume.
		for(int waveIndex=0; waveIndex<data.waveDatas.Length; waveIndex++)
		{
			NorvaLixWaveData waveInfo = data.waveDatas[waveIndex];
			for(int index=0; index<waveInfo.enemyPops.Length; index++)
			{
				EnemyPopInfo2 info = waveInfo.enemyPops[index];
				// Scans at most the first 50 flags, stopping early at a shorter array. Each flag
				// equal to 1 adds one box of that slot's drop type. Coins are skipped because the
				// coin total is set once below.
				for(int getIndex=0; getIndex<50; getIndex++)
				{
					if(getIndex >= info.getinfo.Length)				break;
					if(info.getinfo[getIndex] == 1)	// 倒した数を加算
					{
						NorvaLix.DropItemType type = info.GetDropItemType(getIndex, false, false);
						if(battleStageGUI)
						{
							switch(type)
							{
							case NorvaLix.DropItemType.Coin:
								break;
							case NorvaLix.DropItemType.ExpWeapon:
								battleStageGUI.AddBox(NorvaLix.DropItemType.ExpWeapon);
								break;
							case NorvaLix.DropItemType.ExpAcce:
								battleStageGUI.AddBox(NorvaLix.DropItemType.ExpAcce);
								break;
							case NorvaLix.DropItemType.ExpPrincess:
								battleStageGUI.AddBox(NorvaLix.DropItemType.ExpPrincess);
								break;
							case NorvaLix.DropItemType.ExpPrincessAcce:
								battleStageGUI.AddBox(NorvaLix.DropItemType.ExpPrincessAcce);
								break;
							case NorvaLix.DropItemType.WoodBox:
								battleStageGUI.AddBox(NorvaLix.DropItemType.WoodBox);
								break;
							case NorvaLix.DropItemType.SilverBox:
								battleStageGUI.AddBox(NorvaLix.DropItemType.SilverBox);
								break;
							case NorvaLix.DropItemType.GoldBox:
								battleStageGUI.AddBox(NorvaLix.DropItemType.GoldBox);
								break;
							case NorvaLix.DropItemType.RainbowBox:
								battleStageGUI.AddBox(NorvaLix.DropItemType.RainbowBox);
								break;
							case NorvaLix.DropItemType.ThiefBox:
								battleStageGUI.AddBox(NorvaLix.DropItemType.ThiefBox);
								break;
							case NorvaLix.DropItemType.JewelBox:
								battleStageGUI.AddBox(NorvaLix.DropItemType.JewelBox);
								break;
							case NorvaLix.DropItemType.PlatinumBox:
								battleStageGUI.AddBox(NorvaLix.DropItemType.PlatinumBox);
								break;
							case NorvaLix.DropItemType.RagBag:
								battleStageGUI.AddBox(NorvaLix.DropItemType.RagBag);
								break;
							}
						}
					}
				}

				// 怪盗ポイント
				for(int getIndex=0; getIndex<info.getThiefCount; getIndex++)
				{
					battleStageGUI.AddBox(NorvaLix.DropItemType.ThiefBox);
				}

				if(info.getinfo[53] == 1)	// ボロ布
				{
					battleStageGUI.AddBox(NorvaLix.DropItemType.RagBag);
				}
				if(info.getinfo[54] == 1)	// プラチナBOX
				{
					battleStageGUI.AddBox(NorvaLix.DropItemType.PlatinumBox);
				}
			}
		}

		// coin
		if(battleStageGUI)
		{
			battleStageGUI.SetCoin(data.GetTotalCoinValue());
		}

		// ガンボラガールズ
		int gamblerIndex = 0;
		// gamblerIndex always equals index here. Slots 0 and 1 add GoldBox, and slots 2 to 5 add
		// their own experience box. Higher slots add nothing. For example, {0, 2, 1} adds two
		// GoldBox and one ExpWeapon.
		for(int index=0; index<data.summaryGamblerSlot.Length; index++)
		{
			int slotValue = data.summaryGamblerSlot[index];
			if(0<slotValue)
			{
				for(int loopIndex=0; loopIndex<slotValue; loopIndex++)
				{
					switch(gamblerIndex)
					{
					case 0:
					case 1:	battleStageGUI.AddBox(NorvaLix.DropItemType.GoldBox);			break;
					case 2:	battleStageGUI.AddBox(NorvaLix.DropItemType.ExpWeapon);		break;
					case 3:	battleStageGUI.AddBox(NorvaLix.DropItemType.ExpPrincess);		break;
					case 4:	battleStageGUI.AddBox(NorvaLix.DropItemType.ExpAcce);			break;
					case 5:	battleStageGUI.AddBox(NorvaLix.DropItemType.ExpPrincessAcce);	break;
					}
				}
			}
			gamblerIndex++;
		}
		data.GamblerGirlsSlotData.RecoveryGUI(battleStageGUI);

		// ルーレットアイコンの復旧
		if(battleRouletteGUI)
		{
			// Removes the roulette icon of every present player that is not waiting in the
			// roulette, so only waiting players keep icons.
			foreach(BriterenPlayerBattleController2 control in playerUnits)
			{
				if(control == null)								continue;
				NorvaLix.CharaMode mode = control.GetNowMode();
				if(mode == NorvaLix.CharaMode.RouletteWait)		continue;
		
		        battleRouletteGUI.DelIcon(control.GetID());
			}
		}
		
		// バトルシーンの復旧
		if(battleStageGUI)
		{
			// An ex wave shows that wave's own kick and crown counts, while other waves show
			// battle-wide totals. In tiara mode the crown display always takes the current wave's
			// tiara count.
			bool exBattle = data.CheckExWave(nowWaveIndex);
			bool tiaraMode = CheckTiaraMode(nowWaveIndex);
			NorvaLixWaveData waveData = data.GetWaveData(nowWaveIndex);
			if(exBattle)
			{
				battleStageGUI.SetKickCount(waveData.totalShotCount);
				if(tiaraMode==false)
				{
		        	battleStageGUI.SetCrownCount(waveData.totalCrownCount);
				}
				else
				{
					battleStageGUI.SetCrownCount(waveData.totalTiaraCount);
				}
			}
			else
			{
		        battleStageGUI.SetKickCount(GoeDynamicStatusManager.Instance.BattleData.GetTotalShotCount(false));
				if(tiaraMode==false)
				{
        			battleStageGUI.SetCrownCount(GoeDynamicStatusManager.Instance.BattleData.GetTotalCrownCount());
				}
				else
				{
					battleStageGUI.SetCrownCount(waveData.totalTiaraCount);
				}
			}
			battleStageGUI.SetHp(waveData.nowHp);
		}

	}
	#endregion

	#endregion

	#region setup battle 

	/// <summary>
	/// Returns "none" unless a random-stage column pair applies.
	/// </summary>
	private string GetRandomStagePrefabName(int stageId)
	{
		GoeTableData rtd = GoeDataTableManager.Instance.GetTableData("random_stage_datas");
		string replacedBgAssetName = "none";

		List<int> enemyIds = new List<int>();

		// Gathers the distinct enemy IDs that appear in any wave of this battle.
		int waveCount = GoeDynamicStatusManager.Instance.BattleData.GetWaveCount();
		for (int i = 0; i < waveCount; ++i)
		{
			EnemyPopInfo2[] enemyPops = GoeDynamicStatusManager.Instance.BattleData.waveDatas[i].enemyPops;
			for (int j = 0; j < enemyPops.Length; ++j)
			{
				int unitID = enemyPops[j].enemyID;
				if (enemyIds.IndexOf(unitID) == -1)
				{
					enemyIds.Add(unitID);
				}
			}
		}

		// Checks columns enemy_id1 to enemy_id{MAX_PHASE_DATA} in order. The first column whose
		// enemy appears in the battle and that has a matching wave_stage_id column supplies the
		// background name. For example, if enemy_id1 is absent from the battle and enemy_id2 is
		// present, wave_stage_id2 is used.
		for (int i = 1; i <= MAX_PHASE_DATA; ++i)
		{
			string enemyLabel = "enemy_id" + i;
			if (false == rtd.ContainsKey(enemyLabel)) continue;
			int enemyID = rtd.GetIntFromId(stageId, enemyLabel);
			if (enemyIds.IndexOf(enemyID) == -1) continue;
			string areaWaveLabel = "wave_stage_id" + i;
			if (false == rtd.ContainsKey(areaWaveLabel)) continue;
			replacedBgAssetName = rtd.GetStringFromId(stageId, areaWaveLabel);
			break;
		}
		return replacedBgAssetName;
	}

	// バトルステージ読み込み
	private IEnumerator loadBattleStage(int stageID)
	{
		// For example, stageID 1234 gives area 12 and stageNo 34.
		int area = stageID / 100;
		int stageNo = stageID % 100;
		if(GoeDataTableManager.Instance.ContainsId("stagedatas", stageID) == false)
		{
			Debug.LogWarning("ステージプレハブ名がテーブルから見つかりません！ area:"+area+" stage:"+stageNo);
			yield break;
		}

		string nowStageAssetName = "";
		string stagePrefabKey = "stage_prefab1";
		string stagePrefabName = GoeDataTableManager.Instance.GetStringFromLabel("stagedatas", stageID, stagePrefabKey);
		// The table prefab name loses "Stage" and "Wave" and is split on '-'. A name like
		// "Stage3-25" becomes "3-25", with nums ["3", "25"]. At least two parts are required by
		// the parses below.
		string areaname = stagePrefabName.Replace("Stage", "");
		areaname = areaname.Replace("Wave", "");
		string[] nums = areaname.Split('-');

		string randomStagePrefab = "none";
		if (GoeDataTableManager.Instance.ContainsId("random_stage_datas", stageID)){
			randomStagePrefab = GetRandomStagePrefabName(stageID);
			
		}
		int stageNumber = int.Parse(nums[1]);

		// With a random background, the name becomes "P_Area03:WaveStage" plus that background for
		// area prefix 3. Otherwise stage numbers of 70 or more, or of 20 or more when the ID's
		// area is 1 to 99, use the group bundle: "3-25" with area 3 gives
		// "P_AreaGroup25:WaveStage3-25". The rest use the area bundle, so "3-5" gives
		// "P_Area03:WaveStage3-5".
		if(randomStagePrefab!="none"){
			int areaPrefabNumber = int.Parse(nums[0]);
			nowStageAssetName = string.Format("P_Area{0:D2}:",areaPrefabNumber) + "WaveStage" + randomStagePrefab;
		} else if (stageNumber >= 70 || (stageNumber >= 20 && area >= 1 && area <= 99)) {
			nowStageAssetName = "P_AreaGroup" + nums[1] + ":WaveStage" + areaname;
		} else {
			
			
			int areaPrefabNumber = int.Parse(nums[0]);
			nowStageAssetName = string.Format("P_Area{0:D2}:",areaPrefabNumber) + "WaveStage" + areaname;
		}

		// arrowObject.setActiveおｆ
		if(arrowObject)
		{
			arrowObject.SetActiveRecursively(false);
		}

		// オブジェクトを表示するノードがなければ付け足す
		if(battleObjectsNode == null)
		{
			// Created once under this manager and reused by later loads.
			GameObject battleObjects = new GameObject("BattleObjects");
			battleObjectsNode = battleObjects.transform;
			battleObjectsNode.parent = this.transform;
		}

		//名前を取ったバトルステージを用意する
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(myGameObject, nowStageAssetName, false));

		GameObject stagePrefab	= BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, nowStageAssetName) as GameObject;
		if( stagePrefab )
		{
			GameObject stage = GameObject.Instantiate(stagePrefab);
			stage.transform.parent = this.transform;
			nowStageObject = stage;
			nowWaveScr = stage.GetComponent<BriterenWaveStage>();
			
			
			// The collision matrix and the battle data must take the stage type before any wave is
			// activated.
			GoeLayerCollisionMatrixManager.Instance.ChangeLayerCollisionMatrixDatasForStage(nowWaveScr.battleStageType);
			GoeDynamicStatusManager.Instance.BattleData.battleStageType = nowWaveScr.battleStageType;
			
			// カメラをアクティブにする
			battleCameraScr.gameObject.active = true;
			battleCameraScr.isQuickAdjust = false;

			// 背景用のカメラをアクティブにする
			battle2DCamera.gameObject.active = true;

			ResetBattleCamera(true);
			battleCameraScr.SetViewportBoxCollider(null);

			// The background camera copies the battle camera's viewport only after
			// ResetBattleCamera, so both draw the same screen region.
			battle2DCamera.rect = battleCameraScr.GetCamera().rect;

			nowWaveScr.SetBattleRank(GetBattleRankType());

			// wave更新
			activeWave(nowWaveIndex);

			// When resuming into a later ex wave whose stage does not show the ship, the ship is
			// shown on the previous wave stage instead.
			if( nowWaveIndex > 0 && GoeDynamicStatusManager.Instance.BattleData.CheckExWave(nowWaveIndex) && !nowStageScr.CheckExWaveDispShip() )
			{
				// 船の描画を保持しないステージだったら、一つ前のステージで表示
				nowWaveScr.waveStages[nowWaveIndex-1].DispShip(true);
			}
			
			// まだ一つ目のステージでゲーム中なら、waveをとばして次のwaveをみせる
			if(firstWaveEndFlag==false && nowWaveIndex > 0)
			{
                // When the first wave has not finished and play resumes at a later wave, the
                // previous wave's transition is skipped so the current wave is shown directly.
                nowWaveScr.SkipAnimationForNextWave(nowWaveIndex-1);
			}
			
			// ショットラインの表示
			if(battleShotLineManagerGUI)
			{
				battleShotLineManagerGUI.ShowWindow(true);
			}

			GoeDynamicStatusManager.Instance.BattleData.resultBgmName = nowWaveScr.ResultBgmName;
			GoeDynamicStatusManager.Instance.BattleData.resultBgmVolume = nowWaveScr.ResultBgmVolume;

			// 操作無効
			SetCameraControl(false);	

			yield return new WaitForEndOfFrame();
		}
		else
		{
			Debug.LogError("Stage not found!!->"+nowStageAssetName);
			yield break;
		}
	}
	private IEnumerator loadPreViewStage(int job, string suffix, int skilllv, int stageLayer, bool isDestroyBattle)
	{
		// For example, job 3, suffix "a" and skill level 2 give "P_PreViewStage:PreView3a-2". A
		// positive preViewStartSkillNo of 5 adds "-5".
		string nowStageAssetName = "P_PreViewStage:PreView"+ job + suffix +"-"+skilllv;
		if(preViewStartSkillNo > 0)
		{
			nowStageAssetName = nowStageAssetName + "-" + preViewStartSkillNo;
		}
		
		// arrowObject.setActiveおｆ
		if(arrowObject)
		{
			arrowObject.SetActiveRecursively(false);
		}

		// オブジェクトを表示するノードがなければ付け足す
		if(battleObjectsNode == null)
		{
			GameObject battleObjects = new GameObject("BattleObjects");
			battleObjectsNode = battleObjects.transform;
			battleObjectsNode.parent = this.transform;
		}
		
		//名前を取ったバトルステージを用意する
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(myGameObject, nowStageAssetName, false));
		
		GameObject stagePrefab	= BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, nowStageAssetName) as GameObject;
		if( stagePrefab )
		{
			// The old battle is torn down only after the new prefab has loaded, so a failed load
			// leaves the previous battle in place.
			if(isDestroyBattle)
			{
				DestroyBattle(false);
				nowStageID = job;
				nowStageLv = skilllv;
				preViewSuffix = suffix;
			}

			GameObject stage = GameObject.Instantiate(stagePrefab);
			stage.transform.parent = this.transform;
			nowWaveScr = stage.GetComponent<BriterenWaveStage>();
			// A preview prefab can be a plain stage without a wave stage. In that case nowWaveScr
			// stays null and nowStageScr comes straight from the prefab.
			if(nowWaveScr == null)
			{
				nowStageScr = stage.GetComponent<GoeStage2>();
			}
			else
			{
				nowStageScr = nowWaveScr.GetStageScr(0);
			}

			// (expend機能は未対応)
			if(stageLayer != 0)
			{
				MeshFilter[] meshs = nowStageScr.GetComponentsInChildren<MeshFilter>();
				if(meshs != null)
				{
					foreach(MeshFilter mesh in meshs)
					{
						mesh.gameObject.layer = stageLayer;
					}
				}
			}
			
			nowStageObject = stage;
			
			// カメラをアクティブにする
			battleCameraScr.gameObject.active = true;
			// Unlike a battle load, preview uses quick adjust and the screen box collider, and it
			// updates the camera once immediately so the first frame is framed.
			battleCameraScr.isQuickAdjust = true;

			// 背景用のカメラをアクティブにする
			battle2DCamera.gameObject.active = true;

			ResetBattleCamera(true);
			battleCameraScr.SetViewportBoxCollider(screenBoxCollider);

			battle2DCamera.rect = battleCameraScr.GetCamera().rect;

			// wave更新
			activeWave(nowWaveIndex);
			
			// 操作無効
			SetCameraControl(false);
			battleCameraScr.Update();	
		}
		else
		{
			Debug.LogError("Stage not found!!->"+nowStageAssetName);
			yield break;
		}
	}

	private IEnumerator loadBattleStageEnemyResource(bool recoveryFlag, int stageRank)
	{
		// Delegates to the current stage script, so nowStageScr must already be set by a stage
		// load.
		yield return StartCoroutine(nowStageScr.LoadingStageResource(recoveryFlag, stageRank));
	}

	// 入場演出の最初で
	private IEnumerator loadBattleStagePrincessResource()
	{
		// リリースだと入るのはpreviewだけ
		Vector3 pos = nowStageScr.PrincessAreaObject.transform.position;
		// The princess starts at a fixed x of 2.5 beside the princess area. Her base and coma
		// anchors come from the stage's princess and player area objects.
		pos.x = 2.5f;
		setAvatar("princess", pos, NorvaLix.UnitType.Princess, false, 0, null);
		princessUnit.SetBaseComaPosition(nowStageScr.PrincessAreaObject.transform);
		princessUnit.SetBasePosition(nowStageScr.PrincessAreaObject.transform.position);
		princessUnit.SetPlayerComaTransform(nowStageScr.playerComaAreaObject.transform);
		princessUnit.SetPlayerPosition(nowStageScr.playerComaAreaObject.transform.position);
		yield break;
	}

	// 入場演出の最初で
	private IEnumerator loadBattleStagePlayerResource()
	{
		// リリースだと入るのはpreviewだけ

 		Vector3 pos = nowStageScr.PrincessAreaObject.transform.position;
		// Starts at x 0, playerComaStartZ in front of the princess area and 0.7 higher. Each
		// placed unit then moves the next one back by playerComaIntervalZ. With area z 10, start 2
		// and interval 1.5, the player sits at 8 and the friend at 6.5.
		pos.x = 0.0f;
		pos.z -= playerComaStartZ;
		pos.y += 0.7f;

		int playerPetId = 2500000;
		setAvatar("player", pos, NorvaLix.UnitType.Player, true, playerPetId, "player_pet");

		pos.z -= playerComaIntervalZ;
		yield return new WaitForEndOfFrame();

		int friendPetId = 2500000;
		// The player always advances the slot, but a friend or NPC advances it only when setAvatar
		// returns an avatar, so missing units leave no gaps.
		if(setAvatar("friend", pos, NorvaLix.UnitType.Player, true, friendPetId, "friend_pet") != null)
		{
			pos.z -= playerComaIntervalZ;
		}
		yield return new WaitForEndOfFrame();

		GoeCharacterInfo charainfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		if(charainfo.partyNpcIds!=null)
		{
			// Non-positive NPC IDs are skipped. Each placed NPC waits one frame before the next.
			for(int index=0; index<charainfo.partyNpcIds.Length; index++)
			{
				int npcid = charainfo.partyNpcIds[index];
				if(npcid >0)
				{
					string npcName = "npc_" + npcid;
					if(setAvatar(npcName, pos, NorvaLix.UnitType.Player, true, 0, null) != null)
					{
						pos.z -= playerComaIntervalZ;
					}
					yield return new WaitForEndOfFrame();
				}
			}
		}
	}

	#endregion

}
