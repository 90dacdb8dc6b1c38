/// <summary>
/// Picture of a daily machine's button ("btn_pict_id"): upper or lower one.
/// </summary>
public static class SLOT_DAILY_BUTTON_TYPE
{
	public const int TOP	= 0;
	public const int DOWN	= 1;
}
