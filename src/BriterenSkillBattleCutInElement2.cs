/*
 * Plays a two-plane cut-in. The main plane and planeRenderer2 fade in from mirrored start
 * positions and meet at planeEndPosition. Then planeRenderer2 hides while the main plane scales
 * and shakes until the base display timer calls DispOff. Word effects start after
 * StartWordEffectTime seconds and are stopped in DispOff, while the mask's alpha and scale follow
 * their own info blocks. completePlaneMove2 is the only place that moves MoveState from START to
 * WAIT, since completePlaneMove stays empty here.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillBattleCutInElement2")]
public class BriterenSkillBattleCutInElement2 : BriterenSkillBattleCutInElementBase {
	// プレーンの各メンバ
	[Header("2枚目のプレーン")]
	public Renderer planeRenderer2;
	
	[Header("文字")]
	public BriterenCutInWordEffect[] wordCutInWordEffect;
	
	// プレーン移動情報
	[Header("プレーン：フェイド・イン移動設定")]
	public MoveInfo dispPlaneMoveInfo;
	[System.Serializable]
	public class MoveInfo {
		public Vector3 planeStartPosition		= Vector3.zero;
		public Vector3 planeEndPosition			= Vector3.zero;
		public float planeMoveDelayTime			= 0.0f;
		public float planeMoveTime				= 0.0f;
		public iTween.EaseType planeMoveEaseInType	= iTween.EaseType.linear;
		public float planeWaitTime				= 0.00f;
	}
	
	// プレーン待機中スケール情報
	[Header("プレーン：待機中スケール設定")]
	public BriterenSkillBattleCutInElementBase.ScaleInfo dsipPlaneWaitScaleInfo;
	// プレーンスケール情報
	[Header("プレーン：フェイド・アウト中スケール設定")]
	public BriterenSkillBattleCutInElementBase.ScaleInfo dsipPlaneEndScaleInfo;
	// マスクスケール情報
	[Header("マスク：フェイド・イン中スケール設定")]
	public BriterenSkillBattleCutInElementBase.ScaleInfo dsipMaskOnScaleInfo;
	// マスクスケール情報
	[Header("マスク：フェイド・アウト中スケール設定")]
	public BriterenSkillBattleCutInElementBase.ScaleInfo dsipMaskOffScaleInfo;
	
	// プレーン待機中揺らし移動情報
	[Header("プレーン：待機中揺らし設定")]
	public BriterenSkillBattleCutInElementBase.ShakeScaleInfo dsipPlaneWaitShakeScaleInfo;
	
	[Header("文字演出開始時間")]
	public float StartWordEffectTime;
	
	/// <summary>
	/// Skips all setup outside play mode. Otherwise, after the base hides the plane and mask,
	/// planeRenderer2 is hidden with the fade-in start alpha, the mask is set to its fade-in start
	/// scale, and each word effect is initialised.
	/// </summary>
	protected override void Awake() {
		
		if(Application.isPlaying == false)
		{
			return ;
		}
		
		base.Awake();
		
		if(planeRenderer2 != null)
		{
			planeRenderer2.enabled = false;
			Color c = planeRenderer2.materials[0].color;
			c.a = dispPlaneOnInfo.planeStartAlpha;
			planeRenderer2.materials[0].color = c;
		}
		if(maskRenderer != null)
		{
			maskRenderer.enabled = false;
			maskRenderer.transform.localScale = dsipMaskOnScaleInfo.planeStartScale;
		}
		
		
		if(wordCutInWordEffect != null)
		{
			for(int i = 0; i < wordCutInWordEffect.Length; ++i)
			{
				wordCutInWordEffect[i].InitWordEffect();
			}
		}
	}
	
	public override void RunElement() {
		//発動済みだったら抜ける.
		if( onceFlag == true ){
			return;
		}
		//既に一回復帰し終わっていたら抜ける.
		if( recoveryFlag == true ){
			return;
		}
		
		setCutIn();
	}
	
	protected void setCutIn()
	{
		Init(GetTopSkillManager());
		DispOn();
		
		// The word effects run on their own timer, separate from the plane tweens started by
		// DispOn.
		StartCoroutine(StartWordEffect());
	}
	
	public virtual void DispOn()
	{
		base.DispOn();
		
		updatePlaneMove(dispPlaneMoveInfo.planeStartPosition);
		// The second plane starts at the negated position, for example (4,0,0) becomes (-4,0,0),
		// so the two planes come in from opposite sides toward the shared end position.
		updatePlaneMove2(dispPlaneMoveInfo.planeStartPosition * -1.0f);
		
		if(planeRenderer2 != null)
		{
			setAlpha(dispPlaneOnInfo, "updatePlaneAlpha2", planeRenderer2);
		}
		
		if(planeRenderer != null)
		{
			setMove(dispPlaneMoveInfo.planeEndPosition,dispPlaneMoveInfo.planeMoveDelayTime,"updatePlaneMove","completePlaneMove",planeRenderer.gameObject,dispPlaneMoveInfo.planeMoveEaseInType,dispPlaneMoveInfo.planeMoveTime);
		}
		if(planeRenderer2 != null)
		{
			// This move's completion callback, completePlaneMove2, drives the wait phase. With no
			// planeRenderer2 the callback never runs, and the main plane never scales or shakes.
			setMove(dispPlaneMoveInfo.planeEndPosition,dispPlaneMoveInfo.planeMoveDelayTime,"updatePlaneMove2","completePlaneMove2",planeRenderer2.gameObject,dispPlaneMoveInfo.planeMoveEaseInType,dispPlaneMoveInfo.planeMoveTime);
		}
		if(maskRenderer != null)
		{
			setScale(dsipMaskOnScaleInfo.planeEndScale,dsipMaskOnScaleInfo.planeScaleDelayTime,"updateMaskScale","completeMaskScale",maskRenderer.gameObject,dsipMaskOnScaleInfo.planeScaleEaseInType,dsipMaskOnScaleInfo.planeScaleTime);
		}
	}
	
	public override void DispOff()
	{
		base.DispOff();
		
		// The wait shake runs on the plane's own object under the name updatePlaneShake, so it is
		// stopped there. Because the shake offsets the local position, the plane is then put back
		// at planeEndPosition before the exit fade and scale.
		if(planeRenderer != null)
		{
			// 振動を止める.
			iTween.StopByName(planeRenderer.gameObject,"updatePlaneShake");
			planeRenderer.gameObject.transform.localPosition = dispPlaneMoveInfo.planeEndPosition;
		}
		
		MoveState = MOVE_STATE.END;
		
		if(planeRenderer != null)
		{
			setAlpha(dispPlaneOffInfo, "updatePlaneAlpha", planeRenderer);
		}
		if( maskRenderer != null )
		{
			setAlpha(dispMaskOffInfo, "updateMaskAlpha", maskRenderer);
		}
		
		if(planeRenderer != null)
		{
			// The exit scale uses completeWaitPlaneScale as its callback, which is empty in the
			// base class.
			setScale(dsipPlaneEndScaleInfo.planeEndScale,dsipPlaneEndScaleInfo.planeScaleDelayTime,"updatePlaneScale","completeWaitPlaneScale",planeRenderer.gameObject,dsipPlaneEndScaleInfo.planeScaleEaseInType,dsipPlaneEndScaleInfo.planeScaleTime);
		}
		if( maskRenderer != null )
		{
			setScale(dsipMaskOffScaleInfo.planeEndScale,dsipMaskOffScaleInfo.planeScaleDelayTime,"updateMaskScale","completeMaskScale",maskRenderer.gameObject,dsipMaskOffScaleInfo.planeScaleEaseInType,dsipMaskOffScaleInfo.planeScaleTime);
		}
		
		if(wordCutInWordEffect != null)
		{
			for(int i = 0; i < wordCutInWordEffect.Length; ++i)
			{
				wordCutInWordEffect[i].StopShakeEffect();
				wordCutInWordEffect[i].EndFadeEffect();
				wordCutInWordEffect[i].EndScaleEffect();
				wordCutInWordEffect[i].EndMoveEffect();
			}
		}
	}
	
	protected void updatePlaneMove2(Vector3 value)
	{
		if(planeRenderer2 != null)
		{
			planeRenderer2.gameObject.transform.localPosition = value;
		}
	}
	
	protected void completePlaneMove2() 
	{
		// Only the first completion while in START has any effect; a late callback after DispOff
		// has set END is ignored.
		if( MoveState == MOVE_STATE.START )
		{
			MoveState = MOVE_STATE.WAIT;
			
			// The second plane only serves the entry. Once it reaches the end position it is
			// hidden, and the main plane carries the wait phase alone.
			planeRenderer2.enabled = false;
			
			if(planeRenderer != null)
			{
				setScale(dsipPlaneWaitScaleInfo.planeEndScale,dsipPlaneWaitScaleInfo.planeScaleDelayTime,"updatePlaneScale","completeWaitPlaneScale",planeRenderer.gameObject,dsipPlaneWaitScaleInfo.planeScaleEaseInType,dsipPlaneWaitScaleInfo.planeScaleTime);
			}
			
			if(planeRenderer != null)
			{
				setShake(dsipPlaneWaitShakeScaleInfo.planeShakeScale,"updatePlaneShake","completePlaneShake",planeRenderer.gameObject,dsipPlaneWaitShakeScaleInfo.planeShakeScaleLoopType,dsipPlaneWaitShakeScaleInfo.planeShakeScaleTime,dsipPlaneWaitShakeScaleInfo.planeShakeScaleDelayTime);
			}
			
		}
	}

	protected virtual void updatePlaneAlpha2(float value)
	{
		if(planeRenderer2 != null)
		{
			UpdateAlpha(value, planeRenderer2);
		}
	}
	
	IEnumerator StartWordEffect()
	{
		if(wordCutInWordEffect == null)
		{
			yield break;
		}
		
		// WaitForSeconds counts scaled time, so a lower Time.timeScale delays the word effects
		// too.
		yield return new WaitForSeconds(StartWordEffectTime);
		
		if(wordCutInWordEffect != null)
		{
			for(int i = 0; i < wordCutInWordEffect.Length; ++i)
			{
				wordCutInWordEffect[i].StartFadeEffect();
				wordCutInWordEffect[i].StartShakeEffect();
				wordCutInWordEffect[i].StartScaleEffect();
				wordCutInWordEffect[i].StartMoveEffect();
			}
		}
	}
}
