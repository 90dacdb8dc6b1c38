/*
 * Battle scene object. SceneInit reads the selected stage and level, clamps the level to 1 through
 * 15, and starts the battle after the frame ends, passing whether saved resume data checked out.
 * While alive it registers with NorvaLixManager, limits the main camera to one layer and restores
 * the mask on destroy, saves resume data on pause once the tutorial is done, and hosts one web
 * view that the back button closes. GoMapSelect leads to ChangeScene, which tears down the battle
 * and moves to the result or stage-select scene.
 */
using UnityEngine;
using System.Collections;
using NorvaLix;


public class NorvaLixScene : BriterenSceneBase
{
    public int             nowStageID;
    public int             nowRank;

	//WebView関係
	public GameObject webViewPrefab;
	bool openWebView = false ;
	WebViewer webViewScr ;
	int backupCamraMask;

    public override void SceneInit()
    {
        nowStageID = GoeDynamicStatusManager.Instance.SelectStageID;
        // Out-of-range levels are pulled in: 20 becomes 15, 0 becomes 1.
        nowRank = Mathf.Clamp(GoeDynamicStatusManager.Instance.SelectStageLV, 1, 15);
        StartCoroutine(startBattle());
    }

    IEnumerator startBattle()
    {
        yield return new WaitForEndOfFrame();
        NorvaLixManager.Instance.ResetKPICount();
        // Resume recovery is requested only when the saved state is ConsistencyOk.
        bool resumeRecovery = NorvaLixResume.Instance.GetState() == NorvaLixResume.ResumeState.ConsistencyOk;
        NorvaLixManager.Instance.StartBattle(nowStageID, nowRank, 0, resumeRecovery);
    }

    public override void SceneRelease()
    {
        GoeSceneManager.Instance.FinSceneRelease();
    }
	
	void FinishUpdateStageClearData(GalreBex.ErrorCode eCode)
	{
    	StartCoroutine(ChangeScene());
	}
	
	System.Collections.IEnumerator ChangeScene()
	{
		yield return new WaitForSeconds(0.1f);
		//ローディングをバトルクリアの物に切り替える
		NorvaLixManager.Instance.DestroyBattle(true);
		NorvaLixManager battleManager = NorvaLixManager.Instance;

		// Chooses the result scene on a win and stage select otherwise.
		GoeSceneManager.SCENE nextScene = (battleManager.resultWin ? GoeSceneManager.SCENE.BATTLE_RESULT : GoeSceneManager.SCENE.STAGE_SELECT);
		GoeSceneManager.Instance.ChangeScene(nextScene);
	}
	
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		if(webViewScr != null){
			webViewScr.UpdateinlineWebView();
		}
        NorvaLixManager.Instance.ChangeScreenRotation(screenAspect);
	}
	
    void Start()
    {   
        if(NorvaLixManager.Instance) NorvaLixManager.Instance.battleScene = this;
		
		Camera cam = Camera.main;
		// Saved so OnDestroy can put the mask back.
		backupCamraMask = cam.cullingMask; 
		cam.cullingMask = 1 << 8; //　レイヤー8だけを映す
    }
    void OnDestroy()
    {
        if(NorvaLixManager.Instance) NorvaLixManager.Instance.battleScene = null;
		
		Camera cam = Camera.main;
		// The main camera may already be gone when this is destroyed.
		if(cam != null){
			cam.cullingMask = backupCamraMask; //リストア
		}
	}

    void OnEnable()
    {
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }
    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }

    void OnApplicationPause(bool pause)
    {
        // Check if we are taking down the app.
        if (pause && NorvaLixResume.Instance && GoeUserStatusManager.Instance.GetTutorialsList(TutorialsType2.FinishTutorial) == 1)
        {
            NorvaLixResume.Instance.Save(GoeUserStatusManager.Instance.SelectSlot);
        }
    }
	
	public void GoMapSelect()
	{
		//データの更新
		FinishUpdateStageClearData(GalreBex.ErrorCode.s_OK);
	}
	
	//WebViewを開く
	public void OpenWebView(string url)
	{
		// Only one web view can be open at a time.
		if(webViewPrefab == null || openWebView){
			return ;
		}
		
        CallBack.WebViewCallBack webcallback = new CallBack.WebViewCallBack(closeWebViewCallBack);
		GameObject webview = Instantiate(webViewPrefab);
		if(webview != null){
			webview.transform.parent = this.transform;
			webViewScr = webview.GetComponent<WebViewer>();
			if(webViewScr != null){
				webViewScr.Url = url;
				webViewScr.StartWebView(webcallback);
				// Marked open only when the WebViewer component was found and started.
				openWebView = true;
			}
		}
	}
	
	void closeWebViewCallBack()
	{
		if(webViewScr != null){
			webViewScr = null;
		}
		// The flag clears 0.1 s later, so open requests in that window are refused.
		Invoke("clearOpenWebViewFlag",0.1f);
	}
	
	//WebViewを閉じる。
	public void CloseWebView()
	{
		if(openWebView == false){
			return ;
		}
		
		Invoke("clearOpenWebViewFlag",0.1f);
		
		if(webViewScr){
			webViewScr.CloseDestroy();
		}
		webViewScr = null;
	}

	void clearOpenWebViewFlag()
	{
		openWebView = false;
	}
	
	public bool CheckOpenWebView()
	{
		return openWebView;
	}

    void inputBackButtonEvent()
    {
		// The back button acts here only while a web view is open.
		if (openWebView)
		{
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
			CloseWebView();
		}
	}
}
