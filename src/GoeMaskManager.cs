using UnityEngine;

/// <summary>
/// マスク管理: opens and closes the darkening masks (GoeMaskAnimation) that lie over the screen
/// and block the taps under them. The shared masks are kept by MaskType; a tap on the stage select
/// or pop-up mask is sent to the receiver set with SetButtonMessage(2).
/// </summary>
public class GoeMaskManager : MonoBehaviour
{
	public enum MaskType
	{
		StageSelectMask,
		PopUpMask,
		ItemMasterNoticeMask,
	}

	private static GoeMaskManager instance;

	public static GoeMaskManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeMaskManager)) as GoeMaskManager;
			}
			return instance;
		}
	}

	/// <summary>The shared masks, in MaskType order.</summary>
	public GoeMaskAnimation[] Masks;
	/// <summary>Tap of the stage select mask.</summary>
	public UIButtonMessage ButtonMessage;
	/// <summary>Tap of the pop-up mask.</summary>
	public UIButtonMessage ButtonMessage2;

	public float MaskTime = 0.3f;
	public float MaskAlpha = 0.5f;

	private GoeMaskAnimation GetMask(MaskType type)
	{
		if (Masks == null || (int)type >= Masks.Length)
		{
			return null;
		}
		return Masks[(int)type];
	}

	public void OpenMask(GoeMaskAnimation mask, float time, float alpha)
	{
		mask.StartMask(time, alpha);
	}

	public void OpenMask(GoeMaskAnimation mask, float time, float alpha, Color color)
	{
		mask.StartMask(time, alpha, color);
	}

	public void OpenMask(MaskType type)
	{
		GoeMaskAnimation mask = GetMask(type);
		if (mask != null)
		{
			OpenMask(mask, MaskTime, MaskAlpha);
		}
	}

	/// <summary>
	/// Blocks the taps with the mask's collider, drawing nothing.
	/// </summary>
	public void OpenMaskCollider(MaskType type)
	{
		GoeMaskAnimation mask = GetMask(type);
		if (mask != null)
		{
			mask.StartMaskColliderOnly();
		}
	}

	public void CloseMask(GoeMaskAnimation mask, float time)
	{
		mask.CloseMask(time);
	}

	public void CloseMask(GoeMaskAnimation mask, float time, Color color)
	{
		mask.CloseMask(time, color);
	}

	public void CloseMask(MaskType type)
	{
		CloseMask(type, MaskTime);
	}

	/// <summary>
	/// A time of 0.01 or less closes at once.
	/// </summary>
	public void CloseMask(MaskType type, float time)
	{
		GoeMaskAnimation mask = GetMask(type);
		if (mask != null)
		{
			CloseMask(mask, time);
		}
	}

	/// <summary>
	/// 表示中か
	/// </summary>
	public bool CheckMaskVisible(MaskType type)
	{
		GoeMaskAnimation mask = GetMask(type);
		return mask != null && mask.gameObject.activeSelf;
	}

	public void SetButtonMessage(GameObject target, string functionName)
	{
		SetMessage(ButtonMessage, target, functionName);
	}

	public void SetButtonMessage2(GameObject target, string functionName)
	{
		SetMessage(ButtonMessage2, target, functionName);
	}

	public void ClearButtonMessage()
	{
		SetMessage(ButtonMessage, null, string.Empty);
	}

	public void ClearButtonMessage2()
	{
		SetMessage(ButtonMessage2, null, string.Empty);
	}

	private void SetMessage(UIButtonMessage message, GameObject target, string functionName)
	{
		if (message != null)
		{
			message.target = target;
			message.functionName = functionName;
		}
	}
}
