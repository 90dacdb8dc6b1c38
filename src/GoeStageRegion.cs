/// <summary>
/// The event stage groups of the local notifications (GoeUserStatusManager.GetEventStageNotificationID).
/// </summary>
public static class GoeStageRegion
{
	public enum eEventStageRegion
	{
		GuerrillaBoss	= 5,
	}
}
