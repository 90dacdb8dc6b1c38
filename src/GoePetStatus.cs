/*
 * Fills a supporter status panel for one supporter. Each call first resets every label to
 * placeholder text 4000052, shows the "no item" and "no skill" sprites, hides the skill icon and
 * frame, and hides any existing item icon. Then, for a nonzero id, it fills the labels, icon and
 * experience bar. The one-argument overload reads the level and gauge from the user's inventory
 * and fills the labels only for owned supporters. The five-argument overload takes level and
 * experience directly and adds caller-supplied attack and HP bonuses. The icon is kept and reused
 * across calls until RecyclingIcon returns it to the pool.
 */
using UnityEngine;


//===================================================================
//--                  サポーターステータス画面                  
//-------------------------------------------------------------------
//  2012.11.28
//-------------------------------------------------------------------
//<summary>
//サポーターマネージャ内で使用する
//</summary>

public class GoePetStatus : MonoBehaviour {
	//============================================
	//public
	//変数
	//============================================
	//サポーター機能パーツ

	//サポーター名
	public UILabel PetName;
	//スキル名
	public UILabel PetSkillName;
	//スキルレベル
	public UILabel PetSkillLevel;
	//サポーターレベル
	public UILabel PetLevel;
	//攻撃力
	public UILabel AtkLabel;
	//HP
	public UILabel HPLabel;
	//サポーター属性
	public UILabel TypeLAbel;
	//経験値
	public UILabel Exp;
	//以下参照用
	
    //スキルアイコン
	public UISprite PetSkillIcon;
	//サポーターなしアイコン
	public UISprite NonItemIcon;
	//スキルなしアイコン
	public UISprite NonSkillIcon;
    //スキルアイコン枠
	public UISprite SkillFrame;

	/// <summary>
	/// Its width is set to 300 in horizontal screen aspect and 410 otherwise before the fill
	/// fraction is applied.
	/// </summary>
	public NorvaLixHpAnimation EXPBar;

	/// <summary>
	/// Parent for the pooled item icon, which is placed at its local origin with unit scale.
	/// </summary>
	public GameObject IconBase;

	/// <summary>
	/// Kept across calls; each reset hides it, and it is shown again whenever a nonzero id is set.
	/// </summary>
	private GameObject PetIcon;


	//============================================
	//public functions
	//============================================

	//===========================================
	//選択したペット情報の更新
	//===========================================
	public void UpdatePetStatus(int _supID)
	{
		//------------------------------------
		//HPバー
		//------------------------------------
		EXPBar.SetHp(0.0f , NorvaLixHpAnimation.AnimeType.None);



		//------------------------------------
		//初期化
		//------------------------------------
		string nullString   = GoeDataTableManager.Instance.GetText(4000052);
		// Reset block: every text label gets the placeholder so a zero id or an unknown row leaves
		// no stale values from the previous supporter.
		PetName.text        = nullString;
		// The placeholder goes into the level format's %d slot instead of a number.
		PetLevel.text       = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", nullString);
		AtkLabel.text       = nullString;
		HPLabel.text        = nullString;
		TypeLAbel.text      = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", nullString);  
		PetSkillName.text   = nullString;
		// Skill level is blanked rather than given the placeholder.
		PetSkillLevel.text  = string.Empty;  
		// Experience shows "0/0" until an owned supporter fills it.
		Exp.text            = "0/0";
        
        // 経験値ゲージ初期化
		EXPBar.SetHp(0.0f , NorvaLixHpAnimation.AnimeType.None);
      
		// Empty state: only the "no item" and "no skill" sprites are visible.
		PetSkillIcon.enabled    = false;
		NonItemIcon.enabled     = true;
		NonSkillIcon.enabled    = true;
		SkillFrame.enabled      = false;

		if (PetIcon != null) {
			// Hidden rather than returned to the pool, so id 0 keeps the icon for reuse by a later
			// call.
			PetIcon.SetActive(false);
		}

		//------------------------------------
		//サポーター情報更新
		//------------------------------------
		int supID = _supID;
		// An id of 0 stops here with the reset panel.
		if (supID != 0)
		{
			//テーブル取得
			GoeTableData supTable = GoeDataTableManager.Instance.GetTableData("supporter_data");
			//アイテム所持データ
			GoeInventoryInfo item = GoeUserStatusManager.Instance.GetItemInfo(supID);

			// The row is looked up by id and, when owned, by the owned level.
			int supData = (item != null) ? GoeDataTableManager.Instance.GetSupporterDataID(supID, item.itemLevel) : GoeDataTableManager.Instance.GetSupporterDataID(supID);
			// The rank from the item table gives the level cap for the level label and the
			// experience check.
			int rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", supID, "rank");
			int maxlv = GoeGenericFunction.Instance.GetSupporterMaxLevel(rank);

			//テーブルが存在すれば
			if (supTable.ContainsId(supData) && item != null)
			{
				// Labels are filled only when the row exists and the supporter is owned; an
				// unowned id still gets its icon but keeps the placeholder text.
				PetName.text = GoeDataTableManager.Instance.GetText(supTable.GetIntFromId(supData, "name_text_id"));
				// Below the cap the owned level is shown as "level/cap"; at the cap, text 2017128
				// replaces the number.
				if (item.itemLevel != maxlv)
				{
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", item.itemLevel.ToString()) + "/" + maxlv.ToString();
				}
				else
				{
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", GoeDataTableManager.Instance.GetText(2017128)) + "/" + maxlv.ToString();
				}
				// Attack and HP are computed at the owned level, with the last flag true, unlike
				// the five-argument overload.
				AtkLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, item.itemLevel, true, true).ToString();
				HPLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, item.itemLevel, false, true).ToString();
				TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", GoeGenericFunction.Instance.GetSupporterType(supID));
				PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillName(supID, item.itemLevel);
				PetSkillLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", supTable.GetIntFromId(supData, "skilllv").ToString());
				PetSkillIcon.enabled = true;
				PetSkillIcon.atlas = GoeDynamicStatusManager.Instance.SupporterSkillIconAtlas;
                PetSkillIcon.spriteName = GoeGenericFunction.Instance.GetSupporterSkillIcon( supID , item.itemLevel );  
				
				// Swaps the "no skill" sprite for the skill frame once a skill icon is set.
				NonSkillIcon.enabled = false;
				SkillFrame.enabled = true;
			}
				
			//生成済みになっていなければ生成
			if ( PetIcon == null )
			{
                // First use draws an icon from the pool under IconBase.
                PetIcon = GoeIconPoolManager.Instance.CreateItemIcon( supID , false , false , 0 , -1 , -1 , false , IconBase.transform );
				PetIcon.transform.localScale = Vector3.one;
                PetIcon.transform.localPosition = Vector3.zero ;
            }
			//一度生成したものは流用
			else
			{
				// Reactivated because the reset above hid it, then re-initialised for the new id.
				PetIcon.SetActive(true);
				GoeItemIcon icon = PetIcon.GetComponent<GoeItemIcon>();
				if ( icon != null )
				{
					icon.AllErase();
					icon.Init(supID,false,false,0,-1,-1,false);
					icon.changeComit(false);
				}
            }

            // Cleared for any nonzero id, owned or not, since an icon is now shown.
            NonItemIcon.enabled = false;

			//所持している場合
			if (item != null)
			{
				// The row's "exp" value is the denominator for both the text and the bar.
				int supEXP = supTable.GetIntFromId(supData, "exp");
				//LVが最大の場合
				if( GoeGenericFunction.Instance.GetSupporterMaxLevel(rank) <= item.itemLevel )
				{
					// At or above the cap the experience reads "-".
					Exp.text		= "-";
				}
				else
				{
					// E.g. gauge 30 with a row exp of 120 shows "30/120".
					Exp.text		= item.itemGage.ToString() + "/" + supEXP.ToString();
				}
				

				// 経験値ゲージアニメーション
				//------------------------------------
				float nowHP = 0.0f;
				// Defaults to an empty, unanimated bar unless the gauge changes them below.
				NorvaLixHpAnimation.AnimeType animType = NorvaLixHpAnimation.AnimeType.None;
				//HPバー初期化inScene
				if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
				{
					// Horizontal aspect uses the narrower bar, 300 against 410.
					EXPBar.SetHpWidth(300f ,false);
				}
				else
				{
					EXPBar.SetHpWidth(410.0f ,false);
				}
                if (item.itemGage != 0)
                {
                    // A nonzero gauge eases the bar in; a zero gauge leaves it unanimated.
                    animType = NorvaLixHpAnimation.AnimeType.EaseOut;
                }

				if (item.itemGage > 0)
				{
					// Fill fraction, e.g. 30 of 120 gives 0.25.
					nowHP = item.itemGage / (float)supEXP;
				}
             
                EXPBar.SetHp(nowHP ,animType);
			}
		}
	}

	//===========================================
	//選択したペット情報の更新
	//===========================================
	public void UpdatePetStatus(int supID,int lv , int exp , int _atk ,int _hp)
	{
		//------------------------------------
		//初期化
		//------------------------------------
		string nullString   = GoeDataTableManager.Instance.GetText(4000052);
		// Second overload: the level and exp come from the caller and ownership is not checked.
		// The same reset as the first overload runs first.
		PetName.text        = nullString;
		PetLevel.text       = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", nullString);
		AtkLabel.text       = nullString;
		HPLabel.text        = nullString;
		TypeLAbel.text      = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", nullString);  
		PetSkillName.text   = nullString;
		PetSkillLevel.text  = string.Empty;  
		Exp.text            = "0/0";
		EXPBar.SetHp(0.0f , NorvaLixHpAnimation.AnimeType.None);
      
		PetSkillIcon.enabled    = false;
		NonItemIcon.enabled     = true;
		NonSkillIcon.enabled    = true;
		SkillFrame.enabled      = false;

		if (PetIcon != null) {
			PetIcon.SetActive(false);
		}


		//------------------------------------
		//サポーター情報更新
		//------------------------------------
		if (supID != 0)
		{
			//テーブル取得
			GoeTableData supTable = GoeDataTableManager.Instance.GetTableData("supporter_data");
			// The row is chosen by the given level, not by an inventory entry.
			int supData = GoeDataTableManager.Instance.GetSupporterDataID(supID,lv);
			int rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", supID, "rank");
			int maxlv = GoeGenericFunction.Instance.GetSupporterMaxLevel(rank);

			//テーブルが存在すれば
			if (supTable.ContainsId(supData))
			{
				PetName.text = GoeDataTableManager.Instance.GetText(supTable.GetIntFromId(supData, "name_text_id"));
				if (lv != maxlv)
				{
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", lv.ToString()) + "/" + maxlv.ToString();
				}
				else
				{
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", GoeDataTableManager.Instance.GetText(2017128)) + "/" + maxlv.ToString();
				}
				
				// Base values are taken with the last flag false, then the caller's bonuses are
				// added, e.g. atk 100 plus _atk 25 shows "125".
				int atk = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, lv, true, false);
				int hp = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, lv, false, false);
				AtkLabel.text = ( atk + _atk ).ToString();
				HPLabel.text = ( hp + _hp ).ToString();
				TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", GoeGenericFunction.Instance.GetSupporterType(supID));
				PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillName(supID, lv);
				PetSkillLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", supTable.GetIntFromId(supData, "skilllv").ToString());
				PetSkillIcon.enabled = true;
				PetSkillIcon.atlas = GoeDynamicStatusManager.Instance.SupporterSkillIconAtlas;
                PetSkillIcon.spriteName = GoeGenericFunction.Instance.GetSupporterSkillIcon( supID , lv );
				
				// Swaps the "no skill" sprite for the frame once a skill icon is set.
				NonSkillIcon.enabled = false;
				SkillFrame.enabled = true;
			}
				
			//生成済みになっていなければ生成
			if ( PetIcon == null )
			{
                PetIcon = GoeIconPoolManager.Instance.CreateItemIcon( supID , false , false , 0 , -1 , -1 , false , IconBase.transform );
				PetIcon.transform.localScale = Vector3.one;
				PetIcon.transform.localPosition = Vector3.zero ;
            }
			//一度生成したものは流用
			else
			{
				// Shown again after the reset hid it, then re-initialised for the new id.
				PetIcon.SetActive(true);
				GoeItemIcon icon = PetIcon.GetComponent<GoeItemIcon>();
				if ( icon != null )
				{
					icon.AllErase();
					icon.Init(supID,false,false,0,-1,-1,false);
					icon.changeComit(false);
				}
			}

			// Cleared for any nonzero id because an icon is now shown.
			NonItemIcon.enabled = false;

			int supEXP = supTable.GetIntFromId(supData, "exp");
			//LVが最大の場合
			if( GoeGenericFunction.Instance.GetSupporterMaxLevel(rank) <= lv )
			{
				// At or above the cap the experience reads "-".
				Exp.text		= "-";
			}
			else
			{
				// E.g. exp 45 with a row exp of 90 shows "45/90".
				Exp.text		= exp.ToString() + "/" + supEXP.ToString();
			}
				


			// 経験値ゲージアニメーション
			//------------------------------------
			float nowHP = 0.0f;
			NorvaLixHpAnimation.AnimeType animType = NorvaLixHpAnimation.AnimeType.None;
			//HPバー初期化inScene
			if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
			{
				EXPBar.SetHpWidth(300f ,false);
			}
			else
			{
				EXPBar.SetHpWidth(410.0f ,false);
			}
            if (exp != 0)
            {
                // Any nonzero exp eases in, including negative values, which still leave the
                // fraction at 0.
                animType = NorvaLixHpAnimation.AnimeType.EaseOut;
            }

			if (exp > 0)
			{
				// Fill fraction, e.g. 45 of 90 gives 0.5.
				nowHP = exp / (float)supEXP;
			}
                        
			// Only this overload sets finAwake on the bar, and it does so before calling SetHp.
			EXPBar.finAwake = true;
            EXPBar.SetHp(nowHP ,animType);
		}
	}


	//===========================================
	//終了時
	//===========================================
	public void RecyclingIcon()
	{
		//プールに戻す
		if(PetIcon)
		{
			// Returns the icon to the pool and clears the reference so the next update creates a
			// fresh one.
			GoeIconPoolManager.Instance.RecycleItemIcon(PetIcon);
			PetIcon = null;
		}
	}
}
