/*
 * Shows a collaboration pop-up for an event stage. UpdatePopUp reads the stage row's texts,
 * platform-specific URLs and Android package name, then CreateImage loads the event atlas and
 * plays the opening tween. OK opens the app's URL scheme when the package is found installed,
 * otherwise the download URL, and then closes; Cancel first asks for confirmation in a yes/no
 * dialog. DialogShowing blocks both buttons while that dialog is pending, and CloseDialogFlg lets
 * ClosePopup run once per UpdatePopUp.
 */
using UnityEngine;
using System;
using System.Collections;

public class GoeCollaborationPopUp : MonoBehaviour {
	// UILabel
	public UILabel TitleLabel;
	public UILabel InfoLabel;
	public UILabel ButtonLabel;
	// Image
	public UISprite Image;
	// TweenPosition
	public TweenPosition Tween;

	// 対象のパネル
	public UIPanel[] Panel;
	public BoxCollider[] bCollider;

	// シーンオブジェクト
	public GoeStageSelectManager sManager;

	// バナーURL
	private string URLScheme;
	private string URLTransition;
	private string AppPackageName;

	private bool DialogShowing;		// ダイアログ表示中。
	private bool CloseDialogFlg;	// 同時に呼ばれないように制御するためのフラグ


	// Awake
	void Awake() {
		DisabledCollaborationPopUp();
	}

	// 有効化
	public void EnabledCollaborationPopUp() {
		// パネル有効化
		this.gameObject.SetActiveRecursively(true);
		for(int i = 0; i < Panel.Length; i++) {
			Panel[i].enabled = true;
		}

		// コライダー有効化
		for(int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = true;
		}
	}

	// 無効化
	public void DisabledCollaborationPopUp() {
		// パネル無効化
		for(int i = 0; i < Panel.Length; i++) {
			Panel[i].enabled = false;
		}

		// コライダー無効化
		for(int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = false;
		}

		// 無効化
		this.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Must run before the buttons are used: it fills the URL fields they read and rearms
	/// ClosePopup.
	/// </summary>
	public void UpdatePopUp(int StageID) {
		GoeTableData tStageData = GoeDataTableManager.Instance.GetTableData("stagedatas");

		TitleLabel.text = GoeDataTableManager.Instance.GetText(tStageData.GetIntFromId(StageID, "event_stage_result_title"));
		InfoLabel.text = GoeDataTableManager.Instance.GetText(tStageData.GetIntFromId(StageID, "event_stage_result_text"));
		ButtonLabel.text = GoeDataTableManager.Instance.GetText(tStageData.GetIntFromId(StageID, "event_stage_result_button"));
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				URLScheme = tStageData.GetStringFromId(StageID, "event_stage_url_scheme_a");
				URLTransition = tStageData.GetStringFromId(StageID, "event_stage_url_download_a");
				break;
			case RuntimePlatform.IPhonePlayer:
				URLScheme = tStageData.GetStringFromId(StageID, "event_stage_url_scheme_i");
				URLTransition = tStageData.GetStringFromId(StageID, "event_stage_url_download_i");
				break;
			// Platforms other than Android and iPhone use the iPhone columns.
			default:
				URLScheme = tStageData.GetStringFromId(StageID, "event_stage_url_scheme_i");
				URLTransition = tStageData.GetStringFromId(StageID, "event_stage_url_download_i");
				break;
		}
		AppPackageName = tStageData.GetStringFromId(StageID, "event_stage_packagename_a");
		StartCoroutine(CreateImage(tStageData.GetStringFromId(StageID, "event_stage_sprite_name")));
		CloseDialogFlg = false;
	}
	
	IEnumerator CreateImage(string spriteName) {
		string assetPath = "P_EventAtlas";
		// The tween plays only after the atlas has loaded and the sprite is set, so the pop-up
		// opens with its image in place.
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, assetPath, false));
		GameObject AtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, assetPath) as GameObject;
		UIAtlas Atlas = AtlasPrefab.GetComponent<UIAtlas>();
		
		Image.atlas = Atlas;
		Image.spriteName = spriteName;
		Tween.Play(true);
	}
	
	public void TapOKButton() {
		// ダイアログ表示中だったら何もしない
		if(DialogShowing) {
			return;
		}
		// The package lookup decides: if the package is installed, URLScheme opens; otherwise
		// URLTransition opens.
		if (CanOpenURLScheme(URLScheme, AppPackageName)) {
			Application.OpenURL(URLScheme);
		} else {
			Application.OpenURL(URLTransition);
		}
		ClosePopup();
	}
	
	public void TapCancelButton() {
		// ダイアログ表示中だったら何もしない
		if(DialogShowing) {
			return;
		}
		// Set before the dialog coroutine starts so that repeated taps cannot queue a second
		// dialog; dialogMessage clears it.
		DialogShowing = true;
		// 本当に閉じますか？
		StartCoroutine(showDialog(680000000));
	}
	
	private IEnumerator showDialog(int textId) {
		// ポップアップ表示中なら表示終わるまで待機
		while(GoePopUpManager.Instance.CheckDrawPopUp()) {
			yield return new WaitForEndOfFrame();
		}
		
	    // ※カウントだけ用意(0 => はい 1 => いいえ)
		CallBack.CallBack cb = dialogMessage;
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, cb, textId, null);
	}
	
	/// <summary>
	/// Any answer removes the dialog, but only YES closes the collaboration pop-up.
	/// </summary>
	private void dialogMessage(NorvaLix.CallBackType Type) {
		GoePopUpManager.Instance.RemoveDialog();
		if (Type == NorvaLix.CallBackType.YES) {
			ClosePopup();
		}
		DialogShowing = false;
	}
	
	private void ClosePopup() {
		// 既に閉じた場合は処理をしない(同時で呼ばれないようにしている)
		if(CloseDialogFlg) {
			return;
		}
		CloseDialogFlg = true;
		Tween.Play(false);
		sManager.sPopUpController.CloseDrawCollabo();
	}
	
	private bool CanOpenURLScheme(string urlScheme, string packageName) 
	{
		return CheckInstalledPackage(packageName);
	}
	
	private bool CheckInstalledPackage(string packageName) 
	{
		bool isInstalled = false; // 結果
		
		// JNI local references created below belong to this frame and are released in finally; any
		// exception is logged and leaves the result false.
		AndroidJNI.AttachCurrentThread();
		AndroidJNI.PushLocalFrame(0);
		try {
		    using(AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		    {
		        using(AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic< AndroidJavaObject >("currentActivity"))
		        {
		            using(AndroidJavaObject obj_PackageManager = obj_Activity.Call< AndroidJavaObject >("getPackageManager"))
		            {
		                // パッケージ一覧を取得
		                using(AndroidJavaObject lstInstalledApplications = obj_PackageManager.Call< AndroidJavaObject >("getInstalledApplications", new object[]{ 0 }))
		                {
		                    // パッケージ数だけ繰り返し
		                    int numPackages = lstInstalledApplications.Call< int >("size");
		                    for(int i=0; i <numPackages; i++)
		                    {
		                        // GetPackageName returns an empty string on failure. Empty names
		                        // are skipped, and the first exact match ends the loop.
		                        string namePackage = GetPackageName(lstInstalledApplications, i); // パッケージ名
		                        
		                        // 現在のパッケージ名がチェック対象なら結果を取得して抜ける
		                        if(!String.IsNullOrEmpty(namePackage))
		                        {
		                            if(packageName.Equals(namePackage))
		                            {
		                                isInstalled = true;
		                                break;
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
		} catch (Exception e) {
		    // 例外発生時の処理
		    Debug.Log(e.Message);
		} finally {
		    AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
		return isInstalled;
	}
	
	private string GetPackageName(AndroidJavaObject joApplicationInfoList, int index)
	{
		string strResult = string.Empty;
		
		AndroidJNI.AttachCurrentThread();
		// Its own local frame releases each ApplicationInfo reference per index rather than
		// letting references pile up across the loop.
		AndroidJNI.PushLocalFrame(0);
		try {
		    using(AndroidJavaObject obj_ApplicationInfo = joApplicationInfoList.Call< AndroidJavaObject >("get", new object[]{ index }))
		    {
		        strResult = obj_ApplicationInfo.Get< string >("packageName");
		    }
		} catch (Exception) {
		    // 例外発生時は空文字
		    return string.Empty;
		} finally {
		    AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
		return strResult;
	}
	
}
