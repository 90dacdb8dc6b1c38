/*
 * Extends the stage hit-stop handling so the stage's bullet spawners and particle systems freeze
 * while time is stopped and resume afterwards. editorSetup caches the bullet spawners from this
 * object's children; the particle list comes from the base class.
 */
using UnityEngine;

/// <summary>
/// ヒットストップ時、パーティクルを止める
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenStageParticleStop")]
public class BriterenStageParticleStop : GoeStage2
{
	public	GoeStageBulletSpawn[] stageBulletSpawns;
	
	
	protected override void editorSetup()
	{
		base.editorSetup();
		
		stageBulletSpawns	=	gameObject.GetComponentsInChildren<GoeStageBulletSpawn>();
	}

    /// <summary>
    /// 時間停止処理開始（ヒットストップ）
    /// </summary>
    public override void StartTimeStop()
    {
		base.StartTimeStop();
		
		PauseStageBullet( true );
		PauseStageParticle( true );
	}
	
    /// <summary>
    /// 時間停止処理終了（ヒットストップ）
    /// </summary>
    public override void EndTimeStop()
    {
		base.EndTimeStop();
		
		PauseStageBullet( false );	
		PauseStageParticle( false );	
	}
	
    void PauseStageParticle( bool sw )
    {
		if( myParticleSystems == null )	{	return;	}
		for ( int p = 0; p < myParticleSystems.Length; p++ )
		{
			ParticleSystem	particle	=	myParticleSystems[p];
			if( particle != null )
			{
				if( sw )
				{
					// Pause keeps the current particles in place instead of clearing them.
					particle.Pause();
				}
				else
				{
					// On resume, Play is called for every non-null system, including ones that
					// were not playing before the pause.
					particle.Play();
				}
			}
		}
	}
	
	void PauseStageBullet( bool sw )
	{
		if( stageBulletSpawns != null )
		{
			for( int i = 0; i < stageBulletSpawns.Length; ++i )
			{
				if( stageBulletSpawns[i] != null )
				{
					if( sw )
					{
						// Each spawner receives the same start and end time-stop calls as this
						// stage.
						stageBulletSpawns[i].StartTimeStop();
					}
					else
					{
						stageBulletSpawns[i].EndTimeStop();
					}
				}
			}
		}
	}
}
