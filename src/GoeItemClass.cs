using System.Collections;

/// <summary>
/// One owned item as the item lists show it: the inventory values, the master values read for the
/// list (SortID, Category, Rank, Point, Power, DressType, SellValue) and the count chosen (UseNum).
/// </summary>
public class GoeItemClass
{
	public	int	itemId;			// 所有アイテムview用
	public	int	itemLevel;		// 所有アイテムview用
	public	int	itemNum;		// 所有アイテムview用
	public	int	itemExp;		// 所有アイテムview用
	public	int	itemMaxExp;		// 所有アイテムview用
	public	int	itemMaster;		// 所有アイテムview用
	public	int	SortID;			// ソート用
	public	int	Category;		// 一時保存用
	public	int	Rank;			// 一時保存用
	public	int	UseNum;			// 使用数
	public	int	Point;			// 強化値
	public	int	Power;			// 攻撃力
	public	int	DressType;		// コスチュームの効果タイプ
	public	int	SellValue;		// 売値

	/// <summary>
	/// The order of the item sort settings (BriterenSortMain.SetSortFunction).
	/// </summary>
	public static int Compare(GoeItemClass x, GoeItemClass y)
	{
		return BriterenSortMain.CompareItem(x, y);
	}

	/// <summary>
	/// Ascending SortID, then Rank, then item id.
	/// </summary>
	public static int AscendingOrderCompare(GoeItemClass x, GoeItemClass y)
	{
		if (x.SortID != y.SortID) {
			return x.SortID.CompareTo(y.SortID);
		}
		if (x.Rank != y.Rank) {
			return x.Rank.CompareTo(y.Rank);
		}
		return x.itemId.CompareTo(y.itemId);
	}

	public static int DescendingOrderCompare(GoeItemClass x, GoeItemClass y)
	{
		return AscendingOrderCompare(y, x);
	}

	/// <summary>
	/// Descending Point, then ascending order.
	/// </summary>
	public static int PointCompare(GoeItemClass x, GoeItemClass y)
	{
		if (x.Point != y.Point) {
			return y.Point.CompareTo(x.Point);
		}
		return AscendingOrderCompare(x, y);
	}

	/// <summary>
	/// Supporter upgrade stones first (the tutorial points at one), then ascending order.
	/// </summary>
	public static int TutorialCompare(GoeItemClass x, GoeItemClass y)
	{
		bool xStone = x.Category == (int)NorvaLix.ItemCategory.SUPPORTER_UPGRADE_STONE;
		bool yStone = y.Category == (int)NorvaLix.ItemCategory.SUPPORTER_UPGRADE_STONE;
		if (xStone != yStone) {
			return xStone ? -1 : 1;
		}
		return AscendingOrderCompare(x, y);
	}
}

/// <summary>
/// An ArrayList of GoeItemClass in ascending order (GoeItemClass.AscendingOrderCompare); nulls first.
/// </summary>
public class GoeItemSortAscendingOrderClass : IComparer
{
	public int Compare(object x, object y)
	{
		if (x == null || y == null) {
			return (x == null ? 0 : 1) - (y == null ? 0 : 1);
		}
		return GoeItemClass.AscendingOrderCompare((GoeItemClass)x, (GoeItemClass)y);
	}
}

/// <summary>
/// An ArrayList of GoeItemClass in descending order; nulls last.
/// </summary>
public class GoeItemSortDescendingOrderClass : IComparer
{
	public int Compare(object x, object y)
	{
		return new GoeItemSortAscendingOrderClass().Compare(y, x);
	}
}

/// <summary>
/// An ArrayList of GoeCategorySortClass in ascending SortID, then Category.
/// </summary>
public class GoeItemCategorySortAscendingOrderClass : IComparer
{
	public int Compare(object x, object y)
	{
		GoeCategorySortClass a = (GoeCategorySortClass)x;
		GoeCategorySortClass b = (GoeCategorySortClass)y;
		if (a.SortID != b.SortID) {
			return a.SortID.CompareTo(b.SortID);
		}
		return a.Category.CompareTo(b.Category);
	}
}

/// <summary>
/// An item entry of the sorted item lists; the same values as GoeMixedRecipeItemSortClass, ordered by SortID.
/// </summary>
public class GoeItemSortClass : GoeMixedRecipeItemSortClass
{
}
