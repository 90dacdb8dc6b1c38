/*
 * Scrolls a stage-icon base sideways between areas and event areas, driven by touch drags, flicks,
 * releases, cursor buttons and event or treasure buttons, and slides a two-position level list.
 * Touch handlers subscribed in OnEnable move the base directly while dragging, then pick a target
 * area and hand it to TweenStageIcon. TweenStageIcon locks menus and dragging and schedules
 * WaitMoveStageIconBase, which derives NowArea from the target and unlocks them. The flags
 * MoveStage, MoveEventStage and isFlick block further navigation while a move is under way. The
 * level list is clamped each frame while held, snaps to one of two positions on release, and that
 * position sets BattleType and the rank title.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Class GoeStageIconBaseMoveController.
/// </summary>
public class GoeStageIconBaseMoveController : MonoBehaviour {
	/// <summary>
	/// Minimum time the screen must be held, counted in Update from PressScreen, before a release
	/// snaps the base to the nearest area.
	/// </summary>
	float MaxPressScreenTime = 0.00001f;
	[SerializeField]public BriterenStageSelect StageSelect;
	[SerializeField]public GoeStageSelectUI StageSelectUI;
	[SerializeField]public TweenPosition IconBaseTween;
	[SerializeField]public GoeStageIconBase StageIconBase;
	[SerializeField]public bool TapScreen = false;
	bool isFlick = false;
	Vector3 MovePos;

	/// <summary>
	/// Navigable targets: the open area objects from SetAreaGUI plus the active event objects from
	/// SetEventGUI; CheckNearGUI picks its snap target from these.
	/// </summary>
	ArrayList GUIList = new ArrayList();

	/// <summary>
	/// NowArea runs from MinArea to MaxArea-1; values of zero or more index AreaTrans and negative
	/// values index EventAreaTrans.
	/// </summary>
	[SerializeField]public int SelectArea;
	[SerializeField]public int NowArea;
	int MaxArea;
	int MinArea;
	
	float PressScreenTime;
	Vector2 TapPos;

	/// <summary>
	/// Cycle position in EventStageIDList for the treasure button; the value MaxEvent is an extra
	/// slot that selects nothing.
	/// </summary>
	int NowEvent;
	int MaxEvent;
	bool MoveEventStage = false;
	[SerializeField]public bool MoveStage = false;

	ArrayList EventStageIDList;
	Hashtable EventStageList;

	// ----- ----- ----- ----- ----- ----- ----- ----- ----- ----- ----- ----- ----- ----- ----- -----
	public enum LEVEL_BASE_MOVE_TYPE
	{
		None,
		Move,
		Wait,
	}
	public LEVEL_BASE_MOVE_TYPE LevelBaseType = LEVEL_BASE_MOVE_TYPE.None;

	public UIDragObject[] DragObject;
	public GameObject[] LevelBaseList;
	public TweenPosition[] LevelBaseListTween;
	public UILabel	RankTitleLable;
	public UISprite	RankTitleBG;

	float			TapListPos;
	enum BATTLE_TYPE
	{
		NORMAL = 0,
		SURVIVAL = 1,
		
	}
	BATTLE_TYPE BattleType = BATTLE_TYPE.NORMAL;
	bool ListMoveOK = false;
	public bool				isRotationChange = false;
	/// <summary>
	/// 0 when the list scrolls along x (non-vertical screen), 1 when it scrolls along y (vertical
	/// screen); picks which LevelBaseList entry and axis are used.
	/// </summary>
	int GUIType = 0;

	public GameObject cursorLeft;
	public GameObject cursorRight;
	public GameObject bgFrameLeft;
	public GameObject bgFrameRight;

	void Awake() {
		GUIType = 0;
		// Cursor visibility and position are set up here as well as in OnEnable so they match the
		// screen aspect from the start.
		if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ) {
			GUIType = 1;
		}
		UpdateCursorUI();
		AdjustCursor();
	}

	void OnEnable() {
		BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent += this.inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchCancelEvent += this.inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += this.inputTouchFlickEvent;
		UpdateCursorUI();
	}
	
	void OnDisable() {
		BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent -= this.inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchCancelEvent -= this.inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= this.inputTouchFlickEvent;
	}
	
	/// <summary>
	/// After a rotation the list axis changes, so the list is snapped straight to the position
	/// matching the current BattleType rather than tweened.
	/// </summary>
	public void ChangeScreenRotation()
	{
		GUIType = 0;
		if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ) {
			GUIType = 1;
		}
		AdjustCursor();
		
		if ( BattleType == BATTLE_TYPE.NORMAL ) {
			ResetLevelBasePosition();
		}
		else {
			MoveLevelBasePosition();
		}
		
		isRotationChange = true;
	}
	
	/// <summary>
	/// 画面が押された
	/// </summary>
	public void PressScreen() {
		PressScreenTime = 0.0f;
		TapScreen = true;
		if (StageSelect.WaitPlayerEndSkill == true) {
			StageSelect.PlayerEndSkill();
		}
	}

	/// <summary>
	/// Sets the area GUI.
	/// </summary>
	/// <param name="_StageIconBase">_ stage icon base.</param>
	/// <param name="_IconBaseTween">_ icon base tween.</param>
	public void SetAreaGUI(GoeStageIconBase _StageIconBase, TweenPosition _IconBaseTween) {
		StageIconBase = _StageIconBase;
		IconBaseTween = _IconBaseTween;
		MaxArea = 0;
		GUIList.Clear();
		for (int i = 0; i < StageIconBase.AreaTrans.Length; i++) {
			// Area IDs come from object names with "AreaCenter" removed, e.g. "AreaCenter3" gives
			// 3; a name with any other text makes int.Parse throw.
			int areaId = int.Parse(StageIconBase.AreaTrans[i].gameObject.name.Replace("AreaCenter", string.Empty));

			// Only areas that are active, in the open list and no higher than MaxAreaNum count
			// toward MaxArea and become navigation targets.
			if ( StageIconBase.AreaTrans[i].active == true &&
				GoeDynamicStatusManager.Instance.OpenAreaList.IndexOf(areaId) != -1 && areaId <= GoeDynamicStatusManager.Instance.MaxAreaNum) {
				MaxArea++;
				GUIList.Add(StageIconBase.AreaTrans[i]);
			}
		}
		UpdateCursorUI();
	}

	/// <summary>
	/// Res the set event GUI.
	/// </summary>
	public void ReSetEventGUI() {
		GUIList.Clear(); 
		MaxArea = 0; 
		MinArea = 0;
		MaxEvent = 0; 
		NowEvent = 0;
	}

	/// <summary>
	/// Sets the event GUI.
	/// </summary>
	/// <param name="_ht">_ht.</param>
	/// <param name="_list">_list.</param>
	/// <param name="EventStageCnt">Event stage Count.</param>
	public void SetEventGUI(Hashtable _ht, ArrayList _list, int EventStageCnt) {
		EventStageList = _ht;
		EventStageIDList = _list;
		MaxEvent = _list.Count;
		// Starting at the extra slot means the first treasure-button press wraps to index 0.
		NowEvent = MaxEvent;

		foreach (GameObject go in _ht.Values) {
			if ( go.active == true )
				GUIList.Add(go);
		}
		// Event areas take negative indices, so with 2 event stages the cursor can go down to -2.
		MinArea = EventStageCnt * -1;
		UpdateCursorUI();
	}
	
	/// <summary>
	/// Checks the near GUI.
	/// </summary>
	public void CheckNearGUI() {
		// Large starting value so the first active object always wins the distance comparison; if
		// none is active, MovePos keeps its previous value.
		float temp = 10000000000f;
		Vector3 pos = Vector3.zero;
		
		for (int i = 0; i < GUIList.Count; i++) {
			GameObject go = (GameObject)GUIList[i];
			
			if ( go.active == true ) {

				// Distance is measured from the world origin, so the object nearest the screen
				// center is chosen.
				float dif = (pos - go.transform.position).sqrMagnitude;
				if ( temp > dif ) {
					temp = dif;
					// Moving the base by the negative of a child's local position brings that
					// child to the base origin; y is fixed at -70 here.
					Vector3 WorldPos = go.transform.localPosition * -1 ;
					MovePos.x = WorldPos.x;
					MovePos.y = -70f;
				}
			}
		}
	}

	/// <summary>
	/// Moves the stage icon.
	/// </summary>
	void MoveStageIcon() {
		MoveStage = true;

		IconBaseTween.duration = 0.3f;

		// The snap only happens once the hold time has reached the threshold; TapScreen is cleared
		// either way so the next drag needs a fresh PressScreen.
		if (PressScreenTime >= MaxPressScreenTime) {
			CheckNearGUI();
			TweenStageIcon();

		}

		TapScreen = false;
	}

	// TweenStage 演出を設定してステージ位置を調整
	void TweenStageIcon() {
		StageSelectUI.UpdateMenuButtonState(false);
		StageSelectUI.UpdateDragStageState(false);

		// Reset before setting from/to so the tween restarts from the base's current position.
		IconBaseTween.Reset();
		IconBaseTween.from = StageIconBase.transform.localPosition;
		IconBaseTween.to = MovePos;
		IconBaseTween.Play(true);
		UpdateCursorUI();

		// Finishing is scheduled 0.31 s later, just past the 0.3 s default duration.
		Invoke("WaitMoveStageIconBase", 0.31f );
	}
	
	void WaitMoveStageIconBase() {
		TapScreen = false;
		MoveEventStage = false;
		isFlick = false;
		MoveStage = false;
		
		// Recovers the area index from the target x with areas spaced 1200 apart: MovePos.x -2400
		// gives 2, 1200 gives -1; the cast truncates toward zero, so -1300 also gives 1.
		NowArea = (int)( MovePos.x / 1200f * -1);

		StageSelectUI.UpdateMenuButtonDrawState(StageSelect.MenuType);
		StageSelectUI.UpdateDragStageState(true);
		UpdateCursorUI();
	}

	public void SetSelectAreaID(int stageID) {
		// Stage IDs are grouped by hundreds starting at 100, so stage 305 gives area index 2.
		SelectArea = stageID/100 - 1;
		UpdateCursorUI();
	}
	
	public void SetSelectEventAreaID(int ID) {
		SelectArea = ID;
		UpdateCursorUI();
	}
	
	/// <summary>
	/// Taps the event button.
	/// </summary>
	public void TapEventButton() {
		
		// Same gate as the other buttons: no move running, menus and help closed, stage selection
		// phase, no popup.
		if (MoveStage == true) {
			return;
		}
		
		if (MoveEventStage == true) {
			return;
		}
		
		if (isFlick == true) {
			return;
		}
		
		if (StageSelect.MenuState != GoeStageSelectVariable.MENU_STATE.CLOSE) {
			return;
		}

		if (StageSelect.HelpState != GoeStageSelectVariable.MENU_STATE.CLOSE) {
			return;
		}

		if (StageSelect.StagePhase != GoeStageSelectVariable.PHASE.SELECT_STAGE) {
			return;
		}
		
		if ( GoePopUpManager.Instance.CheckDrawPopUp() == true ) {
			return;
		}
		
		if (EventStageList == null || EventStageList.Count == 0) {
			return;
		}

		StageSelect.changeStageSelectState(GoeStageSelectVariable.PHASE.EVENT_STAGE_LIST);
	}

	/// <summary>
	/// Taps the event stage list.
	/// </summary>
	/// <param name="ID">Identifier.</param>
	public void TapEventStageList(int ID) {

		// IDs in the weak or limit lists are replaced by their group's top ID so the move targets
		// that group's single icon.
		if ( StageSelect.WeakStageIDList.IndexOf(ID) != -1 ) {
			ID = StageSelect.WeakStageTopID;
		}

		if ( StageSelect.LimitStageIDList.IndexOf(ID) != -1 ) {
			ID = StageSelect.LimitStageTopID;
		}

		if ( EventStageList.ContainsKey(ID) ) {
			IconBaseTween.duration = 0.1f;
			MoveEventStage = true;
			
			GameObject go = (GameObject)EventStageList[ID];

			Vector3 WorldPos = go.transform.localPosition * -1 ;
			MovePos.x = WorldPos.x;
			// IDs below StartEventStageID keep the icon's own height; later event IDs use the
			// fixed -70 row.
			if (ID < (GoeUserStatusManager.Instance.StartEventStageID)) {
				MovePos.y = WorldPos.y;
			}
			else {
				MovePos.y = -70;
			}
			
			TweenStageIcon();
		}
	}

	/// <summary>
	/// Taps the treasure button.
	/// </summary>
	public void TapTreasureButton() {
		if (MoveStage == true) {
			return;
		}
		
		if (MoveEventStage == true) {
			return;
		}
		
		if (isFlick == true) {
			return;
		}
		
		if (StageSelect.MenuState != GoeStageSelectVariable.MENU_STATE.CLOSE) {
			return;
		}

		if (StageSelect.HelpState != GoeStageSelectVariable.MENU_STATE.CLOSE) {
			return;
		}

		if (StageSelect.StagePhase != GoeStageSelectVariable.PHASE.SELECT_STAGE) {
			return;
		}
		
		if ( GoePopUpManager.Instance.CheckDrawPopUp() == true ) {
			return;
		}
		
		if (EventStageList == null || EventStageList.Count == 0) {
			return;
		}

		// Returns early unless at least one event area is a treasure ship, so the search loop
		// below has something to find.
		bool rotationCheck = false;
		foreach (int areaId in EventStageIDList) {
			if (StageSelect.IsAreaIdTreasureShip(areaId)) {
				rotationCheck = true;
			}
		}
		
		if (rotationCheck == false) {
			return;
		}

		int rotateCnt = 0;
		for (;;) {
			NowEvent++;
			// Reaching the extra slot wraps straight to 0 when SelectArea+1 is in the list. E.g.
			// MaxEvent 3 starting at 3: the increment gives 4, which wraps to 0, and index 0 is
			// tested.
			if (NowEvent == MaxEvent && EventStageIDList.IndexOf(SelectArea+1) != -1) {
				NowEvent = 0;
			}
			if (NowEvent > MaxEvent) {
				NowEvent = 0;
			}
			if (NowEvent != MaxEvent) {
				
				int id2 = (int)EventStageIDList[NowEvent];
				// Skips the area already shown (NowArea+1) and any non-treasure area, so each
				// press moves on to the next treasure area.
				if (id2 != NowArea + 1 && StageSelect.IsAreaIdTreasureShip(id2)) {
					if ( EventStageList.ContainsKey(id2) ) {

						IconBaseTween.duration = 0.1f;
						MoveEventStage = true;

						GameObject go = (GameObject)EventStageList[id2];
						
						Vector3 WorldPos = go.transform.localPosition * -1 ;
						MovePos.x = WorldPos.x;
						if (id2 < (GoeUserStatusManager.Instance.StartEventStageID)) {
							MovePos.y = WorldPos.y;
						}
						else {
							MovePos.y = -70;
						}
						
						TweenStageIcon();
						break;
					}

				}
			}
			
			rotateCnt++;
			// Stops after Count+1 steps, one full cycle including the extra slot, if no other
			// treasure area is found.
			if( rotateCnt > EventStageIDList.Count ){
				break;
			}
		}
	}

	/// <summary>
	/// Taps the area cursor left.
	/// </summary>
	public void TapAreaCursorLeft() {
		TapAreaCursor(true);
	}

	/// <summary>
	/// Taps the area cursor right.
	/// </summary>
	public void TapAreaCursorRight() {
		TapAreaCursor(false);
	}
	
	/// <summary>
	/// Taps the area cursor.
	/// </summary>
	/// <param name="left">If set to <c>true</c> left.</param>
	public void TapAreaCursor(bool left) {
		if (MoveStage == true) {
			return;
		}
		if (MoveEventStage == true) {
			return;
		}
		
		if (isFlick == true) {
			return;
		}
		
		if (StageSelect.MenuState != GoeStageSelectVariable.MENU_STATE.CLOSE) {
			return;
		}

		if (StageSelect.HelpState != GoeStageSelectVariable.MENU_STATE.CLOSE) {
			return;
		}
		
		if (StageSelect.StagePhase != GoeStageSelectVariable.PHASE.SELECT_STAGE) {
			return;
		}
		
		if ( GoePopUpManager.Instance.CheckDrawPopUp() == true ) {
			return;
		}
		
		if (GUIList.Count == 0) {
			return;
		}

		if (left == true) {
			// Steps are clamped to MinArea..MaxArea-1, so a press at either end re-tweens to the
			// current area.
			if (MinArea < NowArea) {
				NowArea--;
			}
		}
		else if (NowArea < (MaxArea-1)) {
			NowArea++;
		}

		IconBaseTween.duration = 0.3f;

		Vector3 WorldPos;
		WorldPos = new Vector3();
		if (NowArea >= 0) {
			WorldPos = ((StageIconBase.AreaTrans[NowArea]).transform.localPosition * -1);
		}
		else {
			// Negative indices map to EventAreaTrans as -NowArea-1: -1 gives 0, -2 gives 1.
			WorldPos = ((StageIconBase.EventAreaTrans[NowArea*-1-1]).transform.localPosition * -1);
		}
		MovePos.x = WorldPos.x;
		MovePos.y = WorldPos.y;
			
		TweenStageIcon();
	}

	// 左右カーソルボタンの表示を制御
	public void UpdateCursorUI() {
		bool flag_Right = true;
		bool flag_Left = true;
		// Right cursor hides on the last area, e.g. MaxArea 4 and NowArea 3; left hides at
		// MinArea.
		if (MaxArea <= NowArea+1) {
			flag_Right = false;
		}
		if (NowArea <= MinArea) {
			flag_Left = false;
		}
		if ( cursorRight != null ) {
			cursorRight.SetActiveRecursively(flag_Right);
		}
		if ( cursorLeft != null ) {
			cursorLeft.SetActiveRecursively(flag_Left);
		}

		// Both frame objects are hidden on every update whatever the cursor state.
		bgFrameRight.SetActiveRecursively(false);
		bgFrameLeft.SetActiveRecursively(false);
	}

	void AdjustCursor() {
		// Only the y of each cursor changes, -220 on vertical screens and 0 otherwise; x and z are
		// kept.
		if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ) {
			if ( cursorRight != null ) {
				Vector3 pos = cursorRight.transform.localPosition;
				pos.y = -220;
				cursorRight.transform.localPosition = pos;
			}
			if ( cursorLeft != null ) {
				Vector3 pos = cursorLeft.transform.localPosition;
				pos.y = -220;
				cursorLeft.transform.localPosition = pos;
			}
		}
		else {
			if ( cursorRight != null ) {
				Vector3 pos = cursorRight.transform.localPosition;
				pos.y = 0;
				cursorRight.transform.localPosition = pos;
			}
			if ( cursorLeft != null ) {
				Vector3 pos = cursorLeft.transform.localPosition;
				pos.y = 0;
				cursorLeft.transform.localPosition = pos;
			}
		}
	}
	
	/// <summary>
	/// Checks whether the stage select state accepts touch input.
	/// </summary>
	bool StageSelectStateCheck() {
		
		// Touch input only moves the base after PressScreen has set TapScreen and while no flick
		// is running.
		if (TapScreen == false) {
			 return false;
		}
		
		if (isFlick == true) {
			 return false;
		}
		
		if (StageSelect.MenuState != GoeStageSelectVariable.MENU_STATE.CLOSE) {
			return false;
		}

		if (StageSelect.HelpState != GoeStageSelectVariable.MENU_STATE.CLOSE) {
			return false;
		}
		
		// Accepts phases from SELECT_STAGE up to but excluding STAGE_SELECT_LIST, relying on the
		// enum's declared order.
		if ( StageSelect.StagePhase < GoeStageSelectVariable.PHASE.SELECT_STAGE ) {
			return false;
		}
		
		if ( StageSelect.StagePhase > GoeStageSelectVariable.PHASE.STAGE_SELECT_LIST ) {
			return false;
		}
		
		if (StageSelect.StagePhase == GoeStageSelectVariable.PHASE.STAGE_SELECT_LIST) {
			return false;
		}
		
		if ( GoePopUpManager.Instance.CheckDrawPopUp() == true ) {
			return false;
		}
		

		
		return true;
	}
	
	bool TapDistanceCheck(Vector2 pos) {
		
		if (isFlick == true) {
			return false;
		}
		
		// A flick counts only if its x distance is at least half of FlickCoefficient, e.g.
		// coefficient 100 rejects |x| = 40.
		float length = Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;
		
		if (length < 0.5f) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Taps the hit area. (Colliderタップ判定)
	/// </summary>
	public void TapHitArea() {
		if ( !StageSelectStateCheck()) {
			return;
		}

		MoveStageIcon();
	}

	/// <summary>
	/// Taps the level base list.
	/// </summary>
	public void TapLevelBaseList() {
		if ( !ListMoveOK ) {
			return;
		}
		
		LevelBaseType = LEVEL_BASE_MOVE_TYPE.Move;
		if ( GUIType == 0 ) {
			// Records where the list was when grabbed; the release compares against it to decide
			// the snap direction.
			TapListPos = LevelBaseList[0].transform.localPosition.x;
		}
		else {
			TapListPos = LevelBaseList[1].transform.localPosition.y;
		}
	}
	
	/// <summary>
	/// Releases the level base list.
	/// </summary>
	public void ReleaseLevelBaseList() {
		if ( !ListMoveOK ) {
			return;
		}
		
		LevelBaseType = LEVEL_BASE_MOVE_TYPE.Wait;

		ChangeLevelBaseListPosition(true);
	}
	
	void CheckListPos() {
	
		
		if ( GUIType == 0 ) {
			// Keeps the dragged list within x -930..0 on horizontal screens or y 0..925 on
			// vertical ones, the same two end positions the snap uses.
			if ( LevelBaseList[0].transform.localPosition.x > 0 ) {
				LevelBaseList[0].transform.localPosition = Vector3.zero;
			}
			else if ( LevelBaseList[0].transform.localPosition.x < -930 ) {
				LevelBaseList[0].transform.localPosition = new Vector3(-930, 0, 0);
			}
		}
		else {
			if ( LevelBaseList[1].transform.localPosition.y < 0 ) {
				LevelBaseList[1].transform.localPosition = Vector3.zero;
			}
			else if ( LevelBaseList[1].transform.localPosition.y > 925 ) {
				LevelBaseList[1].transform.localPosition = new Vector3(0, 925, 0);
			}
		}
	}

	/// <summary>
	/// Changes the level base list position.
	/// </summary>
	/// <param name="ifFirst">If set to <c>true</c> the short tween duration is used.</param>
	void ChangeLevelBaseListPosition(bool ifFirst) {
		float currentPos = 0f;
		
		if ( GUIType == 0 ) {
			currentPos = LevelBaseList[0].transform.localPosition.x;
			
			// Horizontal: dragged left snaps to -930 (SURVIVAL), otherwise to 0 (NORMAL).
			// Vertical, below: dragged down snaps to 0 (NORMAL), otherwise to 925 (SURVIVAL).
			if ( currentPos < TapListPos ) {
				BattleType = BATTLE_TYPE.SURVIVAL;
				LevelBaseListTween[0].to = new Vector3(-930, 0, 0);
			}
			else {
				BattleType = BATTLE_TYPE.NORMAL;
				LevelBaseListTween[0].to = Vector3.zero;
			}

			if ( ifFirst ) {
				LevelBaseListTween[0].duration = 0.3f;
			}
			else {			
				LevelBaseListTween[0].duration = 0.7f;
			}
			LevelBaseListTween[0].from = LevelBaseList[0].transform.localPosition;
			LevelBaseListTween[0].Reset();
			LevelBaseListTween[0].Play(true);
		}
		else {
			currentPos = LevelBaseList[1].transform.localPosition.y;
			
			if ( currentPos < TapListPos ) {
				BattleType = BATTLE_TYPE.NORMAL;
				LevelBaseListTween[1].to = Vector3.zero;
			}
			else {
				BattleType = BATTLE_TYPE.SURVIVAL;
				LevelBaseListTween[1].to = new Vector3(0, 925, 0);
			}
			
			if ( ifFirst ) {
				LevelBaseListTween[1].duration = 0.3f;
			}
			else {			
				LevelBaseListTween[1].duration = 0.7f;
			}
			LevelBaseListTween[1].from = LevelBaseList[1].transform.localPosition;
			LevelBaseListTween[1].Reset();
			LevelBaseListTween[1].Play(true);
		}
		
		// Finishing is scheduled at 0.3 s, so for the 0.7 s tween the rank title changes before
		// the slide ends.
		Invoke("FinishLevelBaseListTween", 0.3f );
	}
	
	void FinishLevelBaseListTween() {
		LevelBaseType = LEVEL_BASE_MOVE_TYPE.None;
		
		if ( BattleType == BATTLE_TYPE.NORMAL ) {
			UpdateRankTitleLabel(true);
		}
		else {
			UpdateRankTitleLabel(false);
		}
	}
	
	/// <summary>
	/// Updates the state of the level base list.
	/// </summary>
	/// <param name="_state">_state.</param>
	public void UpdateLevelBaseListState(bool _state) {
		// Turning this off disables both the tap and release handlers and the drag components, so
		// the list cannot move at all.
		ListMoveOK = _state;
		for ( int i = 0; i < DragObject.Length; i++ ) {
			DragObject[i].enabled = _state;
		}
	}
	
	/// <summary>
	/// Resets the level base position.
	/// </summary>
	public void ResetLevelBasePosition() {
		BattleType = BATTLE_TYPE.NORMAL;
		LevelBaseList[0].transform.localPosition = Vector3.zero;
		LevelBaseList[1].transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Moves the level base position.
	/// </summary>
	public void MoveLevelBasePosition() {
		BattleType = BATTLE_TYPE.SURVIVAL;
		LevelBaseList[0].transform.localPosition = new Vector3(-930, 0, 0);
		LevelBaseList[1].transform.localPosition = new Vector3(0, 925, 0);
	}
	
	/// <summary>
	/// Effferts the move level base position.
	/// </summary>
	public void EfffectMoveLevelBasePosition() {
		
		if ( GUIType == 0 ) {
			// A reference just past the clamp range makes the snap always go to SURVIVAL: x ≤ 0 is
			// below 1, and y ≥ 0 is never below -1.
			TapListPos = 1;
		}
		else {
			TapListPos = -1;
		}
		ChangeLevelBaseListPosition(false);
	}

	/// <summary>
	/// Update the Rank Title Label.
	/// </summary>
	public void UpdateRankTitleLabel(bool _state) {
		if ( _state ) {
			// True picks the NORMAL text ID and frame sprite, false the SURVIVAL pair.
			RankTitleLable.text = GoeDataTableManager.Instance.GetText(2002087);
			RankTitleBG.spriteName = "normal_frame";
		}
		else {
			RankTitleLable.text = GoeDataTableManager.Instance.GetText(2002088);
			RankTitleBG.spriteName = "tech_frame";
		}
	}
	
	// Update is called once per frame
	void Update() { 
		
		if ( TapScreen ) {
			// The hold time accumulates only between PressScreen and the end of the move, since
			// MoveStageIcon clears TapScreen.
			PressScreenTime += Time.deltaTime;
		}
		
		// The list is clamped every frame only while held; the snap tween runs unclamped.
		if ( LevelBaseType == LEVEL_BASE_MOVE_TYPE.Move ) {
			CheckListPos();
		}
	}
	
	/// <summary>
	/// InputのTouchDownイベント時の処理
	/// </summary>
	void inputTouchDownEvent(Vector2 pos)
	{
		// Stores the touch-down position only; no other shown method uses it.
		TapPos = pos;
		
	}
	
	/// <summary>
	/// InputのTouchMoveイベント時の処理
	/// </summary>
	void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if ( !StageSelectStateCheck()) {
			return;
		}
		
		
		// Dragging moves the base along x at 1.5 times the finger delta; y is left alone.
		Vector3 WorldPos = StageIconBase.transform.localPosition;
		WorldPos.x += pos.x * 1.5f;
		StageIconBase.transform.localPosition = WorldPos;	
		
		// Starting a drag closes an open level panel.
		if ( StageSelect.LevelState == GoeStageSelectVariable.MENU_STATE.OPEN ) {
			StageSelect.CloseLevelBaseForDrag();
		}
	}
	
	/// <summary>
	/// InputのTouchCancelイベント時の処理
	/// </summary>
	void inputTouchCancelEvent(Vector2 pos)
	{
		if ( !StageSelectStateCheck()) {
			return;
		}
		
		// A released or cancelled drag snaps to the nearest area through the hold-time check.
		MoveStageIcon();
	}
	
	/// <summary>
	/// InputのTouchFlickイベント時の処理
	/// </summary>
	void inputTouchFlickEvent(Vector2 pos)
	{	
		if ( !StageSelectStateCheck()) {
			return;
		}
		
		if ( TapDistanceCheck(pos) == false ) {
			return;
		}
		
		// Both flags stay set until WaitMoveStageIconBase clears them, blocking buttons and
		// further touch moves.
		isFlick = true;
		MoveStage = true;

		float length = Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;
		// Each FlickCoefficient of distance is one area step, with at least 1; a negative x (flick
		// left) moves to higher areas.
		length = Mathf.Round(length);

		if (length <= 0) {
			length = 1;
		}

		if (pos.x < 0) {
			NowArea += (int)length;
		}
		else {
			NowArea -= (int)length;
		}
		
		if (NowArea < MinArea) {
			length = NowArea + length;
			NowArea = MinArea;
		}
		
		// Clamping at the top keeps the step count equal to the areas actually travelled: from 1
		// with MaxArea 4, a 5-step flick reaches 6, so length becomes 3-(6-5)=2 and NowArea 3.
		if (NowArea >= MaxArea) {
			length = (MaxArea-1) - (NowArea-length);
			NowArea = MaxArea-1;
		}
		
		// Duration grows with the areas crossed, 0.3 s each.
		IconBaseTween.duration = length * 0.3f;
		
		Vector3 WorldPos;
		WorldPos = new Vector3();
		if (NowArea >= 0) {
			WorldPos = ((StageIconBase.AreaTrans[NowArea]).transform.localPosition * -1);
		}
		else {
			WorldPos = ((StageIconBase.EventAreaTrans[NowArea*-1-1]).transform.localPosition * -1);
		}
		MovePos.x = WorldPos.x;
		MovePos.y = WorldPos.y;
			
		TweenStageIcon();
	}
}
