/*
 * Shows a received gift: the message is built from the sender name and the item's text, and a
 * pooled item icon is placed under ItemIconRoot. The gift may open a one-time tutorial help, and
 * it records the item category in HavePlayerTransWeapon. RecycleItemIcon returns the icon to the
 * pool.
 */
using System;
using System.Collections;
using UnityEngine;

public class GoeInfoPopUpGift : MonoBehaviour
{
	public UILabel Text;
	public GameObject ItemIconRoot;
	private GameObject ItemIcon;

	public void SetGift(int itemID, string name, int type)
	{
		// The item's text id comes from the "text" column of itemdatas.
		string text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemID, "text"));
		ArrayList commonID = new ArrayList
		{
			name,
			text
		};
		// Type 2 uses a different message template, and both templates receive name and item text
		// in that order.
		if (type == 2)
		{
			GoeOptionSettings.Instance.SetFontAll(this.Text, 300000010, commonID);
		}
		else
		{
			GoeOptionSettings.Instance.SetFontAll(this.Text, 300000006, commonID);
		}
		int num = 0;
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(itemID);
		this.ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(itemID, false, false, num, -1, -1, false, this.ItemIconRoot.transform, 1);
		if (this.ItemIcon != null)
		{
			// The pooled icon is reset to unit scale and zero position, and its max and Z markers
			// are turned off.
			this.ItemIcon.transform.localScale = Vector3.one;
			this.ItemIcon.transform.localPosition = Vector3.zero;
			GoeItemIcon component = this.ItemIcon.GetComponent<GoeItemIcon>();
			component.DisableMaxSprite();
			component.DisableZIcon();
		}
		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemID, "category");
		// Help 1019 opens only when FinishTutorial is 1, Transmigration is 0, and the category
		// passes either check; closing it calls CloseTutorial.
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1 && GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.Transmigration) == 0 && (GoeGenericFunction.Instance.PlayerTransmigrationRecipeIDCheck(category) || GoeGenericFunction.Instance.PlayerTransmigrationCategoryCheck(category)))
		{
			CallBack.TutorialCallBack tutorialCallBack = new CallBack.TutorialCallBack(this.CloseTutorial);
			GoePopUpManager.Instance.DrawHelp(1019, tutorialCallBack);
		}
		// The IndexOf check adds each category at most once.
		if (GoeGenericFunction.Instance.PlayerTransmigrationCategoryCheck(category) && GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.IndexOf(category) == -1)
		{
			GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.Add(category);
		}
	}

	private void CloseTutorial()
	{
		// Marks tutorial 19 and saves it to the server; the result is ignored by the empty
		// callback.
		GoeUserStatusManager.Instance.SetTutorialsList(19);
		CallBack.NetWorkCallBack netWorkCallBack = new CallBack.NetWorkCallBack(this.FinSaveUserTutorial);
		GalreBexVariable.Instance.SaveUserTutorial(netWorkCallBack);
	}

	private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
	{
	}

	public void RecycleItemIcon()
	{
		// The field is cleared after recycling, so a second call does nothing.
		if (this.ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(this.ItemIcon);
			this.ItemIcon = null;
		}
	}
}
