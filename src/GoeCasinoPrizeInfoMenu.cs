/*
 * Drives one row of the casino prize list. It shows the prize's name, cost, stock, time left,
 * ownership and a new-item badge, and it greys out the row when the prize cannot be exchanged.
 * SetIcon must be called first, because it stores the parent list and the PrizeInfo that every
 * other method reads. A tap is recorded when the row's tap area is pressed. The exchange and info
 * buttons then act only if the list has barely scrolled and little time has passed since that
 * press, so a drag is never taken as a button tap.
 */
using UnityEngine;

public class GoeCasinoPrizeInfoMenu : MonoBehaviour {

	public UILabel ItemName;
	public UILabel MedalCost;
	public UILabel RemainingTime;
	public UILabel RemainingNum;
	public UILabel HaveLabel;
	public UILabel[] RemainingTimeTitle;
	public UISprite Icon;
	public UISprite NewIcon;
	public UISprite ButtonMask;
	public UISprite SubIcon;
	public BoxCollider bCollider;
	public UIDragPanelContents DragPanelContents;

	private GoeCasinoPrizeExChange Parent;
	private PrizeInfo Info;
	/// <summary>
	/// Seconds in seven days. A prize whose start time falls within this window shows the new
	/// badge.
	/// </summary>
	private int OneWeekSecond = 604800;
	private Vector3 TapPos;
	private float TapTime;
	public float JudgeTapSecond = 0.6f;

	public void SetIcon(PrizeInfo info, GoeCasinoPrizeExChange _scr) {
		Parent = _scr;
		Info = info;

		UpdateInfo();
	}
	
	public void UpdateInfo() {
		
		ItemName.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", Info.ItemID, "text"));
		MedalCost.text = Info.MedalCost.ToString();

        // A stock of -1 means unlimited and shows the same text that CreateRemainingTimeText uses
        // as its fallback.
        if (Info.RemainingNumber == -1)
        {
			RemainingNum.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		else {
			RemainingNum.text = Info.RemainingNumber.ToString()  + GoeDataTableManager.Instance.GetText(4000209);
		}

		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int icon = table.GetIntFromId(Info.ItemID, "icon");

        GoeIconManager2.Instance.ApplyIcon(Icon, icon);

		RemainingTime.text = CreateRemainingTimeText();

		HaveLabel.enabled = false;
        int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", Info.ItemID, "category");
        if (!GoeGenericFunction.Instance.TicketCategoryCheck(category))
        {
            // For items that are not in a ticket category, an item the player does not own gets
            // its label wrapped in NGUI colour tags so that it shows in red.
            HaveLabel.enabled = true;
            GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(Info.ItemID);
			if(itemInfo == null) HaveLabel.text = "[ff0000]" + GoeDataTableManager.Instance.GetText(2021015) + "[-]";
			else HaveLabel.text = GoeDataTableManager.Instance.GetText(2021053);
		}
		
		NewIcon.enabled = CheckNewItem();

		UpdatePossibleExChange();

        GoeGenericFunction.Instance.UpdateDressSubParamIcon(Info.ItemID, SubIcon, 1.0f);
	}

	public void UpdatePossibleExChange() {
		// The row's mask and collider are always switched together, so a greyed-out row also
		// ignores taps.
		if(CheckPossibleExChange()) {
			ButtonMask.enabled = false;
			UpdateColliderEnabled(true);
		}
		else {
			ButtonMask.enabled = true;
			UpdateColliderEnabled(false);
		}
	}

	private bool CheckPossibleExChange() {
        // Only a stock of exactly 0 blocks here. Unlimited (-1) passes on to the medal check.
        if (Info.RemainingNumber == 0) {
			return false;
		}
		long medal = GoeUserStatusManager.Instance.GetCasinoMedal();
		if (Info.MedalCost > medal) {
			return false;
		}
		return true;
	}
	
	private void UpdateRemainingTimeTitle(bool _state) {
		RemainingTimeTitle[1].enabled = _state;
	}
	
	private string CreateRemainingTimeText() {
		string text = GoeDataTableManager.Instance.GetText(4000052);

		//time
		UpdateRemainingTimeTitle(true);
        int year, month, day, hour, minute, second = 0;
		// If the end time cannot be parsed, the fallback text is returned and the title stays
		// visible.
		if(GoeGenericFunction.Instance.GetFreeWordNotificationYMD(Info.EndTime, out year, out month, out day, out hour, out minute, out second)) {
			long remainingTime = GoeGenericFunction.Instance.GetOffsetReainingTime(year, month, day, hour, minute, second);
			if(remainingTime <= 0) {
				UpdateRemainingTimeTitle(false);
				text = GoeDataTableManager.Instance.GetText(2021252);		//終了間近
			}
			else if(remainingTime >= 86400) {
				// Whole days are rounded down, so 200000 seconds shows 2 days. Above 99 days the
				// fallback text is kept.
				long textnum = remainingTime / 86400;

				if( textnum > 99 ) {
					UpdateRemainingTimeTitle(false);
				}
				else {
					text = textnum.ToString();
					text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.DayTextID);
				}

			}
			else if(remainingTime >= 3600) {
				text = (remainingTime / 3600).ToString();
				text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.HourTextID);
			}
			else {
				// Under an hour, minutes are rounded down, so 3599 seconds shows 59 and anything
				// under 60 shows 0.
				text = (remainingTime / 60).ToString();
				text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.MinuteTextID);
			}
		}
		return text;
    }

	private bool CheckNewItem() {
        int year, month, day, hour, minute, second = 0;
		if(GoeGenericFunction.Instance.GetFreeWordNotificationYMD(Info.StartTime, out year, out month, out day, out hour, out minute, out second)) {
			System.DateTime setDateTime = new System.DateTime(year, month, day, hour, minute, second);

			System.DateTime NowTime = GoeGenericFunction.Instance.GetOffsetNowClientTime();
			
			// The same constant is subtracted from both times, so only their difference in seconds
			// matters.
			long setTime = ( setDateTime.Ticks - 621355968000000000L ) / System.TimeSpan.TicksPerSecond;
			long nowTime = ( NowTime.Ticks - 621355968000000000L ) / System.TimeSpan.TicksPerSecond;
			
			long oneWeekSecond = nowTime - setTime;

			// A start time still in the future makes the difference negative, which also counts as
			// new.
			if(oneWeekSecond < OneWeekSecond) {
				return true;
			}
		}
		return false;
	}

	public void UpdateColliderEnabled(bool _state) {
		bCollider.enabled = _state;
	}

	public bool TapJudgmentCheck() {
		// The distance is measured against the list position saved by TapAreaCollider, so that
		// method has to run before the buttons' handlers.
		float val = Vector3.Distance(TapPos, Parent.ListRoot.transform.localPosition);
		if(Mathf.Abs(val) >= GoeDynamicStatusManager.Instance.ClickCheckVal) return false;
		if(Time.time - TapTime > JudgeTapSecond) return false;
		return true;
	}

	private void TapExChangeButton() {
		
		if(TapJudgmentCheck() == false) return;
		
		Parent.TapExChangeButton(Info);
	}

	private void TapAreaCollider() {
		Parent.TapAreaCollider();
		TapTime = Time.time;
		TapPos = Parent.ListRoot.transform.localPosition;
	}

	private void TapItemInfoButton() {
		
		if(TapJudgmentCheck() == false) return;
		
		Parent.TapItemInfoButton(Info);
	}

	public PrizeInfo GetPrizeInfo() {
		return Info;
	}
}
