/*
 * Moves the automatic battle camera to the owning character's target point, but only in Game
 * battle mode. The point is shifted by focusOffset, rotated into the character's local frame, with
 * x then forced to 0. The camera size comes from focusSize or stays at the current size. Optional
 * steps clear the camera lock first, skip focusing in win-related battle states, and set a new
 * lock time afterwards.
 */
using UnityEngine;

/// <summary>
/// Old!!
/// スキル.カメラをフォーカスさせる
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Camera/BriterenSkillCameraFocusElement")]
public class BriterenSkillCameraFocusElement : BriterenSkillBaseElement2
{
	public float focusSize;
	public Vector3 focusOffset;
	public bool ignoreCameraLockCheck;
	public bool ignoreBattleWin;
	public float cameraLockTime;
	public float focusHokanTime = 0.5f;

	public override void RunElement ()
	{
		if (onceFlag) {
			return;	// 発動済み
		}
		if (recoveryFlag) {
			return;	// 戻りタイミング？
		}
		
		adjustCamera ();
	}
	
	private void adjustCamera ()
	{
		NorvaLixManager	battleManager	= NorvaLixManager.Instance;
		
		if (battleManager == null) {
			// バトル中ではない
			return;
			
		} else {
			// Outside Game mode this does nothing; this version has no preview override.
			if (battleManager.battleMode != NorvaLixManager.BattleMode.Game) {
				// Main以外ではカウントを進めないように
				return;
			}
			
			
			if (parentBattleController == null) {
				// 親のバトルコントローラーがいない
				return;
				
			} else {
				if (ignoreCameraLockCheck) {
					// カメラロックを無視する場合は、状態にかかわらずロックを解除
					battleManager.GetCameraScr().ResetAutoCameraLockTime();
				}
				
				// WinGUI falls through to the focus, as do states not listed; the other listed
				// states return.
				if (ignoreBattleWin) {
					switch (NorvaLixManager.Instance.battleState) {
					case NorvaLixManager.BattleState.WinGUI:
						break;
						
					case NorvaLixManager.BattleState.NextWave:
					case NorvaLixManager.BattleState.SelectExWave:
					case NorvaLixManager.BattleState.SelectPayWave:
					case NorvaLixManager.BattleState.Win:
					case NorvaLixManager.BattleState.Lose:
						return;	// 勝利状態なので反映しない
					}
				}
				
				Vector3	targetPos	= parentBattleController.GetTargetPoint();
				Vector3	offset		= parentBattleController.myTransform.TransformDirection(focusOffset);
				targetPos			+= offset;
				// Zeroing x keeps the camera target on the y-z plane whatever the offset.
				targetPos.x			= 0;
				
				float	focusDist		= battleManager.GetCameraScr().GetNowCameraSize();
				// Sizes below 0.01, including 0 and negatives, keep the current camera size.
				if (focusSize >= 0.01f) {
					focusDist	= focusSize;
				}
				
				// Negative times are clamped to 0.
				float	hokanTime	= Mathf.Max (focusHokanTime, 0);
				battleManager.GetCameraScr().SetAutoCameraToPosition (targetPos, focusDist, hokanTime, false, false);
				
				// Applied after focusing; 0 or less sets no lock.
				if (cameraLockTime > 0) {
					battleManager.GetCameraScr().SetAutoCameraLockTime (cameraLockTime);
				}
			}
		}
	}
}
