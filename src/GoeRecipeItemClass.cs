/*
 * Holds one recipe item's sort, category and ownership data, plus an IComparer that orders such
 * items by SortID and then by itemId, both ascending.
 */
using System.Collections.Generic;
using System.Collections;

// レシピアイテムのリスト
public class GoeRecipeItemClass
{
	// 素材ID
	public int itemId = 0;
	// ソートID
	public int SortID;
	// カテゴリー
	public int Category;
	public int ItemCategory;
	// 所持状況
	public bool Have = false;
}
// アイテムのソート(昇順)
public class GoeRecipeItemSortAscendingOrderClass : IComparer
{
	// 昇順
	public int Compare(object x, object y)
	{
			if (x == null && y == null)
			{
				return 0;
			}
			else if (x == null)
			{
				return -1;
			}
			else if (y == null)
			{
				return 1;
			}

			GoeRecipeItemClass obj_x = (GoeRecipeItemClass)x;
			GoeRecipeItemClass obj_y = (GoeRecipeItemClass)y;

			// Null sorts before any item. Items with equal SortIDs fall back to itemId, so two
			// items compare equal only when both values match. A non-null argument of another type
			// throws InvalidCastException at the cast.
			if (obj_x.SortID > obj_y.SortID )
			{
				return 1;
			}
			else if (obj_x.SortID < obj_y.SortID )
			{
				return -1;
			}			
			else if (obj_x.itemId > obj_y.itemId )
			{
				return 1;
			}
			else if (obj_x.itemId < obj_y.itemId )
			{
				return -1;
			}
			return 0;
	}

}
