namespace Goe
{
	/// <summary>
	/// Companion jobs by their number (the "80jj5100" transmigration weapons carry it).
	/// </summary>
	public enum Job
	{
		Fighter	= 1,
		Knight	= 2,
		Priest	= 3,
		Cleric	= 4,
		Wizard	= 5,
		Hunter	= 6,
		WiseMan	= 10,
		Hero	= 11,
		Ninja	= 20,
		Siren	= 22,
	}
}
