/*
 * Drives an equipment-change screen: it groups the player's inventory into sortable category
 * pages, shows one page at a time as a scrolling grid of pooled item icons, and writes the chosen
 * weapon, accessory, dress or princess accessory back into the selected deck. SceneInit must run
 * first; it picks the deck, builds the category data through CreateItemList and creates the
 * now-equipped icon. ChangeItemCategory then selects a page, and ReCreateItemList restarts the
 * CreateItemIconList coroutine, which keeps only the visible rows of icons alive each frame. Touch
 * events, arrow buttons and the scroll bar change NowIndex and tween the list between pages. Taps
 * open a confirmation dialog, and TapEquipButton or RemoveClick commit the choice through
 * ChangeEquipSet.
 */
using CallBack;
using NorvaLix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Keeps all its fields in GoeItemEquipChangeParamater, and the layout arrays there (ListXnum,
/// IconStartPos, PanelClipRange, ListMoveVal, CreateAreaYnum) are indexed by GUIType, which is 0
/// for the default layout and 1 when the screen aspect is vertical.
/// </summary>
public class GoeItemEquipChange : GoeItemEquipChangeParamater
{
	public GoeItemEquipChange()
	{
	}

	/// <summary>
	/// The second mask and its collider start disabled; UpdateSecondMask opens the mask through
	/// GoeMaskManager when the confirmation dialog is shown.
	/// </summary>
	private void Awake()
	{
		this.SecondMask.enabled = false;
		this.SecondMaskCollider.enabled = false;
		// The princess accessory array is allocated only while the game is playing, so in edit
		// mode it stays unset. SceneInit writes slots 0 and 1, so MaxPrincessAcceNum must be at
		// least 2.
		if (Application.isPlaying)
		{
			this.EquipPrincessAccseID = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
		}
	}

	private void Start()
	{
		if (this.horizontalScrollBar != null)
		{
			// Dragging the horizontal scroll bar jumps straight to a category page through
			// OnHorizontalBar.
			this.horizontalScrollBar.onChange += delegate(UIScrollBar sb)
			{
				this.OnHorizontalBar(sb);
			};
		}
	}

	/// <summary>
	/// The four touch handlers are subscribed only while the component is enabled. OnDisable
	/// removes them with fresh delegates, which works because C# delegate removal matches on target
	/// and method.
	/// </summary>
	private void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent += new Action<Vector2>(this.inputTouchMoveDeltaEvent);
		BriterenInputManager.inputTouchUpEvent += new Action<Vector2>(this.inputTouchUpEvent);
		BriterenInputManager.inputTouchCancelEvent += new Action<Vector2>(this.inputTouchCancelEvent);
		BriterenInputManager.inputTouchFlickEvent += new Action<Vector2>(this.inputTouchFlickEvent);
	}

	private void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= new Action<Vector2>(this.inputTouchMoveDeltaEvent);
		BriterenInputManager.inputTouchUpEvent -= new Action<Vector2>(this.inputTouchUpEvent);
		BriterenInputManager.inputTouchCancelEvent -= new Action<Vector2>(this.inputTouchCancelEvent);
		BriterenInputManager.inputTouchFlickEvent -= new Action<Vector2>(this.inputTouchFlickEvent);
	}

	/// <summary>
	/// Must run before any category is shown. It fixes the layout type, picks the deck being
	/// edited, copies its equipped ids into the local Equip* fields, creates the now-equipped icon
	/// and builds the category list that sets MaxIndex.
	/// </summary>
	public void SceneInit()
	{
		this.GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			this.GUIType = 1;
		}
		this.UpdateObjectPos();
		// The Range reports boundary events to RangeCallBack, and range checking stays stopped
		// until CreateItemIconList has set the scroll limits.
		CallBack.RangeCallBack rangeCallBack = new CallBack.RangeCallBack(this.RangeCallBack);
		this.Range.cb = rangeCallBack;
		this.Range.StopCheckRange = true;
		// When the next scene is EQUIP, the deck comes from the equip scene's own copy. Otherwise
		// the user's deck is read with a zero-based index, because SelectDeck is counted from 1.
		if (GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP)
		{
			this.SelectDeckInfo = EquipScene.SelectDeckInfo;
		}
		else
		{
			this.SelectDeckInfo = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck - 1);
		}
		this.EquipWeaponID = this.SelectDeckInfo.WeaponID;
		this.EquipAccseID = this.SelectDeckInfo.AccesID;
		this.EquipPrincessID = this.SelectDeckInfo.DressID;
		this.EquipPrincessAccseID[0] = this.SelectDeckInfo.PrincessAccesID[0];
		this.EquipPrincessAccseID[1] = this.SelectDeckInfo.PrincessAccesID[1];
		this.EquipSupporterID = this.SelectDeckInfo.SupporterID;
		// Creates a pooled icon under EquipItemIconBase for the now-equipped panel.
		// UpdateNowEquipItemParam later re-initialises it with the real item id, or erases it when
		// the slot is empty.
		this.EquipItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(10000, false, false, 0, -1, -1, false, this.EquipItemIconBase.transform);
		this.EquipItemIconScr = this.EquipItemIcon.GetComponent<GoeItemIcon>();
		this.EquipItemIcon.transform.localPosition = Vector3.zero;
		this.EquipItemIcon.transform.localScale = Vector3.one;
		this.CreateItemList();
		this.MaxIndex = this.CategoryList.Count;
		// The bar size is one step between adjacent pages. For example, 5 categories give steps of
		// 1/(5-1) = 0.25. CreateItemList always adds category 201, so MaxIndex is at least 1.
		this.horizontalScrollBar.barSize = 1f / (this.MaxIndex - 1);
		if (this.GUIType == 0)
		{
			this.RangeCheckController.clipRange = new Vector4(0f, -85f, 770f, 290f);
		}
		else
		{
			this.RangeCheckController.clipRange = new Vector4(0f, -115f, 480f, 510f);
		}
	}

	/// <summary>
	/// Reapplies layout after a rotation. If the object is inactive, it is switched on for the
	/// update and switched off again at the end, so the call leaves its active state as it found
	/// it.
	/// </summary>
	public void ChangeScreenRotation()
	{
		bool activatedHere = false;
		if (!base.gameObject.activeSelf)
		{
			activatedHere = true;
			EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHANGE);
		}
		this.GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			this.GUIType = 1;
		}
		// Children that implement ChangeScreenRotationStretch restretch themselves.
		// DontRequireReceiver keeps children without that method from logging errors.
		base.BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
		this.UpdateObjectPos();
		if (this.GUIType == 0)
		{
			this.RangeCheckController.clipRange = new Vector4(0f, -77f, 770f, 300f);
		}
		else
		{
			this.RangeCheckController.clipRange = new Vector4(0f, -115f, 480f, 510f);
		}
		// Icons are rebuilt only while the equip screen is in CHANGE mode, because icon positions
		// depend on GUIType through CreateIconPosition.
		if (EquipScene.SceneType == GoeItemEquipUpgrade.SCENE_TYPE.CHANGE)
		{
			base.StartCoroutine(this.ReCreateItemList());
		}
		if (activatedHere)
		{
			EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHANGE);
		}
	}

	/// <summary>
	/// Returns every grid icon to the pool and destroys the remove button, so the next
	/// CreateRemoveButton call instantiates a new one. dicItemIcon and ItemIconScript are not
	/// cleared here; CreateItemIconList clears them when it starts.
	/// </summary>
	private void ClearItemIcon()
	{
		this.Range.reMove = false;
		this.RangeCheckController.ClearChild();
		for (int i = 0; i < this.ItemIconList.Count; i++)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon((GameObject)this.ItemIconList[i]);
		}
		this.ItemIconList.Clear();
		if (this.RemoveIcon != null)
		{
			UnityEngine.Object.DestroyObject(this.RemoveIcon);
			this.RemoveIcon = null;
		}
	}

	public void ReCreateItemListStart()
	{
		base.StartCoroutine(this.ReCreateItemList());
	}

	/// <summary>
	/// Stops the running grid coroutine by name, which only works because CreateItemIconList is
	/// always started with the string overload. It then cancels any inertial scroll. The clearing
	/// is deferred to the end of the frame, and the grid for SelectCategory is restarted after
	/// that.
	/// </summary>
	public IEnumerator ReCreateItemList()
	{
		base.StopCoroutine("CreateItemIconList");
		this.vMove = false;
		yield return new WaitForEndOfFrame();
		this.ClearItemIcon();
		base.StartCoroutine("CreateItemIconList", this.SelectCategory);
	}

	/// <summary>
	/// Rebuilds all category data from the inventory. Items are sorted into supporter, upgrade and
	/// equipable groups, equipable items are bucketed by rounded category in ItemCategoryCount, and
	/// the CategoryList of pages is sorted.
	/// </summary>
	public void CreateItemList()
	{
		this.ItemDataList.Clear();
		this.CategoryList.Clear();
		this.ItemCategoryCount.Clear();
		this.UpGradeItemList.Clear();
		this.SupporterIDList.Clear();
		Dictionary<int, GoeInventoryInfo> inventoryInfoDict = GoeUserStatusManager.Instance.InventoryInfoDict;
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeTableData princessTable = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
		// Inventory entries without a row in itemdatas are skipped entirely.
		foreach (GoeInventoryInfo current in inventoryInfoDict.Values)
		{
			GoeItemClass goeItemClass = new GoeItemClass();
			if (tableData.ContainsId(current.itemId))
			{
				int category = tableData.GetIntFromId(current.itemId, "category");
				// Items whose category fails CategoryCheck can still feed the upgrade list and the
				// supporter list (categories 250 and 251), but they never appear as equipable
				// pages.
				if (!GoeGenericFunction.Instance.CategoryCheck(category))
				{
					if (GoeGenericFunction.Instance.UpgradeCategoryCheck(category))
					{
						this.UpGradeItemList.Add(current.itemId);
					}
					if (category == 250)
					{
						this.SupporterIDList.Add(current);
					}
					if (category == 251)
					{
						this.SupporterIDList.Add(current);
					}
				}
				else if (category == 250 || category == 251 || category == 260)
				{
					this.SupporterIDList.Add(current);
				}
				else if (!GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(category))
				{
					// A category-98 item is listed only if it also has a row in
					// mst_princess_datas. That row supplies DressType.
					if (category != 98 || princessTable.ContainsId(current.itemId))
					{
						goeItemClass.itemId = current.itemId;
						goeItemClass.itemLevel = current.itemLevel;
						goeItemClass.itemNum = current.itemNum;
						goeItemClass.itemExp = current.itemExp;
						goeItemClass.itemMaster = current.itemMaster;
						// Stats are read from level-specific columns. For example, an item at
						// level 3 reads expball_lv3 for its max exp and power_lv3 for its power.
						goeItemClass.itemMaxExp = tableData.GetIntFromId(current.itemId, "expball_lv" + current.itemLevel);
						goeItemClass.SortID = tableData.GetIntFromId(current.itemId, "sort");
						goeItemClass.Category = tableData.GetIntFromId(current.itemId, "category");
						goeItemClass.Rank = tableData.GetIntFromId(current.itemId, "rank");
						goeItemClass.Power = tableData.GetIntFromId(current.itemId, "power_lv" + current.itemLevel);
						if (princessTable.ContainsId(current.itemId))
						{
							goeItemClass.DressType = princessTable.GetIntFromId(current.itemId, "pow_type");
						}
						// The category is rounded, so all princess accessory variants share one
						// bucket and one page. ItemDataList is keyed by item id, and a repeated id
						// overwrites the earlier entry.
						goeItemClass.Category = GoeGenericFunction.Instance.RoundingPrincessAccseCategory(goeItemClass.Category);
						this.ItemDataList[goeItemClass.itemId] = goeItemClass;
						if (!this.CheckAddCategory(goeItemClass.Category))
						{
							GoeCategorySortClass goeCategorySortClass = new GoeCategorySortClass();
							goeCategorySortClass.Category = goeItemClass.Category;
							// Page order comes from SortID. Category 97 gets 1000, category 98
							// gets 1001 and princess accessory categories get 1002. Any other
							// category uses the sort column of the itemdatas row whose id equals
							// the category number.
							if (goeItemClass.Category == 97)
							{
								goeCategorySortClass.SortID = 1000;
							}
							else if (goeItemClass.Category == 98)
							{
								goeCategorySortClass.SortID = 1001;
							}
							else if (GoeGenericFunction.Instance.CheckPrinncessAccseCategory(goeItemClass.Category))
							{
								goeCategorySortClass.SortID = 1002;
							}
							else
							{
								goeCategorySortClass.SortID = tableData.GetIntFromId(goeItemClass.Category, "sort");
							}
							this.CategoryList.Add(goeCategorySortClass);
						}
						if (!this.ItemCategoryCount.ContainsKey(goeItemClass.Category))
						{
							this.ItemCategoryCount[goeItemClass.Category] = new List<GoeItemClass>();
						}
						List<GoeItemClass> list = (List<GoeItemClass>)this.ItemCategoryCount[goeItemClass.Category];
						list.Add(goeItemClass);
						this.ItemCategoryCount[goeItemClass.Category] = list;
					}
				}
			}
		}
		// Category 201 is added as a page even when no item produced it, so the princess accessory
		// page always exists. An empty slot maps to 201 in UpdateCategory.
		if (!this.CheckAddCategory(201))
		{
			GoeCategorySortClass princessCategory = new GoeCategorySortClass();
			princessCategory.Category = 201;
			princessCategory.SortID = 1002;
			this.CategoryList.Add(princessCategory);
		}
		GoeItemCategorySortAscendingOrderClass value = new GoeItemCategorySortAscendingOrderClass();
		this.CategoryList.Sort(value);
	}

	/// <summary>
	/// Rounds the category the same way CreateItemList does before comparing, so a raw princess
	/// accessory category matches its merged page.
	/// </summary>
	private bool CheckAddCategory(int category)
	{
		category = GoeGenericFunction.Instance.RoundingPrincessAccseCategory(category);
		foreach (GoeCategorySortClass current in this.CategoryList)
		{
			if (current.Category == category)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the page index of a category, or 0 when the category has no page. Callers then land
	/// on the first page.
	/// </summary>
	private int CheckCategoryIndex(int category)
	{
		category = GoeGenericFunction.Instance.RoundingPrincessAccseCategory(category);
		for (int i = 0; i < this.CategoryList.Count; i++)
		{
			GoeCategorySortClass goeCategorySortClass = (GoeCategorySortClass)this.CategoryList[i];
			if (goeCategorySortClass.Category == category)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Maps a page index back to its category. It returns 0 when the list is missing or the index
	/// is past the end.
	/// </summary>
	private int CheckIndexCategory(int index)
	{
		if (this.CategoryList == null || this.CategoryList.Count <= index)
		{
			return 0;
		}
		GoeCategorySortClass goeCategorySortClass = (GoeCategorySortClass)this.CategoryList[index];
		return goeCategorySortClass.Category;
	}

	/// <summary>
	/// Opens the list on the page of the item currently equipped in the given slot kind.
	/// ItemCategory must be assigned before UpdateCategory, because UpdateCategory switches on it.
	/// </summary>
	public void ChangeItemCategory(GoeItemEquipChangeParamater.ITEM_CATEGORY _category)
	{
		Vector3 localPosition = this.TopRightAnchor.transform.localPosition;
		// Moves the pool-exp display to the top-right anchor's x and y while keeping its own
		// depth.
		this.poolEXPGUIRoot.localPosition = new Vector3(localPosition.x, localPosition.y, this.poolEXPGUIRoot.localPosition.z);
		this.ItemCategory = _category;
		this.SelectCategory = this.UpdateCategory();
		this.UpdateTitle(this.SelectCategory);
		this.UpdateNowEquipItemStatus();
		this.UpdateItemUpGradeAchievement(this.SelectCategory);
		// Loads the saved sort type and filter settings before the page index is computed and
		// icons are rebuilt. SortItemList loads the same settings again for every rebuild.
		ArrayList itemFilterSettings = GoeUserStatusManager.Instance.GetItemFilterSettings();
		BriterenSortMain.SetSortSettings((BriterenSortMain.ITEM_SORT_TYPE)GoeUserStatusManager.Instance.GetItemSortType(), itemFilterSettings);
		this.NowIndex = this.CheckCategoryIndex(this.SelectCategory);
		this.UpdateScrollBar();
		base.StartCoroutine(this.ReCreateItemList());
		this.UpdatePoolEXPGUI();
	}

	/// <summary>
	/// Same as the one-argument overload, except the page is forced to _ItemCategory.
	/// UpdateCategory still runs for its side effect of updating the help button. This overload
	/// does not reload sort settings or refresh the pool-exp display.
	/// </summary>
	public void ChangeItemCategory(GoeItemEquipChangeParamater.ITEM_CATEGORY _category, int _ItemCategory)
	{
		Vector3 localPosition = this.TopRightAnchor.transform.localPosition;
		this.poolEXPGUIRoot.localPosition = new Vector3(localPosition.x, localPosition.y, this.poolEXPGUIRoot.localPosition.z);
		this.ItemCategory = _category;
		this.SelectCategory = this.UpdateCategory();
		this.SelectCategory = _ItemCategory;
		this.UpdateTitle(this.SelectCategory);
		this.UpdateNowEquipItemStatus();
		this.UpdateItemUpGradeAchievement(this.SelectCategory);
		this.NowIndex = this.CheckCategoryIndex(this.SelectCategory);
		this.UpdateScrollBar();
		base.StartCoroutine(this.ReCreateItemList());
	}

	/// <summary>
	/// Picks the help page for the current slot kind. For princess accessories it also depends on
	/// which accessory slot is being edited; any other slot number leaves HelpID unchanged.
	/// </summary>
	public void UpdateHelpButton()
	{
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			EquipScene.HelpButton.HelpID = 3;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			EquipScene.HelpButton.HelpID = 5;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			EquipScene.HelpButton.HelpID = 9;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			if (this.PrincessAccseNo == 0)
			{
				EquipScene.HelpButton.HelpID = 11;
			}
			else if (this.PrincessAccseNo == 1)
			{
				EquipScene.HelpButton.HelpID = 13;
			}
			break;
		}
	}

	/// <summary>
	/// Returns the rounded category of the item equipped in the current slot, and refreshes the
	/// help button as a side effect. An empty princess accessory slot yields 201; an id missing
	/// from itemdatas yields 0.
	/// </summary>
	private int UpdateCategory()
	{
		int equipId = 0;
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			equipId = this.EquipWeaponID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			equipId = this.EquipAccseID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			equipId = this.EquipPrincessID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			if (this.PrincessAccseNo == 0)
			{
				equipId = this.EquipPrincessAccseID[0];
			}
			else if (this.PrincessAccseNo == 1)
			{
				equipId = this.EquipPrincessAccseID[1];
			}
			break;
		}
		this.UpdateHelpButton();
		int category = 0;
		if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE && equipId <= 0)
		{
			category = 201;
		}
		else if (GoeDataTableManager.Instance.ContainsId("itemdatas", equipId))
		{
			category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", equipId, "category");
		}
		return GoeGenericFunction.Instance.RoundingPrincessAccseCategory(category);
	}

	/// <summary>
	/// The character icon never draws a level. An attribute is shown only when drawing is on, rank
	/// 6 is open and no tutorial is running; otherwise the attribute is set to -1.
	/// </summary>
	private void SetCharaIconDrawState(bool _state)
	{
		this.cIcon.SeticonRenderer(_state);
		this.cIcon.SetDrawLevel(false);
		if (_state && GoeGenericFunction.Instance.CheckOpenRank6() && !EquipScene.TutorialController.GetisTutorial())
		{
			this.cIcon.SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(this.SelectCategory));
		}
		else
		{
			this.cIcon.SetAttribute(-1);
		}
	}

	private void UpdateTitle(int category)
	{
		// Category 201 uses its own title text. Every other page title is the text at
		// CategoryTextID plus the category number.
		if (category == 201)
		{
			this.ItemCategoryLabel.text = GoeDataTableManager.Instance.GetText(2200101);
		}
		else
		{
			this.ItemCategoryLabel.text = GoeDataTableManager.Instance.GetText(GoeGenericFunction.CategoryTextID + category);
		}
		// Weapons show the job icon for the category. The other slot kinds show a fixed sprite and
		// set their own back-button title.
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			this.PrincessIcon.enabled = false;
			this.SetCharaIconDrawState(true);
			this.cIcon.SetIconJob(category, false);
			EquipScene.UpdateSecondBackButtonTitle(4000218);
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			this.PrincessIcon.enabled = true;
			this.PrincessIcon.spriteName = "ic_char_acce";
			this.SetCharaIconDrawState(false);
			EquipScene.UpdateSecondBackButtonTitle(2200097);
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			this.PrincessIcon.enabled = true;
			this.PrincessIcon.spriteName = "ic_char_hime";
			this.SetCharaIconDrawState(false);
			EquipScene.UpdateSecondBackButtonTitle(2200098);
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			this.PrincessIcon.enabled = true;
			this.PrincessIcon.spriteName = "ic_char_hime";
			this.SetCharaIconDrawState(false);
			EquipScene.UpdateSecondBackButtonTitle(2200101);
			break;
		}
	}

	/// <summary>
	/// Refreshes the now-equipped panel from the deck itself, not from the local Equip* copies. For
	/// princess accessories the slot is chosen by PrincessAccseNo.
	/// </summary>
	public void UpdateNowEquipItemStatus()
	{
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			this.UpdateNowEquipItemParam(this.SelectDeckInfo.WeaponID);
			this.ParamIcon.spriteName = "ic_mvp_member01";
			this.ParamIcon.enabled = true;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			this.UpdateNowEquipItemParam(this.SelectDeckInfo.AccesID);
			this.ParamIcon.spriteName = "ic_mvp_hp01";
			this.ParamIcon.enabled = true;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			this.UpdateNowEquipItemParam(this.SelectDeckInfo.DressID);
			this.ParamIcon.enabled = false;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			this.UpdateNowEquipItemParam(this.SelectDeckInfo.PrincessAccesID[this.PrincessAccseNo]);
			this.ParamIcon.enabled = false;
			break;
		}
	}

	/// <summary>
	/// Fills the now-equipped panel for one item id. An id of 0 or less is treated as an empty
	/// slot: text 4000052 for the name, "-" for exp and stats, and the placeholder icon is shown.
	/// </summary>
	private void UpdateNowEquipItemParam(int ID)
	{
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(ID);
		if (ID > 0)
		{
			this.ItmeName.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(ID, "text"));
		}
		else
		{
			this.ItmeName.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		if (ID > 0)
		{
			int maxExp = tableData.GetIntFromId(ID, "expball_lv" + itemInfo.itemLevel);
			// Exp is shown as current/max, with max read for the item's current level, for example
			// "120/300".
			this.Exp.text = itemInfo.itemExp + "/" + maxExp;
		}
		else
		{
			this.Exp.text = "-";
		}
		if (ID > 0)
		{
			this.EquipItemIconScr.Init(ID, false, false, itemInfo.itemLevel, -1, -1, false);
			this.EquipItemIconScr.changeComit(false);
			this.EquipItemIconScr.DisableZIcon();
			this.NonAccseIcon.enabled = false;
		}
		else
		{
			this.EquipItemIconScr.AllErase();
			this.NonAccseIcon.enabled = true;
		}
		// Weapons and accessories show a flat "+power" value. Princess accessories show a
		// formatted effect text. Dresses show main and sub parameters through SetDressParamater.
		if (this.ItemCategory != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS && this.ItemCategory != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			if (ID > 0)
			{
				int power = tableData.GetIntFromId(ID, "power_lv" + itemInfo.itemLevel);
				this.ItmeParam.text = "+" + power;
			}
			else
			{
				this.ItmeParam.text = "-";
			}
			this.PrincessAccseParam.text = string.Empty;
			this.UpdatePrincessParam(false);
		}
		else if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			this.UpdatePrincessParam(false);
			this.PrincessAccseParam.color = new Color(1f, 0.4f, 0f, 1f);
			// The effect text comes from the princess table's param_text entry with %d replaced by
			// the power. For example, power 15 turns "%d" into "15". A power of 0 or less falls
			// back to text 4000052.
			if (ID > 0)
			{
				int power = tableData.GetIntFromId(ID, "power_lv" + itemInfo.itemLevel);
				if (power > 0)
				{
					string accseParam = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", ID, "param_text"));
					accseParam = accseParam.Replace("%d", power.ToString());
					this.PrincessAccseParam.text = accseParam;
				}
				else
				{
					this.PrincessAccseParam.text = GoeDataTableManager.Instance.GetText(4000052);
				}
			}
			else
			{
				this.PrincessAccseParam.text = GoeDataTableManager.Instance.GetText(4000052);
			}
			this.ItmeParam.text = string.Empty;
		}
		else
		{
			this.PrincessAccseParam.text = string.Empty;
			this.ItmeParam.text = string.Empty;
			this.UpdatePrincessParam(true);
			GoeGenericFunction.Instance.SetDressParamater(ID, itemInfo.itemLevel, this.MainPrincessIcon, this.SubPrincessIcon, this.MainPrincessParam, this.SubPrincessParam);
		}
		// Dresses that pass CheckItemRankIsOver8 switch the panel to the skill layout, with its
		// own background position and scale, skill icon, name and needed-kick count. Every other
		// case restores the normal layout.
		if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS && GoeGenericFunction.Instance.CheckItemRankIsOver8(ID))
		{
			this.NowEquipSkillTOP.SetActive(true);
			this.NowEquipBGTrans.localPosition = this.BGSkillPos;
			this.NowEquipBGTrans.localScale = this.BGSkillScale;
			this.NowEquipParamTOP.transform.localPosition = this.ParamSkillPos;
			if (this.SkillIconImage != null)
			{
				GoeGenericFunction.Instance.SetPrincessSkillIconImage(this.SkillIconImage, ID);
			}
			if (this.PrincessSkillName != null)
			{
				this.PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(ID);
			}
			if (this.NeedKickCountLabel != null)
			{
				int princessSkillNeedKickCount = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(ID, itemInfo.itemLevel);
				this.NeedKickCountLabel.text = GoeDataTableManager.Instance.GetText(4000260).Replace("%d", princessSkillNeedKickCount.ToString());
			}
		}
		else
		{
			this.NowEquipSkillTOP.SetActive(false);
			this.NowEquipBGTrans.localPosition = this.BGNormalPos;
			this.NowEquipBGTrans.localScale = this.BGNormalScale;
			this.NowEquipParamTOP.transform.localPosition = this.ParamNormalPos;
		}
	}

	private void UpdatePrincessParam(bool _state)
	{
		this.MainPrincessIcon.enabled = _state;
		this.SubPrincessIcon.enabled = _state;
		this.MainPrincessParam.enabled = _state;
		this.SubPrincessParam.enabled = _state;
	}

	/// <summary>
	/// Creates the remove button only once. It sits in slot 0 of the grid, and CreateItemIconList
	/// shifts all item slots by one to make room for it.
	/// </summary>
	private void CreateRemoveButton()
	{
		if (this.RemoveIcon == null)
		{
			this.RemoveIcon = UnityEngine.Object.Instantiate(this.RemoveIconPrefab);
			this.RemoveIcon.transform.parent = this.Range.transform;
			this.RemoveIcon.transform.localScale = Vector3.one;
			this.RemoveIcon.transform.localPosition = this.CreateIconPosition(0, false);
			BriterenNPCRemoveIcon removeIcon = this.RemoveIcon.GetComponent<BriterenNPCRemoveIcon>();
			removeIcon.SetIconDown(base.gameObject, "SceneTap");
			removeIcon.SetIconClick(base.gameObject, "RemoveClick");
		}
	}

	/// <summary>
	/// Runs for as long as the page is shown. It sets the scroll limits from the total slot count,
	/// then each frame works out which rows are visible from the list's y offset and creates or
	/// recycles icons so that only those rows exist. dicItemIcon maps sorted list indices to live
	/// icons.
	/// </summary>
	private IEnumerator CreateItemIconList(int category)
	{
		int iconCount = 0;
		if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			this.CreateRemoveButton();
			iconCount++;
		}
		// A category with no bucket yields no item list; in that case the remove button and the
		// limits are still set up before the coroutine ends.
		List<GoeItemClass> itemList = (List<GoeItemClass>)this.ItemCategoryCount[category];
		if (itemList != null)
		{
			iconCount += itemList.Count;
			itemList = this.SortItemList(itemList);
		}
		this.Range.StopCheckRange = true;
		this.Range.transform.localPosition = Vector3.zero;
		this.ItemIconScript.Clear();
		this.ItemIconList.Clear();
		this.dicItemIcon.Clear();
		this.openRank6 = false;
		// lastPoint is the slot of the final icon. When NoCcatchFilterItemID is set, the padding
		// added before filtered-out items is included, so the scroll limit reaches them.
		int notCatchFilterPointOffset = this.CalculationNotCatchFilterPointOffset();
		int lastPoint = iconCount - 1;
		if (BriterenSortMain.NoCcatchFilterItemID)
		{
			lastPoint += notCatchFilterPointOffset;
		}
		// The four limit corners span slot 0 to the last slot; the first and fourth share one
		// position, and the second and third share the other.
		Vector3[] limitPos = new Vector3[4];
		limitPos[0] = this.CreateIconPosition(0, false);
		limitPos[1] = this.CreateIconPosition(lastPoint, this.openRank6);
		limitPos[2] = this.CreateIconPosition(lastPoint, this.openRank6);
		limitPos[3] = this.CreateIconPosition(0, false);
		this.Range.ResetOriginPos();
		this.Range.SetLimitClear();
		this.Range.SetLimitPos(limitPos, 100f, 100f);
		this.Range.StopCheckRange = false;
		if (itemList == null || this.ItemCategoryCount.Count <= 0)
		{
			yield break;
		}
		GoeInventoryInfo info;
		// Categories above MaxOriginalNPCID look up inventory id category minus 600. The result
		// decides how weapon icons are tinted and is passed to every created icon.
		if (category <= GoeDynamicStatusManager.Instance.MaxOriginalNPCID)
		{
			info = GoeUserStatusManager.Instance.GetItemInfo(category);
		}
		else
		{
			info = GoeUserStatusManager.Instance.GetItemInfo(category - 600);
		}
		int oldPos = int.MinValue;
		int oldStart = 0;
		int oldEnd = 0;
		int iconYOffset = (int)Mathf.Abs(this.IconYOffset);
		int xNum = this.ListXnum[this.GUIType];
		int yNum = this.CreateAreaYnum[this.GUIType];
		int pointOffset = 0;
		int attributeOffset = 0;
		if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			pointOffset = 1;
		}
		if (this.openRank6)
		{
			attributeOffset = 65;
		}
		while (true)
		{
			// Visibility is not updated while a page tween runs. The icon sets are only diffed
			// when the y offset has changed and the visible index range differs from the last one.
			if (!this.isMoveList)
			{
				int newPos = (int)this.Offset.transform.localPosition.y;
				if (oldPos != newPos)
				{
					int newStart = 0;
					int newEnd = 0;
					this.goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, attributeOffset, iconYOffset, xNum, yNum, itemList.Count);
					if (oldStart != newStart || oldEnd != newEnd)
					{
						this.DeleteDisableIcon(newStart, newEnd, oldStart, oldEnd);
						this.CreateEnableIcon(itemList, info, newStart, newEnd, oldStart, oldEnd, pointOffset, notCatchFilterPointOffset);
						oldPos = newPos;
						oldStart = newStart;
						oldEnd = newEnd;
					}
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Pads the filtered-in slots out to a full row. For example, with 5 icons per row and 7 caught
	/// items, 7 % 5 = 2, so 3 empty slots are added. The remove button counts as one more slot (8 %
	/// 5 = 3 gives 2), and an exact multiple gives 0.
	/// </summary>
	private int CalculationNotCatchFilterPointOffset()
	{
		int result = 0;
		int filteredCount = BriterenSortMain.CcatchFilterItemIDCount;
		if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			filteredCount++;
		}
		int remainder = filteredCount % this.ListXnum[this.GUIType];
		if (remainder != 0)
		{
			result = this.ListXnum[this.GUIType] - remainder;
		}
		return result;
	}

	/// <summary>
	/// Recycles icons that left the visible range. GoeCalcIconRowArea supplies a half-open range
	/// [start, end), and a range with both ends negative means there is nothing to delete.
	/// </summary>
	private void DeleteDisableIcon(int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int start = int.MinValue;
		int end = int.MinValue;
		this.goeCalcIconRowArea.GetDeleteIconIndex(ref start, ref end, newStart, newEnd, oldStart, oldEnd);
		if (start < 0 && end < 0)
		{
			return;
		}
		for (int i = start; i < end; i++)
		{
			this.DeleteIconFromIndex(i);
		}
	}

	/// <summary>
	/// Creates icons for indices that entered the visible range. Indices that already have an icon,
	/// and items hidden by the tutorial, are skipped inside CreateIconFromIndex.
	/// </summary>
	private void CreateEnableIcon(List<GoeItemClass> arr, GoeInventoryInfo info, int newStart, int newEnd, int oldStart, int oldEnd, int pointOffset, int NotCatchFilterPointOffset)
	{
		int start = int.MinValue;
		int end = int.MinValue;
		this.goeCalcIconRowArea.GetCreateIconIndex(ref start, ref end, newStart, newEnd, oldStart, oldEnd);
		for (int i = start; i < end; i++)
		{
			if (!this.CreateIconFromIndex(i, arr, info, pointOffset, NotCatchFilterPointOffset))
			{
				continue;
			}
		}
	}

	/// <summary>
	/// Places one sorted item at its grid slot. The slot is its list index, plus 1 when the remove
	/// button occupies slot 0, plus the row padding when the item is not caught by the filter. For
	/// example, index 7 with 3 padding slots lands on slot 10.
	/// </summary>
	private bool CreateIconFromIndex(int index, List<GoeItemClass> arr, GoeInventoryInfo info, int pointOffset, int NotCatchFilterPointOffset)
	{
		if (this.dicItemIcon.ContainsKey(index))
		{
			return false;
		}
		GoeItemClass goeItemClass = arr[index];
		int pointIndex = index + pointOffset;
		if (!BriterenSortMain.CaughtFilterItemID[goeItemClass.itemId])
		{
			pointIndex += NotCatchFilterPointOffset;
		}
		// During the equip-change tutorial, only the one item the current step asks for gets an
		// icon, and it is forced into slot 0. Items 10200, 970000 and 980000 cover steps 1–2, 4–5
		// and 8–9.
		if (EquipScene.TutorialController.GetisTutorial() && GoeUserStatusManager.Instance.GetTutorialsList(TutorialsType2.EquipChange) == 0)
		{
			if (EquipScene.TutorialController.GetTutorialsStep() == 1 || EquipScene.TutorialController.GetTutorialsStep() == 2)
			{
				if (goeItemClass.itemId != 10200)
				{
					return false;
				}
				pointIndex = 0;
			}
			if (EquipScene.TutorialController.GetTutorialsStep() == 4 || EquipScene.TutorialController.GetTutorialsStep() == 5)
			{
				if (goeItemClass.itemId != 970000)
				{
					return false;
				}
				pointIndex = 0;
			}
			if (EquipScene.TutorialController.GetTutorialsStep() == 8 || EquipScene.TutorialController.GetTutorialsStep() == 9)
			{
				if (goeItemClass.itemId != 980000)
				{
					return false;
				}
				pointIndex = 0;
			}
		}
		GameObject icon = GoeIconPoolManager.Instance.CreateItemIcon(goeItemClass.itemId, false, false, goeItemClass.itemLevel, goeItemClass.itemNum, 0, false, this.Range.transform);
		if (icon != null)
		{
			icon.transform.localScale = UnityEngine.Vector3.one;
			icon.transform.localPosition = this.CreateIconPosition(pointIndex, this.openRank6);
			GoeItemIcon itemIcon = icon.GetComponent<GoeItemIcon>();
			itemIcon.DisableZIcon();
			itemIcon.SetIconDown(base.gameObject, "SceneTap");
			itemIcon.SetIconClick(base.gameObject, "IconClick");
			itemIcon.SetDisableUse(true);
			// Filtered-out items are dimmed. On weapon pages that are not trans-job categories,
			// items are also dimmed when the category has no inventory entry.
			if (!BriterenSortMain.CaughtFilterItemID[goeItemClass.itemId])
			{
				itemIcon.SetColor(new UnityEngine.Color(0.2f, 0.2f, 0.2f, 1f));
			}
			else if (GoeGenericFunction.Instance.CheckWeaponCategory(this.SelectCategory))
			{
				if (GoeGenericFunction.Instance.CheckTransJobCategory(this.SelectCategory))
				{
					itemIcon.SetColor(new UnityEngine.Color(1f, 1f, 1f, 1f));
				}
				else if (info == null)
				{
					itemIcon.SetColor(new UnityEngine.Color(0.2f, 0.2f, 0.2f, 1f));
				}
				else
				{
					itemIcon.SetColor(new UnityEngine.Color(1f, 1f, 1f, 1f));
				}
			}
			else
			{
				itemIcon.SetColor(new UnityEngine.Color(1f, 1f, 1f, 1f));
			}
			// The new mark is drawn only for items never recorded by SetEquipItemIDList that are
			// still at level 0 with no exp.
			if (!GoeUserStatusManager.Instance.GetEquipItemIDList(goeItemClass.itemId) && goeItemClass.itemLevel == 0 && goeItemClass.itemExp == 0)
			{
				itemIcon.DrawNew();
			}
			// The icon is registered three ways: by item id for check-mark updates, in the flat
			// list for recycling, and by list index for visibility diffs. DeleteIconFromIndex
			// undoes all three.
			this.ItemIconScript[goeItemClass.itemId] = itemIcon;
			this.ItemIconList.Add(icon);
			this.dicItemIcon[index] = itemIcon;
			// Any item equipped in any slot of the selected deck gets the check mark, not only the
			// item in the current slot.
			if (goeItemClass.itemId == this.SelectDeckInfo.WeaponID || goeItemClass.itemId == this.SelectDeckInfo.AccesID || goeItemClass.itemId == this.SelectDeckInfo.DressID || goeItemClass.itemId == this.SelectDeckInfo.PrincessAccesID[0] || goeItemClass.itemId == this.SelectDeckInfo.PrincessAccesID[1])
			{
				itemIcon.CheckIconSet(true);
			}
		}
		return true;
	}

	private void DeleteIconFromIndex(int index)
	{
		if (!this.dicItemIcon.ContainsKey(index))
		{
			return;
		}
		GoeItemIcon goeItemIcon = this.dicItemIcon[index];
		this.ItemIconScript.Remove(goeItemIcon.iconId);
		this.ItemIconList.Remove(goeItemIcon.gameObject);
		this.dicItemIcon.Remove(index);
		GoeIconPoolManager.Instance.RecycleItemIcon(goeItemIcon.gameObject);
	}

	/// <summary>
	/// Turns a slot number into a grid position. For example, slot 7 with 5 icons per row is row 1
	/// (7 / 5) and column 2 (7 % 5), offset from IconStartPos by those multiples of IconXOffset and
	/// IconYOffset. openRank6 lowers the position by a further 65 units.
	/// </summary>
	private Vector3 CreateIconPosition(int count, bool openRank6)
	{
		Vector3 result = this.IconStartPos[this.GUIType];
		int row = count / this.ListXnum[this.GUIType];
		int column = count % this.ListXnum[this.GUIType];
		result.x += column * this.IconXOffset;
		result.y += row * this.IconYOffset;
		if (openRank6)
		{
			result.y -= 65f;
		}
		return result;
	}

	/// <summary>
	/// Loads the saved sort and filter settings, marks each item's filter state, and sorts the list
	/// in place with GoeItemClass.Compare. Dress pages use the dress sort function.
	/// </summary>
	private List<GoeItemClass> SortItemList(List<GoeItemClass> _list)
	{
		ArrayList itemFilterSettings = GoeUserStatusManager.Instance.GetItemFilterSettings();
		BriterenSortMain.SetSortSettings((BriterenSortMain.ITEM_SORT_TYPE)GoeUserStatusManager.Instance.GetItemSortType(), itemFilterSettings);
		BriterenSortMain.SetSortFunction(GoeSortController.SCENE_TYPE.EQUIP_CHANGE, (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS) ? true : false);
		for (int i = 0; i < _list.Count; i++)
		{
			BriterenSortMain.SetFilterState(_list[i]);
		}
		_list.Sort(new Comparison<GoeItemClass>(GoeItemClass.Compare));
		return _list;
	}

	/// <summary>
	/// Applies the layout for the current GUIType: arrow collider size, the panel clip rect, and
	/// the Range's area, which is taken from the same clip rect (x,y as position, z,w as size).
	/// </summary>
	private void UpdateObjectPos()
	{
		if (this.GUIType == 0)
		{
			this.ArrowLCollider.size = new Vector3(3f, 1.7f, 1f);
		}
		else
		{
			this.ArrowLCollider.size = new Vector3(1.5f, 1.7f, 1f);
		}
		this.ListParentPanel.clipRange = this.PanelClipRange[this.GUIType];
		this.Range.rangePos = new Vector2(this.PanelClipRange[this.GUIType].x, this.PanelClipRange[this.GUIType].y);
		this.Range.rangeSize = new Vector2(this.PanelClipRange[this.GUIType].z, this.PanelClipRange[this.GUIType].w);
	}

	/// <summary>
	/// Any range event except OVER_UP stops the inertial vertical scroll.
	/// </summary>
	public void RangeCallBack(GoeRangeSpecification.TYPE type)
	{
		if (type != GoeRangeSpecification.TYPE.OVER_UP)
		{
			this.vMove = false;
		}
	}

	/// <summary>
	/// Wraps the page index around: one step before the first page goes to the last, and one step
	/// past the last goes back to the first. The page's categories are then reapplied.
	/// </summary>
	private void VariousCheck()
	{
		if (this.NowIndex < 0)
		{
			this.NowIndex = this.MaxIndex - 1;
		}
		if (this.NowIndex >= this.MaxIndex)
		{
			this.NowIndex = 0;
		}
		this.CategoryCheck();
	}

	/// <summary>
	/// Marks the start of a touch on the list. DownInput makes the next move event decide the drag
	/// axis. TapListPos is what later tap checks measure against to tell a tap from a drag.
	/// </summary>
	public void SceneTap()
	{
		if (this.isMoveList)
		{
			return;
		}
		if (!this.TapCheck())
		{
			return;
		}
		this.DownInput = true;
		this.vMove = false;
		this.TapListPos = this.Offset.transform.localPosition;
	}

	/// <summary>
	/// Opens the confirmation dialog for the item in the current slot. An empty slot does nothing.
	/// </summary>
	public void TapNowEquip()
	{
		if (EquipScene.GetWaitBackEffect())
		{
			return;
		}
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			this.ClickItemID = this.SelectDeckInfo.WeaponID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			this.ClickItemID = this.SelectDeckInfo.AccesID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			this.ClickItemID = this.SelectDeckInfo.DressID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			this.ClickItemID = this.SelectDeckInfo.PrincessAccesID[this.PrincessAccseNo];
			break;
		}
		if (this.ClickItemID <= 0)
		{
			return;
		}
		this.DrawItemConfirmationDialog(false);
	}

	/// <summary>
	/// On weapon pages that are not trans-job categories, a category without an inventory entry
	/// shows an OK dialog built from texts id category and id category+100, each added twice. In
	/// that case no confirmation dialog opens.
	/// </summary>
	public void IconClick(GameObject gameobj)
	{
		if (EquipScene.GetWaitBackEffect())
		{
			return;
		}
		if (gameobj != null)
		{
			if (GoeGenericFunction.Instance.CheckWeaponCategory(this.SelectCategory) && !GoeGenericFunction.Instance.CheckTransJobCategory(this.SelectCategory))
			{
				int selectCategory = this.SelectCategory;
				GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(selectCategory);
				if (itemInfo == null)
				{
					string text = GoeDataTableManager.Instance.GetText(selectCategory);
					string text2 = GoeDataTableManager.Instance.GetText(selectCategory + 100);
					ArrayList arrayList = new ArrayList();
					arrayList.Add(text);
					arrayList.Add(text2);
					arrayList.Add(text);
					arrayList.Add(text2);
					CallBack.CallBack callBack = new CallBack.CallBack(this.CloseDialog);
					GoePopUpManager.Instance.CreateDialog(DialogType.OK, callBack, 20000067, arrayList);
					return;
				}
			}
			GoeItemIcon itemIcon = gameobj.GetComponent<GoeItemIcon>();
			this.ClickItemID = itemIcon.iconId;
			this.DrawItemConfirmationDialog(false);
		}
	}

	/// <summary>
	/// Empties the current princess accessory slot. It is ignored during a tutorial, on other slot
	/// kinds, and when the list moved further than ClickCheckVal since the touch began.
	/// </summary>
	public void RemoveClick()
	{
		if (EquipScene.GetWaitBackEffect())
		{
			return;
		}
		if (EquipScene.TutorialController.GetisTutorial())
		{
			return;
		}
		if (this.ItemCategory != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			return;
		}
		float distance = Vector3.Distance(this.TapListPos, this.Offset.transform.localPosition);
		if (Mathf.Abs(distance) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
		{
			return;
		}
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
		GoeItemIcon goeItemIcon = null;
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.SelectDeckInfo.WeaponID];
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.SelectDeckInfo.AccesID];
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.SelectDeckInfo.DressID];
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.SelectDeckInfo.PrincessAccesID[this.PrincessAccseNo]];
			break;
		}
		if (goeItemIcon != null)
		{
			goeItemIcon.CheckIconSet(false);
		}
		// Clears the local copy before ChangeEquipSet(0) writes the empty id into the deck.
		this.EquipPrincessAccseID[this.PrincessAccseNo] = 0;
		this.ChangeEquipSet(0);
	}

	/// <summary>
	/// With _force false, the dialog opens only if the list moved less than ClickCheckVal since
	/// SceneTap, so a drag that ends on an icon does not open it.
	/// </summary>
	public void DrawItemConfirmationDialog(bool _force)
	{
		if (this.isMoveList)
		{
			return;
		}
		if (!_force)
		{
			float distance = Vector3.Distance(this.TapListPos, this.Offset.transform.localPosition);
			if (Mathf.Abs(distance) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
			{
				return;
			}
		}
		EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.IMTE_CONFIRMATION);
		// In the tutorial, a step that expects an item ignores clicks on any other item. A correct
		// click advances the step (1 to 2, 4 to 5, 8 to 9). The confirmation object has already
		// been activated before this check.
		if (EquipScene.TutorialController.GetisTutorial() && GoeUserStatusManager.Instance.GetTutorialsList(TutorialsType2.EquipChange) == 0)
		{
			if (EquipScene.TutorialController.GetTutorialsStep() == 1)
			{
				if (this.ClickItemID != 10200)
				{
					return;
				}
				EquipScene.TutorialController.SetTutorialsStep(2);
			}
			if (EquipScene.TutorialController.GetTutorialsStep() == 4)
			{
				if (this.ClickItemID != 970000)
				{
					return;
				}
				EquipScene.TutorialController.SetTutorialsStep(5);
			}
			if (EquipScene.TutorialController.GetTutorialsStep() == 8)
			{
				if (this.ClickItemID != 980000)
				{
					return;
				}
				EquipScene.TutorialController.SetTutorialsStep(9);
			}
		}
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
		this.UpdateSecondMask(true);
		this.ItemConfirmationDialog.SetSelectItem(this.ClickItemID);
		EquipScene.UpdateSupporterTickerAnchor();
	}

	/// <summary>
	/// Stops the grid coroutine before the icons are cleared, so it does not recreate icons
	/// afterwards.
	/// </summary>
	public void TapBackButton()
	{
		base.StopCoroutine("CreateItemIconList");
		this.ClearItemIcon();
	}

	/// <summary>
	/// Arrow buttons are named with an R or L suffix after "Arrow"; R moves forward and anything
	/// else moves back. The old index is passed on so StartMoveList can tell the direction.
	/// </summary>
	public void TapArrowButton(GameObject gameobject)
	{
		if (EquipScene.GetWaitBackEffect())
		{
			return;
		}
		if (this.isMoveList)
		{
			return;
		}
		if (!this.TapCheck())
		{
			return;
		}
		int nowIndex = this.NowIndex;
		string side = gameobject.name.Replace("Arrow", string.Empty);
		if (side == "R")
		{
			this.NowIndex++;
		}
		else
		{
			this.NowIndex--;
		}
		this.VariousCheck();
		if (!this.isMoveList)
		{
			this.StartMoveList(nowIndex);
		}
	}

	/// <summary>
	/// From weapon or accessory pages this jumps to the category-98 page; from dress or princess
	/// accessory pages it jumps to the first page.
	/// </summary>
	public void TapChangeCategory()
	{
		if (EquipScene.GetWaitBackEffect())
		{
			return;
		}
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			this.NowIndex = this.CheckCategoryIndex(98);
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			this.NowIndex = 0;
			break;
		}
		this.CategoryCheck();
		this.UpdateScrollBar();
		base.StartCoroutine(this.ReCreateItemList());
	}

	/// <summary>
	/// Opens the sort/filter popup as a child placed at z -350. While SortFilter exists, TapCheck
	/// rejects list input. The first time the popup opens, help page 46 is shown and the flag is
	/// set so it does not show again.
	/// </summary>
	public void TapSortButton()
	{
		if (EquipScene.GetWaitBackEffect())
		{
			return;
		}
		this.SortFilter = UnityEngine.Object.Instantiate(this.SortFilterPrefab);
		this.SortFilter.transform.parent = base.gameObject.transform;
		this.SortFilter.transform.localScale = UnityEngine.Vector3.one;
		this.SortFilter.transform.localPosition = new Vector3(0f, 0f, -350f);
		this.SortController = this.SortFilter.GetComponent<GoeSortController>();
		if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS)
		{
			this.SortController.OpenSortFilterPopUp(GoeSortController.ROOT_TYPE.DRESS, base.gameObject, "CloseSortFilter", GoeSortController.SCENE_TYPE.EQUIP_CHANGE);
		}
		else
		{
			this.SortController.OpenSortFilterPopUp(GoeSortController.ROOT_TYPE.OTHER, base.gameObject, "CloseSortFilter", GoeSortController.SCENE_TYPE.EQUIP_CHANGE);
		}
		if (GoeUserStatusManager.Instance.GetFilterSortAutoHelpFlg(0) == 0)
		{
			GoeUserStatusManager.Instance.SetFilterSortAutoHelpFlg(1, 0);
			GoePopUpManager.Instance.DrawHelp(46, null);
		}
		EquipScene.UpdateSupporterTickerAnchor();
	}

	/// <summary>
	/// The popup calls this by name when it closes; the grid is rebuilt only if the settings
	/// changed.
	/// </summary>
	private void CloseSortFilter(bool isChange)
	{
		UnityEngine.Object.DestroyObject(this.SortFilter);
		this.SortFilter = null;
		EquipScene.UpdateSupporterTickerAnchor();
		if (isChange)
		{
			base.StartCoroutine(this.ReCreateItemList());
		}
	}

	/// <summary>
	/// Writes an item id (0 for empty) into the current slot. From the EQUIP scene only the deck
	/// copy changes, and it is stored in TempDeckInfo. Otherwise the user's equipment, job and
	/// avatars are updated and the deck is saved. The method then refreshes the panels, advances
	/// the tutorial and closes the second screen.
	/// </summary>
	private void ChangeEquipSet(int ID)
	{
		if (GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP)
		{
			switch (this.ItemCategory)
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				this.SelectDeckInfo.WeaponID = ID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				this.SelectDeckInfo.AccesID = ID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				this.SelectDeckInfo.DressID = ID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				this.SelectDeckInfo.PrincessAccesID[this.PrincessAccseNo] = ID;
				// In the EQUIP scene, the special BGM is restarted only when the edited deck is
				// the active one.
				if (EquipScene.SelectDeckIndex == GoeDynamicStatusManager.Instance.SelectDeck - 1 && GoeSpecialItemBGMManager.Instance != null)
				{
					GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", false, this.SelectDeckInfo.PrincessAccesID);
				}
				break;
			}
		}
		else
		{
			switch (this.ItemCategory)
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			{
				this.SelectDeckInfo.WeaponID = ID;
				GoeUserStatusManager.Instance.ChangeWeaponItemId(ID);
				// Equipping a weapon also sets the player's job to the job linked to that weapon.
				int jobFromWeaponID = GoeUserStatusManager.Instance.GetJobFromWeaponID(ID);
				GoeUserStatusManager.Instance.SetJobID(jobFromWeaponID);
				NorvaLixManager.Instance.UpdatePlayerAvatar();
				break;
			}
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				this.SelectDeckInfo.AccesID = ID;
				GoeUserStatusManager.Instance.ChangeAcceItemId(ID);
				NorvaLixManager.Instance.UpdatePlayerAvatar();
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				this.SelectDeckInfo.DressID = ID;
				GoeUserStatusManager.Instance.SetPrincessItemId(ID);
				NorvaLixManager.Instance.UpdatePrincessAvatar();
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				this.SelectDeckInfo.PrincessAccesID[this.PrincessAccseNo] = ID;
				GoeUserStatusManager.Instance.SetPrincessAcceItemId(this.PrincessAccseNo, ID);
				NorvaLixManager.Instance.UpdatePrincessAvatar();
				if (GoeSpecialItemBGMManager.Instance != null)
				{
					GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", false, this.SelectDeckInfo.PrincessAccesID);
				}
				break;
			}
		}
		if (GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP)
		{
			GoeDynamicStatusManager.Instance.TempDeckInfo[GoeDynamicStatusManager.Instance.SelectEquipChangeDeck] = this.SelectDeckInfo;
		}
		else
		{
			GoeUserStatusManager.Instance.SetDeckInfo(this.SelectDeckInfo, GoeDynamicStatusManager.Instance.SelectDeck - 1);
		}
		if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON)
		{
			// The first time a weapon page above MaxOriginalNPCID is used, it is recorded and the
			// transmigration effect is flagged, and the status view switches to the player. The
			// panel refresh is skipped in that case.
			if (this.SelectCategory > GoeDynamicStatusManager.Instance.MaxOriginalNPCID && !GoeUserStatusManager.Instance.GetPlayerTransmigrationEffectList(this.SelectCategory))
			{
				GoeUserStatusManager.Instance.SetPlayerTransmigrationEffectList(this.SelectCategory);
				EquipScene.DrawTransEffect = true;
				if (EquipScene.Status.StatusType != GoeItemEquipStatus.STATUS_TYPE.PLAYER)
				{
					EquipScene.Status.TapPlayerButton();
				}
			}
			else
			{
				this.UpdateNowEquipItemStatus();
				EquipScene.UpdateStatus();
			}
		}
		else if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS || this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			this.UpdateNowEquipItemStatus();
			EquipScene.UpdateStatus();
		}
		else if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE)
		{
			this.UpdateNowEquipItemStatus();
			EquipScene.UpdateStatus();
		}
		if (EquipScene.TutorialController.GetisTutorial() && GoeUserStatusManager.Instance.GetTutorialsList(TutorialsType2.EquipChange) == 0)
		{
			if (EquipScene.TutorialController.GetTutorialsStep() == 2)
			{
				EquipScene.TutorialController.SetTutorialsStep(3);
			}
			else if (EquipScene.TutorialController.GetTutorialsStep() == 5)
			{
				EquipScene.TutorialController.SetTutorialsStep(6);
			}
			else if (EquipScene.TutorialController.GetTutorialsStep() == 9)
			{
				EquipScene.TutorialController.SetTutorialsStep(10);
			}
		}
		// ClickItemID is reset so a stale id cannot be equipped again. The second back button then
		// returns to the previous view.
		this.ClickItemID = -1;
		EquipScene.TapSecondBackButton();
		// Equipping a dress that passes CheckItemRankIsOver8 plays a voice line and, once per save
		// slot, shows help page 1088. The flag is stored under PlayerPrefs key dpsh plus the slot
		// number.
		if (this.ItemCategory == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS && GoeGenericFunction.Instance.CheckItemRankIsOver8(ID))
		{
			GoePrincessVoiceManager.Instance.PlayGetStar8DressVoice(1f, 1f);
			if (PlayerPrefs.GetInt("dpsh" + GoeUserStatusManager.Instance.SelectSlot.ToString(), 0) == 1)
			{
				return;
			}
			CallBack.TutorialCallBack cb = new CallBack.TutorialCallBack(this.ClosePrincessSkillTutorial);
			GoePopUpManager.Instance.DrawHelp(1088, cb);
		}
	}

	private void ClosePrincessSkillTutorial()
	{
		PlayerPrefs.SetInt("dpsh" + GoeUserStatusManager.Instance.SelectSlot.ToString(), 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Equips ClickItemID if its category matches the current slot kind. The check mark moves from
	/// the old item's icon to the new one; either icon may be absent when its row is not visible.
	/// </summary>
	public void TapEquipButton()
	{
		if (!this.ItemCategoryCheck(this.ClickItemID))
		{
			return;
		}
		GoeItemIcon goeItemIcon = null;
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.SelectDeckInfo.WeaponID];
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.SelectDeckInfo.AccesID];
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.SelectDeckInfo.DressID];
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.SelectDeckInfo.PrincessAccesID[this.PrincessAccseNo]];
			break;
		}
		if (goeItemIcon != null)
		{
			goeItemIcon.CheckIconSet(false);
		}
		goeItemIcon = (GoeItemIcon)this.ItemIconScript[this.ClickItemID];
		if (goeItemIcon != null)
		{
			goeItemIcon.CheckIconSet(true);
			goeItemIcon.EraseNew();
		}
		// Recording the id here keeps CreateIconFromIndex from drawing the new mark on it again.
		GoeUserStatusManager.Instance.SetEquipItemIDList(this.ClickItemID);
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			this.EquipWeaponID = this.ClickItemID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			this.EquipAccseID = this.ClickItemID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			this.EquipPrincessID = this.ClickItemID;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			this.EquipPrincessAccseID[this.PrincessAccseNo] = this.ClickItemID;
			break;
		}
		this.ChangeEquipSet(this.ClickItemID);
	}

	public void TapUpGradeButton()
	{
		base.StopCoroutine("CreateItemIconList");
		this.ClearItemIcon();
		EquipScene.DrawItemUpGrade(this.ClickItemID);
	}

	private void CloseDialog(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	/// <summary>
	/// Accepts only positive ids that exist in itemdatas and whose category matches the slot kind:
	/// weapon categories, 97, 98 or a princess accessory category.
	/// </summary>
	public bool ItemCategoryCheck(int id)
	{
		if (id <= 0)
		{
			return false;
		}
		if (!GoeDataTableManager.Instance.ContainsId("itemdatas", id))
		{
			return false;
		}
		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", id, "category");
		switch (this.ItemCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			if (!GoeGenericFunction.Instance.WeaponCategoryCheck(category))
			{
				return false;
			}
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			if (category != 97)
			{
				return false;
			}
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			if (category != 98)
			{
				return false;
			}
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			if (!GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category))
			{
				return false;
			}
			break;
		}
		return true;
	}

	/// <summary>
	/// List input is accepted only when no popup or confirmation dialog is open, the screen is in
	/// CHANGE mode, the main tutorial is finished, no sort popup exists and the supporter ticker is
	/// not being tapped.
	/// </summary>
	private bool TapCheck()
	{
		return !GoePopUpManager.Instance.CheckDrawPopUp() && !this.ItemConfirmationDialog.DrawItemConfirmationDialog && EquipScene.SceneType == GoeItemEquipUpgrade.SCENE_TYPE.CHANGE && GoeUserStatusManager.Instance.GetTutorialsList(TutorialsType2.FinishTutorial) != 0 && !(this.SortFilter != null) && !EquipScene.Status.SupporterEicker.GetTapTicker();
	}

	private void TapMaskScreen()
	{
		float distance = Vector3.Distance(this.TapListPos, this.Offset.transform.localPosition);
		if (Mathf.Abs(distance) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
		{
			return;
		}
		EquipScene.inputBackButtonEvent();
	}

	/// <summary>
	/// A horizontal drag longer than 100 units moves one page; a drag to the left (negative offset)
	/// goes forward. A shorter drag keeps the index, so StartMoveList only slides the list back.
	/// </summary>
	private void CheckNextMove()
	{
		int nowIndex = this.NowIndex;
		if (Mathf.Abs(this.MoveOffset) > 100f)
		{
			if (this.MoveOffset < 0f)
			{
				this.NowIndex++;
			}
			else
			{
				this.NowIndex--;
			}
		}
		this.VariousCheck();
		if (!this.isMoveList)
		{
			this.StartMoveList(nowIndex);
		}
	}

	/// <summary>
	/// Derives the slot kind from the page's category: 97 means accessory, 98 means dress, princess
	/// accessory categories mean princess accessory, and anything else means weapon. The
	/// now-equipped panel is refreshed only when the slot kind changes.
	/// </summary>
	private void CategoryCheck()
	{
		GoeItemEquipChangeParamater.ITEM_CATEGORY itemCategory = this.ItemCategory;
		this.SelectCategory = this.CheckIndexCategory(this.NowIndex);
		if (this.SelectCategory == 97)
		{
			this.ItemCategory = GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE;
		}
		else if (this.SelectCategory == 98)
		{
			this.ItemCategory = GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS;
		}
		else if (GoeGenericFunction.Instance.CheckPrinncessAccseCategory(this.SelectCategory))
		{
			this.ItemCategory = GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE;
		}
		else
		{
			this.ItemCategory = GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON;
		}
		this.UpdateCategory();
		this.UpdateTitle(this.SelectCategory);
		this.UpdateItemUpGradeAchievement(this.SelectCategory);
		if (itemCategory != this.ItemCategory)
		{
			this.UpdateNowEquipItemStatus();
		}
	}

	/// <summary>
	/// Slides the list toward the new page over 0.3 s, with range checks stopped. Moving from the
	/// last page to the first moves the same way as moving forward, and the reverse wrap moves the
	/// same way as moving back.
	/// </summary>
	private void StartMoveList(int OldIndex)
	{
		this.isMoveList = true;
		this.vMove = false;
		this.MoveOffset = 0f;
		int d = 0;
		if (this.NowIndex == 0 && OldIndex == this.MaxIndex - 1)
		{
			d = this.ListMoveVal[this.GUIType] * -1;
		}
		else if (this.NowIndex == this.MaxIndex - 1 && OldIndex == 0)
		{
			d = this.ListMoveVal[this.GUIType];
		}
		else if (OldIndex < this.NowIndex)
		{
			d = this.ListMoveVal[this.GUIType] * -1;
		}
		else if (OldIndex > this.NowIndex)
		{
			d = this.ListMoveVal[this.GUIType];
		}
		this.Range.StopCheckRange = true;
		this.Range.reMove = false;
		this.ListTween.duration = 0.3f;
		this.ListTween.from = new Vector3(this.Range.transform.localPosition.x, this.Range.transform.localPosition.y, 0f);
		this.ListTween.to = new Vector3(d, 0f, 0f);
		this.ListTween.Reset();
		this.ListTween.Play(true);
		// The wait is slightly longer than the tween, so the list has settled before isMoveList
		// clears. Icons are rebuilt only when the page actually changed.
		base.StartCoroutine(this.WaitListMove(0.31f, (this.NowIndex != OldIndex) ? true : false));
	}

	private IEnumerator WaitListMove(float time, bool reCreateIcon)
	{
		yield return new WaitForSeconds(time);
		this.isMoveList = false;
		this.UpdateScrollBar();
		if (reCreateIcon)
		{
			base.StartCoroutine(this.ReCreateItemList());
		}
		else
		{
			this.Range.StopCheckRange = false;
		}
	}

	/// <summary>
	/// Places the page marker. For example, with 5 pages and index 2, x = BackGroundSize / 4 * 2 +
	/// PagePointSize. With a single page the divisor is MaxIndex itself, which avoids dividing by
	/// zero.
	/// </summary>
	private void UpdateScrollBar()
	{
		Vector3 localPosition = this.ScrollbarFront.transform.localPosition;
		if (this.MaxIndex <= 1)
		{
			localPosition.x = this.BackGroundSize / (float)this.MaxIndex * this.NowIndex + this.PagePointSize;
		}
		else
		{
			localPosition.x = this.BackGroundSize / (float)(this.MaxIndex - 1) * this.NowIndex + this.PagePointSize;
		}
		this.ScrollbarFront.transform.localPosition = localPosition;
	}

	/// <summary>
	/// A move counts as horizontal only when |x| exceeds |y| by more than FlickCorrectionY. For
	/// example, x 10 and y 4 with a correction of 3 gives 10 &gt; 7, so the move is horizontal.
	/// </summary>
	private void MoveTypeCheck(Vector2 pos)
	{
		float absX = Mathf.Abs(pos.x);
		float absY = Mathf.Abs(pos.y);
		if (absX > absY + GoeDynamicStatusManager.Instance.FlickCorrectionY)
		{
			this.MoveType = GoeItemEquipChangeParamater.MOVETYPE.H;
		}
		else
		{
			this.MoveType = GoeItemEquipChangeParamater.MOVETYPE.V;
		}
	}

	public GoeItemEquipChangeParamater.ITEM_CATEGORY GetItemCategory()
	{
		return this.ItemCategory;
	}

	public int GetSelectCategory()
	{
		return this.SelectCategory;
	}

	public void UpdateSecondMask(bool _state)
	{
		if (_state)
		{
			GoeMaskManager.Instance.OpenMask(this.ma, 0.31f, 0.75f);
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(this.ma, 0.31f);
		}
	}

	/// <summary>
	/// Rebuilds the category data and the grid after an external change such as an upgrade, and
	/// closes the mask first.
	/// </summary>
	public void AllResetScene()
	{
		this.UpdateSecondMask(false);
		this.CreateItemList();
		this.MaxIndex = this.CategoryList.Count;
		base.StartCoroutine(this.ReCreateItemList());
	}

	/// <summary>
	/// Refreshes the four pool-exp counters, indices 0 to 3.
	/// </summary>
	public void UpdatePoolEXPGUI()
	{
		for (int i = 0; i < 4; i++)
		{
			this.poolEXPGUI[i].SetNumber(GoeUserStatusManager.Instance.GetPoolEXP(i), true);
		}
	}

	private void FinDrawTutorials()
	{
		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(this.FinSaveUserTutorial);
		GalreBexVariable.Instance.SaveUserTutorial(callBack);
	}

	private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
	{
		// The tutorial lock is lifted only when the save succeeds; any other error code leaves it
		// set.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeDynamicStatusManager.Instance.LockTutorialsType = GoeDynamicStatusManager.LOCK_TUTORIALS_TYPE.NONE;
		}
	}

	public int GetNowIndex()
	{
		return this.NowIndex;
	}

	public int GetMaxIndex()
	{
		return this.MaxIndex;
	}

	/// <summary>
	/// Returns the bucket for the current page; the result may be null when that category has no
	/// bucket.
	/// </summary>
	public List<GoeItemClass> GetItemCategoryList()
	{
		return (List<GoeItemClass>)this.ItemCategoryCount[this.SelectCategory];
	}

	public List<GoeItemClass> GetItemCategoryList(int category)
	{
		return (List<GoeItemClass>)this.ItemCategoryCount[category];
	}

	public ArrayList GetUpGradeItemList()
	{
		return this.UpGradeItemList;
	}

	public List<GoeInventoryInfo> GetSupporterIDList()
	{
		return this.SupporterIDList;
	}

	/// <summary>
	/// Unlike ClearItemIcon, this also returns the now-equipped icon to the pool and leaves the
	/// remove button and the Range flags as they are.
	/// </summary>
	public void RecyclingIcon()
	{
		this.RangeCheckController.ClearChild();
		if (this.EquipItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(this.EquipItemIcon);
		}
		for (int i = 0; i < this.ItemIconList.Count; i++)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon((GameObject)this.ItemIconList[i]);
		}
		this.ItemIconList.Clear();
	}

	/// <summary>
	/// Eases the list toward MovePos after a vertical flick, with a 0.1 s smoothing time. It stops
	/// within 0.001 units, or at once when Offset is missing or the Range has taken over the
	/// movement.
	/// </summary>
	private void Update()
	{
		if (this.vMove)
		{
			if (this.Offset != null && !this.Range.reMove)
			{
				this.Offset.transform.localPosition = Vector3.SmoothDamp(this.Offset.transform.localPosition, this.MovePos, ref this.velocity, 0.1f);
				if (Vector3.Distance(this.Offset.transform.localPosition, this.MovePos) <= 0.001f)
				{
					this.vMove = false;
				}
			}
			else
			{
				this.vMove = false;
			}
		}
	}

	/// <summary>
	/// The first move after SceneTap fixes the drag axis. A horizontal drag accumulates MoveOffset
	/// and sets the list x to it; a vertical drag adds the delta to the list y directly.
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if (this.isMoveList)
		{
			return;
		}
		if (!this.TapCheck())
		{
			return;
		}
		if (this.DownInput)
		{
			this.DownInput = false;
			this.MoveTypeCheck(pos);
		}
		if (this.MoveType == GoeItemEquipChangeParamater.MOVETYPE.H)
		{
			this.MoveOffset += pos.x;
			Vector3 localPosition = this.Offset.transform.localPosition;
			localPosition.x = this.MoveOffset;
			this.Offset.transform.localPosition = localPosition;
		}
		else if (this.MoveType == GoeItemEquipChangeParamater.MOVETYPE.V)
		{
			Vector3 offsetPosition = this.Offset.transform.localPosition;
			offsetPosition.y += pos.y;
			this.Offset.transform.localPosition = offsetPosition;
		}
	}

	/// <summary>
	/// Releasing a horizontal drag settles to a page. Releasing a vertical drag leaves the list
	/// where it is.
	/// </summary>
	private void inputTouchUpEvent(Vector2 pos)
	{
		if (this.isMoveList)
		{
			return;
		}
		if (!this.TapCheck())
		{
			return;
		}
		if (this.MoveType == GoeItemEquipChangeParamater.MOVETYPE.H)
		{
			this.CheckNextMove();
		}
		this.MoveType = GoeItemEquipChangeParamater.MOVETYPE.NONE;
	}

	private void inputTouchCancelEvent(Vector2 pos)
	{
		if (this.isMoveList)
		{
			return;
		}
		if (!this.TapCheck())
		{
			return;
		}
		if (this.MoveType == GoeItemEquipChangeParamater.MOVETYPE.H)
		{
			this.CheckNextMove();
		}
		this.MoveType = GoeItemEquipChangeParamater.MOVETYPE.NONE;
	}

	/// <summary>
	/// A horizontal flick steps one page in the opposite direction of the flick's x sign. Any other
	/// flick starts an inertial scroll to y plus the flick's y scaled by EquipListFlickRatioY.
	/// </summary>
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if (this.isMoveList)
		{
			return;
		}
		if (!this.TapCheck())
		{
			return;
		}
		if (this.MoveType == GoeItemEquipChangeParamater.MOVETYPE.NONE)
		{
			this.MoveTypeCheck(pos);
		}
		if (this.MoveType == GoeItemEquipChangeParamater.MOVETYPE.H)
		{
			int nowIndex = this.NowIndex;
			if (pos.x < 0f)
			{
				this.NowIndex++;
			}
			else
			{
				this.NowIndex--;
			}
			this.VariousCheck();
			if (!this.isMoveList)
			{
				this.StartMoveList(nowIndex);
			}
		}
		else if (this.Offset != null && !this.isMoveList)
		{
			this.vMove = true;
			this.MovePos = this.Offset.transform.localPosition;
			this.MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
		}
		this.MoveType = GoeItemEquipChangeParamater.MOVETYPE.NONE;
	}

	/// <summary>
	/// Maps the bar value to a page. For example, 0.5 with 4 pages gives 0.5 / 0.25 = 2. A value of
	/// 1.0 would give 4, which is clamped to 3. Nothing happens unless the page changes.
	/// </summary>
	private void OnHorizontalBar(UIScrollBar sb)
	{
		if (EquipScene.GetWaitBackEffect())
		{
			return;
		}
		if (this.isMoveList)
		{
			return;
		}
		if (!this.TapCheck())
		{
			return;
		}
		int nowIndex = this.NowIndex;
		float scrollValue = (this.horizontalScrollBar != null) ? this.horizontalScrollBar.scrollValue : 0f;
		this.NowIndex = (int)(scrollValue / (1f / this.MaxIndex));
		if (this.NowIndex < 0)
		{
			this.NowIndex = 0;
		}
		if (this.NowIndex >= this.MaxIndex)
		{
			this.NowIndex = this.MaxIndex - 1;
		}
		if (nowIndex != this.NowIndex)
		{
			this.VariousCheck();
			base.StartCoroutine(this.ReCreateItemList());
			this.UpdateScrollBar();
		}
	}

	/// <summary>
	/// Shows how far a category is upgraded as a percentage with one decimal place. Each item
	/// scores twice its level, plus 1 when its exp is full; the maximum per item is twice
	/// MaxUpgradeLevel plus 1.
	/// </summary>
	public void UpdateItemUpGradeAchievement(int category)
	{
		List<GoeItemClass> list = (List<GoeItemClass>)this.ItemCategoryCount[category];
		int maxLevelPoints = GoeUpGradeScene.MaxUpgradeLevel * 2;
		float achievement = 0f;
		if (list != null)
		{
			int points = 0;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null)
				{
					int fullExpPoint;
					if (list[i].itemExp >= list[i].itemMaxExp)
					{
						fullExpPoint = 1;
					}
					else
					{
						fullExpPoint = 0;
					}
					points += fullExpPoint + list[i].itemLevel * 2;
				}
			}
			// For example, with MaxUpgradeLevel 5, items scoring 11 and 4 give 15 / (2 × 11) =
			// 0.6818, which floors to 68.1%. A missing bucket shows 0%.
			achievement = points / (float)(list.Count * (maxLevelPoints + 1));
			achievement = Mathf.Floor(achievement * 1000f) / 10f;
		}
		this.UpGradeAchievement.text = achievement.ToString() + "%";
	}
}
