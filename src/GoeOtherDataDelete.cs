/*
 * Data-delete panel that deletes carry-over data, unlinks Facebook or Twitter, and logs out of the
 * Google Play game service. Each button opens a yes/no dialog through CreateDialog and records its
 * choice in DataDeleteType. DialogCallBack then either sends a server request with NetworkReciver
 * as the callback or acts locally. Character deletion shows a warning window first; on server
 * success it wipes local data and restarts at the title after a fade. OpenDialogFlag, NetworkFlag
 * and DrawWAarning block repeated taps and the back button while a dialog, request or warning is
 * open.
 */
using UnityEngine;
using System.Collections;
using CallBack;
using NorvaLix;
using POPUP;

public class GoeOtherDataDelete : GoeOtherBase {

	/// <summary>
	/// DDT_NONE means no action is pending; the type is reset to it after a "no" answer and after
	/// every network reply.
	/// </summary>
	public enum DATA_DELETE_TYPE {
		DDT_NONE,
		DDT_CHARACTER,
		DDT_FACEBOOK,
		DDT_TWITTER,
		DDT_GOOGLEPLUS_LOGOUT,
		DDT_GOOGLEPLUS_DISCONNECT,
	}

	/// <summary>
	/// Moved by Awake when the Google Play game service is in use.
	/// </summary>
	public GameObject characterBtnObj;

	public GameObject twitterBtnObj;
	public BoxCollider twitterButtonBox;		// Twitter連携解除ボタンのボックスコライダー
	public UILabel twitterButtonLabel;			// Twitter連携解除ボタンのテキスト

	public GameObject facebookBtnObj;
	public BoxCollider facebookButtonBox;		// Facebook連携解除ボタンのボックスコライダー
	public UILabel facebookButtonLabel;			// Facebook連携解除ボタンのテキスト

	public GameObject googlePlusLogoutBtnObj;
	public GameObject googlePlusDisconnectBtnObj;
	
	public TweenPosition WarningTween;			// 警告ウインドウのTween
	public UISprite MaskImage;					// Maskイメージ
	public BoxCollider MaskCollider;			// MaskColider
	
	/// <summary>
	/// True from TapCharacterButton until TapOkButton or TapCancelButton. While it is set, the back
	/// button cancels the warning instead of leaving the panel.
	/// </summary>
	private bool DrawWAarning = false;			// 警告を表示しているか
	public GoeMaskAnimation ma;
	/// <summary>
	/// Set when a dialog opens and read by both DialogCallBack and NetworkReciver, so it must stay
	/// unchanged until the server replies.
	/// </summary>
	private DATA_DELETE_TYPE DataDeleteType {	// 削除する種類
		get;
		set;
	}
	/// <summary>
	/// Blocks new dialogs and the back button until DialogCallBack clears it.
	/// </summary>
	private bool OpenDialogFlag {				// ダイアログ表示フラグ
		get;
		set;
	}
	/// <summary>
	/// Set when a server request is sent and cleared by NetworkReciver. TitleBack clears it again
	/// before restarting.
	/// </summary>
	private bool NetworkFlag {					// ネットワーク通信用
		get;
		set;
	}
	
	//! DEBUG
	public bool DebugDataCreateFlag = false;
	/// <summary>
	/// Each debug method runs only while its flag is set and then clears the flag, so one setting
	/// triggers a single run.
	/// </summary>
	public bool DebugFaceBookClear = false;
	public bool DebugTwitterClear = false;
	public bool DebugSNSInfoLogFlag = false;
	public bool DebugCharacterLocalDataSaveFlag = false;
	public bool DebugCharacterLocalDataDeleteFlag = false;
	public bool DebugCharacterLocalDataLogFlag = false;
	
	// Use this for initialization
	private void Awake() {
		// The disconnect button is always removed. The logout button is kept only when the Google
		// Play game service is used, and in that case the character button moves to (0, 40, -10).
		Destroy(googlePlusDisconnectBtnObj);
		if(GoeUserStatusManager.Instance.UseGooglePlayGameService == false){
			Destroy(googlePlusLogoutBtnObj);
		}else{
			characterBtnObj.transform.localPosition = new Vector3(0, 40, -10);
		}
	}
	
	// Use this for initialization
	private void Start () {
		// The panel starts with the mask closed.
		UpdateMask(false);
	}
	
	// Update is called once per frame
	private void Update () {
	}
	
	/// <summary>
	/// Runs on every Init and re-enables both SNS unlink buttons.
	/// </summary>
	public override void ProcessInit() {
		base.ProcessInit();
		CheckButtonActive();
	}

	private void OnEnable () {
		// The back event is subscribed only while the panel is enabled, so hidden panels never
		// receive it.
		BriterenInputManager.inputBackButtonEvent += this.TapBackButton;
	}
	
	private void OnDisable () {
		BriterenInputManager.inputBackButtonEvent -= this.TapBackButton;
	}
	
	// TapBackButton
	public override void TapBackButton() {
		
		// ポップアップ表示中は何も行わない
		if( GoePopUpManager.Instance.CheckDrawPopUp() ) { return; }
		
		// ExistSendErrorでポップアップを一つ開いているのでOpenDialogFlagが残っているためReturn
		if(OpenDialogFlag || NetworkFlag) {
			return;
		}

		// 演出再生中は何もしない
		if(IsPlayPerform()) {
			return;
		}

		// With the warning open, back acts as Cancel; otherwise the back sound plays and the panel
		// reverses.
		if (DrawWAarning == true) {
			TapCancelButton();
		} else {
			base.TapBackButton();
			Reverse();
		}
	}

	// CharacterButtonタップ
	private void TapCharacterButton() {
		// Only opens the warning and the mask; no dialog appears until TapOkButton.
		DrawWAarning = true;
		WarningTween.Play(true);
		UpdateMask(true);
	}

	
	// FacebookButtonタップ
	private void TapFacebookButton() {
		// The number is a text id handed to the popup manager for the dialog message.
		CreateDialog(DATA_DELETE_TYPE.DDT_FACEBOOK, 20000054);
	}
	
	// TwitterButtonタップ
	private void TapTwitterButton() {
		CreateDialog(DATA_DELETE_TYPE.DDT_TWITTER, 20000055);
	}

	private void TapGooglePlusButtonLogout() {
		CreateDialog (DATA_DELETE_TYPE.DDT_GOOGLEPLUS_LOGOUT, 20000071);
	}

	private void TapGooglePlusButtonDisconnect(){
		CreateDialog (DATA_DELETE_TYPE.DDT_GOOGLEPLUS_DISCONNECT, 20000074);
	}
	
	// OkButtonタップ
	private void TapOkButton() {
		DrawWAarning = false;
		WarningTween.Play(false);
		UpdateMask (false);
		
		// The warning and mask close first, then a final yes/no confirmation is asked for
		// character deletion.
		CreateDialog(DATA_DELETE_TYPE.DDT_CHARACTER, 20000016);
	}
	
	// CancelButtonタップ
	private void TapCancelButton() {
		DrawWAarning = false;
		WarningTween.Play(false);
		UpdateMask (false);
	}
	
	// Maskイメージ表示非表示
	private void UpdateMask(bool _state) {
		// Both directions pass ma to the mask manager, which performs the open or close.
		if (_state) {
			GoeMaskManager.Instance.OpenMask (ma, 0.2f, 0.75f);
		} else {
			GoeMaskManager.Instance.CloseMask (ma, 0.2f);
		}
	}
	
	// 現在の引継ぎデータを削除しますか？
	private void CreateDialog(DATA_DELETE_TYPE dataDeleteType, int textId) {
		if(IsOtherPerform() || OpenDialogFlag) {			// 演出再生中またはダイアログ表示中は何もしない
			return;
		}
		 
		// データ削除用ダイアログ作成
		DataDeleteType = dataDeleteType;
		
		// DialogのCallBackのListener
		CallBack.CallBack callBack = DialogCallBack;
		// ダイアログ表示
		GoePopUpManager.Instance.CreateDialog(DialogType.YES_NO, callBack, textId, null);
		// Set after the dialog is created, so further taps are rejected until DialogCallBack runs.
		OpenDialogFlag = true;
		
	}
	
	// DialogのCallBackのListener
	private void DialogCallBack(CallBackType Type) {
		// パラメータでYesNo処理を分ける
		if (Type == CallBackType.YES) {
			
			// ネットワーク通信用のListener
			NetWorkCallBack netWorkCallBack = NetworkReciver;
			
			// For character deletion and for linked SNS accounts, a request is sent, NetworkFlag
			// is set and input colliders are disabled, and DataDeleteType is kept for
			// NetworkReciver. Any unlisted value, including DDT_NONE, fades out to the title with
			// input disabled.
			switch (DataDeleteType) {
				
			// プレイヤーデータの引継ぎを削除するならサーバーのデータを引継ぎを削除された状態に更新する
			case DATA_DELETE_TYPE.DDT_CHARACTER:
				GalreBexVariable.Instance.DataDelete(netWorkCallBack);
				NetworkFlag = true;
				EnableButton(false);
				break;
				
			// Facebook連携解除なら
			case DATA_DELETE_TYPE.DDT_FACEBOOK:
				
				// Facebook連携中ならサーバーのFacebook連携を解除する
				if(IsFacebookLink()) {
					GalreBexVariable.Instance.FacebookLinkedCancel(netWorkCallBack);
					NetworkFlag = true;
					EnableButton(false);
				}
				// Facebook連携していなければサーバーを叩かずに連携解除する
				else {
				
					// Facebookからログアウト（Twitterとの同時ログインは出来ないので順番が大事）
					FaceBookLogout();
					DataDeleteType = DATA_DELETE_TYPE.DDT_NONE;
				}
				break;
				
			// Twitter連携解除なら
			case DATA_DELETE_TYPE.DDT_TWITTER:
				
				// Twitter連携中ならサーバーのTwitter連携を解除する
				if(IsTwitterLink()) {
					GalreBexVariable.Instance.TwitterLinkedCancel(netWorkCallBack);
					NetworkFlag = true;
					EnableButton(false);
				}
				// Twitter連携していなければサーバーを叩かずに連携解除する
				else {
				
					// Twitterからログアウト
					TwitterLogout();
					DataDeleteType = DATA_DELETE_TYPE.DDT_NONE;
				}
				break;

			// GooglePlayGameServiceからのログアウト
			case DATA_DELETE_TYPE.DDT_GOOGLEPLUS_LOGOUT:
				GoeGooglePlayGameServiceManager.Instance.LogoutGooglePlus();
				break;

			// GooglePlayGameServiceからのディスコネクト
			case DATA_DELETE_TYPE.DDT_GOOGLEPLUS_DISCONNECT:
				GoeGooglePlayGameServiceManager.Instance.DisconnectGooglePlus();
				break;

			default:
				EndProcess();
				EnableButton(false);
				break;
			}
		} else {
			// A "no" answer only clears the pending type.
			DataDeleteType = DATA_DELETE_TYPE.DDT_NONE;
		}
		
		// ダイアログ破棄
		GoePopUpManager.Instance.RemoveDialog();
		OpenDialogFlag = false;
	}
	
	// ネットワーク用のListener
	void NetworkReciver(GalreBex.ErrorCode eCode) {
		// 削除処理
		if (eCode == GalreBex.ErrorCode.s_OK) {
			
			// DataDeleteType identifies which request this reply answers. On success, character
			// deletion wipes local data and starts the fade to the title, with input left
			// disabled.
			switch (DataDeleteType) {
			
			// 引継ぎデータの削除
			case DATA_DELETE_TYPE.DDT_CHARACTER:
				// 引継ぎ用のDataを削除する
				DeleteCharacterData();
				// 終了処理開始
				EndProcess();
				break;
				
			// Facebook連携解除
			case DATA_DELETE_TYPE.DDT_FACEBOOK:
				// Facebookからログアウト（必ず行う）
				FaceBookLogout();
				// ローカルストレージのFacebook引継ぎ用データを削除する
				GoeUserStatusManager.Instance.DeleteFaceBookData();
				// Config有効
				EnableButton(true);
				// After unlinking, input comes back, the mask closes and both unlink buttons are
				// re-enabled.
				UpdateMask (false);
				// ボタンの表示させるかの設定
				CheckButtonActive();
				break;
			
			// Twitter連携解除
			case DATA_DELETE_TYPE.DDT_TWITTER:
				// Twitterからログアウト（必ず行う）
				TwitterLogout();
				// ローカルストレージのTwitter引継ぎ用データを削除する
				GoeUserStatusManager.Instance.DeleteTwitterData();
				// Config有効
				EnableButton(true);
				UpdateMask (false);
				// ボタンの表示させるかの設定
				CheckButtonActive();
				break;
			}
		}
		// 通信失敗
		else {
			// Config有効
			EnableButton(true);
			// On failure, input is re-enabled and local data is left untouched, so the same action
			// can be retried.
			UpdateMask (false);
			// ボタンを押したが成功しなかった時はサーバーとローカルは合致していないのでボタンは活性状態になる
			CheckButtonActive();
		}
		// Both flags reset after every reply. On character success, TitleBack clears NetworkFlag
		// again later.
		NetworkFlag = false;
		DataDeleteType = DATA_DELETE_TYPE.DDT_NONE;
	}
	
	// 終了処理
	private void EndProcess() {
		
		// 画面をLoadScreenにして遷移させる（外部からアプリをStart出来ない問題）
		GoeFadeSingleton.Instance.BlackOut(GoeDynamicStatusManager.Instance.FadeTime);		// フェードアウト
		// The restart runs 1.1 seconds after the fade-out starts, regardless of FadeTime. Invoke
		// finds TitleBack by name, so that method must keep its name.
		Invoke("TitleBack", 1.1f);
	}
	
	// Title画面に遷移する
	private void TitleBack() {
		NetworkFlag = false;
		// Restarts the game at the title screen.
		GoeSceneManager.Instance.GameRestart(true, GoeSceneManager.RestartType.Title);
	}
	
	// この画面でのConfigの有効無効
	private void EnableButton(bool flag) {
		// Affects every active BoxCollider under this panel, plus the main scene's back-button
		// collider.
		EnableBoxColider(flag);
		EnableBackButtonCollider(flag);
	}
	
	// SNS連携の連携解除ボタンの表示を判定する
	private void CheckButtonActive() {
		
		// Both buttons are enabled whatever the current link state is.
		SetButtonActiveFacebook(true);
		SetButtonActiveTwitter(true);
	}
	
	// Twitter連携解除ボタンの表示設定
	private void SetButtonActiveTwitter(bool flag) {
		// Returns without change if either reference is missing, so a panel without this button is
		// unaffected.
		if (twitterButtonBox == null || twitterButtonLabel == null) {
			return;
		}
		if (flag) {
			twitterButtonBox.enabled = true;
			twitterButtonLabel.color = Color.white;
		} else {
			twitterButtonBox.enabled = false;
			// The disabled look is the collider turned off and the label greyed to (0.3, 0.3,
			// 0.3).
			twitterButtonLabel.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
		}
	}
	
	// Facebook連携解除ボタンの表示設定
	private void SetButtonActiveFacebook(bool flag) {
		if (facebookButtonBox == null || facebookButtonLabel == null) {
			return;
		}
		if (flag) {
			facebookButtonBox.enabled = true;
			facebookButtonLabel.color = Color.white;
		} else {
			facebookButtonBox.enabled = false;
			facebookButtonLabel.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
		}
	}
	
	// Twitterと連携しているか
	private bool IsTwitterLink() {
		string str = GoeUserStatusManager.Instance.GetMyTwitterScreenName();
		// CompareTo returns 0 only for an equal string, so only an empty screen name counts as
		// unlinked.
		if (str.CompareTo(string.Empty) == 0) {
			return false;
		} else {
			return true;
		}
	}
	
	// Facebookと連携しているか
	private bool IsFacebookLink() {
		string str = GoeUserStatusManager.Instance.GetMyFaceBookName();
		if (str.CompareTo(string.Empty) == 0) {
			return false;
		} else {
			return true;
		}
	}
	

	
	//! @brief デバッグ ダイヤログ作成
	void DebugDataCreate() {
		// Writes sample Twitter and Facebook data for the player and friends into user status,
		// then enables both unlink buttons.
		if (DebugDataCreateFlag == false) {
			return;
		}
		
		// The Twitter lists get ten entries each and the Facebook lists three each, added in
		// matching order.
		ArrayList OtherTwitterFollowerCountList = new ArrayList();
		ArrayList OtherTwitterScreenNameList = new ArrayList();
		ArrayList OtherTwitterImageUrlList = new ArrayList();
		
		OtherTwitterFollowerCountList.Add("10");
		OtherTwitterFollowerCountList.Add("20");
		OtherTwitterFollowerCountList.Add("30");
		OtherTwitterFollowerCountList.Add("40");
		OtherTwitterFollowerCountList.Add("50");
		OtherTwitterFollowerCountList.Add("60");
		OtherTwitterFollowerCountList.Add("70");
		OtherTwitterFollowerCountList.Add("80");
		OtherTwitterFollowerCountList.Add("90");
		OtherTwitterFollowerCountList.Add("100");
		
		OtherTwitterScreenNameList.Add("taro");
		OtherTwitterScreenNameList.Add("jiro");
		OtherTwitterScreenNameList.Add("hana");
		OtherTwitterScreenNameList.Add("kana");
		OtherTwitterScreenNameList.Add("kana_b");
		OtherTwitterScreenNameList.Add("kana_c");
		OtherTwitterScreenNameList.Add("kana_d");
		OtherTwitterScreenNameList.Add("kana_e");
		OtherTwitterScreenNameList.Add("kana_f");
		OtherTwitterScreenNameList.Add("kana_g");
		
		OtherTwitterImageUrlList.Add("taro_a");
		OtherTwitterImageUrlList.Add("jiro_a");
		OtherTwitterImageUrlList.Add("hana_a");
		OtherTwitterImageUrlList.Add("kana_a");
		OtherTwitterImageUrlList.Add("kana_b");
		OtherTwitterImageUrlList.Add("kana_c");
		OtherTwitterImageUrlList.Add("kana_d");
		OtherTwitterImageUrlList.Add("kana_e");
		OtherTwitterImageUrlList.Add("kana_f");
		OtherTwitterImageUrlList.Add("kana_g");
		
		GoeUserStatusManager.Instance.SetMyTwitterData("123", "self", "self_a");
		GoeUserStatusManager.Instance.SetOtherTwitterData(OtherTwitterFollowerCountList, OtherTwitterScreenNameList, OtherTwitterImageUrlList);
		GoeUserStatusManager.Instance.SetInviteTwitterID("1987");
		GoeUserStatusManager.Instance.SetInviteTwitterID("19876");
		
		ArrayList friendFacebookData = new ArrayList();
		ArrayList OtherFacebookUserName = new ArrayList();
		
		friendFacebookData.Add("60");
		friendFacebookData.Add("70");
		friendFacebookData.Add("80");
		
		OtherFacebookUserName.Add("saburo");
		OtherFacebookUserName.Add("siro");
		OtherFacebookUserName.Add("satiko");
		
		GoeUserStatusManager.Instance.SetMyFaceBookData("456", "mine");
		GoeUserStatusManager.Instance.SetFaceBookFriendData(friendFacebookData, OtherFacebookUserName);
		GoeUserStatusManager.Instance.SetInviteFaceBookID("987");
		GoeUserStatusManager.Instance.SetInviteFaceBookID("9876");
		
		SetButtonActiveFacebook(true);
		SetButtonActiveTwitter(true);
		
		DebugDataCreateFlag = false;
	}
	
	void DebugDataDelete() {
		
		// There is no master flag here; each clear flag acts on its own, deletes that service's
		// data and greys its button.
		if(DebugFaceBookClear) {
			GoeUserStatusManager.Instance.DeleteFaceBookData();
			
			SetButtonActiveFacebook(false);
			
			DebugFaceBookClear = false;
		}
		
		if (DebugTwitterClear) {
			GoeUserStatusManager.Instance.DeleteTwitterData();
			
			SetButtonActiveTwitter(false);
			
			DebugTwitterClear = false;
		}
	}
	
	void DebugSNSInfoLog() {
		// Logs the player's own and friends' SNS data currently held in user status.
		if (DebugSNSInfoLogFlag == false) {
			return;
		}
		
		ArrayList otherTwitterID = GoeUserStatusManager.Instance.GetOtherTwitterID();
		ArrayList otherName = GoeUserStatusManager.Instance.GetOtherTwitterName();
		ArrayList otherTwitterScreenName = GoeUserStatusManager.Instance.GetOtherTwitterScreenName();
		ArrayList inviteTwitterID = GoeUserStatusManager.Instance.GetInviteTwitterID();
		
		Debug.Log ("MyTwitterId : " + GoeUserStatusManager.Instance.GetMyTwitterID());
		Debug.Log ("MyTwitterName : " + GoeUserStatusManager.Instance.GetMyTwitterName());
		Debug.Log ("MyTwitterScreenName : " + GoeUserStatusManager.Instance.GetMyTwitterScreenName());
		foreach(string str1 in otherTwitterID) {
			Debug.Log ("OtherTwitterID : " + str1);
		}
		foreach(string str2 in otherName) {
			Debug.Log ("OtherTwitterName : " + str2);
		}
		foreach(string str3 in otherTwitterScreenName) {
			Debug.Log ("OtherTwitterScreenName : " + str3);
		}
		foreach(string str4 in inviteTwitterID) {
			Debug.Log ("InviteTwitterID : " + str4);
		}

		ArrayList friendFacebookID = GoeUserStatusManager.Instance.GetFaceBookFriendID();
		ArrayList friendFacebookName = GoeUserStatusManager.Instance.GetFaceBookFriendName();
		ArrayList inviteFacebookID = GoeUserStatusManager.Instance.GetInviteFaceBookID();
		
		Debug.Log ("MyFaceBookID : " + GoeUserStatusManager.Instance.GetMyFaceBookID());
		Debug.Log ("MyFaceBookName : " + GoeUserStatusManager.Instance.GetMyFaceBookName());
		foreach(string str1 in friendFacebookID) {
			Debug.Log ("FaceBookFriendID : " + str1);
		}
		foreach(string str2 in friendFacebookName) {
			Debug.Log ("FaceBookFriendName : " + str2);
		}
		foreach(string str3 in inviteFacebookID) {
			Debug.Log ("InviteFaceBookID( : " + str3);
		}
		
		
		DebugSNSInfoLogFlag = false;
	}
	
	void DebugCharacterLocalDataDelete() {
		
		// Runs the same local wipe as a successful deletion, without any server call.
		if (DebugCharacterLocalDataDeleteFlag == false) {
			return;
		}
		
		DeleteCharacterData();
		
		DebugCharacterLocalDataDeleteFlag = false;
	}
	
	void DebugCharacterLocalDataSave() {
		
		// Writes sample values into each local record that DeleteCharacterData clears, so a later
		// delete can be checked.
		if (DebugCharacterLocalDataSaveFlag == false) {
			return;
		}
		
		GoeUserStatusManager.Instance.SetSelectStageID(103);
		
		GoeUserStatusManager.Instance.SetFirstPlayEffect();
		GoeUserStatusManager.Instance.SetReadInfoID(100);
		GoeUserStatusManager.Instance.SetDeleateInfoID(200);
		GoeUserStatusManager.Instance.SetLastNewsID(300);
		
		GoeUserStatusManager.Instance.SetPreReviewed();
		
		GoeUserStatusManager.Instance.SetTutorialsBonusEffect();
		
		ArrayList newList = new ArrayList();
		newList.Add(11);
		newList.Add(22);
		
		// The key is NewQuestIDList plus the selected slot, so each save slot has its own list.
		// ToArray(typeof(int)) unboxes the entries into an int array.
		PlayerPrefsX.SetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + 
		                         GoeUserStatusManager.Instance.SelectSlot, (int[])newList.ToArray(typeof(int)));
		// PlayerPrefs.Save writes the pending preferences to disk straight away.
		PlayerPrefs.Save();
		
		DebugCharacterLocalDataSaveFlag = false;
	}
	
	void DebugCharacterLocalDataLog() {
		
		// Logs each local record that the save routine writes, for checking before and after a
		// delete.
		if (DebugCharacterLocalDataLogFlag == false) {
			return;
		}
		
		int stageId = GoeUserStatusManager.Instance.GetSelectStageID();
		Debug.Log ("SelectStageID : " + stageId);
		
		bool faePlayFlag = GoeUserStatusManager.Instance.GetFirstPlayEffect();
		Debug.Log ("FirstPlayEffect : " + faePlayFlag);
		
		ArrayList readInfoID = GoeUserStatusManager.Instance.GetReadInfoID();
		foreach(int readId in readInfoID) {
		Debug.Log ("ReadInfoID : " + readId);
		}
		
		// Checks for id 200, the same value the save routine stores.
		bool deleateInfoFlag = GoeUserStatusManager.Instance.GetDeleateInfoID(200);
		Debug.Log ("DeleateInfoID : " + deleateInfoFlag);
		
		int lasetInfo = GoeUserStatusManager.Instance.GetLastNewsID();
		Debug.Log ("LastNewsID : " + lasetInfo);
		
		int preReviwed = GoeUserStatusManager.Instance.GetPreReviewed();
		Debug.Log ("PreReviewed : " + preReviwed);
		
		int bonus = GoeUserStatusManager.Instance.GetTutorialsBonusEffect();
		Debug.Log ("TutorialsBonusEffect : " + bonus);
		
		// Reads back with the same slot-suffixed key the save routine uses.
		int[] newList = PlayerPrefsX.GetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + 
		                                         GoeUserStatusManager.Instance.SelectSlot);
		for(int i = 0; i < newList.Length; i++) {
		Debug.Log ("NewQuestIDList : " + newList[i]);
		}
		

		DebugCharacterLocalDataLogFlag = false;
	}
}
