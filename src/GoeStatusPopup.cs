using UnityEngine;

/// <summary>
/// Status window of a character: the player (id 0; from the chosen deck when UseDeckInfo), the
/// supporter (SUPPORTER_CHARACTER_ID) or a companion (job and level). OK closes it and tells the
/// response target.
/// </summary>
public class GoeStatusPopup : MonoBehaviour
{
	/// <summary>
	/// Window id of the deck's supporter.
	/// </summary>
	public int SUPPORTER_CHARACTER_ID = -1;

	public UITweener tweenWindow;
	public UILabel NameLabel;
	public UILabel LevelLabel;

	[HideInInspector]
	public bool UseDeckInfo = false;
	[HideInInspector]
	public GoeDeckInfo SelectDeckInfo = null;

	private GameObject responseTarget = null;
	private string responseFunction = string.Empty;
	private bool showing = false;

	public void SetResponse(GameObject target, string function)
	{
		responseTarget = target;
		responseFunction = function;
	}

	public bool isShowing()
	{
		return showing;
	}

	/// <summary>
	/// ウィンドウ表示 (0 = player, SUPPORTER_CHARACTER_ID = the deck's supporter)
	/// </summary>
	public void ShowWindow(int charaId)
	{
		if (charaId == SUPPORTER_CHARACTER_ID)
		{
			int supporter = (UseDeckInfo && SelectDeckInfo != null) ? SelectDeckInfo.SupporterID : GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck).SupporterID;
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(supporter);
			ShowWindow(supporter, (info != null) ? info.itemLevel : 0);
			return;
		}
		if (charaId == 0)
		{
			SetLabels(GoeUserStatusManager.Instance.getUserName(), GoeUserStatusManager.Instance.GetLevel());
			Open();
			return;
		}
		GoeInventoryInfo chara = GoeUserStatusManager.Instance.GetItemInfo(charaId);
		ShowWindow(charaId, (chara != null) ? chara.itemLevel : 0);
	}

	/// <summary>
	/// ウィンドウ表示 (a companion at a level)
	/// </summary>
	public void ShowWindow(int job, int level)
	{
		SetLabels(GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", job, "text")), level);
		Open();
	}

	private void SetLabels(string name, int level)
	{
		if (NameLabel != null) NameLabel.text = name;
		if (LevelLabel != null) LevelLabel.text = level.ToString();
	}

	private void Open()
	{
		showing = true;
		gameObject.SetActive(true);
		if (tweenWindow != null)
		{
			tweenWindow.Reset();
			tweenWindow.Play(true);
		}
	}

	public void TapOkButton()
	{
		if (!showing) return;

		showing = false;
		if (tweenWindow != null) tweenWindow.Play(false);
		if (responseTarget != null && !string.IsNullOrEmpty(responseFunction))
		{
			responseTarget.SendMessage(responseFunction, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Closed at once, no reply.
	/// </summary>
	public void Reset()
	{
		showing = false;
		if (tweenWindow != null) tweenWindow.enabled = false;
		gameObject.SetActive(false);
	}
}
