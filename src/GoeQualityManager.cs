using UnityEngine;

/// <summary>
/// 端末性能: a device with no more memory than LowMemorySize (MB) counts as low performance; the
/// game then warns at the title and spreads heavy work over frames.
/// </summary>
public class GoeQualityManager : MonoBehaviour
{
	private static GoeQualityManager instance;

	public static GoeQualityManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeQualityManager)) as GoeQualityManager;
			}
			return instance;
		}
	}

	public int LowMemorySize = 1024;

	public bool CheckLowPerformance()
	{
		return SystemInfo.systemMemorySize <= LowMemorySize;
	}
}
