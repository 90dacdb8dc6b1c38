/*
 * Shows a final confirmation for a casino prize exchange and reports the player's answer back to
 * GoeCasinoPrizeExChange. DrawPrizeExChangeConfirmationDialog fills in the item, the count and the
 * total medal cost, slides the panel in, and sets two public effect flags from the item's category
 * and the player's inventory. The OK and Cancel taps both close the panel through CloseDialog,
 * which forwards true or false to the parent.
 */
using UnityEngine;

public class GoeCasinoPrizeExChangeConfirmationDialog : MonoBehaviour {
	public UILabel ItemName;
	public UILabel ExChangeNum;
	public UILabel UseMedal;
	public UISprite ItemIcon;
    public UISprite SubIcon;
    public GoeCasinoPrizeExChange CasinoPrizeExChange;
	public TweenPosition tPosition;

	private PrizeInfo Info;
	public bool DrawDialog;
    public bool DrawNewGetEffect;
    public bool NewGetEffect;

	public void DrawPrizeExChangeConfirmationDialog(PrizeInfo info, int exchangeNum) {
		Info = info;

		ItemName.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", Info.ItemID, "text"));
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int icon = table.GetIntFromId(Info.ItemID, "icon");
        GoeIconManager2.Instance.ApplyIcon(ItemIcon, icon);
        GoeGenericFunction.Instance.UpdateDressSubParamIcon(Info.ItemID, SubIcon, 1.0f);
		
		// The total is the unit cost times the count, so 3 exchanges at 150 medals show 450.
		int medalCost = Info.MedalCost * exchangeNum;
		UseMedal.text = medalCost.ToString();
		ExChangeNum.text = exchangeNum.ToString();

		DrawDialog = true;
		tPosition.Play(true);
        // Both flags are cleared first, so each path that sets neither leaves them false.
        // Ticket-category items never set them.
        DrawNewGetEffect = false;
        NewGetEffect = false;

        int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", Info.ItemID, "category");
        if (!GoeGenericFunction.Instance.TicketCategoryCheck(category)) {
            GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(Info.ItemID);
            // An item the player does not own sets both flags. An owned item with an ID below 1000
            // sets only DrawNewGetEffect.
            if (itemInfo == null) {
                DrawNewGetEffect = true;
                NewGetEffect = true;
            }
            else if (Info.ItemID < 1000) {
                DrawNewGetEffect = true;
                NewGetEffect = false;
            }
        }
	}

	private void CloseDialog(bool _ok) {
		DrawDialog = false;
		tPosition.Play(false);
		CasinoPrizeExChange.ClosePrizeExChangeConfirmationDialog(_ok);
	}

	private void TapOKButton() {
		// Taps are ignored while the slide tween is still running.
		if(tPosition.enabled) return;
		CloseDialog(true);
	}

	public void TapCancelButton() {
		if(tPosition.enabled) return;
		CloseDialog(false);
	}
}
