/*
 * Switches a sprite between the on and off sprite name and scale on each OnPress message. It
 * starts in the off state and finds the sprite in Start.
 */
using UnityEngine;

public class GoeImageChangeButtonSprite : MonoBehaviour
{
	public string onName;
	public string offName;
	public Vector3 onScale;
	public Vector3 offScale;

	UISprite uiSprite;

	bool isPress = false;

	void Start()
	{
		uiSprite = this.gameObject.GetComponent<UISprite>();
	}
	
	void OnPress()
	{
		if( isPress == false )
		{
			isPress = true;
			uiSprite.spriteName = onName;
			this.transform.localScale = onScale;
		}
		else
		{
			isPress = false;
			uiSprite.spriteName = offName;
			this.transform.localScale = offScale;
		}
	}
}
