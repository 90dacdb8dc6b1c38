/*
 * Builds and scrolls a filtered, pooled list of achievement rows, and supplies comparers that
 * order achievement records. The comparers rank records by a category position taken from one of
 * the static sort arrays, then by item id, then by myRecordSort. The window gets an already sorted
 * ArrayList through SetUseSortedList, and CreateListCoroutine filters it by the selected tab. It
 * keeps row objects only for the indices in view, taking them from
 * GoeAchievementListContentsPoolManager and handing them back to it. Init must run before
 * CreateList, because Init records the list's starting position, which each rebuild restores.
 * Touch events from BriterenInputManager drag or flick the list only while a press that began on
 * the drag area is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Orders records by myRecordSort alone, ascending. A null argument sorts before any record. A
/// non-null argument that is not an AchievementListContents yields null from the as-cast, so the
/// field read throws.
/// </summary>
public class GoeAchievementSortClass : IComparer 
{
    //比較。
    public int Compare(object x, object y) 
    {
    
        if (x == null && y == null) return 0;
        if (x == null)   return -1;
        if (y == null)   return 1;

        //昇順
        AchievementListContents _xData = x as AchievementListContents;
        AchievementListContents _yData = y as AchievementListContents;

        int _xSort = _xData.myRecordSort;
        int _ySort = _yData.myRecordSort;

        // Equal keys return 0, so ties compare as equal and Compare(a, a) is zero.
        if (_xSort < _ySort) return -1;
        if (_xSort > _ySort) return 1;
        return 0;
    }
}

/// <summary>
/// Orders records ascending by three keys in turn: category rank, item id, then myRecordSort. Ranks
/// come from TicketSort, so the listed numeric categories come first, followed by equip items,
/// upgrade stones and titles. For example, category 249 ranks 3 and Title ranks 7, so a record in
/// category 249 goes before one mapped to Title.
/// </summary>
public class GoeAchievementRewardTicketSortClass : IComparer 
{
    //比較。
    public int Compare(object x, object y) 
    {
    
        if (x == null && y == null) return 0;
        if (x == null)   return -1;
        if (y == null)   return 1;

        //昇順
        AchievementListContents _xData = x as AchievementListContents;
        AchievementListContents _yData = y as AchievementListContents;

        int _xSort = _xData.myRecordSort;
        int _ySort = _yData.myRecordSort;

        int _xItemId = _xData.myRecordItemId1;
        int _yItemId = _yData.myRecordItemId1;

        // The category is read from the item table for both arguments on every comparison.
        int _xCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _xItemId, "category");
        int _yCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _yItemId, "category");

        // Replaces the raw category with its position in TicketSort, or with 100 when it is not
        // listed, so unlisted categories sort after every listed one.
        _xCategory = GoeAchievementListWindow.CheckSortCategory(_xCategory, _xItemId, GoeAchievementListWindow.TicketSort);
        _yCategory = GoeAchievementListWindow.CheckSortCategory(_yCategory, _yItemId, GoeAchievementListWindow.TicketSort);

        //カテゴリ順に並び替え
        if (_xCategory < _yCategory) return -1;
        if (_xCategory > _yCategory) return 1;

        //アイテムID順に並び替え
        if (_xItemId < _yItemId) return -1;
        if (_xItemId > _yItemId) return 1;

        //進捗順に並び替え
        if (_xSort < _ySort) return -1;
        if (_xSort > _ySort) return 1;
        return 0;
    }
}
/// <summary>
/// Uses the same keys as the ticket comparer but ranks them by ItemSort, which puts equip items and
/// upgrade stones before the listed numeric categories.
/// </summary>
public class GoeAchievementRewardItemSortClass : IComparer 
{
    //比較。
    public int Compare(object x, object y) 
    {
        if (x == null && y == null) return 0;
        if (x == null)   return -1;
        if (y == null)   return 1;

        //昇順
        AchievementListContents _xData = x as AchievementListContents;
        AchievementListContents _yData = y as AchievementListContents;

        int _xSort = _xData.myRecordSort;
        int _ySort = _yData.myRecordSort;

        int _xItemId = _xData.myRecordItemId1;
        int _yItemId = _yData.myRecordItemId1;

        int _xCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _xItemId, "category");
        int _yCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _yItemId, "category");

        _xCategory = GoeAchievementListWindow.CheckSortCategory(_xCategory, _xItemId, GoeAchievementListWindow.ItemSort);
        _yCategory = GoeAchievementListWindow.CheckSortCategory(_yCategory, _yItemId, GoeAchievementListWindow.ItemSort);

        //カテゴリ順に並び替え
        if (_xCategory < _yCategory) return -1;
        if (_xCategory > _yCategory) return 1;

        //アイテムID順に並び替え
        if (_xItemId < _yItemId) return -1;
        if (_xItemId > _yItemId) return 1;

        //進捗順に並び替え
        if (_xSort < _ySort) return -1;
        return 1;
    }
}

/// <summary>
/// Uses the same keys ranked by UpgradeSort, so upgrade stones come first and equip items and
/// titles come last.
/// </summary>
public class GoeAchievementRewardUpgradeSortClass : IComparer 
{
    //比較。
    public int Compare(object x, object y) 
    {
    
        if (x == null && y == null) return 0;
        if (x == null)   return -1;
        if (y == null)   return 1;

        //昇順
        AchievementListContents _xData = x as AchievementListContents;
        AchievementListContents _yData = y as AchievementListContents;

        int _xSort = _xData.myRecordSort;
        int _ySort = _yData.myRecordSort;

        int _xItemId = _xData.myRecordItemId1;
        int _yItemId = _yData.myRecordItemId1;

        int _xCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _xItemId, "category");
        int _yCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _yItemId, "category");

        _xCategory = GoeAchievementListWindow.CheckSortCategory(_xCategory, _xItemId, GoeAchievementListWindow.UpgradeSort);
        _yCategory = GoeAchievementListWindow.CheckSortCategory(_yCategory, _yItemId, GoeAchievementListWindow.UpgradeSort);

        //カテゴリ順に並び替え
        if (_xCategory < _yCategory) return -1;
        if (_xCategory > _yCategory) return 1;

        //アイテムID順に並び替え
        if (_xItemId < _yItemId) return -1;
        if (_xItemId > _yItemId) return 1;

        //進捗順に並び替え
        if (_xSort < _ySort) return -1;
        return 1;
    }
}

/// <summary>
/// Uses the same keys ranked by TitleSort, so records that CheckSortCategory maps to Title head the
/// list.
/// </summary>
public class GoeAchievementRewardTitleSortClass : IComparer 
{
    //比較。
    public int Compare(object x, object y) 
    {
    
        if (x == null && y == null) return 0;
        if (x == null)   return -1;
        if (y == null)   return 1;

        //昇順
        AchievementListContents _xData = x as AchievementListContents;
        AchievementListContents _yData = y as AchievementListContents;

        int _xSort = _xData.myRecordSort;
        int _ySort = _yData.myRecordSort;

        int _xItemId = _xData.myRecordItemId1;
        int _yItemId = _yData.myRecordItemId1;

        int _xCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _xItemId, "category");
        int _yCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _yItemId, "category");

        _xCategory = GoeAchievementListWindow.CheckSortCategory(_xCategory, _xItemId, GoeAchievementListWindow.TitleSort);
        _yCategory = GoeAchievementListWindow.CheckSortCategory(_yCategory, _yItemId, GoeAchievementListWindow.TitleSort);

        //カテゴリ順に並び替え
        if (_xCategory < _yCategory) return -1;
        if (_xCategory > _yCategory) return 1;

        //アイテムID順に並び替え
        if (_xItemId < _yItemId) return -1;
        if (_xItemId > _yItemId) return 1;

        //進捗順に並び替え
        if (_xSort < _ySort) return -1;
        return 1;
    }
}

public class GoeAchievementListWindow : MonoBehaviour {
    //実績のタイプ
    public const int ID_TYPE_LEVEL      = 2018010;
    public const int ID_TYPE_MEMBER     = 2018015;
    public const int ID_TYPE_SKILL      = 2018016;
    public const int ID_TYPE_STAGE      = 2018011;
    public const int ID_TYPE_ITEM_CREATE= 2018012;
    public const int ID_TYPE_MONSTER    = 2018013;
    public const int ID_TYPE_COIN_TREASURE = 2018014;
    public const int ID_TYPE_OTHER      = 2018024;
    public const int ID_TYPE_SEARCH     = 2018031;
    public const int ID_TYPE_SUPPORTER  = 4000244;
    public const int ID_TYPE_CASINO     = 2018035;
    public const int ID_TYPE_COLLABO    = 2018036;
    public const int ID_TYPE_SEASON     = 2018037;

    // ソート用
    public static int[] TicketSort  = new int[]{95,  91,  94,  249, 90,  EquipItem, UpgradeStone, Title};
    public static int[] ItemSort    = new int[]{EquipItem, UpgradeStone, 95,  91,  94,  249,  90,  Title};
    public static int[] UpgradeSort = new int[]{UpgradeStone, 95,  91,  94,  249, 90,   EquipItem, Title};
    public static int[] TitleSort   = new int[]{Title, 95,  91,  94,  249, 90,   EquipItem, UpgradeStone};

    /// <summary>
    /// These bucket values must not equal any numeric category in the arrays, or CheckSortIndex
    /// would give both the same rank.
    /// </summary>
    public const int EquipItem   = 1000;
    public const int UpgradeStone= 2000;
    public const int Title = 3000;

    //表示モード
    private enum ViewMode : int {
        ALL = 0,
        NOT_YET = 1,
        CLEARED = 2,
    }
    
    private ViewMode currentViewMode;

    [SerializeField] private UILabel labelType;
    [SerializeField] private UILabel labelPoint;
    [SerializeField] private GameObject objectPoint;
    
    /// <summary>
    /// Set only in Init and restored by CreateList, so each rebuild scrolls the list back to the
    /// top.
    /// </summary>
    private Vector3 defaultListPos;
    private Vector4 defaultClipRect;

    //
    //リスト構築用.
    //
    public GameObject listRootObject;
    public GameObject achievementListObjectPrefab;

    public bool debugListUseFlag = false;

    /// <summary>
    /// Supplied by SetUseSortedList. Every element must be an AchievementListContents, or the cast
    /// in CreateListCoroutine throws.
    /// </summary>
    private ArrayList sortedList;

    public int listMaxNum;//一度に表示するリストの数。
    public int intervalHeight;//各リストオブジェクトの表示間隔。

    /// <summary>
    /// TapArea is set by PressDragArea and required by CheckMoveList. MoveList is true only when
    /// the filtered list is longer than listMaxNum. vMove drives the flick glide in Update.
    /// </summary>
    private bool TapArea = false;
    private bool MoveList = false;
    private bool vMove = false;

    protected Vector3 velocity = Vector3.zero;
    public float JudgeTapSecond = 0.6f;

    /// <summary>
    /// MovePos is the flick target set by inputTouchFlickEvent. TapPos and TapTime record where and
    /// when a press began, for use by TapJudgmentCheck.
    /// </summary>
    protected Vector3 MovePos;
    private Vector3 TapPos;
    private float TapTime;

    private int OneFrameCreateListCount;
    public int MaxOneFrameCreateListCount = 5;

    public UIScrollBar ScrollBar;
    public GoeRangeSpecification Range;
    public GoeScrollBarController ScrollBarController;
    public GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();

    public NorvaLix.AchievementType currentType = NorvaLix.AchievementType.Level;

    private Hashtable listObjectArray = new Hashtable();

    /// <summary>
    /// These three collections track the live row objects. The two lists are used for recycling,
    /// and the dictionary, keyed by index in the filtered list, keeps a second row from being
    /// created for an index that already has one. RecycleMenu empties all three together.
    /// </summary>
    private List<GameObject> AchievementListContentsObjectList = new List<GameObject>();
    private List<GoeAchievementListContents> AchievementListContentsScriptList = new List<GoeAchievementListContents>();
    Dictionary<int , GoeAchievementListContents> dicAchievementListContents = new Dictionary<int , GoeAchievementListContents>();
    public UIAnchor anchorBackButton;
    public TweenPosition tweenBackButton;

    public int titleId;
    
    private bool NetworkFlag {
        get; set; }

    //詳細ウィンドウ
    public GoeAchievementDetailWindow detailWindow;
    //親
    public GoeAchievementListBase ListBase;
    //タブ用
    [SerializeField] private GoeAchievementTab[] tabArray = new GoeAchievementTab[3];
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake(){  
        // Range checking stays off until CreateListCoroutine has set the scroll limits.
        listObjectArray.Clear();
        Range.StopCheckRange = true;
    }

    private void OnEnable() {
        // OnDisable removes each of these subscriptions, so a disabled window stops receiving
        // touch events.
        BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
        BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
    }

    private void OnDisable() {
        BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
        BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
    }

    public void Init(){
        anchorBackButton.uiCamera = Camera.main;
        tweenBackButton.Reset();
        objectPoint.SetActiveRecursively(false);
        InitTab();
        // Stored here so that CreateList can reset the scroll position to it.
        defaultListPos      = listRootObject.transform.localPosition;
        //詳細ウィンドウ
        if (detailWindow != null)  detailWindow.Disable();
    }
    
    //タブセット
    public void InitTab(){
        currentViewMode = ViewMode.ALL;
        bool firstTab = false;
        for(int i = 0;i <tabArray.Length; i++){
            // Only the first tab starts selected, matching the initial ALL mode.
            if(i == 0)firstTab = true; else firstTab = false;
            tabArray[i].Init(firstTab);
        }
    }
    //タブをタップした時のイベント
    public void TapTab(int id)
    {
        // An id outside 0–2 keeps the current mode, but the list is still rebuilt and the tab
        // highlights still follow the id.
        switch(id){
            case 0:
                currentViewMode = ViewMode.ALL;
            break;
            case 1:
                currentViewMode = ViewMode.NOT_YET;
            break;
            case 2:
                currentViewMode = ViewMode.CLEARED;
            break;
        }

        // Rows are recycled and the running coroutine is stopped before CreateList starts a new
        // one, so only one loop manages the rows.
        AllEraseListObject();

        CreateList();
        // Only the tab whose tabID equals id gets the selected look and loses its collider; every
        // other tab is reset.
        foreach(GoeAchievementTab _tab in tabArray)
        {
            if(_tab.tabID == id) _tab.SetEnable();
            else _tab.SetDisable();
        }
    }

    public void AllEraseListObject(){
        //各リストオブジェクトを回収。
        RecycleMenu();
    }
    
    // 指定種類の名称を表示する
    public void UpdateInfo(int type)
    {
        // Type numbers outside 1–11, 50 and 51 leave the label text unchanged.
        switch(type){
        case 1:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_LEVEL);
            break;
        case 2:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_MEMBER);
            break;
        case 3:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SKILL);
            break;
        case 4:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_STAGE);
            break;
        case 5:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_ITEM_CREATE);
            break;
        case 6:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_MONSTER);
            break;
        case 7:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_COIN_TREASURE);
            break;
        case 8:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_OTHER);
            break;
        case 9:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SEARCH);
            break;
        case 10:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SUPPORTER);
            break;
        case 11:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_CASINO);
            break;
        case 50:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_COLLABO);
            break;
        case 51:
            labelType.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SEASON);
            break;
        }
    }

    //ソート済みリストを設定。
    public void SetUseSortedList(ArrayList alist) {
        sortedList = alist;
    }

    public void CreateList(){
        listRootObject.transform.localPosition = defaultListPos;
        // The coroutine is started by name so that StopCoroutine("CreateListCoroutine") in
        // RecycleMenu can stop it, since Unity stops a coroutine by string only if it was started
        // by string.
        StartCoroutine("CreateListCoroutine");
    }
    private IEnumerator CreateListCoroutine ()
    {
        // When the source list is empty or unset, nothing is built, and MoveList and the scroll
        // bar keep their previous state.
        if (sortedList == null||sortedList.Count <=0 ) yield break;
        int listcnt = 0;
        List<AchievementListContents > sortList = new List<AchievementListContents>();
        for (int i = 0; i < sortedList.Count ; ++i ) {
            AchievementListContents _data = (AchievementListContents)sortedList[i];
            // Filtering happens here, so every index used below refers to the filtered list, not
            // to sortedList.
            if( currentViewMode != ViewMode.ALL )
            {
                if( currentViewMode == ViewMode.NOT_YET && _data.isCleared ) continue;
                if( currentViewMode == ViewMode.CLEARED && !_data.isCleared ) continue;
            }
            sortList.Add(_data);
            listcnt++;
        }

        // Scrolling and the scroll bar are turned on only when there are more rows than fit at
        // once. For example, listMaxNum 6 with exactly 6 rows gives no scrolling.
        if (listcnt > listMaxNum) MoveList = true;
        else MoveList = false;
 
        if (listcnt > listMaxNum) this.ScrollBar.alpha = 1f;
        else this.ScrollBar.alpha = 0f;

        if (listcnt <= 0) yield break;

        // The scroll limits run from 0 down to the last row's offset. With intervalHeight 100 and
        // 8 rows, the bottom limit is y = -700.
        Vector3[] limit = new Vector3[4];
        limit[0] = Vector3.zero;
        limit[1] = new Vector3 (0, -intervalHeight * (listcnt - 1), 0);
        limit[2] = new Vector3 (0, -intervalHeight * (listcnt - 1), 0);
        limit[3] = Vector3.zero;

        this.Range.ResetOriginPos ();
        this.Range.SetLimitClear ();
        this.Range.SetLimitPos (limit, 500f, intervalHeight, true);
        this.Range.StopCheckRange = false;
        this.ScrollBarController.SetScrollBar (this.Range.transform, this.ScrollBar, listMaxNum, listcnt, false, this.Range.GetLimitPos (false));

        // int.MinValue never equals a real position, so the first pass always computes the visible
        // range.
        int oldPos = int.MinValue;
        int oldStart = 0, oldEnd = 0;
        // This loop runs once per frame until RecycleMenu stops it. It does no work in frames
        // where the position or the visible range has not changed.
        while (true) {
            //現在のポジションを取得。
            int newPos = (int)this.Range.transform.localPosition.y;

            //変化がない場合はスキップする。
            if (oldPos == newPos) {
                yield return new WaitForEndOfFrame ();
                continue;
            }

            //表示するリストの開始、終了位置を取得
            int newStart = 0, newEnd = 0;
            this.goeCalcIconRowArea.GetDrawIconIndex (ref newStart, ref newEnd
                , newPos, 0, intervalHeight, 1, 6, listcnt);

            //以前と開始、終了位置が一緒の場合はスキップする。
            if (oldStart == newStart && oldEnd == newEnd) {
                yield return new WaitForEndOfFrame ();
                continue;
            }

            //不要なオブジェクトを削除する。
            this.DeleteDisableMenu (newStart, newEnd, oldStart, oldEnd);
            this.CreateEnableMenu (sortList, newStart, newEnd, oldStart, oldEnd);

            //値を更新しておく。
            oldPos      = newPos;
            oldStart    = newStart;
            oldEnd      = newEnd;
        
            yield return new WaitForEndOfFrame ();
        }
    }

    //①画面位置に基づき、存在しなければメニューを作成し、表示。
    private void CreateEnableMenu (System.Collections.Generic.List<AchievementListContents > list, int newStart, int newEnd, int oldStart, int oldEnd) {
        int createStartIndex = int.MinValue, createEndIndex = int.MinValue;
        // GetCreateIconIndex derives the index range to create from the new and old visible
        // ranges. CreateIconFromIndex skips any index that already has a row.
        this.goeCalcIconRowArea.GetCreateIconIndex (ref createStartIndex, ref createEndIndex, newStart, newEnd, oldStart, oldEnd);

        for (int i = createStartIndex; i < createEndIndex; i++) {
            if (!this.CreateIconFromIndex (i, list))
                continue;// 劇的に下がるおそれがあるので、yield returnは呼ばない。
        }
    }

    //①画面位置に基づき、存在しなければメニューを作成し、表示。
    private bool CreateIconFromIndex (int index,  System.Collections.Generic.List<AchievementListContents > list) {
        // Returns false when the index already has a row, and true otherwise, even when the pool
        // returned no object.
        if (dicAchievementListContents.ContainsKey (index))
            return false;// 存在してたら　抜ける

        AchievementListContents data = list[index];
        GameObject go = GoeAchievementListContentsPoolManager.Instance.CreateAchievementListContents(listRootObject.transform, true);
        if (go != null) {
            go.transform.localScale = Vector3.one;
            // Each row sits in its index's slot under listRootObject. For example, index 3 with
            // intervalHeight 100 is placed at y = -300.
            go.transform.localPosition = new Vector3(0, (-intervalHeight * index), 0);
            GoeAchievementListContents script = go.GetComponent<GoeAchievementListContents> ();
            if (script != null) {
                script.SetAchievementData(data, this);
            }

            AchievementListContentsScriptList.Add (script);
            AchievementListContentsObjectList.Add (go);
            dicAchievementListContents[index] = script;
        }
        return true;
    }

    //②画面位置に基づき、不要なメニューを削除する。
    private void DeleteDisableMenu (int newStart, int newEnd, int oldStart, int oldEnd) {
        int deleteStartIndex = int.MinValue, deleteEndIndex = int.MinValue;
        this.goeCalcIconRowArea.GetDeleteIconIndex (ref deleteStartIndex, ref deleteEndIndex, newStart, newEnd, oldStart, oldEnd);
        // When both bounds are negative there is nothing to delete; the int.MinValue starting
        // values fall into this case.
        if (deleteStartIndex < 0 && deleteEndIndex < 0) return;
        for (int i = deleteStartIndex; i < deleteEndIndex; i++) {
            this.DeleteMenuFromIndex (i);
        }
    }

    //②画面位置に基づき、不要なメニューを削除する。
    private void DeleteMenuFromIndex (int index) {
        // Indices without a live row are ignored, so overlapping or repeated delete ranges have no
        // effect.
        if (!dicAchievementListContents.ContainsKey (index))
            return;
        GoeAchievementListContents go = dicAchievementListContents[index];
        AchievementListContentsScriptList.Remove (go);
        AchievementListContentsObjectList.Remove(go.gameObject);
        dicAchievementListContents.Remove (index);
          
        GoeAchievementListContentsPoolManager.Instance.RecycleAchievementListContents(go.gameObject);
    }

    //③画面位置に関係なく、使用したメニューを再利用のために格納する。
    private void RecycleMenu () {
        // Stops the build loop and range checking and clears the touch state. It then returns
        // every live row to the pool, whatever the scroll position, and empties the collections
        // for the next CreateList.
        Range.StopCheckRange = true;
        TapArea = false;
        vMove = false;
        StopCoroutine("CreateListCoroutine");
        for (int i = 0; i < AchievementListContentsObjectList.Count; ++i) {
            GoeAchievementListContentsPoolManager.Instance.RecycleAchievementListContents(AchievementListContentsObjectList[i]);
        }
        AchievementListContentsScriptList.Clear ();
        AchievementListContentsObjectList.Clear ();
        dicAchievementListContents.Clear ();
    }
    
    
    
    /// <summary>
    /// Called when a press starts on the drag area. It records the start time and list position for
    /// TapJudgmentCheck and lets CheckMoveList allow dragging.
    /// </summary>
    public void PressDragArea() {
        TapArea = true;
        vMove = false;
        this.TapTime = Time.time;
        this.TapPos = this.listRootObject.transform.localPosition;
    }

    /// <summary>
    /// Opens the detail window, then removes the record's ID from its type's new-marker list in
    /// ListBase.NewList and refreshes the top menu's markers. It returns early if the type has no
    /// entry or its list is empty.
    /// </summary>
    public void TapListContents(AchievementListContents selectedData) {
        this.ViewDetailWindow(selectedData);
        int _type = (int)selectedData.achievementType;
        if (!ListBase.NewList.ContainsKey(_type)) return;
        ArrayList _list = (ArrayList)ListBase.NewList[_type];
        if (_list == null || _list.Count <= 0) return;
        // ArrayList.Remove drops only the first matching ID.
        if (_list.IndexOf(selectedData.ID) != -1) _list.Remove(selectedData.ID);
        ListBase.GetTopMenu().UpdateTopCategoryNew();
    }
    public void ViewDetailWindow(AchievementListContents selectedData) {
        this.detailWindow.Init (selectedData);
    }
    /// <summary>
    /// Maps a raw item category to its rank in list. An item id of 0 becomes Title. The equip check
    /// and then the upgrade check may replace the value with EquipItem or UpgradeStone, and each
    /// check sees the result of the step before it. For example, with TicketSort, category 90 on a
    /// non-zero item that neither check claims ranks 4.
    /// </summary>
    public static int CheckSortCategory(int _category, int item, int[] list) {

        int category = _category;

        if (item == 0)  category = Title;
        if (GoeGenericFunction.Instance.EquipItemCategoryCheck(category))  category = EquipItem;
        if (GoeGenericFunction.Instance.UpgradeCategoryCheck(category))  category = UpgradeStone;

        category = CheckSortIndex(category, list);

        return category;
    }

    /// <summary>
    /// Returns the first index of category in list, or 100 when it is absent; for example,
    /// UpgradeStone in ItemSort gives 1. Each array has eight entries, so 100 ranks unlisted
    /// categories after every listed one.
    /// </summary>
    public static int CheckSortIndex(int category, int[] list) {

        int index = 100;

        for (int i = 0; i < list.Length; ++i) {
            if (list[i] == category) {
                index = i;
                break;
            }
        }
        return index;
    }
    /// <summary>
    /// Dragging and flicking need three things: the detail window closed, a list long enough to
    /// scroll, and a press that began on the drag area.
    /// </summary>
    private bool CheckMoveList(){
        if(this.detailWindow.isEnable)return false;
        if (!this.MoveList) return false;
        if (!this.TapArea) return false;
        return true;
    }
    /// <summary>
    /// A press counts as a tap only if the list moved less than ClickCheckVal and the press lasted
    /// no longer than JudgeTapSecond. For example, a 0.4 s press with no movement counts as a tap
    /// under the default of 0.6 s.
    /// </summary>
    public bool TapJudgmentCheck() {
        float _distance = Vector3.Distance(TapPos, listRootObject.transform.localPosition);
        if (Mathf.Abs(_distance) >= GoeDynamicStatusManager.Instance.ClickCheckVal) return false;
        if (Time.time - TapTime > JudgeTapSecond) return false;
        return true;
    }
    /// <summary>
    /// After a flick, glides the list toward MovePos using SmoothDamp with 0.1 s smoothing, and
    /// stops within 0.001 units of the target. It stops at once if the list root is missing or
    /// Range.reMove is set.
    /// </summary>
    private void Update() {
        if (vMove) {
            if (this.listRootObject != null && !Range.reMove) {
                this.listRootObject.transform.localPosition = Vector3.SmoothDamp(this.listRootObject.transform.localPosition, MovePos, ref velocity, 0.1f);
                if (Vector3.Distance(this.listRootObject.transform.localPosition, MovePos) <= 0.001f) {
                   vMove = false;
                }
            } else {
                vMove = false;
            }
        }
    }
    private void inputTouchMoveDeltaEvent ( Vector2 pos)
    {
        if (!CheckMoveList()) return;

        //移動量。
        Vector3 _pos = this.listRootObject.transform.localPosition;
        // Only the vertical drag delta is applied; x and z are left unchanged.
        _pos.y += pos.y;
        this.listRootObject.transform.localPosition = _pos;
    }
    private void inputTouchUpEvent ( Vector2 pos)
    {
        if (!CheckMoveList()) return;
        // Release and cancel end the drag, so later move events are ignored until the next press
        // on the drag area.
        TapArea = false;
    }
    private void inputTouchCancelEvent ( Vector2 pos)
    {
        if (!CheckMoveList()) return;
        TapArea = false;
    }
    private void inputTouchFlickEvent ( Vector2 pos)
    {
        if (!CheckMoveList()) return;
        TapArea = false;
        vMove = true;
        MovePos = this.listRootObject.transform.localPosition;
        // The flick target is the current position plus the flick's y scaled by
        // EquipListFlickRatioY. Update then eases the list toward it.
        MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
    }
}
