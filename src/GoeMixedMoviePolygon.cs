/*
 * Runs two independent timed color sequences, one on a main renderer and one on an additive-effect
 * renderer. Awake applies each renderer's initial color. Start launches either sequence whose
 * auto-start flag is set. Each sequence is a coroutine that waits out a delay, fades to a color
 * with iTween.ColorTo (or sets it at once when the fade time is not positive), holds, and then
 * fades out. The parameterless Start methods replay the timings already stored in the public
 * fields, while the parameterized ones overwrite those fields first.
 */
using UnityEngine;
using System.Collections;

public class GoeMixedMoviePolygon : MonoBehaviour {

	public bool mainAutoStart		= true;

	public Renderer targetRenderer;
	public Color mainInitColor;
	public float mainDelayTime;
	public float mainFadeInTime;
	public Color mainFadeInColor;
	public float mainWaitTime;
	public float mainFadeOutTime;
	public Color mainFadeOutColor;
	/// <summary>
	/// Cached by StartMainAnimation and used only when a phase has no fade time, so the color is
	/// written straight to the material instead of tweened.
	/// </summary>
	private	Material	mainMaterial;

	public bool addEffectAutoStart 	= true;
	public Renderer addEffectRenderer;
	public Color addEffectInitColor;
	public float addEffectDelayTime;
	public float addEffectFadeInTime;
	public Color addEffectFadeInColor;
	public float addEffectWaitTime;
	public float addEffectFadeOutTime;
	/// <summary>
	/// Multiplies only the RGB of the flash's fade-in color, and alpha is forced to 1; with power
	/// 2, a fade-in color of (0.5, 0.2, 0.1) becomes (1.0, 0.4, 0.2, 1).
	/// </summary>
	public float addEffectPower		= 1.0f;

	private	Material	addEffectMaterial;


	void Awake () 
	{
		if (targetRenderer) {
			// Awake runs before Start, so the initial colors are in place before either sequence
			// can begin; reading .material gives this renderer its own material instance.
			targetRenderer.material.color = mainInitColor;
		}
		if ( addEffectRenderer ) {
			addEffectRenderer.material.color = addEffectInitColor;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		if ( mainAutoStart ) {
			StartMainAnimation(mainDelayTime, mainFadeInTime, mainWaitTime, mainFadeOutTime);
		}
		if ( addEffectAutoStart ) {
			StartFlashAnimation(addEffectDelayTime, addEffectFadeInTime, addEffectWaitTime, addEffectFadeOutTime, addEffectPower);
		}
	}




	/// <summary>
	/// Stores the given timings in the public fields before starting, so a later parameterless call
	/// replays them; with no target renderer nothing is stored or started.
	/// </summary>
	public void	StartMainAnimation(float delayTime, float fadeInTime, float waitTime, float fadeOutTime)
	{
		if ( targetRenderer == null) {
			return;
		}

		mainDelayTime		= delayTime;
		mainFadeInTime		= fadeInTime;
		mainWaitTime		= waitTime;
		mainFadeOutTime	= fadeOutTime;

		mainMaterial		= targetRenderer.material;

		StartCoroutine( startMain() );
	}

	public void	StartMainAnimation()
	{
		if ( targetRenderer == null) {
			return;
		}

		mainMaterial		= targetRenderer.material;

		StartCoroutine( startMain() );
	}

	IEnumerator startMain()
	{
		// A phase runs only when its time is strictly positive, so a zero or negative delay or
		// wait is skipped with no frame spent.
		if ( 0 < mainDelayTime ) {
			yield return new WaitForSeconds( mainDelayTime );
		}

		if ( 0 < mainFadeInTime ) {
			iTween.ColorTo(targetRenderer.gameObject, iTween.Hash("color", mainFadeInColor, "easetype", iTween.EaseType.linear, "time", mainFadeInTime));
			// The wait equals the tween time, so the hold phase starts only after the fade-in
			// tween has had time to finish.
			yield return new WaitForSeconds( mainFadeInTime );
		} else {
			// With no fade-in time the color jumps at once, and the coroutine continues in the
			// same frame.
			mainMaterial.color	= mainFadeInColor;
		}

		if ( 0 < mainWaitTime ) {
			yield return new WaitForSeconds( mainWaitTime );
		}

		if ( 0 < mainFadeOutTime ) {
			iTween.ColorTo(targetRenderer.gameObject, iTween.Hash("color", mainFadeOutColor, "easetype", iTween.EaseType.linear, "time", mainFadeOutTime));
			yield return new WaitForSeconds( mainFadeOutTime );
		} else {
			mainMaterial.color	= mainFadeOutColor;
		}
	}





	/// <summary>
	/// The default addPower of 1.0 leaves the fade-in color's RGB unchanged; the given value is
	/// kept in addEffectPower for later parameterless replays.
	/// </summary>
	public void	StartFlashAnimation(float delayTime, float fadeInTime, float waitTime, float fadeOutTime, float addPower = 1.0f)
	{
		if ( addEffectRenderer == null ) {
			return;
		}

		addEffectDelayTime		= delayTime;
		addEffectFadeInTime		= fadeInTime;
		addEffectWaitTime		= waitTime;
		addEffectFadeOutTime	= fadeOutTime;
		addEffectPower			= addPower;

		addEffectMaterial		= addEffectRenderer.material;

		StartCoroutine( startFlash() );
	}


	public void	StartFlashAnimation()
	{
		if ( addEffectRenderer == null ) {
			return;
		}

		addEffectMaterial		= addEffectRenderer.material;

		StartCoroutine( startFlash() );
	}


	IEnumerator startFlash()
	{
		if ( 0 < addEffectDelayTime ) {
			yield return new WaitForSeconds( addEffectDelayTime );
		}

		if ( 0 < addEffectFadeInTime ) {
			// The target is built from the fade-in color scaled by addEffectPower with alpha fixed
			// at 1, the same value the instant branch below writes.
			iTween.ColorTo(addEffectRenderer.gameObject, iTween.Hash("color", new Color(addEffectFadeInColor.r * addEffectPower, addEffectFadeInColor.g * addEffectPower, addEffectFadeInColor.b * addEffectPower, 1.0f), "easetype", iTween.EaseType.linear, "time", addEffectFadeInTime));
			yield return new WaitForSeconds( addEffectFadeInTime );
		} else {
			addEffectMaterial.color	= new Color(addEffectFadeInColor.r * addEffectPower, addEffectFadeInColor.g * addEffectPower, addEffectFadeInColor.b * addEffectPower, 1.0f);
		}

		if ( 0 < addEffectWaitTime ) {
			yield return new WaitForSeconds( addEffectWaitTime );
		}

		if ( 0 < addEffectFadeOutTime ) {
			// The flash has no fade-out color field, so it always ends at opaque black, whether it
			// is tweened or set at once.
			iTween.ColorTo(addEffectRenderer.gameObject, iTween.Hash("color", new Color(0.0f, 0.0f, 0.0f, 1.0f), "easetype", iTween.EaseType.linear, "time", addEffectFadeOutTime));
			yield return new WaitForSeconds( addEffectFadeOutTime );
		} else {
			addEffectMaterial.color	= new Color(0.0f, 0.0f, 0.0f, 1.0f);
		}
	}
}
