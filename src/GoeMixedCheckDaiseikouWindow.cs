using UnityEngine;

/// <summary>
/// The great-success window of the mix check: the mask behind it, its help button and its close.
/// </summary>
public class GoeMixedCheckDaiseikouWindow : MonoBehaviour
{
	/// <summary>
	/// Index of the window's help button among its colliders.
	/// </summary>
	public const int help_button_index = 0;

	public GoeMixedScene goeMixedScene;
	public UISprite MaskSprite;
	public BoxCollider MaskCollider;
	public GoeUtilCollider goeUtilCollider;

	public void Mask(bool sw)
	{
		if (MaskSprite != null) MaskSprite.enabled = sw;
		if (MaskCollider != null) MaskCollider.enabled = sw;
	}

	/// <summary>
	/// Closes the window; the choice made (OK) is kept.
	/// </summary>
	public void DialogClose(bool ok)
	{
		Mask(false);
		if (goeMixedScene != null)
		{
			goeMixedScene.setMixedDispState(GoeMixedScene.MixedDispState.MIXED_CHECK_DAISEIKOU_CANCEL_FINISH, true);
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// While the help shows, the window takes no taps.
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
