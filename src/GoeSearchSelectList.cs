using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The choice list of the supporter search: owned supporters (SUPPORTER), the supporters to look
/// for (DESTINATION) or owned search items (AUXILIARY_ITEM, the items of "mst_search_items"). A tap
/// on an icon chooses it for the search; back returns to the search's main view.
/// </summary>
public class GoeSearchSelectList : MonoBehaviour
{
	public enum LIST_TYPE
	{
		SUPPORTER,
		DESTINATION,
		AUXILIARY_ITEM,
	}

	public GoeEmployeeSearch EmployeeSearch;
	public GameObject ListRoot;
	public UILabel TitleLabel;
	public Vector3 IconStartPos = new Vector3(-180f, 120f, 0f);
	public float IconXOffset = 120f;
	public float IconYOffset = -120f;
	public int ListXNum = 4;

	/// <summary>
	/// Title text ids, by LIST_TYPE.
	/// </summary>
	public int[] TitleTextID = new int[3];

	private LIST_TYPE ListType = LIST_TYPE.SUPPORTER;
	private List<GameObject> IconList = new List<GameObject>();

	public void UpdateSelectList(LIST_TYPE type)
	{
		ListType = type;
		if (TitleLabel != null) TitleLabel.text = GoeDataTableManager.Instance.GetText(TitleTextID[(int)type]);
		if (EmployeeSearch.ListInfo != null) EmployeeSearch.ListInfo.SetInfoType(type);
		CreateItemList();
	}

	/// <summary>
	/// The ids to choose from.
	/// </summary>
	private List<int> GetItemIDList()
	{
		List<int> list = new List<int>();
		GoeTableData items = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if (ListType == LIST_TYPE.DESTINATION)
		{
			for (int i = 0; i < items.GetDataCount(); i++)
			{
				int id = items.GetIntFromIndex(i, "item_id");
				if (GoeGenericFunction.Instance.SupporterCategoryCheck(items.GetIntFromIndex(i, "category"))) list.Add(id);
			}
			return list;
		}

		GoeTableData searchItems = GoeDataTableManager.Instance.GetTableData("mst_search_items");
		foreach (GoeInventoryInfo info in GoeUserStatusManager.Instance.InventoryInfoDict.Values)
		{
			if (info.itemNum <= 0 || !items.ContainsId(info.itemId)) continue;

			bool add = (ListType == LIST_TYPE.SUPPORTER)
				? GoeGenericFunction.Instance.SupporterCategoryCheck(items.GetIntFromId(info.itemId, "category"))
				: searchItems.ContainsId(info.itemId);
			if (add) list.Add(info.itemId);
		}
		list.Sort();
		return list;
	}

	public void CreateItemList()
	{
		RecycleItemIcon();

		List<int> ids = GetItemIDList();
		Transform root = (ListRoot != null) ? ListRoot.transform : transform;
		for (int i = 0; i < ids.Count; i++)
		{
			GameObject icon = GoeIconPoolManager.Instance.CreateItemIcon(ids[i], false, false, 0, -1, -1, false, root);
			if (icon == null) continue;

			icon.transform.localScale = Vector3.one;
			icon.transform.localPosition = IconStartPos + new Vector3(IconXOffset * (i % ListXNum), IconYOffset * (i / ListXNum), 0f);
			icon.GetComponent<GoeItemIcon>().SetIconClick(gameObject, "IconClick");
			IconList.Add(icon);
		}
	}

	/// <summary>
	/// A tap on an icon chooses it.
	/// </summary>
	private void IconClick(GameObject gameobj)
	{
		int id = gameobj.GetComponent<GoeItemIcon>().iconId;
		switch (ListType)
		{
		case LIST_TYPE.SUPPORTER:		EmployeeSearch.SetSelectSupporter(id);		break;
		case LIST_TYPE.DESTINATION:		EmployeeSearch.SetSelectMap(id);			break;
		case LIST_TYPE.AUXILIARY_ITEM:	EmployeeSearch.SetSelectAuxiliaryItem(id);	break;
		}
		if (EmployeeSearch.ListInfo != null) EmployeeSearch.ListInfo.SetInfoType(ListType);
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f);
	}

	/// <summary>
	/// Closes the list; the main view shows the choices.
	/// </summary>
	public void TapBackButton()
	{
		RecycleItemIcon();
		if (EmployeeSearch.ListInfo != null) EmployeeSearch.ListInfo.RecycleItemIcon();
		EmployeeSearch.ListRoot.SetActive(false);

		EmployeeSearch.SupporterInfo.SetSupporterInfo();
		EmployeeSearch.Destination.SetSearchDestination();
		EmployeeSearch.AuxiliaryItems.SetAuxiliaryItems();
		EmployeeSearch.SearchScale.SetSearchScale();
	}

	private void RecycleItemIcon()
	{
		for (int i = 0; i < IconList.Count; i++)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(IconList[i]);
		}
		IconList.Clear();
	}

	public void ChangeScreenRotation()
	{
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
	}
}
