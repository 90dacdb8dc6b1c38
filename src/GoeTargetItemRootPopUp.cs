/*
 * Shows a popup for the item chosen as the target in the option settings. SetUp fills three route
 * labels from GoeMixedRouteTextData, then InitUI shows the item's name and a pooled icon with an
 * owned count, and a position tween slides the popup in. DisabledTargetItemRootPopUp returns the
 * icon to the pool and hides the object, and TapOKButton asks the popup controller to close it.
 */
using UnityEngine;


public class GoeTargetItemRootPopUp : MonoBehaviour
{
	public UILabel ItemName = null;
	public UILabel[] RouteLabel = null;

	public GoeStageSelectManager sManager = null;
	
	public TweenPosition tPosition = null;
	public GameObject IconBase = null;
	private GameObject ItemIcon = null;

	public bool DrawMaterialSetDialog = false;
	private int SelectItemID = 0;
	
	
	private int haveNum = 0;

	public GoeMixedRouteTextData goeMixedRouteTextData = null;

	private void Awake() {
		
		goeMixedRouteTextData = new GoeMixedRouteTextData();

		DisabledTargetItemRootPopUp();
	}

	public void EnabledTargetItemRootPopUp(){
		gameObject.SetActive( true );
	}
	
	public void DisabledTargetItemRootPopUp(){

		if( ItemIcon != null ) {
			GoeIconPoolManager.Instance.RecycleItemIcon( ItemIcon );
			ItemIcon = null;
		}
		
		gameObject.SetActive( false );
	}

	/// <summary>
	/// Returns false when there is no route data or no tween. A negative text id blanks its label,
	/// and null labels are skipped.
	/// </summary>
	public bool SetUp() {

		if( goeMixedRouteTextData == null ) {
			return false;
		}


		SelectItemID = GoeOptionSettings.Instance.GetTargetItemId();

		GoeMixedRouteTextData scr = null;
		scr = goeMixedRouteTextData.getMixedItemRouteTextAll( SelectItemID );
		if( scr != null ) {
			int textId = 0;
			
			for( int i=0; i<3; i++) {

				textId = 0;
				if( scr.textid != null ) {

					textId = scr.textid[i];

					UILabel label = RouteLabel[i];
					if( label == null ) {
						continue;
					}

					if( textId < 0 ) {
						label.text = string.Empty;
					}
					else {
						label.text = GoeDataTableManager.Instance.GetText( textId );
					}
				}	// if( scr.textid != null )
			}
		}

		InitUI();
		DrawMaterialSetDialog = true;
		
		if( tPosition != null ) {
			tPosition.Play( true );

			return true;
		}

		return false;
	}

	public void InitUI() {
		ItemName.text = GoeDataTableManager.Instance.GetText( GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", SelectItemID, "text" ) );

		GoeInventoryInfo itemData = GoeUserStatusManager.Instance.GetItemInfo( SelectItemID );
		haveNum = 0;
		if( itemData != null ) {
			bool flag = true;
			GoeTableData itemDatas = GoeDataTableManager.Instance.GetTableData( "itemdatas" );
			if( itemDatas.ContainsId(SelectItemID) ) {
				int itemCate = itemDatas.GetIntFromId( SelectItemID, "category" );
				if( GoeGenericFunction.Instance.CheckAllSellItem(itemCate) ){
					flag = false;
				}
			}
			
			// One unit is held back from the shown count when the item is missing from itemdatas
			// or its category fails CheckAllSellItem. For example, 1 owned shows 0, and the count
			// never drops below 0.
			if( flag ){	
				haveNum = itemData.itemNum - 1;
			}else{
				haveNum = itemData.itemNum;
			}
			if( haveNum < 0 ) {
				haveNum = 0;
			}
		}

		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon( SelectItemID, false, false, 0, haveNum, -1, false, IconBase.transform, false, true );
		
		if( ItemIcon != null ) {
			
			ItemIcon.transform.localPosition = Vector3.zero;
			ItemIcon.transform.localScale = Vector3.one;
		
			GoeItemIcon icon = ItemIcon.GetComponent<GoeItemIcon>();
			if( icon != null ) {
				
				icon.DisableMaxSprite();
				icon.DisableZIcon();
				icon.SetDisableUse(true);
			}
		}
	}

	/// <summary>
	/// Ignored while the slide tween is still running.
	/// </summary>
	public void TapOKButton() {
		if( tPosition.enabled ) {
			return;
		}
		
		sManager.sPopUpController.CloseTargetItemRoot();
	}
}
