/*
 * Plain data pair linking a sort ID to a category number.
 */
using UnityEngine;

public class GoeCategorySortClass {

	public int SortID;
	public int Category;
}
