// @FILE BriterenParticleManagerEx.cs
using UnityEngine;
[AddComponentMenu("ZenviTia/Kerihime2/Particle/BriterenParticleManagerEx")]
public class BriterenParticleManagerEx : BriterenParticleManager
{
	public BriterenUVScroll[] uvScrolls;
	public BriterenUVScrollEx[] uvScrollExs;
	public Animation[] animations;
	public Animator[] animators;

	/// <summary>
	/// Also collects UV scrolls, legacy animations and animators from the children for time stops.
	/// </summary>
	protected override void editorSetup()
	{
		base.editorSetup();
		
		uvScrolls = GetComponentsInChildren<BriterenUVScroll>();
		uvScrollExs = GetComponentsInChildren<BriterenUVScrollEx>();
		animations = GetComponentsInChildren<Animation>();
		animators = GetComponentsInChildren<Animator>();
	}

	/// <summary>
	/// After the base class pauses particles, pauses UV scrolling and drops every animation state
	/// and animator to a speed of 0.0001, only while the effect is not destroyed.
	/// </summary>
	protected override void enableTimeStop()
	{
		base.enableTimeStop();

		if( mode < 2 )
		{
			if( uvScrolls != null )
			{
				for( int i = 0; i < uvScrolls.Length; i ++ )
				{
					uvScrolls[i].SetPause(true);
				}
			}

			if( animations != null )
			{
				for( int i = 0; i < animations.Length; i ++ )
				{
					Animation animation = animations[i];
					if( animation )
					{
						foreach (AnimationState anim in animation)
						{
							anim.speed = 0.0001f;
						}
					}
				}
			}
			
			if( animators != null )
			{
				for( int i = 0; i < animators.Length; i ++ )
				{
					Animator animator = animators[i];
					if( animator )
					{
						animator.speed = 0.0001f;
					}
				}
			}
		
		}
	}

	/// <summary>
	/// Resumes UV scrolling and sets every animation and animator speed to 1.0, replacing whatever
	/// speed they had before the stop; unlike pausing, this runs whatever the mode.
	/// </summary>
	protected override void disableTimeStop()
	{
		base.disableTimeStop();
		
		if( uvScrolls != null )
		{
			for( int i = 0; i < uvScrolls.Length; i ++ )
			{
				uvScrolls[i].SetPause(false);
			}
		}
		
		if( animations != null )
		{
			for( int i = 0; i < animations.Length; i ++ )
			{
				Animation animation = animations[i];
				if( animation )
				{
					foreach (AnimationState anim in animation)
					{
						anim.speed = 1.0f;
					}
				}
			}
		}
		
		if( animators != null )
		{
			for( int i = 0; i < animators.Length; i ++ )
			{
				Animator animator = animators[i];
				if( animator )
				{
					animator.speed = 1.0f;
				}
			}
		}
	}
}
