/*
 * Describes a weak point on an avatar by point type, damaged part and attack power rate. Awake is
 * empty, so the cached transform and collider are filled only by editorSetup.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenAvatarWeakPoint")]
public class BriterenAvatarWeakPoint : MonoBehaviour {
	public		NorvaLix.PointType	pointType;
	public		NorvaLix.PartsType	damagePartsTarget;
	
	[HideInInspector]
	public 		Transform	myTransform;
	[HideInInspector]
	public 		Collider		myCollider;
	
	public float atkPowerRate = 1.0f;
	
	void Awake() {
	}
	
	void Update(){
	}
	
	void editorSetup() {
		myTransform = transform;
		myCollider = GetComponent<Collider>();
		if(myCollider) {
			// Only objects that have a collider are moved to layer 26; otherwise the layer is left
			// unchanged.
			gameObject.layer = 26;
		}
	}
	
	public Vector3 GetPosition() {
		return myTransform.position;
	}
	
	public Transform GetTransform() {
		return myTransform;
	}
	
	public Collider GetCollider() {
		return myCollider;
	}
	
}
