/*
 * Builds a vertically scrolling grid of story icons, one per "story_before" or "story_after" entry
 * of each cleared stage, and keeps its layout matched to the screen orientation. Init picks the
 * layout index GUIType (0 horizontal, 1 vertical), collects the entries from clear data and the
 * stage table, then instantiates one prefab per entry under ListTop. Every per-orientation array
 * is indexed by GUIType, so ChangeScreenRotation only resets it and repositions the existing
 * icons. Drag and flick events from the input manager move ListTop on y, Update eases flicks with
 * SmoothDamp, and the range component's callback cancels a flick at a scroll limit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeListStoryCollection : MonoBehaviour
{

    public UIPanel ListPanel;		//アイコンが収まる領域
    public UISlicedSprite SlicedSpriteScrollBarFor;
    public UISlicedSprite SlicedSpriteScrollBarBack;

    public GameObject storyPrefab;		//storyのひな形
    public GameObject ListTop;			//全ての親
    public GoeStoryController storyController;

    /// <summary>
    /// Index 0 is the horizontal layout and index 1 the vertical one, so each per-orientation array
    /// needs at least two entries. With columnMaxNum this sets the page size: 2×3 = 6 icons
    /// horizontally, 1×6 = 6 vertically.
    /// </summary>
    public int[] rowMaxNum = new int[] { 2, 1 };									//1行における表示最大数
    public int[] columnMaxNum = new int[] { 3, 6 };									//列数の最大数
    public float[] intervalRowPosition = new float[] { 400.0f, 435.0f };			//アイコンの横方向間隔
    public float[] intervalColumnPosition = new float[] { -135.0f, -135.0f };		//アイコンの縦方向間隔

    public GoeRangeSpecification Range;		//スクロールの制限移動範囲情報

    public Vector4[] PanlClipping = new Vector4[] {	//画面ボードのサイズ
		new Vector4(0.0f,-40.0f,850.0f,440.0f),
        new Vector4(0.0f,-40.0f,520.0f,725.0f),
	};

    public Vector2[] RangeSize = new Vector2[] {
		new Vector2(210.0f,-150.0f),
        new Vector2(0.0f,-250.0f),
	};

    public Vector2[] RangePos = new Vector2[] {
		new Vector2(850.0f,350.0f),
        new Vector2(520.0f,730.0f),
	};

    /// <summary>
    /// Not public, so Unity does not serialize it and these start positions are fixed in code.
    /// </summary>
    Vector3[] StartListPos = new Vector3[] {		//リスト始点
		new Vector3(-215.0f,110.0f,0.0f),
        new Vector3(0.0f,245.0f,0.0f),
	};

    public UIScrollBar ScrollBar;						//画面スクロールバー
    public GoeScrollBarController ScrollBarController;	//オブジェクトの横方向位置を求める

    public GoeListScene ListScene;		//親エンジン

    /// <summary>
    /// Kept in the same order as storyList, so one index refers to the same entry in both;
    /// ResetObjectPos relies on that order.
    /// </summary>
    private List<GameObject> StoryObjectList	= new List<GameObject>();	//story配置リスト
    private List<GoeCollectionObjectInfo> storyList = new List<GoeCollectionObjectInfo>();			//storyリスト

    private bool IsFlick;		//タッチフリック中はtrueになる
    private int ListCount;		//リスト総数
    private Vector3 velocity = Vector3.zero;		//フリック計算に使用
    private Vector3 MovePos;	//フリック目標位置
    private bool vMove;			//フリック移動フラグ

    private int GUIType;

    void OnEnable()
    {		//イベント登録
        BriterenInputManager.inputTouchMoveDeltaEvent += this.inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchFlickEvent += this.inputTouchFlickEvent;
    }

    void OnDisable()
    {		//イベント削除
        BriterenInputManager.inputTouchMoveDeltaEvent -= this.inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchFlickEvent -= this.inputTouchFlickEvent;
    }

    public void ChangeScreenRotation()
    {

        // Range checking and any running flick are stopped before ListTop jumps back to its start;
        // checking resumes one frame later in UpdateRangeLimitPos, and only if the list has icons.
        Range.StopCheckRange = true;
        Range.reMove = false;
        vMove = false;
        IsFlick = false;
        MovePos = Vector3.zero;

        GUIType = 0;

        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;
        }

        ListTop.transform.localPosition = StartListPos[GUIType];

        ResetObjectPos();

        StartCoroutine(UpdateGUI());
    }

    //SetActiveで表示された際に呼ばれる
    public void SetActiveScene()
    {
        // Lets children adjust their stretch for the new orientation before the list is laid out
        // again; DontRequireReceiver avoids errors where no child handles the message.
        BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);

        ChangeScreenRotation();
    }

    public void Init(GoeListScene _listScene)
    {				//アイコンリスト生成

        // GUIType must be set before CreateFrame, because positions, clipping and range values are
        // all read through it.
        GUIType = 0;

        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;
        }

        ListScene = _listScene;

        CreateStoryListData();
        CreateFrame();
    }

    private void CreateStoryListData()
    {		//リスト作成用 object list作成
        // Cleared first so a rebuild does not keep entries from an earlier call.
        storyList.Clear();

        Hashtable Data = GoeUserStatusManager.Instance.GetAllStageClearData();

        if (Data == null)
        {			//userデータが存在しない場合
            // storyList stays empty here, so CreateFrame returns without creating icons.
            return;
        }

        GoeTableData stageData = GoeDataTableManager.Instance.GetTableData("stagedatas");
        // ステージ情報取得
        foreach (StageStatusClass.StageStatusStr Status in Data.Values)
        {
            if (Status.Clear != 1)
            {
                continue;
            }

            if (!stageData.ContainsId(Status.StageID))
            {
                continue;
            }

            string storyBefore = stageData.GetStringFromId(Status.StageID, "story_before");
            string storyAfter = stageData.GetStringFromId(Status.StageID, "story_after");

            // The literal "none" marks a missing story; a stage with both stories yields two
            // entries, before (storyFlag false) and after (storyFlag true).
            if (storyBefore.Equals("none") && storyAfter.Equals("none"))
            {
                continue;
            }

            if(!storyBefore.Equals("none"))
            {
                GoeCollectionObjectInfo collectionData = new GoeCollectionObjectInfo();
                collectionData.dataObject = Status.StageID;
                collectionData.storyFlag = false;
                collectionData.dataId = Status.StageID;
                storyList.Add(collectionData);
            }

            if(!storyAfter.Equals("none"))
            {
                GoeCollectionObjectInfo collectionData = new GoeCollectionObjectInfo();
                collectionData.dataObject = Status.StageID;
                collectionData.storyFlag = true;
                collectionData.dataId = Status.StageID;
                storyList.Add(collectionData);
            }
        }

        // Orders entries by ascending stage id, so the grid reads stage by stage.
        storyList.Sort((GoeCollectionObjectInfo gcoi1, GoeCollectionObjectInfo gcoi2) => {
            return gcoi1.dataId - gcoi2.dataId;
        });
    }

    private void CreateFrame()
    {			//フレーム作成
        if (storyList == null || storyList.Count <= 0)
        {
            return;
        }

        // Range checking is paused while icons are placed and is switched back on by
        // UpdateRangeLimitPos after a frame.
        Range.StopCheckRange = true;

        ListTop.transform.localPosition = StartListPos[GUIType];

        const int zero = 0;
        int count = zero;

        for (count = zero; count < storyList.Count; count++)
        {			//アイコン生成
            GameObject storyObject = Instantiate(storyPrefab);
            storyObject.transform.parent = ListTop.transform;
            storyObject.transform.localPosition = CreateObjectPos(count);
            storyObject.transform.localRotation = Quaternion.identity;
            storyObject.transform.localScale = Vector3.one;
            StoryObjectList.Add(storyObject);
            GoeListStoryIcon icon = storyObject.GetComponent<GoeListStoryIcon>();
            // Passes this list's GameObject, which the icon sets as its UIButtonMessage target.
            icon.SettingIconList(storyList[count], gameObject, storyController, this);
        }

        // ListCount equals storyList.Count once the loop ends.
        ListCount = count;

        //移動範囲制限域コールバック呼び出し
        if (ListCount > 0)
        {
            // The limit callback is registered only when at least one icon exists.
            CallBack.RangeCallBack cb = new CallBack.RangeCallBack(RangeCallBack);
            Range.cb = cb;
        }

        StartCoroutine(UpdateGUI());
    }

    private Vector3 CreateObjectPos(int count)
    {		//アイコン配置位置の設定
        Vector3 CreatePos = Vector3.zero;

        // Example: horizontal, count 3 gives x = 400 × (3 % 2) = 400 and y = -135 × (3 / 2) =
        // -135; vertical, count 3 gives x = 0 and y = -405.
        CreatePos.x = intervalRowPosition[GUIType] * (count % rowMaxNum[GUIType]);
        CreatePos.y = intervalColumnPosition[GUIType] * (count / rowMaxNum[GUIType]);

        return CreatePos;
    }

    private void ResetObjectPos()
    {

        const int zero = 0;
        int count = zero;

        for (count = zero; count < StoryObjectList.Count; count++)
        {			//アイコン再配置
            GameObject storyObject = StoryObjectList[count];
            storyObject.transform.localPosition = CreateObjectPos(count);
        }
    }

    private IEnumerator UpdateGUI()
    {
        UpdatePanel();
        UpdateRange();
        // Limit positions and the scroll bar are computed only after the end of the frame, once
        // the new clip range and range size have been applied.
        yield return new WaitForEndOfFrame();
        UpdateRangeLimitPos();
        SetScrollBar();
    }

    //スクロールバー設定
    void SetScrollBar()
    {

        // Hidden when the icons fit on one page: horizontally, 5 icons < 2×3 disables it, while
        // exactly 6 enables it.
        if (ListCount < rowMaxNum[GUIType] * columnMaxNum[GUIType])
        {
            ScrollBar.enabled = false;
            ScrollBarController.enabled = false;
            SlicedSpriteScrollBarFor.enabled = false;
            SlicedSpriteScrollBarBack.enabled = false;
            return;
        }

        ScrollBar.enabled = true;
        ScrollBarController.enabled = true;
        SlicedSpriteScrollBarFor.enabled = true;
        SlicedSpriteScrollBarBack.enabled = true;

        ScrollBar.scrollValue = 0.0f;
        // Row count plus one; e.g. 7 icons horizontally gives 7 / 2 + 1 = 4.
        int Space = ListCount / rowMaxNum[GUIType] + 1;
        ScrollBarController.SetScrollBar(ListTop.transform, ScrollBar, columnMaxNum[GUIType], Space, false, Range.GetLimitPos(false));
        ScrollBar.gameObject.SetActive(true);
    }

    //パネルのクリップ範囲を設定
    void UpdatePanel()
    {
        ListPanel.clipRange = PanlClipping[GUIType];
    }

    //RangeComponentを制御
    void UpdateRange()
    {
        Range.rangeSize = RangeSize[GUIType];
        Range.rangePos = RangePos[GUIType];
    }

    //RangeComponentの情報をもとにRange内での移動制限位置を更新
    void UpdateRangeLimitPos()
    {
        if (ListCount > 0)
        {	//Listに内容があるなら
            Range.StopCheckRange = false;		//Rangeのチェック開始
            Range.ResetOriginPos();				//設定情報からクリップ座標の再計算
            Range.SetLimitClear();				//LimitPosのクリア
            Range.SetLimitPos();				//clipObjectの最大サイズまで制限できる可能性を作る
        }
    }

    //RangeComponentのコールバック関数
    //※Rangeがスクロールの移動制限範囲に達した
    //対象したtypeを渡す
    public void RangeCallBack(GoeRangeSpecification.TYPE type)
    {
        //L_R移動はあり得ないので、最後UP_DOWNだけとる
        if (type != GoeRangeSpecification.TYPE.OVER_LEFT)
        {
            // Any limit type other than OVER_LEFT cancels the flick, so Update stops easing toward
            // MovePos at the edge.
            vMove = false;
            IsFlick = false;
        }
    }

    private bool TapCheck()
    {
        // Drags and flicks are ignored while IsFlick is true.
        if (IsFlick)
        {			//フリックが動いてるなら
            return false;
        }
        return true;
    }

    public void SceneTap()
    {
        // A tap during a flick only cancels the flick and does nothing else.
        if (IsFlick)
        {			//フリックが動いてるなら、フリック停止
            IsFlick = false;
            vMove = false;
            return;
        }

        if (!TapCheck())
        {
            return;
        }
    }

    private void inputTouchMoveDeltaEvent(Vector2 pos)
    {
        if (!TapCheck())
        {
            return;
        }

        Vector3 ClipPos = ListTop.transform.localPosition;
        // Only the y axis follows the raw drag delta; x stays fixed.
        ClipPos.y += pos.y;
        ListTop.transform.localPosition = ClipPos;
    }

    private void inputTouchFlickEvent(Vector2 pos)
    {
        if (!TapCheck())
        {
            return;
        }

        vMove = true;
        MovePos = ListTop.transform.localPosition;

        // The target is 30% of the flick's y beyond the current position; e.g. y 0 with pos.y 200
        // gives MovePos.y 60.
        MovePos.y += pos.y * 0.3f;
    }

    //フリック処理
    void Update()
    {
        if (vMove)
        {	//移動ベクトルが数値もっていたら
            if (ListTop != null)
            {
                // velocity is carried across frames by ref; the 0.1 s smooth time controls the
                // ease, and the move ends within 0.1 units of the target.
                ListTop.transform.localPosition = Vector3.SmoothDamp(ListTop.transform.localPosition, MovePos, ref velocity, 0.1f);

                if (Vector3.Distance(ListTop.transform.localPosition, MovePos) <= 0.1f)
                {
                    vMove = false;
                    IsFlick = false;
                }
            }
            else
            {
                // If ListTop is gone, the flick is dropped.
                vMove = false;
                IsFlick = false;
            }
        }
    }
}
