/*
 * Drives a horizontally paged list of frames, one frame per dictionary entry, where each frame
 * also scrolls its own icons vertically. Touch events from BriterenInputManager, the arrow buttons
 * and an optional scroll bar all change NowIndex. They then either tween frameTop through
 * tPotision or place it directly, and the WaitListMove coroutine settles the state once the motion
 * ends. IsMove, IsFlick, IsStop and IsDelay gate most input through TapCheck, while vMove marks a
 * vertical inertia scroll that Update runs. Init or InitSetList must run before ProcessStart,
 * because CreateFrame builds listFrame and listCount, which everything else reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GoeCollectionListControl : MonoBehaviour {

	public enum MOVETYPE
	{
		NONE,	//無し
		H,	//横移動
		V	//縦移動
	}
	
	private enum ARROW_BUTTON
	{
		RIGHT,
		LEFT,
	}
	
	/// <summary>
	/// The axis named here is the blocked one: H stops paging, V stops vertical icon scrolling, and
	/// NONE allows both.
	/// </summary>
	public MOVETYPE lockType;
	
	public GameObject framePrefab;
	
	public GameObject frameTop;
	
	public float intervalPosition;
	
	/// <summary>
	/// Target local position of the current frame's iconListTop during a vertical flick; Update
	/// eases toward it.
	/// </summary>
	private	Vector3 MovePos;
	private bool vMove;
	protected Dictionary<int, List<GoeCollectionObjectInfo>> itemList = new Dictionary<int, List<GoeCollectionObjectInfo>>();
	protected List<GoeCollectionFrameControl> listFrame = new List<GoeCollectionFrameControl>();
	public int NowIndex;
	public int OldIndex;
	
	/// <summary>
	/// Number of frames built by CreateFrame; every page clamp uses it as the upper bound.
	/// </summary>
	private int listCount = 0;
	private Vector3 velocity = Vector3.zero;
	
	private GoeCollectionFrameControl nowListFrame;
	private MOVETYPE MoveType;

	/// <summary>
	/// Horizontal x of frameTop for the current drag or target page. Page n sits at -n * XOffset,
	/// so valid values run from 0 down to -(listCount-1) * XOffset.
	/// </summary>
	private float MoveOffset;
	public float XOffset;
	public TweenPosition tPotision;
	
	protected bool IsMove { get; set; }
	protected bool IsFlick { get; set; }
	
	/// <summary>
	/// Set by SceneTap and cleared by the first move delta, so the drag axis is chosen only once
	/// per touch.
	/// </summary>
	private bool DownInput { get; set; }
	
	public UIScrollBar horizontalScrollBar;
	public UISprite ScrollBarFront;
	/// <summary>
	/// Pixel width and start offset that UpdateScrollBar uses to place ScrollBarFront.
	/// </summary>
	int BackGroundSize = 558;
	int PagePointSize = 35;
	public bool IsStop { get; set; }
	private bool IsDelay { get; set; }
	
	public GameObject buttonArrowRight;
	public GameObject buttonArrowLeft;
	
	public bool isItem;
	
	public GameObject eventReceiver;
	public string callWhenFinished;
	
	/// <summary>
	/// Makes OnHorizontalBar ignore its first callback after CreateFrame subscribes to the bar.
	/// </summary>
	private bool CreateFrameBarChange { get; set; }
	
	/// <summary>
	/// Subscribes to the global touch events while enabled; OnDisable removes the same handlers, so
	/// a disabled list stops reacting.
	/// </summary>
	private void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}

	private void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}
	
	
	public virtual void Init()
	{
		CreateFrame(false);
	}
	public virtual void InitSetList( Dictionary<int, List<GoeCollectionObjectInfo>> list )
	{
		itemList = list;
		CreateFrame(false);
	}
	
	/// <summary>
	/// Resets the view to NowIndex: only the current frame stays active, and frameTop jumps to that
	/// page. WaitListMove with a zero delay runs the settle steps later, while the flags below are
	/// cleared at once.
	/// </summary>
	public virtual void ProcessStart()
	{
		if (listCount <= 1 && horizontalScrollBar != null)
			horizontalScrollBar.gameObject.SetActiveRecursively(false);
		
		UpdateArrowState();
		
		foreach (GoeCollectionFrameControl listFrameLoop in listFrame)
		{
			listFrameLoop.ProcessStart();
		}
		
		FadePerformDisable();
		FrameEnable(NowIndex, true);
		if (tPotision != null)
		{
			tPotision.Reset();
			// For example, NowIndex 2 with XOffset 600 places frameTop at x = -1200.
			MoveOffset = NowIndex * XOffset * -1;
			
			frameTop.transform.localPosition = new Vector3(MoveOffset, tPotision.from.y, tPotision.from.z);

			StartCoroutine("WaitListMove", 0f);
		}
		IsMove    = false;
		IsFlick   = false;
		IsStop    = false;
		IsDelay   = false;
	}
	
	public virtual void ProcessEnd()
	{
	}
	
	/// <summary>
	/// Instantiates one frame per itemList entry at x = intervalPosition * its position, links it
	/// back to this control and fills it through CreateIconList. Inside this method, isItem is the
	/// parameter and not the field.
	/// </summary>
	protected void CreateFrame(bool isItem)
	{
		listCount = 0;
		
		foreach (var listData in itemList)
		{
			GameObject frame = Instantiate(framePrefab);
			frame.transform.parent = frameTop.transform;
			frame.transform.localPosition = new Vector3(intervalPosition * listCount, 0, 0);
			frame.transform.localRotation = Quaternion.identity;
			frame.transform.localScale = Vector3.one;
			
			GoeCollectionFrameControl script = frame.GetComponent<GoeCollectionFrameControl>();
			script.TopObject = gameObject;
			script.CollectionListControl = this;
			script.CreateIconList(listData.Value, isItem);
			script.UpdateCheckRange(true);
			
			listFrame.Add(script);
			listCount ++;
		}
		
		// NowIndex must already lie within the built frames here.
		nowListFrame = listFrame[NowIndex];
		
		UpdateArrowState();

		if (horizontalScrollBar != null)
		{
			CreateFrameBarChange = true;
			horizontalScrollBar.onChange += OnHorizontalBar;
			// With 4 pages the bar size is 1/3.
			horizontalScrollBar.barSize = 1f / (listCount - 1);
		}
	
	}
	
	
	/// <summary>
	/// A tap during a horizontal flick tween stops the tween where it is and takes the current x as
	/// MoveOffset, so the next drag continues from the visible position. Otherwise the tap arms
	/// DownInput for axis detection.
	/// </summary>
	public void SceneTap()
	{
		if (IsFlick && !vMove)
		{
			StopCoroutine("WaitListMove");
			MoveType = MOVETYPE.H;
			DownInput = false;
			tPotision.enabled = false;
			MoveOffset = tPotision.transform.localPosition.x;
			IsFlick = false;
			IsMove = false;
		}
		else
		{
		
			if (!TapCheck())
				return;
			
			DownInput = true;
		}
	}
	
	private bool TapCheck()
	{
		if (IsFlick)
			return false;
		
		if (IsMove)
			return false;
		
		if (IsStop)
			return false;
		
		if (IsDelay)
			return false;
		
		return true;
	}
	
	
	/// <summary>
	/// On the first delta after a tap, x must exceed y by FlickCorrectionY for a horizontal drag. A
	/// horizontal drag moves frameTop by twice delta x, kept within the page bounds; a vertical
	/// drag moves only the current frame's iconListTop by delta y.
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if (!TapCheck())
			return;
		
		if (DownInput)
		{
			DownInput = false;
		
			float AbsPos_x = Mathf.Abs(pos.x);
			float AbsPos_y = Mathf.Abs(pos.y);
			
			if (AbsPos_x > AbsPos_y + GoeDynamicStatusManager.Instance.FlickCorrectionY)
			{
				MoveType = MOVETYPE.H;
			}
			else
			{
				MoveType = MOVETYPE.V;
				// Every frame gets UpdateCheckRange(true) before the current one gets false, so
				// only the current frame ends in the false state.
				foreach (GoeCollectionFrameControl script in listFrame)
					script.UpdateCheckRange(true);
				
				nowListFrame = listFrame[NowIndex];
				nowListFrame.UpdateCheckRange(false);
			}
			
			if (MoveType == MOVETYPE.H)
				FrameEnableAllNotSellectFrame(true);
		}
		
		if (lockType != MOVETYPE.H && MoveType == MOVETYPE.H)
		{
			MoveOffset += pos.x*2;
			if (MoveOffset>0)
				MoveOffset = 0;
			if (MoveOffset<(listCount-1) * XOffset * -1)
				MoveOffset = (listCount-1) * XOffset * -1;
			
			Vector3 fpos = frameTop.transform.localPosition;
			fpos.x = MoveOffset;
			frameTop.transform.localPosition = fpos;
			
		}
		else if (lockType != MOVETYPE.V && MoveType == MOVETYPE.V)
		{
			Vector3 pos2 = nowListFrame.iconListTop.transform.localPosition;
			pos2.y += pos.y;
			nowListFrame.iconListTop.transform.localPosition = pos2;
		}
	}
	/// <summary>
	/// A release after a horizontal drag snaps to a page through CheckNextMove, then the axis is
	/// reset for the next touch.
	/// </summary>
	private void inputTouchUpEvent(Vector2 pos)
	{
		if (!TapCheck())
			return;
		
		if (MoveType == MOVETYPE.H)
			CheckNextMove();

		MoveType = MOVETYPE.NONE;
	}
	
	/// <summary>
	/// A cancelled touch is settled the same way as a release.
	/// </summary>
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if (!TapCheck())
			return;
		
		if (MoveType == MOVETYPE.H)
			CheckNextMove();

		MoveType = MOVETYPE.NONE;
	}

	private void inputTouchFlickEvent(Vector2 pos)
	{
		if (!TapCheck())
			return;
		
		if (MoveType == MOVETYPE.NONE)
		{
			float AbsPos_x = Mathf.Abs(pos.x);
			float AbsPos_y = Mathf.Abs(pos.y);
			if (AbsPos_x > AbsPos_y + GoeDynamicStatusManager.Instance.FlickCorrectionY)
			{
				MoveType = MOVETYPE.H;
			}
			else
			{
				MoveType = MOVETYPE.V;
			}
		}
		
		if (MoveType == MOVETYPE.H)
		{
			if (lockType == MOVETYPE.H)
				return;
			
			OldIndex = NowIndex;
			IsFlick = true;
			
			// The page step is |pos.x| / FlickCoefficient, rounded and at least 1. A flick with
			// negative x moves to later pages.
			float posinterval = Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;
			posinterval = Mathf.Round(posinterval);
			if (posinterval <= 0)
				posinterval = 1;
			
			if (pos.x < 0)
				NowIndex += (int)posinterval;
			if (pos.x >= 0)
				NowIndex -= (int)posinterval;
			
			//少ないだけ
			if (NowIndex < 0)
			{
				// posinterval becomes the number of pages actually travelled. For example, a step
				// of 3 from index 1 toward earlier pages gives -2, so posinterval = 1 and NowIndex
				// = 0.
				posinterval = NowIndex + posinterval;
				NowIndex = 0;
			}
			
			//多すぎるだけ
			if (NowIndex >= listCount)
			{
				// For example, with listCount 3, a step of 3 from index 1 gives NowIndex 4, so
				// posinterval = 2 - (4 - 3) = 1 and NowIndex = 2.
				posinterval = (listCount -1) - (NowIndex - posinterval);
				NowIndex = listCount - 1;
			}
			
			MoveOffset = NowIndex * XOffset * -1;
			
			tPotision.from = frameTop.transform.localPosition;
			tPotision.to = new Vector3(NowIndex * XOffset * -1, tPotision.from.y, tPotision.from.z);
			// Tween time scales with the pages travelled, at 0.3 s per page, and WaitListMove
			// waits the same time.
			tPotision.duration = posinterval * 0.3f;
			tPotision.Reset();
			tPotision.Play(true);
			
			StopCoroutine("WaitListMove");
			StartCoroutine("WaitListMove", posinterval * 0.3f);
			
			FrameEnable(NowIndex, true);
			
			FrameEnableAllNotSellectFrame(true);
		}
		else if (lockType != MOVETYPE.V)
		{
			// A vertical flick sets a target 0.3 × flick y beyond the current icon list position,
			// which Update then eases toward.
			vMove = true;
			MovePos = nowListFrame.iconListTop.transform.localPosition;
			MovePos.y += pos.y * 0.3f;
		}

		MoveType = MOVETYPE.NONE;
	}
	
	/// <summary>
	/// Ends a running vertical inertia scroll and clears IsFlick so input is accepted again.
	/// </summary>
	public void RangeCallBack()
	{
		if (vMove)
		{
			vMove = false;
			IsFlick = false;
		}
	
	}
	
	/// <summary>
	/// Eases iconListTop toward MovePos with SmoothDamp using 0.1 s smoothing. The scroll ends
	/// within 0.1 units of the target, or at once if there is no current frame.
	/// </summary>
	void Update()
	{
		if (vMove)
		{
			if (nowListFrame != null)
			{
				nowListFrame.iconListTop.transform.localPosition = Vector3.SmoothDamp(nowListFrame.iconListTop.transform.localPosition, MovePos, ref velocity, 0.1f);
				if (Vector3.Distance(nowListFrame.iconListTop.transform.localPosition, MovePos) <= 0.1f)
				{
					vMove = false;
					IsFlick = false;
				}
			}
			else
			{
				vMove = false;
				IsFlick = false;
			}
		}
	}

	/// <summary>
	/// Snaps after a drag: if the dragged x differs from the current page's x by more than 100
	/// units, the index moves one page toward the drag. For example, with XOffset 600 and NowIndex
	/// 1, the page x is -600; dragging to -750 gives a difference of 150, so NowIndex becomes 2.
	/// </summary>
	private void CheckNextMove()
	{
		if (lockType == MOVETYPE.H)
			return;

		OldIndex = NowIndex;
		
		var nowpos = NowIndex * XOffset * -1;
		if (Mathf.Abs(Mathf.Abs(nowpos) - Mathf.Abs(MoveOffset)) > 100)
		{
			if (nowpos > MoveOffset)
				NowIndex ++;
			else if (nowpos < MoveOffset)
				NowIndex --;
			
			if (NowIndex < 0)
				NowIndex = 0;
			if (NowIndex >= listCount)
				NowIndex = listCount - 1;
		}
		
		MoveOffset = NowIndex * XOffset * -1;
		
		tPotision.from = frameTop.transform.localPosition;
		tPotision.to = new Vector3(NowIndex * XOffset * -1, tPotision.from.y, tPotision.from.z);
		tPotision.duration = 0.3f;
		tPotision.Reset();
		tPotision.Play(true);
		
		// IsMove blocks further input through TapCheck until WaitListMove clears it.
		IsMove = true;

		StopCoroutine("WaitListMove");
		StartCoroutine("WaitListMove", 0.3f);
		
		FrameEnable(NowIndex, true);
	}
	
	/// <summary>
	/// Runs once the motion ends: it clears IsFlick and IsMove, refreshes the arrows and scroll
	/// bar, creates item icons for the current frame and deactivates the other frames. It is
	/// started by name, so the StopCoroutine calls before each start leave only the latest wait
	/// running.
	/// </summary>
	IEnumerator WaitListMove(float time)
	{
		yield return new WaitForSeconds(time);
		IsFlick = false;
		IsMove  = false;
		
		UpdateArrowState();
		UpdateScrollBar();
		CreateItemIcon(NowIndex);
		FrameEnableAllNotSellectFrame(false);
		// The finish message is sent only for item lists that have a receiver and a method name.
		if (isItem && eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Jumps to the page under the scroll value: index = value × listCount, truncated and clamped.
	/// For example, with 4 pages, 0.6 gives 2, and 1.0 gives 4, which is clamped to 3.
	/// </summary>
	private void OnHorizontalBar(UIScrollBar sb)
	{
		
		if (CreateFrameBarChange)
		{
			CreateFrameBarChange = false;
			return;
		}
		
		if (!TapCheck())
			return;
		
		if (lockType == MOVETYPE.H)
			return;

		IsMove = true;
		OldIndex = NowIndex;
		
		float val = horizontalScrollBar != null ? horizontalScrollBar.scrollValue : 0;

		NowIndex = (int)(val / (1f / listCount));
		if (NowIndex < 0)
			NowIndex = 0;
		if (NowIndex >= listCount)
			NowIndex = listCount - 1;
		
		MoveOffset = NowIndex * XOffset * -1;
		
		// The frame is placed without a tween after 0.1 s.
		StartCoroutine(DelayMovePos(MoveOffset, 0.1f));
		
		StopCoroutine("WaitListMove");
		StartCoroutine("WaitListMove", 0.1f);
		
		FrameEnable(NowIndex, true);
		
	}
	
	/// <summary>
	/// IsDelay blocks TapCheck for the delay, so no drag starts before frameTop is moved.
	/// </summary>
	IEnumerator DelayMovePos(float moveOffset, float delayTime)
	{
		IsDelay = true;
		yield return new WaitForSeconds(delayTime);
		
		Vector3 lpos = frameTop.transform.localPosition;
		lpos.x = moveOffset;
		frameTop.transform.localPosition = lpos;
		IsDelay = false;
	}
	
	/// <summary>
	/// Places ScrollBarFront at BackGroundSize/(listCount-1) per page plus PagePointSize. For
	/// example, with 4 pages and NowIndex 2 this gives 186 × 2 + 35 = 407.
	/// </summary>
	private void UpdateScrollBar()
	{
		if (horizontalScrollBar == null)
			return;
		
		if (listCount <= 1)
			return;
		
		Vector3 tempPos;
		tempPos = ScrollBarFront.transform.localPosition;
		
		if (listCount > 1)
			tempPos.x = (BackGroundSize / (float)(listCount - 1) ) * NowIndex + PagePointSize;
		else
			tempPos.x = (BackGroundSize / (float)listCount) * NowIndex + PagePointSize;
		
		ScrollBarFront.transform.localPosition = tempPos;
	}

	/// <summary>
	/// Right moves to the next page and left to the previous one, both through ArrowButtonTap.
	/// </summary>
	void TapArrowRightButton( GameObject Gameobject )
	{
		ArrowButtonTap( Gameobject, ARROW_BUTTON.RIGHT );
	}
	void TapArrowLeftButton( GameObject Gameobject )
	{
		ArrowButtonTap( Gameobject, ARROW_BUTTON.LEFT );
	}
	
	/// <summary>
	/// Only IsMove and the lock block this. At either end the clamp leaves NowIndex unchanged, and
	/// nothing moves.
	/// </summary>
	void ArrowButtonTap( GameObject Gameobject, ARROW_BUTTON arrowButton )
	{
		if (IsMove)
			return;
		
		if (lockType == MOVETYPE.H)
			return;

		OldIndex = NowIndex;
		
		if (arrowButton == ARROW_BUTTON.RIGHT)
			NowIndex ++;
		else if (arrowButton == ARROW_BUTTON.LEFT)
			NowIndex --;
		
		if (NowIndex < 0)
			NowIndex = 0;

		if (NowIndex >= listCount)
			NowIndex = listCount - 1;
		
		MoveOffset = NowIndex * XOffset * -1;
		
		if (OldIndex != NowIndex)
		{
			tPotision.from = frameTop.transform.localPosition;
			tPotision.to = new Vector3(NowIndex * XOffset * -1, tPotision.from.y, tPotision.from.z);
			tPotision.duration = 0.3f;
			tPotision.Reset();
			tPotision.Play(true);
			
			IsMove = true;

			StopCoroutine("WaitListMove");
			StartCoroutine("WaitListMove", 0.3f);
			
			FrameEnable(NowIndex, true);
		}
	}
	
	/// <summary>
	/// Shows only the arrows that lead to an existing page; both are hidden when there is at most
	/// one page.
	/// </summary>
	private void UpdateArrowState()
	{
		if (buttonArrowRight == null || buttonArrowLeft == null)
			return;
		
		if (listCount <= 1)
		{
			buttonArrowRight.SetActiveRecursively(false);
			buttonArrowLeft.SetActiveRecursively(false);
		}
		else if (NowIndex == 0)
		{
			buttonArrowRight.SetActiveRecursively(true);
			buttonArrowLeft.SetActiveRecursively(false);
		}
		else if (NowIndex == listCount - 1)
		{
			buttonArrowRight.SetActiveRecursively(false);
			buttonArrowLeft.SetActiveRecursively(true);
		}
		else
		{
			buttonArrowRight.SetActiveRecursively(true);
			buttonArrowLeft.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Deactivates every frame except the current one, then recycles the item icons of all frames,
	/// the current one included.
	/// </summary>
	private void FadePerformDisable()
	{
		for (int cnt = 0; cnt < listFrame.Count; cnt++)
		{
			if (NowIndex == cnt)
				continue;
			
			listFrame[cnt].gameObject.SetActiveRecursively(false);
		}
		AllRecycleItemIcon();
	}
	
	/// <summary>
	/// Does nothing for an out-of-range index or when the frame's active state already matches
	/// flag. Activating calls the frame's ProcessStart; deactivating recycles its item icons.
	/// </summary>
	private void FrameEnable(int index, bool flag)
	{
		if (index >= listFrame.Count)
			return;
		if (index < 0)
			return;
		
		GoeCollectionFrameControl script = listFrame[index];
		if (script.gameObject.active == flag)
			return;
		
		script.gameObject.SetActiveRecursively(flag);
		
		if (flag)
			script.ProcessStart();
		else
			script.RecycleItemIcon();
	}
	
	/// <summary>
	/// Activates frames up to num pages on each side of NowIndex, clamped to the list. For example,
	/// NowIndex 0 with num 2 enables frames 1 and 2.
	/// </summary>
	private void FrameEnableAboutNowIndex(int num)
	{
		int maxnum = NowIndex + num;
		
		if (maxnum >= listFrame.Count)
			maxnum = listFrame.Count - 1;
		
		int minnum = NowIndex - num;
		
		if (minnum < 0)
			minnum = 0;
		
		for (int i = minnum; i <= maxnum; i++)
		{
			if (i == NowIndex)
				continue;
			
			FrameEnable(i,true);
		}
	}
	
	/// <summary>
	/// Applies FrameEnable to every frame except the current one.
	/// </summary>
	private void FrameEnableAllNotSellectFrame(bool flag)
	{
		for (int i = 0; i < listFrame.Count; i++)
		{
			if (i == NowIndex)
				continue;
			FrameEnable(i, flag);
		}
	}
	
	private void CreateItemIcon(int index)
	{
		if (index >= listFrame.Count)
			return;
		if (index < 0)
			return;
		
		GoeCollectionFrameControl script = listFrame[index];
		script.CreateItemIconStart();
	}
	
	public void AllRecycleItemIcon()
	{
		for (int i = 0; i < listFrame.Count; i++)
		{
			GoeCollectionFrameControl script = listFrame[i];
			script.RecycleItemIcon();
		}
	}
	
}
