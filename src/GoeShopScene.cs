/*
 * Hosts the shop's top menu and three sub-screens: hire, learn and sell. ErasePanel hides both
 * layout panels of each sub-screen and calls each one's EraseScene. Menu buttons store the chosen
 * screen in DrawType and play the slide tween forward. Going back to the top plays it in reverse
 * and hides the panels 0.5 s later. Rotation is forwarded only to the sub-screen named by
 * DrawType.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeShopScene : BriterenSceneBase {

	public enum DRAW_TYPE : int
	{
		/// <summary>
		/// TOP means no sub-screen is chosen.
		/// </summary>
		TOP = 0,
		HIRE,
		LEARN,
		SELL,
	};

	public UIPanel[]			SellPanel;
	public UIPanel[]			LearnPanel;
	public UIPanel[]			HirePanel;
	public TweenPosition		tPosotion;

	public GoeShopHire			Hire;
	public GoeShopLearn			Learn;
	public GoeShopSell			Sell;

	private DRAW_TYPE			DrawType;
	private static Dictionary<string, int> bbg;
	
	public override void SceneInit()
	{
		ErasePanel();

		// 表示開始
		StartAddSceneInEffect();

		// インジケーター表示
		GoePopUpManager.Instance.DrawWaitCircle(false);
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// シーン解放後の処理
	/// </summary>
	//-------------------------------------------------------------------
	public override void SceneRelease()
	{
		// Hire and Learn are released before the scene manager is told the release is done.
		Hire.SceneRelease ();
		Learn.SceneRelease ();
		
		GoeSceneManager.Instance.FinSceneRelease();
	}

	// Event.
	/// <summary>
	/// 画面方向変更後の処理（必ず ChangeScreenRotation() で定義）
	/// </summary>
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		ErasePanel();
		ChangePanel();

		// Only the active sub-screen rebuilds for the new aspect; the others stay hidden.
		if (DrawType == DRAW_TYPE.HIRE) {
			Hire.ChangeScreenRotation(screenAspect);
		}
		if (DrawType == DRAW_TYPE.LEARN) {
			Learn.ChangeScreenRotation(screenAspect);
		}
		if (DrawType == DRAW_TYPE.SELL) {
			Sell.ChangeScreenRotation(screenAspect);
		}
	}
	
	/// <summary>
	/// 初期化時にパネルを 非表示にするため
	/// </summary>
	private void ErasePanel()
	{	
		SellPanel [0].enabled = false;
		SellPanel [1].enabled = false;
		LearnPanel [0].enabled = false;
		LearnPanel [1].enabled = false;
		HirePanel [0].enabled = false;
		HirePanel [1].enabled = false;
		
		Hire.EraseScene ();
		Learn.EraseScene ();		
		Sell.EraseScene ();
	}
	
	private void ChangePanel()
	{
	}
	
	//-------------------------------------------------------------------
	/// <summary>
	/// トップメニューボタンを押したときの処理
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	//-------------------------------------------------------------------
	public void TapMenuButton( GameObject gameObject )
	{
		// An unknown button name keeps the previous DrawType, but the tween still plays.
		switch(gameObject.name)
		{
		case "ButtonHire":
			DrawType = DRAW_TYPE.HIRE;
			break;
		case "ButtonLearn":
			DrawType = DRAW_TYPE.LEARN;
			break;
		case "ButtonSell":
			DrawType = DRAW_TYPE.SELL;
			break;
		}
		ChangePanel ();
		
		tPosotion.Play(true);
	}

	public void TapBackTopButton()
	{
		DrawType = DRAW_TYPE.TOP;

		tPosotion.Play(false);

		// The panels stay enabled while the tween runs in reverse; WaitBackTop hides them 0.5 s
		// later.
		Invoke("WaitBackTop", 0.5f);
	}
	
	private void WaitBackTop()
	{
		ErasePanel ();
	}

	public void TapBackButton()
	{
		// シーン削除
		GoeSceneManager.Instance.RemoveScene();
	}

	public DRAW_TYPE GetDrawType()
	{
		return DrawType;
	}
}
