/// <summary>
/// Item categories of the master data that ItemCategory doesn't name: the support points and the
/// point cards that a gacha result can hold.
/// </summary>
public static class GoeMasterCategory
{
	public enum CATEGORY_ID
	{
		FRIENDSHIP_ADVENTURE	= 261,	// 補給支援ポイント（冒険）
		FRIENDSHIP_RETURN		= 262,	// 補給支援ポイント（お返し）
		GACHA_POINT_CARD		= 263,	// ガチャポイント
		TREASURE_EVENT_POINT	= 264,	// 宝箱イベントポイント
	}
}
