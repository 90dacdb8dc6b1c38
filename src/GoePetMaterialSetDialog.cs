/*
 * A Unity dialog for choosing how many copies of one material item to spend on upgrading another
 * item. SetMaterialSetDialog opens it: it reads both items' data, works out how many copies can be
 * spent and the coin and gauge points per copy, fills the UI through InitUI, then slides the
 * dialog in. Three inputs change the pending count: the slider, the arrow buttons, and a reel
 * picker opened by TapNumInput that reports back through GetDramReelVal. Each input recomputes the
 * provisional gauge and coin totals and starts two per-frame animations run from Update, one for
 * the orange gauge and one for the counting labels. TapOKButton writes the count back into the
 * item record for PetUpGrade, while cancelling discards it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoePetMaterialSetDialog : MonoBehaviour
{
	public GoeDramReel DramReel;

	public GoeMaskAnimation ma2;

	public GoeMaskAnimation ma3;

	public UILabel ItemName;

	public UILabel PlusPoint;

	public UILabel PlusPointPt;

	public UILabel CostLabel;

	public UILabel UseNumLabel;

	public UILabel HaveNumLabel;

	public UILabel InputLabel;

	public UILabel NeedPointLabel;

	public UILabel TotalCoinLabel;

	public UILabel NeedPt;

	public UILabel PlusPt;

	public UILabel TitlePt;

	public UILabel NeedPointPt;

	public UILabel OKButtonLable;

	public UILabel UpGradeOKLabel;

	public UISprite Pointx2Image;

	public UISprite ThirdMask;

	public UISprite ExpUpImage;

	public BoxCollider ThirdMaskCollider;

	public BoxCollider OKButtonCollider;

	public GoePetUpGrade PetUpGrade;

	public TweenPosition DialogTween;

	public TweenPosition Pointx2Tween;

	public TweenPosition ExpUpTween;

	public TweenPosition GrowthOKBallonTween;

	public UISlider PointGageRed;

	public UISlider PointGageOrange;

	public UISlider PointGageBlue;

	public UISlider ItemNumSetSlider;

	public UIButtonMessage OKButton;

	public UIButtonMessage CancelButton;

	public UIButtonMessage ArrowR;

	public UIButtonMessage ArrowL;

	public UIButtonMessage InputUseNum;

	public BriterenScreenRotationStretch GrowthOKBallonStretch;

	public GoeCostOffPopUp CostOffPopUp;

	public GameObject IconBase;

	public GameObject GrowthOKBallon;

	public bool DrawMaterialSetDialog;

	/// <summary>
	/// Speed of the orange gauge animation in slider units per second, so at 0.3 a full sweep from
	/// 0 to 1 takes about 3.3 seconds.
	/// </summary>
	public float SliderEffectTime = 0.3f;

	public float TextEffectTime = 300f;

	private GameObject ItemIcon;

	private GoeItemIcon ItemIconScr;

	/// <summary>
	/// Set only at the end of SetMaterialSetDialog and cleared by CloseDialog; SetUpdateTextEffect
	/// does nothing while it is false, so calls that arrive before setup is complete never start
	/// the counting effect.
	/// </summary>
	private bool FinInit;

	private bool DrawSliderEffect;

	private bool DrawTextEffect;

	private int SelectItemID;// ここで指定する値は、supporter.idの値ではなくてItemidであることに注意

	private int UpGradeItemID;// ここで指定する値は、supporter.idの値ではなくてItemidであることに注意

	/// <summary>
	/// Count before the latest input; both animations start only when the new count differs from
	/// it.
	/// </summary>
	private int ProvisionalUseNumOld;

	/// <summary>
	/// Pending count, copied into ItemInfo.UseNum only by TapOKButton.
	/// </summary>
	private int ProvisionalUseNum;

	/// <summary>
	/// Gauge points the upgrade target would reach with the pending count, capped at NextLevelGage.
	/// </summary>
	private int ProvisionalGageVal;

	private long ProvisionalTotalCoin;

	/// <summary>
	/// The "exp" value of the target's supporter_data row at its current level, used as the
	/// denominator of every gauge fraction.
	/// </summary>
	private int NextLevelGage;

	/// <summary>
	/// Upper clamp used only by the arrow buttons.
	/// </summary>
	private int MaxCanUseItemNum;

	/// <summary>
	/// Gauge points per copy, doubled by InitUI when the material is the same item as the target.
	/// </summary>
	private int GagePlusPoint;

	private long CostCoin;

	/// <summary>
	/// Count that maps to a full item slider; kept at least 1 so the slider fraction always has a
	/// nonzero scale.
	/// </summary>
	private int maxSliderSteps;

	private int incrementDirection;

	private int TextincrementDirection;

	/// <summary>
	/// Orange gauge animation values, as slider fractions from 0 to 1.
	/// </summary>
	private float StartEffectVal;

	private float EndEffectVal;

	private float NowEffectVal;

	/// <summary>
	/// Counting effect values, in item counts; the current value is fractional while it animates.
	/// </summary>
	private float StartTextEffectVal;

	private float EndTextEffectVal;

	private float NowTextEffectVal;

	private GoeItemClass ItemInfo;

	private GoeInventoryInfo UpGradeItemInfo;

	private bool isExpUp;

	/// <summary>
	/// Counting speed in counts per second, set to 1.5 times the distance, so each run takes about
	/// two thirds of a second whatever its length.
	/// </summary>
	private float TextEffectTimeReal;

	/// <summary>
	/// Copies that can be spent; for items outside category 251 one owned copy is held back.
	/// </summary>
	private int HaveNum;

	/// <summary>
	/// The component starts disabled so Update runs no animation until SetMaterialSetDialog enables
	/// it.
	/// </summary>
	private void Awake()
	{
		this.PointGageRed.sliderValue = 0f;
		this.PointGageOrange.sliderValue = 0f;
		this.ThirdMask.enabled = false;
		this.ThirdMaskCollider.enabled = false;
		this.UpdateThirdMask(false);
		this.PointGageRed.NotRounding = true;
		this.PointGageOrange.NotRounding = true;
		this.ItemNumSetSlider.NotRounding = true;
		this.PointGageBlue.NotRounding = true;
		base.enabled = false;
	}

	/// <summary>
	/// The balloon stretch runs with MATERIAL_SELECT active; if the dialog object is inactive it is
	/// activated for the call and deactivated again afterwards.
	/// </summary>
	public void ChangeScreenRotation()
	{
		bool activatedHere = false;
		if (!base.gameObject.activeSelf)
		{
			activatedHere = true;
			this.PetUpGrade.EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.MATERIAL_SELECT);
		}
		this.GrowthOKBallonStretch.ChangeScreenRotationStretch();
		if (activatedHere)
		{
			this.PetUpGrade.EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.MATERIAL_SELECT);
		}
	}

	/// <summary>
	/// id is the material's item ID and uid the target's. HaveNum and the count must be settled
	/// before InitUI, which prints them and computes totals, and maxSliderSteps before
	/// UpdateMaterialItemSlider, which divides by it. Example: owning 5 of a non-251 item with no
	/// earlier choice gives HaveNum 4, count 1 and slider 0.25.
	/// </summary>
	public void SetMaterialSetDialog(int id, int uid)
	{
		base.enabled = true;
		// Points the slider and buttons at this object so their messages reach the handlers below.
		this.ItemNumSetSlider.eventReceiver = base.gameObject;
		this.OKButton.target = base.gameObject;
		this.CancelButton.target = base.gameObject;
		this.ArrowR.target = base.gameObject;
		this.ArrowL.target = base.gameObject;
		this.InputUseNum.target = base.gameObject;
		if (this.ItemIcon != null)
		{
			this.ItemIcon.SetActive(true);
		}
		this.Pointx2Image.spriteName = "ic_item_pt2bai2";
		this.PetUpGrade.EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.MATERIAL_SELECT);
		this.SelectItemID = id;
		this.UpGradeItemID = uid;
		this.ItemInfo = this.PetUpGrade.GetMaterialItemData(this.SelectItemID);
		this.UpGradeItemInfo = GoeUserStatusManager.Instance.GetItemInfo(this.UpGradeItemID);
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("supporter_data");
		int supporterDataID = GoeDataTableManager.Instance.GetSupporterDataID(uid, this.UpGradeItemInfo.itemLevel);
		this.ProvisionalUseNum = this.ItemInfo.UseNum;
		// A freshly opened dialog proposes at least one item when one can be spent, even if none
		// was chosen before.
		if (this.ProvisionalUseNum <= 0)
		{
			this.ProvisionalUseNum = 1;
		}
		this.NextLevelGage = tableData.GetIntFromId(supporterDataID, "exp");
		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", this.SelectItemID, "category");
		this.HaveNum = this.ItemInfo.itemNum;
		if (category != 251)
		{
			this.HaveNum--;
		}
		// An earlier choice, or the forced 1, is cut back to what can be spent; when itemNum is 0
		// HaveNum becomes -1, and Mathf.Max keeps the count at 0.
		if (this.ProvisionalUseNum > this.HaveNum)
		{
			this.ProvisionalUseNum = Mathf.Max(this.HaveNum, 0);
		}
		this.isExpUp = false;
		// The EXP-up badge is shown only when the patch flag is set and the material's own level-1
		// supporter_data row has an exp_up_val other than 0 or 999.
		if (GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusPatch)
		{
			int supporterDataID2 = GoeDataTableManager.Instance.GetSupporterDataID(this.SelectItemID, 1);
			if (tableData.ContainsId(supporterDataID2) && tableData.ContainsKey("exp_up_val"))
			{
				int expUpVal = tableData.GetIntFromId(supporterDataID2, "exp_up_val");
				if (expUpVal != 0 && expUpVal != 999)
				{
					this.isExpUp = true;
				}
			}
		}
		this.InitUI();
		this.MaxCanUseItemNum = this.HaveNum;
		this.maxSliderSteps = this.HaveNum;
		if (this.maxSliderSteps <= 0)
		{
			this.maxSliderSteps = 1;
		}
		this.UpdateMaterialItemSlider();
		this.UpdateBeforeUpGradeSlider();
		// The orange bar is made visible first, then set to its real fraction at once without
		// animating.
		this.UpdateOrangeBar(true);
		this.UpdateAfterUpGradeSlider(false);
		// The counting effect starts from the current count so the first run after opening begins
		// here.
		this.StartTextEffectVal = this.ProvisionalUseNum;
		this.EndTextEffectVal = this.ProvisionalUseNum;
		this.NowTextEffectVal = this.ProvisionalUseNum;
		this.CostOffPopUp.ErasePercent();
		this.DrawMaterialSetDialog = true;
		this.DialogTween.Play(true);
		// Set last so only input that arrives after setup animates the labels.
		this.FinInit = true;
	}

	/// <summary>
	/// Derives per-copy points and cost, then fills labels, colours, icon, totals, OK button state,
	/// blue bar and balloon from the current count.
	/// </summary>
	public void InitUI()
	{
		this.ItemName.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", this.SelectItemID, "text"));
		this.GagePlusPoint = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", this.SelectItemID, "refining_value");
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("supporter_data");
		int supporterDataID = GoeDataTableManager.Instance.GetSupporterDataID(this.UpGradeItemID, this.UpGradeItemInfo.itemLevel);
		this.CostCoin = tableData.GetIntFromId(supporterDataID, "gold");
		if (GoeDynamicStatusManager.Instance.PetUpGradeCostOff && !GoeDynamicStatusManager.Instance.PetUpGradeCostOffPatch && GoeDynamicStatusManager.Instance.PetUpGradeCostOffVal != 0)
		{
			// Percent discount in integer arithmetic: cost 1000 at 15 off gives 1000 - 15000/100 =
			// 850, and any fractional discount is dropped.
			this.CostCoin -= this.CostCoin * GoeDynamicStatusManager.Instance.PetUpGradeCostOffVal / 100L;
		}
		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", this.SelectItemID, "category");
		// Using the target's own item as material costs nothing and gives double points, shown by
		// green text, the x2 badge and text 2017017 in place of the cost.
		if (this.UpGradeItemID == this.SelectItemID)
		{
			this.CostCoin = 0L;
		}
		if (this.UpGradeItemID == this.SelectItemID)
		{
			this.GagePlusPoint *= 2;
		}
		this.PlusPoint.text = "+" + this.GagePlusPoint.ToString();
		this.CostLabel.text = this.CostCoin.ToString();
		if (this.UpGradeItemID == this.SelectItemID)
		{
			this.PlusPoint.color = new Color(0f, 1f, 0f, 1f);
			this.PlusPointPt.color = new Color(0f, 1f, 0f, 1f);
			this.CostLabel.color = new Color(1f, 0.7f, 0f, 1f);
			this.CostLabel.text = GoeDataTableManager.Instance.GetText(2017017);
			this.Pointx2Image.enabled = true;
			this.Pointx2Tween.enabled = true;
			this.UpdateExpUpImage(false);
		}
		else
		{
			this.PlusPoint.color = new Color(1f, 0.52f, 0f, 1f);
			this.PlusPointPt.color = new Color(1f, 0.52f, 0f, 1f);
			this.CostLabel.color = new Color(1f, 0.52f, 0f, 1f);
			this.Pointx2Image.enabled = false;
			this.Pointx2Tween.enabled = false;
			if (this.isExpUp)
			{
				this.UpdateExpUpImage(true);
			}
			else
			{
				this.UpdateExpUpImage(false);
			}
		}
		// The icon is taken from the pool once under IconBase and reused on later openings;
		// RecyclingIcon returns it and clears the reference so the next opening makes a new one.
		if (this.ItemIcon == null)
		{
			this.ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(this.SelectItemID, false, false, 0, -1, -1, false, this.IconBase.transform);
			this.ItemIcon.transform.localPosition = Vector3.zero;
			this.ItemIcon.transform.localScale = Vector3.one;
			this.ItemIconScr = this.ItemIcon.GetComponent<GoeItemIcon>();
		}
		else
		{
			this.ItemIconScr.Init(this.SelectItemID, false, false, 0, -1, -1, false);
			this.ItemIconScr.changeComit(false);
		}
		this.ItemIconScr.DisableMaxSprite();
		this.ItemIconScr.DisableZIcon();
		this.HaveNumLabel.text = this.HaveNum.ToString();
		this.UseNumLabel.text = this.ProvisionalUseNum.ToString();
		this.InputLabel.text = this.ProvisionalUseNum.ToString();
		this.UpdateProvisionalGageVal();
		// The NGUI colour tag shows the current points in orange before "/" and the required
		// total.
		this.NeedPointLabel.text = "[ff8600]" + this.ProvisionalGageVal + "[-]/" + this.NextLevelGage;
		this.UpdateProvisionalTotalCoin();
		this.TotalCoinLabel.text = this.ProvisionalTotalCoin.ToString();
		// When the total exceeds the player's gold the coin label turns red and OK is disabled.
		if (this.ProvisionalTotalCoin > GoeUserStatusManager.Instance.GetGold())
		{
			this.TotalCoinLabel.color = Color.red;
		}
		else
		{
			this.TotalCoinLabel.color = Color.white;
		}
		if (this.ProvisionalTotalCoin > GoeUserStatusManager.Instance.GetGold())
		{
			this.UpdateOKButton(false);
		}
		else
		{
			this.UpdateOKButton(true);
		}
		this.NeedPt.text = GoeDataTableManager.Instance.GetText(2017006);
		this.PlusPt.text = GoeDataTableManager.Instance.GetText(2017013);
		this.TitlePt.text = GoeDataTableManager.Instance.GetText(2017016);
		this.NeedPointPt.text = GoeDataTableManager.Instance.GetText(2017016);
		this.PlusPoint.transform.localPosition = new Vector3(204f, 206f, -100f);
		this.NeedPointLabel.transform.localPosition = new Vector3(204f, -36f, -100f);
		// At or above the required points the blue bar and the growth balloon are shown.
		if (this.ProvisionalGageVal >= this.NextLevelGage)
		{
			this.UpdateBlueBar(true);
		}
		else
		{
			this.UpdateBlueBar(false);
		}
		if (this.ProvisionalGageVal >= this.NextLevelGage)
		{
			this.UpdateExpUpBallon(true);
		}
		else
		{
			this.UpdateExpUpBallon(false);
		}
		this.UpGradeOKLabel.text = GoeDataTableManager.Instance.GetText(2017116);
	}

	/// <summary>
	/// The red bar shows the gauge before this material from PetUpGrade, clamped to 0 to 1.
	/// </summary>
	private void UpdateBeforeUpGradeSlider()
	{
		float value = 1f * this.PetUpGrade.GetBeforeGagePoint() / this.NextLevelGage;
		if (value > 1f)
		{
			value = 1f;
		}
		if (value < 0f)
		{
			value = 0f;
		}
		this.PointGageRed.sliderValue = value;
	}

	/// <summary>
	/// Slider position is count over maxSliderSteps, so 3 of 4 gives 0.75 and 0 gives 0.
	/// </summary>
	private void UpdateMaterialItemSlider()
	{
		float value = 0f;
		if (this.ProvisionalUseNum != 0)
		{
			value = 1f * this.ProvisionalUseNum / this.maxSliderSteps;
			if (value > 1f)
			{
				value = 1f;
			}
			if (value < 0f)
			{
				value = 0f;
			}
		}
		this.ItemNumSetSlider.sliderValue = value;
	}

	/// <summary>
	/// With amime the orange bar animates from its current value to the new fraction, but only if
	/// the count changed and the fraction differs; without it the bar jumps there. Example: 40 of
	/// 80 points to 70 of 80 moves 0.5 to 0.875, rising.
	/// </summary>
	private void UpdateAfterUpGradeSlider(bool amime)
	{
		float value = 1f * this.ProvisionalGageVal / this.NextLevelGage;
		if (value > 1f)
		{
			value = 1f;
		}
		if (value < 0f)
		{
			value = 0f;
		}
		if (amime)
		{
			this.StartEffectVal = this.PointGageOrange.sliderValue;
			this.EndEffectVal = value;
			this.NowEffectVal = this.StartEffectVal;
			if (this.ProvisionalUseNum != this.ProvisionalUseNumOld && this.EndEffectVal != this.StartEffectVal)
			{
				this.incrementDirection = ((this.EndEffectVal <= this.StartEffectVal) ? -1 : 1);
				this.DrawSliderEffect = true;
			}
		}
		else
		{
			this.PointGageOrange.sliderValue = value;
		}
	}

	/// <summary>
	/// The new run starts from where the labels currently are, so input during an animation
	/// continues from the shown value. Example: 2 to 6 is distance 4, speed 6 per second, about
	/// 0.67 seconds.
	/// </summary>
	private void SetUpdateTextEffect()
	{
		if (this.FinInit)
		{
			this.StartTextEffectVal = this.NowTextEffectVal;
			this.EndTextEffectVal = this.ProvisionalUseNum;
			if (this.ProvisionalUseNum != this.ProvisionalUseNumOld && this.EndTextEffectVal != this.StartTextEffectVal)
			{
				this.TextincrementDirection = ((this.EndTextEffectVal <= this.StartTextEffectVal) ? -1 : 1);
				this.DrawTextEffect = true;
				float distance = 0f;
				if (this.TextincrementDirection == 1)
				{
					distance = this.EndTextEffectVal - this.StartTextEffectVal;
				}
				else
				{
					distance = this.StartTextEffectVal - this.EndTextEffectVal;
				}
				this.TextEffectTimeReal = distance * 1.5f;
			}
		}
	}

	/// <summary>
	/// Starts from PetUpGrade's value for this material and adds points per copy times count.
	/// Example: 40 plus 15 × 3 = 85, capped to 80 when NextLevelGage is 80.
	/// </summary>
	private void UpdateProvisionalGageVal()
	{
		this.ProvisionalGageVal = this.PetUpGrade.GetPlusGageValue(this.SelectItemID);
		this.ProvisionalGageVal += this.GagePlusPoint * this.ProvisionalUseNum;
		if (this.ProvisionalGageVal > this.NextLevelGage)
		{
			this.ProvisionalGageVal = this.NextLevelGage;
		}
	}

	/// <summary>
	/// Same pattern for coins, but without a cap.
	/// </summary>
	private void UpdateProvisionalTotalCoin()
	{
		this.ProvisionalTotalCoin = this.PetUpGrade.GetUseCoin(this.SelectItemID);
		this.ProvisionalTotalCoin += this.CostCoin * this.ProvisionalUseNum;
	}

	/// <summary>
	/// Opens or closes the ma3 mask that sits behind the reel picker.
	/// </summary>
	public void UpdateThirdMask(bool _state)
	{
		if (_state)
		{
			GoeMaskManager.Instance.OpenMask(this.ma3, 0.2f, 0.75f);
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(this.ma3, 0.2f);
		}
	}

	/// <summary>
	/// Maps the slider fraction to a count by rounding val × maxSliderSteps, so 0.6 with 4 steps
	/// gives 2, and the slider then snaps to that count. A NaN value returns with the old count
	/// already recorded. Gauge and coin totals are recomputed before the animations, which read
	/// them. The blue bar is hidden at once when below the target but shown only when the orange
	/// animation arrives.
	/// </summary>
	public void OnSliderUseNumberChange(float val)
	{
		this.ProvisionalUseNumOld = this.ProvisionalUseNum;
		if (float.IsNaN(val))
		{
			return;
		}
		this.ProvisionalUseNum = Mathf.RoundToInt(val * this.maxSliderSteps);
		if (this.ProvisionalUseNum < 0)
		{
			this.ProvisionalUseNum = 0;
		}
		this.UpdateProvisionalGageVal();
		this.UpdateProvisionalTotalCoin();
		this.InputLabel.text = this.ProvisionalUseNum.ToString();
		this.UseNumLabel.text = this.ProvisionalUseNum.ToString();
		this.UpdateAfterUpGradeSlider(true);
		this.SetUpdateTextEffect();
		this.UpdateMaterialItemSlider();
		if (this.ProvisionalGageVal >= this.NextLevelGage)
		{
			this.UpdateExpUpBallon(true);
		}
		else
		{
			this.UpdateExpUpBallon(false);
		}
		if (this.ProvisionalGageVal < this.NextLevelGage)
		{
			this.UpdateBlueBar(false);
		}
	}

	/// <summary>
	/// Callback named in TapNumInput; closes the mask, takes the reel's value and then runs the
	/// same update sequence as the slider.
	/// </summary>
	public void GetDramReelVal()
	{
		this.ProvisionalUseNumOld = this.ProvisionalUseNum;
		this.UpdateThirdMask(false);
		this.ProvisionalUseNum = this.DramReel.GetVal();
		if (this.ProvisionalUseNum < 0)
		{
			this.ProvisionalUseNum = 0;
		}
		this.UpdateProvisionalGageVal();
		this.UpdateProvisionalTotalCoin();
		this.InputLabel.text = this.ProvisionalUseNum.ToString();
		this.UseNumLabel.text = this.ProvisionalUseNum.ToString();
		this.UpdateAfterUpGradeSlider(true);
		this.SetUpdateTextEffect();
		this.UpdateMaterialItemSlider();
		if (this.ProvisionalGageVal >= this.NextLevelGage)
		{
			this.UpdateExpUpBallon(true);
		}
		else
		{
			this.UpdateExpUpBallon(false);
		}
		if (this.ProvisionalGageVal < this.NextLevelGage)
		{
			this.UpdateBlueBar(false);
		}
	}

	/// <summary>
	/// The button's name with "ArrowButton" removed decides the step: "R" adds one and any other
	/// name subtracts one, then the count is clamped to 0 to MaxCanUseItemNum.
	/// </summary>
	public void TapArrowButton(GameObject gameobject)
	{
		this.ProvisionalUseNumOld = this.ProvisionalUseNum;
		string artName = gameobject.name.Replace("ArrowButton", string.Empty);
		if (artName == "R")
		{
			this.ProvisionalUseNum++;
		}
		else
		{
			this.ProvisionalUseNum--;
		}
		if (this.ProvisionalUseNum > this.MaxCanUseItemNum)
		{
			this.ProvisionalUseNum = this.MaxCanUseItemNum;
		}
		if (this.ProvisionalUseNum < 0)
		{
			this.ProvisionalUseNum = 0;
		}
		this.UpdateProvisionalGageVal();
		this.UpdateProvisionalTotalCoin();
		this.InputLabel.text = this.ProvisionalUseNum.ToString();
		this.UseNumLabel.text = this.ProvisionalUseNum.ToString();
		this.UpdateAfterUpGradeSlider(true);
		this.SetUpdateTextEffect();
		this.UpdateMaterialItemSlider();
		if (this.ProvisionalGageVal >= this.NextLevelGage)
		{
			this.UpdateExpUpBallon(true);
		}
		else
		{
			this.UpdateExpUpBallon(false);
		}
		if (this.ProvisionalGageVal < this.NextLevelGage)
		{
			this.UpdateBlueBar(false);
		}
	}

	/// <summary>
	/// Passes HaveNum and the current count to the reel, plus this object and the callback name it
	/// answers with.
	/// </summary>
	public void TapNumInput()
	{
		this.UpdateThirdMask(true);
		this.PetUpGrade.EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.DRAM_REEL);
		this.DramReel.SetDramReel(this.HaveNum, this.ProvisionalUseNum, false, base.gameObject, "GetDramReelVal");
	}

	/// <summary>
	/// Taps are ignored while the scene's back effect is waiting; otherwise the dialog closes and
	/// the pending count is stored in ItemInfo and handed to PetUpGrade.
	/// </summary>
	public void TapOKButton()
	{
		if (this.PetUpGrade.EquipScene.GetWaitBackEffect())
		{
			return;
		}
		this.PetUpGrade.EquipScene.StartWaitBackEffectOther();
		this.CloseDialog();
		this.ItemInfo.UseNum = this.ProvisionalUseNum;
		this.PetUpGrade.SetMaterialItemData(this.ItemInfo);
		this.PetUpGrade.EquipScene.StartWaitBackEffectOther();
	}

	/// <summary>
	/// Cancel closes without touching ItemInfo, so the pending count is discarded.
	/// </summary>
	public void TaoCancelButton()
	{
		if (this.PetUpGrade.EquipScene.GetWaitBackEffect())
		{
			return;
		}
		this.PetUpGrade.EquipScene.StartWaitBackEffectOther();
		this.CloseDialog();
	}

	/// <summary>
	/// Clearing the flags stops both animations at once, even though the component stays enabled
	/// until WaitCloseDialog finishes.
	/// </summary>
	public void CloseDialog()
	{
		this.DrawMaterialSetDialog = false;
		this.FinInit = false;
		this.DrawSliderEffect = false;
		this.DrawTextEffect = false;
		GoeMaskManager.Instance.CloseMask(this.ma2, 0.2f);
		this.DialogTween.Play(false);
		base.StartCoroutine(this.WaitCloseDialog());
	}

	private IEnumerator WaitCloseDialog()
	{
		// Deactivating only after the wait keeps the object active while the closing tween plays.
		yield return new WaitForSeconds(0.302f);
		this.PetUpGrade.EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.MATERIAL_SELECT);
		base.enabled = false;
		if (this.ItemIcon != null)
		{
			this.ItemIcon.SetActive(false);
		}
		yield break;
	}

	public void CloseDramReelDialog()
	{
		base.StartCoroutine(this.WaitCloseDramReelDialog());
	}

	private IEnumerator WaitCloseDramReelDialog()
	{
		yield return new WaitForSeconds(0.32f);
		this.PetUpGrade.EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.DRAM_REEL);
		yield break;
	}

	/// <summary>
	/// Step is rate × direction × frame time, so at 0.3 and 60 frames per second each frame moves
	/// 0.005. Arrival is seen by passing the end in the run's direction, then the value snaps to
	/// the end and the blue bar appears if the gauge is full.
	/// </summary>
	private void UpdateSliderEffect()
	{
		float step = this.SliderEffectTime * this.incrementDirection * Time.deltaTime;
		this.NowEffectVal += step;
		bool arrived = false;
		if (this.StartEffectVal < this.EndEffectVal && this.NowEffectVal >= this.EndEffectVal)
		{
			arrived = true;
		}
		if (this.StartEffectVal > this.EndEffectVal && this.NowEffectVal <= this.EndEffectVal)
		{
			arrived = true;
		}
		if (arrived)
		{
			this.DrawSliderEffect = false;
			this.NowEffectVal = this.EndEffectVal;
			if (this.ProvisionalGageVal >= this.NextLevelGage)
			{
				this.UpdateBlueBar(true);
			}
		}
		this.PointGageOrange.sliderValue = this.NowEffectVal;
	}

	/// <summary>
	/// Gauge and coin labels are rebuilt from the rounded-up animated count, so 2.3 shows the
	/// totals for 3; the coin colour and OK button follow the animated total and match the final
	/// count once it arrives.
	/// </summary>
	private void UpdateTextEffect()
	{
		float step = this.TextEffectTimeReal * this.TextincrementDirection * Time.deltaTime;
		this.NowTextEffectVal += step;
		bool arrived = false;
		if (this.StartTextEffectVal < this.EndTextEffectVal && this.NowTextEffectVal >= this.EndTextEffectVal)
		{
			arrived = true;
		}
		if (this.StartTextEffectVal > this.EndTextEffectVal && this.NowTextEffectVal <= this.EndTextEffectVal)
		{
			arrived = true;
		}
		if (arrived)
		{
			this.DrawTextEffect = false;
			this.NowTextEffectVal = this.EndTextEffectVal;
		}
		int gage = this.PetUpGrade.GetPlusGageValue(this.SelectItemID);
		gage += this.GagePlusPoint * Mathf.CeilToInt(this.NowTextEffectVal);
		if (gage > this.NextLevelGage)
		{
			gage = this.NextLevelGage;
		}
		this.NeedPointLabel.text = "[ff8600]" + gage + "[-]/" + this.NextLevelGage;
		long coin = this.PetUpGrade.GetUseCoin(this.SelectItemID);
		coin += this.CostCoin * Mathf.CeilToInt(this.NowTextEffectVal);
		this.TotalCoinLabel.text = coin.ToString();
		if (coin > GoeUserStatusManager.Instance.GetGold())
		{
			this.TotalCoinLabel.color = Color.red;
		}
		else
		{
			this.TotalCoinLabel.color = Color.white;
		}
		if (coin > GoeUserStatusManager.Instance.GetGold())
		{
			this.UpdateOKButton(false);
		}
		else
		{
			this.UpdateOKButton(true);
		}
	}

	private void UpdateExpUpImage(bool _state)
	{
		this.ExpUpImage.enabled = _state;
		this.ExpUpTween.enabled = _state;
	}

	/// <summary>
	/// Only the PET_UPGRADE scene shows the balloon; the orange bar, blue bar and OK button helpers
	/// below follow the same rule.
	/// </summary>
	public void UpdateExpUpBallon(bool _state)
	{
		if (this.PetUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE)
		{
			return;
		}
		this.GrowthOKBallon.SetActive(_state);
		this.GrowthOKBallonTween.enabled = _state;
	}

	public void UpdateOrangeBar(bool _state)
	{
		if (this.PetUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE)
		{
			return;
		}
		this.PointGageOrange.gameObject.SetActive(_state);
		if (_state)
		{
			this.PointGageOrange.sliderValue = 1f;
		}
	}

	public void UpdateBlueBar(bool _state)
	{
		if (this.PetUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE)
		{
			return;
		}
		this.PointGageBlue.gameObject.SetActive(_state);
		if (_state)
		{
			this.PointGageBlue.sliderValue = 1f;
		}
	}

	/// <summary>
	/// Disabling the collider blocks taps on OK, and the grey label shows that state.
	/// </summary>
	private void UpdateOKButton(bool _state)
	{
		if (this.PetUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE)
		{
			return;
		}
		if (!_state)
		{
			this.OKButtonLable.color = Color.gray;
			this.OKButtonCollider.enabled = false;
		}
		else
		{
			this.OKButtonLable.color = Color.white;
			this.OKButtonCollider.enabled = true;
		}
	}

	public void RecyclingIcon()
	{
		if (this.ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(this.ItemIcon);
			this.ItemIcon = null;
		}
	}

	/// <summary>
	/// Runs only while the component is enabled, which lasts from SetMaterialSetDialog until
	/// WaitCloseDialog ends.
	/// </summary>
	private void Update()
	{
		if (this.DrawSliderEffect)
		{
			this.UpdateSliderEffect();
		}
		if (this.DrawTextEffect)
		{
			this.UpdateTextEffect();
		}
	}
}
