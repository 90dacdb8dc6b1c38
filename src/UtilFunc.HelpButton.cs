using UnityEngine;

public static partial class UtilFunc
{
	/// <summary>
	/// What a help button is made from, and (out_goe_help_button) the button made.
	/// </summary>
	public class HelpButtonParam
	{
		public GameObject help_button_prefab;
		public Transform help_button_parent_trans;
		public int helpid;
		/// <summary>When set, the button's collider joins this group.</summary>
		public GoeUtilCollider goe_util_collider;
		public CallBack.TutorialCallBack tcb;
		public CallBack.TutorialCallBack ccb;
		public GoeHelpButton out_goe_help_button;
	}

	/// <summary>
	/// Makes a help button from the prefab under the parent, showing help helpid and calling tcb
	/// when tapped and ccb when the help closes. Null when there is no prefab to make it from.
	/// </summary>
	public static HelpButtonParam InstantiateHelpButton(HelpButtonParam param)
	{
		if (param.help_button_prefab == null)
		{
			return null;
		}
		GameObject obj = Object.Instantiate(param.help_button_prefab);
		obj.transform.parent = param.help_button_parent_trans;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		GoeHelpButton button = obj.GetComponent<GoeHelpButton>();
		if (button == null)
		{
			return null;
		}
		button.HelpID = param.helpid;
		button.SetTapCallBack(param.tcb);
		button.SetCloseCallBack(param.ccb);
		param.out_goe_help_button = button;
		if (param.goe_util_collider != null && button.bCollider != null)
		{
			BoxCollider[] list = param.goe_util_collider.boxColliderList;
			BoxCollider[] joined = new BoxCollider[list.Length + 1];
			list.CopyTo(joined, 0);
			joined[list.Length] = button.bCollider;
			param.goe_util_collider.boxColliderList = joined;
		}
		return param;
	}
}
