/*
 * Drives the item collection list and its preview panel on top of the shared collection list base.
 * Init runs once, lazily from ProcessStart; it takes the bucket dictionary from GoeCollectionItem,
 * builds frames and writes the owned/total label. ProcessStart restores the saved index, then
 * either hides the preview or, during a preview stage, reopens it without animation. The preview
 * methods move the shared progress between list and preview and toggle IsStop, FinMoveFrame
 * updates the title after a move, and EndLayout saves the index back.
 */
using UnityEngine;

public class GoeCollectionItemListControl : GoeCollectionListControl
{
    public GoeCollectionItem CollectionItemSrc = null;

    public UILabel labelItemCount = null;
    public GameObject objectItemPreview = null;
    public TweenPosition tweenPreview = null;
    public TweenPosition tweenPreviewBackButton = null;
    public UIAnchor anchorPreviewBackButton = null;

    /// <summary>
    /// Set at the end of Init so frames are built only once.
    /// </summary>
    private bool InitFlag { get; set; }

    public override void Init()
    {
        isItem = true;
        itemList = CollectionItemSrc.GetItemList();
        CreateFrame(true);
        SetItemCountLabel();
        InitFlag = true;
        anchorPreviewBackButton.uiCamera = Camera.main;
    }

    public override void ProcessStart()
    {
        // The saved index is copied before Init and base.ProcessStart, so the list opens on the
        // bucket left last time.
        NowIndex = CollectionItemSrc.NowIndex;

        if (!InitFlag)
        {
            Init();
        }
        base.ProcessStart();
        if (CollectionItemSrc.NowProgress == GoeCollectionItem.COLLECTION_ITEM_PROGRESS.CIP_LIST)
        {
            objectItemPreview.SetActiveRecursively(false);
        }
        else
        {
            StartPreview(CollectionItemSrc.NowItemInventoryInfo, true);
        }
    }

    /// <summary>
    /// Recycles the icons and tears down any skill preview object along with its battle. It then
    /// stores the index both as OldIndex and in CollectionItemSrc, so a later ProcessStart returns
    /// to it.
    /// </summary>
    private void EndLayout()
    {
        AllRecycleItemIcon();

        GoeCollectionItemPreview cip = objectItemPreview.GetComponent<GoeCollectionItemPreview>();
        if (cip != null && cip.ObjectSkillPreview != null)
        {
            NorvaLixManager.Instance.DestroyBattle(true);
            Destroy(cip.ObjectSkillPreview);
            cip.ObjectSkillPreview = null;
        }

        OldIndex = NowIndex;
        CollectionItemSrc.NowIndex = NowIndex;
    }

    public void SetItemCountLabel()
    {
        labelItemCount.text = CollectionItemSrc.GetItemCount() + "/" + CollectionItemSrc.GetMaxItemCount();
    }

    public void EnablePreview(GoeInventoryInfo inventoryInfo)
    {
        StartPreview(inventoryInfo, false);
    }

    /// <summary>
    /// With layoutChange false, the tweens play from the start and the item and CIP_ITEM_PREVIEW
    /// are recorded. With true, the tweens jump to their end positions and the shared state is left
    /// as it was. IsStop is set in both cases.
    /// </summary>
    private void StartPreview(GoeInventoryInfo inventoryInfo,bool layoutChange)
    {
        objectItemPreview.SetActiveRecursively(true);
        objectItemPreview.SendMessage("SettingItemPreview", inventoryInfo);
        if (layoutChange == false)
        {
            tweenPreview.Play(true);
            tweenPreview.Reset();
            tweenPreviewBackButton.Play(true);
            tweenPreviewBackButton.Reset();
            // The panel is placed at the tween start so the slide begins there, even if it was
            // left at its end position.
            tweenPreview.gameObject.transform.localPosition = tweenPreview.from;
            CollectionItemSrc.NowItemInventoryInfo = inventoryInfo;
            CollectionItemSrc.NowProgress = GoeCollectionItem.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW;
        }
        else
        {
            tweenPreview.Reset();
            tweenPreview.gameObject.transform.localPosition = tweenPreview.to;
            tweenPreviewBackButton.Reset();
            tweenPreviewBackButton.gameObject.transform.localPosition = tweenPreviewBackButton.to;
        }
        IsStop = true;
    }

    /// <summary>
    /// Going back to CIP_LIST lets TapBackButton act again, and clearing IsStop releases the list.
    /// </summary>
    public void EndPreview()
    {
        CollectionItemSrc.NowProgress = GoeCollectionItem.COLLECTION_ITEM_PROGRESS.CIP_LIST;
        IsStop = false;
    }

    /// <summary>
    /// Refreshes the title for the bucket now shown.
    /// </summary>
    private void FinMoveFrame()
    {
        CollectionItemSrc.UpdateTitleLabel(NowIndex);
    }
}
