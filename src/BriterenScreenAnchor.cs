using UnityEngine;


/// <summary>
/// 画面サイズ変更アンカー
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/GUI/BriterenScreenAnchor")]
[ExecuteInEditMode]
public class BriterenScreenAnchor : MonoBehaviour {

	/// <summary>
	/// 画面サイズ変更の種類
	/// </summary>
	public enum Mode {
		/// <summary>
		/// Only the enum and field are declared here; nothing in this class reads anchorMode.
		/// </summary>
		Center,		// 中央
		Top,		// 上
		Bottom,		// 下
	}

	/// <summary>
	/// 画面サイズ変更
	/// </summary>
	public Mode anchorMode;

	/// <summary>
	/// 自分のトランスフォーム
	/// </summary>
	private Transform myTransform;

}
