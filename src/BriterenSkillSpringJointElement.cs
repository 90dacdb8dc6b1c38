/*
 * When run with attachMode set to Attach, adds a new SpringJoint to the parent skill manager's
 * GameObject and copies this element's spring, damper and distance limits onto it. Each call that
 * passes the flag checks adds another joint.
 */
using UnityEngine;

/// <summary>
/// SpringJointをつけているGameObjectにアタッチしたりしなかったりする／SpringJointの要素
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillSpringJointElement")]
public class BriterenSkillSpringJointElement : BriterenSkillBaseElement2
{
	public enum AttachMode
	{
		None	=	0,
		Attach
	}

	/// <summary>
	/// None disables the element; only Attach adds a joint.
	/// </summary>
	public AttachMode	attachMode;				//!< アタッチするかどうか
	public float 		minDistance;
	public float		spring					= 5.0f;
	public float 		damper					= 0.1f;
	public float 		maxDistance				= 0.5f;

	/// <summary>
	/// BriterenSkillBaseElementのUpdate追加の条件
	/// </summary>
	public override void RunElement()
	{
		if( recoveryFlag )
		{
			return;
		}

		if( onceFlag )
		{
			return;
		}

		if( parentSkillManagerScr && attachMode == AttachMode.Attach )
		{
			// No connected body is assigned here, so the joint keeps Unity's default.
			SpringJoint	springJoint = parentSkillManagerScr.GetGameObject().AddComponent<SpringJoint> ();
			if (springJoint != null)
			{
				springJoint.spring		= spring;
				springJoint.damper		= damper;
				springJoint.minDistance	= minDistance;
				springJoint.maxDistance	= maxDistance;
			}
		}
	}
}
