/*
 * Shows or hides a boss-wave banner. StartEvent with disp true snaps the scroll child to the entry
 * tween's start, tilts this object by a fixed or random Z angle and plays the entry tween.
 * FinishIn then hands over from the entry tween to the looping tween.
 */
using UnityEngine;
using System.Collections;

public class GoeWaveBossGUI : MonoBehaviour {
	public TweenPosition posInTween;
	public TweenPosition posLoopTween;
	
	public Transform scrollTransform;
	public float rotationBase;
	public float rotationMin;
	public float rotationMax;

	void Awake(){
		// Starts hidden until StartEvent is called with disp true.
		gameObject.SetActiveRecursively( false );
	}
	
	
	public void StartEvent( bool disp, bool randang ){
		if(disp == false){
			gameObject.SetActiveRecursively( false );
			return;
		}
		
		gameObject.SetActiveRecursively( true );

		if(scrollTransform){
			if(posInTween){
				scrollTransform.localPosition = posInTween.from;
			}
			
			if( randang ){
				// Float Random.Range, so any angle from rotationMin to rotationMax can be picked.
				float randangf = Random.Range( rotationMin, rotationMax );
				transform.localRotation = Quaternion.Euler( 0.0f, 0.0f , randangf );
			} else {
				transform.localRotation = Quaternion.Euler( 0.0f, 0.0f , rotationBase );
			}
		}
		
		if(posInTween){
			posInTween.enabled = true;
			posInTween.Reset();
			posInTween.Play( true );
		}
		
		if(posLoopTween){
			posLoopTween.enabled = false;
		}
	}
	
	private void FinishIn(){
		posInTween.enabled = false;
	
		if(posLoopTween){
			posLoopTween.enabled = true;
			posLoopTween.Reset();
			posLoopTween.Play( true );
		}
	}
	
	
	IEnumerator bossEvent()
	{
		yield break;
	}
}
