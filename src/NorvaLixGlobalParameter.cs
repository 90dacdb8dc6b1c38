/// <summary>
/// グローバルパラメータ
/// </summary>
public static class NorvaLixGlobalParameter
{
	/// <summary>
	/// An item's mastery (GoeInventoryInfo.itemMaster); MAX is mastered.
	/// </summary>
	public enum ITEM_MASTER_FLAG
	{
		MAX = 1,
	}
}
