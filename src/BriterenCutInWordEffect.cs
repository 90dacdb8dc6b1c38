/*
 * Animates one word's renderer for a cut-in by fading its alpha, moving, scaling and shaking its
 * GameObject with iTween, all driven by the inspector settings below. InitWordEffect hides the
 * renderer, sets its starting alpha and places it at the intro start position, so it should run
 * before the Start* methods. The Start* methods run the intro settings and the End* methods run
 * the outro settings. Fade, move and scale tweens are hosted on this component's GameObject and
 * call the update methods here by name, and those write into wordRenderer's material or transform.
 * Each set* method first stops any tween with the same name, so a new fade, move or scale replaces
 * a running one of the same kind.
 */
using System.Collections;
using UnityEngine;

public class BriterenCutInWordEffect : MonoBehaviour
{
	/// <summary>
	/// Motion settings for one phase. The tween starts from the renderer's current local position,
	/// so StartPosition is used only when InitWordEffect snaps the word into place. A MoveTime of
	/// zero or less turns the phase off.
	/// </summary>
	[System.Serializable]
	public class MoveInfo
	{
		public Vector3 StartPosition = Vector3.zero;
		public Vector3 EndPosition = Vector3.zero;

		public float MoveDelayTime;
		public iTween.EaseType MoveEaseInType = iTween.EaseType.linear;
		public float MoveTime;
	}

	public UnityEngine.Renderer wordRenderer;

	[Header("文字：フェイド・イン移動設定")]
	public MoveInfo dispWordStartMoveInfo;
	[Header("文字：フェイド・アウト移動設定")]
	public MoveInfo dispWordEndMoveInfo;
	[Header("文字：フェイド・イン設定")]
	public BriterenSkillBattleCutInElementBase.FadeInfo dispWordOnInfo;
	[Header("文字：フェイド・アウト設定")]
	public BriterenSkillBattleCutInElementBase.FadeInfo dispWordOffInfo;
	[Header("文字：フェイド・イン中スケール設定")]
	public BriterenSkillBattleCutInElementBase.ScaleInfo dsipWordStartScaleInfo;
	[Header("文字：フェイド・アウト中スケール設定")]
	public BriterenSkillBattleCutInElementBase.ScaleInfo dsipWordEndScaleInfo;
	[Header("文字：揺らし設定")]
	public BriterenSkillBattleCutInElementBase.ShakeScaleInfo dsipWordShakeScaleInfo;
	[Header("揺らし演出を停止してから実際の止まるまで時間")]
	public float WaitStopShakeTime;



	//
	// 初期処理
	//
	public void InitWordEffect()
	{
		// The word starts hidden, and UpdateAlpha turns the renderer back on once an alpha of at
		// least 0.01 is applied.
		wordRenderer.enabled = false;
		Color dispWordColor = wordRenderer.materials[0].color;
		// Seeds the first material's alpha with the fade-in start value, because setAlpha tweens
		// from whatever alpha the material currently holds.
		dispWordColor.a = dispWordOnInfo.planeStartAlpha;
		wordRenderer.materials[0].color = dispWordColor;
		// Snaps to the intro start only when an intro move is configured, so StartMoveEffect then
		// tweens from StartPosition to EndPosition.
		if(dispWordStartMoveInfo.MoveTime > 0f)
			updateWordMove(dispWordStartMoveInfo.StartPosition);
	}
	//文字演出
	public void StartFadeEffect()
	{
		// A time of zero skips the fade. A value of -1 still reaches setAlpha, where -1 < 0.01
		// applies the end alpha at once or after the delay. For example, a time of 0.5 runs a
		// half-second tween.
		if(dispWordOnInfo.planeAlphaTime > 0f || dispWordOnInfo.planeAlphaTime == -1f)
			setAlpha(dispWordOnInfo,"updateWordAlpha",wordRenderer);
	}
	public void StartMoveEffect()
	{
		if (dispWordStartMoveInfo.MoveTime > 0f)
			setMove(dispWordStartMoveInfo.EndPosition, dispWordStartMoveInfo.MoveDelayTime, "updateWordMove", "completeWordMove", wordRenderer.gameObject, dispWordStartMoveInfo.MoveEaseInType, dispWordStartMoveInfo.MoveTime);
	}
	public void StartShakeEffect()
	{
		// The shake runs on the renderer's GameObject. It is named after this GameObject, which
		// lets StopShakeEffect find it later.
		if( dsipWordShakeScaleInfo.planeShakeScaleTime > 0f )
			setShake(dsipWordShakeScaleInfo.planeShakeScale,string.Empty,"completeWordShake",wordRenderer.gameObject,dsipWordShakeScaleInfo.planeShakeScaleLoopType,dsipWordShakeScaleInfo.planeShakeScaleTime,dsipWordShakeScaleInfo.planeShakeScaleDelayTime);
	}
	public void StartScaleEffect()
	{
		if(dsipWordStartScaleInfo.planeScaleTime > 0f)
			setScale(dsipWordStartScaleInfo.planeEndScale,dsipWordStartScaleInfo.planeScaleDelayTime,"updateWordScale","completeWordScale",wordRenderer.gameObject,dsipWordStartScaleInfo.planeScaleEaseInType,dsipWordStartScaleInfo.planeScaleTime);
	}
	
	
	public void EndFadeEffect()
	{
		if(dispWordOffInfo.planeAlphaTime > 0f || dispWordOffInfo.planeAlphaTime == -1f)
			setAlpha(dispWordOffInfo,"updateWordAlpha",wordRenderer);
	}
	public void EndMoveEffect()
	{
		if(dispWordEndMoveInfo.MoveTime > 0f)
			setMove(dispWordEndMoveInfo.EndPosition,dispWordEndMoveInfo.MoveDelayTime, "updateWordMove","completeWordMove",wordRenderer.gameObject,dispWordEndMoveInfo.MoveEaseInType,dispWordEndMoveInfo.MoveTime);
	}
	public void EndScaleEffect()
	{
		if(dsipWordEndScaleInfo.planeScaleTime > 0f)
			setScale(dsipWordEndScaleInfo.planeEndScale,dsipWordEndScaleInfo.planeScaleDelayTime,"updateWordScale","completeWordScale",wordRenderer.gameObject,dsipWordEndScaleInfo.planeScaleEaseInType,dsipWordEndScaleInfo.planeScaleTime);
	}

	public void StopShakeEffect()
	{
		// Runs as a coroutine so that the stop can wait WaitStopShakeTime seconds without blocking
		// the caller.
		StartCoroutine(StartStopShakeEffect());
	}
	private IEnumerator StartStopShakeEffect()
	{
		yield return new WaitForSeconds(WaitStopShakeTime);
		// The shake tween is named after this GameObject in setShake, so this stops exactly that
		// tween. The shake runs on the renderer's object, so the stop searches that object.
		iTween.StopByName(wordRenderer.gameObject,gameObject.name);
		yield break;
	}


	#region 移動
	/// <summary>
	/// Stops any earlier tween named onupdate on this GameObject. For times under 0.01 s it snaps
	/// to the end position. Otherwise it tweens from _object's current local position, and iTween
	/// sends each interpolated Vector3 to the method named onupdate on this GameObject. The method
	/// is virtual so that subclasses can replace the move handling.
	/// </summary>
	protected virtual void setMove(Vector3 end, float MoveDelayTime, string onupdate, string oncomplete, GameObject _object, iTween.EaseType easetype,float MoveTime)
	{
		iTween.StopByName(gameObject,onupdate);
		if(MoveTime < 0.01f )
		{
			// The snap path calls the two hooks directly and does not use the onupdate and
			// oncomplete names that were passed in.
			updateWordMove(end);
			completeWordMove();
		}
		else
		{
			Vector3 start = _object.transform.localPosition;
			// For example, with end (0,1,0), delay 0.2 and time 0.5, updateWordMove receives
			// positions easing toward (0,1,0) for 0.5 s, starting after 0.2 s.
			iTween.ValueTo(gameObject,iTween.Hash(
				"name",onupdate,
				"from",start,
				"to",end,
				"delay",MoveDelayTime,
				"time",MoveTime,
				"easetype",easetype,
				"onupdate",onupdate,
				"oncomplete",oncomplete
			));
		}



	}
	
	/// <summary>
	/// Completion hook for move tweens. It does nothing here, and subclasses can override it.
	/// </summary>
	protected virtual void completeWordMove()
	{
	}
	protected virtual void updateWordMove(Vector3 value)
	{
		if(wordRenderer != null)
		{
			wordRenderer.gameObject.transform.localPosition = value;
		}
	}
	#endregion
	

	#region フェード
	/// <summary>
	/// The fade tween has no completion callback. Only the alpha update method named by onupdate is
	/// driven.
	/// </summary>
	protected void setAlpha(BriterenSkillBattleCutInElementBase.FadeInfo fadeInfo ,string onupdate,Renderer _render)
	{
		iTween.StopByName(gameObject,onupdate);		//フェード中のアニメーションがあったら，それを一端終わらせる．
		if(fadeInfo.planeAlphaTime < 0.01f )	//フェード時間が無いなら即座に描く
		{
			// A zero-length fade has no tween to carry the delay, so a coroutine applies the end
			// alpha after planeAlphaDelayTime.
			if(fadeInfo.planeAlphaDelayTime > 0f)
			{
				StartCoroutine(WordAlphaDelay(fadeInfo,_render));
			}
			else
			{
				UpdateAlpha(fadeInfo.planeeEndAlpha,_render);
			}
		}
		else
		{
			// Starting from the material's current alpha lets a fade-out begin where an unfinished
			// fade-in left off.
			Color start = _render.materials[0].color;
			
			iTween.ValueTo(gameObject,iTween.Hash("name",onupdate,
				"from",start.a,
				"to",fadeInfo.planeeEndAlpha,
				"delay",fadeInfo.planeAlphaDelayTime,
				"time",fadeInfo.planeAlphaTime,
				"easetype",fadeInfo.planeAlphaEaseType,
				"onupdate",onupdate));
		}
	}
	private IEnumerator WordAlphaDelay(BriterenSkillBattleCutInElementBase.FadeInfo fadeInfo,Renderer _render)
	{
		yield return new WaitForSeconds(fadeInfo.planeAlphaDelayTime);
		UpdateAlpha(fadeInfo.planeeEndAlpha,_render);
		yield break;
	}
	
	
	protected void updateWordAlpha(float value)
	{
		if(wordRenderer != null)
		{
			UpdateAlpha(value,wordRenderer);
		}
	}

	/// <summary>
	/// Alpha values below 0.01 hide the renderer and leave the material untouched. Higher values
	/// show the renderer and write the alpha, but only if the first material has a _Color property.
	/// For example, 0.005 disables the renderer while 0.5 enables it and sets alpha to 0.5. Because
	/// hiding leaves the stored alpha as it was, a later fade starts from that older value.
	/// </summary>
	protected void UpdateAlpha(float alpha,Renderer _render)
	{
		if(_render != null)
		{
			if(alpha < 0.01f)
			{
				if(_render.enabled) 
					_render.enabled = false;
			}
			else
			{
				if(!_render.enabled)
					_render.enabled = true;
				if(_render.materials[0].HasProperty("_Color"))
				{
					Color mat = _render.materials[0].color;
					mat.a = alpha;
					_render.materials[0].color = mat;
				}
			}
		}
	}
	#endregion
	
	#region Scale
	/// <summary>
	/// Works like setMove but on localScale. In the snap case it writes the scale straight onto
	/// _object, then sends oncomplete to this GameObject by message.
	/// </summary>
	protected void setScale(Vector3 end, float ScaleDelayTime, string onupdate, string oncomplete, GameObject _object, iTween.EaseType easetype,float ScaleTime)
	{
		iTween.StopByName(gameObject,onupdate);		//アニメーション中のアニメーションがあったら，それを一端終わらせる．
		if(ScaleTime < 0.01f )
		{
			_object.transform.localScale = end;
			if (!string.IsNullOrEmpty(oncomplete))
			{
				// SendMessage reaches completeWordScale on this component when that name is
				// passed.
				gameObject.SendMessage(oncomplete);
			}
		}
		else
		{
			// The tween starts from _object's current scale and drives updateWordScale, which
			// writes to the renderer's transform.
			Vector3 start = _object.transform.localScale;
			iTween.ValueTo(gameObject,iTween.Hash(
				"name",onupdate,
				"from",start,
				"to",end,
				"delay",ScaleDelayTime,
				"time",ScaleTime,
				"easetype",easetype,
				"onupdate",onupdate,
				"oncomplete",oncomplete
			));
		}
	}
	
	protected void completeWordScale()
	{
	}
	protected void updateWordScale(Vector3 value)
	{
		if(wordRenderer != null)
		{
			wordRenderer.gameObject.transform.localScale = value;
		}
	}
	#endregion

	
	#region 揺らし
	/// <summary>
	/// Shake times under 0.01 s produce no shake and only send the completion message, ignoring
	/// delayTime. Longer times start iTween.ShakePosition on _target with the given loop type.
	/// </summary>
	protected void setShake(Vector3 amount, string onupdate, string oncomplete, GameObject _target, iTween.LoopType _looptype, float shakeTime, float delayTime)
	{
		iTween.StopByName(gameObject,onupdate);
		if(shakeTime < 0.01f )
		{
			//delay用
			if (!string.IsNullOrEmpty(oncomplete))
			{
				gameObject.SendMessage(oncomplete);
			}
		}
		else
		{
			// The tween name is this GameObject's name, and that is the name StopShakeEffect stops
			// by.
			iTween.ShakePosition(_target, iTween.Hash("name", gameObject.name, "amount", amount, "time", shakeTime, "delay", delayTime, "looptype", _looptype, "oncomplete", oncomplete));
		}
	}
	
	protected void completeWordShake()
	{
	}
	//揺らし用
	protected void updateWordShake1(Vector3 value)
	{
		if( wordRenderer != null)
		{
			wordRenderer.gameObject.transform.localPosition = value ;
		}
	}
	protected void updateWordShake2(Vector3 value)
	{
		if( wordRenderer != null)
		{
			wordRenderer.gameObject.transform.localPosition = value;
		}
	}
	protected void updateWordShake3(Vector3 value)
	{
		if( wordRenderer != null)
		{
			wordRenderer.gameObject.transform.localPosition = value ;
		}
	}
	protected void updateWordShake4(Vector3 value)
	{
		if( wordRenderer != null)
		{
			wordRenderer.gameObject.transform.localPosition = value;
		}
	}
	protected void updateWordShake5(Vector3 value)
	{
		if( wordRenderer != null)
		{
			wordRenderer.gameObject.transform.localPosition = value;
		}
	}
	#endregion
}
