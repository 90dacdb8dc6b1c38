/*
 * Runs the battle pause menu: its buttons, a banner and a how-to-play help screen. Up to two
 * instances register with NorvaLixManager, one per screen rotation, and only the one matching the
 * current screen aspect shows its banner and help. Opening or closing help goes through a fade:
 * BlackOut, then an Invoke after FadeTime plus 0.05 seconds swaps the help objects and fades back
 * in. The hardware back button is routed to resume or help-back through inputBackButtonEvent,
 * subscribed only while the component is enabled.
 */
using UnityEngine;
using System;

/// <summary>
/// バトルのメニューGUI
/// </summary>
public class NorvaLixMenuGUI : NorvaLixGUIBase
{
	public UILabel				RetryButtonLabel;
	public UILabel				WorldButtonLabel;
	public UILabel				HelpButtonLabel;
	
	public NorvaLixPauseBanner banner;
	
	public GoeOtherHowToPlay	howToPlay;
	public GoeBackButton		howToPlayBackButton;
	
	public GameObject	 		howToPlayBG;
	
	/// <summary>
	/// ヘルプ表示状態を返す
	/// </summary>
	/// <value>
	/// The how to play open flag.
	/// </value>
	public bool HowToPlayOpenFlag { get; set;}
	/// <summary>
	/// Set by BunnerInit; ReCreateNPCBuffList does nothing until the banner has been initialized
	/// once.
	/// </summary>
	private bool	initBuffList = false;

	public GameObject	retryCrossObject;		// リトライボタンのバツ画像
	public Collider		retryButtonCollider;	// リトライボタンのアタリ
	
	public GameObject	worldCrossObject;		// ワールドボタンのバツ画像
	public Collider		worldButtonCollider;	// ワールドボタンの当たり
	
	/// <summary>
	/// True from OpenHowToPlay until ActiveWaitTap runs after the fade-in; while true,
	/// inputBackButtonEvent returns early.
	/// </summary>
	private bool WaitTap = false;
	
	/// <summary>
	/// 起動時に実行
	/// </summary>
	void Start ()
	{
		if(NorvaLixManager.Instance)
		{
			// 表示する側の回転方向と自身の回転方向が一致しているSceneの参照を保存
			if(targetScreenRotation == ScreenRotation.V)
			{
				// The vertical and horizontal instances each take their own slot in the manager
				// and clear only that slot in OnDestroy.
				NorvaLixManager.Instance.battleMenuGUI_V = this;
			}
			else
			{
				NorvaLixManager.Instance.battleMenuGUI_H = this;
			}
		}
	}
	
	void OnEnable()
	{
		// Paired with OnDisable so a disabled menu does not react to the back button.
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}
	
	void OnDestroy()
	{
		if(NorvaLixManager.Instance)
		{
			// 表示する側の回転方向と自身の回転方向が一致しているSceneの参照を解除
			if(targetScreenRotation == ScreenRotation.V)
			{
				NorvaLixManager.Instance.battleMenuGUI_V = null;
			}
			else
			{
				NorvaLixManager.Instance.battleMenuGUI_H = null;
			}
		}
		
		banner.Recycle();
	}
	
	/// <summary>
	/// バトルメニュー初期化
	/// </summary>
	public void Init()
	{
		// ヘルプENABLE FALSE
		if(howToPlay != null)
		{
			howToPlay.Init( null );
		}
		// Leaves the help closed and its flag cleared, whatever state came before.
		EnableHowToPlay(false);

		// ヘルプ開閉状態をFALSEに戻す
		HowToPlayOpenFlag=false;
	}
	
	/// <summary>
	/// バナーの初期化
	/// </summary>
	public void BunnerInit()
	{
		if(banner != null)
		{
			
			initBuffList = true;
			
			// false on first setup; ReCreateNPCBuffList calls the same Init with true.
			banner.Init(this, false);
		}	
	}
	
	
	public void SetRetryButtonAccess(bool sw)
	{
		if(retryCrossObject)
		{
			// Access and cross mark are opposites: true shows the collider object and hides the
			// cross, false does the reverse.
			retryCrossObject.SetActiveRecursively(!sw);
		}
		
		if(retryButtonCollider)
		{
			retryButtonCollider.gameObject.active = sw;
		}
	}
	
	public void SetWorldButtonAccess(bool sw)
	{
		if(worldCrossObject)
		{
			worldCrossObject.SetActiveRecursively(!sw);
		}
		
		if(worldButtonCollider)
		{
			worldButtonCollider.gameObject.active = sw;
		}
	}
	
	/// <summary>
	/// メニューの回転方向が変更された際の処理
	/// </summary>
	/// <param name="sr">
	/// A <see cref="ScreenRotation"/>
	/// </param>
	public override void ChangeScreenRotation(ScreenRotation sr)
	{
		base.ChangeScreenRotation(sr);
		
		// メニューの状態に合わせて回転方向が一致しているかどうか
		bool isMaching = false;
		
		// 自分の回転方向
		if(sr == targetScreenRotation)
		{
			// 一致している
			
			if(IsOpen() == true)
			{
				// 表示中の場合はバナーを表示する
				isMaching = true;
			}
		}
		
		// The banner is shown only when this instance's rotation is the new one and the menu is
		// open.
		if(banner != null)
		{
			banner.Active(isMaching);	
		}
		
		// Help that was open under another rotation is restored here once the rotation matches.
		if (HowToPlayOpenFlag && isMaching)
		{
			//ヘルプ開いてれば、再表示
			EnableHowToPlay(true);
		}
		else
		{
			//　そもそもヘルプ開いてないし、非表示で
			EnableHowToPlay(false);
		}
	}
	
	/// <summary>
	/// メニューの状態が変更された際の処理
	/// </summary>
	/// <param name="sw">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public override void ShowWindow(bool sw)
	{
		base.ShowWindow(sw);
		
		bool isMaching	= sw;
		// Closing always hides the banner; opening shows it only for the matching rotation.
		if(sw == true)
		{
			// 開く場合は回転方向が一致しているかどうか
			isMaching = IsMyRotation();
		}
		
		banner.Active(isMaching);
		
		//念のためヘルプもOffにしておく
		EnableHowToPlay(false);
		// Any show or hide of the window closes help and clears its flag.
		HowToPlayOpenFlag = false;
		
	}
	
	//★ ヘルプ部分
	
	public void OpenHowToPlay()
	{
		bool isMaching = IsMyRotation();
		
		//すでに回転方向は一致しているので、ADON的にヘルプ出すだけ
		if( isMaching ) {
			GoeFadeSingleton.Instance.BlackOut (GoeDynamicStatusManager.Instance.FadeTime);
			// Swaps in the help screen just after the blackout completes.
			Invoke ("ActiveHowToPlayWindow", GoeDynamicStatusManager.Instance.FadeTime+0.05f);
		}
		
		if(howToPlayBackButton != null)
		{
			howToPlayBackButton.SetTitleLabel(2090005);
		}
		
		// Set even when the rotation does not match, so a later ChangeScreenRotation to this
		// rotation opens help directly.
		HowToPlayOpenFlag = true;
		// Back-button input is ignored until the fade-in finishes (ActiveWaitTap). If the rotation
		// does not match, nothing is invoked and the flag is not set.
		if( isMaching ) {
			WaitTap = true;
		}
	}
	
	public void CloseHowToPlay()
	{
		
		bool isMaching = IsMyRotation();

		//すでに回転方向は一致しているので、ヘルプを閉じるだけ
		if( isMaching ) {
			GoeFadeSingleton.Instance.BlackOut (GoeDynamicStatusManager.Instance.FadeTime);
			Invoke ("NonActiveHowToPlayWindow", GoeDynamicStatusManager.Instance.FadeTime+0.05f);
		}
		// Cleared at once, so the back button and rotation changes treat help as closed while the
		// fade is running.
		HowToPlayOpenFlag = false;
	}

	
	void ActiveHowToPlayWindow()
	{
		if(banner != null)
		{
			banner.Active(false);
		}
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		EnableHowToPlay(true);
		
		// Re-enables the back button once the fade-in has had FadeTime to finish.
		Invoke ("ActiveWaitTap", GoeDynamicStatusManager.Instance.FadeTime);
	}
	
	void ActiveWaitTap()
	{
		WaitTap = false;
	}
	
	void NonActiveHowToPlayWindow()
	{
		if(banner != null)
		{
			// The banner returns when help closes; ActiveHowToPlayWindow hid it while help was up.
			banner.Active(true);
		}
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		EnableHowToPlay(false);
	}
	
	
	
	/// <summary>
	/// ヘルプ開閉
	/// </summary>
	/// <param name="flag">開閉のbool</param>
	public void EnableHowToPlay(bool flag)
	{
		// 開く場合
		if(flag == true)
		{
			// ヘルプ内容表示
			if(howToPlay != null)
			{
				howToPlay.Show();
				howToPlay.Active(true);
			}
			
			// 戻るボタン表示
			if(howToPlayBackButton != null)
			{
				howToPlayBackButton.gameObject.SetActiveRecursively(true);
			}			
			
			// 背景
			if(howToPlayBG != null)
			{
				howToPlayBG.gameObject.SetActiveRecursively(true);
			}
		}
		
		// 閉じる場合
		else
		{
			// ヘルプ内容非表示
			if(howToPlay != null)
			{
				howToPlay.Hide();
				howToPlay.Active(false);
			}
			
			// ヘルプ戻るボタン非表示
			if(howToPlayBackButton != null)
			{
				howToPlayBackButton.gameObject.SetActiveRecursively(false);
			}
			
			
			// 背景
			if(howToPlayBG != null)
			{
				howToPlayBG.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// 回転方向が一致しているかどうか
	/// </summary>
	/// <returns>
	/// The method.
	/// </returns>
	public bool IsMyRotation()
	{
		// False with no scene manager; otherwise true only when the screen aspect and
		// targetScreenRotation are both horizontal or both vertical.
		if(GoeSceneManager.Instance == null)
		{
			return false;
		}
		// 水平で自分が水平向かったら true
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL
		&& targetScreenRotation == ScreenRotation.H){
			return true;
		}
		
		// 垂直で自分が垂直の場合は true
		else if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL
		&& targetScreenRotation == ScreenRotation.V){
			return true;
		}
		
		return false;
	}
	
	public void ReCreateNPCBuffList()
	{
		if( !initBuffList ) {
			return;
		}
		
		if(banner != null)
		{
			// Rebuilds the banner's list only after BunnerInit has run at least once.
			banner.Init(this, true);
		}	
	}
	
	public void TapResumeButton()
	{
		pushButton(NorvaLix.BattleMenu.MenuResume);
	}
	public void TapRetryButton()
	{
		pushButton(NorvaLix.BattleMenu.MenuRetry);
	}
	public void TapWorldButton()
	{
		pushButton(NorvaLix.BattleMenu.MenuWorld);
	}
	public void TapHelpButton()
	{
		pushButton(NorvaLix.BattleMenu.MenuHelp);
	}
	public void TapHelpBackButton()
	{
		pushButton(NorvaLix.BattleMenu.MenuHelpBack);
	}
	
	void inputBackButtonEvent() 
	{
		// The back button is ignored while a popup is drawn, a fade runs, the battle is in Error
		// or Init, a web view is open, or help is still fading in.
		if(GoePopUpManager.Instance.CheckDrawPopUp() == true) {
			return;
		}
		if(GoeFadeSingleton.Instance != null && GoeFadeSingleton.Instance.isFade) {
			return;
		}
		if(NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Error
		|| NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Init) {
			return;
		}
		if(NorvaLixManager.Instance.battleScene.CheckOpenWebView() == true) {
			return;
		}
		if( WaitTap == true )
		{
			return;
		}
		
		// Only the open, rotation-matching instance with no popup mask acts, so two instances
		// never both handle one press.
		if(  IsOpen() == true && IsMyRotation() == true && CheckOpenDialog() == false) {
			if( HowToPlayOpenFlag == false ){
				// Ignored when showTime equals the current Time.time, so the press that opened the
				// menu does not also resume it.
				if( showTime == Time.time) { return; }

				GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006",1.0f,1.0f);
				TapResumeButton();
				return;
			}
			else {//ヘルプ開いてるとき
				
				//ヘルプ内容が開いてたら、戻るなし
				if( howToPlay.InfoType != GoeOtherHowToPlayPopUp.INFO_TYPE.NONE )
				{
					// While any detail page of the help is open, the back button closes nothing
					// here.
					return;
				}
				
				//さらに友情のヘルプが解いてたら戻るなし
				if( howToPlay.OtherHowToPlay.InfoType != GoeOtherHowToPlayPopUp.INFO_TYPE.NONE ) {
					return;
				}	
				
				// Back from the help top page acts like the help back button.
				TapHelpBackButton();
			}
		}
		
	}
	
	bool CheckOpenDialog() {
		// True when a popup manager exists and its popup mask is visible.
		if( GoePopUpManager.Instance != null && 
			GoeMaskManager.Instance.CheckMaskVisible (GoeMaskManager.MaskType.PopUpMask) == true ) { 
			return true;
		}
		return false;
	}
	
}
