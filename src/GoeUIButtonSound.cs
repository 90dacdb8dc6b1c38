using UnityEngine;

/// <summary>
/// Plays the sound sePath when its button is clicked.
/// </summary>
public class GoeUIButtonSound : MonoBehaviour
{
	public string sePath = "P_SE01_003";
	public float volume = 1.0f;
	public float pitch = 1.0f;

	void OnClick()
	{
		if (string.IsNullOrEmpty(sePath)) return;

		GoeSoundManager2.Instance.PlayAssetSe(sePath, volume, pitch);
	}
}
