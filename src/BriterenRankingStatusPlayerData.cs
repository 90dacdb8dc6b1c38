/*
 * Fills one ranking player-status panel from a UserStatusData record: name, title, attack, HP, the
 * experience text and bar, the level and job icon, two equipment slots and the special skill.
 * UpdatePlayerInfo looks up the level's experience cap in the "levelups" table and draws the
 * panel's own labels. It then calls UpdateEquipItemInfo once for the weapon and once for the
 * accessory; that method reads per-level columns of the "itemdatas" table. Start only zeroes the
 * experience bar, and RecyclingIcon passes the icon release on to every equipment slot.
 */
using UnityEngine;

public class BriterenRankingStatusPlayerData : MonoBehaviour
{
    public enum ItemType
    {
        WEAPON = 0,
        ACCSE
    }

    public UILabel Name;
    public UILabel Title;
    public UILabel Atk;
    public UILabel HP;
    public UILabel Exp;
    public NorvaLixRouletteIcon Icon;
    public NorvaLixHpAnimation EXPBar;
    public GoeEquipItemStatus[] ItemStatus;

    //!< スキル情報
    public UISprite SkillIcon;
    public UILabel SkillLevel;
    public UILabel SkillName;

    //!< LVと数値の表示位置制御
    private int[] FontSize = { 14, 10 };
    private int[] SlashPos = { 127, 245 };
    private int[] NowExpPos = { 120, 235 };

    private int[] SlashPosW = { 128, -40 };
    private int[] SlashPosA = { 128, 250 };
    private int[] NowExpPosW = { 117, -50 };
    private int[] NowExpPosA = { 117, 240 };

    // Use this for initialization
    void Start()
    {
        // ヒットポイントラベルアニメーションにて、表示ラベル位置から情報フレーム位置を取得出来ないから……
        EXPBar.SetHp(0.0f, NorvaLixHpAnimation.AnimeType.None);
    }

    /// <summary>
    /// Reads everything from the passed record and writes nothing back to it. ItemStatus needs at
    /// least two elements, because the weapon and accessory slots are addressed by the fixed
    /// indexes 0 and 1.
    /// </summary>
    public void UpdatePlayerInfo(ref UserStatusData data, Color pTitleColor)
    {
        Name.text = data.user_name;

        // A user name equal to this fixed value is not shown as stored; the text with id 0 from
        // the data table replaces it.
        if (Name.text == "zenvitia")
        {
            Name.text = GoeDataTableManager.Instance.GetText(0);
        }

        Name.color = pTitleColor;
        int iTitleId = data.title_name_id;

        Title.text = GoeGenericFunction.Instance.GetTitleName(iTitleId);
        Atk.text = "" + data.chara_atk;
        HP.text = "" + data.chara_hp;

        // The cap is the "exp_ball_0" column of the "levelups" row for the character's level. For
        // example, with exp 30 and a cap of 120 the label reads "30/120".
        int maxExp = GoeDataTableManager.Instance.GetIntFromLabel("levelups", data.chara_level, "exp_ball_0");
        Exp.text = "" + data.chara_exp.ToString() + "/" + maxExp.ToString();

        // The cast makes this a float division, so 30 / 120 gives a fill of 0.25 rather than the
        // integer 0. A cap of 0 gives an infinite or NaN ratio, and that value is passed to SetHp
        // unchanged.
        EXPBar.SetHp(data.chara_exp / ((float)maxExp), NorvaLixHpAnimation.AnimeType.None);
        Icon.SetLevel(data.chara_level);
        Icon.SetIconJob(data.chara_job, false);

        // Slot 0 always shows the weapon and slot 1 the accessory.
        UpdateEquipItemInfo(ItemStatus[0], data.chara_weapon.item_id, data.chara_weapon.item_level, data.chara_weapon.item_exp, BriterenRankingStatusPlayerData.ItemType.WEAPON);
        UpdateEquipItemInfo(ItemStatus[1], data.chara_acce.item_id, data.chara_acce.item_level, data.chara_acce.item_exp, BriterenRankingStatusPlayerData.ItemType.ACCSE);

        //ランキング用統合アセットだとスキル情報がなかったのでスキル情報を作る
        SkillIcon.spriteName = GoeGenericFunction.Instance.GetSpecialSkillIcon(data.chara_job, data.chara_weapon.item_id);
        SkillLevel.text = "Lv" + data.skill_lv;
        // Both the skill icon and the skill name come from the job combined with the weapon id;
        // only the level label uses data.skill_lv.
        SkillName.text = GoeGenericFunction.Instance.GetSkillName(data.chara_job, data.chara_weapon.item_id);
    }

    /// <summary>
    /// All values come from the row of the "itemdatas" table whose id matches. Column names are
    /// built by appending the level, so itemLevel 3 reads "power_lv3" and "expball_lv3".
    /// </summary>
    void UpdateEquipItemInfo(GoeEquipItemStatus equipItem, int ID, int itemLevel, int itemExp, ItemType type)
    {
        GoeTableData ItemDatas = GoeDataTableManager.Instance.GetTableData("itemdatas");

        equipItem.Name.text = GoeDataTableManager.Instance.GetText(ItemDatas.GetIntFromId(ID, "text"));

        //!< 攻撃力(効力)
        int value = ItemDatas.GetIntFromId(ID, "power_lv" + itemLevel);
        // The power value is always shown with a leading "+", for example "+45".
        equipItem.Param.text = "+" + value.ToString();

        int max_exp = ItemDatas.GetIntFromId(ID, "expball_lv" + itemLevel);

        equipItem.Exp.text = "" + itemExp + "/" + max_exp.ToString();

        //!< アイテムアイコン設定
        equipItem.UpdateIcon(ID, itemLevel);
    }

    /// <summary>
    /// Hands icon release to every equipment slot; the slots decide what recycling means.
    /// </summary>
    public void RecyclingIcon()
    {
        for (int i = 0; i < ItemStatus.Length; ++i)
        {
            if (ItemStatus != null)
            {
                ItemStatus[i].RecyclingIcon();
            }
        }
    }
}
