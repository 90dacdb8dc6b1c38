/*
 * Shows the search destination item held in EmployeeSearch.GetSSD(): the item's name from
 * itemdatas and its icon, or table text 4000052 with the no-icon sprite when the value is -1. The
 * overloads take the widgets and current icon as arguments and return the icon to keep, so the
 * list info panel can reuse the same drawing.
 */
using UnityEngine;

public class GoeSearchDestination : MonoBehaviour
{
	public GameObject		IconRoot;
	GameObject		Icon					= null;
	public UISprite			NonIcon;
	public UILabel			DestinationLabel;
	
	public GoeEmployeeSearch		EmployeeSearch;
	
	// 捜索目的リストから取得した報酬アイテムの設定
	public void SetSearchDestination()
	{
		// 捜索目的があるか
		if(EmployeeSearch.GetSSD().SearchDestination == -1)
		{
			ClearSearchDestination();
		}
		else
		{
			UpdateSearchDestination();
		}
	}
	
	// 捜索目的のクリア
	void ClearSearchDestination()
	{
		// The pooled icon is given back before the placeholder is shown, so no earlier item
		// picture stays on screen.
		RecycleItemIcon();		
		ClearSearchDestination(NonIcon, DestinationLabel);			
	}
	
	// 捜索目的のクリア
	public void ClearSearchDestination(UISprite _NonIcon,  UILabel _DestinationLabel)
	{
		string nothingStr = GoeDataTableManager.Instance.GetText(4000052);
		
		_NonIcon.enabled = true;
		_DestinationLabel.text = nothingStr;
	}
	
	// 捜索目的アイコン、アイテム名のアップデート
	public void UpdateSearchDestination()
	{
		Icon = UpdateSearchDestination(NonIcon, DestinationLabel, Icon, IconRoot);
	}
	
	public GameObject UpdateSearchDestination(UISprite _NonIcon,  UILabel _DestinationLabel,
												GameObject _Icon, GameObject _IconRoot)
	{
		if(EmployeeSearch.GetSSD().SearchDestination > 0)
		{
			int id = EmployeeSearch.GetSSD().SearchDestination;
			int itemNameID = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", id, "text");
			_DestinationLabel.text = GoeDataTableManager.Instance.GetText(itemNameID);
			
			// 画像更新
			_Icon = EmployeeSearch.SetItemIcon(id, _Icon, _IconRoot);
			
			// アイテムのアイコンがあれば
			if(_NonIcon != null){
				_NonIcon.enabled = false;
			}
		}
		
		return _Icon;
	}
	
	// アイコンの解放
	public void RecycleItemIcon()
	{
		if(Icon != null){
				GoeIconPoolManager.Instance.RecycleItemIcon(Icon);
				Icon = null;
		}
	}

}
