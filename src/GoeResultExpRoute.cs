/*
 * Shows a route sprite after an optional delay, fades it in, and tints it with a master TweenColor
 * while enabled. Once the parent's cut-in animation stops, it fades the sprite out again.
 */
using UnityEngine;
using System.Collections;

public class GoeResultExpRoute : MonoBehaviour {
	
	[SerializeField]
	private GoeResultIconController parentController = null;
	[SerializeField]
	private GameObject objectRoute = null;
	private TweenColor routeTC = null;
	private UISprite spriteRoute = null;
	
	[SerializeField]
	private TweenColor TC_MASTER = null;
	private bool isEnable = false;
	
	private void Awake() 
	{
		if( routeTC == null ) {
			routeTC = objectRoute.GetComponent<TweenColor>();
		}
		if( spriteRoute == null ) {
			spriteRoute = objectRoute.GetComponent<UISprite>();
		}
		if( spriteRoute != null ) {
			// Start fully transparent so the route stays hidden until Enable runs.
			spriteRoute.alpha = 0;
		}
	}
	
	private void Update() {
		if( isEnable && TC_MASTER != null ) 
		{
			// Only RGB is copied, so the sprite's own alpha, driven by the fade tweens, is kept.
			spriteRoute.color	= new Color(TC_MASTER.color.r, TC_MASTER.color.g, TC_MASTER.color.b, spriteRoute.color.a);
		}
	}
	
	public void Enable() {
		Enable(0);
	}
	public void Enable(float wait) {
		isEnable = true;
		StartCoroutine(PlayRoute(wait));
	}
	
	private IEnumerator PlayRoute(float wait)
	{
		yield return new WaitForSeconds(wait);
		
		objectRoute.SetActiveRecursively(true);
		SetAlpha(1, 0.25f);
		
		yield return new WaitForSeconds(0.9f);
		
		// After the 0.25 s fade-in and a 0.9 s hold, check once per frame until the cut-in
		// finishes.
		while(parentController.cutInController.IsAnimation()) 
		{
			yield return new WaitForEndOfFrame();
		}
		Disable();
	}
	
	public void Disable() {
		isEnable = false;
		
		SetAlpha(0, 0.15f);
	}
	
	private void SetAlpha(float alpha, float duration)
	{
		// Tweening from the current colour lets a fade that is interrupted continue from its
		// present alpha.
		routeTC.from 	= spriteRoute.color;
		routeTC.to 		= new Color(spriteRoute.color.r, spriteRoute.color.g, spriteRoute.color.b, alpha);
		routeTC.duration= duration;
		routeTC.style	= UITweener.Style.Once;
		routeTC.Play(true);
		routeTC.Reset();
	}
}
