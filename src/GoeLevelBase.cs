/*
 * Drives one rank panel on the stage-selection screen. UpdateBase puts it in one of three states:
 * hidden, locked (masked), or open. For open panels it also shows earned mission stars, a new
 * marker and a recommended level taken from the boss's enemy row. StartOpenEffect plays an unlock
 * turn whose coroutine rebuilds the panel through UpdateBase partway through and then hands
 * control back to the rank list on sManager. openFlg gates both tap handling and
 * UpdateButtonCollider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeLevelBase : MonoBehaviour
{
	/// <summary>
	/// True only after the open branch of UpdateBase; locked, erased and animating panels keep it
	/// false, so taps and collider updates are refused.
	/// </summary>
	private bool openFlg;
	
	public UISprite Base = null;
	public UISprite BaseMask = null;
	public UISprite Number = null;
	public UISprite New = null;
	public UISprite Rank = null;
	
	public UILabel LevelLabel = null;
	
	private string BaseName  = "bt_stagepanel_grassland";
	private string BaseName6 = "bt_stagepanel_sky2";
	private string BaseName11 = "bt_stagepanel_red";
	
	public UISprite[] Star = null;
	public GoeStageSelectManager sManager = null;
	public BoxCollider bCollider = null;
	
	public TweenRotation tRotation = null;
	public TweenScale tScale = null;

	public bool MissionClear = false;

	/// <summary>
	/// Realtime of the last press recorded by TapLevelBaseList; -1 means no press is pending.
	/// </summary>
	private float TapStartTime = - 1.0f;
	public float JudgeTapSecond = 0.5f;

	public GoeLevelBase(){}

	/// <summary>
	/// Leaves only BaseMask visible and does not touch openFlg, so callers set that themselves.
	/// </summary>
	public void EraseBase() {

		MissionClear = false;
		
		Base.enabled = false;
		Number.enabled = false;
		Rank.enabled = false;
		BaseMask.enabled = true;
		New.enabled = false;
		tScale.enabled = false;
	
		for( int i=0; i<Star.Length; i++ ) {
			Star[i].enabled = false;
		}

		bCollider.enabled = false;
	
		LevelLabel.enabled = false;
	}

	/// <summary>
	/// lv is zero-based: lv 5 shows img_stagenumber_6 on the sky2 base chosen by CheckBase. Index
	/// 10 and above needs OpenUltimate, and index 5 and above needs OpenTecnical, or the panel is
	/// erased.
	/// </summary>
	public void UpdateBase( int sID, int lv, bool isOpenSixRank, bool OpenTecnical, bool isOpenElevenRank, bool OpenUltimate ){
		MissionClear = false;
		Base.enabled = true;
		StageStatusClass.StageStatusStr stageData = GoeUserStatusManager.Instance.GetStageClearData( sID );
			
		if( lv >= 10 && (!OpenUltimate) ) {
			EraseBase();
		}
		else if( lv >= 5 && (!OpenTecnical) ) {
			EraseBase();
		}
		else if( stageData.OpenRank <= lv || (!isOpenSixRank && lv >= 5) || (!isOpenElevenRank && lv >= 10) ) {

			Base.spriteName = CheckBase( lv );
			
			openFlg = false;
		
			Number.enabled = true;
			Number.spriteName = "img_stagenumber_"+(lv+1).ToString();
			
			Rank.enabled = true;
			BaseMask.enabled = true;
			
			bCollider.enabled = true;
			
			UpdateNewSprite( false );
			
			
			
			for( int i=0; i<Star.Length; i++ ) {
				Star[i].enabled = false;
			}
			
			UpdateRecommendationLevel( sID, lv );
		}
		else {
			
			bCollider.enabled = true;
			
			Number.enabled = true;
			Number.spriteName = "img_stagenumber_"+(lv+1).ToString();
			
			Rank.enabled = true;
			BaseMask.enabled = false;
			
			Base.spriteName = CheckBase( lv );
			
			openFlg = true;
			
			UpdateRecommendationLevel( sID, lv );
			ArrayList mission = ( stageData.Mission != null && stageData.Mission.Count != 0 ) ? stageData.Mission[lv] as ArrayList : new ArrayList();
			// Event stages re-read mission data when a row matches stage_id. With no recorded
			// missions they are padded to three zeros so the star loop has three entries.
			if( sID >= GoeUserStatusManager.Instance.StartEventStageID ) {
				ArrayList eventData = GoeDynamicStatusManager.Instance.StageEventData;
				foreach( Hashtable hashtable in eventData ) {
					if( (int)hashtable["stage_id"] == sID ) {
						ArrayList ml = GoeUserStatusManager.Instance.GetStageClearData(sID).Mission;
						if( ml != null && ml.Count != 0 ){
							mission = ml[lv] as ArrayList;
						}
						else{
							for( int mi = 0; mi < 3; mi++ ){
								mission.Add( 0 );
							}
						}
						break;
					}
				}
			}
			// Each nonzero mission result lights its star, and three stars mark the rank as fully
			// cleared.
			int starNum = 0;
			for( int j=0; j<3; j++ ) {
				if(((int)mission[j]) == 0) {
					Star[j].enabled = false;
				}
				else {
					Star[j].enabled = true;
					starNum += 1;
				}
			}
			
			if(starNum >= 3) {
				MissionClear = true;
			}
			
			// The new marker shows only for a rank with no stars that the player has not tapped
			// yet.
			if(starNum == 0 && !GoeUserStatusManager.Instance.GetTapRankofTheStageList( sID, lv )) {
				UpdateNewSprite( true );
			}
			else{
				UpdateNewSprite( false );
			}
		}
	}
	
	/// <summary>
	/// The boss id defaults to 0 when stagedatas has no column for it. Boss 0 shows a fixed text,
	/// and a negative id leaves the label unchanged. Otherwise the label shows column lv_rank{lv+1}
	/// (lv 2 reads lv_rank3), unless that row or column is missing.
	/// </summary>
	private void UpdateRecommendationLevel( int sID, int lv ) {
		
		int boss = 0;
		GoeTableData stagedatas = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
		if( stagedatas.ContainsKey( "stage_boss_id" ) ) {
			boss = stagedatas.GetIntFromId( sID, "stage_boss_id" );
		}

		if( boss <= 0 ) {
			if ( boss == 0 ) {
				LevelLabel.text = GoeDataTableManager.Instance.GetText ( 2002305 );
				LevelLabel.enabled = true;
			}

			return;
		}
		
		GoeTableData enemys = GoeDataTableManager.Instance.GetTableData( "enemys" );
		if( !enemys.ContainsId( boss ) ) {
			return;
		}
		
		if( !enemys.ContainsKey( "lv_rank"+(lv+1) ) ) {
			return;
		}
		
		int rlv = enemys.GetIntFromId( boss, "lv_rank"+(lv+1) );
		LevelLabel.text = rlv.ToString();
		LevelLabel.enabled = true;
	}
		
	private void UpdateNewSprite( bool _state ) {
		New.enabled = _state;

		tScale.enabled = _state;
	}
	
	public string CheckBase( int lv ) {
		if( lv < 5 ) {
			return BaseName;
		}
		else if( lv < 10 ) {
			return BaseName6;
		}
		else {
			return BaseName11;
		}
	}
	
	public void ResetBase() {
		EraseBase();
		Base.enabled = true;

		openFlg = false;
	}
	
	public void StartOpenEffect( int sID, int lv, bool isErase ) {
		if(isErase) {
			EraseBase();
		}
		
		Base.enabled = true;
		openFlg = false;
		
		Number.enabled = true;
		Rank.enabled = true;
		LevelLabel.enabled = true;
		
		StartCoroutine( WaitRotation( sID,lv ) );
	}
	
	/// <summary>
	/// After 0.5 s the turn starts with a sound. After another 0.5 s the panel is rebuilt and the
	/// turn reverses with the collider off. After a final 0.5 s input returns to the rank list.
	/// </summary>
	IEnumerator WaitRotation( int sID, int lv ) {
		yield return new WaitForSeconds( 0.5f );
		
		tRotation.Play( true );

		GoeSoundManager2.Instance.PlayAssetSe( "P_SE01_008", 1.0f, 2.0f );
		
		yield return new WaitForSeconds( 0.5f );
		
		GoeDynamicStatusManager.Instance.SelectBattleType = sManager.sBattle.GetEventStageType( sManager.SelectStageID );
		
		bool isOpenSixRank = sManager.sBattle.CheckOpenRank6( sID );
		bool isOpenElevenRank = sManager.sBattle.CheckOpenRank11( sID );

		UpdateBase( sID, lv, isOpenSixRank, sManager.sBattle.CheckPresenceRank6( sManager.SelectStageID ), isOpenElevenRank, sManager.sBattle.CheckPresenceRank11( sManager.SelectStageID ) );


		bCollider.enabled = false;
		tRotation.Play( false );
		
		BaseMask.enabled = false;
		
		yield return new WaitForSeconds( 0.5f );
		
		sManager.StagePhase = NorvaLix.STAGE_PHASE.RANK_LIST;
		sManager.PopUpPhase = NorvaLix.STAGE_PHASE.RANK_LIST;
		bCollider.enabled = true;
		sManager.RankListController.UpdateButtonCollider( true );
		
		sManager.RankListController.FinOpenLevelBase();
	}

	/// <summary>
	/// A press at 10.0 s released at 10.3 s starts the stage; a release at 10.7 s does not. The
	/// press time is cleared either way, so every release needs a fresh press.
	/// </summary>
	private void TapStageStartButton( GameObject gameObject ) {
		if( openFlg == false ) {
			return;
		}

		if( TapStartTime < 0.0f ) {
			return;
		}

		if( ( Time.realtimeSinceStartup - TapStartTime ) <= JudgeTapSecond ) {
			sManager.RankListController.DisabledRankList();

			sManager.sBattle.TapStageStartButton( gameObject );
		}

		TapStartTime = - 1.0f;
	}

	private void TapLevelBaseList() {
		TapStartTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// A non-open panel keeps its collider off whatever _State is.
	/// </summary>
	public void UpdateButtonCollider( bool _State ) {
		
		if( openFlg == false ) {
			bCollider.enabled = false;
		}
		else {
			bCollider.enabled = _State;
		}
	}
}
