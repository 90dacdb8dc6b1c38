// @FILE BriterenParticleManager.cs
using UnityEngine;
[ExecuteInEditMode, RequireComponent(typeof(GoeObjectTracer2)), AddComponentMenu("ZenviTia/Kerihime2/Particle/BriterenParticleManager")]
public class BriterenParticleManager : BriterenAssetBundleCollection
{

	public enum AutoLinkMode { None, ParentNode }

	[HideInInspector]
	public int uniqueID;
	public float playTime;
	public float fadeOutTime	    = 0.0f;
	public bool timeStopRunning = false;
	public AutoLinkMode autoLinkMode = AutoLinkMode.None;
	public Vector3 autoLinkOffset;

	[System.NonSerialized]
	protected bool homuraTimeStopFlag;
	protected float nowTime			= 0.0f;
	protected bool timeStopFlag		= false;
	protected float timeStopEndTime	= 0.0f;
	protected int mode				= 0;
	protected float deadlinePlayTime		= 0.0f;
	protected float deadlineFadeTime		= 0.0f;
	protected float deadlineDestroyTime		= 0.0f;

	public ParticleEmitter[] emitters;
	public ParticleSystem[] particleSystems;
	public bool[] particleSystemsLoop;
	public ParticleSystemRenderer[] particleSystemRenderers;

	private int invisibleFrame	    = 0;

	private int[] originalLayers	= null;
	
	[HideInInspector]
	public GoeObjectTracer2 myObjectTracer;

	/// <summary>
	/// Stamps uniqueID from the instance ID, optionally attaches the tracer to the parent transform
	/// with autoLinkOffset, then registers with the skill pool manager if one exists.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		uniqueID = gameObject.GetInstanceID();
		
		if (myObjectTracer != null && autoLinkMode != AutoLinkMode.None)
		{
			switch (autoLinkMode)
			{
				case AutoLinkMode.ParentNode:
				{
					Transform linkTargetTransform = transform.parent;
					
					if (linkTargetTransform)
					{
						myObjectTracer.SetTraceTarget(linkTargetTransform, null, true, true, autoLinkOffset, false);
					}
					break;
				}
			}
		}
		if (GoeSkillPoolManager.Instance)
		{
			GoeSkillPoolManager.Instance.AddParticleManager(this);
		}
	}

	/// <summary>
	/// A playTime under 0.01 is turned into a one-second showing with no fade, so the effect still
	/// expires instead of running forever.
	/// </summary>
	public void OnceDisp()
	{
		if (playTime < 0.01f)
		{
			playTime = 1.0f;
			fadeOutTime = 0.0f;
		}
	}

	protected override void Start()
	{
		base.Start();
		
		if (particleSystemRenderers != null)
		{
			for (int i = 0; i < particleSystemRenderers.Length; i++)
			{
				ParticleSystemRenderer renderer = particleSystemRenderers[i];
				
				// Mesh-mode renderers get their mesh bounds widened to a 200-unit cube centred on
				// the mesh origin.
				if (renderer.renderMode == ParticleSystemRenderMode.Mesh && renderer.mesh != null)
				{
					renderer.mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 200.0f);
				}
			}
		}

        // Rebuilds the deadlines from the current playTime and fadeOutTime, so any change made to
        // them before Start takes effect.
        setupTime();
	}

	protected override void Update()
	{
		base.Update();

		// The homura stop has no timer and freezes the timeline until ResetHomuraTimeStop clears
		// it.
		if (homuraTimeStopFlag)
		{
			return;
		}

		// A timed stop ends once Time.time passes timeStopEndTime; until then nowTime does not
		// advance, so each stop lengthens the effect's remaining life.
		if (timeStopFlag)
		{
			if (Time.time >= timeStopEndTime)
			{
				EndTimeStop();
			}
			else
			{
				return;
			}
		}

        nowTime += Time.deltaTime;

        // mode 0 is playing, 1 fading, 2 destroyed; a playTime of zero or less never expires.
        // Example: playTime 2 and fadeOutTime 1 stop emission at nowTime 2 and destroy just after
        // nowTime 3.
        if (mode == 0 && playTime > 0.0f)
        {
			if (nowTime >= deadlinePlayTime)
            {
                if (fadeOutTime > 0.0f)
                {
                    mode = 1;
                   
                    if (emitters != null)
                    {
                        for (int i = 0; i < emitters.Length; i++)
                        {
                            emitters[i].emit = false;
                        }
                    }

                    if (particleSystems != null)
                    {
                        for (int i = 0; i < particleSystems.Length; i++)
                        {
                            ParticleSystem particleSystem = particleSystems[i];
							particleSystem.enableEmission = false;
							particleSystem.Stop();
                        }
                    }
                }
                else
                {
                    mode = 2;
                    destroyParticle();
                }
            }
        }

        if (mode == 1)
        {
			if ( nowTime > deadlineDestroyTime )
            {
                mode = 2;
                destroyParticle();
            }
        }
	}

	protected override void OnDestroy()
	{
		if (GoeSkillPoolManager.Instance)
		{
			GoeSkillPoolManager.Instance.RemoveParticleManager(this);
		}
	}

	/// <summary>
	/// Gathers all child emitters and particle systems, snapshots each system's loop setting, and
	/// builds a renderer array whose indices line up with particleSystems; adds a tracer if none
	/// exists.
	/// </summary>
	protected override void editorSetup()
	{
		base.editorSetup();
		
		onceDispFlag = true;
		emitters = GetComponentsInChildren<ParticleEmitter>();
		particleSystems = GetComponentsInChildren<ParticleSystem>();
		particleSystemsLoop = new bool[particleSystems.Length];
		for (int i = 0; i < particleSystems.Length; i++)
		{
			particleSystemsLoop[i] = particleSystems[i].loop;
		}
		particleSystemRenderers = null;
		if (particleSystems.Length > 0)
		{
			particleSystemRenderers = new ParticleSystemRenderer[particleSystems.Length];
			for (int i = 0; i < particleSystems.Length; i++)
				particleSystemRenderers[i] = particleSystems[i].GetComponent<ParticleSystemRenderer>();
		}
		
		myObjectTracer = GetComponent<GoeObjectTracer2>();
		if (myObjectTracer == null)
		{
			myObjectTracer = gameObject.AddComponent<GoeObjectTracer2>();
		}
	}

	public int GetID()
	{
		return uniqueID;
	}
	
	public void ForceDestroyParticle()
	{
		destroyParticle();
	}

    /// <summary>
    /// Only acts while playing: clears any timed stop and restarts the timeline with playTime 0.01,
    /// so the next Update begins the fade (or destroys at once if fadeOutTime is zero). playTime
    /// stays overwritten afterwards.
    /// </summary>
    public void RunFadeOut()
    {
        if (mode == 0)
        {
			ResetTimeStop();
            playTime = 0.01f;
            setupTime();
        }
    }

	/// <summary>
	/// Ignored when timeStopRunning is set; a repeat call replaces the end time with now plus
	/// stopTime, which can shorten an earlier stop. Pausing is skipped if the homura stop already
	/// did it.
	/// </summary>
	public virtual void SetTimeStop( float stopTime )
	{
		if( !timeStopRunning )
		{
			timeStopFlag = true;
			timeStopEndTime = Time.time + stopTime;
			if( !homuraTimeStopFlag )
			{
				enableTimeStop();
			}
		}
	}

	/// <summary>
	/// Only pauses playing, unpaused systems, and does nothing once the effect is destroyed;
	/// Pause(false) leaves children alone because each child is already in the array.
	/// </summary>
	protected virtual void enableTimeStop()
	{
		if( mode < 2 )
		{
			if( particleSystems != null )
			{
				for( int i = 0; i < particleSystems.Length; i ++ )
				{
					ParticleSystem particleSystem = particleSystems[i];
					if( particleSystem.isPlaying && !particleSystem.isPaused ) particleSystem.Pause(false);
				}
			}
		}
	}

	public virtual void ResetTimeStop()
	{
		if( timeStopFlag )
		{
			EndTimeStop();
		}
	}

	/// <summary>
	/// Particles resume only if the homura stop is not also holding them, so the two stops share
	/// one pause and whichever ends last resumes.
	/// </summary>
	protected virtual void EndTimeStop()
	{
		timeStopFlag = false;
		if( !homuraTimeStopFlag )
		{
			disableTimeStop();
		}
	}

	/// <summary>
	/// A paused system counts as not stopped and resumes, while systems stopped by the fade stay
	/// stopped.
	/// </summary>
	protected virtual void disableTimeStop()
	{
		if( particleSystems != null )
		{
			for( int i = 0; i < particleSystems.Length; i ++ )
			{
				ParticleSystem particleSystem = particleSystems[i];
				if( !particleSystem.isStopped ) particleSystem.Play(false);
			}
		}
	}

	public bool IsHitStop()
	{
		return ( timeStopFlag || homuraTimeStopFlag );
	}

	/// <summary>
	/// Not applied when timeStopRunning is set, and repeat calls are ignored; particles are paused
	/// only if no timed stop has already done so.
	/// </summary>
	public void SetHomuraTimeStop()
	{
		if( timeStopRunning ) return;
		if( homuraTimeStopFlag )
		{
			return;
		}
		homuraTimeStopFlag = true;
		if( !timeStopFlag )
		{
			enableTimeStop();
		}
	}

	public void ResetHomuraTimeStop()
	{
		if( !homuraTimeStopFlag )
		{
			return;
		}
		homuraTimeStopFlag = false;
		if( !timeStopFlag )
		{
			disableTimeStop();
		}
	}

    /// <summary>
    /// Restarts the clock at zero in mode 0; destruction falls on the end of the fade.
    /// </summary>
    private void setupTime()
    {
        nowTime = 0.0f;
        mode                = 0;
        deadlinePlayTime    = playTime;
        deadlineFadeTime    = playTime + fadeOutTime;
        deadlineDestroyTime = deadlineFadeTime;
    }

	/// <summary>
	/// Unregisters from the skill pool, then returns the object to the object pool and resets its
	/// timeline for reuse. Without a pool manager the object stays alive in mode 2, where Update no
	/// longer acts on it.
	/// </summary>
	protected virtual void destroyParticle()
	{
		if (GoeSkillPoolManager.Instance)
		{
			GoeSkillPoolManager.Instance.RemoveParticleManager(this);
		}
		if (BriterenObjectPoolManager.Instance)
		{
			BriterenObjectPoolManager.Instance.DestroyPooled(gameObject);
			setupTime();
		}
	}

	public void UnlinkTracer()
	{
		if (myObjectTracer != null)
		{
			myObjectTracer.ResetTrace();
		}
	}
}
