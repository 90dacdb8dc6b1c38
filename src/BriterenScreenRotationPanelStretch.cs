/*
 * Replaces a sibling UIPanel's clipRange with one of two inspector Vector4 values, chosen by
 * screen orientation. Awake applies the scene manager's current orientation, and the overload that
 * takes an orientation can be called directly. Unlike the grid variant, nothing is re-laid out
 * afterwards.
 */
using UnityEngine;

/// <summary>
/// 画面の向きでパネルのClippingを変更する
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/GUI/BriterenScreenRotationPanelStretch")]
public class BriterenScreenRotationPanelStretch : MonoBehaviour
{
	/// <summary>
	/// クリッピング値を調整するかどうか
	/// </summary>
	public bool clipingStretch;

	/// <summary>
	/// 横画面時のクリッピング値
	/// </summary>
	public Vector4 clipPositionAndSizeH;

	/// <summary>
	/// 縦画面時のクリッピング値
	/// </summary>
	public Vector4 clipPositionAndSizeV;

	/// <summary>
	/// 最初の処理
	/// </summary>
	private void Awake()
	{
		this.ChangeScreenRotationStretch();
	}

	/// <summary>
	/// 現在のScreenAcpectから値を調整する
	/// </summary>
	public void ChangeScreenRotationStretch()
	{
		// With no scene manager instance, the clipping is left as it is.
		if (GoeSceneManager.Instance)
		{
			ChangeScreenRotationStretch(GoeSceneManager.Instance.ScreenAcpect);
		}
	}

	/// <summary>
	/// 指定したScreenAcpectから値を調整する
	/// </summary>
	/// <param name="sa">横、縦を示したScreenAcpectの値</param>
	public void ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT sa)
	{
		UIPanel myPanel = this.GetComponent<UIPanel>();
		if (myPanel == null)
		{
			return;
		}
		// Every value but HORIZONTAL uses the V clipping, and with clipingStretch false neither
		// branch changes the panel.
		if (sa == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			if (clipingStretch)
			{
				myPanel.clipRange = clipPositionAndSizeH;
			}
		}
		else
		{
			if (clipingStretch)
			{
				myPanel.clipRange = clipPositionAndSizeV;
			}
		}
	}
}
