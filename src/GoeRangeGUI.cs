/*
 * Records the largest child-sprite X and Y scales for this transform, or a fixed 300 by 150 when
 * isSPrite is false. isActive reports visibility from the sprite that set a maximum or from Icon.
 * It also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GoeRangeGUI : MonoBehaviour 
{
	public Transform GUITrans;
	public float xScale;
	public float yScale;
	public GameObject Icon;
	public UISprite ScaleSprite;
	public bool isTop;
	public bool isSPrite = true;

	public void ClearMaxScale()
	{
		GUITrans = null;
		xScale = 0;
		yScale = 0;
		Icon = null;
	}

	public void CheckMaxScale()
	{
		GUITrans = transform;
		if( isSPrite == true )
		{	
			UISprite[] us =  GetComponentsInChildren<UISprite>();
			for(var i=0; i < us.Length; ++i)
			{
				// The maximums are not reset here, so call ClearMaxScale first to scan again from
				// zero. ScaleSprite ends as the last sprite that raised either maximum.
				if( xScale < us[i].transform.localScale.x )
				{
					xScale = us[i].transform.localScale.x;
					ScaleSprite = us[i];
				
				}
				if( yScale < us[i].transform.localScale.y )
				{
					yScale = us[i].transform.localScale.y;
					ScaleSprite = us[i];
				}
			}
		}
		else
		{
			xScale = 300;
			yScale = 150;
		}
	}

	public bool isActive()
	{
		bool check = false;
		if( isSPrite == true )
		{	
			check = ScaleSprite.enabled;
		}
		else
		{
			check = Icon.activeSelf;
		}
		return check;
	}
}
