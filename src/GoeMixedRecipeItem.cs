/*
 * Plain data holder for one recipe entry: an ID, a count, a rank and a long clearance value.
 */
using UnityEngine;


public class GoeMixedRecipeItem
{
	public int				ID;
	public int				Num;
	public int				Rank;
	public long				Clearance;
}
