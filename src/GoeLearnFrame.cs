using UnityEngine;
using System.Collections;

/// <summary>
/// One skill frame of the old skill shop (GoeShopLearn): the skill's name and level on a name plate,
/// and its preview battle.
/// </summary>
public class GoeLearnFrame : MonoBehaviour
{
	[HideInInspector]
	public GoeShopLearn ShopLearn;
	public UILabel SkillName;
	public UIPanel NamePlatePanel;
	public BoxCollider PreViewColider;

	private int SkillID = 0;

	/// <summary>
	/// The skill (a job) at the player's next skill level.
	/// </summary>
	public void UpdateFrame(int skill)
	{
		SkillID = skill;
		GoeCharacterInfo info = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		if (SkillName != null)
		{
			SkillName.text = GoeGenericFunction.Instance.GetSkillName(SkillID, info.weaponItemId) + "  [FF6600]Lv." + GetLevel() + "[-]";
		}
	}

	private int GetLevel()
	{
		return Mathf.Min(GoeUserStatusManager.Instance.GetSkillLevel(SkillID - 1) + 1, GoeDynamicStatusManager.Instance.MaxSkillLevel);
	}

	public void UpdateNamePlate(bool sw)
	{
		if (NamePlatePanel != null) NamePlatePanel.enabled = sw;
	}

	public void StartPreView()
	{
		GoeCharacterInfo info = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		NorvaLixManager.Instance.StartSkillPreview(SkillID, GetLevel(), false, info.weaponItemId, PreViewColider, NorvaLix.SkillPreviewType.ITEM_EQUIP_SKILL_UP_GRADE, 0);
	}

	public void StopPreView()
	{
		if (NorvaLixManager.Instance != null && NorvaLixManager.Instance.InitSkillPreView == false) return;

		NorvaLixManager.Instance.DestroyBattle(true);
	}

	/// <summary>
	/// The preview again, at the new level.
	/// </summary>
	public IEnumerator UpdatePreView()
	{
		NorvaLixManager.Instance.DestroyBattle(true);
		yield return new WaitForEndOfFrame();
		StartPreView();
	}
}
