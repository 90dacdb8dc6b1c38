using UnityEngine;

/// <summary>
/// A color going back and forth between two, starting from the color it had: the first pass runs
/// from that color to the second one, then between the two.
/// </summary>
public class BriterenAnimeLinearPingPongColor : BriterenAnimeColorBase
{
	private Color colorA;
	private Color colorB;
	private Color startColor;

	public BriterenAnimeLinearPingPongColor(string name, Color a, Color b, Color now, float time, LoopMode loop) : base(name, time, loop)
	{
		colorA = a;
		colorB = b;
		startColor = now;
	}

	public override Color getValue()
	{
		Color from = (nowTime < animeTime) ? startColor : colorA;
		return Color.Lerp(from, colorB, GetRate());
	}
}
