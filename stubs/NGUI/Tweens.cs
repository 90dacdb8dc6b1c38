// Stand-in for NGUI 2.x tweens (UITweener, TweenPosition, TweenScale, TweenRotation, TweenColor, TweenAlpha) and
// SpringPanel. Each frame a tween moves its target from `from` to `to` along its method's curve; at the end it
// calls onFinished and sends callWhenFinished to eventReceiver.
using UnityEngine;

/// <summary>Base of the tweens: timing, curve, direction and the end-of-tween notifications.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once }

    public delegate void OnFinished(UITweener tween);

    public OnFinished onFinished;
    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public int tweenGroup;
    public GameObject eventReceiver;
    public string callWhenFinished;

    /// <summary>Where the tween is: 0 at from, 1 at to.</summary>
    float mFactor;
    /// <summary>1 playing towards to, -1 towards from.</summary>
    int mDirection = 1;
    bool mStarted;
    float mStartTime;
    float mLastTime = -1f;

    float Now { get { return ignoreTimeScale ? Time.realtimeSinceStartup : Time.time; } }

    void OnEnable() { mLastTime = -1f; }

    void Update()
    {
        float now = Now;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = now + delay;
        }
        float last = mLastTime < 0f ? now : Mathf.Max(mLastTime, mStartTime);
        mLastTime = now;
        if (now < mStartTime) return;

        mFactor += mDirection * (duration > 0f ? (now - last) / duration : 1f);
        bool finished = mDirection > 0 ? mFactor >= 1f : mFactor <= 0f;
        mFactor = Mathf.Clamp01(mFactor);
        Sample(mFactor, finished);
        if (finished) Finish();
    }

    void Finish()
    {
        enabled = false;
        if (onFinished != null) onFinished(this);
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }

    void Sample(float factor, bool isFinished)
    {
        float f = factor;
        const float HalfPi = Mathf.PI * 0.5f, TwoPi = Mathf.PI * 2f;
        switch (method)
        {
            case Method.EaseIn: f = 1f - Mathf.Cos(factor * HalfPi); break;
            case Method.EaseOut: f = Mathf.Sin(factor * HalfPi); break;
            case Method.EaseInOut: f = factor - Mathf.Sin(factor * TwoPi) / TwoPi; break;
        }
        OnUpdate(f, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Plays towards to (forward) or back towards from, from where the tween is now.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        enabled = true;
    }

    public void Play() { Play(true); }

    /// <summary>Goes back to the start of the current direction, with its delay, and shows that state.</summary>
    public void Reset()
    {
        mStarted = false;
        mLastTime = -1f;
        mFactor = mDirection > 0 ? 0f : 1f;
        Sample(mFactor, false);
    }

    /// <summary>Starts the tween afresh towards to over the given time, or shows its end at once.</summary>
    protected void Restart(float time)
    {
        duration = time;
        mDirection = 1;
        Reset();
        if (time > 0f) enabled = true;
        else
        {
            Sample(1f, true);
            enabled = false;
        }
    }
}

/// <summary>Moves the local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }
}

/// <summary>Scales the local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        scale = from * (1f - factor) + to * factor;
    }

    /// <summary>Tweens the object's scale from what it is now to the given scale.</summary>
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = go.GetComponent<TweenScale>();
        if (comp == null) comp = go.AddComponent<TweenScale>();
        comp.from = comp.scale;
        comp.to = scale;
        comp.Restart(duration);
        return comp;
    }
}

/// <summary>Turns the local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler(from * (1f - factor) + to * factor);
    }
}

/// <summary>Changes the colour of the widget on the object, else of its renderer's material.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color color
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) return w.color;
            Renderer r = GetComponent<Renderer>();
            return r != null ? r.material.color : Color.black;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) { w.color = value; return; }
            Renderer r = GetComponent<Renderer>();
            if (r != null) r.material.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        color = from * (1f - factor) + to * factor;
    }
}

/// <summary>Changes the alpha of the widget on the object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.alpha = from * (1f - factor) + to * factor;
    }
}

/// <summary>Pulls a panel to a place with a spring, keeping its clipped area where it was on screen.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - (float)System.Math.Exp(-strength * Time.deltaTime));
        if ((after - target).magnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
        {
            Vector4 cr = panel.clipRange;
            cr.x -= after.x - before.x;
            cr.y -= after.y - before.y;
            panel.clipRange = cr;
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }
}
