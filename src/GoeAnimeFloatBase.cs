/// <summary>
/// An animated float.
/// </summary>
public abstract class GoeAnimeFloatBase : GoeAnimeBase
{
	protected GoeAnimeFloatBase(string name, float time, LoopMode loop) : base(name, time, loop)
	{
	}

	public abstract float getValue();
}
