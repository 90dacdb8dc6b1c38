/*
 * Attaches event buff icon bases to world-map area icons in three passes: areas with buff
 * categories, then areas with stage achievements, then areas with drop-item lists. Each base is
 * stored on the area's icon controller, so later passes add buttons to an area's existing base
 * instead of making a second one. RecycleEventBuffIcon clears those references, returns pooled
 * icons and destroys every base it created.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeWorldMapEventBuffIconController : MonoBehaviour {

	public GoeStageSelectManager			sManager					= null;

	public GameObject						WorldMapEventBuffIconBasePrefab		= null;

	private List<GameObject>				EventBuffIconBaseObjectList	= new List<GameObject>();
	private List<GoeWorldMapEventBuffIconBase>	EventBuffIconBaseScriptList	= new List<GoeWorldMapEventBuffIconBase>();	

	public void CreateEventBuffIconLargeCategory() {

		// This pass does not check OpenAreaList, unlike the two button passes.
		foreach( int area in GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList.Keys ) {
			if( !sManager.AllAreaIconController.ContainsKey( area ) ) {
				continue;
			}

			GoeWorldMapEventBuffIconBase scr = CreateWorldMapEventBuffIconBase( area );

			if( scr == null ) {
				continue;
			}
			scr.CheckCreateButtonState( area );
			scr.CreateEventBuffIconLargeCategory( GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryList[ area ], sManager );
		}

		// Areas whose base was first made by the achievement pass, with its background hidden; the
		// drop pass keeps those backgrounds hidden.
		List<int> checkDrop = new List<int>();

		foreach( int area in GoeQuestAchievementManagerParamater.Instance.AchievementWithStageIDList.Keys ) {
			if( !sManager.AllAreaIconController.ContainsKey( area ) ) {
				continue;
			}

			// Areas below StartEventStageID that are missing from OpenAreaList get no button.
			if( area < GoeUserStatusManager.Instance.StartEventStageID && GoeDynamicStatusManager.Instance.OpenAreaList.IndexOf( area ) == -1 ) {
				continue;
			}

			if( sManager.AllAreaIconController.ContainsKey( area ) && sManager.AllAreaIconController[ area ].EventBuffIconBase != null ) {
				sManager.AllAreaIconController[ area ].EventBuffIconBase.CreateAchievementWithStageButton( area, false, sManager );
			} else {
				GoeWorldMapEventBuffIconBase scr = CreateWorldMapEventBuffIconBase( area );

				if( scr == null ) {
					continue;
				}

				scr.CreateAchievementWithStageButton( area, true, sManager );
				checkDrop.Add( area );
			}
		}

		foreach( int area in GoeDynamicStatusManager.Instance.WorldMapDropItemIDList.Keys ) {
			if( !sManager.AllAreaIconController.ContainsKey( area ) ) {
				continue;
			}

			if( area < GoeUserStatusManager.Instance.StartEventStageID && GoeDynamicStatusManager.Instance.OpenAreaList.IndexOf( area ) == -1 ) {
				continue;
			}

			if( sManager.AllAreaIconController.ContainsKey( area ) && sManager.AllAreaIconController[ area ].EventBuffIconBase != null ) {
				// Passing true hides the background, so a base from the buff pass stays visible
				// and one from the achievement pass stays hidden.
				bool isBG = checkDrop.IndexOf( area ) != -1 ? true : false;

				sManager.AllAreaIconController[ area ].EventBuffIconBase.CreateDropItemListWithStageButton( area, isBG, sManager );
			} else {
				GoeWorldMapEventBuffIconBase scr = CreateWorldMapEventBuffIconBase( area );

				if( scr == null ) {
					continue;
				}
				
				scr.CreateDropItemListWithStageButton( area, true, sManager );
			}
		}
	}

	/// <summary>
	/// Callers must already have checked that key is in AllAreaIconController. Places the base
	/// under that area at scale 1.2 and (0, 540, -600), registers it on the area, and reads its
	/// button flags.
	/// </summary>
	private GoeWorldMapEventBuffIconBase CreateWorldMapEventBuffIconBase( int key ) {
		GameObject temp = Instantiate( WorldMapEventBuffIconBasePrefab );

		if( temp == null ) {
			return null ;
		}

		GoeWorldMapEventBuffIconBase scr = temp.GetComponent<GoeWorldMapEventBuffIconBase>();
		
		if( scr == null ) {
			DestroyObject( temp );
			return null;
		}

		temp.transform.parent		= sManager.AllAreaIconController[ key ].transform;
		temp.transform.localScale	= new Vector3( 1.2f, 1.2f, 1.0f );
		temp.transform.localPosition= new Vector3( 0.0f, 540.0f, -600.0f );

		EventBuffIconBaseObjectList.Add ( temp );
		EventBuffIconBaseScriptList.Add( scr );

		sManager.AllAreaIconController[ key ].EventBuffIconBase	= scr;

		scr.CheckCreateButtonState( key );

		return scr;
	}

	public void RecycleEventBuffIcon() {

		// Area references are cleared first, so no area keeps a base that is about to be
		// destroyed.
		foreach( GoeAreaIconController scr in sManager.AllAreaIconController.Values ) {
			scr.EventBuffIconBase	= null;
		}

		for( int cnt = 0; cnt < EventBuffIconBaseScriptList.Count; cnt ++ ) {
			EventBuffIconBaseScriptList[ cnt ].RecycleEventBuffIcon();
		}
		
		for( int cnt = 0; cnt < EventBuffIconBaseObjectList.Count; cnt ++ ) {
			DestroyObject( EventBuffIconBaseObjectList[ cnt ] );
		}

		EventBuffIconBaseObjectList.Clear();
		EventBuffIconBaseScriptList.Clear();
	}
}
