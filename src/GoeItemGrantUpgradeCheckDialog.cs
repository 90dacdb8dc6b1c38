/*
 * Confirmation dialog that grants pooled experience to one item and applies the server's result.
 * SetDialogInfo stores the item, works out the grant amount and, if asked, shows the dialog.
 * PostItemGrantAPI sends the grant and pool arrays to the server, and FinItemGrantPost saves the
 * returned gold and item state, refreshes the item list and achievements, then starts the grant
 * effect. If the dialog was shown, the effect waits until the dialog's tween has finished closing.
 */
using UnityEngine;


public class GoeItemGrantUpgradeCheckDialog : MonoBehaviour {
    public TweenPosition DialogTween;

    public GoeItemEquipChange EquipChange;
    public GoeItemConfirmationDialog ConfimationDialog;

    public UILabel Text;
    public UICheckbox NotificationCheck;

    private int SelectItemID = 0;
    private int grantEXP = 0;
    private GoeInventoryInfo ItemInfo;
    /// <summary>
    /// Whether SetDialogInfo showed the dialog; decides in FinItemGrantPost whether the effect
    /// waits for the close tween.
    /// </summary>
    private bool DrawDialog;

    public bool DrawUpGradeEffect;
    public bool DrawItemGrantUpgradeCheckDialog;

    void Awake()
    {
        // The checkbox is the inverse of the stored confirmation option. TapNoticeCheckButton
        // writes it back the same inverted way.
        if (GoeOptionSettings.Instance.GetExpGrantConfirmation())
        {
            NotificationCheck.isChecked = false;
        }
        else
        {
            NotificationCheck.isChecked = true;
        }
    }

	/// <summary>
	/// The grant amount is worked out even when _draw is false, so a post without the dialog still
	/// sends the right value.
	/// </summary>
	public void SetDialogInfo( int _id, bool _draw ) 
    {
        SelectItemID = _id;
        DrawDialog = _draw;
        UpdateDialogInfo();
        if( _draw == false )
        {
            return;
        }

        EquipChange.EquipScene.ItemUpGrade.MaterialSetDialog.UpdateThirdMask(true);

        DrawItemGrantUpgradeCheckDialog = true;
        DialogTween.Play(true);
    }

    void UpdateDialogInfo()
    {
        GoeTableData tData = GoeDataTableManager.Instance.GetTableData("itemdatas");
        ItemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);

        string itemName = GoeDataTableManager.Instance.GetText(tData.GetIntFromId(SelectItemID, "text"));

        Text.text = GoeDataTableManager.Instance.GetText(2017153).Replace("%s", itemName);

        // Grant is the smaller of the pool and the EXP still needed for the next level. Example:
        // expball_lv3 = 500 and itemExp 320 means 180 is needed, so a pool of 100 grants 100 and a
        // pool of 400 grants 180.
        int _levelExp = tData.GetIntFromId(SelectItemID, "expball_lv" + ItemInfo.itemLevel.ToString());
        int _getNextEXP = _levelExp - ItemInfo.itemExp;
        int _haveEXP = ConfimationDialog.GetHavePoolExpVal();
        
        if (_haveEXP >= _getNextEXP)
        {
            grantEXP = _getNextEXP;
        }
        else
        {
            grantEXP = _haveEXP;
        }
    }
    #region GRANT POST

    /// <summary>
    /// Does nothing on any error code. On success the effect still starts even if the result data
    /// is missing or invalid, but then nothing is saved.
    /// </summary>
    private void FinItemGrantPost(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            if (GoeDynamicStatusManager.Instance.upgradeResultData != null && GoeDynamicStatusManager.Instance.upgradeResultData.IsValid())
            {
                SaveUpgradeResultData();

                EquipChange.CreateItemList();

                CheckMasterItemAchievement();

                GoeDynamicStatusManager.Instance.GaveExperienceValueFlag = true;
            }

            if (DrawDialog)
            {
                StartCoroutine(WaitCloseDialogForStartGrantEffect());
            }
            else
            {
                ConfimationDialog.StartEffectGrant();
            }
        }
    }

    private void SaveUpgradeResultData()
    {
        UpgradeResultData data = GoeDynamicStatusManager.Instance.upgradeResultData;

        GoeUserStatusManager.Instance.SaveGold(data.after_gold);

        // The indexer requires the selected item to be in the inventory dictionary. The changed
        // info is written back through SetItemInfo.
        GoeInventoryInfo item = GoeUserStatusManager.Instance.InventoryInfoDict[SelectItemID];
        item.itemLevel = data.refining_item_level;
        item.itemGage = data.refining_item_gage;
        item.itemMaster = data.refining_item_master_flag;
        item.itemExp = data.refining_item_exp;

        GoeUserStatusManager.Instance.SetItemInfo(SelectItemID, item);
    }

	System.Collections.IEnumerator WaitCloseDialogForStartGrantEffect()
	{
        // Polls once per frame until the close tween disables itself, so the effect and
        // deactivation come after the dialog is fully hidden.
        while (DialogTween.enabled)
        {
            yield return new WaitForEndOfFrame();
        }
        ConfimationDialog.StartEffectGrant();
        EquipChange.EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_CONFIRMATION_CHECK);
    }

	/// <summary>
	/// Rechecks the mastered-item count and the user level against quest conditions, then asks for
	/// the quest list to be refreshed.
	/// </summary>
	void CheckMasterItemAchievement()
	{
	    int _confirmationValue = GoeUserStatusManager.Instance.GetAllItemMasterCount();
        GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(GoeQuestAchievementManagerParamater.QuestAchievementCondition.ItemMaxTimes,
                                                                                     _confirmationValue,
                                                                                     GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        _confirmationValue = GoeUserStatusManager.Instance.GetLevel();
        GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition (GoeQuestAchievementManagerParamater.QuestAchievementCondition.UserLevel, _confirmationValue,
            GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(null);
	}

    /// <summary>
    /// Each array has four slots by item category. Only the selected item's category slot gets the
    /// grant, and the same amount is taken from that slot of the pool copy, so the pool array sent
    /// is the pool after the grant.
    /// </summary>
    public void PostItemGrantAPI()
    {
        DrawUpGradeEffect = true;

        int[] haveEXPFromPool = GoeGenericFunction.Instance.SetDataListForInt(GoeUserStatusManager.Instance.GetPoolEXP());
        int[] grantExp = new int[4];

        switch (EquipChange.GetItemCategory())
        {
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				grantExp[0] = grantEXP;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				grantExp[1] = grantEXP;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				grantExp[2] = grantEXP;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				grantExp[3] = grantEXP;
				break;
        }

        switch (EquipChange.GetItemCategory())
        {
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				haveEXPFromPool[0] -= grantEXP;
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				haveEXPFromPool[1] -= grantEXP;
                break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				haveEXPFromPool[2] -= grantEXP;
                break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				haveEXPFromPool[3] -= grantEXP;
                break;
        }

        CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinItemGrantPost);
		
	    GalreBexVariable.Instance.GetUpgradeResultData( 2,
		                                                 0,
		                                                 GoeUserStatusManager.Instance.GetGold(),
		                                                 SelectItemID,
		                                                 string.Empty,
		                                                 GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM,
		                                                 grantExp,
		                                                 haveEXPFromPool,
		                                                 EquipChange.EquipScene.CurrentEquipWeaponID,
		                                                 callback);
    }
    #endregion

    /// <summary>
    /// Closes before posting, so by the time the response arrives the close tween is usually
    /// running and the effect waits for it.
    /// </summary>
    private void TapOkButton()
    {
        CloseDialog();
        PostItemGrantAPI();
    }

    public void TapCancelButton()
    {
        CloseDialog();
    }

    void TapNoticeCheckButton()
    {
        if (NotificationCheck.isChecked)
        {
            GoeOptionSettings.Instance.SetExpGrantConfirmation(false);
        }
        else
        {
            GoeOptionSettings.Instance.SetExpGrantConfirmation(true);
        }
    }

    /// <summary>
    /// Ignored while the tween is still playing, so a tap during opening or closing does not
    /// reverse the animation.
    /// </summary>
    public void CloseDialog()
    {
        if (DialogTween.enabled)
        {
            return;
        }
        EquipChange.EquipScene.StartWaitBackEffectOther();
        
        DrawItemGrantUpgradeCheckDialog = false;
		
        EquipChange.EquipScene.ItemUpGrade.MaterialSetDialog.UpdateThirdMask(false);
        
        DialogTween.Play(false);
    }

    /// <summary>
    /// Hides the confirmation-check object at once without playing the close tween.
    /// </summary>
    private void CloseCheckDialog()
    {
        EquipChange.EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_CONFIRMATION_CHECK);
    }
    
    /// <summary>
    /// Amount set by the last SetDialogInfo.
    /// </summary>
    public int GetgrantEXP()
    {
        return grantEXP;
    }
}
