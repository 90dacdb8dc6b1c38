/// <summary>
/// One search result entry: item id, auxiliary flag and new-item flag.
/// </summary>
public class GoeSearchResultItemClass
{
	public int itemId;
	public bool auxiliary;
	public bool isNew;
}
