/*
 * Option menu screen: the back action runs the base handler and Reverse unless a popup is shown or
 * IsPlayPerform is true. Each menu tap stores its target screen type in nextOtherType and then
 * calls Forward.
 */
using UnityEngine;

public class GoeOptionTop : GoeOtherBase
{
	public GoeOptionTop()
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
	
	/****************/
	/* メニューボタン */
	/****************/

	// サウンド
	void TapSound()
	{
		nextOtherType = GoeOtherBase.OTHER_TYPE.OT_OPTION_SOUND;
		Forward();
	}

	// スクリーンサイズ
	void TapScreenSettings()
	{
		nextOtherType = GoeOtherBase.OTHER_TYPE.OT_SCREEN_SETTINGS;
		Forward();
	}

	void TapNoticeSettings()
	{
		nextOtherType = GoeOtherBase.OTHER_TYPE.OT_NOTICE_SETTINGS;
		Forward();
	}
	
	
}
