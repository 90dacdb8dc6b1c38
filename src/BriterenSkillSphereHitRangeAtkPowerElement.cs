/*
 * Replaces the attack rate with a distance falloff. The distance runs from this element to the
 * target's battle point and ignores X. Up to maximumPowerRadous the rate is atkPowerRateMinMax.y;
 * beyond that it blends toward .x, which it reaches at hitRadius.
 */
using UnityEngine;

/// <summary>
/// スキルの当たり判定エレメントです。（攻撃力倍率機能付）
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Hit/BriterenSkillSphereHitRangeAtkPowerElement")]
[RequireComponent( typeof( GoeObjectTracer2 ) )]
public class BriterenSkillSphereHitRangeAtkPowerElement : BriterenSkillSphereHitElement3
{
	public float	maximumPowerRadous = 5.0f;					//!< 攻撃力が最大になる距離 
	public Vector2	atkPowerRateMinMax = Vector2.one;			//!< 攻撃力の最小と最大

	protected override float GetAtkPowerRate( NorvaLixController2 bc )
	{
		Vector3	targetBattlePoint = bc.GetTargetPoint();
		Vector3	pos		= targetBattlePoint - myTransform.position;
		pos.x			= 0.0f;
		float	power	= pos.magnitude;

		float	pow		= 1.0f;
		if( power <= maximumPowerRadous )
		{
			pow	= atkPowerRateMinMax.y;
		}
		else
		{
			// With min 0.5, max 2, maximumPowerRadous 5, hitRadius 10 and distance 7.5: alpha is
			// 0.5 and the rate is 1.25. hitRadius is not multiplied by skill scale here.
			float	alpha	= Mathf.Clamp01( Mathf.InverseLerp( maximumPowerRadous, hitRadius, power ) );
			pow				= Mathf.Lerp( atkPowerRateMinMax.y, atkPowerRateMinMax.x, alpha );
		}
		return pow;
	}
}
