/*
 * Shows one reward row, either as a quest sprite or as a pooled item icon with the item's name and
 * count. The quest argument picks the mode: "-" means item mode. The item icon is taken from the
 * pool once and reused by later Init calls, then returned to the pool when the row is disabled.
 */
using UnityEngine;

public class GoeAchievementDetailContents : MonoBehaviour
{
	#region インスペクター設定
	[SerializeField]
	private UILabel			labelRewardName;
	[SerializeField]
	private UILabel			labelRewardNum;
	[SerializeField]
	private Transform		iconRoot;
	#endregion インスペクター設定
	#region 定数
	/// <summary>
	/// Holds the pooled icon; it is null until the first item-mode Init and again after OnDisable
	/// recycles it.
	/// </summary>
	private GameObject 		iconObject;	
	public UISprite QuestIcon;
	public UISprite IconBG;
	#endregion 定数
	#region 関数
	public void Init(int id,int num,string quest)
	{
		if (quest != "-")
		{
			IconBG.enabled = false;
			QuestIcon.enabled = true;
			QuestIcon.spriteName = quest;
			
			// In quest mode the icon is only hidden, not recycled, so a later item-mode Init can
			// reuse it.
			if ( iconObject != null )
			{
				iconObject.SetActive ( false );
			}
		}
		else
		{			
			IconBG.enabled = true;
			QuestIcon.enabled = false;
			
			GoeItemIcon myIcon = null;
			
			if (iconObject == null)
			{
				iconObject = GoeIconPoolManager.Instance.CreateItemIcon(id,false,false,-1,-1,-1,false,iconRoot);
				iconObject.transform.localPosition = Vector3.zero;
				iconObject.transform.localScale = Vector3.one;
				myIcon = iconObject.GetComponent<GoeItemIcon>();
			}
			else
			{
				myIcon = iconObject.GetComponent<GoeItemIcon>();
				// A reused icon is re-initialised with the new item ID, so it does not keep
				// showing the previous reward.
				myIcon.Init(id,false,false,-1,-1,-1,false);
				myIcon.changeComit(false);
				
				if ( iconObject != null )
				{
					iconObject.SetActive ( true );
				}
			}
			
			if (myIcon != null)
			{
				// Every overlay is hidden and the collider is turned off, so the icon is
				// display-only and cannot be tapped.
				myIcon.levelLabel.gameObject.SetActive(false);
				
				myIcon.itemNumDraw.gameObject.SetActive(false);
				myIcon.itemNumSplash.gameObject.SetActive(false);
				myIcon.itemNumHold.gameObject.SetActive(false);
				myIcon.itemNumToUse.gameObject.SetActive(false);
				
				myIcon.newSprite.gameObject.SetActive(false);
				myIcon.maxSprite.gameObject.SetActive(false);
				myIcon.endSprite.gameObject.SetActive(false);
				
				myIcon.PointIcon.gameObject.SetActive(false);
				
				myIcon.zIcon.gameObject.SetActive(false);
				
				myIcon.bCollider.enabled = false;
			}
		}
		
		
		// In quest mode, id is used as a text ID for the name rather than as an item ID, and no
		// count is shown.
		if (quest == "-")
		{
			labelRewardName.text = GoeDataTableManager.Instance.GetItemNameFromID(id);
			labelRewardNum.text = "×" + num;
			
			QuestIcon.enabled = false;
		}
		else
		{
			labelRewardName.text = GoeDataTableManager.Instance.GetText(id);
			labelRewardNum.text = string.Empty;
			QuestIcon.enabled = true;
			QuestIcon.spriteName = quest;
		}
		GoeGenericFunction.Instance.AdjustmentTextFontSize(labelRewardName,24.0f,350.0f,15.0f);
	}
	
	void OnDisable()
	{
		// Recycling is skipped when the pool manager instance is null. Clearing the field makes
		// the next item-mode Init create a fresh icon.
		if(iconObject != null && GoeIconPoolManager.Instance != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(iconObject);
			iconObject = null;
		}
	}
	#endregion 関数
}
