using UnityEngine;

/// <summary>
/// An animated color, named by what it is for.
/// </summary>
public abstract class BriterenAnimeColorBase : GoeAnimeBase
{
	protected BriterenAnimeColorBase(string name, float time, LoopMode loop) : base(name, time, loop)
	{
	}

	public abstract Color getValue();

	/// <summary>
	/// The animation has this name; a null or empty name asks whether it has none.
	/// </summary>
	public bool CheckName(string name)
	{
		if (string.IsNullOrEmpty(name)) return string.IsNullOrEmpty(Name);
		return Name == name;
	}
}
