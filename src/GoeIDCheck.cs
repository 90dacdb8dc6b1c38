using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The title screen's ID check: the friend codes (player ids) of the three save slots.
/// </summary>
public class GoeIDCheck : MonoBehaviour
{
	public UILabel[] IDLabel = new UILabel[3];
	public UITweener Tween;

	[HideInInspector]
	public bool DrawIDList = false;

	public void StartDrawIDList(List<int> codes)
	{
		DrawIDList = true;
		gameObject.SetActive(true);
		for (int i = 0; i < IDLabel.Length; i++)
		{
			if (IDLabel[i] == null) continue;
			// 0 = empty slot
			IDLabel[i].text = (i < codes.Count && codes[i] > 0) ? codes[i].ToString() : "-";
		}
		if (Tween != null)
		{
			Tween.Reset();
			Tween.Play(true);
		}
	}

	/// <summary>
	/// The list is in a server call (it may not be closed then); it is read from the save slots,
	/// so it never is.
	/// </summary>
	public bool CheckNetworking()
	{
		return false;
	}

	public void CloseIDCheck()
	{
		DrawIDList = false;
		if (Tween != null)
			Tween.Play(false);
		else
			gameObject.SetActive(false);
	}
}
