namespace BriterenDefine
{
	/// <summary>
	/// Banner orientation: the index of the tapped-banner lists (0 landscape, 1 portrait).
	/// </summary>
	public enum TITLE_BANNER_TYPE
	{
		BANNER_TYPE_1,
		BANNER_TYPE_2,
	}
}
