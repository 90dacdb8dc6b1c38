/*
 * Drives a Unity UI panel that lists up to fifteen ranks of the selected stage in three tiers:
 * ranks 0–4 are normal, 5–9 technical and 10–14 ultimate. Awake creates one pooled item icon per
 * rank and then hides the whole list. EnabledRankList and DisabledRankList show and hide it, and
 * UpdateRankList rebuilds everything else: the level bases, titles, drag state, clear bonus icons,
 * score sprite, tier layout, event buff icons, drop percentages and target markers.
 * SetRankListPosition must run before InitOffsetPos, because InitOffsetPos picks its offset from
 * the AllListStartPos total that the layout step computes. Event buff icons come from a pool, are
 * tracked in IconObjectList and go back through RecycleEventBuffIcon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ ExecuteInEditMode ]
public class GoeRankListController : MonoBehaviour
{
    public GoeStageSelectManager sManager;              // Script
    /// <summary>
    /// Loops index this up to MaxRank, so it needs at least fifteen entries; entry i is the base
    /// for rank i.
    /// </summary>
    public GoeLevelBase[] LevelBase;                    // LevelBase
    public UIPanel Panel;                               // RankListPanel
    public UIDragPanelContents[] DragObject;            // DragObject
    public UILabel PCBButtonLabel;                      // Label
    /// <summary>
    /// Indexed by rank, 0 to 14; a mark is shown only for a rank whose LevelBase reports
    /// MissionClear.
    /// </summary>
    public UISprite[] Clear;                            // Clear
    public UIPanel OffsetPanel;                         // OffsetPanel
    public UISprite ScoreS;                             // ScoreS
    public UIDraggablePanel DraggablePanel;             // DraggablePanel
    /// <summary>
    /// Parallel to ItemCountRoot; entry i holds the drop percentage text for tier i.
    /// </summary>
    public UILabel[] ItemCountLabel;
    public GameObject Root;						        // 土台
    public GameObject Offset;						    // オフセット
    public BoxCollider DragArea;				        // ドラッグエリア
    public BoxCollider PCBButtonCollider;               // PCBButtonCollider
    /// <summary>
    /// Enabled and disabled together by EnabledRankList, DisabledRankList and UpdateButtonCollider.
    /// </summary>
    public BoxCollider[] HitBolck;				        // 当たり判定
    public GameObject[] IconRoot;                       // アイコンの親
    public GameObject[] TitleObj;                       // タイトル
    public GameObject[] BattlTypeRoot;                  // 難易度毎の親
    public GameObject[] RankListRoot;                   // ランキングリスト毎の親
    /// <summary>
    /// Indexed by tier; CreateEventBuffIconFunction parents that tier's buff icons here.
    /// </summary>
    public GameObject[] EventBuffIconRoot;              // イベント補正のアイコンの描画先
    public GameObject[] RankBGNoLine;           // Line
    public GameObject[] RankBGLineOn;           // LineOn
    public GameObject[] RankBGStar1;            // Star1
    public GameObject[] RankBGStar2;            // Star2
    public GameObject[] ItemCountRoot;

    /// <summary>
    /// Indexed by tier, 0 to 2; UpdateTargetItemIcon shows an entry when that tier's drop list
    /// contains the target item from the option settings.
    /// </summary>
    public GameObject[] TargetIcon;

    /// <summary>
    /// Display toggle that takes only 0 or 1; TapPCBButton flips it, and UpdateRankList leaves it
    /// at 1.
    /// </summary>
    private int paramtype;                              // パラメータ
    /// <summary>
    /// Parallel to ItemIcon: the same index refers to the same rank's icon object and its script.
    /// </summary>
    private IList<GoeItemIcon> ItemIconScript = new List<GoeItemIcon>();
    private int NormalStart = 0;                        // ノーマルが始まる
    private IList<GameObject> ItemIcon = new List<GameObject>();

    private Vector4 HeightClipRange;                    // クリップ範囲

    /// <summary>
    /// Tier boundaries as rank indexes: technical covers 5 to 9, ultimate covers 10 to 14, and 15
    /// is the count when every tier is open.
    /// </summary>
    private int TecnicalStart = 5;                         // テクニカルの始まり
    private int UltimateStart = 10;                        // アルティメットの始まり
    private int UltimateEnd   = 15;                        // アルティメットの終わり

    /// <summary>
    /// Number of rank rows, and the number of item icons that Awake creates.
    /// </summary>
    private int MaxRank = 15;                          // 最大ランク

    private Vector4[] PanelClip = new Vector4[2]                   // 画面上に出てき箇所　表示点は左上が0、0。
    {
        new Vector4(0, 0, 614, 520),
        new Vector4(0, 0, 700, 820)
    };
    private Vector2[] RangePos = new Vector2[2]                     // ドラッグ部の位置
    {
        new Vector2(380, -220),
        new Vector2(130, -350)
    };
    private Vector2[] RangeSize = new Vector2[2]                    // ドラッグ部の大きさ　/二倍して使う
    {
        new Vector2(1200, 520),
        new Vector2(700, 820)
    };

    /// <summary>
    /// Recomputed by SetRankListPosition on every UpdateRankList. AllListStartPos is the sum of the
    /// three tier intervals and selects the offset panel position and clip range.
    /// </summary>
    private int TecnicalListStartPos;                               // テクニカルリストの開始位置。
    private int ExtraListStartPos;                                         // EXTRAのリストの開始位置。
    private int AllListStartPos;                                        // 全てのリストの開始位置。

    private int StartLeftPos;                                   // 初期位置。
    /// <summary>
    /// Set by CheckCreatePosInfo for the icon list it is given, and read only there.
    /// </summary>
    private bool isodd;                                         // 奇数か偶数か。

    private Vector3 DragScale = new Vector3(0f, 1f, 0f);       // スケール：＠初期位置を変更

    private Vector3 UltimatePosition = new Vector3(0f, 240, 0f);    // TechnicalesUltimatePositionの高さ

    private Vector4 UltimateClipRange = new Vector4(0,-260, 1000, 490); // 四番目の数字で下辺の位置を調整
    private Vector4 NormalClipRange   = new Vector4(0,-20,1000, 490);

	/// <summary>
	/// Offset position used in portrait mode and on every InitOffsetPos reset; HeightOffsetPos is
	/// used in other modes.
	/// </summary>
	private Vector3 DefaultOffsetPos = new Vector3(0,30,0);
	private Vector3 HeightOffsetPos = new Vector3(0,100,0);

    /// <summary>
    /// Applied to a tier's RankListRoot when that tier has event buff entries, which moves its rows
    /// 70 units down to make room for the icons.
    /// </summary>
    private Vector3 EventBuffIconSetPos = new Vector3(0, -70, 0);   // イベント補正アイコンの描画位置
	
	// イベントのOffsetPanelのポジション
	// Extra//! @param なのでExtraを付けました。
	private Vector3 AllEventOffsetPanelPosExtra = new Vector3(0,556,0);
	/// <summary>
	/// These position tables and the clip range tables below are indexed by AllListStartPos: −1170
	/// means all three tiers have event entries, −1100 two, −1030 one and −960 none.
	/// </summary>
	private Vector3 TwoEventOffsetPanelPosExtra = new Vector3(0,493,0);
	private Vector3 OneEventOffsetPanelPosExtra = new Vector3(0,431,0);
	private Vector3 NotEventOffsetPanelPosExtra = new Vector3(0,367,0);
	
	// テクニカルからのイベントのOffsetPanelのポジション
	private Vector3 AllEventOffsetPanelPosTecnical = new Vector3(0,470,0);
	private Vector3 TwoEventOffsetPanelPosTecnical = new Vector3(0,205,0);
	private Vector3 OneEventOffsetPanelPosTecnical = new Vector3(0,142,0);
	private Vector3 NotEventOffsetPanelPosTecnical = new Vector3(0,78,0);
	
	// イベントのOffsetPanelのクリップ範囲
	// Extra //! @param なのでExtraを付けました。
	private Vector4 AllEventOffsetPanelClipRangeExtra = new Vector4(0,-576, 1000, 490);
	private Vector4 TwoEventOffsetPanelClipRangeExtra = new Vector4(0,-513, 1000, 490);
	private Vector4 OneEventOffsetPanelClipRangeExtra = new Vector4(0,-450, 1000, 490);
	private Vector4 NotEventOffsetPanelClipRangeExtra = new Vector4(0,-387, 1000, 490);
	
	// テクニカルからのイベントのOffsetPanelのクリップ範囲
	private Vector4 AllEventOffsetPanelClipRangeTecnical = new Vector4(0,-490, 1000, 490);
	private Vector4 TwoEventOffsetPanelClipRangeTecnical = new Vector4(0,-225, 1000, 490);
	private Vector4 OneEventOffsetPanelClipRangeTecnical = new Vector4(0,-162, 1000, 490);
	private Vector4 NotEventOffsetPanelClipRangeTecnical = new Vector4(0,-98, 1000, 490);

	// Yのランキングリスト間のインターバル
	// 常設
	private int NonEventYInterval = 320;
	// 常設以外
	private int SetEventYInterval = 390;

    /// <summary>
    /// Horizontal spacing between event buff icons, used by CheckCreatePosInfo and CreatePosition.
    /// </summary>
    private int xInterval = 120;                                // x軸のランキングリスト間のインターバル

    /// <summary>
    /// Every pooled buff icon created here is added to both lists so that RecycleEventBuffIcon can
    /// return it.
    /// </summary>
    private List<GameObject> IconObjectList = new List<GameObject>();
    private List<GoeWorldMapEventBuffIcon> IconScriptList = new List<GoeWorldMapEventBuffIcon>();

    /// <summary>
    /// −1 means no press is pending; PressDragArea sets it and ClickDragArea clears it.
    /// </summary>
    private float TapStartTime = -1;
    public float JudgeTapSecond = 0.5f;
    /// <summary>
    /// Indexed by the integer value of the rank from GetUltimateScoreRank. RankNone is filtered out
    /// before this lookup.
    /// </summary>
    private string[] RankSpriteName = new string[] {
        "ic_rankS_small",
        "ic_rankA_small",
        "ic_rankB_small",
        "ic_rankC_small",
    };

	// ステージのタイプ
	private enum STAGE_TYPE : int{
		/// <summary>
		/// Values match the TitleObj and ItemCountRoot indexes passed to UpdateTitleState.
		/// </summary>
		NORMAL = 0,
		TECNICAL,       // tecnical
		ULTIMATE,       // Ultimate
		MAX,            
	}
	
    void Awake()
    {
        // The class runs in edit mode, so the pooled icons and the hiding are limited to play
        // mode.
        if (Application.isPlaying)
        {
            ItemIcon.Clear();
            ItemIconScript.Clear();

            for (int i = 0; i < MaxRank; i++)
            {
                // Requires IconRoot to have MaxRank entries; each rank's icon is parented under
                // its own root and reset to a local origin at unit scale.
                var itemIconObj = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, IconRoot[i].transform);
                itemIconObj.transform.localPosition = Vector3.zero;
                itemIconObj.transform.localScale    = Vector3.one;
                ItemIcon.Add(itemIconObj);
                var itemIconScr = itemIconObj.GetComponent<GoeItemIcon>();
                itemIconScr.StartInit = false;
                ItemIconScript.Add(itemIconScr);
            }

            HeightClipRange = new Vector4(0, 0, 1000, GoeSceneManager.Instance.uiRoot.manualHeight); // 四番目の数字で下辺の位置を調整
            // 4th parameter is the position of the lower side adjustment
            InitOffsetPos();

            // Every play session starts with the list hidden and moved off screen until
            // EnabledRankList is called.
            DisabledRankList();
        }
    }

    /// <summary>
    /// Coroutine started by EnabledRankList that waits for the end of the frame before returning
    /// the panel from x = −5000, where DisabledRankList parked it, to the origin.
    /// </summary>
    private IEnumerator WaitInitRankList()
    {
        yield return new WaitForEndOfFrame();
        Panel.transform.localPosition = new Vector3(0, 0, -1000);
    }

    /**
     * ランキングリストを有効化
     */
    public void EnabledRankList()
    {
        // Reactivates the object and its colliders and panels, and resets OffsetPanel to the
        // origin. Offset then depends on the screen type: 30 units up in portrait and 100 units
        // otherwise.
        gameObject.SetActive(true);
        PCBButtonCollider.enabled = true;
        DragArea.enabled    = true;
        Panel.enabled       = true;
        OffsetPanel.enabled = true;
        OffsetPanel.transform.localPosition = Vector3.zero;
		if(sManager.GUIType == (int)GoeStageSelectManager.SelectScreen.PORTRAIT){
			Offset.transform.localPosition = DefaultOffsetPos;
		} else {
            Offset.transform.localPosition = HeightOffsetPos;
        }

        for (int i = 0; i < HitBolck.Length; i++)
        {
            HitBolck[i].enabled = true;
        }

        // StartCoroutine needs the object to be active, which the first line of this method
        // ensures.
        StartCoroutine(WaitInitRankList());
    }

    /**
     * ランキングリストを無効化
     */
    public void DisabledRankList()
    {
        // Recycles the buff icons first, while the object is still active, then resets paramtype
        // and turns off every collider, panel, base, title and item icon.
        RecycleEventBuffIcon();
        
        paramtype = 0;
        PCBButtonCollider.enabled = false;
        DragArea.enabled    = false;
        Panel.enabled       = false;
        // Moving the panel far to the left keeps it out of view until WaitInitRankList brings it
        // back.
        Panel.transform.localPosition = new Vector3(-5000, 0, -1000);
        OffsetPanel.enabled = false;
        ScoreS.enabled      = false;

        // レベルベースを削除
        for (int i = 0; i < LevelBase.Length; i++)
        {
            LevelBase[i].EraseBase();
        }

        for (int i = 0; i < HitBolck.Length; i++)
        {
            HitBolck[i].enabled = false;
        }

        for (int i = 0; i < TitleObj.Length; i++)
        {
            TitleObj[i].SetActive(false);
        }

        for (int i = 0; i < ItemIcon.Count; i++)
        {
            if( ItemIcon[i] != null ) {
                ItemIcon[i].SetActive(false);
            }
        }
        
        // Disables any SpringPanel still moving the offset panel so that it does not keep
        // animating while hidden.
        var spring = OffsetPanel.GetComponent<SpringPanel>();
        if( spring != null ) {
            spring.enabled = false;
        }
        // Deactivating the game object is the last step, after all children have been reset.
        gameObject.SetActive(false);
    }

    /**
     * オフセットパネルの座標の初期化
     */
    private void InitOffsetPos()
    {
        // Resets the offset panel to the default position and the normal clip range. Players who
        // have not finished the tutorial keep those defaults.
        DraggablePanel.DisableSpring();
        
        Offset.transform.localPosition      = DefaultOffsetPos;
        OffsetPanel.transform.localPosition = Vector3.zero;
        OffsetPanel.clipRange               = NormalClipRange;                  // 全体の長さ。

        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0)
        {
            return;
        }

        // Rank 11 being open selects the Extra tables and rank 6 the Technical tables; if neither
        // is open, the defaults stay.
        if (sManager.sBattle.CheckOpenRank11(sManager.SelectStageID))
        {
			OffsetPanel.transform.localPosition = GetOffsetPanelPosition(true);
            OffsetPanel.clipRange               = GetOffsetPanelClipRange(true);
        }
        else if (sManager.sBattle.CheckOpenRank6(sManager.SelectStageID))
        {
			OffsetPanel.transform.localPosition = GetOffsetPanelPosition(false);
            OffsetPanel.clipRange               = GetOffsetPanelClipRange(false);
        }
    }
    
	/// <summary>
	/// Maps AllListStartPos to one of four positions; the _extra flag chooses between the Extra and
	/// Technical tables.
	/// </summary>
	private Vector3 GetOffsetPanelPosition(bool _extra){

		if (_extra){
			// Example: with event entries on two tiers, the sum is 390 + 390 + 320 = 1100, so
			// AllListStartPos is −1100 and the Two… position is returned.
			if(AllListStartPos == -1170){
				return AllEventOffsetPanelPosExtra;
			} else	if(AllListStartPos == -1100){
				return TwoEventOffsetPanelPosExtra;
			} else	if(AllListStartPos == -1030){
				return OneEventOffsetPanelPosExtra;
			} else	if(AllListStartPos == -960){
				return NotEventOffsetPanelPosExtra;
			}
		} else {
			if(AllListStartPos == -1170){
				return AllEventOffsetPanelPosTecnical;
			} else	if(AllListStartPos == -1100){
				return TwoEventOffsetPanelPosTecnical;
			} else	if(AllListStartPos == -1030){
				return OneEventOffsetPanelPosTecnical;
			} else	if(AllListStartPos == -960){
				return NotEventOffsetPanelPosTecnical;
			}
		}
        // Any other total, such as the 0 that remains in Awake before any layout has run, falls
        // through to the origin.
        return Vector3.zero;
	}

	/// <summary>
	/// Same four-way lookup as GetOffsetPanelPosition, but it returns the clip range that matches
	/// each position.
	/// </summary>
	private Vector4 GetOffsetPanelClipRange(bool _extra){
		if (_extra){
			if(AllListStartPos == -1170){
				return AllEventOffsetPanelClipRangeExtra;
			} else	if(AllListStartPos == -1100){
				return TwoEventOffsetPanelClipRangeExtra;
			} else	if(AllListStartPos == -1030){
				return OneEventOffsetPanelClipRangeExtra;
			} else	if(AllListStartPos == -960){
				return NotEventOffsetPanelClipRangeExtra;
			}
		} else {
			if(AllListStartPos == -1170){
				return AllEventOffsetPanelClipRangeTecnical;
			} else	if(AllListStartPos == -1100){
				return TwoEventOffsetPanelClipRangeTecnical;
			} else	if(AllListStartPos == -1030){
				return OneEventOffsetPanelClipRangeTecnical;
			} else	if(AllListStartPos == -960){
				return NotEventOffsetPanelClipRangeTecnical;
			}
		}
        return Vector4.zero;
	}
	
    //*****************************************************************************************
    //!@brief	ドラッグエリアをクリックした時の処理。
    //*****************************************************************************************
    void ClickDragArea()
    {
        // A release only counts if a press was recorded first; a lone release is ignored.
        if (TapStartTime < 0)
            return;
        // Uses real time since startup, which Time.timeScale does not affect. A release within
        // JudgeTapSecond, 0.5 s by default, is treated as a tap that plays a sound and goes back a
        // screen.
        if ((Time.realtimeSinceStartup - TapStartTime) <= JudgeTapSecond) {
            GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1, 1);
            sManager.sMenuController.TapBackButton();
        }
        // Clears the pending press so that the next release needs a new press.
        TapStartTime = -1;
    }
    void PressDragArea()
    {
        // Records when the drag area was pressed, for ClickDragArea to measure.
        TapStartTime = Time.realtimeSinceStartup;
    }
    //*****************************************************************************************
    //!@brief	ウィンドウ情報を設定するメソッド。
    //!@param	selectedStageId	選択中のステージ番号。
    //*****************************************************************************************
    public void UpdateRankList( bool isOpenSixRank, bool isOpenElevenRank, bool OpenTecnical, bool OpenUltimate, int selectedStageId )
    {
        // Players who have not finished the tutorial cannot drag the list; the rest of this method
        // rebuilds the list for selectedStageId.
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0)
        {
            DraggablePanel.enabled = false;
        }

        // レベルベースを削除
        for (int i = 0; i < LevelBase.Length; i++)
        {
            // Every base is cleared and hidden; only the first sp bases are reactivated below.
            LevelBase[i].EraseBase();
            LevelBase[i].gameObject.SetActive(false);
        }

        // Technical and ultimate titles start hidden, and each tier is reopened only if it is
        // unlocked and the stage's rank limit does not fall at or below its first rank.
        UpdateTitleState((int)STAGE_TYPE.TECNICAL, false);
        UpdateTitleState((int)STAGE_TYPE.ULTIMATE, false);

        // ノーマルは最初から開く
        UpdateTitleState((int)STAGE_TYPE.NORMAL, true);

        // テクニカルが開いていて規定より低いランクが設定されていない場合、開く
        if( OpenTecnical && !GoeStageAdjuster.Instance.isRankLimited( selectedStageId, TecnicalStart ) ) {
            UpdateTitleState((int)STAGE_TYPE.TECNICAL, true);
        }
        // ↑と同じです
        if( OpenUltimate && !GoeStageAdjuster.Instance.isRankLimited( selectedStageId, UltimateStart ) ) {
            UpdateTitleState((int)STAGE_TYPE.ULTIMATE, true);
        }

        // sp is the number of ranks to draw: 5 by default, 10 with technical open and 15 with
        // ultimate open, even if technical is closed.
        int sp=TecnicalStart;
        if( OpenTecnical ) {
            sp= UltimateStart;
        }
        if( OpenUltimate ) {
            sp = UltimateEnd;
        }

        // ここで使うランクは実際に描画するランクです
        // ランクの上限が設定されている場合は、そのランクで打ち止めになります
        if( GoeStageAdjuster.Instance.isRankLimited( selectedStageId, sp  ) ) {
            // A stage rank limit overrides the tier count; for example, a limit of 8 draws ranks 0
            // to 7 only.
            sp = GoeStageAdjuster.Instance.getLimitRank( selectedStageId );
        }

        // レベルベースを作成。
        for (int i = 0; i < sp; i++)
        {
            // Reactivates each base in range and passes it the stage, its index and the four
            // unlock flags.
            LevelBase[i].gameObject.SetActive(true);
            LevelBase[i].UpdateBase(sManager.SelectStageID, i, isOpenSixRank, OpenTecnical, isOpenElevenRank, OpenUltimate);
        }

        // 大きさを変更。
        ChangeScale();

        // 中途半端に開いているか
        if( sp > TecnicalStart ) {
            // ドラッグできるようにする
            UpdateDragObject(true);
        }else{
            // ドラッグできないようにする
            UpdateDragObject(false);
        }
        
        // パーフェクトクリアボーナス。
        UpdatePerfectClearBonus( isOpenSixRank, OpenTecnical, isOpenElevenRank, OpenUltimate);

        // ランキングリストにあるランキングを再設定。
        PCBButtonLabel.text = GoeDataTableManager.Instance.GetText(2002164);
        // Resets every row: number and rank labels are re-enabled only on bases whose collider is
        // enabled, and clear marks and icon parts are hidden.
        for (int i = 0; i < MaxRank; i++)
        {
            if (LevelBase[i].bCollider.enabled)
            {
                LevelBase[i].Number.enabled = true;
                LevelBase[i].Rank.enabled   = true;
            }

            Clear[i].enabled     = false;

            ItemIconScript[i].iconSprite.enabled   = false;
            ItemIconScript[i].levelLabel.enabled   = false;
        }

        // ランキングリストのタイムでクリアしているか、アイコンのリストで表示をするかの判定変数を初期化。
        paramtype = 0;
        // paramtype has just been reset to 0, so this call flips it to 1 and shows the reward
        // icons, clear marks and matching button label.
        TapPCBButton();

        StageStatusClass.StageStatusStr Status = GoeUserStatusManager.Instance.GetStageClearData(sManager.SelectStageID);

        // The stored high score is converted to a rank; with no rank the score sprite stays
        // hidden.
        var highRank = GoeGenericFunction.Instance.GetUltimateScoreRank( sManager.SelectStageID, Status.HighScore);
        if( highRank == NorvaLix.UltimateScoreRank.RankNone ) {
            ScoreS.enabled    = false;
        }else{
            ScoreS.enabled    = true;
            // Picks the small sprite for S, A, B or C by the rank's enum value.
            ScoreS.spriteName = RankSpriteName[(int)highRank];
        }

        // Must come before InitOffsetPos, because the offset lookup reads the AllListStartPos
        // total computed here.
        SetRankListPosition( OpenTecnical, OpenUltimate );

        // オフセットパネルの座標の初期化
        InitOffsetPos();

        // イベント中はイベント補正アイコンの表示
        CreateEventBuffIcon();

        // ドロップアイテム情報の更新
        UpdateDropItemPercent( isOpenSixRank, isOpenElevenRank );

        // ターゲットアイテムの情報更新
        UpdateTargetItemIcon();
        
        // 位置調整
        GoeStageAdjuster.Instance.adjustPositionLevelBases( ref LevelBase );
    }

    /// <summary>
    /// For each tier, shows the percentage of distinct drop items in that tier's table row that the
    /// user already has inventory info for.
    /// </summary>
    private void UpdateDropItemPercent( bool isOpenSixRank, bool isOpenElevenRank )
    {
        for( int i=0; i<3; i++ )
        {
            // Each root starts hidden and is shown again only when a percentage is computed, which
            // overrides the state UpdateTitleState gave it.
            ItemCountRoot[i].SetActive(false);

            // Row id is the stage id times 100 plus the tier number from 1 to 3; for example,
            // stage 12, tier index 1 gives row 1202.
            int dataID = sManager.SelectStageID * 100 + (i + 1);

            // Tiers 1 and 2 are skipped while rank 6 or rank 11 respectively is closed, so their
            // counts stay hidden.
            if( i == 1 && !isOpenSixRank )
            {
                continue;
            }
            if( i == 2 && !isOpenElevenRank )
            {
                continue;
            }

            GoeTableData worldMapDropItemListTable = GoeDataTableManager.Instance.GetTableData("world_map_drop_item_list");
            if( worldMapDropItemListTable == null )
            {
                continue;
            }
            if( !worldMapDropItemListTable.ContainsId(dataID) )
            {
                continue;
            }

            // Only rows whose dflg column equals 1 produce a percentage.
            int dflg = worldMapDropItemListTable.GetIntFromId(dataID, "dflg");
            if( dflg != 1 )
            {
                continue;
            }

            List<int> itemList = new List<int>();
            // Reads item_id_1 onward up to DropItemListMaxNum, stops at the first 0 and drops
            // duplicate ids.
            for( int j=1; j<=GoeDynamicStatusManager.Instance.DropItemListMaxNum; j++ )
            {
                int itemID = worldMapDropItemListTable.GetIntFromId(dataID, "item_id_" + j.ToString());
                if( itemID != 0 )
                {
                    if( !itemList.Contains(itemID) )
                    {
                        itemList.Add(itemID);
                    }
                }
                else
                {
                    break;
                }
            }
            // A row with no items shows nothing rather than 0.
            if( itemList.Count <= 0 )
            {
                continue;
            }

            // Counts the distinct items for which the user status manager returns non-null
            // inventory info.
            int hitCount = 0;
            for( int j=0; j<itemList.Count; j++ )
            {

                GoeInventoryInfo item = GoeUserStatusManager.Instance.GetItemInfo(itemList[j]);
                if( item != null )
                {
                    hitCount++;
                }
            }

            int percent = 0;
            if( hitCount > 0 )
            {
                // The cast truncates: owning 2 of 3 items gives 66.66…, shown as 66.
                float nowPercent = (hitCount / (float)itemList.Count) * 100;
                percent = (int)nowPercent;
            }

            // Zero owned items still shows the root, with the text 0.
            ItemCountRoot[i].SetActive(true);
            ItemCountLabel[i].text = percent.ToString();
        }
    }
     
    /// <summary>
    /// Players who have finished the tutorial get buff icons for each tier whose row id has an
    /// entry in the event buff category map.
    /// </summary>
    private void CreateEventBuffIcon()
    {
        // チュートリアル完了状態を参照。
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0)
        {
            return;
        }
        
        // ノーマル、テクニカル、EXTRAを作成。
        for (int i=0; i<3; i++)
        {
            // Uses the same row id scheme as the drop table: stage id times 100 plus the tier
            // number.
            int dataId = sManager.SelectStageID * 100 + (i + 1);
            
            if( GoeDynamicStatusManager.Instance.WorldMapEventBuffSmallCategoryList.ContainsKey(dataId) )
            {
                List<int> smallCategory = GoeDynamicStatusManager.Instance.WorldMapEventBuffSmallCategoryList[dataId];
                if (smallCategory == null || smallCategory.Count <= 0)
                    continue;
                // Sorts the stored list in place, so the icons appear in ascending category order
                // and the shared list stays sorted.
                smallCategory.Sort();
                CheckCreatePosInfo(smallCategory);
                CreateEventBuffIconFunction(smallCategory, i);
            }
        }
    }

    /// <summary>
    /// Takes one pooled icon per category and places it in a row under the tier's root.
    /// </summary>
    private void CreateEventBuffIconFunction(List<int> list, int index)
    {
        for( int i=0; i<list.Count; i++ )
        {
            GameObject obj = GoeWorldMapEventBuffIconPoolManager.Instance.CreateWorldMapEventBuffIcon();
            // Positions use the list index, so an icon that fails to be created leaves an empty
            // slot in the row.
            if( obj == null ) {
                continue;
            }
            var script = obj.GetComponent<GoeWorldMapEventBuffIcon>();
            if( script == null ) {
                // An object without the icon script goes straight back to the pool and is not
                // tracked.
                GoeWorldMapEventBuffIconPoolManager.Instance.RecycleWorldMapEventBuffIcon( obj );
                continue;
            }
            obj.transform.parent             = EventBuffIconRoot[ index ].transform;
            // CheckCreatePosInfo must already have set StartLeftPos for this list.
            obj.transform.localPosition      = CreatePosition( i );
            obj.transform.localScale         = Vector3.one;
            script.SetupIcon( list[i], false, null );
            // The icon is display-only here, because its collider is turned off after setup.
            script.bCollider.enabled = false;
            IconObjectList.Add(obj);
            IconScriptList.Add(script);
        }
    }

    /// <summary>
    /// Sets StartLeftPos so that a row of list.Count icons spaced xInterval apart is centred on x =
    /// 0.
    /// </summary>
    private void CheckCreatePosInfo(List<int> list)
    {
		isodd = false;

		if (list.Count % 2 == 1)
		{
			isodd = true;
		}

		// Odd case: a count of 3 gives wkStart −1, so StartLeftPos is −120 and the icons sit at
		// −120, 0 and 120.
		int wkStart = (list.Count/ 2) * -1;
		if (isodd == false)
		{
			wkStart += 1;
		}

		// Even case: a count of 4 gives wkStart −2 + 1 = −1, then −120 − 60 = −180, so the icons
		// sit at −180, −60, 60 and 180.
		StartLeftPos = wkStart * xInterval;
		if (isodd == false)
		{
			StartLeftPos -= (xInterval/ 2);
		}
    }

    private Vector3 CreatePosition(int index)
    {
        Vector3 retPos = Vector3.zero;
        // The x offset grows by xInterval per index from StartLeftPos; y and z stay 0.
        retPos.x = StartLeftPos + (index * xInterval);
        return retPos;
    }
    

    /**
     * ランキングリストの描画位置を変える
     */
    private void SetRankListPosition( bool OpenTecnical, bool OpenUltimate )
    {
        // Lays out the three tiers vertically and sets the background variant for each. A tier
        // without an event entry, or any tier before the tutorial is finished, uses the 320
        // interval; an event tier uses 390.
        for (int i=0; i<3; i++)
        {
            int dataId = sManager.SelectStageID * 100 + (i + 1);
            
            // Players who have not finished the tutorial get the no-event layout on all three
            // tiers, which gives AllListStartPos −960.
            if (!GoeDynamicStatusManager.Instance.WorldMapEventBuffSmallCategoryList.ContainsKey(dataId) || 
                 GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0)
            {
                // 背景を補正無し仕様に変更
                if( !CheckDrawRankListBG(i, OpenTecnical, OpenUltimate) ) {
                    RankBGNoLine[i].SetActive(false);
                    RankBGLineOn[i].SetActive(false);
                    RankBGStar1[i].SetActive(false);
                    RankBGStar2[i].SetActive(false);
                }else{
                    RankBGNoLine[i].SetActive(true);
                    RankBGLineOn[i].SetActive(false);
                    RankBGStar1[i].SetActive(false);
                    RankBGStar2[i].SetActive(false);
                }

                // Rows of a no-event tier sit at their root's origin.
                RankListRoot[i].transform.localPosition = Vector3.zero;
                
                // 最初にあるリストはゼロ。
                if (i == 0)
                {
                    // The three start positions accumulate: with no event tiers they are −320,
                    // −640 and −960.
                    TecnicalListStartPos = NonEventYInterval * -1;
                }

                // 二番目にあるリストはテクニカルリストの位置から使用。
                if (i == 1)
                {
                    ExtraListStartPos = (TecnicalListStartPos - NonEventYInterval);
                }

                // 最後にあるリストはEXTRAリストの位置から使用。
                if (i == 2)
                {
                    AllListStartPos = (ExtraListStartPos - NonEventYInterval);
                }
            }
            else
            {
                // 背景を補正あり仕様に変更
                if( !CheckDrawRankListBG(i, OpenTecnical, OpenUltimate) ) {
                    RankBGNoLine[i].SetActive(false);
                    RankBGLineOn[i].SetActive(false);
                    RankBGStar1[i].SetActive(false);
                    RankBGStar2[i].SetActive(false);
                }else{
                
                    RankBGNoLine[i].SetActive(false);
                    RankBGLineOn[i].SetActive(true);
                    RankBGStar1[i].SetActive(true);
                    RankBGStar2[i].SetActive(true);
                }
                // With event entries on all three tiers, the totals are −390, −780 and −1170.
                RankListRoot[i].transform.localPosition = EventBuffIconSetPos; // アイコンの高さ分ずらす
                
                // 最初にあるリストはゼロ。
                if (i == 0)
                {
                    TecnicalListStartPos = SetEventYInterval * -1;
                    
                }
                
                // 二番目にあるリストはテクニカルリストの位置から使用。
                if (i == 1)
                {
                    ExtraListStartPos = (TecnicalListStartPos - SetEventYInterval);
                }
                
                // 最後にあるリストはEXTRAリストの位置から使用。
                if (i == 2)
                {
                    AllListStartPos = (ExtraListStartPos - SetEventYInterval);
                }
            }
        }

        // Only the technical and ultimate roots are moved; the normal tier's root keeps its
        // position.
        BattlTypeRoot[1].transform.localPosition = new Vector3(0, TecnicalListStartPos, 0);

        BattlTypeRoot[2].transform.localPosition = new Vector3(0, ExtraListStartPos, 0);
    }
    
    /// <summary>
    /// Tier 0 always gets a background. Tiers 1 and 2 get one only when technical or ultimate is
    /// open; any other index returns false.
    /// </summary>
    private bool CheckDrawRankListBG( int index, bool OpenTecnical, bool OpenUltimate )
    {
        switch(index) {
        case 0:
            // NORMAL仕様なので常に描画
            return true;
        case 1:
            // TECNIQUEが開いているかどうか
            if( OpenTecnical ) {
                return true;
            }
            break;
        case 2:
            // ULTIMATEが開いているかどうか
            if( OpenUltimate ) {
                return true;
            }
            break;
        }
        return false;
    }

    /// <summary>
    /// Returns every tracked buff icon to its pool and empties both tracking lists, so repeated
    /// calls do nothing further.
    /// </summary>
    public void RecycleEventBuffIcon()
    {
        for (int i = 0; i < IconObjectList.Count; i++)
        {
            GoeWorldMapEventBuffIconPoolManager.Instance.RecycleWorldMapEventBuffIcon(IconObjectList[i]);
        }
        IconObjectList.Clear();
        IconScriptList.Clear();
    }

    /**
     * パーフェクトクリアボーナスの描画更新
     */
    private void UpdatePerfectClearBonus( bool isOpenSixRank, bool OpenTecnical, bool isOpenElevenRank, bool OpenUltimate)
    {
        // Sets each rank's clear bonus icon from the perfectclearbonus row of the selected stage;
        // the column for rank index i is clearbonus_rank followed by i + 1.
        StageStatusClass.StageStatusStr worldMapStatus = GoeUserStatusManager.Instance.GetStageClearData(sManager.SelectStageID);
        GoeTableData worldMapTable = GoeDataTableManager.Instance.GetTableData("perfectclearbonus");

        for (int i = 0; i < MaxRank; i++)
        {
            // パーフェクトクリアボーナスを表示。
            GameObject itemIconObj       = ItemIcon[i];
            GoeItemIcon itemIconScript   = ItemIconScript[i];

            itemIconScript.bCollider.enabled = false;

            // The icon is cleared before the branches below decide whether it is initialised
            // again.
            itemIconScript.AllErase();

            // Ranks in a closed tier are hidden without loading any item. The ultimate check comes
            // first, so rank 12 with ultimate closed lands here even if technical is open.
            if (i >= 10 && !OpenUltimate)
            {
                itemIconScript.iconSprite.enabled = false;
                Clear[i].enabled = false;
            }
            else if (i >= 5 && !OpenTecnical)
            {
                itemIconScript.iconSprite.enabled = false;
                Clear[i].enabled = false;
            }
            else if (worldMapStatus.OpenRank <= i || (isOpenSixRank == false && i >= 5) || (isOpenElevenRank == false && i >= 10))
            {
                // Ranks the player has not opened yet, or that are gated by the rank 6 or rank 11
                // flags, get their item loaded, but their sprite and clear mark stay hidden.
                itemIconScript.Init( worldMapTable.GetIntFromId(sManager.SelectStageID, "clearbonus_rank" + (i+1).ToString()), false, false, 0 );
                itemIconScript.changeComit( false );
                itemIconScript.DisableZIcon();
                itemIconScript.DisableMaxSprite();

                itemIconScript.iconSprite.enabled      = false;
                Clear[i].enabled    = false;
            }
            else
            {
				itemIconScript.Init( worldMapTable.GetIntFromId(sManager.SelectStageID, "clearbonus_rank" + (i+1).ToString()), false, false, 0 );
                itemIconScript.changeComit( false );
                itemIconScript.DisableZIcon();
                itemIconScript.DisableMaxSprite();
                
                // For an opened rank, the clear mark follows the level base's MissionClear state.
                if (LevelBase[i].MissionClear)
                {
                    Clear[i].enabled = true;
                }
                else
                {
                    Clear[i].enabled = false;
                }
            }
       }
    }

    /**
     * 与えられたインデックスのコレクションを操作。
     * Title、ItemCountRoot
     */
    private void UpdateTitleState(int index, bool _state)
    {
        // Index is a STAGE_TYPE value and selects both the tier title and its item count root.
        TitleObj[index].SetActive(_state);
        ItemCountRoot[index].SetActive(_state);
    }

    private void ChangeScale()
    {
        // 画面の向きで大きさを変更。
        if (sManager.GUIType == (int)GoeStageSelectManager.SelectScreen.PORTRAIT)
        {
            // Portrait uses 0.9 scale and other screen types use 0.7; z stays 1.
            Offset.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }
        else
        {
            Offset.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }
    }

    /**
     * レベルベースを可視状態にする
     */
    public void OpenLevelBaseStart()
    {
        // Locks dragging and tapping, switches both phases to the opening state and resets the
        // offset before playing the open effect.
        DraggablePanel.enabled = false;

        // Goes through the manager's controller reference to disable drag area, hit blocks and
        // level base colliders.
        sManager.RankListController.UpdateButtonCollider(false);
        sManager.StagePhase = NorvaLix.STAGE_PHASE.OPEN_STAGE;
        sManager.PopUpPhase = NorvaLix.STAGE_PHASE.OPEN_STAGE;

        int sLevel = GoeDynamicStatusManager.Instance.SelectStageLV;
        // Resets the offset so that the opening base is drawn from the default position.
        InitOffsetPos();

        // SelectStageLV is used directly as the base index, so it must be within LevelBase.
        LevelBase[sLevel].StartOpenEffect(sManager.SelectStageID, sLevel, true);
    }

    public void FinOpenLevelBase()
    {
        // Dragging is re-enabled only for the horizontal screen aspect and stays off otherwise.
        if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL  ) {
            DraggablePanel.enabled = true;
        }else{
            DraggablePanel.enabled = false;
        }
    }

    /**
     * 全ての要素の、タップ可能な判定を指定された値と同値にする
     */
    public void UpdateButtonCollider(bool _State){
        // Applies the same enabled state to the drag area, every hit block and every level base.
        DragArea.enabled = _State;

        for (int i = 0; i < HitBolck.Length; i++)
        {
            HitBolck[i].enabled = _State;
        }

        for (int i = 0; i < LevelBase.Length; i++)
        {
            LevelBase[i].UpdateButtonCollider(_State);
        }
    }

    public void RecycleItemIcon()
    {
        // Hands each non-null icon back to the pool; the list itself keeps its references.
        for (int i = 0; i < ItemIcon.Count; i++)
        {
            if( ItemIcon[i] != null ) {
                GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon[i]);
            }
        }
    }
    
    /**
     * PCBボタンをタッチした時の処理。
     */
    public void TapPCBButton()
    {
        // Toggles between 0 and 1: 0 becomes 1 and 1 wraps back to 0.
        paramtype++;
        if (paramtype > 1)     // 0か1しか使いません
        {
            paramtype = 0;
        }
        
        for (int i = 0; i < MaxRank; i++)
        {
            // State 0 hides every reward icon and clear mark and sets the button label to text
            // 2002164.
            if (paramtype == 0)
            {
                ItemIcon[i].SetActive(false);
                ItemIconScript[i].iconSprite.enabled     = false;
                ItemIconScript[i].levelLabel.enabled     = false;

                Clear[i].enabled     = false;
                PCBButtonLabel.text = GoeDataTableManager.Instance.GetText(2002164); // ランキング報酬
            }
            else
            {
                // State 1 shows every icon; cleared ranks also get the clear mark, and uncleared
                // ranks also show the level label.
                if (LevelBase[i].MissionClear)
                {
                    Clear[i].enabled     = true;
                    ItemIcon[i].SetActive(true);
                    ItemIconScript[i].iconSprite.enabled   = true;
                }
                else
                {
                    ItemIcon[i].SetActive(true);
                    ItemIconScript[i].iconSprite.enabled   = true;
                    ItemIconScript[i].levelLabel.enabled   = true;
                }
                
                PCBButtonLabel.text = GoeDataTableManager.Instance.GetText(2002165);// クリア報酬
            }
        }
    }
    
    /**
     * 状態をノーマルに初期化。
     */
    public void InitParamType()
    {
        // Resets the toggle so that the next TapPCBButton call switches to state 1.
        paramtype = 0;
    }

    /**
    * ドラックを可能状態にしているか
    */
    private void UpdateDragObject(bool _state)
    {
        // A null array or null entries are skipped; every remaining drag component follows _state.
        if (DragObject == null)
        {
            return;
        }

        for (int i = 0; i < DragObject.Length; i++)
        {
            if (DragObject[i] == null)
            {
                continue;
            }

            // ドラッグ可能に状態にする。
            if (_state == true)
            {
                DragObject[i].enabled = true;
            }
            // ドラッグを出来ない状態にする。
            else
            {
                DragObject[i].enabled = false;
            }
        }
    }

    public void SetUIDragObject()
    {
        // Collects the drag components on this object and its children and replaces DragObject
        // with them.
        UIDragPanelContents[] contents = base.gameObject.GetComponentsInChildren<UIDragPanelContents>();
        if( contents != null ) {
            DragObject = contents;
        }
    }

    private void UpdateTargetItemIcon()
    {
        // Every marker starts hidden; null entries are skipped.
        for( int i=0; i<TargetIcon.Length; i++ ) 
        {
            if( TargetIcon[i] == null ) 
            {
                continue;
            }
            TargetIcon[i].SetActive(false);
        }

        // A target item id of 0 or less means no target, so all markers stay hidden.
        if( GoeOptionSettings.Instance.GetTargetItemId() <= 0 ) 
        {
            return;
        }

        for( int i=0; i<3; i++ ) 
        {
            int dataID = sManager.SelectStageID * 100 + (i + 1);

            GoeTableData worldMapDropItemListTable = GoeDataTableManager.Instance.GetTableData("world_map_drop_item_list");
            if( worldMapDropItemListTable == null ) 
            {
                continue;
            }
            if( !worldMapDropItemListTable.ContainsId(dataID) ) 
            {
                continue;
            }

            int dflg = worldMapDropItemListTable.GetIntFromId(dataID, "dflg");
            if( dflg != 1 ) 
            {
                continue;
            }

            // Builds the same distinct item list as UpdateDropItemPercent, but without the rank 6
            // and rank 11 gating.
            List<int> itemList = new List<int>();
            for( int j=1; j<=GoeDynamicStatusManager.Instance.DropItemListMaxNum; j++ ) 
            {
                int itemID = worldMapDropItemListTable.GetIntFromId(dataID, "item_id_" + j.ToString());
                if( itemID != 0 ) 
                {
                    if( !itemList.Contains(itemID) ) 
                    {
                        itemList.Add(itemID);
                    }
                }
                else 
                {
                    break;
                }
            }
            if( itemList.Count <= 0 ) 
            {
                continue;
            }

            // Shows tier i's marker if any item in that tier's list equals the target item id.
            for( int j=0; j<itemList.Count; j++ )
            {
                if( GoeOptionSettings.Instance.GetTargetItemId() == itemList[j] )
                {
                    TargetIcon[i].SetActive(true);
                }
            }
        }
    }
}

//****** End of file. ******
