/*
 * Uses the same press timing as the limited-ranking button, but a quick tap on an active stage
 * opens the stage's ranking page in a web view. SetUpLimitRankingURLData must run first, and it
 * resolves the URL once from mst_limit_ranking_datas through the stage's in-session ranking ID.
 */
using UnityEngine;

public class GoeLimitRankingURLButton : MonoBehaviour {
    private GoeStageSelectManager sManager;
    private int StageID;
	private float TapStartTime = -1;
	public float JudgeTapSecond = .5f;
	private string URL = string.Empty;

	public void SetUpLimitRankingURLData(GoeStageSelectManager _sManager,int _StageID)
    {
        sManager = _sManager;
        StageID = _StageID;
        // The URL stays empty for a stage with no in-session ranking ID, and quick taps on it then
        // do nothing.
        if (GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList.ContainsKey(StageID)) {
            GoeTableData limit_ranking_data = GoeDataTableManager.Instance.GetTableData("mst_limit_ranking_datas");
            int lrId = GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList [StageID];
            URL = limit_ranking_data.GetStringFromId(lrId, "url");
        }
    }
    public void PressScreen()
    {
        TapStartTime = Time.realtimeSinceStartup;
        sManager.StageIconBaseMoveManager.PressScreen();
	}

    public void TapRankingButton(GameObject gameObject)
    {
		if(TapStartTime < 0) return;
		if (Time.realtimeSinceStartup - TapStartTime <= JudgeTapSecond) {
	        if (!sManager.sMiscellaneous.CheckActiveStage(StageID)) return;
			if(string.IsNullOrEmpty(URL)) return;
			// Accepts both http and https addresses, since both start with "http".
			if(!URL.StartsWith("http")) return;
	        sManager.sMiscellaneous.DrawWebView(URL);
	        sManager.StageIconBaseMoveManager.ClearMoveStageIcon();
		} else {
			sManager.StageIconBaseMoveManager.TapHitArea();
		}
		TapStartTime = -1;
    }
}
