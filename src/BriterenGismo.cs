/*
 * Each method sets Gizmos.matrix to the transform's local-to-world matrix, so center and sizes are
 * in local space, and resets it to identity so later gizmo drawing is unaffected.
 */
using UnityEngine;

/// <summary>
/// シーンビュー用の補助線(Gizmos).
/// </summary>
public static class BriterenGismo
{
	public static void DrawWireSphere(Transform trans, Vector3 center, float radius)
	{
		Gizmos.matrix = trans.localToWorldMatrix;
		Gizmos.DrawWireSphere(center, radius);
		Gizmos.matrix = Matrix4x4.identity;
	}

	public static void DrawWireBox(Transform trans, Vector3 center, Vector3 size)
	{
		Gizmos.matrix = trans.localToWorldMatrix;
		Gizmos.DrawWireCube(center, size);
		Gizmos.matrix = Matrix4x4.identity;
	}

	// 筒(長さlength、半径radius、z向き)と両端の球.
	public static void DrawWireCapsule(Transform trans, Vector3 center, float length, float radius)
	{
		Gizmos.matrix = trans.localToWorldMatrix;
		// With length 2 and radius 0.5, the spheres sit at center ±(0,0,1) and the box is 1×1×2.
		Vector3 half = Vector3.forward * (length * 0.5f);
		Gizmos.DrawWireSphere(center + half, radius);
		Gizmos.DrawWireSphere(center - half, radius);
		Gizmos.DrawWireCube(center, new Vector3(radius * 2f, radius * 2f, length));
		Gizmos.matrix = Matrix4x4.identity;
	}
}
