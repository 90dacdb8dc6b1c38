/*
 * Builds and lays out a scrolling list of special stages for the stage select screen, split across
 * three tabs (EVENT, JOB, MAIN). StartSetUpEventStageList first returns old icons to the pool and
 * destroys old titles. CheckEventState then sorts the event entries into per-category ID lists,
 * and CreateListObject turns each non-empty list into pooled icons plus one title for its tab.
 * SetObjectPosition and SetListActive place and show only the current tab's groups. Both walk the
 * lists in the same order the titles were created, because a title is matched to its list by
 * position. WaitReposition then resets the scroll range over a few fixed updates, and screen
 * orientation picks index 0 or 1 of every layout array.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class GoeEventStageList : MonoBehaviour
{
	//=============================================
	// 参照
	//=============================================
	public GoeStageSelectManager sManager;		// ステージ選択シーン管理
	/// <summary>
	/// Scroll range helper; its StopCheckRange flag is switched on before each relayout and
	/// switched off again only at the end of WaitReposition.
	/// </summary>
	public GoeRangeSpecification Range;
	public TweenScale			 EventButtonNoticeTween;
	public UIPanel	 Panel;


	//=============================================
	// 変数
	//=============================================
	public List<GoeEventStageTab>	TabList;
	public GameObject				Root;
	/// <summary>
	/// Parent of every icon and title, so moving it in InitOffsetPos shifts the whole list for the
	/// current orientation.
	/// </summary>
	public GameObject				Offset;
	public GameObject				EventStageTitlePrefab;
	public GameObject				EvenstStageIconPrefab;
	public BoxCollider				DragArea;
	public BoxCollider[]			HitBolck;
	public GameObject				TabCollider;
	public UIDragObject				BgDrag;
	/// <summary>
	/// The ordinals 0, 1 and 2 match the TabList indexes used by InitTab and the ids TapTab
	/// accepts.
	/// </summary>
	private enum ViewMode
	{
		EVENT, JOB, MAIN,
	}

	//=============================================
	// テーブルリスト
	//=============================================

	private List<GameObject> AreaObjectList;
	private List<GameObject> WeekObjectList;
	private List<GameObject> LimitObjectList;
	private List<GameObject> CollaboObjectList;
	private List<GameObject> MVPObjectList;
	private List<GameObject> SeasonalObjectList;
	private List<GameObject> OneTimeObjectList;
	private List<GameObject> PreViewObjectList;
	private List<GameObject> CasinoObjectList;
	private List<GameObject> SpecialRaidObjectList;
	private List<GameObject> PlayTimeLimitObjectList;
	/// <summary>
	/// Holds one inner list per challenge group, appended in CheckEventState, so index m lines up
	/// with position m of the sorted group key list.
	/// </summary>
	private List<List<GameObject>> ChallengeStageObjectList; // 0-9 / class
	private List<List<GameObject>> GroupStageObjectList;  // 0-9 / team
	/// <summary>
	/// Titles per tab, stored in creation order; SetPos and SetListActive fetch the title for a
	/// tab's k-th non-empty list by index k.
	/// </summary>
	private Dictionary<ViewMode, List<GameObject>> TitleObjectList = new Dictionary<ViewMode, List<GameObject>>
	{
		{ ViewMode.EVENT , new List<GameObject>() },
		{ ViewMode.JOB , new List<GameObject>() },
		{ ViewMode.MAIN , new List<GameObject>() },
	};

	/// <summary>
	/// Sort entries filled by CheckEventState, cleared on every setup, and read by CreateListObject
	/// in list order.
	/// </summary>
	private List<GoeEventStageSortClass> AreaIDList 		= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> WeekIDList 		= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> LimitIDList 		= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> CollaboIDList 		= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> MVPIDList 			= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> SeasonalIDList 	= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> OneTimeIDList 		= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> PreViewIDList 		= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> CasinoIDList 		= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> SpecialRaidIDList 	= new List<GoeEventStageSortClass>();
	private List<GoeEventStageSortClass> PlayTimeLimitIDList 	= new List<GoeEventStageSortClass>();
	/// <summary>
	/// Keyed by the group number that SetGroupID decodes from group_type.
	/// </summary>
	private Dictionary<int, List<GoeEventStageSortClass>> ChallengeStageIDList = new Dictionary<int, List<GoeEventStageSortClass>>();
	private Dictionary<int, List<GoeEventStageSortClass>> GroupStageIDList = new Dictionary<int, List<GoeEventStageSortClass>>();
	/// <summary>
	/// Distinct group keys, sorted ascending in CheckEventState, which fix the order in which
	/// groups are built and shown.
	/// </summary>
	private List<int> ChallengeStageGroupSortIDList 		= new List<int>();
	private List<int> GroupStageGroupSortIDList 			= new List<int>();
	
	/// <summary>
	/// Every icon created across all tabs, used for bulk refreshes, collider toggling and timer
	/// resets.
	/// </summary>
	private List<GoeEventStageIcon>	EvenstStageIconList;
	/// <summary>
	/// Paired by position with NewPreViewStageJobIDList; SetID looks up a stage here and takes the
	/// job entry at the same index, so both lists must keep the same length and order.
	/// </summary>
	private List<int> NewPreViewStageIDList 		= new List<int>(){ 
		90023, 
		90024, 
		90025, 
		90026, 
		90027,
		90028,
		90029,
		90030,
		90031,
		90032,
		90033,
		90034,
		90035,
		90036 };
	private List<int> NewPreViewStageJobIDList 		= new List<int>(){ 
		2, 
		3, 
		4, 
		5,
		6,
		10,
		11,
		12,
		18,
		20,
		21,
		22,
		43,
		16 };
	
	//コンストラクタ
	public GoeEventStageList()
	{
		// init on constructor
		EvenstStageIconList = new List<GoeEventStageIcon>();
		// Created in the constructor so every object list exists before Awake or any setup call
		// touches it.
		ChallengeStageObjectList = new List<List<GameObject>>();
		GroupStageObjectList = new List<List<GameObject>>();
		AreaObjectList = new List<GameObject>();
		WeekObjectList = new List<GameObject>();
		LimitObjectList = new List<GameObject>();
		CollaboObjectList = new List<GameObject>();
		MVPObjectList = new List<GameObject>();
		SeasonalObjectList = new List<GameObject>();
		OneTimeObjectList = new List<GameObject>();
		PreViewObjectList = new List<GameObject>();
		CasinoObjectList = new List<GameObject>();
		SpecialRaidObjectList = new List<GameObject>();
		PlayTimeLimitObjectList = new List<GameObject>();
	}

	//初期化
	private bool Init = true;
	/// <summary>
	/// Tab currently shown; InitTab resets it to EVENT whenever the list is inactive.
	/// </summary>
	private ViewMode currentViewMode = ViewMode.EVENT;
	public UIAtlas IconAtlas;

	//表示位置関連
	private int line;
	/// <summary>
	/// Running counters shared by successive SetPos calls: line counts icon rows placed so far and
	/// cnt counts titles placed so far. SetObjectPosition resets both.
	/// </summary>
	private int cnt;
	private int IconInterval_H = 230;
	private int IconInterval_V = 130;
	private int TitleInterval = 90;
	/// <summary>
	/// Each array below is indexed by GUIType: 0 for a horizontal screen, 1 for a vertical one.
	/// </summary>
	private int[] MaxIconNum	= { 3, 5 };
	private Vector3[] OffsetPos	= { new Vector3(0, 180, 0), new Vector3(-130, 330, 0) };
	private Vector3[] IconStart	= { new Vector3(-230, -140, 0), new Vector3(-110, -90, 0) };
	private Vector3[] TitleStart	= { new Vector3(0, 40, 50), new Vector3(30, 0, 0) };
	private Vector4[] PanelClip	= { new Vector4(0, -40, 1200, 520), new Vector4(0, -40, 700, 820) };

	/// <summary>
	/// Copied into Range by WaitReposition for the current orientation.
	/// </summary>
	private Vector2[] RangePos	= { new Vector2(0, -220), new Vector2(130, -350) };
	private Vector2[] RangeSize	= { new Vector2(1200, 520), new Vector2(700, 820) };

	/// <summary>
	/// Indexed by group key minus 1, so only challenge and group keys 1 through 9 have a text
	/// entry.
	/// </summary>
	private int[] ChallengeStageTextID = new int[]
	{
		2002265,
		2002267,
		2002269,
		2002271,
		2002273,
		2002275,
		2002277,
		2002279,
		2002281
	};

	private int[] GroupStageTextID = new int[]
	{
		2002283,
		2002285,
		2002287,
		2002289,
		2002291,
		2002293,
		2002295,
		2002297,
		2002299
	};

	/// <summary>
	/// Applies the orientation's offset and clip range before any layout runs.
	/// </summary>
	void Awake()
	{
		InitOffsetPos();
	}

	//スクリーン回転時に呼ばれる
	public void ChangeScreenRotation()
	{
		// Remembers whether the list was hidden, so it can be shown for the relayout and hidden
		// again afterwards.
		bool acvite = gameObject.activeSelf;

		// 一通りの初期化が求められるため、先に表示する
		if (!acvite)
			EnabledEvenstStageList(); // 非アクティブの中で要素をいじるとUnityのErr500番台回避で負荷がかかるのでアクティブ状態で中身を初期化する

		// Lets child components adapt to the new orientation; DontRequireReceiver keeps objects
		// without a handler from raising an error.
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);

		// Range checking stays suspended until WaitReposition finishes.
		Range.reMove = false;
		Range.StopCheckRange = true;
		InitOffsetPos();
		SetObjectPosition();

		if (!acvite) DisabledEvenstStageList(); //再度非表示状態へ移行する

		// Unity cannot start a coroutine on an inactive object, so a list hidden again above gets
		// its range reset later, when WaitEnabledEvenstStageList runs.
		if (gameObject.activeSelf)
			StartCoroutine (WaitReposition ());

	}
	
	//アトラス読み込み
	IEnumerator LoadEventStageIconAtlas()
	{
		//Loading
		string assetPath = "P_EventStageIconAtlas";
		// Waits until the bundle object is loaded before reading it below.
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, assetPath, false));

		GameObject AtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, assetPath) as GameObject;
		IconAtlas = AtlasPrefab.GetComponent<UIAtlas>();

		// Init is cleared only after the atlas component has been obtained.
		Init = false;		
	}
	
	//設定
	public void SetUpEventStageList()
	{
		//非表示状態ならなにもしない
		if(!gameObject.activeSelf)return;
		StartSetUpEventStageList();
	}

	/// <summary>
	/// Rebuilds the whole list from scratch. Each step needs the previous one: teardown, clearing
	/// the ID lists, sorting the events, creating objects, placing them, showing them, and then
	/// resetting the range.
	/// </summary>
	void StartSetUpEventStageList()
	{
		// Icons go back to the pool, while titles are destroyed, because titles are instantiated
		// directly and never pooled.
		this.InitList(this.AreaObjectList);
		this.InitList(this.WeekObjectList);
		this.InitList(this.LimitObjectList);
		this.InitList(this.CollaboObjectList);
		this.InitList(this.MVPObjectList);
		this.InitList(this.SeasonalObjectList);
		this.InitList(this.OneTimeObjectList);

		this.DeleateList(this.TitleObjectList[ ViewMode.EVENT]);
		this.DeleateList(this.TitleObjectList[ ViewMode.JOB]);
		this.DeleateList(this.TitleObjectList[ ViewMode.MAIN]);
		
		this.InitList(this.PreViewObjectList);
		this.InitList(this.CasinoObjectList);
		this.InitList(this.SpecialRaidObjectList);
		this.InitList(this.PlayTimeLimitObjectList);

		for (int l = 0; l < this.ChallengeStageObjectList.Count; l++)
		{
			this.InitList(this.ChallengeStageObjectList[l]);
		}

		for (int m = 0; m < this.GroupStageObjectList.Count; m++)
		{
			this.InitList(this.GroupStageObjectList[m]);
		}

		this.AreaIDList.Clear();
		this.WeekIDList.Clear();
		this.LimitIDList.Clear();
		this.CollaboIDList.Clear();
		this.MVPIDList.Clear();
		this.SeasonalIDList.Clear();
		this.OneTimeIDList.Clear();
		this.PreViewIDList.Clear();
		this.CasinoIDList.Clear();
		this.SpecialRaidIDList.Clear();
		this.PlayTimeLimitIDList.Clear();
		this.EvenstStageIconList.Clear();
		this.ChallengeStageIDList.Clear();
		this.GroupStageIDList.Clear();
		this.ChallengeStageGroupSortIDList.Clear();
		this.GroupStageGroupSortIDList.Clear();
		
		
		// Suspends range checking while objects are rebuilt and moved.
		Range.StopCheckRange = true;
		
		InitOffsetPos();

		this.CheckEventState();

		// Runs before creation so that currentViewMode is settled before SetObjectPosition and
		// SetListActive read it.
		InitTab();
		
		// The order of these calls inside each tab decides the title indexes, so SetObjectPosition
		// and SetListActive must visit the lists in exactly this order.
		this.CreateListObject(this.OneTimeIDList, this.OneTimeObjectList, 2002123, 2002245, ViewMode.EVENT);
		this.CreateListObject(this.CollaboIDList, this.CollaboObjectList, 2002120, 2002247, ViewMode.EVENT);
		this.CreateListObject(this.PlayTimeLimitIDList, this.PlayTimeLimitObjectList, 2002302, 2002303, ViewMode.EVENT);
		this.CreateListObject(this.SeasonalIDList, this.SeasonalObjectList, 2002121, 2002249, ViewMode.EVENT);
		this.CreateListObject(this.MVPIDList, this.MVPObjectList, 2002119, 2002253, ViewMode.EVENT);
		this.CreateListObject(this.SpecialRaidIDList, this.SpecialRaidObjectList, 2090092, 2002251, ViewMode.EVENT);
		
		for (int m = 0; m < this.ChallengeStageGroupSortIDList.Count; m++)
		{
			int key = this.ChallengeStageGroupSortIDList[m];
			// Group key k picks title ID 2002222 + k - 1 and ChallengeStageTextID[k - 1]; for
			// example, key 3 gives 2002224 and 2002269. The object list is chosen by m, the key's
			// position in the sorted list.
			this.CreateListObject(this.ChallengeStageIDList[key], this.ChallengeStageObjectList[m], 2002222 + key - 1, this.ChallengeStageTextID[key - 1], ViewMode.EVENT);
		}

		for (int n = 0; n < this.GroupStageGroupSortIDList.Count; n++)
		{
			int key = this.GroupStageGroupSortIDList[n];
			// Same scheme as above; for example, key 2 gives title 2002232 and text
			// GroupStageTextID[1], which is 2002285.
			this.CreateListObject(this.GroupStageIDList[key], this.GroupStageObjectList[n], 2002231 + key - 1, this.GroupStageTextID[key - 1], ViewMode.EVENT);
		}

		this.CreateListObject(this.LimitIDList, this.LimitObjectList, 2002118, 2002259, ViewMode.JOB);
		this.CreateListObject(this.WeekIDList, this.WeekObjectList, 2002117, 2002257, ViewMode.JOB);
		this.CreateListObject(this.PreViewIDList, this.PreViewObjectList, 2002188, 2002255, ViewMode.JOB);
		this.CreateListObject(this.AreaIDList, this.AreaObjectList, 2002219, 2002261, ViewMode.MAIN);
		this.CreateListObject(this.CasinoIDList, this.CasinoObjectList, 2002194, 2002263, ViewMode.MAIN);
		
		this.SetObjectPosition();
		this.SetListActive();
		
		StartCoroutine(WaitReposition());

		// The notice label is always hidden; the notice object and its tween run only when
		// OneTimeIDList has entries.
		sManager.EventButtonNoticeLabel.enabled = false;
		//2013/12/5
		if(OneTimeIDList.Count > 0)
		{
			sManager.EventButtonNoticeObject.SetActive(true);
			// Reset restarts the tween from its start before it is enabled.
			EventButtonNoticeTween.Reset();
			EventButtonNoticeTween.enabled = true;
		}else{
			sManager.EventButtonNoticeObject.SetActive(false);
			EventButtonNoticeTween.enabled = false;
		}

	}

	// データ作成部分
	void CheckEventState()
	{
		// Each entry is a Hashtable that must carry int stage_id and event_type; time_limit is
		// optional and defaults to -1.
		ArrayList EventData = GoeDynamicStatusManager.Instance.StageEventData;
		if (EventData != null && EventData.Count > 0)
		{
			foreach (Hashtable eventInfo in EventData)
			{
				int stageID = (int)eventInfo["stage_id"];
				int eventType = (int)eventInfo["event_type"];
				int TimeLimit = -1;
				if (eventInfo.ContainsKey("time_limit"))
				{
					TimeLimit = (int)eventInfo["time_limit"];
				}

				// A stage in the manager's registered list goes only through SetGroupID; if that
				// method rejects it, the stage appears in no list at all.
				if (this.sManager.RegisteredStageIDList.IndexOf(stageID) != -1)
				{
					this.SetGroupID(stageID, eventType, TimeLimit);
				}
				else
				{

					switch (eventType)
					{
						case 2:
						// Event type 2 is split by stage ID: IDs inside the preview range go to
						// the JOB tab, and all others go to MVP.
						if (stageID >= this.sManager.PreViewStageDefaultIDMini && stageID <= this.sManager.PreViewStageDefaultIDMax)
						{
							this.SetID(this.PreViewIDList, stageID, eventType, TimeLimit);
						}
						else
						{
							this.SetID(this.MVPIDList, stageID, eventType, TimeLimit);
						}
						break;
					case 6:
						this.SetID(this.WeekIDList, stageID, eventType, TimeLimit);
						break;
					case 4:
						// A limited stage is listed only when its time_limit is positive.
						if (CheckLimitRemainingTime(eventInfo))
						{
							this.SetID(this.LimitIDList, stageID, eventType, TimeLimit);
						}
						break;
					case 7:
					case 12:
						this.SetID(this.CollaboIDList, stageID, eventType, TimeLimit);
						break;
					case 8:
					case 11:
						this.SetID(this.SeasonalIDList, stageID, eventType, TimeLimit);
						break;
					case 9:
						this.SetID(this.OneTimeIDList, stageID, eventType, TimeLimit);
						break;
					case 10:
						// Casino events collapse into one entry with fixed stage ID 14000,
						// whatever stage_id they carry.
						if (CasinoIDList.Count <= 0)	
							SetID(CasinoIDList, 14000, eventType, TimeLimit);
						break;
					case 13:
						this.SetID(this.SpecialRaidIDList, stageID, eventType, TimeLimit);
						break;
					case 14:
						if (this.CheckPlayTimeLimitRemainingTime(eventInfo))
						{
							this.SetID(this.PlayTimeLimitIDList, stageID, eventType, TimeLimit);
						}
						break;
					}
				}
			}
		}
		// Lists sorted by TimeLimit put entries without a limit (-1) first; the others are ordered
		// by sortID alone.
		this.PreViewIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareBySortID));
		this.MVPIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareByTimeLimit));
		this.WeekIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareBySortID));
		this.LimitIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareBySortID));
		this.CollaboIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareByTimeLimit));
		this.SeasonalIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareByTimeLimit));
		this.OneTimeIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareByTimeLimit));
		this.CasinoIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareBySortID));
		this.SpecialRaidIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareBySortID));
		this.PlayTimeLimitIDList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareByTimeLimit));
		// Ascending keys fix the order of the groups on screen.
		this.ChallengeStageGroupSortIDList.Sort();
		this.GroupStageGroupSortIDList.Sort();
		// Challenge entries run from the highest sortID to the lowest, and one empty object list
		// is added per group so the counts match the key lists.
		foreach (List<GoeEventStageSortClass> challengeList in this.ChallengeStageIDList.Values)
		{
			challengeList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareBySortIDDescending));
			this.ChallengeStageObjectList.Add(new List<GameObject>());
		}
		foreach (List<GoeEventStageSortClass> groupList in this.GroupStageIDList.Values)
		{
			groupList.Sort(new Comparison<GoeEventStageSortClass>(GoeEventStageList.CompareByTimeLimit));
			this.GroupStageObjectList.Add(new List<GameObject>());
		}
		// Areas are listed from 1 upward only while they are consecutively open; for example, open
		// areas {1, 2, 4} list only 1 and 2.
		for (int i = 1; i <= GoeDynamicStatusManager.Instance.MaxAreaNum; i++)
		{
			if (GoeDynamicStatusManager.Instance.OpenAreaList.IndexOf(i) == -1)
			{
				break;
			}
			GoeEventStageSortClass item = new GoeEventStageSortClass();
			item.stageID = i;
			item.sortID = i;
			item.type = 0;
			item.TimeLimit = -1;
			this.AreaIDList.Add(item);
		}
		
	}
	
	//イベント情報を取得
	bool CheckLimitRemainingTime(Hashtable ht)
	{
		// A type 4 entry is expected to carry time_limit, because its value is unboxed to int.
		if (ht == null) return false;
		int eventtype = (int)ht["event_type"];
		if (eventtype != 4) return false;
		int limitTime = (int)ht["time_limit"];
		if (limitTime <= 0) return false;
		return true;
	}

	//期間限定挑戦状用の情報を取得
	bool CheckPlayTimeLimitRemainingTime(Hashtable ht)
	{
		// Same test as CheckLimitRemainingTime, applied to event type 14.
		if (ht == null) return false;
		int eventtype = (int)ht["event_type"];
		if (eventtype != 14) return false;
		int limitTime = (int)ht["time_limit"];
		if (limitTime <= 0) return false;
		return true;
	}
	
	//ID
	void SetID(List<GoeEventStageSortClass> list, int ID, int type, int TimeLimit)
	{
		// Builds one sort entry; its sortID comes from item data when the stage table knows the
		// ID.
		GoeEventStageSortClass cls = new GoeEventStageSortClass();
		cls.stageID = ID;
		cls.type = type;
		cls.TimeLimit = TimeLimit;
		
		GoeTableData stageData = GoeDataTableManager.Instance.GetTableData("stagedatas");
		// A stage missing from the table is still added, but this method leaves its sortID unset.
		if(stageData.ContainsId(ID))
		{
			int itemID = stageData.GetIntFromId(ID, "need_npc_id");
			if (type == 2
			    && ID >= sManager.PreViewStageDefaultIDMini
			    && ID <= sManager.PreViewStageDefaultIDMax)
			{
				// Preview stages derive their item ID. For example, 90030 sits at index 7, which
				// pairs with job 11 and gives item 611; 90020 is not listed and gives 90020 -
				// 90000 + 600 = 620.
				int idx = NewPreViewStageIDList.IndexOf(ID);
				if (idx == -1)
				{
					itemID = ID - 90000 + 600;
				}
				else
				{
					itemID = (NewPreViewStageJobIDList[idx] + 600);
				}
			}

			// Items that pass CheckTransJobCategory keep their raw sort value, and all others get
			// 1000 added so they follow; for example, sort 5 becomes either 5 or 1005.
			if (itemID > 0)
			{
				int cnt = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemID, "sort");
				if (GoeGenericFunction.Instance.CheckTransJobCategory(itemID))
				{
					cls.sortID = cnt;
				}
				else
				{
					cls.sortID = (cnt + 1000);
				}
			}
			else
			{
				// With no item ID, the stage ID itself becomes the sort key.
				cls.sortID = ID;
			}
		}
		list.Add(cls);
	}
	
	//GroupID
	void SetGroupID(int ID, int type, int TimeLimit)
	{
		// Stages without event data, or with a group_type of zero or less, are dropped.
		Hashtable ht = GoeGenericFunction.Instance.GetEventStageData(ID);
		if (ht == null) { return; }
		int groupType = 0;
		if (ht.ContainsKey("group_type")) { groupType = (int)ht["group_type"]; }
		if (groupType <= 0) { return; }
		GoeEventStageSortClass cls = new GoeEventStageSortClass();
		cls.stageID = ID;
		cls.type = type;
		cls.TimeLimit = TimeLimit;
		bool isChallengeStage = false;
		// Values of 10000 or more are challenge groups. For example, 30005 splits into group 3 and
		// sort 5, while 2015 is a plain group that splits into group 2 and sort 15.
		if (groupType >= 10000) { isChallengeStage = true; }
		int divisor;
		if (isChallengeStage)
		{
			divisor = 10000;
		}
		else
		{
			divisor = 1000;
		}
		int groupID = groupType / divisor;
		int sortID = groupType - groupID * divisor;
		cls.sortID = sortID;
		List<GoeEventStageSortClass> list;
		if (isChallengeStage)
		{
			if (this.ChallengeStageIDList.ContainsKey(groupID))
			{
				list = this.ChallengeStageIDList[groupID];
			}
			else
			{
				list = new List<GoeEventStageSortClass>();
			}
		}
		else if (this.GroupStageIDList.ContainsKey(groupID))
		{
			list = this.GroupStageIDList[groupID];
		}
		else
		{
			list = new List<GoeEventStageSortClass>();
		}
		// Adding to the list and then storing it back covers both new and existing group keys.
		list.Add(cls);
		if (isChallengeStage)
		{
			this.ChallengeStageIDList[groupID] = list;
		}
		else
		{
			this.GroupStageIDList[groupID] = list;
		}
		// Each group key is recorded only once, however many stages share it.
		if (isChallengeStage)
		{
			if (this.ChallengeStageGroupSortIDList.IndexOf(groupID) == -1)
			{
				this.ChallengeStageGroupSortIDList.Add(groupID);
			}
		}
		else if (this.GroupStageGroupSortIDList.IndexOf(groupID) == -1)
		{
			this.GroupStageGroupSortIDList.Add(groupID);
		}
	}
	
	//リストGameObject登録
	void CreateListObject(List<GoeEventStageSortClass> idList, List<GameObject> objList, int Title, int Text, ViewMode mode)
	{
		// An empty list creates neither icons nor a title, so title indexes count only non-empty
		// lists.
		if (idList == null || idList.Count <= 0) return;
		for (int i=0;i<idList.Count;i++)
		{
			GoeEventStageSortClass cls = idList[i];
			CreateIcon(cls.stageID, objList, cls.type, cls.TimeLimit);
		}
		CreateTitle(Title, Text, mode);
	}
	
	//タイトル表示GameObject登録
	void CreateTitle(int _id, int text, ViewMode mode)
	{
		// Titles are instantiated directly and later removed by DeleateList.
		GameObject obj = Instantiate(EventStageTitlePrefab);
		if (obj != null)
		{
			obj.transform.parent = Offset.transform;
			obj.transform.localScale = Vector3.one;
			GoeEventStageTitle cls = obj.GetComponent<GoeEventStageTitle>();
			cls.SetTitle(_id, text);
			TitleObjectList[mode].Add(obj);
		}
	}
	
	//アイコン表示GameObject登録
	void CreateIcon(int _id, List<GameObject> list, int type, int TimeLimit)
	{
		// Icons come from the pool; if the pool returns null, the icon is skipped and not
		// recorded.
		GameObject obj = GoeStageListIconPoolManager.Instance.CreateStageListIcon();
		if (obj != null)
		{
			obj.transform.parent = Offset.transform;
			obj.transform.localScale = Vector3.one;
			GoeEventStageIcon cls = obj.GetComponent<GoeEventStageIcon>();
			cls.SetIcon(_id, this, type, TimeLimit);
			list.Add(obj);
			EvenstStageIconList.Add(cls);
		}
	}
	
	//初期化
	void InitList(List<GameObject> list)
	{
		// Hands each icon back to the pool rather than destroying it, then empties the list.
		if (list != null && list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				GoeStageListIconPoolManager.Instance.RecycleStageListIcon(list[i]);
			}
			list.Clear();
		}
	}
	
	//削除
	void DeleateList(List<GameObject> list)
	{
		// Destroys title objects, which are not pooled, and empties the list.
		if (list != null && list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				DestroyObject(list[i]);
			}
			list.Clear();
		}
	}
	
	//座標調整
	void SetObjectPosition()
	{
		int GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) { GUIType = 1; }
		// The counters restart so the first title of the tab is placed at the top.
		line = 0;
		cnt = 0;
		switch (currentViewMode)
		{
		case ViewMode.JOB:
			SetPos(LimitObjectList, GUIType);
			SetPos(WeekObjectList, GUIType);
			SetPos(PreViewObjectList, GUIType);
			break;
		case ViewMode.MAIN:
			SetPos(AreaObjectList, GUIType);
			SetPos(CasinoObjectList, GUIType);
			break;
		case ViewMode.EVENT:
			SetPos(OneTimeObjectList, GUIType);
			SetPos(CollaboObjectList, GUIType);
			SetPos(PlayTimeLimitObjectList, GUIType);
			SetPos(SeasonalObjectList, GUIType);
			SetPos(MVPObjectList, GUIType);
			SetPos(SpecialRaidObjectList, GUIType);
			// Challenge groups come before plain groups, matching their creation order.
			for (int i = 0; i < ChallengeStageObjectList.Count; i++)
			{
				SetPos(ChallengeStageObjectList[i], GUIType);
			}
			for (int k = 0; k < GroupStageObjectList.Count; k++)
			{
				SetPos(GroupStageObjectList[k], GUIType);
			}
			break;
		}
	}
	
	//座標調整
	void SetPos(List<GameObject> list, int GUIType)
	{
		// An empty list is skipped without using a title or a row, mirroring CreateListObject.
		if (list == null || list.Count <= 0) return;
		// Stops when the tab has fewer titles than the lists being placed.
		if (TitleObjectList[currentViewMode].Count <= cnt) return;
		GameObject title = TitleObjectList[currentViewMode][cnt];
		Vector3 Pos = TitleStart[GUIType];
		// The background height is based on rows of 3. For example, 5 icons give 2 rows and a
		// height of 2 * 130 + 80 = 340.
		int RowNum = list.Count/3;
		if (list.Count % 3 != 0) { RowNum++; }
		GoeEventStageTitle cls = title.GetComponent<GoeEventStageTitle>();
		cls.BG.transform.localScale = new Vector3(720, RowNum * IconInterval_V + 80, 1);
		cls.RangeGUI.yScale = RowNum * IconInterval_V + 80;
		// The title moves down by the rows and titles already placed. For example, in the
		// horizontal layout, after 3 rows and 2 titles its y is 40 - 390 - 180 = -530.
		Pos.y -= (line * IconInterval_V);
		Pos.y -= (cnt * TitleInterval);
		title.transform.localPosition = Pos;
		int maxNum = list.Count;
		int lineCount = 0;
		for (int i = 0; i < maxNum; i++)
		{
			GameObject obj = list[i];
			Vector3 iconPos = IconStart[GUIType];
			// Columns step 230 apart and wrap after MaxIconNum icons; each new row moves the icon
			// down by 130.
			iconPos.x = iconPos.x + (lineCount * IconInterval_H);
			int row = i / MaxIconNum[GUIType];
			iconPos.y = iconPos.y + Pos.y;
			iconPos.y = iconPos.y - (IconInterval_V * row);
			lineCount++;
			if (lineCount >= MaxIconNum[GUIType])
			{
				lineCount = 0;
				// A full row adds to line only when it is not the list's last icon and the list is
				// not exactly one row. The final row is counted after the loop, so 5 horizontal
				// icons add 2 rows in total.
				if (maxNum != MaxIconNum[GUIType] && i != maxNum - 1)
				{
					line++;
				}
			}
			obj.transform.localPosition = iconPos;
		}
		cnt++;
		line++;
	}
	
	//リストActive調整
	void SetListActive(List<GameObject> list, ViewMode listViewMode, ref int count)
	{
		
		if (list == null || list.Count <= 0) return;
		if (TitleObjectList[listViewMode].Count <= count) return;
		// Only the lists of the current tab are shown; every other tab's titles and icons are
		// hidden.
		bool isActive = (currentViewMode == listViewMode);
		GameObject title = TitleObjectList[listViewMode][count];
		if (title != null) { title.SetActive(isActive); }
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] == null) continue;
			list[i].SetActive(isActive);
		}
		count++;
	}
	
	//リストActive調整
	void SetListActive()
	{
		// The count restarts for each tab because each tab's titles are indexed from 0, in the
		// same order used by creation and SetObjectPosition.
		int count = 0;
		SetListActive(OneTimeObjectList, ViewMode.EVENT, ref count);
		SetListActive(CollaboObjectList, ViewMode.EVENT, ref count);
		SetListActive(this.PlayTimeLimitObjectList, ViewMode.EVENT, ref count);
		SetListActive(SeasonalObjectList, ViewMode.EVENT, ref count);
		SetListActive(MVPObjectList, ViewMode.EVENT, ref count);
		SetListActive(SpecialRaidObjectList, ViewMode.EVENT, ref count);
		for (int i = 0; i < ChallengeStageObjectList.Count; i++)
		{
			SetListActive(ChallengeStageObjectList[i], ViewMode.EVENT, ref count);
		}
		for (int k = 0; k < GroupStageObjectList.Count; k++)
		{
			SetListActive(GroupStageObjectList[k], ViewMode.EVENT, ref count);
		}
		count = 0;
		SetListActive(LimitObjectList, ViewMode.JOB, ref count);
		SetListActive(WeekObjectList, ViewMode.JOB, ref count);
		SetListActive(PreViewObjectList, ViewMode.JOB, ref count);
		count = 0;
		SetListActive(AreaObjectList, ViewMode.MAIN, ref count);
		SetListActive(CasinoObjectList, ViewMode.MAIN, ref count);
		count = 0;
	}

	IEnumerator WaitReposition()
	{
		// The range update is spread over fixed updates, and checking resumes only after the last
		// wait.
		yield return new WaitForFixedUpdate();
		
		int GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL){GUIType = 1;}

		Range.rangePos = RangePos[GUIType];
		Range.rangeSize = RangeSize[GUIType];
		
		yield return new WaitForFixedUpdate();

		bool ActiveRoot = true;
		// Range is activated briefly so its reset methods run on an active object, and then its
		// earlier state is restored.
		if(!Range.gameObject.activeSelf){
			ActiveRoot = false;
			Range.gameObject.SetActive(true);
		}

		Range.ResetOriginPos();
		Range.SetLimitClear();
		Range.SetLimitPos();

		if(!ActiveRoot){
			Range.gameObject.SetActive(false);
		}
		//2013/12/19
		yield return new WaitForFixedUpdate();
		
		Range.StopCheckRange = false;
	}
	
	//表示
	public void EnabledEvenstStageList()
	{
		// Activates first so that InitTab, called from WaitEnabledEvenstStageList, keeps the
		// current tab instead of falling back to EVENT.
		gameObject.SetActive(true);

		for (int i = 0; i < TabList.Count; i++)
		{
			if (TabList[i] == null) continue;
			TabList[i].SetActive(true);
		}
		TabCollider.SetActive(true);

		WaitEnabledEvenstStageList ();
	}

	void WaitEnabledEvenstStageList()
	{
		DragArea.enabled = true;
		Panel.enabled = true;
		BgDrag.ResetScroll();
		// Brings the panel back from x = -5000, where DisabledEvenstStageList parks it.
		Panel.transform.localPosition = new Vector3(0, 0, -1800);
		for (int i = 0; i < EvenstStageIconList.Count; i++)
		{
			GoeEventStageIcon cls = EvenstStageIconList[i];
			cls.UpdateColliderEnabled(true);
			cls.ResetDragObjectScroll();
		}
		for (int i = 0; i < HitBolck.Length; i++)
		{
			HitBolck[i].enabled = true;
		}
		Range.reMove = false;
		Range.StopCheckRange = true;
		InitTab();

		InitOffsetPos();
		SetObjectPosition();
		SetListActive();
		for (int i = 0; i < EvenstStageIconList.Count; i++)
		{
			// Every icon's timer is reset each time the list is shown.
			EvenstStageIconList[i].ForceResetTimer();
		}
		StartCoroutine(WaitReposition());
	}

	//非表示
	public void DisabledEvenstStageList()
	{
		// Hides the list by disabling input, moving the panel off screen, disabling colliders, and
		// finally deactivating it and its tabs.
		DragArea.enabled = false;
		Panel.enabled = false;
		Panel.transform.localPosition = new Vector3(-5000, 0, -1800);
		for (int i = 0; i < EvenstStageIconList.Count; i++)
		{
			GoeEventStageIcon cls = EvenstStageIconList[i];
			cls.UpdateColliderEnabled(false);
		}
		for (int i = 0; i < HitBolck.Length; i++)
		{
			HitBolck[i].enabled = false;
		}
//2013/07/30 masteidate化に伴いメモリを食うため
		gameObject.SetActive(false);
		for (int i = 0; i < TabList.Count; i++)
		{
			if (TabList[i] == null) continue;
			TabList[i].SetActive(false);
		}
		TabCollider.SetActive(false);
	}
	
	//座標初期化
	void InitOffsetPos()
	{
		int GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) { GUIType = 1; }
		// Offset position and panel clip both follow the current orientation.
		Offset.transform.localPosition = OffsetPos[GUIType];
		Panel.clipRange = PanelClip[GUIType];
	}
	
	//ドロップ関連を更新
	public void UpdateEventStageIconGetDropItemPercent()
	{
		for (int i = 0; i < EvenstStageIconList.Count; i++)
		{
			EvenstStageIconList[i].SetDropItemGetPersent();
		}
	}
	
	public void UpdateTargetItemIcon()
	{
		for (int i = 0; i < EvenstStageIconList.Count; i++)
		{
			// When an icon shows a target marker, its new and clear markers are turned off.
			if (EvenstStageIconList[i].SetTargetIcon())
			{
				EvenstStageIconList[i].DisableNewAndClear();
			}
		}
	}
	
	public void UpdateNewAndClearIcon()
	{
		for (int i = 0; i < EvenstStageIconList.Count; i++)
		{
			EvenstStageIconList[i].SetDrawNewState();
			EvenstStageIconList[i].SetClearDrawState();
		}
	}

	//ダブルタップ処理
	public float JudgeTapSecond = 0.5f;
	/// <summary>
	/// A value of -1 means no press is pending.
	/// </summary>
	private float TapStartTime = -1;
	void ClickDragArea()
	{
		if (TapStartTime < 0)
			return;

		// A release within JudgeTapSecond (0.5 s by default) of the press counts as a tap: it
		// plays a sound and goes back.
		if (Time.realtimeSinceStartup - TapStartTime <= JudgeTapSecond)
		{
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
			sManager.sMenuController.TapBackButton();
		}
			
		// Clearing the time means a later click without a fresh press does nothing.
		TapStartTime = -1;
	}

	void PressDragArea()
	{
		TapStartTime = Time.realtimeSinceStartup;
	}

	public void TapEventStageIcon(int _id)
	{
		// Hides the manager's event list, then passes the tapped stage ID on.
		sManager.EventStageList.DisabledEvenstStageList();
		sManager.StageIconBaseMoveManager.TapEventStageList (_id);
	}
	
	//PoolManagerから呼ばれます
	public void RecycleStageListIcon()
	{
		// Performs the same teardown as setup but leaves the ID lists and EvenstStageIconList
		// untouched.
		InitList(this.AreaObjectList);
		InitList(this.WeekObjectList);
		InitList(this.LimitObjectList);
		InitList(this.CollaboObjectList);
		InitList(this.MVPObjectList);
		InitList(this.SeasonalObjectList);
		InitList(this.OneTimeObjectList);
		this.DeleateList(this.TitleObjectList[ ViewMode.EVENT]);
		this.DeleateList(this.TitleObjectList[ ViewMode.JOB]);
		this.DeleateList(this.TitleObjectList[ ViewMode.MAIN]);
		this.InitList(this.PreViewObjectList);
		this.InitList(this.CasinoObjectList);
		this.InitList(this.SpecialRaidObjectList);
		this.InitList(this.PlayTimeLimitObjectList);
		for (int l = 0; l < this.ChallengeStageObjectList.Count; l++)
		{
			this.InitList(this.ChallengeStageObjectList[l]);
		}
		for (int m = 0; m < this.GroupStageObjectList.Count; m++)
		{
			this.InitList(this.GroupStageObjectList[m]);
		}
	}
	
	//比較
	static int CompareByTimeLimit(GoeEventStageSortClass x, GoeEventStageSortClass y)
	{
		// Nulls sort first, then TimeLimit ascending (so -1 comes before any real limit), then
		// sortID ascending.
		if (x == null && y == null) { return 0; }
		if (x == null) { return -1; }
		if (y == null) { return 1; }
		if (x.TimeLimit < y.TimeLimit) { return -1; }
		if (x.TimeLimit > y.TimeLimit) { return 1; }
		if (x.sortID < y.sortID) { return -1; }
		if (x.sortID > y.sortID) { return 1; }
		return 0;
	}
	
	//比較
	static int CompareBySortID(GoeEventStageSortClass x, GoeEventStageSortClass y)
	{
		// Nulls sort first, then sortID ascending.
		if (x == null && y == null) { return 0; }
		if (x == null) { return -1; }
		if (y == null) { return 1; }
		if (x.sortID < y.sortID) { return -1; }
		if (x.sortID > y.sortID) { return 1; }
		return 0;
	}
	
	//比較
	static int CompareBySortIDDescending(GoeEventStageSortClass x, GoeEventStageSortClass y)
	{
		// Nulls sort first, then sortID descending.
		if (x == null && y == null) { return 0; }
		if (x == null) { return -1; }
		if (y == null) { return 1; }
		if (x.sortID > y.sortID) { return -1; }
		if (x.sortID < y.sortID) { return 1; }
		return 0;
	}
	
	//TabInit
	void InitTab()
	{
		// A hidden list always reopens on the EVENT tab.
		if(!gameObject.activeSelf)//2013/07/03 click抜け修正
			SetCurrentViewMode(ViewMode.EVENT);
		bool Active = false;
		for (int i = 0; i < TabList.Count; i++)
		{
			// Tab i is marked active when i equals the mode's ordinal.
			if (i == (int)currentViewMode)
			{
				Active = true;
			}
			else
			{
				Active = false;
			}
			TabList[i].Init(Active);
		}
	}
	
	public void TapTab(int id)
	{
		// Ids 0 to 2 select a tab; any other id keeps the current mode but still triggers the
		// relayout below.
		switch (id)
		{
		case 0:
			SetCurrentViewMode(ViewMode.EVENT);
			break;
		case 1:
			SetCurrentViewMode(ViewMode.JOB);
			break;
		case 2:
			SetCurrentViewMode(ViewMode.MAIN);
			break;
		}
		BgDrag.ResetScroll();
		InitOffsetPos();
		SetObjectPosition();
		SetListActive();
		for (int i = 0; i < EvenstStageIconList.Count; i++)
		{
			if (EvenstStageIconList[i] == null) continue;
			GoeEventStageIcon cls = EvenstStageIconList[i];

			cls.ResetDragObjectScroll();

		}
		StartCoroutine(WaitReposition());
		// Highlighting uses each tab's tabID rather than its list index.
		for (int i = 0; i < TabList.Count; i++)
		{
			if (TabList[i] == null) continue;
			if (TabList[i].tabID == id)
			{
				TabList[i].SetEnable();
			}
			else
			{
				TabList[i].SetDisable();
			}
		}
	}
//2013/11/22
	private void SetCurrentViewMode(ViewMode value)
	{
		currentViewMode = value ;
	}
//2013/11/20
	public void InitCurrentViewMode()
	{
		// Sets the tab that the next layout will show back to EVENT.
		SetCurrentViewMode(ViewMode.EVENT);
	}
}
