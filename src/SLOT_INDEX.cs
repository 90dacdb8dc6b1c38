/// <summary>
/// Gacha machine kinds as the server's "slot_type" numbers (GoeSlotInfo.slotType): the friend
/// machine and the daily (weekend) machine.
/// </summary>
public static class SLOT_INDEX
{
	public const int NORMAL	= (int)GoeSlotTypes.FriendSlot;		// フレンドスロット
	public const int DAILY	= (int)GoeSlotTypes.PremiumSlot;	// 曜日スロット
}
