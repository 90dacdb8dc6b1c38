/*
 * Holds a unit-feature flag mask and an attack rate multiplier for skills, which defaults to 1.0.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Data/BriterenSkillTargetUnitFeatureData")]
public class BriterenSkillTargetUnitFeatureData : MonoBehaviour
{
	[HideInInspector]
	public NorvaLix.UnitFeature TargetUnitFeature;		// 対象の特性 Replaceで記述

	[SerializeField]
	private float m_AddAttackPowerRate=1.0f;			// 攻撃時の加算倍率

	/// <summary>
	/// 攻撃時の加算倍率
	/// </summary>
	public float AddAttackPowerRate
	{
		get { return m_AddAttackPowerRate; }
	}

	/// <summary>
	/// targetが対象の特性かどうか
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	public bool IsTargetUnitFeature(NorvaLixController2 target)
	{
		if(target != null)
		{
			// Any single shared flag bit is enough; a mask of 0 or a null target gives false.
			return (TargetUnitFeature & target.unitFeature) != 0;
		}
		return false;
	}
}
