using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The members of the state of play whose types belong to the battle, casino, slot, ranking and
/// data parts, and the settings read from the master tables at login.
/// </summary>
public partial class GoeDynamicStatusManager
{
	/// <summary>
	/// Text ids of the settings kept as comma-separated lists in the text table.
	/// </summary>
	public const int WeaponNGCategoryTextID = 800003001;
	public const int WeaponCategoryTextID = 800003002;
	public const int UpgradeCategoryTextID = 800003003;
	public const int RecipeCategoryTextID = 800003004;
	public const int NonSaleCategoryTextID = 800003005;
	public const int MixedSucssesUpItemCategoryTextID = 800003006;
	public const int UltimateMaterialCategoryTextID = 800003007;
	public const int MemberTransmigrationCategoryTextID = 800003008;
	public const int PlayerTransmigrationCategoryTextID = 800003009;
	public const int PlayerTransmigrationRecipeIDTextID = 800003010;
	public const int SupporterSpecialEvolutionMaterialIDTextID = 800003011;
	/// <summary>Stage ids with local notifications: guerrilla boss, treasure box attack,
	/// nightmare halloween, treasure house, ice land, purple flame.</summary>
	public const int NotificationStageIDTextID = 800003021;
	/// <summary>The vampire's drain rates, one comma list per skill level, joined by ";".</summary>
	public const int VampireDrainAtkPowerRateTextID = 800003031;
	/// <summary>1 when the ten-spin slot gives one more.</summary>
	public const int TenSlotPlusOneTextID = 800003040;

	public NorvaLixData2 BattleData = new NorvaLixData2();
	public GoeCasinoInfo casinoInfo = new GoeCasinoInfo();
	public GoeSlotData SlotData = new GoeSlotData();
	public BriterenSlotScene2Paramater.SLOT_TYPE SlotType;
	/// <summary>The supporter search being set up.</summary>
	public SearchSettingsData SSD = new SearchSettingsData();
	/// <summary>Decks being edited, not yet sent.</summary>
	public GoeDeckInfo[] TempDeckInfo;
	public GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE gotoEquipItemMasterState;
	public QuestListData questListData;
	public RankingListData rankingOverAllData;
	public RankingListData rankingOverAllFriendData;
	public RankingListData rankingMvpData;
	public RankingListData rankingMvpFriendData;
	public Dictionary<int, LimitRankingListData> LimitRankingDataAll = new Dictionary<int, LimitRankingListData>();
	public Dictionary<int, LimitRankingListData> LimitRankingDataFriend = new Dictionary<int, LimitRankingListData>();
	public UserStatusData tempUserStatusData;
	public UpgradeResultData upgradeResultData;
	public GoeMixedResultData mixedResultData;
	public GoeFriendStatusClass.FriendStatusStr SearchFriendData;
	/// <summary>New items of each cleared achievement, for the achievement dialog's effect.</summary>
	public Dictionary<int, List<GoeNewGetEffectfromAchievementClass>> NewGetEffectItemIDListFromAchievementDialog = new Dictionary<int, List<GoeNewGetEffectfromAchievementClass>>();

	partial void ClearPartData()
	{
		BattleData = new NorvaLixData2();
		casinoInfo = new GoeCasinoInfo();
		SlotData = new GoeSlotData();
		SSD = new SearchSettingsData();
		TempDeckInfo = null;
		questListData = null;
		rankingOverAllData = null;
		rankingOverAllFriendData = null;
		rankingMvpData = null;
		rankingMvpFriendData = null;
		LimitRankingDataAll.Clear();
		LimitRankingDataFriend.Clear();
		NewGetEffectItemIDListFromAchievementDialog.Clear();
	}

	private static List<int> ParseIntList(string text)
	{
		List<int> list = new List<int>();
		foreach (string part in text.Split(','))
		{
			int value;
			if (int.TryParse(part.Trim(), out value))
			{
				list.Add(value);
			}
		}
		return list;
	}

	private static List<int> LoadIntList(int textID)
	{
		return ParseIntList(GoeDataTableManager.Instance.GetText(textID));
	}

	public void SetWeaponNGCategory() { WeaponNGCategory = LoadIntList(WeaponNGCategoryTextID); }
	public void SetWeaponCategory() { WeaponCategory = LoadIntList(WeaponCategoryTextID); }
	public void SetUpgradeCategory() { UpgradeCategory = LoadIntList(UpgradeCategoryTextID); }
	public void SetRecipeCategory() { RecipeCategory = LoadIntList(RecipeCategoryTextID); }
	public void SetNonSaleCategory() { NonSaleCategory = LoadIntList(NonSaleCategoryTextID); }
	public void SetMixedSucssesUpItemCategory() { MixedSucssesUpItemCategory = LoadIntList(MixedSucssesUpItemCategoryTextID); }
	public void SetUltimateMaterialCategory() { UltimateMaterialCategory = LoadIntList(UltimateMaterialCategoryTextID); }
	public void SetMemberTransmigrationCategory() { MemberTransmigrationCategory = LoadIntList(MemberTransmigrationCategoryTextID); }
	public void SetPlayerTransmigrationCategory() { PlayerTransmigrationCategory = LoadIntList(PlayerTransmigrationCategoryTextID); }
	public void SetPlayerTransmigrationRecipeID() { PlayerTransmigrationRecipeID = LoadIntList(PlayerTransmigrationRecipeIDTextID); }
	public void SetSupporterSpecialEvolutionMaterialID() { SupporterSpecialEvolutionMaterialID = LoadIntList(SupporterSpecialEvolutionMaterialIDTextID); }

	/// <summary>
	/// The stages of each event with local notifications.
	/// </summary>
	public void SetNotificationEventStageID()
	{
		GuerrillaBossNotificationStageID = LoadIntList(NotificationStageIDTextID);
		TreasureBoxAttackLocalNotificationStageID = LoadIntList(NotificationStageIDTextID + 1);
		NightMareHalloweenLocalNotificationStageID = LoadIntList(NotificationStageIDTextID + 2);
		TreasureHouseLocalNotificationStageID = LoadIntList(NotificationStageIDTextID + 3);
		IceLandNotificationStageID = LoadIntList(NotificationStageIDTextID + 4);
		PurpleFlameNotificationStageID = LoadIntList(NotificationStageIDTextID + 5);
	}

	public void SetVampireDrainAtkPowerRate()
	{
		string text = GoeDataTableManager.Instance.GetText(VampireDrainAtkPowerRateTextID);
		string[] levels = string.IsNullOrEmpty(text) ? new string[0] : text.Split(';');
		VampireAtkPowerRate = new float[levels.Length][];
		for (int i = 0; i < levels.Length; i++)
		{
			string[] parts = levels[i].Split(',');
			VampireAtkPowerRate[i] = new float[parts.Length];
			for (int j = 0; j < parts.Length; j++)
			{
				float.TryParse(parts[j].Trim(), out VampireAtkPowerRate[i][j]);
			}
		}
	}

	/// <summary>
	/// The character items (itemdatas of category CHARA).
	/// </summary>
	public void SetCharacterIDList()
	{
		CharacterIDList.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		for (int i = 0; i < table.GetDataCount(); i++)
		{
			if (table.GetIntFromIndex(i, "category") == (int)NorvaLix.ItemCategory.CHARA)
			{
				CharacterIDList.Add(table.GetIntFromIndex(i, "item_id"));
			}
		}
	}

	/// <summary>
	/// The supporters (item ids) that can evolve: those with a supporter_data row (id = item id * 100 + level)
	/// that has an "evolution_id".
	/// </summary>
	public void SetEvolutionPossibleSupporterList()
	{
		EvolutionPossibleSupporterList.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("supporter_data");
		if (!table.ContainsKey("evolution_id"))
		{
			return;
		}
		for (int i = 0; i < table.GetDataCount(); i++)
		{
			int supporterId = table.GetIntFromIndex(i, "id") / 100;
			if (table.GetIntFromIndex(i, "evolution_id") > 0 && !EvolutionPossibleSupporterList.Contains(supporterId))
			{
				EvolutionPossibleSupporterList.Add(supporterId);
			}
		}
	}

	/// <summary>
	/// The adverts to show in turn, and those already seen today as saved on the device ("vail").
	/// </summary>
	public void SetAdvertisementDisplayList()
	{
		AdvertisementDisplayList.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_advertisement_datas");
		for (int i = 0; i < table.GetDataCount(); i++)
		{
			AdvertisementDisplayList.Add(table.GetIntFromIndex(i, "id"));
		}
		VisitedAdvertisementIDList = PlayerPrefs.HasKey("vail") ? new ArrayList(PlayerPrefsX.GetIntArray("vail")) : new ArrayList();
	}

	/// <summary>
	/// The stages with event buffs: a buff table id is the stage id times 100 plus the level it
	/// needs.
	/// </summary>
	public void SetWorlMapEventBuffStageID()
	{
		ReadStageTable("worldmap_event_buff_datas", WorldMapEventBuffStageIDList, WorldMapEventBuffDataIDList);
	}

	public void SetWorlMapDropItemListStageID()
	{
		ReadStageTable("world_map_drop_item_list", WorldMapDropItemListStageIDList, WorldMapDropItemListDataIDList);
	}

	private void ReadStageTable(string tableName, List<int> stageIDs, Dictionary<int, List<int>> dataIDs)
	{
		stageIDs.Clear();
		dataIDs.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData(tableName);
		if (table == null)
		{
			return;
		}
		for (int i = 0; i < table.GetDataCount(); i++)
		{
			int id = table.GetIntFromIndex(i, "id");
			int stageID = id / 100;
			if (!stageIDs.Contains(stageID))
			{
				stageIDs.Add(stageID);
				dataIDs[stageID] = new List<int>();
			}
			dataIDs[stageID].Add(id);
		}
	}

	/// <summary>
	/// Whether the player has opened the stage up to the level.
	/// </summary>
	public bool CheckEventBuffStageIsOpen(int stageID, int level)
	{
		StageStatusClass.StageStatusStr str = GoeUserStatusManager.Instance.GetStageClearData(stageID);
		return str != null && str.Open && str.OpenRank >= level;
	}

	/// <summary>
	/// The player transmigration weapon categories the player owns.
	/// </summary>
	public void CheckHavePlayerTransWeapon()
	{
		HavePlayerTransWeapon.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		foreach (int itemId in GoeUserStatusManager.Instance.InventoryInfoDict.Keys)
		{
			if (!table.ContainsId(itemId))
			{
				continue;
			}
			int category = table.GetIntFromId(itemId, "category");
			if (PlayerTransmigrationCategory.Contains(category) && !HavePlayerTransWeapon.Contains(category))
			{
				HavePlayerTransWeapon.Add(category);
			}
		}
	}

	/// <summary>
	/// Premium tickets can be bought at the first-purchase terms until a first purchase.
	/// </summary>
	public bool IsEnableBuyPremiumTicketForFirstTime()
	{
		return FirstPurchaseFlag == 0;
	}

	public bool IsEnableTenSlotPlusOne()
	{
		int flag;
		return int.TryParse(GoeDataTableManager.Instance.GetText(TenSlotPlusOneTextID), out flag) && flag == 1;
	}

	/// <summary>
	/// Without a ticket campaign its data goes.
	/// </summary>
	public void CheckTicketCampain()
	{
		if (TicketCampaignID == 0)
		{
			TicketCampainData.Clear();
		}
	}

	/// <summary>
	/// The cost-off campaigns of the server's "coin_ratio": each key's value is the campaign's
	/// rate, 0 or missing for none. "item", "skill", "member", "pet" are those of patches and
	/// "item_gm", "skill_gm", "member_gm" those set by the game masters.
	/// </summary>
	public void SetUpGradeOffStatus(Hashtable ht)
	{
		ItemUpGradeCostOffVal = GetRate(ht, "item");
		ItemUpGradeCostOffValGM = GetRate(ht, "item_gm");
		ItemUpGradeCostOffPatch = ItemUpGradeCostOffVal != 0;
		ItemUpGradeCostOffGM = ItemUpGradeCostOffValGM != 0;
		ItemUpGradeCostOff = ItemUpGradeCostOffPatch || ItemUpGradeCostOffGM;
		SkillUpGradeCostOffVal = GetRate(ht, "skill");
		SkillUpGradeCostOffValGM = GetRate(ht, "skill_gm");
		SkillUpGradeCostOffPatch = SkillUpGradeCostOffVal != 0;
		SkillUpGradeCostOffGM = SkillUpGradeCostOffValGM != 0;
		SkillUpGradeCostOff = SkillUpGradeCostOffPatch || SkillUpGradeCostOffGM;
		MemberUpGradeCostOffVal = GetRate(ht, "member");
		MemberUpGradeCostOffValGM = GetRate(ht, "member_gm");
		MemberUpGradeCostOffPatch = MemberUpGradeCostOffVal != 0;
		MemberUpGradeCostOffGM = MemberUpGradeCostOffValGM != 0;
		MemberUpGradeCostOff = MemberUpGradeCostOffPatch || MemberUpGradeCostOffGM;
		PetUpGradeCostOffVal = GetRate(ht, "pet");
		PetUpGradeCostOffPatch = PetUpGradeCostOffVal != 0;
		PetUpGradeCostOff = PetUpGradeCostOffPatch;
		PetUpGradeEXPPlusVal = GetRate(ht, "pet_exp");
		PetUpGradeEXPPlusPatch = PetUpGradeEXPPlusVal != 0;
		PetUpGradeSuperGrowthVal = GetRate(ht, "pet_super_growth");
		PetUpGradeSuperGrowthPatch = PetUpGradeSuperGrowthVal != 0;
		PetUpGradeSuperGrowthMagnificationVal = GetRate(ht, "pet_super_growth_magnification");
		PetUpGradeSuperGrowthMagnificationPatch = PetUpGradeSuperGrowthMagnificationVal != 0;
		ItemMixedGreatSuccessPatch = GetRate(ht, "mixed_great_success") != 0;
		RecipeDropUpPatch = GetRate(ht, "recipe_drop_up") != 0;
	}

	private static int GetRate(Hashtable ht, string key)
	{
		return (ht.ContainsKey(key) && ht[key] is int) ? (int)ht[key] : 0;
	}

	/// <summary>
	/// The achievements a reply reports cleared ("cal"); the new ones are recorded for the player
	/// and queued for the achievement dialog.
	/// </summary>
	public void SetMixedClearAcievement(Hashtable ht)
	{
		ArrayList cleared = ht["cal"] as ArrayList;
		if (cleared == null)
		{
			return;
		}
		foreach (object id in cleared)
		{
			int achievementID = (int)id;
			if (!GoeUserStatusManager.Instance.GetClearAchievementList(achievementID))
			{
				GoeUserStatusManager.Instance.SetClearAchievementList(achievementID);
				SetClearAchievementID(achievementID);
			}
		}
	}

	/// <summary>
	/// The achievements the battle's result reports cleared.
	/// </summary>
	public void SetBattleClearAcievement()
	{
		SetMixedClearAcievement(BattleData.BattleResultHash);
	}

	/// <summary>
	/// Queues a cleared achievement (with its first reward, mst_achievements "item_id_1") for the
	/// achievement dialog, once.
	/// </summary>
	public void SetClearAchievementID(int id)
	{
		foreach (GoeAcievementSalariesClass salary in ClearAchievementList)
		{
			if (salary.AcievementID == id)
			{
				return;
			}
		}
		GoeAcievementSalariesClass clear = new GoeAcievementSalariesClass();
		clear.AcievementID = id;
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		if (table.ContainsId(id))
		{
			clear.ItemID = table.GetIntFromId(id, "item_id_1");
			if (table.ContainsKey("sort"))
			{
				clear.SortID = table.GetIntFromId(id, "sort");
			}
		}
		ClearAchievementList.Add(clear);
	}

	/// <summary>
	/// The rewards of an achievement (item_id_1, item_id_2, ... up to a missing or 0 column) for
	/// the dialog's get effect; an item is new when the player has none and no earlier
	/// achievement showed it.
	/// </summary>
	public void SetNewGetEffectItemIDListFromAchievementDialog(int achievementID)
	{
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		if (!table.ContainsId(achievementID))
		{
			return;
		}
		List<GoeNewGetEffectfromAchievementClass> items = new List<GoeNewGetEffectfromAchievementClass>();
		for (int i = 1; table.ContainsKey("item_id_" + i); i++)
		{
			int itemID = table.GetIntFromId(achievementID, "item_id_" + i);
			if (itemID == 0)
			{
				break;
			}
			GoeNewGetEffectfromAchievementClass item = new GoeNewGetEffectfromAchievementClass();
			item.itemID = itemID;
			item.newFlg = !GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey(itemID) && !AlreadySetNewGetEffectItemIDList.Contains(itemID);
			AlreadySetNewGetEffectItemIDList.Add(itemID);
			items.Add(item);
		}
		NewGetEffectItemIDListFromAchievementDialog[achievementID] = items;
		if (!NewGetEffectAchievementIDRegistrationOrder.Contains(achievementID))
		{
			NewGetEffectAchievementIDRegistrationOrder.Add(achievementID);
		}
	}
}
