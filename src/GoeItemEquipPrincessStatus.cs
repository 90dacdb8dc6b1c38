/*
 * Fills one princess equipment slot panel (the dress or one of two accessories) with the item's
 * name, experience, icon, stat text and, for a dress, its skill. UpdatePrincessInfo reads the item
 * from the selected deck and inventory, while UpdatePrincessInfoOther reads it from a
 * UserStatusData record. Both follow the same order: pick the slot's item id, then set the name,
 * experience, icon, parameters and skill. The ItemIcon field keeps one pooled icon across calls so
 * later updates reuse it. RecyclingIcon hands that icon back to the pool and clears the field, so
 * the next filled update builds a new one.
 */
using UnityEngine;

public class GoeItemEquipPrincessStatus : MonoBehaviour
{
    /// <summary>
    /// Chooses which slot the panel shows: DRESS reads the dress id or chara_princess, ACCSE_1
    /// reads accessory index 0 or chara_princess_accse_1, and ACCSE_2 reaches the final else
    /// branches and reads index 1 or chara_princess_accse_2.
    /// </summary>
    public enum PRINCESS_TYPE
    {
        DRESS,
        ACCSE_1,
        ACCSE_2,
    };
    public PRINCESS_TYPE    PrincessType = PRINCESS_TYPE.DRESS;
    /// <summary>
    /// Read only by UpdatePrincessInfo, and only when the next scene is EQUIP, to take the equip
    /// scene's selected deck.
    /// </summary>
    public GoeItemEquipStatus      Parent = null;

    /// <summary>
    /// Pooled icon under IconBase; it is null until the first update with an item, and an emptied
    /// slot only erases it, so it stays for reuse.
    /// </summary>
    private GameObject                  ItemIcon = null;
    public UILabel Name;
    public UILabel Param;
    public UILabel Exp;
    public UISprite NonAccseIcon;
    public UISprite SkillIconImage;
    public UILabel SkillName;
    public UILabel NeedKickCountLabel;
    public GoePrincessParam PrincessParam;
    public GameObject IconBase = null;
    /// <summary>
    /// Overwritten at the start of every UpdatePrincessInfo call, so any value set beforehand is
    /// discarded.
    /// </summary>
    public GoeDeckInfo SelectDeckInfo = null;

    /// <summary>
    /// isIconScale picks whether the shown icon gets its max tween enabled or disabled; the deck
    /// comes from the equip scene when EQUIP is next, otherwise from deck SelectDeck - 1, as
    /// SelectDeck counts from 1.
    /// </summary>
    public void UpdatePrincessInfo( bool isIconScale )
    {
        // 選択DECKの姫情報を取得
        if ( GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP )
            SelectDeckInfo = Parent.EquipScene.SelectDeckInfo;
        else
            SelectDeckInfo = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck - 1);
        // The itemdatas table supplies the name text id, the experience cap per level and the
        // accessory power per level.
        GoeTableData    sTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
        int             itemId = 0;
        GoeInventoryInfo    info = null;

        // tId and itemId always hold the same id; a value above 0 marks a filled slot, and 0 or
        // less takes the empty-slot branches.
        int tId = 0;
        if (PrincessType == PRINCESS_TYPE.DRESS)
        {
            tId = SelectDeckInfo.DressID;
            itemId = SelectDeckInfo.DressID;
            info = GoeUserStatusManager.Instance.GetItemInfo(SelectDeckInfo.DressID);
        }
        else if (PrincessType == PRINCESS_TYPE.ACCSE_1)
        {
            // The first accessory lives at index 0 of PrincessAccesID and the second at index 1.
            tId = SelectDeckInfo.PrincessAccesID[0];
            itemId = SelectDeckInfo.PrincessAccesID[0];
            info = GoeUserStatusManager.Instance.GetItemInfo(SelectDeckInfo.PrincessAccesID[0]);
        }
        else
        {
            tId = SelectDeckInfo.PrincessAccesID[1];
            itemId = SelectDeckInfo.PrincessAccesID[1];
            info = GoeUserStatusManager.Instance.GetItemInfo(SelectDeckInfo.PrincessAccesID[1]);
        }

        // 名前
        if ( tId > 0 )
            Name.text = GoeDataTableManager.Instance.GetText(sTable.GetIntFromId(itemId, "text"));
        else
            Name.text = GoeDataTableManager.Instance.GetText(4000052);

        // 使ってない時や初めから持ってきてない時を考えてまた分岐
        if (Exp != null)
        {
            // The cap column is built from the item level, e.g. level 3 reads "expball_lv3"; with
            // 120 exp and a cap of 300 the label reads "120/300".
            if (tId > 0)
            {
                int max = sTable.GetIntFromId(itemId, "expball_lv" + info.itemLevel.ToString());
                Exp.text = info.itemExp.ToString() + "/" + max.ToString();
            }
            else
                Exp.text = "-";
        }

        if (tId > 0)
        {
            GoeItemIcon icon = null;


            // The first filled update takes an icon from the pool, parented to IconBase; later
            // ones wipe the same icon and re-initialise it with the new id and level.
            if (ItemIcon == null)
            {
                ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(tId, false, false, info.itemLevel, -1, -1, false, IconBase.transform );
                // 親に追加するとスケールが変わるので
                ItemIcon.transform.localScale = Vector3.one;
                // Centres the icon on IconBase after the scale reset above.
                ItemIcon.transform.localPosition = Vector3.zero;
                icon = ItemIcon.GetComponent<GoeItemIcon>();
                if (icon != null)
                {
                    icon.changeComit(false);
                }
            }
            else
            {
                icon = ItemIcon.GetComponent<GoeItemIcon>();
                if (icon != null)
                {
                    icon.AllErase();
                    icon.Init(tId, false, false, info.itemLevel, -1, -1, false);
                    icon.changeComit(false);
                }
            }
            // NonAccseIcon is the empty-slot placeholder; it is hidden while an item icon shows
            // and turned back on in the empty branch.
            NonAccseIcon.enabled = false;
            
            // This call is reached in both branches above, so the tween setting is reapplied on
            // every filled update.
            if (isIconScale)
                icon.EnabledMaxTween();
            else
                icon.DisabledMaxTween();
            
        }
        else
        {
            // 中身消しちゃう
            if (ItemIcon != null)
            {
                // The icon object is erased rather than recycled, so a later filled update can
                // reinitialise it without a new pool request.
                GoeItemIcon icon = ItemIcon.GetComponent<GoeItemIcon>();
                if ( icon != null )
                    icon.AllErase();
            }

            NonAccseIcon.enabled = true;
        }
        // パラメータ
        if (PrincessType == PRINCESS_TYPE.DRESS)
        {
            // The dress shows no text in Param; its stats go to PrincessParam's main and sub icons
            // and labels through SetDressParamater with the dress id and level.
            if ( Param != null )
                Param.text = string.Empty;
            GoeGenericFunction.Instance.SetDressParamater(SelectDeckInfo.DressID, info.itemLevel, PrincessParam.MainIcon, PrincessParam.SubIcon, PrincessParam.MainLabel, PrincessParam.SubLabel );
        }
        else
        {
            if (tId > 0)
            {
                // Power comes from the level column, e.g. level 2 reads "power_lv2"; a value of 15
                // replaces "%d" in the item's param_text from mst_princess_datas, while 0 or less
                // falls back to text 4000052, the same text used for an empty name.
                int param = sTable.GetIntFromId(itemId, "power_lv" + info.itemLevel);
                if (param > 0)
                {
                    string param_text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", tId, "param_text"));
                    param_text = param_text.Replace("%d", param.ToString());
                    Param.text = param_text;
                }
                else
                    Param.text = GoeDataTableManager.Instance.GetText(4000052);
            }
            else
                Param.text = GoeDataTableManager.Instance.GetText(4000052);
        }

        // 姫の時のみ
        if (PrincessType == PRINCESS_TYPE.DRESS)
        {
            // レア度が8以上なら姫ウェポンを装備したら姫スキルを表示
            if (GoeGenericFunction.Instance.CheckItemRankIsOver8(tId))
            {
                // Each skill widget is optional, so each is null-checked and the rest are still
                // updated when one is missing.
                if (SkillIconImage != null)
                {// スキルの画像を更新
                    // Re-enabled here because ClearPrincessSkill disables it for a lower-rank
                    // dress.
                    SkillIconImage.enabled = true;
                    GoeGenericFunction.Instance.SetPrincessSkillIconImage(SkillIconImage, tId);
                }

                if (SkillName != null)
                {// スキル名を更新
                    SkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(tId);
                }

                if (NeedKickCountLabel != null)
                {// スキルの必要回数
                    int count = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(tId, info.itemLevel);
                    // Text 4000260 is a template whose "%d" takes the kick count worked out from
                    // the dress id and level.
                    NeedKickCountLabel.text = GoeDataTableManager.Instance.GetText(4000260).Replace("%d", count.ToString());
                }
            }
            else
            {// A lower-rank dress has no skill, so the previous dress's skill is cleared.
                ClearPrincessSkill();
            }
        }
    }

    /// <summary>
    /// Builds the same layout from a UserStatusData record without touching SelectDeckInfo or
    /// Parent, and with no tween choice; both icon paths disable the max sprite and Z icon.
    /// </summary>
    public void UpdatePrincessInfoOther(UserStatusData data)
    {
        GoeTableData sTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
        int itemId = 0;

        // 姫情報が格納されている場所チェック
        UserStatusData.StatusItemInfo info;
        // Each slot's StatusItemInfo is kept whole, so level and experience come from the same
        // record as the id.
        int tId = 0;
        if (PrincessType == PRINCESS_TYPE.DRESS)
        {
            tId = data.chara_princess.item_id;
            itemId = tId;
            info = data.chara_princess;
        }
        else if (PrincessType == PRINCESS_TYPE.ACCSE_1)
        {
            tId = data.chara_princess_accse_1.item_id;
            itemId = tId;
            info = data.chara_princess_accse_1;
        }
        else
        {
            tId = data.chara_princess_accse_2.item_id;
            itemId = tId;
            info = data.chara_princess_accse_2;
        }

        // 名前
        if (tId > 0)
            Name.text = GoeDataTableManager.Instance.GetText(sTable.GetIntFromId(itemId, "text"));
        else
            Name.text = GoeDataTableManager.Instance.GetText(4000052);

        // Exp、Lv / 使ってない時や初めから持ってきてない時を考えてまた分岐
        if (Exp != null)
        {
            if (tId > 0)
            {
                int max = sTable.GetIntFromId(itemId, "expball_lv" + info.item_level.ToString());
                Exp.text = info.item_exp.ToString() + "/" + max.ToString();
            }
            else
                Exp.text = "-";
        }

        // アイコン
        if (tId > 0)
        {

            // Unlike UpdatePrincessInfo, a newly created icon here gets no changeComit call; only
            // the reuse path makes it.
            if (ItemIcon == null)
            {
                ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(tId, false, false, info.item_level, -1, -1, false, IconBase.transform);
                // 親に追加するとスケールが変わるので
                ItemIcon.transform.localScale = Vector3.one;
                ItemIcon.transform.localPosition = Vector3.zero;
                GoeItemIcon icon = ItemIcon.GetComponent<GoeItemIcon>();
                icon.DisableMaxSprite();
                icon.DisableZIcon();
            }
            else
            {
                GoeItemIcon icon = ItemIcon.GetComponent<GoeItemIcon>();
                if (icon != null)
                {
                    icon.AllErase();
                    icon.Init(tId, false, false, info.item_level, -1, -1, false);
                    icon.changeComit(false);
                    icon.DisableMaxSprite();
                    icon.DisableZIcon();
                }
            }
            NonAccseIcon.enabled = false;
        }
        else
        {
            // 中身消しちゃう
            if (ItemIcon != null)
            {
                GoeItemIcon icon = ItemIcon.GetComponent<GoeItemIcon>();
                if (icon != null)
                    icon.AllErase();
            }
            NonAccseIcon.enabled = true;
            
            
        }

        // パラメータ
        if (PrincessType == PRINCESS_TYPE.DRESS)
        {
            Param.text = string.Empty;
            // In this DRESS branch data.chara_princess.item_id equals tId, so the dress stats
            // match the icon and name shown above.
            GoeGenericFunction.Instance.SetDressParamater(data.chara_princess.item_id, info.item_level, PrincessParam.MainIcon, PrincessParam.SubIcon, PrincessParam.MainLabel, PrincessParam.SubLabel );
        }
        else
        {
            if (tId > 0)
            {
                // Same column scheme as in UpdatePrincessInfo, but with the level from the record,
                // e.g. item_level 4 reads "power_lv4".
                int param = sTable.GetIntFromId(itemId, "power_lv" + info.item_level);
                if (param > 0)
                {
                    string param_text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", tId, "param_text"));
                    param_text = param_text.Replace("%d", param.ToString());
                    Param.text = param_text;
                }
                else
                    Param.text = GoeDataTableManager.Instance.GetText(4000052);
            }
            else
                Param.text = GoeDataTableManager.Instance.GetText(4000052);
        }

        // 姫の時のみ
        if (PrincessType == PRINCESS_TYPE.DRESS)
        {
            // レア度が8以上なら姫ウェポンを装備したら姫スキルを表示
            if (GoeGenericFunction.Instance.CheckItemRankIsOver8(tId))
            {
                if (SkillIconImage != null)
                {// スキルの画像を更新
                    SkillIconImage.enabled = true;
                    GoeGenericFunction.Instance.SetPrincessSkillIconImage(SkillIconImage, tId);
                }

                if (SkillName != null)
                {// スキル名を更新
                    SkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(tId);
                }

                if (NeedKickCountLabel != null)
                {// スキルの必要回数
                    // The kick count uses item_level from the chara_princess record that info
                    // points to in the DRESS branch.
                    int count = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(tId, info.item_level);
                    NeedKickCountLabel.text = GoeDataTableManager.Instance.GetText(4000260).Replace("%d", count.ToString());
                }
            }
            else
            {// A lower-rank dress has no skill, so the previous dress's skill is cleared.
                ClearPrincessSkill();
            }
        }

    }

    /// <summary>
    /// Hides the dress skill's icon and empties its name and kick count.
    /// </summary>
    private void ClearPrincessSkill()
    {
        if (SkillIconImage != null)
        {
            // Disabling the sprite rather than clearing it leaves the old image in place, to be
            // replaced when a high-rank dress turns it back on.
            SkillIconImage.enabled = false;
        }
        if (SkillName != null)
        {
            SkillName.text = "";
        }
        if (NeedKickCountLabel != null)
        {
            NeedKickCountLabel.text = "";
        }
    }

    /// <summary>
    /// Returns the icon to the pool and nulls the field so the next filled update calls
    /// CreateItemIcon again; when no icon is held, the call does nothing.
    /// </summary>
    public void RecyclingIcon()
    {
        if (ItemIcon != null)
        {
            GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
            ItemIcon = null;
        }
    }
}
