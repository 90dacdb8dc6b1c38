/*
 * Compares an NPC's level with need. The level comes from the inventory entry for an ID derived
 * from the constructor argument; for trans-job categories it is replaced by an evolution check's
 * output. It gives completion text and 1 once reached; otherwise "level, text 2015031, need" and
 * the fraction.
 */
using UnityEngine;

public class GoeNPCLevelAchievementNumCheck : GoeAchievementNumCheckFunction
{
	private int npcID;
	public GoeNPCLevelAchievementNumCheck(int _need,int _npc)
		:base(_need)
	{
		// The stored ID is the argument minus 500, so 503 becomes 3.
		npcID = _npc - 500;
	}
	public override void AchivementNumCheck(out string num, out float per)
	{
		int level = 0;
		
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(npcID);
		
		// With no inventory entry, the level stays 0.
		if (info != null)
		{
			level = info.itemLevel;
		}
		
		// For a trans-job category, the out value of CheckNPCEvolutionPossible overwrites the
		// inventory level.
		if (GoeGenericFunction.Instance.CheckTransJobCategory(npcID))
		{
			GoeGenericFunction.Instance.CheckNPCEvolutionPossible(npcID,out level);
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
	
	/// <summary>
	/// Returns true when the player holds either of the two item IDs listed for the job matching
	/// npcID. A job not listed here returns false.
	/// </summary>
	private bool CheckHaveTransNPCWeapon()
	{
		if (npcID == (int)Goe.Job.Fighter)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8015100) != null || GoeUserStatusManager.Instance.GetItemInfo(8015200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.Knight)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8025100) != null || GoeUserStatusManager.Instance.GetItemInfo(8025200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.Priest)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8035100) != null || GoeUserStatusManager.Instance.GetItemInfo(8035200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.Cleric)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8045100) != null || GoeUserStatusManager.Instance.GetItemInfo(8045200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.Wizard)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8055100) != null || GoeUserStatusManager.Instance.GetItemInfo(8055200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.Hunter)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8065100) != null || GoeUserStatusManager.Instance.GetItemInfo(8065200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.WiseMan)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8105100) != null || GoeUserStatusManager.Instance.GetItemInfo(8105200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.Hero)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8115100) != null || GoeUserStatusManager.Instance.GetItemInfo(8115200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.Ninja)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8205100) != null || GoeUserStatusManager.Instance.GetItemInfo(8205200) != null)
			{
				return true;
			}
		}
		else if (npcID == (int)Goe.Job.Siren)
		{
			if (GoeUserStatusManager.Instance.GetItemInfo(8225100) != null || GoeUserStatusManager.Instance.GetItemInfo(8225200) != null)
			{
				return true;
			}
		}
		return false;
	}
}
