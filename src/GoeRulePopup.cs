using UnityEngine;

/// <summary>
/// The terms (RULES) and privacy policy (PRIVACYPOLICY) the player must accept on the title screen:
/// it shows the text, and Agree records the acceptance under the title screen's keys. The game
/// starts with the player's next tap.
/// </summary>
public class GoeRulePopup : MonoBehaviour
{
	public enum POPUP_TYPE
	{
		RULES,
		PRIVACYPOLICY,
	}

	public GoeTitleScene TitleScene;
	public UILabel TitleLabel;
	public UILabel TextLabel;
	public UITweener Tween;

	/// <summary>
	/// Text ids of the title and of the text, by POPUP_TYPE.
	/// </summary>
	public int[] TitleTextID = new int[2];
	public int[] TextID = new int[2];

	private POPUP_TYPE type = POPUP_TYPE.RULES;
	private bool showing = false;

	public void ShowRulePopup(POPUP_TYPE _type)
	{
		type = _type;
		showing = true;
		gameObject.SetActive(true);
		if (TitleLabel != null) TitleLabel.text = GoeDataTableManager.Instance.GetText(TitleTextID[(int)type]);
		if (TextLabel != null) TextLabel.text = GoeDataTableManager.Instance.GetText(TextID[(int)type]);
		if (Tween != null)
		{
			Tween.Reset();
			Tween.Play(true);
		}
		ChangeScreenRotation();
	}

	/// <summary>
	/// 同意する
	/// </summary>
	public void TapAgreeButton()
	{
		if (!showing) return;

		string key = (type == POPUP_TYPE.RULES) ? TitleScene.AgreeRule : TitleScene.AgreeRule2;
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.Save();
		Close();
	}

	private void Close()
	{
		showing = false;
		if (Tween != null)
			Tween.Play(false);
		else
			gameObject.SetActive(false);
	}

	public void ChangeScreenRotation()
	{
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
	}
}
