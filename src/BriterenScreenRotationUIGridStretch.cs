/*
 * Sets the UIGrid on this GameObject to cellSizeH for HORIZONTAL or cellSizeV for any other
 * aspect, then repositions it.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/GUI/BriterenScreenRotationUIGridStretch")]
public class BriterenScreenRotationUIGridStretch : MonoBehaviour
{
	public bool cellSizeStretch;

	public Vector2 cellSizeH;

	public Vector2 cellSizeV;

	private UIGrid myGrid;

	private void Awake()
	{
		// The grid is fetched before the first layout change, which uses it directly.
		myGrid = GetComponent<UIGrid>();
		ChangeScreenRotationStretch();
	}

	public void ChangeScreenRotationStretch()
	{
		if ((bool)GoeSceneManager.Instance)
		{
			ChangeScreenRotationStretch(GoeSceneManager.Instance.ScreenAcpect);
		}
	}

	public void ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT sa)
	{
		if (sa == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			if (cellSizeStretch)
			{
				myGrid.cellWidth = cellSizeH.x;
				myGrid.cellHeight = cellSizeH.y;
			}
		}
		else if (cellSizeStretch)
		{
			myGrid.cellWidth = cellSizeV.x;
			myGrid.cellHeight = cellSizeV.y;
		}
		// Runs even when cellSizeStretch is false.
		myGrid.Reposition();
	}
}
