using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Companion "+1" screen (SCENE.MEMBER_PLUS_ONE). The player picks an owned +1 item (category 257)
/// on the item list; the popup shows the companions of the item's line, then the member list shows
/// the owned ones; a tap on one asks (confirmation dialog) and sends MemberPlusOne. A companion's
/// +1 item is its "plus_one_item" in itemdatas.
/// States: NONE = item choice, MEMBER_LIST = line popup open, SELECT_SCENE = member choice.
/// </summary>
public class GoeMemberPlusOneScene : BriterenSceneBase
{
	public enum SCENE_STATE
	{
		NONE,
		MEMBER_LIST,
		SELECT_SCENE,
	}

	/// <summary>
	/// Category of the +1 items.
	/// </summary>
	public const int PLUS_ONE_CATEGORY = 257;

	public GoeItemIconListMove ItemIconListMove;
	public GoeMemberListMove MemberListMove;
	public GoeMemberListPopUp MemberListPopUp;
	public GoeMemberPlusConfirmationDialog ConfirmationDialog;

	public GameObject ItemIconListRoot;
	public GoeRangeSpecification ItemRange;
	public UIScrollBar ItemScrollBar;
	public GoeScrollBarController ItemScrollBarController;

	public GoeRangeSpecification NPCRange;
	public UIScrollBar NPCScrollBar;
	public GoeScrollBarController NPCScrollBarController;
	public UIDraggablePanel DraggablePanel;
	public Camera NPCMenuListCamera;

	public UITweener MemberListPopupTween;
	public UITweener ConfirmationDialogTween;
	public GoeMaskAnimation Mask;

	private SCENE_STATE sceneState = SCENE_STATE.NONE;
	private int SelectItemID = -1;
	private int SelectMemberID = -1;
	private bool WaitTap = false;
	private bool Posting = false;

	// +1アイテムID → 対象キャラID
	private Dictionary<int, List<int>> targetMembers = new Dictionary<int, List<int>>();

	public override void SceneInit()
	{
		SceneMove = false;
		sceneState = SCENE_STATE.NONE;
		SelectItemID = -1;

		GetPlusOneItemTargetMembersList();
		if (MemberListMove != null) MemberListMove.InitList();
		if (ItemIconListMove != null) ItemIconListMove.CreatePlusItemIcon();

		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}

	public override void SceneRelease()
	{
		RecycleAll();
		GoeSceneManager.Instance.FinSceneRelease();
	}

	private void RecycleAll()
	{
		if (ItemIconListMove != null) ItemIconListMove.RecycleItemIcon();
		if (MemberListMove != null) MemberListMove.StopCreateMenuList();
		if (MemberListPopUp != null) MemberListPopUp.RecycleHelpItem();
		if (ConfirmationDialog != null) ConfirmationDialog.RecycleNPCUpgradeEquipMenu();
	}

	public SCENE_STATE GetSceneState()
	{
		return sceneState;
	}

	public void SetSceneState(SCENE_STATE state)
	{
		sceneState = state;
	}

	/// <summary>
	/// Taps count only while nothing moves.
	/// </summary>
	public bool CheckTapOK()
	{
		if (SceneMove || WaitTap || Posting) return false;
		if (GoePopUpManager.Instance.CheckDrawPopUp()) return false;
		return true;
	}

	public void StartWaitTapBack(float time)
	{
		StartCoroutine(WaitTapBack(time));
	}

	private IEnumerator WaitTapBack(float time)
	{
		WaitTap = true;
		yield return new WaitForSeconds(time);
		WaitTap = false;
	}

	public void UpdateMask(bool sw)
	{
		if (Mask == null) return;

		if (sw)
			GoeMaskManager.Instance.OpenMask(Mask, 0.2f, 0.75f);
		else
			GoeMaskManager.Instance.CloseMask(Mask, 0.2f);
	}

	/// <summary>
	/// Owned +1 items with their counts.
	/// </summary>
	public List<GoeMemberPlusItemInfoClass> GetHavePlusOneDataList()
	{
		List<GoeMemberPlusItemInfoClass> list = new List<GoeMemberPlusItemInfoClass>();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		foreach (GoeInventoryInfo info in GoeUserStatusManager.Instance.InventoryInfoDict.Values)
		{
			if (info.itemNum <= 0 || !table.ContainsId(info.itemId)) continue;
			if (table.GetIntFromId(info.itemId, "category") != PLUS_ONE_CATEGORY) continue;

			GoeMemberPlusItemInfoClass item = new GoeMemberPlusItemInfoClass();
			item.ID = info.itemId;
			item.Num = info.itemNum;
			list.Add(item);
		}
		list.Sort(delegate(GoeMemberPlusItemInfoClass x, GoeMemberPlusItemInfoClass y) { return x.ID.CompareTo(y.ID); });
		return list;
	}

	/// <summary>
	/// The companions each +1 item raises (all companions of its line, owned or not).
	/// </summary>
	public void GetPlusOneItemTargetMembersList()
	{
		targetMembers.Clear();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		List<int> ids = GoeDynamicStatusManager.Instance.CharacterIDList;
		for (int i = 0; i < ids.Count; i++)
		{
			if (!table.ContainsId(ids[i])) continue;

			int itemId = table.GetIntFromId(ids[i], "plus_one_item");
			if (itemId <= 0) continue;

			if (!targetMembers.ContainsKey(itemId)) targetMembers[itemId] = new List<int>();
			targetMembers[itemId].Add(ids[i]);
		}
	}

	private List<int> GetTargetIDs()
	{
		List<int> ids;
		if (!targetMembers.TryGetValue(SelectItemID, out ids)) ids = new List<int>();
		return ids;
	}

	/// <summary>
	/// Owned companions the chosen item raises.
	/// </summary>
	public List<GoeNPCSortClass> GetTargetMemberIDList()
	{
		List<GoeNPCSortClass> list = new List<GoeNPCSortClass>();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		foreach (int id in GetTargetIDs())
		{
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(id);
			if (info == null) continue;

			GoeNPCSortClass member = new GoeNPCSortClass();
			member.ID = info.itemId;
			member.JobID = info.itemId;
			member.LV = info.itemLevel;
			member.tLV = info.itemLevel;
			member.Sort = table.GetIntFromId(id, "sort");
			list.Add(member);
		}
		list.Sort();
		return list;
	}

	/// <summary>
	/// Every companion of the chosen item's line, for the popup.
	/// </summary>
	public List<GoeCharacterHelp.CharacterData> GetCharacterDataList()
	{
		List<GoeCharacterHelp.CharacterData> list = new List<GoeCharacterHelp.CharacterData>();
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");
		foreach (int id in GetTargetIDs())
		{
			GoeCharacterHelp.CharacterData data = new GoeCharacterHelp.CharacterData();
			data.ItemId = id;
			data.haveFlg = GoeUserStatusManager.Instance.GetItemInfo(id) != null;
			data.btnTextId = table.GetIntFromId(id, "text");
			data.sortId = table.GetIntFromId(id, "sort");
			list.Add(data);
		}
		return list;
	}

	public void SetSelectItemIconInfo(int itemId)
	{
		SelectItemID = itemId;
		if (sceneState == SCENE_STATE.MEMBER_LIST && MemberListPopUp != null)
		{
			MemberListPopUp.SetMemberListPopUp(SelectItemID);
		}
	}

	/// <summary>
	/// Opens the popup of the chosen item's line.
	/// </summary>
	public void TapMemberListButton()
	{
		if (WaitTap || Posting) return;

		sceneState = SCENE_STATE.MEMBER_LIST;
		UpdateMask(true);
		if (MemberListPopupTween != null) MemberListPopupTween.Play(true);
		if (MemberListPopUp != null && SelectItemID > 0) MemberListPopUp.SetMemberListPopUp(SelectItemID);
		if (MemberListMove != null) MemberListMove.AllUpdateMenuColliderState(false);
	}

	/// <summary>
	/// A companion tapped on the member list: the confirmation.
	/// </summary>
	public void TapListButton(int memberId)
	{
		if (!CheckTapOK()) return;

		SelectMemberID = memberId;
		UpdateMask(true);
		if (ConfirmationDialog != null) ConfirmationDialog.SetMemberPlusConfirmationDialo(memberId);
		if (ConfirmationDialogTween != null) ConfirmationDialogTween.Play(true);
	}

	public void TapConfirmationDialogCancelButton()
	{
		CloseConfirmationDialog();
	}

	private void CloseConfirmationDialog()
	{
		SelectMemberID = -1;
		UpdateMask(false);
		if (ConfirmationDialogTween != null) ConfirmationDialogTween.Play(false);
		if (MemberListMove != null) MemberListMove.AllUpdateMenuColliderState(true);
		StartWaitTapBack(0.31f);
	}

	/// <summary>
	/// 昇格実行: uses the chosen item on the chosen companion.
	/// </summary>
	public void TapPlusButton()
	{
		if (Posting || SelectItemID <= 0 || SelectMemberID <= 0) return;

		StartCoroutine(PostMemberPlusOne());
	}

	private IEnumerator PostMemberPlusOne()
	{
		Posting = true;
		GoePopUpManager.Instance.DrawWaitCircle(true);

		bool waiting = true;
		bool success = false;
		GalreBexVariable.Instance.MemberPlusOne(SelectItemID, SelectMemberID, delegate(GalreBex.ErrorCode eCode)
		{
			success = (eCode == GalreBex.ErrorCode.s_OK);
			waiting = false;
		});
		while (waiting) yield return null;

		GoePopUpManager.Instance.DrawWaitCircle(false);
		Posting = false;
		CloseConfirmationDialog();

		if (!success) yield break;

		// 所持数が変わったので作り直す
		if (ItemIconListMove != null)
		{
			ItemIconListMove.RecycleItemIcon();
			ItemIconListMove.CreatePlusItemIcon();
		}
		if (MemberListMove != null)
		{
			MemberListMove.StopCreateMenuList();
			MemberListMove.SetMemberList();
		}
	}

	/// <summary>
	/// 戻る: from the member choice back to the item choice, else off the screen.
	/// </summary>
	public void TapBackButton()
	{
		if (!CheckTapOK()) return;

		if (sceneState != SCENE_STATE.NONE)
		{
			sceneState = SCENE_STATE.NONE;
			if (MemberListMove != null) MemberListMove.StopCreateMenuList();
			return;
		}

		SceneMove = true;
		StartCoroutine(ChangeScene());
	}

	private IEnumerator ChangeScene()
	{
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		RecycleAll();
		GoeSceneManager.Instance.RemoveScene();
	}
}
