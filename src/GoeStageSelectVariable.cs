/*
 * Declares the shared state of the stage select scene. This includes enums for menu states,
 * loading and popup phases, directions and window types, plus a small sort record. Public fields
 * are Unity-serialized references to labels, tweens, popups, prefabs and colliders. Protected
 * fields hold runtime state such as the current phase, spawned instances, and lists of MVP boss
 * and treasure ship data. SceneInit and SceneRelease are empty overrides, and the only logic in
 * the class is a getter for isTreasureShipStage.
 */
using System.Collections;
using UnityEngine;

public class GoeStageSelectVariable : BriterenSceneBase
{
	public enum MENU_STATE
	{
		OPEN,
		SECOND,
		CLOSE
	}
	
	/// <summary>
	/// A plain pair of an id and a sort key, with no behaviour of its own.
	/// </summary>
	public class GoeEventStagePointInfo{
		public int Id;
		public int sortId;
	}
	
	 public enum PHASE
	{
		/// <summary>
		/// Members after NONE are numbered implicitly from 1 upward, so inserting a member shifts
		/// the numbers of every later one. StagePhase, OldPhase and PopUpPhase all start at NONE.
		/// </summary>
		NONE = 0,
		INIT,
		GET_FIRST_DATA,
		RE_GET_FIRST_DATA,
		GET_CHARACTER_INFO,
		GET_ALWAYS_DATA,
		GET_HELPER_LIST,
		UPDATE_PARAM,
		GET_POPUP_INFO,
		GET_TICKER,
		GET_USER_DECK,
		FIRST_OPEN_STAGE,
		OPEN_STAGE,
		RESULT_EFFECT,
		ENTRY_MVPBOSS,
		MOVE_MVPBOSS,
		ESCAPE_MVPBOSS,
		DEAD_MVPBOSS,
		ADMIN_MESSAGE,
		LOGIN_BONUS,
		REQUEST_COUNT,
		NEW_INFO_NUM,
		FRIEND_REQUEST,
		WRITE_REVIEW,
		COLLABORATION,
		GET_FREE_TICKET,
		GET_RED_TICKET,
		PREMIUM_SLOT_LIMIT,
		FIRST_BILLING_INFO,
		TICKET_TUTORIAL,
		TUTORIALS_BONUS,
		QUEST_CLEAR,
		LIMIT_CHECK,
		DRAW_LIMIT_USED,
		NEED_COIN,
		NEED_NPC,
		OPEN_RANK6,
		EVENT_STAGE_LIST,
		SELECT_BACKER,
		PARTY_INFO,
		MOVE_SHIP,
		STAGE_SELECT_LIST,
		LEVEL_SELECT,
		SELECT_STAGE,
		ADD_SCENE
	}
	 
	 /// <summary>
	 /// TR is fixed at 0, and TL, BR and BL follow as 1, 2 and 3.
	 /// </summary>
	 protected enum DIRECTION{
		
        TR = 0,
        TL,
        BR,
        BL,
    };
	
	public enum WINDOW_TYPE {
        NONE = 0,
        HELPER,
        PARTY,
    }

	/// <summary>
	/// Only forwards to the base constructor.
	/// </summary>
	public GoeStageSelectVariable()
		: base()
	{
	}

	// Use this for initialization
	public override void SceneInit()
	{
	}
	
	public override void SceneRelease()
	{
	}
	
	#region public variable
	
	public Camera UICamera;
	public GoeStageSelectUI UIScr;
	
	public UILabel UserName;
	public UILabel UserGold;
	public UILabel FreeTicket;
	public UILabel ChargedTicket;
	
	public UILabel NewInfoLabel;
	public UISprite NewInfoSprite;
	public UISprite NewTicketSprite;
	
	public UISprite SlotCampaignMenuSprite;
	public UISprite SlotCampaignSlotSprite;
	
	public NorvaLixRouletteIcon CharaIcon;
	public TweenPosition FriendTween;
	
	public GoeStageSelectAddFriend	AddFriend;
	public GoeStageSeelctPopUpInfo	PopUpInfo;
	public GoeBonusPopUp			BonusPopUp;
	public TweenPosition			BonusPopUpTween;
	public GoeFirstBillingCampaignInfoPopUp FirstBillingCampaignInfoPopUp;
	public TweenPosition FirstBillingCampaignInfoPopUpTween;
	public GoeNeedCoinPopUp		NeedCoinPopUp;
	public TweenPosition		NeedCoinPopUpTween;
	public BriterenNeedNPCPopUp 		NeedNPCPopUp;
	public TweenPosition		NeedNPCPopUpTween;
	
	public UILabel PopUpText;
	public UILabel PopUpTitle;
	public TweenPosition PopUpTween;
	public GoeLoginBonus LoginBonus;
	public TweenPosition LoginBonusTween;
	
	public TweenPosition       			SNSTween;
	public BriterenSNSPopUp					SNSPopUp;
	
	public GoeStageIconBaseMoveController StageIconBaseMoveController;
	
	public GoeSelectBacker SelectBackerScr;
	
	public TweenPosition BattlePlanTween;
	public TweenPosition BackButtonTween;
	public GoeBackButton BackButtonScr;
	public GoePartyVerification PartyVerification;
	public TweenPosition ReViewTween;
	public GoeReViewPopUp ReViewPopUp;
	public GoeCollaborationPopUp CollaborationPopUp;
	public GoeHelpList HelpList;
	
	/// <summary>
	/// Unity doesn't serialize protected fields. This tween, and the other protected object
	/// references, start null and have to be assigned from code.
	/// </summary>
	protected TweenPosition	IconBaseTween;
	public TweenPosition penRank6Tween;
	
	public GoeOpenRank6NoticePopUp OpenRank6NoticePopUp;
	
	public UILabel    SlotInfoPopUpText;
	public TweenPosition		SlotInfoPopUpTween;
	public UILabel  LimitStageUsedTimeLabel03;
	public UILabel  LimitStageUsedTimeLabel05;
	public TweenPosition LimitStageUsedTimeTween;
	
	#endregion
	
	#region protected variable
	public GoeStageSelectList StageSelectList;
	public GoeEventStageList EventStageList;
	/// <summary>
	/// OPEN is the zero value of MENU_STATE, so these three fields set CLOSE explicitly.
	/// </summary>
	public MENU_STATE MenuState = MENU_STATE.CLOSE;
	public MENU_STATE LevelState = MENU_STATE.CLOSE;
	public MENU_STATE HelpState = MENU_STATE.CLOSE;
	
	protected bool WaitCreateEventStage = true;
	
	public PHASE StagePhase;
	protected PHASE OldPhase;
	protected PHASE PopUpPhase;
	
	public GoeStageSelectUI.MENU_TYPE MenuType;
	protected bool FadeInOut;
	
	protected int GUIType;
	protected bool MoveLevelBase;
	protected long StageNeedCoin;
	protected int StageNeedNPC = -1;
	
	/// <summary>
	/// Starts as NONE, because NONE is the enum's zero value.
	/// </summary>
	public GoeStageSelectVariable.WINDOW_TYPE WindowType;
	
	protected int SelectStageID;
	protected bool DrawReVirwPopUp;
	protected bool DrawCollaborationPopUp;
	
	public bool NotUpdateModelPos;
	protected GoeStageSelectList.STAGE_TYPE ListStageType;
	/// <summary>
	/// The prefab fields are set in the inspector. The matching protected GameObject fields, such
	/// as SelectBacker, StageIconBase, StageInfo and FriendStatus, stay null until code assigns
	/// them.
	/// </summary>
	protected GameObject SelectBacker;
	public GameObject SelectBackerPrefabH;
	public GameObject SelectBackerPrefabV;
	/// <summary>
	/// Hashtable and ArrayList store plain objects, so readers have to cast their entries. Unity
	/// doesn't serialize these types, so each collection starts empty on every run.
	/// </summary>
	public Hashtable EventStageIcon    = new Hashtable();
	public ArrayList EventStageIDList  = new ArrayList();
	public ArrayList WeakStageIDList = new ArrayList();
	public ArrayList LimitStageIDList 	= new ArrayList();
	
	protected bool EventStageisSecond;
	protected ArrayList ClearQuestList = new ArrayList();
	
	public float TreasureShipZPos;
	/// <summary>
	/// A public field's initializer only applies to a newly added component; a value saved in the
	/// scene or prefab overrides -200f. TreasureShipZPos has no initializer, so it is 0 unless it
	/// is set there.
	/// </summary>
	public float MVPBossZPos = -200f;
	public int WeakStageTopID;
	public int LimitStageTopID;
	protected int WeakStageWeak;
	protected int LimitStageWeak;
	
	public GameObject LineParent;
	public GameObject LinePrefab;
	public UIPanel[] childPanel;
	public GameObject StageIconBasePrefab;
	protected GameObject StageIconBase;
	public GameObject StageInfoPrefab;
	public GameObject StageInfoMVPPrefab;
	protected GameObject StageInfo;
	public UISprite MaskImage;
	public BoxCollider MaskCollider;
	public BoxCollider BackButtonCollider;
	public GameObject FriendStatusPrefab;
	protected GameObject FriendStatus;
	public GameObject ticketGetPerformPrefab;
	
	public BoxCollider[] PopUpCollider;
	public GameObject HelperCamera;
	public UIPanel PopUpPanel;
	public UIPanel PremiumPopUpPanel;
	public GameObject TimeLimitPrefab;
	public GameObject  ItemInfo;
	
	protected bool ResetHelperList;
	protected bool DrawLimitStageUsedTime;
	protected bool WaitResumePopUp;
	protected float  menuOpenLockTime = 0;
	public UIAnchor[] AllAnchor;
	protected bool WaitCheckTicketBonusCampaign;
	protected bool DrawFirstBillingCampaignInfo;
	
	public GoeStageIconBase	StageIcon;
	protected int			NowEffectIconCnt;
	protected int			MaxEffectIconCnt;
	
	protected BriterenAvatar 			Princess;
	protected BriterenAvatar 			Player;
	protected NorvaLixController2 PrincessSkill;
	protected NorvaLixController2 PlayerSkill;
	protected bool			ResultEffect;
	protected bool			ResultState;
	protected bool			ResultEffectDraw;
	public bool 				WaitPlayerEndSkill;
	protected float				MoveWaitTime;
	
	protected int				MoveMVPBossCount;
	protected int				MaxMoveMVPBossCount;
	public bool					isMVPBossStage;
	/// <summary>
	/// MVP boss data is split across these collections by name, into effect, move, dead and escape
	/// lists. Nothing in this class fills them.
	/// </summary>
	protected Hashtable			MVPBossList = new Hashtable();
	protected Hashtable			MVPBossSkill = new Hashtable();
	protected Hashtable			MVPBossTween = new Hashtable();
	protected ArrayList 		EffectMVPBoss = new ArrayList();
	protected ArrayList 		MoveMVPBoss = new ArrayList();
	protected ArrayList 		DeadMVPBoss = new ArrayList();
	protected ArrayList 		EscapeMVPBoss = new ArrayList();
	protected ArrayList			EventStageID = new ArrayList();
	protected ArrayList			MVPBossStageID = new ArrayList();
	protected Hashtable			TreasureEventID = new Hashtable();
	
	protected int				MaxMoveTreasureShipCount;
	protected int				MoveTreasureShipCount;
	public bool					isTreasureShipStage;
	protected Hashtable			TreasureShipList = new Hashtable();
	protected Hashtable			TreasureShipTween = new Hashtable();
	protected ArrayList			MoveTreasureShip = new ArrayList();
	protected Hashtable			MoveShipStageIDList = new Hashtable();
	protected ArrayList			TreasureShipStageID = new ArrayList();
	
	protected Hashtable			MoveStageIDList = new Hashtable();
	protected Hashtable			MVPDirection = new Hashtable();
	
	protected float			H_Scale = 0.65f;
	protected float			V_Scale = 0.57f;
	
	protected float			H_Scale2 = 0.7f;
	protected float			V_Scale2 = 0.7f;
	protected bool		isSceneInit = true;
	public BriterenSkillManager2 SkillManager;
	public GoeMVPBossInfo MVPBossInfo;
	
	public bool			DebugStageIcon;
	protected int		ResumeTime;
	
	protected bool		AfterResume;
	protected ArrayList DstroyEventList = new ArrayList();
	protected ArrayList TechnicalBattleOoenNoticeList = new ArrayList();
	protected ArrayList isBuyCampaignProductIDCount = new ArrayList();
	protected ArrayList PremiumSlotLimitTime = new ArrayList();
	
	/// <summary>
	/// Fixed ids held as protected fields, so derived classes can read them or change them.
	/// </summary>
	protected int WeakButtonID = 888888;
	protected int LimitButtonID = 999999;
	
	public BoxCollider MenuBaseCollider;
	
	public GoeCharacterInfo FriendRequestData;
	
	protected bool DraeEventInfoMark = false;
	public bool DrawNeedNPCPopup = false;

	#endregion
	
	
	
	/// <summary>
	/// An accessor for isTreasureShipStage, which is also public and can be read directly.
	/// </summary>
	public bool GetisTreasureShipStage()
	{
		return isTreasureShipStage;
	}


}
