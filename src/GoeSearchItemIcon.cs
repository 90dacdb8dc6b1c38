/*
 * Draws one result cell: the item's icon from itemdatas, a sub icon, and switches for the frame
 * and new marks.
 */
using UnityEngine;

public class GoeSearchItemIcon : MonoBehaviour
{
	public UISprite Icon;
	public UISprite Frame;
	public UISprite New;
	public UISprite SubIcon;
	
	public void SetIconImage(int ImageID)
	{
		// An id missing from itemdatas falls back to icon 0.
		int icon_id = 0;
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if(table.ContainsId(ImageID)){
			icon_id = table.GetIntFromId (ImageID , "icon");
		}
		
		GoeIconManager2.Instance.ApplyIcon(Icon, icon_id);	
		
		// サブアイコンを表示
		GoeGenericFunction.Instance.UpdateDressSubParamIcon(ImageID, SubIcon, 1f);
	}
	
	public void SetFrame(bool _state)
	{
		Frame.enabled = _state;
	}
	
	public void SetNew(bool _state)
	{
		New.enabled = _state;
	}
}
