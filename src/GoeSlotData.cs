/*
 * Builds and keeps the slot list and the ticket shop list from server data held in Hashtable and
 * ArrayList. Init, TutorialInit and DebugInit each reset state and then feed an ArrayList of slot
 * hashtables to readSlotList. readSlotList turns that list into GoeSlotInfo entries, works out the
 * cheapest ticket cost per slot category, and restores each slot's orange "!" flag from
 * PlayerPrefs. SetTicketList rebuilds TicketShopList through SetTicketPurchaseData. The query
 * methods then read these lists. The file also holds small data classes and a comparer that sorts
 * achievement rewards.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GoeSlotData
{
	public string       SlotMessage;
	public GoeSlotInfo[]	SlotInfos;
	public string 		SlotURL;

	//追加データ
	public Hashtable SlotResultData;
	
	/// <summary>
	/// Holds GoeTicketShopData objects, at most one per product ID, because SetTicketPurchaseData
	/// updates an existing match instead of adding.
	/// </summary>
	public ArrayList TicketShopList = new ArrayList();

	public int minimumFriendSlotTicketNum = 5;		//フレンドスロットを遊べるチケット数
	public int minimumPremiumSlotTicketNum = 5;		//プレミアムスロットを遊べるチケット数

	//at08309_スロットをチケット10枚で回すたびにインターバルガチャの開催予告表示	Start++++++++++++++++++++++++++++++++++++++++++++++++++
	public int nowLvInterval = 5;
	/// <summary>
	/// When above 0, CheckSlotPopup tests against this count and ignores the per-slot ticket costs.
	/// </summary>
	public int lowestCheckTicketCount = 10;
	//at08309_スロットをチケット10枚で回すたびにインターバルガチャの開催予告表示	End------------------------------------------------------

	//初期
	public void Init(object obj)
	{
		SlotMessage = null;
		SlotInfos = null;
		// Reset to 5 because readSlotList only lowers these with Mathf.Min and never raises them.
		minimumFriendSlotTicketNum = 5;
		minimumPremiumSlotTicketNum = 5;

		bool tutorialFlag = false;
		// A SlotRun tutorial value of 0 means the tutorial is still pending, so obj is ignored and
		// built-in tutorial data is used.
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.SlotRun)==0)
			tutorialFlag = true;

		if(tutorialFlag)
		{
			TutorialInit();
		}
		else
		if(obj.GetType() == typeof(Hashtable))
		{
			Hashtable data = (Hashtable)obj;
			
			// The Hashtable form can carry a news message and link next to the slot list; the
			// ArrayList form is the slot list alone.
			if(data.ContainsKey("slot_message"))
			{
				Hashtable message = (Hashtable)data["slot_message"];
				if(message.ContainsKey("news_message")) this.SlotMessage = (string)message["news_message"];
				if(message.ContainsKey("news_url")) this.SlotURL = (string)message["news_url"];
			}

			if(data.ContainsKey("slot_infos"))
			{
				ArrayList infos = (ArrayList)data["slot_infos"];
				readSlotList(infos,false);

			}
		}
		else
		if(obj.GetType() == typeof(ArrayList))
		{
			ArrayList infos = (ArrayList)obj;
			readSlotList(infos,false);
			
		}
		else
		{
			Debug.LogWarning( "スロットデータが正しく読み取れません." );
		}
	}

	//チュートリアル用
	//サーバーから取得できるデータの擬似的なものをここで作る
	public void TutorialInit()
	{
		// The ID of the first type-2 slot must be read before SlotInfos is cleared below. When
		// called from Init, SlotInfos has just been set to null, so the ID stays 0.
		int interval_special_ticket_slot_id = 0;
		
		if(this.SlotInfos!=null)
		{
			foreach (GoeSlotInfo info in this.SlotInfos)
			{
				if (info.slotType == 2)
				{
					interval_special_ticket_slot_id = info.slotId;
					break;
				}
			}
		}
		
		SlotMessage = null;
		SlotInfos = null;
		this.SlotURL = null;
		minimumFriendSlotTicketNum = 5;
		minimumPremiumSlotTicketNum = 5;

		SlotMessage = GoeDataTableManager.Instance.GetText (731000000);

		ArrayList tutorial_list = new ArrayList();
		Hashtable data	= new Hashtable();
		data["slot_type"] = 2;
		data["slot_id"] = interval_special_ticket_slot_id;
		data["btn_id"] = 0;
		data["btn_pict_id"] = 0;
		data["need_ticket"] = 5;
		data["level_interval"] = 5;
		data["campaign_flg"] = 0;
		data["pict_url"] = "tutorial";
		// Stored as an int, so readSlotList takes the int branch when it reads end_date.
		data["end_date"] = -1;
		tutorial_list.Add(data);

		// Passing true skips the slot-type filter in readSlotList, so this type-2 entry is kept
		// whatever GoeDynamicStatusManager.SlotType holds.
		readSlotList(tutorial_list,true);
	}

	public void DebugInit()
	{
		SlotMessage = null;
		SlotInfos = null;
		minimumFriendSlotTicketNum = 5;
		minimumPremiumSlotTicketNum = 5;

		// Unity's integer Random.Range excludes its maximum, so this yields 1 to 5 slots and
		// need_ticket below yields 2 to 5.
		int num = UnityEngine.Random.Range(1,6);

		ArrayList infoList = new ArrayList();
		for(int i=0;i<num;i++)
		{
			Hashtable slotData	= new Hashtable();

			// The +1 makes DAILY itself a possible result.
			int slotType	= UnityEngine.Random.Range(SLOT_INDEX.NORMAL,SLOT_INDEX.DAILY+1);
			slotData["slot_type"] = slotType;
			slotData["slot_id"] = 1+i;
			slotData["btn_id"] = 1+i;

			int pictId		= 0;
			if(slotType==SLOT_INDEX.DAILY)
				pictId		= UnityEngine.Random.Range(SLOT_DAILY_BUTTON_TYPE.TOP, SLOT_DAILY_BUTTON_TYPE.DOWN+1);
			slotData["btn_pict_id"] = pictId;
			slotData["need_ticket"] = UnityEngine.Random.Range(2,6);
			slotData["level_interval"] = 5;
			slotData["campaign_flg"] = 1;

			infoList.Add(slotData);
		}

		readSlotList(infoList,false);
	}

	//リスト読み取り
	void readSlotList(ArrayList infos, bool isTutorial)
	{
		// Filters the caller's list in place. While SlotType is 0, type-6 entries are removed;
		// otherwise only type-6 entries are kept.
		if( !isTutorial )
		{// バトルチュートリアルでなければ
			for(int j=0; j<infos.Count; j++ )
			{// 現在遊べないスロットの情報は除く.
				Hashtable info = (Hashtable)infos[ j ];
				int slotType   = (int)info[ "slot_type" ];
				if( GoeDynamicStatusManager.Instance.SlotType == 0 )
				{
					if( slotType == 6 )
					{// データスロットは遊べない.
						infos.RemoveAt( j );
						// RemoveAt shifts the next entry into index j, so j is stepped back so
						// that entry is still checked.
						j--;
					}
				}
				else
				{
					if( slotType != 6 )
					{// データスロット以外はキャンセル.
						infos.RemoveAt( j );
						j--;
					}
				}
			}
		}

		SlotInfos = new GoeSlotInfo[infos.Count];
		int count = 0;


		for(int i=0;i<infos.Count;i++)
		{
			Hashtable data = (Hashtable)infos[i];
			
			GoeSlotInfo info		= new GoeSlotInfo();
			info.slotType			= (int)data["slot_type"];
			info.slotId				= (int)data["slot_id"];
			info.slotBtnId			= (int)data["btn_id"];
			
			info.slotPictId			= (int)data["btn_pict_id"];
			info.useTicketCount		= (int)data["need_ticket"];
			info.lvInterval			= (int)data["level_interval"];
			// Only the value 1 counts as a campaign; any other number is false.
			info.campaignFlag		= (int)data["campaign_flg"]==1 ? true : false;
			if(data.ContainsKey("time_remaining")) info.LimitTime = (int)data[ "time_remaining" ];
			if(data.ContainsKey("time_remaining_flg")) info.DisplayLimitTime = (int)data[ "time_remaining_flg" ];
			if(data.ContainsKey("slot_name")) info.SlotName = (string)data[ "slot_name" ];
			if(data.ContainsKey("pict_url")) info.SlotImagURL = (string)data[ "pict_url" ];
			if(data.ContainsKey("end_date"))
			{
				// A boxed value must be unboxed as its exact type, so end_date is read as int or
				// long depending on what it holds.
				if(data[ "end_date" ].GetType() == typeof(int))
					info.slotEndTime = (int)data[ "end_date" ];
				else
					info.slotEndTime = (long)data[ "end_date" ];
			}
			// Comma-separated IDs fill FeaturedProductItemID from the front. For example,
			// "101,205" sets entries 0 and 1 and leaves the rest untouched.
			if(data.ContainsKey("item_ids"))
			{
				string str = (string)data["item_ids"];
				string[] str_array = str.Split(','); 
				for(int j=0; j<str_array.Length; j++)
				{
					info.FeaturedProductItemID[j] = int.Parse(str_array[j]);
				}
			}
			// Missing counters become -1, so a slot without "srtc" can never satisfy the
			// run-count-of-0 test in GetOpenFirstFreeSlot.
			if(data.ContainsKey("srtc")) info.SlotRunTotalCount = (int)data["srtc"];
			else info.SlotRunTotalCount = -1;
			if(data.ContainsKey("ngi")) info.NextGetItem = (int)data["ngi"];
			else info.NextGetItem = -1;
			if(data.ContainsKey("nigsc")) info.NextItemGetSlotCount = (int)data["nigsc"];
			else info.NextItemGetSlotCount = -1;
			if(data.ContainsKey("fff")) info.FirstFreeFlag = (int)data["fff"];
			else info.FirstFreeFlag = 0;
			
			
			info.SetTextID();
			
			SlotInfos[count] = info;
			count++;
		}
		
		for(int i=0;i<SlotInfos.Length;i++)
		{
			GoeSlotInfo info = SlotInfos[i];
			
			// Runs with the array index, so the stored flag belongs to a list position, not to a
			// slot ID.
			setSlotIdAndCampaignFlag(i, info);
			
			//フレンドスロットかプレミアムスロットか;
			if(info.slotType == SLOT_INDEX.NORMAL)
			{
				// Type NORMAL counts as a friend slot and every other type as premium. For
				// example, with costs 3 and 8 the result is 3, but with 8 alone it stays at the
				// starting 5.
				minimumFriendSlotTicketNum = Mathf.Min(info.useTicketCount,minimumFriendSlotTicketNum);
			}
			else
			{
				minimumPremiumSlotTicketNum = Mathf.Min(info.useTicketCount,minimumPremiumSlotTicketNum);
			}
		}
	}

	//------------------------------------------------------
	// チケット履歴用データ
	//------------------------------------------------------
	/// <summary>
	/// チケット履歴
	/// </summary>
	public void SetTicketPurchaseData(string productId, int baseCount, int bounsCount, int price, int presentItemId, int countryType, int platformType,int buy_ok ,int pushed_flg, int completed_flg)
	{
		// Entries for another language or terminal type are dropped before any lookup or
		// registration.
		if(countryType != (int)GoeUserStatusManager.Instance.getLaungage()) return;
		if(platformType != (int)GoeUserStatusManager.Instance.getTerminalType()) return;
		
		GoeTicketShopData ticketData = null;
		foreach(GoeTicketShopData ticket in this.TicketShopList)
		{
			if(ticket.productId == productId)
			{
				ticketData = ticket;
				break;
			}
		}

		// A new entry gets Init's price of 9999 and present item 0; the calls below overwrite
		// both.
		if(ticketData == null)
		{
			ticketData = new GoeTicketShopData();
			ticketData.Init(baseCount, bounsCount);
			this.TicketShopList.Add(ticketData);
		}

		ticketData.SetPrice(price);
		ticketData.SetPresentItemId(presentItemId);
		ticketData.SetProductID(productId);
		ticketData.BuyOKFlg = buy_ok;
		ticketData.PushedFlg = pushed_flg;
		ticketData.CompletedFlg = completed_flg;
		// Runs for new and existing entries alike, so each accepted call registers the product ID
		// again.
		GoePurchaseManager.Instance.AddProductIdToList(productId);
	}

	/// <summary>
	/// Updates only the two flags of a product that is already listed; an unknown product ID logs a
	/// warning and changes nothing.
	/// </summary>
	public void SetTicketPurchaseData(string productId, int pushed_flg, int completed_flg)
	{
		GoeTicketShopData ticketData = null;
		foreach(GoeTicketShopData ticket in this.TicketShopList)
		{
			if(ticket.productId == productId)
			{
				ticketData = ticket;
				break;
			}
		}

		if(ticketData == null)
		{
			Debug.LogWarning("Ticket Data is Non!!");
			return;
		}

		ticketData.PushedFlg = pushed_flg;
		ticketData.CompletedFlg = completed_flg;
	}
		
	public GoeTicketShopData GetTicketPurchaseData(int itemIndex)
	{
		// Indexes the list directly; an index outside the list makes ArrayList throw
		// ArgumentOutOfRangeException.
		return TicketShopList[itemIndex] as GoeTicketShopData;
	}
	
	// チケットリスト設定
	public void SetTicketList(ArrayList list)
	{
		this.TicketShopList.Clear();
		foreach(Hashtable ticket in list)
		{
			if(ticket != null)
			{
				// The current language and terminal type are passed in, so the overload compares
				// them with values read from the same getters. A missing buy_ok, pushed_flg or
				// completed_flg defaults to 1.
				this.SetTicketPurchaseData(
					(string)ticket["product_id"],
					(int)ticket["ticket_count"],
					(int)ticket["ticket_bonus_count"],
					(int)ticket["price"],
					(int)ticket["item_id"],
					(int)GoeUserStatusManager.Instance.getLaungage(),
					(int)GoeUserStatusManager.Instance.getTerminalType(),
					(ticket.ContainsKey("buy_ok")			? (int)ticket["buy_ok"] : 1),
					(ticket.ContainsKey("pushed_flg")		? (int)ticket["pushed_flg"] : 1),
					(ticket.ContainsKey("completed_flg")	? (int)ticket["completed_flg"] : 1)
				);
			}
		}
	}


	//最小スロットを回せるチケットの枚数
	public int GetMinimumFriendSlotNeedTicketCount()
	{
		// Never returns less than 1, even if a slot cost was 0 or negative.
		return Mathf.Max(minimumFriendSlotTicketNum, 1);
	}

	public int GetMinimumPremiumSlotNeedTicketCount()
	{
		return Mathf.Max(minimumPremiumSlotTicketNum, 1);
	}

	public bool CheckSlotPopup(bool premium, int num)
	{
		if (num <= 0)
		{
			return false;
		}
		// With the default of 10, a count of 20 returns true and 15 returns false, whatever
		// premium is.
		if (this.lowestCheckTicketCount > 0)
		{
			// at08309_スロットをチケット10枚で回すたびにインターバルガチャの開催予告表示
			if ((num % this.lowestCheckTicketCount) == 0)
			{
				return true;
			}
		} else {
			if(this.SlotInfos!=null)
			{
				for(int i=0;i<SlotInfos.Length;i++)
				{
					if((!premium && SlotInfos[i].slotType == SLOT_INDEX.NORMAL) ||
					   (premium && SlotInfos[i].slotType != SLOT_INDEX.NORMAL)) 
							//フレンドスロットかプレミアムスロットか;
					{
						// Otherwise true when num is a multiple of the cost of any slot in the
						// requested category. For example, costs 3 and 5 with num 9 give true.
						if( num % SlotInfos[i].useTicketCount == 0 ) 
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	// スロットをチケット10枚で回すたびにインターバルガチャの開催予告表示	Start++++++++++++++++++++++++++++++++++++++++++++++++++
	public int GetLatestSlotCoinLevelInterval()
	{
		return Mathf.Max(this.nowLvInterval, 1);
	}
	// スロットをチケット10枚で回すたびにインターバルガチャの開催予告表示	End------------------------------------------------------

	//ふれんどからのチケットプレゼントIDがあるかどうか
	public bool GetPresentEnableFlag()
	{
		// While a ticket campaign ID is set, the shared SlotData list is checked for a ticket that
		// is neither pushed nor completed. That list is read through GoeDynamicStatusManager, not
		// through this instance.
		if(GoeDynamicStatusManager.Instance.TicketCampaignID != 0)
		{
			foreach(GoeTicketShopData ticket in GoeDynamicStatusManager.Instance.SlotData.TicketShopList)
			{
				if(ticket.PushedFlg == 0 && ticket.CompletedFlg == 0)
				{
					return true;
				}
			}
		}
		// Either way, any ticket with a present item also makes the result true.
		foreach(GoeTicketShopData ticket in this.TicketShopList)
		{
			if(ticket.presentItemId != 0) return true;
		}
		
		return false;
	}
	
	//アイテムプレゼントがあるかないか
	public bool GetPresentItemEnableFlag()
	{
		foreach(GoeTicketShopData ticket in this.TicketShopList)
		{
			if( ticket.presentItemId != 0) return true;
		}
		return false;
	}
	
	//------------------------------------------------------
	// スロットニュース用データ
	//------------------------------------------------------
	/// <summary>
	/// スロットニュースの取得
	/// </summary>
	public string GetSlotMessage()
	{
		// Callers get an empty string instead of null.
		if(SlotMessage == null) return string.Empty;
		return SlotMessage;
	}
	
	public string GetSlotURL()
	{
		if(SlotURL == null) return string.Empty;
		return SlotURL;
	}
	
	//ＩＤから取得
	public GoeSlotInfo GetSlotInfo(int slotid)
	{
		// Linear search that returns the first slot with this ID, or null when nothing matches or
		// no list is loaded.
		if(this.SlotInfos != null)
		{
			for(int i=0;i<this.SlotInfos.Length;i++)
			{
				if(this.SlotInfos[i].slotId == slotid) return this.SlotInfos[i];
			}
		}
		return null;
	}

	
	//オレンジの!の表示を半永続的にするためのデータ
	void setSlotIdAndCampaignFlag(int index, GoeSlotInfo slotinfo)
	{
		int oldId;
		int oldCampaign;
		loadSlotIDAndCampaign(index, out oldId, out oldCampaign);
		
		if(slotinfo.slotId != oldId)
		{// スロットIDが前と違っていたら.
			//古いＩＤが表示する必要はないので、現在のＩＤを保存し、新しいＩＤが来たので表示する。
			slotinfo.nowCampaignFlag = slotinfo.campaignFlag;
			saveSlotIDAndCampaign(index, slotinfo.slotId, (slotinfo.campaignFlag) ? 1 : 0);
		}
		else
		{// スロットIDが前と同じ
			if(slotinfo.campaignFlag)
			{
				slotinfo.campaignFlag = (oldCampaign>0) ? true : false;
				slotinfo.nowCampaignFlag = (oldCampaign>0) ? true : false;
			}
			else
			{
				slotinfo.campaignFlag = false;
				slotinfo.nowCampaignFlag = false;
				
				saveSlotIDAndCampaign(index, slotinfo.slotId, 0);
			}
		}
	}
	void saveSlotIDAndCampaign(int index, int slotId, int campaign)
	{
		// Keys depend on the position and on GoeUserStatusManager.SelectSlot through
		// createSlotSaveName. For example, SelectSlot 2 and index 0 give "Slot_2_0_ID" and
		// "Slot_2_0_Campaign".
		string nameid 		= "Slot"+createSlotSaveName()+"_"+index+"_ID";
		string namecampaign = "Slot"+createSlotSaveName()+"_"+index+"_Campaign";
		
		PlayerPrefs.SetInt(nameid, 		slotId);
		PlayerPrefs.SetInt(namecampaign,campaign);
		
		GoeLogManager.Instance.Log("save->"+nameid+" id->"+slotId);
		GoeLogManager.Instance.Log("save->"+namecampaign+" flag->"+campaign);
	}

	void loadSlotIDAndCampaign(int index, out int oldSlotId, out int oldCampaign)
	{
		oldSlotId = 0;
		oldCampaign = 0;
		string nameid 		= "Slot"+createSlotSaveName()+"_"+index+"_ID";
		string namecampaign = "Slot"+createSlotSaveName()+"_"+index+"_Campaign";
		
		// A key that was never saved reads as 0 for both values.
		oldSlotId	 = PlayerPrefs.GetInt(nameid, 		0);
		oldCampaign	 = PlayerPrefs.GetInt(namecampaign,	0);
		
		GoeLogManager.Instance.Log("load->"+nameid+" id->"+oldSlotId);
		GoeLogManager.Instance.Log("load->"+namecampaign+" flag->"+oldCampaign);
	}

	string createSlotSaveName()
	{
		string folderName = "_";
		folderName += GoeUserStatusManager.Instance.SelectSlot;

		return folderName;
	}
	
	//どれか１個でもあるかどうか
	public bool GetSlotCampaignFlag()
	{
		if(this.SlotInfos!=null)
		{
			foreach(GoeSlotInfo info in this.SlotInfos)
			{
				// True as soon as any slot still shows its "!".
				if(info.nowCampaignFlag) 
				{
					return true;
				}
			}
		}
		return false;
	}
	
	
	//スロットの右にある！を消します。
	public void ClearSlotCampaignFlagIndex(int index)
	{
		if(this.SlotInfos==null) return;
		// An index at or past the end returns without change.
		if(index >= this.SlotInfos.Length) return;

		GoeSlotInfo info = this.SlotInfos[index];
		if(info!=null) 
		{
			info.nowCampaignFlag = false;
			info.campaignFlag = false;
			
			// Saves 0 under the same slot ID, so the next readSlotList takes the same-ID path and
			// keeps the "!" hidden.
			saveSlotIDAndCampaign(index, info.slotId, 0);
		}
	}
	
	public void ClearSlotCampaignFlagID(int slotid)
	{
		if(this.SlotInfos==null) return;
		for(int i=0;i<this.SlotInfos.Length;i++)
		{
			// Only the first slot with this ID is cleared.
			if(this.SlotInfos[i].slotId == slotid)
			{
				ClearSlotCampaignFlagIndex(i);
				break;
			}
		}
	}

	public void ClearAllSlotCampaignFlag()
	{
		if(this.SlotInfos!=null)
		{
			for(int i=0;i<this.SlotInfos.Length;i++)
			{
				this.ClearSlotCampaignFlagIndex(i);
			}
		}
	}
	
	

	public int GetTicketBonusCount( string productId )
	{
		for( int i = 0; i < TicketShopList.Count; i ++ )
		{
			// Null entries are skipped. An unknown product ID gives 0 bonus tickets.
			if( TicketShopList[ i ] == null )continue;
			GoeTicketShopData data = ( GoeTicketShopData )TicketShopList[ i ];
			if( data == null ) continue;
			
			if( data.productId.Equals( productId ) )
			{
				return data.ticketBounsCount;
			}
		}
		return 0;
	}

	public bool GetOpenFirstFreeSlot()
	{
		if(this.SlotInfos!=null)
		{
			foreach(GoeSlotInfo info in this.SlotInfos)
			{
				// True when some slot offers a first free run and has a run count of 0, which a
				// missing count of -1 never meets.
				if( info.FirstFreeFlag == 1 &&
				    info.SlotRunTotalCount == 0 )
				{
					return true;
				}
			}
		}
		return false;
	}
}

/// <summary>
/// あて先設定とサポーターID設定
/// </summary>
[System.Serializable]
public class SearchSettingsData {
	/// <summary>
	/// サポーターID
	/// </summary>
	public int				SupporterID;
	/// <summary>
	/// あて先設定（あて先ID）
	/// </summary>
	public int				SearchDestination;
	/// <summary>
	/// 補助アイテム
	/// </summary>
	public int				AuxiliaryItem;
	/// <summary>
	/// 探索時間タイプ
	/// </summary>
	public SEARCH_TIME_TYPE	SearchTimeType;

	/// <summary>
	/// 探索終了日時
	/// </summary>
	public string			SearchEndTime;



	/// <summary>
	/// The constructor and InitSearchSettingsData set the same values, so an instance can be reset
	/// for reuse.
	/// </summary>
	public SearchSettingsData() {
		this.SupporterID				= -1;
		this.SearchDestination			= -1;
		this.AuxiliaryItem				= -1;
		this.SearchTimeType				= SEARCH_TIME_TYPE.Little;
		this.SearchEndTime				= string.Empty;
	}

	public void InitSearchSettingsData() {
		this.SupporterID				= -1;
		this.SearchDestination			= -1;
		this.AuxiliaryItem				= -1;
		this.SearchTimeType				= SEARCH_TIME_TYPE.Little;
		this.SearchEndTime				= string.Empty;
	}

	/// <summary>
	/// 探索時間タイプ
	/// </summary>
	public enum SEARCH_TIME_TYPE {
		/// <summary>
		/// Numbering starts at 1, so Modestly is 2 and Carefully is 3.
		/// </summary>
		Little=1,
		Modestly,
		Carefully,
	}
}

public class GoeAcievementSalariesClass
{
	public int AcievementID;
	public int ItemID;
	public int SortID;
	public bool Plus10;
	
	public GoeAcievementSalariesClass()
	{
	}
}

public class GoeNewGetEffectfromAchievementClass
{
	public int itemID;
	public bool newFlg;
	
	public GoeNewGetEffectfromAchievementClass()
	{
		itemID = 0;
		newFlg = false;
	}
}

public class GoeAcievementSalariesSortAscendingOrderClass : System.Collections.IComparer
{
    public GoeAcievementSalariesSortAscendingOrderClass() { }

    public int Compare(object x, object y)
    {
        // Nulls sort before any item. Items sort by SortID, then by AcievementID, both ascending.
        // For example, (SortID 1, ID 9) comes before (SortID 2, ID 3).
        if ((x == null) && (y == null))
        {
            return (0);
        }
        if (x == null)
        {
            return (-1);
        }
        if (y == null)
        {
            return (1);
        }
		
        GoeAcievementSalariesClass xItem = (GoeAcievementSalariesClass)x;
        GoeAcievementSalariesClass yItem = (GoeAcievementSalariesClass)y;
        if (xItem.SortID > yItem.SortID)
        {
            return (1);
        }
        if (xItem.SortID < yItem.SortID)
        {
            return (-1);
        }
		//SortIDが同じなら
        if (xItem.AcievementID > yItem.AcievementID)
        {
            return (1);
        }
        if (xItem.AcievementID < yItem.AcievementID)
        {
            return (-1);
        }
        else
        {
            return (0);
        }
    }
}


//チケット履歴データ
public class GoeTicketShopData
{
	public string productId;
	public int ticketBaseCount;
	public int ticketBounsCount;
	public int ticketPrice;
	public int presentItemId;
	/// <summary>
	/// SetTicketList stores 1 when the server omits this flag, and likewise for the two flags
	/// below.
	/// </summary>
	public int PushedFlg;	//0: 未押下 1: 押下済
	public int CompletedFlg;	//0: 未購入 1: 購入済
	public int BuyOKFlg = 1;	//0: NG 1: OK

	public void Init(int baseCount, int bounsCount)
	{
		this.ticketBaseCount	= baseCount;
		this.ticketBounsCount	= bounsCount;
		this.ticketPrice		= 9999;
		this.presentItemId		= 0;
	}

	public void SetProductID(string pid)
	{
		this.productId	= pid;
	}

	public string GetProductID()
	{
		return this.productId;
	}

	public void SetPrice(int price)
	{
		this.ticketPrice = price;
	}

	public int GetPrice()
	{
		return this.ticketPrice;
	}

	public void SetPresentItemId(int itemId)
	{
		this.presentItemId = itemId;
	}

	public int GetPresentItemId()
	{
		return this.presentItemId;
	}
}
