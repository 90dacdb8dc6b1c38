/*
 * Runs the casino purchase screen. It is opened by SetCasinoPurchase, which records the game type,
 * the object to notify and the names of the messages to send it. Purchase actions go through
 * BridgeController, and this class slides its two panels and updates the coin labels. The device
 * back button closes whichever layer is on top. Closing the whole screen slides it out, sends the
 * close message and destroys the object shortly after.
 */
using UnityEngine;
using System.Collections;

public class GoeCasinoPurchase : MonoBehaviour {

	public UILabel Coin;
	public UILabel Ticket;
	public UILabel BetLimitUp;
	public GoeMaskAnimation ma;
	public GoeMaskAnimation ma2;
	public TweenPosition tPositionFirst;
	public TweenPosition tPositionSecond;
    public GameObject[] Buttons;
	public GoeCasinoPurchaseBridgeController BridgeController;

    private GameObject Target;
	private NorvaLix.CasinoGameType PurchaseType = NorvaLix.CasinoGameType.Other;
	private string callFuctionName = string.Empty;
	private string callUpdateFunctionName = string.Empty;
    /// <summary>
    /// Both tables are indexed by button slot, so Buttons must not hold more than four entries.
    /// </summary>
    private Vector3[] ButtonPosWithGame = { new Vector3(0f, 99f, -10f), new Vector3(0f, 16f, -10f), new Vector3(0f, -67f, -10f), new Vector3(0f, -150f, -10f) };
    /// <summary>
    /// The third slot is placed far from the others, which moves that button out of the visible
    /// layout.
    /// </summary>
    private Vector3[] ButtonPosThreeVer = { new Vector3(0f, 90f, -10f), new Vector3(0f, -25f, -10f), new Vector3(0f, 5000, -10f), new Vector3(0f, -140f, -10f) };
    private bool DrawPurchasePopUp;

	public enum PURCHASE_TYPE {
		BUY_MEDAL = 1,
		EXCHANGE_MEDAL_LIMIT_UP = 2,
        STAMINA_RECOVERY = 3,
        BET_LIMIT_UP = -1,
	}

    private void OnEnable() {
        // The back-button handler is registered only while this object is enabled.
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

    private void OnDisable() {
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }
	
	public void SetCasinoPurchase(NorvaLix.CasinoGameType _type, GameObject _target, string _function,  string _updatefunction) {
		PurchaseType = _type;
        // The game type is also written into the shared casinoInfo for other code to read.
        GoeDynamicStatusManager.Instance.casinoInfo.GemeType = _type;
		Target = _target;
		callFuctionName = _function;
		callUpdateFunctionName = _updatefunction;
		
		UpdateButton();
		UpdateUI();
		GoeMaskManager.Instance.OpenMask(ma, 0.3f, 0.5f);
		CallBack.NetWorkCallBack _call = new CallBack.NetWorkCallBack(RecvPurchaseInfo); 
		// The first panel slides in only after this request succeeds. On any error code it stays
		// hidden.
		GalreBexVariable.Instance.CasinoPurchaseInfo((int)PurchaseType, _call);
	}
	
	private void RecvPurchaseInfo(GalreBex.ErrorCode eCode) {
		if(eCode != GalreBex.ErrorCode.s_OK) return;

		tPositionFirst.Play(true);
	}

	private void UpdateButton() {
        for (int i = 0; i < Buttons.Length; i++) {
            Buttons[i].transform.localPosition = ButtonPosThreeVer[i];
		}

		string betLimitUp = GoeDynamicStatusManager.Instance.casinoInfo.GetCasinoGameName(PurchaseType);
		betLimitUp += GoeDataTableManager.Instance.GetText(2021016);
		BetLimitUp.text = betLimitUp;
	}
	
	private void UpdateUI() {
		Coin.text = GoeUserStatusManager.Instance.GetGold().ToString();
        Ticket.text = GoeUserStatusManager.Instance.getTicket(true).ToString();
	}

	public void UpdateDrawPurchaseScene(bool _state) {
		DrawPurchasePopUp = _state;
		tPositionSecond.Play(_state);
		// Coin and ticket counts are refreshed when the second panel closes, after any purchase
		// made in it.
		if(!_state) {
			UpdateUI();
		}
	}

    /// <summary>
    /// Returns false while any of this screen's or the bridge's tweens is running, so taps made in
    /// the middle of an animation can be rejected.
    /// </summary>
    public bool CheckPossibleTapFunctoin() {
        if (tPositionFirst.enabled) return false;
        if (tPositionSecond.enabled) return false;
        if (BridgeController.PurchaseConfirmationDialog.tPosition.enabled) return false;
        if (BridgeController.PurchaseMessageDialog.tPosition.enabled) return false;
        if (BridgeController.CheckDialogTween.enabled) return false;
        return true;
    }

	public void UpdateSecondMask(bool _state) {
		if(_state) {
			GoeMaskManager.Instance.OpenMask(ma2, 0.3f, 0.5f);
		}
		else {
			GoeMaskManager.Instance.CloseMask(ma2, 0.3f);
		}
	}
	
	private void TapBuyMedalButton() {
        BridgeController.DrawPurchaseScene(PURCHASE_TYPE.BUY_MEDAL);
        UpdateDrawPurchaseScene(true);
	}

    private void TapMedalChangeLimitUpButton() {
        BridgeController.DrawPurchaseScene(PURCHASE_TYPE.EXCHANGE_MEDAL_LIMIT_UP);
        UpdateDrawPurchaseScene(true);
	}
	
	private void TapBetLimitUpButton() {
        BridgeController.DrawPurchaseScene(PURCHASE_TYPE.BET_LIMIT_UP);
        UpdateDrawPurchaseScene(true);
    }

    private void TapStaminaRecoveryButton() {
        BridgeController.DrawPurchaseScene(PURCHASE_TYPE.STAMINA_RECOVERY);
        UpdateDrawPurchaseScene(true);
    }

	private void TapBackButton() {
		tPositionFirst.Play(false);
		GoeMaskManager.Instance.CloseMask(ma, 0.3f);
		// The object is destroyed 0.31 seconds later, just after the 0.3-second mask close. The
		// close message is still sent right away.
		StartCoroutine(WaitCloseCasinoPurchase());
		if( Target == null ) return;
		if( string.IsNullOrEmpty(callFuctionName) ) return;
		// The message carries this component, so the receiver can read GetPurchaseType.
		Target.SendMessage(callFuctionName, this, SendMessageOptions.DontRequireReceiver);
	}
	
	public void CallUpdateFunction() {
		if( Target == null ) return;
		if( string.IsNullOrEmpty(callUpdateFunctionName) ) return;
		
		Target.SendMessage(callUpdateFunctionName, this, SendMessageOptions.DontRequireReceiver);
	}

	public NorvaLix.CasinoGameType GetPurchaseType() {
		return PurchaseType;
	}
	
	private IEnumerator WaitCloseCasinoPurchase() {
		yield return new WaitForSeconds(0.31f);
		DestroyObject(gameObject);
	}

    private void inputBackButtonEvent() {
        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
        // Checks run from the topmost layer down: the confirmation dialog is cancelled, then the
        // message dialog is acknowledged, then the check dialog is answered no, then the purchase
        // popup is cancelled. If none of these is open, the whole screen closes.
        if (BridgeController.DialogType == GoeCasinoPurchaseBridgeController.DIALOG_TYPE.CONFIRMATION) BridgeController.PurchaseConfirmationDialog.TapCancelButton();
        else if (BridgeController.DialogType == GoeCasinoPurchaseBridgeController.DIALOG_TYPE.MESSAGE) BridgeController.PurchaseMessageDialog.TapOKButton();
        else if(BridgeController.DialogType == GoeCasinoPurchaseBridgeController.DIALOG_TYPE.CHECK_TICKET) BridgeController.TapCheckNOButton();
        else if (DrawPurchasePopUp) BridgeController.TapCancelButton();
        else TapBackButton();
    }
}
