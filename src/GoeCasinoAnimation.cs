/*
 * Plays keyframed tweens on this object's transform, renderer colour or a UI sprite. Play picks an
 * entry from animList by id, resets each track's end flag and starts the clock. UpdateProcess then
 * waits out the entry's delay and converts elapsed seconds into 60-per-second frame numbers. For
 * each frame it interpolates every track still running, and it snaps a finished track to its end
 * value. Once all tracks have finished it either replays the same id or calls Stop.
 */
using UnityEngine;

public class GoeCasinoAnimation : MonoBehaviour {
    public bool IsPlay { get; set; }
	
	public bool startPlayFlag = false;
	public int startAnimationNo = 0;
	public bool isLoop = false;
	
	public bool autoEnableFlag = false;
	public bool autoDeleteFlag = false;
	
	public UISprite uiSprite = null;
	
	public enum INTERFACEANIMATIONTYPE
	{
		NONE = 0,
		MOVE = 1,
		ALPHA = 2,
		SCALE = 3,
		ROTATE = 4,
		UI_SPRITE_ALPHA = 5
	}
	public readonly float ProcessFPS = 60;
	[System.Serializable]
	public class ParameterValue
	{
		public float param1 = 0.0f;
		public float param2 = 0.0f;
		public float param3 = 0.0f;
	}
	
	[System.Serializable]
	public class AnimationParameter
	{
		/// <summary>
		/// Selects which of the Move, Alpha, Scale, Rotate or UiSpriteAlpha setters receives the
		/// values; NONE makes SetParameter do nothing for the track.
		/// </summary>
		public INTERFACEANIMATIONTYPE type = 0;
		public int startFrame = 0;
		public int endFrame = 0;
		public ParameterValue start = null;
		public ParameterValue end = null;
		/// <summary>
		/// Holds per-play state; Play clears it and UpdateProcess sets it once the track reaches
		/// endFrame.
		/// </summary>
		public ANIMATION_PARAMETER_SETTING setting;
	}
	
	[System.Serializable]
	public class AnimationParameterList
	{
		/// <summary>
		/// Matched against the number passed to Play; when ids repeat, the first match wins.
		/// </summary>
		public int id = 0;
		/// <summary>
		/// Seconds to wait, counted down in UpdateProcess, before frame counting begins.
		/// </summary>
		public float delay = 0;
		public AnimationParameter[] list = null;
	}
	
	public AnimationParameterList[] animList = null;
	
	/// <summary>
	/// Points at the track array of the entry being played, so end flags are written onto the
	/// shared entries in animList.
	/// </summary>
	private AnimationParameter[] animParamList = null;
	
	private int playAnimNo = 0;
	private int oldCount = 0;
	private float totalTime = 0;
	
	private float delayCheckTime = 0;
	
	private bool updateEnd = true;
	
	void Start()
	{
		if (startPlayFlag)
		{
			Play(startAnimationNo);
		}
	}
	
	void Update()
	{
		UpdateProcess(Time.deltaTime);
	}
	
	void UpdateProcess(float _deltaTime)
	{
		
		// Stays true until Play runs and is set again by Stop, so Update is idle otherwise.
		if ( updateEnd)
		{
			return;
		}
		
		// The delay is counted down first, and totalTime only starts growing once it has run out.
		delayCheckTime -= _deltaTime;
		if (0.0f < delayCheckTime)
		{
			return;
		}
		
		totalTime += _deltaTime;
		
		// Converts time to frames at 60 per second; for example, 0.5 s becomes frame 30.
		int frameCount = (int)(totalTime*ProcessFPS);
		// Skips the work when no new frame has been reached since the last update.
		if (frameCount == oldCount)
		{
			return;
		}
		
		int endCount = 0;
		foreach(AnimationParameter param in animParamList)
		{
			
			// Finished tracks are not written again but still count toward completion.
			if (param.setting.endFlag)
			{
				endCount++;
				continue;
			}
			
			else if (param.startFrame <= frameCount && frameCount < param.endFrame)
			{
				// Delta.
				ParameterValue paramDelta = Delta(frameCount, param);
				
				// Set Parameter Value.
				SetParameter(param.type, paramDelta);
			}
			else if (param.endFrame <= frameCount)
			{
				SetParameter(param.type, param.end);
				// setting is a struct held in a field of a class instance, so this assignment
				// changes the stored track.
				param.setting.endFlag = true;
				endCount++;
				continue;
			}
		}
		
		if (endCount >= animParamList.Length )
		{
			if(isLoop)
			{
				// Play resets oldCount to -1 and applies the frame itself, so the return keeps
				// that reset from being overwritten.
				Play(playAnimNo);
				return;
			}
			
			Stop();
		}

        
		oldCount = frameCount;
	}
	
	public void SetParameter(INTERFACEANIMATIONTYPE type, ParameterValue paramValue)
	{
		switch (type)
		{
		case INTERFACEANIMATIONTYPE.MOVE:
			Move(paramValue);
			break;
		case INTERFACEANIMATIONTYPE.ALPHA:
			Alpha(paramValue);
			break;
		case INTERFACEANIMATIONTYPE.SCALE:
			Scale(paramValue);
			break;
		case INTERFACEANIMATIONTYPE.ROTATE:
			Rotate(paramValue);
			break;
		case INTERFACEANIMATIONTYPE.UI_SPRITE_ALPHA:
			UiSpriteAlpha(paramValue);
			break;
		}
	}
	
	// Play Interface Animation.
	public void Play(int playNo = 0)
	{
		if (null == animList)
		{
			return;
		}
		
		Enable(true);
		
		foreach(AnimationParameterList animParList in animList)
		{
			if (animParList.id == playNo)
			{
				delayCheckTime = animParList.delay;
				animParamList = animParList.list;
				break;
			}
		}
		
		foreach(AnimationParameter param in animParamList)
		{
			param.setting.endFlag = false;
		}
		
		playAnimNo = playNo;
		// -1 never equals a computed frame, so the UpdateProcess(0) call below can apply frame 0
		// at once. That happens only when the delay is zero or less; otherwise that call returns
		// while it is still counting down.
		oldCount = -1;
		totalTime = 0;
		updateEnd = false;
		IsPlay = true;
		UpdateProcess(0);
	}
	
	// Stop Interface Animation.
	public void Stop()
	{
		updateEnd = true;
		if (autoEnableFlag)
		{
			Enable(false);
		}
		
		if(autoDeleteFlag)
		{
			Destroy(this.gameObject);
		}
		
		IsPlay = false;
	}
	
	
	//==================================================================================
	//
	// Interface Function.
	//
	//==================================================================================
	
	public void Enable(bool flag)
	{
		MeshRenderer mr = this.gameObject.GetComponent<MeshRenderer>();
		if (null != mr)
			mr.enabled = flag;
	}
	
	public void Move(ParameterValue paramValue)
	{
		this.gameObject.transform.localPosition = new Vector3(paramValue.param1, paramValue.param2, paramValue.param3);
	}
	public void Alpha(ParameterValue paramValue)
	{
		Color color = this.gameObject.renderer.material.color;
		this.gameObject.renderer.material.color = new Color(color.r, color.g, color.b, paramValue.param1);
	}
	public void Scale(ParameterValue paramValue)
	{
		// Only x and y come from the values; z is fixed at 1.
		this.gameObject.transform.localScale = new Vector3(paramValue.param1, paramValue.param2, 1);
	}
	public void Rotate(ParameterValue paramValue)
	{
		// Writes world-space Euler angles in degrees, not local ones.
		this.gameObject.transform.eulerAngles = new Vector3(paramValue.param1, paramValue.param2, paramValue.param3);
	}
	public void UiSpriteAlpha(ParameterValue paramValue)
	{
		Color color = uiSprite.color;
		uiSprite.color = new Color(color.r, color.g, color.b, paramValue.param1);
	}
	

	
	public struct ANIMATION_PARAMETER_SETTING
	{
		public bool endFlag;
	}
	
	public ParameterValue Delta(int frameCount, AnimationParameter animParam)
   	{
		ParameterValue paramValue = new ParameterValue();
		
		int range = animParam.endFrame - animParam.startFrame;
		// Gives the linear progress from 0 to 1. With startFrame 10, endFrame 30 and frame 20, v =
		// 10/20 = 0.5, so a param1 going from 0 to 100 yields 50. A track whose endFrame equals
		// its startFrame never gets here, because the caller requires startFrame <= frame <
		// endFrame.
		float v = (frameCount-(float)animParam.startFrame)/range;
		paramValue.param1 = ((animParam.end.param1 - animParam.start.param1) * v) + animParam.start.param1;
		paramValue.param2 = ((animParam.end.param2 - animParam.start.param2) * v) + animParam.start.param2;
		paramValue.param3 = ((animParam.end.param3 - animParam.start.param3) * v) + animParam.start.param3;
		return paramValue;
   	}
}
