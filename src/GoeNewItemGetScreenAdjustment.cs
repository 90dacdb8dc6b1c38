/*
 * Sets the item-get screen's position tween endpoints and a uniform scale from the scene manager's
 * screen orientation, once, when the object wakes.
 */
using UnityEngine;

public class GoeNewItemGetScreenAdjustment : MonoBehaviour {
	public TweenPosition tween = null;
	public float hScale;
	public Vector3 hFrom;
	public Vector3 hTo;
	public float vScale;
	public Vector3 vFrom;
	public Vector3 vTo;
	
	//=========================================================================
	//	初期化
	//=========================================================================
	void Awake(){
		// Runs in Awake so the tween endpoints and the scale are set before any Start or Update on
		// this object.
		Adjustment();
	}

	//=========================================================================
	//	調整
	//=========================================================================
	void Adjustment(){
		// Any orientation other than HORIZONTAL gets the vertical values.
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ){
			tween.from = hFrom;
			tween.to   = hTo;
			// The same factor on all three axes keeps proportions; for example, an hScale of 0.8
			// gives (0.8, 0.8, 0.8).
			gameObject.transform.localScale = new Vector3( hScale, hScale, hScale );
		}else{
			tween.from = vFrom;
			tween.to   = vTo;
			gameObject.transform.localScale = new Vector3( vScale, vScale, vScale );
		}
	}
}
