/*
 * Item view data carried alongside a SortID, used to order entries by ascending SortID through the
 * non-generic IComparable, as used by ArrayList.Sort or Array.Sort. Any non-null argument is cast
 * to this class, so comparing against another type throws InvalidCastException.
 */
using UnityEngine;

[RequireComponent(typeof(GoeUtilCollider))]
public class GoeMixedRecipeItemSortClass : System.IComparable
{
	public	int	itemId;			// 所有アイテムview用
	public	int	itemLevel;		// 所有アイテムview用
	public	int	itemNum;		// 所有アイテムview用
	public	int	itemExp;		// 所有アイテムview用
	public	int	itemMaxExp;		// 所有アイテムview用
	public	int	itemMaster;		// 所有アイテムview用
	public	int	SortID;			// ソート用
	public	int	Category;			// 一時保存用
	public	int	Rank;			// 一時保存用
    public int MixedRecipeCategoryNum;  // カテゴリ名テキストのキャッシュ削除用


    //	比較用処理
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            // A null argument counts as smaller, so null entries sort ahead of all items.
            return 1;
        }

        int a = SortID;
        int b = ((GoeMixedRecipeItemSortClass)obj).SortID;

        if (a > b)
        {
            return 1;
        }
        else if (a < b)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }


}
