/*
 * Shows one tab button with a selected look (taller sprite, collider off) or an unselected look
 * (shorter sprite, collider on). Init sets the look and fills the label from tabID, and a tap
 * passes tabID to the parent list's TapTab.
 */
using UnityEngine;

public class GoeEventStageTab : MonoBehaviour
{
	public int tabID = 0;
	public bool tabEnable = false;
	public GoeEventStageList parent;
	[SerializeField] private UISprite spriteBG;
	[SerializeField] private BoxCollider buttonColider;
	private const string SPRITE_ENABLE = "bt_if_tab_b";
	private const string SPRITE_DISABLE = "bt_if_tab_a";
	private const float SCALE_ENABLE = 54f;
	private const float SCALE_DISABLE = 48f;
	public int TEXT_ID_EVENT = 2002308;
	public int TEXT_ID_JOB = 2002309;
	public int TEXT_ID_MAIN = 2002310;
	[SerializeField] private UILabel labelButtonText;

	public GoeEventStageTab ()
	{
	}

	public void SetEnable () 
	{
		this.spriteBG.spriteName = SPRITE_ENABLE;
		// Only the y scale changes, so the tab grows to 54 and keeps its x and z.
		Vector3 _scale = this.spriteBG.transform.localScale;
		_scale.y = SCALE_ENABLE;
		this.spriteBG.transform.localScale = _scale;

		// Turning the collider off keeps the selected tab from being tapped again.
		this.buttonColider.enabled = false;
	}


	public void SetDisable () 
	{
		this.spriteBG.spriteName = SPRITE_DISABLE;
		Vector3 _scale = this.spriteBG.transform.localScale;
		_scale.y = SCALE_DISABLE;
		this.spriteBG.transform.localScale = _scale;

		this.buttonColider.enabled = true;
	}

	public void Init ()
	{
		// With no argument the tab starts unselected.
		this.Init (false);
	}


	public void Init (bool enable) 
	{
		this.tabEnable = enable;
		if (enable == true) {
			SetEnable ();
		} else {
			SetDisable ();
		}
		// Only tabID 0, 1 and 2 set the label text, and any other ID leaves it unchanged.
		switch (this.tabID) {
		
			case 0:
				this.labelButtonText.text = GoeDataTableManager.Instance.GetText (this.TEXT_ID_EVENT);
				break;
		
			case 1:
				this.labelButtonText.text = GoeDataTableManager.Instance.GetText (this.TEXT_ID_JOB);
				break;
		
			case 2:
				this.labelButtonText.text = GoeDataTableManager.Instance.GetText (this.TEXT_ID_MAIN);
				break;
		}
	}

	public void TapButton ()
	{
		// With no parent set, a tap does nothing.
		if( this.parent != null)
		{
			this.parent.TapTab( this.tabID );
		}
	}

	public void SetActive (bool value)
	{
		this.gameObject.SetActive( value );
	}

}
