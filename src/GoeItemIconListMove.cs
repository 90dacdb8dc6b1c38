/*
 * Builds and scrolls a three-column grid of owned item icons for the member-plus-one screen,
 * keeping only icons whose rows are near the visible area and returning the rest to the shared
 * icon pool. CreatePlusItemIcon fetches the item list from MemberPlusOne and starts a coroutine
 * that sets scroll limits and the scroll bar, then polls the list root's y position each frame and
 * creates or recycles icons as the visible index range changes. Touch callbacks drag the root or
 * set a flick target that Update eases toward, and a tap with little movement selects an item and
 * opens the member list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GoeItemIconListMove : MonoBehaviour 
{

	public GoeMemberPlusOneScene MemberPlusOne;
	
	/// <summary>
	/// Live icon objects in creation order, kept so RecycleItemIcon can return every one of them to
	/// the pool at once.
	/// </summary>
	List<GameObject> ItemIconList = new List<GameObject>();
	/// <summary>
	/// Maps list index to live icon; the create and delete helpers use it to tell which indices are
	/// already on screen.
	/// </summary>
	Dictionary<int, GoeItemIcon> dicItemIcon = new Dictionary<int, GoeItemIcon>();
	/// <summary>
	/// Maps item ID to live icon so selection marks can be found by ID; an item whose row is off
	/// screen has no entry.
	/// </summary>
	Dictionary<int, GoeItemIcon > ItemIconScript = new Dictionary<int, GoeItemIcon >();
	List<GoeMemberPlusItemInfoClass> DataList = new List<GoeMemberPlusItemInfoClass>();
	
	/// <summary>
	/// Position the scroll range is reset to each time the grid is rebuilt.
	/// </summary>
	Vector3 ListInitPos = new Vector3(-255.0f ,-121.0f, -50f);
		
	
	/// <summary>
	/// Grid origin and cell step: index 4 is row 1, column 1, so it sits at (-125 + 115, 95 - 110,
	/// 0) = (-10, -15, 0).
	/// </summary>
	Vector3 IconStartPos = new Vector3(-125.0f, 95.0f ,0);
	float IconXOffset = 115.0f;
	float IconYOffset = -110.0f;



	Vector3 MovePos;
	Vector3 velocity;
	
	/// <summary>
	/// Root position saved at touch down; IconClick compares against it to tell a tap from a
	/// scroll.
	/// </summary>
	Vector3 TapListPos;
	
 	/// <summary>
 	/// True while Update eases the root toward MovePos after a flick.
 	/// </summary>
 	bool vMove;
 	
	int ListXnum = 3;
 	int ListYnum = 3;
 	
 	/// <summary>
 	/// Item ID of the selected icon, compared with each item's ID when icons are created or
 	/// clicked; starts at -1.
 	/// </summary>
 	int SelectItemIconID = -1;
 	
	GoeCalcIconRowArea  goeCalcIconRowArea = new GoeCalcIconRowArea();
	int ListMoveStartCount = 7; //リストの移動を開始するアイテムの数
	
 	public UIScrollBar SCrollBar;
 	public GameObject MemberListButton;
	public GameObject MemberListButtonLabel;
	/// <summary>
	/// Set only by IconSceneTap, so drag and flick input counts only when the touch began on an
	/// icon.
	/// </summary>
	bool DownInput;
	
	/// <summary>
	/// Handlers are added while enabled and removed in OnDisable, so a disabled list ignores
	/// touches.
	/// </summary>
	void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
        BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
    }
    void OnDisable()
    {
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
        BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
    }
	
	#region 表示物作成
	

	public void CreatePlusItemIcon()
	{
		// Hidden before the data check, so the scroll bar stays hidden when there are no items.
		SCrollBar.alpha = 0.0f;
		
		DataList = MemberPlusOne.GetHavePlusOneDataList();
		if (DataList == null || DataList.Count <= 0)
		{
			return;
		}
		
		// Started by name so StopCreateIconList can stop it with the string overload of
		// StopCoroutine.
		StartCoroutine("CreatePlusItemIconList", DataList);
	}
	
	IEnumerator CreatePlusItemIconList(List<GoeMemberPlusItemInfoClass> list)
	{
		
	//描画範囲切替
	
		MemberPlusOne.ItemRange.StopCheckRange = true;
		
		// Range checking stays off from here until the new limits are set below.
		MemberPlusOne.ItemRange.transform.localPosition = ListInitPos;
		
	
		ItemIconScript.Clear();
		ItemIconList.Clear();
		dicItemIcon.Clear();
		
		int max = list.Count -1;
		

		
		// Limit corners come from the first and last icon positions; with 10 items max is 9, row
		// 3, column 0, giving (-125, -235).
		Vector3[] limit = new Vector3[4];
		limit[0] = CreateIconPosition( 0 );
		limit[1] = CreateIconPosition( max );
		limit[2] = CreateIconPosition( max);
		limit[3] = CreateIconPosition( 0);

		MemberPlusOne.ItemRange.ResetOriginPos();
		MemberPlusOne.ItemRange.SetLimitClear();
	
		
		MemberPlusOne.ItemRange.SetLimitPos(limit, 100f, 100f, true) ;
		
		MemberPlusOne.ItemRange.StopCheckRange = false;

		
		// Row count rounded up: 10 items over 3 columns gives 3 plus 1 = 4 rows for the scroll
		// bar.
		int cnt = (list.Count / ListXnum);
		if (list.Count % ListXnum != 0)
		{
			cnt += 1;
		}
		
		
		MemberPlusOne.ItemScrollBarController.SetScrollBar(
			MemberPlusOne.ItemRange.transform,
			MemberPlusOne.ItemScrollBar,
			2.5f,
			cnt, false,
			MemberPlusOne.ItemRange.GetLimitPos(false));

		// int.MinValue makes the first pass always differ from the current position.
		int oldPos = int.MinValue;
		int oldStart = 0;
		int oldEnd = 0;

		// The row-range helper takes a positive row height, here 110.
		int iconYOffset = (int)Mathf.Abs(IconYOffset);
		while(true)
		{
			// Root y shifted by 100 and truncated, so icon work is done only when the whole-unit
			// position changes.
			int newPos = (int) (MemberPlusOne.ItemIconListRoot.transform.localPosition.y) + 100;
			if (oldPos == newPos) 
			{
				yield return new WaitForEndOfFrame();
				continue;
			}
					
			int newStart = 0, newEnd = 0 ;
			
			goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd ,
				newPos, 0 , iconYOffset, ListXnum, 5 , list.Count);
		
			// An unchanged index range means no icon needs adding or removing.
			if (oldStart == newStart && oldEnd == newEnd) 
			{
				yield return new WaitForEndOfFrame();
				continue;
			}
			
			// Both helpers get the old and new ranges; creation skips indices already in
			// dicItemIcon, so rows present in both ranges keep their icons.
			DeleteDisableIcon(newStart, newEnd , oldStart, oldEnd);
			CreateEnableIcon(list, newStart, newEnd , oldStart, oldEnd );

		
			// Saved only after an update, so the next frame compares against the range actually
			// drawn.
			oldPos = newPos;
			oldStart = newStart ;
			oldEnd = newEnd;
			yield return new WaitForEndOfFrame();
		}
		
	}
	
	
	/// <summary>
	/// Index to grid position: index 7 is row 2, column 1, giving (-10, -125, 0).
	/// </summary>
	Vector3 CreateIconPosition( int count)
	{
		Vector3 vpos = IconStartPos;
		
		int row = count / ListXnum ;
		int idx =  count % ListXnum;
		
		vpos.x = vpos.x + (idx * IconXOffset) ; 
		vpos.y = vpos.y + (row * IconYOffset) ;
	
		return vpos;
	}
	
	
	void CreateEnableIcon(List<GoeMemberPlusItemInfoClass> arr, int newStart , int newEnd , int oldStart, int oldEnd )
	{
	
		int  startIndex = int.MinValue,  endIndex = int.MinValue;
		// If the helper leaves both bounds at int.MinValue, start is not below end and the loop
		// runs zero times.
		goeCalcIconRowArea.GetCreateIconIndex(ref startIndex , ref endIndex , newStart, newEnd, oldStart, oldEnd); 
		
		for (int  i = startIndex; i < endIndex ; i++) 
		{
			if (!CreateIconFromIndex(i, arr)) 
			{
				continue;
			}
		}
	}
	
	bool CreateIconFromIndex ( int index, List<GoeMemberPlusItemInfoClass> arr)
	{
		// Index already shown; returning false keeps a second icon from stacking on it.
		if (dicItemIcon.ContainsKey(index))
		{
 			return false;
		}
		// Throws if index is outside the list, so the helper's range must stay below the item
		// count.
		GoeMemberPlusItemInfoClass itemClass = arr[index];

		// Parented under the list root, so moving the root scrolls every icon together.
		GameObject icon = GoeIconPoolManager.Instance.CreateItemIcon(
			itemClass.ID, false, false, 0, 
			itemClass.Num, 0 , false, MemberPlusOne.ItemIconListRoot.transform);
		
		// Nothing is recorded for a null icon, so the index stays absent from dicItemIcon and a
		// later range change can try it again.
		if (icon == null)
		{
			return true;
		}

		icon.transform.localScale = Vector3.one;
		icon.transform.localPosition = CreateIconPosition(index);
		GoeItemIcon goeIcon = icon.GetComponent<GoeItemIcon>();
		
		//コンポーネント疎通
		goeIcon.DisableZIcon();
		// Touch-down and click messages come back to this component by method name, to
		// IconSceneTap and IconClick.
		goeIcon.SetIconDown(gameObject , "IconSceneTap");
		goeIcon.SetIconClick(gameObject , "IconClick");
		goeIcon.SetDisableUse(true);
		
		//元素材と異なる色にする
		goeIcon.SetColor(Color.white );
		
		// A later icon with the same item ID replaces the earlier entry.
		ItemIconScript[ itemClass.ID ] = goeIcon;
		
		ItemIconList.Add(icon);
		dicItemIcon[index] = goeIcon;

		// The selection mark is reapplied on creation, so it survives a row scrolling out and back
		// in.
		if (itemClass.ID == SelectItemIconID)
		{
			goeIcon.CheckIconSet(true);	
		}
		else  
		{
			goeIcon.CheckIconSet(false);
		}
	
		
		return true;

	}
	
	void DeleteDisableIcon(int newStart, int newEnd, int oldStart, int oldEnd)
	{
		int startIndex = int.MinValue, endIndex = int.MinValue;
		goeCalcIconRowArea.GetDeleteIconIndex(ref startIndex, ref endIndex,
			newStart, newEnd, oldStart, oldEnd);
		// Both bounds negative means there is nothing to delete.
		if (startIndex < 0 && endIndex < 0)
		{
			return;
		}
		for (int i = startIndex; i < endIndex; i++)
		{
			DeleteIconFromIndex(i);
		}
	}
	
	void DeleteIconFromIndex(int index)
	{
		if (!dicItemIcon.ContainsKey(index))
		{
			return;
		}
		
		GoeItemIcon icon = dicItemIcon[index];		
		
		ItemIconScript.Remove( icon.iconId );
		
		ItemIconList.Remove(icon.gameObject);
		dicItemIcon.Remove(index);
		// Removed from every collection before recycling, so no entry points at a pooled object.
		GoeIconPoolManager.Instance.RecycleItemIcon(icon.gameObject);

	}



	#endregion


	
	
	
	#region Click処理

	void IconClick(GameObject gameobj)
	{
		// A root movement of ClickCheckVal or more since touch down counts as a scroll, not a
		// click.
		float diffDistance = Vector3.Distance(TapListPos , MemberPlusOne.ItemIconListRoot.transform.localPosition);
		if (Mathf.Abs( diffDistance) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
		{
			return ;
		}
	
		GoeItemIcon goeIcon = gameobj.GetComponent<GoeItemIcon>();

		
		// Tapping the already selected item only reopens the member list.
		if (SelectItemIconID == goeIcon.iconId)
		{
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f , 1.0f);
			MemberPlusOne.TapMemberListButton();
			return ;
		}
		
		if (MemberPlusOne.GetSceneState() != GoeMemberPlusOneScene.SCENE_STATE.NONE)
		{
			return ;
		}
		
		if (MemberPlusOne.CheckTapOK() == false)
		{
			return ;
		}
		
		//他に選択していたアイテムの選択状態を解除する
		if (ItemIconScript.ContainsKey(SelectItemIconID))
		{
			ItemIconScript[ SelectItemIconID ].CheckIconSet(false);
		}
		
		//選択アイテムのIDを保存する
		SelectItemIconID = goeIcon.iconId;
		
		if(ItemIconScript.ContainsKey(SelectItemIconID))
		{
			ItemIconScript[ SelectItemIconID ].CheckIconSet(true);
		}
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f , 1.0f);
		
		if (MemberListButton.activeSelf == false)
		{
			MemberListButton.SetActive(true);
			MemberListButtonLabel.SetActive(true);
		}
		
		// Pending member-list building is stopped before targets are refetched for the new item
		// and the list is rebuilt.
		MemberPlusOne.MemberListMove.StopCreateMenuList();
		MemberPlusOne.GetPlusOneItemTargetMembersList();
		MemberPlusOne.TapMemberListButton();
		
		MemberPlusOne.SetSelectItemIconInfo(SelectItemIconID);
		MemberPlusOne.MemberListMove.SetMemberList();
	}
	
	public void IconSceneTap()
	{
		
		if (!TapCheck())
		{
			return; 
		} 
	
	
		// Clearing vMove stops any flick easing so Update does not fight the drag.
		DownInput = true;
		vMove = false;
		
		TapListPos = MemberPlusOne.ItemIconListRoot.transform.localPosition;
	}
	
	bool TapCheck()
	{
		if( GoePopUpManager.Instance.CheckDrawPopUp()) 
		{
			return false;	
		}
		
		return true;
	}
	
	#endregion	
	
	
	
	/// <summary>
	/// Stopping first keeps the coroutine from creating icons again after the collections are
	/// cleared.
	/// </summary>
	public void StopCreateIconList()
	{
		StopCoroutine("CreatePlusItemIconList");
		RecycleItemIcon();
	}

	public void RecycleItemIcon()
	{
	    for(int i = 0; i < ItemIconList.Count; i++)
	    {
	        GoeIconPoolManager.Instance.RecycleItemIcon(ItemIconList[i]);
	    }

	    ItemIconList.Clear();
		ItemIconScript.Clear();
		dicItemIcon.Clear();
	}
	
	public int GetSelectItemIconID()
	{
		return SelectItemIconID;	
	}
	
	/// <summary>
	/// Sets the ID only; marks on existing icons change when they are recreated or clicked.
	/// </summary>
	public void SetSelectItemIconID(int _val)
	{
		SelectItemIconID = _val;	
	}
	
	#region Update処理

	// Update is called once per frame
	void Update () 
	{

		
		if (vMove )
		{	
			// Easing stops at once if the root is missing or ItemRange.reMove is set.
			if ( MemberPlusOne.ItemIconListRoot != null && !MemberPlusOne.ItemRange.reMove )
			{
				// velocity carries across frames; 0.1 is the smoothing time in seconds.
				MemberPlusOne.ItemIconListRoot.transform.localPosition = Vector3.SmoothDamp ( MemberPlusOne.ItemIconListRoot.transform.localPosition ,  MovePos , ref velocity ,  0.1f  );
			
				if (Vector3.Distance( MemberPlusOne.ItemIconListRoot.transform.localPosition , MovePos) <= 0.001f)
				{
					vMove = false;
				}
				
			}else {
				vMove = false;	
			}
			
			
		}
	}
	
	#endregion


	#region InputManagerのCallback
	
	void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if (!TapCheck())
		{
			return ; 
		} 
		if (!DownInput)
		{
			return;
		}
		
		// Lists with fewer than 7 items do not scroll.
		if (DataList == null || DataList.Count < ListMoveStartCount)
		{
			return;	
		}

		Vector3 vpos = MemberPlusOne.ItemIconListRoot.transform.localPosition;
		// Only the y delta moves the list; x is ignored.
		vpos.y = vpos.y + pos.y;
		MemberPlusOne.ItemIconListRoot.transform.localPosition = vpos;
	}
	
	void inputTouchUpEvent(Vector2 pos)
	{
		if (!TapCheck())
		{
			return ; 
		} 
		
		if (!DownInput)
		{
			return;
		}
		
		DownInput = false;
	}
	
	void inputTouchCancelEvent(Vector2 pos)
	{
		if (!TapCheck())
		{
			return ; 
		} 
		if (!DownInput)
		{
			return;
		}
		
		DownInput = false;
	}
	
	void inputTouchFlickEvent(Vector2 pos)
	{
		if (!TapCheck())
		{
			return ; 
		} 
		if (!DownInput)
		{
			return;
		}
		
		if (DataList == null || DataList.Count < ListMoveStartCount)
		{
			return;	
		}
		
		// Target is current y plus the flick scaled by a ratio; a flick of 50 with a ratio of 3
		// moves the target 150 units.
		vMove = true;
		
		MovePos = MemberPlusOne.ItemIconListRoot.transform.localPosition;
    	MovePos.y = MovePos.y + (pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY);

		// The flick ends the drag; later move deltas are ignored until the next icon touch.
		DownInput = false;
	}
	
	#endregion

}
