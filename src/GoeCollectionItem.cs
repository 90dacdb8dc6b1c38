/*
 * Builds the item collection catalogue once and holds the screen state shared with the list
 * control. Init resets the progress to the list, the index to 0 and the selected item to none,
 * then reads the "itemdatas" table. Each shown row goes into a bucket keyed by a category sort
 * value, and owned and total counts are recorded. The list control reads these buckets and counts,
 * and it reads and writes NowProgress, NowIndex and NowItemInventoryInfo as the user moves and
 * opens previews. The back button only leaves the screen from the list stage, and UpdateTitleLabel
 * turns a bucket position into a title text id.
 */
using System.Collections.Generic;
using System.Linq;

public class GoeCollectionItem : GoeOtherBase
{
    /// <summary>
    /// TapBackButton acts only in CIP_LIST; the list control sets CIP_ITEM_PREVIEW when a preview
    /// opens and sets CIP_LIST again when it ends.
    /// </summary>
    public enum COLLECTION_ITEM_PROGRESS
    {
        CIP_LIST = 0,
        CIP_ITEM_PREVIEW,
        CIP_SKILL_PREVIEW
    }

    public COLLECTION_ITEM_PROGRESS NowProgress
    {
        get;
        set;
    }

    /// <summary>
    /// Position in the bucket order; the same value indexes the ascending keys of itemList and the
    /// entries of categorylist.
    /// </summary>
    public int NowIndex
    {
        get;
        set;
    }

    /// <summary>
    /// Inventory entry shown in the preview, null on the list; the list control reopens the preview
    /// with it when ProcessStart runs during a preview stage.
    /// </summary>
    public GoeInventoryInfo NowItemInventoryInfo
    {
        get;
        set;
    }

    /// <summary>
    /// Buckets keyed by category sort value; CreateItemListData inserts them in ascending key
    /// order, and each bucket is sorted by the item sort column.
    /// </summary>
    private Dictionary<int, List<GoeCollectionObjectInfo>> itemList = new Dictionary<int, List<GoeCollectionObjectInfo>>();

    /// <summary>
    /// Holds the table category of the first item in each bucket, appended in the order itemList is
    /// enumerated, and is read by bucket position in UpdateTitleLabel.
    /// </summary>
    private List<int> categorylist = new List<int>();

    /// <summary>
    /// Counts catalogue rows the player owns; maxItemCount counts every row placed in a bucket, and
    /// together they form the "owned/total" label.
    /// </summary>
    private int itemCount = 0;

    private int maxItemCount = 0;

    public bool UseDebugItemFlag = false;

    /// <summary>
    /// The handler is attached only while enabled and removed in OnDisable, so a disabled screen
    /// ignores the back button.
    /// </summary>
    void OnEnable()
    {
        BriterenInputManager.inputBackButtonEvent += TapBackButton;
    }

    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= TapBackButton;
    }

    /// <summary>
    /// Progress and selection are reset before the catalogue is built, and base.Init runs last,
    /// once itemList is filled.
    /// </summary>
    public override void Init(BriterenOtherMainScene mainScene)
    {
        OtherMainScene = mainScene;
        NowProgress = COLLECTION_ITEM_PROGRESS.CIP_LIST;
        NowIndex = 0;
        NowItemInventoryInfo = null;
        CreateItemListData();
        base.Init(mainScene);
    }

    public override void ProcessInit()
    {

    }

    /// <summary>
    /// Returns to the first bucket, then forwards ProcessStart to otherObjectH and otherObjectV if
    /// active.
    /// </summary>
    public override void ProcessStart()
    {
        NowIndex = 0;
        if (otherObjectH.active)
        {
            otherObjectH.SendMessage("ProcessStart");
        }
        if (otherObjectV.active)
        {
            otherObjectV.SendMessage("ProcessStart");
        }
    }

    /// <summary>
    /// Same forwarding as ProcessStart, but NowIndex is kept, so a layout reset rebuilds at the
    /// current bucket.
    /// </summary>
    public override void LayoutParameterReset()
    {
        if (otherObjectH.active)
        {
            otherObjectH.SendMessage("ProcessStart");
        }
        if (otherObjectV.active)
        {
            otherObjectV.SendMessage("ProcessStart");
        }
    }

    /// <summary>
    /// Does nothing while a popup is drawn, while a preview stage is open or while IsPlayPerform is
    /// true. Otherwise the base handler runs, the active layout objects fade out, state returns to
    /// the list at index 0 with no selection, and Reverse is called.
    /// </summary>
    public override void TapBackButton()
    {
        if (GoePopUpManager.Instance.CheckDrawPopUp() == true)
        {
            return;
        }
        if (NowProgress != COLLECTION_ITEM_PROGRESS.CIP_LIST)
        {
            return;
        }
        if (IsPlayPerform() == true)
        {
            return;
        }
        base.TapBackButton();
        if (otherObjectH.active)
        {
            otherObjectH.SendMessage("FadePerformDisable");
        }
        if (otherObjectV.active)
        {
            otherObjectV.SendMessage("FadePerformDisable");
        }
        NowProgress = COLLECTION_ITEM_PROGRESS.CIP_LIST;
        NowIndex = 0;
        NowItemInventoryInfo = null;
        Reverse();
    }

    /// <summary>
    /// Returns the live dictionary, so the list control works on the same buckets.
    /// </summary>
    public Dictionary<int, List<GoeCollectionObjectInfo>> GetItemList()
    {
        return itemList;
    }

    public int GetItemCount()
    {
        return itemCount;
    }

    public int GetMaxItemCount()
    {
        return maxItemCount;
    }

    /// <summary>
    /// A row is skipped when NonSaleCategoryCheck is false or the calendar check rejects its item
    /// id. If the table is missing, an error is logged and itemList stays empty.
    /// </summary>
    void CreateItemListData()
    {
        itemCount = 0;
        Dictionary<int, List<GoeCollectionObjectInfo>> dat = new Dictionary<int, List<GoeCollectionObjectInfo>>();
        GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
        if (table == null)
        {
            GoeLogManager.Instance.LogError("ItemDataError");
            return;
        }
        for (int i = 0; i < table.GetDataCount(); i++)
        {
            int category = table.GetIntFromIndex(i, "category");
            if (!GoeGenericFunction.Instance.NonSaleCategoryCheck(category))
            {
                continue;
            }

            // Several raw categories collapse into one bucket: recipe categories become 300, and
            // upgrade categories above StrengtheningBallStartID become 100.
            category = GoeGenericFunction.Instance.RoundingPrincessAccseCategory(category);

            if (GoeGenericFunction.Instance.RecipeCategoryCheck(category) == true)
            {
                category = 300;
            }

            if (GoeGenericFunction.Instance.UpgradeCategoryCheck(category) == true && category > GoeDynamicStatusManager.Instance.StrengtheningBallStartID)
            {
                category = 100;
            }

            if (GoeGenericFunction.Instance.RecipeCategoryCheck(category) == true)
            {
                category = 300;
            }

            int dataId = table.GetIntFromIndex(i, "item_id");

            //カレンダーのイベントに応じた限定アイテムの場合は非表示とする
            bool calender_flag = GoeGenericFunction.Instance.getCalendarCollectOpenItem(dataId);
            if (!calender_flag)
            {
                continue;
            }

            int sortId = table.GetIntFromIndex(i, "sort");
            // Special categories get fixed keys 1000 to 1006, checked in this order, so a category
            // passing both the upgrade and princess accessory checks gets 1003. Any other category
            // uses the sort column of the itemdatas row whose id equals the category, and one
            // found nowhere keeps key 0. For example, a recipe item remapped to 300 lands in
            // bucket 1004.
            int category_sort = 0;

            //仲間なしカテゴリの順番を最後にする
            if (category == 97)
            {
                category_sort = 1000;
            }
            //Grを後にする
            else if (category == 98)
            {
                category_sort = 1001;
            }
            else if (GoeGenericFunction.Instance.UpgradeCategoryCheck(category))
            {
                category_sort = 1003;
            }
            else if (GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category))
            {
                category_sort = 1002;
            }
            else if (category == 300)
            {
                category_sort = 1004;
            }
            else if (GoeGenericFunction.Instance.MixedSucssesUpItemCategoryCheck(category))
            {
                category_sort = 1005;
            }
            else if (GoeGenericFunction.Instance.UltimateMaterialCategoryCheck(category))
            {
                category_sort = 1006;
            }
            else if (GoeDataTableManager.Instance.ContainsId("itemdatas", category))
            {
                category_sort = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", category, "sort");
            }

            if (!dat.ContainsKey(category_sort))
            {
                dat[category_sort] = new List<GoeCollectionObjectInfo>();
            }
            GoeCollectionObjectInfo info = new GoeCollectionObjectInfo();

            // Ownership is looked up by item id; owned entries carry the inventory object, while
            // unowned ones hold only dataId and sortId.
            if (GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey(dataId))
            {
                info.dataObject = GoeUserStatusManager.Instance.InventoryInfoDict[dataId];
                info.possessionFlag = true;
                ++itemCount;
            }
            else
            {
                info.possessionFlag = false;
            }
            info.dataId = dataId;
            info.sortId = sortId;
            dat[category_sort].Add(info);
            ++maxItemCount;
        }

        // Keys are sorted before copying, so keys met as 1004, 12, 1000 are inserted as 12, 1000,
        // 1004; inside each bucket items are ordered by ascending sortId.
        var keys = dat.Keys.ToList();
        keys.Sort();
        foreach (var key in keys)
        {
            itemList[key] = dat[key];
            itemList[key].Sort((gcoi1, gcoi2) =>
            {
                return gcoi1.sortId - gcoi2.sortId;
            });
        }

        // A bucket is created only when an item is added, so ls[0] always exists. Its category is
        // read from the table by dataId, which gives the raw value from before remapping.
        foreach (var it in itemList)
        {
            List<GoeCollectionObjectInfo> ls = it.Value;
            GoeCollectionObjectInfo info = ls[0];
            categorylist.Add(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", info.dataId, "category"));
        }
    }

    /// <summary>
    /// Starts from CategoryTextID. A category passing CheckWeaponCategory is added to it, so
    /// category 3 gives CategoryTextID + 3. The listed categories map to fixed ids, and an index
    /// past categorylist or an unmatched category keeps the base id.
    /// </summary>
    public void UpdateTitleLabel(int index)
    {
        int titleid = GoeGenericFunction.CategoryTextID;
        if (index < categorylist.Count)
        {
            int category = categorylist[index];
            if (GoeGenericFunction.Instance.CheckWeaponCategory(category))
            {
                titleid += category;
            }
            else if (category == 97)
            {
                titleid = 2200097;
            }
            else if (category == 98)
            {
                titleid = 2200098;
            }
            else if (category == 100)
            {
                titleid = 2200100;
            }
            else if (category == 201)
            {
                titleid = 2200101;
            }
            else if (category == 301)
            {
                titleid = 2200102;
            }
            else if (category == 500)
            {
                titleid = 2200103;
            }
            else if (category == 502)
            {
                titleid = 2200104;
            }
        }
        OtherMainScene.ChangeTitleIdToOther(titleid);
    }

    /// <summary>
    /// Registers eight fixed inventory entries with the user status manager, each under its own
    /// itemId.
    /// </summary>
    private void DebugItemAdd()
    {
        GoeInventoryInfo info = new GoeInventoryInfo(10001, 2, 3, 23, 0, 1);
        GoeUserStatusManager.Instance.SetItemInfo(info.itemId, info);
        info = new GoeInventoryInfo(10000, 2, 3, 23, 0, 1);
        GoeUserStatusManager.Instance.SetItemInfo(info.itemId, info);
        info = new GoeInventoryInfo(10003, 2, 3, 23, 0, 1);
        GoeUserStatusManager.Instance.SetItemInfo(info.itemId, info);
        info = new GoeInventoryInfo(20001, 1, 2, 3, 1, 0);
        GoeUserStatusManager.Instance.SetItemInfo(info.itemId, info);
        info = new GoeInventoryInfo(30003, 3, 4, 12, 0, 3);
        GoeUserStatusManager.Instance.SetItemInfo(info.itemId, info);
        info = new GoeInventoryInfo(40101, 4, 5, 3, 1, 2);
        GoeUserStatusManager.Instance.SetItemInfo(info.itemId, info);
        info = new GoeInventoryInfo(970000, 4, 5, 3, 1, 2);
        GoeUserStatusManager.Instance.SetItemInfo(info.itemId, info);
        info = new GoeInventoryInfo(980001, 1, 3, 3, 0, 1);
        GoeUserStatusManager.Instance.SetItemInfo(info.itemId, info);
    }
}
