/*
 * Lets the player pick how many of one casino prize to exchange, using arrow buttons, a slider or
 * a number reel. The count is kept within 0 and PossibleExChangeNum, which is the smallest of what
 * the player's medals can pay for, the 9999 cap and the prize's remaining stock. Every input path
 * clamps the count the same way and then refreshes the slider, the medal total and the number
 * label. OK with a count of zero opens a popup and leaves the dialog open. Any other close hands
 * the result to GoeCasinoPrizeExChange, which can read the count through GetExChangeNum.
 */
using UnityEngine;

public class GoeCasinoPrizeExChangeNumSelectDialog : MonoBehaviour {
	public UILabel NeedMedalLabel;
	public UILabel UseMedalLabel;
	public UILabel ItemName;
	public UILabel InputLabel;
	public UISprite IconSprite;
    public UISprite SubIcon;
    public GoeCasinoPrizeExChange PrizeExChange;
	public TweenPosition tPosition;
	public UISlider ItemNumSetSlider;
	public GoeDramReel DramReel;

	private PrizeInfo Info;
	private int ExChangeNum = 1;
	private int MaxExChangeNum = 9999;
	private int PossibleExChangeNum;
	public bool DrawDialog;
	
	public void DrawPrizeExChangeNumSelectDialog(PrizeInfo info) {
		Info = info;

		UpdatePrizeExChangeNumSelectDialog();

		DrawDialog = true;
		tPosition.Play(true);
	}

	private void UpdatePrizeExChangeNumSelectDialog() {
		ExChangeNum = 1;
		ItemNumSetSlider.NotRounding = true;

		long medal = GoeUserStatusManager.Instance.GetCasinoMedal();

		// With 250 medals and a cost of 100, canBuy is 2. A stock of 1 then lowers
		// PossibleExChangeNum to 1, while a stock of -1 puts no limit on it.
		long canBuy = medal / Info.MedalCost;
		
		if(canBuy > MaxExChangeNum) canBuy = MaxExChangeNum; 
		
		PossibleExChangeNum = (int)canBuy;
		if(Info.RemainingNumber == -1) {
			//無限
		}
		else {
			if(PossibleExChangeNum > Info.RemainingNumber) {
				//残量の方が少ないので残量に
				PossibleExChangeNum = Info.RemainingNumber;
			}
		}
		// When the player cannot afford even one, this drops the starting count from 1 to 0.
		if(ExChangeNum > PossibleExChangeNum) ExChangeNum = PossibleExChangeNum;

		ItemName.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", Info.ItemID, "text"));		
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int icon = table.GetIntFromId(Info.ItemID, "icon");
        GoeIconManager2.Instance.ApplyIcon(IconSprite, icon);
        GoeGenericFunction.Instance.UpdateDressSubParamIcon(Info.ItemID, SubIcon, 1.0f);

		NeedMedalLabel.text = Info.MedalCost.ToString();
	
		UpdateUseMedalLabel();
		UpdateInputLabel();
		UpdateExChangeItemNumSlider();
	}

	private void UpdateUseMedalLabel() {
		int useMedal = ExChangeNum * Info.MedalCost;
		UseMedalLabel.text = useMedal.ToString();
	}

	private void UpdateInputLabel() {
		InputLabel.text = ExChangeNum.ToString();
	}

	private void CloseDialog(bool _ok) {

		// A zero count cannot be confirmed. The popup text depends on whether any exchange was
		// possible at all.
		if(_ok && ExChangeNum <= 0) {
			int textNo = 20000117;
			if(PossibleExChangeNum <= 0) textNo = 20000118;
			CallBack.CallBack _call = new CallBack.CallBack(PopupClose);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, _call, textNo, null);
		}
		else {
			DrawDialog = false;
			tPosition.Play(false);
			PrizeExChange.ClosePrizeExChangeNumSelectDialog(_ok);
		}
	}

	private void PopupClose(NorvaLix.CallBackType Type) {
		GoePopUpManager.Instance.RemoveDialog();
	}

	private void UpdateExChangeItemNumSlider() {
		
		// While the tween is running the slider is not moved, so it keeps its old value.
		if(tPosition.enabled) return;
		
		float useVal = 0f;
		if(ExChangeNum == 0) {
		}
		else {
			// ExChangeNum is nonzero only when PossibleExChangeNum is at least as large, so the
			// division never divides by zero. A count of 3 out of 12 gives 0.25.
			useVal = (1f * ExChangeNum) / (1f * PossibleExChangeNum);
			if(useVal > 1f) useVal = 1f;
			if(useVal < 0f) useVal = 0f;
		}
		ItemNumSetSlider.sliderValue = useVal;
	}

	public void TapArrowButton(GameObject gameobject) {
		
		if(tPosition.enabled) return;
		
		// The button's name, with "ArrowButton" removed, picks the direction: "R" counts up and
		// any other name counts down.
		string str = gameobject.name.Replace("ArrowButton", string.Empty);

		if(str == "R") {
			ExChangeNum++;
		}
		else {
			ExChangeNum--;
		}
		
		if(ExChangeNum <= 0) ExChangeNum = 0;
		
		if(ExChangeNum > PossibleExChangeNum) ExChangeNum = PossibleExChangeNum;
		
		UpdateExChangeItemNumSlider();
		UpdateUseMedalLabel();
		UpdateInputLabel();
	}
	
	public void OnSliderUseNumberChange(float val) {

		if(tPosition.enabled) return;
		
		if(float.IsNaN(val)) return;
		
		// A slider value of 0.4 with 7 possible gives RoundToInt(2.8), which is 3.
		ExChangeNum = Mathf.RoundToInt(val * PossibleExChangeNum);
		
		if(ExChangeNum <= 0) ExChangeNum = 0;
		if(ExChangeNum > PossibleExChangeNum) ExChangeNum = PossibleExChangeNum;
		
		UpdateExChangeItemNumSlider();
		UpdateUseMedalLabel();
		UpdateInputLabel();
	}
	
	public void TapNumInput() {
		if(tPosition.enabled) return;

	    // The second mask stays open while the reel is shown and is closed again in
	    // GetDramReelVal. The reel calls GetDramReelVal on this object by name.
	    PrizeExChange.UpdateSecondMask(true);
		DramReel.SetDramReel(PossibleExChangeNum, ExChangeNum, false, gameObject, "GetDramReelVal");
	}
	
	public void GetDramReelVal() {

        PrizeExChange.UpdateSecondMask(false);

		ExChangeNum = DramReel.GetVal();

		if(ExChangeNum <= 0) ExChangeNum = 0;
		if(ExChangeNum > PossibleExChangeNum) ExChangeNum = PossibleExChangeNum;
		
		UpdateExChangeItemNumSlider();
		UpdateUseMedalLabel();
		UpdateInputLabel();
	}

	public int GetExChangeNum() {
		return ExChangeNum;
	}
	
	private void TapOKButton() {
		if(tPosition.enabled) return;
		CloseDialog(true);
	}

	public void TapCancelButton() {
		if(tPosition.enabled) return;
		CloseDialog(false);
	}
}
