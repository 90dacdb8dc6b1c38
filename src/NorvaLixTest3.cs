/*
 * Runs a standalone battle built from inspector settings. battleTest waits for the data tables,
 * icons, fonts and patch list, then loads the debug TextAssets over the drop and spawn tables. It
 * also fills the player, NPC and ticket state. It then passes this object and the method name
 * DebugBattlePlanning to SendBattlePlanning. That method resets the shared BattleData, rolls
 * coins, wave enemies and drops for each stage level, and fills in the friend. If the download
 * check passes, the NPC stat overrides are applied to the loaded avatars and the battle starts at
 * the chosen wave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//バトルテスト用
public class NorvaLixTest3 : MonoBehaviour
{
    public int maxFps = 60;
    /// <summary>
    /// Applied in Awake only when above 0, as the global shader LOD cap; 0 keeps the engine
    /// default.
    /// </summary>
    public int shaderLOD = 0;

    //=====================
    //バトルコンテンツ設定
    //ex_arenaだけ有効。他は通常バトルで開始。
    public GoeDynamicStatusManager.BattleType testBattleType;

    //エリア
    public int testAreaID = 1;

    //ステージ
    public int testStageID = 1;

    //ステージのランク
    public int testStageRank = 1;

    //指定Wave開始
    public int startWaveNo = 1;

    //EXWaveのテストにする
    public bool exWaveTest = false;

    //MVPボスのHP
    public int mvpBossHpNum;

    //MVPボスのHP幅
    public int mvpBossHpRange = 100;

    //MVPボスの変身回数
    public int mvpBossMetamorphose;
    //=====================

    //=====================
    //プレイヤー設定
    public string playerName = "名無しさん";
    /// <summary>
    /// Written to the player character's level in setPlayerDebugData.
    /// </summary>
    public int playerLevel = 1;

    public int playerWeaponItemId = 10000;
    /// <summary>
    /// This one value is the saved weapon level and also every entry of the 90 skill levels and 90
    /// T-skill levels.
    /// </summary>
    public int playerWeaponItemLevel;

    /// <summary>
    /// Main and sub goods levels are used only when the matching goods id is above 0.
    /// </summary>
    public int playerPrincessMainGoodsLevel = 1;
    public int playerPrincessSubGoodsLevel = 1;

    /// <summary>
    /// Accessory and princess items are saved only when their ids are above 0, so 0 means none.
    /// </summary>
    public int playerAcceItemId = 0;
    public int playerAcceItemLevel = 0;

    public int playerPrincessItemId = 0;
    public int playerPrincessItemLevel = 0;
    public int playerPrincessMainGoodsId = 0;
    public int playerPrincessSubGoodsId = 0;

    /// <summary>
    /// When above 0 it becomes the supporter item. With a level above 0, an inventory entry for it
    /// is also created.
    /// </summary>
    public int playerSupporterID = 2500000;
    public int playerSupporterLv = 1;

    /// <summary>
    /// When true, SavePlayerCharacterStatus is called after playerAtk, playerDef and playerHp have
    /// been written.
    /// </summary>
    public bool playerAtkHpAutoCalc = true;
    public int playerAtk = 0;
    public int playerDef = 0;
    /// <summary>
    /// Stored as at least 1, so the default 0 becomes 1.
    /// </summary>
    public int playerHp = 0;

    //=====================
    //NPC設定
    public int npcJob1 = 1;
    /// <summary>
    /// The job id of each NPC slot serves as its saved item id, its party slot value and the avatar
    /// name suffix npc_&lt;id&gt;. A job of 0 or less skips the item, weapon and stat setup for
    /// that slot.
    /// </summary>
    public int npcLevel1 = 1;
    /// <summary>
    /// NPC attack and HP override the spawned NPC's battle controller only when above 0. When both
    /// are 0, the slot is left untouched.
    /// </summary>
    public int npcAtk1 = 0;
    public int npcHp1 = 0;
    /// <summary>
    /// Set as the NPC's weapon only when both the job and this value are above 0.
    /// </summary>
    public int npcWeapon1 = 0;

    public int npcJob2 = 2;
    public int npcLevel2 = 1;
    public int npcAtk2 = 0;
    public int npcHp2 = 0;
    public int npcWeapon2 = 0;

    public int npcJob3 = 6;
    public int npcLevel3 = 1;
    public int npcAtk3 = 0;
    public int npcHp3 = 0;
    public int npcWeapon3 = 0;

    public int npcJob4 = 8;
    public int npcLevel4 = 1;
    public int npcAtk4 = 0;
    public int npcHp4 = 0;
    public int npcWeapon4 = 0;
    //=====================

    //=====================
    //エンカウントフレンド設定
    public bool friendFlag = true;

    public string friendName = "フレンド";
    public int friendLevel = 1;

    /// <summary>
    /// An id under 10000 is read as a job id instead of a weapon: 5 gives the friend job 5 and
    /// weapon 0. From 10000 upward, the job is looked up from the weapon.
    /// </summary>
    public int friendWeaponItemId = 10000;
    /// <summary>
    /// Used as the friend's single skill level, not as an item level.
    /// </summary>
    public int friendWeaponItemLevel;

    public int friendAcceItemId = 0;
    public int friendAcceItemLevel = 0;

    public int friendPrincessItemId = 0;
    /// <summary>
    /// Written to both princess accessory slots of the friend.
    /// </summary>
    public int friendPrincessAcceItemId = 0;
    public int friendPrincessItemLevel = 0;

    public int friendSupporterID = 2500000;
    public int friendSupporterLv = 1;
    /// <summary>
    /// Supporter atk and HP go to the dynamic status manager's friend supporter fields, not to
    /// friendInfo.
    /// </summary>
    public int friendSupporterAtk = 100;
    public int friendSupporterHP = 100;

    /// <summary>
    /// When true, SetOtherCharacterStatus runs on friendInfo after friendAtk, friendDef and
    /// friendHp have been written.
    /// </summary>
    public bool friendAtkHpAutoCalc = true;
    public int friendAtk = 0;
    public int friendDef = 0;
    public int friendHp = 0;

    //=====================
    //デバッグデータ
    public TextAsset debugDropGroupData;
    /// <summary>
    /// Together with debugDropGroupData, these are loaded over the dropgroups, stagedrops,
    /// stagelvs, enemypops and enemydrops tables in battleTest. setBattleData and the drop rolls
    /// read those tables.
    /// </summary>
    public TextAsset debugStageDropData;
    public TextAsset debugStageLevelData;
    public TextAsset debugEnemyPopData;
    public TextAsset debugEnemyDropData;

    //=====================
    //GUIテスト
    public TextAsset textEventData = null;
    public GoeCharaIconList charaIconList;

    //=====================
    //マネージャ類
    //テスト作成なので先に必要。最終的にはNorvaLixManagerがクリア
    public GoeUserStatusManager userStatusManager;
    public GoeDataTableManager dataTableManager;

    #region MonoBehaviour functions

    /// <summary>
    /// Runs before Start, so the frame rate and shader LOD are in place before the test coroutine
    /// begins.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;

        if (shaderLOD > 0)
        {
            Shader.globalMaximumLOD = shaderLOD;
        }
    }
    #endregion MonoBehaviour functions

    void Start()
    {
        StartCoroutine(battleTest());
    }

    /// <summary>
    /// The order matters. The tables must be loaded before they are overwritten, the player data
    /// must exist before planning, and the avatars must be loaded before the NPC overrides.
    /// </summary>
    IEnumerator battleTest()
    {
        // Waiting for the frame end lets the Awake and Start of other objects run before their
        // singletons are used.
        yield return new WaitForEndOfFrame();

        // Waits for all table loading to end, so the debug tables below are loaded after it rather
        // than alongside it.
        yield return StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());

        GoeBuff2.InitializeStatic();

        yield return StartCoroutine(GoeIconManager2.Instance.WaitInit());

        //デバッグデータで上書き
        GoeDataTableManager.Instance.LoadTextTable("dropgroups", "dropgroup_id", debugDropGroupData);
        GoeDataTableManager.Instance.LoadTextTable("stagedrops", "stagedrop_id", debugStageDropData);
        GoeDataTableManager.Instance.LoadTextTable("enemypops", "enemypop_id", debugEnemyPopData);
        GoeDataTableManager.Instance.LoadTextTable("stagelvs", "stagelv_id", debugStageLevelData);
        GoeDataTableManager.Instance.LoadTextTable("enemydrops", "enemy_id", debugEnemyDropData);

        GoeDynamicStatusManager.Instance.SetCharacterIDList();

        //豪運スキル系統
        NorvaLixManager.Instance.SetUpSpecialSkillDatas();

        yield return new WaitForEndOfFrame();

        GoeUserStatusManager.Instance.CreateNPCWeaponInfo();

        // Waits frame by frame while the option settings report a font asset still loading.
        while (GoeOptionSettings.Instance.LodingFontAsset)
            yield return new WaitForEndOfFrame();

        setPlayerDebugData();

        GoeUserStatusManager.Instance.setTicket(true, 1000);

        // The patch list has to be ready before the two LoadAssetBundle calls below.
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadPatchList());

        BriterenPatchManager.Instance.LoadAssetBundle("P_GUI_Skill");
        BriterenPatchManager.Instance.LoadAssetBundle("P_Common");

        // The area and stage are joined as area × 100 + stage, so area 1 and stage 3 give 103.
        // setBattleData multiplies this by 100 again to build table ids.
        GoeDynamicStatusManager.Instance.SelectStageID = testAreaID * 100 + testStageID;
        GoeDynamicStatusManager.Instance.SelectStageLV = testStageRank;
        GoeDynamicStatusManager.Instance.SelectBattleType = testBattleType;
        GoeDynamicStatusManager.Instance.SelectFriendCode = 0;

        // SendBattlePlanning receives this object and the name of DebugBattlePlanning, the method
        // that fills BattleData for this test.
        yield return StartCoroutine(NorvaLixManager.Instance.SendBattlePlanning(this.gameObject, "DebugBattlePlanning"));

        // If the battle data is not marked as downloaded, the coroutine ends here, before any
        // player loading or battle start.
        if (!NorvaLixManager.Instance.IsBattleDataDownload())
        {
            Debug.LogWarning("ステージデータダウンロード失敗！");
            yield break;
        }

        //プレイヤーとお姫様ロード
        NorvaLixManager.Instance.LoadAllPlayerAndPrincess(true);

        //ランク補正
        NorvaLixManager.Instance.InitializeRankType(testStageRank);

        //強制属性
        NorvaLixManager.Instance.InitializeForcedAttributeBattleData(GoeDynamicStatusManager.Instance.SelectStageID, testStageRank);

        NorvaLixManager.Instance.InitializeForbidShotBattleData(GoeDynamicStatusManager.Instance.SelectStageID);

        // This runs after LoadAllPlayerAndPrincess because setNpcStatus looks up npc_<id> avatars
        // and does nothing for any it cannot find.
        setNpcDebugData();

        GoeDynamicStatusManager.Instance.SetVampireDrainAtkPowerRate();

        if (GoePrincessVoiceManager.Instance != null)
        {
            //お姫様ボイスリスト初期化
            GoePrincessVoiceManager.Instance.InitData();
        }

        // The wave argument is startWaveNo - 1, so an inspector value of 1 passes 0.
        NorvaLixManager.Instance.StartBattle(GoeDynamicStatusManager.Instance.SelectStageID, GoeDynamicStatusManager.Instance.SelectStageLV, startWaveNo - 1, false);
    }

    /// <summary>
    /// Public and named so it can be handed over by name above. It resets BattleData with
    /// Init(true), then fills the waves before the friend.
    /// </summary>
    public void DebugBattlePlanning()
    {
        Debug.Log("DebugBattlePlanning()");

        GoeDynamicStatusManager.Instance.BattleData.Init(true);

        setBattleData();

        setFriendDebugData();
    }

    private void setPlayerDebugData()
    {
        // The same player name is set for indices 0, 1 and 2.
        GoeUserStatusManager.Instance.setUserName(playerName, 0);
        GoeUserStatusManager.Instance.setUserName(playerName, 1);
        GoeUserStatusManager.Instance.setUserName(playerName, 2);

        GoeCharacterInfo characterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
        characterInfo.charaName = playerName;
        characterInfo.charaLevel = playerLevel;
        characterInfo.charaJob = 0;

        GoeUserStatusManager.Instance.SetWeaponItemId(playerWeaponItemId);
        GoeUserStatusManager.Instance.SetAcceItemId(playerAcceItemId);
        GoeUserStatusManager.Instance.SetPrincessItemId(playerPrincessItemId);
        GoeUserStatusManager.Instance.SetPrincessAcceItemId(0, playerPrincessMainGoodsId);
        GoeUserStatusManager.Instance.SetPrincessAcceItemId(1, playerPrincessSubGoodsId);

        //スキルレベル
        ArrayList skillLevel = new ArrayList();
        // id runs from 0 to 89 inclusive, which gives 90 entries that all hold
        // playerWeaponItemLevel.
        for (int id = 0; id <= 89; id++)
        {
            skillLevel.Add(playerWeaponItemLevel);
        }
        GoeUserStatusManager.Instance.SetSkillLevel(skillLevel);

        //TSKillレベル
        ArrayList tSkillLevel = new ArrayList();
        for (int id = 0; id <= 89; id++)
        {
            tSkillLevel.Add(playerWeaponItemLevel);
        }
        GoeUserStatusManager.Instance.SetTSkillLevel(tSkillLevel);

        // Party slots take the job values exactly as given, including 0 or less, while the item
        // setup below skips those slots.
        characterInfo.partyNpcIds = new int[4];
        characterInfo.partyNpcIds[0] = npcJob1;
        characterInfo.partyNpcIds[1] = npcJob2;
        characterInfo.partyNpcIds[2] = npcJob3;
        characterInfo.partyNpcIds[3] = npcJob4;

        characterInfo.charaAtk = playerAtk;
        characterInfo.charaDef = playerDef;
        characterInfo.charaHp = Mathf.Max(playerHp, 1);

        // Every SaveItemData call in this method passes 0 as its last argument.
        int baseID = 0;

        // Equipment items pass 1 as the third argument to SaveItemData, while NPC job entries
        // below pass 0.
        if (playerWeaponItemId > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(playerWeaponItemId, playerWeaponItemLevel, 1, 0, 0, baseID);
        }

        if (playerAcceItemId > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(playerAcceItemId, playerAcceItemLevel, 1, 0, 0, baseID);
        }

        if (playerPrincessItemId > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(playerPrincessItemId, playerPrincessItemLevel, 1, 0, 0, baseID);
        }

        if (playerPrincessMainGoodsId > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(playerPrincessMainGoodsId, playerPrincessMainGoodsLevel, 1, 0, 0, baseID);
        }

        if (playerPrincessSubGoodsId > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(playerPrincessSubGoodsId, playerPrincessSubGoodsLevel, 1, 0, 0, baseID);
        }

        if (playerSupporterID > 0)
        {
            GoeUserStatusManager.Instance.SetSupporterItemId(playerSupporterID);
            if (playerSupporterLv > 0)
            {
                //サポーター初期化に必要
                GoeInventoryInfo itemInfo = new GoeInventoryInfo(playerSupporterID, playerSupporterLv, 1, 0, 0, 0);
                GoeUserStatusManager.Instance.SetItemInfo(playerSupporterID, itemInfo);
            }
        }

        // Each NPC job is saved as an item at its NPC level, and its weapon is set only after the
        // job passes the check.
        if (npcJob1 > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(npcJob1, npcLevel1, 0, 0, 0, baseID);

            if (npcWeapon1 > 0)
            {
                GoeUserStatusManager.Instance.SetNPCWeaponInfo(npcJob1, npcWeapon1);
            }
        }

        if (npcJob2 > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(npcJob2, npcLevel2, 0, 0, 0, baseID);

            if (npcWeapon2 > 0)
            {
                GoeUserStatusManager.Instance.SetNPCWeaponInfo(npcJob2, npcWeapon2);
            }
        }
        if (npcJob3 > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(npcJob3, npcLevel3, 0, 0, 0, baseID);

            if (npcWeapon3 > 0)
            {
                GoeUserStatusManager.Instance.SetNPCWeaponInfo(npcJob3, npcWeapon3);
            }
        }
        if (npcJob4 > 0)
        {
            GoeUserStatusManager.Instance.SaveItemData(npcJob4, npcLevel4, 0, 0, 0, baseID);

            if (npcWeapon4 > 0)
            {
                GoeUserStatusManager.Instance.SetNPCWeaponInfo(npcJob4, npcWeapon4);
            }
        }

        // Runs last, after every item, supporter and NPC entry above has been written.
        if (playerAtkHpAutoCalc)
        {
            GoeUserStatusManager.Instance.SavePlayerCharacterStatus();
        }
    }

    /// <summary>
    /// Writes into the same BattleData that DebugBattlePlanning has just reset and setBattleData
    /// has filled.
    /// </summary>
    private void setFriendDebugData()
    {
        NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;

        battleData.friendInfo.charaName = friendName;
        battleData.friendInfo.charaLevel = friendLevel;
        battleData.friendInfo.charaExp = 0;
        // Job is set to 0 here and replaced later, after the weapon id check.
        battleData.friendInfo.charaJob = 0;

        battleData.friendInfo.weaponItemId = friendWeaponItemId;
        battleData.friendInfo.acceItemId = friendAcceItemId;
        battleData.friendInfo.princessItemId = friendPrincessItemId;
        battleData.friendInfo.princessItemLv = friendPrincessItemLevel;

        GoeDynamicStatusManager.Instance.SelectFrinedSupporter = friendSupporterID;
        GoeDynamicStatusManager.Instance.SelectFrinedSupporterLV = friendSupporterLv;
        GoeDynamicStatusManager.Instance.SelectFrinedSupporterAtk = friendSupporterAtk;
        GoeDynamicStatusManager.Instance.SelectFrinedSupporterHP = friendSupporterHP;

        battleData.friendInfo.princessAcceItemId[0] = friendPrincessAcceItemId;
        battleData.friendInfo.princessAcceItemId[1] = friendPrincessAcceItemId;

        battleData.friendInfo.charaAtk = friendAtk;
        battleData.friendInfo.charaDef = friendDef;
        battleData.friendInfo.charaHp = friendHp;

        //スキルレベル
        battleData.friendInfo.skillLevel = friendWeaponItemLevel;

        //武器ではなくて、防具が設定されていたら、防具の値を設定
        int jobID = 0;
        // Example: 10000 is not under 10000, so the job comes from GetJobFromWeaponID and the
        // weapon id is kept.
        if (friendWeaponItemId < 10000)
        {
            jobID = friendWeaponItemId;
            battleData.friendInfo.weaponItemId = 0;
        }
        else
        {
            jobID = GoeUserStatusManager.Instance.GetJobFromWeaponID(friendWeaponItemId);
        }
        battleData.friendInfo.charaJob = jobID;

        if (friendAtkHpAutoCalc)
        {
            GoeUserStatusManager.Instance.SetOtherCharacterStatus(battleData.friendInfo);
        }

        // The friend flag is written last, after any status calculation.
        battleData.friendInfo.friendFlag = friendFlag;
    }

    /// <summary>
    /// Applies the four NPC slots in order with their own attack and HP values.
    /// </summary>
    private void setNpcDebugData()
    {
        setNpcStatus(npcJob1, npcAtk1, npcHp1);
        setNpcStatus(npcJob2, npcAtk2, npcHp2);
        setNpcStatus(npcJob3, npcAtk3, npcHp3);
        setNpcStatus(npcJob4, npcAtk4, npcHp4);
    }

    private void setNpcStatus(int npcId, int npcAtk, int npcHp)
    {
        // Slots with an id of 0 or less have no avatar to adjust.
        if (npcId <= 0)
            return;

        // When both values are 0, nothing would be overridden, so the avatar lookup is skipped.
        if (npcAtk == 0 && npcHp == 0)
            return;

        BriterenAvatar avatar = GoeAvatarManager.Instance.GetAvatar("npc_" + npcId, false);
        if (avatar)
        {
            NorvaLixController2 battleController = avatar.GetBattleController();
            if (battleController)
            {
                if (npcAtk > 0)
                {
                    // Only values above 0 are written, so a negative attack leaves the controller
                    // as it was.
                    battleController.atkPower = npcAtk;
                }

                if (npcHp > 0)
                {
                    battleController.hpMaxPower = npcHp;
                    // HP sets both the maximum and the current value, so the NPC starts at full
                    // health.
                    battleController.hpPower = npcHp;
                }
            }

            // Every avatar found here goes to RecycleAvatar, whether or not it had a battle
            // controller.
            GoeAvatarManager.Instance.RecycleAvatar(avatar);
        }
    }

    /// <summary>
    /// Stage levels are read from stagelvs as id selectStageID × 100 + stage, for stage = 1, 2, 3
    /// and so on. The loop stops at the first id that is missing. Each stage level found adds one
    /// wave data entry holding coins, tiaras, tickets and up to ten enemy pops.
    /// </summary>
    private void setBattleData()
    {
        NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;

        bool areaFirstFlag = true;

        // The loop has no bound of its own; only the missing-id break ends it.
        for (int stage = 1; ; stage++)
        {
            GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagelvs");

            // Example: stage 101 and stage level 2 give 10102.
            int stageLvid = GoeDynamicStatusManager.Instance.SelectStageID * 100 + stage;

            if (!tableData.ContainsId(stageLvid))
            {
                // The warning is shown only when not even the first stage level exists; later
                // misses simply end the loop.
                if (areaFirstFlag)
                {
                    Debug.LogWarning("ステージデータが読み込めません！");
                }
                break;
            }

            NorvaLixWaveData waveData = battleData.AddWaveData();

            //WAve
            waveData.stageCoinValue = tableData.GetIntFromId(stageLvid, "stage_coin_price");

            int addCoinAXOR1 = 0;
            int addCoinBXOR1 = 0;

            int stageCoinNum = tableData.GetIntFromId(stageLvid, "stage_coin_num");
            int coinSmallProb = tableData.GetIntFromId(stageLvid, "coin_small_prob");
            int coinBigProb = tableData.GetIntFromId(stageLvid, "coin_big_prob");
            int coinNoneProb = tableData.GetIntFromId(stageLvid, "coin_none_prob");

            for (int i = 0; i < stageCoinNum; i++)
            {
                // The upper bound of Range is exclusive. With weights 30, 10 and 60, rolls run
                // from 0 to 99: 0–29 count A, 30–39 count B, and 40–99 give nothing.
                int rand = UnityEngine.Random.Range(0, coinSmallProb + coinBigProb + coinNoneProb);

                // The second test compares rand against the running total of the small and big
                // weights, so rolls in the big range count as B; a roll in the none range gives no
                // coin, and only when every weight is 0 does the roll count as A.
                if (rand < coinSmallProb)
                {
                    //AXOR
                    addCoinAXOR1 += 1;
                }
                else if (rand < coinSmallProb + coinBigProb)
                {
                    //BXOR
                    addCoinBXOR1 += 1;
                }
                else if (coinNoneProb <= 0)
                {
                    //AXOR
                    addCoinAXOR1 += 1;
                }
            }

            waveData.stageCoinCountA = addCoinAXOR1;
            waveData.stageCoinCountB = addCoinBXOR1;

            // The tiara price is a fixed 1000 instead of a table value.
            waveData.stageTiaraPrice = 1000;
            waveData.stageTiaraNum = tableData.GetIntFromId(stageLvid, "stage_tiara_num");
            waveData.stagePayTicketNumber = tableData.GetIntFromId(stageLvid, "pay_ticket_num");

            // Missions come from the first stage level only, and their progress values start at 0.
            if (areaFirstFlag)
            {
                battleData.missions[0] = tableData.GetIntFromId(stageLvid, "mission_01");
                battleData.missions[1] = tableData.GetIntFromId(stageLvid, "mission_02");
                battleData.missions[2] = tableData.GetIntFromId(stageLvid, "mission_03");

                battleData.missionValues[0] = 0;
                battleData.missionValues[1] = 0;
                battleData.missionValues[2] = 0;
            }

            // Waves 1 to 10 are tried. A missing pop id skips that wave, leaving its enemyPops
            // entry as Init left it.
            for (int wave = 1; wave <= 10; wave++)
            {
                GoeTableData enemypopsTableData = GoeDataTableManager.Instance.GetTableData("enemypops");

                // Example: stage 101, stage level 2 and wave 3 give (10102) × 100 + 3 = 1010203.
                int stageLvPopId = (GoeDynamicStatusManager.Instance.SelectStageID * 100 + stage) * 100 + wave;

                if (!enemypopsTableData.ContainsId(stageLvPopId))
                {
                    continue;
                }

                int probTotalVal = enemypopsTableData.GetIntFromId(stageLvPopId, "prob_total_val");
                // The first slot whose running total of weights exceeds the roll is picked. With
                // weights 50, 30 and 20 and a total of 100, a roll of 65 passes 50, stops under
                // 80, and picks slot 2. A roll at or above the sum of all ten weights sets no
                // enemy.
                int popProbRand = UnityEngine.Random.Range(0, probTotalVal);

                int sumProbVal = 0;

                for (int popidx = 1; popidx <= 10; popidx++)
                {
                    string enemyIdLabel = string.Format("enemy_id_{0:D2}", popidx);
                    string probLabel = string.Format("prob_{0:D2}", popidx);

                    int enemyId = enemypopsTableData.GetIntFromId(stageLvPopId, enemyIdLabel);
                    int prob = enemypopsTableData.GetIntFromId(stageLvPopId, probLabel);

                    sumProbVal += prob;

                    if (popProbRand < sumProbVal)
                    {
                        // Waves are numbered from 1 and enemyPops indexes from 0, hence wave - 1.
                        EnemyPopInfo2 enemyPopInfo = waveData.enemyPops[wave - 1];
                        enemyPopInfo.enemyID = enemyId;

                        // Drops are rolled only for enemies that have an enemydrops row.
                        if (GoeDataTableManager.Instance.ContainsId("enemydrops", enemyId))
                        {
                            // HP drops and death drops share one index, so 2 HP drops and 1 death
                            // drop fill slots 0, 1 and 2 in that order.
                            int dropcount = 0;

                            //HP落下判定
                            enemyPopInfo.hpDropCount = GoeDataTableManager.Instance.GetIntFromLabel("enemydrops", enemyId, "hp_drop_count");
                            for (int dropid = 0; dropid < enemyPopInfo.hpDropCount; dropid++)
                            {
                                enemyPopInfo.dropinfo[dropcount] = choiseHpDrop(enemyId);
                                dropcount++;
                            }

                            //死亡時判定
                            enemyPopInfo.deadDropCount = GoeDataTableManager.Instance.GetIntFromLabel("enemydrops", enemyId, "dead_drop_count");
                            for (int dropid = 0; dropid < enemyPopInfo.deadDropCount; dropid++)
                            {
                                enemyPopInfo.dropinfo[dropcount] = choiseDeadDrop(enemyId);
                                dropcount++;
                            }

                            // Each index listed in INDEX_THIEF_BOX is filled after the other
                            // drops, with 100000000 plus a gold box roll, which is 100000000 when
                            // the box yields nothing.
                            foreach (int idx in NorvaLixData2.INDEX_THIEF_BOX)
                            {
                                enemyPopInfo.dropinfo[idx] = 100000000 + choiseDropBox(3);
                            }
                        }

                        break;
                    }
                }

            }

            // Cleared after the first stage level, so the missions and the missing-data warning
            // apply only to it.
            areaFirstFlag = false;

        }

        if (exWaveTest)
        {
            battleData.exWaveFlag = true;
        }

        // The state is set to Success at the end even when no stage level was found.
        battleData.state = NorvaLixData2.DataState.Success;
    }

    /// <summary>
    /// Rolls one HP drop for an enemy from cumulative weights in a fixed order: empty, weapon exp,
    /// accessory exp, princess exp, coin, then wood, silver and gold boxes. The return code is 0
    /// for none, 1000000 to 4000000 for the plain kinds, and 5000000, 6000000 or 7000000 plus an
    /// item id for boxes. If a box roll returns 0, the next box test also passes because the total
    /// only grows, so silver and then gold are tried before 0 is returned.
    /// </summary>
    private int choiseHpDrop(int eid)
    {
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("enemydrops");

        if (!tableData.ContainsId(eid))
        {
            return 0;
        }

        // The column name carries the test rank, so rank 2 reads prob_total_val_rank2.
        int probTotalVal = tableData.GetIntFromId(eid, "prob_total_val_rank" + testStageRank);

        // A total of 0 or less means no roll is made and no drop is given.
        if (probTotalVal > 0)
        {
            int sumProbTotalVal = 0;

            // Example: with empty 40, weapon 20 and a total of 100, a roll of 50 is past 40 but
            // under 60, which gives weapon exp. A roll at or above the sum of all the weights
            // returns 0.
            int rand = UnityEngine.Random.Range(0, probTotalVal);

            sumProbTotalVal += tableData.GetIntFromId(eid, "empty");
            if (rand < sumProbTotalVal)
            {
                //なにもなし
                return 0;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "weapon_exp");
            if (rand < sumProbTotalVal)
            {
                //武器のExp付与
                return 1000000;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "acce_exp");
            if (rand < sumProbTotalVal)
            {
                //アクセのExp付与
                return 2000000;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "hime_exp");
            if (rand < sumProbTotalVal)
            {
                //姫のExp付与
                return 3000000;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "coin");
            if (rand < sumProbTotalVal)
            {
                //コイン付与
                return 4000000;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "wood_box_rank" + testStageRank);
            if (rand < sumProbTotalVal)
            {
                //木箱付与
                int boxid = choiseDropBox(1);
                if (boxid > 0)
                {
                    return 5000000 + boxid;
                }
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "silver_box_rank" + testStageRank);
            if (rand < sumProbTotalVal)
            {
                //銀箱付与
                int boxid = choiseDropBox(2);
                if (boxid > 0)
                {
                    return 6000000 + boxid;
                }
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "gold_box_rank" + testStageRank);
            if (rand < sumProbTotalVal)
            {
                //金箱付与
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
    /// Same cumulative roll as choiseHpDrop, but on the death columns, for drops on defeat. It
    /// returns the same codes and has the same box fallthrough.
    /// </summary>
    private int choiseDeadDrop(int eid)
    {
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("enemydrops");

        if (!tableData.ContainsId(eid))
        {
            return 0;
        }

        // Example: rank 3 reads prob_total_val_death_rank3.
        int probTotalVal = tableData.GetIntFromId(eid, "prob_total_val_death_rank" + testStageRank);

        if (probTotalVal > 0)
        {
            int sumProbTotalVal = 0;

            int rand = UnityEngine.Random.Range(0, probTotalVal);

            sumProbTotalVal += tableData.GetIntFromId(eid, "empty_death");
            if (rand < sumProbTotalVal)
            {
                //なにもなし
                return 0;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "weapon_exp_death");
            if (rand < sumProbTotalVal)
            {
                //武器のExp付与
                return 1000000;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "acce_exp_death");
            if (rand < sumProbTotalVal)
            {
                //アクセのExp付与
                return 2000000;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "hime_exp_death");
            if (rand < sumProbTotalVal)
            {
                //姫のExp付与
                return 3000000;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "coin_death");
            if (rand < sumProbTotalVal)
            {
                //コイン付与
                return 4000000;
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "wood_box_death_rank" + testStageRank);
            if (rand < sumProbTotalVal)
            {
                //木箱付与
                int boxid = choiseDropBox(1);
                if (boxid > 0)
                {
                    return 5000000 + boxid;
                }
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "silver_box_death_rank" + testStageRank);
            if (rand < sumProbTotalVal)
            {
                //銀箱付与
                int boxid = choiseDropBox(2);
                if (boxid > 0)
                {
                    return 6000000 + boxid;
                }
            }

            sumProbTotalVal += tableData.GetIntFromId(eid, "gold_box_death_rank" + testStageRank);
            if (rand < sumProbTotalVal)
            {
                //金箱付与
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
    /// Rolls one item for a box type (1 wood, 2 silver, 3 gold) from the stagedrops row
    /// selectStageID × 100 + type. For stage 101 and gold, that row is 10103. The item comes
    /// through up to 100 weighted drop groups and then choiseDropGroup. The result is 0 when the
    /// row, the roll or a group is missing.
    /// </summary>
    private int choiseDropBox(int boxtype)
    {
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedrops");

        int stageboxid = GoeDynamicStatusManager.Instance.SelectStageID * 100 + boxtype;

        if (tableData.ContainsId(stageboxid))
        {
            int sumBoxProbVal = tableData.GetIntFromId(stageboxid, "prob_sum");

            int boxProbRand = UnityEngine.Random.Range(0, sumBoxProbVal);

            // A roll of exactly 0 also returns nothing, so with prob_sum 100 only rolls 1–99
            // continue. A prob_sum of 0 always rolls 0.
            if (boxProbRand <= 0)
            {
                //備考：確率が０の場合はなにもなし
                return 0;
            }

            int sumProbVal = 0;

            for (int dropGroupIdx = 1; dropGroupIdx <= 100; dropGroupIdx++)
            {
                string groupKeyName = string.Format("group_{0:D3}", dropGroupIdx);
                string probKeyName = string.Format("prob_{0:D3}", dropGroupIdx);

                int dropGroupId = tableData.GetIntFromId(stageboxid, groupKeyName);
                int prob = tableData.GetIntFromId(stageboxid, probKeyName);

                // A group id of 0 or less marks the end of the filled columns, and the roll counts
                // as no drop.
                if (dropGroupId <= 0)
                {
                    //備考：ケツに到達
                    return 0;
                }

                sumProbVal += prob;

                // Example: with groups weighted 30 and 70, a roll of 45 passes 30 and stops under
                // 100, so the second group is used.
                if (boxProbRand < sumProbVal)
                {
                    return choiseDropGroup(dropGroupId);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Picks an item id inside a drop group, using the same cumulative roll over up to 100
    /// item/prob column pairs as choiseDropBox. It returns 0 for a missing group, a roll of 0, or
    /// reaching an empty item column.
    /// </summary>
    private int choiseDropGroup(int groupid)
    {
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("dropgroups");

        if (tableData.ContainsId(groupid))
        {
            int sumProbVal = tableData.GetIntFromId(groupid, "prob_sum");

            int groupProbRand = UnityEngine.Random.Range(0, sumProbVal);

            // As in choiseDropBox, a roll of exactly 0 gives no item, and so does a prob_sum of 0.
            if (groupProbRand <= 0)
            {
                //確率が0
                return 0;
            }

            int sumProbVal2 = 0;

            for (int itemId = 1; itemId <= 100; itemId++)
            {
                string itemKeyName = string.Format("item_{0:D3}", itemId);
                string probKeyName = string.Format("prob_{0:D3}", itemId);

                int itemIdResult = tableData.GetIntFromId(groupid, itemKeyName);
                int prob = tableData.GetIntFromId(groupid, probKeyName);

                if (itemIdResult <= 0)
                {
                    //おわり
                    return 0;
                }

                sumProbVal2 += prob;

                if (groupProbRand < sumProbVal2)
                {
                    // The item id is returned as stored; callers add the box code on top.
                    return itemIdResult;
                }
            }
        }

        return 0;
    }
}
