/*
 * Orders friend entries, GameObjects carrying a GoeFriendBase, for ArrayList.Sort through three
 * IComparer classes. Each class puts null objects and entries with null FriendData first, then
 * sorts by one value with the highest first. GoeDressSortClass looks its values up in
 * GoeDataTableManager tables from the princess fields, while the attack and HP comparers read
 * FriendData directly.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Ranks entries by the TypePower weight of the princess's pow_type, highest first, and breaks ties
/// by the power_lv value for the princess's level, also highest first.
/// </summary>
public class GoeDressSortClass : IComparer
{
    public int Compare(object x, object y)
    {
        // Null compares as smallest, so null objects and entries without FriendData end up first
        // in the descending order.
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
        GameObject gax = (GameObject)x;
        GameObject gay = (GameObject)y;
        GoeFriendBase gfbx = gax.GetComponent<GoeFriendBase>();
        GoeFriendBase gfby = gay.GetComponent<GoeFriendBase>();
        Hashtable htGfbx = gfbx.FriendData;
        Hashtable htGfby = gfby.FriendData;
        if (htGfbx == null && htGfby == null)
        {
            return 0;
        }
        if (htGfbx == null)
        {
            return -1;
        }
        if (htGfby == null)
        {
            return 1;
        }
        // The column label is built from the level, so a princess_level of 3 reads column
        // "power_lv3" of the princess_id row in itemdatas.
        int powerX = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", (int)htGfbx["princess_id"], "power_lv" + (int)htGfbx["princess_level"]);
        int typeX = GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", (int)htGfbx["princess_id"], "pow_type");
        int powerY = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", (int)htGfby["princess_id"], "power_lv" + (int)htGfby["princess_level"]);
        int typeY = GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", (int)htGfby["princess_id"], "pow_type");
        // pow_type is used as an index into TypePower, so it must be 0 to 15 or the lookup throws.
        // For example, types 2 and 4 map to weights 5 and 7, so the type-4 entry sorts first. A
        // positive return places x after y.
        if (this.TypePower[typeX] < this.TypePower[typeY])
        {
            return 1;
        }
        if (this.TypePower[typeX] > this.TypePower[typeY])
        {
            return -1;
        }
        if (powerX < powerY)
        {
            return 1;
        }
        if (powerX > powerY)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Sort weight for each pow_type, indexed by the type value and used only by Compare.
    /// </summary>
    private int[] TypePower = new int[]
	{
		0,
		1,
		5,
		2,
		7,
		3,
		4,
		6,
		8,
		9,
		10,
		11,
		12,
		13,
		14,
		15
	};
}

/// <summary>
/// Sorts by FriendData "atk", highest first; the value must be a boxed int or the cast throws.
/// </summary>
public class GoeAtkSortClass : IComparer
{
    public int Compare(object x, object y)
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
        GameObject gax = (GameObject)x;
        GameObject gay = (GameObject)y;
        GoeFriendBase gfbx = gax.GetComponent<GoeFriendBase>();
        GoeFriendBase gfby = gay.GetComponent<GoeFriendBase>();
        Hashtable htGfbx = gfbx.FriendData;
        Hashtable htGfby = gfby.FriendData;
        if (htGfbx == null && htGfby == null)
        {
            return 0;
        }
        if (htGfbx == null)
        {
            return -1;
        }
        if (htGfby == null)
        {
            return 1;
        }
        int atkX = (int)htGfbx["atk"];
        int atkY = (int)htGfby["atk"];
        if (atkX < atkY)
        {
            return 1;
        }
        if (atkX > atkY)
        {
            return -1;
        }
        return 0;
    }
}

/// <summary>
/// Works like GoeAtkSortClass but compares FriendData "hp", highest first.
/// </summary>
public class GoeHPSortClass : IComparer
{
    public int Compare(object x, object y)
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
        GameObject gax = (GameObject)x;
        GameObject gay = (GameObject)y;
        GoeFriendBase gfbx = gax.GetComponent<GoeFriendBase>();
        GoeFriendBase gfby = gay.GetComponent<GoeFriendBase>();
        Hashtable htGfbx = gfbx.FriendData;
        Hashtable htGfby = gfby.FriendData;
        if (htGfbx == null && htGfby == null)
        {
            return 0;
        }
        if (htGfbx == null)
        {
            return -1;
        }
        if (htGfby == null)
        {
            return 1;
        }
        int hpX = (int)htGfbx["hp"];
        int hpY = (int)htGfby["hp"];
        if (hpX < hpY)
        {
            return 1;
        }
        if (hpX > hpY)
        {
            return -1;
        }
        return 0;
    }
}
