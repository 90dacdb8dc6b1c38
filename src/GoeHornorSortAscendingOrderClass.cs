/*
 * Orders honor entries for ArrayList.Sort: null first, then ascending SortID, and QuestID breaks
 * ties so equal sort values still get a fixed order.
 */
using System.Collections;

public class GoeHornorSortAscendingOrderClass : IComparer
{
	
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
		GoeHornorSortClass xHornor = (GoeHornorSortClass)x;
		GoeHornorSortClass yHornor = (GoeHornorSortClass)y;
		if (xHornor.SortID > yHornor.SortID)
		{
			return 1;
		}
		if (xHornor.SortID < yHornor.SortID)
		{
			return -1;
		}
		if (xHornor.QuestID > yHornor.QuestID)
		{
			return 1;
		}
		if (xHornor.QuestID < yHornor.QuestID)
		{
			return -1;
		}
		return 0;
	}
}
