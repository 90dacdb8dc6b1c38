/*
 * Shows a popup in one of four layouts chosen by SetUp, each with its own title and body text,
 * label scales, image and button set. FIRST_BILING shows a loading indicator and plays the open
 * tween only after LoadImage has fetched its texture from an asset bundle. The other layouts use a
 * texture already assigned in ImageTexture and play the tween at once. TapOKButton plays the close
 * tween and acts on the layout given to SetUp, while TapCloseButton hands closing to the stage
 * popup controller.
 */
using UnityEngine; 
using System.Collections; 
 
public class GoeFirstBillingCampaignInfoPopUp : MonoBehaviour { 
	 
	public UILabel TitleLabel; 
	public UILabel MainLabel; 
	public UILabel CloseButtonLabel; 
	public UILabel TicketButtonLabel; 
	public UILabel OKButtonLabel; 
	 
	public Renderer Image; 
	 
	public UIPanel[] Panel;	// 0:BaseCollider, 1:CloseButton, 2:TicketButton, 3:OKButton, 4:LabelObject 
	public BoxCollider[] bCollider; // 0:CloseButton, 1:TicketButton, 2:OKButton 
	  
	public TweenPosition tPosition; 
	 
	public GameObject	ImageObj; 
	 
	public GoeStageSelectManager	sManager; 
	 
	public Texture2D[]	ImageTexture; // 0:Tutorial, 1:LimitStage, 2:第２期 
	 
	public enum INFO_TYPE {  
		FIRST_BILING, 
		TUTORIAL, 
		LIMIT_STAGE, 
		ENJOY_SLOT 
	} 
	 
	/// <summary>
	/// Layout given to the last SetUp call; TapOKButton branches on it.
	/// </summary>
	private INFO_TYPE	infoType; 
	 
	public GameObject[] Buttons; //	0:OKButton, 1:TicketButton, 2:CloseButton 
	public BoxCollider[] Colliders; //  0:OKButton, 1:TicketButton, 2:CloseButton 
	 
	 
	void Awake() { 
		// The popup starts hidden until EnabledFirstBillingCampaignInfoPopUp is called.
		this.DisabledFirstBillingCampaignInfoPopUp(); 
	} 
	 
	// ------------------<<< CALL FUNCTION >>>------------------ 
	// OPEN FirstBillingCampaignInfoPopUp 
	public void EnabledFirstBillingCampaignInfoPopUp() { 
		// Activates the whole hierarchy, then re-enables every listed panel and collider and the
		// image that the disable method turned off.
		gameObject.SetActiveRecursively(true); 
		 
		for(int i=0; i<this.Panel.Length; i++) { 
			this.Panel[i].enabled = true; 
		} 
		 
		for(int i=0; i<this.bCollider.Length; i++) { 
			this.bCollider[i].enabled = true; 
		} 
		 
		this.ImageObj.active = true; 
	} 
	 
	// CLOSE FirstBillingCampaignInfoPopUp 
	public void DisabledFirstBillingCampaignInfoPopUp() { 
		// Turns off the listed panels, colliders and image, then deactivates the whole hierarchy.
		for(int i=0; i<this.Panel.Length; i++) { 
			this.Panel[i].enabled = false; 
		} 
		 
		for(int i=0; i<this.bCollider.Length; i++) { 
			this.bCollider[i].enabled = false; 
		} 
		 
		this.ImageObj.active = false; 
		 
		gameObject.SetActiveRecursively(false); 
	} 
	 
	// SetUp Text 
	public void SetUp(INFO_TYPE type) { 
 
		infoType = type; 
		 
		// This layout leaves the open tween to LoadImage, which plays it after the texture
		// arrives.
		if( type == INFO_TYPE.FIRST_BILING ) { 
			
			GoePopUpManager.Instance.DrawNowLoading(); 
			 
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(750000000); 
		 
			this.MainLabel.text = GoeDataTableManager.Instance.GetText(750000001); 
			MainLabel.transform.localScale = new Vector3( 28.0f, 28.0f, 1.0f ); 
			TitleLabel.transform.localScale = new Vector3( 32.0f, 32.0f, 1.0f ); 
		 
			StartCoroutine( LoadImage() ); 
			 
			// Buttons and Colliders share the index order 0 OK, 1 Ticket, 2 Close; this layout
			// shows Ticket and Close.
			Buttons[ 0 ].SetActiveRecursively( false ); 
			Buttons[ 1 ].SetActiveRecursively( true ); 
			Buttons[ 2 ].SetActiveRecursively( true ); 
			 
			Colliders[ 0 ].enabled = false; 
			Colliders[ 1 ].enabled = true; 
			Colliders[ 2 ].enabled = true; 
		 
			this.CloseButtonLabel.text = GoeDataTableManager.Instance.GetText(2002049); 
			 
			this.TicketButtonLabel.text = GoeDataTableManager.Instance.GetText(2002100); 
			 
		} else if( type == INFO_TYPE.TUTORIAL ) { 
			 
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(750000002); 
			 
			this.MainLabel.text = GoeDataTableManager.Instance.GetText(750000003); 
			MainLabel.transform.localScale = new Vector3( 28.0f, 28.0f, 1.0f ); 
			TitleLabel.transform.localScale = new Vector3( 32.0f, 32.0f, 1.0f ); 
			 
			this.Image.material.mainTexture = ImageTexture[0]; 
			 
			// The tutorial layout shows only the OK button.
			Buttons[ 0 ].SetActiveRecursively( true ); 
			Buttons[ 1 ].SetActiveRecursively( false ); 
			Buttons[ 2 ].SetActiveRecursively( false ); 
			 
			Colliders[ 0 ].enabled = true; 
			Colliders[ 1 ].enabled = false; 
			Colliders[ 2 ].enabled = false; 
			 
			this.OKButtonLabel.text = GoeDataTableManager.Instance.GetText(2002018); 
			 
			this.tPosition.Play(true); 
			 
		} else if( type == INFO_TYPE.LIMIT_STAGE ) { 
			 
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(750000004); 
			 
			this.MainLabel.text = GoeDataTableManager.Instance.GetText(750000005); 
			MainLabel.transform.localScale = new Vector3( 23.0f, 23.0f, 1.0f ); 
			TitleLabel.transform.localScale = new Vector3( 32.0f, 32.0f, 1.0f ); 
			 
			this.Image.material.mainTexture = ImageTexture[1]; 
			 
			Buttons[ 0 ].SetActiveRecursively( false ); 
			Buttons[ 1 ].SetActiveRecursively( true ); 
			Buttons[ 2 ].SetActiveRecursively( true ); 
			 
			Colliders[ 0 ].enabled = false; 
			Colliders[ 1 ].enabled = true; 
			Colliders[ 2 ].enabled = true; 
			 
			this.CloseButtonLabel.text = GoeDataTableManager.Instance.GetText(2002049); 
			 
			// In this layout the ticket button takes the same text id as the tutorial OK button.
			this.TicketButtonLabel.text = GoeDataTableManager.Instance.GetText(2002018); 
			 
			this.tPosition.Play(true); 
			 
		} else if( type == INFO_TYPE.ENJOY_SLOT ) { 
			 
			// Every %s in the title and body is replaced with the app version.
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(750000006).Replace("%s", GoeUserStatusManager.Instance.AppVersion); 
			 
			this.MainLabel.text = GoeDataTableManager.Instance.GetText(750000007).Replace("%s", GoeUserStatusManager.Instance.AppVersion); 
			MainLabel.transform.localScale = new Vector3( 23.0f, 23.0f, 1.0f ); 
			TitleLabel.transform.localScale = new Vector3( 29.0f, 29.0f, 1.0f ); 
			 
			this.Image.material.mainTexture = ImageTexture[2]; 
			 
			Buttons[ 0 ].SetActiveRecursively( true ); 
			Buttons[ 1 ].SetActiveRecursively( false ); 
			Buttons[ 2 ].SetActiveRecursively( false ); 
			 
			Colliders[ 0 ].enabled = true; 
			Colliders[ 1 ].enabled = false; 
			Colliders[ 2 ].enabled = false; 
			 
			this.OKButtonLabel.text = GoeDataTableManager.Instance.GetText(2002036); 
			 
			this.tPosition.Play(true); 
			 
		} 
	} 
	 
//	Image表示 
	private IEnumerator LoadImage() { 
		 
		// Waits for the asset bundle object to be ready before reading it as a texture.
		yield return this.StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject( gameObject, "P_FirstBillingCampaignImage", false ) ); 
		 
		Texture2D tex = BriterenPatchManager.Instance.GetAssetBundleObject( gameObject, "P_FirstBillingCampaignImage" ) as Texture2D; 
		 
		this.Image.material.mainTexture = tex; 
		 
		this.tPosition.Play(true); 
		 
		// Follows the DrawNowLoading call made in SetUp, once the texture is in place and the
		// tween has started.
		GoePopUpManager.Instance.DrawSpace(); 
		 
	} 
	 
	// OKボタン 
	public void TapOKButton() { 
		 
		// The close tween always plays; what follows depends on the layout from SetUp.
		this.tPosition.Play(false); 
		 
		// The tutorial layout acts at once: the stage phase becomes MENU_OPEN and the ticket
		// button action runs with this object.
		if( infoType == INFO_TYPE.TUTORIAL ) { 
			 
			// ぼったちゃんのメニューを開く 
			this.sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.MENU_OPEN, NorvaLix.STAGE_PHASE.MENU_OPEN); 
			this.sManager.sMenuController.TapTicketButton( gameObject ); 
			 
		} else if( infoType == INFO_TYPE.LIMIT_STAGE ) { 
			 
			this.sManager.sPopUpController.TapCloseLimitStageCheckPopUp(); 
			 
		} else if( infoType == INFO_TYPE.ENJOY_SLOT ) { 
			 
			// This branch waits 0.31 seconds before hiding the popup and opening the slot.
			StartCoroutine( WaitEraseBonusPopUpforEnjoySlot() ); 
			 
		} else { 
			 
			// Any other layout, including FIRST_BILING, runs WaitEraseBonusPopUp.
			StartCoroutine( WaitEraseBonusPopUp() ); 
			 
		} 
	} 
	 
	// Closeボタン 
	public void TapCloseButton() { 
		 
		// Nothing here hides the popup directly; closing is left to the popup controller.
		sManager.sPopUpController.TapCloseFirstBillingInfo(); 
		 
	} 
	 
	void FinSaveUserTutorial(GalreBex.ErrorCode eCode) {  
		if (eCode == GalreBex.ErrorCode.s_OK) { 
		} 
	} 
	 
//	boot見せる前に呼ぶコールバック 
	private IEnumerator WaitEraseBonusPopUp() { 
		 
		// After 0.31 seconds the popup is hidden, the current effect is removed and the ticket
		// button action runs.
		yield return new WaitForSeconds( 0.31f ); 
		 
		DisabledFirstBillingCampaignInfoPopUp(); 
		sManager.sPopUpController.RemoveNowEffect(); 
		sManager.sMenuController.TapTicketButton(gameObject); 
		 
	} 
	 
//	boot見せる前に呼ぶコールバック エンジョイスロット用 
	private IEnumerator WaitEraseBonusPopUpforEnjoySlot() { 
		 
		yield return new WaitForSeconds( 0.31f ); 
		 
		DisabledFirstBillingCampaignInfoPopUp(); 
		sManager.sPopUpController.RemoveNowEffect(); 
		 
		// The slot type is set to ENJOY before the slot button action runs.
		GoeDynamicStatusManager.Instance.SlotType = BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY; 
		sManager.sMenuController.TapSlotButton(); 
		 
	} 
} 
