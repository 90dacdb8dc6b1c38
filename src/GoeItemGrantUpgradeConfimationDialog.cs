/*
 * Shows a selected inventory item's stats, upgrade costs and the player character's experience,
 * and lets the player equip the item, grant pooled experience to it, or upgrade it. SetSelectItem
 * fills the dialog through UpdateDialogFunction, which reads item and character info from the user
 * status manager and then refreshes sprites, button visibility, held points, item parameters and
 * the character panel in that order. UpdatePoint must run before UpdateSelectEquipItemParam,
 * because the latter compares the cached haveMaterialPoint and haveGold against the costs it
 * reads. During a grant, StartEffectGrant launches a homing prefab, starts three number animations
 * that Update polls each frame, and queues up to two cut-ins. closedCutIt counts closed cut-ins
 * and refreshes the dialog after the last one, while UpdateGrantNumber refreshes it directly when
 * no cut-in was queued.
 */
using UnityEngine;
using System.Collections;

public class GoeItemGrantUpgradeConfimationDialog : MonoBehaviour {
	public TweenPosition		DialogTween;
	public GoeItemEquipChange	EquipChange;
	public GameObject			UpgrdaeObject;
	public GameObject			ItemInfoObject;
	public GameObject			UpgradeButton;
	public GameObject			GrantButton;
	public GameObject			DiffObject;

	public GameObject		movePrefab;
	public GameObject		ItemIconBase;
	// アイテム画像
	private GameObject ItemIcon;

	public GoePrincessParam			PrincessParamDress;

	public GoeItemGrantUpgradeCheckDialog CheckDialog;
	public GoeCostOffPopUp			CostOffPopUp;

	public NorvaLixRouletteIcon	Icon;			// キャラアイコン
	public NorvaLixHpAnimation		EXPBar;			// バー

	public NorvaLixResultCutInController	cutInController;

	/// <summary>
	/// Index 0 animates pooled experience, 1 character experience and 2 item experience;
	/// StartNumberEffectGrant and UpdateGrantNumber both rely on this order.
	/// </summary>
	public GoeNumberAnimation[]		NumberAnimation;

	public UILabel		ItemName;			// アイテム名前
	public UILabel		Param;				// 攻撃力
	public UILabel		DiffParam;			// 攻撃力
	public UILabel		PrincessParam;		// プリンセスアイテムに使用
	public UILabel		MaxEXP;				// アイテムの経験値
	public UILabel		EXPTitle;			// 経験値
	public UILabel		CharaEXP;			// キャラの経験値
	public UILabel		HaveMaterialPoint;
	public UILabel		HavePoolEXP;
	public UILabel 		HaveCoin;

	public UILabel		NeedMaterialPoint;
	public UILabel		NeedCoin;

	public UISprite		ParamType;
	public UISprite		DiffParamType;
	public UISprite		PoolEXPSprite;
	/// <summary>
	/// Star sprites for the item's rank; UpdateSelectEquipItemParam enables the first rank+1 of
	/// them and hides the rest.
	/// </summary>
	public UISprite[]	RankStar;

	public UISprite		EquipButtonSprite;

	public BoxCollider	CutInMaskCollider;
	public BoxCollider	EquipButtonCollider;

	/// <summary>
	/// Set true when SetSelectItem shows the dialog and false when CloseDialog starts hiding it.
	/// </summary>
	public bool			DrawItemConfirmationDialog;
	public bool			DrawGrantEffect;
	public bool			NowPostAPI;
	
	/// <summary>
	/// Gates Update, so the grant number labels are polled only while a grant animation runs.
	/// </summary>
	private bool		NowGrantEffect;

	private GoeInventoryInfo 		ItemInfo;
	private GoeCharacterInfo		CharaInfo;
	private int						SelectItemID;
	private int						HavePoolExpVal;
	private int						CharaMaxEXP;
	/// <summary>
	/// Character experience read at the last refresh, used as the start value of the grant
	/// animation and the level-up test.
	/// </summary>
	private int						OldCharaEXP;
	private int						CutInCount;
	/// <summary>
	/// CutInCount counts closed cut-ins against TotalCutInCount, the number queued by
	/// StartEffectGrant; both are reset to 0 at the start of each grant.
	/// </summary>
	private int						TotalCutInCount;
	/// <summary>
	/// Level read at refresh time, handed to the level-up cut-in as the level being left.
	/// </summary>
	private int						NowLevel;
	private int						OldItemEXP;
	private int						MaxItemEXP;

	private int						needPoint;
	private int						needCoin;
	/// <summary>
	/// needPoint and totalNeedCoin are cached by UpdateSelectEquipItemParam and checked again by
	/// TapUpGradeButton without being re-read.
	/// </summary>
	private int						totalNeedCoin;

	private long					haveMaterialPoint;
	private long					haveGold;
	

	/// <summary>
	/// Records which tween last played, so CloseCofirmationDialog only deactivates the panel after
	/// a close and not after an open.
	/// </summary>
	private TWEEN_TYPE	TweenType;
	private enum TWEEN_TYPE
	{
		DRAW = 0,
		CLOSE,
		CHECK_DIALOG
	}

	public void  SetSelectItem( int ID )
	{
		// Contents are filled before the tween starts, so the dialog never slides in showing stale
		// data.
		UpdateDialogFunction( ID );
		DrawItemConfirmationDialog = true;

		TweenType = TWEEN_TYPE.DRAW;
		DialogTween.Play( true );
	}

	public void UpdateDialogFunction( int ID )
	{
		SelectItemID = ID;
		ItemInfo = GoeUserStatusManager.Instance.GetItemInfo( ID );

		CharaInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		OldCharaEXP = CharaInfo.charaExp;
		NowLevel = CharaInfo.charaLevel;
		OldItemEXP = ItemInfo.itemExp;

		DrawGrantEffect = false;
		CutInMaskCollider.enabled = false;

		// For a category that fails the check, nothing below runs and the widgets keep their
		// previous contents; SetSelectItem still sets the flag and plays the tween in that case.
		if ( !EquipChange.ItemCategoryCheck( ID ) )
		{
			return;
		}

		UpdateInfoSprite();
		UpdateInfoObject();

		UpdatePoint();
		UpdateSelectEquipItemParam( ID );
		UpdateCharacterInfo();
	}

	private void UpdateInfoSprite()
	{
		switch( EquipChange.GetItemCategory() )
		{
		case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
			DiffObject.SetActive(true);
			ParamType.spriteName = "ic_mvp_member01";
			DiffParamType.spriteName = "ic_mvp_member01";
			break;

		case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
			DiffObject.SetActive(true);
			ParamType.spriteName = "ic_mvp_hp01";
			DiffParamType.spriteName = "ic_mvp_hp01";
			break;

		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
			DiffObject.SetActive(false);
			break;

		case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
			DiffObject.SetActive(false);
			break;

		default:
			break;
		}
	}

	private void UpdateInfoObject()
	{
		// An item not yet at the MAX mastery flag is in grant mode and shows the grant button and
		// info panel; a mastered item switches to the upgrade button and panel.
		if ( ItemInfo.itemMaster != (int)NorvaLixGlobalParameter.ITEM_MASTER_FLAG.MAX )
		{
			UpgradeButton.SetActive(false);
			GrantButton.SetActive(true);

			UpgrdaeObject.SetActive(false);
			ItemInfoObject.SetActive(true);
		}
		else
		{
			UpgradeButton.SetActive(true);
			GrantButton.SetActive(false);

			UpgrdaeObject.SetActive(true);
			ItemInfoObject.SetActive(false);
		}
	}

	private void UpdateSelectEquipItemParam( int ID )
	{
		GoeTableData weaponTable = GoeDataTableManager.Instance.GetTableData( "itemdatas" );
		ItemName.text = GoeDataTableManager.Instance.GetText( weaponTable.GetIntFromId( ID, "text" ) );
		// The column name is built from the item level, so an item at level 3 reads "expball_lv3"
		// as its experience cap.
		MaxItemEXP = weaponTable.GetIntFromId( ID, "expball_lv" + ItemInfo.itemLevel.ToString() );
		MaxEXP.text = ItemInfo.itemExp.ToString() + "/" + MaxItemEXP.ToString();
		
		// Weapons and accessories show a plain "+power" value; princess accessories show a table
		// text; princess dresses use the dedicated dress widget.
		if ( EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS &&
			 EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE )
		{
			int baseParam = weaponTable.GetIntFromId( ID, "power_lv" + ItemInfo.itemLevel.ToString() );
			Param.text = "+" + baseParam.ToString();
			PrincessParam.text = string.Empty;
			ParamType.enabled = true;
			PrincessParamDress.gameObject.SetActive ( false );
		}
		else if( EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE	)
		{
			// PrincessAccseNo 0 gets a pink label tint and any other slot gets a purple one.
			if ( EquipChange.PrincessAccseNo == 0 )
			{
				PrincessParam.color = new Color( 0.97f, 0.49f, 0.6f, 1f );
			}
			else
			{
				PrincessParam.color = new Color( 0.77f, 0.57f, 0.82f, 1f );
			}

			int baseValue = weaponTable.GetIntFromId( ID, "power_lv" + ItemInfo.itemLevel );
			// A power of 0 or below shows a fixed table text instead of a formatted value.
			if ( baseValue > 0 )
			{
				GoeTableData mstPrincessDatasTable = GoeDataTableManager.Instance.GetTableData( "mst_princess_datas" );
				string paramString = GoeDataTableManager.Instance.GetText( mstPrincessDatasTable.GetIntFromId( ID, "param_text" ) );
				// Fills the "%d" placeholder of the table text with the same level-dependent power
				// value.
				paramString = paramString.Replace( "%d", weaponTable.GetIntFromId( ID, "power_lv" + ItemInfo.itemLevel ).ToString() );

				PrincessParam.text = paramString;
			}
			else
			{ 
				// 無効
				PrincessParam.text = GoeDataTableManager.Instance.GetText( 4000052 );
			}
			Param.text = string.Empty;
			PrincessParamDress.gameObject.SetActive ( false );
		}
		else
		{
			PrincessParam.text = string.Empty;
			Param.text = string.Empty;

			PrincessParamDress.gameObject.SetActive ( true );
			GoeGenericFunction.Instance.SetDressParamater( ID, ItemInfo.itemLevel, PrincessParamDress.MainIcon, PrincessParamDress.SubIcon, PrincessParamDress.MainLabel, PrincessParamDress.SubLabel );
		}

		int rankval = weaponTable.GetIntFromId( ID, "rank" );
		GoeGenericFunction.Instance.UpdateRankStarSpriteIconSmall( rankval, RankStar ); 
		// With rankval 2, stars 0, 1 and 2 are enabled and any later ones are hidden.
		for ( int i = 0; i < RankStar.Length; i++ )
		{
			if ( i < rankval+1 )
			{
				RankStar[i].enabled = true;
			}
			else
			{
				RankStar[i].enabled = false;
			}
		}
		
		// get/change icon
		if( ItemIcon == null ) {		// create
			// The icon is taken from the pool only once and parented under ItemIconBase; later
			// refreshes reuse the same object and reinitialise it for the new ID and level.
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon( ID, false, false, ItemInfo.itemLevel, -1, -1, false, ItemIconBase.transform );
			ItemIcon.transform.localScale = Vector3.one;
			ItemIcon.transform.localPosition = Vector3.zero;

			GoeItemIcon itemIcon = ItemIcon.GetComponent< GoeItemIcon >();
			if ( itemIcon != null )
			{
				itemIcon.DisableZIcon();
			}
		}
		else {							// change of level
			GoeItemIcon itemIcon = ItemIcon.GetComponent< GoeItemIcon >();
			if(itemIcon != null) {
				// Clears the icon's old state before Init so that a level change redraws it from
				// scratch.
				itemIcon.AllErase();
				itemIcon.Init(ID, false, false, ItemInfo.itemLevel, -1, -1, false);
				itemIcon.changeComit( false );
				itemIcon.DisableZIcon();
			}
		}

		// コストオフ
		if ( GoeDynamicStatusManager.Instance.ItemUpGradeCostOff == true )
		{
			GoeGenericFunction.Instance.SetCostOffPopUp( SelectItemID, CostOffPopUp );
		}
		else
		{
			CostOffPopUp.ErasePercent();
		}
		
		
		// さいしょのステを計算
		if ( EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS &&
			EquipChange.GetItemCategory() != GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE )
		{
			// This branch only runs for weapons and accessories, so OldID is set to the ID of the
			// item equipped in the matching slot.
			int OldID = 0;

			switch( EquipChange.GetItemCategory() )
			{
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON: OldID = EquipChange.EquipWeaponID; break;
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE : OldID = EquipChange.EquipAccseID; break;
			}
			
			GoeInventoryInfo oldItemInfo = GoeUserStatusManager.Instance.GetItemInfo( OldID );
			int oldBaseParam = weaponTable.GetIntFromId( OldID, "power_lv" + oldItemInfo.itemLevel.ToString() );
			int newBaseParam = weaponTable.GetIntFromId( ID, "power_lv" + ItemInfo.itemLevel.ToString() );
			int value = 0;

			if ( EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON )
			{
				//メンバーの時
				value = EquipChange.EquipScene.Status.PlayerStatus.NowAtk;
			}
			if ( EquipChange.GetItemCategory() == GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE )
			{
				//アクセサリーの時
				value = EquipChange.EquipScene.Status.PlayerStatus.NowHP;
			}

			// Removes the equipped item's power from the current stat and adds the selected item's
			// power. Example: NowAtk 120, old power 30, new power 45 gives 90 + 45 = 135, shown as
			// "135(+15)".
			int nowBaseValue = value - oldBaseParam; 
			int newValue = nowBaseValue + newBaseParam;
			
			// A negative difference already carries its minus sign from ToString, so the "+" is
			// dropped; old power 45 and new power 30 produce "-15".
			string signString = "+";
			if ( newBaseParam - oldBaseParam < 0 )
			{
				signString = string.Empty;
			}
			signString += ( newBaseParam - oldBaseParam ).ToString();

			// The bracketed hex codes are NGUI color tags: the total and parentheses stay white, a
			// drop is red, and a rise or zero change is green.
			if ( newBaseParam - oldBaseParam < 0 )
			{
				DiffParam.text = "[ffffff]" + newValue + "(" + "[-][ff0000]" + signString + "[-][ffffff]" + ")" + "[-]";					//変化値減少は赤
			}
			else
			{
				DiffParam.text = "[ffffff]" + newValue + "(" + "[-][00ff00]" + signString + "[-][ffffff]" + ")" + "[-]";					//変化値増加もしくは0なら緑
			}


		}

		// Colors are reset to white first so that a red from an earlier refresh does not persist
		// once the player can afford the cost.
		NeedMaterialPoint.color = Color.white;
		NeedCoin.color = Color.white;
		GoeTableData weaponMastersTable = GoeDataTableManager.Instance.GetTableData( "itemmasters" );
		needPoint = weaponMastersTable.GetIntFromId( ID, "gage_lv" + ItemInfo.itemLevel );
		needCoin = weaponMastersTable.GetIntFromId( ID, "price_lv0" );
		// The per-point price times the point count gives the coin cost; a price of 50 and 12
		// points means 600 coins.
		totalNeedCoin = needCoin * needPoint;
		// At the maximum upgrade level both cost labels show a table text and stay white, because
		// the affordability checks are skipped.
		if ( ItemInfo.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel )
		{
			NeedMaterialPoint.text = GoeDataTableManager.Instance.GetText( 4000052 );	// 無効
			NeedCoin.text = GoeDataTableManager.Instance.GetText( 4000052 );			// 無効
		}
		else
		{
			NeedMaterialPoint.text = needPoint.ToString();
			NeedCoin.text = totalNeedCoin.ToString();

			// Compares against the balances cached by UpdatePoint, which runs earlier in
			// UpdateDialogFunction.
			if ( haveMaterialPoint < needPoint )
			{
				NeedMaterialPoint.color = Color.red;
			}

			if ( haveGold < totalNeedCoin )
			{
				NeedCoin.color = Color.red;
			}

		}

		// 装備しているとき付けれないように
		bool EquipItemBool = false;
		// If the selected item occupies any of the five equip slots, the equip button turns red
		// and its collider is disabled so it can't be tapped.
		if ( EquipChange.EquipWeaponID == SelectItemID )
		{
			EquipItemBool = true;
		}
		if ( EquipChange.EquipAccseID == SelectItemID )
		{
			EquipItemBool = true;
		}
		if ( EquipChange.EquipPrincessID == SelectItemID )
		{
			EquipItemBool = true;
		}
		if ( EquipChange.EquipPrincessAccseID[ 0 ] == SelectItemID )
		{
			EquipItemBool = true;
		}
		if ( EquipChange.EquipPrincessAccseID[ 1 ] == SelectItemID )
		{
			EquipItemBool = true;
		}

		if ( EquipItemBool )
		{
			EquipButtonSprite.spriteName = "result_red";
			EquipButtonCollider.enabled = false;
		}
		else
		{
			EquipButtonSprite.spriteName = "result_blue";
			EquipButtonCollider.enabled = true;
		}
	}

	private void UpdatePoint()
	{
		// Balances are cached in fields so that the cost colors and TapUpGradeButton can compare
		// against them later.
		haveMaterialPoint = GoeUserStatusManager.Instance.GetMaterialPoint();
		HaveMaterialPoint.text = haveMaterialPoint.ToString();

		haveGold = GoeUserStatusManager.Instance.GetGold();
		HaveCoin.text = haveGold.ToString();

		// お守りの数で画像を変更する
		switch( EquipChange.GetItemCategory() )
		{
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
				HavePoolExpVal = GoeUserStatusManager.Instance.GetPoolEXP( 0 );
				PoolEXPSprite.spriteName = "ic_result_ball_weapon01";
				break;

			case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
				HavePoolExpVal = GoeUserStatusManager.Instance.GetPoolEXP( 1 );
				PoolEXPSprite.spriteName = "ic_result_ball_acc01";
				break;
			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
				HavePoolExpVal = GoeUserStatusManager.Instance.GetPoolEXP( 2 );
				PoolEXPSprite.spriteName = "ic_result_ball_princess01";
				break;

			case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
				HavePoolExpVal = GoeUserStatusManager.Instance.GetPoolEXP( 3 );
				PoolEXPSprite.spriteName = "ic_result_ball_princess_acc";
				break;
		}

		HavePoolEXP.text = HavePoolExpVal.ToString(); 
	}

	private void UpdateCharacterInfo()
	{
		Icon.SetLevel( CharaInfo.charaLevel );
		Icon.SetIconJob( CharaInfo.charaJob, false );
		int NormalJobID = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID( CharaInfo.charaJob );
		if ( GoeGenericFunction.Instance.CheckOpenRank6() == true )
		{
			Icon.SetAttribute( GoeGenericFunction.Instance.GetCharaAttributeID( NormalJobID ) );
		}
		else
		{
			Icon.SetAttribute( -1 );
		}

		// The cap is read from the levelups table row for the current level.
		CharaMaxEXP = GoeDataTableManager.Instance.GetIntFromLabel( "levelups", CharaInfo.charaLevel, "exp_ball_0" );
		CharaEXP.text = CharaInfo.charaExp.ToString() + "/" + CharaMaxEXP.ToString();

		NorvaLixHpAnimation.AnimeType AnimeNum = NorvaLixHpAnimation.AnimeType.None;
		float CharacterHPPercent = 0.0f;
		// The float cast avoids integer division; 450 of 1000 experience fills the bar to 0.45,
		// and 0 experience leaves it empty.
		if ( CharaInfo.charaExp > 0 )
		{
			CharacterHPPercent = CharaInfo.charaExp / (float)CharaMaxEXP;
		}
		EXPBar.SetHp( CharacterHPPercent, AnimeNum );
	}

	public void StartEffectGrant()
	{
		// move 演出開始位置
		Vector3 startPos = PoolEXPSprite.transform.position + new Vector3( 0f, 0f, -2f );

		// プレファブ展開
		GameObject moveObject = Instantiate( movePrefab, startPos, Quaternion.identity ) as GameObject;
		Transform tr = moveObject.transform;
		tr.localScale = Vector3.one;

		// まずプレファブから必要なコンポーネントを取ってくる(GetComponent()を使用)
		BriterenHomingSkill HomingSkill = moveObject.GetComponent<BriterenHomingSkill>();

		// プレハブに入っている情報初期化
		// コンポーネント ホーミングスキル
		// メソッド SetNotifyFunction() プレハブから呼び元のゲームオブジェクトを操作できるようにする
		HomingSkill.SetNotifyFunction( this.gameObject, "EndFffect", 0 );

		// "GoMove" アイテムアイコンへ向けて移動開始
		HomingSkill.GoMove( ItemIconBase.transform, 0 );

		// Starts the number animations while ItemInfo still holds the values read before the
		// grant; OldItemEXP was captured at the last refresh.
		StartNumberEffectGrant();
		// Re-reads the item so the mastery check below uses what the status manager holds now, not
		// what was read when the dialog was last filled.
		ItemInfo = GoeUserStatusManager.Instance.GetItemInfo( SelectItemID );

		TotalCutInCount = 0;
		CutInCount = 0;
		// One delegate serves both cut-ins; each close calls closedCutIt once.
		ClosedCutInDelegate Func = new ClosedCutInDelegate( closedCutIt ); 
		if ( ItemInfo.itemMaster == (int)NorvaLixGlobalParameter.ITEM_MASTER_FLAG.MAX )
		{
			bool itemMax = false;
			// itemMax tells the mastery cut-in whether the item has also reached the upgrade level
			// cap.
			if ( ItemInfo.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel )
			{
				itemMax = true;
			}
			else
			{
				itemMax = false;
			}

			QuataTec.ResultType resultType = QuataTec.ResultType.ResultTypeNum;
			switch( EquipChange.GetItemCategory() )
			{
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON:
					resultType = QuataTec.ResultType.weapon;
					break;
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE:
					resultType = QuataTec.ResultType.acce;
					break;
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS:
					resultType = QuataTec.ResultType.prince;
					break;
				case GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE:
					resultType = QuataTec.ResultType.princeAcce;
					break;
			}
			
			// The count is raised before the coroutine starts, and each cut-in waits a second
			// first, so TotalCutInCount is final before any cut-in can close.
			TotalCutInCount ++;
			StartCoroutine( WaitEffectGrantforGrantMasteCutIn( resultType, Func, itemMax ) );
		}

		// Queues a level-up cut-in when the grant reaches the cap: with a cap of 1000, 900
		// experience plus 150 granted gives 1050, which triggers it.
		if ( CharaMaxEXP <= ( OldCharaEXP + CheckDialog.GetgrantEXP() ) )
		{
			TotalCutInCount ++;
			StartCoroutine( WaitEffectGrantforLevelUpCutIn( Func ) );
		}
	}

	IEnumerator WaitEffectGrantforGrantMasteCutIn( QuataTec.ResultType type, ClosedCutInDelegate msg, bool isMax )
	{
	    yield return new WaitForSeconds( 1.0f );	// カラクリ演出とデータ取得同期用 //伸ばすと差がおおきくなるのでなるべく減らない方向で
		
		// Passes the selected ID so the cut-in can show the mastered item.
		cutInController.startGrantMaster( type, msg, isMax, SelectItemID );
	}

	IEnumerator WaitEffectGrantforLevelUpCutIn( ClosedCutInDelegate msg )
	{
	    yield return new WaitForSeconds( 1.0f );	// カラクリ演出とデータ取得同期用 //伸ばすと差がおおきくなるのでなるべく減らない方向で
		
		cutInController.startLevelUp( NowLevel, msg );
	}

	private void closedCutIt()
	{
		CutInCount ++;
		// With two queued cut-ins, the first close only raises the count to 1; the second makes it
		// 2 and triggers a single refresh of the dialog and item list.
		if ( CutInCount >= TotalCutInCount )
		{
			UpdateDialogFunction( SelectItemID );
			EquipChange.ReCreateItemListStart();
			EquipChange.UpdateItemUpGradeAchievement( EquipChange.GetSelectCategory() );
		}
	}

	public void EndFffect( int numData )
	{
	}

	// PP、キャラEXP、武器EXP演出開始
	private void StartNumberEffectGrant()
	{
		// The pool counts down by the granted amount while character and item experience count up
		// over the same one-second span.
		NumberAnimation[ 0 ].SetNum( HavePoolExpVal, HavePoolExpVal - CheckDialog.GetgrantEXP(), 1.0f );
		int newCharaEXP = OldCharaEXP + CheckDialog.GetgrantEXP();
		// Character experience is capped at CharaMaxEXP, so the bar and label stop at full instead
		// of passing the current level's cap.
		if ( CharaMaxEXP <= newCharaEXP )
		{
			newCharaEXP = CharaMaxEXP;
		}
		NumberAnimation[ 1 ].SetNum( OldCharaEXP, newCharaEXP, 1.0f );
		NumberAnimation[ 2 ].SetNum( OldItemEXP, OldItemEXP + CheckDialog.GetgrantEXP(), 1.0f );
		float decPercent = newCharaEXP / (float)CharaMaxEXP;
		EXPBar.SetHp( decPercent, NorvaLixHpAnimation.AnimeType.EaseOut );
		NowGrantEffect = true;
	}

	private void UpdateGrantNumber()
	{
		// Labels show the animations' in-flight values each frame until all three report that they
		// have finished.
		HavePoolEXP.text = NumberAnimation[ 0 ].GetNowRealVal().ToString();
		CharaEXP.text = NumberAnimation[ 1 ].GetNowRealVal().ToString() + "/" + CharaMaxEXP.ToString();
		MaxEXP.text = NumberAnimation[ 2 ].GetNowRealVal().ToString() + "/" + MaxItemEXP.ToString();

		if ( NumberAnimation[ 0 ].GetisEffect() == false &&
			 NumberAnimation[ 1 ].GetisEffect() == false &&
			 NumberAnimation[ 2 ].GetisEffect() == false )
		{
			NowGrantEffect = false;

			// With cut-ins queued, the refresh is left to closedCutIt; clearing NowGrantEffect
			// above stops Update from polling again either way.
			if ( TotalCutInCount > 0 )
			{	// カットイン演出があるのでスキップ
				return;
			}
			else
			{	// カットイン演出がないので下記処理
				UpdateDialogFunction( SelectItemID );
				EquipChange.ReCreateItemListStart();
				EquipChange.UpdateItemUpGradeAchievement( EquipChange.GetSelectCategory() );
			}
		}
	}

	public void TapEquipButton()
	{
		// 装備しているとき付けれないように
		bool EquipItemBool = false;
		if ( EquipChange.EquipWeaponID == SelectItemID )
		{
			EquipItemBool = true;
		}
		if ( EquipChange.EquipAccseID == SelectItemID )
		{
			EquipItemBool = true;
		}
		if ( EquipChange.EquipPrincessID == SelectItemID )
		{
			EquipItemBool = true;
		}
		if ( EquipChange.EquipPrincessAccseID[ 0 ] == SelectItemID )
		{
			EquipItemBool = true;
		}
		if ( EquipChange.EquipPrincessAccseID[ 1 ] == SelectItemID )
		{
			EquipItemBool = true;
		}

		// The check above matches the one that greys out the button, so an equipped item only gets
		// an OK popup here.
		if ( EquipItemBool )
		{
			// すでに装備中のアイテムなので付け外せません!!
			CallBack.CallBack CB = new CallBack.CallBack( PopupClose );
			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, CB, 20000083, null );
			return;
		}

		// EquipChange does the actual equipping, and then the dialog closes.
		EquipChange.TapEquipButton();
		CloseDialog();
	}

	public void TapUpGradeButton()
	{
		CallBack.CallBack CB = new CallBack.CallBack( PopupClose );

		// Guards run in a fixed order: tutorial not done, already at max level, not mastered, then
		// not enough points or coins. Each one shows an OK popup and returns.
		if ( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.ItemUpgrade ) == 0 )
		{//強化チュートリアル
			ArrayList sendData = new ArrayList();
			sendData.Add( GoeDynamicStatusManager.Instance.DrawItemUpGradeLevel );
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CB, 20000038, sendData );
			return;
		}

		if ( ItemInfo.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel )
		{//強化済
			ArrayList sendData = new ArrayList();
			sendData.Add( GoeUpGradeScene.MaxUpgradeLevel );
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CB, 20000057, sendData );
			return;
		}

		if ( ItemInfo.itemMaster != (int)NorvaLixGlobalParameter.ITEM_MASTER_FLAG.MAX )
		{//限界突破できない
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CB, 20000070, null );
			return;
		}

		// Uses balances and costs cached at the last refresh rather than reading them again.
		if ( haveMaterialPoint < needPoint ||
			 haveGold < totalNeedCoin )
		{//限界突破できない
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CB, 20000115, null );
			return;
		}

		EquipChange.EquipScene.StartWaitBackEffectOther();
		// Passing every guard opens the confirmation-check panel, which carries out the upgrade.
		EquipChange.EquipScene.ActhiveController.SetActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_CONFIRMATION_CHECK );
	}
	
	private void TapGrantButton()
	{
		CallBack.CallBack CB = new CallBack.CallBack( PopupClose );

		// Granting is refused when the pool is empty or negative, and also when the item is
		// already mastered; otherwise the same confirmation-check panel opens.
		if ( HavePoolExpVal <= 0 )
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CB, 20000113, null );
			return;
		}

		if ( ItemInfo.itemMaster == (int)NorvaLixGlobalParameter.ITEM_MASTER_FLAG.MAX )
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CB, 20000114, null );
			return;
		}

		EquipChange.EquipScene.StartWaitBackEffectOther();
		EquipChange.EquipScene.ActhiveController.SetActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_CONFIRMATION_CHECK );
	}

	public void TapCancelButton()
	{
		CloseDialog();
	}

	private void TapMagicPointButton()
	{
		// Records the scene name and the next scene before backing out of the equip scene.
		GoeSceneManager.Instance.LastCallGuiSceneName = "Magicpot";
		GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.ITEMSELL;
		EquipChange.EquipScene.TapTopBackButton();
	}

	public void CloseDialog()
	{
		// For an NGUI tweener, enabled means it is still playing, so a close request during the
		// open or close animation is ignored.
		if ( DialogTween.enabled == true )
		{
			return;
		}

		EquipChange.UpdateSecondMask( false );

		EquipChange.EquipScene.StartWaitBackEffectOther();
		DrawItemConfirmationDialog = false;
		TweenType = TWEEN_TYPE.CLOSE;
		DialogTween.Play( false );
	}

	private void CloseCofirmationDialog()
	{
		// Only the end of a close tween deactivates the confirmation panel and re-anchors the
		// ticker.
		if ( TweenType == TWEEN_TYPE.CLOSE )
		{
			EquipChange.EquipScene.ActhiveController.SetNotActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.IMTE_CONFIRMATION );
			EquipChange.EquipScene.UpdateSupporterTickerAnchor();
		}
	}

	public void RecyclingIcon()
	{
		// Returns the shared icon to the pool; UpdateSelectEquipItemParam creates it only when the
		// field is null.
		if( ItemIcon != null ) {
			GoeIconPoolManager.Instance.RecycleItemIcon( ItemIcon );
		}
	}

	// ポップアップ処理
	void PopupClose( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	public int GetHavePoolExpVal()
	{
		return HavePoolExpVal;
	}

	void Update()
	{
		// Polling runs only between StartNumberEffectGrant and the point where all three
		// animations finish.
		if ( NowGrantEffect == true )
		{
			UpdateGrantNumber();
		}
	}
}
