/*
 * Fills the casino purchase dialog for one kind of purchase at a time. Each subclass writes its
 * title and OK label through the base helpers. InitUIInfo then puts its figures into the shared
 * bridge controller's text fields, shows its own panel and hides the other three. The figures are
 * read from the dynamic casino status and the user's ticket count at the moment of the call, so
 * UpdateInfo has to run again to refresh them.
 */
using UnityEngine;

public class BriterenCasinoPurchaseExChangeMedalLimitUpImplementation : BriterenCasinoPurchaseImplementation
{
	public BriterenCasinoPurchaseExChangeMedalLimitUpImplementation( GoeCasinoPurchaseBridgeController _BridgeController ):base( _BridgeController ){}

	public override void UpdateInfo()
	{
		// 購入券を増やして　メダル交換枚数を　増やそう
		UpdateTitle( 2021012 );
		UpdateOKButtonLabel( 2021035 );
		InitUIInfo();
	}

	public override void InitUIInfo()
	{
		// メダル交換の上限を 増やすと　メダルを手に入れるための　機会が　増えます
		BridgeController.ExChangeMedalLimitUpText.text = GoeDataTableManager.Instance.GetText( 2021036 );
		
		BridgeController.NowLimit.text = GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow.ToString();

		int updateVal = GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow + GoeDynamicStatusManager.Instance.casinoInfo.oneTimeUpgradeMedalExchangeNum;
		// At or above the maximum, the after-upgrade field shows a fixed text instead of a number;
		// otherwise it shows the current limit plus one upgrade step.
		if( GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow >= GoeDynamicStatusManager.Instance.casinoInfo.MedalExchangeMax ) {
			BridgeController.AfterLimit.text = GoeDataTableManager.Instance.GetText( 4000052 );
		} else{
			BridgeController.AfterLimit.text = updateVal.ToString();
		}
		BridgeController.HaveTicket.text = GoeUserStatusManager.Instance.getTicket( true ).ToString();
		BridgeController.NeedTicket.text = GoeDynamicStatusManager.Instance.casinoInfo.needUpgradeMedalExchangeTicketNum.ToString();

		// Stages count whole upgrade steps above the first limit, using integer division: max 100,
		// first 40 and step 20 give MaxStage 3, and a current 60 gives NowStage 1 and a bar of
		// 1/3.
		int MaxStage = ( GoeDynamicStatusManager.Instance.casinoInfo.MedalExchangeMax - GoeDynamicStatusManager.Instance.casinoInfo.firstMedalExChangeNum ) / GoeDynamicStatusManager.Instance.casinoInfo.oneTimeUpgradeMedalExchangeNum;
		int NowStage = ( GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow - GoeDynamicStatusManager.Instance.casinoInfo.firstMedalExChangeNum ) / GoeDynamicStatusManager.Instance.casinoInfo.oneTimeUpgradeMedalExchangeNum;
		BridgeController.LimitStage.text = NowStage.ToString() + GoeDataTableManager.Instance.GetText( 2015031 ) + MaxStage.ToString();

		float progressVal = 0.0f;
		// At stage 0 the bar stays empty and no division happens.
		if( 0 < NowStage ) {
			progressVal = NowStage / (float)MaxStage;
		}
		BridgeController.MedalExChangeEXPBar.SetHp( progressVal, NorvaLixHpAnimation.AnimeType.None );

		// Each panel object is checked before use, so a panel the dialog lacks is skipped.
		if(BridgeController.BuyMedalObject) BridgeController.BuyMedalObject.SetActive( false );
		if(BridgeController.MedalExChageLimitUpObject) BridgeController.MedalExChageLimitUpObject.SetActive( true );
		if(BridgeController.BetLimitUpObject) BridgeController.BetLimitUpObject.SetActive( false );
		if(BridgeController.StaminaRecoveryObject) BridgeController.StaminaRecoveryObject.SetActive( false );
	}
}

/// <summary>
/// Holds the bridge controller the subclasses write to; the base UpdateInfo and InitUIInfo do
/// nothing.
/// </summary>
public class BriterenCasinoPurchaseImplementation
{
	protected GoeCasinoPurchaseBridgeController BridgeController;

	public BriterenCasinoPurchaseImplementation( GoeCasinoPurchaseBridgeController _BridgeController ){
		BridgeController = _BridgeController;
	}

	public virtual void UpdateTitle( int id )
	{
		BridgeController.Title.text = GoeDataTableManager.Instance.GetText(id);
	}

	public void UpdateOKButtonLabel( int id )
	{
		BridgeController.OKButtonLabel.text = GoeDataTableManager.Instance.GetText(id);
	}

	public virtual void InitUIInfo(){}

	public virtual void UpdateInfo(){}

}

/// <summary>
/// Shows current and maximum stamina with the held and needed ticket counts, through the same
/// title, label and panel steps as the medal-limit dialog.
/// </summary>
public class BriterenCasinoPurchaseStaminaRecoveryImplementation : BriterenCasinoPurchaseImplementation
{
	public BriterenCasinoPurchaseStaminaRecoveryImplementation( GoeCasinoPurchaseBridgeController _BridgeController ):base( _BridgeController ){}

	public override void UpdateInfo()
	{
		// スタミナ回復
		UpdateTitle( 2021014 );
		UpdateOKButtonLabel( 2021046 );
		InitUIInfo();
	}

	public override void InitUIInfo()
	{
		// スタミナを回復します。
		BridgeController.StaminaRecoveryText.text = GoeDataTableManager.Instance.GetText(2021047);

		// もっているスタミナ
		BridgeController.NowStamina.text = GoeDynamicStatusManager.Instance.casinoInfo.stamina.ToString();
		// 上限スタミナ
		BridgeController.MaxStamina.text = GoeDynamicStatusManager.Instance.casinoInfo.maxStamina.ToString();
		
		// もっている購入券
		BridgeController.StaminaHaveTicket.text = GoeUserStatusManager.Instance.getTicket( true ).ToString();
		
		// 必要な購入券（スタミナ回復）
		BridgeController.StaminaNeedTicket.text = GoeDynamicStatusManager.Instance.casinoInfo.needStaminaUpdateTicketNum.ToString();
	
		if(BridgeController.BuyMedalObject) BridgeController.BuyMedalObject.SetActive( false );
		if(BridgeController.MedalExChageLimitUpObject) BridgeController.MedalExChageLimitUpObject.SetActive( false );
		if(BridgeController.BetLimitUpObject) BridgeController.BetLimitUpObject.SetActive( false );
		if(BridgeController.StaminaRecoveryObject) BridgeController.StaminaRecoveryObject.SetActive( true );
	}
}
