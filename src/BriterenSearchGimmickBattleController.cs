using UnityEngine;

/// <summary>
/// 索敵ギミック: a stage gimmick that a passing character's search box can run into. While the
/// battle lets search gimmicks work, a found character is reported to the battle, which sends
/// the auto NPC (autoNPCName, a prefab of the wave) after it.
/// </summary>
public class BriterenSearchGimmickBattleController : GoeGimmickBattleController2
{
	[Header("BriterenSearchGimmickBattleController")]
	public string autoNPCName;
	// 見つけた時のスキル.
	public string foundSkillName;

	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		abnames.Add(autoNPCName);
		abnames.Add(foundSkillName);
	}

	public void NotifyFoundCharacter(BriterenPlayerBattleController2 pbc)
	{
		NorvaLixManager bm = NorvaLixManager.Instance;
		if (bm == null || pbc == null || !IsRunning()) return;
		if (!bm.EnabledSearchGimmick || !bm.CheckSearchGimmickRunning()) return;
		if (bm.NotifySearchUnitByGimmick(pbc, autoNPCName)) {
			GoDirectSkill(foundSkillName, false, false);
		}
	}
}
