/*
 * Fills a supporter preview view from one supporter id and level. It writes the name, level,
 * attack, HP, type and skill labels from the "supporter_data" and "itemdatas" tables, then shows a
 * pooled item icon under IconBase and sets the experience bar. It builds a player avatar from a
 * weapon id and, through a coroutine, a pet avatar, both under ModelRoot, then opens the mask and
 * starts RSSGUI. UpdatePetPreView reads experience from the user's inventory, while
 * UpdatePetPreViewOther takes it as an argument. The back-button handlers are guarded by
 * WaitUpdatePreView and BackScene; each tears down the avatars and mask before forwarding to one
 * of three caller screens. OnDisable destroys the avatars and returns the icon to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

//===================================================================
//--                  サポーターステータス画面                  
//-------------------------------------------------------------------
//  2012.11.28
//-------------------------------------------------------------------
public class GoePetPreView : MonoBehaviour {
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
    //現在経験値
    public UILabel NowExp;
    //最大経験値
    public UILabel MaxExp;
    //スキルアイコン
    public UISprite PetSkillIcon;

	/// <summary>
	/// Status, List and FriendStatus are the screens a back tap can return to; each
	/// TapPetBackButton handler forwards to exactly one of them.
	/// </summary>
	public GoeItemEquipStatus Status;
	public GoeListItemCollection List;
    public GoeRankingFriendStatusScene FriendStatus;

    /// <summary>
    /// Started at the end of both update methods with the same id and level the view was filled
    /// from, including id 0.
    /// </summary>
    public BriterenRssGUI RSSGUI;

    /// <summary>
    /// Its width is reset to 250 before every fill, so the fraction passed to SetHp is drawn
    /// against that width.
    /// </summary>
    public NorvaLixHpAnimation EXPBar;

    //サポーター
    private GameObject PetIcon;

    /// <summary>
    /// Parent transform for the pooled supporter icon; the icon is placed at its local origin with
    /// unit scale.
    /// </summary>
    public GameObject IconBase;
	/// <summary>
	/// Parent for both the player and pet avatars, which are positioned in its local space with
	/// modelZpos as depth.
	/// </summary>
	public GameObject ModelRoot;
    
    /// <summary>
    /// Mask hidden in Awake, opened by GoeMaskManager at the end of each update and closed again
    /// when leaving through a back button.
    /// </summary>
    public GoeMaskAnimation ma;

    //プロパティ
    //サポーター
    private BriterenAvatar PetAva { get; set; }

    //プレイヤー
    private BriterenAvatar Player { get; set; }

	/// <summary>
	/// Set by the first accepted back tap so repeated taps return early; each update clears it so
	/// the view can be left again.
	/// </summary>
	private bool BackScene = false;

	// キャラが回転する速さ
	public float rotationSpeed = 200.0f;

	private float rotAnglePlayer = 150.0f;

	public int defaultTitleSize = 100;

    //コンポーネント取得_Awake
    void Awake() {

        //安全のためマスクを閉じておく
        if ( ma != null )
        {
            // Kept inactive until an update opens it, so the view does not start covered by a
            // stale mask.
            ma.gameObject.SetActive( false );
        }
    }

	/// <summary>
	/// True from the start of CreatePetAvatar until the pet is placed; every back handler returns
	/// immediately while it is set.
	/// </summary>
	private bool WaitUpdatePreView = false;

	//===========================================
	//OnEnable
	//===========================================
	void OnEnable()
	{
	}

    //OnDisable
    void OnDisable() {

        //アバター削除
        DeleteAvatar();

        //アイコン削除
        if ( PetIcon != null ) 
		{
			// The icon goes back to the pool only while the pool manager exists, but the reference
			// is cleared either way so the next update creates a fresh icon.
			if(GoeIconPoolManager.Instance != null)
			{
				GoeIconPoolManager.Instance.RecycleItemIcon(PetIcon);
			}
			PetIcon = null;
        }
    }

	/// <summary>
	/// The id, level and weapon drive everything; with id 0 all supporter work is skipped and only
	/// the mask, RSS start and BackScene reset run. Experience comes from the user's inventory
	/// entry for id.
	/// </summary>
	public void UpdatePetPreView(int id,int lv,int weapon)
	{
		//------------------------------------
		//サポーター情報更新
		//------------------------------------
		int supID = id;
		if (supID != 0)
		{
			//テーブル取得
			GoeTableData supTable = GoeDataTableManager.Instance.GetTableData("supporter_data");
			// The table row is chosen by both id and level, while rank comes from the item table
			// and yields the level cap used in the level label and experience checks.
			int supData = GoeDataTableManager.Instance.GetSupporterDataID(supID,lv);
			int rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", supID, "rank");
			int maxlv = GoeGenericFunction.Instance.GetSupporterMaxLevel(rank);

			//テーブルが存在すれば
			if (supTable.ContainsId(supData))
			{
				PetName.text = GoeDataTableManager.Instance.GetText(supTable.GetIntFromId(supData, "name_text_id"));
				// Below the cap the level number is put into the %d slot, e.g. lv 5 with cap 30
				// gives the format with "5" followed by "/30"; at the cap, text 2017128 replaces
				// the number instead.
				if (lv != maxlv)
				{
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", lv.ToString()) + "/" + maxlv.ToString();
				}
				else
				{
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", GoeDataTableManager.Instance.GetText(2017128)) + "/" + maxlv.ToString();
				}
				// The second flag selects attack (true) for AtkLabel and HP (false) for HPLabel;
				// the last flag is true here, unlike GoePetStatus, which passes false and adds its
				// own bonuses.
				AtkLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, lv, true, true).ToString();
				HPLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, lv, false, true).ToString();
				TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", GoeGenericFunction.Instance.GetSupporterType(supID));
				PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillName(supID, lv);
				PetSkillLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", supTable.GetIntFromId(supData, "skilllv").ToString());
				PetSkillIcon.enabled = true;
				PetSkillIcon.atlas = GoeDynamicStatusManager.Instance.SupporterSkillIconAtlas;
                PetSkillIcon.spriteName = GoeGenericFunction.Instance.GetSupporterSkillIcon(supID, lv);
			}

			//生成済みになっていなければ生成
			if ( PetIcon == null )
			{
                // The first update draws an icon from the pool under IconBase and normalises its
                // scale and position.
                PetIcon = GoeIconPoolManager.Instance.CreateItemIcon( supID , false , false , 0 , -1 , -1 , false , IconBase.transform );
				PetIcon.transform.localScale = Vector3.one;
				PetIcon.transform.localPosition = Vector3.zero ;
            }
			//一度生成したものは流用
			else
			{
				// Later updates keep the same icon object and re-initialise it for the new id with
				// AllErase, Init and changeComit instead of drawing another from the pool.
				GoeItemIcon icon = PetIcon.GetComponent<GoeItemIcon>();
				if ( icon != null )
				{
					icon.AllErase();
					icon.Init(supID,false,false,0,-1,-1,false);
					icon.changeComit(false);
				}
            }

			//アイテム所持データ
			GoeInventoryInfo item = GoeUserStatusManager.Instance.GetItemInfo(supID);

			// The row's "exp" column is both the MaxExp text and the denominator of the bar
			// fraction.
			int supEXP = supTable.GetIntFromId(supData, "exp");
			//アイテム習得していない場合
			if (item == null)
			{
				// Not owned: shows 0 against the row's exp value.
				NowExp.text = "0";
				MaxExp.text = supEXP.ToString();
			}
			else
			{
				//LVが最大の場合
				if( GoeGenericFunction.Instance.GetSupporterMaxLevel(rank) <= item.itemLevel )
				{
					// Owned and at or above the cap, judged by the inventory level rather than the
					// lv argument: both labels show "-".
					NowExp.text		= "-";
					MaxExp.text		= "-";
				}
				else
				{
					NowExp.text		= item.itemGage.ToString();
					MaxExp.text     = supEXP.ToString();
				}
			}

			// 経験値ゲージアニメーション
			//------------------------------------
			NorvaLixHpAnimation.AnimeType animType;
			//HPバー初期化inScene
			EXPBar.SetHpWidth(250.0f ,false);

			//データ無し
			if (item == null)
			{
                animType = NorvaLixHpAnimation.AnimeType.None;

				// No inventory entry: the bar is set empty with no animation.
				EXPBar.SetHp(0.0f , animType);
				
			}
			//データ有り
			else
			{
                // Animation is EaseOut only when the stored gauge is nonzero; a zero gauge snaps
                // to empty.
                animType = NorvaLixHpAnimation.AnimeType.None;
                if(item.itemGage != 0){
                    animType = NorvaLixHpAnimation.AnimeType.EaseOut;
                }

				float nowHP = 0.0f;
				if (item.itemGage > 0)
				{
					// Fraction of the row's exp, e.g. gauge 30 of 120 gives 0.25; this runs even
					// at the cap, where the labels show "-".
					nowHP = item.itemGage / (float)supEXP;
				}

                EXPBar.SetHp(nowHP ,animType);
			}

			//　プレイヤーアニメーション
            UpdatePlayerModel(weapon);

            //サポーターアニメーション
            StartCoroutine( "CreatePetAvatar" , supID );
        }

        //マスク開く
        if ( ma != null )
        {
            // Opened after the supporter work, so it also opens when id is 0.
            GoeMaskManager.Instance.OpenMask(ma ,0.2f , 0.75f );
        }

        // RSS is started with the raw arguments, not the looked-up row id.
        RSSGUI.StartRSS(id,lv);

		// Re-enables back taps for the freshly shown supporter.
		BackScene = false;
	}

	/// <summary>
	/// Same flow as UpdatePetPreView, but exp is supplied by the caller instead of read from the
	/// inventory, and the cap check uses lv.
	/// </summary>
	public void UpdatePetPreViewOther(int id,int lv,int weapon , int exp)
	{
		//------------------------------------
		//サポーター情報更新
		//------------------------------------
		int supID = id;
		if (supID != 0)
		{
			//テーブル取得
			GoeTableData supTable = GoeDataTableManager.Instance.GetTableData("supporter_data");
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
				AtkLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, lv, true, true).ToString();
				HPLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(supID, lv, false, true).ToString();
				TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", GoeGenericFunction.Instance.GetSupporterType(supID));
				PetSkillName.text = GoeGenericFunction.Instance.GetSupporterSkillName(supID, lv);
				PetSkillLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", supTable.GetIntFromId(supData, "skilllv").ToString());
				PetSkillIcon.enabled = true;
				PetSkillIcon.atlas = GoeDynamicStatusManager.Instance.SupporterSkillIconAtlas;
				PetSkillIcon.spriteName = GoeGenericFunction.Instance.GetSupporterSkillIcon(supID, lv);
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
				GoeItemIcon icon = PetIcon.GetComponent<GoeItemIcon>();
				if ( icon != null )
				{
					icon.AllErase();
					icon.Init(supID,false,false,0,-1,-1,false);
					icon.changeComit(false);
				}
			}

			int supEXP = supTable.GetIntFromId(supData, "exp");
			//LVが最大の場合
			if( GoeGenericFunction.Instance.GetSupporterMaxLevel(rank) <= lv )
			{
				// At or above the cap both labels show "-".
				NowExp.text		= "-";
				MaxExp.text		= "-";
			}
			else
			{
				NowExp.text		= exp.ToString();
				MaxExp.text     = supEXP.ToString();
			}

			// 経験値ゲージアニメーション
			//------------------------------------
			NorvaLixHpAnimation.AnimeType animType;
			//HPバー初期化inScene
			EXPBar.SetHpWidth(250.0f ,false);

			//データ無し
			if (exp == 0)
			{
                // Zero experience: empty bar, no animation.
                animType = NorvaLixHpAnimation.AnimeType.None;

				EXPBar.SetHp(0.0f , animType);
				
			}
			//データ有り
			else
			{
                // Any nonzero exp animates; a negative value still animates but leaves the
                // fraction at 0.
                animType = NorvaLixHpAnimation.AnimeType.EaseOut;

				float nowHP = 0.0f;
				if (exp > 0)
				{
					// E.g. exp 45 with a row exp of 90 fills the bar to 0.5.
					nowHP = exp / (float)supEXP;
				}

				EXPBar.SetHp(nowHP ,animType);
			}

			//　プレイヤーアニメーション
            UpdatePlayerModel(weapon);

			//サポーターアニメーション
            StartCoroutine( "CreatePetAvatar" , supID );
		}
		
			
		//マスク開く
		if ( ma != null )
		{
			GoeMaskManager.Instance.OpenMask(ma ,0.2f , 0.75f );
		}


        RSSGUI.StartRSS(id,lv);

        BackScene = false;
	}


	/// <summary>
	/// Creates a new "EquipViewPlayer" avatar on every call from the job derived from the weapon
	/// id. Job 618 is placed higher (y -120) and scaled 40 instead of 70; all other jobs use y -160
	/// and scale 70.
	/// </summary>
	public void UpdatePlayerModel(int weapon)
    {
    		//------------------------------------
		//プレイヤー編成情報の取得
		//------------------------------------

		//武器IDのチェック
		int job = GoeUserStatusManager.Instance.GetJobFromWeaponID(weapon);

        // プレイヤー生成
		Player = GoeAvatarManager.Instance.CreatePlayerEmptyAvatar("EquipViewPlayer" , job , weapon , 1 , true);
		// Parented under ModelRoot so its local position (x 80) is relative to the view; modelZpos
		// gives the depth.
		Player.transform.parent = ModelRoot.transform;
		if(job == 618)
		{
			Player.transform.localPosition = new Vector3(80f , -120f , modelZpos);
		}
		else
		{
			Player.transform.localPosition = new Vector3(80f , -160f , modelZpos);
		}
		Player.gameObject.SetActive(true);
		
			//レイヤーの設定
			Player.SetRendererLayer( 8 );

		//サイズの設定
		if(job == 618)
		{
			// Scale for job 618; other jobs take the larger 70 below.
			Player.SetScale(40.0f, 40.0f, 0.7f);
		}
		else{
		Player.SetScale(70.0f, 70.0f, 0.7f);
		}

		//回転角設定
		GoeGenericFunction.Instance.RotateObject(Player.transform , 0.0f , 90.0f , 0.0f);
    }

    //サポーター生成
    IEnumerator CreatePetAvatar(int supID)
    {
		// Raised before the first yield so back taps are blocked for the whole creation.
		WaitUpdatePreView = true;
        //ペットアバター生成
        yield return StartCoroutine(GoeAvatarManager.Instance.CreatePetEmptyAvatar( gameObject , "EquipViewPet" , supID , Vector3.zero , Quaternion.identity ));
        // After the creation coroutine finishes, the avatar is fetched by the same name it was
        // created under.
        PetAva = GoeAvatarManager.Instance.GetAvatar("EquipViewPet" , true );
		PetAva.transform.parent = ModelRoot.transform;
        PetAva.gameObject.SetActive(true);

		//レイヤーの設定
		PetAva.SetRendererLayer( 8 );

		//位置の設定
		GoePetBattleController pbc = PetAva.GetComponent<GoePetBattleController>();
		// The vertical offset comes from GetSupporterPositionDiff for the PET_VIEW scene and the
		// horizontal one from the pet's GoePetBattleController, e.g. diff 20 and diff_h 10 put the
		// pet at (-80, -140, modelZpos).
		float diff = GoeGenericFunction.Instance.GetSupporterPositionDiff(GoeGenericFunction.SCENE_TYPE.PET_VIEW, PetAva);
		float diff_h = pbc.PetViewDiff_H;
        // Places the pet on the left at base x -90, opposite the player at x 80.
        PetAva.transform.localPosition = new Vector3(-90.0f + diff_h , -160.0f + diff , modelZpos);

		//サイズの設定
		PetAva.SetScale(70.0f, 70.0f, 0.7f);

		//回転角設定
		GoeGenericFunction.Instance.RotateObject(PetAva.transform , 0.0f , 90.0f , 0.0f);

		// Cleared only after the pet is parented, layered, placed, scaled and rotated, which lets
		// back taps through again.
		WaitUpdatePreView = false;
    }

	/// <summary>
	/// Returns the icon to the pool and clears the reference so the next update draws a new one;
	/// unlike OnDisable, it does not check that the pool manager exists.
	/// </summary>
	public void RecyclingIcon()
	{
		//プールに戻す
		if(PetIcon)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(PetIcon);
			PetIcon = null;
		}
	}

	//アバター削除
    private void DeleteAvatar() {
        //ペット
        if ( PetAva != null ) {
            // Avatars are destroyed only while the avatar manager exists; the references are
            // cleared either way.
            if ( GoeAvatarManager.Instance != null ) {
                GoeAvatarManager.Instance.DestroyAvatar( PetAva );
            }
            PetAva = null;
        }
        //プレイヤー
        if ( Player != null ) {
            if ( GoeAvatarManager.Instance != null ) {
                GoeAvatarManager.Instance.DestroyAvatar( Player );
            }
            Player = null;
        }
    }
 
	//選択解除
	private void NotActiveFunction()
	{

        // Stopped by name, matching the string form used to start it in both update methods.
        StopCoroutine("CreatePetAvatar");
        DeleteAvatar();

		// Plays a sound effect each time the view is left through a back button.
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006" , 1.0f , 1.0f ); 

        //マスク閉じる
        if ( ma != null )
        {
            // Closes the mask over 0.2 seconds, the same duration used when it was opened.
            GoeMaskManager.Instance.CloseMask(ma ,0.2f );
        }	
	}

	//パーティ戻るボタン
    public void TapPetBackButton() {

		// The creation guard is checked before BackScene, so a tap during pet creation is dropped
		// without marking the view as left.
		if(WaitUpdatePreView)
		{
			return;
		}

        if ( BackScene == true )
        {
            return;
        }
        
        // Set before the teardown and forwarding, so any later tap is ignored until the next
        // update.
        BackScene = true;

		NotActiveFunction();

        // Hands control back to the equip status screen.
        Status.TapPetBackButton();
	}

	//パーティ戻るボタン
	public void TapPetBackButtonList() {

		if(WaitUpdatePreView)
		{
			return;
		}

        if ( BackScene == true )
        {
            return;
        }
        
        BackScene = true;
        
		NotActiveFunction();
	    // Hands control back to the item list screen.
	    List.TapPetBackButton();
	}

    //パーティ戻るボタン
    public void TapPetBackButtonFriendStatus() {

		if(WaitUpdatePreView)
		{
			return;
		}

        if ( BackScene == true )
        {
            return;
        }
        
        BackScene = true;
        
		NotActiveFunction();
			// Hands control back to the friend status screen.
			FriendStatus.TapPetBackButton();
    }

    //===========================================
    //public
    //変数
    //===========================================

    //モデルのｚ値
    public float modelZpos = -1000.0f;

}
