using UnityEngine;
using System.Collections;

/// <summary>
/// 画面フェード: a black screen over everything whose alpha goes to 0 (FadeIn) or to 1 (BlackOut)
/// over the given seconds. The tips variant shows one of the server's tips while the screen is
/// black.
/// </summary>
public class GoeFadeSingleton : MonoBehaviour
{
	private static GoeFadeSingleton instance;

	public static GoeFadeSingleton Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeFadeSingleton)) as GoeFadeSingleton;
			}
			return instance;
		}
	}

	/// <summary>黒画面</summary>
	public UIWidget FadeWidget;
	/// <summary>Tips</summary>
	public UILabel TipsLabel;

	/// <summary>True while a fade runs.</summary>
	public bool isFade { get; private set; }

	/// <summary>Alpha of the black screen, 0 (clear) to 1 (black).</summary>
	public float Alpha { get; private set; }

	private float fromAlpha;
	private float toAlpha;
	private float fadeTime;
	private float fadeTimer;
	/// <summary>The tips' time of the server's last reply; a new one makes the tips load again.</summary>
	private object tipsCachedTime;
	private bool waitTips;

	private void Update()
	{
		if (!isFade)
		{
			return;
		}
		fadeTimer += Time.deltaTime;
		float rate = (fadeTime > 0f) ? Mathf.Clamp01(fadeTimer / fadeTime) : 1f;
		SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, rate));
		if (rate >= 1f)
		{
			isFade = false;
			if (toAlpha <= 0f && TipsLabel != null)
			{
				TipsLabel.enabled = false;
			}
		}
	}

	private void SetAlpha(float alpha)
	{
		Alpha = alpha;
		if (FadeWidget != null)
		{
			Color color = FadeWidget.color;
			color.a = alpha;
			FadeWidget.color = color;
		}
	}

	private void StartFade(float to, float time)
	{
		fromAlpha = Alpha;
		toAlpha = to;
		fadeTime = time;
		fadeTimer = 0f;
		isFade = true;
	}

	/// <summary>
	/// フェードイン: the black screen clears.
	/// </summary>
	public void FadeIn(float time)
	{
		StartFade(0f, time);
	}

	/// <summary>
	/// フェードアウト: the screen goes black.
	/// </summary>
	public void BlackOut(float time)
	{
		StartFade(1f, time);
	}

	/// <summary>
	/// Goes black and waits until it is.
	/// </summary>
	public IEnumerator WaitBlackOut(float time)
	{
		BlackOut(time);
		while (isFade)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Goes black with a tip on the black screen when drawTips is set, and waits until it is.
	/// </summary>
	public IEnumerator WaitTipsOut(float time, bool drawTips = false)
	{
		ArrayList tips = GoeDynamicStatusManager.Instance.TipsData;
		if (drawTips && TipsLabel != null && tips != null && tips.Count > 0)
		{
			TipsLabel.text = tips[Random.Range(0, tips.Count)].ToString();
			TipsLabel.enabled = true;
		}
		BlackOut(time);
		while (isFade)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Tipsの取得: asks the server for the tips unless they are already here; waits for the reply
	/// when wait is set.
	/// </summary>
	public IEnumerator LoadTipsTable(bool wait)
	{
		ArrayList tips = GoeDynamicStatusManager.Instance.TipsData;
		if ((tips != null && tips.Count > 0) || waitTips)
		{
			yield break;
		}
		waitTips = true;
		GalreBexVariable.Instance.GetTips(FinLoadTips);
		while (wait && waitTips)
		{
			yield return null;
		}
	}

	private void FinLoadTips(GalreBex.ErrorCode eCode)
	{
		waitTips = false;
	}

	/// <summary>
	/// Keeps the tips' time of a server reply ("tips_time"); when it changes the tips are dropped so
	/// that the next LoadTipsTable asks for them again.
	/// </summary>
	public void SetChachedTime(Hashtable ht)
	{
		if (!ht.ContainsKey("tips_time"))
		{
			return;
		}
		object time = ht["tips_time"];
		if (tipsCachedTime != null && !tipsCachedTime.Equals(time))
		{
			GoeDynamicStatusManager.Instance.TipsData = null;
		}
		tipsCachedTime = time;
	}
}
