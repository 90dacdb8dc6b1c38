/// <summary>
/// Holds a stage ID, a sort key, a type and a time limit.
/// </summary>
public class GoeEventStageSortClass
{
	public int stageID;

	public int sortID;

	public int type;

	public int TimeLimit;
}
