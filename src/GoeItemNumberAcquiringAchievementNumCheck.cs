/*
 * Picks one of the quest achievement parameter totals by a type code given at construction, then
 * compares it with need. It gives completion text and 1 once reached; otherwise "count, text
 * 2015031, need" and the fraction.
 */
using UnityEngine;
using System;

public class GoeItemNumberAcquiringAchievementNumCheck : GoeAchievementNumCheckFunction
{
	private int Type;
	
	public GoeItemNumberAcquiringAchievementNumCheck(int _need,int _type):base(_need)
	{
		Type = _type;
	}
	public override void AchivementNumCheck(out string num, out float per)
	{
		int nowNum = 0;
		// Types 10 to 14 and 60 select a total. Any other type leaves nowNum at 0, so progress
		// shows 0 unless need is 0 or less.
		switch(Type)
		{
			case 10:
				nowNum = GoeQuestAchievementManagerParamater.Instance.TotalRecipeGetNum;
				break;
			case 11:
				nowNum = GoeQuestAchievementManagerParamater.Instance.TotalWeaponGetNum;
				break;
			case 12:
				nowNum = GoeQuestAchievementManagerParamater.Instance.TotalAccseGetNum;
				break;
			case 13:
				nowNum = GoeQuestAchievementManagerParamater.Instance.TotalDressGetNum;
				break;
			case 14:
				nowNum = GoeQuestAchievementManagerParamater.Instance.TotalPrincessAccseGetNum;
				break;
			case 60:
				nowNum = GoeQuestAchievementManagerParamater.Instance.TotalEvolutionSupporter;
				break;
		}
	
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
