using UnityEngine;
using System.Collections;

/// <summary>
/// キャラクター回転エレメント.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillCharacterRotationElement")]

public class BriterenSkillCharacterRotationElement : BriterenSkillBaseElement2 {

	/// <summary>
	/// 回転指示方法.
	/// </summary>
	public enum RotationType {

		/// <summary>
		/// 3軸.
		/// </summary>
		ThreeAxis = 0,

		/// <summary>
		/// 1軸.
		/// </summary>
		OneParam = 1,

		/// <summary>
		/// 座標指定.
		/// </summary>
		PositionSpecified = 2,
	};

	/// <summary>
	/// 回転指示方法.
	/// </summary>
	public RotationType rotationType = RotationType.PositionSpecified;

	/// <summary>
	/// 回転軸（1軸制御用）.
	/// </summary>
	public Vector3 axis = Vector3.zero;

	/// <summary>
	/// 角度（3軸制御用）.
	/// </summary>
	public Vector3 vectorAngle = Vector3.zero;

	/// <summary>
	/// 初期角度指定.
	/// </summary>
	public Vector3 StartRotation = Vector3.zero;

	/// <summary>
	/// 終了角度指定.
	/// </summary>
	public Vector3 EndRotation = Vector3.zero;

	/// <summary>
	/// 回転座標設定.
	/// </summary>
	public Space space = Space.Self;

	/// <summary>
	/// 回転角度（1軸制御用）.
	/// </summary>
	public float angle;

	/// <summary>
	/// 処理スタイル：なし elementTime内で指定した角度へ単純回転する.
	/// </summary>
	public enum Style {

		/// <summary>
		/// 一度だけ実行.
		/// </summary>
		Once = 0,

		/// <summary>
		/// ループ.
		/// </summary>
		Loop = 1,
		
		/// <summary>
		/// 往復.
		/// </summary>
		PingPong = 2,
		
		/// <summary>
		/// 一往復実行
		/// </summary>
		OncePingPong = 3,
	};

	/// <summary>
	/// 処理スタイル.
	/// </summary>
	public Style style;

	/// <summary>
	/// 移動方法.
	/// </summary>
	public enum Method {

		/// <summary>
		/// 等速.
		/// </summary>
		Linear = 0,
		
		/// <summary>
		/// 最初が遅く徐々に加速.
		/// </summary>
		EaseIn = 1,

		/// <summary>
		/// 終盤が遅く徐々に減速.
		/// </summary>
		EaseOut = 2,

		/// <summary>
		/// ゆっくり始まり、途中加速して、ゆっくり終わる.
		/// </summary>
		EaseInOut = 3,
	};
	
	/// <summary>
	/// 移動方法.
	/// </summary>
	public Method method;
	
	/// <summary>
	/// 初期状態の角度.
	/// </summary>
	private Quaternion StartQuaternion;

	/// <summary>
	/// 終了状態の角度.
	/// </summary>
	private Quaternion EndQuaternion;

	/// <summary>
	/// 移動状態
	/// </summary>
	private enum MovingMode {

		/// <summary>
		/// 停止.
		/// </summary>
		None = 0,

		/// <summary>
		/// 移動1.
		/// </summary>
		Move1 = 1,

		/// <summary>
		/// 止.
		/// </summary>
		Stop = 2,

		/// <summary>
		/// 移動2
		/// </summary>
		Move2 = 3,
	};

	/// <summary>
	/// 移動秒数.
	/// </summary>
	public float RotationTime;
	
	/// <summary>
	/// 停止秒数.
	/// </summary>
	public float StopTime;
	
	/// <summary>
	/// 経過時間.
	/// </summary>
	private float nowMoveTime;
	
	/// <summary>
	/// 移動状態.
	/// </summary>
	private MovingMode nowMode;
	
	/// <summary>
	/// Flips each time a PingPong pause ends. False sends the next leg to Move2 (back to start),
	/// true sends it to Move1 (forward again).
	/// </summary>
	private bool PingPongState;

	/// <summary>
	/// 初期値を更新するフラグ.
	/// </summary>
	public bool UpdateInitialPosition;

	/// <summary>
	/// セットアップ.
	/// </summary>
	public override void SetupElement() {

		// Elements resumed by recovery skip setup entirely, so they never touch the rotation or
		// the collider hit flag.
		if(recoveryFlag == true) {
			
			return;
		}

		// 既に実行されているなら何もしません
		if(onceFlag == true) {
			
			return;
		}
		
		// 親スキルマネージャがなければ返します
		if(parentSkillManagerScr == null) {
			
			return;
		}
		
		// スキル初期化
		InitSkill();
		
		// コライダー当たりを無効化してあげる.
		parentBattleController.SetColliderHit(false);
		
		// Timer and mode are reset so every setup starts the forward leg from zero.
		nowMoveTime = 0;
		nowMode = MovingMode.Move1;
		PingPongState = false;
	}

	/// <summary>
	/// スキル初期化.
	/// </summary>
	private void InitSkill() {

		// The transform is turned to the end pose only to read EndQuaternion, then restored before
		// returning, all within this one call.
		Transform myTransform = parentSkillManagerScr.myTransform;
		
		// 初期状態を記録
		// 0,0,0を指定したときは最初に座標指定がないと0度ではなく0なので、最初に0になるように調整
		if(UpdateInitialPosition == false) {
			// With UpdateInitialPosition false, StartRotation overrides the current pose. With it
			// true, whatever pose the character has now becomes the start.
			myTransform.localEulerAngles = StartRotation;
		}
		
		// 初期状態を記録
		StartQuaternion = myTransform.localRotation;
		
		// クォータニオンを移動位置へ回転して
		if(rotationType == RotationType.OneParam) {
			
			// OneParam and ThreeAxis rotate relative to the start pose, while PositionSpecified
			// sets an absolute local angle.
			myTransform.Rotate(axis, angle, space);
			
		} else if(rotationType == RotationType.ThreeAxis) {
			
			myTransform.Rotate(vectorAngle.x, vectorAngle.y, vectorAngle.z, space);
			
		} else if(rotationType == RotationType.PositionSpecified) {
			
			myTransform.localEulerAngles = EndRotation;
		}
		
		// 終了状態を記録
		EndQuaternion = myTransform.localRotation;
		
		// 元の状態へ戻してあげる
		myTransform.localRotation = StartQuaternion;
	}

	/// <summary>
	/// ストップ.
	/// </summary>
	public override void StopElement() {

		// モードを停止状態にして
		nowMode = MovingMode.None;

		// 処理を停止します
		StopCoroutine("runMoveRotatoin");
	}

	/// <summary>
	/// エンド.
	/// </summary>
	public override void EndElement() {
		
		// モードを停止状態にして
		nowMode = MovingMode.None;

		// 処理を停止します
		StopCoroutine("runMoveRotatoin");
	}

	/// <summary>
	/// キャラクター回転エレメントの実行
	/// </summary>
	public override void RunElement() {
		
		// 実行中処理を停止します
		StopCoroutine("runMoveRotatoin");

		// The running coroutine is stopped first, so repeated RunElement calls never leave two
		// coroutines driving the same transform.
		if(recoveryFlag == true) {
			
			return;
		}
		
		// エンドフラグが立ち上がっていたら回転処理を停止します
		if(GetEndFlag() == true) {

			nowMode = MovingMode.None;
		}
		
		// 停止状態なら何もしません
		if(nowMode == MovingMode.None) {

			return;
		}

		if(parentSkillManagerScr == null) {

			return;
		}

		// During hit stop the coroutine stays stopped, so the rotation pauses and resumes from
		// nowMoveTime on a later RunElement.
		if(parentSkillManagerScr.IsHitStop () == true) {
			return;
		}
		
		StartCoroutine("runMoveRotatoin");
	}
	
	/// <summary>
	/// Phases: Move1 -&gt; Stop -&gt; (Loop: Move1 | PingPong: Move2/Move1 alternately |
	/// OncePingPong: Move2 -&gt; end). Only Once and OncePingPong turn collider hit back on; Loop
	/// and PingPong leave it off.
	/// </summary>
	private IEnumerator runMoveRotatoin () {
		
		Transform t = parentSkillManagerScr.GetTransform();
		
		while(true) {
			
			bool end = false;
			
			if(nowMode == MovingMode.Move1 ||
			   nowMode == MovingMode.Move2) {
				
				end = move(t);
				
			} else if(nowMode == MovingMode.Stop) {
				
				end = stop(t);
			}

			if(end == true) {
				
				// The timer restarts on every phase change, so each leg and each pause measures
				// its own duration.
				nowMoveTime = 0;
				
				// 終了
				if(nowMode == MovingMode.Move1) {
					
					// Snaps to the exact end pose so frame-step error does not build up over
					// loops.
					t.localRotation = EndQuaternion;
					
					if(style == Style.Once) {
						
						nowMode = MovingMode.None;
						
						// 終了したのでコライダー当たりを有効にしてあげる
						parentBattleController.SetColliderHit(true);
						
						yield break;
						
					} else if(style == Style.Loop ||
					          style == Style.PingPong ||
					          style == Style.OncePingPong) {
						
						nowMode = MovingMode.Stop;
					}
					
				} else if(nowMode == MovingMode.Stop) {
					
					if(style == Style.Loop) {
						
						nowMode = MovingMode.Move1;
						// Loop jumps back to the start pose instead of rotating back.
						t.localRotation = StartQuaternion;
						
					} else if(style == Style.PingPong) {
						
						if(PingPongState == true) {
							
							PingPongState = false;
							nowMode = MovingMode.Move1;
							
						} else {
							
							PingPongState = true;
							nowMode = MovingMode.Move2;
						}
						
					} else if(style == Style.OncePingPong) {
						
						nowMode = MovingMode.Move2;
					}
					
				} else if(nowMode == MovingMode.Move2) {
					
					t.localRotation = StartQuaternion;
					
					if(style == Style.PingPong) {
						
						nowMode = MovingMode.Stop;
						
					} else if(style == Style.OncePingPong) {
						
						nowMode = MovingMode.None;

						// 終了したのでコライダー当たりを有効にしてあげる
						parentBattleController.SetColliderHit(true);
						
						yield break;
					}
				}
			}
			
			// One step per frame, timed with Time.deltaTime.
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// 停止.
	/// </summary>
	/// <returns>終了したならtrue.</returns>
	private bool stop (Transform tran) {
		
		nowMoveTime += Time.deltaTime;
		
		// A StopTime of zero or less ends the pause on its first frame.
		if(nowMoveTime >= StopTime) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// 移動.
	/// </summary>
	/// <returns>終了したならtrue.</returns>
	private bool move (Transform tran) {
		
		nowMoveTime += Time.deltaTime;
		
		// 移動率
		float rate = Mathf.Clamp01(nowMoveTime / RotationTime);
		
		float pStart = 0;
		float pEnd = 0;
		float shapableComplete = 0;
		
		if(method == Method.Linear) {

			// 比例
			shapableComplete = rate;
			
		} else if(method == Method.EaseIn) {

			// 二次関数で処理
			shapableComplete = rate * rate;
			
		} else if(method == Method.EaseOut) {
			
			// 二次関数で処理
			shapableComplete = rate * (2.0f - rate); 

		} else if(method == Method.EaseInOut) {
			
			// EaseInOut
			shapableComplete = rate * rate * (3.0f - 2.0f * rate); 
		}

		// 位置を移動する
		pEnd = (1 - shapableComplete) * pStart + shapableComplete * 1;
		
		// 回転処理
		if(nowMode == MovingMode.Move1) {
			// pStart is always 0, so pEnd equals shapableComplete.
			tran.localRotation = Quaternion.Slerp(StartQuaternion, EndQuaternion, pEnd);
			
		} else if(nowMode == MovingMode.Move2) {
			// Move2 runs the same curve from the end pose back to the start pose.
			tran.localRotation = Quaternion.Slerp(EndQuaternion, StartQuaternion, pEnd);
		}
		
		// 目的地についたら
		if(rate > 0.999f) {
			
			// The 0.999 threshold finishes the leg despite float rounding.
			return true;
		}
		
		return false;
	}
}
