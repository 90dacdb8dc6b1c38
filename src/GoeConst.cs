/// <summary>
/// 定数
/// </summary>
public static class GoeConst
{
	/// <summary>
	/// Categories of the mixing recipes' items; where an item category has the meaning, the value
	/// is that of NorvaLix.ItemCategory.
	/// </summary>
	public enum ItemRecipeCategory
	{
		PRINCESS_COIN_WEAPON_MAIN = NorvaLix.ItemCategory.WEAPON_MIN,
		WEPON_SEARCH_ASSISTANCE = NorvaLix.ItemCategory.SEARCH_ASSISTANCE_ITEM,
		ZOUKOU_RARE_RECIPE = NorvaLix.ItemCategory.MIXED_RECIP_ITEM_TOP,
		WEPON_SP_COMPOUND = 302,
		UP_GRADE_MATERIAL = NorvaLix.ItemCategory.MIXED_RECIP_ITEM_UPGRADE_STONE,
		STONE_GROWTH_PRAM = NorvaLix.ItemCategory.MIXED_RECIP_ITEM_STONE,
		STONE_GET_GROWTH_PRAM = NorvaLix.ItemCategory.MIXED_RECIP_ITEM_STONE_BOOK,
		ULTIMATE_MATERIAL = NorvaLix.ItemCategory.ULTIMATE_MATERIAL,
		NORMAL_CHARA_SWF = 900,
		NORMAL_CHARA_SWEwBABY_SWF = 901,
	}
}
