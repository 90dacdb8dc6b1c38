/*
 * Manages a ring of four hopper units attached to a master unit's avatar. Init finds the anchor
 * node, spawns any missing units under unitRoot, and sets each unit's start angle, then moves to
 * StandBy. UpdateRootPosition keeps unitRoot on the anchor, mirroring the Z offset with facing.
 * SetEnable switches units between Active and StandBy, and Pause and Resume pass through to every
 * unit.
 */
using UnityEngine;
using NorvaLix;

[System.Serializable]
public class GoeEvaRSHopperManager
{
	private State myState = State.None;
	public State MyState {
		get { return myState; }
	}

	/// <summary>
	/// Prefab spawned for each empty slot in myUnits by Init.
	/// </summary>
	[SerializeField] private GameObject RSHopperPrefab;
	[SerializeField] private Transform unitRoot;
	/// <summary>
	/// Offset from the anchor node; its Z is negated when the master does not face right.
	/// </summary>
	[SerializeField] private Vector3 rootOffset = new Vector3(0f, -1.4f, -2f);
	[SerializeField] private string rootNodeName;
	private Transform rootNode;
	private NorvaLixController2 masterBC;
	/// <summary>
	/// startAngle, unitBasePosArray and unitAngleArray are read with the same index as this array,
	/// so each needs at least as many entries as it has.
	/// </summary>
	[SerializeField] private GoeEvaRSHopperConrtoller[] myUnits = new GoeEvaRSHopperConrtoller[4];
	[SerializeField] private float[] startAngle = new float[] {-5f, 55f, 230f, 305f};
	[SerializeField] private Vector3[] unitBasePosArray = new Vector3[] {
		new Vector3(2.23f, -0.586f, 1.533f),
		new Vector3(-0.35f, 0.011f, 2.517f),
		new Vector3(-0.423f, -0.241f, 2.579f),
		new Vector3(-4.04f, 1.875f, 2.334f)
	};
	[SerializeField] private Vector3[] unitAngleArray = new Vector3[] {
		new Vector3(20.443f, 13.646f, 6.863f),
		new Vector3(30.867f, -12.953f, 7.631f),
		new Vector3(-5.345f, 4.522f, -3.010f),
		new Vector3(0f, -20f, 0f)
	};

	public void Init (NorvaLixController2 master)
	{
		// A null master leaves the manager in None, so SetEnable does nothing until a later Init
		// succeeds.
		myState = State.None;
		if (master == null) {
			return;
		}
		masterBC = master;

		// スキルの基準となるノードを抽出
		Transform tRootNode = masterBC.myAvatar.GetNode(rootNodeName);
		// If the node is not found, the previous rootNode is kept, and UpdateRootPosition does
		// nothing while it is null.
		if (tRootNode) {
			rootNode = tRootNode;
		}

		// リードを自機に装着
		for (int i=0; i<myUnits.Length; i++) {
			if (myUnits[i] == null) {
				myUnits[i] = SpawnRSHopper(i);
			}
			myUnits[i].Init(master, startAngle[i]);
		}

		myState = State.StandBy;
	}
	public void UpdateRootPosition ()
	{
		if (rootNode == null) {
			return;
		}
		if (masterBC == null) {
			return;
		}
		Vector3 tRootOffset = rootOffset;
		if (!masterBC.CheckRightDirection()) {
			tRootOffset.z *= -1f;
		}
		// With offset (0, -1.4, -2) and the master facing left, unitRoot sits at the node plus (0,
		// -1.4, 2).
		unitRoot.position = rootNode.position + tRootOffset;
	}
	
	private GoeEvaRSHopperConrtoller SpawnRSHopper (int number)
	{
		if (RSHopperPrefab == null) {
			return null;
		}

		GameObject obj = GameObject.Instantiate(RSHopperPrefab);
		if (obj == null) {
			return null;
		}

		Transform _t = obj.transform;
		// The unit is parented under unitRoot first, so the position and angle set next are local
		// to it.
		_t.parent = unitRoot;
		_t.localScale = Vector3.one;
		_t.localPosition = unitBasePosArray[number];
		_t.localEulerAngles = unitAngleArray[number];
		return obj.GetComponent<GoeEvaRSHopperConrtoller>();
	}

	public void SetEnable (bool enable)
	{
		// Units are only switched after a successful Init; each is reset to its start angle on
		// both enable and disable.
		if (myState == State.None) {
			return;
		}
		for (int i=0; i<myUnits.Length; i++) {
			if (myUnits[i] == null) {
				continue;
			}
			myUnits[i].SetEnable(enable);
			myUnits[i].ResetAngle(startAngle[i]);
		}
		if (enable) {
			myState = State.Active;
		} else {
			myState = State.StandBy;
		}
	}
	public void Pause ()
	{
		for (int i=0; i<myUnits.Length; i++) {
			if (myUnits[i] == null) {
				continue;
			}
			myUnits[i].Pause();
		}
	}
	public void Resume ()
	{
		for (int i=0; i<myUnits.Length; i++) {
			if (myUnits[i] == null) {
				continue;
			}
			myUnits[i].Resume();
		}
	}

	public enum State
	{
		None = 0,		// 未初期化or準備不可
		StandBy,		// 待機中
		Active,			// アクティブ
	};
}
