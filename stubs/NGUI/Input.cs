// Stand-in for NGUI 2.x input widgets (UIButtonMessage, UIImageButton, UIButtonTween, UICheckbox, UIInput,
// UISlider, UIScrollBar, UIEventListener). They answer the touch messages the host sends to their object
// (OnClick, OnPress, OnDrag) and hold the values the game sets.
using UnityEngine;

/// <summary>On a click, sends functionName to target (or to its own object), with the clicked object.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        GameObject go = target != null ? target : gameObject;
        go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>Shows the normal, hover or pressed sprite on its target sprite.</summary>
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;

    void OnEnable() { Show(normalSprite); }
    void OnHover(bool isOver) { Show(isOver ? hoverSprite : normalSprite); }
    void OnPress(bool pressed) { Show(pressed ? pressedSprite : normalSprite); }

    void Show(string sprite)
    {
        if (target != null && enabled) target.spriteName = sprite;
    }
}

/// <summary>On a click, plays the tweens on tweenTarget (or on its own object) forward.</summary>
public class UIButtonTween : MonoBehaviour
{
    public GameObject tweenTarget;

    void OnClick()
    {
        if (!enabled) return;
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        foreach (UITweener tw in go.GetComponents<UITweener>()) tw.Play(true);
    }
}

/// <summary>A box that a click checks and unchecks.</summary>
public class UICheckbox : MonoBehaviour
{
    bool mChecked = true;

    public bool isChecked { get { return mChecked; } set { mChecked = value; } }

    void OnClick()
    {
        if (enabled) isChecked = !isChecked;
    }
}

/// <summary>A text field.</summary>
public class UIInput : MonoBehaviour
{
    string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; } }
}

/// <summary>
/// A value from 0 to 1, rounded to numberOfSteps steps unless NotRounding is set; each change is sent to
/// eventReceiver as functionName with the new value.
/// </summary>
public class UISlider : MonoBehaviour
{
    float mValue = 1f;

    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    public int numberOfSteps;
    public bool NotRounding;
    /// <summary>Size of the bar when full.</summary>
    public Vector2 fullSize = Vector2.zero;

    public float sliderValue
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (numberOfSteps > 1 && !NotRounding) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
            if (v == mValue) return;
            mValue = v;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/// <summary>A scroll bar: a position and a bar size from 0 to 1, each change told to onChange.</summary>
public class UIScrollBar : MonoBehaviour
{
    public delegate void OnScrollBarChange(UIScrollBar sb);

    float mScroll;
    float mSize = 1f;

    public UISprite background;
    public UISprite foreground;
    public OnScrollBarChange onChange;

    public float scrollValue
    {
        get { return mScroll; }
        set { float v = Mathf.Clamp01(value); if (v != mScroll) { mScroll = v; Changed(); } }
    }

    public float barSize
    {
        get { return mSize; }
        set { float v = Mathf.Clamp01(value); if (v != mSize) { mSize = v; Changed(); } }
    }

    /// <summary>The alpha of the bar's sprites.</summary>
    public float alpha
    {
        get { return foreground != null ? foreground.alpha : background != null ? background.alpha : 1f; }
        set
        {
            if (background != null) background.alpha = value;
            if (foreground != null) foreground.alpha = value;
        }
    }

    void Changed()
    {
        if (onChange != null) onChange(this);
    }
}

/// <summary>Passes the touch messages its object receives on to delegates.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public BoolDelegate onPress;
    public VectorDelegate onDrag;

    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

    /// <summary>The object's listener, added if it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
