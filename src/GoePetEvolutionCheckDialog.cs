/*
 * Confirmation dialog shared by the evolution step and the equip step. SetDialogInfo fills the
 * labels and a pooled icon for one supporter ID, records the mode and plays the opening tween. OK
 * and cancel ignore taps while either tween is enabled, call back into GoePetEvelution according
 * to the mode, then play the closing tween and drop the background mask. FinishEndTween returns
 * the icon and clears the owner's dialog flag, which lets the waiting evolution request proceed.
 */
using UnityEngine;

public class GoePetEvolutionCheckDialog : MonoBehaviour {
	
	public GoePetEvelution	PetEvelution	=	null;
	
	public TweenPosition	DialogTween		=	null;
	public TweenPosition	DialogTweenEnd	=	null;
	
	public UILabel			PetName			=	null;
	public UILabel			PetSkillName	=	null;
	public UILabel			PetLevel		=	null;
	public UILabel			AtkLabel		=	null;
	public UILabel			HPLabel			=	null;
	public UILabel			TypeLAbel		=	null;
	public UILabel			OKButtonLable	=	null;
	
	public GameObject		ItemIconBase	=	null;
	private	GameObject		ItemIcon		=	null;
	
	/// <summary>
	/// Set on every SetDialogInfo call. It decides the OK label and which GoePetEvelution method OK
	/// and cancel invoke.
	/// </summary>
	private DIALOG_TYPE		DialogType		=	DIALOG_TYPE.EQUIP;
	
	
	public void SetDialogInfo(int sID, DIALOG_TYPE _type) {
		DialogType	=	_type;
		
		int	r			=	GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", sID, "rank");
		int	maxLv		=	GoeGenericFunction.Instance.GetSupporterMaxLevel(r);
		GoeInventoryInfo	iInfo	=	GoeUserStatusManager.Instance.GetItemInfo(sID);
		
		GoeTableData	mstData	=	GoeDataTableManager.Instance.GetTableData("supporter_data");
		
		int	supporterDataIndex	=	GoeDataTableManager.Instance.GetSupporterDataID(sID);
		
		// Labels are filled only when the supporter has a supporter_data row, while the icon and
		// button text are set either way.
		if(mstData.ContainsId(supporterDataIndex)) {
			// 名前
			PetName.text		=	GoeDataTableManager.Instance.GetText(mstData.GetIntFromId(supporterDataIndex,"name_text_id"));
			
			// レベル
			if(iInfo == null) {
				// A supporter the player does not own is shown at level 1 over its max level.
				PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d","1")	+	"/"	+	maxLv.ToString();
			} else {
				if(iInfo.itemLevel == maxLv) {
					// At max level, the level number is replaced by a separate text entry.
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d",GoeDataTableManager.Instance.GetText(2017128))	+	"/"	+	maxLv.ToString();
				} else {
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d",iInfo.itemLevel.ToString())	+	"/"	+	maxLv.ToString();
				}
			}
			
			
			// ATK
			if(iInfo == null) {
				AtkLabel.text	=	GoeGenericFunction.Instance.GetSupporterPlusParam(sID,1,true,true).ToString();
			} else {
				AtkLabel.text	=	GoeGenericFunction.Instance.GetSupporterPlusParam(sID,iInfo.itemLevel,true,true).ToString();
			}
			
			// HP
			if(iInfo == null) {
				HPLabel.text	=	GoeGenericFunction.Instance.GetSupporterPlusParam(sID,1,false,true).ToString();
			} else {
				HPLabel.text	=	GoeGenericFunction.Instance.GetSupporterPlusParam(sID,iInfo.itemLevel,false,true).ToString();
			}
			
			// スキルタイプ
			TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d",GoeGenericFunction.Instance.GetSupporterType(sID));
			
			// スキル名
			if(iInfo == null) {
				PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(sID,1);
			} else {
				PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(sID,iInfo.itemLevel);
			}
		}
		
		// アイコン生成
		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(sID,false,false,0,-1,-1,false,ItemIconBase.transform);
		ItemIcon.transform.localScale = Vector3.one;
		ItemIcon.transform.localPosition = Vector3.zero;
		
		GoeItemIcon	icon	=	ItemIcon.GetComponent<GoeItemIcon>();
		icon.DisableMaxSprite();
		icon.SetDisableAllText();
		icon.bCollider.enabled = false;
		
		if(DialogType == DIALOG_TYPE.EVOLUTION){
			OKButtonLable.text = GoeDataTableManager.Instance.GetText(2017146);
		} else {
			OKButtonLable.text = GoeDataTableManager.Instance.GetText(2017030);
		}
		
		DialogTween.Reset();
		DialogTween.Play(true);
	}
	
	void TapOKButton() {
		
		// Taps are ignored while either tween is still enabled, which stops repeat submissions
		// while the dialog moves.
		if(DialogTween.enabled == true) {return;}
		if(DialogTweenEnd.enabled == true) {return;}
		
		if(DialogType == DIALOG_TYPE.EVOLUTION){
			// 進化処理 -> 進化演出
			PetEvelution.PostEvolutionSupporter();
		} else {
			// 装備するサポーターを変更
			PetEvelution.ChangeEquipSupporter(true);
		}
		
		DialogTweenEnd.Reset();
		DialogTweenEnd.Play(true);
		
		// 2D背景 非表示
		PetEvelution.EquipScene.EquipChange.UpdateSecondMask(false);
	}
	
	public void TapCancelButton() {
		if(DialogTween.enabled == true) {return;}
		if(DialogTweenEnd.enabled == true) {return;}
		
		// Cancel unequips through ChangeEquipSupporter(false) only in equip mode. In evolution
		// mode it just closes.
		if(DialogType == DIALOG_TYPE.EQUIP) {
			PetEvelution.ChangeEquipSupporter(false);
		}
		
		DialogTweenEnd.Reset();
		DialogTweenEnd.Play(true);
	
		// 2D背景 非表示
		PetEvelution.EquipScene.EquipChange.UpdateSecondMask(false);
	}
	
	private void FinishEndTween() {
		RecyclingIcon();
		PetEvelution.DrawEvolutionSupporterCheckDialog = false;
	}

    public enum DIALOG_TYPE {
		EVOLUTION,
		EQUIP
	};
	
	public void RecyclingIcon() {
		// When no icon is held, the pool call is skipped. The field is cleared in both cases, so a
		// second call does nothing.
		if(ItemIcon != null) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
		}
		ItemIcon = null;
	}
	
}
