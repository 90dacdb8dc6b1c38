/*
 * Shows one selected item's name, rank, stats, EXP and the player's character EXP, and routes taps
 * to equip, upgrade, grant EXP or cancel. SetSelectItem fills every widget through
 * UpdateDialogFunction and UpdateSelectEquipItemParam and then slides the panel in with
 * DialogTween. While that tween is running, each tap handler returns early. StartEffectGrant runs
 * the EXP-grant presentation: a homing effect, number animations that Update copies into labels
 * while NowGrantEffect is set, and mastery and level-up cut-ins counted through TotalCutInCount
 * and CutInCount. When the presentation ends, FinishEffectUpdateParam refreshes the surrounding
 * scene and redraws this dialog.
 */
using UnityEngine;
using System.Collections;

public class GoeItemConfirmationDialog : MonoBehaviour
{
	public TweenPosition DialogTween;

	public GoeItemEquipChange EquipChange;

	public GoeCostOffPopUp CostOffPopUp;

	public UILabel ItemName;

	public UILabel Param;

	public UILabel DiffParam;

	public UILabel PrincessParam;

	public UILabel EXPLabel;

	public UILabel EXPTitle;

	public UILabel CharaEXPLabel;

	public UILabel NeddKickCountLabel;

	public UILabel AtkLabel;

	public UILabel HeartLabel;

	public UILabel EquipLabel;

	public UILabel EquipGrayLabel;

	public UILabel CancelLabel;

	public UILabel UpgradeLabel;

	public NorvaLixRouletteIcon Icon;

	public UISprite ParamType;

	public UISprite DiffParamType;

	public UISprite[] RankStar;

	public UISprite[] GrantButtonIcon;

	public GoePrincessParam PrincessParamDress;

	public NorvaLixHpAnimation ItemEXPBar;

	public NorvaLixHpAnimation CharaEXPBar;

	public UISprite UpgradeButton;

	public UISprite EXPEffectBG;

	public GoeNumberAnimationGUI[] poolEXPGUI;

	public TweenColor EXPEffectTweenColor;

	public TweenColor EXPEffectTweenColor2;

	public BoxCollider UpgradeButtonCollider;

	public BoxCollider CutInCollider;

	public NorvaLixResultCutInController cutInController;

	public GoeItemGrantUpgradeCheckDialog ItemGrantUpgradeCheckDialog;

	public GoeNumberAnimation[] NumberAnimation;

	public GameObject EquipButton;

	public GameObject EquipButtonGray;

	public GameObject CancelButton;

	public GameObject GrantButton;

	public GameObject GrantButtonGray;

	public GameObject UpGradeButton;

	public GameObject ItemIconBase;

	public GameObject[] EXPPoolIconRoot;

	public GameObject TrajectoryEffectPrefab;

	public Transform Param_Exp_Top;

	public Transform ItemName_Rarity_Top;

	public GameObject SkillNeedKickCountTop;

	private GameObject ItemIcon;

	public GameObject UpgradeObj;

	private GoeInventoryInfo ItemInfo;

	/// <summary>
	/// Assigned before the category check in SetSelectItem, so it changes even when that check
	/// fails and nothing else is redrawn.
	/// </summary>
	private int SelectItemID;

	/// <summary>
	/// Pool EXP for the selected item's category, read in UpdateDialogFunction. TapGrantButton
	/// refuses to grant when it is zero or less, and WaitHomingEffect counts the pool down from it.
	/// </summary>
	private int HavePoolExpVal;

	/// <summary>
	/// Number of cut-ins closed so far; closedCutIt compares it with TotalCutInCount.
	/// </summary>
	private int CutInCount;

	/// <summary>
	/// Number of cut-ins queued for the current grant. It grows by one for every extra level-up, so
	/// closedCutIt can keep chaining them.
	/// </summary>
	private int TotalCutInCount;

	/// <summary>
	/// The working level, current max, and start EXP during the level-up chain.
	/// SetCharaEXPDataFromAddLevel advances them one level at a time.
	/// </summary>
	private int NowLevel;

	private int CharaMaxEXP;

	private int OldCharaEXP;

	private int MaxItemEXP;

	private int OldItemEXP;

	/// <summary>
	/// Granted EXP not yet used up by level-ups; each level step subtracts the EXP that level
	/// needed.
	/// </summary>
	private int NowGrantEXP;

	public bool DrawItemConfirmationDialog;

	/// <summary>
	/// While true, Update calls UpdateGrantNumber every frame.
	/// </summary>
	private bool NowGrantEffect;

	/// <summary>
	/// Set when a grant showed cut-ins, so the next CloseDialog calls EquipChange.AllResetScene.
	/// TapUpGradeButton clears it before closing.
	/// </summary>
	private bool AllResetFlag;

	private int bonusAtk;

	private int bonusHeart;

	private Vector3 ItemName_Rarity_NormalPos = new Vector3(0f, -14f, 0f);

	private Vector3 Param_Exp_NormalPos = new Vector3(0f, 15f, 0f);

	private Vector3 ItemIconNormalPos = new Vector3(-192f, 114f, -50f);

	private Vector3 ItemIconSkillPos = new Vector3(-192f, 101f, -50f);

	/// <summary>
	/// Two button layouts: with the upgrade button shown, Equip and Cancel sit at x -192 and 188.
	/// Without it, both move 80 units inward to -112 and 108.
	/// </summary>
	private Vector3 EquipButtonPosEnableUpGrade = new Vector3(-192f, -192f, 50f);

	private Vector3 EquipButtonPosDisableUpGrade = new Vector3(-112f, -192f, 50f);

	private Vector3 CancelButtonPosEnableUpGrade = new Vector3(188f, -192f, 50f);

	private Vector3 CancelButtonPosDisableUpGrade = new Vector3(108f, -192f, 50f);

	private Vector3 EquipLabelPosEnableUpGrade = new Vector3(-191.5f, -192f, 50f);

	private Vector3 EquipLabelPosDisableUpGrade = new Vector3(-111.5f, -192f, 50f);

	private Vector3 CancelLabelPosEnableUpGrade = new Vector3(188.5f, -192f, 50f);

	private Vector3 CancelLabelPosDisableUpGrade = new Vector3(108.5f, -192f, 50f);

	/// <summary>
	/// If ItemCategoryCheck rejects the ID, the method returns before anything is drawn and the
	/// dialog is not opened. Otherwise it sets the category icons, fills the bonus labels, redraws
	/// with _init true, sets the cost-off popup, and plays the open tween.
	/// </summary>
	public void SetSelectItem(int ID)
	{
		SelectItemID = ID;
		if (!EquipChange.ItemCategoryCheck(ID))
		{
			return;
		}
		switch (EquipChange.GetItemCategory())
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			ParamType.enabled = true;
			DiffParamType.enabled = true;
			ParamType.spriteName = "ic_up_atk";
			DiffParamType.spriteName = "ic_up_atk";
			GrantButtonIcon[0].spriteName = "ic_grant_button_weapon";
			GrantButtonIcon[1].spriteName = "ic_grant_button_weapon";
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			ParamType.enabled = true;
			DiffParamType.enabled = true;
			ParamType.spriteName = "ic_up_heart";
			DiffParamType.spriteName = "ic_up_heart";
			GrantButtonIcon[0].spriteName = "ic_grant_button_accse";
			GrantButtonIcon[1].spriteName = "ic_grant_button_accse";
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			// Dress and princess accessories show no numeric stat, so the stat icons are hidden
			// and the comparison text is cleared.
			ParamType.enabled = false;
			DiffParamType.enabled = false;
			DiffParam.text = string.Empty;
			GrantButtonIcon[0].spriteName = "ic_grant_button_dress";
			GrantButtonIcon[1].spriteName = "ic_grant_button_dress";
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			ParamType.enabled = false;
			DiffParamType.enabled = false;
			DiffParam.text = string.Empty;
			GrantButtonIcon[0].spriteName = "ic_grant_button_goods";
			GrantButtonIcon[1].spriteName = "ic_grant_button_goods";
			break;
		}
		bonusAtk = GoeUserStatusManager.Instance.GetItemMasterBonus(ID, true);
		bonusHeart = GoeUserStatusManager.Instance.GetItemMasterBonus(ID, false);
		AtkLabel.text = "+" + bonusAtk;
		HeartLabel.text = "+" + bonusHeart;
		// _init true creates the item icon or re-initialises the existing one.
		UpdateDialogFunction(true);
		if (GoeDynamicStatusManager.Instance.ItemUpGradeCostOff)
		{
			GoeGenericFunction.Instance.SetCostOffPopUp(SelectItemID, CostOffPopUp);
		}
		else
		{
			CostOffPopUp.ErasePercent();
		}
		DrawItemConfirmationDialog = true;
		DialogTween.Play(true);
	}

	/// <summary>
	/// Column names in the itemdatas table carry the item level as a suffix; at level 3 the code
	/// reads "expball_lv3" and "power_lv3". The values stored at the end (NowLevel, OldCharaEXP,
	/// OldItemEXP) are the start points of the grant animation.
	/// </summary>
	private void UpdateSelectEquipItemParam(int ID, bool _init)
	{
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		ItemInfo = GoeUserStatusManager.Instance.GetItemInfo(ID);
		ItemName.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(ID, "text"));
		MaxItemEXP = tableData.GetIntFromId(ID, "expball_lv" + ItemInfo.itemLevel);
		EXPLabel.text = ItemInfo.itemExp + "/" + MaxItemEXP;
		// Three layouts: weapons and accessories show "+power", a princess accessory shows its
		// table text with "%d" replaced by the power, and a dress fills the separate
		// PrincessParamDress panel.
		if (EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS && EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			int power = tableData.GetIntFromId(ID, "power_lv" + ItemInfo.itemLevel);
			Param.text = "+" + power;
			PrincessParam.text = string.Empty;
			ParamType.enabled = true;
			PrincessParamDress.gameObject.SetActive(false);
		}
		else if (EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			// The text colour depends on whether the princess accessory slot number is 0 or
			// another slot.
			if (EquipChange.PrincessAccseNo == 0)
			{
				PrincessParam.color = new Color(0.97f, 0.49f, 0.6f);
			}
			else
			{
				PrincessParam.color = new Color(0.77f, 0.57f, 0.82f);
			}
			int power = tableData.GetIntFromId(ID, "power_lv" + ItemInfo.itemLevel);
			if (power > 0)
			{
				GoeTableData princessTable = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
				string princessParam = GoeDataTableManager.Instance.GetText(princessTable.GetIntFromId(ID, "param_text"));
				princessParam = princessParam.Replace("%d", tableData.GetIntFromId(ID, "power_lv" + ItemInfo.itemLevel).ToString());
				PrincessParam.text = princessParam;
			}
			else
			{
				// When power is 0 or less, a fixed text entry is shown instead of the parameter
				// text.
				PrincessParam.text = GoeDataTableManager.Instance.GetText(4000052);
			}
			Param.text = string.Empty;
			PrincessParamDress.gameObject.SetActive(false);
		}
		else
		{
			PrincessParam.text = string.Empty;
			Param.text = string.Empty;
			PrincessParamDress.gameObject.SetActive(true);
			GoeGenericFunction.Instance.SetDressParamater(ID, ItemInfo.itemLevel, PrincessParamDress.MainIcon, PrincessParamDress.SubIcon, PrincessParamDress.MainLabel, PrincessParamDress.SubLabel);
		}
		int rank = tableData.GetIntFromId(ID, "rank");
		GoeGenericFunction.Instance.UpdateRankStarSpriteIconEquipDialog(rank, RankStar);
		// rank + 1 stars are enabled; rank 2 lights stars 0, 1 and 2 and hides the rest.
		for (int i = 0; i < RankStar.Length; i++)
		{
			if (i < rank + 1)
			{
				RankStar[i].enabled = true;
			}
			else
			{
				RankStar[i].enabled = false;
			}
		}
		// With _init false, only SetMaxSprite is applied. This relies on ItemIcon having been
		// created by an earlier call with _init true.
		if (_init)
		{
			if (ItemIcon == null)
			{
				ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(ID, false, false, ItemInfo.itemLevel, -1, -1, false, ItemIconBase.transform);
				ItemIcon.transform.localScale = Vector3.one;
				ItemIcon.transform.localPosition = Vector3.zero;
				GoeItemIcon itemIcon = ItemIcon.GetComponent<GoeItemIcon>();
				if (itemIcon != null)
				{
					itemIcon.DisableZIcon();
				}
			}
			else
			{
				GoeItemIcon itemIcon = ItemIcon.GetComponent<GoeItemIcon>();
				if (itemIcon != null)
				{
					itemIcon.AllErase();
					itemIcon.Init(ID, false, false, ItemInfo.itemLevel, -1, -1, false);
					itemIcon.changeComit(false);
					itemIcon.DisableZIcon();
				}
			}
		}
		else
		{
			GoeItemIcon itemIcon = ItemIcon.GetComponent<GoeItemIcon>();
			if (itemIcon != null)
			{
				itemIcon.SetMaxSprite();
			}
		}
		// Preview of the stat after equipping. With NowAtk 120, equipped power 30 and selected
		// power 45, statWithout is 90 and newStat is 135, shown as "135(+15)" with the difference
		// in green. With selected power 20 it shows "110(-10)" in red. The minus sign comes from
		// the number itself, which is why the "+" is dropped. The bracket codes are NGUI colour
		// tags.
		if (EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS && EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE)
		{
			int id = 0;
			switch (EquipChange.GetItemCategory())
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				id = EquipChange.EquipWeaponID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				id = EquipChange.EquipAccseID;
				break;
			}
			GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(id);
			int equippedPower = tableData.GetIntFromId(id, "power_lv" + itemInfo.itemLevel);
			int selectedPower = tableData.GetIntFromId(ID, "power_lv" + ItemInfo.itemLevel);
			int nowStat = 0;
			if (EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON)
			{
				nowStat = EquipChange.EquipScene.Status.PlayerStatus.NowAtk;
			}
			if (EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE)
			{
				nowStat = EquipChange.EquipScene.Status.PlayerStatus.NowHP;
			}
			int statWithout = nowStat - equippedPower;
			int newStat = statWithout + selectedPower;
			string diffText = "+";
			if (selectedPower - equippedPower < 0)
			{
				diffText = string.Empty;
			}
			diffText += (selectedPower - equippedPower);
			if (selectedPower - equippedPower < 0)
			{
				DiffParam.text = "[ffffff]" + newStat + "([-][ff0000]" + diffText + "[-][ffffff])[-]";
			}
			else
			{
				DiffParam.text = "[ffffff]" + newStat + "([-][00ff00]" + diffText + "[-][ffffff])[-]";
			}
		}
		// An item whose EXP has reached its level maximum cannot take more, so the grant button is
		// swapped for its grey version and the upgrade object is hidden.
		if (ItemInfo.itemExp >= MaxItemEXP)
		{
			GrantButton.SetActive(false);
			GrantButtonGray.SetActive(true);
			UpgradeObj.SetActive(false);
		}
		else
		{
			GrantButton.SetActive(true);
			GrantButtonGray.SetActive(false);
			UpgradeObj.SetActive(true);
		}
		// The item counts as equipped if it matches any of the five slots. TapEquipButton repeats
		// the same test.
		bool equipped = false;
		if (EquipChange.EquipWeaponID == SelectItemID)
		{
			equipped = true;
		}
		if (EquipChange.EquipAccseID == SelectItemID)
		{
			equipped = true;
		}
		if (EquipChange.EquipPrincessID == SelectItemID)
		{
			equipped = true;
		}
		if (EquipChange.EquipPrincessAccseID[0] == SelectItemID)
		{
			equipped = true;
		}
		if (EquipChange.EquipPrincessAccseID[1] == SelectItemID)
		{
			equipped = true;
		}
		if (equipped)
		{
			EquipButtonGray.SetActive(true);
			EquipButton.SetActive(false);
		}
		else
		{
			EquipButtonGray.SetActive(false);
			EquipButton.SetActive(true);
		}
		// At max upgrade level the upgrade button is hidden and the equip and cancel buttons use
		// the narrower layout.
		if (ItemInfo.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel)
		{
			UpGradeButton.SetActive(false);
			UpgradeLabel.enabled = false;
			EquipButton.transform.localPosition = EquipButtonPosDisableUpGrade;
			EquipButtonGray.transform.localPosition = EquipButtonPosDisableUpGrade;
			EquipLabel.transform.localPosition = EquipLabelPosDisableUpGrade;
			EquipGrayLabel.transform.localPosition = EquipLabelPosDisableUpGrade;
			CancelButton.transform.localPosition = CancelButtonPosDisableUpGrade;
			CancelLabel.transform.localPosition = CancelLabelPosDisableUpGrade;
		}
		else
		{
			UpGradeButton.SetActive(true);
			UpgradeLabel.enabled = true;
			EquipButton.transform.localPosition = EquipButtonPosEnableUpGrade;
			EquipButtonGray.transform.localPosition = EquipButtonPosEnableUpGrade;
			EquipLabel.transform.localPosition = EquipLabelPosEnableUpGrade;
			EquipGrayLabel.transform.localPosition = EquipLabelPosEnableUpGrade;
			CancelButton.transform.localPosition = CancelButtonPosEnableUpGrade;
			CancelLabel.transform.localPosition = CancelLabelPosEnableUpGrade;
		}
		// Bar fraction, for example 30 / 120 = 0.25. The guard leaves it at 0 when EXP is 0, so a
		// zero maximum with zero EXP cannot produce NaN.
		float value = 0f;
		if (ItemInfo.itemExp > 0)
		{
			value = ItemInfo.itemExp / (float)MaxItemEXP;
		}
		ItemEXPBar.SetHp(value, NorvaLixHpAnimation.AnimeType.None);
		GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		// The character's EXP cap comes from the levelups table row for the current level, column
		// "exp_ball_0".
		CharaMaxEXP = GoeDataTableManager.Instance.GetIntFromLabel("levelups", playerCharacterInfo.charaLevel, "exp_ball_0");
		value = 0f;
		if (playerCharacterInfo.charaExp > 0)
		{
			value = playerCharacterInfo.charaExp / (float)CharaMaxEXP;
		}
		CharaEXPBar.SetHp(value, NorvaLixHpAnimation.AnimeType.None);
		CharaEXPLabel.text = playerCharacterInfo.charaExp + "/" + CharaMaxEXP;
		int job = 0;
		// If the selected item is a weapon, the job icon previews that weapon's category;
		// otherwise it uses the currently equipped weapon's category.
		job = ((EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON) ? GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", EquipChange.EquipWeaponID, "category") : GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category"));
		Icon.SetLevel(playerCharacterInfo.charaLevel);
		Icon.SetIconJob(job, false);
		// The attribute is only shown once CheckOpenRank6 passes; -1 is passed otherwise.
		if (GoeGenericFunction.Instance.CheckOpenRank6())
		{
			Icon.SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(job));
		}
		else
		{
			Icon.SetAttribute(-1);
		}
		NowLevel = playerCharacterInfo.charaLevel;
		OldCharaEXP = playerCharacterInfo.charaExp;
		OldItemEXP = ItemInfo.itemExp;
		// A dress that passes CheckItemRankIsOver8 shows the skill kick-count row. The name and
		// stat blocks are moved to their zero positions, and the icon is moved 13 units down.
		if (EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS && GoeGenericFunction.Instance.CheckItemRankIsOver8(ID))
		{
			SkillNeedKickCountTop.SetActive(true);
			Param_Exp_Top.localPosition = Vector3.zero;
			ItemName_Rarity_Top.localPosition = Vector3.zero;
			ItemIconBase.transform.localPosition = ItemIconSkillPos;
			if (NeddKickCountLabel != null)
			{
				int princessSkillNeedKickCount = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(ID, ItemInfo.itemLevel);
				NeddKickCountLabel.text = GoeDataTableManager.Instance.GetText(4000260).Replace("%d", princessSkillNeedKickCount.ToString());
			}
		}
		else
		{
			SkillNeedKickCountTop.SetActive(false);
			Param_Exp_Top.localPosition = Param_Exp_NormalPos;
			ItemName_Rarity_Top.localPosition = ItemName_Rarity_NormalPos;
			ItemIconBase.transform.localPosition = ItemIconNormalPos;
		}
	}

	/// <summary>
	/// Refreshes all four pool counters, so poolEXPGUI needs at least four entries.
	/// </summary>
	public void UpdatePoolEXPGUI()
	{
		for (int i = 0; i < 4; i++)
		{
			poolEXPGUI[i].SetNumber(GoeUserStatusManager.Instance.GetPoolEXP(i), true);
		}
	}

	/// <summary>
	/// Redraws the item and pool values and picks the pool for the category (weapon 0, accessory 1,
	/// dress 2, princess accessory 3). It then resets the grant-effect visuals; the alpha-0 colour
	/// hides the effect background.
	/// </summary>
	private void UpdateDialogFunction(bool _init)
	{
		UpdateSelectEquipItemParam(SelectItemID, _init);
		UpdatePoolEXPGUI();
		switch (EquipChange.GetItemCategory())
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			HavePoolExpVal = GoeUserStatusManager.Instance.GetPoolEXP(0);
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			HavePoolExpVal = GoeUserStatusManager.Instance.GetPoolEXP(1);
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			HavePoolExpVal = GoeUserStatusManager.Instance.GetPoolEXP(2);
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			HavePoolExpVal = GoeUserStatusManager.Instance.GetPoolEXP(3);
			break;
		}
		ItemGrantUpgradeCheckDialog.DrawUpGradeEffect = false;
		CutInCollider.enabled = false;
		EXPEffectTweenColor.enabled = false;
		EXPEffectTweenColor2.enabled = false;
		EXPEffectBG.color = new Color(1f, 1f, 1f, 0f);
	}

	/// <summary>
	/// Ignored while the tween is still moving. The panel is deactivated by WaitCloseDialog 0.32
	/// seconds later, not at once, so the closing tween can play.
	/// </summary>
	public void CloseDialog()
	{
		if (DialogTween.enabled)
		{
			return;
		}
		EquipChange.UpdateSecondMask(false);
		EquipChange.EquipScene.StartWaitBackEffectOther();
		DrawItemConfirmationDialog = false;
		DialogTween.Play(false);
		StartCoroutine(WaitCloseDialog());
		if (AllResetFlag)
		{
			AllResetFlag = false;
			EquipChange.AllResetScene();
		}
	}

	private IEnumerator WaitCloseDialog()
	{
		yield return new WaitForSeconds(0.32f);
		EquipChange.EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.IMTE_CONFIRMATION);
		EquipChange.EquipScene.UpdateSupporterTickerAnchor();
	}

	/// <summary>
	/// An item already equipped in any slot only gets an OK popup; any other item is handed to
	/// EquipChange and the dialog closes.
	/// </summary>
	public void TapEquipButton()
	{
		if (DialogTween.enabled)
		{
			return;
		}
		bool equipped = false;
		if (EquipChange.EquipWeaponID == SelectItemID)
		{
			equipped = true;
		}
		if (EquipChange.EquipAccseID == SelectItemID)
		{
			equipped = true;
		}
		if (EquipChange.EquipPrincessID == SelectItemID)
		{
			equipped = true;
		}
		if (EquipChange.EquipPrincessAccseID[0] == SelectItemID)
		{
			equipped = true;
		}
		if (EquipChange.EquipPrincessAccseID[1] == SelectItemID)
		{
			equipped = true;
		}
		if (equipped)
		{
			CallBack.CallBack msg = PopupClose;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, msg, 20000083);
		}
		else
		{
			EquipChange.TapEquipButton();
			CloseDialog();
		}
	}

	/// <summary>
	/// The checks run in order: player level below DrawItemUpGradeLevel, item already at
	/// MaxUpgradeLevel, item not mastered (itemMaster other than 1). Each failure shows an OK popup
	/// with its message ID; the first two also pass the limit value. Only when all three pass does
	/// control move on to the upgrade.
	/// </summary>
	public void TapUpGradeButton()
	{
		if (DialogTween.enabled)
		{
			return;
		}
		CallBack.CallBack msg = PopupClose;
		if (GoeUserStatusManager.Instance.GetLevel() < GoeDynamicStatusManager.Instance.DrawItemUpGradeLevel)
		{
			ArrayList values = new ArrayList
			{
				GoeDynamicStatusManager.Instance.DrawItemUpGradeLevel
			};
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, msg, 20000038, values);
		}
		else if (ItemInfo.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel)
		{
			ArrayList values2 = new ArrayList
			{
				GoeUpGradeScene.MaxUpgradeLevel
			};
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, msg, 20000057, values2);
		}
		else if (ItemInfo.itemMaster != 1)
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, msg, 20000070);
		}
		else
		{
			EquipChange.TapUpGradeButton();
			// Cleared before closing so that leaving for the upgrade does not trigger the full
			// scene reset.
			AllResetFlag = false;
			CloseDialog();
		}
	}

	/// <summary>
	/// Grant is refused when the pool is empty or the item is already mastered (itemMaster 1, the
	/// case the upgrade requires). Otherwise a character record is built from the selected deck and
	/// stored, and the before-grant attack and HP are saved with the bonus values zeroed.
	/// </summary>
	private void TapGrantButton()
	{
		if (DialogTween.enabled)
		{
			return;
		}
		CallBack.CallBack msg = PopupClose;
		if (HavePoolExpVal <= 0)
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, msg, 20000132);
			return;
		}
		if (ItemInfo.itemMaster == 1)
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, msg, 20000133);
			return;
		}
		GoeDeckInfo selectDeckInfo = EquipChange.SelectDeckInfo;
		GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		int jobFromWeaponID = GoeUserStatusManager.Instance.GetJobFromWeaponID(selectDeckInfo.WeaponID);
		GoeCharacterInfo goeCharacterInfo = CreateNewCharaInfo(selectDeckInfo, playerCharacterInfo, jobFromWeaponID);
		GoeUserStatusManager.Instance.SetPlayerDeckCharacterStatus(goeCharacterInfo, selectDeckInfo.SupporterID);
		GoeDynamicStatusManager.Instance.AddbonusAtk = 0;
		GoeDynamicStatusManager.Instance.AddbonusHp = 0;
		// These are read from goeCharacterInfo after it has been passed to
		// SetPlayerDeckCharacterStatus; CreateNewCharaInfo itself sets neither charaAtk nor
		// charaHp.
		GoeDynamicStatusManager.Instance.BfAtk = goeCharacterInfo.charaAtk;
		GoeDynamicStatusManager.Instance.BfHp = goeCharacterInfo.charaHp;
		// With grant confirmation on in the options, the check dialog is shown. With it off, the
		// check dialog is filled silently and the grant request is posted at once.
		if (GoeOptionSettings.Instance.GetExpGrantConfirmation())
		{
			EquipChange.EquipScene.StartWaitBackEffectOther();
			EquipChange.EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_CONFIRMATION_CHECK);
			ItemGrantUpgradeCheckDialog.SetDialogInfo(SelectItemID, true);
		}
		else
		{
			ItemGrantUpgradeCheckDialog.SetDialogInfo(SelectItemID, false);
			ItemGrantUpgradeCheckDialog.PostItemGrantAPI();
		}
	}

	/// <summary>
	/// Copies the deck's six equipment IDs, the current level and the given job into a fresh
	/// record; every other field keeps its default. princessAcceItemId must already hold at least
	/// two entries.
	/// </summary>
	private GoeCharacterInfo CreateNewCharaInfo(GoeDeckInfo info, GoeCharacterInfo cInfo, int jobID)
	{
		GoeCharacterInfo goeCharacterInfo = new GoeCharacterInfo();
		goeCharacterInfo.weaponItemId = info.WeaponID;
		goeCharacterInfo.acceItemId = info.AccesID;
		goeCharacterInfo.princessItemId = info.DressID;
		goeCharacterInfo.princessAcceItemId[0] = info.PrincessAccesID[0];
		goeCharacterInfo.princessAcceItemId[1] = info.PrincessAccesID[1];
		goeCharacterInfo.supporterItemId = info.SupporterID;
		goeCharacterInfo.charaLevel = cInfo.charaLevel;
		goeCharacterInfo.charaJob = jobID;
		return goeCharacterInfo;
	}

	public void TapCancelButton()
	{
		if (!DialogTween.enabled)
		{
			CloseDialog();
		}
	}

	/// <summary>
	/// NumberAnimation index 0 is the pool, 1 is character EXP and 2 is item EXP. The trajectory
	/// starts at the category's pool counter, two units closer on z, and homes onto the item icon.
	/// The category's integer value is used directly as the poolEXPGUI index.
	/// </summary>
	public void StartEffectGrant()
	{
		CutInCollider.enabled = true;
		Vector3 position = poolEXPGUI[(int)EquipChange.GetItemCategory()].gameObject.transform.position + new Vector3(0f, 0f, -2f);
		GameObject trajectory = Object.Instantiate(TrajectoryEffectPrefab, position, Quaternion.identity) as GameObject;
		Transform transform = trajectory.transform;
		transform.localScale = Vector3.one;
		BriterenHomingSkill homingSkill = trajectory.GetComponent<BriterenHomingSkill>();
		// The notify target EndFffect does nothing; the sequence is driven by the coroutine timing
		// below.
		homingSkill.SetNotifyFunction(base.gameObject, "EndFffect", 0);
		homingSkill.GoMove(ItemIconBase.transform, 0);
		NumberAnimation[1].SetNum(OldCharaEXP);
		NumberAnimation[2].SetNum(OldItemEXP);
		StartCoroutine(WaitHomingEffect());
	}

	/// <summary>
	/// Timeline: the pool counts down over 1 second at once, item EXP starts after 0.5 seconds, and
	/// character EXP starts 0.2 seconds later. ItemInfo is then re-read to see the state after the
	/// grant, and cut-ins are queued. With none queued, the finish runs after a further second;
	/// with any, AllResetFlag is set so closing resets the scene.
	/// </summary>
	private IEnumerator WaitHomingEffect()
	{
		NumberAnimation[0].SetNum(HavePoolExpVal, HavePoolExpVal - ItemGrantUpgradeCheckDialog.GetgrantEXP(), 1f);
		NowGrantEffect = true;
		yield return new WaitForSeconds(0.5f);
		NowGrantEXP = ItemGrantUpgradeCheckDialog.GetgrantEXP();
		StartNumberEffectGrant();
		yield return new WaitForSeconds(0.2f);
		CharaEXPEffectSingleItem(false);
		ItemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		TotalCutInCount = 0;
		CutInCount = 0;
		ClosedCutInDelegate msg = closedCutIt;
		if (ItemInfo.itemMaster == 1)
		{
			bool isMax = false;
			// isMax is true when the item has reached MaxUpgradeLevel.
			isMax = ((ItemInfo.itemLevel < GoeUpGradeScene.MaxUpgradeLevel) ? false : true);
			QuataTec.ResultType type = QuataTec.ResultType.ResultTypeNum;
			switch (EquipChange.GetItemCategory())
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				type = QuataTec.ResultType.weapon;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				type = QuataTec.ResultType.acce;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				type = QuataTec.ResultType.prince;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				type = QuataTec.ResultType.princeAcce;
				break;
			}
			TotalCutInCount++;
			StartCoroutine(WaitEffectGrantforGrantMasteCutIn(type, msg, isMax));
		}
		// With CharaMaxEXP 100, OldCharaEXP 80 and NowGrantEXP 50, 130 ≥ 100 queues a level-up
		// cut-in, started 0.01 seconds later than a mastery cut-in.
		if (CharaMaxEXP <= OldCharaEXP + NowGrantEXP)
		{
			TotalCutInCount++;
			StartCoroutine(WaitEffectGrantforLevelUpCutIn(msg, 0.51f));
			GoeDynamicStatusManager.Instance.CheckTutorials = true;
		}
		if (TotalCutInCount <= 0)
		{
			StartCoroutine(WaitFinishEffectUpdateParam());
		}
		else
		{
			AllResetFlag = true;
			EquipChange.EquipScene.PetChange.ResetFlag = true;
		}
	}

	/// <summary>
	/// Continuing the example: expToLevelUp is 20, NowGrantEXP becomes 30, start EXP becomes 0, and
	/// the cap is read for the new level.
	/// </summary>
	private void SetCharaEXPDataFromAddLevel()
	{
		NowLevel++;
		int expToLevelUp = CharaMaxEXP - OldCharaEXP;
		NowGrantEXP -= expToLevelUp;
		OldCharaEXP = 0;
		CharaMaxEXP = GoeDataTableManager.Instance.GetIntFromLabel("levelups", NowLevel, "exp_ball_0");
	}

	/// <summary>
	/// Item EXP animates from the old value to old plus granted. For example, 30 + 40 with a
	/// maximum of 120 gives a bar at about 0.58. The colour tweens are reset before they are
	/// enabled so they replay from the start.
	/// </summary>
	private void StartNumberEffectGrant()
	{
		int newExp = OldItemEXP + ItemGrantUpgradeCheckDialog.GetgrantEXP();
		NumberAnimation[2].SetNum(OldItemEXP, newExp, 1f);
		float value = newExp / (float)MaxItemEXP;
		ItemEXPBar.SetHp(value, NorvaLixHpAnimation.AnimeType.EaseOut);
		EXPEffectTweenColor.Reset();
		EXPEffectTweenColor2.Reset();
		EXPEffectTweenColor.enabled = true;
		EXPEffectTweenColor2.enabled = true;
	}

	/// <summary>
	/// Copies the current animated values into the pool counter and both EXP labels. Once all three
	/// animations have stopped it clears NowGrantEffect and, with no cut-ins queued, finishes the
	/// grant.
	/// </summary>
	private void UpdateGrantNumber()
	{
		poolEXPGUI[(int)EquipChange.GetItemCategory()].SetNumber(NumberAnimation[0].GetNowRealVal(), true);
		CharaEXPLabel.text = NumberAnimation[1].GetNowRealVal() + "/" + CharaMaxEXP;
		EXPLabel.text = NumberAnimation[2].GetNowRealVal() + "/" + MaxItemEXP;
		if (!NumberAnimation[0].GetisEffect() && !NumberAnimation[1].GetisEffect() && !NumberAnimation[2].GetisEffect())
		{
			NowGrantEffect = false;
			if (TotalCutInCount <= 0)
			{
				FinishEffectUpdateParam();
			}
		}
	}

	/// <summary>
	/// Passed to every cut-in as its close callback. When the last queued one closes, one level
	/// step is applied. If the remaining EXP still reaches the new cap, the bar is refilled from
	/// empty and another level-up cut-in is queued, which raises TotalCutInCount so this repeats
	/// once per level. Otherwise the grant finishes.
	/// </summary>
	private void closedCutIt()
	{
		CutInCount++;
		if (CutInCount >= TotalCutInCount)
		{
			SetCharaEXPDataFromAddLevel();
			if (CharaMaxEXP <= OldCharaEXP + NowGrantEXP)
			{
				CharaEXPEffectSingleItem(true);
				TotalCutInCount++;
				ClosedCutInDelegate msg = closedCutIt;
				StartCoroutine(WaitEffectGrantforLevelUpCutIn(msg, 0.5f));
				GoeDynamicStatusManager.Instance.CheckTutorials = true;
			}
			else
			{
				FinishEffectUpdateParam();
			}
		}
	}

	/// <summary>
	/// The target is clamped to the cap, so on a level-up the bar stops full. 80 + 50 against a cap
	/// of 100 animates to 100, a fraction of 1.0. _second empties the bar first so each further
	/// level fills it from zero.
	/// </summary>
	private void CharaEXPEffectSingleItem(bool _second)
	{
		Icon.SetLevel(NowLevel);
		int newExp = OldCharaEXP + NowGrantEXP;
		if (CharaMaxEXP <= newExp)
		{
			newExp = CharaMaxEXP;
		}
		NumberAnimation[1].SetNum(OldCharaEXP, newExp, 1f);
		if (_second)
		{
			CharaEXPBar.SetHp(0f, NorvaLixHpAnimation.AnimeType.None);
		}
		float value = newExp / (float)CharaMaxEXP;
		CharaEXPBar.SetHp(value, NorvaLixHpAnimation.AnimeType.EaseOut);
		NowGrantEffect = true;
	}

	/// <summary>
	/// Waits half a second, then starts the mastery cut-in for this item.
	/// </summary>
	private IEnumerator WaitEffectGrantforGrantMasteCutIn(QuataTec.ResultType type, ClosedCutInDelegate msg, bool isMax)
	{
		yield return new WaitForSeconds(0.5f);
		cutInController.startGrantMaster(type, msg, isMax, SelectItemID);
	}

	/// <summary>
	/// Waits the given delay, then shows the level-up cut-in for NowLevel.
	/// </summary>
	private IEnumerator WaitEffectGrantforLevelUpCutIn(ClosedCutInDelegate msg, float _time)
	{
		yield return new WaitForSeconds(_time);
		cutInController.startLevelUp(NowLevel, msg);
	}

	public void EndFffect(int numData)
	{
	}

	private IEnumerator WaitFinishEffectUpdateParam()
	{
		yield return new WaitForSeconds(1f);
		FinishEffectUpdateParam();
	}

	/// <summary>
	/// Saves the current character info to the deck status and refreshes the item list, equipped
	/// status, pool counters, scene status and upgrade achievements. It then redraws the dialog
	/// with _init false, which keeps the existing icon.
	/// </summary>
	private void FinishEffectUpdateParam()
	{
		GoeUserStatusManager.Instance.SetPlayerDeckCharacterStatus(GoeUserStatusManager.Instance.GetPlayerCharacterInfo());
		EquipChange.ReCreateItemListStart();
		EquipChange.UpdateNowEquipItemStatus();
		EquipChange.UpdatePoolEXPGUI();
		EquipChange.EquipScene.UpdateStatus();
		EquipChange.UpdateItemUpGradeAchievement(EquipChange.GetSelectCategory());
		UpdateDialogFunction(false);
	}

	public int GetHavePoolExpVal()
	{
		return HavePoolExpVal;
	}

	/// <summary>
	/// Returns the icon to the pool if one was created.
	/// </summary>
	public void RecyclingIcon()
	{
		if (ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
		}
	}

	/// <summary>
	/// Shared close callback for the OK popups; it ignores the callback type and removes the popup.
	/// </summary>
	private void PopupClose(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	private void Update()
	{
		if (NowGrantEffect)
		{
			UpdateGrantNumber();
		}
	}
}
