/*
 * Routes the stage-select screen's button taps and the device back key to the shared manager
 * `sManager`, choosing an action from its current `StagePhase`. The back key arrives through a
 * static input event, which `OnEnable` subscribes to and `OnDisable` removes.
 * `inputBackButtonEvent` runs a chain of guards, then closes whichever popup or list matches the
 * phase, often by calling `TapBackButton`. Two flags, `WaitTapBackKey` and `WaitTapBackButton`,
 * are set when input is accepted and cleared by short timed coroutines, so repeated taps in that
 * window are dropped; `CheckWaitTap` reports both flags. Menu buttons pass phase guards and then
 * `TapMenuButton(string)`, which maps a name to an added scene or a phase change. The
 * friend-status view is faded in by `ChangeFriendStatus` and torn down by `WaitSceneReStart`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ボタンイベント関連
public class GoeStageSelectMenuController : MonoBehaviour
{
    /// <summary>
    /// Every handler dereferences this manager for phase, popups and sub-controllers, so it must be
    /// assigned before any button or back-key input arrives.
    /// </summary>
    public GoeStageSelectManager sManager;

    /// <summary>
    /// True while back-key input is ignored. Set by `inputBackButtonEvent`, `SetWaitTapBackKey` and
    /// the ranking refresh in `TapMenuOpenButton`; cleared by `WaitTapBackKeyFunc`,
    /// `WaitSetWaitTapBackKey` or `StartPostGetLimitRankingData`.
    /// </summary>
    bool             WaitTapBackKey       = false;
    /// <summary>
    /// True for 0.31 seconds after `TapBackButton` or `SetWaitTapBackButton`; while set,
    /// `TapBackButton` returns at once.
    /// </summary>
    bool             WaitTapBackButton    = false;
    static Dictionary<string, int>	bbm	= new Dictionary<string, int>();

    //////////////////////////////////////////////////////////////
    //コールバック前準備
    void OnEnable()
    {
        // The event is static, so it outlives this component; pairing this with the removal in
        // `OnDisable` stops a disabled or destroyed object from receiving back-key calls.
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

    //////////////////////////////////////////////////////////////
    //コールバック前準備
    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }

    // 押されて不味いボタンを一時的に使えなくする
    public void SetWaitTapBackButton()
    {
        // Checking the flag first means at most one clearing coroutine runs at a time, so the 0.31
        // second window is not cut short or stacked by repeated calls.
        if(WaitTapBackButton == false)
        {
            WaitTapBackButton = true;
            StartCoroutine( WaitTapBackButtonFunc() );
        }
    }

    //戻るボタン
    public void TapBackButton()
    {
        //シーン遷移中は無効
        if( sManager.IsResume == true ) return;

        //攻略一覧表示中は検索への戻りボタンを無効にする
        if( sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_STAGE ) return;

        //既にボタンが押されていたら無効
        if( WaitTapBackButton == true ) {
			return;
		}

        //戻るボタン
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.EVENT_STAGE_LIST)
        {
            // From the event stage list, this branch hides the mask, re-enables map dragging, runs
            // `BackButtonTween` with false, disables the list and returns to `SELECT_STAGE`.
            sManager.UpdateMask(false);
            sManager.UpdateDragStageState(true);
            sManager.BackButtonTween.Play(false);
            sManager.EventStageList.DisabledEvenstStageList();
            sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
        }
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.RANK_LIST)
        {
            sManager.UpdateMask(false);
            // During the tutorial, map dragging is left disabled after closing the rank list; it
            // is re-enabled only outside the tutorial.
            if (sManager.sTutorialManager.IsTutorial == true)
            {
                sManager.UpdateDragStageState(false); 
            }
            else
            {
                sManager.UpdateDragStageState(true);
            }
            sManager.BackButtonTween.Play(false);
            sManager.RankListController.DisabledRankList();
            sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);

            // The tutorial step is stepped back only after the phase has returned to
            // `SELECT_STAGE`, so the tutorial sees the restored phase.
            if (sManager.sTutorialManager.IsTutorial == true)
            {
                sManager.sTutorialManager.BackTutorialStep();
            }
        }
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SELECT_BACKER)
        {
            //遷移先の位置を決める
            sManager.BattlePlanTween.from = new Vector3(-1512.0f, 0.0f, 0.0f);
            // The battle panel slides from x = -1512 back to 0. The `PARTY_INFO` branch below
            // slides from -3024 to -1512, so each back step moves the panel by one 1512-unit
            // offset.
            sManager.BattlePlanTween.to = Vector3.zero;
            // `Reset` comes before `Play` so the tween restarts from the `from` value just
            // assigned rather than from where it last stopped.
            sManager.BattlePlanTween.Reset();
            sManager.BattlePlanTween.Play(true);
            sManager.BackButtonTween.Play(false);
            
            // Range checking on backer selection is stopped when leaving it; the `PARTY_INFO`
            // branch sets this back to false when it returns to backer selection.
            sManager.SelectBacker.Range.StopCheckRange = true; 
            sManager.UpdateMask(false);
            sManager.PartyVerification.InitNaviticketStatus = true;
            if (sManager.sTutorialManager.IsTutorial == true)
            {
                sManager.UpdateDragStageState(false);
            }
            else
            {
                sManager.UpdateDragStageState(true);
            }

            sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
            // `WaitSelectBackerErase` is invoked by name 0.3 seconds later, so the backer panels
            // are disabled only after the slide has had time to run. Renaming that method breaks
            // this string without a compile error.
            Invoke("WaitSelectBackerErase", 0.3f);
            if (sManager.sTutorialManager.IsTutorial == true)
            {
                sManager.sTutorialManager.BackTutorialStep();
            }
        }
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.PARTY_INFO)
        {
            //遷移先の位置を決める
            sManager.BattlePlanTween.from = new Vector3(-3024.0f, 0.0f, 0.0f);
            sManager.BattlePlanTween.to = new Vector3(-1512.0f, 0.0f, 0.0f);
            sManager.BattlePlanTween.Reset();
            sManager.BattlePlanTween.Play(true);
            sManager.BackButtonScr.StartChangeEffect(2014008);
            sManager.SelectBacker.StartBaseMove();
            sManager.SelectBacker.Range.StopCheckRange = false; 
            // Unlike the other branches, this one sets `StagePhase` and `PopUpPhase` directly to
            // `SELECT_BACKER` instead of going through `ChangeStagePhase`.
            sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_BACKER;
            sManager.PopUpPhase = NorvaLix.STAGE_PHASE.SELECT_BACKER;
            // `NowIndex` is one less than `SelectDeck`, so deck 1 maps to index 0.
            sManager.PartyVerification.NowIndex = GoeDynamicStatusManager.Instance.SelectDeck - 1;
            
            if (sManager.sTutorialManager.IsTutorial == true)
            {
                sManager.sTutorialManager.BackTutorialStep();
            }
            // The flag is raised before the controller's `WaitBattlePanelTween` coroutine starts,
            // so it is already true on that coroutine's first frame.
            sManager.WaitBattlePanelTween = true;
            sManager.PartyVerification.InitNaviticketStatus = false;
            StartCoroutine(sManager.sController.WaitBattlePanelTween());
        }
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST )
        {
            sManager.UpdateMask(false);

            sManager.UpdateDragStageState( true );
            sManager.BackButtonTween.Play(false);
            sManager.StageSelectList.CloseSelectStageList();
            sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
        }
        
        // The lock starts after every branch, including when no phase matched, so any tap on the
        // back button blocks a second one for 0.31 seconds.
        if (WaitTapBackButton == false)
        {
            WaitTapBackButton = true;
            StartCoroutine( WaitTapBackButtonFunc() );
        }
    }

    /// <summary>
    /// Opens the event stage list only from `SELECT_STAGE`. It is ignored during resume or while
    /// the manager's task list is non-empty; both phase arguments are `EVENT_STAGE_LIST`.
    /// </summary>
    public void TapEventButton()
    {
        //シーン遷移中は無効
        if (sManager.IsResume == true) return;

        if (sManager.GetTask().Count > 0) return;

        if (sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE) return;
          
        sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.EVENT_STAGE_LIST, NorvaLix.STAGE_PHASE.EVENT_STAGE_LIST);
    }

    public void TapMenuOpenButton()
    {
		//シーン遷移中は無効
		if( sManager.IsResume == true ) return;

		// Pending tasks block only opening the menu. When the menu is already open, it can still
		// be closed while tasks are queued.
		if( sManager.MenuPanelController.GetMenuState() == GoeMenuPanelController.MENU_STATE.CLOSE )
		{
			if( sManager.GetTask().Count > 0 ) {
				return;
			}
		}

		// Menu toggling is allowed only from the map itself (`SELECT_STAGE`) or from an open menu
		// (`MENU_OPEN`).
		if(	sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE 
		&&	sManager.StagePhase != NorvaLix.STAGE_PHASE.MENU_OPEN ) {
			return;
		}

		if ( sManager.MenuPanelController.GetMenuState() == GoeMenuPanelController.MENU_STATE.CLOSE ) 
		{
			// When a limited ranking is active (ID above 0) and the interval has passed since the
			// last request, ranking data is fetched before the menu opens. For example, with an
			// interval of 60, a last request at 100 and `Time.time` at 170, the difference is 70,
			// which is at least 60, so a refresh runs.
			if( GoeDynamicStatusManager.Instance.InSessionLimitRankingID > 0 
				&& Time.time - GoeDynamicStatusManager.Instance.requestRankingWorldMapTime >= sManager.RequestLimitRankingOverInterval )
			{
				// Back-key input is locked and a popup mask covers the screen until
				// `StartPostGetLimitRankingData` finishes the fetch.
				WaitTapBackKey = true;
				
				GoeMaskManager.Instance.OpenMaskCollider( GoeMaskManager.MaskType.PopUpMask );
				
				GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime = -300.0f;

				StartCoroutine( StartPostGetLimitRankingData() );
			}
			else 
			{
				sManager.MenuPanelController.TapMenuButton();
			}
		}
		else
		{
			sManager.MenuPanelController.TapMenuButton();
		}
    }

	/// <summary>
	/// Waits for the network fetch to complete, then releases the back-key lock and mask before
	/// toggling the menu. This coroutine is started by reference, so `StopCoroutine` by name in
	/// `SetWaitTapBackKey` does not stop it.
	/// </summary>
	private IEnumerator StartPostGetLimitRankingData()
	{
		yield return StartCoroutine( sManager.sNetwork.GetLimitRankingData() );
		
		WaitTapBackKey = false;
		
		GoeMaskManager.Instance.CloseMask( GoeMaskManager.MaskType.PopUpMask, 0.0f );
		
		sManager.MenuPanelController.TapMenuButton();
	}

    /// <summary>
    /// If the ticket-purchase tutorial flag is still 0, help popup 1011 is shown instead of the
    /// ticket scene. Closing that popup goes through `CloseTutorial` and then
    /// `FinSaveUserTutorial`, which opens the ticket scene.
    /// </summary>
    public void TapTicketButton( GameObject gameObject )
    {
		//シーン遷移中は無効
		if( sManager.IsResume == true ) return;

        //アイテム購入チュートリアル終了前にチケット購入に進んだ場合はポップアップを出してチュートリアル達成とする
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.BuyTicket) == 0 )
        {
            CallBack.TutorialCallBack callBack = CloseTutorial;
            GoePopUpManager.Instance.DrawHelp(1011, callBack); //"さあ、ちからの源泉"

            return;
        }

		TapMenuButton( "Ticket" );
    }

    // 旧アイテム購入チュートリアルを閉じた場合の処理
    private void CloseTutorial()
    {
        // The tutorial is marked done locally first, then saved; the ticket scene opens only from
        // the save callback.
        GoeUserStatusManager.Instance.SetTutorialsList((int)NorvaLix.TutorialsType2.BuyTicket);
        CallBack.NetWorkCallBack CallBack = FinSaveUserTutorial;
        GalreBexVariable.Instance.SaveUserTutorial(CallBack);
    }

    // 旧アイテム購入チュートリアルを閉じた場合の処理 ネットワークコールバック
    private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
    {
        // `eCode` is not read, so the ticket scene opens for every error code the save returns.
        TapMenuButton("Ticket");
    }



    /// <summary>
    /// This handler has more guards than `TapTicketButton`: pending tap locks and several
    /// transition phases block it. The tutorial popup is shown here only when a tutorial is running
    /// and the ticket-purchase flag is still 0.
    /// </summary>
    public void TapLimitedSaleButton(GameObject gameObject)
    {
        //シーン遷移中は無効
        if (sManager.IsResume == true) return;

        // This uses the lock check of the menu controller referenced by `sManager`, which covers
        // both the back-key and back-button locks.
        if (sManager.sMenuController.CheckWaitTap() == true) return;
        //入力禁止中なら無効
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SCENE_MOVE) return;

        //検索画面に移動中なら無効
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ADD_SCENE) return;

        //攻略一覧表示中は無効
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_STAGE) return;
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.GOTO_BATTLE) return;


        //アイテム購入チュートリアル終了前にチケット購入に進んだ場合はポップアップを出してチュートリアル達成とする
        if (sManager.sTutorialManager.IsTutorial == true && GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.BuyTicket) == 0)
        {
            CallBack.TutorialCallBack callBack = CloseTutorialLimitedSale;
            GoePopUpManager.Instance.DrawHelp(1011, callBack); //"さあ、ちからの源泉"

            return;
        }

        TapMenuButton("PackageItem");
    }

    // 旧アイテム購入チュートリアルを閉じた場合の処理
    private void CloseTutorialLimitedSale()
    {
        // Same sequence as `CloseTutorial`, but the save callback opens the package item list
        // instead of the ticket scene.
        GoeUserStatusManager.Instance.SetTutorialsList((int)NorvaLix.TutorialsType2.BuyTicket);
        CallBack.NetWorkCallBack CallBack = FinSaveUserTutorialLimitedSale;
        GalreBexVariable.Instance.SaveUserTutorial(CallBack);
    }

    // 旧アイテム購入チュートリアルを閉じた場合の処理 ネットワークコールバック
    private void FinSaveUserTutorialLimitedSale(GalreBex.ErrorCode eCode)
    {
        TapMenuButton("PackageItem");
    }

    /// <summary>
    /// The same controller call both opens and closes help, so it is allowed only from the map or
    /// while help is already open.
    /// </summary>
    public void HelpOpenClose( GameObject gameObject )
    {
		if( sManager.IsResume )
		{
			return;
		}

        if (sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE &&
			sManager.StagePhase != NorvaLix.STAGE_PHASE.OPEN_HELP)
        {
            return;
        }

        sManager.sController.StartHelpOpenClose();
    }


	public void TapSlotButton() 
	{
		// The main frame index is reset to -1 before entering the slot scene.
		GoeDynamicStatusManager.Instance.EventSlotMainFrameIndex = -1;

		this.TapMenuButton( "Slot" );
	}

	/// <summary>
	/// The tapped object's name is the key, so renaming a button object in the scene changes which
	/// case in `TapMenuButton(string)` runs.
	/// </summary>
	public void TapMenuButton( GameObject gameObject )
    {
        string name = gameObject.name;
		TapMenuButton( name );
    }

	/// <summary>
	/// Dispatches a menu name to a scene or phase change after rejecting resume and transition
	/// phases. Names with no matching case pass the guards and do nothing, apart from the "Info"
	/// and "Ranking" side effects.
	/// </summary>
	public void TapMenuButton( string name )
    {
		if( sManager.IsResume )
		{
			return;
		}

        //入力禁止中なら無効
		if( sManager.StagePhase == NorvaLix.STAGE_PHASE.SCENE_MOVE ) return;

        //検索画面に移動中なら無効
		if( sManager.StagePhase == NorvaLix.STAGE_PHASE.ADD_SCENE ) return;

        //異なる検索一覧
		if( sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_STAGE ) return;
		if( sManager.StagePhase == NorvaLix.STAGE_PHASE.GOTO_BATTLE ) return;

		///////////////////////
		//チュートリアル中のスロットメニュー侵入禁止
		if(	sManager.sTutorialManager.IsTutorial
		&&	name == "Slot" 
		&&	sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE ) {
			return;
		}

        // 通知ボタンを押したら、タブの通知カウントを0にする。
        if (name == "Info")
        {
            // Reading the news clears the unread count, and the panel is refreshed so its badge
            // updates at once.
            GoeDynamicStatusManager.Instance.NewNewsCount = 0;
            sManager.MenuPanelController.UpdateParamater();
        }

        // ランキングを押したら、イベントモード中なら元のランキング表示に戻す。
		if( name == "Ranking" ) 
		{
			// Only "Ranking" clears the limited ranking ID. "LimitRanking" opens the same scene
			// with the ID kept.
			GoeDynamicStatusManager.Instance.LimitRankingDataID = 0;
		}

        switch (name)
        {
            case "Item":
                sManager.MenuPanelController.ChangeMenuButtonDraw(GoeMenuPanelController.MENU_TYPE.ITEM);
                break;

            case "Friend":
                sManager.MenuPanelController.ChangeMenuButtonDraw(GoeMenuPanelController.MENU_TYPE.FRIEND);
                break;

            case "AchiveMentItem":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.ACHIEVEMENT_LIST));
                break;

            case "Slot":
				StartCoroutine( sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.SLOT) );
                break;

            case "Other":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.OTHER));
                break;

            case "Info":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.INFOLIST));
                break;

            case "Ranking":
				StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.RANKING));
                break;

            case "LimitRanking":
				StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.RANKING));
                break;

            case "EquipUpGrade":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.EQUIP));
                break;

            case "Party":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.MEMBER_CHANGE));
                break;

            case "MemberUpGrade":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.MEMBER_UPGRADE));
                break;

            case "FriendList":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.FRIEND_LIST));
                break;

            case "AddFriend":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.ADD_FRIEND));
                break;

            case "ItemSell":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.ITEMSELL));
                break;

            case "Ticket":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.TICKET));
                break;

            case "Mixed":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.MIXED));
                break;

            case "Search":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.EMPLOYEESEARCH));
                break;

            case "CharacterHelp":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.CHARACTER_HELP));
                break;

            case "FriendInfo":
                DrawFriendStatus();
                break;

            case "RecipeList":
                // Unlike the scene cases, the recipe list is a phase on this screen rather than an
                // added scene.
                sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.RECIPE_LIST, NorvaLix.STAGE_PHASE.RECIPE_LIST);
                break;

            case "CasinoSlot":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.CASINO_SLOT));
                break;

            case "CasinoPoker":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.CASINO_POKER));
                break;

            case "CasinoPrize":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.CASINO_PRIZE));
                break;

            case "MemberPlusOne":
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.MEMBER_PLUS_ONE));
                break;

			case "PackageItem":
				// The package list reuses the `TICKET` scene; this flag, set first, is what
				// distinguishes it from a plain "Ticket" tap.
				GoeDynamicStatusManager.Instance.gotoDirectPackageItemList = true;
                StartCoroutine(sManager.sController.ChangeAddingScene(GoeSceneManager.SCENE.TICKET));
                break;
        }
    }

    //バッカーが選ばれなかった時
    public void WaitSelectBackerErase()
    {
        // Runs 0.3 seconds after the back slide started in `TapBackButton`; it hides the help
        // camera and disables the backer and party panels.
        sManager.HelpCamera.gameObject.SetActive(false);
        sManager.SelectBacker.DisabledSelectBacker();
        sManager.PartyVerification.DisabledPartyVerification();
    }

    //フレンドのステータスを表示する
    private void DrawFriendStatus()
    {
        // Reads "friend_cd" from the friend currently chosen on backer selection.
        int FriendCD = (int)sManager.SelectBacker.SelectFriendData["friend_cd"];
        DrawFriendStatus( FriendCD );
    }

    public void DrawFriendStatus( int cd )
    {
        StartCoroutine(ChangeFriendStatus(cd));
    }

    /// <summary>
    /// Only one friend-status view exists at a time; a second request while one is shown ends at
    /// once. The sequence is: enter `SCENE_MOVE`, black out for FadeTime + 0.2 seconds (0.7 for a
    /// FadeTime of 0.5), switch to `ADD_SCENE`, then build the view.
    /// </summary>
    public IEnumerator ChangeFriendStatus(int cd)
    {
        //追加シーン待機中だった場合は何もしない
        if (sManager.FriendStatus != null) yield break;

        // シーン遷移へ
        sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SCENE_MOVE, sManager.PopUpPhase);
        sManager.sMiscellaneous.StartSceneMoveFunc();

        // フェードアウト
        yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime + 0.2f) );
		
        //入力禁止を戻す
        sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.ADD_SCENE,sManager.PopUpPhase);
        sManager.sMiscellaneous.EndSceneMoveFunc();

		// BGのチェック
		sManager.sResumeController.CheckDisabledScene();

        // 追加シーンへ
        sManager.FriendStatus = Instantiate(sManager.FriendStatusPrefab);
        if (sManager.FriendStatus != null)
        {
            //親をセット
            sManager.FriendStatus.transform.parent = sManager.transform;
            sManager.FriendStatus.transform.localScale = Vector3.one;

            GoeFrinedStatus Scr = sManager.FriendStatus.GetComponent<GoeFrinedStatus>();
            // "EraseFriendStatus" is passed as a method name, together with this component's
            // transform. In this class, `EraseFriendStatus` is not called anywhere except through
            // this string, so renaming it breaks the view's teardown.
            Scr.StartDrawFriendStatus(cd, transform, "EraseFriendStatus", new Vector3(0, 0, -700.0f));
            Scr.NotEndFadeIn = true;
        }
    }

    private void EraseFriendStatus()
    {
        // Teardown runs as a coroutine because restoring the UI must finish before the view is
        // destroyed.
        StartCoroutine(WaitSceneReStart());
    }
    /// <summary>
    /// The UI is restarted and the ticker rebuilt first; then either the resumed scene is updated
    /// or a resume check starts. Next the view is destroyed, and the reference is cleared so
    /// `ChangeFriendStatus` can run again. Fade-in comes last.
    /// </summary>
    private IEnumerator WaitSceneReStart()
    {
        yield return StartCoroutine(sManager.sMiscellaneous.ReStartUIFunc());

        // ティッカーを再設定
		sManager.TickerController.SetupTicker();

		//ステージ開始後ならmostが動き出す
		if ( sManager.AfterResume ) {
			// `AfterResume` is cleared before updating, so this branch runs only once per resume.
			sManager.AfterResume = false;
			sManager.sResumeController.UpdateResumeScene();
		}
		//最初はリザルトが終わった時にここから入る
		else {
			sManager.sResumeController.StartResumeCheck();
		}

		//撤去
        Destroy(sManager.FriendStatus );
        // Clearing the reference matters because `ChangeFriendStatus` refuses to start while it is
        // non-null.
        sManager.FriendStatus = null;

        // フレンド申請一覧でフレンドを見た場合は、新しい一覧を表示する。
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.FRIEND_REQUEST)
        {
            // When the friend was opened from the friend-request popup, that panel is
            // reinitialised to show the current list.
            sManager.AddFriend.InitPanel();
        }

        //フェードイン
		GoeFadeSingleton.Instance.FadeIn( GoeDynamicStatusManager.Instance.FadeTime );
    }

    //キャンペーンマークを更新する
    public void UpdateCampaignMark()
    {
        // `NewTicketSprite` and `SlotCampaignMenuSprite` are hidden on every call. The slot
        // campaign icon follows the slot campaign flag.
        sManager.NewTicketSprite.enabled = false;
        if (GoeDynamicStatusManager.Instance.SlotData.GetSlotCampaignFlag() == true)
        {
            sManager.SlotCampaignBRSprite.enabled = true;
        }
        else
        {
            sManager.SlotCampaignBRSprite.enabled = false;
            // With no slot campaign running, the stored icon flag is reset from 1 to 0.
            if (GoeUserStatusManager.Instance.GetSlotEventCampaignIconFlg() == 1)
            {
                GoeUserStatusManager.Instance.SetSlotEventCampaignIconFlg(0);
            }
        }

        //リミテッド・オファー
        sManager.PackageItemButton.SetActive(false);
        // The package button starts hidden and is shown only when the map campaign check passes;
        // it then takes its atlas from the dynamic status, or `GUI16bit` when none is set.
        if (sManager.sMiscellaneous.CheckEnableWorldMapCampainButton() == true)
        {
	        sManager.PackageItemButton.SetActive(true);
	        // キャンペーンボタンの日付対応
	        if (GoeDynamicStatusManager.Instance.WorldMapCampainButtonAtlas != null)
	        {
		        sManager.WorldMapCampainButtonImage.target.atlas = GoeDynamicStatusManager.Instance.WorldMapCampainButtonAtlas;
	        }
	        else
	        {
		        sManager.WorldMapCampainButtonImage.target.atlas = sManager.GUI16bit;
	        }
	        sManager.WorldMapCampainButtonImage.normalSprite = "bt_package_worldmap_a";
	        sManager.WorldMapCampainButtonImage.hoverSprite = "bt_package_worldmap_b";
	        sManager.WorldMapCampainButtonImage.pressedSprite = "bt_package_worldmap_b";
        }
        

        // スロットキャンペーンチケットボタン
        sManager.SlotCampaignMenuSprite.enabled = false;
    }

    //素材購入割引表示を更新する
    public void UpdateUpgradeCostOff()
    {
        // Every cost-off and campaign icon is hidden, and the mixed-item appeal is cleared with
        // false, so after this call none of these indicators show.
        sManager.ItemCostOffPopUp.enabled = false;
        sManager.MemberCostOffPopUp.enabled = false;
        sManager.RecipeListCampaignIcon.enabled = false;
        sManager.sDecision.CheckItemMixedAppeal(false); // 訴求ボタンはここから削除
        sManager.ItemMixedCampaignIcon.enabled = false;
        sManager.ItemMixedCampaignIcon2.enabled = false;
    }

    //検索結果を更新する
    public void UpdateSearchStatus()
    {
        // A token of -1 means no search is running and the status is hidden. Otherwise the end
        // time is split into date parts, the remaining time is computed, and the label shows text
        // 2090084 when it is 0 or less, or text 2019008 while time remains.
        if( GoeDynamicStatusManager.Instance.SearchToken == -1 ){
            //停止中
            sManager.SearchStatus.SetActive(false);
        }
        else{
            //検索中
            sManager.SearchStatus.SetActive(true);

            int year;
            int month;
            int day;
            int hour;
            int min;
            int sec = 0;
            GoeGenericFunction.Instance.GetFreeWordNotificationYMD(GoeDynamicStatusManager.Instance.SSD.SearchEndTime,
                                                                     out year, out month,out day,out hour,out min,out sec);
            
            int RemainingTime = GoeGenericFunction.Instance.GetReainingTime(year,month,day,hour,min,sec);
            if( RemainingTime <= 0 ){
                //探し終わった
                sManager.SearchStatusLabel.text = GoeDataTableManager.Instance.GetText(2090084);
            }
            else{
                //探し中
                sManager.SearchStatusLabel.text = GoeDataTableManager.Instance.GetText(2019008);
            }
        }
    }

    // マスクをタップしたコールバック
    public void TapMaskScreen()
    {
        // Tapping the mask goes through the same handler as the back key, so it shares all of its
        // guards and its lock.
        inputBackButtonEvent();
    }


    ////////////////////////////////////////////////////////////////
    // 戻るボタンを押したら。
    private void inputBackButtonEvent()
    {
		// The guards run in order: lock, resume, an open popup, transition phases, the recipe
		// list, battle start and the slot popup. Any one of them drops the input without playing a
		// sound or starting the lock.
		if( WaitTapBackKey )
		{
			return;
		}

		if(sManager.IsResume) 
		{
			return;
		}

		if( GoePopUpManager.Instance.CheckDrawPopUp() )
		{
			return;
		}

        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ADD_SCENE)
        {
            return;
        }

        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SCENE_MOVE)
        {
            return;
        }

        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.RECIPE_LIST)
        {
            return;
        }

        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.GOTO_BATTLE)
        {
            return;
        }

        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP)
        {
            return;
        }

        //チュートリアル
        //バッカー選択画面この画面だけ戻ることを出来るようにしてます
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.PARTY_INFO)
        {
            // In `PARTY_INFO`, back is allowed once the `FinishTutorial` flag is non-zero, even
            // while a tutorial is running. In every other phase, a running tutorial blocks back.
            if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0)
            {
                return;
            }
        }
        else if (sManager.sTutorialManager.IsTutorial == true)
        {
            //チュートリアル中は閉じるボタンでポップアップを落とせないbug9086
            return;
        }

        //実績再利用ポップアップ表示中はポップアップを閉じない
        if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR)
        {
            // On the achievement-clear popup, back is ignored while `ItemGetEndPerform` is true.
            if (sManager.AchievementClearPopUp.ItemGetEndPerform == true) return;
        }

		//画面読み込み開始後はバグ防止
		if( sManager.WaitWorldMapSceneReStart )
		{
			return;
		}


        //何かを押した
		WaitTapBackKey = true;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);

		//検索
        if (sManager.WebViewerScr != null){
            // Overlays are checked before phases: web viewer, search-end popup, medal popup, item
            // notice, then skill preview. Only the first match is closed.
            sManager.WebViewerScr.CloseDestroy();
        }
        //終了ポップアップ
        else if (sManager.DrawSearchEndPopUp == true)
        {
            sManager.SearchEndPopUp.TapOkButton();
        }
        // 勲章が入れたときのポップアップ
        else if (sManager.DrawMedalGetPopUp == true)
        {
            sManager.MedalGetPopUp.TapOkButton();
        }
        else if( sManager.DrawItemMasterNotice == true )
        {
            sManager.ItemMasterNotificationPopUp.TapMaskClose();
        }
        //フレンドヘルプ一発言葉バルーン 
        else if (sManager.SelectBacker.NPCFriendBase != null && sManager.SelectBacker.NPCFriendBase.DrawSkillPreView == true)
        {
            sManager.SelectBacker.NPCFriendBase.srcSkillPrevie.TouchSkillPreviewPause();
        }
		//チケット購入リスト
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.EVENT_STAGE_LIST ){
			// These list and backer phases reuse `TapBackButton`, which also starts its own 0.31
			// second button lock.
			TapBackButton();
		}
		//協力時バッカー選択
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.SELECT_BACKER ){
			TapBackButton();
		}
		//協力時バッカー選択後
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.PARTY_INFO  ){
			TapBackButton();
		}
		//ランキング
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.RANK_LIST ){
			TapBackButton();
		}
		//世界マップでの迷宮選択リスト
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST ){
			TapBackButton();
		}
		//ゲーム内メッセージ
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.GENERIC_MESSAGE ){
			sManager.GenericMessagePopUp.TapBackKey();
		}
		//メニュー開いた
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.MENU_OPEN ){
			sManager.MenuPanelController.TapMenuButton();
		}
        //不足ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.NEED_COIN) {
            sManager.NeedCoin.TapCancelButton();
        }
        //迷宮選択画面のヘルプ表示中
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_HELP) {
            sManager.sController.StartHelpOpenClose();
        }
        //迷宮選択画面の迷宮コラボ案内表示中
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.COLLABORATION) {
            sManager.CollaborationPopUp.TapCancelButton();
		}
		//ログインボーナスポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.LOGIN_BONUS) {
            sManager.sPopUpController.TapLoginBonusdButton();
        }
        //未読メッセージポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.REQUEST_COUNT) {
            sManager.sPopUpController.TapAdminOkButton();
        }
        //新着情報件数ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.NEW_INFO_NUM) {
            sManager.sPopUpController.TapAdminOkButton();
        }
        //フレンド申請・承認ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.FRIEND_REQUEST) {
            sManager.sPopUpController.closeFriendRequest();
        }
        //レビューポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.WRITE_REVIEW)
        {
            sManager.sPopUpController.CloseDrawReView();
        }
        //フリーキャインボーナスポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.GET_FREE_TICKET)
        {
            sManager.sPopUpController.closeBonusPopUp();
        }
        //赤キャインボーナスポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.GET_RED_TICKET)
        {
            sManager.sPopUpController.closeBonusPopUp();
        }
        //課金期限切れポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.DRAW_LIMIT_USED) {
            sManager.sPopUpController.TapUsedOkButton();
        }
        //迷宮ランク制限ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_RANK6) {
            sManager.sPopUpController.startCloseRank6();
        }
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_RANK11) {
            sManager.sPopUpController.startCloseRank11();
        }
        //限定スロット制限ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.PREMIUM_SLOT_LIMIT) {
            sManager.sPopUpController.TapClosePremiumSlotLimit();
        }
        //初課金情報ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.FIRST_BILLING_INFO) {
            sManager.sPopUpController.TapCloseFirstBillingInfo();
        }
        //実績達成リザルトポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR) {
            sManager.AchievementClearPopUp.TapBackKey();
        }
        // 迷宮選択画面
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SELECT_STAGE)
        {
            sManager.sController.CheckBackSlotCheck();
        }
        //訴求アイテムデフォルト表示ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ITEM_MIXED_APPEAL) {
            sManager.ItemMixedOKPopUp.TapCloseButton();
        }
        //初課金情報ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.LIMIT_STAGE_CHECK) {
            sManager.FirstBillingCampaignInfoPopUp.TapCloseButton();
        }
		// 実績 迷宮対応
		else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ACHIEVEMENT_WITH_STAGE) {
			sManager.AchievementWithStageList.TapBackButton();
        }
		// ドロップアイテム一覧 迷宮対応
		else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.DROP_ITEM_WITH_STAGE) {
			sManager.DropItemWithStageList.TapBackButton();
		}
        // プロモーション広告ポップアップ
        else if (sManager.StagePhase == NorvaLix.STAGE_PHASE.AD_DISPLAY)
        {
            sManager.AdDisplayPopUp.TapOKButton();
        }
		// TC告知ポップアップ
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.TC_LIST_POPUP ) {
			sManager.TreasureChallengeSystemPopUp.TapOKButton();
		}
		// 目的素材ルートポップアップ
		else if( sManager.StagePhase == NorvaLix.STAGE_PHASE.TARGET_ITEM_ROOT ) {
			sManager.sPopUpController.CloseTargetItemRoot();
		}

		// Started by name so `SetWaitTapBackKey` can stop it with `StopCoroutine` using the same
		// string; a coroutine started by reference cannot be stopped by name.
		StartCoroutine( "WaitTapBackKeyFunc" );
    }

	//戻るボタンを扱えないようにする
	public IEnumerator WaitTapBackKeyFunc()
	{
		//メニューを開く時
		if( sManager.StagePhase == NorvaLix.STAGE_PHASE.MENU_OPEN ){
        	// The body runs at once up to this yield, so the phase is read after the dispatch
        	// above has acted. If the menu is open, the lock lasts 0.31 seconds; otherwise it
        	// lasts 0.71 seconds.
        	yield return new WaitForSeconds(0.31f); //早いと閉じる前のメニュー箇所をタップしてしまう。
		}
		//外部ページからの再開待ち
		else{
        	yield return new WaitForSeconds(0.71f); //早いと閉じる前のメニュー箇所をタップしてしまう。
		}

		// This clears the lock even if another path set it in the meantime; `SetWaitTapBackKey`
		// stops this coroutine to prevent that.
		WaitTapBackKey    = false;
	}

	//戻るボタンを扱えないようにする
	private IEnumerator WaitTapBackButtonFunc()
	{
		yield return new WaitForSeconds(0.31f); //早いと閉じる前のメニュー箇所をタップしてしまう。
		// Re-enables `TapBackButton` after the delay.
		WaitTapBackButton    = false;
	}

	//しばらく戻るボタンを無効
	public void SetWaitTapBackKey()
	{
		// Both name-started timers are stopped before the lock is restarted, so an older timer
		// cannot clear it early. The lock then lasts a fresh 0.31 seconds.
		StopCoroutine( "WaitTapBackKeyFunc" );
		StopCoroutine( "WaitSetWaitTapBackKey" );
		WaitTapBackKey = true;
		StartCoroutine("WaitSetWaitTapBackKey");
	}

    //しばらく戻るボタンを無効
    public IEnumerator WaitSetWaitTapBackKey()
    {
        yield return new WaitForSeconds(0.31f); //早いと閉じる前のメニュー箇所をタップしてしまう。
		WaitTapBackKey = false;
    }

    //入力できるか
    public bool CheckWaitTap()
    {
        // True if either lock is held. Returns false only when both the back key and the back
        // button are free.
        if (WaitTapBackKey == true) return true;
        if (WaitTapBackButton == true) return true;
        return false;
    }

    //目的素材ボタン タップ
    public void TapTargetItemButton()
    {
		//シーン遷移中は無効
		if( sManager.IsResume == true ) return;

		// The guards match `TapMenuOpenButton`: pending tasks block it only while the menu is
		// closed, and it is allowed only from `SELECT_STAGE` or `MENU_OPEN`.
		if( sManager.MenuPanelController.GetMenuState() == GoeMenuPanelController.MENU_STATE.CLOSE )
		{
			if( sManager.GetTask().Count > 0 ) {
				return;
			}
		}

		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE &&
			sManager.StagePhase != NorvaLix.STAGE_PHASE.MENU_OPEN)
		{
			return;
		}

		// The target recipe ID and the return flag are stored before the mixing scene is
		// requested.
		GoeDynamicStatusManager.Instance.ItemMixedAppealID = GoeOptionSettings.Instance.GetTargetMixedRecipeId();
		GoeDynamicStatusManager.Instance.IsBackWorldMapFromMixedCheck = true;

		// Both phases are forced to `SELECT_STAGE` before calling `TapMenuButton`, including when
		// this was tapped with the menu open.
		sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		sManager.PopUpPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;

		sManager.sMenuController.TapMenuButton("Mixed");
	}

	//目的素材ボタン 押下時（緑の素材を表示）
	public void PressTargetItemButton()
	{
		//シーン遷移中は無効
		if( sManager.IsResume == true ) return;

		if( sManager.MenuPanelController.GetMenuState() == GoeMenuPanelController.MENU_STATE.CLOSE )
		{
			if( sManager.GetTask().Count > 0 ) {
				return;
			}
		}

		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE &&
			sManager.StagePhase != NorvaLix.STAGE_PHASE.MENU_OPEN)
		{
			return;
		}

		// Opens the target-item route popup as a phase; the back key closes it through
		// `CloseTargetItemRoot`.
		sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.TARGET_ITEM_ROOT, NorvaLix.STAGE_PHASE.TARGET_ITEM_ROOT );
	}
}
