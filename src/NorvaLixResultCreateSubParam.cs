using UnityEngine;

/// <summary>
/// What the battle result's dress bonus popup is made from (the kind of exp the result pays, the
/// mask, the popup prefab and its parent), and the popup made (out_sub_param).
/// </summary>
public class NorvaLixResultCreateSubParam
{
	public NorvaLix.PrincessDressSubPowType mySubType = NorvaLix.PrincessDressSubPowType.NONE;
	public GameObject Mask = null;
	public GameObject prefab = null;
	public Transform parent_trans = null;
	public NorvaLixResultSubParam out_sub_param = null;
}
