/*
 * Sums the levels of qualifying inventory items and compares the sum with need. The sum is cached
 * on the parent controller so later checks skip the inventory walk. It gives completion text and 1
 * once reached; otherwise "sum, text 2015031, need" and the fraction.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeItemUpgradeCountAchievementNumCheck : GoeAchievementNumCheckFunction
{
	public GoeItemUpgradeCountAchievementNumCheck(int _need,GoeAchivementStateController _parent):base(_need)
	{
		parent = _parent;
	}
	
	private GoeAchivementStateController parent;

	public override void AchivementNumCheck(out string num, out float per)
	{
		int nowNum = parent.ItemUpgradeTimesSum;
		// A cached value of -1 means the sum has not been computed yet; any other value is used as
		// is.
		if (nowNum == -1)
		{
			nowNum = 0;
			
			// アイテムデータテーブルデータ取得
			GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
			
			foreach (KeyValuePair<int,GoeInventoryInfo> dicData in GoeUserStatusManager.Instance.InventoryInfoDict)
			{
				// Items are skipped when their ID is below 10000, when the ID is absent from
				// "itemdatas", when the category fails CategoryCheck, or when it passes
				// MemberTransmigrationCategoryCheck. Every remaining item adds its itemLevel.
				if (dicData.Value.itemId < 10000) continue;
				if ( !tableData.ContainsId(dicData.Value.itemId) ) continue;
				
				int category = tableData.GetIntFromId(dicData.Value.itemId,"category");
				
				if ( !GoeGenericFunction.Instance.CategoryCheck(category) ) continue;
				if ( GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(category) ) continue;
				
				nowNum += dicData.Value.itemLevel;
			}
			
			parent.ItemUpgradeTimesSum = nowNum;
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
