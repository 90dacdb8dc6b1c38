/// <summary>
/// Event kinds of the event stages (the stage list's "event_type").
/// </summary>
public static class EventManager
{
	public enum EventType
	{
		Casino = NorvaLix.EventStageType.Casino,
	}
}
