/*
 * Drives one page of the package-ticket carousel. Init points every button message on the page at
 * the owning manager and resets the page to an empty, hidden state. The manager then runs
 * UpdateSlotMenu as a coroutine, which fills labels and buttons from three sources: the campaign
 * entry at myIndex, the package item table row whose product_id matches it, and the matching
 * ticket shop entry. EndUpdate becomes true only when all of that succeeds, and the manager uses
 * it to keep or destroy the page. The manager later reads ImageURL to load the picture and shows
 * the wait circle around that load.
 */
using UnityEngine;
using System.Collections;

public class BriterenPackageFrame : MonoBehaviour
{
	public	UILabel					TimeLabel			= null;
	public	UILabel					Message				= null;
	public	UILabel					PriceLabel			= null;
	public	UILabel					RemindCountLabel	= null;
	public	UILabel					TicketNumLabel		= null;
	public	UIPanel					MessagePanel		= null;
	public	UIPanel[]				Panel				= null;
	public	UISprite				TimeBG				= null;

	public	Renderer				SlotImageRenderer	= null;
	public	GameObject				SlotImage			= null;
	public	GameObject				BuyButton			= null;
	public	GameObject				MovieButton			= null;
	public	GameObject				LineupButton		= null;
	public	GameObject				InfoButton			= null;
	public	GameObject				MessageRoot			= null;
	public	GameObject[]			BGObject			= null;

	public	BoxCollider				MessageCollider		= null;

	private	BriterenPackageFrameManager	PackageFrameManager			= null;

	private	bool					DrawMessage			= false;

	public	int						TicketShopListIndex = -1;

	private int dataIndex = -1;
	/// <summary>
	/// Text IDs indexed by System.DayOfWeek, so element 0 is used when the end time falls on a
	/// Sunday and element 6 on a Saturday.
	/// </summary>
	private int[] WeekTextID ={2015030,2015024,2015025,2015026,2015027,2015028,2015029};

	public	string					LineupURL			= null;
	public	string					ImageURL			= null;
	public	bool					EndUpdate			= false;

	public	int						myIndex				= 0;

	public	int[]					FeaturedProductItemID = new int[4];

	public	Collider[]				allColliders		= null;
	public	UIButtonMessage[]		allButtonMessages	= null;

	public	GameObject				WaitCircle			= null;
	public	TweenScale				WaitCircleScale		= null;

	private System.DateTime			UnixEpoch			= new System.DateTime( 1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc );

	//============================================================

	public void Init( BriterenPackageFrameManager packageFrameManager , int index )
	{
		// Must run before UpdateSlotMenu, which reads PackageFrameManager. Retargeting each
		// UIButtonMessage sends button taps to the manager's object instead of to this page.
		PackageFrameManager = packageFrameManager;
		myIndex = index;

		if( allButtonMessages != null )
		{
			GameObject target = PackageFrameManager.gameObject;
			for( int i = 0 ; i < allButtonMessages.Length ; i++ )
			{
				allButtonMessages[i].target = target;
			}
		}

		UIInit();
	}

	private void UIInit()
	{
		for( int i = 0 ; i < Panel.Length ; i++ )
		{
			Panel[i].enabled = false;
		}
		MessageCollider.enabled = false;

		SlotImageRenderer.enabled = false;
		// "NON" is the marker that downloadWWWImage treats like an empty URL, showing
		// DefaultImage.
		ImageURL = "NON";

		// Set to true only so that the following UpdateInfoMessage call flips it to false, leaving
		// the message panels and their collider disabled.
		DrawMessage = true;
		Message.text = string.Empty;
		UpdateInfoMessage();
		InfoButton.SetActive( false );

		TimeBG.enabled = false;
		TimeLabel.text = string.Empty;

		MovieButton.SetActive( false );
		LineupButton.SetActive( false );

		BuyButton.SetActive( false );
		PriceLabel.text = string.Empty;
		RemindCountLabel.text = string.Empty;

		EndUpdate = false;
		TicketNumLabel.text = string.Empty;
	}

	//============================================================

	public IEnumerator UpdateSlotMenu()
	{
		GoeTicketCampainDataClass data = PackageFrameManager.GetTicketCampainData( myIndex );
		GoeTableData table = GoeDataTableManager.Instance.GetTableData( "mst_package_item_datas" );

		// Returning early leaves EndUpdate false, so the manager destroys this page.
		if( table == null || data == null )
			yield break;


		// Linear search for the table row whose product_id equals the campaign pid. With no
		// product_id column or no match, dataIndex stays -1 and the page is discarded the same
		// way.
		dataIndex = -1;
		if( table.ContainsKey( "product_id" ) )
			{
				for( int i = 0 ; i < table.GetDataCount() ; i++ )
				{
					string pID = table.GetStringFromIndex( i , "product_id" );
					if( data.pid.Equals( pID ) )
					{
						dataIndex = i;
						break;
					}
				}
			}
			if( dataIndex == -1 )
			{
				yield break;

			}

		// Keeps the first ticket shop entry with the same product id; GetTicketPrice, the buy
		// button state and the manager's purchase call all index the shop list with it.
		for( int i = 0 ; i < GoeDynamicStatusManager.Instance.SlotData.TicketShopList.Count ; i++ )
		{
			GoeTicketShopData shopData = (GoeTicketShopData)GoeDynamicStatusManager.Instance.SlotData.TicketShopList[i];
			if( shopData.productId == data.pid )
			{
				TicketShopListIndex = i;
				break;
			}
		}

		string msgText = GoeDataTableManager.Instance.GetText( table.GetIntFromIndex( dataIndex , "text_id" ) );
		Message.text = msgText;
		InfoButton.SetActive( true );

		int time_flg = table.GetIntFromIndex( dataIndex , "time_flg" );
		// Only time_flg 1 with a non-empty campain_end_time shows the end time; otherwise the
		// background and label stay hidden.
		if( time_flg == 1 )
		{
			// キャンペーン終了日時表示
			if( !string.IsNullOrEmpty( data.campain_end_time ) )
			{
				int minute = 0;
				int year ;
				int month;
				int day;
				int hour;

				GoeGenericFunction.Instance.getDate(data.campain_end_time,out year,out month,out day,out hour,out minute);
				// Seconds are set to 0 here, while the manager's purchase check builds the same
				// moment with 59 seconds.
				System.DateTime period = new System.DateTime(year, month, day, hour, minute, 0);
				//終了時間
				int weekNumber = (int)period.DayOfWeek;

				TimeBG.enabled = true;
				// Built as month, day, weekday, hour and minute, with a text fetched by ID after
				// each part. An end of 3 March 14:05 gives "3", text, "3", text, weekday text,
				// text, "14", text, "5", text; minutes are not zero-padded.
				TimeLabel.text = period.Month.ToString() + GoeDataTableManager.Instance.GetText(2015031)
							   + period.Day.ToString() + GoeDataTableManager.Instance.GetText(2015032)
							   + GoeDataTableManager.Instance.GetText(WeekTextID[weekNumber])
							   + GoeDataTableManager.Instance.GetText(2015033)
							   + period.Hour.ToString() + GoeDataTableManager.Instance.GetText(2015034)
							   + period.Minute.ToString() + GoeDataTableManager.Instance.GetText(2015022);
			}
		}
		else
		{
			TimeBG.enabled = false;
			TimeLabel.text = string.Empty;
		}

		// At most FeaturedProductItemID.Length (4) item IDs are copied; extra items are ignored
		// and unused slots keep their previous values. The movie button appears only when at least
		// one item exists.
		if( data.item != null && data.item.Count > 0 )
		{
			for(int n=0 ; n < data.item.Count ; n++)
			{
				if( FeaturedProductItemID.Length > n )
				{
					FeaturedProductItemID[n] = data.item[n];
				}
			}

			MovieButton.SetActive( true );
		}

		LineupURL = table.GetStringFromIndex( dataIndex , "lineup_url" );
		if( !string.IsNullOrEmpty( LineupURL ) )
			LineupButton.SetActive( true );

		ImageURL = table.GetStringFromIndex( dataIndex , "pict_url" );
		string topPrice = GoeDataTableManager.Instance.GetText( 4000094 );
		// Every "%d" in the price text is replaced with the price of the matching ticket shop
		// entry.
		PriceLabel.text = topPrice.Replace( "%d" , GetTicketPrice().ToString() );

		string ato = GoeDataTableManager.Instance.GetText( 2002082 );
		string kai = GoeDataTableManager.Instance.GetText( 4000238 );
		int max = table.GetIntFromIndex( dataIndex , "max_buy_count" );
		// Remaining purchases are max_buy_count minus purchase_count, floored at 0. For example,
		// max 3 with 5 purchases shows 0 and keeps the buy button hidden.
		int remind = max - data.purchase_count;
		if( remind < 0 )
			remind = 0;
		RemindCountLabel.text = ato + remind.ToString() + kai;

		GoeTicketShopData info = (GoeTicketShopData)GoeDynamicStatusManager.Instance.SlotData.TicketShopList[TicketShopListIndex];
		// The buy button needs both a remaining count above 0 and the shop entry's BuyOKFlg equal
		// to 1.
		if( remind > 0 && info.BuyOKFlg == 1 )
		{
			BuyButton.SetActive( true );
		}

		TicketNumLabel.text = string.Empty;
		TicketNumLabel.text = ( info.ticketBaseCount + info.ticketBounsCount ).ToString();

		// Set last, so the manager's check after one frame keeps only pages on which every step
		// above finished.
		EndUpdate = true;
	}

	public void UpdateInfoMessage()
	{
		// Each call reverses the previous one and applies the new state to every message panel and
		// to the message collider.
		if( DrawMessage )
			DrawMessage = false;
		else
			DrawMessage = true;

		for( int i = 0 ; i < Panel.Length ; i++ )
		{
			Panel[i].enabled = DrawMessage;
		}
		MessageCollider.enabled = DrawMessage;
	}

	public IEnumerator DrawWaitCircleCoroutine( bool _state )
	{
		// The circle is shown before the scale tween plays forward. When playing in reverse, it is
		// hidden only after 0.5 seconds, so the shrinking tween stays visible while it runs.
		if( _state )
		{
			WaitCircle.SetActive( _state );
		}

		WaitCircleScale.Play( _state );

		yield return new WaitForSeconds( 0.5f );

		if( !_state )
		{
			WaitCircle.SetActive( _state );
		}
	}

	private int GetTicketPrice()
	{
		int price = 0;

		GoeTicketShopData info = (GoeTicketShopData)GoeDynamicStatusManager.Instance.SlotData.TicketShopList[TicketShopListIndex];
		price = info.GetPrice();

		return price;
	}

	private void OnPress( bool isPressed )
	{
		// Mirrors the press state into the tap manager's DownMessage flag; OnRelease clears it.
		PackageFrameManager.TapManager.DownMessage = isPressed;
	}

	private void OnRelease()
	{
		PackageFrameManager.TapManager.DownMessage = false;
	}

	//============================================================

	public void ChangeMainFrameCollider( bool sw )
	{
		// Enables or disables every cached collider, skipping null entries. The cache is filled by
		// SetAllCollider.
		if( allColliders != null )
		{
			for( int i = 0 ; i < allColliders.Length ; i++ )
			{
				if( allColliders[i] != null )
					allColliders[i].enabled = sw;
			}
		}
	}

	public void SetAllCollider()
	{
		// Replaces the cache with the BoxColliders on this object and its active children, since
		// GetComponentsInChildren without includeInactive skips inactive objects.
		BoxCollider[] list = gameObject.GetComponentsInChildren<BoxCollider>();
		if( list != null )
		{
			allColliders = list;
		}
	}

	public void SetAllButtonMessage()
	{
		// Same as SetAllCollider for UIButtonMessage components; Init retargets whatever this list
		// holds.
		UIButtonMessage[] list = gameObject.GetComponentsInChildren<UIButtonMessage>();
		if( list != null )
		{
			allButtonMessages = list;
		}
	}
}
