/*
 * Drives one stage icon on an event world map. SetIcon stores the stage ID, type and time limit,
 * reads the event data, and then fills in the stage clear percent, the drop item collection
 * percent, the remaining time, the New and Clear markers and the target marker. Both percent
 * methods and SetTargetIcon gather drop item IDs through CheckAllDropItemID. SetIcon subscribes
 * TimerUpdateEvent to the stage select manager's timer event and OnDestroy removes it; each tick
 * recomputes TimeLimit in minutes and redraws it through SetText. PressEvenstStageIcon records a
 * time, and TapEvenstStageIcon acts only when it follows within JudgeTapSecond.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoeEventStageIcon : MonoBehaviour
{
	private GoeEventStageList EventStageList;

	public TweenScale tScale;

	public UIDragObject DragObject;

	public UISprite Icon;

	public UISprite New;

	public UISprite Clear;

	public UnityEngine.BoxCollider bCollider;

	public UILabel StagePercent;

	public UILabel DropItemPercent;

	public UILabel rTime;

	public UILabel Ato;

	public UILabel TimeUnit;

	public UILabel StageUnit;

	public UILabel DropItemUnit;

	public UILabel TimeHyphen;

	public UILabel StageHyphen;

	public UILabel DropItemHyphen;

	public UISprite PlayTimeLimitClockIcon;

	public UISprite TargetIconBg;

	public GameObject TargetIcon;

	/// <summary>
	/// Label positions chosen by SetText: HourPos for hours, DayMinPos for days and minutes.
	/// </summary>
	private Vector3 HourPos = new Vector3(70f, 29f, 0f);

	private Vector3 DayMinPos = new Vector3(82f, 29f, 0f);

	private int sID;

	private int sType;

	/// <summary>
	/// Remaining time in minutes shown by rTime; SetText clamps negative values to 0.
	/// </summary>
	private int TimeLimit;

	/// <summary>
	/// Stays 0 when no clear data is found; SetDrawNewState and SetClearDrawState read it, so they
	/// must run after SetStageMissionClearPercent.
	/// </summary>
	private int MissionClearPercnt;

	/// <summary>
	/// -1 means no drop items were listed, which SetClearDrawState treats the same as 100.
	/// </summary>
	private int GetDropItemPercent;

	/// <summary>
	/// Unix seconds taken when the limit was last set; the timer counts elapsed minutes from here.
	/// </summary>
	private int StartTime;

	private int StartLimit;

	private int SecondTime;

	private string EndTime = string.Empty;

	private int MaxTime;

	private bool isUpdate;

	/// <summary>
	/// -1 means no pending press; it is set on press and reset to -1 when a tap is accepted.
	/// </summary>
	private float TapStartTime = -1f;

	public float JudgeTapSecond = 0.5f;

	private void OnDestroy()
	{
		GoeStageSelectManager.TimerUpdateEvent -= TimerUpdateEvent;
	}

	public void UpdateColliderEnabled(bool _state)
	{
		bCollider.enabled = _state;
	}

	public void SetIcon(int _id, GoeEventStageList _scr, int type, int timeLimit)
	{
		// Order matters: ReduceFromRemainingTime needs sType, EndTime and MaxTime, and the New and
		// Clear states read the percentages set just before them.
		MissionClearPercnt = 0;
		GetDropItemPercent = 0;
		EventStageList = _scr;
		GoeEventStageIconManager.Instance.ApplyIcon(Icon, _id);
		// Dragging the icon moves the list's Offset transform.
		DragObject.target = EventStageList.Offset.transform;
		sID = _id;
		sType = type;
		SecondTime = 0;
		Hashtable eventStageData = GoeGenericFunction.Instance.GetEventStageData(sID);
		if (eventStageData != null && eventStageData.ContainsKey("second_time"))
		{
			SecondTime = (int)eventStageData["second_time"];
		}
		if (eventStageData != null && eventStageData.ContainsKey("event_playtime"))
		{
			MaxTime = (int)eventStageData["event_playtime"];
		}
		if (eventStageData != null && eventStageData.ContainsKey("end_time"))
		{
			EndTime = (string)eventStageData["end_time"];
		}
		// Unix time in whole seconds: .NET ticks counted from the Unix epoch, divided by
		// 10,000,000 ticks per second.
		StartTime = (int)((GoeGenericFunction.Instance.GetOffsetNowClientTime().Ticks - 621355968000000000L) / 10000000);
		TimeLimit = ReduceFromRemainingTime(timeLimit);
		StartLimit = TimeLimit;
		SetStageMissionClearPercent();
		SetDropItemGetPersent();
		SetRemainingTime();
		SetDrawNewState();
		SetClearDrawState();
		// When the user's target item drops here, the target marker replaces the New and Clear
		// markers.
		if (SetTargetIcon())
		{
			DisableNewAndClear();
		}
		GoeStageSelectManager.TimerUpdateEvent += TimerUpdateEvent;
	}

	/// <summary>
	/// Type 4 returns the limit unchanged. Type 14 takes the end-time check result when that check
	/// succeeds, and otherwise keeps the limit unless SecondTime is 1. All other cases subtract the
	/// whole minutes elapsed since WorldMapInitStartTime; e.g. a limit of 120 with 150 seconds
	/// elapsed gives 120 - 2 = 118.
	/// </summary>
	private int ReduceFromRemainingTime(int RemainingTime)
	{
		if (sType == 4)
		{
			return RemainingTime;
		}
		if (sType == 14)
		{
			int value = 0;
			if (GoeGenericFunction.Instance.CheckDifferenceEndTimeAndNowTime(EndTime, MaxTime, out value))
			{
				RemainingTime = value;
				return RemainingTime;
			}
			if (SecondTime != 1)
			{
				return RemainingTime;
			}
		}
		int initSeconds = (int)((EventStageList.sManager.WorldMapInitStartTime.Ticks - 621355968000000000L) / 10000000);
		int minutes = (StartTime - initSeconds) / 60;
		RemainingTime -= minutes;
		return RemainingTime;
	}

	/// <summary>
	/// Starts with a hyphen and replaces it only when a percent is found.
	/// </summary>
	private void SetStageMissionClearPercent()
	{
		StagePercent.enabled = false;
		StageUnit.enabled = false;
		StageHyphen.enabled = true;
		// For area IDs below StartEventStageID, averages the clear percent over stage IDs
		// sID*100+1 to sID*100+stage_num; e.g. area 3 with two stages reads 301 and 302, and
		// values of 100 and 50 give 75.
		if (sID < GoeUserStatusManager.Instance.StartEventStageID)
		{
			int stageNum = GoeDataTableManager.Instance.GetIntFromLabel("areadata", sID, "stage_num");
			int percentTotal = 0;
			for (int i = 1; i <= stageNum; i++)
			{
				StageStatusClass.StageStatusStr stageClearData = GoeUserStatusManager.Instance.GetStageClearData(sID * 100 + i);
				if (stageClearData == null)
				{
					// A single stage without clear data leaves the hyphen and keeps
					// MissionClearPercnt at 0.
					return;
				}
				percentTotal += stageClearData.ClearPercent;
			}
			int clearPercent = percentTotal / stageNum;
			UpdateStagePercent(clearPercent);
			MissionClearPercnt = clearPercent;
			return;
		}
		StageStatusClass.StageStatusStr stageClearData2 = GoeUserStatusManager.Instance.GetStageClearData(sID);
		if (stageClearData2 == null)
		{
			return;
		}
		// Stage 14000 and guerrilla boss notification stages keep the hyphen.
		if (sID == 14000)
		{
			return;
		}
		if (GoeDynamicStatusManager.Instance.GuerrillaBossNotificationStageID.IndexOf(sID) != -1)
		{
			return;
		}
		UpdateStagePercent(stageClearData2.ClearPercent);
		MissionClearPercnt = stageClearData2.ClearPercent;
	}

	private void UpdateStagePercent(int val)
	{
		StagePercent.text = val.ToString();
		StagePercent.enabled = true;
		StageUnit.enabled = true;
		StageHyphen.enabled = false;
		if (val >= 100)
		{
			StagePercent.color = Color.yellow;
			StageUnit.color = Color.yellow;
		}
		else
		{
			StagePercent.color = Color.white;
			StageUnit.color = Color.white;
		}
	}

	/// <summary>
	/// Adds the IDs in columns item_id_1 up to DropItemListMaxNum of row dataID to idList without
	/// duplicates, stopping at the first 0. It returns false and adds nothing when the row is
	/// missing, when dflg is not 1, or when battle type 2 or 3 is not open. For type 3, dataID /
	/// 100 strips the two-digit type suffix and leaves the stage ID.
	/// </summary>
	private bool CheckAllDropItemID(GoeTableData sdata, int dataID, List<int> idList, int battletype)
	{
		if (!sdata.ContainsId(dataID))
		{
			return false;
		}
		if (battletype == 2 && GoeDynamicStatusManager.Instance.OpenSurvivalBattle.IndexOf(sID) == -1)
		{
			return false;
		}
		if (battletype == 3 && GoeDynamicStatusManager.Instance.OpenUltimateBattle.IndexOf(dataID / 100) == -1)
		{
			return false;
		}
		int dropFlag = sdata.GetIntFromId(dataID, "dflg");
		if (dropFlag != 1)
		{
			return false;
		}
		for (int i = 1; i <= GoeDynamicStatusManager.Instance.DropItemListMaxNum; i++)
		{
			int itemId = sdata.GetIntFromId(dataID, "item_id_" + i);
			if (itemId != 0)
			{
				if (idList.IndexOf(itemId) == -1)
				{
					idList.Add(itemId);
				}
				continue;
			}
			break;
		}
		return true;
	}

	public void SetDropItemGetPersent()
	{
		DropItemPercent.enabled = false;
		DropItemUnit.enabled = false;
		DropItemHyphen.enabled = true;
		GetDropItemPercent = -1;
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("world_map_drop_item_list");
		int gotCount = 0;
		List<int> list = new List<int>();
		list.Clear();
		// Gathers drop items for battle types 1 to 3, once per stage row for normal areas and once
		// per type for event stages.
		for (int i = 1; i <= 3; i++)
		{
			if (sID < GoeUserStatusManager.Instance.StartEventStageID)
			{
				GoeTableData areaTable = GoeDataTableManager.Instance.GetTableData("areadata");
				int stageNum = areaTable.GetIntFromId(sID, "stage_num");
				for (int j = 1; j <= stageNum; j++)
				{
					// e.g. area 3, stage 2, type 1 gives (300 + 2) * 100 + 1 = 30201.
					int dataID = (sID * 100 + j) * 100 + i;
					CheckAllDropItemID(tableData, dataID, list, i);
				}
			}
			else
			{
				int dataID2 = sID * 100 + i;
				CheckAllDropItemID(tableData, dataID2, list, i);
			}
		}
		// With no listed items, the hyphen stays and GetDropItemPercent stays -1.
		if (list.Count <= 0)
		{
			return;
		}
		for (int k = 0; k < list.Count; k++)
		{
			GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(list[k]);
			if (itemInfo != null)
			{
				// Counts the listed items that the user owns, meaning GetItemInfo returns
				// non-null.
				gotCount++;
			}
		}
		int val = 0;
		if (gotCount > 0)
		{
			// Owned share truncated to a whole percent; e.g. 2 of 3 items gives 66.
			float percent = gotCount / (float)list.Count * 100f;
			val = (int)percent;
		}
		DropItemPercent.text = val.ToString();
		DropItemPercent.enabled = true;
		DropItemUnit.enabled = true;
		DropItemHyphen.enabled = false;
		if (val >= 100)
		{
			DropItemPercent.color = Color.yellow;
			DropItemUnit.color = Color.yellow;
		}
		else
		{
			DropItemPercent.color = Color.white;
			DropItemUnit.color = Color.white;
		}
		GetDropItemPercent = val;
	}

	/// <summary>
	/// Hides the time and turns off timer updates unless the stage passes every check below. It
	/// also resets StartTime, so ticks count from this call.
	/// </summary>
	private void SetRemainingTime()
	{
		rTime.enabled = false;
		Ato.enabled = false;
		TimeUnit.enabled = false;
		TimeHyphen.enabled = true;
		isUpdate = false;
		StartTime = (int)((GoeGenericFunction.Instance.GetOffsetNowClientTime().Ticks - 621355968000000000L) / 10000000);
		if (sID < GoeUserStatusManager.Instance.StartEventStageID)
		{
			return;
		}
		if (sID == 14000)
		{
			return;
		}
		if (sType == 2 && sID >= EventStageList.sManager.PreViewStageDefaultIDMini && sID <= EventStageList.sManager.PreViewStageDefaultIDMax)
		{
			return;
		}
		if (!GoeGenericFunction.Instance.CheckThereIsARankStageCasinoExcl(sType))
		{
			return;
		}
		rTime.enabled = true;
		Ato.enabled = true;
		TimeUnit.enabled = true;
		TimeHyphen.enabled = false;
		isUpdate = true;
		SetText();
		// Type 14 is drawn in green with the clock icon; other types are drawn in white without
		// it.
		if (sType == 14)
		{
			Ato.color = Color.green;
			TimeUnit.color = Color.green;
			rTime.color = Color.green;
			PlayTimeLimitClockIcon.enabled = true;
		}
		else
		{
			Ato.color = Color.white;
			TimeUnit.color = Color.white;
			rTime.color = Color.white;
			PlayTimeLimitClockIcon.enabled = false;
		}
	}

	/// <summary>
	/// Shows the largest whole unit. Type 4 always uses minutes; otherwise 1440 or more minutes
	/// shows days, 60 or more shows hours, and anything less shows minutes. For example, 3000 shows
	/// 2 days and 90 shows 1 hour.
	/// </summary>
	private void SetText()
	{
		if (TimeLimit < 0)
		{
			TimeLimit = 0;
		}
		if (sType == 4)
		{
			rTime.text = TimeLimit.ToString();
			TimeUnit.text = GoeDataTableManager.Instance.GetText(GoeGenericFunction.MinuteTextID);
			rTime.transform.localPosition = DayMinPos;
		}
		else if (TimeLimit >= 1440)
		{
			int days = TimeLimit / 1440;
			rTime.text = days.ToString();
			TimeUnit.text = GoeDataTableManager.Instance.GetText(GoeGenericFunction.DayTextID);
			rTime.transform.localPosition = DayMinPos;
		}
		else if (TimeLimit >= 60)
		{
			int hours = TimeLimit / 60;
			rTime.text = hours.ToString();
			TimeUnit.text = GoeDataTableManager.Instance.GetText(GoeGenericFunction.HourTextID);
			rTime.transform.localPosition = HourPos;
		}
		else
		{
			int minutes = TimeLimit;
			rTime.text = minutes.ToString();
			TimeUnit.text = GoeDataTableManager.Instance.GetText(GoeGenericFunction.MinuteTextID);
			rTime.transform.localPosition = DayMinPos;
		}
	}

	/// <summary>
	/// The New marker and its scale tween show only for a stage that has not been challenged and
	/// has no clear percent.
	/// </summary>
	public void SetDrawNewState()
	{
		New.enabled = false;
		tScale.enabled = false;
		if (sID == 14000)
		{
			return;
		}
		if (GoeUserStatusManager.Instance.GetChallengedStageIDList(sID))
		{
			return;
		}
		if (MissionClearPercnt > 0)
		{
			return;
		}
		New.enabled = true;
		tScale.enabled = true;
	}

	/// <summary>
	/// Clear needs a clear percent of at least 100 and either no listed drop items or all of them
	/// collected.
	/// </summary>
	public void SetClearDrawState()
	{
		Clear.enabled = false;
		if (sID == 14000)
		{
			return;
		}
		if (MissionClearPercnt < 100)
		{
			return;
		}
		if (GetDropItemPercent == -1 || GetDropItemPercent >= 100)
		{
			Clear.enabled = true;
		}
	}

	private void TapEvenstStageIcon()
	{
		// Acts only when the release comes within JudgeTapSecond of the press; longer holds are
		// ignored.
		if (TapStartTime < 0f || !(Time.realtimeSinceStartup - TapStartTime <= JudgeTapSecond))
		{
			return;
		}
		TapStartTime = -1f;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
		// A type 14 stage whose event data says type 14 and whose time has run out shows an error
		// dialog instead of opening.
		if (sType == 14)
		{
			Hashtable eventStageData = GoeGenericFunction.Instance.GetEventStageData(sID);
			if (eventStageData != null && (int)eventStageData["event_type"] == 14 && TimeLimit <= 0)
			{
				CallBack.CallBack cb = ErrorDialogCallBack;
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000135, null);
				return;
			}
		}
		EventStageList.TapEventStageIcon(sID);
	}

	private void ErrorDialogCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	private void PressEvenstStageIcon()
	{
		TapStartTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Runs one timer update immediately, outside the timer event.
	/// </summary>
	public void ForceResetTimer()
	{
		TimerUpdateEvent();
	}

	private void TimerUpdateEvent()
	{
		// Skips hidden timers and type 4, whose value stays fixed.
		if (!isUpdate || sType == 4)
		{
			return;
		}
		// Type 14 without SecondTime 1 reads the end-time check again and keeps the old value if
		// the check fails.
		if (sType == 14 && SecondTime != 1)
		{
			int value = 0;
			if (GoeGenericFunction.Instance.CheckDifferenceEndTimeAndNowTime(EndTime, MaxTime, out value))
			{
				TimeLimit = value;
				SetText();
			}
		}
		else
		{
			int nowSeconds = (int)((GoeGenericFunction.Instance.GetOffsetNowClientTime().Ticks - 621355968000000000L) / 10000000);
			// Other types subtract the elapsed whole minutes from StartLimit; e.g. StartLimit 60
			// after 125 seconds shows 58.
			int minutes = (nowSeconds - StartTime) / 60;
			TimeLimit = StartLimit - minutes;
			SetText();
		}
	}

	/// <summary>
	/// Gathers the same drop list as SetDropItemGetPersent and, when the option's target item ID is
	/// in it, shows the target marker and returns true. A target ID of 0 or less hides the marker.
	/// </summary>
	public bool SetTargetIcon()
	{
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("world_map_drop_item_list");
		List<int> list = new List<int>();
		list.Clear();
		TargetIcon.SetActive(value: false);
		TargetIconBg.enabled = false;
		if (GoeOptionSettings.Instance.GetTargetItemId() <= 0)
		{
			return false;
		}
		for (int i = 1; i <= 3; i++)
		{
			if (sID < GoeUserStatusManager.Instance.StartEventStageID)
			{
				GoeTableData areaTable = GoeDataTableManager.Instance.GetTableData("areadata");
				int stageNum = areaTable.GetIntFromId(sID, "stage_num");
				for (int j = 1; j <= stageNum; j++)
				{
					int dataID = (sID * 100 + j) * 100 + i;
					CheckAllDropItemID(tableData, dataID, list, i);
				}
			}
			else
			{
				int dataID2 = sID * 100 + i;
				CheckAllDropItemID(tableData, dataID2, list, i);
			}
		}
		if (list.Count <= 0)
		{
			return false;
		}
		for (int k = 0; k < list.Count; k++)
		{
			if (GoeOptionSettings.Instance.GetTargetItemId() == list[k])
			{
				TargetIcon.SetActive(value: true);
				TargetIconBg.enabled = true;
				return true;
			}
		}
		return false;
	}

	public void ResetDragObjectScroll()
	{
		if (DragObject != null)
		{
			DragObject.ResetScroll();
		}
	}

	public void DisableNewAndClear()
	{
		New.enabled = false;
		tScale.enabled = false;
		Clear.enabled = false;
	}
}
