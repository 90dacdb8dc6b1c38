/*
 * Runs a paged equipment-change list: SceneInit reads the equipped item IDs, groups the user's
 * inventory by the item table's category, and builds one horizontal page per category, with icons
 * spawned over several frames by coroutines. NowIndex is the shared page cursor. Arrow taps,
 * horizontal drags and flicks, and the scrollbar all change it and move the Range transform to
 * ListStartX - NowIndex * ListXOffset. WaitListMove then maps the page's category to ITEM_CATEGORY
 * and refreshes the panels. GUIType picks which element of each paired UI array is written.
 * Tapping an icon fills the selected-item panel, and TapEquipButton writes the choice to the user
 * status and refreshes the equipped-item panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GoeEquipChange : MonoBehaviour
{
	
	/// <summary>
	/// List mode. It picks the title label, the type icon, which equipped ID the upper panel shows,
	/// and which category rule getItemCategoryTypeCheck applies.
	/// </summary>
	public enum ITEM_CATEGORY {
		WEAPON = 0,
		ACCSE = 1,
		PRINCESS = 2,
		PRINCESS_ACCSE = 3,
	}
	
	/// <summary>
	/// Drag direction. The first move delta after SceneTap decides it, and touch up, cancel and
	/// flick reset it to NONE.
	/// </summary>
	private enum MOVETYPE {
		NONE = 0,
		H = 1,
		V = 2,
	}
	
	/// <summary>
	/// Unless noted, each UI array below is indexed by GUIType, which is 0 on a horizontal screen
	/// and 1 on a vertical one. The Now* widgets show the equipped item of the current mode; the
	/// Select* widgets show the tapped item.
	/// </summary>
	public UILabel[] NowItmeName;
	public UILabel[] NowItmeParam;
	
	public UILabel[] NowNowExp;
	public UILabel[] NowMaxExp;
	
	public UILabel[] NowPrincessParam;
	public UILabel[] NowEXPTitle;
	public UILabel[] NowSlash;
	
	public UILabel[] SelectItmeName;
	public UILabel[] SelectItmeParam;
	
	public UILabel[] SelectNowExp;
	public UILabel[] SelectMaxExp;
	
	public UILabel[] SelectPlusParam;
	public UILabel[] SelectPrincessParam;
	public UILabel[] SelectEXPTitle;
	public UILabel[] SelectSlash;
	
	public UISprite[] TypeIcon;
	public UISprite[] NowParamIcon;
	public UISprite[] SelectParamIcon;
	public UISprite[] SelectPlusParamIcon;
	
	/// <summary>
	/// One element per star, not per GUIType. The _H set is used on a horizontal screen and the _v
	/// set on a vertical one, and rank + 1 stars are lit.
	/// </summary>
	public UISprite[] RankStar_H;
	public UISprite[] RankStar_v;
	
	/// <summary>
	/// Page marker of the page scrollbar; UpdateScrollBar sets its x from NowIndex.
	/// </summary>
	public UISprite[] ScrollbarFront;

	/// <summary>
	/// Large icon of the equipped item, re-initialised by UpdateNowEquipItemParam.
	/// </summary>
	public GoeItemIconGUI[] ItemIcon;

	/// <summary>
	/// Parent of every page's icons and plates. Its local x is the horizontal page scroll, and its
	/// limits are recomputed whenever a page is shown or finishes building.
	/// </summary>
	public GoeRangeSpecification Range;
	
	public UIScrollBar[] ScrollBar;
	public GoeScrollBarController[] ScrollBarController;
	public UIPanel ViewParent;
	public UIPanel[] NowStatusPanel;
	
	public GameObject[] ArrowR;
	public GameObject[] ArrowL;
	public BoxCollider[] ArrowRCollider;
	public BoxCollider[] ArrowLCollider;
	
	public GameObject ItemIconPrefab;
	
	public GameObject[] EquipButton;
	public BoxCollider[] EquipButtonCollider;
	
	/// <summary>
	/// The drag handlers write x and y straight to this object's position, and Update glides its y
	/// after a vertical flick.
	/// </summary>
	public GameObject Offset;
	public BoxCollider[] ScrollBarCollider;
	public GameObject ListParent;
	
	public BoxCollider BackButton;
	public BoxCollider[] DragArea_H;
	public BoxCollider[] DragArea_V;
	
	public GameObject ZokuseiPlatePrefab;
	
	public GoeEquipScene EquipScene;
	public TweenPosition ListTween;
	/// <summary>
	/// Both bars call OnHorizontalBar on change, and SceneInit sets barSize to 1 / (MaxIndex - 1).
	/// </summary>
	public UIScrollBar[] horizontalScrollBar; // 0:H 1:V
	public GoeBackButton BackButtonScr;
	
	/// <summary>
	/// Recomputed from the screen aspect in SceneInit, ChangeScreenRotation and ChangeItemCategory,
	/// so it is stale only between a rotation and the next of those calls.
	/// </summary>
	public int GUIType;
	
	private ITEM_CATEGORY ItemCategory;
	private MOVETYPE MoveType;
	
	/// <summary>
	/// Set while a page tween or scrollbar jump is waiting for WaitListMove. TapCheck rejects all
	/// taps and touch input while it is set.
	/// </summary>
	private bool isMoveList;
	/// <summary>
	/// Armed by SceneTap so that the next move delta classifies the drag direction, then cleared by
	/// that delta.
	/// </summary>
	private bool DownInput;
	/// <summary>
	/// Set by a flick and cleared by WaitListMove, by Update when the vertical glide ends, by
	/// RangeCallBack and by SceneTap. SceneTap uses it to tell whether a horizontal flick tween is
	/// running.
	/// </summary>
	private bool isFlick;
	
	/// <summary>
	/// True only while TapEquipButton is applying a change, after its checks have passed.
	/// </summary>
	public bool TapEquipChange;
	/// <summary>
	/// SmoothDamp state that Update carries between frames for the vertical glide.
	/// </summary>
	private Vector3 velocity = Vector3.zero;
	
	/// <summary>
	/// Target position for the vertical glide, set by a vertical flick.
	/// </summary>
	private Vector3 MovePos;
	
	/// <summary>
	/// While true, Update moves Offset toward MovePos.
	/// </summary>
	private bool vMove;
	
	/// <summary>
	/// Item id to GoeItemSortClass, rebuilt by CreateItemList.
	/// </summary>
	private Hashtable ItemDataList = new Hashtable();
	/// <summary>
	/// Distinct item categories in ascending order; an element's index is its page number, so
	/// NowIndex indexes this list.
	/// </summary>
	private ArrayList CategoryList = new ArrayList();
	/// <summary>
	/// Category number to an ArrayList of that category's GoeItemSortClass entries; the list length
	/// sets the page's icon and row count.
	/// </summary>
	private Hashtable ItemCategoryCount = new Hashtable();
	
	/// <summary>
	/// Item id to its spawned GoeEquipItemIcon, used for selection reset and equip marks.
	/// </summary>
	private Hashtable ItemIconScript = new Hashtable();
	/// <summary>
	/// Page index to an ArrayList of that page's icons. An entry appears only when the page's
	/// coroutine has spawned every icon, so pages still building are skipped by the draw loops.
	/// </summary>
	private Hashtable IconScriptList = new Hashtable();
	
	/// <summary>
	/// Icon slot n on page p sits at x = 62 + p*438 + (n%4)*118 and y = -60 + (n/4)*-123. For
	/// example, p = 1 and n = 5 give (618, -183).
	/// </summary>
	public Vector3 IconStartPos = new Vector3(62.0f,-60.0f,-100.0f);
	public float IconXOffset = 118.0f;
	public float IconYOffset = -123.0f;
	public int ListXnum = 4;
	public float ListXOffset = 438.0f;
	/// <summary>
	/// Range x of page 0; page p sits at -395 - p*438, so page 2 is at -1271. Every page target
	/// below uses this formula.
	/// </summary>
	private int ListStartX = -395;
	/// <summary>
	/// Cached equipped IDs. TapEquipButton updates them, and UpdateSelectEquipItemParam reads them
	/// to compute the power difference.
	/// </summary>
	public int EquipWeaponID;
	public int EquipAccseID;
	public int EquipPrincessID;
	public int EquipPrincessAccseID;
	
	/// <summary>
	/// -1 means no icon is selected.
	/// </summary>
	private int SelectItemID = -1;
	
	/// <summary>
	/// NowIndex is the current page, MaxIndex the page count, and MoveOffset the list x that drags
	/// accumulate into and tweens aim at.
	/// </summary>
	private int NowIndex;
	private int MaxIndex;
	private float MoveOffset;
	
	/// <summary>
	/// UpdateScrollBar puts the marker at (558 / (MaxIndex - 1)) * NowIndex + 35 in integer math;
	/// with 5 pages, page 2 gives 139 * 2 + 35 = 313.
	/// </summary>
	private int BackGroundSize = 558;
	private int PagePointSize = 35;
	
	
	/// <summary>
	/// Per-GUIType layout values that ChangeItemCategory applies to the range, list parent and clip
	/// area.
	/// </summary>
	public Vector2 [] RangeSize;
	public Vector2 [] RangePos;
	
	public Vector3[] ListParentPos;
	
	public Vector2[] CllipPos;
	public Vector2[] CllipSize;
	
	/// <summary>
	/// View size handed to SetScrollBar, one value per GUIType.
	/// </summary>
	float [] ListDrawSize = {
		2.2f,3.1f
	};
	
	/// <summary>
	/// Width per digit used to right-align EXP text. For example, a max EXP of "1500" has four
	/// characters, so current EXP shifts 3*14 = 42 left, from 120 to 78 in the horizontal upper
	/// panel.
	/// </summary>
	int FontSize = 14;
	int [] NowSlashPos = {127,121};
	int [] NowNowExpPos = {120,112};
	int [] NewSlashPos = {336,-28};
	int [] NewNowExpPos = {326,-38};
	
	/// <summary>
	/// Categories rejected by CategoryCheck, so their items get no page.
	/// </summary>
	int [] NGCategory = {
		0,94,95,96,
		100,101,102,103,104,
		105,106,107,108,109,
		110,111,112,
		113,
		114,
		115,116,
		197,
		198};
	

	
	/// <summary>
	/// Hooks both page scrollbars, skipping a null one, and sets the initial title label.
	/// </summary>
	void Start()
	{
		if(horizontalScrollBar[0] != null) {
			horizontalScrollBar[0].onChange += OnHorizontalBar;
		}
		if(horizontalScrollBar[1] != null) {
			horizontalScrollBar[1].onChange += OnHorizontalBar;
		}
		
		
		BackButtonScr.SetTitleLabel(2007001);
	}
	
	/// <summary>
	/// Subscribes the touch handlers while enabled. OnDisable can remove them with new delegates
	/// because delegates compare equal by target and method.
	/// </summary>
	void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent += new System.Action<Vector2>(inputTouchMoveDeltaEvent);
		BriterenInputManager.inputTouchUpEvent += new System.Action<Vector2>(inputTouchUpEvent);
		BriterenInputManager.inputTouchCancelEvent += new System.Action<Vector2>(inputTouchCancelEvent);
		BriterenInputManager.inputTouchFlickEvent += new System.Action<Vector2>(inputTouchFlickEvent);
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= new System.Action<Vector2>(inputTouchMoveDeltaEvent);
		BriterenInputManager.inputTouchUpEvent -= new System.Action<Vector2>(inputTouchUpEvent);
		BriterenInputManager.inputTouchCancelEvent -= new System.Action<Vector2>(inputTouchCancelEvent);
		BriterenInputManager.inputTouchFlickEvent -= new System.Action<Vector2>(inputTouchFlickEvent);
	}
	
	/// <summary>
	/// Sets up the range callback and equipped IDs, then builds the pages. CreateItemList must run
	/// before MaxIndex is read, because CategoryList is filled there.
	/// </summary>
	public void SceneInit()
	{
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
			GUIType = 1;
		
		CallBack.RangeCallBack cb = new CallBack.RangeCallBack(RangeCallBack);
		
		// Range checking is held off until ChangeItemCategory turns it back on.
		Range.cb = cb;
		
		Range.StopCheckRange = true;
		
		EquipWeaponID = GoeUserStatusManager.Instance.GetWeaponItemId();
		EquipAccseID = GoeUserStatusManager.Instance.GetAcceItemId();
		EquipPrincessID = GoeUserStatusManager.Instance.GetPrincessItemId();
		EquipPrincessAccseID = GoeUserStatusManager.Instance.GetPrincessAcceItemId(0);
		
		CreateItemList();
		MaxIndex = CategoryList.Count;
		
		MoveOffset = Range.transform.localPosition.x;
		
		// One bar step per page gap; for example, 5 pages give a barSize of 0.25.
		horizontalScrollBar[0].barSize = 1.0f / (MaxIndex - 1);
		horizontalScrollBar[1].barSize = 1.0f / (MaxIndex - 1);
		// Only the collider of the current orientation's scrollbar accepts input.
		ScrollBarCollider[0].enabled = false;
		ScrollBarCollider[1].enabled = false;
		ScrollBarCollider[GUIType].enabled = true;
	}
	
	/// <summary>
	/// Re-lays out the screen for the new aspect. ChangeItemCategory is called with isMove false so
	/// that NowIndex keeps the current page.
	/// </summary>
	public void ChangeScreenRotation()
	{
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
			GUIType = 1;
		UpdateScrollBar();
		
		ChangeItemCategory(ItemCategory,false);

		ScrollBarCollider[0].enabled = false;
		ScrollBarCollider[1].enabled = false;
		ScrollBarCollider[GUIType].enabled = true;
		
		// ChangeItemCategory just cleared the selected panel, so a live selection is redrawn into
		// the new orientation's widgets.
		if(SelectItemID != -1)
			UpdateSelectEquipItemStatus(SelectItemID);
		else
			EraseSelectItemStatus();
	}
	
	/// <summary>
	/// Any callback other than INIT stops the vertical glide and clears the flick state.
	/// </summary>
	public void RangeCallBack(GoeRangeSpecification.TYPE type) {
		if(type != GoeRangeSpecification.TYPE.INIT) {
			vMove = false;
			isFlick = false;
		}
	}
	
	/// <summary>
	/// Applies the per-GUIType clip, list parent and range layout, refreshes the title and equipped
	/// panel, clears the selection, and positions the list on its page. The order matters:
	/// MoveStartListPos reads the range values set just above.
	/// </summary>
	public void ChangeItemCategory(ITEM_CATEGORY _category,bool isMove)
	{
		ItemCategory = _category;
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
			GUIType = 1;
		// update BG
		ViewParent.clipRange = new Vector4(CllipPos[GUIType].x,CllipPos[GUIType].y,CllipSize[GUIType].x,CllipSize[GUIType].y);
		ListParent.transform.localPosition = ListParentPos[GUIType];
		ListParent.transform.localScale = Vector3.one;
		Range.rangeSize = RangeSize[GUIType];
		Range.rangePos = RangePos[GUIType];
		
		
		UpdateCategory();
		UpdateNowEquipItemStatus();
		EraseSelectItemStatus();
		
		MoveStartListPos(isMove);
		
		
		Range.StopCheckRange = false;
		
	
		// DragArea_V is indexed with DragArea_H's count, so it needs at least as many elements;
		// only the set for the current orientation ends up enabled.
		for(int i=0;i<DragArea_H.Length;i++) {
			DragArea_H[i].enabled = false;
			DragArea_V[i].enabled = false;
			if(GUIType == 0)
				DragArea_H[i].enabled = true;
			else
				DragArea_V[i].enabled = true;
		}
	}
	
	/// <summary>
	/// Sets the title text ID and type sprite for the mode; both princess modes share one sprite.
	/// </summary>
	void UpdateCategory() {
		switch(ItemCategory)
		{
		case ITEM_CATEGORY.WEAPON:
			BackButtonScr.SetTitleLabel(4000080);
			TypeIcon[GUIType].spriteName = "ic_eq_wep";
			break;
		case ITEM_CATEGORY.ACCSE:
			BackButtonScr.SetTitleLabel(4000081);
			TypeIcon[GUIType].spriteName = "ic_eq_acc";
			break;
		case ITEM_CATEGORY.PRINCESS:
			BackButtonScr.SetTitleLabel(4000082);
			TypeIcon[GUIType].spriteName = "ic_eq_hime";
			break;
		case ITEM_CATEGORY.PRINCESS_ACCSE:
			BackButtonScr.SetTitleLabel(4000300);
			TypeIcon[GUIType].spriteName = "ic_eq_hime";
			break;
		}
	}
	
	/// <summary>
	/// Places the list on a page. When movelist is true, it jumps to the page of a mode-specific
	/// category: the equipped weapon's category for WEAPON, or 97, 98 or 201 for the others. A
	/// category with no page falls back to page 0.
	/// </summary>
	private void MoveStartListPos(bool movelist)
	{
	
		int MoveCategory;
		
		MoveCategory = 1;
		
		if(ItemCategory == ITEM_CATEGORY.WEAPON)
		{
			GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
			
			MoveCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", playerCharacterInfo.weaponItemId, "category");
		}
		
		if(ItemCategory == ITEM_CATEGORY.ACCSE)
		{
			MoveCategory = 97;
		}
		
		if(ItemCategory == ITEM_CATEGORY.PRINCESS)
		{
			MoveCategory = 98;
		}
		
		if(ItemCategory == ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			MoveCategory = 201;
		}
		
		if(movelist)
		{
			int Index = CategoryList.IndexOf(MoveCategory);
			
			if(Index == -1) Index = 0;
			
			NowIndex = Index;
		}
		
		// Snaps Range without a tween, to y 61; for example, NowIndex 3 gives x = -395 - 1314 =
		// -1709.
		Range.transform.localPosition = new Vector3(ListStartX + (NowIndex * ListXOffset) * -1.0f,61.0f,0.0f);
		MoveOffset = ListStartX + (NowIndex * ListXOffset) * -1.0f;
		
		// Only the neighbouring pages get drawn icons here.
		UpdateIconDraw(NowIndex);
		
		// Limits are cleared and recomputed for the new position before GetLimitPos is passed to
		// the scrollbar.
		Range.SetLimitClear();
		Range.SetLimitPos();
		
		// The scrollbar's row count comes from the page at NowIndex, so after a swipe it reflects
		// the page shown. Rows = Count / 4 + 1; for example, 8 items give 3 and 3 items give 1.
		ArrayList Arr = (CategoryList.Count > 0) ? (ArrayList)ItemCategoryCount[CategoryList[NowIndex]] : null;

		int total = ((Arr != null) ? Arr.Count/4 : 0) + 1;
		
		ScrollBarController[GUIType].SetScrollBar(Range.transform,ScrollBar[GUIType],ListDrawSize[GUIType],total,false,Range.GetLimitPos(false));
		
		// Arrows and page marker follow the final NowIndex.
		UpdateArrowState();
		UpdateScrollBar();
	}
	
	/// <summary>
	/// Calls the parameterless IconDrawSet on every icon of every finished page, regardless of
	/// NowIndex.
	/// </summary>
	void IconDraw() {
		for(int i=0;i<CategoryList.Count;i++){
			if(IconScriptList.ContainsKey(i)){
				
				ArrayList Arr = (ArrayList)IconScriptList[i];
				if(Arr != null){
					for(int j=0; j<Arr.Count; j++){
						GoeEquipItemIcon Scr = (GoeEquipItemIcon)Arr[j];
						Scr.IconDrawSet();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shows icons on pages index-1, index and index+1 and hides the rest. For example, index 0
	/// shows pages 0 and 1; pages not yet built are skipped.
	/// </summary>
	void UpdateIconDraw(int index) {
		NowIndex = index;
		
		for(int i=0;i<CategoryList.Count;i++){
			if(IconScriptList.ContainsKey(i)){
				
				ArrayList Arr = (ArrayList)IconScriptList[i];
				
				if(Arr != null){
					for(int j=0; j<Arr.Count; j++){
						GoeEquipItemIcon Scr = (GoeEquipItemIcon)Arr[j];
						if((i == index-1)||(i == index)||(i == index+1)){
							Scr.IconDrawSet(true);
						} else {
							Scr.IconDrawSet(false);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Hides every built icon on every page.
	/// </summary>
	public void EraseAllIcon()
	{
		for(int i=0;i<CategoryList.Count;i++) {
			if(IconScriptList.ContainsKey(i)){
				
				ArrayList Arr = (ArrayList)IconScriptList[i];
				
				if(Arr != null){
					for(int j=0; j<Arr.Count; j++){
						GoeEquipItemIcon Scr = (GoeEquipItemIcon)Arr[j];
						Scr.IconDrawSet(false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A Hashtable lookup for a missing key, including -1, returns null, so with no selection
	/// nothing is reset.
	/// </summary>
	public void EraseSelect()
	{
		GoeEquipItemIcon Scr = null;
		
		Scr = (GoeEquipItemIcon)ItemIconScript[SelectItemID];
		if(Scr != null)
			Scr.ResetIcon();
	}
	
	/// <summary>
	/// The shown item comes from the player character info, not the cached Equip*ID fields.
	/// PRINCESS_ACCSE only hides the parameter icon and leaves the labels as they were.
	/// </summary>
	private void UpdateNowEquipItemStatus()
	{
		GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		
		switch(ItemCategory)
		{
		case ITEM_CATEGORY.WEAPON:
			UpdateNowEquipItemParam(playerCharacterInfo.weaponItemId);
			NowParamIcon[GUIType].spriteName = "ic_mvp_member01";
			NowParamIcon[GUIType].enabled = true;
			break;
		case ITEM_CATEGORY.ACCSE:
			UpdateNowEquipItemParam(playerCharacterInfo.acceItemId);
			NowParamIcon[GUIType].spriteName = "ic_mvp_hp01";
			NowParamIcon[GUIType].enabled = true;
			break;
		case ITEM_CATEGORY.PRINCESS:
			UpdateNowEquipItemParam(playerCharacterInfo.princessItemId);
			NowParamIcon[GUIType].enabled = false;
			break;
		case ITEM_CATEGORY.PRINCESS_ACCSE:
			NowParamIcon[GUIType].enabled = false;
			break;
		}
	}
	
	/// <summary>
	/// Fills the equipped panel. Required EXP and power come from the "expball_lv" and "power_lv"
	/// columns, suffixed with the item's current level; for example, level 3 reads expball_lv3.
	/// </summary>
	private void UpdateNowEquipItemParam(int ID)
	{
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		
		GoeInventoryInfo I_Info = GoeUserStatusManager.Instance.GetItemInfo(ID);
		
		NowItmeName[GUIType].text = GoeDataTableManager.Instance.GetText(ID);
		
		NowNowExp[GUIType].text = I_Info.itemExp.ToString();
		
		int LevelUpExp = table.GetIntFromId(ID,"expball_lv"+ I_Info.itemLevel.ToString());
		NowMaxExp[GUIType].text = LevelUpExp.ToString();
		
		// Right-aligns current EXP and the slash against the max value: each max digit beyond the
		// first moves both 14 units left of their base x.
		int drawtext = NowMaxExp[GUIType].text.Length;

		if(drawtext > 0) {
			int ofx = (drawtext-1)*FontSize;
			Vector3 pos = NowNowExp[GUIType].transform.localPosition;
			pos.x = NowNowExpPos[GUIType]-ofx;
			NowNowExp[GUIType].transform.localPosition = pos;
			
			pos = NowSlash[GUIType].transform.localPosition;
			pos.x = NowSlashPos[GUIType]-ofx;
			NowSlash[GUIType].transform.localPosition = pos;
		}

		ItemIcon[GUIType].Init(ID,false,false,I_Info.itemLevel);
		
		// The big icon is reinitialised without the equipped mark.
		ItemIcon[GUIType].changeComit(false);
		
		switch(ItemCategory)
		{
		default:
			// 武器　アクセサリ
			int Over = table.GetIntFromId(ID,"power_lv"+ I_Info.itemLevel.ToString());
			NowItmeParam[GUIType].text = "+"+ Over.ToString();
			NowPrincessParam[GUIType].text = string.Empty;
			
			break;
		case ITEM_CATEGORY.PRINCESS:
		case ITEM_CATEGORY.PRINCESS_ACCSE:
			// For princess modes, a positive power is inserted into the princess table's
			// param_text at %d. Zero or less shows text 4000052. An ID absent from
			// mst_princess_datas leaves the label unchanged.
			int power = table.GetIntFromId(ID,"power_lv"+ I_Info.itemLevel);
			
			if(power > 0)
			{
				bool bComit = false;
				
				if(ItemCategory == ITEM_CATEGORY.PRINCESS) {
					bComit = GoeDataTableManager.Instance.ContainsId("mst_princess_datas", ID);
				} else if(ItemCategory == ITEM_CATEGORY.PRINCESS_ACCSE) {
					bComit = GoeDataTableManager.Instance.ContainsId("mst_princess_datas", ID);
				}
				
				if(bComit) {
					string text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", ID, "param_text"));
					text = text.Replace("%d", power.ToString());
					NowPrincessParam[GUIType].text = text;
				}
			}
			else
			{
				NowPrincessParam[GUIType].text = GoeDataTableManager.Instance.GetText(4000052);
			}
			
			NowItmeParam[GUIType].text = string.Empty;
			
			break;
		}
	}
	
	/// <summary>
	/// Moves the four EXP widgets of the equipped panel to a fixed y: 108 or 263 for weapon and
	/// accessory, 142 or 299 for princess modes, on horizontal or vertical screens respectively.
	/// </summary>
	private void changeEXPPosition() {
		
		Vector3 NowExpPos = NowNowExp[GUIType].transform.localPosition;
		Vector3 kugiriPos = NowMaxExp[GUIType].transform.localPosition;
		Vector3 titlePos = NowEXPTitle[GUIType].transform.localPosition;
		Vector3 slashPos = NowSlash[GUIType].transform.localPosition;
		
		if(ItemCategory != ITEM_CATEGORY.PRINCESS && ItemCategory != ITEM_CATEGORY.PRINCESS_ACCSE) {
			if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
				NowNowExp[GUIType].transform.localPosition = new Vector3(NowExpPos.x,108,NowExpPos.z);
				NowMaxExp[GUIType].transform.localPosition = new Vector3(kugiriPos.x,108,kugiriPos.z);
				NowEXPTitle[GUIType].transform.localPosition = new Vector3(titlePos.x,108,titlePos.z);
				NowSlash[GUIType].transform.localPosition = new Vector3(slashPos.x,108,slashPos.z);
			} else {
				NowNowExp[GUIType].transform.localPosition = new Vector3(NowExpPos.x,263,NowExpPos.z);
				NowMaxExp[GUIType].transform.localPosition = new Vector3(kugiriPos.x,263,kugiriPos.z);
				NowEXPTitle[GUIType].transform.localPosition = new Vector3(titlePos.x,263,titlePos.z);
				NowSlash[GUIType].transform.localPosition = new Vector3(slashPos.x,263,slashPos.z);
			}
		} else {
			if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
				NowNowExp[GUIType].transform.localPosition = new Vector3(NowExpPos.x,142,NowExpPos.z);
				NowMaxExp[GUIType].transform.localPosition = new Vector3(kugiriPos.x,142,kugiriPos.z);
				NowEXPTitle[GUIType].transform.localPosition = new Vector3(titlePos.x,142,titlePos.z);
				NowSlash[GUIType].transform.localPosition = new Vector3(slashPos.x,142,slashPos.z);
			} else {
				NowNowExp[GUIType].transform.localPosition = new Vector3(NowExpPos.x,299,NowExpPos.z);
				NowMaxExp[GUIType].transform.localPosition = new Vector3(kugiriPos.x,299,kugiriPos.z);
				NowEXPTitle[GUIType].transform.localPosition = new Vector3(titlePos.x,299,titlePos.z);
				NowSlash[GUIType].transform.localPosition = new Vector3(slashPos.x,299,slashPos.z);
			}
		}
	}
	
	/// <summary>
	/// Blanks the selected panel and hides the equip button. Both button colliders are disabled
	/// regardless of GUIType, and the stars of the current aspect are hidden.
	/// </summary>
	private void EraseSelectItemStatus()
	{
		SelectItmeName[GUIType].text = string.Empty;
		SelectItmeParam[GUIType].text = string.Empty;
		
		SelectNowExp[GUIType].text = string.Empty;
		SelectMaxExp[GUIType].text = string.Empty;
		
		SelectPlusParam[GUIType].text = string.Empty;
		SelectPrincessParam[GUIType].text = string.Empty;
		SelectEXPTitle[GUIType].text = string.Empty;
		SelectSlash[GUIType].text = string.Empty;
		
		EquipButton[GUIType].SetActiveRecursively(false);
		// button
		EquipButtonCollider[0].enabled = false;
		EquipButtonCollider[1].enabled = false;
		
		SelectParamIcon[GUIType].enabled = false;
		SelectPlusParamIcon[GUIType].enabled = false;
		
		for(int i=0;i<RankStar_H.Length;i++)
		{
			if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
				RankStar_H[i].enabled = false;
			} else {
				RankStar_v[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// An item whose table category does not fit the current mode returns before any widget is
	/// touched, leaving the previous panel contents in place.
	/// </summary>
	private void UpdateSelectEquipItemStatus(int ID)
	{
		int type = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", ID, "category");
		
		if(!getItemCategoryTypeCheck(ItemCategory, (NorvaLix.ItemCategory)type))
		{
			return;
		}
		
		switch(ItemCategory)
		{
		case ITEM_CATEGORY.WEAPON:
			SelectParamIcon[GUIType].spriteName = "ic_mvp_member01";
			SelectParamIcon[GUIType].enabled = true;
			
			SelectPlusParamIcon[GUIType].spriteName = "ic_mvp_member01";
			SelectPlusParamIcon[GUIType].enabled = true;
			
			break;
		case ITEM_CATEGORY.ACCSE:
			SelectParamIcon[GUIType].spriteName = "ic_mvp_hp01";
			SelectParamIcon[GUIType].enabled = true;
			
			SelectPlusParamIcon[GUIType].spriteName = "ic_mvp_hp01";
			SelectPlusParamIcon[GUIType].enabled = true;
			
			break;
		case ITEM_CATEGORY.PRINCESS:
			SelectParamIcon[GUIType].enabled = false;
			break;
		case ITEM_CATEGORY.PRINCESS_ACCSE:
			SelectParamIcon[GUIType].enabled = false;
			break;
		}
		
		UpdateSelectEquipItemParam(ID);
	}
	
	/// <summary>
	/// Fills the selected panel in the same way as the equipped one, but aligns against
	/// NewNowExpPos and NewSlashPos.
	/// </summary>
	private void UpdateSelectEquipItemParam(int ID)
	{
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		
		GoeInventoryInfo I_Info = GoeUserStatusManager.Instance.GetItemInfo(ID);
		
		SelectItmeName[GUIType].text = GoeDataTableManager.Instance.GetText(ID);
		
		SelectNowExp[GUIType].text = I_Info.itemExp.ToString();
		
		int LevelUpExp = table.GetIntFromId(ID,"expball_lv"+ I_Info.itemLevel.ToString());
		SelectMaxExp[GUIType].text = LevelUpExp.ToString();
		
		int drawtext = SelectMaxExp[GUIType].text.Length;
		
		if(drawtext > 0) {
				int ofx = (drawtext-1)*FontSize;
				Vector3 pos = SelectNowExp[GUIType].transform.localPosition;
				pos.x = NewNowExpPos[GUIType]-ofx;
				SelectNowExp[GUIType].transform.localPosition = pos;
				
				pos = SelectSlash[GUIType].transform.localPosition;
				pos.x = NewSlashPos[GUIType]-ofx;
				SelectSlash[GUIType].transform.localPosition = pos;
		}
		
		switch(ItemCategory)
		{
		default:
			// 武器 アクセサリ
			int lv_value = table.GetIntFromId(ID,"power_lv" + I_Info.itemLevel.ToString());
			
			SelectItmeParam[GUIType].text = "+"+ lv_value.ToString();
			SelectPrincessParam[GUIType].text = string.Empty;
			
			SelectParamIcon[GUIType].enabled = true;
			
			SelectPlusParamIcon[GUIType].enabled = true;
			
			break;
		case ITEM_CATEGORY.PRINCESS:
		case ITEM_CATEGORY.PRINCESS_ACCSE:
			// 姫
			int power = table.GetIntFromId(ID,"power_lv"+ I_Info.itemLevel);
			
			if(power > 0)
			{
				bool bComit = false;
				
				if(ItemCategory == ITEM_CATEGORY.PRINCESS) {
					bComit = GoeDataTableManager.Instance.ContainsId("mst_princess_datas", ID);
				} else if(ItemCategory == ITEM_CATEGORY.PRINCESS_ACCSE) {
					bComit = GoeDataTableManager.Instance.ContainsId("mst_princess_datas", ID);
				}
				
				if(bComit) {
					string text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", ID, "param_text"));
					text = text.Replace("%d", table.GetIntFromId(ID,"power_lv"+ I_Info.itemLevel).ToString());
					SelectPrincessParam[GUIType].text = text;
				}
			}
			else
			{
				SelectPrincessParam[GUIType].text = GoeDataTableManager.Instance.GetText(4000052);
			}
			
			SelectItmeParam[GUIType].text = string.Empty;
			
			break;
		}
		
		SelectEXPTitle[GUIType].text = "Exp";
		SelectSlash[GUIType].text = "/";

		// Only the collider for the current screen aspect is enabled; EraseSelectItemStatus
		// disables both.
		EquipButton[GUIType].SetActiveRecursively(true);
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
			EquipButtonCollider[0].enabled = true;
		} else {
			EquipButtonCollider[1].enabled = true;
		}
		
		// Lights rank + 1 stars; for example, rank 2 lights stars 0 to 2 and unlights the rest.
		int rank = table.GetIntFromId(ID,"rank");
		
		for(int i=0;i<RankStar_H.Length;i++)
		{
			if(i < rank+1) {
				if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
					RankStar_H[i].enabled = true;
				} else {
					RankStar_v[i].enabled = true;
				}
			} else {
				if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
					RankStar_H[i].enabled = false;
				} else {
					RankStar_v[i].enabled = false;
				}
			}
		}
		
		// For weapon and accessory only, shows selected power minus equipped power, both at their
		// own levels. For example, 25 against 30 gives "-5" in blue, and 40 gives "+10" in red.
		// Equal powers give "+0" in red, because the "+" is dropped only for negatives, which
		// carry their own minus sign.
		if(ItemCategory != ITEM_CATEGORY.PRINCESS && ItemCategory != ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			int Current_ID = 0;
			
			switch(ItemCategory)
			{
			case ITEM_CATEGORY.WEAPON:
				Current_ID = EquipWeaponID;
				break;
			case ITEM_CATEGORY.ACCSE:
				Current_ID = EquipAccseID;
				break;
			case ITEM_CATEGORY.PRINCESS:
				Current_ID = EquipPrincessID;
				break;
			case ITEM_CATEGORY.PRINCESS_ACCSE:
				Current_ID = EquipPrincessAccseID;
				break;
			}
			
			GoeInventoryInfo Current_I_Info = GoeUserStatusManager.Instance.GetItemInfo(Current_ID);
			
			int NowPower = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",Current_ID,"power_lv" + Current_I_Info.itemLevel.ToString());
			int power = table.GetIntFromId(ID,"power_lv" + I_Info.itemLevel.ToString());
			
			string Sign = "+";
			
			if((power - NowPower) < 0)
				Sign = string.Empty;
			
			Sign += (power - NowPower);
			
			SelectPlusParam[GUIType].text = Sign;
			if((power - NowPower) < 0)
				SelectPlusParam[GUIType].color = Color.blue;
			else
				SelectPlusParam[GUIType].color = Color.red;
		}
	}
	
		
	/// <summary>
	/// Moves the selected panel's four EXP widgets to a fixed y chosen by mode group and screen
	/// aspect, as changeEXPPosition does for the equipped panel.
	/// </summary>
	private void changeSelectEXPPosition() {
		
		Vector3 NowExpPos = SelectNowExp[GUIType].transform.localPosition;
		Vector3 kugiriPos = SelectMaxExp[GUIType].transform.localPosition;
		Vector3 titlePos = SelectEXPTitle[GUIType].transform.localPosition;
		Vector3 slashPos = SelectSlash[GUIType].transform.localPosition;
		
		if(ItemCategory != ITEM_CATEGORY.PRINCESS && ItemCategory != ITEM_CATEGORY.PRINCESS_ACCSE) {
			if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
				SelectNowExp[GUIType].transform.localPosition = new Vector3(NowExpPos.x,-85,NowExpPos.z);
				SelectMaxExp[GUIType].transform.localPosition = new Vector3(kugiriPos.x,-85,kugiriPos.z);
				SelectEXPTitle[GUIType].transform.localPosition = new Vector3(titlePos.x,-85,titlePos.z);
				SelectSlash[GUIType].transform.localPosition = new Vector3(slashPos.x,-85,slashPos.z);
			} else {
				SelectNowExp[GUIType].transform.localPosition = new Vector3(NowExpPos.x,-340,NowExpPos.z);
				SelectMaxExp[GUIType].transform.localPosition = new Vector3(kugiriPos.x,-340,kugiriPos.z);
				SelectEXPTitle[GUIType].transform.localPosition = new Vector3(titlePos.x,-340,titlePos.z);
				SelectSlash[GUIType].transform.localPosition = new Vector3(slashPos.x,-305,slashPos.z);
			}
		}else{
			if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
				SelectNowExp[GUIType].transform.localPosition = new Vector3(NowExpPos.x,-50,NowExpPos.z);
				SelectMaxExp[GUIType].transform.localPosition = new Vector3(kugiriPos.x,-50,kugiriPos.z);
				SelectEXPTitle[GUIType].transform.localPosition = new Vector3(titlePos.x,-50,titlePos.z);
				SelectSlash[GUIType].transform.localPosition = new Vector3(slashPos.x,-50,slashPos.z);
			} else {
				SelectNowExp[GUIType].transform.localPosition = new Vector3(NowExpPos.x,-305,NowExpPos.z);
				SelectMaxExp[GUIType].transform.localPosition = new Vector3(kugiriPos.x,-305,kugiriPos.z);
				SelectEXPTitle[GUIType].transform.localPosition = new Vector3(titlePos.x,-305,titlePos.z);
				SelectSlash[GUIType].transform.localPosition = new Vector3(slashPos.x,-305,slashPos.z);
			}
		}
	}
		
	/// <summary>
	/// Linear scan of NGCategory; returns false for a listed category and true otherwise.
	/// </summary>
	private bool CategoryCheck(int category) {
		for(int i=0;i<NGCategory.Length;i++) {
			if(NGCategory[i] == category) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Rebuilds all lookup tables from the inventory. Entries missing from itemdatas or in a
	/// rejected category are skipped, and each kept entry joins its category's list.
	/// </summary>
	private void CreateItemList()
	{
		ItemDataList.Clear();
		CategoryList.Clear();
		ItemCategoryCount.Clear();
		
		ItemIconScript.Clear();
		IconScriptList.Clear();
		
		Dictionary<int, GoeInventoryInfo> I_List = GoeUserStatusManager.Instance.InventoryInfoDict;
			
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		
		foreach(GoeInventoryInfo Info in I_List.Values)
		{
			GoeItemSortClass Class = new GoeItemSortClass();
			
			if(!table.ContainsId(Info.itemId))
				continue;
			
			int category = table.GetIntFromId(Info.itemId,"category");
			if(!CategoryCheck(category))
					continue;
			
			Class.itemId = Info.itemId;
			Class.itemLevel = Info.itemLevel;
			Class.itemNum = Info.itemNum;
			Class.itemExp = Info.itemExp;
			Class.itemMaster = Info.itemMaster;
			Class.itemMaxExp = table.GetIntFromId(Info.itemId,"expball_lv"+ Info.itemLevel);
			Class.SortID = table.GetIntFromId(Info.itemId,"sort");
			Class.Category = table.GetIntFromId(Info.itemId,"category");
			Class.Rank = table.GetIntFromId(Info.itemId,"rank");
			
			ItemDataList[Class.itemId] = Class;
			
			if(CategoryList.IndexOf(Class.Category) == (-1))
				CategoryList.Add(Class.Category);
			
			if(!ItemCategoryCount.ContainsKey(Class.Category))
				ItemCategoryCount[Class.Category] = new ArrayList();
			
			ArrayList Arr = (ArrayList)ItemCategoryCount[Class.Category];
			Arr.Add(Class);
			
			ItemCategoryCount[Class.Category] = Arr;
		}
		
		// Ascending sort, so page order follows category number, not inventory order.
		CategoryList.Sort();
		
		// One coroutine per page. They run side by side, each spawning one icon per frame.
		for(int i=0; i<CategoryList.Count; i++) {
			int category = (int)CategoryList[i];
			StartCoroutine(CreateItemIconList(i,category));
		}
	
	}
	
	/// <summary>
	/// Spawns one page's icons at page index. arr.Sort uses the GoeItemSortClass elements' own
	/// comparison, so icon order follows that comparison.
	/// </summary>
	private IEnumerator CreateItemIconList(int index, int category)
	{
		ArrayList ScrList = new ArrayList();
		
		ArrayList arr = (ArrayList)ItemCategoryCount[category];
		
		int count = arr.Count;
		
		arr.Sort();
		bool openRank6 = false;
		// When CheckOpenRank6 is true and the category is below 94, a plate goes at x = index*438
		// + 240, and every icon on the page moves 65 down to make room.
		if(GoeGenericFunction.Instance.CheckOpenRank6() && category < 94 ){
			openRank6 = true;
			GameObject zokusei = Instantiate(ZokuseiPlatePrefab);
			zokusei.transform.parent = Range.transform;
			zokusei.transform.localScale = Vector3.one;
			zokusei.transform.localPosition = new Vector3(index*ListXOffset+240f,-40.0f,-100.0f);
			GoeZokuseiPlate Scr = zokusei.GetComponent<GoeZokuseiPlate>();
			Scr.SetZokusei(category);
		}
		for(int i=0; i<count; i++)
		{
			GameObject Icon = Instantiate(ItemIconPrefab);
			
			GoeItemSortClass Class = (GoeItemSortClass)arr[i];
			
			Icon.transform.parent = Range.transform;
			Icon.transform.localScale = Vector3.one;
			Icon.transform.localPosition = CreateIconPosition(index,i,openRank6);
			
			GoeEquipItemIcon Scr = Icon.GetComponent<GoeEquipItemIcon>();
			Scr.SetEquipIdon(Class.itemId, Class.itemLevel);
			Scr.EquipChange = this;
			
			ItemIconScript[Class.itemId] = Scr;
			
			ScrList.Add(Scr);
			
			// Yields once per icon, so a page of n icons takes n frames, and it is not registered
			// in IconScriptList until the loop ends.
			yield return new WaitForEndOfFrame();
		}
		
		IconScriptList[index] = ScrList;
		
		// If the finished page is the one shown, limits are recomputed with Offset's y briefly at
		// 61 and then restored. The scrollbar then gets the row count Count / 4 + 1.
		if(NowIndex == index)
		{
			Vector3 ListPos = Offset.transform.localPosition;
			float OldY = ListPos.y;
			
			ListPos.y = 61.0f;
			Offset.transform.localPosition = ListPos;
			
			// Range checking is paused while the limits are rebuilt, then resumed.
			Range.StopCheckRange = true;
			Range.SetLimitClear();
			Range.SetLimitPos();
			
			ListPos.y = OldY;
			Offset.transform.localPosition = ListPos;
			
			ArrayList Arr = (ArrayList)ItemCategoryCount[category];
			
			int total = (Arr.Count/4) + 1;
			
			ScrollBarController[GUIType].SetScrollBar(Range.transform,ScrollBar[GUIType],ListDrawSize[GUIType],total,false,Range.GetLimitPos(false));
			
			Range.StopCheckRange = false;	
		}
	}
	
	/// <summary>
	/// Grid position of slot count on page index: ListXnum columns per row, then rows downward; for
	/// example, slot 4 is column 0 of row 1.
	/// </summary>
	private Vector3 CreateIconPosition(int index, int count, bool openRank6)
	{
		Vector3 pos = IconStartPos;
		
		pos.x += index * ListXOffset;
		
		int i=count / ListXnum;
		int j=count % ListXnum;
		
		pos.x += j * IconXOffset;
		pos.y += i * IconYOffset;
		
		if(openRank6)
			pos.y -= 65f;
		
		return pos;
	}
	
	/// <summary>
	/// Resets the previous icon only when a different one is tapped. SelectItemID is stored even if
	/// UpdateSelectEquipItemStatus rejects the item.
	/// </summary>
	public void TapItemIcon(int ID)
	{
		if(SelectItemID != -1 && SelectItemID != ID)
		{
			GoeEquipItemIcon Scr = (GoeEquipItemIcon)ItemIconScript[SelectItemID];
			
			Scr.ResetIcon();
		}
		
		SelectItemID = ID;
		
		UpdateSelectEquipItemStatus(ID);
	}
	
	/// <summary>
	/// Applies the selected item. It rejects a mode mismatch, then for categories other than 97 and
	/// 98 needs an inventory entry whose ID equals the category number. Without one it opens OK
	/// dialog 20000067 with texts type and type + 100 and stops.
	/// </summary>
	public void TapEquipButton()
	{
		int type = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"category");
		
		if(!getItemCategoryTypeCheck(ItemCategory, (NorvaLix.ItemCategory)type))
		{
			return;
		}
		
		if((type != 98) && (type != 97)){
			GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo(type);
			
			if(Info == null) {
				string title = GoeDataTableManager.Instance.GetText(type);
				string text = GoeDataTableManager.Instance.GetText(type + 100);
				ArrayList list = new ArrayList();
				
				list.Add(title);
				list.Add(text);
				list.Add(title);
				list.Add(text);
				
				CallBack.CallBack cb = new CallBack.CallBack(CloseDialog);
				
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000067, list);
				
				return;
			}
		}
		
		TapEquipChange = true;
		
		// The old equipped icon is looked up from the user status before the Change* calls below,
		// so the old ID is still the one found; its mark is removed and the new icon's mark set.
		GoeEquipItemIcon Scr = null;
		switch(ItemCategory)
		{
		case ITEM_CATEGORY.WEAPON:
			Scr = (GoeEquipItemIcon)ItemIconScript[GoeUserStatusManager.Instance.GetWeaponItemId()];
			break;
		case ITEM_CATEGORY.ACCSE:
			Scr = (GoeEquipItemIcon)ItemIconScript[GoeUserStatusManager.Instance.GetAcceItemId()];
			break;
		case ITEM_CATEGORY.PRINCESS:
			Scr = (GoeEquipItemIcon)ItemIconScript[GoeUserStatusManager.Instance.GetPrincessItemId()];
			break;
		}
		
		if(Scr != null) {
			Scr.CheckIconSet(false);
		}
		
		Scr = (GoeEquipItemIcon)ItemIconScript[SelectItemID];
		
		if(Scr != null) {
			Scr.CheckIconSet(true);
		}
		
		if(Scr != null)
			Scr.ResetIcon();
		
		// The selection panel is cleared and the cached ID updated before the user status is
		// written.
		EraseSelectItemStatus();
		
		switch(ItemCategory)
		{
		case ITEM_CATEGORY.WEAPON:
			EquipWeaponID = SelectItemID;
			break;
		case ITEM_CATEGORY.ACCSE:
			EquipAccseID = SelectItemID;
			break;
		case ITEM_CATEGORY.PRINCESS:
			EquipPrincessID = SelectItemID;
			break;
		case ITEM_CATEGORY.PRINCESS_ACCSE:
			EquipPrincessAccseID = SelectItemID;
			break;
		}
		
		switch(ItemCategory)
		{
		case ITEM_CATEGORY.WEAPON:
			// A weapon change also sets the job ID derived from the new weapon before the avatar
			// is refreshed.
			GoeUserStatusManager.Instance.ChangeWeaponItemId(SelectItemID);
			int jobid = GoeUserStatusManager.Instance.GetJobFromWeaponID(SelectItemID);
			GoeUserStatusManager.Instance.SetJobID(jobid);
			NorvaLixManager.Instance.UpdatePlayerAvatar();
			break;
		case ITEM_CATEGORY.ACCSE:
			GoeUserStatusManager.Instance.ChangeAcceItemId(SelectItemID);
			NorvaLixManager.Instance.UpdatePlayerAvatar();
			break;
		case ITEM_CATEGORY.PRINCESS:
			GoeUserStatusManager.Instance.SetPrincessItemId(SelectItemID);
			NorvaLixManager.Instance.UpdatePrincessAvatar();
			break;
		}
		
		// The equipped panel re-reads the user status just written, then the scene refreshes its
		// own status.
		UpdateNowEquipItemStatus();
		
		EquipScene.UpdateStatus();
		
		TapEquipChange = false;
		
		SelectItemID = -1;
	}
	
	/// <summary>
	/// Closes the dialog whatever button type is reported.
	/// </summary>
	void CloseDialog(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}
	
	/// <summary>
	/// Steps one page left or right, clamped to [0, MaxIndex - 1]. At an edge nothing moves.
	/// isMoveList is set before the clamp and blocks further input until WaitListMove runs; it is
	/// cleared at once when nothing moves.
	/// </summary>
	public void TapArrowButton(GameObject gameobject)
	{
		if(!TapCheck()) return;
		
		isMoveList = true;
		
		int beginIndex = NowIndex;
		
		// The object's name with "Arrow" removed decides direction: "ArrowR" becomes "R" and moves
		// right, and any other name moves left.
		string arrowType = gameobject.name.Replace("Arrow",string.Empty);
		
		if(arrowType == "R") {
			NowIndex++;
		} else {
			NowIndex--;
		}
		
		if(NowIndex < 0) NowIndex = 0;
		if(NowIndex >= MaxIndex) NowIndex = MaxIndex - 1;
		
		if(beginIndex != NowIndex) {
		MoveOffset = ListStartX + (NowIndex * ListXOffset) * -1.0f;
		
		
		// Range checks stay off during the 0.3-second tween, and WaitListMove turns them back on
		// after the same delay.
		Range.StopCheckRange = true;
		Range.reMove = false;

		ListTween.duration = 0.3f;
		ListTween.from = Range.transform.localPosition;
		ListTween.to = new Vector3(ListStartX + (NowIndex*ListXOffset)*-1.0f,ListTween.from.y,ListTween.from.z);
		ListTween.Reset();
		ListTween.Play(true);

		StartCoroutine("WaitListMove",0.3f);
		} else {
			isMoveList = false;
		}
	}
	
	/// <summary>
	/// Saves tutorial progress and passes the network result to FinSaveUserTutorial.
	/// </summary>
	private void FinDrawTutorials() {
		CallBack.NetWorkCallBack nwb = new CallBack.NetWorkCallBack(FinSaveUserTutorial);
		GalreBexVariable.Instance.SaveUserTutorial(nwb);
	}
	
	private void FinSaveUserTutorial(GalreBex.ErrorCode eCode) {
		if(eCode == GalreBex.ErrorCode.s_OK) {
		}
	}
	
	/// <summary>
	/// Runs after every page move. It clears the move flags and maps the landed page's category to
	/// a mode: 97 is ACCSE, 98 is PRINCESS, and every other category is WEAPON.
	/// </summary>
	private IEnumerator WaitListMove(float time)
	{
		yield return new WaitForSeconds(time);
		
		isFlick = false;
		isMoveList = false;
		
		Range.StopCheckRange = false;
		
		ITEM_CATEGORY OldCategory = ItemCategory;
		
		int category = (int)CategoryList[NowIndex];
		if(category == 97) {
			ItemCategory = ITEM_CATEGORY.ACCSE;
		} else if(category == 98) {
			ItemCategory = ITEM_CATEGORY.PRINCESS;
		} else {
			ItemCategory = ITEM_CATEGORY.WEAPON;
		}
		
		// Only a mode change resets the selection and rebuilds the title and panels; moving
		// between two weapon pages keeps the selection.
		if(OldCategory != ItemCategory)
		{
			if(SelectItemID != -1)
			{
				GoeEquipItemIcon Scr = (GoeEquipItemIcon)ItemIconScript[SelectItemID];
				Scr.ResetIcon();
				SelectItemID = -1;
			}
			
			UpdateCategory();
			UpdateNowEquipItemStatus();
			EraseSelectItemStatus();
		}
		
		UpdateArrowState();
		
		// Re-snaps Range to the exact page x and redraws neighbouring icons, finishing what the
		// tween approximated.
		MoveStartListPos(false);
		
		UpdateScrollBar();
	}
	
	/// <summary>
	/// Moves the page marker. With more than one page, the step is integer 558 / (MaxIndex - 1).
	/// </summary>
	private void UpdateScrollBar()
	{
		Vector3 pos = ScrollbarFront[GUIType].transform.localPosition;
		if(MaxIndex > 1)
			pos.x = ((BackGroundSize / (MaxIndex - 1)) * NowIndex) + PagePointSize;
		else
			pos.x = ((BackGroundSize / MaxIndex ) * NowIndex) + PagePointSize;
		
		ScrollbarFront[GUIType].transform.localPosition = pos;
	}
	
	/// <summary>
	/// Disables both aspects' arrow colliders, then enables only the current orientation's as
	/// needed. Left is hidden on page 0 and right on the last page, so a single page hides both.
	/// </summary>
	private void UpdateArrowState()
	{
		ArrowRCollider[0].enabled = false;
		ArrowRCollider[1].enabled = false;
		ArrowLCollider[0].enabled = false;
		ArrowLCollider[1].enabled = false;
		
		if(NowIndex <= 0)
		{
			ArrowL[GUIType].active = false;
			ArrowLCollider[GUIType].enabled = false;
		}
		else
		{
			ArrowL[GUIType].active = true;
			ArrowLCollider[GUIType].enabled = true;
		}
		
		if(NowIndex >= MaxIndex-1)
		{
			ArrowR[GUIType].active = false;
			ArrowRCollider[GUIType].enabled = false;
		}
		else
		{
			ArrowR[GUIType].active = true;
			ArrowRCollider[GUIType].enabled = true;
		}
	}
	
	/// <summary>
	/// Snaps after a horizontal drag. A drag of more than 100 from the current page's x moves one
	/// page, otherwise the list returns to the same page; either way a 0.3-second tween runs.
	/// </summary>
	private void CheckNextMove()
	{
		int beginIndex = NowIndex;
		float offset = ListStartX + (NowIndex * ListXOffset) * -1.0f;
		// All page x values are negative, so magnitudes are compared. For example, at page 1 (x
		// -833), MoveOffset -960 differs by 127 and moves to page 2, while -900 differs by 67 and
		// stays.
		if(Mathf.Abs(Mathf.Abs(offset) - Mathf.Abs(MoveOffset)) > 100.0f) {
			if(offset > MoveOffset)
			{
				NowIndex++;
			}
			else if(offset < MoveOffset)
			{
				NowIndex--;
			}
			
			if(NowIndex < 0) NowIndex = 0;
			if(NowIndex >= MaxIndex) NowIndex = MaxIndex - 1;
			
		}

			MoveOffset = ListStartX + (NowIndex * ListXOffset) * -1.0f;
			
			Range.StopCheckRange = true;
			Range.reMove = false;

			ListTween.duration = 0.3f;
			ListTween.from = Range.transform.localPosition;
			ListTween.to = new Vector3(ListStartX + (NowIndex*ListXOffset)*-1.0f,ListTween.from.y,ListTween.from.z);
			ListTween.Reset();
			ListTween.Play(true);
			
			StartCoroutine("WaitListMove",0.3f);

	}
	
	/// <summary>
	/// Touch-down handler. During a horizontal flick tween, it cancels the pending WaitListMove and
	/// freezes the list where it is, so the touch continues as a horizontal drag. Otherwise it arms
	/// DownInput when input is allowed.
	/// </summary>
	public void SceneTap() {
		
		if(isFlick && !vMove) {
			// Stopping by name works because every WaitListMove is started by name.
			StopCoroutine("WaitListMove");
			MoveType = MOVETYPE.H;
			DownInput = false;
			ListTween.enabled = false;
			// Adopting the tween's current x keeps the next drag delta continuous from the frozen
			// position.
			MoveOffset = ListTween.transform.localPosition.x;
			isFlick = false;
			isMoveList = false;
			IconDraw();
			return;
		}
		
		if(!TapCheck()) return;
		
		DownInput = true;
		
		IconDraw();
	}
	
	/// <summary>
	/// Input is accepted only when no page move is pending and the equip scene is in CHANGE mode.
	/// </summary>
	private bool TapCheck()
	{
		if(isMoveList) return false;
		
		if(EquipScene.SceneType != GoeEquipScene.SCENE_TYPE.CHANGE) return false;

		return true;
	}
	
	/// <summary>
	/// Glides Offset toward MovePos with a smooth time of 0.1 until within 0.001. A null Offset
	/// ends the glide at once.
	/// </summary>
	void Update() {
		
		if(vMove) {
			if(Offset != null) {
				Offset.transform.localPosition = Vector3.SmoothDamp(Offset.transform.localPosition, MovePos, ref velocity, 0.1f);
				
				if(Vector3.Distance(Offset.transform.localPosition, MovePos) <= 0.001f) {
					vMove = false;
					isFlick = false;
				}
			} else {
				vMove = false;
				isFlick = false;
			}
		}
		
	}
	
	/// <summary>
	/// The first delta after touch-down fixes the direction: horizontal if |x| &gt; |y| +
	/// FlickCorrectionY. For example, with a correction of 5, (12, 4) is horizontal and (8, 4)
	/// vertical.
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if(!TapCheck()) return;
		if(DownInput)
		{
			DownInput = false;
			
			float absX = Mathf.Abs(pos.x);
			float absY = Mathf.Abs(pos.y);
			
			if(absX > absY + GoeDynamicStatusManager.Instance.FlickCorrectionY)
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
			// Horizontal drags accumulate into MoveOffset, clamped between the last page's x and
			// ListStartX; with 5 pages, that range is -2147 to -395.
			MoveOffset += pos.x;
			if(MoveOffset > ListStartX) MoveOffset = ListStartX;
			if(MoveOffset < ListStartX + (MaxIndex-1) * ListXOffset * -1.0f)
				MoveOffset = ListStartX + (MaxIndex-1) * ListXOffset * -1.0f;
			
			Vector3 ListPos = Offset.transform.localPosition;
			ListPos.x = MoveOffset;
			Offset.transform.localPosition = ListPos;
		}
		else if(MoveType == MOVETYPE.V)
		{
			// Vertical drags add y directly, with no clamp here.
			Vector3 ListPos = Offset.transform.localPosition;
			ListPos.y += pos.y;
			
			Offset.transform.localPosition = ListPos;
		}
	}
	
	/// <summary>
	/// Touch up and cancel share one rule: a horizontal drag snaps to a page, and the direction is
	/// reset.
	/// </summary>
	private void inputTouchUpEvent(Vector2 pos)
	{
		if(!TapCheck()) return;
		
		if(MoveType == MOVETYPE.H)
		{
			CheckNextMove();
		}
		
		MoveType = MOVETYPE.NONE;
	}
	
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if(!TapCheck()) return;
		
		if(MoveType == MOVETYPE.H)
		{
			CheckNextMove();
		}
		
		MoveType = MOVETYPE.NONE;
	}
	
	/// <summary>
	/// A horizontal flick moves round(|x| / FlickCoefficient) pages, at least 1; a negative x
	/// advances to later pages.
	/// </summary>
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if(!TapCheck()) return;
		
		if(MoveType == MOVETYPE.H)
		{
			isFlick = true;
			
			float addageNum = Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;
			addageNum = Mathf.Round(addageNum);
			if(addageNum <= 0) addageNum = 1;
			
			if(pos.x < 0.0f) {
				NowIndex += (int)addageNum;
			} else {
				NowIndex -= (int)addageNum;
			}

			// After clamping, addageNum becomes the pages actually travelled, so the duration
			// stays 0.3 per page. For example, from page 1 of 4, a 3-page flick lands on page 3
			// with addageNum 2 and takes 0.6 seconds. At an edge it becomes 0, so both the tween
			// and the wait take no time.
			if(NowIndex < 0) {
				addageNum = NowIndex + addageNum;
				NowIndex = 0;
			}
			if(NowIndex >= MaxIndex) {
				addageNum = (MaxIndex - 1)-(NowIndex-addageNum);
				NowIndex = MaxIndex - 1;
			}
			
			MoveOffset = ListStartX + (NowIndex * ListXOffset) * -1.0f;
			
			Range.StopCheckRange = true;
			Range.reMove = false;
			
			
			ListTween.from = Range.transform.localPosition;
			ListTween.duration = addageNum * 0.3f;
			ListTween.to = new Vector3(ListStartX + (NowIndex*ListXOffset)*-1.0f,ListTween.from.y,ListTween.from.z);
			ListTween.Reset();
			ListTween.Play(true);
			StartCoroutine("WaitListMove",addageNum * 0.3f);
		}
		else {
			// A vertical flick sets a glide target of y + pos.y * EquipListFlickRatioY for Update
			// to approach.
			if(Offset != null) {
				isFlick = true;
				vMove = true;
				MovePos = Offset.transform.localPosition;
				MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
			}
		}
		
		MoveType = MOVETYPE.NONE;
	}
	/// <summary>
	/// Jumps to the page under the scrollbar value with no tween: page = truncate(value *
	/// MaxIndex). With 5 pages, 0.5 gives 2, and 1.0 gives 5, which is clamped to 4.
	/// </summary>
	void OnHorizontalBar(UIScrollBar sb) {
		
		if(!TapCheck()) return;
		
		isMoveList = true;
		
		float barvalue = (horizontalScrollBar[GUIType] != null) ? horizontalScrollBar[GUIType].scrollValue : 0;
		
		NowIndex = (int)(barvalue / (1.0f/MaxIndex));
		if(NowIndex < 0) NowIndex = 0;
		if(NowIndex >= MaxIndex) NowIndex = MaxIndex - 1;
		
		MoveOffset = ListStartX + (NowIndex * ListXOffset) * -1.0f;

		// The near-zero wait lets WaitListMove place the list via MoveStartListPos and then lift
		// the isMoveList block.
		StartCoroutine("WaitListMove",0.0001f);
	}
	
	/// <summary>
	/// Applies per-step UI locks for the tutorial. Steps 0 and 1 disable back and show cross 3.
	/// Step 2 hides both aspects' arrows. Steps 4, 5 and 6 re-enable back and hide crosses 3, 1 and
	/// 2. Steps 7 and 8 leave only the right or only the left arrow collider on. Any other step
	/// changes nothing.
	/// </summary>
	public void UpdateTutorials(int step) {
		if(step == 0 || step == 1) {
			BackButton.enabled = false;
			if(GUIType == 0) {
				EquipScene.TutorialsCross_H[3].enabled = true;
			} else {
				EquipScene.TutorialsCross_V[3].enabled = true;
			}
		} else if(step == 2) {
			
			for(int i=0;i<ArrowRCollider.Length;i++) {
				ArrowR[i].active = false;
				ArrowL[i].active = false;
				ArrowRCollider[i].enabled = false;
				ArrowLCollider[i].enabled = false;
			}
		} else if(step == 4) {
			BackButton.enabled = true;
			if(GUIType == 0) {
				EquipScene.TutorialsCross_H[3].enabled = false;
			} else {
				EquipScene.TutorialsCross_V[3].enabled = false;
			}
		} else if(step == 5) {
			BackButton.enabled = true;
			if(GUIType == 0) {
				EquipScene.TutorialsCross_H[1].enabled = false;
			} else {
				EquipScene.TutorialsCross_V[1].enabled = false;
			}
		} else if(step == 6) {
			BackButton.enabled = true;
			if(GUIType == 0) {
				EquipScene.TutorialsCross_H[2].enabled = false;
			} else {
				EquipScene.TutorialsCross_V[2].enabled = false;
			}
		} else if(step == 7) {
			ArrowRCollider[GUIType].enabled = true;
			ArrowLCollider[GUIType].enabled = false;
		} else if(step == 8) {
			ArrowRCollider[GUIType].enabled = false;
			ArrowLCollider[GUIType].enabled = true;
		}
	}
	
	/// <summary>
	/// The weapon range is every NorvaLix.ItemCategory from one-hand sword through throw. Other
	/// edited categories pass unchecked.
	/// </summary>
	bool getItemCategoryTypeCheck(ITEM_CATEGORY item_category, NorvaLix.ItemCategory type) {
		
		switch(item_category)
		{
		case ITEM_CATEGORY.WEAPON:
			// Both bounds are inclusive, and the test relies on the enum's numeric order.
			if(type < NorvaLix.ItemCategory.WEAPON_MIN || type > NorvaLix.ItemCategory.WEAPON_MAX2)
				return false;
			break;
		case ITEM_CATEGORY.ACCSE:
			if(type != NorvaLix.ItemCategory.ACCSE)
				return false;
			break;
		case ITEM_CATEGORY.PRINCESS:
			if(type != NorvaLix.ItemCategory.PRINCESS)
				return false;
			break;
		}
		return true;
	}
}
