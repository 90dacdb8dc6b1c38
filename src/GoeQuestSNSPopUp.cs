/*
 * Fills and runs the quest share popup. SetSNS loads the quest's texts, icon and two reward rows
 * from the mst_quests and itemdatas tables, shows the share buttons only for cleared quests, and
 * closes each button already used for this quest according to GoeUserStatusManager. A tap sets a
 * request flag and SNSType and calls SNSPopup on the network. On success the button closes and a
 * dialog opens, and dismissing that dialog records the quest ID as posted. SNSType 1 means
 * Twitter; FinPostSNS treats any other value as Facebook.
 */
using UnityEngine;
using System.Collections;

public class GoeQuestSNSPopUp : MonoBehaviour {

	public UILabel 		QuestContent;
	public UILabel 		QuestInfoDetail;
	public GameObject 	QuestTitleGroup;
	public UILabel 		QuestInfoTitleLabel;
	public UILabel 		QuestInfoLabel;
	public UILabel[] 	RewardLabel;
	public UILabel[] 	ButtonLabel;
	public UISprite 	QuestIcon;
	public UISprite 	TwitterButton;
	public UISprite 	FaceBookButton;
	public UISprite[] 	FreeTicketIcon;
	public UISprite[] 	RedTicketIcon;
	public UISprite[] 	BlueTicketIcon;
	public GameObject 	QuestClearIcon;
	public UISprite 	QuestBackground;
	public UILabel 		QuestMessage;
	public GameObject   closePopupButton;
	public BoxCollider 	TwitterCollider;
	public BoxCollider 	FaceBookCollider;

	/// <summary>
	/// The quest shown, set by SetSNS and used by every later tap and callback.
	/// </summary>
	private int QuestID;
	private int SNSType;
	/// <summary>
	/// Set when a post is requested; cleared on failure or once FinCallBack records the post.
	/// </summary>
	private bool requestTwitter = false;
	private bool requestFacebook = false;
	
	public void SetSNS(int _id, bool isCleared)
	{
		// Resetting both flags drops any request left over from a quest shown earlier.
		requestTwitter = false;
		requestFacebook = false;
		
		QuestID = _id;
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_quests");

		// The quest name replaces %d in the info line in both branches.
		string _questName = GoeDataTableManager.Instance.GetText(table.GetIntFromId(QuestID, "mGetNameTxtID"));
		
		// Cleared quests show the achievement text and put the title group at y -80; other quests
		// show the info and detail texts with the title at y -136.
		if(isCleared)
		{
			QuestContent.text = GoeDataTableManager.Instance.GetText(table.GetIntFromId(QuestID, "mAchievementText"));
			QuestInfoTitleLabel.text = GoeDataTableManager.Instance.GetText(2002047);
			string _strTanker = GoeDataTableManager.Instance.GetText(4000124);
			_strTanker = _strTanker.Replace("%d", _questName);
			QuestInfoLabel.text = _strTanker;
			QuestTitleGroup.transform.localPosition = new Vector3(0, -80, 0);
			QuestMessage.enabled = true;
			QuestInfoDetail.enabled = false;
		}
		else 
		{
			QuestContent.text = GoeDataTableManager.Instance.GetText(table.GetIntFromId(QuestID, "mQuestInfoTxtID"));
			QuestInfoTitleLabel.text = GoeDataTableManager.Instance.GetText(4000131);
			string _strTanker = GoeDataTableManager.Instance.GetText(4000132);
			_strTanker = _strTanker.Replace("%d", _questName);
			QuestInfoLabel.text = _strTanker;
			QuestTitleGroup.transform.localPosition = new Vector3(0, -136, 0);
			QuestInfoDetail.text = GoeDataTableManager.Instance.GetText(table.GetIntFromId(QuestID, "mDetailTxtID"));
			QuestMessage.enabled = false;
			QuestInfoDetail.enabled = true;
		}
					
		// Both buttons start in their active sprite with colliders on; the checks at the end close
		// any button already used.
		TwitterButton.spriteName = "bt_post_tw01_a";
		TwitterCollider.enabled = true;
		FaceBookButton.spriteName = "bt_post_fb01_a";
		FaceBookCollider.enabled = true;
		
		QuestIcon.spriteName = table.GetStringFromId(QuestID, "mIconImageID");

		// Index 0 is the Twitter reward and index 1 the Facebook reward; the icon, label and
		// button arrays are indexed the same way, so each needs at least two elements.
		int[] rewardID = new int[2];
		rewardID[0] = table.GetIntFromId(QuestID, "tw_item_id");
		rewardID[1] = table.GetIntFromId(QuestID, "fb_item_id");
		
		for( int i = 0; i < rewardID.Length; i++ )
		{
			// All three icons are hidden first so that exactly one shows per row: category 94
			// shows the free icon, 91 the blue one, and any other the red one.
			FreeTicketIcon[i].enabled = false;
			RedTicketIcon[i].enabled = false;
			BlueTicketIcon[i].enabled = false;
			int _category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", rewardID[i], "category");
			if( _category == 94 ){
				FreeTicketIcon[i].enabled = true;
			}else if( _category == 91 ){
				BlueTicketIcon[i].enabled = true;
			}else{
				RedTicketIcon[i].enabled = true;
			}
			int _getRewardount = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", rewardID[i], "clearance");
			string _strTanker = GoeDataTableManager.Instance.GetText(4000125);
			// The item's clearance value replaces %d in the reward text.
			RewardLabel[i].text = _strTanker.Replace("%d",_getRewardount.ToString());
			ButtonLabel[i].text = GoeDataTableManager.Instance.GetText(4000129);
		}
		
		// The clear mark and both share buttons are visible only for cleared quests.
		QuestClearIcon.SetActiveRecursively(isCleared);
		TwitterCollider.gameObject.SetActiveRecursively( isCleared );
		FaceBookCollider.gameObject.SetActiveRecursively( isCleared );
		
		
		QuestBackground.spriteName = isCleared ? "fr_qtpanel_bg_clear01" : "fr_qtpanel_bg_normal01";
		
		// Runs after the reset above, so an earlier post overrides the active sprite and collider.
		if ( isPostTwitter(QuestID) )
		{
			CloseTwitterButton();
		} 
		if ( IsPostFacebook(QuestID) )
		{
			CloseFaceBookButton();
		}
	}
	
	/// <summary>
	/// Marks the button as used: the label text changes, the sprite swaps, and the disabled
	/// collider stops further taps.
	/// </summary>
	private void CloseTwitterButton(){
		ButtonLabel[0].text = GoeDataTableManager.Instance.GetText(4000130);
		TwitterButton.spriteName = "bt_post_tw01_c";
		TwitterCollider.enabled = false;
	}
	
	private void CloseFaceBookButton(){
		ButtonLabel[1].text = GoeDataTableManager.Instance.GetText(4000130);
		FaceBookButton.spriteName = "bt_post_fb01_c";
		FaceBookCollider.enabled = false;
	}
	
	/// <summary>
	/// Turns off both share colliders and gives input back to the scene's main UI.
	/// </summary>
	public void TapCloseButton(){
		
		TwitterCollider.enabled = false;
		FaceBookCollider.enabled = false;
		
		GoeQuestScene.Instance.EnableMainUICollider();
	}
	
	public void TapTwitterButton(){
		// A tap is ignored for a quest already posted to this service.
		if ( isPostTwitter( QuestID ) ) {
			return;
		}
		requestTwitter = true;
		SNSType = 1;
		// FinSNSConnect is called directly with a success code, so the post request is sent at
		// once.
		FinSNSConnect(GalreBex.ErrorCode.s_OK);
	}
	
	public void TapFaceBookButton(){
		if ( IsPostFacebook( QuestID ) ) {
			return;
		}
		requestFacebook = true;
		SNSType = 2;
		FinSNSConnect(GalreBex.ErrorCode.s_OK);
	}
	
	private void FinSNSConnect(GalreBex.ErrorCode eCode)
	{
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinPostSNS);
			GalreBexVariable.Instance.SNSPopup(QuestID, SNSType, callback);	
		}
		else
		{
			requestTwitter = false;
			requestFacebook = false;
			GoePopUpManager.Instance.DrawWaitCircle( false );
		}
	}
	
	private void FinPostSNS(GalreBex.ErrorCode eCode)
	{
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			// On success the used button closes at once and a confirmation dialog opens;
			// dismissing it runs FinCallBack.
			if( SNSType == 1)
			{
				CloseTwitterButton();
			}
			else
			{
				CloseFaceBookButton();
			}
		    CallBack.CallBack callback = new CallBack.CallBack(FinCallBack);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, callback, 20000035, null);
		}
		else
		{
			// On failure both flags are cleared, so FinCallBack records nothing; the wait circle
			// is hidden in either case.
			requestTwitter = false;
			requestFacebook = false;
		}
		GoePopUpManager.Instance.DrawWaitCircle( false );
	}
	private void FinCallBack( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();
		// The quest ID is stored as posted only once the dialog is dismissed, and isPostTwitter
		// and IsPostFacebook read this store.
		if(requestTwitter)
		{
			GoeUserStatusManager.Instance.AddPostTwitterQuestID(QuestID);
			requestTwitter = false;
			CloseTwitterButton();
		}
		if(requestFacebook)
		{
			GoeUserStatusManager.Instance.AddPostFaceBookQuestID(QuestID);
			requestFacebook = false;
			CloseFaceBookButton();
		}
	}
	
	/// <summary>
	/// A linear scan of the stored IDs; each entry is unboxed as an int, so the list must hold only
	/// ints.
	/// </summary>
	private bool isPostTwitter( int pQuestID )
	{
		ArrayList postQuestID = GoeUserStatusManager.Instance.GetPostTwitterQuestID();
		
		for ( int i = 0; i < postQuestID.Count; i++ )
		{
			if ( (int)postQuestID[i] == pQuestID )
			{
				return true;
			}
		}
		
		// still not tweeted
		return false;
	}
	
	private bool IsPostFacebook( int pQuestID )
	{
		ArrayList pType = GoeUserStatusManager.Instance.GetPostFaceBookQuestID();
		
		for ( int i = 0; i < pType.Count; i++ )
		{
			if ( (int)pType[i] == pQuestID)
			{
				return true;
			}
		}
		
		// still not posted
		return false;
	}
}
