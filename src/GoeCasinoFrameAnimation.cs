/*
 * Plays authored tweens on its own GameObject, counting frames at a fixed 60 per second of
 * accumulated time. Play picks the AnimationParameterList whose id matches, reopens each track and
 * resets the clock; Update then converts elapsed time into a frame count and, only when that count
 * changes, applies each unfinished track through SetParameter, interpolated by Delta or held at
 * its start value. A track that passes its endFrame is snapped to its end value and flagged; once
 * all are flagged the list restarts if isLoop is set, or Stop runs.
 */
using UnityEngine;

public class GoeCasinoFrameAnimation : MonoBehaviour {

	public enum INTERFACEANIMATIONTYPE
	{
		NONE,
		MOVE,
		ALPHA,
		SCALE,
		ROTATE,
		UI_SPRITE_ALPHA,
		MATERIAL_OFFSET_UV,
	};
	[System.Serializable]
	public class ParameterValue
	{
		public float param1;
		public float param2;
		public float param3;
	}
	
	[System.Serializable]
	public class AnimationParameter
	{
		public INTERFACEANIMATIONTYPE type; // 種類
		public int startFrame;	// 開始フレーム
		public int endFrame;	// 終了フレーム
		public ParameterValue start;	// 開始時の値
		public ParameterValue end;		// 終了時の値
		/// <summary>
		/// Runtime state, not authored data: Play clears endFlag and UpdateProcess sets it once the
		/// track reaches endFrame.
		/// </summary>
		public ANIMATION_PARAMETER_SETTING setting;
		public string memo;
	};

	public struct ANIMATION_PARAMETER_SETTING
	{
		public bool	endFlag;
	}

	[System.Serializable]
	public class AnimationParameterList
	{
		public int id;
		/// <summary>
		/// Seconds to wait after Play before time starts accumulating, counted down through
		/// delayCheckTime.
		/// </summary>
		public float delay;
		public AnimationParameter[] list;
	};

	public readonly float ProcessFPS = 60.0f;

	public bool startPlayFlag;	// 開始時にアニメーションを再生する
	public int startAnimationNo;	// 開始時の再生番号
	public bool isLoop;	// ループ再生
	public bool autoEnableFlag;
	public bool autoDeleteFlag;
	public bool isDelta = true;	// 指定なければDeltaタイム
	public UISprite uiSprite;
	public Material materialOffsetUV;
	public AnimationParameterList[] animList;

	/// <summary>
	/// Holds the same AnimationParameter objects as animList, so endFlag changes are visible there
	/// too.
	/// </summary>
	AnimationParameter[] animParamList;

	int playAnimNo;

	public bool IsPlay{ get; set; }

	/// <summary>
	/// Last frame count processed; Play sets it to -1 so frame 0 is never skipped as unchanged.
	/// </summary>
	int oldCount;

	bool updateEnd = true;

	float totalTime;

	float delayCheckTime;
	
	// Use this for initialization
	void Start()
	{
		if(startPlayFlag == true)
		{
			Play(startAnimationNo);
		}
	}
	
	// Update is called once per frame
	void Update () {

		UpdateProcess (Time.deltaTime);

	}

	void UpdateProcess(float _deltaTime)
	{
		if(updateEnd == true){
			return;
		}
		
		// The delay counts down first; totalTime only advances once delayCheckTime reaches zero or
		// below.
		delayCheckTime -= _deltaTime;
		if(delayCheckTime > 0.0f){
			return;
		}
		
		totalTime += _deltaTime;

		
		// Example: 0.05 s elapsed gives (int)(0.05 × 60) = 3; at high frame rates several Updates
		// share one count and are skipped.
		int count = (int)(totalTime * ProcessFPS);
		if(count == oldCount){
			return;
		}

		int endCount = 0;
		foreach(AnimationParameter param in animParamList) {
			if(param.setting.endFlag){
				endCount++;
				continue;
			}
			// The window is half-open: a track with frames 10–30 is interpolated for counts 10 to
			// 29 and gets its exact end value at 30 or later, even when frames are skipped.
			if(param.startFrame <= count && count < param.endFrame){
				ParameterValue value;
				if(isDelta == true){
					value = Delta(count, param);
				}else{
					value = param.start;
				}
				SetParameter(param.type, value);
			}else if(count >= param.endFrame){
				SetParameter(param.type, param.end);
				param.setting.endFlag = true;
				endCount++;
			}
		}
		
		// 終了処理
		if(endCount >= animParamList.Length){
			// Looping restarts through Play, which resets the clock and reapplies the first frame,
			// so the oldCount update below is skipped.
			if(isLoop == true){
				Play (playAnimNo);
				return;
			}else{
				Stop();
			}
		}
		
		oldCount = count;	
	}

	public void SetParameter(INTERFACEANIMATIONTYPE type, ParameterValue paramValue)
	{
		switch (type)
		{
		case INTERFACEANIMATIONTYPE.MOVE:
			Move(	paramValue);
			break;
			
		case INTERFACEANIMATIONTYPE.ALPHA:
			Alpha(	paramValue);
			break;
			
		case INTERFACEANIMATIONTYPE.SCALE:
			Scale(	paramValue);
			break;
			
		case INTERFACEANIMATIONTYPE.ROTATE:
			Rotate(	paramValue);
			break;

		case INTERFACEANIMATIONTYPE.UI_SPRITE_ALPHA:
			UiSpriteAlpha( paramValue );
			break;

		case INTERFACEANIMATIONTYPE.MATERIAL_OFFSET_UV:
			SetMaterialOffsetUV( paramValue );
			break;
		}
	}
	
	public void Play(int playNo = 0)
	{
		if(animList == null){
			return;
		}
		
		Enable(true);
		
		foreach(AnimationParameterList list in animList)
		{
			if(list.id == playNo){
				delayCheckTime = list.delay;
				animParamList = list.list;
				break;
			}
		}
		
		foreach(AnimationParameter param in animParamList){
			param.setting.endFlag = false;
		}
		
		playAnimNo = playNo;
		
		oldCount = -1;
		totalTime = 0.0f;
		updateEnd = false;
		IsPlay = true;
		// An immediate zero-time update applies the first frame now instead of on the next Update,
		// unless a delay is pending.
		UpdateProcess(0.0f);
	}
	
	public void Stop()
	{
		updateEnd = true;
		if(autoEnableFlag){
			Enable(false);
		}
		if(autoDeleteFlag == true){
			// With autoDeleteFlag set, the object is destroyed when playback ends, so callers
			// should not keep using it after Stop.
			GameObject.Destroy(this.gameObject);
		}
		IsPlay = false;
	}
	
	public void Enable(bool flag)
	{
		MeshRenderer mesh = this.gameObject.GetComponent<MeshRenderer>();
		if(mesh != null){
			mesh.enabled = flag;
		}
	}
	
	// オブジェクトを移動する
	public void Move(ParameterValue paramValue)
	{
		this.gameObject.transform.localPosition = new Vector3(paramValue.param1, paramValue.param2, paramValue.param3);
	}
	
	// 透明度
	public void Alpha(ParameterValue paramValue)
	{
		// Only the alpha channel changes; red, green and blue keep their current values.
		Color col = this.gameObject.GetComponent<Renderer>().material.color;
		this.gameObject.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, paramValue.param1);
	}

	// 拡大縮小
	public void Scale(ParameterValue paramValue)
	{
		// Z scale is fixed at 1; param3 is ignored.
		this.gameObject.transform.localScale = new Vector3(paramValue.param1, paramValue.param2, 1.0f);
	}

	// 回転
	public void Rotate(ParameterValue paramValue)
	{
		// Sets world-space angles, not local rotation.
		this.gameObject.transform.eulerAngles = new Vector3(paramValue.param1, paramValue.param2, paramValue.param3);
	}

	// アルファ
	public void UiSpriteAlpha(ParameterValue paramValue)
	{
		Color col = uiSprite.color;
		uiSprite.color = new Color( col.r, col.g, col.b, paramValue.param1 );
	}

	public void SetMaterialOffsetUV(ParameterValue paramValue)
	{
		Vector2 tmp = new Vector2( paramValue.param1, paramValue.param2 );
		materialOffsetUV.SetTextureOffset( "_MainTex", tmp );
	}
	
	// 差分を出す
	public ParameterValue Delta(int frameCount, AnimationParameter animParam)
	{
		// Linear interpolation: with frames 10–30, start 0 and end 100, frame 20 gives count1 = 10
		// / 20 = 0.5 and a value of 50. UpdateProcess calls it only while startFrame <= frame <
		// endFrame, so sa is positive there.
		ParameterValue paramValue = new ParameterValue();
		
		int sa = animParam.endFrame - animParam.startFrame;
		float count1 = ((frameCount - (float)animParam.startFrame) / sa);
		
		paramValue.param1 = ((animParam.end.param1 - animParam.start.param1) * count1) + animParam.start.param1;
		paramValue.param2 = ((animParam.end.param2 - animParam.start.param2) * count1) + animParam.start.param2;
		paramValue.param3 = ((animParam.end.param3 - animParam.start.param3) * count1) + animParam.start.param3;
		
		return paramValue;
	}
}
