/*
 * Scrolls the stage-select world map sideways between areas in response to drags, flicks, cursor
 * taps, treasure buttons and event list taps. Touch handlers from BriterenInputManager are
 * subscribed only while the component is enabled. Each input path first passes
 * StageSelectStateCheck, then puts a target into MovePos and calls TweenStageIcon. TweenStageIcon
 * plays the base panel's TweenPosition and schedules WaitMoveStageIconBase, which recomputes
 * nowArea and re-enables dragging. Area indices run from MinArea (zero or negative, for event
 * areas) up to MaxArea - 1, and UpdateCursorUI hides the left or right cursor at either end.
 * SetAreaGUI must run before any move, because it fetches the tween that the move paths use.
 */
using UnityEngine;
using System.Collections;
using System;

public class GoeStageIconBaseMoveManager : MonoBehaviour {
	
	/// <summary>
	/// Source of the map objects, phases and ID lists read here; it must be assigned before Awake,
	/// because AdjustCursor dereferences it there.
	/// </summary>
	public GoeStageSelectManager	sManager;

	/// <summary>
	/// Fetched by SetAreaGUI and null until then, so any move before that call throws.
	/// </summary>
	private TweenPosition	IconBaseTween;
	
	// 現在見てるエリアＩＤ
	private int	nowArea;
	// エリアの最大数
	private int	MaxArea;
	// エリアの最小数
	private int	MinArea;
	
	// タップしてる状態かどうかを管理
	private bool	TapScreen;

	// フリックしてる状態かどうかを管理
	private bool	isFlick;

	// 移動してるかどうかのフラグ
	private bool			MoveStage;
	// 移動先の座標を格納
	private Vector3			MovePos;

	// タッチした座標を格納	
	private Vector2 TapPos;

	// GUIListの中で近い所をサーチしたいときに使う
	private ArrayList GUIList = new ArrayList();

	// 宝船があるエリアIDの情報を格納する連想配列
	private ArrayList TreasureShipAreaIDList;

	// 長押し処理に利用する、長押し開始時刻
	private float TapStartTime = -1;

	// 長押し時のワールドマップのスクロール間隔（単位：sec）
	private float MaxPressScreenTime = 0.2f;	

	// 宝箱ボタン押された時にフォーカスしてる宝船があるエリアIDの情報を格納する　(-1で無視したときは１エリアの宝船をフォーカス)
	int focusedTreasureShipIndex = -1;
	// イベント宝船の宝箱ボタンで切り替えた場合はtrue
	bool isFocusedEventTreasureShip = false;
	
	/// <summary>
	/// Cursor height depends on screen orientation, so it is set once here and again from
	/// ChangeScreenRotation.
	/// </summary>
	void Awake()
	{
		AdjustCursor();
	}

	/// <summary>
	/// Handlers are added here and removed in OnDisable, so a disabled manager gets no touches and
	/// the static events hold no delegate to it.
	/// </summary>
	void OnEnable () {
		// タッチした時に呼ばれる
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
		// タッチしながら移動したときに呼ばれる
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		// タッチしながら移動中にキャンセルされたときに呼ばれる
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		// フリックしたときに呼ばれる
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
		// タッチを離したときに呼ばれる
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;

	}
	
	void OnDisable () {
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
	}

	/// <summary>
	/// NowAreaのプロパティ
	/// </summary>
	public int NowArea {
		get{ return nowArea; }
		set{ nowArea = value; }
	}
	
	/// <summary>
	/// SelectAreaIDをセットする処理
	/// </summary>
	/// <param name="stageID">セットしたいＩＤ</param>
	public void SetSelectAreaID(int stageID)
	{
		// Maps a stage ID to an area index. 999 resets to area 0. IDs below StartEventStageID use
		// their hundreds, e.g. 305 gives 305 / 100 - 1 = 2. Event stages with an icon use icon x /
		// 1100, rounded with Math.Round's default to-even rule, e.g. 2300 gives 2.09 and area 2,
		// while 550 gives 0.5 and area 0.
		if (stageID == 999)
		{
			nowArea = 0;
		}
		else if (stageID < GoeUserStatusManager.Instance.StartEventStageID)
		{
			// 通常
			nowArea = (stageID / 100) - 1;
		}
		else if (sManager.EventStageIcon.ContainsKey(stageID))
		{
			// イベント
			GameObject objSolid = (GameObject)sManager.EventStageIcon[stageID];
			if (objSolid != null)
			{
				GoeStageIcon icon = objSolid.GetComponent<GoeStageIcon>();
				Vector3 pos = icon.transform.localPosition;
				
				float area = pos.x / 1100;
				int solidArea = (int)Math.Round(area);

				nowArea = solidArea;

			}
		}
		// Runs even when an event ID has no icon and nowArea was left unchanged.
		UpdateCursorUI();
	}

	/// <summary>
	/// 向きが切り替わった時にカーソルの座標を調整する
	/// </summary>
	public void ChangeScreenRotation()
	{
		AdjustCursor();
	}
	
	/// <summary>
	/// SelectAreaGUIをセットする処理
	/// </summary>
	public void SetAreaGUI()
	{
	
		// Rebuilds the snap targets from AreaTrans, keeping only the first MaxAreaNum areas.
		// MaxArea ends as the smaller of the two counts, e.g. 8 transforms with MaxAreaNum 5 give
		// 5. Event icons are appended later by SetEventGUI.
		MaxArea = 0;
		GUIList.Clear();
		
		for(int i=0; i<sManager.StageIconBaseScript.AreaTrans.Length; i++){
			if(i+1 <= GoeDynamicStatusManager.Instance.MaxAreaNum)
			{
				GUIList.Add(sManager.StageIconBaseScript.AreaTrans[i]);
				MaxArea++;
			}
		}

		// Every move path uses this cached tween.
		IconBaseTween = sManager.StageIconBase.GetComponent<TweenPosition>();
	}

	/// <summary>
	/// ステージページ長押しトリガー
	/// </summary>
	public void PressScreen()
	{
		// チュートリアル中
		if (sManager.sTutorialManager.IsTutorial)
		{
			return;
		}

		// 長押しタイマーのスタート
		TapStartTime = Time.realtimeSinceStartup;

		// Both markers are needed: TapScreen lets StageSelectStateCheck pass, and the timestamp
		// set above is what MoveStageIcon requires before it snaps.
		TapScreen = true;
	}

	/// <summary>
	/// ステージページタップ位置
	/// </summary>
	public void TapHitArea()
	{
		// 状態チェック
		if (!StageSelectStateCheck())
		{
			return;
		}

		// A tap on the hit area snaps to the nearest area through MoveStageIcon.
		MoveStageIcon();
	}

	/// <summary>
	/// Stageを移動させる処理
	/// </summary>
	private void MoveStageIcon()
	{
		// タップ状態を解除
		TapScreen = false;

		// basepanelのTweenSpeedをデフォルトに戻す
		IconBaseTween.duration = 0.3f;

		// 長押しトリガの必須要件（TapScreenでは擬陽性があるためこの処理が必要）
		if (TapStartTime < 0)
		{
			// With no pending press, the tap state is cleared but the map does not snap.
			return;
		}
		// 移動先の座標を取得
		CheckNearGUI();
		// ドラッグアイコンの座標から移動先を算出
		TweenStageIcon();
		// Stays true until WaitMoveStageIconBase clears it; GetMoveStage exposes it.
		MoveStage = true;

		// 長押しタイマー、停止
		TapStartTime = -1;
	}

	/// <summary>
	/// Stageを移動させる処理
	/// </summary>
	public void ClearMoveStageIcon()
	{
		// A running flick owns the tween, and snapping here would replace its target. Otherwise
		// this snaps like MoveStageIcon, but needs no pending press and neither sets MoveStage nor
		// resets the tween duration.
		if (isFlick)
		{
			return;
		}

		// タップ状態を解除
		TapScreen = false;

		// 長押しタイマー、停止
		TapStartTime = -1;

		// 移動先の座標を取得
		CheckNearGUI();

		// ドラッグアイコンの座標から移動先を算出
		TweenStageIcon();
	}
	
	/// <summary>
	/// 各画面の状態チェック
	/// </summary>
	private bool	StageSelectStateCheck()
	{
		// Every touch-driven move is gated by these checks in this order. TapScreen must already
		// be true; PressScreen, the cursor taps and the treasure button set it.
		if (!TapScreen)
		{
			return false;
		}
		// フリック動作中
		if (isFlick)
		{
			return false;
		}
		// 移動中
		if (sManager.IsResume)
		{
			return false;
		}
		// チュートリアル中
		if (sManager.sTutorialManager.IsTutorial)
		{
			return false;
		}
		// Stage選択以外
		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_STAGE)
		{
			return false;
		}
		// PopUpPhases選択以外
		if (sManager.PopUpPhase != NorvaLix.STAGE_PHASE.NONE)
		{
			return false;
		}
		// ポップアップが出てる時はタップを無効にする
		if (GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// フリックの移動量が十分かどうか判定する
	/// </summary>
	private bool	TapDistanceCheck(Vector2 pos)
	{
		// フリック処理中
		if (isFlick)
		{
			return false;
		}
		
		// Example: with FlickCoefficient 200, a 90-unit flick gives 0.45 and is ignored, while 120
		// units give 0.6 and are accepted.
		float routeX = Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;

		// 0.5未満ならタップ終了
		if (routeX < 0.5f)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// ドラッグアイコンの座標から移動先を算出
	/// </summary>
	private void	TweenStageIcon()
	{
		// Colliderを一時的に切る
		sManager.StageDragArea.enabled = false;
		

		// Tweenをリセット
		IconBaseTween.Reset();
		
		// 開始地点をBaseの現在位置に変更
		IconBaseTween.from = sManager.StageIconBase.transform.localPosition;
		
		// ドラッグの座標から移動先を算出し、適応させる
		IconBaseTween.to = MovePos;

		// アイコン移動トリガ
		IconBaseTween.Play(true);

		// 移動完了処理の呼び出し
		Invoke("WaitMoveStageIconBase", 0.31f);
	}

	/// <summary>
	/// Stageの移動完了時の処理
	/// </summary>
	private void	WaitMoveStageIconBase()
	{
		// Runs 0.31 s after TweenStageIcon. The delay is fixed even when a flick or a treasure
		// jump sets a different tween duration.
		TapScreen = false;
		isFlick = false;
		
		MoveStage = false;
		
		// MovePos holds the negated area position, so the sign is flipped back. Example: MovePos.x
		// = -2200 rounds to -2 and gives area 2; 1100 gives area -1, an event area. AwayFromZero
		// turns a midpoint such as -1650 into -2.
		nowArea = (int)(Math.Round(MovePos.x / 1100, MidpointRounding.AwayFromZero) * -1);

		// Restores the drag collider that TweenStageIcon turned off for the move.
		sManager.StageDragArea.enabled = true;

		UpdateCursorUI();
	}

	/// <summary>
	/// 移動先をGUIoの中から現在の位置から最も近い位置が格納されているか判定する
	/// </summary>
	public void	CheckNearGUI()
	{
		// 仮
		float maxVal = 10000000000;
		// Each active entry's world position is compared with the world origin by squared
		// distance. The closest entry's negated local x becomes the target, and y is fixed at -90.
		Vector3 nowPos = Vector3.zero;

		int i;
		// An empty list, or one with no active entries, leaves MovePos unchanged, so the tween
		// returns to the previous target.
		for(i=0; i<GUIList.Count; i++){
			GameObject obj = (GameObject)GUIList[i];
			if(obj.active){

				Vector3 val = nowPos - obj.transform.position;
				float sqrMagnitudeVal = val.sqrMagnitude;
				if(maxVal > sqrMagnitudeVal){
					maxVal = sqrMagnitudeVal;
					Vector3 pos = obj.transform.localPosition * -1;
					MovePos.x = pos.x;
					MovePos.y = -90.0f;

				}
			}
		}
	}
	
		/// <summary>
	/// イベントの有効、無効に合わせてGUIListを更新する
	/// </summary>
	public void	ReSetEventGUI()
	{
		// Clears all snap targets and both bounds; SetAreaGUI and SetEventGUI must be called again
		// before the next snap.
		GUIList.Clear();
		MaxArea = 0;
		MinArea = 0;
	}

	/// <summary>
	/// SetAreaGUIをセットする処理
	/// </summary>
	/// <param name="_ht">連想配列</param>
	public void	SetEventGUI(Hashtable _ht, int EventStageCnt)
	{
		// Adds only event icons that are active now. Every value in _ht must be a GameObject, or
		// the foreach cast throws.
		foreach (GameObject eventIconBase in _ht.Values) {
			if(eventIconBase.active)
			{
				GUIList.Add(eventIconBase);
			}
		}
		// E.g. 3 event stages let nowArea go down to -3.
		MinArea = EventStageCnt * (-1);
	}

	/// <summary>
	/// Keeps x and z and sets only y by orientation.
	/// </summary>
	private Vector3	CreateCursorPos(Vector3 pos)
	{
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			pos.y = -220.0f;
		}
		else
		{
			pos.y = 0.0f;
		}
		return pos;
	}

	private void	AdjustCursor()
	{
		if (sManager.cursorRight != null)
		{
			sManager.cursorRight.transform.localPosition = CreateCursorPos(sManager.cursorRight.transform.localPosition);
		}
		if (sManager.cursorLeft != null)
		{
			sManager.cursorLeft.transform.localPosition = CreateCursorPos(sManager.cursorLeft.transform.localPosition);
		}
	}

	/// <summary>
	/// カーソルの状態を更新
	/// </summary>
	public void	UpdateCursorUI()
	{
		if (sManager.sTutorialManager.IsTutorial)
		{
			return;
		}

		// Example: MaxArea 5 and MinArea -2. nowArea 4 hides the right cursor (5 <= 5), and
		// nowArea -2 hides the left. During a tutorial the cursors are left as they are.
		bool leftCursorImageVisible = true;
		bool rightCursorImageVisible = true;
		
		// 右用
		if (MaxArea <= nowArea + 1)
		{
			rightCursorImageVisible = false;
		}
		// 左用
		if (nowArea <= MinArea)
		{
			leftCursorImageVisible = false;
		}
		
		if (sManager.cursorRight != null)
		{
			sManager.cursorRight.SetActiveRecursively(rightCursorImageVisible);
		}
		if (sManager.cursorLeft != null)
		{
			sManager.cursorLeft.SetActiveRecursively(leftCursorImageVisible);
		}
	}
	
	/// <summary>
	/// エリア切り替えカーソル（左）をタップされた時の処理
	/// </summary>
	public void	TapAreaCursorLeft()
	{
		TapScreen = true;
		TapAreaCursor(true);
	}
	/// <summary>
	/// エリア切り替えカーソル（右）をタップされた時の処理
	/// </summary>
	public void	TapAreaCursorRight()
	{
		TapScreen = true;
		TapAreaCursor(false);
	}
	/// <summary>
	/// エリア切り替えカーソルをタップされた時の処理
	/// </summary>
	public void	TapAreaCursor(bool left)
	{
		// 状態チェック
		if (!StageSelectStateCheck())
		{
			return;
		}

		// Steps one area, clamped to MinArea..MaxArea-1. At an edge nowArea stays put and the map
		// tweens back to the current area.
		if (left)
		{
			if (MinArea < nowArea)
			{
				nowArea--;
			}
		}
		else
		{
			if (nowArea < MaxArea - 1)
			{
				nowArea++;
			}
		}
		
		IconBaseTween.duration = 0.3f;
		
		Vector3 newPosVector;
		newPosVector = new Vector3();
		// 通常ステージの場合
		if (nowArea >= 0)
		{
			// Unlike CheckNearGUI, this keeps the area's own y, negated.
			newPosVector = sManager.StageIconBaseScript.AreaTrans[nowArea].transform.localPosition * -1.0f;
		}
		// イベントステージの場合
		else
		{
			// Event areas are counted from -1: nowArea -1 gives event index 0, -2 gives 1.
			newPosVector = sManager.StageIconBaseScript.GetEventStageIconPosition(nowArea*(-1) -1) * -1.0f;
		}
		MovePos.x = newPosVector.x;
		MovePos.y = newPosVector.y;
		
		// ドラッグアイコンの座標から移動先を算出
		TweenStageIcon();

		// A cursor move drops the treasure focus, so the next treasure tap starts again from the
		// last area.
		ResetFocusTreasureShip();
	}
	/// <summary>
	/// 宝箱ボタンをタップされた時の処理
	/// </summary>
	public void	TapTreasureButton()
	{
		TapTreasureButton(false);
	}
	/// <summary>
	/// イベント宝船の宝箱ボタンをタップされた時の処理
	/// </summary>
	public void TapEventTreasureButton()
	{
		TapTreasureButton(true);
	}
	/// <summary>
	/// 宝箱ボタンをタップされた時の処理
	/// </summary>
	/// <param name="isEventTreasureShip">イベント宝船の宝箱ボタンか</param>
	private void	TapTreasureButton(bool isEventTreasureShip)
	{
		// Set before the check so that a button tap can pass StageSelectStateCheck.
		TapScreen = true;

		// 状態チェック
		if (!StageSelectStateCheck())
		{
			return;
		}
		bool hasTreasureShip = false;
		if((sManager.TreasureShipStageID != null) && (sManager.TreasureShipStageID.Count > 0))
		{
			hasTreasureShip = true;
		}

		if (!hasTreasureShip) {
			return;		
		}

		// フォーカスしている宝船が違えばリセット
		if((isEventTreasureShip && !isFocusedEventTreasureShip) || (!isEventTreasureShip && isFocusedEventTreasureShip)) {
			ResetFocusTreasureShip();
			isFocusedEventTreasureShip = isEventTreasureShip;
		}
        // -1 means no focus yet, so the search starts at the last AreaTrans index, or at 0 when
        // AreaTrans is empty.
        focusedTreasureShipIndex = (focusedTreasureShipIndex < 0) ? Mathf.Max(sManager.StageIconBaseScript.AreaTrans.Length - 1, 0) : focusedTreasureShipIndex;
        bool findTreasureShip = false;
        // Walks indices downward; index i is tested as area ID i + 1. Example with 4 areas and
        // ships in areas 4 and 2: the first tap finds ID 4 and leaves index 2. The next tap skips
        // ID 3, finds ID 2 and leaves index 0. The next tap misses ID 1, wraps to index 3 and
        // finds ID 4. With no match after one wrap, the loop ends with the index at -1.
        while (true) {
            int nextAreaID = focusedTreasureShipIndex + 1;
			if(sManager.TreasureShipArea.ContainsKey(nextAreaID)) {
				bool findTreasureShipInArea = false;
				if (sManager.TreasureShipList != null) {
                    foreach (DictionaryEntry entry in sManager.TreasureShipList) {
                        int targetStageID = 0;
                        // keyがnullの場合は対象外
                        if(entry.Key != null) {
                            // The unboxing cast requires every non-null key to be a boxed int.
                            targetStageID = (int)entry.Key;
                        } else {
                            continue;
                        }

						// 対象の宝箱かどうか
                        if(sManager.IsTreasureShip(targetStageID, isEventTreasureShip, nextAreaID)) {
							findTreasureShipInArea = true;
                            break;
                        }
                    }
                }

				if(findTreasureShipInArea) {
	                // Treasure jumps use a short 0.1 s tween.
	                IconBaseTween.duration = 0.1f;
	                MoveStage = true;
	
					if(sManager.StageIconBaseScript.AreaTrans.Length > focusedTreasureShipIndex) {
						GameObject obj = sManager.StageIconBaseScript.AreaTrans[focusedTreasureShipIndex];
						if (obj != null) {
							Vector3 pos = obj.transform.localPosition * -1;
							MovePos.x = pos.x;
							MovePos.y = -90.0f;
		                    // ドラッグアイコンの座標から移動先を算出
		                    TweenStageIcon();
		                    // Decrementing after a move makes the next tap continue from the area
		                    // below.
		                    focusedTreasureShipIndex--;
		                }
		            }
					break;
				}
			}
            focusedTreasureShipIndex--;
            if (focusedTreasureShipIndex < 0) {
                if (findTreasureShip) {
                    break;
                }
                findTreasureShip = true;
                focusedTreasureShipIndex = Mathf.Max(sManager.StageIconBaseScript.AreaTrans.Length - 1, 0);
            }
        }
	}
	
	/// <summary>
	/// 下部のイベントリストをタップされた時の処理
	/// </summary>
	public void	TapEventStageList(int ID)
	{
		// orgID keeps the tapped ID for the popups below, because ID may be replaced by a top ID.
		int orgID = ID;
		// 0413の前に進化用コンテンツは無い前提
		// もし進化用コンテンツがもしあったら重み処理の
		// if前に処理ぶち込んで判定を最初に通す。

		// 0413のイベントはメモリアル → 警戒 → 制限 の優先度で処理をする。
		if(sManager.WeakStageIDList.IndexOf(ID) != -1)
		{
			ID = sManager.WeakStageTopID;
		}

		// Each check sees the ID as already replaced above, so a top ID that is also in a later
		// list is remapped again.
		if(sManager.LimitStageIDList.IndexOf(ID) != -1)
		{
			ID = sManager.LimitStageTopID;
		}
		//新しくプレビュー足されました。
		if(sManager.PreVirwStageIDList.IndexOf(ID) != -1)
		{
			ID = sManager.PreViewStageTopID;
		}

		if(sManager.MvpBossStageIDList.IndexOf(ID) != -1)
		{
			ID = sManager.MvpBossStageTopID;
		}
		
		// Stages with a map icon, or registered stages, are focused on their icon. A registered
		// group member is swapped for its base ID first, and if that base has no icon the map does
		// not move.
		if(sManager.EventStageIcon.ContainsKey(ID) ||
		   sManager.RegisteredStageIDList.IndexOf(ID) != -1)
		{
			// 複数挑戦デイリーの例外処理
			if(sManager.RegisteredStageIDList.IndexOf(ID) != -1 &&
				sManager.GroupStageBaseIDList.ContainsKey(ID))
			{
				ID = sManager.GroupStageBaseIDList[ID];
			}
			
			if(sManager.EventStageIcon.ContainsKey(ID))
			{
				
				IconBaseTween.duration = 0.1f;

				GameObject eventTrans = (GameObject)(sManager.EventStageIcon[ID]);
				Vector3 pos = eventTrans.transform.localPosition * -1;
				MovePos.x = pos.x;
				// Normal stages keep their icon's negated y; event stages use the same fixed y of
				// -90 as the other snaps.
				if(ID < GoeUserStatusManager.Instance.StartEventStageID)
				{
					MovePos.y = pos.y;
				}
				else
				{
					MovePos.y = -90.0f;
				}

				TweenStageIcon();
				
				if(eventTrans != null) {				
					GoeStageIcon stageIcon = eventTrans.GetComponent<GoeStageIcon>();
					if(stageIcon != null) {
						// モデル位置設定(一度にモデルが切り替わることがあるとモデルの表示が破綻する場合があるので
						// ステージ開始前の表示モデル設定に合わせて変更する)
						sManager.sModel.CheckModelPos(stageIcon);
					}
				}
			}
		}
		else if(GoeDynamicStatusManager.Instance.GuerrillaBossNotificationStageID.IndexOf(ID) != -1)
		{
			// ゲリラボスの通知の場合、移動はさせない
			IconBaseTween.duration = 0.1f;
			// A guerrilla boss notice tweens to x 0 with the fixed y instead of scrolling to an
			// icon.
			MovePos = new Vector3(0.0f, -90.0f, 0.0f);
			TweenStageIcon();
		}
		else if(ID < GoeUserStatusManager.Instance.StartEventStageID)
		{
			// Normal IDs are 1-based area numbers here, so ID 1 maps to AreaTrans[0]. ID must be
			// between 1 and AreaTrans.Length.
			GameObject normalTrans = sManager.StageIconBaseScript.AreaTrans[ID - 1];
			Vector3 newPos = normalTrans.transform.localPosition * -1;
			MovePos.x = newPos.x;
			if(ID < GoeUserStatusManager.Instance.StartEventStageID)
			{
				MovePos.y = newPos.y;
			}
			else
			{
				MovePos.y = -90.0f;
			}

			TweenStageIcon();
		}

		// モデルの位置移動はさせない
		sManager.NotUpdateModelPos = true;

		// The final ID picks the next action. The limit top ID opens its check popup with the
		// original ID, guerrilla notices start stage 999, and normal areas return to stage
		// selection. ID 14000 goes to TapCasinoStageButton, and any other ID opens the event stage
		// by its original ID.
		if(ID == sManager.LimitStageTopID)
		{
			sManager.BackButtonTween.Play(false);
			sManager.sBattle.DrawLimitStageCheckPopup(orgID.ToString());
		}
		else if(GoeDynamicStatusManager.Instance.GuerrillaBossNotificationStageID.IndexOf(ID) != -1)
		{
			// ゲリラボスの通知に入らせるコードの適応
			sManager.sBattle.TapStageButton(999.ToString());
		}
		else if(ID < GoeUserStatusManager.Instance.StartEventStageID)
		{
			sManager.UpdateMask(false);
			sManager.UpdateDragStageState(true);
			sManager.BackButtonTween.Play(false);
			sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE , NorvaLix.STAGE_PHASE.NONE);
		}
		else if(ID == 14000){//見せ方がイベントステージ選択含まれるので先に例外処理。
			if(!GoeUserStatusManager.Instance.GetClearAchievementList(9000000)){
				sManager.BackButtonTween.Play(false);
			}
			sManager.sBattle.TapCasinoStageButton();
		}
		else
		{
			sManager.sBattle.TapEventStageIDButton(orgID.ToString(), true);
		}

	}

	/// <summary>
	/// True from a press snap, flick or treasure jump until WaitMoveStageIconBase runs.
	/// </summary>
	public bool	GetMoveStage()
	{
		return MoveStage;
	}
	
	/// <summary>
	/// BuffExplanationを削除するコルーチン
	/// </summary>
	private IEnumerator WaitDisableEventBuffExplanation()
	{
		// Waits two frames, plays the hide animation and waits its length (AET plus 0.01 s). It
		// then destroys the object and clears both references on sManager.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if (sManager.EventBuffExplanationScr == null)
		{
			// If the explanation was cleared during those frames, nothing is played or destroyed.
			yield break;
		}
		
		// BuffExplanation が消える演出を再生
		sManager.EventBuffExplanationScr.DisableEventBuffExplanation();

		// 演出中はBaseを引っ張れないようにする
		yield return new WaitForSeconds(sManager.EventBuffExplanationScr.AET + 0.01f);

		// BuffIconが再生中じゃ無くなる
		sManager.EventBuffExplanationScr.Parent.BuffIconType = -1;		

		// BuffExplanationを削除
		GameObject.DestroyObject(sManager.EventBuffExplanationObject);
		sManager.EventBuffExplanationObject = null;
		sManager.EventBuffExplanationScr = null;
	}

	/// <summary>
	/// BuffExplanationを削除するコルーチンの停止
	/// </summary>
	public void StopWaitDisableEventBuffExplanation()
	{
		// Stopping by name only affects coroutines started with the string overload, as
		// inputTouchUpEvent does.
		StopCoroutine("WaitDisableEventBuffExplanation");
	}
	
	// タッチした時
	void inputTouchDownEvent(Vector2 pos)
	{
		TapPos = pos;
		
		// リザルト表示中
		if (sManager.ResultEffectDraw)
		{
			// While a result is shown, any touch ends the player's skill, whatever the stage
			// phase.
			sManager.sBattle.PlayerEndSkill();
		}
	}
	
	// Tap中に動いた時
	void	inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if (!StageSelectStateCheck())
		{
			return;
		}

		Vector3 setPos = sManager.StageIconBase.transform.localPosition;
		// The base follows the finger at 1.5 times the horizontal delta; y is left for the snap.
		setPos.x += pos.x * 1.5f;
		
		sManager.StageIconBase.transform.localPosition = setPos;
	}

	// Tap中にキャンセルされたとき
	void	inputTouchCancelEvent(Vector2 pos)
	{
		if (!StageSelectStateCheck())
		{
			return;
		}

		// A cancelled drag snaps to the nearest area only if a press is still pending.
		MoveStageIcon();
	}

	// Tapを離したとき
	void	inputTouchUpEvent(Vector2 pos)
	{
		// イベント恒常ステータスに触れて表示った吹き出しを消す処理
		if (sManager.EventBuffExplanationObject != null)
		{
			// Stopping first keeps repeated releases from running two hide sequences at once.
			StopCoroutine("WaitDisableEventBuffExplanation");
			StartCoroutine("WaitDisableEventBuffExplanation");
		}
	}

	// フリックした時
	void inputTouchFlickEvent(Vector2 pos)
	{
		if (!StageSelectStateCheck())
		{
			return;
		}

		if (!TapDistanceCheck(pos))
		{
			return;
		}

		// 処理が起動しなかった場合に備えて、ここで１を入れておく。
		float routeX = 1.0f;
		
		// フラグを立てる
		isFlick = true;
		// isFlick blocks further touches and the ClearMoveStageIcon snap until
		// WaitMoveStageIconBase clears it.
		MoveStage = true;
		
		routeX = Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;
		
		// 小数点は四捨五入に。
		routeX = Mathf.Round(routeX);
		
		// 選択スワイプで０になった時は１。
		if (routeX <= 0.0f) {
			routeX = 1.0f;
		}

		// 右フリック
		if (pos.x < 0.0f)
		{
			// Negative x moves nowArea up, and positive x moves it down.
			nowArea += (int)routeX;
		}
		// 左フリック
		else
		{
			nowArea -= (int)routeX;
		}
		
		// Both clamps keep nowArea within MinArea..MaxArea-1 and recompute routeX, which sets the
		// tween length.
		if (nowArea < MinArea)
		{
			routeX = nowArea + routeX;
			nowArea = MinArea;
		}
		if (nowArea >= MaxArea)
		{
			// Example: MaxArea 5, a start at area 2 and a flick of 4 give nowArea 6, so routeX = 5
			// - 1 - (6 - 4) = 2 and nowArea becomes 4.
			routeX = (MaxArea - 1.0f - (nowArea - routeX));
			nowArea = MaxArea - 1;
		}
		
		// Each area travelled adds 0.3 s, e.g. 2 areas give 0.6 s.
		IconBaseTween.duration = routeX * 0.3f;
		
		Vector3 newPosVector;
		newPosVector = new Vector3();
		// 通常ステージの場合
		if (nowArea >= 0)
		{
			newPosVector = sManager.StageIconBaseScript.AreaTrans[nowArea].transform.localPosition * -1.0f;
		}
		// イベントステージの場合
		else
		{
			newPosVector = sManager.StageIconBaseScript.GetEventStageIconPosition(nowArea*(-1) -1) * -1.0f;
		}
		MovePos.x = newPosVector.x;
		MovePos.y = newPosVector.y;
		// ドラッグアイコンの座標から移動先を算出
		TweenStageIcon();
	}

	/// <summary>
	/// 宝箱ボタンでフォーカスしている宝船をリセットする処理
	/// </summary>
	public void ResetFocusTreasureShip() {
		// -1 makes the next treasure tap start from the last area.
		focusedTreasureShipIndex = -1;
		isFocusedEventTreasureShip = false;
	}
}
