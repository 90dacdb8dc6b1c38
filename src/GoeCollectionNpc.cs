/*
 * Builds the NPC collection data and relays screen lifecycle calls to the horizontal and vertical
 * layout objects. CreateNpcListData runs from Init before base.Init. It reads the itemdatas table
 * and keeps category 0 rows whose item is open by calendar. Each row is paired with the player's
 * inventory entry when one exists, and the rows are sorted by the sort column under key 0. The
 * lifecycle and back handlers send messages only to whichever of otherObjectH and otherObjectV is
 * active.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeCollectionNpc : GoeOtherBase
{
	public enum COLLECTION_NPC_PROGRESS
	{
		CNP_LIST,
		CNP_NPC_PREVIEW,
		CNP_SKILL_PREVIEW
	}
	
	private readonly int defaultCategory = 0;
	
	/// <summary>
	/// Owned entries; maxNpcCount counts every entry kept in the list.
	/// </summary>
	private int npcCount;
	private int maxNpcCount;
	
	public bool UseDebugNpcFlag = false;

	public bool InitMove { get; set; }
	

	public GoeInventoryInfo NowItemInventoryInfo { get; set; }

	public COLLECTION_NPC_PROGRESS NowProgress { get; set;}

	private Dictionary<int, List<GoeCollectionObjectInfo>> npcList = new Dictionary<int, List<GoeCollectionObjectInfo>>();
	
	/// <summary>
	/// The back button is heard only while this object is enabled.
	/// </summary>
	private void OnEnable()
	{
		BriterenInputManager.inputBackButtonEvent += TapBackButton;
	}
	
	private void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= TapBackButton;
	}
	
	public override void Init(BriterenOtherMainScene mainScene)
	{
		InitMove = false;
		NowProgress = COLLECTION_NPC_PROGRESS.CNP_LIST;
		NowItemInventoryInfo = null;
		
		CreateNpcListData();
		
		base.Init(mainScene);
	}
	
	
	public override void ProcessInit()
	{
		if (otherObjectH.active)
			otherObjectH.SendMessage("Init");
		if (otherObjectV.active)
			otherObjectV.SendMessage("Init");
	}
	
	public override void ProcessStart()
	{
		InitMove = false;
		
		if (otherObjectH.active)
			otherObjectH.SendMessage("ProcessStart");
		if (otherObjectV.active)
			otherObjectV.SendMessage("ProcessStart");
	}
	
	public override void LayoutParameterReset()
	{
		if (otherObjectH.active)
			otherObjectH.SendMessage("ProcessStart");
		if (otherObjectV.active)
			otherObjectV.SendMessage("ProcessStart");
	}
	
	/// <summary>
	/// Back is ignored while a popup is shown, outside the list step, or while IsPlayPerform is
	/// true. Otherwise the base handling runs, the active layouts end and hide their other frames,
	/// the state resets to the list, and Reverse is called.
	/// </summary>
	public override void TapBackButton()
	{
		if(GoePopUpManager.Instance.CheckDrawPopUp())
			return;
		
		if (NowProgress != COLLECTION_NPC_PROGRESS.CNP_LIST)
			return;

		if (IsPlayPerform())
			return;
		
		base.TapBackButton();
		
		if (otherObjectH.active)
		{
			otherObjectH.SendMessage("ProcessEnd");
			otherObjectH.SendMessage("FadePerformDisable");
		}
		if (otherObjectV.active)
		{
			otherObjectV.SendMessage("ProcessEnd");
			otherObjectV.SendMessage("FadePerformDisable");
		}
		
		InitMove = false;
		NowProgress = COLLECTION_NPC_PROGRESS.CNP_LIST;
		NowItemInventoryInfo = null;
		
		Reverse();
	}
	
	public Dictionary<int, List<GoeCollectionObjectInfo>> GetNpcList()
	{
		return npcList;
	}

	public int GetNpcCount()
	{
		return npcCount;
	}

	public int GetMaxNpcCount()
	{
		return maxNpcCount;
	}
	
	private void CreateNpcListData()
	{
		// The list and both counts are rebuilt from scratch each time this runs.
		npcList[defaultCategory] = new List<GoeCollectionObjectInfo>();
		npcCount = 0;
		maxNpcCount = 0;
		
		GoeTableData objectItemArray = GoeDataTableManager.Instance.GetTableData("itemdatas");
		
		// When the table is missing, the error is logged and the list stays empty with both counts
		// at zero.
		if (objectItemArray == null)
		{
			GoeLogManager.Instance.LogError("ItemDataError");
			return;
		}
		
		for (int cnt = 0; cnt < objectItemArray.GetDataCount(); cnt++)
		{
			int category = objectItemArray.GetIntFromIndex(cnt, "category");

			if (category != 0)
				continue;

			int itemId = objectItemArray.GetIntFromIndex(cnt, "item_id");
			bool isOpen = GoeGenericFunction.Instance.getCalendarCollectOpenItem(itemId);
			if(!isOpen)
				continue;

			int itemSort = objectItemArray.GetIntFromIndex(cnt, "sort");
			
			GoeCollectionObjectInfo gcoi = new GoeCollectionObjectInfo();
			
			// Owned entries carry their inventory info for the icon; unowned ones keep only the id
			// and sort key.
			if (GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey(itemId))
			{
				gcoi.dataObject = GoeUserStatusManager.Instance.InventoryInfoDict[itemId];
				gcoi.possessionFlag = true;
				
				npcCount ++;
			}
			else
			{
				gcoi.possessionFlag = false;

			}
			
			gcoi.dataId = itemId;
			gcoi.sortId = itemSort;
			
			npcList[defaultCategory].Add(gcoi);

			maxNpcCount ++;
		}
		
		// Sorts ascending by sortId, so sort 3 comes before sort 10.
		npcList[defaultCategory].Sort( ( gcoi1, gcoi2) =>
		                              {
			return gcoi1.sortId - gcoi2.sortId;
		});
	}
	
	/// <summary>
	/// Registers five fixed inventory entries with the user status manager, each under its own
	/// itemId.
	/// </summary>
	private void DebugNpcAdd()
	{
		GoeInventoryInfo testobj = new GoeInventoryInfo(1, 2, 3, 23, 0, 1);
		GoeUserStatusManager.Instance.SetItemInfo(testobj.itemId, testobj);
		testobj = new GoeInventoryInfo(2, 1, 2, 3, 1, 0);
		GoeUserStatusManager.Instance.SetItemInfo(testobj.itemId, testobj);
		testobj = new GoeInventoryInfo(3, 3, 4, 12, 0, 3);
		GoeUserStatusManager.Instance.SetItemInfo(testobj.itemId, testobj);
		testobj = new GoeInventoryInfo(4, 4, 5, 3, 1, 2);
		GoeUserStatusManager.Instance.SetItemInfo(testobj.itemId, testobj);
		testobj = new GoeInventoryInfo(5, 1, 3, 3, 0, 1);
		GoeUserStatusManager.Instance.SetItemInfo(testobj.itemId, testobj);
	}
}
