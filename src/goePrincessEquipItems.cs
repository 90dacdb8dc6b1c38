/*
 * Holds the princess's equipped item data in a private list that set keeps at one entry at most,
 * and answers effect queries from it. The two sum methods add up MainValue or SubValue over the
 * entries of the requested type, so they return 0 when the list is empty. The other getters read
 * only the first entry and fall back to None, or to a new item, when the list is empty.
 */
using System.Collections.Generic;

public class GoePrincessEquipItems
{
	public int getMainValue(GoePrincessEquipItem.MainEffectType type)
	{
		int num = 0;
		foreach (GoePrincessEquipItem goePrincessEquipItem in this.mPrincessEquipItems)
		{
			if (goePrincessEquipItem.MainType == type)
			{
				num += goePrincessEquipItem.MainValue;
			}
		}
		return num;
	}

	public int getSubValue(GoePrincessEquipItem.SubEffectType type)
	{
		int num = 0;
		foreach (GoePrincessEquipItem goePrincessEquipItem in this.mPrincessEquipItems)
		{
			if (goePrincessEquipItem.SubType == type)
			{
				num += goePrincessEquipItem.SubValue;
			}
		}
		return num;
	}

	public GoePrincessEquipItem.MainEffectType getMainType()
	{
		if (this.mPrincessEquipItems.Count > 0)
		{
			return this.mPrincessEquipItems[0].MainType;
		}
		return GoePrincessEquipItem.MainEffectType.None;
	}

	/// <summary>
	/// Any earlier entry is removed first, so after this call the list holds exactly this one item.
	/// </summary>
	public void set(int itemId, int mainType, int mainValue, int subType, int subValue)
	{
		this.clear();
		this.mPrincessEquipItems.Add(new GoePrincessEquipItem(itemId, mainType, mainValue, subType, subValue));
	}

	public void clear()
	{
		this.mPrincessEquipItems.Clear();
	}

	public bool haveType()
	{
		// Returns true only if an entry exists and its main or sub effect type is something other
		// than None.
		return this.mPrincessEquipItems.Count > 0 && (this.mPrincessEquipItems[0].MainType != GoePrincessEquipItem.MainEffectType.None || this.mPrincessEquipItems[0].SubType != GoePrincessEquipItem.SubEffectType.None);
	}

	public GoePrincessEquipItem getData()
	{
		if (this.mPrincessEquipItems.Count > 0)
		{
			return this.mPrincessEquipItems[0];
		}
		// When the list is empty, a new object is returned on each call and is not added to the
		// list, so changes to it are not kept.
		return new GoePrincessEquipItem(0, 0, 0, 0, 0);
	}

	private List<GoePrincessEquipItem> mPrincessEquipItems = new List<GoePrincessEquipItem>();
}
