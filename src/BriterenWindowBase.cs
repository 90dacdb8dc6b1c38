using UnityEngine;

/// <summary>
/// A popup window's frame: StartEffect opens it (scale tween forward), EndEffect closes it (back).
/// </summary>
public class BriterenWindowBase : MonoBehaviour
{
	public UITweener OpenTween;

	public void StartEffect()
	{
		gameObject.SetActive(true);
		if (OpenTween != null)
		{
			OpenTween.Reset();
			OpenTween.Play(true);
		}
	}

	public void EndEffect()
	{
		if (OpenTween != null)
		{
			OpenTween.Play(false);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
