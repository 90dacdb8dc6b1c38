/*
 * Shows the queue of cleared achievements one at a time as a sequence of sliding pop-ups: a clear
 * panel, a reward panel, and a scrollable skip list of every queued entry. StartAcievementClear
 * reads the head of GoeDynamicStatusManager's ClearAchievementList, fills both panels from the
 * mst_achievements and itemdatas tables, and slides the clear panel in. The OK, list, skip and
 * back-key handlers then move between panels through coroutines that wait 0.3 seconds between
 * slides, and PopupType records which panel is up so TapBackKey can act as that panel's OK.
 * Closing either drops the head entry and hands control back to the stage-select manager, or, from
 * the skip list, empties the whole queue and its pending achievement tasks. Item icons come from
 * GoeIconPoolManager and go back to it in DisabledAchievementClearPopUp, which each closing path
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeAchievementClearPopUp : MonoBehaviour
{
	/// <summary>
	/// Records which panel is showing; TapBackKey picks the matching OK action from it, and SKIP
	/// covers any value other than CLEAR and SALARIES.
	/// </summary>
	private enum POPUP_TYPE
	{
		CLEAR,
		SALARIES,
		SKIP
	}

	private const string NAME_TR_BOX = "ic_treasurebox0";

	/// <summary>
	/// Text-table IDs for the reward heading, picked in UpdateSalariesPopUp from mDisplayType
	/// values 1 to 11, 50 and 51; any other display type leaves SalariesTitle as it was before the
	/// quest text is appended.
	/// </summary>
	public const int ID_TYPE_LEVEL = 2002167;

	public const int ID_TYPE_MEMBER = 2002168;

	public const int ID_TYPE_SKILL = 2002169;

	public const int ID_TYPE_STAGE = 2002170;

	public const int ID_TYPE_ITEM_CREATE = 2002171;

	public const int ID_TYPE_MONSTER = 2002172;

	public const int ID_TYPE_COIN_TREASURE = 2002173;

	public const int ID_TYPE_OTHER = 2002174;

	public const int ID_TYPE_SEARCH = 2002192;

	public const int ID_TYPE_SUPPORTER = 2002193;

	public const int ID_TYPE_CASINO = 2002197;

	public const int ID_TYPE_COLLABO = 2002207;

	public const int ID_TYPE_SEASON = 2002208;

	public GameObject newItemGetPrefab;

	public GoeStageSelectManager sManager;

	/// <summary>
	/// Slide tweens indexed by panel: 0 is the clear panel, 1 the reward panel, 2 the skip list.
	/// The tap handlers accept input only while all three components are disabled.
	/// </summary>
	public TweenPosition[] tPosition;

	public UIDraggablePanel DraggablePanel;

	public UILabel ClearTitle;

	public UILabel ClearText;

	public UILabel SalariesTitle;

	public UILabel SalariesText1;

	public UILabel SalariesText2;

	public UIPanel[] Panel;

	public UIPanel SkipListPanel;

	public GameObject ItemIconRoot;

	public GameObject NextItemIconRoot;

	public UISprite[] TreasureBox;

	public UISprite QuestIcon;

	public UISprite NextQuestIcon;

	public BoxCollider[] bCollider;

	/// <summary>
	/// Skip-list colliders are enabled only after WaitCloseAchievement has built the list; every
	/// panel refresh and every close disables them again.
	/// </summary>
	public BoxCollider[] SKipCollider;

	public BoxCollider ScrollCollider;

	private GameObject ItemIcon;

	private GameObject NextItemIcon;

	public GameObject SkipListRoot;

	public GameObject SkipListObjectPrefab;

	/// <summary>
	/// Positioned from the two three-slot arrays below by the same index, and index 2 is hidden
	/// when one achievement is queued, so the array is expected to hold three buttons.
	/// </summary>
	public GameObject[] SalariesButton;

	/// <summary>
	/// Achievement on display; stays 0 when the queued ID has no table row, which
	/// StartAcievementClear treats as an error.
	/// </summary>
	private int DrawAcievementID;

	/// <summary>
	/// Reward item shown; UpdateSalariesPopUp may replace it with the CheckNPCMAX result when
	/// Plus10 is set.
	/// </summary>
	private int GetItemID;

	/// <summary>
	/// Set by CheckMaxRearityAndVariety: the count of consecutive nonzero item_id_N columns and the
	/// highest rank among them.
	/// </summary>
	private int rewardVariety;

	private int maxRarity;

	/// <summary>
	/// Read from the row's type and mDisplayType columns: Type decides how the clear and reward
	/// texts are built, DType decides the reward heading.
	/// </summary>
	private int Type;

	private int DType;

	private POPUP_TYPE PopupType;

	private bool Plus10;

	public bool ItemGetEndPerform;

	/// <summary>
	/// Skip-list row components in display order; WaitCloseAchievement rebuilds it, and closing
	/// destroys the rows and empties it.
	/// </summary>
	private ArrayList SkipScrList = new ArrayList();

	/// <summary>
	/// After UpdateSalariesPopUp this can be the same list object held in the status manager's
	/// dictionary, not a copy.
	/// </summary>
	private List<GoeNewGetEffectfromAchievementClass> NewGeteffectItemIDList = new List<GoeNewGetEffectfromAchievementClass>();

	/// <summary>
	/// Button layout when more than one achievement is queued: three buttons 230 units apart.
	/// </summary>
	private Vector3[] AddSkipButtonPos = new Vector3[3]
	{
		new Vector3(-230f, -165f, -50f),
		new Vector3(0f, -165f, -50f),
		new Vector3(230f, -165f, -50f)
	};

	/// <summary>
	/// Layout when one achievement is left; the third slot belongs to the button that is hidden
	/// then.
	/// </summary>
	private Vector3[] NonSkipButtonPos = new Vector3[3]
	{
		new Vector3(-150f, -165f, -50f),
		new Vector3(150f, -165f, -50f),
		new Vector3(200f, -165f, -50f)
	};

	private void Awake()
	{
		// The pop-up starts hidden, with icons pooled and colliders off, until
		// EnabledAchievementClearPopUp is called.
		DisabledAchievementClearPopUp();
	}

	/// <summary>
	/// Turns on the root, panels, main colliders and scrolling; skip-list colliders stay off here.
	/// The clip range and root position equal those WaitCloseAchievement sets, so the list starts
	/// from the same scroll position.
	/// </summary>
	public void EnabledAchievementClearPopUp()
	{
		base.gameObject.SetActive(true);
		for (int i = 0; i < Panel.Length; i++)
		{
			Panel[i].enabled = true;
		}
		for (int j = 0; j < bCollider.Length; j++)
		{
			bCollider[j].enabled = true;
		}
		SkipListPanel.enabled = true;
		SkipListPanel.clipRange = new Vector4(0f, 20f, 550f, 390f);
		SkipListRoot.transform.localPosition = new Vector3(0f, 0f, -100f);
		ScrollCollider.enabled = true;
	}

	/// <summary>
	/// Returns the two panel icons and each skip row's icons to the pool before the rows are
	/// destroyed, then switches off all panels and colliders and deactivates the root.
	/// </summary>
	public void DisabledAchievementClearPopUp()
	{
		if (ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			// Nulling the reference keeps a second call from recycling the same icon again.
			ItemIcon = null;
		}
		if (NextItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(NextItemIcon);
			NextItemIcon = null;
		}
		for (int i = 0; i < SkipScrList.Count; i++)
		{
			GoeAchivementSkipListObject goeAchivementSkipListObject = (GoeAchivementSkipListObject)SkipScrList[i];
			goeAchivementSkipListObject.RecycleItemIcon();
		}
		for (int j = 0; j < Panel.Length; j++)
		{
			Panel[j].enabled = false;
		}
		for (int k = 0; k < bCollider.Length; k++)
		{
			bCollider[k].enabled = false;
		}
		for (int l = 0; l < SKipCollider.Length; l++)
		{
			SKipCollider[l].enabled = false;
		}
		ScrollCollider.enabled = false;
		SkipListPanel.enabled = false;
		if (SkipScrList != null && SkipScrList.Count > 0)
		{
			for (int m = 0; m < SkipScrList.Count; m++)
			{
				GoeAchivementSkipListObject skipListObject = (GoeAchivementSkipListObject)SkipScrList[m];
				UnityEngine.Object.DestroyObject(skipListObject.gameObject);
			}
			SkipScrList.Clear();
		}
		base.gameObject.SetActive(false);
	}

	public void StartAcievementClear()
	{
		// An empty queue goes to ErrorAchievement.
		if (GoeDynamicStatusManager.Instance.ClearAchievementList.Count <= 0)
		{
			ErrorAchievement();
			return;
		}
		// Reset first so a head entry with no table row leaves the ID at 0 and fails the check
		// below; ErrorAchievement then drops that entry and hides the pop-up.
		DrawAcievementID = 0;
		GoeAcievementSalariesClass goeAcievementSalariesClass = (GoeAcievementSalariesClass)GoeDynamicStatusManager.Instance.ClearAchievementList[0];
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		if (tableData.ContainsId(goeAcievementSalariesClass.AcievementID))
		{
			DrawAcievementID = goeAcievementSalariesClass.AcievementID;
			GetItemID = goeAcievementSalariesClass.ItemID;
			Plus10 = goeAcievementSalariesClass.Plus10;
			Type = tableData.GetIntFromId(goeAcievementSalariesClass.AcievementID, "type");
			DType = tableData.GetIntFromId(goeAcievementSalariesClass.AcievementID, "mDisplayType");
		}
		if (DrawAcievementID <= 0 || !tableData.ContainsId(goeAcievementSalariesClass.AcievementID))
		{
			ErrorAchievement();
			return;
		}
		// Both panels are filled before any slide, so the reward panel is ready when the clear
		// panel closes.
		UpdateClearPopUp();
		UpdateSalariesPopUp();
		PopupType = POPUP_TYPE.CLEAR;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_016", 1f, 1f);
		tPosition[0].Play(true);
	}

	/// <summary>
	/// Sets the clear panel title from mQuestInfoTxtID and the body text according to Type.
	/// </summary>
	private void UpdateClearPopUp()
	{
		for (int i = 0; i < SKipCollider.Length; i++)
		{
			SKipCollider[i].enabled = false;
		}
		ClearTitle.text = string.Empty;
		ClearTitle.text = string.Empty;
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		ClearTitle.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(DrawAcievementID, "mQuestInfoTxtID"));
		switch (Type)
		{
		case 1:
			// For type 1 with condition1 equal to 1 the body is a template whose %d gets
			// condition1_num_1; a value of 30 puts "30" in place of %d. A Type outside 1 to 11
			// leaves ClearText with its previous text.
			if (tableData.GetIntFromId(DrawAcievementID, "condition1") == 1)
			{
				string clearText = GoeDataTableManager.Instance.GetText(2002132);
				int conditionNum = tableData.GetIntFromId(DrawAcievementID, "condition1_num_1");
				clearText = clearText.Replace("%d", conditionNum.ToString());
				ClearText.text = clearText;
			}
			else
			{
				ClearText.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(DrawAcievementID, "mAchievementText"));
			}
			break;
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
			ClearText.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(DrawAcievementID, "mAchievementText"));
			break;
		}
	}

	/// <summary>
	/// Fills the reward panel: heading, reward name, next goal, icons, button layout and pending
	/// new-item effects. It needs DrawAcievementID, GetItemID, Plus10, Type and DType set first, as
	/// StartAcievementClear does.
	/// </summary>
	private void UpdateSalariesPopUp()
	{
		for (int i = 0; i < SKipCollider.Length; i++)
		{
			SKipCollider[i].enabled = false;
		}
		// Runs first because rewardVariety and maxRarity feed the extra-reward line and treasure
		// box below.
		CheckMaxRearityAndVariety();
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		switch (DType)
		{
		case 1:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_LEVEL);
			break;
		case 2:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_MEMBER);
			break;
		case 3:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SKILL);
			break;
		case 4:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_STAGE);
			break;
		case 5:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_ITEM_CREATE);
			break;
		case 6:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_MONSTER);
			break;
		case 7:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_COIN_TREASURE);
			break;
		case 8:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_OTHER);
			break;
		case 9:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SEARCH);
			break;
		case 10:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SUPPORTER);
			break;
		case 11:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_CASINO);
			break;
		case 50:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_COLLABO);
			break;
		case 51:
			SalariesTitle.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SEASON);
			break;
		}
		// This %s template is used only for type 1 with condition1 1; salariesText is then reused
		// for the reward templates.
		string salariesText = GoeDataTableManager.Instance.GetText(2002133);
		switch (Type)
		{
		case 1:
			if (tableData.GetIntFromId(DrawAcievementID, "condition1") == 1)
			{
				SalariesTitle.text += salariesText.Replace("%s", GoeDataTableManager.Instance.GetText(2002136));
			}
			else
			{
				SalariesTitle.text += GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(DrawAcievementID, "mQuestInfoTxtID"));
			}
			break;
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
			SalariesTitle.text += GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(DrawAcievementID, "mQuestInfoTxtID"));
			break;
		}
		bool forceID = false;
		SalariesText1.text = string.Empty;
		// With Plus10, CheckNPCMAX may swap the reward item and set forceID; forceID makes
		// GetItemName use the item's own name and the icon use GetItemID instead of item_id_1.
		if (Plus10)
		{
			GetItemID = GoeGenericFunction.Instance.CheckNPCMAX(GetItemID, DrawAcievementID, out forceID);
		}
		GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int category = itemTable.GetIntFromId(GetItemID, "category");
		// Item category picks the reward template: 256 and 257 each have their own, every other
		// category shares one.
		if (category == 256)
		{
			salariesText = GoeDataTableManager.Instance.GetText(2002198);
		}
		else if (category == 257)
		{
			salariesText = GoeDataTableManager.Instance.GetText(2002134);
		}
		else
		{
			salariesText = GoeDataTableManager.Instance.GetText(2002199);
		}
		SalariesText1.text = salariesText.Replace("%s", GetItemName(GetItemID, DrawAcievementID, forceID));
		// Extra rewards add a line counting the others: three item columns give rewardVariety 3
		// and put "2" for %d.
		if (rewardVariety > 1)
		{
			string varietyText = GoeDataTableManager.Instance.GetText(2002166);
			int otherVariety = rewardVariety - 1;
			varietyText = varietyText.Replace("%d", otherVariety.ToString());
			SalariesText1.text += varietyText;
		}
		// Defaults kept when there is no next achievement row: no next icon and a dash.
		NextQuestIcon.enabled = false;
		SalariesText2.text = "-";
		int nextAchievementId = tableData.GetIntFromId(DrawAcievementID, "next");
		if (tableData.ContainsId(nextAchievementId))
		{
			int conditionNum = 0;
			int nextItemId = 0;
			bool forceID2 = false;
			switch (Type)
			{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
				conditionNum = tableData.GetIntFromId(nextAchievementId, "condition1_num_1");
				nextItemId = tableData.GetIntFromId(nextAchievementId, "item_id_1");
				// Unlike the current reward, the next reward always passes through CheckNPCMAX,
				// whatever Plus10 is.
				nextItemId = GoeGenericFunction.Instance.CheckNPCMAX(nextItemId, nextAchievementId, out forceID2);
				// A next goal with condition1 1 shows its count and item name in a template, with
				// category 257 choosing a different one; otherwise the row's mDetailTxtID text is
				// shown.
				if (tableData.GetIntFromId(nextAchievementId, "condition1") == 1)
				{
					int nextCategory = itemTable.GetIntFromId(nextItemId, "category");
					if (nextCategory == 257)
					{
						salariesText = GoeDataTableManager.Instance.GetText(2002200);
					}
					else
					{
						salariesText = GoeDataTableManager.Instance.GetText(2002135);
					}
					salariesText = salariesText.Replace("%d", conditionNum.ToString());
					salariesText = salariesText.Replace("%s", GetItemName(nextItemId, nextAchievementId, forceID2));
					SalariesText2.text = salariesText;
				}
				else
				{
					SalariesText2.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(nextAchievementId, "mDetailTxtID"));
				}
				break;
			}
			// The previous next-goal icon goes back to the pool before a new one may be made, so a
			// refresh leaves no icon outside the pool.
			if (NextItemIcon != null)
			{
				GoeIconPoolManager.Instance.RecycleItemIcon(NextItemIcon);
				NextItemIcon = null;
			}
			// A mIconImageID of "-" means no sprite; a pooled item icon is shown instead, using
			// the CheckNPCMAX result only when it forced the ID.
			if (tableData.GetStringFromId(nextAchievementId, "mIconImageID") != "-")
			{
				NextQuestIcon.enabled = true;
				NextQuestIcon.spriteName = tableData.GetStringFromId(nextAchievementId, "mIconImageID");
			}
			else
			{
				NextQuestIcon.enabled = false;
				int nextIconItemId = tableData.GetIntFromId(nextAchievementId, "item_id_1");
				if (forceID2)
				{
					nextIconItemId = nextItemId;
				}
				NextItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(nextIconItemId, false, false, 0, -1, -1, false, NextItemIconRoot.transform);
				if (NextItemIcon != null)
				{
					NextItemIcon.transform.localScale = Vector3.one;
					NextItemIcon.transform.localPosition = Vector3.zero;
					GoeItemIcon nextIcon = NextItemIcon.GetComponent<GoeItemIcon>();
					nextIcon.DisableZIcon();
					nextIcon.SetDisableAllText();
					nextIcon.DisableMaxSprite();
				}
			}
		}
		// Same choice for the current achievement; treasure boxes appear only alongside an item
		// icon.
		if (tableData.GetStringFromId(DrawAcievementID, "mIconImageID") != "-")
		{
			TreasureBox[0].enabled = false;
			TreasureBox[1].enabled = false;
			if (ItemIcon != null)
			{
				GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			}
			ItemIcon = null;
			QuestIcon.enabled = true;
			QuestIcon.spriteName = tableData.GetStringFromId(DrawAcievementID, "mIconImageID");
		}
		else
		{
			QuestIcon.enabled = false;
			int itemId = tableData.GetIntFromId(DrawAcievementID, "item_id_1");
			if (forceID)
			{
				itemId = GetItemID;
			}
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(itemId, false, false, 0, -1, -1, false, ItemIconRoot.transform);
			if (ItemIcon != null)
			{
				ItemIcon.transform.localScale = Vector3.one;
				ItemIcon.transform.localPosition = Vector3.zero;
				GoeItemIcon icon = ItemIcon.GetComponent<GoeItemIcon>();
				icon.DisableZIcon();
				icon.SetDisableAllText();
				icon.DisableMaxSprite();
			}
			if (rewardVariety > 1)
			{
				TreasureBox[0].enabled = true;
				TreasureBox[1].enabled = true;
				// Sprite suffix is maxRarity + 1 capped at 3: maxRarity 1 gives
				// "ic_treasurebox02", maxRarity 4 gives 5, capped to "ic_treasurebox03".
				int boxRarity = maxRarity + 1;
				if (3 < boxRarity)
				{
					boxRarity = 3;
				}
				TreasureBox[0].spriteName = "ic_treasurebox0" + boxRarity;
				TreasureBox[1].spriteName = "ic_treasurebox0" + boxRarity;
			}
			else
			{
				TreasureBox[0].enabled = false;
				TreasureBox[1].enabled = false;
			}
		}
		// Every button is reactivated first because an earlier refresh may have hidden the third.
		for (int j = 0; j < SalariesButton.Length; j++)
		{
			SalariesButton[j].SetActive(true);
		}
		// With only the displayed entry queued, the third button is hidden and the other two use
		// the two-button layout.
		if (GoeDynamicStatusManager.Instance.ClearAchievementList.Count <= 1)
		{
			SalariesButton[2].SetActive(false);
			for (int k = 0; k < SalariesButton.Length; k++)
			{
				SalariesButton[k].transform.localPosition = NonSkipButtonPos[k];
			}
		}
		else
		{
			for (int l = 0; l < SalariesButton.Length; l++)
			{
				SalariesButton[l].transform.localPosition = AddSkipButtonPos[l];
			}
		}
		// Clear runs on whatever list the field held; when the dictionary has this achievement,
		// the field then refers to its stored list.
		NewGeteffectItemIDList.Clear();
		if (GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog.ContainsKey(DrawAcievementID))
		{
			NewGeteffectItemIDList = GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog[DrawAcievementID];
		}
	}

	/// <summary>
	/// Scans item_id_1, item_id_2 and so on until a column is missing or holds 0. Each nonzero ID
	/// counts toward rewardVariety even if itemdatas lacks it, but only IDs found there can raise
	/// maxRarity. Columns 1 with rank 2, 2 with rank 4 and 3 holding 0 give variety 2 and rarity 4.
	/// </summary>
	private void CheckMaxRearityAndVariety()
	{
		rewardVariety = 0;
		maxRarity = 0;
		int itemId = 0;
		int index = 1;
		string empty = string.Empty;
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
		do
		{
			itemId = 0;
			empty = "item_id_" + index;
			if (tableData.ContainsKey(empty))
			{
				itemId = tableData.GetIntFromId(DrawAcievementID, empty);
				if (itemId == 0)
				{
					break;
				}
				if (itemTable.ContainsId(itemId))
				{
					int rank = itemTable.GetIntFromId(itemId, "rank");
					if (maxRarity < rank)
					{
						maxRarity = rank;
					}
				}
				rewardVariety++;
				index++;
				continue;
			}
			break;
		}
		while (itemId != 0);
	}

	/// <summary>
	/// Returns the achievement's item_list_id text when that is nonzero and forceID is false;
	/// otherwise the item's own name from its text column, or an empty string when the item is
	/// unknown, the column is absent or the text ID is not positive.
	/// </summary>
	private string GetItemName(int id, int acievementId, bool forceID)
	{
		string result = string.Empty;
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		if (!forceID && tableData.GetIntFromId(acievementId, "item_list_id") != 0)
		{
			result = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(acievementId, "item_list_id"));
		}
		else
		{
			GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
			if (itemTable.ContainsId(id))
			{
				int textId = 0;
				if (itemTable.ContainsKey("text"))
				{
					textId = itemTable.GetIntFromId(id, "text");
				}
				if (textId > 0)
				{
					result = GoeDataTableManager.Instance.GetText(textId);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Drops the head queue entry, hides the pop-up and lets the stage controller continue; used
	/// for bad entries and for the reward panel's normal OK.
	/// </summary>
	private void ErrorAchievement()
	{
		GoeDynamicStatusManager.Instance.ClearAchievementList.RemoveAt(0);
		DisabledAchievementClearPopUp();
		sManager.sController.CheckNextStageEffect();
		sManager.MenuPanelController.UpdateParamater();
	}

	/// <summary>
	/// Once the clear panel starts sliding out, waits 0.3 seconds, slides the reward panel in and,
	/// when the displayed achievement has new-item entries, plays the new-item effect on top.
	/// </summary>
	private IEnumerator WaitClearPopUpClose()
	{
		yield return new WaitForSeconds(0.3f);
		PopupType = POPUP_TYPE.SALARIES;
		tPosition[1].Play(true);
		if (NewGeteffectItemIDList.Count > 0)
		{
			GameObject newItemGetObject = UnityEngine.Object.Instantiate(newItemGetPrefab);
			if (newItemGetObject == null)
			{
				// With no effect object the entries are cleared and nothing plays.
				NewGeteffectItemIDList.Clear();
				yield break;
			}
			// Stays true until the effect calls ItemGetPerformEnd, registered below as its finish
			// receiver.
			ItemGetEndPerform = true;
			newItemGetObject.transform.parent = base.transform;
			newItemGetObject.transform.localPosition = new Vector3(0f, 0f, -1500f);
			newItemGetObject.transform.localRotation = Quaternion.identity;
			newItemGetObject.transform.localScale = Vector3.one;
			GoeNewItemGet newItemGetScr = newItemGetObject.GetComponent<GoeNewItemGet>();
			if (newItemGetScr != null)
			{
				newItemGetScr.Rank6OverEfcPosZH = -14f;
				List<GoeItemGetInfo> listNewItemInfo = new List<GoeItemGetInfo>();
				for (int i = 0; i < NewGeteffectItemIDList.Count; i++)
				{
					GoeNewGetEffectfromAchievementClass goeNewGetEffectfromAchievementClass = NewGeteffectItemIDList[i];
					GoeItemGetInfo item = new GoeItemGetInfo(goeNewGetEffectfromAchievementClass.itemID, goeNewGetEffectfromAchievementClass.newFlg);
					listNewItemInfo.Add(item);
				}
				newItemGetScr.Rank6OverEfcPosZH = -10f;
				newItemGetScr.SetFinishEventReceiver(base.gameObject, "ItemGetPerformEnd");
				newItemGetScr.Init(listNewItemInfo, true, true, true);
			}
		}
	}

	/// <summary>
	/// Finish receiver for the new-item effect: clears the flag and drops the displayed
	/// achievement's pending entries.
	/// </summary>
	private void ItemGetPerformEnd()
	{
		ItemGetEndPerform = false;
		GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog.Remove(DrawAcievementID);
	}

	/// <summary>
	/// Slides the reward panel out and 0.3 seconds later either opens the achievements menu or
	/// takes the ErrorAchievement path; both drop the head entry.
	/// </summary>
	private IEnumerator CloseAchievementPopUp(bool isList)
	{
		tPosition[1].Play(false);
		yield return new WaitForSeconds(0.3f);
		if (isList)
		{
			goroAchievementList();
		}
		else
		{
			ErrorAchievement();
		}
	}

	/// <summary>
	/// Drops the head queue entry and the head of the stage manager's task list, returns both
	/// phases to stage select and flags the clear as ended; the pop-up is hidden before the menu
	/// button is tapped.
	/// </summary>
	private void goroAchievementList()
	{
		GoeDynamicStatusManager.Instance.ClearAchievementList.RemoveAt(0);
		sManager.GetTask().RemoveAt(0);
		sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		sManager.PopUpPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		sManager.EndAchievementClear = true;
		DisabledAchievementClearPopUp();
		sManager.sMenuController.TapMenuButton("AchiveMentItem");
	}

	/// <summary>
	/// Slides the reward panel out, resets the list scroll, builds rows for the queue, shows the
	/// skip list and plays one new-item effect for every pending achievement. Queue entries stay;
	/// WaitCloseSkipList empties the queue.
	/// </summary>
	private IEnumerator WaitCloseAchievement()
	{
		tPosition[1].Play(false);
		SkipListPanel.clipRange = new Vector4(0f, 20f, 550f, 390f);
		SkipListRoot.transform.localPosition = new Vector3(0f, 0f, -100f);
		yield return new WaitForSeconds(0.3f);
		GoeTableData adata = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		SkipScrList.Clear();
		int count = 0;
		for (int i = 0; i < GoeDynamicStatusManager.Instance.ClearAchievementList.Count; i++)
		{
			GoeAcievementSalariesClass Class = (GoeAcievementSalariesClass)GoeDynamicStatusManager.Instance.ClearAchievementList[i];
			// Goals with no row in mst_achievements get no list entry, and the row index count
			// advances only for rows actually created, so no gaps are left in the list.
			if (!adata.ContainsId(Class.AcievementID))
			{
				continue;
			}
			GameObject skipListObject = UnityEngine.Object.Instantiate(SkipListObjectPrefab);
			if (skipListObject != null)
			{
				skipListObject.transform.parent = SkipListRoot.transform;
				// Rows are stacked by count, so each added row sits 120 units below the last.
				skipListObject.transform.localPosition = CreatePosision(count);
				skipListObject.transform.localRotation = Quaternion.identity;
				skipListObject.transform.localScale = Vector3.one;
				GoeAchivementSkipListObject goeAchivementSkipListObject = skipListObject.GetComponent<GoeAchivementSkipListObject>();
				goeAchivementSkipListObject.SetAchievementData(Class.AcievementID, Class);
				goeAchivementSkipListObject.DragPanelContents.draggablePanel = DraggablePanel;
				SkipScrList.Add(goeAchivementSkipListObject);
				count++;
			}
		}
		for (int j = 0; j < SKipCollider.Length; j++)
		{
			SKipCollider[j].enabled = true;
		}
		// Counts every queue entry, including any skipped above for lacking a table row; four or
		// more turn scrolling on.
		if (GoeDynamicStatusManager.Instance.ClearAchievementList.Count >= 4)
		{
			ScrollCollider.enabled = true;
			DraggablePanel.enabled = true;
		}
		else
		{
			ScrollCollider.enabled = false;
			DraggablePanel.enabled = false;
		}
		PopupType = POPUP_TYPE.SKIP;
		tPosition[2].Play(true);
		// Items are gathered in NewGetEffectAchievementIDRegistrationOrder, grouped per
		// achievement in registration order; IDs with no dictionary entry add nothing.
		if (GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog.Count > 0)
		{
			GameObject newItemGetObject = UnityEngine.Object.Instantiate(newItemGetPrefab);
			if (newItemGetObject == null)
			{
				NewGeteffectItemIDList.Clear();
				// Returning here skips the three clears at the end, so the pending effect data
				// stays.
				yield break;
			}
			ItemGetEndPerform = true;
			newItemGetObject.transform.parent = base.transform;
			newItemGetObject.transform.localPosition = new Vector3(0f, 0f, -1500f);
			newItemGetObject.transform.localRotation = Quaternion.identity;
			newItemGetObject.transform.localScale = Vector3.one;
			GoeNewItemGet newItemGetScr = newItemGetObject.GetComponent<GoeNewItemGet>();
			if (newItemGetScr != null)
			{
				List<GoeItemGetInfo> listNewItemInfo = new List<GoeItemGetInfo>();
				for (int i = 0; i < GoeDynamicStatusManager.Instance.NewGetEffectAchievementIDRegistrationOrder.Count; i++)
				{
					int key = GoeDynamicStatusManager.Instance.NewGetEffectAchievementIDRegistrationOrder[i];
					if (GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog.ContainsKey(key))
					{
						List<GoeNewGetEffectfromAchievementClass> list = GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog[key];
						for (int j = 0; j < list.Count; j++)
						{
							GoeNewGetEffectfromAchievementClass goeNewGetEffectfromAchievementClass = list[j];
							GoeItemGetInfo item = new GoeItemGetInfo(goeNewGetEffectfromAchievementClass.itemID, goeNewGetEffectfromAchievementClass.newFlg);
							listNewItemInfo.Add(item);
						}
					}
				}
				newItemGetScr.Rank6OverEfcPosZH = -10f;
				newItemGetScr.SetFinishEventReceiver(base.gameObject, "ItemGetPerformEnd");
				newItemGetScr.Init(listNewItemInfo, true, true, true);
			}
		}
		// Cleared once copied into listNewItemInfo, so a later pop-up finds no pending effects for
		// these achievements.
		GoeDynamicStatusManager.Instance.NewGetEffectItemIDListFromAchievementDialog.Clear();
		GoeDynamicStatusManager.Instance.AlreadySetNewGetEffectItemIDList.Clear();
		GoeDynamicStatusManager.Instance.NewGetEffectAchievementIDRegistrationOrder.Clear();
	}

	/// <summary>
	/// Row position for index cnt: y is 150 minus 120 per row, so cnt 2 gives y -90; x and z are
	/// fixed.
	/// </summary>
	private Vector3 CreatePosision(int cnt)
	{
		Vector3 result = new Vector3(-25f, 150f, -50f);
		result.y -= cnt * 120;
		return result;
	}

	/// <summary>
	/// Slides the skip list out, then empties the whole queue, removes every ACHIEVEMENT_CLEAR task
	/// and hides the pop-up.
	/// </summary>
	private IEnumerator WaitCloseSkipList()
	{
		tPosition[2].Play(false);
		yield return new WaitForSeconds(0.3f);
		GoeDynamicStatusManager.Instance.ClearAchievementList.Clear();
		// Removes matches one at a time until IndexOf finds none: tasks ACHIEVEMENT_CLEAR, X,
		// ACHIEVEMENT_CLEAR take two removals and leave X.
		while (true)
		{
			int taskIndex = sManager.GetTask().IndexOf(NorvaLix.STAGE_PHASE.ACHIEVEMENT_CLEAR);
			if (taskIndex == -1)
			{
				break;
			}
			sManager.GetTask().RemoveAt(taskIndex);
		}
		DisabledAchievementClearPopUp();
		// Unlike the single-entry close, this path calls CheckEffectCount rather than
		// CheckNextStageEffect.
		sManager.sController.CheckEffectCount();
		sManager.MenuPanelController.UpdateParamater();
	}

	/// <summary>
	/// Each tap handler acts only when none of the three tweens is enabled, so taps during a slide
	/// are ignored, and then calls SetWaitTapBackKey on the menu controller.
	/// </summary>
	private void TapClearOkButton()
	{
		if (!tPosition[0].enabled && !tPosition[1].enabled && !tPosition[2].enabled)
		{
			// Playing in reverse slides the clear panel out; the coroutine then brings the reward
			// panel in.
			tPosition[0].Play(false);
			StartCoroutine(WaitClearPopUpClose());
			sManager.sMenuController.SetWaitTapBackKey();
		}
	}

	private void TapSalariesOKButton()
	{
		if (!tPosition[0].enabled && !tPosition[1].enabled && !tPosition[2].enabled)
		{
			StartCoroutine(CloseAchievementPopUp(false));
			sManager.sMenuController.SetWaitTapBackKey();
		}
	}

	private void TapSalariewListButton()
	{
		if (!tPosition[0].enabled && !tPosition[1].enabled && !tPosition[2].enabled)
		{
			StartCoroutine(CloseAchievementPopUp(true));
			sManager.sMenuController.SetWaitTapBackKey();
		}
	}

	private void TapSkiptButton()
	{
		if (!tPosition[0].enabled && !tPosition[1].enabled && !tPosition[2].enabled)
		{
			StartCoroutine(WaitCloseAchievement());
			sManager.sMenuController.SetWaitTapBackKey();
		}
	}

	private void TapSkipListOkButton()
	{
		if (!tPosition[0].enabled && !tPosition[1].enabled && !tPosition[2].enabled)
		{
			StartCoroutine(WaitCloseSkipList());
			sManager.sMenuController.SetWaitTapBackKey();
		}
	}

	/// <summary>
	/// Runs the OK action of the panel recorded in PopupType; any state other than CLEAR or
	/// SALARIES acts as the skip list's OK.
	/// </summary>
	public void TapBackKey()
	{
		if (PopupType == POPUP_TYPE.CLEAR)
		{
			TapClearOkButton();
		}
		else if (PopupType == POPUP_TYPE.SALARIES)
		{
			TapSalariesOKButton();
		}
		else
		{
			TapSkipListOkButton();
		}
	}
}
