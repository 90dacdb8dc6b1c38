using UnityEngine;
using System.Collections;

/// <summary>
/// 武器(通常装備): hangs on the body node linkNodeName and carries the skills that the weapon
/// gives its holder.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenAvatarNormalEquip")]
public class BriterenAvatarNormalEquip : BriterenAssetBundleCollection
{
	[System.Serializable]
	public class ExSkillNames {
		public string[] skillNames;
	}

	// 付ける節.
	public string linkNodeName;
	public string[] tapSkillNames;
	public string[] normalSkillNames;
	public string[] leftNormalSkillNames;
	public ExSkillNames[] exSkills;
	// 対空武器.
	public bool antiAirWeapon = false;

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		if (tapSkillNames != null) abnames.AddRange(tapSkillNames);
		if (normalSkillNames != null) abnames.AddRange(normalSkillNames);
		if (leftNormalSkillNames != null) abnames.AddRange(leftNormalSkillNames);
		if (exSkills != null) {
			foreach (ExSkillNames ex in exSkills) {
				if (ex != null && ex.skillNames != null) abnames.AddRange(ex.skillNames);
			}
		}
	}
}
