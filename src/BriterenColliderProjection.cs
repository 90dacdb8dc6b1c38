/*
 * Each LateUpdate this puts the object back at its starting local position and then pins its world
 * x to offsetX, so its x stays fixed however it moved that frame.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenColliderProjection")]
public class BriterenColliderProjection : MonoBehaviour {
	
	public  float offsetX = 0.0f;
	private Transform myTransform = null;
	private Vector3 originPosition;
	
	void Awake() {
		myTransform = transform;
		originPosition = myTransform.localPosition;
	}
	
	void LateUpdate() {
		//座標を初期化
		myTransform.localPosition = originPosition;

		//左右補正
		Vector3 pos = myTransform.position;
		pos.x = offsetX;
		myTransform.position = pos;
	}
}
