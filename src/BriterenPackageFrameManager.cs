/*
 * Builds and runs the package-ticket carousel. UpdatePackageItemList copies campaign entries from
 * the dynamic status data, keeping only product ids listed by the ticket shop. The createMainFrame
 * coroutine then instantiates one BriterenPackageFrame per entry, keeps those whose UpdateSlotMenu
 * succeeded, lays them out WindowSizeH apart under FrameListTop and starts the image downloads.
 * The tap manager's NowIndex selects the current page, and the scroll and update methods move
 * FrameListTop and switch FrameManager, arrows and colliders to it. Downloads run one at a time
 * through semaphoreWWW and share a texture cache keyed by URL.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenPackageFrameManager : MonoBehaviour
{
	public	UIPanel						ArrowLPanel				= null;
	public	UIPanel						ArrowRPanel				= null;
	public	BoxCollider					ArrowLCollider			= null;
	public	BoxCollider					ArrowRCollider			= null;

	public	GameObject					PackageFrameObject		= null;
	public	GameObject					NoPackageLabel			= null;
	public	GameObject					FrameListTop			= null;
	[System.NonSerialized]
	public	List<BriterenPackageFrame>		mainFrameManagers		= null;
	/// <summary>
	/// The frame at TapManager.NowIndex. The button handlers read its lineup URL, item ids, myIndex
	/// and shop list index.
	/// </summary>
	public	BriterenPackageFrame				FrameManager			= null;

	public	GameObject					ItemPreviewPrafab		= null;
	private	GameObject					ItemPreviewObject		= null;
	public	GoeTicketShop				TicketShop				= null;
	public	BriterenPackageFrmaeTapManager	TapManager				= null;
	public	GoeSlotScene2ItemPreView	ItemPreViewScr			= null;

	public	bool						DrawItemPreViewFlg		= false;
	public	bool						EndCreateFrame			= false;


	// パッケージデータ
	private List<GoeTicketCampainDataClass>	TicketCampainData = new List<GoeTicketCampainDataClass>();

	public	float					WindowSizeH				= 800f;

	[HideInInspector]
	public	float					mainFrameGroupTargetX	= 0;

	public	iTween.EaseType			mainFrameScrollType		= iTween.EaseType.easeInOutQuad;
	public	float					mainFrameScrollTime		= 0.3f;

	private WWW						www						= null;
	/// <summary>
	/// True while a download is in flight. Other downloadWWWImage coroutines wait on it, so www
	/// holds a single request at a time.
	/// </summary>
	private bool					semaphoreWWW			= false;
	public Texture2D				DefaultImage			= null;

	/// <summary>
	/// Frames that share an image URL reuse one downloaded texture. InitPackageItemData recreates
	/// the cache empty.
	/// </summary>
	private Dictionary<string , Texture2D>		wwwTextureCache			= null;


	//============================================================

	public void UpdatePackageItemList()
	{
		// The order matters: data and cache are reset, then refilled, and only then does
		// createMainFrame read TicketCampainData.
		InitPackageItemData();

		SetPackageItemData();

		StartCoroutine( "createMainFrame" );
	}

	private void InitPackageItemData()
	{
		TicketCampainData.Clear();
		NoPackageLabel.SetActive( false );

		wwwTextureCache = new Dictionary<string , Texture2D>();
	}

	private void SetPackageItemData()
	{
		if( !GoeDynamicStatusManager.Instance.TicketCampainData.ContainsKey( "c_data" ) )		return;

		// Values are cast straight to ArrayList, Hashtable, string or int, so the parsed status
		// data must already hold those types. Keys that are absent keep the class defaults.
		System.Collections.ArrayList A_campain = (System.Collections.ArrayList)GoeDynamicStatusManager.Instance.TicketCampainData["c_data"];
		if( A_campain == null || A_campain.Count <= 0 )	return;

		for( int i = 0 ; i < A_campain.Count ; i++ )
		{
			System.Collections.Hashtable H_campain = (System.Collections.Hashtable)A_campain[i];
			if( H_campain == null )		continue;

			GoeTicketCampainDataClass BaseData = new GoeTicketCampainDataClass();

			if( H_campain.ContainsKey( "pid" ) )						BaseData.pid				= (string)H_campain["pid"];
			// Entries whose pid is not in the ticket shop's campaign product list are skipped, so
			// indices into TicketCampainData count kept entries only.
			if( TicketShop.CampainProductID.IndexOf( BaseData.pid ) == -1 )			continue;

			if( H_campain.ContainsKey( "tc" ) )								BaseData.ticket_count		= (int)H_campain["tc"];
			if( H_campain.ContainsKey( "cet" ) )		BaseData.campain_end_time	= (string)H_campain["cet"];
			if( H_campain.ContainsKey( "pc" ) )					BaseData.purchase_count		= (int)H_campain["pc"];
			if( H_campain.ContainsKey( "nc" ) )						BaseData.next_count			= (int)H_campain["nc"];

			if( H_campain.ContainsKey( "item" ) )
			{
				System.Collections.ArrayList A_item = (System.Collections.ArrayList)H_campain["item"];
				if( A_item != null && A_item.Count > 0 )
				{
					for( int n = 0 ; n < A_item.Count ; n++ )
					{
						BaseData.item.Add( (int)A_item[n] );
					}
				}
			}

			TicketCampainData.Add( BaseData );
		}
	}

	public void UpdateArrow()
	{
		// With fewer than two pages both arrows are hidden. Otherwise the first page shows only
		// the right arrow, the last page only the left, and pages in between show both. For
		// example, with MaxIndex 3: NowIndex 0 shows right, 1 shows both, 2 shows left.
		if( TapManager.MaxIndex <= 1 )
		{
			ArrowLPanel.enabled = false;
			ArrowLCollider.enabled = false;

			ArrowRPanel.enabled = false;
			ArrowRCollider.enabled = false;

			return;
		}

		if( TapManager.NowIndex == 0 )
		{
			ArrowLPanel.enabled = false;
			ArrowLCollider.enabled = false;

			ArrowRPanel.enabled = true;
			ArrowRCollider.enabled = true;
		}
		else if( TapManager.NowIndex >= TapManager.MaxIndex - 1 )
		{
			ArrowLPanel.enabled = true;
			ArrowLCollider.enabled = true;

			ArrowRPanel.enabled = false;
			ArrowRCollider.enabled = false;
		}
		else
		{
			ArrowLPanel.enabled = true;
			ArrowLCollider.enabled = true;

			ArrowRPanel.enabled = true;
			ArrowRCollider.enabled = true;
		}
	}

	//============================================================
	// メインフレームの表示更新

	private IEnumerator createMainFrame()
	{
		FrameManager = null;

		mainFrameManagers = new List<BriterenPackageFrame>();
		EndCreateFrame = false;

		// Frame i is built from campaign entry i, but index counts only successes. With entries A,
		// B, C where B fails, C becomes page 1 and keeps myIndex 2 for its campaign lookup.
		int index = 0;
		for( int i = 0 ; i < TicketCampainData.Count ; i++ )
		{
			GameObject obj = Instantiate( PackageFrameObject );
			obj.name = obj.name + index;

			Transform t = obj.transform;
			t.parent		= FrameListTop.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale	= Vector3.one;

			BriterenPackageFrame frame = obj.GetComponent<BriterenPackageFrame>();
			frame.Init( this , i );

			// UpdateSlotMenu is started, and EndUpdate is checked only after the end of the frame;
			// a frame that did not finish by then is destroyed.
			StartCoroutine( frame.UpdateSlotMenu() );

			yield return new WaitForEndOfFrame();

			if( !frame.EndUpdate )
			{
				DestroyObject( obj );
				obj = null;
			}
			else
			{
				mainFrameManagers.Add( frame );
				// Only the page at NowIndex stays active. The others stay off until
				// UpdateMainFrame or UpdateFrameDraw turns them on.
				if( index != TapManager.NowIndex )
					frame.gameObject.SetActive( false );
				index++;
			}
		}

		EndCreateFrame = true;

		// 画像DL
		if( mainFrameManagers != null )
		{
			for( int i = 0 ; i < mainFrameManagers.Count ; i++ )
			{
				// Started by name so that cancelWWWImage can stop every download with a single
				// StopCoroutine call on the same name.
				StartCoroutine( "downloadWWWImage" , i );
			}
		}

		// マックスを設定する
		TapManager.MaxIndex = mainFrameManagers.Count;
		// With no kept frames MaxIndex is 0 and the no-package label is shown.
		if( TapManager.MaxIndex <= 0 )
		{
			NoPackageLabel.SetActive( true );	
		}

		// 矢印の表示を更新する
		UpdateArrow();

		// FrameManager is set only when NowIndex falls inside the list; otherwise it stays null
		// from the start of this coroutine.
		if( mainFrameManagers != null
		 && mainFrameManagers.Count > 0
		 && mainFrameManagers.Count > TapManager.NowIndex )
		{
			FrameManager = mainFrameManagers[TapManager.NowIndex];
		}
		// Colliders are enabled on the current page only. Each frame is then placed at its x
		// offset, and the page indicator is initialised.
		ChangeMainFrameCollider( true );

		resetMainFramePosition();
		TapManager.InitNumBall();

		// Activates every frame at once when the shop's main root tween is not enabled.
		if( !TicketShop.TicketMainRootTween.enabled )
		{
			UpdateFrameDraw( true , true ) ;
		}
	}

	public void UpdateFrameDraw( bool _state , bool _force )
	{
		for( int n = 0 ; n < mainFrameManagers.Count ; n++ )
		{
			// Hiding without _force leaves the page at NowIndex untouched, so the visible page
			// stays on screen.
			if( !_state && TapManager.NowIndex == n && !_force )
			{
				continue;
			}

			mainFrameManagers[n].gameObject.SetActive( _state );
		}
	}

	private void resetMainFramePosition()
	{
		if( mainFrameManagers == null || mainFrameManagers.Count <= 0 )	return;
		for( int i = 0 ; i < mainFrameManagers.Count ; i++ )
		{
			BriterenPackageFrame frame = mainFrameManagers[i];
			Transform t = frame.transform;

			// With WindowSizeH 800, the third page (i = 2) sits at x 1600, which
			// UpdateMainFrame(2) matches by moving FrameListTop to -1600.
			t.localPosition = new Vector3( WindowSizeH * i , 0 , 0 );
		}
	}

	//============================================================
	// 画像DL

	public GoeTicketCampainDataClass GetTicketCampainData( int _index )
	{
		// Returns null for an index at or past the end of the list.
		if( TicketCampainData == null || TicketCampainData.Count <= _index )
			return null;

		return TicketCampainData[_index];
	}

	private IEnumerator downloadWWWImage( int index )
	{
		BriterenPackageFrame frame = mainFrameManagers[index];

		string url = frame.ImageURL;
		// An empty URL and the "NON" marker set by UIInit both go straight to DefaultImage.
		if( !string.IsNullOrEmpty( url ) && url != "NON" )
		{
			StartCoroutine( frame.DrawWaitCircleCoroutine( true ) );

			// 前のWWWの成否にかかわらず続行
			while( semaphoreWWW )
			{
				yield return new WaitForEndOfFrame();
			}

			// The cache is checked only after the wait, so a frame queued behind a download of the
			// same URL reuses that texture instead of fetching again.
			if( wwwTextureCache.ContainsKey( url ) )
			{
				frame.SlotImageRenderer.material.mainTexture	= wwwTextureCache[url];
				frame.SlotImageRenderer.enabled		= true;

				StartCoroutine( frame.DrawWaitCircleCoroutine( false ) );
			}
			else
			{
				semaphoreWWW = true;
				www = new WWW( url );

				// A request that is not done within MaxWaitTime seconds is abandoned and handled
				// like a failure, so the frame shows DefaultImage.
				float timeOut = Time.time + GalreBexVariable.Instance.MaxWaitTime;
				while( !www.isDone )
				{
					if( Time.time > timeOut )
					{
						break;
					}

					yield return new WaitForEndOfFrame();
				}
				if( www.isDone )
				{
					// A finished request with no error but a null texture leaves the renderer
					// disabled, as UIInit set it. Only successful textures enter the cache.
					if( www.error == null || www.error == string.Empty )
					{
						if( www.texture != null )
						{
							Texture2D tex = www.texture;
							frame.SlotImageRenderer.material.mainTexture	= tex;
							frame.SlotImageRenderer.enabled		= true;
							wwwTextureCache[url]				= tex;
						}
					}
					else
					{
						//画像がなかった場合の画像設定
						frame.SlotImageRenderer.material.mainTexture	= DefaultImage;
						frame.SlotImageRenderer.enabled		 = true;
					}
				}
				else
				{
					//画像がなかった場合の画像設定
						frame.SlotImageRenderer.material.mainTexture	= DefaultImage;
						frame.SlotImageRenderer.enabled		 = true;
				}

				// Freeing the request and clearing the semaphore lets the next waiting coroutine
				// proceed on its next frame.
				www.Dispose();
				www = null;

				semaphoreWWW = false;

				StartCoroutine( frame.DrawWaitCircleCoroutine( false ) );
			}
		}
		else
		{
			//画像がなかった場合の画像設定
			frame.SlotImageRenderer.material.mainTexture	= DefaultImage;
			frame.SlotImageRenderer.enabled		 = true;

			StartCoroutine( frame.DrawWaitCircleCoroutine( false ) );
		}
	}

	public void cancelWWWImage()
	{
		// Clearing semaphoreWWW here is needed because a stopped coroutine never reaches its own
		// reset, and later downloads would otherwise wait forever.
		StopCoroutine( "downloadWWWImage" );
		if( www != null )	www.Dispose();
		www = null;
		semaphoreWWW = false;
	}

	private void destroyWWWImageCache()
	{
		// Textures are detached from each frame's material before the cached ones are destroyed.
		// DefaultImage never enters the cache, so it is not destroyed.
		if( mainFrameManagers != null )
		{
			for( int i=0 ; i < mainFrameManagers.Count ; i++ )
			{
				BriterenPackageFrame frame = mainFrameManagers[i];
				if( frame != null && frame.SlotImageRenderer )
				{
					Material mat = frame.SlotImageRenderer.material;
					if( mat != null )
						mat.mainTexture = null;
				}
			}
		}
		foreach( string key in wwwTextureCache.Keys )
		{
			Texture2D tex = wwwTextureCache[key];
			if( tex != null )
				Destroy( tex );
		}

	}

	public void DestroyPackageFrameManager()
	{
		// Frame building is stopped, downloads are stopped and textures are freed before the frame
		// objects are destroyed. Afterwards mainFrameManagers is null until createMainFrame runs
		// again.
		StopCoroutine( "createMainFrame" );
		cancelWWWImage();
		destroyWWWImageCache();

		for(int i=0;i<mainFrameManagers.Count;i++)
		{
			BriterenPackageFrame frame = mainFrameManagers[i];
			DestroyObject( frame.gameObject );
			mainFrameManagers[i] = null;
		}
		FrameManager = null;
		mainFrameManagers.Clear();
		mainFrameManagers = null;
	}


	//============================================================
	// ボタンの挙動

	public void ManagerTapLineupButton()
	{
		string lineup =	FrameManager.LineupURL;

		// An empty lineup URL on the current page opens nothing.
		if( !string.IsNullOrEmpty( lineup ) )
		{
			TicketShop.DrawWebView( lineup );
		}
	}

	public void ManagerTapMovieButton()
	{
		DrawItemPreView( FrameManager.FeaturedProductItemID );
	}

	//============================================================
	// パッケージ一覧ボタン処理

	public void ActiveMainFrame( int newIndex , int oldIndex )
	{
		// FrameManager changes only when there are at least two frames. Colliders and arrows
		// follow TapManager.NowIndex, which this method does not change.
		if( newIndex == oldIndex )		return;

		if( mainFrameManagers != null && mainFrameManagers.Count > 1 )
		{
			FrameManager = mainFrameManagers[newIndex];
		}

		ChangeMainFrameCollider( true );
		UpdateArrow();
	}

	public void ChangeMainFrameCollider( bool sw )
	{
		if( mainFrameManagers == null )	return;
		for( int i = 0 ; i < mainFrameManagers.Count ; i++ )
		{
			BriterenPackageFrame frame = mainFrameManagers[i];

			// With sw true, only the frame at NowIndex gets its colliders enabled; with sw false,
			// every frame's colliders are disabled.
			bool enable = sw;
			if( sw && i != TapManager.NowIndex )
			{
				enable = false;
			}

			frame.ChangeMainFrameCollider( enable );
		}
	}

	public void UpdateMainFrame( int index )
	{
		// Jumps without animation. It sets NowIndex and a target x of -WindowSizeH * index,
		// activates that frame, and then refreshes the arrows, the page indicator and the position
		// of FrameListTop.
		TapManager.NowIndex = index;
		mainFrameGroupTargetX = -WindowSizeH * index;

		if( mainFrameManagers != null
		 && mainFrameManagers.Count > TapManager.NowIndex )
		{
			FrameManager = mainFrameManagers[TapManager.NowIndex];
			FrameManager.gameObject.SetActive( true );
		}

		UpdateArrow();

		TapManager.UpdateNumBall( TapManager.NowIndex );

		UpdateScrollPosition();
	}

	//============================================================
	// アイテムフレーム移動処理

	public void ScrollMainFrame( int index )
	{
		// Any running tween on this object is stopped first. The new tween starts from the last
		// value written to mainFrameGroupTargetX, not from FrameListTop's actual position, and
		// each step goes through UpdateHandlerX. For example, page 1 to page 2 with 800 tweens
		// from -800 to -1600 over mainFrameScrollTime seconds. NowIndex is not changed here.
		StopScrollMainFrame();

		float start = mainFrameGroupTargetX;
		float end = -WindowSizeH * index;

		iTween.ValueTo( this.gameObject ,
			iTween.Hash(
				"from"			, start ,
				"to"			, end ,
				"time"			, mainFrameScrollTime ,
				"easetype"		, mainFrameScrollType ,
				"onupdate"		, "UpdateHandlerX" ,
				"oncomplete"	, "CompleteHandlerX"
			)
		);

	}

	private void UpdateHandlerX(float value)
	{
		mainFrameGroupTargetX = value;
		UpdateScrollPosition();
	}

	private void CompleteHandlerX()
	{
		// Tells the tap manager that the scroll animation finished.
		TapManager.FinMoveFrmae();
	}

	public void StopScrollMainFrame()
	{
		iTween.Stop( this.gameObject );
	}

	public void UpdateScrollPosition()
	{
		Vector3 target = new Vector3( mainFrameGroupTargetX , 0 , 0 );

		Vector3 current = FrameListTop.transform.localPosition;
		// The position is written only when it differs from the target.
		if( current != target )
			FrameListTop.transform.localPosition = target;
	}

	//============================================================
	//パッケージチケットの購入をアクティベート
	public void PushBuyButton()
	{
		CallBack.NetWorkCallBack endPurchase = new CallBack.NetWorkCallBack( FinGetServertime );
		// A purchase starts with a server time request. FinGetServertime continues only on s_OK,
		// so any other error code ends the purchase without feedback here.
		GalreBexVariable.Instance.GetServertime( endPurchase );
	}

	private void FinGetServertime( GalreBex.ErrorCode eCode )
	{
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			// Applies the server time offset before reading the offset client time below.
			GoeGenericFunction.Instance.SetTimeOffset( true );
			GoeTicketCampainDataClass data =  GetTicketCampainData( FrameManager.myIndex );
			if( data != null  && !string.IsNullOrEmpty( data.campain_end_time ) )
			{
				int minute = 0;
				int year ;
				int month;
				int day ;
				int hour;

				GoeGenericFunction.Instance.getDate( data.campain_end_time , out year , out month , out day , out hour , out minute);
				// The end moment gets 59 seconds, so a campaign ending at 14:05 still sells until
				// 14:05:59 by the offset client time.
				System.DateTime period = new System.DateTime( year , month , day , hour , minute , 59 );



				System.DateTime now = GoeGenericFunction.Instance.GetOffsetNowClientTime();

				// Once the campaign has ended, a dialog is shown instead of buying, and closing it
				// restarts the game.
				if( period < now )
				{
					CallBack.CallBack callBack = new CallBack.CallBack( CampainEndDialogCallBack );
					GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK
															, callBack
															, 2000000080
															, 2000000081
															, null
														 );
					return;
				}
			}

			// Otherwise marks a normal ticket purchase and passes the current page's shop list
			// index to the ticket shop.
			GoePurchaseManager.Instance.BuyNormalTicket = true;
			TicketShop.PushBuyButton( FrameManager.TicketShopListIndex );

		}
	}

	private void CampainEndDialogCallBack( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();
		BriterenPatchManager.Instance.restartGame();
	}
	//============================================================
	//パッケージのアイテムプレビュー
	public void DrawItemPreView( int[] FeaturedProductItemID )
	{
		// Creates the preview under this object at z -500 and links it back to this manager, with
		// EndDrawItemPreView as the function it calls when it ends. An instance without the
		// preview component is destroyed at once.
		ItemPreviewObject = Instantiate( ItemPreviewPrafab );
		if( ItemPreviewObject == null )
			return;
		ItemPreViewScr = ItemPreviewObject.GetComponent<GoeSlotScene2ItemPreView>();
		if( ItemPreViewScr == null )
		{
			DestroyObject( ItemPreviewObject );
			return;
		}
		ItemPreviewObject.transform.parent = this.transform;
		ItemPreviewObject.transform.localScale = Vector3.one;
		ItemPreviewObject.transform.localPosition = new Vector3( 0.0f , 0.0f , -500.0f );
		ItemPreViewScr.PackageFrameManager = this;
		ItemPreViewScr.SceneType = GoeSlotScene2ItemPreView.SCENE_TYPE.PACKAGE_FRAME;
		ItemPreViewScr.InitItemPreView();
		ItemPreViewScr.EndTarget = this.gameObject;
		ItemPreViewScr.EndFunction = "EndDrawItemPreView" ;

		ItemPreViewScr.DrawItemPreView( FeaturedProductItemID );
		DrawItemPreViewFlg=true;
	}

	public void EndDrawItemPreView(  )
	{
		// Destroys the preview if one exists and clears DrawItemPreViewFlg either way.
		if( ItemPreviewObject != null )
		{
			DestroyObject( ItemPreviewObject );
			ItemPreviewObject = null;
			ItemPreViewScr = null;
		}
		DrawItemPreViewFlg=false;
	}
}
