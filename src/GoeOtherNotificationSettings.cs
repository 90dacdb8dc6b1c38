/*
 * Notification settings screen: ProcessStart loads three checkboxes from GoeOptionSettings, and
 * the back action writes their states back before the base handler and Reverse run.
 */
using UnityEngine;

public class GoeOtherNotificationSettings : GoeOtherBase
{
	public UICheckbox mSearchEnd;
	public UICheckbox mTreasureChallenge;
	public UICheckbox mCPFull;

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
		// Settings are saved only when back is not blocked, so a back ignored because of a popup
		// or IsPlayPerform leaves them unsaved.
		if(GoePopUpManager.Instance.CheckDrawPopUp()) {
			return ;
		}
		if(IsPlayPerform()) {
			return;
		}
		
		//設定を保存
		GoeOptionSettings.Instance.SetNoticeOtherSearchEnd(mSearchEnd.isChecked);
		GoeOptionSettings.Instance.SetNoticeTreasureChallenge(mTreasureChallenge.isChecked);
		GoeOptionSettings.Instance.SetNoticeCPFull(mCPFull.isChecked);
		base.TapBackButton();
		Reverse();
	}

	public override void ProcessStart()
	{
		mSearchEnd.isChecked = GoeOptionSettings.Instance.GetNoticeOtherSearchEnd();
		mTreasureChallenge.isChecked = GoeOptionSettings.Instance.GetNoticeTreasureChallenge();
		mCPFull.isChecked = GoeOptionSettings.Instance.GetNoticeCPFull();
	}
	
}
