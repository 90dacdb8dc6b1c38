/*
 * Plays a cut-in whose plane slides from a start position to a center, can drift to a second
 * center point while shown, and leaves toward an end position as it fades out. Fading and the
 * display timer come from BriterenSkillBattleCutInElementBase. This class adds the move tweens and
 * the START to WAIT step in completePlaneMove.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillBattleCutInElement")]
public class BriterenSkillBattleCutInElement : BriterenSkillBattleCutInElementBase {
	// プレーン移動情報
	[Header("プレーン：フェイド・イン移動設定")]
	public MoveInfo dispPlaneMoveInfo;
	[System.Serializable]
	public class MoveInfo {
		public Vector3 planeStartPosition		= Vector3.zero;
		public Vector3 planeCenterPosition		= Vector3.zero;
		public Vector3 planeEndPosition			= Vector3.zero;
		public float planeMoveDelayTime			= 0.0f;
		public float planeMoveTime				= 0.0f;
		public iTween.EaseType planeMoveEaseInType	= iTween.EaseType.linear;
		public iTween.EaseType planeMoveEaseOutType	= iTween.EaseType.linear;
		public float planeWaitTime				= 0.00f;
		/// <summary>
		/// MOVE adds a drift to planeCenterEndPosition during the wait, timed by planeWaitTime;
		/// WAIT holds the plane at the center.
		/// </summary>
		public WAIT_TYPE WaitTYpe				= WAIT_TYPE.WAIT;
		public Vector3 planeCenterEndPosition	= Vector3.zero;
		public iTween.EaseType planeMoveEaseCenterType	= iTween.EaseType.linear;
	}
	public enum WAIT_TYPE
	{
		WAIT = 0,
		MOVE,
	}

	public override void RunElement() {
		//発動済みだったら抜ける.
		if( onceFlag == true ){
			return;
		}
		//既に一回復帰し終わっていたら抜ける.
		if( recoveryFlag == true ){
			return;
		}
		
		setCutIn();
	}
	
	protected void setCutIn()
	{
		Init(GetTopSkillManager());
		DispOn();
	}
	
	public override void DispOn()
	{
		base.DispOn();
		
		// Snaps the plane to the start before tweening, so each showing begins from the same
		// place.
		updatePlaneMove(dispPlaneMoveInfo.planeStartPosition);
		
		if(planeRenderer != null)
		{
			setMove(dispPlaneMoveInfo.planeCenterPosition,dispPlaneMoveInfo.planeMoveDelayTime,"updatePlaneMove","completePlaneMove",planeRenderer.gameObject,dispPlaneMoveInfo.planeMoveEaseInType,dispPlaneMoveInfo.planeMoveTime);
		}
	}
	
	public override void DispOff()
	{
		base.DispOff();
		
		MoveState = MOVE_STATE.END;
		
		if(planeRenderer != null)
		{
			setAlpha(dispPlaneOffInfo, "updatePlaneAlpha", planeRenderer);
		}
		if( maskRenderer != null )
		{
			setAlpha(dispMaskOffInfo, "updateMaskAlpha", maskRenderer);
		}

		if(planeRenderer != null)
		{
			// Restarting the tween named updatePlaneMove cancels any unfinished entry or drift
			// move. Its completePlaneMove callback then does nothing, because MoveState is already
			// END.
			setMove(dispPlaneMoveInfo.planeEndPosition,dispPlaneMoveInfo.planeMoveDelayTime,"updatePlaneMove","completePlaneMove",planeRenderer.gameObject,dispPlaneMoveInfo.planeMoveEaseOutType,dispPlaneMoveInfo.planeMoveTime);
		}
	}
	protected override void completePlaneMove()
	{
		if( MoveState == MOVE_STATE.START )
		{
			MoveState = MOVE_STATE.WAIT;
			if( dispPlaneMoveInfo.WaitTYpe == WAIT_TYPE.MOVE )
			{
				if(planeRenderer != null)
				{
					setMove(dispPlaneMoveInfo.planeCenterEndPosition,dispPlaneMoveInfo.planeMoveDelayTime,"updatePlaneMove","completeCenterPlaneMove",planeRenderer.gameObject,dispPlaneMoveInfo.planeMoveEaseCenterType,dispPlaneMoveInfo.planeWaitTime);
				}
			}
		}
	}
}
