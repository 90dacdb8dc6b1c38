/*
 * Fills the coin-to-medal purchase panel from the player's gold and medals, the exchange rate and
 * the bridge controller's BuyMedalNum and MaxBuyMedalNum. UpdateInfo sets the labels and then
 * prepares the slider, and the label and slider methods are public so they can be rerun when the
 * chosen count changes. When nothing can be bought, the slider parts are hidden and one of two
 * explanatory texts is shown.
 */
using UnityEngine;

public class GoeCasinoPurchaseBuyMedalImplementation : BriterenCasinoPurchaseImplementation
{
	public GoeCasinoPurchaseBuyMedalImplementation(GoeCasinoPurchaseBridgeController _BridgeController) : base(_BridgeController)
	{

	}

	public override void UpdateInfo()
	{
		this.UpdateTitle(2021011);
		this.UpdateOKButtonLabel(4000251);
		this.InitUIInfo();
	}

	/// <summary>
	/// UIの初期化
	/// </summary>
	public override void InitUIInfo()
	{
		//持っているお金
		this.BridgeController.HaveCoin.text = GoeUserStatusManager.Instance.GetGold().ToString();
		//持っているメダル
		this.BridgeController.HaveMedal.text = GoeUserStatusManager.Instance.GetCasinoMedal().ToString();
		//コイン・メダルレート
		this.BridgeController.MedalRate.text = GoeDynamicStatusManager.Instance.casinoInfo.ExchangeRateCoin.ToString();

		//使うコイン、交換するメダルの更新
		this.UpdateUseCoinLabel();
		// Both labels are derived from BuyMedalNum, which DrawPurchaseScene resets to 0, so a
		// fresh panel shows a cost of 0 and 0 medals.
		this.UpdateBuyMedalLabel();

		//コンビネーションのためここで数値いじってはダメ
		this.BridgeController.NumSetSlider.NotRounding = true;

		//数値を操作するためのスライダーの初期化
		this.UpdateBuyMedalmNumSlider();

		if (this.BridgeController.BuyMedalObject)
		{
			this.BridgeController.BuyMedalObject.SetActive(true);
		}
		if (this.BridgeController.MedalExChageLimitUpObject)
		{
			this.BridgeController.MedalExChageLimitUpObject.SetActive(false);
		}
		if (this.BridgeController.BetLimitUpObject)
		{
			this.BridgeController.BetLimitUpObject.SetActive(false);
		}
		if (this.BridgeController.StaminaRecoveryObject)
		{
			this.BridgeController.StaminaRecoveryObject.SetActive(false);
		}
	}

	/// <summary>
	/// 交換するメダルの予定の更新
	/// </summary>
	public void UpdateBuyMedalLabel()
	{
		this.BridgeController.ExChangeMedal.text = BridgeController.BuyMedalNum.ToString();
	}

	/// <summary>
	/// 使うコインの予定の更新
	/// </summary>
	public void UpdateUseCoinLabel()
	{
		// The cost is the rate times the count. A rate of 100 and 25 medals show 2500.
		int useCoin = GoeDynamicStatusManager.Instance.casinoInfo.ExchangeRateCoin * BridgeController.BuyMedalNum;
		this.BridgeController.UseCoin.text = useCoin.ToString();
	}

	/// <summary>
	/// スライダーの初期化
	/// </summary>
	public void UpdateBuyMedalmNumSlider()
	{
		//上限値0の場合は文字表示。
		if (BridgeController.MaxBuyMedalNum <= 0)
		{
			// A maximum of 0 or less hides every slider object and shows the text instead, so the
			// slider never divides by zero.
			UpdateSliderObjectState(false);
			UpdateMaxMedalTextState(true);
		}
		else
		{
			UpdateSliderObjectState(true);
			UpdateMaxMedalTextState(false);

			float sliderValue = 0;
			if (BridgeController.BuyMedalNum != 0)
			{
				// The slider position is the chosen count over the maximum, held within 0 to 1.
				// For example, 25 of 50 gives 0.5, and a count of 0 leaves it at 0.
				sliderValue = 1f * BridgeController.BuyMedalNum / BridgeController.MaxBuyMedalNum;
				if (sliderValue > 1f)
				{
					sliderValue = 1f;
				}
				if (sliderValue < 0f)
				{
					sliderValue = 0f;
				}
			}

			this.BridgeController.NumSetSlider.sliderValue = sliderValue;
		}
	}

	/// <summary>
	/// スライダーの状態更新
	/// </summary>
	/// <param name="_state"></param>
	private void UpdateSliderObjectState(bool _state)
	{
		// Every object in BuyMedalSlider is toggled together. An empty array toggles nothing.
		for (int i = 0; i < this.BridgeController.BuyMedalSlider.Length; i++)
		{
			this.BridgeController.BuyMedalSlider[i].SetActive(_state);
		}
	}

	/// <summary>
	/// 文字の状態更新
	/// </summary>
	/// <param name="_state"></param>
	private void UpdateMaxMedalTextState(bool _state)
	{
		this.BridgeController.MedalMaxText.enabled = _state;

		if (_state)
		{

			// This picks between two texts. One is used when held medals have reached
			// MedalExChangeNow, and the other covers every remaining case where the maximum is 0.
			if(GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow <= GoeUserStatusManager.Instance.GetCasinoMedal())
			{
				//交換上限を交換してしまっている
				this.BridgeController.MedalMaxText.text = GoeDataTableManager.Instance.GetText(2021218);
			}
			else
			{
				//お金が足りない
				this.BridgeController.MedalMaxText.text = GoeDataTableManager.Instance.GetText(2021251);
			}
		}
	}
}
