/*
 * Routes battle menu button events to GUI windows, battle state changes and result bookkeeping,
 * and drives the table-driven in-battle tutorial. NortifyMenuButton is the single entry point for
 * button ids: it opens and closes the pause, continue, ticket shop, EX wave and princess skill
 * windows, and turns rouletteFlag and princessSkillFlag off while a modal window is open and back
 * on when it closes. Tutorials are loaded from the "stagetutorialdata" table into TutorialData
 * entries whose phases are named commands with up to five integer parameters. startTutorial starts
 * the coroutine for the current phase by name, and each coroutine calls startTutorialNextPhase
 * when it finishes, so phases chain until an unhandled phase type completes the entry. Completion
 * is recorded either in the server tutorial list (save ids 1 to 31) or in a per-user 160-bit
 * client flag set kept in PlayerPrefs, and the CheckTutorial* queries let input code ask which
 * operations the current phase allows.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic; 

/// <summary> 
/// NorvaLixManager（オブジェクト体当たりバトル用） 
/// </summary> 
public partial class NorvaLixManager : MonoBehaviour 
{ 
    //---------------------------------------------------------------------------- 
    // バトルメニュー関連処理 
    //---------------------------------------------------------------------------- 
    /// <summary> 
    /// ボタンのメッセージ通知 
    /// </summary> 
    public void NortifyMenuButton( NorvaLix.BattleMenu id, int data = 0 ) 
    { 
        // Each button id maps to one case; ids with no case, and MenuBanner, do nothing. The
        // optional data argument is only read by PrincessSkillWindowOpen.
        switch( id ) 
        { 
            //---------------------------------------------------------- 
            // リトライ系 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.OverRetry: 
                // Retry from the battle-over window needs no guard, unlike MenuRetry from the
                // pause menu.
                RetryBattle(); 
            break; 
            //---------------------------------------------------------- 
            // 撤退（画面遷移） 系 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.OverWorld: 
                // Both the over window and the mask are hidden before either branch changes state,
                // so neither the win GUI nor the world transition starts with them still on
                // screen.
                battleOverGUI.ShowWindow( false ); 
                battleMenuMaskGUI.ShowWindow( false ); 
                // The treasure-ship chase is the one battle type where retreating is scored as a
                // win rather than a loss.
                if( GoeDynamicStatusManager.Instance.IsChaseTreasureShipBattle() ) 
                { 
                    // お宝沈める船追跡中の撤退は勝ち扱い（残り船への移動に成功） 
                    UpdateEnemyPopInfo(); 
                    // resultWin and SelectBattleResult are both set to win, so the local mission
                    // result and the shared battle result agree.
                    resultWin = true; 
                    GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.Win; 
                    // With nowWaveIndex 2 (the third wave, zero-based), clearWaveCount becomes 3.
                    clearWaveCount = nowWaveIndex + 1;	// 今かけているWaveが倒したWaveになる 
                    changeBattleState( BattleState.WinGUI ); 
                } 
                else 
                { 
                    // Every other battle type treats this retreat as a loss and returns to the
                    // world screen.
                    changeBattleState( BattleState.LoseToWorld ); 
                } 
                break; 
            //---------------------------------------------------------- 
            // コンティニュー系 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.OverContinue: 
                // When the tutorial grants a free continue, the ticket window is skipped and the
                // continue runs at once.
                if( tutorialFreeContinue ) 
                { 
                    StartCoroutine( continueOkProcess() ); 
                } 
                else 
                { 
                    battleContinueGUI.ShowWindow( true ); 
                    // The ticket count is refreshed each time the continue window opens, so it
                    // shows the current balance.
                    battleContinueGUI.SetTicketCount( GoeUserStatusManager.Instance.getTicket( true ), false, true ); 
                } 
            break; 
            //---------------------------------------------------------- 
            // コンティニューGUI:コンティニュー確認用OKで押下されたらコンティニュー開始（マドカで１発せず発射可能） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ContinueOk: 
                // Paid continue confirmed; continueOkProcess is also the path used by the free
                // tutorial continue.
                StartCoroutine( continueOkProcess() ); 
            break; 
            //---------------------------------------------------------- 
            // コンティニュー系 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ContinueTicketOk: 
                // Continue paid for with a ticket rather than the plain confirm path.
                StartCoroutine( continueTicketOkProcess() ); 
            break; 
            //---------------------------------------------------------- 
            // コンティニューGUI:チケット購入キャンセルで押下されたらコンティニュー画面のキャンセルへ 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ContinueCancel: 
                // Cancelling the continue returns to the battle-over window, which offers the same
                // retry, retreat and continue choices again.
                battleContinueGUI.ShowWindow( false ); 
                battleOverGUI.ShowWindow( true ); 
            break; 
            //---------------------------------------------------------- 
            // コンティニュー系-チケット購入 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ContinueBuy: 
                // Only the shop is opened here; the continue window itself stays up underneath.
                battleContinueGUI.OpenTicketShop();
            break; 
            //---------------------------------------------------------- 
            // コンティニューGUI:チケット購入キャンセルで押下されたらコンティニュー確認へ 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ContinueBuyCancel: 
                // The ticket count is re-read before the shop closes, so the continue window shows
                // the balance after any purchase.
                battleContinueGUI.SetTicketCount( GoeUserStatusManager.Instance.getTicket( true ), false, true ); 
                battleContinueGUI.CloseTicketShop();
            break; 
            //---------------------------------------------------------- 
            // メニュー系 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.Pause: 
                // メニューGUI表示 
                battleMenuGUI_H.ShowWindow( true ); 
                // Both the _H and _V menu objects are always shown and hidden together, here and
                // in every other menu case.
                battleMenuGUI_V.ShowWindow( true ); 
                // ミッションGUI更新 
                battleMenuMissionGUI.SetMissionClear( nowStageID, nowStageLv ); 
                // The wave count passed here comes from GetWaveCountNotEx, and the coin and drop
                // buffs come from the current stage's battle data.
                battleMenuMissionGUI.SetBattleInfo( nowStageID, nowWaveIndex, GoeDynamicStatusManager.Instance.BattleData.GetWaveCountNotEx(), 
                                                    GoeDynamicStatusManager.Instance.BattleData.GetStageCoinBuff(), GoeDynamicStatusManager.Instance.BattleData.GetStageDropBuff() ); 
                // The mission window is only shown for the listed battle types; for any other type
                // it is left as it was, while the attribute panel tween still runs.
                switch( GoeDynamicStatusManager.Instance.SelectBattleType ) 
                { 
                    case GoeDynamicStatusManager.BattleType.NormalBattle: 
                    case GoeDynamicStatusManager.BattleType.EventStage: 
                    case GoeDynamicStatusManager.BattleType.Guerrilla: 
                    case GoeDynamicStatusManager.BattleType.Week: 
                    case GoeDynamicStatusManager.BattleType.Collabo: 
                    case GoeDynamicStatusManager.BattleType.Seasonal: 
                    case GoeDynamicStatusManager.BattleType.OneTime: 
                    case GoeDynamicStatusManager.BattleType.BanKakusei: 
                    case GoeDynamicStatusManager.BattleType.LevelChange_Collabo:
                    case GoeDynamicStatusManager.BattleType.PlayTimeLimit:
                        battleMenuMissionGUI.ShowWindow( true ); 
                        break; 
                    default: 
                        break; 
                } 
                // Started on open and reversed with false on resume and retry, so the panel
                // animates in step with the menu.
                battleMenuMissionGUI.UpdateAttributePanelTween( true ); 
                // マスクGUI表示 
                battleMenuMaskGUI.ShowWindow( true ); 
                // ポーズメニュー表示中フラグ 
                SetPauseMenuOpenFlag( true ); 
                // ルーレット操作中フラグOFF 
                rouletteFlag = false; 
                // プリンセス姫スキル操作中フラグOFF 
                princessSkillFlag = false;
                // ステージGUI非表示 
                battleStageGUI.SetActive( false ); 
                break; 
            case NorvaLix.BattleMenu.MenuResume: 
                // Resume is ignored while no battle is running or while either how-to-play page is
                // open; the player must first leave help with MenuHelpBack.
                if ( battleState != BattleState.None && 
                     battleMenuGUI_H.HowToPlayOpenFlag == false && 
                     battleMenuGUI_V.HowToPlayOpenFlag == false ) 
                { 
                    // メニューGUI非表示 
                    battleMenuGUI_H.ShowWindow( false ); 
                    battleMenuGUI_V.ShowWindow( false ); 
                    // ミッションGUI非表示 
                    battleMenuMissionGUI.ShowWindow( false ); 
                    battleMenuMissionGUI.UpdateAttributePanelTween( false ); 
                    // マスクGUI非表示 
                    battleMenuMaskGUI.ShowWindow( false ); 
                    // ポーズメニュー表示中フラグ 
                    SetPauseMenuOpenFlag( false ); 
                    // ルーレット操作中フラグON 
                    rouletteFlag = true; 
                    // プリンセス姫スキル操作中フラグON 
                    princessSkillFlag = true; 
                    // ステージGUI表示 
                    battleStageGUI.SetActive( true ); 
                } 
            break; 
            // Help opens on both menu objects, and their HowToPlayOpenFlag then blocks Resume,
            // Retry and World until MenuHelpBack.
            case NorvaLix.BattleMenu.MenuHelp: 
                if ( battleState != BattleState.None ) 
                { 
                    // ゲーム説明ON 
                    battleMenuGUI_H.OpenHowToPlay(); 
                    battleMenuGUI_V.OpenHowToPlay(); 
                } 
            break; 
            // Closing help has no state guard, so it is always accepted.
            case NorvaLix.BattleMenu.MenuHelpBack: 
                // ゲーム説明戻る 
                battleMenuGUI_H.CloseHowToPlay(); 
                battleMenuGUI_V.CloseHowToPlay(); 
            break; 
            case NorvaLix.BattleMenu.MenuRetry: 
                // Same guards as resume: a running battle and no help page open.
                if( battleMenuGUI_H.HowToPlayOpenFlag == false && 
                    battleMenuGUI_V.HowToPlayOpenFlag == false && 
                    battleState != BattleState.None ) 
                { 
                    // メニューGUI非表示 
                    battleMenuGUI_H.ShowWindow( false ); 
                    battleMenuGUI_V.ShowWindow( false ); 
                    battleMenuMissionGUI.ShowWindow( false ); 
                    battleMenuMissionGUI.UpdateAttributePanelTween( false ); 
                    // ポーズメニュー表示中フラグ 
                    SetPauseMenuOpenFlag( false ); 
                    // 特性グラフ表示中なら閉じる 
                    if( battleRouletteGUI.isDrawCharacteristic == true ) 
                    { 
                        // An open characteristic graph is closed before the retry, so it is not
                        // left on screen over the restarted battle.
                        battleRouletteGUI.CloseMemberCharacteristicGraph(); 
                    } 
                    // リトライ 
                    RetryBattle(); 
                } 
            break; 
            case NorvaLix.BattleMenu.MenuWorld: 
                // Leaving from the pause menu is always a loss, even in a treasure-ship chase,
                // unlike OverWorld.
                if ( battleMenuGUI_H.HowToPlayOpenFlag == false && 
                     battleMenuGUI_V.HowToPlayOpenFlag == false && 
                     battleState != BattleState.None ) 
                { 
                    // ミッションは全て未達成 
                    resultWin = false; 
                    // メニューGUI非表示 
                    battleMenuGUI_H.ShowWindow( false ); 
                    battleMenuGUI_V.ShowWindow( false ); 
                    battleMenuMissionGUI.ShowWindow( false ); 
                    // ポーズメニュー表示中フラグ 
                    SetPauseMenuOpenFlag( false ); 
                    // 敗北のためにロストの値を入れる 
                    GoeDynamicStatusManager.Instance.SelectBattleResult = GoeDynamicStatusManager.BattleResult.Lose; 
                    //負け扱いでおわる。 
                    EndBattle(); 
                } 
            break; 
            // MenuBanner is accepted but has no effect.
            case NorvaLix.BattleMenu.MenuBanner: 
            break; 
                 
            //---------------------------------------------------------- 
            // クリア後ボタン処理（勝利時の文字引っ張り） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ClearNext: 
                // Advances the clear screen through a coroutine rather than changing state
                // directly.
                StartCoroutine( startClearGUINextButton() ); 
            break; 

            //---------------------------------------------------------- 
            // スコア結果・ボタン処理（スコア結果を戻る） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ScoreNext: 
                // Leaves the score result screen through its own coroutine.
                StartCoroutine( startScoreGUINextButton() ); 
            break; 
            //---------------------------------------------------------- 
            // スコア結果・ボタン処理（撃破MVPボーナス→戦闘結果） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.MvpBounusNext: 
                // From the MVP bonus screen the state machine goes straight to the result screen.
                changeBattleState( BattleState.Result ); 
            break; 

            //---------------------------------------------------------- 
            // EXボスイベント(ボスへ行く OK) 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ExBossOk: 
                // ミッションは未達成（勝ってねーし） 
                resultWin = false; 
                // exWaveSelectResult records the EX boss choice: 1 for going to the boss, -1 for
                // declining.
                GoeDynamicStatusManager.Instance.BattleData.exWaveSelectResult = 1; 
                // 制御権は共通に戻す 
                SetCameraControl( true );
                // battleStageGUI is a Unity object, so this implicit bool test skips the panel and
                // animation steps when it is missing or destroyed.
                if( battleStageGUI )
                {
                    // Z位置を戻す
                    battleStageGUI.SetPanelZ( false );
                    // OKアニメ開始
                    battleStageGUI.StartAnimation( true );
                }

                //ウェーブ演出は何もせず、今の状況は射撃とする。
                battlePhase = BattlePhase.Shot; 
                // 戦闘再開 
                changeBattleState( BattleState.Battle ); 
            // Setting the phase to Shot before returning to Battle skips the wave intro, so the
            // boss fight resumes in the shooting phase.
            break; 
            //---------------------------------------------------------- 
            // EXボスイベント(ボスへ行く キャンセル) 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.ExBossCancel: 
                // 追加戦闘はない 
                resultWin = true; 
                // Declining the EX boss ends the battle as a win with no extra wave.
                GoeDynamicStatusManager.Instance.BattleData.exWaveSelectResult = -1; 
                // This path goes to WinGUI, while PayExCancel goes to Win.
                changeBattleState( BattleState.WinGUI ); 
            break; 
            //---------------------------------------------------------- 
            // EXwavePay ティッケット使えるよ（OK） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.PayExOk: 
                // The pay-wave choice is stored per wave index, 1 for accept, before the coroutine
                // that consumes it starts.
                GoeDynamicStatusManager.Instance.BattleData.SetPayWaveResult( nowWaveIndex, 1 ); 
                StartCoroutine( payWaveOkProcess() ); 
            break; 
            //---------------------------------------------------------- 
            // EXwavePay ティッケット使えるよ（Continue） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.PayExContinueOk: 
                // Same recorded choice as PayExOk, but the ticket-continue coroutine is run
                // instead.
                GoeDynamicStatusManager.Instance.BattleData.SetPayWaveResult( nowWaveIndex, 1 ); 
                StartCoroutine( payWaveContinueTicketOkProcess() ); 
            break; 
            //---------------------------------------------------------- 
            // EXwavePay 購入（GUI非表示、ティケットGUI表示）リザルトで操作可能へ戻す 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.PayExBuy: 
                // ティケット購入画面（リザルトの方）を開く 
                battleContinueGUI.OpenTicketShopEx(); 
            break; 
            //---------------------------------------------------------- 
            // EXwavePay 購入・リザルトGUI再表示（フィーリングGUI再表示） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.PayExBuySetup: 
                // マスク表示 
                battleMenuMaskGUI.ShowWindow( true ); 
                // 更新はしない 
                battleContinueGUI.ShowWindow( true ); 
            break; 
            //---------------------------------------------------------- 
            // EXwavePay 購入キャンセル（ティケットGUI非表示） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.PayExBuyCancel: 
                // ティケットGUIを閉じる 
                battleContinueGUI.CloseTicketShopEx(); 
            break; 
            //---------------------------------------------------------- 
            // EXwavePay 購入キャンセル（GUI表示、ティケット倉庫閉じる） 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.PayExBuyCancelSetup: 
                // マスク非表示 
                battleMenuMaskGUI.ShowWindow( false ); 
                // リザルトGUI非表示 
                battleContinueGUI.ShowWindow( false ); 
                // 倉庫選択を閉じる 
                battleExShipBonusGUI.ticketShopCancel(); 
            break; 
            //---------------------------------------------------------- 
            // EXwavePay 購入しないで撤退 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.PayExCancel: 
                // 追加戦闘は無し 
                resultWin = true; 
                // Declining the paid EX wave stores -1 for this wave and ends as a win.
                GoeDynamicStatusManager.Instance.BattleData.SetPayWaveResult( nowWaveIndex, -1 ); 
                // Unlike ExBossCancel, this goes to Win rather than WinGUI.
                changeBattleState( BattleState.Win ); 
            break; 
            //---------------------------------------------------------- 
            // 姫スキル 
            //---------------------------------------------------------- 
            case NorvaLix.BattleMenu.PrincessSkillWindowOpen:	// ウィンドウを開く 
                // マスク表示 
                battleMenuMaskGUI.ShowWindow( true ); 
                // 姫スキルウィンドウを開く 
                battlePrincessSkillGUIWindow.Open( data ); 
                // ルーレット操作中フラグOFF 
                rouletteFlag = false; 
                // プリンセス姫スキル操作中フラグOFF 
                princessSkillFlag = false; 
                // プリンセス姫スキルウィンドウ操作中フラグON 
                princessSkillWindowFlag = true; 
            break; 
            // Closing restores the roulette and skill flags that opening cleared, and also clears
            // the window flag, so normal input resumes.
            case NorvaLix.BattleMenu.PrincessSkillWindowClose:	// ウィンドウを閉じる 
                // マスク非表示 
                battleMenuMaskGUI.ShowWindow( false ); 
                // ルーレット操作中フラグON 
                rouletteFlag = true; 
                // プリンセス姫スキル操作中フラグON 
                princessSkillFlag = true; 
                // プリンセス姫スキルウィンドウ操作中フラグOFF 
                princessSkillWindowFlag = false; 
            break; 
        } 
    } 

    //---------------------------------------------------------------------------- 
    // カメラ関連 
    //---------------------------------------------------------------------------- 
    /// <summary> 
    /// カメラの位置を出撃時に変更 
    /// </summary> 
    public void NotifyCameraPositionForcus( bool enemyArea ) 
    { 
        // Camera focus is only handled during a running battle in the shot phase; every other
        // state returns at once.
        if( battleState != BattleState.Battle )		return;		// 戦闘中だけ処理する 
        if( battlePhase != BattlePhase.Shot )		return;		// 出撃中だけ処理する   
        // ON 
        if( enemyArea ) 
        { 
            // Only the enemy-area case acts; a call with enemyArea false does nothing.
            dispAllCharacterHeadInfo( 0.0f, 0.5f ); 
        } 
    } 

    //---------------------------------------------------------------------------- 
    // 外部自動NPCを検出する 
    //---------------------------------------------------------------------------- 
    /// <summary> 
    /// 外部自動NPCを検出する 
    /// </summary> 
    public bool NotifySearchUnitByGimmick( NorvaLixController2 battleController, string toAutoNPCName ) 
    { 
        // Each controller can register a single name: the first call stores it and returns true,
        // later calls return false and leave the stored name unchanged.
        if( !m_NoticesAutoNPC.ContainsKey( battleController ) ) 
        { 
            m_NoticesAutoNPC.Add( battleController, toAutoNPCName ); 
            return true; 
        } 
        return false; 
    } 

    //---------------------------------------------------------------------------- 
    // 次のWaveへの移行 
    //---------------------------------------------------------------------------- 
    /// <summary> 
    /// 次のWaveへの移行 
    /// </summary> 
    public void NortifySetupNextWaveState() 
    { 
        // 味方ユニットの死亡許可を設定する。 
        if( playerUnits != null && playerUnits.Count > 0 ) 
        { 
            // Wave setup is forwarded to each player unit whose controller is a
            // BriterenPlayerBattleController2.
            for( int i = 0; i < playerUnits.Count; i++ ) 
            { 
                // Empty slots and units of another controller type are skipped rather than
                // stopping the loop.
                if ( playerUnits[i] == null ) continue; 
                var battleController = playerUnits[i] as BriterenPlayerBattleController2; 
                if( battleController == null ) continue; 
                battleController.NortifySetupNextWaveState(); 
            } 
        } 
    } 
} 



public partial class NorvaLixManager : MonoBehaviour
{
    //---------------------------------------------------------------------------- 
    // チュートリアル関連処理 
    //---------------------------------------------------------------------------- 
    private int tutorialFriendCode = 0; 
    /// <summary> 
    /// チュートリアルデータ初期化 
    /// </summary> 
    public void InitTutorialData() 
    { 
        // クライアントのチュートリアルデータを初期化 
        ResetClientTutorialData(); 
        // フェーズタイプ変換テーブル作成 
        tutorialPhaseDict = new Dictionary<string, TutorialPhaseType>(); 
        // The table's phase command strings are translated through this dictionary;
        // SetTutorialData rejects any string missing from it.
        tutorialPhaseDict[ "WaveWait" ] = TutorialPhaseType.WaveWait; 
        tutorialPhaseDict[ "Info" ] = TutorialPhaseType.Info; 
        tutorialPhaseDict[ "PullInfo" ] = TutorialPhaseType.PullInfo; 
        tutorialPhaseDict[ "ShotWait" ] = TutorialPhaseType.ShotWait; 
        tutorialPhaseDict[ "WinWait" ] = TutorialPhaseType.WinWait; 
        tutorialPhaseDict[ "Wait" ] = TutorialPhaseType.Wait; 
        tutorialPhaseDict[ "CameraPos" ] = TutorialPhaseType.CameraPos; 
        tutorialPhaseDict[ "CameraPlayer" ] = TutorialPhaseType.CameraPlayer; 
        tutorialPhaseDict[ "TapInfo" ] = TutorialPhaseType.TapInfo; 
        tutorialPhaseDict[ "TapWait" ] = TutorialPhaseType.TapWait; 
        tutorialPhaseDict[ "TurnWait" ] = TutorialPhaseType.TurnWait; 
        // Both capitalisations of None are mapped, matching the two spellings the loader treats as
        // the end of a phase list.
        tutorialPhaseDict[ "None" ] = TutorialPhaseType.None;
        tutorialPhaseDict[ "none" ] = TutorialPhaseType.None;

        // Reloading replaces all entries; ResetClientTutorialData above has already cleared
        // isComplete on the old ones and zeroed the friend code, so client flags reload on the
        // next LoadClientTutorialData.
        tutorialDatas.Clear(); 
        // If the table is missing, tutorialDatas stays empty and no table-driven tutorial can
        // start.
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData( "stagetutorialdata" ); 
        if ( tableData != null ) 
        { 
            // Each table row becomes at most one TutorialData.
            for( int i = 0;i < tableData.GetDataCount();i++) 
            { 
                // チュートリアルデータ1つのデータ作り 
                TutorialData tdata = new TutorialData();
                // saveId selects where completion is stored (1 to 31 on the server,
                // MIN_CLIENT_SAVE_ID up to MAX_CLIENT_SAVE_ID on the client), and saveFlag 1
                // enables that save.
                tdata.tutorialId  = tableData.GetIntFromIndex( i, "tutorial_id" ); 
                tdata.saveId      = tableData.GetIntFromIndex( i, "save_id" ); 
                tdata.saveFlag    = tableData.GetIntFromIndex( i, "save_flg" ); 

                // The start_type integer is cast straight to the enum, so a value it does not
                // define is kept as is and matches no start check.
                tdata.startType = (TutorialData.StartType)tableData.GetIntFromIndex( i, "start_type" ); 
                tdata.areaId    = tableData.GetIntFromIndex( i, "start_area" ); 
                tdata.stageId   = tableData.GetIntFromIndex( i, "start_stage" ); 
                tdata.waveNo    = tableData.GetIntFromIndex( i, "start_wave" ); 
                // Rank limits only apply when rankMin is above 0, and then rankMax is used as the
                // inclusive upper bound.
                tdata.rankMin   = tableData.GetIntFromIndex( i, "start_rank_min" ); 
                tdata.rankMax   = tableData.GetIntFromIndex( i, "start_rank_max" ); 

                // dataCount counts loop passes rather than stored phases, so a phase that
                // SetTutorialData rejects still counts toward keeping the row.
                int dataCount = 0;
                // フェーズデータ 
                for( int dataNo = 1; dataNo <= MAX_PHASE_DATA; dataNo++ )
                { 
                    // For dataNo 1 the keys are "phase1_comm" and "data1_1" to "data1_5"; phases
                    // run from 1 up to MAX_PHASE_DATA.
                    string dataCommKey = "phase" + dataNo + "_comm"; 
                    string PhaseKey = "data" + dataNo; 
                    // All five parameters are read before the None check, even on the terminating
                    // entry.
                    string phaseType = tableData.GetStringFromIndex( i, dataCommKey ); 
                    int param0 = tableData.GetIntFromIndex( i, PhaseKey + "_1" ); 
                    int param1 = tableData.GetIntFromIndex( i, PhaseKey + "_2" ); 
                    int param2 = tableData.GetIntFromIndex( i, PhaseKey + "_3" ); 
                    int param3 = tableData.GetIntFromIndex( i, PhaseKey + "_4" ); 
                    int param4 = tableData.GetIntFromIndex( i, PhaseKey + "_5" );

                    // The first None or none ends this row's phase list, so later columns are
                    // ignored.
                    if( phaseType == "None" || phaseType == "none")
                    {
                        break;
                    }
                    SetTutorialData( tdata, phaseType, param0, param1, param2, param3, param4 ); 
                    dataCount++;
                }
                // A row whose first phase is None is dropped entirely.
                if(dataCount > 0)
                { 
                    tutorialDatas.Add( tdata ); 
                } 
            } 
        } 
    } 
    /// <summary>
    /// Appends one phase to tdata at index phaseCount; optional parameters default to 0.
    /// </summary>
    private void SetTutorialData( TutorialData tdata, string phaseType, int param0 = 0, int param1 = 0, int param2 = 0, 
                                                                        int param3 = 0, int param4 = 0 ) 
    { 
        // Null data or an empty command is skipped silently, and phaseCount does not move.
        if( tdata == null )	return; 
        if( string.IsNullOrEmpty( phaseType ) )	return; 
        if( !tutorialPhaseDict.ContainsKey( phaseType ) ) 
        { 
            // An unknown command is logged and skipped without advancing phaseCount, so the phases
            // after it move down one slot.
            Debug.LogError( "定義されていないチュートリアルコマンドです->"+phaseType ); 
            return; 
        } 
        tdata.SetData( tdata.phaseCount, tutorialPhaseDict[phaseType], param0, param1, param2, param3, param4 ); 
        // phaseCount only grows on a stored phase, which keeps phase indices contiguous from 0.
        tdata.phaseCount++; 
    } 

    /// <summary> 
    /// クライアントチュートリアルデータ初期化 
    /// </summary> 
    public void ResetClientTutorialData() 
    { 
        // セーブデータをクリア 
        clearClientTutorialData(); 
        // フレンドコードも初期化 
        tutorialFriendCode = 0; 
    } 
    private void clearClientTutorialData() 
    { 
        // 保持するデータを初期化 
        tutorialClientSaveData = new int[ 5 ]; 
        // Five ints hold 5 × 32 = 160 client flags, indexed as in SetClientTutorialData.
        for( int i = 0; i < 5; i++ ) 
        { 
            tutorialClientSaveData[ i ] = 0; 
        } 
        // 各データを未完了状態に戻しておく 
        for( int i = 0; i < tutorialDatas.Count; i++ ) 
        { 
            // Table entries are marked incomplete again, so startTutorial can run them after a
            // reset.
            tutorialDatas[i].isComplete = false; 
        } 
    } 

    /// <summary> 
    /// ユーザ毎のクライアントデータを作成 
    /// </summary> 
    public void LoadClientTutorialData() 
    { 
        // Loads only once per reset: it needs a known friend code (non-zero) and no code loaded
        // yet (tutorialFriendCode still 0).
        int fcode = GoeUserStatusManager.Instance.GetFriendCode(); 
        if( fcode != 0 && tutorialFriendCode == 0 ) 
        { 
            // 既にデータが残っていた場合は残存期データを消してロードする。 
            clearClientTutorialData(); 
            tutorialFriendCode = fcode; 
            // With friend code 12345, the key prefix is "TC12345" and the five slots are
            // "TC123450" to "TC123454"; a missing key reads as 0.
            string key = "TC"+ fcode; 
            for( int i = 0; i < 5; i++ ) 
            { 
                tutorialClientSaveData[i] = PlayerPrefs.GetInt( key+i, 0 ); 
            } 
        } 
    } 
    /// <summary> 
    /// クライアントデータを保存 
    /// </summary> 
    public void SaveClientTutorialData() 
    { 
        // Nothing is written until LoadClientTutorialData has recorded a friend code, so flags set
        // before loading stay in memory only.
        if( tutorialFriendCode != 0 ) 
        { 
            string key = "TC" + tutorialFriendCode; 
            for( int i = 0; i < 5; i++ ) 
            { 
                PlayerPrefs.SetInt( key + i, tutorialClientSaveData[i] ); 
            } 
            // Save flushes the five ints to disk rather than waiting for the application to quit.
            PlayerPrefs.Save(); 
        } 
    } 
    /// <summary> 
    /// クライアントチュートリアルデータに追加 
    /// </summary> 
    public void SetClientTutorialData( int id ) 
    { 
        // The id is made relative to MIN_CLIENT_SAVE_ID; for example, relative id 37 gives int 1,
        // bit 5.
        id -= MIN_CLIENT_SAVE_ID; 
        int index = id/32; 
        int bitNo = id%32; 
        if( index >= 0 && index < 5 ) 
        { 
            int sdata = tutorialClientSaveData[ index ]; 
            // The bit is OR-ed in, so setting a flag that is already set changes nothing, and
            // flags are never cleared here.
            sdata = sdata | (1 << (bitNo&0x1f)); 
            tutorialClientSaveData[ index ] = sdata; 
        } 
        else Debug.LogError( "範囲外のクライアントチュートリアルデータ設定. ID->"+id ); 
    } 
    /// <summary> 
    /// クライアントチュートリアルデータを取得 
    /// </summary> 
    public bool GetClientTutorialData( int id ) 
    { 
        id -= MIN_CLIENT_SAVE_ID; 
        int index = id/32; 
        int bitNo = id%32; 
        if( index >= 0 && index < 5 ) 
        { 
            int sdata = tutorialClientSaveData[ index ]; 
            // Uses the same index and bit mapping as SetClientTutorialData.
            return (sdata & (1<<bitNo)) == 0 ? false : true; 
        } 
        // Out of range ids are logged and read as not done.
        Debug.LogError( "範囲外のクライアントチュートリアル取得データ. ID->"+id ); 
        return false; 
    } 

    /// <summary> 
    /// 強制チュートリアル完了状況の取得 
    /// </summary> 
    public bool CheckForceTutorialFinish() 
    { 
        // A server tutorial list value of 1 means finished; any other value means not finished.
        return GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1; 
    } 
    /// <summary> 
    /// チュートリアル完了状況の取得 
    /// </summary> 
    public bool CheckTutorialFinish( NorvaLix.TutorialsType2 ttype ) 
    { 
        return GoeUserStatusManager.Instance.GetTutorialsList( ttype ) == 1; 
    } 

    /// <summary> 
    /// チュートリアル中？ 
    /// </summary> 
    public bool CheckTutorial() 
    { 
        // tutorialType 0 means no tutorial is running; endTutorial and ClearTutorial both reset it
        // to 0.
        return tutorialType == 0 ? false : true; 
    } 
    /// <summary> 
    /// チュートリアルタイプチェック 
    /// </summary> 
    public bool CheckTutorialType( int ttype ) 
    { 
        return tutorialType == ttype; 
    } 
    /// <summary> 
    /// チュートリアルフェーズチェック 
    /// </summary> 
    public bool CheckTutorialPhase( int tphase ) 
    { 
        return tutorialPhase == tphase; 
    } 
    /// <summary> 
    /// チュートリアルタイプ＆フェーズチェック 
    /// </summary> 
    public bool CheckTutorialTypePhase( int ttype, int tphase ) 
    { 
        return tutorialType == ttype && tutorialPhase == tphase; 
    } 
    /// <summary> 
    /// タップ待ちチェック 
    /// </summary> 
    public bool CheckTutorialTapPhase() 
    { 
        // True only while a tutorial runs and its current phase is TapInfo or TapWait.
        if( tutorialType == 0 ) return false; 
        if( nowTutorialData != null ) 
        { 
            switch( nowTutorialData.GetNowPhaseType( tutorialPhase ) ) 
            { 
                case TutorialPhaseType.TapInfo: 
                case TutorialPhaseType.TapWait: 
                    return true; 
                default: 
                    break; 
            } 
        } 
        return false; 
    } 

    /// <summary> 
    /// 特別フェーズに飛ぶ 
    /// </summary> 
    private void goTutorial( TutorialData tdata ) 
    { 
        // Stopping the current tutorial first also stops its named coroutines and popup, so two
        // tutorials never run at once.
        endTutorial();	// 今動いているものは終了する   
        // Table tutorials always start at phase 0, with the tutorial id as their type.
        startTutorial( tdata.tutorialId, 0, tdata); 
    } 

    /// <summary> 
    /// チュートリアル開始 
    /// </summary> 
    /// <param name="ttype">チュートリアルタイプ ※ tdataがnullの場合に限ってサーバ固有IDを使用する</param> 
    /// <param name="tphase">フェーズ番号 　　右に同じ　※tdataがnull出ない場合はフェーズ目が渡される</param> 
    /// <param name="tdata">フェーズデータ　※nullの場合はサーバ通信データ</param> 
    private void startTutorial( int ttype, int tphase, TutorialData tdata = null ) 
    { 
        // 既に完了しているのだったら実行不要 
        if( tdata == null ) 
        {
            // Without table data, ttype doubles as the server tutorial id, and a finished id is
            // not started again.
            if ( GoeUserStatusManager.Instance.GetTutorialsList( (NorvaLix.TutorialsType2)ttype ) == 1 )
            { 
                return; 
            } 
        } 
        else 
        { 
            // Entries already completed in this session are skipped without checking save data.
            if( tdata.isComplete ) 
            { 
                return; 
            } 

            int sid = tdata.saveId; 
            // Save ids 1 to 31 are checked against the server list and ids from MIN_CLIENT_SAVE_ID
            // up to MAX_CLIENT_SAVE_ID against the client flags; any other id is not checked, so
            // that entry can repeat.
            if( sid > 0 && sid <= 31 ) 
            { 
                // サーバーセーブチュートリアル上で実行済み 
                if( GoeUserStatusManager.Instance.GetTutorialsList( (NorvaLix.TutorialsType2)sid ) == 1 ) 
                { 
                    return; 
                } 
            } 
            else if( sid >= MIN_CLIENT_SAVE_ID && sid < MAX_CLIENT_SAVE_ID ) 
            { 
                // クライアントセーブチュートリアル上で実行済み 
                if( GetClientTutorialData( sid ) ) 
                { 
                    return; 
                } 
            } 
        } 
        // The state is set before any coroutine starts, because each phase coroutine reads
        // tutorialPhase and nowTutorialData when it starts.
        tutorialType = ttype; 
        tutorialPhase = tphase; 
        nowTutorialData = tdata; 
        if( tdata != null ) 
        { 
            // A phase index outside 0 to MAX_PHASE_DATA-1 skips the switch and completes the
            // entry.
            if( tutorialPhase >= 0 && tutorialPhase < MAX_PHASE_DATA )
            { 
                // Coroutines are started by name so that stopTutorialCoroutine can stop them with
                // StopCoroutine using the same string.
                switch( tdata.GetNowPhaseType(tutorialPhase) ) 
                { 
                    // WaveWait and TurnWait start nothing; they wait for startTutorialPreShot to
                    // advance the phase.
                    case TutorialPhaseType.WaveWait: return; 
                    case TutorialPhaseType.Info: StartCoroutine( "startTutorialPhaseInfo" ); return; 
                    case TutorialPhaseType.PullInfo: StartCoroutine( "startTutorialPhasePullInfo" ); return; 
                    case TutorialPhaseType.ShotWait: StartCoroutine( "startTutorialPhaseShotWait" ); return; 
                    case TutorialPhaseType.WinWait: StartCoroutine( "startTutorialPhaseWinWait" ); return; 
                    case TutorialPhaseType.Wait: StartCoroutine( "startTutorialPhaseWait" ); return; 
                    case TutorialPhaseType.CameraPos: StartCoroutine( "startTutorialPhaseCameraPos" ); return; 
                    case TutorialPhaseType.CameraPlayer: StartCoroutine( "startTutorialPhaseCameraPlayer" ); return; 
                    case TutorialPhaseType.TapInfo: StartCoroutine( "startTutorialPhaseTapInfo" ); return; 
                    case TutorialPhaseType.TapWait: StartCoroutine( "startTutorialPhaseTapWait" ); return; 
                    case TutorialPhaseType.TurnWait: return; 
                } 
            } 
            // Any phase type not handled above, including moving past the last phase, ends up here
            // and marks the entry complete.
            tdata.isComplete = true; 
            // When saving is enabled, the save coroutine runs instead of endTutorial, so the
            // tutorial state stays set while the save runs.
            if( tdata.saveFlag == 1 ) 
            { 
                if( tdata.saveId > 0 && tdata.saveId <= 31 ) 
                { 
                    StartCoroutine( "startTutorialPhaseSaveServer" ); 
                    return; 
                } 
                if( tdata.saveId >= MIN_CLIENT_SAVE_ID && tdata.saveId < MAX_CLIENT_SAVE_ID ) 
                { 
                    StartCoroutine( "startTutorialPhaseSaveClient" ); 
                    return; 
                } 
            } 
            // Entries with saveFlag not 1, or a save id outside both ranges, end without saving.
            endTutorial(); 
        } 
        else 
        { 
            // Server-id tutorials have their phases hard-coded: only type 13 with phase 500 or 501
            // starts anything.
            switch( tutorialType ) 
            { 
                case 13:	// ゲームオーバーチュートリアルの場合 
                    switch( tutorialPhase ) 
                    { 
                        // Phase 500 shows the loss info and 501 sends the result to the server;
                        // each is expected to step to the next phase itself.
                        case 500: StartCoroutine( "startTutorialLoseInfo" ); return; 
                        case 501: StartCoroutine( "startTutorialSendServer" ); return; 
                    } 

                    break; 
            } 
            // Any other type or phase combination ends the tutorial at once.
            endTutorial(); 
        } 
    } 

    /// <summary> 
    /// フェーズ切り替え 
    /// </summary> 
    private void startTutorialPhase( int tphase ) 
    { 
        // The phase helpers do nothing when no tutorial is running, and they call startTutorial
        // with the same data, so completion and save checks run again on every step.
        if( tutorialType != 0 ) 
        { 
            startTutorial( tutorialType, tphase, nowTutorialData ); 
        } 
    } 
    /// <summary> 
    /// 次フェーズ切り替え 
    /// </summary> 
    private void startTutorialNextPhase() 
    { 
        if( tutorialType != 0 ) 
        { 
            // Moving past the last defined phase reaches the completion branch in startTutorial.
            startTutorial( tutorialType, tutorialPhase+1, nowTutorialData ); 
        } 
    } 
    /// <summary> 
    /// 前フェーズ切り替え 
    /// </summary> 
    private void startTutorialPrevPhase() 
    { 
        if( tutorialType != 0 ) 
        { 
            // Going back from phase 0 gives -1, which startTutorial treats as out of range and
            // completes the entry.
            startTutorial( tutorialType, tutorialPhase-1, nowTutorialData ); 
        } 
    } 

    /// <summary> 
    /// チュートリアル終了 
    /// </summary> 
    private void endTutorial() 
    { 
        // チュートリアルポップアップを終了させる 
        CloseTutorialPopup();
        // コルーチンごと停止 
        stopTutorialCoroutine(); 
        // チュートリアルを終了させるフラグオン 
        tutorialType = 0; 
        tutorialPhase = 0; 
        // ClearTutorial also drops nowTutorialData and tutorialLockPhase, which the two lines
        // above do not reset.
        ClearTutorial(); 
        // The tutorial GUI animation is stopped only if the GUI exists.
        if(battleSystemGUI != null) 
        { 
            battleSystemGUI.StopTutorial(); 
        }
    } 
    /// <summary>
    /// Each name must match a coroutine started by string; a coroutine started another way would
    /// not be stopped by these calls.
    /// </summary>
    private void stopTutorialCoroutine() 
    { 
        StopCoroutine( "waitTutorialWaveStart" ); 
        StopCoroutine( "startTutorialPreShot" ); 
        StopCoroutine( "startTutorialLose" ); 
        StopCoroutine( "startTutorialLoseInfo" ); 
        StopCoroutine( "startTutorialSendServer" ); 
        StopCoroutine( "startTutorialPhaseWait" ); 
        StopCoroutine( "startTutorialPhaseInfo" ); 
        StopCoroutine( "startTutorialPhaseCameraPos" ); 
        StopCoroutine( "startTutorialPhaseCameraPlayer" ); 
        StopCoroutine( "startTutorialPhasePullInfo" ); 
        StopCoroutine( "startTutorialPhaseShotWait" ); 
        StopCoroutine( "startTutorialPhaseWinWait" ); 
        StopCoroutine( "startTutorialPhaseTapInfo" ); 
        StopCoroutine( "startTutorialPhaseTapWait" ); 
        StopCoroutine( "StartDrawTutorial" ); 
    } 

    /// <summary> 
    /// チュートリアル終了ステータス 
    /// </summary> 
    private void ClearTutorial() 
    { 
        // Resets all tutorial state without touching the popup or coroutines; endTutorial covers
        // those.
        tutorialType = 0; 
        tutorialPhase = 0; 
        tutorialLockPhase = 0; 
        nowTutorialData = null; 
    } 

    /// <summary> 
    /// チュートリアルカメラ操作可能チェック 
    /// </summary> 
    public bool CheckTutorialCameraOperation() 
    { 
        // Outside tutorials the camera is free; during one it is allowed only in PullInfo and
        // WinWait phases, and server-id tutorials without table data block it.
        if( CheckTutorial() ) 
        { 
            if( nowTutorialData != null ) 
            { 
                switch( nowTutorialData.GetNowPhaseType( tutorialPhase ) ) 
                { 
                    case TutorialPhaseType.PullInfo: 
                    case TutorialPhaseType.WinWait: 
                        return true; 
                    default: 
                        break; 
                } 
            } 
            return false; 
        } 
        return true; 
    } 

    /// <summary> 
    /// チュートリアルルーレット操作可能チェック 
    /// </summary> 
    public bool CheckTutorialRouletOperatoin() 
    { 
        // The roulette is locked during every tutorial, whatever the phase.
        if( CheckTutorial() ) return false; 
        return true; 
    } 
    /// <summary> 
    /// プレイヤー引っ張り操作チェック 
    /// </summary> 
    public bool CheckTutorialPlayerPullOperation() 
    { 
        // Pulling the player is allowed outside tutorials, or during PullInfo, ShotWait and
        // WinWait phases.
        if( CheckTutorial() ) 
        { 
            if( nowTutorialData != null ) 
            { 
                switch( nowTutorialData.GetNowPhaseType( tutorialPhase ) ) 
                { 
                    case TutorialPhaseType.PullInfo: 
                    case TutorialPhaseType.ShotWait: 
                    case TutorialPhaseType.WinWait: 
                        return true; 
                    default: 
                        break; 
                } 
            } 
            return false; 
        } 
        return true; 
    } 
    /// <summary> 
    /// プレイヤータップ操作チェック 
    /// </summary> 
    public bool CheckTutorialPlayerTapOperation() 
    { 
        // Tapping is allowed outside tutorials, or only in the TapWait phase during one.
        if( CheckTutorial() ) 
        { 
            if( nowTutorialData != null ) 
            { 
                switch( nowTutorialData.GetNowPhaseType( tutorialPhase ) ) 
                { 
                    case TutorialPhaseType.TapWait: 
                        return true; 
                    default: 
                        break; 
                } 
            } 
            return false; 
        } 
        return true; 
    } 

    /// <summary>
    /// Marks server tutorial ttype as done, sends it, and waits until the network callback clears
    /// tutorialServer; the debug switch skips both the mark and the send.
    /// </summary>
    private IEnumerator startTutorialSendServer2( int ttype ) 
    {
        // 実行済みフラグを立てて、サーバーに転送 
        if ( debugNoTutorialCheck )
        {
            yield break;
        }
        GoeUserStatusManager.Instance.SetTutorialsList( ttype );
        // The flag is raised before the request is sent, so a callback that fires at once cannot
        // be missed by the wait loop.
        tutorialServer = true;
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack( FinSaveUserTutorial3 ); 
        GalreBexVariable.Instance.SaveUserTutorial( cb ); 
        while ( tutorialServer )
        {
            yield return new WaitForEndOfFrame();
        } 
    } 
    /// <summary>
    /// Clears the flag for any error code, so the wait ends whether or not the save succeeded.
    /// </summary>
    private void FinSaveUserTutorial3( GalreBex.ErrorCode eCode ) 
    { 
        tutorialServer = false; 
    } 

    // 汎用 
    /// <summary> 
    /// チュートリアルポップアップ開始 
    /// </summary> 
    /// <param name="no">
    /// No. 
    /// </param> 
    private IEnumerator StartDrawTutorial( int no ) 
    { 
        // The popup's close callback clears tutorialPopup, which ends the wait loop below.
        CallBack.TutorialCallBack tcb = new CallBack.TutorialCallBack( CloseTutorial ); 
        tutorialPopup = true; 
        GoePopUpManager.Instance.DrawHelp( no,tcb ); 

        // Waits one frame at a time; CloseTutorialPopup also clears the flag, so ending the
        // tutorial releases this loop as well.
        while( tutorialPopup ) 
        { 
            yield return new WaitForEndOfFrame(); 
        } 
    } 

    /// <summary> 
    /// チュートリアルポップアップ終了 
    /// </summary> 
    private void CloseTutorial() 
    { 
        tutorialPopup = false; 
    } 
    /// <summary> 
    /// チュートリアルポップアップ終了 
    /// </summary> 
    public void CloseTutorialPopup() 
    { 
        // The popup manager is only asked to close when it reports an open popup, but the local
        // flag is cleared either way.
        if( GoePopUpManager.Instance.CheckDrawPopUp() )
        {
            GoePopUpManager.Instance.CloseTutorials2(); 
        }
        tutorialPopup = false; 
    } 


    //============================================================================== 
    // 具体例 
    //============================================================================== 

    private bool startTutorialWaveStart() 
    { 
        // Scans the table for WaveStart entries that match the current area, stage, wave and rank;
        // a zero or negative filter value matches anything. With rankMin 3 and rankMax 5, stage
        // level 4 passes and 6 is skipped.
        if ( debugNoTutorialCheck ) return false; 
        // チュートリアルデータをすべて読む 
        for( int i = 0; i < tutorialDatas.Count; i++ ) 
        { 
            // waveNo is one-based, so it is compared with nowWaveIndex + 1; goTutorial may still
            // start nothing if the entry is already done, and scanning then continues with the
            // next entry.
            var td = tutorialDatas[i]; 
            // ウェーブ開始チュートリアル 
            if( td.startType == TutorialData.StartType.WaveStart ) 
            { 
                // エリア指定？（0以下の場合は無視） 
                if( td.areaId > 0 && nowAreaNo != td.areaId )	continue; 
                // ステージ指定？（0以下の場合は無視） 
                if( td.stageId > 0 && nowStageNo != td.stageId ) continue; 
                // ウェーブ指定？（0以下の場合は無視） 
                if( td.waveNo > 0 && nowWaveIndex + 1 != td.waveNo ) continue; 
                // リミット指定？（0以下の場合は無視） 
                if( td.rankMin > 0 && ( nowStageLv < td.rankMin || nowStageLv > td.rankMax ) ) continue; 

                // チュートリアル開始 
                goTutorial( td ); 
                // チュートリアルを開始した場合は処理を返す 
                if( CheckTutorial() ) return false; 
            } 
        } 
        return false; 
    } 
    private IEnumerator waitTutorialWaveStart() 
    { 
        yield break; 
    } 

    /// <summary>
    /// A current WaveWait or TurnWait phase is advanced here and true is returned; any other phase,
    /// or no table data, returns false.
    /// </summary>
    private bool startTutorialPreShot() 
    { 
        if ( debugNoTutorialCheck ) return false; 
        if( nowTutorialData != null ) 
        { 
            switch( nowTutorialData.GetNowPhaseType( tutorialPhase ) ) 
            { 
                case TutorialPhaseType.WaveWait: 
                case TutorialPhaseType.TurnWait: 
                    startTutorialNextPhase(); 
                    return true; 
                default: 
                    return false; 
            } 
        } 
        return false; 
    } 
    /// <summary>
    /// A caller can yield on this to hold the shot while the current phase is a non-interactive one
    /// (wave wait, info, wait, or a camera move); it ends when another phase starts or the tutorial
    /// stops.
    /// </summary>
    private IEnumerator waitTutorialPreShot() 
    { 
        if( nowTutorialData != null ) 
        { 
            bool loopflg = true; 
            while( tutorialType != 0 && loopflg ) 
            { 
                switch( nowTutorialData.GetNowPhaseType( tutorialPhase ) ) 
                { 
                    case TutorialPhaseType.WaveWait: 
                    case TutorialPhaseType.Info: 
                    case TutorialPhaseType.Wait: 
                    case TutorialPhaseType.CameraPos: 
                    case TutorialPhaseType.CameraPlayer: 
                        yield return null; 
                        break; 
                    default: 
                        loopflg = false; 
                        break; 
                } 
            } 
        } 
        yield break; 
    } 

    /// <summary>
    /// Starts the server-id loss tutorial (type 13, phase 500) only after the forced tutorial is
    /// done and before BattleLose is marked done.
    /// </summary>
    private bool startTutorialLose() 
    { 
        if ( debugNoTutorialCheck ) return false; 
        // 強制チュートリアル完了済みで、敗北チュートリアル未完了なら開始 
        if( CheckForceTutorialFinish() && !CheckTutorialFinish( NorvaLix.TutorialsType2.BattleLose ) ) 
        { 
            startTutorial( 13, 500 ); 
            return true; 
        } 
        return false; 
    } 
    /// <summary>
    /// Waits frame by frame for as long as the type 13 tutorial is running.
    /// </summary>
    private IEnumerator waitTutorialLose() 
    { 
        if ( CheckTutorialType( 13 ) ) 
        { 
            while ( CheckTutorialType( 13 ) ) 
            { 
                yield return new WaitForEndOfFrame(); 
            } 
        } 
        yield break; 
    } 

    private bool startTutorialContinueSelect() 
    { 
        return false; 
    } 
    private IEnumerator waitTutorialContinueSelect() 
    { 
        yield break; 
    } 

    private IEnumerator startTutorialPhaseWait() 
    { 
        // Parameter 0 is in milliseconds, so 1500 waits 1.5 seconds.
        float waitTime = nowTutorialData.GetData( tutorialPhase, 0 ) * 0.001f; 
        yield return new WaitForSeconds( waitTime ); 
        startTutorialNextPhase(); 
    } 
    private IEnumerator startTutorialPhaseInfo() 
    { 
        // Parameter 0 is the help picture id, and parameters 2 and 3 are the waits in milliseconds
        // before and after it; parameter 1 is not read here.
        int pictId = nowTutorialData.GetData( tutorialPhase, 0 ); 
        float startWaitTime = nowTutorialData.GetData( tutorialPhase, 2 ) * 0.001f; 
        float endWaitTime = nowTutorialData.GetData( tutorialPhase, 3 ) * 0.001f; 
        yield return new WaitForSeconds( startWaitTime ); 
        // Yielding on the nested coroutine holds this phase until the popup is closed.
        yield return StartCoroutine( "StartDrawTutorial", pictId ); 
        yield return new WaitForSeconds( endWaitTime ); 
        startTutorialNextPhase(); 
    } 
    private IEnumerator startTutorialPhaseCameraPos() 
    { 
        // Positions and camera size are stored in hundredths, so 250 becomes 2.5; the blend and
        // wait times are in milliseconds.
        float y = nowTutorialData.GetData( tutorialPhase, 0 ) * 0.01f; 
        float z = nowTutorialData.GetData( tutorialPhase, 1 ) * 0.01f;
        float csize = nowTutorialData.GetData( tutorialPhase, 2 ) * 0.01f; 
        float htime = nowTutorialData.GetData( tutorialPhase, 3 ) * 0.001f; 
        float waitTime = nowTutorialData.GetData( tutorialPhase, 4 ) * 0.001f; 
        Vector3 pos = new Vector3( 0.0f, y, z ); 
        // A size of 1.0 or less, including an unset 0, keeps the current camera size.
        csize = csize > 1.0f ? csize : GetCameraScr().GetNowCameraSize(); 
        // The phase does not wait for the camera move itself; it advances after waitTime, which
        // can be shorter or longer than htime.
        GetCameraScr().SetAutoCameraToPosition( pos, csize, htime, false, false ); 
        yield return new WaitForSeconds( waitTime ); 
        startTutorialNextPhase(); 
        yield break; 
    } 
    private IEnumerator startTutorialPhaseCameraPlayer() 
    { 
        // Parameter 0 is the move time and parameter 1 the wait before the next phase, both in
        // milliseconds.
        float htime = nowTutorialData.GetData( tutorialPhase, 0 ) * 0.001f; 
        float waitTime = nowTutorialData.GetData( tutorialPhase, 1 ) * 0.001f; 
        GetCameraScr().SetAutoCameraToPlayerArea( htime, false ); 
        yield return new WaitForSeconds( waitTime ); 
        startTutorialNextPhase(); 
        yield break; 
    } 
    private IEnumerator startTutorialPhasePullInfo() 
    { 
        // y and z are in hundredths; for example, 50 and 200 give a shoot vector of (0, 0.5, 2.0).
        float y = nowTutorialData.GetData( tutorialPhase, 0 ) * 0.01f; 
        float z = nowTutorialData.GetData( tutorialPhase, 1 ) * 0.01f; 
        // The shot length for the guided pull is fixed at 11.
        float shootLen = 11.0f; 
        // シュートベクトル設定 
        Vector3 shootVector = new Vector3( 0.0f, y, z ); 
        nowShotPlayer.SetTutorialShootVector( shootVector, shootLen ); 
        // アニメーション表示設定 
        Vector3 animeVector = new Vector3( -shootVector.z, -shootVector.y, 0.0f ); 
        Vector3 anchorOffset = new Vector3( 0.03f, -0.12f, 0.0f ); 
        battleSystemGUI.StartTutorial( NorvaLixTutorialGUI.TutorialAnime.Pull, nowShotPlayer.GetTransform(), anchorOffset, animeVector ); 
        // 引っ張ったら終了する 
        while ( nowShotPlayer == null || nowShotPlayer.GetNowMode() != NorvaLix.CharaMode.Pull ) 
        { 
            // Checked every frame until the shooting player enters Pull mode, so the phase only
            // advances once the player actually pulls.
            yield return new WaitForEndOfFrame(); 
        } 
        // The pull guide animation is stopped before advancing, so it does not stay on screen
        // during the next phase.
        battleSystemGUI.StopTutorial(); 
        startTutorialNextPhase(); 
    } 
}
