using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 表示範囲チェック: shows the GoeObjectRangeCheck children of this list that lie inside
/// clipRange (x, y centre and width, height, in this object's space) and hides the others, each
/// frame while onCheck is set.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/GUI/GoeObjectRangeCheckController")]
public class GoeObjectRangeCheckController : MonoBehaviour
{
	public Vector4 clipRange;
	public bool onCheck = true;

	private List<GoeObjectRangeCheck> children = new List<GoeObjectRangeCheck>();
	private Matrix4x4 worldToLocal = Matrix4x4.identity;

	void Awake()
	{
		UpdateTransformMatrix();
	}

	// 親の位置が変わった時に呼ぶ.
	public void UpdateTransformMatrix()
	{
		worldToLocal = transform.worldToLocalMatrix;
	}

	public void ClearChild()
	{
		children.Clear();
	}

	// 子を集め直して判定する.
	public void CheckChildObject()
	{
		children.Clear();
		children.AddRange(GetComponentsInChildren<GoeObjectRangeCheck>(true));
		check();
	}

	void LateUpdate()
	{
		if (onCheck) check();
	}

	private void check()
	{
		float hw = clipRange.z * 0.5f;
		float hh = clipRange.w * 0.5f;
		foreach (GoeObjectRangeCheck c in children) {
			if (c == null || !c.isCheck) continue;
			Vector3 p = worldToLocal.MultiplyPoint3x4(c.transform.position);
			bool inside = Mathf.Abs(p.x - clipRange.x) <= hw && Mathf.Abs(p.y - clipRange.y) <= hh;
			if (c.gameObject.activeSelf != inside) {
				c.gameObject.SetActive(inside);
			}
		}
	}
}
