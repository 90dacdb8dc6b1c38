/*
 * Holds the battle screen's pause button and maps the device back button onto it. The back-button
 * handler is subscribed in OnEnable and removed in OnDisable, so it only fires while this object
 * is active.
 */
using UnityEngine;

public class NorvaLixPauseGUI : NorvaLixGUIBase
{
	public GoeOtherHowToPlay OtherHowToPlay_H;
	
	public GoeOtherHowToPlay OtherHowToPlay_V;

    protected override void Awake()
    {
        base.Awake();

    }

	private void Start()
	{
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.SetBattlePauseGUI( this );
	}
	
    void OnEnable()
    {
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

	private void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}

	private void OnDestroy()
	{
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.DelBattlePauseGUI();
	}
	
	public void TapPauseButton()
	{
		// A tap is dropped while the manager reports that another process is running.
		if( NorvaLixManager.Instance.IsRunningOtherProcess() ) return;
		pushButton(NorvaLix.BattleMenu.Pause);
	}
	
	public void UpdatePauseButtonState( bool _sw )
	{
		setButtonEnabled( _sw );
	}
	
	public void TutorialsSet()
	{
		// Tutorial setup hides the first panel as well as disabling the button.
		myPanels[0].enabled = false;
		setButtonEnabled( false );
	}
	
    private void inputBackButtonEvent()
    {
        // The back button pauses only when all of these hold: no popup, how-to-play page or fade
        // is showing, the battle is past None and Init, the window is open and no popup mask is
        // visible. It then plays a sound and sends the same Pause event as a tap.
        if( GoePopUpManager.Instance.CheckDrawPopUp() ) return;
        if( OtherHowToPlay_H != null ) if( OtherHowToPlay_H.InfoType != GoeOtherHowToPlayPopUp.INFO_TYPE.NONE ) return;
        if( OtherHowToPlay_V != null ) if( OtherHowToPlay_V.InfoType != GoeOtherHowToPlayPopUp.INFO_TYPE.NONE ) return;
        if( GoeFadeSingleton.Instance != null && GoeFadeSingleton.Instance.isFade ) return;

        // バトル中以外は無効
        if( NorvaLixManager.Instance.battleState == global::NorvaLixManager.BattleState.None ) return;
        if( NorvaLixManager.Instance.battleState == global::NorvaLixManager.BattleState.Init ) return;

        if( IsOpen() )
        {
            // ダイアログ表示中は無効
            if( !CheckOpenDialog() )
            {
                GoeSoundManager2.Instance.PlayAssetSe( "P_SE01_003", 1f, 1f );
                pushButton( NorvaLix.BattleMenu.Pause );
            }
        }
    }

    /// <summary>
    /// 何かのダイアログを表示しているか
    /// </summary>
    private bool CheckOpenDialog()
    {
        // ポップアップの有無を確認する
        if( GoePopUpManager.Instance != null && GoeMaskManager.Instance.CheckMaskVisible( GoeMaskManager.MaskType.PopUpMask ) ) return true;

        return false;
    }
}
