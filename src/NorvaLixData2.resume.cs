/*
 * Saves battle state for resuming, restores it, and builds the per-enemy progress string sent to
 * the server. Resume and Recovery must stay symmetric, reading each key from the same store it was
 * written to. Recovery fills waveDatas, friendInfo and ultimateInfo in place, so they must already
 * exist. When the selected stage is not in the guerrilla table, Recovery rebuilds the
 * perfect-clear bonus from the data tables instead of using the saved values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Dranoria;

public partial class NorvaLixData2
{
	/// <summary>
	/// 自動セーブ用の処理だよ
	/// </summary>
	/// <param name="ht"></param>
	public void Resume(Hashtable ht)
	{
		// Stage type, missions and BGM go to the shared NorvaLixResume store; tokens, EX wave and
		// skill counts are written straight into ht. Recovery must read each value from the same
		// place it was saved.
		NorvaLixResume.Instance.SetInt("battleStageType", (int)battleStageType);

		if (waveDatas != null)
		{
			for (int i = 0; i < waveDatas.Length; i++)
			{
				// Each wave writes under its own index, so Recovery must see the same wave count
				// to read the values back.
				waveDatas[i].Resume(ht, i);
			}
		}
		// friendInfo must be non-null; Init guarantees this.
		friendInfo.Resume("friend", ht);

		NorvaLixResume.Instance.ResumeIntArray(ht, "oldCompleteMissions", oldCompleteMissions);
		NorvaLixResume.Instance.ResumeIntArray(ht, "completeMissions", completeMissions);

		NorvaLixResume.Instance.ResumeIntArray(ht, "missions", missions);
		NorvaLixResume.Instance.ResumeIntArray(ht, "missionValues", missionValues);

		NorvaLixResume.Instance.SetInt("itemIdForPerfectClearBonus", itemIdForPerfectClearBonus);
		NorvaLixResume.Instance.SetInt("itemClearanceForPerfectClearBonus", itemClearanceForPerfectClearBonus);

		NorvaLixResume.Instance.SetString("resultBgmName", resultBgmName);
		NorvaLixResume.Instance.SetFloat("resultBgmVolume", resultBgmVolume);

		//このBattleData2では以下の変数のセーブが行われていないため、追加でセーブしておく。
		ht["token"] = token;
		ht["otr_token"] = otr_token;
		// Saved as 1 or 0, and read back as true for any value above 0.
		ht["exWaveFlag"] = exWaveFlag ? 1 : 0;
		ht["exWaveSelectResult"] = exWaveSelectResult;

		ht["IndexGamblerSlot"] = IndexGamblerSlot;
		NorvaLixResume.Instance.ResumeIntArray(ht, "summaryGamblerSlot", summaryGamblerSlot);

		// ultimateInfo is not created in this class, so it must be assigned before saving or
		// recovering.
		ultimateInfo.Resume(ht);

		GamblerGirlsSlotData.Resume(ht);

		//プリンセススキルの所持回数を記入
		ht["PlayerPrincessSkillCount"] = PlayerPrincessSkillCount;
		ht["FriendPrincessSkillCount"] = FriendPrincessSkillCount;

		ht["PlayerPrincessKickNum"] = PlayerPrincessKickNum;
		ht["FriendPrincessKickNum"] = FriendPrincessKickNum;
	}

	public void Recovery(Hashtable ht)
	{
		battleStageType = (NorvaLix.BattleStageType)NorvaLixResume.Instance.GetInt("battleStageType");

		if (waveDatas != null)
		{
			for (int i = 0; i < waveDatas.Length; i++)
			{
				// Waves are filled in place and Recovery does not create them, so the array must
				// already be built with the same length.
				waveDatas[i].Recovery(ht, i);
			}
		}
		friendInfo.Recovery("friend" , ht);
		// Recovered friend data is then refreshed from the currently selected friend record.
		friendInfo.RevivalFriendHashData(GoeDynamicStatusManager.Instance.SelectFriendData);

		oldCompleteMissions = NorvaLixResume.Instance.RecoveryIntArray(ht, "oldCompleteMissions");
		completeMissions = NorvaLixResume.Instance.RecoveryIntArray(ht, "completeMissions");

		var mst_stageTableData = GoeDataTableManager.Instance.GetTableData("mst_stage_guerrilla");
		// Missions and the bonus item are taken from the save only for stages listed in the
		// guerrilla table; other stages recompute the bonus and keep their current missions.
		if (mst_stageTableData != null && GoeDynamicStatusManager.Instance != null
			&& mst_stageTableData.ContainsId(GoeDynamicStatusManager.Instance.SelectStageID))
		{
			missions = NorvaLixResume.Instance.RecoveryIntArray(ht, "missions");
			missionValues = NorvaLixResume.Instance.RecoveryIntArray(ht, "missionValues");

			itemIdForPerfectClearBonus = NorvaLixResume.Instance.GetInt("itemIdForPerfectClearBonus");
			itemClearanceForPerfectClearBonus = NorvaLixResume.Instance.GetInt("itemClearanceForPerfectClearBonus");
		}
		else
		{
			// Calls through the global BattleData instance rather than this object.
			GoeDynamicStatusManager.Instance.BattleData.InitializeForPerfectClearBonus();
		}

		resultBgmName = NorvaLixResume.Instance.GetString("resultBgmName");
		resultBgmVolume = NorvaLixResume.Instance.GetFloat("resultBgmVolume");

		// These two keys are read without a ContainsKey check, so both must be present; the keys
		// below are optional and keep their current values when absent.
		exWaveFlag = (int)ht["exWaveFlag"] > 0 ? true : false;
		exWaveSelectResult = (int)ht["exWaveSelectResult"];

		if (ht.ContainsKey("IndexGamblerSlot"))
		{
			IndexGamblerSlot = (int)ht["IndexGamblerSlot"];
		}
		if (ht.ContainsKey("summaryGamblerSlot"))
		{
			summaryGamblerSlot = NorvaLixResume.Instance.RecoveryIntArray(ht, "summaryGamblerSlot");
		}
		ultimateInfo.Recovery(ht);

		GamblerGirlsSlotData.Recovery(ht);

		//プリンセススキル所持回数を戻しておく
		if (ht.ContainsKey("PlayerPrincessSkillCount"))
		{
			PlayerPrincessSkillCount = (int)ht["PlayerPrincessSkillCount"];
		}
		if(ht.ContainsKey("FriendPrincessSkillCount"))
		{
			FriendPrincessSkillCount = (int)ht["FriendPrincessSkillCount"];
		}
		if (ht.ContainsKey("PlayerPrincessKickNum"))
		{
			PlayerPrincessKickNum = (int)ht["PlayerPrincessKickNum"];
		}
		if (ht.ContainsKey("FriendPrincessKickNum"))
		{
			FriendPrincessKickNum = (int)ht["FriendPrincessKickNum"];
		}
	}

	public void InitializeForPerfectClearBonus()
	{
		//Recovery後に呼ばれるので、DynamicStatusを参照しても大丈夫
		if(GoeDataTableManager.Instance == null
			|| GoeDynamicStatusManager.Instance == null)
		{
			Debug.LogError("logic error: NorvaLixData2->InitializeForPerfectClearBonus");
			return;
		}

		// Looks up the item for the current stage in a column named by level, for example
		// clearbonus_rank3 at level 3, and then reads that item's clearance.
		itemIdForPerfectClearBonus = GoeDataTableManager.Instance.GetIntFromLabel(
			"perfectclearbonus",
			GoeDynamicStatusManager.Instance.SelectStageID,
			"clearbonus_rank" + GoeDynamicStatusManager.Instance.SelectStageLV
		);
		itemClearanceForPerfectClearBonus = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemIdForPerfectClearBonus, "clearance");
	}

	/// <summary>
	/// サーバーダメだから。Waveごとに並んでいます。
	/// {{enemyPopInfo1_wave0}, {enemyPopInfo1_wave0}, ...}, 
	/// 値は16進文字かつ、文字数が１桁ごとに暗号化されているので、制作時に渡す場合にはサーバー側でデコードが必要です。
	/// </summary>
	/// <returns></returns>
	public string GetEnemyPopInfosForServer()
	{
		StringBuilder ret = new StringBuilder();

		//ウェーブ情報があれば
		if (null != waveDatas && waveDatas.Length > 0)
		{
			//ウェーブ回数分
			ret.Append("[");
			for (int wd_index = 0; wd_index < waveDatas.Length; wd_index++)
			{
				//ウェーブデータ開始
				ret.Append("[");

				//ウェーブ.ポップ情報があれば
				if (null != waveDatas[wd_index].enemyPops && waveDatas[wd_index].enemyPops.Length > 0)
				{
					//ポップ分
					for (int ep_index = 0; ep_index < waveDatas[wd_index].enemyPops.Length; ep_index++)
					{
						//１０回目は空（IDが見つからない）のポップ情報となるためnullとして扱う。
						if (waveDatas[wd_index].enemyPops[ep_index].enemyID == 0)
						{
							// Pops with enemyID 0 are left out, so pop_id is the array index and
							// can have gaps.
							continue;
						}

						//ポップ情報開始
						ret.Append("{");

						// HP, part HP, revive and drop counts go through RatioEncript as strings;
						// pop_id and enemy_id stay plain numbers.
						ret.Append(string.Format(
							  "\"pop_id\":{0},\"enemy_id\":{1},\"now_hp\":\"{2}\",\"now_parts1_hp\":\"{3}\",\"now_parts2_hp\":\"{4}\",\"now_parts3_hp\":\"{5}\",\"now_revive_hp_count\":\"{6}\",\"now_drop_count\":\"{7}\"",
								ep_index,
								waveDatas[wd_index].enemyPops[ep_index].enemyID,
								GoeGenericFunction.Instance.RatioEncript(waveDatas[wd_index].enemyPops[ep_index].TotalHpForRecovery.ToString()),
								GoeGenericFunction.Instance.RatioEncript(waveDatas[wd_index].enemyPops[ep_index].NowParts1HpForRecovery.ToString()),
								GoeGenericFunction.Instance.RatioEncript(waveDatas[wd_index].enemyPops[ep_index].NowParts2HpForRecovery.ToString()),
								GoeGenericFunction.Instance.RatioEncript(waveDatas[wd_index].enemyPops[ep_index].NowParts3HpForRecovery.ToString()),
								GoeGenericFunction.Instance.RatioEncript(waveDatas[wd_index].enemyPops[ep_index].NowReviveHpCountForRecovery.ToString()),
								GoeGenericFunction.Instance.RatioEncript(waveDatas[wd_index].enemyPops[ep_index].NowDropCountForRecovery.ToString())));

						ret.Append("},");
					}
					//ポップ情報の最後の","を削除
					if (ret[ret.Length - 1] == ',')
					{
						// The trailing comma is removed only when a pop was written; a wave whose
						// pops are all skipped stays as [].
						ret.Remove(ret.Length - 1, 1);
					}
				}
				//ウェーブデータ終了
				ret.Append("],");
			}
			//ウェーブ情報の最後の","を削除
			ret.Remove(ret.Length - 1, 1);
			// Two waves with one pop each give [[{...}],[{...}]]; with no waves, the result is an
			// empty string.
			ret.Append("]");
		}

		return ret.ToString();
	}
}
