/*
 * Lists past limited-time rankings from the master table in a scroll view, keeping rows only for
 * the indices near the viewport, with the row objects taken from a pool. InitRankingHistoryList
 * reads the IDs; UpdateRankingHistoryScene fades in and starts a per-frame coroutine that watches
 * the scroll position, asks GoeCalcIconRowArea which indices are in view, recycles rows that leave
 * and creates rows that enter. dicRanking, keyed by list index, stops the same row from being
 * built twice. Tapping a row swaps the global LimitRankingDataID, and going back restores the
 * previous ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeRankingHistoryList : MonoBehaviour
{
	public GoeRankingScene2	RankingScene2;
	private List<int>		RankingHistoryList = new List<int>();
	
	public UIScrollBar		ScrollBar;
	
	public UIDragObject 	DragContents;

	public GoeRangeSpecification	Range;
	public GoeScrollBarController	ScrollBarController;

	private Vector3		ListDefaultPos = new Vector3(0, -40, 0);
	
	/// <summary>
	/// Row n sits at MenuStartPos.y − n × yInterval. For example, row 2 is at y = 190 − 248 = −58.
	/// </summary>
	private Vector3		MenuStartPos	= new Vector3(-6, 190, -100);
	private int yInterval				= 124;

	public GameObject ObjectRoot;
	public GameObject ListRoot;
	
	private List<GameObject> RankingObjectList = new List<GameObject>();
	private List<GoeRankingHistoryObject>	RankingScriptList = new List<GoeRankingHistoryObject>();
	private Dictionary<int, GoeRankingHistoryObject>	dicRanking = new Dictionary<int, GoeRankingHistoryObject>();
	
	public GoeCalcIconRowArea	goeCalcIconRowArea = new GoeCalcIconRowArea();

	private	int OldLimitRankingID = 0;
	private	bool IsHistoryTapped = false;
	
	public void InitRankingHistoryList()
	{
		ObjectRoot.SetActive(false);
		CreateRankingHistoryData();
	}
	
	/// <summary>
	/// Rows with dflg or mflg set to 1 are skipped. The list is reversed so the last table row is
	/// shown first.
	/// </summary>
	private void CreateRankingHistoryData()
	{
		RankingHistoryList.Clear();
		
		GoeTableData timeLimitTable = GoeDataTableManager.Instance.GetTableData("mst_limit_ranking_datas");
		if(timeLimitTable == null)
		{
			return;
		}
		
		for(int i = 0; i < timeLimitTable.GetDataCount(); i++)
		{
			int deleteFlg =  timeLimitTable.GetIntFromIndex(i, "dflg");
			if(deleteFlg == 1)
			{
				continue;
			}
			
			int debugFlg =  timeLimitTable.GetIntFromIndex(i, "mflg");
			if(debugFlg == 1)
			{
				continue;
			}
			
			int limitRankingDataID = timeLimitTable.GetIntFromIndex(i, "id");
			RankingHistoryList.Add(limitRankingDataID);
		}
		
		if(RankingHistoryList.Count > 0)
		{
			RankingHistoryList.Reverse();
		}
	}
	
	public void UpdateRankingHistoryScene()
	{
		RankingScene2.BackButton.SetTitleLabel(2003017);

		StartCoroutine( FadeInRankingHistoryScene() );
	}
	
	/// <summary>
	/// The list coroutine is started by name so RecycleItem can stop it. Taps are allowed again
	/// only after the fade time has passed.
	/// </summary>
	private IEnumerator FadeInRankingHistoryScene()
	{
		ObjectRoot.SetActive(true);
		StartCoroutine("CreateRankingHistory");

		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);

		RankingScene2.WaitAllTap = false;
	}
	
	public void BackRankingTopScene()
	{
		StartCoroutine( FadeOutRankingHistoryScene() );
	}
	
	/// <summary>
	/// Blocks taps and waits for the blackout before tearing the list down, so the player never
	/// sees the rows disappear.
	/// </summary>
	private IEnumerator FadeOutRankingHistoryScene()
	{
		RankingScene2.WaitAllTap = true;
                
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		
		if(IsHistoryTapped)
		{
			GoeDynamicStatusManager.Instance.LimitRankingDataID = OldLimitRankingID;
			IsHistoryTapped = false;
		}
		RecycleItem();
		ObjectRoot.SetActive(false);
		
		RankingScene2.BackRankingTopScene();
	}
	
	/// <summary>
	/// The range limits run from row 0 to the last row. The scroll bar's 4 matches the drag
	/// threshold below, so dragging is enabled only when there are more rows than that.
	/// </summary>
	IEnumerator CreateRankingHistory()
	{
		if(RankingHistoryList == null)
		{
			yield break;
		}
		
		ListRoot.transform.localPosition = ListDefaultPos;
		
		// 表示範囲の指定
		int max = RankingHistoryList.Count - 1;
		Vector3[]	limit = new Vector3[4];
		limit[0] = CreateMenuPosition(0);
		limit[1] = CreateMenuPosition(max);
		limit[2] = CreateMenuPosition(max);
		limit[3] = CreateMenuPosition(0);
		Range.SetLimitClear();
		Range.SetLimitPos(limit, 550, yInterval, false);
		Range.StopCheckRange = false;
		
		// スクロールバーの生成
		int cnt = RankingHistoryList.Count;
		ScrollBarController.SetScrollBar(Range.transform, ScrollBar, 4, cnt, false, Range.GetLimitPos(false));
		ScrollBar.gameObject.SetActive(true);
		
		
		if(RankingHistoryList.Count > 4 )
		{
			DragContents.enabled = true;
		}else
		{
			DragContents.enabled = false;
		}
		
		// MinValue makes sure the first pass never matches a real position, so rows are built
		// right away.
		int oldPos = int.MinValue;
		int oldStart	= 0;
		int oldEnd		= 0;
		
		while(true)
		{
			// Polled every frame, and only a change in the whole-number Y position triggers a
			// recalculation.
			int newPos = (int)Range.transform.localPosition.y;
			if(oldPos == newPos)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}

			int newStart	= 0;
			int newEnd		= 0;
			
			// 表示するランキング履歴の配列要素範囲を取得
			goeCalcIconRowArea.GetDrawIconIndex(ref newStart,
			                                    ref newEnd,
			                                    newPos,
			                                    40,
			                                    yInterval,
			                                    1,
			                                    7,
			                                    RankingHistoryList.Count);
			
			if(oldStart == newStart && oldEnd == newEnd)
			{
				// 配置変化なし
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			// 消えるもの削除
			DeleteDisableRanking(newStart, newEnd, oldStart, oldEnd);
			
			// 今回配置されるアイコンの数だけ生成
			CreateEnableRanking(RankingHistoryList, newStart, newEnd, oldStart, oldEnd);
			
			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Creates rows for the half-open index range [start, end) that the helper returns as newly
	/// visible.
	/// </summary>
	private void CreateEnableRanking(List<int> list, int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int start	= int.MinValue;
		int end		= int.MinValue;
		
		goeCalcIconRowArea.GetCreateIconIndex(ref start,
		                                      ref end,
		                                      newStart,
		                                      newEnd,
		                                      oldStart,
		                                      oldEnd);
		
		for(int i = start; i < end; i++)
		{
			if(CreateRankingFromIndex(i, list) == false )
			{
				continue;
			}
		}
	}
	
	/// <summary>
	/// Returns false only for an index that is already shown. If the pool returns null, nothing is
	/// recorded, so the index can be tried again on a later change.
	/// </summary>
	private bool CreateRankingFromIndex(int index, List<int> list)
	{
		if(dicRanking.ContainsKey(index))
		{
			return false;
		}
		
		int RankingListID = list[index];
		
		GameObject obj = BriterenRankingListItemPoolManager.Instance.CreateRankingHistoryObject();
		
		if(obj != null)
		{
			obj.transform.parent = ListRoot.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = CreateMenuPosition(index);
			
			GoeRankingHistoryObject ranking = obj.GetComponent<GoeRankingHistoryObject>();
			
			ranking.DragContents.target = ListRoot.transform;
			
			ranking.RankingHistoryList = this;
			ranking.UpdateRankingHistoryButton(RankingListID);
			
			RankingScriptList.Add(ranking);
			RankingObjectList.Add(obj);
			
			dicRanking[index] = ranking;
			
			if(RankingHistoryList.Count > 4 )
			{
				ranking.DragContents.enabled = true;
			}else
			{
				ranking.DragContents.enabled = false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// The helper reports that nothing needs deleting by returning negative values for both start
	/// and end.
	/// </summary>
	private void DeleteDisableRanking(int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int start	= int.MinValue;
		int end		= int.MinValue;
		
		goeCalcIconRowArea.GetDeleteIconIndex(ref start,
		                                      ref end,
		                                      newStart,
		                                      newEnd,
		                                      oldStart,
		                                      oldEnd);

		if(start < 0 && end < 0)
		{
			return;
		}

		for(int i = start; i < end; i++)
		{
			DeleteRankingFromIndex(i);
		}
	}
	
	// 範囲外になっているランキング履歴を削除
	private void DeleteRankingFromIndex(int index)
	{
		if(!dicRanking.ContainsKey(index))
		{
			return;
		}
		
		GoeRankingHistoryObject ranking = dicRanking[index];
		
		RankingScriptList.Remove(ranking);
		RankingObjectList.Remove(ranking.gameObject);
		dicRanking.Remove(index);

		BriterenRankingListItemPoolManager.Instance.RecycleRankingHistoryObject(ranking.gameObject);
	}
	
	/// The menu postion.
	/// <returns>The menu postion.</returns>
	/// <param name="count">Count.</param>
	private Vector3 CreateMenuPosition(int count)
	{
		Vector3 ret = MenuStartPos;
		ret.y -= count * yInterval;
		
		return ret;
	}
	
	// ランキング履歴のオブジェクトをプールへ戻し、List型とDictionary型をそれぞれ空にする
	void RecycleItem()
	{
		StopCoroutine("CreateRankingHistory");
		
		for(int i = 0; i < RankingObjectList.Count; i++)
		{
			BriterenRankingListItemPoolManager.Instance.RecycleRankingHistoryObject( RankingObjectList[i] );
		}
		RankingObjectList.Clear();
		
		RankingScriptList.Clear();
		dicRanking.Clear();
	}
	
	/// <summary>
	/// Saves the current ID so that FadeOutRankingHistoryScene can put it back when the user leaves
	/// the history list.
	/// </summary>
	public void TapRankingHistoryButton(int _id)
	{
		OldLimitRankingID = GoeDynamicStatusManager.Instance.LimitRankingDataID;
		IsHistoryTapped = true;
		GoeDynamicStatusManager.Instance.LimitRankingDataID = _id;
		RankingScene2.TapRankingHistoryButton();
	}
	
	public void DisabledRankinghistory()
	{
		RecycleItem();
		ObjectRoot.SetActive(false);
	}
}
