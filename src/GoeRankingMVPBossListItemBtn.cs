/*
 * Forwards presses and drags to the parent drag camera; a release is forwarded only after nonzero
 * accumulated drag.
 */
using UnityEngine;

public class GoeRankingMVPBossListItemBtn : MonoBehaviour 
{
	public GoeUIDragCamera parentUIDragCamera;
	private Vector2 deltaSum = Vector2.zero;

	void OnClick()
	{
		// ドラッグ履歴がある場合は、クリック判定無視といたします
	}
	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			deltaSum = Vector2.zero;
			parentUIDragCamera.OnPress(isPressed);
		}
		else if(deltaSum.magnitude != 0.0f)
		{
			// ドラッグ履歴がある場合のみ
			parentUIDragCamera.OnPress(isPressed);
		}
	}
	void OnDrag(Vector2 delta)
	{
		// This is a summed vector, so drags that exactly cancel count as no drag.
		deltaSum += delta;
		parentUIDragCamera.OnDrag(delta);
	}
}
