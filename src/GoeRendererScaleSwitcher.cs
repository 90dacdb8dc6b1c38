/*
 * Each LateUpdate, turns each listed renderer on or off depending on whether its tracked node's
 * local scale vector is shorter than invisibleScale. The switch is instant, and no material is
 * touched.
 */
using UnityEngine;

/// <summary>
/// rendererの表示切り替え制御.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Misc/GoeRendererScaleSwitcher")]
public class GoeRendererScaleSwitcher : MonoBehaviour
{
    [System.Serializable]
    public class RendererInfo
    {
        /// <summary>
        /// 切り替えるレンダラ.
        /// </summary>
        public Renderer renderer = null;
        /// <summary>
        /// 追跡するノード情報.
        /// </summary>
        public Transform node = null;
        /// <summary>
        /// 無効にするスケール率.
        /// </summary>
        public float invisibleScale = 0.02f;
    }
    /// <summary>
    /// 情報.
    /// </summary>
    public RendererInfo[] rendererInfo = null;


	/// <summary>
	/// LateUpdate.
	/// </summary>
	protected void LateUpdate()
	{
		UpdateRenderer();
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

                if (info.node != null)
                {
                    // ターゲットのスケール情報をチェックしておく.
                    Vector3 scaleV = info.node.localScale;

                    // 見えているかのフラグ
                    bool isActive = true;

                    // オフにする条件
                    float scaleValue = scaleV.magnitude;
                    // Uses the length of the scale vector; a uniform scale s gives s × 1.732, so
                    // (0.01, 0.01, 0.01) gives about 0.017, which is below 0.02, and the renderer
                    // is hidden.
                    if (scaleValue < info.invisibleScale)
                    {
                        isActive = false;
                    }

                    // 変更
                    if (info.renderer != null && info.renderer.enabled != isActive)
                    {
                        info.renderer.enabled = isActive;
                    }
                }
            }
        }
    }
}
