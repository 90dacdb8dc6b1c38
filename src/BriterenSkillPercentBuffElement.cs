/*
 * Replaces the base buff element's chance check with a random roll against buffPercent.
 */
using UnityEngine;

using BriterenCommonData;

/**
 * 確率指定のバフ要素.
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillPercentBuffElement")]
public class BriterenSkillPercentBuffElement : BriterenSkillBuffElement2
{
	/**
	 * バフする確率(%)
	 */
	public float buffPercent = 0.0f;


	protected override bool checkBuffPercent()
	{
		if( buffPercent >= 100.0f )
			return true;

		// The float Random.Range includes both ends. With buffPercent 30, a roll from 0 to 30
		// applies the buff. A value of 0 succeeds only on an exact 0 roll, and a negative value
		// never succeeds.
		float ritu = Random.Range( 0f, 100f );
		if( ritu <= buffPercent )
			return true;

		return false;
	}
}
