/*
 * Lets a sprite's scale and alpha be animated by iTween ValueTo, with each tween's range, timing,
 * delay, loop mode and easing set in the inspector or passed in by callers. PlayValuTo starts
 * whichever of the two tweens is enabled, and the two PlayValuTo methods with parameters each
 * start one directly. All of them build their options through MakeHash, whose onupdate string
 * names the private callback that applies each value to the sprite.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ValueToのonupdateに対応した、スケールや透明度を変更できるコンポーネント
/// </summary>
public class GoeTweenValuToOnUpdate : MonoBehaviour
{
    public enum Looptype
    {
        Once,
        Loop,
        PingPong,
    }

    public UISprite UISpriteObj;
    public bool     UseScale;
    public iTween.EaseType ScaleEaseType;
    public Looptype ScaleLooptype;
    public float    ScaleFrom;
    public float    ScaleTo;
    public float    ScaleTime;
    public float    ScaleDelay;
    public bool     ScaleIsLocal;
    public bool     UseAlpha;
    public iTween.EaseType AlphaEaseType;
    public Looptype AlphaLooptype;
    public float    AlphaFrom;
    public float    AlphaTo;
    public float    AlphaTime;
    public float    AlphaDelay;

    /// <summary>
    /// valutoアニメーションを実行します
    /// </summary>
    public void PlayValuTo()
    {
        if (UseScale)
        {
            iTween.ValueTo(gameObject, MakeHash(
                ScaleFrom, ScaleTo, ScaleDelay, ScaleTime, ScaleIsLocal, ScaleLooptype, ScaleEaseType, "OnScaleValuToUpdate"));
        }

        if (UseAlpha)
        {
            // Alpha tweens always pass false for the local flag, so no islocal key is added.
            iTween.ValueTo(gameObject, MakeHash(
                AlphaFrom, AlphaTo, AlphaDelay, AlphaTime, false, AlphaLooptype, AlphaEaseType, "OnAlphaValuToUpdate"));
        }
    }

    /// <summary>
    /// Scale専用
    /// 外部から指定されたパラメーターでアニメーションを始めたいときに使います。
    /// </summary>
    public void PlayValuToScale(float pFrom, float pTo, float pDalay, float pTime, bool pLocal, Looptype pLoop, iTween.EaseType pEaseType)
    {
        iTween.ValueTo(gameObject, MakeHash(pFrom, pTo, pDalay, pTime, pLocal, pLoop, pEaseType, "OnScaleValuToUpdate"));
    }

   

    /// <summary>
    /// Alpha専用
    /// 外部から指定されたパラメーターでアニメーションを始めたいときに使います。
    /// </summary>
    public void PlayValuToAlpha(float pFrom, float pTo, float pDalay, float pTime, bool pLocal, Looptype pLoop, iTween.EaseType pEaseType)
    {
        iTween.ValueTo(gameObject, MakeHash(pFrom, pTo, pDalay, pTime, pLocal, pLoop, pEaseType, "OnAlphaValuToUpdate"));
    }

    /// <summary>
    /// ValuToに対応した関数
    /// </summary>
    private void OnScaleValuToUpdate(float value)
    {
        // The value becomes both the x and y scale while z stays 1, so a tween from 0 to 1 grows
        // the sprite from nothing to unit scale.
        UISpriteObj.gameObject.transform.localScale = new Vector3(value, value, 1);
    }

    /// <summary>
    /// ValuToに対応した関数
    /// </summary>
    private void OnAlphaValuToUpdate(float value)
    {
        UISpriteObj.alpha = value;
    }

    /// <summary>
    /// ハッシュを作る関数
    /// </summary>
    private Hashtable MakeHash(float pFrom, float pTo, float pDalay, float pTime, bool pLocal, Looptype pLoop, iTween.EaseType pEaseType, string pOnupdate)
    {
        Hashtable hashtable = new Hashtable();
        hashtable.Add("from", pFrom);
        hashtable.Add("to", pTo);

        // Delay and islocal are added only when set, so a zero delay or a false flag leaves
        // iTween's own defaults in place.
        if (pDalay > 0)
        {
            hashtable.Add("delay", pDalay);
        }

        hashtable.Add("time", pTime);

        if (pLocal)
        {
            hashtable.Add("islocal", true);
        }

        // Once adds no loopType key, so the tween runs a single time.
        if (pLoop == Looptype.Loop)
        {
            hashtable.Add("loopType", "loop");
        }
        else if (pLoop == Looptype.PingPong)
        {
            hashtable.Add("loopType", "pingPong");
        }

        hashtable.Add("easeType", pEaseType);
        // The callback is looked up by method name on this GameObject, so renaming
        // OnScaleValuToUpdate or OnAlphaValuToUpdate stops the values being applied.
        hashtable.Add("onupdate", pOnupdate);

        return hashtable;
    }
}
