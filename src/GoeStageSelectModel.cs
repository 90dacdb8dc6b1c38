/*
 * Builds and places the world-map avatars: the princess, the player, the supporter pet and the
 * roaming search supporter. All shared state lives in the GoeStageSelectManager held in sManager,
 * including the avatars, the stage icon tables and the icon base they are parented to. CreateModel
 * must run before UpdateModel, SetModelPos and PlayerEndSkill, because those read
 * sManager.Princess, sManager.Player and the skill controllers that it assigns.
 * SetStartStagePotition picks the start icon and scrolls the icon base to it, then CheckModelPos
 * turns that icon into a point that SetModelPos spreads the avatars around. The two supporter
 * coroutines cache the last supporter ID, so they rebuild an avatar only when that ID changes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ワールドマップの表示を司る
/// </summary>
public class GoeStageSelectModel : MonoBehaviour
{
    /// <summary>
    /// Shared scene manager; every method here reads or writes avatars, scales and stage tables
    /// through it.
    /// </summary>
    public GoeStageSelectManager sManager;
	/// <summary>
	/// Last supporter item ID handled by CreatePetAvatar; it starts at 0, so a supporter ID of 0 on
	/// the first call takes the early "unchanged" exit and creates nothing.
	/// </summary>
	private int OldSupporterID;
	/// <summary>
	/// Last search supporter ID handled by CreateSearchPetAvatar; it is reset to 0 when the search
	/// is invalid, so the next valid ID always rebuilds.
	/// </summary>
	private int OldSearchSupporterID;

	
	/// <summary>
	/// ステージ画面サイズに併せて大きさを調整
	/// </summary>
	public void UpdateStageModelSize()
	{

		// Aspect 1.5 or more uses the fixed H_Scale or V_Scale for the orientation. Narrower
		// screens scale H_Scale by manualHeight over a fixed divisor, e.g. manualHeight 768 in
		// horizontal gives 768/614 ≈ 1.25.
		if ( GoeGenericFunction.Instance.ScreenAcpect >= 1.5f )
		{
            if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
            {
                sManager.StageScale.transform.localScale = new Vector3( sManager.H_Scale,
            	                                                        sManager.H_Scale,
            	                                                        sManager.H_Scale );
            } else
            {
                sManager.StageScale.transform.localScale = new Vector3( sManager.V_Scale,
            	                                                        sManager.V_Scale,
            	                                                        sManager.V_Scale );
            }
		} else
		{
			if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
        	{
        		float toHeightScale = ( float )GoeSceneManager.Instance.uiRoot.manualHeight / 614;
            	sManager.StageScale.transform.localScale = new Vector3( sManager.H_Scale * toHeightScale, 
                	                                             		sManager.H_Scale * toHeightScale, 
                    	                                         		sManager.H_Scale * toHeightScale );
        	} else
        	{
				float toHeightScale = ( float )GoeSceneManager.Instance.uiRoot.manualHeight / 1024;
            	sManager.StageScale.transform.localScale = new Vector3( sManager.H_Scale * toHeightScale, 
                	                                             		sManager.H_Scale * toHeightScale, 
                    	                                         		sManager.H_Scale * toHeightScale );
        	}
		}
        // Runs after the scale change so the avatar edges are recomputed at the new size.
        GoeAvatarManager.Instance.AdjustAllAvatarEdgeSize();
	}
	
	/// <summary>
	/// サポート遊びに行っているSupporterのアバターの削除
	/// </summary>
	public void DestorySearchPetAvata()
	{
		// SearchPet is cleared after destruction so later null checks treat it as absent; the
		// controller is stopped even when no avatar existed.
		if ( sManager.SearchPet != null )
		{
			GoeAvatarManager.Instance.DestroyAvatar("SearchPet");
			sManager.SearchPet = null;	
		}
		sManager.SearchSupporterController.StopSearchSupproterAction();
	}
	
	/// <summary>
	/// サポーターのアバターを削除
	/// </summary>
	public void DestoryPetAvata()
	{
		if ( sManager.Pet != null )
		{
			// Destroys by the same "pet" key CreatePetAvatar used, then clears the reference so
			// the next null check rebuilds it.
			GoeAvatarManager.Instance.DestroyAvatar("pet");
			sManager.Pet = null;	
		}
	}
	
	
	/// <summary>
	/// 姫と騎士のアバターを生成と設定
	/// </summary>
	public void CreateModel( bool _re )
	{
        // A false _re loads every player and princess avatar first; a true _re reuses the avatars
        // already held by the avatar manager.
        if (!_re)
        {
            NorvaLixManager.Instance.LoadAllPlayerAndPrincess(false);
        }

		sManager.Princess = GoeAvatarManager.Instance.GetAvatar( "princess" );
		sManager.Player = GoeAvatarManager.Instance.GetAvatar( "player" );
		
        // Layer 8 is the same layer given to both supporter avatars.
        sManager.Princess.SetRendererLayer( 8 );
        sManager.Player.SetRendererLayer( 8 );

        
        sManager.PrincessSkill = sManager.Princess.GetBattleController();
        sManager.PlayerSkill = sManager.Player.GetBattleController();
		
		// UpdateModel depends on Princess and Player assigned just above.
		UpdateModel();

        StartCoroutine( SetInstallationEquipParam() );
	}

    /// <summary>
    /// 装備設置品の適性パラメータ反映
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetInstallationEquipParam()
    {
        int category1 = 0;
        int category2 = 0;

        // An empty accessory slot yields an ID of 0 or less, so its category stays 0 and cannot
        // match the installation category.
        int prAcceID1 = GoeUserStatusManager.Instance.GetPrincessAcceItemId( (int)PrincessAcceNo.First );
        int prAcceID2 = GoeUserStatusManager.Instance.GetPrincessAcceItemId( (int)PrincessAcceNo.Second );

        if ( prAcceID1 > 0 )
        {
            category1 = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", prAcceID1, "category" );

        }

        if ( prAcceID2 > 0 )
        {
            category2 = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", prAcceID2, "category" );

        }

        if ( category1 == ( int )NorvaLix.ItemCategory.PRINCESS_ACCSE_INST || category2 == ( int )NorvaLix.ItemCategory.PRINCESS_ACCSE_INST )
        {
            // Waits one frame at a time until the princess reports her equipment complete, so the
            // child installation components exist before they are initialised.
            while ( !sManager.Princess.CheckCompleteEquip() )
            {
                yield return null;
            }

            // Every installation-equip component under the princess gets its world-map parameters,
            // whichever slot supplied it.
            GoeAvatarNormalInstallationEquip[] anie = sManager.Princess.gameObject.GetComponentsInChildren<GoeAvatarNormalInstallationEquip>();

            if ( anie != null )
            {
                for ( int i = 0; i < anie.Length; i++ )
                {
                    anie[i].WorldMapInitParam();
                }
            }

        }

        yield break;

    }
    
    public IEnumerator CreateSearchPetAvatar()
    {
		
		// Supporter ID of the current search; together with SearchToken it decides whether a
		// search avatar should exist.
		int sID = GoeDynamicStatusManager.Instance.SSD.SupporterID;
		
		// サポートトークンが不正か、サポーターIDが-1の場合
		if ( GoeDynamicStatusManager.Instance.SearchToken == -1 || sID <= 0 )
		{
			// Resetting the cache makes the next valid search rebuild the avatar even if its ID
			// matches the old one.
			OldSearchSupporterID = 0;
			if ( sManager.SearchPet != null )
			{
				DestorySearchPetAvata();	
			}
			yield break;	
		}

		// A changed ID drops the old avatar and falls through to creation. The same ID only
		// re-shows the existing avatar and re-runs positioning, which restarts the controller.
		if ( OldSearchSupporterID != sID )
		{
			if ( sManager.SearchPet != null )
			{
                // キャラが更新された場合
                DestorySearchPetAvata();
			}
		} else
		{
			// 同一の場合はキャラを表示するだけ
			if ( sManager.SearchPet != null )
			{
				sManager.SearchPet.gameObject.SetActive( true );
				SetSearchPosition();
			}
			yield break;	
		}

		
		// The ID is recorded before the creation coroutine yields.
		OldSearchSupporterID = sID;

		yield return StartCoroutine( GoeAvatarManager.Instance.CreatePetEmptyAvatar( this.gameObject, 
																					 "SearchPet", 
																					 sID, 
																					 Vector3.zero, 
																					 Quaternion.identity ) );

		// The avatar is fetched by the "SearchPet" key passed to CreatePetEmptyAvatar above.
		sManager.SearchPet = GoeAvatarManager.Instance.GetAvatar( "SearchPet" );
		sManager.SearchPet.transform.parent = sManager.StageIconBase.transform;
		
		sManager.SearchPet.SetRendererLayer( 8 );
        // Both renderer and object layers are set to 8; the object layer matters for the collider
        // added next.
        sManager.SearchPet.gameObject.layer = 8;
        
		// The collider makes the avatar tappable; UIButtonMessage then calls TapSearchSupporter on
		// the search supporter controller's object.
		sManager.SearchPet.gameObject.AddComponent<BoxCollider>();
		UIButtonMessage bm = sManager.SearchPet.gameObject.AddComponent<UIButtonMessage>();
		bm.target = sManager.SearchSupporterController.gameObject;
		bm.functionName = "TapSearchSupporter";
		
		sManager.SearchPet.SetScale( 80.0f, 80.0f, 0.7f );

		
		GoePetBattleController pbc = sManager.SearchPet.GetComponent<GoePetBattleController>();
		
		SetSearchPosition();
	}
	
	/// <summary>
	/// Needs sManager.SearchPet to be non-null, since it reads a component from it before any
	/// check.
	/// </summary>
	private void SetSearchPosition()
	{
		// サポーターのアングルを取得
		GoePetBattleController pbc = sManager.SearchPet.GetComponent<GoePetBattleController>();
		if ( pbc != null )
		{
			// A battle controller supplies its own idle angle; without one the avatar is simply
			// turned 180 degrees on Y.
			pbc.myTransform.eulerAngles = pbc.IdolAdjustAngle;
		} else
		{
			GoeGenericFunction.Instance.RotateObject( sManager.SearchPet.transform, 0.0f, 180.0f, 0.0f );
		}
		// サポーターの位置を設定
		int sd = GoeDynamicStatusManager.Instance.SSD.SearchDestination;
		// The destination must be a registered search point; otherwise the avatar is removed and
		// the controller stopped instead of being left unplaced.
		if ( sManager.StageIconBaseScript.SearchPointDic.ContainsKey( sd ) )
		{
			GoeSearchPoint sp = sManager.StageIconBaseScript.SearchPointDic[ sd ];
			sManager.SearchPet.transform.localPosition = sp.gameObject.transform.localPosition;
			// The controller gets the search point and the battle controller (possibly null)
			// before it starts.
			sManager.SearchSupporterController.SetSearchSupporterData( sp, pbc );
			sManager.SearchSupporterController.StartSearchSupporterController();
		} else
		{
			if ( sManager.SearchPet != null )
			{
				DestorySearchPetAvata();
			}
			sManager.SearchSupporterController.StopSearchSupporterController();
		}
	}

    /// <summary>
    /// サポーターのアバターを生成して表示
    /// </summary>
    /// <returns></returns>
    public IEnumerator CreatePetAvatar()
    {
		// An unchanged supporter ID only re-shows the existing pet and returns without rebuilding.
		if ( OldSupporterID == GoeUserStatusManager.Instance.GetSupporterItemId() )
		{
			/// すでに作成済みの場合は削除しない
			if ( sManager.Pet != null )
			{
				sManager.Pet.gameObject.SetActive(true);
			}
				yield break;	
		}

        
		// The changed-ID check repeats the early exit's condition, so here it is true whenever Pet
		// exists.
		if ( sManager.Pet != null && OldSupporterID !=  GoeUserStatusManager.Instance.GetSupporterItemId() )
		{
			DestoryPetAvata();
		}
        // The cache is updated before the 0-or-less check, so removing the supporter is remembered
        // and a repeat call returns early.
        OldSupporterID = GoeUserStatusManager.Instance.GetSupporterItemId();
        
        
		if ( OldSupporterID <= 0 )
		{
			yield break;	
		}
        yield return StartCoroutine( GoeAvatarManager.Instance.CreatePetEmptyAvatar( this.gameObject, 
                                                                                     "pet", 
                                                                                     OldSupporterID, 
                                                                                     Vector3.zero, 
                                                                                     Quaternion.identity ) );

        // Parented to the icon base so it scrolls with the map, as the princess and player do in
        // UpdateModel.
        sManager.Pet = GoeAvatarManager.Instance.GetAvatar( "pet" );
        sManager.Pet.transform.parent = sManager.StageIconBase.transform;
        
        sManager.Pet.SetRendererLayer( 8 );
		

		sManager.Pet.SetScale( 80.0f, 80.0f, 0.7f );

        

        GoePetBattleController pbc = sManager.Pet.GetComponent<GoePetBattleController>();

        
        // サポーターの角度を設定
        if ( pbc != null && pbc.adjustRotateAtWorldMap == true )
        {
            // Only a controller with adjustRotateAtWorldMap set uses its own angle; every other
            // case falls back to 12, 157, 0.
            pbc.myTransform.eulerAngles = pbc.adjustAngle;

        } else
        {
            GoeGenericFunction.Instance.RotateObject( sManager.Pet.transform, 12.0f, 157.0f, 0.0f );

        }
    }


    /// <summary>
    /// 姫と騎士の角度を調整
    /// </summary>
	public void UpdateModel()
	{
	    // The player's job ID selects the scale here and the offsets in SetModelPos.
	    GoeCharacterInfo enemyCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
        int job = enemyCharacterInfo.charaJob;

        sManager.Princess.transform.parent = sManager.StageIconBase.transform;
        sManager.Player.transform.parent = sManager.StageIconBase.transform;
        
        // A kinematic rigidbody is not moved by physics, so the player stays where SetModelPos
        // puts it.
        sManager.Player.GetComponent<Rigidbody>().isKinematic = true;

        float scale = 80.0f;
		sManager.Princess.SetScale( scale, scale, 1.0f );
        // Job 618 uses scale 50 instead of 80; SetModelPos also raises this job's Y offset to
        // match.
        if ( job == 618 )
        {
            sManager.Player.SetScale( 50.0f, 50.0f, 0.7f );
        } else
        {
            sManager.Player.SetScale( scale, scale, 0.7f );
        }
		
		// The princess rotation is fixed; the player's depends on the job branches below, with 12,
		// 157, 0 as the default.
		GoeGenericFunction.Instance.RotateObject( sManager.Princess.transform, 13.0f, 160.0f, 350.0f );

        if ( job == 62 )
        {
            GoeGenericFunction.Instance.RotateObject( sManager.Player.transform, 0.0f, 70.0f, -12.0f );

        } else if ( job == 616 )
        {
            GoeGenericFunction.Instance.RotateObject( sManager.Player.transform, 12.0f, 120.0f, 0.0f );

        } else if ( job == 617 )
        {
            GoeGenericFunction.Instance.RotateObject( sManager.Player.transform, 0.0f, 120.0f, 0.0f );

        }  else if ( job == 618 )
        {
            GoeGenericFunction.Instance.RotateObject( sManager.Player.transform, 0.0f, 130.0f, 0.0f );
               
        } else if ( job == 643 )
		{
            GoeGenericFunction.Instance.RotateObject( sManager.Player.transform, 0.0f, 130.0f, 0.0f );
		} else
        {
            GoeGenericFunction.Instance.RotateObject( sManager.Player.transform, 12.0f, 157.0f, 0.0f );

        }
    }
	
	/// <summary>
	/// 姫と騎士のポジション設定
	/// </summary>
	/// <param name='pos'>
	/// Position.
	/// </param>
	public void SetModelPos( Vector3 pos )
	{
	    
       
        // Princess at pos.x + 65, z -350; player at pos.x + 135, z -250. For pos (610, 25, 0) and
        // a default job that gives princess (675, 25, -350) and player (745, 80, -250).
        sManager.Princess.transform.localPosition = new Vector3( pos.x + 65.0f, pos.y, -350.0f );

        GoeCharacterInfo enemyCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
        int job = enemyCharacterInfo.charaJob;
        if ( job == 618 )
        {
            sManager.Player.transform.localPosition = new Vector3( pos.x + 135.0f, pos.y + 116.0f, -250.0f );
        } else
        {
            sManager.Player.transform.localPosition = new Vector3( pos.x + 135.0f, pos.y + 55.0f, -250.0f );
        }

        if ( sManager.Pet != null )
        {
			// The pet sits 40 left of the point, with a per-supporter Y correction from
			// GetSupporterPositionDiff for the world map scene.
			float sNiidjust = GoeGenericFunction.Instance.GetSupporterPositionDiff( GoeGenericFunction.SCENE_TYPE.WORLD_MAP, sManager.Pet );
            sManager.Pet.transform.localPosition = new Vector3( pos.x - 40.0f, pos.y + 55.0f + sNiidjust, -250.0f );
        }
	}
	
	public void PlayerEndSkill()
	{
		// Both skill managers come from the controllers stored by CreateModel.
		sManager.PrincessSkill.GetSkillManager().EndSkill();
		sManager.PlayerSkill.GetSkillManager().EndSkill();
		// Stops a coroutine started under the name "ResultEffectFunction".
		StopCoroutine( "ResultEffectFunction" );
	}
	
	public void SetStartStagePotition()
	{
		GoeStageIcon StartIcon = null;
		// An open stage ID takes priority; otherwise the selected stage is looked up as a normal
		// stage, or through the event lookup when at or above StartEventStageID.
		if ( GoeDynamicStatusManager.Instance.OpenStageID != 0 )
		{
			StartIcon = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[ GoeDynamicStatusManager.Instance.OpenStageID.ToString() ];
		}
		else if(GoeUserStatusManager.Instance.GetSelectStageID() < GoeUserStatusManager.Instance.StartEventStageID)
		{
			int SelectStageID = GoeUserStatusManager.Instance.GetSelectStageID();
			// Stage 999 uses its own icon only when sManager.CreateSpecialRaid is true; otherwise
			// it falls back to the "101" icon.
			if(SelectStageID == 999)
			{
				if(sManager.CreateSpecialRaid == true)
				{
					StartIcon = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[SelectStageID.ToString()];
				}
				else
				{
					StartIcon = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable["101"];
				}
			}
			else
			{
				StartIcon = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[SelectStageID.ToString()];
			}
		}
		else
		{
			StartIcon = CheckEventStagePosition( GoeUserStatusManager.Instance.GetSelectStageID() );
		}
	
		// When no icon was found, the "101" icon and area 0 are used, so SetStartPos and
		// CheckModelPos always get an icon.
		if(StartIcon != null)
		{
			sManager.StageIconBaseMoveManager.SetSelectAreaID( StartIcon.GetStageID() );
		}
		else
		{
			StartIcon = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable["101"];
			sManager.StageIconBaseMoveManager.NowArea = 0;
		}
		// The order matters: the icon base is scrolled first, then the avatars are placed relative
		// to the same icon, then the cursor is refreshed.
		SetStartPos( StartIcon );
        // 位置決め
		CheckModelPos( StartIcon );
		sManager.StageIconBaseMoveManager.UpdateCursorUI();
	}
	
	/// <summary>
	/// イベントステージアイコンの存在チェック
	/// </summary>
	/// <returns>経由エリアの最上位ステージ</returns>
	/// <param name='sID'>ステージID</param>
	private GoeStageIcon CheckEventStagePosition( int sID ) 
	{
		// Null unless a matching event icon object exists; callers treat null as "use the default
		// start".
		GoeStageIcon tIcon = null;
	
		// イベントステージの場合
        if (sID >= GoeUserStatusManager.Instance.StartEventStageID)
        {
            // 限定ステージかどうかをのチェック
            if (sManager.EventStageIDList.IndexOf(sID) != -1 ||
                sManager.WeakStageIDList.IndexOf(sID) != -1 ||
                sManager.LimitStageIDList.IndexOf(sID) != -1 ||
                sManager.PreVirwStageIDList.IndexOf(sID) != -1 ||
                sManager.MvpBossStageIDList.IndexOf(sID) != -1)
            {
                // These replacements run in order, and each later list is checked against the
                // already replaced sID. An ID in WeakStageIDList becomes WeakStageTopID before the
                // limit list is checked.
                if (sManager.WeakStageIDList.IndexOf(sID) != -1)
                {
                    sID = sManager.WeakStageTopID;
                }

                if (sManager.LimitStageIDList.IndexOf(sID) != -1)
                {
                    sID = sManager.LimitStageTopID;
                }

                if (sManager.PreVirwStageIDList.IndexOf(sID) != -1)
                {
                    sID = sManager.PreViewStageTopID;
                }

                if (sManager.MvpBossStageIDList.IndexOf(sID) != -1)
                {
                    sID = sManager.MvpBossStageTopID;
                }

		        // A key mapped to a null object also resets the area to 0 and leaves tIcon null.
		        if( sManager.EventStageIcon.ContainsKey(sID) ) 
		        {
					GameObject gObj = (GameObject)sManager.EventStageIcon[sID];
					if ( gObj != null )
					{
			        	tIcon = gObj.GetComponent<GoeStageIcon>();
					} else
					{
						// 経由エリアが存在しない場合は夢幻の森
						sManager.StageIconBaseMoveManager.NowArea = 0;
					}

		        }

            }
            else if (sManager.GroupStageBaseIDList.ContainsKey(sID))
            {
                // 複数配置ステージ
                int baseID = sManager.GroupStageBaseIDList[sID];
                // Group stages are found through their base ID rather than their own ID.
                GameObject gObj = ( GameObject )sManager.EventStageIcon[baseID];
				if ( gObj != null )
				{
					tIcon = gObj.GetComponent<GoeStageIcon>();
				} else
				{
					// 経由エリアが存在しない場合は夢幻の森
					sManager.StageIconBaseMoveManager.NowArea = 0;
				}

            }
			else if ( sID == 14000 &&
				      sManager.CasinoStageIDList.Count > 0 )
			{
                // 複数配置ステージ
				
                GameObject gObj = ( GameObject )sManager.EventStageIcon[ sID ];
				if ( gObj != null )
				{
					tIcon = gObj.GetComponent<GoeStageIcon>();
				} else
				{
					// 経由エリアが存在しない場合は夢幻の森
					sManager.StageIconBaseMoveManager.NowArea = 0;
				}
			}
			
		}
		
		// Any other event ID leaves tIcon null.
		return tIcon;
	}
	
	/// <summary>
	/// 開始時のステージアイコンの位置にスポットを合わせる
	/// </summary>
	/// <param name='Icon'>ステージアイコン</param>
	private void SetStartPos( GoeStageIcon Icon )
	{
		Vector3 rPos;

		// 通常ステージの場合
		if ( Icon.GetStageID() < GoeUserStatusManager.Instance.StartEventStageID )
		{
			// Normal stages scroll to their area's anchor; event stages scroll to the icon itself.
			GameObject tgObj = sManager.StageIconBaseScript.AreaTrans[ sManager.StageIconBaseMoveManager.NowArea ];
			// X is negated and Y fixed at -90. An anchor at x 1200 moves the icon base to (-1200,
			// -90, 0).
			rPos = new Vector3( tgObj.transform.localPosition.x * -1, -90.0f, 0.0f );
		} else
		{
			rPos = new Vector3( Icon.transform.localPosition.x * -1, -90.0f, 0.0f );
		}
		
		sManager.StageIconBase.transform.localPosition = rPos;
	}

    public void CheckModelPos( GoeStageIcon Icon )
    {
        Vector3 rPos;
        bool StandPointFlg = false;
        
        // ミドルボス確認対応
        if ( Icon.StandPoint != null )
            StandPointFlg = true;

        // Normal-stage positions are the icon's local position plus its area's X offset, e.g. icon
        // (100, 20, 0) in an area at x 500 gives (600, 20, 0).
        if ( Icon.GetStageID() < GoeUserStatusManager.Instance.StartEventStageID )
        {
		    // エリアリセットへの対応
			if ( GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.STAGE ||
				 GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.AREA )
			{
				// After a stage or area opens, the icon is replaced by the selected stage's icon,
				// and its area and stand-point flag are recomputed.
				Icon = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[ GoeUserStatusManager.Instance.GetSelectStageID().ToString() ];
            	sManager.StageIconBaseMoveManager.SetSelectAreaID( Icon.GetStageID() );
            	StandPointFlg = ( Icon.StandPoint != null );
			}
		
            GameObject tgObj = sManager.StageIconBaseScript.AreaTrans[ sManager.StageIconBaseMoveManager.NowArea ];

            rPos = Icon.transform.localPosition;
            rPos.x += tgObj.transform.localPosition.x;

            // A stand point adds its own offset: with (10, 5, 0) the example becomes (610, 25, 0).
            if ( StandPointFlg )
                rPos += Icon.StandPoint.transform.localPosition;
        } else
        {
            // Event icons are not shifted by an area offset; only the optional stand point is
            // added.
            if ( StandPointFlg )
                rPos = Icon.transform.localPosition + Icon.StandPoint.transform.localPosition;
            else
                rPos = Icon.transform.localPosition;
        }

        // The final point feeds SetModelPos, which places the princess, player and pet around it.
        SetModelPos( rPos );
    }
}
