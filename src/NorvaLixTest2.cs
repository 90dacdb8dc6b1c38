/*
 * Runs a standalone battle from Inspector settings: once loading finishes it builds a player,
 * party NPCs and a friend from the public fields, generates wave, coin, enemy and drop data from
 * debug table assets, and starts the battle. The battleTest coroutine sets the order: wait for
 * table, icon, font and patch loading, load the five debug tables, write the player, request
 * battle planning by passing the name of DebugBattlePlanning, then apply NPC stat overrides and
 * call StartBattle. DebugBattlePlanning fills the shared BattleData through setBattleData and
 * setFriendDebugData. Drops come from cumulative weighted rolls on UnityEngine.Random that chain
 * from enemy drop rows to stage box rows to drop groups, so each run can differ.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NorvaLixTest2 : MonoBehaviour
{
    public int maxFps = 60;
    /// <summary>
    /// Applied to Shader.globalMaximumLOD in Awake only when greater than 0, so the default of 0
    /// leaves the global shader LOD as it is.
    /// </summary>
    public int shaderLOD;
    
    /// <summary>
    /// Area, stage and rank are combined in battleTest into SelectStageID = area * 100 + stage, so
    /// area 2 and stage 5 select stage 205, with the rank as its level.
    /// </summary>
    public int testAreaID = 1;
    public int testStageID = 1;
    public int testStageRank = 1;
    /// <summary>
    /// One-based; StartBattle receives startWaveNo - 1, so 1 starts at the first wave.
    /// </summary>
    public int startWaveNo = 1;
    public GoeDynamicStatusManager.BattleType testBattleType;
    public bool exWaveTest = false;
    public int mvpBossHpNum;
    public int mvpBossHpRange = 100;
    public int mvpBossMetamorphose;

    public string playerName = "名無しさん";
    public int playerLevel = 1;
    public int playerWeaponItemId = 10000;
    public int playerWeaponItemLevel;
    public int playerAcceItemId = 0;
    public int playerAcceItemLevel;
    public int playerPrincessItemId = 0;
    public int playerPrincessItemLevel;
    public int playerSupporterID = 2500000;
    public int playerSupporterLv = 1;
    public int playerAtk;
    public int playerDef;
    public int playerHp;
    /// <summary>
    /// When true, SavePlayerCharacterStatus runs at the end of setPlayerDebugData, after playerAtk,
    /// playerDef and playerHp have been written, so those manual values can be recalculated.
    /// </summary>
    public bool playerAtkHpAutoCalc = true;

    /// <summary>
    /// Each npcJob value is used as the party slot id, as an item id saved with its npcLevel, and
    /// as the suffix of the "npc_" avatar name in setNpcStatus. A value of 0 or less skips the item
    /// save and the stat override for that slot.
    /// </summary>
    public int npcJob1 = 1;
    public int npcLevel1 = 1;
    /// <summary>
    /// An npcAtk or npcHp of 0 leaves that stat as the avatar already has it; setNpcStatus only
    /// writes values above 0.
    /// </summary>
    public int npcAtk1 = 0;
    public int npcHp1 = 0;
    public int npcJob2 = 2;
    public int npcLevel2 = 1;
    public int npcAtk2 = 0;
    public int npcHp2 = 0;
    public int npcJob3 = 6;
    public int npcLevel3 = 1;
    public int npcAtk3 = 0;
    public int npcHp3 = 0;
    public int npcJob4 = 8;
    public int npcLevel4 = 1;
    public int npcAtk4 = 0;
    public int npcHp4 = 0;

    public string friendName = "フレンド";
    public int friendLevel = 1;
    public int friendWeaponItemId = 10000;
    public int friendWeaponItemLevel;
    public int friendAcceItemId = 0;
    public int friendAcceItemLevel;
    public int friendPrincessItemId = 0;
    public int friendPrincessAcceItemId = 0;
    public int friendPrincessItemLevel;
    public int friendSupporterID = 2500000;
    public int friendSupporterLv = 1;
    /// <summary>
    /// The friend supporter's level, attack and HP go to GoeDynamicStatusManager rather than to the
    /// friend's character info.
    /// </summary>
    public int friendSupporterAtk = 100;
    public int friendSupporterHP = 100;
    public int friendAtk;
    public int friendDef;
    public int friendHp;
    /// <summary>
    /// When true, SetOtherCharacterStatus is called on the friend info after friendAtk, friendDef
    /// and friendHp are written, so those manual values can be recalculated.
    /// </summary>
    public bool friendAtkHpAutoCalc = true;
    public bool friendFlag = true;

    /// <summary>
    /// These five assets are loaded in battleTest as the "dropgroups", "stagedrops", "stagelvs",
    /// "enemypops" and "enemydrops" tables, which setBattleData and the choise methods read by
    /// those names.
    /// </summary>
    public TextAsset debugDropGroupData;
    public TextAsset debugStageDropData;
    public TextAsset debugStageLevelData;
    public TextAsset debugEnemyPopData;
    public TextAsset debugEnemyDropData;

	// Use this for initialization
	void Awake() {
        Application.targetFrameRate = 60;

        if (shaderLOD > 0)
        {
            Shader.globalMaximumLOD = shaderLOD;
        }
    }
	
	void Start() {        
        // All setup runs inside one coroutine so each step can wait for the managers it needs
        // before going on.
        StartCoroutine(battleTest());        
    }

    private IEnumerator battleTest() 
    {
        yield return new WaitForEndOfFrame();

        // Both managers must be ready before any table is replaced or read and before icons are
        // used.
        yield return StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());
        yield return StartCoroutine(GoeIconManager2.Instance.WaitInit());

        // These run only after WaitAllLoading, so the debug tables are in place before the battle
        // data below reads them. Each call names the table and the column used as its row id.
        GoeDataTableManager.Instance.LoadTextTable("dropgroups", "dropgroup_id", debugDropGroupData);
        GoeDataTableManager.Instance.LoadTextTable("stagedrops", "stagedrop_id", debugStageDropData);
        GoeDataTableManager.Instance.LoadTextTable("enemypops", "enemypop_id", debugEnemyPopData);
        GoeDataTableManager.Instance.LoadTextTable("stagelvs", "stagelv_id", debugStageLevelData);
        GoeDataTableManager.Instance.LoadTextTable("enemydrops", "enemy_id", debugEnemyDropData);

        // Character ids are set before the NPC weapon info is built and before setPlayerDebugData
        // writes the player.
        GoeDynamicStatusManager.Instance.SetCharacterIDList();

        yield return new WaitForEndOfFrame();
        GoeUserStatusManager.Instance.CreateNPCWeaponInfo();

        // Polls once per frame until the font asset has finished loading.
        while (GoeOptionSettings.Instance.LodingFontAsset)
        {
            yield return new WaitForEndOfFrame();
        }

        setPlayerDebugData();

        GoeUserStatusManager.Instance.setTicket(true, 1000);

        // The patch list must be loaded before the two asset bundles are requested by name.
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadPatchList());

        BriterenPatchManager.Instance.LoadAssetBundle("P_GUI_Skill");
        BriterenPatchManager.Instance.LoadAssetBundle("P_Common");

        // バトルマネージャー関連（プレイヤー・ヒメ）のロード
        NorvaLixManager.Instance.LoadAllPlayerAndPrincess(true);

        // Example: testAreaID 3 and testStageID 12 give stage 312; setBattleData builds stagelvs
        // ids 31201, 31202 and on from it.
        GoeDynamicStatusManager.Instance.SelectStageID = testAreaID * 100 + testStageID;
        GoeDynamicStatusManager.Instance.SelectStageLV = testStageRank;
        GoeDynamicStatusManager.Instance.SelectBattleType = testBattleType;
        GoeDynamicStatusManager.Instance.SelectFriendCode = 0;

        // The string passed here is the name of the public DebugBattlePlanning method below, which
        // fills BattleData; renaming that method means changing this string too.
        yield return StartCoroutine(NorvaLixManager.Instance.SendBattlePlanning(gameObject, "DebugBattlePlanning"));

        // When the download check fails, the coroutine ends here, so no rank, attribute or shot
        // setup runs and the battle never starts.
        if (!NorvaLixManager.Instance.IsBattleDataDownload())
        {
            Debug.LogWarning("ステージデータダウンロード失敗！");
            yield break;
        }

        // These three calls and the NPC overrides run only after the battle data check, and all of
        // them come before StartBattle.
        NorvaLixManager.Instance.InitializeRankType(testStageRank);
        NorvaLixManager.Instance.InitializeForcedAttributeBattleData(GoeDynamicStatusManager.Instance.SelectStageID, testStageRank);
        NorvaLixManager.Instance.InitializeForbidShotBattleData(GoeDynamicStatusManager.Instance.SelectStageID);

        // NPC overrides are applied here rather than in setPlayerDebugData, because they change
        // the stats of avatars fetched by name after the battle has been planned.
        setNpcDebugData();
        GoeDynamicStatusManager.Instance.SetVampireDrainAtkPowerRate();
        
        NorvaLixManager.Instance.StartBattle(
            GoeDynamicStatusManager.Instance.SelectStageID, GoeDynamicStatusManager.Instance.SelectStageLV,
            startWaveNo - 1, false);
    }

    public void DebugBattlePlanning()
    {
        Debug.Log("DebugBattlePlanning()");

        // Resets BattleData before the waves are added, so AddWaveData in setBattleData starts
        // from a fresh list.
        GoeDynamicStatusManager.Instance.BattleData.Init(true);

        // バトルデータ決定
        setBattleData();

        // API情報をフレンド情報に設定
        setFriendDebugData();
    }

    private void setPlayerDebugData()
    {
        // ユーザ関連情報のデバッグデータ作成

        GoeUserStatusManager.Instance.setUserName(playerName, 0);
        GoeUserStatusManager.Instance.setUserName(playerName, 1);
        GoeUserStatusManager.Instance.setUserName(playerName, 2);

        // プレイヤー情報作成
        {
            GoeCharacterInfo playerInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
            playerInfo.charaName = playerName;
            playerInfo.charaLevel = playerLevel;
            playerInfo.charaJob = 0;

            // ウェポンとアクセサリとアイテム欄共通
            GoeUserStatusManager.Instance.SetWeaponItemId(playerWeaponItemId);
            GoeUserStatusManager.Instance.SetAcceItemId(playerAcceItemId);
            GoeUserStatusManager.Instance.SetPrincessItemId(playerPrincessItemId);

            ArrayList playerArrayList = new ArrayList();

            // Fills 90 entries, indexes 0 to 89, all with playerWeaponItemLevel; the T skill list
            // below is built the same way.
            for (int playerArrayCount = 0; playerArrayCount <= 89; playerArrayCount++)
            {
                playerArrayList.Add(playerWeaponItemLevel);
            }

            GoeUserStatusManager.Instance.SetSkillLevel(playerArrayList);

            ArrayList playerTArrayList = new ArrayList();

            for (int playerArrayCount = 0; playerArrayCount <= 89; playerArrayCount++)
            {
                playerTArrayList.Add(playerWeaponItemLevel);
            }

            GoeUserStatusManager.Instance.SetTSkillLevel(playerTArrayList);

            // パーティージョブ編成
            playerInfo.partyNpcIds = new int[4];
            playerInfo.partyNpcIds[0] = npcJob1;
            playerInfo.partyNpcIds[1] = npcJob2;
            playerInfo.partyNpcIds[2] = npcJob3;
            playerInfo.partyNpcIds[3] = npcJob4;

            playerInfo.charaAtk = playerAtk;
            playerInfo.charaDef = playerDef;
            playerInfo.charaHp = Mathf.Max(playerHp, 1);		// 0指定はリスポーン動作の確認用にHP1にしておく

            int skillLv = 0;
	        // Each item is saved only when its id is positive, always with skill level 0.
	        if (playerWeaponItemId > 0) {
                GoeUserStatusManager.Instance.SaveItemData(playerWeaponItemId, playerWeaponItemLevel, 1, 0, 0, skillLv);
	        }
	        if (playerAcceItemId > 0) {
                GoeUserStatusManager.Instance.SaveItemData(playerAcceItemId, playerAcceItemLevel, 1, 0, 0, skillLv);
	        }
	        if (playerPrincessItemId > 0) {
                GoeUserStatusManager.Instance.SaveItemData(playerPrincessItemId, playerPrincessItemLevel, 1, 0, 0, skillLv);
	        }

            // サポートアイテムを設定
            if (playerSupporterID > 0)
            {
                // The supporter id is set whenever it is positive, but inventory info is only
                // created when its level is also positive.
                GoeUserStatusManager.Instance.SetSupporterItemId(playerSupporterID);

                if (playerSupporterLv > 0)
                {
                    GoeInventoryInfo playerSupporterInfo = new GoeInventoryInfo(playerSupporterID, playerSupporterLv, 1, 0, 0, 0);
                    GoeUserStatusManager.Instance.SetItemInfo(playerSupporterID, playerSupporterInfo);
                }
            }
        }

        // The NPC job ids are saved as item data with their levels, so the party members have
        // entries to read.
        if (npcJob1 > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(npcJob1, npcLevel1, 0, 0, 0, 0);
        }

        if (npcJob2 > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(npcJob2, npcLevel2, 0, 0, 0, 0);
        }

        if (npcJob3 > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(npcJob3, npcLevel3, 0, 0, 0, 0);
        }

        if (npcJob4 > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(npcJob4, npcLevel4, 0, 0, 0, 0);
        }

        // プレイヤーステータス計算再設定
        if (playerAtkHpAutoCalc)
        {
            GoeUserStatusManager.Instance.SavePlayerCharacterStatus();
        }
    }

    private void setFriendDebugData()
    {
        // バトルデータのデバッグフレンド設定

        NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;
        // Writes straight into the friendInfo of the shared BattleData that DebugBattlePlanning
        // has just filled with waves.
        battleData.friendInfo.charaName = friendName;
        battleData.friendInfo.charaLevel = friendLevel;
        battleData.friendInfo.charaExp = 0;
        // Set to 0 here and later replaced by the job derived from friendWeaponItemId.
        battleData.friendInfo.charaJob = 0;
        battleData.friendInfo.weaponItemId = friendWeaponItemId;
        battleData.friendInfo.acceItemId = friendAcceItemId;
        battleData.friendInfo.princessItemId = friendPrincessItemId;
        battleData.friendInfo.princessItemLv = friendPrincessItemLevel;
        GoeDynamicStatusManager.Instance.SelectFrinedSupporter = friendSupporterID;
        GoeDynamicStatusManager.Instance.SelectFrinedSupporterLV = friendSupporterLv;
        GoeDynamicStatusManager.Instance.SelectFrinedSupporterAtk = friendSupporterAtk;
        GoeDynamicStatusManager.Instance.SelectFrinedSupporterHP = friendSupporterHP;
        // Both princess accessory slots receive the same id.
        battleData.friendInfo.princessAcceItemId[0] = friendPrincessAcceItemId;
        battleData.friendInfo.princessAcceItemId[1] = friendPrincessAcceItemId;

        battleData.friendInfo.charaAtk = friendAtk;
        battleData.friendInfo.charaDef = friendDef;
        battleData.friendInfo.charaHp = friendHp;
        // The friend's skill level takes the weapon item level, as the player's skill lists do.
        battleData.friendInfo.skillLevel = friendWeaponItemLevel;

        // The friend's job comes from the weapon id, so it is known before the optional status
        // recalculation below.
        int job = GoeUserStatusManager.Instance.GetJobFromWeaponID(friendWeaponItemId);
        battleData.friendInfo.charaJob = job;

        // フレンドステータス計算設定
        if (friendAtkHpAutoCalc)
        {
            // Runs after every friend field except friendFlag has been written, so the
            // recalculation sees the final weapon, job and item ids.
            GoeUserStatusManager.Instance.SetOtherCharacterStatus(battleData.friendInfo);
        }

        // フレンドフラグ
        battleData.friendInfo.friendFlag = friendFlag;
    }

    private void setNpcDebugData()
    {
        // NPCデータのステータス差し替え

        setNpcStatus(npcJob1, npcAtk1, npcHp1);
        setNpcStatus(npcJob2, npcAtk2, npcHp2);
        setNpcStatus(npcJob3, npcAtk3, npcHp3);
        setNpcStatus(npcJob4, npcAtk4, npcHp4);
    }

    private void setNpcStatus(int npcId, int npcAtk, int npcHp)
    {
        // Skips an empty slot, and also skips the avatar lookup when neither stat is to be
        // changed.
        if (npcId <= 0) return;
        if (npcAtk == 0 && npcHp == 0) return;

        // The avatar is looked up by name, for example "npc_6" for job 6; nothing happens when no
        // avatar is returned.
        BriterenAvatar avatar = GoeAvatarManager.Instance.GetAvatar(("npc_"+npcId), false);
        if (avatar)
        {
            NorvaLixController2 battle = avatar.GetBattleController();
            if (battle)
            {
                if (npcAtk > 0) battle.atkPower = npcAtk;

                // HP sets both the maximum and the current value, so the NPC starts at full health
                // with the new maximum.
                if (npcHp > 0)
                {
                    battle.hpMaxPower = npcHp;
                    battle.hpPower = npcHp;
                }
            }
            // The avatar is handed back after its battle controller is edited, whether or not a
            // controller was found.
            GoeAvatarManager.Instance.RecycleAvatar(avatar);
        }
    }
    
    /// <summary>
    /// Builds one wave for each consecutive stagelvs row of the selected stage and stops at the
    /// first missing row. The enemy picks and drops for each wave are rolled here, so they are
    /// fixed before the battle starts.
    /// </summary>
    private void setBattleData()
    {
        NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;

        bool isFirst = true;
        int i = 1;
        while (true)
        {

            GoeTableData stageData = GoeDataTableManager.Instance.GetTableData("stagelvs");
            // Wave i of stage 205 is row 20501, 20502 and so on; a gap in the numbering ends the
            // wave list.
            int stageLvID = GoeDynamicStatusManager.Instance.SelectStageID * 100 + i;

            if (! stageData.ContainsId(stageLvID))
            {
                // The warning is logged only when not even the first wave row exists; the state is
                // still set to Success below.
                if (isFirst)
                {
                    Debug.LogWarning("ステージデータが読み込めません！");
                }
                break;
            }

            NorvaLixWaveData waveData = battleData.AddWaveData();

            // Each wave reads its own coin price, coin count, weights, tiara count and ticket
            // count from its row.
            waveData.stageCoinValue = stageData.GetIntFromId(stageLvID, "stage_coin_price");

	        // コイン
	        int stageCoinCountA = 0;
	        int stageCoinCountB = 0;
            int coinNum = stageData.GetIntFromId(stageLvID, "stage_coin_num");
            int smallProb = stageData.GetIntFromId(stageLvID, "coin_small_prob");
            int bigProb = stageData.GetIntFromId(stageLvID, "coin_big_prob");
            int noneProb = stageData.GetIntFromId(stageLvID, "coin_none_prob");

            for (int j = 0; j < coinNum; j++)
            {
                // Weighted roll over the three coin weights. With small 60, big 30 and none 10, a
                // roll of 0–59 counts as small, 60–89 as big and 90–99 gives no coin. If all
                // three weights are 0, Unity's integer Random.Range(0, 0) returns 0, which fails
                // both comparisons and counts as small.
                int coinProb = Random.Range(0, smallProb + bigProb + noneProb);

                if (coinProb < smallProb)
                {
                    stageCoinCountA++;
                }
                else if (coinProb < smallProb + bigProb)
                {
                    stageCoinCountB++;
                }
                else if (noneProb <= 0)
                {
                    stageCoinCountA++;
                }
            }

            waveData.stageCoinCountA = stageCoinCountA;
            waveData.stageCoinCountB = stageCoinCountB;

            // ティアラ
            waveData.stageTiaraPrice = 1000;
            // The tiara price is fixed at 1000 for every wave, while the count comes from the
            // table.
            waveData.stageTiaraNum = stageData.GetIntFromId(stageLvID, "stage_tiara_num");

            // 課金チケット
            waveData.stagePayTicketNumber = stageData.GetIntFromId(stageLvID, "pay_ticket_num");

            // Missions come only from the first wave's row, and their progress values start at 0.
            if (isFirst)
            {
                // ミッション

                battleData.missions[0] = stageData.GetIntFromId(stageLvID, "mission_01");
                battleData.missions[1] = stageData.GetIntFromId(stageLvID, "mission_02");
                battleData.missions[2] = stageData.GetIntFromId(stageLvID, "mission_03");

                battleData.missionValues[0] = 0;
                battleData.missionValues[1] = 0;
                battleData.missionValues[2] = 0;
            }

            // エネミーの出現パターン決め

            for (int p = 1; p <= 10; p++)
            {
                GoeTableData enemyPopData = GoeDataTableManager.Instance.GetTableData("enemypops");
                // Each wave has up to 10 pop slots: wave 1 of stage 205 uses ids 2050101 to
                // 2050110, and a missing id leaves that slot as it was.
                int enemyPopID = (GoeDynamicStatusManager.Instance.SelectStageID * 100 + i) * 100 + p;

                if (! enemyPopData.ContainsId(enemyPopID))
                {
                    continue;
                }

                int totalProb = enemyPopData.GetIntFromId(enemyPopID, "prob_total_val");
                // A cumulative pick over prob_01 to prob_10: with a total of 100 and weights 70
                // and 30, rolls 0 to 69 pick enemy_id_01 and 70 to 99 pick enemy_id_02. When the
                // weights add up to no more than the roll, no enemy is assigned to the slot.
                int tmpProb = Random.Range(0, totalProb);

                int totalTmpProb = 0;

                for (int e = 1; e <= 10; e++)
                {
                    string enemyID_label = string.Format("enemy_id_{0:D2}", e);
                    string prob_label = string.Format("prob_{0:D2}", e);

                    int enemyID = enemyPopData.GetIntFromId(enemyPopID, enemyID_label);
                    int prob = enemyPopData.GetIntFromId(enemyPopID, prob_label);

                    totalTmpProb = totalTmpProb + prob;

                    if (tmpProb < totalTmpProb)
                    {
                        
                        EnemyPopInfo2 enemyPopInfo = waveData.enemyPops[p - 1];
                        enemyPopInfo.enemyID = enemyID;

                        // Drops are rolled only when the enemy has an enemydrops row; otherwise
                        // the slot keeps only the enemy id.
                        if (GoeDataTableManager.Instance.ContainsId("enemydrops", enemyID))
                        {
                            // HP drops fill dropinfo first and death drops follow them, so with 2
                            // HP drops and 1 death drop they occupy indexes 0, 1 and 2.
                            int dropIndex = 0;

                            // HP減少ドロップ
                            enemyPopInfo.hpDropCount = GoeDataTableManager.Instance.GetIntFromLabel("enemydrops", enemyID, "hp_drop_count");
                            for (int n = 0; n < enemyPopInfo.hpDropCount; n++)
                            {
                                enemyPopInfo.dropinfo[dropIndex] = this.choiseHpDrop(enemyID);
                                dropIndex++;
                            }

                            // 死亡ドロップ
                            enemyPopInfo.deadDropCount = GoeDataTableManager.Instance.GetIntFromLabel("enemydrops", enemyID, "dead_drop_count");
                            for (int n = 0; n < enemyPopInfo.deadDropCount; n++)
                            {
                                enemyPopInfo.dropinfo[dropIndex] = this.choiseDeadDrop(enemyID);
                                dropIndex++;
                            }

                            // とるばこ
                            foreach (int boxs in NorvaLixData2.INDEX_THIEF_BOX)
                            {
                                enemyPopInfo.dropinfo[boxs] = 100000000 + this.choiseDropBox(3);
                            }
                        }

                        break;
                    }
                }
            }

            i++;
            isFirst = false;
        }

        // The extra wave flag is only ever turned on here, never cleared.
        if (exWaveTest)
        {
            battleData.exWaveFlag = true;
        }

        // データ作成完了
        battleData.state = NorvaLixData2.DataState.Success;
    }

    /// <summary>
    /// Returns a coded HP drop for the enemy: 0 for none, 1000000 to 4000000 for the four fixed
    /// kinds, and 5000000, 6000000 or 7000000 plus an item id for wood, silver or gold boxes.
    /// Rank-dependent columns use testStageRank, so rank 2 reads "prob_total_val_rank2".
    /// </summary>
    private int choiseHpDrop(int eid)
    {
        GoeTableData table = GoeDataTableManager.Instance.GetTableData("enemydrops");

        if (!table.ContainsId(eid)) return 0;
        
        int prob_total = table.GetIntFromId(eid, "prob_total_val_rank" + testStageRank.ToString());

        if (prob_total > 0)
        {
            int sum = 0;
            // Each weight extends a running sum: with empty 50 and weapon_exp 20, rolls 0 to 49
            // give nothing and 50 to 69 give 1000000.
            int rnd = Random.Range(0, prob_total);

            sum += table.GetIntFromId(eid, "empty");
            if (rnd < sum) { return 0; }

            sum += table.GetIntFromId(eid, "weapon_exp");
            if (rnd < sum) { return 1000000; }

            sum += table.GetIntFromId(eid, "acce_exp");
            if (rnd < sum) { return 2000000; }

            sum += table.GetIntFromId(eid, "hime_exp");
            if (rnd < sum) { return 3000000; }

            sum += table.GetIntFromId(eid, "coin");
            if (rnd < sum) { return 4000000; }

            sum += table.GetIntFromId(eid, "wood_box_rank" + testStageRank.ToString());
            // When the box pick returns 0, the code goes on to the next box weight; since the sum
            // only grows, the roll also falls under it, so an empty wood box tries silver, then
            // gold, and returns 0 if all are empty.
            if (rnd < sum)
            {
                int boxid = choiseDropBox(1);

                if (boxid > 0)
                {
                    return 5000000 + boxid;
                }
            }

            sum += table.GetIntFromId(eid, "silver_box_rank" + testStageRank.ToString());
            if (rnd < sum)
            {
                int boxid = choiseDropBox(2);

                if (boxid > 0)
                {
                    return 6000000 + boxid;
                }
            }

            sum += table.GetIntFromId(eid, "gold_box_rank" + testStageRank.ToString());
            if (rnd < sum)
            {
                int boxid = choiseDropBox(3);

                if (boxid > 0)
                {
                    return 7000000 + boxid;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Works as choiseHpDrop does, but reads the death columns, which use the "_death" suffix or
    /// "death_rank" in their names, and returns the same coded values.
    /// </summary>
    private int choiseDeadDrop(int eid)
    {
        GoeTableData table = GoeDataTableManager.Instance.GetTableData("enemydrops");

        if (!table.ContainsId(eid)) return 0;

        int prob_total = table.GetIntFromId(eid, "prob_total_val_death_rank" + testStageRank.ToString());

        if (prob_total > 0)
        {
            int sum = 0;
            int rnd = Random.Range(0, prob_total);

            sum += table.GetIntFromId(eid, "empty_death");
            if (rnd < sum) { return 0; }

            sum += table.GetIntFromId(eid, "weapon_exp_death");
            if (rnd < sum) { return 1000000; }

            sum += table.GetIntFromId(eid, "acce_exp_death");
            if (rnd < sum) { return 2000000; }

            sum += table.GetIntFromId(eid, "hime_exp_death");
            if (rnd < sum) { return 3000000; }

            sum += table.GetIntFromId(eid, "coin_death");
            if (rnd < sum) { return 4000000; }

            sum += table.GetIntFromId(eid, "wood_box_death_rank" + testStageRank.ToString());
            // As in choiseHpDrop, an empty box pick moves on to the next box type and ends with 0
            // after gold.
            if (rnd < sum)
            {
                int boxid = choiseDropBox(1);

                if (boxid > 0)
                {
                    return 5000000 + boxid;
                }
            }

            sum += table.GetIntFromId(eid, "silver_box_death_rank" + testStageRank.ToString());
            if (rnd < sum)
            {
                int boxid = choiseDropBox(2);

                if (boxid > 0)
                {
                    return 6000000 + boxid;
                }
            }

            sum += table.GetIntFromId(eid, "gold_box_death_rank" + testStageRank.ToString());
            if (rnd < sum)
            {
                int boxid = choiseDropBox(3);

                if (boxid > 0)
                {
                    return 7000000 + boxid;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Picks a drop group from the stagedrops row for this stage and box type and returns an item
    /// id from that group, or 0. Box types 1, 2 and 3 are wood, silver and gold; stage 205 with
    /// gold reads row 20503.
    /// </summary>
    private int choiseDropBox(int boxtype)
    {
        GoeTableData dropData = GoeDataTableManager.Instance.GetTableData("stagedrops");

        int stagedrops_id = GoeDynamicStatusManager.Instance.SelectStageID * 100 + boxtype;

        if (dropData.ContainsId(stagedrops_id))
        {
            int prob_sum = dropData.GetIntFromId(stagedrops_id, "prob_sum");

            int tmpProb = Random.Range(0, prob_sum);

            // なにも出ない
            if (tmpProb <= 0)
            {
                return 0;
            }

            int totalTmpProb = 0;

            // Walks group_001 to group_100 with a cumulative weight, stopping at the first group
            // id of 0 or less and returning 0.
            for (int i = 1; i <= 100; i++)
            {
                string group_label = string.Format("group_{0:D3}", i);
                string prob_label = string.Format("prob_{0:D3}", i);

                int id = dropData.GetIntFromId(stagedrops_id, group_label);
                int prob = dropData.GetIntFromId(stagedrops_id, prob_label);

                // 最大数超えてたら
                if (id <= 0)
                {
                    return 0;
                }

                totalTmpProb = totalTmpProb + prob;

                if (tmpProb < totalTmpProb)
                {
                    return this.choiseDropGroup(id);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Picks one item from the group with the same roll-and-sum steps as choiseDropBox: a roll of 0
    /// gives nothing, items are walked from item_001 on, and the first item id of 0 or less ends
    /// the search with 0.
    /// </summary>
    private int choiseDropGroup(int groupid)
    {
        GoeTableData dropGroup = GoeDataTableManager.Instance.GetTableData("dropgroups");

        if (dropGroup.ContainsId(groupid))
        {
            int prob_sum = dropGroup.GetIntFromId(groupid, "prob_sum");

            int tmpProb = Random.Range(0, prob_sum);

            // なにも出ない
            if (tmpProb <= 0)
            {
                return 0;
            }

            int totalTmpProb = 0;

            for (int i = 1; i <= 100; i++)
            {
                string item_label = string.Format("item_{0:D3}", i);
                string prob_label = string.Format("prob_{0:D3}", i);

                int id = dropGroup.GetIntFromId(groupid, item_label);
                int prob = dropGroup.GetIntFromId(groupid, prob_label);

                // 最大数超えてたら
                if (id <= 0)
                {
                    return 0;
                }

                totalTmpProb = totalTmpProb + prob;

                if (tmpProb < totalTmpProb)
                {
                    // Returns the raw item id; the callers add the box or thief offset to it.
                    return id;
                }
            }
        }

        return 0;
    }
}
