/*
 * Shows a confirmation dialog for an item picked from the NPC equipment list. SetSelectItem fills
 * in the name, exp, power, rank stars, icon and an attack preview, then tweens the dialog in and
 * sets DrawItemConfirmationDialog. The list's input checks use that flag to ignore touches.
 * Closing clears the flag and plays the tween in reverse, and the equip button forwards to
 * NPCEquipChange before closing.
 */
using UnityEngine;

public class BriterenNPCItemConfirmationDialog : MonoBehaviour {
	public TweenPosition DialogTween;
	public GoeNPCEquipChange NPCEquipChange;
	public UILabel ItemName;
	public UILabel Param;
	public UILabel DiffParam;
	public UILabel MaxEXP;
	public UILabel NowEXP;
	public UILabel Slash;
	public UISprite DiffParamType;
	public UISprite[] RankStar;
	
	/// <summary>
	/// While true, the equipment list ignores drags and flicks.
	/// </summary>
	public bool DrawItemConfirmationDialog;
	public GameObject EquipButton;
	public GameObject EquipButtonGray;
	
	public GameObject ItemIconBase;
	private GameObject ItemIcon;
	
	private GoeInventoryInfo ItemInfo;


	private int FontSize = 13;
	private int SlashPos = 168;
	private int NowExpPos = 160;


	public void SetSelectItem(int ID) {
		// Items that fail NPCEquipChange.ItemCategoryCheck open no dialog.
		if (!NPCEquipChange.ItemCategoryCheck(ID)) { return; }
		UpdateSelectEquipItemParam(ID);
		DrawItemConfirmationDialog = true;
		DialogTween.Play(true);
	}
	
	private void UpdateSelectEquipItemParam(int ID) {
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		ItemInfo = GoeUserStatusManager.Instance.GetItemInfo(ID);
		ItemName.text = GoeDataTableManager.Instance.GetText(table.GetIntFromId(ID, "text"));
		NowEXP.text = ItemInfo.itemExp.ToString();
		int maxExp = table.GetIntFromId(ID, "expball_lv" + ItemInfo.itemLevel.ToString());
		MaxEXP.text = maxExp.ToString();
		// The length of the max exp text shifts both labels left by FontSize for each extra
		// character: "1200" has 4 characters, so diff is 39, NowEXP moves to x 121 and Slash to x
		// 129.
		int NowEXPLen = MaxEXP.text.Length;
		if ( NowEXPLen > 0 ) {
			int diff = (NowEXPLen-1)*FontSize;
			Vector3 pos = NowEXP.transform.localPosition;
			pos.x = NowExpPos - diff;
			NowEXP.transform.localPosition = pos;
			pos = Slash.transform.localPosition;
			pos.x = SlashPos - diff;
			Slash.transform.localPosition = pos;
		}

		int pow= table.GetIntFromId(ID, "power_lv" + ItemInfo.itemLevel.ToString());
		Param.text = "+" + pow.ToString();
		
		int rank = table.GetIntFromId(ID, "rank");
		GoeGenericFunction.Instance.UpdateRankStarSpriteIconSmall(rank, RankStar);
		for (int i = 0; i < RankStar.Length; i++)
		{
			// Shows rank+1 stars: rank 2 enables stars 0 to 2 and disables the rest.
			if ( i < rank+1 ) {
				RankStar[i].enabled = true;
			}else {
				RankStar[i].enabled = false;
			}
		}
		
		
		
		// The icon is created once under ItemIconBase; later openings reinitialize it in place
		// instead of creating a new one.
		if (ItemIcon == null) {
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(ID, false, false, ItemInfo.itemLevel, -1, -1, false, ItemIconBase.transform);
			ItemIcon.transform.localScale = Vector3.one;
			ItemIcon.transform.localPosition = Vector3.zero;
			GoeItemIcon script = ItemIcon.GetComponent<GoeItemIcon>();
			if ( script != null ) { script.DisableZIcon(); }
		}else {
			GoeItemIcon icon_script = ItemIcon.GetComponent<GoeItemIcon>();
			if (icon_script != null) {
				icon_script.AllErase();
				icon_script.Init (ID, false, false, ItemInfo.itemLevel, -1, -1, false);
				icon_script.changeComit(false);
				icon_script.DisableZIcon();
			}
		}
		
		bool TransCheck = false;
		int AfterPower = table.GetIntFromId(ID, "power_lv" + ItemInfo.itemLevel.ToString());
		GoeNPCSortClass wClass = NPCEquipChange.GetSelectClass();
		int nowWeaponID = GoeGenericFunction.Instance.GetNPCWeapon(wClass.JobID, wClass.LV);
		if (nowWeaponID != 0) {
			GoeNPCSortClass sClass = NPCEquipChange.GetSelectClass();
			GoeNPCWeaponClass.NPCWeaponStr Str = GoeUserStatusManager.Instance.GetNPCWeaponInfo( sClass.JobID );
			GoeInventoryInfo WeaponInfo = GoeUserStatusManager.Instance.GetItemInfo( nowWeaponID );
			int Lv = 0;
			if (WeaponInfo != null) {
				Lv = WeaponInfo.itemLevel;
			}
			int BeforePower = 0;
			// If a weapon is registered, its power at its own level is used; otherwise the level 0
			// power is taken and TransCheck is set, which keeps the equip button active.
			if ( Str != null && Str.Weapon != 0 ) {
				BeforePower = table.GetIntFromId(nowWeaponID, "power_lv" + Lv.ToString());
			}else { TransCheck = true; BeforePower = table.GetIntFromId(nowWeaponID, "power_lv0"); }

			int nowATK = NPCEquipChange.Parent.UpgradeFrame.NowAtk;
			// Removes the current weapon's power from NowAtk and adds the new one: with NowAtk
			// 500, before 120 and after 150, the result is 530 with +30 in green; with after 100
			// it is 480 with -20 in red.
			int OldEquipParam = nowATK - BeforePower;

			int AfterParam = OldEquipParam + AfterPower;
			string AfterPowerString = "+";
			// The plus sign is dropped for negative values because ToString already writes the
			// minus sign.
			if (AfterPower - BeforePower < 0) { AfterPowerString = ""; }
			AfterPowerString += (AfterPower - BeforePower).ToString();
			if (AfterPower - BeforePower < 0) {
				DiffParam.text = "[ffffff]" + AfterParam + "([-][ff0000]" + AfterPowerString + "[-][ffffff])[-]";			
			}else {
				DiffParam.text = "[ffffff]" + AfterParam + "([-][00ff00]" + AfterPowerString + "[-][ffffff])[-]";
			}
		}else {
			int nowATK = NPCEquipChange.Parent.UpgradeFrame.NowAtk;
			
			int AfterParam = nowATK + AfterPower;
			string AfterPowerString = "+" + AfterPower.ToString();
			DiffParam.text = "[ffffff]" + AfterParam + "([-][00ff00]" + AfterPowerString + "[-][ffffff])[-]";
		}
		bool EquipWeaponCheck = false;
		int nowWeaponIDTrans = GoeGenericFunction.Instance.GetNPCWeapon(wClass.JobID, wClass.LV);
		if (nowWeaponIDTrans == ID && !TransCheck) { EquipWeaponCheck = true; }
		// Greys out equipping when the chosen item is already the NPC's weapon.
		if ( EquipWeaponCheck ) {
			EquipButtonGray.SetActive(true);
			EquipButton.SetActive(false);
		}else {
			EquipButtonGray.SetActive(false);
			EquipButton.SetActive(true);
		}
	}
	
	public void CloseDialog() {
		NPCEquipChange.UpdateSecondMask(false);
		DrawItemConfirmationDialog = false;
		DialogTween.Play(false);
	}
	
	public void TapCancelButton() {
		CloseDialog();
	}
	
	public void TapEquipButton() {
		NPCEquipChange.TapEquipButton();
		CloseDialog();
	}
}
