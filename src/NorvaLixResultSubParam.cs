using UnityEngine;

/// <summary>
/// 生成の引数と結果: what a result icon controller asks NorvaLixResultSubParam to show.
/// </summary>
public class NorvaLixResultCreateSubParam
{
	public NorvaLix.PrincessDressSubPowType mySubType;
	public GameObject Mask;
	public GameObject prefab;
	public Transform parent_trans;
	// 生成されたサブパラメータ(効果が無ければnull).
	public NorvaLixResultSubParam out_sub_param;
}

/// <summary>
/// サブパラメータ: the "×N" that a princess dress's sub power puts on one experience type in the
/// result (the player's and the friend's princess together). It pops up over the icon and the
/// icon controller multiplies what it counts by iRate.
/// </summary>
public class NorvaLixResultSubParam : MonoBehaviour
{
	public UILabel rateLabel;
	public int iRate = 1;

	/// <summary>
	/// 効果があればprefabを作ってout_sub_paramに入れる.
	/// </summary>
	public static NorvaLixResultCreateSubParam InstantiateCreateParam(NorvaLixResultCreateSubParam param)
	{
		param.out_sub_param = null;
		if (param.mySubType == NorvaLix.PrincessDressSubPowType.NONE || param.prefab == null) {
			return param;
		}
		NorvaLixData2 data = GoeDynamicStatusManager.Instance.BattleData;
		GoePrincessEquipItem.SubEffectType sub = (GoePrincessEquipItem.SubEffectType)(int)param.mySubType;
		int rate = data.PlayerPrincessBuff.getSubValue(sub) + data.FriendPrincessBuff.getSubValue(sub);
		if (rate <= 1) {
			return param;
		}
		GameObject go = Instantiate(param.prefab);
		go.transform.parent = param.parent_trans;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		NorvaLixResultSubParam sp = go.GetComponent<NorvaLixResultSubParam>();
		if (sp == null) sp = go.AddComponent<NorvaLixResultSubParam>();
		sp.iRate = rate;
		if (sp.rateLabel) sp.rateLabel.text = "x" + rate;
		if (param.Mask) param.Mask.SetActive(true);
		param.out_sub_param = sp;
		return param;
	}
}
