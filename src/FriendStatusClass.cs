/*
 * Ordering rules for FriendStatusStr records, written for non-generic sorts such as
 * ArrayList.Sort. Every comparer here puts null entries first. The Atk and HP sorters order from
 * highest to lowest, the play sorter orders ascending by the integer TimeComparison returns for
 * LastTime, and CompareTo orders by Level from highest to lowest. Each cast throws
 * InvalidCastException if handed another type.
 */
using System;
using System.Collections;
using UnityEngine;

public class GoeFriendPlaySortClass : IComparer
{
	private int[] TypePower = new int[5] { 0, 1, 3, 2, 4 };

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
		// What the integers measure depends on TimeComparison; here they are only compared,
		// smaller first.
		int xTime = GoeGenericFunction.Instance.TimeComparison(((GoeFriendStatusClass.FriendStatusStr)x).LastTime);
		int yTime = GoeGenericFunction.Instance.TimeComparison(((GoeFriendStatusClass.FriendStatusStr)y).LastTime);
		if (xTime < yTime)
		{
			return -1;
		}
		if (xTime > yTime)
		{
			return 1;
		}
		return 0;
	}
}
public class GoeFriendAtkSortClass : IComparer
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
		int atk = ((GoeFriendStatusClass.FriendStatusStr)x).Atk;
		int atk2 = ((GoeFriendStatusClass.FriendStatusStr)y).Atk;
		// The results are reversed to sort high to low: Atk 50 against 30 returns -1, so 50 comes
		// first.
		if (atk < atk2)
		{
			return 1;
		}
		if (atk > atk2)
		{
			return -1;
		}
		return 0;
	}
}
public class GoeFriendHPSortClass : IComparer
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
		int hP = ((GoeFriendStatusClass.FriendStatusStr)x).HP;
		int hP2 = ((GoeFriendStatusClass.FriendStatusStr)y).HP;
		if (hP < hP2)
		{
			return 1;
		}
		if (hP > hP2)
		{
			return -1;
		}
		return 0;
	}
}
public class GoeFriendStatusClass : MonoBehaviour
{
	public class FriendStatusStr : IComparable
	{
		public string FriendCode = string.Empty;

		public string UserName = string.Empty;

		public int TitleNameID;

		public int Atk;

		public int HP;

		public int Level;

		public int JobID;

		public int TwitterConnect;

		public string TwitterName = string.Empty;

		public int FaceBookConnect;

		public string FaceBookName = string.Empty;

		public string LastTime = string.Empty;

		public int PrincessID;

		public int PrincessLV;

		public int SupporterID;

		public int SupporterLV;

		/// <summary>
		/// Returning 1 for a null argument places null before this record.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			int level = Level;
			int level2 = ((FriendStatusStr)obj).Level;
			if (level > level2)
			{
				return -1;
			}
			if (level < level2)
			{
				return 1;
			}
			return 0;
		}
	}
}
