/*
 * Back-only screen: while enabled it listens for the back-button event, and unless a popup is
 * shown or IsPlayPerform is true it runs the base back handler and then Reverse.
 */
using UnityEngine;

public class GoeCopyRight : GoeOtherBase
{
	public GoeCopyRight()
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
}
