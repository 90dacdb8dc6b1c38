using UnityEngine;

/// <summary>
/// The parameter panel of a dress (princess) item in the mix screens: the item's name and level and
/// its sub parameter line, under a root that the owner shows or hides.
/// </summary>
[System.Serializable]
public class GoeMixedCheckItemParam
{
	public Transform root;
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel SubParamLabel;

	/// <summary>
	/// Puts the panel under the given root.
	/// </summary>
	public void Init(Transform _root)
	{
		root = _root;
		Init();
	}

	/// <summary>
	/// Starts empty and hidden.
	/// </summary>
	public void Init()
	{
		if (NameLabel != null) NameLabel.text = string.Empty;
		if (LevelLabel != null) LevelLabel.text = string.Empty;
		if (SubParamLabel != null) SubParamLabel.text = string.Empty;
		SetActive(false);
	}

	public void SetActive(bool sw)
	{
		if (root != null) root.gameObject.SetActive(sw);
	}

	public void SetDressParamater(GoeMixedSetDressParam param)
	{
		if (param == null) return;

		if (NameLabel != null)
		{
			NameLabel.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", param.id, "text"));
		}
		if (LevelLabel != null) LevelLabel.text = (param.lv > 0) ? "+" + param.lv : string.Empty;
		if (SubParamLabel != null && param.sub_param_text_update)
		{
			SubParamLabel.text = GoeDataTableManager.Instance.GetText(param.sub_param_text_update_textid);
		}
	}
}
