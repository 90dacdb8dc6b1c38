/*
 * Serves as the central hub of the world-map stage-select scene: inspector-wired references to
 * cameras, controllers, popups and UI widgets, plus shared state that the controllers read and
 * write through plain properties. Awake prepares the scene from the screen aspect; SceneInit hands
 * off to sController.InitStageSelect; StartFadeIn later hides the wait circle and fades the scene
 * in. A phase task queue held by GoeDynamicStatusManager is managed here with deduplicating add,
 * front insert, lookup and peek helpers. On resume, OnApplicationPause compares elapsed wall-clock
 * seconds against thresholds to pick either a full resume coroutine or a server-time refresh. A
 * static event fires roughly once per minute for timer-driven listeners.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs in the editor as well, so Awake, OnApplicationPause and OnDestroy each return early unless
/// Application.isPlaying; Update has no such guard.
/// </summary>
[ExecuteInEditMode]
public class GoeStageSelectManager : BriterenSceneBase
{
	/// <summary>
	/// GUIType values: 0 is the horizontal layout, PORTRAIT the vertical one.
	/// </summary>
	public enum SelectScreen {
		/// <summary>
		/// Awake stores the literal 1 in GUIType for a vertical screen rather than using this
		/// member, so the two values must stay equal.
		/// </summary>
		PORTRAIT = 1,
	}
	/// <summary>
	/// Camera that SetAnchor assigns to every child UIAnchor; Awake instead gives AllAnchor the
	/// scene manager's UI camera.
	/// </summary>
	public Camera UICamera = null;
	/// <summary>
	/// Awake deactivates this camera's GameObject, so it starts hidden.
	/// </summary>
	public Camera HelpCamera = null;
	public Camera ViewCamera = null;
	
	public BriterenStageSelectNetwork sNetwork = null;
	
	/// <summary>
	/// Main flow controller: receives SceneInit, resume handling, SceneReStart and phase changes
	/// from this class.
	/// </summary>
	public GoeStageSelectController sController = null;
	
	public GoeStageSelectMiscellaneous sMiscellaneous = null;
	
	public BriterenStageSelectDecision sDecision = null;

	public GoeStageIconBaseController StageIconBaseController = null;

	public GoeStageIconBaseMoveManager StageIconBaseMoveManager = null;

	public GoeTreasureShipController TreasureShipController = null;
	
	public GoeBackButton BackButtonScr = null;
	
	public GoeEventStageList EventStageList = null;
	
	public GoeStageSelectMenuController sMenuController = null;
	
	public GoeTickerController TickerController = null;
	
	public GoeHelpList HelpList = null;

	public GoeStageSelectResumeController sResumeController = null;

	public GoeStageSelectModel sModel = null;

	public GoeStageSelectBattle sBattle = null;

	public GoeRankListController RankListController = null;
	
	public GoeSelectBacker SelectBacker = null;
	
	public GoePartyVerification PartyVerification = null;
	
	public GoeNeedCoinPopUp NeedCoin = null;
	
	public GoeStageSelectList StageSelectList = null;
	
	public GoeStageSelectPopUpController sPopUpController = null;

	public GoeLoginBonus LoginBonus = null;

	public GoeAdminPopUp AdminPopUp = null;
	
	public GoeStageSelectAddFriend AddFriend = null;
	
	public GoeReViewPopUp ReViewPopUp = null;
	
	public GoeCollaborationPopUp CollaborationPopUp = null;

	public GoeBonusPopUp BonusPopUp = null;

	public GoeFirstBillingCampaignInfoPopUp FirstBillingCampaignInfoPopUp = null;
	
	public GoeLimitStageUsedPopUp LimitStageUsedPopUp = null;
	
	public GoePremiumSlotLimitPopUp PremiumSlotLimitPopUp = null;
	
	public GoeOpenRank6NoticePopUp OpenRank6NoticePopUp = null;

	public GoeMenuPanelController MenuPanelController = null;
	
	public GoeAchievementClearPopUp AchievementClearPopUp = null;
	
	public GoeGenericMessagePopUp GenericMessagePopUp = null;
	
	public GoeHelpButton HelpButtonScript = null;
	
	public GoeStageSelectTutorialManager sTutorialManager = null;

	public GoeItemMixedOKPopUp ItemMixedOKPopUp = null;
	
	public GoeItemMasterNotificationPopUp ItemMasterNotificationPopUp = null;

	public GoeSearchSupporterController SearchSupporterController = null;

	public GoeMedalGetPopUp MedalGetPopUp = null;

	public GoeWorldMapEventBuffIconController WorldMapEventBuffIconController = null;

	public GoeAchievementWithStageList AchievementWithStageList = null;

	public GoeSpecialRaidController SpecialRaidController = null;

	public GoeSearchEndPopUp SearchEndPopUp = null;

	public GoeAdDisplayPopUp AdDisplayPopUp = null;
	#region HideInspectorプロパティ
	// ステージ開始のアバター、その他 : 初期設定は隠し
	[HideInInspector]
	public GoeStageIconBase StageIconBaseScript;
	[HideInInspector]
	public WebViewer WebViewerScr;
	[HideInInspector]
	public GoeEventBuffExplanation EventBuffExplanationScr;
	#endregion //HideInspectorプロパティ
	
	public GoeDropItemWithStageList DropItemWithStageList = null;

	public GoeTreasureChallengeSystemContoller TreasureChallengeSystemContoller = null;
	public GoeTreasureChallengeSystemPopUp TreasureChallengeSystemPopUp = null;

	public GoeLvUpAchievementListButton LvUpAchievementListButton = null;

	public GoeTargetItemRootPopUp TargetItemRootPopUp = null;
	public GoeTargetItem TargetItem = null;
	
	public GameObject StageScale = null;
	#region HideInspectorプロパティ
	[HideInInspector]
	public GameObject StageIconBase;
	#endregion //HideInspectorプロパティ
	public GameObject BuffIconPrefab = null;
	public GameObject ItemInfoPrefab = null;
	
	public GameObject TimeLimitPrefab = null;
	
	public GameObject WebViewerPrefab = null;
	
	public GameObject FriendStatusPrefab = null;
	
	public GameObject LimitRankingButtonPrefab = null;
	
	public GameObject LimitRankingURLButtonPrefab = null;
	
	public GameObject HelpButton = null;
	
	public GameObject TicketButton = null;

	public GameObject PackageItemButton = null;
	public GameObject RecipeListPrefab = null;
	
	/// <summary>
	/// UpdateDragStageState toggles this collider directly, so it must be assigned before that
	/// call.
	/// </summary>
	public BoxCollider StageDragArea = null;

	public BoxCollider TreasureShipCollider = null;
	
	/// <summary>
	/// Filled by SetAllCollider with every BoxCollider under this object.
	/// </summary>
	public BoxCollider[] AllCollider;
	
	public BoxCollider TickerCollider = null;
	
	public Transform CenterTrans = null;
	
	public GameObject DailyQuest = null;
	
	#region HideInspectorプロパティ
	[HideInInspector]
	public GameObject FriendStatus;
	
	[HideInInspector]
	public GameObject RecipeList;

	[HideInInspector]
	public GameObject EventBuffExplanationObject;
	#endregion //HideInspectorプロパティ
	
	public GameObject EventButtonNoticeObject = null;

	public GameObject LimitRankingRankRoot = null;
	
	private BriterenAvatar princess;
	
	private BriterenAvatar player;
	
	private BriterenAvatar pet;

	private BriterenAvatar searchpet;

	private NorvaLixController2 princessSkill;
	
	private NorvaLixController2 playerSkill;

	private BriterenAvatar specialRaid;
	
	public GameObject cursorRight;
	
	public GameObject cursorLeft;
	
	/// <summary>
	/// Filled by SetChildPanel; SetChildPanelState enables or disables every entry.
	/// </summary>
	public UIPanel[] childPanel;
	
	public UIPanel TickerPanel = null;
	
	/// <summary>
	/// Awake, UpdateAnchorPos and SetAllAnchor all walk this array, so it must not be null when
	/// Awake runs.
	/// </summary>
	public UIAnchor[] AllAnchor;
	
	public UISprite NewTicketSprite = null;
	
	public UISprite TickerBG = null;
	
	public UILabel EventButtonNoticeLabel = null;
	
	public UISprite EventButtonCampaignIcon = null;
	
	public UISprite SlotCampaignMenuSprite = null;
	
	public UISprite HelpButtonCampaignIcon = null;
	
	public UISprite SlotCampaignBRSprite = null;
	
	public UISprite TreasureShipIcon = null;
	
	public UILabel TreasureShipLabel = null;
	
	public UILabel TickerLabel = null;
	
	public TweenPosition BackButtonTween = null;
	
	public TweenPosition TickerTween = null;
	
	public TweenPosition BattlePlanTween = null;
	
	public GoeStageSelectList.STAGE_TYPE ListStageType;

	public UISprite ItemCostOffPopUp = null;

	public UISprite MemberCostOffPopUp = null;

	public GameObject[] WorldMapMenuButton;
	
	public GoeTutorialsArrow ArrowScript = null;
	public UIPanel ArrowBasePanel = null;

	public UISprite ItemMixedCampaignIcon = null;
	public UISprite ItemMixedCampaignIcon2 = null;
	public UISprite RecipeListCampaignIcon = null;

	public GameObject SearchStatus = null;
	public UILabel SearchStatusLabel = null;

	public UIImageButton WorldMapCampainButtonImage = null;
	
	public UISprite ic_LimitrankingRank = null;
	public UISprite ic_LimitrankingRankPm = null;
	public UISprite fr_LimitrankingRank = null;

	/// <summary>
	/// Current phase, previous phase and the phase of an open popup; SceneReStart passes PopUpPhase
	/// along when switching to ADD_SCENE.
	/// </summary>
	private NorvaLix.STAGE_PHASE stagePhase;
	
	private NorvaLix.STAGE_PHASE oldPhase;
	
	private NorvaLix.STAGE_PHASE popUpPhase;
	
	private bool waitInitAPI;
	
	private bool waitCreateEventStage;

	private bool waitCreateTreasureShip;

	private bool waitCreateSpecialRaid;

	private bool isResume = false;
	
	private bool isStartResumeAction = false;
	
	private bool isNetWorking;
	
	private bool waitResume;
	
	private bool eventStageisSecond = false;

	private bool isTreasureShipStage = false;

	private bool isSpecialRadeStage = false;

	private bool notUpdateModelPos = false;
	
	private bool resetHelperList = false;
	
	private bool resultEffect = false;
	
	private bool battleResultState = false;

	private bool resultEffectDraw = false;

	private bool afterResume = false;

	private bool nowResume = false;

	private bool isTreasureShipMove = false;

	private bool endAchievementClear = false;

	private bool changeSceneWaitResume = false;

	private bool waitBattlePanelTween = false;

	private bool initStageSelect;

	private bool drawItemMasterNotice = false;

	private bool gotoEquipFromItemMasterNotice = false;
	
	private bool gotoBattle = false;

	private bool createMvpBossStage = false;

	private bool createCasinoStage = false;

	private bool drawMedalGetPopUp = false;

	private bool createSpecialRaid = false;

	private bool drawSearchEndPopUp = false;
	
	private bool NowApplicationPause = false;
	
	private bool waitPosrChangeCurrentDeck = false;

	private bool waitWorldMapSceneReStart = false;

	/// <summary>
	/// Created in Awake; OnDestroy destroys every non-null texture in it, so textures placed here
	/// are owned by this scene and must not be destroyed elsewhere.
	/// </summary>
	public Dictionary<string, Texture2D> wwwTextureCache;
	/// <summary>
	/// 0 for a horizontal screen, 1 for a vertical one, chosen in Awake from the scene manager's
	/// aspect.
	/// </summary>
	public int GUIType = 0;

	private int weakStageTopID;
	
	private int limitStageTopID;

	private int preViewStageTopID;

	private int mvpBossStageTopID;

	private int casinoStageTopID;

	private int weakStageWeak = 0;

	private int limitStageWeak = 0;

	private int preViewStageWeek = 0;

	private int selectStageID = 0;

	private int stageNeedCoin = 0;

	private int maxMoveTreasureShipCount;

	private List<int> allEventStageIDList = new List<int>();

	private List<int> weakStageIDList = new List<int>();

	private List<int> limitStageIDList = new List<int>();

	private List<int> preVirwStageIDList = new List<int>();

	private List<int> mvpBossStageIDList = new List<int>();

	private List<int> casinoStageIDList = new List<int>();
	
	/// <summary>
	/// Seconds since the Unix epoch (UTC), recorded when the application pauses.
	/// </summary>
	private long ResumeTime = 0;

	/// <summary>
	/// Seconds away beyond which a resume runs the full ResumeReturnFunc coroutine instead of just
	/// refreshing server time.
	/// </summary>
	public int OverResumeTime = 300;

	public int OverItemsCreatedAppealPopupDisplayTime = 7200;
	
	public int OverIEventStageLocalNotificationTime = 86400;
	
	private Hashtable eventStageIcon = new Hashtable();

	private ArrayList destroyEventList = new ArrayList();

	private ArrayList eventStageID = new ArrayList();

	private ArrayList treasureShipStageIDList = new ArrayList();

	private Hashtable treasureEventID = new Hashtable();

	private ArrayList treasureShipStageID = new ArrayList();

	private ArrayList moveTreasureShip = new ArrayList();

	private Hashtable moveShipStageIDList = new Hashtable();

	private Hashtable treasureShipList = new Hashtable();

	private Hashtable treasureShipTween = new Hashtable();

	private Hashtable treasureShipArea = new Hashtable();

	private ArrayList tickerList = new ArrayList();
	
	private List<int> createdGroupStageIDList = new List<int>();

	private List<int> registeredStageIDList = new List<int>();

	private List<GoeSlotInfo> premiumSlotLimitTime = new List<GoeSlotInfo>();

	private List<int> technicalBattleOoenNoticeList = new List<int>();

	private List<int> ultimateBattleOoenNoticeList = new List<int>();

	private Dictionary<int, int> groupStageBaseIDList = new Dictionary<int, int>();

	private Dictionary<int, List<int>> challengeStageIDList = new Dictionary<int, List<int>>();

	private Dictionary<int, List<int>> groupStageIDList = new Dictionary<int, List<int>>();

	private Dictionary<int, GoeAreaIconController> allAreaIconController = new Dictionary<int, GoeAreaIconController>();

	/// <summary>
	/// Starts at -1 rather than 0.
	/// </summary>
	private int stageNeedNPC = -1;
	
	
	public int PreViewStageDefaultIDMini = 90000;
	
	public int PreViewStageDefaultIDMax = 99999;

	public int MvpBossStageIDTop = 10101;

	public float RequestLimitRankingOverInterval = 300.0f;

	private int weakButtonID = 888888;
	
	private int limitButtonID = 999999;
	
	private int preViewButtonID = 777777;

	private int mvpBossButtonID = 666666;

	public float H_Scale = 0.65f;
	
	public float V_Scale = 0.57f;
	
	public float H_Scale2 = 0.7f;

	public float V_Scale2 = 0.7f;

	public UIAtlas GUI16bit = null;
	
	public UIFont JpnFont = null;
	
	[SerializeField]
	private UISprite EventTreasureShipSprite;
	[SerializeField]
	private BoxCollider EventTreasureShipCollider;
	[SerializeField]
	private UILabel EventTreasureShipLabel;

	// アイテム生成時呼び出しアピールを行うステージ
	private int itemMixedAppealID = 0;

	// アイテム生成時呼び出しアピールを行うアイテムの数
	private int itemMixedAppealNum = 0;
	
	private int newInfoNum = 0;

	// スペシャルレイド探索を行うステージ
	private int specialRaidStageID = 0;

	// アチーブメントステージ一覧ボタンの位置
	private Vector3 achievementWithStageButtonPos = Vector3.zero;

	// アチーブメントステージ一覧ポップアップを開いた時に、ワールドマップアイコンに合わせるステージ
	private int achievementWithStageID = 0;

	// ドロップアイテムステージ検索ボタンの位置
	private Vector3 dropItemWithStageButtonPos = Vector3.zero;

	// ドロップアイテムステージ検索ポップアップを開いた時に、ワールドマップアイコンに合わせるステージ
	private int dorpItemWithStageID = 0;
	
	// 現在の年月日時間を記録するプロパティ
	public DateTime WorldMapInitStartTime;
	
	private bool drawEventInfoMark = false;
	
	/// <summary>
	/// Static, so it outlives this instance; Awake and OnDestroy both reset it to null so handlers
	/// from an earlier scene instance are not kept.
	/// </summary>
	public static event Action TimerUpdateEvent = null;
	
	/// <summary>
	/// Seconds accumulated by Update since the last TimerUpdateEvent.
	/// </summary>
	private float Timer = 0f;
	
	/// <summary>
	/// Prepares shared state before SceneInit: clears the task queue, picks the layout, points
	/// anchors at the UI camera, marks initialisation as running and hides the daily quest object
	/// and help camera.
	/// </summary>
	void Awake()
	{
		if(Application.isPlaying)
		{
			TimerUpdateEvent = null;
			EventBuffExplanationObject = null;
			// The queue lives in a singleton that survives scene loads, so tasks left over from a
			// previous visit are dropped here.
			GoeDynamicStatusManager.Instance.WorlMapTaskQue.Clear();
			
			GUIType = 0;
			
			// Example: a VERTICAL aspect gives GUIType 1; any other aspect keeps 0.
			if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
			{
				GUIType = 1;
			}
			
			GoeQuestAchievementManagerParamater.Instance.UpdateTo3030Quest();
			
			for(int i = 0; i < AllAnchor.Length; i++)
			{
				AllAnchor[i].uiCamera = GoeSceneManager.Instance.UICamera;
			}
			
			// While true, OnApplicationPause skips the elapsed-time resume handling.
			this.InitStageSelect	= true;
			this.NowApplicationPause = false;
			
			// Must exist before OnDestroy iterates it.
			wwwTextureCache = new Dictionary<string,UnityEngine.Texture2D>();
			
			DailyQuest.SetActive(false);
			HelpCamera.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// On pause, records the time; on a matching resume, closes any web view and, once
	/// initialisation has finished, picks a resume action from how long the app was away.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!Application.isPlaying)
		{
			return;
		}
		
		// Tick difference divided by 10,000,000 ticks per second gives whole seconds since
		// 1970-01-01.
		long time = (DateTime.UtcNow.Ticks - (new DateTime(1970, 1, 1, 0, 0, 0)).Ticks)/10000000;
		
		if(pause)
		{
			this.ResumeTime = (DateTime.UtcNow.Ticks - (new DateTime(1970, 1, 1, 0, 0, 0)).Ticks)/10000000;
			this.NowApplicationPause = true;
		}
		else
		{
			// A resume with no pause recorded by this instance is ignored.
			if(!this.NowApplicationPause)
			{
				return;
			}
			
			this.NowApplicationPause = false;
			
			// The web viewer is closed on every handled resume.
			if(WebViewerScr != null)
			{
				WebViewerScr.Close ();
			}
			
			// Example with ResumeTime 1000 and OverResumeTime 300: resuming at 1400 passes 1300 <
			// 1400 and runs ResumeReturnFunc; at 1100 only 1060 < 1100 holds, so server time is
			// refreshed; at 1030 nothing happens.
			if(!this.InitStageSelect)
			{
				if(this.ResumeTime + OverResumeTime < time)
				{
					StartCoroutine(sController.ResumeReturnFunc());
				}
				else
				{
					if(this.ResumeTime + 60 < time)
					{
						sController.StartGetServerTime ();
					}
					else if(this.ResumeTime - OverResumeTime > time)
                    {
						StartCoroutine(sController.ResumeReturnFunc());
                    }
					else if(this.ResumeTime - 60 > time)
					{
						sController.StartGetServerTime();
					}
				}
			}
			
			// Runs on every handled resume, whether or not initialisation has finished.
			BriterenCollaborationManager.Instance.CheckAllUrlSchemeLaunch ();
		}
	}
	
	/// <summary>
	/// Forwards the resume-finished notice to the additive scene on top: the slot scene when SLOT
	/// is current, the shop when TICKET is; the as-casts skip the call when AddScene is of another
	/// type.
	/// </summary>
	public void NotifyFinishResumeUpdate()
	{
		if(null != GoeSceneManager.Instance)
		{
			if(GoeSceneManager.Instance.GetNowScene() == GoeSceneManager.SCENE.SLOT)
			{
				if(null != GoeSceneManager.Instance.AddScene)
				{
					GoeSlotScene2 slot = GoeSceneManager.Instance.AddScene as GoeSlotScene2;
					
					if(null != slot)
					{
						slot.NotifyFinishResumeUpdate();
					}
				}
			}
			else if(GoeSceneManager.Instance.GetNowScene() == GoeSceneManager.SCENE.TICKET)
			{
				if(null != GoeSceneManager.Instance.AddScene)
				{
					BriterenShopMainScene shop = GoeSceneManager.Instance.AddScene as BriterenShopMainScene;
					
					if(null != shop)
					{
						shop.NotifyFinishResumeUpdate();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The forced wait circle stays until StartFadeIn's coroutine hides it.
	/// </summary>
	public override void SceneInit()
	{
		GoePopUpManager.Instance.DrawWaitCircleForce(true);
		
		sController.InitStageSelect();
	}
	
	/// <summary>
	/// Closes the mask before reporting release done to the scene manager.
	/// </summary>
	public override void SceneRelease()
	{
		// ステージセレクト展開時のマスク
		GoeMaskManager.Instance.CloseMask(GoeMaskManager.MaskType.StageSelectMask);
		
		// シーン解放完了
		GoeSceneManager.Instance.FinSceneRelease();
	}
	
	/// <summary>
	/// Matches Awake's isPlaying guard, since wwwTextureCache is only created when playing.
	/// </summary>
	void OnDestroy()
	{
		if(!Application.isPlaying)
		{
			return;
		}

		foreach(string key in wwwTextureCache.Keys)
		{
			Texture2D tex = wwwTextureCache[key];

			if(tex != null)
			{
				UnityEngine.Object.Destroy(tex);
			}
		}
		
		TimerUpdateEvent = null;
	}
	
	/// <summary>
	/// Adds frame time and fires TimerUpdateEvent once Timer reaches 60 seconds.
	/// </summary>
	void Update()
	{
		Timer += Time.deltaTime;
		
		if(Timer >= 60.0f)
		{
			// Resetting to zero drops any overshoot: 60.02 seconds becomes 0, not 0.02.
			Timer = 0f;
			
			if(null != TimerUpdateEvent) 
			{
				TimerUpdateEvent();
			}
		}
	}

	public void StartFadeIn()
	{
		StartCoroutine(StartDrawScene());
	}
	
	/// <summary>
	/// Waits 0.01 seconds, then hides the wait circle and fades in over 0.3 seconds.
	/// </summary>
	private IEnumerator StartDrawScene()
	{
		yield return new WaitForSeconds(0.01F);
		
		GoePopUpManager.Instance.DrawWaitCircle(false);
		
		GoeFadeSingleton.Instance.FadeIn(0.3F);
	}
	
	/// <summary>
	/// When another scene is queued to be added, finishes the restart, adds that scene and switches
	/// to the ADD_SCENE phase; otherwise the controller restarts the stage select itself.
	/// </summary>
	public void SceneReStart()
	{
		if(GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.STAGE_SELECT)
		{
			// タイミングがずれて、ここにくることがあるので、
			if(PopUpPhase == NorvaLix.STAGE_PHASE.OPEN_HELP &&
			   GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.SLOT)
			{
				sController.StartHelpClose ();
			}
			
			// Finishing the restart comes before AddingScene, so the next scene is added after the
			// restart has completed.
			GoeSceneManager.Instance.FinishSceneReStartToNext();
			
			//裏にステージセレクトが残るのでステージセレクトからに戻るのみにする
			if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.JUMP_EQUIP)
			{
				// ここで設定し直したほうが、FinishSceneReStartのなかでちょっとでも動けば
				// 無限ループに突入しなくていい
				GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
				GoeSceneManager.Instance.AddingScene(GoeSceneManager.SCENE.EQUIP);
			}
			else
			{
				// Any scene other than JUMP_EQUIP is added as stored in NextAddScene.
				GoeSceneManager.Instance.AddingScene(GoeDynamicStatusManager.Instance.NextAddScene);
			}
			
			// Keeps the current popup phase so it can be restored after the added scene.
			sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.ADD_SCENE,PopUpPhase);
		}
		else
		{
			sController.SceneReStart();
		}
	}
	
	#region 例外判定終了後のタスクキュー操作用メソッドをここに
	/// <summary>
	/// Predicate for FindLastIndex in SetTask: matches only ACHIEVEMENT_CLEAR.
	/// </summary>
	private static bool FindAchivementClear(NorvaLix.STAGE_PHASE _phase)
    {
        if (_phase == NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR)
        {
            return true;
        }
        return false;
    }
	
	// 放置スロット経過表示ポップアップ中か
	public bool CheckEnjoySlotTaskQue()
	{
		// True when ENJOY_SLOT_POPUP is anywhere in the queue; unlike the other helpers this does
		// not check the queue for null.
		return (GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP) == -1) ? false : true;
	}
	
	// タスク追加処理
	public void SetTask(NorvaLix.STAGE_PHASE _phase)
	{
		if(GoeDynamicStatusManager.Instance.WorlMapTaskQue != null)
		{
			if(GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(_phase) == -1)
			{
				GoeDynamicStatusManager.Instance.WorlMapTaskQue.Add(_phase);
			}
			else
			{
				// 実績ポップアップだけは２つ入ることがあるので、実績が登録されていたら
				// 一番最後の実績タスクの後に追加しなおす
				if(_phase == NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR)
				{
					// Example: queue [A, ACHIEVEMENT_CLEAR, B] gives index 1, so the new entry
					// goes in at 2, giving [A, ACHIEVEMENT_CLEAR, ACHIEVEMENT_CLEAR, B] and
					// keeping B after both achievement tasks.
					int index = GoeDynamicStatusManager.Instance.WorlMapTaskQue.FindLastIndex(new System.Predicate<NorvaLix.STAGE_PHASE>(FindAchivementClear));
					if(index == -1){
						GoeDynamicStatusManager.Instance.WorlMapTaskQue.Add(_phase);
					}
					else{
						++index;
						GoeDynamicStatusManager.Instance.WorlMapTaskQue.Insert(index, _phase);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Puts a phase at the front; a phase already queued is left where it is rather than moved to
	/// the front.
	/// </summary>
	public void SetTaskTop(NorvaLix.STAGE_PHASE _phase)
	{
		if(GoeDynamicStatusManager.Instance.WorlMapTaskQue != null && GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(_phase) == -1)
		{
			GoeDynamicStatusManager.Instance.WorlMapTaskQue.Insert(0,_phase);
		}
	}

	/// <summary>
	/// False when the queue is null or the phase is absent.
	/// </summary>
	public bool CheckTask(NorvaLix.STAGE_PHASE _phase)
	{
		if(GoeDynamicStatusManager.Instance.WorlMapTaskQue == null)
		{
			return false;
		}
		
		if(GoeDynamicStatusManager.Instance.WorlMapTaskQue.IndexOf(_phase) == -1)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Returns the shared list itself, not a copy, so changes made by callers alter the queue for
	/// everyone.
	/// </summary>
	public List<NorvaLix.STAGE_PHASE> GetTask()
	{
		if(GoeDynamicStatusManager.Instance.WorlMapTaskQue != null)
		{
			return GoeDynamicStatusManager.Instance.WorlMapTaskQue;
		}
		
		return null;
	}

	public NorvaLix.STAGE_PHASE GetTopTask()
	{
		// Returns the front entry of the shared queue. SELECT_STAGE is returned when the queue
		// reference is null or the queue is empty.
		if(GoeDynamicStatusManager.Instance.WorlMapTaskQue != null && GoeDynamicStatusManager.Instance.WorlMapTaskQue.Count > 0)
		{
			// Only reads; the entry stays at the front of the list.
			return GoeDynamicStatusManager.Instance.WorlMapTaskQue[0];
		}
		
		return NorvaLix.STAGE_PHASE.SELECT_STAGE;
	}
	#endregion
	
	/// <summary>
	/// Zero offset is the normal layout; otherwise every anchor is shifted by (0, -100) in relative
	/// units.
	/// </summary>
	public void UpdateAnchorPos(bool _fadein)
	{
		for(int i = 0; i < AllAnchor.Length; i++)
		{
			if(_fadein)
			{
				AllAnchor[i].relativeOffset = Vector2.zero;
			}
			else
			{
				AllAnchor[i].relativeOffset = new Vector2(0f, -100f);
			}
		}
	}
	
	/// <summary>
	/// Opens or closes the same StageSelectMask that SceneRelease closes.
	/// </summary>
	public void UpdateMask(bool _state)
	{
		if(_state)
		{
			GoeMaskManager.Instance.OpenMask(GoeMaskManager.MaskType.StageSelectMask);
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(GoeMaskManager.MaskType.StageSelectMask);
		}
	}
	
	public void UpdateDragStageState(bool _state)
	{
		StageDragArea.enabled = _state;
	}
	
	/// <summary>
	/// Returns without change when the array is null or empty.
	/// </summary>
	public void SetChildPanelState(bool _State)
	{
		if(childPanel == null || childPanel.Length <= 0)
		{
			return;
		}
		
		for(int i = 0; i < childPanel.Length; i++)
		{
			childPanel[i].enabled = _State;
		}
	}
	
	#region プロパティ
	public NorvaLix.STAGE_PHASE StagePhase{ 
		get{ return stagePhase;   } 
		set{ stagePhase = value; }
	}
	
	public NorvaLix.STAGE_PHASE OldPhase{ 
		get{ return oldPhase;   } 
		set{ oldPhase = value; }
	}
	
	public NorvaLix.STAGE_PHASE PopUpPhase{ 
		get{ return popUpPhase;   } 
		set{ popUpPhase = value; }
	}
	
	/// <summary>
	/// Collection properties hand out the live objects; setters replace the whole collection for
	/// every reader.
	/// </summary>
	public List<int> AllEventStageIDList{
		get{ return allEventStageIDList;   }
		set{ allEventStageIDList = value; }
	}
	
	public List<int> WeakStageIDList{ 
		get{ return weakStageIDList;   }
		set{ weakStageIDList = value; }
	}
	
	public List<int> LimitStageIDList{ 
		get{ return limitStageIDList;   } 
		set{ limitStageIDList = value; }
	}
	
	public List<int> PreVirwStageIDList{ 
		get{ return preVirwStageIDList;   } 
		set{ preVirwStageIDList = value; }
	}

	public List<int> MvpBossStageIDList{ 
		get{ return mvpBossStageIDList;   } 
		set{ mvpBossStageIDList = value; }
	}

	public List<int> CasinoStageIDList{ 
		get{ return casinoStageIDList;   } 
		set{ casinoStageIDList = value; }
	}

	public List<int> CreatedGroupStageIDList{ 
		get{ return createdGroupStageIDList;   } 
		set{ createdGroupStageIDList = value; }
	}

	public List<int> RegisteredStageIDList{ 
		get{ return registeredStageIDList;   } 
		set{ registeredStageIDList = value; }
	}

	public Dictionary<int, int> GroupStageBaseIDList{ 
		get{ return groupStageBaseIDList;   } 
		set{ groupStageBaseIDList = value; }
	}

	public Dictionary<int, List<int>> ChallengeStageIDList{ 
		get{ return challengeStageIDList;   } 
		set{ challengeStageIDList = value; }
	}

	public Dictionary<int, List<int>> GroupStageIDList{ 
		get{ return groupStageIDList;   } 
		set{ groupStageIDList = value; }
	}

	public Hashtable EventStageIcon{ 
		get{ return eventStageIcon;   } 
		set{ eventStageIcon = value; }
	}

	public ArrayList TreasureShipStageIDList{ 
		get{ return treasureShipStageIDList;   } 
		set{ treasureShipStageIDList = value; }
	}
	
	public ArrayList DestroyEventList{ 
		get{ return destroyEventList;   } 
		set{ destroyEventList = value; }
	}

	/// <summary>
	/// Backed by the field eventStageID.
	/// </summary>
	public ArrayList EventStageIDList{ 
		get{ return eventStageID;   } 
		set{ eventStageID = value; }
	}

	public Hashtable TreasureEventID{ 
		get{ return treasureEventID;   } 
		set{ treasureEventID = value; }
	}

	public ArrayList TreasureShipStageID{ 
		get{ return treasureShipStageID;   } 
		set{ treasureShipStageID = value; }
	}

	public ArrayList MoveTreasureShip{ 
		get{ return moveTreasureShip;   } 
		set{ moveTreasureShip = value; }
	}
	
	public Hashtable MoveShipStageIDList{ 
		get{ return moveShipStageIDList;   } 
		set{ moveShipStageIDList = value; }
	}
	
	public Hashtable TreasureShipList{ 
		get{ return treasureShipList;   } 
		set{ treasureShipList = value; }
	}

	public Hashtable TreasureShipTween{ 
		get{ return treasureShipTween;   } 
		set{ treasureShipTween = value; }
	}
	
	public Hashtable TreasureShipArea{ 
		get{ return treasureShipArea;   } 
		set{ treasureShipArea = value; }
	}

	public ArrayList TickerList{ 
		get{ return tickerList;   } 
		set{ tickerList = value; }
	}

	public List<GoeSlotInfo> PremiumSlotLimitTime{
		get{ return premiumSlotLimitTime;   } 
		set{ premiumSlotLimitTime = value; }
	}

	public List<int> TechnicalBattleOoenNoticeList{
		get{ return technicalBattleOoenNoticeList;   } 
		set{ technicalBattleOoenNoticeList = value; }
	}

	public List<int> UltimateBattleOoenNoticeList{
		get{ return ultimateBattleOoenNoticeList;   } 
		set{ ultimateBattleOoenNoticeList = value; }
	}

	public Dictionary<int, GoeAreaIconController> AllAreaIconController{
		get{ return allAreaIconController;   } 
		set{ allAreaIconController = value; }
	}

	public int WeakStageTopID{ 
		get{ return weakStageTopID;   } set{ weakStageTopID = value; }
	}
	
	public int LimitStageTopID{ 
		get{ return limitStageTopID;   } set{ limitStageTopID = value; }
	}

	public int PreViewStageTopID{
		get{ return preViewStageTopID;   } set{ preViewStageTopID = value; }
	}

	public int MvpBossStageTopID{
		get{ return mvpBossStageTopID;   } set{ mvpBossStageTopID = value; }
	}

	public int CasinoStageTopID{
		get{ return casinoStageTopID;   } set{ casinoStageTopID = value; }
	}

	public int WeakStageWeak{ 
		get{ return weakStageWeak;   } set{ weakStageWeak = value; }
	}
	
	public int LimitStageWeak{ 
		get{ return limitStageWeak;   } set{ limitStageWeak = value; }
	}

	public int PreViewStageWeek{ 
		get{ return preViewStageWeek;   } set{ preViewStageWeek = value; }
	}

	public int SelectStageID{ 
		get{ return selectStageID;   } set{ selectStageID = value; }
	}

	public int MaxMoveTreasureShipCount{ 
		get{ return maxMoveTreasureShipCount;   } set{ maxMoveTreasureShipCount = value; }
	}

	public int StageNeedNPC{
		get{ return stageNeedNPC;   } set{ stageNeedNPC = value; }
	}

	public int StageNeedCoin{ 
		get{ return stageNeedCoin;   } set{ stageNeedCoin = value; }
	}

	public int WeakButtonID{ 
		get{ return weakButtonID;   } set{ weakButtonID = value; }
	}
	
	public int LimitButtonID{ 
		get{ return limitButtonID;   } set{ limitButtonID = value; }
	}

	public int PreViewButtonID{ 
		get{ return preViewButtonID;   } set{ preViewButtonID = value; }
	}

	public int MVPBossButtonID{ 
		get{ return mvpBossButtonID;   } set{ mvpBossButtonID = value; }
	}
	
	/// <summary>
	/// These boolean setters only assign when the value differs, which gives the same result as
	/// assigning directly.
	/// </summary>
	public bool DrawEventInfoMark 
	{
		get{ return drawEventInfoMark;}
		set{
			if(drawEventInfoMark != value){
				drawEventInfoMark = value;
			}
		}
	}
	
	public bool WaitInitAPI{
		get{return this.waitInitAPI;}
		set{
			if(this.waitInitAPI != value){
				this.waitInitAPI = value;
			}
		}
	}
	
	public bool WaitCreateEventStage{
		get{return this.waitCreateEventStage;}
		set{
			if(this.waitCreateEventStage != value){
				this.waitCreateEventStage = value;
			}
		}
	}

	public bool WaitCreateTreasureShip {
		get{return this.waitCreateTreasureShip;}
		set{
			if(this.waitCreateTreasureShip != value){
				this.waitCreateTreasureShip = value;
			}
		}
	}

	public bool WaitCreateSpecialRaid{
		get{return this.waitCreateSpecialRaid;}
		set{
			if(this.waitCreateSpecialRaid != value){
				this.waitCreateSpecialRaid = value;
			}
		}
	}

	public bool IsResume{
		get{return this.isResume;}
		set{
			if(this.isResume != value){
				this.isResume = value;
			}
		}
	}
	
	public bool IsStartResumeAction{
		get{return this.isStartResumeAction;}
		set{
			if(this.isStartResumeAction != value){
				this.isStartResumeAction = value;
			}
		}
	}
	
	public bool IsNetWorking{
		get{return this.isNetWorking;}
		set{
			if(this.isNetWorking != value){
				this.isNetWorking = value;
			}
		}
	}
	
	public bool WaitResume{
		get{return this.waitResume;}
		set{
			if(this.waitResume != value){
				this.waitResume = value;
			}
		}
	}
	
	public bool EventStageisSecond{
		get{return this.eventStageisSecond;}
		set{
			if(this.eventStageisSecond != value){
				this.eventStageisSecond = value;
			}
		}
	}

	public bool IsTreasureShipStage{
		get{return this.isTreasureShipStage;}
		set{
			if(this.isTreasureShipStage != value){
				this.isTreasureShipStage = value;
			}
		}
	}

	public bool IsSpecialRadeStage{
		get{return this.isSpecialRadeStage;}
		set{
			if(this.isSpecialRadeStage != value){
				this.isSpecialRadeStage = value;
			}
		}
	}

	public bool NotUpdateModelPos{
		get{return this.notUpdateModelPos;}
		set{
			if(this.notUpdateModelPos != value){
				this.notUpdateModelPos = value;
			}
		}
	}
	
	public bool ResetHelperList{
		get{return this.resetHelperList;}
		set{
			if(this.resetHelperList != value){
				this.resetHelperList = value;
			}
		}
	}
	
	public bool ResultEffect{
		get{return this.resultEffect;}
		set{
			if(this.resultEffect != value){
				this.resultEffect = value;
			}
		}
	}
	
	public bool BattleResultState{
		get{return this.battleResultState;}
		set{
			if(this.battleResultState != value){
				this.battleResultState = value;
			}
		}
	}
	
	public bool ResultEffectDraw{
		get{return this.resultEffectDraw;}
		set{
			if(this.resultEffectDraw != value){
				this.resultEffectDraw = value;
			}
		}
	}

	public bool AfterResume{
		get{return this.afterResume;}
		set{
			if(this.afterResume != value){
				this.afterResume = value;
			}
		}
	}
	
	public bool NowResume{
		get{return this.nowResume;}
		set{
			if(this.nowResume != value){
				this.nowResume = value;
			}
		}
	}

	public bool IsTreasureShipMove{
		get{return this.isTreasureShipMove;}
		set{
			if(this.isTreasureShipMove != value){
				this.isTreasureShipMove = value;
			}
		}
	}

	public bool EndAchievementClear{
		get{return this.endAchievementClear;}
		set{
			if(this.endAchievementClear != value){
				this.endAchievementClear = value;
			}
		}
	}

	public bool ChangeSceneWaitResume{
		get{return this.changeSceneWaitResume;}
		set{
			if(this.changeSceneWaitResume != value){
				this.changeSceneWaitResume = value;
			}
		}
	}

	public bool WaitBattlePanelTween{
		get{return this.waitBattlePanelTween;}
		set{
			if(this.waitBattlePanelTween != value){
				this.waitBattlePanelTween = value;
			}
		}
	}

	/// <summary>
	/// Set true in Awake; OnApplicationPause reads it to skip resume handling during
	/// initialisation.
	/// </summary>
	public bool InitStageSelect{
		get{return this.initStageSelect;}
		set{
			if(this.initStageSelect != value){
				this.initStageSelect = value;
			}
		}
	}

	public bool DrawItemMasterNotice {
		get{ return drawItemMasterNotice;}
		set{
			if(drawItemMasterNotice != value){
				drawItemMasterNotice = value;
			}
		}
	}

	public bool GotoEquipFromItemMasterNotice {
		get{ return gotoEquipFromItemMasterNotice;}
		set{
			if(gotoEquipFromItemMasterNotice != value){
				gotoEquipFromItemMasterNotice = value;
			}
		}
	}

	public bool GotoBattle {
		get{ return gotoBattle;}
		set{
			if(gotoBattle != value){
				gotoBattle = value;
			}
		}
	}

	public bool CreateMvpBossStage{
		get {return createMvpBossStage;}
		set {
			if(createMvpBossStage != value){
				createMvpBossStage = value;
			}
		}
	}

	public bool CreateCasinoStage{
		get {return createCasinoStage;}
		set {
			if(createCasinoStage != value){
				createCasinoStage = value;
			}
		}
	}

	public bool DrawMedalGetPopUp{
		get {return drawMedalGetPopUp;}
		set {
			if(drawMedalGetPopUp != value){
				drawMedalGetPopUp = value;
			}
		}
	}

	public bool CreateSpecialRaid{
		get {return createSpecialRaid;}
		set {
			if(createSpecialRaid != value){
				createSpecialRaid = value;
			}
		}
	}
	
	public bool DrawSearchEndPopUp{
		get {return drawSearchEndPopUp;}
		set {
			if(drawSearchEndPopUp != value){
				drawSearchEndPopUp = value;
			}
		}
	}

	public bool WaitPosrChangeCurrentDeck{
		get {return waitPosrChangeCurrentDeck;}
		set {
			if(waitPosrChangeCurrentDeck != value){
				waitPosrChangeCurrentDeck = value;
			}
		}
	}

	public bool WaitWorldMapSceneReStart{
		get {return waitWorldMapSceneReStart;}
		set {
			if(waitWorldMapSceneReStart != value){
				waitWorldMapSceneReStart = value;
			}
		}
	}

	public BriterenAvatar Princess{
		get{return princess;}
		set{princess = value;}
	}
	
	public BriterenAvatar Player{
		get{return player;}
		set{player = value;}
	}
	
	public BriterenAvatar Pet{
		get{return pet;}
		set{
			pet = value;
		}
	}

	public BriterenAvatar SearchPet{
		get{return searchpet;}
		set{
			searchpet = value;
		}
	}

	public NorvaLixController2 PrincessSkill{
		get{return princessSkill;}
		set{princessSkill = value;}
	}
	
	public NorvaLixController2 PlayerSkill{
		get{return playerSkill;}
		set{playerSkill = value;}
	}

	public BriterenAvatar SpecialRaid{
		get{return specialRaid;}
		set{specialRaid = value;}
	}

	public int ItemMixedAppealID{
		get{return itemMixedAppealID;}
		set{itemMixedAppealID = value;}
	}

	public int ItemMixedAppealNum{
		get{return itemMixedAppealNum;}
		set{itemMixedAppealNum = value;}
	}
	
	public int NewInfoNum{
		get{ return newInfoNum; } 
		set{ newInfoNum = value;}
	}

	public Vector3 AchievementWithStageButtonPos{
		get{ return achievementWithStageButtonPos; } 
		set{ achievementWithStageButtonPos = value;}
	}

	public int AchievementWithStageID{
		get{ return achievementWithStageID; } 
		set{ achievementWithStageID = value;}
	}

	public Vector3 DropItemWithStageButtonPos{
		get{ return dropItemWithStageButtonPos; } 
		set{ dropItemWithStageButtonPos = value;}
	}

	public int DorpItemWithStageID{
		get{ return dorpItemWithStageID; } 
		set{ dorpItemWithStageID = value;}
	}
	
	public int SpecialRaidStageID{
		get{ return specialRaidStageID; } 
		set{ specialRaidStageID = value;}
	}

	#endregion
	
	/// <summary>
	/// Unity's GetComponentsInChildren returns an empty array rather than null when nothing
	/// matches, and by default only active objects are included.
	/// </summary>
	public void SetChildPanel()
	{
		UIPanel[] panel = this.gameObject.GetComponentsInChildren<UIPanel>();
		
		if(panel != null)
		{
			childPanel = panel;
		}
	}
	
	/// <summary>
	/// Uses this scene's UICamera, unlike Awake, which uses the scene manager's camera.
	/// </summary>
	public void SetAnchor()
	{
		UIAnchor[] anchor = this.gameObject.GetComponentsInChildren<UIAnchor>();
		
		if(anchor != null)
		{
			for(int i = 0; i < anchor.Length; i++)
			{
				anchor[i].uiCamera = UICamera;
			}
		}
	}
	
	/// <summary>
	/// Replaces AllAnchor, which Awake and UpdateAnchorPos use.
	/// </summary>
	public void SetAllAnchor()
	{
		UIAnchor[] anchor = this.gameObject.GetComponentsInChildren<UIAnchor>();
		
		if(anchor != null)
		{
			AllAnchor = anchor;
		}
	}
	
	/// <summary>
	/// Applies the horizontal or vertical stretch to every BriterenScreenRotationStretch under this
	/// object.
	/// </summary>
	public void UpdateRotation(bool isH)
	{
		BriterenScreenRotationStretch[] rotationStretchs = this.gameObject.GetComponentsInChildren<BriterenScreenRotationStretch>();
		
		if (rotationStretchs != null)
		{
			foreach (BriterenScreenRotationStretch rotationStretch in rotationStretchs)
			{
				if (isH)
				{
					rotationStretch.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.HORIZONTAL);
				}
				else
				{
					rotationStretch.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.VERTICAL);
				}
			}
		}
	}
	
	/// <summary>
	/// Replaces AllCollider with the current child colliders.
	/// </summary>
	public void SetAllCollider()
	{
		BoxCollider[] boxColliders = this.gameObject.GetComponentsInChildren<BoxCollider>();
		
		if(boxColliders != null)
		{
			AllCollider = boxColliders;
		}
	}

	/// <summary>
	/// 宝箱が出現するステージかどうかを判定する.
	/// </summary>
	/// <returns>The treasure ship.</returns>
	/// <param name="treasureShipKey">宝箱キー. </param>
	/// <param name="isEventTreasureShip">true:イベント宝箱用キー/ false: 通常キー</param>
	public bool IsTreasureShip (int treasureShipKey, bool isEventTreasureShip, int inAreaId) {

		bool state = false;
		int stageId = 0;

		// With an area id, the stage number is the key minus area times 100: key 370 in area 3
		// gives 70. Without one, the last two digits are used: key 1225 gives 25.
		if (inAreaId > 0) {
			stageId = treasureShipKey - (inAreaId * 100);
		} else {
			stageId = treasureShipKey % 100;
		}

		//イベントかイベントでないか
		if (isEventTreasureShip && stageId != 70 && stageId <= 89 && stageId >= 20) {
			state = true;
		} else if (!isEventTreasureShip && stageId == 70) {
			state = true;
		}

		return state;
	}

	/// <summary>
	/// イベント宝箱ボタンを初期化する.
	/// </summary>
	/// <param name="eventTreasureShipCount">取得できるイベント宝箱の数が入ります</param>
	public void InitializeEventTreasureShipButton (int eventTreasureShipCount) {
		// 必要なコンポーネントが nullではないか確認
		if (EventTreasureShipSprite != null && EventTreasureShipCollider != null && EventTreasureShipLabel != null) {
			// 取得できる宝箱の数が 1以上であれば、宝箱ボタンを表示
			if (eventTreasureShipCount > 0) {
				// A positive count shows the sprite, enables the tap collider and writes the count
				// into the label; zero or a negative count hides all three.
				EventTreasureShipSprite.enabled = true;
				EventTreasureShipCollider.enabled = true;
				EventTreasureShipLabel.enabled = true;
				EventTreasureShipLabel.text = eventTreasureShipCount.ToString();
			} else {
				EventTreasureShipSprite.enabled = false;
				EventTreasureShipCollider.enabled = false;
				EventTreasureShipLabel.enabled = false;
			}
		}
	}

}
