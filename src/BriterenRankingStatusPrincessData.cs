/*
 * Fills the princess-dress panel of a ranking entry: item name, experience, a pooled item icon,
 * the dress parameters and, for qualifying items, the dress skill. UpdatePrincessInfo creates the
 * icon from GoeIconPoolManager only when it holds none. On later calls it re-initialises that same
 * icon, and for an empty item id it just erases the icon. RecyclingIcon gives the icon back to the
 * pool and clears the field, so the next update creates a new one.
 */
using UnityEngine;

public class BriterenRankingStatusPrincessData : MonoBehaviour {
    public UILabel Name;
    public UILabel Param;
    public UILabel Exp;
    public GoePrincessParam PrincessParam;
    //!< オシャレ度スキル情報
    public UISprite SkillIconImage;
    public UILabel SkillName;
    //!< 蹴り被弾回数
    public UILabel NeedKickCountLabel;	//!< 表示ラベル

    public GameObject IconBase;
    /// <summary>
    /// Holds the pooled icon placed under IconBase; null means the panel holds no icon and the next
    /// update with a real item creates one.
    /// </summary>
    private GameObject ItemIcon;

    /// <summary>
    /// Reads the dress item id, level and experience from chara_princess. It then looks up the name
    /// and experience cap in "itemdatas" before handling the icon, parameters and skill.
    /// </summary>
    public void UpdatePrincessInfo(ref UserStatusData data)
    {
        int pid = data.chara_princess.item_id;
        int exp = data.chara_princess.item_exp;
        int plevel = data.chara_princess.item_level;

        GoeTableData ItemDatas = GoeDataTableManager.Instance.GetTableData("itemdatas");

        Name.text = GoeDataTableManager.Instance.GetText(ItemDatas.GetIntFromId(pid, "text"));

        // Despite the name, this holds the experience cap: level 2 reads column "expball_lv2", so
        // exp 40 with a cap of 100 shows "40/100".
        int param = ItemDatas.GetIntFromId(pid, "expball_lv" + plevel);
        Exp.text = "" + exp.ToString() + "/" + param.ToString();

        // 既にアイテムアイコンが生成されていたら、それを使います
        if (pid > 0)
        {
            // The first update with a positive item id creates the icon as a child of IconBase.
            if (ItemIcon == null)
            {
                // アイテムアイコンを生成する
                ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(pid, false, false, plevel, -1, -1, false, IconBase.transform);
                // Scale and position are reset so the pooled icon fits IconBase, whatever
                // transform it was given before.
                ItemIcon.transform.localScale = Vector3.one;
                ItemIcon.transform.localPosition = Vector3.zero;

                GoeItemIcon itemIconObj = ItemIcon.GetComponent<GoeItemIcon>();
                if (itemIconObj != null)
                {
                    itemIconObj.DisableMaxSprite();
                    itemIconObj.DisableZIcon();
                }
            }
            else
            {
                // Reuses the existing icon: AllErase clears it, then Init runs with the same
                // arguments used at creation, so a reused icon matches a new one.
                GoeItemIcon itemIconObj = ItemIcon.GetComponent<GoeItemIcon>();
                if (itemIconObj != null)
                {
                    itemIconObj.AllErase();
                    itemIconObj.Init(pid, false, false, plevel, -1, -1, false);
                    itemIconObj.changeComit(false);
                    itemIconObj.DisableMaxSprite();
                    itemIconObj.DisableZIcon();
                }
            }
        }
        else
        {
            // An id of 0 or below blanks the icon but keeps it; it goes back to the pool only
            // through RecyclingIcon.
            if (ItemIcon != null)
            {
                GoeItemIcon itemIconObj = ItemIcon.GetComponent<GoeItemIcon>();
                if (itemIconObj != null)
                {
                    itemIconObj.AllErase();
                }
            }
        }

        // パラメータ
        if (Param != null)
        {
            // This label is cleared; the dress values are shown through the PrincessParam icons
            // and labels instead.
            Param.text = "";
        }

        // Called for every id, including 0 or below; PrincessParam and its four members must be
        // assigned.
        GoeGenericFunction.Instance.SetDressParamater(pid, plevel, PrincessParam.MainIcon, PrincessParam.SubIcon, PrincessParam.MainLabel,PrincessParam.SubLabel);

        //!< オシャレ度スキル情報
        if(GoeGenericFunction.Instance.CheckItemRankIsOver8(pid) == true)
        {
            // Each skill widget is optional and skipped when unassigned.
            if (SkillIconImage != null)
            {
                SkillIconImage.enabled = true;
                GoeGenericFunction.Instance.SetPrincessSkillIconImage(SkillIconImage, pid);        //!< オシャレ度スキルアイコン設定
            }

            if (SkillName != null)
            {
                SkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(pid);             //!< オシャレ度スキル名設定
            }

            if (NeedKickCountLabel != null)
            {
                // The kick count depends on both the item and its level. It is put into text
                // 4000260 by replacing "%d", so a count of 3 puts "3" where "%d" stood.
                int iNeedKickCount = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(pid, plevel);
                NeedKickCountLabel.text = GoeDataTableManager.Instance.GetText(4000260).Replace("%d", iNeedKickCount.ToString() );
            }
        }
        else
        {
            // A lower-rank dress or no dress has no dress skill, so the previous item's skill is
            // cleared.
            if (SkillIconImage != null)
            {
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
    }

    //!< アイテムアイコンをプールに戻す処理
    public void RecyclingIcon()
    {
        // プールに返す
        if (ItemIcon != null)
        {
            // Clearing the field right after recycling means a second call does nothing, so the
            // icon never goes back to the pool twice.
            GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
            ItemIcon = null;
        }
    }
}
