/*
 * Drives a confirm dialog for equipping an item picked in the mixing scene.
 * SetItemEquipCheckDialog fills labels and a reused icon from the item tables and the selected
 * deck, then plays the open tween; the tutorial layout shows only a title and skips the deck. OK
 * either checks limits and posts a level-up request for items in category 800 to 889, or writes
 * the item into the deck, updates local status and posts the equipment change. Both requests end
 * in FinPostChangeEquip, which closes the dialog through BackScene. Colliders stay off until
 * FinDialogStartTween runs, and each of the four tap handlers turns them off again.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(GoeUtilCollider))]

public class GoeMixedItemEquipCheckDialog : MonoBehaviour
{
	public GameObject           myObject   = null;
	public UILabel              ItemName   = null;
	public UILabel              Param      = null;
	public UILabel              PrincessParam = null;
	public UILabel              EXP        = null;
	public UISprite             AtkIcon    = null;
	public UISprite             HPIcon     = null;
	public UILabel				PrincessSKillName  = null;
	public UILabel				PrincessSkillNeedKickCount = null;
	public GameObject           ItemIconBase      = null;
	/// <summary>
	/// Pooled icon created once in Awake and handed back to the pool by RecyclingIcon; it is
	/// reinitialised for every item shown.
	/// </summary>
	private GameObject          ItemIcon   = null;
	public GameObject           PowerObject = null;
	public GameObject           EXPObject = null;
	public GameObject			PrincessSkillNameObject = null;
	public GameObject			PrincessSKillNeedKickCountObject = null;
	public TweenPosition        DialogTween    = null; 
	public TweenPosition        DialogTweenEnd = null; 

	private GoeItemIcon         RecipeMixedResultItemIconScr = null;
	private int                 SelectItemID   = 0;
	private GoeInventoryInfo    SelectItemInfo = null;
	/// <summary>
	/// Snapshot of the deck's slots taken when the dialog is filled; -1 until then.
	/// </summary>
	private int 				EquipWeaponID      = -1;
	private int                 EquipAccseID       = -1;
	private int                 EquipPrincessID    = -1;
	/// <summary>
	/// Sized in Awake from MaxPrincessAcceNum, only while playing; SetItemEquipCheckDialog writes
	/// indices 0 and 1, so the size must be at least two.
	/// </summary>
	private int[]               EquipPrincessAccseID  = null;

	/// <summary>
	/// ID currently in the slot that matches the selected item's category; when it equals
	/// SelectItemID nothing changes, which both OK and Cancel test.
	/// </summary>
	private int                 nowid = 0;
	/// <summary>
	/// True from opening until BackScene runs.
	/// </summary>
	public bool                 DrawItemEquipCheckDialog = false;

	public GoeDeckInfo SelectDeckInfo = null;
	public GoeMixedScene		goeMixedScene = null;

	/// <summary>
	/// Which princess accessory slot is being changed; it indexes the deck's PrincessAccesID arrays
	/// and EquipPrincessAccseID, and picks the parameter label colour.
	/// </summary>
	public int					EquipChangePrincessAccseNo = 0;

	public GameObject			NormalDialog = null;
	public GameObject			TutorialDialog = null;
	public UILabel				TutorialTextTitleLabel = null;
	public GoeUtilCollider goeUtilCollider = null;
	public GoeMixedCheckItemParam goeMixedCheckItemParam = null;

	///========================================
	//初期化
	///========================================
	void Awake()
	{
		myObject = gameObject;

		//レシピ用の作成アイコンの生成
		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(10000,false,false,0,-1,-1,false,ItemIconBase.transform);
		if(ItemIcon != null)
		{
			ItemIcon.transform.localPosition = Vector3.zero;
			ItemIcon.transform.localScale    = Vector3.one;
			RecipeMixedResultItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();
		}

		if(Application.isPlaying)
		{
			// Guarded so the array is only built in play mode.
			EquipPrincessAccseID = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
		}

		if(NormalDialog != null){
			NormalDialog.SetActive(false);
		}

		if(TutorialDialog != null){
			TutorialDialog.SetActive(false);
		}

		if(goeUtilCollider != null){
			// Buttons are made untappable here; only FinDialogStartTween turns them back on.
			goeUtilCollider.SetAllEnabled(false);
		}

		if(goeMixedCheckItemParam != null){
			goeMixedCheckItemParam.Init();
		}

		// myObject is set at the top of Awake, so this hides the dialog's own object.
		SetActive(false);
	}

	///========================================
	///有効状態の設定
	///========================================
	public void SetActive(bool sw)
	{
		if(myObject != null)
		{
			myObject.SetActive(sw);
		}
	}

	public bool isSameSubOsyareGoodsEquip(int check_itemid){
		// Looks at accessory slot 1 of the selected deck, using SelectDeck minus one as the deck
		// index like the rest of this class; returns false when no deck is found.
		GoeDeckInfo deckInfo = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck-1);
		if(deckInfo != null)
		{
			int subEquip_itemid = deckInfo.PrincessAccesID[1];
			if(subEquip_itemid == check_itemid){
				return true;
			}
		}
		return false;
	}

	///========================================
	///ダイアログに情報を描画
	///========================================
	public void SetItemEquipCheckDialog(int id)
	{

		// The tutorial layout returns before any deck or item field but SelectItemInfo is stored,
		// so nowid and SelectItemID keep their old values on that path.
		bool tutorialsFlag = false;
		if(this.goeMixedScene != null){
			tutorialsFlag = this.goeMixedScene.getTutorialsFlag();
		}

		if(tutorialsFlag == false){
			if(NormalDialog != null){
				NormalDialog.SetActive(true);
			}

			if(TutorialDialog != null){
				TutorialDialog.SetActive(false);
			}

			if(goeUtilCollider != null){
				goeUtilCollider.SetAllEnabled(false);
			}
		}else{
			if(NormalDialog != null){
				NormalDialog.SetActive(false);
			}
			
			if(TutorialDialog != null){
				TutorialDialog.SetActive(true);
			}

			if(goeUtilCollider != null){
				goeUtilCollider.SetAllEnabled(false);
			}

			if(TutorialTextTitleLabel != null && goeMixedScene != null){
				int textID = goeMixedScene.getTextID(GoeMixedScene.MixedTextID.TEXTID_TUTORIALS_TILE);
				SelectItemInfo = GoeUserStatusManager.Instance.GetItemInfo(id);
				string itemName = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",id,"text"));
				if(SelectItemInfo != null && SelectItemInfo.itemLevel > 0){
					// The level is appended inside an NGUI colour tag, so level 2 adds a coloured
					// +2 after the name; level 0 adds nothing.
					itemName = itemName + "+[FCA400]"+ SelectItemInfo.itemLevel + "[-]";
				}
				string typeText = GoeDataTableManager.Instance.GetText(textID);
				// The %s placeholder in the title text is replaced by the item name.
				typeText = typeText.Replace("%s",itemName);
				TutorialTextTitleLabel.text = typeText;
				
			}
			DrawItemEquipCheckDialog = true;
			if(DialogTween != null)
			{
				DialogTween.Reset();
				DialogTween.Play(true);
			}
			return;
		}

		// From here SelectDeckInfo must be non-null and its PrincessAccesID must hold at least two
		// entries; the values are copied before the item is examined.
		SelectDeckInfo = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck-1);

		EquipWeaponID   = SelectDeckInfo.WeaponID;
		EquipAccseID    = SelectDeckInfo.AccesID;
		EquipPrincessID = SelectDeckInfo.DressID;
		EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
		EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];
		SelectItemID    = id;
		SelectItemInfo  = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);

		GoeItemEquipChangeParamater.ITEM_CATEGORY currentCategory = this.GetSelectItemCategory();
		// nowid becomes the deck's current ID for the selected item's slot; categories not listed
		// leave nowid as it was.
		switch(currentCategory)
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON: nowid = EquipWeaponID;   break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:  nowid = EquipAccseID;    break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS: nowid = EquipPrincessID; break;
		// EquipChangePrincessAccseNo must be set before this call, since it picks which accessory
		// slot is compared.
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE: nowid = EquipPrincessAccseID[EquipChangePrincessAccseNo]; break;
		}

		//作成先アイテム名を描画
		GoeTableData ItemDataTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
		ItemName.text = GoeDataTableManager.Instance.GetText(ItemDataTable.GetIntFromId(SelectItemID,"text"));
		if(SelectItemInfo.itemLevel > 0){
			ItemName.text = ItemName.text  + "+[FCA400]"+ SelectItemInfo.itemLevel + "[-]";
		}

		//Expを描画
		int ExpValue = ItemDataTable.GetIntFromId(SelectItemID,"expball_lv" + SelectItemInfo.itemLevel.ToString());
		EXP.text = "0/" + ExpValue.ToString();

		//MixedCheckを取得して、New表示に現在のフラグをはめる
		bool newFlag = false;
		if(goeMixedScene != null && goeMixedScene.goeMixedCheck != null){
			// The new flag comes from the scene's mixing check and stays false when either object
			// is missing.
			newFlag = this.goeMixedScene.goeMixedCheck.SelectItemResultNewFlag;
		}

		//作成アイコンにデータを受け渡し
		RecipeMixedResultItemIconScr.Init(SelectItemID,false,newFlag,SelectItemInfo.itemLevel,-1,-1,false);
		RecipeMixedResultItemIconScr.changeComit(false);
		RecipeMixedResultItemIconScr.DisableZIcon();

		if(goeMixedCheckItemParam != null){
			goeMixedCheckItemParam.SetActive(false);
		}
		// Any princess accessory category is folded into 201 so one case handles them all; the
		// remapped value also drives the layout switch further down.
		int category = ItemDataTable.GetIntFromId(SelectItemID,"category");
		if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category))
		{
			category = 201;
		}
		switch(category)
		{
		//マイムマイムの場合
		case 98:
		{
				// Category 98 shows its parameters through goeMixedCheckItemParam instead of the
				// two text labels, which are emptied.
				Param.text         = string.Empty;
				PrincessParam.text = string.Empty;
				
				if(goeMixedCheckItemParam != null){
					GoeMixedSetDressParam param = new GoeMixedSetDressParam();
					if(param != null){
						param.id = SelectItemID;
						param.lv = SelectItemInfo.itemLevel;
						goeMixedCheckItemParam.SetDressParamater(param);
						goeMixedCheckItemParam.SetActive(true);
					}
				}
				
				
				// Items that pass CheckItemRankIsOver8 show the skill name and the needed kick
				// count substituted for %d; others show fixed texts.
				if(GoeGenericFunction.Instance.CheckItemRankIsOver8(SelectItemID))
				{
					PrincessSKillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(SelectItemID);
					string text = GoeDataTableManager.Instance.GetText(4000260);
					text = text.Replace("%d",GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(SelectItemID,SelectItemInfo.itemLevel).ToString());
					PrincessSkillNeedKickCount.text = text;
				}
				else
				{
					PrincessSKillName.text = GoeDataTableManager.Instance.GetText(4000255);
					PrincessSkillNeedKickCount.text = GoeDataTableManager.Instance.GetText(4000052);
				}
		}
		break;
		//マイムマイム以外の場合
		case 201:
		{
			if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category)){
				// Slot 0 and the other slots use different label colours.
				if(EquipChangePrincessAccseNo == 0){
					this.PrincessParam.color = new Color(0.97f,0.49f,0.6f,1f);
				}else{
					this.PrincessParam.color = new Color(0.77f,0.57f,0.82f,1f);
				}
			}
			//プリンセスパラメータがあるか確認
			int princessValue = ItemDataTable.GetIntFromId(SelectItemID,"power_lv" + SelectItemInfo.itemLevel);
			// A value of zero or less shows a fixed text; a positive one replaces %d in the item's
			// param_text, but only if the princess table has the item, otherwise the label keeps
			// its previous text.
			if(princessValue > 0)
			{
				if(GoeDataTableManager.Instance.ContainsId("mst_princess_datas",SelectItemID))
				{
 					string paramatorText = GoeDataTableManager.Instance.GetText( GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas",SelectItemID,"param_text") );
					paramatorText = paramatorText.Replace("%d",princessValue.ToString());
					PrincessParam.text = paramatorText;
				}
			}
			else
			{
				PrincessParam.text = GoeDataTableManager.Instance.GetText(4000052);
			}
			Param.text         = string.Empty;
		}
		break;
		default:
		{
			// Other categories show the level's power as a bonus, so 25 becomes +25.
			int powerValue = ItemDataTable.GetIntFromId(SelectItemID,"power_lv" + SelectItemInfo.itemLevel.ToString());
			Param.text         = "+" + powerValue.ToString();
			PrincessParam.text = string.Empty;
		}
		break;

		}

		// Only weapons show the attack icon and only accessories the HP icon; both princess
		// categories hide both.
		switch(GetSelectItemCategory())
		{
			//武器
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			AtkIcon.enabled = true;
			HPIcon.enabled = false;
			break;
			//アクセ
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			AtkIcon.enabled = false;
			HPIcon.enabled = true;
			break;
			//王子
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			AtkIcon.enabled = false;
			HPIcon.enabled = false;	
			break;
			//王子アクセ
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			AtkIcon.enabled = false;
			HPIcon.enabled = false;	
			break;
		}

		// Category 98 shows the two skill rows and moves the rows up to make room: name from 120
		// to 160, power from 70 to 120, EXP from 0 to 70.
		if(category == 98)
		{
			PrincessSkillNameObject.SetActive(true);
			PrincessSKillNeedKickCountObject.SetActive(true);
			ItemName.transform.localPosition = new Vector3(-100f,160f,-100f);
			PowerObject.transform.localPosition = new Vector3(-46f,120f,-100f);
			EXPObject.transform.localPosition   = new Vector3(-64f,70f,-100f);
		}
		else
		{
			PrincessSkillNameObject.SetActive(false);
			PrincessSKillNeedKickCountObject.SetActive(false);
			ItemName.transform.localPosition = new Vector3(-100f,120f,-100f);
			PowerObject.transform.localPosition = new Vector3(-46f,70f,-100f);
			EXPObject.transform.localPosition   = new Vector3(-64f,0f,-100f);
		}

		//ダイアログが描画中だと判別されないので描画状況を変更
		DrawItemEquipCheckDialog = true;

		//ダイアログをポップアップさせる
		if(DialogTween != null)
		{
			DialogTween.Reset();
			// Colliders stay off here; they come back once FinDialogStartTween runs.
			DialogTween.Play(true);
		}
	}

	///========================================
	///インベントリに情報を送信
	///========================================
	private void APIPostEquipChange()
	{
		//どの装備付け替えが発生したか確認する
		int postWeaponID    = -1;
		int postAccseID     = -1;
		int postPrincessID  = -1;
		// -1 marks a slot this method did not find changed.
		int[] postPrincessAccseID = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
		//Deckを取り出す。
		int postSupporterID = -1;
		// The stored deck is fetched again and each slot is compared with SelectDeckInfo; a slot
		// that differs is sent with the SelectDeckInfo value.
		GoeDeckInfo pdi = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck - 1);

		if(pdi != null)
		{
			//武器変更
			if(pdi.WeaponID   != SelectDeckInfo.WeaponID  ){postWeaponID    = SelectDeckInfo.WeaponID;}
			//アクセサリ変更
			if(pdi.AccesID    != SelectDeckInfo.AccesID   ){postAccseID     = SelectDeckInfo.AccesID;}
			//王子変更
			if(pdi.DressID    != SelectDeckInfo.DressID   ){postPrincessID  = SelectDeckInfo.DressID;}
			//王子アクセサリ変更
			if(pdi.PrincessAccesID[EquipChangePrincessAccseNo] != SelectDeckInfo.PrincessAccesID[EquipChangePrincessAccseNo])
			{postPrincessAccseID[EquipChangePrincessAccseNo] = SelectDeckInfo.PrincessAccesID[EquipChangePrincessAccseNo]; }
			else
			{ postPrincessAccseID[EquipChangePrincessAccseNo] = -1; }

			if(pdi.SupporterID != SelectDeckInfo.SupporterID){postSupporterID = SelectDeckInfo.SupporterID;}
		}

		// The selected item then overrides its own slot in both the post values and
		// SelectDeckInfo, so it is sent even when the comparison above found no difference.
		GoeItemEquipChangeParamater.ITEM_CATEGORY category = this.GetSelectItemCategory();
		switch(category)
		{
			//武器
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			postWeaponID = SelectItemID;
			SelectDeckInfo.WeaponID = SelectItemID;
			break;
			//アクセ
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			postAccseID  = SelectItemID;
			SelectDeckInfo.AccesID = SelectItemID;
			break;
			//王子
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			postPrincessID = SelectItemID;
			SelectDeckInfo.DressID = SelectItemID;
			break;
			//王子アクセ
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			postPrincessAccseID[EquipChangePrincessAccseNo] = SelectItemID;
			SelectDeckInfo.PrincessAccesID[EquipChangePrincessAccseNo] = SelectItemID;
			break;
			//サポーター
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.SUPPORTER:
			postSupporterID = SelectItemID;
			SelectDeckInfo.SupporterID = SelectItemID;
			break;
		}

		CallBack.NetWorkCallBack TempCallBack = new CallBack.NetWorkCallBack(FinPostChangeEquip);
		// Only accessory slots 0 and 1 are sent; FinPostChangeEquip receives the result and closes
		// the dialog, while the player parameters are refreshed right after the request starts.
		GalreBexVariable.Instance.ChangeUserEquip(postWeaponID,postAccseID,postPrincessID,postPrincessAccseID[0],postPrincessAccseID[1],postSupporterID,TempCallBack);

		//自分の能力値が変わる場合は更新。
		NorvaLixManager.Instance.UpdatePlayerParam();
	}

	//装備情報変更確認をポストする。←装備情報
	private void PostEquipChange()
	{

		// Local status and avatars change only when the item differs from the one in the slot; the
		// deck is stored and the request sent in every case.
		if(nowid != SelectItemID)
		{

			//変更した武器が現在IDと違う場合にステータスを反映させる
			GoeItemEquipChangeParamater.ITEM_CATEGORY category = this.GetSelectItemCategory();
			switch(category)
			{
				//武器
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				GoeUserStatusManager.Instance.ChangeWeaponItemId(SelectItemID); 
				// A weapon also sets the job, derived from the weapon ID.
				int jobid = GoeUserStatusManager.Instance.GetJobFromWeaponID(SelectItemID);
				GoeUserStatusManager.Instance.SetJobID(jobid);
				
				//プレイヤーを再描画
				NorvaLixManager.Instance.UpdatePlayerAvatar();
				
				break;
				//アクセ
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				GoeUserStatusManager.Instance.ChangeAcceItemId(SelectItemID);
				//プレイヤーを再描画
				NorvaLixManager.Instance.UpdatePlayerAvatar();
				
				break;
				//王子
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				GoeUserStatusManager.Instance.SetPrincessItemId(SelectItemID);
				NorvaLixManager.Instance.UpdatePrincessAvatar();
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				// The change goes to the accessory slot picked by EquipChangePrincessAccseNo.
				GoeUserStatusManager.Instance.SetPrincessAcceItemId(EquipChangePrincessAccseNo,SelectItemID);
				NorvaLixManager.Instance.UpdatePrincessAvatar();
				break;
			}
		}

		//情報を反映
		GoeUserStatusManager.Instance.SetDeckInfo(SelectDeckInfo,GoeDynamicStatusManager.Instance.SelectDeck - 1);

		//インベントリに送る
		APIPostEquipChange();
	}

	//NPC変身確認をポストする。
	private void PostNPCquipChange()
	{
		// Builds single-entry parallel lists for the request: the category converted by
		// ChangeTransJobIDtoNormalJobID, the item ID, and zero stock and cost.
		ArrayList CategoryArray      = new ArrayList();
		ArrayList IDArray            = new ArrayList();
		ArrayList StockArray         = new ArrayList();
		ArrayList CostArray          = new ArrayList();

		int Category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"category");

		CategoryArray.Add(GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Category));
		
		IDArray.Add(SelectItemID);
		
		StockArray.Add(0);
		
		CostArray.Add(0);
			
		CallBack.NetWorkCallBack TempCallBack = new CallBack.NetWorkCallBack(FinPostChangeEquip);
		// Passes the current gold and the cost-off value from the dynamic status; the reply goes
		// to FinPostChangeEquip like an equipment change.
		GalreBexVariable.Instance.LevelUPNPC(0L,GoeUserStatusManager.Instance.GetGold(),StockArray,CostArray,CategoryArray,IDArray,GoeDynamicStatusManager.Instance.MemberUpGradeCostOffVal,TempCallBack);

	}

	///========================================
	///装備変更情報を送った応答
	///========================================
	private void FinPostChangeEquip(GalreBex.ErrorCode eCode)
	{
		// On success the map select BGM starts; BackScene runs whatever the error code, so the
		// dialog also closes after a failed request.
		if(eCode == GalreBex.ErrorCode.s_OK)
		{
			if(GoeSpecialItemBGMManager.Instance != null)
			{
				GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", false);
			}

			int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"category");
			if(category == 98)
			{
				if(GoeGenericFunction.Instance.CheckItemRankIsOver8(SelectItemID))
				{
					// The skill help is drawn until it has been closed once in this save slot:
					// ClosePrincessSkillTutorial sets the slot's flag to 1.
					if(UnityEngine.PlayerPrefs.GetInt("dpsh" + GoeUserStatusManager.Instance.SelectSlot.ToString(),0) != 1)
					{
						CallBack.TutorialCallBack TempDialogCallBack = new CallBack.TutorialCallBack(this.ClosePrincessSkillTutorial);
						GoePopUpManager.Instance.DrawHelp( 1088, TempDialogCallBack);
					}
				}
			}
		}

		BackScene();

	}

	private void ClosePrincessSkillTutorial()
	{
		// Saving right away keeps the flag even if the app stops before PlayerPrefs would
		// otherwise be written.
		UnityEngine.PlayerPrefs.SetInt("dpsh" + GoeUserStatusManager.Instance.SelectSlot.ToString(),1);
		UnityEngine.PlayerPrefs.Save();
	}

	public void FinDialogStartTween()
	{
		// Sets the back button state for this dialog and enables the colliders; until this runs
		// none of the dialog's buttons take taps.
		if(goeMixedScene != null)
		{
			goeMixedScene.setMixedBackButtonState(GoeMixedBackButton.State.MIXED_EXEC_EQUIP_CHECK);
		}
		if(goeUtilCollider != null){
			goeUtilCollider.SetAllEnabled(true);
		}
	}


	///========================================
	///ダイアログを戻す
	///========================================
	private void BackScene()
	{
		// Clears the drawing flag and plays the closing tween; it does not hide the object itself.
		DrawItemEquipCheckDialog = false;
		if(DialogTweenEnd != null)
		{
			DialogTweenEnd.Reset();
			DialogTweenEnd.Play(true);
		}
	}

	///========================================
	///作成先アイコンを開放
	///========================================
	public void RecyclingIcon()
	{
		if(ItemIcon != null)
		{
			// ItemIcon is not cleared after the icon goes back to the pool.
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
		}
	}

	private bool CheckLevelLimit(int Category)
	{

		// Limits the item's rank by the level of the owned item for the converted category: below
		// 60 nothing passes, below 100 rank up to 3, below 150 up to 4, below 1000 up to 5, and
		// from 1000 nothing. Level 120 with rank 5 fails, rank 4 passes. The inventory entry must
		// exist; TapOKButton checks it first.
		Category = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Category);

		GoeInventoryInfo invInfo = GoeUserStatusManager.Instance.GetItemInfo(Category);

		int level = invInfo.itemLevel;

		if(level < 60)
		{
			return false;
		}
		else if(level < 100)
		{
			if( GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"rank") > 3 )
			{
				return false;
			}
			return true;
		}else if(level < 150)
		{
			if( GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"rank") > 4 )
			{
				return false;
			}
			return true;
		}else if(level < 1000){
			if( GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"rank") > 5 )
			{
				return false;
			}
			return true;
		}

		return false;

	}

	private bool CheckDoubleLimit(int Category)
	{
		Category = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Category);

		// Needs more spare copies than the item's rank: the count minus the equipped one must be
		// at least rank plus one. Owning 5 gives 4 spare, so rank 3 passes and rank 4 fails;
		// owning one or none always fails.
		int num = GoeUserStatusManager.Instance.GetItemNumInfo(Category) - 1;//装備してるのを除く

		if(num <= 0)
		{
			return false;
		}

		int Rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"rank");
		if(Rank + 1 <= num)
		{
			return true;
		}
		return false;
	}


	///========================================
	///明示的な操作
	///========================================
	//OKボタンをタップ
	public void TapOKButton()
	{
		if(goeUtilCollider != null){
			goeUtilCollider.SetAllEnabled(false);//見た目は無いが変更中だけは次の交換を実行させないために当たり判定を0にして押せないようにする
		}
		if(goeMixedScene != null)
		{
			goeMixedScene.setMixedBackButtonState(GoeMixedBackButton.State.NONE);
		}

		//現在の武器と同じものを選んでいる場合はなにもしない
		bool Flag = false;
		// Picking the item already in the slot only shows a notice and then closes.
		if(nowid == SelectItemID)
		{ 
			Flag = true;
		}
		if(Flag)
		{
			CallBack.CallBack TempDialogCallBack = new CallBack.CallBack(this.PopupClose);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK,TempDialogCallBack,20000083,null);	
			return;
		}
		
		//装備変更

		int Category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas",SelectItemID,"category");

		//black smithの場合の制限
		if(Category >= 800 && Category <= 889)
		{
			
			// Categories 800 through 889 use the level-up request instead of the deck; the item
			// must be in the inventory, then pass CheckDoubleLimit and CheckLevelLimit, each
			// failure showing its own message and ending in ErrorDialog.
			int categoryNormal = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Category);
			
			GoeInventoryInfo invInfo = GoeUserStatusManager.Instance.GetItemInfo(categoryNormal);
			
			if(invInfo == null)
			{
				CallBack.CallBack TempDialogCallBack = new CallBack.CallBack(this.ErrorDialog);
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK,TempDialogCallBack,20000093,null);
				return;
			}
			else
			{
				if(CheckDoubleLimit(categoryNormal) == false)
				{
					CallBack.CallBack TempDialogCallBack = new CallBack.CallBack(this.ErrorDialog);
					GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK,TempDialogCallBack,20000092,null);
					return;
				}
				
				if(CheckLevelLimit(categoryNormal) == false)
				{
					CallBack.CallBack TempDialogCallBack = new CallBack.CallBack(this.ErrorDialog);
					GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK,TempDialogCallBack,20000091,null);
					return;
				}
				
			}
			
			//通信 JMチェンジ
			PostNPCquipChange();
		}
		else
		{
			//通信 装備品
			PostEquipChange();
		}

	}

	private void ErrorDialog(NorvaLix.CallBackType Type)
	{
		// Closes the popup and then runs the Cancel path, which may send the unchanged equipment
		// or just close.
		GoePopUpManager.Instance.RemoveDialog();
		this.TapCancelButton();
	}
	//Cancelボタンをタップ
	public void TapCancelButton()
	{
		if(goeMixedScene != null)
		{
			goeMixedScene.setMixedBackButtonState(GoeMixedBackButton.State.NONE);
		}
		if(goeUtilCollider != null){
			goeUtilCollider.SetAllEnabled(false);
		}

		// When nothing changed, Cancel still sends the current equipment and the dialog closes in
		// FinPostChangeEquip after the reply; otherwise it closes at once.
		if(nowid == SelectItemID)
		{
			//同じIDの情報でインベントリに送る
			APIPostEquipChange();
			return;
		}


		BackScene();
	}

	public void TutorialsTapYesButton()
	{
		if(goeUtilCollider != null){
			goeUtilCollider.SetAllEnabled(false);
		}
		if(goeMixedScene != null)
		{
			goeMixedScene.setMixedBackButtonState(GoeMixedBackButton.State.NONE);
		}
		// Yes queues a jump to the equip scene before closing; No only closes.
		GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.JUMP_EQUIP;
		BackScene();
	}

	public void TutorialsTapNoButton()
	{

		if(goeMixedScene != null)
		{
			goeMixedScene.setMixedBackButtonState(GoeMixedBackButton.State.NONE);
		}
		if(goeUtilCollider != null){
			goeUtilCollider.SetAllEnabled(false);
		}
		BackScene();
	}


	///========================================
	///コールバック
	///========================================
	private void PopupClose(NorvaLix.CallBackType Type)
	{
		// Closes the notice shown for an unchanged pick, then the dialog.
		GoePopUpManager.Instance.RemoveDialog();
		BackScene();
	}

	/// <summary>
	/// プリンセスアクセサリのIDを登録する
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="id">Identifier.</param>
	public void SetEquipPrincessAccseID(int index,int id)
	{
		// index must lie within the array sized in Awake.
		EquipPrincessAccseID[index] = id;
	}

	public GoeItemEquipChangeParamater.ITEM_CATEGORY GetSelectItemCategory()
	{
		GoeItemEquipChangeParamater.ITEM_CATEGORY category = GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON;
		// Returns whatever GetEquipItemCategory writes into the out value, whether it reports
		// success or not.
		if( GoeUserStatusManager.Instance.GetEquipItemCategory(this.SelectItemID,out category) == false){
			return category;
		}

		return category;
	}
}

/// <summary>
/// Plain settings holder whose constructor gives neutral defaults: zero IDs and counts, white title
/// colour and type NONE.
/// </summary>
public class GoeMixedCreateIconParam
{
	public int titleTextID;
	public Color titleLabelColor;
	public int SelectItemID;
	public int set_item_num;	//設定する数
	public int set_use_num;
	public GoeMixedItemInfo.Type type;
	public GoeMixedCreateIconParam(){
		titleTextID 		= 0;
		titleLabelColor 	= Color.white;
		SelectItemID 		= 0;
		set_item_num 		= 0;
		set_use_num			= 0;
		type				= GoeMixedItemInfo.Type.NONE;
	}
}
