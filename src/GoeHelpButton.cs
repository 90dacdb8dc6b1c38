using UnityEngine;

/// <summary>
/// The screens' help button: a tap opens the help page HelpID. The screen may be told when the
/// help opens (tap call back) and when it closes (close call back).
/// </summary>
public class GoeHelpButton : MonoBehaviour
{
	public int HelpID = 0;
	public BoxCollider bCollider;

	private CallBack.TutorialCallBack tapCallBack = null;
	private CallBack.TutorialCallBack closeCallBack = null;

	public void SetTapCallBack(CallBack.TutorialCallBack cb)
	{
		tapCallBack = cb;
	}

	public void SetCloseCallBack(CallBack.TutorialCallBack cb)
	{
		closeCallBack = cb;
	}

	/// <summary>
	/// ヘルプ表示
	/// </summary>
	void OnClick()
	{
		if (GoePopUpManager.Instance.CheckDrawPopUp()) return;

		if (tapCallBack != null) tapCallBack();

		GoePopUpManager.Instance.DrawHelp(HelpID, new CallBack.TutorialCallBack(CloseHelp));
	}

	private void CloseHelp()
	{
		if (closeCallBack != null) closeCallBack();
	}
}
