/*
 * Shows the chosen supporter of the search, read from GoeEmployeeSearch's settings, the inventory
 * and the supporter tables. The clear and update methods take the widgets as arguments, so one
 * instance can fill another set of labels. SetSupporterInfo applies them to its own labels and
 * keeps its icon in Icon.
 */
using UnityEngine;

/// <summary>
/// The supporter sent on the search: icon, name, attack, HP, type, level and skill, on the main
/// view and on the select list's info.
/// </summary>
public class GoeSearchSupporterInfo : MonoBehaviour
{
	public GameObject IconRoot;
	public UISprite NonIcon;
	public UILabel SupporterName;
	public UILabel AtkLabel;
	public UILabel HPLabel;
	public UILabel TypeLabel;
	public UILabel LevelLabel;
	public UILabel SkillName;
	public GoeEmployeeSearch EmployeeSearch;

	private GameObject Icon = null;

	/// <summary>
	/// サポーター情報の設定
	/// </summary>
	public void SetSupporterInfo()
	{
		if (EmployeeSearch.GetSSD().SupporterID <= 0)
		{
			// Clearing does not touch the icon, so the icon is returned to the pool here first.
			RecycleItemIcon();
			ClearSuporterInfo(NonIcon, SupporterName, AtkLabel, HPLabel, TypeLabel, LevelLabel, SkillName);
		}
		else
		{
			Icon = UpdateSupporterInfo(NonIcon, SupporterName, AtkLabel, HPLabel, TypeLabel, LevelLabel, SkillName, Icon, IconRoot);
		}
	}

	/// <summary>
	/// サポーター情報のクリア
	/// </summary>
	public void ClearSuporterInfo(UISprite _NonIcon, UILabel _Name, UILabel _Atk, UILabel _HP, UILabel _Type, UILabel _Level, UILabel _Skill)
	{
		// Text 4000052 goes in the name label, the other labels are emptied, and the placeholder
		// sprite is shown.
		string nothingStr = GoeDataTableManager.Instance.GetText(4000052);
		if (_NonIcon != null) _NonIcon.enabled = true;
		_Name.text = nothingStr;
		_Atk.text = string.Empty;
		_HP.text = string.Empty;
		_Type.text = string.Empty;
		_Level.text = string.Empty;
		_Skill.text = string.Empty;
	}

	/// <summary>
	/// Fills the labels from the chosen supporter; returns its icon (made under _IconRoot when none).
	/// </summary>
	public GameObject UpdateSupporterInfo(UISprite _NonIcon, UILabel _Name, UILabel _Atk, UILabel _HP, UILabel _Type, UILabel _Level, UILabel _Skill, GameObject _Icon, GameObject _IconRoot)
	{
		int id = EmployeeSearch.GetSSD().SupporterID;
		if (id <= 0) return _Icon;

		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(id);
		// A supporter missing from the inventory is shown at level 0.
		int level = (info != null) ? info.itemLevel : 0;
		GoeTableData supporterTable = GoeDataTableManager.Instance.GetTableData("supporter_data");
		// The stats row depends on both the item id and the level, so the same supporter shows
		// different atk and hp values as it levels.
		int dataId = GoeDataTableManager.Instance.GetSupporterDataID(id, level);

		_Name.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", id, "text"));
		_Level.text = level.ToString();
		_Atk.text = supporterTable.GetIntFromId(dataId, "atk").ToString();
		_HP.text = supporterTable.GetIntFromId(dataId, "hp").ToString();
		_Type.text = GoeDataTableManager.Instance.GetText(supporterTable.GetIntFromId(dataId, "type_text"));
		_Skill.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(id, level);

		// The icon given in is passed on, and whatever comes back is returned for the caller to
		// keep.
		_Icon = EmployeeSearch.SetItemIcon(id, _Icon, _IconRoot);
		if (_NonIcon != null) _NonIcon.enabled = false;
		return _Icon;
	}

	public void RecycleItemIcon()
	{
		if (Icon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(Icon);
			Icon = null;
		}
	}
}
