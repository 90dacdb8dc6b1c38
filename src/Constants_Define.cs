/// <summary>
/// 定数
/// </summary>
public static class Constants_Define
{
	/// <summary>First id of the GUI texts of the text table.</summary>
	public const int GUI_Text_Base_ID = 4000000;
}
