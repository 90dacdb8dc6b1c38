/*
 * Collection panel that reverses to its previous panel when the device back button is pressed with
 * no popup shown. It listens to the back event only while enabled, and unlike the credit panel it
 * plays no back sound.
 */
using UnityEngine;
using NorvaLix;
using GoeResultBefore;

public class GoeOtherCollection : GoeOtherBase {

	private void OnEnable () {
		BriterenInputManager.inputBackButtonEvent += this.TapBackButton;
	}
	
	private void OnDisable () {
		BriterenInputManager.inputBackButtonEvent -= this.TapBackButton;
	}
	
	// TapBackButton
	public override void TapBackButton() {
		
		//ポップアップ表示中は何も行わない
		if( GoePopUpManager.Instance.CheckDrawPopUp() ) { return; }
		
		Reverse();
	}

}
