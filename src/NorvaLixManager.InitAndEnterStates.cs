/*
 * Coroutines that set up a battle once and then play each wave's entry sequence before control
 * passes to the battle state machine. startInitState resets per-battle counters unless a saved
 * battle is being resumed. It then applies princess buffs, loads the stage, assets and characters,
 * sets which menu buttons are allowed, and either restores the saved battle and picks a state from
 * its resume mode or enters the Enter state. startEnterState plays the wave's entrance: lead-enter
 * skills on the first turn, then boss and supporter entry skills, any of which enterCancel can cut
 * short. It then runs startLeadAttack and the mission display, and ends by choosing SelectPayWave,
 * SelectExWave or Battle. resumeRecoveryFlag, firstWaveEndFlag and battleTurn are the shared
 * fields that steer these branches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class NorvaLixManager : MonoBehaviour
{
	//開始時の初期化 一度だけ
	//---
	IEnumerator startInitState()
	{
		poisonTable.CreateTable();

		// The friend avatar is built only when friend info carries a positive level; a level of 0
		// or less means the battle runs without one.
		if ( GoeDynamicStatusManager.Instance.BattleData.friendInfo.charaLevel > 0 )
		{
			bchara.CreateFriendAvatar( GoeDynamicStatusManager.Instance.BattleData.friendInfo, 0 );
		}
		
		// Waits for the pet avatars to finish building before any stage or counter setup goes on.
		yield return StartCoroutine( bchara.CreatePetAvatar() );

		Input.multiTouchEnabled = true;

		// The stage ID packs area and stage together: for nowStageID 1203 the area is 12 and the
		// stage is 3.
		nowAreaNo	= nowStageID / 100;
		nowStageNo	= nowStageID % 100;

		resultWin = false;

		GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.None;

		// Only a fresh battle zeroes these turn, shot, continue and ticket counters; a resumed
		// battle keeps its current values.
		if ( resumeRecoveryFlag == false )
		{
			battleTurn = 1;
			shotCount = 0;
			totalContinueCount = 0;
			clearWaveCount = 0;
			totalPayWaveTicketCount					= 0;
			totalPayWaveContinueTicketCount			= 0;
			usePremiumTicketNum						= 0;
			userContinueTicketNum					= 0;
			usePayWaveTicket						= 0;
			useTiaraTicketBetNum					= 0;
			useNavigatingTicket						= 0;
		}
		// continueFlag and the pause-button hide count are cleared on both fresh and resumed
		// starts.
		continueFlag = false;
		ClearPauseButtonInvisibleCount();

		if ( resumeRecoveryFlag == false )
		{
			GoeDynamicStatusManager.Instance.BattleData.ResetData();
		}

		{
			// A positive bundle_load value in the stage table asks for a one-time load warning per
			// stage, tracked under a key such as "Warning1203" in the encrypted prefs.
			var	loadWarning	= GoeDataTableManager.Instance.GetIntFromLabel("stagedatas",nowStageID,"bundle_load");
			if ( loadWarning > 0 )
			{
				string	warningKey = "Warning" + nowStageID;
				if ( !GoeCryptPlayerPrefs.Instance.HasKey(warningKey) )
				{
					loadingWarningDialogClose = false;
					CallBack.CallBack loadingWarningDialogMessageCB = new CallBack.CallBack(loadingWarningDialogMessage);
					GoePopUpManager.Instance.CreateDialog(	NorvaLix.DialogType.OK,
															loadingWarningDialogMessageCB,
															20000060,
															null );

					// Polls once per frame until loadingWarningDialogClose turns true. The key is
					// saved only after that, so the warning shows again if the dialog was never
					// closed.
					while( loadingWarningDialogClose == false ) { yield return new WaitForEndOfFrame(); }
					// Writes the seen mark and flushes it, so the warning is not shown for this
					// stage again.
					GoeCryptPlayerPrefs.Instance.SetInt(warningKey,1);
					GoeCryptPlayerPrefs.Instance.Flash();
				}
			}
		}

		if ( resumeRecoveryFlag == false )
		{
			//Resultでエラーを起こすバグの対処のため
			GoeDynamicStatusManager.Instance.GetBattleFreeTicket	= false;
			GoeDynamicStatusManager.Instance.GetBattleRedTicket		= false;
		}

		if ( resumeRecoveryFlag == false )
		{
			int				stagelv = GoeDynamicStatusManager.Instance.SelectStageLV;
			// With no clear data for the stage, no earlier missions are marked complete.
			StageStatusClass.StageStatusStr cleardata = GoeUserStatusManager.Instance.GetStageClearData( GoeDynamicStatusManager.Instance.SelectStageID );
			if ( cleardata != null )
			{
				// SelectStageLV is 1-based here: level 2 reads Mission[1]. Each entry above 0
				// marks the mission at the same index as already complete, so entries [0,3,1] set
				// oldCompleteMissions[1] and [2].
				ArrayList	Arr = cleardata.Mission[ stagelv - 1 ] as ArrayList;
				for ( int i = 0; i < Arr.Count; ++i )
				{
					if ( (int)(Arr[i]) > 0 )
					{
						GoeDynamicStatusManager.Instance.BattleData.oldCompleteMissions[ i ] = 1;
					}
				}
			}
		}
		if ( resumeRecoveryFlag == false )
		{
			GoeDynamicStatusManager.Instance.BattleData.InitializeForPerfectClearBonus();
		}

		// The power value comes from an item column named by the item's level: a level-3 princess
		// item reads "power_lv3".
		int	princessId = GoeUserStatusManager.Instance.GetPrincessItemId();
		if ( princessId > 0 )
		{
			int itemlv = GoeUserStatusManager.Instance.GetItemInfo( princessId ).itemLevel;
			GoeDynamicStatusManager.Instance.BattleData.PlayerPrincessBuff.set(
				princessId,
				GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", princessId, "pow_type"),
				GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", princessId, "power_lv" + itemlv),
				GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", princessId, "sub_pow_type"),
				GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", princessId, "sub_pow_param")
				);
		}

		// Only accessory slot 0 is read, and only a positive item ID applies its buff.
		int prAcceID = GoeUserStatusManager.Instance.GetPrincessAcceItemId(0);
		if ( 0 < prAcceID )
		{
			int buffId		= GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", prAcceID, "pow_type");
			int itemlv		= GoeUserStatusManager.Instance.GetItemInfo( prAcceID ).itemLevel;
			int buffvalue	= GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", prAcceID, "power_lv" + itemlv);
			GoeDynamicStatusManager.Instance.BattleData.SetPrincessAcceBuffData(prAcceID, (GoePrincessEquipItem.MainEffectType)buffId, buffvalue);
		}

		// The friend's princess uses the same tables as the player's, but its level comes from the
		// battle data instead of the user's item list.
		princessId = GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemId();
		if ( princessId > 0 )
		{
			int itemlv = GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemLv();
			GoeDynamicStatusManager.Instance.BattleData.FriendPrincessBuff.set(
				princessId,
				GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", princessId, "pow_type"),
				GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", princessId, "power_lv" + itemlv),
				GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", princessId, "sub_pow_type"),
				GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", princessId, "sub_pow_param")
				);
		}

		if(GoeSceneManager.Instance)
		{
			setGUIRotation(GoeSceneManager.Instance.ScreenAcpect);
		}

		cancelClearGUI = false;

		battleCameraScr.SetAllLimmit( true );
		battleCameraScr.SetScreenRotation( GoeSceneManager.Instance.ScreenAcpect, false );
		if (BriterenCameraQuakeManager.Instance)
		{
			BriterenCameraQuakeManager.Instance.StopCameraQuake();
		}

		SwitchElsaMariaShader();

		//ステージ初期化
		yield return StartCoroutine( loadBattleStage(nowStageID) );
		//復帰用ステージ初期化処理
		if(resumeRecoveryFlag)ResumeRecoveryStageData();

		//カメラ初期位置指定
		battleCameraScr.SetAutoCameraToPlayerArea( 0.0f, false ); 

		// Any rank other than Normal and Technical gets the Ultimate background material.
		if( GetBattleRankType() == NorvaLix.BattleRankType.Normal )
		{
			if ( nowWaveScr.bgManager )
			{
				 nowWaveScr.bgManager.ChangeBGMaterial(	nowStageScr.bgMaterialType, NorvaLix.BattleRankType.Normal );
			}
		}
		else if( GetBattleRankType() == NorvaLix.BattleRankType.Technical )
		{
			if ( nowWaveScr.bgManager )
			{
				nowWaveScr.bgManager.ChangeBGMaterial( nowStageScr.bgMaterialType, NorvaLix.BattleRankType.Technical );
			}
		}
		else
		{
			if ( nowWaveScr.bgManager )
			{
				nowWaveScr.bgManager.ChangeBGMaterial( nowStageScr.bgMaterialType, NorvaLix.BattleRankType.Ultimate );
			}
		}

		PlayCameraParticle(true);

		pauseMenuFlag = true;

		//Preloadの開始
		yield return StartCoroutine( startPreloadAssetBundles() );

		// The menus are initialised only after the asset bundles are preloaded; either
		// orientation's menu may be missing.
		if ( battleMenuGUI_H != null )
		{
			battleMenuGUI_H.Init();
		}
		if ( battleMenuGUI_V != null )
		{
			battleMenuGUI_V.Init();
		}
		// Enemy, princess, player and order data load one after another, each waiting for the
		// previous to finish.
		yield return StartCoroutine( nowWaveScr.PreLoadingAllEnemyAssets() );
		yield return StartCoroutine( loadBattleStagePrincessResource() );
		yield return StartCoroutine( loadBattleStagePlayerResource() );
		yield return StartCoroutine( loadPrincessOrderDatas() );

		if ( battlePrincessSkillGUI )
		{
			battlePrincessSkillGUI.InitPrincessDressSkillData(resumeRecoveryFlag);
		}
		if ( battleRouletteGUI )
		{
			battleRouletteGUI.Open();
		}


		// The resume flag still holds its value here; it is cleared only after the character and
		// GUI restore further down.
		yield return StartCoroutine( loadBattleStageEnemyResource(resumeRecoveryFlag,nowStageLv) );

		//プリンセス、ヒーロー、フレンドキャラがすべてロードされるのを待つ
		yield return StartCoroutine( WaitPlayerPrincessNpcFriendCharacter() );


		// Runs only after the wait above confirms the princess, hero, NPC and friend characters
		// have loaded.
		SetInstallationEquipParam();


		//BoundingBoxを生成させる
		calcAllEnemyBoundingBox();
		calcAllPlayerBoundingBox();

		//バトル始める前に自身を初期化させるメソッドを呼ぶのはここ
		for ( int i = 0; i < playerUnits.Count; ++i )
		{
			// Entries that are not player controllers are skipped, and each player's battle
			// initialisation completes before the next one starts.
			BriterenPlayerBattleController2 pbc = playerUnits[i] as BriterenPlayerBattleController2;
			if ( pbc == null ) continue;
			yield return StartCoroutine ( pbc.NotifyBattleInitialize () );

		}

		if ( battleStageGUI )
		{
			// kickcount is the number of player units. crowncount depends on the battle type:
			// treasure-ship types use the wave's coin count, or its tiara count in tiara mode.
			// Other types use the wave's coin count on an ex wave, and otherwise the stage coin
			// count that excludes ex waves.
			var tiaraMode	= CheckTiaraMode( nowWaveIndex );
			var kickcount	= playerUnits.Count; 
			var crowncount	= 0;
			switch ( GoeDynamicStatusManager.Instance.SelectBattleType )
			{
			case GoeDynamicStatusManager.BattleType.TreasureShip:
			case GoeDynamicStatusManager.BattleType.ExTreasureShip:
			case GoeDynamicStatusManager.BattleType.ChaseTreasureShip:
				if(!tiaraMode)	crowncount = GoeDynamicStatusManager.Instance.BattleData.GetStageCoinPutCount( nowWaveIndex );
				else			crowncount = GoeDynamicStatusManager.Instance.BattleData.GetStageTiaraPutCount( nowWaveIndex );
				break;

			default:
				if(GoeDynamicStatusManager.Instance.BattleData.CheckExWave(nowWaveIndex))
				{
					crowncount = GoeDynamicStatusManager.Instance.BattleData.GetStageCoinPutCount( nowWaveIndex );
				}
				else
				{
					crowncount = GoeDynamicStatusManager.Instance.BattleData.GetStageCoinCountNotEx();
				}
				break;
			}
			// The stage GUI starts from the current wave's total and remaining HP.
			this.battleStageGUI.Init ( false,
				                       GoeDynamicStatusManager.Instance.BattleData.waveDatas [ nowWaveIndex ].totalHp,
				                       GoeDynamicStatusManager.Instance.BattleData.waveDatas [ nowWaveIndex ].nowHp,
				                       0,
				                       kickcount,
				                       crowncount, 
									   tiaraMode
			 );

			this.battleStageGUI.SetPanelZ(false);
		}

		if ( battleSystemGUI )
		{
			battleSystemGUI.Init();
		}


		// All three buttons start allowed and are narrowed below. Retry is off for the listed
		// event-style battle types. World and continue are off until the forced tutorial is
		// finished, and continue is also off on a challenge stage.
		bool	retryEnabled	= true;
		bool	worldEnabled	= true;
		bool	continueEnabled	= true;

		switch( GoeDynamicStatusManager.Instance.SelectBattleType )
		{
		case GoeDynamicStatusManager.BattleType.EventStage:
		case GoeDynamicStatusManager.BattleType.TreasureShip:
		case GoeDynamicStatusManager.BattleType.Guerrilla:
		case GoeDynamicStatusManager.BattleType.ExTreasureShip:
		case GoeDynamicStatusManager.BattleType.Week:
		case GoeDynamicStatusManager.BattleType.Collabo:
		case GoeDynamicStatusManager.BattleType.Seasonal:
		case GoeDynamicStatusManager.BattleType.OneTime:
		case GoeDynamicStatusManager.BattleType.BanKakusei:
		case GoeDynamicStatusManager.BattleType.LevelChange_Collabo:
		case GoeDynamicStatusManager.BattleType.ChaseTreasureShip:
		case GoeDynamicStatusManager.BattleType.PlayTimeLimit:
			retryEnabled	= false;
			break;
		default:
			break;
		}

		//強制チュートリアル終了時以外はブロック
		if (!CheckForceTutorialFinish())
		{
			worldEnabled	= false;
			continueEnabled	= false;
		}
		else if(GoeDynamicStatusManager.Instance.isChallengeStage)
		{
			continueEnabled	= false;
		}


		// Both menu orientations get the same retry and world access; only the battle-over screen
		// carries the continue button.
		if(battleMenuGUI_H)
		{
			battleMenuGUI_H.SetRetryButtonAccess(retryEnabled);
			battleMenuGUI_H.SetWorldButtonAccess(worldEnabled);
		}
		if(battleMenuGUI_V)
		{
			battleMenuGUI_V.SetRetryButtonAccess(retryEnabled);
			battleMenuGUI_V.SetWorldButtonAccess(worldEnabled);
		}
		if(battleOverGUI)
		{
			battleOverGUI.SetRetryButtonAccess(retryEnabled);
			battleOverGUI.SetWorldButtonAccess(worldEnabled);
			battleOverGUI.SetContinueButtonAccess(continueEnabled);
		}

		dispMask( false );


		if ( !CheckForceTutorialFinish() )
		{
			// The pause screen is set up for the tutorial only while the forced tutorial is
			// unfinished.
			battlePauseGUI.TutorialsSet ();
		}


		if ( battleHpManagerGUI )
		{
			battleHpManagerGUI.Init();
			battleHpManagerGUI.ShowWindow(true);
		}


		// The wave BGM starts before the warm-up so it plays during the pre-wave effects.
		playBattleBgm( nowWaveIndex );

		//ウェーブ開始前の呪文とか
		yield return StartCoroutine(	startBattleWarmup() );
		// Sets up the current wave's stage before the camera moves to its enemy area.
		yield return StartCoroutine( nowWaveScr.StartInitStage(nowWaveIndex) );

		//ステージ演出で一時的にターゲットする設定が会ったら適用して後で戻す
		Transform camt = battleCameraScr.GetEnemyArea();
		// A stage may name its own camera target for the wave start. It is swapped in only for the
		// camera move, and the saved area is put back on the next line so later camera moves use
		// the normal enemy area.
		if ( nowStageScr.waveStartCustomCameraTarget != null )
		{
			battleCameraScr.SetEnemyArea( nowStageScr.waveStartCustomCameraTarget );
		}

		battleCameraScr.SetAutoCameraToEnemyArea( 0.0f, nowStageScr.startCameraSize, false ); 
		battleCameraScr.SetEnemyArea( camt );



		yield return new WaitForSeconds(0.2f);


		// Resume branch: the flag is cleared first, so everything from here on, including later
		// waves, treats the battle as a normal one.
		if ( resumeRecoveryFlag )
		{
			//リザルト復帰コード
			resumeRecoveryFlag = false;
			//リザルト復帰のバトル復帰データを読み込む
			ResumeRecoveryDataMember();

			//赤チケット使用分を使用
			GoeUserStatusManager.Instance.saveTicket(true, NorvaLixResume.Instance.GetRedTicketCount());

			int		nowContinueTicketNum = GoeUserStatusManager.Instance.getContinueTicket();
			// Continue tickets used before the interruption are deducted only if the balance
			// covers them. With 5 held and 2 + 1 used, 2 are saved; with 2 held and 3 used,
			// nothing changes.
			if(nowContinueTicketNum >= totalPayWaveContinueTicketCount + userContinueTicketNum)
			{
				GoeUserStatusManager.Instance.saveContinueTicket(nowContinueTicketNum - (totalPayWaveContinueTicketCount + userContinueTicketNum));
			}

			EventStageisSecond = NorvaLixResume.Instance.GetEventStageisSecond();

			GoeUserStatusManager.Instance.SaveGold( NorvaLixResume.Instance.GetGoldCount() );

			//キャラクターの復帰処理
			resumeRecoveryCharacter();
			//リザルト復帰のバトルUI復帰コード
			resumeRecoveryGUI();

			// The HP window is initialised again after the characters and GUI have been restored,
			// replacing the one set up earlier.
			if ( battleHpManagerGUI )
			{
				battleHpManagerGUI.Init();
				battleHpManagerGUI.ShowWindow(true);
			}

			yield return new WaitForSeconds(1.0f);

			if( NorvaLixResume.Instance.CheckResumeError() )
			{

			}

			// Only the deck effect data is refreshed on resume; the fresh-battle branch below also
			// calls UpdateDeckEffectHp.
			UpdateDeckEffectDatas();

			// The fade-in and hiding of the wait circle happen only when the fade singleton
			// exists.
			if(GoeFadeSingleton.Instance)
			{
				GoeFadeSingleton.Instance.FadeIn(1.0f);
				GoePopUpManager.Instance.DrawWaitCircle(false);
			}

			//ここからステートの設定をする
			int returnMode = NorvaLixResume.Instance.GetResumeMode();
			// A battle saved as its wave was won (the NextWave state, before the index moves on)
			// goes on through NextWave with firstWaveEndFlag set, which later skips the
			// wave-start telop and the mission display; one saved mid-wave enters that wave
			// again; a resumed clear jumps straight to Win with the result already set.
			switch (returnMode)
			{
			case (int)NorvaLixResume.ResumeMode.BattleEnter:
				changeBattleState( BattleState.Enter );
				break;
			case (int)NorvaLixResume.ResumeMode.BattleWaveEnter:
				firstWaveEndFlag = true;
				playBattleBgm( nowWaveIndex );
				changeBattleState( BattleState.NextWave );
				break;
			// The ex-boss, pay-wave and running modes go back through Enter. startEnterState then
			// reaches SelectExWave or SelectPayWave again when that wave's choice is still
			// unresolved.
			case (int)NorvaLixResume.ResumeMode.BattleExBossWindow:
				changeBattleState( BattleState.Enter );
				break;
			case (int)NorvaLixResume.ResumeMode.BattlePayWaveWindow:
				changeBattleState( BattleState.Enter );
				break;
			// A battle saved at the lose window shows all units and goes straight to Lose without
			// replaying the wave entry.
			case (int)NorvaLixResume.ResumeMode.BattleLoseWindow:
				playBattleBgm( nowWaveIndex );
				dispAllStageUnits(null,true);
				changeBattleState( BattleState.Lose );
				break;
			case (int)NorvaLixResume.ResumeMode.BattleRunning:
				changeBattleState( BattleState.Enter );
				break;
			case (int)NorvaLixResume.ResumeMode.BattleWin:
				//ゲームクリア演出をすぐに終わらせれるようにステートの調整が必要
				resultWin = true;
				// The stage GUI is brought to the front and its animation started before the Win
				// state begins.
				if ( battleStageGUI)
				{
					this.battleStageGUI.ShowWindow(true);
					this.battleStageGUI.SetPanelZ(true);
					this.battleStageGUI.StartAnimation(false);
				}

				GoeSoundManager2.Instance.StopBgm( 0.5f );
				changeBattleState( BattleState.Win );
				break;

			}
		}
		else
		{
			// A fresh battle refreshes both the deck effect data and the deck-based HP before the
			// fade-in.
			UpdateDeckEffectDatas();
			UpdateDeckEffectHp();

			//バトル開始時にまずデッキの殆を読み込む
			if(GoeFadeSingleton.Instance)
			{
				GoeFadeSingleton.Instance.FadeIn(1.0f);
				GoePopUpManager.Instance.DrawWaitCircle(false);
			}

			//ウェーブステートに移行
			changeBattleState( BattleState.Enter );
		}

		//お題
		if ( useNavigatingTicket <= 0 )
		{
			// Navigating tickets are charged only while none are counted; a fresh battle reset the
			// count to 0 above.
			setCostNavigatingTickets();
		}

		// NPCに搭乗したことのバフを適用する
		ApplyNpcBuff();
		// Both buff steps run after the state change, for fresh and resumed battles alike.
		ApplySpecialStageAndDressBuff();

		if ( battleMenuGUI_H != null )
		{
			battleMenuGUI_H.BunnerInit();
		}

		battleSystemGUI.EnemyPopErrorLabel.enabled = false;


		//Edit沸きOver
		if ( Debug.isDebugBuild )
		{
			// Debug builds only. changeBattleState has already run, so ending the coroutine here
			// stops just this check, not the battle.
			if ( nowWaveScr == null ) 
			{
				GoeLogManager.Instance.LogError( "ステージデータが読み込まれていません" );
				yield break;
			}

			// The three lists are filled in step by CheckNotEnemyError, so the same index in each
			// describes one faulty pop entry.
			List<int>	ErrorWaveID = new List<int>();
			List<int>	ErrorPopID = new List<int>();
			List<int>	ErrorEnemyID = new List<int>();

			int			maxWave = nowWaveScr.waveStages.Length;
			for ( int i = 0; i < maxWave; ++i )
			{
				GoeStage2	Scr = nowWaveScr.GetStageScr( i );
				Scr.CheckNotEnemyError( ref ErrorWaveID, ref ErrorPopID, ref ErrorEnemyID );
			}

			if ( ErrorWaveID.Count > 0 )
			{
				string	ErrorLog = string.Empty;
				for ( int i = 0; i < ErrorWaveID.Count; ++i )
				{
					// Each error becomes a line such as "Wave:2 popID:5 enemyID:1001", joined by
					// newlines with no trailing newline.
					ErrorLog = ErrorLog + "Wave:" + ErrorWaveID[i] +" popID:" + ErrorPopID[i] + " enemyID:" + ErrorEnemyID[i];
					if ( i + 1 != ErrorWaveID.Count )
					{
						ErrorLog += "\n";
					}
				}
				ArrayList	param = new ArrayList();
				param.Add(ErrorLog);
				CallBack.CallBack	cb = new CallBack.CallBack(ErrorCallBack);
				// The joined log is passed as the dialog parameter, and ErrorCallBack closes the
				// dialog.
				GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, cb, 20000103, param );

				yield break;
			}

		}
	}

	//---
	private void ErrorCallBack( NorvaLix.CallBackType Type )
	{
		// Closes the dialog for any callback type.
		GoePopUpManager.Instance.RemoveDialog();
	}

	//時間停止後の始めの演出
	//---
	IEnumerator startEnterState()
	{
		ResumeSnapshot( false, true );

		// When resuming from a won wave, the BGM was already started before NextWave, so it is not
		// restarted here.
		if(!firstWaveEndFlag)playBattleBgm( nowWaveIndex );

		//ボス警告をするかどうか
		bool	bossWarning = ( nowWaveScr.GetStageScr( nowWaveIndex ).wavePopupType != GoeStage2.WavePopupType.Normal );
		//出現演出をするボスキャラ（ボス警告無しの場合も使用する
		GoeEnemyBattleController2 boss = null;
		// Only the first running boss found gets the entrance performance.
		foreach ( GoeEnemyBattleController2 bc in enemyUnits )
		{
			if ( bc && bc.bossEnemy && bc.IsRunning() )
			{
				boss = bc;
				break;
			}
		}
		//出現演出をするサポーターキャラ
		BriterenSupporterBattleController2 supporter = null;
		// Only the first supporter can play an entry skill.
		if ( supporterUnits != null && supporterUnits.Count > 0 )
		{
			supporter = supporterUnits[0] as BriterenSupporterBattleController2;
		}


		foreach ( BriterenPlayerBattleController2 pbc in playerUnits )
		{
			if ( pbc.IsRunning() )
			{
				pbc.GetAvatar().ChangeFace(BriterenAvatar.LooksType.Default);
				pbc.GetAvatar().StartBlink();
				pbc.GetAvatar().ResetCostume ();
			}
		}
		for ( int i = 0; i < petUnits.Count; ++i )
		{
			GoePetBattleController bc = petUnits[i] as GoePetBattleController;
			if ( bc != null && bc.IsRunning() )
			{
				bc.GetAvatar().ResetFace();
				bc.GetAvatar().ResetCostume ();
			}
		}


		//ギミックのスキルを行なう
		GoEnterSkillByGimmicks();


		//登場系スキルが無いタイプのボスは表示切り替えのタイミングが違う
		bool	allDisp = false;

		// From the second turn on, the boss is put in Enter mode for one frame, but the boss and
		// supporter are then cleared, so their entry skills below are skipped and every unit is
		// shown at once.
		if ( battleTurn > 1 )
		{
			//２ターン目以上はボスも登場スキル演出を行なう
			if ( boss )
			{
				boss.SetNowModeWithParts( NorvaLix.CharaMode.Enter );
				
				yield return new WaitForEndOfFrame();
			}
			//２ターン目以上は演出スキルは無効
			boss = null;
			supporter = null;
			allDisp = true;
			dispAllStageUnits( null, true );
		}

		// The mission-display choice below uses this copy, while the head-info check reads the
		// live flag.
		bool	copyFirstWaveFlag = firstWaveEndFlag;

		//ウェーブ開始演出(今は2ターン目以上は演出を挟まない)
		if ( firstWaveEndFlag == false )
		{
			if ( battleSystemGUI )
			{
				// The telop shows a 1-based wave number: index 0 is displayed as wave 1.
				this.battleSystemGUI.StartWaveEvent( nowStageScr.wavePopupType, nowWaveIndex + 1, firstWaveTelopDelayTime ); 
				//ボス演出の待ち
				switch ( nowStageScr.wavePopupType )
				{
				case GoeStage2.WavePopupType.Boss:
				case GoeStage2.WavePopupType.ExBoss:
				case GoeStage2.WavePopupType.ExShipBonus:
					// Only the boss-style popups pause for the boss telop; normal waves go
					// straight on.
					yield return new WaitForSeconds( firstWaveBossTelopWaitTime );
					break;
				}

			}
		}

		//マリアやキャットガールが出やすくするために
		if ( battleTurn <= 1 )
		{
			// First turn only. Each running enemy with a non-empty lead-enter skill name is
			// collected and started one frame apart.
			List<GoeEnemyBattleController2> leadEnterEnemies = new List<GoeEnemyBattleController2>();
			for ( int i = 0; i < enemyUnits.Count; ++i )
			{
				GoeEnemyBattleController2 ebc = enemyUnits[i] as GoeEnemyBattleController2;
				if ( ebc == null ) continue;
				if ( !ebc.IsRunning () ) continue;
				if ( !string.IsNullOrEmpty ( ebc.GetLeadEnterSkillName()))
				{
					leadEnterEnemies.Add ( ebc );
				}
			}
			// enterCancel is cleared before the skills start, so only a cancel issued during this
			// sequence counts.
			enterCancel = false;
			for ( int i = 0; i < leadEnterEnemies.Count; ++i )
			{
				if ( leadEnterEnemies [i] == null) continue;
				leadEnterEnemies [i].SetNowModeWithParts( NorvaLix.CharaMode.Enter );
				leadEnterEnemies [i].GoLeadEnterSkill ();
				yield return null;
			}
			if ( leadEnterEnemies.Count > 0 )
			{
				bool waitFlag = false;
				// Repeats each frame while any started skill is still in its interval. Once
				// enterCancel is set, a pass cancels every remaining skill and leaves waitFlag
				// false, which ends the loop.
				do{ 
					waitFlag = false;
					for ( int i = 0; i < leadEnterEnemies.Count; ++i )
					{ 
						if ( leadEnterEnemies [i] == null) continue;
						if ( enterCancel )
						{
							leadEnterEnemies [i].CancelLeadEnterSkill ();
						}
						else if ( leadEnterEnemies [i].IsSkillInterval () )
						{
							waitFlag = true; 
							break;
						}
					}
					yield return null;
				}while ( waitFlag );
			}
		}


		//出現演出をするボスキャラ（ボス警告無しの場合も使用する
		if ( boss )
		{
			// The boss is made visible one frame after its entry skill starts. The wait ends when
			// the skill interval finishes, or early on enterCancel, which ends the skill outright.
			enterCancel = false;
			boss.SetNowModeWithParts( NorvaLix.CharaMode.Enter );
			boss.GoEnterSkill();
			yield return new WaitForEndOfFrame();

			boss.SetDisplay( true, false );

			while( boss.IsSkillInterval() ){
				yield return new WaitForEndOfFrame();
				if ( enterCancel )
				{
					boss.GetSkillManager().EndSkill ();
					break;
				}
			}
		}

		//出現演出をするサポーター
		if ( supporter && !string.IsNullOrEmpty ( supporter.enterSkillName ) && !supporter.IsDoneEnterSkill )
		{
			// A supporter plays its entry skill only if it has one and has not already done it.
			enterCancel = false;

			if ( battleHpManagerGUI )
			{
				// HP bars are hidden during the supporter's entrance and shown again with head
				// info afterwards.
				battleHpManagerGUI.ShowAll( false );
			}
			if ( !allDisp )
			{
				allDisp = true;
				dispAllStageUnits( boss, false );
			}

			GetCameraScr().SetAutoCameraToAllCharacter
			(	0.5f,
				supporter.GetTransform(),
				3.0f,
				false,
				false,
				Goe2DCameraController.EndLimitMode.None
				);

			supporter.GoEnterSkill();
			yield return new WaitForEndOfFrame();

			supporter.SetDisplay( true, false );

			while( supporter.IsSkillInterval() ){
				yield return new WaitForEndOfFrame();
				if ( enterCancel )
				{
					break;
				}
			}
			// Set even when the skill was cancelled, so each supporter performs its entrance at
			// most once.
			supporter.IsDoneEnterSkill = true;

			if ( battleHpManagerGUI )
			{
				battleHpManagerGUI.ShowAll( true );
				dispAllCharacterHeadInfo( 0.0f, 0.1f );
			}
		}

		// With no entrance performances, a short fixed wait is used instead, lengthened when the
		// wave shows a boss warning.
		if ( boss == null && supporter == null )
		{
			//ボス警告演出を待つ
			yield return new WaitForSeconds( 0.1f );
			if ( bossWarning)
			{
				yield return new WaitForSeconds( enterStateBossWarningWaitTime );
			}
		}

		//まだ非表示になっている場合は↓の遅延演出に入る前に表示設定にしておきます
		if ( allDisp == false )
		{
			// Makes sure every unit is visible before the lead attacks, whichever of the branches
			// above ran.
			allDisp = true;
			dispAllStageUnits( boss, false );
		}

		//最後に
		ResetBattleCamera( true );

		yield return null;

		//艦隊配下に撃破時即退場スキルと、撃破時誰かが出現するスキルを持っている場合は、
		//ここで即死効果を持っているキャラにスキル攻撃を行なわせる
		//引き続きAutoLeadスキルも
		yield return StartCoroutine ( startLeadAttack() );

		// Head info is shown for fresh waves, and also for resumed waves when a boss entered.
		if ( firstWaveEndFlag == false || boss )
		{
			dispAllCharacterHeadInfo(	4.0f, 0.1f );
		}

		if (!copyFirstWaveFlag)
		{
			// Started as a separate coroutine so its timing runs alongside the fixed wait. It is
			// skipped while a debug message object exists, but the wait still happens.
			if(debugMessageObject == null)StartCoroutine("startMissionDisplay");
			yield return new WaitForSeconds( firstWaveMissionDispWaitTime );
		}
		else
		{
			battleMenuMissionGUI.SetContinueTimePosition();
		}

		yield return new WaitForSeconds( enterStateLastWaitTime );

		if ( boss )
		{
			yield return new WaitForSeconds( enterStateLastBossDelayTime );
		}


		// A choice is still pending when the ex-wave result is 0 or less, or the pay-wave result
		// is 0. If both are pending, the pay-wave selection is entered first.
		bool	exWaveSelect	= GoeDynamicStatusManager.Instance.BattleData.CheckExWave(nowWaveIndex) && ( GoeDynamicStatusManager.Instance.BattleData.exWaveSelectResult <= 0 );
		bool	payWaveSelect	= GoeDynamicStatusManager.Instance.BattleData.CheckPayWave(nowWaveIndex) && ( GoeDynamicStatusManager.Instance.BattleData.GetPayWaveResult(nowWaveIndex) == 0 );

		if ( exWaveSelect && boss && battleSystemGUI )
		{
			//ボスプレイヤーレベルアップのテキスト待
			StartCoroutine( battleSystemGUI.WaitExBossLevelText( GoeUserStatusManager.Instance.GetLevel(), boss.level ) );
			yield return new WaitForSeconds( exBossTelopWaitTime );
		}

		if ( payWaveSelect )
		{
			changeBattleState( BattleState.SelectPayWave );
		}
		else if ( exWaveSelect )
		{
			changeBattleState( BattleState.SelectExWave );
		}
		else
		{
			// The phase is set to Shot before entering Battle, so play starts at the shot step.
			battlePhase = BattlePhase.Shot;
			changeBattleState( BattleState.Battle );
		}
	}

	//艦隊配下に撃破時即退場スキルと、撃破時誰かが出現するスキルを持っている場合は、ここで即死効果を持っているキャラにスキル攻撃を行なわせる
	//---
	IEnumerator startLeadAttack()
	{
		// First turn only. Enemies and then gimmicks are merged into one list and handled in that
		// order.
		if ( battleTurn <= 1 )
		{
			ArrayList	units = new ArrayList();
			units.AddRange(enemyUnits);
			units.AddRange(gimmickUnits);

			for ( int i = 0; i < units.Count; ++i ) 
			{
				NorvaLixController2 bc = units[i] as NorvaLixController2;

				if ( bc == null || !bc.IsRunning() ) continue;

				// A unit already marked as done is skipped, so a repeated Enter state does not
				// replay the attack.
				if ( bc.IsDoneLeadAttackSkill() ) continue;

				string leadAttackSkillName = bc.GetLeadAttackSkillName();
				if ( !string.IsNullOrEmpty(leadAttackSkillName) )
				{
					// Each lead-attack skill runs to the end of its interval before the next
					// unit's starts, and the unit is then marked done.
					bc.GoDirectSkill( leadAttackSkillName, true, false );
					while( bc.IsSkillInterval() )
					{
						yield return null;
					}
					bc.SetDoneLeadAttackSkill();
				}
			}
		}
	}

	//---
	IEnumerator startMissionDisplay()
	{
		// Without the mission GUI, nothing is shown and the coroutine ends at once.
		if (battleMenuMissionGUI == null)
		{
			yield break;
		}

		bool		condition1 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.NormalBattle);
		bool		condition2 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.EventStage);
		bool		condition3 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.Week);
		bool		condition4 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.Collabo);
		bool		condition5 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.Seasonal);
		bool		condition6 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.OneTime);
		bool		condition7 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.Guerrilla);
		bool		condition8 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.BanKakusei);
		bool		condition9 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.LevelChange_Collabo);
		bool		condition10 = (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.PlayTimeLimit);
		// Only these ten battle types show the mission panel; treasure-ship and other types skip
		// it.
		if (condition1 || condition2 || condition3 || condition4 || condition5 || condition6 || condition7 || condition8 || condition9 || condition10)
		{
			battleMenuMissionGUI.SetMissionClear( nowStageID, nowStageLv );
			// The info shows the current wave index against the wave count that excludes ex waves,
			// along with the stage coin and drop buffs.
			battleMenuMissionGUI.SetBattleInfo( nowStageID, nowWaveIndex, GoeDynamicStatusManager.Instance.BattleData.GetWaveCountNotEx(), GoeDynamicStatusManager.Instance.BattleData.GetStageCoinBuff(), GoeDynamicStatusManager.Instance.BattleData.GetStageDropBuff() );
			battleMenuMissionGUI.ShowToCenterPosition( true );

			// The panel stays centred for firstWaveMissionDispTime and then moves back.
			yield return new WaitForSeconds( firstWaveMissionDispTime );

			battleMenuMissionGUI.ShowToCenterPosition( false );
		}
	}

}
