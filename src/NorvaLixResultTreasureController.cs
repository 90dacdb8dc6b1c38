using UnityEngine;

/// <summary>
/// The treasure part of the battle result: whether a new-item perform is showing, and whether the
/// player skips the result (the result controller's skip).
/// </summary>
public class NorvaLixResultTreasureController : MonoBehaviour
{
	public NorvaLixResultController ResultController;

	[HideInInspector]
	public bool isNewItemGetPerform = false;

	public bool CheckSkip()
	{
		return ResultController != null && ResultController.CheckSkip();
	}
}
