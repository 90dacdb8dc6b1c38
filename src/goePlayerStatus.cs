/*
 * Fills the player status panel in a single pass from the user's character info and the data
 * tables, and delegates the weapon and accessory rows to two GoeEquipItemStatus children.
 */
using UnityEngine;

public class GoePlayerStatus : MonoBehaviour
{
	public void UpdatePlayerInfo()
	{
		// The bar is reset to empty with no animation first, so the later call fills it from zero.
		this.EXPBar.SetHp(0f, NorvaLixHpAnimation.AnimeType.None);
		GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		this.Name.text = GoeUserStatusManager.Instance.getUserName();
		int titleNameID = GoeUserStatusManager.Instance.GetTitleNameID();
		this.Title.text = GoeGenericFunction.Instance.GetTitleName(titleNameID);
		this.Atk.text = playerCharacterInfo.charaAtk.ToString();
		this.HP.text = playerCharacterInfo.charaHp.ToString();
		this.NowExp.text = playerCharacterInfo.charaExp.ToString();
		// The experience cap comes from the "levelups" row for the current level, in column
		// "exp_ball_0".
		int maxExp = GoeDataTableManager.Instance.GetIntFromLabel("levelups", playerCharacterInfo.charaLevel, "exp_ball_0");
		this.MaxExp.text = maxExp.ToString();
		NorvaLixHpAnimation.AnimeType type = NorvaLixHpAnimation.AnimeType.None;
		// With zero experience the bar is set without animation. With 30 of 120, for example, it
		// eases out to 0.25.
		if (playerCharacterInfo.charaExp != 0)
		{
			type = NorvaLixHpAnimation.AnimeType.EaseOut;
		}
		this.EXPBar.SetHp(playerCharacterInfo.charaExp / (float)maxExp, type);
		this.Icon.SetLevel(playerCharacterInfo.charaLevel);
		this.Icon.SetIconJob(playerCharacterInfo.charaJob, false);
		int attrType = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(playerCharacterInfo.charaJob);
		// The attribute is looked up from the job mapped to its normal form, and is shown only
		// once rank 6 is open; otherwise -1 is passed.
		if (GoeGenericFunction.Instance.CheckOpenRank6())
		{
			this.Icon.SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(attrType));
		}
		else
		{
			this.Icon.SetAttribute(-1);
		}
		// ItemStatus needs at least two entries: index 0 shows the weapon and index 1 the
		// accessory.
		this.ItemStatus[0].UpdateItemInfo(playerCharacterInfo.weaponItemId);
		this.ItemStatus[1].UpdateItemInfo(playerCharacterInfo.acceItemId);
		// Skill levels are stored per job at index job - 1, and the skill id combines job and
		// level. For example, job 3 at skill level 2 gives skill id 302.
		int skillId = playerCharacterInfo.charaJob * 100 + GoeUserStatusManager.Instance.GetSkillLevel(playerCharacterInfo.charaJob - 1);
		this.SkillName.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("skilldatas", skillId, "text"));
		// The job id is padded to six digits, so job 3 gives the sprite name "skill_000003".
		string spriteName = string.Format("skill_{0:D6}", playerCharacterInfo.charaJob);
		this.SkillIcon.spriteName = spriteName;
		this.SkillLevel.text = "Lv" + GoeUserStatusManager.Instance.GetSkillLevel(playerCharacterInfo.charaJob - 1);
	}

	public UILabel Name;

	public UILabel Title;

	public UILabel Atk;

	public UILabel HP;

	public UILabel NowExp;

	public UILabel MaxExp;

	public NorvaLixRouletteIcon Icon;

	public NorvaLixHpAnimation EXPBar;

	public GoeEquipItemStatus[] ItemStatus;

	public UISprite SkillIcon;

	public UILabel SkillLevel;

	public UILabel SkillName;
}
