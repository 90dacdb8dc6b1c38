/*
 * Drives one purchasable ticket entry in a ticket shop list. SetItemData fills in the ticket
 * count, the price text, the buy button's look and the availability mask. PushBuyButton turns a
 * tap into either a package list request or a purchase. A purchase may first pass an age
 * confirmation, shown as one or two yes/no dialogs by a coroutine, and consent is stored in
 * PlayerPrefs so later taps go straight to the parent shop. SetParent must be called before any
 * tap, since the buy path reads the parent shop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeSlotRedTicketItem : MonoBehaviour {

//---------------------
// 変数宣言
//---------------------

	// 赤ちゃんガチャ情報
	public int					itemNo;
	public	GameObject			ticket1;
	public	UILabel				ticket1Label;
	public	UILabel				ticket1LabelSmall;
	
	public	GameObject			ticket2;
	public	UILabel				ticket2Label;
	public	GameObject			presentItem;
	public UISprite				sprPresentItem;
	public GameObject			objXicon;
	public	UILabel				priceLabel;
	public	Collider[]			colliders;

	/// <summary>
	/// Owning shop, set by SetParent; every tap reads its StopAllAction flag, and the purchase or
	/// package request is forwarded to it.
	/// </summary>
	private GoeTicketShop	parentScr;

    /// <summary>
    /// True while a confirmation dialog is up and its answer not yet handled; taps are ignored
    /// meanwhile.
    /// </summary>
    private bool            isDialogOpen;
    /// <summary>
    /// Set after the first NO, so the next NO ends the sequence instead of asking again; taps are
    /// ignored while it is set.
    /// </summary>
    private bool            isUnder20;
    public	UISprite	Mask;
    public	BoxCollider	MaskCollider;
    public  UISprite    CampaignSprite;
    public  UILabel     ButtonLabel;
    public  UIImageButton   Button;

    /// <summary>
    /// Copied from SetItemData; a positive value makes a tap open the package list and selects the
    /// third button sprite.
    /// </summary>
    private int         PresentItemID;

	void Awake() {
	}


//------------------------------
// 赤ちゃんガチャのボタンCollider ON/OFF
	public void ChangeCollider(bool sw) {
		// An unassigned array leaves every collider as it is; unassigned entries inside it are
		// skipped.
		if(colliders==null) {
			return;
		}
		foreach(Collider c in colliders) {
			if(c) {
				c.enabled	= sw;
			}
		}
	}

//-------------------------------
// 親スクリブトセット
	public void SetParent(GoeTicketShop parent) {
		parentScr	= parent;
	}

    /// <summary>
    /// Picks the button text, sprite, label layout and campaign marker for the mode where the bonus
    /// is folded into the main count. With a bonus, the first purchase campaign wins, then a
    /// present item, then the plain bonus; without a bonus, only the present item matters. Example:
    /// bonus true, present item 0 and not first purchase give text 2015016 with the marker shown.
    /// </summary>
    private void SetCampaignState(bool isBonusTicket, int presentItemId, bool isFirstPurchaseCampaign)
    {
        if (isBonusTicket)
        {
            if (isFirstPurchaseCampaign)
            {
                this.CampaignSprite.enabled = false;
                this.ButtonLabel.text = GoeDataTableManager.Instance.GetText(2015048);
                // Scale 27 at y -19 and scale 24 at y -15 are the two label layouts used across
                // both overloads; each branch sets scale and position together.
                this.ButtonLabel.transform.localScale    = new Vector3(27f, 27f, 1f);
                this.ButtonLabel.transform.localPosition = new Vector3(2f, -19f, -50f);
                // Both the normal sprite and the sprite shown now are set, so the new look appears
                // at once and is also what the button returns to after its press and hover states.
                this.Button.normalSprite = "bt_slot_buy2_a";
                this.Button.target.spriteName = "bt_slot_buy2_a";
            }
            else
            {
                if (presentItemId > 0)
                {
                    this.CampaignSprite.enabled = true;
                    this.ButtonLabel.text = GoeDataTableManager.Instance.GetText(2015053);
                    this.ButtonLabel.transform.localScale    = new Vector3(24f, 24f, 1f);
                    this.ButtonLabel.transform.localPosition = new Vector3(2f, -15f, -50f);
                    this.Button.normalSprite = "bt_slot_buy3_a";
                    this.Button.target.spriteName = "bt_slot_buy3_a";
                }
                else
                {
                    this.CampaignSprite.enabled = true;
                    this.ButtonLabel.text = GoeDataTableManager.Instance.GetText(2015016);
                    this.ButtonLabel.transform.localScale    = new Vector3(24f, 24f, 1f);
                    this.ButtonLabel.transform.localPosition = new Vector3(2f, -15f, -50f);
                    this.Button.normalSprite = "bt_slot_buy_a";
                    this.Button.target.spriteName = "bt_slot_buy_a";
                }
            }
        }
        else
        {
            if (presentItemId > 0)
            {
                this.CampaignSprite.enabled = true;
                this.ButtonLabel.text = GoeDataTableManager.Instance.GetText(2015053);
                this.ButtonLabel.transform.localScale    = new Vector3(24f, 24f, 1f);
                this.ButtonLabel.transform.localPosition = new Vector3(2f, -15f, -50f);
                this.Button.normalSprite = "bt_slot_buy3_a";
                this.Button.target.spriteName = "bt_slot_buy3_a";
            }
            else
            {
                this.CampaignSprite.enabled = false;
                this.ButtonLabel.text = GoeDataTableManager.Instance.GetText(2015010);
                this.ButtonLabel.transform.localScale    = new Vector3(27f, 27f, 1f);
                this.ButtonLabel.transform.localPosition = new Vector3(2f, -19f, -50f);
                this.Button.normalSprite = "bt_slot_buy_a";
                this.Button.target.spriteName = "bt_slot_buy_a";
            }
        }
    }

    /// <summary>
    /// Used by SetItemData when first time premium purchase is off. It reads PresentItemID rather
    /// than a parameter, so that field must be stored first; a present item outranks the campaign
    /// flag.
    /// </summary>
    private void SetCampaignState(bool isCampaign)
    {
        if (PresentItemID > 0)
        {
            this.CampaignSprite.enabled = true;
            this.ButtonLabel.text = GoeDataTableManager.Instance.GetText(2015053);
            this.ButtonLabel.transform.localScale    = new Vector3(24f, 24f, 1f);
            this.ButtonLabel.transform.localPosition = new Vector3(2f, -15f, -50f);
            this.Button.normalSprite = "bt_slot_buy3_a";
            this.Button.target.spriteName = "bt_slot_buy3_a";
        }
        else
        {
            if (isCampaign)
            {
                this.CampaignSprite.enabled = true;
                this.ButtonLabel.text = GoeDataTableManager.Instance.GetText(2015014);
                this.ButtonLabel.transform.localScale    = new Vector3(27f, 27f, 1f);
                this.ButtonLabel.transform.localPosition = new Vector3(2f, -19f, -50f);
                this.Button.normalSprite = "bt_slot_buy2_a";
                this.Button.target.spriteName = "bt_slot_buy2_a";
            }
            else
            {
                this.CampaignSprite.enabled = false;
                this.ButtonLabel.text = GoeDataTableManager.Instance.GetText(2015010);
                this.ButtonLabel.transform.localScale    = new Vector3(27f, 27f, 1f);
                this.ButtonLabel.transform.localPosition = new Vector3(2f, -19f, -50f);
                this.Button.normalSprite = "bt_slot_buy_a";
                this.Button.target.spriteName = "bt_slot_buy_a";
            }
        }
    }

	/// <summary>
	/// Fills the entry for one product. ticketNum2 is never shown as a separate ticket; when
	/// positive it may be added into ticketNum1. A buyok of 1 clears the mask, and any other value
	/// shows it.
	/// </summary>
	public void SetItemData(int no, int ticketNum1, int ticketNum2, int price, string priceText, int presentItemId, int buyok, bool isCampaign, bool isFirstPurchaseCampaign) 
	{
        // Stored before either SetCampaignState call, because the one-argument overload reads this
        // field.
        PresentItemID = presentItemId;
        bool	is2digit	= false;

		itemNo	= no;
        // In this mode a positive bonus is always added. Example: ticketNum1 10 and ticketNum2 2
        // show 12 and pass isBonusTicket true.
        if (GoeDynamicStatusManager.Instance.IsEnableBuyPremiumTicketForFirstTime())
        {
            //---------------------------------------------
            // 仕様変更により、替わりにチケット数を加算します

            this.ticket2.SetActive(false);

            bool isBonusTicket = false;
            if (ticketNum2 > 0)
            {
                ticketNum1 += ticketNum2;
                isBonusTicket = true;
            }
            this.SetCampaignState(isBonusTicket, presentItemId, isFirstPurchaseCampaign);
        }
        else
        {
            // Here the bonus is added only during a campaign: 10 plus 2 shows 12 when isCampaign
            // is true and 10 otherwise. The second ticket is hidden either way.
            if (ticketNum2 > 0)
            {
                //---------------------------------------------
                // 仕様変更により、替わりにチケット本数に加算します

                ticket2.SetActiveRecursively(false);

                if (isCampaign)
                {
                    ticketNum1 += ticketNum2;
                    this.SetCampaignState(true);
                }
                else
                {
                    this.SetCampaignState(false);
                }
            }
            else
            {
                ticket2.SetActiveRecursively(false);
                this.SetCampaignState(false);
            }
            
        }

        // The present item graphic is hidden for every entry; PresentItemID changes only the
        // button and what a tap does.
        presentItem.SetActiveRecursively(false);
		
		// The small label carries its own "x " prefix and hides the x icon; the large label shows
		// only the number beside the icon.
		if(is2digit==true) {
			ticket1LabelSmall.enabled	= true;
			ticket1LabelSmall.text	= "x "+ticketNum1.ToString();
			ticket1Label.enabled	= false;
			
			objXicon.SetActiveRecursively(false);
		} else {
			ticket1Label.enabled	= true;
			objXicon.SetActiveRecursively(true);
			
			ticket1Label.text	= ticketNum1.ToString();
			ticket1LabelSmall.enabled	= false;
		}

		// The template must contain %d, which is replaced by the price; for example, template "%d"
		// with price 120 gives "120". A template without %d shows ERROR instead of a price.
		if(priceText.IndexOf("%d")>=0) {
			priceLabel.text	= priceText.Replace("%d",price.ToString());
		} else {
			priceLabel.text	= "ERROR";
		}
		// The mask sprite and its collider always change together; any buyok other than 1, such as
		// 0 or 2, enables both.
		if(buyok==1) {
			Mask.enabled	= false;
			MaskCollider.enabled	= false;
		} else {
			Mask.enabled	= true;
			MaskCollider.enabled	= true;
		}
	}

	/// <summary>
	/// Clears the mask whatever buyok was, leaving the entry as if it could be bought.
	/// </summary>
	public void DisablesMaskCollider()
	{
		Mask.enabled	= false;
		MaskCollider.enabled	= false;
	}

//------------------------------------------
// ボタンが押されたとき
	public void PushBuyButton() {
		// The parent's StopAllAction flag blocks the tap before any other check.
		if( this.parentScr.StopAllAction ) {
			return;
		}
        // Items with a present skip the purchase and the age check; the shop is told which product
        // to start the package list from.
        if(this.PresentItemID > 0)
        {
            if (this.parentScr)
            {
                this.parentScr.StartPackageListProductId = this.itemNo;
                this.parentScr.DrawPackageItemList();
            }
            return;
        }
		if( GoeUserStatusManager.Instance.AgeCheckFlag ) {
			if( this.isDialogOpen || this.isUnder20 ) {
				//### ダイアログ表示中 or 20歳以下の場合 何もしない
				return;
			}
			
			// Consent saved by an earlier YES lives in PlayerPrefs, so once YES has been chosen,
			// later taps skip the dialog.
			if( PlayerPrefs.GetInt("AgreeTicketBuy", 0) == 1 ) {
				// 以前にチェック済み、通常処理に遷移
				this.nextBuy();
			} else {
				// 未成年の購入に関する確認ダイアログの表示
				StartCoroutine(this.showDialog(20000064));
			}
		} else {
			// ユーザキーオーバーは通常処理に遷移
			this.nextBuy();
		}
	}
	
	// 年齢チェック後の処理遷移
	private void nextBuy() {
		// BuyNormalTicket is raised before the product number goes to the shop; with no parent,
		// nothing happens and the flag is left alone.
		if( this.parentScr ) {
			GoePurchaseManager.Instance.BuyNormalTicket = true;
			this.parentScr.PushBuyButton(this.itemNo);
		}
	}
	
	// 確認ダイアログの表示
	private IEnumerator showDialog(int textId) {
		// Waits until no other popup is drawn, so this dialog is not created on top of one.
		while( GoePopUpManager.Instance.CheckDrawPopUp() ) {
			yield return new WaitForEndOfFrame();
		}
		this.isDialogOpen = true;
		CallBack.CallBack callBackInfo = new CallBack.CallBack(this.dialogMessage);
		GoePopUpManager.Instance.CreateDialog(
			NorvaLix.DialogType.YES_NO,
			callBackInfo,
			textId,
			null
		);
		// Keeps the coroutine alive until dialogMessage clears isDialogOpen.
		while( this.isDialogOpen ) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	// 選択により結果が返却される
	private void dialogMessage(NorvaLix.CallBackType Type)
	{
		// The dialog is removed before the answer is acted on, so a follow-up dialog can pass the
		// popup check in showDialog.
		GoePopUpManager.Instance.RemoveDialog();
		
		switch(Type) {
		// YES saves consent, clears the refusal state and continues to the purchase.
		case NorvaLix.CallBackType.YES:
			// チケット購入許可
			PlayerPrefs.SetInt("AgreeTicketBuy", 1);
			this.isUnder20 = false;
			this.nextBuy();
			break;
		// The first NO opens a second dialog (20000065). A NO on that one resets the state, so a
		// later tap starts again with the first dialog.
		case NorvaLix.CallBackType.NO:
			// チケット購入拒否
			if( this.isUnder20 == false ) {
				this.isUnder20 = true;
				StartCoroutine( this.showDialog(20000065) );
			} else {
				this.isUnder20 = false;
			}
			break;
		default:
			break;
		}
		// Cleared for every answer, which ends the waiting loop in showDialog.
		this.isDialogOpen = false;
	}

}
