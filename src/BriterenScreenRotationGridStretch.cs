/*
 * Sets a sibling UIGrid's cell width and height from one of two inspector vectors, chosen by
 * screen orientation, and then re-lays out the grid. Awake applies the scene manager's current
 * orientation, and the overload that takes an orientation can be called again after a rotation.
 */
using UnityEngine;


/// <summary>
/// 画面の向きでGridの間隔を変更する
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/GUI/BriterenScreenRotationGridStretch")]
public class BriterenScreenRotationGridStretch : MonoBehaviour {
	/// <summary>
	/// Grid間隔の値を調整するかどうか
	/// </summary>
	public bool cellSizeStretch;

	/// <summary>
	/// 横画面時のグリッド間隔
	/// </summary>
	public Vector2 cellSizeH;

	/// <summary>
	/// 縦画面時のグリッド間隔
	/// </summary>
	public Vector2 cellSizeV;

	/// <summary>
	/// 最初の処理
	/// </summary>
	private void Awake()
	{
		this.ChangeScreenRotationStretch();
	}

	/// <summary>
	/// 現在のScreenAcpectからグリッド間隔を調整する
	/// </summary>
	public void ChangeScreenRotationStretch()
	{
		// Without a scene manager instance nothing changes, not even a reposition.
		if (GoeSceneManager.Instance)
		{
			ChangeScreenRotationStretch(GoeSceneManager.Instance.ScreenAcpect);
		}
	}

	/// <summary>
	/// 指定したScreenAcpectでグリッド間隔を調整する
	/// </summary>
	/// <param name="sa">横、縦を示したScreenAcpectの値</param>
	public void ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT sa)
	{
		UIGrid myGrid = this.GetComponent<UIGrid>();
		if (myGrid == null)
		{
			return;
		}
		// Any value other than HORIZONTAL takes the V sizes.
		if (sa == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			if (cellSizeStretch)
			{
				myGrid.cellWidth = cellSizeH.x;
				myGrid.cellHeight = cellSizeH.y;
			}
		}
		else
		{
			if (cellSizeStretch)
			{
				myGrid.cellWidth = cellSizeV.x;
				myGrid.cellHeight = cellSizeV.y;
			}
		}

		// Runs even when cellSizeStretch is false, so the grid is re-laid out with its existing
		// cell sizes.
		myGrid.Reposition();
	}
}
