/*
 * Plays a repeating highlight on a target icon. Every 4 seconds, while the icon sprite is enabled,
 * it restarts the icon and reflection tweens and steps through a short sequence of flash sprites.
 * Update drives both the replay timer and the per-frame flash stepping. StopEvent returns
 * everything to the hidden, disabled state that Awake starts from.
 */
using UnityEngine;

public class GoeTargetItemTweenEvent : MonoBehaviour
{
	private const int MAX_FLASH_INDEX = 4;
	/// <summary>
	/// Display time in seconds for each step, Flash[0] to Flash[4]; the five steps add up to about
	/// 0.216 s. Flash must hold at least five sprites, because every index up to MAX_FLASH_INDEX is
	/// read.
	/// </summary>
	private float[] FlashTime = new float[5]
	{
		0.033f,
		0.033f,
		0.05f,
		0.05f,
		0.05f
	};
	private const float NEXT_PLAY_TIME = 4f;

	[SerializeField] private GameObject Reflection;
	[SerializeField] private UISprite TargetIcon;
	[SerializeField] private UISprite[] Flash;
	[SerializeField] private TweenScale[] TargetIconTweenScale;
	[SerializeField] private TweenScale[] ReflectionTweenScale;
	[SerializeField] private TweenRotation[] ReflectionTweenRotation;
	[SerializeField] private TweenAlpha[] ReflectionTweenAlpah;

	private int flashIndex;
	private float nextPlayTime;
	private float iconFlashTime;
	private bool startIconFlash;

	private void Awake()
	{
		StopEvent();
	}

	private void Update()
	{
		UpdateIconFlash();
		if (nextPlayTime < Time.time)
		{
			StartEvent();
		}
	}

	private void StartEvent()
	{
		// nextPlayTime starts at 0, so the first call after Awake only schedules the first play 4
		// seconds later.
		if (nextPlayTime <= 0f)
		{
			nextPlayTime = Time.time + NEXT_PLAY_TIME;
			return;
		}
		// The next play is scheduled before the enabled check, so a hidden icon is retried every 4
		// seconds rather than every frame.
		nextPlayTime = Time.time + NEXT_PLAY_TIME;
		if (!TargetIcon.enabled)
		{
			return;
		}
		if (Reflection != null && !Reflection.activeInHierarchy)
		{
			Reflection.SetActive(true);
		}
		for (int i = 0; i < TargetIconTweenScale.Length; i++)
		{
			TargetIconTweenScale[i].Reset();
			TargetIconTweenScale[i].enabled = true;
		}
		for (int j = 0; j < ReflectionTweenScale.Length; j++)
		{
			ReflectionTweenScale[j].Reset();
			ReflectionTweenScale[j].enabled = true;
		}
		for (int k = 0; k < ReflectionTweenRotation.Length; k++)
		{
			ReflectionTweenRotation[k].Reset();
			ReflectionTweenRotation[k].enabled = true;
		}
		for (int l = 0; l < ReflectionTweenAlpah.Length; l++)
		{
			ReflectionTweenAlpah[l].Reset();
			ReflectionTweenAlpah[l].enabled = true;
		}
		StartIconFlash();
	}

	private void StartIconFlash()
	{
		startIconFlash = true;
		iconFlashTime = Time.time;
		flashIndex = 0;
		if (Flash[flashIndex] != null)
		{
			Flash[flashIndex].color = new Color(1f, 1f, 1f, 1f);
		}
	}

	private void UpdateIconFlash()
	{
		if (!startIconFlash)
		{
			return;
		}
		// The sequence advances at most one step per frame, so at low frame rates a step lasts
		// longer than its FlashTime entry.
		if (iconFlashTime + FlashTime[flashIndex] <= Time.time)
		{
			if (Flash[flashIndex] != null)
			{
				Flash[flashIndex].color = new Color(1f, 1f, 1f, 0f);
			}
			iconFlashTime = Time.time;
			flashIndex++;
			// After index 4 the sequence ends: all flash sprites are made transparent, and
			// stepping stops until StartIconFlash runs again.
			if (flashIndex > MAX_FLASH_INDEX)
			{
				flashIndex = 0;
				startIconFlash = false;
				for (int i = 0; i < Flash.Length; i++)
				{
					if (!(Flash[i] == null))
					{
						Flash[i].color = new Color(1f, 1f, 1f, 0f);
					}
				}
			}
			else if (Flash[flashIndex] != null)
			{
				Flash[flashIndex].color = new Color(1f, 1f, 1f, 1f);
			}
		}
	}

	public void StopEvent()
	{
		for (int i = 0; i < TargetIconTweenScale.Length; i++)
		{
			TargetIconTweenScale[i].enabled = false;
		}
		for (int j = 0; j < ReflectionTweenScale.Length; j++)
		{
			ReflectionTweenScale[j].enabled = false;
		}
		for (int k = 0; k < ReflectionTweenRotation.Length; k++)
		{
			ReflectionTweenRotation[k].enabled = false;
		}
		for (int l = 0; l < ReflectionTweenAlpah.Length; l++)
		{
			ReflectionTweenAlpah[l].enabled = false;
		}
		if (Reflection != null)
		{
			Reflection.SetActive(false);
		}
		for (int m = 0; m < Flash.Length; m++)
		{
			if (!(Flash[m] == null))
			{
				Flash[m].color = new Color(1f, 1f, 1f, 0f);
			}
		}
		startIconFlash = false;
	}
}
