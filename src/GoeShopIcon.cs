/*
 * Shows one item cell in the sell list. SetIcon stores the item ID and slot index, draws the icon,
 * fills in the owned and selected counts, hides the check mark and sets a level badge. The counts
 * come from the user's inventory and from the sell list held by ShopSell. The selection calls only
 * toggle Select and the check mark.
 */
using UnityEngine;
using System.Collections;

public class GoeShopIcon : MonoBehaviour {
	public UISprite		Icon;
	public UISprite		CheckIcon;
	public UILabel		Max;
	public UILabel		Now;
	public UISprite		maxSprite;
	public UISprite		endSprite;

	private int			IconID;
	private bool		Select;
	private int			Index;

	public GoeShopSell	ShopSell;


	public void SetIcon(int _id, int _lv, int _index)
	{
		IconID = _id;
		Index = _index;

		GoeIconManager2.Instance.ApplyIcon(Icon, IconID);
	UpdateNum();

		// チェック
		CheckIcon.enabled = false;

		SetMaxSprite();
	}	

	public void UpdateNum()
	{
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(IconID);
		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", IconID, "category");

		
		// Items whose category is at or above StrengtheningBallStartID show their full owned
		// count. Others show one less, so 3 owned reads "2".
		if (category >= GoeDynamicStatusManager.Instance.StrengtheningBallStartID) {
			Max.text = (itemInfo.itemNum).ToString();

		} else {
			Max.text = (itemInfo.itemNum - 1).ToString();
		}

		// Now shows the count stored in ShopSell's sell list under this item ID, or 0 when the
		// item is not listed.
		System.Collections.Hashtable hash = ShopSell.GetSellList();

		if (hash.ContainsKey (IconID)) {
			GoeSellItem info = (GoeSellItem)hash[IconID];
			Now.text = info.Num.ToString();
			
		} else {
			Now.text = "0";
		}
	}

	private void SetMaxSprite()
	{
		// Without maxSprite neither badge is touched, so endSprite is only used alongside it.
		if (maxSprite != null) {
			maxSprite.enabled = false;
			endSprite.enabled = false;

			GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(IconID);
			if (info != null && table.ContainsId(IconID)) {
				// The exp threshold comes from the column "expball_lv" plus the current level;
				// level 2 reads "expball_lv2". Once the item's exp reaches it, the end badge shows
				// at MaxUpgradeLevel and the max badge shows below it.
				int nextExp = table.GetIntFromId(IconID, "expball_lv" + info.itemLevel.ToString());
				int category = table.GetIntFromId(IconID, "category");

				if (category >= GoeDynamicStatusManager.Instance.StrengtheningBallStartID) {
					maxSprite.enabled = false;
					endSprite.enabled = false;
				} else {
					if (info.itemExp >= nextExp) {
						if (info.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel) {
							endSprite.enabled = true;
						} else {
							maxSprite.enabled = true;
						}
					}
				}
			}
		}
	}

	public void UpdateCheckMark(bool _state)
	{
		// チェック
		CheckIcon.enabled = _state;
	}

	public void TapIcon()
	{
		if (!ShopSell.TapCheck()) {
			return;
		}
	}

	public void AllTapIcon()
	{
		Select = true;
		CheckIcon.enabled = true;
	}

	public void SelectIcon()
	{
		Select = true;
		CheckIcon.enabled = true;
	}

	public void NonSelectIcon()
	{
		Select = false;
		CheckIcon.enabled = false;
	}

	public void PressIcon()
	{
		ShopSell.SceneTap();
	}

	public void CheckRankTapIcon(bool state)
	{
		int rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", IconID, "rank");
		// Only items of rank 1 or lower follow the bulk check state; higher ranks keep their
		// current selection.
		if ( rank <= 1) {
			Select = state;
			CheckIcon.enabled = state;
		}
	}

	public int GetIconID()
	{
		return IconID;
	}
}
