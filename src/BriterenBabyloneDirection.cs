using UnityEngine;

/// <summary>
/// バビロン(剣の雨)の向き: keeps the effect pointed at targetNode.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Particle/BriterenBabyloneDirection")]
public class BriterenBabyloneDirection : MonoBehaviour
{
	public Transform targetNode;

	void LateUpdate()
	{
		if (targetNode == null) return;
		Vector3 dir = targetNode.position - transform.position;
		if (dir.sqrMagnitude > 0.000001f) {
			transform.rotation = Quaternion.LookRotation(dir);
		}
	}
}
