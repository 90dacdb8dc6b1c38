using UnityEngine;

/// <summary>
/// The mastery cut-in's frame: the max (fully mastered) look or the normal one.
/// </summary>
public class NorvaLixResultTweenController : MonoBehaviour
{
	public GameObject[] NormalObjects;
	public GameObject[] MaxObjects;

	public void UpdateMaxState(bool isMax)
	{
		if (NormalObjects != null)
		{
			for (int i = 0; i < NormalObjects.Length; i++) NormalObjects[i].SetActive(!isMax);
		}
		if (MaxObjects != null)
		{
			for (int i = 0; i < MaxObjects.Length; i++) MaxObjects[i].SetActive(isMax);
		}
	}
}
