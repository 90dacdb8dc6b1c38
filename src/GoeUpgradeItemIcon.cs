/*
 * Represents one selectable item tile in the upgrade screen, either a base item to upgrade or a
 * material. InitIcons stores the item's data, draws its icon and chooses which counters and level
 * badges show. SetNoMasterGrey later works out the grey mask and badges again from the stored
 * inventory info. Tapping toggles the check mark with a scale tween and sends the tile to
 * messgeReceiver under one of two method names, chosen by the upgrade flag.
 */
using UnityEngine;

public class GoeUpgradeItemIcon : MonoBehaviour 
{
	private	int ID = 0;
	private	int LV = 0;
	/// <summary>
	/// Both stay -1 until InitIcons sets the list position and category.
	/// </summary>
	private	int listIndex = -1;
	private	int itemCategory = -1;
	private	bool isSelect = false;
	private	bool isUpgradeItem = false;
	public	bool isRareItem = false;
	private	GoeInventoryInfo itemInfoData = null;
	
	public GoeItemIconGUI Icon;
	public UISprite	CheckIcon;
	public UISprite	MaxIcon;
	public UISprite	EndIcon;
	public UISprite	PointIcon;
	public UILabel itemNumSplash;
	public UILabel itemNumHold;
	public UILabel itemNumToUse;
	public TweenScale tScale;
	public TweenPosition tPosition;
	private bool isSozai;
	public GameObject messgeReceiver;
	public GoeTouchPanel TouchPanel;
	public UISprite greyMask;
	
	public int GetItemID()
	{
		return this.ID;
	}
	
	public int GetItemListIndex()
	{
		return this.listIndex;
	}
	
	public int GetItemCategory()
	{
		return this.itemCategory;
	}
	
	public bool IsSelect()
	{
    	return this.isSelect;
    }
	
	public bool IsRareItem()
	{
    	return this.isRareItem;
    }
	
	public GoeInventoryInfo GetInventoryInfo()
	{
		return itemInfoData;
	}
	
	public void ShowItemNumGroup(bool isShow)
	{
		itemNumSplash.enabled = isShow;
		itemNumHold.enabled = isShow;
		itemNumToUse.enabled = isShow;
	}
	
	public void SetPointSprite()
	{
		PointIcon.enabled = true;
		tPosition.enabled = true;
	}

	public void InitIcons(int id, int lv, bool pIsChecked, bool pIsUpgradeItem, int pListIndex, int pCategoryID, bool pIsRareItem, GoeInventoryInfo pItemInfoData, bool pIsSozai)
	{
		ID = id;
		LV = lv;
		listIndex = pListIndex;
		itemCategory = pCategoryID;
		isRareItem = pIsRareItem;
		isSozai = pIsSozai;
		
		Icon.Init(id, false, false, lv);
		Icon.changeComit(false);
		CheckIconSet(pIsChecked);
		isUpgradeItem = pIsUpgradeItem;
		itemInfoData = pItemInfoData;
		ShowItemNumGroup(pIsSozai);
		// Material tiles show hold and use counters instead of level badges, and hide the level
		// text by making it fully transparent.
		if(isSozai)
		{
			int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", ID, "category");
			itemNumToUse.text = "0";
			// For categories below 100, one held unit is left out of the shown count, in line with
			// SetNoMasterGrey, which greys such a tile at one unit or fewer. For 100 and above the
			// whole count shows and only zero greys the tile.
			if(category < 100)
			{
				itemNumHold.text = "" + (pItemInfoData.itemNum - 1);
			}
			else
			{
				itemNumHold.text = "" + pItemInfoData.itemNum;
			}
			MaxIcon.enabled = false;
			EndIcon.enabled = false;
			Icon.levelLabel.color = new Color(0f, 0f, 0f, 0f);
		}
		else
		{
			// Non-material tiles show EndIcon at or above the scene's maximum upgrade level and
			// MaxIcon below it.
			if(lv >= GoeUpGradeScene.MaxUpgradeLevel)
			{
				MaxIcon.enabled = false;
				EndIcon.enabled = true;
			}
			else
			{
				MaxIcon.enabled = true;
				EndIcon.enabled = false;
			}
			Icon.levelLabel.color = new Color(1f, 1f, 1f, 1f);
		}
		// The point marker starts hidden; SetPointSprite turns it on.
		PointIcon.enabled = false;
		tPosition.enabled = false;
	}
	
	public void UpdateLevelup()
	{
		// Raises only the stored level and redraws the icon; the badges are left as they were.
		LV++;
		Icon.Init(ID, false, false, LV);
		Icon.changeComit(false);
	}
	
	public void SetNoMasterGrey()
	{
		if(isSozai)
		{
			int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", ID, "category");
			int minItemNum = 1;
			if(category >= 100)
			{
				minItemNum = 0;
			}
			MaxIcon.enabled = false;
			EndIcon.enabled = false;
			if(this.GetInventoryInfo().itemNum <= minItemNum)
			{
				greyMask.enabled = true;
			}
			else
			{
				greyMask.enabled = false;
			}
		}
		else
		{
			// Non-material tiles whose itemMaster is not 1 are greyed with both badges hidden;
			// otherwise the badges follow the inventory info's level, not the level passed to
			// InitIcons.
			if(itemInfoData.itemMaster != 1)
			{
				greyMask.enabled = true;
				MaxIcon.enabled = false;
				EndIcon.enabled = false;
			}
			else
			{
				greyMask.enabled = false;
				if(itemInfoData.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel)
				{
					MaxIcon.enabled = false;
					EndIcon.enabled = true;
				}
				else
				{
					MaxIcon.enabled = true;
					EndIcon.enabled = false;
				}
			}
		}
	}
	
	public void TapIcon()
	{
		tScale.Play(true);
		// The check state is flipped before the message goes out, so the receiver already sees the
		// new IsSelect value.
		ChangeCheck();
		if(isUpgradeItem)
		{
			// 選択されたアイテムが合成の場合はsendMessageを叩いて操作するクラスを変更する
			messgeReceiver.SendMessage("ChangeSelectedMasterItem", this);
		}
		else
		{
			// 選択されたアイテムが素材の場合はsendMessageを叩いて操作するクラスを変更する
			messgeReceiver.SendMessage("ChangeSelectedSozaiItem", this);
		}
	}
	
	public void ResetIcon()
	{
		tScale.Play(false);
		CheckIcon.enabled = false;
		isSelect = false;
	}
	
	public void CheckIconSet(bool _check)
	{
		// The scale tween plays only on an actual change, so setting the same state again does not
		// animate.
		if(isSelect != _check)
		{
			tScale.Play(_check);
		}
		isSelect = _check;
		CheckIcon.enabled = isSelect;
	}
	
	public void ChangeCheck()
	{
		isSelect = !isSelect;
		// フラグが立っているかいないかで表示非表示
		CheckIcon.enabled = isSelect;
		// 拡大動作
		tScale.Play(isSelect);
	}
}
