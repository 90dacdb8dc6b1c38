/*
 * Unless the once or recovery flag is set, running zeroes the spring and damper of the parent
 * object's SpringJoint and clears its connected body.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillUnlinkSpringElement2")]
public class BriterenSkillUnlinkSpringElement2 : BriterenSkillBaseElement2
{
	public override void RunElement()
	{
		if( onceFlag )
		{
			return;
		}
		if( recoveryFlag )
		{
			return;
		}

		if( parentSkillManagerScr )
		{
			// 本体
			SpringJoint sj = parentSkillManagerScr.GetGameObject().GetComponent<SpringJoint>();
			if( sj )
			{
				sj.spring = 0.0f;
				sj.damper = 0.0f;
				sj.connectedBody = null;
			}
		}
	}
}
