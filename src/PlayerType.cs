/// <summary>
/// NorvaLixController2.GetPlayerType の値: the player's own unit, a friend's, or anyone else's.
/// </summary>
public static class PlayerType
{
	public const byte ENEMY = 0;
	public const byte MINE = 1;
	public const byte ALLY = 2;
}
