using UnityEngine;

/// <summary>
/// The battle result's dress bonus popup: when the equipped dress's sub bonus ("sub_pow_type" in
/// mst_princess_datas) is the kind of exp the result pays, that exp is multiplied by its
/// "sub_pow_param" (iRate) and the popup shows it.
/// </summary>
public class NorvaLixResultSubParam : MonoBehaviour
{
	public UILabel RateLabel;

	[HideInInspector]
	public int iRate = 1;

	/// <summary>
	/// Makes the popup when the dress gives the bonus; out_sub_param stays null when it doesn't.
	/// </summary>
	public static NorvaLixResultCreateSubParam InstantiateCreateParam(NorvaLixResultCreateSubParam param)
	{
		if (param == null || param.mySubType == NorvaLix.PrincessDressSubPowType.NONE) return param;

		int dressId = GoeUserStatusManager.Instance.GetPrincessItemId();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
		if (table == null || !table.ContainsId(dressId)) return param;
		if (table.GetIntFromId(dressId, "sub_pow_type") != (int)param.mySubType) return param;

		int rate = table.GetIntFromId(dressId, "sub_pow_param");
		if (rate <= 1 || param.prefab == null) return param;

		GameObject obj = (GameObject)Instantiate(param.prefab);
		obj.transform.parent = param.parent_trans;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		NorvaLixResultSubParam sub = obj.GetComponent<NorvaLixResultSubParam>();
		if (sub != null)
		{
			sub.iRate = rate;
			if (sub.RateLabel != null) sub.RateLabel.text = "x" + rate;
		}
		if (param.Mask != null) param.Mask.SetActive(true);
		param.out_sub_param = sub;
		return param;
	}
}
