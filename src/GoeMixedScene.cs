/*
 * Drives the item-mixing scene: it gathers the player's recipe items, groups them into display
 * categories, builds one horizontally paged frame per category under ListBase, and moves between
 * pages by arrow buttons, drag, flick or scrollbar. Page position is shared state: NowIndex
 * selects the page, and once a move settles MoveOffset and the ListBase x both equal NowIndex
 * times -747. WaitListMove then refreshes icons, arrows and the scrollbar. Choosing an item slides
 * the GoeMixedCheck confirmation view in and out with tweens, and dispState gates which input each
 * phase accepts. SceneInit must run before any input; SceneRelease restores the camera and
 * releases the frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoeMixedScene : BriterenSceneBase
{
	/// <summary>
	/// Axis the current touch is locked to. It stays NONE until the first move delta or flick
	/// decides; H pages the whole list sideways, and V scrolls only the selected frame's own list
	/// vertically.
	/// </summary>
	private enum MOVETYPE
	{
		NONE,
		H,
		V,
	}
	
	/// <summary>
	/// Current UI phase, changed only through setMixedDispStateBase. TapCheck reads it to decide
	/// whether list input is accepted.
	/// </summary>
	public MixedDispState dispState = MixedDispState.NONE;
	
	public UISprite[]		ArrowRImage;						// 矢印Prefab参照(Right)
	public UISprite[]		ArrowLImage;						// 矢印Prefab参照(Left)
	public UIPanel			ListPanel;							// リスト管理用部品　ここを移動してかぶるパーツを消します
	public UIPanel[]		ObjectPanel;						// 管理用の親
	/// <summary>
	/// Moved by UpdateScrollBar to mark the page. The similarly named ScrollBarFront below is only
	/// shown or hidden by CreateMaterialItemIconList.
	/// </summary>
	public UISprite[]		ScrollbarFront;						// スクロールバーのカーソル
	public UISprite[]		ScrollBarFront;						// スクロールバーのカーソル
	public UISprite[]		ScrollBarBackGround;				// スクロールバーの背景
	public UISprite			Mask;								// 左右の矢印の間ボタン用
	public UISprite			RecipeButtonCampainIcon;			// 合成ボタンのアイコンスプライト
	public BoxCollider[] 	ArrwoR;								// 矢印Prefab参照(Right)
	public BoxCollider[] 	ArrwoL;								// 矢印Prefab参照(Left)
	public GameObject		ListBase;							// リストの親(スクロール用の親)
	public GameObject[] 	FramePrefab;						// リストのプレハブ(間隔と中に含んだプレハブの間隔を一致させている)
	public BoxCollider		MaskCollider;						// リスト外部のタップ用コライダー
	public BoxCollider		ScreenCollider;						// リスト外部のタップ用コライダー
	public BoxCollider[]	ScrollbarCollider;					// リスト外部のタップ用コライダーに含まないコライダー
	public BoxCollider[]	H_Hit_Collider;						// 横軸あたり判定
	public BoxCollider[]	V_Hit_Collider;						// 縦軸用反応用
	
	/// <summary>
	/// 0 for the landscape layout and 1 when the scene manager reports VERTICAL. It is used as the
	/// index into every paired orientation array in this class.
	/// </summary>
	private int GUIType;										// 縦画面横画面切り替え
	private int	NowIndex;										// 現在見ているページ
	private int MaxIndex;										// 一番大きいページ
	/// <summary>
	/// Width of one page. Page n sits at x = n * 747 under ListBase, and showing it means moving
	/// ListBase to -n * 747; for example, page 2 sits at -1494.
	/// </summary>
	private const float XOffset = 747f;							// 指定したページまでの距離
	private float MoveOffset;									// 画面移動用
	private bool isMove;										// 画面移動中
	private bool DownInput;										// 入力したかどうかを判定するフラグ
	private bool isFlick;										// フリックしたのか把握するフラグ
	/// <summary>
	/// While true, CheckItem rebuilds ItemList and CategoryList from the inventory.
	/// CreateMaterialItemIconList clears it, so later UpdateScene calls reuse the cached lists
	/// until SceneInitBase sets it again.
	/// </summary>
	private bool isInit = true;									// 呼び出されたのが初期化かを調べるフラグ(Dictionary使用地点の変更から使用しているフラグ)
	private Vector3 MovePos;									// 縦軸移動に使われる移動先
	private bool vMove;											// 縦軸がスクロールしたかを調べる(フリックでは動かないフラグを作って制限する)
	private MOVETYPE MoveType = MOVETYPE.NONE;					// フリックで判定する(横軸(左右)移動化かを判定する)
	/// <summary>
	/// SmoothDamp state for the vertical glide, carried from frame to frame by Update.
	/// </summary>
	private Vector3 velocity = Vector3.zero;					// 縦軸のフリックに使われる加速度
	private bool ResetList;										// 洗い替え中
	private int SelectItemID;									// 選択した素材のID
	/// <summary>
	/// Shared by arrow, drag-release and flick moves. SceneTap disables it to stop a flick part way
	/// through.
	/// </summary>
	public TweenPosition tPotision;								// 横軸移動用
	private GoeMixedFrame	SelectFrame;						// 選択時に反応軸を変更する為に参照が必要
	public UIScrollBar[]	horizontalScrollBar;				// スクロールバー
	
	public GoeBackButton BackButtonScr;							// 戻るボタンで使用(スクリプト指定必要)
	public GoeBackButton BackButtonScr2;						// 戻るボタンで使用(スクリプト指定必要)
	
	private GoeItemIcon SelectIcon;
	
	public GoeMixedRecipeListButton	MixedRecipeListButton;		// レシピ一覧ボタン
	
	public GameObject helpButtonPrefab;
	public Transform helpButtonParent;
	public Transform helpButtonParent2;
	public Transform helpButtonParent3;
	public Transform helpButtonParent4;
	
	/// <summary>
	/// Keyed by display category, with all princess accessory categories sharing key 401. MaxIndex
	/// is its count.
	/// </summary>
	private Dictionary <int, List<GoeMixedRecipeItemSortClass>> ItemList = new Dictionary <int, List <GoeMixedRecipeItemSortClass>>(); // 所持アイテム一覧
	/// <summary>
	/// ListObject and ScriptList are always appended together, so index i in both refers to page i.
	/// </summary>
	private List<GameObject> ListObject = new List <GameObject>();	// Prefabをインスタンス化して、リストに登録して使用
	
	private List <GoeMixedFrame> ScriptList = new List<GoeMixedFrame>();		// 動的生成がされたPrefabを格納して、更新を行う
	
	public List<int>			IndexList = new List <int>(); // 重複がないインデックスリスト表示に必要
	
	/// <summary>
	/// Page order: CreateMaterialItemIconList builds frames in this list's order after CheckItem
	/// sorts it.
	/// </summary>
	private List <GoeCategorySortClass> CategoryList = new List <GoeCategorySortClass>();		// カテゴリーに沿ったタブが作れるようソートしています
	private Dictionary<int,GoeMixedRecipeItem> MixedRecipeCategoryList = new Dictionary<int, GoeMixedRecipeItem>();
	private int BackGroundSize = 558;							// 上と同じ事(Vidget長さ)
	private int PagePointSize = 35;								// もう一つ有る大きくするとスクロールバーが隙間を埋めてしまう。


	/// <summary>
	/// Indexed by MixedTextID, so entry n is the text id for enum value n. The 45 entries here must
	/// stay in step with the 45 enum values before TEXTID_MAX.
	/// </summary>
	public int[] textIDTable = {
		(int)GoeText.ID.MIXED_TEXT_00,	(int)GoeText.ID.MIXED_TEXT_01,	(int)GoeText.ID.MIXED_TEXT_02,	(int)GoeText.ID.MIXED_TEXT_03,
		(int)GoeText.ID.MIXED_TEXT_04,	(int)GoeText.ID.MIXED_TEXT_05,	(int)GoeText.ID.MIXED_TEXT_06,	(int)GoeText.ID.MIXED_TEXT_07,
		(int)GoeText.ID.MIXED_TEXT_08,	(int)GoeText.ID.MIXED_TEXT_09,	(int)GoeText.ID.MIXED_TEXT_10,	(int)GoeText.ID.MIXED_TEXT_11,
		(int)GoeText.ID.MIXED_TEXT_12,	(int)GoeText.ID.MIXED_TEXT_13,	(int)GoeText.ID.MIXED_TEXT_14,	(int)GoeText.ID.MIXED_TEXT_15,
		(int)GoeText.ID.MIXED_TEXT_16,	(int)GoeText.ID.MIXED_TEXT_17,	(int)GoeText.ID.MIXED_TEXT_18,	(int)GoeText.ID.MIXED_TEXT_19,
		(int)GoeText.ID.MIXED_TEXT_20,	(int)GoeText.ID.MIXED_TEXT_21,	(int)GoeText.ID.MIXED_TEXT_22,
		(int)GoeText.ID.MIXED_TEXT_23,	(int)GoeText.ID.MIXED_TEXT_24,	(int)GoeText.ID.MIXED_TEXT_25,	(int)GoeText.ID.MIXED_TEXT_26,
		(int)GoeText.ID.MIXED_TEXT_27,	(int)GoeText.ID.MIXED_TEXT_28,	(int)GoeText.ID.MIXED_TEXT_29,	(int)GoeText.ID.MIXED_TEXT_30,
		(int)GoeText.ID.MIXED_TEXT_31,	(int)GoeText.ID.MIXED_TEXT_32,	(int)GoeText.ID.MIXED_TEXT_33,	(int)GoeText.ID.MIXED_TEXT_34,
		(int)GoeText.ID.MIXED_TEXT_35,	(int)GoeText.ID.MIXED_TEXT_36,	(int)GoeText.ID.MIXED_TEXT_37,	(int)GoeText.ID.MIXED_TEXT_38,
		(int)GoeText.ID.MIXED_TEXT_39,	(int)GoeText.ID.MIXED_TEXT_40,	(int)GoeText.ID.MIXED_TEXT_41,	(int)GoeText.ID.MIXED_TEXT_42,
		(int)GoeText.ID.MIXED_TEXT_43,	(int)GoeText.ID.MIXED_TEXT_44,
	};
	
	public int HelpID = (int)GoeStrategyPageCsvData.ID.CHARACTER_COMBINE_01;
	public int HelpID2 = (int)GoeStrategyPageCsvData.ID.CHARACTER_COMBINE_02;
	public int HelpID3 = (int)GoeStrategyPageCsvData.ID.CHARACTER_COMBINE_02;
	public int HelpID4 = (int)GoeStrategyPageCsvData.ID.CHARACTER_COMBINE_02;
	
	/// <summary>
	/// Slot in the check view's boxColliderList that createHelpButtonAll fills with the second help
	/// button's collider, but only when that slot is empty.
	/// </summary>
	public int goeMixedCheckHelpButtonBoxIndex = GoeMixedCheck.help_button_index;	
	/// <summary>
	/// Slot in the daiseikou window's boxColliderList that receives the third help button's
	/// collider under the same empty-slot rule.
	/// </summary>
	public int goeMixedCheckDaiseikouHelpButtonBoxIndex = GoeMixedCheckDaiseikouWindow.help_button_index;	
	

	/// <summary>
	/// Overwritten with the camera's real near clip plane when the scene starts, so SceneRelease
	/// can put it back.
	/// </summary>
	public float cameraNearClipPlaneBase = -15;
	public float cameraNearClipPlaneMixed = -20;
	public Camera camera2D = null;
	/// <summary>
	/// Lock count already accounted for. Screen rotation is unlocked only when GoeSceneManager's
	/// count has grown past this value.
	/// </summary>
	public int OldLockScreenCount = 0;

	public GoeMixedCheck goeMixedCheck;
	public GameObject mixedCheckObject;
	public TweenPosition mixedCheckTweenPosition;
	public TweenPosition mixedCheckBackButtonTweenPosition;
	public TweenPosition mixedCheckHelpButtonTweenPosition;
	/// <summary>
	/// Off-screen start point of the confirmation view's slide-in; the slide-out swaps from and to.
	/// </summary>
	public Vector3 mixedCheckTweenPositionFrom = new Vector3(1512,0,0);
	public Vector3 mixedCheckTweenPositionTo = new Vector3(0,0,0);
	
	public GoeUtilCollider goeUtilCollider = null;
	
	public GoeMixedTutorials goeMixedTutorials;

	public GoeMixedRouteTextData goeMixedRouteTextData;

	public GoeMixedItemDataUnion goeMixedItemDataUnion;

	public float HelpCloseWaitTime = 1.0f;

	public GoeMixedBackButton goeMixedBackButton = null;

	/// <summary>
	/// Time and pointer position of the last accepted press, recorded by updateTapInfo and compared
	/// in isTapTimeAndPosCheck.
	/// </summary>
	private float pressTime { get; set;  }
	private Vector3 pressPosition = Vector3.zero;
	/// <summary>
	/// A press counts as a tap only if it is checked within this many seconds and the pointer is
	/// closer than tapApprovalDistance pixels.
	/// </summary>
	public float tapApprovalTime = 0.23f;
	public float tapApprovalDistance = 20.0f;

	/// <summary>
	/// Set by StartWaitTapAction and cleared by its coroutine after the given time.
	/// </summary>
	public bool WaitTapAction = false;  // 見た目用の待機フラグ

	public float daiseikouStoneParamRate = 0.01f;
	public int mixedRecipeItemUseNum = 1;

	/// <summary>
	/// Tutorial padding added to owned material counts in getPlayerHaveMaterialNum.
	/// TutorialPlusRecipeNum below pads the recipe item counts in CheckItem in the same way.
	/// </summary>
	public int TutorialPlusMaterialNum = 2;
	public int TutorialPlusCoinNum = 100;
	public int TutorialPlusRecipeNum = 1;

	/// <summary>
	/// Runs once before SceneInit. It hides the mask, creates a fresh GoeMixedItemDataUnion, sets
	/// the state to NONE, builds the help buttons from serialized references, and caches the UI
	/// camera for change2DCameraClipPanel.
	/// </summary>
	void Awake()
	{
		if(null != Mask) Mask.enabled = false;
		if(null != MaskCollider) MaskCollider.enabled = false;

		goeMixedRouteTextData = new GoeMixedRouteTextData();

		clearSelectMixedRecipeItemData();

		dispState = MixedDispState.NONE;
		
		
		createHelpButtonAll();

		camera2D = GoeSceneManager.Instance.UICamera.gameObject.GetComponent<Camera> ();
	}
	
	void OnEnable()
	{
		// The input events are reached through the type, so each += here is paired with a -= in
		// OnDisable. Otherwise a disabled scene would keep reacting to touches and the back input.
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
		
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -=  inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -=  inputTouchFlickEvent;
		
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}
	
	void Start()
	{
		// コールバック登録
		if (horizontalScrollBar[0] != null) horizontalScrollBar[0].onChange += OnHorizontalBar;
		// Both orientation scrollbars report to OnHorizontalBar, which reads whichever one GUIType
		// selects.
		if (horizontalScrollBar[1] != null) horizontalScrollBar[1].onChange += OnHorizontalBar;
	}

	
	/// /////////////////////////////////////////////////////////////////////////
	/// 初期化関連
	/// /////////////////////////////////////////////////////////////////////////

	public override void SceneInit()
	{
		// Order matters. The camera clip is widened first, and both orientation sets are cleared
		// before UpdateScene(true) enables the current one and rebuilds from page 0. Colliders
		// stay off until StartDrawScene re-enables them after the fade.
		change2DCameraClipPanel(true);
		
		EraseScene();
		UpdateScene(true);
		
		setBackButtonTitleLabel(true,BackButtonScr);
		
		if(goeMixedCheck != null) goeMixedCheck.SceneInit();
		
		setRecipeCheckObject(false);
		SetAllCollider(false);
		
		RecipeButtonCampainIcon.enabled = false;
		
		// The coroutine starts only if the object is active; see MixedSceneStartCoroutine.
		MixedSceneStartCoroutine("StartDrawScene");
	}
	
	public override void SceneRelease()
	{
		// Undoes SceneInit: it restores the near clip plane, releases every built frame, and
		// reports completion to the scene manager last.
		change2DCameraClipPanel(false);
		
		for(int i = 0;i < ScriptList.Count;++i)
		{
			GoeMixedFrame script = ScriptList[i];
			if(script == null){ continue; }
			
			script.ReleaseFrame();
		}
		GoeSceneManager.Instance.FinSceneRelease();
	}

	void change2DCameraClipPanel(bool sw)
	{
		// true saves the camera's current near clip plane into cameraNearClipPlaneBase and applies
		// cameraNearClipPlaneMixed (-20 by default). false restores the saved value and drops
		// camera2D. Because camera2D is assigned only in Awake, any later call after that does
		// nothing.
		if(sw)
		{
			if (null != camera2D)
			{
			    cameraNearClipPlaneBase = camera2D.nearClipPlane;
			    camera2D.nearClipPlane = cameraNearClipPlaneMixed;
            }
			
		} else {
			if (null != camera2D)
			{
				camera2D.nearClipPlane = cameraNearClipPlaneBase;
				camera2D = null;
			}
		}
	}
	
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		// Sends ChangeScreenRotationStretch to this object and all its children before the
		// rebuild; no receiver is required to handle it.
		BroadcastMessage( "ChangeScreenRotationStretch", null , SendMessageOptions.DontRequireReceiver );
		ChangeScreenRotationBase(screenAspect);
    }
	
	public void ChangeScreenRotationBase()
	{
		BroadcastMessage( "ChangeScreenRotationStretch", null , SendMessageOptions.DontRequireReceiver );
		// Rebuilds for the aspect the scene manager currently reports. RecipeListFrameUpdate uses
		// this to refresh the list after returning from the check view.
		ChangeScreenRotationBase(GoeSceneManager.Instance.ScreenAcpect);
	}
	
	public void ChangeScreenRotationBaseTest(GoeSceneManager.SCREEN_ACPECT sa)
	{
		BroadcastMessage( "ChangeScreenRotationStretch", null , SendMessageOptions.DontRequireReceiver );
		ChangeScreenRotationBase(sa);
	}
	
	public void ChangeScreenRotationBase(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		// SceneInitBase picks the orientation from GoeSceneManager.Instance.ScreenAcpect inside
		// UpdateScene. After that, each sub-view that exists is told to re-lay itself out.
		SceneInitBase();
		
		if(goeMixedCheck != null) goeMixedCheck.ChangeScreenRotation();
		if(goeMixedTutorials != null) goeMixedTutorials.ChangeScreenRotation();
		if(MixedRecipeListButton != null && MixedRecipeListButton.RecipeListScr != null) MixedRecipeListButton.RecipeListScr.ChangeScreenRotation();
	}
	
	
	private void SceneInitBase()
	{
		// Full rebuild that keeps the current page. isInit forces CheckItem to re-read the
		// inventory, every frame is released and destroyed, and UpdateScene(false) recreates them
		// without resetting NowIndex.
		EraseScene();
		
		isInit = true;
		
		for(int i = 0;i < ScriptList.Count;++i)
		{
			GoeMixedFrame script = ScriptList[i];
			if(script == null){ continue; }
			
			script.ReleaseFrame();
		}
		
		if(ScriptList != null) ScriptList.Clear();
		
		for(int i = 0;i < ListObject.Count;++i)
		{
			Destroy(ListObject[i]);
		}

		if(ListObject != null) ListObject.Clear();
		
		UpdateScene(false);
		
		UpdateScrollBar();
		
		// Clears the rebuild flag that TapCheck blocks input on.
		ResetList = false;
	}
	
	public IEnumerator StartDrawScene()
	{
		// DrawAddScene runs first and is followed by a short wait before the fade-in. The list
		// state is set only after the fade starts, so TapCheck rejects input until then.
		DrawAddScene();
		
		yield return new WaitForSeconds(0.01f);		//合成台と同じ時間
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		
		setMixedDispState(MixedDispState.MIXED_RECIPE_LIST,true);
		
		SetAllCollider(true);
		
		if(goeMixedTutorials != null)
		{
			goeMixedTutorials.setMixedTutorials();
		}
		
		// A non-zero appeal id opens that item directly on the current page's frame and passes
		// IsBackWorldMapFromMixedCheck along. After init, NowIndex is 0 here.
		if(GoeDynamicStatusManager.Instance.ItemMixedAppealID != 0)
		{
			SelectFrame = ScriptList[NowIndex];
			
			SelectFrame.IconTapProcessingStartup(GoeDynamicStatusManager.Instance.ItemMixedAppealID,GoeDynamicStatusManager.Instance.IsBackWorldMapFromMixedCheck);
		}
	}
	
	public void SetAllCollider(bool sw )
	{
		// Without a collider helper nothing is toggled, not even the frame icon colliders.
		if(goeUtilCollider == null)
		{
			return;
		}
		
		goeUtilCollider.SetAllEnabled(sw);
		
		setMixedFrameCollider(sw);
	}
	
	public void setMixedFrameCollider(bool sw)
	{
		// Switches the item icon colliders of every frame; the second argument is always false
		// here.
		if(ScriptList == null || ScriptList.Count <= 0)
		{
			return;
		}
		
		for(int i = 0;i < ScriptList.Count;++i)
		{
			GoeMixedFrame script = ScriptList[i];
			if(script == null){ continue; }
			
			script.SetItemIconColliderBase(sw,false);
		}
	}
	
	public void FirstEraseScene()
	{
		// Hides every frame's panel and the list panel without destroying anything.
		for(int i = 0;i < ScriptList.Count;++i)
		{
			GoeMixedFrame script = ScriptList[i];
			if(script == null){ continue; }
			
			script.UpdatePanel(false,false);
		}

		if(ListPanel != null) ListPanel.enabled = false;
	}
	
	public void EraseScene()
	{
		// Both orientation sets, indices 0 and 1, are switched off so that UpdateScene can enable
		// just the one GUIType selects. The arrays must therefore hold at least two entries.
		for(int i = 0;i < 2;i++)
		{
			ObjectPanel[i].enabled = false;
			ArrwoR[i].enabled = false;
			ArrwoL[i].enabled = false;
			ScrollbarCollider[i].enabled = false;
			H_Hit_Collider[i].enabled = false;
			V_Hit_Collider[i].enabled = false;
		}
		ScreenCollider.enabled = false;
	}
	
	public void UpdateScene(bool init)
	{
		// GUIType defaults to the landscape layout 0 and becomes 1 only for VERTICAL.
		GUIType = 0;
		
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			GUIType = 1;
		}
		
		ObjectPanel[GUIType].enabled = true;
		ScrollbarCollider[GUIType].enabled = true;
		ScreenCollider.enabled = true;
		
		// Landscape turns on both horizontal hit colliders and portrait turns on both vertical
		// ones; the other pair stays as EraseScene left it.
		if(GUIType == 0)
		{
			H_Hit_Collider[0].enabled = true;
			H_Hit_Collider[1].enabled = true;
		}
		else
		{
			V_Hit_Collider[0].enabled = true;
			V_Hit_Collider[1].enabled = true;
		}
		
		// This order is required. CheckItem fills CategoryList and MaxIndex, frames are built from
		// them, and only then do the arrows and the list position use the final NowIndex.
		CheckItem();
		
		ListPanel.enabled = true;
		
		CreateMaterialItemIconList(init);
		
		UpdateArrowState();
		
		CheckStartListPos();
	}
	
	private void CheckStartListPos()
	{
		// Puts ListBase straight onto the current page without a tween; for example, NowIndex 3
		// gives x = -2241.
		MoveOffset = NowIndex * XOffset*-1;
		Vector3 p = ListBase.transform.localPosition;
		p.x = MoveOffset;
		ListBase.transform.localPosition = p;
	}
	
	private void CheckItem()
	{
		// Rebuilds only while isInit is set. Otherwise the previous lists and MaxIndex are kept.
		if(isInit == false){ return; }
		
		if(ItemList != null) ItemList.Clear();
		if(CategoryList != null) CategoryList.Clear();
		
		bool tutorialsFgl = getTutorialsFlag();
		
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		Dictionary<int, GoeInventoryInfo> ItemDataDict = GoeUserStatusManager.Instance.InventoryInfoDict;

		// An item is shown only if it meets all of these conditions: it is non-null, has an
		// itemdatas row, has a recipe category according to isMixedRecipeItemCategory, and has a
		// positive count. During the tutorial it must also be the tutorial item.
		foreach(GoeInventoryInfo info in ItemDataDict.Values)
		{
			if(info == null)
			{
				continue;
			}
			else if(tableData.ContainsId(info.itemId))
			{
				int cat = tableData.GetIntFromId(info.itemId,"category");
				
				if(!isMixedRecipeItemCategory(cat))
				{
					continue;			// レシピに対応したアイテムでない場合は表示しないで次のアイテム
				}
				
				if(info.itemNum <= 0) // 手持ちがないものは表示しない
				{
				   continue;
				}
				
				if(tutorialsFgl)
				{
					if(goeMixedTutorials != null)
					{
						if(!goeMixedTutorials.isSameTutorialsItemID(info.itemId))
						{
							continue;			// チュートリアルのアイテムでない場合は表示しないで次のアイテム
						}
					}
				}
				
				int cat_clone = cat;
				// Princess accessory categories 400-499, except UP_GRADE_MATERIAL, all go under
				// key 401 so they share one page. Each item's own sort record still keeps its real
				// table category.
				if(isMixedRecipeItemCategoryPrincessAccse(cat_clone))
				{
					// 姫アクセサリーは１つのカテゴリーにまとめて表示する
					cat_clone = 401;
				}
				
				// Items of the same display category accumulate in one list. Writing the list back
				// changes nothing for existing keys and creates the entry for new ones.
				List<GoeMixedRecipeItemSortClass> tList;
				if(ItemList.ContainsKey(cat_clone))
				{
					tList = ItemList[cat_clone];
				}else{
					tList = new List<GoeMixedRecipeItemSortClass>();
				}
				
				int itemNum = info.itemNum;

				// During the tutorial each shown count is padded by TutorialPlusRecipeNum; for
				// example, 1 owned shows as 2 with the default of 1.
				if(tutorialsFgl)
				{
					itemNum += TutorialPlusRecipeNum;
				}
				
				tList.Add(SaveGoeMixedRecipeItemSortClass(info.itemId,itemNum,info.itemLevel));
				
				ItemList[cat_clone] = tList;								// Dictionaryのカテゴリーに追加
				
				// A category is registered with its first item. If GetSortKey fails, the category
				// is not registered, so a later item of the same category tries again. If none
				// succeeds, CreateMaterialItemIconList builds no page for that category.
				if(!CheckAddCategory(cat_clone))							// カテゴリーがなければ追加
				{
					GoeCategorySortClass a = new GoeCategorySortClass();
					a.Category = cat_clone;
					
					int sortKey = GetSortKey(info.itemId);
					if(sortKey < 0)
					{
						// 致命的なエラー
						continue;
					}
					
					a.SortID = sortKey;
					
					CategoryList.Add(a);
				}
			}
		}
		
		// If the tutorial filter left nothing, a single tutorial item with count 1 and level 0 is
		// injected under ZOUKOU_RARE_RECIPE, so the tutorial has a page to use.
		if(tutorialsFgl)
		{
			if(ItemList.Count <= 0)
			{
				List<GoeMixedRecipeItemSortClass> tList = new List<GoeMixedRecipeItemSortClass>();
				tList.Add(SaveGoeMixedRecipeItemSortClass(goeMixedTutorials.TutorialsItemID,1,0));
				
				ItemList[(int)GoeConst.ItemRecipeCategory.ZOUKOU_RARE_RECIPE] = tList;
				
				GoeCategorySortClass a = new GoeCategorySortClass();
				a.Category = (int)GoeConst.ItemRecipeCategory.ZOUKOU_RARE_RECIPE;
				
				int sortKey = GetSortKey(goeMixedTutorials.TutorialsItemID);
					
				if(sortKey >= 0)
				{
					a.SortID = sortKey;
					
					CategoryList.Add(a);
				}
			}
		}
		
		// MaxIndex counts display categories, which means pages.
		MaxIndex = ItemList.Count;
		
		if(NowIndex >= MaxIndex)
		{
			NowIndex = MaxIndex;
		}
		
		// Pages follow the order this comparer gives to the SortID values from GetSortKey.
		GoeItemCategorySortAscendingOrderListClass 	Clomparer = new GoeItemCategorySortAscendingOrderListClass();
		if(null != Clomparer)
		{
			CategoryList.Sort(Clomparer);
		}
		
		// Bar size is one step per gap between pages; for example, 5 pages give 1/4 = 0.25.
		horizontalScrollBar[0].barSize = 1f / (MaxIndex - 1);
		horizontalScrollBar[1].barSize = 1f / (MaxIndex - 1);
	}
	
	/// /////////////////////////////////////////////////////////////////////////
	/// アイテム、カテゴリー抽出
	/// /////////////////////////////////////////////////////////////////////////

	private int GetSortKey(int itemid)
	{
		// Finds a page sort key for an item. The item's rid in mst_item_unions names a result
		// item, and that item's itemdatas category selects the key. Special groups get a fixed key
		// from 1000 to 1008; any other category uses the sort value of the itemdatas row whose id
		// equals that category. -1 means a lookup failed.
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_item_unions");
		
		if(!tableData.ContainsId(itemid))
		{
			return -1;
		}
		
		if(!tableData.ContainsKey("rid"))
		{
			return -1;
		}
		
		int recId = tableData.GetIntFromId(itemid,"rid");
		
		GoeTableData tableDataItem = GoeDataTableManager.Instance.GetTableData("itemdatas");
		
		if(!tableDataItem.ContainsId(recId))
		{
			return -1;
		}
		
		if(!tableDataItem.ContainsKey("category"))
		{
			return -1;
		}
		
		int category = tableDataItem.GetIntFromId(recId,"category");
		
		int sortKey;
		
		// The checks run in this order, so a category matching several helpers gets the first key
		// that applies. For example, a category that is both an upgrade and a princess accessory
		// category gets 1003.
		if(category == (int)GoeConst.ItemRecipeCategory.NORMAL_CHARA_SWF) // ノーマルスワロー系の素材アイテムはソートキー固定
		{
			sortKey = 1000;
		}
		else if(category == (int)GoeConst.ItemRecipeCategory.NORMAL_CHARA_SWEwBABY_SWF) // ノーマルスワロー系の素材アイテムはソートキー固定
		{
			sortKey = 1001;
		}
		else if(GoeGenericFunction.Instance.UpgradeCategoryCheck(category) == true) // 上級職アップ用素材カテゴリーはソートキー固定
		{
			sortKey = 1003;
		}
		else if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category) == true)
		{
			sortKey = 1002;
		}
		else if(category == 300)
		{
			sortKey = 1004;
		}
		else if(GoeGenericFunction.Instance.MixedSucssesUpItemCategoryCheck(category) == true)
		{
			sortKey = 1005;
		}
		else if(GoeGenericFunction.Instance.UltimateMaterialCategoryCheck(category) == true) // 極限強化用素材カテゴリーはソートキー固定
		{
			sortKey = 1006;
		}
		else if(category == (int)GoeConst.ItemRecipeCategory.WEPON_SP_COMPOUND)
		{
			sortKey = 1007;
		}
		else if(category == 253)
		{
			sortKey = 1008;
		}
		else
		{
			// Transmigration categories 800-889 are moved down by 200 before the lookup; for
			// example, 805 reads the sort value of row 605.
			if(GoeGenericFunction.Instance.CheckTransJobCategory(category))
			{
				if(category >= 800 &&
				   category <= 889)
				{
					category -= 200;
				}
			}
			
			if(!tableDataItem.ContainsId(category))
			{
				return -1;
			}
			
			if(!tableDataItem.ContainsKey("sort"))
			{
				return -1;
			}
		
			sortKey = tableDataItem.GetIntFromId(category,"sort");
		}
		
		return sortKey;
	}
	
	private bool CheckAddCategory(int category)
	{
		// Linear search that returns true once the category is already in CategoryList.
		for(int i = 0;i < CategoryList.Count; ++i)
		{
			GoeCategorySortClass script = CategoryList[i];
			if(script == null){ continue; }
			
			if(script.Category == category )
			{
				// すでに登録されている
				return true;
			}
		}
		// 見つからない（イコール カテゴリーが作られてない
		return false;
	}

	private int CheckCategoryIndex(int category)
	{
		// Returns the page index of a category, or 0 when it is not found. That result cannot be
		// told apart from the first page.
		for(int i = 0;i < CategoryList.Count; ++i)
		{
			GoeCategorySortClass script = CategoryList[i];
			if(script == null){ continue; }
			
			if(script.Category == category )
			{
				// すでに登録されている
				return i;
			}
		}
		return 0;
	}

	private int CheckIndexCategory(int index)
	{
		// Converts a page index back to its category; an index out of range gives 0.
		if(CategoryList ==  null || CategoryList.Count  <= index){ return 0; }
		GoeCategorySortClass script = CategoryList[index];
		return script.Category;
	}
	
	GoeMixedRecipeItemSortClass SaveGoeMixedRecipeItemSortClass(int itemId, int num, int lv)
	{
		// Builds a sort record. The id, category and sort come from the itemdatas row, while the
		// count and level come from the caller, so the count can include tutorial padding.
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		
		GoeMixedRecipeItemSortClass item = new GoeMixedRecipeItemSortClass();
		item.itemId = tableData.GetIntFromId(itemId,"item_id");
		item.Category =  tableData.GetIntFromId(itemId,"category");
		item.SortID   =  tableData.GetIntFromId(itemId,"sort");
		item.itemNum = num;
		item.itemLevel = lv;
		item.MixedRecipeCategoryNum = 0;
		
		return item;
	}

	/// /////////////////////////////////////////////////////////////////////////
	/// リストの作成
	/// /////////////////////////////////////////////////////////////////////////

	private void CreateMaterialItemIconList(bool init)
	{
		// init returns to the first page and resets the scroll position. Otherwise NowIndex and
		// MoveOffset are kept for CheckStartListPos.
		if(init)
		{
			ListBase.transform.localPosition = Vector3.zero;
			NowIndex = 0;
			MoveOffset = 0;
		}
		
		if(ItemList != null && ItemList.Count != 0)
		{
			ScrollBarFront[GUIType].enabled = true;
			ScrollBarBackGround[GUIType].enabled = true;
			
			int count = 0;
			
			// Builds one frame per CategoryList entry, laid out at count * 747. count rises only
			// for frames actually built, so pages stay contiguous even if an entry is skipped.
			for(int i = 0; i < CategoryList.Count; i++)
			{
				GoeCategorySortClass script =  CategoryList[i];
				if(script == null){ continue; }
				
				List<GoeMixedRecipeItemSortClass> arr = ItemList[script.Category];
				
				if(null == arr){ continue; }
				
				GameObject prefab = Instantiate(FramePrefab[GUIType]);
				if(prefab == null){ continue; }
				
				prefab.transform.parent = ListBase.transform;
				prefab.transform.localPosition = CreatePosition(count);
				prefab.transform.localScale = Vector3.one;
				GoeMixedFrame script2 = prefab.GetComponent<GoeMixedFrame>();
				
				if(null == script2){ continue; }
				script2.goeMixedScene = this;
				
				script2.UpdateFrame(arr,script.Category);
				
				// Passes the frame its items and display category. UpdateCheckRange(true) is the
				// same setting inputTouchMoveDeltaEvent gives every frame except the selected one.
				script2.UpdateCheckRange(true);
				
				if(null != ScriptList)	ScriptList.Add(script2);
				if(null != ListObject)	ListObject.Add(prefab);
				
				count++;
			}
		}
		else
		{
			// With no recipe items the scrollbar is hidden and one empty frame is shown, built
			// with null data and category 0.
			ScrollBarFront[GUIType].enabled = false;
			ScrollBarBackGround[GUIType].enabled = false;
			
			GameObject prefab = Instantiate(FramePrefab[GUIType]);
			if(prefab != null)
			{
				prefab.transform.parent = ListBase.transform;
				prefab.transform.localPosition = CreatePosition(0);
				prefab.transform.localScale = Vector3.one;
				GoeMixedFrame script = prefab.GetComponent<GoeMixedFrame>();
				
				if(null != script)
				{
					script.goeMixedScene = this;
					
					script.UpdateFrame(null,0);
				}
				
				if(null != ScriptList)	ScriptList.Add(script);
				if(null != ListObject)	ListObject.Add(prefab);
			}
		}
		
		//更新した時は更新処理で始める
		if(init)
		{
			//初期化起動通った時はスライドインが終わってからフレームを更新する
			for(int i = 0;i < ScriptList.Count;++i)
			{
				GoeMixedFrame script2 = ScriptList[i];
				if(script2 == null){ continue; }
				
				script2.UpdatePanel(false,false);
			}
			
			// After the first init, every panel stays hidden for 0.45 s before WaitSceneTween
			// shows the current page. Invoke calls the method by name, so renaming WaitSceneTween
			// breaks this.
			Invoke("WaitSceneTween",0.45f);
		}
		else
		{
			for(int i = 0;i < ScriptList.Count;++i)
			{
				GoeMixedFrame script2 = ScriptList[i];
				if(script2 == null){ continue; }
				
				script2.UpdatePanel(false,false);
			}
			
			// A rebuild shows the current page and its neighbours immediately.
			WaitSceneTween();
		}
		
		// Later UpdateScene calls reuse the lists until SceneInitBase sets isInit again.
		isInit = false;
	}
		
	private void WaitSceneTween()
	{
		// Only the current page and its two neighbours get their panels enabled, and only the
		// current page creates its icons. For example, on page 2, frames 1-3 are visible and only
		// frame 2 builds icons; all other frames keep their hidden panels.
		ListPanel.enabled = true;
		
		for(int i = 0;i < ScriptList.Count;++i)
		{
			if(i == NowIndex || i == NowIndex-1 || i == NowIndex+1)
			{
				GoeMixedFrame script2 = ScriptList[i];
				if(script2 == null){ continue; }
				
				if(i == NowIndex)
				{
					script2.UpdatePanel(true,true);
					script2.StartCreateItemIcon();
				}
				else
				{
					script2.UpdatePanel(true,false);
				}
			}
		}
	}

	private Vector3 CreatePosition(int index)
	{
		Vector3 v = Vector3.zero;
		v.x = index * XOffset;
		return v;
	}

	/// /////////////////////////////////////////////////////////////////////////
	/// 矢印ボタンの状態の更新
	/// /////////////////////////////////////////////////////////////////////////

	private void UpdateArrowState()
	{
		// All four arrow colliders are cleared first, so the other orientation's arrows never
		// react. Only the current GUIType's arrows and images are then set. With one page both
		// arrows are off, because NowIndex 0 is both the first page and MaxIndex-1.
		ArrwoR[0].enabled = false;
		ArrwoR[1].enabled = false;
		ArrwoL[0].enabled = false;
		ArrwoL[1].enabled = false;
		
		if(NowIndex <= 0)
		{
			ArrwoL[GUIType].enabled = false;
			ArrowLImage[GUIType].enabled = false;
		}
		else
		{
			ArrwoL[GUIType].enabled = true;
			ArrowLImage[GUIType].enabled = true;
		}

		if(NowIndex >= MaxIndex - 1)
		{
			ArrwoR[GUIType].enabled = false;
			ArrowRImage[GUIType].enabled = false;
		}
		else
		{
			ArrwoR[GUIType].enabled = true;
			ArrowRImage[GUIType].enabled = true;
		}
	}
	
	public void ArrowButtonTap(GameObject Gameobject)
	{
		// Ignored while a move is running, which keeps NowIndex and the tween target in step.
		if(isMove == true)
		{
			return;
		}
		
		int NextIndex = NowIndex;
		// The direction comes from the object name with "Button" removed: "R" goes right and any
		// other name goes left. For example, RButton becomes R.
		string bName = Gameobject.name.Replace("Button",string.Empty);
		if(bName == "R")
		{
			NowIndex++;
		}
		else
		{
			NowIndex--;
		}
		
		// NowIndex is clamped to 0..MaxIndex-1. If the clamp leaves the page unchanged, nothing is
		// tweened.
		if(NowIndex < 0)
		{
			NowIndex = 0;
		}
		
		if(NowIndex >= MaxIndex)
		{
			NowIndex = MaxIndex-1;
		}
		
		MoveOffset = NowIndex * XOffset*-1;
		
		if(NextIndex != NowIndex)
		{
			// Tweens from wherever the list is now to the page's x over 0.3 s. WaitListMove waits
			// the same time before refreshing.
			tPotision.from = ListBase.transform.localPosition;
			tPotision.duration = 0.3f;
			tPotision.to = new Vector3(NowIndex * XOffset*-1,tPotision.from.y,tPotision.from.z);
			tPotision.Reset();
			tPotision.Play(true);
			isMove = true;
			// Started by name so that SceneTap can stop it with StopCoroutine("WaitListMove").
			StartCoroutine("WaitListMove",0.3f);
		}
	}
	
	
	//フリックで接触判定までの力が足りな場合の移動先への補正
	private void CheckNextMove()
	{
		// Snaps after a drag. If the list is more than 100 units from the current page, it steps
		// one page toward the drag; otherwise it returns to the current page. For example,
		// NowIndex 1 (x -747) dragged to -900 is 153 away and -747 > -900, so NowIndex becomes 2
		// and the list tweens to -1494. Dragging only to -800 (53 away) snaps back to -747.
		float setPos = NowIndex * XOffset*-1;
		
		if(Mathf.Abs(Mathf.Abs(setPos) - Mathf.Abs(MoveOffset)) > 100)
		{
			if(setPos > MoveOffset)
			{
				NowIndex++;
			}
			else if(setPos < MoveOffset)
			{
				NowIndex--;
			}
			
			if(NowIndex < 0)
			{
				NowIndex = 0;
			}
			
			if(NowIndex >= MaxIndex)
			{
				NowIndex = MaxIndex-1;
			}
		}
		
		MoveOffset = NowIndex * XOffset*-1;
		
		tPotision.from = ListBase.transform.localPosition;
		tPotision.duration = 0.3f;
		tPotision.to = new Vector3(NowIndex * XOffset*-1,tPotision.from.y,tPotision.from.z);
		tPotision.Reset();
		tPotision.Play(true);
		isMove = true;
		StartCoroutine("WaitListMove",0.3f);
	}

	// リストの移動量を取る(ボタンは0.3f専用)
	IEnumerator WaitListMove(float time)
	{
		// After the move time, clears the move flags so TapCheck accepts input again. It then
		// refreshes icons, arrows and the scrollbar for the final NowIndex.
		yield return new WaitForSeconds(time);
		isFlick = false;
		isMove = false;
		UpdateIconDraw();
		UpdateArrowState();
		UpdateScrollBar();
	}

	private void UpdateScrollBar()
	{
		// Places the cursor using integer division. For example, MaxIndex 4 and NowIndex 2 give
		// 558/3 = 186, times 2 = 372, plus 35 = 407. A single page gives 558 * 0 + 35 = 35, and no
		// pages also gives 35.
		Vector3 p = ScrollbarFront[GUIType].transform.localPosition;
		
		if(MaxIndex > 1)
		{
			p.x = ((BackGroundSize/(MaxIndex-1))*NowIndex) + PagePointSize;
		}
		else if(MaxIndex <= 0)
		{
			p.x = PagePointSize;
		}
		else
		{
			p.x = ((BackGroundSize/MaxIndex)*NowIndex) + PagePointSize;
		}
		
		ScrollbarFront[GUIType].transform.localPosition = p;
	}

	private void UpdateIconDraw()
	{
		// Keeps icons only on the current page. Neighbours stay visible but recycle their icons,
		// and frames farther away are hidden and recycled. Unlike WaitSceneTween, this touches
		// every frame.
		for(int i = 0;i < ScriptList.Count;++i)
		{
			GoeMixedFrame script2 = ScriptList[i];
			if(i == NowIndex-1 || i == NowIndex || i == NowIndex+1)
			{
				if(i == NowIndex)
				{
					script2.UpdatePanel(true,true);
					script2.StartCreateItemIcon();
				}
				else
				{
					script2.UpdatePanel(true,false);
					script2.RecycleItemIcon();
				}
			}
			else
			{
				script2.UpdatePanel(false,false);
				script2.RecycleItemIcon();
			}
		}
	}

	//リスト移動時に上を向きたい処理が必要なので切り分け
	private void IconDraw()
	{
		// Shows every frame's panel so that pages sliding in during a drag are visible.
		// UpdateIconDraw hides the distant ones again once the move settles.
		for(int i = 0;i < ScriptList.Count;++i)
		{
			GoeMixedFrame script2 = ScriptList[i];
			if(script2 == null){ continue; }
			
			script2.Panel.enabled = true;
		}
	}
	
	private void SetSelectItemindex( int id, bool _select )
	{
		// Keeps IndexList free of duplicates: selecting adds an id once, and deselecting removes
		// it if present.
		if( _select )
		{
			if( IndexList.IndexOf( id ) == -1 )
			{
			  IndexList.Add( id );
			}
		}
		else
		{
		   if( IndexList.IndexOf( id ) != -1 )
		   {
			  IndexList.Remove( id );
		   }
		}
	}

	public void TapBackTopButton()
	{
		// Does nothing during the tutorial. Otherwise the colliders go off before leaving, so no
		// further taps land.
		bool tutorialsFgl = getTutorialsFlag();
		
		if(tutorialsFgl)
		{
			return;
		}
		
		SetAllCollider(false);
		
		backWorldMap();
	}
	
	public void backWorldMap()
	{
		// Unlocks screen rotation only if something locked it after OldLockScreenCount was
		// recorded.
		if (OldLockScreenCount < GoeSceneManager.Instance.LockRotationCount)
		{
			GoeSceneManager.Instance.UnlockScreenRotation();
		}

		setMixedDispState(MixedDispState.NONE);
		
		// SceneMove comes from the base class and is reported through isSceneMove. ChangeScene
		// then fades out and removes the scene.
		SceneMove = true;
		MixedSceneStartCoroutine("ChangeScene");
	}
	
	public bool isSceneMove()
	{
		return SceneMove;
	}

	public void TapBackTopButton2()
	{
		// Back from the confirmation view. During the tutorial it is ignored. If the check view
		// was opened to return to the world map, the whole scene exits; otherwise the list state
		// is restored and the view slides out.
		bool tutorialsFgl = getTutorialsFlag();
		
		if(tutorialsFgl)
		{
			return;
		}
		
		if (goeMixedCheck != null && goeMixedCheck.IsBackWorldMap)
		{
			backWorldMap();
			return;
		}
		
		setMixedDispState(MixedDispState.MIXED_RECIPE_LIST);
		
		if(goeMixedCheck != null)
		{
			goeMixedCheck.TapBackButton();
		}
		
		setRecipeCheckActive(false);
	}
	
	private void TapHelpButton()
	{
		// These are the help callbacks wired up in createHelpButtonAll. The list and check help
		// buttons only switch dispState, which also notifies the back button; the daiseikou and
		// compUp ones forward to their windows.
		setMixedDispState(MixedDispState.MIXED_RECIPE_LIST_HELP_START);
	}
	
	private void CloseHelpButton()
	{
		helpCloseWait();
		
		setMixedDispState(MixedDispState.MIXED_RECIPE_LIST_HELP_CLOSE,true);
	}
	
	// ///////////////////////////////////
	
	private void TapHelpButton2()
	{
		setMixedDispState(MixedDispState.MiXED_CHECK_HELP_START);
	}
	
	private void CloseHelpButton2()
	{
		helpCloseWait();
		
		setMixedDispState(MixedDispState.MiXED_CHECK_HELP_CLOSE,true);
	}
	
	// ///////////////////////////////////
	
	private void TapHelpButton3()
	{
		GoeMixedCheckDaiseikouWindow daiseikouWindow = getDaiseikouWindow();
		
		if(daiseikouWindow != null)
		{
			daiseikouWindow.TapHelpButton();
		}
	}
	
	private void CloseHelpButton3()
	{
		helpCloseWait();
		
		GoeMixedCheckDaiseikouWindow daiseikouWindow = getDaiseikouWindow();
		
		if(daiseikouWindow != null)
		{
			daiseikouWindow.CloseHelpButton();
		}
	}
	
	// ///////////////////////////////////
	
	private void TapHelpButton4()
	{
		GoeMixedCompUpItemList compUpItemList = getCompUpItemList();
		
		if(compUpItemList != null)
		{
			compUpItemList.TapHelpButton();
		}
	}
	
	private void CloseHelpButton4()
	{
		helpCloseWait();
		
		GoeMixedCompUpItemList compUpItemList = getCompUpItemList();
		
		if(compUpItemList != null)
		{
			compUpItemList.CloseHelpButton();
		}
	}

	// ///////////////////////////////////
	
	public GoeMixedCheckDaiseikouWindow getDaiseikouWindow()
	{
		// Returns null when no check view is assigned; the same applies to getCompUpItemList.
		if(goeMixedCheck == null)
		{
			return null;
		}

		GoeMixedCheckDaiseikouWindow daiseikouWindow = goeMixedCheck.DaiseikouWindow;
		
		return daiseikouWindow;
	}

	// ///////////////////////////////////
	
	public GoeMixedCompUpItemList getCompUpItemList()
	{
		if(goeMixedCheck == null)
		{
			return null;
		}

		GoeMixedCompUpItemList compUpItemList = goeMixedCheck.goeMixedCompUpItemList;
		
		return compUpItemList;
	}

	// ///////////////////////////////////
	
	public IEnumerator helpCloseWait()
	{
		// Coroutine that only yields for HelpCloseWaitTime seconds.
		yield return new WaitForSeconds(HelpCloseWaitTime);
	}
	
	IEnumerator ChangeScene()
	{	
		// The fade-out is awaited only while the object is active. The check view's icons are
		// recycled before the scene manager removes this scene.
		if(gameObject.active)
		{
			yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime) );
		}
		
		if(goeMixedCheck != null)
		{
			goeMixedCheck.RecyclingIcon();
		}
		
		GoeSceneManager.Instance.RemoveScene();
	}
	
	public bool TapCheck()
	{
		// Common gate for list input. The state must be one of the list-active states, no rebuild
		// or page move may be running, and there must be at least one category. With an empty
		// inventory, every drag, flick and scrollbar change is ignored.
		if(!isDispStateRecipeListInputActive())
		{
			return false;
		}
		
		if(ResetList == true)
		{
			return false;
		}
		
		if(isMove == true)
		{
			return false;
		}
		
		if(ItemList == null)
		{
			return false;
		}
		
		if(ItemList.Count == 0)
		{
			return false;
		}
		
		return true;
	}

	public void SceneTap()
	{
		// A tap during a horizontal flick tween freezes the list where it is. The coroutine and
		// tween stop, MoveOffset takes the current x so the next drag continues from there, and
		// MoveType H keeps that drag horizontal. This branch runs before TapCheck, which would
		// reject the tap because isMove is still true.
		if(isFlick == true && vMove == false)
		{
			// ボタン押し中にボタン押して止める動作
			
			StopCoroutine("WaitListMove");
			
			MoveType = MOVETYPE.H;
			DownInput = false;
			tPotision.enabled = false;
			MoveOffset = tPotision.transform.localPosition.x;
			isFlick = false;
			isMove = false;
			
			IconDraw();
			
			return;
		}
		
		if (TapCheck() == false)
		{
			return;
		}
		
		
		
		// Arms the axis decision for the first move delta and records the press for tap detection.
		DownInput = true;
		
		IconDraw();
		
		updateTapInfo();
	}
	
	public void RangeCallBack()
	{
		// Ends a vertical glide early; otherwise Update would keep easing toward MovePos.
		if(vMove == true)
		{
			vMove = false;
			isFlick = false;
		}
	}
	
	/// /////////////////////////////////////////////////////////////////////////
	/// カテゴリー情報取得
	/// /////////////////////////////////////////////////////////////////////////
	
	public Dictionary <int, GoeMixedRecipeItem> GetMixedRecipeCategoryList()
	{
		return MixedRecipeCategoryList;
	}
	
	void Update()
	{
		// Vertical glide after a flick. The selected frame's list is eased toward MovePos with
		// SmoothDamp (0.1 s smoothing) and stops once it is within 0.001 units. Losing SelectFrame
		// also stops the glide.
		if(vMove == true)
		{
			if(SelectFrame != null)
			{
				SelectFrame.ListBase.transform.localPosition = Vector3.SmoothDamp(SelectFrame.ListBase.transform.localPosition,MovePos, ref velocity, 0.1f);
				if(Vector3.Distance(SelectFrame.ListBase.transform.localPosition,MovePos) <= 0.001f)
				{
					vMove = false;
					isFlick = false;
				}
			}
			else
			{
				vMove = false;
				isFlick = false;
			}
		}
		
	}
	
	void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if (TapCheck() == false)
		{
			return;
		}
		
		// Only the first delta after a press picks the axis: horizontal when |x| exceeds |y| +
		// FlickCorrectionY. For example, with a correction of 10, a (30, 15) move is H but (20,
		// 15) is V.
		if(DownInput == true)
		{
			DownInput = false;
			float x = Mathf.Abs(pos.x);
			float y = Mathf.Abs(pos.y);
		
			if(x > y + GoeDynamicStatusManager.Instance.FlickCorrectionY)
			{
				MoveType = MOVETYPE.H;
			}
			else
			{
				MoveType = MOVETYPE.V;
				// For a vertical drag, every frame gets UpdateCheckRange(true) and the current
				// page's frame then gets false. That frame becomes SelectFrame, which Update and
				// flicks move.
				for(int i = 0;i < ScriptList.Count; i++)
				{
					GoeMixedFrame script = ScriptList[i];
					if(script == null){ continue; }
					
					script.UpdateCheckRange(true);
				}
				SelectFrame = ScriptList[NowIndex];
				if(SelectFrame != null) SelectFrame.UpdateCheckRange(false);
			}
		}
		
		if(MoveType == MOVETYPE.H)
		{
			// A horizontal drag follows the finger, clamped between 0 (first page) and
			// -(MaxIndex-1) * 747; with 5 pages the lower limit is -2988.
			MoveOffset += pos.x;
			if(MoveOffset > 0)
			{
				MoveOffset = 0;
			}

			if(MoveOffset < (MaxIndex - 1) * XOffset*-1)
			{
				MoveOffset = (MaxIndex - 1) * XOffset*-1;
			}
			
			if(ListBase != null)
			{
				Vector3 p = ListBase.transform.localPosition;
				p.x = MoveOffset;
				ListBase.transform.localPosition = p;
			}
		}
		else if(MoveType == MOVETYPE.V && SelectFrame != null && SelectFrame.ListBase != null)
		{
			// A vertical drag moves the selected frame's list by the raw delta, with no clamp
			// here.
			Vector3 pos2 = SelectFrame.ListBase.transform.localPosition;
			pos2.y += pos.y;
			SelectFrame.ListBase.transform.localPosition = pos2;
		}
		
	}
	
	
	void inputTouchUpEvent(Vector2 pos)
	{
		if (TapCheck() == false)
		{
			return;
		}
		
		// Releasing a horizontal drag snaps to a page through CheckNextMove. MoveType is reset
		// whatever the axis; cancel below behaves the same way.
		if(MoveType == MOVETYPE.H)
		{
			CheckNextMove();
		}
		
		MoveType = MOVETYPE.NONE;
	}
	
	void inputTouchCancelEvent(Vector2 pos)
	{
		if (TapCheck() == false)
		{
			return;
		}
		
		if(MoveType == MOVETYPE.H)
		{
			CheckNextMove();
		}
		
		MoveType = MOVETYPE.NONE;
	}
	
	void inputTouchFlickEvent(Vector2 pos)
	{
		if (TapCheck() == false)
		{
			return;
		}
		
		// A flick with no axis decided yet picks one by the same rule as the first move delta.
		if(MoveType == MOVETYPE.NONE)
		{
			float x = Mathf.Abs(pos.x);
			float y = Mathf.Abs(pos.y);
		
			if(x > y + GoeDynamicStatusManager.Instance.FlickCorrectionY)
			{
				MoveType = MOVETYPE.H;
			}
			else
			{
				MoveType = MOVETYPE.V;
			}
		}
		
		if(MoveType == MOVETYPE.H)
		{
			isFlick = true;
			// Pages to skip = |x| / FlickCoefficient, rounded, with a minimum of 1. A leftward
			// flick (negative x) goes to later pages.
			float flickRange = Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;// (どれくらいの幅の距離を判定するか
	        flickRange = Mathf.Round(flickRange); // 小数点が出るとバグるから、それの解消
			if(flickRange <= 0) // ０の時や、下限以下の時 スクロールしていないなものと判定され、スクロールしなくなる
			{
				flickRange = 1; // その場合、一つ飛ばす(０にして飛ばさないのもできるかも
			}
	
			if(pos.x < 0)
			{
				NowIndex += (int)flickRange;
			}
			else
			{
				NowIndex -= (int)flickRange;
			}

			// At either end, flickRange is reduced to the pages actually crossed, so the tween
			// still takes 0.3 s per page. For example, NowIndex 1 flicked 3 pages rightward
			// reaches -2, so the range becomes 1 and the page becomes 0.
			if(NowIndex < 0)
			{
				flickRange += NowIndex; // ０の時にかかったら、flickRangeも1個分減らす
				NowIndex = 0;
			}
			
			if(NowIndex >= MaxIndex)
			{
				// For example, NowIndex 3 of 5 pages flicked 3 pages leftward reaches 6. The range
				// becomes 4 - (6 - 3) = 1 and the page becomes 4.
				flickRange = (MaxIndex - 1) - (NowIndex - flickRange); // 移動前の位置から最後のページまでの数
				
				NowIndex = MaxIndex-1;
			}
			
			MoveOffset = NowIndex * XOffset*-1;

			tPotision.from = ListBase.transform.localPosition;
			// The tween and WaitListMove share the scaled duration, so the flags clear when the
			// tween ends.
			tPotision.duration = flickRange * 0.3f;
			tPotision.to = new Vector3(NowIndex * XOffset*-1,tPotision.from.y,tPotision.from.z);
			tPotision.Reset();
			tPotision.Play(true);
			isMove = true;
			StartCoroutine("WaitListMove",flickRange * 0.3f);
		}
		else
		{
			// Vertical flick: the selected frame glides by pos.y * EquipListFlickRatioY from its
			// current position, driven each frame by Update.
			if(SelectFrame != null)
			{
				isFlick = true;
				vMove = true;
				MovePos= SelectFrame.ListBase.transform.localPosition;
				MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
			}
		}
		
		// Cleared so that the next press decides the axis again.
		MoveType = MOVETYPE.NONE;
	}
	
	private void inputBackButtonEvent()
	{
		// The back input is forwarded to goeMixedBackButton when one is assigned.
		if(goeMixedBackButton != null)
		{
			goeMixedBackButton.InputBackButtonEvent();
		}
	}
	
	private void OnHorizontalBar (UIScrollBar sb)
	{
		if (TapCheck() == false)
		{
			return;
		}
		
		// Dragging the scrollbar jumps straight to a page without a tween, with NowIndex =
		// (int)(value / (1 / MaxIndex)). For example, 4 pages and value 0.6 give 0.6 / 0.25 = 2.4,
		// which becomes 2; value 1 gives 4, which is clamped to 3. isMove stays true until
		// WaitListMove ends 0.1 s later.
		isMove = true;
		float value = 0;
		
		if (horizontalScrollBar[GUIType] != null) value = horizontalScrollBar[GUIType].scrollValue;

		NowIndex = (int)(value / (1f / MaxIndex));

		if(NowIndex < 0)
		{
			NowIndex = 0;
		}
		
		if(NowIndex >= MaxIndex)
		{
			NowIndex = MaxIndex-1;
		}
		
		MoveOffset = NowIndex * XOffset*-1;

		if(ListBase != null)
		{
			Vector3 p = ListBase.transform.localPosition;
			p.x = MoveOffset;
			ListBase.transform.localPosition = p;
		}
		
		StartCoroutine("WaitListMove",0.1f);
	}

	public GoeMixedRouteTextData getMixedItemRouteTextAll(int itemid)
	{
		if(goeMixedRouteTextData == null)
		{
			return null;
		}

		// Returns whatever getMixedItemRouteTextID gives for the item with -1 as its second
		// argument, or null when there is no route data.
		return goeMixedRouteTextData.getMixedItemRouteTextID(itemid,-1);
	}
	



	public enum MixedTextID
	{
		/// <summary>
		/// Positions in textIDTable; TEXTID_MAX equals the table length of 45.
		/// </summary>
		TEXTID_BACK_BUTTON_TITLE_ITEM_GOUSEI = 0,
		TEXTID_RECIP,
		TEXTID_NEED_COIN,
		TEXTID_HAVE_COIN,
		TEXTID_GOUSEI_SURU_SOZAI,
		TEXTID_KANSEI_SURU_ITEM,
		TEXTID_GOUSEI,
		TEXTID_BACK_BUTTON_TITLE_ITEM_GOUSEI_CHECK,
		TEXTID_GET_ROUTE,
		TEXTID_GET_INFO,
		TEXTID_OK,
		TEXTID_EQUIP_OK,
		TEXTID_EQUIP_CANCEL,
		TEXTID_ERROR_NEED_COIN,
		TEXTID_ERROR_NEED_MATERIAL,
		TEXTID_TUTORIALS_TILE,
		TEXTID_TUTORIALS_INFO,
		TEXTID_D_OK,
		TEXTID_D_CANCEL,
		TEXTID_D_NONE,
		TEXTID_D_CHECK,
		TEXTID_D_RESULT_ITEM_DAISEIKOU_TITLE,
		TEXTID_D_KOUKA_SELECT_ERROR,
		TEXTID_D_CHECK_POPUP_WINDOW_TITLE,
		TEXTID_D_CHECK_POPUP_WINDOW_KOUKA,
		TEXTID_D_KOUKA_SELECT_TITLE,
		TEXTID_D_HATENA,
		TEXTID_D_OK2,
		TEXTID_D_CANCEL2,
		TEXTID_D_OK3,
		TEXTID_D_CANCEL3,
		TEXTID_D_TITLE2,
		TEXTID_DS_TITLE,
		TEXTID_DS_ITEM_USE,
		TEXTID_DS_LIST_TITLE,
		TEXTID_DS_LIST_NONE,
		TEXTID_DS_ITEM_USE_ERROR,
		TEXTID_DS_ODDS_UP,
		TEXTID_DS_ODDS_UP_VAULE,
		TEXTID_DS_USE_TITLE,
		TEXTID_DS_USE_VAULE,
		TEXTID_DS_USE_UP,
		TEXTID_DS_SELECT_LIST_TITLE,
		TEXTID_DS_SELECT_LIST_CANCEL,
		TEXTID_DS_USE_ERROR_STONE_NONE,
		
		TEXTID_MAX,
	};
	
	public int getTextID(MixedTextID textid)
	{
		// Maps an enum value to its text id, or -1 if the table is missing or the value falls
		// outside it. For example, TEXTID_BACK_BUTTON_TITLE_ITEM_GOUSEI_CHECK is 7 and yields
		// MIXED_TEXT_07.
		int id = (int)textid;
		
		if(textIDTable == null) return -1;
		if(id < 0 || id >= textIDTable.Length) return -1;
		
		return textIDTable[id];
	}
	
	public void setBackButtonTitleLabel(bool start, GoeBackButton back_button)
	{
		// start picks entry 0 for the list screen title; otherwise entry 7 is used for the
		// confirmation title. A missing table leaves the label unchanged.
		if(back_button == null)
		{
			return;
		}
		
		int textid = getTextID(MixedTextID.TEXTID_BACK_BUTTON_TITLE_ITEM_GOUSEI);
		
		if(!start)
		{
			textid = getTextID(MixedTextID.TEXTID_BACK_BUTTON_TITLE_ITEM_GOUSEI_CHECK);
		}
		
		if(textid < 0)
		{
			return;
		}
		
		back_button.SetTitleLabel(textid);
	}
	
	// ///////////////////////////////////////////////////
	// ゲーム本体のカテゴリーから、レシピで使うカテゴリーのチェック
		
	public bool isMixedRecipeItemCategory(int category)
	{
		// Delegates to the shared category check; CheckItem uses it as its category filter.
		if(GoeGenericFunction.Instance.RecipeCategoryCheck(category) == true) return true;
		
		return false;
	}
	
	public bool isMixedRecipeItemCategoryWeponeOther(int category_type)
	{
		// Covers 300-399 inclusive. getRecipeItemCategoryToBaseCategory subtracts 300 from these.
		if(category_type >= 300 && category_type <= 399) // Specified category recipe
		{
			return true;
		}
		
		return false;
	}
	
	// 姫アクセサリーに使われるカテゴリー範囲を調べる
	public bool isMixedRecipeItemCategoryPrincessAccse(int category_type)
	{
		// UP_GRADE_MATERIAL is excluded explicitly, so it never merges into the shared 401 page.
		if(category_type >= 400 && category_type <= 499 && category_type != (int)GoeConst.ItemRecipeCategory.UP_GRADE_MATERIAL) // Attribute category recipe
		{
			return true;
		}
		
		return false;
	}

	public bool isMixedRecipeItemCategoryTransWeapon(int category_type)
	{
		// Covers 510-599. The switch in getRecipeItemCategoryToBaseCategory has cases for 510-538.
		if(category_type >= 510 && category_type <= 599)
		{
			return true;
		}
		
		return false;
	}
	
	public bool isMixedRecipeItemCategoryStone(int category)
	{
		if(category != (int)GoeConst.ItemRecipeCategory.STONE_GROWTH_PRAM)
		{
			return false;
		}
		
		return true;
	}

	public bool isMixedRecipeItemCategoryStoneBook(int category)
	{
		if(category != (int)GoeConst.ItemRecipeCategory.STONE_GET_GROWTH_PRAM)
		{
			return false;
		}
		
		return true;
	}

	public bool isMixedRecipeItemCategoryUltimateMaterial(int category)
	{
		if(category != (int)GoeConst.ItemRecipeCategory.ULTIMATE_MATERIAL)
		{
			return false;
		}
		
		return true;
	}
	
	public bool isMixedRecipeItemCategoryUpGradeStone(int category)
	{
		if(category != (int)GoeConst.ItemRecipeCategory.UP_GRADE_MATERIAL)
		{
			return false;
		}
		
		return true;
	}
	
	public bool isMixedRecipeItemCategorySearchAssistance(int category)
	{
		if(category != (int)GoeConst.ItemRecipeCategory.WEPON_SEARCH_ASSISTANCE)
		{
			return false;
		}
		
		return true;
	}

	public bool isMixedMinusItemNumCategoryItem(int category)
	{
		// Returns false for the stone, ultimate material, upgrade, supporter upgrade stone and
		// supporter evolution categories, and true for everything else.
		if(	isMixedRecipeItemCategoryStone(category) ||
		   	isMixedRecipeItemCategoryUltimateMaterial(category) ||
			GoeGenericFunction.Instance.UpgradeCategoryCheck(category) ||
			GoeGenericFunction.Instance.SupporterUpgradeStoneCategoryCheck(category) ||
			GoeGenericFunction.Instance.SupporterEvolutionMaterialCategoryCheck(category)
		)
		{
			//false じゃないと判定できないアイテムのカテゴリー
			return false;
		}

		return true;
	}
	
	public bool isMixedMinusItemNumCategoryItemTable(int itemId)
	{
		// An item missing from itemdatas counts as true, the same as an ordinary category.
		if(GoeDataTableManager.Instance.ContainsId("itemdatas",itemId))
		{
			int cate = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",itemId,"category");
			
			if(!isMixedMinusItemNumCategoryItem(cate))
			{
				return false;
			}
		}
		
		return true;
	}
	

	public bool getMixsedRecipeZokuseiItem(int category)
	{
		// Upgrade material is rejected. A base category at or above NORMAL_CHARA_SWF is accepted
		// only when base + 200 is a member transmigration category, which reverses the -200
		// mapping below.
		int tempCategory = getRecipeItemCategoryToBaseCategory(category);
		
		if(tempCategory == (int)GoeConst.ItemRecipeCategory.UP_GRADE_MATERIAL)
		{
			return false;
		}
		
		if(tempCategory >= (int)GoeConst.ItemRecipeCategory.NORMAL_CHARA_SWF)
		{
			// 素材に素体はだめみたい
			
			if(!GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(tempCategory + 200))
			{
				return false;
			}
		}
		
		return true;
	}
	

	public int getRecipeItemCategoryToBaseCategory(int category)
	{
		// Branches are tried in order and the first match wins. 300-399 loses 300 (for example,
		// 312 becomes 12), princess accessories map to PRINCESS_COIN_WEAPON_MAIN, transmigration
		// categories lose 200, 600-689 and upgrade stones stay as they are, and 510-599 go through
		// the table below. A 510-599 category with no case keeps its value.
		int baseCategory = category;
		
		if(isMixedRecipeItemCategoryWeponeOther(category))
		{
			baseCategory = category - 300;
		}
		else if(isMixedRecipeItemCategoryPrincessAccse(category))
		{
			baseCategory = (int)GoeConst.ItemRecipeCategory.PRINCESS_COIN_WEAPON_MAIN;
		}
		else if(GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(category))
		{
			baseCategory = category - 200;
		}
		else if(category >= 600 && category <= 689)
		{
			//　上級職アップ用素材アイテムの処理
			baseCategory = category; // 必要ないかもしれないか　念のためつけとく
		}
		else if(isMixedRecipeItemCategoryUpGradeStone(category))
		{
			// 強化石
			baseCategory = category;
		}
		else if(isMixedRecipeItemCategoryTransWeapon(category))
		{
			// 変身武器
			switch(category)
			{
				// ６０１ 	ジュエリー刀 基本　カテゴリ
				// ６０２ 	竜神号 基本　カテゴリ
				// ６０３ 	レッサーカース 基本　カテゴリ
				// ６０４ 	ドミトリー 基本　カテゴリ
				// ６０５ 	タケミカヅチ 基本　カテゴリ
				// ６０６ 	ルディア 基本　カテゴリ
				// ６０７ 	ウキ 基本　カテゴリ
				// ６０８ 	クジニスソウル 基本　カテゴリ
				// ６０９ 	バッドポイズン 基本　カテゴリ
				// ６１０ 	ウリエル 基本　カテゴリ
				// ６１１ 	ビワの木 基本　カテゴリ
				// ６１２ 	エアハルト 基本　カテゴリ
				// ６１３ 	ツインソードストーカー 基本　カテゴリ
				// ６１４ 	エレクトリックボイド 基本　カテゴリ
				// ６１５ 	ポラリス 基本　カテゴリ
				
				// ６１６ 	フレイムランバージャック 基本　カテゴリ
				// ６１７ 	クリティカルチキン 基本　カテゴリ
				// ６１８ 	ブラッディワラスボ 基本　カテゴリ
				// ６１９ 	なんかいいやつ 基本　カテゴリ
				// ６２０ 	キリンジ 基本　カテゴリ
				// ６２１ 	ブラスト 基本　カテゴリ
				// ６２２ 	ストリダム 基本　カテゴリ
				case 510:
					baseCategory = 601;
					break;
				
				case 511:
					baseCategory = 602;
					break;
				
				case 512:
					baseCategory = 603;
					break;
				
				case 513:
					baseCategory = 604;
					break;
				
				case 514:
					baseCategory = 612;
					break;
				
				case 515:
					baseCategory = 605;
					break;
				
				case 516:
					baseCategory = 606;
					break;
				
				case 517:
					baseCategory = 610;
					break;
				
				case 518:
					baseCategory = 613;
					break;
				
				case 519:
					baseCategory = 608;
					break;
				
				case 520:
					baseCategory = 614;
					break;
				
				case 521:
					baseCategory = 609;
					break;
				
				case 522:
					baseCategory = 607;
					break;
				
				case 523:
					baseCategory = 611;
					break;
				
				case 524:
					baseCategory = 615;
					break;
				
				case 525:
					baseCategory = 616;
					break;
				
				case 526:
					baseCategory = 618;
					break;
				
				case 527:
					baseCategory = 619;
					break;
				
				case 528:
					baseCategory = 620;
					break;
				
				case 529:
					baseCategory = 617;
					break;
				
				case 530:
					baseCategory = 621;
					break;
				
				case 531:
					baseCategory = 622;
					break;
				
				// Cases 532-538 map to bases outside the 601-622 range listed above.
				case 532:
					baseCategory = 643;
					break;
				
				case 533:
					baseCategory = 644;
					break;
				
				case 534:
					baseCategory = 645;
					break;
				
				case 535:
					baseCategory = 646;
					break;
				
				case 536:
					baseCategory = 647;
					break;
				
				case 537:
					baseCategory = 651;
					break;
				
				case 538:
					baseCategory = 654;
					break;
			}
		}
		
		return baseCategory;
	}
	
	// ///////////////////////////////////////////////////

	public bool updateSelectMixedRecipeItemData(int recipe_item_id)
	{
		// Selection data lives in goeMixedItemDataUnion, which is null-checked here and in
		// getNeedCoin.
		if(goeMixedItemDataUnion == null)	return false;
		
		return goeMixedItemDataUnion.updateSelectMixedRecipeItemData(this,recipe_item_id);
	}

	public int getNeedCoin()
	{
		if(goeMixedItemDataUnion == null)	return 0;
			
		return goeMixedItemDataUnion.need_coin;
	}

	public void clearSelectMixedRecipeItemData()
	{
		// Discards any previous selection and links the new union back to this scene.
		goeMixedItemDataUnion = new GoeMixedItemDataUnion();
		goeMixedItemDataUnion.MixedScene = this;
	}

	//
	public void setRecipeCheckObject(bool sw)
	{
		// Shows or hides the confirmation root and always closes its sub-dialogs so none carries
		// over. Hiding also turns the check view's colliders off.
		if(mixedCheckObject == null)	return ;
		
		mixedCheckObject.SetActive(sw);
		
		if(goeMixedCheck != null)
		{
			// 合成確認画面に関わるやつ　互いの干渉を防ぐために入れている
			if(goeMixedCheck.MaterialSetDialog != null)	goeMixedCheck.MaterialSetDialog.SetActive(false);
			if(goeMixedCheck.EquipDialog != null)	goeMixedCheck.EquipDialog.SetActive(false);
			
			if(goeMixedCheck.goeMixedDialog != null)	goeMixedCheck.goeMixedDialog.setActive(false);
			if(goeMixedCheck.goeMixedCompUpItemList != null)	goeMixedCheck.goeMixedCompUpItemList.setActive(false);
		}
		
		if(!sw)
		{
			if(goeMixedCheck != null)
			{
				goeMixedCheck.SetAllCollider(false);
			}
		}
	}
	
	public void setRecipeCheckObjectTweenPosition(bool sidein)
	{
		// Slide-in sets the state to START_TWEEN_ACTIVE and tweens from
		// mixedCheckTweenPositionFrom (1512,0,0) to zero. The check view's colliders stay off
		// until startMixedCheckTweenPositionFinish, and the tutorial advances from step 0 to 1.
		// Slide-out reverses the tween and finishes in endMixedCheckTweenPositionFinish.
		if(mixedCheckTweenPosition != null)
		{
			if(sidein)
			{
				setMixedDispState(MixedDispState.MIXED_CHECK_START_TWEEN_ACTIVE);
				
				mixedCheckTweenPosition.from = mixedCheckTweenPositionFrom;
				mixedCheckTweenPosition.to = mixedCheckTweenPositionTo;
				
				// The tween calls the named method on this object when it finishes, so renaming
				// either finish method breaks the callback.
				mixedCheckTweenPosition.eventReceiver = gameObject;
				mixedCheckTweenPosition.callWhenFinished = "startMixedCheckTweenPositionFinish";
				
				setMixedCheckMask(sidein);
				
				if(goeMixedCheck != null)
				{
					goeMixedCheck.SetAllCollider(false);
				}
				
				setTutorialsAutoStepMove(0,1);
			}
			else
			{
				setMixedDispState(MixedDispState.MIXED_CHECK_END_TWEEN_ACTIVE);
				
				mixedCheckTweenPosition.from = mixedCheckTweenPositionTo;
				mixedCheckTweenPosition.to = mixedCheckTweenPositionFrom;
				
				mixedCheckTweenPosition.eventReceiver = gameObject;

				mixedCheckTweenPosition.callWhenFinished = "endMixedCheckTweenPositionFinish";
				
				// The list is rebuilt during slide-out unless the check view's TapBackButtonFlag
				// is set.
				bool redrawFlag = true;
				
				if(goeMixedCheck != null)
				{
					if(goeMixedCheck.TapBackButtonFlag)
					{
						redrawFlag = false;
					}
				}
				
				if(redrawFlag)
				{
					RecipeListFrameUpdate();
				}
				
				SetAllCollider(false);
				setMixedCheckMask(false);
			}
			
			// Reset before Play restarts the tween from its start point, even if it ran before.
			mixedCheckTweenPosition.enabled = true;
			mixedCheckTweenPosition.Reset();
			mixedCheckTweenPosition.Play(true);
		}
		
		// The back and help buttons slide with the view whether or not the main tween is assigned.
		setRecipeCheckObjectOtherButtonTweenPosition(sidein);
	}
	
	
	public void setRecipeCheckObjectOtherButtonTweenPosition(bool sidein)
	{
		setTweenPosition(mixedCheckBackButtonTweenPosition,sidein,mixedCheckTweenPositionFrom,mixedCheckTweenPositionTo);
		
		setTweenPosition(mixedCheckHelpButtonTweenPosition,sidein,mixedCheckTweenPositionFrom,mixedCheckTweenPositionTo);
	}
	
	/// <summary>
	/// sidein plays from → to; otherwise it plays to → from. Null tweens are skipped.
	/// </summary>
	private void setTweenPosition(TweenPosition tw_pos,bool sidein,Vector3 from,Vector3 to)
	{
		if(tw_pos == null)
		{
			return;
		}
		
		if(sidein)
		{
			tw_pos.from = from;
			tw_pos.to = to;
		}
		else
		{
			tw_pos.from = to;
			tw_pos.to = from;
		}
		
		tw_pos.enabled = true;
		tw_pos.Reset();
		tw_pos.Play(true);
	}
	
	public void startMixedCheckTweenPositionFinish()
	{
		// Input on the check view is enabled only once the slide-in has ended.
		setMixedDispState(MixedDispState.MIXED_CHECK_START_TWEEN_FINISH,true);
		
		if(goeMixedCheck != null)
		{
			goeMixedCheck.SetAllCollider(true);
		}
	}
	
	public void endMixedCheckTweenPositionFinish()
	{
		// Unlocks rotation if it was locked while the check view was open, and records the new
		// count so later exits do not unlock it again.
		if (OldLockScreenCount < GoeSceneManager.Instance.LockRotationCount)
		{
			GoeSceneManager.Instance.UnlockScreenRotation();
			OldLockScreenCount = GoeSceneManager.Instance.LockRotationCount;
		}

		// Hides the check root, re-enables the list colliders, and then switches to
		// END_TWEEN_FINISH, which TapCheck accepts.
		setRecipeCheckObject(false);
		
		SetAllCollider(true);
		setMixedDispState(MixedDispState.MIXED_CHECK_END_TWEEN_FINISH,true);
	}
	
	//
	// 最後の内部更新
	//
	
	private void RecipeListFrameUpdate()
	{
		// Rebuilds the list after returning from the check view. If the number of pages changed,
		// NowIndex steps back one page (not below 0) and the list is rebuilt a second time so it
		// lands on that page. For example, 5 pages at index 3 dropping to 4 pages gives index 2.
		int oldCount = 0;
		
		if(ItemList != null)
		{
			oldCount = ItemList.Count;
		}
		
		ChangeScreenRotationBase();
		
		bool AllUpdateSetIcon = true;
		
		if(ItemList != null)
		{
			int newCount = ItemList.Count;
			int newNowIndex = NowIndex;
			
			if(oldCount != newCount)
			{
				AllUpdateSetIcon = false;
				
				newNowIndex--;
				if(newNowIndex < 0)
				{
					newNowIndex = 0;
				}
			}
			
			if(newNowIndex >= newCount)
			{
				newNowIndex = newCount;
			}
			
			NowIndex = newNowIndex;
			
			if(ScriptList != null)
			{
				// The current frame becomes SelectFrame and its icon colliders are re-enabled.
				if(NowIndex >= 0 && NowIndex < ScriptList.Count)
				{
					SelectFrame = ScriptList[NowIndex];
					if(SelectFrame != null)
					{
						SelectFrame.goeMixedScene = this;
						SelectFrame.SetItemIconColliderBase(true,false);
					}
				}
			}
		}
		
		if(!AllUpdateSetIcon)
		{
			ChangeScreenRotationBase();
		}
	}
	
	//
	//
	
	public void setMixedCheckMask(bool _state)
	{
		if(goeMixedCheck == null) return ;
		
		goeMixedCheck.UpdateSecondMask (_state);
	}
	
	public void setRecipeCheckActive(bool sw)
	{
		setRecipeCheckActive(sw,0,false);
	}
	
	public void setRecipeCheckActive(bool sw,int select_item_icon_id,bool isBackWorldMap)
	{
		// Opening activates the root before the broadcast and the slide-in, then sets the check
		// title. It clears the check view's material collider list before handing over the
		// selected id, the union data and the return flag.
		if(sw)
		{
			setRecipeCheckObject(true);
			BroadcastMessage( "ChangeScreenRotationStretch", null , SendMessageOptions.DontRequireReceiver );
			setRecipeCheckObjectTweenPosition(true);
			setBackButtonTitleLabel(false,BackButtonScr2);
			
			if(goeMixedCheck == null)
			{
				return;
			}
			
			if(goeMixedItemDataUnion == null)
			{
				return;
			}
			
			GoeMixedCheckParamater.GoeMixedCheckParam mixedCheckParam = new GoeMixedCheckParamater.GoeMixedCheckParam();
			
			if(mixedCheckParam != null)
			{
				mixedCheckParam.select_item_id = select_item_icon_id;
				mixedCheckParam.unionData = goeMixedItemDataUnion;
				mixedCheckParam.isBackWorldMap = isBackWorldMap;
				
				if(goeMixedCheck.MaterialIconColliderList != null)
				{
					goeMixedCheck.MaterialIconColliderList.Clear();
				}

				goeMixedCheck.SetMixedScene(mixedCheckParam);
			}
		}
		else
		{
			// Closing only starts the slide-out; the root is hidden later in
			// endMixedCheckTweenPositionFinish.
			setRecipeCheckObjectTweenPosition(false);
		}
	}
	
	public GoeInventoryInfo getPlayerInventoryInfo(int itemid)
	{
		// Ids at or below 0 give null without asking the inventory.
		if(itemid <= 0)
		{
			return null;
		}
		
		return GoeUserStatusManager.Instance.GetItemInfo(itemid);
	}

	public int getPlayerHaveMaterialNum(int itemid)
	{
		if(itemid <= 0)
		{
			return 0;
		}
		
		GoeInventoryInfo info = getPlayerInventoryInfo(itemid);
		
		// In the tutorial, a missing item still reports TutorialPlusMaterialNum + 1, which is 3 by
		// default. Owned counts are padded by TutorialPlusMaterialNum, so 1 owned reports 3.
		if(info == null)
		{
			if(getTutorialsFlag())
			{
				int ret = TutorialPlusMaterialNum + 1;
				
				return ret;
			}
			
			return 0;
		}
		
		int itemNum = info.itemNum;
		
		if(getTutorialsFlag())
		{
			itemNum += TutorialPlusMaterialNum;
		}
		
		return itemNum;
	}
	
	// ///////////////////////////////////////////////////
	// StartCoroutine GameObjectが非アクティブになってると動かない対策用の関数
	// GameObject.SetActive使ってActiveを解除する時は、自分でStopCoroutineしてください　引数時間が絡むしよく分からなくなるので
	
	void MixedSceneStartCoroutine(string func)
	{
		MixedSceneStartCoroutine(func,-1f);
	}
	
	void MixedSceneStartCoroutine(string func, float time)
	{
		// Unity cannot start a coroutine on an inactive object, so this checks first and skips
		// silently. A time of 0 or below starts the coroutine without an argument.
		if(gameObject.active) // 非アクティブになってたらなにもせずに終わる
		{
			if(time <= 0f)
			{
				StartCoroutine(func);
			}
			else
			{
				StartCoroutine(func,time);
			}
		}
	}
	
	/// /////////////////////////////////////////////////////////////////////////
	/// チュートリアル時　通常プレイ時のアイテム数を増やす処理
	/// /////////////////////////////////////////////////////////////////////////
	
	public bool getTutorialsFlag()
	{
		// Without a tutorial component, the scene is never in the tutorial.
		if(goeMixedTutorials == null)
		{
			return false;
		}
		
		bool flag = goeMixedTutorials.isMixedTutorials();
		
		return flag;
	}
	
	public void setTutorialsAutoStepMove(int old,int next)
	{
		if(goeMixedTutorials == null)
		{
			return;
		}
		
		goeMixedTutorials.AutoStepMove(old,next);
	}
	
	// ////////////////////////////////////////////////
	
	[System.Serializable]
	public enum MixedDispState
	{
		/// <summary>
		/// Phases of the scene. isDispStateRecipeListInputActive and
		/// isDispStateMixedCheckInputActive decide which of these phases accept taps.
		/// </summary>
		NONE,
		
		MIXED_RECIPE_LIST,
		

		MIXED_RECIPE_LIST_HELP_START,
		MIXED_RECIPE_LIST_HELP_CLOSE,

		MIXED_RECIPE_LIST_BUTTON_START,
		MIXED_RECIPE_LIST_BUTTON_CLOSE,
		
		MIXED_CHECK_START_TWEEN_ACTIVE,
		MIXED_CHECK_START_TWEEN_FINISH,
		MIXED_CHECK_END_TWEEN_ACTIVE,
		MIXED_CHECK_END_TWEEN_FINISH,
		
		MiXED_CHECK_HELP_START,
		MiXED_CHECK_HELP_CLOSE,
		
		MiXED_CHECK_ROUTE_WINDOW_ACTIVE,
		MiXED_CHECK_ROUTE_WINDOW_FINISH,
		
		MiXED_CHECK_ERROR_POPUP_WINDOW_ACTIVE,
		MiXED_CHECK_ERROR_POPUP_WINDOW_FINISH,
		
		MiXED_CHECK_FINAL_POPUP_WINDOW_ACTIVE,
		MiXED_CHECK_FINAL_POPUP_WINDOW_FINISH,
		
		MiXED_CHECK_COMP_UP_ITEM_LIST_WINDOW_ACTIVE,
		MiXED_CHECK_COMP_UP_ITEM_LIST_WINDOW_FINISH,
		
		MiXED_CHECK_EXEC,
		
		MIXED_CHECK_DAISEIKOU_CANCEL_FINISH,
	};

	public void setMixedDispState(MixedDispState state)
	{
		setMixedDispState(state,false);
	}

	public void setMixedDispState(MixedDispState state,bool back_state)
	{
		// The back button receives whether the state really changed, plus back_state, even when
		// the same state is set again.
		bool back_state_flag = setMixedDispStateBase(state);
		
		if(goeMixedBackButton != null)
		{
			goeMixedBackButton.setMixedDispBackState(back_state_flag,state,back_state);
		}
	}
	
	public void setMixedBackButtonState(GoeMixedBackButton.State state)
	{
		if(goeMixedBackButton != null)
		{
			goeMixedBackButton.setState(state);
		}
	}
	
	// /////////////////////////////////////////////////////////
		
	public bool setMixedDispStateBase(MixedDispState state)
	{
		// Returns false and leaves dispState unchanged when it already equals state.
		if(dispState == state)
		{
			return false;
		}
		
		dispState = state;
		
		return true;
	}
	
	public bool isDispStateRecipeListInputActive()
	{
		// List input is allowed on the plain list and after the list help, the list button or the
		// check slide-out have closed.
		switch(dispState)
		{
			case MixedDispState.MIXED_RECIPE_LIST:
				
			case MixedDispState.MIXED_RECIPE_LIST_HELP_CLOSE:
			
			case MixedDispState.MIXED_RECIPE_LIST_BUTTON_CLOSE:
			
			case MixedDispState.MIXED_CHECK_END_TWEEN_FINISH:
				return true;
			
			default:
				return false;
		}
	}
	
	public bool isDispStateMixedCheckInputActive()
	{
		// Check view input is allowed once the slide-in or any of its popups has finished.
		switch(dispState)
		{
			case MixedDispState.MiXED_CHECK_HELP_CLOSE:
			
			case MixedDispState.MiXED_CHECK_ROUTE_WINDOW_FINISH:
			
			case MixedDispState.MiXED_CHECK_ERROR_POPUP_WINDOW_FINISH:
			
			case MixedDispState.MiXED_CHECK_FINAL_POPUP_WINDOW_FINISH:
			
			case MixedDispState.MiXED_CHECK_COMP_UP_ITEM_LIST_WINDOW_FINISH:
			
			case MixedDispState.MIXED_CHECK_DAISEIKOU_CANCEL_FINISH:

			case MixedDispState.MIXED_CHECK_START_TWEEN_FINISH:
				return true;
				
			default:
				return false;
		}
	}
	
	
	// ////////////////////////////////////////////////
	
	public void StartWaitTapAction(float _time)
	{
		// Each call starts its own timer, so with overlapping calls the earliest timer to expire
		// clears the flag.
		WaitTapAction = true;
		StartCoroutine(StartWaitTapActionFunction(_time));
	}
	
	IEnumerator StartWaitTapActionFunction(float _time)
	{
		yield return new WaitForSeconds(_time);
		
		WaitTapAction = false;
	}
	
	// ////////////////////////////////////////////////
	
	private void updateTapInfo()
	{
		// Called from SceneTap when a press is accepted.
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
	}
	
	public bool isTapTimeAndPosCheck()
	{
		// With the default settings, a check 0.1 s after the press with the pointer 8 pixels away
		// passes, while 0.3 s or 25 pixels fails.
		if(Time.time - pressTime < tapApprovalTime
		&& Vector3.Distance(pressPosition,Input.mousePosition) < tapApprovalDistance)
		{
			return true;
		}
		
		return false;
	}
	
	// ////////////////////////////////////////////////
	
	private void createHelpButtonAll()
	{
		// Creates up to four help buttons from one prefab: the list button always, and the check,
		// daiseikou and compUp buttons only when those views exist. Only the first receives
		// goeUtilCollider. The second and third place their colliders in the owning view's
		// boxColliderList at a fixed index, only if that slot is empty, so a collider already
		// assigned there is kept. The fourth is handed straight to the compUp list.
		UtilFunc.HelpButtonParam help_button_param1 = new UtilFunc.HelpButtonParam();
		if(help_button_param1 != null)
		{
			help_button_param1.help_button_prefab = helpButtonPrefab;
			help_button_param1.help_button_parent_trans = helpButtonParent;
			help_button_param1.helpid = HelpID;
			help_button_param1.goe_util_collider = goeUtilCollider;
			help_button_param1.tcb = TapHelpButton;
			help_button_param1.ccb = CloseHelpButton;
			
			UtilFunc.InstantiateHelpButton(help_button_param1);
		}
		
		if(goeMixedCheck != null)
		{
			UtilFunc.HelpButtonParam help_button_param2 = new UtilFunc.HelpButtonParam();
			
			if(help_button_param2 != null)
			{
				help_button_param2.help_button_prefab = helpButtonPrefab;
				help_button_param2.help_button_parent_trans = helpButtonParent2;
				help_button_param2.helpid = HelpID2;
				help_button_param2.tcb = TapHelpButton2;
				help_button_param2.ccb = CloseHelpButton2;
				
				help_button_param2 = UtilFunc.InstantiateHelpButton(help_button_param2);
				
				if(help_button_param2 != null)
				{
					GoeUtilCollider goeUtilColliderTemp = goeMixedCheck.goeUtilCollider;
					
					if(goeUtilColliderTemp != null)
					{
						BoxCollider[] boxColliderListTemp = goeUtilColliderTemp.boxColliderList;
						
						if(boxColliderListTemp != null)
						{
							// The index must lie inside the list before that slot is read.
							if(boxColliderListTemp.Length > 0 && boxColliderListTemp.Length > goeMixedCheckHelpButtonBoxIndex)
							{
								// 以下の判定は念のためやっています
								if(boxColliderListTemp[goeMixedCheckHelpButtonBoxIndex] == null)
								{
									if(help_button_param2.out_goe_help_button != null && help_button_param2.out_goe_help_button.bCollider != null)
									{
										boxColliderListTemp[goeMixedCheckHelpButtonBoxIndex] = help_button_param2.out_goe_help_button.bCollider;
									}
								}
							}
						}
					}
				}
			}
		}
		
		GoeMixedCheckDaiseikouWindow daiseikouWindow = getDaiseikouWindow();
		
		if(daiseikouWindow != null)
		{
			UtilFunc.HelpButtonParam help_button_param3 = new UtilFunc.HelpButtonParam();
			
			if(help_button_param3 != null)
			{
				help_button_param3.help_button_prefab = helpButtonPrefab;
				help_button_param3.help_button_parent_trans = helpButtonParent3;
				help_button_param3.helpid = HelpID3;
				help_button_param3.tcb = TapHelpButton3;
				help_button_param3.ccb = CloseHelpButton3;
				
				help_button_param3 = UtilFunc.InstantiateHelpButton(help_button_param3);
				
				if(help_button_param3 != null)
				{
					GoeUtilCollider goeUtilColliderTemp = daiseikouWindow.goeUtilCollider;
					
					if(goeUtilColliderTemp != null)
					{
						BoxCollider[] boxColliderListTemp = goeUtilColliderTemp.boxColliderList;
						
						if(boxColliderListTemp != null)
						{
							if(boxColliderListTemp.Length > 0 && boxColliderListTemp.Length > goeMixedCheckDaiseikouHelpButtonBoxIndex)
							{
								// 以下の判定は念のためやっています
								if(boxColliderListTemp[goeMixedCheckDaiseikouHelpButtonBoxIndex] == null)
								{
									if(help_button_param3.out_goe_help_button != null && help_button_param3.out_goe_help_button.bCollider != null)
									{
										boxColliderListTemp[goeMixedCheckDaiseikouHelpButtonBoxIndex] = help_button_param3.out_goe_help_button.bCollider;
									}
								}
							}
						}
					}
				}
			}
		}
		
		GoeMixedCompUpItemList compUpItemList = getCompUpItemList();
		
		if(compUpItemList != null)
		{
			UtilFunc.HelpButtonParam help_button_param4 = new UtilFunc.HelpButtonParam();
			
			if(help_button_param4 != null)
			{
				help_button_param4.help_button_prefab = helpButtonPrefab;
				help_button_param4.help_button_parent_trans = helpButtonParent4;
				help_button_param4.helpid = HelpID4;
				help_button_param4.tcb = TapHelpButton4;
				help_button_param4.ccb = CloseHelpButton4;
				
				help_button_param4 = UtilFunc.InstantiateHelpButton(help_button_param4);
				
				if(help_button_param4 != null)
				{
					if(help_button_param4.out_goe_help_button != null && help_button_param4.out_goe_help_button.bCollider != null)
					{
						compUpItemList.HelpButtonBox = help_button_param4.out_goe_help_button.bCollider;
					}
				}
			}
		}
	}
	
	//
	
	public void UpdateMixedFrameIcon()
	{
		// Refreshes all icons of the current page's frame only, found through ListObject, which is
		// built in step with ScriptList.
		if(ItemList != null && ItemList.Count != 0)
		{
			if(ListObject.Count > NowIndex)
			{
				GameObject go = ListObject[NowIndex];
				if(go != null)
				{
					GoeMixedFrame mixedFrame = go.GetComponent<GoeMixedFrame>();
					if(mixedFrame != null)
					{
						mixedFrame.AllUpdateIcon();
					}
				}
			}
		}
	}
}
