/*
 * Shows the purchase confirmation dialog for one purchase kind and forwards its OK and Cancel taps
 * to the bridge controller. SetupPurchaseConfirmationDialog fills the title, two parameter
 * captions and two values for the given kind, shows that kind's object and slides the dialog in
 * with tPosition. The bridge controller watches tPosition after the OK tap to know when the
 * closing slide has stopped, so this tween also acts as the dialog's open/closed signal. Values
 * are computed from the same status sources the panels use, not from the panel labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoeCasinoPurchaseConfirmationDialog : MonoBehaviour
{
	public GoeCasinoPurchaseBridgeController BridgeController;

	public TweenPosition tPosition;

	//----------------------
	public UILabel Title;

	public UILabel ParamTitle01;
	public UILabel ParamTitle02;

	public UILabel ParamVal01;
	public UILabel ParamVal02;

	public GameObject BuyMedal;
	public GameObject ExChangeMedalLimitUp;
	public GameObject BetLimitUp;
	public GameObject StaminaRecovery;
	//----------------------

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="_type"></param>
	public void SetupPurchaseConfirmationDialog(GoeCasinoPurchase.PURCHASE_TYPE _type)
	{
		// The labels are filled before the tween starts, so the dialog never slides in with stale
		// text.
		this.UpdateTitle(_type);
		this.UpdateParamTitle(_type);
		this.UpdateParamVal(_type);

		this.UpdateObject(_type);

		this.tPosition.Play(true);
	}

	/// <summary>
	/// タイトルの更新
	/// </summary>
	/// <param name="_type"></param>
	private void UpdateTitle(GoeCasinoPurchase.PURCHASE_TYPE _type)
	{
		// Each updater first clears its labels, so any purchase kind without a case shows empty
		// text.
		this.Title.text = string.Empty;

		switch (_type)
		{
			case GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL:
				this.Title.text = GoeDataTableManager.Instance.GetText(2021023);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP:
				this.Title.text = GoeDataTableManager.Instance.GetText(2021024);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP:
				string gameName = GoeDynamicStatusManager.Instance.casinoInfo.GetCasinoGameName(BridgeController.CasinoPurchase.GetPurchaseType());
				// The text entry carries a %s placeholder that is replaced with the target game's
				// name.
				this.Title.text = GoeDataTableManager.Instance.GetText(2021025).Replace("%s", gameName);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY:
				this.Title.text = GoeDataTableManager.Instance.GetText(2021026);
				break;
		}
	}

	/// <summary>
	/// パラメータのタイトルの更新
	/// </summary>
	/// <param name="_type"></param>
	private void UpdateParamTitle(GoeCasinoPurchase.PURCHASE_TYPE _type)
	{
		this.ParamTitle01.text = string.Empty;
		this.ParamTitle02.text = string.Empty;

		switch (_type)
		{
			case GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL:
				this.ParamTitle01.text = GoeDataTableManager.Instance.GetText(2021020);
				this.ParamTitle02.text = GoeDataTableManager.Instance.GetText(2021021);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP:
				this.ParamTitle01.text = GoeDataTableManager.Instance.GetText(2002080);
				this.ParamTitle02.text = GoeDataTableManager.Instance.GetText(2021038);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP:
				// The last three kinds share the same first caption, and only the second caption
				// differs between them.
				this.ParamTitle01.text = GoeDataTableManager.Instance.GetText(2002080);
				string gameName = GoeDynamicStatusManager.Instance.casinoInfo.GetCasinoGameName(BridgeController.CasinoPurchase.GetPurchaseType());
				this.ParamTitle02.text = GoeDataTableManager.Instance.GetText(2021041).Replace("%s", gameName);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY:
				this.ParamTitle01.text = GoeDataTableManager.Instance.GetText(2002080);
				this.ParamTitle02.text = GoeDataTableManager.Instance.GetText(2021042);
				break;
		}
	}

	/// <summary>
	/// パラメータの値の更新
	/// </summary>
	/// <param name="_type"></param>
	private void UpdateParamVal(GoeCasinoPurchase.PURCHASE_TYPE _type)
	{
		this.ParamVal01.text = string.Empty;
		this.ParamVal02.text = string.Empty;

		switch (_type)
		{
			case GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL:
				// The same rate times count as the purchase panel: a rate of 100 and 25 medals
				// show 2500 and 25.
				this.ParamVal01.text = (GoeDynamicStatusManager.Instance.casinoInfo.ExchangeRateCoin * BridgeController.BuyMedalNum).ToString();
				this.ParamVal02.text = BridgeController.BuyMedalNum.ToString();
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP:
				this.ParamVal01.text = GoeDynamicStatusManager.Instance.casinoInfo.needUpgradeMedalExchangeTicketNum.ToString();

				// This shows the limit after one raise. A current limit of 300 and a step of 50
				// show 350.
				int medalLimit = GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow + GoeDynamicStatusManager.Instance.casinoInfo.oneTimeUpgradeMedalExchangeNum;
				this.ParamVal02.text = medalLimit.ToString();
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP:
				this.ParamVal01.text = GoeDynamicStatusManager.Instance.casinoInfo.GetNeedOpenBetTicketNum(BridgeController.CasinoPurchase.GetPurchaseType()).ToString();
				
				// The projected BET max is the current max plus one step, the same sum the bridge
				// controller checks before opening this dialog.
				int betLimit = GoeDynamicStatusManager.Instance.casinoInfo.GetNowBETMax(BridgeController.CasinoPurchase.GetPurchaseType());
				betLimit += GoeDynamicStatusManager.Instance.casinoInfo.GetOneTimeOpenBet(BridgeController.CasinoPurchase.GetPurchaseType());

				this.ParamVal02.text = betLimit.ToString();
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY:
				this.ParamVal01.text = GoeDynamicStatusManager.Instance.casinoInfo.needStaminaUpdateTicketNum.ToString();
				// For stamina, the value shown is the maximum stamina, which is the level the
				// recovery fills to.
				this.ParamVal02.text = GoeDynamicStatusManager.Instance.casinoInfo.maxStamina.ToString();
				break;
		}
	}

	/// <summary>
	/// オブジェクト描画状態の更新
	/// </summary>
	/// <param name="_type"></param>
	private void UpdateObject(GoeCasinoPurchase.PURCHASE_TYPE _type)
	{
		// All four objects are hidden first, so exactly one is visible for a known kind and none
		// for an unknown one.
		this.BuyMedal.SetActive(false);
		this.ExChangeMedalLimitUp.SetActive(false);
		this.BetLimitUp.SetActive(false);
		this.StaminaRecovery.SetActive(false);

		switch (_type)
		{
			case GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL:
				this.BuyMedal.SetActive(true);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP:
				this.ExChangeMedalLimitUp.SetActive(true);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP:
				this.BetLimitUp.SetActive(true);
				break;
			case GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY:
				this.StaminaRecovery.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// OKボタンタップ時
	/// </summary>
	private void TapOKButton()
	{
		// This uses the same tap gate as the bridge controller, so a tap ignored there is also
		// ignored here.
		if (!this.BridgeController.CasinoPurchase.CheckPossibleTapFunctoin())
		{
			return;
		}

		// The request goes out before the closing tween starts. The bridge controller's reply
		// handler then waits for this tween to stop.
		this.BridgeController.PurchaseConfirmationDialogTapOkButton();
		this.tPosition.Play(false);
	}

	/// <summary>
	/// CancelButtonタップ時
	/// </summary>
	public void TapCancelButton()
	{
		if (!this.BridgeController.CasinoPurchase.CheckPossibleTapFunctoin())
		{
			return;
		}

		// Cancel lowers the mask through the bridge controller and slides the dialog out without
		// sending anything.
		this.BridgeController.PurchaseConfirmationDialogTapCancelButton();
		this.tPosition.Play(false);
	}
}
