using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージごとのランク上限: some stages stop at a lower rank than the usual fifteen
/// ("stagedatas" column "max_rank", 0 for no limit). The rank list uses it to hide the ranks past
/// the limit and to lay out the rank plates that are left.
/// </summary>
public class GoeStageAdjuster
{
	private static GoeStageAdjuster instance = null;

	public static GoeStageAdjuster Instance {
		get {
			if (instance == null) instance = new GoeStageAdjuster();
			return instance;
		}
	}

	private Dictionary<int, int> stage2limit = new Dictionary<int, int>();
	private float[] baseY = null;

	// 表を読み直す.
	public void initialize()
	{
		stage2limit.Clear();
	}

	private int limitOf(int stageId)
	{
		int limit;
		if (!stage2limit.TryGetValue(stageId, out limit)) {
			GoeTableData table = GoeDataTableManager.Instance.GetTableData("stagedatas");
			limit = (table != null && table.ContainsKey("max_rank") && table.ContainsId(stageId)) ? table.GetIntFromId(stageId, "max_rank") : 0;
			stage2limit[stageId] = limit;
		}
		return limit;
	}

	// rankがこのステージの上限を超えているか.
	public bool isRankLimited(int stageId, int rank)
	{
		int limit = limitOf(stageId);
		return limit > 0 && rank > limit;
	}

	public int getLimitRank(int stageId)
	{
		return limitOf(stageId);
	}

	/// <summary>
	/// 表示中のランク板を、全部並んだ時の中央に寄せる.
	/// </summary>
	public void adjustPositionLevelBases(ref GoeLevelBase[] bases)
	{
		if (bases == null || bases.Length == 0) return;
		if (baseY == null || baseY.Length != bases.Length) {
			baseY = new float[bases.Length];
			for (int i = 0; i < bases.Length; i++) baseY[i] = bases[i] ? bases[i].transform.localPosition.y : 0f;
		}
		int count = 0;
		for (int i = 0; i < bases.Length; i++) {
			if (bases[i] && bases[i].gameObject.activeSelf) count++;
		}
		if (count == 0) return;
		float shift = ((baseY[0] + baseY[bases.Length - 1]) - (baseY[0] + baseY[count - 1])) * 0.5f;
		int n = 0;
		for (int i = 0; i < bases.Length; i++) {
			if (bases[i] == null || !bases[i].gameObject.activeSelf) continue;
			Vector3 p = bases[i].transform.localPosition;
			p.y = baseY[n] + shift;
			bases[i].transform.localPosition = p;
			n++;
		}
	}
}
