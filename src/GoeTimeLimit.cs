/*
 * Shows a remaining-time label in minutes and refreshes it whenever GoeStageSelectManager raises
 * its static TimerUpdateEvent. SetTimeLimit records the start moment in whole seconds, corrects
 * the given minutes for time already elapsed, and subscribes; OnDestroy unsubscribes. Type 4 shows
 * a fixed remaining/max count that is never refreshed. Type 14 can take its time from an end-time
 * string. Other types count down from the corrected starting value.
 */
using System;

using UnityEngine;

public class GoeTimeLimit : MonoBehaviour
{
	public GoeStageSelectManager sManager;
	public UILabel LimitLabel;
	public TweenPosition tPosition;
	public UISprite LimitBG;
	public int NowRemainingTime;

	private bool isUpdate;
	private int StartTime;
	private int StartLimit;
	private int MaxTime;
	private int SecondTime;
	private bool isGuerrilla;
	private bool isPlayTimeLimit;
	private string EndTime = string.Empty;
	private bool OffHours;

	private void OnDestroy()
	{
		GoeStageSelectManager.TimerUpdateEvent -= new Action(TimerUpdateEvent);
	}

	public void SetTimeLimit(int RemainingTime, int type, int maxTime, int _SecondTime, GoeStageSelectManager _sManager, string _EndTime)
	{
		MaxTime = maxTime;
		sManager = _sManager;
		EndTime = _EndTime;
		if (type == 4)
		{
			isGuerrilla = true;
		}
		else
		{
			isGuerrilla = false;
		}
		if (type == 14)
		{
			isPlayTimeLimit = true;
		}
		else
		{
			isPlayTimeLimit = false;
		}
		SecondTime = _SecondTime;
		isUpdate = true;
		// Subtracting the constant from the ticks and dividing by 10,000,000 ticks per second
		// gives whole seconds on the same base as the other time reads in this file.
		StartTime = (int)((GoeGenericFunction.Instance.GetOffsetNowClientTime().Ticks - 621355968000000000L) / 10000000);
		RemainingTime = ReduceFromRemainingTime(RemainingTime);
		StartLimit = RemainingTime;
		SetText(RemainingTime, maxTime);
		tPosition.from = base.transform.localPosition;
		tPosition.to = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y + 10f, base.transform.localPosition.z);
		tPosition.enabled = true;
		GoeStageSelectManager.TimerUpdateEvent += new Action(TimerUpdateEvent);
	}

	private int ReduceFromRemainingTime(int RemainingTime)
	{
		if (isGuerrilla)
		{
			return RemainingTime;
		}
		// For type 14 a successful end-time check wins; if the check fails, only SecondTime 1
		// falls through to the elapsed-minutes correction below.
		if (isPlayTimeLimit)
		{
			int RemainingTime2 = 0;
			if (GoeGenericFunction.Instance.CheckDifferenceEndTimeAndNowTime(EndTime, MaxTime, out RemainingTime2))
			{
				RemainingTime = RemainingTime2;
				return RemainingTime;
			}
			if (SecondTime != 1)
			{
				return RemainingTime;
			}
		}
		// Subtracts the whole minutes between the world map start and now; e.g. a start 150 s
		// after WorldMapInitStartTime gives 2, so 30 becomes 28.
		int initSeconds = (int)((sManager.WorldMapInitStartTime.Ticks - 621355968000000000L) / 10000000);
		int minutes = (StartTime - initSeconds) / 60;
		RemainingTime -= minutes;
		return RemainingTime;
	}

	private void SetText(int RemainingTime, int maxTime)
	{
		if (RemainingTime < 0)
		{
			RemainingTime = 0;
		}
		NowRemainingTime = RemainingTime;
		string text = GoeDataTableManager.Instance.GetText(2002082);
		LimitLabel.color = Color.white;
		if (isGuerrilla)
		{
			text = string.Empty;
			text += RemainingTime.ToString();
			text += "/";
			text += maxTime.ToString();
			text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.MinuteTextID);
			if (RemainingTime <= 0)
			{
				LimitLabel.color = Color.red;
			}
		}
		else if (RemainingTime >= 1440)
		{
			// Truncating division: 1500 minutes shows as 1 day and 90 minutes as 1 hour, appended
			// after the prefix text.
			int days = RemainingTime / 1440;
			text += days.ToString();
			text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.DayTextID);
		}
		else if (RemainingTime >= 60)
		{
			int hours = RemainingTime / 60;
			text += hours.ToString();
			text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.HourTextID);
		}
		else
		{
			int minutes = RemainingTime;
			text += minutes.ToString();
			text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.MinuteTextID);
		}
		LimitLabel.text = text;
	}

	public void ForceUpdateTimerCount()
	{
		TimerUpdateEvent();
	}

	private void TimerUpdateEvent()
	{
		if (!isUpdate || isGuerrilla)
		{
			return;
		}
		// When the end-time check fails, the label is left as it was.
		if (isPlayTimeLimit && SecondTime != 1)
		{
			int RemainingTime = 0;
			if (GoeGenericFunction.Instance.CheckDifferenceEndTimeAndNowTime(EndTime, MaxTime, out RemainingTime))
			{
				SetText(RemainingTime, MaxTime);
			}
		}
		else
		{
			int nowSeconds = (int)((GoeGenericFunction.Instance.GetOffsetNowClientTime().Ticks - 621355968000000000L) / 10000000);
			// Counts down from the corrected StartLimit by whole minutes since SetTimeLimit; 119 s
			// elapsed still subtracts only 1.
			int minutes = (nowSeconds - StartTime) / 60;
			SetText(StartLimit - minutes, MaxTime);
		}
	}

	public bool GetOffHours()
	{
		return OffHours;
	}
}
