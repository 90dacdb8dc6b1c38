/*
 * Drives one character icon in a list. SetCharaIcon fills in the sprite, level, extra-copy count
 * and attribute badge, and InitCharaIcon clears everything back to a blank, unbound state. Callers
 * bind a target and a method name for press, click and long press, and SendMessage delivers them.
 * PressCharaIcon and ReleaseCharaIcon share isFirstTap, pressPosition and the timers: the first
 * press starts a gesture, later press calls add up hold time, and release decides whether it was a
 * tap.
 */
using UnityEngine;

public class BriterenCharaIcon : MonoBehaviour
{
	/// <summary>
	/// Event bindings; a null target or an empty function name makes the matching SendEvent method
	/// return without sending.
	/// </summary>
	[SerializeField]
	private GameObject PressTarget;

	[SerializeField]
	private GameObject ClickTarget;

	[SerializeField]
	private GameObject KeepPressTarget;

	[SerializeField]
	private string functionNamePress;

	[SerializeField]
	private string functionNameClick;

	[SerializeField]
	private string functionNameKeepPress;

	public BriterenCasinoButtonHoldPress ButtonHoldPress;

	public BoxCollider bCollider;

	public UISprite Icon;

	public UILabel Level;

	public UILabel Plus;

	public UISprite zIcon;

	public UILabel Used;

	private float pressTime
	{
		get;
		set;
	}

	public void SetCharaIcon(int cID, int _lv, UIAnchor _anchor)
	{
		this.CharaID = cID;
		this.isFirstTap = false;
		this.ButtonHoldPress.SetUIAnchor(_anchor);
		this.Icon.enabled = true;
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int iconId = tableData.GetIntFromId(this.CharaID, "icon");
		GoeIconManager2.Instance.ApplyIcon(this.Icon, iconId);
		this.Level.enabled = true;
		this.Level.text = _lv.ToString();
		// Owned copies minus one, so a single copy shows no badge; the text is written even while
		// the label is hidden.
		int itemNum = GoeUserStatusManager.Instance.GetItemNumInfo(GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(this.CharaID)) - 1;
		if (itemNum <= 0)
		{
			this.Plus.enabled = false;
		}
		else
		{
			this.Plus.enabled = true;
		}
		this.Plus.text = "+" + itemNum.ToString();
		// When CheckOpenRank6 is true but CharaID is zero or less, zIcon keeps whatever sprite and
		// enabled state it already had.
		if (GoeGenericFunction.Instance.CheckOpenRank6())
		{
			if (this.CharaID > 0)
			{
				this.zIcon.spriteName = GoeGenericFunction.Instance.GetCharaAttributeIcon(this.CharaID);
				this.zIcon.enabled = true;
			}
		}
		else
		{
			this.zIcon.enabled = false;
		}
	}

	public void SetColor(Color col)
	{
		this.Icon.color = col;
		this.zIcon.color = col;
	}

	public void SetSelect(bool _select)
	{
		if (_select)
		{
			this.SetColor(new Color(0.5f, 0.5f, 0.5f, 1f));
			this.Used.enabled = true;
		}
		else
		{
			this.SetColor(Color.white);
			this.Used.enabled = false;
		}
	}

	public void SetPress(GameObject _target, string _function)
	{
		this.PressTarget = _target;
		this.functionNamePress = _function;
	}

	public void SetClick(GameObject _target, string _function)
	{
		this.ClickTarget = _target;
		this.functionNameClick = _function;
	}

	public void SetKeepPress(GameObject _target, string _function)
	{
		this.KeepPressTarget = _target;
		this.functionNameKeepPress = _function;
	}

	public void SetKeepPressTime(float _time)
	{
		this.KeepPressTime = _time;
	}

	/// <summary>
	/// The first call of a gesture records the start position and both clocks and sends the press
	/// event; later calls only do work when a keep-press time is set.
	/// </summary>
	private void PressCharaIcon()
	{
		if (!this.isFirstTap)
		{
			this.pressPosition = Input.mousePosition;
			this.pressTime = Time.time;
			this.isFirstTap = true;
			this.KeepPressCount = 0f;
			this.beforeTime = Time.realtimeSinceStartup;
			this.SendEventPress();
		}
		else if (this.KeepPressTime > 0f)
		{
			// Uses realtimeSinceStartup, so Time.timeScale does not affect the hold; with calls
			// 0.2 s apart and KeepPressTime 0.5, the third later call reaches 0.6 and fires.
			float num = Time.realtimeSinceStartup - this.beforeTime;
			this.beforeTime = Time.realtimeSinceStartup;
			this.KeepPressCount += num;
			if (this.KeepPressCount >= this.KeepPressTime)
			{
				if (Vector3.Distance(this.pressPosition, Input.mousePosition) < this.tapApprovalDistance)
				{
					this.SendEventKeepPress();
				}
				// Once the threshold is reached, the hold is cancelled even if the pointer moved
				// too far for the long-press event to fire.
				this.ButtonHoldPress.PressCancel();
			}
		}
	}

	private void ReleaseCharaIcon()
	{
		// A tap needs a short press, measured in scaled game time from the first press, and little
		// pointer movement.
		if (Time.time - this.pressTime < this.tapApprovalTime && Vector3.Distance(this.pressPosition, Input.mousePosition) < this.tapApprovalDistance)
		{
			this.SendEventClick();
		}
		// Clearing this lets the next press call start a new gesture.
		this.isFirstTap = false;
	}

	private void SendEventPress()
	{
		if (this.PressTarget == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(this.functionNamePress))
		{
			return;
		}
		this.PressTarget.SendMessage(this.functionNamePress, SendMessageOptions.DontRequireReceiver);
	}

	private void SendEventClick()
	{
		if (this.ClickTarget == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(this.functionNameClick))
		{
			return;
		}
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
		// Click and keep-press pass CharaID as the message argument; press sends none.
		this.ClickTarget.SendMessage(this.functionNameClick, this.CharaID, SendMessageOptions.DontRequireReceiver);
	}

	private void SendEventKeepPress()
	{
		if (this.KeepPressTarget == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(this.functionNameKeepPress))
		{
			return;
		}
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
		this.KeepPressTarget.SendMessage(this.functionNameKeepPress, this.CharaID, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Returns the icon to a blank state for reuse: it unbinds all events, hides every overlay,
	/// re-enables the collider, and resets hold timing and tint.
	/// </summary>
	public void InitCharaIcon()
	{
		if (this.Icon != null)
		{
			this.Icon.atlas = null;
		}
		if (this.PressTarget != null)
		{
			this.PressTarget = null;
		}
		if (this.ClickTarget != null)
		{
			this.ClickTarget = null;
		}
		if (this.KeepPressTarget != null)
		{
			this.KeepPressTarget = null;
		}
		this.bCollider.enabled = true;
		this.Used.enabled = false;
		this.zIcon.enabled = false;
		this.Plus.enabled = false;
		this.Level.enabled = false;
		this.Icon.enabled = false;
		this.functionNamePress = string.Empty;
		this.functionNameClick = string.Empty;
		this.functionNameKeepPress = string.Empty;
		this.ButtonHoldPress.SetUIAnchor(null);
		this.KeepPressTime = 0f;
		this.KeepPressCount = 0f;
		this.SetColor(Color.white);
	}

	public float tapApprovalTime;

	public float tapApprovalDistance;

	private Vector3 pressPosition;

	private bool isFirstTap;

	private float beforeTime;

	private float KeepPressTime;

	private float KeepPressCount;

	private int CharaID;
}
