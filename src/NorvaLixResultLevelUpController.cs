/*
 * Shows a level-up cut-in: startCutIn writes the level, then a coroutine shows cutInObject for
 * showTime seconds, hides it and calls the delegate, while IsAnimation stays true until then.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// レベルアップのカットイン: shows the new level for showTime seconds, then tells its caller.
/// </summary>
public class NorvaLixResultLevelUpController : MonoBehaviour
{
	public GameObject cutInObject;
	public UILabel levelLabel;
	public float showTime = 1.5f;

	private bool isAnimation = false;

	public void startCutIn(int level, ClosedCutInDelegate message)
	{
		isAnimation = true;
		if (levelLabel) levelLabel.text = level.ToString();
		StartCoroutine(cutIn(message));
	}

	private IEnumerator cutIn(ClosedCutInDelegate message)
	{
		if (cutInObject) cutInObject.SetActive(true);
		yield return new WaitForSeconds(showTime);
		if (cutInObject) cutInObject.SetActive(false);
		// Cleared before the callback, so a caller that checks IsAnimation from it sees the cut-in
		// finished.
		isAnimation = false;
		if (message != null) message();
	}

	public bool IsAnimation()
	{
		return isAnimation;
	}
}
