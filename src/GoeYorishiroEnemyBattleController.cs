/*
 * Fades in a glow on one material of the first child SkinnedMeshRenderer once the enemy's death
 * skill starts. Awake caches the material at the configured index when it exists, SetStatus resets
 * its tint alpha to 0, and after GoDeadSkill a coroutine waits the start delay, raises alpha
 * linearly from 0 to 1 over the animation time, then sets it to full.
 */
using System.Collections;
using UnityEngine;

public class GoeYorishiroEnemyBattleController : GoeEnemyBattleController2
{
	private readonly string PropertyNameForBodyLight = "_TintColor";

	[Header("GoeYorishiroEnemyBattleController")]
	[SerializeField]
	private int m_IndexMaterialForBodyLight = 1;

	[SerializeField]
	private float m_StartDelayTimeForBodyLight = 1.8f;

	[SerializeField]
	private float m_AnimationTimeForBodyLight = 1.2f;

	private Material m_MaterialForBodyLight;

	protected override void Awake()
	{
		base.Awake();
		StopCoroutines();
		SkinnedMeshRenderer componentInChildren = GetComponentInChildren<SkinnedMeshRenderer>();
		// An index past the material count leaves the cached material null, so the reset and the
		// fade do nothing, though the start delay is still waited.
		if (componentInChildren != null && componentInChildren.materials != null && componentInChildren.materials.Length > 0 && m_IndexMaterialForBodyLight < componentInChildren.materials.Length)
		{
			m_MaterialForBodyLight = componentInChildren.materials[m_IndexMaterialForBodyLight];
		}
	}

	public override void GoDeadSkill()
	{
		base.GoDeadSkill();
		StartCoroutine("StartAnimationForBodyLight");
	}

	public override void SetStatus(int setLevel, float setHp, float setAtk, float setDef, int partsHp1, int partsHp2, int partsHp3, int reflectValue)
	{
		base.SetStatus(setLevel, setHp, setAtk, setDef, partsHp1, partsHp2, partsHp3, reflectValue);
		if (m_MaterialForBodyLight != null)
		{
			m_MaterialForBodyLight.SetColor(PropertyNameForBodyLight, new Color(1f, 1f, 1f, 0f));
		}
	}

	private IEnumerator StartAnimationForBodyLight()
	{
		if (m_StartDelayTimeForBodyLight > 0f)
		{
			yield return new WaitForSeconds(m_StartDelayTimeForBodyLight);
		}
		if (m_MaterialForBodyLight != null)
		{
			if (m_AnimationTimeForBodyLight > 0f)
			{
				float startTime = Time.time;
				Color toColor = new Color(1f, 1f, 1f, 0f);
				// Example with 1.2: alpha is 0.5 at 0.6 seconds in; the loop can end below 1, so
				// full alpha is set afterwards.
				while (m_AnimationTimeForBodyLight > Time.time - startTime)
				{
					toColor.a = Mathf.Lerp(0f, 1f, Mathf.Clamp01((Time.time - startTime) / m_AnimationTimeForBodyLight));
					m_MaterialForBodyLight.SetColor(PropertyNameForBodyLight, toColor);
					yield return null;
				}
			}
			// Also reached directly when the animation time is zero or less, so the glow jumps
			// straight to full.
			m_MaterialForBodyLight.SetColor(PropertyNameForBodyLight, new Color(1f, 1f, 1f, 1f));
		}
	}

	private void StopCoroutines()
	{
		StopCoroutine("StartAnimationForBodyLight");
	}
}
