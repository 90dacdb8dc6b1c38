/// <summary>
/// Gacha machine kind as the server's "slot_type" number. GoeSlotScene.SlotType shares these values
/// (the two are cast into each other).
/// </summary>
public enum GoeSlotTypes
{
	None				= -1,
	FriendSlot			= 0,	// フレンドスロット(白チケット)
	PremiumSlot			= 1,	// プレミアムスロット
	PremiumSlotPlus		= 2,
	EventSlot			= 3,	// イベントスロット
	EventSlotPlus		= 4,
	GoldSlot			= 5,	// ゴールドスロット(金チケット)
	NormalSlot			= 6,	// メダルスロット
	NavigationSlot		= 11,	// 案内チケットスロット
	NavigationSlotPlus	= 12,
}
