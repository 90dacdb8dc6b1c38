/*
 * Shows up to two item icons on a stage's sign, read from the kanban item columns of stagedatas.
 * GetExItemId reads the ids, SetItemIcon positions and enables the sprites, and SetItemInfo
 * applies each icon through the icon manager.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GoeEventItemInfo : MonoBehaviour {
	public UISprite		GetIcon;
	public UISprite    	Item1;
	public UISprite		Item2;
	public UISprite     Kanban;
	public UISprite		TreIcon;
	public Transform[]	ObjectList;
	
	public void  SetItemIcon(int stageId)
	{
		int itemId_1 = 0;
		int itemId_2 = 0;
		GetExItemId(stageId,out itemId_1, out itemId_2);
		
		Item1.transform.localPosition = Vector3.zero;
		Item2.transform.localPosition = Vector3.zero;
		
		// When only one id is present, its icon is moved 53 units to one side. When neither is
		// present, the sign sprites are hidden as well.
		if(itemId_1 > 0)
			SetItemInfo(itemId_1, ref Item1);
		else
		{
			if(itemId_2 > 0)
				Item2.transform.localPosition = new Vector3(-53, 0, 0);
			Item1.enabled 				  = false;
		}
		
		if(itemId_2 > 0)
			SetItemInfo(itemId_2, ref Item2);
		else
		{
			if(itemId_1 > 0)
				Item1.transform.localPosition = new Vector3(53, 0, 0);
			Item2.enabled 				  = false;
		}
		
		if(itemId_1 <= 0 && itemId_2 <= 0)
		{
			GetIcon.enabled = false;
			Kanban.enabled = false;
			TreIcon.enabled = false;
		}
		else
		{
			GetIcon.enabled = true;
			Kanban.enabled = true;
			TreIcon.enabled = true;
		}
	}
	
	private void GetExItemId(int stageid, out int itemId1, out int itemId2)
	{
		GoeTableData tableData 	= GoeDataTableManager.Instance.GetTableData("stagedatas");
		
		itemId1 = 0;
		itemId2 = 0;
		
		// A stage id that isn't in the table leaves both results at 0, which hides everything.
		if (!tableData.ContainsId(stageid))
		{
			return;
		}
		int[] data = new int[2];
		
		if(tableData.ContainsKey("kanban_item_id1"))
			data[0] = tableData.GetIntFromId(stageid, "kanban_item_id1");
		if(tableData.ContainsKey("kanban_item_id2"))
			data[1] = tableData.GetIntFromId(stageid, "kanban_item_id2");
		
		int count = 0;
		// Positive values are packed in column order. A stage with only kanban_item_id2 set
		// therefore returns that value as itemId1.
		foreach (int item in data)
		{
			if (item > 0)
			{
				if(count == 0)
					itemId1 = item;
				else
					itemId2 = item;
				count++;
			}
			
			if(count > 1)
				break;
		}
	}

	private void SetItemInfo(int itemId, ref UISprite itemIcon)
	{
		if (itemId <= 0 || itemIcon == null)
		{
			return;
		}
		
		// An id missing from itemdatas hides that icon.
		if (!GoeDataTableManager.Instance.ContainsId("itemdatas", itemId))
		{
			itemIcon.enabled = false;
			return;
		}

		GoeIconManager2.Instance.ApplyIcon(itemIcon, itemId);
	}
}
