/*
 * Skill element subclass that only defers to the base class setup and does nothing when run.
 */
using UnityEngine;

public class BriterenSkillTestElement : BriterenSkillBaseElement2 
{
	protected override void Awake() 
	{
		base.Awake();
	}
	
	protected override void editorSetup()
	{
		base.editorSetup();
	}
	
	public override void RunElement()
	{

	}
}
