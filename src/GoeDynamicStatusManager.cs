using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲーム状況管理: the state of play kept between scenes, held by the "login" scene: what the
/// player chose (stage, level, deck, friend, battle type), what came back (battle result, server
/// lists of the world map, rankings, casino), the screen to open next over the world map, and
/// the game's settings read at login. GoeDynamicStatusManager.PartData.cs holds the members whose
/// types belong to the battle, casino, slot and ranking parts.
/// </summary>
public partial class GoeDynamicStatusManager : MonoBehaviour
{
	/// <summary>
	/// Kind of battle: the stage's event type (NorvaLix.EventStageType, the "event_type" of the
	/// server's stage event data, sent back as "battle_type"); a stage of the normal areas is
	/// NormalBattle.
	/// </summary>
	public enum BattleType
	{
		None = -1,
		NormalBattle = NorvaLix.EventStageType.AreaNormal,
		EventStage = NorvaLix.EventStageType.Normal,
		TreasureShip = NorvaLix.EventStageType.Special,
		Guerrilla = NorvaLix.EventStageType.Guerrilla,
		ExTreasureShip = NorvaLix.EventStageType.ExTreasureShip,
		Week = NorvaLix.EventStageType.Week,
		Collabo = NorvaLix.EventStageType.Collabo,
		Seasonal = NorvaLix.EventStageType.Seasonal,
		OneTime = NorvaLix.EventStageType.OneTime,
		Casino = NorvaLix.EventStageType.Casino,
		BanKakusei = NorvaLix.EventStageType.BanKakusei,
		LevelChange_Collabo = NorvaLix.EventStageType.LevelChange_Collabo,
		ChaseTreasureShip = NorvaLix.EventStageType.ChaseTreasureShip,
		PlayTimeLimit = NorvaLix.EventStageType.PlayTimeLimit,
	}

	/// <summary>
	/// Event types of the world map's event stages (NorvaLix.EventStageType), with those of the
	/// island events that follow it.
	/// </summary>
	public enum SPECIAL_EVENT_TYPE
	{
		LIMIT = NorvaLix.EventStageType.Normal,
		BOSS = NorvaLix.EventStageType.Guerrilla,
		WEEK = NorvaLix.EventStageType.Week,
		CASINO = NorvaLix.EventStageType.Casino,
		TIMELIMIT = NorvaLix.EventStageType.PlayTimeLimit,
		SEA_AREA,
		HOT_SPRING,
		RESORT,
		WISH_FIGHT,
		EV_MA_LDUAL,
	}

	/// <summary>
	/// A stage's "group_type" is the group number times GROUP, or times CHALLENGE for the
	/// challenge groups.
	/// </summary>
	public enum SPECIAL_EVENT_GROUP_TYPE
	{
		GROUP = 100,
		// NorvaLixManager.CheckItsChallengeStage counts a stage as a challenge from 10000.
		CHALLENGE = 10000,
	}

	/// <summary>Stage id of the base island of group 0; group n is this plus n.</summary>
	public enum GROUP_BASE_STAGE_ID
	{
		GROUP_BASE_1 = 98000,
	}

	public enum CHALLENGE_GROUP_BASE_STAGE_ID
	{
		CHALLENGE_BASE = 99000,
	}

	public enum BattleResult
	{
		None,
		Win,
		Lose,
	}

	/// <summary>
	/// What opens on the world map after a battle: a new area, stage or level, or the sixth rank.
	/// </summary>
	public enum OPEN_STAGE_TYPE
	{
		NONE,
		AREA,
		STAGE,
		LEVEL,
		RANK6,
	}

	/// <summary>A tutorial that locks the equipment screen.</summary>
	public enum LOCK_TUTORIALS_TYPE
	{
		NONE,
	}

	private static GoeDynamicStatusManager instance;

	public static GoeDynamicStatusManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeDynamicStatusManager)) as GoeDynamicStatusManager;
			}
			return instance;
		}
	}

	//-----------------------------
	//	Settings
	//-----------------------------
	/// <summary>Seconds of a scene change's fade.</summary>
	public float FadeTime = 0.5f;
	/// <summary>A drag of this many units or more is no tap.</summary>
	public float ClickCheckVal = 10f;
	public float EquipListFlickRatioY = 1.0f;
	public float FlickCoefficient = 100f;
	public float FlickCorrectionY = 0f;
	public float MultipleYFlick = 1.0f;
	public float ParamChangeWaitTime = 3.0f;
	public float BattleInfoChangeWaitTime = 3.0f;
	public int MaxAreaNum = 1;
	public int MaxExtensionDeckNum;
	public int MaxPrincessAcceNum = 2;
	public int MaxSkillLevel = 5;
	public int MaxItemLevel = 15;
	public int MaxCharaLV = 99;
	public int MaxNPCDoubleCount = 2;
	/// <summary>The last id below the transmigrated jobs' weapons (ItemCategory.KAKUSEI_PLAYER_WEAPON_MIN, 600).</summary>
	public int MaxOriginalNPCID = 599;
	public int NPCLvUpperLimit = 10;
	public int StrengtheningBallStartID = 70000;
	public int DropItemListMaxNum = 5;
	public int CreateIconCount = 20;
	/// <summary>Player levels that open the menus.</summary>
	public int DrawItemUpGradeLevel = 3;
	public int DrawSkillUpGradeLevel = 5;
	public int DrawNPCUpGradeLevel = 4;
	public int ItemMixedLevel = 6;
	public int NPCEquipChangeLevel = 20;
	public int StartSearchLevel = 10;
	public int ItemMasterControlOKLevel = 15;
	/// <summary>Text ids: a job's name is JobTextID + job.</summary>
	public int JobTextID = 2100000;
	public int OsyareTextID = 2101000;
	public int DaiseikouStoneTextID = 2101001;
	public int UpgradeStoneTextID = 2101002;
	public int SearchAssistanceItem = 2101003;
	public int DaiseikouKoukaDoressHatenaTextID = 2101004;
	public int MemberPlusOneExplanatoryTextID = 2101010;
	/// <summary>Sprite of each attribute's icon and plate.</summary>
	public string[] zIcon = { "attribute_0", "attribute_1", "attribute_2", "attribute_3", "attribute_4", "attribute_5" };
	public string[] zName = { "plate_0", "plate_1", "plate_2", "plate_3", "plate_4", "plate_5" };
	public string GooglePlayURL = string.Empty;
	public string iTunesURL = string.Empty;
	public string ZenvitiaMobileURL = string.Empty;

	//-----------------------------
	//	Scene and selection
	//-----------------------------
	/// <summary>The screen to open over the world map when it starts again; STAGE_SELECT for none.</summary>
	public GoeSceneManager.SCENE NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
	public BattleType SelectBattleType = BattleType.None;
	public BattleResult SelectBattleResult = BattleResult.None;
	public int SelectStageID;
	public int SelectStageLV = 1;
	public int SelectStageEventType;
	public int SelectStageWeek = -1;
	public int SelectStageRatioCoin = 100;
	public int SelectStageRatioEnt = 100;
	public string SelectStory = string.Empty;
	public int SelectDeck = 1;
	public int SelectOldDeck;
	public int SelectEquipChangeDeck;
	public int SelectFriendCode;
	public int SelectFriendFlag;
	public Hashtable SelectFriendData = new Hashtable();
	public int SelectFrinedSupporter;
	public int SelectFrinedSupporterLV;
	public int SelectFrinedSupporterAtk;
	public int SelectFrinedSupporterHP;
	public int ScoreBattleRank = 11;
	public bool isChallengeStage;
	public bool isAfterBattle;
	public bool isBattleResume;
	public bool isBattleAbort;
	public bool isCasinoResume;
	public bool GameStart = true;
	public bool GotoBattle;
	public bool Goto104;
	public int NextArea;
	public int OpenStageID;
	public OPEN_STAGE_TYPE OpenStageType = OPEN_STAGE_TYPE.NONE;
	public long eventStagePrice;
	public int NeedEventStageTicketNum;
	public int needContinueTicketNum = 1;
	public bool UseNavigationTicket;
	public int MixedItemCategory;
	public int ItemMixedAppealID;
	public int MemberPlusUpGradeCharaID;
	public bool IsBackWorldMapFromMixedCheck;
	public bool ChangaParty;
	public bool OpenPartyScene;
	public int OpenDeckNum = 1;
	public int NeedExtensionDeckNum;
	public int EventSlotMainFrameIndex;
	public int oldSlotMainFrameIndex;
	public int gotoEquipItemMasterDeckIndex;
	public bool gotoDirectPackageItemList;
	public LOCK_TUTORIALS_TYPE LockTutorialsType = LOCK_TUTORIALS_TYPE.NONE;
	public bool ForcingDrawTutorials;
	public bool CheckTutorials;
	public bool DeleateCharaData;
	public bool ReGetStartGameData;
	public bool ReGetStartGamaData;
	public bool GetHelperList;
	public bool ResetHelperList;
	public bool DrawSlotLimit;
	public bool DrawCaptureInformationMark;
	public bool GaveExperienceValueFlag;
	public bool FromWorldMapLimitRankingButton;
	public bool SearchResultImmediatelyDisplay;
	public bool MaintenanceBanner;
	/// <summary>Help already shown once this session.</summary>
	public bool AfterLoginBonus;
	public bool AfterInfoNum;
	public bool AfterEnjoySlot;
	public bool AfterWorldMapEventBuffIconHelp;
	public bool AfterSpecialRaidHelp;
	public bool AfterGrantEXPHelp;
	public bool AfterLatestInfoDisplay;
	public bool AfterAdDisplay;
	/// <summary>The world map's queued popups.</summary>
	public List<NorvaLix.STAGE_PHASE> WorlMapTaskQue = new List<NorvaLix.STAGE_PHASE>();
	public List<int> CharacterIDList = new List<int>();

	//-----------------------------
	//	Battle
	//-----------------------------
	public bool GetBattleFreeTicket;
	public bool GetBattleRedTicket;
	public int AddbonusAtk;
	public int AddbonusHp;
	public int BfAtk;
	public int BfHp;
	public int battleBaseCriticalRate;
	public int battleBaseBlockRate;
	public float battleCriticalDamageRitu = 1.5f;
	public float battleOverCriticalDamageRitu = 2.0f;
	/// <summary>Attack rates of the vampire's drain, [skill level - 1][count].</summary>
	public float[][] VampireAtkPowerRate = new float[0][];

	//-----------------------------
	//	Server data
	//-----------------------------
	public string NowServerTime = string.Empty;
	public string NowServerTimeSecond = string.Empty;
	public string OffsetNowServerTimeSecond = string.Empty;
	public string AdminMessage = string.Empty;
	public ArrayList TipsData;
	public ArrayList TickerData;
	public ArrayList BannerData;
	public int MaxNewBannerID;
	public ArrayList StageEventData = new ArrayList();
	public ArrayList StageRanking = new ArrayList();
	public ArrayList StageRankingMVP = new ArrayList();
	public ArrayList EntryMVPBoass = new ArrayList();
	public ArrayList BonusPowerList = new ArrayList();
	public ArrayList ClearGuerrillaBossStageId = new ArrayList();
	public ArrayList CharacterMovieList = new ArrayList();
	public List<int> OpenAreaList = new List<int>();
	public List<int> OpenSurvivalBattle = new List<int>();
	public List<int> OpenUltimateBattle = new List<int>();
	public List<int> OldColaboCharaID = new List<int>();
	public List<int> HavePlayerTransWeapon = new List<int>();
	public List<int> EvolutionPossibleSupporterList = new List<int>();
	public ArrayList HelperList = new ArrayList();
	public ArrayList Mejpsh = new ArrayList();
	public Hashtable RecommendedBackerData;
	public int RecommendedBackerRemainingNumber;
	public int ItemUpGradeCostOffVal;
	public int ItemUpGradeCostOffValGM;
	public int SkillUpGradeCostOffVal;
	public int SkillUpGradeCostOffValGM;
	public int MemberUpGradeCostOffVal;
	public int MemberUpGradeCostOffValGM;
	public int PetUpGradeCostOffVal;
	public int PetUpGradeEXPPlusVal;
	public int PetUpGradeSuperGrowthVal;
	public int PetUpGradeSuperGrowthMagnificationVal;
	public bool ItemUpGradeCostOff;
	public bool ItemUpGradeCostOffGM;
	public bool ItemUpGradeCostOffPatch;
	public bool SkillUpGradeCostOff;
	public bool SkillUpGradeCostOffGM;
	public bool SkillUpGradeCostOffPatch;
	public bool MemberUpGradeCostOff;
	public bool MemberUpGradeCostOffGM;
	public bool MemberUpGradeCostOffPatch;
	public bool PetUpGradeCostOff;
	public bool PetUpGradeCostOffPatch;
	public bool PetUpGradeEXPPlusPatch;
	public bool PetUpGradeSuperGrowthPatch;
	public bool PetUpGradeSuperGrowthMagnificationPatch;
	public bool ItemMixedGreatSuccessPatch;
	public bool RecipeDropUpPatch;
	public int TicketCampaignID;
	public Hashtable TicketCampainData = new Hashtable();
	public string CheckTicketBonusCampaignProductID = string.Empty;
	public int FirstPurchaseFlag;
	public int FirstPurchaseCampaignFlag;
	public string FirstPurchaseCampaignProductId = string.Empty;
	public int PurchaseHistory;
	public int BuyTicket;
	public int GiftTicket;
	public int UrlSchemePresentStat;
	public int UrlSchemePresentCollabId;
	public string CasinoPrizeInfoHash = "-1";
	public string NowEventStageLocalNotificationHash = string.Empty;

	//-----------------------------
	//	News, login bonus, friends
	//-----------------------------
	public ArrayList InfoList = new ArrayList();
	public List<int> GetInfoNewItemList = new List<int>();
	public bool FirstGetNewsList = true;
	public int NewNewsCount;
	public ArrayList LoginBonusList = new ArrayList();
	public ArrayList LoginBonusListNext;
	public int LoginBonusDay;
	public int LoginBonusToday;
	public int LoginBonusStampList;
	public int DrawLoginBonus;
	public int CollectToday;
	public int FriendRequstCount;
	public int TotalFriendRequstCount;
	public List<int> FriendCodeList = new List<int>();
	public ArrayList FriendResultList = new ArrayList();
	// The SNS friends who don't play, by id; null until the invite lists have asked for them.
	public ArrayList MutualFollowerID;
	public ArrayList FaceBookFriendID;
	public int SearchFriendCode;
	public int SearchResult;
	public int RequestResult;
	public int requestFriendCd;
	public int LastGetFriendListTime;

	//-----------------------------
	//	Search, ads, achievements
	//-----------------------------
	/// <summary>Token of the supporter search under way; -1 for none.</summary>
	public int SearchToken = -1;
	public Hashtable ResultSearchData;
	public Hashtable ResultEvolutionSupporterData;
	public List<int> AdvertisementDisplayList = new List<int>();
	public ArrayList VisitedAdvertisementIDList = new ArrayList();
	public int DrawAdvertisementDisplayID;
	public long LastDrawAdvertisementDisplayTime;
	public ArrayList ClearAchievementList = new ArrayList();
	public List<int> ClearAchievementIDList = new List<int>();
	public long NumberOfAchievement;
	public string AchievementEndDate = string.Empty;
	public ArrayList LimitedTimeOfferTreausreChallengeAchievementIDList = new ArrayList();
	public ArrayList NewUserTreausreChallengeAchievementIDList = new ArrayList();
	public List<int> NewGetEffectAchievementIDRegistrationOrder = new List<int>();
	public List<int> AlreadySetNewGetEffectItemIDList = new List<int>();

	//-----------------------------
	//	Ranking
	//-----------------------------
	public int updatePeriod;
	public int PostRankigDataID;
	/// <summary>Limited ranking on show; -1 for none.</summary>
	public int LimitRankingDataID = -1;
	public int InSessionLimitRankingID;
	/// <summary>Rankings in session: stage id to ranking id.</summary>
	public Dictionary<int, int> InSessionLimitRankingIDList = new Dictionary<int, int>();
	/// <summary>Time.time of the last request of each ranking; at the start, one interval or more ago.</summary>
	public float requestRankingOverAllTime = -GoeRankingListScene.RequestRankingOverInterval;
	public float requestRankingFriendTime = -1000f;
	public float requestLimitRankingOverAllTime = -1000f;
	public float requestLimitRankingFriendTime = -1000f;
	public float requestRankingWorldMapTime = -1000f;

	//-----------------------------
	//	World map events
	//-----------------------------
	/// <summary>Stages with local notifications, by event.</summary>
	public List<int> GuerrillaBossNotificationStageID = new List<int>();
	public List<int> TreasureBoxAttackLocalNotificationStageID = new List<int>();
	public List<int> NightMareHalloweenLocalNotificationStageID = new List<int>();
	public List<int> TreasureHouseLocalNotificationStageID = new List<int>();
	public List<int> IceLandNotificationStageID = new List<int>();
	public List<int> PurpleFlameNotificationStageID = new List<int>();
	public List<GoeFreeWordNotificationClass> EventStageNotificationList = new List<GoeFreeWordNotificationClass>();
	public List<GoeFreeWordNotificationClass> FreeWordNotificationList = new List<GoeFreeWordNotificationClass>();
	/// <summary>Stages with event buffs, their buff table ids (stage id * 100 + level), and the
	/// buffs' categories.</summary>
	public List<int> WorldMapEventBuffStageIDList = new List<int>();
	public Dictionary<int, List<int>> WorldMapEventBuffDataIDList = new Dictionary<int, List<int>>();
	public Dictionary<int, List<int>> WorldMapEventBuffLargeCategoryList = new Dictionary<int, List<int>>();
	public Dictionary<int, List<int>> WorldMapEventBuffSmallCategoryList = new Dictionary<int, List<int>>();
	public Dictionary<int, List<int>> WorldMapEventBuffLargeCategoryListEachStageID = new Dictionary<int, List<int>>();
	/// <summary>Columns of worldmap_event_buff_datas, by small category 1 to 13.</summary>
	public string[] WorldMapEventBuffDataKeyList =
	{
		string.Empty, "exp", "gold", "drop", "rare_drop", "atk", "hp", "critical",
		"skill", "ticket", "medal", "material", "stone", "search",
	};
	/// <summary>Large category of each small category.</summary>
	public int[] WorldMapEventBuffLargeCategory = { 0, 1, 2, 3, 3, 4, 4, 4, 4, 5, 5, 3, 3, 6 };
	public List<int> WorldMapDropItemListStageIDList = new List<int>();
	public Dictionary<int, List<int>> WorldMapDropItemListDataIDList = new Dictionary<int, List<int>>();
	public Dictionary<int, List<int>> WorldMapDropItemIDList = new Dictionary<int, List<int>>();

	//-----------------------------
	//	Item categories (filled at login)
	//-----------------------------
	public List<int> WeaponNGCategory = new List<int>();
	public List<int> WeaponCategory = new List<int>();
	public List<int> UpgradeCategory = new List<int>();
	public List<int> RecipeCategory = new List<int>();
	public List<int> NonSaleCategory = new List<int>();
	public List<int> MixedSucssesUpItemCategory = new List<int>();
	public List<int> UltimateMaterialCategory = new List<int>();
	public List<int> MemberTransmigrationCategory = new List<int>();
	public List<int> PlayerTransmigrationCategory = new List<int>();
	public List<int> PlayerTransmigrationRecipeID = new List<int>();
	public List<int> SupporterSpecialEvolutionMaterialID = new List<int>();

	//-----------------------------
	//	Atlases
	//-----------------------------
	public UIAtlas SupporterSkillIconAtlas;
	public UIAtlas PrincessSkillIconAtlas;
	public UIAtlas TreasureChallengeButtonAtlas;
	public UIAtlas WorldMapCampainButtonAtlas;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// A drop id of the server is the kind times 10000000 plus the item id.
	/// </summary>
	public void DivideDropItemKindAndId(int dropId, out int kindID, out int id)
	{
		kindID = dropId / 10000000;
		id = dropId % 10000000;
	}

	/// <summary>
	/// Whether the battle on is the chase of the treasure ship.
	/// </summary>
	public bool IsChaseTreasureShipBattle()
	{
		return SelectBattleType == BattleType.ChaseTreasureShip;
	}

	/// <summary>
	/// A small category of the world map's event buffs as its large category.
	/// </summary>
	public int ChangeWorldMapEventBuffTypeToLeargCategory(int smallCategory)
	{
		if (smallCategory < 0 || smallCategory >= WorldMapEventBuffLargeCategory.Length)
		{
			return smallCategory;
		}
		return WorldMapEventBuffLargeCategory[smallCategory];
	}

	/// <summary>
	/// Remembers when the friend list was last asked for (seconds since 1970, as the friend list reads it).
	/// </summary>
	public void SetLastGetFriendListTime()
	{
		LastGetFriendListTime = (int)((System.DateTime.UtcNow.Ticks - 621355968000000000L) / 10000000L);
	}

	/// <summary>
	/// Puts the choices a battle was started with into the battle's resume data.
	/// </summary>
	public void Resume(Hashtable ht)
	{
		ht["dsm_stage_id"] = SelectStageID;
		ht["dsm_stage_lv"] = SelectStageLV;
		ht["dsm_battle_type"] = (int)SelectBattleType;
		ht["dsm_stage_event_type"] = SelectStageEventType;
		ht["dsm_stage_week"] = SelectStageWeek;
		ht["dsm_ratio_coin"] = SelectStageRatioCoin;
		ht["dsm_ratio_ent"] = SelectStageRatioEnt;
		ht["dsm_deck"] = SelectDeck;
		ht["dsm_friend_code"] = SelectFriendCode;
		ht["dsm_friend_flag"] = SelectFriendFlag;
		ht["dsm_friend_supporter"] = SelectFrinedSupporter;
		ht["dsm_friend_supporter_lv"] = SelectFrinedSupporterLV;
		ht["dsm_friend_supporter_atk"] = SelectFrinedSupporterAtk;
		ht["dsm_friend_supporter_hp"] = SelectFrinedSupporterHP;
		ht["dsm_event_stage_price"] = eventStagePrice;
		ht["dsm_navigation_ticket"] = UseNavigationTicket ? 1 : 0;
		ht["dsm_challenge_stage"] = isChallengeStage ? 1 : 0;
		ht["dsm_story"] = SelectStory;
		// the battle's own data (tokens, waves, missions) goes with it
		BattleData.Resume(ht);
	}

	/// <summary>
	/// Takes back the choices of the battle being resumed.
	/// </summary>
	public void Recovery(Hashtable ht)
	{
		SelectStageID = GetResumeInt(ht, "dsm_stage_id", SelectStageID);
		SelectStageLV = GetResumeInt(ht, "dsm_stage_lv", SelectStageLV);
		SelectBattleType = (BattleType)GetResumeInt(ht, "dsm_battle_type", (int)SelectBattleType);
		SelectStageEventType = GetResumeInt(ht, "dsm_stage_event_type", SelectStageEventType);
		SelectStageWeek = GetResumeInt(ht, "dsm_stage_week", SelectStageWeek);
		SelectStageRatioCoin = GetResumeInt(ht, "dsm_ratio_coin", SelectStageRatioCoin);
		SelectStageRatioEnt = GetResumeInt(ht, "dsm_ratio_ent", SelectStageRatioEnt);
		SelectDeck = GetResumeInt(ht, "dsm_deck", SelectDeck);
		SelectFriendCode = GetResumeInt(ht, "dsm_friend_code", SelectFriendCode);
		SelectFriendFlag = GetResumeInt(ht, "dsm_friend_flag", SelectFriendFlag);
		SelectFrinedSupporter = GetResumeInt(ht, "dsm_friend_supporter", SelectFrinedSupporter);
		SelectFrinedSupporterLV = GetResumeInt(ht, "dsm_friend_supporter_lv", SelectFrinedSupporterLV);
		SelectFrinedSupporterAtk = GetResumeInt(ht, "dsm_friend_supporter_atk", SelectFrinedSupporterAtk);
		SelectFrinedSupporterHP = GetResumeInt(ht, "dsm_friend_supporter_hp", SelectFrinedSupporterHP);
		if (ht.ContainsKey("dsm_event_stage_price"))
		{
			eventStagePrice = System.Convert.ToInt64(ht["dsm_event_stage_price"]);
		}
		UseNavigationTicket = GetResumeInt(ht, "dsm_navigation_ticket", 0) == 1;
		isChallengeStage = GetResumeInt(ht, "dsm_challenge_stage", 0) == 1;
		if (ht.ContainsKey("dsm_story"))
		{
			SelectStory = ht["dsm_story"] as string ?? string.Empty;
		}
		BattleData.Recovery(ht);
	}

	/// <summary>
	/// A number of the resume data (which may come back from its text form as a long or double).
	/// </summary>
	private static int GetResumeInt(Hashtable ht, string key, int defaultValue)
	{
		return ht.ContainsKey(key) ? System.Convert.ToInt32(ht[key]) : defaultValue;
	}

	/// <summary>
	/// The limited rankings in session at login, from the master table: each stage holding one that is
	/// neither deleted nor a test one, and whose period holds the server's time, keeps its id; the first
	/// of them is the one the world map shows.
	/// </summary>
	public void CheckInSessionLimitRanking()
	{
		InSessionLimitRankingIDList.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_limit_ranking_datas");
		System.DateTime now = GoeGenericFunction.Instance.GetOffsetNowClientTime();
		for (int i = 0; table != null && i < table.GetDataCount(); i++)
		{
			System.DateTime start, end;
			if (table.GetIntFromIndex(i, "dflg") == 1 || table.GetIntFromIndex(i, "mflg") == 1
				|| !System.DateTime.TryParse(table.GetStringFromIndex(i, "start_date"), out start)
				|| !System.DateTime.TryParse(table.GetStringFromIndex(i, "end_date"), out end)
				|| now < start || end < now)
			{
				continue;
			}
			InSessionLimitRankingIDList[table.GetIntFromIndex(i, "stage_id")] = table.GetIntFromIndex(i, "id");
		}
		InSessionLimitRankingID = 0;
		foreach (int id in InSessionLimitRankingIDList.Values)
		{
			if (id > 0 && (InSessionLimitRankingID <= 0 || id < InSessionLimitRankingID))
			{
				InSessionLimitRankingID = id;
			}
		}
	}

	/// <summary>
	/// Forgets the player's state of play when the game goes back to the slot choice.
	/// </summary>
	public void ClearAllData()
	{
		NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
		SelectBattleType = BattleType.None;
		SelectBattleResult = BattleResult.None;
		SelectStageID = 0;
		SelectStageLV = 1;
		SelectDeck = 1;
		OpenStageID = 0;
		OpenStageType = OPEN_STAGE_TYPE.NONE;
		isBattleResume = false;
		isBattleAbort = false;
		isCasinoResume = false;
		GotoBattle = false;
		SearchToken = -1;
		LimitRankingDataID = -1;
		TicketCampaignID = 0;
		WorlMapTaskQue.Clear();
		OpenAreaList.Clear();
		HavePlayerTransWeapon.Clear();
		ClearAchievementList.Clear();
		ClearAchievementIDList.Clear();
		InfoList.Clear();
		GetInfoNewItemList.Clear();
		FriendCodeList.Clear();
		InSessionLimitRankingIDList.Clear();
		TipsData = null;
		ClearPartData();
	}

	/// <summary>
	/// Clears the members of GoeDynamicStatusManager.PartData.cs.
	/// </summary>
	partial void ClearPartData();
}
