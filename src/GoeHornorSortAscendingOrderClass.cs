using System.Collections;

public class GoeHornorSortAscendingOrderClass : IComparer
{
	
	/// <summary>
	/// Nulls come first; otherwise the order is by SortID, then QuestID, so entries with the same
	/// sort value keep a fixed order.
	/// </summary>
	public int Compare(object x, object y)
	{
		if (x == null && y == null)
		{
			return 0;
		}
		if (x == null)
		{
			return -1;
		}
		if (y == null)
		{
			return 1;
		}
		GoeHornorSortClass goeHornorSortClass = (GoeHornorSortClass)x;
		GoeHornorSortClass goeHornorSortClass2 = (GoeHornorSortClass)y;
		if (goeHornorSortClass.SortID > goeHornorSortClass2.SortID)
		{
			return 1;
		}
		if (goeHornorSortClass.SortID < goeHornorSortClass2.SortID)
		{
			return -1;
		}
		if (goeHornorSortClass.QuestID > goeHornorSortClass2.QuestID)
		{
			return 1;
		}
		if (goeHornorSortClass.QuestID < goeHornorSortClass2.QuestID)
		{
			return -1;
		}
		return 0;
	}
}
