/*
 * Builds and refreshes the stage-select map. It loads the icon base prefab, sets which regular
 * stage icons show from the user's clear data, and turns the event stage data into event icons
 * placed in sorted slots. StartStageIconBaseLoad must finish first, because every other method
 * reads sManager.StageIconBaseScript. CreateEventStageIcon stores each event entry in instance
 * fields (ID, type, grouptype, week), and the Check, Set and Load helpers read those fields rather
 * than taking parameters, so they only make sense inside that loop for the current entry. Results
 * are shared through sManager and the GoeDynamicStatusManager singleton, which hold the stage ID
 * lists, icon tables and the per-stage buff and drop item lists. startOpenStage and
 * OpenEventStageRankList each remove the head of sManager's task list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-entry state lives in fields because ID can be rewritten partway through an entry (group
/// island ID, MVP top ID), and later steps use the rewritten value. SortIDList holds each distinct
/// event_sort once, and EventIDList maps each sort value to the ArrayList of stage IDs that share
/// it. The Week, Limit, PreView and MVP lists gather buff categories and drop item IDs until the
/// end of CreateEventStageIcon stores them under the matching top stage ID.
/// </summary>
public class GoeStageIconBaseController : MonoBehaviour {

    /// <summary>
    /// ステージセレクト管理
    /// </summary>
	public GoeStageSelectManager sManager;

    /// <summary>
    /// 曜日
    /// </summary>
    private int week;

    /// <summary>
    /// ソート検索
    /// </summary>
    private int EventSort;

    /// <summary>
    /// IDステージ
    /// </summary>
    private int ID;

    /// <summary>
    /// IDステージタイプ
    /// </summary>
    private int type;

    /// <summary>
    /// IDグループ
    /// </summary>
    private int grouptype;

    /// <summary>
    /// モデル作成
    /// </summary>
    private bool CreateModel;

    /// <summary>
    /// グループ実装時の見る用
    /// </summary>
    private bool isGruopStage;
	
    /// <summary>
    /// アイコンエイリアス
    /// </summary>
    private GameObject EventIcon;
	
    /// <summary>
    /// イベントモデル
    /// </summary>
    private GameObject EventModel;
	
    /// <summary>
    /// ステージアイコン
    /// </summary>
    private GoeStageIcon Icon;

    /// <summary>
    /// ソートIDリスト
    /// </summary>
    private ArrayList SortID = new ArrayList();

    /// <summary>
    /// ソートIDリストリスト
    /// </summary>
    private ArrayList SortIDList = new ArrayList();

    /// <summary>
    ///イベントIDリストハス
    /// </summary>
    private Hashtable EventIDList = new Hashtable();

    /// <summary>
    /// アセットバンドル名
    /// </summary>
    private string assetPath = string.Empty;

    /// <summary>
    /// 週のイベントバフソートリスト
    /// </summary>
    private List<int> WeekEventList = new List<int>();

    /// <summary>
    /// リミットイベントバフソートリスト
    /// </summary>
    private List<int> LimitEventList = new List<int>();

    /// <summary>
    /// 先行配信イベントバフソートリスト
    /// </summary>
    private List<int> PreViewEventList = new List<int>();

    /// <summary>
    /// MVPボスイベントバフソートリスト
    /// </summary>
    private List<int> MVPEventList = new List<int>();

    /// <summary>
    /// 週のドロップアイテムリスト
    /// </summary>
    private List<int> WeekDropItemList = new List<int>();

    /// <summary>
    /// リミットドロップアイテムリスト
    /// </summary>
    private List<int> LimitDropItemList = new List<int>();

    /// <summary>
    /// 先行配信ドロップアイテムリスト
    /// </summary>
    private List<int> PreViewDropItemList = new List<int>();

    /// <summary>
    /// MVPボスドロップアイテムリスト
    /// </summary>
    private List<int> MVPDropItemList = new List<int>();

    /// <summary>
    /// イベントバフステージIDリスト
    /// </summary>
    private List<int> EventStageIDList = new List<int>();
			
    /// <summary>
    /// ステージアイコン生成
    /// </summary>
    public IEnumerator StartStageIconBaseLoad() {
        // This local shadows the assetPath field, so loading the base prefab leaves the field
        // unchanged.
        string assetPath = "P_StageIconBase";
        // The load coroutine is awaited before the prefab is fetched on the next line.
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, assetPath, false));
        GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, assetPath) as GameObject;
        // The instance is stored on sManager, and InitStageIcon, InitData and the event icon
        // loaders all reach it through sManager.StageIconBaseScript.
        sManager.StageIconBase = Instantiate(prefab);
        // Parenting under StageScale before resetting scale and position puts the base at the
        // origin of the scaled stage root with unit local scale.
        sManager.StageIconBase.transform.parent = sManager.StageScale.transform;
        sManager.StageIconBase.transform.localScale = Vector3.one;
        sManager.StageIconBase.transform.localPosition = Vector3.zero;

        // Stage model sizes are updated only after the base is attached under StageScale.
        sManager.sModel.UpdateStageModelSize();

        // The script is fetched and Init is called before SetAtlasFont and SetAreaIconController,
        // which are called on that same script.
        sManager.StageIconBaseScript = sManager.StageIconBase.GetComponent<GoeStageIconBase>();
        sManager.StageIconBaseScript.Init();

        sManager.StageIconBaseScript.SetAtlasFont(sManager);
        sManager.StageIconBaseScript.SetAreaIconController();
    }
		
    /// <summary>
    /// ステージアイコン初期化
    /// </summary>
    public void InitStageIcon() {
        //エリア画像のみ先に配置させたいため作る
        for (int i = 0; i < sManager.StageIconBaseScript.AreaTrans.Length; i++) {
            // Areas are indexed from zero while MaxAreaNum is a count. With MaxAreaNum 3, indices
            // 0 to 2 are kept and index 3 onward are disabled.
            if (i + 1 <= GoeDynamicStatusManager.Instance.MaxAreaNum) {
                continue;
            }
            sManager.StageIconBaseScript.AreaIconController[i].DisableObject();
        }
		
        //ステージクリア情報
        Hashtable ClearData = GoeUserStatusManager.Instance.GetAllStageClearData();
        // Each clear record is matched to an icon through StageIconTable, using the stage ID as a
        // string key.
        foreach (StageStatusClass.StageStatusStr sta in ClearData.Values) {
            //ステージアイコンの取得
            GoeStageIcon sIcon = ((GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[sta.StageID.ToString()]);

            //入っていなかったら次のステージを見る(多分先がまだ入っていない、初期化されていないから)
            if (sIcon == null) {
                // A record with no icon in the table is skipped before Init, so nothing is changed
                // for it.
                continue;
            }

            //ステージアイコン初期化
            sIcon.Init(sManager);
			
            //カレントステージIDの情報(ステータスは開放中である)なら作るそうじゃなければ消して開放しているか
            if (sta.StageID == GoeDynamicStatusManager.Instance.OpenStageID) {
                // The stage currently being opened is hidden here even when it is open.
                // startOpenStage is where StartOpenEffect is played for OpenStageID.
                sIcon.EraseIcon();
            } else if (!sta.Open) {
                sIcon.EraseIcon();
            } else if (sta.Open) {
                // Integer division gives the area: stage 305 / 100 is 3, so with MaxAreaNum 2 this
                // open stage is still hidden.
                if (sta.StageID / 100 > GoeDynamicStatusManager.Instance.MaxAreaNum){
    					sIcon.EraseIcon();
                } else {
                    sIcon.UpdateIcon();
                }
            }
        }

        // The icon keyed "999" is marked open whatever the clear data says; the loop above never
        // sets OpenStage.
        GoeStageIcon sIcon999 = ((GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[999.ToString()]);
        sIcon999.OpenStage = true;
        

        // The area GUI and area colours are refreshed only after every icon's visibility has been
        // decided.
        sManager.StageIconBaseMoveManager.SetAreaGUI();

        //エリアの色替え
        sManager.StageIconBaseScript.ChangeStageAreaColor();
    }

    /// <summary>
    /// 計算前リセット
    /// </summary>
    public void InitData() {
        // Resets per-pass state so CreateEventStageIcon can rebuild every list from the current
        // event data. It is called only when that data is non-empty.
        assetPath = string.Empty;
        // EventIDList and SortIDList drive slot placement in SetStagePosition and the slot count
        // given to SetEventGUI, so sort keys left from an earlier pass would reserve extra slots.
        EventIDList.Clear();
        SortIDList.Clear();

        //毎週配信リスト
        sManager.AllEventStageIDList.Clear();
        sManager.WeakStageIDList.Clear();
			
        //リミットリスト
        sManager.LimitStageIDList.Clear();
			
        //先行配信リスト
        sManager.PreVirwStageIDList.Clear();

        //MVPボスステージリスト
        sManager.MvpBossStageIDList.Clear();
        //カジノステージリスト
        sManager.CasinoStageIDList.Clear();

        //グループ登録リスト
        sManager.GroupStageBaseIDList.Clear();
			
        //チャレンジとグループの検索リスト
        sManager.ChallengeStageIDList.Clear();
        // ChallengeStageIDList and GroupStageIDList are keyed by group number and filled by
        // SetGroupStageID.
        sManager.GroupStageIDList.Clear();

        //作られたグループリスト 必ず1周のみ
        sManager.CreatedGroupStageIDList.Clear();
			
        //登録用初期化
        sManager.RegisteredStageIDList.Clear();
			
        //イベントアイコンリスト
        sManager.EventStageIcon.Clear();
			
        //船リスト
        sManager.MoveTreasureShip.Clear();
			
        //アイコン消すよう
        sManager.DestroyEventList.Clear();
			
        //イベントステージリスト
        sManager.EventStageIDList.Clear();
			
        //船用
        sManager.StageIconBaseScript.EventAreaIconController.Clear();
			
        //週のイベントバフソートリスト
        WeekEventList.Clear();
			
        //リミットイベントバフソートリスト
        LimitEventList.Clear();
			
        //先行配信イベントバフソートリスト
        PreViewEventList.Clear();
			
        //MVPボスイベントバフソートリスト
        MVPEventList.Clear();

        //週のドロップアイテムリスト
        WeekDropItemList.Clear();
			
        //リミットドロップアイテムリスト
        LimitDropItemList.Clear();
			
        //先行配信ドロップアイテムリスト
        PreViewDropItemList.Clear();
			
        //MVPボスドロップアイテムリスト
        MVPDropItemList.Clear();
			
        //イベントバフステージIDリスト
        EventStageIDList.Clear();
    }

    /// <summary>
    /// ステージアイコン生成
    /// </summary>
    public IEnumerator CreateEventStageIcon() {
        //チュートリアル中は生成しない
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0
            && sManager.sTutorialManager.IsTutorial) {
            // While the first tutorial is unfinished and a tutorial is running, no event icons are
            // built, and the wait flag is cleared before leaving.
            sManager.WaitCreateEventStage = false;
            yield break;
        }

        //何も読み込まない事を確定させる。
        sManager.WaitCreateEventStage = true;

		//MVPボス情報
		sManager.CreateMvpBossStage = false;

        // Each element is a Hashtable. stage_id and event_type must be present and hold boxed
        // ints, because the casts below unbox them directly.
        ArrayList Arr = GoeDynamicStatusManager.Instance.StageEventData;
        // With null or empty data the loop and SetStagePosition are skipped, but the write-back
        // and SetEventGUI code after this block still runs.
        if (Arr != null && Arr.Count > 0) {
            //事前に初期化
            InitData();

            //表示する 表示するかチェック中
            foreach (Hashtable stage in Arr) {
                // The per-entry fields are reset first because the helpers below read them instead
                // of taking parameters.
                isGruopStage = false;
                ID = (int)stage["stage_id"];
                type = (int)stage["event_type"];
                grouptype = 0;

                // group_type is optional; a value of zero means the entry belongs to no group or
                // challenge.
                if (stage.ContainsKey("group_type")) {
                    grouptype = (int)stage["group_type"];
                }

                //通常ステージだったら飛ばす。
                //↑ある場合は問題無し。
                if (ID < GoeUserStatusManager.Instance.StartEventStageID) {
                    // IDs below StartEventStageID are regular stages, which InitStageIcon handles.
                    continue;
                }

                // Entries whose event type fails this check are dropped before any list is
                // touched.
                if (!GoeGenericFunction.Instance.CheckThereIsARankStageCasinoExcl(type)) {
                    continue;
                }

                //時間制限ありは生成しない
                if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.TIMELIMIT) {
                    // A TIMELIMIT entry with time_limit of zero or below is skipped; one with no
                    // time_limit key carries on.
                    if (stage.ContainsKey("time_limit")) {
                        int TimeLimit = (int)stage["time_limit"];
                        if (TimeLimit <= 0){
                            continue;
                        }
                    }
                }
				
                //初回クリア袋マーク
                if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.LIMIT){
                    // The flag is only ever set here, never cleared in this class.
                    sManager.DrawEventInfoMark = true;
                }

                // Buff and drop item collection run for every remaining entry. They run before
                // CheckCreateEventIcon can rewrite ID to a group island or MVP top ID, so they use
                // the entry's own stage_id.
                CheckWorldEventBuff();

                CheckWorldDropItemList();
					
                //全てのステージIDを登録
                sManager.AllEventStageIDList.Add(ID);

                // week defaults to 0 when weekday is missing, and CheckCreateEventIcon treats 0 or
                // less as having no weekday.
                week = 0;
                if (stage.ContainsKey("weekday")) {
                    week = (int)stage["weekday"];
                }

                //アイコン出すかどうか
                CreateModel = CheckCreateEventIcon(stage);
                // By this point CheckCreateEventIcon may have replaced ID with a group island ID.
                // For group entries it also set isGruopStage, so the top-ID bookkeeping below is
                // skipped.
                if (CreateModel) {
                    if (!isGruopStage) {
                        //ステージID登録
                        if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.WEEK) {
                            // For each kind, the last entry that creates an icon becomes the top
                            // ID. The end of this method stores the collected buff and drop lists
                            // under these IDs.
                            sManager.WeakStageTopID = ID;
                        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.LIMIT) {
                            sManager.LimitStageTopID = ID;
                        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
                            ID >= sManager.PreViewStageDefaultIDMini && ID <= sManager.PreViewStageDefaultIDMax) {
                            // Preview stages are BOSS entries whose ID lies in the inclusive range
                            // PreViewStageDefaultIDMini to PreViewStageDefaultIDMax.
                            sManager.PreViewStageTopID = ID;
                        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
                            ID < sManager.PreViewStageDefaultIDMini) {
                            //MVPボス情報
                            ID = sManager.MvpBossStageIDTop;
                            // For MVP bosses (BOSS entries below the preview range), the icon is
                            // built for MvpBossStageIDTop rather than the entry's own ID, so the
                            // sort, signboard and model all use that ID.
                            sManager.MvpBossStageTopID = sManager.MvpBossStageIDTop;
                        }
                    }

                    // SetSort runs before Loadsignboard, and both use the current ID.
                    // SetStagePosition later places icons by the sort groups recorded here.
                    SetSort();
					
                    //看板
                    yield return StartCoroutine(Loadsignboard());

                    //すでにある場合は入る
                    if (Icon != null) {
                        //モデル
                        yield return StartCoroutine(LoadModel());

                        //アトラス
                        yield return StartCoroutine(LoadAtlas());

                        //アイテム情報
                        SetItemInfoSignboard();

                        //ランキングボタン情報
                        SetLimitRankingButton();

                        //ランキングURLボタン情報
                        SetLimitRankingURLButton();

                        //格納など情報
                        SetData();

                        //時限付き情報
                        SetTimeLimit(stage, ID);
                    }
                }
            }

			//位置情報作成
			SetStagePosition();
        }

        // Each category list is written only when non-empty, under the top ID saved for that
        // category. The list object itself is stored, so a later InitData Clear also empties what
        // the dictionary holds.
        if (WeekEventList.Count > 0) {
            GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList[sManager.WeakStageTopID] = WeekEventList;
        }

        if (LimitEventList.Count > 0) {
            GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList[sManager.LimitStageTopID] = LimitEventList;
        }

        if (PreViewEventList.Count > 0) { 
            GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList[sManager.PreViewStageTopID] = PreViewEventList;
        }

        if (MVPEventList.Count > 0) {
            GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList[sManager.MvpBossStageTopID] = MVPEventList;
        }

        // Drop item lists follow the same rule: they are stored by reference under the category's
        // top ID whenever at least one item was found.
        if (WeekDropItemList.Count > 0) {
            GoeDynamicStatusManager.Instance.WorldMapDropItemIDList[sManager.WeakStageTopID] = WeekDropItemList;
        }

        if (LimitDropItemList.Count > 0) {
            GoeDynamicStatusManager.Instance.WorldMapDropItemIDList[sManager.LimitStageTopID] = LimitDropItemList;
        }

        if (PreViewDropItemList.Count > 0) { 
            GoeDynamicStatusManager.Instance.WorldMapDropItemIDList[sManager.PreViewStageTopID] = PreViewDropItemList;
        }

        if (MVPDropItemList.Count > 0) {
            GoeDynamicStatusManager.Instance.WorldMapDropItemIDList[sManager.MvpBossStageTopID] = MVPDropItemList;
        }

		//移動作る
        sManager.StageIconBaseMoveManager.SetEventGUI(sManager.EventStageIcon, SortIDList.Count);
		
        //システム完了
        sManager.WaitCreateEventStage = false;
    }

	/// <summary>
    /// 世界地図イベント補正情報チェック
    /// </summary>
    private void CheckWorldEventBuff() {
        //該当情報がない場合は抜ける
        if (!GoeDynamicStatusManager.Instance.WorldMapEventBuffStageIDList.Contains(ID)) {
            // Both lookups must contain the stage ID; otherwise this entry has no buff data.
            return;
        }
        if (!GoeDynamicStatusManager.Instance.WorldMapEventBuffDataIDList.ContainsKey(ID)) {
            return;
        }

        GoeTableData td = GoeDataTableManager.Instance.GetTableData("worldmap_event_buff_datas");
        if (td == null) {
            return;
        }

        List<int> EventBuffIDList = GoeDynamicStatusManager.Instance.WorldMapEventBuffDataIDList[ID];
        for (int i = 0; i < EventBuffIDList.Count; i++) {
            //テーブルID取得
            int tdataId = EventBuffIDList[i];
            // Table row IDs are the stage ID times 100 plus a sub-stage number. For stage 5001 and
            // row 500103, this gives 3.
            int EventBuffStageID = tdataId - ID * 100;

            //イベントバフステージIDリストに入れる
            //先にチェックする
            if (!GoeDynamicStatusManager.Instance.CheckEventBuffStageIsOpen(ID, EventBuffStageID)) {
                // Rows whose sub-stage is not open add no categories.
                continue;
            }


            // An existing small-category list for the row is reused, so categories build up across
            // entries instead of being replaced.
            List<int> CheckEventBuffSmallCategoryList = null;
            if (GoeDynamicStatusManager.Instance.WorldMapEventBuffSmallCategoryList.ContainsKey(tdataId)) {
                CheckEventBuffSmallCategoryList = GoeDynamicStatusManager.Instance.WorldMapEventBuffSmallCategoryList[tdataId];
            } else {
                CheckEventBuffSmallCategoryList = new List<int>();
            }

            //入っていたら数はあるので作る
            for (int j = 1; j < 14; j++) {
                // Columns 1 to 13 are read through WorldMapEventBuffDataKeyList; index 0 is never
                // read. Any non-zero value counts as that buff being present.
                int num = td.GetIntFromId(tdataId, GoeDynamicStatusManager.Instance.WorldMapEventBuffDataKeyList[j]);
                if (num != 0) {
                    //該当のイベント項目を立てる
                    SetEventBuffLargeCategory(j);

                    if (!CheckEventBuffSmallCategoryList.Contains(j)) {
                        CheckEventBuffSmallCategoryList.Add(j);
                    }
                }
            }

            // The list is written back even when unchanged, so a newly created list gets
            // registered under the row ID.
            GoeDynamicStatusManager.Instance.WorldMapEventBuffSmallCategoryList[tdataId] = CheckEventBuffSmallCategoryList;
        }
    }

    /// <summary>
    /// イベントバフの大カテゴリをセットする
    /// </summary>
    /// <param name="eventType">イベントタイプ</param>
    private void SetEventBuffLargeCategory(int eventType) {
        //大カテゴリに改変する
        eventType = GoeDynamicStatusManager.Instance.ChangeWorldMapEventBuffTypeToLeargCategory(eventType);

        //以下は新しい種類のイベントが発生したら追記する。
        if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.WEEK) {
            // WEEK, LIMIT, preview and MVP buffs go into local lists, which the end of
            // CreateEventStageIcon writes under their top IDs. Each category appears at most once
            // per list.
            if (!WeekEventList.Contains(eventType)) {
                WeekEventList.Add(eventType);
            }
        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.LIMIT) {
            if (!LimitEventList.Contains(eventType)) {
                LimitEventList.Add(eventType);
            }
        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
            ID >= sManager.PreViewStageDefaultIDMini && ID <= sManager.PreViewStageDefaultIDMax) {
            if (!PreViewEventList.Contains(eventType)) {
                PreViewEventList.Add(eventType);
            }
        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
            ID < sManager.PreViewStageDefaultIDMini) {
            if (!MVPEventList.Contains(eventType)) {
                MVPEventList.Add(eventType);
            }
        } else {
            // Every other event type is merged straight into the shared dictionary. The key is the
            // stage ID, or the group's base stage ID for group stages.
            int CurrentTopID = ID;

            //グループステージの場合は拠点id変更
            if (grouptype != 0) {
                CurrentTopID = GoeGenericFunction.Instance.GetGroupBaseStageID(grouptype);
            }

            List<int> CheckEventBuffLargeCategoryList2 = null;
            // An existing list is extended rather than replaced, so categories from earlier
            // entries with the same key are kept.
            if (GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList.ContainsKey(CurrentTopID)) {
                CheckEventBuffLargeCategoryList2 = GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList[CurrentTopID];
            } else {
                CheckEventBuffLargeCategoryList2 = new List<int>();
            }

            if (!CheckEventBuffLargeCategoryList2.Contains(eventType)) {
                CheckEventBuffLargeCategoryList2.Add(eventType);
            }

            GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList[CurrentTopID] = CheckEventBuffLargeCategoryList2;
        }

        //ステージ個別に登録する
        List<int> CheckEventBuffLargeCategoryList = null;
        // The per-stage record is always keyed by the current ID, separate from the top-ID
        // grouping above.
        if (GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryListEachStageID.ContainsKey(ID)) {
            CheckEventBuffLargeCategoryList = GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryListEachStageID[ID];
        } else {
            CheckEventBuffLargeCategoryList = new List<int>();
        }

        if (!CheckEventBuffLargeCategoryList.Contains(eventType)) {
            CheckEventBuffLargeCategoryList.Add(eventType);
        }

        GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryListEachStageID[ID] = CheckEventBuffLargeCategoryList;
    }

    /// <summary>
    /// 世界地図ドロップアイテムチェック
    /// </summary>
    private void CheckWorldDropItemList() {
        //該当情報がない場合は抜ける
        if (!GoeDynamicStatusManager.Instance.WorldMapDropItemListStageIDList.Contains(ID)) {
            // This is the same gate as CheckWorldEventBuff, applied to the drop item tables.
            return;
        }
        if (!GoeDynamicStatusManager.Instance.WorldMapDropItemListDataIDList.ContainsKey(ID)) {
            return;
        }

        GoeTableData td = GoeDataTableManager.Instance.GetTableData("world_map_drop_item_list");
        if (td == null) {
            return;
        }

        List<int> DropItemIDList = GoeDynamicStatusManager.Instance.WorldMapDropItemListDataIDList[ID];
        for (int i = 0; i < DropItemIDList.Count; i++) {
            //テーブルID取得
            int tdataId = DropItemIDList[i];
            // The sub-stage is derived the same way as for buff rows, and the buff open check is
            // reused for drop items.
            int DropItemListStageID = tdataId - ID * 100;

            //イベントバフステージIDリストに入れる
            //先にチェックする
            if (!GoeDynamicStatusManager.Instance.CheckEventBuffStageIsOpen(ID, DropItemListStageID)) {
                continue;
            }

            int CurrentTopID = ID;
            // isEventID marks that the list came from the shared dictionary and must be written
            // back. The four category lists are fields that are changed in place.
            bool isEventID = false;
            List<int> DropItemIDDataList = null;

            //以下は新しい種類のイベントが発生したら追記する。
            if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.WEEK) {
                DropItemIDDataList = WeekDropItemList;
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.LIMIT) {
                DropItemIDDataList = LimitDropItemList;
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
                ID >= sManager.PreViewStageDefaultIDMini && ID <= sManager.PreViewStageDefaultIDMax) {
                DropItemIDDataList = PreViewDropItemList;
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
                ID < sManager.PreViewStageDefaultIDMini) {
                DropItemIDDataList = MVPDropItemList;
            } else {
                //グループステージの場合は拠点id変更
                if (grouptype != 0) {
                    CurrentTopID = GoeGenericFunction.Instance.GetGroupBaseStageID(grouptype);
                }

                if (GoeDynamicStatusManager.Instance.WorldMapDropItemIDList.ContainsKey(CurrentTopID)) {
                    DropItemIDDataList = GoeDynamicStatusManager.Instance.WorldMapDropItemIDList[CurrentTopID];
                } else {
                    DropItemIDDataList = new List<int>();
                }

                //イベントIDかどうかチェックしてセットする
                isEventID = true;
            }

            // Columns item_id_1 onward are read until the first zero or DropItemListMaxNum. With
            // item_id_1 5, item_id_2 8 and item_id_3 0, only 5 and 8 are added, each at most once
            // per list.
            for (int j = 1; j <= GoeDynamicStatusManager.Instance.DropItemListMaxNum; j++) {
                int num = td.GetIntFromId(tdataId, "item_id_" + j);
                if (num != 0) {
                    //ドロップアイテムリストにないアイテムなら追加する
                    if (!DropItemIDDataList.Contains(num)) {
                        DropItemIDDataList.Add(num);
                    }
                } else {
                    break;
                }
            }

            //イベント情報だったら更新
            if (isEventID) {
                GoeDynamicStatusManager.Instance.WorldMapDropItemIDList[CurrentTopID] = DropItemIDDataList;
            }
        }
    }

    private void SetGroupStageID() {
        //最短でチェック
        bool IsChallengeStage = false;
        // Group types at or above the CHALLENGE value are challenges; smaller non-zero values are
        // ordinary groups.
        if (grouptype >= (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE) {
            IsChallengeStage = true;
        }

        //届いたIDそこから必要な情報
        int CheckGroupType = 0;
        if (IsChallengeStage) {
            // Integer division by the divisor for the kind turns the group type into a group
            // number, which is used as the dictionary key.
            CheckGroupType = grouptype / (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE;
        } else {
            CheckGroupType = grouptype / (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.GROUP;
        }

        List<int> CheckStageIDList = null;

        if (IsChallengeStage) {
            if (sManager.ChallengeStageIDList.ContainsKey(CheckGroupType)) {
                CheckStageIDList = sManager.ChallengeStageIDList[CheckGroupType];
            } else {
                CheckStageIDList = new List<int>();
            }
        } else {
            if (sManager.GroupStageIDList.ContainsKey(CheckGroupType)) {
                CheckStageIDList = sManager.GroupStageIDList[CheckGroupType];
            } else {
                CheckStageIDList = new List<int>();
            }
        }

        //チェックした情報を入れられていないかチェックする
        if (CheckStageIDList.IndexOf(ID) == -1) {
            // The ID is added only once, so a stage that appears twice in the data is listed once.
            CheckStageIDList.Add(ID);
        }

        //入れた情報をセットする
        if (IsChallengeStage) {
            // Reassigning registers a newly created list; for an existing list it stores the same
            // object again.
            sManager.ChallengeStageIDList[CheckGroupType] = CheckStageIDList;
        } else {
            sManager.GroupStageIDList[CheckGroupType] = CheckStageIDList;
        }

        //該当のステージは登録されているか
        if (sManager.RegisteredStageIDList.IndexOf(ID) == -1) {
            sManager.RegisteredStageIDList.Add(ID);
        }

        //拠点ステージがどちらなのか分かるように分ける
        if (IsChallengeStage) {
            // Each member stage maps to its base stage ID, computed as the kind's base enum value
            // plus the group number.
            sManager.GroupStageBaseIDList[ID] = (int)GoeDynamicStatusManager.CHALLENGE_GROUP_BASE_STAGE_ID.CHALLENGE_BASE + CheckGroupType;
        } else {
            sManager.GroupStageBaseIDList[ID] = (int)GoeDynamicStatusManager.GROUP_BASE_STAGE_ID.GROUP_BASE_1 + CheckGroupType;
        }
    }

    /// <summary>
    /// グループの拠点が作られているかどうか作る
    /// </summary>
    private bool CheckCreateGroupIsLand() {
        bool IsChallengeStage = false;
        if (grouptype >= (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE) {
            IsChallengeStage = true;
        }

        int CheckGroupType = 0;

        if (IsChallengeStage) {
            CheckGroupType = grouptype / (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE;
        } else {
            CheckGroupType = grouptype / (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.GROUP;
        }

        //生成
        int CreateLandID = GoeGenericFunction.Instance.CreateGroupIsLandID(CheckGroupType, IsChallengeStage);

        // ID is overwritten with the island ID. Every later step for this entry (SetSort,
        // signboard, model, SetData, SetTimeLimit) then works on the island, not the member stage.
        ID = CreateLandID;

        // Only the first member of a group returns true. Later members are still registered by
        // SetGroupStageID but do not build a second island.
        if (sManager.CreatedGroupStageIDList.IndexOf(CreateLandID) == -1) {
            sManager.CreatedGroupStageIDList.Add(CreateLandID);

            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// 作るかどうか
    /// </summary>
    public bool CheckCreateEventIcon(Hashtable stage) {
        //グループ
        if (grouptype != 0) {
            // Group entries skip every type check below; the group path alone decides.
            isGruopStage = true;

            SetGroupStageID();

            return CheckCreateGroupIsLand();
        }

        //通常
        if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.SEA_AREA ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.HOT_SPRING ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.RESORT||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.WISH_FIGHT ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.EV_MA_LDUAL ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.TIMELIMIT) {
            // These types always get an icon, without checking for a model.
            return true;
        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.WEEK ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.LIMIT ||
            (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
             ID >= sManager.PreViewStageDefaultIDMini &&
             ID <= sManager.PreViewStageDefaultIDMax)) {
            //特殊ID持ち
            if (week <= 0) {
                // A WEEK or LIMIT entry with no weekday returns true at once and is not added to
                // WeakStageIDList or LimitStageIDList. Preview IDs never take this shortcut
                // because the range test fails for them.
                if (ID < sManager.PreViewStageDefaultIDMini || ID > sManager.PreViewStageDefaultIDMax) {
                    return true;
                }
            }

            // For these types, an icon needs a model name in stagedatas. assetPath stays empty
            // when the ID has no row.
            GoeTableData td = GoeDataTableManager.Instance.GetTableData("stagedatas");

            //アセットパス
            assetPath = string.Empty;
            if (td.ContainsId(ID)) {
                assetPath = td.GetStringFromId(ID, "event_stage_model_name");
            }
				
            //8週は入れない
            if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.WEEK) {
                // Registration happens before the model check, so a stage is listed even if it
                // ends up with no icon.
                sManager.WeakStageIDList.Add(ID);
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.LIMIT) {
                sManager.LimitStageIDList.Add(ID);
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
                       ID >= sManager.PreViewStageDefaultIDMini &&
                       ID <= sManager.PreViewStageDefaultIDMax) {
                sManager.PreVirwStageIDList.Add(ID);
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.CASINO) {
				sManager.CasinoStageIDList.Add(ID);
			}
               
            //曜日を入れておく
            if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.WEEK) {
                // Only the weekday of the last registered entry of each kind is kept.
                sManager.WeakStageWeak = week;
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.LIMIT) {
                sManager.LimitStageWeak = week;
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
                       ID >= sManager.PreViewStageDefaultIDMini &&
                       ID <= sManager.PreViewStageDefaultIDMax) {
                sManager.PreViewStageWeek = week;
            }

            // A model name of "none" counts as having no model.
            if (!string.IsNullOrEmpty(assetPath) && assetPath != "none") {
                return true;
            }
        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
            ID < sManager.PreViewStageDefaultIDMini) {
            //MVPボス脱出用に登録しておく
            sManager.MvpBossStageIDList.Add(ID);

            //MVPボスは1匹のみ
            if (sManager.CreateMvpBossStage) {
                // Every MVP boss entry is listed, but only the first in a pass gets an icon.
                // CreateEventStageIcon resets this flag at its start.
                return false;
            }

            //MVPボスに入ったので生成
            sManager.CreateMvpBossStage = true;

            return true;
        } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.CASINO) {
			
            //カジノ専用の脱出ステージID用
            sManager.CasinoStageIDList.Add(ID);
			
			//カジノ開放数同様に1つかもしれないので設定する。
            if (sManager.CreateCasinoStage) {
                // Only the first casino entry to reach this point creates an icon and becomes
                // CasinoStageTopID.
                return false;
            }
			
			//カジノに入ったので生成フラッグ
            sManager.CreateCasinoStage = true;
            sManager.CasinoStageTopID = ID;
			
            return true;
        }
		
        // Types that match no branch get no icon.
        return false;
    }

    /// <summary>
    /// ソートを取得
    /// </summary>
    private void SetSort() {
        GoeTableData td = GoeDataTableManager.Instance.GetTableData("stagedatas");
        SortID = null;

        //ソートを取得出来たら見る
        EventSort = td.GetIntFromId(ID, "event_sort");
			
        //whileでループさせてしまう可能性がある為回避させておく
        if (SortIDList.IndexOf(EventSort) == -1) {
			// SortIDList keeps each event_sort value once, and SetStagePosition gives one slot to
			// each value.
			SortIDList.Add(EventSort);
		}

        //見たらあった
        if (EventIDList.ContainsKey(EventSort)) {
            // Stages with the same event_sort share one ArrayList and therefore one slot.
            SortID = (ArrayList)EventIDList[EventSort];
            //なかったので作る
        } else {
            SortID = new ArrayList();
        }
			
        //ソートをAdd
        SortID.Add(ID);
			
        //更新
        EventIDList[EventSort] = SortID;
    }
				
    /// <summary>
    /// 看板生成
    /// </summary>
    private IEnumerator Loadsignboard() {
        //アセットパス
        assetPath = "P_EventStage:EventStage_" + ID;

        //アセットバンドル読込み
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, assetPath, false));
        // For ID 5001 the asset path is "P_EventStage:EventStage_5001". Where applicable, ID is
        // already the island ID or the MVP top ID.
        GameObject Prefab = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, assetPath) as GameObject;
        EventIcon = Instantiate(Prefab);
        EventIcon.transform.parent = sManager.StageIconBaseScript.EventBase.transform;
        EventIcon.transform.localScale = Vector3.one;
        // The icon is placed at y -5000 and kept inactive until SetStagePosition moves it to its
        // slot and activates it.
        EventIcon.transform.localPosition = new Vector3(0, -5000, 0);
        EventIcon.SetActive(false);

        // Icon is a field, and CreateEventStageIcon checks it for null before running the
        // remaining steps.
        Icon = EventIcon.GetComponent<GoeStageIcon>();

        //船用
        sManager.StageIconBaseScript.EventAreaIconController.Add(Icon.AreaIconController);

        // The first controller stored for an ID is kept and later ones for that ID are not stored
        // here, though every one is added to EventAreaIconController.
        if (!sManager.AllAreaIconController.ContainsKey(ID)) {
            sManager.AllAreaIconController[ID] = Icon.AreaIconController;
        }
    }

    /// <summary>
    /// モデル生成
    /// </summary>
    private IEnumerator LoadModel() {
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("stagedatas");
        assetPath = string.Empty;
        // The model name is read again from stagedatas because Loadsignboard overwrote assetPath.
        if (tdata.ContainsId(ID)) {
            assetPath = tdata.GetStringFromId(ID, "event_stage_model_name");
        }

        // No model is loaded when the name is empty or "none", or when the icon has no
        // EventModelBase anchor.
        if (!string.IsNullOrEmpty(assetPath) && assetPath != "none" && Icon.EventModelBase != null) {
            //アセットバンドル読込み
            yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, assetPath, false));
            GameObject Prefab = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, assetPath) as GameObject;
            // EventIcon is moved to the origin while the model is created and attached, then sent
            // back to y -5000 below.
            EventIcon.transform.localPosition = Vector3.zero;
            EventModel = Instantiate(Prefab);
            EventModel.transform.parent = Icon.EventModelBase.transform;
            // Scale depends on the kind. Challenge groups use 250 on every axis; other groups and
            // the default use 200 with z at 1; LIMIT uses 300 with z at 1; stage 89801 alone uses
            // 200 on every axis.
            if (grouptype != 0) {
                if (grouptype >= (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE) {
                    EventModel.transform.localScale = new Vector3(250f, 250f, 250f);
                } else {
                    EventModel.transform.localScale = new Vector3(200f, 200f, 1f);
                }
            } else if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.LIMIT) {
                EventModel.transform.localScale = new Vector3(300f, 300f, 1f);
            } else if (ID == 89801) {
                EventModel.transform.localScale = new Vector3(200f, 200f, 200f);
            } else {
                EventModel.transform.localScale = new Vector3(200f, 200f, 1f);
            }
            EventModel.transform.localPosition = Vector3.zero;
            EventIcon.transform.localPosition = new Vector3(0, -5000, 0);
            //船用
            Icon.AreaIconController.Model = EventModel;
        }
    }

    /// <summary>
    /// テクスチャアトラス
    /// </summary>
    private IEnumerator LoadAtlas() {
        // The atlas bundle name is taken from the icon itself.
        assetPath = Icon.AtlasName;
			
        //アセットバンドル読込み
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, assetPath, false));
        GameObject AtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, assetPath) as GameObject;
        UIAtlas Atlas = AtlasPrefab.GetComponent<UIAtlas>();
        // Icon.Init runs only after the atlas has been set.
        Icon.SetUIAtlas(Atlas);
			
        //初期化
        Icon.Init(sManager);
    }

    /// <summary>
    /// ステージアイテム情報看板作成
    /// </summary>
    private void SetItemInfoSignboard() {
        // Only icons with an ItemInfoTra anchor get an item panel. It is shown at half size and
        // tilted 12 degrees about z.
        if (Icon.ItemInfoTra != null) {
            GameObject gItem = Instantiate(sManager.ItemInfoPrefab);
            gItem.transform.parent = Icon.ItemInfoTra;
            gItem.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            gItem.transform.localPosition = Vector3.zero;
            gItem.transform.localEulerAngles = new Vector3(0f, 0f, 12f);

            GoeEventItemInfo gEvent = gItem.GetComponent<GoeEventItemInfo>();

            gEvent.SetItemIcon(ID);
        }
    }

    /// <summary>
    /// ランキングボタン情報作成
    /// </summary>
    private void SetLimitRankingButton() {
        // Only stages with a limit ranking in session get the button, and only when the icon has
        // an anchor for it.
        if (!GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList.ContainsKey(ID)) {
            return;
        }

        if (Icon.LimitRankingTrans == null) {
            return;
        }

        GameObject gItem = Instantiate(sManager.LimitRankingButtonPrefab);
        gItem.transform.parent = Icon.LimitRankingTrans;
        gItem.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
        gItem.transform.localPosition = Vector3.zero;

        GoeLimitRankingButton gLimitRankingButton = gItem.GetComponent<GoeLimitRankingButton>();

        gLimitRankingButton.SetUpLimitRankingData(sManager, ID);
    }

    /// <summary>
    /// ランキングURLボタン情報作成
    /// </summary>
    private void SetLimitRankingURLButton() {
        //非開催中 ランキング対象外
        if (!GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList.ContainsKey(ID)) {
            return;
        }

        //アイコンありそうにないのでnull
        if (Icon.URLButtonTrans == null) {
            return;
        }

        //ランキングURLを探す
        GoeTableData td = GoeDataTableManager.Instance.GetTableData("mst_limit_ranking_datas");

        // The ranking ID for this stage selects the row whose url column is read.
        int rankingID = GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList[ID];

        string url = td.GetStringFromId(rankingID, "url");

        //urlが入ってないならnull
        if (string.IsNullOrEmpty(url)) {
            return;
        }

        //httpで始まってないならempty
        if (!url.StartsWith("http")) {
            // StartsWith("http") also accepts "https" addresses; any other value gets no button.
            return;
        }

        GameObject gItem = Instantiate(sManager.LimitRankingURLButtonPrefab);
        gItem.transform.parent = Icon.URLButtonTrans;
        gItem.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
        gItem.transform.localPosition = Vector3.zero;

        GoeLimitRankingURLButton gLimitRankingURLButton = gItem.GetComponent<GoeLimitRankingURLButton>();

        gLimitRankingURLButton.SetUpLimitRankingURLData(sManager, ID);
    }

    /// <summary>
    /// 格納など情報作成
    /// </summary>
    private void SetData() {
        // The icon stays inactive after UpdateIcon until SetStagePosition activates it.
        Icon.UpdateIcon();
        Icon.gameObject.SetActive(false);
        // The icon is registered under ID in EventStageIcon (read by SetStagePosition), in
        // DestroyEventList, in EventStageIconTable by string key, and in the manager's
        // EventStageIDList.
        sManager.EventStageIcon[ID] = EventIcon;
        sManager.DestroyEventList.Add(EventIcon);
        sManager.StageIconBaseScript.EventStageIconTable[ID.ToString()] = Icon;
        sManager.EventStageIDList.Add(ID);
    }

    /// <summary>
    /// 時限付き情報作成
    /// </summary>
    /// <param name="stage"></param>
    /// <param name="ID"></param>
    private void SetTimeLimit(Hashtable stage, int ID) {
        //先行配信ステージだったら飛ばす
        if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.BOSS &&
            ID >= sManager.PreViewStageDefaultIDMini &&
            ID <= sManager.PreViewStageDefaultIDMax) {
            // Preview stages get no countdown. ID here is the parameter, which shadows the field
            // but receives the field's current value from the caller.
            return;
        }

        //グループベースステージだったら飛ばす
        if (grouptype != 0 && grouptype < (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE) {
            // Ordinary group islands get no countdown board; challenge groups do.
            return;
        }

        //条件種類
        if (type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.SEA_AREA ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.HOT_SPRING ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.RESORT ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.WISH_FIGHT ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.EV_MA_LDUAL ||
            type == (int)GoeDynamicStatusManager.SPECIAL_EVENT_TYPE.TIMELIMIT ||
            grouptype >= (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE) {
            // The board is built only when the entry has time_limit. For TIMELIMIT entries, the
            // caller has already dropped values of zero or below.
            if (stage.ContainsKey("time_limit")) {
				GameObject TimilimitSignBoard = Instantiate(sManager.TimeLimitPrefab);
				TimilimitSignBoard.transform.parent = Icon.transform;
				TimilimitSignBoard.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                if (Icon.StandPoint != null) {
                    // The board is offset by (80, 230, -120) from StandPoint, or from the icon's
                    // origin when there is no StandPoint.
                    TimilimitSignBoard.transform.localPosition = Icon.StandPoint.transform.localPosition + new Vector3(80f, 230f, -120f);
                } else {
                    TimilimitSignBoard.transform.localPosition = new Vector3(80f, 230f, -120f);
                }
				Icon.Timilimit = TimilimitSignBoard;
				
				int ClearTime = (int)stage["time_limit"];
				
                //クリア時間がない可能性があるので
                int EventPlayTime = 60;
                if (stage.ContainsKey("event_playtime")) {
                    // event_playtime falls back to 60 and second_time to 0 when missing, and
                    // end_time falls back to an empty string.
                    EventPlayTime = (int)stage["event_playtime"];
                }

                //追加の攻略時間
                int AddAttackTime = 0;
                if (stage.ContainsKey("second_time")) {
                    AddAttackTime = (int)stage["second_time"];
                }

                //終了日時
                string GameOverTime = string.Empty;
                if (stage.ContainsKey("end_time")) {
                    GameOverTime = (string)stage["end_time"];
                }

				//限定入る。
				GoeTimeLimit gtimelimit = TimilimitSignBoard.GetComponent<GoeTimeLimit>();
				
				//制限時間セット
				gtimelimit.SetTimeLimit(ClearTime, type, EventPlayTime, AddAttackTime, sManager, GameOverTime);
			}
		}
    }

    /// <summary>
    /// 場所情報作成
    /// </summary>
    private void SetStagePosition() {
        //イベント数分でループを回す
        SortIDList.Sort();
        // Sort values are sorted ascending, and slot i is the rank of a value. With sorts 7, 3 and
        // 7 there are two slots: 3 at slot 0 and both 7 stages at slot 1.
        for (int i = 0; i < SortIDList.Count; i++) {
            int Current = (int)SortIDList[i];

            ArrayList Array = (ArrayList)EventIDList[Current];

            //イベント分でループ

            for (int j = 0; j < Array.Count; j++) {
                // Every stage in a sort group gets the same slot position with y forced to 0, and
                // is activated with its event effect on.
                GameObject gEvent = (GameObject)sManager.EventStageIcon[(int)Array[j]];
                Vector3 EventPos = sManager.StageIconBaseScript.GetEventStageIconPosition(i);
                EventPos.y = 0;
                gEvent.transform.localPosition = EventPos;
                gEvent.SetActive(true);
                               
                //イベントIDエフェクト開始
                GoeStageIcon eIcon = gEvent.GetComponent<GoeStageIcon>();
                eIcon.UpdateEventEffect(true);
            }

            if (Array == null || Array.Count <= 0) {
                continue;
            }

            //1つなら。。
            if (Array.Count == 1) {
                // One representative ID per slot goes into EventStageIDList; a lone stage is added
                // directly.
                EventStageIDList.Add((int)Array[0]);
            } else {
                //複数ならトップIDを探して入れる為のループ
                for (int j = 0; j < Array.Count; j++) {
                    //入る前の数を記録
                    int count = EventStageIDList.Count;

                    int CheckID = (int)Array[j];
                    //トップなら入れる。
                    if (sManager.WeakStageTopID == CheckID) {
                        // With several stages, the first one that matches any top ID is added and
                        // the loop stops. If none matches, the slot adds nothing.
                        EventStageIDList.Add(CheckID);
                    } else if (sManager.LimitStageTopID == CheckID) {
                        EventStageIDList.Add(CheckID);
                    } else if (sManager.PreViewStageTopID == CheckID) {
                        EventStageIDList.Add(CheckID);
                    } else if (sManager.MvpBossStageTopID == CheckID) {
                        EventStageIDList.Add(CheckID);
                    } else if (sManager.CasinoStageTopID == CheckID) {
                        EventStageIDList.Add(CheckID);
                    }

                    //ループに入った時よりも増えていたらループから抜ける
                    if (EventStageIDList.Count > count) {
                        break;
                    }
                }
            }
        }
    }

    ///<summary>
    ///ステージ開放
    ///</summary>
    public void startOpenStage() {
        // Dragging is turned off before any open effect runs.
        sManager.UpdateDragStageState(false);
        if (sManager.ResultEffect) {
            sManager.sBattle.startResultEffect();
        }

        // The ship is started only when MoveTreasureShip has entries.
        if (sManager.MoveTreasureShip.Count != 0) {
            //すでに移動しているかもしれないので
            sManager.TreasureShipController.startMoveShip();
        }

        // LEVEL shows the rank list for SelectStageID. STAGE and AREA focus on OpenStageID and
        // play the stage or area open effect on its icon from StageIconTable.
        if (GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.LEVEL) {
            sManager.SelectStageID = GoeDynamicStatusManager.Instance.SelectStageID;
            sManager.sBattle.UpdateRankList();
            sManager.RankListController.OpenLevelBaseStart();
        } else if (GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.STAGE) {
            sManager.UpdateDragStageState(false);
            sManager.UpdateMask(false);
            sManager.SelectStageID = GoeDynamicStatusManager.Instance.OpenStageID;
            int OpenStageID = GoeDynamicStatusManager.Instance.OpenStageID;
            GoeStageIcon sIcon = ((GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[OpenStageID.ToString()]);
            sIcon.StartOpenEffect();
        } else if (GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.AREA) {
            int OpenAreaID = GoeDynamicStatusManager.Instance.OpenStageID;

            sManager.UpdateDragStageState(false);
            sManager.UpdateMask(false);
            sManager.SelectStageID = GoeDynamicStatusManager.Instance.OpenStageID;
            GoeStageIcon sIcon = ((GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[OpenAreaID.ToString()]);
            sIcon.StartOpenAreaEffect();
        }
        // The head of the task list is removed for every open type, NONE included, and the open
        // type is reset so the request is handled only once.
        sManager.GetTask().RemoveAt(0);
        GoeDynamicStatusManager.Instance.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE;
    }

    /// <summary>
    /// イベントステージIDリスト取得
    /// </summary>
    public List<int> GetEventStageIDList() {
        // Returns the list object itself. InitData clears it and SetStagePosition fills it, so
        // callers see later changes.
        return EventStageIDList;
    }

    /// <summary>
    /// イベント開放し、中心位置に動かしランキングを表示させる
    /// </summary>
    public void OpenEventStageRankList() {
        sManager.UpdateDragStageState(false);
        if (sManager.ResultEffect) {
            sManager.sBattle.startResultEffect();
        }

        if (sManager.MoveTreasureShip.Count != 0) {
            //すでに移動しているかもしれないので
            sManager.TreasureShipController.startMoveShip();
        }

        // Unlike startOpenStage, this always uses SelectStageID, skips the RankListController step
        // and leaves OpenStageType unchanged, but it still removes the head task.
        sManager.SelectStageID = GoeDynamicStatusManager.Instance.SelectStageID;
        sManager.sBattle.UpdateRankList();

        sManager.GetTask().RemoveAt(0);
    }
}
