using UnityEngine;

/// <summary>
/// A float going from one value to another at an even pace.
/// </summary>
public class GoeAnimeLinearFloat : GoeAnimeFloatBase
{
	private float fromValue;
	private float toValue;

	public GoeAnimeLinearFloat(string name, float from, float to, float time, LoopMode loop) : base(name, time, loop)
	{
		fromValue = from;
		toValue = to;
	}

	public override float getValue()
	{
		return Mathf.Lerp(fromValue, toValue, GetRate());
	}
}
