/*
 * Drives a dialog where the player picks how many units of one material item to spend on an
 * upgrade, and shows the gauge gain and coin cost as that count changes. InitDialog stores the
 * per-item gauge and gold values, works out the usable cap and marks the dialog visible. The
 * slider, the text input and the All button all funnel into UpdateByUseSozaiNum, which clamps the
 * count and keeps both controls in step. Update then moves the preview gauge toward the chosen
 * total each frame and derives the coin label from the gauge's current position.
 */
using System;

using UnityEngine;

public class GoeUpgradeConfirmUseSozai : MonoBehaviour
{
	public GoeItemIconGUI sozaiItemIcon;
	public UILabel gagePowerToUse;
	public UILabel gageCoinToUse;
	public UILabel currentAndNextGagePower;
	public UILabel currentGoldToUse;
	public UILabel ptLabel;
	public UILabel inputItemNumToUse;
	public UILabel itemNumHold;
	public UILabel itemNumToUse;
	public UILabel itemName;
	
	public UISlider gageSliderForPreview;
	public UISlider gageSlider_BeforeUpgrade;
	public UISlider itemNumToUseSlider;
	public UIInput itemNumToUseInput;
	public UISprite Point2Sprite;
	public TweenPosition tPosition;

	private	int oneItemGageToUse;
	private	long oneItemGoldToUse;
	private	int currentGageNum;
	private	long currentGoldToUseVal;
	private	int nextGageMax;
	private	int holdItemNum;
	
	/// <summary>
	/// Slider range in item counts: a slider value of 1 maps to holdItemNum units, forced to at
	/// least 1 so the divisions by it never use zero.
	/// </summary>
	private int maxSliderSteps;
	/// <summary>
	/// Upper bound on the chosen count: enough units to fill the gauge to nextGageMax, but never
	/// more than are held.
	/// </summary>
	private int maxCanUseItemNum;
	/// <summary>
	/// Cleared while this class writes slider or input values itself, so UpdateByUseSozaiNum and
	/// OnItemNumToNuseSubmit ignore any change those writes raise.
	/// </summary>
	private bool valid = false;
	private int useSozaiNum = 0;
	/// <summary>
	/// Set by InitDialog; until then Update and the count handlers return at once.
	/// </summary>
	private bool visible = false;
	
	// 合成画面を取得するために
	public GoeUpGradeScene UpGradeScene;
	public float increment = 1f;
	
	public void InitDialog(int pItemID, int pItemLevel, int pOneItemGageToUse, long pOneItemGoldToUse, 
		int pHoldItemNum, int pCurrentGageNum, int pNextGageMax, int pUseSozaiNum, long pCurrentGoldToUse, int gageBeforeUpgrade)
	{
		sozaiItemIcon.Init(pItemID, false, false, pItemLevel);
		sozaiItemIcon.changeComit(false);
		oneItemGageToUse = pOneItemGageToUse;
		oneItemGoldToUse = pOneItemGoldToUse;
		holdItemNum = pHoldItemNum;
		currentGageNum = pCurrentGageNum;
		currentGoldToUseVal = pCurrentGoldToUse;
		nextGageMax = pNextGageMax;
		useSozaiNum = pUseSozaiNum;
		
		maxSliderSteps = holdItemNum;
		if (maxSliderSteps <= 0) maxSliderSteps = 1;

		// 使えるアイテムの数
		// プラスパワーアイテムの使用数-=-=-=-=-=-
		maxCanUseItemNum = Mathf.CeilToInt(1f * (nextGageMax - currentGageNum) / oneItemGageToUse);
		// Rounding up lets the last unit overfill the gauge: with gauge 30/100 and 25 per unit,
		// 70/25 = 2.8 becomes 3. A full gauge gives a negative value, clamped to 0, and holding
		// only 2 units caps the result at 2.
		if (maxCanUseItemNum < 0) maxCanUseItemNum = 0;
		if (holdItemNum < maxCanUseItemNum) maxCanUseItemNum = holdItemNum;
		// -=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-
		
		// 名前を描画
		GoeTableData itemDataTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
		itemName.text = GoeDataTableManager.Instance.GetText(itemDataTable.GetIntFromId(pItemID, "text"));
		
		// Must come before the UpdateByUseSozaiNum call at the end, which returns while the dialog
		// is not visible.
		SetVisible(true);
		
		int ItemID = UpGradeScene.GetselectedItemIcon().GetItemID();
		
		// Both gauge sliders are written with valid cleared; Update later moves the preview slider
		// on from this starting value.
		valid = false;
		// ゲージ描画
		gageSliderForPreview.sliderValue = 1f * currentGageNum / pNextGageMax;
		gageSlider_BeforeUpgrade.sliderValue = 1f * gageBeforeUpgrade / pNextGageMax;
		valid = true;
		
		// 獲得力を設定
		gagePowerToUse.text = "+" + pOneItemGageToUse;
		gageCoinToUse.text = oneItemGoldToUse.ToString();
		int category = itemDataTable.GetIntFromId(pItemID, "category");
		
		// Green point colours, the replacement coin text and the animated point marker appear only
		// when this material has the same ID as the item selected in the upgrade scene.
		if(ItemID == pItemID)
		{
			gagePowerToUse.color = new Color(0f/255f, 255f/255f, 0f/255f);
			ptLabel.color = new Color(0f/255f, 255f/255f, 0f/255f);
			gageCoinToUse.color = new Color(255f/255f, 0.7f, 0f/255f);
	        gageCoinToUse.text = GoeDataTableManager.Instance.GetText(2017017);
			Point2Sprite.enabled = true;
			tPosition.enabled = true;
		}
		else
		{
			gagePowerToUse.color = new Color(255f/255f, 0.52f, 0f/255f);
			ptLabel.color = new Color(255f/255f, 0.52f, 0f/255f);
			gageCoinToUse.color = new Color(255f/255f, 0.52f, 0f/255f);
			Point2Sprite.enabled = false;
			tPosition.enabled = false;
		}

		// The labels show the count passed in; the call below then clamps it to maxCanUseItemNum
		// and sets the slider and input to match.
		itemNumToUse.text = "" + useSozaiNum;
		itemNumHold.text = "" + holdItemNum;
		currentGoldToUse.text = "" + currentGoldToUseVal;
		// スライダーを更新
		UpdateByUseSozaiNum(useSozaiNum);
	}

	// 使用数を操作するためのスライダーが動かされたら実行.
	public void OnSliderUseNumberChange(float val)
	{
		// Maps the 0 to 1 slider value back to a count: with 10 held, 0.46 rounds to 5, which is
		// then capped at maxCanUseItemNum.
		if (float.IsNaN(val)) return;
		int UseSozaiNum = Mathf.RoundToInt(val * maxSliderSteps);

		// 最大数を超えないように
		if (UseSozaiNum > maxCanUseItemNum) UseSozaiNum = maxCanUseItemNum;
		UpdateByUseSozaiNum(UseSozaiNum);
	}

	public void OnItemNumToUseInputChanged()
	{
		OnItemNumToNuseSubmit(itemNumToUseInput.text);
	}

	// アイテム使用数の入力.
	public void OnItemNumToNuseSubmit(string inputStr)
	{
		if (!visible) return;
		if (!valid) return;

		int OrdinalInputNum;
		// Non-numeric or negative input is ignored; a number above the cap is clamped by
		// UpdateByUseSozaiNum.
		if (int.TryParse(inputStr, out OrdinalInputNum))
		{
			int InputNum = int.Parse(inputStr);
			if (InputNum >= 0) UpdateByUseSozaiNum(InputNum);
		}
	}

	// 素材アイテムを入力した値に更新.
	private void UpdateByUseSozaiNum(int pUseSozaiNum)
	{
		if (!visible) return;
		if (!valid) return;

		useSozaiNum = pUseSozaiNum;
		if (useSozaiNum > maxCanUseItemNum) useSozaiNum = maxCanUseItemNum;

		// The slider position is the count over maxSliderSteps, clamped to 0 to 1; using 3 of 10
		// held gives 0.3.
		float newSliderVal = 1f * useSozaiNum / maxSliderSteps;
		if (newSliderVal > 1f) newSliderVal = 1f;
		if (newSliderVal < 0f) newSliderVal = 0f;
		valid = false;
		itemNumToUseSlider.sliderValue = newSliderVal;
		itemNumToUseInput.text = "" + useSozaiNum;
		valid = true;
		itemNumToUse.text = "" + useSozaiNum;
	}

	// すべて
	public void OnClick_AllBtn()
	{
		// Picks the largest allowed count, which is already limited by both holdings and the room
		// left in the gauge.
		UpdateByUseSozaiNum(maxCanUseItemNum);
	}
	
	private void Update()
	{
		if (!visible) return;

		// The target gauge is the starting gauge plus the chosen units' gain, capped at
		// nextGageMax for the slider; the uncapped sum still chooses the coin branch below.
		int currentGageOfSlider = currentGageNum + useSozaiNum * oneItemGageToUse;
		int currentGageOfSliderContainCeil = currentGageOfSlider;
		if (currentGageOfSliderContainCeil > nextGageMax) currentGageOfSliderContainCeil = nextGageMax;
		float destSliderVal = 1f * currentGageOfSliderContainCeil / nextGageMax;

		// コイン
		float destCoinVal = useSozaiNum * oneItemGoldToUse + currentGoldToUseVal;

		// Stops once both the gauge and the coin label match their targets; this parse needs the
		// coin label to hold a plain integer.
		if (destSliderVal == gageSliderForPreview.sliderValue && destCoinVal == int.Parse(currentGoldToUse.text)) return;

		// Moves the preview gauge toward the target by increment slider units per second, snapping
		// to it when the remaining gap is smaller than one step.
		int differenceSign = (destSliderVal > gageSliderForPreview.sliderValue) ? 1 : -1;
		valid = false;
		// 現在は1秒に1.
		float add = increment * differenceSign * Time.deltaTime;
		if (Math.Abs(destSliderVal - gageSliderForPreview.sliderValue) < Math.Abs(add))
		{
			gageSliderForPreview.sliderValue = destSliderVal;
		}
		else
		{
			gageSliderForPreview.sliderValue += add;
		}
		valid = true;
		// Converts the current slider position back into units of material above the starting
		// gauge, so the power and coin labels follow the animation.
		float currentGageFloat = (1f * gageSliderForPreview.sliderValue * nextGageMax - currentGageNum) / oneItemGageToUse;
		currentAndNextGagePower.text
			= "[FF8600]"
			+ Mathf.RoundToInt(currentGageNum + currentGageFloat * oneItemGageToUse)
			+ "[-]/"
			+ nextGageMax;

		// When the gauge is not overfilled, the coin grows by one item's gold per unit of gauge
		// travelled, clamped between 0 and the full cost.
		if (currentGageOfSlider <= nextGageMax)
		{
			long showCoin = currentGoldToUseVal + Mathf.RoundToInt(currentGageFloat * oneItemGoldToUse);
			if (showCoin < 0) showCoin = 0;
			if (showCoin > currentGoldToUseVal + useSozaiNum * oneItemGoldToUse) showCoin = currentGoldToUseVal + useSozaiNum * oneItemGoldToUse;
			currentGoldToUse.text = "" + showCoin.ToString();
		}
		else if (nextGageMax - currentGageNum <= 0)
		{
			// 1/0 error. 基本的に入る事はない。
			currentGoldToUse.text = "" + (currentGoldToUseVal + useSozaiNum * oneItemGoldToUse);
		}
		else
		{
			// When the chosen units overfill the gauge, the slider stops at full, so the gold is
			// scaled up. With gauge 30/100, 25 per unit, 10 gold per unit and 3 units, the ratio
			// is 75/70, and a full slider gives 2.8 × 10 × 75/70 = 30, the whole cost.
			float ratioOfGageToUse = (1f * useSozaiNum * oneItemGageToUse) / (nextGageMax - currentGageNum);
			long showCoin = currentGoldToUseVal + Mathf.RoundToInt(currentGageFloat * oneItemGoldToUse * ratioOfGageToUse);
			if (showCoin < 0) showCoin = 0;
			if (showCoin > currentGoldToUseVal + useSozaiNum * oneItemGoldToUse) showCoin = currentGoldToUseVal + useSozaiNum * oneItemGoldToUse;
			currentGoldToUse.text = "" + showCoin.ToString();
		}
	}
	
	private void SetVisible(bool pIsVisible) 
	{ 
		visible = pIsVisible ; 
	}
}
