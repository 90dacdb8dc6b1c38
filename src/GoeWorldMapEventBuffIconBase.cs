/*
 * Lays out a centered horizontal row of world-map event buff icons for one area, followed by an
 * optional achievement button and drop-item list button, over a background sprite sized to the
 * row. CheckCreateButtonState must run first, because the layout pass and both button creators
 * read its two flags to reserve slots and shift positions. CheckCreatePosInfo fixes the left start
 * of the row, CreatePosition turns a slot index into an x offset, and icons come from a shared
 * pool that RecycleEventBuffIcon returns them to. A named coroutine cycles an effect across the
 * icons once per second. Tap handlers either show a shared explanation object or hand a stage
 * phase change to the stage select manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeWorldMapEventBuffIconBase : MonoBehaviour {

	public GameObject			EventBuffExplanationPrafab		= null;
	public GameObject			IconRoot						= null;
	public UISprite				BG								= null;

	public GameObject			AchievementWithStageButtonPrafab = null;
	public GameObject			DropItemListWithStageButtonPrafab = null;

	private GameObject			AchievementWithStageButton		= null;
	private GameObject			DropItemListWithStageButton		= null;

	private List<int>			AchievementIDList				= null;
	private List<int>			DropItemIDList					= null;

	private bool				isodd							= false;
	/// <summary>
	/// X of slot 0; it remains 0 when only buttons are created and CheckCreatePosInfo never runs.
	/// </summary>
	private int					StartLeftPos					= 0;

	private bool				CreateachievementButton			= false;					//	アチーブメントボタンを生成しているか
	private bool				CreateDrppItemListButton		= false;					//	ドロップアイテムリストボタンを生成しているか

	private int					EffectIndex						= 0;
	/// <summary>
	/// Number of buff icons in the row; the buttons take the slots that follow it.
	/// </summary>
	private int					ListCount						= 0;

	private Vector3				IconScale						= new Vector3( 0.85f, 0.85f, 1.0f );

	private List<GameObject>				IconObjectList			= new List<GameObject>();
	private List<GoeWorldMapEventBuffIcon>	IconScriptList			= new List<GoeWorldMapEventBuffIcon>();

	/// <summary>
	/// Slot spacing; a background holds 120 for one slot plus 90 per extra slot, and each button
	/// adds an extra 30 gap.
	/// </summary>
	private int					xInterval 						= 90;
	private int					DefaultSize						= 120;
	private int					PlusSize						= 90;

	private int					AddButtonPosSize				= 30;

	private Vector3 BGDefaultSize			= new Vector3( 120.0f, 96.0f, 1.0f );

	public GoeStageSelectManager				sManager		= null;

	/// <summary>
	/// Type of the explanation opened by the last tap, or -1 when none is open.
	/// </summary>
	public int					BuffIconType					= -1;

	/// <summary>
	/// Resets both flags, then sets each one when key appears in the achievement table or the
	/// drop-item table.
	/// </summary>
	public void CheckCreateButtonState( int key ) {
		CreateachievementButton		= false;
		CreateDrppItemListButton	= false;

		if( GoeQuestAchievementManagerParamater.Instance.AchievementWithStageIDList.ContainsKey( key ) ) {
			CreateachievementButton = true;
		}

		if( GoeDynamicStatusManager.Instance.WorldMapDropItemIDList.ContainsKey( key ) ) {
			CreateDrppItemListButton = true;
		}
	}

	public void CreateEventBuffIconLargeCategory( List<int> list, GoeStageSelectManager _sManager ) {
		sManager = _sManager;

		if( list == null || list.Count <= 0 ) {
			return;
		}
		// Slots are counted from the list as given; Sort then reorders the caller's list in place.
		CheckCreatePosInfo( list );
		list.Sort();
		CreateEventBuffIconLargeCategoryCoroutine( list );
	}

	public void CreateAchievementWithStageButton( int sID, bool notBG, GoeStageSelectManager _sManager ) {
		sManager = _sManager;

		if( !GoeQuestAchievementManagerParamater.Instance.AchievementWithStageIDList.ContainsKey( sID ) ) {
			return;
		}
		AchievementIDList = GoeQuestAchievementManagerParamater.Instance.AchievementWithStageIDList[ sID ];

		AchievementWithStageButton = Instantiate( AchievementWithStageButtonPrafab );

		if( AchievementWithStageButton != null ) {
			// When icons exist, the button takes slot ListCount pushed 30 right; with no icons it
			// sits at 0, or at -30 when a drop button is also planned.
			Vector3 pos = CreatePosition( ListCount );

			if( ListCount != 0 ) {
				pos.x  += AddButtonPosSize;
			} else if( CreateDrppItemListButton ) {
				pos.x -= AddButtonPosSize;
			}

			AchievementWithStageButton.transform.parent			= IconRoot.transform;
			AchievementWithStageButton.transform.localPosition	= pos;
			AchievementWithStageButton.transform.localScale		= Vector3.one;

			GoeAchievementWithStageButton scr = AchievementWithStageButton.GetComponent<GoeAchievementWithStageButton>();
			scr.SetData( this, sID );
		}
		if( notBG ) {
			BG.enabled	= false;
		} else {
			BG.enabled	= true;
		}
	}

	public void CreateDropItemListWithStageButton( int sID, bool notBG, GoeStageSelectManager _sManager ) {
		sManager = _sManager;

		if( !GoeDynamicStatusManager.Instance.WorldMapDropItemIDList.ContainsKey( sID ) ) {
			return;
		}

		DropItemIDList = GoeDynamicStatusManager.Instance.WorldMapDropItemIDList[ sID ];

		DropItemListWithStageButton = Instantiate( DropItemListWithStageButtonPrafab );
		
		if( DropItemListWithStageButton != null ) {
			int cnt = 0;
			if( CreateachievementButton ){
				cnt ++;
			}

			// The drop button takes the slot after the achievement button when both exist. For
			// example, with no icons, StartLeftPos 0 and both buttons, it lands at 90 + 30 = 120.
			Vector3 pos = CreatePosition( ListCount + cnt );

			if( ListCount != 0 ) {
				pos.x  += AddButtonPosSize;
				if( CreateachievementButton ) {
					pos.x += AddButtonPosSize;
				}
			} else if( CreateachievementButton ) {
				pos.x += AddButtonPosSize;
			}
			
			DropItemListWithStageButton.transform.parent		= IconRoot.transform;
			DropItemListWithStageButton.transform.localPosition	= pos;
			DropItemListWithStageButton.transform.localScale	= Vector3.one;
			
			GoeDropItemListWithStageButton scr = DropItemListWithStageButton.GetComponent<GoeDropItemListWithStageButton>();
			scr.SetData( this, sID );
		}
		if( notBG ) {
			BG.enabled	= false;
		} else {
			BG.enabled	= true;
		}
	}

	private void CreateEventBuffIconLargeCategoryCoroutine( List<int> list ) {

		for( int cnt = 0; cnt < list.Count; cnt ++ ) {
			GameObject Temp = GoeWorldMapEventBuffIconPoolManager.Instance.CreateWorldMapEventBuffIcon();

			// A failed pool fetch is skipped; its slot stays empty because positions use the loop
			// index.
			if( Temp == null ) {
				continue;
			}

			GoeWorldMapEventBuffIcon scr = Temp.GetComponent<GoeWorldMapEventBuffIcon>();

			if( scr == null ) {
				// An icon without its script goes straight back to the pool.
				GoeWorldMapEventBuffIconPoolManager.Instance.RecycleWorldMapEventBuffIcon( Temp );
				continue;
			}

			Temp.transform.parent			= IconRoot.transform;
			Temp.transform.localPosition	= CreatePosition( cnt );
			Temp.transform.localScale		= Vector3.one;

			scr.IoncRoot.transform.localScale	= IconScale;

			scr.SetupIcon( list[ cnt ], true, this );

			scr.bCollider.enabled			= true;

			IconObjectList.Add( Temp );
			IconScriptList.Add( scr );
		}

		if( IconScriptList == null || IconScriptList.Count <= 0 ) {
			return;
		}

		Vector3 bgSize = BGDefaultSize;

		// Background width example: 3 icons gives 120 + 90 × 2 = 300, while a single icon gets
		// 130.
		int cnt2 = IconScriptList.Count - 1;

		if( cnt2 != 0 ) {
			bgSize.x = DefaultSize + ( PlusSize * cnt2 );
		} else {
			bgSize.x = DefaultSize + 10;
		}

		BG.transform.localScale		= bgSize;
		BG.enabled					= true;

		int centerPos = 0;

		// Each planned button shifts the background left by half of 90 + 30; with both buttons,
		// centerPos is 240 and x becomes -120.
		if( CreateachievementButton ) {
			centerPos += xInterval + AddButtonPosSize;
		}

		if( CreateDrppItemListButton ) {
			centerPos += xInterval + AddButtonPosSize;
		}

		if( CreateachievementButton || CreateDrppItemListButton ) {
			BG.transform.localPosition = new Vector3( ( centerPos /2 ) * -1, 0.0f, 0.0f );
		}else{
			BG.transform.localPosition = Vector3.zero;
		}

		// Started by name so that StopCoroutine with the same string can halt it.
		StartCoroutine( "StartEventBuffIconEffect" );
	}



	/// <summary>
	/// Traces: 3 icons and no buttons gives cnt 3, which is odd, temp -1 and StartLeftPos -90, so
	/// slots sit at -90, 0 and 90. With 2 icons the count is even, temp is 0 and StartLeftPos is
	/// -45, giving -45 and 45. With 2 icons plus an achievement button, cnt is 3 and StartLeftPos
	/// is -90 - 15 = -105.
	/// </summary>
	private void CheckCreatePosInfo( List<int> list ) {
		isodd	= false;
	
		int cnt = list.Count;

		if( CreateachievementButton ) {
			cnt ++;
		}
		
		if( CreateDrppItemListButton ) {
			cnt ++;
		}

		if( cnt % 2 == 1 ) {
			isodd = true;
		}

		int temp = ( cnt / 2 ) * -1;

		if( !isodd ) {
			temp ++;
		}

		StartLeftPos = temp * xInterval;

		if( !isodd ) {
			StartLeftPos -= ( xInterval / 2 );
		}
	
		if( CreateachievementButton ) {
			StartLeftPos -= ( AddButtonPosSize / 2 );
		}

		if( CreateDrppItemListButton ) {
			StartLeftPos -= ( AddButtonPosSize / 2 );
		}

		ListCount		= list.Count;
	}

	private Vector3 CreatePosition( int index ) {

		Vector3 temp	= Vector3.zero;

		temp.x			= StartLeftPos + ( index * xInterval );

		return temp;
	}

	/// <summary>
	/// Stops the effect, returns the pooled icons and resets EffectIndex; the buttons and the
	/// background stay as they are.
	/// </summary>
	public void RecycleEventBuffIcon() {
		StopEventBuffIconEffect();

		for( int cnt = 0; cnt < IconObjectList.Count; cnt ++ ) {
			GoeWorldMapEventBuffIconPoolManager.Instance.RecycleWorldMapEventBuffIcon( IconObjectList[ cnt ] );
		}
		IconObjectList.Clear();
		IconScriptList.Clear();
		EffectIndex = 0;
	}

	public void StartEventBuffIconEffectFunction() {
		// The guard is needed because the coroutine indexes IconScriptList directly.
		if( IconScriptList == null || IconScriptList.Count <= 0 ) {
			return;
		}

		StartCoroutine( "StartEventBuffIconEffect" );


	}

	/// <summary>
	/// Loops until stopped, triggering one icon per second in order; with 3 icons the order is 0,
	/// 1, 2, 0 and so on.
	/// </summary>
	IEnumerator StartEventBuffIconEffect() {
		while( true ) {
			IconScriptList[ EffectIndex ].StartEventBuffIconEffect();
			yield return new WaitForSeconds( 1.0f );

			EffectIndex ++;
			if( IconScriptList.Count <= EffectIndex ) {
				EffectIndex = 0;
			}
		}
	}

	public void StopEventBuffIconEffect() {
		StopCoroutine( "StartEventBuffIconEffect" );

		for( int cnt = 0; cnt < IconScriptList.Count; cnt ++ ) {
			IconScriptList[ cnt ].StopWaitEventBuffIconEffect();
		}
	}

	public void TapEventBuffIcon( Vector3 pos, int type ) {

		// A second tap on the same type only clears BuffIconType and leaves the explanation alone.
		if( BuffIconType == type ) {
			BuffIconType = -1;
			return;
		}

		sManager.StageIconBaseMoveManager.StopWaitDisableEventBuffExplanation();

		// The explanation object is shared on the manager and created once, under the base that
		// was tapped first; isEnable is false on that first creation and true on reuse.
		bool isEnable = true;
		if( sManager.EventBuffExplanationObject == null ) {
			isEnable = false;

			sManager.EventBuffExplanationObject	= Instantiate( EventBuffExplanationPrafab );

			sManager.EventBuffExplanationObject.transform.parent		= gameObject.transform;
			sManager.EventBuffExplanationObject.transform.localPosition = new Vector3( 0.0f, -90.0f, 0.0f );
			sManager.EventBuffExplanationObject.transform.localScale	= new Vector3( 1.388889f, 1.388889f, 1.666667f );

			sManager.EventBuffExplanationScr			= sManager.EventBuffExplanationObject.GetComponent<GoeEventBuffExplanation>();
			sManager.EventBuffExplanationScr.Parent		= this;
		}
		
		if( ( sManager.EventBuffExplanationScr != null ) ) {
			sManager.EventBuffExplanationScr.SetEventBuffExplanation( pos, type, isEnable );
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f );
		}
		BuffIconType = type;
	}
	
	/// <summary>
	/// Ignored for an inactive stage or while a tap wait is pending. Otherwise it sets the back-key
	/// wait, stores the position and stage on the manager, and sets ACHIEVEMENT_WITH_STAGE as both
	/// the current and the next phase.
	/// </summary>
	public void TapAchievementWithStageButton( Vector3 pos, int _stageID ) {
		
		if( !sManager.sMiscellaneous.CheckActiveStage( _stageID ) ) {
			return;
		}
		
		if( sManager.sMenuController.CheckWaitTap() ) {
			return;
		}
		sManager.sMenuController.SetWaitTapBackKey();
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f );

		sManager.AchievementWithStageButtonPos	= pos;
		sManager.AchievementWithStageID			= _stageID;

		sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.ACHIEVEMENT_WITH_STAGE,					//現在フェイズ
		                                      NorvaLix.STAGE_PHASE.ACHIEVEMENT_WITH_STAGE);					//次フェイズ
	}
	
	/// <summary>
	/// Same gating as the achievement button, but it stores the drop-item fields and moves to
	/// DROP_ITEM_WITH_STAGE.
	/// </summary>
	public void TapDropItemListWithStageButton( Vector3 pos, int _stageID ) {
		
		if( !sManager.sMiscellaneous.CheckActiveStage( _stageID ) ) {
			return;
		}
		
		if( sManager.sMenuController.CheckWaitTap() ) {
			return;
		}
		sManager.sMenuController.SetWaitTapBackKey();
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f );
		
		sManager.DropItemWithStageButtonPos	= pos;
		sManager.DorpItemWithStageID		= _stageID;
		
		sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.DROP_ITEM_WITH_STAGE,					//現在フェイズ
		                                      NorvaLix.STAGE_PHASE.DROP_ITEM_WITH_STAGE);					//次フェイズ
	}
}
