/// <summary>
/// One entry of a collection list: its id and sort order, whether the player has it (possessionFlag)
/// with what they have (dataObject: the GoeInventoryInfo of an item, the stage id of a story), and,
/// for stories, which of the stage's two stories it is (storyFlag).
/// </summary>
public class GoeCollectionObjectInfo
{
	public int dataId;
	public int sortId;
	public bool possessionFlag;
	public object dataObject;
	public bool storyFlag;
}
