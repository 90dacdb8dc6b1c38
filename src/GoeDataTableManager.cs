using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the master tables ("Excel" tables). LoadAllTable fetches each table of Tables through the
/// patch manager: a table is the asset bundle of its name, holding a TextAsset of the same name
/// with the table as CSV (see GoeTableData). The text table "textdatas" answers GetText.
/// </summary>
public class GoeDataTableManager : MonoBehaviour
{
	/// <summary>
	/// The tables that LoadAllTable loads.
	/// </summary>
	public enum Tables
	{
		textdatas,
		itemdatas,
		itemmasters,
		item_master_bonus,
		stagedatas,
		stagelvs,
		stagedrops,
		stagetutorialdata,
		areadata,
		random_stage_datas,
		perfectclearbonus,
		enemys,
		enemypops,
		enemydrops,
		dropgroups,
		levelups,
		levelups_ratio,
		character_ratio,
		characteristic_list_datas,
		characteristic_details_datas,
		skilldatas,
		princess_skill_datas,
		supporter_data,
		mixed_itemdatas,
		missions,
		helpdata,
		helplistdata,
		losstipsdata,
		poisonadd,
		poisonvalue,
		limit_rank_percnet_datas,
		world_map_drop_item_list,
		worldmap_event_buff_datas,
		mst_achievements,
		mst_achievements_group,
		mst_advertisement_datas,
		mst_buff_time,
		mst_casino_enemy_model,
		mst_casino_slot_defeat,
		mst_casino_slot_odds,
		mst_casino_slot_reel,
		mst_casino_slot_reel_stop,
		mst_deck_effect_datas,
		mst_extra_coin_buff,
		mst_helper_sp,
		mst_item_unions,
		mst_limit_ranking_datas,
		mst_npc_equip_allow_item_categories,
		mst_package_item_datas,
		mst_princess_datas,
		mst_quests,
		mst_search_items,
		mst_special_item_bgms,
		mst_special_skill_datas,
		mst_special_stage_dress,
		mst_stage_guerrilla,
		mst_supporter_evolution,
		mst_supporter_master_bonus,
		mst_treasure_system_datas,
		mst_weapon_categories,
	}

	private const string TEXT_TABLE = "textdatas";

	public static bool BuildMode = false;
	private static GoeDataTableManager instance;
	public static GoeDataTableManager Instance
	{
		get {
			if (!BuildMode && !Application.isPlaying) {
				return null;
			}
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeDataTableManager)) as GoeDataTableManager;
			}
			return instance;
		}
	}

	private Dictionary<string, GoeTableData> name2table = new Dictionary<string, GoeTableData>();
	private int loadingCount = 0;
	private bool loadStarted = false;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Starts loading every table of Tables; WaitAllLoading waits for the end.
	/// </summary>
	public void LoadAllTable()
	{
		loadStarted = true;
		foreach (Tables table in System.Enum.GetValues(typeof(Tables))) {
			StartCoroutine(loadTable(table.ToString()));
		}
	}

	/// <summary>
	/// Waits until every table has loaded, starting the load if nobody has.
	/// </summary>
	public IEnumerator WaitAllLoading()
	{
		if (!loadStarted) {
			LoadAllTable();
		}
		while (loadingCount > 0) {
			yield return null;
		}
	}

	private IEnumerator loadTable(string tableName)
	{
		loadingCount++;
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, tableName, false));
		TextAsset textAsset = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, tableName) as TextAsset;
		if (textAsset != null) {
			LoadTextTable(tableName, null, textAsset);
		} else {
			Debug.LogError("GoeDataTableManager: table not loaded ->" + tableName);
		}
		BriterenPatchManager.Instance.ReleaseAssetBundleObject(gameObject, tableName);
		loadingCount--;
	}

	/// <summary>
	/// Sets (or replaces) a table from CSV text; keyName names its id column, null the first column.
	/// </summary>
	public void LoadTextTable(string tableName, string keyName, TextAsset textAsset)
	{
		if (textAsset == null) {
			return;
		}
		name2table[tableName] = new GoeTableData(tableName, keyName, textAsset.text);
	}

	public GoeTableData GetTableData(string tableName)
	{
		GoeTableData table;
		name2table.TryGetValue(tableName, out table);
		return table;
	}

	public GoeTableData GetTableData(Tables table)
	{
		return GetTableData(table.ToString());
	}

	public bool ContainsId(string tableName, int id)
	{
		GoeTableData table = GetTableData(tableName);
		return table != null && table.ContainsId(id);
	}

	public bool ContainsKey(string tableName, string key)
	{
		GoeTableData table = GetTableData(tableName);
		return table != null && table.ContainsKey(key);
	}

	public int ContainsIntData(string tableName, string key, int value)
	{
		GoeTableData table = GetTableData(tableName);
		return table != null ? table.ContainsIntData(key, value) : -1;
	}

	public int GetIntFromLabel(string tableName, int id, string key)
	{
		GoeTableData table = GetTableData(tableName);
		return table != null ? table.GetIntFromId(id, key) : 0;
	}

	public string GetStringFromLabel(string tableName, int id, string key)
	{
		GoeTableData table = GetTableData(tableName);
		return table != null ? table.GetStringFromId(id, key) : string.Empty;
	}

	/// <summary>
	/// The text of a text id; empty when the id has none.
	/// </summary>
	public string GetText(int id)
	{
		return GetStringFromLabel(TEXT_TABLE, id, "text");
	}

	/// <summary>
	/// The text of a help page's text id.
	/// </summary>
	public string GetHelpText(int id)
	{
		return GetText(id);
	}

	/// <summary>
	/// A startup constant kept as a number in the text table; 0 when it isn't one.
	/// </summary>
	public int GetIntFromTextStartupData(int id)
	{
		int value;
		int.TryParse(GetText(id), out value);
		return value;
	}

	public string GetItemNameFromID(int itemId)
	{
		return GetText(GetIntFromLabel("itemdatas", itemId, "text"));
	}

	/// <summary>
	/// The supporter_data id of a supporter item at a level: item id * 100 + level.
	/// </summary>
	public int GetSupporterDataID(int supporterId, int level = 1)
	{
		return supporterId * 100 + level;
	}

	/// <summary>
	/// A collaboration character is one whose allowed equipment category is the collaboration
	/// characters' own weapon category.
	/// </summary>
	public bool IsCollaborationCharacterByNpcEquipItemCategories(int jobId)
	{
		const string table = "mst_npc_equip_allow_item_categories";
		int category = (int)NorvaLix.ItemCategory.COLLABO_CHARA_ONLY_WEAPON;
		return GetIntFromLabel(table, jobId, "item_category_id") == category
			|| GetIntFromLabel(table, jobId, "item_category_id_2") == category;
	}

	/// <summary>
	/// Whether a job is flagged musu_member in the NPC equipment table.
	/// </summary>
	public bool IsMusuMemberJobIDCheck(int jobId)
	{
		return GetIntFromLabel("mst_npc_equip_allow_item_categories", jobId, "musu_member") == 1;
	}

	/// <summary>
	/// The deck effects of one character: the mst_deck_effect_datas rows of its job. Its plus value
	/// is the count owned less one; a friend's is 0.
	/// </summary>
	public List<BriterenDeckEffectData> GetDeckEffectData(int boundaryCount, int jobId, string characterName, bool isPlayer, bool isFriend)
	{
		List<BriterenDeckEffectData> list = new List<BriterenDeckEffectData>();
		GoeTableData table = GetTableData("mst_deck_effect_datas");
		if (table == null) {
			return list;
		}
		int jobPlus = 0;
		if (!isFriend) {
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(jobId);
			if (info != null) {
				jobPlus = info.itemNum - 1;
			}
		}
		for (int i = 0; i < table.GetDataCount(); i++) {
			if (table.GetIntFromIndex(i, "job_id") != jobId) {
				continue;
			}
			list.Add(new BriterenDeckEffectData(boundaryCount, jobId, characterName, jobPlus,
				table.GetIntFromIndex(i, "effect_type"), table.GetIntFromIndex(i, "effect_rate"),
				table.GetIntFromIndex(i, "job_plus_add_effect_rate"), table.GetIntFromIndex(i, "effect_text_id"),
				table.GetIntFromIndex(i, "title_text_id"), isPlayer, isFriend));
		}
		return list;
	}
}
