/*
 * Counter-rotates the child transforms against their parent's local rotation whenever the parent's
 * local X angle changes. The check runs once per LateUpdate.
 */
using UnityEngine;

public class BriterenBulletRotationPerservation : MonoBehaviour {

	public Transform ParentTransform; // 親オブジェクトの変更イベントを取得
	public Transform[] ChildTransform; // 子オブジェクト（錐オブジェクトなど）

	private float StartX;


	void LateUpdate() {

		if (ParentTransform != null) {
			// StartX starts at 0, so a parent whose X is already 0 causes no update until that
			// angle changes.
			if (StartX != ParentTransform.localRotation.eulerAngles.x) { // X軸の変更イベントを検出

				StartX = ParentTransform.localRotation.eulerAngles.x;
				float itemY = ParentTransform.localRotation.eulerAngles.y;
				float itemZ = ParentTransform.localRotation.eulerAngles.z;

				// Parent angles (30, 40, 10) give children (330, 320, 350). Parent angles (30, 40,
				// 0) give (330, 0, 0), because Y and Z are only mirrored when Z is non-zero.
				float fixX = 360f - StartX; //逆
				float fixY = 0;
				float fixZ = 0;
				if (itemZ != 0) {
					if (itemY != 0) {
						fixY = 360f - itemY;
					}
					fixZ = 360f - itemZ;
				}

				// 子オブジェクトのX軸だけを逆に回転
				for (int i = 0; i < ChildTransform.Length; i++) {
					if (ChildTransform[i] != null) {
						Quaternion localRotate = ChildTransform[i].localRotation;
						localRotate.eulerAngles = new Vector3(fixX, fixY, fixZ);
						ChildTransform[i].localRotation = localRotate;
					}
				}
			}
		}
	}
}
