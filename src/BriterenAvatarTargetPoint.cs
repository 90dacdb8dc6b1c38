/*
 * Marks a point on an avatar, caching its transform, and reports that point's position and a
 * radius scaled by the object's local z scale.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenAvatarTargetPoint")]
[ExecuteInEditMode]
public class BriterenAvatarTargetPoint : MonoBehaviour {

	[HideInInspector]
	public Transform myTransform;
	public float radius = 1.0f;
	
	void Awake() {
		myTransform = transform;
	}
	
	void Update() {
	}
	
	void editorSetup() {
		myTransform = transform;
	}
	
	void OnDrawGizmos() {
	}
	
	public Vector3 GetPosition() {
		return myTransform.position;
	}
	
	public Transform GetTransform() {
		return myTransform;
	}
	
	////カメラレペンジの取得
	public float GetCameraR() {
		// Only a z scale of at least 1 enlarges the radius: radius 1 with scale 2 gives 2, while
		// scale 0.5 still gives 1.
		float scale = myTransform.localScale.z;
		if(scale >= 1.0f) {
			return radius * scale;
		}else {
			return radius;
		}
	}
}
