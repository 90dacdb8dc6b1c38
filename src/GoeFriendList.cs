/*
 * Runs a two-column friend list screen that scrolls, plus panels that slide in for a chosen
 * friend's status, message sending and gift selection. SceneInit picks the landscape or portrait
 * layout as index 0 or 1 into every paired array. It then fetches the friend list from the network
 * when the last fetch is over ten minutes old, or otherwise starts the CreateFriendList coroutine
 * at once. That coroutine sorts the friend data, then on each frame recycles and creates pooled
 * menus so only the rows near the scroll position exist. PopUpType holds the navigation state,
 * while isMove and WaitBack block input as tweens play.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class GoeFriendList : BriterenSceneBase
{
	public Camera UICamera;
	public GameObject[] FriendList;
	public GameObject FriendMenuPrafab;
	public GameObject[] ViewCamera;
	public GameObject FriendStatusPrefab;

	/// <summary>
	/// Set by DrawFriendStatus and cleared by EraseFriendStatus; while it is non-null the OS back
	/// button is ignored and rotation changes are passed on to it.
	/// </summary>
	private GameObject FriendStatusObj;

	/// <summary>
	/// These two lists and dicFriendMenu change together: each created menu is added to all three
	/// and DeleteMenuFromIndex removes it from all three; UpdateFriendList and TapSortButton clear
	/// all three at once.
	/// </summary>
	private List<GameObject> FriendObjectList;
	private List<GoeFriendMenu> FriendScriptList;

	public UIScrollBar[] ScrollBar;
	public UIDraggablePanel[] DraggablePanel;

	public GoeFriendListPopUpBase[] PopUp;
	public GoeRangeSpecification[] Range;
	public GoeScrollBarController[] ScrollBarController;

	public GoeFriendStatus	FriendStatus;
	public GoePopupSendMessage PopUpSendMessage;
	public TweenPosition MainPosition;
	public GoeGiftSelect GiftSelect;
	public GoeBackButton BackButtonScr;
	public TweenPosition MessageTween;
	public UILabel SortButtonLabel;
	public UISprite SortButtonImage;
	public TweenPosition SortTween;
	public UISprite MaskImage;
	public BoxCollider MaskCollider;
	public UILabel[] TitleLabel;
	public UIPanel[] ObjectPanel;
	public UIPanel[] ListPanel;
	public BoxCollider[] DragArea;
	public UILabel labelFriendCount;
	public GoeHelpButton HelpButton;

	/// <summary>
	/// The friend that the pop-ups act on; it is read by the status, message and gift updates and
	/// by DrawFriendStatus.
	/// </summary>
	public GoeFriendStatusClass.FriendStatusStr FriendData;

	/// <summary>
	/// Each value slides MainPosition by one page of 1512 units on x: RIGHT1 goes from 0 to -1512,
	/// RIGHT2 to -3024, LEFT1 back to -1512 and LEFT2 back to 0.
	/// </summary>
	private enum MOVE_TYPE
	{
		RIGHT1 = 0,
		RIGHT2,
		LEFT1,
		LEFT2,
	}

	/// <summary>
	/// Values 0 to 2 also serve as indices into PopUp and as the int passed to TapPopUpButton and
	/// TapBackButton; TOP means no pop-up is open.
	/// </summary>
	public enum POPUPTYPE
	{
		FRIEND_STATUS = 0,
		SEND_MESSAGE,
		GIFT_SELECT,
		
		TOP = 99,
	}

	private	bool	Init = true;

	public POPUPTYPE	PopUpType = POPUPTYPE.TOP;
	
	/// <summary>
	/// 0 for landscape and 1 for portrait; it indexes every two-element layout array such as
	/// ViewCamera, ListPanel, Range, ScrollBar and FriendList.
	/// </summary>
	private	int		GUIType;
	
	/// <summary>
	/// Both arrays are indexed by SortType, so each must keep three entries in the order SortList
	/// uses: atk, HP, play.
	/// </summary>
	private string[] SortButtonName	= { "bt_sort02", "bt_sort03", "bt_sort01" };
	private int[]	 SortButtonTextID	= { 2002089, 2002090, 2002092 };

	/// <summary>
	/// Grid spacing for CreateMenuPosition; yInterval is also the row height given to the
	/// visible-row calculation and to the range limits.
	/// </summary>
	private	int xInterval = 404;
	private	int yInterval = 156;

	private	Vector3	StartPos	= new Vector3( 202.0f,	-78.0f,	0.0f );
	private	Vector3	OldPos;
	private	bool	BackListPos;

	/// <summary>
	/// SortType cycles 0, 1, 2 and is saved; SortList sets ParamType to 1 for type 2 and to 0
	/// otherwise.
	/// </summary>
	private	int		SortType = 0;
	private	int		ParamType = 0;
	private	bool	NowSort = false;

	private	bool	DrawFriendStatusView = false;

	private	bool	isMove = false;

	private bool	WaitBack = false;

	/// <summary>
	/// While UpdatePanel is true, Update moves PanelType forward every ParamChangeWaitTime seconds,
	/// wrapping 0 to 3 with MaxPanelCnt 4.
	/// </summary>
	private	bool	UpdatePanel = false;
	private	float	PanelCnt    = 0.0f;
	private	int		PanelType   = 0;
	private	int 	MaxPanelCnt = 4;

	public	GoeMaskAnimation ma;

	/// <summary>
	/// Maps an index in the sorted friend array to its live menu, so an index is never created
	/// twice and deletion can find what to recycle.
	/// </summary>
	protected Dictionary<int, GoeFriendMenu> dicFriendMenu = new Dictionary<int, GoeFriendMenu>();
	public	GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();

    //---------------------------------------------- >>
    // functions
    //---------------------------------------------- >>
    private void Awake()
	{
		// The lists are made here so they exist before SceneInit or any rebuild runs; the sort
		// order comes back from the saved preference.
		FriendObjectList = new List< GameObject >();
		FriendScriptList = new List< GoeFriendMenu >();

		SortType = GoeUserStatusManager.Instance.SortFrendType;
	}

	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps a disabled list from reacting to
		// the static back event.
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

	private void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}
	
	public override void SceneInit()
	{
		// Back input is ignored until StartDrawScene clears this after the fade-in.
		SceneMove = true;

		GUIType = 0;

		if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL )
		{
			GUIType = 1;
		}

		// Both layouts are disabled first, so ChangePanel leaves only the current one active.
		EraseScene();
		ChangePanel();

		ScrollBar[0].alpha	= 0.0f;
		ScrollBar[1].alpha	= 0.0f;
		
		Range[0].ResetOriginPos();

		// Taking away the tick count of the Unix epoch and dividing by 10,000,000 ticks per second
		// gives whole Unix seconds.
		int tm = (int)( ( DateTime.UtcNow.Ticks - 621355968000000000L ) / 10000000L );
		int lastFriendList = GoeDynamicStatusManager.Instance.LastGetFriendListTime;

		// A fetch happens when none has been made (0) or the last is over 600 seconds old; with
		// last 1000, now 1601 fetches and now 1600 reuses the cached data. The time is stamped
		// before the request is sent.
		if ( lastFriendList == 0 || ( lastFriendList + 600) < tm )
		{
			GoeDynamicStatusManager.Instance.SetLastGetFriendListTime();

			CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack( FinGetFriendList );
			GalreBexVariable.Instance.GetFriendList( callback );
		}
		else
		{
			// It is started by name so that StopCoroutine("CreateFriendList") elsewhere can stop
			// this endless loop.
			StartCoroutine( "CreateFriendList" );
			StartCoroutine( StartDrawScene() );
		}
		
		// OSに対しての戻るボタンの設定
		BackButtonScr.SetTitleLabel(2014000);

		// マスク処理
		UpdateMask(false);
		UpdateHelpButton();
	}

	public override void SceneRelease()
	{
		GoeSceneManager.Instance.FinSceneRelease();
	}
	
	/// <summary>
	/// GUIType is worked out from the scene manager's current aspect, and then the list is rebuilt
	/// under the new layout's parent.
	/// </summary>
	public override void ChangeScreenRotation( GoeSceneManager.SCREEN_ACPECT screenAspect )
	{
		GUIType = 0;

		if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL )
		{
			GUIType = 1;
		}
	
		BroadcastMessage ("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
	
		EraseScene();
		ChangePanel();
		
		UpdateFriendList( false );
		
		GiftSelect.ChangeScreenRotation();
		UpdateHelpButton();
		if( FriendStatusObj != null )
		{
			GoeFrinedStatus scr	= FriendStatusObj.GetComponent< GoeFrinedStatus >();
			scr.ChangeScreenRotation( screenAspect );
		}
	}

	/// <summary>
	/// Waits a moment before fading in, then clears SceneMove once the fade time has passed so back
	/// input starts to work.
	/// </summary>
	public IEnumerator StartDrawScene()
	{
		DrawAddScene();
		
		yield return new WaitForSeconds( 0.01f );
    
		GoeFadeSingleton.Instance.FadeIn( GoeDynamicStatusManager.Instance.FadeTime );
		
		yield return new WaitForSeconds( GoeDynamicStatusManager.Instance.FadeTime );
		
		SceneMove = false;
	}

	private	void	FinGetFriendList( GalreBex.ErrorCode eCode )
	{
        // Unity's overloaded equality is true once this component is destroyed, so a late network
        // reply does not start coroutines on it.
        if (this == null) { return; }

		// The list and the fade-in start only on s_OK.
		if ( eCode == GalreBex.ErrorCode.s_OK )
		{
			StartCoroutine( "CreateFriendList" );
			StartCoroutine( StartDrawScene() );
		}
	}

	public	void	EraseScene()
	{
		for ( int i=0; i<2; i++ )
		{
			ViewCamera[i].active			= false;
			ObjectPanel[i].enabled		= false;
			ListPanel[i].enabled			= false;
			DragArea[i].enabled			= false;
			Range[i].StopCheckRange		= true;
		}
	}

	private void ChangePanel()
	{
		ObjectPanel[GUIType].enabled	= true;
		ListPanel[GUIType].enabled	= true;
		ViewCamera[GUIType].active		= true;
		DragArea[GUIType].enabled		= true;
	}

	/// <summary>
	/// Shows "count/max" with max from the text table and "100" when that text is missing; 37
	/// friends gives "37/100".
	/// </summary>
	public void SetFriendCountLabel( int cnt )
	{
		// フレンドの数(格納数)を設定
		string maxFriendStr = GoeDataTableManager.Instance.GetText(800002026); // 800002026 フレンド格納数
		if (string.IsNullOrEmpty(maxFriendStr)) { maxFriendStr = "100"; }
		labelFriendCount.text = cnt.ToString() + "/" + maxFriendStr;
	}

	private	IEnumerator	CreateFriendList()
	{
		ArrayList arr	= GoeUserStatusManager.Instance.GetAllFriendData();
		SetFriendCountLabel( arr.Count );
		SortList( arr );

		// With 5 friends max is 4, and CreateMenuPosition(4) is (202, -390), the lowest row;
		// limit[0] is the first slot, (202, -78).
		int max = arr.Count - 1;
		
		Vector3[] limit = new Vector3[4];
		limit[0] = CreateMenuPosition(0);
		limit[1] = CreateMenuPosition(max);
		limit[2] = CreateMenuPosition(max);
		limit[3] = CreateMenuPosition(0);
	
		Range[GUIType].SetLimitClear();
		Range[GUIType].SetLimitPos( limit, 400.0f, yInterval );
		Range[GUIType].StopCheckRange = false;
		
		// Rows are count/2 rounded up: 5 friends gives 3 rows.
		int cnt = arr.Count/2;
		if( arr.Count%2 == 1 )
		{
			cnt++;
		}

		ScrollBarController[GUIType].SetScrollBar( Range[ GUIType ].transform, ScrollBar[ GUIType ], 3.0f, cnt, false, Range[ GUIType ].GetLimitPos(false) );
		TapStatusChangeButton( ParamType );
		
		NowSort = false;
		
		if( arr == null )
		{
			yield break;
		}

		int oldPos = Int32.MinValue;
		int oldStart = 0;
		int oldEnd = 0;

		while ( true )
		{
			// The list panel's y minus 140 is used as the scroll position for the visible-row
			// calculation.
			int newPos = (int)ListPanel[ GUIType ].transform.localPosition.y - 140;
			// Nothing is done until the scroll position changes.
			if ( oldPos == newPos )
			{
				yield return new WaitForEndOfFrame();
				continue;
			}

			int newStart = 0;
			int newEnd = 0;

			goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, 0, yInterval,
				2, MaxPanelCnt, arr.Count);

			// A move that keeps the same visible index range does not touch any menu.
			if ( ( oldStart == newStart ) &&
				 ( oldEnd == newEnd ) )
			{
				yield return new WaitForEndOfFrame();
				continue;
			}

			// Indices that leave the range are recycled before the ones that enter it are created.
			DeleteDisableMenu(newStart, newEnd, oldStart, oldEnd);
			CreateEnableMenu(arr, newStart, newEnd, oldStart, oldEnd);

			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// GetCreateIconIndex gives the half-open range [createStart, createEnd) of newly visible
	/// indices; CreateIconFromIndex skips any that already exist.
	/// </summary>
	private void CreateEnableMenu(ArrayList arr, int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int createStart = Int32.MinValue;
		int createEnd = Int32.MinValue;

		goeCalcIconRowArea.GetCreateIconIndex(ref createStart, ref createEnd, 
			newStart, newEnd, oldStart, oldEnd);

		for ( int i = createStart; i < createEnd; ++ i )
		{
			if (CreateIconFromIndex(i, arr) == false)
			{
				continue;
			}
		}
	}

	/// <summary>
	/// Returns false only for an index that already has a menu; when the pool gives null it still
	/// returns true but registers nothing.
	/// </summary>
	private bool CreateIconFromIndex(int index, ArrayList arr)
	{
		if (dicFriendMenu.ContainsKey(index))
		{
			return false;
		}

		GoeFriendStatusClass.FriendStatusStr	data = (GoeFriendStatusClass.FriendStatusStr)arr[ index ];

		GameObject gmae	= GoeFriendMenuPoolManager.Instance.CreateFriendMenu();
		
		if( gmae != null )
		{
			gmae.transform.parent			= FriendList[GUIType].transform;
			gmae.transform.localScale		= Vector3.one;
			gmae.transform.localPosition	= CreateMenuPosition( index );

			GoeFriendMenu scr				= gmae.GetComponent< GoeFriendMenu >();

			scr.SetMyData( this, (GoeFriendStatusClass.FriendStatusStr)arr[ index ], true );
			scr.PanelContents.draggablePanel = DraggablePanel[ GUIType ];
			scr.SetEnabled( true );
			// A new menu gets the current PanelType so it matches the menus already cycling.
			scr.TapStatusChangeButton( PanelType );

			FriendScriptList.Add( scr );
			
			FriendObjectList.Add( gmae );

			dicFriendMenu[index] = scr;
		}

		return true;
	}

	/// <summary>
	/// When both bounds are negative there is nothing to delete; otherwise indices in [deleteStart,
	/// deleteEnd) are recycled.
	/// </summary>
	private void DeleteDisableMenu(int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int deleteStart = Int32.MinValue;
		int deleteEnd = Int32.MinValue;
		
		goeCalcIconRowArea.GetDeleteIconIndex(ref deleteStart, ref deleteEnd, 
			newStart, newEnd, oldStart, oldEnd);

		if (deleteStart < 0 && deleteEnd < 0)
		{
			return;
		}

		for ( int i = deleteStart; i < deleteEnd; ++ i )
		{
			DeleteMenuFromIndex(i);
		}
	}

	/// <summary>
	/// The menu is taken out of all three collections before it goes back to the pool.
	/// </summary>
	private void DeleteMenuFromIndex(int index)
	{
		if (dicFriendMenu.ContainsKey(index) == false)
		{
			return;
		}

		GoeFriendMenu menu = dicFriendMenu[index];

		FriendScriptList.Remove(menu);
		FriendObjectList.Remove(menu.gameObject);

		dicFriendMenu.Remove(index);
		
		GoeFriendMenuPoolManager.Instance.RecycleFriendMenuIcon(menu.gameObject);
	}

	/// <summary>
	/// Even indices go in the left column and odd in the right, with row index/2; index 5 is row 2,
	/// column 1, so (202+404, -78-312) = (606, -390).
	/// </summary>
	private Vector3	CreateMenuPosition( int count )
	{
		Vector3 pos	= StartPos;
		
		int yRemainder	= count/2;
		int xRemainder	= count%2;
		
		pos.x			+= xRemainder * xInterval;
		pos.y			-= yRemainder * yInterval;
		
		return pos;
	}
	
	/// <summary>
	/// After one fixed update it resets the range and scrollbar, shows 3 rows in landscape or 5 in
	/// portrait, puts back OldPos when BackListPos is set, and starts the fade-in on its first run.
	/// </summary>
	private	IEnumerator	WaitReposition( float total )
	{
		yield return new WaitForFixedUpdate();

		Range[ GUIType ].StopCheckRange = false;
		Range[ GUIType ].ResetOriginPos();
		Range[ GUIType ].SetLimitClear();
		Range[ GUIType ].SetLimitPos();
		
		int Max = 0;
		
		if ( GUIType == 0 )
		{
			Max = 3;
		}
		else
		{
			Max = 5;
		}

		ScrollBarController[GUIType].SetScrollBar( Range[ GUIType ].transform, ScrollBar[ GUIType ], Max, total, false, Range[ GUIType ].GetLimitPos(false) );
		
		if( BackListPos )
		{
			Range[ GUIType ].gameObject.transform.localPosition	= OldPos;
			BackListPos = false;
		}

		if( Init )
		{
			Init = false;
			
			StartCoroutine( StartDrawScene() );
		}
		
		NowSort = false;
	}

	/// <summary>
	/// Stops the builder, returns every menu to the pool, clears the tracking collections and
	/// starts the builder again from scratch.
	/// </summary>
	public	void	UpdateFriendList( bool isReset )
	{
		StopCoroutine("CreateFriendList");

		for( int i = 0; i < FriendObjectList.Count; i++ )
		{
			GoeFriendMenuPoolManager.Instance.RecycleFriendMenuIcon( FriendObjectList[i] );
		}

		FriendScriptList.Clear();
		FriendObjectList.Clear();
		dicFriendMenu.Clear();

		StartCoroutine( "CreateFriendList" );

		ScrollBarController[ GUIType ].SetStartPos( 281 );
		
		GoeDynamicStatusManager.Instance.GetHelperList = true;
	}
	
	/// <summary>
	/// Restarts the builder one fixed update later.
	/// </summary>
	private IEnumerator WaitCreateFriendList()
	{
		yield return new WaitForFixedUpdate();
		
		StartCoroutine( "CreateFriendList" );
	}
	
	private	void	UpdateFriendStatus()
	{
		FriendStatus.SetFriendStatus( FriendData );
	}
	
	private	void	UpdateSendMessage()
	{
		PopUpSendMessage.SetSendMessage( FriendData );
	}
	
	private	void	UpdateGiftSelect()
	{
		GiftSelect.SetGiftSelect( FriendData );
	}

	private	void	SetPopUpEnabled( bool _enabled )
	{
		for ( int i=0; i < PopUp.Length; i++ )
		{
			PopUp[i].SetEnabled( _enabled );
		}
	}
	
	/// <summary>
	/// PopUp is indexed by POPUPTYPE, so _type must be 0 to 2.
	/// </summary>
	private	void	DrawPopUpEnabled( int _type )
	{
		PopUp[ _type ].SetEnabled( true );
	}
	
	/// <summary>
	/// Reset followed by Play runs the tween from its new from value; WaitMoveList clears the move
	/// lock after 0.35 seconds.
	/// </summary>
	private	void MoveScene( MOVE_TYPE _mtype )
	{
		
		switch(  _mtype)
		{
		case MOVE_TYPE.RIGHT1:
		MainPosition.from	= new Vector3(     0.0f,	0.0f,	-1500.0f );
		MainPosition.to		= new Vector3( -1512.0f,	0.0f,	-1500.0f );
		break;
		case MOVE_TYPE.RIGHT2:
		MainPosition.from	= new Vector3( -1512.0f,	0.0f,	-1500.0f );
		MainPosition.to		= new Vector3( -3024.0f,	0.0f,	-1500.0f );
		break;
		case MOVE_TYPE.LEFT1:
		MainPosition.from	= new Vector3( -3024.0f,	0.0f,	-1500.0f );
		MainPosition.to		= new Vector3( -1512.0f,	0.0f,	-1500.0f );
		break;
		case MOVE_TYPE.LEFT2:
		MainPosition.from	= new Vector3( -1512.0f,	0.0f,	-1500.0f );
		MainPosition.to		= new Vector3(     0.0f,	0.0f,	-1500.0f );
		break;
	}
	
	MainPosition.Reset();
	MainPosition.Play(true);
	
	Invoke( "WaitMoveList", 0.35f );
}

/// <summary>
/// Ends the lock that was set by TapPopUpButton or TapTopBackButton, sets the help ID again and
/// shows the help button.
/// </summary>
private void WaitMoveList()
{
	isMove = false;
	UpdateHelpButton();
	UpdateHelpButtonState(true);
}

	public	void	TapPopUpButton( int _type )
	{
	    // isMove drops taps made while a slide is still running.
	    if( isMove ) { return; }
	    isMove = true;

		PopUpType = (POPUPTYPE)_type;

		// Every pop-up is hidden before DrawPopUp turns on the needed stack.
		SetPopUpEnabled( false );

		DrawPopUp( _type );

		switch(_type)
		{
		    case (int)POPUPTYPE.FRIEND_STATUS:	UpdateFriendStatus();	break;
		    case (int)POPUPTYPE.SEND_MESSAGE:	UpdateSendMessage();	break;
		    case (int)POPUPTYPE.GIFT_SELECT:	UpdateGiftSelect();		break;
		}

		switch(_type)
		{
		    case (int)POPUPTYPE.FRIEND_STATUS:	UpdateFriendStatus();	break;
		    case (int)POPUPTYPE.SEND_MESSAGE:	UpdateSendMessage();	break;
		    case (int)POPUPTYPE.GIFT_SELECT:	UpdateGiftSelect();		break;
		}

		switch(_type)
		{
		    case (int)POPUPTYPE.FRIEND_STATUS:	SortTween.Play(true);	MoveScene( MOVE_TYPE.RIGHT1);	BackButtonScr.StartChangeEffect(2014001);	break;
		    // Sending a message does not slide the page: the message panel tweens in over a mask,
		    // and WaitBack blocks the back button for 0.31 seconds.
		    case (int)POPUPTYPE.SEND_MESSAGE:	MessageTween.Play(true);		UpdateMask(true);	Invoke( "WaitMoveList", 0.31f );	WaitBack = true;	StartCoroutine( WaitBackFunction() );	break;
		    case (int)POPUPTYPE.GIFT_SELECT:	MoveScene( MOVE_TYPE.RIGHT2);	BackButtonScr.StartChangeEffect(2014015);	break;
		}
	}
	
	/// <summary>
	/// The message and gift panels sit on top of the friend status panel, so status stays on for
	/// both.
	/// </summary>
	private	void	DrawPopUp( int _type )
	{
		switch( _type )
		{
			case (int)POPUPTYPE.FRIEND_STATUS:	DrawPopUpEnabled((int)POPUPTYPE.FRIEND_STATUS);		break;
			case (int)POPUPTYPE.SEND_MESSAGE:	DrawPopUpEnabled((int)POPUPTYPE.FRIEND_STATUS);
												DrawPopUpEnabled((int)POPUPTYPE.SEND_MESSAGE);		break;
			case (int)POPUPTYPE.GIFT_SELECT:	DrawPopUpEnabled((int)POPUPTYPE.FRIEND_STATUS);
												DrawPopUpEnabled((int)POPUPTYPE.GIFT_SELECT);		break;
		}
	}
	
	/// <summary>
	/// TOP leaves the scene, and the status and gift states pass the tap to their own panels;
	/// SEND_MESSAGE does nothing here.
	/// </summary>
	public	void	TapTopBackButton()
	{
		switch( PopUpType )
		{
			case POPUPTYPE.TOP:
				StartCoroutine( ChangeScene() );
				break;
			case POPUPTYPE.FRIEND_STATUS:
				if( isMove ) { return; }
				isMove = true;
				SortTween.Play(false);
				FriendStatus.TapBackButton();
				break;
			case POPUPTYPE.GIFT_SELECT:	GiftSelect.TapBackButton();	break;
		}
	}

	/// <summary>
	/// Each case steps back one level and sets PopUpType: status goes to TOP, while message and
	/// gift go back to status.
	/// </summary>
	public	void	TapBackButton( int _type )
	{
		switch(_type)
		{
		    // The help button is hidden during the slide, and WaitMoveList shows it again after
		    // 0.31 seconds.
		    case (int)POPUPTYPE.FRIEND_STATUS: SortTween.Play(false); MoveScene(MOVE_TYPE.LEFT2); PopUpType = POPUPTYPE.TOP; BackButtonScr.StartChangeEffect(2014000); UpdateHelpButtonState(false); Invoke("WaitMoveList", 0.31f); break;
		    case (int)POPUPTYPE.SEND_MESSAGE: MessageTween.Play(false); UpdateMask(false); PopUpType = POPUPTYPE.FRIEND_STATUS; WaitBack = true; StartCoroutine(WaitBackFunction()); break;
		    case (int)POPUPTYPE.GIFT_SELECT: MoveScene(MOVE_TYPE.LEFT1); PopUpType = POPUPTYPE.FRIEND_STATUS; BackButtonScr.StartChangeEffect(2014001); break;
		}
	}

	public	void	TapSceneBackButton()
	{
		// Set so that back input is ignored while the fade-out runs.
		SceneMove = true;

		StartCoroutine( ChangeScene() );
	}
	
	/// <summary>
	/// Waits for the screen to go black before menus are recycled and the scene removed, so the
	/// teardown is never seen.
	/// </summary>
	private	IEnumerator	ChangeScene()
	{
		yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut( GoeDynamicStatusManager.Instance.FadeTime ) );

		SetPopUpEnabled( false );

		MainPosition.from	= new Vector3( -1512.0f,	0.0f,	0.0f );
		MainPosition.to		= new Vector3(     0.0f,	0.0f,	0.0f );

		for( int i = 0; i < FriendObjectList.Count; i++ )
		{
			GoeFriendMenuPoolManager.Instance.RecycleFriendMenuIcon( FriendObjectList[i] );
		}

		foreach( GoeFriendMenu scr in FriendScriptList )
		{
			scr.SetEnabled( false );
		}

		GoeSceneManager.Instance.RemoveScene();
	}
	
	private void UpdateMask(bool _state)
	{
		if (_state)
		{
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		}
	}
	
	public	void	DrawFriendStatus()
	{
		// Ignored during a slide or while a status view is already open.
		if( isMove )								{ return; }
		if( DrawFriendStatusView )	{ return; }

		DrawFriendStatusView		= true;

		FriendStatusObj				= Instantiate( FriendStatusPrefab );
		if( FriendStatusObj != null )
		{
			FriendStatusObj.transform.parent		= transform;
			FriendStatusObj.transform.localScale	= Vector3.one;
			
			GoeFrinedStatus scr			= FriendStatusObj.GetComponent< GoeFrinedStatus >();
			// Int32.Parse throws when FriendCode is not numeric; EraseFriendStatus, passed by
			// name, destroys the view and clears the flag.
			scr.StartDrawFriendStatus(System.Int32.Parse(FriendData.FriendCode), this.transform, "EraseFriendStatus", new Vector3( 0.0f, 0.0f, -700.0f ));
		}
	}

	private	void	EraseFriendStatus()
	{
		DestroyObject( FriendStatusObj );
		FriendStatusObj			= null;
		DrawFriendStatusView	= false;
	}	

	/// <summary>
	/// Sends the display type to every live menu.
	/// </summary>
	public	void	TapStatusChangeButton( int _type )
	{
		for( int i = 0; i < FriendScriptList.Count; i++ )
		{
			GoeFriendMenu scr	= FriendScriptList[i];
			scr.TapStatusChangeButton( _type );
		}
	}

	public	void	TapSortButton()
	{
	    // NowSort blocks a second sort while this one runs.
	    if (NowSort) { return; }
		NowSort = true;

		StopCoroutine("CreateFriendList");

		SortType++;
		
		// SortType wraps around, so 2 becomes 3 and then resets to 0.
		if ( SortType >= 3 ) { SortType = 0; }
		
		// ローカルストレージに書き込み
		GoeUserStatusManager.Instance.SetSortFrendType(SortType);
		
		if ( GUIType == 0 )
		{
			// The range goes back to its start position so the rebuilt list is shown from the top.
			Range[ GUIType ].gameObject.transform.localPosition	= new Vector3( -3404.0f, 281.0f, 0.0f );
		}
		else
		{
			Range[ GUIType ].gameObject.transform.localPosition	= new Vector3( -3200.0f, 620.0f, 0.0f );
		}
		
		for( int i = 0; i < FriendObjectList.Count; i++ )
		{
			GoeFriendMenuPoolManager.Instance.RecycleFriendMenuIcon( FriendObjectList[i] );
		}

		FriendScriptList.Clear();
		FriendObjectList.Clear();
		dicFriendMenu.Clear();

		StartCoroutine( "CreateFriendList" );

		NowSort = false;
    }

	/// <summary>
	/// Total counts rows, which in landscape is count/2 rounded up (7 gives 4) and in portrait is
	/// the count itself.
	/// </summary>
	private	void SortFriendList()
	{
		if ( GUIType == 0 )
		{
			Range[ GUIType ].gameObject.transform.localPosition	= new Vector3( -3404.0f, 281.0f, 0.0f );
		}
		else
		{
			Range[ GUIType ].gameObject.transform.localPosition	= new Vector3( -3200.0f, 620.0f, 0.0f );
		}
		
		TapStatusChangeButton( ParamType );
		
		float Total	= 0.0f;
		
		if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
		{
			Total = FriendObjectList.Count/2;
			
			if( FriendObjectList.Count%2 == 1 )
			{
				Total = Total + 1.0f;
			}
		}
		else
		{
			Total = FriendObjectList.Count;
		}
		
		int Max = 0;
		
		if ( GUIType == 0 )
		{
			Max = 3;
		}
		else
		{
			Max = 5;
		}
		
		ScrollBarController[GUIType].SetScrollBar( Range[ GUIType ].transform, ScrollBar[ GUIType ], Max, Total, false, Range[ GUIType ].GetLimitPos(false) );

		StartCoroutine( "CreateFriendList" );
		
		NowSort = false;
	}
	
	/// <summary>
	/// Sorts the list in place and returns it; for play order the display stays on type 1 with no
	/// auto cycling.
	/// </summary>
	private	ArrayList	SortList( ArrayList _list )
	{
		if( SortType == 2 )
		{
			GoeFriendPlaySortClass Sort	= new GoeFriendPlaySortClass();
			_list.Sort( Sort );
			ParamType	= 1;
		}
		else if( SortType == 0 )
		{
			GoeFriendAtkSortClass Sort	= new GoeFriendAtkSortClass();
			_list.Sort( Sort );
			ParamType	= 0;
		}
		else if( SortType == 1 )
		{
			GoeFriendHPSortClass Sort	= new GoeFriendHPSortClass();
			_list.Sort( Sort );
			ParamType	= 0;
		}
		
		SortButtonLabel.text	= GoeDataTableManager.Instance.GetText( SortButtonTextID[ SortType ] );
		SortButtonImage.spriteName	= SortButtonName[ SortType ];
		
		PanelType				= ParamType;
		PanelCnt				= 0;
		
		if ( SortType == 2 )
		{
			UpdatePanel = false;
		}
		else
		{
			UpdatePanel = true;
		}
		
		return _list;
	}
	
	// 戻るボタン
	private void inputBackButtonEvent()
	{
		// Ignored while a managed pop-up is shown, the scene is moving, a status view is open, or
		// a previous back step is still locked.
		if( GoePopUpManager.Instance.CheckDrawPopUp() )	{ return; }
		if( SceneMove )									{ return; }
		if( FriendStatusObj != null )					{ return; }
		if( WaitBack )									{ return; }

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f);
		// In a pop-up state it steps back one level and stays locked for 0.31 seconds; at TOP it
		// leaves the scene.
		switch( PopUpType )
		{
		    case POPUPTYPE.FRIEND_STATUS:
		    case POPUPTYPE.SEND_MESSAGE:
		    case POPUPTYPE.GIFT_SELECT:
			    WaitBack = true;
			    TapBackButton((int)PopUpType);
			    StartCoroutine(WaitBackFunction());
			    break;
		    case POPUPTYPE.TOP:
			    TapSceneBackButton();
			    break;
		}
	}
	
	/// <summary>
	/// Lifts the back-button lock after 0.31 seconds, about the length of the panel tween.
	/// </summary>
	private IEnumerator WaitBackFunction()
	{
		yield return new WaitForSeconds( 0.31f );
		
		WaitBack = false;
	}
	
	/// <summary>
	/// The help ID is 30 at the top list and 31 in any pop-up.
	/// </summary>
	private	void	UpdateHelpButton()
	{
		if ( PopUpType == POPUPTYPE.TOP )
		{
			HelpButton.HelpID	= 30;
		}
		else
		{
			HelpButton.HelpID	= 31;
		}
	}
	
	public	void	UpdateHelpButtonState( bool _state )
	{
		HelpButton.gameObject.SetActiveRecursively( _state );
		HelpButton.bCollider.enabled	= _state;
	}

	/// <summary>
	/// Points every child UIAnchor at UICamera.
	/// </summary>
	public	void	SetCamera()
	{
		UIAnchor[] anchor = this.gameObject.GetComponentsInChildren< UIAnchor >();
		
		if ( anchor != null )
		{
			for ( int i=0; i < anchor.Length; ++i)
			{
				anchor[i].uiCamera = this.UICamera;
			}
		}
	}

	/// <summary>
	/// Orders by the TimeComparison value of LastTime from smallest to largest; null objects sort
	/// first.
	/// </summary>
	private static int CompareByFriendPlay( GameObject x, GameObject y )
	{
		if ( x == null && y == null )	{ return 0; }
		if ( x == null )				{ return -1; }
		if ( y == null )				{ return 1; }
		
		GoeFriendMenu	menu1	= x.GetComponent< GoeFriendMenu >();
		GoeFriendMenu	menu2	= y.GetComponent< GoeFriendMenu >();
		
		GoeFriendStatusClass.FriendStatusStr		data1	= menu1.FriendData;
		GoeFriendStatusClass.FriendStatusStr		data2	= menu2.FriendData;
		
		string p1 = data1.LastTime;
		string p2 = data2.LastTime;
		
		int	tm1 = GoeGenericFunction.Instance.TimeComparison( p1 );
		int	tm2 = GoeGenericFunction.Instance.TimeComparison( p2 );
		
		if ( tm1 < tm2 )	{ return -1; }
		if ( tm1 > tm2 )	{ return 1; }
		return 0;
	}

	/// <summary>
	/// Orders by Atk from highest to lowest, with nulls first; CompareByFriendHP does the same with
	/// HP.
	/// </summary>
	private static int CompareByFriendAtk( GameObject x, GameObject y )
	{
	    if ( x == null && y == null )	{ return 0; }
	    if ( x == null )				{ return -1; }
	    if ( y == null )				{ return 1; }

		GoeFriendMenu	menu1	= x.GetComponent< GoeFriendMenu >();
		GoeFriendMenu	menu2	= y.GetComponent< GoeFriendMenu >();

	    GoeFriendStatusClass.FriendStatusStr		data1	= menu1.FriendData;
	    GoeFriendStatusClass.FriendStatusStr		data2	= menu2.FriendData;

	    int p1 = data1.Atk;
	    int p2 = data2.Atk;

		if ( p1 < p2 )	{ return 1; }
		if ( p1 > p2 )	{ return -1; }
		return 0;
	}

	private	static int CompareByFriendHP( GameObject x, GameObject y )
	{
	    if ( x == null && y == null )	{ return 0; }
	    if ( x == null )				{ return -1; }
	    if ( y == null )				{ return 1; }

		GoeFriendMenu	menu1	= x.GetComponent< GoeFriendMenu >();
		GoeFriendMenu	menu2	= y.GetComponent< GoeFriendMenu >();
		
	    GoeFriendStatusClass.FriendStatusStr		data1	= menu1.FriendData;
	    GoeFriendStatusClass.FriendStatusStr		data2	= menu2.FriendData;
		
	    int p1 = data1.HP;
	    int p2 = data2.HP;
		
		if ( p1 < p2 )	{ return 1; }
		if ( p1 > p2 )	{ return -1; }
		return 0;
	}
	
	public	bool	GetisMove()
	{
	    return isMove;
	}
	
	/// <summary>
	/// Moves the shared display type forward on a timer and sends it to all live menus.
	/// </summary>
	void Update()
	{
	    if (!UpdatePanel) { return; }
	    PanelCnt += Time.deltaTime;
	    if (PanelCnt >= GoeDynamicStatusManager.Instance.ParamChangeWaitTime)
	    {
	        PanelCnt = 0;
	        PanelType++;
	        if (PanelType >= MaxPanelCnt) { PanelType = 0; }
	        
	        foreach (GoeFriendMenu scr in FriendScriptList)
	        {
	            scr.TapStatusChangeButton(PanelType);
	        }
	    }
	    
	}
}
