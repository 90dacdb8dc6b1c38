/*
 * Runs a screen where the player picks a supporter, a destination and an optional auxiliary item,
 * starts a timed search through a network call, shows the time left, and then either collects the
 * results or stops the search. A private SceneType value works as a state machine: tap handlers
 * and network callbacks set it, and TapBackButton, BackFunction, TapMask and Update branch on it.
 * Input is gated by TapPossibleCheck, which reads the WaitBack and StopTap flags; handlers set
 * these, and coroutines clear them after a short timer or once a tween stops. Selections are kept
 * in a local SSD that SceneInit copies from GoeDynamicStatusManager, and FinSearchStart writes
 * them back only after a successful start call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Unity also runs this component's callbacks in the editor, so OnEnable subscribes to the input
/// events there as well.
/// </summary>
[ExecuteInEditMode]
public class GoeEmployeeSearch : BriterenSceneBase
{
	/// <summary>
	/// Shown while a search token exists. UpdateSearchingRoot and WaitCloseStartCeckDialog activate
	/// it, and FinStopSearchPost hides it when the search is cancelled.
	/// </summary>
	public GameObject SearchingRoot;
	public GameObject ListRoot;
	public GameObject ResultRoot;
	/// <summary>
	/// UpdateSearchingInfo keeps exactly one of ResultButton and StopButton active, depending on
	/// whether time remains.
	/// </summary>
	public GameObject ResultButton;
	public GameObject StopButton;
	/// <summary>
	/// Slides between Vector3.zero (visible) and (0,1500,0) (moved away). The coroutines poll its
	/// enabled flag to detect the end of the slide.
	/// </summary>
	public TweenPosition MiniWindowTween;
	/// <summary>
	/// Play(true) shows the stop confirmation and Play(false) hides it. WaitCloseStopConfirmation
	/// polls enabled until the hide finishes.
	/// </summary>
	public TweenPosition StopConfirmaitionTween;
	public TweenPosition EndSearchNotificationTween;
	public UILabel SearchingTitle;
	public UILabel RemainingTime;
	public UILabel ResultTitle;
	public UIAnchor BackButtonAnchor;
	public GoeMaskAnimation ma;
	public float JudgeTapSecond = 0.3f;
    public GoeSearchSupporterInfo       SupporterInfo;
    public GoeSearchDestination         Destination;
    public GoeSearchAuxiliaryItems      AuxiliaryItems;
    public GoeSearchScale               SearchScale;
    public GoeSearchResultList          ResultList;
    public GoeSearchListInfo            ListInfo;
    public GoeSearchSelectList          SelectList;
    public GoeSearchStartCheckDialog    StartCheckDialog;
    public GoeBackButton				BackButton;

   
	/// <summary>
	/// Sent to ResultSearch. RESULT collects finished results and STOP cancels. FinStopSearchPost
	/// also compares the response's "result" value with RESULT.
	/// </summary>
	public enum RESULT_POST_TYPE : int
	{
		RESULT = 1,
		STOP   = 2,
	}
    /// <summary>
    /// States of the screen. The back, mask and Update logic each branch on the current value.
    /// </summary>
    public enum SCENE_TYPE : int
    {
        MAIN = 0,
        SUPPORTER,
        DESTINATION,
        AUXILIARY_ITEM,
        SEARCHING,
        SEARCH_END,
        RESULT_LIST,
        CHECK_DIALOG,
        CHECK_STOP,
        SEARCH_STOP,
        END_SEARCH_NOTIFICATION
    }

    /// <summary>
    /// Starts true, so all taps are refused until StartDrawScene finishes the fade-in.
    /// </summary>
    private bool WaitBack   = true;
    /// <summary>
    /// Set while a network request or a slide is pending. Other components can change it through
    /// ReleaseStopTap.
    /// </summary>
    private bool StopTap    = false;

    /// <summary>
    /// Working copy of the search settings. The setters change only this copy until FinSearchStart
    /// pushes it to the shared status.
    /// </summary>
    private SearchSettingsData SSD= new SearchSettingsData();

    private SCENE_TYPE SceneType;
	
	private Vector3 TapPos;
	private Vector3 UpPos;
	private float TapTime;
	private float UpTime;

    /// <summary>
    /// Seconds accumulated while SEARCHING. Update refreshes the remaining-time text each time this
    /// reaches 60.
    /// </summary>
    private float TimeCount = 0;

    /// <summary>
    /// Calendar fields decoded from SSD.SearchEndTime by GetFreeWordNotificationYMD.
    /// GetReainingTime reads them back to compute seconds left.
    /// </summary>
    private int year    = 0;
    private int month   = 0;
    private int day     = 0;
    private int hour    = 0;
    private int minute  = 0;
    private int second  = 0;


	// Use this for initialization
	void OnEnable () 
	{
		// Each subscription here is removed in OnDisable, so a disabled scene gets no input and
		// re-enabling does not add a handler twice.
		BriterenInputManager.inputTouchDownEvent   += inputTouchDownEvent;
		BriterenInputManager.inputTouchUpEvent     += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputBackButtonEvent  += inputBackButtonEvent;
	}
	
	void OnDisable ()
	{
		BriterenInputManager.inputTouchDownEvent   -= inputTouchDownEvent;
		BriterenInputManager.inputTouchUpEvent     -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputBackButtonEvent  -= inputBackButtonEvent;
	}

	//*********************************************************
	// はじまりはここじゃないけど
	//*********************************************************
    public override void SceneInit ()
    {
        // Blocks input again until StartDrawScene clears the flag after the fade.
        WaitBack = true;

        BackButton.SetTitleLabel(2019014);

        ListRoot.SetActive( false );
        ResultRoot.SetActive(false);

        // Takes the five stored settings from the shared status, so a running search is shown with
        // the values it was started with.
        SSD.SupporterID         = GoeDynamicStatusManager.Instance.SSD.SupporterID;
        SSD.SearchDestination   = GoeDynamicStatusManager.Instance.SSD.SearchDestination;
        SSD.AuxiliaryItem       = GoeDynamicStatusManager.Instance.SSD.AuxiliaryItem;
        SSD.SearchTimeType      = GoeDynamicStatusManager.Instance.SSD.SearchTimeType;
        SSD.SearchEndTime       = GoeDynamicStatusManager.Instance.SSD.SearchEndTime;

        GoeInventoryInfo InvInfo = GoeUserStatusManager.Instance.GetItemInfo( SSD.SupporterID );
        // If the stored supporter is no longer in the inventory, or its count is zero or less, the
        // selection becomes -1. TapSearchStartButton then refuses to start, because it requires an
        // ID above zero.
        if ( InvInfo == null || InvInfo.itemNum <= 0 )
        {
            SSD.SupporterID = -1;
        }

        // Decodes the end time into the year to second fields before UpdateSearchingRoot reads
        // them.
        GoeGenericFunction.Instance.GetFreeWordNotificationYMD( SSD.SearchEndTime, out year, out month, out day, out hour, out minute, out second );

        // When SearchToken is -1, the mask is closed, the searching window is hidden and the back
        // button sits at depth -0.7. Any other token opens the mask, shows the searching window
        // and moves the back button to -2.0.
        if ( GoeDynamicStatusManager.Instance.SearchToken == -1 )
        {
            GoeMaskManager.Instance.CloseMask( ma, 0.01f );
        }
        else
        {
            GoeMaskManager.Instance.OpenMask( ma, 0.01f, 0.7f );
        }

        if ( GoeDynamicStatusManager.Instance.SearchToken == -1 ) SearchingRoot.SetActive( false );
        else UpdateSearchingRoot();

        if ( GoeDynamicStatusManager.Instance.SearchToken == -1 )   BackButtonAnchor.depthOffset = -0.7f;
        else                                                        BackButtonAnchor.depthOffset = -2.0f;


        // Each panel redraws from the settings copied above.
        SupporterInfo.SetSupporterInfo();
        Destination.SetSearchDestination();
        AuxiliaryItems.SetAuxiliaryItems();
        SearchScale.SetSearchScale();
         
        // Drawing and fading continue over several frames in StartDrawScene.
        StartCoroutine( StartDrawScene() );
    }

	public override void SceneRelease ()
	{
        SupporterInfo.RecycleItemIcon();
        Destination.RecycleItemIcon();
        AuxiliaryItems.RecycleItemIcon();
        ListInfo.RecycleItemIcon();
        StartCheckDialog.RecycleItemIcon();
        ResultList.SceneRelease();

        GoeSceneManager.Instance.FinSceneRelease();
	}
	
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        base.BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);

        SelectList.ChangeScreenRotation();
        ResultList.ChangeScreenRotation(screenAspect);        
    }

	//*********************************************************
	// Drawを完了した時から始まる
	//*********************************************************
    public IEnumerator StartDrawScene()
    {
        DrawAddScene();

        yield return new WaitForSeconds(0.01f);
        // Fades in one hundredth of a second after DrawAddScene.
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);

        // 結果の表示
        if ( GoeDynamicStatusManager.Instance.SearchResultImmediatelyDisplay )
        {
            // The flag is consumed whether or not results are fetched. They are fetched only when
            // UpdateSearchingInfo, run from SceneInit, found no time left.
            GoeDynamicStatusManager.Instance.SearchResultImmediatelyDisplay = false;

            if ( SceneType == SCENE_TYPE.SEARCH_END )
            {
                ForcePostResult();
            }
        }

        // Taps are accepted only once the fade-in time has passed.
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
        WaitBack = false;
    }

	/// <summary>
	/// Sends the same request as TapResultButton but skips TapPossibleCheck, because WaitBack is
	/// still true while StartDrawScene is running.
	/// </summary>
	private void ForcePostResult ()
	{
		StopTap = true;
		WaitBack = true;
		
		CallBack.NetWorkCallBack Scb = new CallBack.NetWorkCallBack( FinGetSearchResult );
		GalreBexVariable.Instance.ResultSearch( (int)GoeEmployeeSearch.RESULT_POST_TYPE.RESULT, Scb );
	}

    private void UpdateSearchingRoot ()
    {
        SearchingRoot.SetActive(true);
        // Resets the position, because MiniWindowTween may have left the window at (0,1500,0).
        SearchingRoot.transform.localPosition = Vector3.zero;
        UpdateSearchingInfo();
    }

    /// <summary>
    /// Writes the server response kept in ResultSearchData into the user status: tickets, an
    /// achievement table, then the "item" list and after it the "elsi" list. Every value is unboxed
    /// with an (int) cast, so each one must be a boxed int.
    /// </summary>
    private void SetResultSearchData ()
    {
        Hashtable Data_ = GoeDynamicStatusManager.Instance.ResultSearchData;
        if ( Data_ == null ) return;

        // Data_ にチケット関連の情報があれば保存  1つしかないけど
        if ( Data_.ContainsKey( "ft" ) )
        {
            GoeUserStatusManager.Instance.saveTicket( false, (int)Data_["ft"] );
        }

        if ( Data_.ContainsKey( "ct" ) )
        {
            GoeUserStatusManager.Instance.saveContinueTicket( (int)Data_[ "ct" ]);
        }

        // いきなり捧げっぽいテーブルによるトロフィー
        if ( Data_.ContainsKey( "cal" ))
        {
           // The whole response table is passed on, not only the "cal" entry.
           GoeDynamicStatusManager.Instance.SetMixedClearAcievement( Data_ );
        }
 

        // itemデータ保存
        if ( !Data_.ContainsKey("item") ) return;

        ArrayList ItemData_ = (ArrayList)Data_["item"];
        if ( ItemData_ == null || ItemData_.Count <= 0 ) return;

        for( int i =0; i< ItemData_.Count; i++)
        {
            Hashtable Item_ = (Hashtable)ItemData_[ i ];
            // Null entries are skipped. Every other entry must contain item_id, item_level and
            // item_num.
            if ( Item_ == null ) continue;

            int ItemId_     = (int)Item_[ "item_id" ];
            int ItemLevel_  = (int)Item_[ "item_level" ];
            int ItemNum_    = (int)Item_[ "item_num" ];

            GoeUserStatusManager.Instance.SaveItemData( ItemId_, ItemLevel_, ItemNum_, -1, -1,-1 );
        }

        // 目玉アイテムたち
        ItemData_ = (ArrayList)Data_["elsi"];
        if ( ItemData_ == null || ItemData_.Count <= 0 ) return;

        for( int i =0; i< ItemData_.Count; i++)
        {
            Hashtable Item_ = (Hashtable)ItemData_[ i ];
            if ( Item_ == null ) continue;

            int ItemId_     = (int)Item_[ "item_id" ];
            int ItemLevel_  = (int)Item_[ "item_level" ];
            int ItemNum_    = (int)Item_[ "item_num" ];

            GoeUserStatusManager.Instance.SaveItemData( ItemId_, ItemLevel_, ItemNum_, -1, -1,-1 );
        }
    }

    /// <summary>
    /// Computes the seconds left and caps them at the length of the chosen time type. Example: if
    /// TimeCrunchCheck returns 30, TimeVal becomes 1800. A remaining time of 2500 is then shown as
    /// 1800 seconds.
    /// </summary>
    private void UpdateSearchingInfo()
    {
        int ReainingTime_ = GoeGenericFunction.Instance.GetReainingTime(year, month, day, hour, minute, second);

        int TimeVal = SearchScale.GetScaleTimeVal((int)SSD.SearchTimeType);

        bool TimeCrunchCheck = false;
        // The value from TimeCrunchCheck is multiplied by 60 so it can be compared with the
        // remaining seconds.
        TimeVal = SearchScale.TimeCrunchCheck(TimeVal, out TimeCrunchCheck) * 60;

        if ( TimeVal < ReainingTime_ ) ReainingTime_ = TimeVal;

        // Zero or less switches to SEARCH_END with the result button. Update refreshes only in
        // SEARCHING, so the countdown stops here.
        if ( ReainingTime_ <= 0 )
        {
            SearchingTitle.enabled = false;
            RemainingTime.enabled = false;
            ResultTitle.enabled = true;

            ResultButton.SetActive(true);
            StopButton.SetActive(false);

            SceneType = GoeEmployeeSearch.SCENE_TYPE.SEARCH_END;
        }
        else
        {
            SearchingTitle.enabled = true;
            RemainingTime.enabled = true;
            ResultTitle.enabled = false;

            ResultButton.SetActive(false);
            StopButton.SetActive(true);

            RemainingTime.text = GoeDataTableManager.Instance.GetText(4000066) + " ";

            // Builds the span from seconds only. Example: 3725 becomes 1 hour, 2 minutes and 5
            // seconds, which GetRemainingTimeText then formats.
            System.TimeSpan ts = new System.TimeSpan( 0, 0, ReainingTime_ );
            RemainingTime.text += SearchScale.GetRemainingTimeText( ts );

            SceneType = GoeEmployeeSearch.SCENE_TYPE.SEARCHING;
        }
    }



    //*********************************************************
    // はじまり以外
    //*********************************************************
    public void InitialMainScene()
    {
        SceneType = SCENE_TYPE.MAIN;

        GoeDynamicStatusManager.Instance.SSD.AuxiliaryItem  = -1;
        SSD.AuxiliaryItem                                   = -1;

        SupporterInfo.SetSupporterInfo();
        Destination.SetSearchDestination();
        AuxiliaryItems.SetAuxiliaryItems();
        SearchScale.SetSearchScale();

        StartCheckDialog.RecycleItemIcon();

        GoeMaskManager.Instance.CloseMask( ma, 0.3f );


        BackButtonAnchor.depthOffset = -0.7f;
        // ResultRoot is hidden only after the result list's own tween has stopped.
        StartCoroutine( WaitCloseResultList() );

        // 0.2 + 0.12 = 0.32 seconds of blocked input, the same pause used after every transition
        // on this screen.
        StartWaitBackFunction( 0.2f + 0.12f );
    }
    
 
    // 探索開始
    public void StartPostAPI ()
    {
        // StopTap is cleared again only in FinSearchStart when the response code is s_OK.
        StopTap = true;

        CallBack.NetWorkCallBack Scb = new CallBack.NetWorkCallBack(FinSearchStart);
        GalreBexVariable.Instance.StartSearch(SSD.SupporterID, SSD.SearchDestination, SSD.AuxiliaryItem, (int)SSD.SearchTimeType , Scb );
    }

    // 仲間を見る
    private void TapSupporterInfo ()
    {
        // Opens the selection list for supporters. TapBackButton returns these list states to MAIN
        // and closes the mask.
        if ( TapPossibleCheck() == false ) return;

        SceneType = GoeEmployeeSearch.SCENE_TYPE.SUPPORTER;
        GoeMaskManager.Instance.OpenMask( ma, 0.3f, 0.5f );

        ListRoot.SetActive(true);
        SelectList.UpdateSelectList( GoeSearchSelectList.LIST_TYPE.SUPPORTER );

        StartWaitBackFunction(0.2f + 0.12f);
    }

    // 目的地を見る
    private void TapDestination ()
    {
        if(TapPossibleCheck() == false) return;

        SceneType = GoeEmployeeSearch.SCENE_TYPE.DESTINATION;
        GoeMaskManager.Instance.OpenMask( ma, 0.3f,0.5f );

        ListRoot.SetActive(true);
        SelectList.UpdateSelectList(GoeSearchSelectList.LIST_TYPE.DESTINATION);

        StartWaitBackFunction(0.2f + 0.12f);
    }

    // 使用アイテムを見る
    private void TapAuxiliaryItem ()
    {
        if(TapPossibleCheck() == false) return;

        SceneType = GoeEmployeeSearch.SCENE_TYPE.AUXILIARY_ITEM;
        GoeMaskManager.Instance.OpenMask( ma, 0.3f,0.5f );

        ListRoot.SetActive(true);
        SelectList.UpdateSelectList(GoeSearchSelectList.LIST_TYPE.AUXILIARY_ITEM);

        StartWaitBackFunction(0.2f + 0.12f);
    }

    // 探索開始ボタンを押した時
    private void TapSearchStartButton ()
    {
        // A supporter ID and a destination above zero are both required. A failure shows an OK
        // dialog whose callback only removes it, and the scene state stays unchanged.
        if(TapPossibleCheck() == false) return;

        if ( SSD.SupporterID <= 0 )
        {
            CallBack.CallBack WorkCallback = new CallBack.CallBack( SearchStartError );
            GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, WorkCallback, 20000104, null );

            return;
        }

        if ( SSD.SearchDestination <= 0 )
        {
            CallBack.CallBack WorkCallback = new CallBack.CallBack( SearchStartError );
            GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, WorkCallback, 20000105, null );

            return;
        }


        // The start check dialog is drawn first. The network request itself is sent by
        // StartPostAPI.
        SceneType = GoeEmployeeSearch.SCENE_TYPE.CHECK_DIALOG;
        GoeMaskManager.Instance.OpenMask( ma, 0.3f, 0.5f );

        StartCheckDialog.DrawSearchStartCheckDialog();

        StartWaitBackFunction( 0.2f + 0.12f );
    }







    // 結果表示するボタンを押した時
    private void TapResultButton ()
    {
        if(TapPossibleCheck() == false) return;

        // Both flags block taps and back input until FinGetSearchResult handles the response.
        StopTap = true;
        WaitBack = true;

		CallBack.NetWorkCallBack Scb = new CallBack.NetWorkCallBack( FinGetSearchResult );
		GalreBexVariable.Instance.ResultSearch( (int)GoeEmployeeSearch.RESULT_POST_TYPE.RESULT, Scb );
    }
    
 
    // 停止ボタンを押した時
    private void TapStopButton ()
    {
        if(TapPossibleCheck() == false) return;

        // Slides the searching window away first. WaitCloseMiniWindowforStopSearch shows the
        // confirmation once the slide ends.
        SceneType = GoeEmployeeSearch.SCENE_TYPE.CHECK_STOP;

        MiniWindowTween.from    = Vector3.zero;
        MiniWindowTween.to      = new Vector3( 0, 1500, 0);
        MiniWindowTween.Reset();
        MiniWindowTween.Play( true );

        BackButtonAnchor.depthOffset = -0.7f;

        StartCoroutine(WaitCloseMiniWindowforStopSearch());

        StartWaitBackFunction(0.2f + 0.12f);
    }

    private void TapStopOKButton ()
    {
        if(TapPossibleCheck() == false)return;


        // SEARCH_STOP makes TapBackButton and BackFunction return early while the stop request is
        // pending.
        SceneType = SCENE_TYPE.SEARCH_STOP;

        StopConfirmaitionTween.Play(false);
        StartCoroutine( WaitCloseStopConfirmation(true) );

        StartWaitBackFunction(0.2f + 0.12f);
    }

    private void TapStopCancelButton ()
    {
        if(TapPossibleCheck() == false) return;

        // Cancelling returns to SEARCHING, and WaitCloseStopConfirmation(false) slides the
        // searching window back in.
        SceneType = SCENE_TYPE.SEARCHING;

        StopConfirmaitionTween.Play(false);
        StartCoroutine(WaitCloseStopConfirmation(false));

        StartWaitBackFunction(0.2f + 0.12f);
    }

    private void TapResultCloseButton ()
    {
        if(TapPossibleCheck() == false) return;

        StartWaitBackFunction(0.2f + 0.12f);
    }

    private void TapEndSearchNoticicationButton ()
    {
        // Skips TapPossibleCheck. The running tween is the only guard against repeated taps during
        // its animation.
        if(EndSearchNotificationTween.enabled)return;


        EndSearchNotificationTween.Play(false);
        StartCoroutine( WaitCloseEndSearchNoticication() );

        StartWaitBackFunction(0.2f + 0.12f);
    }
    private void TapMask ()
    {
        if(TapPossibleCheck()==false) return;

        // Taps outside the panels are ignored while a search runs or has ended, so the mask cannot
        // leave the scene. In other states a mask tap acts like back.
        if ( SceneType == SCENE_TYPE.SEARCHING || SceneType == SCENE_TYPE.SEARCH_END ) return;

        BackFunction();
    }




    // 戻るボタンを押した時
    public void TapBackButton ()
    {
        if(TapPossibleCheck() == false) return;

        // SEARCH_STOP is ignored while the stop request is in flight.
        if ( SceneType == SCENE_TYPE.SEARCH_STOP ) return;

        switch( SceneType )
        {
            case SCENE_TYPE.MAIN:
            case SCENE_TYPE.SEARCHING:
            case SCENE_TYPE.SEARCH_END:
                
                // SceneMove makes TapPossibleCheck refuse all further input while ChangeScene
                // fades out.
                SceneMove = true;
                StartCoroutine( ChangeScene() );

                break;

            case SCENE_TYPE.SUPPORTER:
            case SCENE_TYPE.DESTINATION:
            case SCENE_TYPE.AUXILIARY_ITEM:

                SceneType = SCENE_TYPE.MAIN;

                SelectList.TapBackButton();
                GoeMaskManager.Instance.CloseMask( ma, 0.31f );

                StartWaitBackFunction( 0.20f + 0.12f );
                break;

            // The dialog's no button path is used, which presumably leads back through
            // CloseStartCheckDialog.
            case SCENE_TYPE.CHECK_DIALOG:

                StartCheckDialog.TapNoButton();

                StartWaitBackFunction(0.2f + 0.12f);
                break;

            case SCENE_TYPE.CHECK_STOP:

                TapStopCancelButton();

                break;

            // RESULT_LIST has no case here. BackFunction routes that state to ResultList instead.
            case SCENE_TYPE.END_SEARCH_NOTIFICATION:

                TapEndSearchNoticicationButton();

                break;
        }
    }
  

    // 戻るボタンと等価の動作をする関数
    private void BackFunction()
    {
        if ( SceneType == GoeEmployeeSearch.SCENE_TYPE.SEARCH_STOP ) return;

        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);

        switch( SceneType )
        {
            case SCENE_TYPE.MAIN:
            case SCENE_TYPE.SUPPORTER:
            case SCENE_TYPE.DESTINATION:
            case SCENE_TYPE.AUXILIARY_ITEM:
            case SCENE_TYPE.SEARCHING:
            case SCENE_TYPE.SEARCH_END:
            case SCENE_TYPE.CHECK_DIALOG:
            case SCENE_TYPE.CHECK_STOP:
            case SCENE_TYPE.END_SEARCH_NOTIFICATION:

                TapBackButton();

                break;

            case SCENE_TYPE.RESULT_LIST:

                ResultList.TapResultCloseButton();

                break;
        }

         // Restarts the input block for every branch, including those where TapBackButton already
         // started one.
         StartWaitBackFunction(0.2f + 0.12f);
    }

    // 他でタップしない様に戻るボタンセットを解除
    public void ReleaseStopTap(bool _stop)
    {
        StopTap = _stop;
    }






    // 探索開始　エラー処理
    private void SearchStartError ( NorvaLix.CallBackType Type )
    {
        // The dialog type is ignored: any answer only closes the dialog.
        GoePopUpManager.Instance.RemoveDialog();
    }

    // 探索開始　成功処理
    private void FinSearchStart ( GalreBex.ErrorCode eCode )    {
        // Any error code returns at once, leaving StopTap set.
        if ( eCode != GalreBex.ErrorCode.s_OK ) return;
        
        StopTap = false;
        
        // The shared status gets the chosen settings only after the server accepts the start. The
        // end time is then read back from the shared copy.
        GoeDynamicStatusManager.Instance.SSD.SupporterID       = SSD.SupporterID;
        GoeDynamicStatusManager.Instance.SSD.SearchDestination = SSD.SearchDestination;
        GoeDynamicStatusManager.Instance.SSD.AuxiliaryItem     = SSD.AuxiliaryItem;
        GoeDynamicStatusManager.Instance.SSD.SearchTimeType    = SSD.SearchTimeType;
        SSD.SearchEndTime = GoeDynamicStatusManager.Instance.SSD.SearchEndTime;

        // 使ったアイテムを減らす
        if ( SSD.AuxiliaryItem != -1 )
        {
            GoeInventoryInfo Iiin = GoeUserStatusManager.Instance.GetItemInfo(SSD.AuxiliaryItem);
            if( Iiin != null )
            {                            
                // Lowers the count by one, for example from 3 to 2. The selection list is then
                // rebuilt so the new count is shown.
                GoeUserStatusManager.Instance.SaveItemData(SSD.AuxiliaryItem, -1, Iiin.itemNum - 1, -1, -1 , -1);                
            }
            SelectList.CreateItemList();
        }

        // Decodes the new end time before WaitCloseStartCeckDialog calls UpdateSearchingInfo,
        // which reads the fields.
        GoeGenericFunction.Instance.GetFreeWordNotificationYMD( SSD.SearchEndTime, out year, out month, out day, out hour, out minute, out second );

        StartCoroutine( WaitCloseStartCeckDialog() );
        StartWaitBackFunction(0.2f + 0.12f);

        // A local notification for the end of the search is scheduled only when the option is on.
        if ( GoeOptionSettings.Instance.GetNoticeOtherSearchEnd() )
        {
            SetNoticeSearchEnd();
        }
    }

    // 結果表示　成功処理
    private void FinGetSearchResult ( GalreBex.ErrorCode eCode )
    {
        if ( eCode != GalreBex.ErrorCode.s_OK ) return;        
        
        // Clears the previous result IDs and slides the searching window away. WaitCloseMiniWindow
        // draws the list after the slide.
        SceneType = GoeEmployeeSearch.SCENE_TYPE.RESULT_LIST;
        ResultList.ClearItemIDList();

        MiniWindowTween.from    = Vector3.zero;
        MiniWindowTween.to      = new Vector3(0, 1500, 0);
        MiniWindowTween.Reset();
        MiniWindowTween.Play( true );

        BackButtonAnchor.depthOffset = -0.7f;

        StartCoroutine( WaitCloseMiniWindow() );
        StartWaitBackFunction(0.2f + 0.12f);

        // The search is over, so any pending end-of-search notification is cancelled.
        DeleateOtherNotification();
    }

    private void FinStopSearchPost ( GalreBex.ErrorCode eCode )
    {
        if ( eCode != GalreBex.ErrorCode.s_OK ) return;        
        
        // On success both flags are released immediately, before the final 0.32 second block.
        StopTap = false;
        WaitBack = false;

        bool EndSearch_ = false;
        Hashtable Data_ = GoeDynamicStatusManager.Instance.ResultSearchData;
        // A "result" equal to RESULT (1) is treated as a finished search, so its rewards are shown
        // instead of returning to selection.
        if ( Data_ != null && Data_.ContainsKey("result") )
        {
            int Result_ = (int)Data_["result"];

            if ( Result_ == (int)GoeEmployeeSearch.RESULT_POST_TYPE.RESULT )
            {
                EndSearch_ = true;
            }
        }

        if ( EndSearch_ == false )
        {
            SearchingRoot.SetActive(false);
            // The returned data is saved without showing a result list. The panels are then reset
            // as in InitialMainScene.
            SetResultSearchData();
        
            SceneType = GoeEmployeeSearch.SCENE_TYPE.MAIN;

            GoeDynamicStatusManager.Instance.SSD.AuxiliaryItem  = -1;
            SSD.AuxiliaryItem                                   = -1;

            SupporterInfo.SetSupporterInfo();
            Destination.SetSearchDestination();
            AuxiliaryItems.SetAuxiliaryItems();
            SearchScale.SetSearchScale();

            StartCheckDialog.RecycleItemIcon();

            GoeMaskManager.Instance.CloseMask( ma, 0.3f );

            BackButtonAnchor.depthOffset = -0.7f;
        }
        else
        {
            // WaitCloseEndSearchNoticication shows the results once this notification is
            // dismissed.
            SceneType = GoeEmployeeSearch.SCENE_TYPE.END_SEARCH_NOTIFICATION;

            EndSearchNotificationTween.Play(true);
        }

        DeleateOtherNotification();

        StartWaitBackFunction(0.2f + 0.12f);
    }

    private void SetNoticeSearchEnd ()
    {
        // Previous notifications in slot 0 are cancelled first, so at most the newly scheduled one
        // remains.
        DeleateOtherNotification();

        int Time_ = GoeGenericFunction.Instance.GetReainingTime( year, month, day, hour, minute, second );
        // No notification is scheduled when the end time has already passed.
        if ( Time_ <= 0 ) return;

        string Title    = GoeDataTableManager.Instance.GetText( 2019024 );
        string Message  = GoeDataTableManager.Instance.GetText( 2019023 );

        string ID = GoeNotificationManager.SetLocalNotification( Time_, Title, Message);
        // Only a non-empty ID is recorded, so DeleateOtherNotification can cancel it later.
        if( string.IsNullOrEmpty( ID ) == false)
        {
            GoeUserStatusManager.Instance.SetOtherNotificationID( ID, 0 ); // 探索
        }
    }

    private void DeleateOtherNotification ()
    {
        // Slot 0 holds the search notification IDs. Each stored ID is cancelled, and the list is
        // cleared even when it was empty.
        ArrayList IDList_ = GoeUserStatusManager.Instance.GetOtherNotificationID( 0 );

        if ( IDList_ != null && IDList_.Count > 0 )
        {
            for ( int i = 0; i < IDList_.Count; i++ )
            {
                GoeNotificationManager.CancelLocalNotification((string)IDList_[ i ]);
            }
        }

        GoeUserStatusManager.Instance.ClearOtherNotificationID( 0 );
    }

    private IEnumerator WaitCloseStartCeckDialog ()
    {
        // Polls every frame until the check dialog's tween stops, then slides the searching window
        // in from (0,1500,0).
        while ( StartCheckDialog.tPosition.enabled )
        {
            yield return new WaitForEndOfFrame();
        }

        BackButtonAnchor.depthOffset = -2.0f;

        SearchingRoot.SetActive(true);
        MiniWindowTween.from    = new Vector3( 0, 1500, 0 );
        MiniWindowTween.to      = Vector3.zero;
        MiniWindowTween.Reset();
        MiniWindowTween.Play(true);

        UpdateSearchingInfo();

        StartCoroutine( WaitMiniWindowTween() );
    }

    private IEnumerator WaitMiniWindowTween ()
    {        
        // Taps are released 0.32 seconds later, matching the pause used after each transition.
        yield return new WaitForSeconds(.2f+.12f);
        StopTap = false;
    }

    private IEnumerator WaitCloseMiniWindow ()
    {
        while ( MiniWindowTween.enabled )
        {
            yield return new WaitForEndOfFrame();
        }

        // The list is drawn before SetResultSearchData saves the new items. The item list is then
        // rebuilt so the rewards appear in it.
        ResultRoot.SetActive(true);
        ResultList.DrawSearchResultList();

        SetResultSearchData();
        SelectList.CreateItemList();
    }

    private IEnumerator WaitCloseMiniWindowforStopSearch()
    {
        while ( MiniWindowTween.enabled )
        {
            yield return new WaitForEndOfFrame();
        }

        // The confirmation appears only after the searching window has finished sliding away.
        StopConfirmaitionTween.Play(true);
        StartWaitBackFunction(0.2f + 0.12f);
    }

    private IEnumerator WaitCloseStopConfirmation(bool _stop)
    {
        while ( StopConfirmaitionTween.enabled )
        {
            yield return new WaitForEndOfFrame();
        }

        // Refreshes the time text first, so the window that slides back shows the current
        // remaining time.
        UpdateSearchingInfo();

        if ( _stop == false )
        {
            BackButtonAnchor.depthOffset = -2.0f;

            MiniWindowTween.from    = new Vector3( 0, 1500, 0 );
            MiniWindowTween.to      = Vector3.zero;
            MiniWindowTween.Reset();
            MiniWindowTween.Play(true);

            StartWaitBackFunction(0.2f + 0.12f);
        }
        else
        {
            // Choosing stop blocks all input and posts STOP. FinStopSearchPost decides what is
            // shown next.
            StopTap = true;
            WaitBack = true;

            CallBack.NetWorkCallBack Scb = new CallBack.NetWorkCallBack( FinStopSearchPost );
			GalreBexVariable.Instance.ResultSearch( (int)GoeEmployeeSearch.RESULT_POST_TYPE.STOP, Scb );
        }
    }
    
    private IEnumerator WaitCloseResultList ()
    {
        while ( ResultList.ResultWindowTween.enabled )
        {
            yield return new WaitForEndOfFrame();
        }

        ResultRoot.SetActive( false );
    }

    /// <summary>
    /// After the notification hides, results are shown the same way as in WaitCloseMiniWindow, with
    /// the state set to RESULT_LIST.
    /// </summary>
    private IEnumerator WaitCloseEndSearchNoticication ()
    {
        while ( EndSearchNotificationTween.enabled )
        {
            yield return new WaitForEndOfFrame();
        }

        SceneType = GoeEmployeeSearch.SCENE_TYPE.RESULT_LIST;
        ResultList.ClearItemIDList();

        ResultRoot.SetActive( true );
        ResultList.DrawSearchResultList();

        SetResultSearchData();
        SelectList.CreateItemList();

        StartWaitBackFunction(0.2f + 0.12f);
    }



    // チェックダイアログを消す
    public void CloseStartCheckDialog ()
    {
        // Returns to the selection state and closes the mask after the check dialog is dismissed.
        SceneType = GoeEmployeeSearch.SCENE_TYPE.MAIN;
        GoeMaskManager.Instance.CloseMask( ma, 0.3f );

        StartWaitBackFunction(0.2f + 0.12f);
    }



    // タップ出来るかどうか
    public bool TapPossibleCheck ()
    {
        // Input is refused while a popup is shown, while the result list is playing its item
        // animation, during a scene change, or while either WaitBack or StopTap is set.
        if ( GoePopUpManager.Instance.CheckDrawPopUp() ) return false;

        if ( ResultList.ItemGetEndPerform ) return false;

        if ( SceneMove == true ) return false;    
        if ( WaitBack == true ) return false;
        if ( StopTap == true ) return false;

        return true;
    }

    //シーンを次に進める
    private IEnumerator ChangeScene ()
    {
        // The scene is removed only after the fade to black has finished.
        yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut( GoeDynamicStatusManager.Instance.FadeTime ) );
        GoeSceneManager.Instance.RemoveScene();
    }


    private IEnumerator WaitBackFunction( float _time)
    {
        WaitBack = true;
        yield return new WaitForSeconds(_time );
        WaitBack = false;
    }

    // コルーチン停止してから再スタートさせた方がコルーチンマネージャーは安全です
    void StartWaitBackFunction(float _time)
    {
        StopCoroutine("WaitBackFunction");
        StartCoroutine("WaitBackFunction", _time);
    }
	
	
	
	
	
	//*********************************************************
	// 入力イベント受け取り
	//*********************************************************
	private void inputTouchDownEvent ( Vector2 pos )
	{
		// The position and time are recorded only while taps are allowed.
		if ( TapPossibleCheck() == false ) return;

		TapPos  = pos;
		TapTime = Time.time;
	}

	private void inputTouchUpEvent ( Vector2 pos )
	{
		if ( TapPossibleCheck() == false ) return;

		UpPos  = pos;
		UpTime = Time.time;
	}

	private void inputTouchCancelEvent ( Vector2 pos )
	{
		// A cancelled touch is recorded as a release.
		if ( TapPossibleCheck() == false ) return;

		UpPos  = pos;
		UpTime = Time.time;
	}

	private void inputBackButtonEvent ()
	{
		if( TapPossibleCheck() == false ) return;

        // The hardware back button uses BackFunction, so it can also close the result list.
        BackFunction();
	}

    
    
    /// <summary>
    /// These setters change only the local SSD. The shared status gets the values in
    /// FinSearchStart.
    /// </summary>
    public void SetSelectSupporter ( int _sid )
    {
        SSD.SupporterID = _sid;
    }

    public void SetSelectMap ( int _mid )
    {
        SSD.SearchDestination = _mid;
    }
    
    public void SetSelectAuxiliaryItem ( int _aiid )
    {
        SSD.AuxiliaryItem = _aiid;
    }

    public void SetSearchTimeType (int _type)
    {
        // The int is cast to the enum without a range check.
        SSD.SearchTimeType = (SearchSettingsData.SEARCH_TIME_TYPE)_type;
    }

    public SearchSettingsData GetSSD ()
    {
        return SSD;
    }

    public SCENE_TYPE GetSceneType ()
    {
        return SceneType;
    }

    /// <summary>
    /// Reuses an existing icon by clearing it and reinitialising it with ID, or creates one from
    /// the pool under _IconRoot when _Icon is null. Either way its collider is disabled. Callers
    /// keep the returned icon so they can pass it back on the next call.
    /// </summary>
    public GameObject SetItemIcon (int ID, GameObject _Icon, GameObject _IconRoot)
    {
        if ( _Icon != null )
        {
            GoeItemIcon itemIcon = _Icon.GetComponent<GoeItemIcon>();
            itemIcon.AllErase();
            itemIcon.Init(ID, false, false, 0, -1, -1, false);
			itemIcon.changeComit( false );
            itemIcon.DisableZIcon(); // 番号つける時など
            itemIcon.bCollider.enabled = false;
            _Icon.SetActive(true);
        }
        else
        {
            // _IconRoot is used only on this path, and the new icon is placed at the parent's
            // origin with unit scale.
            _Icon = GoeIconPoolManager.Instance.CreateItemIcon(ID, false, false, 0, -1, -1, false, _IconRoot.transform);

            _Icon.transform.localPosition = Vector3.zero;
            _Icon.transform.localScale = Vector3.one;

            GoeItemIcon itemIcon = _Icon.GetComponent<GoeItemIcon>();
            itemIcon.DisableZIcon(); // 番号つける時など
            itemIcon.bCollider.enabled = false;
        }

        return _Icon;
    }

    void Update ()
    {
        if ( SceneType == SCENE_TYPE.SEARCHING )
        {
            // Only runs while SEARCHING. The overshoot is carried over: after 60.02 seconds, 0.02
            // remains toward the next refresh, so the text updates about once a minute.
            TimeCount += Time.deltaTime;
            if ( TimeCount >= ( 1 * 60.0f ) )
            {
                TimeCount -= ( 1 * 60.0f );

                UpdateSearchingInfo();
            }
        }
    }

    public void UpdateRotation( bool isH )
    {
        // Sets every stretch component under this object to HORIZONTAL when isH is true, and
        // otherwise to VERTICAL.
        BriterenScreenRotationStretch[] comps = gameObject.GetComponentsInChildren<BriterenScreenRotationStretch>();

        if (comps != null)
        {
            foreach (BriterenScreenRotationStretch comp in comps)
            {
                if (isH)
                {
                    comp.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.HORIZONTAL);
                }
                else
                {
                    comp.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.VERTICAL);
                }
            }
        }
    }
}
