/*
 * Runs one wave's battle as a coroutine. After the wave script starts the battle, it shows the GUI
 * and may start healing and buff effects. It then loops one turn per pass while checkNextPlayer()
 * is true. Each turn waits for the shooter to pull, copies the aim onto princessUnit and fires. It
 * then waits for the shot and skills, and runs pet, supporter, player, enemy and gimmick phases
 * before turn end. turnEndMinimumTime is shared with SetTurnEndMinimumtime so other code can
 * stretch a turn. A loop exit without resultWin leads to Lose, except for two battle types that
 * count as Win.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class NorvaLixManager : MonoBehaviour {
	
	private IEnumerator startBattleState() {
		// The wave script's start coroutine finishes before the flags reset or the battle window
		// appears.
		yield return StartCoroutine(nowWaveScr.StartBattle(nowWaveIndex));
		pauseMenuWaitFlag = false;
		runingStageGimmick = false;
		if(battleStageGUI){
			battleStageGUI.ShowWindow(true);
		}
		
		// For one specific stage and wave type pairing, a free message is shown with a 2 second
		// pause; later turns repeat the message without the pause.
		if(IsBattleStageType(NorvaLix.BattleStageType.ToaruEndymion) &&
			IsBattleWaveType(NorvaLix.BattleWaveType.LadyleeTangleroad))
		{
			DispFreeMessageToaruEndymionStage();
			yield return new WaitForSeconds( 2.0f );
		}
		
		// Polls once per frame until the wave banner stops viewing, so turn processing never
		// overlaps it.
		while(battleSystemGUI.waveGUI.IsViewing)
		{
			yield return new WaitForEndOfFrame( );
		}
		if(IsBattleWaveType(NorvaLix.BattleWaveType.HatsuneMiku))
		{
			battleSystemGUI.waveGUI.subWaveLabel.ShowLabel( true );
		}
		// The buff event runs only before the first wave ends; the start voice also needs zero
		// continues.
		if(firstWaveEndFlag == false){
			StartCoroutine(startPrincessBuffEvent(0.5f));
			if((totalContinueCount <= 0) && (GoePrincessVoiceManager.Instance != null)) GoePrincessVoiceManager.Instance.PlayBattleStartVoice(1.0f,1.0f);
		}
		// Pause spent once, before the first shot of the turn loop, so healing effects can play;
		// it stays 0 unless a healing branch below runs with an HP deck effect.
		float	waitTimeForAllPlayerHealing = 0.0f;
		
		// Precedence makes this (ex-wave check && battleTurn == 1) || continueFlag, so a continue
		// always enters regardless of wave or turn.
		if(GoeDynamicStatusManager.Instance.BattleData.CheckExWave(nowWaveIndex) && battleTurn == 1 ||continueFlag)
		{
			// After a continue, healing always runs; otherwise it needs IsExistInParty(24) false
			// and either no attribute battle or a forced-resurrection attribute battle.
			if(continueFlag)
			{
				
				StartCoroutine(startAllPlayerHealing(1.0f));
				
				if( IsExistDeckEffect(BriterenDeckEffectData.EffectTypes.HP ) == true )
				{
					waitTimeForAllPlayerHealing = 2.2f;
				}
			}
			else if( (IsAttributeBattle() == false && IsExistInParty(24) == false) ||
					 (IsExistInParty(24) == false && IsAttributeBattle() == true && m_ForcedAttributeBattleData.IsForcedAttributeResurrectionBattle()) )
			{
				StartCoroutine(startAllPlayerHealing(1.0f));
				
				if( IsExistDeckEffect(BriterenDeckEffectData.EffectTypes.HP ) == true )
				{
					waitTimeForAllPlayerHealing = 2.2f;
				}
			}
			// Clearing the flag limits the continue healing to one pass per continue.
			continueFlag = false;
		}
		
		foreach(BriterenPlayerBattleController2 pbc in playerUnits)
		{
			pbc.waitForSkillFinish = false;
			pbc.DeleteFeature(NorvaLix.UnitFeature.OneMoreAttack);
		}
		
		if(battleStageGUI){
			battleStageGUI.SetKickCount(GoeDynamicStatusManager.Instance.BattleData.GetTotalShotCount(true));
		}
		
		if(startTutorialWaveStart())
		{
			yield return StartCoroutine("waitTutorialWaveStart");
		}
		
		// Counts completed turns in this wave; at 0 the turn-start buff decrement and message
		// repeat are skipped.
		int checkNextCount = 0;
		
		// Lets other code suppress one kick count increment; the turn loop resets the flag when it
		// consumes it.
		m_SkipAddKickCount = false;
		// One pass per turn; ends when checkNextPlayer() is false or a forced finish breaks out.
		while(checkNextPlayer())
		{
			while(pauseMenuOpenFlag)
			{
				yield return new WaitForEndOfFrame();
			}
			
			if(battleStageGUI){
				battleStageGUI.DispKikCount();
				if( m_SkipAddKickCount == false )
				{
					battleStageGUI.AddKickCount();
				}
				else
				{
					m_SkipAddKickCount = false;
				}
			}
			
			GetCameraScr().SetAutoCameraToPlayerArea(turnChangeCameraMoveTime, false);
			GetCameraScr().SetAllLimmit(true);
			
			SetCameraControl(true);
			
			setNextPlayer();
			
			princessUnit.SetNowMode(NorvaLix.CharaMode.Set);
			
			if(checkNextCount > 0)
			{
				// Runs only from the second turn on, with a different flag pattern from the
				// decrement below.
				decrementAllSkillBuff(true, true, true, false);
				if(IsBattleStageType(NorvaLix.BattleStageType.ToaruEndymion) &&
					IsBattleWaveType(NorvaLix.BattleWaveType.LadyleeTangleroad))
				{
					DispFreeMessageToaruEndymionStage();
				}
			}
			// While resumeRecoveryTurn is true this decrement is skipped; the flag is cleared near
			// turn end, so only one turn is affected.
			if(resumeRecoveryTurn == false)
			{
				decrementAllSkillBuff(true, false, false, true);
			}
			
			ScoreAttackInitializeTapSkillParallelKillCount();
			
			// Stays null unless a running skill is found after GoShotSkill; a name makes that
			// skill stop once the shot ends.
			string shotSkillName = null;
			
			if( waitTimeForAllPlayerHealing > 0.0f )
			{
				yield return new WaitForSeconds( waitTimeForAllPlayerHealing );
				waitTimeForAllPlayerHealing = 0.0f;
			}
			
			ResumeSnapshot( false, true );
			
			// Repeats until the shooter leaves Pull for any mode but Set. Returning to Set counts
			// as a cancelled pull: princessUnit goes back to Set, the shooter's skill stops, and
			// waiting restarts.
			while(true) {
				// Roulette and princess skill input stay enabled only while no princess order is
				// in use, and are switched off once pulling starts.
				if(princessUnit.UsingPrincessOrder() == GoePrincessBattleController2.PrincessType.None) {
					rouletteFlag = true;
					rouletteUpdate = true;
					princessSkillFlag = true;
					princessSkillUpdate = true;
				}
				
				while(nowShotPlayer == null) {
					yield return new WaitForEndOfFrame();
				}
				
				HideBattleTotalDamageManager();
				
				if(startTutorialPreShot())
				{
					yield return StartCoroutine("waitTutorialPreShot");
				}
				
				while(nowShotPlayer == null || nowShotPlayer.GetNowMode() != NorvaLix.CharaMode.Pull) {
					yield return new WaitForEndOfFrame();
				}
				
				rouletteFlag = false;
				rouletteUpdate = false;
				princessSkillFlag = false;
				princessSkillUpdate = false;
				if(battleShotLineManagerGUI) { battleShotLineManagerGUI.HideWeakPoint(); }
				princessUnit.SetNowMode(NorvaLix.CharaMode.Pull);
				
				// Each frame of the pull, the shooter's vector is copied to princessUnit so it
				// follows the aim.
				while(nowShotPlayer.GetNowMode() == NorvaLix.CharaMode.Pull) {
					Vector3	shotVector = nowShotPlayer.GetShotVector();
					princessUnit.SetShotVector(shotVector);
					yield return new WaitForEndOfFrame();
				}
				
				if(nowShotPlayer.GetNowMode() == NorvaLix.CharaMode.Set) {
					princessUnit.SetNowMode(NorvaLix.CharaMode.Set);
					nowShotPlayer.StopSkill();
					continue;
				}
				
				break;
			}
			
			// The shooter is set to Shot only after princessUnit has left both ShotWait and Shot.
			princessUnit.SetNowMode(NorvaLix.CharaMode.ShotWait);
			while(princessUnit.GetNowMode() == NorvaLix.CharaMode.ShotWait) {
				yield return new WaitForEndOfFrame();
			}
			
			while(princessUnit.GetNowMode() == NorvaLix.CharaMode.Shot) {
				yield return new WaitForEndOfFrame();
			}
			
			EnabledSearchGimmick = true;
			ScoreAttackJudgeNoUsePlayerAndFriendCharacter();
			
			// Captured before the shot so the HP display and roulette icon removal after it target
			// this unit.
			int id = nowShotPlayer.myGameObject.GetInstanceID();
			nowShotPlayer.SetAttackOrder(shotCount);
			nowShotPlayer.ResetScoreWeakHitCount();
			// Buff loss, the forbid-shot buff, the decrement and shot counting apply only to
			// normal shots; a princess-order shot clears the kick count instead.
			if(princessUnit.UsingPrincessOrder() == GoePrincessBattleController2.PrincessType.None)
			{
				CheckAndLossSkillBuffAtShot();
				
				if(m_ForbidShotBattleData.IsForbidShotBattle)
				{
					nowShotPlayer.AddForbidShotBuff(m_ForbidShotBattleData);
				}
				
				decrementAllSkillBuff(false, true, true, false);
			}
			
			nowShotPlayer.SetNowMode(NorvaLix.CharaMode.Shot);
			
			// Counts every shot, princess orders included; SetAttackOrder got the value before
			// this increment, which is why the summon step passes shotCount-1.
			shotCount++;
			if(princessUnit.UsingPrincessOrder() == GoePrincessBattleController2.PrincessType.None)
			{
				GoeDynamicStatusManager.Instance.BattleData.AddTotalShotCount(nowWaveIndex);
				battleShotCount++;
				battlePrincessSkillGUI.SubKickCount();
			}
			else
			{
				Instance.battlePrincessSkillGUI.ClearKickCount();
			}
			
			nowShotPlayer.GoShotSkill();
			
			GoeSkill2 skill = nowShotPlayer.mySkillManager.GetRunningSkill();
			if(skill) {
				shotSkillName = skill.myGameObject.name;
			}
			
			if(battleShotLineManagerGUI) { battleShotLineManagerGUI.SetTarget(nowShotPlayer); }
			
			// One frame passes after the shot starts before IsShot is polled.
			yield return new WaitForEndOfFrame();
			
			while(nowShotPlayer.IsShot()) {
				yield return new WaitForEndOfFrame();
			}
			
			if(shotSkillName != null) {
				nowShotPlayer.StopSkill(shotSkillName);
			}
			
			nowShotPlayer.GetAvatar().StopSkillAnimation("jump", false);
			
			if(battleHpManagerGUI) {
				battleHpManagerGUI.ShowId(id, 3.0f);
			}
			
			if(battleShotLineManagerGUI) { battleShotLineManagerGUI.ResetTarget(); }
			
			yield return StartCoroutine("WaitForMySkillFinish", nowShotPlayer);
			
			if(battleRouletteGUI) { battleRouletteGUI.DelIcon(id); }
			
			ScoreAttackJudgeTapSkillParallelKill();
			
			// Non-null units are handled in list order; NotifyTapSkillEnd reports through its out
			// value whether the unit's follow-up coroutine must run, and each runs to completion
			// before the next unit.
			for( int i = 0; i < Instance.playerUnits.Count; i++ )
			{
				if( Instance.playerUnits[i] == null )
				{
					continue;
				}
				
				NorvaLixController2 bc = (Instance.playerUnits[i] as NorvaLixController2);
				if( bc == null ) { continue; }
				
				bool	wait;
				bc.NotifyTapSkillEnd( out wait );
				if( wait )
				{
					yield return StartCoroutine( bc.ProcessAfterTapSKillEnd() );
				}
			}
			
			// The running coroutine is kept in m_CoroutineForAutoNPC; this call passes true, while
			// the one after the player skills passes false.
			yield return StartCoroutine( m_CoroutineForAutoNPC = CheckAndInterruptAutoNPCs( true ) );
			
			// A princess-order shot ends with summon and fade-out only; battleTurn and
			// checkNextCount are not advanced in this branch.
			if(princessUnit != null && princessUnit.UsingPrincessOrder() != GoePrincessBattleController2.PrincessType.None)
			{
				yield return StartCoroutine("startSummonSkillByNowShotPlayer", shotCount-1);
				yield return StartCoroutine(FadeOutAndDeletePrincessOrderUnit());
			}
			else
			{
				// The overview camera runs on any turn after the first, or on any turn when
				// supporters exist.
				if(battleTurn > 1 || supporterUnits.Count > 0)
				{
					GetCameraScr().SetAutoCameraToAllCharacter(0.5f, null, 3.0f, false, false, Goe2DCameraController.EndLimitMode.None);
					yield return new WaitForSeconds( nextTurnCameraIntervalTime );
				}
				// Baseline for the turn's minimum length; SetTurnEndMinimumtime can only push it
				// later, and the loop waits for Time.time to pass it before turn end.
				turnEndMinimumTime = Time.time;
				
				if(petUnits.Count > 0){
					yield return StartCoroutine("startPetSkill");
					yield return new WaitForSeconds(petTosupporterIntervalTime);
				}
				// Supporters act here only in Normal waves; one other wave type runs them after
				// the auto-NPC check instead, from turn 2 on.
				if(supporterUnits.Count > 0 && IsBattleWaveType(NorvaLix.BattleWaveType.Normal))
				{
					yield return StartCoroutine("startSupporter2ndSkill");
					yield return new WaitForSeconds(supporterToPlayerIntervalTime);
				}
				
				yield return StartCoroutine("startPlayer2ndSkill");
				yield return new WaitForSeconds(playerToEnemyIntervalTime);
				
				yield return StartCoroutine("WaitForPlayersSkillFinish");
				
				yield return StartCoroutine( m_CoroutineForAutoNPC = CheckAndInterruptAutoNPCs( false ) );
				
				if(supporterUnits.Count > 0 && IsBattleWaveType(NorvaLix.BattleWaveType.Lupin) && battleTurn >= 2)
				{
					yield return StartCoroutine("startSupporter2ndSkill");
					yield return new WaitForSeconds(supporterToPlayerIntervalTime);
				}
				
				if(nowStageScr && nowStageScr.waitAllPlayerActionForEnemyTurn)
				{
					yield return StartCoroutine("startWaitAllPlayerAction");
				}
				
				yield return StartCoroutine("startEnemy2ndSkill");
				
				if(nowWaveScr.waitAllPlayerActionForGimmickTurn)
				{
					yield return StartCoroutine("startWaitAllPlayerAction");
				}
				
				// True only while the wave's gimmick turn coroutine is running.
				runingStageGimmick = true;
				
				yield return StartCoroutine(nowWaveScr.StartGimmickTurn(battleTurn, nowWaveIndex));
				
				runingStageGimmick = false;
				
				yield return StartCoroutine("startGimmick2ndSkill");
				
				while(turnEndMinimumTime > Time.time)
				{
					yield return new WaitForEndOfFrame();
				}
				
				yield return StartCoroutine("waitPlayerGroupSkillIntervalTime");
				
				yield return StartCoroutine("WaitAndNotifyTurnEnd");
				
				if(IsBattleStageType(NorvaLix.BattleStageType.ToaruEndymion) &&
					IsBattleWaveType(NorvaLix.BattleWaveType.LadyleeTangleroad))
				{
					yield return StartCoroutine("processForCertainMagicalIndexEndymion");
				}
				
				yield return new WaitForSeconds(turnEndIntervalTime);
				
				if( resumeRecoveryTurn == true )
				{
					resumeRecoveryTurn = false;
				}
				
				battleTurn++;
				checkNextCount++;
				// A forced finish clears its flag, marks a loss and leaves the turn loop, so the
				// loss handling below runs.
				if( m_IsBattleFinishedByForcedToaruEndymion )
				{
					m_IsBattleFinishedByForcedToaruEndymion = false;
					resultWin = false;
					break;
				}
			}
		}
		yield return new WaitForSeconds(0.5f);
		
		if(!resultWin) {
			
			while(pauseMenuOpenFlag)
			{
				yield return new WaitForEndOfFrame();
			}
			// For both treasure-ship types a loss still ends as Win; for example, losing at
			// nowWaveIndex 2 gives clearWaveCount 3.
			switch ( GoeDynamicStatusManager.Instance.SelectBattleType )
			{
				case GoeDynamicStatusManager.BattleType.TreasureShip:
				case GoeDynamicStatusManager.BattleType.ExTreasureShip:
					
					clearWaveCount = nowWaveIndex + 1;
					changeBattleState(BattleState.Win);
					yield break;
			}
			
			changeBattleState(BattleState.Lose);
		}
	}
	
	/// <summary>
	/// Polls until no non-null active player unit reports a skill interval, rechecking after each
	/// end of frame; even when none does, it yields one frame.
	/// </summary>
	private IEnumerator waitPlayerGroupSkillIntervalTime(){
		bool	intervalFlg = true;
		do{
			// Reset on each pass; the first unit still in its interval sets it again and stops the
			// scan.
			intervalFlg = false;
			foreach(NorvaLixController2 bc in playerUnits) {
				if(bc == null) { continue; }
				
				if( bc.IsActive() == false )
				{
					continue;
				}
				
				if( bc.IsSkillInterval() == true )
				{
					intervalFlg = true;
					break;
				}
			}
			yield return new WaitForEndOfFrame();
		}while(intervalFlg);
	}
	
	private IEnumerator WaitAndNotifyTurnEnd()
	{
		// Units are notified one at a time, each unit's turn-end process finishing before the next
		// starts.
		for( int i = 0; i < playerUnits.Count; i++)
		{
			BriterenPlayerBattleController2 pbc = playerUnits[i] as BriterenPlayerBattleController2;
			
			pbc.NotifyTurnEnd();
			yield return StartCoroutine( pbc.WaitForTurnEndProcess() );
		}
	}
	
	public void SetTurnEndMinimumtime(float addTime) {
		// Can only extend the minimum: with the stored value at 10.0 and Time.time 8.0, addTime
		// 1.5 keeps 10.0, while addTime 3.0 gives 11.0. The battle loop overwrites it with
		// Time.time at the start of each turn-end phase.
		turnEndMinimumTime = Mathf.Max(turnEndMinimumTime, Time.time + addTime);
	}
	
	private IEnumerator startPrincessBuffEvent(float delay) {
		
		bool IsDeckEffect = (NorvaLixManager.Instance != null && NorvaLixManager.Instance.GetDeckEffectDatas().Count > 0)? true: false;
		
		string assetPath = "P_Common:PrincessBuff_";
		
		// Exits only when there is neither a princess buff nor any deck effect data.
		if(!GoeDynamicStatusManager.Instance.BattleData.CheckPrincessBuff() && !IsDeckEffect) { yield break; }
		
		// HpUp, BlockUp and any other type use suffix "1", CoinUp uses "2", the other three use
		// "3"; CriticalUp, for example, gives "P_Common:PrincessBuff_3".
		switch(GoeDynamicStatusManager.Instance.BattleData.PlayerPrincessBuff.getMainType()) 
		{
		case GoePrincessEquipItem.MainEffectType.HpUp:
			assetPath += "1";
			break;
		case GoePrincessEquipItem.MainEffectType.CoinUp:
			assetPath += "2";
			break;
		case GoePrincessEquipItem.MainEffectType.AttackUp:
			assetPath += "3";
			break;
		case GoePrincessEquipItem.MainEffectType.GoldBoxUp:
			assetPath += "3";
			break;
		case GoePrincessEquipItem.MainEffectType.CriticalUp:
			assetPath += "3";
			break;
		case GoePrincessEquipItem.MainEffectType.BlockUp:
			assetPath += "1";
			break;
		default:
			assetPath += "1";
			break;
		}
		yield return new WaitForSeconds(delay);
		// Effects on running units are 0.1 s apart; four running units take 0.4 s after the delay.
		foreach(NorvaLixController2 bc in playerUnits) {
			if(bc && bc.IsRunning()) {
				bc.GetSkillManager().ExecParallelAssetSkill(assetPath);
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		if(battleSystemGUI) {
			StartCoroutine(battleSystemGUI.StartBuffEvent());
		}
		
		// The deck buff waits a second delay, then is applied to every running unit with no
		// stagger.
		if(IsDeckEffect)
		{
			yield return new WaitForSeconds(delay);
			
			foreach(NorvaLixController2 bc in playerUnits)
			{
				if(bc != null && bc.IsRunning() && bc.GetSkillManager() != null) {
					bc.GetSkillManager().ExecParallelAssetSkill("P_Common:DeckBuffSkill");
				}
			}
			
		}
	}
	
	/// <summary>
	/// With delay 1.0 and four running units, UpdateDeckEffectHp runs after 1.0 + 0.4 + 0.3 = 1.7
	/// s; each healed unit also has its roulette dying mark cleared.
	/// </summary>
	private IEnumerator startAllPlayerHealing(float delay) {
		string assetPath = "P_Common:Player_Heal_Hit";
		yield return new WaitForSeconds(delay);
		foreach(NorvaLixController2 bc in playerUnits) {
			if(bc && bc.IsRunning()) {
				bc.GetSkillManager().ExecParallelAssetSkill(assetPath);
				if(battleRouletteGUI) { battleRouletteGUI.SetDying(bc.GetID(), false); }
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		UpdateDeckEffectHp();
	}
}
