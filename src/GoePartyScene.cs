/*
 * Drives the party formation screen, which has four views held in PartyType: the deck list, the
 * form screen for one deck, an NPC member picker and a supporter picker. SceneInit builds the
 * sorted NPC list and the supporter item list. LoadSupporterIcon then waits for the supporter
 * atlas, copies every deck into DeckInfo and instantiates one GoePartyDeck per deck. The two
 * pickers show only visible rows: the CreateNPCList and CreatePetList coroutines poll their
 * offset's y and create or recycle pooled icons. Leaving from the deck list checks the decks,
 * posts the formation when ChangaParty is set, fades out and removes the scene. The flags
 * SceneMove, WaitMemberTweenPlay, WaitBackButtonTween and WaitExtention block input while
 * transitions run.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// With this attribute Unity also runs Awake, OnEnable, Start and Update in the editor, so the
/// input subscriptions in OnEnable happen in edit mode too.
/// </summary>
[ExecuteInEditMode]
public class GoePartyScene : BriterenSceneBase
{

	[SerializeField]
	public UnityEngine.Camera UICamera;



	[SerializeField]
	private int MaxDeckNum = 3; // 編成可能な最大デッキ数

	[SerializeField]
	public GoeDeckInfo[] DeckInfo = new GoeDeckInfo[10];

	[SerializeField]
	public TweenPosition ListTween;

	[SerializeField]
	public TweenPosition MemberOffsetTween;

	[SerializeField]
	public TweenPosition PetOffsetTween;

	[SerializeField]
	public TweenPosition CharacteristicInfoTween;

	[SerializeField]
	public TweenPosition MemberListBGTween;

	[SerializeField]
	public TweenScale[] MemberScale;

	[SerializeField]
	public TweenScale PetScale;

	/// <summary>
	/// The member mask arrays, MemberScale, NPCSelect and the Member*MaskSprite arrays run in
	/// parallel: element i belongs to NPC slot i, and UpdateIconMask walks slots 0 to 3.
	/// </summary>
	[SerializeField]
	public TweenColor[] MemberIconMask;

	[SerializeField]
	public TweenColor[] MemberZokuseiMask;

	[SerializeField]
	public TweenColor[] MemberLevelMask;

	[SerializeField]
	public TweenColor PetIconMask;

	[SerializeField]
	public TweenColor PetZokuseiMask;

	[SerializeField]
	public TweenColor PetLevelMask;

	[SerializeField]
	public TweenColor PlayerIconMask;

	[SerializeField]
	public TweenColor PlayerZokuseiMask;

	[SerializeField]
	public TweenColor PlayerLevelMask;

	/// <summary>
	/// Index 0 is the player icon and index j + 1 is NPC slot j, as UpdateFormList writes them.
	/// </summary>
	[SerializeField]
	public NorvaLixRouletteIcon[] CharaIcon;

	/// <summary>
	/// Keyed by slot: 0 is the player and 1 to 4 are the NPC slots. DeleateCharacteristicInfo keeps
	/// the key and stores null, so readers must skip null values.
	/// </summary>
	private Dictionary<int, BriterenCharacteristicInfo> CharacteristicInfoScr = new Dictionary<int, BriterenCharacteristicInfo>();

	private Dictionary<int, GameObject> CharacteristicInfo = new Dictionary<int, GameObject>();

	[SerializeField]
	public Camera DeckViewCamera;

	[SerializeField]
	public Camera PetViewCamera;

	[SerializeField]
	public UISprite[] MemberIconMaskSprite;

	[SerializeField]
	public UISprite[] MemberZokuseiMaskSprite;

	[SerializeField]
	public UISprite[] MemberLevelMaskSprite;

	[SerializeField]
	public UISprite PetIconMaskSprite;

	[SerializeField]
	public UISprite PetZokuseiMaskSprite;

	[SerializeField]
	public UISprite PetLevelMaskSprite;

	[SerializeField]
	public UISprite PlayerIconMaskSprite;

	[SerializeField]
	public UISprite PlayerZokuseiMaskSprite;

	[SerializeField]
	public UISprite PlayerLevelMaskSprite;

	[SerializeField]
	public UISprite[] NPCSelect;

	[SerializeField]
	public UISprite PetSelect;

	[SerializeField]
	public UISprite PetIcon;

	[SerializeField]
	public UISprite PetAttributeIcon;

	[SerializeField]
	public UILabel Message;

	[SerializeField]
	public UILabel PetLevel;

	[SerializeField]
	public UILabel PopUpLabel;

	[SerializeField]
	public GoeNumberAnimationGUI HaveTicketNum;

	/// <summary>
	/// Holds the GoePartyDeck components in deck order. TapSelectDeck, TapBackButton and
	/// FinPostExtensionDeck index it directly by deck number, so position i must stay deck i.
	/// </summary>
	private ArrayList DeckList = new ArrayList();

	/// <summary>
	/// NPC IDs of the deck being edited, one boxed int per slot. It is filled from Deck.NpcIDs in
	/// TapDeckChange and written back in UpdateNPCList. ArrayList.IndexOf compares through Equals,
	/// so lookups match by value.
	/// </summary>
	private ArrayList SelectNPCList = new ArrayList();

	/// <summary>
	/// All owned NPCs ordered by the table "sort" column. SortNPClist is the filtered view shown in
	/// the picker, and its indices are the keys of dicNPCMenu.
	/// </summary>
	private List<GoeNPCSortClass> NPClist = new List<GoeNPCSortClass>();

	private List<GoeNPCSortClass> SortNPClist = new List<GoeNPCSortClass>();

	private List<BriterenCharaIcon> NPCScriptList = new List<BriterenCharaIcon>();

	private int CreateCnt = 0;

	private ArrayList ItemDataList = new ArrayList();

	private int PetCreateCnt = 0;

	private List<GoePetMenuButton> PetScriptList = new List<GoePetMenuButton>();

	private int MaxIndex = 0;

	/// <summary>
	/// Target position for the flick glide that Update eases NPCOffset toward. It is set in
	/// inputTouchFlickEvent.
	/// </summary>
	private Vector3 MovePos;

	/// <summary>
	/// True while a picker slides open or closed. TapChangeButton, TapPetIcon and TapBackButton
	/// ignore taps until a short wait coroutine clears it.
	/// </summary>
	private bool WaitMemberTweenPlay = false;

	private bool EndCreatePetList = false;

	private bool EndCreateMemberList = false;

	private bool PartyInit = false;

	private bool WaitBackButtonTween = false;

	private POPUP_TYPE PopUpType;

	/// <summary>
	/// True while the NPC picker is the open list and false for the supporter picker. UpdateNPCList
	/// and WaitNPCListMove use it to choose which tween, coroutine and pool to act on.
	/// </summary>
	public bool NPCType = false;

	private PARTY_TYPE PartyType;

	/// <summary>
	/// Set for about 0.32 s after each popup action. While it is set, every touch and back-button
	/// handler returns early.
	/// </summary>
	private bool WaitExtention = false;

	public bool nameChangeFlg { get; set; }

	/// <summary>
	/// Set when the user accepts the ticket shortage popup. FinPostChangeNPC then opens the ticket
	/// shop instead of stage select. The dialog cancel paths clear it.
	/// </summary>
	private bool gotoTicketBuy = false;

	/// <summary>
	/// Deck chosen as the active deck, 0-based. OldDeck is the active deck at scene entry, and when
	/// the two differ a confirmation is asked before posting. SelectDeck is stored back as
	/// SelectDcek + 1.
	/// </summary>
	private int SelectDcek;

	private int OldDeck;

	/// <summary>
	/// NPC slot (0 to 3) being replaced in the open picker, parsed from the tapped icon name in
	/// TapChangeButton.
	/// </summary>
	private int SelectNum;

	/// <summary>
	/// Deck being edited on the form screen. This can differ from SelectDcek, which is the active
	/// deck.
	/// </summary>
	private int SelectDeckIndex;

	public GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();

	/// <summary>
	/// Both dictionaries map a list index to the icon currently instantiated for it. A missing key
	/// means that row is not on screen.
	/// </summary>
	protected Dictionary<int, BriterenCharaIcon> dicNPCMenu = new Dictionary<int, BriterenCharaIcon>();

	protected Dictionary<int, GoePetMenuButton> dicPetMenu = new Dictionary<int, GoePetMenuButton>();

	/// <summary>
	/// CreateMemberPosition lays NPC icons out in a grid from here. For example, index 7 with
	/// xCount 6 is row 1, column 1, which gives (-300 + 120, -50 - 130) = (-180, -180, 0).
	/// </summary>
	private Vector3 StartMemberPos = new Vector3(-300, -50, 0); //最初の顔アイコン位置

	//とりあえず分けていますが二つ顔アイコンのサイズが違うので、注意

	private Vector3 StartPos = new Vector3(178, -34, 0); //最初のサポーターアイコンの位置


	private int IntervalMembertX = 120; //顔アイコン配置Ｘ間隔

	private int IntervalMembertY = 130; //顔アイコン配置Ｙ間隔

	private int IntervalX = 356; //縦横配置Ｘ間隔

	private int IntervalY = -128; //縦横配置Ｙ間隔

	private int xCount = 6; //横の個数


	private int yCount = 2; //縦の個数


	/// <summary>
	/// Form slot tapped while the NPC picker was already open. TapMenu uses it when the tapped slot
	/// was empty (job 0).
	/// </summary>
	private int TapButtonIndex;

	/// <summary>
	/// 0 for the default layout and 1 when the screen aspect is VERTICAL. CreatePosition,
	/// DeckOffset placement and deck scale depend on it.
	/// </summary>
	private int GUIType;

	private bool ChangeBGMFlg = false;

	/// <summary>
	/// Cycled by TapMemberSortButton and read by SortNPC. Its SHORT, MIDDLE and LONG values double
	/// as table attribute codes.
	/// </summary>
	private SORT_TYPE SortType;

	private Vector3 velocity = Vector3.zero;

	private GoePetRemoveButton PetRemoveButton;

	[SerializeField]
	public GoeHelpButton HelpButton;

	private GoeGeneralCharacterInfo CharacterInfo;

	public GameObject ListMenuPrefab;

	/// <summary>
	/// vMove is true while Update glides the NPC list after a flick. DownInput is true between a
	/// press on an NPC icon and the release.
	/// </summary>
	private bool vMove;

	private bool DownInput;

	public GameObject PetMenuPrafab;

	public GameObject PetRemovePrefab;

	public GameObject DeckPrefab;

	public GameObject DeckOffset;

	public GameObject NPCOffset;

	public GameObject PetOffset;

	public GameObject NPCOffsetRoot;

	public GameObject PetOffsetRoot;

	public BoxCollider NPCDragArea;

	public BoxCollider[] NPCIconCollider;

	public BoxCollider SupporterIconCollider;

	[SerializeField]
	public UIPanel MemberListPanel;

	[SerializeField]
	public UIDraggablePanel DeckListDragPanel;

	[SerializeField]
	public UIDraggablePanel PetListDragPanel;

	[SerializeField]
	public UIDragPanelContents DragPanelContents;

	[SerializeField]
	public UITable DeckTable;

	[SerializeField]
	public GoeBackButton BackButton;

	[SerializeField]
	public GoeRangeSpecification DeckRange;

	[SerializeField]
	public GoeRangeSpecification NPCRange;

	[SerializeField]
	public GoeRangeSpecification PetRange;

	[SerializeField]
	public GoeObjectRangeCheckController NPCRangeCheckController;

	[SerializeField]
	public GoeObjectRangeCheckController PetRangeCheckController;

	public BoxCollider MaskCollider;

	[SerializeField]
	public TweenPosition pTween;

	public GameObject OKButton;

	public GameObject OKButton2;

	public GameObject NOButton;

	public GameObject HaveTicketBase;

	public GameObject SortButtonRoot;

	public UISprite SortButtonImage;

	public GameObject MemberListBG;

	public GoeMaskAnimation ma;

	public GameObject CharaInfoPrefab;

	public GameObject CharacteristicInfoPrafab;

	public GameObject[] CharacteristicInfoRoot;

	public UIAnchor uiAnchor;

	private GameObject CharaInfoObject;

	/// <summary>
	/// Created once and kept. The null check in LoadSupporterIcon stops a repeated scene init from
	/// stacking remove buttons.
	/// </summary>
	private GameObject RemoveButton;

// 初期化
	void Awake()
	{

		// Range controllers start with automatic repositioning off, and the supporter camera, drag
		// area and list background stay hidden until a picker is opened.
		DeckRange.reMove = false;
		NPCRange.reMove = false;
		PetViewCamera.enabled = false;
		NPCDragArea.enabled = false;
		MemberListBG.SetActive(false);


	}


	void Start()
	{
		// The popup mask is closed almost instantly (0.01) and its collider is turned off, so the
		// scene starts with no popup catching taps.
		GoeMaskManager.Instance.CloseMask(ma, 0.01f);
		MaskCollider.enabled = false;
	}
//	イベントリスナー登録
	void OnEnable()
	{
		// The input manager's events are static, so they hold a reference to this instance. Each
		// += here needs the matching -= in OnDisable, or the handlers would keep firing on a
		// disabled scene.
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}
//	イベントリスナー解除
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}

	public override void SceneInit()
	{
		// Input stays blocked from here until StartDrawScene has faded the scene in.
		SceneMove = true;

		GUIType = 0;
    	// The vertical aspect picks the second layout set used by CreatePosition and the deck
    	// offsets.
    	if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL){
    		GUIType = 1;
    	}

		OldDeck = GoeDynamicStatusManager.Instance.SelectDeck - 1;

		// SelectOldDeck other than -1 marks a return from the equip or member screen. The deck
		// that was active then is restored and the marker is reset to -1 so it is used once.
		// Otherwise SelectDeck, which is 1-based, is converted; for example, SelectDeck 2 gives
		// SelectDcek 1.
		if(GoeDynamicStatusManager.Instance.SelectOldDeck != -1){

			SelectDcek = GoeDynamicStatusManager.Instance.SelectOldDeck;
			GoeDynamicStatusManager.Instance.SelectOldDeck = -1;
			PartyInit = false;

		} else {

			SelectDcek = GoeDynamicStatusManager.Instance.SelectDeck - 1;
			PartyInit = true;

		}

		// A SelectDeck of 0 would give -1 here, so it is clamped to the first deck.
		if(SelectDcek < 0){

			SelectDcek = 0;

		}

		MaxDeckNum = GoeDynamicStatusManager.Instance.MaxExtensionDeckNum;


		if(GUIType == 0){

			DeckOffset.transform.localPosition = new Vector3(-3358,240 , -1000);

		}else {

			DeckOffset.transform.localPosition = new Vector3(-3289,390 , -1000);

		}


	  	// CheckNPC must run before SortNPC because SortNPC filters NPClist. CheckPet fills
	  	// ItemDataList for the supporter picker.
	  	CheckNPC();

		SortNPC();

		CheckPet();

	  	ChangePanel();

		StartCoroutine(LoadSupporterIcon());

	}

	private IEnumerator LoadSupporterIcon(){

		// Everything after this wait depends on the supporter atlas being loaded, because
		// UpdateFormList fetches it from the same bundle.
		yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, "P_SupporterIcon", false) );

      	CreateDeckList();
      	// The stored decks are compared with the edited copy only when returning from the member
      	// change screen, so ChangaParty reflects edits made there.
      	if( GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.MEMBER_CHANGE){
      		CheckDeckInfoDiff();
      	}

		BackButton.SetTitleLabel(2009004);

    	CallBack.TutorialCallBack tcb = new CallBack.TutorialCallBack(TapHelpButton);
    	HelpButton.SetTapCallBack(tcb);
    	CallBack.TutorialCallBack ccb = new CallBack.TutorialCallBack(CloseHelpButton);
    	HelpButton.SetCloseCallBack(ccb);
    	HelpButton.HelpID = 18; //初期は編成リスト画面


		UpdateSortButtonImage();

		SortButtonRoot.SetActive(false);

		// The remove button is parented under PetOffset at CreatePosition(0), ahead of every
		// supporter item. Its collider stays off until the supporter picker opens.
		if(RemoveButton == null){
			RemoveButton = Instantiate(PetRemovePrefab);
			RemoveButton.transform.parent = PetOffset.transform;
	     	RemoveButton.transform.localScale = Vector3.one;
	     	RemoveButton.transform.localPosition = CreatePosition(0);
	     	PetRemoveButton = RemoveButton.GetComponent<GoePetRemoveButton>();
	     	PetRemoveButton.PartyScene = this;
	     	PetRemoveButton.DragPanelContents.draggablePanel = PetListDragPanel;
	     	PetRemoveButton.bCollider.enabled = false;
	 	}

		StartCoroutine(StartDrawScene());

		// Both picker offsets start hidden. They are re-enabled only when a picker is opened.
		NPCOffset.SetActive(false);
		PetOffset.SetActive(false);

	}

    public IEnumerator StartDrawScene(){

	  	// Two fixed updates pass before the fade-in so the first layout is drawn; only then is
	  	// SceneMove cleared to accept taps.
	  	DrawAddScene();

		yield return new WaitForFixedUpdate();

		yield return new WaitForFixedUpdate();

		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);

		SceneMove = false;

    }

//	クリア
	public override void SceneRelease()
	{
		// Children of the range controllers and characteristic objects are released first.
		// FinSceneRelease is called last, after this scene's cleanup.
		NPCRangeCheckController.ClearChild();
		PetRangeCheckController.ClearChild();

		AllResetCharacteristicInfo();

		GoeSceneManager.Instance.FinSceneRelease();
	}


	private void AllResetCharacteristicInfo(){
		// Icons are recycled before the hosting objects are destroyed. Null entries left by
		// DeleateCharacteristicInfo are skipped.
		if(CharacteristicInfoScr != null){
			foreach (BriterenCharacteristicInfo Scr in CharacteristicInfoScr.Values){
				if (Scr != null) {
					Scr.RecycleCharacteristicIcon ();
				}
			}
			CharacteristicInfoScr.Clear ();
		}

		if(CharacteristicInfo != null){
			foreach (GameObject Base in CharacteristicInfo.Values){
				if (Base != null) {
					DestroyObject (Base);
				}
			}
			CharacteristicInfo.Clear ();
		}

	}
	private void ChangePanel(){

		// On a new instance PartyType holds its default DECK value, so at scene init this path
		// turns the supporter camera off.
		if(PartyType == PARTY_TYPE.NPC || PartyType == PARTY_TYPE.PET){

		} else {
			PetViewCamera.enabled = false;
		}


	}

	private void CheckNPC(){

		GoeTableData ItemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");

		// Jobs in the trans-job category are skipped. A job whose equipped item passes
		// CheckEqupTransJobItem is read from the inventory entry at JobID + 600 instead (job 12
		// reads entry 612). Jobs with no inventory entry are left out.
		for (int i = 0; i < GoeDynamicStatusManager.Instance.CharacterIDList.Count; i++){

			int JobID = GoeDynamicStatusManager.Instance.CharacterIDList [i];
			if(GoeGenericFunction.Instance.CheckTransJobCategory(JobID)){
				continue;
			}
			GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo (JobID);
			if (Info != null ) {
				bool changeJobScene = GoeGenericFunction.Instance.CheckEqupTransJobItem(Info.itemId, Info.itemLevel);
				if(changeJobScene){
					Info = GoeUserStatusManager.Instance.GetItemInfo (JobID + 600);
				}
				GoeNPCSortClass NPCClass = new GoeNPCSortClass ();

				NPCClass.ID = Info.itemId;
				NPCClass.JobID = Info.itemId;
				NPCClass.LV = Info.itemLevel;
				NPCClass.Sort = ItemTable.GetIntFromId (Info.itemId, "sort");
				NPClist.Add (NPCClass);

			}

		}

		// NPClist ends up in ascending table sort order, which SortNPC keeps for the ALL view.
		NPClist.Sort(CompareByNPCSortID);

	}
	private void CheckPet(){
		ItemDataList.Clear ();

		Dictionary<int, GoeInventoryInfo> InventoryInfoDict = GoeUserStatusManager.Instance.InventoryInfoDict;

		GoeTableData ItemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");

		// Only items that exist in the item table, have a count above zero and belong to a
		// supporter category are kept, copied into GoeItemClass rows.
		foreach (GoeInventoryInfo Info in InventoryInfoDict.Values) {

			GoeItemClass Temp = new GoeItemClass ();

			if( ! ItemTable.ContainsId(Info.itemId) ){
				continue;
			}

			if(Info.itemNum <= 0){
				continue;
			}

			int ItemCategory = ItemTable.GetIntFromId (Info.itemId, "category");
			if (! GoeGenericFunction.Instance.SupporterCategoryCheck(ItemCategory) ) {
				continue;
			}

			Temp.itemId = Info.itemId;
			Temp.itemLevel = Info.itemLevel;
			Temp.itemNum = Info.itemNum;
			Temp.itemExp = Info.itemExp;
			Temp.itemMaster = Info.itemMaster;
			Temp.SortID = ItemTable.GetIntFromId (Info.itemId, "sort");
			Temp.Category = ItemTable.GetIntFromId (Info.itemId, "category");
			Temp.Rank = ItemTable.GetIntFromId(Info.itemId, "rank");

			ItemDataList.Add(Temp);

		}

    	GoeItemSortAscendingOrderClass ItemSort = new GoeItemSortAscendingOrderClass();
		// The order comes from GoeItemSortAscendingOrderClass. List index k later maps to
		// supporter button position k + 1.
		ItemDataList.Sort(ItemSort);

	}

	private void UpdateSortButtonImage(){

		switch (SortType) {

			case SORT_TYPE.ALL:
				SortButtonImage.spriteName = "ic_member_01_all";
				break;

			case SORT_TYPE.SHORT:
				SortButtonImage.spriteName = "zicon_m_01";
				break;

			case SORT_TYPE.MIDDLE:
				SortButtonImage.spriteName = "zicon_m_02";
				break;

			case SORT_TYPE.LONG:
				SortButtonImage.spriteName = "zicon_m_03";
				break;

			case SORT_TYPE.LEVEL:
				SortButtonImage.spriteName = "ic_member_06_level";
				break;

		}

	}

	public void TapMemberSortButton(){

   	 	// Ignored while the back transition or the member list tween runs, so the list is not
   	 	// rebuilt mid-animation.
   	 	if(WaitBackButtonTween){
      		return;
    	}

    	if(MemberOffsetTween.enabled){
    		return;
    	}

    	// The sort cycles ALL → SHORT → MIDDLE → LONG → LEVEL → ALL.
    	switch (SortType) {

    		case SORT_TYPE.ALL:
    			SortType	= SORT_TYPE.SHORT;
    			break;

    		case SORT_TYPE.SHORT:
    			SortType	= SORT_TYPE.MIDDLE;
    			break;

    		case SORT_TYPE.MIDDLE:
    			SortType	= SORT_TYPE.LONG;
    			break;

    		case SORT_TYPE.LONG:
    			SortType	= SORT_TYPE.LEVEL;
    			break;

    		case SORT_TYPE.LEVEL:
    			SortType	= SORT_TYPE.ALL;
    			break;


    	}

		// The list scrolls back to the top, which is the same origin UpdateRangeCheck sets for the
		// range check.
		NPCOffset.transform.localPosition = new Vector3(0,0,-500);

		UpdateSortButtonImage();

    	ReCreateNPCList();

	}

	public void SortNPC(){

		SortNPClist.Clear ();
  	  	for (int i = 0; i < NPClist.Count; i++){
	  	  	GoeNPCSortClass Temp =  NPClist[i];
  	  		// The NPC's attribute code comes from the equip allow table and is matched against the
  	  		// numeric SortType value.
  	  		int Jobtype = GoeDataTableManager.Instance.GetIntFromLabel("mst_npc_equip_allow_item_categories", Temp.JobID, "attribute" );

  	  		switch (SortType) {

  	  			case SORT_TYPE.ALL:
  	  			case SORT_TYPE.LEVEL:
  	  				SortNPClist.Add(Temp);
  	  				break;

  	  			case SORT_TYPE.SHORT:
  	  			case SORT_TYPE.MIDDLE:
  	  			case SORT_TYPE.LONG:
			     	// SHORT, MIDDLE and LONG are 1, 2 and 3, so the enum value is compared with
			     	// the attribute directly. Attribute 4 passes every filter. For example, MIDDLE
			     	// keeps attributes 2 and 4 and drops 1 and 3.
			     	if(Jobtype == (int)SortType){
		     			SortNPClist.Add(Temp);
		     		} else if(Jobtype == 4){
		     			SortNPClist.Add(Temp);
		     		}
  	  				break;

  	  		}

  	  	}

  	  	// LEVEL keeps every NPC and reorders by level descending, breaking ties by sort value. ALL
  	  	// keeps NPClist order.
  	  	if(SortType == SORT_TYPE.LEVEL){
  	  		SortNPClist.Sort(CompareByNPCLV);
  	  	}

  	  	MaxIndex = SortNPClist.Count;

	}



    private void DeleteDisableNPCMenu(int newStart, int newEnd, int oldStart, int oldEnd){
      	// int.MinValue acts as an unset marker. The helper reports a half-open range of indices
      	// that left the view, and negative values for both mean nothing to delete.
      	int DeleteStart = int.MinValue;
      	int DeleteEnd = int.MinValue;
      	goeCalcIconRowArea.GetDeleteIconIndex(ref DeleteStart, ref DeleteEnd, newStart, newEnd, oldStart, oldEnd);
      	if (DeleteStart < 0 && DeleteEnd < 0){
      		return;
      	}

      	for( int DeleteIndex = DeleteStart ; DeleteIndex < DeleteEnd ; ++DeleteIndex ){
      		DeleteNPCMenuFromIndex(DeleteIndex);
      	}
    }



    private void DeleteNPCMenuFromIndex(int index){
      	// Indices that were never created are ignored, so overlapping delete ranges cannot fail.
      	if( dicNPCMenu.ContainsKey(index) == false ){
      		return;
      	}

      	BriterenCharaIcon CharaIcon = dicNPCMenu[index];
  	  	// The icon leaves both the script list and the dictionary before going back to the pool,
  	  	// so no stale reference stays behind.
  	  	NPCScriptList.Remove(CharaIcon);
  		dicNPCMenu.Remove(index);

  		GoeCharaIconPoolManager.Instance.RecycleCharaIcon(CharaIcon.gameObject);

    }


    private void CreateEnableNPCMenu(List<GoeNPCSortClass> arr, int newStart, int newEnd, int oldStart, int oldEnd){
      	int CreateStart = int.MinValue;
      	int CreateEnd = int.MinValue;

		goeCalcIconRowArea.GetCreateIconIndex(ref CreateStart, ref CreateEnd, newStart, newEnd, oldStart, oldEnd);
    	// Indices already shown return false and are skipped, so re-entering a range creates no
    	// duplicates.
    	for( int CreateIndex = CreateStart ; CreateIndex < CreateEnd ; ++CreateIndex ){

      		if(CreateNPCMenuFromIndex(CreateIndex, arr) == false){
        		continue;
      		}

    	}

    }


    private bool CreateNPCMenuFromIndex(int index, List<GoeNPCSortClass> arr){
      	// A false return means the row already has an icon. True is returned even when the pool
      	// gives no object.
      	if( dicNPCMenu.ContainsKey(index) == true ){
     		return false;
      	}

      	GoeNPCSortClass SortData = arr[index];
		GameObject makedObject = GoeCharaIconPoolManager.Instance.CreateCharaIcon();
      	if( makedObject != null ){

   			makedObject.transform.parent = NPCOffset.transform;
		    makedObject.transform.localScale = Vector3.one;
		    makedObject.transform.localPosition = CreateMemberPosition(index);

			BriterenCharaIcon CharaIcon = makedObject.GetComponent<BriterenCharaIcon>();
		    CharaIcon.SetCharaIcon(SortData.JobID, SortData.LV, uiAnchor);
		    CharaIcon.bCollider.enabled = true;
		   	// Press, click and long-press handlers are bound by method name. Renaming
		   	// PressListButton, TapMenu or KeepPressMenu would silently unbind them. The long press
		   	// fires after 0.4 s.
		   	CharaIcon.SetPress(this.gameObject, "PressListButton");
		    CharaIcon.SetClick(this.gameObject, "TapMenu");
		    CharaIcon.SetKeepPress(this.gameObject, "KeepPressMenu");
		    CharaIcon.SetKeepPressTime(0.4f);


        	// An NPC already in one of the deck's slots is drawn selected.
        	if(SelectNPCList.IndexOf(SortData.ID) != -1){
				CharaIcon.SetSelect(true);
			} else {
				CharaIcon.SetSelect(false);
			}

			NPCScriptList.Add(CharaIcon);
			dicNPCMenu[index] = CharaIcon;
      	}

     	return true;

    }




    private IEnumerator CreateNPCList(){
		UpdateNPCRangeSize();
		UpdateRangeCheck();

      	// oldPos starts at int.MinValue so the first pass always computes the visible range. The
      	// loop never ends by itself and is stopped by name, which works only because it is started
      	// with StartCoroutine("CreateNPCList").
      	int oldPos = int.MinValue;
      	int oldStart = 0;
      	int oldEnd = 0;
    	while( true ){
      		int newPos = (int)NPCOffset.transform.localPosition.y;

  		    // The visible range is recomputed only when the list's y moves. It is rebuilt only
  		    // when the visible index range changes.
  		    if( oldPos == newPos ){
				yield return new WaitForEndOfFrame();
  		    	continue;
  		    }

  		    int newStart = 0;
  		    int newEnd = 0;
  		    // The row height is IntervalMembertY and 6 matches xCount, so visible indices follow
  		    // the same grid as CreateMemberPosition.
  		    goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, -60, IntervalMembertY, 6, 4, SortNPClist.Count);
  		    if( oldStart == newStart && oldEnd == newEnd ){
  				yield return new WaitForEndOfFrame();
  		      continue;
  		    }

	      	DeleteDisableNPCMenu(newStart, newEnd, oldStart, oldEnd);
			CreateEnableNPCMenu(SortNPClist, newStart, newEnd, oldStart, oldEnd);

	      	oldPos = newPos;
	      	oldStart = newStart;
	      	oldEnd = newEnd;

    		yield return new WaitForEndOfFrame();
    	}
	}

	private void UpdateRangeCheck(){

		Vector3[] pos = new Vector3[ 4 ];

		// The scroll limits span from the first cell to the last item's cell. With an empty list
		// the last index is -1, giving row -1 / 6 = 0 and column -1 % 6 = -1, so (-420, -50).
		pos[0] = CreateMemberPosition(0);
		pos[1] = CreateMemberPosition(SortNPClist.Count - 1 );
		pos[2] = CreateMemberPosition(SortNPClist.Count - 1  );
		pos[3] = CreateMemberPosition(0);
		NPCRange.reMove = false;
   		// This origin matches the position TapMemberSortButton resets to.
   		NPCRange.SetOriginPos(new Vector3(0, 0,-500));
		NPCRange.SetLimitClear();
		NPCRange.SetLimitPos(pos, IntervalMembertX, IntervalMembertY);
		NPCRange.StopCheckRange = false;
		NPCRange.ResetisDown();

	}


    private void DeleteDisablePetMenu(int newStart, int newEnd, int oldStart, int oldEnd){
      	int DeleteStart = int.MinValue;
      	int DeleteEnd = int.MinValue;
      	// Supporter counterpart of DeleteDisableNPCMenu, working on dicPetMenu and the supporter
      	// list pool.
      	goeCalcIconRowArea.GetDeleteIconIndex(ref DeleteStart, ref DeleteEnd, newStart, newEnd, oldStart, oldEnd);
      	if (DeleteStart < 0 && DeleteEnd < 0){
      		return;
      	}

      	for( int DeleteIndex = DeleteStart ; DeleteIndex < DeleteEnd ; ++DeleteIndex ){
      		DeletePetMenuFromIndex(DeleteIndex);
      	}
    }



    private void DeletePetMenuFromIndex(int index){
      	if( dicPetMenu.ContainsKey(index) == false ){
      		return;
      	}

      	GoePetMenuButton Prefab = dicPetMenu[index];
  	  	PetScriptList.Remove(Prefab);
  		dicPetMenu.Remove(index);

  		GoePartySupporterListMenuPoolManger.Instance.RecyclePartyListMenu(Prefab.gameObject);

    }


    private void CreateEnablePetMenu(ArrayList arr, int newStart, int newEnd, int oldStart, int oldEnd){
      	int CreateStart = int.MinValue;
      	int CreateEnd = int.MinValue;

		goeCalcIconRowArea.GetCreateIconIndex(ref CreateStart, ref CreateEnd, newStart, newEnd, oldStart, oldEnd);
    	for( int CreateIndex = CreateStart ; CreateIndex < CreateEnd ; ++CreateIndex ){

      		if(CreatePetMenuFromIndex(CreateIndex, arr) == false){
        		continue;
      		}

    	}

    }


    private bool CreatePetMenuFromIndex(int index, ArrayList arr){

      	if( dicPetMenu.ContainsKey(index) == true ){
    		return false;
      	}

      	// The item is placed at index + 1 because position 0 holds the remove button.
      	GoeItemClass ItemData = (GoeItemClass)arr[index];
		GameObject makedObject = GoePartySupporterListMenuPoolManger.Instance.CreatePartyListMenu();
      	if( makedObject != null ){

   			makedObject.transform.parent = PetOffset.transform;
		    makedObject.transform.localScale = Vector3.one;
		    makedObject.transform.localPosition = CreatePosition(index + 1);

			GoePetMenuButton ItemScr = makedObject.GetComponent<GoePetMenuButton>();
		    ItemScr.SetStatus(ItemData.itemId, ItemData.itemLevel);
		    ItemScr.PartyScene = this;
		    ItemScr.DragPanelContents.draggablePanel = PetListDragPanel;
		    ItemScr.bCollider.enabled = true;

	     	PetScriptList.Add(ItemScr);
			dicPetMenu[index] = ItemScr;

       	  	// The button for the edited deck's current supporter gets the check mark. All others
       	  	// are cleared, since pooled buttons may carry marks from earlier use.
       	  	GoeDeckInfo Deck = DeckInfo[ SelectDeckIndex ];
        	if(ItemScr.GetPetID() == Deck.SupporterID){
        		ItemScr.SelectMenu();
        	} else{
        		ItemScr.EraseCheckMark();
        	}

      	}



      	return true;

    }



    private IEnumerator CreatePetList(){
		UpdatePetRangeSize();
		UpdatePetRangeCheck();

      	int oldPos = int.MinValue;
      	int oldStart = 0;
      	int oldEnd = 0;
    	while( true ){
      		int newPos = (int)PetOffset.transform.localPosition.y;

  		    if( oldPos == newPos ){
				yield return new WaitForEndOfFrame();
  		    	continue;
  		    }

  		    int newStart = 0;
  		    int newEnd = 0;
  		    // Same polling scheme as CreateNPCList, sized by ItemDataList.Count and the supporter
  		    // layout values passed here.
  		    goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, 125, 130, 2, 6, ItemDataList.Count);
  		    if( oldStart == newStart && oldEnd == newEnd ){
  				yield return new WaitForEndOfFrame();
  		      continue;
  		    }

	      	DeleteDisablePetMenu(newStart, newEnd, oldStart, oldEnd);
			CreateEnablePetMenu(ItemDataList, newStart, newEnd, oldStart, oldEnd);

	      	oldPos = newPos;
	      	oldStart = newStart;
	      	oldEnd = newEnd;

    		yield return new WaitForEndOfFrame();
    	}
	}


	private void UpdatePetRangeCheck(){

		Vector3[] pos = new Vector3[ 4 ];

		pos[0] = CreatePosition(0);
		// The last item sits at CreatePosition(Count) because items occupy positions 1 to Count
		// after the remove button.
		pos[1] = CreatePosition(ItemDataList.Count);
		pos[2] = CreatePosition(ItemDataList.Count);
		pos[3] = CreatePosition(0);

		PetRange.reMove = false;
		PetRange.SetOriginPos(new Vector3(-6368,127,-400));
		PetRange.SetLimitClear();
		PetRange.SetLimitPos(pos, 348, 140);
		PetRange.StopCheckRange = false;


	}


	private Vector3 CreateMemberPosition(int index){

		Vector3 Ret = StartMemberPos;
		// Integer division gives the row and the remainder the column, six per row, so rows grow
		// downward by IntervalMembertY.
		int y = index / xCount;
		int x = index % xCount;

		Ret.x += x * IntervalMembertX;
		Ret.y -= y * IntervalMembertY;

		return Ret;
	}

	private Vector3 CreatePosition(int index){

		Vector3 Ret = StartPos;

    	// In the default layout items alternate between two columns. Index 3 is odd, so x = 178 +
    	// 356 = 534 and y = -34 - 128 * 1 = -162. In the vertical layout the same index stays at x
    	// 178 with y = -34 - 384 = -418.
    	if(GUIType == 0 && index % 2 == 1  ){
    		Ret.x += IntervalX;
    	}

    	if(GUIType == 0 ){
	    	Ret.y += IntervalY * ( index / 2 );
	    }

    	if(GUIType == 1){
    		Ret.y += IntervalY * index;
    	}

		return Ret;

	}

	private void UpdateNPCRangeSize(){
		// The visible window the range controller checks against depends on the screen aspect.
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL){
			NPCRange.rangeSize = new Vector2(720,280);
			NPCRange.rangePos = new Vector2(0,-156);
      	} else {
			NPCRange.rangeSize = new Vector2(360,600);
			NPCRange.rangePos = new Vector2(177,-300);
      	}
	}

	private void UpdatePetRangeSize(){

		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL){
			PetRange.rangeSize = new Vector2(720,260);
			PetRange.rangePos = new Vector2(355,-125);
      		// The clip rectangle for supporter rows differs per aspect as well.
      		PetRangeCheckController.clipRange = new Vector4(-6013,2,720,265);
		} else {
			PetRange.rangeSize = new Vector2(360,600);
			PetRange.rangePos = new Vector2(177,-300);
      		PetRangeCheckController.clipRange = new Vector4(-4001,10,360,605);
		}

	}




    private void SetSelectNPC(){

		GoeDeckInfo Deck = DeckInfo[ SelectDeckIndex ];
     	SelectNPCList.Clear();
  	  	// Deck NPC IDs are copied into SelectNPCList, then NPClist entry i is paired with
  	  	// NPCScriptList entry i by position. NPCScriptList must therefore hold at least as many
  	  	// entries as NPClist.
  	  	for (int j = 0; j < Deck.NpcIDs.Length; j++){

  	  		SelectNPCList.Add(	Deck.NpcIDs[ j ] );

  	  	}

		if (NPClist != null && NPClist.Count > 0) {

		  	for (int i = 0; i < NPClist.Count; i++){

  	  			GoeNPCSortClass Temp =  NPClist[i];
  	  			BriterenCharaIcon CharaIcon = NPCScriptList[i] ;
  	  			if ( SelectNPCList.IndexOf(Temp.ID) != -1 ) {
  	  				CharaIcon.SetSelect( true );
  	  			} else {
  	  				CharaIcon.SetSelect( false );
  	  			}
  	  		}

		}

  	}


	private void CheckDeckInfoDiff(){

		if (OldDeck != GoeDynamicStatusManager.Instance.SelectDeck) {
			GoeDynamicStatusManager.Instance.ChangaParty = true;
			return;
		}

		// The stored decks are compared field by field with TempDeckInfo. The first difference
		// sets ChangaParty and ends the search; break leaves the deck loop and return leaves the
		// NPC loop.
		GoeDeckInfo[] DeckList = GoeUserStatusManager.Instance.GetDeckInfo();

		for (int i = 0; i < DeckList.Length; i++){

			if (DeckList[i].WeaponID != GoeDynamicStatusManager.Instance.TempDeckInfo[i].WeaponID ) {
				GoeDynamicStatusManager.Instance.ChangaParty = true;
				break;
			}

			if (DeckList[i].AccesID != GoeDynamicStatusManager.Instance.TempDeckInfo[i].AccesID ) {
				GoeDynamicStatusManager.Instance.ChangaParty = true;
				break;
			}

			if (DeckList[i].DressID != GoeDynamicStatusManager.Instance.TempDeckInfo[i].DressID ) {
				GoeDynamicStatusManager.Instance.ChangaParty = true;
				break;
			}

			if (DeckList[i].PrincessAccesID[0] != GoeDynamicStatusManager.Instance.TempDeckInfo[i].PrincessAccesID[0] ) {
				GoeDynamicStatusManager.Instance.ChangaParty = true;
				break;
			}

			if (DeckList[i].PrincessAccesID[1] != GoeDynamicStatusManager.Instance.TempDeckInfo[i].PrincessAccesID[1] ) {
				GoeDynamicStatusManager.Instance.ChangaParty = true;
				break;
			}

			if (DeckList[i].SupporterID != GoeDynamicStatusManager.Instance.TempDeckInfo[i].SupporterID ) {
				GoeDynamicStatusManager.Instance.ChangaParty = true;
				break;
			}

			for (int j = 0; j < DeckList[i].NpcIDs.Length; j++){

				if (DeckList[i].NpcIDs[j] != GoeDynamicStatusManager.Instance.TempDeckInfo[i].NpcIDs[j] ) {
					GoeDynamicStatusManager.Instance.ChangaParty = true;
					return;
				}
			}

		}

	}

	private void CreateDeckList(){

	  	GoeDeckInfo[] AlldeckList = GoeUserStatusManager.Instance.GetDeckInfo();

		// Each entry is a fresh GoeDeckInfo with the fields copied across. DeckInfo therefore
		// shares no object with the server decks or TempDeckInfo, but it assumes Init gives NpcIDs
		// at least four entries.
		for (int i = 0; i < DeckInfo.Length; i++) {

			DeckInfo[i] = new GoeDeckInfo();
			DeckInfo[i].Init();

			DeckInfo[i].DeckID = AlldeckList[i].DeckID;

			// Returning from the member change screen restores the unsaved edits kept in
			// TempDeckInfo. Otherwise the stored server decks are used.
			if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.MEMBER_CHANGE){
				DeckInfo[i].NpcIDs[ 0 ] = GoeDynamicStatusManager.Instance.TempDeckInfo[i].NpcIDs[ 0 ];
				DeckInfo[i].NpcIDs[ 1 ] = GoeDynamicStatusManager.Instance.TempDeckInfo[i].NpcIDs[ 1 ];
				DeckInfo[i].NpcIDs[ 2 ] = GoeDynamicStatusManager.Instance.TempDeckInfo[i].NpcIDs[ 2 ];
				DeckInfo[i].NpcIDs[ 3 ] = GoeDynamicStatusManager.Instance.TempDeckInfo[i].NpcIDs[ 3 ];
				DeckInfo[i].WeaponID = GoeDynamicStatusManager.Instance.TempDeckInfo[i].WeaponID;
				DeckInfo[i].AccesID = GoeDynamicStatusManager.Instance.TempDeckInfo[i].AccesID;
				DeckInfo[i].DressID = GoeDynamicStatusManager.Instance.TempDeckInfo[i].DressID;
				DeckInfo[i].PrincessAccesID[0] = GoeDynamicStatusManager.Instance.TempDeckInfo[i].PrincessAccesID[0];
				DeckInfo[i].PrincessAccesID[1] = GoeDynamicStatusManager.Instance.TempDeckInfo[i].PrincessAccesID[1];
				DeckInfo[i].SupporterID = GoeDynamicStatusManager.Instance.TempDeckInfo[i].SupporterID;
			} else {
				DeckInfo[i].NpcIDs[ 0 ] = AlldeckList[i].NpcIDs[ 0 ];
				DeckInfo[i].NpcIDs[ 1 ] = AlldeckList[i].NpcIDs[ 1 ];
				DeckInfo[i].NpcIDs[ 2 ] = AlldeckList[i].NpcIDs[ 2 ];
				DeckInfo[i].NpcIDs[ 3 ] = AlldeckList[i].NpcIDs[ 3 ];
				DeckInfo[i].WeaponID = AlldeckList[i].WeaponID;
				DeckInfo[i].AccesID = AlldeckList[i].AccesID;
				DeckInfo[i].DressID = AlldeckList[i].DressID;
				DeckInfo[i].PrincessAccesID[0] = AlldeckList[i].PrincessAccesID[0];
				DeckInfo[i].PrincessAccesID[1] = AlldeckList[i].PrincessAccesID[1];
				DeckInfo[i].SupporterID = AlldeckList[i].SupporterID;
			}
		}

      	// Range checking stays off while decks are created and laid out. WaitDeckReposition turns
      	// it back on once the positions are final.
      	DeckRange.StopCheckRange = true;
		DeckRange.reMove = false;
      	DeckList.Clear();
      	for (int i = 0; i < MaxDeckNum; i++){

	  	   		GameObject CreateParty = Instantiate(DeckPrefab);
     	   		CreateParty.transform.parent = DeckOffset.transform;
     	   		CreateParty.transform.localScale = Vector3.one;
     	  		CreateParty.transform.localPosition = Vector3.zero;
	     	  	GoePartyDeck Scr = CreateParty.GetComponent<GoePartyDeck>();

     	  		bool DeckIconSelect = false;
     	  		// Only the active deck (SelectDcek) is created highlighted.
     	  		if(i == SelectDcek){
     	  			DeckIconSelect = true;
     	  		}
     	  		Scr.PartyScene = this;
     	  		Scr.SetDeck(i, DeckIconSelect);
     		    // All six drag areas of a deck forward drags to the shared deck list panel, so
     		    // dragging anywhere on a deck scrolls the list.
     		    Scr.DragPanelContents1.draggablePanel = DeckListDragPanel;
     		    Scr.DragPanelContents2.draggablePanel = DeckListDragPanel;
     		    Scr.DragPanelContents3.draggablePanel = DeckListDragPanel;
     		    Scr.DragPanelContents4.draggablePanel = DeckListDragPanel;
     		    Scr.DragPanelContents5.draggablePanel = DeckListDragPanel;
     		    Scr.DragPanelContents6.draggablePanel = DeckListDragPanel;
     	  		DeckList.Add(Scr);

      	}

      	StartCoroutine(WaitDeckReposition());



	}

	private IEnumerator WaitDeckReposition() {

     	for (int i = 0; i < MaxDeckNum; i++){
     			GoePartyDeck Scr = (GoePartyDeck)DeckList[i];
     			GameObject Base = Scr.gameObject;

     	  		// Scale is set before the table repositions, so the layout uses the final deck
     	  		// size: 0.78 in the vertical layout.
     	  		if(GUIType == 0){
     		 		Base.transform.localScale = Vector3.one;
     	  		} else {
 		 			Base.transform.localScale = new Vector3(0.78f, 0.78f, 1f);
     	  		}

     	}

		// Waiting a fixed update before and after Reposition lets the table and the range limits
		// see settled positions.
		yield return new WaitForFixedUpdate();

		DeckTable.Reposition();

    	yield return new WaitForFixedUpdate();

		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL){
			DeckRange.rangeSize = new Vector2(720,470);
			DeckRange.rangePos = new Vector2(360,-240);
      	} else {
			DeckRange.rangeSize = new Vector2(600,760);
			DeckRange.rangePos = new Vector2(290,-370);
      	}


		DeckRange.enabled = true;


      	// Limits are recomputed from the repositioned decks, then range checking resumes.
      	DeckRange.ResetOriginPos();
		DeckRange.SetLimitClear();
		DeckRange.SetLimitPos();
		DeckRange.StopCheckRange = false;

	}

	public void MoveList(PARTY_TYPE type)
	{
		// This holds the text ID handed to the back button's title change effect, not a
		// percentage.
		int percent = 0;

		// The help button is hidden during the slide and shown again by WaitListMove.
		HelpButton.gameObject.SetActive(false);

		if (type == PARTY_TYPE.DECK)
		{
			percent = 2009004;			// 文言ID
			// DECK slides the list from -1512 back to 0 and FORM slides it the other way. Going
			// back to DECK also closes any open picker.
			ListTween.from = new Vector3(-1512, 0, 0);
			ListTween.to = new Vector3(0, 0, 0);
			DeckViewCamera.enabled = true;

       		if(PartyType == PARTY_TYPE.NPC || PartyType == PARTY_TYPE.PET){

				CloseNPCList();
       		}

		}
		else if (type == PARTY_TYPE.FORM)
		{
			percent = 2009001;			// 文言ID
			ListTween.from = new Vector3(0, 0, 0);
			ListTween.to = new Vector3(-1512, 0, 0);
		}
		PartyType = type;
		ListTween.Reset();
		ListTween.Play(true);
		BackButton.StartChangeEffect(percent);

		StartCoroutine(WaitListMove());

	}

	private IEnumerator WaitListMove() {
		// After the slide (0.31 s) the camera and help page for the new view are switched on.
		// Entering FORM deactivates every deck object, and TapBackButton reactivates them.
		yield return new WaitForSeconds(0.31f);

		if (PartyType == PARTY_TYPE.DECK)
		{
			PetViewCamera.enabled = false;
    		HelpButton.HelpID = 18; //編成リスト画面
    		NPCOffset.SetActive(false);
    		PetOffset.SetActive(false);
		}
		else if (PartyType == PARTY_TYPE.FORM)
		{

			DeckViewCamera.enabled = false;
    		HelpButton.HelpID = 19; //編成画面

			int i = 0;
			while (i < DeckList.Count) {

				GoePartyDeck Scr = (GoePartyDeck)DeckList[i];
				GameObject Base = Scr.gameObject;
				Base.SetActive(false);
				i++;
			}

		}
		HelpButton.gameObject.SetActive(true);
	}

	private void CloseNPCList(){
		UpdateNPCList(false);
	}

	private void UpdateFormList(int _index){

		GoeDeckInfo Deck = DeckInfo[ _index ];

		// A weapon ID of 0 means the deck has no player setup, so slot 0 shows "-" and a blank
		// job.
		if(Deck.WeaponID != 0){
		    GoeCharacterInfo ClassInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
			int JobID = GoeUserStatusManager.Instance.GetJobFromWeaponID (Deck.WeaponID);

			CharaIcon[0].SetLevel(ClassInfo.charaLevel);
			CharaIcon[0].SetIconJob(JobID, false);
	    	CharaIcon[0].SetIconFrame(PlayerType.MINE);
	    	// Attribute icons appear only once CheckOpenRank6 is true. Otherwise -1 hides them.
	    	if(GoeGenericFunction.Instance.CheckOpenRank6()){
		    	CharaIcon[0].SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(JobID));
	    	} else {
		    	CharaIcon[0].SetAttribute(-1);
	    	}
		} else {
	    	CharaIcon[0].iconLabel.text = "-";
	    	CharaIcon[0].SetIconJob(0, true);
	    	CharaIcon[0].SetIconFrame(PlayerType.MINE);
	    	CharaIcon[0].SetAttribute(-1);

		}

	  	for (int j = 0; j < Deck.NpcIDs.Length; j++){

	    	// An ID of 0 or below is an empty slot shown as "-". Filled slots read their level
	    	// from the inventory entry for that ID.
	    	if(Deck.NpcIDs[ j ] <= 0){
		    	CharaIcon[ j + 1 ].iconLabel.text = "-";
		    	CharaIcon[ j + 1 ].SetIconJob(0, true);
		    	CharaIcon[ j + 1 ].SetAttribute(-1);

      		} else {
      			GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo (Deck.NpcIDs[ j ]);

	    		CharaIcon[ j + 1 ].SetLevel(Info.itemLevel);
		    	CharaIcon[ j + 1 ].SetIconJob(Deck.NpcIDs[ j ], true );
		    	if(GoeGenericFunction.Instance.CheckOpenRank6()){
			    	CharaIcon[ j + 1 ].SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(Deck.NpcIDs[ j ]));
		    	} else {
			    	CharaIcon[ j + 1 ].SetAttribute(-1);
		    	}
		  	}

      	  	// Selection highlights, scale tweens and masks are reset so the form shows every icon
      	  	// unhighlighted.
      	  	NPCSelect[ j ].enabled = false;
		  	MemberScale[ j ].enabled = false;
		  	MemberIconMaskSprite[ j ].enabled = false;
	    	MemberLevelMaskSprite[ j ].enabled = false;
		  	MemberZokuseiMaskSprite[ j ].enabled = false;

    	}

    	PlayerIconMaskSprite.enabled = false;
    	PlayerLevelMaskSprite.enabled = false;
    	PlayerZokuseiMaskSprite.enabled = false;

    	// The atlas comes from the bundle loaded in LoadSupporterIcon, so this must run after that
    	// load finished.
    	GameObject Atlas = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, "P_SupporterIcon" ) as GameObject;
    	UIAtlas  Array = Atlas.GetComponent<UIAtlas>();

    	PetIcon.atlas = Array;

    	if(Deck.SupporterID != 0){
    		// The sprite name is built from the supporter ID, for example 305 gives
    		// "pet_icon_305". No supporter uses "pet_icon_0".
    		PetIcon.spriteName = "pet_icon_" + Deck.SupporterID;
			GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo (Deck.SupporterID);
	    		PetLevel.text = Info.itemLevel.ToString();

      	} else {

    		PetIcon.spriteName = "pet_icon_0";
	    		PetLevel.text = "-";

      	}

    	PetSelect.enabled = false;
    	PetScale.enabled = false;
    	PetIconMaskSprite.enabled = false;
    	PetLevelMaskSprite.enabled = false;
    	PetZokuseiMaskSprite.enabled = false;
    	// The supporter attribute icon is shown only with rank 6 open and a supporter set. If the
    	// supporter_data table lacks the row or column, the icon keeps its previous state.
    	if(GoeGenericFunction.Instance.CheckOpenRank6() && Deck.SupporterID != 0){

    		GoeTableData Table = GoeDataTableManager.Instance.GetTableData("supporter_data");
    		int ssc_id = GoeDataTableManager.Instance.GetSupporterDataID(Deck.SupporterID);

    		if( Table.ContainsId(ssc_id) && Table.ContainsKey("Attribute")){

    			PetAttributeIcon.spriteName = GoeDynamicStatusManager.Instance.zIcon[ Table.GetIntFromId(ssc_id, "Attribute") ];
    			PetAttributeIcon.enabled = true;

    		}

    	} else {
	    	PetAttributeIcon.enabled = false;
    	}
	}

	private IEnumerator ChangeEquipScene(int _index)
	{
   		// A deck without a player setup is filled from the player's current weapon, accessory and
   		// princess gear before opening the equip screen. Its DeckID becomes the 1-based index.
   		if(DeckInfo[ _index ].WeaponID == 0 ){
   			DeckInfo[ _index ].DeckID = _index + 1;
   			DeckInfo[ _index ].WeaponID = GoeUserStatusManager.Instance.GetWeaponItemId();
   			DeckInfo[ _index ].AccesID = GoeUserStatusManager.Instance.GetAcceItemId();
   			DeckInfo[ _index ].DressID = GoeUserStatusManager.Instance.GetPrincessItemId();
   			DeckInfo[ _index ].PrincessAccesID[0] = GoeUserStatusManager.Instance.GetPrincessAcceItemId(0);
   			DeckInfo[ _index ].PrincessAccesID[1] = GoeUserStatusManager.Instance.GetPrincessAcceItemId(1);
   		}

   		GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.EQUIP;
   		// The array itself is handed over, not a copy. SelectOldDeck lets SceneInit restore the
   		// active deck when this scene is entered again.
   		GoeDynamicStatusManager.Instance.TempDeckInfo = DeckInfo;
   		GoeDynamicStatusManager.Instance.SelectOldDeck = SelectDcek;
		DeckViewCamera.enabled = false;

    	yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

    	// Pooled icons are returned only after the screen is black, so nothing visibly disappears.
    	AllRecycle();

    	GoeSceneManager.Instance.RemoveScene();
	}

	private void AllRecycle(){

		foreach (GoePartyDeck Scr in DeckList) {

			Scr.RecycleItemIcon();

		}

		for( int i = 0; i < NPCScriptList.Count; ++i ){
			BriterenCharaIcon Scr = NPCScriptList[i];
			GoeCharaIconPoolManager.Instance.RecycleCharaIcon(Scr.gameObject);
    	}

		for( int i = 0; i < PetScriptList.Count; ++i ){
			GoePetMenuButton Scr = PetScriptList[i];
			GoePartySupporterListMenuPoolManger.Instance.RecyclePartyListMenu(Scr.gameObject);
    	}

	}


  private IEnumerator ChangeNPCEquipScene(int _index)
  {

    // Same hand-off as ChangeEquipScene but to the member upgrade screen, and no gear is filled
    // in.
    GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.MEMBER_UPGRADE;
    GoeDynamicStatusManager.Instance.TempDeckInfo = DeckInfo;
    GoeDynamicStatusManager.Instance.SelectOldDeck = SelectDcek;
    DeckViewCamera.enabled = false;

    yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

    AllRecycle();

    GoeSceneManager.Instance.RemoveScene();
  }


	public void TapEquipChange(int _index)
	{
		// SceneMove blocks a second tap from starting a second transition.
		if(SceneMove){
			return;
		}

		SceneMove = true;
   		GoeDynamicStatusManager.Instance.SelectEquipChangeDeck = _index;
		StartCoroutine(ChangeEquipScene(_index));
	}

	public void TapDeckChange(int _index)
	{

    if(WaitBackButtonTween){
      return;
    }

		if(SceneMove){
			return;
		}

    if(BackButton.Tween.enabled) {
      return;
    }

		// SelectDeckIndex must be set before UpdateFormList and the selection copy, because both
		// read the edited deck from it.
		SelectDeckIndex= _index;
      	UpdateFormList(_index);

		GoeDeckInfo Deck = DeckInfo[ SelectDeckIndex ];
     	SelectNPCList.Clear();
  	  	for (int j = 0; j < Deck.NpcIDs.Length; j++){
  	  		SelectNPCList.Add(	Deck.NpcIDs[ j ] );
  	  	}
		UpdateCharacteristicInfo(Deck);

		MoveList(PARTY_TYPE.FORM);

	}

	public void TapSelectDeck(int _index){

		if(SceneMove){
			return;
		}

		// Only a deck with all four NPC slots filled can become active. Otherwise an OK dialog
		// appears and nothing changes.
		if(DeckInfo[ _index ].NpcIDs[0] <= 0 || DeckInfo[ _index ].NpcIDs[1] <= 0 || DeckInfo[ _index ].NpcIDs[2] <= 0 || DeckInfo[ _index ].NpcIDs[3] <= 0 ){

      		CallBack.CallBack CALLBAK = new CallBack.CallBack( ErrorDialog);

			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CALLBAK, 20000077, null);

			return;
		}

		SelectDcek = _index;
		// Exactly one deck object shows the active state, and ChangaParty makes leaving post the
		// change.
		for (int i = 0; i < DeckList.Count; i++){
			GoePartyDeck Scr = (GoePartyDeck)DeckList[i];
			if( i == SelectDcek){
   	  			Scr.SetSelectState(true);
   	  		} else {
   	  			Scr.SetSelectState(false);
   	  		}

		}

		GoeDynamicStatusManager.Instance.ChangaParty = true;

	}

  public void TapNPCEquipChange(int _index)
  {
	    	// The level gate runs before the SceneMove check, so the level dialog can appear even
	    	// during a transition. The required level is passed as the dialog argument.
	    	if(GoeUserStatusManager.Instance.GetLevel() < GoeDynamicStatusManager.Instance.DrawNPCUpGradeLevel){
	    		ArrayList lv = new ArrayList();
	    		lv.Add(GoeDynamicStatusManager.Instance.DrawNPCUpGradeLevel);

      			CallBack.CallBack LVCALLBAK = new CallBack.CallBack( LVisnotEnough);

				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, LVCALLBAK, 20000039, lv);

	    		return;
	    	}

		if(SceneMove){
			return;
		}

		SceneMove = true;
		StartCoroutine(ChangeNPCEquipScene(_index));
  }

  	private void LVisnotEnough(NorvaLix.CallBackType Type){

    	GoePopUpManager.Instance.RemoveDialog();

  	}

    private void ErrorDialog(NorvaLix.CallBackType Type)
    {

    	GoePopUpManager.Instance.RemoveDialog();

    }


    private void KeepPressMenu(int job)
    {

    	// The preview is parented to this scene at z -1500, in front of the lists. While it
    	// exists, back and touch handlers return early until EndPreview destroys it.
    	CharaInfoObject = Instantiate(CharaInfoPrefab);
    	if(CharaInfoObject == null){
    		return;
    	}

    	CharacterInfo= CharaInfoObject.GetComponent<GoeGeneralCharacterInfo>();
    	if(CharacterInfo == null){
    		DestroyObject(CharaInfoObject);
    		return;
    	}

    	CharaInfoObject.transform.parent = transform;
    	CharaInfoObject.transform.localScale = Vector3.one;
    	CharaInfoObject.transform.localPosition = new Vector3(0,0,-1500);

    	CharacterInfo.SetCharaInfo(job,GoeGeneralCharacterInfo.INFO_TYPE.NOW);
    	CharacterInfo.EndTarget = this.gameObject;
    	// The preview calls back by method name, so EndPreview must keep that name.
    	CharacterInfo.EndFunction = "EndPreview";

    }

	public void EndPreview(){

		if(CharaInfoObject != null){
			DestroyObject(CharaInfoObject);
			CharaInfoObject = null;
			CharacterInfo = null;

		}

	}

	private void PressListButton()
	{
    	// Drag tracking is used only for the NPC picker. A new press also stops any running flick
    	// glide.
    	if(PartyType != PARTY_TYPE.NPC){
    		return;
    	}

		vMove = false;

		DownInput = true;

	}

	public void TapMenu(int job)
	{
    	if(ListTween.enabled){
      		return;
    	}

      	// When the tapped NPC already sits in a slot, the two slots swap. With [10,20,30,40],
      	// SelectNum 0 and job 30: nowUse 2 and beforeJob 10, so slot 2 becomes 10 and slot 0
      	// becomes 30, giving [30,10... no: [30,20,10,40].
      	int nowUse = SelectNPCList.IndexOf(job);

      	if( nowUse != -1 ){
        	int beforeJob = (int)SelectNPCList[SelectNum];
        	// Job 0 comes from tapping an empty form slot via TapChangeButton, and IndexOf(0)
        	// finds the first empty slot, which need not be the tapped one. So the displaced NPC
        	// goes to TapButtonIndex: [10,0,30,40], SelectNum 0, tapping slot 1 gives
        	// [0,10,30,40].
        	if(job == 0){
          		SelectNPCList[TapButtonIndex] = beforeJob;
        	}  else {
          		SelectNPCList[nowUse] = beforeJob;
        	}

        	if(job == 0){
          		// Characteristic slots are offset by one because slot 0 is the player.
          		OneUpdateCharacteristicInfo(beforeJob, TapButtonIndex + 1);
        	} else {
          		OneUpdateCharacteristicInfo(beforeJob, nowUse + 1);
        	}
      	}

      SelectNPCList[SelectNum] = job;
      GoeDynamicStatusManager.Instance.ChangaParty = true;

      SortButtonRoot.SetActive(false);
      // The picker closes and the edit is written back to the deck before the form and the
      // selected slot's characteristics are redrawn.
      UpdateNPCList(true);
      UpdateFormList(SelectDeckIndex);
      OneUpdateCharacteristicInfo(job, SelectNum + 1);

      vMove = false;

	}


	private void DeleateCharacteristicInfo(int index)
	{

    	// Slots are emptied by storing null rather than removing the key. CreateCharacteristicInfo
    	// later overwrites the entry.
    	if(CharacteristicInfoScr.ContainsKey(index)){
      		BriterenCharacteristicInfo CharaChar = CharacteristicInfoScr[index];
      		if (CharaChar != null) {
		      	CharaChar.RecycleCharacteristicIcon();
		      	CharaChar = null;
		      	CharacteristicInfoScr[index] = null;
		  	}
		}

    	if(CharacteristicInfo.ContainsKey(index)){

			GameObject OldObject = CharacteristicInfo[index];
			if(OldObject != null){
	        	DestroyObject(OldObject);
	        	OldObject = null;
	        	CharacteristicInfo[index] = null;
	        }
		}

	}

	private void UpdatePlayerCharacteristicInfo(int job, int itemID)//index 0がプレイヤー
    {

      // Slot 0 is rebuilt from the job and the weapon item ID passed in.
      DeleateCharacteristicInfo(0);

		GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo(job);

		int SetWeaponID = GoeGenericFunction.Instance.GetNPCWeapon(job,Info.itemLevel);

      	CreateCharacteristicInfo(job, itemID, 0);
    }


    private void OneUpdateCharacteristicInfo(int job, int index){

      // A job with no inventory entry, such as 0 for an empty slot, leaves the slot empty after
      // the delete.
      DeleateCharacteristicInfo(index);

		GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo(job);

		if(Info != null){
			int SetWeaponID = GoeGenericFunction.Instance.GetNPCWeapon(job,Info.itemLevel);

      		CreateCharacteristicInfo(job, SetWeaponID, index);
		}

    }

    public void TapPetMenu(int id)
    {
      // The supporter is written straight into the edited deck and the picker closes. Passing 0
      // through TapRemovePetMenu clears it.
      GoeDynamicStatusManager.Instance.ChangaParty = true;

      GoeDeckInfo Deck = DeckInfo[ SelectDeckIndex ];
      Deck.SupporterID = id;

      UpdateNPCList(true);
      UpdateFormList(SelectDeckIndex);
    }

    public void TapRemovePetMenu()
    {
      GoeDynamicStatusManager.Instance.ChangaParty = true;

      GoeDeckInfo Deck = DeckInfo[ SelectDeckIndex ];
      Deck.SupporterID = 0;

      UpdateNPCList(true);
      UpdateFormList(SelectDeckIndex);
    }

  public void UpdateNPCList(bool isForm)
  {
    GoeDeckInfo Deck = DeckInfo[ SelectDeckIndex ];

    // SelectNPCList is copied back slot by slot, so its count must not exceed NpcIDs.Length.
    for (int i = 0; i < SelectNPCList.Count; i++){
      Deck.NpcIDs [ i ] = (int)SelectNPCList[i];
    }

    // 武器がない場合の処理
    if(Deck.WeaponID == 0){
		// A deck edited without a player setup takes the player's current gear, and slot 0
		// characteristics are rebuilt to match.
		Deck.WeaponID = GoeUserStatusManager.Instance.GetWeaponItemId();
		Deck.AccesID = GoeUserStatusManager.Instance.GetAcceItemId();
		Deck.DressID = GoeUserStatusManager.Instance.GetPrincessItemId();
		Deck.PrincessAccesID[0] = GoeUserStatusManager.Instance.GetPrincessAcceItemId(0);
		Deck.PrincessAccesID[1] = GoeUserStatusManager.Instance.GetPrincessAcceItemId(1);

	  	int JobID = GoeUserStatusManager.Instance.GetJobFromWeaponID(Deck.WeaponID);
    	UpdatePlayerCharacteristicInfo(JobID, Deck.WeaponID);
    }

    
    if(NPCType){
	    // The open picker slides out: the NPC list toward y -350, the supporter list to an
	    // aspect-dependent spot.
	    MemberOffsetTween.from = NPCOffset.transform.localPosition;
	    MemberOffsetTween.to = new Vector3(0, -350, -500);
      	MemberOffsetTween.enabled = false;
      	MemberOffsetTween.Reset();
      	MemberOffsetTween.Play(true);
    } else{

	    PetOffsetTween.from = PetOffset.transform.localPosition;
      	if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL){
	    	PetOffsetTween.to = new Vector3(-6368, -200, -400);
      	} else {
	    	PetOffsetTween.to = new Vector3(-4178, -420, -400);
      	}
      	PetOffsetTween.Reset();
      	PetOffsetTween.Play(true);

    }

    // List icons lose their colliders and the form icons regain theirs, so no list icon can be
    // tapped mid-slide.
    WaitMemberTweenPlay = true;
    NPCRange.StopCheckRange = true;
    PetRange.StopCheckRange = true;

    foreach (BriterenCharaIcon NPCScr in NPCScriptList){
     	NPCScr.bCollider.enabled = false;
    }

	foreach (GoePetMenuButton PetScr in PetScriptList){
     	PetScr.bCollider.enabled = false;
    }

	if(PetRemoveButton != null){
     	PetRemoveButton.bCollider.enabled = false;
	}

    for (int i = 0; i < NPCIconCollider.Length; i++){
      NPCIconCollider[i].enabled = true;
    }
    SupporterIconCollider.enabled = true;

    NPCDragArea.enabled = false;

    // The polling coroutine is stopped by name so the list stops rebuilding rows while it slides
    // away.
    if(NPCType){
      StopCoroutine("CreateNPCList");
    } else {
      StopCoroutine("CreatePetList");
    }
    StartCoroutine(WaitNPCListMove(isForm));


  }



	private IEnumerator WaitNPCListMove(bool isForm)
	{

   	   // isForm is false only when MoveList closes the list on the way back to the deck list.
   	   // MoveList sets PartyType itself then.
   	   if(isForm){
    		MemberListBGTween.Play(false);
   	   }

		yield return new WaitForSeconds(0.31f);

    	if(isForm){
    		PartyType = PARTY_TYPE.FORM;
		}
    	PetViewCamera.enabled = false;
    	if(isForm){
    		MemberListBG.SetActive(false);
    	}

    	// Every instantiated icon of the closed list goes back to its pool and the index maps are
    	// cleared, so the next open starts from an empty view.
    	if(NPCType){
	    	for( int i = 0; i < NPCScriptList.Count; ++i ){
				GoeCharaIconPoolManager.Instance.RecycleCharaIcon(NPCScriptList[i].gameObject);
	    	}
	    	NPCScriptList.Clear();
	    	dicNPCMenu.Clear();
	 	} else {
	    	for( int i = 0; i < PetScriptList.Count; ++i ){
				GoePartySupporterListMenuPoolManger.Instance.RecyclePartyListMenu(PetScriptList[i].gameObject);
	    	}
	    	PetScriptList.Clear();
	    	dicPetMenu.Clear();
	 	}

		// The tween block is cleared one frame after recycling, so a tap in the same frame cannot
		// reopen the list.
		yield return new WaitForEndOfFrame();
		WaitMemberTweenPlay = false;
	}

	public void TapChangeButton(GameObject gameObject)
	{

		if(ListTween.enabled || WaitMemberTweenPlay){
			return;
		}

		if(PartyType == PARTY_TYPE.NPC){
	   		// Icon objects are named "NPCIcon" plus a 1-based slot, so "NPCIcon3" is slot 2. With
	   		// the picker open, tapping a form icon picks that slot's current NPC through TapMenu.
	   		int Temp = int.Parse(gameObject.name.Replace("NPCIcon",string.Empty)) - 1;
   			int Job = (int)SelectNPCList[Temp];
   			TapButtonIndex = Temp;
		  TapMenu(Job);
		} else {
			NPCType = true;
			// Opening the NPC picker disables the supporter drag contents and the supporter icon
			// collider, highlights the tapped slot, and masks the player and supporter icons.
			SetDragPanel(true);
			SetPushIcon(true);
	   		SelectNum = int.Parse(gameObject.name.Replace("NPCIcon",string.Empty)) - 1;
	        NPCSelect[SelectNum].transform.localScale = MemberScale[SelectNum].from;
   			NPCSelect[SelectNum].enabled = true;
   			MemberScale[SelectNum].Reset();
    		MemberScale[SelectNum].Play(true);
    		UpdateIconMask(true);
			PartyType = PARTY_TYPE.NPC;
		  SortButtonRoot.SetActive(true);
		  DrawNPCList();

		  MemberListBG.SetActive(true);
		  MemberListBGTween.Play(true);
		}

	}


	private void UpdateIconMask(bool _npc){
     	GoeDeckInfo Deck = DeckInfo[ SelectDeckIndex ];

		// The player icon and level are always masked. The attribute mask follows the attribute
		// visibility rule in UpdateFormList.
		StartUpdateIconMask(PlayerIconMaskSprite, PlayerIconMask, true);
		StartUpdateIconMask(PlayerLevelMaskSprite, PlayerLevelMask, true);
     	if(Deck.WeaponID != 0){
			StartUpdateIconMask(PlayerZokuseiMaskSprite, PlayerZokuseiMask, GoeGenericFunction.Instance.CheckOpenRank6());
 	   	} else {
			StartUpdateIconMask(PlayerZokuseiMaskSprite, PlayerZokuseiMask, false);
	    }

		// true masks the supporter, leaving the NPC slots clear for the NPC picker. false masks
		// the four NPC slots for the supporter picker.
		if (_npc) {

			StartUpdateIconMask(PetIconMaskSprite, PetIconMask, true);
			StartUpdateIconMask(PetLevelMaskSprite, PetLevelMask, true);
     		if(Deck.SupporterID != 0){
						StartUpdateIconMask(PetZokuseiMaskSprite, PetZokuseiMask, GoeGenericFunction.Instance.CheckOpenRank6());

 	   		} else {
 	   					StartUpdateIconMask(PetZokuseiMaskSprite, PetZokuseiMask,false);
	    	}

		} else{

		  	for (int i = 0; i < 4; i++){

				StartUpdateIconMask(MemberIconMaskSprite[i], MemberIconMask[i], true);
				StartUpdateIconMask(MemberLevelMaskSprite[i], MemberLevelMask[i], true);

		     	if(Deck.NpcIDs[i] > 0){
						StartUpdateIconMask(MemberZokuseiMaskSprite[i], MemberZokuseiMask[i], GoeGenericFunction.Instance.CheckOpenRank6());
		     	} else {
			  		StartUpdateIconMask(MemberZokuseiMaskSprite[i], MemberZokuseiMask[i], false);
		  	   	}
			}
		}
	}

	private void StartUpdateIconMask(UISprite _sprite, TweenColor _color, bool _state){
		_sprite.enabled = _state;
		// The sprite starts fully transparent so the color tween always begins from the same
		// value.
		_sprite.color = new Color(0,0,0,0);
		_color.Reset();
		_color.Play(true);
	}

	private void DrawNPCList()
	{
		WaitMemberTweenPlay = true;

    	WaitMemberListUpMove();

	}

	private void WaitMemberListUpMove()
	{


   		NPCOffset.SetActive(true);

  		// The list starts at y -200 with range checking paused. CreateNPCList resumes it through
  		// UpdateRangeCheck once limits are set.
  		Vector3 tt = NPCOffset.transform.localPosition;
   		tt.y = -200;
   		NPCOffset.transform.localPosition = tt;
		NPCRange.StopCheckRange = true;

		NPCRange.CheckreMove();
    	NPCDragArea.enabled = true;

    	StartCoroutine( WaitMemberListUpMoveSecond() );
 		// Started by name so StopCoroutine("CreateNPCList") in the close paths can end it.
 		StartCoroutine("CreateNPCList");
	}


	private IEnumerator WaitMemberListUpMoveSecond()
	{
		yield return new WaitForSeconds(0.31f);
		WaitMemberTweenPlay = false;

	}

	public void TapPetIcon()
	{

		if(ListTween.enabled || WaitMemberTweenPlay){
			return;
		}

		// Tapping the supporter icon with its picker open re-selects the current supporter, which
		// closes the picker without changing it.
		if(PartyType == PARTY_TYPE.PET){
      		GoeDeckInfo Deck = DeckInfo[ SelectDeckIndex ];
      		TapPetMenu(Deck.SupporterID);
			return;
		}

	   	NPCType = false;
		SetDragPanel(false);
		SetPushIcon(false);

		MemberListBG.SetActive(true);
		MemberListBGTween.Play(true);
		PartyType = PARTY_TYPE.PET;
		PetSelect.transform.localScale = PetScale.from;
      	PetSelect.enabled = true;
      	PetScale.Reset();
      	PetScale.Play(true);
    	UpdateIconMask(false);
		DrawPetList();

  	}

   private void DrawPetList()
   {
     WaitMemberTweenPlay = true;
     WaitPetListUpMove();
   }

   private void WaitPetListUpMove()
   {

     PetOffset.SetActive(true);

     // The remove button's collider is enabled only while this picker is open. UpdateNPCList turns
     // it off again.
     if(PetRemoveButton != null){
	     PetRemoveButton.bCollider.enabled = true;
     }

     Vector3 tt = PetOffset.transform.localPosition;
     tt.y = -200;
     PetOffset.transform.localPosition = tt;
     PetRange.StopCheckRange = false;
     PetRange.CheckreMove();

     PetViewCamera.enabled = true;
     NPCDragArea.enabled = true;

     StartCoroutine( WaitPetListUpMoveSecond() );
     // Started by name so the close paths can stop it with StopCoroutine("CreatePetList").
     StartCoroutine("CreatePetList");
   }

   private IEnumerator WaitPetListUpMoveSecond()
   {

     yield return new WaitForSeconds(0.31f);
     WaitMemberTweenPlay = false;


   }

  public string CreatePostFormString ()
  {
    // The whole DeckInfo array, every deck, is serialized for the formation request.
    string sendParam = GoeGenericFunction.Instance.CreatePostFormString(DeckInfo);

    return sendParam;
  }




    private void UpdateCharacteristicInfo(GoeDeckInfo Info)
    {
		// Every slot is rebuilt from scratch: slot 0 from the weapon's job and weapon ID, NPC slot
		// j as j + 1 with the weapon GetNPCWeapon gives for the NPC's level.
		AllResetCharacteristicInfo();

		//index 0がプレイヤー
		if(Info.WeaponID != 0){
			GoeCharacterInfo ClassInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
			int SetWeaponID = GoeUserStatusManager.Instance.GetJobFromWeaponID(Info.WeaponID);

			CreateCharacteristicInfo(SetWeaponID, Info.WeaponID, 0);
		}

	  	for (int j = 0; j < Info.NpcIDs.Length; j++){
	  		// Empty NPC slots get no characteristic object.
	  		if(Info.NpcIDs [ j ] <= 0){
	  			continue;
	  		}
	  		GoeInventoryInfo ClassInfo = GoeUserStatusManager.Instance.GetItemInfo(Info.NpcIDs [ j ]);

	  		int SetWeaponID = GoeGenericFunction.Instance.GetNPCWeapon (Info.NpcIDs [ j ], ClassInfo.itemLevel);

	  		CreateCharacteristicInfo(Info.NpcIDs [ j ], SetWeaponID, j + 1);

    }
  }

  private void CreateCharacteristicInfo(int _JobID, int _itemID, int _index){

    // Entries are overwritten without removing an earlier object, so callers empty the slot first
    // through DeleateCharacteristicInfo or AllResetCharacteristicInfo.
    CharacteristicInfo[_index] = Instantiate(CharacteristicInfoPrafab);

    if(CharacteristicInfo[_index] == null){
      return;
    }

    CharacteristicInfoScr[_index] = CharacteristicInfo[_index].GetComponent<BriterenCharacteristicInfo>();

    if(CharacteristicInfoScr[_index] == null){
      Destroy(CharacteristicInfo[_index]);
      return;
    }

    // Each slot is parented to its own root, so _index must be within CharacteristicInfoRoot.
    CharacteristicInfo[_index].transform.parent = CharacteristicInfoRoot[_index].transform;
    CharacteristicInfo[_index].transform.localScale = Vector3.one;
    CharacteristicInfo[_index].transform.localPosition = Vector3.zero;
    CharacteristicInfoScr[_index].CreateCharacteristicInfo(_JobID,_itemID);


  }



    public void ReCreateNPCList(){

    		// The sequence is: stop polling, recycle every icon, clear the index map, re-filter,
    		// and restart by name. The restarted coroutine then rebuilds the visible rows from the
    		// new SortNPClist.
    		base.StopCoroutine("CreateNPCList");
    		vMove = false;

	    	for( int i = 0; i < NPCScriptList.Count; ++i ){
				GoeCharaIconPoolManager.Instance.RecycleCharaIcon(NPCScriptList[i].gameObject);
		    }
		    NPCScriptList.Clear();
		    dicNPCMenu.Clear();


      		SortNPC();

			base.StartCoroutine("CreateNPCList");

    MemberListPanel.Refresh();

  }


  public void TapTabButton(SORT_TYPE _type){

    SortType = _type;

    ReCreateNPCList();

  }

  public void TapBackButton()
  {
    // Back is ignored during any transition, while the preview is open, or while nameChangeFlg is
    // set.
    if(WaitBackButtonTween){
      return;
    }

    if(WaitMemberTweenPlay){
      return;
    }

		if(SceneMove){
			return;
		}

    if(BackButton.Tween.enabled) {
      return;
    }

    if(CharaInfoObject != null ) {
      return;
    }

    if(nameChangeFlg){
      return;
    }

	switch (PartyType)
	{
		case PARTY_TYPE.DECK:
			BackWorldMap();
			break;

  		case PARTY_TYPE.FORM:
  		case PARTY_TYPE.NPC:
  		case PARTY_TYPE.PET:

			WaitBackButtonTween = true;
			bool isSelect = false;
			// The edited deck is redrawn with the active highlight only if it is also the active
			// deck.
			if(SelectDeckIndex == SelectDcek){
				isSelect = true;
			}
			GoePartyDeck Scr;
			// Deck objects hidden on entering the form screen are shown again. The edited deck's
			// icons are recycled and rebuilt from its updated DeckInfo.
			for (int i = 0; i < DeckList.Count; i++){
				Scr = (GoePartyDeck)DeckList[i];
	     	  	GameObject Base = Scr.gameObject;
	     	  	Base.SetActive(true);
	      	}
			Scr = (GoePartyDeck)DeckList[SelectDeckIndex];
			Scr.RecycleItemIcon();
			Scr.SetDeck(SelectDeckIndex,isSelect);

			MoveList(PARTY_TYPE.DECK);

      		StartCoroutine( WaitBackButtonTweenFunction() );
      		SortButtonRoot.SetActive(false);
    		MemberListBGTween.Play(false);
    		// Both list coroutines stop so no pooled icons are created after returning to the deck
    		// list.
    		StopCoroutine("CreateNPCList");
    		StopCoroutine("CreatePetList");

			break;

		}

	}


  private IEnumerator WaitBackButtonTweenFunction ()
  {
	yield return new WaitForSeconds(0.35f);
    	WaitBackButtonTween = false;
    	MemberListBG.SetActive(false);
  }


  private bool CheckEquip()
  {
    for (int i = 0; i < DeckInfo.Length; i++) {

      // Only decks with all four NPC slots set are checked, and they need a weapon, accessory and
      // dress above zero. Decks with an empty slot pass.
      if( DeckInfo[i].NpcIDs [ 0 ] != 0 &&
          DeckInfo[i].NpcIDs [ 1 ] != 0 &&
          DeckInfo[i].NpcIDs [ 2 ] != 0 &&
          DeckInfo[i].NpcIDs [ 3 ] != 0
          ){
		if(DeckInfo[ i ].WeaponID <= 0 ){
			return false;
		}
		if (DeckInfo[ i ].AccesID <= 0 ) {
			return false;
		}
		if (DeckInfo[ i ].DressID <= 0 ) {
			return false;
		}
	  }
    }

    return true;
  }

  private bool CheckNGDeck()
  {
    for (int i = 0; i < DeckInfo.Length; i++) {

		if(DeckInfo[ i ].WeaponID > 0 ){
			// A deck with a player setup but any empty NPC slot fails. Its YES/NO dialog lets the
			// user continue anyway, and CheckInitDeckInfo then resets that deck.
			if(DeckInfo[ i ].NpcIDs [ 0 ] <= 0 ||
				DeckInfo[ i ].NpcIDs [ 1 ] <= 0 ||
				DeckInfo[ i ].NpcIDs [ 2 ] <= 0 ||
				DeckInfo[ i ].NpcIDs [ 3 ] <= 0){
				return false;
			}
	  	}

    }
    return true;
  }


  private void CheckPostChangeNPCFormation ()
  {

    // Checks run in order, and the first failure shows its dialog and stops. The dialog callbacks
    // pick up the chain, and the request is sent only when every check passes or is confirmed.
    if(!CheckEquip()){

      CallBack.CallBack CALLBAK = new CallBack.CallBack( CloseEquipNGDialog);

		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CALLBAK, 20000087, null);
		return;

    }

    if(!CheckNGDeck()){

      CallBack.CallBack CALLBAK = new CallBack.CallBack( CloseNGDeckDialog);

		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, CALLBAK, 20000076, null);
		return;

    }

    if(OldDeck != SelectDcek){

      CallBack.CallBack CALLBAK = new CallBack.CallBack( CloseChangeDeckDialog);

		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, CALLBAK, 20000078, null);
		return;

    }

    // The 1-based active deck is stored before posting, and FinPostChangeNPC continues the exit.
    GoeDynamicStatusManager.Instance.SelectDeck = SelectDcek + 1;

    CallBack.NetWorkCallBack CALLBAK1 = new CallBack.NetWorkCallBack( FinPostChangeNPC);
    GalreBexVariable.Instance.ChangeNPCFormation(CreatePostFormString(),CALLBAK1);

  }


  private void BackWorldMap()
  {
    SceneMove = true;
    // With no change since entry, the scene leaves without a request.
    if(GoeDynamicStatusManager.Instance.ChangaParty){

      CheckPostChangeNPCFormation();

    } else {

      StartCoroutine(ChangeScene());

    }
  }


  private void CloseEquipNGDialog(NorvaLix.CallBackType Type)
  {
    GoePopUpManager.Instance.RemoveDialog();

    // Clearing both flags returns control to the user for further edits.
    SceneMove = false;
    gotoTicketBuy = false;

  }

  private void CloseNGDeckDialog(NorvaLix.CallBackType Type)
  {
    GoePopUpManager.Instance.RemoveDialog();

    // YES continues with the remaining active-deck check. NO cancels the exit.
    if(Type == NorvaLix.CallBackType.YES){

      if(OldDeck != SelectDcek){

		CallBack.CallBack CALLBAK = new CallBack.CallBack( CloseChangeDeckDialog);

		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, CALLBAK, 20000078, null);

      } else {

    		GoeDynamicStatusManager.Instance.SelectDeck = SelectDcek + 1;

    		CallBack.NetWorkCallBack CALLBAK1 = new CallBack.NetWorkCallBack( FinPostChangeNPC);
    		GalreBexVariable.Instance.ChangeNPCFormation(CreatePostFormString(),CALLBAK1);

      }

    } else {

    	SceneMove = false;
    	gotoTicketBuy = false;

    }


  }

  private void CloseChangeDeckDialog(NorvaLix.CallBackType Type)
  {
    GoePopUpManager.Instance.RemoveDialog();

    if(Type == NorvaLix.CallBackType.YES){

    		GoeDynamicStatusManager.Instance.SelectDeck = SelectDcek + 1;

    		CallBack.NetWorkCallBack CALLBAK1 = new CallBack.NetWorkCallBack( FinPostChangeNPC);
    		GalreBexVariable.Instance.ChangeNPCFormation(CreatePostFormString(),CALLBAK1);
    		// The flag is set right after the request call. FinPostChangeNPC reads it to start the
    		// map BGM.
    		ChangeBGMFlg = true;

    } else {

    	SceneMove = false;
    	gotoTicketBuy = false;	
    }

  }

  private void InitDeckInfo(GoeDeckInfo info, int index){
    info.Init();
    // Callers pass a 1-based deck number.
    info.DeckID = index;
  }

  private void CheckInitDeckInfo(){
    for (int i = 0; i < DeckInfo.Length; i++) {
      // Any deck with an empty NPC slot is reset to its initial state. Every deck, reset or not,
      // is then stored into the user status at its index.
      if( DeckInfo[i].NpcIDs [ 0 ] <= 0 ||
          DeckInfo[i].NpcIDs [ 1 ] <= 0 ||
          DeckInfo[i].NpcIDs [ 2 ] <= 0 ||
          DeckInfo[i].NpcIDs [ 3 ] <= 0
          ){

          InitDeckInfo(DeckInfo[i],i+1);
      }

      GoeUserStatusManager.Instance.SetDeckInfo(DeckInfo[i],i);
    }
  }

  private void FinPostChangeNPC(GalreBex.ErrorCode eCode)
  {
    // Only s_OK reloads players and continues. gotoTicketBuy chooses the ticket shop over stage
    // select.
    if(eCode == GalreBex.ErrorCode.s_OK){

  		NorvaLixManager.Instance.LoadAllPlayerAndPrincess(false);

		if(ChangeBGMFlg){
	       	if(GoeSpecialItemBGMManager.Instance != null){
				GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", false);
			}
		}

      if(gotoTicketBuy){
        StartCoroutine(ChangeTicketShopScene());
      } else {

	      StartCoroutine(ChangeScene());
	  }

    }

  }
  private IEnumerator ChangeScene(){

    // Decks are normalized and list polling stops before the fade. Pooled icons are recycled only
    // once the screen is black.
    CheckInitDeckInfo();

    StopCoroutine("CreateNPCList");
    StopCoroutine("CreatePetList");

    GoeDynamicStatusManager.Instance.ChangaParty = false;

	DeckViewCamera.enabled = false;

   	yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

   	AllRecycle();

   	GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
   	GoeSceneManager.Instance.RemoveScene();


  }

  private IEnumerator WaitExtentionFunction ()
  {
	yield return new WaitForSeconds(0.32f);
    	WaitExtention = false;
  }

  public void TapDeckUpdateButton()
  {
     if(WaitExtention){
      return;
    }


    // With fewer tickets than needed the popup only explains the shortage. Otherwise it offers the
    // next deck: OpenDeckNum 3 makes the text show 4.
    int ticketNum = GoeUserStatusManager.Instance.getTicket(true);
    if(ticketNum < GoeDynamicStatusManager.Instance.NeedExtensionDeckNum) {
      PopUpType = POPUP_TYPE.EXTENTION_NG;
      PopUpLabel.text = GoeDataTableManager.Instance.GetText(2009014);
      HaveTicketBase.SetActive(false);
    } else {
      PopUpType = POPUP_TYPE.EXTENTION_OK;
      PopUpLabel.text = GoeDataTableManager.Instance.GetText(2009012).Replace("%d",(GoeDynamicStatusManager.Instance.OpenDeckNum+1).ToString());
      HaveTicketBase.SetActive(true);
      HaveTicketNum.SetNumber(GoeUserStatusManager.Instance.getTicket(true), true);
    }

      // The deck camera object is turned off so the deck list does not draw over the popup.
      // WaitClosePopUp turns it back on.
      DeckViewCamera.gameObject.SetActive(false);
      OKButton.SetActive(true);
      NOButton.SetActive(true);
      OKButton2.SetActive(false);
      pTween.Play(true);
      GoeMaskManager.Instance.OpenMask(ma, 0.3f, 0.5f);
      WaitExtention = true;
      StartCoroutine(WaitExtentionFunction());

  }

  private void FinPostExtensionDeck(GalreBex.ErrorCode eCode)
  {
    if(eCode == GalreBex.ErrorCode.s_OK){


      // The newly opened deck is at index OpenDeckNum - 1. When more can still be opened, the deck
      // after it refreshes its extension button; with OpenDeckNum 4 that is deck 3 opened and deck
      // 4 refreshed.
      GoePartyDeck Scr = (GoePartyDeck)DeckList[ GoeDynamicStatusManager.Instance.OpenDeckNum - 1 ];
      Scr.OpenDeck();
      if(GoeDynamicStatusManager.Instance.OpenDeckNum < GoeDynamicStatusManager.Instance.MaxExtensionDeckNum){
       	Scr = (GoePartyDeck)DeckList[ GoeDynamicStatusManager.Instance.OpenDeckNum ];
  		Scr.UpdateDeckUpdateButton();
      }

      // The popup switches to a single confirm button that closes through TapOKButton2.
      OKButton.SetActive(false);
      NOButton.SetActive(false);
      OKButton2.SetActive(true);
      pTween.Play(true);
      PopUpLabel.text = GoeDataTableManager.Instance.GetText(2009013).Replace("%d",GoeDynamicStatusManager.Instance.OpenDeckNum.ToString());
      HaveTicketNum.SetNumber(GoeUserStatusManager.Instance.getTicket(true), true);
      WaitExtention = true;
        StartCoroutine(WaitExtentionFunction());

    }

  }


  private IEnumerator ChangeTicketShopScene(){

    CheckInitDeckInfo();

    GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.TICKET;

    DeckViewCamera.enabled = false;

    // The first visit shows the ticket tutorial instead of leaving. CloseTutorial saves it and
    // FinSaveUserTutorial re-runs this coroutine, which then fades and leaves.
    if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.BuyTicket) == 0){

    	CallBack.TutorialCallBack tcb = new CallBack.TutorialCallBack(CloseTutorial);
		GoePopUpManager.Instance.DrawHelp(1011, tcb);

    	yield break;
    }

   	yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

   	AllRecycle();

   	GoeSceneManager.Instance.RemoveScene();


  }

  private void CloseTutorial(){

  		GoeUserStatusManager.Instance.SetTutorialsList(14);

		CallBack.NetWorkCallBack CALLBAK = new CallBack.NetWorkCallBack(FinSaveUserTutorial);

		GalreBexVariable.Instance.SaveUserTutorial(CALLBAK);


  }

  private void FinSaveUserTutorial(GalreBex.ErrorCode eCode){

  	  StartCoroutine(ChangeTicketShopScene());

  }

	private void TapHelpButton() {
    		// Both 3D views are hidden while help is shown. CloseHelpButton restores only the one
    		// the current view uses.
    		DeckViewCamera.enabled = false;
    		PetViewCamera.enabled = false;
	}

	private void CloseHelpButton() {
		if(PartyType == PARTY_TYPE.DECK){
    		DeckViewCamera.enabled = true;
      	} else if(PartyType == PARTY_TYPE.PET){
    		PetViewCamera.enabled = true;
      	}
    }

    private void SetDragPanel(bool _npc)
    {

      if(_npc){
      	DragPanelContents.enabled = false;
      } else {
       	DragPanelContents.enabled = true;
      }

    }

    private void SetPushIcon(bool isNPC){
    	if(isNPC){
     		for (int i = 0; i < NPCIconCollider.Length; i++){
      			NPCIconCollider[i].enabled = true;
    		}
    		SupporterIconCollider.enabled = false;
    	} else {
     		for (int i = 0; i < NPCIconCollider.Length; i++){
      			NPCIconCollider[i].enabled = false;
    		}
    		SupporterIconCollider.enabled = true;
    	}
    }

    public void TapOKButton()
    {
      if(PopUpType == POPUP_TYPE.EXTENTION_OK){

       CallBack.NetWorkCallBack CALLBAK = new CallBack.NetWorkCallBack(FinPostExtensionDeck);

       // The request asks for deck number OpenDeckNum + 1, matching the popup text.
       GalreBexVariable.Instance.ExtensionDeck(GoeDynamicStatusManager.Instance.OpenDeckNum+1, CALLBAK);
       pTween.Play(false);
       WaitExtention = true;
       StartCoroutine(WaitExtentionFunction());

      } else{
      // Choosing the ticket shop first posts any pending formation. gotoTicketBuy routes
      // FinPostChangeNPC to the shop afterwards.
      gotoTicketBuy = true;
      if(GoeDynamicStatusManager.Instance.ChangaParty){

      	CheckPostChangeNPCFormation();

      } else {
        StartCoroutine(ChangeTicketShopScene());
          StartCoroutine(CloseExtensionDeckDialog());
      }

      }
    }

    private IEnumerator CloseExtensionDeckDialog(){
      PopUpType = POPUP_TYPE.NONE;
      pTween.Play(false);
      GoeMaskManager.Instance.CloseMask(ma, 0.3f);
      WaitExtention = true;
      StartCoroutine(WaitExtentionFunction());

      // The popup closes and, after 0.2 s, WaitClosePopUp waits another 0.3 s before the deck
      // camera returns.
      yield return new WaitForSeconds(0.2f);

      StartCoroutine(WaitClosePopUp());
    }

    public void TapOKButton2()
    {
        TapNOButton();
  }


    public void TapNOButton()
    {

      // Clearing PopUpType stops TapMask and the back key from closing the popup twice.
      PopUpType = POPUP_TYPE.NONE;
      StartCoroutine(WaitClosePopUp());
      pTween.Play(false);
      GoeMaskManager.Instance.CloseMask(ma, 0.3f);
      WaitExtention = true;
      StartCoroutine(WaitExtentionFunction());
    }

  private IEnumerator WaitClosePopUp()
  {
    yield return new WaitForSeconds(0.3f);
      DeckViewCamera.gameObject.SetActive(true);
  }

    public void TapMask()
    {
      if(PopUpType != POPUP_TYPE.NONE){
        TapNOButton();
      }
    }

	public GoePartyScene.PARTY_TYPE GetPartyType()
	{
  		return PartyType;
	}



    private void Update()
    {
    	// The list eases toward MovePos with a 0.1 s smoothing time and stops within 0.001. It
    	// stops at once if NPCRange is repositioning the list itself, so the two do not fight.
    	if(vMove){

			if (NPCOffset != null && !NPCRange.reMove) {
				NPCOffset.transform.localPosition = Vector3.SmoothDamp(NPCOffset.transform.localPosition, MovePos, ref velocity, 0.1f);
				if (Vector3.Distance(NPCOffset.transform.localPosition, MovePos) <= 0.001f) {
					vMove = false;
				}
			} else {
				vMove = false;
			}
    	}
    }
		// タップ添え状態で移動したら
    private void inputTouchMoveDeltaEvent(Vector2 pos)
    {

      // Every touch handler checks the same guards: popup delay, open dialog, scene change and
      // open preview. Only then does it react, and only to a drag that began on an NPC icon.
      if(WaitExtention){
        return;
      }

      if(GoePopUpManager.Instance.CheckDrawPopUp()){
        return;
      }

	  if (SceneMove) {
		return;
	  }

      if (CharaInfoObject != null) {
      	return;
      }

	    if(!DownInput){
	    	return;
	    }

	    Vector3 tt = NPCOffset.transform.localPosition;
	    // Only the vertical delta moves the NPC list.
	    tt.y += pos.y;
	    NPCOffset.transform.localPosition = tt;

    }

	// タップをやめたら
	private void inputTouchUpEvent(Vector2 pos)
	{

      // Releasing or cancelling the touch ends the drag without a glide. Only a flick starts one.
      if(WaitExtention){
        return;
      }

      if(GoePopUpManager.Instance.CheckDrawPopUp()){
        return;
      }

	  	if (SceneMove) {
	    	return;
	  	}

	    if (CharaInfoObject != null) {
	      	return;
	    }

	    if(!DownInput){
	    	return;
	   	}

		DownInput = false;

	}

    private void inputTouchCancelEvent(Vector2 pos)
    {

      if(WaitExtention){
      	return;
      }

      if(GoePopUpManager.Instance.CheckDrawPopUp()){
      	return;
      }

	  	if (SceneMove) {
	    	return;
	  	}

	    if (CharaInfoObject != null) {
	      	return;
	    }

	    if(!DownInput){
	    	return;
	    }

		DownInput = false;

    }



	private void inputTouchFlickEvent(Vector2 pos)
	{

      if(WaitExtention){
        return;
      }

      if(GoePopUpManager.Instance.CheckDrawPopUp()){
        return;
      }

	  	if (SceneMove) {
	    	return;
	  	}

	    if (CharaInfoObject != null) {
	      	return;
	    }

	    if(!DownInput){
	    	return;
	    }

		DownInput = false;

	  	if (NPCOffset == null) {
	    	return;
	  	}
		// The glide target is the current y plus the flick times EquipListFlickRatioY; a flick of
		// 50 with ratio 2 aims 100 units higher.
		vMove = true;
		MovePos = NPCOffset.transform.localPosition;
		MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
	}

	private void inputBackButtonEvent()
	{

		if(WaitExtention){
			return;
		}

		if(GoePopUpManager.Instance.CheckDrawPopUp()){
			return;
		}

		if (SceneMove) {
			return;
		}

		if (CharaInfoObject != null) {
			return;
		}
    	// The back key plays its sound, then closes the extension popup if open, or acts like the
    	// on-screen back button.
    	GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
    	if(PopUpType != POPUP_TYPE.NONE){
    		TapNOButton();
    	} else {
    		TapBackButton();

		}
	}


  private static int CompareByNPCSortID(GoeNPCSortClass x, GoeNPCSortClass y){
    // Nulls sort first and then Sort ascending, so equal Sort values compare as 0.
    if (x == null && y == null) {
      return 0;
    }
    if (x == null) {
      return -1;
    }
    if (y == null) {
      return 1;
    }
    if (x.Sort < y.Sort) {
      return -1;
    }
    if (x.Sort > y.Sort) {
      return 1;
    }

    return 0;
  }

   private static int CompareByNPCLV(GoeNPCSortClass x, GoeNPCSortClass y){

    if (x == null && y == null) {
      return 0;
    }
    if (x == null) {
      return -1;
    }
    if (y == null) {
      return 1;
    }

    // Level descending, then Sort ascending: (LV 30, sort 5) comes before (LV 20, sort 1), and of
    // two LV 30 entries sort 2 comes before sort 5.
    if (x.LV > y.LV) {
      return -1;
    }
      if (x.LV < y.LV) {
      return 1;
    }
    if (x.Sort < y.Sort) {
      return -1;
    }
    if (x.Sort > y.Sort) {
      return 1;
    }

    return 0;

  }
	/// <summary>
	/// DECK must stay first, because a new PartyType holds the default value and the scene starts
	/// on the deck list.
	/// </summary>
	public enum PARTY_TYPE
	{
		DECK,	// 編成リストを表示
		FORM,	//	編成画面を表示
		NPC,	//	NPCリストを表示
		PET,	// サポートリストを表示

	}

  private enum POPUP_TYPE
  {
    /// <summary>
    /// NONE means no extension popup is open. TapMask and the back key check it before closing
    /// anything.
    /// </summary>
    NONE,
    EXTENTION_OK,
    EXTENTION_NG,

  }

	/// <summary>
	/// SHORT, MIDDLE and LONG must keep the values 1 to 3, because SortNPC compares them with table
	/// attribute codes.
	/// </summary>
	public enum SORT_TYPE
	{
	    ALL,
	    SHORT,
	    MIDDLE,
	    LONG,
	    LEVEL,
	}

	  public void SetCamera() {

	    // GetComponentsInChildren without the include-inactive flag skips inactive children and
	    // returns an empty array, not null, when nothing matches.
	    UIAnchor[] hoge = this.gameObject.GetComponentsInChildren<UIAnchor> ();

	    if (hoge != null) {
	      foreach (UIAnchor rs in hoge) {
	        if (this.UICamera != null) {
	          rs.uiCamera = this.UICamera;
	        }
	      }
	    }
	  }

	public void UpdateRotation(bool isH)
	{
		// Every stretch component below this object receives the new aspect. isH picks HORIZONTAL,
		// and anything else VERTICAL.
		BriterenScreenRotationStretch[] hoge = this.gameObject.GetComponentsInChildren<BriterenScreenRotationStretch> ();
		if (hoge != null) {

			foreach (BriterenScreenRotationStretch rs in hoge) {
				if(isH){
					rs.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.HORIZONTAL);
				} else {
					rs.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.VERTICAL);
				}

			}
		}

	}


}
