/// <summary>
/// Help page ids (helpdata) of the strategy pages.
/// </summary>
public static class GoeStrategyPageCsvData
{
	public enum ID
	{
		CHARACTER_COMBINE_01	= 21,	// 合成
		CHARACTER_COMBINE_02	= 23,	// 合成（素材）
	}
}
