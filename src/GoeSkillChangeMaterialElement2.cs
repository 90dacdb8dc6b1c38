/*
 * Swaps the skill manager's material for changeMaterial, on all renderers when changeAll is set
 * and otherwise only at rendererIndex; nothing happens without a manager or a material.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillChangeMaterialElement2")]
public class GoeSkillChangeMaterialElement2 : BriterenSkillBaseElement2
{
	public Material changeMaterial;
	public bool changeAll;
	public int rendererIndex;

	public override void RunElement()
	{
		if( parentSkillManagerScr && changeMaterial) {
			if( changeAll ) {
				parentSkillManagerScr.ChangeMaterial( changeMaterial );
			}
			else {
				parentSkillManagerScr.ChangeMaterial( changeMaterial, rendererIndex );
			}
		}
	}
}
