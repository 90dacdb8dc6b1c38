/*
 * Shows a bonus pop-up in one of three modes (free tickets, charged tickets, tutorial), and SetUp
 * chooses the image, panel, title, ticket counts and button layout from that mode before the
 * opening tween plays. SetUp must run before the pop-up is shown. OK plays the closing tween and,
 * after 0.31 s, deactivates the pop-up, clears the controller's current effect and opens the Slot
 * menu; Cancel hands closing to the pop-up controller.
 */
using UnityEngine;
using System.Collections;

public class GoeBonusPopUp : MonoBehaviour {
	// ラベル
	public UILabel TitleLabel;
	public UILabel HaveLabel;
	public UILabel NeedLabel;
	public UILabel InfoLabel;
	public UILabel TutorialLabel;
	// スプライト
	public UISprite[] FreeTicket;
	public UISprite[] ChargedTicket;
	public UISprite	TutorialsCross;
	// パネル
	public UIPanel Normal;
	public UIPanel Tutorial;
	public Renderer Image;

	// 対象のパネル
	public UIPanel[] Panel;
	public BoxCollider[] bCollider;
	public  TweenPosition tPosition;
	public GameObject Imageobj;
	/// <summary>
	/// Indexed by mode, so it needs at least three textures, in FREE, CHARGED, TUTORIALS order.
	/// </summary>
	public Texture2D[] ImageTexture;

	// その他
	public enum BONUS_TYPE {
		FREE = 0,
		CHARGED,
		TUTORIALS,
	}
	/// <summary>
	/// Set by SetUp and read only there.
	/// </summary>
	private BONUS_TYPE BonusType;

	// シーンオブジェクト
	public GoeStageSelectManager sManager;
	public UnityEngine.BoxCollider CancelButton;
	public UnityEngine.GameObject OKBut;
	public UnityEngine.GameObject CancelBut;
 
	// Awake
	void Awake() {
		// Starts hidden, including Imageobj.
		DisabledBonusPopUp();
	}

	// 有効化
	public void EnabledBonusPopUp() {
		// パネル有効化
		this.gameObject.SetActiveRecursively(true);
		for(int i = 0; i < Panel.Length; i++) {
			Panel[i].enabled = true;
		}

		// コライダー有効化
		for(int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = true;
		}

		//Image
		Imageobj.active = true;
	}

	// 無効化
	public void DisabledBonusPopUp() {
		// パネル無効化
		for(int i = 0; i < Panel.Length; i++) {
			Panel[i].enabled = false;
		}

		// コライダー無効化
		for(int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = false;
		}

		// 無効化
		Imageobj.active = false;
		this.gameObject.SetActiveRecursively(false);
	}

	// 再設定
	public void SetUp(BONUS_TYPE _type) {
		BonusType = _type;


		// Image
		switch(BonusType) {
			case BONUS_TYPE.FREE:
				Image.material.mainTexture = ImageTexture[0];
				break;
			case BONUS_TYPE.CHARGED:
				Image.material.mainTexture = ImageTexture[1];
				break;
			case BONUS_TYPE.TUTORIALS:
				Image.material.mainTexture = ImageTexture[2];
				break;
		}

		// Panelの表示切替
		switch(BonusType) {
			case BONUS_TYPE.FREE:
			case BONUS_TYPE.CHARGED:
				Normal.enabled = true;
				Tutorial.enabled = false;
				break;
			case BONUS_TYPE.TUTORIALS:
				Normal.enabled = false;
				Tutorial.enabled = true;
				break;
		}

		// タイトルを変更
		switch(BonusType) {
			case BONUS_TYPE.FREE:
				TitleLabel.text = GoeDataTableManager.Instance.GetText(4000119);
				break;
			case BONUS_TYPE.CHARGED:
				TitleLabel.text = GoeDataTableManager.Instance.GetText(4000120);
				break;
			case BONUS_TYPE.TUTORIALS:
				TitleLabel.text = GoeDataTableManager.Instance.GetText(4000161);
				break;
		}

		// 所持チケット数や説明文の編集
		int bonusTimes = 0;
		switch(BonusType) {
		case BONUS_TYPE.FREE:
			NeedLabel.text = 	GoeDynamicStatusManager.Instance.SlotData.GetMinimumFriendSlotNeedTicketCount().ToString();
			HaveLabel.text =  	GoeUserStatusManager.Instance.getTicket(false).ToString();
			// Integer division counts whole bonus runs: 25 tickets with a minimum need of 10 gives
			// 2.
			bonusTimes = GoeUserStatusManager.Instance.getTicket(false) / 
							 GoeDynamicStatusManager.Instance.SlotData.GetMinimumFriendSlotNeedTicketCount();
			break;
		case BONUS_TYPE.CHARGED:
			NeedLabel.text = 	GoeDynamicStatusManager.Instance.SlotData.GetMinimumPremiumSlotNeedTicketCount ().ToString();
			HaveLabel.text =  	GoeUserStatusManager.Instance.getTicket(true).ToString();
			bonusTimes = GoeUserStatusManager.Instance.getTicket(true) / 
							 GoeDynamicStatusManager.Instance.SlotData.GetMinimumPremiumSlotNeedTicketCount();
			break;
		case BONUS_TYPE.TUTORIALS:
			TutorialLabel.text = GoeDataTableManager.Instance.GetText(4000160);
			break;
		}

		string tTxt = GoeDataTableManager.Instance.GetText(4000103);
		tTxt = tTxt.Replace("%d", bonusTimes.ToString());
		InfoLabel.text = tTxt;

		// チケットの表示切替
		switch(BonusType) {
			case BONUS_TYPE.FREE:
				for(int i = 0; i < FreeTicket.Length; i++) {
					FreeTicket[i].enabled = true;
				}
				for(int i = 0; i < ChargedTicket.Length; i++) {
					ChargedTicket[i].enabled = false;
				}
				break;
			case BONUS_TYPE.CHARGED:
				for(int i = 0; i < FreeTicket.Length; i++) {
					FreeTicket[i].enabled = false;
				}
				for(int i = 0; i < ChargedTicket.Length; i++) {
					ChargedTicket[i].enabled = true;
				}
				break;
		}

		switch(BonusType) {
			case BONUS_TYPE.FREE:
			case BONUS_TYPE.CHARGED:
				OKBut.transform.localPosition = new Vector3(-118f,-210f,-20f);
				CancelBut.transform.localPosition = new Vector3(137f,-210f,-20f);
				break;
			case BONUS_TYPE.TUTORIALS:
				OKBut.transform.localPosition = new Vector3(0f,-210f,-20f);
				// Tutorial mode centres OK and moves Cancel far to the right, to x = 5000.
				CancelBut.transform.localPosition = new Vector3(5000f,-210f,-20f);
				break;
		}

		// 表示開始
		tPosition.Play(true);
	}

	// OK
	public void TapOKButton() {
		tPosition.Play(false);
		// Hides with the tween now; deactivation and the menu change wait in WaitEraseBonusPopUp.
		StartCoroutine(WaitEraseBonusPopUp());
	}

	// Cancel
	public void TapCancelButton() {
		// Cancel leaves closing entirely to the pop-up controller.
		sManager.sPopUpController.closeBonusPopUp();
	}

	/// <summary>
	/// 一拍置いてウィンドウを削除
	/// </summary>
	IEnumerator WaitEraseBonusPopUp() {
		yield return new WaitForSeconds(0.31f);
		DisabledBonusPopUp();
		sManager.sPopUpController.RemoveNowEffect();
		sManager.sMenuController.TapMenuButton("Slot");
	}
}
