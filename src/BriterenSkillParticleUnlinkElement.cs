/*
 * Detaches the effects spawned by a chosen single-particle element (or a subclass) from whatever
 * their tracers follow. This happens once per run, and the element does nothing during recovery,
 * when onceFlag is set, or when no target is assigned.
 */
using UnityEngine;

/**
 * 任意パーティクルをリンクから外す.
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Particle/BriterenSkillParticleUnlinkElement")]
public class BriterenSkillParticleUnlinkElement : BriterenSkillBaseElement2
{
	/// <summary>
	/// Any BriterenSkillParticleElement2 can be assigned here, including a
	/// BriterenSkillParticleElement3.
	/// </summary>
	public BriterenSkillParticleElement2 targetParticleElement = null;

	public override void RunElement()
	{
		if (recoveryFlag)
			return;
		
		if ( onceFlag )
			return;

		if (targetParticleElement != null)
		{
			targetParticleElement.UnlinkTracer();
		}
	}
}
