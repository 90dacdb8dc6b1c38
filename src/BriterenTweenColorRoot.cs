using UnityEngine;

/// <summary>
/// Plays every color tween under it together (a dialog's fade in and out).
/// </summary>
public class BriterenTweenColorRoot : MonoBehaviour
{
	public void Play(bool forward)
	{
		TweenColor[] tweens = GetComponentsInChildren<TweenColor>();
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].Play(forward);
		}
	}
}
