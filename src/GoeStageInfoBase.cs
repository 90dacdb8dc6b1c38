/*
 * Runs a horizontally paged level picker for a stage. ListBase holds one GoeStageInfo panel per
 * level, SelectLevel picks the page in view, and MoveOffset holds the list's target x. Init
 * chooses page size and travel by screen aspect, slides the list in with the position tween, and
 * shows the arrows a second later. Drags move the list directly, while arrow taps, flicks and the
 * range callback StopListMove pick a level and tween to it; each then refreshes the arrows and the
 * level indicators with their mission stars. Closing drops the unselected panels out of view and
 * slides the list away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeStageInfoBase : MonoBehaviour {

    // ==============================
    // _/_/_/_/_/ public property _/_/_/_/_/
    // ==============================

    public GoeStageInfo[]	StageInfo;
    public BriterenWindowBase	InfoWindowBase;
    public BriterenWindowBase	LevelWindowBase;
    public TweenPosition	tPostiosion;

    public BriterenStageSelect StageSelect;

    public GoeRangeSpecification ListRange;

    public UITable RankingTable;
    public GoeRangeSpecification RankingRange;
    public UIScrollBar[] RankingBar;
    public GoeScrollBarController[] RankingScrollBarController;

    public UITable BonusTable;
    public GoeRangeSpecification BonusRange;
    public UIScrollBar[] BonusBar;
    public GoeScrollBarController[] BonusScrollBarController;

    public GameObject[] Arrow;
    public GameObject ListBase;
    public GameObject RankingList;
    public GameObject RankingPrefab;
    public GameObject BonusList;
    public GameObject BonusPrefab;

    public GoeUnderLevel[] UnderLevel;

    /// <summary>
    /// CreateBonusPowerText adds the enum values to a text ID base, so their order picks the text.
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
    // _/_/_/_/_/ private property _/_/_/_/_/
    // ==============================
    private int SelectLevel=1;

    /// <summary>
    /// MoveOffset is the target x of ListBase. Drags add to it directly, and taps, flicks and snaps
    /// recompute it as (UnderLevel.Length-1)*Size - SelectLevel*Size. SelectLevel is a 0-based page
    /// index that starts at 1.
    /// </summary>
    private float MoveOffset;
    /// <summary>
    /// These are the page widths per aspect; Init copies one into Size, the distance the list moves
    /// per level.
    /// </summary>
    private float H_Size=900.0f;
    private float V_Size=600.0f;
    /// <summary>
    /// Init copies one of these into Move, the list's x for level 0. 3600 is 4 × 900 and 2400 is 4
    /// × 600, which matches (UnderLevel.Length-1)*Size when there are five levels.
    /// </summary>
    private float H_Move=3600.0f;
    private float V_Move=2400.0f;
    private float Size;
    private float Move;

    /// <summary>
    /// ifFlick is set by a flick and cleared on the next touch down, so range callbacks during a
    /// flicked gesture don't replace the flick's tween.
    /// </summary>
    private bool ifFlick;

    /// <summary>
    /// These subscriptions are paired with OnDisable, so the handlers stop receiving touches while
    /// the object is disabled.
    /// </summary>
    void OnEnable() {
        BriterenInputManager.inputTouchDownEvent+=inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveDeltaEvent+=inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchUpEvent+=inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent+=inputTouchCancelEvent;
        BriterenInputManager.inputTouchFlickDeltaEvent+=inputTouchFlickDeltaEvent;
    }
    void OnDisable() {
        BriterenInputManager.inputTouchDownEvent-=inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveDeltaEvent-=inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchUpEvent-=inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent-=inputTouchCancelEvent;
        BriterenInputManager.inputTouchFlickDeltaEvent-=inputTouchFlickDeltaEvent;
    }

    public void Init(bool _isMVPBossStage) {

        // Horizontal layout uses 900 and 3600; any other aspect uses 600 and 2400.
        if(GoeSceneManager.Instance.ScreenAcpect==GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
            Size=H_Size;
        } else {
            Size=V_Size;
        }

        if(GoeSceneManager.Instance.ScreenAcpect==GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
            Move=H_Move;
        } else {
            Move=V_Move;
        }

        // The list's range reports its stops through StopListMove.
        CallBack.RangeCallBack callback=StopListMove;
        ListRange.cb=callback;

        transform.localScale = Vector3.one;

        // For example, with SelectLevel 1 in horizontal layout the target is 3600 - 900 = 2700.
        tPostiosion.to=new Vector3(Move-SelectLevel*Size,0,-600);
        MoveOffset=Move-SelectLevel*Size;

        Debug.Log(MoveOffset);
        UpdateUnderLevel();
        // The arrows stay hidden until WaitInfoListEffect calls UpdateArrow.
        Arrow[0].active=false;
        Arrow[1].active=false;

        // ListBase starts from the same off-screen x that WindowCloseFunction returns it to, and
        // the tween slides it in from there.
        if(GoeSceneManager.Instance.ScreenAcpect==GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
            ListBase.transform.localPosition=new Vector3(-1000,0,-600);
        } else {
            ListBase.transform.localPosition=new Vector3(-700,0,-600);
        }

        tPostiosion.Reset();
        tPostiosion.Play(true);

        LevelWindowBase.StartEffect();

        StartCoroutine(WaitInfoListEffect());
    }

    private IEnumerator WaitInfoListEffect() {
        // After one second every panel's y is set to 0, which brings back panels that a previous
        // close dropped to -5000.
        yield return new WaitForSeconds(1.0f);

        for(int i=0;i<StageInfo.Length;++i) {
            Vector3 pos = StageInfo[i].transform.localPosition;
            StageInfo[i].transform.localPosition=new Vector3(pos.x,0,pos.z);
        }
        UpdateArrow();
    }

    // Create
    private Hashtable CreateFriendRanking() {
        // Builds one ranking row per StageRanking entry and returns the entry whose user_name
        // equals the current user's; if several match, the last one is returned.
        Vector3 copy=RankingList.transform.localPosition;
        RankingList.transform.localPosition=Vector3.zero;

        Hashtable MyRanking=null;

        ArrayList HTs;
        HTs=GoeDynamicStatusManager.Instance.StageRanking;
        int index=0;

        foreach(Hashtable ht in HTs) {
            GameObject go = Instantiate(RankingPrefab);
            if(go!=null) {
                GoeRanker ranker=go.GetComponent<GoeRanker>();
                SetFriendRanking(ht,ranker);

                go.transform.parent = RankingList.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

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
        // With no rows the limits aren't recomputed, but every ranking scroll bar is still set.
        if(total!=0) {
            RankingRange.SetLimitClear();
            RankingRange.SetLimitPos();
        }
        // RankingBar needs at least as many entries as RankingScrollBarController, since both are
        // read at index i.
        for(int i=0;i<RankingScrollBarController.Length;++i) {
            RankingScrollBarController[i].SetScrollBar(
                RankingList.transform,
                RankingBar[i],
                5.0f,
                total,
                false,
                RankingRange.GetLimitPos(false)
                );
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

    private void CreateBonusPower() {
        Vector3 copy=BonusList.transform.localPosition;
        BonusList.transform.localPosition=Vector3.zero;

        ArrayList HTs;
        HTs=GoeDynamicStatusManager.Instance.BonusPowerList;

        int nodeNum=0;
        for(int i=0;i<HTs.Count;++i) {
            Hashtable ht=(Hashtable)HTs[i];

            // Here the values must already be boxed ints, or the casts throw.
            int category=(int)ht["category"];
	        int power0 = (int)ht["coin_rate"];
            // Same filter as before: rates above 100, or every rate when category is 0.
            if (power0>100 || category==0) {
                SetBonusPower(POWER_TYPE.COIN,category,power0);
                ++nodeNum;
            }

	        int power1 = (int)ht["exp_rate"];
            if (power1>100 || category==0) {
                SetBonusPower(POWER_TYPE.EXP,category,power1);
                ++nodeNum;
            }

            int power2 = (int)ht["itemdrop_rate"];
            if (power2>100 || category==0) {
                SetBonusPower(POWER_TYPE.ITEMDROP,category,power2);
                ++nodeNum;
            }

            int power3 = (int)ht["damage_rate"];
            if (power3>100 || category==0) {
                SetBonusPower(POWER_TYPE.DAMAGE,category,power3);
                ++nodeNum;
            }
        }

        BonusList.transform.localPosition=copy;
        BonusTable.Reposition();

        StartCoroutine(WaitBonusReposition(nodeNum));
    }
    private IEnumerator WaitBonusReposition(float total) {
        yield return new WaitForFixedUpdate();
        BonusRange.SetLimitClear();
        BonusRange.SetLimitPos();
        for(int i=0;i<BonusScrollBarController.Length;++i) {
            BonusScrollBarController[i].SetScrollBar(
                BonusList.transform,
                BonusBar[i],
                5.0f,
                total,
                false,
                BonusRange.GetLimitPos(false)
                );
        }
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
        string Text=GoeDataTableManager.Instance.GetText(4000004+_category);
        // The type's text ID is Constants_Define.GUI_Text_Base_ID plus the enum value; a rate of
        // 150 still becomes 1.5 for %d.
        Text+=GoeDataTableManager.Instance.GetText(Constants_Define.GUI_Text_Base_ID+(int)_type);

        float Value=_rate/100.0f;

        Text=Text.Replace("%d",Value.ToString());

        return Text;
    }

    private void UpdateUnderLevel() {
        for(int i=0;i<UnderLevel.Length;++i) {
            // The selected indicator is full size and blue; the rest are at 0.7 scale and white.
            if(i==SelectLevel) {
                UnderLevel[i].Scale.transform.localScale=Vector3.one;
                UnderLevel[i].Level.color=Color.blue;
                UnderLevel[i].Number.color=Color.blue;
            } else {
                UnderLevel[i].Scale.transform.localScale=new Vector3(0.7f,0.7f,1.0f);
                UnderLevel[i].Level.color=Color.white;
                UnderLevel[i].Number.color=Color.white;
            }
        }
        StageStatusClass.StageStatusStr UserClearData=GoeUserStatusManager.Instance.GetStageClearData(GoeDynamicStatusManager.Instance.SelectStageID);
        // Indicator i takes its stars from Mission[i], so Mission needs an entry per indicator,
        // each with at least three flags; 0 gives the a sprite and anything else the b sprite.
        for(int i=0;i<UnderLevel.Length;++i) {
            for(int j=0;j<3;++j) {
                ArrayList MissionArray;
                MissionArray=(ArrayList)UserClearData.Mission[i];
                if((int)MissionArray[j]==0) {
                    UnderLevel[i].Star[j].spriteName="ic_mission_star01_a";
                } else {
                    UnderLevel[i].Star[j].spriteName="ic_mission_star01_b";
                }
            }
        }
    }
    private void UpdateArrow() {
        // The left arrow hides at level 0, and the right arrow hides at level 4 or above.
        if(SelectLevel<=0) {
            Arrow[0].active=false;
        } else {
            Arrow[0].active=true;
        }
        if(SelectLevel>=4) {
            Arrow[1].active=false;
        } else {
            Arrow[1].active=true;
        }
    }

    private void StopListMove(GoeRangeSpecification.TYPE type) {
        // After a flick, range stops are ignored so that the flick's own tween keeps running.
        if(ifFlick) { return; }

        if(type==GoeRangeSpecification.TYPE.NONE) {
            Vector3 now=ListBase.transform.localPosition;

            // Snaps to the nearest page. For example, with Size 900, x = 1750 rounds to offset 2;
            // with five indicators SelectLevel becomes 5-2-1 = 2 and MoveOffset 4*900-2*900 =
            // 1800, reached by a 0.5 s tween.
            int offset=(int)Mathf.Round(now.x/Size);
            SelectLevel=UnderLevel.Length-offset-1;
            MoveOffset=(UnderLevel.Length-1)*Size-SelectLevel*Size;

            tPostiosion.from=now;
            tPostiosion.to=new Vector3(MoveOffset,0,-600);
            tPostiosion.duration=0.5f;

            tPostiosion.Reset();
            tPostiosion.Play(true);
        } else if(type==GoeRangeSpecification.TYPE.OVER_UP) {
            MoveOffset=Move;
            SelectLevel=0;
        } else {
            MoveOffset=0;
            SelectLevel=UnderLevel.Length-1;
        }
        UpdateArrow();
        UpdateUnderLevel();
    }

    public void TapListArrow(GameObject gameobject) {
        string Key=gameobject.name;
        // Arrow objects are told apart by name: when removing PageArrow leaves L, the tap steps
        // back, and any other remainder steps forward.
        Key=Key.Replace("PageArrow",string.Empty);

        if(Key=="L") {
            --SelectLevel;
        } else {
            ++SelectLevel;
        }
        // The level is clamped to 0..UnderLevel.Length-1; for example, stepping forward on the
        // last level leaves it there and sets MoveOffset to 0.
        if(SelectLevel<0) {
            SelectLevel=0;
        }
        if(SelectLevel>UnderLevel.Length-1) {
            SelectLevel=UnderLevel.Length-1;
        }

        MoveOffset=(UnderLevel.Length-1)*Size-SelectLevel*Size;

        // The tween starts from wherever the list is now, so a tap mid-drag begins from the
        // dragged position.
        tPostiosion.from=ListBase.transform.localPosition;
        tPostiosion.to=new Vector3(MoveOffset,0,-600);
        tPostiosion.duration=0.5f;
        tPostiosion.Reset();
        tPostiosion.Play(true);

        UpdateArrow();
        UpdateUnderLevel();
    }

    // Button
    public void TapBackButton() {
        WindowCloseFunction();
    }
    public void TapStartButton() {
        WindowCloseFunction();
    }
    private void WindowCloseFunction() {
        // Every panel except the selected one drops to y -5000, so only the chosen level stays in
        // view while the list slides off.
        for(int j=0;j<StageInfo.Length;++j) {
            if(j!=SelectLevel) {
                Vector3 pos = StageInfo[j].transform.localPosition;
                StageInfo[j].transform.localPosition=new Vector3(pos.x,-5000,pos.z);
            }
        }

        Arrow[0].active=false;
        Arrow[1].active=false;

        // Slides ListBase back to the same off-screen x that Init starts it from.
        tPostiosion.from=ListBase.transform.localPosition;
        if(GoeSceneManager.Instance.ScreenAcpect==GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
            tPostiosion.to=new Vector3(-1000,0,-600);
        } else {
            tPostiosion.to=new Vector3(-700,0,-600);
        }
        tPostiosion.duration=0.5f;

        tPostiosion.Reset();
        tPostiosion.Play(true);

        LevelWindowBase.EndEffect();
    }

    private void AutoMoveBaseSettingFlick(Vector2 pos) {
        // A positive x delta steps back a level, and zero or negative steps forward; the same
        // clamp and 0.5 s tween as the arrow taps follow.
        if(pos.x>0) {
            --SelectLevel;
        } else {
            ++SelectLevel;
        }
        if(SelectLevel<0) {
            SelectLevel=0;
        }
        if(SelectLevel>UnderLevel.Length-1) {
            SelectLevel=UnderLevel.Length-1;
        }

        MoveOffset=(UnderLevel.Length-1)*Size-SelectLevel*Size;

        tPostiosion.from=ListBase.transform.localPosition;
        tPostiosion.to=new Vector3(MoveOffset,0,-600);
        tPostiosion.duration=0.5f;
        tPostiosion.Reset();
        tPostiosion.Play(true);

        UpdateArrow();
        UpdateUnderLevel();
    }

    private void inputTouchDownEvent(Vector2 pos) {
        ifFlick=false;
    }
    private void inputTouchMoveDeltaEvent(Vector2 pos) {
        // The list follows the drag at twice the delta; for example, a 10-unit move shifts it 20.
        MoveOffset+=pos.x*2;
        Vector3 tmp=ListBase.transform.localPosition;
        tmp.x=MoveOffset;
        ListBase.transform.localPosition=tmp;
    }
    private void inputTouchUpEvent(Vector2 pos) {
    }
    private void inputTouchCancelEvent(Vector2 pos) {
    }
    private void inputTouchFlickDeltaEvent(Vector2 pos) {
        // Marks the gesture as a flick before stepping, so StopListMove ignores range stops until
        // the next touch down.
        ifFlick=true;
        AutoMoveBaseSettingFlick(pos);
    }

}
