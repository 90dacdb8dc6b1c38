using UnityEngine;
using System.Collections;

/// <summary>
/// The screens' back button with the screen's title beside it. StartChangeEffect slides the title
/// out, changes it and slides it back in.
/// </summary>
public class GoeBackButton : MonoBehaviour
{
	public UILabel TitleLabel;
	public UISprite TitleBase;
	public UITweener Tween;

	/// <summary>
	/// タイトル設定
	/// </summary>
	public void SetTitleLabel(int textId)
	{
		if (TitleLabel == null) return;

		TitleLabel.text = GoeDataTableManager.Instance.GetText(textId);
	}

	/// <summary>
	/// タイトル切り替え演出
	/// </summary>
	public void StartChangeEffect(int textId)
	{
		if (Tween == null || !gameObject.activeInHierarchy)
		{
			SetTitleLabel(textId);
			return;
		}

		StopCoroutine("ChangeEffect");
		StartCoroutine("ChangeEffect", textId);
	}

	private IEnumerator ChangeEffect(int textId)
	{
		Tween.Play(false);
		yield return new WaitForSeconds(Tween.duration);

		SetTitleLabel(textId);

		Tween.Play(true);
	}
}
