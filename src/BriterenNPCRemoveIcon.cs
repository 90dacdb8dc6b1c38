/*
 * Relays icon clicks and presses to a target object through SendMessage, using the method names
 * set beforehand by SetIconClick and SetIconDown.
 */
using UnityEngine;

public class BriterenNPCRemoveIcon : MonoBehaviour {

	private GameObject ClickTarget;
	private GameObject DownTarget;
	
	private string ClickFunctionName;
	private string DownFunctionName;
	
	public void SetIconClick(GameObject _target, string _function) {
		ClickTarget = _target;
		ClickFunctionName = _function;
	}
	
	public void SetIconDown(GameObject _target, string _function) {
		DownTarget = _target;
		DownFunctionName = _function;
	}

	public void ClickIcon() {
		if (ClickTarget != null) { Send(ClickTarget, ClickFunctionName); }
	}

	public void PressIcon() {
		if (DownTarget != null) { Send(DownTarget, DownFunctionName); }
	}
	
	private void Send(GameObject _target, string _function) {
		if ( string.IsNullOrEmpty(_function) ) { return; }
		if (_target == null) { return; }
		// Passes the icon's own GameObject as the argument; a target that lacks the method is
		// ignored instead of raising an error.
		_target.SendMessage(_function, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
