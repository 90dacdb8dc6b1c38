/*
 * Shows a characteristic's name and colored line from table data, and opens a detail popup when
 * the icon is held. The code treats PressCharacteristicIcon as called repeatedly during a hold.
 * The first call records the position, and each later call adds the real time elapsed since the
 * previous one. Once the total reaches KeepPressTime with little pointer movement, a popup is
 * created and expanded. ReleaseCharacteristicIcon asks the popup to collapse and destroys it after
 * the animation, while FoecrDeleateCharacteristicInfoText tears it down at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BriterenCharacteristicIcon : MonoBehaviour
{
	public GameObject CharacteristicInfoTextPrefab;

	private GameObject CharacteristicInfoText;

	public BriterenCasinoButtonHoldPress ButtonHoldPress;

	private BriterenCharacteristicInfoText CharacteristicInfoTextScr;

	public UILabel Text;

	public UISprite BG;

	public UISprite Line;

	/// <summary>
	/// Set by the first press call of a hold and cleared on release, so that later calls accumulate
	/// time instead of restarting.
	/// </summary>
	private bool isFirstTap;

	/// <summary>
	/// Set once the popup is opened, so further press calls do nothing until release.
	/// </summary>
	private bool DrawInfoText;

	/// <summary>
	/// True while the popup's collapse animation runs, which blocks new presses until the delayed
	/// destroy clears it.
	/// </summary>
	private bool WaitReleaseInfoText;

	private float beforeTime;

	/// <summary>
	/// Real seconds held so far, compared against KeepPressTime (0.4).
	/// </summary>
	private float KeepPressCount;

	private float KeepPressTime = 0.4f;

	private int infoTextID;

	public int InfoTextZPos = -800;

	public float tapApprovalTime;

	/// <summary>
	/// Largest distance the pointer may move from the press point for a hold to still open the
	/// popup.
	/// </summary>
	public float tapApprovalDistance;

	private Vector3 pressPosition;

	/// <summary>
	/// Indexed by the table's type column: 1 to 5 match purple to red in LINE_COLOR, and 6 (CLEAR)
	/// hides the line instead.
	/// </summary>
	private string[] LineColorSprite = new string[]
	{
		string.Empty,
		"line_purple",
		"line_yellow",
		"line_blue",
		"line_green",
		"line_red"
	};

	private float pressTime
	{
		get;
		set;
	}

	public void SetCharacteristicIcon(int aid)
	{
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("characteristic_details_datas");
		this.Text.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(aid, "name_text"));
		this.infoTextID = tableData.GetIntFromId(aid, "info_text");
		int type = tableData.GetIntFromId(aid, "type");
		if (type == 6)
		{
			this.Line.enabled = false;
		}
		else
		{
			this.Line.enabled = true;
			this.Line.spriteName = this.LineColorSprite[type];
		}
	}

	private void PressCharacteristicIcon()
	{
		if (this.WaitReleaseInfoText)
		{
			return;
		}
		if (this.DrawInfoText)
		{
			return;
		}
		if (!this.isFirstTap)
		{
			this.pressPosition = Input.mousePosition;
			this.pressTime = Time.time;
			this.isFirstTap = true;
			this.KeepPressCount = 0f;
			this.beforeTime = Time.realtimeSinceStartup;
		}
		else if (this.KeepPressTime > 0f)
		{
			// Example: calls at 0.0, 0.2 and 0.45 seconds give totals of 0.2 and then 0.45. The
			// second total passes 0.4, so the popup opens if the pointer stayed within
			// tapApprovalDistance. If it did not, the count keeps growing and each later call
			// checks again.
			float num = Time.realtimeSinceStartup - this.beforeTime;
			this.beforeTime = Time.realtimeSinceStartup;
			this.KeepPressCount += num;
			if (this.KeepPressCount >= this.KeepPressTime && Vector3.Distance(this.pressPosition, Input.mousePosition) < this.tapApprovalDistance)
			{
				this.DrawInfoText = true;
				this.StartCharacteristicInfoTextUpdate();
			}
		}
	}

	private void ReleaseCharacteristicIcon()
	{
		this.isFirstTap = false;
		this.DrawInfoText = false;
		if (this.WaitReleaseInfoText)
		{
			return;
		}
		if (this.CharacteristicInfoText == null)
		{
			return;
		}
		// Passing true makes the popup animate back to its collapsed default size.
		this.CharacteristicInfoTextScr.StartCharacteristicInfoTextUpdate(this.infoTextID, true);
		this.WaitReleaseInfoText = true;
		// Started by name so that FoecrDeleateCharacteristicInfoText can stop it with
		// StopCoroutine(string).
		base.StartCoroutine("WaitReleaseCharacteristicInfoText");
	}

	private IEnumerator WaitReleaseCharacteristicInfoText()
	{
		// Waits slightly longer than the popup's tween time AET, so the collapse finishes before
		// the object is destroyed.
		yield return new WaitForSeconds(this.CharacteristicInfoTextScr.AET + 0.01f);
		this.WaitReleaseInfoText = false;
		if (this.CharacteristicInfoText != null)
		{
			UnityEngine.Object.DestroyObject(this.CharacteristicInfoText);
			this.CharacteristicInfoText = null;
			this.CharacteristicInfoTextScr = null;
		}
		yield break;
	}

	private void StartCharacteristicInfoTextUpdate()
	{
		// If the prefab lacks the popup script, the instance is destroyed. Otherwise it is placed
		// under this icon at (0, 40, InfoTextZPos) and told to expand.
		this.CharacteristicInfoText = UnityEngine.Object.Instantiate<GameObject>(this.CharacteristicInfoTextPrefab);
		if (this.CharacteristicInfoText == null)
		{
			return;
		}
		this.CharacteristicInfoTextScr = this.CharacteristicInfoText.GetComponent<BriterenCharacteristicInfoText>();
		if (this.CharacteristicInfoTextScr == null)
		{
			UnityEngine.Object.DestroyObject(this.CharacteristicInfoText);
			return;
		}
		this.CharacteristicInfoText.transform.parent = base.transform;
		this.CharacteristicInfoText.transform.localScale = Vector3.one;
		this.CharacteristicInfoText.transform.localPosition = new Vector3(0f, 40f, this.InfoTextZPos);
		this.CharacteristicInfoTextScr.StartCharacteristicInfoTextUpdate(this.infoTextID, false);
	}

	public void FoecrDeleateCharacteristicInfoText()
	{
		this.isFirstTap = false;
		this.DrawInfoText = false;
		this.WaitReleaseInfoText = false;
		if (this.CharacteristicInfoText == null)
		{
			return;
		}
		// Cancels any pending delayed destroy, then stops the popup's tweens and destroys it
		// immediately.
		base.StopCoroutine("WaitReleaseCharacteristicInfoText");
		if (this.CharacteristicInfoText != null)
		{
			this.CharacteristicInfoTextScr.StopiTween();
			UnityEngine.Object.DestroyObject(this.CharacteristicInfoText);
			this.CharacteristicInfoText = null;
			this.CharacteristicInfoTextScr = null;
		}
	}

	private enum LINE_COLOR
	{
		PURPLE = 1,
		YELLOW,
		BLUE,
		GREEN,
		RED,
		CLEAR
	}
}
