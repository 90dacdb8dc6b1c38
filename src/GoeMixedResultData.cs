/*
 * Parses a mix result Hashtable into gold, result type, obtained item and an item_data list, and
 * records whether every expected key was present and usable. SaveMixedResultData must run before
 * SaveMixedResultDataClientUpdate, which reads these fields. The update pushes the gold to
 * GoeUserStatusManager and the mixed check display. It then updates or adds the obtained item's
 * inventory entry, registers its category for job change if eligible, and applies the level and
 * count changes reported for material items.
 */
using System;
using System.Collections;

[System.Serializable]
public class GoeMixedResultData
{
	public	long		after_gold;
	public	int			mix_result;
    public GoeMixedCheckClass get_item;
    /// <summary>
    /// Starts empty and is replaced only when the incoming list has at least one entry.
    /// </summary>
    public ArrayList item_data = new ArrayList();

    /// <summary>
    /// Unnumbered, so NORMAL is 0 and DAISEIKOU is 1; mix_result is cast straight to this type.
    /// </summary>
    public enum MixResultType
	{
		NORMAL,					// 	通常
		DAISEIKOU,				//	大成功
	};

    private bool isValid = false;

	// 渡されてきたList<Hashtable>から、興味のあるデータのみ取得
	public void	SaveMixedResultData(ref Hashtable _ht)
	{
		// Cleared first so a result from an earlier parse cannot carry over.
		isValid = false;

		if ( _ht == null) {
			return ;
		}
		// Valid unless a key below is missing or unusable.
		isValid = true;

		string		afterGoldKey	= "after_gold";
		if ( _ht.ContainsKey(afterGoldKey) ){
			// A key present with a null value makes GetType throw NullReferenceException; an int,
			// long or string is accepted, and any other type leaves after_gold unchanged without
			// clearing isValid.
			Type	valueType	= _ht[afterGoldKey].GetType();
			if ( valueType == typeof(int) ){
				int		after_gold_int		= (int)_ht[afterGoldKey];
				after_gold					= after_gold_int;
			} else if ( valueType == typeof(long)) {
				after_gold					= (long)_ht[afterGoldKey];
			} else if ( valueType == typeof(string)) {
				string	after_gold_str		= (string)_ht[afterGoldKey];

				int		after_gold_int		= 0;
				long	after_gold_long		= 0;
				bool	bInt				= false;
				// After a successful parse, bInt picks which out value holds the result; a string
				// that fails to parse leaves after_gold unchanged, and only a missing key marks
				// the data invalid.
				if ( UtilFunc.getStringToIntOrLong(after_gold_str, out after_gold_int, out after_gold_long, out bInt)) {
					if (bInt){
						after_gold			= after_gold_int;
					} else {
						after_gold			= after_gold_long;
					}
				}
			}
		} else {
			isValid = false;
		}

		string		mixResultKey	= "mix_result";
		if ( _ht.ContainsKey(mixResultKey) ){
			Type	valueType	= _ht[mixResultKey].GetType();
			if ( valueType == typeof(int) ){
				mix_result		= (int)_ht[mixResultKey];
			} else if ( valueType == typeof(string)) {
				string	ourIdStr			= (string)_ht[mixResultKey];

				int		ourIdInt			= 0;
				long	ourIdLong			= 0;
				bool	bInt				= false;
				// mix_result is an int, so a string that parses only as a long is ignored and the
				// field keeps its old value.
				if ( UtilFunc.getStringToIntOrLong(ourIdStr, out ourIdInt, out ourIdLong, out bInt)) {
					if (bInt){
						mix_result			= ourIdInt;
					}
				}
			}
		} else {
			isValid = false;
		}


		string		get_item_str	= "get_item";
		if ( _ht.ContainsKey(get_item_str) ){
			// get_item
			Hashtable	get_item_obj	= (Hashtable)_ht[get_item_str];
			if ( get_item_obj != null) {
				get_item			= new GoeMixedCheckClass();
				if (get_item != null) {
					
					string		item_id_str		= "item_id";
					// Unlike the top-level fields, item_id is strict: a string that does not
					// parse, parses only as a long, or a value of another type all clear isValid.
					if ( get_item_obj.ContainsKey(item_id_str) ){
						Type	valueType			= get_item_obj[item_id_str].GetType();
						if ( valueType == typeof(int) ){
							get_item.itemId		= (int)get_item_obj[item_id_str];
						} else if ( valueType == typeof(string)) {
							string	ourStr		= (string)get_item_obj[item_id_str];
							
							int		ourInt		= 0;
							long	ourLong		= 0;
							bool	bInt		= false;
							if ( UtilFunc.getStringToIntOrLong(ourStr, out ourInt, out ourLong, out bInt)) {
								if (bInt){
									get_item.itemId					= ourInt;
								} else {
									isValid = false;
								}
							} else {
								isValid = false;
							}
						} else {
							isValid = false;
						}
					} else {
						isValid = false;
					}
					
					
					string		item_level_str	= "item_level";
					if ( get_item_obj.ContainsKey(item_level_str) ){
						// These values are unboxed directly as int, so a string or long here
						// throws InvalidCastException.
						get_item.itemLevel		= (int)get_item_obj[item_level_str];
					} else {
						isValid = false;
					}
					
					string		item_num_str	= "item_num";
					if ( get_item_obj.ContainsKey(item_num_str) ){
						get_item.itemNum		= (int)get_item_obj[item_num_str];
					} else {
						isValid = false;
					}
					
					
					// The server's item_gage value fills itemMaxExp.
					string		item_max_exp_str	= "item_gage";
					if ( get_item_obj.ContainsKey(item_max_exp_str) ){
						get_item.itemMaxExp			= (int)get_item_obj[item_max_exp_str];
					} else {
						isValid = false;
					}
					string		item_exp_str	= "item_exp";
					if ( get_item_obj.ContainsKey(item_exp_str) ){
						get_item.itemExp		= (int)get_item_obj[item_exp_str];
					} else {
						isValid = false;
					}
					string		item_master_str	= "master_flg";
					if ( get_item_obj.ContainsKey(item_master_str) ){
						get_item.itemMaster		= (int)get_item_obj[item_master_str];
					} else {
						isValid = false;
					}
				} else {
					isValid = false;
				}
			} else {
				isValid = false;
			}
		} else {
			isValid = false;
		}


		string		item_data_str	= "item_data";
		if ( _ht.ContainsKey(item_data_str) ){
			ArrayList	item_data_obj	= (ArrayList)_ht[item_data_str];
			if ( item_data_obj != null) {
				// An empty list counts as invalid and leaves the current item_data in place.
				if ( 0 < item_data_obj.Count ) {
					item_data				= item_data_obj;
				} else {
					isValid = false;
				}
			} else {
				isValid = false;
			}
		} else {
			isValid = false;
		}



	}

    public bool IsValid()
    {
        return isValid;
    }



	// UserStatusを更新する
	public void	SaveMixedResultDataClientUpdate(GoeMixedCheck goeMixedCheck)
	{
		if ( goeMixedCheck == null) {
			return ;
		}

		// user_status.goldの更新があるため、DB上の情報からセットする
		GoeUserStatusManager.Instance.SaveGold(after_gold);
		// 表示コインの更新
		goeMixedCheck.SetUpdateParamaterHaveCoin( GoeUserStatusManager.Instance.GetGold());
		
		// 混成錬金の種別を保持（0:通常, 1:スーパー錬成成功)

		goeMixedCheck.mixResult				= mix_result;

		// Without an obtained item only gold and mixResult are applied; the inventory, category
		// and material updates below are all skipped.
		if ( get_item == null) {
			return ;
		}

		int itemId				= get_item.itemId;

		// 表示用成功、失敗、スーパー錬成をTimeLineにセットさせている
		goeMixedCheck.setMixedResultItem((GoeMixedResultData.MixResultType)mix_result, itemId);



		// An item already held is overwritten field by field from get_item and reported as not
		// new.
		if ( GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey(itemId) ) {
		// Update
			if ( goeMixedCheck != null) {
				// 表示用に新規かを登録する
				goeMixedCheck.SelectItemResultNewFlag	= false;
			}

			GoeInventoryInfo	goeInventoryInfo	= GoeUserStatusManager.Instance.InventoryInfoDict[itemId];
			if (goeInventoryInfo != null) {
				goeInventoryInfo.itemLevel			= get_item.itemLevel;
				goeInventoryInfo.itemGage			= get_item.itemMaxExp;
				goeInventoryInfo.itemMaster			= get_item.itemMaster;
				goeInventoryInfo.itemExp			= get_item.itemExp;
				goeInventoryInfo.itemNum			= get_item.itemNum;
				GoeUserStatusManager.Instance.SetItemInfo(itemId, goeInventoryInfo);
			}
		} else {
		// Add
			if ( goeMixedCheck != null) {
				goeMixedCheck.SelectItemResultNewFlag	= true;			// 表示用に新規かを登録する
			}
			// 他に取りようがないので、これで
			GoeInventoryInfo	goeInventoryInfo	= new GoeInventoryInfo(itemId, 0, 0, 0, 0,0);
			if ( goeInventoryInfo != null && get_item != null) {
				goeInventoryInfo.itemLevel			= get_item.itemLevel;
				goeInventoryInfo.itemGage			= get_item.itemMaxExp;
				goeInventoryInfo.itemMaster			= get_item.itemMaster;
				goeInventoryInfo.itemExp			= get_item.itemExp;
				goeInventoryInfo.itemNum			= get_item.itemNum;
				GoeUserStatusManager.Instance.SetItemInfo(goeInventoryInfo.itemId, goeInventoryInfo);
			}
		}


		// 錬成して生成されたアイテムを使用した場合、装備可能状態となるので、ここで確認

		GoeTableData	goeTableData		= GoeDataTableManager.Instance.GetTableData("itemdatas");
		if ( goeTableData.ContainsId( itemId ) ) {
			int    itemCategory				= goeTableData.GetIntFromId(itemId, "category");
			
			// A category is added only if it is eligible for job change and not already listed, so
			// HavePlayerTransWeapon holds no duplicates.
			if ( GoeGenericFunction.Instance.CheckTransJobCategory( itemCategory ) && GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.IndexOf( itemCategory ) == -1) {
				// カテゴリが転職に使用可能なアイテムであり未所持なら追加
				GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.Add( itemCategory );
			}
		}
		
		
		
		// 材料アイテムを使用した場合は、リストに無いItemIdが通知されてくるので、ここで登録する
		ArrayList		buy_list		= item_data;
		if ( buy_list != null) {
			for (int i = 0; i < buy_list.Count; i++) {
				// Each entry must be a Hashtable or null; null entries are skipped.
				Hashtable	buyInfo		= (Hashtable)(buy_list[i]);
				if ( buyInfo == null) {
					continue;
				}
				
				
				int			item_id		= 0;
				if ( buyInfo.ContainsKey("item_id")) {
					item_id			= (int)buyInfo["item_id"];
				}
				
				// -1 means not provided, so a missing item_num or item_level leaves the stored
				// value alone.
				int			item_num	= -1;
				if ( buyInfo.ContainsKey("item_num")) {
					item_num		= (int)buyInfo["item_num"];
				}

				int			item_level	= -1;
				if ( buyInfo.ContainsKey("item_level")) {
					item_level		= (int)buyInfo["item_level"];
				}
				
				// 本来あり得ないが、服販売所が怪しいため念のため、
				if ( item_id <= 0) {
					continue;
				}
				
				if ( !GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey( item_id ) ) {
					// 現在所持していないアイテムで情報が通知されてきた
					if ( 0 != item_id && item_level != -1) {
						// 所持情報のみしか該当IDについていないので、maxexefまで
						GoeUserStatusManager.Instance.SaveItemData( item_id, item_level, -1, -1, -1, -1 );
					}
				} else {
					// 登録あり
					GoeInventoryInfo	goeInventoryInfo	= GoeUserStatusManager.Instance.InventoryInfoDict[item_id];
					if ( goeInventoryInfo == null) {
						continue;
					}

					// For a known item only the fields that were provided are overwritten before
					// it is stored again.
					if ( item_level != -1 ) {
						goeInventoryInfo.itemLevel		= item_level;
					}
					
					if ( item_num != -1 ) {
						goeInventoryInfo.itemNum		= item_num;
					}

					GoeUserStatusManager.Instance.SetItemInfo( item_id, goeInventoryInfo );
				}
			}
		}
	}
}
