/*
 * Drives a timed button that counts down to an unlock time, then switches to another sprite set
 * and spins in repeating bursts. SetTreasureChallengeButton loads the stored unlock time or
 * computes a new one, sets sprite names from the icon_image column, and registers a notification.
 * Update then recomputes the remaining seconds once per real second against endTime. An
 * AchievementIndex of 7 or more skips the countdown, storage and notification, and shows the _e/_f
 * sprites. A tap is passed on with Type and nowCanOpen unless one of the listed manager states
 * blocks it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GoeTreasureChallengeButton : MonoBehaviour
{
	public GoeStageSelectManager sManager;
	public UIImageButton ImageButton;
	public UISprite ButtonBG;
	public UILabel TextLabel;
	public TweenRotation[] tRotation;

	private int tID;
	private int Type;
	private int AchievementIndex;
	private int RemainingOpenTime;
	private float Timer;
	private long endTime;
	private int RotationCount;
	private bool nowCanOpen;
	private string spritename;

	public void SetTreasureChallengeButton(int id, int type, int index)
	{
		tID = id;
		Type = type;
		AchievementIndex = index;
		// The button stays hidden unless SetButtonImage finds tID in the table and shows it again.
		UpdateButtonState(false);
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_treasure_system_datas");
		CheckNextOpenTime(tableData);
		SetButtonImage(tableData);
		Timer = Time.realtimeSinceStartup;
		UpdateRemainingTimeLabel();
		SetLocalNotification();
	}

	private void UpdateButtonState(bool state)
	{
		ImageButton.gameObject.SetActive(state);
		ButtonBG.gameObject.SetActive(state);
		TextLabel.gameObject.SetActive(state);
	}

	private void CheckNextOpenTime(GoeTableData tdata)
	{
		if (AchievementIndex >= 7)
		{
			return;
		}
		DateTime now = GoeGenericFunction.Instance.GetOffsetNowClientTime();
		// A saved end time for this key takes priority, so the countdown continues across reloads;
		// only when none is saved is a new end time computed and stored.
		string stringCrypt = GoeCryptPlayerPrefs.Instance.GetStringCrypt(GetLocalSaveDataKey(), string.Empty);
		if (!string.IsNullOrEmpty(stringCrypt))
		{
			RemainingOpenTime = GoeGenericFunction.Instance.CheckTreasureChallengeAchievementWhetheritCanOpen(stringCrypt, out endTime);
			return;
		}
		int achievementId = tdata.GetIntFromId(tID, "aID" + (AchievementIndex + 1));
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		int waitMinutes = tableData.GetIntFromId(achievementId, "condition1_num_1");
		// The table value is in minutes, but RemainingOpenTime is kept in seconds; e.g. 30 minutes
		// gives 1800, with endTime 1800 s after now.
		RemainingOpenTime = waitMinutes * 60;
		now = now.AddMinutes(waitMinutes);
		endTime = (now.Ticks - 621355968000000000L) / 10000000;
		GoeCryptPlayerPrefs.Instance.SetStringCrypt(GetLocalSaveDataKey(), now.ToString("yyyy/MM/dd HH:mm:ss"));
		GoeCryptPlayerPrefs.Instance.Flash();
	}

	private string GetLocalSaveDataKey()
	{
		string empty = string.Empty;
		// Type 3000 and all other types use separate keys, each suffixed with the selected slot.
		empty = ((Type != 3000) ? ("ltotcnot" + GoeUserStatusManager.Instance.SelectSlot) : ("nutcnot" + GoeUserStatusManager.Instance.SelectSlot));
		return empty;
	}

	private void SetButtonImage(GoeTableData tdata)
	{
		if (tdata == null)
		{
			return;
		}
		if (!tdata.ContainsId(tID))
		{
			return;
		}
		ImageButton.target.atlas = GoeDynamicStatusManager.Instance.TreasureChallengeButtonAtlas;
		spritename = tdata.GetStringFromId(tID, "icon_image");
		UpdateButtonImage();
		UpdateButtonState(true);
	}

	private void UpdateButtonImage()
	{
		UpdateRotationTween(false);
		if (AchievementIndex >= 7)
		{
			ImageButton.target.spriteName = spritename + "_e";
			ImageButton.normalSprite = spritename + "_e";
			ImageButton.hoverSprite = spritename + "_f";
			ImageButton.pressedSprite = spritename + "_f";
		}
		else if (RemainingOpenTime > 0)
		{
			ImageButton.target.spriteName = spritename + "_a";
			ImageButton.normalSprite = spritename + "_a";
			ImageButton.hoverSprite = spritename + "_b";
			ImageButton.pressedSprite = spritename + "_b";
		}
		else if (RemainingOpenTime <= 0)
		{
			UpdateRotationTween(true);
			ImageButton.target.spriteName = spritename + "_c";
			ImageButton.normalSprite = spritename + "_c";
			ImageButton.hoverSprite = spritename + "_d";
			ImageButton.pressedSprite = spritename + "_d";
		}
	}

	private void UpdateRemainingTimeLabel()
	{
		if (AchievementIndex >= 7)
		{
			nowCanOpen = false;
			if (Type == 3000)
			{
				TextLabel.text = GoeDataTableManager.Instance.GetText(2002214);
			}
			else
			{
				TextLabel.text = GoeDataTableManager.Instance.GetText(2002216);
			}
		}
		else if (RemainingOpenTime > 0)
		{
			nowCanOpen = false;
			SetText(RemainingOpenTime);
		}
		else if (RemainingOpenTime <= 0)
		{
			nowCanOpen = true;
			RotationCount = 0;
			UpdateButtonImage();
			if (Type == 3000)
			{
				TextLabel.text = GoeDataTableManager.Instance.GetText(2002215);
			}
			else
			{
				TextLabel.text = GoeDataTableManager.Instance.GetText(2002217);
			}
		}
	}

	private void SetText(int remainingTime)
	{
		// Splits the seconds into hours, mm and ss joined by a separator text; e.g. 3725 gives 1,
		// 02 and 05. Zero or less is shown as 1 second, so the label never shows zero.
		if (remainingTime <= 0)
		{
			remainingTime = 1;
		}
		string empty = string.Empty;
		int hours = remainingTime / 3600;
		remainingTime -= hours * 3600;
		int minutes = remainingTime / 60;
		remainingTime -= minutes * 60;
		string separator = GoeDataTableManager.Instance.GetText(2015034);
		empty = hours + separator + $"{minutes:D2}" + separator + $"{remainingTime:D2}";
		TextLabel.text = empty;
	}

	private void SetLocalNotification()
	{
		if (AchievementIndex >= 7)
		{
			return;
		}
		if (!GoeOptionSettings.Instance.GetNoticeTreasureChallenge())
		{
			return;
		}
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_treasure_system_datas");
		GoeTableData achievementTable = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		int achievementId = tableData.GetIntFromId(tID, "aID" + (AchievementIndex + 1));
		int itemId = achievementTable.GetIntFromId(achievementId, "item_id_1");
		sManager.sMiscellaneous.SetNoticeTreasureChallenge(RemainingOpenTime, itemId);
	}

	private void TapTreasureChallengeButton()
	{
		// Taps are ignored during resume, while the popup slides, while the menu waits, during the
		// four listed stage phases and during the tutorial.
		if (sManager.IsResume)
		{
			return;
		}
		if (sManager.TreasureChallengeSystemPopUp.tPosition.enabled)
		{
			return;
		}
		if (sManager.sMenuController.CheckWaitTap())
		{
			return;
		}
		if (sManager.StagePhase == NorvaLix.STAGE_PHASE.SCENE_MOVE)
		{
			return;
		}
		if (sManager.StagePhase == NorvaLix.STAGE_PHASE.ADD_SCENE)
		{
			return;
		}
		if (sManager.StagePhase == NorvaLix.STAGE_PHASE.OPEN_STAGE)
		{
			return;
		}
		if (sManager.StagePhase == NorvaLix.STAGE_PHASE.GOTO_BATTLE)
		{
			return;
		}
		if (sManager.sTutorialManager.IsTutorial)
		{
			return;
		}
		InitButtonRotation();
		sManager.TreasureChallengeSystemContoller.TapTreasureChallengeButton(Type, nowCanOpen);
	}

	private void UpdateRotationTween(bool _state)
	{
		// Spinning is never allowed while time remains, whatever the caller asks.
		if (_state && RemainingOpenTime > 0)
		{
			_state = false;
		}
		// Requires at least one element; the first tween's transform is snapped back to no
		// rotation before the tweens are toggled.
		tRotation[0].transform.localRotation = Quaternion.identity;
		for (int i = 0; i < tRotation.Length; i++)
		{
			if (_state)
			{
				tRotation[i].Reset();
			}
			tRotation[i].enabled = _state;
		}
	}

	private void EndRotationTween()
	{
		// The first two ends restart the spin after one fixed-update wait. The third waits 2.5 s
		// and resets the count, giving three spins per pause.
		RotationCount++;
		if (RotationCount <= 2)
		{
			UpdateRotationTween(false);
			// Started by name so that InitButtonRotation can stop it with StopCoroutine using the
			// same name.
			StartCoroutine("WaitRotation1");
		}
		else
		{
			UpdateRotationTween(false);
			StartCoroutine("WaitRotation2");
		}
	}

	private IEnumerator WaitRotation1()
	{
		yield return new WaitForFixedUpdate();
		UpdateRotationTween(true);
	}

	private IEnumerator WaitRotation2()
	{
		yield return new WaitForSeconds(2.5f);
		RotationCount = 0;
		UpdateRotationTween(true);
	}

	public void InitButtonRotation()
	{
		tRotation[0].transform.localRotation = Quaternion.identity;
		UpdateRotationTween(false);
		StopCoroutine("WaitRotation1");
		StopCoroutine("WaitRotation2");
	}

	private void Update()
	{
		if (sManager.IsResume)
		{
			return;
		}
		if (AchievementIndex >= 7)
		{
			return;
		}
		if (RemainingOpenTime <= 0)
		{
			return;
		}
		// Uses realtimeSinceStartup, which ignores Time.timeScale. The remaining seconds are
		// recomputed from endTime rather than decremented, so skipped frames cause no drift.
		if (Timer + 1f <= Time.realtimeSinceStartup)
		{
			Timer = Time.realtimeSinceStartup;
			DateTime dateTime = GoeGenericFunction.Instance.GetOffsetNowClientTime();
			long nowSeconds = (dateTime.Ticks - 621355968000000000L) / 10000000;
			RemainingOpenTime = (int)(endTime - nowSeconds);
			// Once this reaches 0, the label update switches to the open state, and later frames
			// return early above.
			if (RemainingOpenTime < 0)
			{
				RemainingOpenTime = 0;
			}
			UpdateRemainingTimeLabel();
		}
	}
}
