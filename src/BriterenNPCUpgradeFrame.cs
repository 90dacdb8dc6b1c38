using UnityEngine;
using System.Collections;

/// <summary>
/// The level-up frame of the companion screen (BriterenNPCUpgradeEquipScene): the shown companion's
/// name, level, attack, weapon and model, the gold left, and the level-up buttons (a long push
/// repeats). After each level-up it tells the screen whether the weapon or the skill level changed.
/// </summary>
public class BriterenNPCUpgradeFrame : MonoBehaviour
{
	public BriterenNPCUpgradeEquipScene Parent;
	public GoeStatusPopup StatusPopupScr;
	public GoeMaxLevelUpConfirmationDialog MaxLevelUpConfirmationDialog;

	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel AtkLabel;
	public UILabel WeaponLabel;
	public UILabel GoldLabel;
	public UILabel IndexLabel;
	public Transform AvatarRoot;

	/// <summary>
	/// Seconds a held level-up button waits before repeating, and between repeats.
	/// </summary>
	public float LongPushStartTime = 0.5f;
	public float LongPushInterval = 0.1f;

	[HideInInspector]
	public int NowAtk = 0;
	[HideInInspector]
	public bool ChangeItem = false;
	[HideInInspector]
	public bool ChangeSkill = false;
	[HideInInspector]
	public int OldItemID = 0;
	[HideInInspector]
	public int OldSkillLV = 0;
	[HideInInspector]
	public bool DrawSkillPreView = false;
	[HideInInspector]
	public bool DrawStatusPopUp = false;

	private int NowIndex = 0;
	private int NowJobID = 0;
	private int NowLevel = 0;
	private int NowWeaponID = 0;
	private int NowSkillLV = 0;
	private BriterenAvatar ava = null;
	private bool isLongPush = false;

	public BriterenAvatar GetAva()
	{
		return ava;
	}

	/// <summary>
	/// Gold a level-up costs, from the table cost of the level, less the GM cost-off in percent
	/// (as the item upgrade takes its own off).
	/// </summary>
	public long GetNeedCoin(long baseCoin)
	{
		if (GoeDynamicStatusManager.Instance.MemberUpGradeCostOff && GoeDynamicStatusManager.Instance.MemberUpGradeCostOffGM
			&& GoeDynamicStatusManager.Instance.MemberUpGradeCostOffValGM != 0)
		{
			baseCoin -= baseCoin * GoeDynamicStatusManager.Instance.MemberUpGradeCostOffValGM / 100;
		}
		return baseCoin;
	}

	public void SetGoldLabel(long gold)
	{
		if (GoldLabel != null) GoldLabel.text = GoeGenericFunction.Instance.PutACommaInNumbers(gold);
	}

	/// <summary>
	/// Page of the shown companion ("2/10").
	/// </summary>
	public void SetIndex(int index, int max)
	{
		if (IndexLabel != null) IndexLabel.text = (index + 1) + "/" + max;
	}

	/// <summary>
	/// Shows the companion at index of the screen's list. After a level-up (levelUp) the weapon and
	/// skill level before it are kept in OldItemID and OldSkillLV and the change flags are set.
	/// </summary>
	public void UpdateFrame(int index, bool levelUp, int addLevel)
	{
		GoeNPCSortClass Class = Parent.GetSortNPCList()[index];
		int weapon = GoeGenericFunction.Instance.GetNPCWeapon(Class.JobID, Class.LV);
		int level = GoeGenericFunction.Instance.CheckTransmigrationItem(weapon) ? Class.tLV : Class.LV;
		int skillLV = GoeGenericFunction.Instance.GetNPCSkillLevel(Class.JobID, level);

		if (levelUp && index == NowIndex && Class.JobID == NowJobID)
		{
			if (weapon != NowWeaponID)
			{
				ChangeItem = true;
				OldItemID = NowWeaponID;
			}
			if (skillLV != NowSkillLV)
			{
				ChangeSkill = true;
				OldSkillLV = NowSkillLV;
			}
		}
		else if (Class.JobID != NowJobID)
		{
			ReleaseFrame();
		}

		NowIndex = index;
		NowJobID = Class.JobID;
		NowLevel = level;
		NowWeaponID = weapon;
		NowSkillLV = skillLV;

		int atk, def, hp;
		GoeUserStatusManager.Instance.GetCharacterBaseStatus(Class.JobID, level, out atk, out def, out hp, GoeGenericFunction.Instance.CheckTransmigrationItem(weapon));
		NowAtk = atk;

		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if (NameLabel != null) NameLabel.text = GoeDataTableManager.Instance.GetText(table.GetIntFromId(Class.ID, "text"));
		if (LevelLabel != null) LevelLabel.text = level.ToString();
		if (AtkLabel != null) AtkLabel.text = NowAtk.ToString();
		if (WeaponLabel != null) WeaponLabel.text = GoeDataTableManager.Instance.GetText(table.GetIntFromId(weapon, "text"));

		if (ava == null)
		{
			ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar("NPC_" + Class.JobID, Class.JobID, weapon, skillLV, true);
			if (ava != null && AvatarRoot != null)
			{
				ava.transform.parent = AvatarRoot;
				ava.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Removes the model.
	/// </summary>
	public void ReleaseFrame()
	{
		StopButtonLongPush();
		if (ava != null)
		{
			GoeAvatarManager.Instance.DestroyAvatar(ava);
			ava = null;
		}
		NowJobID = 0;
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

	/// <summary>
	/// レベルアップボタン: one level now; held, one more every interval.
	/// </summary>
	public void PressLevelUpButton()
	{
		Parent.LVUPButtonTap(NowIndex, true);
		isLongPush = true;
		StartCoroutine("LongPush");
	}

	public void ReleaseLevelUpButton()
	{
		StopButtonLongPush();
	}

	private IEnumerator LongPush()
	{
		yield return new WaitForSeconds(LongPushStartTime);
		while (isLongPush)
		{
			Parent.LVUPButtonTap(NowIndex, false);
			yield return new WaitForSeconds(LongPushInterval);
		}
	}

	public void StopButtonLongPush()
	{
		isLongPush = false;
		StopCoroutine("LongPush");
	}

	/// <summary>
	/// Ends the skill preview.
	/// </summary>
	public void TapPreViewStopButton()
	{
		if (!DrawSkillPreView) return;

		DrawSkillPreView = false;
		if (NorvaLixManager.Instance != null) NorvaLixManager.Instance.DestroyBattle(false);
		GoeSceneManager.Instance.UICamera2.SetActive(false);
	}

	/// <summary>
	/// ステータス表示
	/// </summary>
	public void TapStatusButton()
	{
		if (StatusPopupScr == null || DrawStatusPopUp) return;

		DrawStatusPopUp = true;
		StatusPopupScr.SetResponse(gameObject, "CloseStatusPopUp");
		StatusPopupScr.ShowWindow(NowJobID, NowLevel);
	}

	private void CloseStatusPopUp()
	{
		DrawStatusPopUp = false;
	}

	public void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
	}
}
