/*
 * Shakes the camera once per run through the quake manager singleton, scaling both width and
 * duration by the parent skill manager's skill scale, and resets that manager's parameters when
 * the element ends.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillQuakeElement2")]
public class BriterenSkillQuakeElement2 : BriterenSkillBaseElement2
{
	public float	quakeRange = 0.5f;	//!< 揺れる幅( 0.5=上下左右に0.5 )
	public float	quakeTime = 1.0f;	//!< 揺れる時間( 1.0=1秒 )
	public float	powPower = 6.0f;		//!< 遠くなると発動しにくくなる(0=点カメラで生存スキル並み, 6.0が通常値)

	public override void SetupElement()
	{
		// Always calls the base method.
		base.SetupElement();
	}

	public override void RunElement()
	{
		if( onceFlag == true )	return;			// すでに実行された
		if( recoveryFlag == true )	return;		// リカバリ中は無効

		// 揺らす
		QuakeCamera();
	}

	private void QuakeCamera()
	{
		BriterenCameraQuakeManager.Instance.attnPowPower = powPower;

		// A width or time of 0.01 or below skips the quake, but the attenuation power above is
		// still written.
		if( quakeRange > 0.01f && quakeTime > 0.01f )
		{
			float sc = 1.0f;
			Vector3 pos = myTransform.position;
			if( parentSkillManagerScr )
			{
				pos = parentSkillManagerScr.myTransform.position;
				sc =  parentSkillManagerScr.GetSkillScale();
			}
			// Example: width 0.5, time 1.0 and skill scale 2 give a quake 1.0 wide lasting 2.0
			// seconds, centred on the skill manager rather than this element.
			BriterenCameraQuakeManager.Instance.SetCameraQuake( quakeRange * sc, quakeTime * sc, pos );
		}
	}

	public override void EndElement()
	{
		// Always calls the base method.
		base.EndElement();

		if( BriterenCameraQuakeManager.Instance )
		{
			BriterenCameraQuakeManager.Instance.ResetParams();
		}
	}
}
