/*
 * Attaches a small buff badge to a given transform. It picks a position by event or normal layout
 * and sets a tween that moves the badge 10 units upward. The sprite is chosen by type.
 */
using UnityEngine;

public class GoeBuffIcon : MonoBehaviour
{
	public  UISprite BuffIcon;
	public TweenPosition BuffTween;	
	
	void Awake()
	{
		BuffIcon.enabled = false;
		BuffTween.enabled = false;
	}
	
	public void SetBuffIcon(Transform _trans, int _type, bool isEvent)
	{
		this.transform.parent = _trans;
		if(isEvent)
			this.transform.localPosition = new Vector3(-120f, 160f, -500f);
		else
			this.transform.localPosition = new Vector3(-75f, 75f, -500f);
		this.transform.localScale = new Vector3(80f, 80f, 1f);
		
		if(isEvent)
		{
			BuffTween.from = new Vector3(-120f, 160f, -500f);
			BuffTween.to   = new Vector3(-120f, 170f, -500f);
		}
		else
		{
			BuffTween.from = new Vector3(-75f, 75f, -500f);
			BuffTween.to   = new Vector3(-75f, 85f, -500f);
		}
		
		BuffIcon.enabled = true;
		BuffTween.enabled = true;
		
		// Type 0 shows the coin sprite; any other value shows the drop sprite.
		if(_type == 0)
			BuffIcon.spriteName = "ic_up_coin01";
		else
			BuffIcon.spriteName = "ic_up_drop01";
		
	}
}
