/*
 * Compares the user's level with need. It gives completion text and 1 once reached; otherwise
 * "level, text 2015031, need" and the fraction, so level 15 of 30 gives 0.5.
 */
using UnityEngine;

public class GoePlayerLevelAchievementNumCheck : GoeAchievementNumCheckFunction
{
	public GoePlayerLevelAchievementNumCheck(int _need):base(_need){}
	public override void AchivementNumCheck(out string num, out float per)
	{
		int level = GoeUserStatusManager.Instance.GetLevel();
		
		if ( level >= need )
		{
			num = GoeDataTableManager.Instance.GetText(2018034);
			per = 1.0f;
		}
		else
		{
			num = level.ToString() + GoeDataTableManager.Instance.GetText(2015031) + need.ToString();
			per = level / (float)need;
		}	
	}

}
