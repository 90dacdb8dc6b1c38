/*
 * Runs the tutorial's step-by-step coroutines, builds and saves a battle snapshot for resuming,
 * keeps the Y-Z bounding boxes that frame enemies, players, supporters and gimmicks, and clamps or
 * tests positions against the stage's camera screen area. Each tutorial coroutine waits on some
 * battle or character state, then calls startTutorialNextPhase, startTutorialPrevPhase or
 * endTutorial to move the sequence on. AddBattleObject sorts every spawned unit into per-type
 * lists (playerUnits, enemyUnits, gimmickUnits and others), and ResumeSnapshot, the bounding-box
 * methods and the hero or friend lookups all read those lists. SetupTransformPlayer swaps one
 * player controller for another in place in playerUnits, and the spawn helpers create pooled items
 * and summons at a position with X forced to 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using NorvaLix;

public partial class NorvaLixManager : MonoBehaviour {

	// チュートリアル表示フェーズ待ち
	private IEnumerator startTutorialPhaseShotWait()
	{
		// Polls the shooter's mode once per frame: going back to Set returns to the previous phase
		// and ends without advancing, while reaching Shot leaves the loop and advances to the next
		// phase.
		while (true) {
			if (nowShotPlayer.GetNowMode() == CharaMode.Set) {
				startTutorialPrevPhase();
				yield break;
			}
			else if (nowShotPlayer.GetNowMode() == CharaMode.Shot) {
				// 矢発射
				break;
			}
			yield return null;
		}
		startTutorialNextPhase();
	}
	
	// チュートリアル表示フェーズ待ち
	private IEnumerator startTutorialPhaseWinWait() {
		// Any state other than Battle ends the wait, whether the battle was won, lost or left some
		// other way, so the next phase starts after every kind of exit.
		while (battleState == BattleState.Battle) {
			yield return null;
		}
		startTutorialNextPhase();
	}

	// チュートリアル表示フェーズコルーチン
	private IEnumerator startTutorialPhaseTapInfo()
	{
		// The picture shown for this phase comes from column 0 of the current phase's row in the
		// tutorial data.
		int pictId = nowTutorialData.GetData(tutorialPhase, 0);
		
		NorvaLixController2 bc = (enemyUnits[0] as NorvaLixController2);
		float enez = bc.myTransform.position.z;
		// The tap point sits 2.5 units in front of the first enemy on Z; for example, an enemy at
		// z = 12 gives a stop point at z = 9.5. This needs at least one enemy, and enemyUnits[0]
		// must be a NorvaLixController2.
		float tapz = enez - 2.5f;
		// The shooter is told where to halt, and the loop below yields until it reports that it
		// has reached that Z.
		nowShotPlayer.SetTutorialStopZ(tapz);
		while (!nowShotPlayer.CheckTutorialStopZ()) {
			yield return new WaitForEndOfFrame();
		}
		// A half-second pause follows the stop before the tutorial picture is drawn.
		yield return new WaitForSeconds(0.5f);

		// Starting the coroutine by name needs a method called StartDrawTutorial on this
		// component, and yielding on it holds this phase until the picture sequence has finished.
		yield return StartCoroutine("StartDrawTutorial", pictId);
		
		Vector3 offset = new Vector3(200f, 0f, 0f);
		// Plays the tap hint shifted 200 units along X, with no target object and no extra offset.
		battleSystemGUI.StartTutorial(NorvaLixTutorialGUI.TutorialAnime.Tap, null, offset, Vector3.zero);
		startTutorialNextPhase();
	}
	
	// チュートリアル表示自動タップフェーズ待ち
	private IEnumerator startTutorialPhaseTapWait()
	{
		// Waits until the player enters TapSkill, which is the tap the hint asked for.
		while (nowShotPlayer.GetNowMode() != CharaMode.TapSkill) {
			yield return new WaitForEndOfFrame();
		}
		Rigidbody rb = nowShotPlayer.GetRigidbody();
		// Physics is turned back on (non-kinematic, with gravity) so the shooter can move again
		// once it has tapped; the hint is then stopped.
		rb.isKinematic = false;
		rb.useGravity = true;
		battleSystemGUI.StopTutorial();
		startTutorialNextPhase();
	}

	// チュートリアル保存フェーズ待ち
	private IEnumerator startTutorialPhaseSaveServer()
	{
		int id = nowTutorialData.saveId;
		// Only save ids from 1 to 31 inclusive are sent to the server; any other id, including 0,
		// skips the send and goes straight to endTutorial.
		if (id > 0 && id <= 31) {
			// Starts a coroutine looked up by name and waits until it completes before the
			// tutorial ends.
			yield return StartCoroutine("startTutorialSendServer2", id);
		}
		endTutorial();
	}
	
	// チュートリアル保存フェーズ待ち
	private IEnumerator startTutorialPhaseSaveClient() {
		int id = nowTutorialData.saveId;
		// The client range is half-open: MIN_CLIENT_SAVE_ID is included and MAX_CLIENT_SAVE_ID is
		// not.
		if (id >= MIN_CLIENT_SAVE_ID && id < MAX_CLIENT_SAVE_ID) {
			// チュートリアル終了
			SetClientTutorialData(id);
		}
		// Client tutorial data is written on every path, even when the id fell outside the range
		// and nothing was marked.
		SaveClientTutorialData();
		endTutorial();
		yield break;
	}
	
	// チュートリアル負けフェーズコルーチン
	private IEnumerator startTutorialLoseInfo() {
		// One second passes before the fixed tutorial picture appears after a loss.
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine("StartDrawTutorial", 1009);
		
		// Set before endTutorial so the continue offered after this lesson costs nothing.
		tutorialFreeContinue = true;
		
		endTutorial();
	}
	
	// チュートリアル進捗を鯖に送る
	private IEnumerator startTutorialSendServer() {
		// Records the tutorial progress value on the user status before sending it.
		GoeUserStatusManager.Instance.SetTutorialsList(13);
		
		// The flag is raised before the request goes out; FinSaveUserTutorial2 lowers it, and the
		// loop below yields every frame until then.
		tutorialServer = true;
		CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinSaveUserTutorial2);
		GalreBexVariable.Instance.SaveUserTutorial(cb);
		
		while (tutorialServer) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	//チュートリアル保存メソッド
	private void FinSaveUserTutorial2(GalreBex.ErrorCode eCode) {
		// Only s_OK clears the flag; any other error code leaves tutorialServer true, so the
		// waiting loop keeps yielding.
		if (eCode == GalreBex.ErrorCode.s_OK) {
			tutorialServer = false;
		}
	}
	
	// バトルスナップショットの処理を行う
	public void ResumeSnapshot(bool battleResult, bool saving = true)
	{
		// When a resume is already being processed the snapshot is left alone, so the data being
		// restored is not overwritten.
		if (NorvaLixResume.Instance.IsResumeProcess()) {
			return;
		}
		
		// Starts a fresh snapshot; the same call is used below to throw away a half-built one when
		// the battle state has nothing worth resuming.
		NorvaLixResume.Instance.Init();
		
		// ユーザ情報の保存
		NorvaLixResume.Instance.AddUserInfo(GoeUserStatusManager.Instance.getLoginID(), GoeUserStatusManager.Instance.AppVersion);
		
		// ステージ情報の保存
		NorvaLixResume.Instance.AddStageInfo(GoeDynamicStatusManager.Instance.SelectStageID, GoeDynamicStatusManager.Instance.SelectStageLV, nowWaveIndex,
		                                      (int)(GoeDynamicStatusManager.Instance.SelectBattleType), GoeDynamicStatusManager.Instance.SelectFriendCode, GoeDynamicStatusManager.Instance.SelectFriendFlag);

		// バトル内部ステータスを保存
		NorvaLixResume.Instance.AddBattleManagerData( battleTurn, 
		                                              shotCount,
		                                              totalContinueCount,
		                                              battleShotCount,
		                                              battleRetryCount,
		                                              battleContinueCount,
	                                                  friendTicketCount,
	                                                  redTicketCount,
	                                                  clearWaveCount,
	                                                  totalPayWaveTicketCount,
		                                              totalPayWaveContinueTicketCount,
		                                              usePremiumTicketNum,
		                                              userContinueTicketNum,
		                                              usePayWaveTicket,
		                                              useTiaraTicketBetNum,
		                                              useNavigatingTicket,
		                                              m_BattleTurnToaruEndymion
		                                              );

		// UserStatus情報保存
		NorvaLixResume.Instance.AddRedTicketCount(GoeUserStatusManager.Instance.getTicket(true));
		// Event-stage flag and current gold are stored along with the ticket count, so a resume
		// restores the same wallet state.
		NorvaLixResume.Instance.AddEventStageisSecond(EventStageisSecond);
		NorvaLixResume.Instance.AddGoldCount(GoeUserStatusManager.Instance.GetGold());

		// An unfinished battle maps its state to a resume mode: for example Battle resumes as
		// BattleRunning and Continue as BattleLoseWindow, while None, LoseToWorld and
		// ResumeRecovery discard the snapshot and return without saving; a state not listed here
		// adds no mode.
		if (!battleResult) {
			switch (battleState) {
			case BattleState.None:
			case BattleState.LoseToWorld:
			case BattleState.ResumeRecovery:
				NorvaLixResume.Instance.Init();
				return;
			case BattleState.Init:
			case BattleState.Enter:
			case BattleState.Restart:
				NorvaLixResume.Instance.AddResumeMode( NorvaLixResume.ResumeMode.BattleEnter);
				break;
			case BattleState.Battle:
				NorvaLixResume.Instance.AddResumeMode( NorvaLixResume.ResumeMode.BattleRunning);
				break;
			case BattleState.WinWait:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattleWin);
				break;
			case BattleState.Win:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattleWin);
				break;
			case BattleState.WinGUI:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattleWin);
				break;
			case BattleState.MvpBounus:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattleWin);
				break;
			case BattleState.Lose:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattleLoseWindow);
				break;
			case BattleState.Continue:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattleLoseWindow);
				break;
			case BattleState.Result:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.ResultExp);
				break;
			case BattleState.NextWave:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattleWaveEnter);
				break;
			case BattleState.SelectExWave:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattleExBossWindow);
				break;
			case BattleState.SelectPayWave:
				NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.BattlePayWaveWindow);
				break;
			default:
				break;
			}
		} else {
			// A finished battle always resumes at the experience result screen, whatever
			// battleState holds.
			NorvaLixResume.Instance.AddResumeMode(NorvaLixResume.ResumeMode.ResultExp);
		}
		// Dynamic status data is stored for both finished and unfinished battles.
		NorvaLixResume.Instance.AddDynamicStatusManagerData();

		// Unit data is recorded only for an unfinished battle; after a result only the header data
		// above is kept.
		if (!battleResult) {
			NorvaLixResume.Instance.AddStageData(nowWaveScr);

			// プレイヤーの保存
			for(int i = 0; i < playerUnits.Count; i++){
				// Each player unit is cast and used directly, so every entry is expected to be a
				// BriterenPlayerBattleController2.
				BriterenPlayerBattleController2 pbc = (playerUnits[i] as BriterenPlayerBattleController2);
				NorvaLixResume.Instance.AddPlayerData(pbc.GetGameObject().name, pbc);
				
				//メイン側（着せ替え状態）のバトルコントローラ
				BriterenPlayerBattleController2 transformPbc = pbc.GetTransformPlayerBattleController();
				// A transformed character's other controller is stored too, under its own
				// GameObject name, so both forms can be rebuilt.
				if(transformPbc){
					NorvaLixResume.Instance.AddPlayerData(transformPbc.GetGameObject().name, transformPbc);
				}
		
				// ぺっち
				GoePetBattleController pet = pbc.GetMyPet();
				if(pet){
					NorvaLixResume.Instance.AddPetData(pet.name, pet);
				}
			}
			
			// 敵の保存
			for(int i = 0; i < enemyUnits.Count; i++){
				// Enemies are keyed by GameObject name, so two enemies sharing a name would be
				// stored under one key.
				GoeEnemyBattleController2 ebc = (enemyUnits[i] as GoeEnemyBattleController2);
				NorvaLixResume.Instance.AddEnemyData(ebc.GetGameObject().name, ebc);
			}

			// サポーター
			for(int i = 0; i < supporterUnits.Count; i++){
				BriterenSupporterBattleController2 ebc = (supporterUnits[i] as BriterenSupporterBattleController2);
				NorvaLixResume.Instance.AddSupporterData(ebc.GetGameObject().name, ebc);
			}
			
			// ギミック
			for (int i = 0; i < gimmickUnits.Count; ++i)
			{
				GoeGimmickBattleController3 gimmick3 = gimmickUnits[i] as GoeGimmickBattleController3;
				// Gimmicks spawned during battle are skipped, as are gimmicks that are not
				// GoeGimmickBattleController2.
				if (gimmick3 != null && gimmick3.IsSpawnedGimmick)
				{
					continue;
				}
				GoeGimmickBattleController2 gbc = gimmickUnits[i] as GoeGimmickBattleController2;
				if (gbc == null)
				{
					continue;
				}
				NorvaLixResume.Instance.AddGimmickData(gbc.GetGameObject().name, gbc);
			}
					
			// サモンを保存
			if(summonUnits.Count > 0){
				// Summons get compact indices: only running summons with an asset path are
				// counted, so with three summons of which the second has stopped, the saved
				// indices are 0 and 1 and StageSummonCount is 2.
				int sumCount = 0;
				for(int i = 0; i < summonUnits.Count; i++){
					BriterenSummonBattleController2 bc = summonUnits[i] as BriterenSummonBattleController2;
					if (bc && bc.IsRunning() && string.IsNullOrEmpty(bc.myAssetPath) == false) {
						NorvaLixResume.Instance.AddSummonData(sumCount, bc);
						sumCount++;
					}
				}
				// StageSummonCount is written only when the summon list is not empty.
				NorvaLixResume.Instance.SetInt("StageSummonCount", sumCount);
			}
			
			// アイテムを保存
			if (itemUnits.Count > 0) {
				int itCount = 0;
				for(int i = 0; i < itemUnits.Count; i++){
					GoeItemBattleController2 bc = (itemUnits[i] as GoeItemBattleController2);
					// Items already picked up (hit) or not running are left out, and the indices
					// are compacted the same way as summons.
					if (bc && bc.IsRunning() && !bc.IsHit()) {
						NorvaLixResume.Instance.AddItemData(itCount, bc);
						itCount++;
					}
				}
				NorvaLixResume.Instance.SetInt("StageItemCount", itCount);				
			}
			
			// おちゃめアイテム
			int deadDropItemCount = 0;
			// Dead-drop items are found through the skill pool rather than itemUnits: only running
			// Item-type controllers that are dead-drop items and not yet hit are saved.
			foreach (BriterenSkillManager2 sm in GoeSkillPoolManager.Instance.id2sm.Values) {
				if (!sm)
				{
					continue;
				}
				NorvaLixController2 bc2 = sm.GetBattleController();
				if (!bc2 || !bc2.IsRunning() || bc2.myUnitType != UnitType.Item)
				{
					continue;
				}
				GoeItemBattleController2 bc3 = bc2 as GoeItemBattleController2;
				if (bc3.IsHit() || !bc3.IsDeadDropItem())
				{
					continue;
				}
				NorvaLixResume.Instance.AddDeadDropItemData("DeadDropItem", deadDropItemCount, bc3);
				deadDropItemCount++;
			}
			// DeadDropCount is always written, even when it is 0.
			NorvaLixResume.Instance.SetInt("DeadDropCount", deadDropItemCount);
		}
		
		// Finishes building the snapshot; the save below happens only after this.
		NorvaLixResume.Instance.SettingFinish();
		
		//セーブ
		if(NorvaLixResume.Instance.savingForSnapshot && saving && this.CheckForceTutorialFinish()){
			NorvaLixResume.Instance.Save(GoeUserStatusManager.Instance.SelectSlot);
		}
	}
	
	// KPIを初期化する
	public void ResetKPICount()
	{
		// Only these three per-battle counters are cleared; shotCount, battleTurn and the ticket
		// counters are left as they are.
		battleShotCount = 0;
		battleRetryCount = 0;
		battleContinueCount = 0;
	}
	
	// 縦横を切り替え
	public void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect) {
		// The camera is rotated first, then the main camera gets SetVirtical (true only for
		// VERTICAL); DontRequireReceiver means no error is raised if nothing handles it.
		battleCameraScr.SetScreenRotation(screenAspect, true);
		
		if (mainBattleCamera) {
			bool isVirtical = (screenAspect == GoeSceneManager.SCREEN_ACPECT.VERTICAL);
			mainBattleCamera.SendMessage("SetVirtical", isVirtical, SendMessageOptions.DontRequireReceiver);
		}
		
		setGUIRotation(screenAspect);
	}
	
	// 主人公を探す
	public NorvaLixController2 GetHeroBattleController()
	{
		NorvaLixController2 heroBattleController = null;
		
		// Returns the first player unit whose GameObject is named exactly "player", or null if
		// none matches.
		for (int i = 0; i < playerUnits.Count; i++) {
			NorvaLixController2 bc = playerUnits[i] as NorvaLixController2;
			if (bc == null)
				continue;
			if (bc.name.CompareTo("player") == 0) {
				heroBattleController = bc;
				break;
			}
		}
		return heroBattleController;
	}
	
	public NorvaLixController2 GetFriendBattleController()
	{
		NorvaLixController2 friendBattleController = null;
		
		// Same search as the hero lookup, matching the name "friend".
		for (int i = 0; i < playerUnits.Count; i++) {
			NorvaLixController2 bc = playerUnits[i] as NorvaLixController2;
			if (bc == null)
				continue;
			if (bc.name.CompareTo("friend") == 0) {
				friendBattleController = bc;
				break;
			}
		}
		return friendBattleController;
	}
	
	public Bounds GetAllEnemyBoundingBox() {
		return allEnemyBounds;
	}
	
	public void calcAllEnemyBoundingBox() {
		// Extremes start at ±10000 so the first counted enemy replaces them.
		float minZ = 10000;
		float maxZ = -10000;
		float minY = 10000;
		float maxY = -10000;
		

		bool notFound = true;
		foreach (NorvaLixController2 bc in enemyUnits) {
			// Null, inactive and dead enemies do not count toward the box.
			if (!bc) {
				continue;
			}
			if (!bc.IsActive()) {
				continue;
			}
			if (bc.IsDead()) {
				continue;
			}

			Vector3 center;
			float radius = 1f;
			// Each enemy contributes a square of its camera radius around its target point: a
			// center at z = 10, y = 2 with radius 1.5 covers z 8.5 to 11.5 and y 0.5 to 3.5.
			bc.GetTargetPointAndCameraRadius(out center, out radius);

			minZ = Mathf.Min ( minZ, center.z - radius );
			maxZ = Mathf.Max ( maxZ, center.z + radius );
			minY = Mathf.Min ( minY, center.y - radius );
			maxY = Mathf.Max ( maxY, center.y + radius );

			notFound = false;
		}
		// With no living enemy the box falls back to 10 units on a side around the stage's enemy
		// area object, when there is one.
		if(notFound){
			if ( nowStageScr && nowStageScr.enemyAreaObject ) {
				Vector3 cen = nowStageScr.enemyAreaObject.transform.position;
				float radius = 5f;
				minZ = cen.z - radius;
				maxZ = cen.z + radius;
			
				minY = cen.y - radius;
				maxY = cen.y + radius;
			}
			
		}
		// X is fixed at 0, so these bounds only describe the Y-Z plane the battle uses.
		allEnemyBounds.SetMinMax( new Vector3( 0f,minY,minZ ), new Vector3(0f,maxY,maxZ) );
		
		// 全キャラクタバウンディングボックス
		allCharacterBounds = allEnemyBounds;
		allCharacterBounds.Encapsulate( allPlayerBounds );
	}
	
	// 全プレイヤーの含むバウンディング
	public Bounds GetAllPlayerBoundingBox()
	{
		return allPlayerBounds;
	}

	public void calcAllPlayerBoundingBox() {
		float minZ = 10000;
		float maxZ = -10000;
		float minY = 10000;
		float maxY = -10000;

		bool notFound = true;
		foreach (BriterenPlayerBattleController2 bc in playerUnits) {
			if (!bc) {
				continue;
			}
			// Only players on the field count, each as a 3-unit half-size square around its
			// transform position.
			if (!bc.IsField()) {
				continue;
			}
			Vector3 pos = bc.myTransform.position;
			float radius = 3f;
			minZ = Mathf.Min ( minZ, pos.z - radius );
			maxZ = Mathf.Max ( maxZ, pos.z + radius );
			minY = Mathf.Min ( minY, pos.y - radius );
			maxY = Mathf.Max ( maxY, pos.y + radius );
			notFound = false;
		}

		// プリンセスを入れる
		if ( princessUnit != null && princessUnit.UsingPrincessOrder() != 0 && nowShotPlayer != null ) {
			Vector3 pos = nowShotPlayer.myTransform.position;
			float radius = 3f;
			minZ = Mathf.Min ( minZ, pos.z - radius );
			maxZ = Mathf.Max ( maxZ, pos.z + radius );
			minY = Mathf.Min ( minY, pos.y - radius );
			maxY = Mathf.Max ( maxY, pos.y + radius );
			notFound = false;
		
		}

		if(notFound == false){
			allPlayerBounds.SetMinMax( new Vector3( 0f,minY,minZ ), new Vector3(0f,maxY,maxZ) );
		}else{
			// With no player found, the player box copies the enemy box, so
			// calcAllEnemyBoundingBox should run first for this to be current.
			allPlayerBounds = allEnemyBounds;
		}

        // 全キャラクタバウンディングボックス
        allCharacterBounds = allPlayerBounds;
		allCharacterBounds.Encapsulate( allEnemyBounds );
        
		if (calcAllSupporterBoundingBox()) {
            allCharacterBounds.Encapsulate(allSupporterBounds);
		}
	}

    public Bounds GetAllSupporterBoundingBox()
    {
        return allSupporterBounds;
    }

	/// <summary>
	/// Counts running supporters with a 4-unit half-size and returns true when at least one was
	/// found; otherwise allSupporterBounds keeps its previous value.
	/// </summary>
	public bool calcAllSupporterBoundingBox() {
		float minZ = 10000;
		float maxZ = -10000;
		float minY = 10000;
		float maxY = -10000;

		bool notFound = true;
		if (supporterUnits != null) {
			foreach (BriterenSupporterBattleController2 bc in supporterUnits) {
				if (!bc) {
					continue;
				}
				if (!bc.IsRunning()) {
					continue;
				}
				Vector3 pos = bc.myTransform.position;
				float radius = 4f;
				minZ = Mathf.Min ( minZ, pos.z - radius );
				maxZ = Mathf.Max ( maxZ, pos.z + radius );
				minY = Mathf.Min ( minY, pos.y - radius );
				maxY = Mathf.Max ( maxY, pos.y + radius );
				notFound = false;
			}
		}

		if(notFound == false){
			allSupporterBounds.SetMinMax( new Vector3( 0f,minY,minZ ), new Vector3(0f,maxY,maxZ) );
		}

		return notFound == false;
	}	

	public Bounds GetAllCharacterBoundingBox() {
		return allCharacterBounds;
	}

	// AllCharacterBoundは特殊であり、直接指定する場合があるため、specialized cameraにバウンディングをセットできるようにしてある
	public void SetAllCharacterBoundingBox(Bounds b)
	{
		// A value set here lasts only until the next calcAllEnemyBoundingBox or
		// calcAllPlayerBoundingBox, because both overwrite allCharacterBounds.
		allCharacterBounds = b;
	}
	
	/// 効果範囲境界情報を作成する
	/// @param bcs
	/// @param bccount
	/// @return
	private Bounds calcAllGimmickBoundingBox(NorvaLixController2[] bcs, int bccount)
	{
		Bounds thisBc;
		thisBc = new Bounds();
		
		float minZ = 10000;
		float maxZ = -10000;
		float minY = 10000;
		float maxY = -10000;
		
		// Only the first bccount entries are read and null ones are skipped.
		for (int i = 0; i < bccount;i++){
			NorvaLixController2 bc = bcs[i];
			if (bc)
			{
				Vector3 center;
				float radius = 1f;
				// The radius is raised to at least 3: a reported radius of 1.2 at z = 5 becomes 3,
				// covering z 2 to 8.
				bc.GetTargetPointAndRadius(out center, out radius);
				// ギミックの効果範囲だから3にしておくか…
				radius = Mathf.Max(radius, 3f);
				
				minZ = Mathf.Min ( minZ, center.z - radius );
				maxZ = Mathf.Max ( maxZ, center.z + radius );
				minY = Mathf.Min ( minY, center.y - radius );
				maxY = Mathf.Max ( maxY, center.y + radius );
			}
		}
		thisBc.SetMinMax( new Vector3( 0f,minY,minZ ), new Vector3(0f,maxY,maxZ) );
		
		return thisBc;
	}
	/// ステージのカメラ描画領域情報
	/// @return
	public GameObject GetCameraScreenObject()
	{
		// Returns null when no stage is loaded.
		if (nowStageScr)
		{
			return nowStageScr.cameraScreenObject;
		}
		return null;
	}
	
	/// カメラ内にクランプする
	/// @param pos
	/// @return
	public Vector3 ClampScreen(Vector3 pos)
	{
		// With no battle camera the position is returned unchanged.
		if (battleCameraScr) {
			return battleCameraScr.ClampScreen(pos);		
		}		
		return pos;
	}	
	
	/// カメラ描画領域に収まるならtrue
	/// @param pos
	/// @return
	public bool ContainsScreen(Vector3 pos)
	{
		// With no battle camera every position counts as inside the screen.
		if (battleCameraScr) {
			return battleCameraScr.ContainsScreen(pos);		
		}
		return true;
	}
	
	/// ステージ外に出ているか
	/// @param pos
	/// @return
	public bool CheckStageOut(Vector3 pos)
	{
		// Out of stage means more than 5 units past the screen collider's bounds at either Z end
		// or below its bottom: with min.z = -20, z = -25.5 is out and z = -24 is not; with no
		// stage or no screen object it is never out.
		if (nowStageScr)
		{
			var screenObject = nowStageScr.cameraScreenObject;
			if ( screenObject ) { // Screen エリア
				// The screen object is expected to carry a Collider whose world bounds define the
				// area.
				Bounds sb = screenObject.GetComponent<Collider>().bounds;
				float limit = 5f;
				float z = pos.z;
				float y = pos.y;
				if (z < sb.min.z - limit) {
					return true;
				}
				
	
				if (z > sb.max.z + limit) {
					return true;
				}
				if (y < sb.min.y - limit) {
					return true;
				}
				// 上は抜けてて良い
			}
		}
		return false;
	}
	/// カメラ描画領域のZ範囲にクランプする
	/// @param pos
	/// @return
	public Vector3 ClampStageOutZ(Vector3 pos)
	{
		if (nowStageScr) {
			var screenObject = nowStageScr.cameraScreenObject;
			if ( screenObject ) { // Screen エリア
				Bounds sb = screenObject.GetComponent<Collider>().bounds;
				// Only Z is clamped, straight to the collider bounds with no margin; Y and X pass
				// through unchanged.
				if (pos.z < sb.min.z) {
					pos.z = sb.min.z;
				} else if (pos.z > sb.max.z) {
					pos.z = sb.max.z;
				}
			}
		}
		return pos;
	}
	
	/// ステージスクリプトを取る
	/// @return
	public GoeStage2 GetStageScr()
	{
		return nowStageScr;
	}
	
	public BriterenWaveStage GetWaveStageScr()
	{
		return nowWaveScr;
	}
	
	/// カメラを取る
	/// @return
	public Goe2DCameraController GetCameraScr()
	{
		return battleCameraScr;
	}
	
	/// カメラをコントローラによって制御するかどうか
	/// @param sw
	public void SetCameraControl(bool sw)
	{
		if (battleCameraScr) {
			// Sets whether the battle camera takes input; with no camera this does nothing.
			battleCameraScr.isOperation = sw;
		}
	}
	
	/// BattleObjectツリーに登録する
	/// @param obj
	/// @param unittype
	public void AddBattleObject(GameObject obj, UnitType unittype)
	{
		if (obj) {
			// Every object is parented under battleObjectsNode, even when it has no
			// NorvaLixController2 and so goes into no list.
			obj.transform.parent = battleObjectsNode;
			NorvaLixController2 bc = obj.GetComponent<NorvaLixController2>();
			if (bc) {
				bc.SetUnitType(unittype);
				// 強制リセット＆レイヤーを戻す
				BriterenAvatar avatar = bc.GetAvatar();
				// リザルトアニメで汚れる可能性があるので
				if (avatar) {
					// The avatar is reset and any skill animation stopped, because a result
					// animation may have left it in a dirty state.
					avatar.ResetData();
					avatar.StopSkillAnimation(true);
				}
				
				switch(unittype){
				// Only one princess is held; registering another replaces the previous one.
				case UnitType.Princess:
					{
						// プリンセスは特殊
						princessUnit = bc as GoePrincessBattleController2;
					}
					break;
				case UnitType.Player:
					{
						// A player is listed, given a roulette icon and an HP bar keyed by its
						// GameObject instance id.
						playerUnits.Add(bc);
						if (battleRouletteGUI) {
							battleRouletteGUI.AddIcon(bc);
						}
						if (battleHpManagerGUI) {
							battleHpManagerGUI.AddCharacterHp(obj.GetInstanceID(), bc.GetCharacterName(), NorvaLixHpGUI.HpType.Player, false, 0, 0, bc.GetDefAttribute());
						}
					}
					break;
				case UnitType.Enemy:
					{
						enemyUnits.Add(bc);
						// Enemies start in Enter mode. Their HP is added to the wave's total only
						// while resumeRecoveryFlag is unset, so an enemy restored from a snapshot
						// is not counted twice.
						bc.SetNowModeWithParts(CharaMode.Enter);
						if (!resumeRecoveryFlag) {
							GoeDynamicStatusManager.Instance.BattleData.AddTotalHp(nowWaveIndex, (int)bc.hpPower, (int)bc.GetMaxHp());
						}
						if (battleHpManagerGUI && bc.disableNameGUI == false) {
							NorvaLixHpGUI.HpType hpType = NorvaLixHpGUI.HpType.Enemy;
							GoeEnemyBattleController2 ebc = bc as GoeEnemyBattleController2;
							if(ebc && ebc.bossEnemy){
								hpType = ebc.GetHpType();
							}
							int nowLv    = GoeUserStatusManager.Instance.GetLevel();
							// The HP bar gets the level gap to the user: an enemy at level 30
							// against a level-25 user shows 5.
							int levelDif = bc.level - nowLv;
							battleHpManagerGUI.AddCharacterHp(obj.GetInstanceID(), bc.GetCharacterName(), hpType, false, bc.GetRare(), levelDif, bc.GetDefAttribute());
						}
						if (battleShotLineManagerGUI && battleMode == NorvaLixManager.BattleMode.Game && avatar) {
							// Weak points are added to the shot line only in Game mode.
							GoeAvatarBody aab = avatar.GetAvatarBody();
							if (aab && aab.myWeakPoints != null) {
								foreach (BriterenAvatarWeakPoint p in aab.myWeakPoints) {
									if (p.pointType == NorvaLix.PointType.WeakDamagePoint) {
										battleShotLineManagerGUI.AddWeakPoint(bc.GetID(), p.myTransform);
									}
								}
							}
						}
					}
					break;
				case UnitType.Gimmick:
					gimmickUnits.Add(bc);
					// Gimmicks are also given the Gimmick feature flag.
					bc.AddFeature(UnitFeature.Gimmick);
					break;
				case UnitType.Item:
					itemUnits.Add(bc);
					break;
				case UnitType.Parts:
					// Parts are parented but kept in no list.
					break;
				case UnitType.Coin:
					coinUnits.Add(bc);
					break;
				case UnitType.Supporter:
					{
						supporterUnits.Add(bc);
						bc.SetNowModeWithParts(CharaMode.Enter);
						NorvaLixHpGUI.HpType hpType = NorvaLixHpGUI.HpType.Player;
						// A supporter for which IsThief returns true gets the ThirdForce HP bar
						// type instead of Player.
						if (IsThief(bc)) {
							hpType = NorvaLixHpGUI.HpType.ThirdForce;
						}
						if (battleHpManagerGUI && bc.disableNameGUI == false) {
							battleHpManagerGUI.AddCharacterHp(obj.GetInstanceID(), bc.GetCharacterName(), hpType, false, 0, 0, bc.GetDefAttribute());
						}
					}
					break;
				case UnitType.Summon:
					summonUnits.Add(bc as BriterenSummonBattleController2);
					break;
				case UnitType.VictoryGuest:
					victoryGuestUnits.Add(bc);
					bc.SetNowModeWithParts(CharaMode.Enter);
					break;
				case UnitType.Pet:
					petUnits.Add(bc);
					break;
				}
			}
		}
	}

	// プレイヤーリスト中のインデックスを探索する。
	public int SearchPlayerUnitIndex(NorvaLixController2 bc){
		// Compares by reference; returns -1 for null or when the controller is not in the list.
		if(bc == null) return -1;
		for(int i = 0; i < playerUnits.Count; i++){
			if(playerUnits[i] == bc){
				return i;
			}
		}
		return -1;
	}

	// キャラで切り替えを行う
	public void SetupTransformPlayer(BriterenPlayerBattleController2 beforeBc, BriterenPlayerBattleController2 afterBc, bool invisibleStart, string afterSkillName, float offsetY){
		// 古いやつ探す
		int index = SearchPlayerUnitIndex(beforeBc);
		
		// みつからないやつ終了
		if(index < 0){
			return;
		}
		
		// 現在のキャラモード取得
		CharaMode mode = beforeBc.GetNowMode();
		
		// The new controller is parented and given the old one's battle values (shifted by
		// offsetY) before the old one is switched off, since its data may be unreliable after
		// that.
		afterBc.myTransform.parent = battleObjectsNode;
		// Battle変数のコピー
		afterBc.CopyBattleParamater(beforeBc, offsetY);
		//変身せずに死んでしまった場合は
		//変身モードにしていたら復帰しないので
		//事前に<Transform>モードにして死亡時に状態を復帰する
		beforeBc.SetNowMode(CharaMode.Transform);
		
		beforeBc.ResetAllSkillBuff(true);
		
		// リストの古いやつを差し替える
		playerUnits[index] = afterBc;
		
		// 古いやつはすでに消えている可能性があるため保険で呼んでおく
		beforeBc.GetSkillManager().EndHitStop();
		// Hit stop is ended on both controllers, because the old one may already have gone away.
		afterBc.GetSkillManager().EndHitStop();
		
		// ほんとはこんな振る舞いしないのだが、、、別のGameObjectに切り替えるので内部データがあやふやになる前に現在のやつを確実に無効にする
		beforeBc.myGameObject.SetActiveRecursively(false);
		afterBc.myGameObject.SetActiveRecursively(true);

		// The new form takes over the old mode: Dead stays dead, TapSkill stays in TapSkill facing
		// right as the tutorial expects, and any other mode becomes Standby. Position is left for
		// the caller to adjust.
		if(mode == CharaMode.Dead){
			afterBc.SetDeadMode();
		}else if(mode == CharaMode.TapSkill){
			// TutorialTap中だったか
			// Tutorial中は→向き
			afterBc.SetLiveMode();
			afterBc.SetDirMode(DirMode.Right, true);
			afterBc.SetNowMode(mode);
		}else{
			afterBc.SetLiveMode();
			// スタンバイ
			afterBc.SetNowMode( CharaMode.Standby );
		}
		
		// 位置をあとで調整できるようにするため、Positionを変更しない形にする
		
		// 今撃ってるやつ
		if (nowShotPlayer == beforeBc) {
			// If the replaced controller was the shooter, the shooter reference follows the swap.
			nowShotPlayer = afterBc;
		}
		// Hp準備
		if (battleHpManagerGUI) {
			// The HP bar registered under the old id is moved to the new controller.
			battleHpManagerGUI.ChangeCharacterHp(beforeBc.GetID(), afterBc);
		}
		// スキルバフ再開
		afterBc.RestartSkillBuff(true);

		// Feature flags are carried over so gimmick or other features survive the swap.
		afterBc.unitFeature = beforeBc.unitFeature;
		
		// An invisible start stays at alpha 0; otherwise alpha is set to 0 and then given a second
		// animation toward 1.
		if (invisibleStart) {
			afterBc.SetAlphaAnimation(0f, 0f, false);
		}
		else {
			afterBc.SetAlphaAnimation(0f, 0f, false);
			afterBc.SetAlphaAnimation(1f, 0.5f, false);
		}

		// カットイン強制
		if(string.IsNullOrEmpty(afterSkillName) == false){
			// スキル持続中はバトルコントローラの役割ではない
			afterBc.GoDirectSkill( afterSkillName );
		}

	}

	private IEnumerator spawnDeadHeartItem(NorvaLixController2 bc, float delayTime, string deadDropItemAssetName)
	{
        // The check runs once, delayTime seconds after the call, and does nothing if the
        // controller was destroyed in the meantime.
        yield return new WaitForSeconds(delayTime);
        if (bc)
        {
            // 死んでいるかの確認
            var nowMode = bc.GetNowMode();
			// If the controller itself is not dead, a transform avatar's linked controller is
			// checked instead, so a unit whose other form died still drops the item.
			if ((nowMode != CharaMode.Dead) && (nowMode != CharaMode.Out)) {
                BriterenAvatar avatar = bc.GetAvatar();
				if (avatar) {
                    var transformAvatar = avatar as BriterenTransformAvatar;
					if (transformAvatar) {
                        BriterenAvatar linkAvatar = transformAvatar.GetLinkAvatar();
						if (linkAvatar) {
                            NorvaLixController2 bc2 = linkAvatar.GetBattleController();
							if (bc2) {
								nowMode = bc2.GetNowMode();
							}
						}
					}
				}
			}
			if ((nowMode == NorvaLix.CharaMode.Dead) || (nowMode == NorvaLix.CharaMode.Out)) {
				// Spawns at the controller's position with the pop-in animation only when one of
				// the checked modes is Dead or Out.
				spawnDeadHeartItem(bc.GetTransform().position, true, deadDropItemAssetName);
			}
		}
	}
	
	// おちゃめアイテム生成
	private void spawnDeadHeartItem(Vector3 pos, bool popAnimation, string deadDropItemAssetName)
	{
		// X is forced to 0 to keep the item on the battle plane.
		pos.x = 0f;
		string itemAssetName = deadDropItemAssetName;
		GameObject go = BriterenPatchManager.Instance.GetAssetBundleObject(this.myGameObject, itemAssetName) as GameObject;
		if (go == null) {
			// アイテム情報がなかった...
			return;
		}
		GameObject obj = BriterenObjectPoolManager.Instance.CreatePooled(this.myGameObject, go, pos, Quaternion.identity);
		if (obj) {
			NorvaLixController2 bc = obj.GetComponent<NorvaLixController2>();
			if (bc) {
				obj.name = deadDropItemAssetName;
				// The item is typed and parented but not registered through AddBattleObject, so it
				// never enters itemUnits.
				bc.SetUnitType(NorvaLix.UnitType.Item);
				bc.GetTransform().parent = Instance.battleObjectsNode;
				if (popAnimation) {
					bc.GoEnterSkill();
				}
			}
		}
	}
	
	// ステージアイテム生成
	public GameObject SpawnStageItem(Vector3 pos, NorvaLix.StageItem itemType, string itemAssetName)
	{
		pos.x = 0f;
		// A null name is looked up from the current wave by item type; an empty name, given or
		// looked up, spawns nothing.
		if (itemAssetName == null) {
			itemAssetName = nowWaveScr.GetItemAssetName(itemType);
		}
		if (string.IsNullOrEmpty(itemAssetName)) {
			return null;
		}
		GameObject go = BriterenPatchManager.Instance.GetAssetBundleObject(this.myGameObject, itemAssetName) as GameObject;
		if (go == null) {
			// アイテム情報がなかった...
			return null;
		}
		GameObject obj = BriterenObjectPoolManager.Instance.CreatePooled(this.myGameObject, go, pos, Quaternion.identity);
		if (obj) {
			// The item is registered like any other unit, then given index 0 and its asset path,
			// which are read later when the snapshot saves it.
			Instance.AddBattleObject(obj, NorvaLix.UnitType.Item);
			var itemBc = obj.GetComponent<GoeItemBattleController2>();
			itemBc.itemIndex = 0;
			itemBc.SetItemAssetPath(itemAssetName);
			return obj;
		}
		return null;
	}
	
	// ステージサモン生成
	public BriterenSummonBattleController2 SpawnStageSummon(Vector3 pos, string summonAssetPath)
	{
		// The asset is loaded before X is zeroed, and a missing asset returns null.
		GameObject go = BriterenPatchManager.Instance.GetAssetBundleObject(this.myGameObject, summonAssetPath) as GameObject;
		if (go == null) {
			// アイテム情報がなかった...
			return null;
		}
		pos.x = 0f;
		GameObject obj = BriterenObjectPoolManager.Instance.CreatePooled(this.myGameObject, go, pos, Quaternion.identity);
		if (obj) {
			var summonBc = obj.GetComponent<BriterenSummonBattleController2>();
			if (summonBc) {
				// The summon is set to Standby and marked for recovery; it is not added to
				// summonUnits here.
				summonBc.nowMode = CharaMode.Standby;
				summonBc.SetRecoveryFlag();
				return summonBc;
			}
		}
		return null;
	}
	
}
