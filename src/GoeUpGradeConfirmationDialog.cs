/*
 * Shows a confirmation dialog before an upgrade of either an item or a supporter, and passes the
 * answer back to whichever upgrade screen opened it. One pooled icon is created in Awake and
 * refilled by each Set call. isItem records which Set call ran last, and OK, Cancel and Close send
 * true or false to GoeItemUpGrade or GoePetUpGrade accordingly. RecyclingIcon returns the icon to
 * the pool.
 */
using UnityEngine;
using GameDataEditor;
using GameDataEditor.DataDriver;


public class GoeUpGradeConfirmationDialog : MonoBehaviour
{
	public UILabel Text;
	public UILabel CurrentCoin;
	public UILabel Coin;
	public UILabel RankBefore;
	public UILabel RankAfter;
	
	public GameObject ItemIconBase;
	
	private GameObject ItemIcon;
	
	public GoeItemUpGrade ItemUpgrade;
	public GoePetUpGrade PetUpgrade;
	
	public TweenPosition Tween;
	
	private GoeItemIcon ItemIconScr;
	
	public GoeCostOffPopUp CostOffPopUp;
	
	public bool DrawUpGradeConfirmationDialog = false;
	
	/// <summary>
	/// Set by the last Set call, and read when the dialog closes to pick the upgrade that receives
	/// the result.
	/// </summary>
	private bool isItem = true;
	
	void Awake()
	{
		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(10000, false, false, 0, -1, -1, false, ItemIconBase.transform);
		ItemIcon.transform.localPosition = Vector3.zero;
		ItemIcon.transform.localScale = Vector3.one;
		ItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();
	}
	
	public void SetUpGradeConfirmationDialog(int id, long coin, int text, int rare, bool lvup)
	{
		isItem = true;
		
		ItemUpgrade.EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.UPGRADE_CONFIRMATION);
		
		string t = GoeDataTableManager.Instance.GetText(text);
		// The text's %p0 placeholder is filled with the rare value.
		t = t.Replace("%p0", rare.ToString());
		Text.text = t;
		
		// N0 formats with group separators and no decimals, so 1234567 shows as 1,234,567 under an
		// English culture.
		CurrentCoin.text = GoeUserStatusManager.Instance.GetGold().ToString("N0");
		Coin.text = coin.ToString("N0");
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(id);
		RankBefore.text = info.itemLevel.ToString();
		// With lvup, the after rank is one higher, so level 4 shows 4 then 5; otherwise both
		// labels show the current level.
		if(lvup == true)
		{
			RankAfter.text = (info.itemLevel + 1).ToString();
		}
		else
		{
			RankAfter.text = (info.itemLevel).ToString();
		}
		
		ItemIconScr.Init(id, false, false, info.itemLevel, -1, -1, false);
		ItemIconScr.changeComit(false);
		ItemIconScr.DisableMaxSprite();
		ItemIconScr.DisableZIcon();
		
		if(GoeDynamicStatusManager.Instance.ItemUpGradeCostOff == true)
		{
			GoeGenericFunction.Instance.SetCostOffPopUp(id, CostOffPopUp);
		}
		else
		{
			CostOffPopUp.ErasePercent();
		}
		
		DrawUpGradeConfirmationDialog = true;
		Tween.Play(true);
	}
	
	
	public void SetSupporterUpGradeConfirmationDialog(int id, long coin, int text, int rare, int alv)
	{
		isItem = false;
		
		ItemUpgrade.EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.UPGRADE_CONFIRMATION);
		
		string t = GoeDataTableManager.Instance.GetText(text);
		t = t.Replace("%p0", rare.ToString());
		Text.text = t;
		
		CurrentCoin.text = GoeUserStatusManager.Instance.GetGold().ToString("N0");
		Coin.text = coin.ToString("N0");
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(id);
		RankBefore.text = info.itemLevel.ToString();
		// The supporter's after rank comes straight from alv rather than from level + 1, and the
		// icon is initialised with level 0.
		RankAfter.text = (alv).ToString();
		
		ItemIconScr.Init(id, false, false, 0, -1, -1, false);
		ItemIconScr.changeComit(false);
		ItemIconScr.DisableMaxSprite();
		ItemIconScr.DisableZIcon();
		
		if(GoeDynamicStatusManager.Instance.PetUpGradeCostOff == true)
		{
			GoeGenericFunction.Instance.SetCostOffPopUpSupporter(id, CostOffPopUp, GoeDynamicStatusManager.Instance.PetUpGradeCostOff);
		}
		else
		{
			CostOffPopUp.ErasePercent();
		}
		
		DrawUpGradeConfirmationDialog = true;
		Tween.Play(true);
	}
	
	
	public void TapOkButton()
	{
		// The wait check goes through ItemUpgrade even for a supporter, so that reference must be
		// set in both cases.
		if(ItemUpgrade.EquipScene.GetWaitBackEffect() == true)
		{
			return;
		}
		
		DrawUpGradeConfirmationDialog = false;
		Tween.Play(false);
		
		if(isItem == true)
		{
			// OK is the only path that reports true; Cancel and a direct
			// CloseUpGradeConfirmationDialog call both report false.
			ItemUpgrade.FinCheckUpGrade(true);
		}
		else
		{
			PetUpgrade.FinCheckUpGrade(true);
		}
	}
	
	
	public void TapCancelButton()
	{
		if(ItemUpgrade.EquipScene.GetWaitBackEffect() == true)
		{
			return;
		}
		
		CloseUpGradeConfirmationDialog();
	}
	
	
	public void CloseUpGradeConfirmationDialog()
	{
		DrawUpGradeConfirmationDialog = false;
		Tween.Play(false);
		
		if(isItem == true)
		{
			ItemUpgrade.FinCheckUpGrade(false);
		}
		else
		{
			PetUpgrade.FinCheckUpGrade(false);
		}
	}
	
	
	public void RecyclingIcon()
	{
		// The null check and clearing the field make a second call do nothing.
		if(ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			ItemIcon = null;
		}
	}
}
