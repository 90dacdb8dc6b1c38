/*
 * Each instance fills one equipment row with an item's name, power bonus and experience, and keeps
 * a single icon object under IconBase. On the first update the icon is taken from the pool manager
 * and set to unit scale at the parent's origin. Later updates reuse that object: they call
 * AllErase and Init on its GoeItemIcon component, then make the same display calls as the first
 * time. UpdateItemInfo reads the level and experience from the user's inventory and the rest from
 * the "itemdatas" table, while UpdateIcon only redraws the icon at a level the caller gives.
 * RecyclingIcon hands the object back to the pool.
 */
using UnityEngine;

public class GoeEquipItemStatus : MonoBehaviour
{
	public void UpdateItemInfo(int ID)
	{
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(ID);
		this.Name.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(ID, "text"));
		// Column names are built from the item's current level: at itemLevel 3, power comes from
		// "power_lv3" and the experience cap from "expball_lv3". If those columns held 40 and 50
		// and the item had 12 experience, the labels would read "+40" and "12/50".
		int power = tableData.GetIntFromId(ID, "power_lv" + itemInfo.itemLevel.ToString());
		this.Param.text = "+" + power.ToString();
		int maxExp = tableData.GetIntFromId(ID, "expball_lv" + itemInfo.itemLevel.ToString());
		this.Exp.text = itemInfo.itemExp.ToString() + "/" + maxExp.ToString();
		GoeItemIcon goeItemIcon = null;
		if (this.ItemIcon == null)
		{
			// The pool places the icon under IconBase; scale and position are then reset so it
			// fills the slot at the parent's origin.
			this.ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(ID, false, false, itemInfo.itemLevel, -1, -1, false, this.IconBase.transform);
			this.ItemIcon.transform.localScale = Vector3.one;
			this.ItemIcon.transform.localPosition = Vector3.zero;
			goeItemIcon = this.ItemIcon.GetComponent<GoeItemIcon>();
			if (goeItemIcon != null)
			{
				goeItemIcon.changeComit(false);
				goeItemIcon.DisableMaxSprite();
			}
		}
		else
		{
			goeItemIcon = this.ItemIcon.GetComponent<GoeItemIcon>();
			if (goeItemIcon != null)
			{
				// Both paths end with the same changeComit and DisableMaxSprite calls, so a reused
				// icon looks the same as a newly created one.
				goeItemIcon.AllErase();
				goeItemIcon.Init(ID, false, false, itemInfo.itemLevel, -1, -1, false);
				goeItemIcon.changeComit(false);
				goeItemIcon.DisableMaxSprite();
			}
		}
	}

	/// <summary>
	/// Unlike UpdateItemInfo, the level comes from the caller rather than the inventory, no labels
	/// are touched, and DisableZIcon is also applied.
	/// </summary>
	public void UpdateIcon(int ID, int lv)
	{
		GoeItemIcon goeItemIcon = null;
		if (this.ItemIcon == null)
		{
			this.ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(ID, false, false, lv, -1, -1, false, this.IconBase.transform);
			this.ItemIcon.transform.localScale = Vector3.one;
			this.ItemIcon.transform.localPosition = Vector3.zero;
			goeItemIcon = this.ItemIcon.GetComponent<GoeItemIcon>();
			if (goeItemIcon != null)
			{
				goeItemIcon.changeComit(false);
				goeItemIcon.DisableMaxSprite();
				goeItemIcon.DisableZIcon();
			}
		}
		else
		{
			goeItemIcon = this.ItemIcon.GetComponent<GoeItemIcon>();
			if (goeItemIcon != null)
			{
				goeItemIcon.AllErase();
				goeItemIcon.Init(ID, false, false, lv, -1, -1, false);
				goeItemIcon.changeComit(false);
				goeItemIcon.DisableMaxSprite();
				goeItemIcon.DisableZIcon();
			}
		}
	}

	public void RecyclingIcon()
	{
		// Nothing happens when neither update method has created the icon yet.
		if (this.ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(this.ItemIcon);
		}
	}

	public GameObject IconBase;

	public UILabel Name;

	public UILabel Param;

	public UILabel Exp;

	/// <summary>
	/// Stays null until the first UpdateItemInfo or UpdateIcon call; both methods share this one
	/// object.
	/// </summary>
	private GameObject ItemIcon;
}
