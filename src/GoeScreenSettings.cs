/*
 * Screen settings menu: back runs the base handler and Reverse unless a popup is shown or
 * IsPlayPerform is true. The two taps set nextOtherType to screen rotation or frame rate before
 * calling Forward.
 */
using UnityEngine;

public class GoeScreenSettings : GoeOtherBase
{
	public GoeScreenSettings()
	{

	}

	void OnEnable() {
		BriterenInputManager.inputBackButtonEvent += TapBackButton;
	}
	
	void OnDisable() {
		BriterenInputManager.inputBackButtonEvent -= TapBackButton;
	}
	
	/**************/
	/* 戻るボタン */
	/**************/
	public override void TapBackButton()
	{
		if(GoePopUpManager.Instance.CheckDrawPopUp()) {
			return ;
		}
		if(IsPlayPerform()) {
			return;
		}
		
		base.TapBackButton();
		Reverse();
	}

	public override void ProcessStart()
	{

	}
	
	void TapScreenRotation()
	{
		nextOtherType = GoeOtherBase.OTHER_TYPE.OT_OPTION_SCREEN_ROTATION;
		Forward();
	}

	void TapFrameRate()
	{
		nextOtherType = GoeOtherBase.OTHER_TYPE.OT_FRAME_RATE;
		Forward();
	}
}
