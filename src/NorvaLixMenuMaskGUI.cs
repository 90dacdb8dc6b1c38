/*
 * Turns a short tap on the battle menu's background mask into a resume request, while rejecting
 * scrolls and long presses. SceneTap records where and when the press began. CheckClickAction
 * compares the elapsed time and pointer travel against tapApprovalTime and tapApprovalDistance.
 * TapMaskScreen ignores taps in the Lose, WinGUI and ScoreGUI states. When the princess skill
 * window is open, a valid tap closes it instead of resuming. Start registers the instance on the
 * battle manager and OnDestroy clears that reference.
 */
using UnityEngine;
using System.Collections;

public class NorvaLixMenuMaskGUI : NorvaLixGUIBase
{
    public UISlicedSprite	maskSprite;			// 背景マスク見た目スプライト

	private bool WaitTapMask = false;			// マスクを触ってからしばらく触らないようにする
	public float tapApprovalTime;  				// 有効なタップと認められる時間
	public float tapApprovalDistance;				// 有効なタップと認められる距離

	private Vector3 pressPosition;				// 最初に押された箇所
	private float pressTime { get; set; }		// 最初に押された時間

	private void Start()
	{
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.battleMenuMaskGUI = this;
	}

	private void OnDestroy()
	{
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.battleMenuMaskGUI = null;
	}

	public override void ChangeScreenRotation( ScreenRotation sr )
	{
		base.ChangeScreenRotation( sr );
		adjustMask();
	}

	public override void ShowWindow( bool sw )
	{
		base.ShowWindow( sw );
		
		if( sw ) adjustMask();
	}

	private void adjustMask()
	{
	}

	//********************************************************************
	//*
	//* マスクタップ関係　空きマス回りスクロールで停止ボタン押せちゃうのを阻止したりするのに使う
	//*
	//********************************************************************

	// マスクに指が触れた
	public void SceneTap()
	{
		// CheckClickAction reads these two values later, so SceneTap has to run at press time for
		// the check to measure this touch.
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
	}

	// マスクタップ有効なようだ
	public bool CheckClickAction()
	{
		// タップしてから指が離れるまでの時間が規定時間を過ぎていたら無効
		if( Time.time - pressTime >= tapApprovalTime ) return false;
		
		// タップ中に、移動した距離も規定値以上ならば無効（スワイプとみなす）
		if( Vector3.Distance(pressPosition,Input.mousePosition) >= tapApprovalDistance ) return false;
		
		return true;
	}


	// マスクをタップしたら戻る
	void TapMaskScreen()
	{
		if( WaitTapMask ) return;	// 連打片付け中は無効
		if( NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Lose ) return;
		if( NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.WinGUI ) return;
		if( NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.ScoreGUI ) return;
		if( !CheckClickAction() ) return;	// スクロール操作と解釈

		if( NorvaLixManager.Instance.princessSkillWindowFlag )
		{
			NorvaLixManager.Instance.battlePrincessSkillGUIWindow.Close();
			return;
		}

		// ゲームに戻る
		WaitTapMask = true;
		if( NorvaLixManager.Instance ) NorvaLixManager.Instance.NortifyMenuButton(NorvaLix.BattleMenu.MenuResume);
		StartCoroutine( WaitTapMaskFunction() );
	}

	private IEnumerator WaitTapMaskFunction()
	{
		// Until this delay ends, TapMaskScreen returns early, so a burst of taps sends the resume
		// notification once.
		yield return new WaitForSeconds(0.3f);
		WaitTapMask = false;
	}
}
