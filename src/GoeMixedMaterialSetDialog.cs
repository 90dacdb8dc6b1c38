/*
 * Drives the material detail dialog of the mixing screen: the item name, up to three route labels,
 * a pooled item icon with an owned count, and a toggle for the tracked target.
 * SetMaterialSetDialog fills the UI through InitUI and UpdateTargetButtonText, then plays
 * DialogTween forward. StartTweenEnd then enables the OK collider and sets the back button state.
 * The OK button sets a back button wait, deactivates the object after 0.31 seconds and plays the
 * tween in reverse. FinishTweenEnd then turns the material list colliders back on. Each tween
 * direction registers its own finish callback on DialogTween.
 */
using UnityEngine;
using System.Collections;

public class GoeMixedMaterialSetDialog : MonoBehaviour {

	public GameObject myObject;
	public UILabel ItemName;

	public UILabel[] RouteLabel;

	public GoeMixedCheck goeMixedCheck;

	public TweenPosition DialogTween;

	public BoxCollider ButtonOKCollider;

	public GoeTextController targetText;
	/// <summary>
	/// The target button shows this text ID when the item is not the current target, and
	/// unSettargetButtonTextId when it is.
	/// </summary>
	public int targetButtonTextId = 2008545;
	public int unSettargetButtonTextId = 2008546;

	private GoeItemIcon RecipeMixedResultItemIconScr;
	public GameObject IconBase;
	private GameObject ItemIcon;

	public bool DrawMaterialSetDialog = false;

	int SelectItemID = 0;
	int MixedRecipeID = 0;

	public GoeMixedRouteTextData goeMixedRouteTextData = null;

	/// <summary>
	/// The owned count shown on the icon, worked out in InitUI and reused by
	/// UpdateTargetButtonText.
	/// </summary>
	int haveNum = 0;

	void Awake()
	{
		// myObject must be assigned before SetActive below, which does nothing while it is null,
		// so the dialog starts hidden.
		myObject = gameObject;

		//ロックマスク初期化
		if (goeMixedCheck != null) {
			goeMixedCheck.UpdateThirdMask(false ,false);
		}

		if (ButtonOKCollider != null) {
			ButtonOKCollider.enabled = false;	
		}

		goeMixedRouteTextData = new GoeMixedRouteTextData();

		SetActive(false);
	}

	public void SetActive(bool sw)
	{
		if (myObject != null) {
			myObject.SetActive (sw);	
		}
	}

	public void SetMaterialSetDialog (int id ,GoeMixedRouteTextData route_text_data ,int mixedRecipeId)
	{
		if (route_text_data == null) {
			return;
		}

		// The OK collider stays off while the dialog opens and is enabled only by StartTweenEnd
		// when the tween finishes.
		if (ButtonOKCollider != null) {
			ButtonOKCollider.enabled = false;
		}

		SelectItemID = id;
		MixedRecipeID = mixedRecipeId;
		goeMixedRouteTextData = route_text_data;

		int textid = 0;
		// The loop always reads three entries, so both route_text_data.textid and RouteLabel need
		// at least three elements. A negative text ID leaves the label empty.
		for (int ii=0; ii<3; ii++) {
			if(route_text_data.textid == null)
			{
				continue;
			}
			textid = route_text_data.textid[ii];
			UILabel routeLabelObj = RouteLabel[ii];
			if(routeLabelObj == null)
			{
				continue;	
			}
			if (textid < 0) {
				routeLabelObj.text = string.Empty;
			} else {
				routeLabelObj.text = GoeDataTableManager.Instance.GetText(textid);
			}
		}

		InitUI();
		UpdateTargetButtonText();

		DrawMaterialSetDialog = true;

		if (DialogTween != null) {
			DialogTween.eventReceiver = this.gameObject;
			DialogTween.callWhenFinished = "StartTweenEnd";
			DialogTween.Play(true);
		}
	}

	/// <summary>
	/// Clearing the receiver and callback stops a later finish of the same tween from calling
	/// StartTweenEnd again. CloseDialog registers its own callback.
	/// </summary>
	public void StartTweenEnd()
	{
		if (ButtonOKCollider != null) {
			ButtonOKCollider.enabled = true;	
		}
		if (goeMixedCheck != null && goeMixedCheck.goeMixedScene != null) {
			goeMixedCheck.goeMixedScene.setMixedBackButtonState(GoeMixedBackButton.State.MiXED_CHECK_ROUTE_WINDOW);
		}

		DialogTween.eventReceiver = null;
		DialogTween.callWhenFinished = string.Empty;
	}

	public void InitUI()
	{
		ItemName.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "text"));

		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);

		haveNum = 0;

		if (info == null) {
			haveNum = 0;
		} else {

			bool sw = true;
			// The count is reduced by one when the scene reports the item in the minus-count
			// category, and also when goeMixedCheck or its scene is missing.
			if (goeMixedCheck != null
			    && goeMixedCheck.goeMixedScene != null
			    && (!goeMixedCheck.goeMixedScene.isMixedMinusItemNumCategoryItemTable(SelectItemID))) {
				sw = false;
			}

			if(sw == true)
			{
				haveNum = info.itemNum - 1;
			}
			else
			{
				haveNum = info.itemNum;
			}

			// For example, itemNum 1 gives 0 and itemNum 0 gives -1, which is clamped to 0.
			if (haveNum < 0) {
				haveNum = 0;
			}
		}

		// Unlike the check above, this line reads goeMixedCheck.goeMixedScene directly, so both
		// must be assigned. The tutorial bonus is added after the clamp.
		if (goeMixedCheck.goeMixedScene.getTutorialsFlag() == true) {
			haveNum += goeMixedCheck.goeMixedScene.TutorialPlusMaterialNum;
		}

		bool newFlag = false;
		// The icon is taken from the pool only the first time. Later openings call Init again on
		// the same component with the new item and count.
		if(ItemIcon == null)
		{
			ItemIcon= GoeIconPoolManager.Instance.CreateItemIcon(SelectItemID,false,newFlag,0,haveNum,-1,false,IconBase.transform,false, true);
			if (ItemIcon != null) {
				ItemIcon.transform.localPosition = Vector3.zero;
				ItemIcon.transform.localScale = Vector3.one;

				RecipeMixedResultItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();
			}
		}
		else
		{
			if(RecipeMixedResultItemIconScr != null)
			{
				RecipeMixedResultItemIconScr.Init(SelectItemID, false,false,0, haveNum, -1, false, true, false, true);
				RecipeMixedResultItemIconScr.changeComit(false);
			}
		}

		if (RecipeMixedResultItemIconScr != null) {
			RecipeMixedResultItemIconScr.DisableMaxSprite();
			RecipeMixedResultItemIconScr.DisableZIcon();
			RecipeMixedResultItemIconScr.SetDisableUse(true);
		}

		//ゲージ仮更新
		UpdateProvisionalGageVal();
		//総消費金額仮更新
		UpdateProvisionalTotalCoin();
	}

	//仮更新用・展開更新
	void UpdateMaterialItemSlider()
	{
	}

	//仮更新用・ゲージ更新
	void UpdateProvisionalGageVal()
	{
	}
	
	//仮更新用・総消費金額更新
	void UpdateProvisionalTotalCoin()
	{
	}

	/// <summary>
	/// The back button wait and WaitCloseMask both use 0.31 seconds. The object is deactivated only
	/// when the scene exists, but the close tween always starts.
	/// </summary>
	public void TapOKButton()
	{
		if (goeMixedCheck.goeMixedScene != null) {
			goeMixedCheck.goeMixedScene.setMixedBackButtonState (GoeMixedBackButton.State.NONE);
			goeMixedCheck.goeMixedScene.goeMixedBackButton.WaitInputBackButtonEvent = true;
			StartCoroutine (goeMixedCheck.goeMixedScene.goeMixedBackButton.WaitInputBackButtonEventFunc (0.31f));
			StartCoroutine(WaitCloseMask());
		}

		CloseDialog();
	}

	public void TapTargetButton()
	{
		// Works as a toggle. If this item and recipe are already the stored target, the target is
		// cleared to 0 and 0. Otherwise they become the target.
		int selectItemId = GoeOptionSettings.Instance.GetTargetItemId();
		int selectMixedRecipeId = GoeOptionSettings.Instance.GetTargetMixedRecipeId();
		if (selectItemId == SelectItemID && selectMixedRecipeId == MixedRecipeID) {
			GoeOptionSettings.Instance.SetTargetItemAndMixedRecipeId(0, 0);
		} else {
			GoeOptionSettings.Instance.SetTargetItemAndMixedRecipeId(SelectItemID, MixedRecipeID);
		}

		// The button text, the target mark on the material icons and the scene's frame icon are
		// refreshed so they all match the new setting.
		UpdateTargetButtonText();
		goeMixedCheck.UpdateMaterialTargetIcon();
		if (goeMixedCheck.goeMixedScene != null) {
			goeMixedCheck.goeMixedScene.UpdateMixedFrameIcon();
		}
	}

	IEnumerator WaitCloseMask()
	{
		yield return new WaitForSeconds(0.31f);
		SetActive(false);
	}
	

	public void CloseDialog()
	{
		DrawMaterialSetDialog = false;

		//閉じる時は先にコライダーOFF
		if (ButtonOKCollider != null) {
			ButtonOKCollider.enabled = false;
		}

		if (DialogTween != null) {
			// The reverse play starts before the finish callback is set, so the callback has to
			// stay registered until the reverse tween ends.
			DialogTween.Play(false);

			DialogTween.eventReceiver = this.gameObject;
			DialogTween.callWhenFinished = "FinishTweenEnd";

			//ここでトゥイーンと同期してマスクを解除する
			goeMixedCheck.UpdateThirdMask(false ,true);
		}
	}

	public void FinishTweenEnd()
	{
		//ダイアログが閉じた時（トゥイーン完了後）にリストコライダーON

		if (goeMixedCheck != null) {

			goeMixedCheck.SetMaterialIconListCollider(true);

			if (goeMixedCheck.goeMixedScene != null) {
				goeMixedCheck.goeMixedScene.setMixedDispState(GoeMixedScene.MixedDispState.MiXED_CHECK_ROUTE_WINDOW_FINISH, true);
			}
		}
	}

	/// <summary>
	/// Returns the icon to the pool.
	/// </summary>
	public void RecyclingIcon()
	{
		if (ItemIcon != null) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
		}
	}

	private void UpdateTargetButtonText()
	{
		if (targetText != null) {
			// The button reads as unset only when both the item ID and the recipe ID match the
			// stored target.
			if (SelectItemID == GoeOptionSettings.Instance.GetTargetItemId()
			    && MixedRecipeID == GoeOptionSettings.Instance.GetTargetMixedRecipeId()) {
				targetText.TextID = unSettargetButtonTextId;
			} else {
				targetText.TextID = targetButtonTextId;
			}
			targetText.UpdateText();
			
			bool newFlag = false;
			// This repeats InitUI's icon handling with the current haveNum. After InitUI has run,
			// it usually takes the Init branch.
			if(ItemIcon == null)
			{
				ItemIcon= GoeIconPoolManager.Instance.CreateItemIcon(SelectItemID,false,newFlag,0,haveNum,-1,false,IconBase.transform,false, true);
				if (ItemIcon != null) {
					ItemIcon.transform.localPosition = Vector3.zero;
					ItemIcon.transform.localScale = Vector3.one;
					
					RecipeMixedResultItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();
				}
			}
			else
			{
				if(RecipeMixedResultItemIconScr != null)
				{
					RecipeMixedResultItemIconScr.Init(SelectItemID, false,false,0, haveNum, -1, false, true, false, true);
					RecipeMixedResultItemIconScr.changeComit(false);
				}
			}
			
			if (RecipeMixedResultItemIconScr != null) {
				RecipeMixedResultItemIconScr.DisableMaxSprite();
				RecipeMixedResultItemIconScr.DisableZIcon();
				RecipeMixedResultItemIconScr.SetDisableUse(true);
			}

		}
	}
}
