/*
 * Holds one item picked for sale: its ID, count, rank and clearance.
 */
using UnityEngine;

public class GoeSellItem {

	public int		ID;
	public int		Num;
	public int		Rank;
	public long		Clearance;
	
	public GoeSellItem()
	{
	}

}
