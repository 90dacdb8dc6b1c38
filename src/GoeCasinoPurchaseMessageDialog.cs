/*
 * Shows the post-purchase message for one purchase kind by filling a table text's placeholders
 * with current values and sliding the dialog in. Its OK tap slides the dialog out and hands
 * control back to the bridge controller, which closes the purchase screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoeCasinoPurchaseMessageDialog : MonoBehaviour
{
	public GoeCasinoPurchaseBridgeController BridgeController;

	public TweenPosition tPosition;
    public UILabel Text;
	
	public void SetupPurchaseMessageDialog(GoeCasinoPurchase.PURCHASE_TYPE _type)
	{
		this.Text.text = string.Empty;

		if(_type == GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL)
		{
			string text = GoeDataTableManager.Instance.GetText(2021030);
			// %d becomes the medal count that was bought, which is still held in BuyMedalNum.
			text = text.Replace("%d", BridgeController.BuyMedalNum.ToString());
			this.Text.text = text;
		}
		else if (_type == GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP)
		{
			string text = GoeDataTableManager.Instance.GetText(2021031);
			text = text.Replace("%d", GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow.ToString());

			this.Text.text = text;
		}
		else if (_type == GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP)
		{
			string text = GoeDataTableManager.Instance.GetText(2021032);
			text = text.Replace("%s", GoeDynamicStatusManager.Instance.casinoInfo.GetCasinoGameName(BridgeController.CasinoPurchase.GetPurchaseType()));
			// %s becomes the game name and %d the BET max as read when the dialog is set up, after
			// a successful reply.
			text = text.Replace("%d", GoeDynamicStatusManager.Instance.casinoInfo.GetNowBETMax(BridgeController.CasinoPurchase.GetPurchaseType()).ToString());
			this.Text.text = text;
		}
		else if (_type == GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY)
		{
			string text = GoeDataTableManager.Instance.GetText(2021033);
			this.Text.text = text;
		}

		this.tPosition.Play(true);
	}

	/// <summary>
	/// OK時
	/// </summary>
	public void TapOKButton()
	{
		// The dialog starts sliding out before the bridge controller hides the scene and runs its
		// update.
		this.tPosition.Play(false);

		this.BridgeController.PurchaseMessageDialogTapCancelButton();
	}
}
