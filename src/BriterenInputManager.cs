/*
 * Turns Unity's raw input into static C# events. Each frame, Update reads touches on Android and
 * iPhone players, or the mouse and keys elsewhere, and also polls controller buttons and axes once
 * a joystick is connected. The touch and mouse paths share the down and last position arrays,
 * downTime and the finger ids. They classify each press as move, tap, flick or pinch from distance
 * and elapsed time, then raise the matching event. A coroutine started in Start checks every half
 * second whether a joystick is present and raises the controller on or off event when that
 * changes; presses that begin over a GUI camera's hit layer are filtered out by raycasting.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// InputのEvent監視用クラス
/// </summary>
public class BriterenInputManager : MonoBehaviour {

    /// <summary>
    /// Static so listeners subscribe through the type without holding the instance; Awake nulls
    /// them all, so a handler added before this component's Awake is lost. Positions are screen
    /// pixels; only the touch move-delta and touch flick-delta values are rescaled by CheckDiff.
    /// </summary>
    public static event System.Action<Vector2> inputTouchDownEvent;              // マルチ対応
    public static event System.Action<Vector2> inputTouchMoveEvent;
    public static event System.Action<Vector2> inputTouchMoveDeltaEvent;
    public static event System.Action<Vector2, float> inputTouchMoveAndTimeDeltaEvent;
    public static event System.Action<Vector2> inputTouchUpEvent;
    public static event System.Action<Vector2> inputTouchCancelEvent;
    public static event System.Action<Vector2> inputTouchTapEvent;
    public static event System.Action<float> inputTouchPinchEvent;
    public static event System.Action<Vector2> inputTouchFlickEvent;             // マルチ対応
    public static event System.Action<Vector2> inputTouchFlickDeltaEvent;        // マルチ対応
    public static event System.Action inputBackButtonEvent;
    public static event System.Action inputReturnButtonEvent;
    public static event System.Action inputControllerOn;
    public static event System.Action inputControllerOff;
    public static event System.Action<ButtonType> inputControllerButtonDownEvent;
    public static event System.Action<ButtonType> inputControllerButtonRepeatEvent;
    public static event System.Action<ButtonType> inputControllerButtonUpEvent;
    public static event System.Action inputXperiaPanelOn;
    public static event System.Action inputXperiaPanelOff;
    public static event System.Action<Vector2, PanelType> inputXperiaPanelDownEvent;
    public static event System.Action<Vector2, PanelType> inputXperiaPanelMoveEvent;
    public static event System.Action<Vector2, PanelType> inputXperiaPanelUpEvent;

    // AndroidのNavigationHidden値
    private const int NAVIGATIONHIDDEN_UNDEFINED = 0x0;
    private const int NAVIGATIONHIDDEN_YES = 0x2;

    // シングルトン
    private static BriterenInputManager instance = null;
    /// <summary>
    /// Returns null outside play mode; otherwise uses the instance stored by Awake, falling back to
    /// a FindObjectOfType scene search when none is stored, for example before Awake or after
    /// OnDestroy.
    /// </summary>
    public static BriterenInputManager Instance
    {
        get
        {
            if (!Application.isPlaying)
            {
                return null;
            }
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BriterenInputManager)) as BriterenInputManager;
            }
            return instance;
        }
    }

    // タップやフリック情報用
    private int mainFingerId = -1;   // タップ開始時あるいはフリック開始時の指IDを記録
    private int subFingerId = -1;    // マルチタッチによるピンチ開始時の指IDを記録
    /// <summary>
    /// Indexed by finger id; only slots 0 and 1 are used because touches with id 2 or above are
    /// skipped, and the mouse path uses slot 0 of downPos.
    /// </summary>
    private Vector2[] downPos;
    private Vector2[] lastPos;
    /// <summary>
    /// Time.time of the last press of finger 0 or the mouse; the flick checks and the time argument
    /// of inputTouchMoveAndTimeDeltaEvent measure from it.
    /// </summary>
    private float downTime;
    /// <summary>
    /// A press is a tap if it ends within this many pixels of where it began. flickRangePixel is
    /// only read by the mouse path, and flickCheckSpeed is in pixels per second on either axis.
    /// </summary>
    public float tapRadiusPixel = 40.0f;
    public float flickRangePixel = 5.0f;
    public float flickCheckTime = 0.3f;
    public float flickCheckSpeed = 50.0f;
    public float mouseWheelSpeed = 100.0f;           // マウスホイール用の値調整
    private Vector2 moveDelta;
    /// <summary>
    /// Time.time of the last Android back event, used to keep repeated Escape reports at least 0.2
    /// seconds apart.
    /// </summary>
    private float lastTime;

    // マウス(マウス&キーボードが扱いやすいので共通にする)
    private bool mobilePlatform;
    private bool leftDown;
    /// <summary>
    /// Mouse position from the previous frame while the button is held, the base for move deltas
    /// and for the release flick check.
    /// </summary>
    private Vector2 oldMovePos;

    // gui用レイヤー apiv9使用時を考慮しradio buttonフラグ無効なので単一レイヤー指定
    public Camera[] guiCameras;  // guiが乗ったcameraのリスト
    /// <summary>
    /// Compared against zero in checkGUI and raycastGUI, so an empty mask turns GUI filtering off.
    /// </summary>
    public LayerMask guiHitLayer;       // hitしたらGUI上にptしているとする場合のhitレイヤー

    // コントローラー用
    private bool isController;
    /// <summary>
    /// Per-button hold state indexed by ButtonType, MAX entries long. DownTime counts how long a
    /// button has been held up to DownWaitTime, after which WaitTime counts toward the next repeat;
    /// RepeatWaitTime is the gap between repeats.
    /// </summary>
    private bool[] isDown = new bool[(int)ButtonType.MAX];
    private float[] DownTime = new float[(int)ButtonType.MAX];
    private float[] WaitTime = new float[(int)ButtonType.MAX];
    public float DownWaitTime = 0.5f;
    public float RepeatWaitTime = 0.1f;

    // Xperia
    private bool isXperia;

    /// <summary>
    /// Input manager button names read by UpdateController; the order must match the first eight
    /// ButtonType values because the loop index is cast to ButtonType.
    /// </summary>
    private string[] ButtonString = new string[] {
        "CIRCLE",
        "X",
        "SQUARE",
        "TRIANGLE",
        "START",
        "SELECT",
        "L",
        "R",
    };

    /// <summary>
    /// CIRCLE to R come from named buttons, while UP, DOWN, LEFT and RIGHT are derived from the
    /// Horizontal and Vertical axes. MAX is the count used to size the controller arrays.
    /// </summary>
    public enum ButtonType
    {
        CIRCLE,
        X,
        SQUARE,
        TRIANGLE,
        START,
        SELECT,
        L,
        R,
        UP,
        DOWN,
        LEFT,
        RIGHT,
        MAX,
    }

    public enum PanelType
    {
        LEFT,
        RIGHT,
    }

    /// <summary>
    /// Stores itself as the singleton, drops every event subscriber, allocates the touch position
    /// arrays and fixes the platform choice before any Update runs.
    /// </summary>
    void Awake()
    {
        instance = this;

        inputTouchDownEvent = null;
        inputTouchMoveEvent = null;
        inputTouchMoveDeltaEvent = null;
        inputTouchMoveAndTimeDeltaEvent = null;
        inputTouchUpEvent = null;
        inputTouchCancelEvent = null;
        inputTouchTapEvent = null;
        inputTouchPinchEvent = null;
        inputTouchFlickEvent = null;
        inputTouchFlickDeltaEvent = null;
        inputBackButtonEvent = null;
        inputReturnButtonEvent = null;
        inputControllerOn = null;
        inputControllerOff = null;
        inputControllerButtonDownEvent = null;
        inputControllerButtonRepeatEvent = null;
        inputControllerButtonUpEvent = null;
        inputXperiaPanelOn = null;
        inputXperiaPanelOff = null;
        inputXperiaPanelDownEvent = null;
        inputXperiaPanelMoveEvent = null;
        inputXperiaPanelUpEvent = null;

        downPos = new Vector2[5];
        lastPos = new Vector2[5];
        downTime = 0.0f;
        moveDelta = new Vector2();

        allResetTouchInfo();

        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            mobilePlatform = true;
        }
        else
        {
            mobilePlatform = false;
        }

        clearControllerInfo();
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // Starts the joystick poll that runs for the life of this component; controller buttons
        // are only read once it has set isController.
        StartCoroutine(updateIntervalControllerAndXperiaPlay());
    }

    // Update is called once per frame
    void Update()
    {
        // The first branch takes precedence over the controller branch, and exactly one of the
        // touch or mouse paths runs every frame in addition.
        if (isXperia)
        {
            UpdateXperia();
        }
        else if (isController)
        {
            UpdateController();
        }
        if (mobilePlatform)
        {
            UpdateMobile();
        }
        else
        {
            UpdateMouse();
        }
    }

    /// <summary>
    /// コントローラor端末の変化情報更新
    /// </summary>
    IEnumerator updateIntervalControllerAndXperiaPlay()
    {
        // Polls every 0.5 seconds instead of every frame; any entry in Input.GetJoystickNames
        // counts as a connected controller.
        while (true)
        {
            // コントローラー切り替わりチェック
            bool isCon = (Input.GetJoystickNames().Length > 0);
            if (isCon != isController)
            {
                // OFFになった場合ボタン情報は消す
                if (!isCon)
                {
                    // Held states are cleared without raising button-up events, so listeners learn
                    // of the release only through inputControllerOff.
                    clearControllerInfo();
                    if (inputControllerOff != null)
                    {
                        inputControllerOff();
                    }
                }
                else
                {
                    if (inputControllerOn != null)
                    {
                        inputControllerOn();
                    }
                }
                isController = isCon;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Scans slots in order and returns if cam is found before the first empty slot; otherwise it
    /// reuses the first null slot left by removeGuiCamera. With no free slot, the array is copied
    /// into a new one a slot longer and cam is put last.
    /// </summary>
    public void addGuiCamera(Camera cam)
    {
        int free = -1;
        // 重複チェックと既存情報の空間取得チェック
        for (int index = 0; index < guiCameras.Length; ++index)
        {
            if (guiCameras[index] == cam)
            {
                return;
            }
            if (guiCameras[index] == null)
            {
                free = index;
                break;
            }
        }
        // new配列化
        if (free < 0)
        {
            Camera[] temp = new Camera[guiCameras.Length + 1];
            for (int index = 0; index < guiCameras.Length; ++index)
            {
                temp[index] = guiCameras[index];
            }
            temp[guiCameras.Length] = cam;
            guiCameras = temp;
        }
        else
        {
            guiCameras[free] = cam;
        }
    }

    /// <summary>
    /// Only nulls the first matching slot; the array keeps its length, so a later addGuiCamera can
    /// fill the gap.
    /// </summary>
    public void removeGuiCamera(Camera cam)
    {
        // 同一チェック
        for (int index = 0; index < guiCameras.Length; ++index)
        {
            if (guiCameras[index] == cam)
            {
                guiCameras[index] = null;
                return;
            }
        }
    }

    /// <summary>
    /// Single-camera version of checkGUI with the same filtering, but the ray has no length limit
    /// instead of stopping at the far clip plane.
    /// </summary>
    public bool raycastGUI(Camera cam, Vector2 pos)
    {
        if (guiHitLayer == 0)
        {
            return false;
        }

        if (cam && cam.gameObject.active && cam.enabled)
        {
            // Projects the screen point onto the near clip plane so the ray starts in front of the
            // camera and follows its forward direction.
            Vector3 s = cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, cam.nearClipPlane));
            if (Physics.Raycast(s, cam.transform.forward, float.PositiveInfinity, guiHitLayer))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Forgets both tracked fingers and the held mouse button; positions and downTime keep their
    /// values until the next press overwrites them.
    /// </summary>
    private void allResetTouchInfo()
    {
        mainFingerId = -1;
        subFingerId = -1;
        
        leftDown = false; 
    }

    private void UpdateXperia()
    {

    }

    /// <summary>
    /// Raises edge events for the named buttons: down on the press frame and up on the release
    /// frame. While a button is held, repeats start after DownWaitTime and then fire every
    /// RepeatWaitTime. With the defaults at 60 frames per second, DownTime reaches 0.5 after about
    /// 30 frames and WaitTime reaches 0.1 about 6 frames later, so the first repeat comes about 0.6
    /// seconds after the press.
    /// </summary>
    private void UpdateController()
    {
        for (int i = 0; i < ButtonString.Length; ++i)
        {
            if (Input.GetButtonDown(ButtonString[i]))
            {
                isDown[i] = true;
                if (inputControllerButtonDownEvent != null)
                {
                    inputControllerButtonDownEvent((ButtonType)i);
                }
            }
            if (Input.GetButtonUp(ButtonString[i]))
            {
                isDown[i] = false;
                DownTime[i] = 0f;
                WaitTime[i] = 0f;
                if (inputControllerButtonUpEvent != null)
                {
                    inputControllerButtonUpEvent((ButtonType)i);
                }
            }
            else if (isDown[i])
            {
                if (DownTime[i] < DownWaitTime)
                {
                    DownTime[i] += Time.deltaTime;
                }
                else
                {
                    WaitTime[i] += Time.deltaTime;

                    if (WaitTime[i] >= RepeatWaitTime)
                    {
                        WaitTime[i] = 0.0f;

                        if (inputControllerButtonRepeatEvent != null)
                        {
                            inputControllerButtonRepeatEvent((ButtonType)i);
                        }
                    }
                }
            }
        }

        // Each axis sign is treated as a digital press: negative Horizontal is LEFT, positive is
        // RIGHT and zero releases both; Vertical maps to DOWN and UP the same way.
        float Horizontal = Input.GetAxis("Horizontal");
        float Vertical = Input.GetAxis("Vertical");
            
        if (Horizontal < 0)
        {
            CheckUseTheFour(ButtonType.LEFT);
        }
        else
        {
            ClearUseTheFour(ButtonType.LEFT);                
        }

        if (Horizontal > 0)
        {
            CheckUseTheFour(ButtonType.RIGHT);
        }
        else
        {          
            ClearUseTheFour(ButtonType.RIGHT);
        }

        if (Vertical < 0)
        {
            CheckUseTheFour(ButtonType.DOWN);
        }
        else
        {      
            ClearUseTheFour(ButtonType.DOWN);
        }

        if (Vertical > 0)
        {
            CheckUseTheFour(ButtonType.UP);
        }
        else
        {
            ClearUseTheFour(ButtonType.UP);       
        }
    }

    /// <summary>
    /// Shared hold logic for the axis directions. The first frame only raises the down event and
    /// does not advance the timers, so repeat timing starts one frame later than for named buttons.
    /// </summary>
    private void CheckUseTheFour(ButtonType Type)
    {
        if (isDown[(int)Type] == false)
        {
            if (inputControllerButtonDownEvent != null)
            {
                inputControllerButtonDownEvent(Type);
            }
            isDown[(int)Type] = true;
        }
        else if (isDown[(int)Type])
        {
            if (DownTime[(int)Type] < DownWaitTime)
            {
                DownTime[(int)Type] += Time.deltaTime;
            }
            else
            {
                WaitTime[(int)Type] += Time.deltaTime;

                if (WaitTime[(int)Type] >= RepeatWaitTime)
                {
                    WaitTime[(int)Type] = 0.0f;

                    if (inputControllerButtonRepeatEvent != null)
                    {
                        inputControllerButtonRepeatEvent(Type);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the up event only when the direction was held, then zeros its timers so the next
    /// press starts a fresh delay.
    /// </summary>
    private void ClearUseTheFour(ButtonType Type)
    {
        if (isDown[(int)Type])
        {
            if (inputControllerButtonUpEvent != null)
            {
                inputControllerButtonUpEvent(Type);
            }
            isDown[(int)Type] = false;
            DownTime[(int)Type] = 0f;
            WaitTime[(int)Type] = 0f;
        }
    }

    /// <summary>
    /// コントローラ情報初期化
    /// </summary>
    private void clearControllerInfo()
    {
        // Resets every ButtonType slot, the axis directions included, without raising any events.
        for (int index = 0; index < (int)ButtonType.MAX; ++index)
        {
            isDown[index] = false;
            DownTime[index] = 0f;
            WaitTime[index] = 0f;
        }
    }

    /// <summary>
    /// モバイル端末用 Update
    /// </summary>
    private void UpdateMobile()
    {
        // Only finger ids 0 and 1 are handled: id 0 drives the down, move, tap, flick, up and
        // cancel events, and id 1 only enables the two-finger pinch.
        int count = Input.touchCount;
        if (count == 0)
        {
            // リセット
            allResetTouchInfo();

            // Androidの場合バックキー検知
            if (Application.platform == RuntimePlatform.Android &&
                Input.GetKey(KeyCode.Escape) &&
                lastTime + 0.2f < Time.time)
            {
                // Input.GetKey stays true while Escape is held, so the 0.2 second gate gives one
                // event per 0.2 seconds instead of one per frame; the key is only checked while no
                // finger is down.
                lastTime = Time.time;
                if (inputBackButtonEvent != null)
                {
                    inputBackButtonEvent();
                }
                return;
            }
        }
        else
        {
            // Allows at most one pinch event per frame, even when both fingers report Moved in the
            // same frame.
            bool pinchSent = false;
            for (int index = 0; index < count; ++index)
            {
                Touch t = Input.GetTouch(index);
                int fingerId = t.fingerId;
                // Skips third and later fingers so downPos and lastPos are only indexed with 0 or
                // 1.
                if (fingerId >= 2)
                {
                    continue;
                }
                // ダウン
                if (t.phase == TouchPhase.Began && !checkGUI(t.position))
                {
                    // Reached only when the press starts outside the GUI; a finger 0 press over
                    // the GUI leaves mainFingerId at -1, so its moves and release raise no events.
                    downPos[fingerId] = t.position;
                    lastPos[fingerId] = t.position;
                    // 最初のダウンならタップやフリック用の指として記録
                    if (fingerId == 0)
                    {
                        mainFingerId = fingerId;
                    }
                    // 2本目以降の指はピンチ用の指として記録
                    else
                    {
                        subFingerId = fingerId;
                    }
                    
                    if (fingerId == 0)
                    {
                        downTime = Time.time;
                        if (inputTouchDownEvent != null)
                        {
                            inputTouchDownEvent(t.position);
                        }
                    }
                }
                // 移動
                else if (t.phase == TouchPhase.Moved)
                {
                    // With both fingers tracked, the frame is treated as a pinch and finger 0
                    // raises no move events.
                    if (mainFingerId >= 0 && subFingerId >= 0)
                    {
                        lastPos[fingerId] = t.position;
                        Vector2 pos1 = Vector2.zero;
                        Vector2 pos2 = Vector2.zero;
                        Vector2 delta1 = Vector2.zero;
                        Vector2 delta2 = Vector2.zero;
                        int checkCount = 0;
                        for (int i = 0; i < count; ++i)
                        {
                            Touch t2 = Input.GetTouch(i);
                            // 記録したタップ指とピンチ指の情報を取得
                            if (mainFingerId == t2.fingerId)
                            {
                                pos1 = t2.position;
                                delta1 = t2.deltaPosition;
                                ++checkCount;
                            }
                            else if (subFingerId == t2.fingerId)
                            {
                                pos2 = t2.position;
                                delta2 = t2.deltaPosition;
                                ++checkCount;
                            }
                        }
                        // 2本とも情報良し
                        if (checkCount == 2 && !pinchSent)
                        {
                            pinchSent = true;
                            // oldDistance is measured at the current positions and newDistance at
                            // the previous ones (position minus this frame's delta), so pinch is
                            // positive when the fingers spread; fingers now 200 pixels apart that
                            // were 180 apart give +20.
                            float oldDistance = Vector2.Distance(pos1, pos2);
                            float newDistance = Vector2.Distance(pos1 - delta1, pos2 - delta2);
                            float pinch = oldDistance - newDistance;
                            if (inputTouchPinchEvent != null)
                            {
                                inputTouchPinchEvent(pinch);
                            }
                        }
                    }
                    // タップ指とピンチ指が記録されていない場合タップ及びフリック処理
                    else
                    {
                        // Only finger 0 raises move events; a lone finger 1 still has its lastPos
                        // updated below.
                        if (fingerId == 0 && mainFingerId >= 0)
                        {
                            if (inputTouchMoveEvent != null)
                            {
                                inputTouchMoveEvent(t.position);
                            }
                            if (inputTouchMoveDeltaEvent != null)
                            {
                                // Delta since the last Moved frame, converted by CheckDiff;
                                // lastPos is updated only after all three events, so each of them
                                // sees the same delta.
                                Vector2 delta = t.position - lastPos[fingerId];
                                inputTouchMoveDeltaEvent(CheckDiff(delta));
                            }
                            if (inputTouchMoveAndTimeDeltaEvent != null)
                            {
                                float time = Time.time - downTime;
                                Vector2 delta = t.position - lastPos[fingerId];
                                inputTouchMoveAndTimeDeltaEvent(CheckDiff(delta), time);
                            }
                        }
                        lastPos[fingerId] = t.position;
                    }
                }
                // リリース
                else if (t.phase == TouchPhase.Ended)
                {
                    // Captured before the ids are cleared below, because the tap and flick checks
                    // need to know whether this finger 0 press was tracked.
                    bool wasTracked = (mainFingerId == fingerId);
                    // タップ指かフリック指ならタップやフリック処理判定
                    if (fingerId == 0)
                    {
                        mainFingerId = -1;
                        subFingerId = -1;
                    }
                    else
                    {
                        subFingerId = -1;
                    }
                    
                    // A tap takes priority: the flick check only runs when the press moved farther
                    // than tapRadiusPixel, and the up event follows either way.
                    if (fingerId == 0 && wasTracked)
                    {
                        float a = Vector2.Distance(downPos[fingerId], t.position);
                        // 移動量が一定以下ならタップ
                        if (a <= tapRadiusPixel)
                        {
                            if (inputTouchTapEvent != null)
                            {
                                inputTouchTapEvent(t.position);
                            }
                        }
                        // 移動量が一定以上なら下記条件を満たす場合フリック
                        // ・一定時間内
                        // ・一定速度以上 
                        else if (Time.time - downTime <= flickCheckTime)
                        {
                            // Speed is total displacement over press duration in pixels per
                            // second, so 60 pixels in 0.2 seconds gives 300, above the default 50.
                            // The flick event gets this raw speed and the delta event gets the
                            // displacement converted by CheckDiff.
                            Vector2 move = t.position - downPos[fingerId];
                            float sec = Time.time - downTime;
                            float speedx = move.x / sec;
                            float speedy = move.y / sec;
                            Vector2 speed = new Vector2(move.x / sec, move.y / sec);
                            if (Mathf.Abs(speedx) >= flickCheckSpeed ||
                                Mathf.Abs(speedy) >= flickCheckSpeed)
                            {
                                if (inputTouchFlickEvent != null)
                                {
                                    inputTouchFlickEvent(speed);
                                }
                                if (inputTouchFlickDeltaEvent != null)
                                {
                                    inputTouchFlickDeltaEvent(CheckDiff(move));
                                }
                            }
                        }
                        if (inputTouchUpEvent != null)
                        {
                            inputTouchUpEvent(t.position);
                        }
                    }
                }
                // キャンセル
                else if (t.phase == TouchPhase.Canceled)
                {
                    // Same id bookkeeping as a release but without tap or flick checks; the cancel
                    // event fires for finger 0 even if its press was not tracked.
                    if (fingerId == 0)
                    {
                        mainFingerId = -1;
                        subFingerId = -1;
                    }
                    else
                    {
                        subFingerId = -1;
                    }
                    if (fingerId == 0 && inputTouchCancelEvent != null)
                    {
                        inputTouchCancelEvent(t.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// エディタ用 Update
    /// </summary>
    private void UpdateMouse()
    {
        // Keyチェック
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            // Backspace raises the back event and Space the return event; either one returns
            // early, so mouse input in that frame is not processed.
            if (inputBackButtonEvent != null)
            {
                inputBackButtonEvent();
            }
            return;
        }
        else if (Input.GetKeyDown(KeyCode.Space))
        {
            if (inputReturnButtonEvent != null)
            {
                inputReturnButtonEvent();
            }
            return;

        }

        // ダウン
        if (Input.GetMouseButtonDown(0) && !checkGUI(Input.mousePosition))
        {
            // downTime is only restarted when the button was not already held, and oldMovePos is
            // set to the press point so the move block below sees no movement this frame.
            if (!leftDown)
            {
                downTime = Time.time;
            }
            leftDown = true;
            downPos[0] = Input.mousePosition;
            oldMovePos = Input.mousePosition;
            if (inputTouchDownEvent != null)
            {
                inputTouchDownEvent(Input.mousePosition);
            }
        }

        // リリース
        if (Input.GetMouseButtonUp(0) && leftDown)
        {
            leftDown = false;
            // A mouse flick needs at least flickRangePixel of movement in the final frame,
            // measured from oldMovePos, plus a release within flickCheckTime; speed is then
            // computed from the whole drag, as on touch.
            float mov = Vector2.Distance(oldMovePos, Input.mousePosition);
            if (mov >= flickRangePixel && Time.time - downTime <= flickCheckTime)
            {
                Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                Vector2 move = pos - downPos[0];
                float sec = Time.time - downTime;
                float speedx = move.x / sec;
                float speedy = move.y / sec;
                Vector2 speed = new Vector2(move.x / sec, move.y / sec);
                if (Mathf.Abs(speedx) >= flickCheckSpeed ||
                    Mathf.Abs(speedy) >= flickCheckSpeed)
                {
                    if (inputTouchFlickEvent != null)
                    {
                        inputTouchFlickEvent(speed);
                    }
                    if (inputTouchFlickDeltaEvent != null)
                    {
                        // Unlike the touch path, the flick delta is only the last frame's movement
                        // and is not converted by CheckDiff.
                        moveDelta.x = Input.mousePosition.x - oldMovePos.x;
                        moveDelta.y = Input.mousePosition.y - oldMovePos.y;
                        inputTouchFlickDeltaEvent(moveDelta);
                    }
                }
            }
            oldMovePos = Vector2.zero;
            // The order differs from touch: the up event comes before the tap event, and the tap
            // test uses the whole distance from downPos.
            if (inputTouchUpEvent != null)
            {
                inputTouchUpEvent(Input.mousePosition);
            }

            mov = Vector2.Distance(downPos[0], Input.mousePosition);
            if (mov <= tapRadiusPixel)
            {
                if (inputTouchTapEvent != null)
                {
                    inputTouchTapEvent(Input.mousePosition);
                }
            }
        }

        // 移動
        if (leftDown)
        {
            // Also runs on the press frame, where oldMovePos equals the mouse position and nothing
            // is raised; the 0.001 threshold skips frames without motion.
            float mov = Vector2.Distance(oldMovePos, Input.mousePosition);
            if (mov >= 0.001f)
            {
                if (inputTouchMoveEvent != null)
                {
                    inputTouchMoveEvent(Input.mousePosition);
                }
                // Raw pixel delta, not converted by CheckDiff as on the touch path.
                moveDelta.x = Input.mousePosition.x - oldMovePos.x;
                moveDelta.y = Input.mousePosition.y - oldMovePos.y;
                if (inputTouchMoveDeltaEvent != null)
                {
                    inputTouchMoveDeltaEvent(moveDelta);
                }
                if (inputTouchMoveAndTimeDeltaEvent != null)
                {
                    float time = Time.time - downTime;
                    inputTouchMoveAndTimeDeltaEvent(moveDelta, time);
                }
            }
            oldMovePos = Input.mousePosition;
        }

        // The wheel is reported through the pinch event: an axis value of 0.1 with the default
        // mouseWheelSpeed of 100 gives 10, and values within 0.01 of zero are ignored.
        float w = Input.GetAxis("Mouse ScrollWheel");
        if (Mathf.Abs(w) > 0.01f)
        {
            w *= mouseWheelSpeed;
            if (inputTouchPinchEvent != null)
            {
                inputTouchPinchEvent(w);
            }
        }
    }

    /// <summary>
    /// True when a ray from the screen point along any listed camera's forward axis hits
    /// guiHitLayer within that camera's far clip distance; null slots and inactive or disabled
    /// cameras are skipped.
    /// </summary>
    private bool checkGUI(Vector2 pos)
    {
        if (guiHitLayer == 0)
        {
            return false;
        }
        
        foreach (Camera cam in guiCameras)
        {

            if (cam && cam.gameObject.active && cam.enabled)
            {
                Vector3 s = cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, cam.nearClipPlane));
                if (Physics.Raycast(s, cam.transform.forward, cam.farClipPlane, guiHitLayer))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Divides each component by GoeGenericFunction.Instance's real size and multiplies it by its
    /// virtual size. With RealWidth 1080 and VirtualWidth 720, for example, an x delta of 90
    /// becomes 60.
    /// </summary>
    private Vector2 CheckDiff(Vector2 pos)
    {
        pos.x = (pos.x / GoeGenericFunction.Instance.RealWidth) * GoeGenericFunction.Instance.VirtualWidth;
        pos.y = (pos.y / GoeGenericFunction.Instance.RealHeight) * GoeGenericFunction.Instance.VirtualHeight;

        return pos;
    }
}
