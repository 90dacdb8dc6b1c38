/*
 * Passes a tap on a stage's achievement button to the parent buff icon, with the button's local
 * position and stage ID. Nothing happens until SetData has set a parent.
 */
using UnityEngine;

public class GoeAchievementWithStageButton : MonoBehaviour
{
	private GoeWorldMapEventBuffIconBase Parent;

	public int StageID;

	public void SetData (GoeWorldMapEventBuffIconBase _Parent, int _StageID)
	{
		this.Parent = _Parent;
		this.StageID = _StageID;
	}

	/// <summary>
	/// A tap is ignored during the tutorial or outside stage selection.
	/// </summary>
	private void TapAchievementWithStageButton ()
	{
		if (Parent == null) {
			return;
		}

		if (Parent.sManager.sTutorialManager.IsTutorial) {
			return;
		}

		if (Parent.sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE) {
			return;
		}

		if (Parent != null) {
			Parent.TapAchievementWithStageButton (this.transform.localPosition, this.StageID);
		}
	}
}
