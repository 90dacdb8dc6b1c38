/*
 * Fills a ticket campaign panel from a campaign data object: ticket count, end date, purchase
 * count, the remaining count or a no-item line, and reward item icons, each text fetched by ID
 * with placeholders replaced. When IsEnableBuyPremiumTicketForFirstTime is true, the ticket count
 * adds a per-campaign bonus, and a reward item of category 95 replaces the need and no-item lines
 * with a note and a caution. Icons come from the icon pool and are tracked so RecycleItemIcon can
 * hand them back, and tapping one opens a preview through the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BriterenTicketCampainInfo : MonoBehaviour
{
	public UILabel TicketNum;
	public UILabel Period;
	public UILabel BuyNum;
	public UILabel NeedNum;
	public UILabel NonItem;
	public UILabel ItemTitle;

	public UILabel NoteForTicket;
	public UILabel CautionForTicket;

	private GoeTicketCampainDataClass TicketCampainDataClass;

	private List<GameObject> ItemIcon = new List<GameObject>();

	public GameObject[] ItemIconBase;

	public GoeTicketCampainPopUp TicketCampainPopUp;

	public GoeRangeGUI RangeGUI;

	/// <summary>
	/// Items in this category hide the normal reward lines and icons, and TapItemIcon does not
	/// preview them.
	/// </summary>
	private const int AddPutSlotCountCategory = 95;

	/// <summary>
	/// GetDayofTheWeek uses the same IDs as literals instead of reading this array.
	/// </summary>
	private int[] WeekTextID = new int[]{
		4000200, // Monday		
		4000201, // Tuesday		
		4000202, // Wednesday	
		4000203, // Thursday		
		4000204, // Friday		
		4000205, // Saturday		
		4000206, // Sunday        
	};

	/// <summary>
	/// Returns true only when next_count is not -1, meaning a further purchase goal exists.
	/// </summary>
	public bool SetTicketCampainInfo(GoeTicketCampainDataClass cls)
	{
		TicketCampainDataClass = cls;

		string TicketNumStr = GoeDataTableManager.Instance.GetText(2015040);
		
		// Check for the extra ticket bonus applicability condition
		int TicketCount			= 0;	// Ticket ratio defined in Campaign Table
		int AdditionalTicketCount		= 0;	// Additional ratio specified by the player
		// In bonus mode, if SlotData is null, TicketNum keeps its earlier text and both counts
		// stay 0; for example, ticket_count 10 with bonus 2 shows 12.
		if ( GoeDynamicStatusManager.Instance.IsEnableBuyPremiumTicketForFirstTime() )
		{
			if ( GoeDynamicStatusManager.Instance.SlotData != null )
			{
				TicketCount = cls.ticket_count;
				AdditionalTicketCount = GoeDynamicStatusManager.Instance.SlotData.GetTicketBonusCount(cls.pid);
				
				// Add "Normal Ticket Count" + "Additional Slot Count"
				int PurchaseTicketCount = ( TicketCount + AdditionalTicketCount );
				
				TicketNum.text = TicketNumStr.Replace( "%d", PurchaseTicketCount.ToString() );
			}
		}
		else
		{
			// Display ticket amount
			TicketNum.text = TicketNumStr.Replace("%d", cls.ticket_count.ToString());
		}

		Period.text = string.Empty;
		int Year = 0;
		int Month = 0;
		int Day = 0;
		int Hour = 0;
		int Minute = 0;
		// If the end time does not parse, Period stays empty.
		if(GetFreeWordNotificationYMD(cls.campain_end_time, out Year, out Month, out Day, out Hour, out Minute))
		{
			// Only the minute is zero-padded, so 5 shows as 05 while a month of 5 shows as 5.
			string sMinute = string.Format("{0:D2}", Minute);
			// The DateTime is built only to find the weekday name.
			System.DateTime date = new System.DateTime(Year, Month, Day, Hour, Minute, 0);
			TicketNumStr = GoeDataTableManager.Instance.GetText(2015045);
			TicketNumStr = TicketNumStr.Replace("%d0", Month.ToString());
			TicketNumStr = TicketNumStr.Replace("%d1", Day.ToString());
			TicketNumStr = TicketNumStr.Replace("%d2", GetDayofTheWeek(date));
			TicketNumStr = TicketNumStr.Replace("%d3", Hour.ToString());
			TicketNumStr = TicketNumStr.Replace("%d4", sMinute.ToString());
			Period.text = TicketNumStr;
		}

		TicketNumStr = GoeDataTableManager.Instance.GetText(2015041);
		BuyNum.text = TicketNumStr.Replace("%d", cls.purchase_count.ToString());

		// The category check runs only in bonus mode and only when there is a next goal.
		bool isAddPutSlotCountCasflg = false;
		NoteForTicket.enabled = false;
		CautionForTicket.enabled = false;
		if ( GoeDynamicStatusManager.Instance.IsEnableBuyPremiumTicketForFirstTime() )
		{
			if ( cls.item != null && cls.next_count != -1 )
			{
				for ( int index = 0; index < cls.item.Count; index++ )
				{
					int Category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", cls.item[index], "category");
					if ( Category == AddPutSlotCountCategory )
					{
						isAddPutSlotCountCasflg = true;
					}
				}
			}

			if ( isAddPutSlotCountCasflg == true )
			{
				string txt = GoeDataTableManager.Instance.GetText(2015050);
				// The note shows the base count and the bonus separately, unlike TicketNum, which
				// shows their sum.
				NoteForTicket.text = txt.Replace("%d0",TicketCount.ToString()).Replace("%d1",AdditionalTicketCount.ToString());
				NoteForTicket.enabled = true;
				CautionForTicket.enabled = true;
				NeedNum.enabled = false;
				NonItem.enabled = false;
			}
			else if ( cls.next_count != -1 )
			{
				TicketNumStr = GoeDataTableManager.Instance.GetText(2015042);
				// Purchases still needed, for example next_count 10 and purchase_count 7 gives 3.
				int Next = (cls.next_count - cls.purchase_count);
				NeedNum.text = TicketNumStr.Replace("%d", Next.ToString());
				NeedNum.enabled = true;
				NonItem.enabled = false;
			}
			else
			{
				NeedNum.enabled = false;
				NonItem.enabled = true;
			}
		}
		else if ( cls.next_count != -1 )
		{
			TicketNumStr = GoeDataTableManager.Instance.GetText(2015042);
			int Next = (cls.next_count - cls.purchase_count);
			NeedNum.text = TicketNumStr.Replace("%d", Next.ToString());
			NeedNum.enabled = true;
			NonItem.enabled = false;
		}
		else
		{
			NeedNum.enabled = false;
			NonItem.enabled = true;
		}


		// Icons appear only with a next goal, no bonus-category item and a non-null list; an ID of
		// 0 or below leaves its ItemIconBase slot empty, and ItemIconBase needs at least as many
		// entries as the list.
		if(cls.next_count != -1 && isAddPutSlotCountCasflg == false && cls.item != null)
		{
			ItemTitle.enabled = true;
			for(int i = 0; i < cls.item.Count; i++)
			{
				if(cls.item[i] <= 0)
				{
					continue;
				}
				GameObject item = GoeIconPoolManager.Instance.CreateItemIcon(cls.item[i], false, false, -1, -1, 0, false, ItemIconBase[i].transform);
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector3.zero;
				GoeItemIcon icon = item.GetComponent<GoeItemIcon>();
				icon.DisableZIcon();
				// Texts and the collider are turned off, so taps on the icon are not taken by its
				// own collider.
				icon.bCollider.enabled = false;
				icon.SetDisableAllText();
				icon.DisableMaxSprite();
				ItemIcon.Add(item);
			}
		}
		else
		{
			ItemTitle.enabled = false;
		}

		if(cls.next_count != -1)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Accepts only a 12-character YYYYMMDDhhmm string and slices it by fixed positions; non-digit
	/// text makes int.Parse throw.
	/// </summary>
	private bool GetFreeWordNotificationYMD(string time,out int year,out int month,out int day,out int hour,out int minute)
	{
		string s = time;

		year = 0;
		month = 0;
		day = 0;
		hour = 0;
		minute = 0;

		if(string.IsNullOrEmpty(s) || s.Length < 12 || s.Length > 12)
		{
			return false;
		}
		// Remove(4, 8) keeps the first four characters, the year.
		year = int.Parse((string.Empty + s.Remove(4, 8)));
		string s2 = s.Remove(0, 4);
		month = int.Parse(s2.Remove(2, 6));
		string s3 = s2.Remove(0, 2);
		day = int.Parse(s3.Remove(2, 4));
		string s4 = s3.Remove(0, 2);
		hour = int.Parse(s4.Remove(2, 2));
		// The minute is read from the original string's last two characters.
		minute = int.Parse(s.Remove(0, 10));

		return true;
	}

	private string GetDayofTheWeek(DateTime week)
	{
		string dayOfTheWeek = string.Empty;

		switch(week.DayOfWeek)
		{
		case System.DayOfWeek.Monday:
			dayOfTheWeek = GoeDataTableManager.Instance.GetText(4000200);
			break;
		case System.DayOfWeek.Tuesday:
			dayOfTheWeek = GoeDataTableManager.Instance.GetText(4000201);
			break;
		case System.DayOfWeek.Wednesday:
			dayOfTheWeek = GoeDataTableManager.Instance.GetText(4000202);
			break;
		case System.DayOfWeek.Thursday:
			dayOfTheWeek = GoeDataTableManager.Instance.GetText(4000203);
			break;
		case System.DayOfWeek.Friday:
			dayOfTheWeek = GoeDataTableManager.Instance.GetText(4000204);
			break;
		case System.DayOfWeek.Saturday:
			dayOfTheWeek = GoeDataTableManager.Instance.GetText(4000205);
			break;
		case System.DayOfWeek.Sunday:
			dayOfTheWeek = GoeDataTableManager.Instance.GetText(4000206);
			break;
		}
		return dayOfTheWeek;
	}

	/// <summary>
	/// Returns every icon made by SetTicketCampainInfo to the pool.
	/// </summary>
	public void RecycleItemIcon()
	{
		for(int i = 0; i < ItemIcon.Count; i++)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon[i]);
		}
	}

	public void PressItemIcon()
	{
		TicketCampainPopUp.SceneTap();
	}

	/// <summary>
	/// The object name is expected as Item followed by a 1-based number, so Item2 selects item[1];
	/// any other text makes int.Parse throw.
	/// </summary>
	public void TapItemIcon(GameObject gameObject)
	{
		if(TicketCampainPopUp.DrawItemPreView == true)
		{
			return;
		}

		string s = gameObject.name;
		s = s.Replace("Item", string.Empty);
		int id = int.Parse(s);

		// Numbers past the list length are ignored, but 0 would make the index -1.
		if(TicketCampainDataClass.item.Count < id)
		{
			return;
		}

		int itemid = TicketCampainDataClass.item[(id - 1)];

		if(itemid <= 0)
		{
			return;
		}
		
		if ( GoeDynamicStatusManager.Instance.IsEnableBuyPremiumTicketForFirstTime() )
		{
			int Category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemid, "category");
			if ( Category == AddPutSlotCountCategory )
			{
				return;
			}
		}

		TicketCampainPopUp.DrawItemPreViewStart(itemid);
	}
}
