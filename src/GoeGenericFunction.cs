using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 汎用関数: the helpers every screen shares, held by the "login" scene. They read the master
/// tables (GoeDataTableManager), the player's data (GoeUserStatusManager) and the state of play
/// (GoeDynamicStatusManager): item categories and ranks, jobs and their transmigrated forms,
/// supporters and princess dresses, stages and the casino, the clocks (device and server), and
/// the server's values for the player's data.
/// </summary>
public partial class GoeGenericFunction : MonoBehaviour
{
	/// <summary>
	/// Kinds of rate GetItemTableDataRateVaule reads.
	/// </summary>
	public enum DataType
	{
		/// <summary>大成功石: the rate a great-success stone adds to a mix ("refining_value").</summary>
		DaiseikouStone,
	}

	/// <summary>
	/// Screens that show a supporter's model, each with its own height offset.
	/// </summary>
	public enum SCENE_TYPE
	{
		WORLD_MAP,
		PET_CHANGE,
		PET_VIEW,
	}

	//-----------------------------
	//	Text ids of the settings this class reads from the text table
	//-----------------------------
	/// <summary>Words a name may not hold, comma separated.</summary>
	public const int NGWordTextID = 800004001;
	/// <summary>The achievement of the newest enjoy slot.</summary>
	public const int EnjoySlotAchievementTextID = 800004002;
	/// <summary>A supporter's highest level by its rank, "$" separated.</summary>
	public const int SupporterMaxLevelTextID = 800004004;
	/// <summary>Names of the casino prize exchange and of the way back to the map (those of the
	/// slot and poker are GoeCasinoInfo.GetCasinoGameName's), and the "closed" line of the casino
	/// entry dialog.</summary>
	public const int CasinoPrizeNameTextID = 2060001;
	public const int CasinoWorldMapNameTextID = 2060002;
	public const int CasinoClosedTextID = 2060003;
	/// <summary>Units of time: days, hours, minutes.</summary>
	public const int DayTextID = 2002083;
	public const int HourTextID = 2002084;
	public const int MinuteTextID = 2002085;
	/// <summary>Texts of the supporter search items by "type": the name at the first id plus the
	/// type, the effect (with "%d") at the second.</summary>
	public const int SearchParamTypeTextID = 2060100;
	public const int SearchParamTextID = 2060200;
	/// <summary>Names of the item categories: CategoryTextID + category (a weapon's by its job).</summary>
	public const int CategoryTextID = 2200000;
	/// <summary>A princess skill opens at rank index 7 (eight stars).</summary>
	public const int PrincessSkillRank = 7;
	/// <summary>Levels of a stage (three missions each).</summary>
	public const int StageLevelNum = 15;
	/// <summary>The NPC level from which a transmigrated weapon may be held.</summary>
	public const int TransWeaponLevel = 60;

	private static GoeGenericFunction instance;

	public static GoeGenericFunction Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeGenericFunction)) as GoeGenericFunction;
			}
			return instance;
		}
	}

	/// <summary>
	/// Seconds the server's clock is ahead of the device's (SetTimeOffset).
	/// </summary>
	private double timeOffsetSeconds;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>Ticks of 1970-01-01, from which the game counts seconds.</summary>
	private const long UnixEpochTicks = 621355968000000000L;

	private static GoeTableData Table(string name)
	{
		return GoeDataTableManager.Instance.GetTableData(name);
	}

	private static string Text(int id)
	{
		return GoeDataTableManager.Instance.GetText(id);
	}

	private static int ItemInt(int itemId, string key)
	{
		return GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, key);
	}

	private static int IntOf(Hashtable ht, string key, int defaultValue)
	{
		if (ht == null || !ht.ContainsKey(key) || ht[key] == null)
		{
			return defaultValue;
		}
		object value = ht[key];
		if (value is string)
		{
			int parsed;
			return int.TryParse((string)value, out parsed) ? parsed : defaultValue;
		}
		return Convert.ToInt32(value);
	}

	private static string StringOf(Hashtable ht, string key)
	{
		return (ht != null && ht.ContainsKey(key) && ht[key] != null) ? ht[key].ToString() : string.Empty;
	}

	#region 暗号化
	/// <summary>
	/// A value sent to the server, encrypted with the request's key.
	/// </summary>
	public string RatioEncript(string str)
	{
		return GoeSecurityManager.Instance.RatioEncript(str);
	}

	/// <summary>
	/// A value the server sent encrypted with the reply's key.
	/// </summary>
	public string RatioDecript(string str)
	{
		return GoeSecurityManager.Instance.RatioDecript(str);
	}

	/// <summary>
	/// A value of the server decrypted, without the key marks RatioEncript wraps a value in.
	/// </summary>
	public string DecriptAndRemoveKey(string str)
	{
		string value = RatioDecript(str);
		string mark = GoeSecurityMobile.SEC_KEY;
		if (value.StartsWith(mark) && value.EndsWith(mark) && value.Length >= mark.Length * 2)
		{
			value = value.Substring(mark.Length, value.Length - mark.Length * 2);
		}
		return value;
	}
	#endregion

	#region 画面
	/// <summary>Screen size in pixels.</summary>
	public int Width { get { return Screen.width; } }
	public int Height { get { return Screen.height; } }
	public float RealWidth { get { return Screen.width; } }
	public float RealHeight { get { return Screen.height; } }

	/// <summary>
	/// The long side of the screen over the short side (4:3 is 1.33, 16:9 is 1.78).
	/// </summary>
	public float ScreenAcpect
	{
		get
		{
			float longSide = Mathf.Max(Screen.width, Screen.height);
			float shortSide = Mathf.Min(Screen.width, Screen.height);
			return shortSide > 0f ? longSide / shortSide : 1f;
		}
	}
	#endregion

	#region 時間
	/// <summary>
	/// 端末の時刻.
	/// </summary>
	public DateTime GetNowClientTime()
	{
		return DateTime.Now;
	}

	/// <summary>
	/// The server's time: the device's time moved by the offset SetTimeOffset took.
	/// </summary>
	public DateTime GetOffsetNowClientTime()
	{
		return GetNowClientTime().AddSeconds(timeOffsetSeconds);
	}

	/// <summary>
	/// Takes the offset between the server's clock and the device's from the last reply: with
	/// useOffsetSecond, the seconds the server counted ("onst", OffsetNowServerTimeSecond);
	/// otherwise the server's time itself ("nst" of the search info, NowServerTimeSecond). A value
	/// that can't be read leaves the offset as it was.
	/// </summary>
	public void SetTimeOffset(bool useOffsetSecond)
	{
		if (useOffsetSecond)
		{
			double seconds;
			if (double.TryParse(GoeDynamicStatusManager.Instance.OffsetNowServerTimeSecond, out seconds))
			{
				timeOffsetSeconds = seconds;
			}
			return;
		}
		DateTime serverTime;
		if (TryParseServerTime(GoeDynamicStatusManager.Instance.NowServerTimeSecond, out serverTime))
		{
			timeOffsetSeconds = (serverTime - GetNowClientTime()).TotalSeconds;
		}
	}

	private bool TryParseServerTime(string time, out DateTime dateTime)
	{
		int year, month, day, hour, minute, second;
		dateTime = DateTime.MinValue;
		if (!GetFreeWordNotificationYMD(time, out year, out month, out day, out hour, out minute, out second))
		{
			return false;
		}
		dateTime = new DateTime(year, month, day, hour, minute, second);
		return true;
	}

	/// <summary>
	/// Reads a time of the server, "yyyyMMddHHmmss" or "yyyyMMddHHmm" (separators such as "-",
	/// " " and ":" are skipped). False, with every part 0, when it is neither or no real date.
	/// </summary>
	public bool GetFreeWordNotificationYMD(string time, out int year, out int month, out int day, out int hour, out int minute, out int second)
	{
		year = month = day = hour = minute = second = 0;
		if (string.IsNullOrEmpty(time))
		{
			return false;
		}
		StringBuilder digits = new StringBuilder();
		foreach (char c in time)
		{
			if (c >= '0' && c <= '9')
			{
				digits.Append(c);
			}
		}
		string s = digits.ToString();
		if (s.Length != 12 && s.Length != 14)
		{
			return false;
		}
		int y = int.Parse(s.Substring(0, 4));
		int mo = int.Parse(s.Substring(4, 2));
		int d = int.Parse(s.Substring(6, 2));
		int h = int.Parse(s.Substring(8, 2));
		int mi = int.Parse(s.Substring(10, 2));
		int se = s.Length == 14 ? int.Parse(s.Substring(12, 2)) : 0;
		if (y < 1 || mo < 1 || mo > 12 || d < 1 || d > DateTime.DaysInMonth(y, mo) || h > 23 || mi > 59 || se > 59)
		{
			return false;
		}
		year = y; month = mo; day = d; hour = h; minute = mi; second = se;
		return true;
	}

	/// <summary>
	/// The date and time to the minute of a server time (see GetFreeWordNotificationYMD).
	/// </summary>
	public bool getDate(string time, out int year, out int month, out int day, out int hour, out int minute)
	{
		int second;
		return GetFreeWordNotificationYMD(time, out year, out month, out day, out hour, out minute, out second);
	}

	/// <summary>
	/// Seconds from the device's time to the given time; negative once it has passed.
	/// </summary>
	public int GetReainingTime(int year, int month, int day, int hour, int minute, int second)
	{
		return (int)(SecondsUntil(year, month, day, hour, minute, second, GetNowClientTime()));
	}

	/// <summary>
	/// Seconds from the server's time (GetOffsetNowClientTime) to the given time.
	/// </summary>
	public long GetOffsetReainingTime(int year, int month, int day, int hour, int minute, int second)
	{
		return (long)SecondsUntil(year, month, day, hour, minute, second, GetOffsetNowClientTime());
	}

	private static double SecondsUntil(int year, int month, int day, int hour, int minute, int second, DateTime now)
	{
		if (year < 1)
		{
			return 0;
		}
		return Math.Floor((new DateTime(year, month, day, hour, minute, second) - now).TotalSeconds);
	}

	/// <summary>
	/// Minutes left until an event's end time by the server's clock, at most maxTime and at least
	/// 0; false when there is no end time to read.
	/// </summary>
	public bool CheckDifferenceEndTimeAndNowTime(string endTime, int maxTime, out int remainingMinutes)
	{
		remainingMinutes = 0;
		DateTime end;
		if (!TryParseServerTime(endTime, out end))
		{
			return false;
		}
		double minutes = Math.Ceiling((end - GetOffsetNowClientTime()).TotalMinutes);
		remainingMinutes = (int)Math.Max(0, Math.Min(maxTime, minutes));
		return true;
	}

	/// <summary>
	/// Minutes since a time of the server (a friend's last login) by the server's clock; a time
	/// that can't be read counts as long ago.
	/// </summary>
	public int TimeComparison(string lastTime)
	{
		DateTime last;
		if (!TryParseServerTime(lastTime, out last))
		{
			return int.MaxValue;
		}
		return (int)Math.Max(0, Math.Floor((GetOffsetNowClientTime() - last).TotalMinutes));
	}

	/// <summary>
	/// "n minutes", "n hours" or "n days" for TimeComparison's minutes.
	/// </summary>
	public string CreateTimeComparisonText(int minutes)
	{
		string text;
		if (minutes >= 60 * 24)
		{
			text = (minutes / (60 * 24)).ToString() + Text(DayTextID);
		}
		else if (minutes >= 60)
		{
			text = (minutes / 60).ToString() + Text(HourTextID);
		}
		else
		{
			text = minutes.ToString() + Text(MinuteTextID);
		}
		return text;
	}

	/// <summary>
	/// A news time as a number that grows with the time (seconds since 2000), for sorting; 0 when
	/// it can't be read.
	/// </summary>
	public int ConvertTimeString(string time)
	{
		DateTime dateTime;
		if (!TryParseServerTime(time, out dateTime))
		{
			return 0;
		}
		return (int)(dateTime - new DateTime(2000, 1, 1)).TotalSeconds;
	}

	/// <summary>
	/// A Unix time (seconds since 1970, as the server counts them) as a date.
	/// </summary>
	public DateTime UnixTimeToDateTime(string unixTime)
	{
		long seconds;
		long.TryParse(unixTime, out seconds);
		return new DateTime(1970, 1, 1).AddSeconds(seconds);
	}

	/// <summary>
	/// Seconds until a treasure challenge opens, from the open time saved on the device; the open
	/// time comes back in endTime as seconds since 1970, counted as the callers count the clock.
	/// 0 once it is open or when the saved time can't be read.
	/// </summary>
	public int CheckTreasureChallengeAchievementWhetheritCanOpen(string savedTime, out long endTime)
	{
		DateTime open;
		DateTime now = GetOffsetNowClientTime();
		if (!TryParseServerTime(savedTime, out open))
		{
			open = now;
		}
		endTime = (open.Ticks - UnixEpochTicks) / TimeSpan.TicksPerSecond;
		return (int)Math.Max(0, endTime - (now.Ticks - UnixEpochTicks) / TimeSpan.TicksPerSecond);
	}

	/// <summary>
	/// Rounds a value down to the given number of decimals (12.59, 1 gives 12.5).
	/// </summary>
	public double ToRoundDown(double value, int digits)
	{
		double scale = Math.Pow(10, digits);
		// A float such as 0.7f is a hair under 0.7; the small margin keeps it from dropping a step.
		return Math.Floor(value * scale + 1e-4) / scale;
	}
	#endregion

	#region アイテムカテゴリ
	private static bool InRange(int value, NorvaLix.ItemCategory min, NorvaLix.ItemCategory max)
	{
		return value >= (int)min && value <= (int)max;
	}

	/// <summary>
	/// Categories of items that are equipped: none of the categories registered at login as
	/// unable to be taken as equipment (WeaponNGCategory).
	/// </summary>
	public bool CategoryCheck(int category)
	{
		return !GoeDynamicStatusManager.Instance.WeaponNGCategory.Contains(category);
	}

	/// <summary>
	/// The weapon categories registered at login (WeaponCategory).
	/// </summary>
	public bool WeaponCategoryCheck(int category)
	{
		return GoeDynamicStatusManager.Instance.WeaponCategory.Contains(category);
	}

	/// <summary>
	/// A weapon category by number: the jobs' weapons 1..89 and their transmigrated forms.
	/// </summary>
	public bool CheckWeaponCategory(int category)
	{
		return InRange(category, NorvaLix.ItemCategory.WEAPON_MIN, NorvaLix.ItemCategory.WEAPON_MAX2) || CheckTransJobCategory(category);
	}

	/// <summary>
	/// Weapons, accessories, dresses and princess accessories.
	/// </summary>
	public bool EquipItemCategoryCheck(int category)
	{
		return CheckWeaponCategory(category) || category == (int)NorvaLix.ItemCategory.ACCSE
			|| category == (int)NorvaLix.ItemCategory.PRINCESS || CheckPrinncessAccseCategory(category);
	}

	public bool UpgradeCategoryCheck(int category)
	{
		return GoeDynamicStatusManager.Instance.UpgradeCategory.Contains(category);
	}

	public bool RecipeCategoryCheck(int category)
	{
		return GoeDynamicStatusManager.Instance.RecipeCategory.Contains(category);
	}

	public bool NonSaleCategoryCheck(int category)
	{
		return GoeDynamicStatusManager.Instance.NonSaleCategory.Contains(category);
	}

	/// <summary>
	/// 大成功石: the materials that raise a mix's chance of great success.
	/// </summary>
	public bool MixedSucssesUpItemCategoryCheck(int category)
	{
		return GoeDynamicStatusManager.Instance.MixedSucssesUpItemCategory.Contains(category);
	}

	public bool UltimateMaterialCategoryCheck(int category)
	{
		return GoeDynamicStatusManager.Instance.UltimateMaterialCategory.Contains(category);
	}

	/// <summary>
	/// The NPC weapons of the transmigrated members (守護獣の輪廻転生カテゴリ).
	/// </summary>
	public List<int> MemberTransmigrationCategory
	{
		get { return GoeDynamicStatusManager.Instance.MemberTransmigrationCategory; }
	}

	public bool MemberTransmigrationCategoryCheck(int category)
	{
		return MemberTransmigrationCategory.Contains(category);
	}

	public bool PlayerTransmigrationCategoryCheck(int category)
	{
		return GoeDynamicStatusManager.Instance.PlayerTransmigrationCategory.Contains(category);
	}

	/// <summary>
	/// The recipes that make a player's transmigrated weapon.
	/// </summary>
	public bool PlayerTransmigrationRecipeIDCheck(int itemId)
	{
		return GoeDynamicStatusManager.Instance.PlayerTransmigrationRecipeID.Contains(itemId);
	}

	/// <summary>
	/// 守護獣超進化素材: the items a supporter's special evolution takes.
	/// </summary>
	public bool SupporterSpecialEvolutionMaterialIDCheck(int itemId)
	{
		return GoeDynamicStatusManager.Instance.SupporterSpecialEvolutionMaterialID.Contains(itemId);
	}

	/// <summary>
	/// The princess's accessories (top, hand, head, back, aura, instrument).
	/// </summary>
	public bool CheckPrinncessAccseCategory(int category)
	{
		return InRange(category, NorvaLix.ItemCategory.PRINCESS_ACCSE_TOP, NorvaLix.ItemCategory.PRINCESS_ACCSE_INST);
	}

	/// <summary>
	/// Every princess accessory category as the first of them, so that they share one page.
	/// </summary>
	public int RoundingPrincessAccseCategory(int category)
	{
		return CheckPrinncessAccseCategory(category) ? (int)NorvaLix.ItemCategory.PRINCESS_ACCSE_TOP : category;
	}

	/// <summary>
	/// Supporters: the ordinary ones and the evolved (paid) ones.
	/// </summary>
	public bool SupporterCategoryCheck(int category)
	{
		return category == (int)NorvaLix.ItemCategory.SUPPORTER || category == (int)NorvaLix.ItemCategory.EVOLUTION_SUPPORTER;
	}

	public bool SupporterCategoryCheckforID(int itemId)
	{
		return SupporterCategoryCheck(ItemInt(itemId, "category"));
	}

	public bool SupporterUpgradeStoneCategoryCheck(int category)
	{
		return category == (int)NorvaLix.ItemCategory.SUPPORTER_UPGRADE_STONE;
	}

	public bool SupporterEvolutionMaterialCategoryCheck(int category)
	{
		return category == (int)NorvaLix.ItemCategory.SUPPORTER_EVOLUTION_MATERIAL;
	}

	/// <summary>
	/// 配置型メモリ: the maps a supporter is sent on a search with.
	/// </summary>
	public bool SearchMapCategoryCheck(int category)
	{
		return category == (int)NorvaLix.ItemCategory.SEARCH_MAP;
	}

	/// <summary>
	/// The items that help a supporter's search (shorter time, more finds).
	/// </summary>
	public bool AuxiliaryItemCategoryCheck(int category)
	{
		return category == (int)NorvaLix.ItemCategory.SEARCH_ASSISTANCE_ITEM;
	}

	/// <summary>
	/// Every item of the supporter search: maps, helping items and their materials.
	/// </summary>
	public bool SupporterSearchCategoryCheck(int category)
	{
		return InRange(category, NorvaLix.ItemCategory.SEARCH_MAP, NorvaLix.ItemCategory.SEARCH_ASSISTANCE_ITEM_RECIPE);
	}

	/// <summary>
	/// The tickets (gold, continue, tiara, slot, friend, premium).
	/// </summary>
	public bool TicketCategoryCheck(int category)
	{
		return InRange(category, NorvaLix.ItemCategory.GoldTicket, NorvaLix.ItemCategory.SlotGold);
	}

	/// <summary>
	/// Items whose copies stack into one ranked item that levels up: equipment and supporters.
	/// </summary>
	public bool CheckStackItem(int category)
	{
		return EquipItemCategoryCheck(category) || SupporterCategoryCheck(category);
	}

	/// <summary>
	/// Items that may be sold to the last one; of a stacking item one is kept.
	/// </summary>
	public bool CheckAllSellItem(int category)
	{
		return !CheckStackItem(category);
	}

	/// <summary>
	/// An item of rank 8 (eight stars) or more, whose princess skill is open.
	/// </summary>
	public bool CheckItemRankIsOver8(int itemId)
	{
		return GoeDataTableManager.Instance.ContainsId("itemdatas", itemId) && ItemInt(itemId, "rank") >= PrincessSkillRank;
	}

	/// <summary>
	/// Whether the player holds every material of a recipe (mst_item_unions "mid_n"/"mnum_n") and
	/// the gold it costs.
	/// </summary>
	public bool CheckItemCanBeCreated(int recipeId)
	{
		GoeTableData unions = Table("mst_item_unions");
		if (unions == null || !unions.ContainsId(recipeId))
		{
			return false;
		}
		for (int i = 1; unions.ContainsKey("mid_" + i); i++)
		{
			int materialId = unions.GetIntFromId(recipeId, "mid_" + i);
			if (materialId == 0)
			{
				break;
			}
			int need = unions.GetIntFromId(recipeId, "mnum_" + i);
			// A stacking item in use (one is always equipped or kept) can't go into a mix.
			int have = GoeUserStatusManager.Instance.GetItemNumInfo(materialId);
			if (CheckStackItem(ItemInt(materialId, "category")))
			{
				have--;
			}
			if (have < need)
			{
				return false;
			}
		}
		return GoeUserStatusManager.Instance.GetGold() >= unions.GetIntFromId(recipeId, "need_coin");
	}

	/// <summary>
	/// The rate an item adds of the given kind: for a great-success stone its "refining_value"
	/// (of the first table given, else itemdatas; the item is tableItemId, else itemId). With
	/// checkCategory the item must be of the kind's category. False when there is no such item.
	/// </summary>
	public bool GetItemTableDataRateVaule(DataType type, GoeTableData dataTable, GoeTableData itemTable, int tableItemId, int itemId, bool checkCategory, out int value)
	{
		value = 0;
		GoeTableData table = dataTable ?? itemTable ?? Table("itemdatas");
		int id = tableItemId != 0 ? tableItemId : itemId;
		if (table == null || !table.ContainsId(id))
		{
			return false;
		}
		switch (type)
		{
		case DataType.DaiseikouStone:
			if (checkCategory && !MixedSucssesUpItemCategoryCheck(table.GetIntFromId(id, "category")))
			{
				return false;
			}
			value = table.GetIntFromId(id, "refining_value");
			return true;
		}
		return false;
	}
	#endregion

	#region 職業・NPC
	/// <summary>
	/// 転生: the transmigrated jobs (600..689, each its normal job + 600) and the weapon categories
	/// of transmigrated NPCs (800..889, normal job + 800).
	/// </summary>
	public bool CheckTransJobCategory(int category)
	{
		return InRange(category, NorvaLix.ItemCategory.KAKUSEI_PLAYER_WEAPON_MIN, NorvaLix.ItemCategory.KAKUSEI_PLAYER_WEAPON_MAX)
			|| InRange(category, NorvaLix.ItemCategory.KAKUSEI_NPC_WEAPON_MIN, NorvaLix.ItemCategory.KAKUSEI_NPC_WEAPON_MAX);
	}

	/// <summary>
	/// A transmigrated job or NPC weapon category as its normal job; any other id as it is.
	/// </summary>
	public int ChangeTransJobIDtoNormalJobID(int id)
	{
		if (InRange(id, NorvaLix.ItemCategory.KAKUSEI_NPC_WEAPON_MIN, NorvaLix.ItemCategory.KAKUSEI_NPC_WEAPON_MAX))
		{
			return id - (int)NorvaLix.ItemCategory.KAKUSEI_NPC_WEAPON_MIN;
		}
		if (InRange(id, NorvaLix.ItemCategory.KAKUSEI_PLAYER_WEAPON_MIN, NorvaLix.ItemCategory.KAKUSEI_PLAYER_WEAPON_MAX))
		{
			return id - (int)NorvaLix.ItemCategory.KAKUSEI_PLAYER_WEAPON_MIN;
		}
		return id;
	}

	/// <summary>
	/// A job in its awakened (transmigrated) form, 600..689, which has its own model.
	/// </summary>
	public bool IsEvolvedJob(int job)
	{
		return InRange(job, NorvaLix.ItemCategory.KAKUSEI_PLAYER_WEAPON_MIN, NorvaLix.ItemCategory.KAKUSEI_PLAYER_WEAPON_MAX);
	}

	/// <summary>
	/// Whether an item is a transmigrated weapon (of the player or of an NPC).
	/// </summary>
	public bool CheckTransmigrationItem(int itemId)
	{
		return itemId > 0 && CheckTransJobCategory(ItemInt(itemId, "category"));
	}

	/// <summary>
	/// Whether an NPC at a level holds a transmigrated weapon.
	/// </summary>
	public bool CheckEqupTransJobItem(int job, int level)
	{
		return CheckTransmigrationItem(GetNPCWeapon(job, level));
	}

	/// <summary>
	/// The weapon an NPC holds: the one the player gave it, else its default at its level.
	/// </summary>
	public int GetNPCWeapon(int job, int level)
	{
		GoeNPCWeaponClass.NPCWeaponStr weapon = GoeUserStatusManager.Instance.GetNPCWeaponInfo(job);
		if (weapon != null && weapon.Weapon > 0)
		{
			return weapon.Weapon;
		}
		return GetNPCDefaultWeapon(job, level, CheckTransJobCategory(job));
	}

	/// <summary>
	/// An NPC's default weapon at a level: the levelups column "npc_weapon_{job}" ("t_npc_weapon_"
	/// for the transmigrated weapon) at the highest level up to the given one that names one.
	/// </summary>
	public int GetNPCDefaultWeapon(int job, int level, bool isTrans = false)
	{
		GoeTableData levelups = Table("levelups");
		string key = (isTrans ? "t_npc_weapon_" : "npc_weapon_") + ChangeTransJobIDtoNormalJobID(job);
		if (levelups == null || !levelups.ContainsKey(key))
		{
			return 0;
		}
		for (int lv = level; lv >= 0; lv--)
		{
			int weapon = levelups.GetIntFromId(lv, key);
			if (weapon > 0)
			{
				return weapon;
			}
		}
		return 0;
	}

	/// <summary>
	/// An NPC's skill level at its level (levelups "npc_skilllv", "t_npc_skilllv" when it holds
	/// a transmigrated weapon); without a level, that of the NPC the player has.
	/// </summary>
	public int GetNPCSkillLevel(int job, int level = -1)
	{
		if (level < 0)
		{
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(job);
			level = info != null ? info.itemLevel : 0;
		}
		string key = CheckEqupTransJobItem(job, level) ? "t_npc_skilllv" : "npc_skilllv";
		return Mathf.Max(1, GoeDataTableManager.Instance.GetIntFromLabel("levelups", level, key));
	}

	/// <summary>
	/// Whether a weapon is one of those only collaboration characters use.
	/// </summary>
	public bool CheckCollaboCharaOnlyWeapon(int weaponId)
	{
		return weaponId > 0 && ItemInt(weaponId, "category") == (int)NorvaLix.ItemCategory.COLLABO_CHARA_ONLY_WEAPON;
	}

	/// <summary>
	/// Whether a job shows a weapon model: not the characters who fight with their own body
	/// (mst_special_skill_datas "weapon_model_type" 1).
	/// </summary>
	public bool CheckLoadingWeaponModel(int job)
	{
		int index = SpecialSkillIndex(job, 0);
		return index < 0 || Table("mst_special_skill_datas").GetIntFromIndex(index, "weapon_model_type") != 1;
	}

	/// <summary>
	/// Whether the transmigrated form of an NPC can be had: the player has its normal form, whose
	/// level comes back in level.
	/// </summary>
	public bool CheckNPCEvolutionPossible(int transJob, out int level)
	{
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(ChangeTransJobIDtoNormalJobID(transJob));
		level = info != null ? info.itemLevel : 0;
		return info != null;
	}

	/// <summary>
	/// レベル制限: the ranks of transmigrated weapon an NPC may hold at its level: none below 60,
	/// rank 3 or less below 100, 4 or less below 150, 5 or less below 1000.
	/// </summary>
	public bool CheckLevelLimit(int itemId, int level)
	{
		int rank = ItemInt(itemId, "rank");
		if (level < TransWeaponLevel)
		{
			return false;
		}
		if (level < 100)
		{
			return rank <= 3;
		}
		if (level < 150)
		{
			return rank <= 4;
		}
		if (level < 1000)
		{
			return rank <= 5;
		}
		return false;
	}

	/// <summary>
	/// 挟み込み制限: a weapon of rank R takes R + 1 spare copies of the NPC (beyond the one in use).
	/// </summary>
	public bool CheckDoubleLimit(int itemId, int job)
	{
		int spare = GoeUserStatusManager.Instance.GetItemNumInfo(ChangeTransJobIDtoNormalJobID(job)) - 1;
		return spare > 0 && ItemInt(itemId, "rank") + 1 <= spare;
	}

	/// <summary>
	/// The reward of an achievement when it is an NPC the player already has as often as he may
	/// (MaxNPCDoubleCount): the achievement's second reward instead, and isReplaced is true.
	/// </summary>
	public int CheckNPCMAX(int itemId, int achievementId, out bool isReplaced)
	{
		isReplaced = false;
		if (ItemInt(itemId, "category") != (int)NorvaLix.ItemCategory.CHARA
			|| GoeUserStatusManager.Instance.GetItemNumInfo(itemId) < GoeDynamicStatusManager.Instance.MaxNPCDoubleCount)
		{
			return itemId;
		}
		int replaced = GoeDataTableManager.Instance.GetIntFromLabel("mst_achievements", achievementId, "item_id_2");
		if (replaced <= 0)
		{
			return itemId;
		}
		isReplaced = true;
		return replaced;
	}

	/// <summary>
	/// The attribute of a job (mst_npc_equip_allow_item_categories "attribute", a
	/// NorvaLix.AttributeType); transmigrated jobs take their normal job's.
	/// </summary>
	public int GetCharaAttributeID(int job)
	{
		return GoeDataTableManager.Instance.GetIntFromLabel("mst_npc_equip_allow_item_categories", ChangeTransJobIDtoNormalJobID(job), "attribute");
	}

	/// <summary>
	/// The plate sprite of a job's attribute.
	/// </summary>
	public string GetCharaAttribute(int job)
	{
		return AttributeSprite(GoeDynamicStatusManager.Instance.zName, job);
	}

	/// <summary>
	/// The icon sprite of a job's attribute.
	/// </summary>
	public string GetCharaAttributeIcon(int job)
	{
		return AttributeSprite(GoeDynamicStatusManager.Instance.zIcon, job);
	}

	private string AttributeSprite(string[] sprites, int job)
	{
		int attribute = GetCharaAttributeID(job);
		return (attribute >= 0 && attribute < sprites.Length) ? sprites[attribute] : string.Empty;
	}

	/// <summary>
	/// The row of mst_special_skill_datas for a job and its weapon: the one of that weapon, else
	/// the job's own (weapon 0), else the job's first; -1 when the job has none.
	/// </summary>
	private int SpecialSkillIndex(int job, int weaponId)
	{
		GoeTableData table = Table("mst_special_skill_datas");
		if (table == null)
		{
			return -1;
		}
		int normalJob = ChangeTransJobIDtoNormalJobID(job);
		int first = -1;
		int plain = -1;
		for (int i = 0; i < table.GetDataCount(); i++)
		{
			if (table.GetIntFromIndex(i, "job_id") != normalJob)
			{
				continue;
			}
			int weapon = table.GetIntFromIndex(i, "item_weapon_id");
			if (weaponId > 0 && weapon == weaponId)
			{
				return i;
			}
			if (first < 0)
			{
				first = i;
			}
			if (weapon == 0 && plain < 0)
			{
				plain = i;
			}
		}
		return plain >= 0 ? plain : first;
	}

	/// <summary>
	/// The name of a job's special skill with its weapon (mst_special_skill_datas "rss_text_id").
	/// </summary>
	public string GetSkillName(int job, int weaponId)
	{
		int index = SpecialSkillIndex(job, weaponId);
		return index < 0 ? string.Empty : Text(Table("mst_special_skill_datas").GetIntFromIndex(index, "rss_text_id"));
	}

	/// <summary>
	/// The name of the skill a preview shows: loop 0 is the skill of the job with the weapon; a
	/// looping preview's next round shows the job's own skill.
	/// </summary>
	public string GetSkillNamePreview(int job, int weaponId, int loopIndex)
	{
		return GetSkillName(job, loopIndex > 0 ? 0 : weaponId);
	}

	/// <summary>
	/// The icon sprite of a job's special skill with its weapon.
	/// </summary>
	public string GetSpecialSkillIcon(int job, int weaponId)
	{
		int index = SpecialSkillIndex(job, weaponId);
		return index < 0 ? string.Empty : Table("mst_special_skill_datas").GetStringFromIndex(index, "skill_icon_name");
	}

	/// <summary>
	/// Whether a job's skill preview with the weapon loops (mst_special_skill_datas
	/// "skill_preview_type" 2).
	/// </summary>
	public bool IsSkillPreviewLoop(int job, int weaponId)
	{
		int index = SpecialSkillIndex(job, weaponId);
		return index >= 0 && Table("mst_special_skill_datas").GetIntFromIndex(index, "skill_preview_type") == 2;
	}

	/// <summary>
	/// Fits a job's title into its plate: the names of transmigrated jobs, which carry their
	/// form's mark, have less room.
	/// </summary>
	public void UpdateJobTitleFontSize(UILabel label, int job)
	{
		AdjustmentTextFontSize(label, 24f, CheckTransJobCategory(job) ? 200f : 240f, 16f);
	}
	#endregion

	#region プリンセス
	/// <summary>
	/// The name of a dress's princess skill (princess_skill_datas "skill_text_id").
	/// </summary>
	public string GetPrincessSkillName(int dressItemId)
	{
		GoePrincessDressSkillData data = new GoePrincessDressSkillData(dressItemId);
		return data.SkillTextId > 0 ? Text(data.SkillTextId) : string.Empty;
	}

	/// <summary>
	/// The kicks a dress's princess skill needs at the dress's level ("need_kick_num_0" to "_5";
	/// higher levels take the last).
	/// </summary>
	public int GetPrincessSkillNeedKickCount(int dressItemId, int level)
	{
		GoePrincessDressSkillData data = new GoePrincessDressSkillData(dressItemId);
		int[] kicks = { data.SkillLv0LimitKick, data.SkillLv1LimitKick, data.SkillLv2LimitKick,
			data.SkillLv3LimitKick, data.SkillLv4LimitKick, data.SkillLv5LimitKick };
		return kicks[Mathf.Clamp(level, 0, kicks.Length - 1)];
	}

	/// <summary>
	/// Shows a dress's princess skill icon ("icon_id") from the princess skill atlas.
	/// </summary>
	public void SetPrincessSkillIconImage(UISprite sprite, int dressItemId)
	{
		if (sprite == null)
		{
			return;
		}
		GoePrincessDressSkillData data = new GoePrincessDressSkillData(dressItemId);
		if (GoeDynamicStatusManager.Instance.PrincessSkillIconAtlas != null)
		{
			sprite.atlas = GoeDynamicStatusManager.Instance.PrincessSkillIconAtlas;
		}
		sprite.spriteName = string.Format("ic_pskill_{0:D2}", data.SkillIconId);
	}

	/// <summary>
	/// The sprite of a dress parameter type.
	/// </summary>
	private static string ParamIconName(int powType)
	{
		return string.Format("ic_param_{0:D2}", powType);
	}

	/// <summary>
	/// Shows a dress's parameters at its level: the main one (mst_princess_datas "pow_type",
	/// "param_text" with the item's "power_lv{n}") and the sub one ("sub_pow_type",
	/// "sub_param_text" with "sub_pow_param"), whose icon and label hide when it has none.
	/// </summary>
	public void SetDressParamater(int dressItemId, int level, UISprite mainIcon, UISprite subIcon, UILabel mainLabel, UILabel subLabel)
	{
		GoeTableData princess = Table("mst_princess_datas");
		if (princess == null || !princess.ContainsId(dressItemId))
		{
			return;
		}
		int power = ItemInt(dressItemId, "power_lv" + level);
		if (mainIcon != null)
		{
			mainIcon.spriteName = ParamIconName(princess.GetIntFromId(dressItemId, "pow_type"));
		}
		if (mainLabel != null)
		{
			mainLabel.text = Text(princess.GetIntFromId(dressItemId, "param_text")).Replace("%d", power.ToString());
		}
		int subType = princess.GetIntFromId(dressItemId, "sub_pow_type");
		if (subIcon != null)
		{
			subIcon.enabled = subType > 0;
			subIcon.spriteName = ParamIconName(subType);
		}
		if (subLabel != null)
		{
			subLabel.enabled = subType > 0;
			subLabel.text = subType > 0
				? Text(princess.GetIntFromId(dressItemId, "sub_param_text")).Replace("%d", princess.GetIntFromId(dressItemId, "sub_pow_param").ToString())
				: string.Empty;
		}
	}

	/// <summary>
	/// The small sub-parameter mark on an item's icon: shown, at scale times its size, for a dress
	/// with a sub parameter; hidden for anything else.
	/// </summary>
	public void UpdateDressSubParamIcon(int itemId, UISprite subIcon, float scale)
	{
		if (subIcon == null)
		{
			return;
		}
		int subType = GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", itemId, "sub_pow_type");
		subIcon.enabled = subType > 0;
		if (subType > 0)
		{
			subIcon.spriteName = ParamIconName(subType);
			subIcon.MakePixelPerfect();
			subIcon.transform.localScale = subIcon.transform.localScale * scale;
		}
	}
	#endregion

	#region サポーター
	/// <summary>
	/// A supporter's row of supporter_data at a level.
	/// </summary>
	private static int SupporterInt(int supporterId, int level, string key)
	{
		int id = GoeDataTableManager.Instance.GetSupporterDataID(supporterId, Mathf.Max(1, level));
		return GoeDataTableManager.Instance.GetIntFromLabel("supporter_data", id, key);
	}

	/// <summary>
	/// The attack (isAtk) or HP a supporter adds at a level (supporter_data "atk", "hp"); with
	/// withMasterBonus the bonus of the player's mastered supporter
	/// (mst_supporter_master_bonus) as well.
	/// </summary>
	public int GetSupporterPlusParam(int supporterId, int level, bool isAtk, bool withMasterBonus)
	{
		int value = SupporterInt(supporterId, level, isAtk ? "atk" : "hp");
		if (withMasterBonus)
		{
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(supporterId);
			if (info != null && info.itemMaster == (int)NorvaLixGlobalParameter.ITEM_MASTER_FLAG.MAX)
			{
				value += GoeDataTableManager.Instance.GetIntFromLabel("mst_supporter_master_bonus", supporterId, isAtk ? "atk_bonus" : "hp_bonus");
			}
		}
		return value;
	}

	/// <summary>
	/// A supporter's highest level at its rank (the text table's list, by rank; higher ranks take
	/// the last).
	/// </summary>
	public int GetSupporterMaxLevel(int rank)
	{
		string[] levels = Text(SupporterMaxLevelTextID).Split('$');
		int max;
		int.TryParse(levels[Mathf.Clamp(rank, 0, levels.Length - 1)], out max);
		return max;
	}

	/// <summary>
	/// The name of a supporter's type (supporter_data "type_text").
	/// </summary>
	public string GetSupporterType(int supporterId)
	{
		return Text(SupporterInt(supporterId, 1, "type_text"));
	}

	public string GetSupporterSkillName(int supporterId, int level)
	{
		return Text(SupporterInt(supporterId, level, "skill_text_id"));
	}

	public int GetSupporterSkillLevel(int supporterId, int level)
	{
		return SupporterInt(supporterId, level, "skilllv");
	}

	/// <summary>
	/// "name Lv n" of a supporter's skill at the supporter's level.
	/// </summary>
	public string GetSupporterSkillNameWithSkillLevel(int supporterId, int level)
	{
		return string.Format("{0} Lv{1}", GetSupporterSkillName(supporterId, level), GetSupporterSkillLevel(supporterId, level));
	}

	/// <summary>
	/// The icon sprite of a supporter's skill (in the supporter skill atlas).
	/// </summary>
	public string GetSupporterSkillIcon(int supporterId, int level)
	{
		return string.Format("ic_sskill_{0:D2}", SupporterInt(supporterId, level, "skill"));
	}

	/// <summary>
	/// Whether a supporter's skill works in battle: its "skill" is one of the battle's effects
	/// (a GoePrincessEquipItem.MainEffectType).
	/// </summary>
	public bool CheckSupporterHaveEffectSkill(int supporterId)
	{
		return supporterId > 0 && SupporterInt(supporterId, 1, "skill") > 0;
	}

	/// <summary>
	/// The value of an effect that the battle's supporters (the player's and the friend's) give by
	/// their skill (supporter_data "skill" naming the effect, "skill_val" its value).
	/// </summary>
	public int GetSupporterBuffBalue(GoePrincessEquipItem.MainEffectType type)
	{
		int value = SupporterBuff(GoeUserStatusManager.Instance.GetSupporterItemId(), -1, type);
		value += SupporterBuff(GoeDynamicStatusManager.Instance.SelectFrinedSupporter, GoeDynamicStatusManager.Instance.SelectFrinedSupporterLV, type);
		return value;
	}

	private int SupporterBuff(int supporterId, int level, GoePrincessEquipItem.MainEffectType type)
	{
		if (supporterId <= 0)
		{
			return 0;
		}
		if (level < 0)
		{
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(supporterId);
			level = info != null ? info.itemLevel : 1;
		}
		return SupporterInt(supporterId, level, "skill") == (int)type ? SupporterInt(supporterId, level, "skill_val") : 0;
	}

	#endregion

	#region ステージ
	/// <summary>
	/// The server's data of an event stage (StageEventData), or null.
	/// </summary>
	public Hashtable GetEventStageData(int stageId)
	{
		ArrayList list = GoeDynamicStatusManager.Instance.StageEventData;
		if (list == null)
		{
			return null;
		}
		foreach (object entry in list)
		{
			Hashtable ht = entry as Hashtable;
			if (ht != null && IntOf(ht, "stage_id", 0) == stageId)
			{
				return ht;
			}
		}
		return null;
	}

	/// <summary>
	/// The player's record of a stage, made (closed, no clears) when there is none yet. The
	/// mission flags are kept by level: StageLevelNum levels of three stars.
	/// </summary>
	private StageStatusClass.StageStatusStr StageStatus(int stageId)
	{
		Hashtable all = GoeUserStatusManager.Instance.GetAllStageClearData();
		if (all == null)
		{
			all = new Hashtable();
			GoeUserStatusManager.Instance.SetAllStageClearData(all);
		}
		StageStatusClass.StageStatusStr str = all[stageId.ToString()] as StageStatusClass.StageStatusStr;
		if (str == null)
		{
			str = new StageStatusClass.StageStatusStr();
			str.StageID = stageId;
			str.Mission = new ArrayList();
			for (int i = 0; i < StageLevelNum; i++)
			{
				str.Mission.Add(new ArrayList { 0, 0, 0 });
			}
			all[stageId.ToString()] = str;
		}
		return str;
	}

	/// <summary>
	/// A mission list of the server: a list of 0/1 flags or "0,1,1".
	/// </summary>
	private static ArrayList MissionFlags(object value)
	{
		ArrayList flags = new ArrayList();
		IEnumerable parts = value as ArrayList;
		if (parts == null && value != null)
		{
			parts = value.ToString().Split(',');
		}
		if (parts != null)
		{
			foreach (object part in parts)
			{
				int flag;
				int.TryParse(part.ToString().Trim(), out flag);
				flags.Add(flag);
			}
		}
		return flags;
	}

	/// <summary>
	/// The player's stages from the server: each entry's "stage_id" is open, with its highest
	/// open level ("rank"), clears ("clear"), coin and entry rates ("ratio_coin", "ratio_ent"),
	/// high score ("hs"), end ("end_time") and the mission flags of each level ("missions").
	/// </summary>
	public void SetStageStatusStr(ArrayList stageData)
	{
		if (stageData == null)
		{
			return;
		}
		foreach (object entry in stageData)
		{
			Hashtable ht = entry as Hashtable;
			int stageId = IntOf(ht, "stage_id", 0);
			if (stageId <= 0)
			{
				continue;
			}
			StageStatusClass.StageStatusStr str = StageStatus(stageId);
			str.Open = true;
			str.OpenRank = Mathf.Max(1, IntOf(ht, "rank", str.OpenRank));
			str.Clear = IntOf(ht, "clear", str.Clear);
			str.RatioCoin = IntOf(ht, "ratio_coin", str.RatioCoin);
			str.RatioEnt = IntOf(ht, "ratio_ent", str.RatioEnt);
			str.HighScore = IntOf(ht, "hs", str.HighScore);
			if (ht.ContainsKey("end_time"))
			{
				str.EndTime = StringOf(ht, "end_time");
			}
			ArrayList missions = ht["missions"] as ArrayList;
			if (missions != null)
			{
				for (int i = 0; i < missions.Count && i < str.Mission.Count; i++)
				{
					str.Mission[i] = MissionFlags(missions[i]);
				}
			}
			str.ClearPercent = GetClearStageMissionPercent(stageId);
		}
	}

	/// <summary>
	/// The event stages on the world map: each has a record, open, with the event's end time.
	/// </summary>
	public void SetEventStageStatusStr(ArrayList eventStageData)
	{
		if (eventStageData == null)
		{
			return;
		}
		foreach (object entry in eventStageData)
		{
			Hashtable ht = entry as Hashtable;
			int stageId = IntOf(ht, "stage_id", 0);
			if (stageId <= 0)
			{
				continue;
			}
			StageStatusClass.StageStatusStr str = StageStatus(stageId);
			str.Open = true;
			str.OpenRank = Mathf.Max(1, IntOf(ht, "rank", str.OpenRank));
			str.EndTime = StringOf(ht, "end_time");
		}
	}

	/// <summary>
	/// An event stage's records after its battle (the result's "stage_data").
	/// </summary>
	public void SetEventStageStatusStrforBattleResult(ArrayList stageData)
	{
		SetStageStatusStr(stageData);
	}

	/// <summary>
	/// After a won battle on the normal areas: takes the result's stages and tells the world map
	/// what opened (OpenStageID, OpenStageType, NextArea): a new area (its first stage), a new
	/// stage, or a new level of a stage.
	/// </summary>
	public void CheckStageOpen()
	{
		GoeDynamicStatusManager dsm = GoeDynamicStatusManager.Instance;
		ArrayList stageData = dsm.BattleData.BattleResultHash != null ? dsm.BattleData.BattleResultHash["stage_data"] as ArrayList : null;
		if (stageData == null)
		{
			return;
		}
		Dictionary<int, int> ranksBefore = new Dictionary<int, int>();
		foreach (object entry in stageData)
		{
			int stageId = IntOf(entry as Hashtable, "stage_id", 0);
			StageStatusClass.StageStatusStr before = GoeUserStatusManager.Instance.GetStageClearData(stageId);
			ranksBefore[stageId] = (before != null && before.Open) ? before.OpenRank : 0;
		}
		SetStageStatusStr(stageData);
		foreach (KeyValuePair<int, int> pair in ranksBefore)
		{
			StageStatusClass.StageStatusStr after = GoeUserStatusManager.Instance.GetStageClearData(pair.Key);
			if (after == null || pair.Key >= GoeUserStatusManager.Instance.StartEventStageID)
			{
				continue;
			}
			if (pair.Value == 0)
			{
				dsm.OpenStageID = pair.Key;
				dsm.OpenStageType = pair.Key % 100 == 1 ? GoeDynamicStatusManager.OPEN_STAGE_TYPE.AREA : GoeDynamicStatusManager.OPEN_STAGE_TYPE.STAGE;
				dsm.NextArea = pair.Key / 100;
				return;
			}
			if (after.OpenRank > pair.Value && dsm.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.NONE)
			{
				dsm.OpenStageID = pair.Key;
				dsm.OpenStageType = GoeDynamicStatusManager.OPEN_STAGE_TYPE.LEVEL;
			}
		}
	}

	/// <summary>
	/// Whether every stage of an area (each row of the grid) has three stars on its first
	/// missionCount levels.
	/// </summary>
	public bool Check3StarClear(int[][] threeStars, int missionCount)
	{
		foreach (int[] stage in threeStars)
		{
			for (int i = 0; i < missionCount; i++)
			{
				if (i >= stage.Length || stage[i] != 1)
				{
					return false;
				}
			}
		}
		return threeStars.Length > 0;
	}

	/// <summary>
	/// The share, in percent, of a stage's mission stars the player has won.
	/// </summary>
	public int GetClearStageMissionPercent(int stageId)
	{
		StageStatusClass.StageStatusStr str = GoeUserStatusManager.Instance.GetStageClearData(stageId);
		if (str == null || str.Mission == null)
		{
			return 0;
		}
		int all = 0;
		int won = 0;
		foreach (object level in str.Mission)
		{
			ArrayList flags = level as ArrayList;
			if (flags == null)
			{
				continue;
			}
			foreach (object flag in flags)
			{
				all++;
				if (Convert.ToInt32(flag) != 0)
				{
					won++;
				}
			}
		}
		return all > 0 ? won * 100 / all : 0;
	}

	/// <summary>
	/// The island of a group of event stages: group n's is GROUP_BASE_1 + n, a challenge group's
	/// CHALLENGE_BASE + n.
	/// </summary>
	public int CreateGroupIsLandID(int group, bool isChallenge)
	{
		return (isChallenge ? (int)GoeDynamicStatusManager.CHALLENGE_GROUP_BASE_STAGE_ID.CHALLENGE_BASE : (int)GoeDynamicStatusManager.GROUP_BASE_STAGE_ID.GROUP_BASE_1) + group;
	}

	/// <summary>
	/// The island of a stage's "group_type" (the group times GROUP, or times CHALLENGE for a
	/// challenge group).
	/// </summary>
	public int GetGroupBaseStageID(int groupType)
	{
		bool isChallenge = groupType >= (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE;
		int group = groupType / (int)(isChallenge ? GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE : GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.GROUP);
		return CreateGroupIsLandID(group, isChallenge);
	}

	/// <summary>
	/// Whether an event stage belongs to a challenge group.
	/// </summary>
	public bool CheckItsChallengeStage(int stageId)
	{
		return IntOf(GetEventStageData(stageId), "group_type", 0) >= (int)GoeDynamicStatusManager.SPECIAL_EVENT_GROUP_TYPE.CHALLENGE;
	}

	/// <summary>
	/// Event types whose stages have levels to open, the casino aside.
	/// </summary>
	public bool CheckThereIsARankStageCasinoExcl(int eventType)
	{
		return eventType >= (int)NorvaLix.EventStageType.Normal && eventType != (int)NorvaLix.EventStageType.Casino;
	}

	/// <summary>
	/// Whether the sixth level of some stage is open to the player, from which the attributes
	/// show.
	/// </summary>
	public bool CheckOpenRank6()
	{
		Hashtable all = GoeUserStatusManager.Instance.GetAllStageClearData();
		if (all == null)
		{
			return false;
		}
		foreach (object value in all.Values)
		{
			StageStatusClass.StageStatusStr str = value as StageStatusClass.StageStatusStr;
			if (str != null && str.Open && str.OpenRank >= 6)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The stages whose level (6 or 11) the player has opened, with its flag and text in
	/// stagedatas, and that he has not been told of yet, into notices (areas by number first).
	/// </summary>
	private void CheckOpenLevel(List<int> notices, int level, string flagKey, string textKey, bool technical)
	{
		GoeTableData stages = Table("stagedatas");
		GoeDynamicStatusManager dsm = GoeDynamicStatusManager.Instance;
		notices.Clear();
		for (int area = 1; area <= dsm.MaxAreaNum; area++)
		{
			int first = area * 100 + 1;
			StageStatusClass.StageStatusStr str = GoeUserStatusManager.Instance.GetStageClearData(first);
			bool open = technical ? dsm.OpenUltimateBattle.Contains(area) : (str != null && str.OpenRank >= level);
			if (open && stages.GetIntFromId(first, flagKey) != 0 && stages.GetIntFromId(first, textKey) != 0 && !NoticeShown(area, technical))
			{
				notices.Add(area);
			}
		}
		foreach (object entry in dsm.StageEventData)
		{
			Hashtable ht = (Hashtable)entry;
			int stageId = IntOf(ht, "stage_id", 0);
			int type = IntOf(ht, "event_type", 0);
			if (stageId < GoeUserStatusManager.Instance.StartEventStageID || !CheckThereIsARankStageCasinoExcl(type)
				|| stages.GetIntFromId(stageId, flagKey) == 0 || stages.GetIntFromId(stageId, textKey) == 0)
			{
				continue;
			}
			StageStatusClass.StageStatusStr str = GoeUserStatusManager.Instance.GetStageClearData(stageId);
			if (str == null || str.OpenRank < level)
			{
				continue;
			}
			if (technical && !dsm.OpenUltimateBattle.Contains(stageId))
			{
				dsm.OpenUltimateBattle.Add(stageId);
			}
			if (!NoticeShown(stageId, technical))
			{
				notices.Add(stageId);
			}
		}
		notices.Sort();
	}

	private static bool NoticeShown(int id, bool technical)
	{
		return technical ? GoeUserStatusManager.Instance.GetTechnicalBattleOoenNotice(id) : GoeUserStatusManager.Instance.GetUltimateBattleOoenNotice(id);
	}

	/// <summary>
	/// The rank of a score on a stage of the true battle: at least the stage's "score_rank_s"
	/// is S, then A, B and C; below C (or a stage without ranks) none.
	/// </summary>
	public NorvaLix.UltimateScoreRank GetUltimateScoreRank(int stageId, int score)
	{
		string[] keys = { "score_rank_s", "score_rank_a", "score_rank_b", "score_rank_c" };
		NorvaLix.UltimateScoreRank[] ranks = { NorvaLix.UltimateScoreRank.RankS, NorvaLix.UltimateScoreRank.RankA, NorvaLix.UltimateScoreRank.RankB, NorvaLix.UltimateScoreRank.RankC };
		for (int i = 0; i < keys.Length; i++)
		{
			int border = GoeDataTableManager.Instance.GetIntFromLabel("stagedatas", stageId, keys[i]);
			if (border > 0 && score >= border)
			{
				return ranks[i];
			}
		}
		return NorvaLix.UltimateScoreRank.RankNone;
	}

	/// <summary>
	/// The coin rate of the normal stages (the start of play's "ratio_coin", in percent).
	/// </summary>
	public void SetNormalStageCoinRatio(string ratio)
	{
		int value;
		if (!int.TryParse(ratio, out value))
		{
			return;
		}
		Hashtable all = GoeUserStatusManager.Instance.GetAllStageClearData();
		if (all == null)
		{
			return;
		}
		foreach (object entry in all.Values)
		{
			StageStatusClass.StageStatusStr str = entry as StageStatusClass.StageStatusStr;
			if (str != null && str.StageID < GoeUserStatusManager.Instance.StartEventStageID)
			{
				str.RatioCoin = value;
			}
		}
	}

	/// <summary>
	/// The event stages' notices from the server: the list's hash ("esph") and each notice's
	/// title, text, time and stage ("event_stage_push").
	/// </summary>
	public void SetEventStageLocalNotificationData(Hashtable ht)
	{
		GoeDynamicStatusManager dsm = GoeDynamicStatusManager.Instance;
		if (ht.ContainsKey("esph"))
		{
			dsm.NowEventStageLocalNotificationHash = StringOf(ht, "esph");
		}
		ArrayList pushes = ht["event_stage_push"] as ArrayList;
		if (pushes == null)
		{
			return;
		}
		dsm.EventStageNotificationList.Clear();
		foreach (object entry in pushes)
		{
			Hashtable push = entry as Hashtable;
			if (push == null)
			{
				continue;
			}
			GoeFreeWordNotificationClass notice = new GoeFreeWordNotificationClass();
			notice.title = StringOf(push, "title");
			notice.text = StringOf(push, "text");
			notice.time = StringOf(push, "time");
			notice.param = IntOf(push, "stage_id", 0);
			dsm.EventStageNotificationList.Add(notice);
		}
	}
	#endregion

	#region カジノ
	/// <summary>
	/// The scene of a casino game's stage, or an empty string for none.
	/// </summary>
	private static string CasinoScene(int stageId)
	{
		switch ((NorvaLix.CasinoGameType)stageId)
		{
		case NorvaLix.CasinoGameType.Slot:
			return "CasinoSlot";
		case NorvaLix.CasinoGameType.Poker:
			return "CasinoPoker";
		case NorvaLix.CasinoGameType.Exchange:
			return "CasinoPrize";
		}
		return string.Empty;
	}

	/// <summary>
	/// 入場制限: whether the player may enter a casino game's stage. result is 1 when he may; the
	/// scene to go to comes back in jumpScene and the reasons he may not (the lines of the
	/// entry dialog) are returned: a stage that is no casino game, or a casino event whose time
	/// is up (its "time_limit" minutes, or its "end_time" by the server's clock).
	/// </summary>
	public ArrayList CasinoAdmissionLimitCheck(int stageId, out int result, out string jumpScene)
	{
		ArrayList reasons = new ArrayList();
		jumpScene = CasinoScene(stageId);
		result = 0;
		if (string.IsNullOrEmpty(jumpScene))
		{
			reasons.Add(GetCasinoStageName(stageId));
			return reasons;
		}
		Hashtable eventData = GetEventStageData(stageId);
		if (eventData != null)
		{
			int minutes;
			bool ended = (eventData.ContainsKey("time_limit") && IntOf(eventData, "time_limit", 0) <= 0)
				|| (CheckDifferenceEndTimeAndNowTime(StringOf(eventData, "end_time"), int.MaxValue, out minutes) && minutes <= 0);
			if (ended)
			{
				reasons.Add(GetCasinoStageName(stageId) + Text(CasinoClosedTextID));
				return reasons;
			}
		}
		result = 1;
		return reasons;
	}

	/// <summary>
	/// Whether a campaign runs on a casino stage: its event data names the campaign's text
	/// ("campain_text_id").
	/// </summary>
	public bool CheckInSessionCasinoCampain(out int textId, int stageId)
	{
		textId = IntOf(GetEventStageData(stageId), "campain_text_id", 0);
		return textId > 0;
	}

	/// <summary>
	/// The name of a casino stage: a game's (slot, poker, prize), the way back to the map, or the
	/// stage's own.
	/// </summary>
	public string GetCasinoStageName(int stageId)
	{
		switch ((NorvaLix.CasinoGameType)stageId)
		{
		case NorvaLix.CasinoGameType.Slot:
		case NorvaLix.CasinoGameType.Poker:
			return GoeDynamicStatusManager.Instance.casinoInfo.GetCasinoGameName((NorvaLix.CasinoGameType)stageId);
		case NorvaLix.CasinoGameType.Exchange:
			return Text(CasinoPrizeNameTextID);
		case NorvaLix.CasinoGameType.WorldMap:
			return Text(CasinoWorldMapNameTextID);
		}
		return Text(GoeDataTableManager.Instance.GetIntFromLabel("stagedatas", stageId, "stage_name_id"));
	}

	/// <summary>
	/// The icon of a casino stage.
	/// </summary>
	public void SetCasinoIconSPrite(int stageId, UISprite icon)
	{
		if (icon != null)
		{
			icon.spriteName = "ic_casino_" + stageId;
		}
	}
	#endregion

	#region サーバーデータ
	/// <summary>
	/// The player's character from the server ("chara_data", "chara_info"): the values
	/// GoeCharacterInfo.SetData reads; the weapon also sets the job, "chara_sup" the
	/// supporter, and "chara_party_1" to "_4" the party (the selected deck's members).
	/// Attack, defence and HP are worked out again.
	/// </summary>
	public void SetCharacterData(Hashtable ht)
	{
		if (ht == null)
		{
			return;
		}
		GoeUserStatusManager user = GoeUserStatusManager.Instance;
		user.GetPlayerCharacterInfo().SetData(ht);
		int[] party = user.GetPlayerCharacterInfo().partyNpcIds;
		for (int i = 0; i < party.Length; i++)
		{
			party[i] = IntOf(ht, "chara_party_" + (i + 1), party[i]);
		}
		if (ht.ContainsKey("chara_weapon"))
		{
			user.SetWeaponItemId(IntOf(ht, "chara_weapon", 0));
		}
		if (ht.ContainsKey("chara_sup"))
		{
			user.SetSupporterItemId(IntOf(ht, "chara_sup", 0));
		}
		user.SavePlayerCharacterStatus();
	}

	/// <summary>
	/// Stores an item the player got ("item_id", "item_level", "item_num", "item_exp",
	/// "master_flg", "item_gage"; a value that is missing keeps the stored one). True when the
	/// player had none of it before.
	/// </summary>
	private bool SaveItem(Hashtable ht)
	{
		int itemId = IntOf(ht, "item_id", 0);
		if (itemId <= 0)
		{
			return false;
		}
		bool isNew = GoeUserStatusManager.Instance.GetItemInfo(itemId) == null;
		GoeUserStatusManager.Instance.SaveItemData(itemId, IntOf(ht, "item_level", -1), IntOf(ht, "item_num", -1),
			IntOf(ht, "item_exp", -1), IntOf(ht, "master_flg", -1), IntOf(ht, "item_gage", -1));
		return isNew;
	}

	/// <summary>
	/// The player's items from the server.
	/// </summary>
	public void SetItemData(ArrayList items)
	{
		if (items == null)
		{
			return;
		}
		foreach (object entry in items)
		{
			SaveItem(entry as Hashtable);
		}
	}

	/// <summary>
	/// An item the player got (a gift, a reward, an exchange).
	/// </summary>
	public void SetGetItemInfo(Hashtable ht)
	{
		SaveItem(ht);
	}

	/// <summary>
	/// An item of the news list the player got; true when it is new to him.
	/// </summary>
	public bool SetGetItemInfoForGetNewsList(Hashtable ht)
	{
		return SaveItem(ht);
	}

	/// <summary>
	/// The weapons the player gave his NPCs ("npc_id", "npc_weapon").
	/// </summary>
	public void SetNPCWeaponInfo(ArrayList npcData)
	{
		if (npcData == null)
		{
			return;
		}
		foreach (object entry in npcData)
		{
			Hashtable ht = entry as Hashtable;
			if (ht != null && ht.ContainsKey("npc_id") && ht.ContainsKey("npc_weapon"))
			{
				GoeUserStatusManager.Instance.SetNPCWeaponInfo(IntOf(ht, "npc_id", 0), IntOf(ht, "npc_weapon", 0));
			}
		}
	}

	/// <summary>
	/// A friend from the server: code, name, title and last login, his SNS names, and from his
	/// "chara_data" his level, job (else the one of his weapon), attack, HP, princess and
	/// supporter.
	/// </summary>
	public GoeFriendStatusClass.FriendStatusStr SetFriendStatusStr(Hashtable ht)
	{
		GoeFriendStatusClass.FriendStatusStr str = new GoeFriendStatusClass.FriendStatusStr();
		if (ht == null)
		{
			return str;
		}
		str.FriendCode = StringOf(ht, "friend_cd");
		str.UserName = StringOf(ht, "user_name");
		str.TitleNameID = IntOf(ht, "title_name_id", 0);
		str.LastTime = StringOf(ht, "last_time");
		str.TwitterName = StringOf(ht, "twitter_screen_name");
		str.TwitterConnect = string.IsNullOrEmpty(str.TwitterName) ? 0 : 1;
		str.FaceBookName = StringOf(ht, "facebook_name");
		str.FaceBookConnect = string.IsNullOrEmpty(str.FaceBookName) ? 0 : 1;
		Hashtable chara = ht.ContainsKey("chara_data") ? ht["chara_data"] as Hashtable : ht;
		str.Level = IntOf(chara, "chara_level", 0);
		str.JobID = IntOf(chara, "chara_job", 0);
		if (str.JobID == 0)
		{
			str.JobID = GoeUserStatusManager.Instance.GetJobFromWeaponID(IntOf(chara, "chara_weapon", 0));
		}
		str.Atk = IntOf(chara, "chara_atk", 0);
		str.HP = IntOf(chara, "chara_hp", 0);
		str.PrincessID = IntOf(chara, "chara_princess", 0);
		str.PrincessLV = IntOf(chara, "chara_princess_lv", 0);
		str.SupporterID = IntOf(chara, "chara_sup", 0);
		str.SupporterLV = IntOf(chara, "chara_sup_lv", 1);
		return str;
	}

	/// <summary>
	/// The player's decks from the server: each entry is one deck as GoeDeckInfo.SetData reads
	/// it, kept at its "deck_id" - 1.
	/// </summary>
	public void SaveUserDeckInfo(ArrayList decks)
	{
		if (decks == null)
		{
			return;
		}
		List<GoeDeckInfo> list = new List<GoeDeckInfo>();
		foreach (object entry in decks)
		{
			GoeDeckInfo deck = new GoeDeckInfo();
			deck.Init();
			deck.SetData(entry as Hashtable);
			int index = deck.DeckID > 0 ? deck.DeckID - 1 : list.Count;
			while (list.Count <= index)
			{
				list.Add(null);
			}
			list[index] = deck;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] == null)
			{
				list[i] = new GoeDeckInfo();
				list[i].Init();
				list[i].DeckID = i + 1;
			}
		}
		GoeUserStatusManager.Instance.SetDeckInfo(list.ToArray());
	}

	/// <summary>
	/// The decks as the server takes them ("npc_formation"): a JSON list of the decks with the
	/// keys SaveUserDeckInfo reads back.
	/// </summary>
	public string CreatePostFormString(GoeDeckInfo[] decks)
	{
		List<string> list = new List<string>();
		if (decks != null)
		{
			for (int i = 0; i < decks.Length; i++)
			{
				GoeDeckInfo deck = decks[i];
				if (deck == null)
				{
					continue;
				}
				Hashtable ht = new Hashtable();
				ht["deck_id"] = deck.DeckID > 0 ? deck.DeckID : i + 1;
				for (int n = 0; n < deck.NpcIDs.Length && n < 4; n++)
				{
					ht["npc_" + (n + 1)] = deck.NpcIDs[n];
				}
				ht["weapon"] = deck.WeaponID;
				ht["acces"] = deck.AccesID;
				ht["dress"] = deck.DressID;
				ht["chara_p_acc1"] = deck.PrincessAccesID != null && deck.PrincessAccesID.Length > 0 ? deck.PrincessAccesID[0] : 0;
				ht["chara_p_acc2"] = deck.PrincessAccesID != null && deck.PrincessAccesID.Length > 1 ? deck.PrincessAccesID[1] : 0;
				ht["suppo"] = deck.SupporterID;
				list.Add(GoeJsonDecoder.jsonEncode(ht));
			}
		}
		return "[" + string.Join(",", list.ToArray()) + "]";
	}

	/// <summary>
	/// The banners tapped, for the server's count: "id:times" of each banner, by id.
	/// </summary>
	public string CreateBannerKPIString(ArrayList tapped)
	{
		SortedDictionary<int, int> counts = new SortedDictionary<int, int>();
		if (tapped != null)
		{
			foreach (object id in tapped)
			{
				int key = Convert.ToInt32(id);
				int count;
				counts.TryGetValue(key, out count);
				counts[key] = count + 1;
			}
		}
		List<string> parts = new List<string>();
		foreach (KeyValuePair<int, int> pair in counts)
		{
			parts.Add(pair.Key + ":" + pair.Value);
		}
		return string.Join(",", parts.ToArray());
	}

	/// <summary>
	/// A list of numbers as an array, as PlayerPrefs keeps it.
	/// </summary>
	public int[] SetDataListForInt(ArrayList list)
	{
		int[] array = new int[list != null ? list.Count : 0];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = Convert.ToInt32(list[i]);
		}
		return array;
	}

	/// <summary>
	/// A list of texts as an array, as PlayerPrefs keeps it.
	/// </summary>
	public string[] SetDataListForString(ArrayList list)
	{
		string[] array = new string[list != null ? list.Count : 0];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = list[i] != null ? list[i].ToString() : string.Empty;
		}
		return array;
	}
	#endregion

	#region 実績
	/// <summary>
	/// Whether an achievement is for the player's kind of user (mst_achievements "chara_type":
	/// 0 for everyone).
	/// </summary>
	public bool CheckAchievementCharaType(GoeTableData table, int achievementId, int userType)
	{
		return CheckAchievementCharaTypeFromIndex(table, table.GetKeyIndex(achievementId), userType);
	}

	public bool CheckAchievementCharaTypeFromIndex(GoeTableData table, int index, int userType)
	{
		int charaType = table.ContainsKey("chara_type") ? table.GetIntFromIndex(index, "chara_type") : 0;
		return charaType == 0 || charaType == userType;
	}

	/// <summary>
	/// The achievement of the newest enjoy slot.
	/// </summary>
	public int GetEnjoySlotAchienvementID()
	{
		return GoeDataTableManager.Instance.GetIntFromTextStartupData(EnjoySlotAchievementTextID);
	}

	/// <summary>
	/// Whether an item shows in the collections yet: its "open_date" (a server time) has come, or
	/// it has none.
	/// </summary>
	public bool getCalendarCollectOpenItem(int itemId)
	{
		DateTime open;
		string date = GoeDataTableManager.Instance.GetStringFromLabel("itemdatas", itemId, "open_date");
		return !TryParseServerTime(date, out open) || open <= GetOffsetNowClientTime();
	}

	/// <summary>
	/// Which equipment of a deck (the current one without an index) has been mastered, so that it
	/// should give its place to another: the weapon, the accessory, the dress and the princess's
	/// accessories. With an index, items made by mixing are left out.
	/// </summary>
	public void CheckCurrnetEquipItemMaster(out bool weapon, out bool accse, out bool dress, out bool princessAccse, int deckIndex = -1)
	{
		weapon = accse = dress = princessAccse = false;
		GoeDeckInfo deck = GoeUserStatusManager.Instance.GetDeckInfo(deckIndex >= 0 ? deckIndex : GoeDynamicStatusManager.Instance.SelectDeck - 1);
		if (deck == null)
		{
			return;
		}
		bool withMixed = deckIndex < 0;
		weapon = IsMastered(deck.WeaponID, withMixed);
		accse = IsMastered(deck.AccesID, withMixed);
		dress = IsMastered(deck.DressID, withMixed);
		if (deck.PrincessAccesID != null)
		{
			foreach (int id in deck.PrincessAccesID)
			{
				princessAccse |= IsMastered(id, withMixed);
			}
		}
	}

	private bool IsMastered(int itemId, bool withMixed)
	{
		GoeInventoryInfo info = itemId > 0 ? GoeUserStatusManager.Instance.GetItemInfo(itemId) : null;
		if (info == null || info.itemMaster != (int)NorvaLixGlobalParameter.ITEM_MASTER_FLAG.MAX)
		{
			return false;
		}
		return withMixed || !GoeDataTableManager.Instance.ContainsId("mixed_itemdatas", itemId);
	}
	#endregion

	#region テキスト・表示
	/// <summary>
	/// The name of a title (the achievement's "mGetNameTxtID").
	/// </summary>
	public string GetTitleName(int titleId)
	{
		int textId = GoeDataTableManager.Instance.GetIntFromLabel("mst_achievements", titleId, "mGetNameTxtID");
		return textId > 0 ? Text(textId) : string.Empty;
	}

	/// <summary>
	/// The name of an item's category: a weapon's is that of its job (an NPC's, of the NPC
	/// itself), others that of their category; a transmigrated NPC weapon's that of its job.
	/// </summary>
	public string GetCategoryText(int job, int category, int itemId)
	{
		int id = category;
		if (category == (int)NorvaLix.ItemCategory.CHARA)
		{
			id = itemId;
		}
		else if (CheckWeaponCategory(category) && job > 0)
		{
			id = job;
		}
		if (id >= (int)NorvaLix.ItemCategory.KAKUSEI_NPC_WEAPON_MIN && id <= (int)NorvaLix.ItemCategory.KAKUSEI_NPC_WEAPON_MAX)
		{
			id -= (int)NorvaLix.ItemCategory.KAKUSEI_NPC_WEAPON_MIN - (int)NorvaLix.ItemCategory.KAKUSEI_PLAYER_WEAPON_MIN;
		}
		return Text(CategoryTextID + id);
	}

	/// <summary>
	/// The name of what a supporter search item does (mst_search_items "type").
	/// </summary>
	public string GetParamaterTypeText(GoeTableData table, int itemId)
	{
		return Text(SearchParamTypeTextID + table.GetIntFromId(itemId, "type"));
	}

	/// <summary>
	/// What a supporter search item does, with its value ("val"; a time, type 1, in minutes).
	/// </summary>
	public string CreateParamaterText(GoeTableData table, int itemId)
	{
		int type = table.GetIntFromId(itemId, "type");
		int value = table.GetIntFromId(itemId, "val");
		if (type == 1)
		{
			value /= 60;
		}
		return Text(SearchParamTextID + type).Replace("%d", value.ToString());
	}

	/// <summary>
	/// A number with a comma every three digits (1234567 gives "1,234,567").
	/// </summary>
	public string PutACommaInNumbers(long value)
	{
		return value.ToString("#,0");
	}

	/// <summary>
	/// Whether a text holds one of the words names may not use (the text table's list), in
	/// either case.
	/// </summary>
	public bool NGWordCheck(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		string lower = text.ToLowerInvariant();
		foreach (string word in Text(NGWordTextID).Split(','))
		{
			string ng = word.Trim().ToLowerInvariant();
			if (ng.Length > 0 && lower.Contains(ng))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The places of the digits of a shown friend code: the shown digit i is the code's digit
	/// FriendCodeOrder[i]. The first stays first, so no shown code starts with 0.
	/// </summary>
	private static readonly int[] FriendCodeOrder = { 0, 5, 2, 7, 4, 1, 8, 3, 6 };

	/// <summary>
	/// A nine-digit friend code as the player sees it (its digits shuffled); other texts as they are.
	/// </summary>
	public string ShuffleFriendCode(string code)
	{
		if (code == null || code.Length != FriendCodeOrder.Length)
		{
			return code;
		}
		char[] shown = new char[code.Length];
		for (int i = 0; i < shown.Length; i++)
		{
			shown[i] = code[FriendCodeOrder[i]];
		}
		return new string(shown);
	}

	/// <summary>
	/// The friend code of a code as the player sees it (ShuffleFriendCode undone).
	/// </summary>
	public string DecodeFriendCode(string shownCode)
	{
		if (shownCode == null || shownCode.Length != FriendCodeOrder.Length)
		{
			return shownCode;
		}
		char[] code = new char[shownCode.Length];
		for (int i = 0; i < code.Length; i++)
		{
			code[FriendCodeOrder[i]] = shownCode[i];
		}
		return new string(code);
	}

	/// <summary>
	/// The band of a ranking that a place in the top percent falls in (limit_rank_percnet_datas:
	/// the row with the smallest "percent" at or above it), or -1.
	/// </summary>
	public int GetRankingIDIndex(int percent)
	{
		GoeTableData table = Table("limit_rank_percnet_datas");
		int id = -1;
		int best = int.MaxValue;
		for (int i = 0; table != null && i < table.GetDataCount(); i++)
		{
			int border = table.GetIntFromIndex(i, "percent");
			if (percent <= border && border < best)
			{
				best = border;
				id = table.GetIntFromIndex(i, "id");
			}
		}
		return id;
	}

	/// <summary>
	/// The sprites of a ranking band: type 0 its icon ("icon"), 1 its plus/minus badge ("icon_pm").
	/// </summary>
	public string GetRankingIDTxt(int id, int type)
	{
		return GoeDataTableManager.Instance.GetStringFromLabel("limit_rank_percnet_datas", id, type == 0 ? "icon" : "icon_pm");
	}

	/// <summary>
	/// Turns an object to the given angles (degrees).
	/// </summary>
	public void RotateObject(Transform target, float x, float y, float z)
	{
		if (target != null)
		{
			target.localEulerAngles = new Vector3(x, y, z);
		}
	}

	public void RotateObject(GameObject target, Vector3 angles)
	{
		if (target != null)
		{
			RotateObject(target.transform, angles.x, angles.y, angles.z);
		}
	}

	/// <summary>
	/// Prints a label at the font size given, smaller where the text is wider than maxWidth, but
	/// not below minSize.
	/// </summary>
	public void AdjustmentTextFontSize(UILabel label, float size, float maxWidth, float minSize)
	{
		if (label == null)
		{
			return;
		}
		float width = label.relativeSize.x * size;
		if (width > maxWidth && width > 0f)
		{
			size = Mathf.Max(minSize, size * maxWidth / width);
		}
		label.transform.localScale = new Vector3(size, size, 1f);
	}

	/// <summary>
	/// Sets a label (at most maxLength characters when that is given) and stretches the sprite
	/// under it to the text's width plus margin.
	/// </summary>
	public void UpdateLabelAndSpriteBase(string text, UILabel label, Transform baseSprite, int margin = 40, int maxLength = 0)
	{
		if (label == null)
		{
			return;
		}
		if (text != null && maxLength > 0 && text.Length > maxLength)
		{
			text = text.Substring(0, maxLength);
		}
		label.text = text;
		if (baseSprite != null)
		{
			Vector3 scale = baseSprite.localScale;
			scale.x = label.relativeSize.x * label.transform.localScale.x + margin;
			baseSprite.localScale = scale;
		}
	}

	/// <summary>
	/// The star sprites of an item's rank: normal stars, gold ones from rank index 5 and rainbow
	/// ones from the princess skill's rank.
	/// </summary>
	private static void SetRankStars(int rank, UISprite[] stars, string size)
	{
		if (stars == null)
		{
			return;
		}
		string kind = rank >= PrincessSkillRank ? "rainbow" : rank >= 5 ? "gold" : "normal";
		foreach (UISprite star in stars)
		{
			if (star != null)
			{
				star.spriteName = "ic_star_" + kind + "_" + size;
			}
		}
	}

	public void UpdateRankStarSpriteIconBig(int rank, UISprite[] stars)
	{
		SetRankStars(rank, stars, "l");
	}

	public void UpdateRankStarSpriteIconSmall(int rank, UISprite[] stars)
	{
		SetRankStars(rank, stars, "s");
	}

	public void UpdateRankStarSpriteIconEquipDialog(int rank, UISprite[] stars)
	{
		SetRankStars(rank, stars, "m");
	}

	/// <summary>
	/// The upgrade cost-off campaign's rate for an item: that of supporters, of members (NPCs) or
	/// of items, the game masters' added; it blinks while the masters' one runs.
	/// </summary>
	public void SetCostOffPopUp(int itemId, GoeCostOffPopUp popUp)
	{
		GoeDynamicStatusManager dsm = GoeDynamicStatusManager.Instance;
		int category = ItemInt(itemId, "category");
		if (SupporterCategoryCheck(category))
		{
			SetCostOffPopUpSupporter(itemId, popUp, dsm.PetUpGradeCostOff);
		}
		else if (category == (int)NorvaLix.ItemCategory.CHARA)
		{
			popUp.SetPercent(dsm.MemberUpGradeCostOffVal + dsm.MemberUpGradeCostOffValGM, dsm.MemberUpGradeCostOffGM);
		}
		else
		{
			popUp.SetPercent(dsm.ItemUpGradeCostOffVal + dsm.ItemUpGradeCostOffValGM, dsm.ItemUpGradeCostOffGM);
		}
	}

	/// <summary>
	/// The supporter upgrade cost-off campaign's rate.
	/// </summary>
	public void SetCostOffPopUpSupporter(int itemId, GoeCostOffPopUp popUp, bool flashing)
	{
		popUp.SetPercent(GoeDynamicStatusManager.Instance.PetUpGradeCostOffVal, flashing);
	}
	#endregion
}
