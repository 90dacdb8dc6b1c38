/*
 * Draws one cell of the item collection grid and turns a short tap on it into a preview request.
 * For an owned item, SettingIconList shows the icon, a "+level" label and a cap badge, and enables
 * the collider. For an unowned item it shows icon 0 and disables the collider. TapPress records
 * where and when a press began, and TapRelease treats it as a tap only if it ends soon and nearby,
 * then asks TopObject to open the preview and plays a sound.
 */
using UnityEngine;

public class GoeCollectionItemIconControl : GoeCollectionIconControl
{
    public BoxCollider itemButtonCollider = null;
    public UISprite itemIconSprite = null;
    public UILabel labelLV = null;
    public UISprite spriteMax = null;
    public UISprite spriteEnd = null;
    public string sePath;
    public float volume = 1.0f;
    public float pitch = 1.0f;

    /// <summary>
    /// Release must come within this many seconds of the press.
    /// </summary>
    public float tapApprovalTime;
    /// <summary>
    /// Release must also be within this distance of the press position in mouse coordinates; a
    /// longer drag is not treated as a tap.
    /// </summary>
    public float tapApprovalDistance;
    private Vector3 pressPosition;
    private float pressTime { get; set; }

    public override void SettingIconList(GoeCollectionObjectInfo objectInfo)
    {
        base.SettingIconList(objectInfo);
        if (objectInfo.possessionFlag == true)
        {
            GoeInventoryInfo iinfo = objectInfo.dataObject as GoeInventoryInfo;

            // Only itemMaster equal to 1 marks the item as at its cap.
            bool maxf = iinfo.itemMaster == 1 ? true : false;

            SettingItemIcon(iinfo.itemId, iinfo.itemLevel, maxf);
            itemButtonCollider.enabled = true;
        }
        else
        {
            SettingItemIcon(0, 0,false);
            itemButtonCollider.enabled = false;
        }

        UIButtonMessage[] mesagescript = gameObject.GetComponents<UIButtonMessage>();
        foreach (UIButtonMessage ms in mesagescript)
        {
            if (ms.target == null)
            {
                // Buttons without a target send their messages to the list control.
                ms.target = CollectionListControl.gameObject;
            }
        }
    }

    private void SettingItemIcon(int iconId, int lv, bool max)
    {
        GoeIconManager2.Instance.ApplyIcon(itemIconSprite, iconId);
        if (lv >= 1)
        {
            labelLV.gameObject.active = true;
            labelLV.text = "+" + lv;
        }
        else
        {
            labelLV.gameObject.active = false;
        }
        // Both badges are cleared first so that a cell set up again does not keep a badge from its
        // previous item.
        spriteMax.enabled = false;
        spriteEnd.enabled = false;
        // At or above MaxUpgradeLevel the end badge shows, below it the max badge; neither shows
        // unless max is true.
        if (max == true)
        {
            // 武器アイテムがすでに最強化状態だった場合
            if (lv >= GoeUpGradeScene.MaxUpgradeLevel)
            {
               spriteEnd.enabled = max;
            }
            else
            {
               spriteMax.enabled = max;
            }
        }
    }

    private void TapItemIcon()
    {
        // Only owned cells have an enabled collider, so dataObject is expected to hold an
        // inventory entry here.
        GoeInventoryInfo iinfo = Data.dataObject as GoeInventoryInfo;
        TopObject.SendMessage("EnablePreview", iinfo);
        GoeSoundManager2.Instance.PlayAssetSe(sePath, volume, pitch);
    }

    void TapPress()
    {
        pressPosition = Input.mousePosition;
        pressTime = Time.time;
    }

    private void TapRelease()
    {
        if (Time.time - pressTime < tapApprovalTime && Vector3.Distance(pressPosition, Input.mousePosition) < tapApprovalDistance)
        {
            TapItemIcon();
        }
    }
}
