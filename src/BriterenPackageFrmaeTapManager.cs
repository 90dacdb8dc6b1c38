using UnityEngine;

/// <summary>
/// Page moves between the package frames of the ticket shop: drags and flicks scroll the frames
/// of the shop's package frame manager, and the numbered balls jump to a page. The ball row is the
/// gacha screen's.
/// </summary>
public class BriterenPackageFrmaeTapManager : BriterenSlotScene2TapManager
{
	[HideInInspector]
	public GoeTicketShop TicketScene;

	private float moveVelocity = 0f;
	private bool moving = false;

	void OnEnable()
	{
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
	}

	void OnDisable()
	{
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
	}

	void Update()
	{
		moveVelocity *= damping;
	}

	private BriterenPackageFrameManager FrameManager
	{
		get { return (TicketScene != null) ? TicketScene.PackageFrameManager : null; }
	}

	private bool TapOK()
	{
		return FrameManager != null && !DownMessage && !GoePopUpManager.Instance.CheckDrawPopUp();
	}

	public override void TapBallMove(int index)
	{
		if (moving || FrameManager == null) return;

		// Ball numbers start at 1.
		int pos = index - 1;
		if (pos < 0 || pos >= MaxIndex || pos == NowIndex) return;

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f);
		MovePage(pos);
	}

	private void MovePage(int newIndex)
	{
		int oldIndex = NowIndex;
		NowIndex = Mathf.Clamp(newIndex, 0, MaxIndex - 1);
		moving = NowIndex != oldIndex;

		FrameManager.ActiveMainFrame(NowIndex, oldIndex);
		FrameManager.ScrollMainFrame(NowIndex);
	}

	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if (!TapOK() || MaxIndex <= 1) return;

		moveVelocity += pos.x;
		if (!moving)
		{
			FrameManager.mainFrameGroupTargetX += pos.x;
			FrameManager.UpdateScrollPosition();
		}
	}

	private void inputTouchUpEvent(Vector2 pos)
	{
		if (!TapOK() || MaxIndex <= 1) return;

		// A flick turns the page; a slow drag snaps back.
		int next = NowIndex;
		if (Mathf.Abs(moveVelocity) >= flicVelocity)
		{
			next += (moveVelocity < 0f) ? 1 : -1;
		}
		moveVelocity = 0f;
		MovePage(next);
	}

	/// <summary>
	/// Called by the frame manager when a scroll ends.
	/// </summary>
	public new void FinMoveFrmae()
	{
		moving = false;
		UpdateNumBall(NowIndex);
	}
}
