using UnityEngine;
using System.Collections;

/// <summary>
/// The player's own row on the MVP stage info: rank, name and score, and whether the stage is an
/// MVP boss stage.
/// </summary>
public class GoeMVPStageInfo : MonoBehaviour
{
	public UILabel RankLabel;
	public UILabel NameLabel;
	public UILabel ScoreLabel;
	public GameObject MVPBossRoot;

	/// <summary>
	/// My ranking row ("rank", "user_name", "value"); none leaves the labels empty.
	/// </summary>
	public void Init(Hashtable myRanking, bool isMVPBossStage)
	{
		if (MVPBossRoot != null) MVPBossRoot.SetActive(isMVPBossStage);

		string rank = string.Empty, name = string.Empty, score = string.Empty;
		if (myRanking != null)
		{
			if (myRanking.ContainsKey("rank")) rank = myRanking["rank"].ToString();
			if (myRanking.ContainsKey("user_name")) name = myRanking["user_name"].ToString();
			if (myRanking.ContainsKey("value")) score = myRanking["value"].ToString();
		}
		if (RankLabel != null) RankLabel.text = rank;
		if (NameLabel != null) NameLabel.text = name;
		if (ScoreLabel != null) ScoreLabel.text = score;
	}
}
