using UnityEngine;

/// <summary>
/// Profile page of the options menu: it lets one profile window (name change, title, takeover)
/// open at a time.
/// </summary>
public class GoeOtherProfile : MonoBehaviour
{
	/// <summary>
	/// A profile window is showing.
	/// </summary>
	[HideInInspector]
	public bool isViewWindow = false;

	public bool isAllowViewWindow()
	{
		return !isViewWindow;
	}
}
