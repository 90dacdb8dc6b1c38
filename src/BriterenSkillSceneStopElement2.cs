/*
 * When run, asks the battle manager to stop the scene for pauseTime. Editor setup raises this
 * element's priority to 100.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillSceneStopElement2")]
public class BriterenSkillSceneStopElement2 : BriterenSkillBaseElement2
{
	public float	pauseTime = 1.0f;	//!< ポーズ時間

	protected override void editorSetup()
	{
		priority = 100;			// 優先度をかなり上げる
	}

	public override void RunElement()
	{
		if( onceFlag == true )	return;			// すでに実行された
		if( recoveryFlag == true )	return;		// リカバリ中は無効

		// SceneStopの実行
		if( NorvaLixManager.Instance )
		{
			NorvaLixManager.Instance.StartSceneStop( pauseTime );
		}
	}
}
