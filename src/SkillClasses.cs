using System;
using System.Linq;
using UnityEngine;

public class BriterenSingekiWire : MonoBehaviour {
	public float hookOffsetX = 25f;
	public float hookSize;
	public bool hookBillboard;
	public string wireStartAnimationName = "13820000_wire_start";
	public string wireEndAnimationName = "13820000_wire_end";
	public float wireBaseLength = 10f;
	public Animation myAnimation;
	public Transform myTransform;
	public Renderer myRenderer;
	public Transform wireScalingTarget;
	public float wireStartAnimationTime = 0.2f;
	public float wireStartAnimationSpeed = 1f;
	public float wireEndAnimationTime = 0.1f;
	public bool wireLinking;
	public Vector3 wireTargetPosition;
	public Transform wireTarget;
	public float wireTargetOffsetLength;
	public Vector2 textureTiling = new Vector2(1f,1f);
	public bool useStretchTextureTiling;
	public Transform hookNode;
	public Transform hookBodyTransform;
	public Renderer hookRenderer;

	/// <summary>
	/// Hides both renderers and clears wireLinking, so UpdateWire neither stretches nor aims the
	/// wire until StartWireAnimation shows it.
	/// </summary>
	private void Awake () {
		dispWire(false);
	}


	public void ClearTarget() {
		wireTarget = null;
	}


	public void UpdateWire(float bodyscl) {
		if(wireTarget) {
			wireTargetPosition = wireTarget.position;
			// The target's x is replaced by hookOffsetX, so the wire always ends in that fixed x
			// plane, whatever the target's real x is.
			wireTargetPosition.x = hookOffsetX;
		}

		if(wireLinking) {
			Vector3 offsetVec = Vector3.zero;
			// A non-zero offset moves the end point along the line from this object toward the
			// target; a positive value goes beyond the target.
			if(Mathf.Abs(wireTargetOffsetLength) >= 0.01f) {
				Vector3 vec = wireTargetPosition - myTransform.position;
				vec.Normalize();
				vec *= wireTargetOffsetLength;
				offsetVec = vec;
			}

			updateTargetPosition(wireTargetPosition + offsetVec, bodyscl);
		}

		if(hookNode && hookBodyTransform) {
			hookBodyTransform.position = hookNode.position;
		}
	}


	public void StartWireAnimation () {
		if(myAnimation) {
			SetAnimationSpeed(1f);
			if(!String.IsNullOrEmpty(wireStartAnimationName)) {
				myAnimation[wireStartAnimationName].speed = wireStartAnimationSpeed;
				myAnimation.Play(wireStartAnimationName);
			}
			// Cancels any hide still queued by an earlier EndWireAnimation, so a restarted wire is
			// not switched off by it.
			CancelInvoke("dispOffWire");
			dispWire(true);
		}
	}


	public void EndWireAnimation () {
		EndWireAnimation(1f, 0f);
	}


	public void EndWireAnimation (float speed, float time) {
		// Does nothing while the wire is hidden.
		if(!wireLinking) {
			return;
		}

		if(myAnimation && !String.IsNullOrEmpty(wireEndAnimationName)) {
			myAnimation[wireEndAnimationName].speed = speed;
			myAnimation.Play(wireEndAnimationName);
		}
		// A time of zero or less, as the parameterless overload passes, falls back to
		// wireEndAnimationTime.
		if(time > 0f) {
			Invoke ("dispOffWire", time);
		}
		else {
			Invoke ("dispOffWire", wireEndAnimationTime);
		}
	}


	private void updateTargetPosition(Vector3 pos, float bodyscl) {
		Vector3 vec = pos - myTransform.position;
		float dist = vec.magnitude;
		myTransform.LookAt(pos);
		// Example: with distance 22, hookSize 2, bodyscl 1 and wireBaseLength 10, val is (22 - 2)
		// / 10 = 2, doubling the z scale; the clamp keeps it positive when the target is inside
		// the hook size.
		dist = Mathf.Max(dist - (hookSize * bodyscl), 0.01f);
		float val = dist / (wireBaseLength * bodyscl);
		wireScalingTarget.localScale = new Vector3(1f, 1f, val);
		if(useStretchTextureTiling && myRenderer) {
			// Tiling grows with val, so the texture repeats along the wire instead of stretching.
			myRenderer.material.mainTextureScale = new Vector2(textureTiling.x * val, 1f);
		}

		if(hookBillboard) {
			Vector3 bill = wireScalingTarget.forward;
			// Dropping x projects the wire's direction onto the y-z plane; the hook is not turned
			// when z is almost zero.
			bill.x = 0f;
			if(Mathf.Abs(bill.z) > 0.001f) {
				bill.Normalize();
				Vector3 pos1 = hookBodyTransform.position;
				hookBodyTransform.LookAt(pos1 + bill);
			}
		}
	}


	private void dispWire(bool sw) {
		if(myRenderer) {
			myRenderer.enabled = sw;
		}
		if(hookRenderer) {
			hookRenderer.enabled = sw;
		}

		wireLinking = sw;
	}


	private void dispOnWire() {
		dispWire(true);
	}


	private void dispOffWire() {
		dispWire(false);
	}


	public void SetAnimationSpeed(float speed) {
		// Zero or negative speeds become 0.0001.
		speed = Mathf.Max(speed, 0.0001f);
		if(myAnimation) {
			foreach(AnimationState state in myAnimation) {
				state.speed = speed;
			}
		}
	}
}


public class BriterenSkillOnceDisplay : MonoBehaviour {
}
