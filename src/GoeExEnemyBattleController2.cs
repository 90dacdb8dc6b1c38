/*
 * Drives an enemy whose normal attacks come from condition-gated groups of skill lists, with
 * optional per-skill replacements. choiceSkillSet picks the first group in exNormalSkillSets whose
 * AI conditions all pass, or the first group when none pass, and then lets that group advance its
 * own selection state to pick one skill list. The battle loop calls GetNromalSkillSequenceCount
 * first, which stores the chosen list in nowSkillSet, and then GoNormalSkillSequence for each
 * index, which may swap a skill through checkSwitchSkill before playing it. getAssetBundleNames
 * gathers each skill list name and each switch target once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 敵キャラ
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeExEnemyBattleController2")]
[ExecuteInEditMode]
public class GoeExEnemyBattleController2 : GoeEnemyBattleController2
{
	[Header("拡張設定")]
	public GoeExNormalSkillSet[] exNormalSkillSets;
	/// <summary>
	/// Skill list picked by the latest GetNromalSkillSequenceCount call; GoNormalSkillSequence
	/// reads it, and it stays null when no list could be chosen.
	/// </summary>
	GoeExNormalSkills nowSkillSet;
	public GoeExSwitchSkill[] exSwitchSkillSets;

	/// <summary>
	/// 必要AssetBundle名リストに内部情報のAssetBundle名を追加
	/// </summary>
	/// <param name="abnames">名称リスト</param>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames (abnames);

		// Keys act as a set, so a name shared by several lists or switch targets is appended once;
		// the int values carry no meaning here.
		Dictionary<string,int> name2cnt = new Dictionary<string,int> ();
		if (exNormalSkillSets != null) {
			foreach (var exset in exNormalSkillSets) {
				exset.GetAssetBundleNames(name2cnt);
			}
		}
		if (exSwitchSkillSets != null) {
			foreach(var exset in exSwitchSkillSets) {
				exset.GetAssetBundleNames(name2cnt);
			}
		}
		foreach(string name in name2cnt.Keys) {
			abnames.Add(name);
		}
	}

	GoeExNormalSkills choiceSkillSet()
	{
		if (exNormalSkillSets.Length == 0) {
			return null;
		}
		// Scans in array order, so earlier groups take priority, and a group with an empty aiSet
		// passes and stops the scan. Example: with three groups where only the third passes,
		// setIndex ends at 2; with none passing it reaches 3 and falls back to 0.
		int setIndex;
		for (setIndex = 0; setIndex < exNormalSkillSets.Length; setIndex++) {
			if (checkExecNormalSkillSets(exNormalSkillSets[setIndex])) {
				break;
			}
		}
		if (setIndex >= exNormalSkillSets.Length) {
			setIndex = 0;
		}
		var exnset = exNormalSkillSets [setIndex];
		// Each call advances the group's selection state, so repeated calls can pick different
		// lists in Loop, Clamp and Random2 modes.
		int nskillIndex = exnset.ChoiceSkillIndex ();
		var skillset = exnset.GetSkillSet (nskillIndex);
		if (skillset == null) {
			return null;
		}
		return skillset;
	}

	/**
	 * 通常技継続実行
	 */
	public override void GoNormalSkill ()
	{
		// Picks a fresh list but plays only its first entry, and without the switch check used by
		// GoNormalSkillSequence.
		var nextset = choiceSkillSet (); 
		if (nextset != null) {
			var skillpath = nextset.GetSkillSequenceAssetName (0);
			if (!string.IsNullOrEmpty(skillpath)) {
				goSkill (skillpath, true, false);
			}
		}
	}

	/**
	 * AI条件の確認
	 */
	bool checkExecNormalSkillSets (GoeExNormalSkillSet exset)
	{
		foreach(GoeEnemyAI ai in exset.aiSet) {
			if (!CheckAIStatus(ai.aiType, ai.aiParameter)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 通常攻撃実行
	/// </summary>
	/// <returns>シーケンス数</returns>
	public override int GetNromalSkillSequenceCount()
	{
		// The list is chosen and stored here, so calling this advances the group's selection even
		// if no sequence is played afterwards.
		this.nowSkillSet = choiceSkillSet ();
		if (this.nowSkillSet == null) {
			return 0;
		}
		return this.nowSkillSet.GetSkillSequenceCount ();
	}
	
	/// <summary>
	/// 通常攻撃実行
	/// </summary>
	/// <param name="sequenceNo">シーケンスNo</param>
	public override void GoNormalSkillSequence(int sequenceNo)
	{
		if (this.nowSkillSet == null) {
			return;
		}
		// An index outside the stored list yields null, which checkSwitchSkill passes through and
		// the empty check then skips.
		string skillpath = this.nowSkillSet.GetSkillSequenceAssetName (sequenceNo);
		var nextpath = checkSwitchSkill (skillpath);
		if (!string.IsNullOrEmpty (nextpath)) {
			goSkill (nextpath, true, false);
		}
	}

	/**
	 * 技情報の置き換え
	 */
	string checkSwitchSkill (string skillpath)
	{
		if (string.IsNullOrEmpty (skillpath)) {
			return skillpath;
		}
		if (exSwitchSkillSets == null) {
			return skillpath;
		}
		if (exSwitchSkillSets.Length == 0) {
			return skillpath;
		}
		// The first entry whose before-name equals the path and whose AI condition passes wins,
		// and later entries are not checked. Its after-name can be empty, in which case the caller
		// plays nothing.
		foreach(var swset in exSwitchSkillSets) {
			if (string.IsNullOrEmpty (swset.skillSwitchBefore)) {
				continue;
			}
			if (skillpath.CompareTo(swset.skillSwitchBefore) != 0) {
				continue;
			}
			if (CheckAIStatus (swset.skillSwitchType, swset.skillSwitchParameter)) {
				return swset.skillSwitchAfter;
			}
		}
		return skillpath;
	}


}

/**
 * AI切り替え条件
 */
[System.Serializable]
public class GoeEnemyAI
{
	public NorvaLix.EnemyAI aiType;
	public int aiParameter;
}

/**
 * ノーマルスキル設定
 */
[System.Serializable]
public class GoeExNormalSkillSet
{
	public enum SkillSelectMode
	{
		Loop, // ループ
		Clamp, // クランプ
		Random1, // ランダム
		Random2, // 非ループランダム
	}
	/// <summary>
	/// AI条件（複数条件はAND条件）
	/// </summary>
	public GoeEnemyAI[] aiSet;
	/// <summary>
	/// スキル選択モード
	/// </summary>
	public SkillSelectMode skillSelectMode;
	/// <summary>
	/// スキル一覧
	/// </summary>
	public GoeExNormalSkills[] normalSkillSets;

	/// <summary>
	/// Order in which list indices are handed out: identity order, except in Random2, where it is a
	/// shuffled permutation rebuilt at every wrap.
	/// </summary>
	int[] workSkillIndexs = null; // ランダム時に使用
	/// <summary>
	/// Position in workSkillIndexs; it starts at -1 so the first Loop, Clamp or Random2 call lands
	/// on 0.
	/// </summary>
	int skillIndex = -1;
	/// <summary>
	/// Last list index returned, used by Random2 so that a new shuffle does not open with the
	/// previous pick.
	/// </summary>
	int oldSelectSkillIndex = -1;

	public void GetAssetBundleNames(Dictionary<string,int> name2cnt)
	{
		foreach (var skillset in normalSkillSets) {
			skillset.GetAssetBundleNames(name2cnt);
		}
	}

	public int ChoiceSkillIndex ()
	{
		if (normalSkillSets == null) {
			return 0;
		}
		// With one list the answer is fixed, so the selection state is never touched.
		if (normalSkillSets.Length == 1) {
			return 0;
		}
		if (workSkillIndexs == null) {
			createWorkSkillIndexs();
		}
		switch (skillSelectMode) {
		// Example with three lists: Loop gives 0,1,2,0,1; Clamp gives 0,1,2,2,2; Random1 draws 0
		// to 2 each time, since the int upper bound of Random.Range is exclusive, and may repeat.
		case SkillSelectMode.Loop:
			skillIndex++; 
			if (skillIndex >= workSkillIndexs.Length) {
				skillIndex = 0;
			}
			break;
		case SkillSelectMode.Clamp:
			skillIndex++; 
			if (skillIndex >= workSkillIndexs.Length) {
				skillIndex = workSkillIndexs.Length-1;
			}
			break;
		case SkillSelectMode.Random1:
			skillIndex = Random.Range(0, workSkillIndexs.Length);
			break;
		// Walks a shuffled order and reshuffles after the last slot, so each list is used once per
		// round.
		case SkillSelectMode.Random2:
			skillIndex ++;
			if (skillIndex >= workSkillIndexs.Length) {
				skillIndex = 0;
				createWorkSkillIndexs();
			}
			break;
		}
		int ret = workSkillIndexs[skillIndex];
		oldSelectSkillIndex = ret;
		return ret;
	}

	void createWorkSkillIndexs()
	{
		workSkillIndexs = new int[normalSkillSets.Length];
		for(int i = 0, max = normalSkillSets.Length; i < max; i ++) {
			workSkillIndexs[i] = i;
		}
		if (skillSelectMode == SkillSelectMode.Random2) {
			// Swaps each slot with a random slot, which may be itself.
			for(int i = 0, max = workSkillIndexs.Length; i < max; i ++) {
				int wk3 = Random.Range(0, max);
				if (i != wk3) {
					int wk4 = workSkillIndexs[i];
					workSkillIndexs[i] = workSkillIndexs[wk3];
					workSkillIndexs[wk3] = wk4;
				}
			}
			// Example: a round ended on list 1 and the new shuffle is [1,0,2]; swapping the first
			// and last entries gives [2,0,1], avoiding the same list twice in a row.
			if (workSkillIndexs.Length > 1) {
				if (workSkillIndexs[0] == oldSelectSkillIndex) {
					int wk = workSkillIndexs[0];
					workSkillIndexs[0] = workSkillIndexs[workSkillIndexs.Length-1];
					workSkillIndexs[workSkillIndexs.Length-1] = wk;
				}
			}
		}
	}

	public GoeExNormalSkills GetSkillSet(int setIndex)
	{
		if (setIndex < 0) {
			return null;
		}
		if (setIndex >= normalSkillSets.Length) {
			return null;
		}
		return normalSkillSets [setIndex];
	}

}

/**
 * ノーマルスキルリスト
 */
[System.Serializable]
public class GoeExNormalSkills
{
	public string[] normalSkills;

	public void GetAssetBundleNames(Dictionary<string,int> name2cnt)
	{
		// Empty names are skipped and existing keys are left alone, so each name is registered
		// once.
		foreach (var skillpath in normalSkills) {
			if (!string.IsNullOrEmpty(skillpath) && !name2cnt.ContainsKey(skillpath)) {
				name2cnt[skillpath] = 1;
			}
		}
	}

	/// <summary>
	/// スキル数を取得
	/// </summary>
	public int GetSkillSequenceCount()
	{
		return normalSkills.Length;
	}

	/// <summary>
	/// スキルアセット名を取得
	/// </summary>
	public string GetSkillSequenceAssetName(int index)
	{
		// Out-of-range indices return null rather than throwing, which callers treat as no skill.
		if (index < 0) {
			return null;
		}
		if (index >= normalSkills.Length) {
			return null;
		}
		return normalSkills [index];
	}

}


/**
 * スキル切り替え
 */
[System.Serializable]
public class GoeExSwitchSkill
{
	public NorvaLix.EnemyAI skillSwitchType;
	public int skillSwitchParameter;
	public string skillSwitchBefore;
	public string skillSwitchAfter;

	public void GetAssetBundleNames(Dictionary<string,int> name2cnt)
	{
		// Registers only the replacement name; the name being replaced is not added.
		if (!string.IsNullOrEmpty(skillSwitchAfter) && !name2cnt.ContainsKey(skillSwitchAfter)) {
			name2cnt[skillSwitchAfter] = 1;
		}
	}

}
