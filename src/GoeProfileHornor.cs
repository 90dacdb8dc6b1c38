/*
 * Builds and runs the honor picker. It lists the user's cleared achievements that have a name
 * text, lets the user check one, and on leaving sends the chosen title to the server if it
 * changed. Start sorts the entries with CreateParameter, spawns rows in the CreateList coroutine
 * five per frame, then sizes the scroll limits from ListItemNum. Rows report the checked quest ID
 * through ChangeTitleNameId, which SendChangeTitleName compares with StartTitleNameId. Drags move
 * the list directly, and a flick sets a target that Update eases toward. In profile mode the
 * picker slides in behind a mask and destroys itself when the closing tween ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GoeProfileHornor : MonoBehaviour
{
	public BriterenProfileScene Profile;
	
	public GoeListScene ListScene;
	
	public GameObject listRootObject;
	
	public GameObject hornorListObjectPrefab;
	
	public bool debugListUseFlag;

	public UIGrid uiGrid;

	public UITweener tweenPosition;

	public Transform moveObject;

	public GoeRangeSpecification Range;

	public GoeScrollBarController scrollBarController;

	public UIScrollBar scrollBar;

	/// <summary>
	/// Number of rows that fit without scrolling; above it the scroll bar is shown.
	/// </summary>
	public int listMaxNum;
	
	/// <summary>
	/// Vertical spacing between rows; row n sits at y = -intervalHeight * n.
	/// </summary>
	public float intervalHeight;
	
	/// <summary>
	/// Maps each quest ID to its honor text; filled in sorted order.
	/// </summary>
	private Dictionary<int, string> hornorList = new Dictionary<int, string>();
	
	/// <summary>
	/// Quest IDs in display order; CreateList walks it starting at CreateCount.
	/// </summary>
	private List<int> IDList = new List<int>();
	
	/// <summary>
	/// Counts the entries CreateParameter added; it sizes the scroll range and the resume check in
	/// SetActiveScene.
	/// </summary>
	private int ListItemNum = 0;
	
	/// <summary>
	/// Rows already spawned, so a resumed CreateList continues where it stopped and makes no
	/// duplicate rows.
	/// </summary>
	private int CreateCount = 0;
	
	public UIAnchor anchorBackButton;
	
	public GoeBackButton backButton;
	
	public TweenPosition tweenBackButton;
	
	public int titleId;
	
	public GameObject BackButton;
	
	public GameObject MaskObject;
	
	/// <summary>
	/// Flick target that Update eases moveObject toward while vMove is set.
	/// </summary>
	private Vector3 MovePos;
	
	private bool vMove;
	
	public GoeMaskAnimation ma;
	
	/// <summary>
	/// A press counts as a tap only if checked within tapApprovalTime seconds and
	/// tapApprovalDistance pixels of where it began.
	/// </summary>
	public float tapApprovalTime;
	
	public float tapApprovalDistance;
	
	private Vector3 pressPosition;
	
	/// <summary>
	/// Cleared by SetNonProfile before Start to hide the back button and mask and to skip the slide
	/// tweens.
	/// </summary>
	private bool isProfile = true;
	
	private Vector3 velocity = Vector3.zero;


	public int StartTitleNameId
	{
		get;
		set;
	}


	public int ChangeTitleNameId
	{
		get;
		set;
	}


	/// <summary>
	/// Set while a title change request is pending; it blocks back taps and a second request.
	/// </summary>
	private bool NetworkFlag
	{
		get;
		set;
	}


	public GameObject endCallObject
	{
		get;
		set;
	}


	private bool DownInput
	{
		get;
		set;
	}

	private bool IsMove
	{
		get;
		set;
	}

	private float pressTime
	{
		get;
		set;
	}


	private void OnEnable()
	{
		BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent += this.inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent += this.inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent += this.TapBackButton;
	}


	private void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent -= this.inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent -= this.inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent -= this.TapBackButton;
	}


	private void Start()
	{
		this.anchorBackButton.uiCamera = Camera.main;
		if (this.isProfile)
		{
			this.BackButton.SetActive(true);
			this.backButton.SetTitleLabel(this.titleId);
			this.tweenBackButton.Reset();
		}
		else
		{
			this.BackButton.SetActive(false);
		}
		if (this.isProfile)
		{
			GoeMaskManager.Instance.OpenMask(this.ma, 0.2f, 0.75f);
		}
		else
		{
			this.MaskObject.SetActive(false);
		}
		// Entries must be sorted and counted before rows are spawned and before the scroll range
		// is sized from ListItemNum.
		this.CreateParameter();
		base.StartCoroutine("CreateList");
		this.UpdateRangeSetting();
		if (this.isProfile)
		{
			this.tweenPosition.Play(true);
		}
		else
		{
			// Outside the profile the panel is placed directly instead of tweened.
			this.tweenPosition.transform.localPosition = new Vector3(0f, 0f, -2000f);
		}
	}


	/// <summary>
	/// Restarts row creation when it was stopped before every row existed.
	/// </summary>
	public void SetActiveScene()
	{
		if (this.CreateCount < this.ListItemNum)
		{
			base.StartCoroutine("CreateList");
		}
	}


	public void SetNonProfile()
	{
		this.isProfile = false;
	}


	public void InitStartTitleName()
	{
		this.StartTitleNameId = GoeUserStatusManager.Instance.GetTitleNameID();
		this.ChangeTitleNameId = this.StartTitleNameId;
	}


	public bool TapOKCheck()
	{
		// Example: with tapApprovalTime 0.3 and distance 10, a press at 1.0 s checked at 1.2 s, 5
		// pixels away, passes.
		return Time.time - this.pressTime < this.tapApprovalTime && Vector3.Distance(this.pressPosition, Input.mousePosition) < this.tapApprovalDistance;
	}


	public void TapListHitCollider()
	{
		if (!this.isProfile)
		{
			return;
		}
		if (!this.TapOKCheck())
		{
			return;
		}
		this.TapBackButton();
	}


	/// <summary>
	/// Ignored while a popup is shown, a request is pending, the list scene waits for the back key,
	/// or the slide tween runs; otherwise it stops row creation and closes, saving the title first
	/// if it changed.
	/// </summary>
	public void TapBackButton()
	{
		if (GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}
		if (this.NetworkFlag)
		{
			return;
		}
		if (this.ListScene != null && this.ListScene.WaitTapBackKey)
		{
			return;
		}
		if (this.tweenPosition.enabled)
		{
			return;
		}
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
		this.StopCreateList();
		this.SendChangeTitleName();
	}


	private void CreateParameter()
	{
		this.hornorList.Clear();
		this.IDList.Clear();
		ArrayList arrayList = new ArrayList();
		List<int> clearQuestId = this.GetClearQuestId();
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		foreach (int questId in clearQuestId)
		{
			if (tableData.ContainsId(questId))
			{
				int nameTextId = tableData.GetIntFromId(questId, "mGetNameTxtID");
				// Achievements whose name text ID is 0 or less are skipped and never appear as
				// titles.
				if (nameTextId > 0)
				{
					GoeHornorSortClass goeHornorSortClass = new GoeHornorSortClass();
					goeHornorSortClass.QuestID = questId;
					goeHornorSortClass.SortID = tableData.GetIntFromId(questId, "sort");
					goeHornorSortClass.Text = GoeDataTableManager.Instance.GetText(nameTextId);
					arrayList.Add(goeHornorSortClass);
					this.ListItemNum++;
				}
			}
		}
		// Sorting by sort then quest ID fixes the display order; both lists are filled from the
		// sorted array, so a repeated quest ID is listed twice with one text.
		GoeHornorSortAscendingOrderClass comparer = new GoeHornorSortAscendingOrderClass();
		arrayList.Sort(comparer);
		for (int i = 0; i < arrayList.Count; i++)
		{
			GoeHornorSortClass sorted = (GoeHornorSortClass)arrayList[i];
			this.hornorList[sorted.QuestID] = sorted.Text;
			this.IDList.Add(sorted.QuestID);
		}
	}


	private IEnumerator CreateList()
	{
		// Runs again on every resume, which resets ChangeTitleNameId to the user's stored title.
		this.StartTitleNameId = GoeUserStatusManager.Instance.GetTitleNameID();
		this.ChangeTitleNameId = this.StartTitleNameId;
		int num = 0;
		for (int i = this.CreateCount; i < this.IDList.Count; i++)
		{
			int questId = this.IDList[i];
			string hornor = this.hornorList[questId];
			GameObject listObject = UnityEngine.Object.Instantiate<GameObject>(this.hornorListObjectPrefab);
			listObject.transform.parent = this.listRootObject.transform;
			// Rows stack downward: with intervalHeight 100, the row made when CreateCount is 3
			// sits at y = -300.
			listObject.transform.localPosition = new Vector3(0f, -this.intervalHeight * this.CreateCount, 0f);
			listObject.transform.localRotation = Quaternion.identity;
			listObject.transform.localScale = Vector3.one;
			GoeProfileHornorListObject src = listObject.GetComponent<GoeProfileHornorListObject>();
			// Only the row of the current title starts checked.
			bool startCheck = (this.StartTitleNameId != questId) ? false : true;
			src.checkBox.Init(questId, startCheck, this.listRootObject, listObject, "ChangeTitleName", this);
			src.profileHornor = this;
			src.textNameLabel.text = hornor;
			this.CreateCount++;
			num++;
			// Yields after every five rows to spread instantiation over frames.
			if (num >= 5)
			{
				num = 0;
				yield return new WaitForEndOfFrame();
			}
		}
		yield break;
	}


	private void UpdateRangeSetting()
	{
		// Range checking is paused while the limits are rebuilt, then turned back on.
		this.Range.StopCheckRange = true;
		CallBack.RangeCallBack cb = new CallBack.RangeCallBack(this.RangeCallBack);
		this.Range.cb = cb;
		// Limits run from 0 down to -intervalHeight * ListItemNum; 20 entries at 100 give 0 to
		// -2000.
		Vector3[] posList = new Vector3[]
		{
			new Vector3(0f, -this.intervalHeight * 0f, 0f),
			new Vector3(0f, -this.intervalHeight * this.ListItemNum, 0f),
			new Vector3(0f, -this.intervalHeight * this.ListItemNum, 0f),
			new Vector3(0f, -this.intervalHeight * 0f, 0f)
		};
		this.Range.ResetOriginPos();
		this.Range.SetLimitClear();
		this.Range.SetLimitPos(posList, 450f, this.intervalHeight);
		this.Range.StopCheckRange = false;
		// The scroll bar is hidden when every entry fits in listMaxNum rows.
		if (this.hornorList.Count <= this.listMaxNum)
		{
			this.scrollBar.gameObject.SetActiveRecursively(false);
		}
		else
		{
			this.scrollBarController.SetScrollBar(this.moveObject, this.scrollBar, this.listMaxNum, this.ListItemNum, false, this.Range.GetLimitPos(false));
			this.scrollBar.gameObject.SetActiveRecursively(true);
		}
	}


	public void StopCreateList()
	{
		base.StopCoroutine("CreateList");
	}


	public void SendChangeTitleName()
	{
		// An unchanged title closes without a request; outside the profile the caller is still
		// told to refresh through SetMyData.
		if (this.StartTitleNameId == this.ChangeTitleNameId)
		{
			this.EndProcess();
			if (!this.isProfile)
			{
				this.endCallObject.SendMessage("SetMyData");
			}
			return;
		}
		if (this.NetworkFlag)
		{
			return;
		}
		// NetworkFlag is set once the request is sent and is cleared in NetworkChangeTitleName
		// whatever the result.
		CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(this.NetworkChangeTitleName);
		GalreBexVariable.Instance.ChangeTitleName(this.ChangeTitleNameId, cb);
		this.NetworkFlag = true;
	}


	private void NetworkChangeTitleName(GalreBex.ErrorCode eCode)
	{
		// Only s_OK stores the new title locally and closes; on failure the picker stays open and
		// another back tap sends again.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeUserStatusManager.Instance.SetTitleNameID(this.ChangeTitleNameId);
			this.endCallObject.SendMessage("SetMyData");
			this.EndProcess();
		}
		this.NetworkFlag = false;
	}


	private List<int> GetClearQuestId()
	{
		return GoeUserStatusManager.Instance.GetClearAchievementList();
	}


	private void EndProcess()
	{
		// In profile mode the object is destroyed only when the closing slide finishes, through
		// the onFinished handler.
		if (this.isProfile)
		{
			GoeMaskManager.Instance.CloseMask(this.ma, 0.2f);
			this.tweenPosition.Play(false);
			this.tweenBackButton.Play(false);
			this.tweenPosition.onFinished = delegate(UITweener tween)
			{
				this.DestroyThisObject();
			};
		}
		if (this.isProfile && this.Profile != null)
		{
			this.Profile.oldType = 1;
		}
		if (this.endCallObject != null)
		{
			// Clears the view flag on the caller when it has a GoeOtherProfile component.
			GoeOtherProfile component = this.endCallObject.GetComponent<GoeOtherProfile>();
			if (component != null)
			{
				component.isViewWindow = false;
			}
		}
	}


	private void DestroyThisObject()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}


	public void SceneTap()
	{
		if (!this.TapCheck())
		{
			return;
		}
		// Records press time and position for TapOKCheck and stops any flick glide.
		this.DownInput = true;
		this.vMove = false;
		this.pressPosition = Input.mousePosition;
		this.pressTime = Time.time;
	}


	private bool TapCheck()
	{
		return !this.IsMove;
	}


	public void RangeCallBack(GoeRangeSpecification.TYPE type)
	{
		// Any range event other than OVER_UP ends the flick glide.
		if (type != GoeRangeSpecification.TYPE.OVER_UP)
		{
			this.vMove = false;
		}
	}


	private void inputTouchDownEvent(Vector2 pos)
	{
		// A new touch stops the current glide.
		this.vMove = false;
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
		}
		// Drags move the list one to one on the y axis.
		Vector3 localPosition = this.moveObject.localPosition;
		localPosition.y += pos.y;
		this.moveObject.localPosition = localPosition;
	}


	private void inputTouchFlickEvent(Vector2 pos)
	{
		if (!this.TapCheck())
		{
			return;
		}
		this.vMove = true;
		this.MovePos = this.moveObject.transform.localPosition;
		// A flick aims 30% of its y delta past the current spot; a delta of 500 moves the target
		// by 150.
		this.MovePos.y = this.MovePos.y + pos.y * 0.3f;
	}


	private void Update()
	{
		if (this.vMove)
		{
			if (this.moveObject != null)
			{
				// SmoothDamp with 0.1 s smoothing; the glide stops within 0.1 units of the target,
				// or at once if moveObject is gone.
				this.moveObject.transform.localPosition = Vector3.SmoothDamp(this.moveObject.transform.localPosition, this.MovePos, ref this.velocity, 0.1f);
				if (Vector3.Distance(this.moveObject.transform.localPosition, this.MovePos) <= 0.1f)
				{
					this.vMove = false;
				}
			}
			else
			{
				this.vMove = false;
			}
		}
	}


	private List<int> DebugClearQuestId()
	{
		return new List<int>
		{
			3,
			6,
			9,
			12,
			15,
			100,
			103,
			106,
			109,
			112,
			115
		};
	}
}
