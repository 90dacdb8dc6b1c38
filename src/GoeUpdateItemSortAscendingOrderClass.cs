/*
 * Orders item objects for non-generic sorting. Nulls come first, then items with Category of 100
 * or more, then smaller SortID, then smaller Rank.
 */
using System.Collections;
using UnityEngine;


public class GoeUpdateItemSortAscendingOrderClass : IComparer
{
	public int itemID;
	
	public GoeUpdateItemSortAscendingOrderClass(int id)
	{
		this.itemID = id;
	}

	public int Compare(object x, object y)
	{
		// Two nulls count as equal.
		if( x==null && y==null)
		{
			return 0;
		}
		else if( x==null)
		{
			return -1;
		}
		else if( y==null)
		{
			return 1;
		}
		else
		{
			// A non-null argument that is not GoeItemClass throws InvalidCastException here.
			GoeItemClass obj_X = (GoeItemClass)x;
			GoeItemClass obj_Y = (GoeItemClass)y;
			
			// For Category 120 against 5 this returns -1, so 120 comes first whatever the SortIDs.
			if(obj_X.Category >= 100 && obj_Y.Category <100)
			{
				return -1;
			}
			else if(obj_X.Category < 100 && obj_Y.Category >=100)
			{
				return 1;
			}
			//ソートIDによる並び替え
			if( obj_X.SortID > obj_Y.SortID )
			{
				return 1;
			}
			else if(obj_X.SortID < obj_Y.SortID )
			{
				return -1;
			}
			//SortIDが同じならランク順で並び替え
			else if( obj_X.Rank > obj_Y.Rank )
			{
				return 1;
			}
			else if(obj_X.Rank < obj_Y.Rank )
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
}
