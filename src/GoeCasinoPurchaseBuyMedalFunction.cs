/*
 * Handles the controls for the medal-buying panel. The count is kept on BridgeController as
 * BuyMedalNum and is clamped to 0 through MaxBuyMedalNum after every change. The implementation's
 * labels and slider are then refreshed.
 */
using UnityEngine;

public class GoeCasinoPurchaseBuyMedalFunction : GoeCasinoPurchaseFunction {

	public GoeCasinoPurchaseBuyMedalFunction(BriterenCasinoPurchaseImplementation _impl, GoeCasinoPurchase _purchase) : base(_impl, _purchase) {}

	public void TapArrowButton(GameObject gameobject) {
		string str = gameobject.name.Replace("ArrowButton", string.Empty);
		
		if(str == "R") {
			CasinoPurchase.BridgeController.BuyMedalNum++;
		}
		else {
			CasinoPurchase.BridgeController.BuyMedalNum--;
		}
		
		BuyMedalNumRangeCheck();
		UpdateBuyMedalLabel();
	}
	
	public void OnSliderUseNumberChange(float val) {
		// A slider value of 0.5 with a maximum of 10 gives 5.
		CasinoPurchase.BridgeController.BuyMedalNum = Mathf.RoundToInt(val * CasinoPurchase.BridgeController.MaxBuyMedalNum);
		
		BuyMedalNumRangeCheck();
		UpdateBuyMedalLabel();
	}
		
	private void BuyMedalNumRangeCheck() {
		if(CasinoPurchase.BridgeController.BuyMedalNum < 0) CasinoPurchase.BridgeController.BuyMedalNum = 0;
		if(CasinoPurchase.BridgeController.BuyMedalNum > CasinoPurchase.BridgeController.MaxBuyMedalNum) CasinoPurchase.BridgeController.BuyMedalNum = CasinoPurchase.BridgeController.MaxBuyMedalNum;
	}
	
	private void UpdateBuyMedalLabel() {
		// The implementation passed to the constructor must be a
		// GoeCasinoPurchaseBuyMedalImplementation, or this cast throws.
		GoeCasinoPurchaseBuyMedalImplementation buyMedalImpl = (GoeCasinoPurchaseBuyMedalImplementation)impl;
		buyMedalImpl.UpdateBuyMedalLabel();
		buyMedalImpl.UpdateUseCoinLabel();
		buyMedalImpl.UpdateBuyMedalmNumSlider();
	}
}
