using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the stage-select server calls as chains of callbacks, each Fin* method starting the next
/// request. A failed step ends its chain without retrying, so flags such as WaitInitAPI stay set.
/// </summary>
public class BriterenStageSelectNetwork : MonoBehaviour
{
	public GoeStageSelectManager sManager;

	private bool isLimitRankingNetWorkWait;

	public void StartInitCommunication()
	{
		// Start data is fetched only on first entry or when a re-fetch was asked for. Otherwise
		// the chain goes straight to the achievement list by passing an OK code.
		if (GoeDynamicStatusManager.Instance.GameStart || GoeDynamicStatusManager.Instance.ReGetStartGameData)
		{
			CallBack.NetWorkCallBack call_back = FinGetStartGameData;
			GalreBexVariable.Instance.GetStartGameData(call_back);
			return;
		}
		FinGetPurchaseCampainFirst(GalreBex.ErrorCode.s_OK);
	}

	private void FinGetStartGameData(GalreBex.ErrorCode eCode)
	{
		// Any non-zero code stops the whole init chain here.
		if (eCode != 0)
		{
			return;
		}
		// The flags are cleared only after a successful fetch, so a failed one is tried again on
		// the next entry.
		GoeDynamicStatusManager.Instance.GameStart = false;
		GoeDynamicStatusManager.Instance.SetLastGetFriendListTime();
		GoeDynamicStatusManager.Instance.ReGetStartGameData = false;
		sManager.sMiscellaneous.EndGetStartGameDataFunc();
		sManager.sMiscellaneous.CheckHavePlayerTransWeapon();
		CallBack.NetWorkCallBack call_back = FinGetCharacterData;
		GalreBexVariable.Instance.GetCharacterMoive(call_back);
	}

	private void FinGetCharacterData(GalreBex.ErrorCode eCode)
	{
		if (eCode != 0)
		{
			return;
		}
		// The purchase campaign is requested only when some ticket shop entry has presentItemId
		// above zero. Otherwise the chain goes straight to the achievement list.
		bool flag = false;
		if ((bool)GoeDynamicStatusManager.Instance && GoeDynamicStatusManager.Instance.SlotData != null && GoeDynamicStatusManager.Instance.SlotData.TicketShopList != null)
		{
			foreach (GoeTicketShopData ticketShopDatum in GoeDynamicStatusManager.Instance.SlotData.TicketShopList)
			{
				if (ticketShopDatum.presentItemId > 0)
				{
					flag = true;
					break;
				}
			}
		}
		if (flag)
		{
			CallBack.NetWorkCallBack call_back = FinGetPurchaseCampainFirst;
			GalreBexVariable.Instance.GetPurchaseCampain(call_back);
			return;
		}
		CallBack.NetWorkCallBack call_back2 = FinGetAchievementList;
		GalreBexVariable.Instance.GetAchievementList(call_back2);
	}

	private void FinGetPurchaseCampainFirst(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack call_back = FinGetAchievementList;
			GalreBexVariable.Instance.GetAchievementList(call_back);
		}
	}

	private void FinGetAchievementList(GalreBex.ErrorCode eCode)
	{
		if (eCode != 0)
		{
			return;
		}
		ArrayList isBuyCampaignProductID = GoeUserStatusManager.Instance.GetisBuyCampaignProductID();
		int count = isBuyCampaignProductID.Count;
		// Order of priority: ticket bonus campaign, then battle resume, then battle abort. Only
		// when none applies does the world map chain start here; the other paths must start it
		// themselves.
		if (count != 0)
		{
			sManager.sMiscellaneous.StartPostCheckTicketBonusCampaign();
		}
		else if (GoeDynamicStatusManager.Instance.isBattleResume)
		{
			StartCoroutine(sManager.sMiscellaneous.StartBattleResume());
		}
		else if (GoeDynamicStatusManager.Instance.isBattleAbort)
		{
			StartCoroutine(sManager.sMiscellaneous.StartBattleAbort());
		}
		else
		{
			StartWorldMapAPI();
		}
	}

	public void StartCheckTicketBonusCampaign(string BuyCampaignProductID)
	{
		CallBack.NetWorkCallBack call_back = FinCheckTicketBonusCampaign;
		GalreBexVariable.Instance.CheckTicketBonusCampaign(call_back, 2, BuyCampaignProductID);
	}

	private void FinCheckTicketBonusCampaign(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			sManager.sMiscellaneous.FinCheckTicketBonusCampaign();
		}
	}

	public void StartWorldMapAPI()
	{
		// The hash list is checked before the map request so the map data is read against current
		// patch hashes.
		BriterenPatchManager.Instance.CheckHashList();
		CallBack.NetWorkCallBack call_back = FinGetWorldMap;
		GalreBexVariable.Instance.WorldMap(call_back);
	}

	private void FinGetWorldMap(GalreBex.ErrorCode eCode)
	{
		if (eCode != 0)
		{
			return;
		}
		// Turns the time offset on for the map, deck, ticker and search calls; FinGetSearchResult
		// turns it off again.
		GoeGenericFunction.Instance.SetTimeOffset(true);
		if (GoeSpecialItemBGMManager.Instance != null)
		{
			GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", use_random_delay: true);
		}
		else
		{
			GoeSoundManager2.Instance.PlayAssetBgm("P_BGM_MapSelect", 0.5f);
		}
		GoeQuestAchievementManagerParamater.Instance.SetCheckAchievementList();
		sManager.sDecision.CheckNewQuestClear();
		CallBack.NetWorkCallBack call_back = FinGetUserDeck;
		GalreBexVariable.Instance.GetUserDeck(call_back);
	}

	private void FinGetUserDeck(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack call_back = FinGetTicker;
			GalreBexVariable.Instance.GetTicker(call_back);
		}
	}

	private void FinGetTicker(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack call_back = FinGetSearchResult;
			GalreBexVariable.Instance.GetSearchInfo(call_back);
		}
	}

	/// <summary>
	/// Runs whatever the code, so the offset is always reset and the chain moves on even if search
	/// info failed.
	/// </summary>
	private void FinGetSearchResult(GalreBex.ErrorCode eCode)
	{
		GoeGenericFunction.Instance.SetTimeOffset(false);
		CallBack.NetWorkCallBack call_back = FinCheckGetItemCategory;
		GoeQuestAchievementManagerParamater.Instance.CheckGetItemCategory_PossessionNumber(call_back);
	}

	private void FinCheckGetItemCategory(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeQuestAchievementManagerParamater.Instance.ClearNewQuestSaveDataAll();
			if (CheckDiffEventStageLocalNotificationHash())
			{
				CallBack.NetWorkCallBack call_back = FinGetEventStageLocalNotification;
				GalreBexVariable.Instance.GetEventStageLocalNotification(GoeDynamicStatusManager.Instance.NowEventStageLocalNotificationHash, call_back);
			}
			else
			{
				// Clearing WaitInitAPI ends the init sequence. It is cleared only here or after
				// the notification fetch succeeds.
				sManager.WaitInitAPI = false;
			}
		}
	}

	private void FinGetEventStageLocalNotification(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			sManager.WaitInitAPI = false;
		}
	}

	private bool CheckDiffEventStageLocalNotificationHash()
	{
		// With every event notice option off, no refresh is made, and the stored hash and time are
		// left as they are.
		if (!GoeOptionSettings.Instance.GetnoticeTreasureBoxAttack() && !GoeOptionSettings.Instance.GetnoticeNightMareHalloween() && !GoeOptionSettings.Instance.GetnoticeTreasureHouse() && !GoeOptionSettings.Instance.GetnoticeIceLand() && !GoeOptionSettings.Instance.GetnoticePurpleFlame() && !GoeOptionSettings.Instance.GetnoticeGuerrillaBoss())
		{
			return false;
		}
		// The new hash is saved before the request is sent. A failed request is therefore not
		// repeated until the hash changes again or the interval passes.
		if (GoeUserStatusManager.Instance.GetEventStageLocalNotificationHash() != GoeDynamicStatusManager.Instance.NowEventStageLocalNotificationHash)
		{
			GoeUserStatusManager.Instance.SetEventStageLocalNotificationHash(GoeDynamicStatusManager.Instance.NowEventStageLocalNotificationHash);
			return true;
		}
		// Whole seconds since 1970-01-01. For example, 15,000,000,000,000,000 ticks past the epoch
		// gives 1,500,000,000.
		int num = (int)((DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks) / 10000000);
		int eventStageLocalNotificationHashSetTime = GoeUserStatusManager.Instance.GetEventStageLocalNotificationHashSetTime();
		// Refreshes once the interval has passed. For example, a set time of 1000 and an interval
		// of 3600 returns true from 4600 on.
		if (eventStageLocalNotificationHashSetTime + sManager.OverIEventStageLocalNotificationTime <= num)
		{
			GoeUserStatusManager.Instance.SetEventStageLocalNotificationHashSetTime(num);
			return true;
		}
		return false;
	}

	public void PostDeviceToken(string deviceToken)
	{
		CallBack.NetWorkCallBack call_back = FinPostApnsDevice;
		GalreBexVariable.Instance.PostApnsDevice(deviceToken, call_back);
	}

	private void FinPostApnsDevice(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeLogManager.Instance.Log("FinPostApnsDevice success!!");
			// Marked as done only on success, so a failed post leaves the push check open.
			GoeUserStatusManager.Instance.SetFinishCheckPush(1);
		}
		else
		{
			GoeLogManager.Instance.Log("FinPostApnsDevice failed... eCode: " + eCode);
		}
	}

	public void PostReView()
	{
		CallBack.NetWorkCallBack call_back = FinPostReView;
		GalreBexVariable.Instance.ReviewWrote(call_back);
	}

	private void FinPostReView(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			// The review is marked before the store page opens; any platform other than Android
			// and iPhone uses ZenvitiaMobileURL.
			GoeUserStatusManager.Instance.SetPreReviewed();
			if (Application.platform == RuntimePlatform.Android)
			{
				Application.OpenURL(GoeDynamicStatusManager.Instance.GooglePlayURL);
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Application.OpenURL(GoeDynamicStatusManager.Instance.iTunesURL);
			}
			else
			{
				Application.OpenURL(GoeDynamicStatusManager.Instance.ZenvitiaMobileURL);
			}
		}
	}

	public void startReGetHelperList()
	{
		CallBack.NetWorkCallBack call_back = FinReGetHelperList;
		GalreBexVariable.Instance.GetHelperList(call_back);
	}

	private void FinReGetHelperList(GalreBex.ErrorCode eCode)
	{
		// Runs whatever the code, so the helper list is always flagged for reset.
		GoeDynamicStatusManager.Instance.GetHelperList = false;
		sManager.ResetHelperList = true;
	}

	public void PostChangeCurrentDeck()
	{
		CallBack.NetWorkCallBack call_back = FinChangeCurrentDeck;
		GalreBexVariable.Instance.ChangeCurrentDeck(call_back);
	}

	private void FinChangeCurrentDeck(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			StartCoroutine(UpdateParamforChangeSelectDeck());
		}
	}

	private IEnumerator UpdateParamforChangeSelectDeck()
	{
		// The model must exist before the pet avatar is built, and the start position is set only
		// after the avatar coroutine ends.
		sManager.sModel.CreateModel(false);
		yield return StartCoroutine(sManager.sModel.CreatePetAvatar());
		sManager.sModel.SetStartStagePotition();
		sManager.MenuPanelController.UpdateParamater();
		sManager.sBattle.CheckDrawItemMasterNoticeBeforeBattle();
	}

	/// <summary>
	/// The first resume chain also refreshes the achievement check list and calls
	/// NotifyFinishResumeUpdate at the end.
	/// </summary>
	public void ResumeStartWorldMapAPI()
	{
		CallBack.NetWorkCallBack call_back = FinGetResumeWorldMap;
		GalreBexVariable.Instance.WorldMap(call_back);
	}

	private void FinGetResumeWorldMap(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeGenericFunction.Instance.SetTimeOffset(true);
			GoeQuestAchievementManagerParamater.Instance.SetCheckAchievementList();
			CallBack.NetWorkCallBack call_back = FinGetResumeTicker;
			GalreBexVariable.Instance.GetTicker(call_back);
		}
	}

	private void FinGetResumeTicker(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack call_back = FinGetTicketData;
			GalreBexVariable.Instance.GetTicketData(call_back, 3);
		}
	}

	private void FinGetTicketData(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack call_back = FinGetResumeSearchResult;
			GalreBexVariable.Instance.GetSearchInfo(call_back);
		}
	}

	private void FinGetResumeSearchResult(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeGenericFunction.Instance.SetTimeOffset(false);
			sManager.sResumeController.UpdateResumeScene();
			sManager.NotifyFinishResumeUpdate();
		}
	}

	/// <summary>
	/// The second resume chain skips the achievement list and clears IsStartResumeAction instead of
	/// notifying the manager.
	/// </summary>
	public void ResumeStartWorldMapAPISecond()
	{
		CallBack.NetWorkCallBack call_back = FinGetResumeWorldMapSecond;
		GalreBexVariable.Instance.WorldMap(call_back);
	}

	private void FinGetResumeWorldMapSecond(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeGenericFunction.Instance.SetTimeOffset(true);
			CallBack.NetWorkCallBack call_back = FinGetResumeTickerSecond;
			GalreBexVariable.Instance.GetTicker(call_back);
		}
	}

	private void FinGetResumeTickerSecond(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack call_back = FinGetTicketDataSecond;
			GalreBexVariable.Instance.GetTicketData(call_back, 3);
		}
	}

	private void FinGetTicketDataSecond(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack call_back = FinGetResumeSearchResultSecond;
			GalreBexVariable.Instance.GetSearchInfo(call_back);
		}
	}

	private void FinGetResumeSearchResultSecond(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeGenericFunction.Instance.SetTimeOffset(false);
			sManager.IsStartResumeAction = false;
			sManager.sResumeController.UpdateResumeScene();
		}
	}

	public void GetServerTime()
	{
		CallBack.NetWorkCallBack call_back = FinGetServertime;
		GalreBexVariable.Instance.GetServertime(call_back);
	}

	private void FinGetServertime(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeGenericFunction.Instance.SetTimeOffset(true);
		}
	}

	public IEnumerator GetLimitRankingData()
	{
		// Nothing is requested when no ranking is in session or the ID is not positive.
		if (GoeDynamicStatusManager.Instance.InSessionLimitRankingIDList.Count <= 0)
		{
			yield break;
		}
		if (GoeDynamicStatusManager.Instance.InSessionLimitRankingID <= 0)
		{
			yield break;
		}
		isLimitRankingNetWorkWait = true;
		GoeDynamicStatusManager.Instance.requestRankingWorldMapTime = Time.time;
		CallBack.NetWorkCallBack call_back = FinGetLimitRankigData;
		// Turns off the error dialog for this request; failures are handled silently in
		// FinGetLimitRankigData.
		GalreBexVariable.Instance.NonDrawErrorDialog = true;
		GalreBexVariable.Instance.GetLimitRankingListData(1, GoeDynamicStatusManager.Instance.InSessionLimitRankingID, 1, call_back);
		// The caller's coroutine waits here until the callback clears the flag. Both result
		// branches clear it, so a failure cannot block the wait.
		while (isLimitRankingNetWorkWait)
		{
			yield return null;
		}
	}

	private void FinGetLimitRankigData(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			isLimitRankingNetWorkWait = false;
			// Set on both success and failure, so the overall ranking timer is reset either way.
			GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime = -300f;
			sManager.sMiscellaneous.UpdateLimitRankingUI();
		}
		else
		{
			isLimitRankingNetWorkWait = false;
			GoeDynamicStatusManager.Instance.requestLimitRankingOverAllTime = -300f;
		}
	}
}
