/*
 * Shows one of three detail sections (supporter, destination or auxiliary item) inside a selection
 * list by handing its own widgets to the matching EmployeeSearch component. Init clears and hides
 * every section, then SetInfoType turns on the chosen one and fills it. One Icon field and one
 * NonIcon sprite serve all three sections.
 */
using UnityEngine;

public class GoeSearchListInfo : MonoBehaviour
{
	public GameObject		IconRoot;
	public GameObject		SupporterRoot;
	GameObject		Icon					= null;
	public UISprite			NonIcon;
	public UILabel			SupporterName;
	public UILabel			AtkLablel;
	public UILabel			HPLabel;
	public UILabel			TypeLabel;
	public UILabel			LevelLabel;
	public UILabel			SkillName;
	public UILabel			DestinationLabel;
	public UILabel			ItemName;
	public UILabel			Paramater;
	
	public GoeEmployeeSearch		EmployeeSearch;
	
	GoeSearchSelectList.LIST_TYPE ListType;
	
	public void Init()
	{
		// クリア
		EmployeeSearch.SupporterInfo.ClearSuporterInfo(NonIcon, SupporterName, AtkLablel, HPLabel, TypeLabel, LevelLabel, SkillName);
		EmployeeSearch.Destination.ClearSearchDestination(NonIcon, DestinationLabel);
		EmployeeSearch.AuxiliaryItems.ClearAuxiliaryItems(NonIcon, ItemName, Paramater);
		
		SupporterRoot.SetActive(false);
		DestinationLabel.enabled = false;
		ItemName.enabled = false;
		Paramater.enabled = false;
		RecycleItemIcon();
	}
	
	// リストを何にするか
	public void SetInfoType(GoeSearchSelectList.LIST_TYPE _type)
	{
		ListType = _type;
		
		if(ListType == GoeSearchSelectList.LIST_TYPE.SUPPORTER)
		{
			SupporterRoot.SetActive(true);
			// The current icon goes in and the returned one is kept, so repeated calls reuse or
			// replace a single pooled icon.
			Icon = EmployeeSearch.SupporterInfo.UpdateSupporterInfo(NonIcon, SupporterName, AtkLablel, HPLabel, TypeLabel, LevelLabel, SkillName,
																	Icon, IconRoot);
		}
		else if(ListType == GoeSearchSelectList.LIST_TYPE.DESTINATION)
		{
			DestinationLabel.enabled = true;
			Icon = EmployeeSearch.Destination.UpdateSearchDestination(NonIcon, DestinationLabel,
																	Icon, IconRoot);
		}
		else
		{
			ItemName.enabled = true;
			Paramater.enabled = true;
			Icon = EmployeeSearch.AuxiliaryItems.UpdateAuxiliaryItems(NonIcon, ItemName, Paramater,
																	Icon, IconRoot);
		}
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
