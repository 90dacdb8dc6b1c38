using UnityEngine;

/// <summary>
/// A value that runs from one number to another over a time, read by whoever draws it
/// (GetNowRealVal) until it has arrived (GetisEffect false).
/// </summary>
[System.Serializable]
public class GoeNumberAnimation
{
	private long startVal = 0;
	private long endVal = 0;
	private float startTime = 0.0f;
	private float effectTime = 0.0f;

	/// <summary>
	/// 数値を即時設定
	/// </summary>
	public void SetNum(long val)
	{
		SetNum(val, val, 0.0f);
	}

	/// <summary>
	/// start から end まで time 秒で変化
	/// </summary>
	public void SetNum(long start, long end, float time)
	{
		startVal = start;
		endVal = end;
		startTime = Time.time;
		effectTime = time;
	}

	public long GetNowRealVal()
	{
		if (!GetisEffect()) return endVal;

		float rate = (Time.time - startTime) / effectTime;
		return startVal + (long)((endVal - startVal) * rate);
	}

	/// <summary>
	/// 変化中か
	/// </summary>
	public bool GetisEffect()
	{
		return effectTime > 0.0f && Time.time - startTime < effectTime;
	}
}
