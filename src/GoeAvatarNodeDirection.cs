using UnityEngine;

/// <summary>
/// 節の向き: turns this node (head, arm, weapon) toward a target point, at most limitAngle away
/// from its rest rotation. It updates itself each frame unless set to manual update.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/GoeAvatarNodeDirection")]
public class GoeAvatarNodeDirection : MonoBehaviour
{
	// 0以外ならこのIDの指定の時だけ動く.
	public int directionId = 0;
	// 元の向きから回せる角度.
	public float limitAngle = 60f;

	[HideInInspector] public Transform myTransform;

	private Quaternion restRotation;
	private bool hasTarget = false;
	private Vector3 targetPos;
	private bool manualUpdate = false;

	void Awake()
	{
		myTransform = transform;
		restRotation = myTransform.localRotation;
	}

	public void SetTarget(Vector3 pos)
	{
		targetPos = pos;
		hasTarget = true;
	}

	public void ResetTarget()
	{
		hasTarget = false;
		myTransform.localRotation = restRotation;
	}

	public void SetManualUpdate(bool sw)
	{
		manualUpdate = sw;
	}

	void LateUpdate()
	{
		if (!manualUpdate) UpdateDirection();
	}

	public void UpdateDirection()
	{
		if (!hasTarget) return;
		Quaternion rest = myTransform.parent ? myTransform.parent.rotation * restRotation : restRotation;
		Vector3 dir = targetPos - myTransform.position;
		if (dir.sqrMagnitude < 0.000001f) return;
		Quaternion look = Quaternion.LookRotation(dir, rest * Vector3.up);
		myTransform.rotation = Quaternion.RotateTowards(rest, look, limitAngle);
	}
}
