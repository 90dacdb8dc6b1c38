/*
 * Shows a full-screen preview of a list of items, one page at a time, for several host screens
 * chosen by SceneType. DrawItemPreView stores the id list and opens the mask. UpdateItemPreView
 * then reads each item's itemdatas row, picks a layout by category through one of the Set*
 * methods, and builds the icon and, for characters, weapons and princess items, a 3D avatar under
 * modelAttachTransform. Arrow taps, flicks and drags all end in StartMoveList, whose two
 * coroutines slide the frame out, rebuild the page and slide it back in while isMoveList blocks
 * further input. Touch input comes through static events subscribed in OnEnable. Closing reverses
 * the tweens and, through NonActive, closes the mask and sends EndFunction to EndTarget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One instance serves every host screen; SceneType decides which host flag gates input and which
/// extras, such as the skill preview button or the characteristic popup, appear.
/// </summary>
public class GoeSlotScene2ItemPreView : MonoBehaviour
{
//////////////////////////////////////////////////////////
	//Object
//////////////////////////////////////////////////////////
	public GameObject PreViewMask;

	public UILabel labelItemNameCategory;
	public UISprite labelItemNameCategoryBase;

	public UILabel labelItemName;
	public UILabel labelItemPower;
	public UILabel labelItemExp;

	public UILabel ExpTitle;
	public UILabel PointTitle;
	public UILabel RateTitle;

	public UILabel SKillName;
	public UILabel CharaAtkLabel;
	public UILabel CharaHPLabel;

	public UILabel labelPrincessItem;

	public UILabel ArrowLLabel;
	public UILabel ArrowRLabel;

	public UILabel UpHyphon;
	public UILabel DownHyphon;

	public UILabel SearchCategory;
	public UILabel SearchParam;

	public UISprite spritePower;

	public UISprite baseTitle;

	public UIPanel[] SkillPreViewPanel;
	public UIPanel CharaParamPanel;
	public UIPanel ArrowLPanel;
	public UIPanel ArrowRPanel;
	public GoePrincessParam PrincessParamDress;

	public UISprite[] ParamBG;
	public UISprite SearchBG1;
	public UISprite SearchBG2;
	public UILabel LabelSupporterEvolution;
	public UILabel PrincessSkillName;
	public UILabel NeedKickCount;

	public GameObject guiTopObject;

	public GameObject guiBackButton;

	public GameObject skillPreviewButton;

	public GameObject BG;

	public Transform SkillPreViewTrans;

	public BoxCollider ArrowLCollider;
	public BoxCollider ArrowRCollider;
	public BoxCollider[] SkillPreViewCollider;

	public TweenPosition FrameTween;

	/// <summary>
	/// Pooled icon for the current page. It is returned to GoeIconPoolManager before a new one is
	/// made and again in OnDisable, so each page holds at most one icon.
	/// </summary>
	GameObject ItemIcon;
	[SerializeField]
	public GameObject iconBase;

	//特性ホップアップ用
	public GameObject CharacteristicInfoPrafab;
	public GameObject CharacteristicInfoRoot;
	/// <summary>
	/// Popup instance made from CharacteristicInfoPrafab. It is destroyed and rebuilt on each page
	/// change and destroyed in OnDestroy.
	/// </summary>
	protected GameObject CharacteristicInfo;
	/// <summary>
	/// Weapon shown in the avatar's hand. SetWeapon and SetChara set it, and the skill preview and
	/// its label callback read it.
	/// </summary>
	private int weaponItemID;
	public string powerSpriteName;
	public string heartSpriteName;
	/// <summary>
	/// Current yaw of the avatar in degrees. It is reset to angleY per page, then overwritten by
	/// AvatarSetting from the table when the job has a row, so that dragging continues from the
	/// angle actually shown.
	/// </summary>
	private float rotAnglePlayer;

	// Item ID List
	int[] FeaturedProductItemID;

	/// <summary>
	/// Degrees per unit of horizontal touch delta per second. With 200, a delta of 3 at 0.016 s per
	/// frame aims 9.6 degrees away.
	/// </summary>
	public float rotationSpeed = 200f;

	public Transform modelAttachTransform;
	public Vector3 modelPositionPC;
	public Vector3 modelPositionPrincess;
	/// <summary>
	/// Only the x component is read, and it sets both of the first two scale arguments in
	/// AvatarSetting.
	/// </summary>
	public Vector3 modelScale;
	/// <summary>
	/// Default yaw used when the job has no row in mst_npc_equip_allow_item_categories.
	/// </summary>
	public float angleY;

	/// <summary>
	/// Base x scale of the title background before the per-character width is added in
	/// SetTitleBaseLength.
	/// </summary>
	public int defaultTitleSize = 100;

	public GoeSlotScene2 SlotScene;
	public GoeTicketCampainPopUp TicketCampainPopUp;
	public GoeCasinoPrizeExChange CasinoPrizeExChange;
	public GoeListItemCollection ListItemCollection;
	public GoeDropItemWithStageList DropItemWithStageList;
	public BriterenPackageFrameManager PackageFrameManager;

	public TweenPosition tweenPreview;
	public TweenPosition tweenPreviewBackButton;

	public GoeMaskAnimation ma;

	public UIAnchor BackButtonAnchor;

	//特性ホップアップ用
	BriterenCharacteristicInfo CharacteristicInfoScr;

//////////////////////////////////////////////////////////
	//enum / flag
//////////////////////////////////////////////////////////
    public enum SCENE_TYPE { SLOT, TICKET_CAMPAIN, EXCHANGE_ITEM, COLLECTION ,DROP_ITEM_LIST, PACKAGE_FRAME };
	/// <summary>
	/// Set per host in the scene. It picks which host object TapOKCheck and TapOKCheckArrow consult
	/// and how TapMaskScreen reacts.
	/// </summary>
	public SCENE_TYPE SceneType;

	public bool TestFlag;

	/// <summary>
	/// Set once the back tap starts closing. While it is set, TapSkillPreview does nothing, so the
	/// preview cannot be reopened during the close tween.
	/// </summary>
	bool WaitBackButton;
	/// <summary>
	/// True between TapScreen and the next touch up or cancel. While it is true, drag deltas rotate
	/// the avatar instead of moving the page frame.
	/// </summary>
	bool TapRotationArea;
	/// <summary>
	/// True while NorvaLixManager runs the skill preview. It blocks paging input and routes the
	/// back button to TouchSkillPreviewPause instead of closing.
	/// </summary>
	bool DrawSkillPreVirw;

	/// <summary>
	/// Set when the preview opens and again at the start of a back tap, and cleared by
	/// EndMainTween. While it is set, TapBackButton returns at once.
	/// </summary>
	bool WaitInitItemPreViewFlg;

	/// <summary>
	/// Zero-based page shown now. It is always clamped to 0..MaxIndex-1 before StartMoveList runs.
	/// </summary>
	public int NowIndex;
	/// <summary>
	/// Number of leading non-zero ids in FeaturedProductItemID, counted by DrawItemPreView. Values
	/// of 1 or less disable arrows, drag and flick paging.
	/// </summary>
	public int MaxIndex;

	/// <summary>
	/// True from the start of a page move until its last coroutine ends. It rejects drags, flicks
	/// and skill preview taps in the meantime.
	/// </summary>
	bool isMoveList;

	/// <summary>
	/// Set by SceneTap when a press begins and cleared when a page move finishes. TapOKCheck
	/// requires it, so a drag must start with a press on this view.
	/// </summary>
	bool DownInput;
	/// <summary>
	/// Horizontal drag distance since the last page move. It follows the finger on the frame and is
	/// compared with 100 in CheckNextMove.
	/// </summary>
	float MoveOffset;
	/// <summary>
	/// A press counts as a tap only if released sooner than this many seconds after SceneTap and
	/// within tapApprovalDistance pixels of the press point.
	/// </summary>
	public float tapApprovalTime;
	public float tapApprovalDistance;
	Vector3 pressPosition;
	/// <summary>
	/// Time.time recorded by SceneTap. It is compared with the release time in the tap checks.
	/// </summary>
	float pressTime
	{
		get;set;
	}
	/// <summary>
	/// Avatar built for the current page, or null for layouts without a model. DeleteAvatar
	/// destroys it through GoeAvatarManager and nulls it.
	/// </summary>
	BriterenAvatar Ava
	{
		get;set;
	}
	
	/// <summary>
	/// Item category of the current page. SettingItemIcon, the skill preview and SetPreviewInfoType
	/// read it after UpdateItemPreView stores it.
	/// </summary>
	int Category
	{
		get;set;
	}
	
	/// <summary>
	/// Job id derived from the item. SetChara overwrites it with the character id, and it keys the
	/// avatar view data, rotation row and skill level lookups.
	/// </summary>
	int Job
	{
		get;set;
	}
	
	/// <summary>
	/// Asset path of the sound PalySE plays on each arrow page turn.
	/// </summary>
	public string sePath;

	/// <summary>
	/// Name passed to GoeAvatarManager for every avatar this view creates.
	/// </summary>
	public string avatarName = "ItemCollectionModel";
	
	public float volume = 1.0f;
	public float pitch = 1.0f;

	/// <summary>
	/// Optional extra info panel. Every use checks it for null first.
	/// </summary>
	public GoeCollectionItemPreviewInfo goeCollectionItemPreviewInfo;
	/// <summary>
	/// Layout choice for the info panel. UpdateItemPreView sets it through one of its methods per
	/// category, and SetPreviewInfoType applies it.
	/// </summary>
	public GoeCollectionItemPreviewInfo.Param goeCollectionItemPreviewInfoParam;

	public GameObject SupporterRoot;
	public UILabel SupporterName;
	public UILabel SupporterType;
	public UILabel SupporterLV;
	public UILabel SupporterSkill;
	public UILabel SupporterAtk;
	public UILabel SupporterHP;

	public GameObject MemberPlusOneRoot;
	public UILabel MemberPlusOneText;

	/// <summary>
	/// Receiver of the close notification. NonActive sends EndFunction to it with this GameObject
	/// as the argument when both are set.
	/// </summary>
	public GameObject EndTarget;
	public string EndFunction;

	public GameObject ParamTOP;
	public GameObject EXPTOP;
	public GameObject SKillNameTOP;
	public GameObject KickCountTOP;

	/// <summary>
	/// Positions of the parameter row, the exp row and the icon for ordinary items. Category 98
	/// items move the rows to zero and the icon to SkillItemIconPos to make room for the skill name
	/// and kick count rows.
	/// </summary>
	private Vector3 NormalParamPos = new Vector3(0.0f, -27.0f, 0.0f);
	private Vector3 NormalEXPPos = new Vector3(0.0f, -32.0f, 0.0f);
	private Vector3 NormalItemIconPos = new Vector3(0.0f, 0.0f, -100.0f);
	private Vector3 SkillItemIconPos = new Vector3(0.0f, -11.0f, -100.0f);

	private Vector3 ItemNamePos = new Vector3(91.0f, 165.0f, 0.0f);
	private Vector3 ItemNamePosSearch = new Vector3(91.0f, 170.0f, 0.0f);
//////////////////////////////////////////////////////////
	//Unity Event
	void Awake()
	{
		// A fresh Param is created here so that UpdateItemPreView can call its layout methods
		// before any panel type is applied.
		goeCollectionItemPreviewInfoParam = new GoeCollectionItemPreviewInfo.Param();
		// The back button's anchor is bound to the shared UI camera. The anchor is optional, hence
		// the null check.
		UIAnchor Anchor = guiBackButton.GetComponent<UIAnchor>();
		if(Anchor != null)
		{
			Anchor.uiCamera = GoeSceneManager.Instance.UICamera;
		}

		// Cleared on every load, whatever the scene serialised.
		TestFlag = false;
	}

	void OnEnable()
	{
		// Each handler added here is removed by the matching line in OnDisable. Both sides build
		// delegates from the same instance methods, so the removals match and a disabled view
		// stops receiving touches.
		BriterenInputManager.inputTouchMoveDeltaEvent   += new System.Action<Vector2>(this.inputTouchMoveDeltaEvent);
		BriterenInputManager.inputTouchUpEvent          += new System.Action<Vector2>(this.inputTouchUpEvent);
		BriterenInputManager.inputTouchCancelEvent      += new System.Action<Vector2>(this.inputTouchCancelEvent);
		BriterenInputManager.inputTouchFlickEvent       += new System.Action<Vector2>(this.inputTouchFlickEvent);

		// NorvaLixManager calls this while a skill preview loops, so the skill name label tracks
		// the weapon and loop index being shown.
		NorvaLixManager.Instance.UpdateSkillPreviewLabelCallback += OnUpdateSkillPreviewLabel;
	}

	/// <summary>
	/// Handlers are removed before the avatar and icons are released, so no input event arrives for
	/// a view that is being torn down. NorvaLixManager is checked for null because it may already
	/// be destroyed at shutdown.
	/// </summary>
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent   -= new System.Action<Vector2>(this.inputTouchMoveDeltaEvent);
		BriterenInputManager.inputTouchUpEvent          -= new System.Action<Vector2>(this.inputTouchUpEvent);
		BriterenInputManager.inputTouchCancelEvent      -= new System.Action<Vector2>(this.inputTouchCancelEvent);
		BriterenInputManager.inputTouchFlickEvent       -= new System.Action<Vector2>(this.inputTouchFlickEvent);

		if(NorvaLixManager.Instance != null){
			NorvaLixManager.Instance.UpdateSkillPreviewLabelCallback -= OnUpdateSkillPreviewLabel;
		}

		// The avatar and both icon sets are released here, so re-enabling the view shows nothing
		// until DrawItemPreView builds a page again.
		DeleteAvatar();

		if(goeCollectionItemPreviewInfo != null) {
			goeCollectionItemPreviewInfo.RecyclingIcon();
		}

		if(ItemIcon != null)
		{
			if(GoeIconPoolManager.Instance != null) GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			ItemIcon = null;
		}
	}

	void OnDestroy()
	{
		// TapSkillPreview turns on the second UI camera, so it is switched off here in case the
		// view is destroyed mid-preview. Both managers may already be gone, hence the null checks.
		if(GoeSceneManager.Instance != null
		   && GoeSceneManager.Instance.UICamera2 != null)
		{
			GoeSceneManager.Instance.UICamera2.SetActive(false);
		}

		//特性ホップアップ用
		if(CharacteristicInfoScr != null){
			CharacteristicInfoScr.FoecrDeleateCharacteristicInfoText();
			CharacteristicInfoScr.RecycleCharacteristicIcon();
			CharacteristicInfoScr = null;
		}

		if (CharacteristicInfo != null) {
			DestroyObject(CharacteristicInfo);
			CharacteristicInfo = null;
		}
	}
	
	/// <summary>
	/// When the preview is open it is paused and restarted, so NorvaLixManager rebuilds it for the
	/// new screen orientation. Pause can return early if the preview has not initialised, but the
	/// restart still runs.
	/// </summary>
	public void ChangeScreenRotation()
	{
		if( DrawSkillPreVirw )
		{
			TouchSkillPreviewPause();
			TapSkillPreview();
		}
	}
//////////////////////////////////////////////////////////
	//main func
	public void InitItemPreView()
	{
		// Puts the view in its closed state. The mask is hidden and every skill preview panel and
		// collider is turned off, so nothing captures taps until DrawItemPreView opens it.
		PreViewMask.SetActive(false);
		for(int i = 0; i < SkillPreViewPanel.Length; i++)
		{
			SkillPreViewPanel[i].enabled = false;
		}
		for(int i = 0; i < SkillPreViewCollider.Length; i++)
		{
			SkillPreViewCollider[i].enabled = false;
		}
	}
	
	/// <summary>
	/// Opens the preview on the first id of the list. The list ends at its first zero entry.
	/// </summary>
	public void DrawItemPreView(int[] _FeaturedProductItemID)
	{
		FeaturedProductItemID = _FeaturedProductItemID;
		WaitBackButton = false;

		NowIndex = 0;
		MaxIndex = 0;
		// The count stops at the first zero, so entries after it are never shown. For example
		// {101, 205, 0, 330} gives MaxIndex 2.
		for(int i = 0; i < FeaturedProductItemID.Length; i++)
		{
			if(FeaturedProductItemID[i] != 0)
			{
				MaxIndex++;
			}
			else
			{
				break;
			}
		}

		// An empty list, or one starting with 0, closes at once through NonActive, which still
		// notifies EndTarget.
		if(MaxIndex <= 0)
		{
			NonActive();
			return;
		}

		PreViewMask.SetActive(true);

		// The mask opens before the tweens play, and arrows and page labels are refreshed before
		// the first page is built from index 0.
		GoeMaskManager.Instance.OpenMask( ma , 0.2f ,0.78f);

		tweenPreview.Play(true);
		tweenPreviewBackButton.Play(true);


		UpdateArrow();
		UpdatePageNum();
		UpdateItemPreView(FeaturedProductItemID[0]);
		// Blocks the back button until EndMainTween clears it, so the open tween cannot be
		// reversed halfway.
		WaitInitItemPreViewFlg = true;
	}
	
	void EndMainTween()
	{
		WaitInitItemPreViewFlg = false;
	}
	
	void UpdateItemPreView(int id)
	{
		// Rebuilds the whole page for one item id. An id missing from itemdatas logs an error and
		// leaves the previous page's widgets as they were.
		GoeTableData DataTable1 = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if(DataTable1.ContainsId(id) == false){GoeLogManager.Instance.LogError("ItemDataError"); return;}

		// Job is taken from the id before any layout runs. The local Category shadows the
		// property, so it is copied to this.Category for SettingItemIcon and the skill preview,
		// which read the field.
		Job = GoeUserStatusManager.Instance.GetJobFromWeaponID(id);
		int Category = DataTable1.GetIntFromId(id,"category");
		this.Category = Category;

		// The category label and its background sprite are updated together. The sprite is
		// optional.
		string sCategory = GoeGenericFunction.Instance.GetCategoryText(Job,Category,id);
		if( labelItemNameCategoryBase != null ) {
			GoeGenericFunction.Instance.UpdateLabelAndSpriteBase(sCategory, labelItemNameCategory, labelItemNameCategoryBase.transform);
		}

		int ItemNameTextID = DataTable1.GetIntFromId(id,"text");
		labelItemName.text = GoeDataTableManager.Instance.GetText(ItemNameTextID);

		// かぼちゃ君、金タマゴごろん、決意のハチマキのタイトルはスケール変更
		if (id == 226 || id == 228 || id == 256) {
			// These three ids and category 257 get their own title sizing. Every other item is
			// reset to 21, so a previous page's scale does not carry over.
			labelItemName.transform.localScale = new Vector3(19.0f, 21.0f, 21.0f);
		}
		else if( Category == 257 ) {
			GoeGenericFunction.Instance.AdjustmentTextFontSize(labelItemName, 21.0f, 250.0f, 18.0f);
		}
		else {
			labelItemName.transform.localScale = new Vector3(21.0f, 21.0f, 21.0f);
		}

		int ItemLv = 0;
		int ItemExp = 0;
		// Level and exp come from the player's inventory only in the collection scene. Elsewhere
		// both stay 0, so level-0 columns are read.
		if( SceneType == SCENE_TYPE.COLLECTION )
		{
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(id);
			if(info != null)
			{
				ItemLv = info.itemLevel;
				ItemExp = info.itemExp;
			}
		}

		// Column names are built from the level, e.g. level 3 reads expball_lv3 and power_lv3. The
		// label shows owned exp over that row's cap.
		int MaxExpLv = DataTable1.GetIntFromId(id,"expball_lv" + ItemLv.ToString());
		labelItemExp.text = ItemExp.ToString() + "/" + MaxExpLv.ToString();
		
		// Value shown as the item's power or heart bonus for weapons, accessories and princess
		// items.
		int paraname = DataTable1.GetIntFromId(id,"power_lv" + ItemLv.ToString());

		// Reset before the layout builds an avatar, so a new page starts unrotated. AvatarSetting
		// may then replace it with the table angle.
		rotAnglePlayer = angleY;
		
		// The icon must be built after this.Category is set, because SettingItemIcon reads it to
		// hide the Z icon.
		SettingItemIcon(id, ItemLv);
		
		// Turned on by default. Layouts without a 3D model turn it off again in their branches.
		BG.SetActive(true);
		
		// Branches are tested in order, so an item matching several category checks takes the
		// first. Each branch picks a Set* layout that switches every shared widget on or off, and
		// one info panel type.
		if(Category == 0)
		{
			SetChara(id);
			goeCollectionItemPreviewInfoParam.Default();
		}
		else if(Category == 98)
		{
			// Princess dress items are shown with no accessories.
			SetPrincess(id, paraname, Category, 0, 0, ItemLv);
			goeCollectionItemPreviewInfoParam.Princess();
		}
		else if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(Category))
		{
			// In the collection the accessory is put on the princess the player uses now.
			// Elsewhere a fixed princess id is used. The accessory item itself is passed as acce1.
			if(SceneType == SCENE_TYPE.COLLECTION)
			{
				GoeCharacterInfo info = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
				SetPrincessAccse(info.princessItemId, paraname, Category, id, 0);
			}
			else
			{
				SetPrincessAccse(980000, paraname, Category, id, 0);
			}
			goeCollectionItemPreviewInfoParam.Default();
		}
		else if(Category == 97)
		{
			SetAccessary(id,paraname);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if(GoeGenericFunction.Instance.WeaponCategoryCheck(Category))
		{
			// Outside the collection the skill level stays 5.
			int itemLv = 5;
			if(SceneType == SCENE_TYPE.COLLECTION)
			{
				// For categories 800 and above, the inventory entry keyed by Job supplies a level
				// that is mapped through the levelups table's t_npc_skilllv column. A missing
				// entry keeps 5.
				if( Category >= 800 )
				{
					GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo( Job );
					if( info != null ) {
						itemLv = GoeDataTableManager.Instance.GetIntFromLabel( "levelups", info.itemLevel, "t_npc_skilllv" );
					}
				}
				else
				{
					// Player skill levels are read with Job - 1, so job 1 uses index 0.
					itemLv = GoeUserStatusManager.Instance.GetSkillLevel(Job - 1);
				}
			}

			// For categories 800 and above, Job + 200 is passed to SetWeapon, and that value is
			// what SetWeapon compares with 800 to choose an NPC avatar.
			if( Category >= 800 )
			{
				SetWeapon(id, Job+200,paraname, itemLv);
			}
			else
			{
				SetWeapon(id, Job,paraname, itemLv);
			}
			goeCollectionItemPreviewInfoParam.Default();
		}
		else if (GoeGenericFunction.Instance.MixedSucssesUpItemCategoryCheck(Category))
		{
			SetMixedSucssesUpItem(id);
			BG.SetActive(false);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if (GoeGenericFunction.Instance.UltimateMaterialCategoryCheck(Category))
		{
			SetUltimateMaterial();
			BG.SetActive(false);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if (GoeGenericFunction.Instance.UpgradeCategoryCheck(Category) || GoeGenericFunction.Instance.SupporterUpgradeStoneCategoryCheck(Category))
		{
			SetUpgradeBall(id);
			BG.SetActive(false);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if (GoeGenericFunction.Instance.RecipeCategoryCheck(Category))
		{
			BG.SetActive(false);
			SetOther();
			goeCollectionItemPreviewInfoParam.Recipe(id);
		}
		else if (GoeGenericFunction.Instance.SupporterCategoryCheck(Category))
		{
			BG.SetActive(false);
			SetSupporter(id);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if (GoeGenericFunction.Instance.SearchMapCategoryCheck(Category))
		{
			SetSearchMap();
			BG.SetActive(false);
			goeCollectionItemPreviewInfoParam.Search();
		}
		else if (GoeGenericFunction.Instance.AuxiliaryItemCategoryCheck(Category))
		{
			SetAuxiliaryItem(id);
			BG.SetActive(false);
			goeCollectionItemPreviewInfoParam.Search();
		}
		else if (GoeGenericFunction.Instance.SupporterEvolutionMaterialCategoryCheck(Category))
		{
			SetSupporterEvolutionMaterial(id);
			BG.SetActive(false);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if(Category == 257)
		{
			BG.SetActive(false);
			SetMemberPlusOne(id);
			goeCollectionItemPreviewInfoParam.PlusOne();
		}
		else
		{
			BG.SetActive(false);
			SetOther();
			goeCollectionItemPreviewInfoParam.Center();
		}

		// Category 98 pages show the skill name and kick count rows and lower the icon. Every
		// other page hides them and restores the normal positions, so the layout never leaks
		// between pages.
		if(Category == 98)
		{
			SKillNameTOP.SetActive(true);
			KickCountTOP.SetActive(true);
			ParamTOP.transform.localPosition = Vector3.zero;
			EXPTOP.transform.localPosition = Vector3.zero;
			iconBase.transform.localPosition = SkillItemIconPos;
		}
		else
		{
			SKillNameTOP.SetActive(false);
			KickCountTOP.SetActive(false);
			ParamTOP.transform.localPosition = NormalParamPos;
			EXPTOP.transform.localPosition = NormalEXPPos;
			iconBase.transform.localPosition = NormalItemIconPos;
		}

		// Applied after every branch, so the info panel always matches the layout chosen above.
		SetPreviewInfoType();

		// 特性の説明を表示
		CreateCharacteristicInfo(id, Category);
	}

	/// <summary>
	/// Builds the characteristic popup for the item. Only the slot and prize exchange scenes show
	/// it.
	/// </summary>
	void CreateCharacteristicInfo(int _JobID, int category)
	{
		if( SceneType != SCENE_TYPE.SLOT && SceneType != SCENE_TYPE.EXCHANGE_ITEM ) {
			//スロット・カジノ景品交換以外では特性の説明を表示しません
			return;
		}

		//前に作られた特性を除去します
		if( CharacteristicInfoScr != null ){
			// The previous page's popup is recycled and destroyed first, so one popup exists at a
			// time.
			CharacteristicInfoScr.RecycleCharacteristicIcon();
			CharacteristicInfoScr = null;
		}

		if (CharacteristicInfo != null) {
			DestroyObject(CharacteristicInfo);
			CharacteristicInfo = null;
		}

		// If the prefab has no BriterenCharacteristicInfo, the new instance is destroyed and no
		// popup shows for this page.
		CharacteristicInfo = Instantiate(CharacteristicInfoPrafab);
		if (CharacteristicInfo == null)
			return;
		CharacteristicInfoScr = CharacteristicInfo.GetComponent<BriterenCharacteristicInfo>();
		if (CharacteristicInfoScr == null) {
			DestroyObject (CharacteristicInfo);
			return;
		}

		// Parented under CharacteristicInfoRoot with unit scale and zero offset, so the prefab's
		// own transform does not shift it.
		CharacteristicInfo.transform.parent = CharacteristicInfoRoot.transform;
		CharacteristicInfo.transform.localScale = Vector3.one;
		CharacteristicInfo.transform.localPosition = Vector3.zero;

		// The item id is passed as the first argument, with 0 as the second.
		CharacteristicInfoScr.CreateCharacteristicInfo(_JobID, 0);
	}

	/// <summary>
	/// Supporter layout. It hides the shared parameter widgets and the item name, fills every
	/// supporter field with a placeholder, then overwrites them from the supporter's level-1 row
	/// when it exists.
	/// </summary>
	void SetSupporter(int supID)
	{
		SupporterRoot.SetActive(true);
		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		labelItemExp.text = string.Empty;
		labelItemName.text = string.Empty;
		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		ParamBG[0].enabled = false;
		ParamBG[1].enabled = false;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;

		// Placeholders are written first, so a supporter without a level-1 row still shows all
		// fields, with %d replaced by the placeholder.
		string Invisible = GoeDataTableManager.Instance.GetText(4000052);
		SupporterName.text = Invisible;
		SupporterLV.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d",Invisible);
		SupporterAtk.text = Invisible;
		SupporterHP.text = Invisible;
		SupporterType.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d",Invisible);
		SupporterSkill.text = Invisible;
		SupporterSkill.transform.localScale = new Vector3(25.0f, 25.0f, 1.0f);

		// The level-1 row id comes from the supporter id, and the max level from the rank in
		// itemdatas.
		GoeTableData DataTable1 = GoeDataTableManager.Instance.GetTableData("supporter_data");
		int supLvID = GoeDataTableManager.Instance.GetSupporterDataID(supID,1);
		int supRank =  GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", supID, "rank");
		int supMax =  GoeGenericFunction.Instance.GetSupporterMaxLevel(supRank);

		if(DataTable1.ContainsId(supLvID))
		{
			SupporterName.text = GoeDataTableManager.Instance.GetText(DataTable1.GetIntFromId(supLvID ,"name_text_id"));
			// The level reads as level 1 over the rank's max level, e.g. with a max of 40 the %d
			// text gets 1 followed by /40.
			SupporterLV.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", "1") + "/" + supMax.ToString();
			SupporterAtk.text = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, 1, true, false).ToString();
			SupporterHP.text = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, 1, false, false).ToString();
			SupporterType.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", GoeGenericFunction.Instance.GetSupporterType(supID));
			SupporterSkill.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(supID, 1);

			int SkillNum = DataTable1.GetIntFromId(supLvID ,"skill");

			// A skill value of 3 shrinks the label from 25 to 23. The 25 set above is the default
			// for every other value.
			if( SkillNum == 3 )
			{
				SupporterSkill.transform.localScale = new Vector3(23.0f, 23.0f, 1.0f);
			}
		}
	}
	
	/// <summary>
	/// Fallback layout for items with no parameters. The power, exp and search widgets are off,
	/// both hyphens and both parameter backgrounds are on, and every model and special panel is
	/// hidden.
	/// </summary>
	void SetOther()
	{
		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = true;
		DownHyphon.enabled = true;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		labelItemExp.text = string.Empty;
		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		SupporterRoot.SetActive(false);
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;
	}

	/// <summary>
	/// Hides every parameter widget and shows the member plus one panel. Its text id is a base id
	/// from GoeDynamicStatusManager plus the item id, so each item needs a text row at that offset.
	/// </summary>
	void SetMemberPlusOne(int id)
	{
		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		labelItemExp.text = string.Empty;
		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		SupporterRoot.SetActive(false);
		ParamBG[0].enabled = false;
		ParamBG[1].enabled = false;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		MemberPlusOneRoot.SetActive(true);
		LabelSupporterEvolution.enabled = false;

		// テキスト
		MemberPlusOneText.text = GoeDataTableManager.Instance.GetText(GoeDynamicStatusManager.Instance.MemberPlusOneExplanatoryTextID + id);
	}

	/// <summary>
	/// The point title and one hyphen are shown.
	/// </summary>
	void SetUpgradeBall(int itemId)
	{
		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = true;
		RateTitle.enabled = false;
		labelPrincessItem.enabled = false;
		CharaParamPanel.enabled = false;
		UpHyphon.enabled = true;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;

		// The label reads "+", the refining value and a suffix text, e.g. a value of 30 gives +30
		// followed by that text.
		int refiningValue = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "refining_value");
		labelItemExp.text = "+" + refiningValue.ToString() + GoeDataTableManager.Instance.GetText(2017016);

		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		SupporterRoot.SetActive(false);
	}

	void SetMixedSucssesUpItem(int itemId)
	{
		GoeTableData ItemDataTable = GoeDataTableManager.Instance.GetTableData("itemdatas");

		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = true;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = true;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;

		// The rate read for the item replaces %d in the template text.
		string Template = GoeDataTableManager.Instance.GetText(2008538);
		int SuccessRateUp = 0;
		// The rate comes back through the out parameter. It stays 0 if the helper does not set it.
		GoeGenericFunction.Instance.GetItemTableDataRateVaule(GoeGenericFunction.DataType.DaiseikouStone,null,ItemDataTable,itemId,0,true,out SuccessRateUp);

		labelItemExp.text = Template.Replace("%d",SuccessRateUp.ToString());

		SupporterRoot.SetActive(false);
	}

	/// <summary>
	/// Layout for ultimate materials. It shows only the hyphens and parameter backgrounds, and
	/// empties the exp text.
	/// </summary>
	void SetUltimateMaterial()
	{
		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = true;
		DownHyphon.enabled = true;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		labelItemExp.text = string.Empty;
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		
		
		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		SupporterRoot.SetActive(false);
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;
	}

	/// <summary>
	/// Search layout. It shows the search category label with "-" as its value, and turns on the
	/// search backgrounds instead of the parameter ones.
	/// </summary>
	void SetSearchMap()
	{
		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = true;
		SearchParam.enabled = true;
		labelItemExp.text = string.Empty;
		ParamBG[0].enabled = false;
		ParamBG[1].enabled = false;
		SearchBG1.enabled = true;
		SearchBG2.enabled = true;
		
		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		SupporterRoot.SetActive(false);
		SearchCategory.text = GoeDataTableManager.Instance.GetText(4000247);
		SearchParam.text = "-";
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;
	}

	/// <summary>
	/// Same layout as SetSearchMap, but the value comes from the item's row in mst_search_items.
	/// </summary>
	void SetAuxiliaryItem(int itemId)
	{
		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		labelPrincessItem.enabled = false;
		CharaParamPanel.enabled = false;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = true;
		SearchParam.enabled = true;
		ParamBG[0].enabled = false;
		ParamBG[1].enabled = false;
		SearchBG1.enabled = true;
		SearchBG2.enabled = true;
		labelItemExp.text = string.Empty;
		
		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		SupporterRoot.SetActive(false);
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;

		SearchCategory.text = GoeDataTableManager.Instance.GetText(4000247);
		GoeTableData DataTable = GoeDataTableManager.Instance.GetTableData("mst_search_items");
		// With no row, SearchParam keeps whatever text it had before.
		if(DataTable.ContainsId(itemId))
		{
			SearchParam.text = GoeGenericFunction.Instance.CreateParamaterText(DataTable,itemId);
		}
	}

	/// <summary>
	/// Layout for supporter evolution materials. It shows a single text line chosen by whether the
	/// item passes the special material check.
	/// </summary>
	void SetSupporterEvolutionMaterial(int itemId)
	{
		labelItemPower.enabled = false;
		spritePower.enabled = false;
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = true;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		labelItemExp.text = string.Empty;
		PrincessParamDress.gameObject.SetActive(false);
		skillPreviewButton.SetActive(false);
		SupporterRoot.SetActive(false);
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = true;

		int stringId = 0;
		if(GoeGenericFunction.Instance.SupporterSpecialEvolutionMaterialIDCheck(itemId))
		{
			stringId = 2020001;
		}
		else
		{
			stringId = 2020000;
		}

		LabelSupporterEvolution.text = GoeDataTableManager.Instance.GetText(stringId);
	}
	
	/// <summary>
	/// Weapon layout. It shows the power value and builds an avatar of the job holding the weapon
	/// at the given skill level.
	/// </summary>
	void SetWeapon(int itemId, int job, int power, int skillLv)
	{
		PrincessParamDress.gameObject.SetActive(false);
		ExpTitle.enabled = true;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		SupporterRoot.SetActive(false);
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;
		
		labelItemPower.enabled = true;
		labelItemPower.text = "+" + power.ToString();
		
		modelAttachTransform.gameObject.SetActive(true);
		
		// A job value of 800 or more builds an NPC avatar. Lower values build a player job avatar.
		if( job >= 800 ){ //カスタムキャラ

			Ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar(avatarName, job, itemId, skillLv, true);
		} else {
			Ava = GoeAvatarManager.Instance.CreatePlayerEmptyAvatar(avatarName, job, itemId, skillLv, true);
		}

		// Weapon avatars use the PC position, and isWeapon lets AvatarSetting apply the per-job
		// view scale and offset.
		AvatarSetting(Ava,modelPositionPC,true);

		// The skill preview button shows only in the collection scene.
		if(SceneType == SCENE_TYPE.COLLECTION){skillPreviewButton.SetActive(true);}else{skillPreviewButton.SetActive(false);}
		
		spritePower.enabled = true;
		spritePower.spriteName = powerSpriteName;
		
		// Kept for the skill preview, which shows this weapon's skill.
		weaponItemID = itemId;
	}
	
	/// <summary>
	/// Accessory layout. It shows the heart sprite with the power value and has no 3D model, so the
	/// model root is hidden and any avatar from the previous page is destroyed.
	/// </summary>
	void SetAccessary(int itemId, int power)
	{
		PrincessParamDress.gameObject.SetActive(false);
		ExpTitle.enabled = true;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		SupporterRoot.SetActive(false);
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;
		
		labelItemPower.enabled = true;
		labelItemPower.text = "+" + power.ToString();
		
		
		skillPreviewButton.SetActive(false);
		
		spritePower.enabled = true;
		spritePower.spriteName = heartSpriteName;
		
		modelAttachTransform.gameObject.SetActive(false);
		
		DeleteAvatar();
	}
	
	/// <summary>
	/// Princess dress layout. It fills the dress parameter panel, builds the princess avatar with
	/// no accessories, and sets the skill name and kick count rows that UpdateItemPreView shows for
	/// category 98.
	/// </summary>
	void SetPrincess(int itemId, int power, int category, int acce1, int acce2, int lv)
	{
		PrincessParamDress.gameObject.SetActive(true);
		ExpTitle.enabled = true;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		labelItemPower.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		SupporterRoot.SetActive(false);
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;
		
		// If the id has no princess data row, the error is logged and the method returns before
		// any avatar is made, leaving the panel shown with the previous values.
		if(GoeDataTableManager.Instance.ContainsId("mst_princess_datas", itemId) == false){GoeLogManager.Instance.LogError("PrincessDataError"); return;}

		GoeGenericFunction.Instance.SetDressParamater(itemId, lv, PrincessParamDress.MainIcon, PrincessParamDress.SubIcon, PrincessParamDress.MainLabel, PrincessParamDress.SubLabel);
		
		modelAttachTransform.gameObject.SetActive(true);
		
		
		// Princess avatars are placed at modelPositionPrincess and skip the weapon view scale.
		Ava = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(avatarName, itemId ,acce1, acce2, true);
		AvatarSetting(Ava,modelPositionPrincess,false);
		
		skillPreviewButton.SetActive(false);
		
		spritePower.enabled = false;

		// The skill name and required kick count appear only when the rank check passes. The count
		// comes from the item and its level, formatted into the text from 4000260.
		if( GoeGenericFunction.Instance.CheckItemRankIsOver8(itemId) ) {
			if( PrincessSkillName != null ) {
				PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(itemId);
			}
			if( NeedKickCount != null ) {
				int NeedKickAmount = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(itemId, lv);
				NeedKickCount.text = GoeDataTableManager.Instance.GetText(4000260).Replace("%d", NeedKickAmount.ToString());
			}
		}
		else
		{
			PrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000255);
			NeedKickCount.text = GoeDataTableManager.Instance.GetText(4000052);
		}
	}
	
	/// <summary>
	/// Princess accessory layout. itemId is the princess to dress and acce1 is the accessory being
	/// previewed, whose data row supplies the bonus text.
	/// </summary>
	void SetPrincessAccse(int itemId, int power, int category, int acce1, int acce2)
	{
		PrincessParamDress.gameObject.SetActive(false);
		ExpTitle.enabled = true;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		labelItemPower.enabled = false;
		CharaParamPanel.enabled = false;
		labelPrincessItem.enabled = true;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		SupporterRoot.SetActive(false);
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;
		
		GoeTableData DataTable = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
		
		// If the accessory has no princess data row, the error is logged and no avatar is created
		// for the page.
		if(DataTable.ContainsId(acce1) == false){GoeLogManager.Instance.LogError("PrincessDataError"); return;}
		
		// The label color depends on whether the category is 98.
		if(category == 98)
		{
			labelPrincessItem.color = new Color(1.0f,0.4f,0.0f,1.0f);
		}
		else
		{
			labelPrincessItem.color = new Color(0.976f,0.49f,0.6f,1.0f);
		}
		
		// A positive power fills %d in the accessory's param_text. Zero or less shows the text
		// from 4000052 instead.
		if(power > 0)
		{
			string plus = GoeDataTableManager.Instance.GetText(DataTable.GetIntFromId(acce1,"param_text"));
			plus = plus.Replace("%d",power.ToString());
			labelPrincessItem.text = plus;
		}
		else
		{
			labelPrincessItem.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		
		modelAttachTransform.gameObject.SetActive(true);
		
		
		Ava = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(avatarName, itemId ,acce1, acce2, true);
		
		AvatarSetting(Ava,modelPositionPrincess,false);
		skillPreviewButton.SetActive(false);
		
		spritePower.enabled = false;
	}
	
	/// <summary>
	/// Character layout. It shows the character panel with base attack and HP at level 1, and
	/// builds an NPC avatar holding that character's default weapon at skill level 5.
	/// </summary>
	void SetChara(int id)
	{
		PrincessParamDress.gameObject.SetActive(false);
		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;
		labelItemPower.enabled = false;
		CharaParamPanel.enabled = true;
		labelPrincessItem.enabled = false;
		UpHyphon.enabled = false;
		DownHyphon.enabled = false;
		SearchCategory.enabled = false;
		SearchParam.enabled = false;
		ParamBG[0].enabled = true;
		ParamBG[1].enabled = true;
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;
		SupporterRoot.SetActive(false);
		labelItemExp.text = string.Empty;
		MemberPlusOneRoot.SetActive(false);
		LabelSupporterEvolution.enabled = false;
		
		// Job is set to the character id here, replacing the value UpdateItemPreView derived.
		// AvatarSetting and the skill preview then look up this character.
		int weaponID = GoeGenericFunction.Instance.GetNPCDefaultWeapon(id, 1);
		weaponItemID = weaponID;
		Job = id;
		
		modelAttachTransform.gameObject.SetActive(true);

		Ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar(avatarName, id, weaponID, 5, true);
		
		AvatarSetting(Ava,modelPositionPC,true);
		
		int baseAtk;
		int baseMAtk;
		int baseHP;
		
		// Base stats for level 1. The magic attack value is read but not shown.
		GoeUserStatusManager.Instance.GetCharacterBaseStatus(id, 1, out baseAtk, out baseMAtk, out baseHP, true, false, 1);
		
		CharaAtkLabel.text = baseAtk.ToString();
		CharaHPLabel.text = baseHP.ToString();
		
		skillPreviewButton.SetActive(true);
		
		spritePower.enabled = false;
	}
	
	/// <summary>
	/// Parents the avatar under modelAttachTransform, then sets its position, scale, yaw and render
	/// layer. Job must already be set, because it selects both the view data and the rotation row.
	/// </summary>
	void AvatarSetting(BriterenAvatar ava,Vector3 position, bool isWeapon)
	{
		float scale = 1.0f;
		Vector3 pos = Vector3.zero;

		// Only weapon and character avatars use the per-job strength view scale and offset. Others
		// keep scale 1 and no offset.
		if( isWeapon ){
			BriterenAvatarStatusViewParam Data = GoeDynamicStatusManager.Instance.GetAvatarStatusViewData(Job);
			if( Data != null ){
				scale = Data.strengthViewScale;
				pos = Data.strengthViewOffsetPos;
			}
		}

		ava.transform.parent = modelAttachTransform;
		ava.transform.localPosition = position + pos;
		// The x of modelScale times the view scale is used for both of the first two arguments.
		// For example, modelScale.x 200 with a view scale 1.5 gives 300.
		ava.SetScale(modelScale.x*scale, modelScale.x*scale,0.7f);
		
		GoeTableData dataTable = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
		// A negative index means the job has no row, so angleY is used. Otherwise the row's
		// rotation column sets the yaw.
		int index = dataTable.ContainsIntData("npc_id",Job);
		if( index < 0 ){
			ava.transform.rotation = Quaternion.AngleAxis(angleY, Vector3.up);
		}else{
			ava.transform.rotation = Quaternion.AngleAxis(dataTable.GetIntFromIndex(index,"rotation"), Vector3.up);
		}
		// rotAnglePlayer gets the same angle, so the first drag rotates from the pose on screen
		// instead of jumping.
		if( index < 0 ){
			rotAnglePlayer = angleY;
		}else{
			rotAnglePlayer = dataTable.GetIntFromIndex(index,"rotation");
		}
		
		// Layer 8 is set on the avatar's renderers.
		ava.SetRendererLayer(8);
	}
	
	/// <summary>
	/// Replaces the page icon with a pooled icon for the item at the given level, parented under
	/// iconBase.
	/// </summary>
	void SettingItemIcon(int iconId, int lv)
	{
		// The old icon is returned to the pool before a new one is made, so icons do not pile up
		// under iconBase across pages.
		if(ItemIcon != null)
		{
			if(GoeIconPoolManager.Instance != null) GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			ItemIcon = null;
		}
		
		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(iconId, false, false, lv, -1, -1, false, iconBase.transform);
		ItemIcon.transform.localScale = Vector3.one;
		ItemIcon.transform.localPosition = Vector3.zero;
		
		GoeItemIcon itemIconScript = ItemIcon.GetComponent<GoeItemIcon>();
		
		if(itemIconScript != null)
		{
			// The Z icon is kept only for category 0 items.
			if(Category != 0)
			{
				itemIconScript.DisableZIcon();
			}

			// The collider is turned off so taps on the icon do not reach the icon's own handler.
			// The max sprite shows only in the collection scene.
			itemIconScript.bCollider.enabled = false;
			
			if(SceneType != SCENE_TYPE.COLLECTION) itemIconScript.DisableMaxSprite();
		}
	}
	
	/// <summary>
	/// Widens the title background by text length. Characters that take 1 byte in UTF-8 count as 1,
	/// and all others count as 2.
	/// </summary>
	void SetTitleBaseLength(string text)
	{
		System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("utf-8");
		int count = 0;
		for(int i = 0; i < text.Length; i++)
		{
			string Word = text.Substring(i , 1);
			int LengthByte = sjisEnc.GetByteCount(Word);
			// Multi-byte characters are capped at 2, so a 3-byte character counts the same as a
			// 2-byte one.
			if(LengthByte > 2){LengthByte = 2;}
			count += LengthByte;
		}
		
		Vector3 scale = baseTitle.transform.localScale;
		// Each counted unit adds 20 to the base size. For example "ab" plus one 3-byte character
		// counts 1+1+2 = 4, giving 100 + 80 = 180 with the default base.
		scale.x = defaultTitleSize+((int)(count*1.0f)*20);
		
		baseTitle.transform.localScale = scale;		
	}
	
	/// <summary>
	/// Enters skill preview mode. It hides the frame, back button and arrows, shows the skill
	/// preview panels and colliders, starts NorvaLixManager's preview and turns on the second UI
	/// camera.
	/// </summary>
	void TapSkillPreview()
	{
		// Ignored while closing or while a page move runs, since both replace the avatar and page
		// that the preview depends on.
		if(WaitBackButton)
		{
			return;
		}
		
		if(isMoveList)
		{
			return;
		}
		
		DrawSkillPreVirw = true;
		
		// Outside the collection, isUnchi is true with skill level 5. In the collection it is true
		// only for member transmigration categories, and the level is then read as an NPC level
		// instead of the player's level at Job - 1.
		bool isUnchi = true;
		if(SceneType == SCENE_TYPE.COLLECTION)
		{
			isUnchi = false;
			if(GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(Category))
			{
				isUnchi = true;
			}
		}
		
		int skillLv = 5;
		if(SceneType == SCENE_TYPE.COLLECTION)
		{
			if(isUnchi)
			{
				skillLv = GoeGenericFunction.Instance.GetNPCSkillLevel(Job);
			}
			else
			{
				skillLv = GoeUserStatusManager.Instance.GetSkillLevel(Job - 1);
			}
		}
		
		string lv = "  [FF6600]Lv." + skillLv.ToString ()+"[-]";
		// The label is the skill name for the job and weapon with " Lv.N" appended in an orange
		// color tag.
		SKillName.text = GoeGenericFunction.Instance.GetSkillNamePreview(Job,weaponItemID,0)+lv;

		// The characteristic popup text is removed so it does not sit over the preview.
		if(CharacteristicInfoScr != null){
			CharacteristicInfoScr.FoecrDeleateCharacteristicInfoText();
		}
		
		FrameTween.gameObject.SetActive(false);
		
		guiBackButton.SetActive(false);
		
		
		ArrowRPanel.enabled = false;
		ArrowLPanel.enabled = false;
		
		ArrowRCollider.enabled = false;
		ArrowLCollider.enabled = false;
		
		for(int i = 0; i < SkillPreViewPanel.Length; i++)
		{
			SkillPreViewPanel[i].enabled = true;
		}
		
		for(int i = 0; i < SkillPreViewCollider.Length; i++)
		{
			SkillPreViewCollider[i].enabled = true;
		}
		
		// Brings the preview root to x 0. TouchSkillPreviewPause moves it to x 5000 to hide it.
		SkillPreViewTrans.localPosition = new Vector3(0.0f,0.0f,-1000.0f);

		// The second collider in SkillPreViewCollider is passed to the preview, so the array needs
		// at least two entries.
		NorvaLixManager.Instance.StartSkillPreview( Job , skillLv , isUnchi , weaponItemID , SkillPreViewCollider[1] ,NorvaLix.SkillPreviewType.COLLECTION, 0 );
		
		GoeSceneManager.Instance.UICamera2.SetActive(true);
	}

	/// <summary>
	/// Called by NorvaLixManager as the preview changes. The label uses the stored Job and a
	/// recomputed level, with the callback's equipItemId and loop index, rather than its jobId and
	/// skillLv arguments.
	/// </summary>
	void OnUpdateSkillPreviewLabel(int jobId, int equipItemId, int previewLoopIndex, int skillLv)
	{
		// Unlike TapSkillPreview, isUnchi is computed in every scene. Outside the collection the
		// level stays 5 whatever it is.
		bool isUnchi = false;
		if(GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(Category))
		{
			isUnchi = true;
		}


		int tempSkillLv = 5;
		if(SceneType == SCENE_TYPE.COLLECTION)
		{
			if(isUnchi)
			{
				tempSkillLv = GoeGenericFunction.Instance.GetNPCSkillLevel(Job);
			}
			else
			{
				tempSkillLv = GoeUserStatusManager.Instance.GetSkillLevel(Job - 1);
			}
		}
		
		string lv = "  [FF6600]Lv." + tempSkillLv.ToString ()+"[-]";
		SKillName.text = GoeGenericFunction.Instance.GetSkillNamePreview( Job , equipItemId , previewLoopIndex ) + lv;
	}

	/// <summary>
	/// Leaves skill preview mode. It restores the frame, back button and arrows, hides the preview
	/// panels and colliders, tears down the preview battle and turns off the second camera.
	/// </summary>
	void TouchSkillPreviewPause()
	{
		// If the manager exists but its preview has not initialised yet, nothing is undone, and
		// the preview stays flagged as drawn.
		if(NorvaLixManager.Instance != null && !NorvaLixManager.Instance.InitSkillPreView)return;
		
		DrawSkillPreVirw = false;
		
		FrameTween.gameObject.SetActive(true);

		
		guiBackButton.SetActive(true);

		UpdateArrow();

		for(int i = 0; i < SkillPreViewPanel.Length; i++)
		{
			SkillPreViewPanel[i].enabled = false;
		}
		
		for(int i = 0; i < SkillPreViewCollider.Length; i++)
		{
			SkillPreViewCollider[i].enabled = false;
		}
		
		// Moved to x 5000 so the preview root sits off screen until the next TapSkillPreview.
		SkillPreViewTrans.localPosition = new Vector3(5000.0f,0.0f,-1000.0f);

		NorvaLixManager.Instance.DestroyBattle(true);

		GoeSceneManager.Instance.UICamera2.SetActive(false);
		
		// The avatar is restarted blinking. This needs a page with an avatar, which the layouts
		// that show the preview button always create.
		Ava.StartBlink();
	}
	
	/// <summary>
	/// Back button handler. In skill preview mode it only leaves the preview. Otherwise it destroys
	/// the avatar, reverses both tweens and calls NonActive after 0.31 s.
	/// </summary>
	public void TapBackButton()
	{
		if(GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}
		
		// The back tap is ignored while a popup is open, while the open sequence is pending, while
		// the main tween is running, or while the avatar has not finished loading.
		if(WaitInitItemPreViewFlg)
		{
			return;
		}
		
		if(tweenPreview.enabled)
		{
			return;
		}
		
		if(Ava != null)
		{
			if(!Ava.CheckLoading())
			{
				return;
			}
		}
		
		// Set before the sound plays, so a second tap in the same frames is rejected by the check
		// above.
		WaitInitItemPreViewFlg = true;
		
		// Play SE

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
		
		// In skill preview mode the flag is cleared again, so the next back tap can close the
		// preview normally.
		if(DrawSkillPreVirw)
		{
			WaitInitItemPreViewFlg = false;
			TouchSkillPreviewPause();
			return;
		}
		
		// Stays set after closing, so TapSkillPreview ignores taps until DrawItemPreView clears
		// it.
		WaitBackButton = true;
		
		DeleteAvatar();
		
		tweenPreview.Play(false);
		
		tweenPreviewBackButton.Play(false);
		
		// NonActive runs on a timer after the reverse tweens start, rather than from a tween
		// callback.
		Invoke ("NonActive",0.31f);
	}
	
	void DeleteAvatar()
	{
		if(Ava != null)
		{
			if(GoeAvatarManager.Instance != null) GoeAvatarManager.Instance.DestroyAvatar(Ava);
			Ava = null;
		}
	}
	
	/// <summary>
	/// Final close step. It closes the mask, turns off every skill preview panel and collider, and
	/// notifies EndTarget. The option lets the message go to a target without a matching method.
	/// </summary>
	void NonActive()
	{
		GoeMaskManager.Instance.CloseMask( ma , 0.2f );

		for(int i = 0; i < SkillPreViewPanel.Length; i++)
		{
			SkillPreViewPanel[i].enabled = false;
		}
		
		for(int i = 0; i < SkillPreViewCollider.Length; i++)
		{
			SkillPreViewCollider[i].enabled = false;
		}

		// EndFunction is sent by name through SendMessage, with this view's GameObject as the
		// argument.
		if( EndTarget != null && !string.IsNullOrEmpty(EndFunction)) {
			EndTarget.SendMessage(EndFunction, gameObject, SendMessageOptions.DontRequireReceiver);
		}

	}
	
	
	/// <summary>
	/// Marks the press as starting on the rotation area, so drags rotate the avatar until the
	/// finger lifts.
	/// </summary>
	void TapScreen()
	{
		TapRotationArea = true;
	}
	
	
	/// <summary>
	/// Records the press point and time for the tap checks and sets DownInput, which the drag,
	/// flick and release handlers require.
	/// </summary>
	public void SceneTap()
	{
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
		DownInput = true;
	}
	
	/// <summary>
	/// Left arrow handler. It needs the host state check and a short, near-stationary press before
	/// it moves back one page.
	/// </summary>
	void TapArrowL()
	{
		if(!TapOKCheckArrow())
		{
			return;
		}
		
		if(TapCheckArrow())
		{
			ArrowButtonTap(false);
		}
	}
	
	void TapArrowR()
	{
		if(!TapOKCheckArrow())
		{
			return;
		}
		
		if(TapCheckArrow())
		{
			ArrowButtonTap(true);
		}
	}

	/// <summary>
	/// True for a quick, near-stationary press while no page move runs and the avatar, if any, has
	/// finished loading.
	/// </summary>
	protected bool TapCheck()
	{	
		if(isMoveList) return false;
		if(Ava != null)
		{
			if(!Ava.CheckLoading()) return false;
		}
		
		// Both limits must hold. For example, with 0.3 s and 20 px, a release after 0.2 s and 10
		// px away passes, but one 25 px away fails.
		if((Time.time - pressTime) < tapApprovalTime && Vector3.Distance(pressPosition,Input.mousePosition) < tapApprovalDistance)
		{					
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Like TapCheck, but it requires more than one page and does not check isMoveList.
	/// </summary>
	protected bool TapCheckArrow()
	{
		if(MaxIndex <= 1) return false;
		if(Ava != null)
		{
			if(!Ava.CheckLoading()) return false;
		}
		
		if((Time.time - pressTime) < tapApprovalTime && Vector3.Distance(pressPosition,Input.mousePosition) < tapApprovalDistance)
		{					
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Fills the arrow labels with the page each arrow leads to, as 1-based numbers over MaxIndex.
	/// With MaxIndex 5 and NowIndex 2, the left arrow shows 2 and the right shows 4.
	/// </summary>
	public void UpdatePageNum()
	{
		//ページめくり左
		if(NowIndex == 0)
		{
			// At the first page there is no previous page. NowIndex itself is the previous page's
			// 1-based number.
			ArrowLLabel.text = GoeDataTableManager.Instance.GetText(4000052);//無し
		}
		else
		{
			ArrowLLabel.text = NowIndex.ToString() + GoeDataTableManager.Instance.GetText(2015031) + MaxIndex.ToString();
		}
		
		//ページめくり右
		if(NowIndex == (MaxIndex-1))
		{
			// At the last page there is no next page, and the label shows the same text as the
			// left one at the first page.
			ArrowRLabel.text =  GoeDataTableManager.Instance.GetText(4000052);//無し
		}
		else
		{
			// NowIndex + 2 is the next page's 1-based number. Because this branch runs only below
			// the last page, it never exceeds MaxIndex, so the wrap to 1 does not trigger.
			int num = NowIndex + 1;
			num++;
			if(num > MaxIndex)
			{
				num = 1;
			}
			ArrowRLabel.text = num.ToString() + GoeDataTableManager.Instance.GetText(2015031) + MaxIndex.ToString();
		}
	}
	
	/// <summary>
	/// Turns each arrow's panel and collider on or off together, so a hidden arrow cannot be
	/// tapped.
	/// </summary>
	public void UpdateArrow() 
	{
		// With one page or none, both arrows are off. Otherwise the left arrow is off on the first
		// page, the right arrow is off on the last page, and both are on in between.
		if(MaxIndex <= 1)
		{
			ArrowLPanel.enabled = false;
			ArrowLCollider.enabled = false;
			
			ArrowRPanel.enabled = false;
			ArrowRCollider.enabled = false;
		}
		else
		{
			if( NowIndex == 0 )
			{
				ArrowLPanel.enabled = false;
				ArrowLCollider.enabled = false;
				
				ArrowRPanel.enabled = true;
				ArrowRCollider.enabled = true;
			}
			else if( NowIndex >= MaxIndex-1 )
			{
				ArrowLPanel.enabled = true;
				ArrowLCollider.enabled = true;
				
				ArrowRPanel.enabled = false;
				ArrowRCollider.enabled = false;
			}
			else
			{
				ArrowLPanel.enabled = true;
				ArrowLCollider.enabled = true;
				
				ArrowRPanel.enabled = true;
				ArrowRCollider.enabled = true;
			}
		}
	}

	/// <summary>
	/// Gate for drags, flicks and touch releases. The host screen must still be showing this
	/// preview, no skill preview or page move may run, a press must have started through SceneTap,
	/// and the open tween must have finished.
	/// </summary>
	protected bool TapOKCheck()
	{
		// Each scene type reads its own host object. A host not matching SceneType is never
		// touched, so only the matching reference needs assigning.
		if(SceneType == SCENE_TYPE.SLOT)
		{
			if(!SlotScene.DrawItemPreViewFlg)
			{
				return false;
			}
			
			if(SlotScene.DrawCheckSlot)
			{
				return false;
			}
			
			if(SlotScene.DrawTicketInfo)
			{
				return false;
			}
		}
		else if(SceneType == SCENE_TYPE.TICKET_CAMPAIN)
		{
			if(!TicketCampainPopUp.DrawItemPreView)
			{
				return false;
			}
		}
		else if(SceneType == SCENE_TYPE.EXCHANGE_ITEM)
		{
			if( CasinoPrizeExChange.DrawItemPreView == false )
			{
				return false;
			}			
		}
		else if(SceneType == SCENE_TYPE.COLLECTION)
		{
			if( ListItemCollection.NowProgress != BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW )
			{
				return false;
			}
		}
		else if(SceneType == SCENE_TYPE.DROP_ITEM_LIST)
		{
			if( DropItemWithStageList.DrawItemPreView == false )
			{
				return false;
			}			
		}
		else if( SceneType == SCENE_TYPE.PACKAGE_FRAME )
		{
			if ( PackageFrameManager.DrawItemPreViewFlg == false )
			{
				return false;
			}
		}
		
		
		// The checks after the host test apply to every scene type.
		if(DrawSkillPreVirw)
		{
			return false;
		}
		
		if(isMoveList) return false;
		
		if(!DownInput) return false;
		
		if(tweenPreview.enabled)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Same gate as TapOKCheck for arrow taps, minus the isMoveList test. An arrow tapped during a
	/// move can start another move.
	/// </summary>
	protected bool TapOKCheckArrow()
	{
		if(SceneType == SCENE_TYPE.SLOT)
		{
			if(!SlotScene.DrawItemPreViewFlg)
			{
				return false;
			}
			
			if(SlotScene.DrawCheckSlot)
			{
				return false;
			}
			
			if(SlotScene.DrawTicketInfo)
			{
				return false;
			}
		}
		else if(SceneType == SCENE_TYPE.TICKET_CAMPAIN)
		{
			if(!TicketCampainPopUp.DrawItemPreView)
			{
				return false;
			}
		}
		else if(SceneType == SCENE_TYPE.EXCHANGE_ITEM)
		{
			if(!CasinoPrizeExChange.DrawItemPreView)
			{
				return false;
			}			
		}
		else if(SceneType == SCENE_TYPE.COLLECTION)
		{
			if( ListItemCollection.NowProgress != BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW )
			{
				return false;
			}			
		}
		else if(SceneType == SCENE_TYPE.DROP_ITEM_LIST)
		{
			if( DropItemWithStageList.DrawItemPreView == false )
			{
				return false;
			}			
		}
		else if( SceneType == SCENE_TYPE.PACKAGE_FRAME )
		{
			if ( PackageFrameManager.DrawItemPreViewFlg == false )
			{
				return false;
			}
		}
		
		if(DrawSkillPreVirw)
		{
			return false;
		}
		
		if(!DownInput) return false;
		
		if(tweenPreview.enabled)
		{
			return false;
		}
		
		return true;
	}
	
	protected void PalySE()
	{
		GoeSoundManager2.Instance.PlayAssetSe(sePath, volume, pitch);
	}
	
	/// <summary>
	/// Moves one page right or left. The index is clamped, so a tap at either end keeps the same
	/// page and StartMoveList just settles the frame at centre.
	/// </summary>
	public void ArrowButtonTap(bool _r)
	{
		isMoveList = true;
		PalySE();
		
		int oldIndex = NowIndex;
		
		if(_r)
		{
			NowIndex++;
		}
		else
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
		
		StartMoveList(oldIndex);
	}

	/// <summary>
	/// Decides the page after a drag. A drag past 100 units left goes to the next page and past 100
	/// right to the previous one. For example, MoveOffset -150 gives NowIndex + 1, while -80 keeps
	/// the page and the frame slides back.
	/// </summary>
	void CheckNextMove()
	{
		int oldIndex = NowIndex;
		
		if( Mathf.Abs(MoveOffset) > 100 )
		{
			if( MoveOffset < 0 )
			{
				NowIndex++;
			}
			else
			{
				NowIndex--;
			}
		}
		
		// Clamping keeps the index in range. A drag past the last page stays on it and the frame
		// snaps back to centre.
		if(NowIndex < 0)
		{
			NowIndex = 0;
		}
		
		if(NowIndex >= MaxIndex)
		{
			NowIndex = MaxIndex-1;
		}
		
		StartMoveList(oldIndex);
	}
	
	/// <summary>
	/// Slides the frame out toward -1500 when moving forward or +1500 when moving back, over 0.2 s.
	/// If the index did not change, it only slides back to 0 and no page rebuild follows.
	/// </summary>
	void StartMoveList(int OldIndex)
	{
		isMoveList = true;
		
		MoveOffset = 0.0f;

		int posX = 0;

		// Unchanged, the index gives a single slide back to centre, after which the flags are
		// cleared by WaitListMove.
		bool bMoveSecond = true;
		
		if( OldIndex < NowIndex )
		{
			posX = -1500;
		}
		else if( OldIndex > NowIndex )
		{
			posX = 1500;
		}
		else if( OldIndex == NowIndex )
		{
			posX = 0;
			bMoveSecond = false;
		}
		
		// The slide starts from the frame's current position, so a partly dragged frame continues
		// from where the finger left it.
		FrameTween.method = UITweener.Method.EaseIn;
		FrameTween.duration = 0.2f;
		FrameTween.from = FrameTween.transform.localPosition;
		FrameTween.to = new Vector3( posX ,  FrameTween.from.y , FrameTween.from.z);
		
		FrameTween.Reset();
		FrameTween.Play(true);
		
		// Waits 0.21 s, just past the 0.2 s tween, before the second phase.
		StartCoroutine( WaitListMove( 0.21f , bMoveSecond ));
	}
	
	/// <summary>
	/// Second phase of a page move. The frame jumps to the opposite side, the page is rebuilt for
	/// the new index, and it slides in to x 0.
	/// </summary>
	IEnumerator WaitListMove( float time ,  bool SecondMove )
	{
		yield return new WaitForSeconds(time);
		
		
		if( SecondMove )
		{
			Vector3 pos;
			pos = FrameTween.transform.localPosition;
			
			// A frame that left to the left re-enters from +1500 on the right, and the reverse.
			if(pos.x < 0.0f)
			{
				pos.x = 1500;
			}
			else
			{
				pos.x = -1500;
			}
			
			FrameTween.transform.localPosition = pos;
			
			// The old avatar is destroyed before UpdateItemPreView builds the new page, since some
			// layouts do not delete it themselves.
			DeleteAvatar();
			UpdateArrow();
			UpdatePageNum();
			UpdateItemPreView(FeaturedProductItemID[NowIndex]);
			FrameTween.method = UITweener.Method.EaseInOut;
			FrameTween.duration = 0.2f;
			FrameTween.from = pos;
			FrameTween.to = new Vector3( 0.0f ,  FrameTween.from.y , FrameTween.from.z);
			
			FrameTween.Reset();
			FrameTween.Play(true);
			
			// isMoveList and DownInput are cleared only after the slide-in, so input stays blocked
			// through both phases.
			StartCoroutine( WaitListMoveSecond( 0.21f ) );
		}
		else
		{
			// When no page change took place, input is released as soon as the frame is back at
			// centre.
			isMoveList = false;
			DownInput = false;
		}
	}
	
	/// <summary>
	/// Ends a page move after the slide-in tween by releasing input. A new drag then needs a fresh
	/// SceneTap.
	/// </summary>
	IEnumerator WaitListMoveSecond( float time )
	{
		yield return new WaitForSeconds(time);
		
		isMoveList = false;
		DownInput = false;
	}
	
	
	/// <summary>
	/// A quick tap on the mask outside the frame closes the preview through TapBackButton, except
	/// in the slot and package frame scenes, where it does nothing.
	/// </summary>
	void TapMaskScreen()
	{
		if((Time.time - pressTime) < tapApprovalTime && Vector3.Distance(pressPosition,Input.mousePosition) < tapApprovalDistance)
		{
			if(SceneType == SCENE_TYPE.SLOT)
			{
				return;
			}
			else if(SceneType == SCENE_TYPE.TICKET_CAMPAIN)
			{
				TapBackButton();
			}
			else if(SceneType == SCENE_TYPE.EXCHANGE_ITEM)
			{
				TapBackButton();
			}
			else if(SceneType == SCENE_TYPE.COLLECTION)
			{
				TapBackButton();
			}
			else if(SceneType == SCENE_TYPE.DROP_ITEM_LIST)
			{
				TapBackButton();
			}
			else if(SceneType == SCENE_TYPE.PACKAGE_FRAME)
			{
				return;
			}	
		}
	}


	/// <summary>
	/// Drag handler. While TapRotationArea is set, it turns the avatar by the horizontal delta.
	/// Otherwise it moves the page frame with the finger when paging is allowed.
	/// </summary>
	void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if( TapRotationArea )
		{
			// The delta is scaled by rotationSpeed and frame time. A drag to the right lowers the
			// yaw.
			float rotateAmount = rotationSpeed * pos.x * Time.deltaTime;

			float temp = 0.0f;
			// The velocity starts at 0 on every call, so each event moves rotAnglePlayer only part
			// of the way toward the target rather than the full amount.
			rotAnglePlayer = Mathf.SmoothDamp(rotAnglePlayer, rotAnglePlayer - rotateAmount, ref temp, 0.1f);
			
			if(Ava != null)
			{
				Ava.transform.localEulerAngles = new Vector3(0,rotAnglePlayer,0);
			}
		}
		else
		{
			// With one page or none, dragging does not move the frame.
			if( MaxIndex <= 1 ) return;
			
			if(!TapOKCheck())
			{
				return;
			}
			
			// The frame's x follows the total offset since the last move, starting from 0.
			MoveOffset += pos.x;
			
			Vector3 TmpPos = FrameTween.transform.localPosition;
			TmpPos.x = MoveOffset;
			
			FrameTween.transform.localPosition = TmpPos;
		}
	}
	
	/// <summary>
	/// On release, rotation mode ends. If paging is allowed, the drag offset decides the next page
	/// through CheckNextMove.
	/// </summary>
	void inputTouchUpEvent(Vector2 pos)
	{
		// Cleared before the paging checks, so rotation ends even when paging is blocked.
		TapRotationArea = false;
		
		if( MaxIndex <= 1 ) return;
		
		if(!TapOKCheck())
		{
			return;
		}
		
		CheckNextMove();
	}
	
	/// <summary>
	/// A cancelled touch settles the page the same way a release does, so the frame is not left
	/// part way.
	/// </summary>
	void inputTouchCancelEvent(Vector2 pos)
	{
		TapRotationArea = false;
		
		if( MaxIndex <= 1 ) return;
		
		if(!TapOKCheck())
		{
			return;
		}
		
		CheckNextMove();
	}
	
	/// <summary>
	/// A flick moves one page by its direction, whatever its length. Left moves forward and right
	/// moves back, clamped at both ends.
	/// </summary>
	void inputTouchFlickEvent(Vector2 pos)
	{
		if( MaxIndex <= 1 ) return;

		if(!TapOKCheck())
		{
			return;
		}
		

		int oldIndex = NowIndex;

		if( pos.x < 0.0f )
		{
			NowIndex++;
		}
		else
		{
			NowIndex--;
		}
		
		if(NowIndex < 0)
		{
			NowIndex = 0;
		}
		
		if(NowIndex >= MaxIndex)
		{
			NowIndex = MaxIndex - 1;
		}
		
		StartMoveList(oldIndex);
	}

	/// <summary>
	/// Pushes the layout chosen for this page to the info panel. For recipes it also turns off the
	/// colliders of both result item icons, so they do not react to taps.
	/// </summary>
	private void SetPreviewInfoType()
	{
		if( goeCollectionItemPreviewInfo == null ) return;

		goeCollectionItemPreviewInfo.SetType(goeCollectionItemPreviewInfoParam);

		// Reads this.Category, so it must run after UpdateItemPreView has stored the current
		// page's category.
		if ( GoeGenericFunction.Instance.RecipeCategoryCheck(this.Category) ) {

			if( goeCollectionItemPreviewInfo.NormalResultItem != null && goeCollectionItemPreviewInfo.NormalResultItem.SelectItemIconScr != null ) {
				goeCollectionItemPreviewInfo.NormalResultItem.SelectItemIconScr.bCollider.enabled = false;
			}
			if( goeCollectionItemPreviewInfo.DaiseikouResultItem != null && goeCollectionItemPreviewInfo.DaiseikouResultItem.SelectItemIconScr != null ) {
				goeCollectionItemPreviewInfo.DaiseikouResultItem.SelectItemIconScr.bCollider.enabled = false;
			}
		}
	}
}
