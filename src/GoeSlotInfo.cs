/*
 * Describes one slot as read by GoeSlotData, and derives from its type and picture ID the text IDs
 * used to look up its labels.
 */
using UnityEngine;

[System.Serializable]
public class GoeSlotInfo 
{
	public int slotId;			//サーバーに送るためのＩＤ
	public int slotBtnId;		//どのスロットを選んでいるかIDを渡す
	public int slotPictId;
	public bool campaignFlag;	//オレンジの！表示するフラグ
	public bool nowCampaignFlag;//オレンジの！表示するフラグ
	public int slotTextId;
	public int slotInfoTextId;
	public int slotLineupTextId;
	public int slotType = SLOT_INDEX.NORMAL;
	public int useTicketCount = 5;
	public int lvInterval = 20;
	public int LimitTime = -1;
	public int DisplayLimitTime;
	public string SlotName = string.Empty;
	public string SlotImagURL = string.Empty;
	public int[] FeaturedProductItemID = new int[10];	//土日のスロット用
	public long slotEndTime;
	public int SlotRunTotalCount;
	public int NextGetItem;
	public int NextItemGetSlotCount;
	public int FirstFreeFlag;
	
	/// <summary>
	/// Each ID adds 100 per slot type plus the picture ID to its base. For example, type 2 with
	/// picture 3 gives 720000203, 720001203 and 720002203.
	/// </summary>
	public void SetTextID()
	{
		slotTextId		= 720000000 + (100 * slotType) + slotPictId;
		slotInfoTextId  = 720001000 + (100 * slotType) + slotPictId;
		slotLineupTextId= 720002000 + (100 * slotType) + slotPictId;
	}
}
