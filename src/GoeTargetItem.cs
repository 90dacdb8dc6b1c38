/*
 * Shows the item-mixing target panel. UpdateTargetItem reads the saved target item and recipe IDs,
 * shows the item's pooled icon, and compares the amount the recipe needs (from mst_item_unions)
 * with the amount held. A missing icon, a recipe absent from inventory or at count 0, or a
 * rejected category shows the empty state and resets the saved target to 0, 0. PressIcon and
 * ReleaseIcon sort presses into clicks and keep presses, sent by SendMessage to Inspector-set
 * targets.
 */
using UnityEngine;
using System.Collections.Generic;


public class GoeTargetItem : MonoBehaviour
{

	[SerializeField]
	private GameObject TargetItem;
	[SerializeField]
	private GameObject IconBase;
	private GameObject iconObject = null;
	private GoeItemIcon icon = null;
	[SerializeField]
	private UILabel ItemNumberHold;
	[SerializeField]
	private UILabel ItemNumberSlash;
	[SerializeField]
	private UILabel ItemNumberToUse;
	[SerializeField]
	private UISprite Background;
	[SerializeField]
	private UILabel EmptyLabel;
	[SerializeField]
	private UISprite TargetIconBg;
	[SerializeField]
	private BriterenCasinoButtonHoldPress ButtonHoldPress;

	
	private float beforeTime;
	private float KeepPressCount = 0.0f;
	/// <summary>
	/// A release is a click only within tapApprovalTime of the press and with the pointer under
	/// tapApprovalDistance; the distance limit also gates the keep press.
	/// </summary>
	public float tapApprovalTime;
	public float tapApprovalDistance;
	
	private Vector3 pressPosition;
	/// <summary>
	/// Accumulated real time needed for a keep press; 0 or less disables it.
	/// </summary>
	private float KeepPressTime = 0.4f;
	private bool isFirstTap = false;
	
	private float pressTime {
		get;
		set;
	}
	
	/// <summary>
	/// Clickすると発動するGameObject
	/// </summary>
	[SerializeField]
	private GameObject ClickTarget;
	
	/// <summary>
	/// KeepPressすると発動するGameObject
	/// </summary>
	[SerializeField]
	private GameObject KeepPressTarget;

	/// <summary>
	/// ClickEventの際に呼ばれる関数名を入れておく
	/// </summary>
	[SerializeField]
	private string functionNameClick ;
	/// <summary>
	/// KeepPressEventの際に呼ばれる関数名を入れておく
	/// </summary>
	[SerializeField]
	private string functionNameKeepPress ;

# region unity func
	/// <summary>
	/// 起動時にアイコンをリサイクル
	/// </summary>
	private void Awake() {
		RecycleIcon();
	}

	private void Start ()
	{
	}
	
	private void Update ()
	{
	}
#endregion

	/// <summary>
	/// アイコンをリサイクル
	/// </summary>
	public void RecycleIcon()
	{
		if (iconObject != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(iconObject);
			icon = null;
			iconObject = null;
		}
	}

	public void UpdateTargetItem()
	{
		// The panel shows only once the ItemMixed tutorial flag is 1; otherwise it is hidden with
		// no further work.
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.ItemMixed) == 1)
		{
			TargetItem.SetActive(true);
		}
		else
		{
			TargetItem.SetActive(false);
			return;
		}
		int use = 0;
		int hold = 0;
		// With either saved ID at 0 or below, use and hold stay 0 and the empty state shows, with
		// the saved IDs kept.
		if(GoeOptionSettings.Instance.GetTargetItemId() > 0 && GoeOptionSettings.Instance.GetTargetMixedRecipeId() > 0)
		{
			int ItemID  = GoeOptionSettings.Instance.GetTargetItemId();
			int MixedId = GoeOptionSettings.Instance.GetTargetMixedRecipeId();
			// A new icon comes from the pool under IconBase; an existing one is re-initialised for
			// the current item instead.
			if (icon == null || iconObject == null)
			{
				iconObject = GoeIconPoolManager.Instance.CreateItemIcon(ItemID, false, false, 0, -1, -1, false, IconBase.transform);
				if(iconObject != null)
				{
					iconObject.transform.localScale = new Vector3(1, 1, 0);
					iconObject.transform.localPosition = new Vector3(0, 0, 0);
					icon = iconObject.GetComponent<GoeItemIcon>();
					icon.DisableZIcon();
					icon.DisableMaxSprite();
				}
			}
			else
			{
				icon = iconObject.GetComponent<GoeItemIcon>();
				if (icon != null)
				{
					icon.Init(ItemID, false, false, -1, -1, -1, false);
					icon.changeComit(false);
					icon.DisableZIcon();
					icon.DisableMaxSprite();
				}
			}

			if (icon == null)
			{
				SetItemTargetLabel(0, 0);
				GoeOptionSettings.Instance.SetTargetItemAndMixedRecipeId(0, 0);
				return ;
			}
			GoeTableData itemdatas = GoeDataTableManager.Instance.GetTableData("itemdatas");
			Dictionary<int, GoeInventoryInfo> inventory = GoeUserStatusManager.Instance.InventoryInfoDict;
			if(!inventory.ContainsKey(MixedId))
			{
				SetItemTargetLabel(0, 0);
				GoeOptionSettings.Instance.SetTargetItemAndMixedRecipeId(0, 0);
				return ;
			}
			int Category = itemdatas.GetIntFromId(MixedId, "category");
			if(!GoeGenericFunction.Instance.RecipeCategoryCheck(Category))
			{
				SetItemTargetLabel(0, 0);
				GoeOptionSettings.Instance.SetTargetItemAndMixedRecipeId(0, 0);
				return ;
			}
			// A null inventory entry passes; only a known count of 0 or less resets the target.
			if(inventory[MixedId] != null && inventory[MixedId].itemNum <= 0)
			{
				SetItemTargetLabel(0, 0);
				GoeOptionSettings.Instance.SetTargetItemAndMixedRecipeId(0, 0);
				return ;
			}

			GoeTableData itemUnionTable = GoeDataTableManager.Instance.GetTableData("mst_item_unions");
			if( itemUnionTable.ContainsId(MixedId) ){

				//最大12までチェックをするため
				int maxIngredient = 12;
				// Scans mid_1 to mid_12 with their mnum_ counts. It stops at a missing column, an
				// ingredient ID of 0 or one absent from itemdatas, and skips ingredients other
				// than the target.
				for( int i = 1; i <= maxIngredient; ++i ){
					string midText = "mid_" + i.ToString();
					string mnumText = "mnum_" + i.ToString();
					
					if( !itemUnionTable.ContainsKey(midText) ){
						break;
					}
					if( !itemUnionTable.ContainsKey(mnumText) ){
						break;
					}
					
					//Itemid取得
					int mid = itemUnionTable.GetIntFromId(MixedId, midText);
					//Itemのnum数取得
					int mnum = itemUnionTable.GetIntFromId(MixedId, mnumText);
					
					//Itemidチェック
					if( mid == 0 ){
						break;
					}else
					if( mid != ItemID ){
						continue;
					}

					GoeInventoryInfo tittleInfo =  GoeUserStatusManager.Instance.GetItemInfo(mid);
					if( !itemdatas.ContainsId(mid) ){
						break;
					}
					int category = itemdatas.GetIntFromId(mid , "category");
					// Without inventory info, hold stays 0. Example: holding 5 of an item whose
					// category fails CheckAllSellItem gives hold 4; with mnum 6 the held count
					// shows red.
					if(tittleInfo != null)
					{
						//売却可能なアイテムカテゴリーかチェック
						if ( !GoeGenericFunction.Instance.CheckAllSellItem( category ) ) {
							//枠を埋ため理1を引いている
							hold = tittleInfo.itemNum - 1;
						} else {
							hold = tittleInfo.itemNum;
						}
					}
					use = mnum;
					break;
				}
			}
		}
		// If the target is not among the ingredients, use stays 0 and the empty state shows, but
		// the saved IDs are kept.
		SetItemTargetLabel(use, hold);
	}
	
	private void SetItemTargetLabel(int use, int hold)
	{
		if(use > 0)
		{
			ItemNumberToUse.enabled = true;
			ItemNumberSlash.enabled = true;
			ItemNumberHold.enabled = true;
			ItemNumberToUse.text = use.ToString();
			ItemNumberHold.text = hold.ToString();
			if (icon != null)
			{
				IconBase.SetActive(true);
			}
			// When more is needed than held, the held count turns red and the icon dims to half
			// brightness.
			if(use > hold)
			{
				ItemNumberHold.color = new Color(1.0f, 0.0f, 0.0f);
				if (icon != null)
				{
					icon.SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
				}
			}
			else
			{
				ItemNumberHold.color = new Color(1.0f, 1.0f, 1.0f);
				if (icon != null)
				{
					icon.SetColor(new Color(1.0f, 1.0f, 1.0f));
				}
			}
			Background.enabled = false;
			EmptyLabel.enabled = false;
			TargetIconBg.enabled = true;
		}
		else
		{
			ItemNumberToUse.enabled = false;
			ItemNumberSlash.enabled = false;
			ItemNumberHold.enabled = false;
			IconBase.SetActive(false);
			Background.enabled = true;
			EmptyLabel.enabled = true;
			TargetIconBg.enabled = false;
		}
	}
	
	/// <summary>
	/// 狙い撃ちのボタンの表示設定
	/// </summary>
	public bool SetTargetItemButtonActive(bool value)
	{
		// Returns the value actually applied, which is false while the ItemMixed flag is not 1.
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.ItemMixed) != 1)
		{
			value = false;
		}
		TargetItem.SetActive(value);
		return value;
	}
	
	
	/// <summary>
	/// ボタン押下（ボタンを押した瞬間時間を保存）②(プレスはじめた時間からの時間を取る)
	/// </summary>
	public void PressIcon()
	{
		// The first call records position, scaled time and real time. Later calls before
		// ReleaseIcon add the real time since the previous call to KeepPressCount.
		if (!isFirstTap)
		{ //【タップ始めた時間からの時間を取る】
			pressPosition  = Input.mousePosition;
			pressTime      = Time.time;
			isFirstTap     = true;
			KeepPressCount = 0.0f;
			beforeTime     = Time.realtimeSinceStartup;
		}
		else
		{ //【プレスキープ時間からの時間を取る】
			if (KeepPressTime > 0.0f)
			{
				float difftime = Time.realtimeSinceStartup - beforeTime;
				beforeTime = Time.realtimeSinceStartup;
				KeepPressCount += difftime;
				if (KeepPressCount >= KeepPressTime)
				{
					//long press event
					if (Vector3.Distance(pressPosition,Input.mousePosition) < tapApprovalDistance)
					{
						SendEventKeepPress();
					}
					// PressCancel runs once the threshold is met, even if the pointer moved too
					// far for the keep press.
					ButtonHoldPress.PressCancel();
				}
			}
		}
	}
	
	/// <summary>
	/// ボタン解放（解放した瞬間時間を保存）
	/// </summary>
	public void ReleaseIcon()
	{
		// Click timing uses scaled Time.time, while the hold above uses real time.
		if (Time.time - pressTime < tapApprovalTime
		    && Vector3.Distance(pressPosition, Input.mousePosition) < tapApprovalDistance)
		{
			SendEventClick();
		}
		
		// The next PressIcon then starts a fresh press.
		isFirstTap = false;
	}

	/// <summary>
	/// クリックイベントとして発動
	/// </summary>
	private void SendEventClick()
	{
		if (ClickTarget==null)
		{
			return;
		}

		if (string.IsNullOrEmpty(functionNameClick))
		{
			return ;
		}
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003" , 1.0f, 1.0f );
		// DontRequireReceiver means a target without the named method raises no error.
		ClickTarget.SendMessage( functionNameClick , SendMessageOptions.DontRequireReceiver );
	}
	
	/// <summary>
	/// キープイベントとして発動
	/// </summary>
	private void SendEventKeepPress()
	{
		if (KeepPressTarget==null)
		{
			return;
		}

		if(string.IsNullOrEmpty(functionNameKeepPress))
		{
			return ;
		}
		// A keep press is also dropped while no target item is saved.
		if(GoeOptionSettings.Instance.GetTargetItemId() <= 0)
		{
			return ;
		}

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003" , 1.0f, 1.0f );
		KeepPressTarget.SendMessage( functionNameKeepPress , SendMessageOptions.DontRequireReceiver );
	} 
}
