/*
 * Adds random motion to a bullet's randomRotationTarget. Awake sets a random start rotation
 * according to the mode, Update keeps spinning it about world Y in Drop mode, and LateUpdate
 * reapplies an X offset each frame. It can also report a random entry skill level.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GoeClaraDollsExBulletBattleController : GoeExBulletBattleController {
	public enum RandomRotationMode {
		None,
		Drop,
		Attack,
	}

	[Header("偽街の子供達設定")]
	public bool randomEnterSkill = false;
	public RandomRotationMode randomRotationMode = RandomRotationMode.None;
	public Transform randomRotationTarget = null;
	public Vector2 randomRotationSpeedMinMax = new Vector2(0, 0);
	/// <summary>
	/// Set once in Awake to +1 or -1 and used by UpdateRandomRotation.
	/// </summary>
	private float randomRotationDirection = 0f;
	private float randomRotationSpeed = 0f;
	public bool useOffsetX = false;
	public float offsetX = 0f;
	public float attackRotationAngle = 30;

	protected override void Awake() {
		base.Awake();
		this.InitRandomRotation();		
	}
	protected override void Update() {
		base.Update();
		this.UpdateRandomRotation();
	}
	protected override void LateUpdate() {
		base.LateUpdate();
		this.UpdateOffsetX();		
	}
	/// <summary>
	/// In Drop mode, the start yaw is 0 to 180 with direction +1, or -180 to 0 with -1, and speed
	/// falls between the x and y of the Vector2. Attack mode tilts once within
	/// ±attackRotationAngle; 30 gives -30 to 30. Both modes need randomRotationTarget set.
	/// </summary>
	private void InitRandomRotation() {
		// ターゲットに対してドロップする時はY軸でランダムに向きを変える.
		if(this.randomRotationMode == RandomRotationMode.Drop) {
			if(Random.Range(0, 100) < 50) {
				this.randomRotationDirection = 1.0f;
				Quaternion qua = Quaternion.AngleAxis(Random.Range(0.0f, 180.0f), Vector3.up);
				this.randomRotationTarget.localRotation = qua;
			} else {
				this.randomRotationDirection = -1.0f;
				Quaternion qua = Quaternion.AngleAxis(Random.Range(-180.0f, 0.0f), Vector3.up);
				this.randomRotationTarget.localRotation = qua;
			}
			this.randomRotationSpeed = Random.Range(this.randomRotationSpeedMinMax.x, this.randomRotationSpeedMinMax.y);
		} else if(this.randomRotationMode == RandomRotationMode.Attack) {
			// ターゲットに対して攻撃する時はZ軸でランダムに向きを変える.
			this.randomRotationTarget.Rotate(Vector3.forward, Random.Range(-this.attackRotationAngle, this.attackRotationAngle), Space.World);
		}
	}
	private void UpdateRandomRotation() {
		if(this.randomRotationMode == RandomRotationMode.Drop) {
			this.randomRotationTarget.Rotate(Vector3.up * this.randomRotationDirection, this.randomRotationSpeed * Time.deltaTime, Space.World);
		}
	}
	private void UpdateOffsetX() {
		if(this.useOffsetX == true && this.randomRotationTarget) {
			// The local position is reset before the world X shift, so the offset does not
			// accumulate across frames.
			this.randomRotationTarget.localPosition = Vector3.zero;
			Vector3 offset = Vector3.right * this.offsetX;
			this.randomRotationTarget.position += offset;
		}
	}
	protected override int GetOwnerSkillLevel() {
		// With extraEnterSkillName holding 3 names, this returns 1, 2 or 3. Otherwise it falls
		// back to the base level.
		if(this.randomEnterSkill == true) {
			if(this.extraEnterSkillName != null && 0 < this.extraEnterSkillName.Length) {
				return Random.Range(0, this.extraEnterSkillName.Length) + 1;
			}
		}
		return base.GetOwnerSkillLevel();
	}
}
