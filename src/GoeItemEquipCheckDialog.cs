/*
 * Shows a confirmation dialog for equipping one selected item (equipment or supporter) on a deck,
 * and commits the change when it is confirmed. SetItemEquipCheckDialog must run first: it picks
 * the deck, records which items the deck has equipped, sets the Category and nowid fields that the
 * button handlers read, fills the labels and plays the opening tween. TapOKButton goes through
 * PostEquipChange, which writes the item into the deck and saves it, then through
 * APIPostEquipChange, which sends only the changed slots to the server. Inside the equip scene no
 * request is sent and FinPostChangeEquip is called at once. FinPostChangeEquip copies the
 * confirmed ids into TopScene and EquipChange, closes the dialog and returns to a status or equip
 * screen.
 */
using UnityEngine;
using System.Collections;

public class GoeItemEquipCheckDialog : MonoBehaviour
{
	public UILabel ItemName;
	public UILabel Param;
	public UILabel PrincessParam;
	public UILabel EXP;
	public UILabel AtkLabel;
	
	public UILabel HPLabel;
	public UILabel OKButtonLabel;
	public UILabel DiffParam;

	public UILabel EXPTitle;

	public UISprite AtkIcon;
	public UISprite HPIcon;
	
	public UISprite DiffParamType;

	public GoePrincessParam PrincessParamDress;

	public GameObject SupporterPAram;

	public GameObject ItemIconBase;
	
	GameObject	ItemIcon;
	
	GoeItemIcon		ItemIconScr;
	
	public TweenPosition	DialogTween;
	public TweenPosition	DialogTweenEnd;
	
	public GoeItemUpGrade	ItemUpGrade;
	
	public GoeItemEquipChange	EquipChange;
	
	public GoeItemEquipUpgrade		TopScene;

	public GoePetUpGrade		PetUpGRade;
	
	private int	EquipWeaponID = -1;
	private int	EquipAccseID = -1;
	private int	EquipPrincessID = -1;
	private int EquipSupporterID = -1;
	
	private bool	isItemUpgrade = true;
	
	private int			SelectItemID;
	private GoeInventoryInfo	SelectItemInfo;
	
	private int[] EquipPrincessAccseID;
	
	private int nowid;
	
	private bool	gotoStatus;
	
	private int Category;
	
	public bool	DrawItemEquipCheckDialog;
	public GoeDeckInfo		SelectDeckInfo;
	void		Awake()
	{
		// The icon is taken from the pool once, at wake-up. Each call to SetItemEquipCheckDialog
		// then re-initialises it with the selected item instead of creating a new one.
		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(10000, false, false, 0, -1, -1, false, ItemIconBase.transform);
		ItemIcon.transform.localPosition = Vector3.zero;
		ItemIcon.transform.localScale = Vector3.one;
		ItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();

		// The array is allocated only in play mode, with MaxPrincessAcceNum entries.
		// SetItemEquipCheckDialog and FinPostChangeEquip index slots 0 and 1 directly, so they
		// need at least two entries.
		if(Application.isPlaying == true)
		{
			EquipPrincessAccseID = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
		}
	}
	
	public void	SetItemEquipCheckDialog(int id)
	{
		SetItemEquipCheckDialog(id, true);
	}
	
	public void	SetItemEquipCheckDialog(int id, bool _isItemUpgrade)
	{
		isItemUpgrade = _isItemUpgrade;
		TopScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHECK);
		
		// Inside the equip scene the deck being edited is the one TopScene holds. Elsewhere it is
		// the user's selected deck; SelectDeck counts from 1, so 1 is subtracted to get the index.
		if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP)
		{
			SelectDeckInfo = TopScene.SelectDeckInfo;
		}
		else
		{
			SelectDeckInfo = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck - 1);
		}
		
		gotoStatus = false;
		
		// Records what the deck has equipped before this change. nowid is taken from this record
		// so that the handlers can tell whether the selected item is already in its slot.
		EquipWeaponID = SelectDeckInfo.WeaponID;
		EquipAccseID = SelectDeckInfo.AccesID;
		EquipPrincessID = SelectDeckInfo.DressID;
		EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
		EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];
		EquipSupporterID = SelectDeckInfo.SupporterID;
		
		SelectItemID = id;
		SelectItemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
	
		GoeTableData	TableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		Category = TableData.GetIntFromId(SelectItemID, "category");

		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
			// Chooses the slot from EquipChange's current category. In the default case nowid
			// keeps whatever value it had from an earlier call.
			switch(EquipChange.GetItemCategory())
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				nowid = EquipWeaponID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				nowid = EquipAccseID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				nowid = EquipPrincessID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				nowid = EquipPrincessAccseID[EquipChange.PrincessAccseNo];
				break;
			default:
				break;
			}

			EXPTitle.text = GoeDataTableManager.Instance.GetText(2090045);
		}
		else
		{
			nowid = EquipSupporterID;

			EXPTitle.text = GoeDataTableManager.Instance.GetText(2017016);
		}
		

		ItemName.text = GoeDataTableManager.Instance.GetText(TableData.GetIntFromId(SelectItemID, "text"));

		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == true)
		{
			// Supporters show a text label followed by the level; other items show "+level". Both
			// use an NGUI colour tag, so level 3 gives "+[FCA400]3[-]".
			ItemName.text += (" " + GoeDataTableManager.Instance.GetText(2017106) + "[FCA400]" + SelectItemInfo.itemLevel + "[-]");
		}
		else
		{
			ItemName.text += "+[FCA400]" + SelectItemInfo.itemLevel + "[-]";
		}

		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
				OKButtonLabel.text = GoeDataTableManager.Instance.GetText(2007000);
		}
		else
		{
			OKButtonLabel.text = GoeDataTableManager.Instance.GetText(2017030);
		}

		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
			// The column name is built from the level, so level 3 reads "expball_lv3". Equipment
			// is always shown starting from 0, for example "0/40".
			int need_exp_ball = TableData.GetIntFromId(SelectItemID, "expball_lv" + SelectItemInfo.itemLevel.ToString());
			EXP.text  = ("0" + "/" + need_exp_ball.ToString());
		}
		else
		{
			GoeTableData TD = GoeDataTableManager.Instance.GetTableData("supporter_data");
			// The needed exp comes from the supporter_data row for this item and level. A value of
			// zero or less shows "-/-" in place of a gauge.
			int dataid = GoeDataTableManager.Instance.GetSupporterDataID(SelectItemID, SelectItemInfo.itemLevel);
			int NeedExp = TD.GetIntFromId(dataid, "exp");
			if(NeedExp <= 0){
				EXP.text = "-/-";
			}
			else{
				EXP.text = SelectItemInfo.itemGage.ToString() + "/" + NeedExp;
			}
		}
		
		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
			// Only equipment icons are given the item level; supporter icons are initialised with
			// level 0.
			ItemIconScr.Init(SelectItemID, false, false, SelectItemInfo.itemLevel, -1, -1, false);
		}
		else
		{
			ItemIconScr.Init(SelectItemID, false, false, 0, -1, -1, false);
		}

		ItemIconScr.changeComit(false);
		ItemIconScr.DisableMaxSprite();
		ItemIconScr.DisableZIcon();

		// Princess accessory categories are folded into 201. The field keeps this value, so every
		// later check in this method, and in PostEquipChange, APIPostEquipChange and
		// FinPostChangeEquip, sees 201 and not the table category.
		if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(Category) == true)
		{
			Category = 201;
		}

		// 98 shows dress parameters through PrincessParamDress, 201 shows the accessory effect
		// text, 250 and 260 show supporter attack and HP, and every other category shows "+power"
		// for the current level.
		switch(Category)
		{
		case 98:
		case 201:
			SupporterPAram.SetActive(false);

			if(Category == 98)
			{
				Param.text = string.Empty;
				PrincessParam.text = string.Empty;
				
				PrincessParamDress.gameObject.SetActiveRecursively(true);
				GoeGenericFunction.Instance.SetDressParamater(SelectItemID, SelectItemInfo.itemLevel,
				                                              PrincessParamDress.MainIcon, PrincessParamDress.SubIcon,
				                                              PrincessParamDress.MainLabel, PrincessParamDress.SubLabel);
				
				
			}
			else if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(Category) == true)
			{
				// The effect label is tinted by which accessory slot is being filled: slot 0 gets
				// one colour and any other slot gets the other.
				if(EquipChange.PrincessAccseNo == 0)
				{
					PrincessParam.color = new Color(0.97f, 0.49f, 0.6f, 1.0f);
				}
				else
				{
					PrincessParam.color = new Color(0.77f, 0.57f, 0.82f, 1.0f);
				}
				
				// A positive power is put into the item's param_text template by replacing "%d".
				// Power 15 turns "%d" into "15". If mst_princess_datas has no row for the item,
				// the label keeps its previous text.
				int equip_param = TableData.GetIntFromId(SelectItemID, "power_lv" + SelectItemInfo.itemLevel);
				
				if(equip_param > 0)
				{
					GoeTableData	PrincessAccseTd = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
					if(PrincessAccseTd.ContainsId(SelectItemID) == true)
					{
						string	ePrincessAccseStr = GoeDataTableManager.Instance.GetText(PrincessAccseTd.GetIntFromId(SelectItemID, "param_text"));
						
						ePrincessAccseStr = ePrincessAccseStr.Replace("%d", equip_param.ToString());
						
						PrincessParam.text = ePrincessAccseStr;
					}
				}
				else
				{
					PrincessParam.text = GoeDataTableManager.Instance.GetText(4000052);
				}
				
				Param.text = string.Empty;
				PrincessParamDress.gameObject.SetActiveRecursively(false);
			}
			break;
		case 250:
		case 260:
			SupporterPAram.SetActive(true);
			// The true/false second flag selects the attack value or the HP value for the same
			// item and level.
			AtkLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(SelectItemID, SelectItemInfo.itemLevel, true, true).ToString();
			HPLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(SelectItemID, SelectItemInfo.itemLevel, false, true).ToString();
			
			Param.text = string.Empty;
			PrincessParam.text = string.Empty;
			
			PrincessParamDress.gameObject.SetActiveRecursively(false);
			break;
		default:
			SupporterPAram.SetActive(false);
			int equip_param2 = TableData.GetIntFromId(SelectItemID, "power_lv" + SelectItemInfo.itemLevel.ToString());
			Param.text = ("+" + equip_param2.ToString());
			PrincessParam.text = string.Empty;
			PrincessParamDress.gameObject.SetActiveRecursively(false);
			break;
		}
		
		// The Atk icon is shown only for weapons and the HP icon only for accessories. Supporters
		// and princess items hide both.
		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
			switch(EquipChange.GetItemCategory())
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				AtkIcon.enabled = true;
				HPIcon.enabled = false;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				AtkIcon.enabled = false;
				HPIcon.enabled = true;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				AtkIcon.enabled = false;
				HPIcon.enabled = false;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				AtkIcon.enabled = false;
				HPIcon.enabled = false;
				break;
			default:
				break;
			}
		}
		else
		{
			AtkIcon.enabled = false;
			HPIcon.enabled = false;
		}
		
		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
			switch(EquipChange.GetItemCategory())
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				DiffParamType.enabled = true;
				DiffParamType.spriteName = "ic_up_atk";
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				DiffParamType.enabled = true;
				DiffParamType.spriteName = "ic_up_heart";
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				DiffParamType.enabled = false;
				DiffParam.text = string.Empty;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				DiffParamType.enabled = false;
				DiffParam.text = string.Empty;
				break;
			default:
				break;
			}
		}
		else
		{
			DiffParamType.enabled = false;
			DiffParam.text = string.Empty;
		}
		
		// The before/after comparison is made only for weapons and accessories. The princess and
		// supporter branches above have already cleared DiffParam.
		if(EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS 
		   && EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE 
		   && GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
			int	Equippedid = 0;
			
			switch(EquipChange.GetItemCategory())
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				// The item equipped now is read from EquipChange, not from the copy taken at the
				// top of this method.
				Equippedid = EquipChange.EquipWeaponID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				Equippedid = EquipChange.EquipAccseID;
				break;
			}
			
			GoeInventoryInfo	EquippedInfo = GoeUserStatusManager.Instance.GetItemInfo(Equippedid);
			
			int EquippedID_param = TableData.GetIntFromId(Equippedid, "power_lv" + EquippedInfo.itemLevel.ToString());
			int TargetID_param = TableData.GetIntFromId(SelectItemID, "power_lv" + SelectItemInfo.itemLevel.ToString());
			
			int	AddParam = 0;
			
			if(EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON)
			{
				// NowAtk and NowHP already include the equipped item's power. Subtracting the old
				// power and adding the new one gives the stat after the swap.
				AddParam = EquipChange.EquipScene.Status.PlayerStatus.NowAtk;
			}
			if(EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE)
			{
				AddParam = EquipChange.EquipScene.Status.PlayerStatus.NowHP;
			}
			
			// Example: NowAtk 120, equipped power 30, selected power 45 gives NowParam 90,
			// AfterParam 135 and addS "+15", shown in green. With a selected power of 20 the
			// result is 110 and "-10" in red; the sign comes from the number itself, so "+" is
			// dropped. A zero difference shows "+0" in green.
			int NowParam = AddParam - EquippedID_param; 
			int AfterParam = NowParam + TargetID_param;
			
			string sign = "+";
			if(TargetID_param - EquippedID_param < 0)
			{
				sign = "";
			}
			
			string addS = sign + System.Convert.ToString(TargetID_param - EquippedID_param);
			
			if(TargetID_param - EquippedID_param < 0)
			{
				DiffParam.text = "[ffffff]" + AfterParam + "(" + "[-][ff0000]" + addS + "[-]" + "[ffffff])[-]";
			}
			else
			{
				DiffParam.text = "[ffffff]" + AfterParam + "(" + "[-][00ff00]" + addS + "[-]" + "[ffffff])[-]";
			}
		}
		
		DrawItemEquipCheckDialog = true;
		
		// Reset before Play so the opening tween starts from the beginning each time the dialog
		// opens.
		DialogTween.Reset();
		DialogTween.Play(true);
	}
	
	
	/// <summary>
	/// Builds the equip request. Each slot is -1 (unchanged) unless the deck's id differs from the
	/// one TopScene last recorded as confirmed. The selected item's slot is then always set to
	/// SelectItemID, even if it already holds that item.
	/// </summary>
	private void APIPostEquipChange()
	{
		int	WeaponItemId = -1;
		int	AcceItemId	= -1;
		int PrincessEquipItemId = -1;
		int[] PrincessAccseItemId = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
		int SupporterItemId = -1;
		
		if(TopScene.EquipWeaponID != SelectDeckInfo.WeaponID)
		{
			WeaponItemId = SelectDeckInfo.WeaponID;
		}
		if(TopScene.EquipAccseID != SelectDeckInfo.AccesID)
		{
			AcceItemId	= SelectDeckInfo.AccesID;
		}
		if(TopScene.EquipPrincessID != SelectDeckInfo.DressID)
		{
			PrincessEquipItemId = SelectDeckInfo.DressID;
		}
		
		// Every accessory slot is compared, but only slots 0 and 1 are sent in the request below.
		for(int i=0; i<GoeDynamicStatusManager.Instance.MaxPrincessAcceNum; i++)
		{
			if(TopScene.EquipPrincessAccseID[i] != SelectDeckInfo.PrincessAccesID[i])
			{
				PrincessAccseItemId[i] = SelectDeckInfo.PrincessAccesID[i];
			}
			else
			{
				PrincessAccseItemId[i] = -1;
			}
		}
		
		if(TopScene.EquipSupporterID != SelectDeckInfo.SupporterID)
		{
			SupporterItemId = SelectDeckInfo.SupporterID;
		}
		
		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
			switch(EquipChange.GetItemCategory())
			{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				WeaponItemId = SelectItemID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				AcceItemId = SelectItemID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				PrincessEquipItemId = SelectItemID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				PrincessAccseItemId[EquipChange.PrincessAccseNo] = SelectItemID;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.SUPPORTER:
				SupporterItemId = SelectItemID;
				break;
			default:
				break;
			}
		}
		else
		{
			SupporterItemId = SelectItemID;
		}
		
		// Outside the equip scene the change goes to the server, and FinPostChangeEquip runs as
		// its callback. Inside the equip scene nothing is sent and the finish step runs at once as
		// if the request had succeeded.
		if(GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.EQUIP)
		{
			TopScene.CurrentEquipWeaponID = SelectDeckInfo.WeaponID;
			
			CallBack.NetWorkCallBack callbackFunc = new CallBack.NetWorkCallBack(FinPostChangeEquip);
			GalreBexVariable.Instance.ChangeUserEquip(WeaponItemId, AcceItemId, PrincessEquipItemId, 
				PrincessAccseItemId[0], PrincessAccseItemId[1], SupporterItemId, callbackFunc);
		}
		else
		{
			FinPostChangeEquip(GalreBex.ErrorCode.s_OK);
		}

		// Runs right after the request is sent, without waiting for the callback.
		NorvaLixManager.Instance.UpdatePlayerParam();
	}
	
	
	/// <summary>
	/// If the selected item is already in its slot, the deck is not changed, but it is still saved
	/// and posted. The deck is changed in place and then handed to both EquipChange and TopScene.
	/// </summary>
	private	void	PostEquipChange()
	{
		if(nowid != SelectItemID)
		{
			if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
			{
				switch(EquipChange.GetItemCategory())
				{
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
					SelectDeckInfo.WeaponID = SelectItemID;
					break;
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
					SelectDeckInfo.AccesID = SelectItemID;
					break;
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
					SelectDeckInfo.DressID = SelectItemID;
					break;
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
					SelectDeckInfo.PrincessAccesID[EquipChange.PrincessAccseNo] = SelectItemID;
					break;
				default:
					break;
				}
			}
			else
			{
				SelectDeckInfo.SupporterID = SelectItemID;
			}
			
			EquipChange.SelectDeckInfo = SelectDeckInfo;
			TopScene.SelectDeckInfo = SelectDeckInfo;
			
			// The user's live equipment is updated only outside the equip scene. Changing the
			// weapon also changes the job, because the job is derived from the weapon id.
			if(GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.EQUIP)
			{
				if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
				{
					switch(EquipChange.GetItemCategory())
					{
					case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
						GoeUserStatusManager.Instance.ChangeWeaponItemId(SelectItemID);
						int AfterJobID = GoeUserStatusManager.Instance.GetJobFromWeaponID(SelectItemID);
						
						GoeUserStatusManager.Instance.SetJobID(AfterJobID);
						NorvaLixManager.Instance.UpdatePlayerAvatar();
						break;
					case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
						GoeUserStatusManager.Instance.ChangeAcceItemId(SelectItemID);
						NorvaLixManager.Instance.UpdatePlayerAvatar();
						break;
					case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
						GoeUserStatusManager.Instance.SetPrincessItemId(SelectItemID);
						NorvaLixManager.Instance.UpdatePrincessAvatar();
						break;
					case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
						GoeUserStatusManager.Instance.SetPrincessAcceItemId(EquipChange.PrincessAccseNo, SelectItemID);
						NorvaLixManager.Instance.UpdatePrincessAvatar();
						break;
					default:
						break;
					}
				}
				else
				{
					GoeUserStatusManager.Instance.SetSupporterItemId(SelectItemID);
				}
			}

			// The special BGM is restarted only when the edited deck is the one currently
			// selected, comparing TopScene's index with SelectDeck minus 1.
			if(TopScene.SelectDeckIndex == GoeDynamicStatusManager.Instance.SelectDeck - 1)
			{
				if(GoeSpecialItemBGMManager.Instance != null)
				{
					GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", false,
					                                                       SelectDeckInfo.PrincessAccesID);
				}
			}
		}
		
		// Inside the equip scene the deck goes to a temporary slot indexed by
		// SelectEquipChangeDeck. Otherwise it is stored as the user's deck at SelectDeck minus 1.
		if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP)
		{
			GoeDynamicStatusManager.Instance.TempDeckInfo[GoeDynamicStatusManager.Instance.SelectEquipChangeDeck] = SelectDeckInfo;
		}
		else
		{
			GoeUserStatusManager.Instance.SetDeckInfo(SelectDeckInfo, (GoeDynamicStatusManager.Instance.SelectDeck-1));
		}
		
		APIPostEquipChange();
	}
	
	
	/// <summary>
	/// The confirmed ids are copied only on s_OK. On any other code the dialog still closes and
	/// navigates back, and TopScene keeps its old ids, so the next request compares against those.
	/// </summary>
	private void FinPostChangeEquip(GalreBex.ErrorCode eCode)
	{
		if(eCode == GalreBex.ErrorCode.s_OK)
		{
			TopScene.EquipWeaponID = SelectDeckInfo.WeaponID;
			TopScene.EquipAccseID = SelectDeckInfo.AccesID;
			TopScene.EquipPrincessID = SelectDeckInfo.DressID;
			TopScene.EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
			TopScene.EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];
			TopScene.EquipSupporterID = SelectDeckInfo.SupporterID;
			
			EquipChange.EquipWeaponID = SelectDeckInfo.WeaponID;
			EquipChange.EquipAccseID = SelectDeckInfo.AccesID;
			EquipChange.EquipPrincessID = SelectDeckInfo.DressID;
			EquipChange.EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
			EquipChange.EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];
			EquipChange.EquipSupporterID = SelectDeckInfo.SupporterID;
		}
		
		BackScene();
		
		
		
		// gotoStatus decides between the status screen and the equip list. The supporter check
		// then chooses the item or pet upgrade variant.
		if(gotoStatus == true)
		{
			if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
			{
				TopScene.BackStatusForUpGrade();
			}
			else
			{
				TopScene.BackStatusForPetUpGrade();
			}
		}
		else
		{
			if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
			{
				TopScene.BackEquipForUpGrade();
			}
			else
			{
				TopScene.BackEquipForPetUpGrade();
			}
		}
	}
	/// <summary>
	/// Clears the draw flag and plays the closing tween. The EQUIP_CHECK object is deactivated only
	/// after a wait, so the tween has time to show.
	/// </summary>
	private	void	BackScene()
	{
		DrawItemEquipCheckDialog = false;
		
		DialogTweenEnd.Reset();
		DialogTweenEnd.Play(true);
		
		StartCoroutine(WaitBaceScene());
	}

	IEnumerator WaitBaceScene()
	{
		yield return new WaitForSeconds(0.32f);
		TopScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHECK);
	}
	
	/// <summary>
	/// The icon is returned to the pool and the field cleared, so a second call does nothing.
	/// </summary>
	public void	RecyclingIcon()
	{
		if(ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			ItemIcon = null;
		}
	}
	
	// 決定
	public void	TapOKButton()
	{
		// OK always leads to a status screen once the change is finished.
		gotoStatus = true;
		PostEquipChange();
	}
	
	// キャンセル
	public void	TapCancelButton()
	{
		// If the selected item is already equipped, Cancel still posts the current deck and goes
		// to a status screen. Otherwise it closes without posting and returns to the equip list.
		if(nowid == SelectItemID)
		{
			gotoStatus = true;
			APIPostEquipChange();
		}
		else
		{
			BackScene();
			if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
			{
				TopScene.BackEquipForUpGrade();
			}
			else
			{
				TopScene.BackEquipForPetUpGrade();
			}
		}
	}
	
	/// <summary>
	/// Removes the popup first, then closes this dialog and returns to the item or pet status
	/// screen.
	/// </summary>
	private void	PopupClose(NorvaLix.CallBackType Type)
	{
		//ポップアップ上から閉じる時はコールバック処理
		GoePopUpManager.Instance.RemoveDialog();
		BackScene();
		if(GoeGenericFunction.Instance.SupporterCategoryCheck(Category) == false)
		{
			TopScene.BackStatusForUpGrade();
		}
		else
		{
			TopScene.BackStatusForPetUpGrade();
		}
	}
	
	/// <summary>
	/// index must be inside the array sized in Awake.
	/// </summary>
	public void	SetEquipPrincessAccseID(int index, int id)
	{
		EquipPrincessAccseID[index] = id;
	}
}
