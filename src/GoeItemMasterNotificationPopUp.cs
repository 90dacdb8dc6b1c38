/*
 * Shows a stage-select notice whose text is chosen by an ITEM_MASTER_STATE, with buttons to close,
 * go to battle or open the EquipUpGrade menu. SetUpItemMasterNotificationPopUp picks the state
 * from four flags, lays out the popup by user level, fills the text, plays the tween in and opens
 * a mask. Each tap handler is ignored while that tween is still enabled. isTaskflg records whether
 * the notice came from the manager's task list, and that decides whether TapEauipButton removes
 * the task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeItemMasterNotificationPopUp : MonoBehaviour
{
	private const int EquipAndUpgradeTextID = 2002094;

	private const int EquipTextID = 2002186;

	private const int MainTextID = 2002182;

	private const int PrincessTextID = 2002183;

	private const int PlayerTextID = 2002184;

	private const int PrincessAndPlayerID = 2002185;

	public GoeStageSelectManager sManager;

	public TweenPosition mTwwen;

	public GameObject NoticeCheckButton;

	public Transform UIRoot;

	public Transform BG;

	public Transform BGNA;

	public UIPanel Panel;

	public BoxCollider[] bCollider;

	public UILabel Text;

	public UILabel EquipButtonText;

	public UICheckbox NotificationCheck;

	public Vector3[] UIPos;

	public Vector3[] BGScale;

	public Vector3[] BGNAScale;

	private bool isTaskflg;

	/// <summary>
	/// Defaults to BOTH until CheckItemMasterState sets it.
	/// </summary>
	private GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE ItemMasterState = GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.BOTH;

	private void Awake()
	{
		this.DisabledItemMasterNotificationPopUp();
	}

	public void EnabledItemMasterNotificationPopUp()
	{
		base.gameObject.SetActive(true);
		this.Panel.enabled = true;
		for (int i = 0; i < this.bCollider.Length; i++)
		{
			this.bCollider[i].enabled = true;
		}
	}

	public void DisabledItemMasterNotificationPopUp()
	{
		this.Panel.enabled = false;
		for (int i = 0; i < this.bCollider.Length; i++)
		{
			this.bCollider[i].enabled = false;
		}
		base.gameObject.SetActive(false);
	}

	public void SetUpItemMasterNotificationPopUp(bool weapon, bool accse, bool dress, bool prinncessaccse, bool isTask)
	{
		this.isTaskflg = isTask;
		this.CheckItemMasterState(weapon, accse, dress, prinncessaccse);
		// At or above ItemMasterControlOKLevel the notice checkbox is shown and index 1 of UIPos
		// and BGScale is used; below that level the checkbox is hidden and index 0 is used.
		if (GoeUserStatusManager.Instance.GetLevel() >= GoeDynamicStatusManager.Instance.ItemMasterControlOKLevel)
		{
			this.NoticeCheckButton.SetActive(true);
			// The checkbox shows the inverse of the stored setting, checked when
			// GetItemMasterNotice returns false; TapNoticeCheckButton writes it back with the same
			// inversion.
			if (GoeOptionSettings.Instance.GetItemMasterNotice())
			{
				this.NotificationCheck.isChecked = false;
			}
			else
			{
				this.NotificationCheck.isChecked = true;
			}
			this.UIRoot.localPosition = this.UIPos[1];
			this.BG.localScale = this.BGScale[1];
			this.BGNA.localScale = this.BGScale[1];
		}
		else
		{
			this.NoticeCheckButton.SetActive(false);
			this.UIRoot.localPosition = this.UIPos[0];
			this.BG.localScale = this.BGScale[0];
			this.BGNA.localScale = this.BGScale[0];
		}
		this.SetUpText();
		this.sManager.DrawItemMasterNotice = true;
		this.mTwwen.Play(true);
		GoeMaskManager.Instance.OpenMask(GoeMaskManager.MaskType.ItemMasterNoticeMask);
	}

	/// <summary>
	/// weapon or accse set, with neither dress nor prinncessaccse, gives PLAYER_ONLY. dress or
	/// prinncessaccse set, with neither weapon nor accse, gives PRINCESS_ONLY. Anything else gives
	/// BOTH, including all four false or a mix such as weapon and dress.
	/// </summary>
	private void CheckItemMasterState(bool weapon, bool accse, bool dress, bool prinncessaccse)
	{
		if (weapon || accse)
		{
			if (!dress && !prinncessaccse)
			{
				this.ItemMasterState = GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.PLAYER_ONLY;
				return;
			}
		}
		if (!weapon && !accse)
		{
			if (dress || prinncessaccse)
			{
				this.ItemMasterState = GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.PRINCESS_ONLY;
				return;
			}
		}
		this.ItemMasterState = GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.BOTH;
	}

	private void SetUpText()
	{
		// The %s in the main text is replaced by the phrase for the state; BOTH, and any other
		// state, use the combined phrase.
		string text = GoeDataTableManager.Instance.GetText(MainTextID);
		if (this.ItemMasterState == GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.PLAYER_ONLY)
		{
			text = text.Replace("%s", GoeDataTableManager.Instance.GetText(PlayerTextID));
		}
		else if (this.ItemMasterState == GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.PRINCESS_ONLY)
		{
			text = text.Replace("%s", GoeDataTableManager.Instance.GetText(PrincessTextID));
		}
		else
		{
			text = text.Replace("%s", GoeDataTableManager.Instance.GetText(PrincessAndPlayerID));
		}
		this.Text.text = text;
		// From DrawItemUpGradeLevel on, the button shows the equip-and-upgrade text at scale 28;
		// below it, the equip text at scale 30.
		if (GoeUserStatusManager.Instance.GetLevel() >= GoeDynamicStatusManager.Instance.DrawItemUpGradeLevel)
		{
			this.EquipButtonText.text = GoeDataTableManager.Instance.GetText(EquipAndUpgradeTextID);
			this.EquipButtonText.transform.localScale = new Vector3(28f, 28f, 1f);
		}
		else
		{
			this.EquipButtonText.text = GoeDataTableManager.Instance.GetText(EquipTextID);
			this.EquipButtonText.transform.localScale = new Vector3(30f, 30f, 1f);
		}
	}

	public void TapMaskClose()
	{
		if (this.mTwwen.enabled)
		{
			return;
		}
		this.sManager.WaitPosrChangeCurrentDeck = false;
		if (GoeSpecialItemBGMManager.Instance != null)
		{
			GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", false);
		}
		// Closes through the popup controller with false, while TapOKButton first switches to
		// GOTO_BATTLE and passes true.
		this.sManager.sPopUpController.CloseItemMasterNotice(this.isTaskflg, false);
	}

	public void TapOKButton()
	{
		if (this.mTwwen.enabled)
		{
			return;
		}
		this.sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.GOTO_BATTLE, NorvaLix.STAGE_PHASE.GOTO_BATTLE);
		this.sManager.sPopUpController.CloseItemMasterNotice(this.isTaskflg, true);
	}

	private void TapEauipButton()
	{
		if (this.mTwwen.enabled)
		{
			return;
		}
		// Only a task-driven notice drops the manager's head task and returns both phases to
		// SELECT_STAGE.
		if (this.isTaskflg)
		{
			this.sManager.GetTask().RemoveAt(0);
			this.sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
			this.sManager.PopUpPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		}
		this.sManager.DrawItemMasterNotice = false;
		this.sManager.WaitPosrChangeCurrentDeck = false;
		if (this.isTaskflg)
		{
			this.sManager.GotoEquipFromItemMasterNotice = true;
		}
		this.mTwwen.Play(false);
		GoeMaskManager.Instance.CloseMask(GoeMaskManager.MaskType.ItemMasterNoticeMask);
		GoeDynamicStatusManager.Instance.gotoEquipItemMasterState = this.ItemMasterState;
		// NowIndex is stored plus one, so deck index 0 is passed on as 1.
		GoeDynamicStatusManager.Instance.gotoEquipItemMasterDeckIndex = this.sManager.PartyVerification.NowIndex + 1;
		this.sManager.sMenuController.TapMenuButton("EquipUpGrade");
		// The object is deactivated 0.31 seconds after the tween starts playing back.
		base.StartCoroutine(this.WaitCloseItemMasterNoticePopUp());
		if (GoeSpecialItemBGMManager.Instance != null)
		{
			GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", false);
		}
	}

	private IEnumerator WaitCloseItemMasterNoticePopUp()
	{
		yield return new WaitForSeconds(0.31f);
		this.DisabledItemMasterNotificationPopUp();
		yield break;
	}

	/// <summary>
	/// Stores the inverse of the checkbox: checked stores false, unchecked stores true.
	/// </summary>
	private void TapNoticeCheckButton()
	{
		if (this.NotificationCheck.isChecked)
		{
			GoeOptionSettings.Instance.SetItemMasterNotice(false);
		}
		else
		{
			GoeOptionSettings.Instance.SetItemMasterNotice(true);
		}
	}

	public enum ITEM_MASTER_STATE
	{
		PLAYER_ONLY,
		PRINCESS_ONLY,
		BOTH,
		NONE
	}
}
