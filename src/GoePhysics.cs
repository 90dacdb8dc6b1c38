using UnityEngine;

/// <summary>
/// 物理判定の補助. The battle field lies on the YZ plane (x is depth), so the *YZ tests measure
/// distances with x left out.
/// </summary>
public static class GoePhysics
{
	/// <summary>
	/// Raycast that passes through trigger colliders.
	/// </summary>
	public static bool RaycastNoTrigger(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
	{
		return Physics.Raycast(origin, direction, out hitInfo, distance, layerMask, QueryTriggerInteraction.Ignore);
	}

	public static bool RaycastNoTrigger(Vector3 origin, Vector3 direction, out Vector3 hitPoint, out Vector3 hitNormal, float distance, int layerMask)
	{
		RaycastHit hitInfo;
		bool hit = RaycastNoTrigger(origin, direction, out hitInfo, distance, layerMask);
		hitPoint = hit ? hitInfo.point : Vector3.zero;
		hitNormal = hit ? hitInfo.normal : Vector3.up;
		return hit;
	}

	/// <summary>
	/// Keeps the YZ direction of vec inside the narrower turn about the X axis between the
	/// directions limitA and limitB; a direction outside is set to the nearer limit. The length
	/// stays.
	/// </summary>
	public static Vector3 AdustVectorAxisX(Vector3 vec, Vector3 limitA, Vector3 limitB)
	{
		float a = AngleX(limitA);
		float b = AngleX(limitB);
		float v = AngleX(vec);
		float span = Mathf.DeltaAngle(a, b);
		float turn = Mathf.DeltaAngle(a, v);
		if (span >= 0f ? (turn >= 0f && turn <= span) : (turn <= 0f && turn >= span))
		{
			return vec;
		}
		float limit = (Mathf.Abs(Mathf.DeltaAngle(v, a)) <= Mathf.Abs(Mathf.DeltaAngle(v, b))) ? a : b;
		float length = new Vector2(vec.y, vec.z).magnitude;
		return new Vector3(0f, Mathf.Sin(limit * Mathf.Deg2Rad) * length, Mathf.Cos(limit * Mathf.Deg2Rad) * length);
	}

	/// <summary>Angle about the X axis, 0 along +Z, 90 along +Y.</summary>
	private static float AngleX(Vector3 vec)
	{
		return Mathf.Atan2(vec.y, vec.z) * Mathf.Rad2Deg;
	}

	private static float DistanceYZ(Vector3 a, Vector3 b)
	{
		return new Vector2(a.y - b.y, a.z - b.z).magnitude;
	}

	/// <summary>
	/// A sphere at center (in the transform's space, unscaled) against a sphere in world space.
	/// </summary>
	public static bool TestSphereSphereYZ(Transform trans, Vector3 center, float radius, Vector3 targetPos, float targetRadius)
	{
		Vector3 worldCenter = trans.position + trans.rotation * center;
		return DistanceYZ(worldCenter, targetPos) <= radius + targetRadius;
	}

	/// <summary>
	/// A box of the given size at center (in the transform's space, unscaled) against a sphere in
	/// world space.
	/// </summary>
	public static bool TestBoxSphereYZ(Transform trans, Vector3 center, Vector3 size, Vector3 targetPos, float targetRadius)
	{
		Vector3 local = Quaternion.Inverse(trans.rotation) * (targetPos - trans.position) - center;
		Vector3 half = size * 0.5f;
		Vector3 nearest = new Vector3(local.x, Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
		return DistanceYZ(local, nearest) <= targetRadius;
	}

	/// <summary>
	/// A ray from origin along direction against a sphere.
	/// </summary>
	public static bool TestRaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius)
	{
		Vector3 dir = direction.normalized;
		float t = Mathf.Max(0f, Vector3.Dot(center - origin, dir));
		return (origin + dir * t - center).sqrMagnitude <= radius * radius;
	}

	/// <summary>
	/// The segment from start to end against a sphere.
	/// </summary>
	public static bool TestLineSphere(Vector3 start, Vector3 end, Vector3 center, float radius)
	{
		Vector3 line = end - start;
		float lengthSq = line.sqrMagnitude;
		float t = (lengthSq > 0f) ? Mathf.Clamp01(Vector3.Dot(center - start, line) / lengthSq) : 0f;
		return (start + line * t - center).sqrMagnitude <= radius * radius;
	}

	/// <summary>
	/// Turns the transform so that its forward and up lie on the YZ plane.
	/// </summary>
	public static void ProjectionYZ(Transform trans)
	{
		Vector3 forward = trans.forward;
		Vector3 up = trans.up;
		forward.x = 0f;
		up.x = 0f;
		if (forward.sqrMagnitude > 0f && up.sqrMagnitude > 0f)
		{
			trans.rotation = Quaternion.LookRotation(forward, up);
		}
	}
}
