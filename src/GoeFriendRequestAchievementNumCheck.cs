/*
 * Compares the dynamic status manager's total friend request count with need. It gives completion
 * text and 1 once reached; otherwise "count, text 2015031, need" and a fraction, so 3 of 10 gives
 * 0.3.
 */
using UnityEngine;

public class GoeFriendRequestAchievementNumCheck : GoeAchievementNumCheckFunction
{
	public GoeFriendRequestAchievementNumCheck(int _need):base(_need){}
	public override void AchivementNumCheck(out string num, out float per)
	{
		int nowNum = GoeDynamicStatusManager.Instance.TotalFriendRequstCount;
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
