/*
 * Makes the target hang from this transform under gravity. Each frame its world position is
 * integrated and then limited to the allowed local axes, to a cone around limitAngleLocalAxis and
 * to its rest distance, before being written back to the target. Start records the rest offset and
 * disables the component when there is no target or the offset is nearly zero.
 */
using UnityEngine;

public class GoeAvatarJoint : MonoBehaviour {

  public Transform target;
  public float gravity = -9.8f;
  //動きを許可する方向
  public Vector3 moveLocalAxis = Vector3.one;
  //角度制限を行う基準方向
  public Vector3 limitAngleLocalAxis = Vector3.down;
  //角度制限(度)
  public float limitAngle = 60.0f;


  private Vector3 originalLocalPos;
  private float originalLocalLength;
  private Vector3 position;
  private Vector3 oldPosition;
  private Vector3 velocity;
  private Transform myTransform;

  void Start() {
    if (target == null) {
      enabled = false;
      return;
    }

    originalLocalPos = target.localPosition;
    originalLocalLength = originalLocalPos.magnitude;
    if (originalLocalLength < 0.001f) {
      enabled = false;
      return;
    }

    position = target.position;
    oldPosition = position;
    velocity = Vector3.zero;

    myTransform = transform;

  }

  void Update() {
    UpdateVerlet(Time.deltaTime);
    UpdateTransform();
  }

  void UpdateTransform() {
    target.position = position;
  }

  void UpdateVerlet(float dtime) {
    Vector3 force = Vector3.zero;

    // Gravity is added to velocity scaled by frame time, so before the constraints only the y
    // component changes.
    force.y += gravity * dtime;

    velocity += force;

    position = oldPosition + velocity * dtime;

    // Length runs last, so the point ends at the scaled rest distance even after axis masking or
    // cone clamping shortened it.
    ConstreintAxis();
    ConstreintAngle();
    ConstreintLength();

    // Velocity is worked out from the clamped movement, so any motion the constraints removed is
    // dropped. A dtime of 0 keeps the previous velocity.
    if (dtime > 0.0f) {
      velocity = (position - oldPosition) / dtime;
    }

    oldPosition = position;
  }

  void ConstreintLength() {
    Vector3 ownerPos = myTransform.position;
    Vector3 dir = position - ownerPos;
    // Only the x component of lossyScale is used: rest length 0.5 with scale x 2 holds the point 1
    // unit away.
    float length = originalLocalLength * myTransform.lossyScale.x;

    position = ownerPos + dir.normalized * length;
  }

  Vector3 AxisForce(Vector3 force) {

    Vector3 localForce = myTransform.InverseTransformPoint(force);
    localForce = Vector3.Scale(localForce, moveLocalAxis);

    return force;

  }

  void ConstreintAxis() {
    Vector3 localPos = myTransform.InverseTransformPoint(position);
    // A zero component in moveLocalAxis flattens that local axis; the default of all ones leaves
    // the point unchanged.
    localPos = Vector3.Scale(localPos, moveLocalAxis);
    position = myTransform.TransformPoint(localPos);
  }

  void ConstreintAngle() {

    const float MAX_ANGLE = 179.0f;

    // A limit of 179 degrees or more turns the cone clamp off.
    if (limitAngle < MAX_ANGLE) {
      Vector3 localPos = myTransform.InverseTransformPoint(position);

      float angle = Vector3.Angle(limitAngleLocalAxis, localPos);
      if (angle > limitAngle) {
        float length = localPos.magnitude;
        // With limit 60 and angle 90, t is about 0.667, so the slerp turns the point 60 degrees
        // from the axis, which puts it on the cone edge while its length stays the same.
        float t = limitAngle / angle;
        localPos = Vector3.Slerp(limitAngleLocalAxis * length, localPos, t);
        position = myTransform.TransformPoint(localPos);
      }
    }
  }

}
