/*
 * Turns press-release pairs on a limited-ranking stage button into a tap or a hand-off to the icon
 * mover. PressScreen stamps real time and notifies the mover; TapRankingButton opens the ranking
 * scene for an active stage only if release comes within JudgeTapSecond, and otherwise reports a
 * hit-area tap.
 */
using UnityEngine;

public class GoeLimitRankingButton : MonoBehaviour {
    private GoeStageSelectManager sManager;
    private int StageID;
	private float TapStartTime = -1;
	public float JudgeTapSecond = .5f;

	public void SetUpLimitRankingData(GoeStageSelectManager _sManager,int _StageID)
    {
        sManager = _sManager;
        StageID = _StageID;
    }
    public void PressScreen()
    {
        TapStartTime = Time.realtimeSinceStartup;
        sManager.StageIconBaseMoveManager.PressScreen();
	}

    public void TapRankingButton(GameObject gameObject)
    {
		// -1 marks that no press is pending; it is reset after each handled release.
		if(TapStartTime < 0) return;
		if (Time.realtimeSinceStartup - TapStartTime <= JudgeTapSecond) {
	        if (!sManager.sMiscellaneous.CheckActiveStage(StageID)) return;
	        sManager.sController.GotoLimitRankingDataScene(StageID);
	        sManager.StageIconBaseMoveManager.ClearMoveStageIcon();
		} else {
			sManager.StageIconBaseMoveManager.TapHitArea();
		}
		TapStartTime = -1;
    }
}
