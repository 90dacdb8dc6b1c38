/*
 * Drives a monthly login-bonus calendar panel. UpdateLoginBonus reads today's date, resets per-row
 * state, fills each day's icon with its reward item and stamp, lays the icons out on a
 * Monday-first weekday grid, and plays a slide-in tween. When that tween finishes, FinTween flips
 * the rows marked as opening now. After their total time, UpdateNewGet stamps today's icon and may
 * spawn a new-item effect. Per-row state lives in calenderInfo, one CalenderInfo per calendar
 * line: createCalenderLoginBonusListItem fills it through SetCalenderOpenWeek, and
 * SetOpendCalnderWeekLine and UpdateRotationTween read it. Screen rotation is locked at the start
 * and released by UpdateNewGet, StampEndTweenFin or FinNewGetEffect, depending on which path runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class GoeLoginBonus : MonoBehaviour {
	public static Vector3 ICON_SCALE					= new Vector3(  69,   70,  0 );
	public static Vector3 ITEM_LABEL_NUM_POS			= new Vector3(  30,  -30,-40 );
	public static Vector3 ITEM_LABEL_NUM_SCALE			= new Vector3(  19,   19,  1 );
	public static Vector3 ITEM_ICON_DIV_ROT				= new Vector3(  0 ,  180,  0 );

	public static Vector3 NEW_ITEM_ICON_LABEL_NUM_POS	= new Vector3(  42,  -40,-40 );
	public static Vector3 NEW_ITEM_ICON_LABEL_NUM_SCALE	= new Vector3(  25,   25,  1 );

	/// <summary>
	/// The stamp tween runs in two stages. Stage 0 shrinks from the start scale to the half scale,
	/// and stage 1 shrinks from the half scale to the end scale, which has the same x and y as
	/// ICON_SCALE.
	/// </summary>
	public static Vector3 STAMP_START_SCALE				= new Vector3( 1500, 1500,  1 );
	public static Vector3 STAMP_HALF_START_SCALE		= new Vector3( 1000, 1000,  1 );
	public static Vector3 STAMP_END_SCALE				= new Vector3(   69,   70,  1 );

	/// <summary>
	/// Durations are indexed by stamp stage, so index 0 is the 0.3 s first stage and index 1 is the
	/// 0.25 s second stage, 0.55 s in total.
	/// </summary>
	public static float[] STAMP_PLAY_TIME               = new float[]{ 0.3f, 0.25f };
	/// <summary>
	/// This is the flip duration of each icon. UpdateRotationTween also adds it into
	/// tweenRotEndTime to know when every flip has ended.
	/// </summary>
	public static float ROT_TWEEN_PLAY_TIME				= 0.5f;

	public UIPanel MainPanel;
	public UILabel LoginText;
	public GoeLoginItemIcon[] Icon;
	public GameObject[] BlankIcon;
	public BoxCollider NextButton;
	public GameObject NewGetPrefab;

	public GameObject GetItemBase;
	
	/// <summary>
	/// This is the pooled icon of today's reward shown under GetItemBase. It must go back to the
	/// pool through RecycleItemIcon in DisabledLoginBonus or EraseLoginBonus.
	/// </summary>
	GameObject GetItemIcon;

	/// <summary>
	/// This is the item id of today's reward, set in UpdateLoginBonus. A value of 0 or less means
	/// no reward today and skips the stamp and new-item steps.
	/// </summary>
	int NewID;
	public bool DrawNewGetEffect;

	public WeekDay firstWeekDay = WeekDay.Mon;

	public UILabel[] WeekLabel;
	/// <summary>
	/// These defaults are overwritten by updateYMD. nowDay is 1-based, while icon and list indexes
	/// are 0-based (see getNowDay).
	/// </summary>
	public int nowYear  = 2014;
	public int nowMonth = 2;
	public int nowDay   = 10;

	/// <summary>
	/// This is the weekday that begins a calendar row. setSelectDayOfWeekNextLineOpen uses it to
	/// tell whether another row follows today in this month.
	/// </summary>
	public DayOfWeek fristDayOfWeekOpenLine = DayOfWeek.Monday;

	/// <summary>
	/// These are cached local positions of the first icon (root), the second icon (next column) and
	/// the eighth icon (next row). A zero vector means not captured yet, so a cache whose true
	/// position is zero is read again on every call.
	/// </summary>
	private Vector3 carendarRootPos = Vector3.zero;
	private Vector3 carendarHPos    = Vector3.zero;
	private Vector3 carendarVPos    = Vector3.zero;

	public Color textColorDefault   = new Color(   1.0f,    1.0f,    1.0f,	1.0f );
	public Color textColorBlue      = new Color( 10.0f/255.0f, 235.0f/255.0f, 235.0f/255.0f, 1.0f );
	public Color textColorRed       = new Color(255.0f/255.0f,  70.0f/255.0f, 20.0f/255.0f, 1.0f );

	[Serializable]
	public class CalenderInfo {
		/// <summary>
		/// Both markers are -1, meaning a row's first or last day index has not been recorded yet.
		/// </summary>
		public enum Def{
			 MIN_VALUE_INIT = -1
			,MAX_VALUE_INIT = -1
		}
		public OpenTween openTweenFlag;
		/// <summary>
		/// minWeekDay and maxWeekDay are 0-based day indexes into Icon for the first and last day
		/// placed in this row, not weekday numbers.
		/// </summary>
		public int minWeekDay;
		public int maxWeekDay;
		public CalenderInfo( OpenTween open_tween_flag, int min_week_day, int max_week_day ) {
			openTweenFlag = open_tween_flag;
			minWeekDay = min_week_day;
			maxWeekDay = max_week_day;
		}
		public void setOpenTweenFlag( OpenTween value ) {
			if ( openTweenFlag != value ) {
				openTweenFlag = value;
			}
		}
		public void setMinWeekDay( int value ) {
			if ( minWeekDay != value ) {
				minWeekDay = value;
			}
		}
		public void setMaxWeekDay( int value ) {
			if ( maxWeekDay != value ) {
				maxWeekDay = value;
			}
		}
	}

	/// <summary>
	/// NOW_OPEN_LINE_CALENDER rows are flipped in order by UpdateRotationTween.
	/// OPENED_LINE_CALENDER rows are redrawn face-up at once by SetOpendCalnderWeekLine. NON_OPEN
	/// rows are touched by neither.
	/// </summary>
	public enum OpenTween {
		 NON_OPEN = 0

		,NOW_OPEN_LINE_CALENDER

		,OPENED_LINE_CALENDER
	};

	public enum WeekDay {
		 Mon = 0
		,Tue
		,Wed
		,Thu
		,Fri
		,Sat
		,Sun
		,MAX
	};

	/// <summary>
	/// _MIN and _01 share 0, so _MAX equals 6 and calenderInfo holds six rows.
	/// </summary>
	public enum WeekLine {
		 _MIN = 0
		,_01 = 0
		,_02
		,_03 
		,_04
		,_05
		,_06
		,_MAX
	}

	/// <summary>
	/// This guards FinTween so that one finished slide-in starts the flip sequence once per
	/// UpdateLoginBonus.
	/// </summary>
	private bool isInit = true;

	/// <summary>
	/// Today must fall on one of these weekdays for the next-row check to run. The index of the
	/// matching entry also sets how many earlier days that check searches.
	/// </summary>
	public DayOfWeek[] selectNextOpenDayOfWeek = new DayOfWeek[]{ DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };

	public CalenderInfo[] calenderInfo;

	public enum SelectDayOfWeekNum {
		 SELECT_A = 0
		,SELECT_B

		,SELECT_C

		,SELECT_MAX
	}

	public TweenPosition tweenPosition;

	public int debugYear = 2014;
	public int debugMonth = 1;
	public int debugDay = 28;
	public int debugMaxDay = 31;

	/// <summary>
	/// This is the number of seconds StartTweenRotaion waits before UpdateNewGet. It is reset in
	/// UpdateLoginBonus and increased in UpdateRotationTween.
	/// </summary>
	public float tweenRotEndTime;
	
	void Awake()
	{
		// Six rows start as NON_OPEN with unset min and max, then the panel is hidden until
		// EnabledLoginBonus or UpdateLoginBonus shows it.
		calenderInfo = new CalenderInfo[ (int)WeekLine._MAX ];
		for ( int i = 0; i < (int)WeekLine._MAX; ++i ) {
			calenderInfo[i] = new CalenderInfo( OpenTween.NON_OPEN, -1, -1 );
		}

		DisabledLoginBonus();
	}

	public bool debugItemGet = false;
	public int todayItemIconID = 940099;
	
	public void EnabledLoginBonus()
	{
		gameObject.SetActiveRecursively(true);
		MainPanel.enabled = true;
		NextButton.enabled = false;
		
		for (var i = 0; i < Icon.Length; i++)
		{
			Icon[i].EnabledLoginItemIcon();
		}
	}

	/// <summary>
	/// The pooled reward icon is returned before the object is deactivated, so the pool gets it
	/// back while it is still reachable.
	/// </summary>
	public void DisabledLoginBonus()
	{
		MainPanel.enabled = false;
		NextButton.enabled = false;
		
		for (var i = 0; i < Icon.Length; i++)
		{
			Icon[i].DisabledLoginItemIcon();
		}
		
		if (GetItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(GetItemIcon);
			GetItemIcon = null;
		}
		
		gameObject.SetActiveRecursively(false);
	}

	void Update()
	{
	}

	public GoeStageSelectManager sManager;

	/// <summary>
	/// This routes the slide-in tween's finish message to FinTween on this object. That is how the
	/// flip sequence starts after UpdateLoginBonus plays the tween.
	/// </summary>
	void editorSetup()
	{
		tweenPosition = gameObject.GetComponent<TweenPosition>();
		if ( tweenPosition != null ) {
			tweenPosition.eventReceiver = gameObject;
			tweenPosition.callWhenFinished = "FinTween";
		}
	}

	/// <summary>
	/// The order of the steps matters. updateYMD must set nowDay first. Row state must be reset
	/// before createCalenderLoginBonusListItem fills it. The open flags must exist before
	/// SetOpendCalnderWeekLine redraws opened rows. Layout happens before SetCalenderDayActiveIcon
	/// toggles visibility.
	/// </summary>
	public void UpdateLoginBonus()
	{
		GoeSceneManager.Instance.LockScreenRotation();   // 回転ロック

		tweenRotEndTime = 0f;

		updateYMD();

		CarelnderWeekInit();
		
		DrawLoginBonus();
		
		NewID = getLoginBonusListNowDay();
		
		setAllItemInit();
		
		createCalenderLoginBonusListItem();

		SetOpendCalnderWeekLine();
		
		SetWeekDayTextColor();
		
		// Passing -1 makes the grid derive its first column from the weekday of the month's first
		// day.
		SetCalendarPanelPos(nowYear, nowMonth, -1);

		SetCalenderDayActiveIcon();

		createNewGetIcon(NewID);

		ChangeScreenRotation();

		// The flag is armed just before the slide-in plays so that its finish callback runs the
		// rotations.
		isInit = true;
		tweenPosition.Play(true);
	}

	/// <summary>
	/// This configures the two-stage stamp tween of each icon. Stage 0 reports StampStartTweenFin
	/// to the icon's ParentGameObject. Stage 1 reports StampEndTweenFin to this object, which
	/// enables the next button. Groups 100 and 101 stay clear of the per-day rotation groups 0 to
	/// 30. Icons lacking TweenRot or StampTween are skipped, and StampTween needs at least two
	/// entries.
	/// </summary>
	void setAllItemInit()
	{
		GoeLoginItemIcon loginBonusIcon = null;
		int index = 0;

		TweenScale tweenScale = null;

		for (var i = 0; i < Icon.Length; i++)
		{
			loginBonusIcon = Icon[i];

			if(loginBonusIcon == null){
				continue;
			}
      if (loginBonusIcon.TweenRot == null)
        continue;
      if (loginBonusIcon.StampTween == null)
        continue;

			index = 0;
			tweenScale = loginBonusIcon.StampTween[index];
			if (tweenScale != null)
			{
				tweenScale.enabled           = false;
				tweenScale.duration          = STAMP_PLAY_TIME[index];
				tweenScale.from              = STAMP_START_SCALE;
				tweenScale.to                = STAMP_HALF_START_SCALE;
				tweenScale.tweenGroup        = 100;
        tweenScale.eventReceiver     = loginBonusIcon.ParentGameObject;
        tweenScale.callWhenFinished  = "StampStartTweenFin";
			}

			index = 1;
			tweenScale = loginBonusIcon.StampTween[index];
			if (tweenScale != null)
			{
				tweenScale.enabled           = false;
				tweenScale.duration          = STAMP_PLAY_TIME[index];
				tweenScale.from              = STAMP_HALF_START_SCALE;
				tweenScale.to                = STAMP_END_SCALE;
				tweenScale.tweenGroup        = 101;
        tweenScale.eventReceiver     = gameObject;
        tweenScale.callWhenFinished  = "StampEndTweenFin";
			}
		}
	}

	/// <summary>
	/// The method walks every day of the month, so Icon must hold at least LoginBonusDay entries.
	/// Only days other than today get a stamp here; today is stamped later by UpdateNewGet. The row
	/// counter is threaded through SetCalenderOpenWeek, which advances it after each Sunday.
	/// </summary>
	void createCalenderLoginBonusListItem() {
		GoeLoginItemIcon loginBonusIcon = null;
		int iconid = 0;
		int line = 0;
		
		for (int i = 0; i < getLoginBonusDay(); ++i) {
			bool stampflg = false;
			
			if (i != getNowDay() && getStampDay(i))
				stampflg = true;
			
			loginBonusIcon = Icon[i];
			
			// アイコンがnullだった場合を想定
			if (loginBonusIcon == null)
				continue;

			// The rotation tween group is the day's 0-based index, which keeps each day's flip
			// separate.
			loginBonusIcon.TweenRot.tweenGroup = i;
			
			iconid = getLoginBonusList(i);

			loginBonusIcon.SetItem(iconid, stampflg, true, Vector3.zero, loginBonusIcon.TweenRot.transform, false );

			setItemIconZero( iconid, loginBonusIcon );

			DateTime date = new DateTime( nowYear, nowMonth, i+1 );

			// 日付不正データは無視する
			if (date == new DateTime(1999,1,1)) {
				continue;
			}

			// ラベル
			if( loginBonusIcon.label != null ) {
				loginBonusIcon.label.color = GetTextWeekColor( date.DayOfWeek );
			}

			line = SetCalenderOpenWeek( i, stampflg, line, loginBonusIcon, date );
		}
	}

	/// <summary>
	/// The icon comes from the pool and is parented to GetItemBase. Its transform is reset to
	/// identity so it fills the base, and its level label is moved to the larger new-item position
	/// and scale.
	/// </summary>
	void createNewGetIcon( int new_id ) {
		if (new_id <= 0)
			return;
		
		GetItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(new_id, false, false, 0, -1, -1, false, GetItemBase.transform);

		if( GetItemIcon != null ){
			GetItemIcon.transform.localScale = Vector3.one;
			GetItemIcon.transform.localRotation = Quaternion.Euler(Vector3.zero);
			GetItemIcon.transform.localPosition = Vector3.zero;

			GoeItemIcon itemIcon = GetItemIcon.GetComponent<GoeItemIcon>();
			if(itemIcon != null){

				itemIcon.DisableMaxSprite();
				itemIcon.DisableZIcon();
				if( itemIcon.levelLabel != null ){
					itemIcon.levelLabelTicketEnabled = true;
					itemIcon.levelLabelPos = NEW_ITEM_ICON_LABEL_NUM_POS;
					itemIcon.levelLabelPosTicket = NEW_ITEM_ICON_LABEL_NUM_POS;
					itemIcon.levelLabel.transform.localPosition = NEW_ITEM_ICON_LABEL_NUM_POS;
					itemIcon.levelLabel.transform.localScale    = NEW_ITEM_ICON_LABEL_NUM_SCALE;
					itemIcon.levelLabel.enabled = true;
				}
			}
		}

		return;
	}

	/// <summary>
	/// For days with no reward (id 0 or less), the icon stays visible with only its date label.
	/// nazoIcon, the stamp and the rotating part are hidden.
	/// </summary>
	void setItemIconZero( int iconid, GoeLoginItemIcon set_icon )
	{
		if ( set_icon == null ) {
			return;
		}

		if (iconid <= 0)
		{
			set_icon.gameObject.SetActiveRecursively(true);
			set_icon.label.gameObject.SetActiveRecursively(true);
			set_icon.nazoIcon.gameObject.SetActiveRecursively(false);
			set_icon.Stamp.gameObject.SetActiveRecursively(false);
			set_icon.TweenRot.gameObject.SetActiveRecursively(false);
		}
	}

	public void SetCalendarPanelPos( int first_week_day )
	{
		SetCalendarPanelPos( nowYear, nowMonth, first_week_day );
	}

	/// <summary>
	/// The first column comes from the first day's weekday. Sunday maps to column 6, and any other
	/// day maps to its DayOfWeek value minus 1, so a month starting on Wednesday (3) starts in
	/// column 2. A caller-given value is clamped to 0..6.
	/// </summary>
	public void SetCalendarPanelPos(  int year, int month, int first_week_day )
	{
		// 初期位置情報設定
		int calenderFirstWeek = (int)WeekDay.Sun;
		if ( first_week_day < 0 ) {
			DateTime startDate = new DateTime(year, month, 1);
			if ( startDate != new DateTime(1999,1,1) && startDate.DayOfWeek != DayOfWeek.Sunday ) {
				calenderFirstWeek = ( (int)startDate.DayOfWeek - 1 );
			} else {
				calenderFirstWeek = (int)WeekDay.Sun;
			}
		} else {
			calenderFirstWeek = first_week_day;
		}

		if ( calenderFirstWeek < (int)WeekDay.Mon ) {
			calenderFirstWeek = (int)WeekDay.Mon;
		} else if ( calenderFirstWeek > (int)WeekDay.MAX-1 ) {
			calenderFirstWeek = (int)WeekDay.MAX-1;
		}

		firstWeekDay = (WeekDay)calenderFirstWeek;

		// 本来あるべき位置
		Vector3 rootPos = Vector3.zero;
		if ( carendarRootPos.x != 0 || carendarRootPos.y != 0 || carendarRootPos.z != 0 ) {
			rootPos = carendarRootPos;
		} else {
			Transform root   = GetTransformIcon( (int)WeekDay.Mon );
			if ( root != null ) {
				rootPos = root.localPosition;
				carendarRootPos = rootPos;
			}
		}

		Vector3 moveH = Vector3.zero;
		if ( carendarHPos.x != 0 || carendarHPos.y != 0 || carendarHPos.z != 0 ) {
			moveH = carendarHPos;
		} else {
			Transform moveHTrs = GetTransformIcon( (int)WeekDay.Tue );
			if ( moveHTrs != null ) {
				moveH = moveHTrs.localPosition;
				carendarHPos = moveH;
			}
		}

		// 移動値調整(横)
		Vector3 moveHAdjust = moveH;
		if ( moveHAdjust.x < 0 ) {
			moveHAdjust.x *= -1;
		}

		Vector3 rootPosAdjust = rootPos;
		if ( rootPosAdjust.x < 0 ) {
			rootPosAdjust.x *= -1;
		}

		// The column step is the difference of the absolute x values of icons 0 and 1. For
		// example, root x -300 and next x -200 give a step of 100. The row step below is found the
		// same way from y with icon 7.
		if ( rootPosAdjust.x > moveHAdjust.x ) {
			moveH.x = ( rootPosAdjust.x - moveHAdjust.x );
		} else {
			moveH.x = ( moveHAdjust.x - rootPosAdjust.x );
		}
		moveH = new Vector3( moveH.x, 0, 0 );

		Vector3 moveV = Vector3.zero;
		if ( carendarVPos.x != 0 || carendarVPos.y != 0 || carendarVPos.z != 0 ) {
			moveV = carendarVPos;
		} else {
			Transform moveVTrs = GetTransformIcon( (int)WeekDay.MAX );
			if ( moveVTrs != null ) {
				moveV = moveVTrs.localPosition;
				carendarVPos = moveV;
			}
		}

		// 移動値調整(縦)
		Vector3 moveVAdjust = moveV;
		if ( moveVAdjust.y < 0 ) {
			moveVAdjust.y *= -1;
		}

		Vector3 rootPosAdjust2 = rootPos;
		if ( rootPosAdjust2.y < 0 ) {
			rootPosAdjust2.y *= -1;
		}

		if ( rootPosAdjust2.y > moveVAdjust.y ) {
			moveV.y = ( rootPosAdjust2.y - moveVAdjust.y );
		} else {
			moveV.y = ( moveVAdjust.y - rootPosAdjust2.y );
		}
		moveV = new Vector3( 0, moveV.y, 0 );

		GoeLoginItemIcon loginBonusIcon = null;
		
		int week = calenderFirstWeek;
		int line = 0;

		// 初期位置
		Vector3 currenctPos = rootPos;

		// 日にち分移動ループ
		for ( int i = 0; i < getLoginBonusDay(); ++i ) {

			loginBonusIcon = Icon[i];

			// アイコンがnullだった場合を想定
			if ( loginBonusIcon == null || loginBonusIcon.IsGameObjectActive() == false) {
				continue;
			}

			// 横移動
			currenctPos.x += moveH.x * week;

			// 縦移動
			currenctPos.y -= moveV.y * line;

			// アイコン設定
			loginBonusIcon.GetTransform().localPosition = currenctPos;

			// 行追加判定
			if ( week >= ( (int)WeekDay.MAX -1 ) ) {
				line++;
			}

			// 曜日移動
			week++;
			if ( week > (int)WeekDay.MAX - 1 ) {
				week = (int)WeekDay.Mon;
			}

			// 初期化
			currenctPos = rootPos;
		}

		return;
	}

	/// <summary>
	/// Icons past the month length are hidden. In a 30-day month, Icon[30] and later are
	/// deactivated, and the rest are activated.
	/// </summary>
	void SetCalenderDayActiveIcon() {
		GoeLoginItemIcon loginBonusIcon = null;

		for (var i = 0; i < Icon.Length; i++)
		{
			loginBonusIcon = Icon[i];

			if ( loginBonusIcon == null ) {
				continue;
			}

			// 表示カレンダーアイコン数妥当性判定
			int checkIconIndex = (i+1);
			if ( checkIconIndex > getLoginBonusDay() ) {
				loginBonusIcon.gameObject.SetActiveRecursively(false);
				continue;
			}

			loginBonusIcon.gameObject.SetActiveRecursively(true);
		}

		return;
	}

	// ラベル空　表示
	void SetOpendCalnderWeekLine() {
		GoeLoginItemIcon loginBonusIcon = null;

		for ( int l = 0; l < calenderInfo.Length; ++l ) {
			if ( calenderInfo == null ) {
				continue;
			}

			if ( calenderInfo[l] == null ) {
				continue;
			}

			CalenderInfo setIcon = calenderInfo[l];

			// 判定
			if ( setIcon.openTweenFlag != OpenTween.OPENED_LINE_CALENDER ) {
				continue;
			}

			for ( int i = setIcon.minWeekDay; i <= setIcon.maxWeekDay; ++i ) {
				loginBonusIcon = Icon[i];
				
				// アイコンがnullだった場合を想定

				if ( loginBonusIcon == null || loginBonusIcon.TweenRot == null) {
					continue;
				}

				// フレーム削除
				Icon[i].EraseFrame();
				
				int iconid = getLoginBonusList(i);

				// スタンプ判定
				bool stampflg = false;
				// Today is never stamped here, because its stamp plays as an effect in
				// UpdateNewGet.
				if ( i != getNowDay() ) {
					stampflg = getStampDay(i);
				}

				loginBonusIcon.SetItem(iconid, stampflg, true, Vector3.zero, loginBonusIcon.TweenRot.transform, true );

				setItemIconZero( iconid, loginBonusIcon );

				// 回転開始位置調整
				loginBonusIcon.SetRotaionYZero( loginBonusIcon.TweenRot.transform );
			}
		}

		return;
	}

	// 各曜日transformの取得
	Transform GetTransformIcon( int index ) {
		Transform retTransform = null;

		if ( Icon == null || index < 0 || index >= Icon.Length ) {
			return null;
		}

		if ( Icon[index] != null ) {
			GoeLoginItemIcon getIcon = Icon[index];
			if ( getIcon.IsGameObjectActive() ) {
				retTransform = getIcon.GetTransform();
			}
		}
		return retTransform;
	}

	void LabelSet()
	{
		// With no bonus list, the label text is left unchanged.
		if ( !isLoginBonusListActive() ) {
			return;
		}

		string SetLoginText;

		SetLoginText = GoeDataTableManager.Instance.GetText(4000162);
		// The month number replaces the %p0 placeholder. When today has a reward, its item name is
		// appended on a new line inside an NGUI color tag.
		SetLoginText = SetLoginText.Replace("%p0", nowMonth.ToString() );

		int itemid = getLoginBonusListNowDay();
		if ( itemid > 0 ) {
			SetLoginText += "\n";
			SetLoginText += "[ffaa00]";
			SetLoginText += GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemid, "text") );
			SetLoginText += "[-]";
		}

		LoginText.text = SetLoginText;
	}

	public void DrawLoginBonus()
	{
		gameObject.SetActiveRecursively(true);
		
		NextButton.enabled = false;
	}
	
	public void EraseLoginBonus()
	{
		for (var i = 0; i < Icon.Length; i++)
		{
			if ( Icon == null || Icon[i] == null ) {
				continue;
			}
			Icon[i].EraseFrame();
		}
		
		gameObject.SetActiveRecursively(false);
		
		NextButton.enabled = false;

		if (GetItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(GetItemIcon);
			GetItemIcon = null;
		}
	}

	public void ChangeScreenRotation()
	{
		// Children react first to the rotation, and then the label text is rebuilt.
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
		
		LabelSet();
	}

	// 初期表示用
	void FinTween() {
		if ( !isInit ) {
			return;
		}
		isInit = false;

		UpdateRotationTween();
	}

	/// <summary>
	/// Every day that has an item in a NOW_OPEN_LINE_CALENDER row flips with a delay of 0.1 s times
	/// its order. With five such days, the delays are 0 to 0.4 s and the wait adds 0.5 + 0.5 = 1.0
	/// s, which covers the last flip ending at 0.9 s. With no flips, UpdateNewGet runs at once.
	/// </summary>
	void UpdateRotationTween() {
		int tweenTime = 0;
		for ( int l = 0; l < calenderInfo.Length; ++l ) {
			if ( calenderInfo == null ) {
				continue;
			}

			if ( calenderInfo[l] == null ) {
				continue;
			}

			CalenderInfo setIcon = calenderInfo[l];
			if ( setIcon.openTweenFlag != OpenTween.NOW_OPEN_LINE_CALENDER ) {
				continue;
			}
			
			for ( int i = setIcon.minWeekDay; i <= setIcon.maxWeekDay; ++i ) {
				if( i < 0 || Icon == null || i >= Icon.Length || Icon.Length <= 0 ) {
					continue;
				}

				GoeLoginItemIcon setIcon2 = Icon[i];
				if ( setIcon2 == null ) {
					continue;
				}

				if ( getLoginBonusList(i) <= 0 ) {
					continue;
				}
				
				setIcon2.StartTweenRotaion( ROT_TWEEN_PLAY_TIME, 0.1f * tweenTime );
				++tweenTime;
			}
		}

		if ( tweenTime <= 0 ) {
			UpdateNewGet();
		} else {
			tweenRotEndTime += ( ROT_TWEEN_PLAY_TIME + ( 0.1f * tweenTime ) );
			StartCoroutine(StartTweenRotaion());
		}
	}

	/// <summary>
	/// This waits for all flips, then calls UpdateNewGet through Invoke on the next opportunity.
	/// </summary>
	IEnumerator StartTweenRotaion()
	{
		yield return new WaitForSeconds(tweenRotEndTime);
		
		Invoke("UpdateNewGet", 0f);
	}

	/// <summary>
	/// With no reward, the button is enabled and rotation is unlocked here. Otherwise today's stamp
	/// plays, and its second stage ends in StampEndTweenFin. If the item is flagged as new,
	/// rotation is locked again until FinNewGetEffect.
	/// </summary>
	void UpdateNewGet()
	{
		if (NewID <= 0)
		{
			NextButton.enabled = true;
			// 回転ロック
			GoeSceneManager.Instance.UnlockScreenRotation();

			return;
		}

		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(NewID);

		Icon[getNowDay()].StartStampEffect();
		DrawNewGetEffect = false;
		if (info != null && info.itemNewFlg == 1)
		{
			DrawNewGetEffect = true;
			// 回転ロック
			GoeSceneManager.Instance.LockScreenRotation();
		}

		StartCoroutine(StartLoginBonusEffect());
	}

	/// <summary>
	/// This starts 0.51 s after the stamp begins, then spawns the new-item effect only when
	/// UpdateNewGet set DrawNewGetEffect.
	/// </summary>
	IEnumerator StartLoginBonusEffect()
	{
		float WaitTime = 0.51f;

		yield return new WaitForSeconds(WaitTime);

		if (DrawNewGetEffect)
		{
			if (NewID > 0)
			{
				GameObject NewGet = GameObject.Instantiate(NewGetPrefab);
				NewGet.transform.parent        = this.transform;
				NewGet.transform.localScale    = Vector3.one;
				// The effect is pushed far forward on z so that it draws in front of the calendar
				// icons.
				NewGet.transform.localPosition = new Vector3(  0,  0, -2500.0f );
			
				GoeNewItemGet ItemGet = NewGet.GetComponent<GoeNewItemGet>();
				ItemGet.SetFinishEventReceiver(gameObject, "FinNewGetEffect");
				ItemGet.Rank6OverEfcPosZH = -14.00f;
				ItemGet.Init(NewID, false, true, true); // Boxdefault無効
			}
			else
			{
				NextButton.enabled = true;
			}
		}
	}
	void FinNewGetEffect()
	{
		DrawNewGetEffect = false;
		// 回転ロック解除
		GoeSceneManager.Instance.UnlockScreenRotation();
	}
	
	void StampEndTweenFin()
	{
		NextButton.enabled = true;
		// 回転ロック解除
		GoeSceneManager.Instance.UnlockScreenRotation();
	}

	public void UpdateRotation(bool isH)
	{
		BriterenScreenRotationStretch[] stretch = this.gameObject.GetComponentsInChildren<BriterenScreenRotationStretch>();
		if (stretch != null) {
			foreach (BriterenScreenRotationStretch aStretch in stretch) {
				if (isH == true) {
					aStretch.ChangeScreenRotationStretch( GoeSceneManager.SCREEN_ACPECT.HORIZONTAL );
				}
				else {
					aStretch.ChangeScreenRotationStretch( GoeSceneManager.SCREEN_ACPECT.VERTICAL );
				}
			}
		}
	}

	/// <summary>
	/// This tests bit number day of the mask. For example, data 5 (binary 101) with day 2 gives
	/// true, and with day 1 gives false. Day 31 uses the sign bit, which the &amp; test still
	/// reads.
	/// </summary>
	bool isDayBitHit( int data, int day ) {
		if ( day < 0 || day > 31 ) {
			return false;
		}

		if ( ( data & ( 1 << day ) ) != 0 ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// day is the 0-based index and also the bit number. A set bit counts only when that day has a
	/// reward id above 0.
	/// </summary>
	bool getStampDay( int day ) {
		int iconid = getLoginBonusList( day );

		// アイコンＩＤが無効の場合、無視
		if ( iconid <= 0 ) {
			return false;
		}

		if ( isDayBitHit( GoeDynamicStatusManager.Instance.LoginBonusStampList, day ) ) {
			return true;
		}
		return false;
	}

	Color GetTextWeekColor( DayOfWeek day_of_week ) {
		Color retColor = Color.white;

		switch ( day_of_week ) {
		case DayOfWeek.Saturday: retColor  = textColorBlue; break;
		case DayOfWeek.Sunday: retColor    = textColorRed; break;
		default: retColor                  = textColorDefault; break;
		}
		return retColor;
	}

	/// <summary>
	/// WeekLabel needs seven entries in Monday-first order. Monday to Friday get the default color,
	/// Saturday blue and Sunday red.
	/// </summary>
	void SetWeekDayTextColor() {
		UILabel getWeekDayText = null;

		for ( int i = (int)WeekDay.Mon; i <= (int)WeekDay.Fri; ++i ) {
			getWeekDayText = WeekLabel[i];
			if ( getWeekDayText != null ) {
				getWeekDayText.color = textColorDefault;
			}
		}

		getWeekDayText = WeekLabel[(int)WeekDay.Sat];
		if ( getWeekDayText != null ) {
			getWeekDayText.color = textColorBlue;
		}

		getWeekDayText = WeekLabel[(int)WeekDay.Sun];
		if ( getWeekDayText != null ) {
			getWeekDayText.color = textColorRed;
		}
	}

	// 解放できる曜日　取得
	int SetCalenderOpenWeek( int index, bool stamp, int line, GoeLoginItemIcon set_icon, DateTime d ) {
		 
		if ( calenderInfo == null || line >= calenderInfo.Length ) {
			return line;
		}

		if ( calenderInfo[line] == null ) {
			return line;
		}

		CalenderInfo setIcon = calenderInfo[line];

		int checkDate = index + 1;

		// 未来以外
		if ( stamp || checkDate == nowDay ) {

			// A stamped day after today fails this test, so it keeps its face as SetItem left it.
			if ( checkDate <= nowDay ) {
				// 現在日
				if ( setIcon.openTweenFlag != OpenTween.OPENED_LINE_CALENDER && checkDate == nowDay ) {
					set_icon.SetRotaionYInv( set_icon.TweenRot.transform );
					setIcon.setOpenTweenFlag( OpenTween.NOW_OPEN_LINE_CALENDER );

					// 回転処理未開始　確実に先開放(Icon停止IconOpenCalenderSprite分開放)
					for ( int l = line -1; l >= (int)WeekLine._MIN; --l ) {
						if ( calenderInfo == null || l >= calenderInfo.Length ) {
							continue;
						}
						
						if ( calenderInfo[l] == null ) {
							continue;
						}
						
						CalenderInfo setIcon2 = calenderInfo[l];
						
						// 回転待機カレンダー
						if ( setIcon2.openTweenFlag == OpenTween.NON_OPEN ) {
							setIcon2.setOpenTweenFlag( OpenTween.NOW_OPEN_LINE_CALENDER );
						}
					}
				} else if ( setIcon.openTweenFlag == OpenTween.NON_OPEN && checkDate != nowDay ) {

					// 回転処理未開始　確実に先開放(Icon停止IconOpenCalenderSprite分開放)
					for ( int l = line -1; l >= (int)WeekLine._MIN; --l ) {
						if ( calenderInfo == null || l >= calenderInfo.Length ) {
							continue;
						}
						
						if ( calenderInfo[l] == null ) {
							continue;
						}
						
						CalenderInfo setIcon2 = calenderInfo[l];
						
						// 回転待機カレンダー
						if ( setIcon2.openTweenFlag == OpenTween.NON_OPEN ) {
							setIcon2.setOpenTweenFlag( OpenTween.OPENED_LINE_CALENDER );
						}
					}

					setIcon.setOpenTweenFlag( OpenTween.OPENED_LINE_CALENDER );
					set_icon.SetRotaionYZero( set_icon.TweenRot.transform );
				}

				// ５曜以降の解放
				setSelectDayOfWeekNextLineOpen( checkDate, d.DayOfWeek, line );
			}

		} else {
			set_icon.SetRotaionYInv( set_icon.TweenRot.transform );
		}

		// The first day reaching this row records its index as the row's minimum.
		if ( setIcon.minWeekDay <= (int)CalenderInfo.Def.MIN_VALUE_INIT ) {
			setIcon.setMinWeekDay( index ); // 行IconMin値
		}

		// 次行処理
		if ( d.DayOfWeek == DayOfWeek.Sunday ) {
			if ( setIcon.maxWeekDay <= (int)CalenderInfo.Def.MAX_VALUE_INIT ) {
				setIcon.setMaxWeekDay( index ); // 行IconMax値
			}

			line++; // 行カウント追加
		} else {
			// The month's last day closes a partial final row.
			if ( index >= getLoginBonusDay() -1 && setIcon.maxWeekDay <= (int)CalenderInfo.Def.MAX_VALUE_INIT ) {
				// ログインボーナス日付の最大値到達時（中途半端な行）
				setIcon.setMaxWeekDay( index ); // 行IconMax値
			}
		}

		return line;
	}

	// 次行の曜日で開放判定初回一回
	public void setSelectDayOfWeekNextLineOpen( int now_today, DayOfWeek now_day_of_week, int line ) {
		if ( now_today != nowDay ) {
			return;
		}

		// 判定不要曜日
		bool skipflg = false;
		int i = 0;
		for ( i = 0; i < selectNextOpenDayOfWeek.Length; ++i ) {
			DayOfWeek checkDayOfWeek = selectNextOpenDayOfWeek[i];
			if ( now_day_of_week == checkDayOfWeek )
			{
				skipflg = true;
				break;
			}
		}
		
		if ( !skipflg ) {
			return;
		}

		// 月の最終日カウント分処理する
		bool checkNextFirstDateFlg = false;
		DateTime expcetionDate = new DateTime(1999,1,1);
		// The search starts at index now_today, the day after today in 0-based terms.
		for ( int checkNextLine = (now_today -1) + 1; checkNextLine < getLoginBonusDay(); ++checkNextLine ) {
			
			int checkNextDate = checkNextLine + 1;
			DateTime checkNextDateTimeData = new DateTime( nowYear, nowMonth, checkNextDate );
			if ( checkNextDateTimeData == expcetionDate ) {
				continue;
			}

			if( checkNextDateTimeData.DayOfWeek == fristDayOfWeekOpenLine ) {

				// 次行の先頭曜日発見
				checkNextFirstDateFlg = true;

				break;
			}
		}

		// 今月は次に曜日がない
		if ( !checkNextFirstDateFlg ) {

			// 一行下までのオープンを判定する
			int line_checlkDown = line -1;

			if ( calenderInfo == null || line_checlkDown >= calenderInfo.Length ) {
				return;
			}

			if ( calenderInfo[line_checlkDown] == null ) {
				return;
			}

			CalenderInfo setIcon2 = calenderInfo[line_checlkDown];
			if ( setIcon2 == null ) {
				return;
			}

			bool checkNextDateStamp = false;

			// 次射影は終了っスタンプのサーチ
			for ( int recheckNextLine = setIcon2.minWeekDay; recheckNextLine < setIcon2.maxWeekDay; ++recheckNextLine ) {

				int checkNextDate = recheckNextLine + 1;
				DateTime checkNextDateTimeData = new DateTime( nowYear, nowMonth, checkNextDate );
				if ( checkNextDateTimeData == expcetionDate ) {
					continue;
				}

				// 半行処理
				
				// 曜日サーチ
				for ( int du = 0; du < selectNextOpenDayOfWeek.Length; ++du ) {
					DayOfWeek checkDate = selectNextOpenDayOfWeek[du];
					if ( checkNextDateTimeData.DayOfWeek == checkDate ) {

						// 判定
						if ( getStampDay( recheckNextLine ) ) {
							checkNextDateStamp = true;
							break;
						}

					}

				}

				if ( checkNextDateStamp ) {
					break;
				}
			}

			if ( checkNextDateStamp ) {
				// オープン行の下行の情報を書き換える
				int expandLine = line;

				if ( calenderInfo == null || expandLine >= calenderInfo.Length ) {
					return;
				}
				
				if ( calenderInfo[expandLine] == null ) {
					return;
				}
				
				CalenderInfo setIcon3 = calenderInfo[expandLine];
				if ( setIcon3 == null ) {
					return;
				}

				setIcon3.setOpenTweenFlag( OpenTween.OPENED_LINE_CALENDER );
			}
			return;
		}

		// 下行が回転開始判定
		int line_checlkUp = line +1;

		if ( calenderInfo == null || line_checlkUp >= calenderInfo.Length ) {
			return;
		}
		
		if ( calenderInfo[line_checlkUp] == null ) {
			return;
		}
		
		CalenderInfo setIcon4 = calenderInfo[line_checlkUp];
		if ( setIcon4 == null ) {
			return;
		}

		switch ( setIcon4.openTweenFlag ) {
		case OpenTween.NON_OPEN:
		case OpenTween.NOW_OPEN_LINE_CALENDER: // 未回転
			break;
		default:
			return;
		}

		bool findStampNextFirstDate = false; // 次行先頭スタンプ発見フラグ
		
		// 現在日先頭日付から
		int checkDateTime = ( now_today - 1 );

		// サーチ回数
		for ( ; i > 0; --i ) {

			// サーチ下向き（上に向かってサーチ）
			checkDateTime--;

			// 最小値
			if ( checkDateTime < 0 ) {
				break;
			}

			// 現在の日付まで到達したらここで抜ける
			if ( checkDateTime == getNowDay() ) {
				continue;
			}
			
			if ( getStampDay( checkDateTime ) ) {
				findStampNextFirstDate = true;
				break;
			}
		}

		// 次行先頭の曜日の日付にスタンプ無しは回転で表示
		if ( !findStampNextFirstDate ) {
			setIcon4.setOpenTweenFlag( OpenTween.NOW_OPEN_LINE_CALENDER );
		} else { // それ以外は回転準備まででOK(他条件で開放)
			setIcon4.setOpenTweenFlag( OpenTween.OPENED_LINE_CALENDER );
		}

		return;
	}

	/// <summary>
	/// This is called on every update so that min and max start at -1 again before
	/// SetCalenderOpenWeek records them.
	/// </summary>
	void CarelnderWeekInit() {
		for ( int i = 0; i < (int)WeekLine._MAX; ++i ) {
			calenderInfo[i] = new CalenderInfo( OpenTween.NON_OPEN, -1, -1 );
		}
		return;
	}

	bool isLoginBonusListActive() {
		if ( GoeDynamicStatusManager.Instance.LoginBonusList == null || GoeDynamicStatusManager.Instance.LoginBonusList.Count <= 0 ) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// The result is 0 for an index outside 0..31, a missing list or a null entry, and 0 is treated
	/// everywhere as no reward. Otherwise the entry is cast to int as an item id.
	/// </summary>
	int getLoginBonusList( int index ) {
		if ( index < 0 || index > 31 || !isLoginBonusListActive() || GoeDynamicStatusManager.Instance.LoginBonusList[index] == null ) {
			return 0;
		}

		return (int)GoeDynamicStatusManager.Instance.LoginBonusList[index];
	}

	int getLoginBonusListNowDay() {
		return getLoginBonusList( getNowDay() );
	}

	/// <summary>
	/// This converts the 1-based nowDay to a 0-based index, clamped to 0 at the low end.
	/// </summary>
	int getNowDay() {
		int day = nowDay - 1;
		if ( day < 0 ) {
			return 0;
		}
		return day;
	}

	int getLoginBonusDay() {
		return GoeDynamicStatusManager.Instance.LoginBonusDay;
	}

	int getLoginBonusToday() {
		return GoeDynamicStatusManager.Instance.LoginBonusToday;
	}

	/// <summary>
	/// LoginBonusToday holds a date as an eight-digit number in year, month, day order. Any other
	/// digit count restores the defaults.
	/// </summary>
	void updateYMD() {
		string loginToday = getLoginBonusToday().ToString();

		// 不正な値
		if ( string.IsNullOrEmpty( loginToday ) || loginToday.Length < 8 || loginToday.Length > 8 ) {
			nowYear  = 2014;
			nowMonth = 2;
			nowDay   = 10;
			return;
		}

		// データ解析処理
		nowYear           = int.Parse( string.Empty + loginToday.Remove(4, 4 ) );

		string checkMonth = loginToday.Remove(0, 4 );
		nowMonth          = int.Parse( checkMonth.Remove(2, 2 ) );

		nowDay            = int.Parse( loginToday.Remove(0, 6 ) );
	}

}
