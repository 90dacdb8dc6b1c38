/*
 * Runs a step-by-step item upgrade screen. The player first picks a base (master) item from
 * inventory grids, one horizontally paged page per category, then picks material items whose
 * refining values fill the base item's gauge, then confirms through sliding dialogs.
 * progressStatus holds the current step, and updateProgressing switches which touch panel, list,
 * arrows and step highlights are live, while Update mirrors the touch-panel indices into the
 * scroll bars every frame. selectedItemIcon and selectedSozaiItemTable are the shared selection
 * state that UpdateGUI, GetCurentGageSum, GetCurentGoldToUseSum and RequestUpgradeData all read to
 * work out gauge and gold. The later steps are chained through iTween onComplete callbacks and
 * network callbacks, and isWaiting and isProcessingUpgrade block the back button while they run.
 * Most widgets exist twice, with index 0 for the horizontal layout and index 1 for the vertical
 * one, though the confirmation and result dialogs only write index 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Scene component driven through the BriterenSceneBase overrides SceneInit, SceneRelease and
/// ChangeScreenRotation, plus button and icon handlers exposed as public methods.
/// </summary>
public class GoeUpGradeScene : BriterenSceneBase {
	/// <summary>
	/// Step values for the screen. updateProgressing treats SelectMasterItem and SelectSozai as the
	/// two selection steps, and any other value, None included, as the commit/result phase, which
	/// masks the screen and disables both lists.
	/// </summary>
	public enum UpgradeStatus{
		SelectMasterItem = 0
		, SelectSozai
		, CheckRareItemDialog
		, CommitUpgradeDialog
		, ServerFinishDialogLevelUp
		, ServerFinishDialogNoLevelUP
		, UpgradeSucess
		, None
	}
	
	/// <summary>
	/// Read by Update, the back-button handler, TapBackButton and onCompleteShowDialog to decide
	/// what the next input or finished animation should do, so it must be changed only through
	/// updateProgressing to keep visuals in sync.
	/// </summary>
	public UpgradeStatus progressStatus;

	/// <summary>
	/// Items at or above this level are sorted after all others by CompareMaster, refused as a base
	/// in GoToNextStep, and the value itself is passed as the argument of the max-rank popup.
	/// </summary>
	public static int MaxUpgradeLevel = 5;

	public GoeBackButton	backBtn;
	public UIAnchor			backBtnAnchor;
	public UISprite			maskSprite;
	public GameObject itemListClippingPanel;
	public UIPanel itemListParentClippingPanel;
	/// <summary>
	/// ShowAllByScreenDirection makes element 0 visible on horizontal screens and element 1
	/// otherwise.
	/// </summary>
	public GameObject[] viewRoot = new GameObject[2];
	public GameObject[] masterItemPanelListParent = new GameObject[2];
	public GameObject[] sozaiItemPanelListParent = new GameObject[2];
	public GameObject masterItemRef;
	public GameObject sozaiItemRef;
	public GameObject ZokuseiPlatePrefab;

	/// <summary>
	/// Only element 0 of each array is used in this class; ShowAllByScreenDirection repositions
	/// that single panel for either orientation instead of switching to element 1.
	/// </summary>
	public GoeTouchPanel[] masterTouchPanelList = new GoeTouchPanel[2];
	public GoeTouchPanel[] sozaiTouchPanelList = new GoeTouchPanel[2];

	/*
		databaseId: フィルター番号
	*/
	public static int[] CantUpgradeCategoryIDArr = new int[]{
		 -1	//全カテゴリー
		,0	//烙印
		,94,95,96
		,100,101,102,103,104,105,106,107,108,109,110,111,112,113,114,115,116
		,197
		,198
	};

	public GoeRangeSpecification Range;
	/// <summary>
	/// Container that ShowDialogAnimation slides horizontally in steps of 1200 units to bring the
	/// rare-item, commit and finished dialogs into place; GoToNextStep activates it and
	/// RestartUpgrade and ShowQuickEquipDialog deactivate it.
	/// </summary>
	public GameObject confirmDialogParent;
	public GameObject confirmRareItemDialog;
	public GameObject confirmUpgradeFinishedDialog;
	public GameObject confirmQuickEquipDialog;

	public UIPanel confirmRareItemDialogPanel;
	public UIPanel confirmUpgradeFinishedDialogPanel;
	public UILabel confirm_RareItemCheckLabel;

	public UIPanel confirmUseSozaiDialogPanel;
	/// <summary>
	/// Material-count dialog. InitConfirmUseSozaiDialog fills it, and ConfirmUseSozai reads the
	/// chosen count back from its itemNumToUse label.
	/// </summary>
	public GoeUpgradeConfirmUseSozai confirmUseSozaiScript;

	/// <summary>
	/// ShowItemStar enables the first N sprites of both arrays at once, so both layouts always show
	/// the same star count.
	/// </summary>
	public UISprite[] Step3_ItemStar_Array_H;
	public UISprite[] Step3_ItemStar_Array_V;

	/// <summary>
	/// Enabled in RequestUpgradeData once the gold check passes, and disabled again whenever
	/// updateProgressing enters one of the selection steps.
	/// </summary>
	public BoxCollider afterCommitObstacle;

	//アップグレード結果表示用オブジェクト
	public UISlicedSprite[] step1Background = new UISlicedSprite[2];
	public UISlicedSprite[] step2Background = new UISlicedSprite[2];
	public UISlicedSprite[] step3Background = new UISlicedSprite[2];
	public UISlicedSprite[] step2Arrow = new UISlicedSprite[2];
	public UISlicedSprite[] step3Arrow = new UISlicedSprite[2];

	/// <summary>
	/// Left/right category arrows, one pair per orientation; ShowArrowBtn hides or shows both
	/// orientations, while ShowArrowBtnByMasterItemPanelPos only touches the pair for the current
	/// one.
	/// </summary>
	public GameObject[] ArrroButtonL = new GameObject[2];
	public GameObject[] ArrroButtonR = new GameObject[2];

	/// <summary>
	/// sliderBarX pages between categories and gets one step per category; scrollBarY shows the
	/// vertical page position inside a category or the material list.
	/// </summary>
	public UISlider[] sliderBarX = new UISlider[2];
	public UIScrollBar[] scrollBarY = new UIScrollBar[2];
	public GameObject[] ScrollbarXPager = new GameObject[2];

	/// <summary>
	/// Side-panel summary of the selected base item, recomputed by UpdateGUI after every selection
	/// change.
	/// </summary>
	public UILabel[] Step3_Label_CurrentGold = new UILabel[2];
	public UILabel[] Step3_Label_ItemName = new UILabel[2];
	public UILabel[] Step3_Label_GagePt = new UILabel[2];
	public UILabel[] Step3_Label_ItemGageMax = new UILabel[2];
	public UILabel[] Step3_Label_ItemNextLevel = new UILabel[2];
	public UILabel[] Step3_Label_UseGold = new UILabel[2];

	public UISlider[] Step3_Slider_Gage = new UISlider[2];
	public UISlider[] Step3_Slider_Gage_BeforeUpgrade = new UISlider[2];
	/// <summary>
	/// Shown only during the commit/result phase, and only for the current orientation, through
	/// ShowBtnObstacle(true).
	/// </summary>
	public GameObject[] Step3_ListBtnObstacle = new GameObject[2];

	/// <summary>
	/// Contents of the commit dialog; UpdateGUI fills them and the success tweens animate the gauge
	/// and cost labels.
	/// </summary>
	public UILabel[] Step5_Label_CostGold = new UILabel[2];
	public UILabel[] Step5_Label_ItemName = new UILabel[2];
	public UILabel[] Step5_Label_GageBefore = new UILabel[2];
	public UILabel[] Step5_Label_GageAfter = new UILabel[2];
	public UISlider[] Step5_Slider_Gage = new UISlider[2];
	public UISlider[] Step5_Slider_Gage_BeforeUpgrade = new UISlider[2];
	public GoeItemIconGUI[] Step5_ItemIcon = new GoeItemIconGUI[2];

	/// <summary>
	/// Before/after stats of the upgraded item; the after values differ only when the selected
	/// materials fill the gauge completely.
	/// </summary>
	public UILabel[] Step7_Label_ItemNamel = new UILabel[2];
	public UILabel[] Step7_Label_ItemAttackOld = new UILabel[2];
	public UILabel[] Step7_Label_ItemAttackNew = new UILabel[2];
	public UILabel[] Step7_Label_ItemExpOld = new UILabel[2];
	public UILabel[] Step7_Label_ItemExpNew = new UILabel[2];
	public UILabel[] Step7_Label_ItemExpMaxOld = new UILabel[2];
	public UILabel[] Step7_Label_ItemExpMaxNew = new UILabel[2];
	public GoeItemIconGUI[] Step7_ItemIcon = new GoeItemIconGUI[2];

	/// <summary>
	/// Preview of the item at level + 1 used by the quick-equip dialog after a level-up; UpdateGUI
	/// chooses by category which of the text, power label and the two icons are enabled.
	/// </summary>
	public UISprite QuickEquip_upgradeWeaponIcon;
	public UISprite QuickEquip_upgradeHeartIcon;
	public UILabel QuickEquip_upgradeItemPower;
	public UILabel QuickEquip_upgradeExp;
	public UILabel QuickEquip_upgradePrincessText;
	public UILabel QuickEquip_UpgradeItemName;
	public GoeItemIconGUI QuickEquip_ItemIcon;

	private int selectItemID = -1;
	private int selectItemListIndex = -1;
	private int selectItemCategory = -1;
	/// <summary>
	/// Sprite names swapped by updateProgressing: each call first sets every step to the deactive
	/// names, then marks only the current step as active.
	/// </summary>
	private string ActiveStepBgSprite = "fr_sh_bg";
	private string DeactiveStepBgSprite = "fr_eq_panel01";
	private string ActiveStepArrowSprite = "bt_arrow03_b";
	private string DeactiveStepArrowSprite = "bt_arrow03_a";

	/// <summary>
	/// x is the distance between category pages: CreateMasterItemPanelList shifts every category's
	/// grid by categoryInterval.x times its index in categoryMasterList, and the category plates
	/// use the same spacing.
	/// </summary>
	public Vector3 categoryInterval = new Vector3(515f, 330f, 0.0f);//上下
	public Vector3 itemInterval = new Vector3(129f, -110f, 0f);
	public Vector3 itemPosAdust = new Vector3(3f, -30f, 0f);
	/// <summary>
	/// itemColumnNumber and onePageRowNumber together give the items per scroll page (4 × 2 = 8 by
	/// default); itemRowNumber only feeds the centring offset of the grid.
	/// </summary>
	public int itemColumnNumber = 4;
	public int itemRowNumber = 3;
	public int onePageRowNumber = 2;	//pagingされる一行数

	/// <summary>
	/// Maps each category id to the list of master panels built for it. InitItemInfoList adds one
	/// empty list per category, and CreateMasterItemPanelList appends the panels.
	/// </summary>
	private Hashtable CategoryMasterPanelListData = new Hashtable();
	/// <summary>
	/// Inventory entries whose category is not in CantUpgradeCategoryIDArr, appended by
	/// InitItemInfoList and sorted by CompareMaster before panels are built; the material list is
	/// rebuilt from the inventory each time CreateSozaiItemPanelList runs.
	/// </summary>
	private List<GoeInventoryInfo> masterItemInfoList = new List<GoeInventoryInfo>();
	private List<GoeInventoryInfo> sozaiItemInfoList = new List<GoeInventoryInfo>();
	private List<GameObject> masterItemPanelList = new List<GameObject>();
	private List<GameObject> sozaiItemPanelList = new List<GameObject>();
	/// <summary>
	/// Category ids sorted ascending; the position of a category here is the negated currentIndexX
	/// of the master touch panel, so index 2 corresponds to currentIndexX -2.
	/// </summary>
	private ArrayList categoryMasterList = new ArrayList();//int category id

	/// <summary>
	/// Set by ShowStpe6 when the gauge reaches its maximum. After the success dialog it chooses the
	/// quick-equip dialog over a plain restart, and RestUpgradeUI uses it to grey out the levelled
	/// icon before clearing it.
	/// </summary>
	private bool upgradeLevelUp = false;
	/// <summary>
	/// True from the moment ShowNextStep reaches the confirmation dialogs until a reverse slide
	/// returns to SelectSozai or the UI resets; while true, the back button slides back to the
	/// material step.
	/// </summary>
	private bool isConfirmDialogShowed = false;
	/// <summary>
	/// Becomes true only when the show tween of the material dialog has finished, and false as soon
	/// as either direction of the tween starts; EnableMask keeps the mask on while it is true.
	/// </summary>
	private bool isUseSozaiDialogShowed = false;

	/// <summary>
	/// isWaiting covers tweens and network waits; isProcessingUpgrade stays true from a passing
	/// gold check until the result fails or RestUpgradeUI runs. Both make the back button do
	/// nothing, and the second also makes RequestUpgradeData return immediately.
	/// </summary>
	private bool isWaiting = false;
	private bool isProcessingUpgrade = false;

	private long costCoin;								//合成のコイン

	/// <summary>
	/// Base item the player has chosen; null means none, and most calculations return zero or blank
	/// labels in that case.
	/// </summary>
	private GoeUpgradeItemIcon selectedItemIcon;		//選択された合成ベースアイテム
	/// <summary>
	/// Selected material icons keyed by their GameObject name. The name contains the panel's list
	/// index, so each panel has its own key; the Hashtable iterates keys in no fixed order, which
	/// the sums here do not depend on.
	/// </summary>
	private Hashtable selectedSozaiItemTable = new Hashtable();		//選択された素材アイテム
	/// <summary>
	/// Icon whose count the material dialog is editing; set before the dialog opens and reset to
	/// null by both ways of closing it.
	/// </summary>
	private GoeUpgradeItemIcon selectedItemIconForSozai;	//選択された素材アイテム

	/// <summary>
	/// Kept false while a list is being rebuilt; Update, ChangeMasterItemListScrollBar and
	/// OnSliderChange return early until the matching flag is true again.
	/// </summary>
	private bool initMasterItemListFlag = false;
	private bool initSozaiItemListFlag = false;

	/// <summary>
	/// Animation values captured by UpdateGUI when materials are selected: currGage is the gauge
	/// before upgrading, nextGage the target clamped to maxGage, costGold the gold to spend, and
	/// costGoldAnim counts down from it during the success tween.
	/// </summary>
	public float currentGageAnim;
	public int maxGage;
	public int nextGage;
	public int currGage;
	public long currentGold;
	public int costGoldAnim;
	public int costGold;

	/// <summary>
	/// AfterConfirmUseSozaiDialog advances to the confirmation step only when this is true and the
	/// gauge is already full.
	/// </summary>
	private bool isConfirmUseSozaiAction;	//戻るボタン押下かどうかのチェック、使用素材画面：okボタン　=true, cnaserボタン =false;
	
	private Hashtable Step5_Itween_ht;

	/// <summary>
	/// Gives both touch panels the UI camera before Start runs; initUpgrade assigns it again on
	/// every SceneInit.
	/// </summary>
	private void Awake()
	{
		masterTouchPanelList[0].uiCamera = GoeSceneManager.Instance.UICamera;
		sozaiTouchPanelList[0].uiCamera = GoeSceneManager.Instance.UICamera;
	}
	
	// Use this for initialization
	void Start () 
	{
		// The coroutine waits until the end of the frame before it reads categoryMasterList to
		// position the master list.
		StartCoroutine(InitItemListPos());
		//初期化処理は画面表示後、
	}

    /// <summary>
    /// Enables the first starNum sprites of each array and disables the rest. For example, rank 2
    /// gives ShowItemStar(3) and shows three stars, 0 hides every star, and a value larger than the
    /// array shows all of them.
    /// </summary>
    private void ShowItemStar(int starNum)
    {
        for (int i = 0; i < Step3_ItemStar_Array_H.Length; i++)
        {
            if (i < starNum)
            {
                Step3_ItemStar_Array_H[i].enabled = true;
            }
            else
            {
                Step3_ItemStar_Array_H[i].enabled = false;
            }
        }
        for (int i = 0; i < Step3_ItemStar_Array_V.Length; i++)
        {
            if (i < starNum)
            {
                Step3_ItemStar_Array_V[i].enabled = true;
            }
            else
            {
                Step3_ItemStar_Array_V[i].enabled = false;
            }
        }
    }
	
	/// <summary>
	/// Subscribing in OnEnable and unsubscribing in OnDisable keeps the hardware back button wired
	/// only while this component is active.
	/// </summary>
	void OnEnable(){
		BriterenInputManager.inputBackButtonEvent += this.inputBackButtonEvent; 
	}
	void OnDisable(){
		BriterenInputManager.inputBackButtonEvent -= this.inputBackButtonEvent;
	}
	/// <summary>
	/// Ignores the key while a popup, scene move, tween, network wait or upgrade is in progress.
	/// Otherwise it closes the topmost layer first: the confirmation dialogs, then the material
	/// dialog, and only then the screen itself.
	/// </summary>
	void inputBackButtonEvent(){
		if(GoePopUpManager.Instance.CheckDrawPopUp()){
			return;
		}
		if(SceneMove){
			return;
		}
		if(isWaiting){
			return;
		}
		if(isProcessingUpgrade){
			return;
		}


		if(isConfirmDialogShowed){
			//Step4では戻るボタンはない
			//Step5に戻る
			ReturnStep5ToStep2();
		}else if(isUseSozaiDialogShowed){
			//使用素材ダイアログを解除、戻る
			HiddenDialogUseSozai();
		}else{
			//画面を抜ける。
			TapBackButton();
		}
	}

	//Scene
	public override void SceneInit(){
		// isWaiting is raised around the synchronous setup. StartCoroutine runs StartDrawScene up
		// to its first yield before this method goes on, so the flag is cleared again right after.
		isUseSozaiDialogShowed = false;
		isProcessingUpgrade = false;
		isWaiting = true;
		// isUseSozaiDialogShowed was just cleared, so EnableMask really turns the mask off here
		// instead of keeping it on for a stale dialog.
		EnableMask(false);
		backBtn.SetTitleLabel(2017000);
		// ShowAllByScreenDirection ends by re-running updateProgressing with whatever status is
		// current; initUpgrade then sets the status to SelectMasterItem.
		ShowAllByScreenDirection();
		this.initUpgrade();

		StartCoroutine(StartDrawScene());

		isWaiting = false;

	}
	/// <summary>
	/// The mask is forced on while the material dialog is open, whatever the flag says. The
	/// collider follows the sprite so that a hidden mask never swallows taps.
	/// </summary>
	private void EnableMask(bool activeFlag){
		if(isUseSozaiDialogShowed){
			maskSprite.enabled = true;
		}else{
			maskSprite.enabled = activeFlag;
		}
		maskSprite.GetComponent<Collider>().enabled = maskSprite.enabled;
	}

	/// <summary>
	/// Draws the scene through the base class, waits a short time, then fades in over the
	/// configured fade time.
	/// </summary>
	public IEnumerator StartDrawScene(){
		DrawAddScene();
		yield return new WaitForSeconds(0.01f);

		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}
	
	/// <summary>
	/// Parks the scene far below the screen and hides both layout roots.
	/// </summary>
	public void EraseScene(){
		transform.localPosition = new Vector3(0.0f, -10000, 0.0f);
		SetPanelVisible(viewRoot[0],false);
		SetPanelVisible(viewRoot[1],false);
	}
	/// <summary>
	/// isWaiting stays true until FinSaveUserTutorial is called, and that callback clears it for
	/// any error code. The tutorial lock is set to NONE at once, without waiting for the save.
	/// </summary>
	private void FinDrawTutorials(){
		isWaiting = true;
		CallBack.NetWorkCallBack	callback = new CallBack.NetWorkCallBack(this.FinSaveUserTutorial);
		GalreBexVariable.Instance.SaveUserTutorial(callback);

		GoeDynamicStatusManager.Instance.LockTutorialsType = GoeDynamicStatusManager.LOCK_TUTORIALS_TYPE.NONE;
	}
	private void FinSaveUserTutorial(GalreBex.ErrorCode eCode){
		if( eCode == GalreBex.ErrorCode.s_OK ){
		}
		isWaiting = false;
	}

	public GoeUpgradeItemIcon GetselectedItemIcon()
	{
		return selectedItemIcon;
	}

	/// <summary>
	/// Runs every frame. Example in the master step for a category with 10 panels: rowNum = 9/8 = 1
	/// and vRowNum = 2, so barSize is 0.5 and scrollValue is |currentIndexY| / 1. With 8 panels,
	/// rowNum is 0, so the bar fills the track and stays at 0.
	/// </summary>
	void Update() 
	{
		UISlider hSliderBar = sliderBarX[0];
		UIScrollBar vSliderBar = scrollBarY[0];
		if(!IsHorizontal()){
			hSliderBar = sliderBarX[1];
			vSliderBar = scrollBarY[1];
		}
		if(progressStatus == UpgradeStatus.SelectMasterItem)
		{
			if(!initMasterItemListFlag){
				return;
			}
			//master item選択

			if(categoryMasterList.Count > 0){
				hSliderBar.gameObject.SetActiveRecursively(true);
				vSliderBar.gameObject.SetActiveRecursively(true);

				// currentIndexX holds the negated category index, so 0, -1, -2 select the first,
				// second and third entries of categoryMasterList.
				int CategoryIndex = masterTouchPanelList[0].currentIndexX * -1;
				int category = (int)(categoryMasterList[CategoryIndex]);
				
				List<GameObject> objs = this.CategoryMasterPanelListData[category] as List<GameObject>;
				
				int categoryCount = categoryMasterList.Count;
				int rowNum = (objs.Count-1)/(itemColumnNumber*onePageRowNumber) ;
				int vRowNum = (objs.Count-1)/(itemColumnNumber*onePageRowNumber) + 1;
				// Only one page (vRowNum 1) makes the bar full size; the ternary guard keeps the
				// division from ever being by zero.
				if(vRowNum - 1 <=0 ){
					vSliderBar.barSize = 1.0f;
				}else{
					vSliderBar.barSize = 1.0f / (vRowNum <= 0 ? 1 : vRowNum);
				}
				if(rowNum <=0){
					vSliderBar.scrollValue = 0.0f;
				}else{
					vSliderBar.scrollValue = 1.0f * Mathf.Abs(masterTouchPanelList[0].currentIndexY) / rowNum;
				}
			}else{
				hSliderBar.gameObject.SetActiveRecursively(false);
				vSliderBar.gameObject.SetActiveRecursively(false);
			}


		}
		else if(progressStatus == UpgradeStatus.SelectSozai)
		{
			if(!initSozaiItemListFlag){
				return;
			}
			//only sozai item list selected
			if(sozaiItemPanelList.Count > 0){
				// The material list pages only vertically, so the horizontal category slider is
				// hidden in this step.
				hSliderBar.gameObject.SetActiveRecursively(false);
				vSliderBar.gameObject.SetActiveRecursively(true);
				
				// rowNum here counts pages including the first: 9 panels give (8/8) + 1 = 2, so
				// scrollValue is |currentIndexY| / 1.
				int rowNum = (sozaiItemPanelList.Count-1)/(itemColumnNumber*onePageRowNumber)+1 ;
				if(rowNum - 1 <= 0){
					vSliderBar.scrollValue = 0.0f;
				}else{
					vSliderBar.scrollValue = 1.0f * Mathf.Abs(sozaiTouchPanelList[0].currentIndexY) / (rowNum - 1);
				}
			}else{
				//空っぽ
				hSliderBar.gameObject.SetActiveRecursively(false);
				vSliderBar.gameObject.SetActiveRecursively(false);
			}
		}else{
			// Every status other than the two selection steps hides both bars.
			hSliderBar.gameObject.SetActiveRecursively(false);
			vSliderBar.gameObject.SetActiveRecursively(false);
		}
	}


	/*
		Step 1
	*/
	private void initUpgrade()
	{
		// The dialog container stays inactive until GoToNextStep turns it on.
		confirmDialogParent.SetActiveRecursively(false);

		// A snapshot of gold shown in both layouts; RestUpgradeUI re-reads it after an upgrade,
		// and updateStep5GoldValue animates the label in between.
		currentGold = GoeUserStatusManager.Instance.GetGold();
		Step3_Label_CurrentGold[0].text = "" + currentGold;
		Step3_Label_CurrentGold[1].text = "" + currentGold;

		masterTouchPanelList[0].uiCamera = GoeSceneManager.Instance.UICamera;
		sozaiTouchPanelList[0].uiCamera = GoeSceneManager.Instance.UICamera;

		ShowItemStar(0);
		// Order matters: InitItemInfoList must create the category keys and categoryMasterList
		// before CreateMasterItemPanelList fills them, and updateProgressing then computes touch
		// ranges from the built panels.
		this.InitItemInfoList();
		this.CreateMasterItemPanelList();
			updateProgressing(UpgradeStatus.SelectMasterItem);
	}

	/// <summary>
	/// Opens the master list on the category of the equipped weapon. If that category is not in the
	/// list, the first category is used.
	/// </summary>
	IEnumerator InitItemListPos()
	{
		yield return new WaitForEndOfFrame();
		GoeCharacterInfo CharaInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		int type = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", CharaInfo.weaponItemId, "category");
		// GetCategoryIndex returns -1 for an unknown category, and Mathf.Max turns that into 0.
		int categoryIndex = Mathf.Max(this.GetCategoryIndex(ref this.categoryMasterList, type), 0);

		masterTouchPanelList[0].currentIndexX = categoryIndex * -1;
		// currentIndexX holds the negated index, while UpdateArrowBtnVisible takes the index
		// itself.
		this.UpdateArrowBtnVisible(categoryMasterList.Count, categoryIndex);
		
		// The slider value is the category index over the last index; for example, index 2 of 5
		// categories gives 2 / 4 = 0.5.
		sliderBarX[0].sliderValue = categoryIndex / (float)(categoryMasterList.Count - 1);
		sliderBarX[1].sliderValue = categoryIndex / (float)(categoryMasterList.Count - 1);
	}

	/// <summary>
	/// Resets all step highlights, then applies the visibility rules of the new status. Because it
	/// also moves and enables the touch panels, ShowAllByScreenDirection calls it again after every
	/// orientation change.
	/// </summary>
	private void updateProgressing(UpgradeStatus currStatus)
	{
		progressStatus = currStatus;
		//背景
		step1Background[0].spriteName = DeactiveStepBgSprite;
		step2Background[0].spriteName = DeactiveStepBgSprite;
		step3Background[0].spriteName = DeactiveStepBgSprite;
		step1Background[1].spriteName = DeactiveStepBgSprite;
		step2Background[1].spriteName = DeactiveStepBgSprite;
		step3Background[1].spriteName = DeactiveStepBgSprite;
		//矢印
		step2Arrow[0].spriteName = DeactiveStepArrowSprite;
		step3Arrow[0].spriteName = DeactiveStepArrowSprite;
		step2Arrow[1].spriteName = DeactiveStepArrowSprite;
		step3Arrow[1].spriteName = DeactiveStepArrowSprite;

		if(progressStatus == UpgradeStatus.SelectMasterItem)
		{
			EnableMask(false);
			afterCommitObstacle.enabled = false;
			// The touch range depends on the category currently on screen, so it is recomputed on
			// every return to the master step.
			this.InitMasterItemTouchPanelRange();
			ShowArrowBtn(true);

			sozaiItemPanelListParent[0].SetActiveRecursively(false);
			sozaiTouchPanelList[0].gameObject.SetActiveRecursively(false);
			masterTouchPanelList[0].gameObject.SetActiveRecursively(true);
			masterItemPanelListParent[0].SetActiveRecursively(true);
			
			ShowBtnObstacle(false);
		
			masterTouchPanelList[0].enabled = true;
			sozaiTouchPanelList[0].enabled = false;

			step1Background[0].spriteName = ActiveStepBgSprite;
			step1Background[1].spriteName = ActiveStepBgSprite;

			//slider & ボタンで　表示非表示制御
			sozaiTouchPanelList[0].transform.parent.localPosition = new Vector3(0.0f, 0.0f, 150.0f);
			
			GoeTouchPanel sPanel = masterTouchPanelList[0].GetComponent<GoeTouchPanel>();
			int CategoryIndex = sPanel.currentIndexX * -1;
			// ShowArrowBtn(true) just revealed both arrows; this call hides the one that would
			// page past either end of the category list.
			this.UpdateArrowBtnVisible(categoryMasterList.Count, CategoryIndex);
		}
		else if(progressStatus == UpgradeStatus.SelectSozai)
		{
			EnableMask(false);
			afterCommitObstacle.enabled = false;
			this.InitSozaiItemTouchPanelRange();

			ShowArrowBtn(false);
			sozaiItemPanelListParent[0].SetActiveRecursively(true);
			sozaiTouchPanelList[0].gameObject.SetActiveRecursively(true);
			masterTouchPanelList[0].gameObject.SetActiveRecursively(false);
			masterItemPanelListParent[0].SetActiveRecursively(false);
			
			ShowBtnObstacle(false);
		
			masterTouchPanelList[0].enabled = false;
			sozaiTouchPanelList[0].enabled = true;
			
			sozaiTouchPanelList[0].transform.parent.localPosition = new Vector3(0.0f, 0.0f, 150.0f);

			step2Background[0].spriteName = ActiveStepBgSprite;
			step2Background[1].spriteName = ActiveStepBgSprite;
			step2Arrow[0].spriteName = ActiveStepArrowSprite;
			step2Arrow[1].spriteName = ActiveStepArrowSprite;
		}
		else
		{
			// This branch covers every non-selection status: it masks the screen, disables both
			// lists and shows the button obstacle.
			EnableMask(true);

			sozaiTouchPanelList[0].gameObject.SetActiveRecursively(false);
			masterTouchPanelList[0].gameObject.SetActiveRecursively(false);
			
			ShowBtnObstacle(true);
			
			ShowArrowBtn(false);
			
			sozaiTouchPanelList[0].transform.parent.localPosition = new Vector3(0.0f, 0.0f, -150.0f);
			
			step3Background[0].spriteName = ActiveStepBgSprite;
			step3Background[1].spriteName = ActiveStepBgSprite;
			step3Arrow[0].spriteName = ActiveStepArrowSprite;
			step3Arrow[1].spriteName = ActiveStepArrowSprite;
		}
	}
	
	private void ClearSozaiSelected()
	{
	}
	
	/// <summary>
	/// The horizontal range spans all category pages. With 4 categories, moveRangeMin.x is
	/// moveInterval.x × (1 - 4), three intervals to the left, which matches currentIndexX going
	/// down to -3. An empty category gives (-1)/8 = 0 in C# integer division, so no vertical range.
	/// </summary>
	private void InitMasterItemTouchPanelRange()
	{
		if(categoryMasterList.Count==0){
			return;
		}
			GoeTouchPanel sPanel = masterTouchPanelList[0].GetComponent<GoeTouchPanel>();
			
			int CategoryIndex = sPanel.currentIndexX * -1;
			int panelIndexY01 = sPanel.currentIndexY;
			int category = (int)(categoryMasterList[CategoryIndex]);

			List<GameObject> objs = this.CategoryMasterPanelListData[category] as List<GameObject>;
			
			int categoryCount = categoryMasterList.Count;
			// Extra pages beyond the first: 20 panels give 19/8 = 2, so the list can scroll two
			// intervals down.
			int rowNum = (objs.Count-1)/(itemColumnNumber*onePageRowNumber) ;
			
			sPanel.moveRangeMin = new Vector2(sPanel.moveInterval.x*(-categoryCount+1), 0.0f);
			sPanel.moveRangeMax = new Vector2(0.0f, rowNum*sPanel.moveInterval.y);
	}
	/// <summary>
	/// Sets the vertical bar and range for the material list. The touch panel is restricted to
	/// vertical movement, because materials have no category pages.
	/// </summary>
	private void InitSozaiItemTouchPanelRange()
	{
		// Pages including the first. An empty list gives (-1)/8 + 1 = 1, so the bar is full size
		// and moveRangeMax.y is 0.
		int rowNum = (sozaiItemPanelList.Count-1)/(itemColumnNumber*onePageRowNumber)+1 ;
		
		UIScrollBar vSliderBar = scrollBarY[0];
		if(!IsHorizontal()){
			vSliderBar = scrollBarY[1];
		}
		
		vSliderBar.barSize = 1.0f / rowNum;
		vSliderBar.scrollValue = 0.0f;

		GoeTouchPanel sPanel = sozaiTouchPanelList[0].GetComponent<GoeTouchPanel>();
		
		//クリッピングの対応
		sPanel.moveRangeMin = new Vector2(0.0f, 0.0f);
		sPanel.moveRangeMax = new Vector2(0.0f, sPanel.moveInterval.y*(rowNum-1));
		sPanel.moveDirection = new Vector2(0f, 1f);
	}
	
	/// <summary>
	/// When shown, only the obstacle of the current orientation is active; hiding always clears
	/// both.
	/// </summary>
	private void ShowBtnObstacle(bool showFlag){
		if(showFlag){
			bool isHorizontal = IsHorizontal();
			Step3_ListBtnObstacle[0].SetActiveRecursively(isHorizontal);
			Step3_ListBtnObstacle[1].SetActiveRecursively(!isHorizontal);
		}else{
			Step3_ListBtnObstacle[1].SetActiveRecursively(false);
			Step3_ListBtnObstacle[0].SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Showing only reveals the pair for the current orientation; UpdateArrowBtnVisible afterwards
	/// hides the arrow that points past an end.
	/// </summary>
	private void ShowArrowBtn(bool showFlag)
	{
		if(showFlag){
			bool isHorizontal = IsHorizontal();
			
			ArrroButtonL[0].SetActiveRecursively(isHorizontal);
			ArrroButtonR[0].SetActiveRecursively(isHorizontal);
			ArrroButtonL[1].SetActiveRecursively(!isHorizontal);
			ArrroButtonR[1].SetActiveRecursively(!isHorizontal);
		}else{
			ArrroButtonL[0].SetActiveRecursively(false);
			ArrroButtonR[0].SetActiveRecursively(false);
			ArrroButtonL[1].SetActiveRecursively(false);
			ArrroButtonR[1].SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// left hides the left arrow (first category), right hides the right arrow (last category),
	/// leftRight hides both, center keeps both, and none hides both without first showing them.
	/// </summary>
	private void ShowArrowBtnByMasterItemPanelPos(MasterItemPanelPosStatus posStatus)
	{
		int index = IsHorizontal() ? 0 : 1;
		if(posStatus == MasterItemPanelPosStatus.none){
			ArrroButtonL[index].SetActiveRecursively(false);
			ArrroButtonR[index].SetActiveRecursively(false);
		}else{
			ArrroButtonL[index].SetActiveRecursively(true);
			ArrroButtonR[index].SetActiveRecursively(true);
			if(posStatus == MasterItemPanelPosStatus.left || posStatus == MasterItemPanelPosStatus.leftRight){
				ArrroButtonL[index].SetActiveRecursively(false);
			}
			if(posStatus == MasterItemPanelPosStatus.right || posStatus == MasterItemPanelPosStatus.leftRight){
				ArrroButtonR[index].SetActiveRecursively(false);
			}
		}
	}
	public enum MasterItemPanelPosStatus{
		left = 0
		, right
		, leftRight
		, center
		, none
	}

	/// <summary>
	/// Example with 3 categories: index 0 gives left, so only the right arrow remains; index 2
	/// gives right, so only the left arrow remains; index 1 shows both. A single category hides
	/// both arrows.
	/// </summary>
	private void UpdateArrowBtnVisible(int listCount, int currentIndex)
	{
		if(listCount == 0){
			this.ShowArrowBtnByMasterItemPanelPos(MasterItemPanelPosStatus.none);
		}else if(listCount == 1){
			this.ShowArrowBtnByMasterItemPanelPos(MasterItemPanelPosStatus.leftRight);
		}else if(currentIndex == 0){
			this.ShowArrowBtnByMasterItemPanelPos(MasterItemPanelPosStatus.left);
		}else if(currentIndex == listCount - 1){
			this.ShowArrowBtnByMasterItemPanelPos(MasterItemPanelPosStatus.right);
		}else{
			this.ShowArrowBtnByMasterItemPanelPos(MasterItemPanelPosStatus.center);
		}
	}
	
    /// <summary>
    /// Nothing to release here, so completion is reported to the scene manager immediately.
    /// </summary>
    public override void SceneRelease()
	{
		GoeSceneManager.Instance.FinSceneRelease();
	}
	
	/// <summary>
	/// Re-lays out the views first, then lets both touch panels adapt to the new rotation.
	/// </summary>
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		this.ShowAllByScreenDirection();
		
		masterTouchPanelList[0].ChangeScreenRotation();
		sozaiTouchPanelList[0].ChangeScreenRotation();
	}

	//SceneEvent
	private void InitItemInfoList()
	{
		// The Queue serves as an insertion-ordered set of categories; Contains is a linear scan.
		Queue itemCategoryQue = new Queue ();
		foreach(KeyValuePair<int, GoeInventoryInfo> kValues in GoeUserStatusManager.Instance.InventoryInfoDict)
		{
			int category = GetCategoryID(kValues.Value.itemId);
			bool isCantUpgradeFlag = false;
			// GetCategoryID returns -1 when the table lookup fails, and -1 is in the excluded
			// array, so items the table cannot categorize are dropped from the list.
			for(int i = 0; i < CantUpgradeCategoryIDArr.Length; i++){
				if(category == CantUpgradeCategoryIDArr[i]){
					isCantUpgradeFlag = true;
					break;
				}
			}
			if(isCantUpgradeFlag)
			{
				//したレベルアップできないので、　リストにも表示しない。
				continue;
			}else{
				this.masterItemInfoList.Add(kValues.Value);
				if(!itemCategoryQue.Contains(category)){
					itemCategoryQue.Enqueue(category);
				}
			}
		}
		//category lista
		this.categoryMasterList.Clear();
		foreach(object item in itemCategoryQue){
			this.categoryMasterList.Add((int)item);
			this.CategoryMasterPanelListData.Add((int)item, new List<GameObject>());
		}

		// Sorting after the dictionary is filled is enough, because the dictionary is keyed by
		// category id, not by index.
		this.categoryMasterList.Sort();
	}
	/// <summary>
	/// Linear search that returns the first position of categoryID, or -1 when it is absent.
	/// </summary>
	private int GetCategoryIndex(ref ArrayList categoryList, int categoryID)
	{
		for(int i=0; i<categoryList.Count; i++)
		{
			if((int)categoryList[i] == categoryID)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Any exception from the table lookup is turned into category -1.
	/// </summary>
	private int GetCategoryID(int itemID)
	{
		try{
			int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemID, "category");
			return category;
		}catch(System.Exception){
			return -1;
		}
	}

	//素材のソート用
	private static int CompareSozai(GoeInventoryInfo a, GoeInventoryInfo b)
		{
			// Orders ascending by the sort column and treats ties as equal; List.Sort is not
			// stable, so the order of tied items is not fixed.
			int sort1 = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", a.itemId, "sort");
			int sort2 = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", b.itemId, "sort");
			if(sort1 < sort2)
			{
				return -1;
			}
			if(sort1 > sort2)
			{
				return 1;
			}
			return 0;
		}

	/// <summary>
	/// Items at or above MaxUpgradeLevel go after every item below it, and each group is ordered by
	/// the sort column. For example, a at level 5 against b at level 2 returns 1, so a comes after
	/// b.
	/// </summary>
	private static int CompareMaster(GoeInventoryInfo a, GoeInventoryInfo b)
		{
			//Level MAX判定
			int sort1 = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", a.itemId, "sort");
			int sort2 = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", b.itemId, "sort");

			// Both branches fall back to the same sort comparison; the max-level test only decides
			// the case where exactly one of the two items is at the cap.
			if(a.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel || b.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel){
				//itemLevelの判定
				if(a.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel && b.itemLevel < GoeUpGradeScene.MaxUpgradeLevel){
					return 1;
				}
				if(a.itemLevel < GoeUpGradeScene.MaxUpgradeLevel && b.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel){
					return -1;
				}
				if(sort1 < sort2)
				{
					return -1;
				}
				if(sort1 > sort2)
				{
					return 1;
				}
				return 0;
			}
			//sort順判定
			if(sort1 < sort2)
			{
				return -1;
			}
			if(sort1 > sort2)
			{
				return 1;
			}
			return 0;
		}
	
	/// <summary>
	/// Builds one panel per master item entry, placed on its category's page, then sets up the
	/// sliders, arrows and, when unlocked, the category plates.
	/// </summary>
	private void CreateMasterItemPanelList()
	{
		bool isOpenFlag = false;
		// The rank check both enables the category plates and shifts the grids of categories below
		// 94 down by 65 units to make room for them.
		if(GoeGenericFunction.Instance.CheckOpenRank6())
		{
			isOpenFlag = true;
		}
		masterItemInfoList.Sort(CompareMaster);
		GoeTableData itemData = GoeDataTableManager.Instance.GetTableData("itemdatas");

		initMasterItemListFlag = false;
		for(int i=0;i<masterItemInfoList.Count;i++ )
		{
			int itemId = masterItemInfoList[i].itemId;
			int level = masterItemInfoList[i].itemLevel;
			int itemNum = masterItemInfoList[i].itemNum;
			int category 	= itemData.GetIntFromId(itemId, "category");
			if(category == 0)
			{
				continue;
			}
			int rank 	= itemData.GetIntFromId(itemId, "rank");
			int sort 	= itemData.GetIntFromId(itemId, "sort");
			// Items of rank 2 or higher are passed to the icon as god items; the material list
			// uses the same rule.
			bool isGodItemFlag = (rank >= 2) ? true : false;

			int cIndex = GetCategoryIndex(ref this.categoryMasterList, category);
			List<GameObject> panelParent = (List<GameObject>)(this.CategoryMasterPanelListData[category]);
			
			GameObject itemPanel = Instantiate(masterItemRef, Vector3.zero, Quaternion.identity) as GameObject;
			itemPanel.transform.parent = masterItemPanelListParent[0].transform;
			itemPanel.transform.localScale = Vector3.one;
			itemPanel.transform.localRotation = Quaternion.identity;
			itemPanel.transform.localPosition = Vector3.zero + this.itemInterval*i;
			masterItemPanelList.Add(itemPanel);
			
			panelParent.Add(itemPanel);
			// The position index counts within the category, not across the whole list. Example
			// with defaults, cIndex 1 and index 5: adustX 1, adustY 1; x = 515 + 129 - 193.5 + 3 =
			// 453.5 and y = -110 + 110 - 30 = -30.
			int index = panelParent.Count - 1;
			int adustX = index % itemColumnNumber;
			int adustY = index/itemColumnNumber;
			Vector3 posAdust = new Vector3(categoryInterval.x, 0.0f, 0.0f)*cIndex 
							+ new Vector3(itemInterval.x * adustX, itemInterval.y * adustY, 0.0f) 
							+ new Vector3(-(itemInterval.x * (itemColumnNumber - 1)) / 2.0f, -(itemInterval.y * (itemRowNumber - 1)) / 2.0f, 0.0f)//中央揃え
							+ this.itemPosAdust;
			//ゾクせカテゴリ
			if(isOpenFlag && category < 94){
				// Same rule as the plates created below: the plates at y 110 are only created for
				// categories below 94.
				posAdust.y -= 65;
			}
			itemPanel.transform.localPosition = posAdust;
			// The name encodes category, indices, item id and sort value, which makes each panel's
			// name unique within this build.
			itemPanel.name = "upgrade_" + category+"_"+cIndex+"_"+index+"_"+adustX+"_"+adustY+"_"+itemId+"_Sort_"+sort;
			GoeUpgradeItemIcon iconGUI = itemPanel.GetComponent<GoeUpgradeItemIcon>();
			iconGUI.InitIcons(itemId, level, false, true, index, category, isGodItemFlag , masterItemInfoList[i], false);
			iconGUI.messgeReceiver = gameObject;
			iconGUI.TouchPanel = masterTouchPanelList[0];
			iconGUI.SetNoMasterGrey();
		}

		// One slider step per category, so dragging snaps from page to page.
		sliderBarX[0].numberOfSteps = this.categoryMasterList.Count;
		sliderBarX[1].numberOfSteps = this.categoryMasterList.Count;

		// Arrows start as if the first category were shown; InitItemListPos then moves the list to
		// the equipped weapon's category.
		this.UpdateArrowBtnVisible(categoryMasterList.Count, 0);

		initMasterItemListFlag = true;
		masterTouchPanelList[0].InitRangeCheck();

		//ゾクセイ表示
		if(isOpenFlag){
			// One plate per qualifying category, at x = categoryInterval.x × its index, so it sits
			// on that category's page.
			for(int i = 0; i< this.categoryMasterList.Count; i++){
				if((int)categoryMasterList[i] >= 94){
					continue;
				}
				GameObject obj = GameObject.Instantiate(this.ZokuseiPlatePrefab);
				obj.transform.parent = masterItemPanelListParent[0].transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = new Vector3(this.categoryInterval.x*i, 110f, -10.0f);
				GoeZokuseiPlate plate = obj.GetComponent<GoeZokuseiPlate>();
				plate.SetZokusei((int)categoryMasterList[i]);
			}
		}
	}
	
	//List作成
	private void CreateSozaiItemPanelList()
	{
		// Rebuilt each time the material step is entered: old panels are destroyed and previous
		// material choices are forgotten.
		initSozaiItemListFlag = false;
		for(int i=0;i<sozaiItemPanelList.Count;i++)
		{
			Destroy(sozaiItemPanelList[i]);
		}
		sozaiItemPanelList.Clear();
		selectedSozaiItemTable.Clear();
		// The base item's category decides which inventory items qualify as materials.
		int category = this.selectedItemIcon.GetItemCategory();

		GoeTableData itemData = GoeDataTableManager.Instance.GetTableData("itemdatas");

		this.sozaiItemInfoList.Clear();
		foreach(KeyValuePair<int, GoeInventoryInfo> kValues in GoeUserStatusManager.Instance.InventoryInfoDict)
		{
			int itemId = kValues.Value.itemId;
			int level = kValues.Value.itemLevel;
			int itemNum = kValues.Value.itemNum;
			int c 	= itemData.GetIntFromId(itemId, "category");
			int rank 	= itemData.GetIntFromId(itemId, "rank");
			bool isGodItemFlag = (rank >= 2) ? true : false;
			// Materials must share the base category, be that category + 100, or be category 100.
			// Below category 100 one copy must be kept: with base category 5, owning one
			// category-5 item excludes it, while one category-105 item qualifies.
			if(c == category || c == (category+100) || c == 100){
				int count = 1;
				if(c >= 100){
					count = 0;
				}
				if(itemNum > count){
					this.sozaiItemInfoList.Add(kValues.Value);
				}
			}
		}
		
		int totalCount = 0;
		// Materials are shown in ascending sort-column order.
		sozaiItemInfoList.Sort(CompareSozai);
		for(int i=0;i<sozaiItemInfoList.Count;i++)
		{
			int itemId = sozaiItemInfoList[i].itemId;
			int level = sozaiItemInfoList[i].itemLevel;
			int itemNum = sozaiItemInfoList[i].itemNum;
			int c 	= itemData.GetIntFromId(itemId, "category");
			int rank 	= itemData.GetIntFromId(itemId, "rank");
			int sort 	= itemData.GetIntFromId(itemId, "sort");
			bool isGodItemFlag = (rank >= 2) ? true : false;
			int count = 1;
			if(c >= 100){
				count = 0;
			}
				if(itemNum > count){
				GameObject itemPanel = Instantiate(sozaiItemRef, Vector3.zero, Quaternion.identity) as GameObject;
				itemPanel.transform.parent = sozaiItemPanelListParent[0].transform;
				itemPanel.transform.localScale = Vector3.one;
				itemPanel.transform.localRotation = Quaternion.identity;
				itemPanel.transform.localPosition = Vector3.zero;
				sozaiItemPanelList.Add(itemPanel);
				
				int index = sozaiItemPanelList.Count - 1;
				int adustX = index % itemColumnNumber;
				int adustY = index / itemColumnNumber;
				// Same centring formula as the master list with no category offset; index 5 lands
				// at x = 129 - 193.5 + 3 = -61.5 and y = -30.
				itemPanel.transform.localPosition = new Vector3(this.categoryInterval.x, 0.0f, 0.0f) * 0
								+ new Vector3(itemInterval.x * adustX, itemInterval.y * adustY, 0.0f) 
								+ new Vector3(-(itemInterval.x * (itemColumnNumber - 1)) / 2.0f, -(itemInterval.y * (itemRowNumber - 1)) / 2.0f, 0.0f)//中央揃え
								+ itemPosAdust;
				itemPanel.name = "upgrade_" + c + "_" +index + "_"+itemId+"_"+adustX+""+adustY+"_sort_"+sort;
				GoeUpgradeItemIcon iconGUI = itemPanel.GetComponent<GoeUpgradeItemIcon>();
				iconGUI.InitIcons(itemId, level, false, false, index, c, isGodItemFlag, sozaiItemInfoList[i], true);
				iconGUI.messgeReceiver = gameObject;

				iconGUI.TouchPanel = sozaiTouchPanelList[0];
				
				//select item
				int selectedId = selectedItemIcon.GetItemID();
				// Spare copies of the base item itself are marked with the point sprite; they
				// count double in the gauge and cost no gold.
				if(itemId == selectedId){
					iconGUI.SetPointSprite();
				}
				totalCount++;
			}
		}
		initSozaiItemListFlag = true;
		sozaiTouchPanelList[0].InitRangeCheck();
	}
	
	/*
	 *	ハードウエアボタンの戻るボタンを押した時の処理
	 *  左ボタンが押された時にも移動する。
	 */
	public void TapBackButton()
	{
		// Only the master step leaves the scene; from any other step back returns to the master
		// step, which also drops the chosen materials.
		if(progressStatus == UpgradeStatus.SelectMasterItem){
			this.HoldCurrentUIStatus(false);
			StartCoroutine(this.ChangeScene());
		}else{
			this.ReturnToSelectMasterItem();
		}
	}

	//Sceneの切り替えを行う。
	private IEnumerator ChangeScene()
	{
		// The scene is removed only after the fade to black has finished.
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		GoeSceneManager.Instance.RemoveScene();	//画面の削除
	}

	public void RestoreUIStatus(){
		this.HoldCurrentUIStatus(true);
	}

	/// <summary>
	/// Only the rare-item dialog panel is toggled: off before leaving the scene and back on through
	/// RestoreUIStatus.
	/// </summary>
	public void HoldCurrentUIStatus(bool visibleFlag){
		//確認のポップアップレイヤー維持のため。
		confirmRareItemDialogPanel.enabled = visibleFlag;
	}
	/*
	 * ScreenDirectionの切り替えによるViewの切り替え
	 */
	private void ShowAllByScreenDirection()
	{
		// The clipping panel and both touch panels get the same offset per orientation, so the
		// clip window and the touch area stay over the list.
		this.transform.localPosition = new Vector3(1512, 0.0f, 0.0f);
		if(IsHorizontal())
		{
			this.SetPanelVisible(viewRoot[0], true);
			this.SetPanelVisible(viewRoot[1], false);
			
			Vector3 adust = new Vector3(-150.0f, -99.0f, -50.0f);
		
			itemListParentClippingPanel.gameObject.transform.localPosition = adust;
			itemListParentClippingPanel.clipRange = new Vector4(0.0f, 0.0f, 496.0f, 304.0f);
			sozaiTouchPanelList[0].transform.localPosition = adust;
			masterTouchPanelList[0].transform.localPosition = adust;
		}
		else
		{
			this.SetPanelVisible(viewRoot[0], false);
			this.SetPanelVisible(viewRoot[1], true);
			
			Vector3 adust = new Vector3(-5.0f, -90.0f, -50.0f);
			itemListParentClippingPanel.transform.localPosition = adust;
			itemListParentClippingPanel.clipRange = new Vector4(0f, 28f, 500f, 238f);
			sozaiTouchPanelList[0].transform.localPosition = adust;
			masterTouchPanelList[0].transform.localPosition = adust;
		}
		// Re-applies the current step so the newly visible layout gets the right highlights,
		// arrows and obstacles.
		this.updateProgressing(this.progressStatus);
	}

	public static bool IsHorizontal()
	{
		return GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
	}
	
	/// <summary>
	/// Does nothing for a null root; otherwise it sets the active state and the enabled flag of
	/// every UIPanel found below it.
	/// </summary>
	private void SetPanelVisible(GameObject parentObj, bool isVisible)
	{
		if(parentObj == null)
		{
			return;
		}
		parentObj.SetActiveRecursively(isVisible);
		UIPanel[] panels = parentObj.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel panel1 in panels)
		{
			panel1.enabled = isVisible;
		}
	}
	
	private void SetPanelBoxCollider(GameObject parentObj, bool isEnable)
	{
		if(parentObj == null)
		{
			return;
		}
		BoxCollider[] colliders = parentObj.GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider collider1 in colliders)
		{
			collider1.enabled = isEnable;
		}
	}

	/// <summary>
	/// Icons whose itemMaster flag is not 1 are unchecked and ignored. Tapping the selected icon
	/// again deselects it, and tapping another one unchecks the old icon and replaces it; UpdateGUI
	/// then redraws the summary.
	/// </summary>
	public void ChangeSelectedMasterItem(GoeUpgradeItemIcon masterItemIcon)
	{
		if(masterItemIcon != null){
			int itemId 	= masterItemIcon.GetInventoryInfo().itemId;
			int category 	= GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "category");	
			int cIndex 		= GetCategoryIndex(ref this.categoryMasterList, category);
		}
		if(masterItemIcon.GetInventoryInfo().itemMaster != 1){
			masterItemIcon.CheckIconSet(false);
			return;
		}
		if(selectedItemIcon == null)
		{
			selectedItemIcon = masterItemIcon;
		}
		else if(selectedItemIcon == masterItemIcon)
		{
			selectedItemIcon = null;
		}else{
			selectedItemIcon.CheckIconSet(false);
			selectedItemIcon = masterItemIcon;
		}
		UpdateGUI();
	}
	
	public void ChangeSelectedSozaiItem(GoeUpgradeItemIcon sozaiItemIcon)
	{
		int itemCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", sozaiItemIcon.GetInventoryInfo().itemId, "category");
		// Same ownership threshold as the material list: below category 100 one copy must remain,
		// so itemNum 1 is refused and itemNum 2 allows one unit.
		int count = 1;
		if(itemCategory >= 100){
			count = 0;
		}
		if(sozaiItemIcon.GetInventoryInfo().itemNum <= count)
		{
			return;
		}
		
		//ダイアログを表示させる
		if(selectedSozaiItemTable.ContainsKey(sozaiItemIcon.gameObject.name))
		{
			// An icon that is already chosen reopens the dialog so its count can be edited, even
			// when the gauge is full.
			sozaiItemIcon.CheckIconSet(true);//reset currnet selected item icon
			selectedItemIconForSozai = sozaiItemIcon;
			InitConfirmUseSozaiDialog();
			ShowDialogUseSozai(true);
		}
		else if(GetCurentGageSum(true) >= 1.0f)
		{
			// A new material is refused with a popup once the gauge total is already at 100% or
			// more.
			sozaiItemIcon.CheckIconSet(false);//reset currnet selected item icon
			sozaiItemIcon.ResetIcon();
			PopupGageMax();
		}
		else
		{
			sozaiItemIcon.CheckIconSet(true);//selecet new item icon
			selectedItemIconForSozai = sozaiItemIcon;
			InitConfirmUseSozaiDialog();
			ShowDialogUseSozai(true);
		}
		
	}

	/*
		Masterが選択された状態
		Masterは絶対選択されている
		Masterと選択するかしないかの処理のため
	*/
	private void UpdateGUI()
	{
		// No base item blanks both layouts and hides the stars. Example otherwise: gauge 40 of 100
		// and a different material with refining 20 and count 2 give +40 and cost price × 2; the
		// same item as the base would give +80 at no cost, and any total above 100 is clamped.
		if(selectedItemIcon == null)
		{
			Step3_Label_ItemName[0].text = "";
			Step3_Slider_Gage[0].sliderValue = 0.0f;
			Step3_Slider_Gage_BeforeUpgrade[0].sliderValue = 0.0f;
			Step3_Label_ItemGageMax[0].text = "";
			Step3_Label_ItemNextLevel[0].text = "";
			Step3_Label_UseGold[0].text = "0";

			Step3_Label_ItemName[1].text = "";
			Step3_Slider_Gage[1].sliderValue = 0.0f;
			Step3_Slider_Gage_BeforeUpgrade[1].sliderValue = 0.0f;
			Step3_Label_ItemGageMax[1].text = "";
			Step3_Label_ItemNextLevel[1].text = "";
			Step3_Label_UseGold[1].text = "0";
			ShowItemStar(0);
			return;
		}
		
		int itemId = selectedItemIcon.GetInventoryInfo().itemId;
		int itemLevel = selectedItemIcon.GetInventoryInfo().itemLevel;
		int itemGage = selectedItemIcon.GetInventoryInfo().itemGage;
		int itemExp = selectedItemIcon.GetInventoryInfo().itemExp;

		GoeTableData itemData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeTableData itemMasterDataServer = GoeDataTableManager.Instance.GetTableData("itemmasters");

		string itemName = GoeDataTableManager.Instance.GetText(itemData.GetIntFromId(itemId,"text"));
		int currentPower = itemData.GetIntFromId(itemId,"power_lv"+itemLevel);

		int nextPower = itemData.GetIntFromId(itemId,"power_lv"+(itemLevel+1));
		int category 	= itemData.GetIntFromId(itemId, "category");

		int currentMaxExp = itemData.GetIntFromId(itemId, "expball_lv"+itemLevel);
		int nextMaxExp = itemData.GetIntFromId(itemId, "expball_lv"+(itemLevel+1));
		
		// Gauge maximum and the per-unit material price both come from the base item's row in
		// itemmasters at its current level, not from the material's row.
		int currentMaxGage = itemMasterDataServer.GetIntFromId(itemId,"gage_lv"+itemLevel);
		int priceValue = itemMasterDataServer.GetIntFromId(itemId,"price_lv"+itemLevel);
		
		int nextGage = itemGage;
		int nextGold = 0;

		float currentGeageSliderValue = 1.0f * itemGage / currentMaxGage;
		float nextGeageSliderValue = 1.0f * nextGage / currentMaxGage;

		int rank 	= itemData.GetIntFromId(itemId, "rank");
		// Star count is rank + 1, so rank 0 shows one star.
		ShowItemStar(rank+1);

		Step3_Slider_Gage_BeforeUpgrade[0].sliderValue = currentGeageSliderValue;
		Step3_Slider_Gage_BeforeUpgrade[1].sliderValue = currentGeageSliderValue;
		Step5_Slider_Gage_BeforeUpgrade[0].sliderValue = currentGeageSliderValue;

		// Without materials the next gauge equals the current one, so the labels show +0 and a
		// cost of 0.
		if(selectedSozaiItemTable.Count == 0)
		{
			Step3_Label_ItemName[0].text = itemName+"+"+itemLevel;
			Step3_Label_ItemNextLevel[0].text = "+"+(nextGage-itemGage);
			Step3_Label_ItemGageMax[0].text = "[FF8600]"+itemGage+"[-]/"+currentMaxGage;
			Step3_Label_UseGold[0].text = "" + nextGold;
			Step3_Slider_Gage[0].sliderValue = nextGeageSliderValue;

			Step3_Label_ItemName[1].text = itemName+"+"+itemLevel;
			Step3_Label_ItemNextLevel[1].text = "+"+(nextGage-itemGage);
			Step3_Label_ItemGageMax[1].text = "[FF8600]"+itemGage+"[-]/"+currentMaxGage;
			Step3_Label_UseGold[1].text = "" + nextGold;
			Step3_Slider_Gage[1].sliderValue = nextGeageSliderValue;
		}
		else
		{
			foreach(string key in selectedSozaiItemTable.Keys)
			{
				GoeUpgradeItemIcon sozaiItemIcon = (GoeUpgradeItemIcon)selectedSozaiItemTable[key];
				int sozaiItemId 		= sozaiItemIcon.GetInventoryInfo().itemId;
				// The count is parsed from the icon's label text, which ConfirmUseSozai writes;
				// int.Parse throws a FormatException on text that is not a number.
				int sozaiItemCount 		= int.Parse(sozaiItemIcon.itemNumToUse.text);
				int sozaiItemUpGagePower=itemData.GetIntFromId(sozaiItemId, "refining_value");
				
				int selectedId = selectedItemIcon.GetItemID();
				if(sozaiItemId == selectedId){
					sozaiItemUpGagePower *= 2;
				}
				
				// Copies of the base item itself count double and are left out of the gold total.
				nextGage += sozaiItemUpGagePower * sozaiItemCount;
				if(sozaiItemId != selectedId){
					nextGold += priceValue * sozaiItemCount;
				}
			}
			// The gauge is clamped to its maximum, so extra materials beyond full add nothing to
			// the displayed total.
			if(nextGage > currentMaxGage)
			{
				nextGage = currentMaxGage;
			}
			currentGeageSliderValue = 1.0f * itemGage / currentMaxGage;
			nextGeageSliderValue = 1.0f * nextGage / currentMaxGage;
			if(nextGeageSliderValue > 1.0f){
				nextGeageSliderValue = 1.0f;
			}
			
			Step3_Label_ItemName[0].text = itemName+"+"+itemLevel;
			Step3_Label_ItemNextLevel[0].text = "+"+(nextGage-itemGage);
			Step3_Label_ItemGageMax[0].text = "[FF8600]"+nextGage+"[-]/"+currentMaxGage;
			Step3_Label_UseGold[0].text = "" + nextGold;
			Step3_Slider_Gage[0].sliderValue = nextGeageSliderValue;

			Step3_Label_ItemName[1].text = itemName+"+"+itemLevel;
			Step3_Label_ItemNextLevel[1].text = "+"+(nextGage-itemGage);
			Step3_Label_ItemGageMax[1].text = "[FF8600]"+nextGage+"[-]/"+currentMaxGage;
			Step3_Label_UseGold[1].text = "" + nextGold;
			Step3_Slider_Gage[1].sliderValue = nextGeageSliderValue;

			// These animation fields are only refreshed while materials are selected; with an
			// empty selection they keep their previous values.
			currentGageAnim = itemGage;
			currGage = itemGage;
			maxGage = currentMaxGage;

			this.nextGage = nextGage>maxGage ? maxGage : nextGage;
				
			costGoldAnim = nextGold;
			costGold = nextGold;
			Step5_Itween_ht = iTween.Hash("from", currentGeageSliderValue, "to", nextGeageSliderValue, "time", 2, "onupdatetarget", Step5_Slider_Gage[0].gameObject, "onupdate", "sliderValue");

			//強化確認画面情報
			//itemInfo
			ArrayList strArr = new ArrayList();
			strArr.Add(itemName);
			strArr.Add(""+itemLevel);
			//cost
			Step5_Label_CostGold[0].text = Step3_Label_UseGold[0].text;
			//itemGauge
			Step5_Label_ItemName[0].text = itemName+"+"+itemLevel;
			Step5_Slider_Gage[0].sliderValue = currentGeageSliderValue;
			Step5_Label_GageBefore[0].text = "[FF8600]"+nextGage+"[-]/"+currentMaxGage;
			Step5_Label_GageAfter[0].text = "+"+nextGage;
			Step5_ItemIcon[0].Init(itemId, false, false, itemLevel);
			Step5_ItemIcon[0].changeComit(false);
			
			//ステータス表示
			Step7_Label_ItemNamel[0].text = Step3_Label_ItemName[0].text;
			Step7_ItemIcon[0].Init(itemId, false, false, itemLevel);
			Step7_ItemIcon[0].changeComit(false);
			Step7_Label_ItemAttackOld[0].text = "" + currentPower;
			Step7_Label_ItemExpOld[0].text = "" + itemExp;
			Step7_Label_ItemExpMaxOld[0].text = "" + currentMaxExp;
			// The after values change only when the gauge will be exactly full: next-level power,
			// experience reset to 0 and the next level's maximum experience.
			if(nextGeageSliderValue == 1.0f)
			{
				Step7_Label_ItemAttackNew[0].text = "" + nextPower;
				Step7_Label_ItemExpNew[0].text = "0";
				Step7_Label_ItemExpMaxNew[0].text = "" + nextMaxExp;
			}
			else
			{
				Step7_Label_ItemAttackNew[0].text = "" + currentPower;
				Step7_Label_ItemExpNew[0].text = "" + itemExp;
				Step7_Label_ItemExpMaxNew[0].text = "" + currentMaxExp;
			}
			// The quick-equip preview always shows the level-up result, since that dialog is only
			// opened after a level-up.
			QuickEquip_ItemIcon.Init(itemId, false, false, itemLevel+1);
			QuickEquip_upgradeItemPower.text = "" + nextPower;
			QuickEquip_upgradeExp.text = "0" + "/" + nextMaxExp;
			QuickEquip_ItemIcon.changeComit(false);
			QuickEquip_UpgradeItemName.text = itemName+"[FCA400] + "+(itemLevel+1);
			// Category 98 shows text from mst_princess_datas with %d replaced by the next power,
			// category 97 shows the power with the heart icon, and every other category shows the
			// power with the weapon icon.
			if(category == 98)
			{
				GoeTableData princessTable = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
				string princessTxt = GoeDataTableManager.Instance.GetText(princessTable.GetIntFromId(itemId, "param_text"));
				QuickEquip_upgradePrincessText.text = "[FCA400]"+princessTxt.Replace("%d", nextPower.ToString());
				QuickEquip_upgradePrincessText.enabled = true;
				QuickEquip_upgradeItemPower.enabled = false;
				QuickEquip_upgradeWeaponIcon.enabled = false;
				QuickEquip_upgradeHeartIcon.enabled = false;
			}
			else if(category == 97)
			{
				QuickEquip_upgradePrincessText.enabled = false;
				QuickEquip_upgradeItemPower.enabled = true;
				QuickEquip_upgradeWeaponIcon.enabled = false;
				QuickEquip_upgradeHeartIcon.enabled = true;
			}
			else
			{
				QuickEquip_upgradePrincessText.enabled = false;
				QuickEquip_upgradeItemPower.enabled = true;
				QuickEquip_upgradeWeaponIcon.enabled = true;
				QuickEquip_upgradeHeartIcon.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Same sum as UpdateGUI but unclamped: gauge 40 of 100 plus 80 points returns 1.2 as a ratio
	/// or 120 as raw points. Returns 0 without a base item.
	/// </summary>
	public float GetCurentGageSum(bool usePercentage)
	{
		if(selectedItemIcon == null)
		{
			return 0.0f;
		}
		int itemId = selectedItemIcon.GetInventoryInfo().itemId;
		int itemLevel = selectedItemIcon.GetInventoryInfo().itemLevel;
		int itemGage = selectedItemIcon.GetInventoryInfo().itemGage;
		
		int currentMaxGage = GoeDataTableManager.Instance.GetIntFromLabel("itemmasters", itemId, "gage_lv"+itemLevel);
		int nextGage = itemGage;

		foreach(string key in selectedSozaiItemTable.Keys)
		{
			GoeUpgradeItemIcon sozaiItemIcon = (GoeUpgradeItemIcon)selectedSozaiItemTable[key];
			int sozaiItemCount 		= int.Parse(sozaiItemIcon.itemNumToUse.text);
			int sozaiItemId 		= sozaiItemIcon.GetInventoryInfo().itemId;
			int sozaiItemUpGagePower= GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", sozaiItemId, "refining_value");
			
			if(sozaiItemId == itemId){
				sozaiItemUpGagePower *= 2;
			}

			nextGage += sozaiItemUpGagePower * sozaiItemCount;
		}
		
		// The ratio can exceed 1.0; callers compare against 1.0 with >= to detect a full gauge.
		float nextGeageSliderValue = 1.0f * nextGage / currentMaxGage;
		if(usePercentage){
			return nextGeageSliderValue;
		}else{
			return nextGage;
		}
	}
	
	/// <summary>
	/// Gold needed for the current selection: the base item's price_lv of its current level times
	/// each material's count, skipping copies of the base item. Returns 0 without a base item.
	/// </summary>
	public long GetCurentGoldToUseSum()
	{
		if(selectedItemIcon == null)
		{
			return 0L;
		}
		int itemId = selectedItemIcon.GetItemID();
		int itemId2 = selectedItemIcon.GetInventoryInfo().itemId;
		int itemLevel = selectedItemIcon.GetInventoryInfo().itemLevel;
		int itemGage = selectedItemIcon.GetInventoryInfo().itemGage;

		GoeTableData itemMasterDataServer = GoeDataTableManager.Instance.GetTableData("itemmasters");
		int currentMaxGage = itemMasterDataServer.GetIntFromId(itemId2, "gage_lv"+itemLevel);
		
		long nextGold = 0;

		foreach(string key in selectedSozaiItemTable.Keys)
		{
			GoeUpgradeItemIcon sozaiItemIcon = (GoeUpgradeItemIcon)selectedSozaiItemTable[key];
			int sozaiItemCount 		= int.Parse(sozaiItemIcon.itemNumToUse.text);
			int sozaiItemId 		= sozaiItemIcon.GetInventoryInfo().itemId;
			int sozaiItemUpGagePower= GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", sozaiItemId, "refining_value");
		
			// The price is looked up per material but always from the base item's row, so every
			// material unit costs the same.
			int sozaiItemCost 		= itemMasterDataServer.GetIntFromId(itemId2, "price_lv"+itemLevel);
		
			if(itemId != sozaiItemId){
				
				nextGold += sozaiItemCost * sozaiItemCount;
			}
		}
		return nextGold;
	}
	
	/*
	 * Step1からStep2への遷移のメソッド
	 */
	public void GoToNextStep()
	{
		// Shared entry for both steps; a missing base item only shows a popup.
		if(selectedItemIcon == null)
		{
			PopupRetunNoSelectMasterItem();
			return;
		}
		
		int itemID = selectedItemIcon.GetInventoryInfo().itemId;
		
		// A base item already at the cap is rejected, unchecked and deselected.
		if(selectedItemIcon.GetInventoryInfo().itemLevel >= GoeUpGradeScene.MaxUpgradeLevel){
			this.PopupMasterItemIsMaxRank();
			selectedItemIcon.CheckIconSet(false);
			selectedItemIcon = null;
			return;
		}

		// Activates the dialog container with the rare and finished dialogs hidden before
		// ShowNextStep decides what to show.
		confirmDialogParent.SetActiveRecursively(true);
		confirmRareItemDialog.SetActiveRecursively(false);
		confirmUpgradeFinishedDialog.SetActiveRecursively(false);
		StartCoroutine(ShowNextStep());
	}

	IEnumerator ShowNextStep()
	{
		// From the master step the material list is built for the chosen item; from any other step
		// the selected materials lead to the confirmation dialogs.
		if(progressStatus == UpgradeStatus.SelectMasterItem)
		{
			if(selectedItemIcon != null){
				CreateSozaiItemPanelList();
				updateProgressing(UpgradeStatus.SelectSozai);
				yield return null;
			}
		}
		else if(selectedSozaiItemTable.Count > 0)
		{
			// The commit status is set before the one-second pause, so the back button already
			// treats the screen as being in confirmation.
			updateProgressing(UpgradeStatus.CommitUpgradeDialog);
			yield return new WaitForSeconds(1.0f);
			string requestIDArrayStr = "";
			long useCoin = -1;
			long leftCoin = -1;
			//アンケート結果より、選択回数ごとに全部調べる
			int rareItemNum = 0;
			foreach(string key in selectedSozaiItemTable.Keys)
			{
				GoeUpgradeItemIcon itemIcon = (GoeUpgradeItemIcon)selectedSozaiItemTable[key];
				int itemNumToUse = int.Parse(itemIcon.itemNumToUse.text);
				// Each unit adds the id once, so count 2 of item 501 contributes "501,501,"; the
				// rare count is summed per unit the same way.
				for(int i = 0; i < itemNumToUse; i++){
					requestIDArrayStr += itemIcon.GetItemID() + ",";
				}
				//レアアイテムが含まれているかチェックする。
				if(itemIcon.IsRareItem()){
					rareItemNum += itemNumToUse;
				}
			}
			requestIDArrayStr.Remove(requestIDArrayStr.Length-1, 1);
			int itemID = selectedItemIcon.GetItemID();
			int itemLevel = selectedItemIcon.GetInventoryInfo().itemLevel;
			
			GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
			int categoryID = tdata.GetIntFromId(itemID,"category");
			int sort = tdata.GetIntFromId(itemID, "sort");
			int currentPower = tdata.GetIntFromId(itemID, "power_lv"+itemLevel);
			int nextPower = tdata.GetIntFromId(itemID, "power_lv"+(itemLevel+1));
			int ToMaxPower = nextPower - currentPower;
			// Three or more rare units go through the rare-item dialog (dialog step 0). For
			// example, rare icons with counts 2 and 1 reach 3; fewer go straight to
			// ConfirmUpgrade.
			if(rareItemNum >= 3){
				this.confirmRareItemDialog.SetActiveRecursively(true);
				updateProgressing(UpgradeStatus.CheckRareItemDialog);
				
				ArrayList Arr = new ArrayList();
				Arr.Add(""+rareItemNum);
				GoeOptionSettings.Instance.SetFontAll(confirm_RareItemCheckLabel, 2017008, Arr);
				
				confirmRareItemDialog.SetActiveRecursively(true);
				ShowDialogAnimation(0, true);
			}else{
				this.confirmRareItemDialog.SetActiveRecursively(false);
				ConfirmUpgrade();
			}
			// Set in both branches, so the back button slides back to the material step from
			// either dialog.
			isConfirmDialogShowed = true;
		}
		else
		{
			PopupNoSelectSozaiItem();
		}
	}
	
	/// <summary>
	/// Freezes both lists before sliding to the commit dialog (dialog step 1).
	/// </summary>
	public void ConfirmUpgrade()
	{
		masterTouchPanelList[0].enabled = false;
		sozaiTouchPanelList[0].enabled = false;
		this.updateProgressing(UpgradeStatus.CommitUpgradeDialog);
		this.ShowDialogAnimation(1, true);
	}
	
	/// <summary>
	/// Ignored while an upgrade is already in progress.
	/// </summary>
	public void RequestUpgradeData()
	{
		if(isProcessingUpgrade){
			return;
		}
		
		// Destroying the iTween component stops tweens still running on this object, such as the
		// gauge preview started by onCompleteShowDialog.
		Destroy(GetComponent<iTween>());

		int itemId = selectedItemIcon.GetItemID();
		int itemLevel = selectedItemIcon.GetInventoryInfo().itemLevel;
		
		int priceValue 		= GoeDataTableManager.Instance.GetIntFromLabel("itemmasters", itemId, "price_lv"+itemLevel);
		
		long costGold = 0;
		string iDArrStr = "";

		// Cost uses the same rule as GetCurentGoldToUseSum: the base item's level price per unit,
		// with copies of the base item free.
		foreach(string key in selectedSozaiItemTable.Keys)
		{
			GoeUpgradeItemIcon sozaiItemIcon = (GoeUpgradeItemIcon)selectedSozaiItemTable[key];
			int selectId = sozaiItemIcon.GetItemID();
			int count 		= int.Parse(sozaiItemIcon.itemNumToUse.text);
			for(int i = 0; i < count; i++){
				iDArrStr += sozaiItemIcon.GetItemID()+",";
			}

			if(itemId != selectId){
				costGold += priceValue * count;
			}
		}
		
		// Drops the trailing comma, so "501,501," becomes "501,501".
		iDArrStr = iDArrStr.Substring(0, iDArrStr.Length - 1);
		
		// The check is strict: with 300 gold and a cost of 300, the player gets the
		// not-enough-gold popup.
		if(currentGold - costGold > 0){
			isProcessingUpgrade = true;
			afterCommitObstacle.enabled = true;

			Debug.Log("costGoldSum="+costGold+"| currentGold="+currentGold+"| itemID="+itemId+"|itemIDArrayStr="+iDArrStr);
			isWaiting = true;
			//ダミー処理
			CallBack.NetWorkCallBack netCallBack = new CallBack.NetWorkCallBack(ShowSucessDialog);
		}else{
			PopupNoEnoughMoney();
		}
	}
	
	/// <summary>
	/// Called as the onComplete of the success gauge tween. A full gauge takes the level-up path
	/// (finished dialog step 2, then the perform animation); otherwise the plain result follows
	/// after one second.
	/// </summary>
	public void ShowStpe6()
	{
		if(nextGage == maxGage)
		{
			upgradeLevelUp = true;
			this.updateProgressing(UpgradeStatus.ServerFinishDialogLevelUp);
			confirmUpgradeFinishedDialog.SetActiveRecursively(false);
			this.ShowDialogAnimation(2, true);
		}
		else
		{
			StartCoroutine(ShowCommitResult(1));
		}
	}

	/// <summary>
	/// Update callback of the success gauge tween. With currGage 40, nextGage 100 and newValue 70,
	/// the after label reads +(100 - 30) = +70 and the slider reads 0.7.
	/// </summary>
	public void updateStep5GageValue(float newValue){
		currentGageAnim = newValue;
		Step5_Label_GageBefore[0].text = ""+Mathf.RoundToInt(currentGageAnim)+"/"+maxGage;
		//nextGageは、currentGageからきちんと足されるわけではないので、差分で加算する。
		Step5_Label_GageAfter[0].text = "+" + Mathf.RoundToInt(nextGage - (newValue-currGage));
		//パーセンテージを求める
		float p = 1.0f * currentGageAnim / maxGage;
		Step5_Slider_Gage[0].sliderValue = p;
	}
	
	/// <summary>
	/// The shown balance is currentGold - costGold + costGoldAnim: with 1000 gold and a cost of
	/// 300, it runs from 1000 down to 700 as costGoldAnim goes from 300 to 0.
	/// </summary>
	public void updateStep5GoldValue(int newValue){
		costGoldAnim = newValue;
		Step5_Label_CostGold[0].text = "" + costGoldAnim;
		
		Step3_Label_CurrentGold[0].text = "" + (currentGold - costGold + costGoldAnim);
		Step3_Label_CurrentGold[1].text = "" + (currentGold - costGold + costGoldAnim);
	}

	//Netから
	private void ShowSucessDialog(GalreBex.ErrorCode eCode)
	{
		// On success with valid result data, the local inventory is updated first, then two
		// 0.25-second tweens run the gauge and gold labels, and the gauge tween ends in ShowStpe6.
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			//call back処理
			if(GoeDynamicStatusManager.Instance.upgradeResultData != null
				&& GoeDynamicStatusManager.Instance.upgradeResultData.IsValid()){
				//データ更新処理フラグON
				SaveUpgradeResultData();
				//ゲージアニメーションを始める
				//これが終わったあとShowStep6が呼ばれるように
				iTween.ValueTo(gameObject, iTween.Hash(
						"from", currentGageAnim, "to", nextGage
						, "onupdatetarget", gameObject
						, "onupdate", "updateStep5GageValue"
						, "time", 0.25f
						, "easetype", iTween.EaseType.linear
						, "onComplete", "ShowStpe6", "onCompleteTarget", gameObject));
				// The gold tween has no completion callback; only the gauge tween drives the next
				// step.
				iTween.ValueTo(gameObject, iTween.Hash(
						"from", costGoldAnim, "to", 0
						, "onupdatetarget", gameObject
						, "onupdate", "updateStep5GoldValue"
						, "time", 0.25f
						, "easetype", iTween.EaseType.linear));
				// Runs after SaveUpgradeResultData, so the level totals include the upgraded item.
				CheckUpgardeNewClearedQuest();
			}else{
				// An invalid result clears the processing flag and shows a popup whose close
				// leaves the scene.
				isProcessingUpgrade = false;
				PopupRetunUpgradeFailed();
			}
		}
		else
		{
			// A network error leaves like the back button; from the commit step that means
			// returning to the master step.
			isProcessingUpgrade = false;
			TapBackButton();
		}
		isWaiting = false;
	}

	private void CheckUpgardeNewClearedQuest(){
		// Sums item levels only over inventory entries whose id is 10000 or more.
		int totalLevel = 0;
		foreach(KeyValuePair<int, GoeInventoryInfo> kValues in GoeUserStatusManager.Instance.InventoryInfoDict){
			if(kValues.Value.itemId < 10000){
				continue;
			}
			totalLevel += kValues.Value.itemLevel;
		}
		
		bool isHave = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeItemTimes, totalLevel);
		int upgTargetId = selectedItemIcon.GetInventoryInfo().itemId;
		int rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", upgTargetId, "rank");
		int upgTargetLv = GoeUserStatusManager.Instance.InventoryInfoDict[upgTargetId].itemLevel;
		// Ranks 0 to 5 map to the Star1 to Star6 conditions, each checked with the upgraded item's
		// new level; any other rank checks none of them.
		if(rank == 0){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar1, upgTargetLv);
		}else if(rank == 1){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar2, upgTargetLv);
		}else if(rank == 2){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar3, upgTargetLv);
		}else if(rank == 3){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar4, upgTargetLv);
		}else if(rank == 4){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar5, upgTargetLv);
		}else if(rank == 5){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar6, upgTargetLv);
		}
		isWaiting = true;
		//これは必ず最後にやる
		CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(this.UpdateClearedQuestListLocal);
		GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(callback);

	}
	/// <summary>
	/// Only logs the outcome; isWaiting is cleared for every result.
	/// </summary>
	private void UpdateClearedQuestListLocal(GalreBex.ErrorCode eCode){
		if( eCode == GalreBex.ErrorCode.s_OK ){
			if(GoeDynamicStatusManager.Instance.questListData != null
				 && GoeDynamicStatusManager.Instance.questListData.IsValid())
			{
				Debug.Log("Update Cleared Quest List is Sucessful.");
				int[] newQuestIds = GoeQuestAchievementManagerParamater.Instance.LoadNewQuestIDList();
				string listStr = string.Empty;
				if(newQuestIds != null){
					for(int i = 0; i < newQuestIds.Length; i++){
						listStr += newQuestIds[i]+"|";
					}
					Debug.Log("New Quset List : "+listStr);
				}
			}else{
				Debug.Log("Update Cleared Quest List Data is invalid.");
			}
		}else{
			Debug.Log("Update Cleared Quest List is failed.");
		}
		isWaiting = false;
	}
	
	/// <summary>
	/// Cancel path: the icon stays checked if its label still holds a count above 0, and the
	/// selection table is left unchanged.
	/// </summary>
	public void HiddenDialogUseSozai()
	{
		this.isConfirmUseSozaiAction = false;
		if(int.Parse(this.selectedItemIconForSozai.itemNumToUse.text) > 0)
		{
			selectedItemIconForSozai.CheckIconSet(true);
		}
		else
		{
			selectedItemIconForSozai.CheckIconSet(false);
		}
		
		ShowDialogUseSozai(false);
		selectedItemIconForSozai = null;
	}
		
	public void ConfirmUseSozai()
	{
		this.isConfirmUseSozaiAction = true;
		// The icon's label becomes the stored count, which every gauge and cost sum parses later.
		this.selectedItemIconForSozai.itemNumToUse.text = this.confirmUseSozaiScript.itemNumToUse.text;
		
		// A count above 0 adds the icon under its name if missing; 0 removes it, so a material can
		// be dropped by confirming zero.
		if(int.Parse(this.selectedItemIconForSozai.itemNumToUse.text) > 0)
		{
			this.selectedItemIconForSozai.CheckIconSet(true);
			if(!selectedSozaiItemTable.ContainsKey(selectedItemIconForSozai.gameObject.name)){
				selectedSozaiItemTable.Add(selectedItemIconForSozai.gameObject.name, selectedItemIconForSozai);
			}
		}
		else
		{
			this.selectedItemIconForSozai.CheckIconSet(false);
			if(selectedSozaiItemTable.ContainsKey(selectedItemIconForSozai.gameObject.name)){
				selectedSozaiItemTable.Remove(selectedItemIconForSozai.gameObject.name);
			}
		}
				
		ShowDialogUseSozai(false);
		selectedItemIconForSozai = null;
		UpdateGUI();
	}
	
	public void ShowDialogUseSozai(bool showFlag)
	{
		// The material list is frozen while the dialog is open and re-enabled when it closes.
		sozaiTouchPanelList[0].enabled = !showFlag;
		// The flag stays false and isWaiting true during the tween; AfterShowUseSozaiDialog or
		// AfterConfirmUseSozaiDialog sets them when it ends.
		this.isUseSozaiDialogShowed = false;
		this.isWaiting = true;
		this.EnableMask(showFlag);
		
		// The dialog slides to local y 0 when shown and to y 1800 when hidden, over 0.5 seconds in
		// both directions.
		Vector3 showPos = new Vector3(0.0f, 1800.0f, -500);
		Vector3 hiddenPos = new Vector3(0.0f, 0.0f, -500);
		
		Vector3 toPos = hiddenPos;
		if(showFlag){
			this.confirmDialogParent.transform.localPosition = new Vector3(1200.0f, 1800.0f, -500);
			toPos = hiddenPos;
		}else{
			this.confirmDialogParent.transform.localPosition = new Vector3(1200.0f, 0.0f, -500);
			toPos = showPos;
		}
		
		if(showFlag){
			iTween.MoveTo(
			confirmUseSozaiScript.gameObject,iTween.Hash(
				"position" , toPos
				, "time" , 0.5f
				, "looptype" , iTween.LoopType.none
				, "easetype" , iTween.EaseType.easeOutCubic
				, "islocal" , true
				, "delay" , 0
				, "onComplete", "AfterShowUseSozaiDialog"
				, "onCompleteTarget", gameObject
			));
		}else{
			iTween.MoveTo(
			confirmUseSozaiScript.gameObject,iTween.Hash(
				"position" , toPos
				, "time" , 0.5f
				, "looptype" , iTween.LoopType.none
				, "easetype" , iTween.EaseType.easeOutCubic
				, "islocal" , true
				, "delay" , 0
				, "onComplete", "AfterConfirmUseSozaiDialog"
				, "onCompleteTarget", gameObject
			));
		}
	}

	/// <summary>
	/// Prepares the material dialog from the base item's gauge and price and the material's
	/// refining value and count.
	/// </summary>
	public void InitConfirmUseSozaiDialog(){
		///使用素材ダイアログの情報
		
		int itemId = selectedItemIcon.GetInventoryInfo().itemId;
		int itemLevel = selectedItemIcon.GetInventoryInfo().itemLevel;
		int itemGage = selectedItemIcon.GetInventoryInfo().itemGage;
		int itemExp = selectedItemIcon.GetInventoryInfo().itemExp;
		
		GoeTableData itemData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeTableData itemMasterDataServer = GoeDataTableManager.Instance.GetTableData("itemmasters");

		string itemName = GoeDataTableManager.Instance.GetText(itemData.GetIntFromId(itemId,"text"));
		int currentPower = itemData.GetIntFromId(itemId,"power_lv"+itemLevel);
		int nextPower = itemData.GetIntFromId(itemId,"power_lv"+(itemLevel+1));

		int currentMaxExp = itemData.GetIntFromId(itemId, "expball_lv"+itemLevel);
		int nextMaxExp = itemData.GetIntFromId(itemId, "expball_lv"+(itemLevel+1));
		
		int currentMaxGage = itemMasterDataServer.GetIntFromId(itemId,"gage_lv"+itemLevel);
		int priceCost = itemMasterDataServer.GetIntFromId(itemId,"price_lv"+itemLevel);		//ゴールド

		int nextGage = itemGage;
		long nextGold = 0;

		float currentGeageSliderValue = 1.0f * itemGage / currentMaxGage;
		float nextGeageSliderValue = 1.0f * nextGage / currentMaxGage;
		
		//ここから使用素材分の情報

		int selectedSozaiH 	= itemData.GetIntFromId(this.selectedItemIconForSozai.GetInventoryInfo().itemId, "category");
		// Selectable units are itemNum - 1 below category 100 and itemNum at 100 or above: owning
		// 4 gives 3 for category 5 and 4 for category 105.
		int selectedOrigiCount = this.selectedItemIconForSozai.GetInventoryInfo().itemNum - 1;
		if(selectedSozaiH >= 100){
			selectedOrigiCount++;
		}

		int selectedSozaiItemId 		= this.selectedItemIconForSozai.GetInventoryInfo().itemId;
		int selectedSozaiItemlevel 		= this.selectedItemIconForSozai.GetInventoryInfo().itemLevel;
		int selectedSozaiItemCount 		= int.Parse(this.selectedItemIconForSozai.itemNumToUse.text);//選択した数
		// A material not chosen yet opens with one unit preselected.
		if(selectedSozaiItemCount == 0)
		{
			selectedSozaiItemCount = 1;
		}
		int selectedSozaiItemUpGagePower= itemData.GetIntFromId(selectedSozaiItemId, "refining_value");
		
		//同じならパワー２倍になる
		if(itemId == selectedSozaiItemId){
			// Copies of the base item cost nothing and count double, matching UpdateGUI and
			// GetCurentGoldToUseSum.
			priceCost = 0;
			selectedSozaiItemUpGagePower *= 2;
		}
		
		// Totals of the whole current selection, including this material if it is already chosen.
		int currentUsedGage 	= (int)this.GetCurentGageSum(false);
		long currentUsedGold 	= this.GetCurentGoldToUseSum();
		
		// An already chosen material has its own share taken back out: with total gauge 100 and
		// this icon counting 2 × 20, the dialog gets 60 and adds the new count on top.
		if(this.selectedSozaiItemTable.ContainsKey(this.selectedItemIconForSozai.gameObject.name))
		{
			currentUsedGage -= selectedSozaiItemUpGagePower*selectedSozaiItemCount;
			currentUsedGold -= priceCost * selectedSozaiItemCount;
		}
		
		this.confirmUseSozaiScript.InitDialog(
			selectedSozaiItemId
			, selectedSozaiItemlevel
			, selectedSozaiItemUpGagePower
			, priceCost
			, selectedOrigiCount
			, currentUsedGage
			, currentMaxGage
			, selectedSozaiItemCount
			, currentUsedGold
			,itemGage);
	}
	/// <summary>
	/// Completion of the show tween: input is released and the dialog counts as open.
	/// </summary>
	public void AfterShowUseSozaiDialog(){
		//ダイアログを出し終わる時の外郭設定
		isWaiting = false;
		isUseSozaiDialogShowed = true;
	}
	public void AfterConfirmUseSozaiDialog(){
		//ダイアログを出し終わる時の外郭設定
		isWaiting = false;
		isUseSozaiDialogShowed = false;
		// Confirming with a full gauge skips the next-step button: GoToNextStep runs while still
		// in SelectSozai, so ShowNextStep goes on to confirmation.
		if(this.isConfirmUseSozaiAction && this.GetCurentGageSum(true) >= 1.0f)
		{
			//確認画面遷移
			GoToNextStep();
		}
	}
	/*
	 * Step2からStep3への遷移に呼ばれるステップ遷移アニメーション
	 */
	public void ShowDialogAnimation(int confirmStep, bool isNext)
	{
		Debug.Log( " || confirmStep="+ confirmStep + " || isNext="+isNext);
		// With isNext, confirmStep 1 slides the container from x 0 to x -1200 and step 2 from
		// -1200 to -2400; with isNext false the same slide plays in reverse. Every slide ends in
		// onCompleteShowDialog.
		Vector3 showPos = new Vector3(-1200 * (confirmStep - 1), 0.0f, -500);
		Vector3 hiddenPos = new Vector3(-1200 * (confirmStep), 0.0f, -500);
		
		Vector3 toPos = hiddenPos;
		if(isNext){
			this.confirmDialogParent.transform.localPosition = showPos;
			toPos = hiddenPos;
		}
		else
		{
			this.confirmDialogParent.transform.localPosition = hiddenPos;
			toPos = showPos;
		}
		
		iTween.MoveTo(confirmDialogParent,iTween.Hash(
			"position" , toPos
			, "time" , 0.5f
			, "looptype" , iTween.LoopType.none
			, "easetype" , iTween.EaseType.easeOutCubic
			, "islocal" , true
			, "delay" , 0
			, "onComplete", "onCompleteShowDialog"
			, "onCompleteTarget", gameObject
		));
	}
	
	/// <summary>
	/// Reverses the rare-dialog slide (step 0); the status is already SelectSozai when
	/// onCompleteShowDialog runs, so isConfirmDialogShowed is cleared.
	/// </summary>
	public void ReturnStep4ToStep2()
	{
		updateProgressing(UpgradeStatus.SelectSozai);
		ShowDialogAnimation(0, false);
	}
	
	/// <summary>
	/// Same as above for the commit dialog (step 1).
	/// </summary>
	public void ReturnStep5ToStep2()
	{
		updateProgressing(UpgradeStatus.SelectSozai);
		ShowDialogAnimation(1, false);
	}
	
	/// <summary>
	/// Update callback of the commit-dialog gauge preview: the slider shows val / maxGage.
	/// </summary>
	public void UpdateStep5GageValueTest(float val)
	{
		Step5_Slider_Gage[0].sliderValue = 1.0f * val / maxGage;
	}
	
	/*
	 * Tweenアニメーションの終了イベント
	 */
	void onCompleteShowDialog()
	{
		// Shared completion handler for ShowDialogAnimation and the perform animation;
		// progressStatus at that moment decides what comes next.
		if(progressStatus == UpgradeStatus.SelectSozai)
		{
			//Step2からStep1に戻りがあったら初期化処理をすること。
			isConfirmDialogShowed = false;
		}
		if(progressStatus == UpgradeStatus.CommitUpgradeDialog)
		{
			// Previews the gauge filling from currGage to nextGage while the commit dialog is
			// shown; RequestUpgradeData stops it if it is still running.
			iTween.ValueTo(gameObject, iTween.Hash(
			"from", currGage, "to", nextGage
			, "onupdatetarget", gameObject
			, "onupdate", "UpdateStep5GageValueTest"
			, "time", 0.25f
			, "looptype", iTween.LoopType.none
			, "easetype", iTween.EaseType.linear));
		}
		else if(progressStatus == UpgradeStatus.ServerFinishDialogLevelUp)
		{
			// Level-up: the finished dialog has slid in, so the perform animation plays next.
			PlayUpgradePerform();
		}
		else if(progressStatus == UpgradeStatus.ServerFinishDialogNoLevelUP)
		{
			StartCoroutine(RestartUpgrade(0));
		}
		else if(progressStatus == UpgradeStatus.UpgradeSucess)
		{
			// After a level-up the quick-equip dialog follows; otherwise the UI resets straight to
			// the master step.
			if(upgradeLevelUp)
			{
				ShowQuickEquipDialog(true);
			}
			else
			{
				StartCoroutine(RestartUpgrade(0));
			}
		}
	}
	
	/// <summary>
	/// Slides the quick-equip dialog in from x 1600 to 0, or out from 0 to -1600. Its completion
	/// callback resets the UI after a dismissal and does nothing after a show.
	/// </summary>
	private void ShowQuickEquipDialog(bool showFlag)
	{
		// The confirmation container is turned off in both directions, so only the quick-equip
		// dialog remains on screen.
		confirmQuickEquipDialog.GetComponent<UIPanel>().enabled = true;
		if(showFlag){
			this.ShowBtnObstacle(true);
		}
		confirmDialogParent.SetActiveRecursively(false);
		
		Vector3 toPos = Vector3.zero;
		if(!showFlag)
		{
			//表示中　→　消すので、戻る
			confirmQuickEquipDialog.transform.localPosition = new Vector3(0.0f, 0.0f, -500);
			toPos = new Vector3(-1600.0f, 0.0f, -500);
		}
		else
		{
			//右から
			confirmQuickEquipDialog.transform.localPosition = new Vector3(1600.0f, 0.0f, -500);
			toPos = new Vector3(0.0f, 0.0f, -500);
		}

		string onCompleteTargetMethod = string.Empty;
		if(showFlag)
		{
			onCompleteTargetMethod = "onQuickEquipDialogShowCompleted";
		}
		else
		{
			onCompleteTargetMethod = "onQuickEquipDialogDismissed";
		}

		iTween.MoveTo(confirmQuickEquipDialog, iTween.Hash(
			"position" , toPos
			, "time" , 0.5f
			, "looptype" , iTween.LoopType.none
			, "easetype" , iTween.EaseType.easeOutCubic
			, "islocal" , true
			, "delay" , 0
			, "onComplete", onCompleteTargetMethod
			, "onCompleteTarget", gameObject
		));
	}
	
	/*
	 * quick equip confirm 画面のOKボタンを押下
	 * Quickequip画面でok以外がおされたら、　アップグレード初期化画面へ遷移
	 */
	private void onQuickEquipDialogDismissed()
	{
		// Resets the whole flow to the master step, then removes the obstacle and disables the
		// dialog panel enabled by ShowQuickEquipDialog.
		this.RestUpgradeUI();
		this.ShowBtnObstacle(false);
		confirmQuickEquipDialog.GetComponent<UIPanel>().enabled = false;
	}
	/*
	 *  該当アニメーションが終了した際に呼ばれるイベント
	 */
	private void onQuickEquipDialogShowCompleted(){
	}
	
	/*
	 * quick equip confirm 画面のCancelboタンを押下
	 * Quickequip画面の装備着脱の処理
	 */
	private void QuickEquipProcess()
	{
		// Category 98 compares against the equipped princess item, 97 against the equipped
		// accessory, and any other category against the equipped weapon; if the upgraded item is
		// already equipped, the dialog is simply dismissed.
		int itemId = selectedItemIcon.GetItemID();
		
		int category = GetCategoryID(itemId);
		if(category == 98)
		{
			if(itemId != GoeUserStatusManager.Instance.GetPrincessItemId())
			{
				isWaiting = true;
				CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinPostChangeEquip);
			}
			else
			{
				ShowQuickEquipDialog(false);
			}
		}
		else if(category == 97)
		{
			if(itemId != GoeUserStatusManager.Instance.GetAcceItemId())
			{
				CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinPostChangeEquip);
			}
			else
			{
				ShowQuickEquipDialog(false);
			}
		}
		else
		{
			if(itemId != GoeUserStatusManager.Instance.GetWeaponItemId())
			{
				isWaiting = true;
				CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinPostChangeEquip);
			}
			else
			{
				ShowQuickEquipDialog(false);
			}
		}
	}

	private void FinPostChangeEquip(GalreBex.ErrorCode eCode)
	{
		int itemId = selectedItemIcon.GetItemID();
		
		int category = GetCategoryID(itemId);
		// On success, the new equipment is recorded locally and the matching avatar refreshed; for
		// weapons the job is also set from the weapon id.
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			if(category == 98)
			{
				GoeUserStatusManager.Instance.SetPrincessItemId(itemId);
				NorvaLixManager.Instance.UpdatePrincessAvatar();
			}
			else if(category == 97)
			{
				GoeUserStatusManager.Instance.ChangeAcceItemId(itemId);
				NorvaLixManager.Instance.UpdatePlayerAvatar();
			}
			else
			{
				GoeUserStatusManager.Instance.ChangeWeaponItemId(itemId);
				int job = GoeUserStatusManager.Instance.GetJobFromWeaponID(itemId);
				GoeUserStatusManager.Instance.SetJobID(job);
				NorvaLixManager.Instance.UpdatePlayerAvatar();
			}
		}
		else
		{
			
		}
		// The dialog is dismissed, and input released, whatever the error code.
		ShowQuickEquipDialog(false);
		isWaiting = false;
	}

	/// <summary>
	/// Mirror of QuickEquipProcess: the dialog is simply dismissed unless the upgraded item is the
	/// one currently equipped in its slot.
	/// </summary>
	private void NotQuickEquipProcess()
	{
		int itemId = selectedItemIcon.GetItemID();
		
		int category = GetCategoryID(itemId);
		if(category == 98)
		{
			if(itemId == GoeUserStatusManager.Instance.GetPrincessItemId())
			{
				isWaiting = true;
				CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinPostChangeEquip);
			}
			else
			{
				ShowQuickEquipDialog(false);
			}
		}
		else if(category == 97)
		{
			if(itemId == GoeUserStatusManager.Instance.GetAcceItemId())
			{
				CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinPostChangeEquip);
			}
			else
			{
				ShowQuickEquipDialog(false);
			}
		}
		else
		{
			if(itemId == GoeUserStatusManager.Instance.GetWeaponItemId())
			{
				isWaiting = true;
				CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinPostChangeEquip);
			}
			else
			{
				ShowQuickEquipDialog(false);
			}
		}
	}
	
	/// <summary>
	/// Path without level-up: after the delay the status becomes UpgradeSucess, so the finished
	/// slide ends in onCompleteShowDialog with upgradeLevelUp false and restarts the upgrade.
	/// </summary>
	IEnumerator ShowCommitResult(int secondes)
	{
		yield return new WaitForSeconds(secondes);
		this.updateProgressing(UpgradeStatus.UpgradeSucess);
		confirmUpgradeFinishedDialog.SetActiveRecursively(false);
		
		this.ShowDialogAnimation(2, true);
	}
	IEnumerator ShowLevelup(int secondes)
	{
		yield return new WaitForSeconds(secondes);
		this.updateProgressing(UpgradeStatus.UpgradeSucess);
		this.ShowDialogAnimation(3, true);
	}
	/// <summary>
	/// The UI is reset before the delay, while the level-up flag and the dialog container are only
	/// cleared after it.
	/// </summary>
	IEnumerator RestartUpgrade(int secondes)
	{
		RestUpgradeUI();
		yield return new WaitForSeconds(secondes);
		upgradeLevelUp = false;
		confirmDialogParent.SetActiveRecursively(false);
	}

	/// <summary>
	/// Instantiated under this scene for each level-up.
	/// </summary>
	public GameObject upgradePerformPrefab;
	void PlayUpgradePerform()
	{
		//call back
		int itemID = selectedItemIcon.GetInventoryInfo().itemId;
		int itemLevel = selectedItemIcon.GetInventoryInfo().itemLevel;
		
		GameObject o = GameObject.Instantiate(this.upgradePerformPrefab);
		o.transform.parent = this.transform;
		o.transform.localPosition = Vector3.zero;
		o.transform.localRotation = Quaternion.identity;
		o.transform.localScale = Vector3.one;
		GoeUpgradePerform p = o.GetComponent<GoeUpgradePerform>();
		// The perform object calls onCompleteShowDialog when it finishes. The status is switched
		// to UpgradeSucess right away, so that callback opens the quick-equip dialog, since
		// upgradeLevelUp is true.
		p.SetFinishEventReceiver(this.gameObject, "onCompleteShowDialog");
		//callbackのイベントは、うごきが完全に終わった後の処理のため、アニメーション中の値だけをとっている
		updateProgressing(UpgradeStatus.UpgradeSucess);
	}
	
	/// <summary>
	/// Copies the server result into local state: gold, then the base item's level, gauge, master
	/// flag and experience, then the remaining level, count, experience and master flag of each
	/// used material. Ids missing from InventoryInfoDict throw KeyNotFoundException.
	/// </summary>
	public void SaveUpgradeResultData()
	{
		int itemId = selectedItemIcon.GetItemID();
		UpgradeResultData r = GoeDynamicStatusManager.Instance.upgradeResultData;
		//Gold
		GoeUserStatusManager.Instance.SaveGold(r.after_gold);
		//Level etc..
		GoeInventoryInfo info = GoeUserStatusManager.Instance.InventoryInfoDict[itemId];
		info.itemLevel = r.refining_item_level;
		info.itemGage = r.refining_item_gage;
		info.itemMaster = r.refining_item_master_flag;
		info.itemExp = r.refining_item_exp;
		// Each entry is a Hashtable whose values are unboxed straight to int.
		ArrayList useItemDatas = r.itemSozai_data;
		for(int i = 0; i < useItemDatas.Count; i++){
			Hashtable data = (Hashtable)useItemDatas[i];
			int sozaiItemId = (int)data["item_id"];
			int sozaiItemLevel = (int)data["item_level"];
			int sozaiItemNum = (int)data["item_num"];
			int sozaiItemExp = (int)data["item_exp"];
			int sozaiMasterFlag = (int)data["master_flag"];
			GoeInventoryInfo infoSozai = GoeUserStatusManager.Instance.InventoryInfoDict[sozaiItemId];
			infoSozai.itemLevel = sozaiItemLevel;
			infoSozai.itemNum = sozaiItemNum;
			infoSozai.itemExp = sozaiItemExp;
			infoSozai.itemMaster = sozaiMasterFlag;
		}
	}

	/// <summary>
	/// Called when the master touch panel changes page: recomputes the range for the newly shown
	/// category and refreshes the arrows and bars.
	/// </summary>
	public void OnTouchPanelChanged(GameObject masterItemSelectTouchPanel)
	{
		if(categoryMasterList.Count == 0){
			return;
		}
		GoeTouchPanel sPanel = masterItemSelectTouchPanel.GetComponent<GoeTouchPanel>();

		int CategoryIndex = sPanel.currentIndexX * -1;
		int panelIndexY01 = sPanel.currentIndexY;
		int category = (int)(categoryMasterList[CategoryIndex]);

		List<GameObject> objs = this.CategoryMasterPanelListData[category] as List<GameObject>;
		
		int categoryCount = categoryMasterList.Count;
		int rowNum = (objs.Count-1)/(itemColumnNumber*onePageRowNumber) ;

		sPanel.moveRangeMin = new Vector2(sPanel.moveInterval.x*(-categoryCount+1), 0.0f);
		sPanel.moveRangeMax = new Vector2(0.0f, rowNum*sPanel.moveInterval.y);
		// Horizontal paging is only allowed from the top row; once scrolled down, the panel moves
		// vertically only.
		if(panelIndexY01 != 0){
			sPanel.moveDirection = new Vector2(0.0f, 1.0f);
		}else{
			sPanel.moveDirection = new Vector2(1.0f, 1.0f);
		}
		this.UpdateArrowBtnVisible(categoryMasterList.Count, CategoryIndex);
		this.ChangeMasterItemListScrollBar();
	}
	/// <summary>
	/// Unlike Update, this also sets the horizontal slider. Example: 17 panels give rowNum 3, a bar
	/// size of 1/3 and scrollValue |currentIndexY| / 2; 5 categories put index 2 at 0.5.
	/// </summary>
	private void ChangeMasterItemListScrollBar()
	{
		UISlider hSliderBar = sliderBarX[0];
		UIScrollBar vSliderBar = scrollBarY[0];
		if(!IsHorizontal()){
			hSliderBar = sliderBarX[1];
			vSliderBar = scrollBarY[1];
		}
		if(!initMasterItemListFlag){
			return;
		}
		
		if(categoryMasterList.Count > 0){
			hSliderBar.gameObject.SetActiveRecursively(true);
			vSliderBar.gameObject.SetActiveRecursively(true);

			int CategoryIndex = masterTouchPanelList[0].currentIndexX * -1;
			int category = (int)(categoryMasterList[CategoryIndex]);
			
			List<GameObject> objs = this.CategoryMasterPanelListData[category] as List<GameObject>;
			
			int categoryCount = categoryMasterList.Count;
			// Here rowNum counts pages including the first, hence the division by rowNum - 1
			// below.
			int rowNum = (objs.Count-1)/(itemColumnNumber*onePageRowNumber)+1;
			if(rowNum - 1 <=0 ){
				vSliderBar.barSize = 1.0f;
			}else{
				vSliderBar.barSize = 1.0f / (rowNum <= 0 ? 1 : rowNum);
			}
			if(categoryCount - 1 <= 0){
				hSliderBar.sliderValue = 0.0f;
			}else{
				hSliderBar.sliderValue = 1.0f * Mathf.Abs(masterTouchPanelList[0].currentIndexX) / (categoryCount - 1);
			}
			if(rowNum - 1 <=0){
				vSliderBar.scrollValue = 0.0f;
			}else{
				vSliderBar.scrollValue = 1.0f * Mathf.Abs(masterTouchPanelList[0].currentIndexY) / (rowNum - 1);
			}
		}else{
			//空っぽ
			hSliderBar.gameObject.SetActiveRecursively(false);
			vSliderBar.gameObject.SetActiveRecursively(false);
		}
	}

	//Burtton
	public void OnSliderChange(float sliderValue)
	{
		//アイテムリストがないので処理しない
		if(!initMasterItemListFlag){
			return;
		}

		if(progressStatus != UpgradeStatus.SelectMasterItem)
		{
			return;
		}


		GoeTouchPanel masterItemSelectTouchPanel = masterTouchPanelList[0].GetComponent<GoeTouchPanel>();
		
		// Converts the slider value to the nearest category index: with 4 categories, 0.6 gives
		// round(1.8) = 2. The panel jumps to that page's top row.
		int currentIndex = Mathf.RoundToInt(sliderValue * (this.categoryMasterList.Count - 1));
		
		// The index is negated because currentIndexX stores categories as 0, -1, -2 and so on.
		masterItemSelectTouchPanel.SetPanelPosByIndexXY(-currentIndex, 0);
		
		sliderBarX[0].sliderValue = sliderValue;
		sliderBarX[1].sliderValue = sliderValue;
		
		UpdateArrowBtnVisible(categoryMasterList.Count, currentIndex);
	}
	
	/*
	 * アップグレード中でない一段目の画面
	 */
	public void ReturnToSelectMasterItem()
	{
		//素材を全部消す
		foreach(GoeUpgradeItemIcon item in selectedSozaiItemTable.Values)
		{
			// Every chosen material icon is greyed out again, the selection is cleared, and the
			// summary is redrawn for the base item alone.
			item.SetNoMasterGrey();
		}
		selectedSozaiItemTable.Clear();
		UpdateGUI();
		updateProgressing(UpgradeStatus.SelectMasterItem);
	}
	
	public void GoToSelectItemSozai()
	{
		// The two button entry points only act in their own step, so a button pressed in the wrong
		// step does nothing.
		if(progressStatus == UpgradeStatus.SelectMasterItem)
		{
			GoToNextStep();
		}
	}
	public void GoToUpgrade()
	{
		if(progressStatus == UpgradeStatus.SelectSozai)
		{
			GoToNextStep();
		}
	}
	
	public void GotoPreCategory()
	{
		if(categoryMasterList.Count==0){
			return;
		}
		//slider値だけで移動
		if(Mathf.Abs(masterTouchPanelList[0].currentIndexX) == 0){
			return;
		}
		// Moving +1 in x raises currentIndexX toward 0, which is the previous category; the first
		// category ignores the request.
		masterTouchPanelList[0].MoveToNearTargetPos(1, 0);
	}
	public void GotoNextCategory()
	{
		if(categoryMasterList.Count==0){
			return;
		}
		//slider値だけで移動
		if(Mathf.Abs(masterTouchPanelList[0].currentIndexX) == categoryMasterList.Count - 1){
			return;
		}
		// Moving -1 in x goes to the next category; on the last category the request is ignored.
		masterTouchPanelList[0].MoveToNearTargetPos(-1, 0);
	}
	/*
	 * Popupのcallbackメソッド
	 */
	private void PopupMasterItemIsMaxRank() 
	{
		// The level cap is passed as the popup's only argument.
		ArrayList Arr = new ArrayList();
		Arr.Add(MaxUpgradeLevel);
		CallBack.CallBack	callback = new CallBack.CallBack(PopupClose);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000057, Arr);
	}
	
	private void PopupNoEnoughMoney() 
	{
		// Closing this popup slides back to the material step through PopupRetunToSelectSozai.
		CallBack.CallBack	callback = new CallBack.CallBack(PopupRetunToSelectSozai);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000006, null);
	}
	private void PopupGageMax() 
	{
		CallBack.CallBack	callback = new CallBack.CallBack(PopupClose);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000007, null);
	}
	private void PopupNoSelectSozaiItem() 
	{
		CallBack.CallBack	callback = new CallBack.CallBack(PopupClose);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000008, null);
	}
	private void PopupRetunNoSelectMasterItem() 
	{
		CallBack.CallBack	callback = new CallBack.CallBack(PopupClose);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000009, null);
	}
	private void PopupRetunUpgradeFailed()
	{
		//再試行禁止にするため
		CallBack.CallBack	callback = new CallBack.CallBack(PopupCloseToMenu);
		// Closing the failure popup leaves through TapBackButton.
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000010, null);
	}
	private void PopupRetunToSelectSozai(NorvaLix.CallBackType Type)
	{
		// Removes the popup, hides the rare dialog and reverses the commit-dialog slide back to
		// the material step.
		GoePopUpManager.Instance.RemoveDialog();
		confirmRareItemDialog.SetActiveRecursively(false);
		ReturnStep5ToStep2();
	}
	
	private void PopupClose(NorvaLix.CallBackType Type) 
	{
		GoePopUpManager.Instance.RemoveDialog();
	}
	private void PopupCloseToMenu(NorvaLix.CallBackType Type) 
	{
		GoePopUpManager.Instance.RemoveDialog();
		TapBackButton();
	}

	/*
	 * アップグレード初期化メソッド
	 */
	private void RestUpgradeUI()
	{
		// Returns the screen to the master step after an upgrade or cancellation and clears every
		// progress flag.
		ShowItemStar(0);
		if(selectedItemIcon != null){
			// Gold is re-read because SaveUpgradeResultData stored the new balance.
			currentGold = GoeUserStatusManager.Instance.GetGold();
			Step3_Label_CurrentGold[0].text = "" + currentGold;
			Step3_Label_CurrentGold[1].text = "" + currentGold;
			selectedItemIcon.CheckIconSet(false);
			//ここの順番はまちがえると、見た目が来になってしまう。
			if(this.upgradeLevelUp){
				// After a level-up the item's master flag is cleared locally, which makes
				// ChangeSelectedMasterItem refuse it until the flag is set again.
				this.selectedItemIcon.GetInventoryInfo().itemMaster = 0;
				this.selectedItemIcon.SetNoMasterGrey();
				this.selectedItemIcon.UpdateLevelup();
				this.upgradeLevelUp = false;
			}
		}
		// The selection is cleared before UpdateGUI, so the summary goes blank, and
		// ReturnToSelectMasterItem then switches to the master step.
		selectedItemIcon = null;
		this.UpdateGUI();
		this.ReturnToSelectMasterItem();
		isConfirmDialogShowed = false;
		isProcessingUpgrade = false;
		isWaiting = false;
	}
	
	private void DestroyListItem(List<GameObject> objList)
	{
		for(int i = 0; i < objList.Count; i++)
		{
			Destroy(objList[i]);
		}
	}
}
