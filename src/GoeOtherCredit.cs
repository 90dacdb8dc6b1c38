/*
 * Credit panel. While enabled, the back button plays the back sound and reverses to the previous
 * panel, unless a popup or a transition performance is active.
 */
using UnityEngine;

public class GoeOtherCredit : GoeOtherBase {

	private void OnEnable () {
		BriterenInputManager.inputBackButtonEvent += this.TapBackButton;
	}
	
	private void OnDisable () {
		BriterenInputManager.inputBackButtonEvent -= this.TapBackButton;
	}
	
	// TapBackButton
	public override void TapBackButton() {
		// ポップアップが表示されているか
		if (GoePopUpManager.Instance.CheckDrawPopUp() == true) {
			return;
        }
        
        // 演出再生中は何もしない
		if(IsPlayPerform()) {
			return;
		}

		base.TapBackButton();
		Reverse();
	}

}
