using UnityEngine;

/// <summary>
/// A curve read step by step: each FixedUpdate advances its time by the fixed step and gives the
/// curve's value there.
/// </summary>
[System.Serializable]
public class BriterenAnimationCurve
{
	public AnimationCurve curve = new AnimationCurve();
	private float time = 0f;

	public void Reset()
	{
		time = 0f;
	}

	public float FixedUpdate()
	{
		time += Time.fixedDeltaTime;
		return curve.Evaluate(time);
	}
}
