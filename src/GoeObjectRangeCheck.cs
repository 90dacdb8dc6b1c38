using UnityEngine;

/// <summary>
/// 表示範囲チェックの対象: an item of a list whose GoeObjectRangeCheckController shows it only
/// while it lies inside the clip range. isCheck false keeps it out of the check.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/GUI/GoeObjectRangeCheck")]
public class GoeObjectRangeCheck : MonoBehaviour
{
	public bool isCheck = true;
}
