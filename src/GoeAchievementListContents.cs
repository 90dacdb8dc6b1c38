/*
 * Displays one achievement row (reward name, condition text, clear state, icon, treasure-box
 * marker and new badge) and forwards taps to whichever list owns it. A row is owned either by the
 * achievement list window, set through SetAchievementData, or by a stage list, set through
 * SetParentObject. isSceneAchievement decides which owner the click and press handlers use.
 * Opening a row by tap records its achievement as checked, so the new badge stays hidden on later
 * setups.
 */
using UnityEngine;
public class GoeAchievementListContents : MonoBehaviour
{
	private const string BG_CLEARED = "fr_qtpanel_bg_clear01";
	private const string BG_NOT_YET = "fr_qtpanel_bg_normal01";
	private const string NAME_TR_BOX = "ic_treasurebox0";
	private const int TEXT_ID_CONDITION = 2018003;
	private const int TEXT_ID_TYPE_LEVEL = 2018020;
	
	public AchievementListContents myData;
	[SerializeField] private UILabel labelRewardName =null;
	[SerializeField] private UILabel labelRewardNum =null;
	[SerializeField] private UILabel labelCondition =null;
	[SerializeField] private UILabel labelConditionBase =null;
	
	[SerializeField] private UISprite iconSprite =null;
	[SerializeField] private Transform iconRoot =null;

	
	[SerializeField] private UISprite spriteIconClear =null;
	[SerializeField] private UISprite spriteBG =null;

	[SerializeField] private UISprite spriteIconTreasureBox =null;
	[SerializeField] private UISprite spriteIconTreasureBox2 =null;
	
	private GameObject iconObject = null;

	public GoeAchievementListWindow parentObject;

	public GoeAchievementWithStageList parentObject2;

	public UISprite QuestIcon;
	public UISprite IconBG;
	public UISprite New;
	public UISprite SubIcon;


	private bool isSceneAchievement = true;

	/// <summary>
	/// Must be called after SetAchievementData, because that method sets the owner back to the
	/// achievement window and would undo this.
	/// </summary>
	public void SetParentObject(GoeAchievementWithStageList parentObj) {
		parentObject = null;
		parentObject2 = parentObj;
		isSceneAchievement = false;
	}

	public void SetAchievementData(AchievementListContents contents) {
		SetAchievementData(contents, null);
	}
	/// <summary>
	/// Also resets the owner to the achievement window. With a null parentObj, passed by the
	/// one-argument overload, the row ignores taps and presses.
	/// </summary>
	public void SetAchievementData(AchievementListContents contents, GoeAchievementListWindow parentObj) {
		if(contents == null) {
			return;
		}
		parentObject = parentObj;
		parentObject2 = null;
		myData = contents;
		isSceneAchievement = true;

		// アイコンセットアップ
		InitIcon();

		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mst_achievements");

		
		// A Level achievement with condition type 1 formats the TEXT_ID_TYPE_LEVEL text with
		// conditionNum1. The other listed types use the text named by the row's mQuestInfoTxtID,
		// and a type not listed keeps whatever conditionText it already had.
		switch(myData.achievementType) {
			case NorvaLix.AchievementType.Level:
				if ( myData.conditionType == 1) {
					string tmpcon2 = GoeDataTableManager.Instance.GetText(TEXT_ID_TYPE_LEVEL);
					myData.conditionText = string.Format(tmpcon2, myData.conditionNum1);
				} else {
					myData.conditionText = GoeDataTableManager.Instance.GetText(tdata.GetIntFromIndex(myData.myRecordIndex, "mQuestInfoTxtID"));
				}
				break;
			case NorvaLix.AchievementType.Member:
			case NorvaLix.AchievementType.Skill:
			case NorvaLix.AchievementType.Stage:
			case NorvaLix.AchievementType.ItemCreate:
            case NorvaLix.AchievementType.Monster:
			case NorvaLix.AchievementType.CoinTreasure:
			case NorvaLix.AchievementType.Other:
			case NorvaLix.AchievementType.Search:
			case NorvaLix.AchievementType.Supporter:
			case NorvaLix.AchievementType.Casino:
				myData.conditionText = GoeDataTableManager.Instance.GetText(tdata.GetIntFromIndex(myData.myRecordIndex, "mQuestInfoTxtID"));
				break;
		}
		if (labelConditionBase != null) {
			labelConditionBase.text = GoeDataTableManager.Instance.GetText(TEXT_ID_CONDITION);
		}
		
		labelRewardName.text = myData.rewardItemName;
		GoeGenericFunction.Instance.AdjustmentTextFontSize(labelRewardName, 26f, 360f, 15f);
		// The reward count label is always hidden here, so rewardNum is not shown.
		labelRewardNum.gameObject.SetActive(false);

		labelCondition.text = myData.conditionText;
		
		if (myData.isCleared) {
			spriteIconClear.gameObject.SetActive(true);
			spriteBG.spriteName = BG_CLEARED;
		} else {
			spriteIconClear.gameObject.SetActive(false);
			spriteBG.spriteName = BG_NOT_YET;
		}

		// 報酬が2つ以上ある場合は「宝箱」アイコンを表示
		if (1 < myData.rewardVariety && spriteIconTreasureBox != null && spriteIconTreasureBox2 != null) {
			spriteIconTreasureBox.gameObject.SetActive(true);
			spriteIconTreasureBox2.gameObject.SetActive(true);

			int tmprareindex = myData.maxRarity + 1;

			// とりあえず虹宝箱まで (最高レアリティが虹) 
			if (3 < tmprareindex) {
				tmprareindex = 3;
			}

			spriteIconTreasureBox.spriteName = NAME_TR_BOX + tmprareindex.ToString();
			spriteIconTreasureBox2.spriteName = NAME_TR_BOX + tmprareindex.ToString();
		} else {
			if (spriteIconTreasureBox != null)
				spriteIconTreasureBox.gameObject.SetActive(false);
			if (spriteIconTreasureBox2 != null)
				spriteIconTreasureBox2.gameObject.SetActive(false);
		}

		if(New != null)
			New.enabled = false;

		// The badge appears only when NewFlg is set and the achievement is neither cleared nor
		// already checked. This matches the checks in CreateAchievementList, except that here any
		// nonzero NewFlg counts, not only a positive one.
		if (myData.NewFlg == 0) {
			return;
		}
		
		if(GoeUserStatusManager.Instance.GetClearAchievementList(myData.ID)) {
			return;
		}
		
		if(GoeUserStatusManager.Instance.GetCheckNewAchievementList (myData.ID)) {
			return;
		}

		if(New != null)
			New.enabled = true;
	}

	public void SetlabelCondition(string str) {
		labelCondition.text = str;
	}

	private void InitIcon() {
		// Any questID other than "-" is used directly as the sprite name. "-" instead draws the
		// first reward item's icon over IconBG, together with its sub icon.
		if(myData.questID != "-")
		{
			IconBG.enabled = false;
			iconSprite.enabled = false;

			QuestIcon.enabled = true;
			QuestIcon.spriteName = myData.questID;
			SubIcon.enabled = false;
		}
		else
		{
			IconBG.enabled = true;
			iconSprite.enabled = true;
			
			GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
			int iconResourceId = tdata.GetIntFromId(myData.firstItemID, "icon");
			GoeIconManager2.Instance.ApplyIcon(iconSprite, iconResourceId);
			
			QuestIcon.enabled = false;
			GoeGenericFunction.Instance.UpdateDressSubParamIcon(myData.firstItemID, SubIcon, 1);
		}
	}
	/// <summary>
	/// Returns without sound or effect when the owner is busy: a missing window or a moving list
	/// scene, a moving stage list, or a failed TapJudgmentCheck. After forwarding the row, it
	/// records the ID as checked once and hides the badge.
	/// </summary>
	public void OnClickListContents() {
		if(isSceneAchievement) {
			if (parentObject == null || parentObject.ListBase.isMoveScene) {
				return;
			}
			if(!parentObject.TapJudgmentCheck())
			{
				return;
			}
			
		}else {
			if(parentObject2.tPosition.enabled)
				return;
			
			if(!parentObject2.TapJudgmentCheck())
			{
				return;
			}
		}
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003",1.0f, 1.0f);
		
		if(isSceneAchievement) {
			parentObject.TapListContents(myData);        
		}else {
			parentObject2.TapListContents(myData);
		}
		
		if(myData.NewFlg >= 1)
		{
			if(!GoeUserStatusManager.Instance.GetCheckNewAchievementList(myData.ID))
			{
				GoeUserStatusManager.Instance.SetCheckNewAchievementList(myData.ID);
			}
		}

		if(New != null)
			New.enabled = false;
	}


	/// <summary>
	/// Forwards a press to the owner's drag area; in window mode a row without an owner does
	/// nothing.
	/// </summary>
	private void PressListContents() {
		if(isSceneAchievement) {
			if (parentObject != null)
				parentObject.PressDragArea();
		}
		else
			parentObject2.PressDragArea();
	}
}
