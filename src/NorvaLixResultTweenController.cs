using UnityEngine;

/// <summary>
/// マスターカットインのMAX表示: the "MAX" mark plays its tween when the mastered equipment has
/// reached its highest level, and is hidden otherwise.
/// </summary>
public class NorvaLixResultTweenController : MonoBehaviour
{
	public GameObject maxObject;
	public UITweener[] maxTweens;

	public void UpdateMaxState(bool isMax)
	{
		if (maxObject) maxObject.SetActive(isMax);
		if (maxTweens == null) return;
		foreach (UITweener t in maxTweens) {
			if (t == null) continue;
			t.enabled = isMax;
			if (isMax) {
				t.Reset();
				t.Play(true);
			}
		}
	}
}
