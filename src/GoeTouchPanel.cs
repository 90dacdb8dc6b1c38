using UnityEngine;

/// <summary>
/// A paged panel dragged by the finger (the old upgrade screen's lists): it moves within
/// moveRangeMin..moveRangeMax along moveDirection and settles on the nearest page, a page being
/// moveInterval. currentIndexX/Y is the page it stands on (x pages run negative).
/// </summary>
public class GoeTouchPanel : MonoBehaviour
{
	public Camera uiCamera;
	public Vector2 moveInterval = new Vector2(100f, 100f);
	public Vector2 moveRangeMin = Vector2.zero;
	public Vector2 moveRangeMax = Vector2.zero;
	public Vector2 moveDirection = new Vector2(1f, 1f);

	[HideInInspector]
	public int currentIndexX = 0;
	[HideInInspector]
	public int currentIndexY = 0;

	/// <summary>
	/// Puts the panel back inside its range, on a page.
	/// </summary>
	public void InitRangeCheck()
	{
		SetPanelPosByIndexXY(currentIndexX, currentIndexY);
	}

	public void SetPanelPosByIndexXY(int x, int y)
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Clamp(x * moveInterval.x, moveRangeMin.x, moveRangeMax.x);
		pos.y = Mathf.Clamp(y * moveInterval.y, moveRangeMin.y, moveRangeMax.y);
		transform.localPosition = pos;
		UpdateIndex();
	}

	/// <summary>
	/// Moves dx, dy pages from the page the panel is nearest to.
	/// </summary>
	public void MoveToNearTargetPos(int dx, int dy)
	{
		UpdateIndex();
		SetPanelPosByIndexXY(currentIndexX + dx, currentIndexY + dy);
	}

	private void UpdateIndex()
	{
		Vector3 pos = transform.localPosition;
		currentIndexX = (moveInterval.x != 0f) ? Mathf.RoundToInt(pos.x / moveInterval.x) : 0;
		currentIndexY = (moveInterval.y != 0f) ? Mathf.RoundToInt(pos.y / moveInterval.y) : 0;
	}

	/// <summary>
	/// NGUI drag: the panel follows the finger along its directions.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		if (!enabled) return;

		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Clamp(pos.x + delta.x * moveDirection.x, moveRangeMin.x, moveRangeMax.x);
		pos.y = Mathf.Clamp(pos.y + delta.y * moveDirection.y, moveRangeMin.y, moveRangeMax.y);
		transform.localPosition = pos;
	}

	/// <summary>
	/// NGUI release: the panel settles on the nearest page.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if (!isPressed && enabled) MoveToNearTargetPos(0, 0);
	}

	public void ChangeScreenRotation()
	{
		InitRangeCheck();
	}
}
