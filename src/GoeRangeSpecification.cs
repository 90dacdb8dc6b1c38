/*
 * Clamps a list's local position to limits set around an origin, and pulls it back once the finger
 * is up. Awake fixes the origin and collapses both limits onto it, so the list cannot move until a
 * SetLimitPos overload widens them. Update watches the mouse and touch each frame. After a release
 * outside the limits, it eases the list to the nearest point inside them and then reports through
 * cb the side the list came from.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 範囲指定: keeps a dragged list (this transform) inside its scroll range. While the finger is
/// up, a list left past an edge is pulled back (reMove); cb is told how the list came to rest:
/// NONE inside the range, OVER_* after a pull back from that edge, INIT and SPECIFIED when the
/// origin is reset or set.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/GUI/GoeRangeSpecification")]
public class GoeRangeSpecification : MonoBehaviour
{
	public enum TYPE {
		NONE,
		INIT,
		SPECIFIED,
		OVER_UP,
		OVER_DOWN,
		OVER_RIGHT,
		OVER_LEFT,
	}

	// 表示範囲(中心と大きさ).
	public Vector2 rangePos;
	public Vector2 rangeSize;
	// 範囲チェックを止める.
	public bool StopCheckRange = false;
	// 範囲外から戻している最中.
	public bool reMove = false;
	// GUIを描画しない(画面外).
	public bool NonDrawGUI = false;
	// 戻し終わりの通知.
	public CallBack.RangeCallBack cb;
	// 戻す速さ(1秒あたりの割合).
	public float returnSpeed = 10f;

	/// <summary>
	/// The origin, and the box from limitMin to limitMax that the list may sit in; clampPos keeps x
	/// and y inside this box and leaves z as it is.
	/// </summary>
	private Vector3 originPos;
	private bool originSet = false;
	private Vector3 limitMin;
	private Vector3 limitMax;
	private bool isDown = false;
	private TYPE overType = TYPE.NONE;

	void Awake()
	{
		// SetOriginPos may run before Awake; its origin is then kept instead of the position in
		// the scene.
		if (!originSet) {
			originPos = transform.localPosition;
			originSet = true;
		}
		limitMin = limitMax = originPos;
	}

	public void SetOriginPos(Vector3 pos)
	{
		originPos = pos;
		originSet = true;
		transform.localPosition = pos;
		notify(TYPE.SPECIFIED);
	}

	public Vector3 GetOriginPos()
	{
		return originPos;
	}

	public void ResetOriginPos()
	{
		reMove = false;
		transform.localPosition = originPos;
		notify(TYPE.INIT);
	}

	// 動ける範囲を無くす(原点のみ).
	public void SetLimitClear()
	{
		limitMin = limitMax = originPos;
	}

	// 表示範囲(rangeSize)そのものを動ける範囲にする.
	public void SetLimitPos()
	{
		limitMin = originPos - new Vector3(rangeSize.x, rangeSize.y, 0f) * 0.5f;
		limitMax = originPos + new Vector3(rangeSize.x, rangeSize.y, 0f) * 0.5f;
	}

	/// <summary>
	/// 並べた項目の位置(先頭と末尾を含む)と一項目の幅・高さから、全部が見えるまで動ける範囲にする.
	/// 下へ並ぶ項目はリストを上へ、右へ並ぶ項目はリストを左へ動かして見せる.
	/// </summary>
	public void SetLimitPos(Vector3[] limits, float width, float height, bool horizontal = false)
	{
		if (limits == null || limits.Length == 0) {
			SetLimitClear();
			return;
		}
		float minX = limits[0].x, maxX = limits[0].x, minY = limits[0].y, maxY = limits[0].y;
		foreach (Vector3 p in limits) {
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		float viewW = rangeSize.x > 0f ? rangeSize.x : width;
		float viewH = rangeSize.y > 0f ? rangeSize.y : height;
		// The overflow is the spread of the items plus one item, minus the view. For example, a
		// view height of 250, an item height of 100 and items at y 0 to -300 give 300+100-250 =
		// 150, so the list may rise 150 above the origin. A list that fits gets 0.
		float overW = Mathf.Max(0f, (maxX - minX) + width - viewW);
		float overH = Mathf.Max(0f, (maxY - minY) + height - viewH);
		// Only x may go below the origin and only y may go above it, which matches the directions
		// the items are laid out in.
		limitMin = originPos - new Vector3(overW, 0f, 0f);
		limitMax = originPos + new Vector3(0f, overH, 0f);
		if (horizontal) {
			limitMax.y = originPos.y;
		}
	}

	// 横に動ける長さ(x)と、縦の上端(y)と下端(z).
	public void SetLimitPos(Vector4 limit)
	{
		limitMin = new Vector3(originPos.x - limit.x, limit.z, originPos.z);
		limitMax = new Vector3(originPos.x, limit.y, originPos.z);
	}

	// 項目ごとの幅と高さ(大きい方で数える).
	public void SetLimitPos(Vector3[] limits, float[] widths, float[] heights, bool horizontal)
	{
		float w = 0f, h = 0f;
		if (widths != null) foreach (float x in widths) w = Mathf.Max(w, x);
		if (heights != null) foreach (float y in heights) h = Mathf.Max(h, y);
		SetLimitPos(limits, w, h, horizontal);
	}

	public void SetLimitPos(Vector3[] limits, int width, int height)
	{
		// The cast makes this call resolve to the float overload, with horizontal false.
		SetLimitPos(limits, width, (float)height);
	}

	// 動ける長さ(横ならx、縦ならy).
	public float GetLimitPos(bool horizontal)
	{
		return horizontal ? (limitMax.x - limitMin.x) : (limitMax.y - limitMin.y);
	}

	// 範囲外なら今すぐ戻し始める.
	public void CheckreMove()
	{
		Vector3 target = clampPos(transform.localPosition);
		if (target != transform.localPosition) {
			overType = sideOf(transform.localPosition);
			reMove = true;
		}
	}

	public void ResetisDown()
	{
		isDown = false;
	}

	void Update()
	{
		if (StopCheckRange) return;
		bool down = Input.GetMouseButton(0) || Input.touchCount > 0;
		// A press cancels any pull back and marks that a release must be checked.
		if (down) {
			isDown = true;
			reMove = false;
			return;
		}
		Vector3 pos = transform.localPosition;
		Vector3 target = clampPos(pos);
		if (isDown) {
			isDown = false;
			// Only the first frame after a release decides. Inside the limits, the rest is
			// reported as NONE; otherwise the side is stored and the pull starts.
			if (target == pos) {
				notify(TYPE.NONE);
				return;
			}
			overType = sideOf(pos);
			reMove = true;
		}
		if (!reMove) return;
		// Each frame covers returnSpeed*deltaTime of the remaining gap, capped at all of it; at 10
		// and 60 fps that is about a sixth. Within 0.1 units the list snaps to the target, so the
		// pull ends and notify fires.
		Vector3 next = Vector3.Lerp(pos, target, Mathf.Clamp01(returnSpeed * Time.deltaTime));
		if ((next - target).sqrMagnitude < 0.01f) {
			next = target;
		}
		transform.localPosition = next;
		if (next == target) {
			reMove = false;
			notify(overType);
		}
	}

	private Vector3 clampPos(Vector3 pos)
	{
		return new Vector3(Mathf.Clamp(pos.x, limitMin.x, limitMax.x), Mathf.Clamp(pos.y, limitMin.y, limitMax.y), pos.z);
	}

	private TYPE sideOf(Vector3 pos)
	{
		// y is tested first, so a list past a corner reports OVER_UP or OVER_DOWN.
		if (pos.y > limitMax.y) return TYPE.OVER_UP;
		if (pos.y < limitMin.y) return TYPE.OVER_DOWN;
		if (pos.x > limitMax.x) return TYPE.OVER_RIGHT;
		if (pos.x < limitMin.x) return TYPE.OVER_LEFT;
		return TYPE.NONE;
	}

	private void notify(TYPE type)
	{
		if (cb != null) cb(type);
	}
}
