/*
 * Each LateUpdate this resets the local position, then scales the object's world x away from
 * judgeWorldX, adds offsetX and clamps the result to the two limits.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenXProjection")]
public class BriterenXProjection : MonoBehaviour {
	
	public  float judgeWorldX		= 0.0f;
	public  float offsetX 			= 0.0f;
	
	private Transform myTransform 	= null;
	private Vector3 originLocalPosition;
	
	public	float plusScaleX		= 1.0f;
	public	float minusScaleX		= 1.0f;
	
	public	float plusLimitX		= 100.0f;
	public	float minusLimitX		= -100.0f;
	
	
	void Awake() {
		myTransform = transform;
		originLocalPosition = myTransform.localPosition;
	}
	
	//  補正したい主体が移動を終えた後に動かしたい場合は、LateUpdate内で処理する
	void LateUpdate() {
		//座標を初期化
		myTransform.localPosition = originLocalPosition;

		//左右補正
		Vector3 pos = myTransform.position;
		float offset = pos.x - judgeWorldX;
		// minusScaleX applies left of judgeWorldX and plusScaleX applies right of it: x 3, judge
		// 1, plusScaleX 2 and offsetX 0.5 give 2×2 + 1 + 0.5 = 5.5.
		offset *= (offset < 0.0f) ? minusScaleX : plusScaleX;
		offset += judgeWorldX;
		offset += offsetX;
		
		offset = Mathf.Clamp(offset, minusLimitX, plusLimitX);
		
		pos.x = offset;
		myTransform.position = pos;
	}
}
