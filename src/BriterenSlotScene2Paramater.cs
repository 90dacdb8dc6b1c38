/*
 * Holds the shared state and inspector references for the slot scene: the current menu mode,
 * separate network states for listing and for running slots, the selected slot, UI, tween and
 * frame references, and the scroll targets for the frame strip. SceneInit and SceneRelease are
 * empty overrides, so nothing here acts on its own; other code reads and writes these fields, and
 * the tap manager compares against the SlotMode values.
 */
using UnityEngine;
using System.Collections.Generic;

public class BriterenSlotScene2Paramater : BriterenSceneBase
{

	/// <summary>
	/// The tap manager accepts taps and swipes only in SlotMenu, and its SceneTap ignores presses
	/// in TicketShop and TicketPurchase.
	/// </summary>
	public enum SlotMode
	{
		Init,
		SlotMenu,
		TicketShop,
		TicketPurchase,
		SlotRunning,
	}

	[HideInInspector]
	public SlotMode slotMode = SlotMode.Init;

	/// <summary>
	/// One enum serves two fields below, one for viewing the slot list and one for running a slot,
	/// and both start at None.
	/// </summary>
	public enum NetWorkState
	{
		None,
		Download,
		Success,
		ErrorNetWork,
		OneTimeStop,
	}

	[HideInInspector]
	public NetWorkState slotViewState = NetWorkState.None;

	[HideInInspector]
	public NetWorkState slotRunState = NetWorkState.None;

	[HideInInspector]
	public int selectSlotId = 0; //生成は０で。　生成なしはー１

	public string[] preloadAssetBundles;

	#region UIcache
	public UIPanel MessagePanel;
	public UISprite NewTicketSprite;
	public GameObject[] ArrowObject;
	public BoxCollider[] TicketShopCollider;
	public BoxCollider BackButtonCollider;

	public GoeNumberAnimationGUI redTicketNumberGUI;
	public GoeNumberAnimationGUI whiteTicketNumberGUI;
	public GoeNumberAnimationGUI blueTicketNumberGUI;
	public GoeNumberAnimationGUI coinNumberGUI;

	public GoeNumberAnimationGUI CoinLabel;
	public GoeNumberAnimationGUI TicketLabel;
	public UISlicedSprite TicketSprite;

	public UISlicedSprite UISlicedSpriteSymbol;
	public UISlicedSprite UISlicedSpriteBg;


	public UILabel CheckSlotLabel;

	public UILabel TitleLabel;
	public UILabel ArrowLLabel;
	public UILabel ArrowRLabel;
	public UIPanel ArrowLPanel;
	public UIPanel ArrowRPanel;
	public BoxCollider ArrowLCollider;
	public BoxCollider ArrowRCollider;

	public GameObject TicketInfoRoot;
	public GameObject BackButtonRoot;


	[HideInInspector]
	public bool clearCampaignExit = true;
	[HideInInspector]
	public bool clearCampaignButtonPush = true;

	public GameObject ItemPreviewPrafab;
	protected GameObject ItemPreviewObject;

	public GameObject TicketBuyButton;

	public GoeTicketShop ticketShopScr;

	public BriterenSloScene2TutorialManager TutorialManager;

	public BriterenSlotScene2TapManager TapManager;

	public GoeSlotRun SlotRun;

	public TweenPosition RootTween;
	public TweenPosition Root2Tween;
	public TweenPosition Root4Tween;
	public TweenPosition Root5Tween;

	public BriterenRssGUI BriterenRssGui;

	public GoeMaskAnimation Slotma;
	#endregion


	protected GoeSlotScene2ItemPreView ItemPreViewScr;

	/// <summary>
	/// The tap manager's TapOKCheck rejects every tap and swipe while a flag of these names is set.
	/// </summary>
	public bool DrawItemPreViewFlg = false;
	public bool DrawTicketInfo = false;
	public bool DrawCheckSlot = false;

	public bool SlotRunOne = false;

	protected bool isEnjoySlot = false;

	public GoeHelpButton HelpButton;

	public enum SLOT_TYPE
	{
		NORMAL,
		ENJOY
	}
	;

	protected int nowPage = 0;

	public bool noNetwork = false;
	/// <summary>
	/// Horizontal and vertical variants of the message clip rectangle, with the horizontal one
	/// wider (320 by 260 against 290 by 200).
	/// </summary>
	protected Vector4 MessageClipRange_H = new Vector4(0.0f, 50.0f, 320.0f, 260.0f);
	protected Vector4 MessageClipRange_V = new Vector4(0.0f, 50.0f, 290.0f, 200.0f);

	/// <summary>
	/// The default horizontal width of 800 equals the default mainFrameWidth below.
	/// </summary>
	public float WindowSizeH = 800.0f;
	public float WindowSizeV = 490.0f;

	/// <summary>
	/// The ticket count is compared against oldTicketNum no more often than every
	/// nextCheckTimeInterval seconds, 3 by default.
	/// </summary>
	protected int oldTicketNum = 0;
	protected float nextCheckTime = 0.0f;
	protected float nextCheckTimeInterval = 3.0f;

	#region WebViewer

	//webViewer Defines..
	public GameObject WebViewerPrefab;

	[HideInInspector]
	public WebViewer WebViewerScr;
	protected GameObject WebViewerObject;

	protected WWW www;
	/// <summary>
	/// The semaphoreWWW flag pairs with the single www request, and the dictionary caches
	/// downloaded textures by key.
	/// </summary>
	protected bool semaphoreWWW;
	protected Dictionary<string, Texture2D> wwwTextureCache;
	public Texture2D DefaultImage;
	#endregion WebViewer

	#region MainFrame Scroll

	public GameObject mainFramePrefab;
	public Transform mainFrameGroup;
	[System.NonSerialized]
	public BriterenSlotFrameManager[] mainFrameManagers;

	public BriterenSlotFrameManager FrameManager;

	/// <summary>
	/// The tap manager adds each horizontal drag delta to mainFrameGroupTargetX, then asks the
	/// scene to update the scroll position.
	/// </summary>
	[HideInInspector]
	public float mainFrameGroupTargetX = 0.0f;
	[HideInInspector]
	public float mainFrameGroupTargetY = 0.0f;
	protected float mainFrameWidth = 800.0f;
	/// <summary>
	/// Paging between frames uses this ease and duration, a 0.3 second ease-in-out by default.
	/// </summary>
	public iTween.EaseType mainFrameScrollType = iTween.EaseType.easeInOutQuad;
	public float mainFrameScrollTime = 0.3f;

	#endregion

	protected bool WaitMaskTap = false;

	protected bool NowApplicationPause = false;

	// Use this for initialization
	public override void SceneInit()
	{
	}
	public override void SceneRelease()
	{
	}
}
