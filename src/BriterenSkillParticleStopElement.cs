/*
 * Stops every particle that the pool manager holds under particleName, using the chosen stopMode.
 * The element does nothing during recovery, when the name is empty or when no pool manager exists.
 */
using UnityEngine;

using BriterenCommonData;
using BriterenParticle;

/*!
 * 任意パーティクルの停止.
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Particle/BriterenSkillParticleStopElement")]
public class BriterenSkillParticleStopElement : BriterenSkillBaseElement2
{
	public string particleName;
	public GoeSkillPoolManager.ParticleStopMode stopMode;

	public override void RunElement()
	{
		if( recoveryFlag )
			return;

		// The name check comes first, so an empty name never reaches RemoveParticleManager.
		if( !string.IsNullOrEmpty( particleName ) && GoeSkillPoolManager.Instance )
		{
			GoeSkillPoolManager.Instance.RemoveParticleManager( particleName, stopMode );
		}
	}

}
