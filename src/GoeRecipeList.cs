/*
 * Shows a scrollable, category-tabbed list of recipe items, either as a masked popup or embedded
 * in another screen. InitRecipeList rebuilds ItemList from the item and union tables and then
 * starts the CreateListMenu coroutine. That coroutine filters by the current tab, and on each
 * frame it works out which row indices the scroll position needs, freeing rows that left the range
 * and fetching pooled rows for new ones. dicRecipeMenu, MenuList and MenuScrList describe the same
 * set of live rows and are changed together. Touch events drag the list directly or set a flick
 * target that Update eases toward. Closing tweens the popup away, recycles every row, then calls
 * the caller's function by SendMessage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeRecipeList : MonoBehaviour {
	
	/// <summary>
	/// Vertical spacing between rows. It is used for row positions, the visible-range calculation
	/// and the scroll limits. Example: index 3 sits at y = 85 - 3 * 150 = -365.
	/// </summary>
	private const int Interval = 150;
	
	public UISprite MaskImage = null;
	public UIPanel ListUIPanel = null;
	public UIScrollBar ScrollBar = null;
	public UISprite[] CampainIcon = null;
	
	public GoeMaskAnimation ma = null;
	public TweenPosition MainTween = null;
	public TweenPosition BackTween = null;
	
	public BriterenRecipeListTab[] Tabs = null;
	public GoeRangeSpecification Range = null;
	public GoeScrollBarController ScrollBarController = null;
	public GoeObjectRangeCheckController RangeCheckController;
	
	public GameObject ListRoot = null;
	public GameObject ListPrefab = null;
	public Transform ListPanel = null;
	public GameObject BackButton = null;
	public GameObject MaskObject = null;
	public GameObject HelpButton = null;
	
	// 表示分類
	public enum LISTCATEGORY
	{
		ALL = 0,	// 全表示
		WEAPON,		// 武器
		ACCSE,		// アクセサリー
		DRESS,		// 服飾品
		GOODS,		// 雑貨・グッズ
		OTHER,		// その他
	}

	// 全体のコライダー
	public BoxCollider[] HitCollider = null;
	
	
	// ソートの種類 デフォルトは全表示
	private LISTCATEGORY SortType = LISTCATEGORY.ALL;
	
	// 戻るボタン抑止
	private bool CloseScene = false;
	
	// レシピリストのアイテム情報(ソート用)
	private List<GoeRecipeItemClass> ItemList = new List<GoeRecipeItemClass>();
	
	/// <summary>
	/// Live row objects and their components. Rows are added in CreateIconFromIndex and removed in
	/// DeleteMenuFromIndex, always together with the dicRecipeMenu entry.
	/// </summary>
	private List<GameObject> MenuList = new List<GameObject>();
	private List<BriterenRecipeListMenu> MenuScrList = new List<BriterenRecipeListMenu>();

	// 表示中のアイコンリスト
	private Dictionary<int, BriterenRecipeListMenu> dicRecipeMenu = new Dictionary<int, BriterenRecipeListMenu>();

	// ★コールバック用変数--
	private bool isPopUp = false;
	/// <summary>
	/// Set by CreateListMenu when either patch flag is on. While set, Update toggles the recipe
	/// label every 1.1 seconds.
	/// </summary>
	private bool isAnime = false;
	private int CreateCount = 0;
	
	/// <summary>
	/// Callback target and method name. WaitCloeList sends the message once the close animation has
	/// had time to finish.
	/// </summary>
	private GameObject targetObj = null;
	private string FunctionName = null;
	
	/// <summary>
	/// One flag per campaign icon, cleared by CheckRecipeItem and read by SetTab. SetTab indexes
	/// CampainIcon with the same index, so CampainIcon needs at least six entries.
	/// </summary>
	private bool[] CampainIconDraw = new bool[6];
	
	private int Sortcnt = 0;
	private float Cnt = 0.0f;		// 表示切替アニメーション用カウンタ

	/// <summary>
	/// Local position of row 0. CreateListMenuMenuPos offsets rows downward from here.
	/// </summary>
	private Vector3 DefaultPos = new Vector3(-11.0f,85.0f,-100.0f);
	/// <summary>
	/// Flipped by each SetRecipePerLable call and pushed to every live row.
	/// </summary>
	private bool DrawRecipeEvent = true;
	
	/// <summary>
	/// Copied from the dynamic status manager once, in Awake.
	/// </summary>
	private bool ItemMixedGreatSuccessPatch = false;//クリティカルアップパッチフラグ
	private bool RecipeDropUpPatch = false; //ドロップアップパッチフラグ
	
	/// <summary>
	/// Flick target, the SmoothDamp velocity carried between frames, and whether Update is still
	/// easing toward the target.
	/// </summary>
	private Vector3 MovePos = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
	private bool vMove = false;
	
	//フリックフラグ
	private bool	IsFlick	= false;

	void Awake()
	{
		// Starts with the list offset that TapTab also restores, and with every collider off until
		// a popup opens.
		ListRoot.transform.localPosition = new Vector3(0.0f,-14.0f,0.0f);
		MaskImage.enabled = false;
		//全体無効化
		for( int i = 0; i < HitCollider.Length; i++ )
		{
			HitCollider[i].enabled = false;
		}

		if( GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch == true ){
			ItemMixedGreatSuccessPatch = true;
		}else{
			ItemMixedGreatSuccessPatch = false;
		}
		
		if( GoeDynamicStatusManager.Instance.RecipeDropUpPatch == true ){
			RecipeDropUpPatch = true;
		}else{
			RecipeDropUpPatch = false;
		}
	}
	
	void OnEnable()
	{
		// The input events are static, so each subscription here is paired with an unsubscription
		// in OnDisable to stop a disabled list from reacting.
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}
	
	public void ChangeScreenRotation()
	{
	}
	
	/// <summary>
	/// Restarts row creation with updateRange false. The scroll range and the last drawn window are
	/// left untouched, and because the early-outs in the loop need updateRange, the window is
	/// recomputed every frame.
	/// </summary>
	public void SetActiveScene()
	{
		StopCreateListMenu();
		StartCoroutine("CreateListMenu", false);
	}
	

	/// <summary>
	/// Shorthand that opens the list as a popup.
	/// </summary>
	public void InitRecipeList(GameObject target, string function)
	{
		InitRecipeList(target, function, true);
	}

	/// <summary>
	/// レシピリスト初期化
	/// </summary>
	public void InitRecipeList(GameObject target, string function, bool _isPopUp)
	{
		// Range checking is paused while the list is rebuilt and is resumed by WaitSetRange after
		// UpdateRangeSetting.
		Range.StopCheckRange = true;
		Range.reMove = false;
		vMove = false;
		IsFlick = false;
		MovePos = Vector3.zero;
		// 呼び出し元情報セット
		targetObj = target;
		FunctionName = function;
		// isPopUp is set before CheckRecipeItem, because a missing item table makes
		// CheckRecipeItem call TapBackButton, which only closes in popup mode.
		isPopUp = _isPopUp;
		CloseScene = false;
		// Must run before StartCoroutine, which executes CreateListMenu up to its first yield at
		// once and reads ItemList there. SetTab also depends on the campaign flags this call
		// resets.
		CheckRecipeItem();
		// リストの作成
		StartCoroutine("CreateListMenu", true);
		//タブを初期化
		SetTab();
		
		// Popup mode fades in the mask, plays the tweens forward and enables the colliders.
		// Embedded mode places the list at the origin and leaves the colliders off.
		if (isPopUp)
		{
			MaskObject.SetActive(true);
			
			// マスクON
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.5f);
			MainTween.Play(true);
			BackButton.SetActive(true);
			BackTween.Play(true);
			HelpButton.SetActive(true);
			// クリック時の判定をON
			for( int i = 0; i < HitCollider.Length; i++ )
			{
				HitCollider[i].enabled = true;
			}
		}
		else
		{
			MaskObject.SetActive(false);
			MainTween.transform.localPosition = Vector3.zero;
			BackButton.SetActive(false);
			// クリック時の判定をOFF
			for( int i = 0; i < HitCollider.Length; i++ )
			{
				HitCollider[i].enabled = false;
			}
		}
	}
	
	// 所持している全アイテムのソート
	private void CheckRecipeItem()
	{
		// リストを初期化
		ItemList.Clear();
		
		for( int i=0; i < CampainIconDraw.Length; i++ )
		{
			CampainIconDraw[i] = false;
		}
		// アイテムデータ
		GoeTableData itemTbl = GoeDataTableManager.Instance.GetTableData("itemdatas");
		// With no item table the error is logged and the list closes without building anything.
		if( itemTbl == null )
		{
			GoeLogManager.Instance.LogError("ItemDataError");
			TapBackButton();
		}
		else
		{
			GoeTableData unionTbl = GoeDataTableManager.Instance.GetTableData("mst_item_unions");
			GoeTableData mixedTbl = GoeDataTableManager.Instance.GetTableData("mixed_itemdatas");
			// An item is kept only if its category is a recipe category, it passes the calendar
			// check, it has a union entry, and its "rid" item exists in the item table. Category
			// and ItemCategory come from the rid item's category, not from the listed item's.
			for( int i = 0; i < itemTbl.GetDataCount(); i++ )
			{
				int category = itemTbl.GetIntFromIndex(i,"category");
				// レシピ対象のカテゴリーか判定
				if( GoeGenericFunction.Instance.RecipeCategoryCheck(category) == false )
				{
					continue;
				}
				int itemId = itemTbl.GetIntFromIndex(i,"item_id");
				
				// Limited Check
				bool canOpen = GoeGenericFunction.Instance.getCalendarCollectOpenItem(itemId);
				if( canOpen == false )
				{
					continue;
				}
				// ソートID
				int sortID = itemTbl.GetIntFromIndex(i,"sort");
				// アイテムIDから原始素材ID
				if( unionTbl.ContainsId( itemId ) == false )
				{
					continue;
				}
				int raw_itemId = unionTbl.GetIntFromId(itemId,"rid");
				
				if(itemTbl.ContainsId( raw_itemId ) == false )
				{
					continue;
				}
				int raw_category = itemTbl.GetIntFromId(raw_itemId,"category");

				GoeRecipeItemClass recipeInfo = new GoeRecipeItemClass();
				recipeInfo.itemId = itemId;
				recipeInfo.SortID = sortID;
				recipeInfo.Category = CheckListCategory(raw_category);
				recipeInfo.ItemCategory = raw_category;
				GoeCollectionObjectInfo itemUserData = new GoeCollectionObjectInfo();
				// Have is true only when the inventory dictionary holds this item ID.
				if( GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey( itemId ) )
				{
					recipeInfo.Have = true;
				}
				else
				{
					recipeInfo.Have = false;
				}
				ItemList.Add(recipeInfo);
				
				// どちらのキャンペーンかチェック
				if( GoeDynamicStatusManager.Instance.RecipeDropUpPatch == true || GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch == true ) {
					int drop_up_pro_up = 0;
					if( GoeDynamicStatusManager.Instance.RecipeDropUpPatch == true ){
						if (mixedTbl.ContainsId(itemId) == false || mixedTbl.ContainsKey("drop_up") == false) {
							continue;
						}
						if( drop_up_pro_up == 0 ){
							drop_up_pro_up = mixedTbl.GetIntFromId(itemId,"drop_up");
						}
					}
					if( GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch == true ){
						if (unionTbl.ContainsId(itemId) == false || unionTbl.ContainsKey("pro_up") == false) {
							continue;
						}
						if( drop_up_pro_up == 0 ){
							drop_up_pro_up = unionTbl.GetIntFromId(itemId,"pro_up");
						}
					}
					if( drop_up_pro_up <= 0 ) {
						continue;
					}
				}
			}
			// Sorts by SortID alone. List.Sort is not stable, so items with equal SortIDs may end
			// up in any order.
			ItemList.Sort(CompareByRecipeInfoSortID);
		}
	}
	
	// 範囲設定を更新
	private void UpdateRangeSetting(int num)
	{
		// The four limit points are the first and last row positions. Example: with num = 5 they
		// are y = 85 and y = 85 - 4 * 150 = -515. With num = 0 the last index is -1, giving y =
		// 235.
		Range.reMove = false;
		Range.StopCheckRange = true;
		Vector3[] limitPos = new Vector3[4];
		limitPos[0] = CreateListMenuMenuPos(0);
		limitPos[1] = CreateListMenuMenuPos(num - 1);
		limitPos[2] = CreateListMenuMenuPos(num - 1);
		limitPos[3] = CreateListMenuMenuPos(0);
		Range.ResetOriginPos();
		Range.SetLimitClear();
		Range.SetLimitPos(limitPos, 530.0f, Interval);
		ScrollBar.scrollValue = 0;
		// Resets the scroll bar to the top for num rows, using the limits just set.
		ScrollBarController.SetScrollBar(ListRoot.transform, ScrollBar, 2.9f, num, false, Range.GetLimitPos(false));
		StartCoroutine(WaitSetRange());
	}

	// リスト範囲の再設定
	IEnumerator WaitSetRange()	
	{
		// Range checking resumes only after this delay, once the reset positions have settled.
		yield return new WaitForSeconds(0.2f);
		Range.StopCheckRange = false;
	}


	// レシピリスト制作
	IEnumerator CreateListMenu(bool updateRange)	
	{
		// Row categories are the integer values returned by CheckListCategory, so they match
		// LISTCATEGORY directly. ALL lets every item through.
		int listcnt = 0;
		List<GoeRecipeItemClass> sortList = new List<GoeRecipeItemClass>();
		for(int i = 0; i < ItemList.Count; i++)
		{
			GoeRecipeItemClass data = ItemList[i];
			if((SortType == LISTCATEGORY.ALL) || (data.Category == (int)SortType))
			{
				sortList.Add(data);
				listcnt++;
			}
		}
		
		// Only a fresh build resets scroll limits; SetActiveScene passes false to keep them.
		if(updateRange == true) UpdateRangeSetting(listcnt);

		if(GoeDynamicStatusManager.Instance.RecipeDropUpPatch == true || GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch == true){
			isAnime = true;
		} else {
			isAnime = false;
		}
		// With 2 or fewer rows the scroll bar is hidden.
		CheckScrollBar(listcnt);

		// スクロール位置から再描画が必要かチェックする際の初期値
		if(updateRange == true) {
			// oldPos starts at int.MinValue so the first pass never matches and always draws.
			// oldStart and oldEnd at 0 mean no rows are drawn yet.
			oldPos = int.MinValue;
			oldStart = 0;
			oldEnd = 0;
		}
		while(true)
		{
			// スクロール位置取得
			int newPos = (int)ListRoot.transform.localPosition.y + 85;
			
			// スクロール位置が変わっていない(update範囲の変更ではない)なら何もしない
			if(oldPos == newPos && updateRange == true)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			// 描画するアイコンのインデックス範囲を計算
			int newStart = 0;
			int newEnd = 0;
			// The offset, the 150 interval and the filtered count decide the index window; only
			// the resulting start and end are used below.
			goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, 0, Interval, 1, 5, sortList.Count);

			// アイコンのインデックス範囲が変わっていない(update範囲の変更ではない)なら何もしない
			if(oldStart == newStart && oldEnd == newEnd && updateRange == true)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			//表示が不要になったアイコンを削除
			DeleteDisableMenu(newStart, newEnd, oldStart, oldEnd);

			// 新規に表示が必要になったアイコンを作成
 			CreateEnableMenu(sortList, newStart, newEnd, oldStart, oldEnd);
				
			// 描画状態を保存
			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;
			
			// 毎フレームループを回さないようにここでyield
			yield return new WaitForEndOfFrame();
		}
	}
	
	// 新規アイコン作成
	private void CreateEnableMenu(List<GoeRecipeItemClass> arr, int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int startIndex = int.MinValue;
		int endIndex = int.MinValue;
		goeCalcIconRowArea.GetCreateIconIndex(ref startIndex, ref endIndex, newStart, newEnd, oldStart, oldEnd);
		for(int i = startIndex; i < endIndex; i++)
		{
			if(CreateIconFromIndex(i, arr) == false) continue;
		}
	}
	// 指定したindexのアイコンを作成
	private bool CreateIconFromIndex(int index, List<GoeRecipeItemClass> arr)
	{
		// An index that already has a row is skipped. When the pool returns null, nothing is
		// recorded for that index and a later pass can try again.
		if(dicRecipeMenu.ContainsKey(index)) return false;
		// The index must lie inside the filtered list, or the indexer throws.
		GoeRecipeItemClass sortData = arr[index];
		GameObject obj = GoeRecipeInfoPoolManager.Instance.CreateRecipeInfo();
		if(obj != null)
		{
			obj.transform.parent = ListRoot.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = CreateListMenuMenuPos(index);
			
			BriterenRecipeListMenu scr = obj.GetComponent<BriterenRecipeListMenu>();
			scr.SetMenu(sortData);
			// Routes the row's button message to this list object.
			scr.ButtonMessage.target = this.gameObject;

			MenuScrList.Add(scr);
			MenuList.Add(obj);

			// Keyed by filtered-list index, which is how DeleteMenuFromIndex finds the row later.
			dicRecipeMenu[index] = scr;
		}
		return true;
	}
	
	// 表示不要アイコンを削除
	private void DeleteDisableMenu(int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int startIndex = int.MinValue;
		int endIndex = int.MinValue;
		goeCalcIconRowArea.GetDeleteIconIndex(ref startIndex, ref endIndex, newStart, newEnd, oldStart, oldEnd);
		// Both ends negative means there is nothing to delete.
		if(startIndex < 0 && endIndex < 0) return;
		for(int i = startIndex; i < endIndex; i++)
		{
			DeleteMenuFromIndex(i);
		}
	}
	// 指定したindexのアイコンを削除
	private void DeleteMenuFromIndex(int index)
	{
		// Removes the row from all three collections before handing it back to the pool.
		if(!dicRecipeMenu.ContainsKey(index)) return;
		BriterenRecipeListMenu scr = dicRecipeMenu[index];
		MenuScrList.Remove(scr);
		GameObject obj = scr.gameObject;
		MenuList.Remove(obj);
		dicRecipeMenu.Remove(index);
		GoeRecipeInfoPoolManager.Instance.RecycleRecipeInfo(obj);
	}

	public void TapScreen()
	{
		// Marks a drag as started and cancels any flick easing. The move, up, cancel and flick
		// handlers do nothing until this has run.
		DownInput = true;
		vMove	 = false;
		Range.reMove = false;
	}
	
	/// <summary>
	/// スクロールバーチェック
	/// </summary>
	/// <param name="listcnt">リストカウント</param>
	private void CheckScrollBar(int listcnt)
	{
		if( listcnt <= 2 ) {
			ScrollBar.alpha = 0;
		} else {
			ScrollBar.alpha = 1;
		}
	}

	/// <summary>
	///　カテゴリーから表示分類を取得
	/// </summary>
	/// <param name="category">アイテムカテゴリー</param>
	private int CheckListCategory(int category)
	{
		// Order matters: the weapon check wins first, category 97 maps to ACCSE, 98 to DRESS, then
		// the goods check; anything else is OTHER.
		if(GoeGenericFunction.Instance.WeaponCategoryCheck(category))
		{
			return (int)LISTCATEGORY.WEAPON;
		}
		else if(category == 97)
		{
			return (int)LISTCATEGORY.ACCSE;
		}
		else if(category == 98)
		{
			return (int)LISTCATEGORY.DRESS;
		}
		else if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category) == true)
		{
			return (int)LISTCATEGORY.GOODS;
		}
		
		// どの分類でもない場合
		return (int)LISTCATEGORY.OTHER;
	}
	
	// リストの生成位置
	private Vector3 CreateListMenuMenuPos(int index)
	{
		Vector3 pos = DefaultPos;

		// 間隔分ずらして返答
		pos.y -= index * Interval;
		// Example: index 2 gives (-11, 85 - 300, -100) = (-11, -215, -100).
		return pos;
	}
	
	public void StopCreateListMenu()
	{
		// Stopping by name affects only coroutines started by name, so the WaitSetRange and
		// WaitCloeList coroutines keep running.
		StopCoroutine("CreateListMenu");
	}
	
	// タブを設定する
	private void SetTab()
	{
		// タブ
		for(int i = 0;i < Tabs.Length;i++)
		{
			// Tab indices match LISTCATEGORY values, so tab 0 is ALL and tab 1 is WEAPON.
			if(i == (int)SortType) Tabs[i].SetEnable();
			else Tabs[i].SetDisable();
		}
		for( int i = 0;i < CampainIconDraw.Length;i++ )
		{
			if( CampainIconDraw[i] ) {
				CampainIcon[i].enabled = true;
			} else {
				CampainIcon[i].enabled = false;
			}
		}
	}
	
	// タブをタッチ
	public void TapTab(int id)
	{
		// Switching tabs stops the old build, resets the scroll position and clip area, returns
		// every live row to the pool, then rebuilds with updateRange true for the new category.
		StopCreateListMenu();
		// ソートを行う
		SortType = (LISTCATEGORY)id;
		vMove = false;
		Range.reMove = false;
		Range.StopCheckRange = true;
		ListRoot.transform.localPosition = new Vector3(0.0f,-14.0f,0.0f);
		ListUIPanel.clipRange = new Vector4(0.0f,-62.0f,550.0f,420.0f);
		SetTab();
		
		//既存のアイコンを削除
		for(int i = 0; i < MenuList.Count; i++)
		{
			GoeRecipeInfoPoolManager.Instance.RecycleRecipeInfo(MenuList[i]);
		}
		MenuScrList.Clear();
		MenuList.Clear();
		dicRecipeMenu.Clear();

		// リストの作成
		StartCoroutine("CreateListMenu", true);
	}

	// 閉じるボタンをタッチ
	public void TapBackButton()
	{
		//ポップアップ時以外は閉じない
		if(isPopUp == false) return;
		// CloseScene stays set until InitRecipeList clears it, so repeated taps or back presses
		// during the tween do nothing.
		if(CloseScene == true)	return;
		
		// コルーチン止める
		StopCoroutine("CreateListMenu");
		
		// Set until the list is opened again, so a second close is ignored while the tween runs.
		CloseScene = true;
		// マスクOFF
		GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		MainTween.Play(false);
		BackTween.Play(false);
		HelpButton.SetActive(false);
		
		// 終わった後に呼び出し元に制御を渡す
		StartCoroutine(WaitCloeList());
	}

	// 画面後、呼び出し元に制御を返す
	IEnumerator WaitCloeList()	
	{
		// Waits 0.21 seconds, just past the 0.2 seconds given to CloseMask, before recycling.
		yield return new WaitForSeconds(0.21f);
		{
			// 池に戻す
			for(int i = 0; i < MenuScrList.Count; i++)
			{
				BriterenRecipeListMenu Scr = MenuScrList[i];
				// Each row's icons are recycled first, then the row objects, and finally all three
				// collections are emptied.
				Scr.RecycleItemIcon();
			}
			for(int i = 0; i < MenuList.Count; i++)
			{
				GoeRecipeInfoPoolManager.Instance.RecycleRecipeInfo(MenuList[i]);
			}
			MenuScrList.Clear();
			MenuList.Clear();
			dicRecipeMenu.Clear();

			if (targetObj != null && !string.IsNullOrEmpty(FunctionName))
			{
				// The callback is sent only when both a target and a function name were given.
				targetObj.SendMessage(FunctionName);
			}
		}
	}
	
	// 再描画用
	public void RecycleItemIcon()
	{
		// Recycles every live row's icons and then the rows, in the same order as the close path.
		for(int i = 0; i < MenuScrList.Count; i++)
		{
			BriterenRecipeListMenu Scr = MenuScrList[i];
			Scr.RecycleItemIcon();
		}
		for(int i = 0; i < MenuList.Count; i++)
		{
			GoeRecipeInfoPoolManager.Instance.RecycleRecipeInfo(MenuList[i]);
		}
	}
	
	public void SetRecipePerLable()
	{
		if(DrawRecipeEvent == true)	{ DrawRecipeEvent = false; }
		else						{ DrawRecipeEvent = true; }
		// 表示中のメニューに反映
		for(int i = 0; i < MenuScrList.Count; i++)
		{
			// Only rows that exist now receive the flag; rows created later are not told here.
			MenuScrList[i].SetRecipePerLable(DrawRecipeEvent);
		}
	}
	
	/// <summary>
	/// True between TapScreen and the next up, cancel or flick event.
	/// </summary>
	private bool DownInput = false;
	
	//-----------------------------------------
	//スクロールバーの動作
	//-----------------------------------------
	private int oldPos = int.MinValue;
	/// <summary>
	/// Last drawn index window, compared with each newly computed window to find which rows to
	/// delete and create.
	/// </summary>
	private int oldStart = 0;
	private int oldEnd = 0;

	/// <summary>
	/// Computes the draw, create and delete index ranges used by CreateListMenu and its helpers.
	/// </summary>
	public GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();

	void Update()
	{
		if(vMove)
		{
			if ((ListRoot != null)&&(!Range.reMove))
			{
				// Eases toward MovePos with a 0.1-second smooth time and stops within 0.001 units.
				// If Range starts moving the list, the easing is dropped.
				ListRoot.transform.localPosition = Vector3.SmoothDamp(ListRoot.transform.localPosition, MovePos, ref velocity, 0.1f);
				
				if(Vector3.Distance(ListRoot.transform.localPosition, MovePos) <= 0.001f)
				{
					vMove = false;
				}
			}
			else
			{
				vMove = false;
			}
		}
	
		// While a patch is active, the recipe label flips every 1.1 seconds of accumulated frame
		// time.
		if(isAnime == true){
			Cnt += Time.deltaTime;
			if( Cnt >= 1.1f ) {
				Cnt = 0.0f;
				SetRecipePerLable();
			}
		}
	}

	//--------------------------------------------------------------
	//入力処理
	//--------------------------------------------------------------
	
	/// <summary>
	/// 戻るボタンの入力イベント
	/// </summary>
	private void inputBackButtonEvent()
	{
		//ポップアップ時以外は閉じない
		if(isPopUp == false) return;
		// These guards repeat those in TapBackButton so the button sound plays only when a close
		// will actually happen.
		if(CloseScene == true)	return;
		
		// ボタンSE再生
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
		TapBackButton();
	}

	/// <summary>
	/// マウスムーブの入力イベント
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		// Adds only the vertical delta, so dragging never moves the list sideways.
		if(DownInput == false) return;
		
		Vector3 newPos = ListRoot.transform.localPosition;
		newPos.y += pos.y;
		ListRoot.transform.localPosition = newPos;
	}
	
	/// <summary>
	/// マウスアップの入力イベント
	/// </summary>
	private void inputTouchUpEvent(Vector2 pos)
	{
		if(DownInput == false) return;
		DownInput = false;
	}
	
	/// <summary>
	/// マウスキャンセルの入力イベント
	/// </summary>
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if(DownInput == false) return;
		DownInput = false;
	}
	
	/// <summary>
	/// マウスフリックの入力イベント
	/// </summary>
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if(DownInput == false) return;
		if(ListRoot != null)
		{
			DownInput = false;
			vMove = true;
			MovePos = ListRoot.transform.localPosition;
			// The flick target is the current position plus the flick's y delta times the status
			// manager's ratio. Example: a delta of 40 with a ratio of 2 sets the target 80 units
			// higher.
			MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
		}
	}
	
	/// <summary>
	/// ソートIDの昇順で並べる
	/// </summary>
	private static int CompareByRecipeInfoSortID( GoeRecipeItemClass x , GoeRecipeItemClass y ) 
	{
			// Null sorts first; items with equal SortIDs compare as 0 and are not ordered further.
			if (x == null && y == null)
			{
				return 0;
			}
			else if (x == null)
			{
				return -1;
			}
			else if (y == null)
			{
				return 1;
			}
			
			if (x.SortID < y.SortID )
			{
				return -1;
			}
			else if (x.SortID > y.SortID )
			{
				return 1;
			}
			return 0;
	}	
		
}
