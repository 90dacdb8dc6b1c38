/*
 * Displays one selected item in the mixing screen: a pooled icon, the item name, experience, a
 * power or special-parameter line, a type icon and, for category 98 items, a skill name and kick
 * count. Each public SetItemInfo overload sets the mode flags and then calls SetItemInfoBase. That
 * method creates the icon, classifies the item from its itemdatas category, and resolves its
 * inventory info. It then refreshes the name, experience, icon badges, parameters and skill
 * layout, in that order. The three classification flags must be set before any update runs,
 * because nearly every label method branches on them. setNone switches between this display and a
 * single "none" text.
 */
using UnityEngine;
using System;

public class GoeMixedSelectItem : MonoBehaviour {

    public GameObject myObject;
    public UILabel ItemName;
    public UILabel EXP;
    public UILabel ExpTitle;
    public UILabel Param;
    public UILabel PrincessParam;
    public UILabel DaiseikouParamTaitleLabel;
    public UILabel DaiseikouParamVauleLabel;
    public UISprite TypeIcon;
    public UILabel NoneLabel;
    public UILabel PrincessSkillName;
    public UILabel NeedKickCount;

    public int SelectItemID = 10000;
    public GameObject SelectItemIcon;
    public GoeItemIcon SelectItemIconScr;
    public Transform SelectItemIconBaseTrans;
    public GoeInventoryInfo SelectItemInfo;
    public bool NewFlag;
    /// <summary>
    /// Colors applied by updatePrincessParamTextColor and updateDaiseikouStoneParamTextColor. For
    /// stone-type items the Daiseikou colors replace whatever color the caller passes.
    /// </summary>
    public Color PrincessParamColor = new Color(1, 0.4f, 0, 1);
    public Color PrincessOsyareParamColor = new Color(0.97f, 0.49f, 0.6f, 1);
    public Color DaiseikouStoneUpParamColor = new Color(1, 1, 1, 1);
    public Color DaiseikouStoneDownParamTitleColor = new Color(1, 1, 1, 1);
    public Color DaiseikouStoneDownParamVauleColor = new Color(1, 1, 1, 1);
    /// <summary>
    /// Objects hidden while the "none" text is shown. setHideObjectListActive does not check
    /// entries for null, so every element must be assigned.
    /// </summary>
    public 	GameObject[]	hideObjectList;

    /// <summary>
    /// Text IDs resolved through GoeDataTableManager.GetText. subParamUpdateTextID is overwritten
    /// by the four-argument SetItemInfo overload, and the others keep their inspector values.
    /// </summary>
    public int PrincessParamNoneTextID = 4000052;
    public int DaiseikouNoneUpParamTextID = 4000052;
    public int DaiseikouParamDownTitleTextID = 2008537;
    public int DaiseikouParamDownVauleTextID = 2008538;
    public int NoneTextID = 2008519;
    public int subParamUpdateTextID = 4000052;

    public string weaponTypeIconSpriteName = "ic_mvp_member01";
    public string accseTypeIconSpriteName = "ic_mvp_hp01";

    /// <summary>
    /// When true, the item is shown at level 0. The icon gets level 0, max exp reads expball_lv0,
    /// power reads power_lv0, and the name comes from firstParamItemNameTextID instead of the item
    /// table.
    /// </summary>
    public bool     firstParamOnly = false;
    public bool     NewFlagOffForce = false;
    public int      firstParamItemNameTextID = 0;
    public Transform    upParamRoot;
    public GoeMixedCheckItemParam   goeMixedCheckItemParam;
    public bool     isDaiseikouStone = false;
    public bool     isUpGradeStone = false;
    public bool     isSearchAssistanceItem = false;
    /// <summary>
    /// Only the three-argument SetItemInfo overload writes this. The other overloads leave the
    /// previous value in place, so a preview flag carries over to later calls.
    /// </summary>
    private bool    isSlotItemPreView = false;

    public 	GameObject	ItemNameTOP;
    public 	GameObject	ParamTOP;
    public 	GameObject	EXPTOP;
    public 	GameObject	SKillNameTOP;
    public 	GameObject	KickCountTOP;

    /// <summary>
    /// Layout used by updatePricessSKill. The Normal positions apply to every item that is not
    /// category 98, and the Skill positions apply to category 98 items. The Param and EXP roots are
    /// moved to zero in the skill layout.
    /// </summary>
    Vector3 NormalItemNamePos = new Vector3( -74.0f, 33.0f, -100.0f );
    Vector3 NormalParamPos = new Vector3( 0.0f, -27.0f, 0.0f);
    Vector3 NormalEXPPos = new Vector3( 0.0f, -32.0f, 0.0f);
    Vector3 NormalItemIconPos = new Vector3( -133.0f, 0.0f, -100.0f );
    Vector3 SkillItemNamePos = new Vector3( -74.0f, 57.0f, -100.0f );
    Vector3 SkillItemIconPos = new Vector3( -133.0f, -4.0f, -100.0f );

    /// <summary>
    /// Hides the object and forgets any icon reference without returning it to the pool.
    /// setNone(false) then calls SetActive(true) on myObject and shows the hide list, so the object
    /// ends Awake active.
    /// </summary>
    void Awake()
    {
        myObject = this.gameObject;
        if (myObject != null) {
            myObject.SetActive(false);
        }
        SelectItemIcon = null;
        SelectItemIconScr = null;
        setNone(false);

        firstParamOnly          = false;
		NewFlagOffForce         = false;
        firstParamItemNameTextID = 0;
        isDaiseikouStone        = false;
        isUpGradeStone          = false;
        isSearchAssistanceItem  = false;
    }

    /// <summary>
    /// Returns the current icon to GoeIconPoolManager. If the pool manager is absent, the reference
    /// is kept, and the next CreateItemIcon overwrites it.
    /// </summary>
    public void RecyclingIcon()
    {
        if (SelectItemIcon != null && GoeIconPoolManager.Instance != null)
        {
            GoeIconPoolManager.Instance.RecycleItemIcon(SelectItemIcon);
            SelectItemIcon = null;
        }
    }

	/// <summary>
	/// Resets the first-param and new-flag modes. isSlotItemPreView and firstParamItemNameTextID
	/// are left at their previous values.
	/// </summary>
	public	void	SetItemInfo(int itemid)
    {
		firstParamOnly          = false;
		NewFlagOffForce         = false;

        SetItemInfoBase(itemid);
    }

    /// <summary>
    /// new_flag_off forces the icon's new badge off. _isSlotItemPreView replaces the inventory info
    /// with a fresh level-0 record and hides the max sprite.
    /// </summary>
    public void SetItemInfo(int itemid, bool new_flag_off, bool _isSlotItemPreView)
    {
        firstParamOnly  = false;
        NewFlagOffForce= new_flag_off;

        isSlotItemPreView = _isSlotItemPreView;

        SetItemInfoBase(itemid);
    }

    /// <summary>
    /// textid is used as the displayed name only while first_param_only is true.
    /// sub_param_update_textid is handed to the princess dress parameter when that branch runs.
    /// </summary>
    public void SetItemInfo(bool first_param_only, int textid, int itemid, int sub_param_update_textid)
    {
        firstParamOnly              = first_param_only;
		NewFlagOffForce             = false;
        firstParamItemNameTextID    = textid;
        subParamUpdateTextID        = sub_param_update_textid;

        SetItemInfoBase(itemid);
    }

    private void SetItemInfoBase(int itemid){
        // A negative ID returns before anything is activated or overwritten. Zero passes through
        // and is handled as "no item": the name is skipped and the category lookups are skipped.
        if (itemid < 0) {
			return;
		}

        if (myObject != null) {
            myObject.SetActive(true);
        }
        SelectItemID = itemid;

        // The icon must exist before updateItemIcon runs, because the icon component that receives
        // the Init call comes from this step.
        CreateItemIcon(itemid, SelectItemIconBaseTrans, out SelectItemIcon, out SelectItemIconScr);

        // 大精錬石か？
        setDaiseikouStone();

        // Each classifier re-reads the item's category. More than one flag can be true at once,
        // and updateDaiseikouStoneParamText then checks upgrade first, search-assist second, and
        // the success-up stone last.
        setUpGradeStone();

        setSearchAssistanceItem();
        
        SelectItemInfo = GoeUserStatusManager.Instance.GetItemInfo(itemid);
        // After this line SelectItemInfo is never null, because the check method returns a freshly
        // constructed record whenever there is no inventory entry or preview mode is on.
        SelectItemInfo = getSelectItemInfoInventoryCheck(itemid, SelectItemInfo);

        updateItemName(itemid);

        updateNowExpAndMaxExp(SelectItemInfo);
        
        NewFlag = updateItemIcon(SelectItemInfo, itemid, SelectItemIconScr);

        updateParam(itemid, SelectItemInfo);

        updatePricessSKill( itemid, SelectItemInfo );

    }

    /// <summary>
    /// Recycles the previous icon first so the pool gets it back before a new one is drawn. The
    /// transform is then reset so the icon sits exactly on icon_base, and use is disabled so the
    /// icon cannot be tapped here.
    /// </summary>
    private void CreateItemIcon(int itemid, Transform icon_base, out GameObject item_icon, out GoeItemIcon icon_scr)
    {
        RecyclingIcon();

        item_icon = null;
        icon_scr = null; 

        item_icon = GoeIconPoolManager.Instance.CreateItemIcon(itemid, false, false, 0, -1, -1, false, icon_base);
        if (item_icon != null) {
            item_icon.transform.localPosition = Vector3.zero;
            item_icon.transform.localRotation = Quaternion.identity;
            item_icon.transform.localScale = Vector3.one;
            icon_scr = item_icon.GetComponent<GoeItemIcon>();
            if (icon_scr != null) {
                icon_scr.SetDisableUse(true);
            }
        }
    }

    // 大精錬石か？
    private void setDaiseikouStone()
    {
        isDaiseikouStone = false;

        if (SelectItemID > 0) {
            int item_category = 0;
            item_category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category");

            if (GoeGenericFunction.Instance.MixedSucssesUpItemCategoryCheck(item_category)) {
                    isDaiseikouStone = true;
            }
        }

    }

    /// <summary>
    /// Same pattern as setDaiseikouStone, but it tests the category with UpgradeCategoryCheck.
    /// </summary>
    private void setUpGradeStone()
    {
        isUpGradeStone = false;

        if (SelectItemID > 0) {
            int item_category = 0;
            item_category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category");

            if (GoeGenericFunction.Instance.UpgradeCategoryCheck(item_category)) {
                    isUpGradeStone = true;
            }
        }
    }

    /// <summary>
    /// Same pattern again, but it tests the category with SupporterSearchCategoryCheck.
    /// </summary>
    private void setSearchAssistanceItem()
    {
        isSearchAssistanceItem = false;

        if (SelectItemID > 0) {
            int item_category = 0;
            item_category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category");

            if (GoeGenericFunction.Instance.SupporterSearchCategoryCheck(item_category)) {
                isSearchAssistanceItem = true;
            }
        }
    }

    /// <summary>
    /// Configures the icon's badges and returns the new flag stored in NewFlag. The null check uses
    /// the SelectItemIconScr field, while the calls go to scr; SetItemInfoBase passes that same
    /// field. NewFlagOffForce always yields false. Otherwise the flag is true only when
    /// select_item_info is null and firstParamOnly is off.
    /// </summary>
    private bool updateItemIcon(GoeInventoryInfo select_item_info, int itemid, GoeItemIcon scr)
    {
        int item_level = 0;
        if (select_item_info != null) {
            item_level = select_item_info.itemLevel;
        }
        int setItemID = itemid;

        // Non-positive IDs reach Init as 0.
        if (itemid <= 0) {
            setItemID = 0;
        }

        bool newFlag = false;
        if (SelectItemIconScr != null) {
            if (NewFlagOffForce) {
                newFlag = false;
            } else if (select_item_info == null && !firstParamOnly) {
                newFlag = true;			    
            }

            if (!firstParamOnly) {
                scr.Init(setItemID, false, newFlag, item_level, -1, -1, false);
            } else {
                scr.Init(setItemID, false, newFlag, 0, -1, -1, false);// 必ず+0
            }

            // Preview mode and firstParamOnly both hide the max sprite. firstParamOnly also hides
            // SubIcon, since a level-0 display has no sub state to show.
            if ( isSlotItemPreView )
            {
                scr.DisableMaxSprite();
            }

            // 合成可能表示 Off
            scr.changeComit(false);
            if (firstParamOnly) {
                scr.DisableMaxSprite();							

                if (scr.SubIcon != null) {
                    scr.SubIcon.enabled = false;
                }
            }
            // Zアイコン
            scr.DisableZIcon();
            scr.SetDisableUse(true);
            scr.SetEnableHave(false);
        }

        return newFlag;
    }

    /// <summary>
    /// A new instance is never null, so the inner checks always pass. A missing entry or preview
    /// mode each yield GoeInventoryInfo(itemid, 0, 0, 0, 0, 0); otherwise the stored record is
    /// returned unchanged.
    /// </summary>
    private GoeInventoryInfo getSelectItemInfoInventoryCheck(int itemid, GoeInventoryInfo select_item_info)
    {
        if (select_item_info == null) {			
            GoeInventoryInfo new_item_info = new GoeInventoryInfo(itemid, 0, 0, 0, 0, 0);
            if (new_item_info != null) {
                return new_item_info;
            }
        }

        if (isSlotItemPreView)
        {
            GoeInventoryInfo new_item_info = new GoeInventoryInfo( itemid, 0, 0, 0, 0, 0 );
            if (new_item_info != null)
            {
                return new_item_info;
            }
        }

        return select_item_info;
    }

    /// <summary>
    /// The name comes from the item's "text" column, or from firstParamItemNameTextID in
    /// first-param mode. A blank result returns early, so the label keeps whatever it showed
    /// before.
    /// </summary>
    private void updateItemName(int itemId){
        string item_name = string.Empty;

        if (!firstParamOnly) {
            if (itemId > 0){
                item_name = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "text"));
            }
        } else if (firstParamItemNameTextID > 0) {
            item_name = GoeDataTableManager.Instance.GetText(firstParamItemNameTextID);
        }

        if (string.IsNullOrEmpty(item_name)) {
            return;
        }
        if (ItemName == null) {
            return;
        }

        ItemName.text = item_name;
    }

    private void updateNowExpAndMaxExp(GoeInventoryInfo select_item_info)
    {
        // Stone-type items hide both EXP labels and skip the rest of the method, so EXP.text keeps
        // its old value while hidden.
        if( !isDaiseikouStone && !isUpGradeStone && !isSearchAssistanceItem) {
            if (EXP != null) {
                EXP.enabled = true;
            }
            if (ExpTitle != null) {
                ExpTitle.enabled = true;
            }
        } else {
            if (EXP != null) {
                EXP.enabled = false;
            }
            if (ExpTitle != null) {
                ExpTitle.enabled = false;
            }
            return;
        }

        int nowExp = 0;
        int maxExp = 0;

        GoeTableData item_table = GoeDataTableManager.Instance.GetTableData("itemdatas");

        if (!firstParamOnly) {
            if (select_item_info != null) {
                nowExp = select_item_info.itemExp;
            }

            if (SelectItemID > 0 && select_item_info != null) {
                // The column name is built from the level. For example, level 3 reads
                // "expball_lv3". If the column is missing, maxExp stays 0.
                string label = "expball_lv" + select_item_info.itemLevel.ToString();
                if (item_table.ContainsKey(label)) {
                    maxExp = item_table.GetIntFromId(SelectItemID, label);
                }
            }
        } else {
            if (SelectItemID > 0) {
                string label = "expball_lv0";
                if (item_table.ContainsKey(label)) {
                    maxExp = item_table.GetIntFromId(SelectItemID, label);
                }
            }
        }
        if (EXP != null) {
            // The text is rendered as "now/max". For example, itemExp 120 with an expball_lv3
            // value of 500 shows "120/500".
            EXP.text =  nowExp.ToString() + "/" + maxExp.ToString();
        }
    }

    /// <summary>
    /// Clears every parameter label, then fills one of three cases. The first case is ordinary
    /// items, which get "+power". The second is category 98 and princess accessory items that count
    /// as equipment, which get either the dress panel or a formatted princess text. The remaining
    /// case is left empty. Stone-type items skip all three and keep the texts set by the reset
    /// calls. The type icon is updated last in every case.
    /// </summary>
    private void updateParam(int itemid, GoeInventoryInfo select_item_info)
    {
        // 必要情報の取得 //

        int item_category = 0;

        GoeTableData item_table = GoeDataTableManager.Instance.GetTableData("itemdatas");

        if (SelectItemID > 0) item_category = item_table.GetIntFromId(SelectItemID, "category");

        bool item_equip = false;

        GoeItemEquipChangeParamater.ITEM_CATEGORY item_e_category = GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON;
        item_equip = GoeUserStatusManager.Instance.GetEquipItemCategory(itemid, out item_e_category);

        // The reset helpers check the stone flags themselves. For stone-type items, these calls
        // already write the stone texts and colors, so they cannot be skipped.
        updateParamText(string.Empty);
        updatePrincessParamText(string.Empty);
        updateDaiseikouStoneParamText();

        updatePrincessParamTextColor(PrincessOsyareParamColor);
        updateDaiseikouStoneParamTextColor();

        // クリア
        if (goeMixedCheckItemParam != null) {
            goeMixedCheckItemParam.SetActive(false);
        }

        // 大精錬石 or 強化石
        if (!isDaiseikouStone && !isUpGradeStone && !isSearchAssistanceItem) {
    
            // For an ordinary item at level 2, this reads column "power_lv2" and shows "+<value>".
            // A missing column shows "+0". With null info and firstParamOnly off, the label stays
            // "power_lv", which is then looked up as-is.
            if ( item_category != 98 && !GoeGenericFunction.Instance.CheckPrinncessAccseCategory(item_category)) {
                int param = 0;
                string label = "power_lv";
                if (!firstParamOnly) {
                    if (select_item_info != null) {
                        label += select_item_info.itemLevel.ToString();
                    }
                } else {
                    label += "0";
                }

                if (SelectItemID > 0 && item_table.ContainsKey(label)) {
                    param = item_table.GetIntFromId(SelectItemID, label);
                }

                updateParamText("+" + param.ToString());
                updatePrincessParamText(string.Empty);
            } else if (item_equip) {
                int Param           = 0;
                string label        = "power_lv";
                int uniqueItemLevel = 0;

                if (!firstParamOnly) {
                    if (select_item_info != null) {
                        // String concatenation with the int level. For example, level 5 produces
                        // "power_lv5".
                        label           += select_item_info.itemLevel;
                        uniqueItemLevel = select_item_info.itemLevel;
                    }
                }
                else {
                    label           += "0";
                    uniqueItemLevel = 0;
                }

                // Princess equipment delegates its whole display to goeMixedCheckItemParam. In
                // first-param mode, it also passes the substitute text ID.
                if (item_e_category == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS) {
                    GoeMixedSetDressParam param = new GoeMixedSetDressParam();
                    if (param != null) {
                        param.id    = itemid;
                        param.lv    = uniqueItemLevel;

                        if (firstParamOnly) {
                            param.sub_param_text_update             = true;
                            param.sub_param_text_update_textid      = subParamUpdateTextID;
                        }

                        if (goeMixedCheckItemParam != null) {
                            goeMixedCheckItemParam.SetDressParamater(param);
                        }
                    }
                } else {
                    updatePrincessParamTextColor( PrincessOsyareParamColor );

                    if (SelectItemID > 0 && item_table.ContainsKey(label)) {
                        Param = item_table.GetIntFromId(SelectItemID, label);
                    }

                    // A positive power replaces "%d" in the item's param_text. For example, with
                    // power 12, "ATK+%d" becomes "ATK+12". If the item or column is missing from
                    // mst_princess_datas, the label stays empty from the reset. Zero or negative
                    // power shows the PrincessParamNoneTextID text.
                    if (Param > 0) {
                        GoeTableData param_text_table = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");

                        if (param_text_table.ContainsId(itemid)) {
                            string label_name = "param_text";
                            if (param_text_table.ContainsKey(label_name)) {
                                string param_text = GoeDataTableManager.Instance.GetText(param_text_table.GetIntFromId(itemid, label_name));
                                param_text = param_text.Replace("%d", Param.ToString());
                                updatePrincessParamText(param_text);
                            }
                        }
                    } else {
                        updatePrincessParamText(GoeDataTableManager.Instance.GetText(PrincessParamNoneTextID));
                    }
                }
            }
            else {
                updateParamText( string.Empty );
            }
        }

        updateTypeIcon(item_equip, item_e_category);
    }

    /// <summary>
    /// Category 98 switches to the skill layout, and all other items use the normal layout. The
    /// category is only read when both the ID and the column exist, so unknown IDs fall into the
    /// normal layout. The TOP objects and SelectItemIconBaseTrans are used without null checks and
    /// must be assigned.
    /// </summary>
    private void updatePricessSKill( int itemid, GoeInventoryInfo select_item_info )
    {
        GoeTableData item_table = GoeDataTableManager.Instance.GetTableData("itemdatas");

        int item_category = 0;
        string label = "category";

        if (item_table.ContainsId(itemid) && item_table.ContainsKey(label)) {
            item_category = item_table.GetIntFromId(itemid, label);
        }

        if ( item_category == 98 )
        {
            SKillNameTOP.SetActive( true );
            KickCountTOP.SetActive( true );
            ItemNameTOP.transform.localPosition     = SkillItemNamePos;
            ParamTOP.transform.localPosition        = Vector3.zero;
            EXPTOP.transform.localPosition          = Vector3.zero;
            SelectItemIconBaseTrans.localPosition   = SkillItemIconPos;

            // レベル8以降にスキル設定をする
            if( GoeGenericFunction.Instance.CheckItemRankIsOver8( itemid ) )
            {
                if (PrincessSkillName != null) {
                    PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName( itemid );
                }

                // 蹴り回数
                if( NeedKickCount != null ) {
                    int kick = 0;

                    if ( firstParamOnly ) {
                        kick = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount( itemid, 0 );
                    } else {
                        kick = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount( itemid, select_item_info.itemLevel );
                    }

                    // The count is substituted into "%d" of the text template. For example, a kick
                    // count of 4 fills in as "4".
                    NeedKickCount.text = GoeDataTableManager.Instance.GetText( 4000260 ).Replace("%d", kick.ToString() );
                }
            }
            else
            {
                PrincessSkillName.text = GoeDataTableManager.Instance.GetText( 4000255 );
                NeedKickCount.text = GoeDataTableManager.Instance.GetText( 4000052 );
            }
        }
        else
        {
            SKillNameTOP.SetActive( false );
            KickCountTOP.SetActive( false );
            ItemNameTOP.transform.localPosition     = NormalItemNamePos;
            ParamTOP.transform.localPosition        = NormalParamPos;
            EXPTOP.transform.localPosition          = NormalEXPPos;
            SelectItemIconBaseTrans.localPosition   = NormalItemIconPos;
        }
    }

    /// <summary>
    /// Stone-type items hide the main parameter label entirely, whatever text is passed.
    /// </summary>
    private void updateParamText(string param_text)
    {
        if (Param != null) {
            if (!isDaiseikouStone && !isUpGradeStone && !isSearchAssistanceItem) {
                Param.enabled = true;
                Param.text = param_text;
            } else {
                Param.enabled = false;
            }
        }
    }

    /// <summary>
    /// For stone-type items, the argument is ignored, and the label always shows the
    /// DaiseikouNoneUpParamTextID text.
    /// </summary>
    private void updatePrincessParamText(string param_text)
    {
        if (PrincessParam != null) {
            if (!isDaiseikouStone && !isUpGradeStone && !isSearchAssistanceItem) {
                PrincessParam.enabled = true;
                PrincessParam.text = param_text;
            } else {
                PrincessParam.enabled = true;
                PrincessParam.text = GoeDataTableManager.Instance.GetText(DaiseikouNoneUpParamTextID);
            }
        }
    }

    /// <summary>
    /// Both labels must be assigned, or nothing happens. Non-stone items hide both labels. Upgrade
    /// stones show "+refining_value" with a unit text. Search-assist items show only the
    /// parameter-type title, and only when the ID exists in mst_search_items. The remaining stone
    /// case shows a title and a rate substituted into "%d".
    /// </summary>
    private void updateDaiseikouStoneParamText()
    {
        if (DaiseikouParamTaitleLabel == null || DaiseikouParamVauleLabel == null) {
            return;
        }

        GoeTableData item_table = GoeDataTableManager.Instance.GetTableData("itemdatas");

        if (!isDaiseikouStone && !isUpGradeStone && !isSearchAssistanceItem) {

            DaiseikouParamTaitleLabel.enabled   = false;
            DaiseikouParamVauleLabel.enabled    = false;

        } else if (isUpGradeStone) {

            DaiseikouParamTaitleLabel.enabled = true;
            DaiseikouParamTaitleLabel.text = GoeDataTableManager.Instance.GetText(2017013);

            DaiseikouParamVauleLabel.enabled = true;

            int ret = item_table.GetIntFromId(SelectItemID, "refining_value");
            DaiseikouParamVauleLabel.text = "+" + ret.ToString() + GoeDataTableManager.Instance.GetText(2017016);

        } else if (isSearchAssistanceItem) {

            DaiseikouParamTaitleLabel.enabled   = false;

            GoeTableData search = GoeDataTableManager.Instance.GetTableData( "mst_search_items" );
            if ( search.ContainsId( SelectItemID ) ) {
                DaiseikouParamTaitleLabel.enabled   = true;
                DaiseikouParamTaitleLabel.text      = GoeGenericFunction.Instance.GetParamaterTypeText( search, SelectItemID );
            }

            DaiseikouParamVauleLabel.enabled    = false;
        } else {
            DaiseikouParamTaitleLabel.enabled = true;
            DaiseikouParamTaitleLabel.text = GoeDataTableManager.Instance.GetText(DaiseikouParamDownTitleTextID);

            DaiseikouParamVauleLabel.enabled = true;
            string text = GoeDataTableManager.Instance.GetText(DaiseikouParamDownVauleTextID);

            int rate = 0;
            // The rate comes back through the out parameter. If the lookup leaves it unset, rate
            // stays at 0.
            GoeGenericFunction.Instance.GetItemTableDataRateVaule(GoeGenericFunction.DataType.DaiseikouStone, null, item_table, SelectItemID, 0, true, out rate);

            text = text.Replace("%d", rate.ToString());

            DaiseikouParamVauleLabel.text = text;
        }
    }

    /// <summary>
    /// Non-stone items use the caller's color. Stone-type items always use
    /// DaiseikouStoneUpParamColor.
    /// </summary>
    private void updatePrincessParamTextColor(Color color)
    {
        if (PrincessParam != null) {
            if (!isDaiseikouStone && !isUpGradeStone && !isSearchAssistanceItem) {
                PrincessParam.color = color;
            } else {
                PrincessParam.color = DaiseikouStoneUpParamColor;
            }
        }
    }

    /// <summary>
    /// Only stone-type items change these colors. For other items the labels keep their previous
    /// colors, but they are hidden by updateDaiseikouStoneParamText anyway.
    /// </summary>
    private void updateDaiseikouStoneParamTextColor()
    {
        if (isDaiseikouStone || isUpGradeStone || isSearchAssistanceItem) {

            if (DaiseikouParamTaitleLabel != null) {
                DaiseikouParamTaitleLabel.color = DaiseikouStoneDownParamTitleColor;
            }
            if (DaiseikouParamVauleLabel != null) {
                DaiseikouParamVauleLabel.color = DaiseikouStoneDownParamVauleColor;
            }

        }
    }

    /// <summary>
    /// Items that are not equipment hide the icon only when they are stone-type; any other
    /// non-equipment item leaves the icon in its previous state. Weapons and accessories get their
    /// configured sprite, and both princess categories hide it.
    /// </summary>
    private void updateTypeIcon(bool equip_item_active, GoeItemEquipChangeParamater.ITEM_CATEGORY category)
    {
        if (TypeIcon == null) {
            return;
        }

        if (!equip_item_active) {
            if (isDaiseikouStone || isUpGradeStone || isSearchAssistanceItem) {
                TypeIcon.enabled = false;
            }
            return;
        }

        switch (category) {
        case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
            TypeIcon.spriteName = weaponTypeIconSpriteName; // Weapon
            TypeIcon.enabled = true;
            break;
        case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
            TypeIcon.spriteName = accseTypeIconSpriteName; // Accse
            TypeIcon.enabled = true;
            break;
        case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
            TypeIcon.enabled = false;
            break;
        case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
            TypeIcon.enabled = false;
            break;
        }
    }

    #region None 表示

    /// <summary>
    /// Always activates myObject first. false restores the real display: it clears the none label,
    /// shows the hide list and activates the check panel. true shows the NoneTextID text and hides
    /// both. Because isNone is constant true, the second branch runs exactly when sw is true.
    /// </summary>
    public	void	setNone(bool sw){
        bool isNone = true;
        if (myObject != null) {
            myObject.SetActive(true);
        }
        bool isNoneOn = sw;
        if( !isNoneOn ){
            // 本来の表示
            setNoneLabelText( string.Empty );
            setHideObjectListActive( true );
            if ( goeMixedCheckItemParam != null ) {
                goeMixedCheckItemParam.SetActive(true);
            }
        } else if( isNoneOn == isNone ){
            // None 表示
            setNoneLabelText( NoneTextID );
            setHideObjectListActive( false );
            if ( goeMixedCheckItemParam != null ) {
                goeMixedCheckItemParam.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resolves the text ID and forwards it to the string overload.
    /// </summary>
    public void setNoneLabelText(int textid)
    {
        setNoneLabelText(GoeDataTableManager.Instance.GetText(textid));
    }

    /// <summary>
    /// A missing NoneLabel makes both overloads do nothing.
    /// </summary>
    public void setNoneLabelText(string none)
    {
        if (NoneLabel != null) {
            NoneLabel.text = none;
        }
    }

    public	void	setHideObjectListActive(bool sw){
        if ( hideObjectList == null ) {
            return;
        }

        for ( int i = 0; i < hideObjectList.Length; ++i ) {
            hideObjectList[ i ].SetActive( sw );
        }
    }
    #endregion
}
