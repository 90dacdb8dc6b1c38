/*
 * Fills the player status panel for the selected deck. UpdatePlayerInfo resets the exp bar, then
 * calls UpdateChraInfo, which builds character info from the deck's equipment and the current
 * level. It passes that info to SetPlayerDeckCharacterStatus and keeps attack and HP in NowAtk and
 * NowHP. The equip check dialog reads those two fields to show before/after values. The result
 * also drives the labels, the job icon, the skill display and the two item status children.
 */
using UnityEngine;

public class GoeItemEquipPlayerStatus : MonoBehaviour 
{
	public GoeItemEquipStatus	Parent;
	
	/// <summary>
	/// プレイヤー名
	/// </summary>
	public	UILabel		Name;
	
	/// <summary>
	/// プレイヤー称号
	/// </summary>
	public	UILabel		Title;
	
	/// <summary>
	/// プレイヤーの攻撃値
	/// </summary>
	public	UILabel		Atk;
	
	/// <summary>
	/// プレイヤーのHP
	/// </summary>
	public	UILabel		HP;
	
	/// <summary>
	/// プレイヤー経験値の数値表記
	/// </summary>
	public	UILabel		Exp;
	
	/// <summary>
	/// プレイヤー画像
	/// </summary>
	public	NorvaLixRouletteIcon		Icon;
	
	/// <summary>
	/// プレイヤー経験値のバー
	/// </summary>
	public	NorvaLixHpAnimation		EXPBar;
	
	/// <summary>
	/// プレイヤーが装着しているアイテム一覧を表示用
	/// </summary>
	public	GoeItemEquipItemStatus[]	ItemStatus;
	
	public	UISprite	SkillIcon;
	public	UILabel		SkillLevel;
	public	UILabel		SkillName;
	
	public	GoeDeckInfo		SelectDeckInfo;
	
	// Atkとして更新されるParamを保存する変数
	public	int		NowAtk;
	public	int		NowHP;
	
	public	void	UpdatePlayerInfo(bool isIconScale)
	{
		EXPBar.SetHp(0.0f, NorvaLixHpAnimation.AnimeType.None);
		
		GoeCharacterInfo cInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		GoeCharacterInfo new_cInfo = UpdateChraInfo();
		
		
		Name.text = GoeUserStatusManager.Instance.getUserName();
		int title_id = GoeUserStatusManager.Instance.GetTitleNameID();
		Title.text = GoeGenericFunction.Instance.GetTitleName(title_id);
		Atk.text  = new_cInfo.charaAtk.ToString();
		HP.text  = new_cInfo.charaHp.ToString();
		// Level, exp and the needed exp come from the stored character, not the deck-based one, so
		// only job, equipment and stats follow the deck.
		int need_exp = GoeDataTableManager.Instance.GetIntFromLabel("levelups", cInfo.charaLevel, "exp_ball_0");
		Exp.text  = (cInfo.charaExp.ToString() + "/" + need_exp.ToString());
		NorvaLixHpAnimation.AnimeType anim_type = NorvaLixHpAnimation.AnimeType.None;
		if(cInfo.charaExp != 0)
		{
			anim_type = NorvaLixHpAnimation.AnimeType.EaseOut;
		}

		// The bar width is 300 for a vertical screen and 230 otherwise.
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			EXPBar.SetHpWidth(300.0f, false);
		}
		else
		{
			EXPBar.SetHpWidth(230.0f, false);
		}

		float	barRate = 0.0f;
		// Division happens only when exp is above zero, for example 30 / 120 gives 0.25. At zero
		// exp the bar stays empty and has no animation.
		if(cInfo.charaExp > 0)
		{
			barRate = cInfo.charaExp / (float)need_exp;
		}
		EXPBar.SetHp(barRate, anim_type);
		Icon.SetLevel(cInfo.charaLevel);
		Icon.SetIconJob(new_cInfo.charaJob, false);

		// The attribute is shown only once rank 6 is open; -1 otherwise.
		if(GoeGenericFunction.Instance.CheckOpenRank6() == true)
		{
			Icon.SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(new_cInfo.charaJob));
		}
		else
		{
			Icon.SetAttribute(-1);
		}
		
		// ItemStatus needs at least two entries: index 0 shows the weapon and index 1 the
		// accessory.
		ItemStatus[0].UpdateItemInfo(new_cInfo.weaponItemId, GoeItemEquipItemStatus.ItemType.WEAPON, isIconScale);
		ItemStatus[1].UpdateItemInfo(new_cInfo.acceItemId, GoeItemEquipItemStatus.ItemType.ACCSE, isIconScale);

		SkillName.text = GoeGenericFunction.Instance.GetSkillName(new_cInfo.charaJob, new_cInfo.weaponItemId);
		SkillIcon.spriteName = GoeGenericFunction.Instance.GetSpecialSkillIcon(new_cInfo.charaJob, new_cInfo.weaponItemId);
		// The skill level is looked up at job minus 1, so job 1 reads index 0.
		SkillLevel.text = ("Lv" + GoeUserStatusManager.Instance.GetSkillLevel(new_cInfo.charaJob-1));
	}
	
	public	GoeCharacterInfo	UpdateChraInfo()
	{
		GoeCharacterInfo cInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		
		if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP)
		{
			// In the equip scene the deck comes from the parent's equip scene. Otherwise it is the
			// user's deck at SelectDeck minus 1.
			SelectDeckInfo = Parent.EquipScene.SelectDeckInfo;
		}
		else
		{
			SelectDeckInfo = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck - 1);
		}

		int	afterJobID = GoeUserStatusManager.Instance.GetJobFromWeaponID(SelectDeckInfo.WeaponID);
		
		GoeCharacterInfo new_cInfo = CreateNewCharaInfo(SelectDeckInfo, cInfo, afterJobID);
		GoeUserStatusManager.Instance.SetPlayerDeckCharacterStatus(new_cInfo, SelectDeckInfo.SupporterID);
		// CreateNewCharaInfo sets no attack or HP. These two values are whatever new_cInfo holds
		// after SetPlayerDeckCharacterStatus has been given it.
		NowAtk = new_cInfo.charaAtk;
		NowHP = new_cInfo.charaHp;
        return new_cInfo;
	}
	
	private	GoeCharacterInfo	CreateNewCharaInfo(GoeDeckInfo info, GoeCharacterInfo cInfo, int jobID)
	{
		GoeCharacterInfo new_cInfo = new GoeCharacterInfo();
		
		new_cInfo.weaponItemId = info.WeaponID;
		new_cInfo.acceItemId = info.AccesID;
		new_cInfo.princessItemId = info.DressID;
		// Only accessory slots 0 and 1 are copied, into the array of the newly constructed info.
		new_cInfo.princessAcceItemId[0] = info.PrincessAccesID[0];
		new_cInfo.princessAcceItemId[1] = info.PrincessAccesID[1];
		new_cInfo.supporterItemId = info.SupporterID;
		
		new_cInfo.charaLevel = cInfo.charaLevel;
		
		new_cInfo.charaJob = jobID;
		
		return	new_cInfo;
	}
	
	
	public	void	RecyclingIcon()
	{
		ItemStatus[0].RecyclingIcon();
		ItemStatus[1].RecyclingIcon();
	}
}
