/*
 * Turns touch input into horizontal paging between slot frames and into button taps. SceneTap
 * records the press position, time and current index, touch-move events drag the frame group and
 * add to a velocity that Update decays each frame, and touch-up or cancel calls CheckNextMove,
 * which pages by one when the velocity reached flicVelocity. Button handlers need TapOKCheck (menu
 * mode, no overlay) and TapCheck (a short, nearly still press), then snap back to the pressed
 * index with RollbackMove before acting. StartMoveList sets isMoveList and asks the scene to
 * activate and scroll; FinMoveFrmae clears it and highlights the matching number ball.
 */
using UnityEngine;
using System.Collections.Generic;

public class BriterenSlotScene2TapManager : MonoBehaviour
{

	public GameObject MainFrame;
	public GameObject SlotNumRoot;
	public GameObject NumBallPrefab;
	public GoeSlotScene2 SlotScene;

	public TweenPosition FrameTween;

	/// <summary>
	/// Velocity is multiplied by this every frame, so with 0.9 about 35 percent of it is left after
	/// 10 frames.
	/// </summary>
	public float damping = 0.9f;

	/// <summary>
	/// TapCheck treats a press as a tap only when both the elapsed time and the pointer travel are
	/// strictly below these limits.
	/// </summary>
	public float tapApprovalTime;
	public float tapApprovalDistance;
	public float flicVelocity = 10f;

	/// <summary>
	/// Press state captured in SceneTap, and the index RollbackMove returns to.
	/// </summary>
	private Vector3 pressPosition;
	private float velocity = 0f;
	private int pressIndex = 0;

	private enum FRAME_MODE
	{
		In,
		Out,
	}
	;

	private FRAME_MODE FrameMode = FRAME_MODE.In;

	private float MoveOffset = 0f;

	public int NowIndex = 0;
	public int MaxIndex = 0;

	/// <summary>
	/// While true, drags no longer move the frame group, and ball taps and the buy-ticket button
	/// are ignored.
	/// </summary>
	private bool isMoveList = false;

	private List<BriterenNumBall> NumBallList = new List<BriterenNumBall>();

	private bool SecondMove = true;

	private float pressTime { get; set; }

	public bool DownMessage = false;

	public string sePath;

	public float volume = 1.0f;
	public float pitch = 1.0f;

	private int BallInterval = 40;

	/// <summary>
	/// The handlers are added here and removed in OnDisable, so a disabled manager stops reacting
	/// to the input manager's events.
	/// </summary>
	void OnEnable()
	{
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
	}

	void OnDisable()
	{

		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
	}

	void Update()
	{
		// The decay runs once per frame, so how fast a flick fades depends on the frame rate.
		velocity *= damping;
	}

	public void SceneTap()
	{
		// In the shop modes the earlier press state is kept unchanged.
		if(SlotScene.slotMode == BriterenSlotScene2Paramater.SlotMode.TicketShop)
		{
			return;
		}

		if(SlotScene.slotMode == BriterenSlotScene2Paramater.SlotMode.TicketPurchase)
		{
			return;
		}

		pressPosition = Input.mousePosition;
		pressTime = Time.time;
		pressIndex = NowIndex;

		// Clearing velocity stops a new press from inheriting the last flick.
		velocity = 0f;
	}

	private void SceneClick()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		CheckNextMove(0);
	}

	private void TapArrowL()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(TapCheck())
		{
			ArrowButtonTap(false);
		}
	}

	private void TapArrowR()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(TapCheck())
		{
			ArrowButtonTap(true);
		}
	}

	/// <summary>
	/// Besides the usual checks, this button is refused while frames scroll or RootTween is still
	/// playing.
	/// </summary>
	private void PushBuyTicketButton()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(isMoveList == true)
		{
			return;
		}

		if(SlotScene.RootTween.enabled == true)
		{
			return;
		}

		if(TapCheck())
		{
			// A press on a button may have dragged the frames slightly, so they scroll back to the
			// index held at press time first.
			RollbackMove();
			SlotScene.PushBuyTicket();
		}
	}

	private void TapInfoButton()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(TapCheck())
		{
			RollbackMove();
			SlotScene.FrameManager.UpdateInfoMessage();
		}
	}

	private void TapLineupButton()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(TapCheck())
		{
			RollbackMove();
			SlotScene.FrameManager.TapLineupButton();
		}
	}

	private void TapMovieButton()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(TapCheck())
		{
			RollbackMove();
			SlotScene.FrameManager.TapMovieButton();
		}
	}

	private void Tap1RunButton()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(TapCheck())
		{
			RollbackMove();
			// The single-run and free-run buttons both pass true; the ten-run button passes false.
			SlotScene.CheckSlotRun(true);
		}
	}

	private void Tap10RunButton()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(TapCheck())
		{
			RollbackMove();
			SlotScene.CheckSlotRun(false);
		}
	}

	private void TapFreeRunButton()
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		if(TapCheck())
		{
			RollbackMove();
			SlotScene.CheckSlotRun(true);
		}
	}

	/// <summary>
	/// Steps one frame right when isr is true and left otherwise; for example, with MaxIndex 3,
	/// stepping right from index 2 clamps back to 2.
	/// </summary>
	public void ArrowButtonTap(bool isr)
	{
		if(TapCheck() == false)
		{
			return;
		}

		isMoveList = true;

		GoeSoundManager2.Instance.PlayAssetSe(sePath, volume, pitch);

		int oldIndex = NowIndex;

		if(isr)
		{
			NowIndex++;
		}
		else
		{
			NowIndex--;
		}

		NowIndex = Mathf.Clamp(NowIndex, 0, (MaxIndex - 1));

		FrameMode = FRAME_MODE.Out;
		StartMoveList(oldIndex);
	}

	private bool TapCheck()
	{
		// The distance uses the pointer position at the time of this call, not at release.
		if((Time.time - pressTime) < tapApprovalTime
			&& Vector3.Distance(pressPosition, Input.mousePosition) < tapApprovalDistance)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Input is accepted only in SlotMenu with no check-slot, ticket-info or item-preview overlay
	/// shown.
	/// </summary>
	protected bool TapOKCheck()
	{
		if(SlotScene.DrawCheckSlot)
		{
			return false;
		}

		if(SlotScene.DrawTicketInfo)
		{
			return false;
		}

		if(SlotScene.slotMode != BriterenSlotScene2Paramater.SlotMode.SlotMenu)
		{
			return false;
		}

		if(SlotScene.DrawItemPreViewFlg == true)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// With dir 0 the move comes from velocity: for example, with flicVelocity 10, a velocity of
	/// -14 (a leftward drag) goes to the next index, while 6 keeps the index.
	/// </summary>
	private void CheckNextMove(int dir)
	{
		if(GoeDynamicStatusManager.Instance.SlotData.SlotInfos.Length <= 1)
		{
			// SlotListが無いor１つの場合は移動できない
			return;
		}

		int oldIndex = NowIndex;

		if(dir != 0)
		{
			NowIndex += dir;
		}
		else
		{
			// 慣性
			if(Mathf.Abs(velocity) >= flicVelocity)
			{
				// Negative velocity comes from leftward drags, since deltas are added as they
				// arrive, and it pages forward.
				if(velocity < 0f)
				{
					NowIndex++;
				}
				else
				{
					NowIndex--;
				}

				velocity = 0f;
			}
		}

		NowIndex = Mathf.Clamp(NowIndex, 0, (MaxIndex - 1));

		FrameMode = FRAME_MODE.Out;
		// StartMoveList runs even when the index is unchanged, so a partial drag scrolls back onto
		// the current frame.
		StartMoveList(oldIndex);
	}

	private void RollbackMove()
	{
		int oldIndex = NowIndex;
		NowIndex = pressIndex;
		FrameMode = FRAME_MODE.Out;
		StartMoveList(oldIndex);
	}

	/// <summary>
	/// isMoveList is set only when the index really changes, and the scene activates the target
	/// frame before it scrolls to it.
	/// </summary>
	private void StartMoveList(int OldIndex)
	{
		if(OldIndex != NowIndex)
		{
			isMoveList = true;
		}

		MoveOffset = 0f;
		SecondMove = true;

		SlotScene.ActiveMainFrame(NowIndex, OldIndex);

		SlotScene.ScrollMainFrame(NowIndex);
	}

	/// <summary>
	/// Called when a frame scroll finishes; until then, drags and ball taps stay blocked.
	/// </summary>
	public void FinMoveFrmae()
	{
		UpdateNumBall(NowIndex);
		isMoveList = false;
	}

	/// <summary>
	/// index is the 1-based ball number, so ball 3 selects index 2; taps are ignored while
	/// scrolling, when out of range, or on the current frame.
	/// </summary>
	public virtual void TapBallMove(int index)
	{
		if(isMoveList == true)
		{
			return;
		}

		int Pos = (index - 1);

		if(Pos < 0)
		{
			return;
		}

		if(Pos >= MaxIndex)
		{
			return;
		}

		if(Pos == NowIndex)
		{
			return;
		}

		int OldIndex = NowIndex;

		NowIndex = Pos;

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f);

		StartMoveList(OldIndex);
	}

	/// <summary>
	/// Builds one ball per frame, numbered from 1 and spaced BallInterval apart, centered on
	/// SlotNumRoot.
	/// </summary>
	public void InitNumBall()
	{
		NumBallList.Clear();

		for(int i = 0; i < MaxIndex; i++)
		{
			GameObject obj = Instantiate(NumBallPrefab);
			BriterenNumBall scr = obj.GetComponent<BriterenNumBall>();
			scr.transform.parent = SlotNumRoot.transform;
			scr.transform.localScale = Vector3.one;
			scr.TapManager = this;
			scr.SetNumber((i + 1));
			NumBallList.Add(scr);
		}

		// Centering example with spacing 40: four balls give 40 times 1 plus 20, which is 60, so x
		// runs -60, -20, 20, 60; three balls give 40, so x runs -40, 0, 40.
		int SetPosition = 0;
		if((MaxIndex % 2) == 0)
		{
			SetPosition = BallInterval * ((MaxIndex / 2) - 1) + (BallInterval / 2);
		}
		else
		{
			SetPosition = BallInterval * ((MaxIndex - 1) / 2);
		}
		SetPosition *= -1;
		for(int i = 0; i < MaxIndex; i++)
		{
			BriterenNumBall scr = NumBallList[i];
			Vector3 Pos = new Vector3(0f, 0f, 0f);
			Pos.x = (SetPosition + (BallInterval * i));
			scr.transform.localPosition = Pos;
		}
		// The first ball is highlighted, whatever NowIndex holds.
		UpdateNumBall(0);
	}

	/// <summary>
	/// Only the ball at index shows the selected image; an index outside the range leaves every
	/// ball unselected.
	/// </summary>
	public void UpdateNumBall(int index)
	{
		for(int i = 0; i < MaxIndex; i++)
		{
			BriterenNumBall scr = NumBallList[i];
			if(index == i)
			{
				scr.SetImage(true);
			}
			else
			{
				scr.SetImage(false);
			}
		}
	}

	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if(DownMessage == true)
		{
			return;
		}

		if(TapOKCheck() == false)
		{
			return;
		}

		if(SlotScene.WebViewerScr != null)
		{
			return;
		}

		if(GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}

		if(GoeDynamicStatusManager.Instance.SlotData.SlotInfos.Length <= 1)
		{
			// SlotListが無いor１つの場合は移動できない
			return;
		}

		// Offset and velocity both collect raw x deltas, so fast or long drags build up a flick.
		MoveOffset += pos.x;

		velocity += pos.x;

		// During a paging scroll the group is left to the scene, so a drag only adds to velocity.
		if(isMoveList == false)
		{
			SlotScene.mainFrameGroupTargetX += pos.x;

			SlotScene.UpdateScrollPosition();
		}
	}

	private void inputTouchUpEvent(Vector2 pos)
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		CheckNextMove(0);

	}

	/// <summary>
	/// A cancelled touch settles the same way as a released one.
	/// </summary>
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if(TapOKCheck() == false)
		{
			return;
		}

		CheckNextMove(0);
	}
}
