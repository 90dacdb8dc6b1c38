/*
 * Fills an MVP stage's info window. Init builds one ranking row per StageRanking entry and bonus
 * rows from BonusPowerList, then passes the current user's ranking entry (or null) to
 * StageInfo.Init and starts the window's opening effect. Each list is laid out by its UITable. A
 * coroutine then waits one fixed-update step before measuring the list's range limits and setting
 * its scroll bar from the row count. Back and Start close the window the same way: they enable the
 * position tween and run the window's end effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeMVPStageInfoBase : MonoBehaviour {

    // ==============================
    // _/_/_/_/_/ public property _/_/_/_/_/
    // ==============================

    public GoeMVPStageInfo	StageInfo;
    public BriterenWindowBase	InfoWindowBase;
    public TweenPosition	tPostiosion;

    public BriterenStageSelect StageSelect;
    public UITable RankingTable;
    public GoeRangeSpecification RankingRange;
    public UIScrollBar RankingBar;
    public GoeScrollBarController RankingScrollBarController;

    public UITable BonusTable;
    public GoeRangeSpecification BonusRange;
    public UIScrollBar BonusBar;
    public GoeScrollBarController BonusScrollBarController;

    public GameObject RankingList;
    public GameObject RankingPrefab;
    public GameObject BonusList;
    public GameObject BonusPrefab;


    /// <summary>
    /// CreateBonusPowerText adds each member's numeric value (COIN 0 through DAMAGE 3) to a text ID
    /// base, so the member order decides which text is used.
    /// </summary>
    private enum POWER_TYPE {
        [Label("power_coin")]
        COIN,
        [Label("power_exp")]
        EXP,
        [Label("power_itemdrop")]
        ITEMDROP,
        [Label("power_dipower")]
		DAMAGE,
    };

    // ==============================
    // _/_/_/_/_/ instance function _/_/_/_/_/
    // ==============================

    public void Init(bool _isMVPBossStage) {

        transform.localScale = Vector3.one;

        // Create
        Hashtable MyRanking=CreateFriendRanking();
        CreateBonusPower();

        StageInfo.Init(MyRanking,_isMVPBossStage);
        InfoWindowBase.StartEffect();
    }

    // Create
    private Hashtable CreateFriendRanking() {
        // The list's position is saved and zeroed while rows are attached, then restored before
        // the table repositions them.
        Vector3 copy=RankingList.transform.localPosition;
        RankingList.transform.localPosition=Vector3.zero;

        Hashtable MyRanking=null;

        ArrayList HTs;
        HTs=GoeDynamicStatusManager.Instance.StageRanking;
        int index=0;

        // Each entry needs a string user_name and value and a boxed int rank, or the casts in
        // SetFriendRanking throw. index counts only rows whose prefab was instantiated, and that
        // count is the scroll bar total.
        foreach(Hashtable ht in HTs) {
            GameObject go = Instantiate(RankingPrefab);
            if(go!=null) {
                GoeRanker ranker=go.GetComponent<GoeRanker>();
                SetFriendRanking(ht,ranker);

                go.transform.parent = RankingList.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                // When several entries share the user's name, the last one wins.
                if((string)ht["user_name"]==GoeUserStatusManager.Instance.getUserName()) {
                    MyRanking=ht;
                }

                ++index;
            }
        }

        RankingList.transform.localPosition=copy;
        RankingTable.Reposition();

        StartCoroutine(WaitReposition(index));

        return MyRanking;
    }
    private IEnumerator WaitReposition(float total) {
        yield return new WaitForFixedUpdate();
        // With no rows the range limits are left as they were, but the scroll bar is still set,
        // with a total of 0.
        if(total!=0) {
            RankingRange.SetLimitClear();
            RankingRange.SetLimitPos();
        }

        RankingScrollBarController.SetScrollBar(RankingList.transform,RankingBar,5.0f,total,false,RankingRange.GetLimitPos(false));
    }

    // Status
    private void SetFriendRanking(Hashtable ht,GoeRanker Ranker) {
        Ranker.RankerNameLabel.text=(string)ht["user_name"];
        Ranker.ScoreLabel.text=(string)ht["value"];
        int Rank=(int)ht["rank"];
        // Ranks 1 to 3 show a sprite named after the rank with an empty label; for example, rank 2
        // gives ic_ranking_2. Rank 4 and above hide the icon and print the number instead.
        if(Rank<4) {
            Ranker.RankIcon.enabled=true;
            Ranker.RankIcon.spriteName="ic_ranking_"+Rank.ToString();
            Ranker.RankLabel.text=string.Empty;
        } else {
            Ranker.RankIcon.enabled=false;
            Ranker.RankLabel.text=Rank.ToString();
        }
    }

    private void CreateBonusPower() {
        Vector3 copy=BonusList.transform.localPosition;
        BonusList.transform.localPosition=Vector3.zero;

        ArrayList HTs;
        HTs=GoeDynamicStatusManager.Instance.BonusPowerList;
        int nodeNum=0;

        for(int i=0;i<HTs.Count;++i) {
            Hashtable ht=(Hashtable)HTs[i];

            // Here the values arrive as strings and go through int.Parse, which throws on
            // non-numeric text.
            int category=int.Parse((string)ht["category"]);
	        int power0 = int.Parse((string)ht["coin_rate"]);
            // A rate is listed only when it is above 100, and every rate is listed for category 0.
            // Example: category 2 with coin_rate 150 and exp_rate 100 adds one COIN row and no EXP
            // row, while category 0 adds all four rows.
            if(power0>100 || category==0) {
                SetBonusPower(POWER_TYPE.COIN,category,power0);
                ++nodeNum;
            }

	        int power1 = int.Parse((string)ht["exp_rate"]);
            if(power1>100 || category==0) {
                SetBonusPower(POWER_TYPE.EXP,category,power1);
                ++nodeNum;
            }
        
            int power2 = int.Parse((string)ht["itemdrop_rate"]);
            if(power2>100 || category==0) {
                SetBonusPower(POWER_TYPE.ITEMDROP,category,power2);
                ++nodeNum;
            }
        
	        int power3 = int.Parse((string)ht["damage_rate"]);

            if(power3>100 || category==0) {
                SetBonusPower(POWER_TYPE.DAMAGE,category,power3);
                ++nodeNum;
            }
        }

        BonusList.transform.localPosition=copy;
        BonusTable.Reposition();

        StartCoroutine(WaitBonusReposition(nodeNum));
    }
    /// <summary>
    /// Unlike the ranking list, the limits are recomputed even when no bonus rows were made.
    /// </summary>
    private IEnumerator WaitBonusReposition(float total) {
        yield return new WaitForFixedUpdate();
        BonusRange.SetLimitClear();
        BonusRange.SetLimitPos();

        BonusScrollBarController.SetScrollBar(BonusList.transform,BonusBar,5.0f,total,false,BonusRange.GetLimitPos(false));
    }

    // Status
    private void SetBonusPower(POWER_TYPE _type,int _category,int _rate) {
        GameObject go=Instantiate(BonusPrefab);
        if(go!=null) {
            GoePowerLabel label=go.GetComponent<GoePowerLabel>();
            label.PowerLabel.text=CreateBonusPowerText(_type,_category,_rate);

            go.transform.parent=BonusList.transform;
            go.transform.localPosition=Vector3.zero;
            go.transform.localScale=Vector3.one;
        }
    }
    private string CreateBonusPowerText(POWER_TYPE _type,int _category,int _rate) {
        // The text is a category prefix (ID 4000004 plus category) followed by the power type's
        // text (ID 4000000 plus the enum value).
        string Text=GoeDataTableManager.Instance.GetText(4000004+_category);
        Text+=GoeDataTableManager.Instance.GetText(4000000+(int)_type);

        // Rates are in hundredths, so 150 becomes 1.5, which replaces every %d in the combined
        // text.
        float Value=_rate/100.0f;

        Text=Text.Replace("%d",Value.ToString());

        return Text;
    }

    // Button
    public void TapBackButton() {
        WindowCloseFunction();
    }
    public void TapStartButton() {
        WindowCloseFunction();
    }
    private void WindowCloseFunction() {
        tPostiosion.enabled=true;
        InfoWindowBase.EndEffect();
    }

}
