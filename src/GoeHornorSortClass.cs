/// <summary>
/// Holds one honor's quest ID, sort key and display text while sorting.
/// </summary>
public class GoeHornorSortClass
{
	public int QuestID;
	
	public int SortID;
	
	public string Text;
}
