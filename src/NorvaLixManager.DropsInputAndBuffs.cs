using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GOE バトルマネージャ
/// </summary>
public partial class NorvaLixManager : MonoBehaviour
{
    /// <summary>
    /// ドロップアイテムを発生させる
    /// </summary>
    /// <param name="dropItems"> 発生させるドロップアイテム</param>
    /// <param name="assailant">攻撃者</param>
    /// <param name="isPopUp">表出フラグ</param>
    /// <returns></returns>
    private IEnumerator waitDropItem(List<BriterenDropItem> dropItems, NorvaLixController2 assailant, bool isPopUp) {
        // Priority順にソート
        dropItems.Sort( (a, b) => (int)a.Priority - (int)b.Priority);

        // リストを先頭から順にドロップアイテムを設定していく
        for (int ii = 0; ii < dropItems.Count; ii++) {
            // Because the list was sorted first, lower Priority values are processed and popped up
            // earlier, and each popped-up item waits its turn in the shared drop schedule before
            // it appears.
            BriterenDropItem dropItem = dropItems[ii];
            // A None entry is skipped outright: it takes no wait slot, spawns nothing and adds
            // nothing to the GUI tally.
            if (dropItem.Type == NorvaLix.DropItemType.None) {
                continue;
            }

            // コインの場合はバフを付与する
            if(dropItem.Type == NorvaLix.DropItemType.Coin 
				&& !dropItem.IgnoreCoinBuff)
			{
                // The coin buff is added to CoinValue before both the pop-up and the GUI tally
                // below, so the coin label and the tallied amount use the same buffed value. An
                // item flagged IgnoreCoinBuff keeps its base value.
                dropItem.CoinValue += GoeDynamicStatusManager.Instance.BattleData.GetBuffValueByCoinUp();
			}

            // ドロップアイテムの表示
            if (isPopUp) {
                // アイテム発生待ち
                yield return new WaitForSeconds(getWaitTimeForDropItem());
                // 発生位置（Yの値はドロップデータの値を使用）
                drop_z_random += Random.Range(0.5f,1f);
                // drop_z_random steps forward by 0.5 to 1 on each drop and wraps by 2 once it
                // reaches 1. For example, 0.3 + 0.8 = 1.1 becomes -0.9. A value that starts in
                // [-1, 1) stays there, and consecutive drops tend to land on alternating sides.
                if(drop_z_random >= 1f){
                	drop_z_random -= 2f;
                }
                // Only the z offset is randomised, scaled by DROP_YZ_RANDOM_LENGTH. The x and y
                // coordinates come from the drop data's own Position.
                Vector3 pos = new Vector3(0, 0, drop_z_random*DROP_YZ_RANDOM_LENGTH);
                // When no prefab exists for this type, nothing is spawned, but the item is still
                // tallied in the GUI below unless it was stolen.
                GameObject itemPrefab = getDropItemPrefab(dropItem.Type);
                if(itemPrefab!=null){
                	// The object comes from the pool and may be a reused instance, so its physics
                	// state is reset further down before the impulse is applied.
                	GameObject go = BriterenObjectPoolManager.Instance.Spawn(itemPrefab);
                    if (go) {
						Transform t = go.transform;
						if (battleObjectsNode) {
							// With a battleObjectsNode present, the localPosition set below is
							// relative to that node.
							t.parent = battleObjectsNode;
						}

                        // The random z offset is added on top of the drop data's Position.
                        t.localPosition = dropItem.Position + pos;
                        BriterenDropController2 dc = go.GetComponent<BriterenDropController2>();

                        if (dc != null) {
                            // The item stays hidden for the single frame yielded below and is
                            // shown only once that frame has passed after its position was set.
                            dc.SetDisp(false);
                        }
                        yield return null;
                        if (dc != null) {
                            dc.SetDisp(true);
                        }

                        // 真横に落ちるのも不自然なので飛び出し方向に角度をつける
                        Rigidbody rb = go.GetComponent<Rigidbody>();
                        // The launch direction is straight up, tilted about the X axis by
                        // DROP_RANDOM_ANG times drop_z_random, so the tilt follows the sign of the
                        // z offset. The impulse strength is between 5 and 6.
                        if (rb) {
                        	// 追加する方向ベクトル
	                        Vector3 dir = Vector3.up;

	                        // 追加する力の大きさ
	                        float pow = 5.0f + Random.Range(0f, 1f);

	                        // 方向ベクトルを回転さす角度
	                        float ang = DROP_RANDOM_ANG*drop_z_random;

	                        // 回転させて著しく不自然にならないために、X軸にしか回転させない
	                        Quaternion q = Quaternion.AngleAxis(ang, Vector3.right);

	                        // ベクトル回転
	                        dir = q * dir;

	                        // Physics is enabled and any velocity left from the object's earlier
	                        // pooled use is cleared, so only this impulse moves it.
	                        rb.isKinematic = false;
	                        rb.velocity = Vector3.zero;
	                        rb.AddForce(dir * pow, ForceMode.Impulse);

                        }
                        if (dc != null) {
                            // A stolen item is handed to the assailant as its owner and shows no
                            // coin value. A coin that was not stolen shows its buffed CoinValue.
                            if (dropItem.IsStolen) {
                                dc.setOwnerTransform(assailant, dropItem.Type);
                            } else if(dropItem.Type == NorvaLix.DropItemType.Coin){
                                dc.SetDispCoin(dropItem.CoinValue);
                            }
                        }
                    }
                }
            }

            // 各GUIにドロップアイテム情報を投げる
            if (battleStageGUI != null &&
				dropItem.IsStolen == false) {
				// Only items that were not stolen reach the stage GUI. Coins add their value, each
				// box type is added as a box of the same type, and any other type falls through
				// without effect.
				switch(dropItem.Type){
					case NorvaLix.DropItemType.Coin:
					{
						battleStageGUI.AddCoin(dropItem.CoinValue);
						break;
					}
					case NorvaLix.DropItemType.ExpWeapon:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.ExpWeapon);
						break;
					}
					case NorvaLix.DropItemType.ExpAcce:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.ExpAcce);
						break;
					}
					case NorvaLix.DropItemType.ExpPrincess:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.ExpPrincess);
						break;
					}
					case NorvaLix.DropItemType.ExpPrincessAcce:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.ExpPrincessAcce);
						break;
					}
					case NorvaLix.DropItemType.WoodBox:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.WoodBox);
						break;
					}

					case NorvaLix.DropItemType.SilverBox:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.SilverBox);
						break;
					}

					case NorvaLix.DropItemType.GoldBox:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.GoldBox);
						break;
					}

					case NorvaLix.DropItemType.RainbowBox:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.RainbowBox);
						break;
					}

					case NorvaLix.DropItemType.ThiefBox:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.ThiefBox);
						break;
					}

					case NorvaLix.DropItemType.JewelBox:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.JewelBox);
						break;
					}

					case NorvaLix.DropItemType.PlatinumBox:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.PlatinumBox);
						break;
					}

					case NorvaLix.DropItemType.RagBag:
					{
						battleStageGUI.AddBox(NorvaLix.DropItemType.RagBag);
						break;
					}
				}

			}
        }
    }
	/// <summary>
	/// Returns true only when the controller is a supporter battle controller with StealDropItem
	/// set. A null controller, or any other controller type, gives false.
	/// </summary>
	public bool IsThief(NorvaLixController2 battleController)
	{
		if (battleController != null)
		{
			BriterenSupporterBattleController2 supporter = battleController as BriterenSupporterBattleController2;
			if (supporter != null &&
				supporter.StealDropItem == true)
			{
				return true;
			}
		}

		return false;
	}
    /// <summary>
    /// ドロップアイテムとの時間差を計算し返却する
    /// </summary>
    private float getWaitTimeForDropItem() {
        // 基準となるドロップ時間がなかったら
        if (nextDropTime <= Time.time) {
            // When the scheduled time has already passed, the queue restarts one interval from
            // now. With an interval of 0.2 and a first call at t=10, the call returns 0.2 and
            // moves the schedule to 10.4. A second call at t=10.05 then returns 0.35 and moves it
            // to 10.6.
            nextDropTime = Time.time + DROP_INTERVAL_TIME;
        }
        float ret = nextDropTime - Time.time;

        // 0.0fは駄目！（使われていそうで怖い）
        if (ret < 0.01f) {
            // The wait is clamped to a minimum of 0.01 seconds, so WaitForSeconds is never given
            // zero or a negative value.
            ret = 0.01f;
        }

        // Every call reserves one slot, so callers queue up one interval apart in the order they
        // call.
        nextDropTime += DROP_INTERVAL_TIME;

        return ret;
    }

    /// <summary>
    /// タッチされた時に呼ばれる処理
    /// </summary>
    /// <param name='pos'>
    /// スクリーン位置
    /// </param>
    private void inputTouchDownEvent(Vector2 pos)
    {
        // States not listed here ignore the touch.
        switch (battleState) {
            case BattleState.Enter: {
                // タッチポイントにオブジェクトがあれば突入しない
                Collider obj = Hit2DGUI(pos);
                // During Enter, a tap that hits no 2D GUI collider sets enterCancel. A tap on a
                // GUI element leaves it unchanged.
                if (obj == null) {
                    enterCancel = true;
                }
                break;
            }
            case BattleState.Win: {
				         // The permission flag is consumed by the first tap, so later taps in the
				         // Win state do nothing until the flag is granted again.
				         if(winLoseEventSkipPermission == true)
				         {
					          winLoseEventSkipPermission = false;
					          winLoseEventEndFlag = true;
				         }
                break;
            }
            case BattleState.LoseToWorld:
			      {
				         if(winLoseEventSkipPermission == true)
				         {
					          winLoseEventSkipPermission = false;
					          // Stopping a coroutine by its name affects only a coroutine that was
					          // started with StartCoroutine using the same string name. EndBattle
					          // then finishes the battle straight away.
					          StopCoroutine("startLoseToWorldState");
					          EndBattle();
				         }
				         break;
			      }
            case BattleState.NextWave: {
                if (m_AnimatingStage != null &&
                    m_AnimatingStage.IsAnimationForNextWave()) {
                    // Cancelling here sets the stage's canceled state, which
                    // GetCameraWaveMoveHokanTimeAndResetForNextWave later uses to override the
                    // camera move time.
                    m_AnimatingStage.CancelAnimationForNextWave();
                }
                break;
            }
        }
    }

    /// <summary>
    /// 利用可能なコンテニューチケット枚数を返す
    /// </summary>
    /// <returns>
    /// 使用可能なコンテニューチケット枚数
    /// </returns>
    public int GetUseContinueTicketNum()
    {
        // ユーザが持つコンテンツチケットの総数
        int ret = GoeUserStatusManager.Instance.getContinueTicket();

        // Subtracts the tickets already committed (paid plus user-chosen) only when the user owns
        // at least that many. For example, owning 5 with 1 paid and 2 chosen returns 2. Owning 2
        // against 3 committed returns 2 unchanged.
        if (ret >= this.totalPayWaveContinueTicketCount + this.userContinueTicketNum)
        {
            //ユーザが持つコンテンツチケットの総数 >= ユーザが使用を希望したコンテニューチケットの総数（有料 + 無料）
            // 超過分は無料コンテニューチケットなので差を引いていく
            ret -= (this.totalPayWaveContinueTicketCount + this.userContinueTicketNum);
        }

        return ret;
    }

    /// <summary>
    /// Shopで玩具装備変更を行った場合のItemWeaponIDを取得する
    /// </summary>
    /// <returns>
    /// ItemWeaponID
    /// </returns>
    public int GetpreViewEquipItemID()
    {
        // Returns the stored preViewEquipItemID field as it stands.
        return preViewEquipItemID;
    }

    /// <summary>
    /// 利用するナビチケット数設定
    /// </summary>
    private void setCostNavigatingTickets()
    {
        // When CheckShotNavigation returns true, useNavigatingTicket is left exactly as it was.
        if (CheckShotNavigation() == true)
        {
            return;
        }
        else if (GoeUserStatusManager.Instance.getNavigatingTicket() > 0 && GoeDynamicStatusManager.Instance.UseNavigationTicket)
        {
            // This sets the count to 1 only when the user owns a ticket and ticket use is switched
            // on. This method never resets it to 0.
            this.useNavigatingTicket = 1;
        }
    }

    /// <summary>
    /// Runs each queued auto NPC in turn and keeps the caller waiting until all have finished.
    /// Gimmick searching is switched off for the whole run and switched back on only when
    /// continueSearching is true.
    /// </summary>
    private IEnumerator CheckAndInterruptAutoNPCs(bool continueSearching) {
        EnabledSearchGimmick = false;
        if(m_NoticesAutoNPC.Count > 0) {
            // Auto NPCs are placed at the far z edge of the camera screen's collider bounds, or at
            // z 0 when the stage has no screen object.
            float positionZ = 0f;
            GameObject screen = nowStageScr.cameraScreenObject;
            if(screen != null) {
                positionZ = screen.GetComponent<Collider>().bounds.max.z;
            }
            foreach(KeyValuePair<NorvaLixController2, string> kvp in m_NoticesAutoNPC) {
                // Mark skills are removed from every noticed controller, including those that are
                // not running and get no auto NPC.
                RemoveMarkSkills(kvp.Key.mySkillManager);
                if(kvp.Key.IsRunning() == false) {
                    continue;
                }
                BriterenAutoNPCController autoNPCController = nowWaveScr.CreateAutoNPC(kvp, positionZ);
                if(autoNPCController != null) {
                    // The NPC object is stored in a field, so StopCoroutineForAutoNPC can destroy
                    // it if this coroutine is stopped while the NPC is still running.
                    m_GameObjectAutoNPC = autoNPCController.gameObject;
                    yield return StartCoroutine(autoNPCController.Run());
                    if(m_GameObjectAutoNPC != null) {
                        Destroy(m_GameObjectAutoNPC);
                    }
                }
            }
            // The notice list is cleared only after all entries have been processed, so nothing is
            // left to run on a later call.
            m_NoticesAutoNPC.Clear();
        }
        if(continueSearching) {
            EnabledSearchGimmick = true;
        }
    }

    /// <summary>
    /// Does nothing when there is no skill manager or no current wave.
    /// </summary>
    private void RemoveMarkSkills(BriterenSkillManager2 skillManager) {
        if(skillManager == null) {
            return;
        }
        if(nowWaveScr == null) {
            return;
        }
        List<string> markSkillNames = new List<string>();
        // Only the Lupin and TenMillion stage types have mark skills, two names each. For any
        // other stage type the list stays empty and no removal call is made.
        switch(nowWaveScr.battleStageType) {
            case NorvaLix.BattleStageType.Lupin: {
                markSkillNames.AddRange(new List<string> {"Lupin_Sensor_NoDamage", "Lupin_Robot_NoDamage"});
                break;
            }
            case NorvaLix.BattleStageType.TenMillion: {
                markSkillNames.AddRange(new List<string> {"Pansy_Sensor_01_NoDamage", "Pansy_Sensor_02_NoDamage"});
                break;
            }
        }
        if(markSkillNames.Count > 0) {
            GoeSkillPoolManager.Instance.RemoveSkillsBySkillManager(skillManager, markSkillNames);
        }
    }

    /// <summary>
    /// Applies the mark skill removal to every non-null player battle controller. Other kinds of
    /// unit in playerUnits are skipped.
    /// </summary>
    private void RemoveMarkSkillsAllPlayer() {
        if(playerUnits == null || playerUnits.Count <= 0) {
            return;
        }
        for(int index = 0; index < playerUnits.Count; index++) {
            if(playerUnits[index] != null) {
                BriterenPlayerBattleController2 bc = playerUnits[index] as BriterenPlayerBattleController2;
                if(bc != null) {
                    RemoveMarkSkills(bc.mySkillManager);
                }
            }
        }
    }

    /// <summary>
    /// Stops the stored auto NPC coroutine, drops pending notices and destroys an NPC that is still
    /// alive. EnabledSearchGimmick is not restored here.
    /// </summary>
    private void StopCoroutineForAutoNPC() {
        if(m_CoroutineForAutoNPC != null) {
            StopCoroutine(m_CoroutineForAutoNPC);
        }
        if(m_NoticesAutoNPC.Count > 0) {
            m_NoticesAutoNPC.Clear();
        }
        if(m_GameObjectAutoNPC != null) {
            Destroy(m_GameObjectAutoNPC);
        }
    }

    /// <summary>
    /// 特定魔法術が登場する強制タングルロードを処理する
    /// </summary>
    /// <returns>コルーチン情報</returns>
    private IEnumerator processForCertainMagicalIndexEndymion() {

        // The counter goes up on every call, and only the calls that bring it to 3 or 6 do
        // anything. Every other turn returns without waiting.
        float waitForSeconds = 0f;
        m_BattleTurnToaruEndymion++;

        // Picks the first player unit of the index controller type. If there is none, index stays
        // null and the fallback path is taken on turn 3.
        GoeIndexBattleController index = null;
        for(int i = 0; i < playerUnits.Count; i++) {
            index = playerUnits[i] as GoeIndexBattleController;
            if(index != null) { break; }
        }

        // On turn 3 with the index unit running, the enemy's large magic is cast with true and the
        // index unit cancels it. After a fixed 2 second pause the message is shown, and the
        // cancel's own duration is then waited at the end.
        if(m_BattleTurnToaruEndymion == 3 ) {
            if(index != null && index.IsRunning() == true) {
                GoeLadyleeEnemyBattleController ladylee = FindLadyleeEnemyBattleController();
                if(ladylee != null && ladylee.IsBattle() == true) {
                    waitForSeconds = ladylee.GoLargeScaleMagicSkill(true);
                    yield return new WaitForSeconds(waitForSeconds);
                }
                waitForSeconds = index.GoCancelLargeScaleMagicSkill();
                yield return new WaitForSeconds(2);

                string text = GoeDataTableManager.Instance.GetText(800001601);
                battleSystemGUI.DispFreeMessage(text, 2f, Color.white);
            }
            else {
                // On turn 3 without a running index unit, the large magic is cast with false, the
                // enemy's background plays, and the battle is flagged as forcibly finished.
                GoeLadyleeEnemyBattleController ladylee = FindLadyleeEnemyBattleController();
                if(ladylee != null && ladylee.IsBattle() == true) {
                    waitForSeconds = ladylee.GoLargeScaleMagicSkill(false);
                    yield return new WaitForSeconds(waitForSeconds);

                    waitForSeconds = ladylee.BgWaitForSeconds;
                    GetCameraScr().StartCameraBg(ladylee.BgPrefab, ladylee.BgId, -1f, null, Vector3.zero);

                    m_IsBattleFinishedByForcedToaruEndymion = true;
                }
            }
            // Waits whatever duration the chosen path last stored: the cancel duration, the
            // background wait, or 0 when no enemy was in battle.
            yield return new WaitForSeconds(waitForSeconds);
        }
        else if (m_BattleTurnToaruEndymion == 6 ) {
            // Turn 6 runs the forced finish whether or not the index unit is running.
            GoeLadyleeEnemyBattleController ladylee = FindLadyleeEnemyBattleController();
            if(ladylee != null && ladylee.IsBattle() == true) {
                waitForSeconds = ladylee.GoLargeScaleMagicSkill(false);
                yield return new WaitForSeconds(waitForSeconds);

                waitForSeconds = ladylee.BgWaitForSeconds;
                GetCameraScr().StartCameraBg(ladylee.BgPrefab, ladylee.BgId, -1f, null, Vector3.zero);

                m_IsBattleFinishedByForcedToaruEndymion = true;
            }
            yield return new WaitForSeconds(waitForSeconds);
        }
    }

    /// <summary>
    /// Returns the first enemy of this type that is in battle. If none is in battle, the result can
    /// be a matching enemy that is out of battle, or null, so callers check IsBattle again.
    /// </summary>
    private GoeLadyleeEnemyBattleController FindLadyleeEnemyBattleController() {
        GoeLadyleeEnemyBattleController index = null;
        for(int i = 0; i < enemyUnits.Count; i++) {
            index = enemyUnits[i] as GoeLadyleeEnemyBattleController;
            if(index != null && index.IsBattle() == true){ break; }
        }
        return index;
    }

    /// <summary>
    /// Resets the turn counter and the forced-finish flag, so the turn 3 and turn 6 events can fire
    /// again for a new stage.
    /// </summary>
    private void InitializeToaruEndymionStage() {
        m_IsBattleFinishedByForcedToaruEndymion = false;
        m_BattleTurnToaruEndymion = 0;
    }

    private void DispFreeMessageToaruEndymionStage() {
        // Shows how many turns are left before turn 3. At turn 0 the count is 3 in yellow, at turn
        // 1 it is 2 in orange, and at turn 2 it is 1 in red. From turn 3 on, no message is shown.
        int ticket = 3 - m_BattleTurnToaruEndymion;
        if(ticket <= 0) { return; }

        string text = GoeDataTableManager.Instance.GetText(800001600);
        text = string.Format(text, ticket);
        Color color = Color.white;
        switch(ticket) {
            case 3: {
                color = Color.yellow;
                break;
            }
            case 2: {
                color = new Color(1f, 0.56f, 0);
                break;
            }
            case 1: {
                color = Color.red;
                break;
            }
        }
        battleSystemGUI.DispFreeMessage(text, 2f, color);
    }


    /// <summary>
    /// ステージ上にあるギミックにEnterSkillを呼び出す
    /// </summary>
    private void GoEnterSkillByGimmicks()
    {
        // Calls GoEnterSkill on each gimmick unit that is a battle controller. Null slots and
        // other unit types are skipped.
        for (int index = 0; index < gimmickUnits.Count; index++)
        {
            if (gimmickUnits[index] != null)
            {
                NorvaLixController2 obj = gimmickUnits[index] as NorvaLixController2;
                if (obj != null)
                {
                    obj.GoEnterSkill();
                }
            }
        }
    }

    /// <summary>
    /// Only a GoeStage3 animates, and the coroutine polls once per end of frame until the animation
    /// ends or a NextWave touch cancels it. m_AnimatingStage is kept afterwards so that its
    /// canceled state can be read.
    /// </summary>
    private IEnumerator startStageAnimationForNextWave(GoeStage2 oldStage) {
        if(oldStage != null) {
            m_AnimatingStage = oldStage as GoeStage3;
            if(m_AnimatingStage != null) {
                m_AnimatingStage.StartAnimationForNextWave(battleCameraScr);
                while(m_AnimatingStage.IsAnimationForNextWave()) {
                    yield return new WaitForEndOfFrame();
                }
                m_AnimatingStage.StopAnimationForNextWave ();
            }
        }
    }

    /// <summary>
    /// 次ウェーブに向かうための（カメラ移動）時間を取得する
    /// </summary>
    /// <returns>カメラ移動を上書きする時間</returns>
    private float GetCameraWaveMoveHokanTimeAndResetForNextWave() {
        // Returns -1 when no canceled animation is pending. The stored stage is cleared only in
        // the canceled case, so its override time is used once.
        float time = -1f;
        if(m_AnimatingStage != null && m_AnimatingStage.IsCanceled == true) {
            time = m_AnimatingStage.OverrideCameraWaveMoveHokanTime;
            m_AnimatingStage = null;
        }
        return time;
    }

    public void startStageAnimationForNextWaveFromEditor() {
        // Runs the animation on the current stage for editor use, outside the normal wave flow.
        StartCoroutine(startStageAnimationForNextWave(nowStageScr));
    }

    /// <summary>
    /// 召喚物情報及びNPCバフリストを再作成する
    /// </summary>
    public void ReCreateNPCBuffList() {
        // Both buff lists are cleared and then filled again by ApplyNpcBuff, after which the menu
        // GUI rebuilds its own copy of the list.
        if (GoeDynamicStatusManager.Instance.BattleData.NpcBuffs == null) {
            GoeDynamicStatusManager.Instance.BattleData.NpcBuffs = new List<BriterenNpcBuff>();
        }
        if (GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs == null) {
            GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs = new List<BriterenNpcBuff>();
        }
        GoeDynamicStatusManager.Instance.BattleData.NpcBuffs.Clear();
        GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs.Clear();
        ApplyNpcBuff();
        if(battleMenuGUI_H != null) {
            battleMenuGUI_H.ReCreateNPCBuffList();
        }
    }

    /// <summary>
    /// 召喚物情報及びNPCバフ情報を更新する
    /// </summary>
    public void ApplyNpcBuff() {
        // NpcBuffs receives the buffs from the players' NPC buffs and special abilities.
        // PauseNpcBuffs receives those same buffs plus the special stage buff and the deck effect
        // entries, so it holds more entries than NpcBuffs.
        if (GoeDynamicStatusManager.Instance.BattleData.NpcBuffs == null) {//バフリストはstaticであるが定期的にゲームクリアされるので、このnull判定は消去しない 
            GoeDynamicStatusManager.Instance.BattleData.NpcBuffs = new List<BriterenNpcBuff>();
        }
        if (GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs == null) {
            GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs = new List<BriterenNpcBuff>();
        }
        GoeDynamicStatusManager.Instance.BattleData.NpcBuffs.Clear();
        GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs.Clear();

        for (int index = 0; index < playerUnits.Count; index++) {
            BriterenPlayerBattleController2 bc = playerUnits[index] as BriterenPlayerBattleController2;
            if(bc == null) { continue; }
            // A buff whose Type is None is left out of both lists.
            BriterenNpcBuff npcBuff = BriterenNpcBuffBuilder.Create(bc);
            if(npcBuff != null && npcBuff.Type != BriterenNpcBuff.Types.None) {
                GoeDynamicStatusManager.Instance.BattleData.AddNpcBuff(npcBuff);
                GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs.Add(npcBuff);
            }
            BriterenNpcBuff specialBuffAbility = bc.GetSpecialBuffAbility();
            if(specialBuffAbility != null && specialBuffAbility.Type != BriterenNpcBuff.Types.None) {
                GoeDynamicStatusManager.Instance.BattleData.AddNpcBuff(specialBuffAbility);
                GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs.Add(specialBuffAbility);
            }
        }

        ApplySpecialStageAndSpecialNPCBuff();

        // Deck buffs come from m_DeckEffectDatas, so they reflect the last UpdateDeckEffectDatas
        // call.
        List<BriterenNpcBuff> deckBuffList = ConvertDeckEffectDataToNpcBuff();
        if(deckBuffList.Count > 0) {
            GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs.AddRange(deckBuffList);
        }
    }

    /// <summary>
    /// 特別出撃ステージでドレスを着用時のバフを生成し、バフを追加する処理
    /// </summary>
    public void ApplySpecialStageAndDressBuff()
    {
        // The method returns early when the table is missing. Otherwise a row applies only when it
        // is enabled, matches the current stage, and names the worn dress or the accessory in slot
        // 0.
        GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_special_stage_dress");
        if (tableData == null)
        {
            return;
        }
        int wearDressId = GoeUserStatusManager.Instance.GetPrincessItemId();
        int friendPrincessItemId = GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemId();
        int wearAcceId = GoeUserStatusManager.Instance.GetPrincessAcceItemId(0);
        for (int i = 0; i < tableData.GetDataCount(); i++)
        {
            int enable = tableData.GetIntFromIndex(i, "enable_flg");
            if (enable != 1)
            {
                continue;
            }
            int stageId = tableData.GetIntFromIndex(i, "s_id");
            if (stageId != nowStageID)
            {
                continue;
            }
            int dressId = tableData.GetIntFromIndex(i, "d_id");
            if (dressId != wearDressId && dressId != wearAcceId)
            {
                continue;
            }
            GoeSpecialStageDressBuff specialStageDressBuff = GoeSpecialStageDressBuffBuilder.Create(tableData, i);
            if (specialStageDressBuff == null)
            {
                continue;
            }
            GoeDynamicStatusManager.Instance.BattleData.AddSpecialStageDressBuffs(specialStageDressBuff);
        }
        List<GoeSpecialStageDressBuff> specialStageDressBuffs = null;
        if (GoeDynamicStatusManager.Instance.BattleData != null)
        {
            specialStageDressBuffs = GoeDynamicStatusManager.Instance.BattleData.SpecialStageDressBuffs;
        }
        if (specialStageDressBuffs == null || specialStageDressBuffs.Count <= 0)
        {
            return;
        }

        // Applies every buff held in SpecialStageDressBuffs, including any that were already there
        // before this call. Types other than the two listed are ignored.
        for (int i = 0; i < specialStageDressBuffs.Count; i++)
        {
            switch (specialStageDressBuffs[i].Type)
            {
                // 即死防御
                case GoeSpecialStageDressBuff.Types.InstantDeathDefense:
                    this.SetInstantDeathDefenseBuff();
                    break;
                // 無効ダメージ反射
                case GoeSpecialStageDressBuff.Types.InvalidReflectDamage:
                    this.SetInvalidReflectDamageBuff();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// スペシャルステージによる特別NPCバフ適用
    /// </summary>
    private void ApplySpecialStageAndSpecialNPCBuff() {
        // Applies only on the ToaruEndymion stage in a LadyleeTangleroad wave, and only while the
        // index player unit is running.
        if(IsBattleStageType(NorvaLix.BattleStageType.ToaruEndymion) && IsBattleWaveType(NorvaLix.BattleWaveType.LadyleeTangleroad)) {
            GoeIndexBattleController index = null;
            for(int i = 0; i < playerUnits.Count; i++) {
                index = playerUnits[i] as GoeIndexBattleController;
                if(index != null) { break; }
            }
            if(index != null && index.IsRunning() == true) {
                // The entry has Type None, so it only adds a line to the pause list with text
                // 800001601, the same text shown on turn 3. It does not go into NpcBuffs.
                BriterenNpcBuff specialBuff = new BriterenNpcBuff(BriterenNpcBuff.Types.None, 0);
                specialBuff.JobID = 59; 
                specialBuff.GuiText = GoeDataTableManager.Instance.GetText(800001601);
                specialBuff.charaNpcFlag = true;
                GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs.Add(specialBuff);
            }
        }
    }

    /// <summary>
    /// パーティーメンバー内に該当JobがいればTrueを返す
    /// </summary>
    /// <param name="jobId">キャラジョブID</param>
    public bool IsExistInParty(int jobId) {
        // Compares GetJob against jobId on player battle controllers only. An empty party returns
        // false.
        for (int index = 0; index < playerUnits.Count; index++) {
            BriterenPlayerBattleController2 bc = playerUnits[index] as BriterenPlayerBattleController2;
            if(bc == null) { continue; }
            if(bc.GetJob() == jobId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// スペシャルスキルデータをセットする
    /// </summary>
    public void SetUpSpecialSkillDatas()
    {
        // The list is rebuilt from scratch. If the table manager or the table is missing, it is
        // left empty and the lookups below return 0, null or an empty string.
        m_SpecialSkillDatas.Clear();
        GoeTableData tableData = null;
        if (GoeDataTableManager.Instance != null)
        {
            tableData = GoeDataTableManager.Instance.GetTableData("mst_special_skill_datas");
        }
        if (tableData != null)
        {
            int count = tableData.GetDataCount();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int preview_type = tableData.GetIntFromIndex(i, "skill_preview_type");
                    string preview_type_str = string.Empty;
                    // A skill_preview_type of 1 maps to "B". Any other value gives an empty
                    // preview type.
                    if (preview_type == 1)
                    {
                        preview_type_str = "B";
                    }
                    m_SpecialSkillDatas.Add(new GoeSpecialSkillData(
                        tableData.GetIntFromIndex(i, "job_id"),
                        tableData.GetIntFromIndex(i, "item_weapon_id"),
                        tableData.GetIntFromIndex(i, "power_up_rate"),
                        preview_type_str,
                        tableData.GetStringFromIndex(i, "skill_icon_name"),
                        tableData.GetIntFromIndex(i, "rss_text_id"),
                        tableData.GetIntFromIndex(i, "weapon_model_type"))
                    );
                }
            }
        }
    }

    /// <summary>
    /// 指定したスペシャルスキルに設定された玩具の装備IDを取得する
    /// </summary>
    /// <returns>玩具装備のItemWeaponIDを返す（設定されていない場合は0が返る）</returns>
    /// <param name="jobId">Job identifier.</param>
    public int GetSpecialItemWeaponId( int jobId)
    {
        // Uses the first entry whose JobId matches, and returns 0 when there is none.
        GoeSpecialSkillData specialSkillData = m_SpecialSkillDatas.Find((data) => data.JobId == jobId);
        if (specialSkillData != null)
        {
            return specialSkillData.ItemWeaponId;
        }
        return 0;
    }

    /// <summary>
    /// スペシャルスキルデータを返す
    /// </summary>
    /// <param name="jobId"></param>
    /// <returns></returns>
    public GoeSpecialSkillData GetSpecialSkillData(int jobId)
    {
        // Returns null when no entry has this jobId.
        return m_SpecialSkillDatas.Find((data) => data.JobId == jobId);
    }

    /// <summary>
    /// 指定したスペシャルスキルに設定された玩具の装備IDの場合にスペシャルスキルの表示タイプを返す
    /// </summary>
    /// <returns>該当しない場合stringの空文字が返る </returns>
    /// <param name="jobId">Job identifier.</param>
    public string GetSpecialSkillType(int jobId, int equipItemId)
    {
        GoeSpecialSkillData specialSkillData = m_SpecialSkillDatas.Find((data) => data.JobId == jobId);
        // Returns a preview type only when the job's configured weapon is the one equipped. For
        // example, with ItemWeaponId 10, equipping 10 returns the type and equipping 11 returns an
        // empty string.
        if (specialSkillData != null && specialSkillData.ItemWeaponId == equipItemId)
        {
            return specialSkillData.SkillPreviewType;
        }
        return string.Empty;
    }

    /// <summary>
    /// デッキ効果データを更新する
    /// </summary>
    private void UpdateDeckEffectDatas() {
        // The list is cleared before rebuilding, so calling this again does not duplicate entries.
        if(m_DeckEffectDatas != null) {
            m_DeckEffectDatas.Clear();
        }

        if(GoeUserStatusManager.Instance != null &&
           GoeDataTableManager.Instance != null &&
           GoeDynamicStatusManager.Instance != null
        ) {
            // Entries are appended in order: the player, then each party NPC, then the friend. The
            // current Count is passed as the starting value of each batch. The two boolean flags
            // are true and false for the player, false and false for party NPCs, and false and
            // true for the friend.
            GoeCharacterInfo playerInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
            if(playerInfo != null) {
                // プレイヤーデッキ
                m_DeckEffectDatas.AddRange(
                    GoeDataTableManager.Instance.GetDeckEffectData(
                        m_DeckEffectDatas.Count,
                        playerInfo.charaJob,
                        playerInfo.charaName,
                        true,
                        false
                    )
                );
                // プレイヤーパーティー
                if(playerInfo.partyNpcIds != null && playerInfo.partyNpcIds.Length > 0) {
                    for(int npcIndex = 0; npcIndex < playerInfo.partyNpcIds.Length; npcIndex++) {
                        m_DeckEffectDatas.AddRange(
                            GoeDataTableManager.Instance.GetDeckEffectData(
                                m_DeckEffectDatas.Count,
                                playerInfo.partyNpcIds[npcIndex],
                                string.Empty,
                                false,
                                false
                            )
                        );
                    }
                }
            }
            // フレンド（サポーター）
            if(GoeDynamicStatusManager.Instance.BattleData != null && GoeDynamicStatusManager.Instance.BattleData.friendInfo != null) {
                m_DeckEffectDatas.AddRange(
                    GoeDataTableManager.Instance.GetDeckEffectData(
                        m_DeckEffectDatas.Count,
                        GoeDynamicStatusManager.Instance.BattleData.friendInfo.charaJob,
                        GoeDynamicStatusManager.Instance.BattleData.friendInfo.charaName,
                        false,
                        true
                    )
                );
            }
        }
    }

    /// <summary>
    ///  指定したタイプのデッキ効果値を取得する
    /// </summary>
    /// <param name="effectType">デッキ効果タイプ</param>
    /// <param name="topAssailant">攻撃者</param>
    /// <returns>デッキ効果値</returns>
    public float GetDeckEffectRate(BriterenDeckEffectData.EffectTypes effectType, NorvaLixController2 topAssailant) {
        // A null assailant maps to UnitType None, which always yields a rate of 1.
        return GetDeckEffectRate(effectType, topAssailant != null ? topAssailant.myUnitType : NorvaLix.UnitType.None);
    }

    /// <summary>
    ///  指定したタイプのデッキ効果値を取得する
    /// </summary>
    /// <param name="effectType">デッキ効果タイプ</param>
    /// <param name="unitType">ユニットタイプ</param>
    /// <returns>デッキ効果値</returns>
    private float GetDeckEffectRate(BriterenDeckEffectData.EffectTypes effectType, NorvaLix.UnitType unitType) {
        // Rates of every matching entry are multiplied together. For example, two HP entries of
        // 1.1 and 1.2 give 1.32. Non-player unit types, or an empty list, give 1.0.
        float deckEffectRate = 1.0f;
        // プレイヤー
        if(m_DeckEffectDatas != null && m_DeckEffectDatas.Count > 0 && unitType == NorvaLix.UnitType.Player) {
            for(int dataIndex = 0; dataIndex < m_DeckEffectDatas.Count; dataIndex++) {
                if(m_DeckEffectDatas[dataIndex].EffectType == effectType) {
                    deckEffectRate *= m_DeckEffectDatas[dataIndex].EffectRate;
                }
            }
        }
        return deckEffectRate;
    }

    /// <summary>
    /// デッキ効果リストを取得する
    /// </summary>
    /// <returns>デッキ効果リスト</returns>
    public List<BriterenDeckEffectData> GetDeckEffectDatas() {
        return m_DeckEffectDatas;
    }

    /// <summary>
    ///  デッキ効果のHPを加算する
    /// </summary>
    private void UpdateDeckEffectHp() {
        // Multiplies each player's current hpPower, so calling this more than once compounds the
        // rate. The roulette GUI's dying state is then refreshed to match.
        float deckEffectHpRate = GetDeckEffectRate(BriterenDeckEffectData.EffectTypes.HP, NorvaLix.UnitType.Player);
        if(playerUnits != null && playerUnits.Count > 0) {
            for(int unitIndex = 0; unitIndex < playerUnits.Count; unitIndex++) {
                NorvaLixController2 battleController = playerUnits[unitIndex] as NorvaLixController2;
                if(battleController != null) {
                    battleController.hpPower = battleController.hpPower * deckEffectHpRate;
                    if(battleRouletteGUI) {
                        battleRouletteGUI.SetDying(battleController.GetID(), battleController.CheckDying());
                    }
                }
            }
        }
    }

    /// <summary>
    /// デッキ効果データをNPCバフのリストに変換する
    /// </summary>
    /// <returns>NPCバフのリスト</returns>
    private List<BriterenNpcBuff> ConvertDeckEffectDataToNpcBuff() {
        // One buff is made per distinct BoundaryCount, taken from the first entry that has it.
        // BoundaryCounts of 0, 0 and 1 produce two buffs.
        List<BriterenNpcBuff> deckEffectBuffList = new List<BriterenNpcBuff>();
        if(m_DeckEffectDatas != null && m_DeckEffectDatas.Count > 0) {
            List<int> boundaryCounts = new List<int>();
            for(int index = 0; index < m_DeckEffectDatas.Count; index++) {
                if(boundaryCounts.Contains(m_DeckEffectDatas[index].BoundaryCount) == true) {
                    continue;
                }
                deckEffectBuffList.Add(new BriterenNpcBuff(
                    m_DeckEffectDatas[index].TitleTextId,
                    m_DeckEffectDatas[index].JobId,
                    m_DeckEffectDatas[index].IsNpc,
                    m_DeckEffectDatas[index].CharacterName));
                boundaryCounts.Add(m_DeckEffectDatas[index].BoundaryCount);
            }
        }
        return deckEffectBuffList;
    }

    /// <summary>
    /// デッキ効果データに特定のデッキ効果が指定されているかをチェックする
    /// </summary>
    /// <param name="deckEffectType">デッキ効果タイプ</param>
    /// <returns>存在しているか</returns>
    private bool IsExistDeckEffect(BriterenDeckEffectData.EffectTypes deckEffectType) {
        // Returns true as soon as any entry has the given type. A null or empty list gives false.
        if(m_DeckEffectDatas != null && m_DeckEffectDatas.Count > 0) {
            for(int dataIndex = 0; dataIndex < m_DeckEffectDatas.Count; dataIndex++) {
                if(m_DeckEffectDatas[dataIndex].EffectType == deckEffectType) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// バトルランクを決定する
    /// </summary>
    /// <param name="stageRank">ステージの難易度（1が通常　2以上が闘技場）</param>
    public void InitializeRankType(int stageRank)
    {
        // The Ultimate threshold is checked first, so a rank that meets both thresholds becomes
        // Ultimate. Ranks below 6 are Normal.
        if(stageRank >= ULTIMATE_BATTLE_LEVEL)
        {
            this.nowRankType = NorvaLix.BattleRankType.Ultimate;
        }
        else if(stageRank >= 6)
        {
            this.nowRankType = NorvaLix.BattleRankType.Technical;
        }
        else
        {
            this.nowRankType = NorvaLix.BattleRankType.Normal;
        }
    }

    /// <summary>
    /// 特定属性のダメージ増減付与の初期化処理
    /// </summary>
    public void InitializeForcedAttributeBattleData(int stageId, int stageRank) {
        // Passes the stage id and rank on to the forced attribute data's own setup.
        m_ForcedAttributeBattleData.InitializeSet(stageId, stageRank);
    }
}
