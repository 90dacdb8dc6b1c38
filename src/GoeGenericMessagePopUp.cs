/*
 * Runs a short queue of tutorial and unlock popups on the stage-select screen, chosen by
 * AchievementID. StartGenericMessage fills the Task list from AchievementID, and NextTask shows
 * the panel for the head entry by filling its labels and playing one of four TweenPosition entries
 * forward. A tap handler plays that tween back and starts WaitPopUpClose, which after 0.3 seconds
 * drops the head entry and dispatches the next one, until CLOSE hides the popup and hands control
 * to the stage-select manager. Taps are ignored while any of the four tweens is still enabled, and
 * ChangeSene carries the Yes/No answer into that final hand-off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeGenericMessagePopUp : MonoBehaviour
{
	public GoeStageSelectManager sManager;

	public TweenPosition[] tPosition;

	public UILabel ClearTitle;

	public UILabel ClearText;

	public UILabel TitleLabel;

	public UILabel MessageLabel;

	public UILabel YesNoTitleLabel;

	public UILabel YesNoMessageLabel;

	public UILabel MenuOpenTitleLabel;

	public UILabel MenuOpenMessageLabel;

	public UIPanel[] Panel;

	public BoxCollider[] bCollider;

	public int AchievementID;

	/// <summary>
	/// Reset to 0 by StartGenericMessage and incremented each time WaitPopUpClose advances the
	/// queue.
	/// </summary>
	private int TaskStep;

	/// <summary>
	/// Answer from the Yes/No panel: true after Yes, false after No; CloseMessage passes it to the
	/// tutorial manager and then resets it to false.
	/// </summary>
	private bool ChangeSene;

	/// <summary>
	/// Set by CheckTutorialSkipSecond so that the Yes/No buttons go to
	/// WaitSecondTutorialSkipPopUpClose instead of the Task queue; that coroutine clears it
	/// straight away.
	/// </summary>
	private bool SecondTutorialSkip;

	/// <summary>
	/// Queue of panels to show; index 0 is the one on screen, and WaitPopUpClose removes it before
	/// dispatching the next.
	/// </summary>
	private List<GoeGenericMessagePopUp.POPUP_TYPE> Task = new List<GoeGenericMessagePopUp.POPUP_TYPE>();

	private void Awake()
	{
		// Clearing and hiding at load leaves the popup inactive until EnabledGenericMessagePopUp
		// is called.
		this.Task.Clear();
		this.DisabledGenericMessageOpenPopUp();
	}

	public void EnabledGenericMessagePopUp()
	{
		// The object is activated before its panels and colliders are enabled, and
		// DisabledGenericMessageOpenPopUp undoes the same steps in reverse order.
		base.gameObject.SetActiveRecursively(true);
		for (int i = 0; i < this.Panel.Length; i++)
		{
			this.Panel[i].enabled = true;
		}
		for (int j = 0; j < this.bCollider.Length; j++)
		{
			this.bCollider[j].enabled = true;
		}
	}

	public void DisabledGenericMessageOpenPopUp()
	{
		for (int i = 0; i < this.Panel.Length; i++)
		{
			this.Panel[i].enabled = false;
		}
		for (int j = 0; j < this.bCollider.Length; j++)
		{
			this.bCollider[j].enabled = false;
		}
		base.gameObject.SetActiveRecursively(false);
	}

	public void StartGenericMessage()
	{
		// Clearing the queue and step count first keeps a restart from inheriting entries left
		// over from an earlier run.
		this.Task.Clear();
		this.TaskStep = 0;
		this.CheckMenuOpenAchievement();
		this.NextTask();
	}

	/// <summary>
	/// Builds the Task sequence for the current AchievementID, and every sequence ends in CLOSE.
	/// Example: FinishTutorial gives MESSAGE, MENUOPEN, CLOSE, so two panels on tPosition[1] are
	/// each dismissed with OK before CloseMessage sends the finish call. AchievementID must match
	/// one of these branches, because NextTask reads Task[0] and an empty list throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private void CheckMenuOpenAchievement()
	{
		if (this.AchievementID == GoeStageSelectTutorialManager.SlotOpenAchievement)
		{
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.CLEAR);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.MENUOPEN);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.MESSAGE);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.CLOSE);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.gotoEquipTutorial)
		{
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.MESSAGE);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.CLOSE);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.FinishTutorial)
		{
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.MESSAGE);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.MENUOPEN);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.CLOSE);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.MemberUpGrade || this.AchievementID == GoeStageSelectTutorialManager.SkillUpGrade || this.AchievementID == GoeStageSelectTutorialManager.ItemUpGrade || this.AchievementID == GoeStageSelectTutorialManager.MemberEquip || this.AchievementID == GoeStageSelectTutorialManager.SearchSupporter)
		{
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.YESNO);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.CLOSE);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.ItemMixed)
		{
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.MENUOPEN_OK);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.CLOSE);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.TutorialSkip)
		{
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.YESNO);
			this.Task.Add(GoeGenericMessagePopUp.POPUP_TYPE.CLOSE);
		}
	}

	/// <summary>
	/// Shows the panel for the head of the queue without removing the entry; WaitPopUpClose removes
	/// it after the panel closes. CloseMessage does not call back here, so the queue stops at
	/// CLOSE.
	/// </summary>
	private void NextTask()
	{
		switch (this.Task[0])
		{
		case GoeGenericMessagePopUp.POPUP_TYPE.CLEAR:
			this.UpdateClearPopUp();
			break;
		case GoeGenericMessagePopUp.POPUP_TYPE.MENUOPEN:
			this.UpdateMenuOpen();
			break;
		case GoeGenericMessagePopUp.POPUP_TYPE.MESSAGE:
			this.UpdateMessage();
			break;
		case GoeGenericMessagePopUp.POPUP_TYPE.YESNO:
			this.UpdateYesNo();
			break;
		case GoeGenericMessagePopUp.POPUP_TYPE.MENUOPEN_OK:
			this.UpdateMenuOpneOK();
			break;
		case GoeGenericMessagePopUp.POPUP_TYPE.CLOSE:
			this.CloseMessage();
			break;
		}
	}

	private void UpdateClearPopUp()
	{
		this.ClearTitle.text = string.Empty;
		this.ClearTitle.text = string.Empty;
		// Any %d in the clear text is replaced by GetMenuOpenLevel with the level tied to the
		// current AchievementID.
		this.ClearTitle.text = GoeDataTableManager.Instance.GetText(2011001);
		string str = GoeDataTableManager.Instance.GetText(2002132);
		str = this.GetMenuOpenLevel(str);
		this.ClearText.text = str;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_016", 1f, 1f);
		// tPosition[0] is the clear panel, which TapClearOkButton closes.
		this.tPosition[0].Play(true);
	}

	private void UpdateMenuOpen()
	{
		this.TitleLabel.text = string.Empty;
		this.MessageLabel.text = string.Empty;
		// Only SlotOpenAchievement and FinishTutorial set text here; any other ID leaves both
		// labels empty, as cleared above.
		if (this.AchievementID == GoeStageSelectTutorialManager.SlotOpenAchievement)
		{
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(2002138);
			this.MessageLabel.text = GoeDataTableManager.Instance.GetText(2002139);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.FinishTutorial)
		{
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(2002154);
			this.MessageLabel.text = GoeDataTableManager.Instance.GetText(2002155);
		}
		// MENUOPEN and MESSAGE share the tPosition[1] panel and its labels, so TapOKButton closes
		// both.
		this.tPosition[1].Play(true);
	}

	private void UpdateMessage()
	{
		this.TitleLabel.text = string.Empty;
		this.MessageLabel.text = string.Empty;
		if (this.AchievementID == GoeStageSelectTutorialManager.SlotOpenAchievement)
		{
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(2002140);
			this.MessageLabel.text = GoeDataTableManager.Instance.GetText(2002141);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.gotoEquipTutorial)
		{
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(2002144);
			this.MessageLabel.text = GoeDataTableManager.Instance.GetText(2002145);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.FinishTutorial)
		{
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(2002152);
			this.MessageLabel.text = GoeDataTableManager.Instance.GetText(2002153);
		}
		this.tPosition[1].Play(true);
	}

	private void UpdateYesNo()
	{
		this.YesNoTitleLabel.text = string.Empty;
		this.YesNoMessageLabel.text = string.Empty;
		// TutorialSkip has its own title text; every other ID here shares one title and differs
		// only in the message.
		if (this.AchievementID == GoeStageSelectTutorialManager.MemberUpGrade)
		{
			this.YesNoTitleLabel.text = GoeDataTableManager.Instance.GetText(2002154);
			this.YesNoMessageLabel.text = GoeDataTableManager.Instance.GetText(2002156);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.SkillUpGrade)
		{
			this.YesNoTitleLabel.text = GoeDataTableManager.Instance.GetText(2002154);
			this.YesNoMessageLabel.text = GoeDataTableManager.Instance.GetText(2002157);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.ItemUpGrade)
		{
			this.YesNoTitleLabel.text = GoeDataTableManager.Instance.GetText(2002154);
			this.YesNoMessageLabel.text = GoeDataTableManager.Instance.GetText(2002158);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.MemberEquip)
		{
			this.YesNoTitleLabel.text = GoeDataTableManager.Instance.GetText(2002154);
			this.YesNoMessageLabel.text = GoeDataTableManager.Instance.GetText(2002160);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.TutorialSkip)
		{
			this.YesNoTitleLabel.text = GoeDataTableManager.Instance.GetText(2002161);
			this.YesNoMessageLabel.text = GoeDataTableManager.Instance.GetText(2002162);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.SearchSupporter)
		{
			this.YesNoTitleLabel.text = GoeDataTableManager.Instance.GetText(2002154);
			this.YesNoMessageLabel.text = GoeDataTableManager.Instance.GetText(2002191);
		}
		// tPosition[2] is the Yes/No panel, which TapYesButton and TapNOButton close.
		this.tPosition[2].Play(true);
	}

	private void UpdateMenuOpneOK()
	{
		this.MenuOpenTitleLabel.text = string.Empty;
		this.MenuOpenMessageLabel.text = string.Empty;
		// Only ItemMixed fills these labels; the tPosition[3] panel is closed by
		// TapMenuOpenButton.
		if (this.AchievementID == GoeStageSelectTutorialManager.ItemMixed)
		{
			this.MenuOpenTitleLabel.text = GoeDataTableManager.Instance.GetText(2002154);
			this.MenuOpenMessageLabel.text = GoeDataTableManager.Instance.GetText(2002159);
		}
		this.tPosition[3].Play(true);
	}

	private void CloseMessage()
	{
		// Hides the popup before handing control to the manager call chosen by AchievementID; the
		// tutorial calls receive ChangeSene, the Yes/No answer.
		this.DisabledGenericMessageOpenPopUp();
		if (this.AchievementID == GoeStageSelectTutorialManager.SlotOpenAchievement)
		{
			this.sManager.sController.CheckNextStageEffect();
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.gotoEquipTutorial)
		{
			// gotoEquipTutorial resets PopUpPhase to NONE before opening the EquipUpGrade menu
			// through the menu controller.
			this.sManager.PopUpPhase = NorvaLix.STAGE_PHASE.NONE;
			this.sManager.sMenuController.TapMenuButton("EquipUpGrade");
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.FinishTutorial)
		{
			this.sManager.sTutorialManager.SendFinishTutorial();
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.MemberUpGrade)
		{
			this.sManager.sTutorialManager.SendFinishTutorial(NorvaLix.TutorialsType2.MemberUpgrade, this.ChangeSene);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.SkillUpGrade)
		{
			this.sManager.sTutorialManager.SendFinishTutorial(NorvaLix.TutorialsType2.SkillUpgrade, this.ChangeSene);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.ItemUpGrade)
		{
			this.sManager.sTutorialManager.SendFinishTutorial(NorvaLix.TutorialsType2.ItemUpgrade, this.ChangeSene);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.ItemMixed)
		{
			this.sManager.sTutorialManager.GotoItemMixed();
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.MemberEquip)
		{
			this.sManager.sTutorialManager.SendFinishTutorial(NorvaLix.TutorialsType2.MemberEquip, this.ChangeSene);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.TutorialSkip)
		{
			this.sManager.sTutorialManager.CheckSkipTutorial(this.ChangeSene);
		}
		else if (this.AchievementID == GoeStageSelectTutorialManager.SearchSupporter)
		{
			this.sManager.sTutorialManager.SendFinishTutorial(NorvaLix.TutorialsType2.SearchSupporter, this.ChangeSene);
		}
		// Resetting here keeps a Yes answer from carrying into the next popup run.
		this.ChangeSene = false;
	}

	/// <summary>
	/// Replaces every %d in str with a value tied to AchievementID: a fixed "4" for
	/// SlotOpenAchievement, a GoeDynamicStatusManager level for the listed IDs, and "0" for
	/// anything else. Example: with ItemUpGrade and DrawItemUpGradeLevel 12, "Lv %d" becomes "Lv
	/// 12".
	/// </summary>
	private string GetMenuOpenLevel(string str)
	{
		if (this.AchievementID == GoeStageSelectTutorialManager.SlotOpenAchievement)
		{
			return str.Replace("%d", "4");
		}
		if (this.AchievementID == GoeStageSelectTutorialManager.MemberUpGrade)
		{
			return str.Replace("%d", GoeDynamicStatusManager.Instance.DrawNPCUpGradeLevel.ToString());
		}
		if (this.AchievementID == GoeStageSelectTutorialManager.SkillUpGrade)
		{
			return str.Replace("%d", GoeDynamicStatusManager.Instance.DrawSkillUpGradeLevel.ToString());
		}
		if (this.AchievementID == GoeStageSelectTutorialManager.ItemUpGrade)
		{
			return str.Replace("%d", GoeDynamicStatusManager.Instance.DrawItemUpGradeLevel.ToString());
		}
		if (this.AchievementID == GoeStageSelectTutorialManager.ItemMixed)
		{
			return str.Replace("%d", GoeDynamicStatusManager.Instance.ItemMixedLevel.ToString());
		}
		if (this.AchievementID == GoeStageSelectTutorialManager.MemberEquip)
		{
			return str.Replace("%d", GoeDynamicStatusManager.Instance.NPCEquipChangeLevel.ToString());
		}
		if (this.AchievementID == GoeStageSelectTutorialManager.SearchSupporter)
		{
			return str.Replace("%d", GoeDynamicStatusManager.Instance.StartSearchLevel.ToString());
		}
		return str.Replace("%d", "0");
	}

	/// <summary>
	/// Ignored while any of the four tweens is still enabled, so a tap during an open or close
	/// animation cannot start a second WaitPopUpClose and remove an extra queue entry.
	/// </summary>
	private void TapClearOkButton()
	{
		if (this.tPosition[0].enabled)
		{
			return;
		}
		if (this.tPosition[1].enabled)
		{
			return;
		}
		if (this.tPosition[2].enabled)
		{
			return;
		}
		if (this.tPosition[3].enabled)
		{
			return;
		}
		this.tPosition[0].Play(false);
		base.StartCoroutine(this.WaitPopUpClose());
	}

	/// <summary>
	/// Closes the shared MESSAGE/MENUOPEN panel, with the same guard as TapClearOkButton.
	/// </summary>
	private void TapOKButton()
	{
		if (this.tPosition[0].enabled)
		{
			return;
		}
		if (this.tPosition[1].enabled)
		{
			return;
		}
		if (this.tPosition[2].enabled)
		{
			return;
		}
		if (this.tPosition[3].enabled)
		{
			return;
		}
		this.tPosition[1].Play(false);
		base.StartCoroutine(this.WaitPopUpClose());
	}

	private void TapYesButton()
	{
		if (this.tPosition[0].enabled)
		{
			return;
		}
		if (this.tPosition[1].enabled)
		{
			return;
		}
		if (this.tPosition[2].enabled)
		{
			return;
		}
		if (this.tPosition[3].enabled)
		{
			return;
		}
		// Yes records ChangeSene as true. When SecondTutorialSkip is set, the Task queue is
		// bypassed and WaitSecondTutorialSkipPopUpClose receives true.
		this.ChangeSene = true;
		this.tPosition[2].Play(false);
		if (!this.SecondTutorialSkip)
		{
			base.StartCoroutine(this.WaitPopUpClose());
		}
		else
		{
			base.StartCoroutine(this.WaitSecondTutorialSkipPopUpClose(true));
		}
	}

	private void TapNOButton()
	{
		if (this.tPosition[0].enabled)
		{
			return;
		}
		if (this.tPosition[1].enabled)
		{
			return;
		}
		if (this.tPosition[2].enabled)
		{
			return;
		}
		if (this.tPosition[3].enabled)
		{
			return;
		}
		// No records ChangeSene as false and otherwise takes the same paths as TapYesButton.
		this.ChangeSene = false;
		this.tPosition[2].Play(false);
		if (!this.SecondTutorialSkip)
		{
			base.StartCoroutine(this.WaitPopUpClose());
		}
		else
		{
			base.StartCoroutine(this.WaitSecondTutorialSkipPopUpClose(false));
		}
	}

	/// <summary>
	/// Calls SetWaitTapBackKey on the menu controller first. After 0.3 seconds it removes the head
	/// entry and lets NextTask show the next one, so the sequence advances one entry per accepted
	/// tap.
	/// </summary>
	private IEnumerator WaitPopUpClose()
	{
		this.sManager.sMenuController.SetWaitTapBackKey();
		yield return new WaitForSeconds(0.3f);
		this.TaskStep++;
		this.Task.RemoveAt(0);
		this.NextTask();
		yield break;
	}

	/// <summary>
	/// Closes the tPosition[3] panel used by MENUOPEN_OK and advances the queue.
	/// </summary>
	public void TapMenuOpenButton()
	{
		if (this.tPosition[0].enabled)
		{
			return;
		}
		if (this.tPosition[1].enabled)
		{
			return;
		}
		if (this.tPosition[2].enabled)
		{
			return;
		}
		if (this.tPosition[3].enabled)
		{
			return;
		}
		this.tPosition[3].Play(false);
		base.StartCoroutine(this.WaitPopUpClose());
	}

	/// <summary>
	/// Finds the panel on screen by checking which tween's transform sits at local y 0, testing
	/// panels 0 to 3 in order, and routes to that panel's button. On the Yes/No panel the back key
	/// counts as No. If no panel sits exactly at 0, nothing happens.
	/// </summary>
	public void TapBackKey()
	{
		if (this.tPosition[0].transform.localPosition.y == 0f)
		{
			this.TapClearOkButton();
		}
		else if (this.tPosition[1].transform.localPosition.y == 0f)
		{
			this.TapOKButton();
		}
		else if (this.tPosition[2].transform.localPosition.y == 0f)
		{
			this.TapNOButton();
		}
		else if (this.tPosition[3].transform.localPosition.y == 0f)
		{
			this.TapMenuOpenButton();
		}
	}

	/// <summary>
	/// Opens the Yes/No panel directly with the TutorialSkip title, without building a Task queue.
	/// SecondTutorialSkip makes the Yes/No buttons end in WaitSecondTutorialSkipPopUpClose.
	/// </summary>
	public void CheckTutorialSkipSecond()
	{
		this.EnabledGenericMessagePopUp();
		this.SecondTutorialSkip = true;
		this.YesNoTitleLabel.text = GoeDataTableManager.Instance.GetText(2002161);
		this.YesNoMessageLabel.text = GoeDataTableManager.Instance.GetText(2002163);
		this.tPosition[2].Play(true);
	}

	/// <summary>
	/// Clears SecondTutorialSkip first so later Yes/No taps use the normal queue, then waits 0.3
	/// seconds and hides the popup. Yes calls CheckSecondSkipTutorial. No points the manager's
	/// GenericMessagePopUp at TutorialSkip, sets the GENERIC_MESSAGE phase task and calls
	/// CheckEffectCount.
	/// </summary>
	private IEnumerator WaitSecondTutorialSkipPopUpClose(bool _skip)
	{
		this.SecondTutorialSkip = false;
		yield return new WaitForSeconds(0.3f);
		this.DisabledGenericMessageOpenPopUp();
		if (_skip)
		{
			this.sManager.sTutorialManager.CheckSecondSkipTutorial();
		}
		else
		{
			this.sManager.GenericMessagePopUp.AchievementID = GoeStageSelectTutorialManager.TutorialSkip;
			this.sManager.SetTask(NorvaLix.STAGE_PHASE.GENERIC_MESSAGE);
			this.sManager.sController.CheckEffectCount();
		}
		yield break;
	}

	/// <summary>
	/// Kinds of Task entry: NextTask maps each one to its Update method, and maps CLOSE to
	/// CloseMessage.
	/// </summary>
	private enum POPUP_TYPE
	{
		CLEAR,
		MENUOPEN,
		MESSAGE,
		YESNO,
		MENUOPEN_OK,
		CLOSE
	}
}
