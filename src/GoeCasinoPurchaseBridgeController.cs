/*
 * Drives the casino purchase screen for four purchase kinds: buying medals with coins, raising the
 * medal exchange limit, raising a game's BET limit and recovering stamina. DrawPurchaseScene
 * records the kind and builds the matching implementation, wrapped in a purchase function object
 * (pf) that fills the UI fields declared here. An OK tap passes the tap, request-validity and
 * ticket checks and then opens the confirmation dialog. That dialog's OK sends the purchase
 * request, and a successful reply waits for the dialog's tween to stop before opening the message
 * dialog, whose OK clears pf and hides the scene. When tickets are short, a guidance dialog can
 * move the player to the ticket scene, after which the gotoTicketScene flag blocks the cancel and
 * dialog handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CallBack;

public class GoeCasinoPurchaseBridgeController : MonoBehaviour
{
	public GoeCasinoPurchase CasinoPurchase;

	public GoeCasinoPurchaseConfirmationDialog PurchaseConfirmationDialog;
	public GoeCasinoPurchaseMessageDialog PurchaseMessageDialog;
	public TweenPosition CheckDialogTween;

	[Header("===各画面UIRootオブジェクト===")]
	public GameObject BuyMedalObject;
	public GameObject MedalExChageLimitUpObject;
	public GameObject BetLimitUpObject;
	public GameObject StaminaRecoveryObject;

	[Header("===共通UI===")]
	public UILabel Title;
	public UILabel OKButtonLabel;

	[Header("===メダル購入UI===")]
	public UILabel HaveCoin;
	public UILabel HaveMedal;
	public UILabel UseCoin;
	public UILabel ExChangeMedal;
	public UILabel MedalRate;

	public UISlider NumSetSlider;
	public GameObject[] BuyMedalSlider;
	public UILabel MedalMaxText;

	[Header("===メダル交換上限解放===")]
	public UILabel ExChangeMedalLimitUpText;
	public UILabel NowLimit;
	public UILabel AfterLimit;
	public UILabel LimitStage;
	public UILabel HaveTicket;
	public UILabel NeedTicket;
	public NorvaLixHpAnimation MedalExChangeEXPBar;

	[Header("===BET上限解放===")]
	public UILabel BetLimitUpText;
	public UILabel BetNowLimit;
	public UILabel BetAfterLimit;
	public UILabel BetLimitStage;
	public UILabel BetHaveTicket;
	public UILabel BetNeedTicket;
	public NorvaLixHpAnimation BetEXPBar;

	[Header("===スタミナ回復===")]
	public UILabel StaminaRecoveryText;
	public UILabel NowStamina;
	public UILabel MaxStamina;
	public UILabel StaminaHaveTicket;
	public UILabel StaminaNeedTicket;

	/// <summary>
	/// Set only by DrawPurchaseScene. Every handler here reads it to decide which branch applies.
	/// </summary>
	private GoeCasinoPurchase.PURCHASE_TYPE PurchaseType;
	/// <summary>
	/// The TapArrowButton and OnSliderUseNumberChange handlers cast it to the buy-medal function
	/// type; they reach that cast only when PurchaseType is BUY_MEDAL. The cancel paths set it to
	/// null.
	/// </summary>
	private GoeCasinoPurchaseFunction pf;

	/// <summary>
	/// The number of medals currently chosen. It is reset to 0 on each buy-medal draw and is read
	/// by the confirmation and message dialogs.
	/// </summary>
	public int BuyMedalNum { get; set; }
	/// <summary>
	/// The upper bound for the slider, computed in CheckMaxBuyMedalNum. A value of 0 or less makes
	/// the buy-medal panel show a text instead of the slider.
	/// </summary>
	public int MaxBuyMedalNum { get; set; }

	//ダイアログ状態
	public enum DIALOG_TYPE
	{
		NONE = 0,
		CONFIRMATION,
		MESSAGE,
		CHECK_TICKET,
	}
	/// <summary>
	/// Records which overlay is open. It is set to CONFIRMATION, MESSAGE or CHECK_TICKET when a
	/// dialog opens and returns to NONE on close or redraw.
	/// </summary>
	public DIALOG_TYPE DialogType;

	/// <summary>
	/// 各交換
	/// </summary>
	/// <param name="_type"></param>
	public void DrawPurchaseScene(GoeCasinoPurchase.PURCHASE_TYPE _type)
	{
		PurchaseType = _type;

		if(PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL)
		{
			// Runs before the implementation is built, so BuyMedalNum and MaxBuyMedalNum are reset
			// before the slider setup that reads them.
			CheckMaxBuyMedalNum();
			pf = new GoeCasinoPurchaseBuyMedalFunction(new GoeCasinoPurchaseBuyMedalImplementation(this), CasinoPurchase);
		}
		else if(PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP)
		{
			pf = new GoeCasinoPurchaseFunction(new BriterenCasinoPurchaseExChangeMedalLimitUpImplementation(this), CasinoPurchase);
		}
		else if(PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP)
		{
			pf = new GoeCasinoPurchaseFunction(new GoeCasinoPurchaseBetLimitUpImplementation(this), CasinoPurchase);
		}
		else if(PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY)
		{
			pf = new GoeCasinoPurchaseFunction(new BriterenCasinoPurchaseStaminaRecoveryImplementation(this), CasinoPurchase);
		}

		// DialogType is cleared only after the panel has been filled.
		pf.UpdateInfo();
		DialogType = DIALOG_TYPE.NONE;
	}

	/// <summary>
	/// BuyMedalの最大値をセット
	/// </summary>
	private void CheckMaxBuyMedalNum()
	{
		//初期化
		this.BuyMedalNum = 0;
		this.MaxBuyMedalNum = 0;

		//所持コインでの最大可能枚数
		int buyNum = (int)(GoeUserStatusManager.Instance.GetGold() / GoeDynamicStatusManager.Instance.casinoInfo.ExchangeRateCoin);
		//交換できる量で格納
		int medalExchangeNum = (int)(GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow - GoeUserStatusManager.Instance.GetCasinoMedal());

		// A player who already holds at least MedalExChangeNow medals gets 0 here, not a negative
		// count.
		if (medalExchangeNum < 0)
		{
			medalExchangeNum = 0;
		}

		// The result is the smaller of what the player can afford and what is left under the
		// exchange cap. For example, 105 affordable with 80 − 30 = 50 left gives 50.
		if (buyNum > medalExchangeNum)
		{
			buyNum = medalExchangeNum;
		}

		this.MaxBuyMedalNum = buyNum;
	}

	/// <summary>
	/// 矢印ボタンタップ時
	/// </summary>
	/// <param name="gameobject"></param>
	public void TapArrowButton(GameObject gameobject)
	{
		if (this.PurchaseType != GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL)
		{
			return;
		}

		// A tap blocked by CasinoPurchase is dropped before the function object sees it.
		if (!this.CasinoPurchase.CheckPossibleTapFunctoin())
		{
			return;
		}

		GoeCasinoPurchaseBuyMedalFunction buyMF = (GoeCasinoPurchaseBuyMedalFunction)pf;
		buyMF.TapArrowButton(gameobject);
	}

	/// <summary>
	/// スライダーの値が変わったとき
	/// </summary>
	/// <param name="val"></param>
	public void OnSliderUseNumberChange(float val)
	{
		if (this.PurchaseType != GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL)
		{
			return;
		}

		if (!this.CasinoPurchase.CheckPossibleTapFunctoin())
		{
			return;
		}

		//エラーを避ける
		if (float.IsNaN(val))
		{
			return;
		}

		GoeCasinoPurchaseBuyMedalFunction buyMF = (GoeCasinoPurchaseBuyMedalFunction)pf;
		buyMF.OnSliderUseNumberChange(val);
	}

	private void PopupClose(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	/// <summary>
	/// OKボタンタップ時
	/// </summary>
	private void TapOKButton()
	{
		// The checks run in order and stop at the first failure. Each failing check shows its own
		// dialog, so at most one dialog opens per tap.
		if (!CasinoPurchase.CheckPossibleTapFunctoin())
		{
			return;
		}

		if (!CheckPossiblePostAPI())
		{
			return;
		}

		if (!CheckHaveEnoughPremiumTicket())
		{
			return;
		}

		this.PurchaseConfirmationDialog.SetupPurchaseConfirmationDialog(this.PurchaseType);
		this.CasinoPurchase.UpdateSecondMask(true);
		this.DialogType = DIALOG_TYPE.CONFIRMATION;
	}

	/// <summary>
	/// APIの投げれるかどうかを判定(ダイアログでの表示有り)
	/// </summary>
	/// <returns></returns>
	private bool CheckPossiblePostAPI()
	{
		// Here true means the request is blocked. text holds the message id for the OK-only popup,
		// and the last matching branch sets it.
		bool retFlg = false;
		int text = 0;

		//メダル買う
		if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL)
		{
			if (this.BuyMedalNum <= 0)
			{
				// A zero count picks one message, and a zero maximum overrides it with the message
				// for being unable to afford any medals.
				text = 20000119;

				//本当にお金無くて買えない
				if (this.MaxBuyMedalNum <= 0)
				{
					text = 20000120;
				}

				retFlg = true;
			}

			// This is checked after the count check, so reaching the exchange cap replaces any
			// message set above.
			if(GoeUserStatusManager.Instance.GetCasinoMedal() >= GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow)
			{
				//交換上限交換
				text = 20000121;

				retFlg = true;
			}
		}

		//メダル交換上限解放
		if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP)
		{
			//一回の最大解放を超えた場合
			int medalLimit = GoeDynamicStatusManager.Instance.casinoInfo.MedalExChangeNow + GoeDynamicStatusManager.Instance.casinoInfo.oneTimeUpgradeMedalExchangeNum;
			// The limit is blocked only when one more step would exceed MedalExchangeMax. Landing
			// exactly on the max is still allowed.
			if(medalLimit > GoeDynamicStatusManager.Instance.casinoInfo.MedalExchangeMax)
			{
				//解放上限
				text = 20000122;

				retFlg = true;
			}
		}

		//BET上限解放
		if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP)
		{
			NorvaLix.CasinoGameType type = this.CasinoPurchase.GetPurchaseType();
			int Max = GoeDynamicStatusManager.Instance.casinoInfo.GetNowBETMax(type) + GoeDynamicStatusManager.Instance.casinoInfo.GetOneTimeOpenBet(type);
			// The strict > lets one more raise through when the current max plus one step equals
			// BETMaxLimit exactly.
			if (Max > GoeDynamicStatusManager.Instance.casinoInfo.GetBETMaxLimit(type))
			{
				//解放上限
				text = 20000123;
				retFlg = true;
			}
		}

		//スタミナ回復
		if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY)
		{
			if (GoeDynamicStatusManager.Instance.casinoInfo.stamina >= GoeDynamicStatusManager.Instance.casinoInfo.maxStamina)
			{
				//スタミナが満タン
				text = 20000124;
				retFlg = true;
			}
		}

		// On any block, an OK popup opens whose callback only removes the dialog. The purchase
		// state is left unchanged.
		if (retFlg)
		{
			CallBack.CallBack cbobj = new CallBack.CallBack(this.PopupClose);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cbobj, text, null);
			return false;
		}

		return true;
	}

	/// <summary>
	/// プレミアムチケットが足りるかどうか
	/// </summary>
	/// <returns></returns>
	private bool CheckHaveEnoughPremiumTicket()
	{
		// Only the three ticket-paid kinds are checked here. BUY_MEDAL is paid in coins and always
		// passes.
		if((this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP) || (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP) || (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY))
		{
			int premiumTicketNum = GoeUserStatusManager.Instance.getTicket(true);
			int needUseNum = this.CheckNeedPremiumTicketNum();

			//チケットが足りる場合
			if (premiumTicketNum >= needUseNum)
			{
				return true;
			}
			else
			{
				//足りない場合はチケット購入案内
				this.CheckDialogTween.Play(true);
				this.CasinoPurchase.UpdateSecondMask(true);
				this.DialogType = DIALOG_TYPE.CHECK_TICKET;

				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// チケット購入案内のダイアログで出す消費するプレミアムチケット
	/// </summary>
	/// <returns></returns>
	private int CheckNeedPremiumTicketNum()
	{
		// Returns 0 for BUY_MEDAL, which is never asked for here because the caller filters that
		// kind out.
		int needNum = 0;

		if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP)
		{
			needNum = GoeDynamicStatusManager.Instance.casinoInfo.needUpgradeMedalExchangeTicketNum;
		}
		else if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP)
		{
			needNum = GoeDynamicStatusManager.Instance.casinoInfo.GetNeedOpenBetTicketNum(this.CasinoPurchase.GetPurchaseType());
		}
		else if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY)
		{
			needNum = GoeDynamicStatusManager.Instance.casinoInfo.needStaminaUpdateTicketNum;
		}

		return needNum;
	}

	/// <summary>
	/// 購入確認ダイアログのOKボタンタップ
	/// </summary>
	public void PurchaseConfirmationDialogTapOkButton()
	{
		// The parameters are sent positionally to the request, and −1 marks a slot the chosen kind
		// does not use. Coin kinds fill param through param3, and ticket kinds fill param4 and
		// param5.
		int param = -1;
		long param2 = -1;
		long param3 = -1;
		int param4 = -1;
		int param5 = -1;

		//メダル交換
		if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.BUY_MEDAL)
		{
			param = this.BuyMedalNum;
			// Worked example: a rate of 100 and 25 medals give a cost of 2500. With gold at 10500,
			// the expected remaining gold is 8000.
			param2 = GoeDynamicStatusManager.Instance.casinoInfo.ExchangeRateCoin * this.BuyMedalNum;
			param3 = GoeUserStatusManager.Instance.GetGold() - param2;
		}
		else if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP)
		{
			param4 = GoeDynamicStatusManager.Instance.casinoInfo.needUpgradeMedalExchangeTicketNum;
			param5 = GoeUserStatusManager.Instance.getTicket(true) - param4;
		}
		//BET上限解放
		else if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.BET_LIMIT_UP)
		{
			//プレミアムチケットの計算
			//メダルでの計算はAPIで行うため
			param4 = GoeDynamicStatusManager.Instance.casinoInfo.GetNeedOpenBetTicketNum(this.CasinoPurchase.GetPurchaseType());
			// param5 is the ticket count expected after paying. With 12 held and 5 needed, it is
			// 7.
			param5 = GoeUserStatusManager.Instance.getTicket(true) - param4;
		}
		else if (this.PurchaseType == GoeCasinoPurchase.PURCHASE_TYPE.STAMINA_RECOVERY)
		{
			//プレミアムチケットの計算
			//メダルでの計算はAPIで行うため
			param4 = GoeDynamicStatusManager.Instance.casinoInfo.needStaminaUpdateTicketNum;
			param5 = GoeUserStatusManager.Instance.getTicket(true) - param4;
		}

		CallBack.NetWorkCallBack cbobj = new CallBack.NetWorkCallBack(this.RecvPurchase);

		GalreBexVariable.Instance.CasinoPurchase((int)GoeDynamicStatusManager.Instance.casinoInfo.GemeType, (int)this.PurchaseType
					, param, param2, param3, param4, param5, cbobj
			);
	}

	private void RecvPurchase(GalreBex.ErrorCode eCode)
	{
		// On a failed reply nothing opens here. The confirmation dialog has already started
		// closing by then.
		if(eCode != GalreBex.ErrorCode.s_OK)
		{
			return;
		}

		StartCoroutine(this.WaitClosePurchaseConfirmationDialog());
	}

	private IEnumerator WaitClosePurchaseConfirmationDialog()
	{
		// The confirmation dialog starts its closing tween right after sending the request.
		// Polling each frame until that tween component is disabled keeps the message dialog from
		// opening while the other is still moving.
		while(this.PurchaseConfirmationDialog.tPosition.enabled)
		{
			yield return new WaitForEndOfFrame();
		}

		this.PurchaseMessageDialog.SetupPurchaseMessageDialog(this.PurchaseType);
		this.DialogType = DIALOG_TYPE.MESSAGE;
	}

	/// <summary>
	/// Cancel時
	/// </summary>
	public void TapCancelButton()
	{
		if (this.gotoTicketScene)
		{
			return;
		}

		if (!this.CasinoPurchase.CheckPossibleTapFunctoin())
		{
			return;
		}

		//全ての初期化
		if (this.pf != null)
		{
			// Dropping pf means the next DrawPurchaseScene must build a new function object before
			// any slider or arrow input is handled.
			this.pf = null;
		}

		this.CasinoPurchase.UpdateDrawPurchaseScene(false);
	}

	/// <summary>
	///　購入確認ダイアログのCancelボタンタップ
	/// </summary>
	public void PurchaseConfirmationDialogTapCancelButton()
	{
		if (this.gotoTicketScene)
		{
			return;
		}

		this.CasinoPurchase.UpdateSecondMask(false);
		this.DialogType = DIALOG_TYPE.NONE;
	}

	/// <summary>
	/// 通知ダイアログのOK処理
	/// </summary>
	public void PurchaseMessageDialogTapCancelButton()
	{
		if (this.gotoTicketScene)
		{
			return;
		}

		// The mask is lowered and the scene hidden before CallUpdateFunction runs, so that update
		// happens with the purchase screen closed.
		this.CasinoPurchase.UpdateSecondMask(false);

		if (this.pf != null)
		{
			this.pf = null;
		}

		this.CasinoPurchase.UpdateDrawPurchaseScene(false);
		this.DialogType = DIALOG_TYPE.NONE;
		this.CasinoPurchase.CallUpdateFunction();
	}

	/// <summary>
	/// チケット購入案内のOKボタン
	/// </summary>
	private void TapCheckOKButton()
	{
		if (this.gotoTicketScene)
		{
			return;
		}

		//チケット購入チュートリアル読み込んでない
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.BuyTicket)==0)
		{
			TutorialCallBack cbobj = new TutorialCallBack(this.CloseTutorial);
			GoePopUpManager.Instance.DrawHelp(1011, cbobj);
		}else{

			//チケット購入シーンに飛ばす
			StartCoroutine(gotoTicketBuyScene());

		}
	}

	/// <summary>
	/// チケット購入案内のNOボタン
	/// </summary>
	public void TapCheckNOButton()
	{
		if (this.gotoTicketScene)
		{
			return;
		}

		this.CheckDialogTween.Play(false);
		this.CasinoPurchase.UpdateSecondMask(false);
		this.DialogType = DIALOG_TYPE.NONE;
	}

	private void CloseTutorial()
	{

		//チュートリアルをHaveListにいれる
		GoeUserStatusManager.Instance.SetTutorialsList(14);
		
		CallBack.NetWorkCallBack fininfuncs = new CallBack.NetWorkCallBack(this.FinSaveUserTutorial);
		GalreBexVariable.Instance.SaveUserTutorial(fininfuncs);		
	}
	
	private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
	{

		//チュートリアル終了保存が完了されたら呼ばれる
		if (eCode != GalreBex.ErrorCode.s_OK)
		{
			// When the save fails, the player stays on the casino screen with the guidance dialog
			// still open.
			return;
		}
		StartCoroutine(gotoTicketBuyScene());
		
	}

	/// <summary>
	/// Once set, nothing in this class clears it. Later cancel and dialog taps are ignored while
	/// the scene changes.
	/// </summary>
	private bool gotoTicketScene;
	
	/// <summary>
	/// チケット購入シーンに飛ばす
	/// </summary>
	/// <returns></returns>
	private IEnumerator gotoTicketBuyScene()
	{
		this.gotoTicketScene = true;

		//フェードのため
		GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.TICKET;
		//カジノのデータセット
		GoeDynamicStatusManager.Instance.casinoInfo.SetTherCurrentCasinoScene();
		//カジノを黒で隠せるまで待つ
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));
		//カジノのsceneを削除
		GoeSceneManager.Instance.RemoveScene();
	}
}
