using UnityEngine;
using System.Collections;

/// <summary>
/// The battle result's level-up cut-in: shows the new level for a while, then tells the caller.
/// </summary>
public class NorvaLixResultLevelUpController : MonoBehaviour
{
	public UILabel LevelLabel;
	public UITweener Tween;
	public float ShowTime = 1.5f;

	private bool isAnimation = false;

	public void startCutIn(int nowLevel, ClosedCutInDelegate closed)
	{
		if (LevelLabel != null) LevelLabel.text = nowLevel.ToString();
		StartCoroutine(CutIn(closed));
	}

	private IEnumerator CutIn(ClosedCutInDelegate closed)
	{
		isAnimation = true;
		if (Tween != null)
		{
			Tween.Reset();
			Tween.Play(true);
		}
		yield return new WaitForSeconds(ShowTime);
		if (Tween != null) Tween.Play(false);
		isAnimation = false;
		if (closed != null) closed();
	}

	public bool IsAnimation()
	{
		return isAnimation;
	}
}
