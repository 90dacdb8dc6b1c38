/*
 * Turns touch input into movement of the equipment list: a horizontal drag or flick slides
 * FrameTween to switch between pages, and a vertical drag scrolls Offset. Every handler subscribed
 * in OnEnable first passes TapOKCheck. The first move after SceneTap fixes the drag axis through
 * MoveTypeCheck, and a release or flick then calls StartMoveList. That method tweens the frame off
 * screen, and WaitListMove moves it to the other side, rebuilds the list through Mine and tweens
 * it back to 0. isMoveList blocks input for the whole animation and is cleared when it ends.
 */
using UnityEngine;
using System.Collections;

public class BriterenNPCEquipChangeMove : BriterenNPCEquipChangeParamater {
	//--------------------------------------------------------
	// basic functions

	void OnEnable() {
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;	// Touch Move
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;					// Touch Up
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;			// Touch Cancel
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;			// Touch Flick
	}

	void OnDisable() {
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;	// Touch Move
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;					// Touch Up
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;			// Touch Cancel
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;			// Touch Flick
	}
	
	//--------------------------------------------------------
	// functions

	public void SetIndex(int now, int max) {
		NowIndex = now;
		MaxIndex = max;
	}
	
	protected void PalySE() {
		GoeSoundManager2.Instance.PlayAssetSe(sePath, volume, pitch);
	}
	
	/// <summary>
	/// The button's name without Button picks the direction: R moves forward one page and slides
	/// the frame to the left (isRight false), and any other name moves back. Indices wrap, so with
	/// MaxIndex 3 going back from 0 lands on 2. A recent SceneTap is needed to pass TapCheck.
	/// </summary>
	public void ArrowButtonTap(GameObject gameobject) {
		if ( !TapCheck() ) { return; }
		isMoveList = true;
		PalySE();
		int Old = NowIndex;
		bool isRight = false;
		string Tmp = gameobject.name.Replace("Button", string.Empty);
		if ( Tmp == "R" ) { NowIndex += 1; }
		else { NowIndex -= 1; }
		
		if ( Tmp == "R" ) { isRight = false; }
		else { isRight = true; }
		
		if ( NowIndex < 0 ) { NowIndex = MaxIndex - 1; }
		if ( NowIndex >= MaxIndex ) { NowIndex = 0; }
		
		StartMoveList(Old, isRight);
	}
	
	//スクロールのタップ判定のための当たり判定
	public void SceneTap() {
		// Recorded for TapCheck, and DownInput makes the next move event choose the drag axis.
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
		DownInput = true;
		TapListPos = Offset.transform.localPosition;
	}
	
	/// <summary>
	/// A tap counts only when no slide is running and the release comes within tapApprovalTime
	/// seconds and tapApprovalDistance pixels of the SceneTap press.
	/// </summary>
	protected bool TapCheck() {
		if (isMoveList) {return false;}
		if (( Time.time - pressTime < tapApprovalTime ) && ( Vector3.Distance( pressPosition, Input.mousePosition ) < tapApprovalDistance )) {
			return true;
		}
		return false;
	}
	
	protected bool TapOKCheck() {
		if ( ItemConfirmationDialog.DrawItemConfirmationDialog ) { return false; }
		if ( Parent.GetSceneType() != BriterenNPCUpgradeEquipScene.SCENE_TYPE.EQUIP ) { return false; }
		if (isMoveList) { return false; }
		return true;
	}
	
	/// <summary>
	/// Settles a horizontal drag once the finger lifts. Only a drag over 100 pixels changes page:
	/// at index 0 a leftward drag (MoveOffset below 0) goes to 1, and at any other index a
	/// rightward drag goes back one. For example, MoveOffset -150 at index 0 gives index 1 and a
	/// slide to the left. Otherwise StartMoveList gets the same index and snaps the frame back.
	/// </summary>
	private void CheckNextMove() {
		int Old = NowIndex;
		bool isRight = false;
		if ( (Mathf.Abs( MoveOffset )) > 100 ) {
			if ( NowIndex == 0 ) { if ( MoveOffset < 0 ) { NowIndex += 1; isRight = false; } }
			else { if ( MoveOffset > 0 ) { NowIndex -= 1; isRight = true; } }
		}
		if ( NowIndex < 0 ) { NowIndex = MaxIndex - 1; }
		if ( NowIndex >= MaxIndex ) { NowIndex = 0; }
		StartMoveList(Old, isRight);
	}
	
	private void StartMoveList(int OldIndex, bool isRight) {
		// Nothing animates outside the EQUIP scene, and isMoveList keeps its current value.
		if ( Parent.SceneType != BriterenNPCUpgradeEquipScene.SCENE_TYPE.EQUIP ) { return; }
		
		isMoveList = true;
		MoveOffset = 0.0f;
		
		int Num = 0;
		bool Second = true;
		
		// An unchanged index tweens the frame back to x 0 and unlocks input at once; a changed
		// index sends it to ±1500, outside the visible range.
		if ( OldIndex == NowIndex ) { Num = 0; Second = false; isMoveList = false;}
		else if ( isRight ) { Num = +1500; }
		else { Num = -1500; }
		
		FrameTween.method = UITweener.Method.EaseIn;
		FrameTween.duration = 0.3f;
		FrameTween.from = new Vector3(FrameTween.transform.localPosition.x, Range.transform.localPosition.y, -1500);
		FrameTween.to = new Vector3(Num, 0, -1500);
		FrameTween.Reset();
		FrameTween.Play(true);
		
		// The wait matches the 0.3 second tween above.
		StartCoroutine( WaitListMove(0.3f, Second) );
	}
	
	private IEnumerator WaitListMove(float time, bool SecondMove) {
		if ( Parent.SceneType != BriterenNPCUpgradeEquipScene.SCENE_TYPE.EQUIP ) { yield break; }
		
		yield return new WaitForSeconds(time);
		
		// Checked again after the wait because the scene may have switched in the meantime; both
		// locks are cleared so input is not left blocked.
		if ( Parent.SceneType != BriterenNPCUpgradeEquipScene.SCENE_TYPE.EQUIP ) { isMoveList = false; DownInput = false; yield break; }
		if ( SecondMove ) {
			Vector3 pos = FrameTween.transform.localPosition;
			// The frame comes back from the side opposite to where it left: if it left at -1500,
			// it restarts at +1500 and tweens to 0.
			if ( pos.x < 0 ) { pos.x = 1500; }
			else { pos.x = -1500; }
			FrameTween.transform.localPosition = pos;
			Mine.UpdateArrow();
			
			//スプライトアニメーションが作った新しい画像を読む場合同時処理を行うと、ランタイム崩れが発生するので、一つ遅らせて処理を始める。
			StartCoroutine( Mine.ReCreateItemList() );
			
			FrameTween.method = UITweener.Method.EaseInOut;
			FrameTween.duration = 0.3f;
			FrameTween.from = pos;
			FrameTween.to = new Vector3(0, pos.y, pos.z);
			FrameTween.Reset();
			FrameTween.Play(true);
			
			StartCoroutine( WaitListMoveSecond(0.3f) );
		}else {
			isMoveList = false;
			DownInput = false;
		}
	}
	
	private IEnumerator WaitListMoveSecond(float time) {
		yield return new WaitForSeconds(time);
		isMoveList = false;
		DownInput = false;
	}
	
	private void MoveTypeCheck(Vector2 pos) {
		// NotTransItem forces vertical scrolling, so horizontal paging is off.
		if ( NotTransItem ) { MoveType = MOVETYPE.V; return; }
		float Xlen = Mathf.Abs(pos.x);
		float Ylen = Mathf.Abs(pos.y);
		// Horizontal wins only by a margin: with x 30, y 10 and a correction of 15, 30 > 25, so
		// the type is H.
		if ( Xlen > Ylen+GoeDynamicStatusManager.Instance.FlickCorrectionY ) { MoveType = MOVETYPE.H; }
		else { MoveType = MOVETYPE.V; }
	}
	
	//--------------------------------------------------------
	// event function

	// Touch Move
	protected void inputTouchMoveDeltaEvent( Vector2 pos ) {
		if ( !TapOKCheck() ) { return; }
		// Only the first move after a press classifies the drag, so the axis stays fixed for the
		// rest of the gesture.
		if ( DownInput ) {
			DownInput = false;
			MoveTypeCheck(pos);
		}
		if ( MoveType == MOVETYPE.H ) {
			// MoveOffset accumulates the drag and becomes the frame's x directly, so the frame
			// follows the finger; CheckNextMove reads it on release.
			MoveOffset += pos.x;

			Vector3 Temp2 = FrameTween.transform.localPosition;
			Temp2.x = MoveOffset;
			FrameTween.transform.localPosition = Temp2;
		}else {
			Vector3 Temp = Offset.transform.localPosition;
			Temp.y += pos.y;
			Offset.transform.localPosition = Temp;
		}
	}

	// Touch Up
	protected void inputTouchUpEvent( Vector2 pos ) {
		if ( NotTransItem ) { return; }
		if ( MoveType == MOVETYPE.NONE ) { return; }
		if ( !TapOKCheck() ) { return; }
		// Vertical drags need no settling here; only horizontal ones can change the page.
		if ( MoveType == MOVETYPE.H ) {
			CheckNextMove();
		}
	}

	// Touch Cancel
	protected void inputTouchCancelEvent( Vector2 pos ) {
		// Handled the same way as Touch Up, so a cancelled horizontal drag still settles onto a
		// page.
		if ( NotTransItem ) { return; }
		if ( MoveType == MOVETYPE.NONE ) { return; }
		if ( !TapOKCheck() ) { return; }
		if ( MoveType == MOVETYPE.H ) {
			CheckNextMove();
		}
	}

	// Touch Flick
	protected void inputTouchFlickEvent( Vector2 pos ) {
		if ( !TapOKCheck() ) { return; }
		// A flick with no earlier move event classifies the axis from the flick vector itself.
		if ( MoveType == MOVETYPE.NONE ) {
			MoveTypeCheck(pos);
		}
		if ( MoveType == MOVETYPE.H ) {
			if ( NotTransItem ) { return; }
			int Old = NowIndex;
			bool isRight = false;
			// Same page rule as CheckNextMove but without the 100 pixel threshold: the flick
			// direction alone decides.
			if ( NowIndex == 0 ) { if ( pos.x < 0 ) { NowIndex += 1; isRight = false; } }
			else { if ( pos.x > 0 ) { NowIndex -= 1; isRight = true; } }
			if ( NowIndex < 0 ) { NowIndex = MaxIndex - 1; }
			if ( NowIndex >= MaxIndex ) { NowIndex = 0; }
			StartMoveList(Old, isRight);
		} else {
			if ( Offset != null ) {
				// A vertical flick only records a target y, the current position plus pos.y scaled
				// by EquipListFlickRatioY, and raises vMove.
				vMove = true;
				MovePos = this.Offset.transform.localPosition;
				MovePos.y += pos.y*GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
			}
		}
	}
}
