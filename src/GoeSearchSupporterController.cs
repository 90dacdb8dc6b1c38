/*
 * Drives an idle animation for the search pet. SetSearchSupporterData fixes the origin, radius,
 * base facing and battle controller. StartSearchSupporterController then starts
 * DecisionNextAction, which waits one second and picks a random action: either a three-second wait
 * coroutine, or state that Update advances each frame. Every per-frame action ends in
 * InitSupporterForFinAction, which restores the base facing at the resting position and restarts
 * the decision coroutine. A pending win motion takes precedence in Update until the controller's
 * skill interval ends.
 */
using UnityEngine;
using System.Collections;

public class GoeSearchSupporterController : MonoBehaviour
{
	/// <summary>
	/// Move distance bounds; SetSearchSupporterData replaces MaxRadius with the search point's
	/// Radius.
	/// </summary>
	private int MinRadius = 1;
	private int MaxRadius = 200;
	private Vector3 OriginPosition;
	private Vector3 NowPosition;
	private Vector3 NextPosition;
	private Vector3 OriginAngle;
	private float startTime;
	private float PreSupporterY;
	private float NowSupporterY;
	private float EndSupporterY;
	private float JumpForce;
	/// <summary>
	/// Rotation sign: -1 for the right-hand actions and 1 for the left-hand ones; TurnAroundAction
	/// flips it for the return half.
	/// </summary>
	private int Keiisuu = 1;
	private bool Return;
	private bool isWinMotion;
	private bool ActionOK;

	public GoeStageSelectManager sManager;
	private GoePetBattleController PBC;
	public bool DebugSearchSupporter;

	private enum ACTION_TYPE{
		WAIT				= 0,
		MOVE				= 1,
		JUMP				= 2,
		ROTATION_R,
		ROTATION_L,
		TURN_AROUND_R,
		TURN_AROUND_L,
	    MAX
	}
	
	/// <summary>
	/// The action Update advances; WAIT needs no per-frame work because the wait coroutine owns its
	/// timing.
	/// </summary>
	private ACTION_TYPE ActionType;

	// アクションタイプの番号がランダムで取得されるのでランダム値を設定
	public int[] RandomValue = new int[]
	{
		 (int)ACTION_TYPE.WAIT,
		 (int)ACTION_TYPE.WAIT,
		 (int)ACTION_TYPE.MOVE,
		 (int)ACTION_TYPE.MOVE,
		 (int)ACTION_TYPE.JUMP,
		 (int)ACTION_TYPE.JUMP,
		 (int)ACTION_TYPE.ROTATION_R,
		 (int)ACTION_TYPE.ROTATION_R,
		 (int)ACTION_TYPE.ROTATION_L,
		 (int)ACTION_TYPE.ROTATION_L,
		 (int)ACTION_TYPE.TURN_AROUND_R,
		 (int)ACTION_TYPE.TURN_AROUND_R,
		 (int)ACTION_TYPE.TURN_AROUND_L,
		 (int)ACTION_TYPE.TURN_AROUND_L
	};

	public int DebugSupporterID = 2502000;
	public int DebugMapID = 2520000;

	/// <summary> サポーターを作る時の中心を決める </summary>
	public void SetSearchSupporterData(GoeSearchPoint origin, GoePetBattleController pbc)
	{
		OriginPosition = origin.gameObject.transform.localPosition;
		NowPosition = OriginPosition;
		NextPosition = OriginPosition;
		// Base facing that every finished action restores; SearchPet must already exist here.
		OriginAngle = sManager.SearchPet.transform.eulerAngles;
		MaxRadius = origin.Radius;
		PBC = pbc;
	}

	/// <summary> 動かし始める </summary>
	public void StartSearchSupporterController()
	{
		// サポーターが動いていた時は止める
		StopSearchSupporterController();

		if(sManager.SearchPet != null)
		{
			ActionOK = true;
		}
		else
		{
			ActionOK = false;
		}

		if(ActionOK)
			StartCoroutine("DecisionNextAction");
	}

	/// <summary> 動きを止める </summary>
	public void StopSearchSupporterController()
	{
		ActionOK = false;
		ActionType = ACTION_TYPE.WAIT;
		// PBC is null until SetSearchSupporterData runs, so the stop also works before setup.
		if( PBC != null )
		{
			PBC.StopSkillAnimation(true);
			PBC.StopSkill();
		}
		// Unity's string StopCoroutine only ends coroutines started by name, which is why every
		// StartCoroutine here passes the method name.
		StopCoroutine("DecisionNextAction");
		StopCoroutine("WaitAction");
	}

	/// <summary> 次に行うアクションの決定・開始 </summary>
	private IEnumerator DecisionNextAction()
	{
		yield return new WaitForSeconds(1f);

		// The integer Random.Range excludes its upper bound, so val is 0 to Length-1. Each of the
		// seven actions appears twice in the default table, giving each a 1-in-7 chance.
		int val = Random.Range(0, RandomValue.Length);
		if(val >= RandomValue.Length) val = 0;
		// An out-of-range entry falls back to index 0, the WAIT slot of the default table.
		if(RandomValue[val] >= (int)ACTION_TYPE.MAX) val = (int)ACTION_TYPE.WAIT;

		ActionType = (ACTION_TYPE)RandomValue[val];

		switch( ActionType )
		{
		// Only WAIT chains itself here; the other cases prime state that Update advances.
		case ACTION_TYPE.WAIT:
			StartCoroutine("WaitAction");
			break;
		case ACTION_TYPE.MOVE:
			GetNextPosition();
			break;
		case ACTION_TYPE.JUMP:
			StartJump();
			break;
		case ACTION_TYPE.ROTATION_R:
			StartRotationOrAroundTurn(true);
			break;
		case ACTION_TYPE.ROTATION_L:
			StartRotationOrAroundTurn(false);
			break;
		case ACTION_TYPE.TURN_AROUND_R:
			StartRotationOrAroundTurn(true);
			break;
		case ACTION_TYPE.TURN_AROUND_L:
			StartRotationOrAroundTurn(false);
			break;
		}
	}

	/// <summary> 待機モーション </summary>
	private IEnumerator WaitAction()
	{
		// 待機モーションだったら３秒後に次のアクションを選択
		yield return new WaitForSeconds(3f);

		StartCoroutine("DecisionNextAction");
	}

	/// <summary> 移動先を計算 </summary>
	private void GetNextPosition()
	{
		// Distance is 1 to MaxRadius inclusive, and the angle is a whole degree from 0 to 359.
		int radius = Random.Range(MinRadius,MaxRadius + 1);
		int angle = Random.Range (0, 360);
		Vector3 pos = GetPosition(angle, radius);

		// Example: radius 100 at angle 90 gives origin + (0, 100), with the origin's z kept.
		NextPosition = new Vector3(OriginPosition.x + pos.x, OriginPosition.y + pos.y, OriginPosition.z);

		// 移動する方向に回転
		Vector3 angles = new Vector3(OriginAngle.x, OriginAngle.y, OriginAngle.z);
		// 右上
		if(NowPosition.x < NextPosition.x && NowPosition.y < NextPosition.y)
		{
			angles.y -= 135f;
		}
		// 右下
		else if(NowPosition.x < NextPosition.x && NowPosition.y > NextPosition.y)
		{
			angles.y -= 45f;
		}
		// 左上
		else if(NowPosition.x > NextPosition.x && NowPosition.y < NextPosition.y)
		{
			angles.y += 135f;
		}
		// 左下
		else if(NowPosition.x > NextPosition.x && NowPosition.y > NextPosition.y)
		{
			angles.y += 45f;
		}

		// If x or y does not change, none of the four branches applies and the pet faces the base
		// yaw plus the move adjustment. PBC must be set by this point.
		sManager.SearchPet.transform.eulerAngles = angles + PBC.MoveAdjustAngle;

		// Clock for GetRate; MoveAction interpolates over 2 s from here.
		startTime = Time.timeSinceLevelLoad;

		// サポーターのモーション
		PBC.GoMoveSkillForSearch();
	}

	/// <summary> 角度、半径から座標を求める </summary>
	private Vector3 GetPosition(float angle, float radius)
	{
		float _x = Mathf.Cos(angle * Mathf.Deg2Rad) * radius;
		float _y = Mathf.Sin(angle * Mathf.Deg2Rad) * radius;
		return new Vector3(_x,_y,0.0f);
	}

	/// <summary> 回転処理時の向きを決める </summary>
	private void StartRotationOrAroundTurn(bool _r)
	{
		// Both rotation kinds share this setup; Update picks the full spin or the turn-around from
		// ActionType.
		startTime = Time.timeSinceLevelLoad;

		if (_r)
		{
			Keiisuu = -1;
		}
		else
		{
			Keiisuu = 1;
		}
		Return = false;
	}

	/// <summary> ジャンプアクション開始 </summary>
	private void StartJump()
	{
		PreSupporterY = sManager.SearchPet.transform.localPosition.y;
		// Starting one unit below gives a downward step of 1, so with JumpForce 10 the first frame
		// rises 9. After that JumpForce is -1 and each step shrinks by 1. From y 0 the path is 8,
		// 16, 23 … 44, 44 … 8, -1, and the following frame finishes. Timing is per frame, not per
		// second.
		NowSupporterY = PreSupporterY - 1f;
		EndSupporterY = PreSupporterY;
		JumpForce = 10.0f;
	}

	#region tap action
	/// <summary> サポーターをタップしたときの反応 </summary>
	private void TapSearchSupporter()
	{
		// ジャンプ中は効かない
		if(ActionType == ACTION_TYPE.JUMP) return;
		// 勝利アクション時は効かない
		if(isWinMotion) return;

		// サポーターのモーション
		PBC.StopSkillAnimation(true);
		PBC.StopSkill();

		// 移動中に止める
		StopCoroutine("DecisionNextAction");
		StopCoroutine("WaitAction");

		// The current spot becomes both ends, so finishing the win motion leaves the pet where it
		// was tapped.
		NowPosition = sManager.SearchPet.transform.localPosition;
		NextPosition = NowPosition;
		ActionType = ACTION_TYPE.WAIT;
		sManager.SearchPet.transform.eulerAngles = PBC.WinAdjustAngle;
		UseWinSkill ();
		isWinMotion = true;
	}

	/// <summary>
	/// 勝利スキルの取得・設定
	/// 亜種は 0 番目をとり、 0 番目がない場合はあきらめて、通常の勝利スキルを使う
	/// </summary>
	private void UseWinSkill()
	{
		if (PBC == null) {
			return;
		}

		if (PBC.eventSkillNames != null && PBC.eventSkillNames.Length > 0) {
			// 亜種は親の関数 GoDirectSkill を使い、それ以外は子の関数 GoWinSkill を使う
			PBC.GoDirectSkill (PBC.eventSkillNames [0]);
		} else {
			// 亜種でない場合は既存処理：勝利モーション
			PBC.GoWinSkill ();
		}
	}
	#endregion

	#region rotation
	/// <summary> 回転 </summary>
	private void RotationSupporter(int max, float rate, float hosei)
	{
		Vector3 ang = sManager.SearchPet.transform.eulerAngles;
		// Yaw is set from OriginAngle each frame, not accumulated: max -360 at rate 0.5 gives base
		// -180.
		ang.y = OriginAngle.y + Mathf.Lerp(0, max, rate) + hosei;
		sManager.SearchPet.transform.eulerAngles = ang;
	}

	/// <summary> 回転（Eease_out）</summary>
	private void RotationSupporter(int start, int end, float rate)
	{
		Vector3 ang = sManager.SearchPet.transform.eulerAngles;
		// With start 0 and end 180, rate 0.5 gives 168.75, so most of the turn happens early.
		ang.y = OriginAngle.y + QuarticEase_out(rate, start, end);
		sManager.SearchPet.transform.eulerAngles = ang;
	}
	#endregion

	#region action end
	/// <summary> アクション終了時の初期化 </summary>
	private void InitSupporterForFinAction()
	{
		// For anything but a move, NextPosition already equals NowPosition, so the pet returns to
		// its resting spot; a jump's height is undone this way.
		NowPosition = NextPosition;
		ActionType = ACTION_TYPE.WAIT;
		sManager.SearchPet.transform.eulerAngles = OriginAngle;
		sManager.SearchPet.transform.localPosition = NowPosition;
		// 次のアクションを取る
		StartCoroutine("DecisionNextAction");
	}

	/// <summary> リセット </summary>
	public void StopSearchSupproterAction()
	{
		// Unlike StopSearchSupporterController, this leaves ActionOK and ActionType untouched. An
		// action already running in Update still finishes, and its end step starts a new decision
		// cycle.
		StopCoroutine("DecisionNextAction");
		StopCoroutine("WaitAction");
	}
	#endregion

	#region actions
	/// <summary> 動き終了までの時間を測る </summary>
	private bool GetRate(float enddiff, out float rate)
	{
		float _time = Time.timeSinceLevelLoad - startTime;
		// rate is elapsed / enddiff; it passes 1 only on the call that returns true, and callers
		// ignore it then.
		rate = _time / enddiff;
		if(_time >= enddiff)
			return true;
		else
			return false;
	}

	/// <summary> 移動アクション </summary>
	private void MoveAction()
	{
		PBC.GoMoveSkillForSearch();

		float rate;
		// 指定時間立っていたら終了処理をする
		if(GetRate(2f, out rate))
		{
			PBC.StopSkillAnimation(true);
			PBC.StopSkill();
			InitSupporterForFinAction();
		}
		// 時間が立っていないなら移動処理
		else
		{
			// Linear move from the resting point to the target over 2 s.
			sManager.SearchPet.transform.localPosition = Vector3.Lerp(NowPosition, NextPosition, rate);
		}
	}

	/// <summary> ジャンプアクション </summary>
	private void JumpAction()
	{
		// ジャンプ終了時の初期化処理
		if(NowSupporterY <= EndSupporterY && JumpForce == -1.0f)
		{
			// JumpForce is -1 only after the first step, so the start state (one unit below, force
			// 10) cannot end the jump at once.
			InitSupporterForFinAction();
		}
		else
		{
			// 現在の高さから１フレーム前の高さを引いた数値に力を足して座標に加えてジャンプ終了時に高さが
			// 増えたり減ったりする値をだんだん少なくして結果的に高さがゼロになるようにする
			float _pre = NowSupporterY;
			NowSupporterY += NowSupporterY - PreSupporterY + JumpForce;
			PreSupporterY = _pre;
			Vector3 pos = sManager.SearchPet.transform.localPosition;
			pos.y = NowSupporterY;
			sManager.SearchPet.transform.localPosition = pos;
			JumpForce = -1.0f;
		}
	}

	/// <summary> 回転アクション </summary>
	private void RotationAction()
	{
		float rate;
		// 回転を終了する
		if(GetRate(2f, out rate))
		{
			InitSupporterForFinAction();
		}
		else
		{
			// Full 360-degree turn over 2 s, signed by Keiisuu.
			RotationSupporter(360 * Keiisuu, rate, 0.0f);
		}
	}

	/// <summary> 回転してから戻るアクション </summary>
	private void TurnAroundAction()
	{
		float rate;
		// 回転を終了する
		if(GetRate(1, out rate))
		{
			if(!Return)
			{
				// The first second eases 180 degrees out. Flipping Keiisuu and restarting the
				// clock makes the second second turn linearly back. Right-hand case: 0 to -180,
				// then 180 to 360, which is the original facing.
				Return = true;
				startTime = Time.timeSinceLevelLoad;
				Keiisuu *= -1;
			}
			else
			{
				InitSupporterForFinAction();
			}
		}
		else
		{
			if(Return)
			{
				RotationSupporter(180 * Keiisuu, rate, 180f);
			} 
			else
			{
				RotationSupporter(0, 180 * Keiisuu, rate);
			}
		}
	}

	/// <summary> 勝利アクション </summary>
	private void WinAction()
	{
		// Waits until the controller reports the skill interval over, then clears the win flag and
		// resumes the cycle.
		if( !PBC.IsSkillInterval() )
		{
			PBC.StopSkillAnimation(true);
			PBC.StopSkill();

			isWinMotion = false;
			InitSupporterForFinAction();
		}
	}
	#endregion

	#region Ease_Timing
	private float QuarticEase_in(float _rate, float _start, float _end)
	{
		float start = _start;
		float end   = _end - start;
		float time  = _rate;
		// start + (end - start) × rate⁴.
		return end * time * time * time * time + start;
	}
	
	private float QuarticEase_out(float _rate, float _start, float _end)
	{
		_rate -= 1;
		float start = _start;
		float end   = (_end - start) * -1;
		float time  = _rate;
		return end * (time * time * time * time -1) + start;
	}
	
	private float QuarticEase_in_out(float _rate, float _start, float _end)
	{
		
		_rate /= 2;
		float start = _start;
		float end   = _end - start;
		float time  = _rate;
		if (time < 1) return end / 2f * time * time * time * time + start;
		time -= 2;
		end   = (_end - start) * -1;
		return end / 2f * (time * time * time * time -2) + start;
	}
	#endregion


	#region unity function
	private void Update()
	{
		// ActionOK gates all per-frame work; it is set only when SearchPet exists at start.
		if(!ActionOK)
			return;

		// 勝利アクション中はすべて止める
		if(isWinMotion)
		{
			WinAction();
		}
		else if(ActionType == ACTION_TYPE.MOVE)
		{
			MoveAction();
		}
		else if(ActionType == ACTION_TYPE.JUMP)
		{
			JumpAction();
		}
		else if(ActionType == ACTION_TYPE.ROTATION_L || ActionType == ACTION_TYPE.ROTATION_R)
		{
			RotationAction();
		}
		else if(ActionType == ACTION_TYPE.TURN_AROUND_L || ActionType == ACTION_TYPE.TURN_AROUND_R)
		{
			TurnAroundAction();
		}
	}
	#endregion
}
