/// <summary>
/// The princess's two accessory slots (GoeUserStatusManager.GetPrincessAcceItemId).
/// </summary>
public enum PrincessAcceNo
{
	First	= 0,
	Second	= 1,
}
