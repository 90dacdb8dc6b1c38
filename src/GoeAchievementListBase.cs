/*
 * Builds, groups and sorts the achievement list for the achievements scene, and switches between a
 * top menu of categories and a scrolling list for one category. Awake reads the achievements table
 * once into achievementList, a Hashtable mapping each display type to an ArrayList of
 * AchievementListContents. It also builds NewList, which holds the IDs that still carry an unseen
 * new mark. Tapping a category passes that category's sorted list to the list window and plays
 * MainTween forward. The back button either plays the tween back or fades out and removes the
 * scene. SceneMove and isMoveScene block input while a fade or slide is running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoeAchievementListBase : BriterenSceneBase
{
	private const int TEXT_ID_ACHIEVEMENT = 2002125;
	private const int TEXT_ID_ACHIEVEMENT_LIST = 2018025;
	private const string TABLE_NAME_ACHIEVEMENT = "mst_achievements";

	public enum SCENE_TYPE {
		TOP,
		LIST,
		DETAIL
	}

	/// <summary>
	/// TapSortButton cycles ID, TICKET, ITEM, UPGRADE, TITLE and back to ID, so MAX is never
	/// selected by it.
	/// </summary>
	public enum SORT_TYPE {
		ID,
		TICKET,
		ITEM,
		UPGRADE,
		TITLE,
		MAX
	}

	public TweenPosition MainTween = null;

	public UISprite SortButton;
	public UILabel SortLabel;

	public GoeBackButton backButtonScr;

	[SerializeField]
	 private GoeAchievementListWindow achievementWindow =null;
	[SerializeField]
	 private GoeAchievementTopMenu TopMenu =null;

	public SCENE_TYPE SceneType = SCENE_TYPE.TOP;
	public SORT_TYPE SortType = SORT_TYPE.ID;

	/// <summary>
	/// Set true when a list slide starts and cleared in FinMainRootTween; while it is true,
	/// category taps and back presses are ignored.
	/// </summary>
	public bool isMoveScene = false;

	private Hashtable achievementList = new Hashtable();
	public Hashtable NewList = new Hashtable();
	/// <summary>
	/// Display type of the category currently shown; TapSortButton re-sorts only this category's
	/// list.
	/// </summary>
	private int SelectType;
	private List<int> clearedIDList = new List<int>();

	void Awake() {
		CreateAchievementList();
	}

	/// <summary>
	/// SceneMove stays true until StartDrawScene finishes, so back presses are ignored during the
	/// fade-in. The handler subscribed here must be removed in SceneRelease, or a released scene
	/// would keep receiving back presses.
	/// </summary>
	public override void SceneInit() {

		SceneMove = true;

		backButtonScr.SetTitleLabel(TEXT_ID_ACHIEVEMENT);

		TopMenu.Init();

		achievementWindow.Init();
		achievementWindow.detailWindow.Disable();

		StartCoroutine(StartDrawScene());

		BriterenInputManager.inputBackButtonEvent += this.TapBackTopButton;
	}

	public override void SceneRelease() {
		GoeSceneManager.Instance.FinSceneRelease();
		BriterenInputManager.inputBackButtonEvent -= this.TapBackTopButton;
	}

	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect) {

		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Draws the scene, waits briefly, then fades in, and clears SceneMove only after the full fade
	/// time has passed.
	/// </summary>
	public IEnumerator StartDrawScene()
	{
		DrawAddScene();
		
		yield return new WaitForSeconds(0.01f);

		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		
		yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
		
		SceneMove = false;
	}

	/// <summary>
	/// Rebuilds both tables from scratch, so calling it again discards earlier state. A row is
	/// skipped when mflg is 0, when type is 12, or when its character condition does not match the
	/// user's type. Every remaining row goes into its display type's list, whether or not it is
	/// new.
	/// </summary>
	private void CreateAchievementList() {
	clearedIDList = GoeUserStatusManager.Instance.GetClearAchievementList();
	achievementList.Clear ();
	NewList.Clear ();

		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData(TABLE_NAME_ACHIEVEMENT);
		if (tdata == null) {
			return;
		}

		// テーブルの全要素をループ
		for (int i = 0; i < tdata.GetDataCount(); i++) {
			// 公開フラグがOFFの場合は除外
			if (tdata.GetIntFromIndex(i, "mflg") == 0) continue;

			// 課金ユーザー専用実績は表示しない
			if (tdata.GetIntFromIndex(i, "type") == 12) continue;

			// プレイヤーのキャラタイプと、実績の条件が一致しているかチェック
			if (!GoeGenericFunction.Instance.CheckAchievementCharaTypeFromIndex(tdata, i, GoeUserStatusManager.Instance.UserType)) {
				continue;
			}

			AchievementListContents _tmp = new AchievementListContents(tdata, i);

			// An ID of 0 is never marked cleared, even if the cleared list contains 0.
			if (_tmp.ID != 0 && clearedIDList.Contains(_tmp.ID)) {
				_tmp.SetClearFlag(true);
			} else {
				_tmp.SetClearFlag(false);
			}

			_tmp.NewFlg = tdata.GetIntFromIndex(i, "mNewDate");

			ArrayList arr = null;
			// 既に直下のリストが登録されている場合
			if (achievementList.ContainsKey((int)_tmp.achievementDisplayType)) {
				arr = (ArrayList)achievementList[(int)_tmp.achievementDisplayType];
			} else {
				arr = new ArrayList();
			}

			// リストに要素を追加
			arr.Add(_tmp);
			// ハッシュテーブルに実績ひとつひとつを直下にリストにしたものを入れる
			achievementList[(int)_tmp.achievementDisplayType] = arr;

			// The continue statements here only skip the new-mark bookkeeping, because the row was
			// already added to achievementList above.
			if(_tmp.NewFlg > 0)
				{
				if(GoeUserStatusManager.Instance.GetClearAchievementList(_tmp.ID))continue;
				if(GoeUserStatusManager.Instance.GetCheckNewAchievementList(_tmp.ID))continue;
					ArrayList arr_n = null;
					if(NewList.ContainsKey((int)_tmp.achievementDisplayType)) {
						arr_n = (ArrayList)NewList[(int)_tmp.achievementDisplayType];
					}else {
						arr_n = new ArrayList();
					}
						arr_n.Add(_tmp.ID);
						NewList[(int)_tmp.achievementDisplayType] = arr_n;
				}
		}

		// Lists are sorted once here with the current SortType and re-sorted before each display.
		UpdateSortButton();
		foreach (ArrayList arr in achievementList.Values) {
			SortAchivementList(arr);
		}
	}

	private void UpdateSortButton()
	{
		if (SortType == SORT_TYPE.ID)
		{
			SortButton.spriteName = "bt_sort02";
			SortLabel.text = GoeDataTableManager.Instance.GetText(2018026);
		}
		else if (SortType == SORT_TYPE.TICKET)
		{
			SortButton.spriteName = "bt_sort03";
			SortLabel.text = GoeDataTableManager.Instance.GetText(2018027);
		}
        else if (SortType == SORT_TYPE.ITEM)
        {
            SortButton.spriteName = "bt_sort01";
            SortLabel.text = GoeDataTableManager.Instance.GetText(2018028);
        }
        else if (SortType == SORT_TYPE.UPGRADE)
        {
            SortButton.spriteName = "bt_sort01";
            SortLabel.text = GoeDataTableManager.Instance.GetText(2018029);
        }
        else if (SortType == SORT_TYPE.TITLE)
        {
            SortButton.spriteName = "bt_sort01";
            SortLabel.text = GoeDataTableManager.Instance.GetText(2018030);
        }
    }

    private void SortAchivementList(ArrayList arr) {
		if (SortType == SORT_TYPE.ID)
		{
			GoeAchievementSortClass comp = new GoeAchievementSortClass();
			arr.Sort(comp);
		}
		else if (SortType == SORT_TYPE.TICKET)
		{
			GoeAchievementRewardTicketSortClass comp = new GoeAchievementRewardTicketSortClass();
			arr.Sort(comp);
		}
        else if (SortType == SORT_TYPE.ITEM)
        {
            GoeAchievementRewardItemSortClass comp = new GoeAchievementRewardItemSortClass();
            arr.Sort(comp);
        }
        else if (SortType == SORT_TYPE.UPGRADE)
        {
            GoeAchievementRewardUpgradeSortClass comp = new GoeAchievementRewardUpgradeSortClass();
            arr.Sort(comp);
        }
        else if (SortType == SORT_TYPE.TITLE)
        {
            GoeAchievementRewardTitleSortClass comp = new GoeAchievementRewardTitleSortClass();
            arr.Sort(comp);
        }
    }

    /// <summary>
    /// Clears the lock set by the tap handlers. List objects are erased only here, not in
    /// TapBackTopButton, so the rows remain while MainTween plays back.
    /// </summary>
    private void FinMainRootTween() {
		isMoveScene = false;

		if (SceneType == SCENE_TYPE.TOP) {
			achievementWindow.AllEraseListObject ();
		}
	}

	private void TapSortButton() {
		if (SortType == SORT_TYPE.ID) {
			SortType = SORT_TYPE.TICKET;
		} else if (SortType == SORT_TYPE.TICKET) {
			SortType = SORT_TYPE.ITEM;
		} else if (SortType == SORT_TYPE.ITEM) {
			SortType = SORT_TYPE.UPGRADE;
		} else if (SortType == SORT_TYPE.UPGRADE) {
			SortType = SORT_TYPE.TITLE;
		} else if (SortType == SORT_TYPE.TITLE) {
			SortType = SORT_TYPE.ID;
		}
		UpdateSortButton ();
		// Hashtable's indexer returns null for a missing key, so a category with no achievements
		// still changes the button but has nothing to redraw.
		ArrayList arr = (ArrayList)achievementList [SelectType];
		if ( arr == null) {
			return;
		}
		SortAchivementList (arr);
		achievementWindow.AllEraseListObject ();
		achievementWindow.SetUseSortedList (arr);
		achievementWindow.CreateList ();
	}

	public void TapTopMenuListContentsButton(int type) {
		if (isMoveScene) { return; }
		if (backButtonScr.Tween.enabled) {
			return;
		}
		SelectType = type;
		ArrayList arr = (ArrayList)achievementList[SelectType];
		// An empty category shows an OK dialog instead of opening the list, and CloseDialog simply
		// removes that dialog.
		if (arr == null) 
		{
            CallBack.CallBack d = new CallBack.CallBack(this.CloseDialog);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, d, 20000131, null);
            return; 
		}

		SceneType = SCENE_TYPE.LIST;

		isMoveScene = true;

		// Re-sorted here because the sort order may have changed since the list was built.
		SortAchivementList(arr);

		achievementWindow.UpdateInfo(type);
		achievementWindow.SetUseSortedList(arr);
		achievementWindow.CreateList();

		MainTween.Play(true);

		backButtonScr.StartChangeEffect(TEXT_ID_ACHIEVEMENT_LIST);
	}

	/// <summary>
	/// Ignored during a slide, during the initial fade-in, while the detail window is open, or
	/// while any popup is shown. From TOP it fades out and removes the scene. From LIST it plays
	/// MainTween in reverse and restores the achievement title.
	/// </summary>
	public void TapBackTopButton() {
		if (isMoveScene) { return; }
		if (SceneMove) { return; }
		if (achievementWindow.detailWindow.isEnable)return;
		if(GoePopUpManager.Instance.CheckDrawPopUp())return;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);

		if (SceneType == SCENE_TYPE.TOP) {
			SceneMove = true;
			StartCoroutine (ChangeScene ());
		}
		else if (SceneType == SCENE_TYPE.LIST) {
			isMoveScene = true;
			SceneType = SCENE_TYPE.TOP;
			MainTween.Play (false);
			backButtonScr.StartChangeEffect (TEXT_ID_ACHIEVEMENT);
		}
	}

	/// <summary>
	/// Rows are erased and the scene removed only after the blackout coroutine has finished.
	/// </summary>
	private IEnumerator ChangeScene()
	{
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		achievementWindow.AllEraseListObject();
		GoeSceneManager.Instance.RemoveScene();
	}

	private void CloseDialog(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	public GoeAchievementTopMenu GetTopMenu(){
		return TopMenu;
	}

}

/// <summary>
/// One achievement row read from the achievements table: ID, clear state, first reward, reward
/// count and highest reward rank, display grouping, and condition numbers.
/// </summary>
public class AchievementListContents {
	public int 				ID;
	public int				myRecordIndex = 0;
	public int				myRecordSort = 0;
	public int				myRecordItemId1 = 0;

	public bool				isCleared;

	public int 				firstItemID;
	public int 				rewardNum;

	public string 			rewardIconName = string.Empty;
	public string 			rewardItemName = string.Empty;
	
	public NorvaLix.AchievementType		achievementType;
	public NorvaLix.AchievementDisplayType	achievementDisplayType;

	public int 				conditionType;
	public int 				conditionNum1;
	public int 				conditionNum2;
	public string 			conditionText = string.Empty;

	public int				rewardVariety = 0; // クエストクリア時に、いくつのアイテムが貰えるか(id1～3がすべて登録されているか)
	public int				maxRarity = 0; // 報酬の最高レアリティ

	public string			questID; //連携クエストのID

	public int NewFlg;

	public AchievementListContents(GoeTableData tdata, int tindex)
	{
		// With a null table the object keeps its field defaults, including ID 0.
		if (tdata == null) { return; }
		myRecordIndex = tindex;
		myRecordSort = tdata.GetIntFromIndex(tindex, "sort");
		myRecordItemId1 = tdata.GetIntFromIndex(tindex, "item_id_1");

		ID = tdata.GetIntFromIndex (tindex, "id");


		int tmpRewardTextId = tdata.GetIntFromIndex(tindex, "item_list_id");
		rewardItemName = GoeDataTableManager.Instance.GetText(tmpRewardTextId);

		firstItemID = tdata.GetIntFromIndex(tindex, "item_id_1");
		// Falls back to the first reward item's name when item_list_id is not positive or resolves
		// to no text.
		if(tmpRewardTextId <= 0 || string.IsNullOrEmpty(rewardItemName)){
			rewardItemName = GoeDataTableManager.Instance.GetItemNameFromID(firstItemID);
		}

		questID = tdata.GetStringFromIndex (tindex, "mIconImageID");

		// 報酬の系統数をカウント
		rewardVariety = 0;
		int _itemid = 0;
		int _itemidNum = 1;
		string _itemid_key = string.Empty;
		// Counts consecutive reward columns item_id_1, item_id_2 and so on that exist and are
		// nonzero, stopping at the first missing or zero one, and keeps the highest item rank
		// among them. Example: ids 5, 7, 0 give rewardVariety 2; a zero in item_id_2 stops the
		// count even if item_id_3 is set.
		do {
			_itemid = 0;
			_itemid_key = "item_id_" + _itemidNum.ToString();
			if ( tdata.ContainsKey( _itemid_key ) ) {
				_itemid = tdata.GetIntFromIndex(tindex, _itemid_key);
				if ( _itemid != 0 ) {
					int _rare = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _itemid, "rank");

					// 最高レアリティ更新
					if (maxRarity < _rare) maxRarity = _rare;

					rewardVariety += 1;
					_itemidNum += 1;
				} else {
					break;
				}
			} else {
				break;
			}
		} while(_itemid != 0);
		rewardNum = tdata.GetIntFromIndex(tindex, "item_num_1");
		

		achievementType = (NorvaLix.AchievementType)tdata.GetIntFromIndex(tindex, "type");
		achievementDisplayType = (NorvaLix.AchievementDisplayType)tdata.GetIntFromIndex(tindex, "mDisplayType");
		
		conditionType = tdata.GetIntFromIndex(tindex, "condition1");
		conditionNum1 = tdata.GetIntFromIndex(tindex, "condition1_num_1");
		conditionNum2 = tdata.GetIntFromIndex(tindex, "condition1_num_2");
	}

	public void SetClearFlag(bool clear) {
		this.isCleared = clear;
	 }
}
