/*
 * Keeps the server's slot results and box contents for a Gambler Girls battle and counts what each
 * slot type has won. GetAllDropItemDatas pairs those counts with the server's item ids to list the
 * boxes won. Resume writes the whole state into a Hashtable, and Recovery reads it back from the
 * same keys. Initialize clears everything, while ResetData clears only the counts and the result
 * index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorvaLix;

/// <summary>
/// ギャンブラーガールズのスロット: the server decides the slot results (LotResults, used in turn
/// from LotResultIndex), which platinum box hits, what each box holds (platinum, red, wood, and
/// platinum in an EX wave) and what a golden time coin is worth. This keeps those and counts
/// what the battle has won of each slot type (twice over in an EX wave).
/// </summary>
public class GoeGamblerGirlsSlotData
{
	/// <summary>
	/// 宝箱一つ.
	/// </summary>
	public class DropItemData
	{
		public DropItemType Type;
		public int ItemId;

		public DropItemData(DropItemType type, int itemId)
		{
			Type = type;
			ItemId = itemId;
		}
	}

	public int[] LotResults;
	public int LotResultIndex;
	public int LotResultPlatinumBoxFlag;
	public int CrownValue;

	/// <summary>
	/// A type with no entry counts as 0 through GetDropItemCount.
	/// </summary>
	private Dictionary<GamblerSlotType, int> dropCounts = new Dictionary<GamblerSlotType, int>();
	/// <summary>
	/// The part of the platinum count won in EX waves, kept apart so those boxes take their
	/// contents from platinumExItems.
	/// </summary>
	private int exPlatinumCount;
	private int[] platinumItems;
	private int[] redItems;
	private int[] woodItems;
	private int[] platinumExItems;

	public void Initialize()
	{
		LotResults = null;
		LotResultPlatinumBoxFlag = 0;
		CrownValue = 0;
		// A null list makes take add nothing for that box kind.
		platinumItems = redItems = woodItems = platinumExItems = null;
		ResetData();
	}

	// 獲得数だけを最初に戻す.
	public void ResetData()
	{
		LotResultIndex = 0;
		exPlatinumCount = 0;
		dropCounts.Clear();
	}

	//------------------------------------------------------------------
	// サーバーの抽選結果.
	//------------------------------------------------------------------
	public void SetLotResults(ArrayList list)
	{
		if (list == null) {
			LotResults = null;
			return;
		}
		LotResults = new int[list.Count];
		for (int i = 0; i < list.Count; i++) {
			LotResults[i] = System.Convert.ToInt32(list[i]);
		}
	}

	public void SetCrownValue(string value)
	{
		// TryParse leaves 0 when the text can't be read, so a bad value means no coin worth.
		int.TryParse(value, out CrownValue);
	}

	public void SetLotResultPlatinumBoxFlag(string value)
	{
		int.TryParse(value, out LotResultPlatinumBoxFlag);
	}

	public void SetDropPlatinumBoxItemDatas(string value) { platinumItems = parseIds(value); }
	public void SetDropRedBoxItemDatas(string value) { redItems = parseIds(value); }
	public void SetDropWoodBoxItemDatas(string value) { woodItems = parseIds(value); }
	public void SetDropPlatinumBoxExItemDatas(string value) { platinumExItems = parseIds(value); }

	private static int[] parseIds(string value)
	{
		// Gives an empty array rather than null, and skips entries that don't parse: "3, x,5"
		// gives [3, 5].
		if (string.IsNullOrEmpty(value)) return new int[0];
		string[] s = value.Split(',');
		List<int> ids = new List<int>();
		foreach (string t in s) {
			int id;
			if (int.TryParse(t.Trim(), out id)) ids.Add(id);
		}
		return ids.ToArray();
	}

	//------------------------------------------------------------------
	// 獲得数.
	//------------------------------------------------------------------
	public int GetDropItemCount(GamblerSlotType type)
	{
		int n;
		return dropCounts.TryGetValue(type, out n) ? n : 0;
	}

	public void AddDropItemCount(GamblerSlotType type, int count, bool isExWave)
	{
		// An EX wave doubles the win in both counters: 3 platinum boxes add 6 to dropCounts and 6
		// to exPlatinumCount.
		int add = isExWave ? count * 2 : count;
		dropCounts[type] = GetDropItemCount(type) + add;
		if (isExWave && type == GamblerSlotType.G_PLATINUM_BOX) {
			exPlatinumCount += add;
		}
	}

	// 宝箱の数.
	public int GetDropItemTotalCount()
	{
		return GetDropItemCount(GamblerSlotType.G_PLATINUM_BOX) + GetDropItemCount(GamblerSlotType.G_RED_BOX) + GetDropItemCount(GamblerSlotType.G_WOOD_BOX);
	}

	// ゴールデンタイムで得た金額.
	public long GetTotalCrownValue()
	{
		// The cast to long comes before the multiply, so a large count times CrownValue can't
		// overflow int.
		return (long)GetDropItemCount(GamblerSlotType.G_GOLDEN_TIME) * CrownValue;
	}

	// 種類:数 をカンマ区切りで.
	public string GetDropItemCountsForServer()
	{
		List<string> parts = new List<string>();
		foreach (KeyValuePair<GamblerSlotType, int> kv in dropCounts) {
			// Written as "type:count" with the enum's number; Recovery parses this same form back.
			parts.Add((int)kv.Key + ":" + kv.Value);
		}
		return string.Join(",", parts.ToArray());
	}

	/// <summary>
	/// 獲得した宝箱と中身(サーバーの決めた順に).
	/// </summary>
	public List<DropItemData> GetAllDropItemDatas()
	{
		List<DropItemData> list = new List<DropItemData>();
		int platinum = GetDropItemCount(GamblerSlotType.G_PLATINUM_BOX);
		// With 5 platinum boxes of which 2 came in EX waves, the first 3 ids of platinumItems come
		// first, then the first 2 of platinumExItems.
		take(list, DropItemType.PlatinumBox, platinumItems, platinum - exPlatinumCount);
		take(list, DropItemType.PlatinumBox, platinumExItems, exPlatinumCount);
		take(list, DropItemType.SilverBox, redItems, GetDropItemCount(GamblerSlotType.G_RED_BOX));
		take(list, DropItemType.WoodBox, woodItems, GetDropItemCount(GamblerSlotType.G_WOOD_BOX));
		return list;
	}

	private static void take(List<DropItemData> list, DropItemType type, int[] items, int count)
	{
		if (items == null) return;
		// A count larger than the list stops at the list's length.
		for (int i = 0; i < count && i < items.Length; i++) {
			list.Add(new DropItemData(type, items[i]));
		}
	}

	//------------------------------------------------------------------
	// 中断と復帰.
	//------------------------------------------------------------------
	public void Resume(Hashtable ht)
	{
		// Despite its name, this saves state into ht; Recovery restores it from these keys.
		ht["ggLotResults"] = joinIds(LotResults);
		ht["ggLotResultIndex"] = LotResultIndex;
		ht["ggPlatinumFlag"] = LotResultPlatinumBoxFlag;
		ht["ggCrownValue"] = CrownValue.ToString();
		ht["ggCounts"] = GetDropItemCountsForServer();
		ht["ggExPlatinum"] = exPlatinumCount;
		ht["ggPlatinumItems"] = joinIds(platinumItems);
		ht["ggRedItems"] = joinIds(redItems);
		ht["ggWoodItems"] = joinIds(woodItems);
		ht["ggPlatinumExItems"] = joinIds(platinumExItems);
	}

	public void Recovery(Hashtable ht)
	{
		// Without this key the table holds no slot state, and the current state is left as it is.
		if (!ht.ContainsKey("ggLotResultIndex")) return;
		// A null result list is saved as an empty string, so it comes back as an empty array, not
		// null.
		LotResults = parseIds(ht["ggLotResults"] as string);
		LotResultIndex = System.Convert.ToInt32(ht["ggLotResultIndex"]);
		LotResultPlatinumBoxFlag = System.Convert.ToInt32(ht["ggPlatinumFlag"]);
		SetCrownValue(ht["ggCrownValue"] as string);
		exPlatinumCount = System.Convert.ToInt32(ht["ggExPlatinum"]);
		// The counts are rebuilt only from the saved string; an empty string leaves none.
		dropCounts.Clear();
		string counts = ht["ggCounts"] as string;
		if (!string.IsNullOrEmpty(counts)) {
			foreach (string part in counts.Split(',')) {
				string[] kv = part.Split(':');
				dropCounts[(GamblerSlotType)int.Parse(kv[0])] = int.Parse(kv[1]);
			}
		}
		platinumItems = parseIds(ht["ggPlatinumItems"] as string);
		redItems = parseIds(ht["ggRedItems"] as string);
		woodItems = parseIds(ht["ggWoodItems"] as string);
		platinumExItems = parseIds(ht["ggPlatinumExItems"] as string);
	}

	private static string joinIds(int[] ids)
	{
		// Null is saved as an empty string, which parseIds reads back as an empty array.
		if (ids == null) return string.Empty;
		string[] s = new string[ids.Length];
		for (int i = 0; i < ids.Length; i++) s[i] = ids[i].ToString();
		return string.Join(",", s);
	}

	// 復帰した宝箱の数を表示し直す.
	public void RecoveryGUI(NorvaLixStageGUI gui)
	{
		// Adds one box per counted win, so EX doubling shows as extra boxes; golden time wins add
		// none.
		if (gui == null) return;
		int n = GetDropItemCount(GamblerSlotType.G_PLATINUM_BOX);
		for (int i = 0; i < n; i++) gui.AddBox(DropItemType.PlatinumBox);
		n = GetDropItemCount(GamblerSlotType.G_RED_BOX);
		for (int i = 0; i < n; i++) gui.AddBox(DropItemType.SilverBox);
		n = GetDropItemCount(GamblerSlotType.G_WOOD_BOX);
		for (int i = 0; i < n; i++) gui.AddBox(DropItemType.WoodBox);
	}
}
