/*
 * While the element runs, switches the battle to a camera found by name on the owning battle
 * controller and hides the UI, 2D battle and wave-stage particle cameras; EndElement undoes all of
 * it. An empty cameraName only resets the battle camera.
 */
using UnityEngine;

// プリンセスのスキル中のカメラを切り替える
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Camera/BriterenSkillPrincessSkillCameraElement2")]
public class BriterenSkillPrincessSkillCameraElement2 : BriterenSkillBaseElement2
{
	public string cameraName;		// カメラの名前
	public string playAnimationName;	// 再生するアニメーション
	public WrapMode wrapMode;		// ループするかしないか

	[SerializeField]
	private bool useMainCameraSetting = false;	// カメラのコンポーネントのViewport RectやDepthをメインカメラに合わせるか

	// エレメント実行時の処理
	public override void RunElement()
	{
		if (onceFlag) {
			return;
		}
		if (recoveryFlag) {
			return;
		}

		if (NorvaLixManager.Instance) {
			// Only the reset happens here; the 2D cameras stay visible when the name is empty.
			if (string.IsNullOrEmpty(cameraName))
			{
				// カメラの制限無し
				NorvaLixManager.Instance.ResetBattleCamera(true);
			}
			else if (parentSkillManagerScr)
			{
				NorvaLixController2 btlCtrl = parentSkillManagerScr.GetBattleController();
				if (btlCtrl)
				{
					// カメラを取る
					Camera newCamera = btlCtrl.SearchCamera(cameraName);		// 3Dオブジェクトの配置と位置を調べる
					
					// With useMainCameraSetting, the viewport rect and depth are copied from the
					// main battle camera before the camera is handed over.
					if (newCamera != null && useMainCameraSetting) {
						// Viewport RectやDepthをメインカメラに合わせる
						newCamera.rect = NorvaLixManager.Instance.mainBattleCamera.rect;
						newCamera.depth = NorvaLixManager.Instance.mainBattleCamera.depth;
					}

					// カメラの設定を更新する
					if (NorvaLixManager.Instance != null) {
						NorvaLixManager.Instance.SetBattleCamera(newCamera, true);
					}

					// 2Dカメラの設定変更
					if (GoeSceneManager.Instance != null) {
						GoeSceneManager.Instance.UICamera.enabled = false;
					}
					if (NorvaLixManager.Instance != null) {
						NorvaLixManager.Instance.battle2DCamera.enabled = false;
					}
					BriterenWaveStage waveStage = NorvaLixManager.Instance.GetWaveStageScr();
					if (waveStage != null) {
						waveStage.SetCameraParticleCameraVisible(false);
					}

					if (newCamera)
					{
						// カメラに設定されたアニメーションを実行する
						Animation camAnime = newCamera.GetComponent<Animation>();
						// Playback starts only for an animation that is disabled and not
						// auto-playing. EndElement disables it again, so the next run can start it
						// again.
						if (camAnime && camAnime.enabled == false && camAnime.playAutomatically == false) {	// 自動で再生されないならトリガーで再生
							camAnime.enabled = true;
							camAnime.wrapMode = wrapMode;
							camAnime.Stop();
							camAnime.Play(playAnimationName);
						}
					}
				}
			}
		}
	}

	// エレメント終了時の処理
	public override void EndElement()
	{
		// カメラの設定を更新する
		if (NorvaLixManager.Instance != null) {
			NorvaLixManager.Instance.ResetBattleCamera(true);
		}
		// 2Dカメラの設定変更
		if (GoeSceneManager.Instance != null) {
			GoeSceneManager.Instance.UICamera.enabled = true;
		}
		if (NorvaLixManager.Instance != null) {
			NorvaLixManager.Instance.battle2DCamera.enabled = true;
		}
		BriterenWaveStage waveStage = NorvaLixManager.Instance.GetWaveStageScr();
		if (waveStage != null) {
			waveStage.SetCameraParticleCameraVisible(true);
		}

		// The camera is looked up again by name rather than kept from RunElement.
		NorvaLixController2 btlCtrl = parentSkillManagerScr.GetBattleController();

		// カメラを取る
		Camera cam = btlCtrl.SearchCamera(cameraName);		// 3Dオブジェクトの配置と位置を調べる
		if (cam)
		{
			// カメラに設定されたアニメーションを停止する
			Animation camAnime = cam.GetComponent<Animation>();
			if (camAnime)
			{
				camAnime.enabled = false;
			}
		}
	}
}
