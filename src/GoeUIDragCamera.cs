using UnityEngine;

/// <summary>
/// Moves a list's camera with the drags of the items that forward their presses and drags to it.
/// </summary>
public class GoeUIDragCamera : MonoBehaviour
{
	public Transform cameraTransform;
	public Vector2 scale = Vector2.one;

	private bool pressed = false;

	public void OnPress(bool isPressed)
	{
		pressed = isPressed;
	}

	public void OnDrag(Vector2 delta)
	{
		if (!pressed || cameraTransform == null) return;

		cameraTransform.localPosition -= new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
	}
}
