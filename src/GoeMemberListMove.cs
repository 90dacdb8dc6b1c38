/*
 * Builds a vertically scrolling list of NPC upgrade menus, creating only the menus whose rows fall
 * inside the visible area. SetMemberList gets the target list from the owning scene and starts a
 * coroutine that sets the drag limits and the scroll bar. The coroutine then polls the list's y
 * position each frame and swaps pooled menus in and out as the visible index range changes. Built
 * menus are tracked in two lists and a dictionary keyed by list index, and every add or remove
 * must keep all three in step. StopCreateMenuList ends the coroutine and returns every menu to the
 * pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeMemberListMove : MonoBehaviour
{
	public GoeMemberPlusOneScene	MemberPlusOne;
	public UIScrollBar				SCrollBar;
	public UILabel					ListTextLabel;
	public UIPanel ListPanel;
	public Transform				ListTextTrans;
	public Transform				ListRoot;

	/// <summary>
	/// Works out which list indices are visible, which need creating and which need deleting; this
	/// class walks each range it returns as start-inclusive and end-exclusive.
	/// </summary>
	private GoeCalcIconRowArea		goeCalcIconRowArea = new GoeCalcIconRowArea();

	/// <summary>
	/// NPCRange is moved to this position whenever the list is initialised or rebuilt.
	/// </summary>
	private Vector3 DefaultListMovePos	= new Vector3(-3000, 10, 0);
	private Vector3 InitListTextPos		= Vector3.zero;
	private Vector3 SetListTextPos		= new Vector3(0, 170, 0);
	private Vector3 MenuStartPos		= new Vector3(0, 50, 0);

	private int SelectMenuJobID			= -1;
	/// <summary>
	/// Both spacings go to NPCRange.SetLimitPos, and yInterval is also the row height, so row n
	/// sits at y = 50 - 140n.
	/// </summary>
	private int xInterval				= 407;
	private int yInterval				= 140;

	/// <summary>
	/// Only lists with at least this many entries (3) are made draggable and range-checked; shorter
	/// lists stay fixed.
	/// </summary>
	private int ListMoveStartCount		= 3;

	/// <summary>
	/// These three collections hold the same live menus; dicNPCMenu maps a list index to its menu
	/// so that no index is built twice.
	/// </summary>
	private List<GameObject>						NPCMenuObjectList	= new List<GameObject>();
	private List<BriterenNPCUpgradeEquipMenu>			NPCMenuScriptList	= new List<BriterenNPCUpgradeEquipMenu>();
	private Dictionary<int, BriterenNPCUpgradeEquipMenu>	dicNPCMenu			= new Dictionary<int, BriterenNPCUpgradeEquipMenu>();

	/// <summary>
	/// Puts the list into its idle state: the text goes to its initial place, the list camera is
	/// turned on, NPCRange is parked with range checking stopped, dragging is off and the scroll
	/// bar is hidden.
	/// </summary>
	public void	InitList()
	{
		ListTextLabel.text	= GoeDataTableManager.Instance.GetText(2022002);
		ListTextTrans.localPosition	= InitListTextPos;

		MemberPlusOne.NPCMenuListCamera.gameObject.SetActive(true);
		MemberPlusOne.NPCRange.transform.localPosition	= DefaultListMovePos;
		MemberPlusOne.NPCRange.StopCheckRange			= true;

		MemberPlusOne.DraggablePanel.enabled			= false;

		SCrollBar.alpha									= 0;
	}

	/// <summary>
	/// リスト表示の開始関数。
	/// 対象NPCがいればリストの作成を開始し、いなければテキストのみ更新する。
	/// </summary>
	public void	SetMemberList()
	{
		// Dragging and range checking are switched off first, and the coroutine turns them back on
		// only for lists that are long enough.
		MemberPlusOne.NPCRange.transform.localPosition	= DefaultListMovePos;
		MemberPlusOne.NPCRange.StopCheckRange			= true;
		MemberPlusOne.DraggablePanel.enabled			= false;

		List<GoeNPCSortClass> list = MemberPlusOne.GetTargetMemberIDList();
		if (list == null ||
			list.Count <= 0)
		{
			UpdateListText(false);
			MemberPlusOne.NPCScrollBar.alpha		= 0;
			return;
		}
		UpdateListText(true);

		// The coroutine is started by name so that StopCoroutine("CreateTargetMemberList") in
		// StopCreateMenuList can end it.
		StartCoroutine("CreateTargetMemberList", list);
	}

	/// <summary>
	/// リストの移動範囲を設定し、表示範囲に入っているNPCメニューを作成していく。
	/// </summary>
	/// <returns>コルーチン用インターフェース</returns>
	IEnumerator CreateTargetMemberList(List<GoeNPCSortClass> list)
	{
		MemberPlusOne.NPCRange.transform.localPosition	= DefaultListMovePos;

		if (list.Count >= ListMoveStartCount)
		{
			MemberPlusOne.DraggablePanel.enabled		= true;
		}

		int	max	= list.Count - 1;
		// The drag-limit corners are the text position and the last row's position; for example, 5
		// entries give max = 4 and a lower corner of (0, 50 - 4*140, 0) = (0, -510, 0).
		Vector3[]	limitIcon = new Vector3[4];
		limitIcon[0]							= SetListTextPos;
		limitIcon[1]							= CreateMenuPosition(max);
		limitIcon[2]							= CreateMenuPosition(max);
		limitIcon[3]							= SetListTextPos;

		// 1. NPCメニュー座標リストクリアし、再設定
		MemberPlusOne.NPCRange.SetLimitClear();
		MemberPlusOne.NPCRange.ResetOriginPos();
		MemberPlusOne.NPCRange.SetLimitPos(limitIcon, xInterval, yInterval, true);
		if (list.Count >= ListMoveStartCount)
		{
			MemberPlusOne.NPCRange.StopCheckRange		= false;
		}

		// 2. リスト範囲に入っているNPCメニューアイコンを作成する。
		int	cnt	= list.Count;
		MemberPlusOne.NPCScrollBarController.SetScrollBar(MemberPlusOne.NPCRange.transform, MemberPlusOne.NPCScrollBar, 2.5f, cnt, false, MemberPlusOne.NPCRange.GetLimitPos( false ) );

		if (list == null || list.Count <= 0)
		{
			yield break;
		}

		// With int.MinValue, the first pass does not match the unchanged-position check for any
		// ordinary position, and 0..0 is an empty old range, so the whole first visible range gets
		// created.
		int	oldPos		= int.MinValue;
		int	oldStart	= 0;
		int	oldEnd		= 0;

		// The loop has no exit of its own and keeps following the list until StopCreateMenuList
		// stops the coroutine.
		while (true)
		{
			// The y offset is truncated to whole units, so a drag of less than one unit does not
			// count as movement.
			int	newPos	= (int)MemberPlusOne.NPCRange.transform.localPosition.y;

			if (oldPos == newPos)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}

			int	newStart	= 0;
			int	newEnd		= 0;

			goeCalcIconRowArea.GetDrawIconIndex(ref newStart, ref newEnd, newPos, 0, yInterval, 1, 5, list.Count);
			// Scrolling within the same rows changes nothing, so menus are rebuilt only when the
			// visible index range shifts.
			if (oldStart == newStart &&
				oldEnd == newEnd)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}

			// Deletion runs first, so menus leaving the range go back to the pool before new ones
			// are requested.
			DeleteDisableMenu(newStart, newEnd, oldStart, oldEnd);
			CreateEnableMenu(list, newStart, newEnd, oldStart, oldEnd);

			oldPos		= newPos;
			oldStart	= newStart;
			oldEnd		= newEnd;

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// 該当アイコン座標決め。
	/// </summary>
	/// <param name="count">メニュー上の番号</param>
	/// <returns>座標を返す</returns>
	Vector3 CreateMenuPosition(int count)
	{
		// Each index maps to one row below MenuStartPos; for example, index 3 gives y = 50 - 3*140
		// = -370, and x stays 0.
		Vector3 MenuPosition	= MenuStartPos;

		MenuPosition.y = MenuPosition.y - (count * yInterval);
		return MenuPosition;
	}

	/// <summary>
	/// アイコンを新規に作成する
	/// </summary>
	/// <param name="_list">表示させたいNPCリスト全部</param>
	/// <param name="_newStart">表示させたいアイコンの通し番号 始め</param>
	/// <param name="_newEnd">表示させたいアイコンの通し番号 終わり</param>
	/// <param name="_oldStart">非表示にしたいアイコンの通し番号 始め</param>
	/// <param name="_oldEnd">非表示にしたいアイコンの通し番号 終わり</param>
	private void	CreateEnableMenu(List<GoeNPCSortClass> _list, int _newStart, int _newEnd, int _oldStart, int _oldEnd)
	{
		int	insertStart	= int.MinValue;
		int	insertEnd	= int.MinValue;

		// goeCalcIconRowArea derives the insert range from the new and old ranges, and it is
		// walked as [insertStart, insertEnd); CreateMenuFromIndex skips any index that already has
		// a menu.
		goeCalcIconRowArea.GetCreateIconIndex(ref insertStart, ref insertEnd,_newStart, _newEnd, _oldStart, _oldEnd);

		for (int i = insertStart; i < insertEnd; i++)
		{
			CreateMenuFromIndex(i, _list);
		}
	}

	/// <summary>
	/// インデックスを指定して、アイコンを表示する
	/// </summary>
	/// <param name="_index">表示したいアイコンの番号</param>
	/// <param name="_list">表示させたいNPCリスト全部</param>
	/// <returns>false アイコンが作れなかった</returns>
	private bool	CreateMenuFromIndex(int _index, List<GoeNPCSortClass> _list)
	{
		// If a menu already exists for this index, nothing is created and the method returns
		// false.
		if (dicNPCMenu.ContainsKey(_index))
		{
			return	false;
		}

		GoeNPCSortClass	sortP	= _list[_index];

		GameObject	NPCMenuObj	= GoeNPCUpgradeEquipMenuPoolManager.Instance.CreateNPCUpgradeEquipMenu(ListRoot);
		// When the pool returns null, the index is left unregistered, so a later range change can
		// try it again.
		if (NPCMenuObj != null)
		{
			NPCMenuObj.transform.localScale		= Vector3.one;
			NPCMenuObj.transform.localPosition	= CreateMenuPosition(_index);

			BriterenNPCUpgradeEquipMenu	NPCMenuScript = NPCMenuObj.GetComponent<BriterenNPCUpgradeEquipMenu>();
			NPCMenuScript.SettingIconList(this, sortP, false);
			NPCMenuScript.PanelContents.draggablePanel = MemberPlusOne.DraggablePanel;
			
			// While the scene is in MEMBER_LIST, new menus start with their tap collider off.
			if (MemberPlusOne.GetSceneState() == GoeMemberPlusOneScene.SCENE_STATE.MEMBER_LIST)
			{
				NPCMenuScript.npcButtonCollider.enabled = false;
			}
			
			NPCMenuScriptList.Add(NPCMenuScript);
			NPCMenuObjectList.Add(NPCMenuObj);
			dicNPCMenu[_index] = NPCMenuScript;
		}

		return	true;
	}

	/// <summary>
	/// 指定した範囲外のアイコンを削除する。
	/// </summary>
	/// <param name="_newStart">表示させたいアイコンの通し番号 始め</param>
	/// <param name="_newEnd">表示させたいアイコンの通し番号 終わり</param>
	/// <param name="_oldStart">非表示にしたいアイコンの通し番号 始め</param>
	/// <param name="_oldEnd">非表示にしたいアイコンの通し番号 終わり</param>
	private void	DeleteDisableMenu(int _newStart, int _newEnd, int _oldStart, int _oldEnd)
	{
		int	deleteStart	= int.MinValue;
		int	deleteEnd	= int.MinValue;
		goeCalcIconRowArea.GetDeleteIconIndex(ref deleteStart, ref deleteEnd, _newStart, _newEnd, _oldStart, _oldEnd);

		// Deletion is skipped only when both bounds are negative; otherwise [deleteStart,
		// deleteEnd) is walked, and DeleteMenuFromIndex ignores indices that have no menu.
		if (deleteStart < 0 &&
			deleteEnd < 0)
		{
			return;
		}

		for (int i = deleteStart; i < deleteEnd; i++)
		{
			DeleteMenuFromIndex(i);
		}
	}

	/// <summary>
	/// 指定したアイコンを削除する
	/// </summary>
	/// <param name="_index">削除したいアイコンのの番号</param>
	private void	DeleteMenuFromIndex(int _index)
	{
		if (dicNPCMenu.ContainsKey(_index) == false)
		{
			return;
		}

		BriterenNPCUpgradeEquipMenu	script		= dicNPCMenu[_index];

		// The menu is removed from all three collections before its object goes back to the pool.
		NPCMenuScriptList.Remove(script);
		NPCMenuObjectList.Remove(script.gameObject);
		dicNPCMenu.Remove(_index);
		GoeNPCUpgradeEquipMenuPoolManager.Instance.RecycleNPCUpgradeEquipMenu(script.gameObject);
	}


	/// <summary>
	/// リストUI部分のテキスト表示文を制御。
	/// </summary>
	/// <param name="_state">FALSE＝対象NPC不在、TRUE＝対象NPC存在</param>
	public void	UpdateListText(bool _state)
	{
		// With no target NPC, the label returns to its initial position; otherwise it moves up to
		// SetListTextPos, the same point used as a drag-limit corner.
		if (_state == false)
		{
			ListTextLabel.text	= GoeDataTableManager.Instance.GetText(2022005);
			ListTextTrans.localPosition	= InitListTextPos;
		}
		else
		{
			ListTextLabel.text	= GoeDataTableManager.Instance.GetText(2022004);
			ListTextTrans.localPosition	= SetListTextPos;
		}
	}

	public void	SetNotHavePlusOneText()
	{
		ListTextLabel.text		= GoeDataTableManager.Instance.GetText(2022003);
	}

	/// <summary>
	/// メンバーリストにて、昇格先のNPCメニューを作成しているコルーチンを止める。
	/// </summary>
	public void	StopCreateMenuList()
	{
		// Ends the polling loop, turns dragging off and then returns every built menu to the pool.
		StopCoroutine("CreateTargetMemberList");
		MemberPlusOne.DraggablePanel.enabled	= false;
		RecycleNPCUpgradeEquipMenu();
	}

	public void	TapListButton(int id)
	{
		// Taps count only in SELECT_SCENE; after a tap is forwarded, every list menu stays
		// untappable until GoeMemberListPopUp turns the colliders back on when it closes.
		if (MemberPlusOne.GetSceneState() != GoeMemberPlusOneScene.SCENE_STATE.SELECT_SCENE)
		{
			return;
		}

		MemberPlusOne.TapListButton(id);

		// リストメニューを全てタップできなくする。
		AllUpdateMenuColliderState(false);
	}

	//NPCアップグレード＆イクィップメニューを回収する
	public void	RecycleNPCUpgradeEquipMenu()
	{
		// Every tracked menu goes back to the pool and all three collections are emptied, so the
		// next build starts with no index registered.
		for (int i = 0; i < NPCMenuObjectList.Count; ++i)
		{
			GoeNPCUpgradeEquipMenuPoolManager.Instance.RecycleNPCUpgradeEquipMenu(NPCMenuObjectList[i]);
		}

		NPCMenuObjectList.Clear();
		NPCMenuScriptList.Clear();
		dicNPCMenu.Clear();
	}

	/// <summary>
	/// すべてのメニューのコライダの有効・無効を更新する
	/// </summary>
	/// <param name="_state">true:有効 false:無効</param>
	public void	AllUpdateMenuColliderState(bool _state)
	{
		// This affects only the menus built so far; menus created later get their collider state
		// in CreateMenuFromIndex.
		for (int i = 0; i < NPCMenuScriptList.Count; ++i)
		{
			NPCMenuScriptList[i].npcButtonCollider.enabled	= _state;
		}
	}
}
