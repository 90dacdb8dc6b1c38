using UnityEngine;

/// <summary>
/// A color going from one to another at an even pace.
/// </summary>
public class BriterenAnimeLinearColor : BriterenAnimeColorBase
{
	private Color fromColor;
	private Color toColor;

	public BriterenAnimeLinearColor(string name, Color from, Color to, float time, LoopMode loop) : base(name, time, loop)
	{
		fromColor = from;
		toColor = to;
	}

	public override Color getValue()
	{
		return Color.Lerp(fromColor, toColor, GetRate());
	}
}
