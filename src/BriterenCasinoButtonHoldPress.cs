/*
 * Turns a held press into a repeated message. A press sends functionNamePress to target at once,
 * and while held, Update resends it every interval seconds as long as the pointer stays inside
 * boxColider's rectangle. Release, leaving the rectangle or pausing the app sends
 * functionNameRelease and ends the hold.
 */
using UnityEngine;

public class BriterenCasinoButtonHoldPress : MonoBehaviour {
	[SerializeField]
	private UIAnchor	uiAnchor;
	[SerializeField]
	private BoxCollider	boxColider;
	[SerializeField]
	private GameObject	target;

	[SerializeField]
	private string		functionNamePress;

	[SerializeField]
	private string		functionNameRelease;

	private	bool		isPress;
	private float		nextTime;
	[SerializeField]
	private float		interval = 0.0333f;

	public void		SetUIAnchor( UIAnchor _UIAnchor)	{ uiAnchor = _UIAnchor; }
	public float GetInterval() { return interval; }

	void OnApplicationPause( bool pause ) {
		if( false == Application.isPlaying ) {
			return;
		}
		if( pause ) {
			PressCancel();
		}
	}

	public void Update () {
		if( isPress ) {
			// realtimeSinceStartup keeps counting when timeScale is zero, so repeats go on while
			// the game clock is stopped.
			if( nextTime < Time.realtimeSinceStartup ) {
				nextTime = Time.realtimeSinceStartup + interval;

				if( IsBoxHit() ) {
					SendEventPress();
				} else {
					PressCancel();
				}
			}	
		}
	}

	private void OnPress( bool _pressed ) {
		isPress = _pressed;
		if( isPress ) {
			SendEventPress();
			nextTime = Time.realtimeSinceStartup + interval;
		} else {
			SendEventRelease();
		}
	}

	/// <summary>
	/// Only x and y of the pointer's world position, taken through the UI camera, are compared with
	/// the collider bounds, edges included; depth is ignored.
	/// </summary>
	private bool IsBoxHit() {

		Vector3 posS = GoeSceneManager.Instance.UICamera.ScreenToWorldPoint( Input.mousePosition );

		if(  boxColider.bounds.min.x <= posS.x ) {
			if( posS.x <= boxColider.bounds.max.x ) {
				if( boxColider.bounds.min.y <= posS.y ) {
					if( posS.y <= boxColider.bounds.max.y ) {
						return true;
					}
				}
			}
		}
		return false;
	}

	private void SendEventPress() {
		if( null == target ) {
			return;
		}

		if( string.IsNullOrEmpty( functionNamePress ) ) {
			return;
		}

		// DontRequireReceiver means a target with no matching handler raises no error; the
		// sender's own gameObject is passed as the argument.
		target.SendMessage( functionNamePress, gameObject, SendMessageOptions.DontRequireReceiver );
	}

	private void SendEventRelease() {
		if( null == target ) {
			return;
		}

		if( string.IsNullOrEmpty( functionNameRelease ) ) {
			return;
		}

		target.SendMessage( functionNameRelease, gameObject, SendMessageOptions.DontRequireReceiver );
	}

//	--- Function

	public void PressCancel() {
		SendEventRelease();
		isPress = false;
	}
}
