/*
 * Points the automatic battle camera according to focusMode when the element runs. RunElement can
 * stop early when disableIfDead is set and the owner is missing or not running. adjustCamera then
 * applies one mode: a character lock on a node, a framing of all characters, a position around
 * this element, a handover to the owner's AdjustBattleCamera with the matching camera mode, or
 * auto camera off. Around that, ignoreCameraLockCheck clears the lock first, ignoreBattleWin skips
 * focusing in win-related states, and cameraLockTime sets a lock afterwards.
 */
using UnityEngine;

/// <summary>
/// スキル.カメラをフォーカスさせる
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Camera/BriterenSkillCameraFocusElement2")]
public class BriterenSkillCameraFocusElement2 : BriterenSkillBaseElement2
{
	public enum FocusMode
	{
		/// <summary>
		/// None matches no branch in adjustCamera, so only the lock reset and lock time steps take
		/// effect.
		/// </summary>
		None,
		Character,
		AllCharacter,
		CharacterFix,
		MyPosition,
		AllEnemy,
		AllEnemyAndCharacter,
		Off,
		MyPositionLocalOffset,
		CharacterAndTarget,
		CharacterAndFrontAllCharacter,      // プレイヤー全員とターゲットが入るようにカメラを調整する
		CharacterAndFrontAllEnemys,         // エネミー全員とターゲットが入るようにカメラを調整する
		CharacterAndFrontAllPlayers,        // プレイヤー全員とターゲットが入るようにカメラを調整する
		Target,
        MyPositionLocalOffsetSkillScale, // Avatar角度込みのローカルポジションを、SkillPoolManager.scaleの値で補正した値をLocalOffsetにする (MyPositionLocalOffset -> Scale補正 -> MyPositionに加算)
        MyPositionLocalOffsetModelScale, // Avatar角度込みのローカルポジションを、ModelsScaleManagerのスケールで補正した値をLocalOffsetにする (MyPositionLocalOffset -> Scale補正 -> MyPositionに加算)
	}
	
	public FocusMode		focusMode				= FocusMode.None;
	public string			focusNodeName			= null;
	/// <summary>
	/// In the position modes, a value above 1 sets the size, a value below 0 acts as a minimum
	/// size, and 0 to 1 keeps the current size. The other modes receive it as given.
	/// </summary>
	public float			focusSize				= 0;
	public bool				focusDoughnut			= false;
	public float			focusSizeByDoughnut		= 0;
	public Vector3			focusOffset;
	public bool				freeY					= false;
	public bool				limitOff				= false;
	public Goe2DCameraController.EndLimitMode	endLimitMode = Goe2DCameraController.EndLimitMode.Normal;
	public bool				ignoreCameraLockCheck	= false;
	public bool				ignoreBattleWin			= false;
	public bool				disableIfDead			= false;
	/// <summary>
	/// Lets the element run outside Game battle mode, and is also passed on to AdjustBattleCamera.
	/// </summary>
	public bool				enablePreView			= false;
	public float			cameraLockTime			= 0;
	public float			focusHokanTime			= 0.5f;

	
	public override void RunElement ()
	{
		if (onceFlag) {
			return;	// 発動済み
		}
		if (recoveryFlag) {
			return;	// 戻りタイミング？
		}
		
		if (disableIfDead) {
			if (parentBattleController == null) {
				return;
			} else {
				if (!parentBattleController.IsRunning()) {
					return;
				}
			}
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
			// enablePreView lets the focus run outside Game mode and is also passed through to
			// AdjustBattleCamera.
			if (battleManager.battleMode != NorvaLixManager.BattleMode.Game && !enablePreView) {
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
				
				// Negative times are clamped to 0; the same value is used by every mode below.
				float	hokanTime	= Mathf.Max (focusHokanTime, 0);
				
				if (focusMode == FocusMode.Character || focusMode == FocusMode.CharacterFix) {
					GameObject	target	= null;
					
					// With no node name, the controller's target transform is used. A name that
					// GetNode cannot find ends the method, which skips the lock time too.
					if (string.IsNullOrEmpty (focusNodeName)) {
						target	= parentBattleController.GetTargetTransform().gameObject;
					} else {
						Transform	searchNode	= parentBattleController.GetAvatar().GetNode (focusNodeName);
						if (searchNode == null) {
							return;	// 指定のトランスフォームが見つからなかった
						}
						
						target	= searchNode.gameObject;
					}

					// CharacterFix differs from Character only by this flag.
					bool	fixFlag	= ( focusMode == FocusMode.CharacterFix );
					battleManager.GetCameraScr().SetAutoCameraToCharacterLock( target,
																			   5.0f, // 元処理が暫定の5やった
																			   hokanTime,
																			   hokanTime,
																			   fixFlag,
																			   focusSize,
																			   freeY,
																			   limitOff,
																			   endLimitMode );
				
				} else if (focusMode == FocusMode.AllCharacter) {
					Transform	playerBaseTransform	= parentBattleController.GetTransform();
					battleManager.GetCameraScr().SetAutoCameraToAllCharacter (hokanTime, playerBaseTransform, focusSize, freeY, limitOff, endLimitMode);
					
				} else if (focusMode == FocusMode.MyPosition || focusMode == FocusMode.MyPositionLocalOffset ||
						   focusMode == FocusMode.MyPositionLocalOffsetSkillScale ||
						   focusMode == FocusMode.MyPositionLocalOffsetModelScale)
                {
					Vector3	targetPos	= myTransform.position;
					// MyPosition adds focusOffset in world axes; the other three modes first
					// rotate it by this element's transform and strip its x part.
					if (focusMode == FocusMode.MyPosition) {
						targetPos	+= focusOffset;
					} else {
						Vector3	offset	= myTransform.TransformDirection(focusOffset);
						offset.x		= 0;	// カメラ用の補正なので、横方向の影響を除去する

						// The two scale modes multiply the rotated offset by the skill manager's
						// skill scale or model scale before it is added.
						if ( focusMode == FocusMode.MyPositionLocalOffsetSkillScale )
						{
							//SkillManager所属しているスキルスケールによる補正
							offset			*= parentSkillManagerScr.GetSkillScale();
						}
						else if ( focusMode == FocusMode.MyPositionLocalOffsetModelScale )
						{
							//ModelsScaleManagerによる補正
							offset			*= parentSkillManagerScr.GetModelScale();
						}
						targetPos		+= offset;
					}

					// x is zeroed in every position mode, so an x offset has no effect even in
					// MyPosition.
					targetPos.x	= 0;
					if (focusSize > 1.0f) {
						battleManager.GetCameraScr().setAutoCameraToPosition (targetPos, adjustFocusSize(focusSize), hokanTime, false, false, freeY, limitOff, endLimitMode);
					} else if (focusSize < 0.0f) {
						float	cameraSize	= battleManager.GetCameraScr().GetNowCameraSize();
						if (-focusSize < cameraSize) {
							battleManager.GetCameraScr().SetAutoCameraToPosition(targetPos, hokanTime, freeY, limitOff, endLimitMode);
						} else {
							battleManager.GetCameraScr().setAutoCameraToPosition (targetPos, -adjustFocusSize(focusSize), hokanTime, false, false, freeY, limitOff, endLimitMode);
						}
					} else {
						battleManager.GetCameraScr().SetAutoCameraToPosition(targetPos, hokanTime, freeY, limitOff, endLimitMode);
					}
				
				} else if (focusMode == FocusMode.AllEnemy) {
					// The remaining modes, apart from Off, pass the matching
					// NorvaLixCameraFocusInfo mode to the owner's AdjustBattleCamera with the same
					// time, size and limit settings.
					parentBattleController.AdjustBattleCamera (NorvaLixCameraFocusInfo.CameraMode.AllEnemy, hokanTime, focusSize, null, freeY, limitOff, endLimitMode, enablePreView);
					
				} else if (focusMode == FocusMode.AllEnemyAndCharacter) {
					parentBattleController.AdjustBattleCamera (NorvaLixCameraFocusInfo.CameraMode.AllEnemyAndCharacter, hokanTime, focusSize, null, freeY, limitOff, endLimitMode, enablePreView);
					
				} else if (focusMode == FocusMode.Off) {
					battleManager.GetCameraScr().setAutoCameraNone ();
				
				} else if (focusMode == FocusMode.CharacterAndTarget) {
					parentBattleController.AdjustBattleCamera (NorvaLixCameraFocusInfo.CameraMode.CharacterAndTarget, hokanTime, focusSize, null, freeY, limitOff, endLimitMode, enablePreView);

				} else if (focusMode == FocusMode.CharacterAndFrontAllCharacter) {
					parentBattleController.AdjustBattleCamera (NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllCharacter, hokanTime, focusSize, null, freeY, limitOff, endLimitMode, enablePreView);

				} else if (focusMode == FocusMode.CharacterAndFrontAllEnemys) {
					parentBattleController.AdjustBattleCamera (NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllEnemys, hokanTime, focusSize, null, freeY, limitOff, endLimitMode, enablePreView);

				} else if (focusMode == FocusMode.CharacterAndFrontAllPlayers) {
					parentBattleController.AdjustBattleCamera (NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllPlayers, hokanTime, focusSize, null, freeY, limitOff, endLimitMode, enablePreView);

				} else if (focusMode == FocusMode.Target) {
					parentBattleController.AdjustBattleCamera (NorvaLixCameraFocusInfo.CameraMode.Target, hokanTime, focusSize, null, freeY, limitOff, endLimitMode, enablePreView);
				}
				
				if (cameraLockTime > 0) {
					battleManager.GetCameraScr().SetAutoCameraLockTime (cameraLockTime);
				}
			}
		}
	}
	
	/// <summary>
	/// Used only by the position modes. Returns focusSizeByDoughnut when focusDoughnut is set and
	/// the owner is a BriterenPlayerBattleController2 whose CheckPowerUpSweets is true; otherwise
	/// the given size is returned unchanged.
	/// </summary>
	private float adjustFocusSize(float focusSize)
	{
		if (focusDoughnut && parentBattleController != null) {
			BriterenPlayerBattleController2	player	= parentBattleController as BriterenPlayerBattleController2;
			if (player != null) {
				if (player.CheckPowerUpSweets())	return	focusSizeByDoughnut;
			}
		}
		return	focusSize;
	}
	
}
