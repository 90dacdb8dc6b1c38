using UnityEngine;
using System.Collections;

/// <summary>
/// One swipeable gacha machine frame of GoeSlotScene2. It shows the machine at its index in
/// GoeSlotData.SlotInfos: its picture, message, ticket prices and lineup and preview buttons, and
/// tells the scene how many tickets the machine costs and the player holds.
/// </summary>
public class BriterenSlotFrameManager : MonoBehaviour
{
	/// <summary>
	/// Draws made by the multi-draw button.
	/// </summary>
	public const int MULTI_RUN = 10;

	public	UILabel					Message				= null;
	public	UILabel					Run1PriceLabel		= null;
	public	UILabel					Run10PriceLabel		= null;
	public	UILabel					TimeLabel			= null;
	public	UIPanel					MessagePanel		= null;
	public	UIPanel[]				Panel				= null;
	public	UISprite				NewTicketSprite		= null;

	public	Renderer				SlotImageRenderer	= null;
	public	GameObject				MovieButton			= null;
	public	GameObject				LineupButton		= null;

	public	BoxCollider				MessageCollider		= null;
	public	Collider[]				allColliders		= null;
	public	UIButtonMessage[]		allButtonMessages	= null;

	public	GameObject				WaitCircle			= null;
	public	TweenScale				WaitCircleScale		= null;

	/// <summary>
	/// The machine shown by this frame.
	/// </summary>
	[HideInInspector]
	public	GoeSlotInfo				info				= null;

	private	GoeSlotScene2			SlotScene			= null;
	private	int						myIndex				= 0;
	private	bool					DrawMessage			= false;

	//============================================================

	/// <summary>
	/// Machine kind of this frame.
	/// </summary>
	public GoeSlotTypes SlotType
	{
		get { return (info == null) ? GoeSlotTypes.None : (GoeSlotTypes)info.slotType; }
	}

	/// <summary>
	/// Tickets one draw costs.
	/// </summary>
	public int useTicketCount
	{
		get { return (info == null) ? 0 : info.useTicketCount; }
	}

	/// <summary>
	/// Draws of the multi-draw button.
	/// </summary>
	public int MaxRun
	{
		get { return MULTI_RUN; }
	}

	/// <summary>
	/// Tickets the multi-draw costs.
	/// </summary>
	public int MaxUse
	{
		get { return useTicketCount * MaxRun; }
	}

	/// <summary>
	/// Tickets of this machine's kind the player holds: white for the friend machine, gold for the
	/// gold machine, navigation tickets for the navigation machines and red tickets otherwise.
	/// </summary>
	public int HaveNum
	{
		get
		{
			switch (SlotType)
			{
			case GoeSlotTypes.FriendSlot:
				return GoeUserStatusManager.Instance.getTicket(false);
			case GoeSlotTypes.GoldSlot:
				return GoeUserStatusManager.Instance.getGoldTicket();
			case GoeSlotTypes.NavigationSlot:
			case GoeSlotTypes.NavigationSlotPlus:
				return GoeUserStatusManager.Instance.getNavigatingTicket();
			default:
				return GoeUserStatusManager.Instance.getTicket(true);
			}
		}
	}

	/// <summary>
	/// The ten-draw gives an eleventh item on the machines paid with red tickets.
	/// </summary>
	public bool CheckElevenSlot(int run)
	{
		if (run != MULTI_RUN) return false;

		switch (SlotType)
		{
		case GoeSlotTypes.FriendSlot:
		case GoeSlotTypes.GoldSlot:
			return false;
		default:
			return true;
		}
	}

	//============================================================

	public void Init(GoeSlotScene2 slotScene, int index)
	{
		SlotScene = slotScene;
		myIndex = index;
		info = GoeDynamicStatusManager.Instance.SlotData.SlotInfos[index];

		// Button messages go to the tap manager, which turns taps into page moves or button actions.
		if (allButtonMessages != null && SlotScene.TapManager != null)
		{
			GameObject target = SlotScene.TapManager.gameObject;
			for (int i = 0; i < allButtonMessages.Length; i++)
			{
				allButtonMessages[i].target = target;
			}
		}

		if (SlotImageRenderer != null) SlotImageRenderer.enabled = false;

		// UpdateInfoMessage flips the flag: starting from true leaves the message hidden.
		DrawMessage = true;
		UpdateInfoMessage();
	}

	/// <summary>
	/// Fills the frame from its machine.
	/// </summary>
	public IEnumerator UpdateSlotMenu()
	{
		GoeSlotData slotdata = GoeDynamicStatusManager.Instance.SlotData;
		if (slotdata.SlotInfos == null || myIndex >= slotdata.SlotInfos.Length) yield break;

		info = slotdata.SlotInfos[myIndex];

		if (Message != null) Message.text = GoeDataTableManager.Instance.GetText(info.slotInfoTextId);

		if (Run1PriceLabel != null) Run1PriceLabel.text = useTicketCount.ToString();
		if (Run10PriceLabel != null) Run10PriceLabel.text = MaxUse.ToString();

		if (TimeLabel != null)
		{
			// 残り時間(秒)を表示するスロットのみ
			if (info.DisplayLimitTime == 1 && info.LimitTime >= 0)
			{
				System.TimeSpan span = System.TimeSpan.FromSeconds(info.LimitTime);
				TimeLabel.text = string.Format("{0}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes, span.Seconds);
			}
			else
			{
				TimeLabel.text = string.Empty;
			}
		}

		if (MovieButton != null) MovieButton.SetActive(info.FeaturedProductItemID[0] != 0);
		if (LineupButton != null) LineupButton.SetActive(!string.IsNullOrEmpty(GetLineupURL()));

		if (NewTicketSprite != null) NewTicketSprite.enabled = slotdata.GetPresentEnableFlag();
	}

	/// <summary>
	/// The machine's lineup page (text of slotLineupTextId).
	/// </summary>
	private string GetLineupURL()
	{
		return GoeDataTableManager.Instance.GetText(info.slotLineupTextId);
	}

	//============================================================
	// ボタンの挙動

	/// <summary>
	/// Toggles the description panels and their tap collider together.
	/// </summary>
	public void UpdateInfoMessage()
	{
		DrawMessage = !DrawMessage;

		if (Panel != null)
		{
			for (int i = 0; i < Panel.Length; i++)
			{
				Panel[i].enabled = DrawMessage;
			}
		}
		if (MessageCollider != null) MessageCollider.enabled = DrawMessage;
	}

	public void TapLineupButton()
	{
		string lineup = GetLineupURL();

		if (!string.IsNullOrEmpty(lineup))
		{
			SlotScene.DrawWebView(lineup);
		}
	}

	public void TapMovieButton()
	{
		SlotScene.DrawItemPreView(info.FeaturedProductItemID);
	}

	/// <summary>
	/// Shows the circle before the scale tween starts. When hiding, it waits 0.5 s so the shrink
	/// can play before deactivating.
	/// </summary>
	public IEnumerator DrawWaitCircleCoroutine(bool _state)
	{
		if (WaitCircle == null) yield break;

		if (_state)
		{
			WaitCircle.SetActive(_state);
		}

		if (WaitCircleScale != null) WaitCircleScale.Play(_state);

		yield return new WaitForSeconds(0.5f);

		if (!_state)
		{
			WaitCircle.SetActive(_state);
		}
	}

	public void ChangeMainFrameCollider(bool sw)
	{
		if (allColliders != null)
		{
			for (int i = 0; i < allColliders.Length; i++)
			{
				if (allColliders[i] != null)
					allColliders[i].enabled = sw;
			}
		}
	}

	/// <summary>
	/// NGUI press events on the message tell the tap manager a press started on it, and released.
	/// </summary>
	private void OnPress(bool isPressed)
	{
		if (SlotScene != null && SlotScene.TapManager != null) SlotScene.TapManager.DownMessage = isPressed;
	}
}
