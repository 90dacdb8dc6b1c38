/*
 * Fills a panel with the selected auxiliary item from EmployeeSearch.GetSSD(): its name, effect
 * text and icon, or table text 4000052 in both labels when the id is -1. The no-argument methods
 * work on this component's own widgets and Icon field. The overloads take the widgets and current
 * icon as arguments so another panel can draw the same data, and the caller keeps the returned
 * icon to pass back next time.
 */
using UnityEngine;

public class GoeSearchAuxiliaryItems : MonoBehaviour
{
	public GameObject		IconRoot;
	GameObject		Icon					= null;
	public UISprite			NonIcon;
	public UILabel			ItemName;
	public UILabel			Paramater;
	
	public GoeEmployeeSearch		EmployeeSearch;
	
	// 補助アイテムリストから取得した補助アイテムの設定
	public void SetAuxiliaryItems()
	{
		// 補助アイテムがあるか
		if(EmployeeSearch.GetSSD().AuxiliaryItem == -1)
		{
			// A -1 id clears the panel; any other id goes to the update, which draws only positive
			// ids and leaves the widgets as they were otherwise.
			ClearAuxiliaryItems();
		}
		else
		{
			UpdateAuxiliaryItems();
		}
	}
	
	// 補助アイテムのクリア
	public void ClearAuxiliaryItems()
	{
		RecycleItemIcon();
		ClearAuxiliaryItems(NonIcon, ItemName, Paramater);
	}
	
	// 補助アイテムのクリア
	public void ClearAuxiliaryItems(UISprite _NonIcon,  UILabel _ItemName,  UILabel _Paramater)
	{
		string nothingStr = GoeDataTableManager.Instance.GetText(4000052);
		
		_NonIcon.enabled = true;
		_ItemName.text = nothingStr;
		_Paramater.text = nothingStr;
	}
	
	// 補助アイテムアイコン、アイテム名、効果のアップデート
	public void UpdateAuxiliaryItems()
	{
		Icon = UpdateAuxiliaryItems(NonIcon, ItemName, Paramater, Icon, IconRoot);
	}
	
	// 補助アイテムアイコン、アイテム名、効果のアップデート
	public GameObject UpdateAuxiliaryItems(UISprite _NonIcon,  UILabel _ItemName,  UILabel _Paramater,
											GameObject _Icon, GameObject _IconRoot)
	{
		if(EmployeeSearch.GetSSD().AuxiliaryItem > 0)
		{
			int id = EmployeeSearch.GetSSD().AuxiliaryItem;
			int itemNameID = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", id, "text");
			_ItemName.text = GoeDataTableManager.Instance.GetText(itemNameID);
			
			// 効果
			GoeTableData AuxiliaryItemsTable = GoeDataTableManager.Instance.GetTableData("mst_search_items");
			if(AuxiliaryItemsTable.ContainsId(id)){
				// Effect text is set only when mst_search_items has this id; otherwise the label
				// keeps its previous text.
				_Paramater.text = GoeGenericFunction.Instance.CreateParamaterText(AuxiliaryItemsTable, id);
			}
			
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
