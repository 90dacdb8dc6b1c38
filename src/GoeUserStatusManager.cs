using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユーザーステータス管理: the player's data (BriterenUserDataUpdate) as the singleton of the
/// "login" scene. LoadUserData reads back what the chosen slot saved on the device, and
/// ClearAllData forgets the player when the game goes back to the slot choice.
/// </summary>
public class GoeUserStatusManager : BriterenUserDataUpdate
{
	/// <summary>
	/// Kinds of the other local notifications (the type of Set/Get/ClearOtherNotificationID).
	/// </summary>
	public static class OTHER_NOTIFICATION
	{
		public const int CP = 2;
	}

	private static GoeUserStatusManager instance;

	public static GoeUserStatusManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeUserStatusManager)) as GoeUserStatusManager;
			}
			return instance;
		}
	}

	/// <summary>
	/// Reads back the device's ids that the slot screen saved (setUIID, setLoginID) before it
	/// starts; a stored user id is the key of the encrypted values, as when the slot screen made it.
	/// </summary>
	private void Start()
	{
		GoeCryptPlayerPrefs crypt = GoeCryptPlayerPrefs.Instance;
		UIID = crypt.GetStringFixedCrypt("UIID", string.Empty);
		for (int index = 0; index < LoginID.Length; index++)
		{
			LoginID[index] = crypt.GetStringFixedCrypt("LoginID-" + index, string.Empty);
		}
		if (UIID.Length != 0)
		{
			crypt.SetCryptKey(UIID);
		}
	}

	/// <summary>
	/// Reads the data the selected slot keeps on the device: the encrypted values (SNS links,
	/// friend pass code, purchase campaigns) and the plain ones (flags, sort types, read news).
	/// </summary>
	public void LoadUserData()
	{
		string slot = SelectSlot.ToString();
		GoeCryptPlayerPrefs crypt = GoeCryptPlayerPrefs.Instance;

		myTwitterID = crypt.GetStringCrypt("myTwitterID" + slot, string.Empty);
		myTwitterName = crypt.GetStringCrypt("myTwitterName" + slot, string.Empty);
		myTwitterScreenName = crypt.GetStringCrypt("myTwitterScreenName" + slot, string.Empty);
		myFaceBookID = crypt.GetStringCrypt("myFaceBookID" + slot, string.Empty);
		myFaceBookName = crypt.GetStringCrypt("myFaceBookName" + slot, string.Empty);
		FriendPassCode = crypt.GetStringCrypt("FriendPassCode" + slot, string.Empty);
		SNSInviteNum = crypt.GetIntCrypt("SNSInviteNum" + slot, 0);
		isBuyCampaignID = crypt.GetInt("isBuyCampaignID" + slot, 0);

		FollowEachOtherID = new ArrayList(crypt.GetStringArrayCrypt("FollowEachOtherID" + slot));
		FollowEachOtherName = new ArrayList(crypt.GetStringArrayCrypt("FollowEachOtherName" + slot));
		FollowEachOtherScreenName = new ArrayList(crypt.GetStringArrayCrypt("FollowEachOtherScreenName" + slot));
		InviteTwitterID = new ArrayList(crypt.GetStringArrayCrypt("InviteTwitterID" + slot));
		FaceBookFriendID = new ArrayList(crypt.GetStringArrayCrypt("FaceBookFriendID" + slot));
		FaceBookFriendName = new ArrayList(crypt.GetStringArrayCrypt("FaceBookFriendName" + slot));
		InviteFaceBookID = new ArrayList(crypt.GetStringArrayCrypt("InviteFaceBookID" + slot));
		isBuyCampaignProductID = new ArrayList(crypt.GetStringArrayCrypt("isBuyCampaignProductID" + slot));
		AccountingCommunication = new ArrayList(crypt.GetStringArrayCrypt("AccountingCommunication" + slot));
		StockBuyCampaignID = new ArrayList(crypt.GetIntArrayCrypt("StockBuyCampaignID" + slot));

		FirstPlayEffect = PlayerPrefs.GetInt("FirstPlayEffect" + slot, 0);
		SelectStageID = PlayerPrefs.GetInt("SelectStageID" + slot, 101);
		LastSelectCasino = PlayerPrefs.GetString("LastSelectCasino" + slot, string.Empty);
		LastNewsID = PlayerPrefs.GetInt("LastNewsID" + slot, 0);
		GetQuestID = PlayerPrefs.GetInt("GetQuestID" + slot, 0);
		PreReviewed = PlayerPrefs.GetInt("PreReviewed" + slot, 0);
		TutorialsBonusEffect = PlayerPrefs.GetInt("TutorialsBonusEffect" + slot, 0);
		FinishCheckPush = PlayerPrefs.GetInt("FinishCheckPush" + slot, 0);
		SortHelperType = PlayerPrefs.GetInt("SortHelperType" + slot, 0);
		SortFrendType = PlayerPrefs.GetInt("SortFrendType" + slot, 0);
		ItemUpgradeCampaignIconFlg = PlayerPrefs.GetInt("ItemUpgradeCampaignIconFlg" + slot, 0);
		SkillUpgradeCampaignIconFlg = PlayerPrefs.GetInt("SkillUpgradeCampaignIconFlg" + slot, 0);
		MemberUpgradeCampaignIconFlg = PlayerPrefs.GetInt("MemberUpgradeCampaignIconFlg" + slot, 0);
		PetUpgradeCampaignIconFlg = PlayerPrefs.GetInt("PetUpgradeCampaignIconFlg" + slot, 0);
		SlotEventCampaignIconFlg = PlayerPrefs.GetInt("SlotEventCampaignIconFlg" + slot, 0);
		FirstBillingCampaignInfo = PlayerPrefs.GetInt("FirstBillingCampaignInfo" + slot, 0);
		LimitStageUsedTime = PlayerPrefs.GetInt("LimitStageUsedTime" + slot, 0);
		LimitSTagePenaltyTime = PlayerPrefs.GetInt("LimitSTagePenaltyTime" + slot, 0);
		ItemsCreatedAppealPopupDisplayTime = PlayerPrefs.GetInt("ItemsCreatedAppealPopupDisplayTime" + slot, 0);
		ItemSortType = PlayerPrefs.GetInt("ItemSortType" + slot, 0);
		ItemUpGradeSortType = PlayerPrefs.GetInt("ItemUpGradeSortType" + slot, 0);
		ItemSellSortType = PlayerPrefs.GetInt("ItemSellSortType" + slot, 0);
		TapMoreNum = PlayerPrefs.GetInt("TapMoreNum", 0);
		ReLoginVersion = PlayerPrefs.GetInt("ReLoginVersion", 0);
		NewBannerID = PlayerPrefs.GetInt("NewBannerID", 0);
		EventStageLocalNotificationHash = PlayerPrefs.GetString("EventStageLocalNotificationHash", string.Empty);
		EventStageLocalNotificationHashSetTime = PlayerPrefs.GetInt("EventStageLocalNotificationHashSetTime", 0);

		ReadInfoID = LoadIntList("ReadInfoID" + slot);
		DeleateInfoID = LoadIntList("DeleateInfoID" + slot);
		TechnicalBattleOoenNotice = LoadIntList("TechnicalBattleOoenNotice" + slot);
		UltimateBattleOoenNotice = LoadIntList("UltimateBattleOoenNotice" + slot);
		EquipItemIDList = LoadIntList("EquipItemIDList" + slot);
		ChallengedStageIDList = LoadIntList("ChallengedStageIDList" + slot);
		CheckNewAchievementList = LoadIntList("CheckNewAchievementList" + slot);
		PlayerTransmigrationEffectList = LoadIntList("PlayerTransmigrationEffectList" + slot);
		MemberTransmigrationEffectList = LoadIntList("MemberTransmigrationEffectList" + slot);
		ItemFilterSettings = LoadFilterList("ItemFilterSettings" + slot);
		ItemUpGrageFilterSettings = LoadFilterList("ItemUpGrageFilterSettings" + slot);
		ItemSellFilterSettings = LoadFilterList("ItemSellFilterSettings" + slot);
		FilterSortAutoHelpFlg = LoadIntList("FilterSortAutoHelpFlg" + slot);
		TapTitleBannerNum_H = LoadIntList("TapTitleBannerNum_H");
		TapTitleBannerNum_V = LoadIntList("TapTitleBannerNum_V");
		TapBattleBannerNum_H = LoadIntList("TapBattleBannerNum_H");
		TapBattleBannerNum_V = LoadIntList("TapBattleBannerNum_V");
	}

	private ArrayList LoadIntList(string key)
	{
		return PlayerPrefs.HasKey(key) ? new ArrayList(PlayerPrefsX.GetIntArray(key)) : new ArrayList();
	}

	/// <summary>
	/// A sort filter of the slot; a slot that kept none has every option on, as DeleteFilterSortSettings leaves it.
	/// </summary>
	private ArrayList LoadFilterList(string key)
	{
		return PlayerPrefs.HasKey(key) ? LoadIntList(key) : new ArrayList(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
	}

	/// <summary>
	/// Forgets the player: no slot is chosen, and the per-slot values kept in memory are dropped
	/// so that the next slot reads its own.
	/// </summary>
	public void ClearAllData()
	{
		SelectSlot = -1;
		FriendCode = 0;
		Gold = 0;
		ChargedTicketNum = 0;
		FreeTicketNum = 0;
		ContinueTicketNum = 0;
		GoldTicketNum = 0;
		NavigatingTicketNum = 0;
		FriendPoint = 0;
		CasinoMedal = 0;
		MaterialPoint = 0;
		FirstPlayEffect = 0;
		SelectStageID = 101;
		LastSelectCasino = string.Empty;
		DeckInfo = null;
		InventoryInfoDict.Clear();
		NPCWeaponInfo.Clear();
		NPCList.Clear();
		TitleNameList.Clear();
		ClearAchievementList.Clear();
		MVPBossUID.Clear();
		MVPBossPosition.Clear();
		MVPBossEffect.Clear();
		TreasureShipPosition.Clear();
		UpdateMasterItemList = true;
		UpdateEvolutionItemList = true;
		ClearMasterItemList();
	}

	/// <summary>
	/// The player's stage records (stage id as text to StageStatusClass.StageStatusStr), which
	/// GetAllStageClearData and GetStageClearData read.
	/// </summary>
	public void SetAllStageClearData(Hashtable list)
	{
		StageDataList = list;
	}

	/// <summary>
	/// An empty weapon entry for every NPC job (mst_npc_equip_allow_item_categories), at job - 1
	/// as GetNPCWeaponInfo reads it.
	/// </summary>
	public void CreateNPCWeaponInfo()
	{
		NPCWeaponInfo.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
		for (int i = 0; i < table.GetDataCount(); i++)
		{
			int job = table.GetIntFromIndex(i, "job_id");
			if (job < 1)
			{
				continue;
			}
			GoeNPCWeaponClass.NPCWeaponStr str = new GoeNPCWeaponClass.NPCWeaponStr();
			str.ID = job;
			str.Weapon = 0;
			NPCWeaponInfo[job - 1] = str;
		}
	}

	/// <summary>
	/// The icon an item is drawn with (itemdatas "icon"); the item's own id when it names none.
	/// </summary>
	public int GetIconID(int itemId)
	{
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if (table != null && table.ContainsKey("icon") && table.ContainsId(itemId))
		{
			int iconId = table.GetIntFromId(itemId, "icon");
			if (iconId > 0)
			{
				return iconId;
			}
		}
		return itemId;
	}
}
