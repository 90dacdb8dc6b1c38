/*
 * Drives a member-upgrade screen with three views: a scrollable grid of NPCs, a level-up view for
 * one NPC and an equipment-change view, tracked by SceneType and switched through fade coroutines.
 * SceneInit builds AllNPCList from inventory, filters and orders it into SortNPCList, and starts
 * CreateNPCList, which keeps pooled icons only for rows near the visible window. Level-ups and
 * weapon changes are applied locally: they lower a local gold balance and queue IDs, level deltas
 * and weapon IDs in parallel ArrayLists. Only backing out of the list view sends them, in a single
 * LevelUPNPC request. Flags such as WaitBackEffect, WaitMaskTap and nowDrawTransEffect block input
 * while transitions and effects run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CallBack;
using NorvaLix;

/// <summary>
/// The component also runs in the editor; Awake returns at once when not playing, so the setup
/// below only happens at runtime.
/// </summary>
[ExecuteInEditMode]
public class BriterenNPCUpgradeEquipScene : BriterenSceneBase
{
	public Camera UICamera;
	public UIAnchor uiAnchor;
	
	public UIScrollBar ScrollBar;
	public GoeRangeSpecification Range;
	public GoeScrollBarController ScrollBarController;
	public GoeBackButton BackButtonScr;
	public BriterenNPCUpgradeFrame UpgradeFrame;
	public GoeNPCEquipChange NPCEquipChange;
	public GoeMaskAnimation Transma;
	public GoeMaskAnimation ma;
	public BriterenSkillManager2 SkillManager;
	public UISprite TransMaskSprite;
	public GoeHelpButton HelpButton;
	public GoeItemEquipUpgradeSupporterTicker SupporterTicker;
	public UIPanel NPCListPanel;
	public UIPanel LVUPPanel;
	public UIPanel EquipPanel;
	public UIPanel MemberListPanel;
	public UILabel LVUPLabel;
	public UISprite Mask;
	public TweenPosition LVUPTween;
	public UISprite TransKakuseiSpriteA;
	public UISprite TransKakuseiSpriteB;
	public UITweener TransKakuseiTweenA;
	public UITweener TransKakuseiTweenA2;
	public UITweener TransKakuseiTweenB;
	public UITweener TransKakuseiTweenB2;
	/// <summary>
	/// Minimum seconds between reloading the frame and closing the white mask in
	/// StartDrawTransEffect; the measured model load time is subtracted from it.
	/// </summary>
	public float kakuseiSpriteWaitTime = 1.5f;
	/// <summary>
	/// Preset sound played as each sprite appears in StartKakuseiSpriteEffect; null or empty plays
	/// nothing.
	/// </summary>
	public string kakuseiSpriteSound;
	public UIAnchor TickerAnchor;
	public UISprite SortButtonImage;
	
	public GameObject ViewCamera;
	public BoxCollider DragArea;
	public BoxCollider MaskCollider;
	public BoxCollider TransMaskCollider;
	public BoxCollider AllStopCollider;
	public GameObject NPCMenuList;
	public GameObject TickerRoot;
	
	/// <summary>
	/// Set once the change-status popup has finished opening in UpdateChangeStatus; TapChangeEffect
	/// closes the popup only when both this and isChangeEffect are true.
	/// </summary>
	public bool WaitChangeEffect = false;
	/// <summary>
	/// While true, touch, back-key and sort input are ignored; WaitBackEffectFunction clears it
	/// after a delay.
	/// </summary>
	private bool WaitBackEffect = false;
	/// <summary>
	/// Set when the final commit is refused for lack of gold, so that dismissing the dialog in
	/// ErrorCallBack leaves the scene without posting.
	/// </summary>
	private bool RemoveShopHire = false;
	public bool isChangeEffect = false;
	/// <summary>
	/// Set when a weapon change first reaches a transmigration category; the next return from the
	/// equip view plays StartDrawTransEffect and clears it.
	/// </summary>
	private bool DrawTransEffect = false;
	/// <summary>
	/// True for the whole run of StartDrawTransEffect; the back button is ignored meanwhile.
	/// </summary>
	private bool nowDrawTransEffect = false;
	/// <summary>
	/// Marks that list order or contents may be stale; ChangeListScene rebuilds the grid when it is
	/// set.
	/// </summary>
	private bool isWeaponChange = false;
	/// <summary>
	/// Short lock that keeps the change-status popup from being opened and closed within the same
	/// 0.31 s.
	/// </summary>
	private bool WaitMaskTap = false;
	
	/// <summary>
	/// Every NPC found in inventory by CheckNPC; SortNPC filters and orders it into SortNPCList,
	/// whose indices are the ones the grid, NowIndex and UpgradeFrame use.
	/// </summary>
	private List<GoeNPCSortClass> AllNPCList = new List<GoeNPCSortClass>();
	private List<GoeNPCSortClass> SortNPCList = new List<GoeNPCSortClass>();

	/// <summary>
	/// PostNPCID and PostNPCLV are parallel lists: entry i holds an NPC ID and the number of levels
	/// gained locally since the last commit.
	/// </summary>
	private ArrayList PostNPCID = new ArrayList();
	private ArrayList PostNPCLV = new ArrayList();
	
	/// <summary>
	/// PostWeaponNPC and PostWeaponID are parallel lists of normalized job IDs and the weapon
	/// chosen for each, with at most one entry per job.
	/// </summary>
	private ArrayList PostWeaponNPC = new ArrayList();
	private ArrayList PostWeaponID = new ArrayList();

	private List<GameObject> NPCMenuObjectList = new List<GameObject>();
	private List<BriterenCharaIcon> NPCMenuScriptList = new List<BriterenCharaIcon>();
	/// <summary>
	/// Icons currently built, keyed by their index in SortNPCList; NPCMenuScriptList and
	/// NPCMenuObjectList hold the same icons in creation order.
	/// </summary>
	private Dictionary<int, BriterenCharaIcon> dicNPCMenu = new Dictionary<int, BriterenCharaIcon>();
	/// <summary>
	/// vMove is true while Update eases the list toward MovePos after a flick; DownInput is true
	/// between a press on an icon and the touch ending.
	/// </summary>
	private bool vMove = false;
	private bool DownInput = false;

	/// <summary>
	/// Copied into Range in Awake; CreateNPCList uses them to compute the lowest scroll limit.
	/// </summary>
	private Vector2 RangePos = new Vector2(420.0f, 33.0f);
	private Vector2 RangeSize = new Vector2(840.0f, 452.0f);

	private Vector3 ViewCameraPos = new Vector3(-3000.0f, 78.0f, 0.0f);
	private Vector3 EraseOutPos = new Vector3(-5000.0f, 0.0f, 0.0f);

	/// <summary>
	/// Unique positive NPC IDs found in any deck, used by the SELECT filter.
	/// </summary>
	private List<int> SelectNPCList = new List<int>();
	private long NowGold; // メニュー側のNowGold
	private long TotalNeedGold; // 使用した合計ゴールド
	/// <summary>
	/// Count of SortNPCList after the last sort; passed to UpgradeFrame as the paging bound.
	/// </summary>
	private int MaxIndex = 0;
	private int NowIndex = 0;
	
	/// <summary>
	/// Grid layout: icons go 6 per row from this start point, 134 units apart horizontally and 123
	/// units apart vertically, with yCount rows treated as one screen.
	/// </summary>
	private Vector3 MenuStartPos = new Vector3(80.0f, 200.0f, 0.0f);

	private int xInterval = 134;
	private int yInterval = 123;
	private int xCount = 6;
	private int yCount = 4;

	private Vector3 MenuScale = Vector3.one;
	public GoeCalcIconRowArea briterenCalcIconRowArea = new GoeCalcIconRowArea();
	private Vector3 velocity = Vector3.zero;
	private Vector3 MovePos;
	/// <summary>
	/// Home position of the scroll range; sorting, weapon changes and CreateNPCList all measure
	/// from it.
	/// </summary>
	private Vector3 ListDefaultPos = new Vector3(-420.0f, -56.0f, -50.0f);

	private SORT_TYPE SortType;
	public SCENE_TYPE SceneType;
	/// <summary>
	/// SHORT, MIDDLE, LONG and COLLABO are compared as integers 1 to 4 with the "attribute" column
	/// in SortNPC.
	/// </summary>
	public enum SORT_TYPE
	{
		ALL = 0,
		SHORT,
		MIDDLE,
		LONG,
		COLLABO,
		LEVEL,
		SELECT
	};
	
	/// <summary>
	/// LIST, LVUP and EQUIP name the visible view; BACK is set while the screen is being left, and
	/// it makes TapTopBackButton do nothing.
	/// </summary>
	public enum SCENE_TYPE
	{
		LIST = 0,
		LVUP,
		EQUIP,
		BACK
	};
	
	void Awake () 
	{
		if(!Application.isPlaying)
		{
			return;
		}
		
		// Every scene entry starts unfiltered with empty pending queues, before any effect or
		// panel can be seen.
		SortType = SORT_TYPE.ALL;
		
		PostNPCID.Clear();
		PostNPCLV.Clear();
		PostWeaponNPC.Clear();
		PostWeaponID.Clear();
		
		AllNPCList.Clear();
		
		UpdateMask(false);
		TransMaskCollider.enabled = false;
		TransMaskSprite.enabled = false;
		TransKakuseiSpriteA.enabled = false;
		TransKakuseiTweenA.enabled = false;
		TransKakuseiTweenA2.enabled = false;
		TransKakuseiSpriteB.enabled = false;
		TransKakuseiTweenB.enabled = false;
		TransKakuseiTweenB2.enabled = false;
		AllStopCollider.enabled = false;
		LVUPPanel.enabled = false;
		EquipPanel.enabled = false;

		// Overlays, effect sprites and the level-up and equip panels start hidden, so only the
		// list is shown at first.
		TickerAnchor.depthOffset = -10.0f;
		Range.rangePos = RangePos;
		Range.rangeSize = RangeSize;
	}
	
	void OnEnable()
	{
		// Handlers are added here and removed in OnDisable, so a disabled scene receives no input
		// events from the static manager.
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}
		
	// シーン初期化要求
	public override void SceneInit() //overridden
	{
		// ExecuteInEditMode対応 - 自身にも送るようにしておく
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
		
		// Applies the current screen aspect, then reads the server gold balance, which is the
		// starting value for every local deduction.
		UpgradeFrame.ChangeScreenRotation(GoeSceneManager.Instance.ScreenAcpect);
		NPCEquipChange.ChangeScreenRotation();
		
		NowGold = GoeUserStatusManager.Instance.GetGold();
		UpgradeFrame.SetGoldLabel(NowGold);
		
		// Turns off dragging and range checks until CreateNPCList sets up new limits.
		EraseScene();

		// Order matters: SELECT filtering needs SelectNPCList, and SortNPC needs AllNPCList filled
		// by CheckNPC.
		SetSelectNPC();
		CheckNPC();
		SortNPC();
		
		UpdateSortButtonImage();
						
		// Started by name so that SceneRelease, ReCreateNPCList and ChangeScene can stop it with
		// StopCoroutine("CreateNPCList").
		StartCoroutine("CreateNPCList");
		
		DragArea.enabled = true;
		
		BackButtonScr.SetTitleLabel(2009005);

		TickerRoot.SetActive(false);

		HelpButton.HelpID = 15;

		CallBack.RangeCallBack a = new CallBack.RangeCallBack(RangeCallBack);
		Range.cb = a;
		
		StartCoroutine(StartDrawScene());

		// Locks input until the fade-in path in StartDrawScene calls
		// WaitBackEffectFunctionFromOther.
		WaitBackEffect = true;
	}

	// シーン解放要求
	public override void SceneRelease() //overridden
	{
		// Clears the equipment preview ID, stops icon streaming and tells the scene manager that
		// release is complete.
		if(NorvaLixManager.Instance!=null)
		{
			NorvaLixManager.Instance.preViewEquipItemID=-1;
		}

		StopCoroutine("CreateNPCList");
		GoeSceneManager.Instance.FinSceneRelease();
	}
		
	/// <summary>
	/// Shows the scene, then either opens straight into a view requested by the previous scene or
	/// fades in on the list.
	/// </summary>
	public IEnumerator StartDrawScene()
	{
		DrawAddScene();

		yield return new WaitForSeconds(0.01f);

		SetMemberUpGradeEventTicker();
		
		// Arriving with a mixed item category opens the equip view for that NPC, passing through
		// the level-up view without fades; NextAddScene is reset so this happens only once.
		if(GoeDynamicStatusManager.Instance.NextAddScene==GoeSceneManager.SCENE.MEMBER_UPGRADE && GoeDynamicStatusManager.Instance.MixedItemCategory!=0)
		{
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
			NowIndex = GetListIndex(GoeDynamicStatusManager.Instance.MixedItemCategory);			
			SceneType = SCENE_TYPE.LVUP;
			// With skip true ChangeLVUPScene has no yield, so it runs to completion inside
			// StartCoroutine before SceneType is moved on to EQUIP.
			StartCoroutine(ChangeLVUPScene(true));
			SceneType = SCENE_TYPE.EQUIP;
			// If equipping is not allowed, a dialog is shown and its ErrorDialog callback returns
			// SceneType to LVUP, leaving the level-up view visible.
			if (CheckNPCEquipChange()==false)
			{//エラーの為通常画面
				GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
				WaitBackEffectFunctionFromOther(GoeDynamicStatusManager.Instance.FadeTime);
			}
			else
			{
				StartCoroutine(ChangeEquipScene(true));
			}
			GoeDynamicStatusManager.Instance.MixedItemCategory = 0;
		}
		else if(GoeDynamicStatusManager.Instance.NextAddScene==GoeSceneManager.SCENE.MEMBER_UPGRADE && GoeDynamicStatusManager.Instance.MemberPlusUpGradeCharaID!=0)
		{
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
			NowIndex = GetListIndex(GoeDynamicStatusManager.Instance.MemberPlusUpGradeCharaID);
			SceneType = SCENE_TYPE.LVUP;
			StartCoroutine(ChangeLVUPScene(true));
			GoeDynamicStatusManager.Instance.MemberPlusUpGradeCharaID = 0;
			GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
			WaitBackEffectFunctionFromOther(GoeDynamicStatusManager.Instance.FadeTime);
		}
		else
		{
			GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
			WaitBackEffectFunctionFromOther(GoeDynamicStatusManager.Instance.FadeTime);
		}
	}
	
	#region データ
	/// <summary>
	/// Collects each positive NPC ID from every deck once; IDs of 0 or below are empty slots and
	/// are skipped.
	/// </summary>
	private void SetSelectNPC()
	{
		SelectNPCList.Clear();
		GoeDeckInfo[] info = GoeUserStatusManager.Instance.GetDeckInfo();
		for(int i=0; i<info.Length; i++)
		{
			for(int j=0; j<info[i].NpcIDs.Length; j++)
			{
				int id = info[i].NpcIDs[j];
				if(id>0 && SelectNPCList.IndexOf(id)==-1)
				{
					SelectNPCList.Add(info[i].NpcIDs[j]);
				}
			}
		}
	}
	
	//全てのキャラをリストに登録
	private void CheckNPC()
	{
		// Appends one entry per character ID that has inventory info; the list is cleared only in
		// Awake. IDs in the transmigration category are skipped because their base ID stands for
		// them.
		GoeTableData sData = GoeDataTableManager.Instance.GetTableData("itemdatas");
				
		for(int i=0; i<GoeDynamicStatusManager.Instance.CharacterIDList.Count; i++)
		{
			int id = GoeDynamicStatusManager.Instance.CharacterIDList[i];	
			// 転生したら出なくなる奴の対策。転生後に変換するからこれ使わない
			if(GoeGenericFunction.Instance.CheckTransJobCategory(id))
			{
				continue;	
			}	
			
			GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo(id);
			if(Info!=null)
			{
				GoeNPCSortClass Class = new GoeNPCSortClass();
				
				Class.ID = Info.itemId;
				Class.JobID = Info.itemId;
				Class.LV = Info.itemLevel;
				Class.Sort = sData.GetIntFromId(Info.itemId, "sort");
				// 転生
				bool isCheckTrans = GoeGenericFunction.Instance.CheckEqupTransJobItem(Info.itemId, Info.itemLevel);
				// The transmigrated form lives at the base ID plus 600, so base 12 pairs with 612;
				// its level always goes into tLV.
				GoeInventoryInfo Info2 = GoeUserStatusManager.Instance.GetItemInfo(id+600);
				if(Info2!=null)
				{
					Class.tLV = Info2.itemLevel;
					// When CheckEqupTransJobItem reports the current weapon as a transmigration
					// item, the entry takes the +600 ID and its sort value, so the list shows that
					// form.
					if(isCheckTrans)
					{
						Class.ID = Info2.itemId;
						Class.JobID = Info2.itemId;
						Class.Sort = sData.GetIntFromId(Info2.itemId, "sort");
					}
				}
				
				AllNPCList.Add(Class);
			}
		}
	}
	#endregion
	
	#region コールバック
	public void RangeCallBack(GoeRangeSpecification.TYPE type)
	{
		switch (type)
		{
		case GoeRangeSpecification.TYPE.OVER_UP:
			break;
		case GoeRangeSpecification.TYPE.OVER_DOWN:
			break;
		case GoeRangeSpecification.TYPE.OVER_RIGHT:
			break;
		case GoeRangeSpecification.TYPE.OVER_LEFT:
			break;
		}
	}
	#endregion
	
	#region NPCリスト生成
	/// <summary>
	/// Sets scroll limits and the scroll bar for SortNPCList, then runs each frame, building and
	/// recycling icons as the visible row window moves.
	/// </summary>
	private IEnumerator CreateNPCList()
	{
		int max = SortNPCList.Count-1;
		Vector3[] limit = new Vector3[4];
		
		limit[0] = CreateMenuPosition(0);
		limit[1] = CreateMenuPosition(max);
		limit[2] = CreateMenuPosition(max);
		limit[3] = CreateMenuPosition(0);
		
		Range.SetLimitClear();
		Range.SetOriginPos(new Vector3(ListDefaultPos.x, 0, ListDefaultPos.z));
		// Worked example with the Awake range values: b_limit = -56 + (33 - 452 / 2) = -249. With
		// 30 NPCs the last icon is in row 4 at y = 200 - 4 * 123 = -292, so bPos = -292 - 61 =
		// -353 and yPos = -249 + 353 = 104. A short list whose bottom stays above -56 keeps yPos
		// at -56.
		float b_limit = ListDefaultPos.y + (Range.rangePos.y - Range.rangeSize.y / 2);
		float bPos = limit[2].y - yInterval / 2;
		float yPos = ListDefaultPos.y;
		if (bPos <= yPos)
		{
			yPos = b_limit + Mathf.Abs(bPos);
		}

		Range.SetLimitPos(new Vector4(0.0f, yPos, ListDefaultPos.y));
		Range.StopCheckRange = false;
		
		// Row count rounded up, so 13 NPCs give 3 rows.
		int cnt = SortNPCList.Count/6;
		if(SortNPCList.Count%6!=0) cnt++;
		ScrollBarController.SetScrollBar(Range.transform, ScrollBar, yCount, cnt, false, Range.GetLimitPos(false));
		
		if(SortNPCList!=null && SortNPCList.Count>0)
		{
			// oldPos starts at int.MinValue so the first pass always computes a window; later
			// passes skip work until the list's y changes by a whole unit.
			int oldPos = int.MinValue;	
			int oldStart = 0;
			int oldEnd = 0;
			while(true)
			{
				int newPos = (int)Range.transform.localPosition.y;
				if(oldPos==newPos)
				{
					yield return new WaitForEndOfFrame();
					continue;
				}

				int newStart = 0;
				int newEnd = 0;
				// The window covers yCount + 2 rows, so rows just off screen are already built
				// when they scroll in.
				briterenCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, (int)ListDefaultPos.y, yInterval, xCount, yCount+2, SortNPCList.Count);

				if(oldStart==newStart && oldEnd==newEnd)
				{
					yield return new WaitForEndOfFrame();
					continue;
				}				
				// Old icons are returned to the pool before new ones are taken, so pooled objects
				// are reused within the same frame.
				DeleteDisableMenu(newStart, newEnd, oldStart, oldEnd);
				CreateEnableMenu(SortNPCList, newStart, newEnd, oldStart, oldEnd);				
				
				oldPos = newPos;
				oldStart = newStart;
				oldEnd = newEnd;
				yield return new WaitForEndOfFrame();
			}
		}

		yield break;
	}
	
	/// <summary>
	/// Maps a list index to a grid position: index 7 is row 1, column 1, giving (80 + 134, 200 -
	/// 123) = (214, 77). A negative index such as -1 truncates to row 0 and column -1.
	/// </summary>
	private Vector3 CreateMenuPosition(int count)
	{		
		Vector3 newPos = MenuStartPos;
		
		int y = count / xCount;
		int x = count % xCount;
		newPos.x += x * xInterval;
		newPos.y -= y * yInterval;
		
		return newPos;
	}
	
	#region メニュー生成
	/// <summary>
	/// Builds icons for the indices GetCreateIconIndex reports as newly visible; indices that
	/// already have an icon are skipped by CreateIconFromIndex.
	/// </summary>
	private void CreateEnableMenu(List<GoeNPCSortClass> list, int newStart, int newEnd, int oldStart, int oldEnd)
	{								
		int startIndex = int.MinValue;
		int endIndex = int.MinValue;
		briterenCalcIconRowArea.GetCreateIconIndex(ref startIndex, ref endIndex, newStart, newEnd, oldStart, oldEnd);

		for(int i=startIndex; i<endIndex; i++)
		{
			if(CreateIconFromIndex(i, list)==false)
			{
				continue;
			}
		}
		
	}

	/// <summary>
	/// Returns false only when the index already has an icon. If the pool returns no object,
	/// nothing is built and the result is still true.
	/// </summary>
	private bool CreateIconFromIndex(int index, List<GoeNPCSortClass> list)
	{	
		if(dicNPCMenu.ContainsKey(index)==true)
		{
			return false;
		}

		GoeNPCSortClass Class = list[index];

		GameObject obj = GoeCharaIconPoolManager.Instance.CreateCharaIcon();
		if(obj!=null)
		{
			obj.transform.parent = NPCMenuList.transform;
			obj.transform.localScale = MenuScale;
			obj.transform.localPosition = CreateMenuPosition(index);
			
			BriterenCharaIcon menuScr = obj.GetComponent<BriterenCharaIcon>();

			SetCharaIconInfo(menuScr, Class);
			
			// Icons report presses and taps by message name to this object; PressListButton arms
			// dragging and TapListButton opens the level-up view.
			menuScr.SetPress(this.gameObject, "PressListButton");
			menuScr.SetClick(this.gameObject, "TapListButton");
			menuScr.SetKeepPress(null, string.Empty);
			
			NPCMenuScriptList.Add(menuScr);
			NPCMenuObjectList.Add(obj);
			dicNPCMenu[index] = menuScr;
		}

		return true;
	}
	#endregion
	
	#region メニュー削除
	/// <summary>
	/// Recycles icons for the indices that left the window; when GetDeleteIconIndex leaves both
	/// bounds negative there is nothing to remove.
	/// </summary>
	private void DeleteDisableMenu(int newStart, int newEnd, int oldStart, int oldEnd)
	{					
		int startIndex = int.MinValue;
		int endIndex = int.MinValue;
		briterenCalcIconRowArea.GetDeleteIconIndex(ref startIndex, ref endIndex, newStart, newEnd, oldStart, oldEnd);
				
		if(startIndex < 0 && endIndex < 0)
		{
			return;
		}
		for(int i=startIndex; i<endIndex; i++)
		{
			DeleteMenuFromIndex(i);
		}
	}
	
	/// <summary>
	/// Removes the icon from all three tracking collections before recycling it, so a missing key
	/// is a no-op and an index is never recycled twice.
	/// </summary>
	private void DeleteMenuFromIndex(int index)
	{	
		if(dicNPCMenu.ContainsKey(index)==false)
		{
			return;
		}
		
		BriterenCharaIcon scr = dicNPCMenu[index];

		NPCMenuScriptList.Remove(scr);
		NPCMenuObjectList.Remove(scr.gameObject);
		dicNPCMenu.Remove(index);

		GoeCharaIconPoolManager.Instance.RecycleCharaIcon(scr.gameObject);
	}
	#endregion

	#region ソート
	/// <summary>
	/// Rebuilds SortNPCList from AllNPCList for the current SortType, orders it and updates
	/// MaxIndex; existing icons are not touched, which is why ReCreateNPCList recycles them first.
	/// </summary>
	public void SortNPC()
	{
		SortNPCList.Clear();

		for(int i=0; i<AllNPCList.Count; i++)
		{
			GoeNPCSortClass Class = AllNPCList[i];
			int attribute = GoeDataTableManager.Instance.GetIntFromLabel("mst_npc_equip_allow_item_categories", Class.JobID, "attribute");
						
			switch(SortType)
			{
			case SORT_TYPE.ALL:
			case SORT_TYPE.LEVEL:
				SortNPCList.Add(Class);
			break;
			
			case SORT_TYPE.SHORT:
			case SORT_TYPE.MIDDLE:
			case SORT_TYPE.LONG:
				// Range filters also keep attribute 4 entries, so an NPC whose attribute equals
				// COLLABO appears under SHORT, MIDDLE and LONG alike.
				if(attribute==(int)SortType)
				{
					SortNPCList.Add(Class);					
				}
				else if(attribute==4)
				{
					SortNPCList.Add(Class);					
				}
			break;
				
			case SORT_TYPE.COLLABO:
				if(attribute==(int)SortType)
				{
					SortNPCList.Add(Class);					
				}
			break;	
			
			case SORT_TYPE.SELECT:
				if(SelectNPCList.IndexOf(Class.JobID)!=-1)
				{
					SortNPCList.Add(Class);
				}
			break;
			}
		}
		
		// LEVEL orders by level, highest first; every other filter orders by the table's sort
		// value, lowest first.
		if(SortType!=SORT_TYPE.LEVEL)
		{
			// レベル以外
			SortNPCList.Sort(CompareByNPCSortID);
		}
		else
		{
			// npc並べ替え
			SortNPCList.Sort(CompareByNPCLV);
		}
		
		MaxIndex = SortNPCList.Count;
	}
	#endregion

	#region シーン制御
	/// <summary>
	/// Hides the scroll bar and freezes dragging and range checks.
	/// </summary>
	public void EraseScene()
	{
		DragArea.enabled = false;
		Range.StopCheckRange = true;
		ScrollBar.alpha = 0.0f;
	}
	#endregion
	
	/// <summary>
	/// Opens or closes the shared mask behind the change-status popup; does nothing when no mask
	/// manager exists.
	/// </summary>
	public void UpdateMask(bool _state)
	{
		if(GoeMaskManager.Instance==null)
		{
			return;
		}
		
		if(_state)
		{
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);		
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		}
	}

	/// <summary>
	/// Shows the event ticker only while the member upgrade cost-off flag is set; otherwise hides
	/// it and resets the ticker.
	/// </summary>
	private void SetMemberUpGradeEventTicker()
	{
		if(GoeDynamicStatusManager.Instance.MemberUpGradeCostOff==true)
		{
			TickerRoot.SetActive(true);
			SupporterTicker.SetupMemberUpGradeTicker();
		}
		else
		{
			TickerRoot.SetActive(false);
			SupporterTicker.InitTicker();
		}		
	}

	/// <summary>
	/// Finds the SortNPCList index for an ID that may be a base or transmigrated form: it matches
	/// directly, through the normalized job ID, or as base + 600 (612 finds the entry for 12).
	/// Returns 0 when nothing matches.
	/// </summary>
	public int GetListIndex(int id)
	{
		for (int i = 0; i < SortNPCList.Count; i++)
		{
			GoeNPCSortClass info = SortNPCList[i];
			if (info.JobID == id)
			{
				return i;
			}
			else if(info.JobID==GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(id))
			{
				return i;
			}
			else if(info.JobID+600==id)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Hides the list and shows the level-up frame for NowIndex. The fade is skipped when isSKip is
	/// true, and then the coroutine has no yield and finishes at once.
	/// </summary>
	private IEnumerator ChangeLVUPScene(bool isSKip)
	{
		if(isSKip==false)
		{
			yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		}
		
		DisableNPCList();
		
		LVUPPanel.transform.localPosition = Vector3.zero;
		LVUPPanel.enabled = true;
		
		BackButtonScr.SetTitleLabel(2011000);

		UpgradeFrame.UpdateFrame(NowIndex, false, 1);
		UpgradeFrame.SetIndex(NowIndex, MaxIndex);

		HelpButton.HelpID = 16;
		
		if(isSKip==false)
		{
			GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		}
	}
	
	/// <summary>
	/// Shows the equip view for the NPC at NowIndex, moving the level-up panel off screen, and
	/// locks back input until the fade-in ends.
	/// </summary>
	private IEnumerator ChangeEquipScene(bool isSkip)
	{
		if(isSkip==false)
		{
			yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		}
		
		GoeNPCSortClass Class = GetSortNPCList()[NowIndex];
		
		LVUPPanel.enabled = false;
		LVUPPanel.transform.localPosition = EraseOutPos;
		EquipPanel.transform.localPosition = Vector3.zero;
		EquipPanel.enabled = true;
		
		NPCEquipChange.UpdateNPCEquipChange(Class);
		
		// Job 253 gets its own fixed title text; every other job uses the category text ID offset
		// by its job ID.
		if(Class.JobID==253)
		{
			BackButtonScr.SetTitleLabel(2200999);	
		}
		else
		{
			BackButtonScr.SetTitleLabel(GoeGenericFunction.CategoryTextID + Class.JobID);	
		}

		HelpButton.HelpID = 17;
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		WaitBackEffectFunctionFromOther(GoeDynamicStatusManager.Instance.FadeTime);
	}
	#endregion
	
	#region 武器変更
	/// <summary>
	/// Records a weapon choice for the final commit, keyed by normalized job so repeat changes
	/// overwrite one entry, then updates the list entry and marks the list for rebuilding.
	/// </summary>
	public void SetChangeNPCWeapon(int job, int id)
	{
		int postJob = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(job);
		
		if(PostWeaponNPC.IndexOf(postJob)!=-1)
		{
			int index = PostWeaponNPC.IndexOf(postJob);
			PostWeaponID[index] = id;
		}
		else
		{
			PostWeaponNPC.Add(postJob);
			PostWeaponID.Add(id);				
		}
		
		UpgradeFrame.StatusPopupScr.Reset();
		
		UpdateSortNPCList(job, id);
		isWeaponChange = true;

		GoeTableData sData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if(sData.ContainsId(id)==false)
		{
			return;	
		}
		
		int itemcategory = sData.GetIntFromId(id, "category");
		// The transmigration effect plays only the first time a category is reached; the user
		// status list records category - 200 so later changes skip the effect.
		if(GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(itemcategory))
		{
			if(GoeUserStatusManager.Instance.GetMemberTransmigrationEffectList(itemcategory-200)==false)
			{
				DrawTransEffect = true;
				GoeUserStatusManager.Instance.SetMemberTransmigrationEffectList(itemcategory-200);
			}			
		}
		
	}
	
	// 変更された武器をリストに登録
	private void UpdateSortNPCList(int job, int id)
	{
		// Finds the entry for job and recomputes its JobID from the new weapon: a weapon in the
		// transmigration category gives category - 200, and any other case, including an unknown
		// or zero weapon, normalizes back to the base job.
		GoeNPCSortClass Class = null;
		int index = 0;
		for (int i = 0; i < SortNPCList.Count; i++)
		{
			Class = SortNPCList[i];
			index = i;
			if (Class.JobID == job)
			{
				break;
			}			
		}
		if(Class==null)
		{
			return;
		}

		GoeTableData sData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if (sData.ContainsId(id) == false)
		{
			Class.JobID = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Class.JobID);
		}
		else
		{
			int Category = sData.GetIntFromId(id, "category");
			if(id==0)
			{
				Class.JobID = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Class.JobID);	
			}
			else if(GoeGenericFunction.Instance.CheckTransJobCategory(Category))
			{
				Class.JobID = Category - 200;
			}
			else
			{
				Class.JobID = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Class.JobID);
			}
		}
		// ID follows JobID so that level-ups and inventory lookups use the form now equipped.
		Class.ID = Class.JobID;
		
		if(sData.ContainsId(Class.JobID))
		{
			Class.Sort = sData.GetIntFromId(Class.JobID, "sort");
		}
		
		SortNPCList[index] = Class;
		
		// A deck member swaps its old job ID for the new one, so the SELECT filter still finds it.
		if(SelectNPCList.IndexOf(job)!=-1)
		{
			SelectNPCList.Remove(job);
			SelectNPCList.Add(Class.JobID);
		}
		
		UpdateNPCMenu(index, Class);
	}
	#endregion
	
	/// <summary>
	/// Stops streaming before recycling so the coroutine cannot add icons to collections being
	/// cleared, then re-sorts and restarts with scrolling reset.
	/// </summary>
	public void ReCreateNPCList()
	{
		StopCoroutine("CreateNPCList");
		RecycleMenu();
		
		SortNPC();
		
		Range.StopCheckRange = true;
		Range.reMove = false;
		vMove = false;

		StartCoroutine("CreateNPCList");
		
		MemberListPanel.Refresh();
	}
	
	/// <summary>
	/// Hides the list by disabling its panel and moving it to EraseOutPos, and stops dragging.
	/// </summary>
	private void DisableNPCList()
	{
		NPCListPanel.enabled = false;
		NPCListPanel.transform.localPosition = EraseOutPos;
		DragArea.enabled = false;
		
		TickerRoot.SetActive(false);
	}
	
	/// <summary>
	/// Checks whether the NPC at NowIndex can change equipment: it needs a non-zero item category,
	/// falling back to item_category_id_2 when that column exists, and a level at least
	/// NPCEquipChangeLevel. Each refusal shows a dialog and returns false.
	/// </summary>
	private bool CheckNPCEquipChange()
	{
		GoeNPCSortClass Class = GetSortNPCList()[NowIndex];

		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
		int Category = tableData.GetIntFromId(Class.JobID, "item_category_id");
		if(Category==0)
		{
			// どちらもなし
			int Category2 = 0;
			if(tableData.ContainsKey("item_category_id_2"))
			{
				Category2 = tableData.GetIntFromId(Class.JobID, "item_category_id_2");
			}
			
			if(Category2!=0)
			{
				Category = Category2;
			}
			else
			{			
				CallBack.CallBack callback = new CallBack.CallBack(ErrorDialog);
				GoePopUpManager.Instance.CreateDialog(DialogType.OK, callback, 20000082, null);
				return false;
			}
		}

		int LV = Class.LV;
		if(LV<GoeDynamicStatusManager.Instance.NPCEquipChangeLevel)
		{
			CallBack.CallBack callback = new CallBack.CallBack(ErrorDialog);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, callback, 20000081, null);
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Closes the dialog and returns to LVUP, undoing the EQUIP state set before
	/// CheckNPCEquipChange ran.
	/// </summary>
	private void ErrorDialog(CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		SceneType = SCENE_TYPE.LVUP;
	}
	
	/// <summary>
	/// Closes the dialog; a refused commit changes BACK back to LIST so the back button works
	/// again, unless RemoveShopHire is set, in which case the scene is left without posting.
	/// </summary>
	private void ErrorCallBack(CallBackType Type)
	{
		if(SceneType==SCENE_TYPE.BACK)
		{
			SceneType = SCENE_TYPE.LIST;
		}
		GoePopUpManager.Instance.RemoveDialog();
		if(RemoveShopHire==true)
		{
			StartCoroutine(ChangeScene());
		}
	}
	
	/// <summary>
	/// Blocks all taps with AllStopCollider until CheckModelLoading passes; a running wait is
	/// restarted rather than doubled.
	/// </summary>
	public void StartWaitLoadModel()
	{
		StopCoroutine("WaitLoadModel");
		AllStopCollider.enabled = true;
		StartCoroutine("WaitLoadModel");
	}
	
	private IEnumerator WaitLoadModel()
	{
		while(!CheckModelLoading())
		{
			yield return new WaitForFixedUpdate();
		}
		AllStopCollider.enabled = false;
	}
	
	/// <summary>
	/// Only the level-up view waits on a model: it returns false while the avatar is missing or
	/// still loading, and true in every other view.
	/// </summary>
	public bool CheckModelLoading()
	{
		if(SceneType==SCENE_TYPE.LVUP)
		{//キャラクター読込中
			if (UpgradeFrame.GetAva() == null || UpgradeFrame.GetAva().CheckLoading() == false)
			{
				return false;
			}
		}
		return true;
	}
		
	#region ソートボタン	
	private void UpdateSortButtonImage()
	{
		switch(SortType)
		{
		case SORT_TYPE.ALL:
			SortButtonImage.spriteName = "ic_member_01_all";
		break;

		case SORT_TYPE.SHORT:
			SortButtonImage.spriteName = "zicon_m_01";
		break;
		
		case SORT_TYPE.MIDDLE:
			SortButtonImage.spriteName = "zicon_m_02";
		break;
		
		case SORT_TYPE.LONG:
			SortButtonImage.spriteName = "zicon_m_03";
		break;
		
		case SORT_TYPE.LEVEL:
			SortButtonImage.spriteName = "ic_member_06_level";
		break;
		
		case SORT_TYPE.SELECT:
			SortButtonImage.spriteName = "ic_member_07_select";
		break;
		}
				
		switch(SortType)
		{
		case SORT_TYPE.ALL:
		case SORT_TYPE.SHORT:
		case SORT_TYPE.MIDDLE:
		case SORT_TYPE.LONG:
		case SORT_TYPE.LEVEL:
			// The SELECT icon is wider, so it gets an 86 by 55 scale instead of 55 by 55.
			SortButtonImage.transform.localScale = new Vector3(55.0f, 55.0f, 1.0f);
		break;

		case SORT_TYPE.SELECT:
			SortButtonImage.transform.localScale = new Vector3(86.0f, 55.0f, 1.0f);
		break;
		}
	}
	#endregion

	/// <summary>
	/// Puts the scroll range back at its home position before rebuilding the list.
	/// </summary>
	private void WeaponChangeResetCreateNPCList()
	{
		Range.transform.localPosition = new Vector3(ListDefaultPos.x, ListDefaultPos.y, ListDefaultPos.z);
		Range.StopCheckRange = true;
		Range.reMove = false;
		ReCreateNPCList();
	}

	#region ボタン処理
	// ソートボタンを押した時
	public void TapMemberSortButton()
	{
		// Ignored while a model loads, during the back-effect lock or while a popup is open;
		// otherwise the filter cycles ALL, SHORT, MIDDLE, LONG, LEVEL, SELECT and back to ALL.
		if(CheckModelLoading()==false)
		{
			return;
		}
		if(WaitBackEffect)
		{
			return;
		}
		if(GoePopUpManager.Instance.CheckDrawPopUp()==true)
		{
			return;
		}
		switch(SortType)
		{
		case SORT_TYPE.ALL:
			SortType = SORT_TYPE.SHORT;
		break;

		case SORT_TYPE.SHORT:
			SortType = SORT_TYPE.MIDDLE;
		break;

		case SORT_TYPE.MIDDLE:
			SortType = SORT_TYPE.LONG;
		break;
		
		case SORT_TYPE.LONG:
			SortType = SORT_TYPE.LEVEL;
		break;

		case SORT_TYPE.LEVEL:
			SortType = SORT_TYPE.SELECT;
		break;

		case SORT_TYPE.SELECT:
			SortType = SORT_TYPE.ALL;
		break;
		}
		
		// Scrolling resets to the top so the re-filtered list starts at its first row.
		Range.transform.localPosition = new Vector3(ListDefaultPos.x, ListDefaultPos.y, ListDefaultPos.z);
		
		UpdateSortButtonImage();
		
		ReCreateNPCList();
	}
	
	/// <summary>
	/// A press on an icon arms dragging; the touch handlers move the list only while DownInput is
	/// set.
	/// </summary>
	private void PressListButton()
	{
		vMove = false;
		DownInput = true;
	}
	
	/// <summary>
	/// Only acts from the list; SceneType changes before the fade starts, so a second tap during
	/// the fade is ignored.
	/// </summary>
	public void TapListButton(int id)
	{
		if(SceneType!=SCENE_TYPE.LIST)
		{
			return;
		}

		SceneType = SCENE_TYPE.LVUP;
		NowIndex = GetListIndex(id);
		StartCoroutine(ChangeLVUPScene(false));
	}

	/// <summary>
	/// SceneType is set to EQUIP before the check. On refusal it stays EQUIP until the dialog's
	/// ErrorDialog callback restores LVUP, so the button cannot be pressed twice.
	/// </summary>
	public void TapEquipChangeButton()
	{
		if(SceneType!=SCENE_TYPE.LVUP)
		{
			return;
		}
		
		SceneType = SCENE_TYPE.EQUIP;
		if(CheckNPCEquipChange()==false)
		{
			return;
		}
		WaitBackEffectFunctionFromOther(0.31f);
		StartCoroutine(ChangeEquipScene(false));
	}
	
	/// <summary>
	/// Applies one local level-up to the NPC at index. The NPC's current weapon decides whether the
	/// base level LV or the transmigrated level tLV is raised, and which "levelups" column gives
	/// the cost. UpgradeFrame.GetNeedCoin turns that column value into the gold charged.
	/// </summary>
	public void LVUPButtonTap(int index, bool isEffect)
	{
		GoeNPCSortClass Class = SortNPCList[index];
		int id = Class.ID;
		GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo(id);
		int WeaponID = GoeGenericFunction.Instance.GetNPCWeapon(Class.JobID, Class.LV);			
		bool isTrans = GoeGenericFunction.Instance.CheckTransmigrationItem(WeaponID);
	
		int LV = 0;
		if(isTrans)
		{
			LV = Class.tLV; 
		}
		else
		{
			LV = Class.LV;
		}
		
		long DefaultNeedGold = 0;
		GoeTableData tData = GoeDataTableManager.Instance.GetTableData("levelups");
		
		long dnum=0;
		if(isTrans)
		{
			dnum= tData.GetIntFromId(LV, "t_npc_gold");
		}
		else
		{
			dnum = tData.GetIntFromId(LV, "npc_gold");	
		}
		
		DefaultNeedGold = UpgradeFrame.GetNeedCoin(dnum);
		
		// Refusals are checked in order: global maximum level, then player level plus
		// NPCLvUpperLimit (player level 20 and limit 5 stop an NPC at level 25), then local gold.
		// Each shows a dialog and changes nothing.
		if(LV>=GoeDynamicStatusManager.Instance.MaxCharaLV)
		{
			CallBack.CallBack callback = new CallBack.CallBack(ErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, callback, 20000069, null);
			return;
		}
		if(LV>=GoeUserStatusManager.Instance.GetLevel()+GoeDynamicStatusManager.Instance.NPCLvUpperLimit)
		{			
			ArrayList paramlist = new ArrayList();
			paramlist.Add(GoeDynamicStatusManager.Instance.NPCLvUpperLimit);
			CallBack.CallBack callback = new CallBack.CallBack(ErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, callback, 20000068, paramlist);
			return;
		}

		// The message ID changes when the NPC has no inventory info; the check itself only
		// compares cost with local gold.
		if(DefaultNeedGold>NowGold)
		{
//エラー
			int id2 = 20000000;
			if(Info==null)
			{
				id2 = 20000001;
			}
			
			CallBack.CallBack callback = new CallBack.CallBack(ErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, callback, id2, null);
			return;
		}
		
		// Only local state changes here; TotalNeedGold is checked against the server balance and
		// sent when the list view is left.
		TotalNeedGold += DefaultNeedGold;
		NowGold -= DefaultNeedGold;
		
		FinLevelUpNPC(index, Class, isTrans, isEffect);
	}
	
	/// <summary>
	/// Raises LV or tLV by one, refreshes the frame, gold label and grid icon, and adds one to this
	/// NPC's pending level count.
	/// </summary>
	private void FinLevelUpNPC(int index, GoeNPCSortClass Class, bool isTrans, bool isEffect)
	{
		if(isTrans)
		{
			Class.tLV++;
		}
		else
		{
			Class.LV++;
		}
		UpgradeFrame.UpdateFrame(index, true, 1);
		if(isEffect)
		{
			UpgradeFrame.GoEventSkill();
		}
		UpgradeFrame.SetGoldLabel(NowGold);			
		UpdateNPCMenu(index, Class);
				
			
		// Repeated level-ups share one entry: three taps on the same NPC leave a single PostNPCID
		// entry with PostNPCLV 3.
		int NowPostIndex = -1;
		if(PostNPCID.IndexOf(Class.ID)!=-1)
		{
			NowPostIndex = PostNPCID.IndexOf(Class.ID);
			int lv =(int)PostNPCLV[NowPostIndex];
			lv++;
			PostNPCLV[NowPostIndex] = lv;
		}
		else
		{
			NowPostIndex = PostNPCID.Count;
			PostNPCID.Add(Class.ID);
			PostNPCLV.Add(1);
		}
		
		
		// When the frame reports a new item or skill, the change popup is shown; under LEVEL sort
		// the order may change, so the list is rebuilt on return.
		if(UpgradeFrame.ChangeItem==true || UpgradeFrame.ChangeSkill==true)
		{
			isChangeEffect = true;
			StartCoroutine(UpdateChangeStatus(Class, isTrans));
		}
		
		if(SortType==SORT_TYPE.LEVEL)
		{
			isWeaponChange = true;
		}
	}
	
	/// <summary>
	/// Applies a multi-level result computed elsewhere: the level is set directly to _lv, the gold
	/// label shows the given balance, and the pending count grows by the difference, so going from
	/// 10 to 15 queues 5.
	/// </summary>
	public void FinLevelUpNPCOther(int index, GoeNPCSortClass Class, bool isTrans, int _lv, long gold, long ngold)
	{
		TotalNeedGold += ngold;
		NowGold = gold;
		int beforeLV = 0;
		int nextlv = 0;
		if(isTrans)
		{
			beforeLV=Class.tLV;
			nextlv=_lv-Class.tLV;
		}
		else
		{
			beforeLV=Class.LV;;	
			nextlv=_lv-Class.LV;
		}		
		
		if(isTrans)
		{
			Class.tLV = _lv;
		}
		else
		{
			Class.LV = _lv;
		}
		UpgradeFrame.UpdateFrame(index, true, nextlv);
		
		UpgradeFrame.GoEventSkill();

		UpgradeFrame.SetGoldLabel(gold);	
		UpdateNPCMenu(index, Class);
		
		int NowPostIndex = -1;
		if(PostNPCID.IndexOf(Class.ID)!=-1)
		{
			NowPostIndex = PostNPCID.IndexOf(Class.ID);
			int lv =(int)PostNPCLV[NowPostIndex];
			lv+=nextlv;
			PostNPCLV[NowPostIndex] = lv;
		}
		else
		{
			NowPostIndex = PostNPCID.Count;
			PostNPCID.Add(Class.ID);
			PostNPCLV.Add(nextlv);
		}
		
		if(UpgradeFrame.ChangeItem==true || UpgradeFrame.ChangeSkill==true)
		{
			isChangeEffect = true;
			StartCoroutine(UpdateChangeStatus(Class, isTrans));
		}
		
		if(SortType==SORT_TYPE.LEVEL)
		{
			isWeaponChange = true;
		}		
	}
	
	/// <summary>
	/// Refreshes the icon for index only if it is currently built; icons off screen take the new
	/// data when CreateNPCList next builds them.
	/// </summary>
	public void UpdateNPCMenu(int index, GoeNPCSortClass Class)
	{
		if(dicNPCMenu.ContainsKey(index)==false)
		{
			return;
		}
		BriterenCharaIcon scr = dicNPCMenu[index];
		SetCharaIconInfo(scr, Class);
	}
	
	/// <summary>
	/// The icon shows tLV when the NPC's current weapon is a transmigration item and LV otherwise,
	/// the same rule LVUPButtonTap uses.
	/// </summary>
	private void SetCharaIconInfo(BriterenCharaIcon scr, GoeNPCSortClass Class)
	{
		int weapon = GoeGenericFunction.Instance.GetNPCWeapon(Class.JobID, Class.LV);
		bool isTrans = GoeGenericFunction.Instance.CheckTransmigrationItem(weapon);
		int lv = 0;
		if(isTrans)
		{
			lv = Class.tLV;
		}
		else
		{
			lv = Class.LV;
		}
		scr.SetCharaIcon(Class.JobID, lv, uiAnchor);
		scr.SetSelect(false);
	}
	
	/// <summary>
	/// Routes the back action by view, unless the screen is already leaving, the transmigration
	/// effect is running or the popup lock is held; every routed press then locks input for 0.31 s.
	/// </summary>
	public void TapTopBackButton()
	{
		if(SceneType==SCENE_TYPE.BACK)
		{
			return;
		}
		if(nowDrawTransEffect==true)
		{
			return;
		}
		if(WaitMaskTap==true)
		{
			return;
		}
		
		switch(SceneType)
		{
		case SCENE_TYPE.LIST:
			TapSceneBackButton();
			break;
		case SCENE_TYPE.LVUP:
			TapLVUPBackButton();
			break;
		case SCENE_TYPE.EQUIP:
			TapEquipBackButton();
			break;
		}
		
		WaitBackEffectFunctionFromOther(0.31f);
	}

	/// <summary>
	/// Builds the change popup text by putting the NPC name and the old item or skill into text
	/// templates, and clears the frame's change flags so each change is shown once.
	/// </summary>
	private IEnumerator UpdateChangeStatus(GoeNPCSortClass Class, bool isTrans)
	{
		string text = string.Empty;
		string name = GoeDataTableManager.Instance.GetText(4000133);
		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
		name = name.Replace("%s", GoeDataTableManager.Instance.GetText(tdata.GetIntFromId(Class.ID, "text")));

		text = name;
		
		if(UpgradeFrame.ChangeItem==true)
		{
			string Item = GoeDataTableManager.Instance.GetText(4000134);
			Item = Item.Replace("%s", GoeDataTableManager.Instance.GetText(tdata.GetIntFromId(UpgradeFrame.OldItemID, "text")));
			text = text+ "\n"+Item;
			UpgradeFrame.ChangeItem = false;
		}
		
		if(UpgradeFrame.ChangeSkill==true)
		{
			int LV = 0;
			if(isTrans)
			{
				LV = Class.tLV;
			}
			else
			{
				LV = Class.LV;
			}
			
			int ItemID = GoeGenericFunction.Instance.GetNPCWeapon(Class.JobID, LV);				
			string Skill = GoeDataTableManager.Instance.GetText(4000135);
			int skillID = Class.ID*100+1;
			Skill = Skill.Replace("%s", GoeGenericFunction.Instance.GetSkillName(Class.JobID, ItemID));
			Skill = Skill.Replace("%d", UpgradeFrame.OldSkillLV.ToString());
			text = text+"\n"+Skill;
			UpgradeFrame.ChangeSkill = false;
		}
		
		LVUPLabel.text = text;
		UpgradeFrame.StopButtonLongPush();
		
		// The 0.2 s pause comes before the popup opens; WaitMaskTap is held over the 0.31 s
		// opening, and only then does WaitChangeEffect let a tap close it.
		yield return new WaitForSeconds(0.2f);
		
		WaitMaskTap = true;
		LVUPTween.Play(true);
		UpdateMask(true);

		yield return new WaitForSeconds(0.31f);
		WaitMaskTap = false;
		
		WaitChangeEffect = true;
	}
	
	/// <summary>
	/// Leaves the screen, sending any pending changes first. TotalNeedGold is checked against the
	/// current server gold, and the request passes the total and the expected remaining balance,
	/// such as 500 and 1200 for a balance of 1700.
	/// </summary>
	public void TapSceneBackButton()
	{
		SceneType = SCENE_TYPE.BACK;
		if(PostNPCID.Count!=0 || PostWeaponNPC.Count!=0)
		{
			long nowGold = GoeUserStatusManager.Instance.GetGold();
			if(TotalNeedGold>nowGold)
			{
				RemoveShopHire = true;
				int type = 20000000;
				CallBack.CallBack callback = new CallBack.CallBack(ErrorCallBack);
				GoePopUpManager.Instance.CreateDialog(DialogType.OK, callback, type, null);
				return;
			}
			
			CallBack.NetWorkCallBack post = new CallBack.NetWorkCallBack(FinLevelUpNPCPost);
			GalreBexVariable.Instance.LevelUPNPC(TotalNeedGold, nowGold-TotalNeedGold, PostNPCID, PostNPCLV, PostWeaponNPC, PostWeaponID, GoeDynamicStatusManager.Instance.MemberUpGradeCostOffValGM, post);
		}
		else
		{
			StartCoroutine(ChangeScene());
		}
	}
	
	/// <summary>
	/// Runs after the level-up request returns: checks achievement conditions for each levelled
	/// NPC, asks for a quest list refresh, and resets the local gold tracking to the server value.
	/// </summary>
	private void FinLevelUpNPCPost(GalreBex.ErrorCode eCode)
	{		
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		for(int i=0; i<PostNPCID.Count; i++)
		{
			int npcId = (int)PostNPCID[i];
			// Condition IDs come from NPC IDs: a transmigrated ID maps to 1101 + (ID - 601), so
			// 612 gives 1112, and a base ID maps to 501 + ID - 1, so 12 gives 512. Base IDs with a
			// sort value of 500 or more are skipped.
			if(GoeGenericFunction.Instance.CheckTransJobCategory(npcId))
			{
				GoeInventoryInfo npcItem = GoeUserStatusManager.Instance.GetItemInfo(npcId);
				if(npcItem!=null)
				{
					GoeQuestAchievementManagerParamater.QuestAchievementCondition condition = (GoeQuestAchievementManagerParamater.QuestAchievementCondition)(1101+(npcId-600-1));
					
					bool isStatusUp = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(condition, npcItem.itemLevel, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
				}
			}
			else if (tableData.ContainsId(npcId))
			{
				int Sort = tableData.GetIntFromId(npcId, "sort");
				if (Sort >= 500)
				{
					continue;
				}
				
				GoeInventoryInfo npcItem = GoeUserStatusManager.Instance.GetItemInfo(npcId);
				if(npcItem!=null)
				{
					GoeQuestAchievementManagerParamater.QuestAchievementCondition condition = (GoeQuestAchievementManagerParamater.QuestAchievementCondition)(501 + npcId - 1);
					
					bool isStatusUp = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(condition, npcItem.itemLevel, GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
				}
			}
		}
		
		GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(null);
		
		TotalNeedGold = 0;
		NowGold = GoeUserStatusManager.Instance.GetGold();

		PostNPCID.Clear();
		PostNPCLV.Clear();
		
		// Party stats, avatars and decks are refreshed and the scene is left only on s_OK. On
		// any other code the screen stays in BACK state.
		if(eCode==GalreBex.ErrorCode.s_OK)
		{
			NorvaLixManager.Instance.UpdateNpcStatus();
			NorvaLixManager.Instance.UpdateNpcAvatar();
			
			UpdateDeckInfo();
			StartCoroutine(ChangeScene());
		}
	}

	/// <summary>
	/// Updates saved decks, the temporary deck and the player's party so each NPC ID matches the
	/// form its current weapon implies; the party is written back with SetPlayerCharacterInfo.
	/// </summary>
	private void UpdateDeckInfo()
	{
		GoeDeckInfo[] Infos = GoeUserStatusManager.Instance.GetDeckInfo();
		for(int i=0; i<Infos.Length; i++)
		{
			CheckChangeTransJob(Infos[i]);
		}

		Infos = GoeDynamicStatusManager.Instance.TempDeckInfo;
		for(int i=0; i<Infos.Length; i++)
		{
			CheckChangeTransJob(Infos[i]);
		}
		
		GoeCharacterInfo Info = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		CheckChangeTransJobCurrent(Info);
		GoeUserStatusManager.Instance.SetPlayerCharacterInfo(Info);
	}
	
	/// <summary>
	/// For each party slot with weapon info: no weapon normalizes the ID, a transmigration-category
	/// weapon turns base ID 12 into 612 (leaving an ID already transmigrated alone), and any other
	/// known weapon normalizes. A weapon ID missing from the table leaves the slot unchanged.
	/// </summary>
	private void CheckChangeTransJobCurrent(GoeCharacterInfo Info)
	{
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");		
		for(int i=0; i<Info.partyNpcIds.Length; i++)
		{
			GoeNPCWeaponClass.NPCWeaponStr NpcWeaponData = GoeUserStatusManager.Instance.GetNPCWeaponInfo(Info.partyNpcIds[i]); 

			if(NpcWeaponData==null)
			{
				continue;
			}
			int id = NpcWeaponData.Weapon;
			if(id<=0)
			{
				Info.partyNpcIds[i] = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Info.partyNpcIds[i]);
			}
			else if(tableData.ContainsId(id))
			{
				int category = tableData.GetIntFromId(id, "category");
				if(GoeGenericFunction.Instance.CheckTransJobCategory(category))
				{
					if(GoeGenericFunction.Instance.CheckTransJobCategory(Info.partyNpcIds[i]))
					{
						continue;
					}
					Info.partyNpcIds[i] = Info.partyNpcIds[i] + 600;				
				}
				else
				{
					Info.partyNpcIds[i] = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Info.partyNpcIds[i]);				
				}
			}
		}
	}
	
	
	/// <summary>
	/// Applies the same base/+600 rule as CheckChangeTransJobCurrent to one deck's NpcIDs, changing
	/// the array in place.
	/// </summary>
	private void CheckChangeTransJob(GoeDeckInfo Info)
	{
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");		
		for(int i=0; i<Info.NpcIDs.Length; i++)
		{
			GoeNPCWeaponClass.NPCWeaponStr NpcWeaponData = GoeUserStatusManager.Instance.GetNPCWeaponInfo(Info.NpcIDs[i]); 

			if(NpcWeaponData==null)
			{
				continue;
			}
			int id = NpcWeaponData.Weapon;
			if(id<=0)
			{
				Info.NpcIDs[i] = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Info.NpcIDs[i]);
			}
			else if(tableData.ContainsId(id))
			{
				int category = tableData.GetIntFromId(id, "category");
				if(GoeGenericFunction.Instance.CheckTransJobCategory(category))
				{
					if(GoeGenericFunction.Instance.CheckTransJobCategory(Info.NpcIDs[i]))
					{
						continue;
					}
					Info.NpcIDs[i] = Info.NpcIDs[i] + 600;				
				}
				else
				{
					Info.NpcIDs[i] = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Info.NpcIDs[i]);				
				}
			}
		}
	}

	/// <summary>
	/// Closes whatever overlay is open, one per press, in this order: skill preview, status popup,
	/// max-level dialog, change popup. Only when none is open does it return to the list.
	/// </summary>
	public void TapLVUPBackButton()
	{
		if(UpgradeFrame.DrawSkillPreView==true)
		{
			UpgradeFrame.TapPreViewStopButton();
			return;
		}
		
		if(UpgradeFrame.DrawStatusPopUp==true)
		{
			UpgradeFrame.StatusPopupScr.TapOkButton();
			return;
		}
		if(UpgradeFrame.MaxLevelUpConfirmationDialog.isDrawMaxLevelUpConfirmationDialog)
		{
			UpgradeFrame.MaxLevelUpConfirmationDialog.TapCancelButton();
			return;
		}
		if(isChangeEffect==true)
		{
			TapChangeEffect();
			return;
		}
		
		if(SceneType!=SCENE_TYPE.LVUP)
		{
			return;
		}

		SceneType = SCENE_TYPE.LIST;
		StartCoroutine(ChangeListScene());
	}
	
	/// <summary>
	/// After the fade the list panel returns; it is rebuilt only if isWeaponChange says order or
	/// contents may have changed.
	/// </summary>
	private IEnumerator ChangeListScene()
	{
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		
		LVUPPanel.enabled = false;
		LVUPPanel.transform.localPosition = EraseOutPos;

		DragArea.enabled = true;
		NPCListPanel.transform.localPosition = Vector3.zero;
		NPCListPanel.enabled = true;
		
		BackButtonScr.SetTitleLabel(2009005);

		UpgradeFrame.ReleaseFrame();
		SetMemberUpGradeEventTicker();

		HelpButton.HelpID = 15;

		if(isWeaponChange==true)
		{
			isWeaponChange = false;
			WeaponChangeResetCreateNPCList();
		}
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}
	
	/// <summary>
	/// An open item confirmation dialog is cancelled first; otherwise the equip view returns to
	/// level-up.
	/// </summary>
	public void TapEquipBackButton()
	{
		if(NPCEquipChange.ItemConfirmationDialog.DrawItemConfirmationDialog==true)
		{
			NPCEquipChange.ItemConfirmationDialog.TapCancelButton();
			return;
		}
		
		if(SceneType!=SCENE_TYPE.EQUIP)
		{
			return;
		}
		
		SceneType = SCENE_TYPE.LVUP;
		StartCoroutine(ChangeLVUPScene_Equip());
	}
	
	/// <summary>
	/// The frame is reloaded on return so a changed weapon shows; when the transmigration effect is
	/// pending, StartDrawTransEffect does that reload under its mask.
	/// </summary>
	private IEnumerator ChangeLVUPScene_Equip()
	{
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		
		EquipPanel.enabled = false;
		EquipPanel.transform.localPosition = new Vector3(-5000.0f, 0.0f, 0.0f);
		LVUPPanel.transform.localPosition = Vector3.zero;
		LVUPPanel.enabled = true;
		
		BackButtonScr.SetTitleLabel(2011000);
		
		NPCEquipChange.ClearItemIcon();
		
		if(DrawTransEffect==true)
		{
			DrawTransEffect = false;
			StartCoroutine(StartDrawTransEffect());
		}
		else
		{
			UpgradeFrame.ReleaseFrame();
			UpgradeFrame.UpdateFrame(NowIndex, false, 1);
			UpgradeFrame.SetIndex(NowIndex, MaxIndex);
		}
		
		HelpButton.HelpID = 16;
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}
	
	/// <summary>
	/// Effect timeline: sounds at once, white mask opens after 1 s, then two sprites appear 1.8 s
	/// and 2.3 s later. The frame reloads 1.01 s after the mask opens, and the mask stays closed
	/// over the screen at least kakuseiSpriteWaitTime from the reload, so a 0.4 s load adds a 1.1 s
	/// wait.
	/// </summary>
	private IEnumerator StartDrawTransEffect()
	{
		nowDrawTransEffect = true;
		TransMaskCollider.enabled = true;
		TransMaskSprite.enabled = false;
		Transma.gameObject.SetActive(true);
		
		if(SkillManager!=null)
		{
			SkillManager.ExecParallelAssetSkill("P_GUI_Skill:First_Evolve_Ready_Skill");
		}

		if(SkillManager!=null)
		{
			SkillManager.ExecParallelAssetSkill("P_GUI_Skill:First_Evolve_SE");
		}
		
		yield return new WaitForSeconds(1.0f);
		
		TransMaskSprite.enabled = true;
		GoeMaskManager.Instance.OpenMask(Transma, 1.0f, 1.0f, Color.white);

		StartCoroutine(StartKakuseiSpriteEffect(1.8f, TransKakuseiSpriteA, TransKakuseiTweenA, TransKakuseiTweenA2));
		StartCoroutine(StartKakuseiSpriteEffect(2.3f, TransKakuseiSpriteB, TransKakuseiTweenB, TransKakuseiTweenB2));

		yield return new WaitForSeconds(1.01f);
		
		float stime = Time.time;

		UpgradeFrame.ReleaseFrame();
		UpgradeFrame.UpdateFrame(NowIndex, false, 1);
		UpgradeFrame.SetIndex(NowIndex, MaxIndex);

		// Waits each frame until the avatar reports loading finished; GetAva is assumed non-null
		// after UpdateFrame.
		while(true)
		{
			if(UpgradeFrame.GetAva().CheckLoading()==true)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		float ntime = Time.time;
		float loadTime = ntime - stime;
		
		if(loadTime<kakuseiSpriteWaitTime)
		{
			yield return new WaitForSeconds(kakuseiSpriteWaitTime-loadTime);
		}
		
		GoeMaskManager.Instance.CloseMask(Transma, 1.0f, Color.white);

		StartCoroutine(EndKakuseiSpriteEffect(0.3f, TransKakuseiSpriteA, TransKakuseiTweenA, TransKakuseiTweenA2));
		StartCoroutine(EndKakuseiSpriteEffect(0.3f, TransKakuseiSpriteB, TransKakuseiTweenB, TransKakuseiTweenB2));
		
		yield return new WaitForSeconds(0.7f);
		if(SkillManager!=null)
		{
			SkillManager.ExecParallelAssetSkill("P_GUI_Skill:First_Evolve_Skill");
		}

		UpgradeFrame.GetAva().GetBattleController().GoEventSkill(1, false);	

		// The collider blocks taps for the whole effect and is released only here, together with
		// nowDrawTransEffect.
		TransMaskCollider.enabled = false;
		TransMaskSprite.enabled = false;
		nowDrawTransEffect = false;
	}
	
	/// <summary>
	/// Shows a sprite at unit scale after the delay, plays its first tween and sound, then starts
	/// the second tween 0.2 s later.
	/// </summary>
	private IEnumerator StartKakuseiSpriteEffect(float delay, UISprite sprite, UITweener tween, UITweener tween2)
	{
		if(delay>0.01f)
		{
			yield return new WaitForSeconds(delay);
		}
		
		Transform trans = sprite.transform;
		trans.localScale = Vector3.one;
		sprite.enabled = true;

		tween.enabled = true;
		tween.Play(true);
		
		if (string.IsNullOrEmpty(kakuseiSpriteSound) == false)
		{
			GoeSoundManager2.Instance.PlayPresetSe(kakuseiSpriteSound, 1.0f, 1.0f);
		}

		yield return new WaitForSeconds(0.2f);

		tween2.enabled = true;
		tween2.Play(true);
	}

	/// <summary>
	/// Reverses the tweens in the opposite order, second then first, and hides the sprite once they
	/// have run.
	/// </summary>
	private IEnumerator EndKakuseiSpriteEffect(float delay, UISprite sprite, UITweener tween, UITweener tween2)
	{
		if(delay>0.01f)
		{
			yield return new WaitForSeconds(delay);
		}

		tween2.Play(false);
		
		yield return new WaitForSeconds(0.1f);
		
		tween.Play(false);

		yield return new WaitForSeconds(0.3f);
		sprite.enabled = false;
	}

	/// <summary>
	/// Returns every built icon to the pool and empties all three tracking collections so indices
	/// can be rebuilt from scratch.
	/// </summary>
	private void RecycleMenu()
	{
		for(int i=0; i<NPCMenuObjectList.Count; i++)
		{
			GoeCharaIconPoolManager.Instance.RecycleCharaIcon(NPCMenuObjectList[i]);
		}
		NPCMenuObjectList.Clear();
		NPCMenuScriptList.Clear();
		dicNPCMenu.Clear();
	}
			
	/// <summary>
	/// Fades to black, stops every named coroutine, returns pooled icons and removes the scene.
	/// These four coroutines are started by name, which is what lets StopCoroutine with a string
	/// stop them.
	/// </summary>
	private IEnumerator ChangeScene()
	{
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

		StopCoroutine("WaitBackEffectFunction");
		StopCoroutine("WaitMaskTapFunction");
		StopCoroutine("WaitLoadModel");
		StopCoroutine("CreateNPCList");
		RecycleMenu();
		NPCEquipChange.RecyclingIcon();
		
		// Leaving a member upgrade opened as an added scene hands over to member change next.
		if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.MEMBER_UPGRADE)
		{
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.MEMBER_CHANGE;
		}
		
		GoeSceneManager.Instance.RemoveScene();
	}
	#endregion

	/// <summary>
	/// Closes the change popup once it has fully opened; otherwise it forwards to TapTopBackButton,
	/// which the WaitMaskTap lock just taken makes return at once. The lock is released 0.31 s
	/// later.
	/// </summary>
	private void TapChangeEffect()
	{
		if(WaitMaskTap==true)
		{
			return;
		}
		
		WaitMaskTap = true;
		if(isChangeEffect==true && WaitChangeEffect == true)
		{
			LVUPTween.Play(false);
			UpdateMask(false);
			isChangeEffect=false;
			WaitChangeEffect = false;
		}
		else
		{
			TapTopBackButton();
		}
		
		StartCoroutine("WaitMaskTapFunction", 0.31f);
	}
	
	private IEnumerator WaitMaskTapFunction(float _time)
	{
		yield return new WaitForSeconds(_time);
		WaitMaskTap = false;
	}
	
	/// <summary>
	/// Restarts the input lock so the newest delay wins; calling it again while locked extends the
	/// lock rather than stacking timers.
	/// </summary>
	public void WaitBackEffectFunctionFromOther(float _time)
	{
		StopCoroutine("WaitBackEffectFunction");
		WaitBackEffect = true;
		StartCoroutine("WaitBackEffectFunction", _time);
	}
	
	/// <summary>
	/// Eases the list toward the flick target with a 0.1 s SmoothDamp and stops within 0.001 units,
	/// or at once if Range has taken over with reMove.
	/// </summary>
	void Update()
	{
		if(vMove==true)
		{
			if(NPCMenuList!=null && Range.reMove==false)
			{
				NPCMenuList.transform.localPosition = Vector3.SmoothDamp(NPCMenuList.transform.localPosition, MovePos, ref velocity, 0.1f);
				if(Vector3.Distance(NPCMenuList.transform.localPosition, MovePos)<=0.001f)
				{
					vMove = false;
				}
			}
			else
			{
				vMove = false;
			}
		}
	}
	
	/// <summary>
	/// Moves the list by the vertical drag delta, only after a press on an icon and while no popup
	/// or back lock is active.
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if(WaitBackEffect==true)
		{
			return;
		}
		
		if(GoePopUpManager.Instance.CheckDrawPopUp()==true)
		{
			return;
		}
		
		if(DownInput==false)
		{
			return;
		}
		

		Vector3 position = NPCMenuList.transform.localPosition;
		position.y += pos.y;
		NPCMenuList.transform.localPosition = position;
	}
	
	/// <summary>
	/// The touch-up and cancel handlers end a drag by clearing DownInput; they do nothing under the
	/// same lock and popup conditions as dragging.
	/// </summary>
	private void inputTouchUpEvent(Vector2 pos)
	{
		if(WaitBackEffect==true)
		{
			return;
		}
		
		if(GoePopUpManager.Instance.CheckDrawPopUp()==true)
		{
			return;
		}
		
		if(DownInput==false)
		{
			return;
		}
		
		DownInput = false;
	}
	
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if(WaitBackEffect==true)
		{
			return;
		}
		
		if(GoePopUpManager.Instance.CheckDrawPopUp()==true)
		{
			return;
		}
		
		if(DownInput==false)
		{
			return;
		}
		
		DownInput = false;
	}
	
	/// <summary>
	/// A flick ends the drag and sets a target offset by the flick's y times EquipListFlickRatioY,
	/// which Update then eases toward.
	/// </summary>
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if(WaitBackEffect==true)
		{
			return;
		}
		
		if(GoePopUpManager.Instance.CheckDrawPopUp()==true)
		{
			return;
		}
		
		if(DownInput==false)
		{
			return;
		}
		DownInput = false;
		if(NPCMenuList==null)
		{
			return;
		}
		
		vMove = true;
		MovePos = NPCMenuList.transform.localPosition;
		MovePos.y += pos.y*GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
	}
	
	/// <summary>
	/// The device back key plays the button sound unless the screen is already leaving or the
	/// transmigration effect is running, and then follows the same path as the on-screen back
	/// button.
	/// </summary>
	private void inputBackButtonEvent()
	{
		if(CheckModelLoading()==false)
		{
			return;
		}

		if(WaitBackEffect==true)
		{
			return;
		}
		
		if(GoePopUpManager.Instance.CheckDrawPopUp()==true)
		{
			return;
		}
		
		if(SceneType!=SCENE_TYPE.BACK)
		{
			if(nowDrawTransEffect==false)
			{
				GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
			}
		}
		
		TapTopBackButton();
		
		WaitBackEffectFunctionFromOther(0.31f);
	}
	
	/// <summary>
	/// Clears the input lock after the given delay; WaitBackEffectFunctionFromOther stops any
	/// earlier timer before starting this one.
	/// </summary>
	private IEnumerator WaitBackEffectFunction(float _time)
	{
		yield return new WaitForSeconds(_time);
		WaitBackEffect = false;		
	}

	#region get/set 
	public bool GetWaitBackEffect()
	{
		return WaitBackEffect;
	}
	
	public int GetMaxIndex()
	{
		return MaxIndex;
	}

	public int GetNowIndex()
	{
		return NowIndex;
	}
	
	public void SetNowIndex(int index)
	{
		NowIndex = index;
	}
	
	/// <summary>
	/// Returns the live list, so changes made by callers show up in this scene's indices.
	/// </summary>
	public List<GoeNPCSortClass> GetSortNPCList()
	{
		return SortNPCList;
	}
	
	public long GetNowGold()
	{
		return NowGold;
	}

	public void SetNowGold(long val)
	{
		NowGold = val;
	}

	/// <summary>
	/// Lets other components add to the gold total sent when the screen is left.
	/// </summary>
	public void PlusTotalNeedGold(long val)
	{
		TotalNeedGold += val;
	}
	
	public SCENE_TYPE GetSceneType()
	{
		return SceneType;
	}

	#endregion
	
	#region 比較用関数
	/// <summary>
	/// Orders by the table sort value, lowest first; nulls go before all entries.
	/// </summary>
	private static int CompareByNPCSortID(GoeNPCSortClass x, GoeNPCSortClass y)
	{
		if (x == null && y == null)
		{
			return 0;
		}
		if (x == null)
		{
			return -1;
		}
		if (y == null)
		{
			return 1;
		}

		if (x.Sort < y.Sort)
		{
			return -1;
		}

		if(x.Sort > y.Sort)
		{
			return 1;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Orders by effective level, highest first, using tLV for IDs of 600 or more and LV otherwise,
	/// with ties broken by sort value. An entry at LV 30 goes before ID 612 at tLV 5 even if that
	/// one's LV is 80.
	/// </summary>
	private static int CompareByNPCLV(GoeNPCSortClass x, GoeNPCSortClass y)
	{
		if (x == null && y == null)
		{
			return 0;
		}
		if (x == null)
		{
			return -1;
		}
		if (y == null)
		{
			return 1;
		}
		
		int lv1 = x.LV;
		int lv2 = y.LV;
		
		if(x.JobID>=600)
		{
			lv1 = x.tLV;
		}
		
		if(y.JobID>=600)
		{
			lv2 = y.tLV;
		}

		if (lv1 > lv2)
		{
			return -1;
		}
		
		if(lv1 < lv2)
		{
			return 1;
		}

		if (x.Sort < y.Sort)
		{
			return -1;
		}
		
		if(x.Sort > y.Sort)
		{
			return 1;
		}
		
		return 0;
	}
	#endregion

    /// <summary>
    /// Points every UIAnchor under this object, inactive ones excluded, at UICamera.
    /// </summary>
    public void SetAnchor()
    {
        UIAnchor[] uiAnchors = gameObject.GetComponentsInChildren<UIAnchor>();
        if (uiAnchors != null)
        {
            for (int i = 0; i < uiAnchors.Length; i++)
            {
                uiAnchors[i].uiCamera = this.UICamera;
            }
        }
    }
}
