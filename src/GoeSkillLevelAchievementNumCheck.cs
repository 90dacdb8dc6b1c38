/*
 * Compares a skill level with need, but counts the level as 0 unless the player owns the matching
 * weapon. It gives completion text and 1 once reached; otherwise "level, text 2015031, need" and
 * the fraction.
 */
using UnityEngine;

public class GoeSkillLevelAchievementNumCheck : GoeAchievementNumCheckFunction
{
	private int Category;
	
	public GoeSkillLevelAchievementNumCheck(int _need,int _type):base(_need)
	{
		// The category is the argument minus 700, so 703 gives 3.
		Category = _type - 700;
	}
	public override void AchivementNumCheck(out string num, out float per)
	{
		// Skill levels are looked up by category minus one, so category 3 reads index 2.
		int level = GoeUserStatusManager.Instance.GetSkillLevel(Category - 1);
		
		// 転職武器
		
		if(!GoeGenericFunction.Instance.CheckTransJobCategory(Category))
		{
			// For a non-trans-job category, the level counts only if an item with the category's
			// own ID is held.
			GoeInventoryInfo itemData = GoeUserStatusManager.Instance.GetItemInfo( Category );
			
			if ( itemData == null )
			{
				level = 0;
			}
		}
		else
		{
			GoeTableData jobData = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
			
			int evolution1 = jobData.GetIntFromId(Category,"player_evol_weapon_1");
			int evolution2 = jobData.GetIntFromId(Category,"player_evol_weapon_2");
			// For a trans-job category, both evolution weapon IDs being 0 zeroes the level.
			// Otherwise, holding either weapon keeps it.
			if(evolution1 == 0 && evolution2 == 0)
			{
				level = 0;
			}
			else
			{
				GoeInventoryInfo itemData1 = GoeUserStatusManager.Instance.GetItemInfo(evolution1);
				GoeInventoryInfo itemData2 = GoeUserStatusManager.Instance.GetItemInfo(evolution2);
				
				if ( itemData1 == null && itemData2 == null )
				{
					level = 0;
				}
			}
		}
	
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
