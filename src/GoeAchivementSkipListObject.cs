/*
 * Fills one achievement row from the achievements table: a category label chosen by mDisplayType,
 * then the quest text chosen by type. It shows either a named sprite or a pooled item icon built
 * from the entry's first reward item. RecycleItemIcon returns that pooled icon to the pool.
 */
using UnityEngine;
using P31RestKit;

public class GoeAchivementSkipListObject : MonoBehaviour
{
	/// <summary>
	/// Text IDs for the category labels, one for each mDisplayType value handled below.
	/// </summary>
	public const int ID_TYPE_LEVEL = 2002167 ;
	public const int ID_TYPE_MEMBER = 2002168 ;
	public const int ID_TYPE_SKILL = 2002169 ;
	public const int ID_TYPE_STAGE = 2002170 ;
	public const int ID_TYPE_ITEM_CREATE = 2002171 ;
	public const int ID_TYPE_MONSTER = 2002172 ;
	public const int ID_TYPE_COIN_TREASURE = 2002173 ;
	public const int ID_TYPE_OTHER = 2002174 ;
	public const int ID_TYPE_SEARCH = 2002192;
	public const int ID_TYPE_SUPPORTER = 2002193;
	public const int ID_TYPE_CASINO = 2002197;
	public const int ID_TYPE_COLLABO = 2002207;
	public const int ID_TYPE_SEASON = 2002208;

	public UILabel Text;
	public UISprite QuestIcon;
	public GameObject IconRoot;

	private GameObject ItemIcon;
	public UIDragPanelContents DragPanelContents;

	public void SetAchievementData(int acievementId, GoeAcievementSalariesClass Class){

		GoeTableData tableData;
		tableData = GoeDataTableManager.Instance.GetTableData("mst_achievements");

		int achievementsType = tableData.GetIntFromId(acievementId, "type");
		int displayType = tableData.GetIntFromId(acievementId, "mDisplayType");
		// A displayType with no case here leaves Text.text as it was, and the quest text is then
		// appended to it.
		switch(displayType){
		case 1:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_LEVEL);
			break;
		case 2:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_MEMBER);
			break;
		case 3:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SKILL);
			break;
		case 4:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_STAGE);
			break;
		case 5:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_ITEM_CREATE);
			break;
		case 6:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_MONSTER);
			break;
		case 7:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_COIN_TREASURE);
			break;
		case 8:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_OTHER);
			break;
		case 9:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SEARCH);
			break;
		case 10:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SUPPORTER);
			break;
		case 11:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_CASINO);
			break;
		case 50:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_COLLABO);
			break;
		case 51:
			Text.text = GoeDataTableManager.Instance.GetText(ID_TYPE_SEASON);
			break;
		}

		string QuestText = GoeDataTableManager.Instance.GetText(2002133);
		switch(achievementsType){
		case 1://条件値クリア
			// Type 1 with condition1 equal to 1 fills the %s of the shared template text; every
			// other type 1 entry uses its own mQuestInfoTxtID text.
			if(tableData.GetIntFromId(acievementId, "condition1") == 1){
				Text.text += QuestText.Replace("%s",GoeDataTableManager.Instance.GetText(2002136));
			} else{
				Text.text += GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(acievementId, "mQuestInfoTxtID"));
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
			Text.text += GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(acievementId, "mQuestInfoTxtID"));
			break;
		}
		// 実績フレーム
		// 画像
		if(tableData.GetStringFromId(acievementId, "mIconImageID") != "-"){
			QuestIcon.enabled = true;
			QuestIcon.spriteName = tableData.GetStringFromId(acievementId, "mIconImageID");
		} else{
			QuestIcon.enabled = false;
			bool item9 = false;
			int createItemId = tableData.GetIntFromId(acievementId, "item_id_1");

			// When Class.Plus10 is set, the item ID is first passed through CheckNPCMAX, which may
			// replace it.
			if(Class.Plus10){
				createItemId = GoeGenericFunction.Instance.CheckNPCMAX(createItemId, acievementId, out item9);
			}
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(
				createItemId, 
				false,
				false,
				0,
				-1,
				-1,
				false,
				IconRoot.transform
				);
			// Only if the pool returned an icon are its extra markers and texts turned off.
			if(ItemIcon != null)
			{
				ItemIcon.transform.localScale = Vector3.one;
				ItemIcon.transform.localPosition = Vector3.zero;
				GoeItemIcon itemIconClass = ItemIcon.GetComponent<GoeItemIcon>();
				itemIconClass.DisableZIcon();
				itemIconClass.SetDisableAllText();
				itemIconClass.DisableMaxSprite();
			}
		}
	}
	/// <summary>
	/// Returns the icon to the pool and clears the field, so a second call does nothing.
	/// </summary>
	public void RecycleItemIcon(){
		if(ItemIcon != null){
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			ItemIcon = null;
		}
	}
}
