/*
 * Shows one material slot of the mixing screen: a pooled item icon, a title label and, for
 * COMP_UP_ITEM slots, a rate label. ReCreateItemIcon returns the previous icon to
 * GoeIconPoolManager and then starts the CreateiItemIcon coroutine. That coroutine sets the title,
 * picks a branch by type, builds the icon with capped counts and, when shown as a recipe, fills
 * CostOffPopUp with table bonuses. ItemIconObject is the one pooled icon this slot owns, and
 * RecycleItemIcon is the only place that clears it.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoeMixedItemInfo : MonoBehaviour {

	public enum StretchObjNum
	{
		Icon = 0,
		TitleRoot,
		TitleLabel,
		TitleBg,
		Bg,
		
		Max,
	}

	public enum Type
	{
		NONE = 0,
		COMP_UP_ITEM = 1,
	}
	
	public Type type = Type.NONE;
	/// <summary>
	/// True only for a COMP_UP_ITEM slot whose selected ID is negative. In that case the icon is
	/// still built for item 0 and then recycled at once.
	/// </summary>
	public bool compUpItemNone = false;

	public Transform ItemIconBase;
	public GameObject ItemIconObject;

	public UILabel kakurituValueLabel;
	public int kakurituTextID = 2008540;
	public Color CompUpItemVauleColor = new Color(1.00f,0.8745098f,0.0f,1.0f);
	[SerializeField]
	int _titleLabelTextID;
	public int titleLabelTextID {
		set {
			if (titleLabel != null) {
				_titleLabelTextID = value;
				if (GoeDataTableManager.Instance != null) {
					titleLabel.text = GoeDataTableManager.Instance.GetText(value);
				}
			}
		}
		get {
			return _titleLabelTextID;
		}
	}
	[SerializeField]
	Color _titleLabelColor = Color.white;
	/// <summary>
	/// Like titleLabelTextID, the stored color changes only when titleLabel exists.
	/// </summary>
	public Color titleLabelColor {
		set {
			if (titleLabel != null) {
				_titleLabelColor = value;
				titleLabel.color = value;
			}
		}
		get {
			return _titleLabelColor;
		}
	}

	public UILabel titleLabel;

	public BriterenScreenRotationStretch[] stretchObjList;
	public GameObject[] hideObjectList;

	/// <summary>
	/// Keeps the isRecipe argument of the last CreateiItemIcon run, which decides whether the
	/// recipe bonus section runs.
	/// </summary>
	bool isRecipeFlg = false;

	public GoeCostOffPopUp CostOffPopUp;

	/// <summary>
	/// Resets the slot so that a new instance holds no icon reference that RecycleItemIcon could
	/// hand back to the pool.
	/// </summary>
	public void Awake()
	{
		type = Type.NONE;
		compUpItemNone = false;
		ItemIconObject = null;
	}
	/// <summary>
	/// Clearing the reference after recycling stops a later call from returning the same pooled
	/// object twice.
	/// </summary>
	public void RecycleItemIcon()
	{
		if (ItemIconObject != null) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIconObject);
			ItemIconObject = null;
		}
	}

	/// <summary>
	/// The old icon is recycled even when the object is inactive, so an inactive slot ends up empty
	/// rather than stale.
	/// </summary>
	public void ReCreateItemIcon(GoeMixedCreateIconParam param,bool isRecipe)
	{
		StopCoroutine("CreateiItemIcon");
		RecycleItemIcon();

		if (gameObject.active == false) {
			//非表示状態なら生成しない
			return;
		}

		StartCoroutine(CreateiItemIcon(param,isRecipe));
	}

	
	/// <summary>
	/// The body has no yield other than yield break, so StartCoroutine runs it to the end within
	/// the call that starts it.
	/// </summary>
	public IEnumerator CreateiItemIcon(GoeMixedCreateIconParam param,bool isRecipe)
	{
		if (param == null) {
			yield break;
		}

		isRecipeFlg = isRecipe;

		type = param.type;
		// These go through the property setters, so they are ignored when titleLabel is not
		// assigned.
		titleLabelTextID = param.titleTextID;
		titleLabelColor = param.titleLabelColor;

		GoeMixedCheckClass Class = new GoeMixedCheckClass();

		if (Class != null) {

			switch(type)
			{
			case Type.NONE:
			default:
				Class.itemId = param.SelectItemID;
				// Passing false deactivates every object in hideObjectList, while COMP_UP_ITEM
				// passes true to show them.
				setHideObjectList(false);
				break;

			case Type.COMP_UP_ITEM:

				setHideObjectList(true);

				// A negative ID marks an empty slot: the rate label shows 0 and item 0 is used.
				if (param.SelectItemID < 0)
				{
					Class.itemId = 0;
					compUpItemNone = true;

					setKakurituVauleLabel(0);
				}
				else
				{
					Class.itemId = param.SelectItemID;
					compUpItemNone = false;
					
					int data_value = 0;
					// If the rate lookup reports failure, the label shows 0 and not whatever ended
					// up in data_value.
					bool rtn_cd = GoeGenericFunction.Instance.GetItemTableDataRateVaule(GoeGenericFunction.DataType.DaiseikouStone ,null ,null ,0 ,param.SelectItemID ,true ,out data_value);

					if (rtn_cd == true)
					{
						setKakurituVauleLabel(data_value);
					}
					else
					{
						setKakurituVauleLabel(0);
					}
				}
				break;
			}

			int use_num = 0;
			int have_num = 0;

			Class.itemNum = param.set_item_num;

			have_num = Class.itemNum;
			use_num = param.set_use_num;

			// The have count never exceeds the use count. For example, set_item_num 5 with
			// set_use_num 3 gives have_num 3.
			if(have_num > use_num)
			{
				have_num = use_num;
			}

			GoeInventoryInfo inventory_info = GoeUserStatusManager.Instance.GetItemInfo(Class.itemId);
			// The icon gets the new mark only when inventory info exists and itemNum is 0 or less.
			// A missing record or a positive count clears it.
			bool new_flag = true;
			if (inventory_info == null)
			{
				new_flag = false;
			}
			else if (inventory_info.itemNum > 0)
			{
				new_flag = false;
			}

			GameObject Icon = null;
			if (ItemIconBase != null)
			{
				Icon = GoeIconPoolManager.Instance.CreateItemIcon(Class.itemId ,false ,new_flag ,0 ,use_num ,have_num ,false ,ItemIconBase ,false ,false);
			}

			// The pooled icon is reset to the base's origin and unit scale, then made
			// non-interactive by turning its collider off.
			if (Icon != null) {
				Icon.transform.localPosition = Vector3.zero;
				Icon.transform.localScale = Vector3.one;
				
				GoeItemIcon Scr = Icon.GetComponent<GoeItemIcon>();
				
				if(Scr != null)
				{
					Scr.DisableMaxSprite();
					Scr.DisableZIcon();
					Scr.SetDisableUse(true);
                    Scr.SetEnableHave(false);
					Scr.bCollider.enabled = false;
				}

				ItemIconObject = Icon;

				switch(type)
				{
				case Type.NONE:
					break;
					
				case Type.COMP_UP_ITEM:
					if (compUpItemNone == true)
					{
						// The empty COMP_UP_ITEM slot gives back the icon it just made, so nothing
						// is displayed.
						RecycleItemIcon();
					}
					break;
				}
			}
		}

		// The popup is cleared on every run, so bonuses from an earlier item never carry over.
		CostOffPopUp.ErasePercent();
		if (isRecipeFlg == true){
			if (GoeDynamicStatusManager.Instance.RecipeDropUpPatch == true || GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch == true){
				int drop = 0;
				int success = 0;
				// Each bonus is read only when its patch flag is on and the table holds both the
				// row and the column. Otherwise it stays 0.
				if (GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch == true){
					GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mst_item_unions");
					if (tdata.ContainsId(param.SelectItemID) == true && tdata.ContainsKey("pro_up") == true){
						success = tdata.GetIntFromId(param.SelectItemID,"pro_up");
					}
				}
				if (GoeDynamicStatusManager.Instance.RecipeDropUpPatch == true){
					GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mixed_itemdatas");
					if (tdata.ContainsId(param.SelectItemID) == true && tdata.ContainsKey("drop_up") == true){
						drop = tdata.GetIntFromId(param.SelectItemID,"drop_up");
					}
				}
				// The popup is filled only if at least one bonus is nonzero. For example, drop 0
				// and success 10 still fills it.
				if (drop != 0 || success != 0){
					CostOffPopUp.SetRecipeEvent(drop,success,true,true);
					CostOffPopUp.SetisRecipeDraw(false);
				}
			}
		}
	}

	/// <summary>
	/// Copies position and scale settings index by index. It does nothing if either array is empty
	/// or the source is longer than the target. A 3-entry source on a 5-entry target updates the
	/// first three, and null pairs are skipped.
	/// </summary>
	public void stretchListSync (BriterenScreenRotationStretch[] stretch_obj_list)
	{
		if (stretch_obj_list == null || stretch_obj_list.Length <= 0) {
			return;
		}

		if (stretchObjList == null || stretchObjList.Length <= 0) {
			return;
		}

		if (stretch_obj_list.Length > stretchObjList.Length) {
			return;
		}

		for (int ii=0; ii<stretch_obj_list.Length; ii++) {
			BriterenScreenRotationStretch srcObj = stretch_obj_list[ii];
			BriterenScreenRotationStretch targetObj = stretchObjList[ii];
			if(srcObj == null || targetObj == null)
			{
				continue;
			}
			targetObj.positionH = srcObj.positionH;
			targetObj.positionV = srcObj.positionV;
			targetObj.scaleH = srcObj.scaleH;
			targetObj.scaleV = srcObj.scaleV;
		}
	}

	void setHideObjectList (bool sw)
	{
		if (hideObjectList == null || hideObjectList.Length <= 0) {
			return;
		}

		for (int ii=0; ii<hideObjectList.Length; ii++) {
			GameObject obj = hideObjectList [ii];
			if (obj == null) {
				continue;	
			}

			obj.SetActive(sw);
		}
	}

	/// <summary>
	/// Replaces the "%d" token in the table text with the value, so 15 turns "%d" into "15", and
	/// then applies CompUpItemVauleColor.
	/// </summary>
	void setKakurituVauleLabel (int data_value)
	{
		if (kakurituValueLabel != null) {
			string kakurituVauleStr = GoeDataTableManager.Instance.GetText(kakurituTextID);
			kakurituVauleStr = kakurituVauleStr.Replace("%d" ,data_value.ToString());
			kakurituValueLabel.text = kakurituVauleStr;
			kakurituValueLabel.color = CompUpItemVauleColor;
		}
	}

}
