/*
 * Moves the owning character once around an ellipse in the y-z plane, then hands off to a
 * follow-up skill. RunElement starts UpdateMoveState, a per-frame state machine that runs Init,
 * starts the ExecMovePosition coroutine and then, while moving, turns the character toward the
 * ellipse centre and tracks hit-stop pauses. ExecMovePosition advances nowAngle and writes
 * positions. Both coroutines share moveState, nowAngle and nowOriginPoint. FinishFlyingMove is
 * reached from the position loop, from the state machine when the owner stops running, or from
 * StopElement. It restores direction mode, rotation, avatar offset and collision, then starts
 * moveEndSkillName.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillFlyingMoveElement2")]
public class GoeSkillFlyingMoveElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// None leads to Init, Ready starts the position coroutine, Moving and Pause toggle on hit
	/// stop, and Finished ends the state machine.
	/// </summary>
	public enum MoveState
	{
		None,
		Ready,
		Moving,
		Pause,
		Finished
	}

	/// <summary>
	/// Current ellipse angle in degrees; 0 puts the point longRadius along +z from the origin, and
	/// 90 puts it radius along +y.
	/// </summary>
	private float nowAngle = 0;

	[SerializeField]
	private bool moveTest;

	private MoveState moveState = MoveState.None;

	/// <summary>
	/// Ellipse centre, fixed once in Init from the element's position; UpdateRotation zeroes its x.
	/// </summary>
	private Vector3 nowOriginPoint = Vector3.zero;

	public string moveEndSkillName;
	/// <summary>
	/// Total sweep in degrees; the move ends once nowAngle has travelled this far from its start.
	/// </summary>
	public float moveLength = 360;
	/// <summary>
	/// Half-height of the ellipse along y; longRadius gives the half-width along z.
	/// </summary>
	[HideInInspector]public float radius = 10f;
	[HideInInspector]public float widthRate = 1.5f;
	[HideInInspector]public float startAngle = 45f;
	public float offsetX = 30f;
	/// <summary>
	/// Seconds for the whole sweep, at a rate of moveLength / moveTime degrees per second.
	/// </summary>
	[HideInInspector]public float moveTime = 3;
	[HideInInspector]public iTween.EaseType moveEase = iTween.EaseType.easeOutExpo;
	
	/// <summary>
	/// Direction mode saved by UpdateRotation before it forces Free, and restored in
	/// FinishFlyingMove.
	/// </summary>
	private NorvaLix.DirMode preDirMode;
	
	/// <summary>
	/// Copied from the owner's forward.z in Init; its sign mirrors the start angle and reverses the
	/// sweep.
	/// </summary>
	private float forwardVector = 1f;
	
	// ---------------------------
	// 派生用の変数
	
	public float longRadius
	{
		get
		{
			return radius * widthRate;
		}
	}
	
	private float StartAngle
	{
		get
		{
			// Start angle mirrored by facing and shifted by 90 degrees: 45 gives 135 when facing
			// +z, and 45 when forward.z is -1.
			return (startAngle * forwardVector) + 90f;
		}
	}
	
	private void OnDrawGizmosSelected()
	{
	}

	public override void GetAssetBundles (System.Collections.ArrayList abnames)
	{
		base.GetAssetBundles (abnames);
		// Reports the follow-up skill's asset bundle along with the base class's list.
		abnames.Add (moveEndSkillName);
	}
	
	// ---------------------------
	
	public override void SetupElement()
	{
		base.SetupElement();
		if(recoveryFlag)
			return;
		if(onceFlag)
			return;
	}
	
	public override void RunElement()
	{
		base.RunElement();
		if(onceFlag || recoveryFlag)
			return;
		
		if(!IsOwnerEnable())
			return;
		
		// Movement runs in coroutines, so it spans frames after RunElement returns.
		StartCoroutine(UpdateMoveState());
	}
	
	private void Init()
	{
		if(!IsOwnerEnable())
			return;
		
		// Collision hits stay off for the whole flight and are switched back on in
		// FinishFlyingMove.
		parentBattleController.SetColliderHit(false);
		
		Rigidbody parentRigidBody = parentBattleController.GetRigidbody();
		if(parentRigidBody != null && !parentRigidBody.isKinematic){
			// Clears leftover velocity so physics does not pull the body off the path; kinematic
			// bodies are left as they are.
			parentRigidBody.velocity = Vector3.zero;
		}
		
		forwardVector = parentBattleController.myTransform.forward.z;
		
		// Uses the element's own position, so the path starts where this element sits.
		nowOriginPoint = CalcOriginPoint(myTransform.position);
	}
	
	private bool IsOwnerEnable()
	{
		if(parentBattleController == null)
		{
			return false;
		}
		if(!parentBattleController.IsRunning())
			return false;
		return true;
	}
	
	public IEnumerator UpdateMoveState()
	{
		while(true)
		{
			// FinishFlyingMove sets moveState to Finished, so the switch below takes the exit
			// branch in this same pass.
			if(!IsOwnerEnable())
			{
				FinishFlyingMove();
			}
			
			switch(moveState)
			{
			case MoveState.None:
				Init();
				moveState = MoveState.Ready;
				break;
			case MoveState.Ready:
				StartFlyingMove();
				
				moveState = MoveState.Moving;
				break;
			case MoveState.Moving:
				// Hit stop only flips the state; ExecMovePosition reads Pause and holds the angle.
				if(parentSkillManagerScr.IsHitStop())
				{
					moveState = MoveState.Pause;
				}
				
				// Runs every Moving frame, keeping the character aimed at the ellipse centre as it
				// travels.
				UpdateRotation();
				break;
			case MoveState.Pause:
				if(!parentSkillManagerScr.IsHitStop())
				{
					moveState = MoveState.Moving;
					break;
				}
				break;
			case MoveState.Finished:
				// On exit the owner is put back on the x = 0 plane before the coroutine stops.
				Vector3 posReset = parentBattleController.myTransform.position;
				posReset.x = 0f;
				parentBattleController.myTransform.position = posReset;
				
				yield break;
			default:
				break;
			}
			
			// One state step per frame, taken at the end of the frame.
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void TestFlyingMove()
	{
		nowAngle = StartAngle * -1f;
		
		Hashtable args = new Hashtable();
		args.Add("name", "flyingMove" + GetInstanceID());
		args.Add("from", nowAngle);
		args.Add("to", nowAngle + ( moveLength * forwardVector ));
		args.Add("time", moveTime);
		args.Add("easetype", moveEase);
		args.Add("onupdate", "TestUpdate");
		iTween.ValueTo(myGameObject, args);
	}
	
	private void TestUpdate(float angle)
	{
		nowAngle = angle;
	}
	
	private void StartFlyingMove()
	{
		// Negating StartAngle makes the first ellipse point equal the position CalcOriginPoint
		// started from.
		nowAngle = StartAngle * -1f;

		StartCoroutine(ExecMovePosition());
	}
	
	private IEnumerator ExecMovePosition()
	{
		if(!IsOwnerEnable())
			yield break;
		
		float startAngle = nowAngle;
		Vector3 startPos = parentBattleController.myTransform.position;
		
		// Degrees per second: 360 over 3 seconds gives 120.
		float deltaAngle = moveLength / moveTime;
		float toAngle = nowAngle + (moveLength * forwardVector);
		
		float delta = Time.deltaTime;
		while(true)
		{
			if(!IsOwnerEnable())
				break;
			
			yield return new WaitForEndOfFrame();
			
			if(moveState == MoveState.Pause)
				continue;
			
			// Advances by deltaAngle times the frame time read before the loop, signed by
			// forwardVector, so facing -z sweeps the other way.
			nowAngle += deltaAngle * delta * forwardVector;
			
			// Ends after the full sweep measured from the start angle, putting the owner back at
			// the position it had when the coroutine began.
			if( Mathf.Abs(nowAngle - startAngle) >= moveLength )
			{
				parentBattleController.myTransform.position = startPos;
				break;
			}
			
			Vector3 pos = CalcPointOfEllipse(nowAngle, nowOriginPoint);
			
			parentBattleController.myTransform.position = pos;

			// アバターのトランスフォームも直接動かす
			Vector3 bodyPos = parentBattleController.myAvatar.GetAvatarBody().transform.position;
			// The avatar body is written directly: x is held at offsetX while y and z follow the
			// path.
			bodyPos.x = offsetX;
			bodyPos.y = pos.y;
			bodyPos.z = pos.z;
			parentBattleController.myAvatar.GetAvatarBody().transform.position = bodyPos;
		}
		
		FinishFlyingMove();
	}
	
	private void UpdateMovePosition(float angle)
	{
		if(!IsOwnerEnable())
			return;
		
		nowAngle = angle;
		
		Vector3 pos = CalcPointOfEllipse(angle, nowOriginPoint);
		parentBattleController.myTransform.position = pos;
	}
	
	private Vector3 CalcOriginPoint(Vector3 nowPos)
	{
		Vector3 pos = nowPos;
		
		float baseAngle = StartAngle * Mathf.Deg2Rad;
		// Example: with startAngle 45, forwardVector 1, radius 10 and widthRate 1.5, StartAngle is
		// 135, so z grows by about 10.6 and y by about 7.07. The ellipse point at -135 degrees
		// then lands back on nowPos.
		pos.z -= longRadius * Mathf.Cos(baseAngle);
		pos.y += radius * Mathf.Sin(baseAngle);
		
		return pos;
	}
	
	private Vector3 CalcPointOfEllipse(float angle)
	{
		Vector3 origin = CalcOriginPoint(myTransform.position);
		return CalcPointOfEllipse(angle, Vector3.zero);
	}
	
	/// <summary>
	/// The point at angle degrees around origin: y adds radius times the sine, z adds longRadius
	/// times the cosine, and x stays at origin.x.
	/// </summary>
	private Vector3 CalcPointOfEllipse(float angle, Vector3 origin)
	{
		Vector3 pos = origin;
		
		float calcAngle = (angle) * Mathf.Deg2Rad;
		pos.y += radius * Mathf.Sin(calcAngle);
		pos.z += longRadius * Mathf.Cos(calcAngle);
		
		return pos;
	}
	
	// -------
	
	private void UpdateRotation()
	{
		if(!IsOwnerEnable())
			return;
		
		// The mode is saved only when leaving a non-Free mode, so later frames, already Free, do
		// not overwrite it.
		if(parentBattleController.dirMode != NorvaLix.DirMode.Free)
		{
			preDirMode = parentBattleController.dirMode;
			parentBattleController.SetDirMode(NorvaLix.DirMode.Free, true);
		}
	    
		Transform t = parentBattleController.myTransform;
		Vector3 p = t.position;
		p.x = 0;
		nowOriginPoint.x = 0;
		
		// Vector from the owner to the ellipse centre in the y-z plane.
		Vector3 subP = nowOriginPoint - p;
		Vector3 dirForward = t.forward;
		dirForward.x = 0;
		
		Quaternion subRot = Quaternion.FromToRotation(dirForward, subP);
		Quaternion rotRot = Quaternion.Euler(90, 0, 0);
		// subRot turns the flattened forward onto that vector in world space, then rotRot adds a
		// 90-degree turn about the local X axis.
		t.rotation = subRot * t.rotation * rotRot;
	}
	
	private void FinishFlyingMove()
	{
		moveState = MoveState.Finished;
		
		parentBattleController.SetDirMode(preDirMode, true);
		
		Transform t = parentBattleController.myTransform;
		Vector3 p = t.position;
		// subP becomes straight up, so the final turn aims the flattened forward upward before the
		// same local 90-degree turn.
		p.y += Vector3.up.y;
		
		Vector3 subP = p - t.position;
		Vector3 dirForward = t.forward;
		dirForward.x = 0;
		
		Quaternion subRot = Quaternion.FromToRotation(dirForward, subP);
		Quaternion rotRot = Quaternion.Euler(90, 0, 0);
		t.rotation = subRot * t.rotation * rotRot;
		
		// Undoes the direct avatar body writes made during the move.
		parentBattleController.myAvatar.GetAvatarBody().transform.localPosition = Vector3.zero;

		// Collision and the follow-up skill are restored only if the owner is still running.
		if(IsOwnerEnable())
		{
			parentBattleController.SetColliderHit(true);
			
			parentBattleController.GoDirectSkill(moveEndSkillName, false, false);
		}
	}
	
	public override void StopElement()
	{
		base.StopElement();
		
		// Only a move that began and has not finished is wrapped up, so the restore steps do not
		// run twice.
		if(moveState != MoveState.None && moveState != MoveState.Finished)
			FinishFlyingMove();
	}
}
