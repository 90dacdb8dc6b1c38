/*
 * Shows an advertisement pop-up whose image, link and transition button come from the
 * advertisement table row chosen by GoeDynamicStatusManager's DrawAdvertisementDisplayID. SetUp
 * plays the opening tween, reads the row's type and web URL into the URL and Type fields, and
 * restarts the image download coroutine, which shares the nowLoadingWWW handle with the cancel
 * path. Each close route runs CloseCommonFunction, which stops the download, records the ad as
 * visited in PlayerPrefs and plays the closing tween. After a 0.31 s wait the object is
 * deactivated, and for types 2 and 3 another menu is opened.
 */
using UnityEngine;
using System.Collections;

public class GoeAdDisplayPopUp : MonoBehaviour {
	// シーンオブジェクト
	public GoeStageSelectManager sManager;
	public GameObject TransitionButton;
	public GameObject OKButton;
	public Renderer mAdRenderer;
	public GameObject AdImage;
	public Texture2D DefaultImage;

	// 対象のパネル
	public UIPanel[] Panel;
	public BoxCollider[] bCollider;
	public TweenPosition tPosition;

	public UILabel TapTransitionButtonLabel;

	// ローカル変数
	private string URL = "none";
	/// <summary>
	/// Download in progress; every path that disposes it also sets it back to null, so a later
	/// cancel finds nothing to dispose a second time.
	/// </summary>
	private WWW nowLoadingWWW = null;
	/// <summary>
	/// Set by UpdateAdType: 1 opens URL in a web view, 2 leads to the Slot menu, 3 to the
	/// PackageItem menu, and -1 marks a missing table, which TapTransitionButton ignores.
	/// </summary>
	private int Type = 0;

	// Awake
	void Awake() {
		// Starts hidden; panels, colliders and the image object stay off until
		// EnabledAdDisplayPopUp and SetUp run.
		DisabledAdDisplayPopUp();
	}

	// 有効化
	public void EnabledAdDisplayPopUp() {
		// パネル有効化
		this.gameObject.SetActive(true);
		for(int i = 0; i < Panel.Length; i++) {
			Panel[i].enabled = true;
		}

		// コライダー有効化
		for(int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = true;
		}
	}

	// 無効化
	public void DisabledAdDisplayPopUp() {
		// パネル無効化
		for(int i = 0; i < Panel.Length; i++) {
			Panel[i].enabled = false;
		}

		// コライダー無効化
		for(int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = false;
		}

		// 無効化
		this.gameObject.SetActive(false);
		// AdImage is shown again only by LoadAdImage, after a texture has been assigned.
		AdImage.SetActive(false);
	}

	// 再設定
	public void SetUp() {
		// 表示開始
		tPosition.Play(true);

		// Typeを更新
		UpdateAdType();

		// 画像を更新
		CancelLoadAdImage();
		// Started by name so that StopCoroutine("LoadAdImage") in CancelLoadAdImage can stop it;
		// cancelling first keeps an older download from overwriting the new image.
		StartCoroutine("LoadAdImage");
	}

	/// <summary>
	/// Typeを更新
	/// </summary>
	private void UpdateAdType() {
		// 広告のデータテーブル取得
		GoeTableData AdTableData = GoeDataTableManager.Instance.GetTableData("mst_advertisement_datas");
		// Without the table the pop-up falls back to a single OK button centred at x = 0.
		if(AdTableData == null) {
			// ※エラー処理
			URL = "none";
			Type = -1;

			TransitionButton.SetActive(false);
			OKButton.transform.localPosition = new Vector3(0.0f, -222f, -50.0f);
			return;
		}
		// URLとTypeを更新
		URL = AdTableData.GetStringFromId(GoeDynamicStatusManager.Instance.DrawAdvertisementDisplayID, "web_url");
		Type = AdTableData.GetIntFromId(GoeDynamicStatusManager.Instance.DrawAdvertisementDisplayID, "type");

		// 移動ボタンのアクティブ表示
		TransitionButton.SetActive(true);
		// With the transition button shown, OK moves left to x = -130 to sit beside it.
		OKButton.transform.localPosition = new Vector3(-130.0f, -222f, -50.0f);
		
		// Types other than 1, 2 and 3 leave the button label unchanged.
		switch(Type){
			case 1:
				TapTransitionButtonLabel.text = GoeDataTableManager.Instance.GetText(2015062);
				break;
			case 2:
				TapTransitionButtonLabel.text = GoeDataTableManager.Instance.GetText(2015060);
				break;
			case 3:
				TapTransitionButtonLabel.text = GoeDataTableManager.Instance.GetText(2015061);
				break;
		}
		return;
	}

	// 画像読込
	IEnumerator LoadAdImage() {
		// Cleared first so the previous advertisement's image is not shown while the new one
		// loads.
		mAdRenderer.material.mainTexture = null;

		// テーブルを取得
		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mst_advertisement_datas");

		// ※エラー処理
		if(GoeDynamicStatusManager.Instance.DrawAdvertisementDisplayID == -1 
			|| tdata == null) {
			mAdRenderer.material.mainTexture = DefaultImage;
			AdImage.SetActive(true);
			
			yield break;
		}

		// 読込前初期化
		this.nowLoadingWWW = null;

		// C# does not allow yield inside a try block that has a catch, so only the request
		// creation is wrapped here. On failure, loading stops with AdImage still hidden.
		bool error = false;
		try {
			// URLを取得
			string imgUrl = tdata.GetStringFromId(GoeDynamicStatusManager.Instance.DrawAdvertisementDisplayID, "pict_url");
			// ダウンロード開始
			this.nowLoadingWWW = new WWW(imgUrl);
			error = false;
		} catch {
			GoeLogManager.Instance.LogWarning("LoadBannerImage() catch(1).");
			error = true;
		}
		// エラーが発生した場合WWWを終了して読込を中断
		if(error) {
			try {
				if(this.nowLoadingWWW != null) {
					this.nowLoadingWWW.Dispose();
				}
			} catch {
				GoeLogManager.Instance.LogWarning("LoadBannerImage() catch(2).");
			}
			this.nowLoadingWWW = null;
			yield break;
		}

		// ダウンロード主処理
		float timeOut = Time.time + GalreBexVariable.Instance.MaxWaitTime;
		while(!this.nowLoadingWWW.isDone) {
			if(Time.time > timeOut) {
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		// ダウンロードが完了したか確認
		if(this.nowLoadingWWW.isDone) {
			try {
				if(this.nowLoadingWWW.error != null) {
					error = true;
				}
			} catch {
				GoeLogManager.Instance.LogWarning("LoadBannerImage() catch(3).");
				error = true;
			}
			if(!error) {
				if(this.nowLoadingWWW.texture != null) {
					Texture2D tex = this.nowLoadingWWW.texture;
					mAdRenderer.material.mainTexture = tex;
				}

			} else {
				GoeLogManager.Instance.LogWarning("LoadBannerImage() error.");
				mAdRenderer.material.mainTexture = DefaultImage;
			}
		} else {
			mAdRenderer.material.mainTexture = DefaultImage;
		}

		// 画像の更新
		AdImage.SetActive(true);
	
		// 後片付け
		try {
			if(this.nowLoadingWWW != null) {
				this.nowLoadingWWW.Dispose();
			}
		} catch {
			GoeLogManager.Instance.LogWarning("LoadBannerImage() catch(4).");
		}
		this.nowLoadingWWW = null;
	}

	// 画像読込キャンセル
	private void CancelLoadAdImage() {
		// コルーチン停止
		StopCoroutine("LoadAdImage");
		// ロード中のWWWを中断
		try {
			if(this.nowLoadingWWW != null) {
				this.nowLoadingWWW.Dispose();
			}
		} catch {
			GoeLogManager.Instance.LogWarning("CancelLoadAdImage() catch.");
		}
		this.nowLoadingWWW = null;
	}

	// 移動ボタンをタップ
	private void TapTransitionButton() {
		// A type 1 ad whose URL is "none" behaves like the OK button; otherwise the pop-up closes
		// and the web view opens while the erase coroutine waits.
		if(Type == 1) {
			// URLが"none"なのでそのままOK処理に進む
			if(URL == "none") {
				TapOKButton();
			} else {
				// 各クローズ処理
				CloseCommonFunction();
				// コルーチンでウィンドウ削除
				StartCoroutine(WaitEraseAdDisplayPopUpForWeb());
				
				// ※WebView起動処理
				sManager.sMiscellaneous.DrawWebView(URL);
			}
		} else if(Type == 2) {
			// 各クローズ処理
			CloseCommonFunction();
			// コルーチンでウィンドウ削除
			StartCoroutine(WaitEraseAdDisplayPopUp());
		} else if(Type == 3) {
			// A zero BuyTicket tutorial entry shows help 1011 first; its callback saves tutorial
			// progress, and the pop-up closes only when that save reports back.
			if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.BuyTicket) == 0) {
				GoePopUpManager.Instance.DrawHelp(1011, CloseTutorialLimitedSale);
			} else {
				// 各クローズ処理
				CloseCommonFunction();
				// コルーチンでウィンドウ削除
				StartCoroutine(WaitEraseAdDisplayPopUp());
			}
		}
	}

	private void CloseTutorialLimitedSale() {
		GoeUserStatusManager.Instance.SetTutorialsList(14);
		GalreBexVariable.Instance.SaveUserTutorial(FinSaveUserTutorialLimitedSale);
	}

	// チュートリアル終了
	private void FinSaveUserTutorialLimitedSale(GalreBex.ErrorCode eCode) {
			// 各クローズ処理
			CloseCommonFunction();
			// コルーチンでウィンドウ削除
			StartCoroutine(WaitEraseAdDisplayPopUp());
	}

	// OKボタンをタップ
	public void TapOKButton() {
		// 各クローズ処理
		CloseCommonFunction();

		// 広告のポップアップを閉じる
		sManager.sPopUpController.TapCloseAdDisplayPopUp();
	}

	/// <summary>
	/// クローズ処理の共通部分
	/// </summary>
	private void CloseCommonFunction() {
		// 画像読込キャンセル
		CancelLoadAdImage();
		// 訪れたお知らせIDを保存
		SetVisitedAdvertisementID();
		// ウィンドウ非表示
		tPosition.Play(false);
		// 戻るキーの受付を再開
		sManager.sMenuController.SetWaitTapBackKey();
	}

	/// <summary>
	/// 訪れたお知らせIDの更新
	/// </summary>
	private void SetVisitedAdvertisementID() {
		// 更新処理
		BriterenPatchManager.Instance.SaveAndClearLocalMD5();

		// タイムスタンプを更新
		GoeDynamicStatusManager.Instance.LastDrawAdvertisementDisplayTime = (System.DateTime.UtcNow.Ticks - 621355968000000000) / 10000000;
		// Dayの保存(現在の日付情報)
		int day = -1;
		System.DateTime nowTime = GoeGenericFunction.Instance.GetNowClientTime();
		day = nowTime.Day;
		// Only the day of the month (1–31) is stored.
		PlayerPrefs.SetInt("oaddtd", day);

		// 表示すべき広告が無いときは無視
		if(GoeDynamicStatusManager.Instance.DrawAdvertisementDisplayID == -1) {
			// With no ID to record, the timestamp and day set above are still saved.
			PlayerPrefs.Save();
			return;
		}
		// 訪問した広告IDを更新
		GoeDynamicStatusManager.Instance.VisitedAdvertisementIDList.Add(GoeDynamicStatusManager.Instance.DrawAdvertisementDisplayID);

		// 保存する
		int[] tmp = GoeGenericFunction.Instance.SetDataListForInt(GoeDynamicStatusManager.Instance.VisitedAdvertisementIDList);
		// The list is flattened to an int[] so that PlayerPrefsX can store it.
		PlayerPrefsX.SetIntArray("vail", tmp);
	
		// saveを呼びだし
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 一拍置いてウィンドウを削除(何もしない場合)
	/// </summary>
	IEnumerator WaitEraseAdDisplayPopUp() {
		// The wait lets the closing tween started in CloseCommonFunction play before the object is
		// deactivated.
		yield return new WaitForSeconds(0.31f);
		DisabledAdDisplayPopUp();
		sManager.sPopUpController.RemoveNowEffect();
		if(Type == 2) {
			sManager.sMenuController.TapMenuButton("Slot");
		} else if(Type == 3) {
			sManager.sMenuController.TapMenuButton("PackageItem");
		}
	}

	/// <summary>
	/// 一拍置いてウィンドウを削除(Webページへ移動する場合)
	/// </summary>
	IEnumerator WaitEraseAdDisplayPopUpForWeb() {
		// Only hides the pop-up; TapTransitionButton has already opened the web view.
		yield return new WaitForSeconds(0.31f);
		DisabledAdDisplayPopUp();
	}
}
