/*
 * Fills the BET-limit-raise panel for the casino game that the purchase targets, reading the
 * game's values from the status singletons and writing them into the labels and bar held by the
 * shared bridge controller. UpdateInfo sets the title and the OK label and then runs InitUIInfo.
 * Because every value is read fresh, calling it again redraws the panel from the current state.
 * The last step shows only the BET root object and hides the other three purchase roots.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoeCasinoPurchaseBetLimitUpImplementation : BriterenCasinoPurchaseImplementation
{
	public GoeCasinoPurchaseBetLimitUpImplementation(GoeCasinoPurchaseBridgeController _BridgeController) : base(_BridgeController)
	{

	}

	public override void UpdateInfo()
	{
		this.UpdateTitle(2021016);
		this.UpdateOKButtonLabel(2021035);
		this.InitUIInfo();
	}

	public override void UpdateTitle(int id)
	{
		// The title is the target game's name with the given text entry appended after it, so the
		// same text entry serves every game.
		this.BridgeController.Title.text = GoeDynamicStatusManager.Instance.casinoInfo.GetCasinoGameName(BridgeController.CasinoPurchase.GetPurchaseType()) + GoeDataTableManager.Instance.GetText(id);
	}

	/// <summary>
	/// UIの初期化
	/// </summary>
	public override void InitUIInfo()
	{
		NorvaLix.CasinoGameType postCasinoType = BridgeController.CasinoPurchase.GetPurchaseType();

		//BET上限解放タイトル
		this.BridgeController.BetLimitUpText.text = GoeDataTableManager.Instance.GetText(2021043);

		//Apply前のBET
		this.BridgeController.BetNowLimit.text = GoeDynamicStatusManager.Instance.casinoInfo.GetNowBETMax(BridgeController.CasinoPurchase.GetPurchaseType()).ToString();

		//BET上限解放後予想値
		int endBetLimit = GoeDynamicStatusManager.Instance.casinoInfo.GetNowBETMax(postCasinoType) + GoeDynamicStatusManager.Instance.casinoInfo.GetOneTimeOpenBet(postCasinoType);
		// When the projected limit reaches or passes the game's BETMaxLimit, a fixed text entry is
		// shown instead of a number. For example, with a current max of 900, a step of 100 and a
		// limit of 1000, the projection is 1000, so the text replaces the number.
		if (endBetLimit >= GoeDynamicStatusManager.Instance.casinoInfo.GetBETMaxLimit(BridgeController.CasinoPurchase.GetPurchaseType()))
		{
			//上限調整
			this.BridgeController.BetAfterLimit.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		else
		{
			this.BridgeController.BetAfterLimit.text = endBetLimit.ToString();
		}

		//BET上限解放チケット示す
		this.BridgeController.BetHaveTicket.text = GoeUserStatusManager.Instance.getTicket(true).ToString();
		this.BridgeController.BetNeedTicket.text =  GoeDynamicStatusManager.Instance.casinoInfo.GetNeedOpenBetTicketNum(BridgeController.CasinoPurchase.GetPurchaseType()).ToString();

		//レベル計算
		int OneStageNumMax = GoeDynamicStatusManager.Instance.casinoInfo.GetBETMaxLimit(postCasinoType) - GoeDynamicStatusManager.Instance.casinoInfo.GetFirstBetNum(postCasinoType);
		// Worked example: BETMaxLimit 1000, FirstBetNum 100 and OneTimeOpenBet 100 give 900 / 100
		// = 9 levels in total. A current max of 400 gives 300 / 100 = 3 done, so the label reads
		// 3, then the text entry, then 9. Integer division drops any partial step.
		int LevelMax = OneStageNumMax / GoeDynamicStatusManager.Instance.casinoInfo.GetOneTimeOpenBet(postCasinoType);
		int doneOneStageNum = GoeDynamicStatusManager.Instance.casinoInfo.GetNowBETMax(postCasinoType) - GoeDynamicStatusManager.Instance.casinoInfo.GetFirstBetNum(postCasinoType);
		int doneLevel = doneOneStageNum / GoeDynamicStatusManager.Instance.casinoInfo.GetOneTimeOpenBet(postCasinoType);
		this.BridgeController.BetLimitStage.text = doneLevel + GoeDataTableManager.Instance.GetText(2015031) + LevelMax;

		//経験値
		float per = 0;
		// The bar stays at 0 until at least one level is done. With 3 of 9 levels done it is set
		// to about 0.333.
		if (doneLevel > 0)
		{
			per = doneLevel / (float)LevelMax;
		}
		this.BridgeController.BetEXPBar.SetHp(per, NorvaLixHpAnimation.AnimeType.None);

		// Each root is checked before use, so any root left unassigned is skipped rather than
		// touched.
		if (this.BridgeController.BuyMedalObject)
		{
			this.BridgeController.BuyMedalObject.SetActive(false);
		}
		if (this.BridgeController.MedalExChageLimitUpObject)
		{
			this.BridgeController.MedalExChageLimitUpObject.SetActive(false);
		}
		if (this.BridgeController.BetLimitUpObject)
		{
			this.BridgeController.BetLimitUpObject.SetActive(true);
		}
		if (this.BridgeController.StaminaRecoveryObject)
		{
			this.BridgeController.StaminaRecoveryObject.SetActive(false);
		}
	}
}
