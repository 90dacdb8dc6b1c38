using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Item sell screen (SCENE.ITEMSELL). The player picks owned items of a category on the list
/// (BriterenSellFrame); each pick takes every copy that may be sold. The sell button asks, then sends
/// SellItem with the gold the picks bring, and the list is built again from the inventory.
/// </summary>
public class GoeShopSell : BriterenSceneBase
{
	public BriterenSellFrame SellFrame;
	public UILabel SellGoldLabel;
	public UILabel HaveGoldLabel;

	/// <summary>
	/// Category shown on the list.
	/// </summary>
	public int Category = 1;

	/// <summary>
	/// Texts of the sell check dialog and of a failed sale.
	/// </summary>
	public int SellCheckTextID;
	public int SellErrorTextID;

	/// <summary>
	/// Ids of the items picked, in pick order; GetSellList holds the count and gold of each.
	/// </summary>
	[HideInInspector]
	public List<int> IndexList = new List<int>();

	private Hashtable SellList = new Hashtable();
	private bool Posting = false;
	private bool PostSuccess = false;

	public override void SceneInit()
	{
		SceneMove = false;
		CreateList();
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}

	public override void SceneRelease()
	{
		EraseScene();
		GoeSceneManager.Instance.FinSceneRelease();
	}

	/// <summary>
	/// The category's owned items on the list, nothing picked.
	/// </summary>
	public void CreateList()
	{
		IndexList.Clear();
		SellList.Clear();

		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		List<GoeItemClass> list = new List<GoeItemClass>();
		foreach (GoeInventoryInfo info in GoeUserStatusManager.Instance.InventoryInfoDict.Values)
		{
			if (!table.ContainsId(info.itemId)) continue;
			if (table.GetIntFromId(info.itemId, "category") != Category) continue;
			if (GetSellableNum(info.itemId) <= 0) continue;

			GoeItemClass item = new GoeItemClass();
			item.itemId = info.itemId;
			item.itemLevel = info.itemLevel;
			item.itemNum = info.itemNum;
			item.itemExp = info.itemExp;
			item.itemMaster = info.itemMaster;
			item.SortID = table.GetIntFromId(info.itemId, "sort");
			item.Category = Category;
			item.Rank = table.GetIntFromId(info.itemId, "rank");
			list.Add(item);
		}

		if (SellFrame != null)
		{
			SellFrame.ReleaseFrame();
			SellFrame.UpdateFrame(list, Category);
			SellFrame.StartCreateItemIcon();
		}
		UpdateGoldLabel();
	}

	/// <summary>
	/// Sorted and filtered by the player's sell sort settings.
	/// </summary>
	public List<GoeItemClass> SortItemList(List<GoeItemClass> _list)
	{
		BriterenSortMain.SetSortSettings((BriterenSortMain.ITEM_SORT_TYPE)GoeUserStatusManager.Instance.GetItemSellSortType(), GoeUserStatusManager.Instance.GetItemSellFilterSettings());
		BriterenSortMain.SetSortFunction(GoeSortController.SCENE_TYPE.ITEM_SELL, false);
		for (int i = 0; i < _list.Count; i++)
		{
			BriterenSortMain.SetFilterState(_list[i]);
		}
		_list.Sort(new Comparison<GoeItemClass>(GoeItemClass.Compare));
		return _list;
	}

	/// <summary>
	/// Strengthening balls and later categories may all be sold; of other items one is kept.
	/// </summary>
	public bool CheckAllSellItem(int category)
	{
		return category >= GoeDynamicStatusManager.Instance.StrengtheningBallStartID;
	}

	private int GetSellableNum(int itemId)
	{
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(itemId);
		if (info == null) return 0;

		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "category");
		return CheckAllSellItem(category) ? info.itemNum : info.itemNum - 1;
	}

	public Hashtable GetSellList()
	{
		return SellList;
	}

	/// <summary>
	/// A tap on an item picks it (every copy that may be sold) or puts it back.
	/// </summary>
	public void SetSellItemInfo(int itemId, GoeItemIcon icon)
	{
		if (IndexList.IndexOf(itemId) != -1)
		{
			IndexList.Remove(itemId);
			SellList.Remove(itemId);
			if (icon != null)
			{
				icon.CheckIconSet(false);
				icon.SetUseNum(0);
			}
		}
		else
		{
			int num = GetSellableNum(itemId);
			if (num <= 0) return;

			GoeSellItem item = new GoeSellItem();
			item.ID = itemId;
			item.Num = num;
			item.Rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "rank");
			item.Clearance = (long)GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "clearance") * num;
			IndexList.Add(itemId);
			SellList[itemId] = item;
			if (icon != null)
			{
				icon.CheckIconSet(true);
				icon.SetUseNum(num);
			}
		}
		UpdateGoldLabel();
	}

	/// <summary>
	/// Gold the picks bring.
	/// </summary>
	public long GetSellGold()
	{
		long gold = 0;
		foreach (GoeSellItem item in SellList.Values)
		{
			gold += item.Clearance;
		}
		return gold;
	}

	private void UpdateGoldLabel()
	{
		if (SellGoldLabel != null) SellGoldLabel.text = GetSellGold().ToString();
		if (HaveGoldLabel != null) HaveGoldLabel.text = GoeUserStatusManager.Instance.GetGold().ToString();
	}

	/// <summary>
	/// Taps count only while nothing else runs.
	/// </summary>
	public bool TapCheck()
	{
		if (SceneMove || Posting) return false;
		if (GoePopUpManager.Instance.CheckDrawPopUp()) return false;
		return true;
	}

	/// <summary>
	/// A press on an item: the list stops following the finger's flick.
	/// </summary>
	public void SceneTap()
	{
		if (SellFrame != null) SellFrame.UpdateCheckRange(false);
	}

	/// <summary>
	/// The list reached its end.
	/// </summary>
	public void RangeCallBack()
	{
		if (SellFrame != null) SellFrame.UpdateCheckRange(false);
	}

	/// <summary>
	/// 売却ボタン
	/// </summary>
	public void TapSellButton()
	{
		if (!TapCheck() || IndexList.Count == 0) return;

		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, new CallBack.CallBack(SellCheckCallBack), SellCheckTextID, null);
	}

	private void SellCheckCallBack(NorvaLix.CallBackType type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		if (type == NorvaLix.CallBackType.YES)
		{
			StartCoroutine(PostSellItem());
		}
	}

	private IEnumerator PostSellItem()
	{
		Posting = true;
		PostSuccess = false;
		GoePopUpManager.Instance.DrawWaitCircle(true);

		Hashtable items = new Hashtable();
		foreach (GoeSellItem item in SellList.Values)
		{
			items[item.ID] = item.Num;
		}
		long gold = GetSellGold();
		bool waiting = true;
		GalreBexVariable.Instance.SellItem(gold, GoeUserStatusManager.Instance.GetGold() + gold, items, delegate(GalreBex.ErrorCode eCode)
		{
			PostSuccess = (eCode == GalreBex.ErrorCode.s_OK);
			waiting = false;
		});
		while (waiting) yield return null;

		GoePopUpManager.Instance.DrawWaitCircle(false);
		Posting = false;

		if (!PostSuccess)
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, new CallBack.CallBack(ErrorCallBack), SellErrorTextID, null);
			yield break;
		}
		CreateList();
	}

	private void ErrorCallBack(NorvaLix.CallBackType type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	/// <summary>
	/// Drops the list and the picks.
	/// </summary>
	public void EraseScene()
	{
		if (SellFrame != null) SellFrame.ReleaseFrame();
		IndexList.Clear();
		SellList.Clear();
	}

	public void TapBackButton()
	{
		if (!TapCheck()) return;

		SceneMove = true;
		StartCoroutine(ChangeScene());
	}

	private IEnumerator ChangeScene()
	{
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		GoeSceneManager.Instance.RemoveScene();
	}
}
