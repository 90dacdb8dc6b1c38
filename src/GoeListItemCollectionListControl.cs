/*
 * Drives page navigation for the collection list. Touch drags, flicks, arrow taps and the
 * horizontal scroll bar move frameTop along x in steps of XOffset, while vertical drags and flicks
 * scroll the focused frame's icon list. Input handlers are subscribed in OnEnable and removed in
 * OnDisable, and the touch handlers and scroll-bar handler pass through TapCheck, which refuses
 * input while a move, flick, delayed jump or preview stop is in progress. Each horizontal move
 * sets NowIndex, starts a tween or a direct jump, and restarts WaitListMove. When the move ends,
 * WaitListMove clears the move flags and refreshes the arrows, bar, icons, hidden frames and
 * title.
 */
using System.Collections;
using UnityEngine;

public class GoeListItemCollectionListControl : BriterenListItemCollectionParamater {

	/// <summary>
	/// Subscribing on enable and unsubscribing in OnDisable keeps the static input events from
	/// calling into a disabled list.
	/// </summary>
	void OnEnable()
	{
		// イベント処理用変数初期化
		BriterenInputManager.inputTouchMoveDeltaEvent += this.inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += this.inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += this.inputTouchFlickEvent;
		// BackButtonイベント処理追加
		BriterenInputManager.inputBackButtonEvent += this.inputBackButtonEvent;
    }

    void OnDisable()
    {
		BriterenInputManager.inputTouchMoveDeltaEvent -= this.inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= this.inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= this.inputTouchFlickEvent;
		// BackButtonイベント処理解除
		BriterenInputManager.inputBackButtonEvent -= this.inputBackButtonEvent;
	}
	
	
	/// <summary>
	/// This method is private, so calls made in this class resolve here; it enables or disables
	/// every frame except the focused one.
	/// </summary>
	private void FrameEnableAllNotSellectFrame (bool flag)
	{
		for (int i = 0; i < listFrame.Count; i++) {
			// Focusしてる場合は処理を飛ばす
			if (i == NowIndex)
				continue;
			FrameEnable (i, flag);
		}
	}
	
	
	// フレーム処理
	private void FrameEnable (int index, bool flag)
	{
		if (index >= listFrame.Count || index < 0) {
			return;
		}
		BriterenListItemFrame gli = listFrame [index];
		// 今と同じなら処理を飛ばす
		if (gli.gameObject.active == flag) {
			return;
		}
		
		gli.gameObject.SetActive (flag);
		if (flag == true) {
			gli.Init ();
		} else {
			gli.RecycleItemIcon ();
		}
	}
	
	
	// アロー更新
	protected void UpdateArrowState ()
	{
		if (buttonArrowRight == null || buttonArrowLeft == null) {
			return;
		}
		// With one page both arrows are hidden; on the first page only right shows, on the last
		// page only left, and otherwise both show.
		if (listCount <= 1) {
			buttonArrowRight.SetActive (false);
			buttonArrowLeft.SetActive (false);
		} else if (NowIndex == 0) {
			buttonArrowRight.SetActive (true);
			buttonArrowLeft.SetActive (false);
		} else if (NowIndex == (listCount - 1)) {
			buttonArrowRight.SetActive (false);
			buttonArrowLeft.SetActive (true);
		} else {
			buttonArrowRight.SetActive (true);
			buttonArrowLeft.SetActive (true);
		}

	}
	// バー更新
	private void UpdateScrollBar(){
		if (horizontalScrollBar == null) {
			return;
		}
		if (listCount <= 1) {
			return;
		}
		Vector3 setPos;

		setPos = ScrollBarFront.transform.localPosition;

		if (listCount > 1) {
			// The thumb moves by BackGroundSize split over the gaps between pages; for example,
			// BackGroundSize 400, five pages and NowIndex 2 give 200 plus PagePointSize.
			setPos.x = (BackGroundSize / (float)(listCount-1)) * NowIndex + PagePointSize;
		} else {
			setPos.x = (BackGroundSize / (float)(listCount)) * NowIndex + PagePointSize;
		}
		ScrollBarFront.transform.localPosition = setPos;

	}

	// アイコン生成
	protected void CreateItemIcon(int index) {
		// frameを取得
		if (index >= listFrame.Count || index < 0) {
			return;
		}
		BriterenListItemFrame gli = listFrame [index];
		gli.CreateItemIconStart();
	}

	// Scene画面タッチ時処理
	public void SceneTap ()
	{
        //止めた状態でフリックタップ時の処理
		if (IsFlick == true && vMove == false) {
			// リスト動作の停止
			StopCoroutine("WaitListMove");
			// A tap during a horizontal flick freezes the list where it is. The tween is disabled,
			// MoveOffset takes the current x, and the flags are cleared so the next release can
			// snap to a page through CheckNextMove.
			MoveType = MOVETYPE.H;
			DownInput = false;
			tPotision.enabled = false;
            MoveOffset = tPotision.transform.localPosition.x;
			IsFlick = false;
			IsMove = false;
			return;
		}
		
		// タッチチェック
		if (TapCheck () == false) {
			return;
		}
		// DownInput marks that the next drag delta is the first of this touch, which is where the
		// drag axis is decided.
		DownInput = true;
	}

	// 入力のチェック
	private bool TapCheck ()
	{
		// Input is accepted only on the item list scene, when the scene allows list moves and no
		// tween, flick, move, preview stop or delayed jump is running.
		if (ListScene.ListScene != GoeListScene.LISTSCENE.ITEM) {
			return false;
		}
		if (ListScene.StopItemListMove == true) {
			return false;
		}
		if (ListScene.WaitTween == true) {
			return false;
		}
		if (IsFlick == true) {
			return false;
		}
		if (IsMove == true) {
			return false;
		}
		if (IsStop == true) {
			return false;
		}
		if (IsDelay == true) {
			return false;
		}
		return true;
	}
	
	public void RangeCallBack (GoeRangeSpecification.TYPE type)
	{
		// Any type other than NONE ends the vertical glide that Update runs.
		if (type != GoeRangeSpecification.TYPE.NONE) {
			vMove = false;
			IsFlick = false;
		}
	}
	
	// TweenPosition遅延
	private IEnumerator DelayMovePos (float moveOffset, float delayTime)
	{
		// IsDelay blocks TapCheck until the direct jump below is done.
		IsDelay = true;
		yield return new WaitForSeconds (delayTime);
		
		// 移動開始
		Vector3 lpos = frameTop.transform.localPosition;
		lpos.x = moveOffset;
		frameTop.transform.localPosition = lpos;
		
		
		IsDelay = false;
	}
	
	// 右ボタンタップ時処理
	private void TapArrowRightButton (GameObject Gameobject)
	{
		ArrowButtonTap (Gameobject, ARROW_BUTTON.RIGHT);
	}
	
	// 左ボタンタップ時処理
	private void TapArrowLeftButton (GameObject Gameobject)
	{
		ArrowButtonTap (Gameobject, ARROW_BUTTON.LEFT);
	}

	
	// アロータップ時処理
	private void ArrowButtonTap (GameObject Gameobject, ARROW_BUTTON arrowButton)
	{
		if (IsMove == true) {
			return;
		}
		//ロックタイプが横移動かどうかチェック
		if (lockType == MOVETYPE.H) {
			// A lockType of H forbids horizontal moves, which is what the arrows do.
			return;
		}
		// ボタンがタップされたら左右どちらかに移動
		OldIndex = NowIndex;
		if (arrowButton == ARROW_BUTTON.RIGHT) {
			NowIndex ++;
		}else if(arrowButton == ARROW_BUTTON.LEFT){
			NowIndex --;
		}

		
		if (NowIndex < 0) {
			NowIndex = 0;
		}
		// NowIndex is clamped to the pages, so tapping right on the last page leaves it unchanged
		// and no tween starts.
		if (NowIndex >= listCount) {
			NowIndex = listCount - 1;
		}
		MoveOffset = NowIndex * XOffset * -1f;
		

		
		if (OldIndex != NowIndex) {
			// The tween runs from wherever frameTop is now to the page position over 0.3 s.
			// WaitListMove is restarted with the same length, so the end-of-move updates fire when
			// the list lands.
			tPotision.from = frameTop.transform.localPosition;
			tPotision.to = new Vector3 (NowIndex * XOffset * -1f, tPotision.from.y, tPotision.from.z);
			tPotision.duration = 0.3f;
			tPotision.Reset ();
			tPotision.Play (true);
			IsMove = true;
			
			StopCoroutine("WaitListMove");
			StartCoroutine ("WaitListMove", 0.3f);
			// The target page is enabled now so it is visible during the slide.
			FrameEnable (NowIndex, true);
		}
	}
	
	// ListScene内でタッチした座標移動量
	public void inputTouchMoveDeltaEvent (Vector2 pos)
	{
		if(TapCheck () == false) {
			return;
		}
		// Until a frame exists for the focused page, for example while frames are still being
		// built, the drag is ignored.
		if (listFrame.Count <= NowIndex) {
			return;
		}
		
		// 初回取得時のみ動作する
		if (DownInput == true) {
			DownInput = false;
			// The first delta of a touch picks the axis: horizontal only when |x| exceeds |y| plus
			// FlickCorrectionY. For example, with a correction of 15, (30, 10) is horizontal and
			// (20, 10) is vertical.
			float distanceX = Mathf.Abs (pos.x);
			float distanceY = Mathf.Abs ( pos.y);
			if (distanceX > (distanceY + GoeDynamicStatusManager.Instance.FlickCorrectionY)) {
				MoveType = MOVETYPE.H;
			} else {
				MoveType = MOVETYPE.V;
				foreach (BriterenListItemFrame gilf in listFrame) {
					gilf.UpdateCheckRange (true);
				}
				nowListFrame = listFrame [NowIndex];
				nowListFrame.UpdateCheckRange (false);
			}
			if (MoveType == MOVETYPE.H) {
				// Neighbouring frames are shown so they slide into view during the drag.
				FrameEnableAllNotSellectFrame (true);
			}
		}
		
		// 水平移動のみ可能
		if (lockType != MOVETYPE.H && MoveType == MOVETYPE.H) {
			// The list moves at twice the finger delta and is clamped between 0 and the last page;
			// for example, five pages with XOffset 640 allow -2560 to 0.
			MoveOffset += pos.x * 2f;
			
			// リストの端で止める
			if (MoveOffset > 0f) {
				MoveOffset = 0f;
			}
			if (MoveOffset < (listCount - 1) * XOffset * -1f) {
				MoveOffset = (listCount - 1) * XOffset * -1f;
			}
			
			Vector3 setPos;
			
			setPos = frameTop.transform.localPosition;
			setPos.x = MoveOffset;
			
			frameTop.transform.localPosition = setPos;
		}
			// 垂直移動のみ可能
		else if (lockType != MOVETYPE.V && MoveType == MOVETYPE.V) {
			Vector3 setPos;
			// Vertical drags scroll only the focused frame's icon list, by the raw y delta.
			setPos = nowListFrame.iconListTop.transform.localPosition;
			setPos.y += pos.y;
			nowListFrame.iconListTop.transform.localPosition = setPos;
		}
	}
	
	// ListScene内でタッチ離したときの指の座標
	public void inputTouchUpEvent (Vector2 pos)
	{
		// タッチチェック
		if (TapCheck () == false) {
			return;
		}
		// A horizontal drag snaps to a page on release; resetting MoveType lets the next touch
		// choose its axis again.
		if (MoveType == MOVETYPE.H) {
			// 余りをオフセットで切り上げ/切り下げ処理
			CheckNextMove ();
		}
		MoveType = MOVETYPE.NONE;
	}
	
	// ListScene内タッチキャンセル時の指の座標
	public void inputTouchCancelEvent (Vector2 pos)
	{
		// タッチチェック
		if (TapCheck () == false) {
			return;
		}
		// 水平移動中タッチキャンセルで移動
		if (MoveType == MOVETYPE.H) {
			// 余りをオフセットで切り上げ/切り下げ処理
			CheckNextMove ();
		}
		MoveType = MOVETYPE.NONE;
	}
	
	// フリックイベント
	public void inputTouchFlickEvent (Vector2 pos)
	{
		// タッチチェック
		if (TapCheck () == false) {
			return;
		}
		if (listFrame.Count <= NowIndex) {
			return;
		}
		// 初回取得時のみ動作する
		if (MoveType == MOVETYPE.NONE) {
			// If no drag has chosen an axis yet, the flick itself decides it, using the same test
			// as the drag.
			float distanceX = Mathf.Abs (pos.x);
			float distanceY = Mathf.Abs (pos.y);
			if (distanceX > (distanceY + GoeDynamicStatusManager.Instance.FlickCorrectionY)) {
				MoveType = MOVETYPE.H;
			} else {
				MoveType = MOVETYPE.V;
			}
		}
		// 水平移動のみ可能
		if (MoveType == MOVETYPE.H) {
			
			if (lockType == MOVETYPE.H) {
				return;
			}
			OldIndex = NowIndex;
			IsFlick = true;
			IsMove = true;
			// The number of pages to move is the flick's x over FlickCoefficient, rounded, and at
			// least 1; a leftward flick (negative x) moves to later pages.
			float pageMove = Mathf.Abs (pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;
			pageMove = Mathf.Round (pageMove);
			if (pageMove <= 0) {
				pageMove = 1;
			}
			if (pos.x < 0) {
				NowIndex += (int)pageMove;
			} else {
				NowIndex -= (int)pageMove;
			}
			// When clamped, pageMove shrinks to the pages actually moved so the tween time fits.
			// For example, NowIndex 1 flicked back 3 gives -2, so pageMove becomes 1 and NowIndex
			// 0. At the other end, with five pages, NowIndex 3 flicked forward 4 gives 7, so
			// pageMove becomes 4 - 3 = 1.
			if (NowIndex < 0) {
				pageMove = NowIndex + pageMove;
				NowIndex = 0;
			}
			if (NowIndex >= listCount) {
				pageMove = (listCount - 1) - (NowIndex - pageMove);
				NowIndex = listCount - 1;
			}
			MoveOffset = NowIndex * XOffset * -1f;
			// Tweenの設定と実行
			tPotision.from = frameTop.transform.localPosition;
			tPotision.to = new Vector3 (NowIndex * XOffset * -1f, tPotision.from.y, tPotision.from.z);
			// Each page moved takes 0.3 s, both for the tween and for WaitListMove.
			tPotision.duration = pageMove * 0.3f;
			tPotision.Reset ();
			tPotision.Play (true);
			
			StopCoroutine("WaitListMove");
			StartCoroutine ("WaitListMove", pageMove * 0.3f);
			FrameEnable (NowIndex, true);
			FrameEnableAllNotSellectFrame (true);
		} else {
			if (nowListFrame != null) {
				// A vertical flick sets a glide target 0.3 of the flick's y beyond the current
				// icon position, and Update eases toward it.
				vMove = true;
				MovePos = nowListFrame.iconListTop.transform.localPosition;
				MovePos.y += pos.y * 0.3f;
			}
		}
		MoveType = MOVETYPE.NONE;
	}

	// Tween完了イベント
	public void CheckNextMove ()
	{
		if (lockType == MOVETYPE.H) {
			return;
		}
		OldIndex = NowIndex;
		// 水平移動完了イベント
		float offsetX = NowIndex * XOffset * -1f;

		// 一定以上移動しているならさらに1ページ横移動
		if (Mathf.Abs (Mathf.Abs (offsetX) - Mathf.Abs (MoveOffset)) > 100f) {
			// Ending more than 100 units from the current page moves one page further in the drag
			// direction; otherwise the list springs back to the same page. For example, with
			// XOffset 640 and NowIndex 2, offsetX is -1280; a MoveOffset of -1450 is 170 away and
			// offsetX is greater, so NowIndex becomes 3.
			if (offsetX > MoveOffset) {
				NowIndex ++;
			} else if (offsetX < MoveOffset) {
				NowIndex --;
			}
			if (NowIndex < 0) {
				NowIndex = 0;
			}
			if (NowIndex >= listCount) {
				NowIndex = listCount - 1;
			}
		}
		
		MoveOffset = NowIndex * XOffset * -1f;
		tPotision.from = frameTop.transform.localPosition;
		tPotision.to = new Vector3 (NowIndex * XOffset * -1f, tPotision.from.y, tPotision.from.z);
		tPotision.duration = 0.3f;
		tPotision.Reset ();
		tPotision.Play (true);
		IsMove = true;
		StopCoroutine("WaitListMove");
		StartCoroutine ("WaitListMove", 0.3f);
		FrameEnable (NowIndex, true);
	}
	
	// TweenPosition遅延
	public IEnumerator WaitListMove (float time)
	{
		// Runs once a move's time has passed; the StopCoroutine before each start means only the
		// latest move triggers these updates.
		yield return new WaitForSeconds (time);
		// 座標の設定に使用するので操作を受け付けるようにする
		IsFlick = false;
		IsMove = false;
		UpdateArrowState ();
		UpdateScrollBar ();
		// アイコン生成
		CreateItemIcon (NowIndex);
		// Once the move has ended, every frame but the focused one is hidden and the title is
		// updated without the change effect.
		FrameEnableAllNotSellectFrame (false);
		ListItemCollection.UpdateTitleLabel(NowIndex, false);
	}

	public void OnHorizontalBar(UIScrollBar sb)
	{
		// The first callback after Init is ignored, because Init sets this flag when it hooks up
		// the bar.
		if (CreateFrameBarChange == true) {
			CreateFrameBarChange = false;
			return;
		}
		if (TapCheck () == false) {
			return;
		}
		if (lockType == MOVETYPE.H) {
			return;
		}
		IsMove = true;
		OldIndex = NowIndex;
		// スクロール値からインデックスを算出
		float scrollValue = horizontalScrollBar != null ? horizontalScrollBar.scrollValue : 0;
		// The index is the scroll value divided into listCount equal slices, truncated. For
		// example, four pages and 0.6 give 2.4, so page 2; a value of 1.0 gives 4, which is
		// clamped to 3.
		NowIndex = (int)(scrollValue / (1.0f / listCount));
		
		if (NowIndex < 0) {
			NowIndex = 0;
		}
		if (NowIndex >= listCount) {
			NowIndex = listCount - 1;
		}
		
		// The bar jumps without a tween: DelayMovePos places frameTop after 0.1 s, and
		// WaitListMove finishes after the same 0.1 s.
		MoveOffset = NowIndex * XOffset * -1f;
		
		// 座標反映遅延処理開始
		StartCoroutine (DelayMovePos (MoveOffset, 0.1f));
		StopCoroutine("WaitListMove");
		StartCoroutine ("WaitListMove", 0.1f);
		FrameEnable (NowIndex, true);
	}
	
	public bool GetItemListIsMove(){
		return IsMove;
	}

	private void Update ()
	{
		if (vMove == true) {
			if (nowListFrame != null) {
				// SmoothDamp with a 0.1 s smoothing time eases the icon list toward MovePos,
				// carrying its speed in velocity between frames. Within 0.1 units the glide stops
				// and flick input is accepted again.
				nowListFrame.iconListTop.transform.localPosition = Vector3.SmoothDamp (nowListFrame.iconListTop.transform.localPosition, MovePos, ref velocity, 0.1f);
				if (Vector3.Distance (nowListFrame.iconListTop.transform.localPosition, MovePos) <= 0.1f) {
					vMove = false;
					IsFlick = false;
				}
			} else {
				// If there is no focused frame, the glide is simply cancelled.
				vMove = false;
				IsFlick = false;
			}
		}
	}

	void inputBackButtonEvent()
	{
		// The back button only acts while the supporter preview is open, and hands the closing to
		// the pet preview.
		if (NowProgress == COLLECTION_ITEM_PROGRESS.CIP_SUPPORTER_PREVIEW) {
			PetPreView.TapPetBackButtonList ();
		}
	}

}
