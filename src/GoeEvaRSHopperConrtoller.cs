using UnityEngine;

/// <summary>
/// RSホッパー一基: one of the units that circle the Eva player (GoeEvaRSHopperManager). While
/// enabled and not paused it turns around its root at rotateSpeed degrees a second.
/// </summary>
public class GoeEvaRSHopperConrtoller : MonoBehaviour
{
	public float rotateSpeed = 90f;

	private NorvaLixController2 masterBC;
	private float angle;
	private bool isEnable = false;
	private bool isPause = false;
	private Vector3 basePosition;

	public void Init(NorvaLixController2 master, float startAngle)
	{
		masterBC = master;
		basePosition = transform.localPosition;
		ResetAngle(startAngle);
		SetEnable(false);
	}

	public void SetEnable(bool enable)
	{
		isEnable = enable;
		gameObject.SetActive(enable);
	}

	public void ResetAngle(float startAngle)
	{
		angle = startAngle;
		apply();
	}

	public void Pause() { isPause = true; }
	public void Resume() { isPause = false; }

	void Update()
	{
		if (!isEnable || isPause) return;
		if (masterBC != null && masterBC.mySkillManager != null && masterBC.mySkillManager.IsHitStop()) return;
		angle = (angle + rotateSpeed * Time.deltaTime) % 360f;
		apply();
	}

	private void apply()
	{
		transform.localPosition = Quaternion.Euler(0f, angle, 0f) * basePosition;
	}
}
