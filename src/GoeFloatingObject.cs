/*
 * Makes a rigidbody float on a water surface at waterLevel. Only vertical movement is allowed, a
 * buoyancy force is applied each physics step, and when waterLevel itself changes, the body and
 * any non-kinematic bodies touching it are shifted along with the water. Contacts are counted per
 * rigidbody through collision enter and exit so those riders can be moved. FixedWaterLevel pins
 * the body kinematically for one second and pauses processing while a resume process runs.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 *	水面移動オブジェクト
 */
[AddComponentMenu("ZenviTia/Kerihime2/Stage/GoeFloatingObject")]
public class GoeFloatingObject : MonoBehaviour
{
	public float waterLevel;
	public float floatHeight = 0.5f;
	public float centerOffset = 0;
	public float bounceDamp = 0.2f;
	float oldWaterLevel;
	public bool limitStartY; // True:高さ固定
	float startPositionY;
	float fixTime = 0;
	Dictionary<Rigidbody,int> r2hit = new Dictionary<Rigidbody, int>();
	Rigidbody myRigidbody;
	Transform myTransform;
	bool nowRecovery = false;

	void Awake()
	{
		this.myRigidbody = this.GetComponent<Rigidbody>();
		this.myTransform = this.transform;
		// Without a rigidbody the component disables itself, so FixedUpdate never runs.
		if (this.myRigidbody == null) {
			this.enabled = false;
			return;
		}
		//Rigidbody回転方向・水平移動不活性化
		this.myRigidbody.constraints = RigidbodyConstraints.FreezePositionX|RigidbodyConstraints.FreezePositionZ|RigidbodyConstraints.FreezeRotationX|RigidbodyConstraints.FreezeRotationY|RigidbodyConstraints.FreezeRotationZ;
		this.oldWaterLevel = this.waterLevel;
		this.startPositionY = this.myTransform.position.y;
	}

	void Start()
	{
	}
	
	void FixedUpdate()
	{
		// 復帰演出中は処理しない
		if (this.nowRecovery) {
			// Recovery ends once no resume process is active; if no resume instance exists, the
			// flag stays set but processing continues.
			if (NorvaLixResume.Instance != null) {
				if (!NorvaLixResume.Instance.IsResumeProcess()) {
					this.nowRecovery = false;
				} else {
					return;
				}
			}
		}

		// A floatHeight of zero or less, or a fixTime still in the future, keeps the body
		// kinematic and pinned to the water surface instead.
		if (this.floatHeight > 0 && this.fixTime <= Time.time) {
			if (this.myRigidbody.isKinematic) {
				this.myRigidbody.isKinematic = false;
				this.oldWaterLevel = this.waterLevel;
			}
			Vector3 actionpoint = this.myTransform.position + new Vector3(0, this.centerOffset, 0);
			// 水面移動処理
			if (this.oldWaterLevel != this.waterLevel) {
				// 水位調整
				float xadd = (this.waterLevel - this.oldWaterLevel);
				Vector3 trans = Vector3.zero; 
				var isMove = false;
				// Example: water rising from 0 to 1 gives a shift of 0.9, applied only while the
				// action point is below the water. Falling water pulls the body down only while it
				// is above the water and, with limitStartY, above its starting height.
				xadd *= 0.9f; // 水位追尾量
				if (xadd > 0) {
					if (actionpoint.y < this.waterLevel) {
						trans = new Vector3 (0, xadd, 0);
						isMove = true;
					}
				} else if (xadd < 0) {
					if (actionpoint.y > this.waterLevel) {
						if (!this.limitStartY || 
							(this.limitStartY && actionpoint.y > (this.startPositionY+this.centerOffset))) {
							trans = new Vector3 (0, xadd, 0);
							isMove = true;
						}
					}
				}
				if (isMove) {
					this.myTransform.position = this.myTransform.position + trans;
					this.moveAttachObject(trans);
				}
				this.oldWaterLevel = this.waterLevel;
			}
			//浮力計算
			var forceFactor = 1f - (actionpoint.y-this.waterLevel) / this.floatHeight;
			// Example: floatHeight 0.5 with the action point 0.25 below water gives 1 + 0.5 = 1.5,
			// and mass 2 makes it 3. At floatHeight or more above the water the factor is zero or
			// less and no force is added.
			forceFactor *= myRigidbody.mass;

			//浮力適用
			if (forceFactor > 0){
				float dampFactor = this.bounceDamp * myRigidbody.mass;
				// Subtracting upward velocity times bounceDamp times mass damps the bounce.
				Vector3 uplift = -Physics.gravity * (forceFactor - myRigidbody.velocity.y * dampFactor);
				// With limitStartY, a downward uplift is applied only while the body is above its
				// starting height.
				if (!this.limitStartY || 
				    (this.limitStartY && (uplift.y > 0 || (uplift.y < 0 && actionpoint.y > (this.startPositionY+this.centerOffset))))) {
					myRigidbody.AddForceAtPosition(uplift, actionpoint);
				}
			}
		} else {
			// 水面に固定
			Vector3 foo = this.myTransform.position;
			foo.y = this.waterLevel-this.centerOffset;
			this.myTransform.position = foo;
			this.oldWaterLevel = this.waterLevel;
			if (!this.myRigidbody.isKinematic) {
				this.myRigidbody.isKinematic = true;
			}
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.rigidbody) {
			var rgd = collision.rigidbody;
			// Counts contact starts per body because one body can enter several times before
			// exiting; the entry is removed when its count reaches zero.
			if (this.r2hit.ContainsKey(rgd)) {
				this.r2hit[rgd] = this.r2hit[rgd] + 1;
			} else {
				this.r2hit[rgd] = 1;
			}
		}
	}
	
	void OnCollisionExit(Collision collision) {
		if (collision.rigidbody) {
			var rgd = collision.rigidbody;
			if (this.r2hit.ContainsKey(rgd)) {
				var cnt = this.r2hit[rgd];
				cnt--;
				if (cnt > 0) {
					this.r2hit[rgd] = cnt;
				} else {
					this.r2hit.Remove(rgd);
				}
			}
		}
	}

	public void FixedWaterLevel(float fixy)
	{
		var foo = this.myTransform.position;
		foo.y = fixy;
		this.myTransform.position = foo;
		this.oldWaterLevel = this.waterLevel;
		// Velocity is cleared before switching to kinematic. Syncing oldWaterLevel stops the next
		// step from treating a pending level difference as water movement.
		if (!myRigidbody.isKinematic) {
			myRigidbody.velocity = Vector3.zero;
		}
		myRigidbody.isKinematic = true;
		this.fixTime = Time.time + 1f;
		this.nowRecovery = true;
	}

	void moveAttachObject(Vector3 mov)
	{
		foreach(var rgb in r2hit.Keys) {
			// Destroyed bodies fail Unity's bool check and are skipped, and kinematic ones are not
			// moved.
			if (rgb) {
				if (!rgb.isKinematic) {
					var tf = rgb.transform;
					tf.position = tf.position + mov;
				}
			}
		}
	}

}
