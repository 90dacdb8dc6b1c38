/*
 * Pairs a sub type with a power value; defaults are NONE and 1.
 */
using UnityEngine;

public class GoeResultExpPow
{
	public NorvaLix.PrincessDressSubPowType mySubType;
	public int pow;

	public GoeResultExpPow()
	{
		mySubType = NorvaLix.PrincessDressSubPowType.NONE;
		pow = 1;
	}
}
