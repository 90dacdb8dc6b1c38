using UnityEngine;

/// <summary>
/// The list of mix boost items of the mix check, with its help button (under HelpButtonBox).
/// </summary>
public class GoeMixedCompUpItemList : MonoBehaviour
{
	public BoxCollider HelpButtonBox;
	public GoeUtilCollider goeUtilCollider;

	public void setActive(bool sw)
	{
		gameObject.SetActive(sw);
	}

	/// <summary>
	/// While the help shows, the list takes no taps.
	/// </summary>
	public void TapHelpButton()
	{
		if (goeUtilCollider != null) goeUtilCollider.SetAllEnabled(false);
	}

	public void CloseHelpButton()
	{
		if (goeUtilCollider != null) goeUtilCollider.SetAllEnabled(true);
	}
}
