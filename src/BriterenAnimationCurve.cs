using UnityEngine;

/// <summary>
/// A curve read step by step: each FixedUpdate advances its time by the fixed step and gives the
/// curve's value there.
/// </summary>
[System.Serializable]
public class BriterenAnimationCurve
{
	public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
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
