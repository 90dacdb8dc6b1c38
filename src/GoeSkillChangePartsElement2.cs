/*
 * Shows or hides parts on the battle controller behind this skill, switching to its parent
 * controller when one exists. On shows and Off hides, and nothing runs while onceFlag is set.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillChangePartsElement2")]
public class GoeSkillChangePartsElement2 : BriterenSkillBaseElement2
{
	public enum ChangeMode
	{
		On,
		Off,
	}

	public ChangeMode changeMode;
	public int changePartsNo;
	public int changePartsIndex;

	public override void RunElement()
	{
		if( onceFlag ) {
			return;
		}

		if( parentSkillManagerScr ) {
			NorvaLixController2 tbc = parentSkillManagerScr.GetBattleController();
			if( tbc.GetParentBattleController() ) {
				tbc = tbc.GetParentBattleController();
			}
			if( tbc ) {
				bool visible = true;
				if( changeMode == ChangeMode.Off ) {
					visible = false;
				}
				tbc.ChangePartsVisible( visible, changePartsNo, changePartsIndex );
			}
		}
	}
}
