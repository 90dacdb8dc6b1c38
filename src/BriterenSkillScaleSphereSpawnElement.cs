/*
 * Extends the sphere spawn element by multiplying the base spawn area by the parent skill
 * manager's skill scale or model scale. While playing, the gizmo sphere is drawn with the same
 * factor.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillScaleSphereSpawnElement")]
public class BriterenSkillScaleSphereSpawnElement : BriterenSkillSphereSpawnElement2
{
	public enum ScaleMode
	{
		None,				//!< しない
		SkillScale,			//!< スキルの基本スケール
		ModelScale,			//!< モデルのスケール
	}
	
	/// <summary>
	/// スケールの基礎とするモード
	/// </summary>
	public ScaleMode	scaleMode = ScaleMode.SkillScale;
	
	/// <summary>
	/// チェック用の球体
	/// </summary>
	void OnDrawGizmos()
	{
		float scale = 1.0f;
		// In edit mode the parent manager is not consulted, and the sphere is drawn at the raw
		// radius.
		if( Application.isPlaying )
		{
			scale = getSphereScale();
		}
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere( transform.position, radius * scale );
	}

	/// <summary>
	/// スキャンエリアを計算します。
	/// </summary>
	protected override Vector3 calcSpawnArea()
	{
		Vector3	area = base.calcSpawnArea();

		// Example: an area of (2, 1, 2) with a skill scale of 1.5 becomes (3, 1.5, 3).
		float	scale = getSphereScale();

		// 球体スケールを掛ける
		return area * scale;
	}

	/// <summary>
	/// スキルスケールを取得する
	/// </summary>
	/// <returns></returns>
	private float getSphereScale()
	{
		// The None mode, or a missing parent manager, leaves the factor at 1.
		float	scale = 1.0f;

		if( parentSkillManagerScr != null )
		{
			if( scaleMode == ScaleMode.SkillScale )
			{
				scale = parentSkillManagerScr.GetSkillScale();
			}
			else if( scaleMode == ScaleMode.ModelScale )
			{
				scale = parentSkillManagerScr.GetModelScale();
			}
		}

		return scale;
	}
}
