/*
 * Shows the end-of-search notice with the supporter's name and icon, and saves a per-slot flag.
 * Closing waits for the slide out and clears sManager.DrawSearchEndPopUp. It then either opens the
 * Search menu with the result shown at once or goes on to the next stage effect.
 */
using UnityEngine;
using System.Collections;

public class GoeSearchEndPopUp : MonoBehaviour
{
	public GoeStageSelectManager sManager;
	
	public TweenPosition tPosition;
	
	public UIPanel[] Panel;
	
	public UISprite SupporterIcon;
	public UILabel TextLabel;
	
	public BoxCollider[] bCollider;
	
	void Awake()
	{
		DisabledSearchEndPopUp();
	}
	
	public void EnabledSearchEndPopUp()
	{
		gameObject.SetActive(true);
		
		for(int i=0; i<Panel.Length; i++) 		Panel[i].enabled = true;
		for(int i=0; i<bCollider.Length; i++) 	bCollider[i].enabled = true;
	}
	public void DisabledSearchEndPopUp()
	{
		for(int i=0; i<Panel.Length; i++) 		Panel[i].enabled = false;
		for(int i=0; i<bCollider.Length; i++) 	bCollider[i].enabled = false;
		
		gameObject.SetActive(false);		
	}
	
	public void SetSearchEndInfo()
	{
		EnabledSearchEndPopUp();
		
		// The name comes from the supporter_data row found through GetSupporterDataID, while the
		// icon is read from itemdatas using the supporter ID itself.
		int supporterID = GoeDynamicStatusManager.Instance.SSD.SupporterID;
		GoeTableData userItems = GoeDataTableManager.Instance.GetTableData("supporter_data");
		int dataID = GoeDataTableManager.Instance.GetSupporterDataID( supporterID );
		string userName = GoeDataTableManager.Instance.GetText(userItems.GetIntFromId(dataID, "name_text_id"));
	
		string promptStr = GoeDataTableManager.Instance.GetText(2019029);
		
		TextLabel.text = promptStr.Replace("%s", userName);
		

        GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int supporterIcon = itemTable.GetIntFromId( supporterID, "icon" );
		GoeIconManager2.Instance.ApplyIcon(SupporterIcon, supporterIcon);
		
		
		// After the slide-in starts, the search token is stored encrypted under a key that ends in
		// the selected slot, so each save slot keeps its own value.
		tPosition.Play(true);
		
		//フラグ立てておく
            GoeCryptPlayerPrefs.Instance.SetIntCrypt("enolseto" + GoeUserStatusManager.Instance.SelectSlot,GoeDynamicStatusManager.Instance.SearchToken);
	}
	
	public void TapOkButton()
	{
		// Taps are ignored while the tween runs or once the pop-up is no longer flagged as shown,
		// so a second tap cannot start another close.
		if(tPosition.enabled == true) return;
		
		if(sManager.DrawSearchEndPopUp == false) return;
		
		tPosition.Play(false);
		
		StartCoroutine(WaitErasePopUp(false));
		
      	sManager.sMenuController.SetWaitTapBackKey();
	}
	
	private void TapResultButton()
	{
		if(tPosition.enabled == true) return;
		
		if(sManager.DrawSearchEndPopUp == false) return;
		
		tPosition.Play(false);
		
		StartCoroutine(WaitErasePopUp(true));
		
      	sManager.sMenuController.SetWaitTapBackKey();
	}
	
	private IEnumerator WaitErasePopUp(bool _gotoSearch)
	{
		yield return new WaitForSeconds(0.31f);
		
		sManager.DrawSearchEndPopUp = false;
		DisabledSearchEndPopUp();
		
		if(_gotoSearch)
		{
			sManager.sPopUpController.RemoveNowEffect();
			
			GoeDynamicStatusManager.Instance.SearchResultImmediatelyDisplay = true;
			
			sManager.sMenuController.TapMenuButton("Search");
		}
		else
		{
			sManager.sController.CheckNextStageEffect();	
		}
	}
}
