using UnityEngine;

/// <summary>
/// A number label that counts up (or down) to a new value over a short time. The bool of the
/// setters turns the thousands separators on. A limit, when set, caps the number shown.
/// </summary>
public class GoeNumberAnimationGUI : MonoBehaviour
{
	public UILabel label;
	public Transform myTransform;

	/// <summary>
	/// Seconds a count takes when no time is given.
	/// </summary>
	public float animeTime = 0.5f;

	/// <summary>
	/// The number shown now.
	/// </summary>
	[HideInInspector]
	public long nowNumber = 0;

	private long startNumber = 0;
	private long targetNumber = 0;
	private float time = 0.0f;
	private float nowTime = 0.0f;
	private bool isAnime = false;
	private bool comma = true;
	private long limitNumber = -1;

	void Awake()
	{
		if (myTransform == null) myTransform = transform;
		if (label == null) label = GetComponent<UILabel>();
	}

	/// <summary>
	/// 数値を即時表示
	/// </summary>
	public void SetNumber(long num, bool _comma)
	{
		comma = _comma;
		isAnime = false;
		nowNumber = targetNumber = Limit(num);
		UpdateLabel();
	}

	public void SetNumber(long num)
	{
		SetNumber(num, comma);
	}

	/// <summary>
	/// 数値をアニメーションで表示
	/// </summary>
	public void SetNumberAnime1(long num, float _time, bool _comma)
	{
		comma = _comma;
		startNumber = nowNumber;
		targetNumber = Limit(num);
		time = _time;
		nowTime = 0.0f;
		isAnime = true;
		if (time <= 0.0f)
		{
			SetNumber(targetNumber, comma);
		}
	}

	public void SetNumberAnime1(long num, bool _comma)
	{
		SetNumberAnime1(num, animeTime, _comma);
	}

	public void SetNumberAnime1(long num)
	{
		SetNumberAnime1(num, animeTime, comma);
	}

	/// <summary>
	/// 数値を加算してアニメーション
	/// </summary>
	public void AddNumberAnime1(long add, bool _comma)
	{
		SetNumberAnime1(targetNumber + add, animeTime, _comma);
	}

	public long GetDispNumber()
	{
		return nowNumber;
	}

	/// <summary>
	/// 表示上限
	/// </summary>
	public void SetLimitNumber(int limit)
	{
		limitNumber = limit;
		nowNumber = Limit(nowNumber);
		targetNumber = Limit(targetNumber);
		UpdateLabel();
	}

	private long Limit(long num)
	{
		if (limitNumber >= 0 && num > limitNumber) return limitNumber;
		return num;
	}

	void Update()
	{
		if (!isAnime) return;

		nowTime += Time.deltaTime;
		if (nowTime >= time)
		{
			nowNumber = targetNumber;
			isAnime = false;
		}
		else
		{
			nowNumber = startNumber + (long)((targetNumber - startNumber) * (nowTime / time));
		}
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		if (label == null) return;

		label.text = comma ? nowNumber.ToString("#,0") : nowNumber.ToString();
	}
}
