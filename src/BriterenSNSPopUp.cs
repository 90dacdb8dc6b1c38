/// <summary>
/// Offers to post a cleared quest to Twitter or Facebook for an item reward, and shows what each
/// post gives. SetSNS fills the text, icon and reward slots from the mst_quests and itemdatas
/// tables, and re-enables both buttons. A tap stores SNSType (1 Twitter, 2 Facebook) and goes
/// through FinSNSConnect, which records the quest as posted and calls SNSPopup with FinPostSNS as
/// the callback. On success, the matching button is greyed out and disabled, and a dialog appears;
/// dismissing it refreshes StageSelect. QuestID and SNSType carry state from the tap into these
/// callbacks.
/// </summary>
public class BriterenSNSPopUp : UnityEngine.MonoBehaviour {
	/// <summary>
	/// クエスト内容
	/// </summary>

public UILabel QuestContent;
	/// <summary>
	/// クエスト内容
	/// </summary>

public UILabel QuestClear;
	/// <summary>
	/// ラベル
	/// </summary>

public UILabel[] RewardLabel;
	/// <summary>
	/// ボタンラベル
	/// </summary>

public UILabel[] ButtonLabel;
	/// <summary>
	/// 画像
	/// </summary>

public UISprite QuestIcon;
	/// <summary>
	/// ボタン
	/// </summary>

public UISprite TwitterButton;
	/// <summary>
	/// ボタン
	/// </summary>

public UISprite FaceBookButton;
	/// <summary>
	/// フリーチケットアイコン
	/// </summary>

public UISprite[] FreeTicketIcon;
	/// <summary>
	/// 赤チケットアイコン
	/// </summary>

public UISprite[] RedTicketIcon;
	/// <summary>
	/// 青チケットアイコン
	/// </summary>

public UISprite[] BlueTicketIcon;
	/// <summary>
	/// Twitter
	/// </summary>

public UnityEngine.BoxCollider TwitterCollider;
	/// <summary>
	/// FaceBook
	/// </summary>

public UnityEngine.BoxCollider FaceBookCollider;
	/// <summary>
	/// ステージセレクト
	/// </summary>

public BriterenStageSelect StageSelect;
    /// <summary>
    /// クエストID
    /// </summary>

private int QuestID;
    /// <summary>
    /// ツイートタイプ
    /// </summary>

private int SNSType;
    /// <summary>
    /// SNSセット
    /// </summary>
    /// <param name="_id">ID</param>

public void SetSNS( int _id ) {
		// Kept so the post callbacks know which quest to record and send.
		this.QuestID = _id;
		GoeTableData _TQuest = GoeDataTableManager.Instance.GetTableData("mst_quests");
		this.QuestContent.text = GoeDataTableManager.Instance.GetText(_TQuest.GetIntFromId(this.QuestID, "mQuestInfoTxtID"));
		string text = GoeDataTableManager.Instance.GetText(4000124);
		string _questName = GoeDataTableManager.Instance.GetText(_TQuest.GetIntFromId(this.QuestID, "mGetNameTxtID"));
		// Here %d is replaced with the quest name string, not a number.
		text = text.Replace("%d", _questName);
		this.QuestClear.text = text;
		// The _a sprites and enabled colliders undo any greyed-out _c state left over from an
		// earlier post.
		this.TwitterButton.spriteName = "bt_post_tw01_a";
		this.TwitterCollider.enabled = true;
		this.FaceBookButton.spriteName = "bt_post_fb01_a";
		this.FaceBookCollider.enabled = true;
		this.QuestIcon.spriteName = _TQuest.GetStringFromId(this.QuestID, "mIconImageID");
		// Index 0 is Twitter and index 1 is Facebook, the same indexing used by the icon,
		// RewardLabel and ButtonLabel arrays.
		int[] array = new int[2];
		array[0] = _TQuest.GetIntFromId(this.QuestID, "tw_item_id");
		array[1] = _TQuest.GetIntFromId(this.QuestID, "fb_item_id");
		GoeTableData _TItemData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		for(int i = 0; i < array.Length; i++) {
			// All three ticket icons are hidden first so exactly one shows: category 94 is free,
			// 91 is blue, and any other category is red.
			this.FreeTicketIcon[i].enabled = false;
			this.RedTicketIcon[i].enabled = false;
			this.BlueTicketIcon[i].enabled = false;
			int _type = _TItemData.GetIntFromId(array[i], "category");
			if ( _type == 94 )
				this.FreeTicketIcon[i].enabled = true;
			else if ( _type == 91 )
				this.BlueTicketIcon[i].enabled = true;
			else
				this.RedTicketIcon[i].enabled = true;
			// The clearance value is the number written into the reward label's %d.
			int _num = _TItemData.GetIntFromId(array[i], "clearance");
			string _text = GoeDataTableManager.Instance.GetText(4000125);
			this.RewardLabel[i].text = _text.Replace("%d", _num.ToString());
			this.ButtonLabel[i].text = GoeDataTableManager.Instance.GetText(4000129);
		}
	}
    /// <summary>
    /// Twitterボタンを閉じる
    /// </summary>

private void CloseTwitterButton() {
		// Index 0 is the Twitter slot; the label changes to text 4000130 once the post is done.
		this.ButtonLabel[0].text = GoeDataTableManager.Instance.GetText(4000130);
		this.TwitterButton.spriteName = "bt_post_tw01_c";
		this.TwitterCollider.enabled = false;
	}
    /// <summary>
    /// FaceBookボタンを閉じる
    /// </summary>

private void CloseFaceBookButton() {
		this.ButtonLabel[1].text = GoeDataTableManager.Instance.GetText(4000130);
		this.FaceBookButton.spriteName = "bt_post_fb01_c";
		this.FaceBookCollider.enabled = false;
	}
    /// <summary>
    /// ボタン閉じる
    /// </summary>

public void TapCloseButton() {
		// Colliders are turned off before StageSelect closes the popup, so no further taps arrive
		// during closing.
		this.TwitterCollider.enabled = false;
		this.FaceBookCollider.enabled = false;
		this.StageSelect.CloseSNSPopUp();
	}
    /// <summary>
    /// Twitterボタン
    /// </summary>

public void TapTwitterButton() {
		SNSType = 1;
		// The tap passes s_OK directly, so the error branch in FinSNSConnect is not reached from
		// these buttons.
		FinSNSConnect(GalreBex.ErrorCode.s_OK);
	}
    /// <summary>
    /// FaceBookボタン
    /// </summary>

public void TapFaceBookButton() {
		SNSType = 2;
		FinSNSConnect(GalreBex.ErrorCode.s_OK);
	}
    /// <summary>
    /// SNS連携終了
    /// </summary>
    /// <param name="eCode">EErrorCodeエラーコード</param>

private void FinSNSConnect( GalreBex.ErrorCode eCode ) {
		if ( eCode == GalreBex.ErrorCode.s_OK ) {
			// SNSType 1 means Twitter; any other value is treated as Facebook.
			if ( SNSType == 1 ) {
				// The quest is recorded as posted before SNSPopup runs, whatever result the post
				// later has.
				GoeUserStatusManager.Instance.AddPostTwitterQuestID(QuestID);
			}
			else {
				GoeUserStatusManager.Instance.AddPostFaceBookQuestID(QuestID);
			}
			CallBack.NetWorkCallBack _pCallBack = new CallBack.NetWorkCallBack(FinPostSNS);
			GalreBexVariable.Instance.SNSPopup(QuestID, SNSType, _pCallBack);
		}
		else {
			GoePopUpManager.Instance.DrawWaitCircle(false);
		}
	}
    /// <summary>
    /// SNS連携終了
    /// </summary>
    /// <param name="eCode">EErrorCodeエラーコード</param>

private void FinPostSNS( GalreBex.ErrorCode eCode ) {
		// Only success greys out the button and shows the dialog; the wait circle is hidden in
		// either case.
		if ( eCode == GalreBex.ErrorCode.s_OK ) {
			if ( SNSType == 1 ) {
				CloseTwitterButton();
			}
			else {
				CloseFaceBookButton();
			}
			CallBack.CallBack pointer = new CallBack.CallBack(FinCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, pointer, 20000035, null);
		}
		GoePopUpManager.Instance.DrawWaitCircle(false);
	}
    /// <summary>
    /// コールバック
    /// </summary>
    /// <param name="Type">CallBackTypeタイプ</param>

private void FinCallBack( NorvaLix.CallBackType Type ) {
		GoePopUpManager.Instance.RemoveDialog();
		// After the dialog is removed, StageSelect refreshes its values to reflect the post.
		this.StageSelect.UpdateParamater();
	}
}
