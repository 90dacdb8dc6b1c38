using UnityEngine;

/// <summary>
/// One companion frame of the old hire shop (GoeShopHire): name, level, weapon and model, and its
/// level-up button. After a level-up it tells the shop whether the weapon or the skill level
/// changed.
/// </summary>
public class GoeHireFrame : MonoBehaviour
{
	[HideInInspector]
	public GoeShopHire Shophire;
	public GoeStatusPopup StatusPopupScr;

	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel WeaponLabel;
	public BoxCollider LevelButtonCollider;
	public Transform AvatarRoot;

	[HideInInspector]
	public bool ChangeItem = false;
	[HideInInspector]
	public bool ChangeSkill = false;
	[HideInInspector]
	public int OldItemID = 0;
	[HideInInspector]
	public int OldSkillLV = 0;

	private int JobID = 0;
	private int ID = 0;
	private int Level = 0;
	private int Index = 0;
	private int WeaponID = 0;
	private int SkillLV = 0;
	private BriterenAvatar ava = null;

	/// <summary>
	/// Shows the companion; after a level-up (levelUp) the weapon (its text) and skill level before
	/// it are kept in OldItemID and OldSkillLV and the change flags set.
	/// </summary>
	public void UpdateFrame(int job, int id, int level, bool levelUp, int index)
	{
		int weapon = GoeGenericFunction.Instance.GetNPCWeapon(job, level);
		int skillLV = GoeGenericFunction.Instance.GetNPCSkillLevel(job, level);
		if (levelUp)
		{
			if (weapon != WeaponID)
			{
				ChangeItem = true;
				OldItemID = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", WeaponID, "text");
			}
			if (skillLV != SkillLV)
			{
				ChangeSkill = true;
				OldSkillLV = SkillLV;
			}
		}

		JobID = job;
		ID = id;
		Level = level;
		Index = index;
		WeaponID = weapon;
		SkillLV = skillLV;

		if (NameLabel != null) NameLabel.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", id, "text"));
		if (LevelLabel != null) LevelLabel.text = level.ToString();
		if (WeaponLabel != null) WeaponLabel.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", weapon, "text"));
		UpdateLevelBuutonCollider();
	}

	/// <summary>
	/// The level-up button answers below the level cap only.
	/// </summary>
	public void UpdateLevelBuutonCollider()
	{
		if (LevelButtonCollider != null) LevelButtonCollider.enabled = Level < GoeDynamicStatusManager.Instance.MaxCharaLV;
	}

	/// <summary>
	/// Shows (makes) or hides the model.
	/// </summary>
	public void UpdateModel(bool show)
	{
		if (show && ava == null && JobID > 0)
		{
			ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar("NPC_" + JobID, JobID, WeaponID, SkillLV, true);
			if (ava != null && AvatarRoot != null)
			{
				ava.transform.parent = AvatarRoot;
				ava.transform.localPosition = Vector3.zero;
			}
		}
		if (ava != null) ava.gameObject.SetActive(show);
	}

	/// <summary>
	/// The model's level-up motion.
	/// </summary>
	public void GoEventSkill()
	{
		if (ava != null && ava.CheckLoading())
		{
			ava.GetBattleController().GoEventSkill(1, false);
		}
	}

	public void ReleaseFrame()
	{
		if (ava != null)
		{
			GoeAvatarManager.Instance.DestroyAvatar(ava);
			ava = null;
		}
	}
}
