/*
 * Builds the same sorted achievement list as the stage list, from the level-up IDs. It shows the
 * top entry's reward icon and required level, but only after the tutorial is finished and only
 * while that entry is uncleared. Tapping sets the fixed ID 999999 and switches the stage phase, so
 * the list pop-up opens in its level-up mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using P31RestKit;

public class GoeLvUpAchievementListButton : MonoBehaviour
{
	public GoeStageSelectManager sManager;
	public UILabel GetLevel;
	public GameObject IconRoot;

	private GameObject Itemicon;
	private ArrayList sortedList = new ArrayList();

	/// <summary>
	/// Rebuild the list, return the previous icon to the pool, then show the new one, in that
	/// order.
	/// </summary>
	public void UpdateLvUpAchievementListButton()
	{
		CreateAchievementListData();
		RecycleItemIcon();
		UpdateItemInfo();
	}

	private void CreateAchievementListData()
	{
		GoeTableData tableData;
		tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");

		if (tableData == null)
		{
			return;
		}
		List<int> ClearAchievementList = GoeUserStatusManager.Instance.GetClearAchievementList();
		sortedList.Clear();
		for (int i = 0; i < GoeQuestAchievementManagerParamater.Instance.LvUpAchievementIDList.Count; i++)
		{
			int id = GoeQuestAchievementManagerParamater.Instance.LvUpAchievementIDList[i];
			if(tableData.GetIntFromId(id, "mflg") == 0){
				// 非表示クエストは作らない
				continue;
			}

			if (GoeGenericFunction.Instance.CheckAchievementCharaType(tableData, id, GoeUserStatusManager.Instance.UserType) == false)
			{
				continue;
			}
			AchievementListContents acData = new AchievementListContents(tableData, tableData.GetKeyIndex(id));
			if( acData.ID != 0 && ClearAchievementList.Contains(acData.ID) == true ){
				acData.SetClearFlag(true);
			} else {
				acData.SetClearFlag(false);
			}

			acData.NewFlg = tableData.GetIntFromId(id, "mNewDate");
			sortedList.Add(acData);
		}
		GoeAchievementWithStageSortClass stClass = new GoeAchievementWithStageSortClass();
		sortedList.Sort(stClass);
	}

	private void UpdateItemInfo()
	{
		// The button is hidden first, so each early return below leaves it hidden.
		gameObject.SetActive(false);
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0)
		{
			return;
		}
		if (sortedList == null || sortedList.Count <= 0)
		{
			return;
		}
		// Entry 0 is the top of the sort, and uncleared entries sort first, so if entry 0 is
		// cleared every entry is.
		AchievementListContents acData = (AchievementListContents)sortedList[0];
		if (acData.isCleared == true)
		{
			return;
		}
		int itemId = acData.firstItemID;
		gameObject.SetActive(true);
		// 画像
		Itemicon = GoeIconPoolManager.Instance.CreateItemIcon(itemId, false, false, -1, -1, -1, false, IconRoot.transform);
		Itemicon.transform.localScale = Vector3.one;
		Itemicon.transform.localPosition = Vector3.zero;

		GoeItemIcon itemIconClass = Itemicon.GetComponent<GoeItemIcon>();
		if(itemIconClass != null)
		{
			itemIconClass.bCollider.enabled = false;
			itemIconClass.DisableZIcon();
			itemIconClass.DisableMaxSprite();
			itemIconClass.EraseNew();
		}

		// 文字情報
		// 数値
		GetLevel.text = GoeDataTableManager.Instance.GetText(2002240).Replace("%d", acData.conditionNum1.ToString());
	}

	/// <summary>
	/// Opens the list only when not resuming, no menu is waiting for a tap, the stage phase is not
	/// one of the four transition phases, and no tutorial is running.
	/// </summary>
	private void TapLvUpAchievementButton()
	{
		//ボタン状態によるチェック	
		if (sManager.IsResume == false)
		{
			if (sManager.sMenuController.CheckWaitTap() == false)
			{
				if (sManager.StagePhase != NorvaLix.STAGE_PHASE.SCENE_MOVE){
					if (sManager.StagePhase != NorvaLix.STAGE_PHASE.ADD_SCENE){
						if (sManager.StagePhase != NorvaLix.STAGE_PHASE.OPEN_STAGE){
							if (sManager.StagePhase != NorvaLix.STAGE_PHASE.GOTO_BATTLE){
								if (sManager.sTutorialManager.IsTutorial == false)
								{
									//Lvアップクエスト一覧ボタン座標リセット
									sManager.AchievementWithStageButtonPos = Vector3.zero;
									//Lvアップクエスト一覧ボタン押した時固定値
									sManager.AchievementWithStageID = 999999;
									sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.ACHIEVEMENT_WITH_STAGE,
										NorvaLix.STAGE_PHASE.ACHIEVEMENT_WITH_STAGE);
								}
							}
						}
					}
				}
			}
		}
	}
	public void RecycleItemIcon(){
		if(Itemicon != null){
			GoeIconPoolManager.Instance.RecycleItemIcon(Itemicon);
			Itemicon = null;
		}
	}
	/// <summary>
	/// Returns the field itself, so callers see later rebuilds.
	/// </summary>
	public ArrayList GetsortedList(){
		return sortedList;
	}
}
