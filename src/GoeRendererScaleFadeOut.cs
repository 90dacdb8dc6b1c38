/*
 * Fades each listed renderer's material alpha out when its tracked node shrinks below a scale
 * threshold, and back in when the node grows again. Awake puts every entry in idle mode (0) at
 * full alpha. Each LateUpdate then averages the node's local scale, switches the mode to fade out
 * (−1) or fade in (1) when the alpha can still move that way, steps the alpha, and writes it to
 * the material. It also turns the renderer off when the alpha is near 0. Entries without a target
 * node are skipped.
 */
using UnityEngine;

/// <summary>
/// rendererの透明化制御.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Misc/GoeRendererScaleFadeOut")]
public class GoeRendererScaleFadeOut : MonoBehaviour
{
    #region Define.

    /// <summary>
    /// 情報の内部データ型.
    /// </summary>
    [System.Serializable]
    public class RendererInfo
    {
        #region Define.

        /// <summary>
        /// 非表示にするレンダラ.
        /// </summary>
        public Renderer renderer = null;

        /// <summary>
        /// 追跡するノード情報.
        /// </summary>
        public Transform targetNode = null;

        /// <summary>
        /// 非表示にするスケール率.
        /// </summary>
        public float invisibleScale = 0.02f;
        #endregion

        #region Property

        /// <summary>
        /// 要求のフェードモード.
        /// </summary>
        public int nowFadeMode { get; set; }

        /// <summary>
        /// 現在のアルファ値.
        /// </summary>
        public float nowAlpha { get; set; }
        #endregion
    }
    #endregion

    #region Define

    /// <summary>
    /// 情報配列.
    /// </summary>
    public RendererInfo[] rendererInfo = null;

    /// <summary>
    /// アルファの変化スピード.
    /// </summary>
    public float alphaSpeed = 1f;
    #endregion

    #region Monobehaviour Methods.

    /// <summary>
    /// Awake.
    /// </summary>
    protected void Awake()
    {
        Init();
    }

    /// <summary>
    /// LateUpdate.
    /// </summary>
    protected void LateUpdate()
    {
        UpdateRenderer();
    }
    #endregion

    #region Renderer control methods.

    /// <summary>
    /// 初期化.
    /// </summary>
	private void Init()
	{
		if (rendererInfo != null)
		{
			for(int i = 0; i < rendererInfo.Length; i++)
			{
				RendererInfo info = rendererInfo[i];
                // Mode 0 means idle, so nothing is written to the material until a scale change
                // starts a fade.
                info.nowFadeMode = 0;
                info.nowAlpha = 1f;
			}
		}
	}

    /// <summary>
    /// レンダラの値を更新.
    /// </summary>
    private void UpdateRenderer()
    {
        if (rendererInfo != null)
        {
            for (int i = 0; i < rendererInfo.Length; i++)
            {
                RendererInfo info = rendererInfo[i];

                if (info.targetNode != null)
                {
                    // ターゲットのスケール情報をチェックしておく.
                    Vector3 scaleV = info.targetNode.localScale;
                    // The dot product with 0.333 approximates the mean of the three components;
                    // for example, a scale of (0.03, 0, 0) gives about 0.01, which is below the
                    // default threshold of 0.02, so the renderer fades out.
                    float scalar = Vector3.Dot(scaleV, new Vector3(0.333f, 0.333f, 0.333f));  // 各成分の平均.
                    
                    // スケールが無効領域に到達したかどうか.
                    bool isFadeOut = scalar < info.invisibleScale;  // 消える場合
                    // This is the exact complement of isFadeOut, so exactly one of the two
                    // branches runs.
                    bool isFadeIn = scalar >= info.invisibleScale;  // 現れる場合

                    // スケールによって判定をする.
                    if (isFadeOut)
                    {
                        // フェードアウト状態でなく、透明度が０以上なら、削除フェードモードに.
                        if (info.nowFadeMode != -1 && info.nowAlpha > 0f)
                        {
                            // The mode changes only while the alpha still has room to move, so a
                            // renderer already at alpha 0 stays idle and no material writes happen
                            // each frame. If the scale crosses back mid-fade, the direction flips
                            // and continues from the current alpha.
                            info.nowFadeMode = -1;
                        }
                    }
                    else if (isFadeIn)
                    {
                        // フェードイン状態でなく、透明度が１以下であれば、作成モードに.
                        if (info.nowFadeMode != 1 && info.nowAlpha < 1f)
                        {
                            info.nowFadeMode = 1;
                        }
                    }

                    // 見えない場合や見える場合の補正をする.
                    bool isFade = false;
                    if (info.nowFadeMode == 1)  // 作成
                    {
                        // alphaSpeed is the number of seconds a full fade takes; 0.5 moves alpha
                        // by 2 per second, so 0 to 1 takes half a second. At 0.01 or below, the
                        // alpha jumps straight to the end value.
                        if (alphaSpeed > 0.01f)
                        {
                            info.nowAlpha += Time.deltaTime / alphaSpeed;
                        }
                        else
                        {
                            info.nowAlpha = 1f;
                        }

                        if (info.nowAlpha >= 1f)
                        {
                            // Reaching the end returns to idle, but isFade stays true for this
                            // frame, so the final alpha is still written below.
                            info.nowFadeMode = 0;
                            info.nowAlpha = 1f;
                        }

                        isFade = true;
                    }
                    else if (info.nowFadeMode == -1)    // 削除
                    {
                        if (alphaSpeed > 0.01f)
                        {
                            info.nowAlpha -= Time.deltaTime / alphaSpeed;
                        }
                        else
                        {
                            info.nowAlpha = 0f;
                        }

                        if (info.nowAlpha <= 0f)
                        {
                            // Fading out finishes at exactly 0 and then goes idle; the renderer
                            // stays disabled until a fade-in starts.
                            info.nowFadeMode = 0;
                            info.nowAlpha = 0f;
                        }

                        isFade = true;
                    }

                    // フェード中はアルファを反映する.
                    if (isFade && info.renderer != null)
                    {
                        // Reading renderer.material makes Unity use a per-renderer material
                        // instance, so the alpha change does not touch other objects sharing the
                        // material.
                        Color color = info.renderer.material.color;
                        color.a = info.nowAlpha;
                        info.renderer.material.color = color;

                        // The renderer is disabled once the alpha drops to 0.01 or below, and
                        // enabled again as soon as a fade-in passes that value.
                        bool isActive = info.nowAlpha > 0.01f;
                        if (info.renderer.enabled != isActive)
                        {
                            info.renderer.enabled = isActive;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
