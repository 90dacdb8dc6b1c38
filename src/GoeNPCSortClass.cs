/*
 * Sorts entries by their Sort field alone, so LV, tLV, ID and JobID never affect the order; a null
 * argument sorts first.
 */
using System;
using UnityEngine;

public class GoeNPCSortClass : IComparable
{
	public int Sort;
	public int LV;
	public int tLV;
	public int ID;
	public int JobID;
	
	public int CompareTo(object obj)
	{
		if( obj == null ) return 1;
		
		GoeNPCSortClass t = (GoeNPCSortClass)obj;
		if( Sort > t.Sort ){
			return 1;
		}else if( Sort < t.Sort ){
			return -1;
		}
		return 0;
	}
}
