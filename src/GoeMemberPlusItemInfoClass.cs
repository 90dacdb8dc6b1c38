/// <summary>
/// An item of the companion "+1" list: its id and the count.
/// </summary>
public class GoeMemberPlusItemInfoClass
{
	public int ID;
	public int Num;
}
