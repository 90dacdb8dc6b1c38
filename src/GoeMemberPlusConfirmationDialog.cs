/*
 * Shows a confirmation dialog for one NPC item: its name and job text, plus two pooled upgrade
 * menus built from the player's inventory entry, one as it stands and one with _doubleUp set. Each
 * call recycles the previous pair first, and the dialog's buttons pass on to the owning scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeMemberPlusConfirmationDialog : MonoBehaviour
{
	public UILabel					JobName;
	public UILabel					CharaName;
	public Transform				BeforeMenuRoot;
	public Transform				AfterMenuRoot;
	public GoeMemberPlusOneScene	MemberPlusOne;

	List<GameObject>    CreateMenuList      = new List<GameObject>();					// 作ったアイコンを保存しておく

	public void SetMemberPlusConfirmationDialo( int _id )
	{
		// 使用中のメニューを回収する
		RecycleNPCUpgradeEquipMenu();

		//名前
		int StrID		= GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _id, "text");
		CharaName.text	= GoeDataTableManager.Instance.GetText(StrID);
		JobName.text	= GoeDataTableManager.Instance.GetText(_id);

		GoeGenericFunction.Instance.AdjustmentTextFontSize( CharaName, 25, 320, 15);
		GoeGenericFunction.Instance.AdjustmentTextFontSize( JobName, 25, 150, 15);

		GoeInventoryInfo npcInventory		= GoeUserStatusManager.Instance.GetItemInfo(_id);

		// ID and JobID both take the inventory item id, and LV and tLV both take the current
		// level, so the before and after menus differ only in _doubleUp.
		GoeNPCSortClass		workC		= new GoeNPCSortClass();

		workC.ID						= npcInventory.itemId;
		workC.JobID           			= npcInventory.itemId;
		workC.LV						= npcInventory.itemLevel;
		workC.tLV						= npcInventory.itemLevel;

		CreateNPCUpgradeEquipMenu(workC, BeforeMenuRoot, false);
		CreateNPCUpgradeEquipMenu(workC, AfterMenuRoot, true);
	}
	void CreateNPCUpgradeEquipMenu( GoeNPCSortClass Class , Transform _root , bool _doubleUp )
	{
		GameObject	npcMenu		= GoeNPCUpgradeEquipMenuPoolManager.Instance.CreateNPCUpgradeEquipMenu(_root);
		BriterenNPCUpgradeEquipMenu	script	= null;
		
		if (npcMenu != null)
		{
			npcMenu.transform.localScale	= Vector3.one;
			npcMenu.transform.localPosition = Vector3.zero;
			
			script							= npcMenu.GetComponent<BriterenNPCUpgradeEquipMenu>();

			// MemberListMove is passed as the owner, as it is for list menus; the collider is then
			// turned off so the preview cannot be tapped, and all its children move to layer 10.
			script.SettingIconList(MemberPlusOne.MemberListMove, Class, _doubleUp);

			script.npcButtonCollider.enabled = false;

			script.SetAllChildrenLayer(10);

			CreateMenuList.Add(npcMenu);
		}
	}

	/// <summary>
	/// 作っていたNPCメニューを回収
	/// </summary>
	public void RecycleNPCUpgradeEquipMenu()
	{
		// Returns every menu made by CreateNPCUpgradeEquipMenu and empties the list, so a repeated
		// call does not keep stale menus.
		for (int i = 0; i < CreateMenuList.Count; ++i)
		{
			GoeNPCUpgradeEquipMenuPoolManager.Instance.RecycleNPCUpgradeEquipMenu(CreateMenuList[i]);
		}
		CreateMenuList.Clear();
	}

	void TapPlusButton()
	{
		MemberPlusOne.TapPlusButton();
	}

	public void TapCancelButton()
	{
		MemberPlusOne.TapConfirmationDialogCancelButton();
	}
}
