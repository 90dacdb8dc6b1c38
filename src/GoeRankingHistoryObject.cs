/*
 * One history row: it shows the ranking's name from mst_limit_ranking_datas and, when tapped,
 * passes its ID to the owning list, ignoring IDs of 0 or less.
 */
using UnityEngine;

/// <summary>
/// 期間限定ランキング履歴の一項目
/// </summary>
public class GoeRankingHistoryObject : MonoBehaviour
{
	public GoeRankingHistoryList RankingHistoryList;
	public UIDragObject DragContents;
	
	// タイトルテキスト
	public UILabel Title;
	
	private int	RankingID;
	
	// 表示更新
	public	void UpdateRankingHistoryButton(int _id)
	{
		RankingID = _id;
		
		GoeTableData rankingTable = GoeDataTableManager.Instance.GetTableData("mst_limit_ranking_datas");
		Title.text = rankingTable.GetStringFromId(RankingID, "name");
	}

	private void TapRankingHistoryButton()
	{
		if(RankingID <= 0)
		{
			return;
		}
		
		RankingHistoryList.TapRankingHistoryButton(RankingID);
	}
}
