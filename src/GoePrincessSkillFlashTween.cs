/*
 * Loops a fading, growing flash on a sprite by driving an iTween value from 1 to 0 every half
 * second.
 */
using UnityEngine;

/// <summary>
/// 姫スキル　アイコンフラッシュ用
/// </summary>
public class GoePrincessSkillFlashTween : MonoBehaviour {

    // 外部設定用
    public UISprite skillFlash;

    /// <summary>
    /// フラッシュエフェクト(ループ)
    /// </summary>
    public void PlayFlashLoop()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.5f, "islocal", true,"loopType", "loop", "easeType", iTween.EaseType.easeOutCubic, "onupdate", "OnPrincessSkillFlashLoop"));
    }

    /// <summary>
    /// 姫スキルフラッシュエフェクト(ループ)の更新
    /// </summary>
    private void OnPrincessSkillFlashLoop(float value)
    {
        // アルファ値
        skillFlash.alpha = value/2;

        // With value 0.5, alpha is 0.25 and scale is 115. Over each loop, alpha falls from 0.5 to
        // 0 while scale grows from 100 to 130.
        float scale = 100 + (1.0f - value) * 30;
        skillFlash.gameObject.transform.localScale = new Vector3(scale, scale, 1);
    }

}
