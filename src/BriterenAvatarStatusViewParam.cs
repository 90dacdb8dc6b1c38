/*
 * Holds per-avatar scale and position offsets for two displays, the strength view and the status
 * view, with no behaviour of its own.
 */
using UnityEngine;

// アバターのステータス表示用パラメーター
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenAvatarStatusViewParam")]
public class BriterenAvatarStatusViewParam : MonoBehaviour {
	public  float strengthViewScale		= 1.0f;
	public  Vector3 strengthViewOffsetPos = Vector3.zero;

	public  float statusViewScale = 1.0f;
	public  Vector3 statusViewOffsetPos = Vector3.zero;
}
