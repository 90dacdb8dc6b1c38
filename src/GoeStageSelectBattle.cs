/*
 * Handles taps on the stage-select screen and carries a chosen stage through to a battle. Each tap
 * handler first checks the shared screen state on sManager and reads the stage ID from the tapped
 * button's name. It then resets the per-selection values in GoeDynamicStatusManager and fills in
 * the stage ID, battle type, story and coin ratios, and moves sManager to the rank list, stage
 * list, coin check, backer or party screen. The kick button checks the deck and then starts
 * ChangeScene, which sends the battle planning request and loads the battle or story scene. Order
 * matters throughout: InitValue runs before checkRatio, and GetEventStageType runs before the rank
 * checks that read SelectBattleType.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A MonoBehaviour so it can run the scene-change and result-effect coroutines and the delayed
/// Invoke; the screen state it reads and writes lives on sManager and the status singletons.
/// </summary>
public class GoeStageSelectBattle : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before any tap arrives; every method reads or writes phases, flags and
	/// controllers through it.
	/// </summary>
	public GoeStageSelectManager	sManager;
	
	/// <summary>
	/// Latch for ChangeScene: it is set once there and not cleared anywhere in this class, so only
	/// the first call gets past the check.
	/// </summary>
	private bool	SceneMove;
	/// <summary>
	/// Button name kept between DrawLimitStageCheckPopup and CloseLimitStageCheckPopup so the event
	/// tap can be replayed; separate from the integer sManager.SelectStageID.
	/// </summary>
	private string	SelectStageID;
	
	/// <summary>
	/// Ignores the tap while resuming, while stage icons are moving, outside the SELECT_STAGE
	/// phase, or while the menu is waiting for a tap, so a tap during a transition cannot start a
	/// second selection.
	/// </summary>
	public void	TapStageButton( GameObject gameObject )
	{
		if( this.sManager.IsResume == true )
		{
			return;
		}
		if( this.sManager.StageIconBaseMoveManager.GetMoveStage() == true )
		{
			return;
		}
		if( this.sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE )
		{
			return;
		}
		if( this.sManager.sMenuController.CheckWaitTap() == true )
		{
			return;
		}
		
		// The button's GameObject name carries the stage ID, for example "Button105".
		string	ID = gameObject.name;
		
		this.TapStageButton( ID );
	}
	
	/// <summary>
	/// Also called directly with a name string; this overload does none of the screen-state checks
	/// done by the GameObject overload.
	/// </summary>
	public void	TapStageButton( string ID )
	{
		// Every "Button" is removed and the rest is parsed: "Button105" gives 105. Any other
		// leftover text makes int.Parse throw.
		this.sManager.SelectStageID = int.Parse( ID.Replace( "Button", String.Empty ) );
		
		// During the tutorial stage check the ID has already been stored on sManager, but nothing
		// else is prepared.
		if( this.sManager.sTutorialManager.TutorialStageCheck() == true )
		{
			return;
		}
		
		// Must come before checkRatio, which only overwrites the ratio defaults when the stage has
		// a clear record.
		this.InitValue();
		
		// ID 999 skips the open check so the special raid slot can be tapped; every other stage
		// must be opened in the user's clear data.
		if( this.sManager.SelectStageID != 999 && GoeUserStatusManager.Instance.GetStageClearData( sManager.SelectStageID ).Open == false )
		{
			//	初ボス戦が開放されていない（要するに初ボス戦に未勝利）
			return;
		}
		
		this.sManager.StageIconBaseMoveManager.SetSelectAreaID( this.sManager.SelectStageID );
		this.checkRatio();
		this.SetModelPos();
		
		GoeUserStatusManager.Instance.SetSelectStageID( this.sManager.SelectStageID );
		GoeDynamicStatusManager.Instance.OpenStageID = 0;
		this.sManager.IsTreasureShipStage = false;
		this.sManager.IsSpecialRadeStage = false;
		// IndexOf gives -1 when the selected ID is not one of the treasure ship stages.
		int	SwitchPosition = this.sManager.TreasureShipStageID.IndexOf( this.sManager.SelectStageID );
		if( SwitchPosition != -1 )
		{
			this.sManager.IsTreasureShipStage = true;
			// Treasure ship stages battle under a separate event stage ID, looked up with the map
			// stage ID as key. From here on GoeDynamicStatusManager holds that event ID, not the
			// tapped ID.
			int	TreasureEventID = (int)this.sManager.TreasureEventID[ this.sManager.SelectStageID ];
			GoeDynamicStatusManager.Instance.SelectStageID = TreasureEventID;
			GoeDynamicStatusManager.Instance.SelectBattleType = this.GetEventStageType( TreasureEventID );
			// Cleared story means ChangeScene loads the battle scene directly for treasure ship
			// stages.
			GoeDynamicStatusManager.Instance.SelectStory = String.Empty;
		}
		else if( this.sManager.CreateSpecialRaid == true && this.sManager.SelectStageID == 999 )
		{
			this.sManager.IsSpecialRadeStage = true;
			GoeDynamicStatusManager.Instance.SelectStageID = this.sManager.SpecialRaidStageID;
			GoeDynamicStatusManager.Instance.SelectBattleType = this.GetEventStageType( this.sManager.SpecialRaidStageID );
			GoeDynamicStatusManager.Instance.SelectStory = String.Empty;
		}
		else
		{
			GoeDynamicStatusManager.Instance.SelectStageID = this.sManager.SelectStageID;
			GoeDynamicStatusManager.Instance.SelectBattleType = this.GetEventStageType( this.sManager.SelectStageID );
			this.GetStageStory( this.sManager.SelectStageID );
		}
		// Stages with no ranking skip the rank list and start at rank 1 at once, via the same path
		// a "LevelBase1" button would take.
		if( this.sManager.IsTreasureShipStage == false && this.sManager.IsSpecialRadeStage == false )
		{
			this.UpdateRankList();
		}
		else
		{
			//	ランキングがない（トレジャーシップ用）場合、
			//	チェイン状態で、必ずランキング情報を確認するため、強制的にスタートする。
			this.TapStageStartButton( "LevelBase1" );
		}
		// Lets the tutorial move on only after the selection has changed the phase.
		if( this.sManager.sTutorialManager.IsTutorial == true )
		{
			this.sManager.sTutorialManager.CheckNextTutorialStep();
		}
	}
	
	/// <summary>
	/// Same screen-state checks as TapStageButton, then passes isFromList false so the time-limit
	/// check applies.
	/// </summary>
	public void	TapEventStageButton( GameObject gameObject )
	{
		if( this.sManager.IsResume == true )
		{
			return;
		}
		if( this.sManager.StageIconBaseMoveManager.GetMoveStage() == true )
		{
			return;
		}
		if( this.sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE )
		{
			return;
		}
		if( this.sManager.sMenuController.CheckWaitTap() == true )
		{
			return;
		}
		
		string	ID = gameObject.name;
		
		this.TapEventStageIDButton( ID, false );
	}
	
	/// <summary>
	/// isFromList true skips the time-limit check further down. NotUpdateModelPos on sManager is a
	/// one-shot flag that this method consumes.
	/// </summary>
	public void TapEventStageIDButton( string ID, bool isFromList )
	{
		this.sManager.SelectStageID = int.Parse( ID.Replace( "Button", String.Empty ) );
		
		// Flags are reset before CheckWeekLimitStage so a routed list button does not keep
		// treasure or raid state from an earlier tap.
		this.InitValue();
		
		this.sManager.IsTreasureShipStage = false;
		this.sManager.IsSpecialRadeStage = false;
		
		//	イベントステージボタン以外のボタンの場合はアクションを起こす
		if( this.CheckWeekLimitStage() == true )
		{
			return;
		}
		
		// Unlike TapStageButton there is no exemption for 999 here.
		if( GoeUserStatusManager.Instance.GetStageClearData( this.sManager.SelectStageID ).Open == false )
		{
			//	まだ未攻略
			//	初ボス戦が開放されていない（要するに初ボス戦に未勝利）
			return;
		}
		
		this.sManager.StageIconBaseMoveManager.SetSelectAreaID( this.sManager.SelectStageID );
		this.checkRatio();
		if( this.sManager.NotUpdateModelPos == false )
		{
			this.SetModelPos();
		}
		else
		{
			// Reset so that only the single tap after the flag was raised skips the model move.
			this.sManager.NotUpdateModelPos = false;
		}
		
		GoeUserStatusManager.Instance.SetSelectStageID( this.sManager.SelectStageID );
		GoeDynamicStatusManager.Instance.OpenStageID = 0;
		GoeDynamicStatusManager.Instance.SelectStageID = this.sManager.SelectStageID;
		GoeDynamicStatusManager.Instance.SelectBattleType = this.GetEventStageType( this.sManager.SelectStageID );
		// SelectBattleType must be set before this check. Returning here leaves out the story and
		// rank list, so the player stays on the map after the dialog.
		if( GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.PlayTimeLimit
		 && isFromList == false && this.CheckOverTimePlayTimeLimitStage() == true )
		{
			//	対象いいステージが時間切れの場合、
			//	ポップアップは表示して、遷移しないようにする
			return;
		}
		this.GetStageStory( this.sManager.SelectStageID );
		
		this.UpdateRankList();
	}
	
	public void	TapCasinoStageButton( GameObject gameObject )
	{
		if( this.sManager.IsResume == true )
		{
			return;
		}
		if( this.sManager.StageIconBaseMoveManager.GetMoveStage() == true )
		{
			return;
		}
		if( this.sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE )
		{
			return;
		}
		if( this.sManager.sMenuController.CheckWaitTap() == true )
		{
			return;
		}
		
		this.TapCasinoStageButton();
	}
	
	/// <summary>
	/// Casino entry uses the fixed ID 14000. checkRatio is not called, so the ratios keep the
	/// InitValue defaults of 0 and 100.
	/// </summary>
	public void	TapCasinoStageButton()
	{
		this.InitValue();
		
		this.sManager.SelectStageID = 14000;
		
		this.sManager.StageIconBaseMoveManager.SetSelectAreaID( this.sManager.SelectStageID );
		this.SetModelPos();
		
		GoeUserStatusManager.Instance.SetSelectStageID( this.sManager.SelectStageID );
		GoeDynamicStatusManager.Instance.OpenStageID = 0;
		GoeDynamicStatusManager.Instance.SelectStageID = this.sManager.SelectStageID;
		GoeDynamicStatusManager.Instance.SelectBattleType = this.GetEventStageType( this.sManager.SelectStageID );
		
		// Achievement 9000000 serves as a first-visit marker. It is stored locally before the
		// network call. On the first visit the medal popup from OnResponseOK is shown instead of
		// the casino list; later visits open the list.
		if( GoeUserStatusManager.Instance.GetClearAchievementList( 9000000 ) == false )
		{
			// カジノを初めて見たかの判定用メダルを取得しているかチェック
			// 取得していなかったら通信して取得
			GoeUserStatusManager.Instance.SetClearAchievementList( 9000000 );
			CallBack.NetWorkCallBack	NetWorkCB = new CallBack.NetWorkCallBack( this.OnResponseOK );
			GalreBexVariable.Instance.AchievementClear( "9000000", NetWorkCB );
		}
		else
		{
			this.sManager.ListStageType = GoeStageSelectList.STAGE_TYPE.CASINO;
			this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST, NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST );
		}
	}
	
	/// <summary>
	/// Phases, mask and dragging are reset before the checks, so the stage select state is restored
	/// even when the method returns early.
	/// </summary>
	public void TapCasinoStageListButton( int stageID )
	{
		this.sManager.UpdateDragStageState( true );
		this.sManager.UpdateMask( false );
		this.sManager.OldPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		this.sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		this.sManager.PopUpPhase = NorvaLix.STAGE_PHASE.NONE;
		
		if( this.sManager.IsResume == true )
		{
			return;
		}
		if( this.sManager.StageIconBaseMoveManager.GetMoveStage() == true )
		{
			return;
		}
		
		int		resultFlg = 0;
		string	jumpScene;
		ArrayList errorStringID = new ArrayList();
		
		// resultFlg 1 means entry is allowed. Any other value shows the returned error strings in
		// an OK dialog and goes nowhere.
		errorStringID = GoeGenericFunction.Instance.CasinoAdmissionLimitCheck( stageID, out resultFlg, out jumpScene );
		
		if( resultFlg != 1 )
		{
			//	エラー
			CallBack.CallBack eDeleteInventoryCB = new CallBack.CallBack( this.CasinoEnterError );
			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, eDeleteInventoryCB, 20000113, errorStringID );
			return;
		}
		
		// Special item BGM keeps playing only when the jump target is "CasinoPrize".
		if( jumpScene != "CasinoPrize" && GoeSpecialItemBGMManager.Instance != null )
		{
			GoeSpecialItemBGMManager.Instance.StopAllBGMCoroutine();
		}
		
		this.sManager.sMenuController.TapMenuButton( jumpScene );
	}
	
	/// <summary>
	/// Only s_OK shows the medal popup. Other codes do nothing here, so no casino list opens on
	/// that tap.
	/// </summary>
	private void OnResponseOK( GalreBex.ErrorCode eCode )
	{
		// サーバ側で正常に処理ができたかどうかを取得
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			this.sManager.DrawMedalGetPopUp = true;
			
			// メダル取得ポップアップ表示時にドラッグ処理と他ポップアップ処理を受け付けないようにする
			this.sManager.UpdateDragStageState( false );
			this.sManager.UpdateMask( true );
			
			this.sManager.MedalGetPopUp.EnabledAdminPopUp();
			
			// ポップアップをアニメーションさせて表示
			this.sManager.MedalGetPopUp.tPosition.Play( true );
		}
	}
	
	/// <summary>
	/// Only closes the casino entry error dialog; the screen state was already reset in
	/// TapCasinoStageListButton.
	/// </summary>
	private void CasinoEnterError( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();
	}
	
	/// <summary>
	/// Returns true when the tapped ID is a list button (Weak, Limit, PreView, MVPBoss) or a daily
	/// dungeon ID. In that case it sets the list type, moves the model, stores a stage ID and
	/// switches to STAGE_SELECT_LIST.
	/// </summary>
	private bool	CheckWeekLimitStage()
	{
		//	Weak/Limit/Previewボタンのチェック＆処理
		if( this.sManager.SelectStageID == this.sManager.WeakButtonID ||
		    this.sManager.SelectStageID == this.sManager.LimitButtonID ||
		    this.sManager.SelectStageID == this.sManager.PreViewButtonID ||
		    this.sManager.SelectStageID == this.sManager.MVPBossButtonID )
		{
			if( this.sManager.SelectStageID == this.sManager.WeakButtonID )
			{
				this.sManager.ListStageType = GoeStageSelectList.STAGE_TYPE.WEAK;
			}
			else if( this.sManager.SelectStageID == this.sManager.LimitButtonID )
			{
				this.sManager.ListStageType = GoeStageSelectList.STAGE_TYPE.LIMIT;
			}
			else if( this.sManager.SelectStageID == this.sManager.PreViewButtonID )
			{
				this.sManager.ListStageType = GoeStageSelectList.STAGE_TYPE.PREVIEW;
			}
			else if( this.sManager.SelectStageID == this.sManager.MVPBossButtonID )
			{
				this.sManager.ListStageType = GoeStageSelectList.STAGE_TYPE.MVPBOSS;
			}
			
			// A list button has no stage of its own, so the top stage of that list stands in for
			// model position and the stored selection.
			int	stageID = 0;
			if( this.sManager.SelectStageID == this.sManager.WeakButtonID )
			{
				//	weakStage
				stageID = this.sManager.WeakStageTopID;
			}
			else if( this.sManager.SelectStageID == this.sManager.LimitButtonID )
			{
				//	減るステージ
				stageID = this.sManager.LimitStageTopID;
			}
			else if( this.sManager.SelectStageID == this.sManager.PreViewButtonID )
			{
				//	来週のステージ
				stageID = this.sManager.PreViewStageTopID;
			}
			else if( this.sManager.SelectStageID == this.sManager.MVPBossButtonID )
			{
				//	ヨウセイに堕ちたお姫様ステージ
				stageID = this.sManager.MvpBossStageTopID;
			}
			
			// The null checks let a missing icon or component skip the model move without stopping
			// the list from opening.
			GameObject	g = (GameObject)this.sManager.EventStageIcon[stageID];
			if(g != null)
			{
				GoeStageIcon stage = g.GetComponent<GoeStageIcon>();
				if(stage != null)
				{
					this.sManager.sModel.CheckModelPos(stage);
				}
			}
			// Stores the list's top stage ID, not the button ID.
			GoeUserStatusManager.Instance.SetSelectStageID( stageID );

			this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST, NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST );
			
			return	true;
		}
		
		//	第１回〜第３回デイリーダンジョン（チャレンジバトル）
		//	第１回〜第３回デイリーダンジョン（グループバトル）
		if( 99800 <= this.sManager.SelectStageID && this.sManager.SelectStageID <= 99820 )
		{
			if( this.sManager.SelectStageID <= 99810 )
			{
				this.sManager.ListStageType = GoeStageSelectList.STAGE_TYPE.CHALLENGE;
			}
			else
			{
				this.sManager.ListStageType = GoeStageSelectList.STAGE_TYPE.GROUP;
			}
			
			GameObject	g = (GameObject)this.sManager.EventStageIcon[this.sManager.SelectStageID];
			if(g != null)
			{
				GoeStageIcon stage = g.GetComponent<GoeStageIcon>();
				if(stage != null)
				{
					this.sManager.sModel.CheckModelPos(stage);
				}
			}
			// Here the tapped ID itself is a real stage, so it is stored unchanged.
			GoeUserStatusManager.Instance.SetSelectStageID( this.sManager.SelectStageID );
			
			this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST, NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST );
			
			return	true;
		}
		
		return	false;
	}
	
	/// <summary>
	/// Returns true to block the transition. A stage whose event data is missing or not event_type
	/// 14, or whose remaining time is 0 or less, gets the warning dialog. A missing icon or timer
	/// blocks without a dialog.
	/// </summary>
	private bool	CheckOverTimePlayTimeLimitStage()
	{
		Hashtable	eventStageData = GoeGenericFunction.Instance.GetEventStageData( GoeDynamicStatusManager.Instance.SelectStageID );
		if( eventStageData == null ||
		   (int)eventStageData["event_type"] != 14 )
		{
			//	制限時間付きイベント以外
			CallBack.CallBack	cbWarningTimeLimitStage = new CallBack.CallBack( this.ErrorDialogCallBack );
			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, cbWarningTimeLimitStage, 20000135 );

			return	true;
		}
		
		// EventStageIconTable is keyed by the string form of the ID.
		GoeStageIcon	eventIcon = (GoeStageIcon)this.sManager.StageIconBaseScript.EventStageIconTable[this.sManager.SelectStageID.ToString()];
		if( eventIcon == null )
		{
			return	true;
		}
		
		GoeTimeLimit	timeLimit = eventIcon.Timilimit.GetComponent<GoeTimeLimit>();
		if( timeLimit == null )
		{
			return	true;
		}

		//	制限時間切れまで秒があるか確認
		if( timeLimit.NowRemainingTime <= 0 )
		{
			CallBack.CallBack	cbWarningTimeLimitStage = new CallBack.CallBack( this.ErrorDialogCallBack );
			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, cbWarningTimeLimitStage, 20000135 );

			return	true;
		}

		return	false;
	}
	
	private void	ErrorDialogCallBack( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	/// <summary>
	/// Entry point for the limit-stage confirm popup: it only remembers the button name and
	/// switches phase.
	/// </summary>
	public void DrawLimitStageCheckPopup( string _stageid )
	{
		this.SelectStageID = _stageid;

		this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.LIMIT_STAGE_CHECK, NorvaLix.STAGE_PHASE.LIMIT_STAGE_CHECK );
	}
	
	/// <summary>
	/// Replays the stored button through the event path with isFromList false, so open and
	/// time-limit checks run again.
	/// </summary>
	public void CloseLimitStageCheckPopup()
	{
		this.TapEventStageIDButton( this.SelectStageID, false );
	}

	/// <summary>
	/// Defaults for each new selection: rank 1, no weekday (-1), no coin discount (ratio 0), full
	/// coin ratio 100, price 0, no second run, and StageNeedNPC -1 meaning no required NPC
	/// (CheckDeckStatus tests for -1).
	/// </summary>
	private void	InitValue()
	{
		//	初期化
		this.sManager.EventStageisSecond = false;
		this.sManager.StageNeedNPC = -1;
		GoeDynamicStatusManager.Instance.SelectStageLV = 1;
		GoeDynamicStatusManager.Instance.SelectStageWeek = -1;
		GoeDynamicStatusManager.Instance.SelectStageRatioEnt = 0;
		GoeDynamicStatusManager.Instance.SelectStageRatioCoin = 100;
		GoeDynamicStatusManager.Instance.eventStagePrice = 0;
	}
	
	/// <summary>
	/// Copies the stage's stored ratios when a clear record exists under the string key; otherwise
	/// the InitValue defaults remain.
	/// </summary>
	private void	checkRatio()
	{
		Hashtable table = GoeUserStatusManager.Instance.GetAllStageClearData();
		StageStatusClass.StageStatusStr s = (StageStatusClass.StageStatusStr)table[this.sManager.SelectStageID.ToString()];
		if(s != null)
		{
			GoeDynamicStatusManager.Instance.SelectStageRatioEnt = s.RatioEnt;
			GoeDynamicStatusManager.Instance.SelectStageRatioCoin = s.RatioCoin;
		}
	}
	
	/// <summary>
	/// IDs below StartEventStageID are map stages in StageIconTable; the rest are looked up in
	/// EventStageIconTable.
	/// </summary>
	private void	SetModelPos()
	{
		GoeStageIcon		stage = null;
		if( this.sManager.SelectStageID < GoeUserStatusManager.Instance.StartEventStageID )
		{
			stage = (GoeStageIcon)this.sManager.StageIconBaseScript.StageIconTable[this.sManager.SelectStageID.ToString()];
		}
		else
		{
			stage = (GoeStageIcon)this.sManager.StageIconBaseScript.EventStageIconTable[this.sManager.SelectStageID.ToString()];
		}
		this.sManager.sModel.CheckModelPos( stage );
	}
	
	/// <summary>
	/// Also writes SelectStageEventType as a side effect: it is reset to 0 and set from the first
	/// matching entry. With no match the result is NormalBattle.
	/// </summary>
	public GoeDynamicStatusManager.BattleType	GetEventStageType( int sID )
	{
		//	選んだボタンのIDがイベントかどうか確認
		GoeDynamicStatusManager.Instance.SelectStageEventType = 0;
        GoeDynamicStatusManager.BattleType result = GoeDynamicStatusManager.BattleType.NormalBattle;
		ArrayList table = GoeDynamicStatusManager.Instance.StageEventData;
		foreach( Hashtable data in table )
		{
			int tStageID = (int)data["stage_id"];
			if( tStageID == sID )
			{
				//	event ID取得
				int tEventType = (int)data["event_type"];
				GoeDynamicStatusManager.Instance.SelectStageEventType = tEventType;
                // Map stages count as NormalBattle unless their event type is 3, 5 or 13. For
                // example, a map stage with event_type 4 returns NormalBattle but leaves
                // SelectStageEventType at 4.
                if( sID < GoeUserStatusManager.Instance.StartEventStageID && tEventType != 3 && tEventType != 5 && tEventType != 13 )
				{
					result = GoeDynamicStatusManager.BattleType.NormalBattle;
				}
				else
				{
					// Event stages use event_type as the BattleType value directly.
					result = (GoeDynamicStatusManager.BattleType)tEventType;
				}
				break;
			}
		}

		return result;
	}
	
	/// <summary>
	/// "none" in story_before means no pre-battle story. When the stage is not in stagedatas,
	/// SelectStory is left as it was.
	/// </summary>
	private void	GetStageStory( int sID )
	{
		GoeTableData table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
		if( table.ContainsId( sID ) == true )
		{
			if( table.GetStringFromId( sID , "story_before" ) != "none" )
			{
				GoeDynamicStatusManager.Instance.SelectStory = table.GetStringFromId( sID, "story_before" );
				GoeDynamicStatusManager.Instance.isAfterBattle = false;
			}
			else
			{
				GoeDynamicStatusManager.Instance.SelectStory = String.Empty;
			}
		}
	}
	
	/// <summary>
	/// IDs of 0 or below do nothing. The open checks read SelectBattleType, so GetEventStageType
	/// must have run for this stage first.
	/// </summary>
	public void	UpdateRankList()
	{
		if( this.sManager.SelectStageID <= 0 )
		{
			return;
		}
		
		bool	afkOpen = this.CheckOpenRank6( this.sManager.SelectStageID );
		bool	preAfkOpen = this.CheckOpenRank11( this.sManager.SelectStageID );
		this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.RANK_LIST, NorvaLix.STAGE_PHASE.RANK_LIST );
		this.sManager.RankListController.UpdateRankList( afkOpen, preAfkOpen, this.CheckPresenceRank6( this.sManager.SelectStageID ), this.CheckPresenceRank11( this.sManager.SelectStageID ), this.sManager.SelectStageID );
	}
	
	/// <summary>
	/// Only the table flag counts: 1 means rank 6 exists for the stage. A missing stage gives
	/// false.
	/// </summary>
	public bool	CheckPresenceRank6( int sID )
	{
		int	openFlg = 0;
		GoeTableData	table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
		if( table.ContainsId( sID ) == true )
		{
			openFlg = table.GetIntFromId( sID, "open_flg_rank6" );
		}
		
		if( openFlg != 1 )
		{
			return	false;
		}
		return	true;
	}
	
	/// <summary>
	/// The column is checked before reading, so tables without open_flg_rank11 give false.
	/// </summary>
	public bool	CheckPresenceRank11( int sID )
	{
		int	openFlg = 0;
		GoeTableData		table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
		if( table.ContainsId( sID ) == false )
		{
			return	false;
		}
		if( table.ContainsKey( "open_flg_rank11" ) == true )
		{
			openFlg = table.GetIntFromId( sID, "open_flg_rank11" );
		}
		
		if( openFlg != 1 )
		{
			return	false;
		}
		return	true;
	}
	
	/// <summary>
	/// Rank 6 is open only when the table flag is 1 and the stage has a clear record. Beyond that,
	/// normal stages need their boss in OpenSurvivalBattle, and event stages need OpenRank of at
	/// least 6.
	/// </summary>
	public bool	CheckOpenRank6( int sID )
	{
		bool	status = false;
		StageStatusClass.StageStatusStr	data = GoeUserStatusManager.Instance.GetStageClearData( sID );
		if( data == null )
		{
			return	false;
		}
			
		int openFlg = 0;
		GoeTableData		table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
		if( table.ContainsId( sID ) == true )
		{
			openFlg = table.GetIntFromId( sID, "open_flg_rank6" );
		}
		
		//	加護Ｂ出現判定
		if( GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.NormalBattle )
		{
			//	通常ステージ
			int	bossNum = this.sManager.SelectStageID / 100;
			int openBossFlg = GoeDynamicStatusManager.Instance.OpenSurvivalBattle.IndexOf( bossNum );
			if( openBossFlg != -1 && openFlg == 1 )
			{
				status = true;
			}
		}
		else
		{
			//	イベントステージ
			if( data.OpenRank >= 6 && openFlg == 1 )
			{
				status = true;
			}
		}
		
		return	status;
	}
	
	/// <summary>
	/// Like CheckOpenRank6, but normal stages look up the full stage ID in OpenUltimateBattle, and
	/// other stages need OpenRank of at least 11.
	/// </summary>
	public bool	CheckOpenRank11( int sID )
	{
		bool	status = false;
		StageStatusClass.StageStatusStr data = GoeUserStatusManager.Instance.GetStageClearData( sID );
		if( data == null )
		{
			return	false;
		}
		
		int openFlg = 0;
		GoeTableData		table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
		if( table.ContainsId( sID ) == false )
		{
			return	false;
		}
		
		if( table.ContainsKey( "open_flg_rank11" ) == false )
		{
			return	false;
		}
		openFlg = table.GetIntFromId( sID, "open_flg_rank11" );
		
		//	極闘Ｂ出現判定
		if( GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.NormalBattle )
		{
			//	通常ステージ
			int openBossFlg = GoeDynamicStatusManager.Instance.OpenUltimateBattle.IndexOf( sID );
			if( openBossFlg != -1 && openFlg == 1 )
			{
				status = true;
			}
		}
		else
		{
			//	トレジャーステージ
			if( data.OpenRank >= 11 && openFlg == 1 )
			{
				status = true;
			}
		}
		
		return	status;
	}
	
	/// <summary>
	/// Returning in OPEN_STAGE keeps a second OK, which arrives during a screen change, from
	/// starting the same stage twice.
	/// </summary>
	public void	TapStageStartButton( GameObject gameObject )
	{
		//	ボタンを押したら動作するように
		//	画面遷移していたら、２回ＯＫが来るので、最初の１つしか処理しないように
		if( this.sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_STAGE )
		{
			return;
		}
		
		string	ID = gameObject.name;
		
		this.TapStageStartButton( ID );
	}
	
	public void	TapStageStartButton( string ID )
	{
		//	ランクIDを取得して、デッキ編成前レベルを保存しておく
		int	levelID = int.Parse( ID.Replace( "LevelBase", String.Empty ) );
		GoeDynamicStatusManager.Instance.SelectStageLV = levelID;
		//	ランクボタンと同じ面にストーリーがない場合は、ストーリーなしへ
		if( levelID != 1 )
		{
			GoeDynamicStatusManager.Instance.SelectStory = String.Empty;
		}
		
		// The start tutorial skips the coin and backer steps: no friend is chosen (code 0) and the
		// scene change begins at once.
		if( this.sManager.sTutorialManager.IsTutorial == true && this.sManager.sTutorialManager.TutorialsType == NorvaLix.TutorialsType2.StartTutorial )
		{
			//	一番最初の動きは、プレイヤーに近いループ遷移で動作することがわかってしまうので、
			//	チュートリアル戦でのみ最初に戦闘→ループ遷移にする。
			this.sManager.ArrowScript.DisabledArrow();
			GoeDynamicStatusManager.Instance.SelectFriendCode = 0;
			
			StartCoroutine( this.ChangeScene() );
		}
		else
		{
			//	戦闘コストの有無を確認
			bool	stageCheck = false;
			
			// Called for its side effect of setting StageNeedNPC, which CheckDeckStatus reads
			// later; the return value is not used.
			this.CheckNeedNPC();
			
			// True sends the player to the coin confirmation; false goes straight to choosing a
			// backer.
			stageCheck = this.CheckNeedCoin( levelID );
			if( stageCheck == true )
			{
				this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.NEED_COIN, NorvaLix.STAGE_PHASE.NEED_COIN );
			}
			
			if( stageCheck == false )
			{
				this.sManager.sMenuController.SetWaitTapBackButton();
				this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.SELECT_BACKER, NorvaLix.STAGE_PHASE.SELECT_BACKER );
			}
			
			if( this.sManager.sTutorialManager.IsTutorial == true )
			{
				this.sManager.sTutorialManager.CheckNextTutorialStep();
			}
		}
	}
	
	/// <summary>
	/// The cost comes from need_coin_rankN of the stage in GoeDynamicStatusManager, which may be
	/// the treasure event ID rather than the tapped one. A missing stage or column counts as free.
	/// </summary>
	public bool	CheckNeedCoin( int level )
	{
		GoeTableData	table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
		int	stageID = GoeDynamicStatusManager.Instance.SelectStageID;
		
		if( table.ContainsId( stageID ) == false )
		{
			//	データない
			return	false;
		}
		
		if( table.ContainsKey( "need_coin_rank" + level.ToString() ) == false )
		{
			//	データない
			return	false;
		}
		
		int	needCoin = table.GetIntFromId( stageID, "need_coin_rank" + level.ToString() );
		StageStatusClass.StageStatusStr clearStatus = null;

		clearStatus = GoeUserStatusManager.Instance.GetStageClearData( GoeDynamicStatusManager.Instance.SelectStageID );
		
		if( clearStatus != null && clearStatus.RatioEnt != 0 )
		{
			// RatioEnt is a percentage discount with integer division: 300 coins at 25 gives 300 -
			// 75 = 225; 101 at 50 gives 101 - 50 = 51.
			needCoin -= ( ( needCoin * clearStatus.RatioEnt ) / 100 );
		}
		

		//	派遣コストが0の場合もチェックをしない
		if( needCoin == 0 )
		{
			return	false;
		}
		
		//	イベントステージかチェック
		ArrayList	eventList = GoeDynamicStatusManager.Instance.StageEventData;
		foreach( Hashtable data in eventList )
		{
			int		tStageID = (int)data["stage_id"];
			int		tEventType = (int)data["event_type"];
			if( tStageID == GoeDynamicStatusManager.Instance.SelectStageID )
			{
				// Only event type 4 stages mark a second run and set the weekday; the loop stops
				// at the first entry for this stage.
				if( tEventType == 4 )
				{
					if( data.ContainsKey( "second_time" ) == true && (int)data["second_time"] == 1 )
					{
						this.sManager.EventStageisSecond = true;
					}
					GoeDynamicStatusManager.Instance.SelectStageWeek = (int)data["weekday"];
				}
				break;
			}
		}
		// The price is kept in both places for the coin confirmation step.
		GoeDynamicStatusManager.Instance.eventStagePrice = needCoin;
		this.sManager.StageNeedCoin = needCoin;
		return	true;
	}
	
	/// <summary>
	/// Stores need_npc_id as StageNeedNPC when it is non-zero; a missing stage, missing column or 0
	/// leaves the -1 set by InitValue.
	/// </summary>
	private bool	CheckNeedNPC()
	{
		GoeTableData	table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
		int				stageID = GoeDynamicStatusManager.Instance.SelectStageID;
		
		if( table.ContainsId( stageID ) == false )
		{
			//	データない
			return	false;
		}
		
		if( table.ContainsKey( "need_npc_id" ) == false )
		{
			//	データない
			return	false;
		}
		
		int	needNpcID = table.GetIntFromId( stageID, "need_npc_id" );
		
		if( needNpcID != 0 )
		{
			this.sManager.StageNeedNPC = needNpcID;
			return	true;
		}
		return	false;
	}
	
	/// <summary>
	/// Attack and HP bonuses are zeroed here and filled from the battle planning response in
	/// ChangeScene. A missing chara_sup_lv defaults the supporter level to 1.
	/// </summary>
	public void	TapFriendButton()
	{
		GoeDynamicStatusManager.Instance.SelectFrinedSupporterAtk = 0;
		GoeDynamicStatusManager.Instance.SelectFrinedSupporterHP = 0;
		GoeDynamicStatusManager.Instance.SelectFriendData = this.sManager.SelectBacker.SelectFriendData;
		GoeDynamicStatusManager.Instance.SelectFrinedSupporter = (int)this.sManager.SelectBacker.SelectFriendData[ "chara_sup" ];
		GoeDynamicStatusManager.Instance.SelectFrinedSupporterLV = this.sManager.SelectBacker.SelectFriendData.ContainsKey( "chara_sup_lv" ) ? (int)this.sManager.SelectBacker.SelectFriendData[ "chara_sup_lv" ] : 1;
		
		this.sManager.sMenuController.SetWaitTapBackButton();
		this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.PARTY_INFO, NorvaLix.STAGE_PHASE.PARTY_INFO );
		
		if( this.sManager.sTutorialManager.IsTutorial == true )
		{
			this.sManager.sTutorialManager.CheckNextTutorialStep();
		}
	}
	
	/// <summary>
	/// Checks run in order: list moving, phase, menu wait, pending deck change, deck contents,
	/// start ban. The ban always blocks, but its dialog appears only for event type 11.
	/// </summary>
	public void	TapKickButton()
	{
		//	他の部分の画面遷移判定
		if( this.sManager.PartyVerification.GetisMoveList() == true )
		{
			return;
		}
		if( this.sManager.StagePhase != NorvaLix.STAGE_PHASE.PARTY_INFO )
		{
			return;
		}
		if( this.sManager.sMenuController.CheckWaitTap() == true )
		{
			return;
		}
		if( this.sManager.WaitPosrChangeCurrentDeck == true )
		{
			return;
		}
		
		if( this.CheckDeckStatus() == false )
		{
			return;
		}
		
		if( this.sManager.PartyVerification.isStageStartBan == true )
		{
			CallBack.CallBack	eCB = new CallBack.CallBack( this.BattleStartCharaBanError );
			if( GoeDynamicStatusManager.Instance.SelectStageEventType == 11 )
			{
				GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, eCB, 20000125 );
			}
			return;
		}

		// NowIndex is zero-based and SelectDeck one-based: index 0 is deck 1. When they differ the
		// change is posted first, and the battle does not start from this call.
		// WaitPosrChangeCurrentDeck blocks further kick taps while it is true.
		if( GoeDynamicStatusManager.Instance.SelectDeck != this.sManager.PartyVerification.NowIndex + 1 )
		{
			this.sManager.WaitPosrChangeCurrentDeck = true;
			GoeDynamicStatusManager.Instance.SelectDeck = this.sManager.PartyVerification.NowIndex + 1;
			this.sManager.sNetwork.PostChangeCurrentDeck();
		}
		else
		{
			this.CheckDrawItemMasterNoticeBeforeBattle();
		}
	}
	
	/// <summary>
	/// All four NPC slots must be filled. A required NPC that is not a trans job category must be
	/// held as an item; a trans category is checked with CheckPlayerTransWeapon. A second run needs
	/// at least one ticket, which ChangeScene spends.
	/// </summary>
	private bool	CheckDeckStatus()
	{
		GoeDeckInfo deckInfo = this.sManager.PartyVerification.GetSelectDeck();
		if(deckInfo.NpcIDs[0] <= 0 || deckInfo.NpcIDs[1] <= 0 || deckInfo.NpcIDs[2] <= 0 || deckInfo.NpcIDs[3] <= 0)
		{
			//	デッキの編成が足りなかったときにエラー
			CallBack.CallBack	eCB = new CallBack.CallBack( this.BattleStartError );
			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, eCB, 20000075 );
			return	false;
		}
		//	カジノのときのキャラの制限をかける
		if( this.sManager.StageNeedNPC != -1 )
		{
			bool							checkCategoryFlag = false;
			if( !GoeGenericFunction.Instance.CheckTransJobCategory( this.sManager.StageNeedNPC ) )
			{
				GoeInventoryInfo	needWeaponInfo = GoeUserStatusManager.Instance.GetItemInfo( this.sManager.StageNeedNPC );
				if( needWeaponInfo != null )
				{
					checkCategoryFlag = true;
				}
			}
			else
			{
				//	転職有の武器を要求されていたら、転職有でチェック
				checkCategoryFlag = this.CheckPlayerTransWeapon( this.sManager.StageNeedNPC );
			}
			if( !checkCategoryFlag )
			{
				CallBack.CallBack	err = new CallBack.CallBack( this.BattleStartError );
				if( !GoeGenericFunction.Instance.CheckTransJobCategory( this.sManager.StageNeedNPC ) )
				{
					GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, err, 20000058 );
				}
				else
				{
					ArrayList	stringArray = new ArrayList();
					// The dialog is given the required category's text to fill in its message.
					stringArray.Add( GoeDataTableManager.Instance.GetText( this.sManager.StageNeedNPC ) );
					GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, err, 20000090, stringArray );
				}
				return	false;
			}
		}

		if( this.sManager.EventStageisSecond )
		{
			int	tPrincessTicket = GoeUserStatusManager.Instance.getTicket( true );
			//	チケット数チェック
			if( tPrincessTicket < 1 )
			{
				//	チケット数が足りない
				CallBack.CallBack	isNotTicktCB = new CallBack.CallBack( this.BattleStartError );
				GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, isNotTicktCB, 2009014 );
				return	false;
			}
		}		
		
		return	true;
	}
	
	/// <summary>
	/// When the item master notice is shown the battle waits; CloseItemMasterNoticegotoBattle
	/// starts it when the notice is closed.
	/// </summary>
	public void CheckDrawItemMasterNoticeBeforeBattle()
	{
		if(this.CheckDrawItemMasterNotice(this.sManager.PartyVerification.NowIndex))
		{
			return;
		}
		
		StartCoroutine( this.ChangeScene() );
	}
	
	/// <summary>
	/// The notice is considered only once the finish tutorial is recorded as 1; before that it
	/// always returns false.
	/// </summary>
	private bool CheckDrawItemMasterNotice(int index)
	{
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1)
		{
			bool checkWeapon, checkArmer, checkArmerFocus, checkProficiency;
			GoeGenericFunction.Instance.CheckCurrnetEquipItemMaster(out checkWeapon,out checkArmer,out checkArmerFocus,out checkProficiency,index);
			if(checkWeapon||checkArmer||checkArmerFocus||checkProficiency)
			{
				this.sManager.sPopUpController.startItemMasterNotice(false,index);
				return true;
			}
		}
		return false;
	}
	
	public void CloseItemMasterNoticegotoBattle()
	{
		StartCoroutine( this.ChangeScene() );
	}
	
	/// <summary>
	/// Both the category and the category plus 200 count: category 15 matches 15 or 215.
	/// </summary>
	private bool CheckPlayerTransWeapon( int category )
	{
		if( GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.IndexOf( category ) != -1 )
		{
			return	true;
		}
		else if( GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.IndexOf( category + 200 ) != -1 )
		{
			return	true;
		}
		return	false;
	}
	
	private void	BattleStartCharaBanError( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();
	}
	
	/// <summary>
	/// Also used after a failed battle planning request. It slides the battle plan panel back from
	/// x -3024 to 0, reverses the back button, returns to SELECT_STAGE, and hides the backer and
	/// party screens after 0.3 s.
	/// </summary>
	private void	BattleStartError( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();
		
		//	選出メンバー画面を消しましょう。
		this.sManager.BattlePlanTween.from = new Vector3( -3024.0f, 0.0f, 0.0f );
		this.sManager.BattlePlanTween.to = Vector3.zero;
		this.sManager.BattlePlanTween.Reset();
		this.sManager.BattlePlanTween.Play( true );
		this.sManager.BackButtonTween.Play( false );
		this.sManager.SelectBacker.Range.StopCheckRange = true;
		this.sManager.UpdateMask( false );
		this.sManager.UpdateDragStageState( true );
		this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE );
		
		// Invoke finds the method by its name string, so renaming WaitSelectBackerErase breaks
		// this call without a compile error.
		Invoke("WaitSelectBackerErase",0.3f);
	}
	
	public void WaitSelectBackerErase()
	{
		this.sManager.SelectBacker.DisabledSelectBacker();
		this.sManager.PartyVerification.DisabledPartyVerification();
	}
	
	public void	RecycleTreasureShip()
	{
		// Stopping by name only affects a coroutine started on this component with that name
		// string.
		StopCoroutine( "MoveTreasureShipFunction" );
		if( this.sManager.TreasureShipList.Count != 0 )
		{
			foreach( BriterenAvatar tAvatar in this.sManager.TreasureShipList.Values )
			{
				GoeAvatarManager.Instance.RecycleAvatar( tAvatar );
			}
		}
	}
	
	public void	RecycleSpecialRaid()
	{
		GoeAvatarManager.Instance.RecycleAvatar( this.sManager.SpecialRaid );
	}
	
	/// <summary>
	/// GOTO_BATTLE is set before the latch check, so a repeated call still changes the phase but
	/// returns at once.
	/// </summary>
	public IEnumerator ChangeScene()
	{
		this.sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.GOTO_BATTLE, NorvaLix.STAGE_PHASE.GOTO_BATTLE );
		
		if( this.SceneMove == true )
		{
			yield break;
		}
		this.SceneMove = true;
		
		// The ticket is spent here, before the battle planning request, and the second-run flag is
		// handed to NorvaLixManager for the next scene.
		if( this.sManager.EventStageisSecond == true )
		{
			//	チケット消費
			GoeUserStatusManager.Instance.setTicket( true, -1 );
			NorvaLixManager.Instance.EventStageisSecond = true;
		}
		else
		{
			NorvaLixManager.Instance.EventStageisSecond = false;
		}
		GoeDynamicStatusManager.Instance.OpenStageID = 0;
		
		this.sManager.PartyVerification.InitNaviticketStatus = true;
		
		if( GoePrincessVoiceManager.Instance != null )
		{
			GoePrincessVoiceManager.Instance.PlayKickButtonVoice( 1.0f, 1.0f );
		}
		GoeSoundManager2.Instance.StopBgm( 0.5f );
		
		if( GoeSpecialItemBGMManager.Instance != null )
		{
			GoeSpecialItemBGMManager.Instance.StopAllBGMCoroutine();
		}
		
		// Event stages are recorded by full ID; boss stages by ID divided by 100, so 1203 records
		// 12.
		if( GoeDynamicStatusManager.Instance.SelectStageID >= GoeUserStatusManager.Instance.StartEventStageID )
		{
			//	イベントステージの選択
			GoeUserStatusManager.Instance.SetChallengedStageIDList( GoeDynamicStatusManager.Instance.SelectStageID );
		}
		else
		{
			//	ボスステージの選択
			GoeUserStatusManager.Instance.SetChallengedStageIDList( GoeDynamicStatusManager.Instance.SelectStageID / 100 );
		}
		
		// Rank is stored zero-based: SelectStageLV 1 is stored as 0.
		GoeUserStatusManager.Instance.SetTapRankofTheStageList( GoeDynamicStatusManager.Instance.SelectStageID, GoeDynamicStatusManager.Instance.SelectStageLV - 1 );
		
		//	挑戦ステージの場合にフラグを立てて次画面での処理で引っかかるようにする
		GoeDynamicStatusManager.Instance.isChallengeStage = GoeGenericFunction.Instance.CheckItsChallengeStage( GoeDynamicStatusManager.Instance.SelectStageID );
		
		// The fade must finish before the wait circle and the server request.
		yield return StartCoroutine( GoeFadeSingleton.Instance.WaitTipsOut( GoeDynamicStatusManager.Instance.FadeTime, true ) );
		
		//	シークレット宝箱のフラグを戻す
		this.sManager.TreasureChallengeSystemContoller.InitTreasureChallengeButtonRotation();
		
		//	ウェイトサークルを表示させる
		GoePopUpManager.Instance.DrawWaitCircle( true );
		
		//	設定情報のエラーチェック
		if( NorvaLixManager.Instance.CheckBattleInitData() == false )
		{
			yield return StartCoroutine( NorvaLixManager.Instance.StartBattleInitErrorDialog( 20000089, true ) );
			yield break;
		}
		
		//	援護NPCのAvatar更新
		NorvaLixManager.Instance.UpdateNpcAvatar();

		//	戦闘開始通信
		yield return StartCoroutine( NorvaLixManager.Instance.SendBattlePlanning( null, null ) );
		// On failure the UI is unwound by BattleStartError and the screen fades back in.
		if( GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success )
		{
			//	通信エラー
			this.BattleStartError( NorvaLix.CallBackType.OK );
			GoeFadeSingleton.Instance.FadeIn( GoeDynamicStatusManager.Instance.FadeTime );
			yield break;
		}
		
		// The server's supporter values replace the zeros set in TapFriendButton, but only when
		// the keys are present.
		if( GoeDynamicStatusManager.Instance.BattleData.BattlePlanningHash.ContainsKey( "s_atk" ) == true )
		{
			GoeDynamicStatusManager.Instance.SelectFrinedSupporterAtk = (int)GoeDynamicStatusManager.Instance.BattleData.BattlePlanningHash[ "s_atk" ];
		}
		if( GoeDynamicStatusManager.Instance.BattleData.BattlePlanningHash.ContainsKey( "s_hp" ) == true )
		{
			GoeDynamicStatusManager.Instance.SelectFrinedSupporterHP = (int)GoeDynamicStatusManager.Instance.BattleData.BattlePlanningHash[ "s_hp" ];
		}

		// Stops a result effect that is still playing so its skills do not carry into the new
		// scene.
		if( this.sManager.ResultEffectDraw == true )
		{
			this.PlayerEndSkill();
		}
		
		//	置いてあるアバターを消しましょう。
		GoeAvatarManager.Instance.RecycleAvatar( "princess" );
		GoeAvatarManager.Instance.RecycleAvatar( "player" );
		this.sManager.sModel.DestoryPetAvata();
		this.sManager.sModel.DestorySearchPetAvata();
		
		this.RecycleTreasureShip();
		this.RecycleSpecialRaid();
		this.sManager.WorldMapEventBuffIconController.RecycleEventBuffIcon();
		this.sManager.PartyVerification.RecycleItemIcon();
		this.sManager.RankListController.RecycleItemIcon();
		this.sManager.LvUpAchievementListButton.RecycleItemIcon();
		this.sManager.EventStageList.RecycleStageListIcon();
		this.sManager.TargetItem.RecycleIcon();
		
		GoeDynamicStatusManager.Instance.GotoBattle = true;
		
		//	バトルへ
		GoeMaskManager.Instance.ClearButtonMessage();

		// An empty SelectStory goes straight to BATTLE; any story text loads the STORY scene
		// first.
		if( GoeDynamicStatusManager.Instance.SelectStory.Length == 0 )
		{
			GoeSceneManager.Instance.ChangeScene( GoeSceneManager.SCENE.BATTLE );
		}
		else
		{
			GoeSceneManager.Instance.ChangeScene( GoeSceneManager.SCENE.STORY );
		}
	}
	
	public void	startResultEffect()
	{
		this.sManager.ResultEffect = false;
		// Started by name string so that StopCoroutine("ResultEffectFunction") in PlayerEndSkill
		// can stop it.
		StartCoroutine( "ResultEffectFunction" );
	}
	
	private IEnumerator ResultEffectFunction()
	{
		this.sManager.ResultEffectDraw = true;
		// A win plays event skill 0 on both the princess and player skills; a loss plays skill 1.
		if( this.sManager.BattleResultState )
		{
			this.sManager.PrincessSkill.GoEventSkill( 0, false );
			this.sManager.PlayerSkill.GoEventSkill( 0, false );
		}
		else
		{
			this.sManager.PrincessSkill.GoEventSkill( 1, false );
			this.sManager.PlayerSkill.GoEventSkill( 1, false );
		}
		
		// After 4 seconds the skills end, unless PlayerEndSkill has already stopped this
		// coroutine.
		yield return new WaitForSeconds( 4.0f );
		
		this.sManager.ResultEffectDraw = false;
		this.PlayerEndSkill();
	}
	
	/// <summary>
	/// Ends both skills and stops the result effect. Called when the effect finishes and from
	/// ChangeScene when the effect is still drawing.
	/// </summary>
	public void	PlayerEndSkill()
	{
		this.sManager.PrincessSkill.GetSkillManager().EndSkill();
		this.sManager.PlayerSkill.StopSkill();
		StopCoroutine( "ResultEffectFunction" );
	}
}
