/*
 * Works out which of two treasure-challenge events is running on the stage-select screen
 * (new-user, of type EventTreasure2, and limited-time offer, of type EventTreasure3), shows a
 * button for each, and handles claiming the current reward. InitTreasureChallengeSystem must run
 * first, because it fills the event row IDs and achievement indexes that the tap handler, the
 * claim chain and the getters read. An event ID of -1 means that event is not running. A claimable
 * tap marks the achievement cleared locally and sends it to the server. OnResponseOK and then
 * FinCheckGetItemCategory follow on success: they queue achievement tasks, play the item-get
 * effect and move the button on to the next step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoeTreasureChallengeSystemContoller : MonoBehaviour {
    
    public GoeStageSelectManager sManager;
    public GoeTreasureChallengeButton NewUserButtonScr;
    public GoeTreasureChallengeButton LimitedTimeOfferButtonScr;
    public GameObject NewUserTreasureButton;
    public GameObject LimitedTimeOfferTrasureButton;
    public GameObject newItemGetPrefab;

    /// <summary>
    /// Row id in mst_treasure_system_datas of the running event, or -1 when that event is not
    /// running; both are written as a side effect of the Check methods.
    /// </summary>
    private int NewUserEventID;
    private int LimitedTimeOfferEventID;
    /// <summary>
    /// Count of leading cleared achievements in the event row, from 0 to 7, worked out by
    /// CheckNowIndex; the claim path uses it as a position in the event's dynamic achievement ID
    /// list.
    /// </summary>
    private int NewUserEventAchievementIndex;
    private int LimitedTimeOfferEventAchievementIndex;
    
    /// <summary>
    /// Event type of the last tapped button; the claim chain, SetNextOpenTime and the getters treat
    /// EventTreasure2 as new-user and any other value as limited-time offer.
    /// </summary>
    public int TapType; 
    /// <summary>
    /// Filled by CheckGetItemInfo before the claim request is sent, so the values are ready when
    /// FinCheckGetItemCategory builds the item-get effect.
    /// </summary>
    private int GetItemID;
    private bool GetNewFlag;
    
    /// <summary>
    /// True from the moment the item-get effect is spawned until the effect calls ItemGetPerformEnd
    /// back by name.
    /// </summary>
    public bool ItemGetEndPerform
    {
        get; set;
    }
    
    void Awake()
    {
        ItemGetEndPerform = false;
    }
    
    /// <summary>
    /// Both IDs are reset and both buttons hidden first, so a rerun never leaves a button from an
    /// earlier state showing when its event is no longer found.
    /// </summary>
    public IEnumerator InitTreasureChallengeSystem()
    {
        NewUserEventID = -1;
        LimitedTimeOfferEventID = -1;
        NewUserTreasureButton.SetActive(false);
        LimitedTimeOfferTrasureButton.SetActive(false);
        
        //お知らせ削除
        sManager.sMiscellaneous.DeleateOtherNotification();
        
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mst_treasure_system_datas");
        
        // The true branch needs nothing, because the check has already stored
        // LimitedTimeOfferEventID; only the failure path has to clear state.
        if(CheckHoldingLimitedTimeOfferEvent(tdata))
        {
        }
        else
        {
            //どれでもないならnotification削除
            LimitedTimeOfferEventID = -1;
            // Stored strings are kept per save slot by adding the slot number to the key prefix,
            // so clearing one slot leaves the others as they are.
            GoeCryptPlayerPrefs.Instance.SetStringCrypt("ltotcnot" + GoeUserStatusManager.Instance.SelectSlot.ToString(), string.Empty);
        }
        
        if(CheckNewUserEvent(tdata))
        {
        }
        else
        {
            NewUserEventID = -1;
            GoeCryptPlayerPrefs.Instance.SetStringCrypt("nutcnot" + GoeUserStatusManager.Instance.SelectSlot.ToString(), string.Empty);
        }
        
        // A single Flash covers both possible clears above, instead of one per event.
        if(NewUserEventID == -1 || LimitedTimeOfferEventID == -1)
            GoeCryptPlayerPrefs.Instance.Flash();
            
        if((NewUserEventID == -1) && (LimitedTimeOfferEventID == -1))
        {
            // With neither event running, the icon asset bundle is never loaded.
            yield break;
        }
        
        // The atlas is published to GoeDynamicStatusManager before any button is set up, so
        // SetTreasureChallengeButton can draw its icon from it.
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, "P_TreasureChallengeIcon", false));
        GameObject AtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, "P_TreasureChallengeIcon") as GameObject;
        GoeDynamicStatusManager.Instance.TreasureChallengeButtonAtlas = AtlasPrefab.GetComponent<UIAtlas>();
        
        if(NewUserEventID != -1)
        {
            // An index of 7 means all seven achievements in the row are cleared, so the new-user
            // event counts as finished and its ID drops to -1. The limited-time button below is
            // shown at any index, including 7.
            NewUserEventAchievementIndex = CheckNowIndex(tdata, NewUserEventID);
            if(NewUserEventAchievementIndex < 7)
            {
                NewUserTreasureButton.SetActive(true);
                NewUserButtonScr.SetTreasureChallengeButton(NewUserEventID, (int)NorvaLix.EventType.EventTreasure2, NewUserEventAchievementIndex);
            }
            else
            {
                NewUserEventID = -1; 
            }
        }
        
        if(LimitedTimeOfferEventID != -1)
        {
            LimitedTimeOfferTrasureButton.SetActive(true);
            LimitedTimeOfferEventAchievementIndex = CheckNowIndex(tdata, LimitedTimeOfferEventID);
            LimitedTimeOfferButtonScr.SetTreasureChallengeButton(LimitedTimeOfferEventID, (int)NorvaLix.EventType.EventTreasure3, LimitedTimeOfferEventAchievementIndex);
        }
    }
    
    /// <summary>
    /// Passes only when the tutorial-finished flag is 1, the offer list is not empty, a matching
    /// table row exists, and the current time lies in that row's period. When the first ID in the
    /// offer list differs from the one saved for this slot, the offer counts as new: the slot's
    /// stored notification string is cleared, the new ID is saved, and both are flushed at once.
    /// </summary>
    private bool CheckHoldingLimitedTimeOfferEvent(GoeTableData tdata)
    {
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) != 1) {
            return false;
        }
        if(GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList.Count <=0)
            return false;
        
        //IDが存在するか調べる
        LimitedTimeOfferEventID = ExamineTheRelevantData(tdata, GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList, (int)NorvaLix.EventType.EventTreasure3);
        if(LimitedTimeOfferEventID == -1)
            return false;
            
        //有効期限を見る
        if(!CheckPeriodDetermination(tdata, LimitedTimeOfferEventID))
            return false;
            
        //前回バナーがあったか
        int NewLimitedTimeID = (int)GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList[0];
        int LastLimitedTimeID = GoeCryptPlayerPrefs.Instance.GetIntCrypt("ltotcoaid" + GoeUserStatusManager.Instance.SelectSlot.ToString(), 0);
        if(NewLimitedTimeID != LastLimitedTimeID)
        {
            GoeCryptPlayerPrefs.Instance.SetStringCrypt("ltotcnot" + GoeUserStatusManager.Instance.SelectSlot.ToString(), string.Empty);
            GoeCryptPlayerPrefs.Instance.SetIntCrypt("ltotcoaid" + GoeUserStatusManager.Instance.SelectSlot.ToString(), NewLimitedTimeID);
            GoeCryptPlayerPrefs.Instance.Flash();
        }
        
        return true;
    }
    
    /// <summary>
    /// Same gate as the limited-time check, but with no period test and no comparison against a
    /// saved ID.
    /// </summary>
    private bool CheckNewUserEvent(GoeTableData tdata)
    {
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) != 1) {
            return false;
        }
        if(GoeDynamicStatusManager.Instance.NewUserTreausreChallengeAchievementIDList.Count <=0)
            return false;
        
        //IDが存在するか調べる
        NewUserEventID = ExamineTheRelevantData(tdata, GoeDynamicStatusManager.Instance.NewUserTreausreChallengeAchievementIDList, (int)NorvaLix.EventType.EventTreasure2);
        if(NewUserEventID == -1)
            return false;
        
        return true;
    }
    
    /// <summary>
    /// Returns the id of the first row in table order whose mflg is non-zero, whose type equals
    /// ttype and whose aID1 appears anywhere in aIDlist; otherwise it returns -1. For example, with
    /// the list [500, 501], a row with mflg 1, the right type and aID1 500 matches, while the same
    /// row with mflg 0 is skipped. Only the aID1 column is compared.
    /// </summary>
    private int ExamineTheRelevantData(GoeTableData tdata, ArrayList aIDlist, int ttype)
    {
        int retval = -1;
        for(int i = 0; i < tdata.GetDataCount(); i++)
        {
            int flg = tdata.GetIntFromIndex(i, "mflg");
            if(flg == 0)
                continue;
            
            int type = tdata.GetIntFromIndex(i, "type");
            if(type != ttype)
                continue;
            
            int aID = tdata.GetIntFromIndex(i, "aID1");
            for(int j = 0; j < aIDlist.Count; j++)
            {
                int tmpid = (int)aIDlist[j];
                if(tmpid != aID)
                    continue;
                    
                retval = tdata.GetIntFromIndex(i, "id");
                break;
            }
            if(retval != -1)
                break;
        }
        return retval;
    }
    
    /// <summary>
    /// Both bounds are inclusive, so a current time equal to start or end still passes.
    /// DateTime.Parse throws if either date string cannot be parsed.
    /// </summary>
    private bool CheckPeriodDetermination(GoeTableData tdata, int id)
    {
        DateTime nowUtcTime = GoeGenericFunction.Instance.GetOffsetNowClientTime();
        
        long now = 0;
        long start = 0;
        long end = 0;
        
        string startstr = tdata.GetStringFromId(id, "start_date");
        string endstr = tdata.GetStringFromId(id, "end_date");
        
        DateTime startTime = System.DateTime.Parse(startstr);
        DateTime endTime = System.DateTime.Parse(endstr);
        
        // The same tick offset is subtracted from all three values, and dividing by 10,000,000
        // ticks per second gives whole seconds on one base. Only their order matters for the
        // comparison.
        start = (startTime.Ticks - 621355968000000000L) / 10000000;
        end = (endTime.Ticks - 621355968000000000L) / 10000000;
        now = (nowUtcTime.Ticks - 621355968000000000L) / 10000000;
        
        if (now < start || now > end)
            return false;
        
        return true; 
    }
    
    /// <summary>
    /// Walks aID1 to aID7 of the row and stops at the first achievement not in the user's clear
    /// list, so the result counts only the leading cleared ones. For example, if aID1 and aID2 are
    /// cleared and aID3 is not, the result is 2, even when aID4 is cleared. If all seven are
    /// cleared, it returns 7.
    /// </summary>
    private int CheckNowIndex(GoeTableData tdata, int tabledataID)
    {
        //表示していいAchievementID見つける
        int idx = 0;
        for (int i = 1; i <= 7; i++)
        {
            int aID = tdata.GetIntFromId(tabledataID, "aID" + i.ToString());
            
            //未クリアなら
            if (GoeUserStatusManager.Instance.GetClearAchievementList().IndexOf(aID) == -1)
                break;
            idx = i;
        }
        return idx;
    }
    
    /// <summary>
    /// The return binds to the inner if. A successful claim skips the popup here, because
    /// FinCheckGetItemCategory opens it after the server answers; a failed precheck or nowCanOpen
    /// false opens the list popup at once.
    /// </summary>
    public void TapTreasureChallengeButton(int type, bool nowCanOpen)
    {
        TapType = type;
        if(nowCanOpen)
            if(PostOpenTreasureChallenge())
                return;
            
        sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.TC_LIST_POPUP, NorvaLix.STAGE_PHASE.TC_LIST_POPUP);
    }
    
    /// <summary>
    /// The achievement ID comes from the dynamic ID list at the current index, not from the row's
    /// aID columns. It returns false with nothing changed when the index is outside 0 to 6 or the
    /// list is too short.
    /// </summary>
    private bool PostOpenTreasureChallenge()
    {
        int AID = 0;
        if(TapType == (int)NorvaLix.EventType.EventTreasure2)
        {
            if(NewUserEventAchievementIndex < 0 || NewUserEventAchievementIndex >= 7)
                return false;
            if(GoeDynamicStatusManager.Instance.NewUserTreausreChallengeAchievementIDList.Count <= NewUserEventAchievementIndex)
                return false;
            AID = (int)GoeDynamicStatusManager.Instance.NewUserTreausreChallengeAchievementIDList[NewUserEventAchievementIndex];
        }
        else
        {
            if(LimitedTimeOfferEventAchievementIndex < 0 || LimitedTimeOfferEventAchievementIndex >= 7)
                return false;
            if(GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList.Count <= LimitedTimeOfferEventAchievementIndex)
                return false;
            AID = (int)GoeDynamicStatusManager.Instance.LimitedTimeOfferTreausreChallengeAchievementIDList[LimitedTimeOfferEventAchievementIndex];
        }
        // Item info is captured before the achievement is added to the local clear list and before
        // the request is sent; the local list is updated without waiting for the server reply.
        CheckGetItemInfo(AID);
        GoeUserStatusManager.Instance.SetClearAchievementList(AID);
        CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(OnResponseOK);
        GalreBexVariable.Instance.AchievementClear(AID.ToString(), callBack);
        return true;
    }
    
    /// <summary>
    /// Reads item_id_1 of the achievement as the reward. For a category 0 item already held at or
    /// above MaxNPCDoubleCount, CheckNPCMAX may return a different item ID to use instead.
    /// GetNewFlag is true when the user has no inventory entry for the final ID.
    /// </summary>
    private void CheckGetItemInfo(int aID)
    {
        GoeTableData AchievementTable = GoeDataTableManager.Instance.GetTableData("mst_achievements");
        GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
        
        int itemID = AchievementTable.GetIntFromId(aID, "item_id_1");
        
        if (itemTable.GetIntFromId(itemID,"category") == 0)
        {
            int num = GoeUserStatusManager.Instance.GetItemNumInfo(itemID);
            bool IsGetMAX = false;
            if (num >= GoeDynamicStatusManager.Instance.MaxNPCDoubleCount)
            {
                itemID = GoeGenericFunction.Instance.CheckNPCMAX(itemID, aID, out IsGetMAX);
            }
        }
        GetItemID = itemID;
        GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(itemID);
        if (itemInfo == null)
            GetNewFlag = true;
        else
            GetNewFlag = false;
    }
    
    /// <summary>
    /// Codes other than s_OK are ignored here, so no popup or effect follows a failed claim.
    /// </summary>
    void OnResponseOK(GalreBex.ErrorCode eCode)
    {
        // On success, newly cleared quest IDs are recorded and ClearAchievementList is re-sorted
        // with the salaries comparer before the next server step is requested.
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            GoeQuestAchievementManagerParamater.Instance.CheckGetCharaAchievement();
            GoeQuestAchievementManagerParamater.Instance.CheckAchivementGroupClear();

            int[] ary = GoeQuestAchievementManagerParamater.Instance.LoadNewQuestIDList();
            if(ary != null)
            {
                for(int i = 0; i < ary.Length; i++)
                {
                    GoeDynamicStatusManager.Instance.SetClearAchievementID(ary[i]);
                }
                    
                GoeAcievementSalariesSortAscendingOrderClass comparer = new GoeAcievementSalariesSortAscendingOrderClass();
                GoeDynamicStatusManager.Instance.ClearAchievementList.Sort(comparer);
            }
            
            CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(FinCheckGetItemCategory);
            GoeQuestAchievementManagerParamater.Instance.CheckGetItemCategory_PossessionNumber(callBack);
        }
    }
    
    /// <summary>
    /// Runs only after the second server step succeeds. Each entry in ClearAchievementList whose ID
    /// is not yet in ClearAchievementIDList queues one ACHIEVEMENT_CLEAR task and is then added to
    /// that list, so a later pass never queues it again.
    /// </summary>
    private void FinCheckGetItemCategory(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            GoeQuestAchievementManagerParamater.Instance.ClearNewQuestSaveDataAll();
            
            if (GoeDynamicStatusManager.Instance.ClearAchievementList.Count != 0)
            {
                int achievementNum = GoeDynamicStatusManager.Instance.ClearAchievementList.Count;
                for (int i = 0; i < achievementNum; ++i)
                {
                    GoeAcievementSalariesClass salary = (GoeAcievementSalariesClass)GoeDynamicStatusManager.Instance.ClearAchievementList[i];
                    if (GoeDynamicStatusManager.Instance.ClearAchievementIDList.IndexOf(salary.AcievementID) == -1)
                    {
                        sManager.SetTask(NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR);
                        
                        GoeDynamicStatusManager.Instance.ClearAchievementIDList.Add(salary.AcievementID);
                    }
                }
            }
            
            sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.TC_LIST_POPUP, NorvaLix.STAGE_PHASE.TC_LIST_POPUP);
            
            //アイテム獲得演出
            GameObject go = Instantiate(newItemGetPrefab);
            if (go != null)
            {
                ItemGetEndPerform = true;
                
                go.transform.parent = sManager.TreasureChallengeSystemPopUp.gameObject.transform;
                go.transform.localPosition = new Vector3(0, 0, -1550f);
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
                
                GoeNewItemGet itemGet = go.GetComponent<GoeNewItemGet>();
                if (itemGet != null)
                {
                    List<GoeItemGetInfo> SubItemList = new List<GoeItemGetInfo>();
                    GoeItemGetInfo info = new GoeItemGetInfo(GetItemID, GetNewFlag);
                    SubItemList.Add(info);
                    // The effect calls back ItemGetPerformEnd by name on this gameObject, so
                    // renaming that method stops ItemGetEndPerform from ever returning to false.
                    itemGet.SetFinishEventReceiver(gameObject, "ItemGetPerformEnd");
                    itemGet.Rank6OverEfcPosZH = -14;
                    itemGet.Init(SubItemList, true, true, true);
                }
            }
            
            //ボタンの配置を次に解放するものに変える
            SetNextOpenTime();
            
            //メニューのパラメーター更新
            sManager.MenuPanelController.UpdateParamaterMini();
        }
    }
    
    /// <summary>
    /// Refreshes only the event named by TapType. It clears that event's stored notification
    /// string, reruns its check, and recomputes the index. The new-user button hides once the index
    /// reaches 7, while the limited-time button stays visible whenever its event check passes.
    /// </summary>
    private void SetNextOpenTime()
    {
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mst_treasure_system_datas");
        if(TapType == (int)NorvaLix.EventType.EventTreasure2)
        {
            GoeCryptPlayerPrefs.Instance.SetStringCrypt("nutcnot" + GoeUserStatusManager.Instance.SelectSlot.ToString(), string.Empty);
            GoeCryptPlayerPrefs.Instance.Flash();
            
            if(!CheckNewUserEvent(tdata))
            {
                NewUserEventID = -1;
                NewUserTreasureButton.SetActive(false);
            }
            
            if(NewUserEventID != -1)
            {
                NewUserEventAchievementIndex = CheckNowIndex(tdata, NewUserEventID);
                if(NewUserEventAchievementIndex >= 7)
                {
                    NewUserEventID = -1;
                    NewUserTreasureButton.SetActive(false);
                }
                else
                {
                    NewUserTreasureButton.SetActive(true);
                    NewUserButtonScr.SetTreasureChallengeButton(NewUserEventID, (int)NorvaLix.EventType.EventTreasure2, NewUserEventAchievementIndex);
                }
            }
        }
        else
        {
            GoeCryptPlayerPrefs.Instance.SetStringCrypt("ltotcnot" + GoeUserStatusManager.Instance.SelectSlot.ToString(), string.Empty);
            GoeCryptPlayerPrefs.Instance.Flash();
            
            if(!CheckHoldingLimitedTimeOfferEvent(tdata))
            {
                LimitedTimeOfferEventID = -1;
                LimitedTimeOfferTrasureButton.SetActive(false);
            }
            
            if(LimitedTimeOfferEventID != -1)
            {
                LimitedTimeOfferTrasureButton.SetActive(true);
                LimitedTimeOfferEventAchievementIndex = CheckNowIndex(tdata, LimitedTimeOfferEventID);
                LimitedTimeOfferButtonScr.SetTreasureChallengeButton(LimitedTimeOfferEventID, (int)NorvaLix.EventType.EventTreasure3, LimitedTimeOfferEventAchievementIndex);
            }
        }
    }

    /// <summary>
    /// Called by name through SetFinishEventReceiver when the item-get effect ends.
    /// </summary>
    private void ItemGetPerformEnd()
    {
        ItemGetEndPerform = false;
    }
    
    /// <summary>
    /// Returns NewUserEventID for EventTreasure2 and LimitedTimeOfferEventID for any other TapType,
    /// so the result can be -1 if that event has ended.
    /// </summary>
    public int GetTreasureChallegeDataID()
    {
        int retval = 0;
        if(TapType == (int)NorvaLix.EventType.EventTreasure2)
            retval = NewUserEventID;
        else
            retval = LimitedTimeOfferEventID;
        return retval;
    }
    
    public int GetTreasureChallegeType()
    {
        return TapType;
    }
    
    public int GetTreasureChallegeAchievemetIndex()
    {
        int retval = 0;
        if(TapType == (int)NorvaLix.EventType.EventTreasure2)
            retval = NewUserEventAchievementIndex;
        else
            retval = LimitedTimeOfferEventAchievementIndex;
        return retval;
    }
    
    public void InitTreasureChallengeButtonRotation()
    {
        NewUserButtonScr.InitButtonRotation();
        LimitedTimeOfferButtonScr.InitButtonRotation();
    }
    
    /// <summary>
    /// True while either event ID is not -1.
    /// </summary>
    public bool CheckInSessionTreasureChallenge()
    {
        if(NewUserEventID != -1 || LimitedTimeOfferEventID != -1)
            return true;
        else
            return false;
    }
    
    /// <summary>
    /// Appends seven fixed achievement IDs to the new-user list; every call adds them again, so
    /// repeated calls leave duplicates.
    /// </summary>
    private void SetDebugData()
    {
        int[] id = {10200000, 10200001, 10200002, 10200003, 10200004, 10200005, 10200006};
        for(int i = 0; i < id.Length; i++)
            GoeDynamicStatusManager.Instance.NewUserTreausreChallengeAchievementIDList.Add(id[i]);
    }
}
