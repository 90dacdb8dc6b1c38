/*
 * Extends the enemy controller so each assigned particle system pauses when hit stop starts and
 * plays again when it ends, alongside the spring damper hold; null entries are skipped.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeEnemyParticleStopBattleController")]
[ExecuteInEditMode]
public class GoeEnemyParticleStopBattleController : GoeEnemyBattleController2
{
	[Header("ヒットストップ停止対象パーティクル")]
	public ParticleSystem[] stopParticleLists;

	public override void NotifyStartHitStop()
	{
		base.NotifyStartHitStop();
		this.PauseParticle(true);
	}

	public override void NotifyEndHitStop()
	{
		base.NotifyEndHitStop();
		this.PauseParticle(false);
	}

	private void PauseParticle(bool sw)
	{
		if (this.stopParticleLists != null)
		{
			for (int i = 0; i < this.stopParticleLists.Length; i++)
			{
				ParticleSystem particleSystem = this.stopParticleLists[i];
				if (particleSystem)
				{
					if (sw)
					{
						particleSystem.Pause();
					}
					else
					{
						particleSystem.Play();
					}
				}
			}
		}
	}
}
