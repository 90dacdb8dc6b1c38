using UnityEngine;

/// <summary>
/// 画面の向きで位置、回転、拡大率を変更する
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/GUI/BriterenScreenRotationStretch")]
public class BriterenScreenRotationStretch : MonoBehaviour
{
	/// <summary>
	/// 幅に比例して調整するかどうか
	/// </summary>
	public bool aspectFit;

	/// <summary>
	/// 位置を調整するかどうか
	/// </summary>
	public bool positoinStretch;

	/// <summary>
	/// 横画面時のいち
	/// </summary>
	public Vector3 positionH;

	/// <summary>
	/// 縦画面時のいち
	/// </summary>
	public Vector3 positionV;

	/// <summary>
	/// 回転を調整するかどうか
	/// </summary>
	public bool rotationStretch;

	/// <summary>
	/// 横画面時のかいてん
	/// </summary>
	public Vector3 rotationH;

	/// <summary>
	/// 縦画面時のかいてん
	/// </summary>
	public Vector3 rotationV;

	/// <summary>
	/// 拡大率を調整するかどうか
	/// </summary>
	public bool scaleStretch;

	/// <summary>
	/// 横画面時のかくだいりつ
	/// </summary>
	public Vector3 scaleH;

	/// <summary>
	/// 縦画面時のかくだいりつ
	/// </summary>
	public Vector3 scaleV;

	/// <summary>
	/// アクティブステータスを制御するかどうか
	/// </summary>
	public bool activeSwitch;

	/// <summary>
	/// 横画面時にactiveTargetをアクティブにするかどうか
	/// </summary>
	public bool activeH = true;

	/// <summary>
	/// 縦画面時にactiveTargetをアクティブにするかどうか
	/// </summary>
	public bool activeV = true;

	/// <summary>
	/// アクティブステータスで切り替えたいオブジェクト
	/// </summary>
	public GameObject activeTarget;

	/// <summary>
	/// Awakes this instance.
	/// </summary>
	private void Awake()
	{
		this.ChangeScreenRotationStretch();
	}

	/// <summary>
	/// 現在のScreenAcpectから値を調整する
	/// </summary>
	public void ChangeScreenRotationStretch()
	{
		if (GoeSceneManager.Instance)
		{
			float hscl = 1.0f;
			if (aspectFit)
			{
				// Scale relative to the design height: 614 in landscape, 1024 in portrait.
				// manualHeight 768 in landscape gives about 1.25, so only position y is scaled.
				hscl = GoeSceneManager.Instance.uiRoot.manualHeight;
				if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
				{
					hscl /= 614.0f;
				}
				else
				{
					hscl /= 1024.0f;
				}
			}
			ChangeScreenRotationStretch(GoeSceneManager.Instance.ScreenAcpect, hscl);
		}
	}

	/// <summary>
	/// 指定したScreenAcpectから値を調整する
	/// </summary>
	/// <param name="sa">横、縦を示したScreenAcpectの値</param>
	public void ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT sa)
	{
		float hscl = 1.0f;
		ChangeScreenRotationStretch(sa, hscl);
	}

	/// <summary>
	/// 指定したScreenAcpectから値を調整する
	/// </summary>
	/// <param name="sa">横、縦を示したScreenAcpectの値</param>
	/// <param name="hscl">Hscl.</param>
	public void ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT sa, float hscl)
	{
		if (sa == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			if (activeSwitch && activeTarget)
			{
				// Changes the active state only when it differs from the wanted one. Once hidden,
				// the rest is skipped, so position, rotation and scale stay as they were.
				if (!activeTarget.active == this.activeH)
				{	// トグルでActiveを制御
					activeTarget.SetActiveRecursively(this.activeH);
					// 消えていたら以降の制御は行わない
					if (!this.activeH)
					{
						return;
					}
				}
			}

			if (positoinStretch)
			{
				// Only the y coordinate takes the height factor; x and z are used as given.
				Vector3 tmpPos = new Vector3(positionH.x, positionH.y * hscl, positionH.z);
				this.transform.localPosition = tmpPos;
			}
			if (rotationStretch)
			{
				this.transform.localEulerAngles = rotationH;
			}
			if (scaleStretch)
			{
				this.transform.localScale = scaleH;
			}
		}
		else
		{
			if (activeSwitch && activeTarget)
			{
				// Same rule as the landscape branch, using activeV.
				if (!activeTarget.active == this.activeV)
				{	// トグルでActiveを制御
					activeTarget.SetActiveRecursively(this.activeV);
					// 消えていたら以降の制御は行わない
					if (!this.activeV)
					{
						return;
					}
				}
			}

			if (positoinStretch)
			{
				Vector3 tmpPos = new Vector3(positionV.x, positionV.y * hscl, positionV.z);
				this.transform.localPosition = tmpPos;
			}
			if (rotationStretch)
			{
				this.transform.localEulerAngles = rotationV;
			}
			if (scaleStretch)
			{
				this.transform.localScale = scaleV;
			}
		}
	}
}
