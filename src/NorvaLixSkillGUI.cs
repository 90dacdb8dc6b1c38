/*
 * Starts a skill effect on this object one second after Start, running the asset named by
 * skillname through the required BriterenSkillManager2.
 */
using UnityEngine;

[RequireComponent(typeof(BriterenSkillManager2))]
public class NorvaLixSkillGUI : MonoBehaviour
{
	public string skillname;
	// Use this for initialization
	void Start()
	{
		Invoke("startSkill", 1.0f);
	}

	void startSkill()
	{
		BriterenSkillManager2 smgr = GetComponent<BriterenSkillManager2>();
		if (smgr)
		{
			smgr.ExecMainAssetSkill(skillname);
		}
	}
}
