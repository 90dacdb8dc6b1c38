using UnityEngine;

/// <summary>
/// ベヒモスシールドに関わるデータ
/// </summary>
[System.Serializable]
public class BriterenBehemothShieldData : MonoBehaviour
{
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
		// This is a read-only Inspector value; the default is an empty string.
		get{return m_ShieldSkillName;}
	}

	/// <summary>
	/// シールドを解除するスキル名
	/// </summary>
	public string BreakShieldSkillName
	{
		// This is a read-only Inspector value; the default is an empty string.
		get{return m_BreakShieldSkillName;}
	}
}
