/*
 * Holds the state and scene references for a screen that checks a mix before it is sent: UI
 * references, layout values, the chosen result item IDs and a param object describing the selected
 * recipe. Awake creates that param object and, when util is set, uses it to instantiate the two
 * result item views, an error dialog and two item info panels. The result ID accessors read
 * mixResult, and the DAISEIKOU setter also records the choice in param.unionData.
 * GoeMixedCheckPostParam.Post turns param's active materials into comma-separated ID and count
 * strings, works out the gold left and passes everything to
 * GalreBexVariable.Instance.GetMixedResultData. Two comparers order records by SortID.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GoeMixedCheckParamater : MonoBehaviour
{
    public UILabel TotalCoin = null;
    public UILabel HaveCoin = null;
    public UISprite SecondMask;
    public UISprite ThirdMask;
    public UITweener ThirdMaskTweener;

    public UIScrollBar ListScrollBar = null;

    public GoeScrollBarController ListScrollBarController = null;

    public GoeRangeSpecification ListRange = null;

    public UILabel NormalHaveLabel = null;
    public UILabel DaiseikouHaveLabel = null;
    public GameObject ListOffset = null;

    public GameObject NewGetPrefab;// 錬成で新発見を付けるプレハブ

    public BoxCollider SecondMaskCollider;// 結果が出たときのマスク
    public BoxCollider ThirdMaskCollider;// 確認が出たとき

    public GameObject CostOffPrefab;

    public GameObject MixMoviePrefab;

    public float IconXOffset = 118f;
    public float IconYOffset = -123f;
    public float IconPosZ = -300f;
    public int ListXnum = 4;
    public float MaterialIconXOffset = 115f;

    public GoeMixedScene goeMixedScene;

    public GoeMixedMaterialSetDialog MaterialSetDialog;

    public GoeMixedItemEquipCheckDialog EquipDialog;

    public GoeMixedEvolveEquipCheckDialog EvolveEquipDialog;

    public List<GoeMaterialIconColliderClass> MaterialIconColliderList = new List<GoeMaterialIconColliderClass>();

    public UIPanel ListParentPanel = null;

    public GoeMixedCheckDaiseikouWindow DaiseikouWindow;

    public bool MixedCheckPosting = false;

    public bool DrawMixedEffect = false;

    protected GoeInventoryInfo SelectItemInfo;
    protected Vector3 velocity = Vector3.zero;
    protected SORT_TYPE SortType;
    protected bool DownInput;
    protected bool vMove;
    protected int MainCategory;
    protected Vector3 TapListPos;
    protected Vector3 MovePos;
    protected Vector3 MaterialMovePos;
    public int ClickItemID;
    public int SelectItemID;
    /// <summary>
    /// Starts at -1, the same default that GoeMixedCheckPostParam gives comp_up_id.
    /// </summary>
    public int SelectCompUpItemID = -1;
    public int SelectItemResultID;
    /// <summary>
    /// A value of zero or less means there is no separate DAISEIKOU item, and getMixedResultItem
    /// then falls back to SelectItemResultID.
    /// </summary>
    public int SelectItemResultID2;
    public bool SelectItemResultNewFlag;
    /// <summary>
    /// Stored as an int and cast to GoeMixedResultData.MixResultType by getMixedResultItem() and
    /// setMixedResultMovie.
    /// </summary>
    public int mixResult;
    protected int GUIType;

    public bool IsBackWorldMap;

    protected int FontSize = 16;
    protected int SlashPos = 127;
    protected int NowExpPos = 120;

    protected int[] ptSlashPos = new int[]{-103, 149};
    protected int[] ptNowExpPos = new int[]{-122, 130};

    public float[] ListDrawSize = new float[]{3.5f,3.5f};
    public int[] ListScrollVarVisibleItemCount = new int[]{5,9};
    public Vector2 ListRangeScale = new Vector2(100f,100f);
    public float[] ListScrollBarPosDiffY = new float[]{30f,30f};

    public float ListStartPosHY = 35f;
    public float ListLimitV = 53f;

    protected List<GoeMixedCheckClass> MaterialItemDataList = new List<GoeMixedCheckClass>();

    protected Dictionary<int, GoeItemIcon> MaterialItemIconScript = new Dictionary<int, GoeItemIcon>();

    protected List<GameObject> MaterialItemIconList = new List<GameObject>();

    protected Dictionary<int, GoeMixedCheckClass> MaterialItemList = new Dictionary<int, GoeMixedCheckClass>();

    public GoeUtilCollider goeUtilCollider;

    public GoeMixedCheckPostParam goeMixedCheckPostParam;

    public Vector3[] IconStartPos = new Vector3[2]{
        new Vector3(-180,-170,-100),
        new Vector3(-179,10,-100)};
    public Vector4[] ItemListPanelClipRange = new Vector4[2]{
        new Vector4(0f,-165,510,180),
        new Vector4(-7,-60,505,250)};

	public float mixedEffectMovieTime = 3.0f;

    public bool TapBackButtonFlag;

    public bool isItemMixed;

    /// <summary>
    /// Awake replaces this with a new instance, so any values set in the inspector are discarded at
    /// startup.
    /// </summary>
    public GoeMixedCheckParamater.GoeMixedCheckParam param;

    [Serializable]
    public class GoeMixedCheckParam
    {
        public int select_item_id;
        public GoeMixedItemDataUnion unionData;
        public int select_kouka;
        public bool isBackWorldMap;
        /// <summary>
        /// With unionData left null, setDaiseikouDataChoice does nothing, and Post sends no recipe,
        /// comp_id or materials taken from this object.
        /// </summary>
        public GoeMixedCheckParam()
        {
            this.select_item_id = 0;
            this.unionData = null;
            this.select_kouka = 0;
            this.isBackWorldMap = false;
        }
    }

    protected enum SORT_TYPE
    {
        ASCENDING   =   0,	//昇順
        DESCENDING  =   1,	//降順
    }

    public float ItemGetRootZ = -2000f;

    public float ItemGetMaskPosZ;

    public float ItemGetNewSpritePosZ = -500f;

    public float ItemGetMainPosZ = -200f;

    public float ItemGetRank6OverEfcPosZH = -14f;

    public float ItemGetRank6OverEfcPosZV = -10f;

    public string NeedHaveCoinTextColorTag = "[FF0000]";

    /// <summary>
    /// The plain and red text colours, and the white and dark grey icon tints below, come in
    /// default and alternate pairs for the material count display.
    /// </summary>
    public Color NeedMaterialHaveNumTextDefColor = new Color(1,1,1);
    public Color NeedMaterialHaveNumTextColor = new Color(1,0,0);
    public Color NeedMaterialHaveNumIconDefColer = new Color(1,1,1,1);
    public Color NeedMaterialHaveNumIconColor = new Color(0.2f,0.2f,0.2f,1);

    protected List<GameObject> MaterialDropUpEventPopUp = new List<GameObject>();

    // ここからレシピ装備合成枠

    public GameObject GoeMixedSelectItemPrefab;
    public GoeMixedSelectItem NormalResultItem;
    public Transform NormalItemTrans;
    public GoeMixedSelectItem DaiseikouResultItem;
    public Transform DaiseikouItemTrans;

    public GoeMixedUtil util;
    public GoeMixedCheckItemParam goeMixedCheckItemParamNormal;
    public GoeMixedCheckItemParam goeMixedCheckItemParamDaiseikou;

    public GameObject MixedDailogPrefab;
    public Transform MixedDailogTransfrom;
    public GoeMixedDialog goeMixedDialog;

    public BriterenDialogOK errorPopupDialogOK;
    public bool errorPopupDialogTapOK;

    public GameObject MixedItemInfoPrefab;

    // レシピ説明枠
    public Transform RecipeItemInfoRoot;
    public GoeMixedItemInfo RecipeItemInfo;
    public BriterenScreenRotationStretch[] RecipeStretchObjList = null;// 宝石関係リサイズ用
    public Color RecipeBookItemTitileColor = Color.white;

    // 錬成効果説明枠
    public Transform CompUpItemInfoRoot;
    public GoeMixedItemInfo CompUpItemInfo;
    public BriterenScreenRotationStretch[] CompUpStretchObjList = null;// 宝石関係リサイズ用
    public Color CompUpItemTitileColor = new Color(1f,0.8745098f,0f,1f);

    // 錬成効果枠
    public GoeMixedCompUpItemList goeMixedCompUpItemList;

    public bool isDaiseikouStonePlayerHave;

    /// <summary>
    /// Everything after the param reset needs util, so without it no result items, dialog or info
    /// panels are created and those fields keep their inspector values.
    /// </summary>
    public void Awake()
    {
        param = new GoeMixedCheckParamater.GoeMixedCheckParam();

        if (util != null)
        {
            // レシピ
            util.InstantiateSelectItem(GoeMixedSelectItemPrefab, NormalItemTrans, out NormalResultItem);
            if (NormalResultItem != null)
            {
                // Init needs the upParamRoot of the instance created just above, and the item then
                // gets a reference back to its param object; if instantiation yields null, the
                // param object is never initialised.
                goeMixedCheckItemParamNormal.Init(NormalResultItem.upParamRoot);
                NormalResultItem.goeMixedCheckItemParam = goeMixedCheckItemParamNormal;
            }
            // 大成功
            util.InstantiateSelectItem(GoeMixedSelectItemPrefab, DaiseikouItemTrans, out DaiseikouResultItem);
            if (DaiseikouResultItem != null)
            {
                goeMixedCheckItemParamDaiseikou.Init(DaiseikouResultItem.upParamRoot);
                DaiseikouResultItem.goeMixedCheckItemParam = goeMixedCheckItemParamDaiseikou;
            }

            // エラーダイアログ
            util.InstantiateDialog(MixedDailogPrefab, MixedDailogTransfrom, out goeMixedDialog);
            if (goeMixedDialog != null)
            {
                // 初期化状態で非表示に
                goeMixedDialog.setActive(false);
                // 戻るボタンで呼ばないといけない場合の初期化
                if (goeMixedScene != null && goeMixedScene.goeMixedBackButton != null)
                {
                    goeMixedScene.goeMixedBackButton.goeMixedDialog = goeMixedDialog;
                }
            }

            // 説明枠生成
            util.InstantiateItemInfo(MixedItemInfoPrefab, RecipeItemInfoRoot, out RecipeItemInfo);
            if (RecipeItemInfo != null)
            {
                // Each info panel is synced with its own stretch list, so the recipe and effect
                // panels can be resized independently.
                RecipeItemInfo.stretchListSync(RecipeStretchObjList);
            }
            util.InstantiateItemInfo(MixedItemInfoPrefab, CompUpItemInfoRoot, out CompUpItemInfo);
            if (CompUpItemInfo != null)
            {
                CompUpItemInfo.stretchListSync(CompUpStretchObjList);
            }
        }
    }

    public int getMixedResultItem()
    {
        return getMixedResultItem(mixResult);
    }

    public int getMixedResultItem(int mix_result)
    {
        // Any int that matches no enum member falls to the default branch, which returns
        // SelectItemResultID.
        return getMixedResultItem((GoeMixedResultData.MixResultType)mix_result);
    }

    public int getMixedResultItem(GoeMixedResultData.MixResultType mix_result)
    {
        switch (mix_result)
        {
            case GoeMixedResultData.MixResultType.NORMAL:
            default:
                return SelectItemResultID;
            // Example: with SelectItemResultID 100 and SelectItemResultID2 0, DAISEIKOU returns
            // 100; with SelectItemResultID2 set to 205, it returns 205.
            case GoeMixedResultData.MixResultType.DAISEIKOU:
                if (SelectItemResultID2 > 0)
                {
                    return SelectItemResultID2;
                }
                else
                {
                    return SelectItemResultID;
                }
        }
    }

    /// <summary>
    /// NORMAL clears the second ID, so later DAISEIKOU lookups fall back to the first ID. Enum
    /// values other than NORMAL and DAISEIKOU change nothing.
    /// </summary>
    public void setMixedResultItem(GoeMixedResultData.MixResultType mix_result, int itemid)
    {
        switch (mix_result)
        {
            case GoeMixedResultData.MixResultType.NORMAL:
                SelectItemResultID2 = 0;
                break;
            case GoeMixedResultData.MixResultType.DAISEIKOU:
                // The choice goes into the union data before the ID is stored, and the ID is
                // stored even when setDaiseikouDataChoice returns early.
                setDaiseikouDataChoice(itemid);
                SelectItemResultID2 = itemid;
                break;
        }
    }

    private void setDaiseikouDataChoice(int itemid)
    {
        // Returns without effect if any link in the chain is missing, for example before a recipe
        // has been assigned.
        if (param == null || param.unionData == null || param.unionData.daiseikouDataList == null)
        {
            return;
        }
        param.unionData.daiseikouDataList.setChoice(itemid);
    }

    public void setMixedResultMovie(GoeMixedMovie movie)
    {
        if (movie == null)
        {
            return;
        }
        bool isBigSuccess = false;
        // Only DAISEIKOU sets the flag, and the movie's flag is overwritten on every call, so it
        // is reset to false for NORMAL and for any unknown value.
        switch ((GoeMixedResultData.MixResultType)mixResult)
        {
            case GoeMixedResultData.MixResultType.DAISEIKOU:
                isBigSuccess = true;
                break;
            default:
                break;
        }
        movie.isBigSuccess = isBigSuccess;
    }
}

[Serializable]
public class GoeMixedCheckClass
{
    /// <summary>
    /// A plain serializable record; SortID is the only field the comparer below reads.
    /// </summary>
    public int itemId;
    public int itemLevel;
    public int itemNum;
    public int itemExp;
    public int itemMaxExp;
    public int itemMaster;
    public int SortID;
    public int UseNum;
    public bool isHaveMaterialActive;
}

public class GoeMixedCheckSortAscendingOrderClass : IComparer<GoeMixedCheckClass>
{
    public int itemID;

    public GoeMixedCheckSortAscendingOrderClass(int id)
    {
        this.itemID = id;
    }
    /// <summary>
    /// Null entries sort before non-null ones, and equal SortIDs return 0, so List.Sort, which is
    /// not stable, leaves their relative order unspecified.
    /// </summary>
    public int Compare(GoeMixedCheckClass x, GoeMixedCheckClass y)
    {
        if (x == null && y == null)
            return 0;
        if (x == null)
            return -1;
        if (y == null)
            return 1;

        if (x.SortID > y.SortID)
            return 1;
        else if (x.SortID < y.SortID)
            return -1;

        return 0;

    }
}

public class GoeItemCategorySortAscendingOrderListClass : IComparer<GoeCategorySortClass>
{

    public GoeItemCategorySortAscendingOrderListClass()
    {

    }
    /// <summary>
    /// Sorts by SortID, then by Category for ties. Example: x (SortID 2, Category 5) against y
    /// (SortID 2, Category 3) returns 1, so x comes after y.
    /// </summary>
    public int Compare(GoeCategorySortClass x, GoeCategorySortClass y)
    {
        if (x == null && y == null)
            return 0;
        if (x == null)
            return -1;
        if (y == null)
            return 1;

        if (x.SortID > y.SortID)
            return 1;
        else if (x.SortID < y.SortID)
            return -1;

        if (x.Category > y.Category)
            return 1;
        else if (x.Category < y.Category)
            return -1;

        return 0;

    }
}

[Serializable]
public class GoeMixedCheckPostParam
{
    /// <summary>
    /// Post never sets need_gold, so it stays 0 unless a caller sets it before posting; after_gold
    /// is always recomputed from it.
    /// </summary>
    public long need_gold;
    public long after_gold;
    public string itemIDListStr;
    public string itemNumListStr;
    public int recipe;
    public int comp_id;
    public int select_kouka;
    public int comp_up_id;
    public CallBack.NetWorkCallBack cb;

    // 装備合成したかどうか
    public bool post_success;

    public GoeMixedCheckPostParam()
    {
        this.need_gold = 0;
        this.after_gold = 0;
        this.itemIDListStr = string.Empty;
        this.itemNumListStr = string.Empty;
        this.recipe = 0;
        this.comp_id = 0;
        this.select_kouka = 0;
        // Post never touches comp_up_id, so the -1 default is sent unless a caller sets it first.
        this.comp_up_id = -1;
        this.cb = null;
        this.post_success = false;
    }

    /// <summary>
    /// Copies the selection from param into this object's fields, builds the material strings,
    /// derives after_gold and hands all fields to GetMixedResultData in a single call.
    /// </summary>
    public void Post(long have_gold, GoeMixedCheckParamater.GoeMixedCheckParam param)
    {
        if (param == null)
        {
            return;
        }

        string idstr = string.Empty;
        string numstr = string.Empty;
        if (param != null)
        {
            this.select_kouka = param.select_kouka;
            if (param.unionData != null)
            {
                // If unionData is null, recipe and comp_id keep whatever values they held from
                // earlier.
                this.recipe = param.unionData.union_id;
                this.comp_id = param.unionData.rid;
                if (param.unionData.material != null)
                {
                    for (int idx = 0; idx < param.unionData.material.Length; ++idx)
                    {
                        GoeMixedMaterial item = param.unionData.material[idx];
                        if (item == null)
                        {
                            continue;
                        }
                        // The ID and count are appended in the same iteration, so position N in
                        // each string refers to the same material; null and inactive materials
                        // leave no gap.
                        if (item.isActive())
                        {
                            idstr += item.mid.ToString() + ",";
                            numstr += item.mnum.ToString() + ",";
                        }
                    }
                }
            }
        }
        // Example: active materials with mid 10 and 20 and mnum 3 and 1 give "10,20," and "3,1,",
        // which are trimmed to "10,20" and "3,1". With no active materials both strings stay
        // empty, and the length check skips the Substring.
        if (idstr.Length > 0) idstr = idstr.Substring(0, idstr.Length - 1);//終端カンマを削る
        if (numstr.Length > 0) numstr = numstr.Substring(0, numstr.Length - 1);//終端カンマを削る
        this.itemIDListStr = idstr;
        this.itemNumListStr = numstr;

        // Example: have_gold 1000 and need_gold 300 give after_gold 700.
        this.after_gold = have_gold - this.need_gold;

        // Sends the fields of this object, not param, so values set directly on it, such as
        // need_gold, comp_up_id and cb, travel with the request.
        GalreBexVariable.Instance.GetMixedResultData(this.need_gold, this.after_gold, this.itemIDListStr, this.itemNumListStr, this.recipe, this.comp_id, this.select_kouka, this.comp_up_id, this.cb);
        // Set as soon as the call returns, whatever happens later through cb; the early return on
        // a null param leaves it unchanged.
        this.post_success = true;
    }
}
