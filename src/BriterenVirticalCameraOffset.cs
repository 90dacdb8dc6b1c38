/*
 * While isVirtical is on, pushes the camera back along its forward axis by virticalOffsetZ for
 * culling and rendering, then restores the saved position after rendering.
 */
using UnityEngine;

/// <summary>
/// 描画直前だけカメラを前方方向の逆へずらし、描画後に元の位置へ戻すスクリプト
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Camera/BriterenVirticalCameraOffset")]
public class BriterenVirticalCameraOffset : MonoBehaviour
{
	public bool isVirtical = false;

	Transform myTransform;
	Camera myCamera;

	public float virticalOffsetZ = 10f;
	Vector3 snapPosition = Vector3.zero;

	void Awake() {

		myCamera = GetComponent<Camera>();
		myTransform = transform;

		// OnPreCull and OnPostRender only fire on camera objects, so the component disables itself
		// without one.
		if ( myCamera == null ) {
			//カメラがなければ使わない。
			enabled = false;
			return;
		}
	}

	/// <summary>
	/// モードによってカメラの位置が描画直前だけ移動する
	/// </summary>
	void OnPreCull() {
		snapPosition = myTransform.position;

		if(isVirtical)
		{
			Vector3 target = myTransform.forward * -virticalOffsetZ;
			myTransform.position += target;
		}
	}

	/// <summary>
	/// 描画後にカメラの位置を戻す
	/// </summary>
	void OnPostRender() {
		myTransform.position = snapPosition;
	}

	public void SetVirtical(bool virtical)
	{
		isVirtical = virtical;
	}
}
