/*
 * Turns one achievement table row into a progress string and a 0–1 ratio. AchivementStateCHeck
 * reads the row's condition1 category and sends it down one of two paths. Categories in One become
 * a simple cleared or not cleared result. Every other category goes to MultiTypeCheck, which
 * builds a checker object from the category and the right threshold column, then lets that checker
 * fill in the outputs. Cumulative checkers read a per-achievement count cached in
 * NumberOfAchievement, which SavedNumberOfAchievement copies from GoeDynamicStatusManager. End
 * dates are cached the same way, and ClearCash empties both caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeAchivementStateController : MonoBehaviour 
{
	/// <summary>
	/// Holds the checker from the most recent MultiTypeCheck call; each call replaces it.
	/// </summary>
	private GoeAchievementNumCheckFunction ancf;

	/// <summary>
	/// Categories that only check whether the achievement ID is in the user's cleared list.
	/// </summary>
	private List<int> One = new List<int>() {  2, // パーティーの強さ判定
												21, // アイテムのレベルアップ
												40, // ガチャ
												52, // 上位バトル勝利（レア）
												101, // 砦にて上記進化
												103, // 上位バトル勝利（超レア）
												201, // 砦に救助物に配置
												202, // 探索にて救助発動10
												204, // 上位バトル勝利（スーパーレア）
												205, // マルチバトル勝利（レア）
												206, // マルチバトル勝利（超レア）
												207, // マルチバトル勝利(スーパーレア)
												250, // 砦を最強にする
												603, // アイテム-武器Lv全て50突破
											    604, // アイテム-防具Lv全て50突破 
											    605, // アイテム-エンハンスLv全て50突破
											    606,  // アイテム-フェスLv全て50突破
											    607, // アイテム-恋愛武器Lv全て50突破
											    608, // アイテム-恋愛防具Lv全て50突破 
											    609, // アイテム-恋愛エンハンスLv全て50突破
											    610,  // アイテム-恋愛フェスLv全て50突破
											    900, // 最高周回数判定
											    901, // 最大ウェーブ判定
											    902, // 最大ギルド貢献判定
											    903}; // 最大ギルド貢献判定
	
	/// <summary>
	/// This is the same set of categories that MultiTypeCheck gives to the cumulative checker,
	/// whose current count comes from the NumberOfAchievement cache.
	/// </summary>
	private List<int> NeedAPIAchievementCategory = new List<int>() {51, // 探索数
																	61, // クエスト3つ星クリア
																	62, // ユニークマスタークエスト2つ星クリア
																	71, // オーブサークル経験値獲得
																	72, // オーブサークル覚醒回数
																	104, // 進化回数
																	110, // 星クリア
																	251, // 称号獲得
																	252, // 装飾獲得
																	301, // ログボ取得
																	401, // ガチャ回数（1Aガチャのみ）
																	402, // ガチャ回数（神1000ガチャのみ）
																	403, // ガチャ回数（魔王ガチャのみ）
																	2000}; // マグナイベのスコア
	
	/// <summary>
	/// Keyed by achievement ID, not by category.
	/// </summary>
	private Dictionary<int, long> NumberOfAchievement = new Dictionary<int, long>();
	private Dictionary<int, string> AchievementEndDate = new Dictionary<int, string>();

	
	public int ItemUpgradeTimesSum { get { return itemUpgradeTimesSum; } set { itemUpgradeTimesSum = value; } }
	/// <summary>
	/// Starts at -1. GoeItemUpgradeCountAchievementNumCheck receives this controller and can reach
	/// it through the property.
	/// </summary>
	private int itemUpgradeTimesSum = -1;

	void Awake()
	{
		NumberOfAchievement.Clear();
		AchievementEndDate.Clear();
	}

	protected void AchivementStateCHeck(out string num, out float per, GoeTableData tdata, int index)
	{
		num = string.Empty;
		per = 0;
		// Every row is classified by its condition1 column.
		int category = tdata.GetIntFromIndex(index, "condition1");

		if(One.IndexOf(category) != -1)
		{
			OneTypeCheck(out num, out per, tdata, index);
		}
		else
		{	
			MultiTypeCheck(out num, out per, tdata, index, category);
		}
	}
	
	private void OneTypeCheck(out string num, out float per, GoeTableData tdata, int index)
	{								
		int id = tdata.GetIntFromIndex(index, "id");
		
		// A cleared achievement shows text 2018034 with ratio 1.
		if(GoeUserStatusManager.Instance.GetClearAchievementList(id))
		{
			num = GoeDataTableManager.Instance.GetText(2018034);
			per = 1.0f;
		}
		else
		{
			// An uncleared achievement builds "0", then text 2015031, then "1", with ratio 0.
			num = "0" + GoeDataTableManager.Instance.GetText(2015031) + "1";
			per = 0.0f;
		}
	
	}
	
	private void  MultiTypeCheck(out string num, out float per, GoeTableData tdata, int index, int type)
	{
		int id = tdata.GetIntFromIndex(index, "id");
		
		int condition1_num1 = tdata.GetIntFromIndex(index, "condition1_num_1");
		int condition1_num2 = tdata.GetIntFromIndex(index, "condition1_num_2");
		int condition2 = tdata.GetIntFromIndex(index, "condition2");

		// Categories 1 and 500 both use the player-level checker with condition1_num_1 as the
		// threshold.
		if (type == 1 || type == 500)
		{
			ancf = new GoePlayerLevelAchievementNumCheck(condition1_num1); // プレイヤーレベル達成判定
		}
		else if (type == 10 
				|| type == 11 
				|| type == 12 
				|| type == 13 
				|| type == 14 
				|| type == 60)
		{	
			ancf = new GoeItemNumberAcquiringAchievementNumCheck(condition1_num1, type); // アイテム(所持数)達成判定
		}
		else if ( type == 51
				|| type == 110)
		{
			// Categories 51 and 110 take their target from condition1_num_2. The cached count is 0
			// when nothing has been saved for this ID.
			ancf = new GoeCumulativeAchievementNumCheck(condition1_num2, GetSavedNumberOfAchievement(id)); // 累積達成判定
		}
		else if ( 
				 type == 61 
				|| type == 62  
				|| type == 71  
				|| type == 72  
				|| type == 104
				|| type == 301
				|| type == 401  
				|| type == 402  
				|| type == 403  
				|| type == 2000
					)
		{		
			ancf = new GoeCumulativeAchievementNumCheck(condition1_num1, GetSavedNumberOfAchievement(id)); // 累積達成判定
		}
		else if ( type == 251
				|| type == 252)
		{		
			// Categories 251 and 252 take their target from condition2 instead of a condition1
			// column.
			ancf = new GoeCumulativeAchievementNumCheck(condition2, GetSavedNumberOfAchievement(id)); // 累積達成判定
		}
		else if (type == 203)
		{
			ancf = new Goe3StarClearStageTotalNumberAchievementNumCheck(condition1_num1); // 3つ星クリア達成判定
		}
		else if (type >= 501 && type <= 599 
				|| type >= 1101 && type <= 1199
				) 
		{
			// Both ranges pass the category itself to the checker, for example 1150 for the NPC
			// check.
			ancf = new GoeNPCLevelAchievementNumCheck(condition1_num1, type); // 所持NPCレベル達成判定
		}
		else if (type == 601) 
		{
			ancf = new GoeItemMAXCountAchievementNumCheck(condition1_num1); // アイテム(MAX本数)達成判定
		}
		else if (type == 602) 
		{
			// Passes this controller so the checker can use ItemUpgradeTimesSum.
			ancf = new GoeItemUpgradeCountAchievementNumCheck(condition1_num1, this); // アイテム(強化回数)達成判定
		}
		else if ((type >= 701 && type <= 799 
				|| type >= 1301 && type <= 1399)
				) 
		{
			ancf = new GoeSkillLevelAchievementNumCheck(condition1_num1, type); // スキルレベル達成判定
		}
		else if (type == 801)
		{
			ancf = new GoeFriendRequestAchievementNumCheck(condition1_num1); // フレンド申請数達成判定
		}
		else
		{
			// The early return leaves ancf as it was, so the checker from the previous row is not
			// called.
			num = string.Empty;
			per = 0;
			return;
		}
		
		// A category that matches no branch reports an empty string with ratio 0.
		ancf.AchivementNumCheck(out num, out per);
	}
	
	protected bool CheckNeedAPIAchievementCategory(int _category)
	{
		if(NeedAPIAchievementCategory.IndexOf(_category) == -1)
		{
			return false;
		}
		return true;
	}
	
	protected bool CheckSavedNumberOfAchievement(int aid)
	{
		if(NumberOfAchievement.ContainsKey(aid))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns 0 for an ID that has never been saved, so a cumulative checker then starts from
	/// zero.
	/// </summary>
	protected long GetSavedNumberOfAchievement(int aid)
	{
		if(NumberOfAchievement.ContainsKey(aid))
		{
			return NumberOfAchievement[aid];
		}
		return 0;
	}
	
	protected void SavedNumberOfAchievement(int aid)
	{
		// Copies the manager's current value and overwrites any earlier entry for this ID.
		NumberOfAchievement[aid] = GoeDynamicStatusManager.Instance.NumberOfAchievement;
	}
	
	protected string GetSavedAchievementEndDate(int aid)
	{
		if(AchievementEndDate.ContainsKey(aid))
		{
			return AchievementEndDate[aid];
		}
		return string.Empty;
	}
	
	protected void SavedAchievementEndDate(int aid)
	{
		AchievementEndDate[aid] = GoeDynamicStatusManager.Instance.AchievementEndDate;
		// The shared value is cleared after it is stored, so the next ID cannot pick up this date.
		GoeDynamicStatusManager.Instance.AchievementEndDate = string.Empty;
	}
	
	protected void ClearCash()
	{
		// After clearing, saved counts read as 0 and end dates as empty until they are saved
		// again.
		NumberOfAchievement.Clear();
		AchievementEndDate.Clear();
	}
	
}
