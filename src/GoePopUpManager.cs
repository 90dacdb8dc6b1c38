using UnityEngine;
using System.Collections;

/// <summary>
/// ポップアップ管理: the dialogs (handed on to BriterenDialogManager, whose buttons call the
/// CallBack given), the help pages, the wait, network and now-loading circles and the pop-up
/// mask, which all lie over the screen. CheckDrawPopUp tells whether one of them is up, so
/// that the screen under it ignores its own buttons.
/// </summary>
public class GoePopUpManager : MonoBehaviour
{
	private static GoePopUpManager instance;

	public static GoePopUpManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoePopUpManager)) as GoePopUpManager;
			}
			return instance;
		}
	}

	public BriterenDialogManager DialogManager;
	/// <summary>待機サークル and its text.</summary>
	public GameObject WaitCircle;
	public GameObject WaitCircleText;
	public GameObject NetWorkCircle;
	public GameObject NowLoading;
	/// <summary>The help page window.</summary>
	public GameObject HelpWindow;
	/// <summary>Blocks the taps while the loading shows.</summary>
	public Collider PopUpCollider;

	public bool isWaitCircle { get; private set; }
	public bool isNetWorkCircle { get; private set; }
	public bool isNowLoading { get; private set; }
	/// <summary>Help page on show, 0 for none.</summary>
	public int HelpID { get; private set; }

	private CallBack.TutorialCallBack helpCallBack;

	/// <summary>
	/// ダイアログ表示: TextID is the message, TitleTextID its title (0 takes the one that goes with
	/// the message); "%p0", "%p1", ... of the message are replaced by param.
	/// </summary>
	public void CreateDialog(NorvaLix.DialogType type, CallBack.CallBack cb, int TextID, int TitleTextID, ArrayList param)
	{
		if (DialogManager == null)
		{
			Debug.LogWarning("GoePopUpManager: no dialog manager for dialog " + TextID);
			return;
		}
		DialogManager.CreateDialog(type, cb, TextID, TitleTextID, param);
	}

	public void CreateDialog(NorvaLix.DialogType type, CallBack.CallBack cb, int TextID, ArrayList param)
	{
		CreateDialog(type, cb, TextID, 0, param);
	}

	public void CreateDialog(NorvaLix.DialogType type, CallBack.CallBack cb, int TextID, int TitleTextID)
	{
		CreateDialog(type, cb, TextID, TitleTextID, null);
	}

	public void CreateDialog(NorvaLix.DialogType type, CallBack.CallBack cb, int TextID)
	{
		CreateDialog(type, cb, TextID, 0, null);
	}

	/// <summary>
	/// Closes the newest dialog.
	/// </summary>
	public void RemoveDialog()
	{
		if (DialogManager != null)
		{
			DialogManager.RemoveDialog();
		}
	}

	/// <summary>
	/// Whether a dialog, help page, circle or loading is up.
	/// </summary>
	public bool CheckDrawPopUp()
	{
		return (DialogManager != null && DialogManager.isDialog) || HelpID != 0 || isWaitCircle || isNetWorkCircle || isNowLoading;
	}

	/// <summary>
	/// ヘルプ表示: cb is called when the page closes.
	/// </summary>
	public void DrawHelp(int helpID, CallBack.TutorialCallBack cb)
	{
		HelpID = helpID;
		helpCallBack = cb;
		SetActive(HelpWindow, true);
	}

	/// <summary>
	/// Closes the help page (its close button).
	/// </summary>
	public void CloseTutorials2()
	{
		HelpID = 0;
		SetActive(HelpWindow, false);
		CallBack.TutorialCallBack cb = helpCallBack;
		helpCallBack = null;
		if (cb != null)
		{
			cb();
		}
	}

	/// <summary>
	/// 待機サークル, not over a dialog.
	/// </summary>
	public void DrawWaitCircle(bool flag)
	{
		if (flag && DialogManager != null && DialogManager.isDialog)
		{
			return;
		}
		DrawWaitCircleForce(flag);
	}

	/// <summary>
	/// 待機サークル, also over a dialog.
	/// </summary>
	public void DrawWaitCircleForce(bool flag)
	{
		SetWaitCircle(flag, true);
	}

	/// <summary>
	/// 待機サークル without its text.
	/// </summary>
	public void DrawWaitCircleNonText(bool flag)
	{
		SetWaitCircle(flag, false);
	}

	private void SetWaitCircle(bool flag, bool withText)
	{
		isWaitCircle = flag;
		SetActive(WaitCircle, flag);
		SetActive(WaitCircleText, flag && withText);
	}

	/// <summary>
	/// 通信中サークル
	/// </summary>
	public void DrawNetWorkCircle(bool flag)
	{
		isNetWorkCircle = flag;
		SetActive(NetWorkCircle, flag);
	}

	/// <summary>
	/// ローディング表示
	/// </summary>
	public void DrawNowLoading()
	{
		isNowLoading = true;
		SetActive(NowLoading, true);
	}

	/// <summary>
	/// ローディング解除: clears the loading and the circles.
	/// </summary>
	public void DrawSpace()
	{
		isNowLoading = false;
		SetActive(NowLoading, false);
		SetWaitCircle(false, false);
		DrawNetWorkCircle(false);
	}

	/// <summary>
	/// Blocks (or lets through) the taps under the pop-ups.
	/// </summary>
	public void UpdateCollider(bool flag)
	{
		if (PopUpCollider != null)
		{
			PopUpCollider.enabled = flag;
		}
	}

	/// <summary>
	/// The pop-up mask; colliderOnly blocks the taps without darkening.
	/// </summary>
	public void DrawPopUpMask(bool flag, bool colliderOnly)
	{
		if (!flag)
		{
			GoeMaskManager.Instance.CloseMask(GoeMaskManager.MaskType.PopUpMask);
		}
		else if (colliderOnly)
		{
			GoeMaskManager.Instance.OpenMaskCollider(GoeMaskManager.MaskType.PopUpMask);
		}
		else
		{
			GoeMaskManager.Instance.OpenMask(GoeMaskManager.MaskType.PopUpMask);
		}
	}

	private static void SetActive(GameObject obj, bool flag)
	{
		if (obj != null)
		{
			obj.SetActive(flag);
		}
	}
}
