// Stand-in for NGUI 2.x widgets and panels (UIWidget, UILabel, UISprite, UISlicedSprite, UIFilledSprite,
// UIPanel, UIDrawCall.Clipping, UIAnchor, UIRoot, UIViewport). Nothing is drawn: the widgets hold the values
// the game sets, and a label measures its text with its font.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of everything drawn on a UI panel: colour, pivot and depth.</summary>
public class UIWidget : MonoBehaviour
{
    public enum Pivot { Left, Center, Right }

    Color mColor = Color.white;
    Pivot mPivot = Pivot.Center;

    public int depth;

    public Color color { get { return mColor; } set { mColor = value; } }

    public float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    /// <summary>The widget's size in units of its transform's scale.</summary>
    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    /// <summary>Snaps the position to whole pixels.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
    }
}

/// <summary>A line of text printed with a bitmap font.</summary>
public class UILabel : UIWidget
{
    string mText = "";

    public UIFont font;
    public bool supportEncoding = true;
    public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    /// <summary>The printed size of the text relative to the font size.</summary>
    public override Vector2 relativeSize
    {
        get { return font != null ? font.CalculatePrintedSize(mText, supportEncoding, symbolStyle) : Vector2.zero; }
    }
}

/// <summary>A sprite taken from an atlas by name.</summary>
public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    /// <summary>Scales the sprite to its size in the atlas and snaps its position.</summary>
    public override void MakePixelPerfect()
    {
        UIAtlas.Sprite sp = atlas != null ? atlas.GetSprite(spriteName) : null;
        if (sp != null)
            transform.localScale = new Vector3(Mathf.Abs(sp.outer.width), Mathf.Abs(sp.outer.height), 1f);
        base.MakePixelPerfect();
    }
}

/// <summary>A sprite drawn in nine slices.</summary>
public class UISlicedSprite : UISprite
{
}

/// <summary>A sprite drawn only in part, as a gauge.</summary>
public class UIFilledSprite : UISprite
{
    float mFillAmount = 1f;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UIDrawCall
{
    public enum Clipping { None, AlphaClip }
}

/// <summary>Gathers the widgets drawn together, and the area they are clipped to.</summary>
public class UIPanel : MonoBehaviour
{
    readonly List<UIWidget> mWidgets = new List<UIWidget>();

    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    /// <summary>Centre x, y and size x, y of the clipped area.</summary>
    public Vector4 clipRange = Vector4.zero;

    public void AddWidget(UIWidget w)
    {
        if (w != null && !mWidgets.Contains(w)) mWidgets.Add(w);
    }

    /// <summary>Drops the widgets that were destroyed since they were added.</summary>
    public void Refresh()
    {
        mWidgets.RemoveAll(w => w == null);
    }
}

/// <summary>Keeps an object at a side of the screen seen by a camera.</summary>
public class UIAnchor : MonoBehaviour
{
    public enum Side { Center, TopLeft }

    public Camera uiCamera;
    public Side side = Side.Center;
    public float depthOffset;
    public Vector2 relativeOffset = Vector2.zero;
}

/// <summary>Root of a UI: the screen height the UI is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

/// <summary>Limits a camera to the screen area between two corner objects seen by another camera.</summary>
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
}
