using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives the stage-select screen overlay. It places the frame, menu, help panel and ticker for the
/// horizontal or vertical layout, opens and closes the menu and help panels, scrolls and drags the
/// ticker text, and routes the device back button. With ExecuteInEditMode, its Unity callbacks also
/// run in the editor.
/// </summary>
[ExecuteInEditMode]
public class GoeStageSelectUI : MonoBehaviour
{
    /// <summary>
    /// The values are used as array indices through GetHashCode, which returns the numeric value
    /// for an int-backed enum. TOP selects menu buttons 0 to 5 in ButtonStartIndex/ButtonEndIndex,
    /// MEMBER selects 6 to 8 and FRIEND selects 9 to 11.
    /// </summary>
    public enum MENU_TYPE {
        TOP = 0,
        MEMBER,
        FRIEND
    };
    
    public Camera UICamera;
    
    /// <summary>
    /// Indexed by the LINE_POS ordinals, so it needs at least four entries in TOP, BOTTOM, LEFT,
    /// RIGHT order.
    /// </summary>
    public GameObject   [] BGFrameLine;                 // 背景のフレームのライン
    /// <summary>
    /// Indexed by CORNER_POS; only the BOTTOM_LEFT entry is moved, in SetGUIPos.
    /// </summary>
    public GameObject   [] BGCorner;                    // 背景のフレームの隅
    public GameObject   AdMobLine;                      // AdMobを配置する為のライン
    public GameObject   StageScale;                     // ステージ詳細
    public GameObject   ArrowPanel;                     // 矢印
    public GameObject   TLObject;                       // 文字列表示オブジェクト
    public GameObject   HelpButon;                      // ヘルプボタン
    public GameObject   WebViewerPrefab;
    public GameObject[] AnchorObject;
    
    /// <summary>
    /// Looked up by TickeBtuttonIndex, HelpButtonIndex and MenuButtonIndex (17, 18 and 20 by
    /// default), so with those defaults it needs at least 21 entries; UpdateMenuButtonState
    /// switches every entry at once.
    /// </summary>
    public BoxCollider  [] ButtonList;                  // ボタンリスト
    public BoxCollider   DragCollider;                  // ドラッグ用当たり判定
    public BoxCollider   EventButtonCollider;           // イベントボタン用当たり判定
    /// <summary>
    /// Switched in step with LevelPanel in UpdateMenuPanel, so it must have at least as many
    /// entries as LevelPanel.
    /// </summary>
    public BoxCollider   [] MenuBaseCollider;           // メニューの土台
    public BoxCollider   [] ArrowCollider;              // 矢印パネル
    public BoxCollider   MenuMaskCollider;              // メニューの背後を隠す為のマスク

    /// <summary>
    /// These four objects are moved by UpdateRSSState and HelpOpenClose; their y depends on whether
    /// the ticker is shown and their z on whether help is open.
    /// </summary>
    public GameObject   HelpButton;
    public GameObject   HelpButtonCross;
    public GameObject   TicketButton;
    public GameObject   TicketButtonCross;

    public UISprite      MaskImage;                     // マスク用ス画像
    public UISprite      TickerBG;
    public UISprite      MenuMaskImage;                 // マスク用ス画像
    
    /// <summary>
    /// 0 selects the horizontal layout and 1 the vertical one, and it indexes every two-entry
    /// layout array. Comparisons against SCREEN_ACPECT.HORIZONTAL.GetHashCode() treat 0 as
    /// horizontal, so they rely on that member's underlying value being 0.
    /// </summary>
    private int          GUIType         = 0;           // 表示UIタイプ
    public NorvaLix.TutorialsType2  TutorialsType;     // チュートリアルタイプ
    public bool          ForceRequestFriends = false;   // フレンドを強制リクエストする
    
    /// <summary>
    /// Set when DrawWebView gets a WebViewer from the prefab and cleared by the CloseWebView
    /// callback; while set, the back button closes the viewer before anything else.
    /// </summary>
    private bool         DrawWebViewState = false;      // WebView
    
    public BriterenStageSelect StageSelect;                   // ステージ選択
    
    public UIPanel[]     LevelPanel;                     // ステージ詳細

    public UIPanel[]     ArrowParentPanel;               // 矢印詳細

    public UIPanel       MenuPanel;                      // メニュー

    /// <summary>
    /// EventButtonIndex (19 by default) selects the entry that SetEventButton shows or hides.
    /// </summary>
    public UIPanel[]     ButtonImage;                    // ボタン画像

    /// <summary>
    /// UpdateLevelBase and EraseLevelBase walk both arrays with the H array's length, so the V
    /// array needs at least as many entries.
    /// </summary>
    public GoeLevelBase[] LevelBaseScriptH;              // ステージ詳細
    public GoeLevelBase[] LevelBaseScriptV;              // ステージ詳細
    
    public UIPanel[]     MenuCrossPanel;                 // チュートリアル用　メニュー光効果
    public UISprite      TutorialsArrow;                 // チュートリアル用　メニュー矢印
    public UISprite      MenuButton;
    public UISprite      EventButton;
    public UISprite      TopRightImage;                  // 右上の絵
    public GoeTutorialsArrow ArrowScript;                // 矢印の表示
    public UILabel       NameChangeLabel;                // ランダムネームの文字列
    public UILabel       MenuButtonLabel;                // メニューの名前
    public UILabel       EventButtonLabel;               // イベントボタンのラベル
    public GoeUIButtonSound MenuButtonSound;             // メニューボタンに着かわに音を付ける

    public BriterenScreenRotationStretch MenuStretch;         // スクリーン回転用

    public UIAnchor      TLAnchor;                       // 左上のアンカー
    public UIAnchor      BLAnchor;                       // 左下のアンカー

    public UIPanel       HelpPanel;                  // ヘルプのパネル

    public UISprite      EventButtonCampaignIcon;
    public UISprite      HelpButtonCampaignIcon;
    public WebViewer     WebViewerScr;                   // WebView

    public GoeCharacterHelp CharacterHelp;               // キャラクターヘルプ
    public GoeCostOffPopUp  ItemCostOffPopUp;            // キャンぺーン
    public GoeCostOffPopUp  MemberCostOffPopUp1;
    public GoeCostOffPopUp  MemberCostOffPopUp2;

    public UISprite      TreasureShipIcon;               // トレジャーシップ
    public UILabel       TreasureShipLabel;              // トレジャーシップ

    public TweenPosition NameChangeTween;                // 名前変更用テーブル
    public TweenPosition MenuTweenPosition;              // メニュー動き
    /// <summary>
    /// Entries 0 and 1 always play together, with RankTitleTween, in OpenLevelBase and
    /// CloseLevelBase.
    /// </summary>
    public TweenPosition[] LevelPosition;                // 出るときの動き
    public TweenScale    MenuTweenScale;                 // メニュー動き
    public TweenScale[]  MenuButtonTweenScale;           // メニュー動き
    public TweenPosition RankTitleTween;                 // ランクタイトル用

    /// <summary>
    /// Each array holds one entry per GUIType. SetGUIPos reads the A_ arrays on Android and on any
    /// platform other than iOS, and the I_ arrays on iOS.
    /// </summary>
    public Vector3[]     A_BLSPritePos;                  // 左下スプライト(Android)
    public Vector3[]     A_BCSPritePos;                  // フレーム用線(Android)
    public Vector3[]     A_BRSPritePos;                  // 右下スプライト(Android)
    public Vector3[]     A_AddSPritePos;                 // 広告用スプライト(Android)
    public Vector3[]     I_BLSPritePos;                  // 左下スプライト(iOS)
    public Vector3[]     I_BCSPritePos;                  // フレーム用線(iOS)
    public Vector3[]     I_BRSPritePos;                  // 右下スプライト(iOS)
    public Vector3[]     I_AddSPritePos;                 // 広告用スプライト(iOS)

    /// <summary>
    /// SetMenuDrawPos rewrites both arrays at runtime from the UI height and aspect.
    /// UpdateMenuPanel copies the current GUIType's pair into MenuTweenPosition, so inspector
    /// values are overwritten.
    /// </summary>
    public Vector3[]     DrawMenuPos;                    // メニュー表示座標
    public Vector3[]     EraseMenuPos;                   // メニュー非表示座標

    /// <summary>
    /// All panels and colliders are switched together in UpdateRSSState; only entry 0 gets its clip
    /// range set from the screen width.
    /// </summary>
    public UIPanel[]     RSSPanel;                       // RSS用パネル
    public BoxCollider[] RSSCollider;                    // RSS用コライダー
    public UILabel       RSSLabel;                       // RSS用ラベル
    public TweenPosition RSSTween;
    
    /// <summary>
    /// Only y and z are used as given here; SetRSS overwrites x from the current screen width
    /// before each item starts.
    /// </summary>
    private Vector3      RSSLabelStartPos = new Vector3( 350, -73, 200 );
    private Vector3      RSSLabelEndPos   = new Vector3(-280, -73, 200 );
    /// <summary>
    /// Inset from each screen edge for the ticker start and end points. With a 1136-wide screen,
    /// the start x is 568 - 30 = 538 and the end x is -568 + 30 = -538.
    /// </summary>
    private int          TickerSpace      = 30;
    /// <summary>
    /// Index into RSSList for the item on screen; SetRSS and NextRSS wrap it back to 0 when it
    /// reaches the list count.
    /// </summary>
    int                  NowRssIndex      = 0;
    ArrayList            RSSList          = new ArrayList();
    /// <summary>
    /// Gates the per-frame scroll in Update. It stays false during the 3-second wait after an item
    /// starts, while the label is grabbed, and after InitRSS or a rotation reset.
    /// </summary>
    bool                 enablesRSS       = false;

    /// <summary>
    /// Indices into ButtonList; EventButtonIndex indexes ButtonImage instead.
    /// </summary>
    public int           TickeBtuttonIndex = 17;
    public int           HelpButtonIndex   = 18;
    public int           EventButtonIndex  = 19;
    public int           MenuButtonIndex   = 20;

    /// <summary>
    /// Frame line x-scale is the bar count times this size. For example, FrameXNum[0][0] = 10 gives
    /// 760.
    /// </summary>
    public int           OneFrameSize     = 76;             // フレーム１つ分の大きさ

    /// <summary>
    /// Largest horizontal drift, in UI units, between press and tap that TapRSSBG still treats as a
    /// tap on the link.
    /// </summary>
    public int           TickerTapSize    = 30;             // ティッカーのタップ判定幅
    private bool         TapRSS           = false;
    private float        TapTime          = 0.0f;
    private Vector3      TapPos           = new Vector3();
    
    /// <summary>
    /// Only x is read: once Update has scrolled the label to or past this x, the next item starts.
    /// </summary>
    private Vector3      MovePos          = new Vector3();// RSSの移動限界地点
    /// <summary>
    /// Label x while dragging. It starts at the label's x on press and accumulates each touch-move
    /// delta.
    /// </summary>
    private float        MoveOffset       = 0;

    /// <summary>
    /// NameRandom cycles text IDs StartName + 0 through StartName + NameIndexMax - 1.
    /// </summary>
    private int          StartName        = 2000;
    private int          NameIndex        = 0;
    private int          NameIndexMax     = 10;
    
    public int           TutorialStep        = 0;        // チュートリアル・ステップ

    private int          SelectMenuIndex;
    private string       NewName          = string.Empty;
    
    /// <summary>
    /// The outer index is the aspect band from startInitState (0 for 1.66 and above, 1 below 1.5, 2
    /// in between) and the inner index is GUIType. For example, band 2 vertical gives 4 top/bottom
    /// bars and 9 side bars.
    /// </summary>
    private int[][]      FrameYPos  = {new int[2]{0, 0}, new int[2]{0, 0}, new int[2]{0, 0}};
    private int[][]      FrameXNum  = {new int[2]{10,4}, new int[2]{8,5}, new int[2]{8,4}}; // 各画面毎のバー数
    private int[][]      FrameYNum  = {new int[2]{5,10}, new int[2]{6,9}, new int[2]{5,9}}; // 各画面毎のバー数

    /// <summary>
    /// Inclusive index ranges into MenuButtonTweenScale, one per MENU_TYPE value.
    /// </summary>
    private int[]        ButtonStartIndex = {0,6,9};
    private int[]        ButtonEndIndex   = {5,8,11};
    private int          OutsideMenuIndex = 12;

    private Vector3[][]  ArrowPos  = {new Vector3[2]{   new Vector3(-372, -240, -1100), new Vector3( 230, 370, -1100)},
                                      new Vector3[2]{   new Vector3(  90, -220,  -700), new Vector3(  90,-220,  -700)},
                                      new Vector3[2]{   new Vector3(-190,  160, -1100), new Vector3(-176,  80, -1100)},
                                      new Vector3[2]{   new Vector3(-190,   60, -1100), new Vector3(-176,   0, -1100)},
                                      new Vector3[2]{   new Vector3(   0,  140, -1100), new Vector3(   0,  70, -1100)},
                                      new Vector3[2]{   new Vector3(   0,   50, -1100), new Vector3(   0,   0, -1100)},
                                      new Vector3[2]{   new Vector3(   0,   50, -1100), new Vector3(   0,   0, -1100)},
                                      new Vector3[2]{   new Vector3(-120,  -90, -1100), new Vector3(-120, -90, -1100)},
                                      new Vector3[2]{   new Vector3(   0, -120, -2800), new Vector3(   0, -30, -2800)},
                                      new Vector3[2]{   new Vector3(-190,   50, -1100), new Vector3(-176,   0, -1100)}};   // 矢印の座標

    private GoeTutorialsArrow.ARROW_TYPE[][]  ArrowType  = {new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2],
                                                            new GoeTutorialsArrow.ARROW_TYPE[2]};   // 矢印の角度

    private int[][]      PanelIndex =   {new int[2]{0, 1},
                                         new int[2]{5, 5},
                                         new int[2]{2, 2},
                                         new int[2]{2, 2},
                                         new int[2]{2, 2},
                                         new int[2]{2, 2},
                                         new int[2]{2, 2},
                                         new int[2]{2, 2},
                                         new int[2]{2, 2},
                                         new int[2]{2, 2}};
    
    // フレーム識別用
    private enum CORNER_POS
    {
        /// <summary>
        /// Ordinals index BGCorner through GetHashCode.
        /// </summary>
        BOTTOM_LEFT = 0,
        BOTTOM_RIGHT,
    };
    
    // フレーム識別用
    private enum LINE_POS
    {
        /// <summary>
        /// Ordinals index BGFrameLine through GetHashCode, so the enum order must match the
        /// inspector order of the lines.
        /// </summary>
        TOP = 0,
        BOTTOM,
        LEFT,
        RIGHT,
    };
    
    /// <summary>
    /// The input manager's events are static, so each subscription here must be paired with the
    /// removal in OnDisable; otherwise a disabled or destroyed instance would keep receiving
    /// touches and back presses.
    /// </summary>
    void OnEnable()
    {
        BriterenInputManager.inputTouchMoveDeltaEvent    += inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchUpEvent           += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent       += inputTouchCancelEvent;
        BriterenInputManager.inputBackButtonEvent        += inputBackButtonEvent;
    }
    
    /// <summary>
    /// Mirrors OnEnable exactly; a handler added there but not removed here would stay attached to
    /// the static event.
    /// </summary>
    void OnDisable()
    {
        BriterenInputManager.inputTouchMoveDeltaEvent    -= inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchUpEvent           -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent       -= inputTouchCancelEvent;
        BriterenInputManager.inputBackButtonEvent        -= inputBackButtonEvent;
    }
    /// SetGUIPos
    /// <summary>
    /// 初期座標設定
    /// </summary>
    public void SetGUIPos()
    {
        // startInitState and ChangeScreenRotation recompute GUIType the same way, so whichever
        // runs last decides the layout.
        GUIType = 0;    // 水平GUIへ
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;    // 垂直GUIへ
        }
        
        // Only the bottom line, bottom-left corner and ad line move per platform. Any platform
        // that is neither Android nor iOS, including the editor, reuses the Android positions.
        if (Application.platform == RuntimePlatform.Android)
        {
            // Android----------
            BGFrameLine[LINE_POS.BOTTOM.GetHashCode()].transform.localPosition  = A_BCSPritePos[GUIType];
            BGCorner[CORNER_POS.BOTTOM_LEFT.GetHashCode()].transform.localPosition  = A_BLSPritePos[GUIType];
            AdMobLine.transform.localPosition   = A_AddSPritePos[GUIType];
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // iOS----------
            BGFrameLine[LINE_POS.BOTTOM.GetHashCode()].transform.localPosition  = I_BCSPritePos[GUIType];
            BGCorner[CORNER_POS.BOTTOM_LEFT.GetHashCode()].transform.localPosition  = I_BLSPritePos[GUIType];
            AdMobLine.transform.localPosition   = I_AddSPritePos[GUIType];
        }
        else
        {
            // Windows----------
            BGFrameLine[LINE_POS.BOTTOM.GetHashCode()].transform.localPosition  = A_BCSPritePos[GUIType];
            BGCorner[CORNER_POS.BOTTOM_LEFT.GetHashCode()].transform.localPosition  = A_BLSPritePos[GUIType];
            AdMobLine.transform.localPosition   = A_AddSPritePos[GUIType];
        }

        // The event button stays hidden until SetEventButton receives a non-empty list.
        EventButton.enabled   = false;
        EventButtonLabel.enabled   = false;
        EventButtonCollider.enabled   = false;
    
        EventButtonCampaignIcon.enabled = false;
        HelpButtonCampaignIcon.enabled = false;
    
        TreasureShipIcon.enabled = false;
        TreasureShipLabel.enabled = false;
        TopRightImage.enabled = true;
        
        // Panels are hidden by parking them at x = -5000 instead of disabling them. MenuOpenClose
        // and HelpOpenClose bring them back to zero.
        MenuPanel.transform.localPosition = new Vector3(-5000, 0, 0);
        
        HelpPanel.transform.localPosition = new Vector3(-5000, 0, 0);

        MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002048);          // メニューへ
        
        // Besides showing the ticker, this places the help and ticket buttons at their
        // ticker-visible heights.
        UpdateRSSState(true);

        UpdateMenuMask(false);
        
        // メニュー関連の座標を調整
        UpdateMenuButtonDrawState(GoeStageSelectUI.MENU_TYPE.TOP);
        
        // Menu positions depend on the UI root height and the aspect, so they are computed one
        // frame later in a coroutine rather than here.
        StartCoroutine(WaitSetMenuDrawPos());
    }
    
    private IEnumerator WaitSetMenuDrawPos()
    {
        // SetMenuDrawPos must run before UpdateMenuPanel, because UpdateMenuPanel copies the
        // freshly computed Erase/Draw positions into the menu tween.
        yield return new WaitForEndOfFrame();
        SetMenuDrawPos();
        UpdateMenuPanel();
    }

    /// ChengeScreenRotation
    /// <summary>
    /// 画面要素の回転
    /// </summary>
    public void ChangeScreenRotation()
    {
        // GUIType is recomputed here so that the ticker reset and the deferred layout use the new
        // orientation.
        GUIType = 0;    // 水平GUIへ
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;    // 垂直GUIへ
        }
        // Layout waits for the end of the frame, while the ticker reset and the web view update
        // run immediately.
        StartCoroutine(ChangeScreenRotationCoroutine());

        ChangeRotationRSS();

        if (WebViewerScr != null)
        {
            // Lets an open web view adjust to the new orientation; nothing happens when no viewer
            // has been created.
            WebViewerScr.UpdateinlineWebView();
        }
    }

    private IEnumerator ChangeScreenRotationCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // SetMenuDrawPos runs first because startInitState calls UpdateMenuPanel, which reads the
        // positions it writes.
        SetMenuDrawPos();
        startInitState();
    }

    private void SetMenuDrawPos()
    {
        // 動的パラメーターを計算
        float halfX = 0;

        if(GUIType == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL.GetHashCode())
        {
            // halfX is minus half of the UI width in virtual units. For example, manualHeight 640
            // and aspect 1.775 give 640 * 1.775 / 2 = 568, so halfX = -568.
            halfX = GoeSceneManager.Instance.uiRoot.manualHeight * GoeGenericFunction.Instance.ScreenAcpect / 2 * -1;
        }
        else
        {
            // In the vertical layout the width is height / aspect. With the same numbers, 640 /
            // 1.775 / 2 ≈ 180.3, so halfX ≈ -180.3.
            halfX = GoeSceneManager.Instance.uiRoot.manualHeight / GoeGenericFunction.Instance.ScreenAcpect / 2 * -1;
        }

        float halfY = 0;

        halfY = GoeSceneManager.Instance.uiRoot.manualHeight / 2;

        // メニューの表示非表示座標を修正する
        EraseMenuPos[0] = new Vector3(halfX + 90, halfY - 80, -370);
        EraseMenuPos[1] = new Vector3(halfX + 90, halfY - 80, -370);

        DrawMenuPos[0] = new Vector3(0, 0, -370);
        DrawMenuPos[1] = new Vector3(0, 0, -370);

        MenuStretch.positionH = new Vector3(0, 0, -370);
        MenuStretch.positionV = new Vector3(0, 0, -370);

        // ランクタイトル
        Vector3 pos = RankTitleTween.transform.localPosition;

        // A current y of exactly 100 is kept; any other y is snapped to the layout's resting y
        // (-180 horizontal, 0 vertical). x always follows the layout.
        if(GUIType == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL.GetHashCode())
        {
            pos.x = -280;
            if (pos.y != 100f)
            {
                pos.y = -180;
            }
        }
        else
        {
            pos.x = 100;
            if (pos.y != 100f)
            {
                pos.y = 0;
            }
        }
        RankTitleTween.transform.localPosition = pos;        

        // Only x of the tween's start point changes, so its y is left as set elsewhere.
        pos = RankTitleTween.from;
        if(GUIType == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL.GetHashCode())
        {
            pos.x = -280;
        }
        else
        {
            pos.x = 100;
        }
        RankTitleTween.from = pos;

        // The tween's end point takes both x and y, matching the resting position used above.
        pos = RankTitleTween.to;
        if(GUIType == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL.GetHashCode())
        {
            pos.x = -280;
            pos.y = -180;
        }
        else
        {
            pos.x = 100;
            pos.y = 0;
        }
        RankTitleTween.to = pos;
    }

    /// startInitState
    /// <summary>
    /// 初期座標・サイズ決め
    /// </summary>
    public void startInitState()
    {
        // GUIType is refreshed here as well, because this method is public and can run without
        // SetGUIPos or ChangeScreenRotation.
        GUIType = 0;    // 水平GUIへ
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;    // 垂直GUIへ
        }

        // メニュー
        UpdateMenuPanel();
        
        // Picks an aspect band. For example, 4:3 (1.333) gives 1, 16:10 (1.6) gives 2 and 16:9
        // (1.777) gives 0. The band only selects frame bar counts and y offsets.
        int changeGUIType = 0;
        if (GoeGenericFunction.Instance.ScreenAcpect < 1.5f)
        {
            changeGUIType = 1;
        }
        else if (1.5f <= GoeGenericFunction.Instance.ScreenAcpect && GoeGenericFunction.Instance.ScreenAcpect < 1.66f)
        {
            changeGUIType = 2;
        }
        else if (1.66f <= GoeGenericFunction.Instance.ScreenAcpect)
        {
            changeGUIType = 0;
        }

        Vector3 pos = new Vector3();
        
        // フレーム用ラインの水平線
        pos = BGFrameLine[LINE_POS.LEFT.GetHashCode()].transform.localPosition;
        // Side lines get their y from FrameYPos, and all of its entries are 0 as initialised.
        pos.y = FrameYPos[changeGUIType][GUIType];
        BGFrameLine[LINE_POS.LEFT.GetHashCode()].transform.localPosition = pos;

        pos = BGFrameLine[LINE_POS.RIGHT.GetHashCode()].transform.localPosition;
        pos.y = FrameYPos[changeGUIType][GUIType];
        BGFrameLine[LINE_POS.RIGHT.GetHashCode()].transform.localPosition = pos;

        // フレーム用ラインの本体
        pos = BGFrameLine[LINE_POS.TOP.GetHashCode()].transform.localScale;
        // Top and bottom share one x-scale and left and right share another. For example, band 2
        // vertical gives 4 * 76 = 304 and 9 * 76 = 684.
        pos.x = FrameXNum[changeGUIType][GUIType] * OneFrameSize;
        BGFrameLine[LINE_POS.TOP.GetHashCode()].transform.localScale = pos;
        BGFrameLine[LINE_POS.BOTTOM.GetHashCode()].transform.localScale = pos;

        pos = BGFrameLine[LINE_POS.LEFT.GetHashCode()].transform.localScale;
        pos.x = FrameYNum[changeGUIType][GUIType] * OneFrameSize;
        BGFrameLine[LINE_POS.LEFT.GetHashCode()].transform.localScale = pos;
        BGFrameLine[LINE_POS.RIGHT.GetHashCode()].transform.localScale = pos;

        // Sends ChangeScreenRotationStretch with a null argument to every component on this object
        // and its children; DontRequireReceiver keeps objects without that method from raising
        // errors.
        BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
    }

    public void UpdateMenuButtonDrawState(MENU_TYPE _type)
    {
        StartCoroutine(WaitMenuButtonScale(_type));
    }

    private IEnumerator WaitMenuButtonScale(MENU_TYPE _type)
    {
        yield return new WaitForEndOfFrame();
    }

    public void StartMenuButtonTween(MENU_TYPE _type)
    {
        // For example, FRIEND gives start 9 and end 11. Only tweens in that inclusive range are
        // restarted; the others keep their current state.
        int start = ButtonStartIndex[_type.GetHashCode()];
        int end   = ButtonEndIndex[_type.GetHashCode()];
        
        for (int i = 0; i < MenuButtonTweenScale.Length; i++)
        {
            if (start <= i && i <= end)
            {
                // Reset before Play(true) restarts each tween forward from its beginning, even if
                // it had already finished.
                MenuButtonTweenScale[i].Reset();
                MenuButtonTweenScale[i].Play(true);
            }
        }
    }
    
    public void UpdateMenuPanel()
    {
        // Every level panel and menu-base collider is disabled first, so only the current
        // orientation's pair is active afterwards.
        for (int i = 0; i < LevelPanel.Length; i++)
        {
            LevelPanel[i].enabled = false;
            MenuBaseCollider[i].enabled = false;
        }

        // This only changes the tween's endpoints; the menu moves when MenuOpenClose plays the
        // tween.
        MenuTweenPosition.from = EraseMenuPos[GUIType];
        MenuTweenPosition.to   = DrawMenuPos[GUIType];

        LevelPanel[GUIType].enabled = true;
        MenuBaseCollider[GUIType].enabled = true;
    }
    
    public void SetEventButton(ArrayList eventList)
    {
        // A null or empty list hides the event button and shows the top-right image instead; the
        // two are never shown at the same time.
        if (eventList == null || eventList.Count == 0)
        {
            EventButton.enabled       = false;
            EventButtonLabel.enabled       = false;
            EventButtonCollider.enabled   = false;
            TopRightImage.enabled = true;
            ButtonImage[EventButtonIndex].enabled = false;
        }
        else
        {
            EventButton.enabled           = true;
            EventButtonLabel.enabled           = true;
            EventButtonCollider.enabled   = true;
            TopRightImage.enabled = false;
            ButtonImage[EventButtonIndex].enabled = true;
        }
    }
    
    public void UpdateAllButtonState(bool _state)
    {
        // Switches every ButtonList collider and the stage drag collider.
        UpdateMenuButtonState(_state);
        UpdateDragStageState(_state);
        ButtonList[MenuButtonIndex].enabled = _state;
        ButtonList[TickeBtuttonIndex].enabled = _state;
        ButtonList[HelpButtonIndex].enabled = _state;
    }

    public void UpdateMenuButtonState(bool _state)
    {
        for (int i = 0; i < ButtonList.Length; i++)
        {
            ButtonList[i].enabled = _state;
        }
    }
    
    public void UpdateDragStageState(bool _state)
    {
        DragCollider.enabled   = _state;
    }

    public void MenuOpenSecond()
    {
        // Moves only from OPEN to SECOND; in any other state nothing changes. The next
        // MenuOpenClose takes SECOND back to OPEN with the TOP submenu.
        if (StageSelect.MenuState == GoeStageSelectVariable.MENU_STATE.OPEN)
        {
            StageSelect.MenuState = GoeStageSelectVariable.MENU_STATE.SECOND;
            MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002061);
        }
    }
    
    public void HelpOpenClose()
    {
        // Toggles help. The button's y is 115 with the ticker and 75 without, matching
        // UpdateRSSState; its z is -300 when closed and -680 when open.
        if (StageSelect.HelpState == GoeStageSelectVariable.MENU_STATE.OPEN)
        {
            if (GoeOptionSettings.Instance.GetOptionRSS() == true)
            {
                HelpButton.transform.localPosition = new Vector3(80, 115, -300);
            }
            else
            {
                HelpButton.transform.localPosition = new Vector3(80, 75, -300);
            }
            StageSelect.HelpState = GoeStageSelectVariable.MENU_STATE.CLOSE;
            // Closing restores stage dragging and the menu button that opening disabled.
            UpdateDragStageState(true);
            HelpPanel.transform.localPosition = new Vector3(-5000, 0, 0);
            ButtonList[MenuButtonIndex].enabled = true;
        }
        else
        {
            if(GoeOptionSettings.Instance.GetOptionRSS() == true)
            {
                HelpButton.transform.localPosition = new Vector3(80, 115, -680);
            }
            else
            {
	            HelpButton.transform.localPosition = new Vector3(80, 75, -680);
	        }
            StageSelect.HelpState = GoeStageSelectVariable.MENU_STATE.OPEN;
            UpdateDragStageState(false);
            // Opening brings the panel from its parked x of -5000 to the origin and blocks
            // dragging and the menu button behind it.
            HelpPanel.transform.localPosition = Vector3.zero;
            ButtonList[MenuButtonIndex].enabled = false;
        }
    }

    public IEnumerator ShowCharacterHelp(GoeHelpMenu helpMenu)
    {
        // A second request while the help is already shown ends at once. Otherwise the help is
        // marked as shown and the coroutine waits for the tips fade; callers must run it through
        // StartCoroutine.
        if (CharacterHelp.GetDrawCharacterHelp())
        {
            yield break;
        }

        CharacterHelp.SetDrawCharacterHelp();
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));
    }

    // WebView
    public void DrawWebView(string url)
    {
        // The viewer is created as a child of this object. Its close callback, CloseWebView, is
        // what clears DrawWebViewState and the WebViewerScr reference.
        CallBack.WebViewCallBack callback;
        callback = CloseWebView;

        GameObject go = Instantiate(WebViewerPrefab);
        if (go != null)
        {
            go.transform.parent = transform;

            WebViewerScr = go.GetComponent<WebViewer>();

            // DrawWebViewState becomes true only when the prefab carries a WebViewer, so the back
            // button only routes to the viewer in that case.
            if (WebViewerScr != null)
            {
                // WebView中
                DrawWebViewState = true;
                
                WebViewerScr.Url = url;
                WebViewerScr.StartWebView(callback);
            }
        }
    }

    private void CloseWebView()
    {
        // WebView終了
        DrawWebViewState = false;
        
        if (WebViewerScr != null)
        {
            WebViewerScr = null;
        }
    }

    /// UpdateMask
    /// <param name="_state">表示・非表示</param>
    public void UpdateMask(bool _state)
    {
        MaskImage.enabled   = _state;
    }

    public void UpdateMenuMask(bool _state)
    {
        // The mask image and its collider are switched together, so whenever the mask is visible
        // it also catches taps aimed at whatever is behind the menu.
        MenuMaskImage.enabled = _state;

        MenuMaskCollider.enabled = _state;
    }

    /// MenuOpenClose
    /// <summary>
    /// メニューの開閉
    /// </summary>
    public void MenuOpenClose()
    {
        // The state change is deferred to the end of the frame by WaitMenuOpenClose, so MenuState
        // still holds its old value when this returns.
        StartCoroutine(WaitMenuOpenClose());
    }
    /// WaitMenuOpenClose
    /// <summary>
    /// メニュー開閉待ち
    /// </summary>
    private IEnumerator WaitMenuOpenClose()
    {
        yield return new WaitForEndOfFrame();

        // The menu has three states: OPEN goes to CLOSE, SECOND goes back to OPEN on the TOP
        // submenu, and CLOSE goes to OPEN.
        if (StageSelect.MenuState == GoeStageSelectVariable.MENU_STATE.OPEN)
        {
            StageSelect.MenuState = GoeStageSelectVariable.MENU_STATE.CLOSE;
            // The closed label uses the same text ID that SetGUIPos sets initially.
            MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002048);
            UpdateDragStageState(true);
            // Playing both tweens backward returns the menu to its hidden position at near-zero
            // scale.
            MenuTweenPosition.Play(false);
            MenuTweenScale.Play(false);
            MenuButtonSound.sePath = "P_SE01_003";                  // 右矢印
            ButtonList[MenuButtonIndex].enabled = false;
            // Invoke looks the method up by name, so renaming WaitMenutErase would silently break
            // the close. The panel is parked and the menu button re-enabled only after the 0.25 s
            // delay, which lets the reverse tweens play on screen.
            Invoke("WaitMenutErase", 0.25f);
            UpdateMenuMask(false);
        }
        else if (StageSelect.MenuState == GoeStageSelectVariable.MENU_STATE.SECOND)
        {
            StageSelect.MenuState = GoeStageSelectVariable.MENU_STATE.OPEN;
            MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002049);
            // Returning from SECOND resets the submenu to TOP and replays its button tweens.
            StageSelect.MenuType = MENU_TYPE.TOP;
            StartMenuButtonTween(MENU_TYPE.TOP);
            UpdateMenuButtonDrawState(MENU_TYPE.TOP);
        }
        else
        {
            StageSelect.MenuState = GoeStageSelectVariable.MENU_STATE.OPEN;

            MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002049);
            UpdateDragStageState(false);
            GoeGenericFunction.Instance.RotateObject(TutorialsArrow.gameObject, new Vector3(0,0,180));
            // Scale starts at 0.01 so the forward scale tween grows the menu from almost nothing;
            // WaitMenutErase later restores scale 1 after closing.
            MenuTweenScale.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            MenuTweenPosition.Play(true);
            MenuTweenScale.Play(true);
            MenuButtonSound.sePath = "P_SE01_006";                    // 左矢印
            // The panel has to be unparked here, because SetGUIPos and WaitMenutErase leave it at
            // x = -5000.
            MenuPanel.transform.localPosition = Vector3.zero;
            ButtonList[MenuButtonIndex].enabled = false;
            // Both the menu and help buttons are blocked while the menu opens; the menu button
            // comes back through WaitMenutErase when it closes.
            ButtonList[HelpButtonIndex].enabled = false;
            UpdateMenuMask(true);

            SetMenuIconFlag();
        }
    }

    private void SetMenuIconFlag()
    {
        // The slot campaign sprite on the menu is hidden whenever the menu opens.
        StageSelect.SlotCampaignMenuSprite.enabled = false;
        
        bool saveFlg = false;

        // Each active campaign sets the user's stored icon flag from 0 to 1 only the first time it
        // is seen. saveFlg makes PlayerPrefsSave run only when at least one flag changed, so later
        // openings don't write again.
        if (GoeDynamicStatusManager.Instance.ItemUpGradeCostOff == true)
        {
            if (GoeUserStatusManager.Instance.GetItemUpgradeCampaignIconFlg() == 0)
            {
                GoeUserStatusManager.Instance.SetItemUpgradeCampaignIconFlg(1);
                saveFlg = true;
            }
        }
        
        if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOff == true)
        {
            if (GoeUserStatusManager.Instance.GetSkillUpgradeCampaignIconFlg() == 0)
            {
                GoeUserStatusManager.Instance.SetSkillUpgradeCampaignIconFlg(1);
                saveFlg = true;
            }
        }
        
        if (GoeDynamicStatusManager.Instance.MemberUpGradeCostOff == true)
        {
            if (GoeUserStatusManager.Instance.GetMemberUpgradeCampaignIconFlg() == 0)
            {
                GoeUserStatusManager.Instance.SetMemberUpgradeCampaignIconFlg(1);
                saveFlg = true;
            }
        }
        
        if (GoeDynamicStatusManager.Instance.SlotData.GetSlotCampaignFlag() == true)
        {
            if (GoeUserStatusManager.Instance.GetSlotEventCampaignIconFlg() == 0)
            {
                GoeUserStatusManager.Instance.SetSlotEventCampaignIconFlg(1);
                saveFlg = true;
            }
        }

        if (saveFlg == true)
        {
            GoeUserStatusManager.Instance.PlayerPrefsSave();
        }
    }

    private void WaitMenutErase()
    {
        // Invoked by name from WaitMenuOpenClose after the close tweens. It undoes what opening
        // did: it re-enables the menu button, parks the panel and restores full scale.
        ButtonList[MenuButtonIndex].enabled = true;
        MenuPanel.transform.localPosition = new Vector3(-5000, 0, 0);

        MenuTweenScale.transform.localScale = Vector3.one;
    }

    private void WaitMenutDraw()
    {
        ButtonList[MenuButtonIndex].enabled = true;
    }
    
    public void UpdateMenuOpenClose()
    {
        // The arrow is rotated 180 degrees whenever the menu is OPEN or SECOND, and reset to no
        // rotation when it is CLOSE.
        if (StageSelect.MenuState != GoeStageSelectVariable.MENU_STATE.CLOSE)
        {
            GoeGenericFunction.Instance.RotateObject(TutorialsArrow.gameObject, new Vector3(0,0,180));
        }
        else
        {
            GoeGenericFunction.Instance.RotateObject(TutorialsArrow.gameObject, Vector3.zero);
        }
    }

    public void CloseMenu()
    {
        // Forcing OPEN makes MenuOpenClose take its closing branch even when the menu was on
        // SECOND.
        StageSelect.MenuType = MENU_TYPE.TOP;
        StageSelect.MenuState = GoeStageSelectVariable.MENU_STATE.OPEN;
        UpdateMenuButtonDrawState(MENU_TYPE.TOP);
        MenuOpenClose();
    }
    
    public void OpenLevelBase(bool _runEffect)
    {
        // The slide-in tweens play only when _runEffect is true; the ticket and help buttons are
        // disabled either way.
        if (_runEffect)
        {
            LevelPosition[0].Play(true);
            LevelPosition[1].Play(true);
            RankTitleTween.Play(true);
        }
        ButtonList[TickeBtuttonIndex].enabled = false;
        ButtonList[HelpButtonIndex].enabled = false;
    }
    
    public void CloseLevelBase()
    {
        // Plays the same three tweens that OpenLevelBase starts, in reverse.
        LevelPosition[0].Play(false);
        LevelPosition[1].Play(false);
        RankTitleTween.Play(false);
    }
    
    public void EraseLevelBase()
    {
        // Both arrays are indexed with the H array's length.
        for(int i = 0; i < LevelBaseScriptH.Length; i++)
        {
            LevelBaseScriptH[i].EraseBase();
            LevelBaseScriptV[i].EraseBase();
        }
    }
    
    public void UpdateLevelBase()
    {
        // A stage ID of 0 or below leaves the level base unchanged.
        int checkId = GoeDynamicStatusManager.Instance.SelectStageID;

        if (checkId <= 0)
        {
            return;
        }
        
        StageStatusClass.StageStatusStr st = GoeUserStatusManager.Instance.GetStageClearData(checkId);

        bool isRankOpened = false;

        // After a rotation, isRotationChange makes this call skip the position and title reset
        // once and clears the flag; every other call resets them.
        if (StageSelect.StageIconBaseMoveController.isRotationChange == false)
        {
            StageSelect.StageIconBaseMoveController.ResetLevelBasePosition();
            StageSelect.StageIconBaseMoveController.UpdateRankTitleLabel(true);
        }
        else
        {
            StageSelect.StageIconBaseMoveController.isRotationChange = false;
        }

        if (GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.NormalBattle)
        {
            // Integer division groups stages by hundreds. For example, ID 1203 gives 12, and rank
            // 6 is open when 12 is in OpenSurvivalBattle.
            int survivalIndex = checkId / 100;

            if (GoeDynamicStatusManager.Instance.OpenSurvivalBattle.IndexOf(survivalIndex) == -1)
            {
                StageSelect.StageIconBaseMoveController.UpdateLevelBaseListState(false);
            }
            else
            {
                StageSelect.StageIconBaseMoveController.UpdateLevelBaseListState(true);
                isRankOpened = true;
            }
        }
        else
        {
            GoeTableData stageTable = GoeDataTableManager.Instance.GetTableData(GoeDataTableManager.Tables.stagedatas);
            if (stageTable.ContainsId(checkId))
            {
                // In other battle types, rank 6 needs both the stage table's open_flg_rank6 to be
                // 1 and the player's OpenRank for this stage to be at least 6. An ID missing from
                // the table leaves it closed.
                int openFlag = stageTable.GetIntFromId(checkId, "open_flg_rank6");
                
                if (st.OpenRank >= 6 && openFlag == 1)
                {
                    isRankOpened = true;
                }
            }
            StageSelect.StageIconBaseMoveController.UpdateLevelBaseListState(isRankOpened);
        }

        // The level base moves to its rank-6 position only when the rank is reached and open and
        // the current open-stage type is not RANK6.
        if (st.OpenRank >= 6 && GoeDynamicStatusManager.Instance.OpenStageType != GoeDynamicStatusManager.OPEN_STAGE_TYPE.RANK6 && isRankOpened)
        {
            StageSelect.StageIconBaseMoveController.MoveLevelBasePosition();
            StageSelect.StageIconBaseMoveController.UpdateRankTitleLabel(false);
        }
    }
    
    public void OpenLevelBaseStart(bool isErase)
    {
        int checkId = GoeDynamicStatusManager.Instance.SelectStageID;
        int checkLv = GoeDynamicStatusManager.Instance.SelectStageLV;

        StageStatusClass.StageStatusStr st = GoeUserStatusManager.Instance.GetStageClearData(checkId);
    }

    public void FirestCheckTutorials()
    {
        // Counts party character IDs that resolve to an inventory entry. On the fifth match
        // OpenPartyScene is set and the loop stops; with fewer matches the flag is left as it was,
        // never cleared.
        int checkCharacter = 0;

        // パーティが編成されているかチェック
        for (int i = 0; i < GoeDynamicStatusManager.Instance.CharacterIDList.Count; i++)
        {
            // 選択キャラクターを取得
            int check = GoeDynamicStatusManager.Instance.CharacterIDList[i];

            // ID検索
            GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(check);
            if (info != null)
            {
                checkCharacter++;
            }

            if (checkCharacter >= 5)
            {
                GoeDynamicStatusManager.Instance.OpenPartyScene = true;
                break;
            }
        }
    }

    private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
    {
        if (eCode != GalreBex.ErrorCode.s_OK)
        {
            // エラー処理
            return;
        }
    }

    private bool CheckMaxWeapon()
    {
        GoeCharacterInfo info = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();

        // 所持品リストを取得
        Dictionary<int, GoeInventoryInfo> itemDict = GoeUserStatusManager.Instance.InventoryInfoDict;
        // アイテムマスタデータを取得
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData(GoeDataTableManager.Tables.itemdatas);

        // 武器装備中か調べる
        foreach (GoeInventoryInfo val in itemDict.Values)
        {
            if (info.weaponItemId == val.itemId)
            {
                if (!tableData.ContainsId(val.itemId))
                {
                    break;
                }
                int category = tableData.GetIntFromId(val.itemId, "category");


                // カテゴリー(武器)か
                if (!GoeGenericFunction.Instance.WeaponCategoryCheck(category))
                {
                    break;
                }

                if (val.itemMaster == 1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
	/// メニューを開いてからチュートリアルを開始
	/// </summary>
	public void CheckTutorials()
    {
        // 矢印を消す
        EraseTutorials();
    }

    private void FinDrawTutorials()
    {
        TutorialStep = 0;
    }

    public void SetArrowPos()
    {
    }

    public void EraseArrow()
    {
        ArrowScript.DisabledArrow();
    }

    public void UpadteMenuForTutorial()
    {
        Vector3 saveScale = MenuTweenScale.transform.localScale;
        MenuTweenScale.transform.localScale = Vector3.one;
        MenuTweenScale.transform.localScale = saveScale;
    }
    
    /// EraseTutorials
    /// <summary>
    /// チュートリアル用の光効果と矢印を消す
    /// </summary>
    public void EraseTutorials()
    {
        for (int i = 0; i < MenuCrossPanel.Length; i++)
        {
            MenuCrossPanel[i].enabled = false;
        }

        TutorialsArrow.enabled = false;
    }

    /// NameRandom
    /// <summary>
    /// ランダムネームへ変更
    /// </summary>
    public void NameRandom()
    {
        // The index advances before the lookup. Starting from 0, the first call shows text
        // StartName + 1, and StartName + 0 appears only after the wrap from 9 back to 0.
        NameIndex++;
        if (NameIndex >= NameIndexMax)
        {
            NameIndex = 0;
        }
        NameChangeLabel.text = GoeDataTableManager.Instance.GetText(StartName + NameIndex);
    }
    /// NameChangeOK
    /// <summary>
    /// 選択した名前に変更する
    /// </summary>
    public void NameChangeOK()
    {
        // The length limit counts each UTF-16 char's UTF-8 size capped at 2, so ASCII counts 1 and
        // other characters count 2. A 12 limit therefore allows 12 ASCII or 6 wider characters.
        Encoding enc = Encoding.GetEncoding("utf-8");
        string nameText = NameChangeLabel.text;
        // The submitted text is kept in NewName so FinChangeUserName stores exactly what was sent,
        // even if the label changes before the reply.
        NewName = NameChangeLabel.text;

        int byteCount = 0;
        for (int i = 0; i < nameText.Length; i++)
        {
            string s = nameText.Substring(i, 1);
            int n = enc.GetByteCount(s);
            if (n > 2)
            {
                n = 2;
            }
            byteCount += n;
        }

        // The word check runs before the length check; a match shows its dialog and stops without
        // contacting the server.
        if(GoeGenericFunction.Instance.NGWordCheck(nameText))
        {
            CallBack.CallBack callback;
            callback = ErrorCallBack;
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000056, null);
            return;
        }

        // An empty name counts 0 and gets the same dialog as one over 12.
        if (byteCount <= 0 || byteCount > 12)
        {
            CallBack.CallBack callback;
            callback = ErrorCallBack;
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000011, null);
        }
        else
        {
            CallBack.NetWorkCallBack netCallBack;
            netCallBack = FinChangeUserName;
            // FinChangeUserName runs when the server replies.
            GalreBexVariable.Instance.ChangeUserName(NameChangeLabel.text, netCallBack);
        }
    }

    private void FinChangeUserName(GalreBex.ErrorCode eCode)
    {
        // Any error code leaves the local name, model and screen unchanged.
        if (eCode != GalreBex.ErrorCode.s_OK)
        {
            return;
        }

        // The order matters: the name is stored first, so the avatar rebuild and model recreation
        // see the new name. Then the screen parameters refresh and the party check reruns.
        GoeUserStatusManager.Instance.setUserName(NewName);
        NorvaLixManager.Instance.UpdatePlayerAvatar();     // アバター生成
        StageSelect.CreateModel(true);
        EraseTutorials();
        StageSelect.UpdateParamater();

        FirestCheckTutorials();

        NameChangeTween.Play(false);
        StageSelect.UpdateMask(false);
        // Invoke by name; the next-stage effect check waits 0.3 s after the name panel starts its
        // reverse tween.
        Invoke("WaitNameChangeTween", 0.3f);
    }
    
    private void WaitNameChangeTween()
    {
        StageSelect.CheckNextStageEffect();       
    }

    private void ErrorCallBack(NorvaLix.CallBackType Type)
    {
        // Every button type just closes the dialog; nothing else happens after an error.
        GoePopUpManager.Instance.RemoveDialog();
    }

    public void UpdateUpgradeCampaignIcon()
    {
        // セールスラベル
        if (GoeDynamicStatusManager.Instance.ItemUpGradeCostOff == true ||
            GoeDynamicStatusManager.Instance.SkillUpGradeCostOff == true)
        {
            // With both campaigns active, one percentage is shown only when both values match and
            // neither is 999; otherwise a message replaces it. For example, 30 and 30 show 30, and
            // 30 and 50 show the message.
            if (GoeDynamicStatusManager.Instance.ItemUpGradeCostOff == true)
            {
                if (GoeDynamicStatusManager.Instance.ItemUpGradeCostOffVal == 999 ||
                   (GoeDynamicStatusManager.Instance.SkillUpGradeCostOff == true && GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal == 999))
                {
                   ItemCostOffPopUp.SetMessage(false); 
                }
                else if(GoeDynamicStatusManager.Instance.SkillUpGradeCostOff == true && GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal != GoeDynamicStatusManager.Instance.ItemUpGradeCostOffVal)
                {
                    ItemCostOffPopUp.SetMessage(false);
                }
                else
                {
                    ItemCostOffPopUp.SetPercent(GoeDynamicStatusManager.Instance.ItemUpGradeCostOffVal,false);
                }
            }
            else if(GoeDynamicStatusManager.Instance.SkillUpGradeCostOff == true)
            {
                // With only the skill campaign active, its value is shown unless it is 999.
                if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal == 999)
                {
                    ItemCostOffPopUp.SetMessage(false);
                }
                else
                {
                    ItemCostOffPopUp.SetPercent(GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal,false);
                }
            }
            else
            {
                ItemCostOffPopUp.ErasePercent();
            }
        }
        else
        {
            ItemCostOffPopUp.ErasePercent();
        }
        
        // 仲間強化アイコン
        if (GoeDynamicStatusManager.Instance.MemberUpGradeCostOff == true)
        {
            // Both member popups always show the same value.
            MemberCostOffPopUp1.SetPercent(GoeDynamicStatusManager.Instance.MemberUpGradeCostOffVal,false);
            MemberCostOffPopUp2.SetPercent(GoeDynamicStatusManager.Instance.MemberUpGradeCostOffVal,false);
        }
        else
        {
            MemberCostOffPopUp1.ErasePercent();
            MemberCostOffPopUp2.ErasePercent();
        }        
    }

    /// UpdateRSSState
    /// <summary>
    /// 文字流しパネルの表示・非表示
    /// </summary>
    /// <param name="_state">表示するか</param>
    public void UpdateRSSState(bool _state)
    {
        // Panels, colliders and the background follow the flag. Turning the ticker off also stops
        // the scroll, but turning it on doesn't restart it; that happens only through SetRSS.
        bool state = _state;

        for (int i = 0; i < RSSPanel.Length; i++)
        {
            RSSPanel[i].enabled = state;
        }
        
        for (int i = 0; i < RSSCollider.Length; i++)
        {
            RSSCollider[i].enabled = state;
        }
        if(state == false)
        {
            enablesRSS = state;
        }
        TickerBG.enabled = state;

        if(state == true)
        {
            // The help button's z still follows HelpState (-680 open, -300 closed), while its y
            // rises to 115 to clear the ticker. The cross objects sit 50 units (help) or 60 units
            // (ticket) lower in z than their buttons.
            if(StageSelect.HelpState == GoeStageSelectVariable.MENU_STATE.OPEN)
            {
                HelpButton.transform.localPosition = new Vector3(80, 115, -680);
                HelpButtonCross.transform.localPosition = new Vector3(80, 115, -730);
            }
            else
            {
                HelpButton.transform.localPosition = new Vector3(80, 115, -300);
                HelpButtonCross.transform.localPosition = new Vector3(80, 115, -350);
            }
            TicketButton.transform.localPosition = new Vector3(-70, 100, -270);
            TicketButtonCross.transform.localPosition = new Vector3(-70, 100, -330);
        }
        else
        {
            // Without the ticker the help button drops to y 75 and the ticket button to y 60.
            if(StageSelect.HelpState == GoeStageSelectVariable.MENU_STATE.OPEN)
            {
                HelpButton.transform.localPosition = new Vector3(80, 75, -680);
                HelpButtonCross.transform.localPosition = new Vector3(80, 75, -730);
            }
            else
            {
                HelpButton.transform.localPosition = new Vector3(80, 75, -300);
                HelpButtonCross.transform.localPosition = new Vector3(80, 75, -350);
            }
            TicketButton.transform.localPosition = new Vector3(-70, 60, -270);
            TicketButtonCross.transform.localPosition = new Vector3(-70, 60, -330);
        }
    }

    private Vector4 CreateRSSClipRange()
    {
        // Only z, the clip width, is set. It is the full UI width for the current orientation, for
        // example 640 * 1.775 = 1136 horizontal or 640 / 1.775 ≈ 360.6 vertical; the other
        // components stay 0.
        Vector4  _clipRange = new Vector4(0, 0, 0, 0);

        float w = 0.0f;
        
        if(GUIType == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL.GetHashCode())
        {
            w = GoeSceneManager.Instance.uiRoot.manualHeight * GoeGenericFunction.Instance.ScreenAcpect;
        }
        else
        {
            w = GoeSceneManager.Instance.uiRoot.manualHeight / GoeGenericFunction.Instance.ScreenAcpect;
        }
        _clipRange.z               = w;
        return _clipRange;
    }
    
    public void InitRSS()
    {
        // StopCoroutine with a string stops only coroutines started with the string overload, so
        // SetRSS must keep starting WaitMoveRSS by name.
        StopCoroutine("WaitMoveRSS");
        enablesRSS = false;
        RSSTween.enabled = false;
        RSSLabel.text = string.Empty;
    }
    
    /// <summary>
    /// The current item restarts from its start point at the new width, because NowRssIndex is left
    /// unchanged.
    /// </summary>
    private void ChangeRotationRSS()
    {
        StopCoroutine("WaitMoveRSS");
        enablesRSS = false;
        RSSTween.enabled = false;
        RSSLabel.text = string.Empty;

        StartCoroutine(WaitResetTicker());
    }

    private IEnumerator WaitResetTicker()
    {
        yield return new WaitForEndOfFrame();
        // Runs at the end of the frame so the clip width and start points use the aspect after the
        // rotation.
        RSSPanel[0].clipRange = CreateRSSClipRange();
        SetRSS();
    }
    
    /// StartRSS
    /// <summary>
    /// 文字流し開始
    /// </summary>
    public void StartRSS()
    {
        // Rebuilds the item list from TickerData, reading each row's ticker_text and ticker_url.
        // Null ticker data hides the whole ticker instead.
        RSSList.Clear();

        RSSPanel[0].clipRange       = CreateRSSClipRange();
        if (GoeDynamicStatusManager.Instance.TickerData != null)
        {
            for (int i = 0; i < GoeDynamicStatusManager.Instance.TickerData.Count; i++)
            {
                Hashtable hash = (Hashtable)GoeDynamicStatusManager.Instance.TickerData[i];
                BriterenRSSClass tickerData = new BriterenRSSClass((string)hash["ticker_text"], (string)hash["ticker_url"]);
                RSSList.Add(tickerData);
            }
        }
        else
        {
            // RSS表示
            UpdateRSSState(false);
            return;
        }

        // Resets to the first item with scrolling paused, so SetRSS starts it at the right edge
        // and the 3-second wait applies.
        NowRssIndex = 0;
        enablesRSS  = false;
        SetRSS();
    }
    /// SetRSS
    /// <summary>
    /// 文字流し設定
    /// </summary>
    private void SetRSS()
    {
        if (GoeDynamicStatusManager.Instance.TickerData != null)
        {
            // With ticker data present but no items, the label and tween are left as they were.
            if (RSSList == null || RSSList.Count <= 0)
            {
                return;
            }

            // Wraps an index that points past the list, for example one left over from a longer
            // previous list.
            if (RSSList.Count <= NowRssIndex)
            {
                NowRssIndex = 0;
            }
            
            BriterenRSSClass data = (BriterenRSSClass)RSSList[NowRssIndex];
            RSSLabel.text = data.text;

            float w = 0.0f;
            
            if(GUIType == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL.GetHashCode())
            {
                w = GoeSceneManager.Instance.uiRoot.manualHeight * GoeGenericFunction.Instance.ScreenAcpect;
            }
            else
            {
                w = GoeSceneManager.Instance.uiRoot.manualHeight / GoeGenericFunction.Instance.ScreenAcpect;
            }
            
            // For a 1136-wide screen, the label starts at x 538 and the tween runs toward -538.
            RSSLabelStartPos.x = w / 2 - TickerSpace;
            RSSLabel.transform.localPosition = RSSLabelStartPos;
            RSSTween.from = RSSLabelStartPos;

            RSSLabelEndPos.x = w / 2 * -1 + TickerSpace;
            RSSTween.to = RSSLabelEndPos;

            // Reset then Play(true) restarts the tween forward from the start point for each item.
            RSSTween.Reset();
            RSSTween.Play(true);

            int inputSize = data.text.Length;
            
            // The exit point lies 28 units per character beyond the end x. For example, 20
            // characters with an end of -538 give -1098, and Update switches items when the label
            // reaches it.
            MovePos = new Vector3(RSSLabelEndPos.x - inputSize * 28, -73, 200);

            // Started by name so StopCoroutine("WaitMoveRSS") elsewhere can cancel the pending
            // wait.
            StartCoroutine("WaitMoveRSS");
        }
    }

    private IEnumerator WaitMoveRSS()
    {
        // Scrolling is held for 3 seconds after each item starts; cancelling this coroutine keeps
        // it held until something else sets enablesRSS.
        yield return new WaitForSeconds(3.0f);
        enablesRSS = true;
    }

    private void NextRSS()
    {
        // Scrolling stops before the index advances. For example, with 3 items, index 2 wraps to
        // 0, and SetRSS then starts a new 3-second wait.
        enablesRSS = false;
        NowRssIndex++;
        if (NowRssIndex >= RSSList.Count)
        {
            NowRssIndex = 0;
        }
        SetRSS();
    }
    /// TapNextRSSButton
    /// <summary>
    /// 次文字流しへ進める
    /// </summary>
    public void TapNextRSSButton()
    {
        // The pending wait is cancelled first so a timer from the skipped item can't start
        // scrolling the new one early.
        StopCoroutine("WaitMoveRSS");
        NextRSS();
    }
    /// PressRSSBG
    /// <summary>
    /// 掴んだとき
    /// </summary>
    public void PressRSSBG()
    {
        // TapRSS routes the global touch-move and touch-up events to the ticker. The tween is
        // disabled so it doesn't fight the drag, and the press time and position are kept for the
        // tap test.
        TapRSS = true;
        enablesRSS = false;
        
        TapTime      = Time.time;
        TapPos       = RSSLabel.transform.localPosition;
        MoveOffset   = RSSLabel.transform.localPosition.x;
        RSSTween.enabled = false;

        StopCoroutine("WaitMoveRSS");
    }
    /// TapRSSBG
    /// <summary>
    /// タップしたとき
    /// </summary>
    public void TapRSSBG()
    {
        // A release counts as a tap only within 0.2 s of the press and with less than
        // TickerTapSize of drift. For example, a press at x 100 and a tap at 80 drift 20, which is
        // under 30, so the link opens.
        if (TapTime + 0.2f < Time.time)
        {
            return;
        }

        float num = TapPos.x - RSSLabel.transform.localPosition.x;
        if (Mathf.Abs(num) >= TickerTapSize)
        {
            return;
        }

        BriterenRSSClass data = (BriterenRSSClass)RSSList[NowRssIndex];
        // An item whose url is "NON" opens nothing.
        if (data.url != "NON")
        {
            DrawWebView(data.url);
        }
    }

    private void Update()
    {
        // Scrolls 2 units per frame, so the speed follows the frame rate; at 60 fps that is 120
        // units per second. A missing label stops the scroll instead of throwing.
        if (enablesRSS == true)
        {
            if (RSSLabel != null)
            {
                Vector3 pos = RSSLabel.transform.localPosition;
                pos.x -= 2;
                RSSLabel.transform.localPosition = pos;

                if (RSSLabel.transform.localPosition.x <= MovePos.x)
                {
                    NextRSS();
                }
            }
            else
            {
                enablesRSS = false;
            }
        }
    }

	/// inputTouchMoveDeltaEvent
	/// <summary>
	/// タッチ移動時
	/// </summary>
	void inputTouchMoveDeltaEvent(Vector2 pos)
    {
        // Touches are ignored unless the ticker was pressed. Adding each delta to MoveOffset makes
        // the label follow the finger horizontally while y and z stay fixed.
        if (TapRSS == false)
        {
            return;
        }

        MoveOffset += pos.x;

        Vector3 newMovePos = RSSLabel.transform.localPosition;
        newMovePos.x = MoveOffset;
        RSSLabel.transform.localPosition = newMovePos;
    }

	/// inputTouchUpEvent
	/// <summary>
	/// タッチ終了時
	/// </summary>
	void inputTouchUpEvent(Vector2 pos)
    {
        // Releasing resumes scrolling at once from the dragged position, without the 3-second
        // wait.
        if (TapRSS == false)
        {
            return;
        }

        TapRSS = false;
        enablesRSS = true;
    }

	/// inputTouchCancelEvent
	/// <summary>
	/// タッチキャンセル時
	/// </summary>
	void inputTouchCancelEvent(Vector2 pos)
    {
        // A cancelled touch resumes scrolling the same way as a release.
        if (TapRSS == false)
        {
            return;
        }

        TapRSS = false;
        enablesRSS = true;
    }
	
	/// inputBackButtonEvent
	/// <summary>
	/// 戻るボタン押下時
	/// </summary>
	void inputBackButtonEvent()
    {
        // The press is ignored while a popup, the scene-add phase, a scene move or the character
        // help is active. Otherwise the sound plays and exactly one handler runs, in order of
        // priority.
        if (GoePopUpManager.Instance.CheckDrawPopUp())
        {
            return;
        }

	    if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.ADD_SCENE)
        {
            return;
        }

        if (StageSelect.GetSceneMove())
        {
            return;
        }
        
        if (CharacterHelp.GetDrawCharacterHelp())
        {
            return;
        }

        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);

        // The order sets the priority: web view, menu, help, level base, plan window, then the
        // popups matched by StagePhase. Only the first matching branch handles a press.
        if (DrawWebViewState)
        {
            // WebView削除
            WebViewerScr.CloseDestroy();
        }
        else if(StageSelect.MenuState != GoeStageSelectVariable.MENU_STATE.CLOSE)
        {
            // メニューを閉じる
            MenuOpenClose();
        }
        
        else if(StageSelect.HelpState == GoeStageSelectVariable.MENU_STATE.OPEN)
        {
            // ヘルプを閉じる
            HelpOpenClose();
        }
        else if (StageSelect.LevelState != GoeStageSelectVariable.MENU_STATE.CLOSE)
        {
            StageSelect.TapCloseLevelBase();
        }
        // 	作戦プラン
        else if (StageSelect.WindowType != GoeStageSelectVariable.WINDOW_TYPE.NONE)
        {
            StageSelect.TapBattlePlanBackButton();
        }
        
        // 	ログインボーナスポップアップ
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.LOGIN_BONUS)
        {
            StageSelect.TapLoginBonusdButton();
        }
        // 	シーズン更新情報
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.ADMIN_MESSAGE)
        {
            StageSelect.TapOkButton();
        }

        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.REQUEST_COUNT)
        {
            StageSelect.TapOkButton();
        }
        
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.NEW_INFO_NUM)
        {
            StageSelect.TapOkButton();
        }
        // 	0時前後ボーナス
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.GET_FREE_TICKET)
        {
            StageSelect.closeBonusPopUp();
        }
        //0時前後ボーナス赤チケット
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.GET_RED_TICKET)
        {
            StageSelect.closeBonusPopUp();
        }
        // 	コイン不足
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.NEED_COIN)
        {
            StageSelect.closeNeedCoinPopUp();
        }
        // プレミアムスロット上限
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.PREMIUM_SLOT_LIMIT)
        {
            StageSelect.TapSlotOKButton();
        }

        // 配置NPC不足ポップアップ
        else if (StageSelect.DrawNeedNPCPopup)
        {
            StageSelect.closeNeedNPCPopUp();
        }
        
        // 	フレンド申請
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.FRIEND_REQUEST)
        {
            StageSelect.closeFriendRequest();
        }
        
        // 	クエストクリア
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.QUEST_CLEAR)
        {
            StageSelect.SNSPopUp.TapCloseButton();
        }
        
        // 	ステージ選択中
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.SELECT_STAGE)
        {
            // In normal stage selection, back asks for confirmation before leaving the scene.
            CheckBackSlotCheck();
        }

        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.OPEN_RANK6)
        {
            StageSelect.startCloseRank6();
        }
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.LIMIT_CHECK)
        {
            StageSelect.TapLimitClose();
        }
        else if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.STAGE_SELECT_LIST)
        {
            StageSelect.TapBattlePlanBackButton();
        }
    }
    void CheckBackSlotCheck()
    {
        CallBack.CallBack call;
        call = CheckBackSlotCheckCallBack;
        // The answer arrives in CheckBackSlotCheckCallBack.
        GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, call, 20000079, null);
    }

    void CheckBackSlotCheckCallBack(NorvaLix.CallBackType Type)
    {
        // ポップアップ削除
        GoePopUpManager.Instance.RemoveDialog();
        // The dialog is removed for every answer, but only YES starts the login-scene change.
        if (Type != NorvaLix.CallBackType.YES)
        {
            return;
        }

        // The scene change runs as a coroutine on this component, so it is tied to this object
        // staying active.
        StartCoroutine(StageSelect.ChangeLoginScene());
    }

    public void SetCamera()
    {
        // GetComponentsInChildren without the include-inactive flag only finds anchors on active
        // objects. Nothing is assigned while UICamera is unset.
        UIAnchor[] objScrRot = gameObject.GetComponentsInChildren<UIAnchor>();

        if(objScrRot != null)
        {
            foreach (var val in objScrRot)
            {
                if (UICamera != null)
                {
                    val.uiCamera = UICamera;
                }
            }
        }
    }

    public void UpdateRotation(bool isH)
    {
        // Unlike the BroadcastMessage in startInitState, which passes null, this calls each active
        // child stretch component directly with the chosen orientation.
        BriterenScreenRotationStretch[] objScrRot = gameObject.GetComponentsInChildren<BriterenScreenRotationStretch>();

        if(objScrRot != null)
        {
            foreach (var val in objScrRot)
            {
                if (isH == true)
                {
                    val.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.HORIZONTAL);
                }
                else
                {
                    val.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.VERTICAL);
                }
            }
        }
    }
}
