/*
 * Runs the treasure challenge popup for the row id given by TreasureChallengeSystemContoller. It
 * reads seven achievement ids (aID1..aID7) from mst_treasure_system_datas, shows each reward as a
 * pooled icon, marks the cleared ones, highlights the next one and loads a banner image.
 * OpenTreasureChallengeListPopUp must run first, because it sets tdata and tabledataID, which
 * every later step reads. The image comes from a default texture, from sManager.wwwTextureCache,
 * or from a WWW download stored back into that cache. TapOKButton slides the popup out and
 * recycles the icons, then after a short wait disables panels and colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GoeTreasureChallengeSystemPopUp : MonoBehaviour
{
	public GoeStageSelectManager sManager = null;
	
	public TweenPosition tPosition = null;
	public TweenScale[] NextScale = null;
	public UISprite[] BigStar = null;
	public UIPanel[] Panel = null;
	public BoxCollider[] bCollider = null;
	public UISprite[] Get = null;
	public Transform[] IconRoot = null;
	public GameObject[] NowIcon = null;
	
	public Renderer mImageRenderer = null;
	public GameObject Image = null;
	public Texture2D DefaultImage = null;
	
	private List<GameObject> IconList = new List<GameObject>();
	
	private bool CloseListWait = false;
	
	private GoeTableData tdata = null;
	private int tabledataID = 0;
	
	private int AchievementIndex = 0;
	
	
	/// <summary>
	/// Download in flight; LoadImage, CancelLoadImage and the error path dispose of it and clear
	/// it.
	/// </summary>
	private WWW nowLoadingWWW = null;

	private void Awake() {
		DisabledTreasureChallengeSystemPopUp();
	}
	
	/// <summary>
	/// Enables every collider, including the image collider at index 2, which SetTapImage settles
	/// afterwards.
	/// </summary>
	public void EnabledTreasureChallengeSystemPopUp(){
		gameObject.SetActive( true );
		
		for( int i=0; i<Panel.Length; i++ ) {
			Panel[i].enabled = true;
		}
		
		for( int j=0; j<bCollider.Length; j++ ) {
			bCollider[j].enabled = true;
		}
	}

	public void DisabledTreasureChallengeSystemPopUp(){
		for( int i=0; i<Panel.Length; i++ ) {
			Panel[i].enabled = false;
		}
		
		for( int j=0; j<bCollider.Length; j++ ) {
			bCollider[j].enabled = false;
		}
		
		gameObject.SetActive( false );
		
		Image.SetActive( false );
	}
	
	public void OpenTreasureChallengeListPopUp() {
		
		tdata = GoeDataTableManager.Instance.GetTableData ("mst_treasure_system_datas");
		tabledataID = sManager.TreasureChallengeSystemContoller.GetTreasureChallegeDataID ();
		
		CloseListWait = false;
		
		CheckNowIndex ();
		
		SetItemIcon ();
		
		SetGetNextStarIcon ();
		
		
		// A download left running from an earlier opening is stopped before a new one starts.
		CancelLoadImage ();
		StartCoroutine ("LoadImage");
		
		SetTapImage();
		
		
		tPosition.Play ( true );
	}
	
	/// <summary>
	/// Counts only the leading run of cleared achievements. If aID1 and aID2 are cleared but aID3
	/// is not, the index is 2 even when later ones are cleared, so the range is 0 to 7.
	/// </summary>
	private void CheckNowIndex() {
		
		AchievementIndex = 0;
		
		for( int i=1; i<=7; i++ ) {
			
			int aID = tdata.GetIntFromId( tabledataID , "aID"+i.ToString() );
			if( GoeUserStatusManager.Instance.GetClearAchievementList().IndexOf( aID ) == -1 ) {
				break;
			}
			else {
				AchievementIndex = i;
			}
		}
	}
	
	private void SetItemIcon() {
		
		GoeTableData mattable = GoeDataTableManager.Instance.GetTableData( "mst_achievements" );
		GoeTableData itemtable = GoeDataTableManager.Instance.GetTableData( "itemdatas" );
		
		IconList.Clear();
		for( int i=1; i<=7; i++ ) {
			
			int aID = tdata.GetIntFromId( tabledataID , "aID"+i.ToString() );
			int itemID = mattable.GetIntFromId( aID , "item_id_1" );
			// A category 0 reward the player already holds at least MaxNPCDoubleCount of is
			// replaced by the item CheckNPCMAX returns.
			if( itemtable.GetIntFromId( itemID , "category" ) == 0 ) {
				int itemnum = GoeUserStatusManager.Instance.GetItemNumInfo( itemID );
				bool flag = false;
				if( itemnum >= GoeDynamicStatusManager.Instance.MaxNPCDoubleCount ) {
					itemID = GoeGenericFunction.Instance.CheckNPCMAX( itemID, aID, out flag );
				}
			}
			
			GameObject tIcon = GoeIconPoolManager.Instance.CreateItemIcon( itemID, false, false, 0, -1, -1, false, IconRoot[i-1] );
			// Slots whose icon could not be created are skipped, so IconList can hold fewer than
			// seven icons.
			if( tIcon == null ) {
				continue;
			}
			
			GoeItemIcon script =  tIcon.GetComponent<GoeItemIcon>();
			
			tIcon.transform.localPosition = Vector3.zero;
			tIcon.transform.localScale = Vector3.one;
			script.DisableZIcon ();
			script.DisableMaxSprite ();
			
			IconList.Add( tIcon );
		}
	}
	
	/// <summary>
	/// With AchievementIndex 2, slots 0 and 1 show the get mark and the ic_star02_b star, and slot
	/// 2 gets the current icon and scale tween. With index 7 no slot is highlighted.
	/// </summary>
	private void SetGetNextStarIcon() {
		
		for( int i=0; i<7; i++ ) {
			
			if( AchievementIndex > i ) {
				Get[i].enabled = true;
			}
			else {
				Get[i].enabled = false;
			}
			if( AchievementIndex == i ) {
				NowIcon[i].SetActive ( true );
			}
			else {
				NowIcon[i].SetActive ( false );
			}
			if( AchievementIndex == i ) {
				NextScale[i].enabled = true;
			}
			else {
				NextScale[i].enabled = false;
			}
			if( AchievementIndex > i ) {
				BigStar[i].spriteName = "ic_star02_b";
			}
			else {
				BigStar[i].spriteName = "ic_star02_a";
			}
		}
	}
	
	/// <summary>
	/// Started by name so that CancelLoadImage can stop it, since Unity's StopCoroutine with a
	/// string stops only coroutines started with a string.
	/// </summary>
	private IEnumerator LoadImage() {
		
		mImageRenderer.material.mainTexture = null;
			
		bool isDefault = false;
		string imgUrl = tdata.GetStringFromId( tabledataID , "image_url" );

		// An empty url or the literal none shows DefaultImage.
		if( string.IsNullOrEmpty( imgUrl ) || imgUrl == "none" ) {
			isDefault = true;
		}	
			
		if( isDefault ) {
			mImageRenderer.material.mainTexture = DefaultImage;
			mImageRenderer.enabled = true;
			Image.SetActive( true );
			yield break;
		}
		
		if (sManager.wwwTextureCache.ContainsKey (imgUrl)) {
			mImageRenderer.material.mainTexture = sManager.wwwTextureCache [imgUrl];
			mImageRenderer.enabled = true;
			Image.SetActive ( true );
			yield break;
		}
		
		nowLoadingWWW = null;
		
		bool error = false;
		try {
			nowLoadingWWW = new WWW(imgUrl);
			error = false;
		} catch {
			GoeLogManager.Instance.LogWarning("Load Image() catch(1).");
			error = true;
		}
		
		if (error) {
			try{
				if(nowLoadingWWW != null){
					nowLoadingWWW.Dispose();
				}
			} catch {
				GoeLogManager.Instance.LogWarning("Load Image() catch(2).");
			} finally {
				nowLoadingWWW = null;
			}
			yield break;
		}
		
		// Polls once per frame until done or until MaxWaitTime seconds pass; a timeout falls back
		// to DefaultImage.
		float timeOut = Time.time + GalreBexVariable.Instance.MaxWaitTime;
		while (!nowLoadingWWW.isDone) {
			
			if ( Time.time > timeOut) {
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		if( nowLoadingWWW.isDone ) {
			
			error = false;
			try {
				if( nowLoadingWWW.error != null) {
					error = true;
				}
			} catch {
				GoeLogManager.Instance.LogWarning("Load Image() catch(3).");
				error = true;
			}
			
			if (!error) {
				if (nowLoadingWWW.texture != null) {
					Texture2D m2Dtexture = nowLoadingWWW.texture;
					
					mImageRenderer.material.mainTexture = m2Dtexture;
					mImageRenderer.enabled = true;
					// Only successful downloads are cached, keyed by url, so a later opening skips
					// the download.
					sManager.wwwTextureCache [imgUrl] = m2Dtexture;
				}
			}
			else {
				
				GoeLogManager.Instance.LogWarning("Load Image() error.");
				
				mImageRenderer.enabled = true;
				mImageRenderer.material.mainTexture = DefaultImage;
			}
		}
		else {
			mImageRenderer.enabled = true;
			mImageRenderer.material.mainTexture = DefaultImage;
		}
		
		// The image object is shown on every path that reaches this point.
		Image.SetActive( true );
		
		if(nowLoadingWWW != null){
			try{
				nowLoadingWWW.Dispose();
			} catch {
				GoeLogManager.Instance.LogWarning("Load Image() catch(4).");
			} finally {
				nowLoadingWWW = null;
			}
		}
	}
	
	private void CancelLoadImage() {
		
		StopCoroutine( "LoadImage" );
		
		if(nowLoadingWWW != null){
			try{
				nowLoadingWWW.Dispose();
			} catch {
				GoeLogManager.Instance.LogWarning("CancelLoadImage() catch.");
			} finally {
				nowLoadingWWW = null;
			}
		}
		
		mImageRenderer.material.mainTexture = null;
		mImageRenderer.enabled = false;
	}
	
	private void SetTapImage() {
		string web_url = tdata.GetStringFromId( tabledataID , "web_url" );
		
		if( string.IsNullOrEmpty( web_url ) || web_url == "none" ) {
			// Collider 2 makes the image tappable. It is enabled only when web_url names a page,
			// which TapImage opens.
			bCollider[2].enabled = false;
		}
		else {
			bCollider[2].enabled = true;
		}
	}
	
	/// <summary>
	/// When the controller reports -1, the popup closes through TapOKButton's usual path.
	/// </summary>
	public void ResumeTCListPopUp() {	
		if( sManager.TreasureChallengeSystemContoller.GetTreasureChallegeDataID() == -1 ) {
			TapOKButton();
		}
	}
	
	public void TapOKButton() {
		// Ignored while closing, while the slide tween runs, or while the item-get effect plays.
		if( CloseListWait ) {
			return;
		}
		
		if( tPosition.enabled ) {
			return;
		}
		
		if( sManager.TreasureChallengeSystemContoller.ItemGetEndPerform ) {
			return;
		}
		
		tPosition.Play( false );
		
		RecycleMenu();
		
		sManager.UpdateMask ( false );
		
		sManager.UpdateDragStageState( true );
		
		sManager.sController.ChangeStagePhase( NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE );
		
		StartCoroutine( WaitCloseTreasureChallengePopUp() );
		
		sManager.sMenuController.SetWaitTapBackKey();
	}
	
	private void TapImage() {
		
		string web_url = tdata.GetStringFromId( tabledataID , "web_url" );
		
		sManager.sMiscellaneous.DrawWebView( web_url );
	}
	
	/// <summary>
	/// CloseListWait blocks repeated taps for the 0.31 s before the panels and colliders are
	/// disabled.
	/// </summary>
	IEnumerator WaitCloseTreasureChallengePopUp() {
		
		CancelLoadImage();
		
		CloseListWait = true;
		
		yield return new WaitForSeconds( 0.31f );
		
		CloseListWait = false;
		
		DisabledTreasureChallengeSystemPopUp();
		
		gameObject.SetActive( false );
	}
	
	private void RecycleMenu() {
		
		// IconList itself is emptied at the next SetItemIcon.
		for( int i=0; i<IconList.Count; i++ ) {
			
			GoeIconPoolManager.Instance.RecycleItemIcon( IconList[i] );
		}
	}
}
