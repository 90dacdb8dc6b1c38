/*
 * Lets the player pick how many copies of one material item to spend on upgrading another item. It
 * also shows the projected gauge gain and coin cost for that count. SetMaterialSetDialog loads the
 * item data and calls InitUI for the per-copy gain and cost, then caps the count and opens the
 * dialog tween. The slider, arrow buttons and number reel each set ProvisionalUseNum, clamp it,
 * recompute gauge and coin totals, and start animations that Update advances each frame. OK writes
 * the count back through ItemUpGrade.SetMaterialItemData while cancel only closes. Both go through
 * CloseDialog, which disables the component after a short coroutine delay.
 */
using UnityEngine;
using System.Collections;

public class GoeMaterialSetDialog : MonoBehaviour
{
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
	public UISlider PointGageRed;
	public UISlider PointGageOrange;
	public UISlider PointGageBlue;
	public UISlider ItemNumSetSlider;

	/// <summary>
	/// Speed of the orange gauge animation in slider units per second, because it is multiplied by
	/// Time.deltaTime; at 0.3 a full-width sweep takes about 3.3 seconds.
	/// </summary>
	public float SliderEffectTime = 0.3f;
	public float TextEffectTime = 300f;

	public UISprite Pointx2Image;
	public UISprite ThirdMask;
	public UISprite ExpUpImage;

	public GoeItemUpGrade ItemUpGrade;
	public GoeDramReel DramReel;
	
	public TweenPosition DialogTween;
	public TweenPosition Pointx2Tween;
	public TweenPosition ExpUpTween;
	public TweenPosition GrowthOKBallonTween;

	GoeItemIcon ItemIconScr;
	public GoeMaskAnimation ma2;
	public GoeMaskAnimation ma3;

	public UIButtonMessage OKButton;
	public UIButtonMessage CancelButton;
	public UIButtonMessage ArrowR;
	public UIButtonMessage ArrowL;
	public UIButtonMessage InputUseNum;

	public GoeCostOffPopUp CostOffPopUp;

	public GameObject IconBase;
	public GameObject GrowthOKBallon;


	public BoxCollider ThirdMaskCollider;
	public BoxCollider OKButtonCollider;

	/// <summary>
	/// Pooled icon made by the first InitUI call and reused on later openings; it is only hidden on
	/// close and goes back to the pool in RecyclingIcon.
	/// </summary>
	GameObject ItemIcon = null;
	
	public bool DrawMaterialSetDialog = false;
	/// <summary>
	/// Stays false until SetMaterialSetDialog finishes and is cleared again by CloseDialog, so
	/// SetUpdateTextEffect starts no count animation outside that window.
	/// </summary>
	private bool FinInit = false;
	private bool DrawSliderEffect = false;
	private bool DrawTextEffect = false;

	int SelectItemID = 0;
	int UpGradeItemID = 0;

	/// <summary>
	/// Count before the latest change; both animations start only when it differs from
	/// ProvisionalUseNum.
	/// </summary>
	int ProvisionalUseNumOld = 0;
	int ProvisionalUseNum = 0;
	/// <summary>
	/// Gauge value projected for ProvisionalUseNum copies, compared against NextLevelGage to colour
	/// labels and show the blue bar and balloon.
	/// </summary>
	int ProvisionalGageVal = 0;
	long ProvisionalTotalCoin = 0L;

	int NextLevelGage = 0;
	/// <summary>
	/// Fewest copies whose gain reaches NextLevelGage, capped by HaveNum and never negative; every
	/// input handler clamps the count to this.
	/// </summary>
	int MaxCanUseItemNum = 0;

	int GagePlusPoint = 0;
	long CostCoin = 0L;

	/// <summary>
	/// Number of slider steps, equal to HaveNum but at least 1 so the slider maths never divides by
	/// zero.
	/// </summary>
	int maxSliderSteps;
	int incrementDirection;
	int TextincrementDirection;
	/// <summary>
	/// Start, end and current values of the orange gauge animation, in slider units from 0 to 1.
	/// </summary>
	float StartEffectVal;
	float EndEffectVal;
	float NowEffectVal;

	float StartTextEffectVal;
	float EndTextEffectVal;
	float NowTextEffectVal;

	GoeItemClass ItemInfo;
	GoeInventoryInfo UpGradeItemInfo;

	/// <summary>
	/// Count-animation speed, set to 1.5 times the distance so any change finishes in about 0.67
	/// seconds.
	/// </summary>
	float TextEffectTimeReal;

	/// <summary>
	/// Copies available to spend: the owned count, minus one for categories that CategoryCheck
	/// accepts.
	/// </summary>
	int HaveNum;

	/// <summary>
	/// Resets the gauges, closes the third mask and turns on NotRounding for all four sliders.
	/// Disabling the component keeps Update idle until SetMaterialSetDialog runs.
	/// </summary>
	void Awake()
	{
		PointGageRed.sliderValue = 0.0f;
		PointGageOrange.sliderValue = 0.0f;
		ThirdMask.enabled = false;
		ThirdMaskCollider.enabled = false;
		UpdateThirdMask( false );
		
		PointGageRed.NotRounding = true;
		PointGageOrange.NotRounding = true;
		PointGageBlue.NotRounding = true;
		ItemNumSetSlider.NotRounding = true;
		
		this.enabled = false;
	}

	public void SetMaterialSetDialog(int id, int uid)
	{
		// Re-enabling lets Update drive the animations while the dialog is open.
		this.enabled = true;

		// Routes slider and button messages to this object so the public handlers below receive
		// them.
		ItemNumSetSlider.eventReceiver = this.gameObject;
		OKButton.target = this.gameObject;
		CancelButton.target = this.gameObject;
		ArrowR.target = this.gameObject;
		ArrowL.target = this.gameObject;
		InputUseNum.target = this.gameObject;

		if(ItemIcon != null)
		{
			ItemIcon.SetActive(true);
		}

		Pointx2Image.spriteName = "ic_item_pt2bai2";

		ItemUpGrade.EquipScene.ActhiveController.SetActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.MATERIAL_SELECT );

		SelectItemID = id;
		UpGradeItemID = uid;

		ItemInfo = ItemUpGrade.GetMaterialItemData( SelectItemID );

		UpGradeItemInfo = GoeUserStatusManager.Instance.GetItemInfo(UpGradeItemID);
		
		// Starts from the count stored on the material last time, with at least one copy
		// preselected.
		ProvisionalUseNum = ItemInfo.UseNum;
		
		if( ProvisionalUseNum <= 0 )
		{
			ProvisionalUseNum = 1;
		}

		NextLevelGage = GoeDataTableManager.Instance.GetIntFromLabel("itemmasters", UpGradeItemID, "gage_lv" + UpGradeItemInfo.itemLevel );

		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category");

		HaveNum = ItemInfo.itemNum;
		if( GoeGenericFunction.Instance.CategoryCheck(category) )
		{
			HaveNum--;
		}

		// InitUI must run before the cap below, because it fills GagePlusPoint and CostCoin.
		InitUI();
	
		int gage = NextLevelGage - ItemUpGrade.GetPlusGageValue(SelectItemID);


		// Copies still needed to fill the gauge, rounded up. For example, NextLevelGage 100 with
		// 40 already added leaves 60; at 25 per copy that is 2.4, which becomes 3.
		MaxCanUseItemNum = Mathf.CeilToInt( gage / (float)GagePlusPoint );

		// The remaining gauge is negative once the gauge is already past the next level, giving a
		// negative result here.
		if( MaxCanUseItemNum < 0 )
		{
			MaxCanUseItemNum = 0;
		}

		if( HaveNum < MaxCanUseItemNum )
		{
			MaxCanUseItemNum = HaveNum;
		}

		// Lowers the preselected count to the cap, and InitUI runs again so the labels show the
		// clamped value.
		if( ProvisionalUseNum > MaxCanUseItemNum )
		{
			ProvisionalUseNum = Mathf.Max( MaxCanUseItemNum, 0 );
			InitUI();
		}

		// スライダーステップ
		maxSliderSteps = HaveNum;
		if( maxSliderSteps <= 0 )
		{
			maxSliderSteps = 1;
		}

		UpdateMaterialItemSlider();

		UpdateBeforeUpGradeSlider();
		UpdateAfterUpGradeSlider( false );

		// The count animation begins from the current count, so the first change animates away
		// from it.
		StartTextEffectVal = ProvisionalUseNum;
		EndTextEffectVal = ProvisionalUseNum;
		NowTextEffectVal = ProvisionalUseNum;


		DrawMaterialSetDialog = true;

		DialogTween.Play(true);

		FinInit = true;

		UpdateExpUpImage( false );

		// Shows the cost-off popup for the upgraded item while a discount is active; otherwise the
		// percentage is erased.
		if( GoeDynamicStatusManager.Instance.ItemUpGradeCostOff )
		{
			GoeGenericFunction.Instance.SetCostOffPopUp( UpGradeItemID, CostOffPopUp );
		}
		else
		{
			CostOffPopUp.ErasePercent();
		}
	}

	// 初期タへル設定
	public void InitUI()
	{
		// アイテム名
		ItemName.text = GoeDataTableManager.Instance.GetText( GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "text") );

		
		// ゲージアップ値
		GagePlusPoint = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "refining_value");

		// 必要コイン
		CostCoin = GoeDataTableManager.Instance.GetIntFromLabel("itemmasters", UpGradeItemID, "price_lv" + UpGradeItemInfo.itemLevel.ToString() );

		// Applies a percentage discount only when the patch flag is off and the rate is non-zero.
		// For example, 1000 coins at 20 gives 1000 - 200 = 800, and the long division truncates
		// any fraction.
		if( GoeDynamicStatusManager.Instance.ItemUpGradeCostOff )
		{
			if( GoeDynamicStatusManager.Instance.ItemUpGradeCostOffPatch == false )
			{
				if( GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM != 0 )
				{
					CostCoin = CostCoin - ( ( CostCoin * GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM ) / 100L );
				}
			}
		}

		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category");

		// Feeding an item into itself costs nothing and doubles the per-copy gain; this overrides
		// any discount above.
		if( UpGradeItemID == SelectItemID )
		{
			CostCoin = 0L;
		}

		// 強化ゲージアップ倍率
		if( UpGradeItemID == SelectItemID )
		{
			GagePlusPoint = GagePlusPoint * 2;;
		}

		// グランドアイテムの場合は0
		if( category == 199 )
		{
			CostCoin = 0L;
		}

		// The cost label is set to the number first, then replaced by a text entry in the
		// same-item branch below.
		PlusPoint.text =  "+" + GagePlusPoint.ToString();
		

		// コスト
		CostLabel.text = CostCoin.ToString();

		// Same-item case: green gain labels and the x2 image and tween; the other branch restores
		// orange and hides them.
		if( UpGradeItemID == SelectItemID )
		{
			PlusPoint.color = new Color( 0.0f, 1.0f, 0.0f, 1.0f );
			PlusPointPt.color = new Color( 0.0f, 1.0f, 0.0f, 1.0f );
			CostLabel.color = new Color( 1.0f, 0.7f, 0.0f, 1.0f );
			CostLabel.text = GoeDataTableManager.Instance.GetText( 2017017 );
			Pointx2Image.enabled = true;
			Pointx2Tween.enabled = true;
		}
		else
		{
			PlusPoint.color = new Color( 1.0f, 0.52f, 0.0f, 1.0f );
			PlusPointPt.color = new Color( 1.0f, 0.52f, 0.0f, 1.0f );
			CostLabel.color = new Color( 1.0f, 0.52f, 0.0f, 1.0f );
			Pointx2Image.enabled = false;
			Pointx2Tween.enabled = false;
		}

		// アイテムアイコン
		if( ItemIcon == null )
		{
			// Pulls an icon from the pool under IconBase the first time; later openings
			// re-initialise the same icon for the new item.
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(SelectItemID, false, false, 0, -1, -1, false, IconBase.transform );
			ItemIcon.transform.localPosition = Vector3.zero;
			ItemIcon.transform.localScale = Vector3.one;
			
			ItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();
		}
		else
		{
			ItemIconScr.Init(SelectItemID, false, false, 0, -1, -1, false);
			ItemIconScr.changeComit( false );
		}

		ItemIconScr.DisableMaxSprite();
		ItemIconScr.DisableZIcon();

		// 所有数
		HaveNumLabel.text = HaveNum.ToString();
		
		// 使用数
		UseNumLabel.text = ProvisionalUseNum.ToString();

		// 入力数
		InputLabel.text = ProvisionalUseNum.ToString();

		// 現在強化状態
		UpdateProvisionalGageVal();

		// The gauge label turns orange once the projected value goes past the next-level total.
		if( ProvisionalGageVal <= NextLevelGage )
		{
			NeedPointLabel.text = "[ffffff]" + ProvisionalGageVal.ToString() + "[-]" + "/" + NextLevelGage.ToString();
		}
		else
		{
			NeedPointLabel.text = "[ff8600]" + ProvisionalGageVal.ToString() + "[-]" + "/" + NextLevelGage.ToString();
		}

		// 必要所持金
		UpdateProvisionalTotalCoin();
		TotalCoinLabel.text = ProvisionalTotalCoin.ToString();

		// A total above current gold turns red and disables OK through UpdateOKButton.
		if(ProvisionalTotalCoin > (GoeUserStatusManager.Instance.GetGold()))
		{
			TotalCoinLabel.color = Color.red;
		}
		else
		{
			TotalCoinLabel.color = Color.white;
		}

		if( ProvisionalTotalCoin > (GoeUserStatusManager.Instance.GetGold()) )
		{
			UpdateOKButton( false );
		}
		else
		{
			UpdateOKButton( true );
		}

		NeedPt.text = GoeDataTableManager.Instance.GetText( 2017006 );
		PlusPt.text = GoeDataTableManager.Instance.GetText( 2017013 );
		TitlePt.text = GoeDataTableManager.Instance.GetText( 2017016 );;
		NeedPointPt.text = GoeDataTableManager.Instance.GetText( 2017016 );;

		// Fixed label positions are reapplied on every InitUI call.
		PlusPoint.transform.localPosition = new Vector3( 204.0f, 206.0f, -100.0f );
		NeedPointLabel.transform.localPosition = new Vector3( 204.0f, -36.0f, -100.0f );

		// A full gauge shows the blue bar and the growth balloon at once, with no animation.
		if( ProvisionalGageVal >= NextLevelGage )
		{
			UpdateBlueBar( true );
		}
		else
		{
			UpdateBlueBar( false );			
		}

		if( ProvisionalGageVal >= NextLevelGage )
		{
			UpdateExpUpBallon( true );
		}
		else
		{
			UpdateExpUpBallon( false );			
		}

		UpGradeOKLabel.text = GoeDataTableManager.Instance.GetText( 2017121 );
	}

	/// <summary>
	/// Slider position is count / steps, clamped to 0..1. For example, 3 of 8 owned gives 0.375,
	/// and a count of 0 gives 0.
	/// </summary>
	void UpdateMaterialItemSlider()
	{
		float num = 0.0f;
		
		if( ProvisionalUseNum != 0 )
		{
			num = ( 1.0f * ProvisionalUseNum ) / ( maxSliderSteps );
			
			if( num > 1.0f )
			{
				num = 1.0f;
			}
			
			if( num < 0.0f )
			{
				num = 0.0f;
			}
		}
		
		ItemNumSetSlider.sliderValue = num;
		
	}

	/// <summary>
	/// The red bar shows the gauge before this material's copies, as a fraction of NextLevelGage
	/// clamped to 0..1.
	/// </summary>
	void UpdateBeforeUpGradeSlider()
	{
		float val = (1.0f * ItemUpGrade.GetBeforeGagePoint())/NextLevelGage;

		if( val > 1.0f )
		{
			val = 1.0f;
		}

		if( val < 0.0f )
		{
			val = 0.0f;
		}

		PointGageRed.sliderValue = val;
	}

	/// <summary>
	/// The orange bar shows the projected gauge. With amime set it animates from the bar's current
	/// position, but only if the count changed and the target differs; otherwise it jumps straight
	/// there.
	/// </summary>
	void UpdateAfterUpGradeSlider( bool amime ) 
	{
		float val = (1.0f * ProvisionalGageVal)/NextLevelGage;

		if( val > 1.0f )
		{
			val = 1.0f;
		}
		
		if( val < 0.0f )
		{
			val = 0.0f;
		}

		if( amime )
		{
			StartEffectVal = PointGageOrange.sliderValue;
			EndEffectVal = val;
			
			NowEffectVal = StartEffectVal;

			if( ProvisionalUseNum != ProvisionalUseNumOld )
			{
				if( EndEffectVal != StartEffectVal )
				{
					incrementDirection = ( EndEffectVal > StartEffectVal ) ? 1 : -1;
					DrawSliderEffect = true;
				}
			}
		}
		else
		{
			PointGageOrange.sliderValue = val;
		}
	}

	/// <summary>
	/// Starts from NowTextEffectVal rather than the old count, so a change mid-animation continues
	/// from the value on screen.
	/// </summary>
	void SetUpdateTextEffect()
	{
		if( FinInit )
		{
			StartTextEffectVal = NowTextEffectVal;
			EndTextEffectVal = ProvisionalUseNum;
			
			if( ProvisionalUseNum != ProvisionalUseNumOld )
			{
				if( EndTextEffectVal != StartTextEffectVal )
				{
					TextincrementDirection = ( EndTextEffectVal > StartTextEffectVal ) ? 1 : -1;
					DrawTextEffect = true;

					float len = 0.0f;
					if( TextincrementDirection == 1 )
					{
						len = EndTextEffectVal - StartTextEffectVal;
					}
					else
					{
						len = StartTextEffectVal - EndTextEffectVal;
					}
					
					TextEffectTimeReal = len * 1.5f;
				}
			}
		}
	}

	/// <summary>
	/// Adds this material's contribution to the value ItemUpGrade reports for it. For example, 40 +
	/// 25 × 3 = 115.
	/// </summary>
	void UpdateProvisionalGageVal()
	{
		ProvisionalGageVal = ItemUpGrade.GetPlusGageValue( SelectItemID );
		ProvisionalGageVal += GagePlusPoint * ProvisionalUseNum;
	}
	
	/// <summary>
	/// Same pattern for coins: reported coin plus CostCoin times the count.
	/// </summary>
	void UpdateProvisionalTotalCoin()
	{
		ProvisionalTotalCoin = ItemUpGrade.GetUseCoin( SelectItemID );
		ProvisionalTotalCoin += CostCoin * ProvisionalUseNum;
	}

	public void UpdateThirdMask( bool _state )
	{
		if( _state )
		{
			// OPEN
			GoeMaskManager.Instance.OpenMask(ma3, 0.2f, 0.75f);
		}
		else
		{
			// CLOSE
			GoeMaskManager.Instance.CloseMask(ma3, 0.2f);
		}
	}

	/// <summary>
	/// The old count is saved before the NaN check, so an ignored NaN event leaves Old equal to the
	/// current count.
	/// </summary>
	public void OnSliderUseNumberChange( float val )
	{
		ProvisionalUseNumOld = ProvisionalUseNum;

		if(float.IsNaN(val)) 
		{
			return;	// 何も行わない
		}

		// Maps slider position to a count by rounding. For example, 0.5 × 8 steps = 4, which is
		// then capped by MaxCanUseItemNum.
		ProvisionalUseNum = Mathf.RoundToInt( val * (maxSliderSteps) );

		if( ProvisionalUseNum > MaxCanUseItemNum )
		{
			ProvisionalUseNum = MaxCanUseItemNum;
		}

		if( ProvisionalUseNum < 0 )
		{
			ProvisionalUseNum = 0;
		}

		UpdateProvisionalGageVal();
		UpdateProvisionalTotalCoin();

		InputLabel.text = ProvisionalUseNum.ToString();
		UseNumLabel.text = ProvisionalUseNum.ToString();

		UpdateAfterUpGradeSlider( true );

		SetUpdateTextEffect();

		// Repositions the slider to match the clamped count, which can be lower than where the
		// user dragged it.
		UpdateMaterialItemSlider();

		if( ProvisionalGageVal >= NextLevelGage )
		{
			UpdateExpUpBallon( true );
		}
		else
		{
			UpdateExpUpBallon( false );			
		}

		// The blue bar is only hidden here; it is shown again when the orange animation ends at a
		// full gauge.
		if( ProvisionalGageVal < NextLevelGage )
		{
			UpdateBlueBar( false );
		}
	}

	/// <summary>
	/// Callback from the drum reel, named as a string in TapNumInput; it closes the mask and then
	/// applies the same clamp-and-refresh steps as the slider handler.
	/// </summary>
	public void GetDramReelVal()
	{
		ProvisionalUseNumOld = ProvisionalUseNum;

		UpdateThirdMask( false );

 		ProvisionalUseNum = DramReel.GetVal();

		if( ProvisionalUseNum > MaxCanUseItemNum )
		{
			ProvisionalUseNum = MaxCanUseItemNum;
		}
		
		if( ProvisionalUseNum < 0 )
		{
			ProvisionalUseNum = 0;
		}
		
		UpdateProvisionalGageVal();
		UpdateProvisionalTotalCoin();
		
		InputLabel.text = ProvisionalUseNum.ToString();
		UseNumLabel.text = ProvisionalUseNum.ToString();
		
		UpdateAfterUpGradeSlider( true );
		
		SetUpdateTextEffect();
		
		UpdateMaterialItemSlider();

		if( ProvisionalGageVal >= NextLevelGage )
		{
			UpdateExpUpBallon( true );
		}
		else
		{
			UpdateExpUpBallon( false );			
		}

		if( ProvisionalGageVal < NextLevelGage )
		{
			UpdateBlueBar( false );
		}
	}

	public void TapArrowButton( GameObject gameobject )
	{	
		ProvisionalUseNumOld = ProvisionalUseNum;

		// The button's object name minus "ArrowButton" picks the direction; "R" increments and any
		// other name decrements.
		string name = gameobject.name.Replace("ArrowButton", string.Empty);
		
		if(name == "R")
		{
			ProvisionalUseNum++;
		}
		else
		{
			ProvisionalUseNum--;
		}

		if( ProvisionalUseNum > MaxCanUseItemNum )
		{
			ProvisionalUseNum = MaxCanUseItemNum;
		}

		if( ProvisionalUseNum < 0 )
		{
			ProvisionalUseNum = 0;
		}

		UpdateProvisionalGageVal();
		UpdateProvisionalTotalCoin();

		InputLabel.text = ProvisionalUseNum.ToString();
		UseNumLabel.text = ProvisionalUseNum.ToString();

		UpdateAfterUpGradeSlider( true );

		SetUpdateTextEffect();

		UpdateMaterialItemSlider();

		if( ProvisionalGageVal >= NextLevelGage )
		{
			UpdateExpUpBallon( true );
		}
		else
		{
			UpdateExpUpBallon( false );			
		}

		if( ProvisionalGageVal < NextLevelGage )
		{
			UpdateBlueBar( false );
		}
	}

	public void TapNumInput()
	{
		// Ignores the tap while the scene's wait effect is running, so a repeated tap during a
		// transition does nothing.
		if( ItemUpGrade.EquipScene.GetWaitBackEffect() )
		{
			return;
		}
		
		ItemUpGrade.EquipScene.StartWaitBackEffectOther();

		UpdateThirdMask( true );

		ItemUpGrade.EquipScene.ActhiveController.SetActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.DRAM_REEL );

		// The reel is bounded by HaveNum rather than MaxCanUseItemNum; GetDramReelVal clamps the
		// value when it comes back.
		DramReel.SetDramReel(HaveNum, ProvisionalUseNum, false, this.gameObject, "GetDramReelVal" );
	}

	public void TapOKButton()
	{
		if( ItemUpGrade.EquipScene.GetWaitBackEffect() )
		{
			return;
		}

		ItemUpGrade.EquipScene.StartWaitBackEffectOther();

		CloseDialog();

		// Writes the chosen count onto the item data and passes it to ItemUpGrade; cancel skips
		// this, so the earlier count stays.
		ItemInfo.UseNum = ProvisionalUseNum;

		ItemUpGrade.SetMaterialItemData( ItemInfo );
	}

	public void TaoCancelButton()
	{
		if( ItemUpGrade.EquipScene.GetWaitBackEffect() )
		{
			return;
		}
		
		ItemUpGrade.EquipScene.StartWaitBackEffectOther();

		CloseDialog();
	}
	
	/// <summary>
	/// Clearing the flags stops both animations in Update immediately, while the close tween and
	/// mask play out.
	/// </summary>
	public void CloseDialog()
	{
		DrawMaterialSetDialog = false;
		FinInit = false;
		DrawSliderEffect = false;
		DrawTextEffect = false;

		GoeMaskManager.Instance.CloseMask(ma2, 0.2f);

		DialogTween.Play(false);

		StartCoroutine( WaitCloseDialog() );
	}

	IEnumerator WaitCloseDialog()
	{
		// Waits slightly longer than the close tween before deactivating the selection panel and
		// disabling the component.
		yield return new WaitForSeconds( 0.302f );
		
		ItemUpGrade.EquipScene.ActhiveController.SetNotActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.MATERIAL_SELECT );
		
		this.enabled = false;
		
		if( ItemIcon != null )
		{
			ItemIcon.SetActive(false);
		}

	}

	/// <summary>
	/// Guarded by the same wait flag and delayed so the reel can animate out before its panel is
	/// deactivated.
	/// </summary>
	public void CloseDramReelDialog()
	{
		if( ItemUpGrade.EquipScene.GetWaitBackEffect() )
		{
			return;
		}
		
		ItemUpGrade.EquipScene.StartWaitBackEffectOther();

		StartCoroutine( WaitCloseDramReelDialog() );
	}

	IEnumerator WaitCloseDramReelDialog()
	{
		yield return new WaitForSeconds( 0.32f );
		
		ItemUpGrade.EquipScene.ActhiveController.SetNotActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.DRAM_REEL );
	}

	/// <summary>
	/// Moves the orange bar toward the target each frame and snaps to it once passed. For example,
	/// 0.2 to 0.5 at 0.3 per second takes about one second.
	/// </summary>
	private void UpdateSliderEffect()
	{
		float len = SliderEffectTime * incrementDirection * Time.deltaTime;
		
		NowEffectVal += len;
		
		bool CheckFin = false;
		if( StartEffectVal < EndEffectVal )
		{
			if( NowEffectVal >= EndEffectVal )
			{
				CheckFin = true;
			}
		}

		if( StartEffectVal > EndEffectVal )
		{
			if( NowEffectVal <= EndEffectVal )
			{
				CheckFin = true;
			}
		}
		
		if( CheckFin == true )
		{
			DrawSliderEffect = false;
			NowEffectVal = EndEffectVal;


			// The blue bar appears only after the orange bar reaches a full gauge, so it does not
			// pop up before the fill animation ends.
			if( ProvisionalGageVal >= NextLevelGage )
			{
				UpdateBlueBar( true );
			}

		}

		PointGageOrange.sliderValue = NowEffectVal;

	}

	/// <summary>
	/// Advances the animated count each frame and snaps to the target once it is passed.
	/// </summary>
	private void UpdateTextEffect()
	{
		float len = TextEffectTimeReal * TextincrementDirection * Time.deltaTime;
		NowTextEffectVal += len;

		bool CheckFin = false;
		if( StartTextEffectVal < EndTextEffectVal )
		{
			if( NowTextEffectVal >= EndTextEffectVal )
			{
				CheckFin = true;
			}
		}
		
		if( StartTextEffectVal > EndTextEffectVal )
		{
			if( NowTextEffectVal <= EndTextEffectVal )
			{
				CheckFin = true;
			}
		}
		
		if( CheckFin == true )
		{
			DrawTextEffect = false;
			NowTextEffectVal = EndTextEffectVal;
		}

		int GageVal = ItemUpGrade.GetPlusGageValue( SelectItemID );
		// Labels use the animated count rounded up, so gauge and coin tick through intermediate
		// counts. For example, 2.3 shows the figures for 3 copies.
		GageVal += GagePlusPoint * Mathf.CeilToInt( NowTextEffectVal );

		if( GageVal <= NextLevelGage )
		{
			NeedPointLabel.text = "[ffffff]" + GageVal.ToString() + "[-]" + "/" + NextLevelGage.ToString();
		}
		else
		{
			NeedPointLabel.text = "[ff8600]" + GageVal.ToString() + "[-]" + "/" + NextLevelGage.ToString();
		}

		long GetUseCoin = ItemUpGrade.GetUseCoin( SelectItemID );
		GetUseCoin += CostCoin * Mathf.CeilToInt( NowTextEffectVal );

		TotalCoinLabel.text = GetUseCoin.ToString();

		// The colour and OK state follow the animated coin total, so OK can become enabled or
		// disabled partway through the animation.
		if(GetUseCoin > (GoeUserStatusManager.Instance.GetGold()))
		{
			TotalCoinLabel.color = Color.red;
		}
		else
		{
			TotalCoinLabel.color = Color.white;
		}

		if( GetUseCoin > (GoeUserStatusManager.Instance.GetGold()) )
		{
			UpdateOKButton( false );
		}
		else
		{
			UpdateOKButton( true );
		}
	}

	/// <summary>
	/// Returns the icon to the pool and clears the field, so the next InitUI creates a fresh one.
	/// </summary>
	public void RecyclingIcon()
	{
		if( ItemIcon != null )
		{
			GoeIconPoolManager.Instance.RecycleItemIcon( ItemIcon );
			ItemIcon = null;
		}
	}

	private void UpdateExpUpImage( bool _state )
	{
		// The EXP-up image, balloon, bars and OK state below change only in the UPGRADE scene
		// type; in other scenes these calls do nothing.
		if( ItemUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.UPGRADE )
		{
			return;
		}

		ExpUpImage.enabled = _state;
		ExpUpTween.enabled = _state;
	}

	public void UpdateExpUpBallon( bool _state )
	{
		if( ItemUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.UPGRADE )
		{
			return;
		}

		GrowthOKBallon.SetActive( _state );
		GrowthOKBallonTween.enabled = _state;
	}

	public void UpdateBlueBar( bool _state )
	{
		if( ItemUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.UPGRADE )
		{
			return;
		}

		PointGageBlue.gameObject.SetActive( _state );
		if( _state )
		{
			// Showing the blue bar always fills it completely.
			PointGageBlue.sliderValue = 1.0f;
		}
	}

	public void UpdateOrangeBar( bool _state )
	{
		if( ItemUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.UPGRADE )
		{
			return;
		}

		PointGageOrange.gameObject.SetActive( _state );
		if( _state )
		{
			PointGageOrange.sliderValue = 1.0f;
		}
	}


	// OKボタンを使用できるかどうか切り替え
	private void UpdateOKButton( bool _state )
	{
		// Disabling the collider stops OK taps entirely, and the grey label marks that state.
		if( ItemUpGrade.EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.UPGRADE )
		{
			return;
		}

		if( _state == false )
		{
			OKButtonLable.color = Color.gray;
			OKButtonCollider.enabled = false;
		}
		else
		{
			OKButtonLable.color = Color.white;
			OKButtonCollider.enabled = true;
		}
	}

	/// <summary>
	/// Runs the two animations set up by UpdateAfterUpGradeSlider and SetUpdateTextEffect until
	/// each reaches its target.
	/// </summary>
	void Update()
	{
		if( DrawSliderEffect )
		{
			UpdateSliderEffect();
		}
		
		if( DrawTextEffect )
		{
			UpdateTextEffect();
		}
	}
}
