/*
 * Builds and applies a multi-key comparison for item lists, with every setting held in static
 * fields. SetSortSettings stores the sort type and filter flags. SetSortFunction then resets the
 * filter bookkeeping and picks a comparer chain for that type and for whether dress items are
 * sorted. SetFilterState must run for every item before sorting, because CompareFilter reads
 * CaughtFilterItemID without checking keys. CompareItem returns the first non-zero result in the
 * chain, so filtered-in items always group ahead of the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BriterenSortMain : MonoBehaviour
{
	/// <summary>
	/// The active comparer chain, built by SetSortFunction; it is null until then, and CompareItem
	/// does not check for that.
	/// </summary>
	public static BriterenSortMain.OFD[] SortFunction;

	/// <summary>
	/// Indexed 0 to 2 for the rule filters and through DressPowerFilterIndex for dress types, so
	/// dress sorting needs at least 12 entries.
	/// </summary>
	public static List<int> ItemFilterState = new List<int>();

	public static bool isDressSort = false;

	public static BriterenSortMain.ITEM_SORT_TYPE SortType = BriterenSortMain.ITEM_SORT_TYPE.PowerAscending;

	/// <summary>
	/// Order value per DressType; CompareDressPower puts lower values first, so types mapped to 999
	/// sort after all others and tie among themselves.
	/// </summary>
	public static int[] DressPowerSortOrdering = new int[]
	{
		10,
		6,
		4,
		5,
		3,
		7,
		8,
		999,
		999,
		999,
		9,
		999,
		999,
		999,
		2,
		1
	};

	/// <summary>
	/// Maps a DressType to the ItemFilterState slot that can exclude it; CheckFilter never looks up
	/// DressType 0 here.
	/// </summary>
	public static int[] DressPowerFilterIndex = new int[]
	{
		0,
		8,
		6,
		7,
		5,
		9,
		10,
		0,
		0,
		0,
		11,
		0,
		0,
		0,
		4,
		3
	};

	/// <summary>
	/// Whether each itemId passed CheckFilter, filled by SetFilterState; only the first result for
	/// an itemId is kept.
	/// </summary>
	public static Dictionary<int, bool> CaughtFilterItemID = new Dictionary<int, bool>();

	/// <summary>
	/// Set once any item fails the filter; the count below tallies passing calls, duplicates
	/// included.
	/// </summary>
	public static bool NoCcatchFilterItemID = false;

	public static int CcatchFilterItemIDCount = 0;

	public static GoeSortController.SCENE_TYPE SceneType = GoeSortController.SCENE_TYPE.ITEM_SELL;

	/// <summary>
	/// Reads SortType, so SetSortSettings must run first for a new type to take effect; it clears
	/// the filter bookkeeping, so SetFilterState must then be run again for each item.
	/// </summary>
	public static void SetSortFunction(GoeSortController.SCENE_TYPE _sceneType, bool _isDress)
	{
		BriterenSortMain.SceneType = _sceneType;
		BriterenSortMain.isDressSort = _isDress;
		BriterenSortMain.CcatchFilterItemIDCount = 0;
		BriterenSortMain.NoCcatchFilterItemID = false;
		BriterenSortMain.CaughtFilterItemID.Clear();
		BriterenSortMain.SortFunction = null;
		// Each chain starts with CompareFilter and ends with a SortID tie-break. Dress sorting
		// adds CompareDressPower after the primary key, except for the power types, where it comes
		// before power. A SortType outside these six cases leaves SortFunction null.
		switch (BriterenSortMain.SortType)
		{
		case BriterenSortMain.ITEM_SORT_TYPE.RareDescending:
			if (BriterenSortMain.isDressSort)
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareDressPower),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDDescending)
				};
			}
			else
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankDescending),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDDescending)
				};
			}
			break;
		case BriterenSortMain.ITEM_SORT_TYPE.RareAscending:
			if (BriterenSortMain.isDressSort)
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareDressPower),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDAscending)
				};
			}
			else
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankAscending),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDAscending)
				};
			}
			break;
		case BriterenSortMain.ITEM_SORT_TYPE.PowerDescending:
			if (BriterenSortMain.isDressSort)
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareDressPower),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDDescending)
				};
			}
			else
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDDescending)
				};
			}
			break;
		case BriterenSortMain.ITEM_SORT_TYPE.PowerAscending:
			if (BriterenSortMain.isDressSort)
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareDressPower),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDAscending)
				};
			}
			else
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDAscending)
				};
			}
			break;
		case BriterenSortMain.ITEM_SORT_TYPE.UpGradeDescending:
			if (BriterenSortMain.isDressSort)
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareDressPower),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankDescending),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDDescending)
				};
			}
			else
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankDescending),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerDescending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDDescending)
				};
			}
			break;
		case BriterenSortMain.ITEM_SORT_TYPE.UpGradeAscending:
			if (BriterenSortMain.isDressSort)
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareDressPower),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankAscending),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDAscending)
				};
			}
			else
			{
				BriterenSortMain.SortFunction = new BriterenSortMain.OFD[]
				{
					new BriterenSortMain.OFD(BriterenSortMain.CompareFilter),
					new BriterenSortMain.OFD(BriterenSortMain.CompareLevelAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareRankAscending),
					new BriterenSortMain.OFD(BriterenSortMain.ComparePowerAscending),
					new BriterenSortMain.OFD(BriterenSortMain.CompareSortIDAscending)
				};
			}
			break;
		}
	}

	/// <summary>
	/// Unboxes each entry as int, so _list must hold only boxed ints or the cast throws.
	/// </summary>
	public static void SetSortSettings(BriterenSortMain.ITEM_SORT_TYPE _type, ArrayList _list)
	{
		BriterenSortMain.SortType = _type;
		BriterenSortMain.ItemFilterState.Clear();
		for (int i = 0; i < _list.Count; i++)
		{
			BriterenSortMain.ItemFilterState.Add((int)_list[i]);
		}
	}

	/// <summary>
	/// Returns 0 only when every comparer ties. Example with the non-dress PowerDescending chain:
	/// two caught items with Power 50 tie, so Rank decides; Rank 3 against 2 returns -1 and x sorts
	/// first.
	/// </summary>
	public static int CompareItem(GoeItemClass x, GoeItemClass y)
	{
		int result = 0;
		for (int i = 0; i < BriterenSortMain.SortFunction.Length; i++)
		{
			result = BriterenSortMain.SortFunction[i](x, y);
			if (result != 0)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Orders by Point, highest first; no chain built by SetSortFunction uses it.
	/// </summary>
	public static int ItemUpGradePointSort(GoeItemClass x, GoeItemClass y)
	{
		int result = 0;
		if (x.Point < y.Point)
		{
			result = 1;
		}
		if (x.Point > y.Point)
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Null items compare before non-null ones; when both are present it returns 0x3E7 instead of a
	/// comparison result, so a caller can tell that case apart.
	/// </summary>
	public static int DefaultCheck(GoeItemClass x, GoeItemClass y)
	{
		if (x == null && y == null)
		{
			return 0;
		}
		if (x == null)
		{
			return -1;
		}
		if (y == null)
		{
			return 1;
		}
		return 0x3E7;
	}

	/// <summary>
	/// Items that passed the filter sort ahead of those that did not; it throws if either itemId
	/// was never given to SetFilterState.
	/// </summary>
	public static int CompareFilter(GoeItemClass x, GoeItemClass y)
	{
		bool xCaught = BriterenSortMain.CaughtFilterItemID[x.itemId];
		bool yCaught = BriterenSortMain.CaughtFilterItemID[y.itemId];
		if (!xCaught && yCaught)
		{
			return 1;
		}
		if (xCaught && !yCaught)
		{
			return -1;
		}
		return 0;
	}

	public static int CompareRankDescending(GoeItemClass x, GoeItemClass y)
	{
		int result = 0;
		if (x.Rank < y.Rank)
		{
			result = 1;
		}
		if (x.Rank > y.Rank)
		{
			result = -1;
		}
		return result;
	}

	public static int CompareRankAscending(GoeItemClass x, GoeItemClass y)
	{
		int result = 0;
		if (x.Rank > y.Rank)
		{
			result = 1;
		}
		if (x.Rank < y.Rank)
		{
			result = -1;
		}
		return result;
	}

	public static int ComparePowerDescending(GoeItemClass x, GoeItemClass y)
	{
		int result = 0;
		if (x.Power < y.Power)
		{
			result = 1;
		}
		if (x.Power > y.Power)
		{
			result = -1;
		}
		return result;
	}

	public static int ComparePowerAscending(GoeItemClass x, GoeItemClass y)
	{
		int result = 0;
		if (x.Power > y.Power)
		{
			result = 1;
		}
		if (x.Power < y.Power)
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Only the upgrade scene compares itemLevel; every other scene orders by SellValue, highest
	/// first, so in the sell scene a SellValue of 300 against 100 returns -1.
	/// </summary>
	public static int CompareLevelDescending(GoeItemClass x, GoeItemClass y)
	{
		if (BriterenSortMain.SceneType == GoeSortController.SCENE_TYPE.ITEM_UPGRADE)
		{
			int result = 0;
			if (x.itemLevel < y.itemLevel)
			{
				result = 1;
			}
			if (x.itemLevel > y.itemLevel)
			{
				result = -1;
			}
			return result;
		}
		if (BriterenSortMain.SceneType == GoeSortController.SCENE_TYPE.ITEM_UPGRADE)
		{
			int result = 0;
			if (x.Point < y.Point)
			{
				result = 1;
			}
			if (x.Point > y.Point)
			{
				result = -1;
			}
			return result;
		}
		int result2 = 0;
		if (x.SellValue < y.SellValue)
		{
			result2 = 1;
		}
		if (x.SellValue > y.SellValue)
		{
			result2 = -1;
		}
		return result2;
	}

	/// <summary>
	/// The mirror of CompareLevelDescending: itemLevel in the upgrade scene and SellValue
	/// otherwise, lowest first.
	/// </summary>
	public static int CompareLevelAscending(GoeItemClass x, GoeItemClass y)
	{
		if (BriterenSortMain.SceneType == GoeSortController.SCENE_TYPE.ITEM_UPGRADE)
		{
			int result = 0;
			if (x.itemLevel > y.itemLevel)
			{
				result = 1;
			}
			if (x.itemLevel < y.itemLevel)
			{
				result = -1;
			}
			return result;
		}
		if (BriterenSortMain.SceneType == GoeSortController.SCENE_TYPE.ITEM_UPGRADE)
		{
			int result = 0;
			if (x.Point > y.Point)
			{
				result = 1;
			}
			if (x.Point < y.Point)
			{
				result = -1;
			}
			return result;
		}
		int result2 = 0;
		if (x.SellValue > y.SellValue)
		{
			result2 = 1;
		}
		if (x.SellValue < y.SellValue)
		{
			result2 = -1;
		}
		return result2;
	}

	/// <summary>
	/// The last key of each descending chain, used as the final tie-break.
	/// </summary>
	public static int CompareSortIDDescending(GoeItemClass x, GoeItemClass y)
	{
		int result = 0;
		if (x.SortID < y.SortID)
		{
			result = 1;
		}
		if (x.SortID > y.SortID)
		{
			result = -1;
		}
		return result;
	}

	public static int CompareSortIDAscending(GoeItemClass x, GoeItemClass y)
	{
		int result = 0;
		if (x.SortID > y.SortID)
		{
			result = 1;
		}
		if (x.SortID < y.SortID)
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// DressType indexes the 16-entry table directly, so values outside 0 to 15 throw.
	/// </summary>
	public static int CompareDressPower(GoeItemClass x, GoeItemClass y)
	{
		int xOrder = BriterenSortMain.DressPowerSortOrdering[x.DressType];
		int yOrder = BriterenSortMain.DressPowerSortOrdering[y.DressType];
		if (xOrder > yOrder)
		{
			return 1;
		}
		if (xOrder < yOrder)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Call once per item after SetSortFunction; a repeated itemId keeps its first stored result
	/// but still updates the counters. For example, three items with two passing give a count of 2
	/// and set NoCcatchFilterItemID.
	/// </summary>
	public static void SetFilterState(GoeItemClass Class)
	{
		bool caught = BriterenSortMain.CheckFilter(Class);
		if (!BriterenSortMain.CaughtFilterItemID.ContainsKey(Class.itemId))
		{
			BriterenSortMain.CaughtFilterItemID.Add(Class.itemId, caught);
		}
		if (!caught)
		{
			BriterenSortMain.NoCcatchFilterItemID = true;
		}
		else
		{
			BriterenSortMain.CcatchFilterItemIDCount++;
		}
	}

	/// <summary>
	/// An empty list excludes every item, and so does a list with fewer than three entries.
	/// </summary>
	public static bool CheckFilter(GoeItemClass Class)
	{
		if (BriterenSortMain.ItemFilterState == null)
		{
			return false;
		}
		if (BriterenSortMain.ItemFilterState.Count <= 0)
		{
			return false;
		}
		int filterCount = 3;
		for (int i = 0; i < filterCount; i++)
		{
			if (BriterenSortMain.ItemFilterState.Count <= i)
			{
				return false;
			}
			// A slot value of 1 turns that rule off; any other value excludes items the rule
			// matches. For example, slot 0 at 0 with an itemMaster item below MaxItemLevel returns
			// false.
			if (BriterenSortMain.ItemFilterState[i] != 1)
			{
				if (BriterenSortMain.CheckedWhetherTheStuckOnFilterSettings(Class, i))
				{
					return false;
				}
			}
		}
		// Outside dress sorting, or for DressType 0, passing the three rules is enough.
		if (!BriterenSortMain.isDressSort)
		{
			return true;
		}
		if (Class.DressType == 0)
		{
			return true;
		}
		int filterIndex = BriterenSortMain.DressPowerFilterIndex[Class.DressType];
		// Only a 0 in the mapped slot excludes the dress type; any other value keeps it.
		if (BriterenSortMain.ItemFilterState[filterIndex] == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true when the item matches the rule for filtertype. Rule 0 is a nonzero itemMaster
	/// below MaxItemLevel, and rule 1 is a nonzero itemMaster at or above it. Rule 2 is Rank 1 or
	/// less in the upgrade scene and Rank 4 or more elsewhere. Other values never match.
	/// </summary>
	public static bool CheckedWhetherTheStuckOnFilterSettings(GoeItemClass Class, int filtertype)
	{
		switch (filtertype)
		{
		case 0:
			if (Class.itemMaster != 0)
			{
				int itemLevel = Class.itemLevel;
				int maxItemLevel = GoeDynamicStatusManager.Instance.MaxItemLevel;
				if (itemLevel < maxItemLevel)
				{
					return true;
				}
			}
			break;
		case 1:
			if (Class.itemLevel >= GoeDynamicStatusManager.Instance.MaxItemLevel)
			{
				if (Class.itemMaster != 0)
				{
					return true;
				}
			}
			break;
		case 2:
			if (BriterenSortMain.SceneType == GoeSortController.SCENE_TYPE.ITEM_UPGRADE)
			{
				if (Class.Rank <= 1)
				{
					return true;
				}
			}
			else if (Class.Rank >= 4)
			{
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// SetSortFunction switches on these ordinals and handles all six.
	/// </summary>
	public enum ITEM_SORT_TYPE
	{
		RareDescending,
		PowerDescending,
		UpGradeDescending,
		RareAscending,
		PowerAscending,
		UpGradeAscending
	}

	/// <summary>
	/// Ordinals 0 to 2 match the three rule cases in CheckedWhetherTheStuckOnFilterSettings, and 3
	/// to 11 match the slot numbers in DressPowerFilterIndex.
	/// </summary>
	public enum ItemFilterType
	{
		UpgradeOK,
		MasterMAX,
		Star1And2,
		PlatinumUp,
		MaterialUp,
		GoldBoxUp,
		CoinUp,
		AtkUp,
		HPUp,
		CriticalUp,
		AvoidanceUp,
		ReflectionDown,
		MAX
	}

	/// <summary>
	/// Comparer signature for chain entries: a negative result puts x first, a positive one puts y
	/// first, and zero passes to the next comparer.
	/// </summary>
	public delegate int OFD(GoeItemClass x, GoeItemClass y);
}
