/*
 * Handles part of the battle manager's work. It computes the forced-attribute damage multiplier
 * from a rock-paper-scissors matchup, removes the princess-order unit after a fade, and checks
 * player and helper data before a battle. It also runs the server exchanges that start, resume and
 * finish a battle. SendBattlePlanning and SendBattleRecovery reset BattleData, set its state to
 * Download, send a GalreBexVariable request with FinBattlePlanning as the callback, and poll every
 * frame until that callback changes the state. FinBattlePlanning unpacks BattlePlanningHash into
 * wave, mission, enemy, gambler and token data and sets Success last, which is what
 * IsBattleDataDownload reports. SendBattleResult works the same way, waiting on the Result state.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルマネジャー
/// バトルのデータを管理し、バトルの終了判定のチェックを行う
/// </summary>
public partial class NorvaLixManager : MonoBehaviour {

	/// <summary>
	/// Read-only view of nowShotPlayer; CancelPrincessOrder sets the field to null, so callers can
	/// get null once a princess order has ended.
	/// </summary>
	public BriterenPlayerBattleController2 NowShotPlayer { get { return nowShotPlayer; } }

	public NorvaLixShotRouletteGUI shotRoulette {
		get;
		set;
	}

	public int PreviewStartSkillNo { get { return preViewStartSkillNo; } }
	public int preViewEquipItemID {
		get;
		set;
	}
	/// <summary>
	/// スキル装備時に回避マスを探すか(手動でスキルを最初から3つ準備する時に真にする)
	/// </summary>
	public bool EnabledSearchGimmick {
		get;
		set;
	}

    /// <summary>
    /// プレイヤーの攻撃側属性を基に、促し属性石が発動可能か判定する
    /// </summary>
    /// <param name="assailantAttributeType">促し属性石が発動するかどうか計算したい攻撃側キャラの属性タイプ</param>
    /// <param name="injuredAttributeType">促し属性石が発動するかどうか計算したい防御側キャラの属性タイプ</param>
    /// <param name="attrBreak">属性解放フラグ</param>
    /// <param name="forcedAttributePoint">出力。攻撃後の座標更新に使用する</param>
    /// <returns>促し属性石のダメージ補正値</returns>
    public float GetAssailantForcedAttributeRate(NorvaLix.AttributeType assailantAttributeType, NorvaLix.AttributeType injuredAttributeType, bool attrBreak, out int forcedAttributePoint)
    {
        // 促し属性石の補正値
        float rate = 1.0f;
        // 促し属性石によるポイント計算
        forcedAttributePoint = 0;

        // 促し属性石発動バトルだったら補正値を考慮
        if (m_ForcedAttributeBattleData.IsForcedAttributeBattle())
        {
            // 属性解放の場合
            if (attrBreak == true)
            {
                // Attribute release counts as a positive hit whatever the two types are, so the
                // matchup checks below are skipped.
                forcedAttributePoint = 1;
            }
            else
            {
                // グーの場合
                if (assailantAttributeType == NorvaLix.AttributeType.Goo)
                {
                    // チョキに当てたらポイント１追加
                    if (injuredAttributeType == NorvaLix.AttributeType.Choki)
                    {
                        // Goo beats Choki, Choki beats Par and Par beats Goo for +1; the reverse
                        // pairing gives -1; the same type or any other type leaves 0. Example:
                        // Choki attacking Goo gives -1.
                        forcedAttributePoint = 1;
                    }
                    // パーに当てたらポイント１減少
                    else if (injuredAttributeType == NorvaLix.AttributeType.Par)
                    {
                        forcedAttributePoint = -1;
                    }
                }
                // チョキの場合
                else if (assailantAttributeType == NorvaLix.AttributeType.Choki)
                {
                    // パーに当てたらポイント１追加
                    if (injuredAttributeType == NorvaLix.AttributeType.Par)
                    {
                        forcedAttributePoint = 1;
                    }
                    // グーに当てたらポイント減少
                    else if (injuredAttributeType == NorvaLix.AttributeType.Goo)
                    {
                        forcedAttributePoint = -1;
                    }
                }
                // パーの場合
                else if (assailantAttributeType == NorvaLix.AttributeType.Par)
                {
                    // グーに当てたらポイント１追加
                    if (injuredAttributeType == NorvaLix.AttributeType.Goo)
                    {
                        forcedAttributePoint = 1;
                    }
                    // チョキに当てたらポイント１減少
                    else if (injuredAttributeType == NorvaLix.AttributeType.Choki)
                    {
                        forcedAttributePoint = -1;
                    }
                }
            }

            // プラス発動していたらブースト倍率を習得
            if (forcedAttributePoint > 0 || attrBreak == true)
            {
                // Example: Par hitting Goo sets the point to 1, so the positive rate is returned;
                // a point of 0 without attribute release keeps the rate at 1.0.
                rate = m_ForcedAttributeBattleData.GetPositiveRate();
            }
            // マイナス発動していたらマイナス倍率を取得
            else if (forcedAttributePoint < 0)
            {
                // Only a -1 matchup reaches this branch, so the negative rate applies just to
                // disadvantaged hits.
                rate = m_ForcedAttributeBattleData.GetNegativeRate();
            }
        }

        // Outside a forced-attribute battle the result is always 1.0 with a point of 0, whatever
        // the arguments.
        return rate;
    }
    /// <summary>
    /// 先導スキルで使用されるアバターを指定時間経過で破棄する
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator FadeOutAndDeletePrincessOrderUnit()
    {
        // Without an active shot player nothing fades and CancelPrincessOrder is not called.
        if (nowShotPlayer != null)
        {

            // A one-second fade is used when princessUnit is null.
            float fadeOutTime = 1;
            if (princessUnit != null)
            {
                fadeOutTime = princessUnit.FadeOutTimeForPrincessOrderUnit;
            }
            // The alpha reaches 0 over the same time the coroutine waits, so the avatar is
            // recycled only after it has faded out.
            nowShotPlayer.SetAlphaAnimation(0, fadeOutTime, false);
            yield return new WaitForSeconds(fadeOutTime);

            this.CancelPrincessOrder();
        }
    }
    /// <summary>
    /// 王女先導スキルを終了する
    /// </summary>
    private void CancelPrincessOrder()
    {
        // Buffs and velocity are cleared before the avatar goes back to the pool, so a reused
        // avatar does not carry this unit's state.
        nowShotPlayer.AbsoluteResetAllSkillBuff();
        nowShotPlayer.ResetRigidbodyVelocity(false);
        GoeAvatarManager.Instance.RecycleAvatar(nowShotPlayer.GetAvatar());
        nowShotPlayer = null;

        m_SkipAddKickCount = true;

        // princessUnit is told last, after the shot player reference has already been cleared.
        princessUnit.EndPrincessOrder();
    }

    /// <summary>
    /// ポーズメニューのフラグの更新
    /// </summary>
    /// <param name="sw">真ならポーズメニューを開く</param>
    public void UpdatepauseMenuFlag(bool sw)
    {
        this.pauseMenuFlag = sw;
    }

    /// <summary>
    /// 行動禁止ルーレットのデータを初期化する
    /// </summary>
    /// <param name="stageId"></param>
    public void InitializeForbidShotBattleData(int stageId)
    {
        // Also called from SendBattlePlanning and SendBattleRecovery with the same stage id used
        // for the server request.
        m_ForbidShotBattleData.InitializeSet(stageId);
    }

    /// <summary>
    /// Hides the total damage display, and does nothing when either the GUI or its total damage
    /// manager is missing.
    /// </summary>
    private void HideBattleTotalDamageManager()
    {
        if (battleDamageManagerGUI != null) {
            if(battleDamageManagerGUI.battleTotalDamageManager != null){
                battleDamageManagerGUI.battleTotalDamageManager.Hide();					
            }
        }
    }
    /// <summary>
    /// クリア画面でのEXP加算を行う
    /// </summary>
    /// <param name="type"></param>
    /// <param name="count"></param>
    public void UpdateBattleClearExp(NorvaLix.DropItemType type, int count)
    {
        // Unity's object test is false for a null or destroyed clear screen, so the EXP update is
        // then skipped.
        if (battleClearGUI) {
            battleClearGUI.UpdateExp(type, count);
        }
    }
    /// <summary>
    /// 緊急エラーのためバトル開始をやめて、タイトルへ戻す
    /// </summary>
    /// <param name="messageNo"></param>
    /// <param name="deleteBattleResume"></param>
    /// <returns></returns>
    public IEnumerator StartBattleInitErrorDialog(int messageNo = 20000089, bool deleteBattleResume = true)
    {
        // Reset before the dialog opens; initErrorDialogMessage sets it to true when the dialog is
        // answered, which ends the wait loop below.
        initErrorDialogClose = false;
        CallBack.CallBack cb = new CallBack.CallBack(initErrorDialogMessage);
        GoePopUpManager.Instance.CreateDialog(
            NorvaLix.DialogType.OK,
                cb,
                messageNo);

        while (!initErrorDialogClose) {
            yield return new WaitForEndOfFrame();
        }

        // The restart to the title runs only after the dialog has closed, and deleteBattleResume
        // decides whether resume data is dropped.
        GoeSceneManager.Instance.GameRestart(deleteBattleResume, GoeSceneManager.RestartType.Title);
    }
    /// <summary>
    /// Dialog callback: it removes the dialog and releases the wait whatever callback type arrives,
    /// because the OK branch does nothing.
    /// </summary>
    private void initErrorDialogMessage(NorvaLix.CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();

        if (Type == NorvaLix.CallBackType.OK) {
            // 特に処理はない
        }

        initErrorDialogClose = true;
    }
    /// <summary>
    /// バトル開始時における、パーティ・装備アイテム・協力NPC・自分の王女に起こっているエラーを検出する
    /// </summary>
    /// <returns></returns>
    public bool CheckBattleInitData()
    {
        GoeLogManager.Instance.Log("バトルデータチェック開始...");

        // The player is checked first, and the first failure stops the check, so the helper is not
        // examined when the player fails.
        if (!checkPlayerCharacter()) { return false; }
        if (!checkHelperCharacter()) { return false; }

        GoeLogManager.Instance.Log("バトルデータチェック問題なし");

        return true;
    }
    private bool checkHelperCharacter()
    {
        // friendInfo is filled by SetFriendData in SendBattlePlanning and again in
        // FinBattlePlanning.
        GoeCharacterInfo helperInfo = GoeDynamicStatusManager.Instance.BattleData.friendInfo;

        if (!checkJob(helperInfo.charaJob, helperInfo.charaLevel)) return false;

        // A level equal to or above MIN_CLIENT_SAVE_ID fails the check.
        if (helperInfo.charaLevel >= MIN_CLIENT_SAVE_ID) return false;	// クライアント内ＩＤ

        return true;
    }
    private bool checkPlayerCharacter()
    {
        GoeCharacterInfo playerInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();

        if (!checkJob(playerInfo.charaJob, playerInfo.charaLevel)) return false;

        if (playerInfo.charaLevel >= MIN_CLIENT_SAVE_ID) return false;	// クライアント内ＩＤ

        // Each equipped id must be 0 or be both owned and present in the item table; see
        // checkItemInventory.
        if (!checkItemInventory(playerInfo.weaponItemId)) return false;    // 武器IDをチェック
        if (!checkItemInventory(playerInfo.acceItemId)) return false;    // 防具IDをチェック
        if (!checkItemInventory(playerInfo.princessItemId)) return false;    // プリンセス衣装アイテムIDをチェック
        if (!checkItemInventory(playerInfo.princessAcceItemId[0])) return false;    // プリンセスアクセサリー１IDをチェック
        if (!checkItemInventory(playerInfo.princessAcceItemId[1])) return false;    // プリンセスアクセサリー２IDをチェック
        // Exactly four party slots are read, so partyNpcIds needs at least four entries. Any of
        // these rejects the battle: an empty slot (0), no inventory entry, a level of zero or
        // less, or a failing checkJob.
        for (int i = 0; i < 4; i++)
        {
            int itemId = playerInfo.partyNpcIds[i];
            if (itemId == 0)
            {
                //パーティの入れ替わりで、パーティの枠が空いているはずはない
                return false;
            }

            GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(itemId);
            if (itemInfo == null)
            {
                //カードに不整合が発生した
                return false;
            }

            int itemLevel = itemInfo.itemLevel;
            if (itemLevel <= 0)
            {
                //カードに不整合が発生した
                return false;
            }

            // Passes the card's item id and level to checkJob, which needs a levelups row for the
            // level and an add_atk_ key built from the id.
            if (!checkJob(itemId, itemLevel))
            {
                //カードに不整合が発生した
                return false;
            }
        }
        return true;


    }

    /// <summary>
    /// キャラの武器・防具IDを指定して、所持数が１以上あり所持データが取れることを考慮したＩＤかどうか判定する
    /// </summary>
    /// <param name="itemid"></param>
    /// <returns></returns>
    private bool checkItemInventory(int itemid)
    {
        // 0 means nothing is equipped and passes without any inventory or table lookup.
        if (itemid == 0) return true;	// 習得していない時は 0 なのでOK（装備していないという意味)

        if (GoeUserStatusManager.Instance.GetItemNumInfo(itemid) <= 0) return false;	// 所持数が１以下

        // Checked only after the owned count, so an unowned id fails before the table is
        // consulted.
        if (!GoeDataTableManager.Instance.ContainsId("itemdatas", itemid)) return false;	// クライアントにない

        return true;
    }
    /// <summary>
    /// レベルアップ時の武器・防具の伸び率値が取れるか判定する
    /// </summary>
    /// <param name="job"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    private bool checkJob(int job, int lv)
    {
        // Both must exist. Example: job 3 at level 10 needs levelups row 10 and the key add_atk_3.
        if (!GoeDataTableManager.Instance.ContainsId("levelups", lv)) return false;	// クライアントにない

        string str = "add_atk_" + job;
        if (!GoeDataTableManager.Instance.ContainsKey("levelups", str)) return false;	// 存在しない

        return true;
    }
	
	// ゲーム開始時に行われるサーバー引き（ステージ情報のダウンロード）
	public IEnumerator SendBattlePlanning(GameObject debugObj, string debugFuncMes)
	{
		// A non-null debug object skips the server exchange entirely and only sends the named
		// message to that object.
		debugMessageObject = debugObj;
		debugMessageFunction = debugFuncMes;
		if (debugMessageObject == null) {
			// Reads the selection made before the battle; SendBattleRecovery writes these same
			// fields from resume data.
			int stageid = GoeDynamicStatusManager.Instance.SelectStageID;
			int stagelv = GoeDynamicStatusManager.Instance.SelectStageLV;
			int friendCode = GoeDynamicStatusManager.Instance.SelectFriendCode;
			int battletype = (int)GoeDynamicStatusManager.Instance.SelectBattleType;

			// Rank, forced-attribute and forbid-shot data are set up from the stage id and level
			// before any network work.
			InitializeRankType(stagelv);

            // 属性強制発動バトルデータの初期化
            InitializeForcedAttributeBattleData(stageid, stagelv);

            // 行動禁止ルーレットのデータの初期化
            InitializeForbidShotBattleData(stageid);

            // BattleData is reset and then marked Download; the polling loop below depends on
            // Download lasting until the callback runs.
            GoeDynamicStatusManager.Instance.BattleData.Init(true);
			GoeDynamicStatusManager.Instance.BattleData.state = NorvaLixData2.DataState.Download;

			// The planning request is sent only after the patch hash check finishes.
			yield return StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());

			// Friend data must be set here because the dress, level and accessory values below are
			// read from it.
			GoeDynamicStatusManager.Instance.BattleData.friendInfo.SetFriendData(GoeDynamicStatusManager.Instance.SelectFriendData);

			int frienddressid = GoeDynamicStatusManager.Instance.BattleData.friendInfo.princessItemId;
			int frienddresslv = GoeDynamicStatusManager.Instance.BattleData.friendInfo.princessItemLv;
			int friendlv = GoeDynamicStatusManager.Instance.BattleData.friendInfo.charaLevel;
			// Accessory slots 0 and 1 are read, so both accessory arrays need at least two
			// entries.
			int friendAccId1 = GoeDynamicStatusManager.Instance.BattleData.friendInfo.princessAcceItemId[0];
			int friendAccLv1 = GoeDynamicStatusManager.Instance.BattleData.friendInfo.princessAcceItemLv[0];
			int friendAccId2 = GoeDynamicStatusManager.Instance.BattleData.friendInfo.princessAcceItemId[1];
			int friendAccLv2 = GoeDynamicStatusManager.Instance.BattleData.friendInfo.princessAcceItemLv[1];
            int friendJobId = GoeDynamicStatusManager.Instance.BattleData.GetFriendJobId();
            int friendSkillLevel = GoeDynamicStatusManager.Instance.BattleData.GetFriendSkillLevel();
			int frindSupporter = GoeDynamicStatusManager.Instance.SelectFrinedSupporter;

			CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinBattlePlanning);
			// FinBattlePlanning receives the result code and sets the state to Success or
			// ErrorServer.
			GalreBexVariable.Instance.BattlePlanning(battletype,
														stageid, stagelv, 
														friendCode, frienddressid, frienddresslv, friendlv, friendAccId1, friendAccLv1, friendAccId2, friendAccLv2,
														friendJobId, friendSkillLevel, frindSupporter,
														cb);

			// Polls once per frame until FinBattlePlanning moves the state off Download.
			while (GoeDynamicStatusManager.Instance.BattleData.state == NorvaLixData2.DataState.Download) { 
				yield return new WaitForEndOfFrame(); 
			}

			// On failure the coroutine only logs and stops; callers learn the outcome through
			// IsBattleDataDownload.
			if (GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success) {
                Debug.LogWarning("SendBattlePlanning() 失敗！");
				yield break;
			}
		} else {
			// Debug path: no server data is loaded and the state is left untouched.
			Debug.LogWarning("バトルはダミーデータで開始します.");
			debugMessageObject.SendMessage(debugMessageFunction);
		}
	}
	/// <summary>
	/// バトル再開時に行われるサーバーからの情報の再入手
	/// </summary>
	/// <returns></returns>
	public IEnumerator SendBattleRecovery()
	{
		// Set to ErrorServer first, so an early exit for missing resume data leaves
		// IsBattleDataDownload false.
		GoeDynamicStatusManager.Instance.BattleData.state = NorvaLixData2.DataState.ErrorServer;
		
		int stageId;
		int rank;
		int waveIdx;
		int battleType;
		int friendCode;
		int friendFlag;
		// A stageId of 0 from the resume store means there is nothing to resume.
		NorvaLixResume.Instance.GetStageInfo(out stageId, out rank, out waveIdx, out battleType, out friendCode, out friendFlag);
		int token = NorvaLixResume.Instance.GetToken();
		if (stageId == 0) {
			// バトル再開データがない
			yield break;
		}

		// Same initialization as SendBattlePlanning, using the resumed rank as the stage level.
		InitializeRankType(rank);

        // 属性強制発動バトルデータの初期化
        InitializeForcedAttributeBattleData(stageId, rank);

        // 行動禁止ルーレットのデータの初期化
        InitializeForbidShotBattleData(stageId);

		// Writes the resumed stage, rank, type and friend back into the selection fields, so later
		// code sees them as if the player had chosen them.
		GoeDynamicStatusManager.Instance.SelectStageID = stageId;
		GoeDynamicStatusManager.Instance.SelectStageLV = rank;
		GoeDynamicStatusManager.Instance.SelectBattleType = (GoeDynamicStatusManager.BattleType)battleType;
		GoeDynamicStatusManager.Instance.SelectFriendCode = friendCode;
		GoeDynamicStatusManager.Instance.SelectFriendFlag = friendFlag;
		GoeDynamicStatusManager.Instance.GotoBattle = true;
		GoeDynamicStatusManager.Instance.BattleData.Init(true);
		GoeDynamicStatusManager.Instance.BattleData.state = NorvaLixData2.DataState.Download;

		CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinBattlePlanning);
		// Uses the stored resume token and one-time raid token; FinBattlePlanning handles the
		// response exactly as it does for a new battle.
		GalreBexVariable.Instance.BattleRecovery(token, NorvaLixResume.Instance.GetOneTimeRaidToken(), stageId, rank, friendCode, cb);

		while (GoeDynamicStatusManager.Instance.BattleData.state == NorvaLixData2.DataState.Download) { 
			yield return new WaitForEndOfFrame(); 
		}

		if (GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success) {
			Debug.LogWarning("SendBattleRecovery() 失敗！");
			// 再開失敗時はリセットして、続行（通常バトル開始）
			NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);
			NorvaLixResume.Instance.Init();
			yield break;
		}
	}
	/// <summary>
	/// ゲーム開始時に呼ばれるコールバック関数
	/// </summary>
	/// <param name="eCode"></param>
	private void FinBattlePlanning(GalreBex.ErrorCode eCode)
	{
		// Any code other than s_OK marks ErrorServer and leaves the response unread; the waiting
		// coroutine then logs and stops.
		if (eCode != GalreBex.ErrorCode.s_OK) {
			GoeDynamicStatusManager.Instance.BattleData.state = NorvaLixData2.DataState.ErrorServer;
			return;
		}

		NorvaLixData2 battledata = GoeDynamicStatusManager.Instance.BattleData;

		// Optional key; a positive value enables the extra wave, and when the key is absent
		// exWaveFlag keeps the value set by Init.
		if (battledata.BattlePlanningHash.ContainsKey("ex")) {
			battledata.exWaveFlag = (int)battledata.BattlePlanningHash["ex"] > 0 ? true: false;
		}
		
		// stage_exp is required and sets the wave count. AddWaveData runs once per entry. The coin
		// and tiara arrays below are indexed up to the same count, so each must have at least as
		// many entries.
		ArrayList a_expvalue = (ArrayList)battledata.BattlePlanningHash["stage_exp"];
		int stagecount = a_expvalue.Count;
		
		for (int i = 0; i < stagecount; i++) {
			battledata.AddWaveData();                           // 指定したウェーブがないと追加する
			int value = (int)a_expvalue[i];
			battledata.waveDatas[i].stageExpValue = value;
		}
		
		ArrayList a_coinvalue = (ArrayList)battledata.BattlePlanningHash["coin_price"];
		for (int i = 0; i < stagecount; i++) {
			int value = (int)a_coinvalue[i];
			battledata.waveDatas[i].stageCoinValue = value;
		}

		// Each wave's entry is a list of codes: 1 adds to count A, 2 adds to count B, and any
		// other code is ignored. Example: [1,2,1,0] gives A=2 and B=1.
		ArrayList a_coincount = (ArrayList)battledata.BattlePlanningHash["coin_pops"];
		for (int i = 0; i < stagecount; i++) {
			int value1 = 0;
			int value2 = 0;
			ArrayList a_coindata = (ArrayList)a_coincount[i];

			foreach (int value in a_coindata) {
				if (value == 1) {
					value1++;
				}
				else if (value == 2) {
					value2++;
				}
			}
			battledata.waveDatas[i].stageCoinCountA = value1;
			battledata.waveDatas[i].stageCoinCountB = value2;
		}

		// Missions and mission values are copied by index into existing arrays, so the server
		// lists must not be longer than those arrays.
		ArrayList a_missions = (ArrayList)battledata.BattlePlanningHash["missions"];
		for (int i = 0; i < a_missions.Count; i++) {
			int value = (int)a_missions[i];
			battledata.missions[i] = value;
		}
		ArrayList a_missionvalues = (ArrayList)battledata.BattlePlanningHash["mission_values"];
		for (int i = 0; i < a_missionvalues.Count; i++) {
			int value = (int)a_missionvalues [i];
			battledata.missionValues [i] = value;
		}
        // 宝バトルの場合は pr_enemy_popinfos の方を使用する
        ArrayList aEnemyPopInfos = null;
        // enemy_popinfos is used when present and pr_enemy_popinfos only when it is absent; with
        // neither key the enemy pops stay as Init left them.
        if (battledata.BattlePlanningHash.Contains("enemy_popinfos"))
        {
            aEnemyPopInfos = (ArrayList)battledata.BattlePlanningHash["enemy_popinfos"];
        }
        else if (battledata.BattlePlanningHash.Contains("pr_enemy_popinfos"))
        {
            aEnemyPopInfos = (ArrayList)battledata.BattlePlanningHash["pr_enemy_popinfos"];
        }

        if (aEnemyPopInfos != null)
        {
            
            for (int i = 0; i < aEnemyPopInfos.Count; i++)
            {
                // The outer index is the wave, and each Hashtable goes to the enemy pop slot named
                // by its pop_id; null entries and entries without pop_id are skipped.
                ArrayList a_enemypopinfo = (ArrayList)aEnemyPopInfos[i];
                
                foreach (Hashtable enemyInfo in a_enemypopinfo)
                {
                    if (enemyInfo != null && enemyInfo.ContainsKey("pop_id"))
                    {
                        battledata.waveDatas[i].enemyPops[(int)enemyInfo["pop_id"]].SetEnemyPopInfo(enemyInfo);
                    }
                }
            }
        }

		// Friend data is applied again after the response arrives.
		battledata.friendInfo.SetFriendData(GoeDynamicStatusManager.Instance.SelectFriendData);

		// Both buffs are optional and keep their Init values when the key is missing.
		if (battledata.BattlePlanningHash.ContainsKey("coin_buff")) {
			battledata.coinBuff = (int)battledata.BattlePlanningHash["coin_buff"];
		}
		if (battledata.BattlePlanningHash.ContainsKey("drop_buff")) {
			battledata.dropBuff = (int)battledata.BattlePlanningHash["drop_buff"];
		}
		
		// 宝兼用ステージ限定項目
		if (battledata.BattlePlanningHash.ContainsKey("tiara_count"))
		{
			ArrayList a_tiaraNum = (ArrayList)battledata.BattlePlanningHash["tiara_count"];
			for (int i = 0; i < stagecount; i++) {
				int tiaraNum = (int)a_tiaraNum[i];
				battledata.waveDatas[i].stageTiaraNum = tiaraNum;
			}
		}
		if (battledata.BattlePlanningHash.ContainsKey("tiara_price"))
		{
			ArrayList a_tiaraPrice = (ArrayList)battledata.BattlePlanningHash["tiara_price"];
			for (int i = 0; i < stagecount; i++) {
				int tiaraPrice = (int)a_tiaraPrice[i];
				battledata.waveDatas[i].stageTiaraPrice = tiaraPrice;
			}
		}
		
		// Optional like the tiara keys, and indexed per wave up to stagecount.
		if (battledata.BattlePlanningHash.ContainsKey("pay_ticket_num"))
		{
			ArrayList a_payTicketNum = (ArrayList)battledata.BattlePlanningHash["pay_ticket_num"];
			for (int i = 0; i < stagecount; i++) {
				int payTicketNum = (int)a_payTicketNum[i];
				battledata.waveDatas[i].stagePayTicketNumber = payTicketNum;
			}
		}

        // ギャンブラー
        //     ※ギャンブラーはバトルサーバからのレスポンスでのみ情報を得るので、
        //         ココでしかやらないこと。

        if (battledata.BattlePlanningHash.ContainsKey("lm"))
        {
            // Each string is decrypted, read as hexadecimal into a long, and its decimal digits
            // are appended. Example: a string that decrypts to "1A" appends "26".
            System.Object obj = battledata.BattlePlanningHash["lm"];
            var a_gslot_result = obj as ArrayList;
            string result_gamblerslot = string.Empty;
            if (a_gslot_result != null) {
                foreach (string tmp_slot in a_gslot_result) {
                    try {
                        var val_slot = GoeGenericFunction.Instance.DecriptAndRemoveKey(tmp_slot);
                        var convret_slot = System.Convert.ToInt64(val_slot, 16);
                        result_gamblerslot += convret_slot.ToString();
                    } catch (System.FormatException e) {
                        Debug.LogError(tmp_slot + " @ " + e.GetType() + " " + e.Message);
                        result_gamblerslot += "88888888"; // 「大当たり」
                    }
                }
            }

            // Each character becomes one slot result: digits above 8 are clamped to 8 and
            // non-digit characters become 8. Example: "2619" gives [2,6,1,8]. If the value is not
            // an ArrayList, the array is empty.
            char[] gslot_res_strs = result_gamblerslot.ToCharArray();
            battledata.resultGamblerSlot = new int[gslot_res_strs.Length];
            int j = 0;
            foreach (char str in gslot_res_strs) {
                int tmp = int.MaxValue;
                if (int.TryParse(str.ToString(), out tmp)) {
                    if (8 < tmp) {
                        // ※ギャンブルパッケージ用に、8 以上は補正しておく。
                        tmp = 8;
                    }
                    battledata.resultGamblerSlot[j] = tmp;
                } else {
                    battledata.resultGamblerSlot[j] = 8;
                }
                ++j;
            }
        }

        {// 普通ドロップの宝箱
            if (battledata.BattlePlanningHash.ContainsKey("li")) {
                // The decrypted text is split on commas, and only integer pieces are stored,
                // packed to the front; the array is sized for every piece. Example: "5,x,7" gives
                // [5,7,0].
                string result_gambdrop = battledata.BattlePlanningHash["li"].ToString();
                result_gambdrop = GoeGenericFunction.Instance.DecriptAndRemoveKey(result_gambdrop);
                var gambdrop = result_gambdrop.Split(',');
                if (gambdrop != null) {
                    battledata.gamblerDropInfo = new int[gambdrop.Length];
                    int i = 0;
                    foreach (string str in gambdrop) {
                        int tmp = 0;
                        if (int.TryParse(str, out tmp)) {
                            battledata.gamblerDropInfo[i] = tmp;
                            ++i;
                        }
                    }
                }
            }
        }

        {// 激運ドロップの宝箱
            if (battledata.BattlePlanningHash.ContainsKey("liex")) {
                // Same parsing as the normal drop above, stored in gamblerDropInfoEX.
                string result_gambdrop = battledata.BattlePlanningHash["liex"].ToString();
                result_gambdrop = GoeGenericFunction.Instance.DecriptAndRemoveKey(result_gambdrop);
                var gambdrop = result_gambdrop.Split(',');
                if (gambdrop != null) {
                    battledata.gamblerDropInfoEX = new int[gambdrop.Length];
                    int i = 0;
                    foreach (string str in gambdrop) {
                        int tmp = 0;
                        if (int.TryParse(str, out tmp)) {
                            battledata.gamblerDropInfoEX[i] = tmp;
                            ++i;
                        }
                    }
                }
            }
        }

        {// GoldenTimeChance で使用する情報
            if (battledata.BattlePlanningHash.ContainsKey("gtcv")) {
                string crownvalue_enc = battledata.BattlePlanningHash["gtcv"].ToString();
                crownvalue_enc = GoeGenericFunction.Instance.DecriptAndRemoveKey(crownvalue_enc);
                int crownvalue = 0;
                // If the decrypted value does not parse, gamblerGoldenTimeValue keeps its earlier
                // value.
                if (int.TryParse(crownvalue_enc, out crownvalue)) {
                    battledata.gamblerGoldenTimeValue = crownvalue;
                }
            }
        }

		// token is read without a key check, unlike otr_token and ep.
		battledata.token = (int)battledata.BattlePlanningHash["token"];
		if (battledata.BattlePlanningHash.ContainsKey("otr_token")) {
			battledata.otr_token = (int)battledata.BattlePlanningHash["otr_token"];
		}
		if (battledata.BattlePlanningHash.ContainsKey("ep"))
		{// 配備EX
			// Copied by index into poolEXP; SendBattleResult later copies poolEXP into a
			// four-entry array.
			ArrayList a_exvalue = (ArrayList)battledata.BattlePlanningHash["ep"];
			for (int i = 0; i < a_exvalue.Count; i++)
			{
				int expvalue = (int)a_exvalue[i];
				battledata.poolEXP[i] = expvalue;
			}
		}

		if (battledata.BattlePlanningHash.ContainsKey("glm")) {
			// Each gambler-girls key is optional, and its raw value is handed to
			// GamblerGirlsSlotData for parsing.
			battledata.GamblerGirlsSlotData.SetLotResults(battledata.BattlePlanningHash["glm"] as ArrayList);
		}
		if (battledata.BattlePlanningHash.ContainsKey("ggtcv")) {
			battledata.GamblerGirlsSlotData.SetCrownValue(battledata.BattlePlanningHash["ggtcv"].ToString());
		}
		if (battledata.BattlePlanningHash.ContainsKey("glmpf")) {
			battledata.GamblerGirlsSlotData.SetLotResultPlatinumBoxFlag(battledata.BattlePlanningHash["glmpf"].ToString());
		}
		if (battledata.BattlePlanningHash.ContainsKey("glip")) {
			battledata.GamblerGirlsSlotData.SetDropPlatinumBoxItemDatas(battledata.BattlePlanningHash["glip"].ToString());
		}
		if (battledata.BattlePlanningHash.ContainsKey("glis")) {
			battledata.GamblerGirlsSlotData.SetDropRedBoxItemDatas(battledata.BattlePlanningHash["glis"].ToString());
		}
		if (battledata.BattlePlanningHash.ContainsKey("gliw")) {
			battledata.GamblerGirlsSlotData.SetDropWoodBoxItemDatas(battledata.BattlePlanningHash["gliw"].ToString());
		}
		if (battledata.BattlePlanningHash.ContainsKey("glipex")) {
			battledata.GamblerGirlsSlotData.SetDropPlatinumBoxExItemDatas(battledata.BattlePlanningHash["glipex"].ToString());
		}
		// Success is set only after every field is filled, so the polling coroutine resumes with
		// complete data.
		GoeDynamicStatusManager.Instance.BattleData.state = NorvaLixData2.DataState.Success;
	}
	/// <summary>
	/// ステージ情報（ステージ配信）をダウンロードしたか判定
	/// </summary>
	/// <returns></returns>
	public bool IsBattleDataDownload()
	{
		// True once FinBattlePlanning has completed; checked after SendBattlePlanning or
		// SendBattleRecovery finishes.
		return GoeDynamicStatusManager.Instance.BattleData.IsSuccess();
	}
	/// <summary>
	/// バトル結果をサーバーへ送信し、完了を待つ
	/// </summary>
	/// <returns></returns>
	public IEnumerator SendBattleResult()
	{
		NorvaLixData2 data = GoeDynamicStatusManager.Instance.BattleData;
		// Result is set before the request, and the wait loop below holds until the callback
		// changes it.
		data.state = NorvaLixData2.DataState.Result;

		long totalDamage = data.GetTotalDamage();
		int totalStageCoinA = data.GetTotalStageCoin(NorvaLix.StageCoin.TypeA);
		int totalStageCoinB = data.GetTotalStageCoin(NorvaLix.StageCoin.TypeB);
		int totalStageTiaraCnt = data.GetTotalStageTiara();
		bool exWave = data.CheckSelectExWave();

		// クリア時のチケット取得数を取得
		GoeDynamicStatusManager.Instance.GetBattleFreeTicket = false;
		// Both ticket flags are cleared, and the current friend and red ticket counts are stored
		// before the result request is sent.
		GoeDynamicStatusManager.Instance.GetBattleRedTicket = false;
		this.friendTicketCount = GoeUserStatusManager.Instance.getTicket(false);
		this.redTicketCount = GoeUserStatusManager.Instance.getTicket(true);

        int[] itemGets = null;
		// Drop lists come from the three treasure-ship types; other battles use the special
		// treasure lists only when IsSpecialTreasureStage is true, otherwise null is sent.
		switch (GoeDynamicStatusManager.Instance.SelectBattleType) {
		case GoeDynamicStatusManager.BattleType.TreasureShip:
		case GoeDynamicStatusManager.BattleType.ExTreasureShip:
        case GoeDynamicStatusManager.BattleType.ChaseTreasureShip:
				itemGets = data.GetDropGetsList();
				break;
		}

        if(itemGets == null && data.IsSpecialTreasureStage() == true)
        {
            itemGets = data.GetSpecialDropGetList();
        }

		int[] directGets = null;
		switch (GoeDynamicStatusManager.Instance.SelectBattleType) {
		case GoeDynamicStatusManager.BattleType.TreasureShip:
		case GoeDynamicStatusManager.BattleType.ExTreasureShip:
        case GoeDynamicStatusManager.BattleType.ChaseTreasureShip:
				directGets = data.GetDirectDropCount();
				break;
		}

        if(directGets == null && data.IsSpecialTreasureStage() == true)
        {
            directGets = data.GetSpecialDirectDropCount();
        }

        // 盗賊の取得結果はパーティに該当ジョブがいる場合のみ送信する
        var thiefGets = null as System.Collections.Generic.List<System.Collections.Generic.List<int>>;
        var enabledThiefGet = false;
        // Thief results are built only when CheckJobInBattleParty returns a positive count for
        // either job id; otherwise null is sent.
        if (0 < data.CheckJobInBattleParty(44) ||
            0 < data.CheckJobInBattleParty(248)) {
            enabledThiefGet = true;
        }

        if( enabledThiefGet == true ) {
            thiefGets = data.CreateThiefGets();
        }

        var slotSummary = null as int[];
        var numOfGamblerAtk = 0;
        // The slot summary and attack count are sent only when IndexGamblerSlot is positive, and
        // the summary can still be null.
        if (0 < GoeDynamicStatusManager.Instance.BattleData.IndexGamblerSlot) {
            if (GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot != null) {
                slotSummary = GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot;
            }
            numOfGamblerAtk = GoeDynamicStatusManager.Instance.BattleData.IndexGamblerSlot;
        }
		
		GoeDynamicStatusManager.Instance.ReGetStartGameData = false;

        // Always sends four entries: unused ones stay 0, and poolEXP must not hold more than four
        // values.
        int[] ep = new int[4];
        for (int j = 0; j < data.poolEXP.Length; j++) {
            ep[j] = data.poolEXP[j];
        }
		CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinBattleResult);
        GalreBexVariable.Instance.BattleResult(data.token, data.otr_token, totalDamage, totalStageCoinA, totalStageCoinB, data.completeMissions, null, battleRetryCount, battleShotCount, usePremiumTicketNum, userContinueTicketNum, exWave, 
                                                itemGets, directGets, totalStageTiaraCnt, clearWaveCount, usePayWaveTicket, useNavigatingTicket, useTiaraTicketBetNum,
                                                thiefGets,
                                                slotSummary,
                                                numOfGamblerAtk,
                                                ep,
												cb);
		
		// Waits each frame until FinBattleResult moves the state off Result, whether the exchange
		// succeeded or failed.
		while (data.state == NorvaLixData2.DataState.Result) { 
			yield return new WaitForEndOfFrame(); 
		}

        // バトルのリザルト通信が終わったので、バトル再開データを削除する
        NorvaLixResume.Instance.Init();
        // The resume data and flags are cleared after the result exchange ends, whatever state it
        // left.
        NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);
		GoeDynamicStatusManager.Instance.isBattleResume = false;
		GoeDynamicStatusManager.Instance.isBattleAbort = false;

		yield break;
	}
}
