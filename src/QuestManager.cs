/*
 * Tracks quest progress for the selected save slot. UpdateQuestList splits the "mst_quests" table
 * into cleared IDs, which come from the caller, and processing IDs, which are quests that are open
 * but not yet cleared. CheckQuestNewClearedByCondition tests a reported game value against every
 * uncleared quest's completion condition. It saves newly met quest IDs to PlayerPrefs under a
 * slot-specific key and unlocks matching Google Play Games achievements.
 * RequestUpdateQuestListData sends the stored list to the server, and a success keeps only the
 * entries whose mPopupFlag is 1. A stored list that holds only -1 marks an empty list, and
 * LoadNewQuestIDList reads it back as null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;
/// <summary>
/// クエスト管理
/// </summary>
public class OldQuestManager : MonoBehaviour
{
    //インスタンス
    private static GoeQuestAchievementManager instance;
    public static string NewQuestIDList = "NewQuestIDList";

    //シングルトン化
    public static GoeQuestAchievementManager Instance
    {
        get
        {
            // Returns null outside play mode. Otherwise it finds the first object of the type in
            // the scene and caches it.
            if (!Application.isPlaying) { return null; }
            if (instance == null) {
                instance = FindObjectOfType(typeof(GoeQuestAchievementManager)) as GoeQuestAchievementManager;
            }
            return instance;
        }
    }

    void Awake()
    {
    }

    /// <summary>
    /// Both lists are rebuilt and sorted in ascending order by UpdateQuestList.
    /// CheckQuestNewClearedByCondition reads clearedQusetList to skip quests that are already
    /// cleared.
    /// </summary>
    public List<int> clearedQusetList;
    public List<int> processingQusetList;

    public void UpdateQuestList(System.Collections.ArrayList pClearedQuestIDList)
    {
        //ID順に入っているはず

        if(this.clearedQusetList == null) {
            this.clearedQusetList = new List<int>();
        }
        if(processingQusetList == null) {
            processingQusetList = new List<int>();
        }
        // Both lists are emptied on every call, so nothing from an earlier update remains.
        processingQusetList.Clear();
        clearedQusetList.Clear();
        int playerLevel = GoeUserStatusManager.Instance.GetLevel();
        Hashtable tempClearedQuestTable = new Hashtable();
        tempClearedQuestTable.Clear();
        for(int i = 0; i < pClearedQuestIDList.Count; i++){
            // Each entry is unboxed as an int. IDs of zero or below are skipped.
            int clearQuestID = (int)pClearedQuestIDList[i];
            if (clearQuestID <= 0) {
                continue;
            }
            // Keys equal values here, so the later ContainsValue checks amount to a membership
            // test. A repeated ID makes Hashtable.Add throw an ArgumentException.
            tempClearedQuestTable.Add(clearQuestID, clearQuestID);//調べるのが早そう
            clearedQusetList.Add(clearQuestID);
        }
        //isValidなIDListを取得する
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_quests");
        List<int> validIDList = new List<int>();//ValidQuestID
        for(int i = 0; i < tableData.GetDataCount(); i++) {
            int questID = tableData.GetIntFromIndex(i, "quest_id");
            if (questID <= 0) {
                continue;
            }
            int openConLevel = tableData.GetIntFromIndex(i, "mOpenConditionLevel");
            int openConClearQuestID = tableData.GetIntFromIndex(i, "mOpenConditionClearQuestID");
            // A quest is open when the player level reaches mOpenConditionLevel and its
            // prerequisite quest is cleared, or the prerequisite is 0. For example, at level 10 a
            // quest needing level 5 and quest 12 is open only if 12 is in the cleared set.
            if(playerLevel >= openConLevel) {
                if(tempClearedQuestTable.ContainsValue(openConClearQuestID) || openConClearQuestID == 0) {
                    validIDList.Add(questID);
                }
            }
        }
        
        // Processing means open minus cleared. Open {1,2,3} with cleared {1} gives processing
        // {2,3}.
        for(int i = 0; i < validIDList.Count; i++) {
            int validID = validIDList[i];
            if(!tempClearedQuestTable.ContainsValue(validID)) {
                processingQusetList.Add(validID);
            }
        }
        Debug.Log(" processingQusetList=" + processingQusetList.Count + " || clearedQusetList=" + clearedQusetList.Count + " || validIDList=" + validIDList.Count);
        processingQusetList.Sort();
        clearedQusetList.Sort();
    }

    /// <summary>
    /// Whether or not to exceed the threshold when a specified quest is met.
    /// </summary>
    /// <returns><c>true</c>, if specified quest was met, <c>false</c> otherwise.</returns>
    /// <param name="pCondition">P condition.</param>
    /// <param name="pConditionValue">P condition value.</param>
    /// <param name="pCompareType">P compare type.</param>
    public bool CheckQuestNewClearedByCondition(QuestAchievementCondition pCondition, int pConditionValue, CompareType pCompareType)
    {
        // Built from clearedQusetList as last set by UpdateQuestList, so that call determines
        // which quests count as already cleared.
        Hashtable tepmClearedQuestTable = new Hashtable();
        tepmClearedQuestTable.Clear();
        for(int i = 0;i < clearedQusetList.Count;i++) {
            int clearQuestID = clearedQusetList[i];
            tepmClearedQuestTable.Add(clearQuestID, clearQuestID);//ここで探す
        }
        
        bool isNew = false;//새로 쌓인 퀘스트가 있는가
        
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_quests");
        
        Hashtable newClearedQuestIDTable = new Hashtable();//プリフェに保存する用
        
        for(int i = 0;i < tableData.GetDataCount();i++) {
            bool isCleared = false;
            int questID = tableData.GetIntFromIndex(i, "quest_id");
            if (questID <= 0) {
                continue;
            }
           
            // Only quests that are not already cleared can be reported as newly cleared.
            if(!tepmClearedQuestTable.Contains(questID)) {
                int messageID = tableData.GetIntFromIndex(i, "mAchievementText");
                int qCondID = tableData.GetIntFromIndex(i, "mCompletedConditionID");
                int qCondValue = tableData.GetIntFromIndex(i, "mCompletedConditionValue");
                // A row matches when its mCompletedConditionID equals pCondition, or when
                // pCondition is All. The reported value is always the left operand. For example,
                // MoreThanAndEqual with value 5 clears rows whose mCompletedConditionValue is 5 or
                // less. Any other compare type leaves isCleared false.
                if(pCondition == (QuestAchievementCondition)qCondID || pCondition == QuestAchievementCondition.All) {
                    if(pCompareType == CompareType.Equal && pConditionValue == qCondValue) {
                        isCleared = true;
                    } else if(pCompareType == CompareType.MoreThan && pConditionValue > qCondValue) {
                        isCleared = true;
                    } else if(pCompareType == CompareType.LessThan && pConditionValue < qCondValue) {
                        isCleared = true;
                    } else if(pCompareType == CompareType.MoreThanAndEqual && pConditionValue >= qCondValue) {
                        isCleared = true;
                    } else if(pCompareType == CompareType.LessThanAndEqual && pConditionValue <= qCondValue) {
                        isCleared = true;
                    }
                }

                if(isCleared) {//新規クリア
                    QuestTableData qtd = new QuestTableData();
                    qtd.questID = questID;
                    qtd.questMessageID = messageID;
                    qtd.questConditionID = qCondID;
                    qtd.questConditionValue = qCondValue;
                    // If the table holds repeated rows for one quest ID, only the first matching
                    // row is kept.
                    if(!newClearedQuestIDTable.ContainsKey(questID)) {
                        newClearedQuestIDTable.Add(questID, qtd);
                    }
                    //サーバーに送るのはID
                    isNew = true;//새로 쌓인 퀘스트가 있는가
                }
            }
                        
            //GPGS
            string mGpgsId = tableData.GetStringFromIndex(i, "mGpgsId");
            if (!string.IsNullOrEmpty(mGpgsId) && mGpgsId != "-") {
                int messageID = tableData.GetIntFromIndex(i, "mAchievementText");
                int qCondID = tableData.GetIntFromIndex(i, "mCompletedConditionID");
                int qCondValue = tableData.GetIntFromIndex(i, "mCompletedConditionValue");
                if (pCondition == (QuestAchievementCondition)qCondID || pCondition == QuestAchievementCondition.All) {
                    if (pCompareType == CompareType.Equal && pConditionValue == qCondValue) {
                        isCleared = true;
                    } else if (pCompareType == CompareType.MoreThan && pConditionValue > qCondValue) {
                        isCleared = true;
                    } else if (pCompareType == CompareType.LessThan && pConditionValue < qCondValue) {
                        isCleared = true;
                    } else if (pCompareType == CompareType.MoreThanAndEqual && pConditionValue >= qCondValue) {
                        isCleared = true;
                    } else if (pCompareType == CompareType.LessThanAndEqual && pConditionValue <= qCondValue) {
                        isCleared = true;
                    }
                }

                if (isCleared) {//새로운 달성
                    //구글 플레이 도전과제  달성
                    GoeLogManager.Instance.Log("Call GPGS UnlockAchievement:" + mGpgsId + " " + GoeDataTableManager.Instance.GetText(messageID));
                    GoeGooglePlayGameServiceManager.Instance.UnlockAchievement(mGpgsId);
                }
            }
        }//end tableData loop
        // Runs even when nothing new was met. With an empty table it rewrites the stored list
        // unchanged, or writes {-1} if no list is stored.
        SaveNewQuestMessageIDList(ref newClearedQuestIDTable);
        
        // True when at least one uncleared quest met its condition in this call. Achievement
        // unlocks do not affect the result.
        return isNew;

    }

    /// <summary>
    /// Upgradeできている時にコール必要
    /// </summary>
    /// <returns><c>true</c>, if quest new cleared_ upgrade was checked, <c>false</c> otherwise.</returns>
    /// <param name="pCondition">P condition.</param>
    /// <param name="pConditionValue">P condition value.</param>
    public bool CheckQuestNewCleared_Upgrade(QuestAchievementCondition pCondition, int pConditionValue)
    {
        bool isNew = false;
        // Only the upgrade conditions 602 to 608 are checked, always with MoreThanAndEqual. Any
        // other condition returns false and writes nothing to storage.
        switch(pCondition) {
        case QuestAchievementCondition.UpgradeItemTimes:
        case QuestAchievementCondition.UpgradeRareItemStar1:
        case QuestAchievementCondition.UpgradeRareItemStar2:
        case QuestAchievementCondition.UpgradeRareItemStar3:
        case QuestAchievementCondition.UpgradeRareItemStar4:
        case QuestAchievementCondition.UpgradeRareItemStar5:
        case QuestAchievementCondition.UpgradeRareItemStar6:
            isNew = CheckQuestNewClearedByCondition(pCondition, pConditionValue, CompareType.MoreThanAndEqual);
            break;
        default:
            break;
        }
        return isNew;
    }
    
    /// <summary>
    /// 合成の成功失敗にかかわらずコールに注意
    /// </summary>
    private void SaveNewQuestMessageIDList(ref Hashtable pNewClearedQuestIDTable)
    {
        // Stored IDs keep their order, and new IDs not already stored are appended. Stored {3,7}
        // plus new {7,9} gives {3,7,9}. The appended IDs follow Hashtable.Values enumeration
        // order, which is not sorted.
        int[] curIDList = LoadNewQuestIDList();//保存されていない場合はnull
        Hashtable tepmData = new Hashtable();
        List<int> resultIDArr = new List<int>();
        if(curIDList != null) {
            for(int i = 0;i < curIDList.Length;i++) {
                int id = curIDList[i];
                tepmData.Add(id, id);
                resultIDArr.Add(id);
            }
        }
        
        foreach(QuestTableData data in pNewClearedQuestIDTable.Values) {
            int newID = data.questID;
            if (newID <= 0) {
                continue;
            }
            if(!tepmData.Contains(newID)) {
                resultIDArr.Add(newID);
            }
        }

        // An empty result is written as {-1}, which LoadNewQuestIDList reads back as null.
        if(resultIDArr.Count == 0) {
            resultIDArr.Add(-1);//初回アクセス時を判定(default-1)
        }
        // The key is the prefix joined with SelectSlot, so each save slot keeps its own list.
        PlayerPrefsX.SetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot, resultIDArr.ToArray());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 保存してある情報を取得する("NewQuestIDList")
    /// </summary>
    /// <returns> len(n) int array</returns>
    public int[] LoadNewQuestIDList()
    {
        int[] array = PlayerPrefsX.GetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot);
        // Returns null for an empty array and for one whose first element is -1. Callers treat
        // null as having nothing stored.
        if (array.Length > 0 && array[0] != -1) {
            return array;
        } else {
            return null;
        }
        
    }

    public void ClearNewQuestSaveDataAll()
    {
        string key = GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot;
        // When the key is absent, nothing is deleted and no save happens.
        if (PlayerPrefs.HasKey(key)) {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }
    }

    public void RemoveNewQuestSaveDataByMessageID(int questID)
    {
        int[] curQuestIDList = LoadNewQuestIDList();//保存されていない場合はnull
        if(curQuestIDList == null) {
            Debug.LogError("No quest id :" + questID + "to remove.");
            return;
        }
        List<int> removeFlag = new List<int>();
        // Removes every occurrence of questID and keeps the other IDs in order. If the list was
        // not stored, it logs an error and writes nothing.
        for(int i = 0; i < curQuestIDList.Length; i++) {
            if(questID != curQuestIDList[i]) {
                removeFlag.Add(curQuestIDList[i]);
            }
        }
        // Removing the last ID writes {-1}, so the list then loads as null.
        if(removeFlag.Count == 0) {
            removeFlag.Add(-1);//不要かも
        }
        Debug.Log("-----------removeFlag  " + removeFlag.ToArray());
        PlayerPrefsX.SetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot, removeFlag.ToArray());
        PlayerPrefs.Save();
    }

    public void RemoveNewQuestSaveDataNotPopup()
    {
        int[] curQuestIDList = LoadNewQuestIDList();
        if (curQuestIDList == null) {
            return;
        }

        GoeTableData questTableData = GoeDataTableManager.Instance.GetTableData("mst_quests");
        List<int> retainQuestIDList = new List<int>();

        for (int i = 0; i < curQuestIDList.Length; i++) {
            int questID = curQuestIDList[i];
            // Keeps an ID only if its row exists and its mPopupFlag is 1. IDs with no row or any
            // other flag value are dropped. Stored {4,9} with flags 1 and 0 becomes {4}.
            if (questTableData.ContainsId(questID) &&
                questTableData.ContainsKey("mPopupFlag") && 
                questTableData.GetIntFromId(questID, "mPopupFlag") == 1) {
                retainQuestIDList.Add(curQuestIDList[i]);
            }
        }

        if (retainQuestIDList.Count == 0) {
            retainQuestIDList.Add(-1);//不要かも
        }

        Debug.Log("RemoveNewQuestSaveDataNotPopup: remove not popup quest >> remaining list = " + retainQuestIDList.ToArray());
        PlayerPrefsX.SetIntArray(GoeQuestAchievementManagerParamater.NewQuestIDList + GoeUserStatusManager.Instance.SelectSlot, retainQuestIDList.ToArray());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// リクエストしたクエスト情報をセーブする。
    /// </summary>
    /// <param name="cb">Cb.</param>
    public void RequestUpdateQuestListData(CallBack.NetWorkCallBack cb)
    {
        // When no list is stored, nothing is sent and no callback runs.
        int[] questIDArr = LoadNewQuestIDList();//保存されていない場合はnull
        
        if(questIDArr != null) {
            int maxID = questIDArr[0];
            string postDataStr = string.Empty;
            for(int i = 0; i < questIDArr.Length; i++) {
                // Joins the IDs with commas and no trailing comma, so {3,7,9} becomes "3,7,9".
                postDataStr += questIDArr[i];
                if(i != questIDArr.Length - 1) {
                    postDataStr += ",";
                }

                if(maxID < questIDArr[i]) {
                    maxID = questIDArr[i];
                }
            }
            Debug.Log("Update Quest PostDataStr=" + postDataStr);
            
            // A caller's callback replaces OnResponseOK, so the stored list is pruned only when cb
            // is null.
            if(cb != null) {
                GalreBexVariable.Instance.UpdateQuestListData(postDataStr, cb);//リクエスト
            } else {
                CallBack.NetWorkCallBack netWorkCallBackID = OnResponseOK;
                GalreBexVariable.Instance.UpdateQuestListData(postDataStr, netWorkCallBackID);
            }
           
        }
    }

    private void OnResponseOK(GalreBex.ErrorCode eCode)
    {
        // Any error code leaves the stored list as it is, so the same IDs are sent again on the
        // next request.
        if(eCode == GalreBex.ErrorCode.s_OK) {
            RemoveNewQuestSaveDataNotPopup();
        }
    }

    /// <summary>
    /// API NetWork Call Back function.
    /// ローカルにあるクリアした情報をユーザーデータに反映する
    /// </summary>
    /// <param name="eCode">E code.</param>
    private void UpdateClearedQuestListLocal(GalreBex.ErrorCode eCode)
    {
        // Logs success only when the response data is valid. It changes no state.
        if(eCode == GalreBex.ErrorCode.s_OK) {
            //response data get
            if(GoeDynamicStatusManager.Instance.questListData != null && GoeDynamicStatusManager.Instance.questListData.IsValid()) {
                Debug.Log("Update Cleared Quest List is Sucessful");
            }
        }
    }

    /// <summary>
    /// Compare type.
    /// </summary>
    public enum CompareType
    {
        //int型でdefaultenumにする
        Equal,
        /// <summary>
        /// In every member the reported value is the left side and the table value the right, so
        /// MoreThan means reported value greater than mCompletedConditionValue.
        /// </summary>
        MoreThan,
        LessThan,
        MoreThanAndEqual,
        LessThanAndEqual,
    }
    
    public enum QuestAchievementCondition
    {
        /// <summary>
        /// All matches every row, whatever its condition ID.
        /// </summary>
        All = -1,
        /// <summary>
        /// These numbers are compared with the table's mCompletedConditionID after a cast, so they
        /// must match the values in the table.
        /// </summary>
        DefeatMonsterBoss = 101,//Boss討伐数
        FirstBattleMonsterMVPBoss = 102,//Boss戦に初挑戦
        DefeatMonsterMVPBoss = 103,//Boss撃破数
        DefeatRareMonsterTimes = 104,//Lucky Monster撃破数
        ClearAreaAllStage = 201,
        ClaerAreaAllStageStart3 = 202,
        ClaerStageCount = 203,
        ClearAreaAllRank10 = 204,
        ClaerAreaAllStageRank10Start3 = 205,
        
        BattlePuntTimes = 301,//Red Ufoクリック回数
        
        GetCoinNumber = 401,//コイン取得量
        GetGoldenBoxNumber = 402,//Gold箱取得量
        GetGemBoxNumber = 403,//Dia箱取得量
        
        UserLevel = 500,//プレイヤーレベル
        Member1Level = 501,
        Member2Level = 502,
        Member3Level = 503,
        Member4Level = 504,
        Member5Level = 505,
        Member6Level = 506,
        Member7Level = 507,
        Member8Level = 508,
        Member9Level = 509,
        Member10Level = 510,
        Member11Level = 511,
        Member12Level = 512,
        Member13Level = 513,
        Member14Level = 514,
        Member15Level = 515,
        Member16Level = 516,
        Member17Level = 517,
        Member18Level = 518,
        Member19Level = 519,
        Member20Level = 520,
        Member21Level = 521,
        Member22Level = 522,
        Member23Level = 523,
        Member24Level = 524,
        Member25Level = 525,
        Member26Level = 526,
        Member27Level = 527,
        Member28Level = 528,
        Member29Level = 529,
        
        ItemMaxTimes = 601,
        /// <summary>
        /// This group, 602 to 608, is the set that CheckQuestNewCleared_Upgrade accepts.
        /// </summary>
        UpgradeItemTimes = 602,//upgrade
        UpgradeRareItemStar1 = 603,//強化
        UpgradeRareItemStar2 = 604,
        UpgradeRareItemStar3 = 605,
        UpgradeRareItemStar4 = 606,
        UpgradeRareItemStar5 = 607,
        UpgradeRareItemStar6 = 608,

        //スキル
        SkillLevel1 = 701,
        SkillLevel2 = 702,
        SkillLevel3 = 703,
        SkillLevel4 = 704,
        SkillLevel5 = 705,
        SkillLevel6 = 706,
        SkillLevel7 = 707,
        SkillLevel8 = 708,
        SkillLevel9 = 709,
        SkillLevel10 = 710,
        SkillLevel11 = 711,
        SkillLevel12 = 712,
        SkillLevel13 = 713,
        SkillLevel14 = 714,
        SkillLevel15 = 715,
        SkillLevel16 = 716,
        SkillLevel17 = 717,
        SkillLevel18 = 718,
        SkillLevel19 = 719,
        SkillLevel20 = 720,
        SkillLevel21 = 721,
        SkillLevel22 = 722,
        SkillLevel23 = 723,
        SkillLevel24 = 724,
        SkillLevel25 = 725,
        SkillLevel26 = 726,
        SkillLevel27 = 727,
        SkillLevel28 = 728,
        SkillLevel29 = 729,

        HelpCallTimes = 801,//Call support
    }
}

/// <summary>
/// Parses a server response. It marks itself valid only when "clear_quest_ids" is a non-empty
/// ArrayList, and it does not keep the IDs themselves.
/// </summary>
public class QuestListData
{
    public bool isValid;
    
    public QuestListData()
    {
        isValid = false;
    }
    /// <summary>
    /// クリア済みクエスト情報を保存する
    /// </summary>
    /// <param name="_ht">Ht.</param>
    public void SaveQuestListData(ref Hashtable _ht)
    {
        //유효한 값을 받았을 때만 저장
        if(!_ht.ContainsKey("clear_quest_ids")) {
            return;
        }
        if(!(_ht["clear_quest_ids"] is ArrayList)){
            return;
        }
        ArrayList clearQuestIDList = (ArrayList)_ht["clear_quest_ids"];
        if(clearQuestIDList == null || clearQuestIDList.Count == 0) {
            return;
        }    

        
        //player name change
        if(_ht["change_title_id"] != null) {
            int getTitleID = (int)_ht["change_title_id"];
            GoeUserStatusManager.Instance.SetTitleNameID(getTitleID);
        }

        // Nothing in this class sets the flag back to false.
        isValid = true;
    }

    public bool IsValid()
    {
        return isValid;
    }
}
