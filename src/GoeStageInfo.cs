/*
 * Shows one level panel of a stage. Awake points both viewports at the scene's UI camera. Init
 * looks up the selected stage ID, sets the stage name from the text table, fills the player's own
 * ranking row from the entry passed in, and fills the three mission rows. Tapping Start records
 * this panel's StageLevel in the dynamic status manager, then hands the close to StageInfoBase.
 */
using UnityEngine;
using System.Collections;

public class GoeStageInfo : MonoBehaviour {

    // ==============================
    // _/_/_/_/_/ public property _/_/_/_/_/
    // ==============================

    public BoxCollider RankingCollider;
    public BoxCollider BonusCollider;
    public BoxCollider StartCollider;

    /// <summary>
    /// StageLevel is 1-based, since CreateMission reads Mission[StageLevel-1].
    /// </summary>
    public int			StageLevel;
    /// <summary>
    /// StageID is read from SelectStageID in Init and reused by CreateMission, so Init must run
    /// first.
    /// </summary>
    private int			StageID;

    // ==============================
    // _/_/_/_/_/ Conponent Cash _/_/_/_/_/
    // ==============================
    public GoeStageInfoBase	StageInfoBase;
    public GoeRanker		MineRanker;
    public UISprite[]		MissionStar;
    public UILabel[]		MissionLabel;

    public UIViewport RankingViewPort;
    public UIViewport BonusViewPort;

    public UISprite StartButton;

    public UILabel StageName;

    // ==============================
    // _/_/_/_/_/ instance function _/_/_/_/_/
    // ==============================

    private void Awake() {
        RankingViewPort.sourceCamera = GoeSceneManager.Instance.UICamera;
        BonusViewPort.sourceCamera = GoeSceneManager.Instance.UICamera;
    }

    public void Init(Hashtable myht,bool _isMVPBossStage) {
        StageName.text=string.Empty;
        StageID=GoeDynamicStatusManager.Instance.SelectStageID;
        StageName.text=GoeDataTableManager.Instance.GetText(StageID);

        // Create
        CreateFriendRanking(myht);
        CreateMission();
    }

    // Create
    private void CreateFriendRanking(Hashtable myht) {
        // A null entry blanks all three labels and hides the rank icon.
        if(myht!=null) {
            SetFriendRanking(myht,MineRanker);
        } else {
            MineRanker.RankerNameLabel.text=string.Empty;
            MineRanker.RankIcon.enabled=false;
            MineRanker.RankLabel.text=string.Empty;
            MineRanker.ScoreLabel.text=string.Empty;
        }
    }

    // Status
    private void SetFriendRanking(Hashtable ht,GoeRanker Ranker) {
        Ranker.RankerNameLabel.text=(string)ht["user_name"];
        Ranker.ScoreLabel.text=(string)ht["value"];
        int Rank=(int)ht["rank"];
        if(Rank<4) {
            Ranker.RankIcon.enabled=true;
            Ranker.RankIcon.spriteName="ic_ranking_"+Rank.ToString();
            Ranker.RankLabel.text=string.Empty;
        } else {
            Ranker.RankIcon.enabled=false;
            Ranker.RankLabel.text=Rank.ToString();
        }
    }

    private void CreateMission() {
        StageStatusClass.StageStatusStr UserClearData=GoeUserStatusManager.Instance.GetStageClearData(StageID);
        ArrayList MissionArray;
        // These are the mission clear flags for this level, so StageLevel must be at least 1 and
        // within the stage's Mission list.
        MissionArray=(ArrayList)UserClearData.Mission[StageLevel-1];

        // Exactly three missions are read, so missions, missionValues, MissionLabel, MissionStar
        // and the flag list each need at least three entries.
        for(int i=0;i<3;++i) {
            int missionID=GoeDynamicStatusManager.Instance.BattleData.missions[i];
            int missionValue=GoeDynamicStatusManager.Instance.BattleData.missionValues[i];

            // The mission ID is looked up for a text_id in the missions table, and any %d in that
            // text becomes the mission's value; for example, a value of 30 turns %d into 30.
            string txt=GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("missions",missionID,"text_id"));
            if(txt.IndexOf("%d")>=0) {
                txt=txt.Replace("%d",missionValue.ToString());
            }
            MissionLabel[i].text=txt;

            // A flag of 0 uses the a star sprite, and any other value uses the b sprite.
            if((int)MissionArray[i]==0) {
                MissionStar[i].spriteName="ic_mission_star01_a";
            } else {
                MissionStar[i].spriteName="ic_mission_star01_b";
            }
        }

    }

    public void UpdateCollider(bool _state) {
        // Only the ranking and bonus colliders are toggled; StartCollider is left as it is.
        RankingCollider.enabled=_state;
        BonusCollider.enabled=_state;
    }

    public void TapStartButton() {
        GoeDynamicStatusManager.Instance.SelectStageLV=StageLevel;
        // Every level except 1 clears SelectStory before the close starts.
        if(StageLevel!=1) {
            GoeDynamicStatusManager.Instance.SelectStory=string.Empty;
        }
        StageInfoBase.TapStartButton();
    }

    public void TapListArrow(GameObject gameObject) {
    }
}
