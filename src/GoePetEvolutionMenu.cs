/*
 * One row of the evolution list, showing an evolution target, the material it needs and the coin
 * cost, and handling the tap on its button. SetData looks up the row by ID in the table passed in
 * by GoePetEvelution, fills the labels and two pooled icons, then runs EvolutionCheck once to
 * store an error type and choose the button sprites. TapEvolutionButton either shows an OK popup
 * for that stored error or forwards the row's values to the parent. The stored check is not re-run
 * after SetData, so it reflects the state when the list was built.
 */
using UnityEngine;

public class GoePetEvolutionMenu : MonoBehaviour {
	
	public	UIDragPanelContents		DragPanelContents		=	null;
	
	private	GoePetEvelution			PetEvelution			=	null;
	
	public	UILabel					PetName					=	null;
	public	UILabel					PetSkillName			=	null;
	public	UILabel					PetLevel				=	null;
	public	UILabel					AtkLabel				=	null;
	public	UILabel					HPLabel					=	null;
	public	UILabel					TypeLAbel				=	null;
	public	UILabel					NeedCoin				=	null;
	public	UILabel					ItemNum					=	null;
	
	public UISprite					EvolutionButtonSprite	=	null;
	public UIImageButton			EvolutionButton			=	null;
	
	public GameObject				ItemIconBase			=	null;
	public GameObject				ItemIconBase2			=	null;
	private	GameObject				ItemIcon				=	null;
	private	GameObject				ItemIcon2				=	null;
	
	public	BoxCollider				EvolutionButtonCollider	=	null;
	
	
	/// <summary>
	/// Every value except NONE maps to its own popup text key in TapEvolutionButton.
	/// </summary>
	private enum ERROR_TYPE {
		NONE		=	0,
		ID			=	1,
		LV			=	2,
		ITEM_NUM	=	3,
		ITEM_NON	=	4,
		SEARCH		=	5,
		GOLD		=	6
	};
	
	private	ERROR_TYPE	ErrorType;			// エラー判定
	
	private	bool	newFlag;				// 新規入手判定
	private int		AfterSupporterID;		// 進化後のID
	private int		MaterialID;				// 進化素材ID
	private int		MaterialNum;			// 進化必要数
	private	int		Type;					// 進化のタイプ
	private	int		needCoin;				// 必要コイン数
	
	
	// Use this for initialization
	public void SetData(int id, GoeTableData tdata, GoePetEvelution	parent) {
		PetEvelution	=	parent;
		
		InitMenu();
		
		// キー : evol_id
		if(tdata.ContainsKey("evol_id") == false) {
			return;
		}
	
		int	Aid	=	tdata.GetIntFromId(id, "evol_id");
		AfterSupporterID	=	Aid;
		
		int	sid		=	tdata.GetIntFromId(id, "s_id");	// 進化前ID
		int	r		= GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",sid,"rank");	//進化前 のLv数判定
		// The pre-evolution supporter's max level (m) feeds the eligibility check, while the
		// target's max level (q) is only used for display.
		int	m		=	GoeGenericFunction.Instance.GetSupporterMaxLevel(r);
		
		int	r2 = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",AfterSupporterID,"rank");	//進化後 のLv数判定
		int	q	=	GoeGenericFunction.Instance.GetSupporterMaxLevel(r2);
		
		// A target ID of 0 leaves the placeholder labels in place, but icons and costs are still
		// set below.
		if(Aid != 0) {
			GoeInventoryInfo	iInfo	=	GoeUserStatusManager.Instance.GetItemInfo(Aid);
			
			GoeTableData	mstData	=	GoeDataTableManager.Instance.GetTableData("supporter_data");
			
			int	supporterDataIndex	=	GoeDataTableManager.Instance.GetSupporterDataID(Aid);
			
			if(mstData.ContainsId(supporterDataIndex)) {
				// 名前
				PetName.text		=	GoeDataTableManager.Instance.GetText(mstData.GetIntFromId(supporterDataIndex,"name_text_id"));
				
				// レベル
				if(iInfo == null) {
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d","1")	+	"/"	+	q.ToString();
				} else {
					if(iInfo.itemLevel == q) {
						PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d",GoeDataTableManager.Instance.GetText(2017128))	+	"/"	+	q.ToString();
					} else {
						PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d",iInfo.itemLevel.ToString())	+	"/"	+	q.ToString();
					}
				}
				
				
				// ATK
				if(iInfo == null) {
					AtkLabel.text	=	GoeGenericFunction.Instance.GetSupporterPlusParam(Aid,1,true,true).ToString();
				} else {
					AtkLabel.text	=	GoeGenericFunction.Instance.GetSupporterPlusParam(Aid,iInfo.itemLevel,true,true).ToString();
				}
				
				// HP
				if(iInfo == null) {
					HPLabel.text	=	GoeGenericFunction.Instance.GetSupporterPlusParam(Aid,1,false,true).ToString();
				} else {
					HPLabel.text	=	GoeGenericFunction.Instance.GetSupporterPlusParam(Aid,iInfo.itemLevel,false,true).ToString();
				}
				
				// スキルタイプ
				TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d",GoeGenericFunction.Instance.GetSupporterType(Aid));
				
				// スキル名
				if(iInfo == null) {
					PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(Aid,1);
				} else {
					PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(Aid,iInfo.itemLevel);
				}
				
			}
		}
		
		//---- 進化後
		
		// 進化後のアイコン生成
		ItemIcon	=	GoeIconPoolManager.Instance.CreateItemIcon(Aid,false,false,0,-1,-1,false,ItemIconBase.transform);
		ItemIcon.transform.localScale 		=	Vector3.one;
		ItemIcon.transform.localPosition 	=	Vector3.zero;
		
		GoeItemIcon	icon	=	ItemIcon.GetComponent<GoeItemIcon>();
		icon.DisableMaxSprite();
		icon.SetDisableAllText();
		icon.bCollider.enabled = false;
		
		//---- Excel上の人間的には進化素材
		int eAid	=	tdata.GetIntFromId(id, "e_item_id");
		
		// The second icon shows the material rather than the target, and its Z icon is also
		// hidden.
		ItemIcon2	=	GoeIconPoolManager.Instance.CreateItemIcon(eAid,false,false,0,-1,-1,false,ItemIconBase2.transform);
		ItemIcon2.transform.localScale 		=	Vector3.one;
		ItemIcon2.transform.localPosition 	=	Vector3.zero;
		
		icon	=	ItemIcon2.GetComponent<GoeItemIcon>();
		icon.DisableMaxSprite();
		icon.SetDisableAllText();
		icon.DisableZIcon();
		icon.bCollider.enabled = false;
		
		
		
		MaterialID		=	eAid;
		
		// 進化に必要な数
		int	num	=	tdata.GetIntFromId(id, "e_item_num");
		
		GoeInventoryInfo	mInfo	=	GoeUserStatusManager.Instance.GetItemInfo(eAid);
		int	mHave	=	0;
		
		// If the player holds none of the material, 0 is used. For example, needing 5 with 3 held
		// shows 5/3.
		if(mInfo != null)	mHave	=	mInfo.itemNum;
		
		ItemNum.text			=	num.ToString()	+	"/"	+	mHave.ToString();
		MaterialNum				=	num;
		
		// 必要コイン
		needCoin				=	tdata.GetIntFromId(id, "coin");
		NeedCoin.text			=	needCoin.ToString();
		
		// 進化タイプ
		Type					=	tdata.GetIntFromId(id,"type");
		
		// 進化の可能かチェック
		ErrorType		=	EvolutionCheck(Aid,eAid,num,needCoin,sid,m);
		
		// While any error is stored, one sprite is used for every button state. Without an error,
		// hover and pressed get a separate sprite.
		if(ErrorType != ERROR_TYPE.NONE) {
			EvolutionButtonSprite.spriteName	=	"bt_gamestart01_c";
			EvolutionButton.normalSprite		=	"bt_gamestart01_c";
			EvolutionButton.hoverSprite			=	"bt_gamestart01_c";
			EvolutionButton.pressedSprite		=	"bt_gamestart01_c";
		} else {
			EvolutionButtonSprite.spriteName	=	"bt_gamestart01_a";
			EvolutionButton.normalSprite		=	"bt_gamestart01_a";
			EvolutionButton.hoverSprite			=	"bt_gamestart01_b";
			EvolutionButton.pressedSprite		=	"bt_gamestart01_b";
		}
		
		// 新規トークン取得判定
		newFlag	=	false;
		GoeInventoryInfo inventoryInfo	=	GoeUserStatusManager.Instance.GetItemInfo(AfterSupporterID);
		if(inventoryInfo == null) {
			// もってない
			newFlag	=	true;
		}
	}
	
	/// <summary>
	/// Checks run in a fixed order and the first failure is returned: target ID, material ID,
	/// material count, pre-evolution level at max, search lock, then gold. With enough material but
	/// level 49 of 50, the result is LV even if gold is also short.
	/// </summary>
	private ERROR_TYPE EvolutionCheck(int ID, int eID, int num, int coin, int moto, int max) {
		if(ID <= 0) {
			// ベースID判定
			return ERROR_TYPE.ID;
		}
		
		if(eID <= 0) {
			// 進化素材がない
			return ERROR_TYPE.ITEM_NON;
		}
		
		// 進化素材所持数判定
		GoeInventoryInfo	iInfo	=	GoeUserStatusManager.Instance.GetItemInfo(eID);	// 素材判定
		if(iInfo == null || iInfo.itemNum < num) {
			return ERROR_TYPE.ITEM_NUM;
		}
		
		// 進化前のトークンレベルがmaxか判定
		iInfo	=	GoeUserStatusManager.Instance.GetItemInfo(moto);
		if(iInfo == null || iInfo.itemLevel < max) {
			return ERROR_TYPE.LV;
		}
		
		// When a search token is active and its supporter is the one being evolved, the evolution
		// is refused.
		if(GoeDynamicStatusManager.Instance.SearchToken != -1) {
			if(GoeDynamicStatusManager.Instance.SSD.SupporterID == moto) {
				return ERROR_TYPE.SEARCH;
			}
		}
		
		// コイン数判定
		if(coin > GoeUserStatusManager.Instance.GetGold()) {
			return ERROR_TYPE.GOLD;
		}
		
		return ERROR_TYPE.NONE;
	}
	
	private void InitMenu() {
		PetName.text		=	"-";
		PetLevel.text		=	GoeDataTableManager.Instance.GetText(2000001).Replace("%d","-");
		AtkLabel.text		=	"-";
		HPLabel.text		=	"-";
		TypeLAbel.text		=	GoeDataTableManager.Instance.GetText(2017028).Replace("%d","-");
		PetSkillName.text 	= 	"-";
		NeedCoin.text 		= 	"-";
		ItemNum.text		=	"0";
		
		RecyclingIcon();
	}
	
	// 進化ボタンを押した時の処理
	void TapEvolutionButton() {
		// The key stays 0 only for NONE, which skips the popup and forwards the evolution.
		int key = 0;
		
		switch(ErrorType) {
		case ERROR_TYPE.ID:			key=20000107;	break;
		case ERROR_TYPE.LV:			key=20000108;	break;
		case ERROR_TYPE.ITEM_NUM:	key=20000109;	break;
		case ERROR_TYPE.ITEM_NON:	key=20000110;	break;
		case ERROR_TYPE.SEARCH:		key=20000111;	break;
		case ERROR_TYPE.GOLD:		key=20000112;	break;
		}

		if(key != 0) {
			CallBack.CallBack cb2 = new CallBack.CallBack(PopupClose);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb2, key, null);
			return;
		}
		// OKダイアログ表示
		
		PetEvelution.TapEvolutionButton(AfterSupporterID, MaterialID, MaterialNum, needCoin, Type, newFlag);
	}

    /// <summary>
    /// Removes the popup through GoePopUpManager and ignores the reported callback type.
    /// </summary>
    private void PopupClose(NorvaLix.CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
    }
	
	/// <summary>
	/// Both pooled icons are returned when present and both fields are cleared, so a repeated call
	/// returns nothing twice.
	/// </summary>
	public void RecyclingIcon() {
		if(ItemIcon != null) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
		}
		
		if(ItemIcon2 != null) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon2);
		}
		
		ItemIcon = null;
		ItemIcon2 = null;
	}
}
