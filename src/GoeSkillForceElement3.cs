/*
 * Applies the same single-impulse push as the other force elements, with two additions. A virtual
 * setSkillSpeedLimit hook is called after the controller's limit is reset. useIsKinematic turns a
 * kinematic body dynamic so the impulse can act. The base direction comes from the element's world
 * rotation rather than its local one.
 */
using UnityEngine;
using System;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Physics/GoeSkillForceElement3")]
public class GoeSkillForceElement3 : BriterenSkillBaseElement2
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
    public bool useIsKinematic;             // rigidbody.isKinematic使用

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Vector3 up = transform.TransformDirection(Vector3.up) * 5;
		Gizmos.DrawRay(transform.position, up);
	}

	public override void RunElement()
	{
		if (recoveryFlag)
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

            // Runs before the rigidbody is touched, so a subclass can set its own limit after the
            // reset above.
            setSkillSpeedLimit();
            
			Rigidbody rigidBody = parentSkillManagerScr.GetRigidbody();

            // Without this switch, a kinematic body would skip the whole force block below.
            if(useIsKinematic && rigidBody != null && rigidBody.isKinematic)
                rigidBody.isKinematic = false;

			if (rigidBody && !rigidBody.isKinematic) {
				// 以前の加速度を減速
				rigidBody.velocity *= oldForceMultiply;
				rigidBody.useGravity = useGravity;

				// 加速する向きを算出
				Vector3 dir = Vector3.zero;
				// Uses the world rotation; the parent transform is applied on top unless
				// inWorldSpace is set.
				dir = myTransform.rotation * Vector3.up;

				// ワールド空間でない場合は
				if (!inWorldSpace) {

					// 親の回転に合わせる
					Transform parentTransform = parentSkillManagerScr.myTransform;
					dir = parentTransform.TransformDirection(dir);	// ローカルをワールドに直す
				}

				// 加速する向きにランダム回転を乗算
				Quaternion randomRot = Quaternion.
					AngleAxis(UnityEngine.Random.Range(-rotationRandomAngle, rotationRandomAngle), Vector3.right);

				dir = randomRot * dir;

				// 親の大きさに合わせて倍率を変える
				float parentScale = 1f;
				if (ignoreParentScaling == false && parentSkillManagerScr) {
					// Example: skill scale 3 gives 1 + 2 * 0.3 = 1.6 times forcePower.
					parentScale = 1f + (parentSkillManagerScr.GetSkillScale() - 1f) * 0.3f;
				}

				// 加速
				rigidBody.AddForce(dir * forcePower * parentScale, ForceMode.Impulse);

				// 回転
				if (useAngularPower) {
					if (overrideMaxAngularVelocity > 0.0f)
					{
						rigidBody.maxAngularVelocity = overrideMaxAngularVelocity;
					}
					rigidBody.angularVelocity = angularPower;

				}
			}
		}
	}
	
	/// <summary>
	/// Empty by default; subclasses override it to apply a speed limit.
	/// </summary>
	protected virtual void	setSkillSpeedLimit()
	{
		
	}
}
