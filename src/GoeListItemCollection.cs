/*
 * Builds and runs a paged collection screen. CreateItemListData reads the item table, groups items
 * into collection categories, and fills itemList, keylist and categorylist. The CreateFrame
 * coroutine then instantiates one frame per group, two per rendered frame, while the inherited
 * list control pages between them. Init must run first, because frame creation, the scroll bar and
 * the title label all read the lists it fills. ChangeScreenRotation and SetActiveScene rebuild or
 * resume the frames when the screen orientation differs from the layout in use. The preview
 * methods set IsStop and NowProgress so that list input pauses while a preview is open.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoeListItemCollection : GoeListItemCollectionListControl
{
	// スクリーン表示を変更した場合のやり直し用
	public void ChangeScreenRotation()
    {
		// ListItemFrame生成の停止
		StopCoroutine ("CreateFrame");

		// フレームタイプを切り替え
		GUIType = (int)GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
		// GUIType indexes framePrefab in CreateFrame, so it picks which layout prefab the rebuilt
		// frames use.
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
			GUIType = (int)GoeSceneManager.SCREEN_ACPECT.VERTICAL;
		}

		//実行中のリスト処理をキャンセル
		vMove = false;
		// TapCheck rejects input while IsFlick, IsMove or IsDelay is set, and vMove drives the
		// glide in Update, so a rebuild in the middle of a move would otherwise leave the list
		// blocked or drifting.
		IsFlick = false;
		IsMove = false;
		IsDelay = false;
		DownInput = false;

		//アローをアクティブに
		buttonArrowRight.SetActive (true);
		buttonArrowLeft.SetActive (true);

		//シーンの全子オブジェクトに送る
		BroadcastMessage ("ChangeScreenRotationStretch", SendMessageOptions.DontRequireReceiver);

		//シーン再生成、再初期化
		foreach (BriterenListItemFrame glif in listFrame) {
			// Icons are recycled before the frame objects are destroyed, and both lists are
			// emptied so CreateFrame rebuilds every frame from index 0.
			glif.RecycleItemIcon();
		}
		listFrame.Clear ();
		for (int i = 0; i < listObjectFrame.Count; i++) {
			DestroyObject (listObjectFrame [i]);
		}
		listObjectFrame.Clear ();

		// Frame数初期化
		CreateCount = 0;

		// ListItemFrame生成の再開
		StartCoroutine ("CreateFrame");

		// リストの初期位置を調整
		CheckStartListPos ();

		//アローをリストのインデックス状態に合わせる
		UpdateArrowState ();
    }
	// 動作切り替え
	public void SetActiveScene()
	{
		//コレクションシーンと現在の表示フレームが違う場合、シーンを再生成して表示（戻り)
		if (((int)GoeSceneManager.Instance.ScreenAcpect) != GUIType) 
		{
			// The aspect changed since the frames were built, so they are torn down and rebuilt
			// with the other prefab.
			ChangeScreenRotation(); 
		}
		else
		{
			//画面描画
			//ローカルリストフォーカスが変更された際にセレクター位置の再登録
			BroadcastMessage ("ChangeScreenRotationStretch", SendMessageOptions.DontRequireReceiver);
			//生成途中の場合
			if (CreateCount < listCount) {
				// Resumes an interrupted build, because the loop in CreateFrame starts at
				// CreateCount.
				StartCoroutine ("CreateFrame");
			}

			CreateItemIcon (NowIndex);

			//タイトル表示更新
			UpdateTitleLabel(NowIndex, true);
		}
	}

	// 初期化
	public void Init (GoeListScene _listScene)
	{
		// 初期化
		GUIType = (int)GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
			GUIType = (int)GoeSceneManager.SCREEN_ACPECT.VERTICAL;
		}

		// リストシーン
		ListScene = _listScene;

		// コレクションアイテムのリスト作成
		CreateItemListData ();
		// ListItemFrame生成
		StartCoroutine ("CreateFrame");
		
		//コレクション所持率の表示
		SetItemCountLabel ();

		//戻るボタン用アンカー
		anchorPreviewBackButton.uiCamera = Camera.main;

		// バーの表示ON/OFF切り替え
		if (listCount <= 1 && horizontalScrollBar != null) {
			// With one group or none there is nothing to scroll to, so the bar is hidden.
			horizontalScrollBar.gameObject.SetActive (false);
		}
		
		// リストの状態によりアローを更新
		UpdateArrowState ();
		// バーの初期化
		if (horizontalScrollBar != null) {
			// OnHorizontalBar clears this flag and ignores the first callback it receives after
			// setup, instead of treating it as a user drag.
			CreateFrameBarChange = true;

			horizontalScrollBar.onChange += OnHorizontalBar;
			// The bar size is one over the number of gaps between pages; for example, 5 groups
			// give 0.25.
			horizontalScrollBar.barSize = 1f / (listCount - 1);
		}

		// リストの初期位置を調整
		CheckStartListPos ();

		// objectPetPreview is shown again by StartSupporterPreview; the item preview is
		// instantiated separately in StartPreview.
		objectItemPreview.SetActive (false);
		objectPetPreview.SetActive (false);

		//タイトル表示更新
		UpdateTitleLabel(NowIndex, true);
	}
	
	// ItemのListを作成
	private void CreateItemListData ()
	{
		// itemCount counts owned items and maxItemCount counts every item kept after the filters;
		// SetItemCountLabel shows them as owned/total.
		itemCount = 0;
		haveSortlist.Clear ();
		// リストの初期化
		Dictionary<int, List<GoeCollectionObjectInfo>> dict = new Dictionary<int, List<GoeCollectionObjectInfo>> ();

		// テーブルアイテムを取得
		GoeTableData td = GoeDataTableManager.Instance.GetTableData ("itemdatas");
		// Without the item table no groups are built, and listCount keeps its previous value.
		if (td == null) {
			GoeLogManager.Instance.LogError ("ItemDataError");
			return;
		}
		// テーブル毎のループ
		for (int i = 0; i < td.GetDataCount (); i++) {
			// カテゴリィ取得
			int category = td.GetIntFromIndex (i, "category");

			// 販売不可のものは除外する
			if (GoeGenericFunction.Instance.NonSaleCategoryCheck (category) == false) {
				continue;
			}

			//王女アクセサリーカテゴリを丸める
			category = GoeGenericFunction.Instance.RoundingPrincessAccseCategory (category);

			// "Upgrade"のカテゴリIDなら100として値を設定
			if (GoeGenericFunction.Instance.UpgradeCategoryCheck (category) && category > GoeDynamicStatusManager.Instance.StrengtheningBallStartID) {
				// Only upgrade categories above StrengtheningBallStartID fold into 100 here; the
				// display pass below folds every upgrade category into 100.
				category = 100;
			}

			// "GenerationRecipe"のカテゴリIDなら300として値を設定
			if (GoeGenericFunction.Instance.RecipeCategoryCheck (category)) {
				// Recipe categories become 300 for the group key, but 301 in the display pass,
				// which is the value UpdateTitleLabel looks for.
				category = 300;
			}
			//転職アイテム群を纏める。
			if (GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck (category)) {
				//200の補正を行う。
				category -= 200;
			}
			//ギルドハウス、撫でる、レベルアップブーストを纏める
			if (category == 251 ||
			    category == 255 ||
			    category == 260) {
				// Related categories share one group: 251, 255 and 260 join 250, and 253 joins
				// 252.
				category = 250;
			}
			if (category == 252 ||
			    category == 253) {
				category = 252;
			}

			// アイテムIDを取得
			int itemId = td.GetIntFromIndex (i, "item_id");

			// カレンダー解放状態チェック
			bool openItemCheck = GoeGenericFunction.Instance.getCalendarCollectOpenItem (itemId);

			// 解放条件が満たされていなければ飛ばす
			if (openItemCheck == false) {
				continue;
			}
			
			int sort = td.GetIntFromIndex (i, "sort");
			// collectionCategory becomes the group key, and sorting the keys fixes the page order.
			// The special groups get fixed keys 1000–1009. Other categories use the sort column of
			// the table row whose id equals the category, or stay 0 when no such row exists.
			int collectionCategory = 0;
			// カテゴリごとにコレクション用のキーを設定しリスト管理
			if (category == 97) {
				collectionCategory = 1000;
			} else if (category == 98) {
				collectionCategory = 1001;
			} else if (GoeGenericFunction.Instance.UpgradeCategoryCheck (category)) {
				collectionCategory = 1003;
			} else if (GoeGenericFunction.Instance.CheckPrinncessAccseCategory (category)) {
				collectionCategory = 1002;
			} else if (category == 300) {
				collectionCategory = 1004;
			} else if (GoeGenericFunction.Instance.MixedSucssesUpItemCategoryCheck(category)) {
				collectionCategory = 1005;
			} else if (GoeGenericFunction.Instance.UltimateMaterialCategoryCheck(category)) {
				collectionCategory = 1006;
			} else if (category == 250) {
				collectionCategory = 1007;
			} else if (category == 252) {
				collectionCategory = 1008;
			} else if (category == 257) {
				collectionCategory = 1009;
			} else if (td.ContainsId (category)) {
				// ソート順を取得
				collectionCategory = td.GetIntFromId (category, "sort");
			}
						
			// 対象カテゴリは所持している場合のみリストに表示する
			if ((category >= 800 && category <= 889)
				|| (category >= 600 && category <= 689)) {
				// In the 600–689 and 800–889 ranges, a group is listed only once the user owns one
				// of its items. Unowned items still go into dict, but any group whose key never
				// reaches haveSortlist is removed below.
				if (GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey (itemId) && haveSortlist.IndexOf (collectionCategory) == -1) {
					haveSortlist.Add (collectionCategory);
				}
            } else if (haveSortlist.IndexOf (collectionCategory) == -1) {
				haveSortlist.Add (collectionCategory);
			}
			
			// Dictionary初期化
			if (dict.ContainsKey (collectionCategory) == false) {
				dict [collectionCategory] = new List<GoeCollectionObjectInfo> ();
			}
			GoeCollectionObjectInfo coi = new GoeCollectionObjectInfo ();

			// ユーザーが所持しているかどうか
			if (GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey (itemId) == true) {
				// 所持しているアイテム
				coi.dataObject = GoeUserStatusManager.Instance.InventoryInfoDict [itemId];
				coi.possessionFlag = true;
				itemCount++;
			} else {
				// まだ持っていないアイテム
				coi.possessionFlag = false;
			}
			
			// アイテムIDをデータに格納
			coi.dataId = itemId;
			coi.sortId = sort;
			dict [collectionCategory].Add (coi);

			// アイテムの最大数を取得
			maxItemCount++;
		}

		// 表示対象外のカテゴリを削除
		List<int> removeCategory = new List<int>();
		// Keys are collected first and removed afterwards, because a Dictionary cannot be changed
		// while it is being enumerated.
		foreach (var keyValue in dict)
		{	
			if(haveSortlist.IndexOf(keyValue.Key) == -1)
			{
				removeCategory.Add(keyValue.Key);
			}
		}
		for(int i = 0; i < removeCategory.Count; i++)
		{
			dict.Remove(removeCategory[i]);
		}

		// カテゴリーをソートした番号をKeylistに格納
		List<int> keyListOld = dict.Keys.ToList();
		keyListOld.Sort();

		//コレクションカテゴリをリストに反映
        foreach (int itemKey in keyListOld)
        {
            // Each group is sorted ascending by sortId; for example, items with sort 30, 10 and 20
            // end up as 10, 20, 30.
            itemList[itemKey] = dict[itemKey];
            itemList[itemKey].Sort((GoeCollectionObjectInfo gcoi1, GoeCollectionObjectInfo gcoi2) => { return gcoi1.sortId - gcoi2.sortId; });
        }
		
		keylist.Clear ();
		// keylist takes itemList's key order, and CreateFrame builds one frame per entry in that
		// order, so page i shows itemList[keylist[i]].
		keylist = itemList.Keys.ToList ();

		foreach (var keyValue in itemList) {
			List<GoeCollectionObjectInfo> goiList = keyValue.Value;
			// A key only enters dict together with an item, so goiList[0] exists. That first
			// item's raw category picks the title for the page.
			GoeCollectionObjectInfo goi = goiList [0];
			int category = GoeDataTableManager.Instance.GetIntFromLabel ("itemdatas", goi.dataId, "category");
			// "Upgrade"のカテゴリIDなら100として値を設定
			if (GoeGenericFunction.Instance.UpgradeCategoryCheck (category)) {
				category = 100;
			}
			// This uses the same folding as the first pass, with two differences: every upgrade
			// category becomes 100 here, and recipes become 301.
			category = GoeGenericFunction.Instance.RoundingPrincessAccseCategory (category);
			// "GenerationRecipe"のカテゴリIDなら301として値を設定
			if (GoeGenericFunction.Instance.RecipeCategoryCheck(category)) {
				category = 301;
			}
			//転職カテゴリの補正
			if (GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck (category)) {
				//200の補正を行う。
				category -= 200;
			}
			//パックセットの見せ方を切り替え
			if(category == 252 ||
               category == 253)
			{
				category = 252;
			}

			// categorylist has one entry per page, in page order, and UpdateTitleLabel reads it by
			// page index.
			categorylist.Add(category);
		}

		// listCount bounds NowIndex, the arrows and the scroll bar.
		listCount = keyListOld.Count;
    }

	// 上タイトルラベル更新
	public void UpdateTitleLabel (int index, bool isEffect)
	{
		// タイトル名ID取得
		int titleTextId = GoeGenericFunction.CategoryTextID;		// 初期処理用

		// An index past the end of categorylist keeps the base CategoryTextID.
		if(index < categorylist.Count)
        {
			int category = categorylist[index];

			// Weapon categories add the category to the base id; the job-change branch computes
			// the same sum from CategoryTextID directly.
			if (GoeGenericFunction.Instance.CheckWeaponCategory (category)) {
				if (GoeGenericFunction.Instance.CheckTransJobCategory (category)) {
					titleTextId = GoeGenericFunction.CategoryTextID + category; 
				} else {
					titleTextId += category; 
				}
			} else if (category == 97) {
				// Other categories map to fixed text ids, and any category without a branch keeps
				// the base id.
				titleTextId = 2200097;
			} else if (category == 98) {
				titleTextId = 2200098;
			} else if (category == 100) {
				// Upgrade
				titleTextId = 2200100;
			} else if (category == 201) {
				titleTextId = 2200101;
			} else if (category == 301) {
				// 合成レシピ
				titleTextId = 2200102;
			} else if (category == 500) {
				titleTextId = 2200103;
			} else if (category == 502) {
				titleTextId = 2200104;
			} else if (category == 250) {
				titleTextId = 2200250;
			} else if (category == 251) {
				titleTextId = 2200250;
			} else if (category == 255) {
				titleTextId = 2200250;
			} else if (category == 252) {
				titleTextId = 4000247;
			} else if (category == 257) {
				titleTextId = 4000252;
			}
		}

		// タイトル表示更新
		if (isEffect) {
			// isEffect selects an animated title change; WaitListMove passes false, while Init and
			// SetActiveScene pass true.
			ListScene.StartChangeEffect (titleTextId);
		} else {
			ListScene.SetTitleLabel (titleTextId);
		}
	}

	// ListItemFrame生成
	protected IEnumerator CreateFrame ()
	{
		// startIndex records NowIndex so the end of the coroutine can tell whether the user paged
		// while frames were still being built.
		int startIndex = NowIndex;
		int icnt = 0;

        for (int i = CreateCount; i < keylist.Count; i++) {
			int key = keylist [i];
			List<GoeCollectionObjectInfo> kvp = itemList [key];
			
			// GUIType picks the horizontal or vertical prefab. Each frame sits intervalPosition
			// further along x, with CreateCount as its page index.
			GameObject go = Instantiate (framePrefab [GUIType]);//リストスクロールフレーム
			go.transform.parent = frameTop.transform;
			go.transform.localPosition = new Vector3 (intervalPosition * CreateCount, 0f, 0f);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			listObjectFrame.Add (go);
			BriterenListItemFrame frameControl = go.GetComponent<BriterenListItemFrame> ();

			frameControl.TopObject = gameObject;
			frameControl.ListItemCollection = this;
			frameControl.CreateIconList (kvp);

			frameControl.UpdateCheckRange (true);
			
			listFrame.Add (frameControl);

			// FrameInit
			if (i == NowIndex) {
				// Only the focused page is activated and given icons; every other frame starts
				// inactive and is enabled later by paging.
				FrameEnable(NowIndex, true);

				// ItemIcon生成
				CreateItemIcon (NowIndex);
				
				// ノーマル位置のフレーム
				nowListFrame = listFrame [NowIndex];
			} else {
				go.SetActive (false);
			}
			icnt ++;

			// 生成したフレーム数の格納
			CreateCount++;
			// Yields after every two frames, which spreads instantiation across rendered frames.
			if (icnt >= 2) {
				icnt = 0;
				yield return new WaitForEndOfFrame ();
			}
		}
		// If NowIndex changed during the build, the other frames are hidden, all icons are
		// recycled, and the current page is focused and filled again.
		if (startIndex != NowIndex) {
			FadePerformDisable ();
			
			FrameEnable (NowIndex, true);
			nowListFrame = listFrame [NowIndex];
			CreateItemIcon (NowIndex);
		}
	}

	//プレビューOpen
	public void EnablePreview(GoeInventoryInfo inventoryInfo)
	{
		//通常アイテムプレビューの起動
		StartPreview (inventoryInfo, false);

	}
	//アイテムプレビュー処理
	private void StartPreview (GoeInventoryInfo inventoryInfo, bool layoutChange)
	{
		// アイテムプレビューのインスタンス生成
		ItemPreviewObject = Instantiate (ItemPreviewPrafab);
		//プレビューの生成が取れない場合は、動作させない。
		if(ItemPreviewObject == null) { return ; }
		
		// Without the preview component the instance is destroyed, so no half-set-up object stays
		// in the scene.
		ItemPreViewScr = ItemPreviewObject.GetComponent< GoeSlotScene2ItemPreView> ();
		//プレビューの画像Controllerが取れない場合破棄して動作させない。
		if (ItemPreViewScr == null) {
			
			// Destroy
			DestroyObject (ItemPreviewObject);
			return;
		}
		//アクティブ
		ItemPreviewObject.transform.parent = this.transform;
		ItemPreviewObject.transform.localScale = Vector3.one;
		// The preview is parented under this list at its local origin, offset -500 on z.
		ItemPreviewObject.transform.localPosition = new Vector3 (0f, 0f, -500);

		//スタック管理するアイテムIDリストへ格納
		int[] itemIds = new int[1];
		// The preview takes an array of ids; here it holds only this one item.
		itemIds [0] = inventoryInfo.itemId;
		ItemPreViewScr.ListItemCollection = this;
		ItemPreViewScr.SceneType = GoeSlotScene2ItemPreView.SCENE_TYPE.COLLECTION;
		ItemPreViewScr.InitItemPreView();

        ItemPreViewScr.EndTarget = gameObject;
		// EndTarget and EndFunction name this object and EndPreview, which undoes the state set at
		// the end of this method.
		ItemPreViewScr.EndFunction = "EndPreview";
		ItemPreViewScr.DrawItemPreView (itemIds);

		// ItemInfo記録
		NowItemInventoryInfo = inventoryInfo;
		
		// プレビュー状態に変更し、リスト処理を停止
		NowProgress = COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW;
		// IsStop makes TapCheck reject list input until EndPreview clears it.
		IsStop = true;
		
	}
	
	//アイテムプレビューの終了処理、イベント受信
	public void EndPreview ()
	{
		
		// アイテムプレビューの破棄
		if (ItemPreviewObject != null) {
			DestroyObject (ItemPreviewObject);
			ItemPreviewObject = null;
			ItemPreViewScr = null;
		}
		NowProgress = COLLECTION_ITEM_PROGRESS.CIP_LIST;
		IsStop = false;
	}

	// サポータープレビューをOpen
	public void StartSupporterPreview(GoeInventoryInfo inventoryInfo)
	{
		// リストのストップ
		if (IsStop == true)
			return;
		// プレビュー表示
		objectPetPreview.SetActive (true);
		// プレビューの情報を更新
		PetPreView.UpdatePetPreView (inventoryInfo.itemId, inventoryInfo.itemLevel, GoeUserStatusManager.Instance.GetWeaponItemId());

		// プレビューの描画
		tweenPetPreview.Play (true);
		tweenPetPreview.Reset ();
		tweenPetPreviewBackButton.Play (true);
		tweenPetPreviewBackButton.Reset ();
		// プレビューの描画ポジションをセット
		tweenPetPreview.gameObject.transform.localPosition = tweenPetPreview.from;

		// 情報を保存
		NowItemInventoryInfo = inventoryInfo;
		// プレビュー状態に変更
		NowProgress = COLLECTION_ITEM_PROGRESS.CIP_SUPPORTER_PREVIEW;
		// List処理を停止
		IsStop = true;
	}
	// プレビューのバックボタンイベント（UI参照）
	public void TapPetBackButton()
	{
		// 情報描画を引っ込める
		tweenPetPreview.Play (false);
		// NowProgress returns to the list at once, but IsStop stays set until NonActive runs 0.31
		// s later, so list input stays blocked while the panel slides out.
		tweenPetPreviewBackButton.Play (false);

		// 0.31秒後に情報を非表示にし、リスト処理を再開する
		Invoke ("NonActive", 0.31f);
		// リスト状態に変更
		NowProgress = COLLECTION_ITEM_PROGRESS.CIP_LIST;
	}

	// プレビューを非表示にする
	void NonActive()
	{
		IsStop = false;
		objectPetPreview.SetActive (false);
	}

	//コレクションゲットアイテム数:maxアイテム数の表示
	public void SetItemCountLabel(){
		//合計所有アイテム数 / 合計アイテム数
		labelItemCount.text = itemCount.ToString() + "/" + maxItemCount.ToString();
	}
	
	// 開始位置の調整
	private void CheckStartListPos ()
	{
		// Without a position tween, nothing here runs and the list keeps its current position.
		if (tPotision != null) {
			// 開始位置調整
			tPotision.Reset ();
            // Each page is XOffset wide and the list moves left for later pages; for example,
            // NowIndex 2 with XOffset 640 gives x = -1280.
            MoveOffset = NowIndex * XOffset * -1f;
			frameTop.transform.localPosition = new Vector3 (MoveOffset, tPotision.from.y, tPotision.from.z);
			// Running WaitListMove with no delay refreshes the arrows, bar, icons, hidden frames
			// and title for the new position.
			StartCoroutine ("WaitListMove", 0f);
		}
	}
	
	// フェードの時に、スロットが見えているのはみっともないので非表示
	private void FadePerformDisable ()
	{
		for (int i = 0; i < listFrame.Count; i++) {
			if (NowIndex == i)
				continue;
			listFrame [i].gameObject.SetActive (false);
		}
		
		AllRecycleItemIcon ();
	}

	// フレーム処理
	private void FrameEnable (int index, bool flag)
	{
		// Out-of-range indexes, and frames already in the requested state, are ignored, so
		// repeated calls do not re-run Init or recycle icons twice.
		if (index >= listFrame.Count || index < 0) {
			return;
		}
		BriterenListItemFrame gli = listFrame [index];
		// 今と同じなら処理を飛ばす
		if (gli.gameObject.active == flag) {
			return;
		}
		gli.gameObject.SetActive (flag);
		if (flag == true) {
			gli.Init ();
		} else {
			gli.RecycleItemIcon ();
		}
	}

	private void FrameEnableAboutNowIndex (int num)
	{
		// Enables neighbours within num pages of the focus, clamped to the list; for example,
		// NowIndex 0 with num 2 and five frames enables frames 1 and 2.
		int maxIndex = NowIndex + num;
		if (maxIndex >= listFrame.Count) {
			maxIndex = listFrame.Count - 1;
		}
		int minIndex = NowIndex - num;
		if (minIndex < 0) {
			minIndex = 0;
		}
		for (int i = minIndex; i <= maxIndex; i++) {
			// Focusしてる場合は処理を飛ばす
			if (i == NowIndex)
				continue;

			FrameEnable (i, true);
		}
	}

	/// <summary>
	/// Toggles every frame except the focused one, and leaves the focused page as it is.
	/// </summary>
	private void FrameEnableAllNotSellectFrame (bool flag)
	{
		for (int i = 0; i < listFrame.Count; i++) {
			// Focusしてる場合は処理を飛ばす
			if (i == NowIndex)
				continue;

			FrameEnable (i, flag);
		}
	}
	
	// 全てアイテムアイコンのリサイクル
	public void AllRecycleItemIcon ()
	{
		// Recycles the icons in every frame, the focused one included.
		for (int i = 0; i < listFrame.Count; i++) {
			BriterenListItemFrame frame = listFrame [i];
			frame.RecycleItemIcon ();
		}
	}
	
	// ListItemFrame生成のストップ
	public void StopCreateFrame ()
	{
		// The coroutine is stopped by the same name string it was started with, which Unity needs
		// for string-started coroutines.
		StopCoroutine ("CreateFrame");
	}
}
