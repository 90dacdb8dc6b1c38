using UnityEngine;

/// <summary>
/// ログ出力: hands the game's log lines on to the engine log.
/// </summary>
public class GoeLogManager : MonoBehaviour
{
	private static GoeLogManager instance;

	public static GoeLogManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeLogManager)) as GoeLogManager;
			}
			return instance;
		}
	}

	public void Log(string message)
	{
		Debug.Log(message);
	}

	public void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public void LogError(string message)
	{
		Debug.LogError(message);
	}
}
