/*
 * Counts every mission, across all areas' stages, whose first three star entries are all nonzero,
 * and reports that count against need as progress text and a fraction. It walks the "areadata"
 * table row by row and derives each stage ID from the area ID. It reads that stage's clear data
 * from the user status manager.
 */
using UnityEngine;
using System;
using System.Collections;

public class Goe3StarClearStageTotalNumberAchievementNumCheck : GoeAchievementNumCheckFunction
{
	public Goe3StarClearStageTotalNumberAchievementNumCheck(int _need):base(_need){}
	public override void AchivementNumCheck(out string num, out float per)
	{
		int nowNum = 0;
		
		string tableName = "areadata";
		GoeTableData areaDataTableData = GoeDataTableManager.Instance.GetTableData(tableName);
		
		for (int a = 0;a < areaDataTableData.GetDataCount();a++)
		{
			int areaID = areaDataTableData.GetIntFromIndex(a,"id");
			
			int stageNum = areaDataTableData.GetIntFromIndex(a,"stage_num");
			
			for (int b = 0;b < stageNum;b ++)
			{	
				// Stage numbers start at 1 within an area, so area 3 with b = 0 gives stage 301.
				int stageID = areaID * 100 + (b + 1);	
				
				StageStatusClass.StageStatusStr stgData = GoeUserStatusManager.Instance.GetStageClearData (stageID);
				// The first missing or unopened stage ends this area's scan, so later stages of
				// the same area are never counted.
				if (stgData == null || stgData.Open == false)
				{
					break;
				}
				
				//全{stageNum}ステージの{stageNum}ステージの{}を達成したことがある ※{}はミッション名
				
				{
					// At most 15 missions per stage are examined, or fewer if the list is shorter.
					for (int c = 0;c < 15;c ++)
					{
						
						if (c >= stgData.Mission.Count)
						{
							break;
						}
						
						//全{stageNum}ステージの{}を達成したことがある ※{}はミッション名
						System.Collections.ArrayList ial = (System.Collections.ArrayList)stgData.Mission[c];
						
						int curMissionClearCount = 0;
						
						//3スター獲得
						for (int d = 0;d < 3;d ++)
						{
							if (d >= ial.Count)
							{
								break;
							}
							
							if ((int)ial[d] == 0)
							{
								continue;
							}
							

							curMissionClearCount++;
						}
						
						// A mission counts only when all three of its first entries are nonzero; a
						// list shorter than three can never reach 3.
						if (curMissionClearCount == 3)
						{
							nowNum++;
						}
					}
				}
			}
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
