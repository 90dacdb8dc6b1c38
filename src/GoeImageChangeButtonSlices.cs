/*
 * Switches a sliced sprite between the on and off sprite name and scale on each OnPress message.
 * It starts in the off state and finds the sprite in Start.
 */
using UnityEngine;

public class GoeImageChangeButtonSlices : MonoBehaviour
{
	public string onName;
	public string offName;
	public Vector3 onScale;
	public Vector3 offScale;

	UISlicedSprite uiSlicedSprite;

	bool isPress = false;

	void Start()
	{
		uiSlicedSprite = this.gameObject.GetComponent<UISlicedSprite>();
	}
	
	void OnPress()
	{
		if( isPress == false )
		{
			isPress = true;
			uiSlicedSprite.spriteName = onName;
			this.transform.localScale = onScale;
		}
		else
		{
			isPress = false;
			uiSlicedSprite.spriteName = offName;
			this.transform.localScale = offScale;
		}
	}
}
