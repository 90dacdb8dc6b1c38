/*
 * Gives the owner's rigidbody a single impulse when the element runs. It first ends any hit stop
 * and releases the battle controller's node and speed limit. Then, for a non-kinematic body, it
 * scales existing velocity, sets gravity and pushes along the element's up axis carried into world
 * space, randomly tilted and scaled by skill size. It can optionally replace angular velocity.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Physics/GoeSkillForceElement2")]
public class GoeSkillForceElement2 : BriterenSkillBaseElement2
{
	public float forcePower = 1f;
	public float oldForceMultiply;			// 既存slip速度に乗算する率
	public bool useGravity = true;
	public bool useAngularPower;
	public float overrideMaxAngularVelocity;
	public Vector3 angularPower;
	public bool inWorldSpace;				// 弾の方向に依らず絶対空間上で加速する
	public float rotationRandomAngle;		// 加速方向に回転を掛ける
	public bool ignoreParentScaling;		// 親の大きさを無視する(スキルの大きさ変数を参照しない)

	private void OnDrawGizmosSelected()
	{
		// Shows the element's up axis, which is the base of the push direction.
		Gizmos.color = Color.red;
		Vector3 up = transform.TransformDirection(Vector3.up) * 5;
		Gizmos.DrawRay(transform.position, up);
	}
	
	public override void RunElement()
	{
		if(recoveryFlag)
			return;
		
		if (parentSkillManagerScr) {

			// 一時停止解除
			if (parentSkillManagerScr.IsHitStop())
				parentSkillManagerScr.EndHitStop();

			NorvaLixController2 controller = parentSkillManagerScr.GetBattleController();
			if(controller != null) {
				// プレイヤー切り離し(魔王用)
				controller.DetachNode();

				// 速度不正検査制限の解除
				controller.ResetInvalidSkillSpeedLimit();
			}

			Rigidbody rigidBody = parentSkillManagerScr.GetRigidbody();
			if (rigidBody && !rigidBody.isKinematic) {

				// 以前の加速度を減速
				rigidBody.velocity *= oldForceMultiply;
				rigidBody.useGravity = useGravity;

				// 加速する向きを算出
				Vector3 dir = Vector3.zero;
				// localRotation is the element's rotation relative to its parent; unless
				// inWorldSpace, the result is then carried through the parent skill manager's
				// transform.
				dir = myTransform.localRotation * Vector3.up;

				// ワールド空間でない場合は
				if (!inWorldSpace) {

					// 親の回転に合わせる
					Transform parentTransform = parentSkillManagerScr.myTransform;
					dir = parentTransform.TransformDirection(dir);	// ローカルをワールドに直す
				}

				// 加速する向きにランダム回転を乗算
				Quaternion randomRot = Quaternion.
					AngleAxis(Random.Range(-rotationRandomAngle, rotationRandomAngle), Vector3.right);

				dir = randomRot * dir;

				// 親の大きさに合わせて倍率を変える
				float parentScale = 1f;
				if (ignoreParentScaling == false && parentSkillManagerScr) {
					// Skill scale counts at 30 percent: scale 2 gives 1.3, and scale 0.5 gives
					// 0.85.
					parentScale = 1f + (parentSkillManagerScr.GetSkillScale() - 1f) * 0.3f;
				}

				// 加速
				rigidBody.AddForce(dir * forcePower * parentScale, ForceMode.Impulse);

				// 回転
				if (useAngularPower) {
					// Zero or below keeps the body's current angular velocity cap.
					if (overrideMaxAngularVelocity > 0.0f)
					{
						rigidBody.maxAngularVelocity = overrideMaxAngularVelocity;
					}
					// Replaces the existing spin rather than adding to it.
					rigidBody.angularVelocity = angularPower;

				}
			}
		}
    }
}
