/*
 * Fills and runs the confirmation dialog for one pet. SetSelectItem loads its name, level, stats,
 * type, skill and icon, shows the cost-off campaign marker when it applies, and greys out the
 * equip button if the pet is already equipped, then plays the open tween. Each button either shows
 * an OK-only popup, or hands the action to GoePetChange and closes. CloseDialog plays the tween
 * backward and deactivates the dialog object 0.32 seconds later.
 */
using System;
using System.Collections;
using UnityEngine;

public class GoePetConfirmationDialog : MonoBehaviour {

	// SceneParts
	public TweenPosition DialogTween;
	public GoePetChange PetChange;

	public UILabel PetName;
	public UILabel PetSkillName;
	public UILabel PetLevel;
	public UILabel AtkLabel;
	public UILabel HPLabel;
	public UILabel TypeLAbel;

	public UISprite CostOffCampain;

	// field
	public bool DrawItemConfirmationDialog;
	/// <summary>
	/// Created on first use and then reused; RecyclingIcon returns it to the pool.
	/// </summary>
	private GameObject ItemIcon;
	public GameObject EquipButton;
	public GameObject EquipButtonGray;
	public GameObject ItemIconBase;

	/// <summary>
	/// Inventory entry of the selected pet; TapUpGradeButton checks its level against the max.
	/// </summary>
	private GoeInventoryInfo ItemInfo;
	private int SelectItemID;

	public void SetSelectItem(int ID) {
		// 選択したアイテムのパラメーターを反映しておく
		SelectItemID = ID;
		UpdateSelectEquipItemParam(ID);
		DrawItemConfirmationDialog = true;
		DialogTween.Play(true);
	}

	private void UpdateSelectEquipItemParam(int ID) {
		// 現在装備しているアイテムのパラメーターを反映する
		GoeTableData sdata = GoeDataTableManager.Instance.GetTableData("supporter_data");
		int sID = GoeDataTableManager.Instance.GetSupporterDataID(ID);
		ItemInfo = GoeUserStatusManager.Instance.GetItemInfo(ID);
		int Rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", ID, "rank");
		int max = GoeGenericFunction.Instance.GetSupporterMaxLevel(Rank);
		PetName.text = GoeDataTableManager.Instance.GetText(sdata.GetIntFromId(sID, "name_text_id"));
		// MAXレベルにしか付かない文字コードを表示のために書き換える
		if(ItemInfo.itemLevel != max) {
			PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", ItemInfo.itemLevel.ToString()) + "/" + max.ToString();
		} else {
			PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", GoeDataTableManager.Instance.GetText(2017128)) + "/" + max.ToString();
		}
		AtkLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(ID, ItemInfo.itemLevel, true, true).ToString();
		HPLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(ID, ItemInfo.itemLevel, false, true).ToString();
		TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", GoeGenericFunction.Instance.GetSupporterType(ID));
		PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(ID, ItemInfo.itemLevel);

		// アイコンの表示ＮＥＷ
		if(ItemIcon == null) {
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(ID, false, false, 0, -1, -1, false, ItemIconBase.transform);
			ItemIcon.transform.localScale = Vector3.one;
			ItemIcon.transform.localPosition = Vector3.zero;
			GoeItemIcon Scr = ItemIcon.GetComponent<GoeItemIcon>();
		} else {
			GoeItemIcon Scr = ItemIcon.GetComponent<GoeItemIcon>();
			if(Scr != null) {
				Scr.AllErase();
				Scr.Init(ID, false, false, 0, -1, -1, false);
				Scr.changeComit(false);
			}
		}

		// コストセールのキャンペーンアイコンが必要か
		CostOffCampain.enabled = false;
		// The marker shows only when the campaign flag is on, the row and the cost_ratio column
		// exist, and the ratio is neither 0 nor 999.
		if(GoeDynamicStatusManager.Instance.PetUpGradeCostOff && sdata.ContainsId(sID) && sdata.ContainsKey("cost_ratio")) {
			int ratio = sdata.GetIntFromId(sID, "cost_ratio");
			if(ratio != 0 && ratio != 999)
				CostOffCampain.enabled = true;
		}

		bool flag = false;
		// The equip button is greyed when the selection matches the equipped supporter id.
		if(PetChange.EquipChange.EquipSupporterID == ID) {
			flag = true;
		}
		// 現在のグレーチェック
		if(flag) {
			EquipButtonGray.SetActive(true);
			EquipButton.SetActive(false);
		} else {
			EquipButtonGray.SetActive(false);
			EquipButton.SetActive(true);
		}
	}

	/// <summary>
	/// Ignored while the tween component is enabled, so a close during the open or close animation
	/// is dropped.
	/// </summary>
	public void CloseDialog() {
		if(DialogTween.enabled == true)
			return;
		PetChange.EquipChange.UpdateSecondMask(false);
		PetChange.EquipScene.StartWaitBackEffectOther();
		DrawItemConfirmationDialog = false;
		DialogTween.Play(false);
		StartCoroutine(WaitCloseDialog());
	}
	private IEnumerator WaitCloseDialog() {
		yield return new WaitForSeconds(0.32f);
		PetChange.EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CONFIRMATION);
		PetChange.EquipScene.UpdateSupporterTickerAnchor();
	}

	public void TapEquipButton() {
		bool same = false;
		// Equipping the pet that is already equipped only shows an OK popup.
		if(PetChange.EquipChange.EquipSupporterID == SelectItemID)
			same = true;
		if(same) {
			// ＯＫだけのダイアログ出す
			CallBack.CallBack callback = PopupClose;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000099);
		} else {
			PetChange.TapEquipButton();
			CloseDialog();
		}
	}

	public void TapUpGradeButton() {
		if(GoeDataTableManager.Instance.ContainsId("itemdatas", SelectItemID) == false) {
			CloseDialog();
			Debug.LogWarning(("Not Supporter Data at ItemDatas"));
			return;
		}
		int Rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "rank");
		int max = GoeGenericFunction.Instance.GetSupporterMaxLevel(Rank);
		// At or above max level, an OK popup is shown instead of opening the upgrade view.
		if(ItemInfo.itemLevel >= max) {
			// ＯＫだけのダイアログ出す
			CallBack.CallBack callback = PopupClose;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000094);
		} else {
			PetChange.TapUpGradeButton();
			CloseDialog();
		}
	}

	public void TapEvolutionButton() {
		// 進化出来ないサポーターはダイアログを出して話す
		if( GoeDynamicStatusManager.Instance.EvolutionPossibleSupporterList.IndexOf(SelectItemID) == -1 ) {
			// ＯＫだけのダイアログ出す
			CallBack.CallBack callback = PopupClose;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000106);
			return;
		}
		PetChange.TapEvolutionButton();
		CloseDialog();
	}

	public void TapCancelButton() {
		CloseDialog();
	}
	/// <summary>
	/// The reference is cleared after recycling, so the next SetSelectItem creates a new icon.
	/// </summary>
	public void RecyclingIcon() {
		if(ItemIcon != null) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			ItemIcon = null;
		}
	}

	// ポップアップコールバック
	private void PopupClose(NorvaLix.CallBackType Type) {
		// Shared by all three OK popups; it removes only the popup and leaves this dialog open.
		GoePopUpManager.Instance.RemoveDialog();
	}
}
