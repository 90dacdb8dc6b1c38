/*
 * Shows an item mix appeal popup with two item icons, the item from sManager.ItemMixedAppealID and
 * the result of its union. SetUp fills the names and icons from the itemdatas and mst_item_unions
 * tables and plays the tween in; it returns false when an ID or row is missing. TapMixedButton
 * hands the ID to GoeDynamicStatusManager and opens the Mixed menu. TapCloseButton defers to the
 * popup controller, and DisabledItemMixedOKPopUp returns both pooled icons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeItemMixedOKPopUp : MonoBehaviour
{
	public UILabel ItemName1;

	public UILabel ItemName2;

	public GoeStageSelectManager sManager;

	public TweenPosition tPosition;

	public GameObject ItemIconBase1;

	public GameObject ItemIconBase2;

	/// <summary>
	/// Both icons come from GoeIconPoolManager; they are recycled and nulled when the popup is
	/// disabled.
	/// </summary>
	private GameObject ItemIcon1;

	private GameObject ItemIcon2;

	private void Awake()
	{
		this.DisabledItemMixedOKPopUp();
	}

	public void EnabledItemMixedOKPopUp()
	{
		base.gameObject.SetActive(true);
	}

	public void DisabledItemMixedOKPopUp()
	{
		if (this.ItemIcon1 != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(this.ItemIcon1);
			this.ItemIcon1 = null;
		}
		if (this.ItemIcon2 != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(this.ItemIcon2);
			this.ItemIcon2 = null;
		}
		base.gameObject.SetActive(false);
	}

	public bool SetUp()
	{
		// An ID of zero or less means there is no appeal to show.
		if (this.sManager.ItemMixedAppealID <= 0)
		{
			return false;
		}
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeTableData unionTable = GoeDataTableManager.Instance.GetTableData("mst_item_unions");
		if (!tableData.ContainsId(this.sManager.ItemMixedAppealID))
		{
			return false;
		}
		if (!unionTable.ContainsId(this.sManager.ItemMixedAppealID))
		{
			return false;
		}
		// Each name label is an NGUI color-tagged heading, then a newline, then the item's text
		// looked up through its "text" column.
		this.ItemName1.text = "[aa77cc]" + GoeDataTableManager.Instance.GetText(2008501) + "[-]";
		this.ItemName1.text += Environment.NewLine;
		this.ItemName1.text += GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(this.sManager.ItemMixedAppealID, "text"));
		this.ItemIcon1 = GoeIconPoolManager.Instance.CreateItemIcon(this.sManager.ItemMixedAppealID, false, false, 0, -1, -1, false, this.ItemIconBase1.transform);
		this.ItemIcon1.transform.localPosition = Vector3.zero;
		this.ItemIcon1.transform.localScale = Vector3.one;
		GoeItemIcon component = this.ItemIcon1.GetComponent<GoeItemIcon>();
		component.DisableZIcon();
		component.SetDisableAllText();
		component.DisableMaxSprite();
		// The result item comes from the union row's "rid" column. If itemdatas lacks that ID,
		// SetUp returns false with ItemIcon1 already created, and DisabledItemMixedOKPopUp later
		// recycles it.
		int resultId = unionTable.GetIntFromId(this.sManager.ItemMixedAppealID, "rid");
		if (!tableData.ContainsId(resultId))
		{
			return false;
		}
		this.ItemName2.text = "[aa77cc]" + GoeDataTableManager.Instance.GetText(2008505) + "[-]";
		this.ItemName2.text += Environment.NewLine;
		this.ItemName2.text += GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(resultId, "text"));
		this.ItemIcon2 = GoeIconPoolManager.Instance.CreateItemIcon(resultId, false, false, 0, -1, -1, false, this.ItemIconBase2.transform);
		this.ItemIcon2.transform.localPosition = Vector3.zero;
		this.ItemIcon2.transform.localScale = Vector3.one;
		component = this.ItemIcon2.GetComponent<GoeItemIcon>();
		component.DisableZIcon();
		component.SetDisableAllText();
		component.DisableMaxSprite();
		this.tPosition.Play(true);
		return true;
	}

	public void TapMixedButton()
	{
		if (this.tPosition.enabled)
		{
			return;
		}
		GoeDynamicStatusManager.Instance.ItemMixedAppealID = this.sManager.ItemMixedAppealID;
		// Drops the manager's head task and returns both phases to SELECT_STAGE before opening the
		// Mixed menu; the popup is deactivated 0.31 seconds after the tween starts playing back.
		this.sManager.GetTask().RemoveAt(0);
		this.sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		this.sManager.PopUpPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		this.tPosition.Play(false);
		base.StartCoroutine(this.WaitCloseItemMixedOKPopUp());
		this.sManager.sMenuController.TapMenuButton("Mixed");
	}

	private IEnumerator WaitCloseItemMixedOKPopUp()
	{
		yield return new WaitForSeconds(0.31f);
		this.DisabledItemMixedOKPopUp();
		yield break;
	}

	public void TapCloseButton()
	{
		if (this.tPosition.enabled)
		{
			return;
		}
		this.sManager.sPopUpController.CloseItemMixedAppeal();
	}
}
