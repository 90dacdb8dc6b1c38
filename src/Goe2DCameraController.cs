/*
 * Drives an orthographic battle camera over the stage's Y-Z plane. Every move request ends in
 * moveTo, which records the start and target position and size plus the move's flags. Update eases
 * between them with SmoothStep over hokanTime, or at once when the time is zero. apply clamps size
 * to cameraMinSize..cameraMaxSize and position to the stage screen area unless limits are off.
 * When no move runs, a lock object is followed every frame at lockSize until lockEndTime passes.
 * Camera backgrounds are kept in a list, reused by id and pruned once destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 戦闘カメラ: an orthographic camera looking at the stage's Y-Z plane. The battle asks it to move
/// (interpolated over a time) to a point, to the players' or enemies' area, to every character,
/// to a bounding box, or to follow a character; it keeps its size between cameraMinSize and
/// cameraMaxSize and its view inside the stage's screen area unless the limits are off. It also
/// holds the camera backgrounds (NorvaLixCameraBG) shown in front of it.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Camera/Goe2DCameraController")]
public class Goe2DCameraController : MonoBehaviour
{
	// 移動後の範囲制限.
	public enum EndLimitMode {
		/// <summary>
		/// limitOff keeps the value the move started with, even after the move ends.
		/// </summary>
		None,
		/// <summary>
		/// At the end of the move, limitOff is cleared and the current pose is applied again, so
		/// the clamp snaps in once the move is over.
		/// </summary>
		Normal,
	}

	// 次のWaveへのカメラ演出.
	[System.Serializable]
	public class FocusData {
		public bool IsSkip = true;
		/// <summary>
		/// Zero or less makes SetAutoCameraNextWave use its own size argument instead.
		/// </summary>
		public float ToOrthoGraphicSize = 0f;
		/// <summary>
		/// When a FocusData is given, this value replaces cameraWaveMoveHokanTime as the move time.
		/// </summary>
		public float TimeSeconds = 1f;
	}

	// 次のWaveへのカメラ背景.
	[System.Serializable]
	public class CameraBGData {
		public bool IsOn;
		public bool IsOff;
		public GameObject BgPrefab;
		public int BgId;
		public float Time = -1f;
	}

	public Camera nowCamera;
	public float cameraMinSize = 5f;
	public float cameraMaxSize = 15f;
	// 次Waveへ移る時間.
	public float cameraWaveMoveHokanTime = 1.0f;
	// 操作で動かせるか.
	public bool isOperation = false;
	// すぐに合わせる.
	public bool isQuickAdjust = false;
	public Material overlayMaterial;

	private Transform myTransform;
	/// <summary>
	/// Master switch for clamping in apply. When false, neither size nor position is limited,
	/// whatever limitOff says.
	/// </summary>
	private bool allLimit = true;
	private bool previewMode = false;
	/// <summary>
	/// Reported by GetNowCameraSize when there is no camera, and used as the smallest size for
	/// SetAutoCameraToPlayerArea.
	/// </summary>
	private float startSize = 10f;
	private float stageOffsetZ = 0f;
	private Transform enemyArea;
	private BoxCollider viewportCollider;

	// 補間.
	private bool moving = false;
	private Vector3 fromPos;
	private Vector3 toPos;
	private float fromSize;
	private float toSize;
	private float hokanTime;
	private float hokanNow;
	/// <summary>
	/// Lifts the clamp for the current move only. moveTo sets it on every move.
	/// </summary>
	private bool limitOff = false;
	/// <summary>
	/// When set, moves and following keep the camera's current Y and change only Z.
	/// </summary>
	private bool freeY = false;
	private EndLimitMode endLimitMode = EndLimitMode.None;

	// 追従.
	private GameObject lockObject;
	private float lockSize;
	/// <summary>
	/// Zero means no time limit. Otherwise, Update drops the lock object once Time.time reaches it.
	/// </summary>
	private float lockEndTime = 0f;
	/// <summary>
	/// Only makes CheckAutoCameraLock report a lock. It does not move the camera by itself.
	/// </summary>
	private bool lockPositionFlag = false;
	private Vector3 lockPosition;

	private List<NorvaLixCameraBG> cameraBgs = new List<NorvaLixCameraBG>();
	private bool elsaMaria = false;
	private bool overlay = false;

	void Awake()
	{
		myTransform = transform;
		if (nowCamera == null) nowCamera = GetComponent<Camera>();
	}

	public Camera GetCamera() { return nowCamera; }
	/// <summary>
	/// Falls back to transform when called before Awake has cached it.
	/// </summary>
	public Transform GetTransform() { return myTransform ? myTransform : transform; }

	public float GetNowCameraSize()
	{
		return nowCamera ? nowCamera.orthographicSize : startSize;
	}

	public void SetNowCameraSize(float size)
	{
		if (nowCamera) nowCamera.orthographicSize = size;
	}

	public Vector3 GetNowCameraPos()
	{
		return GetTransform().position;
	}

	public void SetAllLimmit(bool sw)
	{
		allLimit = sw;
	}

	public void SetEnemyArea(Transform t) { enemyArea = t; }
	public Transform GetEnemyArea() { return enemyArea; }

	public void SetViewportBoxCollider(BoxCollider col)
	{
		viewportCollider = col;
	}

	/// <summary>
	/// ステージごとの設定.
	/// </summary>
	public void SetupStageParam(bool isPreview, float minSize, float maxSize, float startCameraSize, float offsetZ, CameraClearFlags flags)
	{
		previewMode = isPreview;
		cameraMinSize = minSize;
		cameraMaxSize = maxSize;
		startSize = startCameraSize;
		stageOffsetZ = offsetZ;
		if (nowCamera) {
			nowCamera.orthographic = true;
			nowCamera.clearFlags = flags;
			nowCamera.orthographicSize = startCameraSize;
		}
	}

	public void SetScreenRotation(GoeSceneManager.SCREEN_ACPECT aspect, bool adjust)
	{
		if (adjust) {
			// An instant move to the current pose makes apply clamp size and position again for
			// the new aspect.
			moveTo(GetNowCameraPos(), GetNowCameraSize(), 0f, false, false, EndLimitMode.None);
		}
	}

	//------------------------------------------------------------------
	// 自動移動.
	//------------------------------------------------------------------
	public void setAutoCameraNone()
	{
		moving = false;
		lockObject = null;
	}

	// 移動の途中をやめて今の位置から続ける.
	public void ResetTweenerMethod()
	{
		// Unlike setAutoCameraNone, this keeps the lock object and stops the move where it is. It
		// also drops the move's limit exemption.
		moving = false;
		limitOff = false;
		endLimitMode = EndLimitMode.None;
	}

	public void SetAutoCameraToPosition(Vector3 pos, float hokan)
	{
		SetAutoCameraToPosition(pos, hokan, false, false, EndLimitMode.None);
	}

	public void SetAutoCameraToPosition(Vector3 pos, float size, float hokan)
	{
		SetAutoCameraToPosition(pos, size, hokan, false, false);
	}

	// 大きさはそのまま.
	public void SetAutoCameraToPosition(Vector3 pos, float hokan, bool freeYFlag, bool limitOffFlag, EndLimitMode mode)
	{
		setAutoCameraToPosition(pos, GetNowCameraSize(), hokan, false, false, freeYFlag, limitOffFlag, mode);
	}

	public void SetAutoCameraToPosition(Vector3 pos, float size, float hokan, bool freeYFlag, bool limitOffFlag)
	{
		setAutoCameraToPosition(pos, size, hokan, false, false, freeYFlag, limitOffFlag, EndLimitMode.None);
	}

	/// <summary>
	/// posをsizeで写すように移動. quickならすぐに、keepLockなら追従を続ける.
	/// </summary>
	public void setAutoCameraToPosition(Vector3 pos, float size, float hokan, bool quick, bool keepLock, bool freeYFlag, bool limitOffFlag, EndLimitMode mode)
	{
		if (!keepLock) lockObject = null;
		// isQuickAdjust forces every move through this method to be instant.
		moveTo(pos, size, (quick || isQuickAdjust) ? 0f : hokan, freeYFlag, limitOffFlag, mode);
	}

	public void SetAutoCameraToBoundingBox(Bounds bounds, float hokan, Transform selfCenter, bool freeYFlag, bool limitOffFlag, EndLimitMode mode)
	{
		Vector3 center = bounds.center;
		// The box's Z center is replaced by selfCenter's Z, so the view centers on that object
		// along Z while still fitting the box's height.
		if (selfCenter) center.z = selfCenter.position.z;
		// Orthographic size is half the view height, and half the width is size times aspect, so
		// fitting the Z half-extent needs extents.z / aspect. For example, extents y 4, z 12 and
		// aspect 2 give max(4, 6) = 6. The 0.01 floor guards against division by zero.
		float size = Mathf.Max(bounds.extents.y, bounds.extents.z / Mathf.Max(aspect(), 0.01f));
		lockObject = null;
		moveTo(center, size, hokan, freeYFlag, limitOffFlag, mode);
	}

	// 全キャラクターが写るように.
	public void SetAutoCameraToAllCharacter(float hokan, Transform selfCenter, float addSize, bool freeYFlag, bool limitOffFlag, EndLimitMode mode)
	{
		if (NorvaLixManager.Instance == null) return;
		Bounds b = NorvaLixManager.Instance.GetAllCharacterBoundingBox();
		// Expand grows the box's size by addSize, so each half-extent grows by addSize / 2.
		b.Expand(addSize);
		SetAutoCameraToBoundingBox(b, hokan, selfCenter, freeYFlag, limitOffFlag, mode);
	}

	public void SetAutoCameraToPlayerArea(float hokan)
	{
		SetAutoCameraToPlayerArea(hokan, false);
	}

	public void SetAutoCameraToPlayerArea(float hokan, bool freeYFlag)
	{
		if (NorvaLixManager.Instance == null) return;
		Bounds b = NorvaLixManager.Instance.GetAllPlayerBoundingBox();
		lockObject = null;
		// The size is never below startSize, however tightly the players stand.
		moveTo(b.center, Mathf.Max(startSize, b.extents.y), hokan, freeYFlag, false, EndLimitMode.None);
	}

	public void SetAutoCameraToEnemyArea(float hokan, float size, bool freeYFlag)
	{
		Vector3 pos;
		// A set enemy area takes priority over the enemies' bounding box. Without either, the call
		// does nothing.
		if (enemyArea) {
			pos = enemyArea.position;
		} else if (NorvaLixManager.Instance) {
			pos = NorvaLixManager.Instance.GetAllEnemyBoundingBox().center;
		} else {
			return;
		}
		lockObject = null;
		moveTo(pos, size, hokan, freeYFlag, false, EndLimitMode.None);
	}

	public void SetAutoCameraToPrincess(float hokan, float size)
	{
		SetAutoCameraToPrincess(hokan, size, false);
	}

	public void SetAutoCameraToPrincess(float hokan, float size, bool freeYFlag)
	{
		NorvaLixManager bm = NorvaLixManager.Instance;
		if (bm == null || bm.princessUnit == null) return;
		lockObject = null;
		moveTo(bm.princessUnit.GetTargetPoint(), size, hokan, freeYFlag, false, EndLimitMode.None);
	}

	/// <summary>
	/// 次Waveへ: 大きさの範囲を変え、開始時の大きさでプレイヤー側へ.
	/// </summary>
	public void SetAutoCameraNextWave(float minSize, float maxSize, float size, float hokan)
	{
		cameraMinSize = minSize;
		cameraMaxSize = maxSize;
		Vector3 pos = NorvaLixManager.Instance ? NorvaLixManager.Instance.GetAllPlayerBoundingBox().center : GetNowCameraPos();
		lockObject = null;
		moveTo(pos, size, hokan, false, false, EndLimitMode.Normal);
	}

	public void SetAutoCameraNextWave(float minSize, float maxSize, float size, FocusData data)
	{
		float to = (data != null && data.ToOrthoGraphicSize > 0f) ? data.ToOrthoGraphicSize : size;
		float time = data != null ? data.TimeSeconds : cameraWaveMoveHokanTime;
		SetAutoCameraNextWave(minSize, maxSize, to, time);
	}

	//------------------------------------------------------------------
	// 追従.
	//------------------------------------------------------------------
	public void SetAutoCameraToCharacterLock(GameObject target, float lockTime, float moveHokan, float distHokan, bool fix, float size, bool freeYFlag, bool limitOffFlag, EndLimitMode mode)
	{
		if (target == null) return;
		lockObject = target;
		// A size of zero or less locks at the current size.
		lockSize = size > 0f ? size : GetNowCameraSize();
		// A lockTime of zero or less leaves lockEndTime as it was, so an earlier limit, or none,
		// still applies.
		if (lockTime > 0f) lockEndTime = Time.time + lockTime;
		moveTo(targetPos(target), lockSize, moveHokan, freeYFlag, limitOffFlag, mode);
	}

	public void SetAutoCameraToObjectLock(GameObject target, float lockTime)
	{
		SetAutoCameraToCharacterLock(target, lockTime, 0.3f, 0.3f, false, 0f, false, false, EndLimitMode.None);
	}

	public void SetAutoCameraLockTime(float time)
	{
		lockEndTime = Time.time + time;
	}

	public void ResetAutoCameraLockTime()
	{
		lockEndTime = 0f;
	}

	// 追従中(または固定時間中)か.
	public bool CheckAutoCameraLock()
	{
		// Also true while a timed lock is still running after the lock object was dropped.
		return lockObject != null || lockPositionFlag || Time.time < lockEndTime;
	}

	public void SetAutoCameraLockPosition(Vector3 pos)
	{
		lockPositionFlag = true;
		lockPosition = pos;
		lockObject = null;
		moveTo(pos, GetNowCameraSize(), 0.3f, false, false, EndLimitMode.None);
	}

	public void ReleaseAutoCameraLockPosition(float size)
	{
		lockPositionFlag = false;
		// Moves back to the current position with the new size, so only the size eases over 0.3 s.
		moveTo(GetNowCameraPos(), size, 0.3f, false, false, EndLimitMode.None);
	}

	private Vector3 targetPos(GameObject target)
	{
		NorvaLixController2 bc = target.GetComponent<NorvaLixController2>();
		// Characters are framed at their target point, and other objects at their transform
		// position.
		return bc ? bc.GetTargetPoint() : target.transform.position;
	}

	// ルーレットを出せる(カメラが止まっている)か.
	public bool IsRouletteDraw()
	{
		return !moving;
	}

	//------------------------------------------------------------------
	// 更新.
	//------------------------------------------------------------------
	private float aspect()
	{
		return nowCamera ? nowCamera.aspect : 1f;
	}

	private void moveTo(Vector3 pos, float size, float hokan, bool freeYFlag, bool limitOffFlag, EndLimitMode mode)
	{
		Transform t = GetTransform();
		fromPos = t.position;
		fromSize = GetNowCameraSize();
		// X never changes, because the camera views the Y-Z plane. freeY keeps the current Y.
		toPos = new Vector3(fromPos.x, freeYFlag ? fromPos.y : pos.y, pos.z);
		toSize = size > 0f ? size : fromSize;
		hokanTime = hokan;
		hokanNow = 0f;
		freeY = freeYFlag;
		limitOff = limitOffFlag;
		endLimitMode = mode;
		moving = true;
		// With zero time, Update runs now and rate is 1, so the camera snaps within this call and
		// moving ends.
		if (hokan <= 0f) {
			Update();
		}
	}

	public void Update()
	{
		// Following happens only between moves. The target is read every frame and applied
		// directly, without easing.
		if (lockObject && !moving) {
			Vector3 p = targetPos(lockObject);
			fromPos = toPos = new Vector3(GetTransform().position.x, freeY ? GetTransform().position.y : p.y, p.z);
			apply(toPos, lockSize);
		}
		if (lockObject && Time.time >= lockEndTime && lockEndTime > 0f) {
			lockObject = null;
			lockEndTime = 0f;
		}
		if (!moving) return;
		hokanNow += Time.deltaTime;
		// For example, hokanTime 1 after 0.25 s gives rate 0.25, and SmoothStep gives 0.15625; at
		// 0.5 s both are 0.5. The motion is slow at the ends and fastest in the middle.
		float rate = hokanTime > 0f ? Mathf.Clamp01(hokanNow / hokanTime) : 1f;
		float s = Mathf.SmoothStep(0f, 1f, rate);
		apply(Vector3.Lerp(fromPos, toPos, s), Mathf.Lerp(fromSize, toSize, s));
		if (rate >= 1f) {
			moving = false;
			if (endLimitMode == EndLimitMode.Normal) {
				limitOff = false;
				apply(GetTransform().position, GetNowCameraSize());
			}
		}
	}

	private void apply(Vector3 pos, float size)
	{
		if (allLimit && !limitOff) {
			// The size is clamped first, because clampView needs the final size to work out the
			// view's half-height and half-width.
			size = Mathf.Clamp(size, cameraMinSize, cameraMaxSize);
		}
		SetNowCameraSize(size);
		GetTransform().position = (allLimit && !limitOff) ? clampView(pos, size) : pos;
	}

	// ステージの画面領域の外を写さないように.
	private Vector3 clampView(Vector3 pos, float size)
	{
		Bounds? area = screenArea();
		if (area == null) return pos;
		Bounds b = area.Value;
		float halfH = size;
		float halfW = size * aspect();
		// If the area is taller than the view, the center is clamped so both view edges stay
		// inside; otherwise it is pinned to the area's center. For example, area Y 0..20 with size
		// 5 clamps Y to 5..15.
		pos.y = b.size.y > halfH * 2f ? Mathf.Clamp(pos.y, b.min.y + halfH, b.max.y - halfH) : b.center.y;
		pos.z = b.size.z > halfW * 2f ? Mathf.Clamp(pos.z, b.min.z + halfW, b.max.z - halfW) : b.center.z;
		return pos;
	}

	private Bounds? screenArea()
	{
		// viewportCollider takes precedence over the battle manager's screen object. Without
		// either, no position clamp happens.
		if (viewportCollider) return viewportCollider.bounds;
		GameObject so = NorvaLixManager.Instance ? NorvaLixManager.Instance.GetCameraScreenObject() : null;
		Collider col = so ? so.GetComponent<Collider>() : null;
		if (col) return col.bounds;
		return null;
	}

	/// <summary>
	/// 写っている範囲に収める.
	/// </summary>
	public Vector3 ClampScreen(Vector3 pos)
	{
		Vector3 c = GetNowCameraPos();
		float halfH = GetNowCameraSize();
		float halfW = halfH * aspect();
		// Clamps a point to the rectangle seen right now, using the current size and aspect rather
		// than the stage area.
		pos.y = Mathf.Clamp(pos.y, c.y - halfH, c.y + halfH);
		pos.z = Mathf.Clamp(pos.z, c.z - halfW, c.z + halfW);
		return pos;
	}

	public bool ContainsScreen(Vector3 pos)
	{
		Vector3 c = ClampScreen(pos);
		// True when clamping leaves the point where it was, which means it is inside the current
		// view.
		return Mathf.Approximately(c.y, pos.y) && Mathf.Approximately(c.z, pos.z);
	}

	//------------------------------------------------------------------
	// 戦闘の流れ.
	//------------------------------------------------------------------
	public void NotifyStartBattle()
	{
		moving = false;
		lockObject = null;
		lockPositionFlag = false;
		lockEndTime = 0f;
	}

	public void NotifyNextWaveState()
	{
		lockObject = null;
		lockPositionFlag = false;
	}

	public void NotifyWinState()
	{
		lockObject = null;
		lockPositionFlag = false;
	}

	public void NotifyContinueProcess()
	{
		lockObject = null;
	}

	public void NotifyDestroyBattle()
	{
		// Backgrounds are ended first, then the move and all lock state are reset.
		EndAllCameraBg(true);
		NotifyStartBattle();
	}

	//------------------------------------------------------------------
	// カメラ背景.
	//------------------------------------------------------------------
	public NorvaLixCameraBG StartCameraBg(GameObject prefab, int bgId, float time)
	{
		return StartCameraBg(prefab, bgId, time, null, Vector3.zero);
	}

	/// <summary>
	/// 同じIDの背景が出ていれば時間を延ばし、無ければ作る. timeが0未満なら消すまで出す.
	/// </summary>
	public NorvaLixCameraBG StartCameraBg(GameObject prefab, int bgId, float time, BriterenSkillManager2 sm, Vector3 pos)
	{
		// A background already shown with this id has its time extended and is returned. No second
		// copy is made.
		foreach (NorvaLixCameraBG bg in cameraBgs) {
			if (bg && bg.bgId == bgId) {
				bg.ContinueTime(time, sm);
				return bg;
			}
		}
		if (prefab == null) return null;
		GameObject go = Instantiate(prefab);
		NorvaLixCameraBG scr = go.GetComponent<NorvaLixCameraBG>();
		// A prefab without a NorvaLixCameraBG is destroyed at once, and null is returned.
		if (scr == null) {
			Destroy(go);
			return null;
		}
		scr.bgId = bgId;
		NorvaLixManager bm = NorvaLixManager.Instance;
		// Stage and wave default to 0 when no battle manager exists.
		scr.Init(nowCamera, GetTransform(), pos, bm ? bm.nowStageID : 0, bm ? bm.nowWaveIndex : 0, sm ? sm.GetTopBattleController() : null);
		scr.DispOn(time, sm, true);
		cameraBgs.Add(scr);
		return scr;
	}

	public void EndCameraBg(int bgId)
	{
		// Iterating a copy lets the list change during the loop without breaking enumeration.
		foreach (NorvaLixCameraBG bg in cameraBgs.ToArray()) {
			if (bg && bg.bgId == bgId) bg.DispOff(true);
		}
	}

	public void EndAllCameraBg(bool destroy)
	{
		foreach (NorvaLixCameraBG bg in cameraBgs.ToArray()) {
			if (bg) bg.DispOff(destroy);
		}
	}

	public void RemoveCameraBg(NorvaLixCameraBG bg)
	{
		cameraBgs.Remove(bg);
	}

	public bool CheckCameraBgRunning()
	{
		// Destroyed backgrounds compare equal to null in Unity. They are pruned here, so the count
		// covers live ones only.
		cameraBgs.RemoveAll(bg => bg == null);
		return cameraBgs.Count > 0;
	}

	//------------------------------------------------------------------
	// シェーダー差し替え.
	//------------------------------------------------------------------
	public void EnableElsaMariaShader(bool sw)
	{
		elsaMaria = sw;
	}

	public void EnableOverlayShader(bool sw, bool instant)
	{
		overlay = sw;
	}

	public void ResetReplacementShader()
	{
		elsaMaria = false;
		overlay = false;
		// Both flags are cleared and the camera drops any replacement shader.
		if (nowCamera) nowCamera.ResetReplacementShader();
	}
}
