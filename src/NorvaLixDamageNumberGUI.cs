/*
 * Starts the optional fade and colour tweens on request; StartColor sets the target colour before
 * it enables its tween.
 */
using UnityEngine;

public class NorvaLixDamageNumberGUI : MonoBehaviour
{
    public TweenAlpha fadeTween;

    public TweenColor colorTween;


    public void StartFade()
    {
        if (fadeTween)
        {
            fadeTween.enabled = true;
        }
    }

    public void StartColor(Color col)
    {
        if (colorTween)
        {
            colorTween.to = col;
            colorTween.enabled = true;
        }
    }

}
