/*
 * Runs an item-upgrade screen. The player picks material items from a scrollable, sorted list of
 * owned items to feed into one selected item, and the screen shows the resulting gauge points and
 * gold cost, then posts the upgrade to a server and applies the inventory it returns.
 * SetUpGradeScene loads the selected item, builds ItemDataList, sorts it, and starts a coroutine
 * that keeps pooled icons alive only for the rows in view. MaterialItemList, keyed by item id,
 * holds the chosen materials and their UseNum; GetPlusGageValue and GetUseCoin read it, and each
 * change to it refreshes the labels and rebuilds the horizontal material strip. The upgrade runs
 * TapUpGradeButton, then the confirmation dialog, then FinCheckUpGrade, StartPostItemUpGrade and
 * ShowSucessDialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GoeItemUpGrade : GoeItemUpGradeParamater {
	
	public GoeItemUpGrade(){}
	
	/// <summary>
	/// Subscribes to the static input manager's touch events while enabled, and OnDisable removes
	/// the same four handlers. A static event holds a reference to each subscribed delegate, so a
	/// disabled screen neither receives drags and flicks nor stays referenced through them.
	/// </summary>
	void OnEnable(){
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}
	
	void OnDisable(){
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}
	
	
/* -------------------------------------------------------------------
 * 												初期化関連
 * -------------------------------------------------------------------*/
	//! シーン初期化
	public void SceneInit(){
		
		// Caches the material strip's starting position so ClearMaterialItemIcon can scroll the
		// strip back to it.
		MaterialOffsetStartPos = MaterialOffset.transform.localPosition;
		
		//! スクリーン向き
		GUIType = 0;
		// GUIType is 0 for any non-vertical aspect and 1 for vertical. It indexes every
		// per-orientation array used below, such as the clip ranges, IconStartPos, CreateAreaYnum
		// and the draw sizes.
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL){
			GUIType = 1;
		}
		
		//! 個別で行うイベントハンドラ通知必要な奴は原則ここで作成
		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(10000, false, false, 0, -1, -1, false, IconBase.transform);
		ItemIcon.transform.localPosition = Vector3.zero;
		ItemIcon.transform.localScale = Vector3.one;
		ItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();
		
		//! Clipping初期化
		if(GUIType == 0){
			// These per-orientation clip ranges are repeated in ChangeScreenRotation, so both
			// places must change together.
			RangeCheckController.clipRange = new Vector4(0f, 0, 490, 410);
		}else{
			RangeCheckController.clipRange = new Vector4(0f, -5f, 510, 260);
		}
		
	}

	//! 画面向き変更
	public void ChangeScreenRotation(){
		// If the screen is inactive, it is switched on through the activation controller so the
		// broadcast and redraw below run on an active hierarchy. ChangeFlg makes sure it is
		// switched off again at the end.
		bool ChangeFlg = false;
		
		if(gameObject.activeSelf == false){
			ChangeFlg = true;
			
			EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_UPGRADE);
		}
		
		//! スクリーン向き
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL){
			GUIType = 1;
		}
		
		// DontRequireReceiver lets the broadcast reach every child without raising an error on
		// children that have no ChangeScreenRotationStretch method.
		BroadcastMessage("ChangeScreenRotationStretch",null , SendMessageOptions.DontRequireReceiver);
		
		
		//! Clipping初期化
		UpdateObjectPos();
		if(GUIType == 0){
			RangeCheckController.clipRange = new Vector4(0f, 0, 490, 410);
		}else{
			RangeCheckController.clipRange = new Vector4(0f, -5f, 510, 260);
		}
		
		
		//! リスト再描画
		if(EquipScene.SceneType == GoeItemEquipUpgrade.SCENE_TYPE.UPGRADE){
			SetSelectItemInfo();
			SetUpdateParamater();
			StartCoroutine(ReCreateItemList());
			ReCreateMAterialItemList();
		}
		
		if(ChangeFlg == true){
			EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_UPGRADE);
		}
		
	}
	
	//! オブジェクトの位置を変更
	private void UpdateObjectPos(){
		//! アイテムリストの位置
		ListParentPanel.clipRange = ItemListPanelClipRange[GUIType];
		// Each clip-range vector packs position and size: x and y become rangePos, and z and w
		// become rangeSize.
		ListRange.rangePos = new Vector2(ItemListPanelClipRange[GUIType].x, ItemListPanelClipRange[GUIType].y);
		ListRange.rangeSize = new Vector2(ItemListPanelClipRange[GUIType].z, ItemListPanelClipRange[GUIType].w);
		
		//! 消費アイテムリストの位置
		MaterialParentPanel.clipRange = MaterialListPanelClipRange[GUIType];
		MaterialRange.rangePos = new Vector2(MaterialListPanelClipRange[GUIType].x, MaterialListPanelClipRange[GUIType].y);
		MaterialRange.rangeSize = new Vector2(MaterialListPanelClipRange[GUIType].z, MaterialListPanelClipRange[GUIType].w);
		
		// The material icon base is shown only in the vertical layout.
		if(GUIType == 0){
			MaterialIconBase.enabled = false;
		}else{
			MaterialIconBase.enabled = true;
		}
		
		
		//! リストの位置
		ListOffset.transform.localPosition = Vector3.zero;
		
	}
	
	//! アイテム強化シーンに入る処理
	public void SetUpGradeScene(int id){
		// The order matters here. SelectItemID, SelectItemInfo, NextLevelGage and MainCategory
		// must be set before SetSelectItemInfo, SetUpdateParamater and CreateItemList read them.
		// NextLevelGage comes from the itemmasters column "gage_lv" plus the current level, so a
		// level-3 item reads "gage_lv3".
		SelectItemID = id;
		
		ArrayList SelectData = GoeUserStatusManager.Instance.GetItemUpGrageFilterSettings();	
		// Restores the saved sort type and filter settings into BriterenSortMain before
		// SortItemList relies on them.
		BriterenSortMain.SetSortSettings((BriterenSortMain.ITEM_SORT_TYPE)(GoeUserStatusManager.Instance.GetItemUpGradeSortType()), SelectData);
		
		SelectItemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		NextLevelGage = GoeDataTableManager.Instance.GetIntFromLabel("itemmasters", SelectItemID, "gage_lv"+SelectItemInfo.itemLevel);
		MainCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category");
		
		//! 位置設定
		UpdateObjectPos();
		
		
		//! 選択アイテム情報設定
		SetSelectItemInfo();
		
		//! 情報更新
		SetUpdateParamater();
		
		//! データセット
		CreateItemList();
		
		//! ソート
		SortItemList(ItemDataList);
		
		// Clears any materials left over from an earlier visit and redraws the gauge and cost
		// labels with an empty selection.
		TapResetButton();
		
		//! アイテム強化ＯＦＦ
		if(GoeDynamicStatusManager.Instance.ItemUpGradeCostOff == true){
			GoeGenericFunction.Instance.SetCostOffPopUp(SelectItemID, CostOffPopUp);
		}else{
			CostOffPopUp.ErasePercent();
		}

		// The coroutine is started by its string name so that the StopCoroutine calls elsewhere,
		// which also use the name, can stop it. Unity can stop a coroutine started by name only by
		// that same name.
		StartCoroutine("CreateUpGradeItemIconList");
		
		
	}
	
	//! 選択アイテム情報設定
	private void SetSelectItemInfo(){
		// Returns without touching any label if the item is missing from either table or its
		// inventory info is null.
		GoeTableData ItemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeTableData MasterTable = GoeDataTableManager.Instance.GetTableData("itemmasters");
		if(ItemTable.ContainsId(SelectItemID) == false){
			return;
		}
		if(SelectItemInfo == null){
			return;
		}
		if(MasterTable.ContainsId(SelectItemID) == false){
			return;
		}
		
		//! 名前と経験値
		ItemName.text = GoeDataTableManager.Instance.GetText(ItemTable.GetIntFromId(SelectItemID, "text"));
		// The EXP label shows current against maximum experience, for example "120/300", and the
		// maximum comes from the "expball_lv" column for the current level.
		int MaxExp = ItemTable.GetIntFromId(SelectItemID, "expball_lv" + SelectItemInfo.itemLevel.ToString());
		EXP.text = SelectItemInfo.itemExp.ToString() + "/" + MaxExp.ToString();
		
		//! アイコン
		ItemIconScr.Init(SelectItemID, false, false, SelectItemInfo.itemLevel, -1, -1, false);
		ItemIconScr.changeComit(false);
		ItemIconScr.DisableMaxSprite();
		ItemIconScr.DisableZIcon();
		
		//! パラメータ
		int Category = ItemTable.GetIntFromId(SelectItemID, "category");
		// Items whose category is neither 98 nor a princess accessory show a plain "+Power" value.
		// Every other item takes the princess branch, which clears Param instead.
		if(Category != 98 && GoeGenericFunction.Instance.CheckPrinncessAccseCategory(Category) == false){
			int Power = ItemTable.GetIntFromId(SelectItemID, "power_lv" + SelectItemInfo.itemLevel.ToString());
			Param.text = "+" + Power.ToString();
			PrincessParam.text = string.Empty;
			PrincessParamDress.gameObject.SetActive(false);
		}else{
			// The accessory slot number picks the PrincessParam colour: slot 0 gets one colour and
			// any other slot gets the other.
			if(EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE){
				if(EquipChange.PrincessAccseNo == 0){
					PrincessParam.color = new Color(0.97f, 0.49f, 0.6f, 1f);
				}else{
					PrincessParam.color = new Color(0.77f, 0.57f, 0.82f, 1f);
				}
			}
			
			// PRINCESS-category items show their stats through the dress widget and blank both
			// text labels.
			if(EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS){
				Param.text = string.Empty;
				PrincessParam.text = string.Empty;
				PrincessParamDress.gameObject.SetActive(true);
				GoeGenericFunction.Instance.SetDressParamater(SelectItemID, SelectItemInfo.itemLevel, PrincessParamDress.MainIcon, PrincessParamDress.SubIcon, PrincessParamDress.MainLabel, PrincessParamDress.SubLabel);
			}else{
				int Power = ItemTable.GetIntFromId(SelectItemID, "power_lv" + SelectItemInfo.itemLevel);
				if(Power > 0){
					// The param_text template has its "%d" replaced by the power, so a power of 15
					// puts "15" in place of "%d". A power of zero or less shows fixed text 4000052
					// instead.
					string ParamText = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", SelectItemID, "param_text"));
					ParamText = ParamText.Replace("%d", Power.ToString());
					PrincessParam.text = ParamText;
				}else{
					PrincessParam.text = GoeDataTableManager.Instance.GetText(4000052);
				}
				Param.text = string.Empty;
				PrincessParamDress.gameObject.SetActive(false);
			}
		}
		
		//! スキル表示
		if(Category == 98){
			SKillNameTOP.SetActive(true);
			KickCountTOP.SetActive(true);
			ItemNameTOP.transform.localPosition = SkillItemNamePos;
			ParamTOP.transform.localPosition = Vector3.zero;
			EXPTOP.transform.localPosition = Vector3.zero;
			IconBase.transform.localPosition = SkillItemIconPos;
			
			// Only when CheckItemRankIsOver8 returns true are the real skill name and the kick
			// count for the current level filled in. Otherwise both labels get fixed texts.
			if(GoeGenericFunction.Instance.CheckItemRankIsOver8(SelectItemID) == true){
				if(PrincessSkillName != null){
					PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(SelectItemID);
				}
				if(NeedKickCount != null){
					int KickCount = GoeGenericFunction.Instance.GetPrincessSkillNeedKickCount(SelectItemID, SelectItemInfo.itemLevel);
					NeedKickCount.text = GoeDataTableManager.Instance.GetText(4000260).Replace("%d", KickCount.ToString());
				}
			}else{
				PrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000255);
				NeedKickCount.text = GoeDataTableManager.Instance.GetText(4000052);
			}
		}else{
			SKillNameTOP.SetActive(false);
			KickCountTOP.SetActive(false);
			ItemNameTOP.transform.localPosition = NormalItemNamePos;
			ParamTOP.transform.localPosition = NormalParamPos;
			EXPTOP.transform.localPosition = NormalEXPPos;
			IconBase.transform.localPosition = NormalItemIconPos;
		}
		
		//! タイプアイコンとヘルプ
		switch(EquipChange.GetItemCategory()){
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			TypeIcon.spriteName = "ic_mvp_member01";
			TypeIcon.enabled = true;
			EquipScene.HelpButton.HelpID = 4;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			TypeIcon.spriteName = "ic_mvp_hp01";
			TypeIcon.enabled = true;
			EquipScene.HelpButton.HelpID = 6;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			TypeIcon.enabled = false;
			EquipScene.HelpButton.HelpID = 10;
			break;
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			TypeIcon.enabled = false;
			EquipScene.HelpButton.HelpID = 12;
			break;
		}
	}
	
	//! 情報更新
	private void SetUpdateParamater(){
		// Uses the same three guards as SetSelectItemInfo, so nothing is redrawn for an unknown
		// item.
		if(GoeDataTableManager.Instance.ContainsId("itemdatas", SelectItemID) == false){
			return;
		}
		if(SelectItemInfo == null){
			return;
		}
		if(GoeDataTableManager.Instance.ContainsId("itemmasters", SelectItemID) == false){
			return;
		}
		
		//! ゲージ
		int PlusGage = GetPlusGageValue(0);
		string ColorCode = "[ffffff]";
		if(PlusGage > NextLevelGage){
			ColorCode = "[ff5700]";
		}
		Point.text = ColorCode + PlusGage.ToString() + "[-]/" + NextLevelGage.ToString();
		
		//! 消費金
		TotalCoin.text = GetUseCoin(0).ToString();
		// The cost turns red when it exceeds the player's gold. TapUpGradeButton blocks the
		// upgrade on the same comparison.
		if(GetUseCoin(0) > GoeUserStatusManager.Instance.GetGold()){
			TotalCoin.color = Color.red;
		}else{
			TotalCoin.color = Color.white;
		}
		
		//! 所持金
		HaveCoin.text = GoeUserStatusManager.Instance.GetGold().ToString();
	}
	
	//! プリンセスアクセのカテゴリをまとめる
	private int RoundingPrincessAccseCategory(int category){
		// Folds every princess accessory category into 201, so accessories of any sub-category are
		// collected together when the list is built.
		if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category) == true){
			category = 201;
		}
		return category;
	}
	
	//! アイテムリスト作成
	private void CreateItemList(){
		// Clears the list first, so each call rebuilds it from the current inventory.
		ItemDataList.Clear();
		
		int Category = RoundingPrincessAccseCategory(MainCategory);
		// Candidates come from the equip-change list for the folded main category. Both that
		// category and each candidate's category are folded, so the two can be compared.
		List<GoeItemClass> CategoryList = EquipChange.GetItemCategoryList(Category);
		GoeTableData ItemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeTableData PrincessTable = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
		
		for(int i = 0; i < CategoryList.Count; i++){
			GoeItemClass Item = CategoryList[i];
			GoeItemClass data = new GoeItemClass();
			
			if(ItemTable.ContainsId(Item.itemId) == false){
				continue;
			}
			
			int ItemCategory = ItemTable.GetIntFromId(Item.itemId, "category");
			ItemCategory = GoeGenericFunction.Instance.RoundingPrincessAccseCategory(ItemCategory);
			
			// Keeps items of the same folded category, plus any item whose category passes
			// UpgradeCategoryCheck.
			if(ItemCategory == Category || GoeGenericFunction.Instance.UpgradeCategoryCheck(ItemCategory) == true){
				//! 非消費カテゴリは1個でも対象
				int MinNum = 1;
				if(GoeGenericFunction.Instance.UpgradeCategoryCheck(ItemCategory) == true){
					MinNum = 0;
				}
				if(Item.itemNum <= MinNum){
					continue;
				}
				
				// Category 98 items are listed only if they also have a row in mst_princess_datas.
				if(ItemCategory == 98 && PrincessTable.ContainsId(Item.itemId) == false){
					continue;
				}
				
				// Copies into a new GoeItemClass with UseNum 0. Choosing materials changes these
				// copies, not the equip-change list's entries.
				data.itemId = Item.itemId;
				data.itemLevel = Item.itemLevel;
				data.itemNum = Item.itemNum;
				data.itemExp = Item.itemExp;
				data.itemMaster = Item.itemMaster;
				data.UseNum = 0;
				data.itemMaxExp = ItemTable.GetIntFromId(Item.itemId, "expball_lv" + Item.itemLevel);
				data.SortID = ItemTable.GetIntFromId(Item.itemId, "sort");
				data.Category = ItemTable.GetIntFromId(Item.itemId, "category");
				data.Rank = ItemTable.GetIntFromId(Item.itemId, "rank");
				data.Point = ItemTable.GetIntFromId(Item.itemId, "refining_value");
				data.Power = ItemTable.GetIntFromId(Item.itemId, "power_lv" + Item.itemLevel);
				// DressType comes from pow_type when a princess row exists, and is 0 otherwise.
				if(PrincessTable.ContainsId(Item.itemId) == true){
					data.DressType = PrincessTable.GetIntFromId(Item.itemId, "pow_type");
				}else{
					data.DressType = 0;
				}
				ItemDataList.Add(data);
			}
		}
		
		//! 強化専用アイテムの追加
		ArrayList UpGradeList = EquipChange.GetUpGradeItemList();
		foreach(int ItemId in UpGradeList){
			SetItemData(ItemId);
		}
	}
	
	//! アイテムデータ追加
	private void SetItemData(int ID){
		// Looks up the inventory entry by id and returns silently if it is null or has no
		// itemdatas row.
		GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo(ID);
		if(Info == null){
			return;
		}
		
		GoeItemClass data = new GoeItemClass();
		GoeTableData ItemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if(ItemTable.ContainsId(Info.itemId) == false){
			return;
		}
		
		int Category = RoundingPrincessAccseCategory(MainCategory);
		int ItemCategory = ItemTable.GetIntFromId(Info.itemId, "category");
		ItemCategory = GoeGenericFunction.Instance.RoundingPrincessAccseCategory(ItemCategory);
		
		// Accepts the folded main category, that category plus 100, 100, or 199. For a main
		// category of 3 that means 3, 103, 100 or 199.
		if(ItemCategory == Category || ItemCategory == Category + 100 || ItemCategory == 100 || ItemCategory == 199){
			int MinNum = 1;
			if(GoeGenericFunction.Instance.UpgradeCategoryCheck(ItemCategory) == true){
				MinNum = 0;
			}
			if(Info.itemNum <= MinNum){
				return;
			}
			
			if(ItemCategory == 98 && GoeDataTableManager.Instance.ContainsId("mst_princess_datas", Info.itemId) == false){
				return;
			}
			
			data.itemId = Info.itemId;
			data.itemLevel = Info.itemLevel;
			data.itemNum = Info.itemNum;
			data.itemExp = Info.itemExp;
			data.itemMaster = Info.itemMaster;
			data.UseNum = 0;
			data.itemMaxExp = ItemTable.GetIntFromId(Info.itemId, "expball_lv" + Info.itemLevel);
			data.SortID = ItemTable.GetIntFromId(Info.itemId, "sort");
			data.Category = ItemTable.GetIntFromId(Info.itemId, "category");
			data.Rank = ItemTable.GetIntFromId(Info.itemId, "rank");
			data.Point = ItemTable.GetIntFromId(Info.itemId, "refining_value");
			data.Power = ItemTable.GetIntFromId(Info.itemId, "power_lv" + Info.itemLevel);
			// DressType is always 0 for entries added here.
			data.DressType = 0;
			ItemDataList.Add(data);
		}
	}
	
	//! リスト作成開始
	private IEnumerator CreateUpGradeItemIconList(){
		// Runs until stopped. Each frame it reads the list's scroll height and, only when the
		// visible index range changes, recycles icons that scrolled out and creates icons that
		// scrolled in, so only rows near the view hold pooled icons.
		int count = ItemDataList.Count;
		
		// Offsetをクリッピング内に移動
		ListRange.StopCheckRange = true;
		ListRange.transform.localPosition = Vector3.zero;
	
		// アイテムアイコンデータのクリア
		ItemIconScript.Clear();
		//! アイテムアイコンリストのクリア
		ItemIconList.Clear();
		// ディクショナリー初期化
		dicItemIcon.Clear();
		
		//! 未所持フィルターアイテムのY座標のオフセット量を計算する
		int NotCatchFilterPointOffset = CalculationNotCatchFilterPointOffset();
			
		//! 最後尾の情報を決定
		int max = count - 1;
		if(BriterenSortMain.NoCcatchFilterItemID == true){
			max += NotCatchFilterPointOffset;	
		}
		
		//! リスト範囲を決定
		Vector3[] limit = new Vector3[4];
		limit[0] = CreateIconPosition(0);
		limit[1] = CreateIconPosition(max);
		limit[2] = CreateIconPosition(max);
		limit[3] = CreateIconPosition(0);
		
		//! 範囲更新
		ListRange.SetLimitClear();//! リミットクリア
		ListRange.SetLimitPos(limit, 100f, 100f); //! リミットセット
		ListRange.StopCheckRange = false;
		
		// スクロールバー初期化
		int total = count / 4;
		if(count % 4 != 0){
			total ++;	
		}		
		ListScrollBarController.SetScrollBar(ListRange.transform, ListScrollBar, ListDrawSize[GUIType], total, false,  ListRange.GetLimitPos(false));
		
		//! アイコン描画にカリング対応させる
		int oldPos = int.MinValue;
		int oldStart = 0;
		int oldEnd = 0;
		int iconYOffset = (int)Mathf.Abs(IconYOffset);
		int xNum = ListXnum;
		int yNum = CreateAreaYnum[GUIType];
		while(true){
			// The scroll height is truncated to an int, so moves smaller than one unit do not
			// trigger a redraw.
			int newPos = (int)ListOffset.transform.localPosition.y;
			if(oldPos == newPos){
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			// 移動したら次に描画する範囲を決定
			int newStart = 0;
			int newEnd = 0;
			// Computes the index range to draw from the scroll position, the row height, the
			// column count, the row count and the item count.
			goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, 0, iconYOffset, xNum, yNum, ItemDataList.Count);
			
			if(oldStart == newStart && oldEnd == newEnd){
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			// 描画しないアイテムアイコンを削除する
			DeleteDisableIcon(newStart, newEnd, oldStart, oldEnd);
			// 描画するアイテムアイコンを作成する
			CreateEnableIcon(newStart, newEnd, oldStart, oldEnd, NotCatchFilterPointOffset);
			
			// 再度監視処理をするので値の書き換えを行う
			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;
			
			// ここで監視の間隔を決める(WaitForEndOfFrame() でフレームごとに待つので)
			yield return new WaitForEndOfFrame();
		}
	}

	//!アイテムのデフォルトの配置からフィルターにかかって未所持扱いになったアイテムの行数からY座標のオフセット量を計算する
	private int CalculationNotCatchFilterPointOffset(){
		
		// Returns how many empty slots pad the rest of the last row of caught items, so that the
		// first not-caught item starts a new row. With 4 columns and 6 caught items, 6 % 4 = 2 and
		// the offset is 2, so index 6 is drawn in slot 8, the start of row three. With 8 caught
		// items it is 0.
		int NotCatchFilterPointOffset = 0;
		
		
		//! フィルターからからアイテム未収得と判定されたアイテムの数を取得する
		int itemCnt = BriterenSortMain.CcatchFilterItemIDCount;
		
		//! 現在のリストの１行の最大アイテム数から計算する
		int modYIndex = itemCnt % ListXnum;
		//! 割った余りが 0 だったら2行目以降の描画はデフォルトの配置と同じなので
		//! Y座標のオフセットは必要なし
		if(modYIndex != 0){
			//! １行の最大描画数に余り数を足して最大値から引いてオフセットに必要な数を計算
			NotCatchFilterPointOffset = ListXnum - modYIndex;
		}
		
		return NotCatchFilterPointOffset;
	}
	

	//! ここからのアイコンの判定はすべてIndex基準で行っていく
	
	//! 指定のアイコンを解放する
	private void DeleteDisableIcon(int newStart, int newEnd, int oldStart, int oldEnd){
		// The range returned is half-open, from delStart up to but not including delEnd. If both
		// ends are negative there is nothing to delete, and indexes that have no icon are skipped
		// in DeleteIconFromIndex.
		int delStart = int.MinValue;
		int delEnd = int.MinValue;
		goeCalcIconRowArea.GetDeleteIconIndex(ref delStart, ref delEnd, newStart, newEnd, oldStart, oldEnd);

		//! 削除アイコン無し
		if(delStart < 0 && delEnd < 0){
			return;	
		}
		
		for(int i = delStart; i < delEnd; i++){
			DeleteIconFromIndex(i);
		}
		
	}

	//! ここからのアイコンの判定はすべてIndex基準で行っていく
	
	//! 指定のアイコンを生成する
	private void CreateEnableIcon(int newStart, int newEnd, int oldStart, int oldEnd, int NotCatchFilterPointOffset){
		// If the helper leaves both ends at int.MinValue, the loop runs zero times.
		int createStart = int.MinValue;
		int createEnd = int.MinValue;
		goeCalcIconRowArea.GetCreateIconIndex(ref createStart, ref createEnd, newStart, newEnd, oldStart, oldEnd);
		
		for(int i = createStart; i < createEnd; i++){
			CreateIconFromIndex(i, NotCatchFilterPointOffset);
		}
		
	}	
	
	//! アイテムアイコンを作成する
	private void CreateIconFromIndex(int index, int NotCatchFilterPointOffset){
		
		// アイコン生成済
		if(dicItemIcon.ContainsKey(index) == true){
			// dicItemIcon is keyed by list index, which stops an index that is already drawn from
			// getting a second icon.
			return;	
		}
		
		//! データ取得
		GoeItemClass data = ItemDataList[index];
		
		//! 指定のIndex番号から描画位置を計算 
		int BeckoningIndex = index;
		
		//! 指定のアイテムが未所持アイテムだったら
		if(BriterenSortMain.CaughtFilterItemID[data.itemId] == false){
			//! 描画位置のOffsetを足す
			BeckoningIndex += NotCatchFilterPointOffset;	
		}
		
		bool ClickFlg = false;
		if(SelectItemID == data.itemId){
			ClickFlg = true;
		}
		
		// Shows owned copies minus one for normal categories, so owning 3 shows 2. Categories that
		// pass UpgradeCategoryCheck show the full count.
		int HaveNum = data.itemNum;
		
		//非消費カテゴリチェック
		if(GoeGenericFunction.Instance.UpgradeCategoryCheck(data.Category) == false){
			HaveNum--;
		}
		GameObject ObjIcon = GoeIconPoolManager.Instance.CreateItemIcon(data.itemId, false, false, 0, HaveNum, data.UseNum, ClickFlg, ListRange.transform);
		if(ObjIcon != null){


			ObjIcon.transform.localScale = Vector3.one;
			ObjIcon.transform.localPosition = CreateIconPosition(BeckoningIndex);
			GoeItemIcon Scr = ObjIcon.GetComponent<GoeItemIcon>();
			Scr.DisableMaxSprite();
			Scr.DisableZIcon();
			// Touch-down and click on the icon are routed by method name to SceneTap and IconClick
			// on this object.
			Scr.SetIconDown(gameObject, "SceneTap");
			Scr.SetIconClick(gameObject, "IconClick");
			if(data.UseNum > 0){
				Scr.CheckIconSet(true);
			}
			
			// Each icon is recorded by item id in ItemIconScript and by index in dicItemIcon.
			// DeleteIconFromIndex must remove it from both, and from ItemIconList, before
			// recycling it.
			ItemIconScript[data.itemId] = Scr;
			ItemIconList.Add(ObjIcon);
			
			// アイテムアイコンのIDとIndexで照合できるように管理
			dicItemIcon[index] = Scr;
			
			// 未所持アイテムフィルターの色変更処理
			if(BriterenSortMain.CaughtFilterItemID[data.itemId] == false){
				Scr.SetColor(new Color(0.2f, 0.2f, 0.2f, 1));
				Scr.bCollider.enabled = false;
			}else{				
				Scr.SetColor(new Color(1f, 1f, 1f, 1));
				Scr.bCollider.enabled = true;
			}
		}
	}
	
	//! アイテムアイコンを削除する
	private void DeleteIconFromIndex(int index){
		
		// アイコン生成してなかったら戻る
		if(dicItemIcon.ContainsKey(index) == false){
			return;	
		}
		
		// アイテムアイコンからＩＤを検索して削除するためにキーを保存しておく
		GoeItemIcon script = dicItemIcon[index];
		
		// アイテムアイコンの破棄
		ItemIconScript.Remove(script.iconId);
		// リストから削除
		ItemIconList.Remove(script.gameObject);
		
		// 生成フラグを解除
		dicItemIcon.Remove(index);
		
		// アイコンを破棄する
		GoeIconPoolManager.Instance.RecycleItemIcon(script.gameObject);
	}
	
	//! 描かれるアイテムアイコンの描画位置を計算する
	private Vector3 CreateIconPosition(int count){
		// Converts a slot number to a grid position. With 4 columns, slot 6 is row 1 and column 2,
		// so the result is the start position plus 2 × IconXOffset on x and 1 × IconYOffset on y.
		Vector3 pos = IconStartPos[GUIType];
		int yIndex = count / ListXnum;
		int xIndex = count % ListXnum;
		
		pos.x += (xIndex * IconXOffset);
		pos.y += (yIndex * IconYOffset);
		
		return pos;
	}
	
	//! アイテムリストをソートする
	private void SortItemList(List<GoeItemClass> _list){
		
		// Picks the ITEM_UPGRADE sort function, with the dress variant when the main category is
		// 98.
		BriterenSortMain.SetSortFunction(GoeSortController.SCENE_TYPE.ITEM_UPGRADE, MainCategory == 98 ? true : false);
		
		for(int i = 0; i < _list.Count; i++){
			// Records each item's filter state before the list is sorted with
			// GoeItemClass.Compare.
			BriterenSortMain.SetFilterState(_list[i]);
		}
		_list.Sort(GoeItemClass.Compare);
		
		//! 次に選択したアイテムを所持している場合とそうでない場合で位置を変更して返す
		if(BriterenSortMain.CaughtFilterItemID.ContainsKey (SelectItemID) == true){
			for(int i = 0; i < ItemDataList.Count; i++){
				GoeItemClass data = ItemDataList[i];
				if(data.itemId == SelectItemID){
					
					if(BriterenSortMain.CaughtFilterItemID[SelectItemID] == true){
						ItemDataList.Insert(0, data);
						ItemDataList.RemoveAt(i + 1);
					}else{
						//! 所持判定に影響を受けていないアイテムの数を取得
						int CaughtCount = BriterenSortMain.CcatchFilterItemIDCount;
						ItemDataList.Insert(CaughtCount, data);
						ItemDataList.RemoveAt(i + 1);
					}
					break;
				}
			}
				
		}
		
	}
	
	//! アイテムアイコンクリア
	private void ClearItemIcon(){
		//! アイコン生成フラグクリア
		RangeCheckController.ClearChild();
		
		// 生成したリストクリア
		for(int i = 0; i < ItemIconList.Count; i++){
			GoeIconPoolManager.Instance.RecycleItemIcon((GameObject)ItemIconList[i]);
		}
		ItemIconList.Clear();
	}
	
	//! 消費アイテムアイコンクリア
	private void ClearMaterialItemIcon(){
		//! 生成したリストクリア
		for(int i = 0; i < MaterialIconList.Count; i++){
			GoeIconPoolManager.Instance.RecycleItemIcon((GameObject)MaterialIconList[i]);
		}
		MaterialIconList.Clear();
		// Also scrolls the strip back to the start position cached in SceneInit.
		MaterialOffset.transform.localPosition = MaterialOffsetStartPos;
	}
	
	//! リスト再作成
	private IEnumerator ReCreateItemList(){
		// Stops the culling coroutine and any eased scroll first, waits for the end of the frame,
		// and only then recycles the icons and restarts the coroutine, which rebuilds the limits
		// and the visible icons.
		StopCoroutine("CreateUpGradeItemIconList");
		vMove = false;
		yield return new WaitForEndOfFrame();
		
		ClearItemIcon();
		StartCoroutine("CreateUpGradeItemIconList");
	}
	
	//! 消費アイテムリストの再生成
	private void ReCreateMAterialItemList(){
		// Stops the strip builder and its eased scroll, and clears the strip before building it
		// again.
		StopCoroutine("CreateMaterialItemIconList");
		MaterialvMove = false;			
		ClearMaterialItemIcon();
		StartCoroutine("CreateMaterialItemIconList");
	}

	//! 消費アイテムリスト作成
	private IEnumerator CreateMaterialItemIconList(){
		
		// Unlike the main list, the strip has no culling: it builds one icon for every material
		// entry, in the dictionary's order, laid out horizontally.
		MaterialRange.StopCheckRange = true;
		MaterialRange.transform.localPosition = Vector3.zero;

		MaterialIconList.Clear();
		
		//! 消費アイコンが無かったら処理しない
		if(MaterialItemList.Values.Count <= 0){
			yield break;
		}
		
		int cnt = 0;
		int icnt = 0;
		foreach(GoeItemClass Class in MaterialItemList.Values){
			// Uses the same minus-one rule for normal categories as the main list.
			int HaveNum = Class.itemNum;
			//非消費カテゴリチェック
			if(GoeGenericFunction.Instance.UpgradeCategoryCheck(Class.Category) == false){
				HaveNum--;
			}
			GameObject Icon = GoeIconPoolManager.Instance.CreateItemIcon(Class.itemId, false, false, 0, HaveNum, Class.UseNum, false, MaterialRange.transform);
			if(Icon != null){

				Icon.transform.localScale = Vector3.one;
				// cnt grows only when an icon was actually created, so the strip has no gaps. icnt
				// counts every attempt and yields a frame after each CreateIconCount attempts,
				// which spreads the creation over several frames.
				Icon.transform.localPosition = CreateMaterialIconPosition(cnt);
				GoeItemIcon Scr = Icon.GetComponent<GoeItemIcon>();
				Scr.DisableMaxSprite();
				Scr.DisableZIcon();
				
				// Strip icons have their collider turned off, so they do not respond to taps.
				Scr.bCollider.enabled = false;
						
				MaterialIconList.Add(Icon);
				cnt++;
				
			}
			
			icnt++;
			if(icnt >= GoeDynamicStatusManager.Instance.CreateIconCount){
				icnt = 0;
				yield return new WaitForEndOfFrame();
			}
			
		}
		
		MaterialRange.SetLimitClear();
		MaterialRange.SetLimitPos();
		MaterialRange.StopCheckRange = false;
		
		//! スクロールバー
		int total = MaterialItemList.Count;
		MaterialScrollBarController.SetScrollBar(MaterialRange.transform, MaterialScrollBar, MAterialListDrawSize[GUIType], total, true, MaterialRange.GetLimitPos(true));
		
	}

	//! 消費リストアイコン位置
	private Vector3 CreateMaterialIconPosition( int count ){
		// Lays the strip out in one row: index 3 sits at the start position plus 3 ×
		// MaterialIconXOffset on x.
		Vector3 pos = MaterialIconStartPos[GUIType];
		
		pos.x += count * MaterialIconXOffset;
		
		return pos;
	}

/* -------------------------------------------------------------------
 * 												タップボタンイベント
 * -------------------------------------------------------------------*/
	//! ソートボタンタップ
	public void TapSortButton(){
		
		// Ignored while the scene waits on a back effect.
		if(EquipScene.GetWaitBackEffect() == true){
			return;
		}
		
		// The sort popup is instantiated under this object and reports back through
		// CloseSortFilter by method name. The dress root type is used when the main category is
		// 98.
		SortFilter = Instantiate(SortFilterPrefab);
		SortFilter.transform.parent = gameObject.transform;
		SortFilter.transform.localScale = Vector3.one;
		SortFilter.transform.localPosition = new Vector3(0, 0, -350);
		
		SortController = SortFilter.GetComponent<GoeSortController>();
		if(MainCategory == 98){
			SortController.OpenSortFilterPopUp(GoeSortController.ROOT_TYPE.DRESS, gameObject, "CloseSortFilter", GoeSortController.SCENE_TYPE.ITEM_UPGRADE);
		}else{
			SortController.OpenSortFilterPopUp(GoeSortController.ROOT_TYPE.OTHER, gameObject, "CloseSortFilter", GoeSortController.SCENE_TYPE.ITEM_UPGRADE);
		}
		
		//チュートリアル用補助情報表示
		if(GoeUserStatusManager.Instance.GetFilterSortAutoHelpFlg(1) == 0){
			GoeUserStatusManager.Instance.SetFilterSortAutoHelpFlg(1, 1);
			GoePopUpManager.Instance.DrawHelp(46, null);
		}		
	}
	
	//! ソートフィルターを閉じる
	private void CloseSortFilter(bool isChange){
		// Destroys the popup, and re-sorts and rebuilds the icon list only when the filter or sort
		// actually changed.
		DestroyObject(SortFilter);
		SortFilter = null;
			
		if(isChange == true){
			SortItemList(ItemDataList);
			StartCoroutine(ReCreateItemList());
		}
	}

	//! リセットボタンタップ
	public void TapResetButton(){
		//! すべてのアイテムの消費数をクリア
		foreach(GoeItemClass data in MaterialItemList.Values){
			data.UseNum = 0;
			GoeItemIcon script = (GoeItemIcon)ItemIconScript[data.itemId];
			if(script != null){
				script.SetUseNum(0);
				script.CheckIconSet(false);
			}
		}
		//! 消費リストのクリア
		MaterialItemList.Clear();
		
		
		//! 情報更新
		SetUpdateParamater();
				
		//! 消費アイテム描画中断
		StopCoroutine("CreateMaterialItemIconList");
		MaterialvMove = false;
		ClearMaterialItemIcon();
		// The strip's scroll bar is hidden because the strip is now empty.
		MaterialScrollBar.alpha = 0f;
				
	}
	
	//! 強化ボタンタップ
	public void TapUpGradeButton(){
		
		// Three checks come first: ignore the tap while a back effect is pending, warn when the
		// strip has no icons, and warn when the gold is below the cost. The material check counts
		// icons in MaterialIconList, not entries in MaterialItemList.
		if(EquipScene.GetWaitBackEffect() == true){
			return;
		}		
		
		//! 選択が一つもなかったら
		if(MaterialIconList.Count <= 0){
			//! 注意ポップアップ表示
			CallBack.CallBack CallBack = new CallBack.CallBack(PopupClose);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallBack, 20000008, null);	
			return;
		}
		
		if(GoeUserStatusManager.Instance.GetGold() < GetUseCoin(0)){	
			//! 注意ポップアップ表示
			CallBack.CallBack CallBack = new CallBack.CallBack(PopupClose);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallBack, 20000006, null);
			return;
		}
		
		//! 確認ダイアログの表示に移る前に高レアリティのアイテムが消費に選択されているかの確認と
		//! レベルが上がるかどうかの判定を済ませておく( 確認ダイアログ内でのボタンイベントが重複するのでこの処理は必須 )
		
		
		//! レベルが上がるか判定		
		int exCount = 0;
		// UpgradeItemLVUP is worked out before the dialog opens, because FinCheckUpGrade reads it
		// to decide whether to warn that the item will not level up.
		UpgradeItemLVUP = false;
		if(GetPlusGageValue(0) >= NextLevelGage){ 
			UpgradeItemLVUP = true;
		}
		
		//! 高レアリティのアイテムが消費に選択されているかどうかの判定
		foreach( GoeItemClass data in MaterialItemList.Values){
			if(data.Rank >= 2){
				exCount += data.UseNum;
			}
		}
		
		if(exCount >= 1){
			//! ２次確認ダイアログの表示負荷軽減処理
			UpdateSecondMask(true);
					
			//! 確認ダイアログの表示	
			UpGradeConfirmationDialog.SetUpGradeConfirmationDialog( SelectItemID, GetUseCoin(0), 20000072, exCount, UpgradeItemLVUP );
					
			//! 取得エフェクト中に要らない操作が行われるのを防止
			EquipScene.StartWaitBackEffectOther();
		}else{
			//! ２次確認ダイアログの表示負荷軽減処理
			UpdateSecondMask(true);
					
			//! 確認ダイアログの表示
			UpGradeConfirmationDialog.SetUpGradeConfirmationDialog( SelectItemID, GetUseCoin(0), 20000073, exCount, UpgradeItemLVUP);
					
			//! 取得エフェクト中に要らない操作が行われるのを防止
			EquipScene.StartWaitBackEffectOther();
		}
				
	}
	
		
	//! ランダム選択ボタンタップ
	public void TapRandomSelectionButton(){
		//消費リストクリア
		TapResetButton();
		//レアリティで降順
		ItemDataList.Sort(GoeItemClass.PointCompare);
			
		StartCoroutine(StartRandomSelection());
	}
	
	private IEnumerator StartRandomSelection(){
		// Waits for CheckRandomMaterial to fill MaterialItemList, then marks the chosen icons,
		// refreshes the labels and strip, and re-sorts to restore the normal list order.
		yield return StartCoroutine(CheckRandomMaterial());
		
		foreach(GoeItemClass data in MaterialItemList.Values){
			GoeItemIcon Scr = (GoeItemIcon)ItemIconScript[data.itemId];
			if(Scr != null){
				Scr.SetUseNum(data.UseNum);
				Scr.CheckIconSet(true);
			}
		}
		
		//! 情報更新
		SetUpdateParamater();
		//! 消費アイテムリスト作成
		StartCoroutine("CreateMaterialItemIconList");
		
		SortItemList(ItemDataList);
	}
	
	private IEnumerator CheckRandomMaterial(){
		
		// Fills the gauge greedily, starting from the item's stored gauge. It has no waits, so it
		// finishes within the call that started it.
		int gage = SelectItemInfo.itemGage;

		//! 次の強化に必要なゲージがオーバーフローしてないか確認
		if(BriterenSortMain.CaughtFilterItemID.ContainsKey(SelectItemID) == true && BriterenSortMain.CaughtFilterItemID[SelectItemID] == true){	
			GoeItemClass SameIDData = GetMaterialItemData(SelectItemID);
			if(SameIDData != null){
				gage = CheckUseMaterialNum(gage, SameIDData, true);
			}
			if(NextLevelGage <= gage){
				yield break;	
			}
		}
		
		int index = -1 ;
		// Finds the first caught item, other than the selected one, whose single Point fits into
		// the gap that remains.
		for(int i = 0; i < ItemDataList.Count; i++){
			GoeItemClass data = ItemDataList[i];
			if(BriterenSortMain.CaughtFilterItemID.ContainsKey(data.itemId) == true
				&& BriterenSortMain.CaughtFilterItemID[data.itemId] == true
				&& NextLevelGage - gage >= data.Point 
				&& SelectItemID != data.itemId){
				
				index = i;
				break;
			}
			
		}
		

		if(index != -1){
			// From that index onward, each item other than the selected one has copies taken
			// through CheckUseMaterialNum until the gauge reaches NextLevelGage. With a gap of 70,
			// a Point of 50 and spare copies, it takes 2 copies, reaching 130 against 100.
			for(int i = index; i < ItemDataList.Count; i++){
				GoeItemClass data = ItemDataList[i];
				
				if(SelectItemID != data.itemId){
					if(NextLevelGage > gage){
						gage = CheckUseMaterialNum(gage, data, false);						
					}else{
						break;	
					}
					
				}
				
			}
		}
		
		if(NextLevelGage <= gage){
			yield break;	
		}

		
		// If nothing fit, the backward pass below starts from the end of the list.
		if(index == -1){
			index = ItemDataList.Count;
		}
		

		// Walks backward from just before that index over caught items whose single Point alone
		// reaches NextLevelGage. The first match calls TapResetButton once to clear earlier picks,
		// then copies are taken until the gauge is full.
		if(index > 0){
			bool InitMaterial = false;
			for(int i = (index - 1); i >= 0; i--){
				GoeItemClass data = ItemDataList[i];

				if(BriterenSortMain.CaughtFilterItemID.ContainsKey(data.itemId) == true 
					&& BriterenSortMain.CaughtFilterItemID[data.itemId] == true
					&& NextLevelGage <= data.Point 
					&& SelectItemID != data.itemId){
					//! 消費にすでに選択アイテムの所持数を格納している場合は
					//! 格納済みの消費情報を初期化してから格納する
					if(InitMaterial == false){
						InitMaterial = true;
						TapResetButton();	
					}
					
					if(NextLevelGage > gage){
						gage = CheckUseMaterialNum(gage, data, false);
					}else{
						break;	
					}

				}
			}
			
			if(NextLevelGage <= gage){
				yield break;	
			}
		}
	}
	
	private int CheckUseMaterialNum(int gage, GoeItemClass Datas, bool _point2bai){
		
		//! ゲージの倍率
		int ex_element = 1;
		//! ランダム選択時に同アイテムを乗算する
		if(_point2bai == true){
			ex_element = 2;	
		}
		
		// Usable copies are the owned count, minus one for normal categories. If none remain,
		// nothing is saved and the gauge is returned unchanged.
		int n_my = Datas.itemNum;
		
		//非消費カテゴリチェック
		if(GoeGenericFunction.Instance.UpgradeCategoryCheck(Datas.Category) == false){
			n_my--;
		}
		
		if(n_my > 0){
			
			int k_num = 0;
			// Counts copies one at a time until the gauge would reach NextLevelGage or the copies
			// run out. With gauge 30, Point 20, multiplier 1, a target of 100 and 5 copies, this
			// gives 50, 70, 90 and then 110, so UseNum becomes 4 and 110 is returned.
			for(int n = 0; n < n_my; n++){
				k_num++;
				
				if( NextLevelGage <= (k_num * (Datas.Point * ex_element) + gage) ){
					break;	
				}
			}
			
			Datas.UseNum = k_num;
			SaveMaterialItemData(Datas);
			
			gage += (k_num * Datas.Point*ex_element );
					
		}
		return gage;
		
	}
	
	//! 初めのデータに戻るボタンタップ
	public void TapBackButton( ){
		// Stops both list builders and recycles every icon so that the next visit rebuilds from
		// fresh inventory counts.
		StopCoroutine("CreateUpGradeItemIconList");
		
		StopCoroutine("CreateMaterialItemIconList");
		
		//! この強化スクリーンを使った後でアイテム数が変わるのでデータを毎回再生成するように
		//! アイコンの破棄を行う
		ClearItemIcon();
		
		ClearMaterialItemIcon();
	}
	
	//! マスクスクリーンタップ
	private void TapMaskScreen(){
		// If the list has moved at least ClickCheckVal since touch-down, the tap counts as a drag
		// and is ignored.
		float _fDist = Vector3.Distance(TapListPos, ListOffset.transform.localPosition);
		if(Mathf.Abs(_fDist) >= GoeDynamicStatusManager.Instance.ClickCheckVal){
			return;	
		}
			
		//! バックボタンイベントを要求する
		EquipScene.inputBackButtonEvent();
	}
	
	//! スクリーンタップ
	public void SceneTap(){
		
		// TapListPos is recorded here so that IconClick and TapMaskScreen can tell a tap from a
		// drag. DownInput turns on finger dragging of the list.
		if(TapCheck() == false){
			return;	
		}
		
		DownInput = true;
		
		//! スクロール中断
		vMove = false;
		TapListPos = ListOffset.transform.localPosition;
	}
	//! アイテムアイコンをタップ
	public void IconClick( GameObject gameobj ){
		
		if(EquipScene.GetWaitBackEffect() == true){
			return;
		}
		
		if(gameobj != null){
			// Uses the same drag test as TapMaskScreen.
			float _fDist = Vector3.Distance(TapListPos, ListOffset.transform.localPosition);
			if(Mathf.Abs(_fDist) >= GoeDynamicStatusManager.Instance.ClickCheckVal){
				return;	
			}
				
			GoeItemIcon Script = gameobj.GetComponent<GoeItemIcon>();
			ClickItemID = Script.iconId;
			
			//! ここで音
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
			
			// The material dialog opens while the gauge is still short of the next level, or for
			// an item that is already a material so its count can be changed. Otherwise a warning
			// popup is shown.
			if(GetPlusGageValue(0) < NextLevelGage || MaterialItemList.ContainsKey(ClickItemID) == true){
				//! 取得エフェクト中に要らない操作が行われるのを防止
				EquipScene.StartWaitBackEffectOther();
				
				//! ２次マスクの表示
				UpdateSecondMask(true);
				
				//! 注意：selectitemidと重複
				MaterialSetDialog.SetMaterialSetDialog(ClickItemID, SelectItemID);
			}else{
				
				//! 注意ポップアップ表示
				CallBack.CallBack CallBack = new CallBack.CallBack(PopupClose);
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallBack, 20000007, null);
			}
		}
	}
	
	//! 消費アイテムリストアイコンをタップ
	public void MaterialTap(){
		
		// MaterialDownInput turns on horizontal dragging of the strip, and any eased strip scroll
		// stops.
		if(TapCheck() == false){
			return;	
		}
		
		MaterialDownInput = true;
		//! 消費リストスクロール中断
		MaterialvMove = false;
		
	}
	//!閉じるタップ
	private void PopupClose(NorvaLix.CallBackType Type){
		GoePopUpManager.Instance.RemoveDialog();	
	}
	
	//! ダイアログを削除する処理
	private IEnumerator WaitCloseUpgradeConfirmation(){

		//! 取得エフェクト中に要らない操作が行われるのを防止
		EquipScene.StartWaitBackEffectOther();
		// Blocks input, waits 0.31 seconds, then deactivates the confirmation dialog.
		yield return new WaitForSeconds(0.31f);
		EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.UPGRADE_CONFIRMATION);
	}

	private void ClosePointIsNotEnough(NorvaLix.CallBackType Type){
		GoePopUpManager.Instance.RemoveDialog();
		// On YES the level-up flag is forced true and FinCheckUpGrade runs again, which now skips
		// the warning and posts. On NO the mask and confirmation close.
		if(Type == NorvaLix.CallBackType.YES){
			UpgradeItemLVUP = true;
			FinCheckUpGrade(true);
		}else{
			UpdateSecondMask(false);
			StartCoroutine(WaitCloseUpgradeConfirmation());
		}
	}

	//! 確認ダイアログを閉じるタップ
	public void FinCheckUpGrade(bool ok){
		//! 確認ダイアログを閉じるときに注意ダイアログが出る処理 
		if( ok == true && UpgradeItemLVUP == false ){
			CallBack.CallBack CallBack = new CallBack.CallBack(ClosePointIsNotEnough);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, CallBack, 20000100, null);
			return;
	
		}
		
		UpgradeItemLVUP = false;
		
		UpdateSecondMask(false);
		//! 強化処理
		if(ok == true && UpGradePosting == false){
			UpGradePosting = true;
			StartPostItemUpGrade();	
		}

		//! マスクの閉じ
		StartCoroutine(WaitCloseUpgradeConfirmation());
		
	}
	
	//! サーバーに強化通知送信
	private void StartPostItemUpGrade(){
		// Builds a comma-separated list with one entry per used copy. Item 12 with UseNum 2 and
		// item 30 with UseNum 1 give "12,12,30", in dictionary order, after the trailing comma is
		// cut off.
		long CostGold = GetUseCoin(0);
		long Gold = GoeUserStatusManager.Instance.GetGold();
		string Materials = string.Empty;
		
		//! アイテム消費生成
		foreach(GoeItemClass data in MaterialItemList.Values){
			for(int k = 0; k < data.UseNum; k++){
				Materials = Materials + data.itemId + ",";
			}
		}
		Materials = Materials.Substring(0, Materials.Length - 1);//! 最終collomを破棄
		
		// The gauge after the upgrade is saved before sending, so ShowSucessDialog can decide
		// whether to play the level-up effect.
		AfterGageValue = GetPlusGageValue(0);
		
		//! 強化の通信待ちなのでダイアログはそちらで出すので出さない
		CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(ShowSucessDialog);
		
		GalreBexVariable.Instance.GetUpgradeResultData(1, CostGold, Gold - CostGold, SelectItemID, Materials,
				GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM, null, null, EquipScene.CurrentEquipWeaponID, CallBack);
	}
	
	//! 強化成功ダイアログを出す
	private void ShowSucessDialog(GalreBex.ErrorCode eCode){
		// UpGradePosting is reset whatever the outcome. A non-OK code goes straight back through
		// TapSecondBackButton.
		UpGradePosting = false;
		//! 強化成功したら演出とデータの更新をする
		if( eCode == GalreBex.ErrorCode.s_OK ){
			
			//! アイテム強化の結果が取得できないときは注意ポップアップを出す
			if(GoeDynamicStatusManager.Instance.upgradeResultData != null && GoeDynamicStatusManager.Instance.upgradeResultData.IsValid() == true){
				// On a valid result it saves the data, rebuilds the equip list, then either plays
				// the level-up effect or resets this screen, and finally checks quests.
				SaveUpgradeResultData();
				//! アイテムリストを更新する
				EquipScene.EquipChange.CreateItemList();
				
				//! 強化直後にレベルアップ条件を満たしていたら演出を開始
				if(NextLevelGage <= AfterGageValue){
					//! 演出へ
					PlayUpgradePerform();
				}else{
					//! 演出を通さずに情報を更新
					ResetItemUpGrade();	
				}
				
				//! 強化をしたので条件をクリアしたクエストがないか取得しクエストチェックをしてから
				//! ローカルのクエストリスト情報を更新するメソッドへ進む
				CheckUpgardeNewClearedQuest();
			}else{
				//! 注意ポップアップ表示
				CallBack.CallBack CallBack = new CallBack.CallBack(PopupClose);
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallBack, 20000009, null);
			}
		}else{
			EquipScene.TapSecondBackButton();
		}
	}
	
	//! 強化情報の保存
	public void SaveUpgradeResultData(){
		// Overwrites local state from the server result: gold, the selected item's level, gauge,
		// master flag and experience, and each consumed item's level, count, experience and master
		// flag.
		UpgradeResultData Data = GoeDynamicStatusManager.Instance.upgradeResultData;
			
		//! 所持金保存 
		GoeUserStatusManager.Instance.SaveGold(Data.after_gold);
			
		//! 強化アイテム保存
		GoeInventoryInfo Info = GoeUserStatusManager.Instance.InventoryInfoDict[SelectItemID];
		Info.itemLevel = Data.refining_item_level;
		Info.itemGage = Data.refining_item_gage;
		Info.itemMaster = Data.refining_item_master_flag;
		Info.itemExp = Data.refining_item_exp;
		GoeUserStatusManager.Instance.SetItemInfo(SelectItemID, Info);
			
		//! 消費アイテム保存
		ArrayList list = Data.itemSozai_data;
		for(int i = 0; i < list.Count; i++){
			// Each entry is a Hashtable. The (int) casts unbox its values, so each one must be a
			// boxed int.
			Hashtable hash = (Hashtable)list[i];
				int ItemId = (int)(hash["item_id"]);
				int RefiningItemLevel = (int)hash["item_level"];
				int RefiningItemNum = (int)hash["item_num"];
				int RefiningItemExp = (int)hash["item_exp"];
				int RefiningItemMasterFlag = (int)hash["master_flg"];
				
				GoeInventoryInfo ItemInfo = GoeUserStatusManager.Instance.InventoryInfoDict[ItemId];
				ItemInfo.itemLevel = RefiningItemLevel;
				ItemInfo.itemNum = RefiningItemNum;
				ItemInfo.itemExp = RefiningItemExp;
				ItemInfo.itemMaster = RefiningItemMasterFlag;
				GoeUserStatusManager.Instance.SetItemInfo(ItemId, ItemInfo);

		}
	}
	
	//! アイテムレベルアップ演出開始
	private void PlayUpgradePerform(){
		// DrawUpGradeEffect stays true until the effect reports back through onCompleteShowDialog,
		// which is named as the finish receiver.
		DrawUpGradeEffect = true;
		GameObject pop = GameObject.Instantiate(upgradePerformPrefab);
		pop.transform.parent = this.transform;
		pop.transform.localPosition = new Vector3(0, 0, 2000);
		pop.transform.localRotation = Quaternion.identity;
		pop.transform.localScale = Vector3.one;
		GoeUpgradePerform upGradePerform = pop.GetComponent<GoeUpgradePerform>();
		upGradePerform.SetFinishEventReceiver(gameObject, "onCompleteShowDialog");
		upGradePerform.Init(SelectItemID, SelectItemInfo.itemLevel + 1, SelectItemInfo.itemLevel, true, EquipScene.EquipChange.PrincessAccseNo);
	}
	
	//! 演出終了でダイアログを出す
	private void onCompleteShowDialog(){
		DrawUpGradeEffect = false;
		
		// Checks whether the upgraded item is equipped in any of the five slots. Only then are the
		// player parameters and status screens refreshed.
		bool Change = false;
		if(EquipChange.EquipWeaponID == SelectItemID){
			Change = true;
		}
		if(EquipChange.EquipAccseID == SelectItemID){
			Change = true;
		}
		if(EquipChange.EquipPrincessID == SelectItemID){
			Change = true;
		}
		if(EquipChange.EquipPrincessAccseID[0] == SelectItemID){
			Change = true;
		}
		if(EquipChange.EquipPrincessAccseID[1] == SelectItemID){
			Change = true;
		}
		
		if(Change){
			NorvaLixManager.Instance.UpdatePlayerParam();
			EquipScene.Status.UpdateStatusScene();	
			EquipScene.EquipChange.UpdateNowEquipItemStatus();
		}
		
		//! ここでの終了処理ではシーンタイプをEQUIPに切り替えることはしない(個別で行う)
		
		EquipScene.TapSecondBackButton();	
		// Goes back and then shows the equip-change confirmation dialog.
		EquipScene.EquipChange.DrawItemConfirmationDialog(true);
			
	}
	
	//! サーバーにアイテム装備通知送信
	private void FinPostChangeEquip(GalreBex.ErrorCode eCode){
		// On success, the deck's slot ids are copied into both EquipScene and EquipChange so the
		// two stay in sync. BackStatusForUpGrade runs either way.
		if( eCode == GalreBex.ErrorCode.s_OK ){
			EquipScene.EquipWeaponID = SelectDeckInfo.WeaponID;
			EquipScene.EquipAccseID = SelectDeckInfo.AccesID;
			EquipScene.EquipPrincessID = SelectDeckInfo.DressID;
			EquipScene.EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
			EquipScene.EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];
			EquipScene.EquipSupporterID = SelectDeckInfo.SupporterID;
			
			// パーティーアイテムの情報を大元のパーティー情報にも反映させる
			EquipChange.EquipWeaponID = SelectDeckInfo.WeaponID;
			EquipChange.EquipAccseID = SelectDeckInfo.AccesID;
			EquipChange.EquipPrincessID = SelectDeckInfo.DressID;
			EquipChange.EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
			EquipChange.EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];
			EquipChange.EquipSupporterID = SelectDeckInfo.SupporterID;
		}
		EquipChange.EquipScene.BackStatusForUpGrade();
	}
	
	//! アイテム強化情報リセット
	private void ResetItemUpGrade(){
		// Runs when no level-up effect is due. It empties the selection and strip, reloads the
		// item's info, refreshes the labels, rebuilds and sorts the data, and then rebuilds the
		// icons.
		MaterialItemList.Clear();
		
		MaterialScrollBar.alpha = 0f;
		//!消費リストアイコンの描画停止
		ClearMaterialItemIcon();

		//! 選択してるアイテムの情報を所得し直す
		SelectItemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);
		
		//! 選択アイテムの情報更新
		SetSelectItemInfo();
		
		//! アイテム数情報更新
		SetUpdateParamater();
		
		//! アイテムリストを作り直す
		CreateItemList();
		
		//! ソート
		SortItemList(ItemDataList);
	
		//! リスト再作成
		StartCoroutine(ReCreateItemList());
	}
	
	
	private void CheckUpgardeNewClearedQuest(){
		
		//クエストチェック
		// 強化回数
		// レアリティ別強化
		
		// アイテムのレベルアップクエストは一律で全てのアイテムのレベルの総数を伝えている
		// 制服類は除く
		
		//! レベルアップの累計
		int uplvtotal = 0;
		
		GoeTableData TableDatas = GoeDataTableManager.Instance.GetTableData("itemdatas"); 
		foreach(KeyValuePair< int , GoeInventoryInfo > data in GoeUserStatusManager.Instance.InventoryInfoDict){
			//! 装備の所持状態を除外
			if(data.Value.itemId < 10000){
				continue;	
			}
			
			//! アクセスの排除
			if(TableDatas.ContainsId(data.Value.itemId) == false){
				continue;	
			}
			
			int category = TableDatas.GetIntFromId(data.Value.itemId, "category");

			//! 条件を満たした物が
			if(GoeGenericFunction.Instance.CategoryCheck(category) == false){
				continue;	
			}
			
			//! 制服類の判定を行う
			if( GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(category) == true ){
				continue;
			}
		
			//! 合計したアイテムのレベルを記録する
			uplvtotal += data.Value.itemLevel;
			
		}
		
		
		//-強化回数 (達成数)
		bool FinCheck = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeItemTimes, uplvtotal);
		// Reports the upgraded item's new level under the quest condition for its rank, 0 through
		// 7. Other ranks report nothing.
		int rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "rank");
		int itemLevel = GoeUserStatusManager.Instance.InventoryInfoDict[SelectItemID].itemLevel;
		
		// -強化結果レアリティ強化回数 (達成数)
		if(rank == 0){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar1, itemLevel);
		}else if(rank == 1){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar2, itemLevel);
		}else if(rank == 2){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar3, itemLevel);
		}else if(rank == 3){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar4, itemLevel);
		}else if(rank == 4){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar5, itemLevel);
		}else if(rank == 5){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar6, itemLevel);
		}else if(rank == 6){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar7, itemLevel);
		}else if(rank == 7){
			GoeQuestAchievementManagerParamater.Instance.CheckQuestNewCleared_Upgrade(GoeQuestAchievementManagerParamater.QuestAchievementCondition.UpgradeRareItemStar8, itemLevel);
		}

		// 新クエスト状態を取得する通信
		CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(UpdateClearedQuestListLocal);
		// Asks for the updated quest list, and UpdateClearedQuestListLocal only logs the outcome.
		GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(callback);
	}
	
	void UpdateClearedQuestListLocal(GalreBex.ErrorCode eCode){
		if( eCode == GalreBex.ErrorCode.s_OK ){	
			if(GoeDynamicStatusManager.Instance.questListData != null && GoeDynamicStatusManager.Instance.questListData.IsValid() == true){
				Debug.Log("Update Cleared Quest List is Sucessful.");
			}else{
				Debug.Log("Update Cleared Quest List Data is invalid.");
			}
		}else{
			Debug.Log("Update Cleared Quest List is failed.");
		}
	}


	//! タッチイベントを受け付けてよいかのチェック
	private bool TapCheck(){
		//! アイテム強化中の操作を制限する
		if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.UPGRADE){
			// Touch input is accepted only in UPGRADE mode and once the FinishTutorial entry is
			// not 0.
			return false;	
		}
		
		//! 強化チュートリアル未クリアイベント制限
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0){
			return false;	
		}
		return true;		
	}
	
	//! 2次マスク表示設定
	public void UpdateSecondMask(bool _state){
		if(_state == true){
			// Opens or closes the second mask over the dialogs. Every opening is expected to be
			// matched by a closing.
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);	
		}else{
			GoeMaskManager.Instance.CloseMask(ma, 0.2f);	
		}
	}
	
/* -------------------------------------------------------------------
 * 												計算
 * -------------------------------------------------------------------*/
	//! 強化前ゲージ取得
	public int GetBeforeGagePoint(){
		return SelectItemInfo.itemGage;
	}
	//! ゲージ計算
	public int GetPlusGageValue(int id){
		
		// Returns 0 when there is no selected info. Materials with item id equal to id are left
		// out, and callers pass 0. Each copy adds its refining_value, doubled for the selected
		// item's own copies. With gauge 40, a material worth 10 with UseNum 3, and one own copy
		// worth 15, the total is 40 + 30 + 30 = 100.
		if(SelectItemInfo == null){
			return 0;	
		}
		
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int TotalGePoint = SelectItemInfo.itemGage;
		foreach(GoeItemClass data in MaterialItemList.Values){
			if(data.itemId != id){
				int TotalPoint = table.GetIntFromId(data.itemId, "refining_value");
				//! 同一アイテム強化に配置されているアイテムは2倍の入手ゲージを入手する
				if(data.itemId == SelectItemID){
					TotalPoint *= 2;	
				}
				TotalGePoint += (TotalPoint * data.UseNum );
			}
		}
		return TotalGePoint;
	}
	
	//! 消費金計算
	public long GetUseCoin( int id ){
		
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemmasters");
		if(table.ContainsId(SelectItemID) == false){
			return 0;	
		}
		
		long TotalCoin = 0;
		// The unit price is per copy, taken from the "price_lv" column for the current level.
		long unitcoin = table.GetIntFromId(SelectItemID, "price_lv" + SelectItemInfo.itemLevel.ToString());  
		
		
		if(GoeDynamicStatusManager.Instance.ItemUpGradeCostOff == true){
			// When both discount flags are on and the percentage is not 0, the unit price is
			// reduced by that percentage: 1000 at 30 becomes 700.
			if(GoeDynamicStatusManager.Instance.ItemUpGradeCostOffGM == true && GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM != 0){
				unitcoin -= (unitcoin * GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM / 100);
			}	
		}
		
		GoeTableData ItemData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		foreach(GoeItemClass data in MaterialItemList.Values){
			
			//! アクセスの排除
			if(ItemData.ContainsId(data.itemId) == false){
				continue;	
			}
			
			if(data.itemId != id){
				if(SelectItemID != data.itemId){
					if(ItemData.GetIntFromId(data.itemId, "category") != 199){
						TotalCoin += (unitcoin * data.UseNum);
					}
				}
			}
		}
		
		return TotalCoin;
	}
	
	//! アイテムデータ取得
	public GoeItemClass GetMaterialItemData(int id){
		// Linear search over ItemDataList that returns the first entry with that id, or null.
		foreach(GoeItemClass data in ItemDataList){
			if(data.itemId == id){
				return data;
			}
		}
		
		return null;
	}
	
	
	//! 消費素材アイテムの情報を保存
	private void SaveMaterialItemData(GoeItemClass data){
		// Entries saved here always have a positive UseNum; a count of zero or less removes the
		// entry.
		if(data.UseNum > 0){
			MaterialItemList[data.itemId] = data;	
		}else{
			MaterialItemList.Remove(data.itemId);	
		}
	}
	
	//! アイテム情報登録
	public void SetMaterialItemData(GoeItemClass data){
		//!消費アイテムリストにデータを保存
		SaveMaterialItemData(data);
		// Stores the material, updates its list icon's count and check mark, refreshes the labels,
		// and rebuilds the strip from scratch.
		GoeItemIcon script = (GoeItemIcon)ItemIconScript[data.itemId];
		if(script != null){
			script.SetUseNum(data.UseNum);
			if(data.UseNum > 0){
				script.CheckIconSet(true);
			}else if(data.UseNum <= 0){
				script.CheckIconSet(false);
			}
		} 
		
		
		//! 情報更新
		SetUpdateParamater();
		//! 消費アイテム描画中断
		StopCoroutine("CreateMaterialItemIconList");
		MaterialvMove = false;
		//! 消費アイテム描画削除
		ClearMaterialItemIcon();
		StartCoroutine("CreateMaterialItemIconList");
		
		//! ゲージが満たされたら強化へ
		if(NextLevelGage <= GetPlusGageValue(0)){
			//! 待機エフェクトクリア
			EquipScene.ClearWaitBackEffect();
			TapUpGradeButton();	
		}
	}
	
/* -------------------------------------------------------------------
 * 												  その他
 * -------------------------------------------------------------------*/	
	//! 作成してるアイコンの破棄
	public void RecyclingIcon(){
		// Returns the selected-item icon and the icons held by the three dialogs to the pool.
		if(ItemIcon != null){
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
		}			
		
		EquipDialog.RecyclingIcon();
		UpGradeConfirmationDialog.RecyclingIcon();
		MaterialSetDialog.RecyclingIcon();
	}
	
	
/* -------------------------------------------------------------------
 * 												更新処理関連
 * -------------------------------------------------------------------*/	
	//! 更新処理
	void Update(){
		//! スクロール移動
		if(vMove == true){
			// Eases the list toward MovePos with SmoothDamp over about 0.1 seconds and stops
			// within 0.001 units, or at once if ListRange.reMove is set. The strip below does the
			// same with MaterialMovePos and uses the same velocity.
			if(ListOffset != null && ListRange.reMove == false){
				ListOffset.transform.localPosition = Vector3.SmoothDamp(ListOffset.transform.localPosition, MovePos, ref velocity, 0.1f);
				if(Vector3.Distance(ListOffset.transform.localPosition, MovePos) <= 0.001f){
					vMove = false;	
				}
			}else{
				vMove = false;
			}
		}

		//! 消費リストスクロール移動
		if(MaterialvMove == true){
			if(MaterialOffset != null && MaterialRange.reMove == false){
				MaterialOffset.transform.localPosition = Vector3.SmoothDamp(MaterialOffset.transform.localPosition, MaterialMovePos, ref velocity, 0.1f);
				if(Vector3.Distance(MaterialOffset.transform.localPosition, MaterialMovePos) <= 0.001f){
					MaterialvMove = false;	
				}
			}else{
				MaterialvMove = false;	
			}
		}
	}
	
	//! 指移動
	void inputTouchMoveDeltaEvent(Vector2 pos){
		
		//! タッチイベントチェック
		if(TapCheck() == false){
			return;	
		}
		// While a finger is down on the list, the vertical delta is added straight to the list
		// offset.
		if(DownInput == true){
			Vector3 Offset = ListOffset.transform.localPosition;
			Offset.y += pos.y;
			ListOffset.transform.localPosition = Offset;
		}
			
		//! 消費リストがスクロールできる状態で移動した指の量を取る
		if(MaterialDownInput == true && MAterialListDrawSize[GUIType] < MaterialIconList.Count){
			Vector3 Offset = MaterialOffset.transform.localPosition;
			Offset.x += pos.x;
			MaterialOffset.transform.localPosition = Offset;
		}
	}
	
	//! 指放す
	void inputTouchUpEvent(Vector2 pos){
		//! タッチイベントチェック
		if(TapCheck() == false){
			return;	
		}
		
		// Lifting the finger ends both drags without starting any easing. The cancel handler below
		// does the same.
		if(DownInput == true){
			DownInput = false;
		}
		if(MaterialDownInput == true){
			MaterialDownInput = false;	
		}
	}
	
	//! 指放す
	void inputTouchCancelEvent(Vector2 pos){
		//! タッチイベントチェック
		if(TapCheck() == false){
			return;	
		}
		
		if(DownInput == true){
			DownInput = false;
		}
		if(MaterialDownInput == true){
			MaterialDownInput = false;	
		}
	}
	
	//! 指はらい
	void inputTouchFlickEvent(Vector2 pos){
		//! タッチイベントチェック
		if(TapCheck() == false){
			return;	
		}
		
		if(DownInput == false && MaterialDownInput == false){
			return;	
		}
		
		// A flick ends the drag and sets an easing target. It adds the flick's y ×
		// EquipListFlickRatioY to the current height and snaps x and z to the range origin, so
		// Update scrolls there.
		if(DownInput == true){
			DownInput = false;
			if(ListOffset != null){
				//! スクロール開始
				vMove = true;
				MovePos = ListOffset.transform.localPosition;
				MovePos.x = ListRange.GetOriginPos().x;
				MovePos.z = ListRange.GetOriginPos().z;
				MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
			}
		}
		
			
		//! 消費リストがスクロールできる状態ならスクロール開始
		if(MaterialDownInput == true){
			// The strip uses the same flick ratio on x, snaps y and z to its origin, and scrolls
			// only when it is wider than its visible size.
			MaterialDownInput = false;
			if(MaterialOffset != null && MAterialListDrawSize[GUIType] < MaterialIconList.Count){
				//! 消費リストスクロール開始
				MaterialvMove = true;
				MaterialMovePos = MaterialOffset.transform.localPosition;
				MaterialMovePos.y = MaterialRange.GetOriginPos().y;
				MaterialMovePos.z = MaterialRange.GetOriginPos().z;
				MaterialMovePos.x += pos.x * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
			}
		}

	}
}
