/*
 * Runs the pet upgrade screen: the player picks materials from a scrolling grid, sees the
 * resulting gauge, level and gold cost, then confirms, posts the upgrade and watches a chain of
 * result animations. SetUpGradeScene loads the selected item and builds ItemDataList, whose icons
 * a coroutine creates over several frames. Material picks arrive through SetMaterialItemData into
 * MaterialItemList, which feeds GetPlusGageValue, GetUseCoin and checkAfterLevel. Each effect
 * coroutine polls wait flags that the Finish handlers clear. GUIType is 0, or 1 for a vertical
 * screen, and indexes every per-orientation layout array.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;



public class GoePetUpGrade : GoePetUpGradeParamater {

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static input events from calling
	/// this component while it is disabled, and keeps the pair balanced so no handler is added
	/// twice.
	/// </summary>
	void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent	+= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent			+= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent		+= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent		+= inputTouchFlickEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent	-= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent			-= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent		-= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent		-= inputTouchFlickEvent;
	}

	/// <summary>
	/// Must run before any list is cleared, because ClearMaterialItemIcon restores MaterialOffset
	/// to the start position saved here. It also creates the pooled icon that SetSelectItemInfo
	/// later reinitialises for the selected item.
	/// </summary>
	public void SceneInit() {
		MaterialOffsetStartPos = MaterialOffset.transform.localPosition;
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
			GUIType = 1;
		}
		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(10000,false,false,0,-1,-1,false,IconBase.transform);
		ItemIcon.transform.localPosition = Vector3.zero;
		ItemIcon.transform.localScale = Vector3.one;
		ItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();

		if(GUIType == 0) {
			RangeCheckController.clipRange = new Vector4(0,0,490,410);
		} else {
			RangeCheckController.clipRange = new Vector4(0,15,510,240);
		}

	}

	/// <summary>
	/// An inactive GameObject can neither receive BroadcastMessage in its children nor start
	/// coroutines. So the screen is switched active for the duration of the relayout and switched
	/// back off at the end only if this method turned it on.
	/// </summary>
	public void ChangeScreenRotation() {
		bool actFlag = false;
		if(gameObject.activeSelf == false) {
			actFlag = true;
			EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_UPGRADE);
		}
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
			GUIType = 1;
		}
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
		MaterialSetDialog.ChangeScreenRotation();
		UpdateObjectPos();

		if(GUIType == 0) {
			RangeCheckController.clipRange = new Vector4(0,0,490,410);
		} else {
			RangeCheckController.clipRange = new Vector4(0,-5,510,260);
		}

		// Lists are rebuilt only while the pet upgrade screen is the current scene. Otherwise only
		// layout and clip ranges change.
		if(EquipScene.SceneType == GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE) {
			SetSelectItemInfo();
			SetUpdateParamater();
			StartCoroutine(ReCreateItemList());
			ReCreateMAterialItemList();
		}
		if(actFlag == true) 
		{ 
			EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_UPGRADE);
		}
	}

	/// <summary>
	/// Each clip range Vector4 is split the same way for the range checkers: x,y become the range
	/// position and z,w the range size. Both lists therefore clip and range-check over the same
	/// rectangle for the current GUIType.
	/// </summary>
	private void UpdateObjectPos() {
		ListParentPanel.clipRange = ItemListPanelClipRange[GUIType];
		ListRange.rangePos = new Vector2(ItemListPanelClipRange[GUIType].x,ItemListPanelClipRange[GUIType].y);
		ListRange.rangeSize = new Vector2(ItemListPanelClipRange[GUIType].z,ItemListPanelClipRange[GUIType].w);
		MaterialParentPanel.clipRange = MaterialListPanelClipRange[GUIType];
		MaterialRange.rangePos = new Vector2(MaterialListPanelClipRange[GUIType].x,MaterialListPanelClipRange[GUIType].y);
		MaterialRange.rangeSize = new Vector2(MaterialListPanelClipRange[GUIType].z,MaterialListPanelClipRange[GUIType].w);
		if(GUIType == 0) {
			MaterialIconBase.enabled = false;
		} else {
			MaterialIconBase.enabled = true;
		}
		ListOffset.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Order matters. SelectItemInfo and SelectItemMasterDataId must be set before the labels are
	/// filled, and ItemDataList must be built and sorted before the icon coroutine lays it out.
	/// TapResetButton drops any materials left from an earlier visit, so the cost and level preview
	/// start from the item's own gauge.
	/// </summary>
	public void SetUpGradeScene(int _id) {
		SelectItemID = _id;
		SelectItemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		// The master row depends on the current level, so NextLevelGage is the exp needed to
		// finish this level.
		SelectItemMasterDataId = GoeDataTableManager.Instance.GetSupporterDataID(SelectItemID, SelectItemInfo.itemLevel);
		
		NextLevelGage = GoeDataTableManager.Instance.GetIntFromLabel("supporter_data",SelectItemMasterDataId,"exp");
		NowLevelGage = SelectItemInfo.itemGage;

		UpdateObjectPos();
		SetSelectItemInfo();
		SetUpdateParamater();
		UpdateLevel();
		CreateItemList();
		SortItemList(ItemDataList);
		TapResetButton();
		StartCoroutine("CreateUpGradeItemIconList");
		EquipScene.HelpButton.HelpID = 41;
	}

	/// <summary>
	/// Returns early when no item is loaded or its master row id is 0, leaving the previous labels
	/// in place.
	/// </summary>
	private void SetSelectItemInfo() {
		if(SelectItemInfo == null) {
			return;
		}
		if(SelectItemMasterDataId == 0) {
			return;
		}
		ItemName.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"text"));
		NowEXP.text = SelectItemInfo.itemGage.ToString();
		MaxEXP.text = NextLevelGage.ToString();
		// Right-aligns the current/max pair. Each digit after the first in the max value moves the
		// current value and slash left by FontSize. For example, max "1500" with FontSize 10 gives
		// offset 30, so NowEXP sits at NowExpPos - 30.
		int strLength = MaxEXP.text.Length;
		if(strLength > 0) {
			int offset = (strLength-1)*FontSize;
			Vector3 pos = NowEXP.transform.localPosition;
			pos.x = NowExpPos - offset;
			NowEXP.transform.localPosition = pos;
			pos = Slash.transform.localPosition;
			pos.x = SlashPos - offset;
			Slash.transform.localPosition = pos;
		}
		ItemIconScr.Init(SelectItemID,false,false,0,-1,-1,false);
		ItemIconScr.changeComit(false);
		ItemIconScr.DisableMaxSprite();
		ItemIconScr.DisableZIcon();

		AtkLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(SelectItemID,SelectItemInfo.itemLevel,true,true).ToString();
		HPLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(SelectItemID,SelectItemInfo.itemLevel,false,true).ToString();

	}
	
	/// <summary>
	/// Refreshes the preview panel from the current material selection. Like SetSelectItemInfo, it
	/// does nothing without a loaded item.
	/// </summary>
	private void SetUpdateParamater() {
		if(SelectItemInfo == null) {
			return;
		}
		if(SelectItemMasterDataId == 0) {
			return;
		}
		MaxPoint.text = NextLevelGage.ToString();
		// The previewed gauge is capped at the level's requirement for display only. With
		// NextLevelGage 100 and a projected 290, the label shows 100.
		int gage = GetPlusGageValue(0);
		if(gage>NextLevelGage) {
			gage = NextLevelGage;
		}

		NowPoint.text = gage.ToString();
		int strLength = MaxPoint.text.Length;
		if(strLength > 0) {
			int offset = (strLength-1)*FontSize;
			Vector3 pos = NowPoint.transform.localPosition;
			pos.x = ptNowExpPos[GUIType] - offset;
			NowPoint.transform.localPosition = pos;
			pos = PointSlash.transform.localPosition;
			pos.x = ptSlashPos[GUIType] - offset;
			PointSlash.transform.localPosition = pos;
		}
		TotalCoin.text = GetUseCoin(0).ToString();
		// The total turns red when the player's gold cannot cover it. TapUpGradeButton enforces
		// the same comparison.
		if(GetUseCoin(0) > GoeUserStatusManager.Instance.GetGold()) {
			TotalCoin.color = Color.red;
		} else {
			TotalCoin.color = Color.white;
		}
		HaveCoin.text = GoeUserStatusManager.Instance.GetGold().ToString();
	}
	
	/// <summary>
	/// Shows the current level and the level the selected materials would reach. The target turns
	/// cyan only when it differs.
	/// </summary>
	private void UpdateLevel() {
		int before = 1;
		int after = 1;


		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		if(itemInfo != null) {
			before = itemInfo.itemLevel;
		}
		after = checkAfterLevel();
		NowLevel.text = before.ToString();
		UpLevel.text = after.ToString();
		if(before == after) {
			UpLevel.color = Color.white;
		} else {
			UpLevel.color = new Color(0f,1f,1f);
		}
	}
	
	/// <summary>
	/// Projected gauge is the item's own gauge plus each material's refining_value times its use
	/// count. Copies of the selected item itself count double. Example: gauge 100, three of a
	/// material worth 50 and one copy worth 20 gives 100 + 150 + 40 = 290. A material whose itemId
	/// equals the argument is skipped; every caller here passes 0.
	/// </summary>
	public int GetPlusGageValue(int id) {
		if(SelectItemInfo == null) {
			return 0;
		}
		int plusGage = SelectItemInfo.itemGage;
		foreach(GoeItemClass data in MaterialItemList.Values) {
			if(data.itemId != id) {
				int gage = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",data.itemId,"refining_value");
				if(data.itemId == SelectItemID) {
					gage *= 2;
				}
				plusGage += gage*data.UseNum;
			}
		}
		return plusGage;
	}

	/// <summary>
	/// Cost is the level's gold value, optionally cut by a percentage, times each used material
	/// unit. Copies of the selected item and ids missing from itemdatas add nothing. Example: gold
	/// 200, discount 25 gives 200 - 200*25/100 = 150, and three units of another item cost 450.
	/// Integer division truncates the discount.
	/// </summary>
	public long GetUseCoin(int id) {
		if(SelectItemMasterDataId == 0) {
			return 0;
		}
		long UseCoin = 0;
		long TotalCoinValue = GoeDataTableManager.Instance.GetIntFromLabel("supporter_data",SelectItemMasterDataId,"gold");

		if(GoeDynamicStatusManager.Instance.PetUpGradeCostOff){
			if (!GoeDynamicStatusManager.Instance.PetUpGradeCostOffPatch) {
				if(GoeDynamicStatusManager.Instance.PetUpGradeCostOffVal != 0) {
					TotalCoinValue -= TotalCoinValue * GoeDynamicStatusManager.Instance.PetUpGradeCostOffVal / 100;
				}
			}
		}

		
		foreach(GoeItemClass data in MaterialItemList.Values) {
			if (!GoeDataTableManager.Instance.ContainsId("itemdatas",data.itemId)) {
				continue;
			}
			if(data.itemId != id && SelectItemID != data.itemId) {
				UseCoin += TotalCoinValue*data.UseNum;
			}
		}
		return UseCoin;
	}

	/// <summary>
	/// Builds the candidate list from the supporter inventory, keeping supporter categories and
	/// category 251. Other categories must keep one copy, so they need at least two owned. Category
	/// 251 needs at least one. Each entry starts with UseNum 0 and copies sort, rank and refining
	/// data from itemdatas.
	/// </summary>
	private void CreateItemList() {
		ItemDataList.Clear();
		List<GoeInventoryInfo> idList = EquipChange.GetSupporterIDList();
		GoeTableData itemData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		foreach(GoeInventoryInfo InventoryInfo in idList) {
			if (!itemData.ContainsId(InventoryInfo.itemId)) {
				continue;
			}
			int itemCategory = itemData.GetIntFromId(InventoryInfo.itemId,"category");
			if(!GoeGenericFunction.Instance.SupporterCategoryCheck(itemCategory) && itemCategory != 251) {
				continue;
			}
			GoeItemClass data = new GoeItemClass();
			int n = 1;
			if(itemCategory == 251) {
				n = 0;
			}
			if(InventoryInfo.itemNum <= n) {
				continue;
			}
			data.itemId = InventoryInfo.itemId;
			data.itemLevel = InventoryInfo.itemLevel;
			data.itemNum = InventoryInfo.itemNum;
			data.itemExp = InventoryInfo.itemGage;
			data.itemMaster = InventoryInfo.itemMaster;
			data.UseNum = 0;
			data.SortID = itemData.GetIntFromId(InventoryInfo.itemId,"sort");
			data.Category = itemData.GetIntFromId(InventoryInfo.itemId,"category");
			data.Rank = itemData.GetIntFromId(InventoryInfo.itemId,"rank");
			data.Point = itemData.GetIntFromId(InventoryInfo.itemId,"refining_value");
			ItemDataList.Add(data);
		}
	}

	/// <summary>
	/// Lays out the grid over several frames. StopCheckRange is held true while the scroll limits
	/// are reset, so the range checker does not act on half-set limits. Start and stop this
	/// coroutine by its string name only: StopCoroutine(string) cannot stop a coroutine started
	/// from an IEnumerator.
	/// </summary>
	private IEnumerator CreateUpGradeItemIconList() {
		int count = ItemDataList.Count;
		ListRange.StopCheckRange = true;
		ListRange.transform.localPosition = Vector3.zero;
		ItemIconScript.Clear();
		ItemIconList.Clear();

		// Limits span the first and last icon positions plus a fixed per-orientation vector.
		Vector3[] limit = new Vector3[4];
		limit[0] = CreateIconPosition(0);
		limit[1] = CreateIconPosition(count-1);
		limit[2] = CreateIconPosition(count-1);
		if(GUIType == 0) {
			limit[3] = new Vector3(0,172,-100);
		} else {
			limit[3] = new Vector3(0,110,-100);
		}

		ListRange.ResetOriginPos();
		ListRange.SetLimitClear();
		ListRange.SetLimitPos(limit,100,100,true);
		ListRange.StopCheckRange = false;

		// Scroll bar rows assume four icons per row, rounding up. For example, 10 icons give 10/4
		// = 2 plus 1 for the remainder, so 3 rows.
		int total = count/4;
		if(count % 4 != 0) {
			total++;
		}
		ListScrollBarController.SetScrollBar(ListRange.transform,ListScrollBar,ListDrawSize[GUIType],total,false,ListRange.GetLimitPos(false));
		GoeTableData sdata = GoeDataTableManager.Instance.GetTableData("supporter_data");
		int icnt = 0;
		for(int i=0;i<count;i++) {
			GoeItemClass Class = ItemDataList[i];
			bool exp = false;
			if(SelectItemID == Class.itemId) {
				exp = true;
			}
			// Displayed stock excludes the one copy kept for non-251 categories, matching the rule
			// in CreateItemList.
			int HaveNum = Class.itemNum;
			if(Class.Category != 251) {
				HaveNum = HaveNum-1;
			}
			GameObject Icon = GoeIconPoolManager.Instance.CreateItemIconBase(Class.itemId, false, false, 0 , HaveNum, Class.UseNum, exp, ListRange.transform,false);
			if(Icon != null) {
				Icon.transform.localScale = Vector3.one;
				Icon.transform.localPosition = CreateIconPosition(i);
				GoeItemIcon Scr = Icon.GetComponent<GoeItemIcon>();
				Scr.DisableMaxSprite();
				Scr.DisableZIcon();
				Scr.SetIconDown(gameObject,"SceneTap");
				Scr.SetIconClick(gameObject,"IconClick");
				if(Class.UseNum>0) {
					Scr.CheckIconSet(true);
				}

				// Marks materials whose level-1 supporter row has an exp_up_val other than 0 and
				// 999. The selected item itself is never marked.
				if (GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusPatch) {
					if(!exp) {
						int sid = GoeDataTableManager.Instance.GetSupporterDataID(Class.itemId, 1);
						if(sdata.ContainsId(sid) && sdata.ContainsKey("exp_up_val")) {
							int val = sdata.GetIntFromId(sid,"exp_up_val");
							if(val != 0 && val != 999) {
								Scr.SetPointIcon();
							}
						}
					}
				}

				// ItemIconScript maps item id to icon so later picks and resets can update an
				// icon's count and check mark without searching.
				ItemIconScript[Class.itemId] = Scr;
				ItemIconList.Add(Icon);
			}
			// icnt counts attempts, not successful icons. After every CreateIconCount items the
			// coroutine yields a frame, spreading pool work out.
			icnt++;
			if(icnt >= GoeDynamicStatusManager.Instance.CreateIconCount) {
				icnt=0;
				yield return new WaitForEndOfFrame();
			}
		}

		// Ids queued in StockAfterSetLidt get their use counts applied once their icons exist,
		// then the queue is emptied.
		if(StockAfterSetLidt.Count != 0) { 
			foreach(int id in StockAfterSetLidt) {
				GoeItemClass data = MaterialItemList[id] as GoeItemClass;
				GoeItemIcon Scr = ItemIconScript[data.itemId] as GoeItemIcon;
				if(Scr != null) {
					Scr.SetUseNum(data.UseNum);
					Scr.CheckIconSet(true);
				}
			}
			StockAfterSetLidt.Clear();
		}

		// Child range checks run only after the equip scene's upgrade tween has finished.
		while(EquipScene.WaitEqipUpGradeTween) {
			yield return new WaitForEndOfFrame();
		}
		RangeCheckController.CheckChildObject();
	}

	/// <summary>
	/// Row-major grid position. With ListXnum 4, index 6 gives row 1 and column 2, so x moves by
	/// 2*IconXOffset and y by 1*IconYOffset from the orientation's start point.
	/// </summary>
	private Vector3 CreateIconPosition(int count) {
		Vector3 pos = IconStartPos[GUIType];
		int y = count / ListXnum;
		int x = count % ListXnum;
		pos.x += x * IconXOffset;
		pos.y += y * IconYOffset;
		return pos;
	}

	/// <summary>
	/// Ascending order puts the selected item first; descending order puts it last. Inserting at 0
	/// shifts the original entry to i+1, which is why that index is removed. In the descending
	/// branch, Add appends at the end, so the original stays at i. Tutorial order leaves the
	/// selected item where the comparer places it.
	/// </summary>
	private void SortItemList(List<GoeItemClass> _list) {
		if(SortType == SORT_TYPE.ASCENDING) {
			_list.Sort(GoeItemClass.AscendingOrderCompare);	
			for(int i = 0;i<ItemDataList.Count;i++) {
				GoeItemClass dat = ItemDataList[i];
				if(dat.itemId == SelectItemID) {
					ItemDataList.Insert(0,dat);
					ItemDataList.RemoveAt(i+1);
					break;
				}
			}
		} else if(SortType == SORT_TYPE.DESCENDING) {
			_list.Sort(GoeItemClass.DescendingOrderCompare);
			for(int i = 0;i<ItemDataList.Count;i++) {
				GoeItemClass dat = ItemDataList[i];
				if(dat.itemId == SelectItemID) {
					ItemDataList.Add(dat);
					ItemDataList.RemoveAt(i);
					break;
				}
			}
		} else if(SortType == SORT_TYPE.TUTORIAL) {
			_list.Sort(GoeItemClass.TutorialCompare);
		}
	}

	/// <summary>
	/// Waits one frame after stopping the named coroutine before recycling icons, so the stopped
	/// coroutine does not touch icons being recycled.
	/// </summary>
	private IEnumerator ReCreateItemList() {
		StopCoroutine("CreateUpGradeItemIconList");
		vMove = false;
		yield return new WaitForEndOfFrame();
		ClearItemIcon();
		StartCoroutine("CreateUpGradeItemIconList");
	}

	private void ReCreateMAterialItemList() {
		StopCoroutine("CreateMaterialItemIconList");
		MaterialvMove = false;
		ClearMaterialItemIcon();
		StartCoroutine("CreateMaterialItemIconList");
	}

	/// <summary>
	/// Detaches the children from the range checker before the icons return to the pool.
	/// </summary>
	private void ClearItemIcon() {
		RangeCheckController.ClearChild();
		for(int i = 0;i < ItemIconList.Count;i++) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIconList[i] as GameObject);
		}
		ItemIconList.Clear();
	}

	private void ClearMaterialItemIcon() {
		for(int i = 0;i < MaterialIconList.Count;i++) {
			GoeIconPoolManager.Instance.RecycleItemIcon(MaterialIconList[i] as GameObject);
		}
		MaterialIconList.Clear();
		MaterialOffset.transform.localPosition = MaterialOffsetStartPos;
	}
	
	/// <summary>
	/// Builds the horizontal strip of chosen materials. cnt advances only for icons actually
	/// created, so positions stay contiguous if the pool returns null. Colliders are disabled, so
	/// strip icons are not tappable.
	/// </summary>
	private IEnumerator CreateMaterialItemIconList() {
		MaterialRange.StopCheckRange = true;
		MaterialRange.transform.localPosition = Vector3.zero;
		MaterialIconList.Clear();

		int cnt = 0;
		int icnt = 0;
		foreach(GoeItemClass Class in MaterialItemList.Values) {
			int HaveNum = Class.itemNum;
			if(Class.Category != 251) {
				HaveNum = HaveNum-1;
			}
			GameObject Icon = GoeIconPoolManager.Instance.CreateItemIcon(Class.itemId, false, false, 0, HaveNum, Class.UseNum, false, MaterialRange.transform);
			if(Icon != null) {
				Icon.transform.localScale = Vector3.one;
				Icon.transform.localPosition = CreateMaterialIconPosition(cnt);
				GoeItemIcon Scr = Icon.GetComponent<GoeItemIcon>();
				Scr.DisableMaxSprite();
				Scr.DisableZIcon();
				Scr.bCollider.enabled = false;
				MaterialIconList.Add(Icon);
				cnt++;
			}
			icnt++;
			if(icnt >= GoeDynamicStatusManager.Instance.CreateIconCount) {
				icnt=0;
				yield return new WaitForEndOfFrame();
			}
		}

		MaterialRange.SetLimitClear();
		MaterialRange.SetLimitPos();
		MaterialRange.StopCheckRange = false;

		int total = MaterialItemList.Count;

		// The scroll bar total is the number of distinct materials, one icon per entry.
		MaterialScrollBarController.SetScrollBar(MaterialRange.transform,MaterialScrollBar,MAterialListDrawSize[GUIType],total,true,MaterialRange.GetLimitPos(true));
	}
	
	/// <summary>
	/// Single row. Index 3 places an icon at MaterialIconStartPos.x + 3*MaterialIconXOffset.
	/// </summary>
	private Vector3 CreateMaterialIconPosition(int count) {
		Vector3 pos = MaterialIconStartPos[GUIType];
		pos.x += count*MaterialIconXOffset;
		return pos;
	}

	/// <summary>
	/// Walks levels while the projected gauge covers each level's exp, carrying the remainder.
	/// Example: gauge 290, level 1 needs 100 so level 2 with 190 left; level 2 needs 150 so level 3
	/// with 40 left; level 3 needs 200, so it stops at 3. It also stops at the rank's max level or
	/// when the table lacks the row or the exp column.
	/// </summary>
	private int checkAfterLevel() {
		int gage = GetPlusGageValue(0);
		int nowLevel = SelectItemInfo.itemLevel;

		int rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"rank");

		GoeTableData sdataTable = GoeDataTableManager.Instance.GetTableData("supporter_data");
		while(true) {
			int supporterTableId = GoeDataTableManager.Instance.GetSupporterDataID(SelectItemID,nowLevel);

			if (!sdataTable.ContainsId(supporterTableId)) {
				break;
			}
			if (!sdataTable.ContainsKey("exp")) {
				break;
			}
			int nextLevelUpGage = sdataTable.GetIntFromId(supporterTableId, "exp");

			if(gage>= nextLevelUpGage) {
				nowLevel++;
				gage -= nextLevelUpGage;
				if(GoeGenericFunction.Instance.GetSupporterMaxLevel(rank) <= nowLevel) {
					break;
				}
			} else {
				break;
			}
		}

		return nowLevel;
	}

	/// <summary>
	/// Toggles only between the two normal orders. The tutorial order is left unchanged, although
	/// the list is still re-sorted and rebuilt.
	/// </summary>
	public void TapSortButton() {
		if(SortType == SORT_TYPE.ASCENDING) {
			SortType = SORT_TYPE.DESCENDING;
		} else if(SortType == SORT_TYPE.DESCENDING) {
			SortType = SORT_TYPE.ASCENDING;
		}
		SortItemList(ItemDataList);
		StartCoroutine(ReCreateItemList());
	}
	
	/// <summary>
	/// Ignored while a back effect is pending. Counts and check marks are cleared on the grid icons
	/// before the dictionary is emptied, because the loop needs its entries to find them.
	/// </summary>
	public void TapResetButton() {
		if(EquipScene.GetWaitBackEffect()) {
			return;
		}
		foreach(GoeItemClass data in MaterialItemList.Values) {
			data.UseNum = 0;
			GoeItemIcon Scr = ItemIconScript[data.itemId] as GoeItemIcon;
			if(Scr != null) {
				Scr.SetUseNum(0);
				Scr.CheckIconSet(false);
			}
		}

		MaterialItemList.Clear();
		SetUpdateParamater();
		UpdateLevel();
		StopCoroutine("CreateMaterialItemIconList");
		MaterialvMove = false;
		ClearMaterialItemIcon();
		MaterialScrollBar.alpha = 0;
	}

	/// <summary>
	/// Guards in order: pending effect, no materials in the strip, not enough gold. Each failure
	/// shows an OK dialog closed by PopupClose. UpgradeItemLVUP records whether the selection
	/// reaches a new level; FinCheckUpGrade reads it later.
	/// </summary>
	public void TapUpGradeButton() {
		if(EquipScene.GetWaitBackEffect()) {
			return;
		}
		if(MaterialIconList.Count <= 0) {
			CallBack.CallBack pop = PopupClose;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK,pop,20000097);
			return;
		}
		
		if(GoeUserStatusManager.Instance.GetGold() < GetUseCoin(0)) {
			CallBack.CallBack pop = PopupClose;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK,pop,20000096);
			return;
		}

		int AfterLevel = checkAfterLevel();
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		int BeforeLevel = itemInfo.itemLevel;

		UpgradeItemLVUP = false;

		if(AfterLevel > BeforeLevel) {
			UpgradeItemLVUP = true;
		}
		SetSupporterUpGradeConfirmationDialog();
		EquipScene.StartWaitBackEffectOther();
	}

	/// <summary>
	/// Counts used units of rank 2 or higher. The count and the choice of message id are passed to
	/// the confirmation dialog with the cost and target level.
	/// </summary>
	private void SetSupporterUpGradeConfirmationDialog() {
		int AfterLevel = checkAfterLevel();
		int SozaiPlusNum = 0;
		foreach(GoeItemClass data in MaterialItemList.Values) {
			if(data.Rank >= 2) {
				SozaiPlusNum += data.UseNum;
			}
		}
		if(SozaiPlusNum >= 1) {
			UpdateSecondMask(true);
			UpGradeConfirmationDialog.SetSupporterUpGradeConfirmationDialog(SelectItemID,GetUseCoin(0),20000102,SozaiPlusNum,AfterLevel);
		} else {
			UpdateSecondMask(true);
			UpGradeConfirmationDialog.SetSupporterUpGradeConfirmationDialog(SelectItemID,GetUseCoin(0),20000095,SozaiPlusNum,AfterLevel);
		}
	}
	
	public void TapUpGradeOKButton() {
		DrawPetUpGradeConfirmation = false;
		UpGradeConfirmation.Play(false);
		StartCoroutine(WaitCloseUpGradeConfirmation());
	}
	
	public void TapUpGradeCancelButton() {
		DrawPetUpGradeConfirmation = false;
		UpGradeConfirmation.Play(false);
		UpdateSecondMask(false);
	}

	/// <summary>
	/// 0.31 s lets the confirmation close tween finish before the dialog is set again.
	/// </summary>
	private IEnumerator WaitCloseUpGradeConfirmation() {
		EquipScene.StartWaitBackEffectOther();
		yield return new WaitForSeconds(0.31f);
		SetSupporterUpGradeConfirmationDialog();
		EquipScene.StartWaitBackEffectOther();
	}

	/// <summary>
	/// Stops both named builders before recycling, so neither keeps adding icons to cleared lists.
	/// </summary>
	public void TapBackButton() {
		StopCoroutine("CreateUpGradeItemIconList");
		StopCoroutine("CreateMaterialItemIconList");
		ClearItemIcon();
		ClearMaterialItemIcon();
	}

	/// <summary>
	/// Treats the tap as a back request only if the list moved less than ClickCheckVal since
	/// SceneTap recorded TapListPos, so a drag is not read as a tap.
	/// </summary>
	private void TapMaskScreen() {
		float dis = Vector3.Distance(TapListPos,ListOffset.transform.localPosition);
		if(Mathf.Abs(dis) >= GoeDynamicStatusManager.Instance.ClickCheckVal) {
			return;
		}
		EquipScene.inputBackButtonEvent();
	}
	
	/// <summary>
	/// Starts a list drag. TapListPos is the reference that IconClick and TapMaskScreen use to tell
	/// taps from drags.
	/// </summary>
	public void SceneTap() {
		if(!TapCheck()) {
			return;
		}
		DownInput = true;
		vMove = false;
		TapListPos = ListOffset.transform.localPosition;
	}

	/// <summary>
	/// Opens the material count dialog for the tapped icon, unless the list scrolled by
	/// ClickCheckVal or more since touch-down.
	/// </summary>
	public void IconClick(GameObject gameobj) {
		if(EquipScene.GetWaitBackEffect()) {
			return;
		}
		if(gameobj != null) {
			float dis = Vector3.Distance(TapListPos,ListOffset.transform.localPosition);
			if(Mathf.Abs(dis) >= GoeDynamicStatusManager.Instance.ClickCheckVal) {
				return;
			}
			GoeItemIcon Script = gameobj.GetComponent<GoeItemIcon>();
			ClickItemID = Script.iconId;
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003");
			EquipScene.StartWaitBackEffectOther();
			UpdateSecondMask(true);
			MaterialSetDialog.SetMaterialSetDialog(ClickItemID,SelectItemID);
		}
	}
	
	public void MaterialTap() {
		if(!TapCheck()) {
			return;
		}
		MaterialDownInput = true;
		MaterialvMove = false;
	}
	
	private void PopupClose(global::NorvaLix.CallBackType Type) {
		GoePopUpManager.Instance.RemoveDialog();
	}

	/// <summary>
	/// Hides the confirmation object after the same 0.31 s close delay.
	/// </summary>
	private IEnumerator WaitCloseUpgradeConfirmation() {
		EquipScene.StartWaitBackEffectOther();
		yield return new WaitForSeconds(0.31f);
		EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.UPGRADE_CONFIRMATION);
	}
	
	/// <summary>
	/// YES accepts an upgrade without a level gain. Setting UpgradeItemLVUP before re-entering
	/// FinCheckUpGrade sends it down the posting branch instead of asking again.
	/// </summary>
	private void ClosePointIsNotEnough(global::NorvaLix.CallBackType Type) {
		GoePopUpManager.Instance.RemoveDialog();
		if(Type == global::NorvaLix.CallBackType.YES)
		{	
			UpgradeItemLVUP = true;
			FinCheckUpGrade(true);
		}else{	
			UpdateSecondMask(false);
			StartCoroutine(WaitCloseUpgradeConfirmation());
		}
	}

	/// <summary>
	/// Confirming without a level gain first asks YES/NO. UpGradePosting blocks a second request
	/// until ShowSucessDialog clears it.
	/// </summary>
	public void FinCheckUpGrade(bool ok) {
		if(ok && !UpgradeItemLVUP) {
			CallBack.CallBack pop = ClosePointIsNotEnough;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO,pop,20000101);
		} else {
			UpgradeItemLVUP = false;
			UpdateSecondMask(false);
			if(ok && !UpGradePosting) {
				EquipScene.DrawPetUpGradeEffect = true;
				UpGradePosting = true;
				StartPostItemUpGrade();
			}
			StartCoroutine(WaitCloseUpgradeConfirmation());
		}
	}

	/// <summary>
	/// Builds a comma list with one entry per used unit, in MaterialItemList order. For example,
	/// 501 used twice and 502 once gives "501,501,502," and the trailing comma is removed. PastCoin
	/// minus UseCoin is sent as the expected remaining gold.
	/// </summary>
	private void StartPostItemUpGrade() {
		long UseCoin = GetUseCoin(0);
		long PastCoin = GoeUserStatusManager.Instance.GetGold();
		string SourceID = string.Empty;
		foreach(GoeItemClass data in MaterialItemList.Values) {
			for(int i=0;i<data.UseNum;i++) {
				SourceID = SourceID + data.itemId + ",";
			}
		}

		SourceID = SourceID.Substring(0,SourceID.Length-1);

		AfterGageValue = GetPlusGageValue(0);
		// Defaults of 1 stand when the item is missing from inventory. The skill level comes from
		// the current level's supporter row.
		BeforeLevel = 1;
		AfterLevel = 1;
		BeforeSkillLevel = 1;
		AfterSkillLevel = 1;
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		if(itemInfo != null) {
			BeforeLevel = itemInfo.itemLevel;
			GoeTableData sdata = GoeDataTableManager.Instance.GetTableData("supporter_data");
			int sid = GoeDataTableManager.Instance.GetSupporterDataID(SelectItemID,BeforeLevel);
			if(sdata.ContainsId(sid)) {
				BeforeSkillLevel = sdata.GetIntFromId(sid,"skilllv");
			}
		}
		CallBack.NetWorkCallBack Callback = ShowSucessDialog;
		GalreBexVariable.Instance.GetUpgradeResultData(0,UseCoin,PastCoin-UseCoin,SelectItemID,SourceID,0,null,null,EquipScene.CurrentEquipWeaponID,Callback);
	} 

	/// <summary>
	/// The posting flag is cleared first, so every response, good or bad, allows a new request.
	/// Only a valid result is saved and animated. Inventory is written before PlayUpgradePerform,
	/// which reads the new level back from it.
	/// </summary>
	private void ShowSucessDialog(GalreBex.ErrorCode eCode) {
		UpGradePosting = false;
		if(eCode == GalreBex.ErrorCode.s_OK) {
			if(GoeDynamicStatusManager.Instance.upgradeResultData != null && GoeDynamicStatusManager.Instance.upgradeResultData.IsValid()) {
				SaveUpgradeResultData();
				EquipScene.EquipChange.CreateItemList();
				PlayUpgradePerform();
				CheckUpgardeNewClearedQuest();
			} else {
				CallBack.CallBack pop = PopupClose;
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK,pop,20000098);
			}
		} else {
			EquipScene.TapSecondBackButton();
		}
	}

	/// <summary>
	/// Copies the server result into the local inventory, the upgraded item first and then each
	/// consumed material. The material entries are Hashtables whose values are unboxed with (int)
	/// casts, so each must hold a boxed int. Each id must already be a key in InventoryInfoDict.
	/// </summary>
	public void SaveUpgradeResultData() {
		UpgradeResultData resultData = GoeDynamicStatusManager.Instance.upgradeResultData;
		GoeUserStatusManager.Instance.SaveGold(resultData.after_gold);
		GoeInventoryInfo data = GoeUserStatusManager.Instance.InventoryInfoDict[SelectItemID];
		data.itemLevel = resultData.refining_item_level;
		data.itemGage = resultData.refining_item_gage;
		data.itemMaster = resultData.refining_item_master_flag;
		data.itemExp = resultData.refining_item_exp;
		GoeUserStatusManager.Instance.SetItemInfo(SelectItemID,data);
		ArrayList SourceList = resultData.itemSozai_data;
		for(int i=0;i<SourceList.Count;i++) {
			Hashtable SourceItem = SourceList[i] as Hashtable;
			int sourceID = (int)SourceItem["item_id"];
			int sourceLevel = (int)SourceItem["item_level"];
			int sourceNum = (int)SourceItem["item_num"];
			int sourceExp = (int)SourceItem["item_exp"];
			int sourceMaster = (int)SourceItem["master_flg"];
			data = GoeUserStatusManager.Instance.InventoryInfoDict[sourceID];
			data.itemLevel = sourceLevel;
			data.itemNum = sourceNum;
			data.itemExp = sourceExp;
			data.itemMaster = sourceMaster;
			GoeUserStatusManager.Instance.SetItemInfo(sourceID,data);
		}
	}

	/// <summary>
	/// Reads AfterLevel and AfterSkillLevel from the saved inventory. Those two and the Before
	/// values set in StartPostItemUpGrade decide which later effects run.
	/// </summary>
	private void PlayUpgradePerform() {
		DrawUpGradeEffect = true;

		GoeInventoryInfo after = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		if(after != null) {
			AfterLevel = after.itemLevel;
			GoeTableData sdata = GoeDataTableManager.Instance.GetTableData("supporter_data");
			int sid = GoeDataTableManager.Instance.GetSupporterDataID(SelectItemID,AfterLevel);
			if(sdata.ContainsId(sid)) {
				AfterSkillLevel = sdata.GetIntFromId(sid,"skilllv");
			}
		}

		UpdateSecondMask(true);
		if(GoeDynamicStatusManager.Instance.upgradeResultData.GreatSuccessFlag) {
			StartCoroutine(StartBigSuccessEffect(false));
		} else {
			StartCoroutine(StartSuccessEffect(false));
		}
	}

	/// <summary>
	/// Three staged tween groups, each started here and continued by the Finish handlers. The
	/// coroutine waits on flag 0, then 2, then 1, 3 and 4 together, and finally 5. At the end the
	/// object moves to y=2000 and the scales return to their resting values. With _test true, the
	/// follow-on chain and state reset are skipped.
	/// </summary>
	private IEnumerator StartBigSuccessEffect(bool _test) {
		BigSuccsessScale[0].transform.localScale = new Vector3(480,525,1);
		BigSuccsessScale[3].transform.localScale = new Vector3(0.0001f,0.0001f,1);
		BigSuccsessScale[6].transform.localScale = new Vector3(0.0001f,0.0001f,1);
		BigSuccsessScale[9].transform.localScale = Vector3.one;
		BigSuccesObject.transform.localPosition = new Vector3(0,0,-700);

		for(int i = 0;i<BigSuccsessScale.Length;i++) {
			BigSuccsessScale[i].Reset();
		}

		for(int i=0;i<BigSuccsessWaitFlag.Length;i++) {
			BigSuccsessWaitFlag[i] = true;
		}
		BigSuccsessScale[0].Play(true);
		while(BigSuccsessWaitFlag[0]) {
			yield return new WaitForEndOfFrame();
		}

		BigSuccsessScale[3].transform.localScale = new Vector3(486,534,1);
		BigSuccsessScale[3].Play(true);
		while(BigSuccsessWaitFlag[2]) {
			yield return new WaitForEndOfFrame();
		}

		BigSuccsessScale[6].transform.localScale = new Vector3(486,525,1);
		BigSuccsessScale[6].Play(true);
		while(BigSuccsessWaitFlag[1] || BigSuccsessWaitFlag[3] || BigSuccsessWaitFlag[4]) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(1f);
		BigSuccsessScale[9].Play(true);
		while(BigSuccsessWaitFlag[5]) {
			yield return new WaitForEndOfFrame();
		}

		BigSuccesObject.transform.localPosition = new Vector3(0,2000,-700);
		BigSuccsessScale[0].transform.localScale = new Vector3(160,175,1);
		BigSuccsessScale[3].transform.localScale = new Vector3(162,178,1);
		BigSuccsessScale[6].transform.localScale = new Vector3(162,175,1);
		BigSuccsessScale[9].transform.localScale = Vector3.one;

		if(!_test) {
			if(BeforeLevel < AfterLevel) {
				StartCoroutine(StartLevelUpEffect(false));
			} else {
				EquipScene.DrawPetUpGradeEffect = false;
				DrawUpGradeEffect = false;
				UpdateSecondMask(false);
				ResetItemUpGrade();
				EquipScene.Status.PetStatus.UpdatePetStatus(EquipScene.EquipChange.SelectDeckInfo.SupporterID);
			}
		}
	}

	/// <summary>
	/// Big success chain: each _1 handler plays the group's second tween and a parallel skill
	/// effect, and each _2 handler plays the third. Handlers 1_2 and 2_2 release flags 0 and 2;
	/// each _3 handler and the end handler release flags 1, 3, 4 and 5.
	/// </summary>
	private void FinishBigSuccsessEfect1_1() {
		BigSuccsessScale[1].Play(true);
		SkillManager2[0].ExecParallelAssetSkill("P_GUI_Skill:Pet_Level_Up_Effect_01");
	}

	private void FinishBigSuccsessEfect1_2() {
		BigSuccsessScale[2].Play(true);
		BigSuccsessWaitFlag[0] = false;
	}

	private void FinishBigSuccsessEfect1_3() {
		BigSuccsessWaitFlag[1] = false;
	}

	private void FinishBigSuccsessEfect2_1() {
		BigSuccsessScale[4].Play(true);
		SkillManager2[1].ExecParallelAssetSkill("P_GUI_Skill:Pet_Level_Up_Effect_01");
	}
	
	private void FinishBigSuccsessEfect2_2() {
		BigSuccsessScale[5].Play(true);
		BigSuccsessWaitFlag[2] = false;
	}
	
	private void FinishBigSuccsessEfect2_3() {
		BigSuccsessWaitFlag[3] = false;
	}

	private void FinishBigSuccsessEfect3_1() {
		BigSuccsessScale[7].Play(true);
		SkillManager2[2].ExecParallelAssetSkill("P_GUI_Skill:Pet_Level_Up_Effect_01");
	}
	
	private void FinishBigSuccsessEfect3_2() {
		BigSuccsessScale[8].Play(true);
	}
	
	private void FinishBigSuccsessEfect3_3() {
		BigSuccsessWaitFlag[4] = false;
	}

	private void FinishBigSuccsessEndEfect() {
		BigSuccsessWaitFlag[5] = false;
	}

	/// <summary>
	/// Same pattern as StartBigSuccessEffect with two groups: it waits on flag 0, then flags 1 and
	/// 2, then flag 3. The chain continues to the level-up effect only if the level rose; otherwise
	/// it resets the screen and refreshes the pet status.
	/// </summary>
	private IEnumerator StartSuccessEffect(bool _test) {
		SuccsessScale[0].transform.localScale = new Vector3(486,534,1);
		SuccsessScale[3].transform.localScale = new Vector3(0.0001f,0.0001f,1);
		SuccsessScale[6].transform.localScale = Vector3.one;
		SuccesObject.transform.localPosition = new Vector3(0,0,-700);
		
		for(int i = 0;i<SuccsessScale.Length;i++) {
			SuccsessScale[i].Reset();
		}
		
		for(int i=0;i<SuccsessWaitFlag.Length;i++) {
			SuccsessWaitFlag[i] = true;
		}

		if(SkillManager != null) {
			SkillManager.ExecParallelAssetSkill("P_GUI_Skill:Pet_Success_SE");
		}

		SuccsessScale[0].Play(true);
		while(SuccsessWaitFlag[0]) {
			yield return new WaitForEndOfFrame();
		}
		SuccsessScale[3].transform.localScale = new Vector3(486,525,1);
		SuccsessScale[3].Play(true);
		while(SuccsessWaitFlag[1] || SuccsessWaitFlag[2]) {
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(1f);
		SuccsessScale[6].Play(true);
		while(SuccsessWaitFlag[3]) {
			yield return new WaitForEndOfFrame();
		}
		
		SuccesObject.transform.localPosition = new Vector3(0,2000,-700);
		SuccsessScale[0].transform.localScale = new Vector3(162,178,1);
		SuccsessScale[3].transform.localScale = new Vector3(162,175,1);
		SuccsessScale[6].transform.localScale = Vector3.one;

		if(!_test) {
			if(BeforeLevel < AfterLevel) {
				StartCoroutine(StartLevelUpEffect(false));
			} else {
				EquipScene.DrawPetUpGradeEffect = false;
				DrawUpGradeEffect = false;
				UpdateSecondMask(false);
				ResetItemUpGrade();
				EquipScene.Status.PetStatus.UpdatePetStatus(EquipScene.EquipChange.SelectDeckInfo.SupporterID);
			}
		}
	}


	/// <summary>
	/// Normal success chain: 1_1 plays tween 1 and releases flag 0, 1_2 plays tween 2, 2_1 and 2_2
	/// play tweens 4 and 5. The _3 and end handlers release flags 1, 2 and 3.
	/// </summary>
	private void FinishSuccsessEfect1_1() {
		SuccsessScale[1].Play(true);
		SuccsessWaitFlag[0] = false;
	}
	
	private void FinishSuccsessEfect1_2() {
		SuccsessScale[2].Play(true);
	}

	private void FinishSuccsessEfect1_3() {
		SuccsessWaitFlag[1] = false;
	}

	private void FinishSuccsessEfect2_1() {
		SuccsessScale[4].Play(true);
	}
	
	private void FinishSuccsessEfect2_2() {
		SuccsessScale[5].Play(true);
	}
	
	private void FinishSuccsessEfect2_3() {
		SuccsessWaitFlag[2] = false;
	}

	private void FinishSuccsessEndEfect() {
		SuccsessWaitFlag[3] = false;
	}


	/// <summary>
	/// Plays tweens 0 to 5 in sequence, with 6 alongside 2 and 7 alongside 5. Each wait n is
	/// released by FinishLevelUpEfect n+1. It then moves on to the skill level-up effect only if
	/// the skill level rose, otherwise straight to the info effect.
	/// </summary>
	private IEnumerator StartLevelUpEffect(bool _test) {
		LVBefore.text = BeforeLevel.ToString();
		LVAfter.text = AfterLevel.ToString();
		LevelUpTween[0].transform.localScale = new Vector3(256,0.0001f,1);
		LevelUpTween[6].transform.localScale = new Vector3(0.0001f,0.0001f,1);
		LevelUpObject.transform.localPosition = new Vector3(0,0,-700);
		
		for(int i = 0;i<LevelUpTween.Length;i++) {
			LevelUpTween[i].Reset();
		}
		
		for(int i=0;i<LevelUpWaitFlag.Length;i++) {
			LevelUpWaitFlag[i] = true;
		}

		if(SkillManager != null) {
			SkillManager.ExecParallelAssetSkill("P_GUI_Skill:Pet_LevelUP_SE");
		}

		LevelUpTween[0].Play(true);
		while(LevelUpWaitFlag[0]) {
			yield return new WaitForEndOfFrame();
		}
		LevelUpTween[0].enabled = false; //戻り保障
		LevelUpTween[1].Play(true);
		while(LevelUpWaitFlag[1]) {
			yield return new WaitForEndOfFrame();
		}
		LevelUpTween[1].enabled = false; //戻り保障
		LevelUpTween[2].Play(true);
		LevelUpTween[6].Play(true);
		while(LevelUpWaitFlag[2]) {
			yield return new WaitForEndOfFrame();
		}
		LevelUpTween[2].enabled = false; //戻り保障
		LevelUpTween[3].Play(true);
		while(LevelUpWaitFlag[3]) {
			yield return new WaitForEndOfFrame();
		}
		LevelUpTween[3].enabled = false; //戻り保障
		LevelUpTween[4].Play(true);
		while(LevelUpWaitFlag[4]) {
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(1f);
		LevelUpTween[5].Play(true);
		LevelUpTween[7].Play(true);
		while(LevelUpWaitFlag[5]) {
			yield return new WaitForEndOfFrame();
		}
		
		while(LevelUpWaitFlag[6]) {
			yield return new WaitForEndOfFrame();
		}

		LevelUpObject.transform.localPosition = new Vector3(0,2000,-700);
		LevelUpTween[6].transform.localScale = Vector3.one;
		LevelUpTween[0].transform.localScale = new Vector3(256,128,1);

		if(!_test) {
			if(BeforeSkillLevel < AfterSkillLevel) {
				StartCoroutine(StartSkillLevelUpEffect(false));
			} else {
				StartSupporterInfoEffect();
			}
		}
	}
	
	private void FinishLevelUpEfect1() {
		LevelUpWaitFlag[0] = false;
	}
	
	private void FinishLevelUpEfect2() {
		LevelUpWaitFlag[1] = false;
	}
	
	private void FinishLevelUpEfect3() {
		LevelUpWaitFlag[2] = false;
	}
	
	private void FinishLevelUpEfect4() {
		LevelUpWaitFlag[3] = false;
	}
	
	private void FinishLevelUpEfect5() {
		LevelUpWaitFlag[4] = false;
	}
	
	private void FinishLevelUpEfect6() {
		LevelUpWaitFlag[5] = false;
	}
	
	private void FinishLevelUpEfect7() {
		LevelUpWaitFlag[6] = false;
	}

	/// <summary>
	/// Rotation 0 and tween 0 start together. Rotations 1 to 3 chain through the
	/// FinishSkillLevelUpRotation handlers, tweens 1 to 4 play in sequence, and 5 and 6 run
	/// alongside 1 and 4. Each wait n is released by FinishSkillLevelUpEfect n+1.
	/// </summary>
	private IEnumerator StartSkillLevelUpEffect(bool _test) {
		SkillLVBefore.text = BeforeSkillLevel.ToString();
		SkillLVAfter.text = AfterSkillLevel.ToString();
		SkillLevelUpObject.transform.localPosition = new Vector3(0,0,-700);
		SkillLevelUpTween[0].transform.localScale = new Vector3(1536,384,1);
		SkillLevelUpTween[5].transform.localScale = new Vector3(0.0001f,0.0001f,1);
		
		for(int i = 0;i<SkillLevelUpRotation.Length;i++) {
			SkillLevelUpRotation[i].Reset();
		}

		for(int i = 0;i<SkillLevelUpTween.Length;i++) {
			SkillLevelUpTween[i].Reset();
		}
		
		for(int i=0;i<SkillLevelUpWaitFlag.Length;i++) {
			SkillLevelUpWaitFlag[i] = true;
		}

		if(SkillManager != null) {
			SkillManager.ExecParallelAssetSkill("P_GUI_Skill:Pet_SkillLevelUP_SE");
		}

		SkillLevelUpRotation[0].Play(true);
		SkillLevelUpTween[0].Play(true);
		while(SkillLevelUpWaitFlag[0]) {
			yield return new WaitForEndOfFrame();
		}
		while(SkillLevelUpWaitFlag[1]) {
			yield return new WaitForEndOfFrame();
		}
		SkillLevelUpTween[0].enabled = false; //戻り保障
		if(SkillManager != null) {
			SkillManager.ExecParallelAssetSkill("P_GUI_Skill:Pet_Skill_Up_Effect_01");
		}
		SkillLevelUpTween[1].Play(true);
		SkillLevelUpTween[5].Play(true);
		while(SkillLevelUpWaitFlag[2]) {
			yield return new WaitForEndOfFrame();
		}
		SkillLevelUpTween[1].enabled = false; //戻り保障
		SkillLevelUpTween[2].Play(true);
		while(SkillLevelUpWaitFlag[3]) {
			yield return new WaitForEndOfFrame();
		}
		SkillLevelUpTween[2].enabled = false; //戻り保障
		SkillLevelUpTween[3].Play(true);
		while(SkillLevelUpWaitFlag[4]) {
			yield return new WaitForEndOfFrame();
		}
		SkillLevelUpTween[3].enabled = false; //戻り保障
		yield return new WaitForSeconds(1f);
		SkillLevelUpTween[4].Play(true);
		SkillLevelUpTween[6].Play(true);
		while(SkillLevelUpWaitFlag[5]) {
			yield return new WaitForEndOfFrame();
		}
		
		while(SkillLevelUpWaitFlag[6]) {
			yield return new WaitForEndOfFrame();
		}
		
		SkillLevelUpObject.transform.localPosition = new Vector3(0,2000,-700);
		SkillLevelUpTween[5].transform.localScale = Vector3.one;
		SkillLevelUpTween[0].transform.localScale = new Vector3(512,128,1);

		if(!_test) {
			StartSupporterInfoEffect();
		}
	}
	
	private void FinishSkillLevelUpEfect1() {
		SkillLevelUpWaitFlag[0] = false;
	}
	
	private void FinishSkillLevelUpEfect2() {
		SkillLevelUpWaitFlag[1] = false;
	}
	
	private void FinishSkillLevelUpEfect3() {
		SkillLevelUpWaitFlag[2] = false;
	}
	
	private void FinishSkillLevelUpEfect4() {
		SkillLevelUpWaitFlag[3] = false;
	}
	
	private void FinishSkillLevelUpEfect5() {
		SkillLevelUpWaitFlag[4] = false;
	}
	
	private void FinishSkillLevelUpEfect6() {
		SkillLevelUpWaitFlag[5] = false;
	}
	
	private void FinishSkillLevelUpEfect7() {
		SkillLevelUpWaitFlag[6] = false;
	}

	private void FinishSkillLevelUpRotation1() {
		SkillLevelUpRotation[1].Play(true);
	}
	
	private void FinishSkillLevelUpRotation2() {
		SkillLevelUpRotation[2].Play(true);
	}
	
	private void FinishSkillLevelUpRotation3() {
		SkillLevelUpRotation[3].Play(true);
	}

	/// <summary>
	/// Last effect step. It clears the effect flag, lifts the mask and spawns the perform prefab
	/// under this object, which calls onCompleteShowDialog when it finishes. NowLevelGage, captured
	/// in SetUpGradeScene, supplies the gauge from before the upgrade.
	/// </summary>
	private void StartSupporterInfoEffect() {
		EquipScene.DrawPetUpGradeEffect = false;
		UpdateSecondMask(false);
		GameObject BaseObject = Instantiate(upgradePerformPrefab);
		BaseObject.transform.parent = gameObject.transform;
		BaseObject.transform.localPosition = new Vector3(0,0,2000);
		BaseObject.transform.localRotation = Quaternion.identity;
		BaseObject.transform.localScale = Vector3.one;
		GoeUpgradePerform UpgradePerform = BaseObject.GetComponent<GoeUpgradePerform>();
		UpgradePerform.SetFinishEventReceiver(gameObject,"onCompleteShowDialog");
		UpgradePerform.OldLevelGage = NowLevelGage; 
		UpgradePerform.Init(SelectItemID,AfterLevel+1,BeforeLevel+1,true,EquipScene.EquipChange.PrincessAccseNo);
	}

	/// <summary>
	/// If the upgraded pet is the equipped supporter, player parameters are refreshed and the scene
	/// returns to status; otherwise the equip prompt opens.
	/// </summary>
	private void onCompleteShowDialog() {
		DrawUpGradeEffect = false;
		if(EquipScene.EquipChange.EquipSupporterID == SelectItemID) {
			NorvaLixManager.Instance.UpdatePlayerParam();
			EquipChange.EquipScene.BackStatusForPetUpGrade();
		} else {
			UpdateSecondMask(true);
			EquipDialog.SetItemEquipCheckDialog(SelectItemID,false);
		}
	}

	/// <summary>
	/// Re-reads the item from inventory and rebuilds the grid with no materials chosen, after an
	/// upgrade that did not raise the level.
	/// </summary>
	private void ResetItemUpGrade() {
		MaterialItemList.Clear();
		MaterialScrollBar.alpha = 0;
		ClearMaterialItemIcon();
		SelectItemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		SetSelectItemInfo();
		SetUpdateParamater();
		CreateItemList();
		SortItemList(ItemDataList);
		StartCoroutine(ReCreateItemList());
	}

	private void CheckUpgardeNewClearedQuest() {
	}

	/// <summary>
	/// Logs the result only; nothing else is updated.
	/// </summary>
	private void UpdateClearedQuestListLocal(GalreBex.ErrorCode eCode) {
		if(eCode == GalreBex.ErrorCode.s_OK) {
			if(GoeDynamicStatusManager.Instance.questListData != null &&
			   GoeDynamicStatusManager.Instance.questListData.IsValid()) {
				Debug.Log("Update Cleared Quest List is Sucessful.");
			} else {
				Debug.Log("Update Cleared Quest List Data is invalid.");
			}
		} else {
			Debug.Log("Update Cleared Quest List is failed.");
		}
	}

	/// <summary>
	/// Blocks input unless the pet upgrade scene is current and the finish-tutorial value is
	/// nonzero.
	/// </summary>
	private bool TapCheck() {
		if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE) {
			return false;
		}
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Returns the selected-item icon and the icons held by the three child dialogs to the pool.
	/// </summary>
	public void RecyclingIcon() {
		if(ItemIcon !=  null) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
		}
		EquipDialog.RecyclingIcon();
		UpGradeConfirmationDialog.RecyclingIcon();
		MaterialSetDialog.RecyclingIcon();
	}

	public void UpdateSecondMask(bool _state) {
		if(_state) {
			GoeMaskManager.Instance.OpenMask(ma,0.2f,0.75f);
		} else {
			GoeMaskManager.Instance.CloseMask(ma,0.2f);
		}
	}

	public int GetBeforeGagePoint() {
		return SelectItemInfo.itemGage;
	}

	/// <summary>
	/// Linear search of the candidate list. Returns null when the id is not listed.
	/// </summary>
	public GoeItemClass GetMaterialItemData(int id) {
		foreach(GoeItemClass dat in ItemDataList) { 
			if(dat.itemId == id) {
				return dat;
			}
		}
		return null;
	}

	/// <summary>
	/// Only materials with a positive count stay in MaterialItemList, so a count of 0 removes the
	/// entry.
	/// </summary>
	private void SaveMaterialItemData(GoeItemClass data) {
		if(data.UseNum > 0) {
			MaterialItemList[data.itemId] = data;
		} else {
			MaterialItemList.Remove(data.itemId);
		}
	}

	/// <summary>
	/// Expects the item's grid icon to be in ItemIconScript. After storing the pick, it refreshes
	/// the preview and rebuilds the material strip from scratch.
	/// </summary>
	public void SetMaterialItemData(GoeItemClass data) {
		SaveMaterialItemData(data);
		GoeItemIcon Scr = ItemIconScript[data.itemId] as GoeItemIcon;
		Scr.SetUseNum(data.UseNum);
		if(data.UseNum > 0) {
			Scr.CheckIconSet(true);
		} else if(data.UseNum <= 0){
			Scr.CheckIconSet(false);
		}
		SetUpdateParamater();
		UpdateLevel();
		StopCoroutine("CreateMaterialItemIconList");
		MaterialvMove = false;
		ClearMaterialItemIcon();
		StartCoroutine("CreateMaterialItemIconList");
	}

	/// <summary>
	/// Eases each list toward its flick target and stops within 0.001 units, or at once if the
	/// range checker is moving the list itself. Both lists share one velocity field.
	/// </summary>
	void Update() {
		if(vMove) {
			if(ListOffset != null && !ListRange.reMove) {
				ListOffset.transform.localPosition = Vector3.SmoothDamp(ListOffset.transform.localPosition,MovePos,ref velocity,0.1f);
				if(Vector3.Distance(ListOffset.transform.localPosition,MovePos) <= 0.001f) {
					vMove = false;
				}
			} else {
				vMove = false;
			}
		}
		if(MaterialvMove) {
			if(MaterialOffset != null && !MaterialRange.reMove) {
				MaterialOffset.transform.localPosition = Vector3.SmoothDamp(MaterialOffset.transform.localPosition,MaterialMovePos,ref velocity,0.1f);
				if(Vector3.Distance(MaterialOffset.transform.localPosition,MaterialMovePos) <= 0.001f) {
					MaterialvMove = false;
				}
			} else {
				MaterialvMove = false;
			}
		}
	}

	/// <summary>
	/// The grid scrolls vertically by the raw delta. The strip scrolls horizontally only when it
	/// holds more icons than its draw size.
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if(!TapCheck()) {
			return;
		}
		if(DownInput) {
			Vector3 offset = ListOffset.transform.localPosition;
			offset.y += pos.y;
			ListOffset.transform.localPosition = offset;
		}
		if(MaterialDownInput) {
			if(MAterialListDrawSize[GUIType] >= MaterialIconList.Count) {
				return;
			}
			Vector3 offset = MaterialOffset.transform.localPosition;
			offset.x += pos.x;
			MaterialOffset.transform.localPosition = offset;
		}
	}

	private void inputTouchUpEvent(Vector2 pos)
	{
		if(!TapCheck()) {
			return;
		}
		if(DownInput) {
			DownInput = false;
		}
		if(MaterialDownInput) {
			MaterialDownInput = false;
		}
	}

	private void inputTouchCancelEvent(Vector2 pos)
	{
		if(!TapCheck()) {
			return;
		}
		if(DownInput) {
			DownInput = false;
		}
		if(MaterialDownInput) {
			MaterialDownInput = false;
		}
	}

	/// <summary>
	/// A flick ends the drag and sets an eased target: the drag axis is pushed by the flick times
	/// EquipListFlickRatioY, and the other axes snap to the range origin. The strip uses the same
	/// ratio on x and moves only if it overflows.
	/// </summary>
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if(!TapCheck()) {
			return;
		}
		if(!DownInput && !MaterialDownInput) {
			return;
		}
		if(DownInput) {
			DownInput = false;
			if(ListOffset != null) {
				vMove = true;
				MovePos = ListOffset.transform.localPosition;
				MovePos.x = ListRange.GetOriginPos().x;
				MovePos.z = ListRange.GetOriginPos().z;
				MovePos.y += pos.y*GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
			}
		}
		if(MaterialDownInput) {
			MaterialDownInput = false;
			if(MaterialOffset != null && MAterialListDrawSize[GUIType] < MaterialIconList.Count) {
				MaterialvMove = true;
				MaterialMovePos = MaterialOffset.transform.localPosition;
				MaterialMovePos.y = MaterialRange.GetOriginPos().y;
				MaterialMovePos.z = MaterialRange.GetOriginPos().z;
				MaterialMovePos.x += pos.x*GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
			}
		}
	}

	/// <summary>
	/// Test entry points play one effect with _test true, so the chain stops after that effect and
	/// no state is reset.
	/// </summary>
	public void TestSuccsess() {
		StartCoroutine(StartSuccessEffect(true));
	}

	public void TestBigSuccsess() {
		StartCoroutine(StartBigSuccessEffect(true));
	}
	
	public void TestLevelUp() {
		StartCoroutine(StartLevelUpEffect(true));
	}

	public void TestSkillLevelUp() {
		StartCoroutine(StartSkillLevelUpEffect(true));
	}
}
