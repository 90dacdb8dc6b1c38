/*
 * Compares the user status manager's all-item master count with need. It gives completion text and
 * 1 once reached; otherwise "count, text 2015031, need" and the fraction, so 5 of 20 gives 0.25.
 */
using UnityEngine;

public class GoeItemMAXCountAchievementNumCheck : GoeAchievementNumCheckFunction
{
	public GoeItemMAXCountAchievementNumCheck(int _need):base(_need){}
	public override void AchivementNumCheck(out string num, out float per)
	{
		int nowNum = GoeUserStatusManager.Instance.GetAllItemMasterCount();

		if ( nowNum >= need )
		{
			num = GoeDataTableManager.Instance.GetText(2018034);
			per = 1.0f;
		}
		else
		{
			num = nowNum.ToString() + GoeDataTableManager.Instance.GetText(2015031) + need.ToString();
			per = nowNum / (float)need;
		}	
	}
}
