/*
 * Runs a ranking screen whose main panel and tabbed lists exist twice, under horizontal and
 * vertical roots, with IsHorizontal choosing which one is shown. SceneInit picks the starting list
 * from the limit ranking id, then requests overall data, throttled by timestamps kept on the
 * dynamic status manager, and builds the first screen in initRanking. Tab taps store the previous
 * and new sub view type, then redraw from cache or fetch and redraw in a callback. The friend
 * overlay, the status return path and the request flow share the isUserStatusView, isWaiting and
 * btnEnable flags that gate the back key, relayout and repeated taps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// ランキングシーンメインクラス
/// リファクタリング前->GoeRankingScene.cs
/// </summary>
public class GoeRankingScene : BriterenSceneBase
{

    public GoeRankingFriendStatusScene FriendStatusScene;

    /// <summary>
    /// Set to this object in SceneInit and read through Instance; it stays null until the scene has
    /// been initialised.
    /// </summary>
    public static GoeRankingScene _instance;

    //retting info
    public GoeBackButton backBtn;
    public UIAnchor backBtnAnchor;
    /// <summary>
    /// Its functionName is set by SetRankingType to the method the back button calls: TapBackButton
    /// when the limit ranking id is zero or positive, TapBackStatusButton when it is negative.
    /// </summary>
    public UIButtonMessage backBtnMessage;
    public UILabel backBtnTitleLabel;
    /// <summary>
    /// Shows the limit ranking date range, and is cleared to an empty string in the non-limit
    /// branches of SetRankingType.
    /// </summary>
    public UILabel backBtnLimitLabel;

    /// <summary>
    /// Passed with the title label to UpdateLabelAndSpriteBase when a limit ranking title is shown.
    /// </summary>
    public GameObject backBtnTitleBase;

    //View
    public GameObject viewRootH;
    /// <summary>
    /// Paired with viewRootH: both roots hold the same screen, only the one matching IsHorizontal
    /// is left visible, and onCompleteGoSubView keeps both at the same local position so a rotation
    /// does not jump.
    /// </summary>
    public GameObject viewRootV;

    public GameObject BackgroundH;
    public GameObject BackgroundV;

    //MainView
    public GameObject[] mainViewChildListH;
    /// <summary>
    /// Indexes follow GetActiveMainViewIndex (0 overall, 1 limit, 2 boss); entry 0 of each list is
    /// the overall panel filled by initMainViewOverAll.
    /// </summary>
    public GameObject[] mainViewChildListV;

    //CategoryBar
    public GameObject[] mainViewTabBtnListH;
    /// <summary>
    /// Main tab buttons, indexed like the main view children; their colliders are toggled by
    /// EnableSubViewTabBtn and their sprites by ChangeRankingMainView.
    /// </summary>
    public GameObject[] mainViewTabBtnListV;

    //ActiveView
    RANKING_MAINVIEW_TYPE _activeMainViewType;
    /// <summary>
    /// Currently shown list; GetActiveSubViewChildIndex maps it to the child list, the tab and the
    /// network mode, and None means nothing is selected.
    /// </summary>
    public RANKING_SUBVIEW_TYPE _activeSubViewType;
    /// <summary>
    /// Type shown before the last tab tap, kept so ChangeRankingSubViewCustom can play the shrink
    /// animation on the tab that lost focus.
    /// </summary>
    public RANKING_SUBVIEW_TYPE _preActiveSubViewType;

    /// <summary>
    /// True while the friend status overlay is open or fading out; it blocks the back key and makes
    /// ShowAllByScreenDirection do nothing.
    /// </summary>
    bool isUserStatusView = false;
    /// <summary>
    /// Set from DrawStatusScene's argument; while true the back key is ignored.
    /// </summary>
    bool isStatusUI;
    /// <summary>
    /// True between sending a ranking request and its callback, and during DrawStatusScene; the
    /// back key is ignored while it is set.
    /// </summary>
    bool isWaiting;
    /// <summary>
    /// One-shot latch so TapBackButton starts the scene exit only once.
    /// </summary>
    bool BackScene;
    /// <summary>
    /// Last slide direction passed to GoSubViewAnim, reset to 0 when the slide completes.
    /// </summary>
    int GoSubViewAnimDirection;
    /// <summary>
    /// Title colour of the tapped list row, handed to the friend status overlay as its name colour.
    /// </summary>
    Color clickPanelTitleColor;

    /// <summary>
    /// mainview mvp boss list item
    /// </summary>
    public GameObject mainView_MVPBossListItem;
    public GameObject mainView_MVPBossList_H;
    public GameObject mainView_MVPBossList_V;
    public Camera mainView_MVPBossListVew_Camera_H;
    public Camera mainView_MVPBossListVew_Camera_V;
    public Vector3 mainView_MVPBossListItemInterval_H = new Vector3(630, 0f, 0f);
    public Vector3 mainView_MVPBossListItemInterval_V = new Vector3(0f, -470f, 0f);

    //subview
    public GameObject[] subViewListH;
    /// <summary>
    /// Sub view roots, indexed by GetActiveSubViewIndex: 0 for the overall lists, 1 for the limit
    /// lists and the boss bonus list, 2 for the boss overall and friend lists.
    /// </summary>
    public GameObject[] subViewListV;
    public GameObject[] subViewChildListH;
    /// <summary>
    /// Sub view children, indexed by GetActiveSubViewChildIndex from 0 to 6; each is expected to
    /// carry a BriterenRankingSubViewChildList component.
    /// </summary>
    public GameObject[] subViewChildListV;
    public GameObject[] subViewTabBtnListH;
    /// <summary>
    /// Sub tab buttons, indexed like the sub view children and restyled by
    /// ChangeRankingSubViewCustom.
    /// </summary>
    public GameObject[] subViewTabBtnListV;

    public int[] subViewChildListDataCount = new int[] { 13, 20, 15, 18, 16 };
    /// <summary>
    /// Returned by GetActiveSubViewChildObjectList for the matching sub view type.
    /// </summary>
    List<GameObject> subView_OverAllOverAllList;
    List<GameObject> subViewOverAllFriendList;
    List<GameObject> subView_LimitOverAllList;
    List<GameObject> subView_LimitFriendList;
    List<GameObject> subView_MVPBossOverAllList;
    List<GameObject> subView_MVPBossFriendList;
    List<GameObject> subView_MVPBossBonusList;

    /// <summary>
    /// Colliders disabled by SetCurrentSubViewBtnActive(false); they are re-enabled on its next
    /// call, whatever the flag.
    /// </summary>
    List<BoxCollider> viewCollidersList = new List<BoxCollider>();

    /// <summary>
    /// Minimum times, in seconds of Time.time, between server requests for each list; a tap inside
    /// the interval redraws from cached data. For example, with a last overall request at 100 and
    /// Time.time at 500, 400 is under 1200 so no request is sent.
    /// </summary>
    public static float RequestRankingOverInterval = 1200;
    public static float RequestRankingFriendInterval = 10;
    public static float RequestLimitRankingOverInterval = 300;
    public static float RequestLimitRankingFriendInterval = 300;

    /// <summary>
    /// Avatar objects built for the main panel, keyed by avatar name; initMainViewOverAll adds each
    /// name once.
    /// </summary>
    public Hashtable avataHashtable;

    public GameObject FriendStatusPrefab;
    /// <summary>
    /// Live instance of FriendStatusPrefab while the friend overlay is open; destroyed and cleared
    /// in EraseFriendStatus.
    /// </summary>
    GameObject FriendStatusObj;

    /// <summary>
    /// Avatar names are built as base name plus _Princess or _Solider, with a trailing 0 or 1 for
    /// the list variants; RecycleAllPanelAvata and DestroyAllPanelAvata use the same ten
    /// combinations.
    /// </summary>
    public static string RankingOverAllAvataName = "rankingOverAllAvata";
    public static string RankingOverAllOverAllAvataName = "rankingOverAllOverAllvata";
    public static string RankingOverAllFriendAvataName = "rankingOverAllFriendAvata";

    public static string RankingMVPAvataName = "rankingMVPAvata";
    public static string RankingMVPOverAllAvataName = "rankingMVPOverAllAvata";
    public static string RankingMVPFriendAvataName = "rankingMVPFriendAvata";

    public static string RankingAvataPrincessName = "_Princess";
    public static string RankingAvataSoliderName = "_Solider";

    //ユーザー情報
    string playerName = string.Empty;
    /// <summary>
    /// Player's own row in the overall ranking, filled by initRanking when a row's user_name
    /// matches the player name; -1 means no match has been found.
    /// </summary>
    int playerRankOverall_rank = -1;
    long playerRankOverall_Value = -1;
    int playerRankOverall_Friend_cd = -1;
    int playerRankOverall_PeriodStart = -1;
    int playerRankOverall_PeriodEnd = -1;
    /// <summary>
    /// Overall period text, formatted in initRanking with year, month and day for the start and
    /// only month and day for the end, and shown on the main panel.
    /// </summary>
    string playerRankOverAllPeirodStr = string.Empty;

    /// <summary>
    /// 限定ランキング
    /// </summary>

    private int RankingDataIndex = -1;
    /// <summary>
    /// Row indexes into the two limit tables for the current limit id, found by
    /// SetLimitRankingData; both stay -1 until a matching id is found.
    /// </summary>
    private int RankingPercnetDataIndex = -1;
    GoeTableData LimitRankingData;
    GoeTableData LimitRankingPercnetData;

    /// <summary>
    /// Rows are in the order they are tested; column 2 names the column of the percent table
    /// holding that row's upper threshold, and columns 0 and 1 are handed out by GetRankingIDTxt
    /// for the index chosen by GetRankingIDIndex. The last row is the fallback when no threshold is
    /// reached.
    /// </summary>
    string[,] LimitRankPercnetIDTable = new string[,]{
        {"_ranking_s", "ic_ranking_plus", "rank_1"}, 
        {"_ranking_s", "", "rank_2"},				 
        {"_ranking_s", "ic_ranking_minus", "rank_3"}, 
        {"_ranking_a", "ic_ranking_plus", "rank_4"}, 
        {"_ranking_a", "", "rank_5"},				 
        {"_ranking_a", "ic_ranking_minus", "rank_6"},
        {"_ranking_b", "ic_ranking_plus", "rank_7"}, 
        {"_ranking_b", "", "rank_8"},				 
        {"_ranking_b", "ic_ranking_minus", "rank_9"},
        {"_ranking_c", "ic_ranking_plus", "rank_10"}, 
        {"_ranking_c", "", "rank_11"},				 
        {"_ranking_c", "ic_ranking_minus", "rank_12"},
        {"_ranking_d", "ic_ranking_plus", "rank_13"}, 
        {"_ranking_d", "", "rank_14"},				 
        {"_ranking_d", "ic_ranking_minus", "rank_15"},
        {"_ranking_e", "ic_ranking_plus", "rank_16"}, 
        {"_ranking_e", "", "rank_17"},				 
        {"_ranking_e", "ic_ranking_minus", "rank_18"},
        {"_ranking_f", "ic_ranking_plus", "rank_19"}, 
        {"_ranking_f", "", "rank_20"},				 
        {"_ranking_f", "ic_ranking_minus", "rank_21"},
        {"_ranking_g", "", "rank_22"},				 
    };

    public static GoeRankingScene Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Cleared while the friend status overlay or DrawStatusScene is in progress so
    /// GoFriendStatusView ignores further row taps.
    /// </summary>
    bool btnEnable = true;

    /// <summary>
    /// Subscribed only while enabled, so a disabled scene gets no back key events and the handler
    /// is not left attached.
    /// </summary>
    void OnEnable()
    {
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }
    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }



    /// <summary>
    /// Back key handler: it falls through to TapBackButton only when no popup is drawn, no scene
    /// move or fade is running, no friend overlay is open, no request is pending and the status UI
    /// is not shown.
    /// </summary>
    void inputBackButtonEvent()
    {
        if (GoePopUpManager.Instance.CheckDrawPopUp())
        {
            return;
        }

        if (SceneMove)
        {
            return;
        }

        if (isUserStatusView)
        {
            return;
        }

        if (isWaiting)
        {
            return;
        }

        if (!isStatusUI)
        {
            TapBackButton();
        }
    }

    /// <summary>
    /// Order matters here: SetLimitRankingData must run before SetRankingType, which reads the
    /// limit row for the title and dates, and SetRankingType must run before GetCurrentSubView,
    /// which needs a non-None sub view type. SceneMove stays true until StartDrawScene finishes its
    /// fade.
    /// </summary>
    public override void SceneInit()
    {
        SceneMove = true;
        isStatusUI = false;
        _instance = this;

        //タイトルの設定
        if (GoeDynamicStatusManager.Instance.LimitRankingDataID > 0)
        {
            SetLimitRankingData(GoeDynamicStatusManager.Instance.LimitRankingDataID);
        }
        SetRankingType();

        // Fresh avatar cache for each scene start; filled by initMainViewOverAll.
        avataHashtable = new Hashtable();

        // SetRankingType sets OverAll_OverAll or LimitRanking_OverAll in every branch, so this
        // resolves to sub view root 0 or 1 and is not null here.
        GetCurrentSubView().SetActive(false);

        //Activeモードによって、横、縦（（3D　View）非同期リストが甘い形になるので先は全部Active（isVisible=trueでも可）して、後でActive（isVisible=false）にする
        SetPanelVisible(viewRootH, true);
        SetPanelVisible(viewRootV, false);
        SetPanelVisible(BackgroundH, true);
        SetPanelVisible(BackgroundV, false);

        // Hides every sub view root of the current orientation before the data arrives.
        ChangeRankingSubView2(_activeSubViewType);
        // Either calls initRanking at once from cached data or after the server responds, so the
        // first screen is built in initRanking.
        RequestRankingOverAllData();
        StartCoroutine(StartDrawScene());
    }

    /// <summary>
    /// 制限時間ランキングデータの設定
    /// </summary>
    /// <param name="pid"></param>
    void SetLimitRankingData(int pid)
    {
        // Both indexes are reset so a missing table or id leaves them at -1 rather than at values
        // from an earlier limit id.
        RankingDataIndex = -1;
        RankingPercnetDataIndex = -1;

        // Linear scan for the row whose id column equals pid, where the first match wins. If this
        // table is missing, the percent table lookup is skipped too.
        LimitRankingData = GoeDataTableManager.Instance.GetTableData("mst_limit_ranking_datas");
        if (LimitRankingData == null)
        {
            return;
        }

        for (int i = 0; i < LimitRankingData.GetDataCount(); i++)
        {
            int id = LimitRankingData.GetIntFromIndex(i, "id");
            if (pid == id)
            {
                RankingDataIndex = i;
                break;
            }
        }

        // Same scan over the percent table, keyed by the same limit id.
        LimitRankingPercnetData = GoeDataTableManager.Instance.GetTableData("limit_rank_percnet_datas");
        if (LimitRankingPercnetData == null)
        {
            return;
        }

        for (int i = 0; i < LimitRankingPercnetData.GetDataCount(); i++)
        {
            int id = LimitRankingPercnetData.GetIntFromIndex(i, "id");
            if (pid == id)
            {
                RankingPercnetDataIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// ランキングタイトル及びシーンマトリックスの設定
    /// </summary>
    private void SetRankingType()
    {
        //アクティブタイトルの設定
        SetActiveViewType();

        // Three branches on the limit id: zero shows the overall title with the normal back
        // action, a positive id shows the limit title and date range, and a negative id shows a
        // different title and routes the back button to TapBackStatusButton. Each branch sets the
        // same view types as SetActiveViewType.
        if (GoeDynamicStatusManager.Instance.LimitRankingDataID == 0)
        {   //Limitがなければランキング総合が入る
            backBtn.SetTitleLabel(2003000);
            backBtnMessage.functionName = "TapBackButton";

            _activeSubViewType = RANKING_SUBVIEW_TYPE.OverAll_OverAll;
            _activeMainViewType = RANKING_MAINVIEW_TYPE.None;

            backBtnLimitLabel.text = string.Empty;
        }
        else if (GoeDynamicStatusManager.Instance.LimitRankingDataID > 0)
        {   //Limitデータが設定されていれば、Limitランキングが入る

            // Uses RankingDataIndex found by SetLimitRankingData, which SceneInit runs before this
            // for positive ids.
            string title = LimitRankingData.GetStringFromIndex(RankingDataIndex, "name");
            GoeGenericFunction.Instance.UpdateLabelAndSpriteBase(title, backBtnTitleLabel, backBtnTitleBase.transform, 100, 17);

            string s0 = LimitRankingData.GetStringFromIndex(RankingDataIndex, "start_date");
            string s1 = LimitRankingData.GetStringFromIndex(RankingDataIndex, "end_date");
            
            // The start_date and end_date strings are parsed with DateTime.Parse and rewritten in
            // a year-month-day form joined by a wave dash; a string that DateTime.Parse cannot
            // read throws here.
            DateTime dt = DateTime.Parse(s0);
            DateTime dt2 = DateTime.Parse(s1);
            backBtnLimitLabel.text = dt.ToString("yyyy年MM月dd日") + " ～ " + dt2.ToString("yyyy年MM月dd日");

            backBtnMessage.functionName = "TapBackButton";

            _activeMainViewType = RANKING_MAINVIEW_TYPE.None;
            _activeSubViewType = RANKING_SUBVIEW_TYPE.LimitRanking_OverAll;
        }
        else
        {
            backBtn.SetTitleLabel(2003014);
            backBtnMessage.functionName = "TapBackStatusButton";

            _activeSubViewType = RANKING_SUBVIEW_TYPE.OverAll_OverAll;
            _activeMainViewType = RANKING_MAINVIEW_TYPE.None;
            backBtnLimitLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// アクティブなビュータイプを設定
    /// </summary>
    void SetActiveViewType()
    {
        // Resets the view types from the limit id alone, without touching labels; initRanking
        // calls it to restore the starting sub view after clearing it to None.
        if (GoeDynamicStatusManager.Instance.LimitRankingDataID == 0)
        {   //Limitがなければランキング総合が入る
            _activeSubViewType = RANKING_SUBVIEW_TYPE.OverAll_OverAll;
            _activeMainViewType = RANKING_MAINVIEW_TYPE.None;
        }
        else if (GoeDynamicStatusManager.Instance.LimitRankingDataID > 0)
        {   //Limitデータが設定されていれば、Limitランキングが入る
            _activeMainViewType = RANKING_MAINVIEW_TYPE.None;
            _activeSubViewType = RANKING_SUBVIEW_TYPE.LimitRanking_OverAll;
        }
        else
        {
            _activeSubViewType = RANKING_SUBVIEW_TYPE.OverAll_OverAll;
            _activeMainViewType = RANKING_MAINVIEW_TYPE.None;
        }
    }

    /// <summary>
    /// ランキングパーセントの設定
    /// </summary>
    /// <param name="myPercent"></param>
    /// <returns></returns>
    public int GetRankingIDIndex(int myPercent)
    {
        // Defaults to the last row so a percent above every threshold lands on the final entry.
        int index = LimitRankPercnetIDTable.GetLength(0) - 1;

        // Rows are checked in order and the first whose threshold is at least myPercent wins.
        // Example: with thresholds rank_1 = 1, rank_2 = 3 and rank_3 = 5, a myPercent of 4 fails
        // rows 0 and 1 and picks index 2. Thresholds come from the percent table row chosen by
        // RankingPercnetDataIndex.
        for (int i = 0; i < LimitRankPercnetIDTable.GetLength(0); i++)
        {
            int rank = LimitRankingPercnetData.GetIntFromIndex(RankingPercnetDataIndex, LimitRankPercnetIDTable[i, 2]);

            if (myPercent <= rank)
            {
                index = i;
                break;
            }
        }
        return index;
    }
    /// <summary>
    /// Returns one cell of LimitRankPercnetIDTable; num selects column 0, 1 or 2 and index is
    /// expected to come from GetRankingIDIndex.
    /// </summary>
    public string GetRankingIDTxt(int index, int num)
    {
        return LimitRankPercnetIDTable[index, num];
    }

    /// <summary>
    /// フェードイン
    /// </summary>
    public IEnumerator StartDrawScene()
    {
        // DrawAddScene runs first, then a short wait passes before the wait circle is hidden and
        // the fade starts.
        DrawAddScene();

        yield return new WaitForSeconds(0.01f);

        GoePopUpManager.Instance.DrawWaitCircle(false);

        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
        // Clearing SceneMove only after the fade lets inputBackButtonEvent act again.
        SceneMove = false;
    }

    /// <summary>
    /// サーバーからRankingOverAllを要求する
    /// </summary>
    void RequestRankingOverAllData()
    {
        // Within RequestRankingOverInterval seconds of the last request the cached overall data is
        // used and initRanking runs synchronously. Otherwise the timestamp is stored first,
        // isWaiting blocks the back key, and initRanking runs as the network callback.
        if (Time.time - GoeDynamicStatusManager.Instance.requestRankingOverAllTime < RequestRankingOverInterval)
        {
			initRanking(GalreBex.ErrorCode.s_OK);
            
        }
        else
        {
            GoeDynamicStatusManager.Instance.requestRankingOverAllTime = Time.time;

            isWaiting = true;
            CallBack.NetWorkCallBack AfterSerer = new CallBack.NetWorkCallBack(initRanking);
            // Mode 1 is the same value RequestRankingListData sends for the overall tab;
            // updatePeriod is the one GetRankingOverAllData copies from the last valid response.
            GalreBexVariable.Instance.GetRankingListData(
                1,
                GoeDynamicStatusManager.Instance.updatePeriod,
                AfterSerer);
        }
    }
    /// <summary>
    /// サーバーからLimitRankingOverAllを要求する
    /// </summary>
    void RequestLimitRankingOverAllData()
    {
        // Same throttle as the overall request, using the limit timestamp, the limit interval and
        // the current limit id.
        if (Time.time - GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime < RequestLimitRankingOverInterval)
        {
            initRanking(GalreBex.ErrorCode.s_OK);
        }
        else
        {
            GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime = Time.time;

            isWaiting = true;
            CallBack.NetWorkCallBack AfterSerer = new CallBack.NetWorkCallBack(initRanking);
            GalreBexVariable.Instance.GetLimitRankingListData(
                1,
                GoeDynamicStatusManager.Instance.LimitRankingDataID,
                0,
                AfterSerer);
        }
    }

    void RequestRankingListData(RANKING_SUBVIEW_TYPE subViewType)
    {
        // Network mode is the child index plus one: 1 overall, 2 friends, 3 limit overall, 4 limit
        // friends; the boss types give 5 to 7 and None gives 0, which fall to the last branch and
        // trigger no request and no redraw.
        int netMode = GetActiveSubViewChildIndex(subViewType) + 1;

        // Each branch redraws at once from cache inside its interval; otherwise it stamps the
        // time, disables the main tab colliders so no second tap races the request, and lets
        // ChangeRankingSubView(ErrorCode) re-enable them and redraw when the response arrives.
        if (netMode == 1)
        {   // I'm 総合が選択された時、API呼び出し回避
            if (Time.time - GoeDynamicStatusManager.Instance.requestRankingOverAllTime < RequestRankingOverInterval)
            {
                ChangeRankingSubView(GalreBex.ErrorCode.s_OK);
            }
            else
            {
                
                GoeDynamicStatusManager.Instance.requestRankingOverAllTime = Time.time;

                EnableSubViewTabBtn(false);

                isWaiting = true;
                CallBack.NetWorkCallBack AfterSerer = new CallBack.NetWorkCallBack(ChangeRankingSubView);
                GalreBexVariable.Instance.GetRankingListData(
                    netMode,
                    GoeDynamicStatusManager.Instance.updatePeriod,
                    AfterSerer);
            }

        }
        else if (netMode == 2)
        {   //I'm 友達ランキングが選択された時、API呼び出し回避
            // The friend list interval is 10 seconds, so re-tapping this tab refetches far more
            // often than the overall list.
            if (Time.time - GoeDynamicStatusManager.Instance.requestRankingFriendTime < RequestRankingFriendInterval)
            {
                ChangeRankingSubView(GalreBex.ErrorCode.s_OK);
            }
            else
            {
                
                GoeDynamicStatusManager.Instance.requestRankingFriendTime = Time.time;
                EnableSubViewTabBtn(false);

                isWaiting = true;
                CallBack.NetWorkCallBack AfterSerer = new CallBack.NetWorkCallBack(ChangeRankingSubView);
                GalreBexVariable.Instance.GetRankingListData(
                    netMode,
                    GoeDynamicStatusManager.Instance.updatePeriod,
                    AfterSerer);
            }

        }
        else if (netMode == 3)
        {   //I'm リミット総合が選択された時、API呼び出し回避
            if (Time.time - GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime < RequestLimitRankingOverInterval)
            {
                ChangeRankingSubView(GalreBex.ErrorCode.s_OK);
            }
            else
            {
                
                GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime = Time.time;

                EnableSubViewTabBtn(false);

                isWaiting = true;
                CallBack.NetWorkCallBack AfterSerer = new CallBack.NetWorkCallBack(ChangeRankingSubView);
                // Limit lists send 1 for overall and 2 for friends with the current limit id; the
                // overall and friend timestamps are tracked separately.
                GalreBexVariable.Instance.GetLimitRankingListData(
                    1,
                    GoeDynamicStatusManager.Instance.LimitRankingDataID,
                    0,
                    AfterSerer);
            }

        }
        else if (netMode == 4)
        {   //I'm リミット友達ランキングが選択された時、API呼び出し回避
            if (Time.time - GoeDynamicStatusManager.Instance.requestLimitRankingFriendTime < RequestLimitRankingFriendInterval)
            {
                ChangeRankingSubView(GalreBex.ErrorCode.s_OK);
            }
            else
            {
                
                GoeDynamicStatusManager.Instance.requestLimitRankingFriendTime = Time.time;

                EnableSubViewTabBtn(false);

                isWaiting = true;
                CallBack.NetWorkCallBack AfterSerer = new CallBack.NetWorkCallBack(ChangeRankingSubView);
                GalreBexVariable.Instance.GetLimitRankingListData(
                    2,
                    GoeDynamicStatusManager.Instance.LimitRankingDataID,
                    0,
                    AfterSerer);
            }

        }
        else
        {   //MVP-ボスリフレッシュしない
 
        }

    }

    /// <summary>
    /// Picks the cached rows for the active type from the dynamic status manager; boss types and
    /// None yield null, which UpdateUISubViewList turns into an empty list.
    /// </summary>
    ArrayList GetActiveSubViewChildListData()
    {
        switch (_activeSubViewType)
        {
            case RANKING_SUBVIEW_TYPE.OverAll_OverAll:
                return GetRankingOverAllData().ranking_data;
            case RANKING_SUBVIEW_TYPE.OverAll_Friend:
                return GoeDynamicStatusManager.Instance.rankingOverAllFriendData.ranking_data;
            case RANKING_SUBVIEW_TYPE.LimitRanking_OverAll:
                return GetLimitRankingOverAllData().ranking_data;
            case RANKING_SUBVIEW_TYPE.LimitRanking_Friend:
                return GetLimitRankingDataFriend().ranking_data;
            case RANKING_SUBVIEW_TYPE.MVPBoss_OverAll:
                return null;
            case RANKING_SUBVIEW_TYPE.MVPBoss_Friend:
                return null;
            case RANKING_SUBVIEW_TYPE.MVPBoss_Bonus:
                return null;
            default:
                return null;
        }
    }

    /// <summary>
    /// 総合　全体　マトリックス
    /// </summary>
    /// <returns></returns>
    RankingListData GetRankingOverAllData()
    {
        // A valid response updates the shared updatePeriod that later GetRankingListData calls
        // send back.
        if (GoeDynamicStatusManager.Instance.rankingOverAllData != null && GoeDynamicStatusManager.Instance.rankingOverAllData.IsValid(false))
        { // サーバーから取得した情報では、新しい情報なのでと一致して、更新、プレーヤー情報も一致にして
            GoeDynamicStatusManager.Instance.updatePeriod = GoeDynamicStatusManager.Instance.rankingOverAllData.update_period;
        }

        // Without data a new empty object is returned and not stored, so callers never receive
        // null.
        if (GoeDynamicStatusManager.Instance.rankingOverAllData == null)
        {
            return new RankingListData();
        }

        //データ集計
        GoeDynamicStatusManager.Instance.rankingOverAllData.UpdateSelfData();
        return GoeDynamicStatusManager.Instance.rankingOverAllData;
    }
    /// <summary>
    /// 限定　全体　マトリックス
    /// </summary>
    /// <returns></returns>
    LimitRankingListData GetLimitRankingOverAllData()
    {
        // Looks up the stored list for the current limit id; a missing key and a null entry both
        // give a new empty object.
        LimitRankingListData data = null;

        if (GoeDynamicStatusManager.Instance.LimitRankingDataAll.ContainsKey(GoeDynamicStatusManager.Instance.LimitRankingDataID))
        {
            data = GoeDynamicStatusManager.Instance.LimitRankingDataAll[GoeDynamicStatusManager.Instance.LimitRankingDataID];
        }

        if (data == null)
        {
            return new LimitRankingListData();
        }

        return data;
    }
    /// <summary>
    /// 限定　友達　マトリックス
    /// </summary>
    LimitRankingListData GetLimitRankingDataFriend()
    {
        // Same lookup against the friend dictionary, with the same empty-object fallback.
        LimitRankingListData data = null;

        if (GoeDynamicStatusManager.Instance.LimitRankingDataFriend.ContainsKey(GoeDynamicStatusManager.Instance.LimitRankingDataID))
        {
            data = GoeDynamicStatusManager.Instance.LimitRankingDataFriend[GoeDynamicStatusManager.Instance.LimitRankingDataID];
        }

        if (data == null)
        {
            return new LimitRankingListData();
        }

        return data;
    }


    public override void SceneRelease()
    {
        // Only reports release completion back to the scene manager; avatars are handled in
        // TapBackButton.
        GoeSceneManager.Instance.FinSceneRelease();
    }

    /// <summary>
    /// Re-shows the layout for the new orientation, lets every child with a
    /// ChangeScreenRotationStretch method adapt (DontRequireReceiver ignores objects without one),
    /// and re-enables any sub view colliders collected earlier.
    /// </summary>
    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        ShowAllByScreenDirection();
        BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
        SetCurrentSubViewBtnActive(true);
    }

    /// <summary>
    /// BackScene makes the exit one-shot; avatars are destroyed before the fade so none outlive the
    /// scene.
    /// </summary>
    public void TapBackButton()
    {
        if (BackScene)
            return;

        BackScene = true;

        DestroyAllPanelAvata();

        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);

        StartCoroutine(ChangeScene());
    }

    /// <summary>
    /// Waits for the full blackout before removing the scene, so the removal is never visible.
    /// </summary>
    IEnumerator ChangeScene()
    {
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
        GoeSceneManager.Instance.RemoveScene();
    }


    /// <summary>
    /// Network or cache callback that builds the first screen; eCode is not read. It relies on
    /// SetActiveViewType to restore the sub view type after it is cleared to None.
    /// </summary>
    void initRanking(GalreBex.ErrorCode eCode)
    {
        ShowAllByScreenDirection();

        playerName = GoeUserStatusManager.Instance.getUserName();

        RankingListData rankingOverAllData = GetRankingOverAllData();

        if (!rankingOverAllData.IsValid(false))
        {
        }
        else
        {
            playerRankOverall_PeriodStart = rankingOverAllData.start_period;
            playerRankOverall_PeriodEnd = rankingOverAllData.end_period;

            DateTime sDt = GoeGenericFunction.Instance.UnixTimeToDateTime("" + playerRankOverall_PeriodStart);
            DateTime eDt = GoeGenericFunction.Instance.UnixTimeToDateTime("" + playerRankOverall_PeriodEnd);
            playerRankOverAllPeirodStr = sDt.ToString("yyyy/MM/dd") + " ～ " + eDt.ToString("MM/dd");

            if (rankingOverAllData.ranking_data != null)
            {
                for (int i = 0; i < rankingOverAllData.ranking_data.Count; i++)
                {
                    Hashtable listData = (Hashtable)rankingOverAllData.ranking_data[i];
                    Hashtable chara_data = (Hashtable)listData["chara_data"];
                    string User_Name = (string)listData["user_name"];

                    // A row matches when String.Compare with the player name returns 0; the first
                    // match fills the player fields and ends the loop.
                    if (String.Compare(playerName, User_Name) == 0)
                    {
                        // The value may be boxed as int or long, so the type is checked before
                        // unboxing; unboxing to the other type would throw.
                        if (listData["value"].GetType() == typeof(int))
                        {
                            playerRankOverall_Value = (int)listData["value"];
                        }
                        else
                        {
                            playerRankOverall_Value = (long)listData["value"];
                        }

                        playerRankOverall_rank = (int)listData["rank"];
                        playerRankOverall_Friend_cd = (int)listData["friend_cd"];
                        break;
                    }
                }
            }
            else
            {   //プレーヤーデータないと一致できないので放置
            }
        }

        // Setting MVPBoss first makes the active type differ from OverAll, so
        // ChangeRankingMainView does not return early and the overall panel is always redrawn.
        _activeMainViewType = RANKING_MAINVIEW_TYPE.MVPBoss;
        ChangeRankingMainView(RANKING_MAINVIEW_TYPE.OverAll);

        // Clearing both sub types to None resets the tabs: every sub view root and child is
        // hidden, every sub tab gets the inactive sprite without animation, and no list update
        // runs.
        _preActiveSubViewType = RANKING_SUBVIEW_TYPE.None;
        _activeSubViewType = RANKING_SUBVIEW_TYPE.None;
        ChangeRankingSubView(RANKING_SUBVIEW_TYPE.None);

        // SetActiveViewType restores the starting type and GoOverAllSubView taps its tab; because
        // the tap copies the active type into the previous type, the starting tab animates as
        // active. With the overall timestamp just stamped by RequestRankingOverAllData, the
        // overall tab redraws from cache without a second request.
        SetActiveViewType();
        GoOverAllSubView();

        // Cleared last, after the first list has been requested or drawn.
        isWaiting = false;
    }

    /// <summary>
    /// Used throughout to pick the horizontal or vertical variant of every view array.
    /// </summary>
    public static bool IsHorizontal()
    {
        return GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
    }
    /// <summary>
    /// Does nothing while the friend overlay is shown; otherwise shows only the root and background
    /// of the current orientation, returns panel avatars to the avatar manager and redraws the
    /// active list in that layout.
    /// </summary>
    void ShowAllByScreenDirection()
    {
        if (isUserStatusView)
        {
            return;
        }
        //横と縦の原点基準点をセットする
        if (IsHorizontal())
        {
            SetPanelVisible(viewRootH, true);
            SetPanelVisible(viewRootV, false);
            SetPanelVisible(BackgroundH, true);
            SetPanelVisible(BackgroundV, false);
        }
        else
        {
            SetPanelVisible(viewRootV, true);
            SetPanelVisible(viewRootH, false);
            SetPanelVisible(BackgroundV, true);
            SetPanelVisible(BackgroundH, false);

        }

        RecycleAllPanelAvata();


        if (_activeSubViewType != RANKING_SUBVIEW_TYPE.None)
        {
            if (!isUserStatusView)
            {
                ChangeRankingSubView(_activeSubViewType);  // 再度ロードする
            }
        }

    }

    /// <summary>
    /// Hands the ten avatar names back to GoeAvatarManager for reuse, so the next draw can rebuild
    /// them; DestroyAllPanelAvata uses the same names when leaving the scene.
    /// </summary>
    void RecycleAllPanelAvata()
    {
        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllAvataName + RankingAvataPrincessName);
        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllAvataName + RankingAvataSoliderName);

        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllOverAllAvataName + RankingAvataPrincessName + "0");
        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllOverAllAvataName + RankingAvataSoliderName + "0");
        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllOverAllAvataName + RankingAvataPrincessName + "1");
        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllOverAllAvataName + RankingAvataSoliderName + "1");

        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllFriendAvataName + RankingAvataPrincessName + "0");
        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllFriendAvataName + RankingAvataSoliderName + "0");
        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllFriendAvataName + RankingAvataPrincessName + "1");
        GoeAvatarManager.Instance.RecycleAvatar(RankingOverAllFriendAvataName + RankingAvataSoliderName + "1");

    }

    /// <summary>
    /// Called from TapBackButton, before the exit fade, for the same ten names that
    /// RecycleAllPanelAvata returns.
    /// </summary>
    void DestroyAllPanelAvata()
    {
        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllAvataName + RankingAvataPrincessName);
        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllAvataName + RankingAvataSoliderName);

        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllOverAllAvataName + RankingAvataPrincessName + "0");
        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllOverAllAvataName + RankingAvataSoliderName + "0");
        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllOverAllAvataName + RankingAvataPrincessName + "1");
        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllOverAllAvataName + RankingAvataSoliderName + "1");

        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllFriendAvataName + RankingAvataPrincessName + "0");
        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllFriendAvataName + RankingAvataSoliderName + "0");
        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllFriendAvataName + RankingAvataPrincessName + "1");
        GoeAvatarManager.Instance.DestroyAvatar(RankingOverAllFriendAvataName + RankingAvataSoliderName + "1");



    }

    void DebugViewInfo()
    {

    }

    #region ------------ mainview ----------------
    GameObject GetCurrentRootView()
    {
        return IsHorizontal() ? viewRootH : viewRootV;
    }
    GameObject GetCurrentMainViewBackground()
    {
        return IsHorizontal() ? BackgroundH : BackgroundV;
    }
    GameObject[] GetCurrentMainViewChildList()
    {
        return IsHorizontal() ? mainViewChildListH : mainViewChildListV;
    }
    /// <summary>
    /// Returns null when the main type is None, so callers must handle a missing panel.
    /// </summary>
    GameObject GetCurrentMainView()
    {
        int index = GetActiveMainViewIndex();
        if (index != -1)
        {
            return GetCurrentMainViewChildList()[index];
        }

        return null;
    }

    int GetActiveMainViewIndex()
    {
        switch (_activeMainViewType)
        {
            case RANKING_MAINVIEW_TYPE.OverAll:
                return 0;
            case RANKING_MAINVIEW_TYPE.LimitRanking:
                return 1;
            case RANKING_MAINVIEW_TYPE.MVPBoss:
                return 2;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Toggles the colliders of the first two main tab buttons of the current orientation and of
    /// the vertical list, so it needs at least two entries in each; RequestRankingListData disables
    /// them during a request and ChangeRankingSubView(ErrorCode) enables them again.
    /// </summary>
    public void EnableSubViewTabBtn(bool enableFlag)
    {
        GameObject[] mainTabBtn = IsHorizontal() ? mainViewTabBtnListH : mainViewTabBtnListV;
        mainTabBtn[0].GetComponent<Collider>().enabled = enableFlag;
        mainTabBtn[1].GetComponent<Collider>().enabled = enableFlag;

        mainViewTabBtnListV[0].GetComponent<Collider>().enabled = enableFlag;
        mainViewTabBtnListV[1].GetComponent<Collider>().enabled = enableFlag;

    }

    /// <summary>
    /// Network callback that only clears the waiting flag; eCode is not read.
    /// </summary>
    public void ShowStatusGUI(GalreBex.ErrorCode eCode)
    {
        isWaiting = false;
    }

    /// <summary>
    /// Returns early when the type is already active, so callers that need a redraw must first
    /// change _activeMainViewType, as initRanking does.
    /// </summary>
    public void ChangeRankingMainView(RANKING_MAINVIEW_TYPE mainViewType)
    {

        if (_activeMainViewType == mainViewType) return;

        int prewIndex = GetActiveMainViewIndex();

        _activeMainViewType = mainViewType;

        int nowIndex = GetActiveMainViewIndex();

        // Only the child at the new index is shown; with None, index -1, every main child is
        // hidden.
        GameObject[] mainChildList = IsHorizontal() ? mainViewChildListH : mainViewChildListV;
        for (int i = 0; i < mainChildList.Length; i++)
        {
            if (i == nowIndex)
            {
                SetPanelVisible(mainChildList[i], true);
            }
            else
            {
                SetPanelVisible(mainChildList[i], false);
            }
        }

        // The new tab grows with animation, the previously active one shrinks with animation and
        // the rest are set inactive without animation; -1 indexes pass the length check and match
        // no tab.
        GameObject[] mainTabBtn = IsHorizontal() ? mainViewTabBtnListH : mainViewTabBtnListV;

        if (mainTabBtn != null && mainTabBtn.Length > prewIndex && mainTabBtn.Length > nowIndex)
        {
            for (int i = 0; i < mainTabBtn.Length; i++)
            {
                GameObject mTabBtn = mainTabBtn[i];
                GameObject scaleTarget = mainTabBtn[i].transform.parent.gameObject;

                if (i == nowIndex)
                {
                    SetTabBtnEnable(mTabBtn, true, scaleTarget, true);
                }
                else if (i == prewIndex)
                {
                    SetTabBtnEnable(mTabBtn, false, scaleTarget, true);
                }
                else
                {
                    SetTabBtnEnable(mTabBtn, false, scaleTarget, false);
                }
            }
        }
        // The overall panel is refilled whichever main type was chosen.
        initMainViewOverAll();
    }
    /// <summary>
    /// Sprite names used for the selected and unselected tab states by SetTabBtnEnable.
    /// </summary>
    public string activeBtnSpriteName = "bt_if_tab_b";
    public string inactiveBtnSpriteName = "bt_if_tab_a";
    /// <summary>
    /// Sets normal, hover and pressed sprites to the same name so the tab keeps its state look
    /// while touched, then plays the parent's TweenScale forward when activated and in reverse when
    /// deactivated; withAnim false changes only the sprite.
    /// </summary>
    private void SetTabBtnEnable(GameObject tabBtnTarget, bool activeFlag, GameObject animTarget, bool withAnim)
    {
        if (tabBtnTarget != null && tabBtnTarget.GetComponent<UIImageButton>() != null)
        {
            UIImageButton uiBtn = tabBtnTarget.GetComponent<UIImageButton>();
            string iconName = activeFlag ? activeBtnSpriteName : inactiveBtnSpriteName;
            
            uiBtn.normalSprite = iconName;
            uiBtn.hoverSprite = iconName;
            uiBtn.pressedSprite = iconName;
            uiBtn.target.spriteName = iconName;
        }


        if (withAnim)
        {
            if (animTarget != null && animTarget.GetComponent<TweenScale>() != null)
            {
                animTarget.GetComponent<TweenScale>().Play(activeFlag);
            }
        }

    }

    //総合
    void initMainViewOverAll()
    {
        // Two passes: j = 0 fills the horizontal overall panel and j = 1 the vertical one, so both
        // are ready before a rotation.
        for (int j = 0; j < 2; j++)
        {
            GameObject mainView = mainViewChildListH[0];
            
            if (j == 0) mainView = mainViewChildListH[0];
            if (j == 1) mainView = mainViewChildListV[0];

            RankingListData rankingOverAllData = GetRankingOverAllData();

            // Without valid data the panel shows the title with a blank name and period and -1 for
            // value and rank.
            if (!rankingOverAllData.IsValid(false))
            {
                Debug.Log("rankingListData is Valid");
                GoeRankingMVPBossListItem mVPBossListItem = mainView.GetComponent<GoeRankingMVPBossListItem>();
                mVPBossListItem.SetListItemValue("総合ランキング", " ", " ", -1, -1);
            }
            else
            {
                //データ集計
                Hashtable listData = (Hashtable)rankingOverAllData.ranking_data[0];
                // The first row of ranking_data, the top entry, supplies the rank, value, name and
                // character data shown on the panel.
                int rank = (int)listData["rank"];
                long value = 0;

                if (listData["value"].GetType() == typeof(int))
                {
                    value = (int)listData["value"];
                }
                else
                {
                    value = (long)listData["value"];
                }

                Hashtable charaData = (Hashtable)listData["chara_data"];
                string userNaem = (string)listData["user_name"];

                int job = (int)charaData["chara_job"];
                int level = (int)charaData["chara_level"];
                int princess = (int)charaData["chara_princess"];
                int weapon = (int)charaData["chara_weapon"];
                int acc1 = (int)charaData["chara_p_acc1"];
                int acc2 = (int)charaData["chara_p_acc2"];
                // Skill level defaults to 5 when the character data has no chara_skill_lv key.
                int skilllevel = 5;

                if (charaData.ContainsKey("chara_skill_lv"))
                {
                    skilllevel = (int)charaData["chara_skill_lv"];
                }

                GoeRankingMVPBossListItem mVPBossListItem = mainView.GetComponent<GoeRankingMVPBossListItem>();


                // Avatars are built only in the pass matching the current orientation, j = 0 when
                // horizontal and j = 1 when vertical, so only one set of avatars is created per
                // call.
                bool showFlag = j == 0 ? true : false;

                if (showFlag == IsHorizontal())
                {   //横と縦を同時表示防ぐ

                    string avataName_Princess = RankingOverAllAvataName + RankingAvataPrincessName;
                    string avataName_Solider = RankingOverAllAvataName + RankingAvataSoliderName;

                    mVPBossListItem.SetMainViewItemAvata(mainView, avataName_Princess, avataName_Solider, princess, weapon, skilllevel, IsHorizontal(), acc1, acc2);

                    // Each avatar name is cached once; later passes keep the first object stored
                    // under that name.
                    if (!avataHashtable.ContainsKey(avataName_Princess))
                    {
                        avataHashtable.Add(avataName_Princess, mVPBossListItem.avaPrincess);
                    }
                    if (!avataHashtable.ContainsKey(avataName_Solider))
                    {
                        avataHashtable.Add(avataName_Solider, mVPBossListItem.avaSolider);
                    }
                }


                // Text and numbers are set for both orientations, even in the pass where the
                // avatar is skipped.
                mVPBossListItem.SetListItemValue("総合ランキング", userNaem, playerRankOverAllPeirodStr, value, rank);
            }


        }

    }


    void NoDataExceptionCallBack(NorvaLix.CallBackType Type)
    {
    }
    #endregion

    #region ------------ sub view ----------------

    GameObject[] GetCurrentSubViewRootList()
    {
        return IsHorizontal() ? subViewListH : subViewListV;
    }
    /// <summary>
    /// Returns null when the sub type is None; otherwise the root of the current orientation at
    /// GetActiveSubViewIndex.
    /// </summary>
    GameObject GetCurrentSubView()
    {
        int index = GetActiveSubViewIndex();
        if (index != -1)
        {
            return GetCurrentSubViewRootList()[index];
        }

        return null;
    }

    GameObject[] GetCurrentSubViewChildList()
    {
        return IsHorizontal() ? subViewChildListH : subViewChildListV;
    }
    GameObject GetCurrentSubViewChild()
    {
        int index = GetActiveSubViewChildIndex(_activeSubViewType);
        if (index != -1)
        {
            return GetCurrentSubViewChildList()[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// None maps to -1, which GetCurrentSubView turns into null; several types share a root, so
    /// switching between them keeps the same root visible.
    /// </summary>
    int GetActiveSubViewIndex()
    {
        switch (_activeSubViewType)
        {
            case RANKING_SUBVIEW_TYPE.OverAll_OverAll:
                return 0;
            case RANKING_SUBVIEW_TYPE.OverAll_Friend:
                return 0;
            case RANKING_SUBVIEW_TYPE.LimitRanking_OverAll:
                return 1;
            case RANKING_SUBVIEW_TYPE.LimitRanking_Friend:
                return 1;
            case RANKING_SUBVIEW_TYPE.MVPBoss_OverAll:
                return 2;
            case RANKING_SUBVIEW_TYPE.MVPBoss_Friend:
                return 2;
            case RANKING_SUBVIEW_TYPE.MVPBoss_Bonus:
                return 1;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Both backgrounds are hidden first so only the current orientation's background can be shown.
    /// </summary>
    void ShowCurrentViewBackground(bool showFlag)
    {
        BackgroundH.SetActive(false);
        BackgroundV.SetActive(false);
        GetCurrentMainViewBackground().SetActive(showFlag);
    }
    /// <summary>
    /// Always re-enables the colliders saved by an earlier false call, whatever activeFlag is. With
    /// false and an existing sub view it then replaces the saved list with every BoxCollider under
    /// that view and disables them, so taps cannot reach list rows behind an overlay.
    /// </summary>
    void SetCurrentSubViewBtnActive(bool activeFlag)
    {
        for (int i = 0; i < viewCollidersList.Count; i++)
        {
            viewCollidersList[i].GetComponent<Collider>().enabled = true;
        }

        GameObject subView = GetCurrentSubView();
        if (subView != null && !activeFlag)
        {
            viewCollidersList.Clear();

            BoxCollider[] subViewButtonChildren = subView.GetComponentsInChildren<BoxCollider>();
            for (int i = 0; i < subViewButtonChildren.Length; i++)
            {
                subViewButtonChildren[i].enabled = false;
                viewCollidersList.Add(subViewButtonChildren[i]);
            }
        }
        else
        {

        }
    }
    /// <summary>
    /// Hiding acts on the whole root view; showing activates the root and hides every other sub
    /// view root and child, leaving the current ones as they were.
    /// </summary>
    void ShowCurrentSubView(bool showFlag)
    {
        if (!showFlag)
        {
            GetCurrentRootView().SetActive(false);
        }
        else
        {
            GetCurrentRootView().SetActive(true);

            GameObject[] subViewRootList = GetCurrentSubViewRootList();
            for (int i = 0; i < subViewRootList.Length; i++)
            {
                if (subViewRootList[i] != GetCurrentSubView())
                {
                    subViewRootList[i].SetActive(false);
                }
            }

            GameObject[] subViewChildList = GetCurrentSubViewChildList();
            for (int i = 0; i < subViewChildList.Length; i++)
            {
                if (subViewChildList[i] != GetCurrentSubViewChild())
                {
                    subViewChildList[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Maps the active type to its object list field; None gives null.
    /// </summary>
    List<GameObject> GetActiveSubViewChildObjectList()
    {
        switch (_activeSubViewType)
        {
            case RANKING_SUBVIEW_TYPE.OverAll_OverAll:
                return subView_OverAllOverAllList;
            case RANKING_SUBVIEW_TYPE.OverAll_Friend:
                return subViewOverAllFriendList;
            case RANKING_SUBVIEW_TYPE.LimitRanking_OverAll:
                return subView_LimitOverAllList;
            case RANKING_SUBVIEW_TYPE.LimitRanking_Friend:
                return subView_LimitFriendList;
            case RANKING_SUBVIEW_TYPE.MVPBoss_OverAll:
                return subView_MVPBossOverAllList;
            case RANKING_SUBVIEW_TYPE.MVPBoss_Friend:
                return subView_MVPBossFriendList;
            case RANKING_SUBVIEW_TYPE.MVPBoss_Bonus:
                return subView_MVPBossBonusList;
            default:
                return null;
        }
    }
    /// <summary>
    /// Fixed index 0 to 6 per type, in enum order; it selects children and tabs and, plus one, the
    /// network mode. None gives -1.
    /// </summary>
    int GetActiveSubViewChildIndex(RANKING_SUBVIEW_TYPE type)
    {
        switch (type)
        {
            case RANKING_SUBVIEW_TYPE.OverAll_OverAll:
                return 0;
            case RANKING_SUBVIEW_TYPE.OverAll_Friend:
                return 1;
            case RANKING_SUBVIEW_TYPE.LimitRanking_OverAll:
                return 2;
            case RANKING_SUBVIEW_TYPE.LimitRanking_Friend:
                return 3;
            case RANKING_SUBVIEW_TYPE.MVPBoss_OverAll:
                return 4;
            case RANKING_SUBVIEW_TYPE.MVPBoss_Friend:
                return 5;
            case RANKING_SUBVIEW_TYPE.MVPBoss_Bonus:
                return 6;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Network and cache callback: re-enables the main tab colliders, redraws the active list and
    /// clears the waiting flag; eCode is not read.
    /// </summary>
    public void ChangeRankingSubView(GalreBex.ErrorCode eCode)
    {
        EnableSubViewTabBtn(true);
        ChangeRankingSubView(_activeSubViewType);
        isWaiting = false;
    }

    public void ChangeRankingSubView(RANKING_SUBVIEW_TYPE subViewType)
    {
        ChangeRankingSubViewCustom(subViewType, true);
    }

    /// <summary>
    /// Hides every sub view root of the current orientation; SceneInit calls it before any data has
    /// arrived.
    /// </summary>
    public void ChangeRankingSubView2(GoeRankingScene.RANKING_SUBVIEW_TYPE subViewType)
    {
        GameObject[] subViewRootList = GetCurrentSubViewRootList();
        int curIndex = GetActiveSubViewIndex();

        for (int i = 0; i < subViewRootList.Length; i++)
        {
            SetPanelVisible(subViewRootList[i], false);
        }
    }

    /// <summary>
    /// subview activeduring issue resolve
    /// </summary>
    /// <param name="subViewType"></param>
    /// <param name="showNow"></param>
    public void ChangeRankingSubViewCustom(RANKING_SUBVIEW_TYPE subViewType, bool showNow)
    {
        // Indexes come from the stored previous and active types, not from subViewType; the
        // argument only decides whether the final list update runs.
        int prewIndex = GetActiveSubViewChildIndex(_preActiveSubViewType);
        int nowIndex = GetActiveSubViewChildIndex(_activeSubViewType);

        GameObject[] subViewRootList = GetCurrentSubViewRootList();
        // Only the root used by the active type stays visible.
        int curIndex = GetActiveSubViewIndex();
        for (int i = 0; i < subViewRootList.Length; i++)
        {
            if (i == curIndex)
            {
                SetPanelVisible(subViewRootList[i], true);
            }
            else
            {
                SetPanelVisible(subViewRootList[i], false);
            }
        }

        int actIndex = GetActiveSubViewChildIndex(_activeSubViewType);
        GameObject[] subViewChildList = IsHorizontal() ? subViewChildListH : subViewChildListV;
        for (int i = 0; i < subViewChildList.Length; i++)
        {
            if (i == actIndex)
            {
                SetPanelVisible(subViewChildList[i], true);

                // The list is filled before its rows are toggled, so row validity reflects the new
                // data; rows whose item reports isValid stay active and the rest are hidden.
                UpdateUISubViewList();

                BriterenRankingSubViewChildList scrollCtrl = subViewChildList[i].GetComponent<BriterenRankingSubViewChildList>();
                for (int j = 0; j < scrollCtrl.scrollPanelItemList.Count; j++)
                {
                    GoeRankingSubViewChildListItem itemCtrl = scrollCtrl.scrollPanelItemList[j].GetComponent<GoeRankingSubViewChildListItem>();
                    if (itemCtrl != null && itemCtrl.isValid)
                    {
                        scrollCtrl.scrollPanelItemList[j].SetActive(true);
                    }
                    else
                    {
                        scrollCtrl.scrollPanelItemList[j].SetActive(false);
                    }
                }
            }
            else
            {
                SetPanelVisible(subViewChildList[i], false);
            }
        }

        GameObject[] subTabBtn = IsHorizontal() ? subViewTabBtnListH : subViewTabBtnListV;

        // Tab styling follows the same rule as the main tabs: the new tab grows, the previous one
        // shrinks and the others stay small.
        if (subTabBtn != null && subTabBtn.Length > prewIndex && subTabBtn.Length > nowIndex)
        {
            for (int i = 0; i < subTabBtn.Length; i++)
            {
                GameObject sTabBtn = subTabBtn[i];
                GameObject scaleTarget = subTabBtn[i].transform.parent.gameObject;

                if (i == nowIndex)
                {
                    SetTabBtnEnable(sTabBtn, true, scaleTarget, true);
                }
                else if (i == prewIndex)
                {
                    SetTabBtnEnable(sTabBtn, false, scaleTarget, true);
                }
                else
                {
                    SetTabBtnEnable(sTabBtn, false, scaleTarget, false);
                }
            }
        }

        // None skips the update because UpdateUISubViewList needs a real child index.
        if (subViewType != RANKING_SUBVIEW_TYPE.None)
        {
            UpdateUISubViewList();
        }

        // With showNow false, as TapBackStatusButton passes, the active root is hidden again after
        // being drawn.
        if (!showNow)
        {
            SetPanelVisible(subViewRootList[curIndex], false);
            SetPanelVisible(subViewRootList[curIndex], false);
        }


    }


    void InitSubViewChildListData(List<GameObject> listVar)
    {
        listVar = new List<GameObject>();
        GameObject[] subViewChildList = new GameObject[3];
        for (int i = 0; i < subViewChildList.Length; i++)
        {
            listVar.Add(subViewChildList[i]);
        }
    }

    /// <summary>
    /// Precondition: the active type is not None, since its child index selects the child object.
    /// Null data, as for the boss lists, is replaced by the ranking_data of a new RankingListData
    /// with dataCount 0.
    /// </summary>
    void UpdateUISubViewList()
    {
        //サブリストマトリックス計分情報更新
        int nowIndex = GetActiveSubViewChildIndex(_activeSubViewType);
        GameObject targetSubViewObj = GetCurrentSubViewChildList()[nowIndex];
        BriterenRankingSubViewChildList subViewChildList = targetSubViewObj.GetComponent<BriterenRankingSubViewChildList>();

        ArrayList rankingList = GetActiveSubViewChildListData();
        if (rankingList != null && rankingList != null)
        {
            subViewChildList.dataCount = rankingList.Count;
            subViewChildList.UpdateUIViewData(ref rankingList, _activeSubViewType);
        }
        else
        {
            subViewChildList.dataCount = 0;

            rankingList = new RankingListData().ranking_data;
            subViewChildList.UpdateUIViewData(ref rankingList, _activeSubViewType);
        }

    }

    #endregion

    /// <summary>
    /// Switches the main panel to overall; ChangeRankingMainView ignores a tap on the tab already
    /// active.
    /// </summary>
    void TapMainUIOverAll()
    {
        ChangeRankingMainView(RANKING_MAINVIEW_TYPE.OverAll);
    }
    /// <summary>
    /// Switches the main panel to the boss view, with the same early return for an already active
    /// tab.
    /// </summary>
    void TapMainUIMVPBonus()
    {
        ChangeRankingMainView(RANKING_MAINVIEW_TYPE.MVPBoss);
    }

    /// <summary>
    /// Redraws the active list and slides the root back with direction -1.
    /// </summary>
    void ReturnMainView()
    {
        ChangeRankingSubView(_activeSubViewType);
        GoSubViewAnim(-1);
    }

    #region
    /// <summary>
    /// Each tap handler stores the current type as previous before switching, so the tab animation
    /// knows which tab to shrink, then fetches or redraws the new list.
    /// </summary>
    void TapSubViewOverAllOverAll()
    {
        _preActiveSubViewType = _activeSubViewType;
        _activeSubViewType = RANKING_SUBVIEW_TYPE.OverAll_OverAll;
        RequestRankingListData(_activeSubViewType);
    }
    void TapSubViewOverAllFriend()
    {
        _preActiveSubViewType = _activeSubViewType;
        _activeSubViewType = RANKING_SUBVIEW_TYPE.OverAll_Friend;
        RequestRankingListData(_activeSubViewType);
    }
    void TapSubViewLimitRankingOverAll()
    {
        _preActiveSubViewType = _activeSubViewType;
        _activeSubViewType = RANKING_SUBVIEW_TYPE.LimitRanking_OverAll;
        RequestRankingListData(_activeSubViewType);
    }
    void TapSubViewLimitRankingFriend()
    {
        _preActiveSubViewType = _activeSubViewType;
        _activeSubViewType = RANKING_SUBVIEW_TYPE.LimitRanking_Friend;
        RequestRankingListData(_activeSubViewType);
    }
    void TapSubViewMVPOverAll()
    {
        _preActiveSubViewType = _activeSubViewType;
        _activeSubViewType = RANKING_SUBVIEW_TYPE.MVPBoss_OverAll;
        RequestRankingListData(_activeSubViewType);
    }
    void TapSubViewMVPFriend()
    {
        _preActiveSubViewType = _activeSubViewType;
        _activeSubViewType = RANKING_SUBVIEW_TYPE.MVPBoss_Friend;
        RequestRankingListData(_activeSubViewType);
    }
    void TapSubViewMVPBonus()
    {
        _preActiveSubViewType = _activeSubViewType;
        _activeSubViewType = RANKING_SUBVIEW_TYPE.MVPBoss_Bonus;
        RequestRankingListData(_activeSubViewType);
    }

    /// <summary>
    /// 総合　へ移動
    /// </summary>
    void GoOverAllSubView()
    {
        // Root 0 means an overall type and root 1 a limit or bonus type, and the matching overall
        // tab is tapped; any other root just redraws.
        if (GetActiveSubViewIndex() == 0)
        {	//総合予定場所判定　合ってたらすぐ要求
            TapSubViewOverAllOverAll();
        }
        else if (GetActiveSubViewIndex() == 1)
        {	//限定シーン場合　すぐ要求
            TapSubViewLimitRankingOverAll();
        }
        else
        {
            ChangeRankingSubView(_activeSubViewType);
        }

        // Snaps both roots to the current root position without a slide.
        onCompleteGoSubView();
    }

    /// <summary>
    /// Mvp-ボス　へ移動
    /// </summary>
    void GoMVPBossSubView()
    {
        // Any root other than 1 switches to the boss overall list, while root 1 redraws the active
        // list; then the root slides with direction 1.
        if (GetActiveSubViewIndex() != 1)
        {	//MvpボスじゃないようだけどMVP-ボスへ移動
            TapSubViewMVPOverAll();
        }
        else
        {
            ChangeRankingSubView(_activeSubViewType);
        }
        GoSubViewAnim(1);
    }

    /// <summary>
    /// The list camera is reset to the first item before sliding. The root moves 3600 units left
    /// per unit of direction over 0.5 seconds, e.g. direction 1 takes x from 0 to -3600 and
    /// direction -1 takes it from -3600 back to 0, and iTween calls onCompleteGoSubView on this
    /// object at the end.
    /// </summary>
    void GoSubViewAnim(int direction)
    {
        GoSubViewAnimDirection = direction;

        GameObject rootView = GetCurrentRootView();
        BriterenRankingSubViewChildList subViewChild = GetCurrentSubViewChild().GetComponent<BriterenRankingSubViewChildList>();
        subViewChild.draggableCamera.transform.localPosition = subViewChild.firstItemCameraCenterPos;

        Vector3 anim = rootView.transform.localPosition + new Vector3(-3600 * direction, 0f, 0f);
        iTween.MoveTo(rootView, iTween.Hash("position", anim,
            "time", 0.5f,
            "looptype", iTween.LoopType.none,
            "easetype", iTween.EaseType.easeOutCubic,
            "islocal", true,
            "delay", 0,
            "onComplete", "onCompleteGoSubView",
            "onCompleteTarget", gameObject
            ));
    }

    #endregion

    /// <summary>
    /// Sets the flag that GoFriendStatusView checks to ignore row taps.
    /// </summary>
    public void EnableSeceneBtn(bool enableFlag)
    {
        btnEnable = enableFlag;
    }

    #region ----- view status -----

    /// <summary>
    /// Row tap handler whose msgSender's parent holds the list item. The btnEnable check allows one
    /// tap at a time: it locks buttons, and FadeEndCallMethod or a negative friend code unlocks
    /// them.
    /// </summary>
    void GoFriendStatusView(GameObject msgSender)
    {
        if (btnEnable)
        {
            EnableSeceneBtn(false);
        }
        else
        {
            return;
        }

        GoeRankingSubViewChildListItem msgSenderItem2 = msgSender.transform.parent.GetComponent<GoeRankingSubViewChildListItem>();
        clickPanelTitleColor = msgSenderItem2.GetTitleColor();
        int itemFriendCd = msgSenderItem2.GetFriendCd();
        // Rows with a negative friend code have no status to show, so buttons are unlocked and
        // nothing opens.
        if (itemFriendCd < 0)
        {
            EnableSeceneBtn(true);
            return;
        }

        // The code is stored on the dynamic status manager and passed from there to the overlay.
        GoeDynamicStatusManager.Instance.requestFriendCd = itemFriendCd;

        FriendStatusObj = Instantiate(FriendStatusPrefab);
        if (FriendStatusObj != null)
        {
            // isUserStatusView blocks the back key and orientation relayout until WaitFadeOut
            // clears it after closing.
            isUserStatusView = true;
            FriendStatusObj.transform.parent = transform;
            FriendStatusObj.transform.localScale = Vector3.one;

            GoeFrinedStatus scene = FriendStatusObj.GetComponent<GoeFrinedStatus>();
            // FadeEndCallMethod and EraseFriendStatus are names of methods on this class, given as
            // strings together with this transform; the overlay is placed at z -700 under it.
            scene.FadeEndCallMethod = "FadeEndCallMethod";
            scene.NameColor = clickPanelTitleColor;

            scene.StartDrawFriendStatus(GoeDynamicStatusManager.Instance.requestFriendCd, transform, "EraseFriendStatus",new Vector3(0, 0, -700f));
        }

    }

    /// <summary>
    /// Closes the overlay: restores background and colliders, re-taps the active list tab to
    /// refresh it (boss types are not re-tapped), shows the root again and keeps isUserStatusView
    /// set for one fade time.
    /// </summary>
    void EraseFriendStatus()
    {
        Destroy(FriendStatusObj);
        FriendStatusObj = null;
        ShowCurrentViewBackground(true);
        SetCurrentSubViewBtnActive(true);
        if (_activeSubViewType == RANKING_SUBVIEW_TYPE.OverAll_Friend)
        {
            TapSubViewOverAllFriend();
        }
        else if (_activeSubViewType == RANKING_SUBVIEW_TYPE.OverAll_OverAll)
        {
            TapSubViewOverAllOverAll();
        }
        else if (_activeSubViewType == RANKING_SUBVIEW_TYPE.LimitRanking_OverAll)
        {
            TapSubViewLimitRankingOverAll();
        }
        else if (_activeSubViewType == RANKING_SUBVIEW_TYPE.LimitRanking_Friend)
        {
            TapSubViewLimitRankingFriend();
        }

        GetCurrentRootView().SetActive(true);
        StartCoroutine(WaitFadeOut());
    }

    /// <summary>
    /// Holding isUserStatusView through the fade keeps the back key and relayout blocked until the
    /// overlay has faded out.
    /// </summary>
    IEnumerator WaitFadeOut()
    {
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
        isUserStatusView = false;
    }

    /// <summary>
    /// ランキングタイトル -> ステータス ui戻る
    /// </summary>
    public void TapBackStatusButton()
    {
        // Back action when the limit id is negative: returns avatars, hides the active sub view
        // root through showNow false, then fades back with DrawStatusScene(false).
        RecycleAllPanelAvata();
        ChangeRankingSubViewCustom(_activeSubViewType, false);
        StartCoroutine(DrawStatusScene(false));

    }

    /// <summary>
    /// Runs when the overlay has faded in: hides the ranking background, colliders and root behind
    /// it, then unlocks buttons for the overlay.
    /// </summary>
    void FadeEndCallMethod()
    {
        ShowCurrentViewBackground(false);
        SetCurrentSubViewBtnActive(false);
        ShowCurrentSubView(false);
        EnableSeceneBtn(true);
    }

    /// <summary>
    /// フェードイン
    /// </summary>
    /// <param name="_draw"></param>
    IEnumerator DrawStatusScene(bool _draw)
    {
        // Locks the back key and row taps for the blackout. With _draw false the root of the
        // current orientation and its colliders come back; afterwards isUserStatusView and
        // isStatusUI both take _draw, so false lets the back key act again.
        isWaiting = true;
        EnableSeceneBtn(false);

        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);

        if (!_draw)
        {
            if (IsHorizontal())
            {
                viewRootH.SetActive(true);
            }
            else
            {
                viewRootV.SetActive(true);
            }
            SetCurrentSubViewBtnActive(true);
        }


        isUserStatusView = _draw;

        EnableSeceneBtn(true);
        isWaiting = false;
        isStatusUI = _draw;
    }
    #endregion

    void onCompleteGoSubView()
    {
        GameObject rootView = GetCurrentRootView();
        Vector3 anim = rootView.transform.localPosition;
        viewRootH.transform.localPosition = anim;
        viewRootV.transform.localPosition = anim;
        GoSubViewAnimDirection = 0;
    }

    /// <summary>
    /// Active関数を使わずにパネルのVisibility（可視性）を設定する
    /// </summary>
    /// <param name="parentObj">画面のルートのパネル</param>
    /// <param name="isVisible">true:表示させる、false:表示させない</param>
    private void SetPanelVisible(GameObject parentObj, bool isVisible)
    {
        // Null objects are ignored. Besides SetActive, each UIPanel found under the object is
        // enabled or disabled to match.
        if (parentObj == null)
        {
            return;
        }

        parentObj.SetActive(isVisible);
        UIPanel[] panels = parentObj.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel panel in panels)
        {
            panel.enabled = isVisible;
        }
    }

    private enum BackButtonType
    {
        ranking,
        status,
        limitRanking,
    }

    /// <summary>
    /// None is last and maps to -1 in GetActiveMainViewIndex.
    /// </summary>
    public enum RANKING_MAINVIEW_TYPE
    {
        OverAll,
        LimitRanking,
        MVPBoss,
        None,
    }

    /// <summary>
    /// Order matches GetActiveSubViewChildIndex 0 to 6, which also sets the network mode and the
    /// child and tab array positions; None maps to -1.
    /// </summary>
    public enum RANKING_SUBVIEW_TYPE
    {
        OverAll_OverAll,
        OverAll_Friend,
        LimitRanking_OverAll,
        LimitRanking_Friend,
        MVPBoss_OverAll,
        MVPBoss_Friend,
        MVPBoss_Bonus,
        None
    }
}
