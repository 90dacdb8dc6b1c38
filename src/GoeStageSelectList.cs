/*
 * Builds and shows a scrolling list of stage buttons for one stage category. SetUp records the
 * category and starts CreateStageList. It first destroys the existing buttons when the category
 * changes, or every time for GROUP and CHALLENGE. CreateStageList then either makes one button per
 * stage ID supplied by the manager or refreshes the buttons it already has. New buttons are sorted
 * by SortID, parented under Offset and laid out by the table. WaitReposition then sets the range
 * limits and scroll bar and plays the open tween. CloseSelectStageList plays the tween back and
 * hides the list after a fixed delay.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// Orders button GameObjects by the SortID of their GoeStageSelectListButton, smallest first; null
/// entries sort ahead of any object, and every non-null entry must carry that component.
/// </summary>
public class GoeSTageSortClass : IComparer{
	public int Compare( object x, object y ) {
		if( ( x == null ) && ( y == null ) ) return 0;
		if( x == null )	 	return -1;
		if( y == null )   	return 1;
		GameObject objx   	= (GameObject)x;
		GameObject objy		= (GameObject)y;
		GoeStageSelectListButton scrx = objx.GetComponent<GoeStageSelectListButton>();
		GoeStageSelectListButton scry = objy.GetComponent<GoeStageSelectListButton>();

		if( scrx.SortID < scry.SortID ) return -1;
		if( scrx.SortID > scry.SortID )	return 1;
		return 0;
	}
}

/// <summary>
/// Same checks as the ascending comparer with the SortID tests swapped, so larger SortIDs come
/// first; the null checks are unchanged, so nulls still sort to the front.
/// </summary>
public class GoeStageSortClassDescending : IComparer{
	public  int Compare( object x, object y ) {
		if( ( x == null ) && ( y == null ) ) return 0;
		if( x == null )	 	return -1;
		if( y == null )   	return 1;
	
		GameObject objx   	= (GameObject)x;
		GameObject objy		= (GameObject)y;
		GoeStageSelectListButton scrx = objx.GetComponent<GoeStageSelectListButton>();
		GoeStageSelectListButton scry = objy.GetComponent<GoeStageSelectListButton>();
	
		if( scrx.SortID > scry.SortID	) return -1;
		if( scrx.SortID < scry.SortID	) return 1;
		return 0;
	}
}

public class GoeStageSelectList : MonoBehaviour {

	public UIScrollBar					ScrollBar					= null;
	public UITable						Table						= null;
	public TweenPosition				Tween						= null;

	public GameObject					ButtonPrefab				= null;
	public GameObject					Offset						= null;

	public Camera						ViewCamera					= null;

	public BoxCollider					bCollider					= null;
	public UIPanel						Panel						= null;

	public GoeStageSelectManager		sManager					= null;
	public GoeRangeSpecification		Range						= null;
	public GoeScrollBarController		ScrollBarController			= null;
		
	public UIViewport					Viewport					= null;
	public enum STAGE_TYPE{
		NONE							= 0,
		WEAK							= 1,
		LIMIT							= 2,
		PREVIEW							= 3,
		MVPBOSS							= 4,
		CASINO							= 5,
		CHALLENGE						= 6,
		GROUP							= 7,
	}

	/// <summary>
	/// Category of the buttons currently built; SetUp compares the requested type against it to
	/// decide whether the buttons can be kept.
	/// </summary>
	private STAGE_TYPE StageType 		= STAGE_TYPE.NONE;

	/// <summary>
	/// Button GameObjects in sorted order; when it is empty, CreateStageList builds new buttons
	/// instead of refreshing old ones.
	/// </summary>
	private ArrayList StageList			= new ArrayList();
	/// <summary>
	/// Button scripts in creation order; this list is not re-sorted along with StageList.
	/// </summary>
	private ArrayList ScrList			= new ArrayList();

	void Awake() {
		StageList.Clear();

		Viewport.sourceCamera			= GoeSceneManager.Instance.UICamera;
	
		DisabledStageList();
	}
	public void EnabledStageList() {
		gameObject.SetActive(true);
		Panel.enabled		= true;
		bCollider.enabled	= true;

		ViewCamera.gameObject.SetActive(true);

		if( ScrList != null && ScrList.Count > 0 ) {
			for( int cnt = 0; cnt < ScrList.Count; cnt++) {
				GoeStageSelectListButton scr = (GoeStageSelectListButton)ScrList[ cnt ];
				scr.EnabledStageListButton();
			}
		}

	}

	/// <summary>
	/// Stops range checking and returns Offset to the same start position used by CreateStageList
	/// and WaitClose. Turns off the panel, collider, camera and every button before deactivating
	/// this object.
	/// </summary>
	public void DisabledStageList() {
		Range.StopCheckRange			= true;
		Range.reMove					= false;
		Offset.transform.localPosition	= new Vector3( -4000.0f, 3230.0f, -400.0f );

		Panel.enabled		= false;
		bCollider.enabled	= false;

		ViewCamera.gameObject.SetActive(false);

		if( ScrList != null && ScrList.Count > 0 ) {
			for( int cnt = 0; cnt < ScrList.Count; cnt++) {
				GoeStageSelectListButton scr = (GoeStageSelectListButton)ScrList[ cnt ];
				scr.DisabledStageListButton();
			}
		}
		gameObject.SetActive(false);
	}

	public void SetUp( STAGE_TYPE _stagetype ) {

		// GROUP and CHALLENGE lists depend on the currently selected stage ID, so they are rebuilt
		// even when the type repeats; for other types a repeat call keeps the buttons and only
		// refreshes them.
		if( StageType != _stagetype || _stagetype == STAGE_TYPE.GROUP || _stagetype == STAGE_TYPE.CHALLENGE ) {
			for( int cnt = 0; cnt < StageList.Count; cnt ++ ) {
				if( StageList[ cnt ] != null ) {
					DestroyObject( (GameObject)StageList[ cnt ] );
				}
			}
			StageList.Clear();
		}

		StageType = _stagetype;
		ViewCamera.enabled = true;
		StartCoroutine(CreateStageList());
	}

	/// <summary>
	/// Uses the last decimal digit of the selected stage ID as the group key, e.g. 123 → 120 →
	/// group 3, and looks it up in the challenge or group table; returns null when the key is
	/// absent or the type is neither.
	/// </summary>
	private System.Collections.Generic.List<int> CheckGroupStageIDList() {
		System.Collections.Generic.List<int> temp	= null;
		
		int stageType	= sManager.SelectStageID / 10;
		stageType *= 10;
		
		int GroupID		= sManager.SelectStageID - stageType;

		if( StageType == STAGE_TYPE.CHALLENGE ) {
			if( sManager.ChallengeStageIDList.ContainsKey( GroupID ) ) {
				temp = sManager.ChallengeStageIDList[ GroupID ];
			}
		}else if( StageType == STAGE_TYPE.GROUP ) {
			if( sManager.GroupStageIDList.ContainsKey( GroupID ) ) {
				temp = sManager.GroupStageIDList[ GroupID ];
			}
		}
		return temp;
	}


	private IEnumerator CreateStageList() {
		Offset.transform.localPosition	= new Vector3( -4000.0f, 3230.0f, -400.0f );
		
		if( StageList.Count <= 0 ) {
			// ScrList is cleared only after one fixed update has passed.
			yield return new WaitForFixedUpdate ();
			ScrList.Clear();

			System.Collections.Generic.List<int> List	= null;
				
			if( StageType == STAGE_TYPE.WEAK ) {
				List	= sManager.WeakStageIDList;
			} else if( StageType == STAGE_TYPE.LIMIT ) {
				List	= sManager.LimitStageIDList;
			} else if( StageType == STAGE_TYPE.PREVIEW ) {
				List	= sManager.PreVirwStageIDList;
			} else if( StageType == STAGE_TYPE.MVPBOSS ) {
				List	= sManager.MvpBossStageIDList;
			} else if( StageType == STAGE_TYPE.CASINO ) {
				List	= sManager.CasinoStageIDList;
			} else {
				// Any other type, including NONE, goes through the group lookup, which yields null
				// unless the type is GROUP or CHALLENGE, so no buttons are built.
				List	= CheckGroupStageIDList();
			}

			if( List != null && List.Count != 0 ) {

				for ( int cnt = 0; cnt < List.Count; cnt++ ) {
					GameObject 					Base	= Instantiate( ButtonPrefab );
					GoeStageSelectListButton 	scr		= Base.GetComponent<GoeStageSelectListButton>();

					scr.StageSelectList					= this;

					scr.UpdateStageListButton( List[ cnt ] );

					ScrList.Add( scr );
					StageList.Add( Base );

					// On low-performance devices each creation yields 0.01 s, spreading
					// instantiation over several frames.
					if(GoeQualityManager.Instance.CheckLowPerformance()){
						yield return new WaitForSeconds(0.01f);
					}
				}
			}

			if( StageType == STAGE_TYPE.CHALLENGE || StageType == STAGE_TYPE.GROUP ) {
				GoeStageSortClassDescending comp	= new GoeStageSortClassDescending();
				StageList.Sort( comp );
			} else {
				GoeSTageSortClass comp	= new GoeSTageSortClass();
				StageList.Sort( comp );
			}
			
			for ( int cnt = 0; cnt < StageList.Count; cnt++ ) {
				GameObject obj			= (GameObject)StageList[ cnt ];
				obj.transform.parent	= Offset.transform;
				obj.transform.position	= new Vector3( -5000.0f, 0.0f, 0.0f ); 
				obj.transform.localScale= Vector3.one;
			}
		} else {
			// Existing buttons refresh their own data without being given a stage ID.
			for ( int cnt = 0; cnt < ScrList.Count; cnt++ ) {
				GoeStageSelectListButton scr = (GoeStageSelectListButton)ScrList[ cnt ];
				scr.UpdateStageListButton();
			}
		}

		int cnt1 = StageList.Count;
		// The table repositions while sitting at its local origin, and its previous local position
		// is then restored.
		Vector3 pos			= Table.transform.localPosition;
		Table.transform.localPosition	= Vector3.zero;
		Table.Reposition ();
		Table.transform.localPosition	= pos;

		StartCoroutine( WaitReposition ( cnt1 ) );
		yield break;
	}

	/// <summary>
	/// Runs one fixed update after layout. Resets the range origin and limits, then passes the
	/// scroll bar the Offset transform, the button count as the total, 3 as the max and the range
	/// limit. Only then does it re-enable range checking and play the tween forward.
	/// </summary>
	private IEnumerator WaitReposition( float total ) {
		yield return new WaitForFixedUpdate ();
		
		Range.ResetOriginPos();
		Range.SetLimitClear();
		Range.SetLimitPos();
		int max = 3;

		ScrollBarController.SetScrollBar ( Offset.transform, ScrollBar, max, total, false, Range.GetLimitPos( false ) );
		Range.StopCheckRange			= false;

		Tween.Play ( true );

		yield break;
	}

	/// <summary>
	/// Plays the tween in reverse, sets the back-key tap wait and returns each button's pooled buff
	/// icons; WaitClose hides the whole list 0.31 s later.
	/// </summary>
	public void CloseSelectStageList() {
		Tween.Play ( false );

		sManager.sMenuController.SetWaitTapBackKey();

		for ( int cnt = 0; cnt < ScrList.Count; cnt++ ) {
			GoeStageSelectListButton scr = (GoeStageSelectListButton)ScrList[ cnt ];
			scr.RecycleEventBuffIcon();
		}

		StartCoroutine( WaitClose() );
	}

	private IEnumerator WaitClose() {
		yield return new WaitForSeconds ( 0.31f );

		Offset.transform.localPosition	= new Vector3( -4000.0f, 3230.0f, -400.0f );

		DisabledStageList();

		yield break;
	}

	public STAGE_TYPE GetStageType() {
		return StageType;
	}
}
