using UnityEngine;

/// <summary>
/// ATフィールドに関わるデータ
/// </summary>
[System.Serializable]
public class BriterenATFieldData : MonoBehaviour
{
	/// <summary>
	/// スキルで出す防御を行う
	/// </summary>
	[SerializeField]
	private bool m_IsShieldSkillMain = false;

	/// <summary>
	/// シールド展開スキル名
	/// </summary>
	[SerializeField]
	private string m_ShieldSkillName = string.Empty;

	/// <summary>
	/// シールドを解除するスキル名
	/// </summary>
	[SerializeField]
	private string m_BreakShieldSkillName = string.Empty;

	/// <summary>
	/// シールド展開スキル名
	/// </summary>
	public string ShieldSkillName
	{
		// When IsShieldSkillMain is set, this skill name is used to deploy the shield.
		get{return m_ShieldSkillName;}
	}

	/// <summary>
	/// シールドを解除するスキル名
	/// </summary>
	public string BreakShieldSkillName
	{
		// This is the skill that removes the shield; an empty string means no name has been
		// configured.
		get{return m_BreakShieldSkillName;}
	}

	/// <summary>
	/// スキルで出す防御を行うかどうか
	/// </summary>
	public bool IsShieldSkillMain
	{
		// This is set in the Inspector and is read-only at runtime.
		get{return m_IsShieldSkillMain;}
	}
}
