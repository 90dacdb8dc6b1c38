using UnityEngine;

/// <summary>
/// Keeps a list's scroll bar in step with the list: the bar's size is the share of rows shown and
/// its value the share of the scroll range (from the start position to the range's limit) moved.
/// A list that fits hides its bar.
/// </summary>
public class GoeScrollBarController : MonoBehaviour
{
	private Transform target = null;
	private UIScrollBar scrollBar = null;
	private bool horizontal = false;
	private float limitPos = 0.0f;
	private Vector3 startPos = Vector3.zero;

	/// <summary>
	/// スクロールバー設定
	/// </summary>
	/// <param name="_target">the moving list</param>
	/// <param name="_bar">its bar</param>
	/// <param name="_drawNum">rows (or columns) shown at once</param>
	/// <param name="_total">rows (or columns) in the list</param>
	/// <param name="_horizontal">the list moves sideways</param>
	/// <param name="_limit">the list's position at the far end</param>
	public void SetScrollBar(Transform _target, UIScrollBar _bar, float _drawNum, float _total, bool _horizontal, float _limit)
	{
		target = _target;
		scrollBar = _bar;
		horizontal = _horizontal;
		limitPos = _limit;
		startPos = (target != null) ? target.localPosition : Vector3.zero;

		if (scrollBar == null) return;

		bool scroll = _total > _drawNum && _drawNum > 0;
		scrollBar.gameObject.SetActive(scroll);
		scrollBar.barSize = scroll ? _drawNum / _total : 1.0f;
		scrollBar.scrollValue = 0.0f;
	}

	/// <summary>
	/// Position of the list at its start (y, or x for a sideways list).
	/// </summary>
	public void SetStartPos(int pos)
	{
		if (horizontal)
			startPos.x = pos;
		else
			startPos.y = pos;
	}

	void Update()
	{
		if (target == null || scrollBar == null) return;

		float range = horizontal ? startPos.x - limitPos : limitPos - startPos.y;
		if (Mathf.Abs(range) < 0.001f)
		{
			scrollBar.scrollValue = 0.0f;
			return;
		}

		float moved = horizontal ? startPos.x - target.localPosition.x : target.localPosition.y - startPos.y;
		scrollBar.scrollValue = Mathf.Clamp01(moved / range);
	}
}
