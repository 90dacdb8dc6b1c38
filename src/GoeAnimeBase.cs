using UnityEngine;

/// <summary>
/// A value animated over a time, advanced by calling Update once a frame (it counts
/// Time.deltaTime). With LoopMode.None it stops at the end (isEnd); PingPong goes back and forth
/// for ever.
/// </summary>
public abstract class GoeAnimeBase
{
	public enum LoopMode
	{
		None,
		PingPong,
	}

	/// <summary>What the animation drives (e.g. "alpha").</summary>
	public string Name;
	protected float animeTime;
	protected float nowTime;
	protected LoopMode loopMode;

	protected GoeAnimeBase(string name, float time, LoopMode loop)
	{
		Name = name;
		animeTime = time;
		loopMode = loop;
	}

	public void Update()
	{
		nowTime += Time.deltaTime;
	}

	public bool isEnd()
	{
		return loopMode == LoopMode.None && nowTime >= animeTime;
	}

	/// <summary>
	/// How far along the animation is, 0 to 1.
	/// </summary>
	protected float GetRate()
	{
		if (animeTime <= 0f)
		{
			return 1f;
		}
		if (loopMode == LoopMode.PingPong)
		{
			return Mathf.PingPong(nowTime / animeTime, 1f);
		}
		return Mathf.Clamp01(nowTime / animeTime);
	}
}
