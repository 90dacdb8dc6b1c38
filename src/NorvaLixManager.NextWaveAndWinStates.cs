/*
 * Coroutines that move the battle from a cleared wave into the next one and run the victory
 * sequence. startNextWaveState waits for the pause menu and busy skills, copies the old unit lists
 * into backup lists, and records each player's HP, power-up and death by slot. It then clears the
 * live lists, loads the new wave, reapplies the recorded values by slot, destroys the backups one
 * frame per category, and ends by switching to the Enter state. startWinState plays the win
 * performance and then picks the NextWave or WinGUI state. The two selection states restore the
 * snapshot and open their selection window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GoeUnityTypeEx;
using NorvaLix;
using rwg;

// バトルのマネージャ.
public partial class NorvaLixManager : MonoBehaviour
{
	#region 次ウェーブの遷移処理.

	/// <summary>
	/// Runs the whole wave change as one coroutine, so every step below happens after the one
	/// before it. For a normal wave the camera moves before the old units are destroyed; for an ex
	/// wave it moves after.
	/// </summary>
	private IEnumerator startNextWaveState()
	{
		ClearPauseButtonInvisibleCount();
		
		// ポーズメニュー顔が開かれているかどうか.
		while( pauseMenuOpenFlag == true ){
			// Polls once per frame, so none of the teardown below starts while the pause menu is
			// still open.
			yield return new WaitForEndOfFrame();
		}

		// Started by name, and the yield blocks until that coroutine finishes.
		yield return StartCoroutine("waitPlayerGroupSkillIntervalTime");
		
		// 一回目のバトルが終わったか.
		firstWaveEndFlag = true;

		// ラインの線がいらない.
		battleShotLineManagerGUI.DelAllShotLine();

		// 目印をオフする.
		GetArrowObject().SetActive(false);

		// 入力パネルを無効化する.
		SetCameraControl(false);

		// カメラを停止.
		battleCameraScr.NotifyNextWaveState();

		// メニューを閉じる.
		if( battleMenuGUI_H != null ) {
			battleMenuGUI_H.ShowWindow(false);
		}

		// メニューを閉じる.
		if( battleMenuGUI_V != null ) {
			battleMenuGUI_V.ShowWindow(false);
		}

		// WebViewを閉じる.
		if (battleScene != null) {
			battleScene.CloseWebView();
		}
		// 任務ステータスを閉じる.
		if (battleMenuMissionGUI != null) {
			battleMenuMissionGUI.ShowWindow(false);
		}
		// メニューマスクGUIを閉じる.
		if (battleMenuMaskGUI != null) {
			battleMenuMaskGUI.ShowWindow(false);
		}
		SetPauseMenuOpenFlag(false);

		// チュートリアルポップアップを閉じる
		CloseTutorialPopup();

		// Checked against the index of the wave just cleared, before the increment below, so it
		// describes the wave about to start.
		bool exWave = GoeDynamicStatusManager.Instance.BattleData.CheckNextWaveIsEx( nowWaveIndex );
		
		// Only normal waves wait for enemy skills. Each frame the loop rescans the whole enemy
		// list, and one enemy in a skill interval keeps it waiting. Because this is a do-while, an
		// empty list still costs one frame.
		if( !exWave ) {
			// 敵がスキル発動中かどうか確認する.
			bool intervalFlg = true;
			do{
				intervalFlg		= false;

				// 敵がスキル発動中かどうか確認する.
				foreach( GoeEnemyBattleController2 bc in enemyUnits ){
					if( bc==null ){
						continue;
					}

					if( bc.IsSkillInterval() == true ){
						intervalFlg = true;
						break;
					}
				}

				yield return new WaitForEndOfFrame();
			}while( intervalFlg == true );
		}
		
		// クリア前の状態(敵モンスター、ギフト孵化ゲージ等や自機キャラのHP)に一旦戻す.
		ResumeSnapshot( false, true );

		// ウェーブ名を非表示.
		if( battleStageGUI != null ) {
			battleStageGUI.ShowWindow(false);
		}

		// ナニカ非表示み.
		battleHpManagerGUI.ShowAll(false);

		// 目印を非表示.
		arrowObject.SetActive(false);

		// The sub-wave label is only hidden if it is currently showing.
		if( battleSystemGUI.waveGUI.subWaveLabel.IsViewing )
		{
			battleSystemGUI.waveGUI.subWaveLabel.ShowLabel( false );
		}
		
		// Ex waves skip the win skill and both waits. Any wait of 0.01 seconds or less counts as
		// no wait.
		if( exWave == false ) {
			goWinSkill( true );

			if( nowStageScr.winWaitTime > 0.01f ){
				yield return new WaitForSeconds( nowStageScr.winWaitTime );
			}
			
			// 勝利ウェイト(必要なら)
			if (nextWaveWinWaitTime > 0.01f) {
				yield return new WaitForSeconds(nextWaveWinWaitTime);
			}
		}

		// プレイヤユニットの戦闘復帰判定.
		if( IsResurrectedPlayerNextWave() == false ) {
		    // Without next-wave resurrection, dead players that are not force-restored become
		    // DeadOut with HP 0, are deactivated and leave the roulette, so the later placement
		    // loop treats them as dead.
		    for( int i=0; i<playerUnits.Count; i++ ){
			    BriterenPlayerBattleController2	bc = playerUnits[i] as BriterenPlayerBattleController2;
			    // プレイヤキャラが死亡していれば退場房にしてルーレットから見えなくする.
			    if( bc && bc.GetNowMode()==CharaMode.Dead && !bc.forceRestoreNextWave ){
				    bc.hpPower = 0.0f;
				    bc.SetNowMode( CharaMode.DeadOut );
				    bc.GetGameObject().SetActive( false );

				    if( battleRouletteGUI ){
					    battleRouletteGUI.DelIcon( bc.GetID() );
				    }
			    }
		    }
        }
		
		// ステージ変更.
		GoeStage2	oldStageScr = nowStageScr;

		// oldStageScr was captured first. From here on, every lookup uses the new wave index.
		nowWaveIndex++;

		// エネミーと一緒に移動してるギミックの削除フラグを立てる.
		if( gimmickUnits != null ){
			// Gimmicks are flagged before the stage changes; null entries are skipped.
			foreach( NorvaLixController2 bc in gimmickUnits ){
				if( bc == null )
				{
					continue;
				}
				bc.disableOutCheck	= true;
			}
		}
		// Per-wave counters restart: turn 1, no shots, no continue.
		nowStageScr		= this.nowWaveScr.GetStageScr( nowWaveIndex );
		battleTurn		= 1;
		shotCount		= 0;
		continueFlag	= false;

		// Any popup type other than Normal counts as a warning and adds one second to the
		// name-display delay further down.
		bool bossWarning = (nowWaveScr.GetStageScr( nowWaveIndex ).wavePopupType != GoeStage2.WavePopupType.Normal);
		// HPの目盛りが飛ぶので、以下の処理をまとめて行う.
		// 退場残量中のエネミー、サポーター、ギミックの削除.
		// 現在のステージの敵削除.
		// 新しい敵のリソースの読み込みが入るので以下をここにもっていく.

		if( battleRouletteGUI != null ){
			// Roulette icons, damage numbers, shot lines and weak points are cleared before the
			// new units are loaded.
			battleRouletteGUI.AllDelIcon();
		}
		if( battleDamageManagerGUI != null ){
			battleDamageManagerGUI.DelAllDamage();
		}
		if( battleShotLineManagerGUI != null ){
			battleShotLineManagerGUI.DelAllShotLine();
			battleShotLineManagerGUI.DelAllWeakPoint();
		}

		// 退場済みにして退場中の敵情報を保存.
		backupEnemyUnits	= new System.Collections.ArrayList(enemyUnits);
		// These are copies of the lists taken before they are cleared below. They keep the old
		// objects reachable so they can be destroyed after the camera move.
		backupGimmickUnits	= new System.Collections.ArrayList(gimmickUnits);
		backupCoinUnits		= new System.Collections.ArrayList(coinUnits);
		backupItemUnits		= new System.Collections.ArrayList(itemUnits);
		backupSupporterUnits= new System.Collections.ArrayList(supporterUnits);
		backupSummonUnits	= new System.Collections.ArrayList(summonUnits);	

		// Three arrays indexed by player slot. The loop after the player load reads them by the
		// same index, so the reload must give the same count and order.
		float[] playerHps			= new float[playerUnits.Count];
		bool[]  playerPowerUps		= new bool[playerUnits.Count];
		bool[]  playerDeads         = new bool[playerUnits.Count];

		// forceRestoreNextWave overrides death. Otherwise Dead, Out and DeadOut all count as dead.
		for( int i=0; i<playerUnits.Count; i++ ){
			BriterenPlayerBattleController2 bc = playerUnits[i] as BriterenPlayerBattleController2;

			// フラグがある場合はデッドはなし.
			if( bc.forceRestoreNextWave ){
				playerDeads[i] = false;
			}else if( bc.GetNowMode()==CharaMode.Dead || bc.GetNowMode()==CharaMode.Out || bc.GetNowMode()==CharaMode.DeadOut ){
				playerDeads[i]	= true;
			}else{
				playerDeads[i] = false;
			}

			// HP rules, for example: force-restored and running with hp 0.3 gives 1.0, and not
			// running gives max HP. A dead player gets 1 with resurrection, otherwise 0. A living
			// player keeps at least 1. A copy gets its HP percent times its owner's max HP, so 0.5
			// and 2000 give 1000; the copy's buffs move to the owner and its own buffs are reset.
			if( bc.forceRestoreNextWave ){
				if( bc.IsRunning() ){
					playerHps[i]	= Mathf.Max( bc.hpPower, 1.0f );
				}else{
					playerHps[i]	= bc.GetMaxHp();
				}

				playerPowerUps[i] = bc.CheckPowerUpSweets();
			}else if( playerDeads[i] ){
				if (IsResurrectedPlayerNextWave()) {
					playerHps[i] = 1.0f;
				} else {
					playerHps[i] = 0.0f;
				}
				playerPowerUps[i]	= false;
			}else{
				// コピーの場合は本体のHPパーセンテージを基に、コピーの属性倍率を掛けて決める.
				BriterenPlayerBattleController2	obc	= bc.GetTransformOwnerPlayerBattleController();
				if( obc == bc ){
					playerHps[i]	= Mathf.Max( bc.hpPower, 1.0f );
				}else{
					playerHps[i]	= Mathf.Max( bc.GetHpPercent() * obc.GetMaxHp(), 1.0f );

					obc.CopySkillBuff( bc );
					bc.ResetAllSkillBuff( true );
				}

				// キャラ
				playerPowerUps[i] = bc.CheckPowerUpSweets();
			}
		}

		// Ex waves destroy the old gimmicks right away and wait a frame, so the gimmick cleanup
		// loop further down finds an empty list.
		if( exWave ) {
			foreach( NorvaLixController2 bc in backupGimmickUnits ){
				if( bc != null ) {
					Destroy( bc.gameObject );
				}
			}
			backupGimmickUnits.Clear();

			yield return new WaitForEndOfFrame();
		}

		// 今遊んでいたキャラの削除.
		princessUnit	= null;

		// The live lists are emptied here. The load coroutines further down fill them again for
		// the new wave.
		playerUnits.Clear();
		enemyUnits.Clear();
		gimmickUnits.Clear();
		coinUnits.Clear();
		itemUnits.Clear();
		summonUnits.Clear();
		supporterUnits.Clear();
		petUnits.Clear();
		nowShotPlayer	= null;

		// The new stage is switched fully on but its ship is hidden; the ship is shown near the
		// end, once everything has loaded.
		nowStageScr.SetStageMode( GoeStage2.StageMode.AllOn );
		nowWaveScr.ChangeStageObject( GetBattleRankType() );
		nowStageScr.DispShip(false);

		// 敵のリソースおよびギミックのリソースの読み込み.
		yield return StartCoroutine( loadBattleStageEnemyResource(false,nowStageLv) );
		
		// ボスが含まれるか.
		bool	boss	= false;
		// Scanned after the enemy load, so this checks the new wave's enemies.
		foreach( GoeEnemyBattleController2 bc in enemyUnits ){
			if( bc && bc.bossEnemy == true ){
				boss	= true;
				break;
			}
		}

		// ボスウェーブでは先読み登場表示は使わず、登場シーンを待機して.
		if( !boss ){
			// 先に一体ずつ出しちゃう.
			foreach( GoeEnemyBattleController2 bc in enemyUnits ){
				// Enemies with a lead enter skill name stay hidden here, because their own
				// entrance shows them.
				if( bc != null ){
					if( string.IsNullOrEmpty( bc.GetLeadEnterSkillName() ) == false ){
						continue;
					}

					bc.SetDisplay(true,false);
				}
			}

			foreach( BriterenSupporterBattleController2 bc in supporterUnits ){
				if( bc != null ){
					bc.SetDisplay(true,false);
				}
			}
		}
		
		// BGM再生.
		playBattleBgm(nowWaveIndex);

		// ポーズメニューボタン無効フラグ.
		pauseMenuWaitFlag = true;
		
		PlayCameraParticle(true);
		
		// Normal waves start the wave and move the camera before the old units are destroyed.
		if( exWave == false )
		{
			// ウェーブ進行(ストーリー)
			//	画面遷移前にモンスター一覧を退出プレイする.
			nowWaveScr.StartNextWave( nowWaveIndex );
			// 画面の移動.
			yield return StartCoroutine( startStageAnimationForNextWave( oldStageScr ) );
			
			if( !boss ){
				// 全員名前表示.
				float	delay = this.battleCameraScr.cameraWaveMoveHokanTime * DROP_INTERVAL_TIME;
				delay += this.battleCameraScr.cameraWaveMoveHokanTime * 0.45f;
				delay += 0.20f;	// 派生演出でずらす.
				if( bossWarning ){
					delay += 1.0f;
				}
				// Not yielded, so the names appear while the camera coroutine below runs.
				StartCoroutine( startDispAllCharacterHeadInfo(delay,0.0f,0.1f) );
			}

			// カメラを自機見てから1.25秒(エネミー見てから3.5秒)、非アクティブに(次ウェーブた登場演出名.)
			yield return StartCoroutine( startWaveCameraAndInactiveCharacter() );
		}

		// クリア済みの敵を削除.
		foreach( NorvaLixController2 bc in backupEnemyUnits ){
			if( bc ){
				if( this.battleHpManagerGUI ){
					this.battleHpManagerGUI.DelCharacterHp(bc.GetID());
				}

				bc.DestroyPartsObject();
				Destroy( bc.gameObject );
			}
		}
		// Clearing each backup list drops the last references the manager holds to the destroyed
		// objects.
		backupEnemyUnits.Clear();
		yield return new WaitForEndOfFrame();
		// クリア済みのサポーターを削除.
		foreach( NorvaLixController2 bc in backupSupporterUnits ){
			if( bc ){
				if( this.battleHpManagerGUI ){
					this.battleHpManagerGUI.DelCharacterHp(bc.GetID());
				}
				
				bc.DestroyPartsObject();
				Destroy( bc.gameObject );
			}
		}
		backupSupporterUnits.Clear();
		yield return new WaitForEndOfFrame();
		// クリア済みのギミックを削除.
		foreach( NorvaLixController2 bc in backupGimmickUnits ){
			if(bc){
				Destroy( bc.gameObject );
			}
		}
		backupGimmickUnits.Clear();
		yield return new WaitForEndOfFrame();
		// クリア済みのコインを削除.
		foreach( NorvaLixController2 bc in backupCoinUnits ){
			if(bc){
				Destroy( bc.gameObject );
			}
		}
		backupCoinUnits.Clear();
		yield return new WaitForEndOfFrame();
		// クリア済みのアイテムを削除.
		foreach( NorvaLixController2 bc in backupItemUnits ){
			if(bc){
				Destroy( bc.gameObject );
			}
		}
		backupItemUnits.Clear();
		yield return new WaitForEndOfFrame();
		// クリア済みのサモンを削除.
		foreach( BriterenSummonBattleController2 bc in backupSummonUnits ){
			if(bc){
				Destroy( bc.gameObject );
			}
		}
		backupSummonUnits.Clear();
		yield return new WaitForEndOfFrame();

		// ウェーブ消去.
		if( exWave && oldStageScr ){
			oldStageScr.DispWavePrivateObject(false);
		}
		
		// Ex waves move the camera only now, after the old units are gone.
		if( exWave ) {
			// 画面の移動.
			yield return StartCoroutine( startStageAnimationForNextWave( oldStageScr ) );
			
			// カメラを自機見てから1.25秒(エネミー見てから3.5秒)、非アクティブに(次ウェーブ登場演出名.)
			yield return StartCoroutine( startWaveCameraAndInactiveCharacter() );
		}

		// 読む前に溜まっているのを消す.
		clearVictoryGuestUnits();

		// バトルプリンセスのロード.
		yield return StartCoroutine( loadBattleStagePrincessResource() );

		// バトルプレイヤーのロード.
		yield return StartCoroutine( loadBattleStagePlayerResource() );

		// スキル抽選完了後かつプレイヤーキャラが生成された後に、カーズド・ヴァンパイアの
		// インストールスキルが設定されているかを確認してカーズタイマーを更新する.
		SetInstallationEquipParam();

		// 自機キャラクター座標設定.
		Vector3	setpos	= nowStageScr.PrincessAreaObject.transform.position;
		// Start slot: x centered at 0, z moved back by playerComaStartZ, y raised by 0.7.
		setpos.x	= 0.0f;
		setpos.z	-= playerComaStartZ;
		setpos.y	+= 0.7f;

		// Reapplies the slot arrays saved before the reload to the newly loaded players.
		for( int i=0; i<playerUnits.Count; i++ ){
			BriterenPlayerBattleController2	bc = playerUnits[i] as BriterenPlayerBattleController2;
			bool						powerUp = playerPowerUps[i];

			// キャラ強化.
			if( !playerDeads[i] || IsResurrectedPlayerNextWave() ){
				if( powerUp == true ){
					bc.StartBodyScalingIn( PowerUpType.NextWave, true );
				}
			
				// HP回復.
				bc.hpPower = playerHps[i];

				// HPゲージの点滅.
				if( battleHpManagerGUI ){
					battleHpManagerGUI.FlashId( bc.GetID() );
				}

				//ルーレットゲージの点滅	
				if( this.battleRouletteGUI ){
					battleRouletteGUI.SetDying( bc.GetID(), bc.CheckDying() );
				}

			    // 表情を通常に戻しセリフをリセットします.
			    bc.GetAvatar().ChangeFace(BriterenAvatar.LooksType.Default);
			    bc.GetAvatar().StartBlink();
                // デフォルト衣装戻す
                bc.GetAvatar().ResetCostume();
			
				// キャラ.
				//	位置.
				{
					Transform	t = bc.GetTransform();
					t.position	= setpos;
					AddColliderHeightPosition(bc);
				}
				//	コマから見るカメラ位置.
				bc.SetPlayerComaTransform( nowStageScr.playerComaAreaObject.transform );
				//	発射位置.
				bc.SetShotPosition( nowStageScr.playerComaAreaObject.transform.position );
				//	発射待機時の待機コマ座標.
				bc.SetShotWaitPosition( setpos );

				// Each placed player moves the next slot back in z, so the second player stands at
				// start minus playerComaIntervalZ. Skipped dead players take up no slot.
				setpos.z			-= playerComaIntervalZ;

				// Velocities are reset only on a non-kinematic Rigidbody, so a player does not
				// keep drifting from the last wave.
				if( bc.GetComponent<Rigidbody>() != null && !bc.GetComponent<Rigidbody>().isKinematic ){
					bc.GetComponent<Rigidbody>().angularVelocity =	Vector3.zero;
					bc.GetComponent<Rigidbody>().velocity		=	Vector3.zero;
				}
			}else{
				// Players that stay dead are marked DeadOut again, deactivated and removed from
				// the roulette.
				bc.hpPower = 0.0f;
				bc.SetNowMode( CharaMode.DeadOut );
				bc.GetGameObject().SetActive( false );

				//	ルーレットゲージから削除.
				if( battleRouletteGUI ){
					battleRouletteGUI.DelIcon( bc.GetID() );
				}
			}

			//バフ削除
			bc.DeleteSkillBuff( deleteBuffs );
			// トランスフォーム優先フラグ削除
			BriterenPlayerBattleController2	tbc = bc.GetTransformPlayerBattleController();
			// Puts the transform partner back into Transform mode.
			if( tbc != null ) {
				tbc.SetNowMode( CharaMode.Transform );
			}

			// Piercing、ContinuousShotCure、Breathのスキル発動時のエフェクト停止.
			bc.StopSkill();
		}

		// きゅび、もんぶらさん.
		for( int i=0; i<petUnits.Count; i++ ){
			GoePetBattleController bc = petUnits[i] as GoePetBattleController;
			if( bc != null ){
				// 表情と衣装を元に戻す.
				bc.GetAvatar().ResetFace();
                bc.GetAvatar().ResetCostume();
            }
		}

		NortifySetupNextWaveState();

		// ステージの敵の情報を整理.
		calcAllEnemyBoundingBox();
		
		// ステージのプレイヤの情報を整理.
		calcAllPlayerBoundingBox();
		
		yield return new WaitForEndOfFrame();
		
		// An ex wave swaps ships only when the new stage allows it. Otherwise the new ship stays
		// hidden, as set when the stage was switched on.
		if (exWave)
		{
			if (nowStageScr.CheckExWaveDispShip())
			{
				nowStageScr.DispShip(true);
				oldStageScr.DispShip(false);
			}
		}
		else {
			nowStageScr.DispShip(true);
			oldStageScr.DispShip(false);
		}
		
		yield return new WaitForEndOfFrame();

		// HPゲージ復帰.
		if( battleHpManagerGUI ){
			// The HP bars are rebuilt for the new units before the window is shown again.
			battleHpManagerGUI.Init();
			battleHpManagerGUI.ShowWindow(true);
		}

		// キック管理.
		if( battleStageGUI )
		{
			//ランダム配置物-----------
			bool	tiaraMode	= CheckTiaraMode(nowWaveIndex);
			//-------------------------
			
			int kickcount	= this.playerUnits.Count;
			// Crown count comes from the coin count, or from the tiara count in tiara mode.
			int crowncount	= 0;
			
			// ランダムオブジェクト配置（ティアラ)
			if(!tiaraMode) {
				crowncount = GoeDynamicStatusManager.Instance.BattleData.GetStageCoinPutCount(nowWaveIndex);
			}
			else {
				crowncount = GoeDynamicStatusManager.Instance.BattleData.GetStageTiaraPutCount(nowWaveIndex);
			}
			
			// Kicks and crowns reset on ex waves and on the three treasure ship battle types.
			bool resetKickAndCrown = exWave;
			switch( GoeDynamicStatusManager.Instance.SelectBattleType )
			{
			case GoeDynamicStatusManager.BattleType.TreasureShip:
			case GoeDynamicStatusManager.BattleType.ExTreasureShip:
			case GoeDynamicStatusManager.BattleType.ChaseTreasureShip:
				resetKickAndCrown = true;
				break;
			}
			// The stage GUI takes the new wave's total HP from waveDatas at the incremented index.
			battleStageGUI.NextWave( false, GoeDynamicStatusManager.Instance.BattleData.waveDatas[nowWaveIndex].totalHp, 0, kickcount, crowncount, resetKickAndCrown, tiaraMode );
		}

		// 目印.
		UpdateArrowPosition();

		// The wave is activated unless this is an ex wave whose side draw type is AllOff.
		if( exWave == false || nowWaveScr.sideDrawType != BriterenWaveStage.SideDrawType.AllOff )
		{
			// ウェーブ表示.
			nowWaveScr.ActiveWave( nowWaveIndex, GetBattleRankType() );

			yield return new WaitForEndOfFrame();
		}
		
		// Clears the win flag and turns the camera limits back on. The state changes to Enter only
		// after all of the setup above.
		resultWin		= false;
		battleCameraScr.SetAllLimmit(true);
		changeBattleState(BattleState.Enter);
	}


	/// <summary>
	/// Waits the given number of seconds, then shows the stage progress gauge.
	/// </summary>
	private IEnumerator startStageGUIOpen(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		// ステージ進行状況ゲージを表示する.
		if( battleStageGUI != null )
		{
			battleStageGUI.ShowWindow(true);
		}
	}

	// カメラの動作と自機キャラクタの待機アニメの再生.
	private IEnumerator startWaveCameraAndInactiveCharacter()
	{
		// The enemy area is swapped for the custom camera target only while SetAutoCameraNextWave
		// reads it, and it is put back right after.
		GameObject	eobj		= nowStageScr.enemyAreaObject;
		if( nowStageScr.waveStartCustomCameraTarget != null ){
			nowStageScr.enemyAreaObject		= nowStageScr.waveStartCustomCameraTarget.gameObject;
		}
		battleCameraScr.SetAutoCameraNextWave (
			nowStageScr.cameraMinSize,
			nowStageScr.cameraMaxSize,
			nowStageScr.startCameraSize,
			GetCameraWaveMoveHokanTimeAndResetForNextWave()
		);
		
		nowStageScr.enemyAreaObject	= eobj;
		
		// 寄ってきて止まるまで少し待って.
		yield return new WaitForSeconds( battleCameraScr.cameraWaveMoveHokanTime * DROP_INTERVAL_TIME );
		
		// ボス演出なら出現演出飛ばしてお告げシュートみたいな演出出す
		if( this.battleSystemGUI ){
			// Boss, ExBoss and ExShipBonus events start after the first wait. Normal starts after
			// the second wait. Other popup types get no event here.
			if(    nowStageScr.wavePopupType == GoeStage2.WavePopupType.Boss
				|| nowStageScr.wavePopupType == GoeStage2.WavePopupType.ExBoss
				|| nowStageScr.wavePopupType == GoeStage2.WavePopupType.ExShipBonus ){
				battleSystemGUI.StartWaveEvent( nowStageScr.wavePopupType, nowWaveIndex + 1, 0.0f );
			}
		}
		
		// Second wait. Together with the first and the third, the coroutine waits about
		// t*(DROP_INTERVAL_TIME + 0.95) in all.
		yield return new WaitForSeconds( battleCameraScr.cameraWaveMoveHokanTime * 0.45f );
		
		// ジャグディ・エルザ・マリアウェーブなら変身のシェーダー切りかえ
		SwitchElsaMariaShader();
		
		if( this.battleSystemGUI ){
			if( nowStageScr.wavePopupType == GoeStage2.WavePopupType.Normal ){
				battleSystemGUI.StartWaveEvent( nowStageScr.wavePopupType, nowWaveIndex + 1, 0.0f );
			}
		}
		
		// 色バトルの背景なら色差し替え
		if( nowWaveScr.bgManager ){
			nowWaveScr.bgManager.ChangeBGMaterial( nowStageScr.bgMaterialType, GetBattleRankType() );
		}
		
		
		// Players, princess and friend are only made inactive after the camera has had time to
		// arrive.
		yield return new WaitForSeconds( battleCameraScr.cameraWaveMoveHokanTime * 0.5f );
		
		//カメラの行き先にいるキャラは非アクティブ化する.
		this.inactiveAllPlayer();
		this.inactivePrincess();
		this.inactiveFriend();

		yield return new WaitForEndOfFrame();
	}
	
	
	// 追加ウェーブ選択の処理.
	private IEnumerator	startSelectExWaveState()
	{
		// クリア前の状態(敵モンスター、ギフト孵化ゲージ等や自機キャラのHP)に一旦戻す.
		ResumeSnapshot( false, true );

		// ポーズメニューボタンの無効を解除.
		ClearPauseButtonInvisibleCount();
		
		// The camera goes back to the players while the selection window waits for input.
		GetCameraScr().SetAutoCameraToPlayerArea( turnChangeCameraMoveTime );

		if( this.battleExBossGUI ){
			this.battleExBossGUI.ShowWindow(true);
			this.battleExBossGUI.Init();
		}

		// Ends at once. The next step is left to the selection window.
		yield break;
	}
	
	// 特別ボーナスウェーブ選択の処理.
	private IEnumerator	startSelectPayWaveState()
	{
		// クリア前の状態(敵モンスター、ギフト孵化ゲージ等や自機キャラのHP)に一旦戻す.
		ResumeSnapshot( false, true );

		// ポーズメニューボタンの無効を解除.
		ClearPauseButtonInvisibleCount();
		
		GetCameraScr().SetAutoCameraToPlayerArea( turnChangeCameraMoveTime );
		
		if (this.battleExShipBonusGUI != null) 
		{
			// allNum uses the overload without a wave index, unlike price and needTicketNum.
			NorvaLixExShipBonusGUI.TiaraParam tiara_param = new NorvaLixExShipBonusGUI.TiaraParam();
			if (tiara_param != null)
			{
				tiara_param.playerLevel	= GoeUserStatusManager.Instance.GetLevel();
				// ティアラの自動入手金額
				tiara_param.price	= GoeDynamicStatusManager.Instance.BattleData.GetStageTiaraValue(nowWaveIndex);
				// ボーナス目標:ティアラ取得数
				tiara_param.allNum	= GoeDynamicStatusManager.Instance.BattleData.GetStageTiaraPutCount();
				// 参加に必要なチケットの枚数
				tiara_param.needTicketNum	= GoeDynamicStatusManager.Instance.BattleData.GetWavePayTicketCount(nowWaveIndex);
				
				battleExShipBonusGUI.SetAllActive(true);
				battleExShipBonusGUI.Open(tiara_param);
			}
		}
		
		yield break;
	}
	
	// 勝利パフォーマンスの処理
	private IEnumerator startWinState()
	{
		// Skipping the win/lose event is not allowed at the start of the sequence.
		winLoseEventSkipPermission	= false;

		endTutorial();
		
		// In a Lupin wave, supporters are shown so they can take part in the finish.
		if ( IsBattleWaveType(BattleWaveType.Lupin) )
		{
			for (int i = 0; i < supporterUnits.Count; i++)
			{
				if (supporterUnits[i] == null) continue;

				BriterenSupporterBattleController2 sbc = supporterUnits[i] as BriterenSupporterBattleController2;
				if (sbc == null) continue;

				sbc.SetDisplay(true,true);
			}
		}
		
		// The win is recorded before any waiting, so the result is set even while the performance
		// plays.
		resultWin					= true;
		GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.Win;
		
		// マーク型スキルを削除
		RemoveMarkSkillsAllPlayer();
		
		// 勝敗通知.( お手伝い用 )
		snedBattleWinToAllPlayer();

		// ポーズメニュー開かれたなら閉じるまで待機する.
		while( pauseMenuOpenFlag == true ){
			yield return new WaitForEndOfFrame();
		}
		
		// ラインの線がいらない.
		battleShotLineManagerGUI.DelAllShotLine();

		// 目印をオフする.
		GetArrowObject().SetActive(false);

		// 入力パネルを無効化する.
		SetCameraControl(false);

		// カメラを更新.
		battleCameraScr.NotifyWinState();

		// メニューを閉じる.
		if( battleMenuGUI_H != null ) {
			battleMenuGUI_H.ShowWindow(false);
		}

		// メニューを閉じる.
		if( battleMenuGUI_V != null ) {
			battleMenuGUI_V.ShowWindow(false);
		}

		// WebViewを閉じる.
		if (battleScene != null) {
			battleScene.CloseWebView();
		}
		// 任務ステータスを閉じる.
		if (battleMenuMissionGUI != null) {
			battleMenuMissionGUI.ShowWindow(false);
		}
		// メニューマスクGUIを閉じる.
		if (battleMenuMaskGUI != null) {
			battleMenuMaskGUI.ShowWindow(false);
		}
		SetPauseMenuOpenFlag(false);

		if( battleStageGUI!=null ){
			battleStageGUI.SetActive(true);
		}

		// 敵がスキル発動中かどうか確認する.
		bool intervalFlg = true;
		// Same per-frame wait as in the wave change: it continues while any enemy is in a skill
		// interval.
		do{
			intervalFlg		= false;
			// 敵がスキル発動中かどうか確認する.
			foreach( GoeEnemyBattleController2 bc in enemyUnits ){
				if( bc==null ){
					continue;
				}

				if( bc.IsSkillInterval() == true ){
					intervalFlg = true;
					break;
				}
			}
			yield return new WaitForEndOfFrame();
		}while( intervalFlg == true );

		// 勝利までの待機時間.
		yield return new WaitForSeconds(playerWinIntervalTime);

		// グループスキルのウェイトを整理する.
		yield return StartCoroutine("waitPlayerGroupSkillIntervalTime");
		
		// プレイヤの発動スキルの状態を確認.
		yield return StartCoroutine( "WaitForPlayersSkillFinish" );
		
		// 終了条件一つでも満たされていれば終了.
		float	limittime	= Time.time + DROP_YZ_RANDOM_LENGTH;
		// Iterates over a copy of the list. All players share one deadline of
		// DROP_YZ_RANDOM_LENGTH seconds from now, so the total wait is bounded by that deadline,
		// not by each player separately.
		ArrayList	plist = new ArrayList( playerUnits );
		foreach( BriterenPlayerBattleController2 pbc in plist ) {
			if( pbc != null && pbc.IsRunning() == true ) {
				while( pbc != null && (pbc.Is2ndAttackEnd() == false && Time.time < limittime) ) {
					yield return new WaitForEndOfFrame();
				}
			}
		}
		
		// クリア前の状態(敵モンスター、ギフト孵化ゲージ等や自機キャラのHP)に一旦戻す.
		ResumeSnapshot( false, true );
		
		// ウェーブ名を表示.
		if( battleStageGUI ) {
			battleStageGUI.SetPanelZ( true );
			battleStageGUI.StartAnimation(false);
		}
		
		// ナニカ非表示み.
		battleHpManagerGUI.ShowAll(false);
		
		// 目印を非表示.
		arrowObject.SetActive(false);
		
		if( battleSystemGUI.waveGUI.subWaveLabel.IsViewing )
		{
			battleSystemGUI.waveGUI.subWaveLabel.ShowLabel( false );
		}
		
		// BGM停止.
		GoeSoundManager2.Instance.StopBgm( 0.5f );
		
		// false here, against true in the wave change.
		goWinSkill(false);
		
		if( nowStageScr.winWaitTime > 0.01f ){
			yield return new WaitForSeconds( nowStageScr.winWaitTime );
		}
		
		// ゴールのリボンが消える前の待機時間.
		yield return new WaitForSeconds(0.1f);
		
		// 勝利音声.
		GoeSoundManager2.Instance.PlayAssetSe("P_Winsound",winSoundVolume,1.0f);
		
		// ゴールが押されたのを見てから指定フレーム待ちます.
		yield return new WaitForSeconds(playerWinCameraStartTime);
		
		// ルパンウェーブの特殊勝利条件を確認.
		bool isTrulyWin = true;
		// Only Lupin waves can be a win that is not a true win; their special rule decides.
		if( IsBattleWaveType( BattleWaveType.Lupin ) ){
			isTrulyWin = GoeDynamicStatusManager.Instance.BattleData.CheckSpecialRuleVictory();
		}

		foreach( NorvaLixController2 bc in this.itemUnits ){
			if( bc != null ){
				bc.DestroyWithScaleAnimation(0.5f);
			}
		}

		// Not a true win: the camera leaves its limits and goes to a fixed point, then each
		// supporter walks over 2 seconds to the point at its own list index.
		if (!isTrulyWin)
		{
			Vector3 camPos = new Vector3(0.0f, 4.7f, 791f);
			// カメラがわかれるので、プリンセスを見る際にリミットをかけないようにする.
			GetCameraScr().SetAllLimmit(false);
			GetCameraScr().SetAutoCameraToPosition(camPos, 9.0f, 0.3f);
			yield return new WaitForSeconds(0.5f);

			Vector3[] posList = new Vector3[] {
				new Vector3(2f,2.2f,782f),
				new Vector3(-1f,2.2f,788f),
				new Vector3(0f,2.2f,794f),
				new Vector3(0f,2.2f,800f),
			};
			
			for (int i = 0; i < supporterUnits.Count; i++)
			{
				BriterenSupporterBattleController2 sbc = supporterUnits[i] as BriterenSupporterBattleController2;
				if (sbc == null)
				{
					continue;
				}
				sbc.MoveAndWinSkill( posList[i], 2f );
			}
		}
		else {
			// True win: the camera goes to the princess.
			GetCameraScr().SetAutoCameraToPrincess(0.3f, 4.5f);
		}

		HideBattleTotalDamageManager();

		//単純に見栄えが良くないので約1秒待ちます.
		yield return new WaitForSeconds(playerWinCameraWaitTime);
		
		// Started by name so that the NextWave branches can stop it by name.
		StartCoroutine("runningWinPosition");
		
		// パティシエ専用勝利PEメッセージを追加表示する.
		if( isTrulyWin && CheckJobInParty( 43 ) ) {
			this.battleStageGUI.VisibleExMessage( this.patissierWinMessageID );
		}
		
		// 勝利演出が終了するまで待機.
		while (winLoseEventEndFlag == false){
			yield return new WaitForEndOfFrame();
		}

		// For TreasureShip and ExTreasureShip, a lost treasure check blocks the pay wave.
		// ChaseTreasureShip is not checked here.
		bool	checkPayWave	= true;
		switch( GoeDynamicStatusManager.Instance.SelectBattleType ){
			case GoeDynamicStatusManager.BattleType.TreasureShip:
			case GoeDynamicStatusManager.BattleType.ExTreasureShip:
				if( !checkWinOfTreasureShip() ){
					checkPayWave	= false;
				}
				break;
		}

		this.battleStageGUI.InvisibleExMessage();
		
		// 追加ウェーブへ移行するか.
		if( GoeDynamicStatusManager.Instance.BattleData.CheckNextWaveIsPay( nowWaveIndex ) && checkPayWave ){
			// 次のウェーブに行くので未初期化.
			this.nowBattleBgmName	= null;

			// A pay wave is checked before an ex wave. Both stop the win position coroutine and go
			// to NextWave; otherwise the result GUI follows.
			StopCoroutine("runningWinPosition");
			changeBattleState(BattleState.NextWave);
		}else if( GoeDynamicStatusManager.Instance.BattleData.CheckNextWaveIsEx( nowWaveIndex ) ){
			// 次のウェーブに行くので未初期化.
			this.nowBattleBgmName	= null;
			
			// 強敵は勝利演出なし.
			StopCoroutine("runningWinPosition");
			changeBattleState(BattleState.NextWave);
		}else{
			changeBattleState(BattleState.WinGUI);
		}
	}
	#endregion
}
