/*
 * Runs a tab button that switches the quest screen between its processing and cleared lists. The
 * static activeTabNo, listItemIndex and list references are shared by all tabs, and disabling any
 * tab resets the first two to -1 and 0. A click calls SetTabBtnActive, which finds both lists by
 * child name under the scroll view and shows one based on this button's GameObject name. It then
 * restyles every tab in the scene's uiButtonList, giving the selected one its sprite and a scale
 * tween. Finally it moves the scroll camera for the current orientation.
 */
using UnityEngine;

public class QuestTabBtn : MonoBehaviour {

    /// <summary>
    /// -1 means no tab is selected.
    /// </summary>
    public static int activeTabNo = -1;
    public static int listItemIndex = 0;

    //タブボタンの番号
    public int tabNo = 1;

    public GameObject ScrollViewObject;
    /// <summary>
    /// Static, so the most recent lookup by any tab is shared by all of them.
    /// </summary>
    public static GameObject processingList = null;
    public static GameObject clearedList = null;

    public Transform uiDragCameraObj;
    public Camera ScrollViewCamera;


    public Transform tweenTarget;

    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;

    private Vector3 mScale;
    private bool mInitDone = false;

    void OnDisable()
    {
        activeTabNo = -1;
        listItemIndex = 0;
    }

    void OnDestory()
    {
        OnDisable();
    }

    void Awake()
    {
        Transform trans = GetComponent<Transform>();
        if(tabNo >= 0) {
            // Each waking tab with tabNo 0 or more increments the shared count, and OnDisable sets
            // it back to 0.
            listItemIndex++;
        }
    }

    void Update()
    {
    }

    void Disable()
    {
        if(tweenTarget == null) tweenTarget = transform;
        TweenScale engine = tweenTarget.GetComponent<TweenScale>();
        
        if(engine != null) {
            // Sets the tween's scale to the one captured in Init and stops the tween.
            engine.scale = mScale;
            engine.enabled = false;
        }
    }

    void PressEffect()
    {
        if(enabled) {
            // The resting scale is captured only once, so repeated presses tween to rest times
            // pressed without compounding; a rest scale of 1 goes to 1.05.
            if(!mInitDone) Init();
            
            if(tweenTarget == null) tweenTarget = transform;
            TweenScale.Begin(tweenTarget.gameObject, duration, Vector3.Scale(mScale, pressed)).method 
                = UITweener.Method.EaseInOut;
        }
    }

    void Init()
    {
        mInitDone = true;
        if(tweenTarget == null) tweenTarget = transform;
        mScale = tweenTarget.localScale;
    }

    void OnPress(bool isPressed)
    {
    }

    void OnClick()
    {
        SetTabBtnActive();
        GoeQuestScene.DisableBackgroundCollider(true);
    }

    /// <summary>
    /// タブボタンの画像とリスト表示、スクロールビューカメラの位置を切り替える。
    /// </summary>
    public void SetTabBtnActive()
    {
        // The previous value is kept only for the log line below.
        int curActiveTabNo = activeTabNo;
        activeTabNo = tabNo;

        Transform[] childArr = ScrollViewObject.GetComponentsInChildren<Transform>();
        foreach(Transform child in childArr) {
            if(child.name == "clearedList") {
                clearedList = child.gameObject;
            } else if(child.name == "processingList") {
                processingList = child.gameObject;
            }
        }

        // Which list shows depends on the GameObject name, not on tabNo. Any other name leaves
        // both lists as they were.
        if(this.name == "0-Button-Process") {
            clearedList.SetActiveRecursively(false);
            processingList.SetActiveRecursively(true);
        }

        if(this.name == "1-Button-Clear") {
            clearedList.SetActiveRecursively(true);
            processingList.SetActiveRecursively(false);
        }
        
        for(int i = 0; i < GoeQuestScene.Instance.uiButtonList.Count; i++) {
            if(GoeQuestScene.Instance.uiButtonList[i] != null) {
                Transform trans = GoeQuestScene.Instance.uiButtonList[i];
                QuestTabBtn tabBtn = trans.GetComponent<QuestTabBtn>();
                UIImageButton imageButton = trans.GetComponent<UIImageButton>();
                Debug.Log("tabBtn.tabNo=" + tabBtn.tabNo + " || activeTabNoPre=" + curActiveTabNo);
                
                // Only tabs whose tabNo equals the new activeTabNo get the selected sprite and the
                // press tween. All others get the unselected sprite and Disable.
                if(tabBtn.tabNo != activeTabNo) {
                    imageButton.normalSprite = "bt_qt_tab_a";
                    imageButton.hoverSprite = "bt_qt_tab_a";
                    imageButton.pressedSprite = "bt_qt_tab_a";
                    imageButton.target.spriteName = "bt_qt_tab_a";
                    
                    tabBtn.Disable();
                } else {
                    imageButton.normalSprite = "bt_qt_tab_b";
                    imageButton.hoverSprite = "bt_qt_tab_b";
                    imageButton.pressedSprite = "bt_qt_tab_b";
                    imageButton.target.spriteName = "bt_qt_tab_b";
                    
                    tabBtn.PressEffect();
                }
            }
        }

        // The camera y is -120 in horizontal layout and -313 otherwise, and z stays at -500.
        if(GoeQuestScene.IsHorizontal()) {
            ScrollViewCamera.transform.localPosition = new Vector3(0, -120, -500);
        } else {
            ScrollViewCamera.transform.localPosition = new Vector3(0, -313, -500);
        }
    }
}
