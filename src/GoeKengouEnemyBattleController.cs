/*
 * After each normal skill from the base class, this enemy fires a second, non-main skill, picked
 * at random from four per-index name arrays. The weights for each skill index come from five
 * arrays hidden in the inspector, which Start gathers into buffRateTable. Until Start runs, the
 * table rows are null and an empty name is chosen. Names from all four arrays are added to the
 * asset bundle list.
 */
using UnityEngine;
using System;
using System.Collections;


public class GoeKengouEnemyBattleController : GoeRankUpEnemyBattleController {
	private bool extraSkillRunning = false;

	#region Data
	[SerializeField]
	private string[] the3rdSwordSkillNames = new string[5];

	[SerializeField]
	private string[] the4thSwordSkillNames = new string[5];
	
	[SerializeField]
	private string[] the5thSwordSkillNames = new string[5];
	
	[SerializeField]
	private string[] the6thSwordSkillNames = new string[5];

	/// <summary>
	/// Row n holds the weights for skill index n. Entries 3, 1 and 2 are read as percentages; entry
	/// 0 is not read here.
	/// </summary>
	public float[][] buffRateTable = new float[5][];
	
	[HideInInspector]
	public float[] buffRateLv1 = new float[4];
	[HideInInspector]
	public float[] buffRateLv2 = new float[4];
	[HideInInspector]
	public float[] buffRateLv3 = new float[4];
	[HideInInspector]
	public float[] buffRateLv4 = new float[4];
	[HideInInspector]
	public float[] buffRateLv5 = new float[4];
	#endregion Data

	protected override void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);
		foreach (string friendlyname in the3rdSwordSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in the4thSwordSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in the5thSwordSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
		foreach (string friendlyname in the6thSwordSkillNames) {
			if (string.IsNullOrEmpty(friendlyname)) {
				continue;
			}
			abnames.Add(friendlyname);
		}
	}

	protected override void Start() {
		base.Start();
		
		// 配列構築
		buffRateTable[0] = buffRateLv1;
		buffRateTable[1] = buffRateLv2;
		buffRateTable[2] = buffRateLv3;
		buffRateTable[3] = buffRateLv4;
		buffRateTable[4] = buffRateLv5;
	}

	#region スキル
	//
	// 技の呼び出し
	//
	
	// 通常スキル呼び出し
	public override void GoNormalSkill(int index, bool isMain) {
		base.GoNormalSkill(index, isMain);
		
		// Runs right after the base skill. An empty name still reaches goSkill.
		string extraskillname = GetExtraSkillName(index);
		goSkill(extraskillname, false);
	}
	#endregion スキル


	#region
	//追加スキル
	private string GetExtraSkillName(int index) {
		// Out-of-range indices are clamped, e.g. index 7 uses row 4 and the fifth name of each
		// array.
		index = Mathf.Clamp(index, 0, 4);
		if (buffRateTable == null) {
			return string.Empty;
		}
		if (buffRateTable[index] == null) {
			return string.Empty;
		}
		
		float[] rateTable = buffRateTable[index];
		float range1 = rateTable[3];
		float range2 = rateTable[1];
		float range3 = rateTable[2];
		// Weights are stacked: r below entry 3 picks the 4th sword, the next entry 1 picks the
		// 5th, the next entry 2 picks the 6th, and the rest picks the 3rd. For [x, 5, 5, 30]: r <
		// 30 gives 4th, r < 35 gives 5th, r < 40 gives 6th, otherwise 3rd (60%).
		float r = UnityEngine.Random.Range(0.0f, 100.0f);
		if (r < range1) {
			return the4thSwordSkillNames[index];
		} else if (r < (range1 + range2)) {
			return the5thSwordSkillNames[index];
		} else if (r < (range1 + range2 + range3)) {
			return the6thSwordSkillNames[index];
		}
		
		return the3rdSwordSkillNames[index];
	}
	#endregion
}
