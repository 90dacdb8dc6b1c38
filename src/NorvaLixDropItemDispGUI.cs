/*
 * Shows one drop-item type as an icon with a counter. Init stores the type, looks up the sprite
 * name in GetBoxName and sets the counter to zero. AddCount animates the counter up by an amount,
 * while SetCount sets it directly, both through numberGUI. ChangeDisp hides or shows the entry by
 * moving offsetTransform 1000 units down rather than deactivating it. GetIconType returns the type
 * given to Init.
 */
using UnityEngine;

public class NorvaLixDropItemDispGUI : MonoBehaviour
{
    public UISprite iconSprite;
    public UISprite batuSprite;
    public GoeNumberAnimationGUI numberGUI;

    public UITweener scaleTween;

    private NorvaLix.DropItemType iconType;

    public Transform offsetTransform;
    

    // Use this for initialization
    void Start()
    {
    }

    public void Init(NorvaLix.DropItemType itype)
    {
        iconType = itype;
        string spriteName = GetBoxName(iconType);
        // An unlisted type gives an empty name, which leaves the sprite as it was.
        if (!string.IsNullOrEmpty(spriteName))
        {
            iconSprite.spriteName = spriteName;
        }

        numberGUI.SetNumber(0, true);
    }

    /// <summary>
    /// Maps each listed drop type to its icon sprite name; any other type gives an empty string.
    /// </summary>
    private string GetBoxName(NorvaLix.DropItemType type)
    {
        string ret = string.Empty;
        switch (type)
        {
            case NorvaLix.DropItemType.ExpWeapon:
                ret = "ic_result_ball_weapon01";
                break;
            case NorvaLix.DropItemType.ExpAcce:
                ret = "ic_result_ball_acc01";
                break;
            case NorvaLix.DropItemType.ExpPrincess:
                ret = "ic_result_ball_princess01";
                break;
            case NorvaLix.DropItemType.ExpPrincessAcce:
                ret = "ic_result_ball_princess_acc";
                break;
            case NorvaLix.DropItemType.WoodBox:
                ret = "ic_treasurebox01";
                break;
            case NorvaLix.DropItemType.SilverBox:
                ret = "ic_treasurebox02";
                break;
            case NorvaLix.DropItemType.GoldBox:
                ret = "ic_treasurebox03";
                break;
            case NorvaLix.DropItemType.RainbowBox:
                ret = "ic_char_hime";
                break;
            case NorvaLix.DropItemType.ThiefBox:
                ret = "ic_treasurebox04";
                break;
            case NorvaLix.DropItemType.JewelBox:
                ret = "ic_treasurebox05";
                break;
            case NorvaLix.DropItemType.RagBag:
                ret = "ic_treasurebox06";
                break;
            case NorvaLix.DropItemType.PlatinumBox:
                ret = "ic_treasurebox07";
                break;
        }
        return ret;
    }

    public void ChangeDisp(bool sw)
    {
        if (sw)
        {
            offsetTransform.localPosition = Vector3.zero;
        }
        else 
        {
            // Hidden by moving it 1000 units down instead of SetActive(false); ChangeDisp(true)
            // puts it back at the origin.
            offsetTransform.localPosition = new Vector3(0, -1000, 0);
        }
    }

    public NorvaLix.DropItemType GetIconType()
    {
        return iconType;
    }

    public void AddCount(int count)
    {
        // Animated increase by count, while SetCount jumps straight to a value.
        numberGUI.AddNumberAnime1(count, true);
    }

    public void SetCount(int count)
    {
        numberGUI.SetNumber(count, true);
    }

}
