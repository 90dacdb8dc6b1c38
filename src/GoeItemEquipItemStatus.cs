/*
 * Shows the name, power value, exp progress and icon of one equipped item. UpdateItemInfo reads
 * the item's table row and inventory level. The icon is taken from the pool on first use and
 * re-initialised on later calls, until RecyclingIcon returns it.
 */
using UnityEngine;

public class GoeItemEquipItemStatus : MonoBehaviour
{
	public enum	ItemType
	{
		WEAPON,
		ACCSE,
	}
	
	/// <summary>
	/// アイテムグラフィック表示
	/// </summary>
	private	GameObject	ItemIcon;
	
	/// <summary>
	/// アイテム名表示
	/// </summary>
	public	UILabel		Name;
	
	/// <summary>
	/// アイテムの能力値
	/// </summary>
	public	UILabel		Param;
	
	/// <summary>
	/// アイテムの現在EXP
	/// </summary>
	public	UILabel		Exp;
	
	public GameObject 	IconBase;
	
	// アイテムのレベル表示用
	private	int[]	FontSize = new int[2]{14, 9};
	private	int[]	SlashPosW = new int[2]{-76, -45};
	private	int[]	SlashPosA = new int[2]{-76, 245};
	private	int[]	NowExpPosW = new int[2]{-86, -55};
	private	int[]	NowExpPosA = new int[2]{-86, 235};
	
	public	void	UpdateItemInfo(int ID, ItemType type, bool isIconScale)
	{
		GoeTableData TableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(ID);
		Name.text = GoeDataTableManager.Instance.GetText(TableData.GetIntFromId(ID, "text"));
		
		// Table columns are chosen by the item's level: at level 2 this reads "power_lv2" and
		// "expball_lv2", giving text such as "+30" and "12/40".
		int equip_param = TableData.GetIntFromId(ID, "power_lv" + info.itemLevel.ToString());
		Param.text = ("+" + equip_param.ToString());
		int need_exp_ball = TableData.GetIntFromId(ID, "expball_lv" + info.itemLevel.ToString());
		Exp.text  = (info.itemExp.ToString() + "/" + need_exp_ball.ToString());
		int acpect_ratio = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			acpect_ratio = 1;
		}
		GoeItemIcon scr = null;
		
		// The first call creates the icon under IconBase. Later calls clear the existing icon and
		// re-initialise it with the new item, so no second icon is taken from the pool.
		if(ItemIcon == null)
		{
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(ID, false, false, info.itemLevel, -1, -1, false, IconBase.transform);
			ItemIcon.transform.localScale = Vector3.one;
			ItemIcon.transform.localPosition = Vector3.zero;
			scr = ItemIcon.GetComponent<GoeItemIcon>();
			if(scr != null)
			{
				scr.changeComit(false);
			}
		}
		else
		{
			scr = ItemIcon.GetComponent<GoeItemIcon>();
			if(scr != null)
			{
				scr.AllErase();
				scr.Init(ID, false, false, info.itemLevel, -1, -1, false);
				scr.changeComit(false);
			}
		}
		
		// isIconScale switches the icon's max tween on or off.
		if(isIconScale == true)
		{
			scr.EnabledMaxTween();
		}
		else
		{
			scr.DisabledMaxTween();
		}
	}
	
	/// <summary>
	/// ItemIcon is cleared after recycling, so a later UpdateItemInfo takes a new icon from the
	/// pool.
	/// </summary>
	public	void	RecyclingIcon()
	{
		if(ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			ItemIcon = null;
		}
	}
}
