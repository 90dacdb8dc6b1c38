/*
 * Switches the battle camera when the element runs. An empty cameraName resets to the default
 * battle camera. Otherwise the named camera is looked up on the owning battle controller and set
 * as the battle camera. Before that, the main camera's viewport rect and depth can be copied onto
 * it. Its Animation is started if one is attached but disabled and not set to play automatically.
 */
using UnityEngine;

/// <summary>
/// スキル.カメラを切り替える
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Camera/BriterenSkillCameraElement2")]
public class BriterenSkillCameraElement2 : BriterenSkillBaseElement2
{
	public string cameraName;
	
	/// <summary>
	/// Camera_01などのシーンに1個しかないカメラへの切り替えに使用する為、
	/// ターゲットカメラのViewportをメインカメラの設定で置き換える
	/// </summary>
	[SerializeField]
	private bool useMainCameraSetting;

	public override void RunElement ()
	{
		if (onceFlag) {
			return;	// 発動済み
		}
		if (recoveryFlag) {
			return;	// 戻りタイミング？
		}
		
		if (NorvaLixManager.Instance) {
			if (string.IsNullOrEmpty (cameraName)) {
				NorvaLixManager.Instance.ResetBattleCamera (true);
				
			} else if (parentSkillManagerScr) {
				NorvaLixController2	targetBC	= parentSkillManagerScr.GetBattleController ();
				if (targetBC) {
					Camera	searchCam	= targetBC.SearchCamera( cameraName );

					if ( searchCam != null && useMainCameraSetting )
					{
						// 射影領域及びDepthを更新する
						searchCam.rect = NorvaLixManager.Instance.mainBattleCamera.rect;
						searchCam.depth = NorvaLixManager.Instance.mainBattleCamera.depth;
					}

					// Called even when the search found nothing, so searchCam may be null here.
					NorvaLixManager.Instance.SetBattleCamera( searchCam, true );

					// カメラアニメが存在して非アクティブならアクティブにして再生
					if ( searchCam )
					{
						Animation cameraAnim = searchCam.GetComponent<Animation>();
						if ( cameraAnim && cameraAnim.enabled == false && cameraAnim.playAutomatically == false )
						{
							cameraAnim.enabled = true;
							cameraAnim.Play();
						}
					}
				}
			}
		}
	}
}
