/*
 * Shared base for skill cut-ins built from a plane and a mask renderer. It holds the fade, scale
 * and shake settings, runs them as iTween tweens, and gets the values back through update methods
 * called by message name. DispOn sets MoveState to START, decides whether the display timer runs
 * and fades both renderers in. Update counts dispTime down and calls DispOff, which subclasses
 * extend to fade out. Each tween is named after its onupdate method, so a new tween for the same
 * property first stops the old one. Awake must run before Init, which uses myTransform.
 */
using UnityEngine;
using System;

public class BriterenSkillBattleCutInElementBase : BriterenSkillBaseElement2 {
#region - property -
	// プレーンの各メンバ
	[Header("プレーンとマスク")]
	public Renderer planeRenderer;
	public Renderer maskRenderer;
	
	//プレーンフェイド情報
	[Header("プレーン：フェイド・イン設定")]
	public FadeInfo dispPlaneOnInfo;
	[Header("プレーン：フェイド・アウト設定")]
	public FadeInfo dispPlaneOffInfo;
	
	[Header("マスク：フェイド・イン設定")]
	public FadeInfo dispMaskOnInfo;
	[Header("マスク：フェイド・アウト設定")]
	public FadeInfo dispMaskOffInfo;
	
	[HideInInspector]
	public BriterenSkillManager2 linkSkillManager;
	[System.NonSerialized]
	public NorvaLixController2 linkBattleController;

	[System.NonSerialized]
	protected bool useDestroyTime = false;//自動でDestroyするかどうか.
	[System.NonSerialized]
	protected float destroyTimeLeft = 0.0f;//Destroy用のタイマ
	
	[Header("フェイド・アウト開始までの時間")]
	public float dispTime = 3.0f;
	[HideInInspector]
	public bool useDispTime = false;
	
	[System.NonSerialized]
	protected Transform myTransform;
	
	/// <summary>
	/// START while entering, WAIT once a subclass completion callback has run, and END after
	/// DispOff; subclass callbacks act only in START.
	/// </summary>
	protected MOVE_STATE MoveState;
	protected enum MOVE_STATE
	{
		START = 0,
		WAIT,
		END
	}
	
	// フェイド情報
	[System.Serializable]
	public class FadeInfo {
		/// <summary>
		/// planeStartAlpha is applied only in Awake; each fade runs from the material's current
		/// alpha to planeeEndAlpha.
		/// </summary>
		public float planeStartAlpha			= 0.0f;
		public float planeeEndAlpha				= 1.0f;
		public float planeAlphaDelayTime		= 0.0f;
		public float planeAlphaTime				= 1.0f;
		public iTween.EaseType planeAlphaEaseType	= iTween.EaseType.linear;
	}
	
	// スケール情報
	[System.Serializable]
	public class ScaleInfo {
		public Vector3 planeStartScale			= Vector3.zero;
		public Vector3 planeEndScale			= Vector3.zero;
		public float planeScaleDelayTime		= 0.0f;
		public float planeScaleTime				= 0.0f;
		public iTween.EaseType planeScaleEaseInType	= iTween.EaseType.linear;
	}
	
	// 揺らし情報
	[System.Serializable]
	public class ShakeScaleInfo {
		public Vector3 planeShakeScale			= Vector3.zero;
		public float planeShakeScaleDelayTime	= 0.0f;
		public float planeShakeScaleTime		= 0.0f;
		public iTween.LoopType planeShakeScaleLoopType;
	}
	
	/// <summary>
	/// Outside play mode nothing is set up. In play mode both renderers are hidden, with their
	/// first material's alpha set to the fade-in start value, so the first fade begins from it.
	/// </summary>
	protected virtual void Awake() {
		
		if(Application.isPlaying == false)
		{
			return ;
		}
		
		myTransform = transform;
		
		if(planeRenderer != null)
		{
			planeRenderer.enabled = false;
			Color c = planeRenderer.materials[0].color;
			c.a = dispPlaneOnInfo.planeStartAlpha;
			planeRenderer.materials[0].color = c;
		}
		if(maskRenderer != null)
		{
			maskRenderer.enabled = false;
			Color c = maskRenderer.materials[0].color;
			c.a = dispMaskOnInfo.planeStartAlpha;
			maskRenderer.materials[0].color = c;
		}
	}
	
	/// <summary>
	/// Stores the skill manager and, when it is present, its battle controller, which Update uses
	/// for its hit stop and KO checks. The local scale is then set to the inverse of the parent's X
	/// scale, cancelling a uniform parent scale: a parent X scale of 2 gives 0.5 on every axis. The
	/// parent must exist.
	/// </summary>
	public virtual void Init(BriterenSkillManager2 sm){
		linkSkillManager = sm;
		if( sm != null ){
			linkBattleController = sm.GetBattleController();
		}
		
		//親のスケールデータを取得してそれを反映しておく
		myTransform.localScale = Vector3.one/myTransform.parent.localScale.x;
	}
	
	public virtual void DispOn()
	{
		{
			MoveState = MOVE_STATE.START;
		}
		
		// With -1 the timer flag is on, but Update counts down only while dispTime is above 0, so
		// the timer never calls DispOff. Any other value below 0.01 switches the timer off.
		if( dispTime == -1.0f || dispTime >= 0.01f ) {
			useDispTime = true;
		} else {
			useDispTime = false;
		}
		
		if(planeRenderer != null)
		{
			setAlpha(dispPlaneOnInfo, "updatePlaneAlpha", planeRenderer);
		}
		if( maskRenderer != null )
		{
			setAlpha(dispMaskOnInfo, "updateMaskAlpha", maskRenderer);
		}
		
	}
	
	public virtual void DispOff()
	{
		// Clearing both values stops Update from counting and from calling DispOff again.
		useDispTime = false;
		dispTime = 00;
	}
	
	/// <summary>
	/// A move is a value tween from _object's current local position to end. The values go to
	/// onupdate, not to _object, so onupdate decides what actually moves.
	/// </summary>
	protected virtual void setMove(Vector3 end,float MoveDelayTime,string onupdate,string oncomplete,GameObject _object,iTween.EaseType easetype ,float MoveTime){
		
		// 移動を止める.
		iTween.StopByName(gameObject,onupdate);
		
		// Durations under 0.01 s apply the end position at once and send the oncomplete
		// message directly.
		if(MoveTime < 0.01f){
			gameObject.SendMessage(onupdate, end);
			if(string.IsNullOrEmpty(oncomplete) == false){
				gameObject.SendMessage(oncomplete);
			}
		}else {
			Vector3 start = _object.transform.localPosition;
			
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"name" ,onupdate,
				"from" ,start,
				"to" ,end,
				"delay" ,MoveDelayTime,
				"time" ,MoveTime,
				"easetype" ,easetype,
				"onupdate" ,onupdate,
				"oncomplete" ,oncomplete)
			);
		}
	}
	
	protected virtual void completePlaneMove() {
		
	}
	
	protected virtual void completeCenterPlaneMove()
	{
	}
	
	protected virtual void updatePlaneMove(Vector3 value) {
		if(planeRenderer != null)
		{
			planeRenderer.gameObject.transform.localPosition = value;
		}
	}
	
	protected virtual void setAlpha(FadeInfo fadeInfo,string onupdate,Renderer _render)
	{
		// 透明度変更を止める。
		iTween.StopByName(gameObject,onupdate);
		
		// Below 0.01 s the end alpha is applied at once; fades send no completion message.
		if(fadeInfo.planeAlphaTime < 0.01f){
			UpdateAlpha(fadeInfo.planeeEndAlpha,_render);
		}else {
			Color c = _render.materials[0].color;
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"name" ,onupdate,
				"from" ,c.a,
				"to" ,fadeInfo.planeeEndAlpha,
				"delay" ,fadeInfo.planeAlphaDelayTime,
				"time" ,fadeInfo.planeAlphaTime,
				"easetype" ,fadeInfo.planeAlphaEaseType,
				"onupdate" ,onupdate)
			);
		}
	}
	
    protected virtual void updatePlaneAlpha(float value)
	{
		if(planeRenderer != null)
		{
			UpdateAlpha(value, planeRenderer);
		}
	}
	
	protected virtual void updateMaskAlpha(float value)
	{
		if(maskRenderer != null)
		{
			UpdateAlpha(value, maskRenderer);
		}
	}
	
	/// <summary>
	/// An alpha under 0.01 hides the renderer and leaves the material alpha unchanged, so 0.005
	/// simply disables it. Any higher value enables the renderer and writes the alpha to the first
	/// material when that material has a _Color property.
	/// </summary>
	protected virtual void UpdateAlpha(float alpha,Renderer _render)
	{
		if(_render != null)
		{
			if(alpha < 0.01f){
				if(_render.enabled == true){
					_render.enabled = false;
				}
			}else {
				
				if(_render.enabled == false){
					_render.enabled = true;
				}
				
				if(_render.materials[0].HasProperty("_Color")){
					Color setColor = _render.materials[0].color;
					setColor.a = alpha;
					_render.materials[0].color = setColor;
				}
			}
		}
	}
	
	protected virtual void setScale(Vector3 end,float ScaleDelayTime,string onupdate,string oncomplete,GameObject _object,iTween.EaseType easetype ,float ScaleTime){
		
		// 移動を止める.
		iTween.StopByName(gameObject,onupdate);
		
		if(ScaleTime < 0.01f){
			// Unlike setMove, the instant case writes the scale to _object directly instead of
			// sending onupdate.
			_object.transform.localScale = end;
			if(string.IsNullOrEmpty(oncomplete) == false){
				gameObject.SendMessage(oncomplete);
			}
		}else {
			Vector3 start = _object.transform.localScale;
			
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"name" ,onupdate,
				"from" ,start,
				"to" ,end,
				"delay" ,ScaleDelayTime,
				"time" ,ScaleTime,
				"easetype" ,easetype,
				"onupdate" ,onupdate,
				"oncomplete" ,oncomplete));
		}
	}
	protected virtual void completePlaneScale() {
		
	}
	protected virtual void completeWaitPlaneScale() {

	}
	protected virtual void completeMaskScale() {
		
	}
	
	protected virtual void updatePlaneScale(Vector3 value) {
		if(planeRenderer != null)
		{
			planeRenderer.gameObject.transform.localScale = value;
		}
	}
	
	protected virtual void updateMaskScale(Vector3 value) {
		if(maskRenderer != null)
		{
			maskRenderer.gameObject.transform.localScale = value;
		}
	}
	
	protected virtual void setShake(Vector3 amount,string onupdate,string oncomplete,GameObject _target,iTween.LoopType _looptype ,float shakeTime, float delayTime)
	{
		// 移動を止める.
		iTween.StopByName(gameObject,onupdate);
		
		if(shakeTime < 0.01f){
			if(string.IsNullOrEmpty(oncomplete) == false){
				gameObject.SendMessage(oncomplete);
			}
		}else {
			// The shake runs on _target itself, unlike the value tweens, which run on this object.
			iTween.ShakePosition(_target,iTween.Hash(
				"name" ,onupdate,
				"amount" ,amount,
				"time" ,shakeTime,
				"delay" ,delayTime,
				"looptype" ,_looptype,
				"oncomplete" ,oncomplete));
		}
	}
	
	protected virtual void completePlaneShake() {
		
	}
	
	protected virtual void updatePlaneShake(Vector3 value) {
		if(planeRenderer != null)
		{
			planeRenderer.gameObject.transform.localPosition = value;
		}
	}
	
	//ダメージ演出終了の判定
	protected virtual void Update()
	{
		if( useDispTime == true )
		{
			// ヒットストップ中は時間を進めないように.
			bool isDispCountActive = true;
			// Hit stop pauses the countdown. A battle controller that is no longer running caps
			// the time left at 2 s, so 3.0 left becomes 2.0.
			if( linkSkillManager != null && linkSkillManager.IsHitStop() ){
				isDispCountActive = false;
			}
			
			// バトルコントローラがKOしたら秒数をあわせるように.
			if(linkBattleController != null &&
				!linkBattleController.IsRunning() )
			{
				dispTime = Mathf.Min(dispTime, 2.0f);
			}
			
			if( isDispCountActive == true ){
				if(dispTime > 0.0f)
				{
					dispTime -= Time.deltaTime;
					
					if(dispTime <= 0.0f)
					{
						DispOff();
					}
				}
			}
		}
	}
#endregion
}
