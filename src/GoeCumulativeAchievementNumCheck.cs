/*
 * Compares a value passed in at construction with need. Once reached, it gives completion text
 * 2018034 and 1. Otherwise it gives "val, text 2015031, need" and val/need.
 */
using UnityEngine;

public class GoeCumulativeAchievementNumCheck : GoeAchievementNumCheckFunction
{
	public GoeCumulativeAchievementNumCheck(int _need,long _val):base(_need)
	{
		val = _val;
	}
	private long val;
	public override void AchivementNumCheck(out string num, out float per)
	{
		if ( val >= need )
		{
			num = GoeDataTableManager.Instance.GetText(2018034);
			per = 1.0f;
		}
		else
		{
			num = val.ToString() + GoeDataTableManager.Instance.GetText(2015031) + need.ToString();
			per = val / (float)need;
		}	
	}
}
