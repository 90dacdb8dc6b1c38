/*
 * Shows one gift item's icon with its held count minus one, and passes taps to the shared
 * GoeGiftSelect, which can refuse them through TapCheck.
 */
using UnityEngine;

public class GoeGiftIcon : MonoBehaviour
{
	public UISprite Icon;
	public UILabel	Max;
	private int	IconID;
	public GoeGiftSelect GiftSelect = null;
	public BoxCollider bCollider;
	
	public void SetIcon( int _id ,int _lv )
	{
		IconID = _id;
		GoeIconManager2.Instance.ApplyIcon(Icon,_id);
		
		UpdateNum();
	}
	
	public void UpdateNum()
	{
		GoeInventoryInfo Item = GoeUserStatusManager.Instance.GetItemInfo(IconID);
		Max.text = (Item.itemNum-1).ToString();
	}

	public void TapIcon()
	{
		if( !GiftSelect.TapCheck() )
		{
			return;
		}
		GiftSelect.ItemIconTap( IconID );
	}
	
	public void PressIcon()
	{
		GiftSelect.SceneTap();
	}
}
