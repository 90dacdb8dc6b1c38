namespace NorvaLix
{
	/// <summary>
	/// Treasure events: the stage kinds that show a treasure ship on the map ("event_type" of the
	/// stage list), and the treasure challenge kinds (the challenge table's "type": 2 the new
	/// players' challenge, 3 the limited-time offer).
	/// </summary>
	public enum EventType
	{
		EventTreasure2	= 2,
		EventTreasure3	= 3,
		EventTreasure1	= EventStageType.ExTreasureShip,
		EventEnemy1		= EventStageType.ChaseTreasureShip,
	}

}
