/*
 * Models crafting materials and "daiseikou" result choices, and drives a scrolling grid of item
 * icons for a mixing screen. GoeMixedMaterial compares a required count against a held count,
 * optionally setting one held item aside. GoeMixedDaiseikouDataList holds one
 * GoeMixedDaiseikouData per Type slot, each with one rid2 per KoukaIndex slot; setChoice finds a
 * response id and records both indices, which getChoiceRid2 reads back. GoeMixedFrame receives a
 * list through UpdateFrame, then StartCreateItemIcon runs a coroutine that sets scroll limits,
 * places popups, and on each frame creates or recycles icons for the rows the list position makes
 * visible. RecycleItemIcon stops that coroutine and returns the icons to the pool, and the
 * remaining public methods act on whichever icons are currently in ScriptList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A required material: mid identifies it, mnum is the count needed and playerHaveNum the count
/// held; a material with mid or mnum at zero or below counts as inactive.
/// </summary>
[Serializable]
public class GoeMixedMaterial
{
  public int    mid;
  public int    mnum;
  public int    playerHaveNum;

  /// <summary>
  /// When true, one held item is set aside and left out of the count returned by getPlayerHaveNum.
  /// </summary>
  public bool itemNumSubActive;

  public GoeMixedMaterial()
  {
    this.mid    = 0;
    this.mnum   = 0;
    this.playerHaveNum = 0;
  }

  public bool isActive()
  {
    if( this.mid <= 0 || this.mnum <= 0 ){
      return false;
    }
    return true;
  }

  /// <summary>
  /// True when the held count after the set-aside is positive; with playerHaveNum 1 and
  /// itemNumSubActive set, this returns false.
  /// </summary>
  public bool isHaveMaterial()
  {
    int playerHaveNum = this.getPlayerHaveNum();
    if( playerHaveNum <= 0 ){
      return false;
    }
    return true;
  }

  /// <summary>
  /// Example: playerHaveNum 3 with itemNumSubActive gives 2; playerHaveNum 0 with it gives -1,
  /// which is clamped to 0, so the result is never negative.
  /// </summary>
  public int getPlayerHaveNum()
  {
    int playerHaveNum = 0;
    if( this.itemNumSubActive == true ){
      playerHaveNum = this.playerHaveNum - 1;
    }
    else{
      playerHaveNum = this.playerHaveNum;
    }
    if( playerHaveNum < 0 ){
      playerHaveNum = 0;
    }
    return playerHaveNum;
  }

  /// <summary>
  /// Shortfall between the required count and the usable held count, never negative: mnum 5 with 2
  /// usable gives 3, and with 7 usable gives 0. An inactive material reports 0.
  /// </summary>
  public int getPlayerNeedMaterialNum()
  {
    if( this.isActive() == false ){
      return 0;
    }
    int playerHaveNum = this.getPlayerHaveNum();
    int subNum = this.mnum - playerHaveNum;
    if( subNum < 0 ){
      subNum = 0;
    }
    return subNum;
  }

  /// <summary>
  /// True when nothing is missing, so an inactive material also counts as satisfied because its
  /// shortfall is 0.
  /// </summary>
  public bool isHaveActive()
  {
    int subNum = this.getPlayerNeedMaterialNum();
    if( subNum > 0 ){
      return false;
    }
    return true;
  }
}

/// <summary>
/// One result type's candidate rid2 values, one per KoukaIndex slot, plus the chosen slot
/// (koukaIndex) and princess sub-parameter display data.
/// </summary>
[Serializable]
public class GoeMixedDaiseikouData
{
  /// <summary>
  /// _MIN and _00 share 0 and _MAX follows _02, so _MAX equals 3 and sizes rid2; _NONE marks no
  /// choice.
  /// </summary>
  public enum KoukaIndex
  {
    _MIN  = 0,
    _00   = 0,
    _01   = 1,
    _02   = 2,
    _MAX,
    _NONE = -1,
  };

  public KoukaIndex koukaIndex      = KoukaIndex._NONE;
  public int[]      rid2;
  public int        princessSubParamTextID;
  public int        princessSubParamTextID2;
  public string     princessSubParamIconName = string.Empty;

  /// <summary>
  /// Never assigned, so it keeps int's default 0; it is both the fill value for rid2 slots and the
  /// threshold isAllActive compares against.
  /// </summary>
  private int       initValue;

  public GoeMixedDaiseikouData()
  {
    // rid2 gets three slots, each starting at initValue.
    this.rid2   = new int[(int)KoukaIndex._MAX];
    if( this.rid2 != null ){
      for( int kidx=0; kidx<this.rid2.Length; kidx++ ){
        this.rid2[kidx] = this.initValue;
      }
    }
    this.koukaIndex = KoukaIndex._NONE;
    this.princessSubParamTextID = 0;
    this.princessSubParamTextID2 = 0;
    this.princessSubParamIconName = string.Empty;
  }

  /// <summary>
  /// Reports the chosen slot only when it lies in [_MIN, _MAX); _NONE or any out-of-range value
  /// gives false with _NONE in the out parameter.
  /// </summary>
  public bool getKoukaIndex( out KoukaIndex kouka_index )
  {
    kouka_index = KoukaIndex._NONE;
    if( this.koukaIndex < KoukaIndex._MIN || this.koukaIndex >= KoukaIndex._MAX ){
      return false;
    }
    kouka_index = this.koukaIndex;
    return true;
  }

  /// <summary>
  /// On failure result_rid stays initValue; on success it is the rid2 entry at the chosen slot.
  /// </summary>
  public bool getRid2( out int result_rid )
  {
    result_rid = this.initValue;
    KoukaIndex kouka_index = KoukaIndex._NONE;
    if( this.getKoukaIndex( out kouka_index ) == false ){
      return false;
    }
    result_rid = this.rid2[(int)kouka_index];
    return true;
  }

  /// <summary>
  /// True only when every slot holds a value above initValue, that is a positive id; a null rid2
  /// also yields true.
  /// </summary>
  public bool isAllActive()
  {
    if( rid2 != null ){
      for( int rid2Idx=0; rid2Idx<this.rid2.Length; rid2Idx++ ){
        int rid = this.rid2[rid2Idx];
        if( rid <= this.initValue ){
          return false;
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Returns slot 0 whatever koukaIndex is, or initValue when rid2 is null or empty.
  /// </summary>
  public int getFirstKoukaResultItem()
  {
    if( this.rid2 != null && this.rid2.Length > 0 ){
      return this.rid2[0];
    }
    return this.initValue;
  }

  /// <summary>
  /// Asks the user status manager for the held count of the rid2 at the given slot; num must be a
  /// valid slot index because rid2 is indexed directly.
  /// </summary>
  public bool haveItemChk(KoukaIndex num)
  {
    if(GoeUserStatusManager.Instance.GetItemNumInfo(rid2[(int)num]) > 0) return true;
    return false;
  }
};

/// <summary>
/// Groups one GoeMixedDaiseikouData per Type slot with a display text id and an odds value; the
/// selected pair is TypeIndex here plus koukaIndex inside the selected entry.
/// </summary>
[Serializable]
public class GoeMixedDaiseikouDataList
{
  public enum Type
  {
    _MIN = 0,
    _A   = 0,
    _B   = 1,
    _C   = 2,
    _MAX,
    _NONE= -1,
  };

  public Type TypeIndex = Type._NONE;

  public int  daiseikou_text_id;
  public int  odds;

  public GoeMixedDaiseikouData[] data;

  private int initValue;

  /// <summary>
  /// odds starts at this value, and isDaiseikouActive treats any odds at or below -1 as unset.
  /// </summary>
  private int errorOddsValue = -1;

  public GoeMixedDaiseikouDataList()
  {
    // Three entries, one per Type from _A to _C, each filled with default data.
    this.data   = new GoeMixedDaiseikouData[(int)Type._MAX];
    if( this.data != null ){
      for( int dataIdx=0; dataIdx<this.data.Length; dataIdx++ ){
        this.data[dataIdx]  = new GoeMixedDaiseikouData();
      }
    }
    this.daiseikou_text_id  = 0;
    this.odds               = this.errorOddsValue;
    this.TypeIndex          = Type._NONE;
  }

  /// <summary>
  /// Odds of 0 counts as active; only -1 and below count as inactive.
  /// </summary>
  public bool isDaiseikouActive()
  {
    if( this.odds <= this.errorOddsValue ){
      return false;
    }
    return true;
  }

  /// <summary>
  /// Skips null entries and fails as soon as one entry has a slot at or below 0; a null data array
  /// gives true.
  /// </summary>
  public bool isDaiseikouDataAllActive()
  {
    if( this.data != null ){
      for( int dataIdx=0; dataIdx<this.data.Length; dataIdx++ ){
        GoeMixedDaiseikouData daiseikouData = this.data[dataIdx];
        if( daiseikouData == null ){
          continue;
        }
        if( daiseikouData.isAllActive() == false ){
          return false;
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Reads the first slot of data[0], ignoring both selections.
  /// </summary>
  public int getFirstTypeAndKoukaResultItem()
  {
    if( this.data != null && this.data.Length > 0 ){
      GoeMixedDaiseikouData daiseikouData = this.data[0];
      if( daiseikouData != null ){
        return daiseikouData.getFirstKoukaResultItem();
      }
    }
    return this.initValue;
  }

  /// <summary>
  /// Same range check as getKoukaIndex, applied to TypeIndex.
  /// </summary>
  public bool getType( out Type type_index )
  {
    type_index = Type._NONE;
    if( this.TypeIndex < Type._MIN || this.TypeIndex >= Type._MAX ){
      return false;
    }
    type_index = this.TypeIndex;
    return true;
  }

  /// <summary>
  /// A choice exists only if TypeIndex is in range and the entry at that index has an in-range
  /// koukaIndex.
  /// </summary>
  public bool getChoiceActive()
  {
    Type type_index = Type._NONE;
    if( this.getType( out type_index ) == false ){
      return false;
    }
    GoeMixedDaiseikouData daiseikou_data = this.getDaiseikouData( (int)type_index );
    GoeMixedDaiseikouData.KoukaIndex kouka_index = GoeMixedDaiseikouData.KoukaIndex._NONE;
    if( daiseikou_data == null || daiseikou_data.getKoukaIndex( out kouka_index ) == false ){
      return false;
    }
    return true;
  }

  /// <summary>
  /// Passes TypeIndex straight through; with _NONE (-1) the overload's range check returns null.
  /// </summary>
  public GoeMixedDaiseikouData getDaiseikouData()
  {
    return this.getDaiseikouData( (int)this.TypeIndex );
  }

  /// <summary>
  /// Null for a null or empty array or for an index outside [0, Length).
  /// </summary>
  public GoeMixedDaiseikouData getDaiseikouData( int choice_type_index )
  {
    if( this.data == null || this.data.Length <= 0 ){
      return null;
    }
    if( choice_type_index < 0 || choice_type_index >= this.data.Length ){
      return null;
    }
    return this.data[choice_type_index];
  }

  /// <summary>
  /// Checks getChoiceActive first, then reads the rid2 at the chosen Type and Kouka slots;
  /// result_rid2 stays initValue on any failure.
  /// </summary>
  public bool getChoiceRid2( out int result_rid2 )
  {
    result_rid2 = this.initValue;
    if( this.getChoiceActive() == false ){
      return false;
    }
    GoeMixedDaiseikouData daiseikou_data = this.getDaiseikouData();
    if( daiseikou_data == null || daiseikou_data.getRid2( out result_rid2 ) == false ){
      return false;
    }
    return true;
  }

  /// <summary>
  /// Scans Type slots in order and each slot's rid2 in order, stopping at the first match, so a
  /// value present twice selects its earliest position. Example: a value found at data[1].rid2[2]
  /// sets TypeIndex to _B and that entry's koukaIndex to _02. With no match nothing changes, and
  /// koukaIndex values set on other entries by earlier calls are not cleared.
  /// </summary>
  public void setChoice( int respons_rid2 )
  {
    if( this.data == null ){
      return;
    }
    for( int dataIdx=0; dataIdx<this.data.Length; dataIdx++ ){
      if( this.data[dataIdx].rid2 == null || this.data[dataIdx].rid2.Length <= 0 ){
        continue;
      }
      for( int rid2Idx=0; rid2Idx<this.data[dataIdx].rid2.Length; rid2Idx++ ){
        GoeMixedDaiseikouData daiseikou_data = this.data[dataIdx];
        if( daiseikou_data == null ){
          continue;
        }
        int rid2 = daiseikou_data.rid2[rid2Idx];
        if( rid2 != respons_rid2 ){
          continue;
        }
        // Casting the loop indices works because the Type and KoukaIndex values match array
        // positions 0 to 2.
        this.TypeIndex                  = (Type)dataIdx;
        daiseikou_data.koukaIndex       = (GoeMixedDaiseikouData.KoukaIndex)rid2Idx;
        return;
      }
    }
  }
}

/// <summary>
/// Component that fills ListBase with pooled item icons laid out in a grid, with two layouts
/// selected by GUIType: 0 for a horizontal screen, 1 for a vertical one.
/// </summary>
public class GoeMixedFrame : MonoBehaviour
{
  public GameObject   ListBase;

  public GameObject   IconPrefab;
  public GameObject   ZokuseiPlatePrefab;
  public GameObject   CostOffPrefab;

  public UIPanel      Panel;
  public UIPanel      BGPanel;

  /// <summary>
  /// Per-layout spacing in units; index 0 is the horizontal layout and 1 the vertical, matching
  /// GUIType.
  /// </summary>
  public int[]        XOffset           = { 148, 184 };
  public int[]        YOffset           = { 148, 148 };

  /// <summary>
  /// Columns per row in each layout.
  /// </summary>
  public int[]        XListNum          = { 4, 2 };
  /// <summary>
  /// Passed as the row count to GetDrawIconIndex when deciding which icons should exist.
  /// </summary>
  private int[]       CreateAreaYnum    = { 5, 7 };
  /// <summary>
  /// Passed to SetScrollBar as the visible row count for each layout.
  /// </summary>
  public float[]      YListNum          = { 2.5f, 4.0f };

  public Vector2      RageLimitScale    = new Vector2( 120.0f, 120.0f );

  public Vector3      PlatePosH         = new Vector3( 0.0f, 35.0f, -100.0f );
  public Vector3      PlatePosV         = new Vector3( 0.0f, 270.0f, -100.0f );

  /// <summary>
  /// When true, icons, popups and the visible-row offset all shift down by 65 units.
  /// </summary>
  private bool        openRank6         = true;

  /// <summary>
  /// Clip rectangles applied to Panel by UpdatePanel, one per screen orientation.
  /// </summary>
  public  Vector4     PanelClipeRangeH  = new Vector4( 0.0f, 25.0f, 630.0f, 340.0f );
  public  Vector4     PanelClipeRangeV  = new Vector4( 0.0f, 10.0f, 400.0f, 710.0f );

  public  GoeMixedScene        goeMixedScene;

  public GoeRangeSpecification Range;
 
  public UIScrollBar           ScrollBar;
  public GoeScrollBarController ScrollBarController;

  public GoeCalcIconRowArea    goeCalcIconRowArea = new GoeCalcIconRowArea();

  /// <summary>
  /// ItemList is the sorted source list; ScriptList holds the icons currently created; dicItemIcon
  /// maps list index to icon so each index is created once and can be recycled on its own.
  /// </summary>
  private List<GoeMixedRecipeItemSortClass>  ItemList   = new List<GoeMixedRecipeItemSortClass>();
  private List<GoeItemIcon>     ScriptList = new List<GoeItemIcon>();
  private Dictionary<int, GoeItemIcon>  dicItemIcon = new Dictionary<int, GoeItemIcon>();

  public Vector3     StartPos;

  private int        GUIType;
  public bool        TapAll;
  public bool        TapRank;

  /// <summary>
  /// Set while RecycleItemIcon runs; CreateItemIcon waits one frame if it starts while this is set.
  /// </summary>
  private bool       nowRecycle;

  private GameObject ZokuseiPlate;

  /// <summary>
  /// Popups and their components are kept side by side: RecipeEventPopUp objects are destroyed on
  /// recycle, and MenuScrList is what SetRecipePerLable toggles.
  /// </summary>
  private List<GameObject> RecipeEventPopUp = new List<GameObject>();
  private List<GoeCostOffPopUp> MenuScrList = new List<GoeCostOffPopUp>();

  private bool       DrawRecipeEvent = true;

  /// <summary>
  /// Range's starting local position, restored each time icon creation starts.
  /// </summary>
  private Vector3    DedaultListPos;

  /// <summary>
  /// Fixed in Awake from the two patch flags; it enables the label timer in Update.
  /// </summary>
  private bool       isAnime;

  void Awake()
  {
    // Captured in Awake, before any scrolling moves Range.
    this.DedaultListPos     = this.Range.transform.localPosition;

    if (GoeDynamicStatusManager.Instance.RecipeDropUpPatch || GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch)
    {
        isAnime = true;
    }
    else
    {
        isAnime = false;
    }
  }

  public void ReleaseFrame()
  {
    this.RecycleItemIcon();
  }

  /// <summary>
  /// Must run before StartCreateItemIcon, since the coroutine reads GUIType and ItemList. Sorting
  /// works on the caller's list object itself because ItemList holds that reference. For
  /// recipe-item categories a new attribute plate is instantiated under Range on each call.
  /// </summary>
  public void UpdateFrame( List<GoeMixedRecipeItemSortClass> list, int category )
  {
    this.GUIType  = 0;
    if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ){
      this.GUIType  = 1;
    }
    this.ItemList   = list;

    if( this.ItemList != null ){
      this.ItemList.Sort();

      if( this.goeMixedScene == null ){
        return;
      }
      if( this.goeMixedScene.isMixedRecipeItemCategory( category ) == true ){
        this.openRank6  = true;
        this.ZokuseiPlate = GameObject.Instantiate( this.ZokuseiPlatePrefab );
        if( this.ZokuseiPlate != null ){
          this.ZokuseiPlate.transform.parent      = this.Range.transform;
          this.ZokuseiPlate.transform.localScale  = Vector3.one;
          if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ){
            this.ZokuseiPlate.transform.localPosition = this.PlatePosH;
          }
          else{
            this.ZokuseiPlate.transform.localPosition = this.PlatePosV;
          }
          int  baseCategory               = category;
          bool zokusei_plate_active       = false;
          bool is_princess_accse_category = false;
          bool is_stone_book_mode         = false;
          bool is_upgrade_stone_mode      = false;
          bool is_search_assistance_mode  = false;
          // The three special categories skip base-category mapping and each turn on one mode
          // flag; other categories are mapped to a base category, which decides whether the plate
          // is active.
          if( this.goeMixedScene.isMixedRecipeItemCategoryStoneBook( baseCategory ) == false &&
              this.goeMixedScene.isMixedRecipeItemCategoryUpGradeStone( baseCategory ) == false &&
              this.goeMixedScene.isMixedRecipeItemCategorySearchAssistance( baseCategory ) == false ){
            baseCategory                    = this.goeMixedScene.getRecipeItemCategoryToBaseCategory( baseCategory );
            zokusei_plate_active            = this.goeMixedScene.getMixsedRecipeZokuseiItem( baseCategory );
            // The princess check uses the original category, not the mapped base one.
            is_princess_accse_category      = this.goeMixedScene.isMixedRecipeItemCategoryPrincessAccse( category );
          }
          else{
            if( this.goeMixedScene.isMixedRecipeItemCategoryStoneBook( baseCategory ) == true ){
              is_stone_book_mode  = true;
            }
            else
            if( this.goeMixedScene.isMixedRecipeItemCategoryUpGradeStone( baseCategory ) == true ){
              is_upgrade_stone_mode = true;
            }
            else{
              is_search_assistance_mode = true;
            }
          }
          GoeZokuseiPlate zokuseiPlateComponent = this.ZokuseiPlate.GetComponent<GoeZokuseiPlate>();
          if( zokuseiPlateComponent != null ){
            zokuseiPlateComponent.SetZokusei2( baseCategory, zokusei_plate_active, is_princess_accse_category, is_stone_book_mode, is_upgrade_stone_mode, is_search_assistance_mode );
          }
        }
      }
    }
  }

  /// <summary>
  /// Stops the coroutine before pooling icons so none are created while the collections are being
  /// cleared.
  /// </summary>
  public void RecycleItemIcon()
  {
    this.nowRecycle     = true;

    // Passes the name because StartCreateItemIcon started the coroutine by name, and Unity's
    // StopCoroutine(string) only stops coroutines started that way.
    this.StopCoroutine( "CreateItemIcon" );

    for( int idx=0; idx<this.ScriptList.Count; idx++ ) {
      GoeIconPoolManager.Instance.RecycleItemIcon( this.ScriptList[idx].gameObject );
    }

    this.ScriptList.Clear();

    this.dicItemIcon.Clear();

    // Popups are destroyed rather than pooled because they were made with Instantiate.
    for( int idx = 0; idx < this.RecipeEventPopUp.Count; ++idx )
        GameObject.DestroyObject( this.RecipeEventPopUp[idx] );

    this.RecipeEventPopUp.Clear();

    this.MenuScrList.Clear();

    this.nowRecycle     = false;
  }

  public void StartCreateItemIcon()
  {
    this.MixedFrameStartCoroutine( "CreateItemIcon" );
  }

  /// <summary>
  /// Sets the scroll range, places popups, then loops forever, creating icons for rows that come
  /// into view and recycling those that leave; only StopCoroutine through RecycleItemIcon, or
  /// deactivating the object, ends it.
  /// </summary>
  public IEnumerator CreateItemIcon()
  {
    if( this.nowRecycle == true ){
      yield return(new WaitForEndOfFrame());
    }
    if( this.ItemList == null ) {
      // With no list, the scroll bar is hidden and no icons are made.
      this.ScrollBar.alpha = 0.0f;

      yield break;
    }

    // Range checking stays off while its limits are cleared and rebuilt, then is turned back on.
    this.Range.StopCheckRange   = true;
    this.Range.transform.localPosition  = this.DedaultListPos;
    Vector3[]  limit            = new Vector3[4];
    // The limit points come from the first and last item positions; entries 0 and 3 are the same
    // point, as are 1 and 2.
    limit[0]  = CreatePosition( 0,                      false, false );
    limit[1]  = CreatePosition( this.ItemList.Count-1,  this.openRank6, false );  // 6レアあったら位置変更
    limit[2]  = CreatePosition( this.ItemList.Count-1,  this.openRank6, false );  // 6レアあったら位置変更
    limit[3]  = CreatePosition( 0,                      false, false );
    CallBack.RangeCallBack    cb = new CallBack.RangeCallBack( this.RangeCallBack );
    this.Range.cb               = cb;
    this.Range.SetLimitClear();
    this.Range.SetLimitPos( limit, this.RageLimitScale.x, this.RageLimitScale.y );
    this.Range.StopCheckRange   = false;

    int cnt     = ItemList.Count;
    // Row count rounded up: 10 items in 4 columns gives 2 full rows plus a partial one, so 3.
    int total   = cnt / this.XListNum[this.GUIType];
    if( cnt % this.XListNum[this.GUIType] != 0 ) {
      total++;
    }

    ScrollBarController.SetScrollBar( ListBase.transform, ScrollBar, YListNum[GUIType], total, false, Range.GetLimitPos(false));

    int  oldPos       = int.MinValue;
    int  oldStart     = 0;
    int  oldEnd       = 0;
    int  iconYOffset  = Mathf.Abs( this.YOffset[this.GUIType] );
    int  xNum         = this.XListNum[this.GUIType];
    int  yNum         = this.CreateAreaYnum[this.GUIType];
    // Row visibility is measured from the default list y, shifted by 65 when openRank6 holds,
    // matching the shift in CreatePosition.
    int  listPosOffset= (int)this.DedaultListPos.y;
    if( this.openRank6 == true ){
      listPosOffset += 65;
    }

    // Popups are made up front for every item with a nonzero drop_up or pro_up value, not only
    // visible ones, and scrolling does not recycle them.
    if (GoeDynamicStatusManager.Instance.RecipeDropUpPatch || GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch)
    {
        for( int idx = 0; idx < ItemList.Count; ++idx )
        {
            GoeMixedRecipeItemSortClass  Class = ItemList[idx];

            int drop = 0;
            int success = 0;

            if (GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch)
            {
                // success comes from table "mst_item_unions" column "pro_up" and drop from
                // "mixed_itemdatas" column "drop_up", both keyed by itemId; each stays 0 when its
                // row or column is absent.
                GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mst_item_unions");

                if (tdata.ContainsId(Class.itemId))
                {
                    if (tdata.ContainsKey("pro_up"))
                    {
                        success = tdata.GetIntFromId(Class.itemId, "pro_up");
                    }
                }
            }
            
            if (GoeDynamicStatusManager.Instance.RecipeDropUpPatch)
            {
                GoeTableData tdata2 = GoeDataTableManager.Instance.GetTableData("mixed_itemdatas");

                if (tdata2.ContainsId(Class.itemId))
                {
                    if (tdata2.ContainsKey("drop_up"))
                    {

                        drop = tdata2.GetIntFromId(Class.itemId, "drop_up");

                    }
                }
            }

            if (drop != 0 || success != 0)
            {
                GameObject Popup = GameObject.Instantiate(CostOffPrefab);

                if (Popup != null)
                {
                    Popup.transform.parent = ListBase.transform;
                    // With ispopup set, the popup sits 100 units lower in z than an icon at the
                    // same index.
                    Popup.transform.localPosition = CreatePosition(idx, openRank6, true);
                    Popup.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

                    GoeCostOffPopUp Scr = Popup.GetComponent<GoeCostOffPopUp>();

                    Scr.SetRecipeEvent(drop,success, false,true);

                    RecipeEventPopUp.Add(Popup);
                    MenuScrList.Add(Scr);
                }
            }
        }
    }

    // oldPos starts at int.MinValue, so the first pass always computes the visible range.
    while(true)
    {
      int  newPos       = (int)this.ListBase.transform.localPosition.y;
      // Position is truncated to int, so nothing is recomputed until the list moves by a whole
      // unit.
      if( oldPos == newPos ){
        yield return(new WaitForEndOfFrame());
        continue;
      }

      int  newStart     = 0;
      int  newEnd       = 0;
      this.goeCalcIconRowArea.GetDrawIconIndex( ref newStart, ref newEnd, newPos, listPosOffset, iconYOffset, xNum, yNum, this.ItemList.Count );
      // Scrolling within the same rows changes no icons.
      if( oldStart == newStart && oldEnd == newEnd ){
        yield return(new WaitForEndOfFrame());
        continue;
      }

      // Delete runs before create, and both compare the old range with the new one to find which
      // indices left and which entered.
      this.DeleteDisableIcon( newStart, newEnd, oldStart, oldEnd );
      this.CreateEnableIcon( newStart, newEnd, oldStart, oldEnd );

      // The old values update only after the icons change, so the next comparison is against what
      // is actually shown.
      oldPos    = newPos;
      oldStart  = newStart;
      oldEnd    = newEnd;

      yield return(new WaitForEndOfFrame());
    }
  }

  /// <summary>
  /// GoeCalcIconRowArea returns a half-open range [deleteStart, deleteEnd); both left at -1 means
  /// nothing to delete.
  /// </summary>
  private void DeleteDisableIcon( int newStart, int newEnd, int oldStart, int oldEnd )
  {
    int deleteStart   = -1;
    int deleteEnd     = -1;
    this.goeCalcIconRowArea.GetDeleteIconIndex( ref deleteStart, ref deleteEnd, newStart, newEnd, oldStart, oldEnd );

    if( deleteStart < 0 && deleteEnd < 0 ){
      return;
    }

    for( int dIdx=deleteStart; dIdx<deleteEnd; dIdx++ ){
      this.DeleteIconFromIndex( dIdx );
    }
  }

  /// <summary>
  /// Same half-open range for creation; when both stay at -1 the loop does not run.
  /// </summary>
  private void CreateEnableIcon( int newStart, int newEnd, int oldStart, int oldEnd )
  {
    int createStart = -1;
    int createEnd   = -1;
    this.goeCalcIconRowArea.GetCreateIconIndex( ref createStart, ref createEnd, newStart, newEnd, oldStart, oldEnd );
    for( int cIdx=createStart; cIdx<createEnd; cIdx++ ){
      this.CreateIconFromIndex( cIdx );
    }
  }

  /// <summary>
  /// Skips indices that are already shown, so overlapping ranges never create duplicates.
  /// </summary>
  private void CreateIconFromIndex( int index )
  {
    if( this.dicItemIcon.ContainsKey( index ) == true ){
      return;
    }

    GoeMixedRecipeItemSortClass  Class = this.ItemList[index];
    if( Class == null ){
      return;
    }

    int   use   = 0;
    if( this.goeMixedScene != null ){
      use = this.goeMixedScene.mixedRecipeItemUseNum;
    }
    int         itemId  = Class.itemId;
    // The icon comes from the pool and gets the scene's current mixedRecipeItemUseNum as its use
    // count, or 0 without a scene.
    GameObject  obj   = GoeIconPoolManager.Instance.CreateItemIcon( itemId, false, false, 0, Class.itemNum, use, false, this.ListBase.transform, false, true );
    if( obj == null ){
      return;
    }
    obj.transform.parent           = this.ListBase.transform;
    obj.transform.localPosition    = CreatePosition( index, this.openRank6, false );
    obj.transform.localScale       = new Vector3( 1.2f, 1.2f, 1.0f );
    GoeItemIcon    item_icon = obj.GetComponent<GoeItemIcon>();
    if( item_icon != null ){
      item_icon.DisableZIcon();
      // A press is sent to the scene's SceneTap and a click to this object's IconClick, both by
      // message name.
      item_icon.SetIconDown( this.goeMixedScene.gameObject, "SceneTap" );
      item_icon.SetIconClick( gameObject, "IconClick" );
      item_icon.SetDisableUse( true );
      item_icon.DisableMaxSprite();

      item_icon.setEnableUnion( GoeGenericFunction.Instance.CheckItemCanBeCreated(itemId) );
    }

    // ScriptList and dicItemIcon must stay in step, and DeleteIconFromIndex removes from both.
    if( this.ScriptList != null ){
      this.ScriptList.Add( item_icon );
    }

    if( this.dicItemIcon != null ){
      this.dicItemIcon[index] = item_icon;
    }
  }

  /// <summary>
  /// Indices that are not shown are ignored; otherwise the icon leaves both collections before
  /// going back to the pool.
  /// </summary>
  private void DeleteIconFromIndex( int index )
  {
    if( this.dicItemIcon.ContainsKey( index ) == false ){
      return;
    }

    GoeItemIcon  delIcon = this.dicItemIcon[index];
    this.ScriptList.Remove( delIcon );
    this.dicItemIcon.Remove( index );

    GoeIconPoolManager.Instance.RecycleItemIcon( delIcon.gameObject );
  }

  /// <summary>
  /// Grid position from StartPos: column index%columns times XOffset to the right, row
  /// index/columns times YOffset downward. Example, horizontal layout with 4 columns and spacing
  /// 148: index 5 is column 1, row 1, so StartPos plus 148 in x and minus 148 in y, then minus 65
  /// more in y when openRank6 holds.
  /// </summary>
  public Vector3 CreatePosition( int index, bool openRank6, bool ispopup )
  {
    Vector3 position = StartPos;
    position.x += XOffset[ GUIType ]*( index%XListNum[GUIType] );
    position.y -= YOffset[ GUIType ]*( index/XListNum[GUIType] );

    if( openRank6 == true ){
        position.y -= 65.0f;
    }

    if (ispopup)
    {
        position.z -= 100.0f;
    }

    return position;
  }

  /// <summary>
  /// _state enables or disables Panel and Range checking together; enabling also sets alpha
  /// clipping with the orientation's clip range. scroll false hides the bar whatever _state is.
  /// </summary>
  public void UpdatePanel( bool _state, bool scroll )
  {
    if( Panel != null )
    {
      Panel.enabled   = _state;
    }
    if( scroll == false && ScrollBar != null ){
      ScrollBar.alpha = 0.0f;
    }

    if( _state == true && this.Panel != null ){
      this.Panel.clipping   = UIDrawCall.Clipping.AlphaClip;
      if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ){
        this.Panel.clipRange    = this.PanelClipeRangeH;
      }
      else{
        this.Panel.clipRange    = this.PanelClipeRangeV;
      }
    }

    if( _state == true ){
      this.Range.StopCheckRange   = false;
    }
    else{
      this.Range.StopCheckRange   = true;
    }
  }

  /// <summary>
  /// Checks every created icon and clears TapRank; icons created later by scrolling are not changed
  /// here.
  /// </summary>
  public void AllSelctItem()
  {
    this.TapAll     = true;
    if( this.TapRank == true ){
      this.TapRank    = false;
    }
    for( int cnt=0; cnt<this.ScriptList.Count; cnt++ ) {
      GoeItemIcon  script   = this.ScriptList[cnt];
      if( script == null ){
        continue;
      }
      script.CheckIconSet( true );
    }
  }

  public void AllEraseItem()
  {
    this.TapAll     = false;
    for( int cnt=0; cnt<this.ScriptList.Count; cnt++ ) {
      GoeItemIcon  script   = this.ScriptList[cnt];
      if( script == null ){
        continue;
      }
      script.CheckIconSet( false );
    }
  }

/// <summary>
/// Ignored while TapAll is set; checks created icons whose itemdatas rank is 1 or lower and whose
/// category passes CategoryCheck.
/// </summary>
public void RankSelctItem()
  {
    if( this.TapAll == false )
    {
      this.TapRank    = true;

      GoeTableData itemtdata = GoeDataTableManager.Instance.GetTableData("itemdatas");

      for (int cnt = 0; cnt < this.ScriptList.Count; cnt++)
      {
          GoeItemIcon script = this.ScriptList[cnt];
          if (script == null)
          {
              continue;
          }
          if (itemtdata.ContainsId(script.iconId) == false)
          {
              continue;
          }
          {
              int category = itemtdata.GetIntFromId(script.iconId, "category");
              int rank = itemtdata.GetIntFromId(script.iconId, "rank");

              if (rank <= 1 && GoeGenericFunction.Instance.CategoryCheck(category))
              {
                  script.CheckIconSet(true);
              }
          }
      }
    }
  }

  /// <summary>
  /// Unchecks the same low-rank icons that RankSelctItem checks, and is likewise ignored while
  /// TapAll is set.
  /// </summary>
  public void RankEraseItem()
  {
    if( this.TapAll == false )
    {
        this.TapRank = false;

        GoeTableData itemtdata = GoeDataTableManager.Instance.GetTableData("itemdatas");

        for (int cnt = 0; cnt < this.ScriptList.Count; cnt++)
        {
            GoeItemIcon script = this.ScriptList[cnt];
            if (script == null)
            {
                continue;
            }
            if (itemtdata.ContainsId(script.iconId) == false)
            {
                continue;
            }

            {
                int category = itemtdata.GetIntFromId(script.iconId, "category");
                int rank = itemtdata.GetIntFromId(script.iconId, "rank");

                if (rank <= 1 && GoeGenericFunction.Instance.CategoryCheck(category))
                {
                    script.CheckIconSet(false);
                }
            }
        }
    }
  }

  /// <summary>
  /// Refreshes the held and use counts of created icons that have inventory info and an itemdatas
  /// row.
  /// </summary>
  public void AllUpdateNum() {

    GoeTableData itemtdata = GoeDataTableManager.Instance.GetTableData("itemdatas");

    for( int cnt=0; cnt<this.ScriptList.Count; cnt++ ) {
      GoeItemIcon  script   = this.ScriptList[cnt];
      if( script == null ){
        continue;
      }

      GoeInventoryInfo InvInfo = GoeUserStatusManager.Instance.GetItemInfo(script.iconId);

      if (InvInfo == null)
      {
          continue;
      }

      if (itemtdata.ContainsId(script.iconId) == false)
      {
          continue;
      }

      {
              int category = itemtdata.GetIntFromId(script.iconId, "category");
              int have = 0;
              int use = 0;
              // Categories passing UpgradeCategoryCheck show the full held count; others show one
              // fewer, so holding 3 shows 2.
              if (GoeGenericFunction.Instance.UpgradeCategoryCheck(category))
              {
                have = InvInfo.itemNum;
              }
              else
              {
                have = InvInfo.itemNum - 1;
              }

              // use is the Num of the scene's recipe entry for this item id, or 0 when the id is
              // not in that dictionary.
              Dictionary<int, GoeMixedRecipeItem> mixedRecipeCategoryList = this.goeMixedScene.GetMixedRecipeCategoryList();

              if (mixedRecipeCategoryList.ContainsKey(script.iconId))
              {

                  GoeMixedRecipeItem mixedItem = mixedRecipeCategoryList[script.iconId];

                  if (mixedItem != null)
                  {
                      use = mixedItem.Num;
                  }
              }

              script.SetHaveNum(have);
              script.SetUseNum(use);
      }
    }
  }


  public void AllUpdateIcon()
  {
    GoeTableData itemtdata = GoeDataTableManager.Instance.GetTableData("itemdatas");

    for (int cnt = 0; cnt < this.ScriptList.Count; cnt++)
    {
      GoeItemIcon script = this.ScriptList[cnt];

      if (script == null)
      {
        continue;
      }

      GoeInventoryInfo InvInfo = GoeUserStatusManager.Instance.GetItemInfo(script.iconId);

      if (InvInfo == null)
      {
        continue;
      }

      if (itemtdata.ContainsId(script.iconId) == false)
      {
        continue;
      }

      script.setEnableTargetIcon();
    }
  }

  /// <summary>
  /// Linear search over created icons; returns the first with a matching iconId, or null, which
  /// includes an item whose icon is scrolled out of view.
  /// </summary>
  public GoeItemIcon GetSelectShopIcon(int id)
  {
    GoeItemIcon Script = null;
    for (int cnt = 0; cnt < this.ScriptList.Count; cnt++)
    {

      GoeItemIcon script = this.ScriptList[cnt];
      if (script == null)
      {
        continue;
      }

      if (script.iconId == id)
      {
        Script = script;
        return Script;
      }
    }
    return Script;
  }

  /// <summary>
  /// Ignored unless the scene exists and both TapCheck and isTapTimeAndPosCheck pass; when the
  /// selection changes, plays a sound, turns off colliders and opens the recipe check.
  /// </summary>
  public void IconClick( GameObject gameobj )
  {
    if( gameobj == null ){
      return;
    }

    if( this.goeMixedScene == null ){
      return;
    }

    if(this.goeMixedScene.TapCheck() == false)
    {
        return;
    }

    if (this.goeMixedScene.isTapTimeAndPosCheck() == false)
    {
        return;
    }

    GoeItemIcon  script   = gameobj.GetComponent< GoeItemIcon >();
    if( script == null ){
      return;
    }

    int   itemId  = script.iconId;
    bool  change  = this.goeMixedScene.updateSelectMixedRecipeItemData( itemId );
    if( change == true ){
      GoeSoundManager2.Instance.PlayAssetSe( "P_SE01_003", 1.0f, 1.0f );

      // This also disables the scene's colliders, because SetItemIconCollider passes true for
      // goe_mixed_scene.
      this.SetItemIconCollider( false );

      this.goeMixedScene.setRecipeCheckActive( true, itemId, false );
    }
  }

  /// <summary>
  /// Follows the IconClick selection path without the tap checks or sound, then clears the appeal
  /// id and the return-to-map flag on the dynamic status manager whatever the outcome.
  /// </summary>
  public void IconTapProcessingStartup( int id, bool isBackWorldMap ) {
    int   itemId  = id;
    bool  change  = this.goeMixedScene.updateSelectMixedRecipeItemData( itemId );
    if( change == true ){
      this.SetItemIconCollider( false );
      this.goeMixedScene.setRecipeCheckActive( true, itemId, isBackWorldMap );
    }
    GoeDynamicStatusManager.Instance.ItemMixedAppealID  = 0;
    GoeDynamicStatusManager.Instance.IsBackWorldMapFromMixedCheck = false;
  }
  
  /// <summary>
  /// true stops range checking, the opposite of what _state means in UpdatePanel.
  /// </summary>
  public void UpdateCheckRange( bool _state )
  {
      Range.StopCheckRange = _state;
  }

  /// <summary>
  /// Any range event other than NONE is forwarded to the scene.
  /// </summary>
  public void RangeCallBack( GoeRangeSpecification.TYPE type )
  {
    if( type != GoeRangeSpecification.TYPE.NONE ){
      this.goeMixedScene.RangeCallBack();
    }
  }

  public List< GoeMixedRecipeItemSortClass > GetItemList()
  {
    return( ItemList );
  }

  /// <summary>
  /// Does nothing on an inactive GameObject, since Unity cannot start coroutines there.
  /// </summary>
  void MixedFrameStartCoroutine( string func )
  {
    if( this.gameObject.active == false ) {
      return;
    }
    this.StartCoroutine( func );
  }

  public void SetItemIconCollider( bool sw )
  {
    this.SetItemIconColliderBase( sw, true );
  }

  /// <summary>
  /// With goe_mixed_scene false, only this frame's icon colliders change.
  /// </summary>
  public void SetItemIconColliderBase( bool sw, bool goe_mixed_scene )
  {
    if( this.ScriptList == null ||
        this.ScriptList.Count <= 0 ) {
      return;
    }

    for( int cnt=0; cnt<this.ScriptList.Count; cnt++ ) {
      GoeItemIcon  script = this.ScriptList[cnt];
      if( script == null ){
        continue;
      }
      if( script.bCollider == null ){
        continue;
      }
      script.bCollider.enabled  = sw;
    }

    if( goe_mixed_scene == true ){
      if( this.goeMixedScene != null ){
        this.goeMixedScene.SetAllCollider( sw );
      }
    }
  }

  /// <summary>
  /// Flips DrawRecipeEvent and passes the new value to every popup component.
  /// </summary>
  public void SetRecipePerLable()
  {
      if( this.DrawRecipeEvent == true )
      {
          this.DrawRecipeEvent = false;
      }
      else
      {
          this.DrawRecipeEvent = true;
      }
      
      for (int i = 0; i < this.MenuScrList.Count; i++)
      {
          this.MenuScrList[i].SetRecipePerLable(DrawRecipeEvent);
      }
  }
  
  private float Cnt;

  /// <summary>
  /// With isAnime set, toggles the popup labels each time accumulated frame time reaches 1.1
  /// seconds; Cnt resets to 0, so any time beyond 1.1 is dropped.
  /// </summary>
  void Update()
  {
      if (isAnime)
      {
          Cnt += Time.deltaTime;

          if (Cnt >= 1.1f)
          {
              Cnt = 0;

              SetRecipePerLable();
          }
      }
  }

  // デバッグ用ダミー登録
  public  int   debugItemId = 10000;

}
