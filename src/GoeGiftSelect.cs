/*
 * Shows the player's spare inventory as horizontally paged frames, one page per item category, so
 * that an item can be chosen as a gift for one friend. SetGiftSelect builds the category lists and
 * frames on its first call and reuses them afterwards. Touch events from the input manager drag or
 * flick the page row, snap it to a page, or scroll the current frame vertically, while the arrows
 * and the scrollbar jump between pages. After each page move, the WaitListMove coroutine refreshes
 * the visible frames, the arrows and the scrollbar thumb. Tapping an item opens a rare warning for
 * rank 2 or higher, then a confirmation, then posts the gift.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeGiftSelect : GoeFriendListPopUpBase
{
	/// <summary>
	/// Stays true until the first CreateItemList; while it is true, CheckItem rebuilds ItemList and
	/// frames are instantiated, and later calls reuse both.
	/// </summary>
	private bool isInit = true;
	
	/// <summary>
	/// Width of one page: page n sits at x = n * 900 inside ListBase, so showing page n moves
	/// ListBase to x = -n * 900.
	/// </summary>
	private float XOffset = 900f;
	
	/// <summary>
	/// SmoothDamp velocity carried between Update frames for the vertical inertia scroll.
	/// </summary>
	private Vector3 velocity = Vector3.zero;
	
	/// <summary>
	/// Maps a category id to an ArrayList of GoeItemSortClass; its key count becomes the page count
	/// MaxIndex.
	/// </summary>
	private Dictionary<int, ArrayList> ItemList = new Dictionary<int, ArrayList>();
	
	/// <summary>
	/// Frame GameObjects and, below, their GoeGiftFrame components, both added in ascending
	/// category order so index i is page i.
	/// </summary>
	private ArrayList ListObject = new ArrayList();
	
	private ArrayList ScriptList = new ArrayList();
	
	/// <summary>
	/// Thumb travel and start offset used by UpdateScrollBar.
	/// </summary>
	private int BackGroundSize = 558;
	
	private int PagePointSize = 35;
	
	/// <summary>
	/// This array and the three two-entry arrays after it are indexed by GUIType: 0 for the
	/// non-vertical layout, 1 for the vertical aspect.
	/// </summary>
	private Vector3[] Arrow_R_Pos = new Vector3[]
	{
		new Vector3(425f, -70f, -150f),
		new Vector3(260f, -70f, -150f)
	};
	
	private Vector3[] Arrow_L_Pos = new Vector3[]
	{
		new Vector3(-425f, -70f, -150f),
		new Vector3(-260f, -70f, -150f)
	};
	
	private Vector3[] ScrollBar_Pos = new Vector3[]
	{
		new Vector3(-305f, -287f, 0f),
		new Vector3(-305f, -430f, 0f)
	};
	
	private int[] FrameYPos = new int[]
	{
		-96,
		-110
	};
	
	public UIPanel ListPanel;
	
	public UILabel[] Text;
	
	public UILabel CheckText;
	
	public UISprite Mask;
	
	public UISprite Arrow_R_Image;
	
	public UISprite Arrow_L_Image;
	
	public UISprite[] TextBase;
	
	public UISprite ScrollbarFront;
	
	public TweenPosition ListTween;
	
	public TweenPosition RareTween;
	
	public TweenPosition CheckTween;
	
	public GoeGiftIcon GiftIcon;
	
	public UIScrollBar horizontalScrollBar;
	
	public BoxCollider Arrow_R_Collider;
	
	public BoxCollider Arrow_L_Collider;
	
	public BoxCollider[] H_Hit_Collider;
	
	public BoxCollider[] V_Hit_Collider;
	
	public BoxCollider MaskCollider;
	
	public GameObject ScrollBar;
	
	public GameObject[] GiftSelectPrefab;
	
	public GameObject ListBase;
	
	public GameObject Arrow_R;
	
	public GameObject Arrow_L;
	
	public GoeFriendList FriendList;
	
	/// <summary>
	/// Frame being scrolled vertically; it is taken from ScriptList[NowIndex] when a drag starts
	/// vertically.
	/// </summary>
	private GoeGiftFrame SelectFrame;
	
	private int SelectItemID;
	
	/// <summary>
	/// 0 or 1, set by UpdateUI from the screen aspect; it selects the prefab, positions, labels and
	/// collider set.
	/// </summary>
	private int GUIType;
	
	private int OldIndex;
	
	/// <summary>
	/// Current page index; the move handlers clamp it to 0..MaxIndex-1.
	/// </summary>
	private int NowIndex;
	
	private int MaxIndex;
	
	/// <summary>
	/// Current x of ListBase: 0 at page 0, and down to -(MaxIndex-1) * XOffset at the last page.
	/// </summary>
	private float MoveOffset;
	
	/// <summary>
	/// True while a page tween or its WaitListMove delay runs; it blocks input through TapCheck and
	/// blocks arrow taps.
	/// </summary>
	private bool isMove;
	
	/// <summary>
	/// Set on touch down so that the first move delta decides whether the drag is horizontal or
	/// vertical.
	/// </summary>
	private bool DownInput;
	
	/// <summary>
	/// Set during flick animations; it lets SceneTap catch a running horizontal flick, and it
	/// blocks TapCheck.
	/// </summary>
	private bool isFlick;
	
	/// <summary>
	/// Target of the vertical inertia scroll that Update animates.
	/// </summary>
	private Vector3 MovePos;
	
	/// <summary>
	/// True while Update eases SelectFrame's list toward MovePos.
	/// </summary>
	private bool vMove;
	
	private GoeGiftSelect.MOVETYPE MoveType;
	
	private GoeGiftSelect.POPUPTYPE PopUpType;
	
	private GoeFriendStatusClass.FriendStatusStr FriendData;
	
	private void Awake()
	{
		// Hides the mask and the list panel until SetGiftSelect and the WaitSceneTween delay show
		// them.
		this.Mask.enabled = false;
		this.MaskCollider.enabled = false;
		this.ListPanel.enabled = false;
	}
	
	private void OnEnable()
	{
		// OnDisable detaches new delegates for the same methods, and these compare equal, so
		// subscriptions do not pile up across enable cycles.
		BriterenInputManager.inputTouchMoveDeltaEvent += new Action<Vector2>(this.inputTouchMoveDeltaEvent);
		BriterenInputManager.inputTouchUpEvent += new Action<Vector2>(this.inputTouchUpEvent);
		BriterenInputManager.inputTouchCancelEvent += new Action<Vector2>(this.inputTouchCancelEvent);
		BriterenInputManager.inputTouchFlickEvent += new Action<Vector2>(this.inputTouchFlickEvent);
	}
	
	private void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= new Action<Vector2>(this.inputTouchMoveDeltaEvent);
		BriterenInputManager.inputTouchUpEvent -= new Action<Vector2>(this.inputTouchUpEvent);
		BriterenInputManager.inputTouchCancelEvent -= new Action<Vector2>(this.inputTouchCancelEvent);
		BriterenInputManager.inputTouchFlickEvent -= new Action<Vector2>(this.inputTouchFlickEvent);
	}
	
	private void Start()
	{
		if (this.horizontalScrollBar != null)
		{
			// Dragging the scrollbar jumps between pages through OnHorizontalBar.
			this.horizontalScrollBar.onChange += new UIScrollBar.OnScrollBarChange(this.OnHorizontalBar);
		}
	}
	
	public void ChangeScreenRotation()
	{
	}
	
	public void SetGiftSelect(GoeFriendStatusClass.FriendStatusStr Str)
	{
		// Order matters: CheckItem fills ItemList and MaxIndex, which CreateItemList,
		// UpdateArrowState and CheckStartListPos then read.
		this.FriendData = Str;
		this.EraseScene();
		if (this.FriendList.PopUpType == GoeFriendList.POPUPTYPE.GIFT_SELECT)
		{
			this.UpdateUI();
		}
		this.CheckItem();
		this.CreateItemList(this.isInit);
		this.UpdateArrowState();
		this.CheckStartListPos();
	}
	
	private void CheckStartListPos()
	{
		// Example: NowIndex 2 gives x = -1800, which brings page 2 into view.
		this.MoveOffset = this.NowIndex * this.XOffset * -1f;
		Vector3 localPosition = this.ListBase.transform.localPosition;
		localPosition.x = this.MoveOffset;
		this.ListBase.transform.localPosition = localPosition;
	}
	
	public void EraseScene()
	{
		// Closes any confirmation mask and disables both hit collider sets; UpdateUI re-enables
		// the set for the current layout.
		this.Mask.enabled = false;
		this.MaskCollider.enabled = false;
		for (int i = 0; i < 2; i++)
		{
			this.H_Hit_Collider[i].enabled = false;
			this.V_Hit_Collider[i].enabled = false;
		}
	}
	
	public void UpdateUI()
	{
		this.GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			this.GUIType = 1;
		}
		this.Arrow_R.transform.localPosition = this.Arrow_R_Pos[this.GUIType];
		this.Arrow_L.transform.localPosition = this.Arrow_L_Pos[this.GUIType];
		this.ScrollBar.transform.localPosition = this.ScrollBar_Pos[this.GUIType];
		this.Text[0].enabled = false;
		this.Text[1].enabled = false;
		this.TextBase[0].enabled = false;
		this.TextBase[1].enabled = false;
		this.Text[this.GUIType].enabled = true;
		this.TextBase[this.GUIType].enabled = true;
		if (this.GUIType == 0)
		{
			this.H_Hit_Collider[0].enabled = true;
			this.H_Hit_Collider[1].enabled = true;
		}
		else
		{
			this.V_Hit_Collider[0].enabled = true;
			this.V_Hit_Collider[1].enabled = true;
		}
		// The %s in the table text is replaced by the friend's name; with no friend data, the
		// label keeps its previous text.
		string title = GoeDataTableManager.Instance.GetText(4000122);
		if (this.FriendData != null)
		{
			this.Text[this.GUIType].text = title.Replace("%s", this.FriendData.UserName);
		}
	}
	
	private void CheckItem()
	{
		// Runs once: after the first build, the inventory is not read again.
		if (!this.isInit)
		{
			return;
		}
		this.ItemList.Clear();
		Dictionary<int, GoeInventoryInfo> inventoryInfoDict = GoeUserStatusManager.Instance.InventoryInfoDict;
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		foreach (GoeInventoryInfo goeInventoryInfo in inventoryInfoDict.Values)
		{
			// An item qualifies when it is in itemdatas, its category is not 0 and more than one
			// is held. The stored count is itemNum - 1, so one copy is held back. Example: 3 held
			// gives 2 offered, and 1 held gives nothing.
			if (tableData.ContainsId(goeInventoryInfo.itemId) && tableData.GetIntFromId(goeInventoryInfo.itemId, "category") != 0 && goeInventoryInfo.itemNum > 1)
			{
				ArrayList arrayList;
				if (this.ItemList.ContainsKey(tableData.GetIntFromId(goeInventoryInfo.itemId, "category")))
				{
					arrayList = this.ItemList[tableData.GetIntFromId(goeInventoryInfo.itemId, "category")];
				}
				else
				{
					arrayList = new ArrayList();
				}
				arrayList.Add(this.SaveGoeItemSortClass(tableData, goeInventoryInfo.itemId, goeInventoryInfo.itemNum - 1, goeInventoryInfo.itemLevel));
				this.ItemList[tableData.GetIntFromId(goeInventoryInfo.itemId, "category")] = arrayList;
			}
		}
		// One page per category. Example: 5 categories give a barSize of 1/4 = 0.25.
		this.MaxIndex = this.ItemList.Count;
		this.horizontalScrollBar.barSize = 1f / (this.MaxIndex - 1);
		// With no qualifying items, the scrollbar is hidden and CreateItemList builds a single
		// empty frame.
		if (this.MaxIndex == 0)
		{
			this.ScrollBar.SetActiveRecursively(false);
		}
	}
	
	private GoeItemSortClass SaveGoeItemSortClass(GoeTableData tdata, int tid, int num, int lv)
	{
		return new GoeItemSortClass
		{
			itemId = tdata.GetIntFromId(tid, "item_id"),
			Category = tdata.GetIntFromId(tid, "category"),
			SortID = tdata.GetIntFromId(tid, "sort"),
			itemNum = num,
			itemLevel = lv
		};
	}
	
	private void CreateItemList(bool init)
	{
		if (init)
		{
			// Resets the row to page 0 before frames are built, then moves to OldIndex if it
			// differs.
			this.ListBase.transform.localPosition = Vector3.zero;
			this.NowIndex = 0;
			this.MoveOffset = 0f;
			if (this.OldIndex != this.NowIndex)
			{
				this.NowIndex = this.OldIndex;
			}
		}
		// The frames already exist, so they are only hidden and then shown again after the same
		// 0.55 s delay a first build uses.
		if (!this.isInit)
		{
			this.ListPanel.enabled = false;
			foreach (object obj in this.ScriptList)
			{
				GoeGiftFrame goeGiftFrame = (GoeGiftFrame)obj;
				goeGiftFrame.UpdatePanel(false);
			}
			base.Invoke("WaitSceneTween", 0.55f);
			return;
		}
		if (this.ItemList != null && this.ItemList.Count != 0)
		{
			// SortedDictionary orders pages by ascending category id, so page i matches
			// ScriptList[i] and ListObject[i].
			SortedDictionary<int, ArrayList> sortedDictionary = new SortedDictionary<int, ArrayList>(this.ItemList);
			int count = 0;
			foreach (ArrayList list in sortedDictionary.Values)
			{
				GameObject frame = UnityEngine.Object.Instantiate(this.GiftSelectPrefab[this.GUIType]);
				frame.transform.parent = this.ListBase.transform;
				frame.transform.localPosition = this.CreatePosition(count);
				frame.transform.localScale = Vector3.one;
				GoeGiftFrame giftFrame = frame.GetComponent<GoeGiftFrame>();
				giftFrame.GiftSelect = this;
				giftFrame.UpdateFrame(list);
				giftFrame.UpdateCheckRange(true);
				this.ScriptList.Add(giftFrame);
				this.ListObject.Add(frame);
				count++;
			}
		}
		else
		{
			// With no qualifying items, one frame with a null list is still placed at page 0.
			GameObject emptyFrame = UnityEngine.Object.Instantiate(this.GiftSelectPrefab[this.GUIType]);
			emptyFrame.transform.parent = this.ListBase.transform;
			emptyFrame.transform.localPosition = this.CreatePosition(0);
			emptyFrame.transform.localScale = Vector3.one;
			GoeGiftFrame emptyGiftFrame = emptyFrame.GetComponent<GoeGiftFrame>();
			emptyGiftFrame.GiftSelect = this;
			emptyGiftFrame.UpdateFrame(null);
			this.ScriptList.Add(emptyGiftFrame);
			this.ListObject.Add(emptyFrame);
		}
		if (init)
		{
			// Panels stay hidden for 0.55 s, and WaitSceneTween then shows them.
			this.ListPanel.enabled = false;
			foreach (object obj2 in this.ScriptList)
			{
				GoeGiftFrame giftFrame = (GoeGiftFrame)obj2;
				giftFrame.UpdatePanel(false);
			}
			base.Invoke("WaitSceneTween", 0.55f);
		}
		this.isInit = false;
	}
	
	private void WaitSceneTween()
	{
		// Skips showing the panels if the friend list left the gift screen during the delay.
		if (this.FriendList.PopUpType != GoeFriendList.POPUPTYPE.GIFT_SELECT)
		{
			return;
		}
		this.ListPanel.enabled = true;
		foreach (object obj in this.ScriptList)
		{
			GoeGiftFrame goeGiftFrame = (GoeGiftFrame)obj;
			goeGiftFrame.UpdatePanel(true);
		}
	}
	
	private Vector3 CreatePosition(int index)
	{
		// Example: index 3 in the vertical layout gives (2700, -110, 0).
		Vector3 pos = Vector3.zero;
		pos.x = index * this.XOffset;
		pos.y = this.FrameYPos[this.GUIType];
		return pos;
	}
	
	private void CheckNextMove()
	{
		// Snaps the row after a horizontal drag. A drag of more than 100 units from the current
		// page's offset moves one page in the drag direction; otherwise the row returns to the
		// current page. Example: at page 1 (offset -900) released at -1050, the difference is 150,
		// and since -900 > -1050 the row moves on to page 2 at -1800.
		int nowIndex = this.NowIndex;
		float pageOffset = this.NowIndex * this.XOffset * -1f;
		if (Mathf.Abs(Mathf.Abs(pageOffset) - Mathf.Abs(this.MoveOffset)) > 100f)
		{
			if (pageOffset > this.MoveOffset)
			{
				this.NowIndex++;
			}
			else if (pageOffset < this.MoveOffset)
			{
				this.NowIndex--;
			}
			if (this.NowIndex < 0)
			{
				this.NowIndex = 0;
			}
			if (this.NowIndex >= this.MaxIndex)
			{
				this.NowIndex = this.MaxIndex - 1;
			}
		}
		this.MoveOffset = this.NowIndex * this.XOffset * -1f;
		// The tween starts from the dragged position and lasts 0.3 s; WaitListMove waits the same
		// time before clearing isMove.
		this.ListTween.from = this.ListBase.transform.localPosition;
		this.ListTween.duration = 0.3f;
		this.ListTween.to = new Vector3(this.NowIndex * this.XOffset * -1f, this.ListTween.from.y, this.ListTween.from.z);
		this.ListTween.Reset();
		this.ListTween.Play(true);
		this.isMove = true;
		base.StartCoroutine("WaitListMove", 0.3f);
	}
	
	private IEnumerator WaitListMove(float time)
	{
		yield return new WaitForSeconds(time);
		this.isFlick = false;
		this.isMove = false;
		// Refreshing is skipped if the friend list left the gift screen during the tween.
		if (this.FriendList.PopUpType != GoeFriendList.POPUPTYPE.GIFT_SELECT)
		{
			yield break;
		}
		this.UpdateIconDraw();
		this.UpdateArrowState();
		this.UpdateScrollBar();
		yield break;
	}
	
	private void UpdateArrowState()
	{
		// The left arrow shows only off the first page, and the right arrow only before the last;
		// with no pages, both stay hidden because 0 < -1 fails.
		this.Arrow_R_Collider.enabled = false;
		this.Arrow_L_Collider.enabled = false;
		if (this.NowIndex > 0)
		{
			this.Arrow_L_Image.enabled = true;
			this.Arrow_L_Collider.enabled = true;
		}
		else
		{
			this.Arrow_L_Image.enabled = false;
			this.Arrow_L_Collider.enabled = false;
		}
		if (this.NowIndex < this.MaxIndex - 1)
		{
			this.Arrow_R_Image.enabled = true;
			this.Arrow_R_Collider.enabled = true;
		}
		else
		{
			this.Arrow_R_Image.enabled = false;
			this.Arrow_R_Collider.enabled = false;
		}
	}
	
	private void IconDraw()
	{
		// Enables every frame panel so that neighbours show during a drag; UpdateIconDraw trims
		// this back after the move.
		for (int i = 0; i < this.ScriptList.Count; i++)
		{
			GoeGiftFrame goeGiftFrame = (GoeGiftFrame)this.ScriptList[i];
			goeGiftFrame.Panel.enabled = true;
		}
	}
	
	private void UpdateIconDraw()
	{
		for (int i = 0; i < this.ScriptList.Count; i++)
		{
			GoeGiftFrame goeGiftFrame = (GoeGiftFrame)this.ScriptList[i];
			// Only the current page and its two neighbours stay drawn. Example: page 4 keeps
			// frames 3, 4 and 5 enabled.
			if (i == this.NowIndex - 1 || i == this.NowIndex || i == this.NowIndex + 1)
			{
				goeGiftFrame.Panel.enabled = true;
			}
			else
			{
				goeGiftFrame.Panel.enabled = false;
			}
		}
	}
	
	private void UpdateScrollBar()
	{
		Vector3 localPosition = this.ScrollbarFront.transform.localPosition;
		if (this.MaxIndex > 1)
		{
			// Integer division spreads the pages over BackGroundSize. Example: MaxIndex 5 gives
			// 558 / 4 = 139, so page 2 puts the thumb at 139 * 2 + 35 = 313.
			localPosition.x = this.BackGroundSize / (this.MaxIndex - 1) * this.NowIndex + this.PagePointSize;
		}
		else if (this.MaxIndex <= 0)
		{
			localPosition.x = this.PagePointSize;
		}
		else
		{
			// MaxIndex is 1 here, so NowIndex 0 puts the thumb at 35.
			localPosition.x = this.BackGroundSize / this.MaxIndex * this.NowIndex + this.PagePointSize;
		}
		this.ScrollbarFront.transform.localPosition = localPosition;
	}
	
	public void TapBackButton()
	{
		// Hides the frames before handing control back to the friend list top.
		this.ListPanel.enabled = false;
		foreach (object obj in this.ScriptList)
		{
			GoeGiftFrame goeGiftFrame = (GoeGiftFrame)obj;
			goeGiftFrame.UpdatePanel(false);
		}
		this.FriendList.PopUpType = GoeFriendList.POPUPTYPE.TOP;
		this.FriendList.TapBackButton(2);
	}
	
	public void ArrowButtonTap(GameObject Gameobject)
	{
		// Ignored while a page tween runs.
		if (this.isMove)
		{
			return;
		}
		int nowIndex = this.NowIndex;
		// The button's GameObject name minus "Button" picks the side: "R" goes to the next page,
		// and any other name to the previous one.
		string side = Gameobject.name.Replace("Button", string.Empty);
		if (side == "R")
		{
			this.NowIndex++;
		}
		else
		{
			this.NowIndex--;
		}
		if (this.NowIndex < 0)
		{
			this.NowIndex = 0;
		}
		if (this.NowIndex >= this.MaxIndex)
		{
			this.NowIndex = this.MaxIndex - 1;
		}
		this.MoveOffset = this.NowIndex * this.XOffset * -1f;
		// No tween runs when clamping left the index unchanged, such as R on the last page.
		if (nowIndex != this.NowIndex)
		{
			this.ListTween.from = this.ListBase.transform.localPosition;
			this.ListTween.duration = 0.3f;
			this.ListTween.to = new Vector3(this.NowIndex * this.XOffset * -1f, this.ListTween.from.y, this.ListTween.from.z);
			this.ListTween.Reset();
			this.ListTween.Play(true);
			this.isMove = true;
			base.StartCoroutine("WaitListMove", 0.3f);
		}
	}
	
	public void ItemIconTap(int itemID)
	{
		this.SelectItemID = itemID;
		int rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemID, "rank");
		// Rank 2 or higher first shows the rare warning; RareOKButtonTap then continues to the
		// sell confirmation.
		if (rank >= 2)
		{
			this.PopUpType = GoeGiftSelect.POPUPTYPE.RARE;
		}
		else
		{
			this.PopUpType = GoeGiftSelect.POPUPTYPE.SELL;
		}
		if (this.PopUpType == GoeGiftSelect.POPUPTYPE.RARE)
		{
			this.SetRarePopUp();
		}
		else
		{
			this.SetSellPopUp();
		}
	}
	
	private void SetRarePopUp()
	{
		// The mask and its collider block the page behind the popup; CancelButtonTap and
		// FinGiftItem remove them.
		this.Mask.enabled = true;
		this.MaskCollider.enabled = true;
		this.RareTween.Play(true);
	}
	
	private void SetSellPopUp()
	{
		this.Mask.enabled = true;
		this.MaskCollider.enabled = true;
		string checkText = GoeDataTableManager.Instance.GetText(4000123);
		if (this.FriendData != null)
		{
			this.CheckText.text = checkText.Replace("%s", this.FriendData.UserName);
		}
		this.GiftIcon.SetIcon(this.SelectItemID, 0);
		this.CheckTween.Play(true);
	}
	
	public void CancelButtonTap()
	{
		// Closes whichever popup is open; resetting PopUpType to NONE lets TapCheck accept input
		// again.
		if (this.PopUpType == GoeGiftSelect.POPUPTYPE.RARE)
		{
			this.RareTween.Play(false);
		}
		else
		{
			this.CheckTween.Play(false);
		}
		this.PopUpType = GoeGiftSelect.POPUPTYPE.NONE;
		this.Mask.enabled = false;
		this.MaskCollider.enabled = false;
	}
	
	public void RareOKButtonTap()
	{
		this.RareTween.Play(false);
		this.PopUpType = GoeGiftSelect.POPUPTYPE.SELL;
		this.SetSellPopUp();
	}
	
	public void GiftOKButtonTap()
	{
		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(this.FinGiftItem);
		// Nothing is sent without friend data; FinGiftItem receives the server result.
		if (this.FriendData != null)
		{
			GalreBexVariable.Instance.PostFriendGift(this.SelectItemID, this.FriendData.FriendCode, callBack);
		}
	}
	
	private void FinGiftItem(GalreBex.ErrorCode eCode)
	{
		// The confirmation closes whatever the result; only s_OK shows the success dialog, whose
		// callback returns to the friend list top.
		this.Mask.enabled = false;
		this.MaskCollider.enabled = false;
		this.PopUpType = GoeGiftSelect.POPUPTYPE.NONE;
		this.CheckTween.Play(false);
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			this.ChangeScreenRotation();
			CallBack.CallBack callBack = new CallBack.CallBack(this.FinPosCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, callBack, 20000043, null);
		}
	}
	
	private void FinPosCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		this.FriendList.TapTopBackButton();
	}
	
	public bool TapCheck()
	{
		// Gate for every touch and scrollbar handler: no flick or page move running, at least one
		// category, no gift popup open, and the friend list on the gift screen.
		return !this.isFlick && !this.isMove && this.ItemList != null && this.ItemList.Count != 0 && this.PopUpType == GoeGiftSelect.POPUPTYPE.NONE && this.FriendList.PopUpType == GoeFriendList.POPUPTYPE.GIFT_SELECT;
	}
	
	public void SceneTap()
	{
		// Touching during a horizontal flick stops the tween where it is and hands the row to the
		// drag as a horizontal move; DownInput stays false, so the axis is not decided again.
		if (this.isFlick && !this.vMove)
		{
			base.StopCoroutine("WaitListMove");
			this.MoveType = GoeGiftSelect.MOVETYPE.H;
			this.DownInput = false;
			this.ListTween.enabled = false;
			this.MoveOffset = this.ListTween.transform.localPosition.x;
			this.isFlick = false;
			this.isMove = false;
			this.IconDraw();
		}
		else
		{
			if (!this.TapCheck())
			{
				return;
			}
			// Normal touch down: the next move delta picks the axis.
			this.DownInput = true;
			this.IconDraw();
		}
	}
	
	public void RangeCallBack()
	{
		// Ends the vertical inertia scroll so that Update stops moving SelectFrame.
		this.vMove = false;
		this.isFlick = false;
	}
	
	private void Update()
	{
		// Eases SelectFrame's list toward MovePos with SmoothDamp (0.1 s smoothing) and ends the
		// inertia within 0.1 units; a missing frame ends it at once.
		if (this.vMove)
		{
			if (this.SelectFrame != null)
			{
				this.SelectFrame.ListBase.transform.localPosition = Vector3.SmoothDamp(this.SelectFrame.ListBase.transform.localPosition, this.MovePos, ref this.velocity, 0.1f);
				if (Vector3.Distance(this.SelectFrame.ListBase.transform.localPosition, this.MovePos) <= 0.1f)
				{
					this.vMove = false;
					this.isFlick = false;
				}
			}
			else
			{
				this.vMove = false;
				this.isFlick = false;
			}
		}
	}
	
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if (!this.TapCheck())
		{
			return;
		}
		if (this.DownInput)
		{
			this.DownInput = false;
			float absX = Mathf.Abs(pos.x);
			float absY = Mathf.Abs(pos.y);
			// Horizontal only when |x| exceeds |y| by more than FlickCorrectionY; anything else
			// counts as vertical.
			if (absX > absY + GoeDynamicStatusManager.Instance.FlickCorrectionY)
			{
				this.MoveType = GoeGiftSelect.MOVETYPE.H;
			}
			else
			{
				this.MoveType = GoeGiftSelect.MOVETYPE.V;
				// For a vertical drag, every frame gets its check range turned on, then the
				// current page's frame becomes SelectFrame and its range is turned off.
				foreach (object obj in this.ScriptList)
				{
					GoeGiftFrame goeGiftFrame = (GoeGiftFrame)obj;
					goeGiftFrame.UpdateCheckRange(true);
				}
				this.SelectFrame = (GoeGiftFrame)this.ScriptList[this.NowIndex];
				this.SelectFrame.UpdateCheckRange(false);
			}
		}
		if (this.MoveType == GoeGiftSelect.MOVETYPE.H)
		{
			// Horizontal movement is doubled and clamped to the page range. Example: MaxIndex 3
			// keeps MoveOffset between -1800 and 0.
			this.MoveOffset += pos.x * 2f;
			if (this.MoveOffset > 0f)
			{
				this.MoveOffset = 0f;
			}
			if (this.MoveOffset < (this.MaxIndex - 1) * this.XOffset * -1f)
			{
				this.MoveOffset = (this.MaxIndex - 1) * this.XOffset * -1f;
			}
			Vector3 localPosition = this.ListBase.transform.localPosition;
			localPosition.x = this.MoveOffset;
			this.ListBase.transform.localPosition = localPosition;
		}
		else if (this.MoveType == GoeGiftSelect.MOVETYPE.V)
		{
			Vector3 listPosition = this.SelectFrame.ListBase.transform.localPosition;
			// Vertical deltas move the frame's list one to one, with no clamp here.
			listPosition.y += pos.y;
			this.SelectFrame.ListBase.transform.localPosition = listPosition;
		}
	}
	
	private void inputTouchUpEvent(Vector2 pos)
	{
		if (!this.TapCheck())
		{
			return;
		}
		// Only horizontal drags snap to a page; vertical ones leave the frame where it was
		// released.
		if (this.MoveType == GoeGiftSelect.MOVETYPE.H)
		{
			this.CheckNextMove();
		}
		this.MoveType = GoeGiftSelect.MOVETYPE.NONE;
	}
	
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if (!this.TapCheck())
		{
			return;
		}
		if (this.MoveType == GoeGiftSelect.MOVETYPE.H)
		{
			this.CheckNextMove();
		}
		this.MoveType = GoeGiftSelect.MOVETYPE.NONE;
	}
	
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if (!this.TapCheck())
		{
			return;
		}
		if (this.MoveType == GoeGiftSelect.MOVETYPE.H)
		{
			this.isFlick = true;
			// Pages to travel are |x| / FlickCoefficient, rounded, with a minimum of 1; a leftward
			// flick (negative x) moves forward. Example: x = -320 with a coefficient of 100 gives
			// 3.2, rounded to 3, so page 1 goes to page 4.
			float pages = Mathf.Abs(pos.x) / GoeDynamicStatusManager.Instance.FlickCoefficient;
			pages = Mathf.Round(pages);
			if (pages <= 0f)
			{
				pages = 1f;
			}
			if (pos.x < 0f)
			{
				this.NowIndex += (int)pages;
			}
			else
			{
				this.NowIndex -= (int)pages;
			}
			if (this.NowIndex < 0)
			{
				// When clamped at either end, pages is reduced to the pages actually travelled so
				// the tween lasts 0.3 s per page.
				pages += this.NowIndex;
				this.NowIndex = 0;
			}
			if (this.NowIndex >= this.MaxIndex)
			{
				// Example: from page 3 with 3 pages and MaxIndex 5, NowIndex reaches 6, so pages
				// becomes 4 - 3 = 1 and the tween runs 0.3 s to page 4.
				pages = this.MaxIndex - 1 - (this.NowIndex - (int)pages);
				this.NowIndex = this.MaxIndex - 1;
			}
			this.MoveOffset = this.NowIndex * this.XOffset * -1f;
			this.ListTween.from = this.ListBase.transform.localPosition;
			this.ListTween.duration = pages * 0.3f;
			this.ListTween.to = new Vector3(this.NowIndex * this.XOffset * -1f, this.ListTween.from.y, this.ListTween.from.z);
			this.ListTween.Reset();
			this.ListTween.Play(true);
			this.isMove = true;
			base.StartCoroutine("WaitListMove", pages * 0.3f);
		}
		else if (this.SelectFrame != null)
		{
			// A non-horizontal flick starts the vertical inertia: MovePos is the current list
			// position plus y scaled by MultipleYFlick, and Update eases toward it.
			this.isFlick = true;
			this.vMove = true;
			this.MovePos = this.SelectFrame.ListBase.transform.localPosition;
			this.MovePos.y += pos.y * GoeDynamicStatusManager.Instance.MultipleYFlick;
		}
		this.MoveType = GoeGiftSelect.MOVETYPE.NONE;
	}
	
	private void OnHorizontalBar(UIScrollBar sb)
	{
		if (!this.TapCheck())
		{
			return;
		}
		this.isMove = true;
		float scrollValue = (!(this.horizontalScrollBar != null)) ? 0f : this.horizontalScrollBar.scrollValue;
		// Maps the bar to a page with no tween. Example: MaxIndex 4 and a value of 0.6 give 2.4,
		// truncated to page 2; a value of 1 gives 4, clamped to 3.
		this.NowIndex = (int)(scrollValue / (1f / this.MaxIndex));
		if (this.NowIndex < 0)
		{
			this.NowIndex = 0;
		}
		if (this.NowIndex >= this.MaxIndex)
		{
			this.NowIndex = this.MaxIndex - 1;
		}
		this.MoveOffset = this.NowIndex * this.XOffset * -1f;
		Vector3 localPosition = this.ListBase.transform.localPosition;
		localPosition.x = this.MoveOffset;
		this.ListBase.transform.localPosition = localPosition;
		// After 0.1 s, WaitListMove clears the isMove set above and refreshes icons, arrows and
		// thumb.
		base.StartCoroutine("WaitListMove", 0.1f);
	}
	
	/// <summary>
	/// Drag axis, chosen on the first move delta after touch down and reset on release.
	/// </summary>
	private enum MOVETYPE
	{
		NONE,
		H,
		V
	}
	
	/// <summary>
	/// Which gift popup is open; any value other than NONE blocks page input.
	/// </summary>
	private enum POPUPTYPE
	{
		NONE,
		RARE,
		SELL
	}
}
