/*
 * Drives a three-segment aiming roulette drawn over a battle character's HP point. Update polls
 * the user's mode: entering Pull from None opens the dial, and WaitForEndOpen then starts Spin,
 * which turns the arrow one lap per lapTime seconds while Update maps its Z angle to Normal, Good
 * or Excellent and refocuses the matching segment. Leaving Pull stops the spin; ShotWait or Shot
 * fixes and reports the result, any other mode cancels, and WaitForEndFix returns the state to
 * None. Nothing runs until SetUser supplies a controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NorvaLixShotRouletteGUI : MonoBehaviour
{
	private GameObject myGameObject;
	private Transform myTransform;

	[SerializeField] private GameObject rootPanelObject;

	[SerializeField] private UISprite spriteBase;
	[SerializeField] private TweenScale baseScaleTween;
	[SerializeField] private TweenAlpha baseAlphaTween;

	[SerializeField] private UISprite spriteCenterCircle;

	[SerializeField] private UISprite spriteArrow;

	[SerializeField] private Vector3 adjustPos = Vector3.zero;

	/// <summary>
	/// Seconds per full arrow revolution; SetUser replaces it only with a positive lap.
	/// </summary>
	[SerializeField] private float lapTime = 3.0f;
	/// <summary>
	/// Bands on the arrow's Z euler angle (0 to 360): at or below limitExcellent is Excellent, at
	/// or below limitGood is Good, anything higher is Normal.
	/// </summary>
	[SerializeField] private float limitGood = 160.0f;
	[SerializeField] private float limitExcellent = 55.0f;

	/// <summary>
	/// Seconds from StartOpen until spinning begins; fixEndTime and cancelEndTime are how long
	/// after a fix or cancel the state returns to None.
	/// </summary>
	[SerializeField] private float openEndTime = 0.32f;
	[SerializeField] private float fixEndTime = 0.91f;
	[SerializeField] private float cancelEndTime = 0.2f;

	[SerializeField] private TweenScale rootScale;
	[SerializeField] private TweenRotation rootRotation;

	[SerializeField] private TweenScale resultScale;
	[SerializeField] private TweenPosition resultPosition;
	[SerializeField] private TweenAlpha resultAlpha;
	[SerializeField] private TweenAlpha resultAlphaAdd;

	[SerializeField] private UISprite spriteResult;
	[SerializeField] private UISprite spriteResultAdd;

	[SerializeField] private UISprite spriteRing;
	[SerializeField] private TweenScale ringScale;
	[SerializeField] private TweenAlpha ringAlpha;

	[SerializeField] private Transform arrowTransform;
	[SerializeField] private TweenScale arrowScale;
	[SerializeField] private TweenRotation arrowRotation;

	[SerializeField] private string spinSoundName = string.Empty;
	[SerializeField] private float spinSoundVolume = 1.0f;
	[SerializeField] private float spinSoundPitch = 1.0f;
	private int spinSoundID;

	/// <summary>
	/// Indexed by (int)nowResult when a fix plays its sound, so it needs an entry for every result
	/// value.
	/// </summary>
	[SerializeField] private string[] fixSoundNames = new string[3];
	[SerializeField] private string fixSoundName = string.Empty;
	[SerializeField] private float fixSoundVolume = 1.0f;
	[SerializeField] private float fixSoundPitch = 1.0f;

	/// <summary>
	/// Also indexed by (int)nowResult, so the order must follow the result enum's numeric values.
	/// </summary>
	[SerializeField] private string[] spriteResultName = new string[]{ "sr_Normal", "sr_Good", "sr_Excellent" };

	/// <summary>
	/// Update picks a segment by (int)nowResult while FixFieldParts matches on myResult, so each
	/// element's myResult must equal its index; element 0 is the starting Normal segment.
	/// </summary>
	[SerializeField] private FieldParts[] fieldPartsArray = new FieldParts[3];
	
	/// <summary>
	/// One dial segment; its single scaleTween is configured first for the opening zoom and then
	/// reused for the focus pulse.
	/// </summary>
	[System.Serializable]
	public class FieldParts
	{
		public NorvaLix.ShotRouletteResult myResult;

		[SerializeField] private UISprite baseSprite;
		[SerializeField] private UISprite mainSprite;
		[SerializeField] private UISprite flashSprite;
		[SerializeField] private UITweener flashTween;
		[SerializeField] private TweenScale scaleTween;
		[SerializeField] private TweenAlpha alphaTween;

		[SerializeField] private float openDelay = 0.0f;
		[SerializeField] private float openDuration = 0.1f;
		[SerializeField] private float openFrom = 3.0f;
		[SerializeField] private float openTo = 1.0f;

		[SerializeField] private float focusDuration = 0.1f;
		[SerializeField] private float focusFrom = 1.0f;
		[SerializeField] private float focusTo = 1.3f;

		public void Init()
		{
			flashSprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		}

		public void StartOpen()
		{
			scaleTween.delay = openDelay;
			scaleTween.duration = openDuration;
			scaleTween.from = new Vector3( openFrom, openFrom, 1.0f );
			scaleTween.to = new Vector3( openTo, openTo, 1.0f );
			scaleTween.Play( true );
		}

		/// <summary>
		/// Reprograms the opening tween into a focus pulse and resets it to the start, so FocusOn
		/// plays toward focusTo and FocusOut plays back to focusFrom.
		/// </summary>
		public void InitForSpin()
		{
			scaleTween.delay = 0.0f;
			scaleTween.duration = focusDuration;
			scaleTween.from = new Vector3( focusFrom, focusFrom, 1.0f );
			scaleTween.to = new Vector3( focusTo, focusTo, 1.0f );
			scaleTween.Reset();
		}

		public void FocusOn()
		{
			scaleTween.Play( true );
		}

		public void FocusOut()
		{
			scaleTween.Play( false );
		}

		/// <summary>
		/// Flashes in over 0.05 s, then the callback plays the flash back out: 0.45 s for the
		/// chosen segment, 0.35 s for the others. Assigning onFinished replaces any earlier
		/// callback.
		/// </summary>
		public void Fix( bool selected )
		{
			if( selected == true ) {
				flashTween.duration = 0.05f;
				flashTween.Play( true );
				flashTween.onFinished = delegate(UITweener tween) {
					flashTween.duration = 0.45f;
					flashTween.Play( false );
				};
			} else {
				flashTween.duration = 0.05f;
				flashTween.Play( true );
				flashTween.onFinished = delegate(UITweener tween) {
					flashTween.duration = 0.35f;
					flashTween.Play( false );
				};
			}
		}
	}

	public enum SRState
	{
		None = 0,
		Open,
		Spin,
		Fix,
	}
	public SRState nowState { get; private set; }

	/// <summary>
	/// Null means no active user; a fixed result clears it, so the roulette stays idle until
	/// SetUser is called again.
	/// </summary>
	private BriterenPlayerBattleController2 userBC;
	private NorvaLix.ShotRouletteResult nowResult;
	private FieldParts nowFieldParts;

	void Awake()
	{
		myGameObject = gameObject;
		myTransform = myGameObject.transform;

		// Registers with the manager in Awake, so NorvaLixManager.Instance must exist before this
		// object wakes.
		NorvaLixManager.Instance.shotRoulette = this;
	}
	
	void Start()
	{
		Init();
		rootPanelObject.SetActive( false );
	}

	public void Init()
	{
		nowState = SRState.None;

		spriteRing.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		ringScale.transform.localScale = Vector3.one;

		spriteBase.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		rootRotation.transform.rotation = Quaternion.Euler( Vector3.zero );
		rootScale.transform.localScale = Vector3.one;

		// Starts the arrow-scale object's rotation at a random Z angle from 179 to 355 degrees.
		arrowScale.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, Random.Range(179.0f, 355.0f) ) );
		arrowScale.transform.localScale = Vector3.one;

		spriteResult.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		resultScale.transform.localScale = Vector3.one;
		spriteResultAdd.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

		for( int i = 0; i < fieldPartsArray.Length; ++i ) {
			fieldPartsArray[i].Init();
		}
	}
	
	public void SetUser( BriterenPlayerBattleController2 user, float lap = 0 )
	{
		userBC = user;
		if( lap > 0 ) {
			lapTime = lap;
		}
	}

	/// <summary>
	/// Besides the animations, resets the tracked result to Normal and segment 0, so the first
	/// change seen in Spin refocuses from there.
	/// </summary>
	public void StartOpen()
	{
		if( rootPanelObject.activeSelf == false ) {
			rootPanelObject.SetActive( true );
		}
		nowState = SRState.Open;

		for( int i = 0; i < fieldPartsArray.Length; ++i ) {
			fieldPartsArray[i].StartOpen();
		}

		baseScaleTween.Reset();
		baseScaleTween.Play( true );

		baseAlphaTween.Reset();
		baseAlphaTween.Play( true );

		arrowScale.Reset();
		arrowScale.transform.localScale = Vector3.zero;
		arrowScale.duration = 0.2f;
		arrowScale.from = Vector3.zero;
		arrowScale.to = Vector3.one;
		arrowScale.Play( true );

		StartCoroutine( "WaitForEndOpen" );
		
		nowResult = NorvaLix.ShotRouletteResult.Normal;
		nowFieldParts = fieldPartsArray[0];

		spriteResult.spriteName = spriteResultName[0];
		spriteResult.MakePixelPerfect();
	}
	
	/// <summary>
	/// Passing 0 to SpinRoulette makes the spin run until StopRoulette.
	/// </summary>
	IEnumerator WaitForEndOpen()
	{
		yield return new WaitForSeconds( openEndTime );
		SpinRoulette( 0 );
		nowState = SRState.Spin;
	}

	void Update()
	{
		// Without a user, a running spin is cancelled without reporting anything.
		if( userBC == null ) {
			if( nowState == SRState.Spin ) {
				StopRoulette( false );
			}
			return;
		}

		switch( nowState ) {
			case SRState.None:
			{
				// Opening only starts from None, so a new roulette cannot begin until
				// WaitForEndFix has finished the previous one.
				if( userBC.nowMode == NorvaLix.CharaMode.Pull ) {
					Init();
					StartOpen();
				}
			}
			break;

			case SRState.Spin:
			{
				if( userBC == null ) {
					StopRoulette( false );
					return;
				}
				if( userBC != null && userBC.nowMode != NorvaLix.CharaMode.Pull ) {
					if( userBC.nowMode == NorvaLix.CharaMode.ShotWait || userBC.nowMode == NorvaLix.CharaMode.Shot ) {
						StopRoulette( true );
					} else {
						StopRoulette( false );
					}
					return;
				}

				// Focus and the result sprite are swapped only when the band changes, not every
				// frame.
				if( nowResult != GetRouletteResult() ) {
					nowFieldParts.FocusOut();
					nowResult = GetRouletteResult();
					nowFieldParts = fieldPartsArray[(int)nowResult];
					nowFieldParts.FocusOn();

					spriteResult.spriteName = spriteResultName[(int)nowResult];
					spriteResult.MakePixelPerfect();
				}

			}
			break;
		}
		// Runs every frame while a user exists, in every state, so the dial follows the character.
		AdjustRoulettePosition();

	}

	/// <summary>
	/// Converts the HP point to UI coordinates: viewport x is centred on 0.5 and scaled by height
	/// times aspect, and y is scaled by height. With height 614, aspect 1.778 and viewport (0.75,
	/// 0.5), the result is about (272.9, 307).
	/// </summary>
	private void AdjustRoulettePosition()
	{
		if( userBC == null ) {
			return;
		}

		Goe2DCameraController camScr = NorvaLixManager.Instance.GetCameraScr();
		Camera camera = camScr.GetCamera();

		Vector3 worldPos = userBC.GetHpPoint();
		// Fallback UI height when no scene manager exists.
		float height = 614;
		if( GoeSceneManager.Instance ) {
			height = GoeSceneManager.Instance.uiRoot.manualHeight;
		}
		float widthRatio = camera.aspect;	// 横の画面サイズ ÷ 縦の画面サイズ
		Vector3 viewPos = camera.WorldToViewportPoint( worldPos );
		Vector3 screenPos = new Vector3( (viewPos.x - 0.5f) * height * widthRatio, viewPos.y * height, 0.0f );

		// Moves only when at least one unit off; the comparison uses the position before adjustPos
		// is added.
		float dist = (screenPos - myTransform.localPosition).sqrMagnitude;
		if( dist >= 1 ) {
			screenPos += adjustPos;
			myTransform.localPosition = screenPos;
		}
	}
	
	/// <summary>
	/// A duration of 0 or less spins until StopRoulette is called; spinSoundID is kept so the loop
	/// can be stopped later.
	/// </summary>
	public void SpinRoulette( float duration )
	{
		nowState = SRState.Spin;

		spriteResult.color = Color.white;
		resultScale.transform.localScale = Vector3.one;
		spriteResultAdd.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

		for( int i = 0; i < fieldPartsArray.Length; ++i ) {
			fieldPartsArray[i].InitForSpin();
		}

		// ぐるぐる回す
		StartCoroutine( "Spin", duration );

		// 音楽鳴らす
		spinSoundID = GoeSoundManager2.Instance.PlayAssetLoopSe( spinSoundName, spinSoundVolume, spinSoundPitch );
	}
	
	/// <summary>
	/// Subtracts 360/lapTime degrees per second from Z, and eulerAngles reads back in 0 to 360, so
	/// each lap sweeps Normal, Good, then Excellent. With lapTime 3 (120 degrees/s) and default
	/// limits, Excellent lasts about 0.46 s, Good 0.875 s and Normal 1.67 s per lap.
	/// </summary>
	IEnumerator Spin( float duration )
	{
		if( duration <= 0 ) {
			// int.MaxValue seconds makes the spin effectively endless.
			duration = int.MaxValue;
		}
		float endTime = Time.time + duration;
		float anglePerSec = 360.0f / lapTime;
		Vector3 newAngle = Vector3.zero;

		while( Time.time < endTime ) {
			newAngle = arrowTransform.eulerAngles;
			newAngle.z -= anglePerSec * Time.deltaTime;
			arrowTransform.rotation = Quaternion.Euler( newAngle );
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Setting Fix stops Update from polling modes. Only a fixed result is reported and clears
	/// userBC; a cancel keeps the user, so the dial can reopen on the next Pull.
	/// </summary>
	public void StopRoulette( bool fix )
	{
		nowState = SRState.Fix;
		StopCoroutine( "Spin" );
		
		StartFix( fix );

		GoeSoundManager2.Instance.Stop( spinSoundID, 0.0f );
		GoeSoundManager2.Instance.StopLoop( spinSoundID );
		if( fix == true ) {
			GoeSoundManager2.Instance.PlayAssetSe( fixSoundNames[(int)nowResult], fixSoundVolume, fixSoundPitch );
		}

		if( userBC != null && fix ) {
			userBC.NotifyShotRouletetResult( nowResult );
			userBC = null;
		}
	}

	/// <summary>
	/// A fix holds the root and arrow collapse back 0.8 s so the result flourish shows first; a
	/// cancel collapses at once and shrinks the result sprite in 0.05 s.
	/// </summary>
	private void StartFix( bool fix )
	{
		float waitTime = 0.0f;
		if( fix == true )
		{
			waitTime = fixEndTime;

			rootRotation.delay = 0.8f;
			rootScale.delay = 0.8f;
			arrowRotation.delay = 0.8f;

			// Ring
			ringAlpha.Reset();
			ringScale.Reset();
			ringAlpha.Play( true );
			ringScale.Play( true );

			// Result
			FixSpriteResult();

			// Field Parts
			FixFieldParts();
		}
		else
		{
			waitTime = cancelEndTime;

			rootRotation.delay = 0.0f;
			rootScale.delay = 0.0f;
			arrowRotation.delay = 0.0f;
			arrowScale.delay = 0.0f;

			resultScale.Reset();
			resultScale.from = Vector3.one;
			resultScale.to = Vector3.zero;
			resultScale.delay = 0.0f;
			resultScale.duration = 0.05f;
			resultScale.Play( true );
		}

		// Base
		rootRotation.Reset();
		rootRotation.Play( true );
		rootScale.Reset();
		rootScale.Play( true );

		// Arrow
		arrowRotation.Reset();
		arrowRotation.duration = 0.11f;
		arrowRotation.from = new Vector3( 0.0f, 0.0f, 1.0f );
		// The arrow turns to the same target as the root so both finish aligned.
		arrowRotation.to = rootRotation.to;
		arrowRotation.Play( true );

		arrowScale.duration = 0.11f;
		// Shrinks the arrow from its last target (one after StartOpen) to zero; from and to are
		// set before Reset.
		arrowScale.from = arrowScale.to;
		arrowScale.to = Vector3.zero;
		arrowScale.Reset();
		arrowScale.Play( true );

		// 終了待ち
		StartCoroutine( "WaitForEndFix", waitTime );
	}

	/// <summary>
	/// Starts a three-stage chain linked through resultScale.onFinished: 1 to 1.8 in 0.06 s, then
	/// 1.8 to 2.0 over 0.8 s after 0.05 s, then 2.0 to 2.85 in 0.08 s. Each stage unsubscribes
	/// itself and subscribes the next.
	/// </summary>
	private void FixSpriteResult()
	{
		spriteResultAdd.color = Color.white;
		spriteResultAdd.spriteName = spriteResult.spriteName;
		spriteResultAdd.MakePixelPerfect();

		resultScale.Reset();
		resultScale.from = Vector3.one;
		resultScale.to = new Vector3( 1.8f, 1.8f, 1.0f );
		resultScale.delay = 0.0f;
		resultScale.duration = 0.06f;
		resultScale.onFinished += FixSpriteResult2nd;
		resultScale.Play( true );
	}

	private void FixSpriteResult2nd( UITweener tweener )
	{
		resultPosition.Reset();
		resultPosition.Play( true );
		// The position tween plays back once it reaches its end.
		resultPosition.onFinished += delegate(UITweener tween) {
			tween.Play( false );
		};

		resultScale.Reset();
		resultScale.from = resultScale.to;
		resultScale.to = new Vector3( 2.0f, 2.0f, 1.0f );
		resultScale.delay = 0.05f;
		resultScale.duration = 0.8f;
		resultScale.onFinished -= FixSpriteResult2nd;
		resultScale.onFinished += FixSpriteResult3rd;
		resultScale.Play( true );
	}
	
	private void FixSpriteResult3rd( UITweener tweener )
	{
		// The final scale burst runs alongside both alpha tweens.
		resultAlpha.Reset();
		resultAlpha.Play( true );

		resultAlphaAdd.Reset();
		resultAlphaAdd.Play( true );

		resultScale.Reset();
		resultScale.from = resultScale.to;
		resultScale.to = new Vector3( 2.85f, 2.85f, 1.0f );
		resultScale.duration = 0.08f;
		resultScale.onFinished -= FixSpriteResult3rd;
		resultScale.Play( true );
	}

	private void FixFieldParts()
	{
		for( int i = 0; i < fieldPartsArray.Length; ++i ) {
			if( fieldPartsArray[i].myResult == nowResult ) {
				fieldPartsArray[i].Fix( true );
			} else {
				fieldPartsArray[i].Fix( false );
			}
		}
	}

	IEnumerator WaitForEndFix( float time )
	{
		yield return new WaitForSeconds( time );
		nowState = SRState.None;
	}

	/// <summary>
	/// With default limits, an angle of 40 gives Excellent, 100 gives Good and 200 gives Normal.
	/// </summary>
	private NorvaLix.ShotRouletteResult GetRouletteResult()
	{
		float nowAngle = GetNowAngle();
		if( nowAngle <= limitExcellent ) {
			return NorvaLix.ShotRouletteResult.Excellent;
		}
		if( nowAngle <= limitGood ) {
			return NorvaLix.ShotRouletteResult.Good;
		}
		return NorvaLix.ShotRouletteResult.Normal;
	}
	
	private float GetNowAngle()
	{
		return arrowTransform.eulerAngles.z;
	}

	/// <summary>
	/// Clearing the callbacks keeps a half-finished result chain from running more stages, and the
	/// spin loop sound is stopped if the sound manager still exists.
	/// </summary>
	void OnDisable()
	{
		resultScale.onFinished = null;

		if( GoeSoundManager2.Instance != null ) {
			GoeSoundManager2.Instance.Stop( spinSoundID, 0.0f );
			GoeSoundManager2.Instance.StopLoop( spinSoundID );
		}
	}
}
