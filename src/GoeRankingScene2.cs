/*
 * Runs the ranking menu scene. SceneInit lays out the top buttons and starts StartDrawScene, which
 * either fades the menu in or, when entered from the world map ranking button, jumps straight into
 * the event ranking list. Tap handlers switch SceneType among top, score, event and history views,
 * fading to black before handing control to GoeRankingListScene or GoeRankingHistoryList.
 * WaitAllTap is the shared input lock: handlers return while it is true, transitions set it, and
 * the fade-in, close and timer paths clear it. The hardware back key reuses TapBackButton after
 * closing any open web view.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GoeRankingScene2 : BriterenSceneBase
{
	public Camera UICamera;
	public GoeBackButton BackButton;
	
	public GoeRankingListScene RankingListScene;
	public GoeRankingListController RankingListController;
	public GoeRankingHistoryList RankingHistoryList;
	
	//表示中のWebViewer情報
	private WebViewer WebViewerScr;
	
	public GameObject ObjectRoot;
	public GameObject[] ListButtons;
	public GameObject WebViewerPrefab;
	
	
	/// <summary>
	/// Input lock read by every tap handler and both back paths; true blocks them.
	/// </summary>
	public bool WaitAllTap;
	/// <summary>
	/// Set only at the end of the normal StartDrawScene fade-in; both back paths return while it is
	/// false.
	/// </summary>
	public bool FinInit;
	/// <summary>
	/// Both back paths refuse to act while this is true.
	/// </summary>
	public bool WaitLoadModel;
	
	public SCENE_TYPE SceneType;
	public enum SCENE_TYPE {
		TOP = 0,
		SCORE_RANKING,
		EVENT_RANKING,
		RANKING_HISTORY,
	}
	
	//----------------------------------
	// リングランキングから、フィードバックボタンを押された場合のフラグ
	//----------------------------------
	public bool FromToRankingHistory;
	
	//----------------------------------
	// Prefab
	public GameObject FriendStatusPrefab;
	
	//----------------------------------
	// 動的生成
	private GameObject FriendStatusObj;
	
	//----------------------------------
	// 設定値
	private Vector3 TopListStartPos = new Vector3(0f, 160f, 0f);
	/// <summary>
	/// Vertical step between top buttons; with TopListStartPos at y 160, button i sits at 160 - 160
	/// * i.
	/// </summary>
	private int yInterval = 160;
	
	#region シーン基本処理
	//初期化時の通知
	public override void SceneInit()
	{
		//ボタンは全てタップ出来ないように処理します。
		WaitAllTap = true;
		FinInit = false;
		SceneType = SCENE_TYPE.TOP;
		BackButton.SetTitleLabel(2003003);
		InitRrankigTopScene();
		RankingListScene.InitRankingListScene();
		RankingHistoryList.InitRankingHistoryList();
		// An id of 0 or below falls back to the in-session id; SceneRelease sets it to -1 again on
		// exit.
		if (GoeDynamicStatusManager.Instance.LimitRankingDataID <= 0) {
			GoeDynamicStatusManager.Instance.LimitRankingDataID = GoeDynamicStatusManager.Instance.InSessionLimitRankingID;
		}
		
		StartCoroutine(StartDrawScene());
	}
	
	//解放時の通知
	public override void SceneRelease()
	{
		GoeDynamicStatusManager.Instance.LimitRankingDataID = -1;
		GoeDynamicStatusManager.Instance.FromWorldMapLimitRankingButton = false;
		GoeSceneManager.Instance.FinSceneRelease();
	}
	
	#endregion

	void OnEnable()
	{
		// The handler is added on enable and removed on disable, so it is not registered twice and
		// does not fire while the scene object is disabled.
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}
	
	
	//----------------------------------
	// 再生開始
	public IEnumerator StartDrawScene()
	{
		DrawAddScene();

		// From the world map, the menu is hidden and the event list opens without this fade,
		// leaving WaitAllTap true and FinInit false as SceneInit set them.
		if (GoeDynamicStatusManager.Instance.FromWorldMapLimitRankingButton) {
			SceneType = SCENE_TYPE.EVENT_RANKING;
			ObjectRoot.SetActive(false);
			RankingListScene.UpdateRankingListScene(true);
			yield break;
		}
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
		
		WaitAllTap = false;
		FinInit = true;
	}
	
	//----------------------------------
	// TOP画面のボタン配置
	private void InitRrankigTopScene()
	{
		// ListButtons needs at least four entries; the fourth is hidden first and shown only when
		// no limited ranking is in session.
		ListButtons[3].SetActive(false);
		
		if (GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList.Count > 0) {
			for (int i = 0; i < ListButtons.Length; i++) {
				Vector3 pos = TopListStartPos;
				// Example: buttons 0, 1 and 2 go to y 160, 0 and -160, and the hidden fourth to
				// -320.
				pos.y -= yInterval * i;
				ListButtons[i].transform.localPosition = pos;
			}
		} else {
			// With no limited ranking, only the first button stays, centred, and the fourth
			// appears at y -100 below it.
			ListButtons[0].transform.localPosition = Vector3.zero;
			ListButtons[1].SetActive(false);
			ListButtons[2].SetActive(false);
			ListButtons[3].SetActive(true);
			ListButtons[3].transform.localPosition = new Vector3(0, -100f, 0);
		}
	}
	
	
	#region シーン切り替え
	//----------------------------------
	// シーン切替え　順位ランキング
	private IEnumerator ChangeRankingListScene()
	{
		WaitAllTap = true;
		
		// Waits for the full black-out before hiding the top menu, so the swap happens while the
		// screen is black.
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		
		ObjectRoot.SetActive(false);
		RankingListScene.UpdateRankingListScene(true);
	}
	
	//----------------------------------
	// シーン切替え　フィードバック
	private IEnumerator ChangeRankingHistroyScene()
	{
		WaitAllTap = true;
		
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		ObjectRoot.SetActive(false);
		RankingHistoryList.UpdateRankingHistoryScene();
	}
	
	
	
	//----------------------------------
	// シーン切替え　フィードバックランキングから戻る
	private IEnumerator ChangeRankingListSceneFromHistory()
	{
		WaitAllTap = true;
		
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		// The history list is hidden before the event list is rebuilt.
		RankingHistoryList.DisabledRankinghistory();
		RankingListScene.UpdateRankingListScene(true);
	}
	
	//----------------------------------
	// トップ画面へ
	public void BackRankingTopScene()
	{
		// Three ways back. If the list was opened from history, it returns to history. If the
		// scene was entered from the world map, it leaves the scene. Otherwise the top menu fades
		// in.
		if (FromToRankingHistory) {
			FromToRankingHistory = false;
			SceneType = SCENE_TYPE.RANKING_HISTORY;
			RankingHistoryList.UpdateRankingHistoryScene();
		} else if (GoeDynamicStatusManager.Instance.FromWorldMapLimitRankingButton) {
			StartCoroutine(ChangeScene());
		} else {
			StartCoroutine(FadeInRankingListScene());
			BackButton.SetTitleLabel(2003003);
		}
	}
	
	//----------------------------------
	//  戻る　トップ表示
	private IEnumerator FadeInRankingListScene()
	{
		SceneType = SCENE_TYPE.TOP;
		ObjectRoot.SetActive(true);
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
		WaitAllTap = false;
	}
	#endregion
	
	//----------------------------------
	// タブ切り替え
	private IEnumerator ChangeRankingListTabType()
	{
		WaitAllTap = true;
		// The old list and avatar are torn down and one fixed update passes before the list is
		// rebuilt for the new tab, passing false instead of the true used when entering from the
		// top.
		RankingListController.DisabledListObjectActhive();
		RankingListController.StopCreateRankigItem();
		RankingListScene.DestoryAvata();
		yield return new WaitForFixedUpdate();
		RankingListScene.UpdateRankingListScene(false);
	}
	
	#region タップ
	//----------------------------------
	// 順位ランキング
	private void TapScoreRankingButton()
	{
		if (WaitAllTap == true) {
			return;
		}
		SceneType = SCENE_TYPE.SCORE_RANKING;
		StartCoroutine(ChangeRankingListScene());
	}
	
	//----------------------------------
	// イベントランキング
	private void TapEventRankingButton()
	{
		if (WaitAllTap == true) {
			return;
		}
		SceneType = SCENE_TYPE.EVENT_RANKING;
		StartCoroutine(ChangeRankingListScene());
	}
	
	//----------------------------------
	// ランキング説明
	private void TapEventInfoButton()
	{
		if (WaitAllTap == true) {
			return;
		}
		//表示するIDがなければ、リターン
		if (GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList.Count <= 0) {
			return;
		}
		// The info page needs a limited ranking in session and a positive id; its url comes from
		// the mst_limit_ranking_datas table.
		if (GoeDynamicStatusManager.Instance.LimitRankingDataID <= 0) {
			return;
		}
		
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_limit_ranking_datas");
		if (tableData == null) {
			return;
		}
		
		string url = tableData.GetStringFromId(GoeDynamicStatusManager.Instance.LimitRankingDataID, "url");
		DrawWebView(url);
	}
	
	//WebViewerの表示
	public void DrawWebView(string url)
	{
		// CloseWebView is handed to the viewer as its close callback and is where the input lock
		// is released.
		CallBack.WebViewCallBack CloseCallBack = new CallBack.WebViewCallBack(CloseWebView);
		GameObject webview = GameObject.Instantiate(WebViewerPrefab);
		if (webview != null) {
			webview.transform.parent = this.transform;
			WebViewerScr = webview.GetComponent<WebViewer>();
			if (WebViewerScr != null) {
				WebViewerScr.Url = url;
				WebViewerScr.StartWebView(CloseCallBack);
			}
		}
	}
		
	//WebViewer終了
	void CloseWebView()
	{
		if (WebViewerScr != null) {
			WebViewerScr = null;
		}
		WaitAllTap = false;
	}
	
	//----------------------------------
	// イベントランキングフィードバック
	private void TapEventRankingHistoryButton()
	{
		if (WaitAllTap == true) {
			return;
		}
		SceneType = SCENE_TYPE.RANKING_HISTORY;
		StartCoroutine(ChangeRankingHistroyScene());
	}
	
	//----------------------------------
	// ステータスビュー表示開始
	private void GoFriendStatusView(GameObject msgSender)
	{
		if (WaitAllTap == true) {
			return;
		}
		// The tapped object's parent must carry GoeRankingSubViewChildListItem; a negative friend
		// code means no player, and the tap is ignored.
		GoeRankingSubViewChildListItem itemObj = msgSender.transform.parent.GetComponent<GoeRankingSubViewChildListItem>();
		Color titleColor = itemObj.GetTitleColor();
		int friendCd = itemObj.GetFriendCd();
		if (friendCd < 0) {
			return;
		}
		GoeDynamicStatusManager.Instance.requestFriendCd = friendCd;
		FriendStatusObj = GameObject.Instantiate(FriendStatusPrefab);
		if (FriendStatusObj != null) {
			// The lock is taken only when the prefab was instantiated and is released after
			// EraseFriendStatus runs.
			WaitAllTap = true;
			FriendStatusObj.transform.parent = this.transform;
			FriendStatusObj.transform.localScale = Vector3.one;
			GoeFrinedStatus FriendStsScr = FriendStatusObj.GetComponent<GoeFrinedStatus>();
			// FadeEndCallMethod and EraseFriendStatus are passed as strings naming the private
			// methods below, so renaming those methods means changing these strings too.
			FriendStsScr.FadeEndCallMethod = "FadeEndCallMethod";
			FriendStsScr.NameColor = titleColor;
			
			FriendStsScr.StartDrawFriendStatus(GoeDynamicStatusManager.Instance.requestFriendCd, this.transform, "EraseFriendStatus", new Vector3(0, 0, -700f));
		}
	}
	
	//----------------------------------
	// ステータスビューのフェードイン終わり
	private void FadeEndCallMethod()
	{
		RankingListScene.InitRankingListScene();
	}
	
	//----------------------------------
	// ステータス表示終わり
	private void EraseFriendStatus()
	{
		GameObject.DestroyObject(FriendStatusObj);
		FriendStatusObj = null;
		RankingListScene.ObjectRoot.SetActive(true);
		// The limit-ranking back label is re-enabled only for the event ranking view.
		if(SceneType == SCENE_TYPE.EVENT_RANKING){
			RankingListScene.backBtnLimitLabel.enabled = true;
		}
		StartCoroutine(WaitFadeOut());
	}
	
	//----------------------------------
	// ちょっとだけ入力停止
	private IEnumerator WaitFadeOut()
	{
		// Input stays locked for one fade time after the status view closes.
		yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
		WaitAllTap = false;
	}
	
	//----------------------------------
	// TABボタン　順位ランキング
	private void TapSubViewOverAllOverAll()
	{
		if (WaitAllTap == true) {
			return;
		}
		// The score view uses ScoreTabType and every other SceneType uses EventTabType; tapping
		// the tab already shown does nothing.
		if (SceneType == SCENE_TYPE.SCORE_RANKING) {
			if (RankingListScene.ScoreTabType == GoeRankingListScene.TAB_TYPE.ALL) {
				return;
			}
		} else {
			if (RankingListScene.EventTabType == GoeRankingListScene.TAB_TYPE.ALL) {
				return;
			}
		}

		if (SceneType == SCENE_TYPE.SCORE_RANKING) {
			RankingListScene.ScoreTabType = GoeRankingListScene.TAB_TYPE.ALL;
		} else {
			RankingListScene.EventTabType = GoeRankingListScene.TAB_TYPE.ALL;
		}
		StartCoroutine(ChangeRankingListTabType());
	}
	
	//----------------------------------
	// TABボタン　フレンド
	private void TapSubViewOverAllFriend()
	{
		if (WaitAllTap == true) {
			return;
		}
		if (SceneType == SCENE_TYPE.SCORE_RANKING) {
			if (RankingListScene.ScoreTabType == GoeRankingListScene.TAB_TYPE.FRIEND) {
				return;
			}
		} else {
			if (RankingListScene.EventTabType == GoeRankingListScene.TAB_TYPE.FRIEND) {
				return;
			}
		}

		if (SceneType == SCENE_TYPE.SCORE_RANKING) {
			RankingListScene.ScoreTabType = GoeRankingListScene.TAB_TYPE.FRIEND;
		} else {
			RankingListScene.EventTabType = GoeRankingListScene.TAB_TYPE.FRIEND;
		}
		
		StartCoroutine(ChangeRankingListTabType());
	}
	
	//------------------------------------
	// ランキングフィードバック（報酬一覧）
	public void TapRankingHistoryButton()
	{
		if (WaitAllTap == true) {
			return;
		}
		// The flag makes the next BackRankingTopScene return to history rather than to the top
		// menu.
		FromToRankingHistory = true;
		SceneType = SCENE_TYPE.EVENT_RANKING;
		StartCoroutine(ChangeRankingListSceneFromHistory());
	}
	
	//----------------------------------
	// 戻るボタン
	public void TapBackButton()
	{
		//ボタン入力禁止状態なら。 
		if (WaitAllTap == true)
			return;
		//それでもロードが終わってなかったら 
		if (FinInit == false)
			return;
		//まだライプロードしてたら
		if (WaitLoadModel) {
			return;
		}
		// The lock is taken before dispatch; each path below leaves its release to the screen it
		// returns to.
		WaitAllTap = true;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
		// The top view leaves the scene, the list views hand over to GoeRankingListScene, and the
		// history view hands over to GoeRankingHistoryList.
		if (SceneType == SCENE_TYPE.TOP) {
			StartCoroutine(ChangeScene());
		} else if (SceneType == SCENE_TYPE.SCORE_RANKING || SceneType == SCENE_TYPE.EVENT_RANKING) {
			RankingListScene.BackRankingTopScene();
		} else if (SceneType == SCENE_TYPE.RANKING_HISTORY) {
			RankingHistoryList.BackRankingTopScene();
		}
	}
	
	
	//-----------------------------------
	// シーン切替え
	private IEnumerator ChangeScene()
	{
		// When entered from the world map, the scene is removed without a black-out.
		if (!GoeDynamicStatusManager.Instance.FromWorldMapLimitRankingButton) {
			yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		}
		GoeSceneManager.Instance.RemoveScene();
	}
	#endregion
	
	//-----------------------------------
	// Androidの戻るボタン
	void inputBackButtonEvent()
	{
		// An open popup takes the back key first.
		if (GoePopUpManager.Instance.CheckDrawPopUp()) {
			return;
		}
		//ボタン入力禁止状態なら。 
		if (WaitAllTap == true)
			return;
		//それでもロードが終わってなかったら 
		if (FinInit == false)
			return;
		//まだライプロードしてたら
		if (WaitLoadModel) {
			return;
		}
		//ウェブビューが表示されている場合、閉じる。
		if (WebViewerScr != null) {
			// An open web view is closed instead of going back a screen; CloseWebView then clears
			// the lock.
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
			WebViewerScr.CloseDestroy();
			return;
		}
		
		TapBackButton();
	}
	
	#region ANCHOR
	//----------------------------------
	// シーン開始時に呼ぶ
	public void SetAnchor()
	{
		// GetComponentsInChildren without arguments skips inactive objects, so anchors under
		// inactive children keep their camera.
		UIAnchor[] anchors = base.gameObject.GetComponentsInChildren<UIAnchor>();
		
		if (anchors != null) {
			for (int i=0; i<anchors.Length; i++) {
				anchors[i].uiCamera = this.UICamera;
			}
		}
	}
	#endregion
}
