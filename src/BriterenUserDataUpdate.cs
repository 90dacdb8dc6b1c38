using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Adds no stored state of its own beyond the two private caches below; every other field it reads
/// or writes is inherited from GoeUserData.
/// </summary>
public class BriterenUserDataUpdate : GoeUserData
{
	/// <summary>
	/// Cache of owned items grouped by item category, with keys in ascending order. It holds only
	/// items that are levelled above 0 or mastered, and all princess-accessory categories are
	/// folded into key 201. It is null until GetAllMasterItemList first builds it.
	/// </summary>
	private SortedDictionary<int, List<GoeItemSortClass>> masterItemList;
	/// <summary>
	/// Cache keyed by item rank. Each value is an int[2] holding the summed atk bonus at index 0
	/// and the summed hp bonus at index 1 for owned category-260 items.
	/// GetEvolutionSupporterBonusList rebuilds it whenever UpdateEvolutionItemList is set.
	/// </summary>
	private SortedDictionary<int, int[]> evolutionSupporterBonusList;

	public BriterenUserDataUpdate() : base()
	{

	}


	/// <summary>
	/// Empties the cache but leaves UpdateMasterItemList untouched, so GetAllMasterItemList keeps
	/// returning this empty dictionary until some inventory change raises the flag again.
	/// </summary>
	public void ClearMasterItemList()
	{
		if( null != masterItemList )
		{
			masterItemList.Clear();
		}
	}


	#region UserData	 
	/*
	 * UserData : FOR SYSTEM
	 * */
	//Language
	public NorvaLix.LanguageType getLaungage()
	{
		// The language lives in the option-settings singleton; this object only forwards to it and
		// keeps no copy.
		return GoeOptionSettings.Instance.GetOptionLaungage();
	}

	//Platform
	public void setTerminalType(NorvaLix.TerminalType Type)
	{
		TerminalType = Type;
		// The enum name is written to a key with no slot suffix, so every save slot shares the
		// same terminal type. Nothing calls PlayerPrefs.Save here; the value reaches disk on the
		// next explicit save.
		PlayerPrefs.SetString( "TerminalType", TerminalType.ToString() );
	}
	public NorvaLix.TerminalType getTerminalType()
	{
		return TerminalType;
	}

	//BGM setFunction
	public void setBGM( bool _bgm )
	{
		// The flag is stored as 1 or 0 so it fits PlayerPrefs' int storage. getBGM treats only 1
		// as on, so any other value loaded into BGM reads as off.
		if(_bgm){ BGM = 1; }else{ BGM = 0; }
		PlayerPrefs.SetInt("BGMState", BGM);
	}
	//BGM getFunction
	public bool getBGM()
	{
		bool isBGM = false;
		if( BGM==1 ){ isBGM=true; }
		return isBGM;
	}

	//SE setFunction
	public void setSE( bool _se )
	{
		// Same 1/0 encoding as BGM, under its own key that all slots share.
		if(_se){ SE = 1; }else{ SE = 0; }
		PlayerPrefs.SetInt("SEState", SE);
	}
	//SE getFunction
	public bool getSE()
	{
		bool isSE = false;
		if( SE==1 ){ isSE=true; }
		return isSE;
	}
	#endregion

	#region AllUserData
	/*
	 * UserData : Protected Data
	 * */
	//Connect ID for Server
	public void setUIID( string uiid )
	{
		UIID = uiid;
		// The UIID key has no slot suffix, so it is global to the device. Unlike setLoginID, this
		// setter does not call Flash; the encrypted write waits for a later Flash call.
		GoeCryptPlayerPrefs.Instance.SetStringFixedCrypt("UIID", UIID);
	}
	public string getUIID()
	{
		return UIID;
	}

	public void setLoginID( string _loginid, int _index )
	{
		// _index must be a valid index into LoginID, otherwise the assignment throws. The
		// encrypted key embeds the index, so slot 2 is stored as "LoginID-2", and Flash commits it
		// right away.
		LoginID[_index] = _loginid;
		GoeCryptPlayerPrefs.Instance.SetStringFixedCrypt("LoginID-"+_index, _loginid);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	public string getLoginID( int _index )
	{
		if (null == LoginID)
			return string.Empty;
		// Out-of-range and null cases return an empty string instead of throwing, so callers can
		// probe slots that were never filled.
		if (_index < 0 || _index >= LoginID.Length)
			return string.Empty;
		//DEBUGのみの修正
		if (UnityEngine.Debug.isDebugBuild && DebugLoginID.Length > 0) {
			return DebugLoginID+"-"+(_index+1);	
		}
		return LoginID[_index];
	}

	public string getLoginID()
	{
		// A negative SelectSlot means no slot is chosen, so the result is empty. There is no
		// upper-bound check, so SelectSlot must stay below LoginID.Length.
		if (null == LoginID || SelectSlot < 0)
			return string.Empty;
		//DEBUGのみの修正
		if (UnityEngine.Debug.isDebugBuild && DebugLoginID.Length > 0) {
			return DebugLoginID+"-"+(SelectSlot+1);	
		}
		return LoginID[SelectSlot];
	}

	public void setUserName( string _name, int _index )
	{
		// An index past the end is ignored silently. A negative index is not filtered and makes
		// the assignment throw. Names are kept only in memory; nothing is persisted here.
		if(_index >= UserName.Length){ return; }
		UserName[_index] = _name;
	}
	public void setUserName( string _name )
	{
		// Writes the name of the currently selected slot, with the same upper-bound guard as the
		// indexed overload.
		if(SelectSlot >= UserName.Length){ return; }
		UserName[SelectSlot] = _name;

	}

	public string getUserName( int _index )
	{
		if(_index >= UserName.Length ){ return string.Empty; }
		return UserName[_index];
	}
	public string getUserName()
	{
		// Unlike the indexed overload, this one also rejects a negative SelectSlot and returns an
		// empty string.
		if(SelectSlot >= UserName.Length || SelectSlot < 0){ return string.Empty; }
		return UserName[SelectSlot];
	}

	/// <summary>
	/// Overwrites the count. The non-charged branch writes FriendPoint, the same field
	/// SaveFriendPoint and SetFriendPoint use, so free tickets and friend points share one value.
	/// </summary>
	public void saveTicket(bool _isCharged, int num)
	{
		if(_isCharged)
		{
			ChargedTicketNum=num;
		}else{
			FriendPoint=num;
		}
	}
	/// <summary>
	/// Adds num to the current count. A negative num subtracts, and nothing clamps the result, so
	/// the count can drop below zero.
	/// </summary>
	public void setTicket(bool _isCharged, int num)
	{
		if(_isCharged)
		{
			ChargedTicketNum+=num;
		}else{
			FriendPoint+=num;
		}
	}
	/// <summary>
	/// Reads the same pair of fields that saveTicket and setTicket write; false selects
	/// FriendPoint.
	/// </summary>
	public int getTicket(bool _isCharged)
	{
		if(_isCharged)
		{
			return ChargedTicketNum;
		}else{
			return FriendPoint;
		}
	}

	/// <summary>
	/// Overwrites the continue-ticket count; setContinueTicket below adds a delta instead.
	/// </summary>
	public void saveContinueTicket(int num)
	{
		ContinueTicketNum=num;
	}
	public void setContinueTicket(int num)
	{
		ContinueTicketNum+=num;
	}
	public int getContinueTicket()
	{
		return ContinueTicketNum;
	}

	/// <summary>
	/// Same overwrite-versus-add pairing as the other ticket kinds, for the gold ticket count.
	/// </summary>
	public void saveGoldTicket(int num)
	{
		GoldTicketNum=num;
	}
	public void setGoldTicket(int num)
	{
		GoldTicketNum+=num;
	}
	public int getGoldTicket()
	{
		return GoldTicketNum;
	}

	/// <summary>
	/// Same overwrite-versus-add pairing, for the navigating ticket count.
	/// </summary>
	public void saveNavigatingTicket(int num)
	{
		NavigatingTicketNum=num;
	}
	public void setNavigatingTicket(int num)
	{
		NavigatingTicketNum+=num;
	}
	public int getNavigatingTicket()
	{
		return NavigatingTicketNum;
	}

	#region	 CharacterInfo
	/// <summary>
	/// Writes directly into the shared CharaInfo object; SetLevel adds to it instead. Neither
	/// method persists the value or recalculates atk, def or hp.
	/// </summary>
	public void SaveLevel(int _level)
	{
		CharaInfo.charaLevel = _level;
	}
	public void SetLevel(int _level)
	{
		CharaInfo.charaLevel += _level;
	}
	public int GetLevel()
	{
		return CharaInfo.charaLevel;
	}
	/// <summary>
	/// Overwrites experience; SetExp adds a delta to the same CharaInfo field.
	/// </summary>
	public void SaveExp(int _exp)
	{
		CharaInfo.charaExp = _exp;
	}
	public void SetExp(int _exp)
	{
		CharaInfo.charaExp += _exp;
	}
	public int GetExp()
	{
		return CharaInfo.charaExp;
	}
	/// <summary>
	/// Stores a ready-made attack value. SavePlayerCharacterStatus and SetPlayerDeckCharacterStatus
	/// also overwrite this field with freshly computed values.
	/// </summary>
	public void SaveAtk(int _atk)
	{
		CharaInfo.charaAtk = _atk;
	}
	public int GetAtk()
	{
		return CharaInfo.charaAtk;
	}
	public void SaveDef(int _def)
	{
		CharaInfo.charaDef = _def;
	}
	public int GetDef()
	{
		return CharaInfo.charaDef;
	}
	public void SaveHp(int _hp)
	{
		CharaInfo.charaHp = _hp;
	}
	public int GetHp()
	{
		return CharaInfo.charaHp;
	}
	/// <summary>
	/// A job set here does not last through a weapon change, because SetWeaponItemId overwrites
	/// charaJob with the job derived from the weapon's category.
	/// </summary>
	public void SetJobID(int _id)
	{
		CharaInfo.charaJob = _id;
	}
	public int GetJobID()
	{
		return CharaInfo.charaJob;
	}
	// cj_4.0に追加
	public int GetJobFromWeaponID(int _weaponId)
	{
		// Derives the job from the weapon's itemdatas category. A category above 800 is moved down
		// by 200, so 805 becomes 605, while category 12 stays 12. A non-positive weapon id or a
		// category of 0 or less falls through to job 1.
		if (_weaponId > 0) {
			int category = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", _weaponId, "category" );
			if (category > 0) {
				if (category > 800) {
					category -= 200;
				}
				return category;
			}
		}
		return 1;	// ソードマン
	}

	// cj_4追加
	public int GetItemCategory( int _itemId )
	{
		// A non-positive id returns 0 without touching the table, and CheckUpgradeBallItem passes
		// that 0 on to the category check.
		if (_itemId > 0) {
			int category = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", _itemId, "category" );
			return category;
		}
		return 0;
	}

	// item判別用
	public bool GetEquipItemCategory( int _itemId, out GoeItemEquipChangeParamater.ITEM_CATEGORY out_category ) {
		out_category = GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON;
		if( _itemId <= 0 ) {
			return false;
		}

		int category = GoeUserStatusManager.Instance.GetItemCategory( _itemId );
		if( category <= 0 ) {
			return false;
		}
		category = GoeGenericFunction.Instance.RoundingPrincessAccseCategory( category );

		// 97, 98 and 201 each map to their own equipment slot. Categories 1–89, 600–689 and
		// 800–889 all count as weapons, and anything else returns false. For example, 650 gives
		// WEAPON, while 90 or 700 gives false.
		switch( category ) {
		case 97: out_category = GoeItemEquipChangeParamater.ITEM_CATEGORY.ACCSE; break;
		case 98: out_category = GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS; break;
		case 201: out_category = GoeItemEquipChangeParamater.ITEM_CATEGORY.PRINCESS_ACCSE; break;
		default:
			if( category >= 1 && category <= 89 ) {
				out_category = GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON;
			} else if( category >= 800 && category <= 889 ) {
				out_category = GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON;
			} else if( category >= 600 && category <= 689 ) {
				out_category = GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON;
			} else {
				return false;
			}
			break;
		}

		return true;
	}

	// 強化可能かカテゴリーで判別する追加 cj_4.0
	public bool CheckUpgradeBallCategory( int _category )
	{
		// Only wraps GoeGenericFunction.UpgradeCategoryCheck and returns its result.
		if(GoeGenericFunction.Instance.UpgradeCategoryCheck( _category ))
		{
			return true;
		}

		return false;
	}

	// 強化可能かitemで判別する追加 cj_4.0
	public bool CheckUpgradeBallItem( int _itemId )
	{
		// Chains the itemdatas category lookup into the category check, so an unknown or
		// non-positive id is tested as category 0.
		int category = GetItemCategory( _itemId );

		return CheckUpgradeBallCategory( category );
	}

	// cj_4.0追加
	public int GetItemClearance( int _itemId )
	{
		if (_itemId > 0) {
			// Reads the clearance column of itemdatas. A non-positive id returns 0 without a
			// lookup.
			int clearance = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", _itemId, "clearance" );
			return clearance;
		}
		return 0;
	}

	// clearance計算(level依存)
	public int GetCoinClearanceRateLevel(int _itemId, GoeSlotScene.SlotType _slotType,bool _unitTenThousand)
	{
		// Multiplies the item's clearance by how many level intervals the player's level spans,
		// using a level of at least 20. For example, level 35 with interval 10 gives ceil(3.5) =
		// 4. Clearance 5000 then gives 20000, or 2 when _unitTenThousand divides by 10000 with
		// integer division.
		int cl = GetItemClearance( _itemId );

		int count;
		int slv = GoeUserStatusManager.Instance.GetPlayerCharacterInfo().charaLevel;
		// The floor at 20 means levels 1 to 20 all yield the same count, for example ceil(20/10) =
		// 2 for an interval of 10.
		slv = Mathf.Max(slv, 20);		// Lv20以下の場合はLv20の点数にする
		int intervalSpan = GoeDynamicStatusManager.Instance.SlotData.GetLatestSlotCoinLevelInterval();
		count = Mathf.CeilToInt(slv/(float)intervalSpan);	// levelup_count

		int cl_n = cl * count;
		cl_n = _unitTenThousand ? cl_n / 10000 : cl_n;
		return cl_n;
	}

	public string GetCoinClearanceRateLevelString(int _itemId, GoeSlotScene.SlotType _slotType, bool _unitTenThousand,string itemname)
	{
		// The template in itemname is filled in only when _unitTenThousand is true; otherwise
		// itemname comes back unchanged.
		int coin_rate = GetCoinClearanceRateLevel(_itemId,_slotType,_unitTenThousand);
		if(_unitTenThousand)
		{
			// 1万枚以上なら、枚数記入
			if(10000 <= coin_rate)
			{
				// An exact multiple of 10000 uses the single-number template 930002, for example
				// 30000 becomes "3". Any other value of at least 10000 uses template 930003 split
				// into two parts, for example 25000 becomes %d1=2 and %d2=5000.
				if((coin_rate%10000)==0)
				{
					int s_calc = coin_rate/10000;
					// 万枚 
					itemname = GoeDataTableManager.Instance.GetText( 930002 );
					itemname = itemname.Replace( "%d", s_calc.ToString() );
				}else{

					// 万と枚
					itemname = GoeDataTableManager.Instance.GetText( 930003 );
					int x_calc1 = coin_rate/10000;
					int x_calc2 = coin_rate - x_calc1*10000;
					itemname = itemname.Replace( "%d1", x_calc1.ToString() );	// 万
					itemname = itemname.Replace( "%d2",x_calc2.ToString() );	// X枚
				}

			}else{
				// 枚
				itemname = itemname.Replace("%d",coin_rate.ToString());
			}
		}
		return itemname;
	}

	// 強化 コイン : 1000枚:%d1 100万枚:%d2 1000万枚:%d3 
	public string GetCoinClearanceRateLevelStringMultiple(GoeSlotScene.SlotType _slotType, bool _unitTenThousand, string itemname)
	{
		// Fills the placeholders %d1, %d2 and %d3 of itemname in turn. Each of the three numbers
		// in itemList is passed to GetCoinClearanceRateLevel as an item id, and each result is
		// formatted with templates 930004, 930005 or 930006 before being substituted.
		int[] itemList = { 930001, 930002, 930003 };
		if(_unitTenThousand)
		{
			for(int i=0;i<3;i++)
			{
				// n is one-based so that loop index 0 targets "%d1". The fragment is built into
				// str first and then swapped into itemname, so the template's own "%d" does not
				// clash with the numbered placeholders.
				int n = i+1;
				int coin_rate = GetCoinClearanceRateLevel(itemList[i],_slotType,_unitTenThousand);
				if(10000 <= coin_rate)
				{
					if((coin_rate%10000)==0)
					{
						int s_calc = coin_rate/10000;
						// 万枚 
						string str = GoeDataTableManager.Instance.GetText( 930005 );
						str = str.Replace( "%d", s_calc.ToString() );
						itemname = itemname.Replace("%d"+n.ToString(), str);					
					}else{

						// 万と枚
						string str =GoeDataTableManager.Instance.GetText( 930006 );
						int x_calc1 = coin_rate/10000;
						int x_calc2 = coin_rate - x_calc1*10000;
						str = str.Replace( "%d1", x_calc1.ToString() );	// 万
						str = str.Replace( "%d2",x_calc2.ToString() );	// X枚
						itemname = itemname.Replace("%d"+n.ToString(), str);					
					}
				}else{
					// 枚
					string str = GoeDataTableManager.Instance.GetText( 930004 );
					str = str.Replace("%d",coin_rate.ToString());
					itemname = itemname.Replace("%d"+n.ToString(), str);
				}
			}			
		}

		return itemname;
	}



	public void SetWeaponItemId(int _id)
	{
		// Storing a weapon also resets charaJob from the weapon's category, so a weapon id of 0
		// sets the job to 1.
		CharaInfo.weaponItemId = _id;
		int job = GetJobFromWeaponID( _id );
		CharaInfo.charaJob = job;	// 武器の種類からJobの設定

	}
	public int GetWeaponItemId()
	{
		return CharaInfo.weaponItemId;
	}

	public void ChangeWeaponItemId(int _id)
	{
		// Unlike SetWeaponItemId, this also recomputes atk, def and hp for CharaInfo, including
		// master bonuses and the current supporter.
		SetWeaponItemId( _id );
		SetPlayerDeckCharacterStatus( CharaInfo );
	}



	public void SetAcceItemId(int _id)
	{
		CharaInfo.acceItemId = _id;
	}
	public int GetAcceItemId()
	{
		return CharaInfo.acceItemId;
	}

	public void ChangeAcceItemId(int _id)
	{
		SetAcceItemId( _id );
		// Stores the accessory and then reruns the same full stat recalculation as
		// ChangeWeaponItemId.
		SetPlayerDeckCharacterStatus( CharaInfo );
	}



	public void SetPrincessItemId(int _id)
	{
		// Only records the dress id; no stats are recalculated.
		CharaInfo.princessItemId = _id;
	}
	public int GetPrincessItemId()
	{
		return CharaInfo.princessItemId;
	}

	public void SetPrincessAcceItemId(int index, int _id)
	{
		// index must lie within CharaInfo.princessAcceItemId; no range check is done, so an
		// out-of-range index throws.
		CharaInfo.princessAcceItemId[index] = _id;
	}
	public int GetPrincessAcceItemId(int index)
	{
		return CharaInfo.princessAcceItemId[index];
	}
	public void SetPrincessAcceItemLv(int index, int _lv)
	{
		// Uses the same unchecked indexing on the parallel level array.
		CharaInfo.princessAcceItemLv[index] = _lv;
	}
	public int GetPrincessAcceItemLv(int index)
	{
		return CharaInfo.princessAcceItemLv[index];
	}


	public void SetSupporterItemId(int _id)
	{
		CharaInfo.supporterItemId = _id;
	}
	public int GetSupporterItemId()
	{
		return CharaInfo.supporterItemId;
	}

	public string GetPrincessDressModelID(int itemId)
	{
		// When mst_princess_datas has a positive model_id, that id is used directly. Otherwise the
		// model name is built from the last four digits of the item id, for example 980123 → 123 →
		// "P_20010123".
		int ppmodelId = GoeDataTableManager.Instance.GetIntFromLabel( "mst_princess_datas", itemId, "model_id" );
		if (ppmodelId > 0) {
			return "P_"+ppmodelId;
		}
		else {

			int modelId = itemId % 10000;
			return string.Format("P_2001{0:D4}",modelId);
		}
	}

	public int GetItemRank( int _itemId)
	{
		return GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", _itemId, "rank" );
	}

	/// <summary>
	/// Builds a row key for item_master_bonus from a category base plus the item's rank. The base
	/// is 200 for category 97, 300 for 98, category×100 for princess accessories, 60100 for
	/// transmigration-job categories and 100 otherwise. So a rank-3 weapon reads row 103 and a
	/// rank-5 accessory reads row 205. An id missing from itemdatas returns 0.
	/// </summary>
	public int GetItemMasterBonus( int _itemId, bool isAtk )
	{
		GoeTableData td = GoeDataTableManager.Instance.GetTableData("itemdatas");
		if(td.ContainsId(_itemId))
		{
			int category = td.GetIntFromId(_itemId, "category");
			int rank = td.GetIntFromId(_itemId, "rank");
			string bonuskey = string.Empty;
			int key = 0;
			// The fixed categories 97 and 98 are tested before the generic checks, so they always
			// win over the princess-accessory and transmigration-job checks.
			if(category == 97)
			{
				key = 200;
			}
			else if(category == 98)
			{
				key = 300;
			}
			else if( GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category) )
			{
				key = category * 100;
			}
			else if( GoeGenericFunction.Instance.CheckTransJobCategory(category) )
			{
				key = 60100;
			}
			else
			{
				key = 100;
			}
			
			// The isAtk flag picks the column to read (atk_bonus or hp_bonus); the row key does
			// not change.
			if(isAtk)
			{
				bonuskey = "atk_bonus";
			}
			else
			{
				bonuskey = "hp_bonus";
			}
			
			
			key += rank;

			return GoeDataTableManager.Instance.GetIntFromLabel("item_master_bonus", key, bonuskey);
		}
		
		return 0;
	}

	public int GetAllItemMasterCount()
	{
		int count = 0;
		foreach( GoeInventoryInfo _inventory in InventoryInfoDict.Values ) {

			int id = _inventory.itemId;
			// The category here comes from the id alone (id / 10000, floored), not from itemdatas,
			// so 120345 counts as category 12.
			int category = (int)System.Math.Floor( id / 10000.0 );
			if( GoeGenericFunction.Instance.WeaponCategoryCheck( category )
			    || category == 97	// accse
			    || category == 98	// princess dress
			    || GoeGenericFunction.Instance.CheckPrinncessAccseCategory( category )
			    ) {
				// Each counted item contributes its level plus its mastered flag, so a level-5
				// mastered item adds 6.
				count += (_inventory.itemLevel + _inventory.itemMaster);
			}
		}

		return count;
	}
	#endregion	 
	#endregion
	#region  AllData

	public void SetTitleNameList( ArrayList _list )
	{
		// Assigning an ArrayList stores the caller's reference, so later changes the caller makes
		// to the list show up here too.
		TitleNameList		= _list;
	}
	public ArrayList GetTitleNameList()
	{
		return TitleNameList;
	}


	public void SetNPCList( ArrayList _list )
	{
		NPCList				= _list;//新たにリストを設定
	}
	public ArrayList GetNPCList()
	{
		return NPCList;
	}


	public void SetSkillLevel( ArrayList _list )
	{
		SkillLevel			= _list; //スキルのレベルをセットする
	}
	public ArrayList GetSkillLevel()
	{
		return SkillLevel;
	}

	public int GetSkillLevel( int _index)
	{
		// A negative index gives the default skill level 1 instead of throwing.
		if(_index < 0){ return 1; }

		// Ids above MaxOriginalNPCID are transmigrated jobs. They are mapped back to their normal
		// job id and then read from TSkillLevel rather than SkillLevel.
		if(_index > GoeDynamicStatusManager.Instance.MaxOriginalNPCID)
		{
			_index = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(_index);
			if (TSkillLevel.Count <= _index) {
				return 1 ;
			}
			return (int)TSkillLevel[_index];
		}
		else{
			// An index beyond the stored list also gives 1. Stored entries must be boxed ints,
			// because they are unboxed with an int cast.
			if(SkillLevel.Count <= _index){ return 1 ; }		// 古いものは1
			return (int)SkillLevel[_index];
		}
	}

	public void SetTSkillLevel( ArrayList _list )
	{
		TSkillLevel			= _list; //スキルのレベルをセットする
	}
	public ArrayList GetTSkillLevel()
	{
		return TSkillLevel;
	}

	/// <summary>
	/// Reads TSkillLevel directly with the given index and skips the job-id mapping that
	/// GetSkillLevel(int) applies.
	/// </summary>
	public int GetTSkillLevel( int _index)
	{
		if(_index < 0){ return 1; }

		if (TSkillLevel.Count <= _index) {
			return 1 ;
		}
		return (int)TSkillLevel[_index];
	}

	/// <summary>
	/// Gold is a long; SaveGold overwrites it and SetGold adds a delta.
	/// </summary>
	public void SaveGold(long _gold)
	{
		Gold = _gold;
	}
	public void SetGold(long _gold)
	{
		Gold += _gold;
	}
	public long GetGold()
	{
		return Gold;
	}

	/// <summary>
	/// Material points use the same long overwrite-versus-add pairing as gold.
	/// </summary>
	public void SaveMaterialPoint(long _point)
	{
		MaterialPoint = _point;
	}
	public void SetMaterialPoint(long _point)
	{
		MaterialPoint += _point;
	}
	public long GetMaterialPoint()
	{
		return MaterialPoint;
	}

	/// <summary>
	/// FriendPoint is the same field saveTicket and setTicket use for non-charged tickets.
	/// </summary>
	public void SaveFriendPoint(int _point)
	{
		FriendPoint = _point;
	}
	public void SetFriendPoint(int _point)
	{
		FriendPoint += _point;
	}
	public int GetFriendPoint()
	{
		return FriendPoint;
	}

	public void SetTitleNameID( int _id )
	{
		TitleNameID			= _id;
	}

	public int GetTitleNameID()
	{
		return TitleNameID;
	}

	public string GetTitleName()
	{
		int titleID = GetTitleNameID();
		// The stored value is only the title id; the display text is resolved through
		// GoeGenericFunction on every call.
		return GoeGenericFunction.Instance.GetTitleName( titleID );
	}
	#endregion	 
	#region  Friend
	public void ClearFriendCode()
	{
		// Only the in-memory value is reset. Because GetFriendCode treats 0 as "not loaded", its
		// next call reads the saved code back from PlayerPrefs.
		FriendCode = 0;
	}

	public void SetFriendCode(int _code)
	{
		// Writes only when the code actually changes. In a debug build with DebugLoginID set, the
		// new code stays in memory and is not persisted. The key takes the slot number, so slot 1
		// writes "FriendCode1".
		if( _code != FriendCode )
		{
			FriendCode = _code;
			//テスト時はこっち
			if (Debug.isDebugBuild && DebugLoginID.Length > 0)
				return;
			PlayerPrefs.SetInt("FriendCode" + SelectSlot.ToString(), _code);
		}
	}
	public int GetFriendCode()
	{
		// 0 marks the value as unloaded, so it is read lazily from the selected slot. A slot whose
		// stored code is 0 is re-read from PlayerPrefs on every call.
		if (FriendCode == 0) {
			//テスト時はこっち
			if (Debug.isDebugBuild && DebugLoginID.Length > 0)
				return 0;
			if (SelectSlot >= 0)
				FriendCode = PlayerPrefs.GetInt("FriendCode" + SelectSlot.ToString(), 0);
			else
				FriendCode = 0;
		}
		return FriendCode;
	}
	//データインポートで利用する
	public int GetFriendCode(int index)
	{
		int returnCode = 0;
		if (index >= 0)
			returnCode = PlayerPrefs.GetInt("FriendCode" + index.ToString(), 0);
		else
			returnCode = 0;
		return returnCode;
	}
	#endregion	 
	#region  StageData
	public void SetStageEndTime(int _stageid, string _end)
	{
		// StageDataList is a Hashtable keyed by the stage id as a string, and its indexer returns
		// null for a missing key, which triggers the early return. StageDataList itself must be
		// non-null here.
		StageStatusClass.StageStatusStr str = (StageStatusClass.StageStatusStr)StageDataList[_stageid.ToString()];
		if(str == null)	return;

		// A null or empty end time leaves the stored value as it is.
		if (false == string.IsNullOrEmpty(_end)) {
			str.EndTime = _end;
		}
	}

	public void AddStageClearData(int _stageid, int _clear, int _openlevel , int _lastlevel)
	{
		StageStatusClass.StageStatusStr str = (StageStatusClass.StageStatusStr)StageDataList[_stageid.ToString()];
		if(str == null)	return;

		// -1 is the sentinel for "leave the clear count unchanged"; any other value is added to
		// it.
		if (_clear != -1) { //クリアー回数をセットする
			str.Clear += _clear;
		}

		// Recording any clear also marks the stage as open.
		if(str.Open == false)
		{
			str.Open = true;
		}
	}

	/// <summary>
	/// Each argument uses -1 as "leave this field unchanged", and the stage is always marked open.
	/// For example, (5, 3, -1, -1, -1, 1200) sets Clear to 3 and HighScore to 1200 and leaves rank,
	/// coin and ent alone.
	/// </summary>
	public void SetStageClearData(int _stageid, int _clear, int _rank, int _coin, int _ent, int _hs)
	{
		StageStatusClass.StageStatusStr str = (StageStatusClass.StageStatusStr)StageDataList[_stageid.ToString()];
		if(str == null)	return;

		if(_clear != -1)//クリアー回数をセットする
		{
			str.Clear		= _clear;
		}
		if(_rank != -1)
		{
			str.OpenRank	= _rank;
		}
		if(_coin != -1)
		{
			str.RatioCoin	= _coin;
		}
		if(_ent != -1)
		{
			str.RatioEnt	= _ent;
		}
		if(_hs != -1)
		{
			str.HighScore	= _hs;
		}

		str.Open	= true;
	}

	public void SetStagemissionClearData(int _stageid, ArrayList _mission)
	{
		StageStatusClass.StageStatusStr str = (StageStatusClass.StageStatusStr)StageDataList[_stageid.ToString()];
		if (Debug.isDebugBuild)
		{
			if (str == null )
			{
				Debug.LogError("Null Data -> " + _stageid.ToString());
			}
		}
		if(str == null)	return;

		// Copies mission entries by position up to the length of the stored list. Extra entries in
		// _mission are dropped, and a shorter _mission leaves the remaining stored entries
		// untouched.
		ArrayList amission = str.Mission;
		for(int i=0;i<amission.Count;i++)
		{
			if(i < _mission.Count)
			{
				amission[i] = _mission[i];
			}
		}

		str.Mission = amission;

		// ClearPercent is recomputed only after the mission entries have been written back.
		str.ClearPercent = GoeGenericFunction.Instance.GetClearStageMissionPercent(_stageid);
	}

	public StageStatusClass.StageStatusStr GetStageClearData(int _stageid)
	{
		// Unlike the setters, this getter tolerates a missing StageDataList and returns null, as
		// it does for an unknown stage id.
		if ( null == StageDataList )
			return null;
		StageStatusClass.StageStatusStr str = (StageStatusClass.StageStatusStr)StageDataList[_stageid.ToString()];
		return str;
	}

	public Hashtable GetAllStageClearData()
	{
		return StageDataList;
	}

	public void DebugCreateStageClearData(int _stageid, int _clear)
	{
	}
	#endregion	 
	#region  ClearData
	/// <summary>
	/// Replaces the friend list with the caller's reference.
	/// </summary>
	public void SetAllFriendData(ArrayList _list)
	{
		FriendDataList	= _list;
	}

	public void SetFriendData(GoeFriendStatusClass.FriendStatusStr Str)
	{
		// The list is created on first use. No duplicate check is made, so adding the same friend
		// twice keeps two entries.
		if(null == FriendDataList)
		{
			FriendDataList = new ArrayList();
		}

		FriendDataList.Add(Str);
	}

	public ArrayList GetAllFriendData()
	{
		return FriendDataList;
	}

	public GoeFriendStatusClass.FriendStatusStr GetFriendData(string _code)
	{
		// A linear scan that returns the first entry whose FriendCode string matches, or null.
		// FriendDataList must be non-null.
		for(int i=0 ; i<FriendDataList.Count ; i++)
		{
			GoeFriendStatusClass.FriendStatusStr str = (GoeFriendStatusClass.FriendStatusStr)FriendDataList[i];
			if(str.FriendCode == _code)
			{
				return str;
			}
		}

		return null;
	}

	public void EraseFriendData(string _code)
	{
		// Removes matching entries in place during a forward scan over FriendDataList, which must
		// be non-null.
		for(int i=0 ; i<FriendDataList.Count ; i++)
		{
			GoeFriendStatusClass.FriendStatusStr str = (GoeFriendStatusClass.FriendStatusStr)FriendDataList[i];
			if(str.FriendCode == _code)
			{
				FriendDataList.RemoveAt(i);
			}
		}
	}
	#endregion	 
	#region  Option&Debug
	public void SetFirstPlayEffect()
	{
		// The value is written and saved only on the first transition to 1; later calls do
		// nothing.
		if(FirstPlayEffect != 1)
		{
			FirstPlayEffect = 1;
			PlayerPrefs.SetInt("FirstPlayEffect" + SelectSlot.ToString(), FirstPlayEffect);
			PlayerPrefs.Save();
		}
	}

	public bool GetFirstPlayEffect()
	{
		// The result is inverted relative to the stored flag: it is true until SetFirstPlayEffect
		// has stored 1.
		if(FirstPlayEffect == 1)
		{
			return false;
		}

		return true;
	}

	public void DeleteFirstPlayEffect()
	{
		// Deletes the per-slot key and resets the memory value, but does not call
		// PlayerPrefs.Save.
		PlayerPrefs.DeleteKey( "FirstPlayEffect"+ SelectSlot.ToString () );
		FirstPlayEffect = 0;
	}
	#endregion	 
	#region  Twitter&FaceBook
	public void SetMyTwitterData( string _id, string _name, string _screen_name )
	{
		// An empty string keeps the current value. A null argument is not equal to string.Empty,
		// so null overwrites the field. All three fields are then re-encrypted under slot keys and
		// flushed with a single Flash.
		if(_id != string.Empty)
		{
			myTwitterID = _id;
		}

		if(_name != string.Empty)
		{
			myTwitterName = _name;
		}

		if(_screen_name != string.Empty)
		{
			myTwitterScreenName = _screen_name;
		}
		GoeCryptPlayerPrefs.Instance.SetStringCrypt("myTwitterID" + SelectSlot.ToString(), myTwitterID);
		GoeCryptPlayerPrefs.Instance.SetStringCrypt("myTwitterName" + SelectSlot.ToString(), myTwitterName);
		GoeCryptPlayerPrefs.Instance.SetStringCrypt("myTwitterScreenName" + SelectSlot.ToString(), myTwitterScreenName);
		GoeCryptPlayerPrefs.Instance.Flash();

	}

	public string GetMyTwitterID()
	{
		return myTwitterID;
	}

	public string GetMyTwitterName()
	{
		return myTwitterScreenName;
	}

	public string GetMyTwitterScreenName()
	{
		return myTwitterScreenName;
	}

	public void SetOtherTwitterData(ArrayList _id, ArrayList _name, ArrayList _screen_name)
	{
		// Shuffles the id list with a Fisher–Yates pass and applies the same swaps to the name
		// lists, so the three lists stay aligned. The name lists must therefore be at least as
		// long as _id.
		if(null != _id)
		{
			//要素のシャッフル
			System.Random rand = new System.Random();
			int n = _id.Count;
			while (n > 1) {
				n--;
				// Next(n + 1) returns a value from 0 to n inclusive, so each element can stay in
				// place. With 3 entries, n=2 swaps with k in {0,1,2}, then n=1 swaps with k in
				// {0,1}.
				int k = rand.Next(n + 1);
				
				if(null != _id)
				{
					string value = (string)_id[k];
					_id[k] = _id[n];
					_id[n] = value;
				}
				
				if(null != _name)
				{
					string value = (string)_name[k];
					_name[k] = _name[n];
					_name[n] = value;
				}
				
				if(null != _screen_name)
				{
					string value = (string)_screen_name[k];
					_screen_name[k] = _screen_name[n];
					_screen_name[n] = value;
				}
			}
		}

		// A null argument keeps the previously stored list, but all three lists are still
		// persisted below.
		if(null != _id)
		{
			FollowEachOtherID				= _id;
		}

		if(null != _name)
		{
			FollowEachOtherName				= _name;
		}

		if(null != _screen_name)
		{
			FollowEachOtherScreenName		= _screen_name;
		}

		// Each list is converted to a string[] and written encrypted under a slot-suffixed key,
		// and a single Flash at the end commits all three.
		string[] listarr = GoeGenericFunction.Instance.SetDataListForString(FollowEachOtherID);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("FollowEachOtherID"+ SelectSlot.ToString(),listarr);
		
		string[] Namelistarr = GoeGenericFunction.Instance.SetDataListForString(FollowEachOtherName);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("FollowEachOtherName"+ SelectSlot.ToString(),Namelistarr);  
		
		string[] ScreenNamelistarr = GoeGenericFunction.Instance.SetDataListForString(FollowEachOtherScreenName);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("FollowEachOtherScreenName"+ SelectSlot.ToString(),ScreenNamelistarr);
		
		GoeCryptPlayerPrefs.Instance.Flash();
	}

	public ArrayList GetOtherTwitterID()
	{
		return FollowEachOtherID;
	}

	public string GetOtherTwitterID(int _index)
	{
		// Only the upper bound is checked; a negative index throws.
		if(FollowEachOtherID.Count <= _index){ return string.Empty; }

		return (string)FollowEachOtherID[_index];
	}

	public ArrayList GetOtherTwitterName()
	{
		return FollowEachOtherName;
	}

	public ArrayList GetOtherTwitterScreenName()
	{
		return FollowEachOtherScreenName;
	}

	public string GetOtherTwitterScreenName( int _index)
	{
		if(FollowEachOtherScreenName.Count <= _index){ return string.Empty; }

		return (string)FollowEachOtherScreenName[_index];
	}


	public void SetInviteTwitterID(string _id)
	{
		// Duplicates are skipped. A new id rewrites the whole list, but without a Flash call, so
		// it is committed on the next Flash.
		if(InviteTwitterID.IndexOf(_id) == -1)
		{
			InviteTwitterID.Add(_id);

			string[] listarr = GoeGenericFunction.Instance.SetDataListForString( InviteTwitterID );
			GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("InviteTwitterID" + SelectSlot.ToString(), listarr);
		}
	}

	public ArrayList GetInviteTwitterID()
	{
		return InviteTwitterID;
	}

	public void DeleteTwitterData()
	{
		// Clears the profile fields and the three follower lists, which must be non-null, along
		// with the invite list. Then it deletes each encrypted key and flushes once.
		myTwitterID = string.Empty;
		myTwitterName = string.Empty;
		myTwitterScreenName = string.Empty;

		FollowEachOtherID.Clear();
		FollowEachOtherName.Clear();
		FollowEachOtherScreenName.Clear();

		InviteTwitterID.Clear();
		
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("myTwitterID"+ SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("myTwitterName"+ SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("myTwitterScreenName"+ SelectSlot.ToString ());
		
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("FollowEachOtherID"+ SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("FollowEachOtherName"+ SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("FollowEachOtherScreenName"+ SelectSlot.ToString ());
		
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("InviteTwitterID"+ SelectSlot.ToString ());		
		GoeCryptPlayerPrefs.Instance.Flash();
	}

	public void SetMyFaceBookData( string _id, string _name )
	{
		// Follows the Twitter pattern: an empty string keeps the old value, and both fields are
		// rewritten and flushed together.
		if(_id != string.Empty)
		{
			myFaceBookID = _id;
		}
		
		if(_name != string.Empty)
		{
			myFaceBookName = _name;
		}

		GoeCryptPlayerPrefs.Instance.SetStringCrypt("myFaceBookID" + SelectSlot.ToString(), myFaceBookID);
		GoeCryptPlayerPrefs.Instance.SetStringCrypt("myFaceBookName" + SelectSlot.ToString(), myFaceBookName);
		GoeCryptPlayerPrefs.Instance.Flash();		
	}
	
	public string GetMyFaceBookID()
	{
		return myFaceBookID;
	}
	
	public string GetMyFaceBookName()
	{
		return myFaceBookName;
	}
	
	public void SetFaceBookFriendData(ArrayList _id, ArrayList _name)
	{
		// Uses the same aligned Fisher–Yates shuffle as SetOtherTwitterData, over two lists. _name
		// must be at least as long as _id.
		if(null != _id)
		{
			//要素のシャッフル
			System.Random rand = new System.Random();
			int n = _id.Count;
			while (n > 1) {
				n--;
				int k = rand.Next(n + 1);
				
				if(null != _id)
				{
					string value = (string)_id[k];
					_id[k] = _id[n];
					_id[n] = value;
				}
				
				if(null != _name)
				{
					string value = (string)_name[k];
					_name[k] = _name[n];
					_name[n] = value;
				}
			}
		}
		if(null != _id)
		{
			FaceBookFriendID				= _id;
		}

		if(null != _name)
		{
			FaceBookFriendName				= _name;
		}

		// Persists the current lists even when a null argument kept the previous one.
		string[] listarr = GoeGenericFunction.Instance.SetDataListForString(FaceBookFriendID);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("FaceBookFriendID" + SelectSlot.ToString(), listarr);
		string[] Namelistarr = GoeGenericFunction.Instance.SetDataListForString(FaceBookFriendName);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("FaceBookFriendName"+ SelectSlot.ToString(), Namelistarr);
		GoeCryptPlayerPrefs.Instance.Flash();		
	}
	
	public ArrayList GetFaceBookFriendID()
	{
		return FaceBookFriendID;
	}
	
	public string GetFaceBookFriendID( int _index)
	{
		// Only the upper bound is guarded; a negative index throws.
		if(FaceBookFriendID.Count <= _index){ return string.Empty; }
		
		return (string)FaceBookFriendID[_index];
	}
	
	public ArrayList GetFaceBookFriendName()
	{
		return FaceBookFriendName;
	}

	public string GetFaceBookFriendName( int _index)
	{
		if(FaceBookFriendName.Count <= _index){ return string.Empty; }
		
		return (string)FaceBookFriendName[_index];
	}


	public void SetInviteFaceBookID(string _id)
	{
		// Deduplicated add; the list is persisted without Flash.
		if(InviteFaceBookID.IndexOf(_id) == -1)
		{
			InviteFaceBookID.Add(_id);
			
			string[] listarr = GoeGenericFunction.Instance.SetDataListForString( InviteFaceBookID );
			GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("InviteFaceBookID" + SelectSlot.ToString(), listarr);
		}
	}
	
	public ArrayList GetInviteFaceBookID()
	{
		return InviteFaceBookID;
	}
	
	public void DeleteFaceBookData()
	{
		// Clears memory and then deletes every Facebook-related encrypted key for the slot before
		// flushing.
		myFaceBookID = string.Empty;
		myFaceBookName = string.Empty;
		FaceBookFriendID.Clear();
		FaceBookFriendName.Clear();
		InviteFaceBookID.Clear();
		
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("myFaceBookID"+ SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("myFaceBookName"+ SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("FaceBookFriendID" + SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("FaceBookFriendName"+ SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("InviteFaceBookID"+ SelectSlot.ToString ());
		GoeCryptPlayerPrefs.Instance.Flash();		
	}
	#endregion	 
	#region  PlayStatus
	public float getTotalPlayTime()
	{
		return TotalPlayTime;
	}
	#endregion
	#region LocalCharacterData
	//クライアントサイドのキャラクターデータを保持
	public void SetPlayerCharacterInfo(GoeCharacterInfo _info)
	{
		// Stores the caller's object, so every CharaInfo setter in this class mutates that same
		// instance.
		CharaInfo = _info;
	}
	
	//キャラクター情報を取得
	public GoeCharacterInfo GetPlayerCharacterInfo()
	{
		return CharaInfo;
	}
	
	public void SetDeckInfo(GoeDeckInfo[] _info)
	{
		DeckInfo = _info;
	}
	
	public void SetDeckInfo(GoeDeckInfo _info, int _index)
	{
		// _index must be within the DeckInfo array; no range check is done.
		DeckInfo[_index] = _info;
	}
	
	public GoeDeckInfo[] GetDeckInfo()
	{
		return DeckInfo;
	}
	
	public GoeDeckInfo GetDeckInfo(int _index)
	{
		return DeckInfo[_index];
	}
	
	public void SetItemInfo(int itemid, GoeInventoryInfo info)
	{
		// Storing any item invalidates the evolution cache. The master cache is invalidated when
		// the item is levelled or mastered.
		InventoryInfoDict[itemid] = info;
		// 更新フラグ
		if(info.itemLevel > 0 || info.itemMaster == 1)
			UpdateMasterItemList = true;
		UpdateEvolutionItemList = true;
	}
	
	public GoeInventoryInfo GetItemInfo(int itemid)
	{
		NorvaLixResultManager bm = NorvaLixResultManager.Instance;
		if(InventoryInfoDict.ContainsKey(itemid))
			return InventoryInfoDict[itemid];
		return null;
	}
	
	public void SetItemNumInfo(int itemid, int num)
	{
		// Only existing entries are updated, and an unknown id is ignored. No cache flag is
		// raised, so the copies in masterItemList keep their old itemNum until the next rebuild.
		if(InventoryInfoDict.ContainsKey(itemid))
		{
			GoeInventoryInfo info = InventoryInfoDict[itemid];
			info.itemNum = num;
			InventoryInfoDict[itemid] = info;
		}
	}
	
	public int GetItemNumInfo(int itemid)
	{
		if(InventoryInfoDict.ContainsKey(itemid))
		{
			GoeInventoryInfo info = InventoryInfoDict[itemid];
			return info.itemNum;
		}
		// An item that isn't owned reports a count of 0, which GetCharacterBaseStatus relies on
		// for its double-up count.
		return 0;
	}
	
	//現在セレクトしているT1~T10（ステージデータ保持用）
	public void SetSelectStageID(int _id)
	{
		SelectStageID = _id;
		// Persisted per slot without PlayerPrefs.Save.
		PlayerPrefs.SetInt("SelectStageID"  + SelectSlot.ToString (), SelectStageID);
	}
	
	public int GetSelectStageID()
	{
		return SelectStageID;
	}

	// Save Casino Select.
	public void SetLastSelectCasino(string _name)
	{
		LastSelectCasino = _name;
		PlayerPrefs.SetString("LastSelectCasino"  + SelectSlot.ToString (), LastSelectCasino);
	}
	
	public string GetLastSelectCasino()
	{
		return LastSelectCasino;
	}	
	
	
	public void SetMVPBossAppearance( int _area, int _uid)
	{
		MVPBossUID[_area] = _uid;
		// The Hashtable is an in-memory cache over the encrypted prefs. The key joins the area and
		// the slot, so area 3 in slot 1 is stored as "MVPBossAppearance31".
		GoeCryptPlayerPrefs.Instance.SetIntCrypt("MVPBossAppearance" + _area.ToString() + SelectSlot.ToString(), _uid);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public int GetMVPBossAppearance(int _area)
	{
		// On a cache miss the value is read from encrypted prefs, with a default of 0, and stored
		// in the Hashtable, so later calls skip the prefs read.
		if( MVPBossUID.ContainsKey( _area ) )
		{
			return (int)MVPBossUID[_area];
		}
		else
		{
			int uid = GoeCryptPlayerPrefs.Instance.GetIntCrypt("MVPBossAppearance" + _area.ToString() + SelectSlot.ToString(), 0);
			MVPBossUID[_area] = uid;
			return uid;
		}
	}

	public void SetMVPBossPosition( int _area, int _stage)
	{
		MVPBossPosition[_area] = _stage;
		GoeCryptPlayerPrefs.Instance.SetIntCrypt("MVPBossPosition" + _area.ToString() + SelectSlot.ToString(), _stage);
		GoeCryptPlayerPrefs.Instance.Flash();
	}

	public int GetMVPBossPosition(int _area)
	{
		if( MVPBossPosition.ContainsKey( _area ) )
		{
			return (int)MVPBossPosition[_area];
		}
		else
		{
			// The boss position defaults to 1 rather than 0 when nothing is stored.
			int pos = GoeCryptPlayerPrefs.Instance.GetIntCrypt("MVPBossPosition" + _area.ToString() + SelectSlot.ToString(), 1);
			MVPBossPosition[_area] = pos;
			return pos;
		}
	}

	public void SetMVPBossEffect( int _area, int _state)
	{
		MVPBossEffect[_area] = _state;
		GoeCryptPlayerPrefs.Instance.SetIntCrypt("MVPBossEffect" + _area.ToString() + SelectSlot.ToString(), _state);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public int GetMVPBossEffect(int _area)
	{
		if( MVPBossEffect.ContainsKey( _area ) )
		{
			return (int)MVPBossEffect[_area];
		}
		else
		{
			// The effect state defaults to 0 and is cached on first read, as with the other MVP
			// values.
			int get = GoeCryptPlayerPrefs.Instance.GetIntCrypt("MVPBossEffect" + _area.ToString() + SelectSlot.ToString(), 0);
			MVPBossEffect[_area] = get;
			return get;
		}
	}
	
	//宝の眠る船
	public void SetTreasureShipPosition( int _area, int _stage)
	{
		// Uses the same cached-Hashtable-plus-encrypted-key pattern as the MVP boss position.
		TreasureShipPosition[_area] = _stage;
		GoeCryptPlayerPrefs.Instance.SetIntCrypt("TreasureShipPosition" + _area.ToString() + SelectSlot.ToString(), _stage);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public int GetTreasureShipPosition(int _area)
	{
		if( TreasureShipPosition.ContainsKey( _area ) )
		{
			return (int)TreasureShipPosition[_area];
		}
		else
		{
			// The ship position also defaults to 1 when nothing is stored.
			int pos = GoeCryptPlayerPrefs.Instance.GetIntCrypt("TreasureShipPosition" + _area.ToString() + SelectSlot.ToString(), 1);
			TreasureShipPosition[_area] = pos;
			return pos;
		}
	}
	
	#endregion	 
	#region ItemStatus
	public int GetItemPower(int itemid)
	{
		int level = 0;
		// An item that isn't owned is treated as level 0, so its power comes from the "power_lv0"
		// column.
		GoeInventoryInfo info = GetItemInfo(itemid);
		if( info == null )
		{
			level = 0;		
		}
		else
		{
			level = info.itemLevel;
		}

		// The column name includes the owned level, so a level-4 item reads "power_lv4" from
		// itemdatas.
		string label = "power_lv"+level;
		int power = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", itemid, label );
		return power;
	}
	#endregion	 
	#region 数式類（SHARING）
	//武器とアイテムによって変化しない数値（キャラクターの固定値を計算する）
	public void GetCharacterBaseStatus( int job, int level, out int atk, out int def, out int hp , bool isTrans)
	{
		// These overloads all funnel into the nine-argument version, defaulting onlyBase to false,
		// doubleUpMinus to false and AllBonusCut to 0.
		GetCharacterBaseStatus(job, level , out atk, out def, out hp ,false ,isTrans, false, 0);
	}

	public void GetCharacterBaseStatus( int job, int level, out int atk, out int def, out int hp , bool onlyBase, bool isTrans)
	{
		GetCharacterBaseStatus(job, level , out atk, out def, out hp ,onlyBase ,isTrans, false, 0);
	}

	public void GetCharacterBaseStatus( int job, int level, out int atk, out int def, out int hp , bool onlyBase, bool isTrans, bool doubleUpMinus)
	{
		GetCharacterBaseStatus(job, level , out atk, out def, out hp ,onlyBase ,isTrans, doubleUpMinus, 0);
	}

	public void GetCharacterBaseStatus( int job, int level, out int atk, out int def, out int hp , bool onlyBase, bool isTrans, int AllBonusCut)
	{
		GetCharacterBaseStatus(job, level , out atk, out def, out hp ,onlyBase ,isTrans, false ,AllBonusCut);
	}
	
	/// <summary>
	/// Builds stats in a fixed order: level sums, the collab multiplier, NPC weapon power,
	/// master-item bonuses, the maxed-weapon bonus, and finally the double-up percentage. The last
	/// step scales everything added before it, so moving any earlier step after it would change the
	/// results.
	/// </summary>
	public void GetCharacterBaseStatus( int job, int level, out int atk, out int def, out int hp , bool onlyBase, bool isTrans, bool doubleUpMinus, int AllBonusCut)
	{
		atk = 0;
		def = 0;
		hp  = 0;

		// The column names embed the job id, so job 3 reads "add_atk_3". For job 0 with a
		// transmigration weapon, the t_add_* columns are used instead.
		string atk_name = "add_atk_"+job;
		string def_name = "add_def_"+job;
		string hp_name = "add_hp_"+job;

		if(isTrans && job == 0)
		{
			atk_name = "t_add_atk";
			def_name = "t_add_def";
			hp_name = "t_add_hp";
		}

		GoeTableData td = GoeDataTableManager.Instance.GetTableData("levelups");

		// Sums the levelups rows 0 to level-1 that exist, so level 10 adds ten rows and level 0
		// adds nothing.
		for( int i=0;i<level;i++)
		{
			if(td.ContainsId(i))
			{
				atk = atk+ td.GetIntFromId(i, atk_name );
				def = def+ td.GetIntFromId(i, def_name );
				hp = hp+ td.GetIntFromId(i, hp_name );
			}
		}
		
		// 合体用
		if(AllBonusCut == 1)
			return;

		SetCollabpCharaPowerUpRatio( ref atk, ref def, ref hp, job );

		// The player (job 0) and onlyBase callers stop after the collab multiplier. Everything
		// below applies only to NPC jobs.
		if (job == 0 || onlyBase)		// player=0 or サンプル攻撃力＆少女（ボス戦用)
			return ;
		
		GoeNPCWeaponClass.NPCWeaponStr weaponstr = GoeUserStatusManager.Instance.GetNPCWeaponInfo( job );
		int weaponid = GoeGenericFunction.Instance.GetNPCWeapon(job,level);
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(weaponid);
		if( info != null )
		{
			// The owned weapon's level-specific power is used only when the NPC has a weapon
			// recorded. Otherwise, as when the weapon isn't owned, level-0 power is used.
			if( weaponstr != null && weaponstr.Weapon != 0 )
			{	
				atk = atk+ GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", weaponid, "power_lv" + info.itemLevel.ToString() );
			}
			else
			{
				atk = atk+ GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", weaponid, "power_lv0" );
			}
		}
		else
		{
			atk = atk+ GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", weaponid, "power_lv0" );
		}

		//テーブルから取得する
		td = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");//対象のテーブルを取ってくる
		int itemcat = 0;
		int itemcat2 = 0;
		if(td.ContainsId(job))
		{
			itemcat		= td.GetIntFromId(job,"item_category_id");//対象カラム
			itemcat2	= td.GetIntFromId(job,"item_category_id_2");
		}

		// Master bonuses are added only for jobs that have an allowed item category in
		// mst_npc_equip_allow_item_categories. The job id itself is used as the master-list
		// category key.
		if( itemcat != 0 || itemcat2 != 0 )
		{
			//指定されたカテゴリーのマスター武器のATK合計を取得する処理
			List<GoeItemSortClass> itemList = GetCategoryMasterItemList(job);
			if( null != itemList )
				atk = atk + GetTotalMaxBonusValueFromList( itemList, true );

			//転生ジョブの場合
			if( job > 600 )
			{
				itemList = GetCategoryMasterItemList( GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID( job ) );
				if( null != itemList )
					atk = atk + GetTotalMaxBonusValueFromList( itemList, true );
			}
		}
		
		// Mastered accessories (category 97) add hp for every NPC job, whatever its weapon
		// category.
		List<GoeItemSortClass> acceItemList = GetCategoryMasterItemList( 97 );
		if( null != acceItemList )
			hp = hp + GetTotalMaxBonusValueFromList( acceItemList, false );


		if( weaponstr != null && weaponstr.Weapon != 0 )
		{
			// A weapon at MaxItemLevel that is also mastered adds its power again, scaled by rank.
			// For example, power 100 at rank 9 gives rate 2.0, adding 200 more attack.
			if(info != null && info.itemLevel >= GoeDynamicStatusManager.Instance.MaxItemLevel && info.itemMaster == 1)
			{
				int itempower = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", weaponid, "power_lv" + info.itemLevel.ToString() );
				int itemrank = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", weaponid, "rank" );
				float maxBonusRate = GetNpcMaxWeaponBonusRate(itemrank);
				atk = atk + Mathf.CeilToInt( itempower * maxBonusRate);
			}
		}

		//倍加ボーナス
		int key = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(job);
		// The count comes from how many copies of the item whose id equals the normal job id are
		// owned, minus one. Owning none gives -1, and GetNpcDoubleUpBonusRate returns 0 for that.
		int cnt = GetItemNumInfo(key) - 1;	// １個目の倍加が所持数１の時

		// doubleUpMinus adds the subtracted copy back, so that copy also counts toward the bonus.
		if(doubleUpMinus) cnt++;

		float bonusRate = GetNpcDoubleUpBonusRate(cnt);
		// Each stat grows by ceil(stat × rate). For example, owning 4 copies gives a count of 3, a
		// rate of 0.5, and atk 1000 becomes 1500.
		atk = atk + Mathf.CeilToInt( atk * bonusRate );
		def = def + Mathf.CeilToInt( def * bonusRate );
		hp = hp + Mathf.CeilToInt( hp * bonusRate );
	}

	private void SetCollabpCharaPowerUpRatio( ref int atk, ref int def, ref int hp, int job ) {
		// Same calculation with isFriend false, so the NPC's own recorded weapon is compared.
		SetCollabpCharaPowerUpRatio( ref atk, ref def, ref hp, job, false );
	}

	public void SetCollabpCharaPowerUpRatio( ref int atk, ref int def, ref int hp, int job, bool isFriend ) {
		// Applies only when the job has special-skill data and the relevant weapon matches its
		// ItemWeaponId. The weapon is the friend's from BattleData when isFriend is true,
		// otherwise the NPC's recorded weapon.
		GoeSpecialSkillData specialSkilldata = NorvaLixManager.Instance.GetSpecialSkillData( job );
		if( null != specialSkilldata ) {

			int weaponItemId = 0;

			if( isFriend ) {
				if( null != GoeDynamicStatusManager.Instance.BattleData ) {
					weaponItemId = GoeDynamicStatusManager.Instance.BattleData.GetFriendWeaponItemId();
				}
			} else {
				GoeNPCWeaponClass.NPCWeaponStr weaponstr = GoeUserStatusManager.Instance.GetNPCWeaponInfo( job );
				if( null != weaponstr ) {
					weaponItemId = weaponstr.Weapon;
				}
			}
			if( weaponItemId > 0 && specialSkilldata.ItemWeaponId == weaponItemId ) {
				// Rates below 1 are raised to 1, so stats never shrink. The int casts truncate, so
				// with rate 1.5, atk 101 becomes 151.
				float powerupratio = Mathf.Max( specialSkilldata.PowerUpRate, 1.0f );
				atk = (int)( atk * powerupratio );
				def = (int)( def * powerupratio );
				hp = (int)( hp * powerupratio );
			}
		}
	}

	// 倍化ボーナス追加
	public float GetNpcDoubleUpBonusRate( int doubleUpCount )
	{
		// Counts below 1 give no bonus. Counts 1 to 9 follow the table, and any count of 10 or
		// more gives 1.0, which doubles each stat in GetCharacterBaseStatus.
		if(doubleUpCount < 1) return 0;
		switch( doubleUpCount ) {
		case 1: return 0.2f;
		case 2: return 0.35f;
		case 3: return 0.5f;
		case 4: return 0.6f;
		case 5: return 0.7f;
		case 6: return 0.8f;
		case 7: return 0.85f;
		case 8: return 0.9f;
		case 9: return 0.95f;
		default: return 1f;
		}
	}
	
	// 最大強化武器ボーナス
	public float GetNpcMaxWeaponBonusRate( int rank )
	{
		// Ranks 0 to 9 map linearly to rates 1.1 to 2.0. Any other rank gives 1.0, which still
		// adds the item's full power once more.
		switch( rank ) {
		case 0: return 1.1f;
		case 1: return 1.2f;
		case 2: return 1.3f;
		case 3: return 1.4f;
		case 4: return 1.5f;
		case 5: return 1.6f;
		case 6: return 1.7f;
		case 7: return 1.8f;
		case 8: return 1.9f;
		case 9: return 2f;
		default: return 1f;
		}
	}

	public List<GoeItemSortClass> GetCategoryMasterItemList( int category )
	{
		// May trigger a full cache rebuild. It returns the cached list object itself, so changing
		// it changes the cache, and it returns null when no qualifying item exists in that
		// category.
		SortedDictionary<int, List<GoeItemSortClass>> itemlist = GetAllMasterItemList();
		List<GoeItemSortClass> templist = null;
		if( itemlist.ContainsKey( category ) )
		{
			templist = itemlist[category];
		}

		return templist;
	}

	public SortedDictionary<int, List<GoeItemSortClass>> GetAllMasterItemList()
	{
		// 更新リストが必要なのかチェック
		if(UpdateMasterItemList)
		{
			// The old dictionary is cleared before a new one replaces it, so any caller still
			// holding the previous dictionary sees it empty.
			if(null != masterItemList)
			{
				masterItemList.Clear();
			}

			// カテゴリごとにアイテムを並び替えする
			masterItemList = new SortedDictionary<int, List<GoeItemSortClass>>();
			// Reads the inventory of the GoeUserStatusManager singleton, not this instance's own
			// InventoryInfoDict.
			Dictionary<int,GoeInventoryInfo> itemList = GoeUserStatusManager.Instance.InventoryInfoDict; // プレイヤーのアイテムリスト
			GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");		// アイテムマスターデータ
			foreach( GoeInventoryInfo _info in itemList.Values  )
			{
				GoeItemSortClass _class = new GoeItemSortClass();
				
				// Items with ids below 10000, items that are neither levelled nor mastered, and
				// supporter items are left out of the cache.
				if( _info.itemId < 10000 ) {
					continue;
				}
				if( _info.itemLevel == 0 && _info.itemMaster != 1 ) {
					continue;
				}
				if( GoeGenericFunction.Instance.SupporterCategoryCheckforID(_info.itemId) )	continue;// 例外処理
				
				_class.itemId = _info.itemId;
				_class.itemLevel = _info.itemLevel;
				_class.itemNum = _info.itemNum;
				_class.itemExp = _info.itemExp;
				_class.itemMaster = _info.itemMaster;

				if(table.ContainsId(_info.itemId))
				{
					_class.itemMaxExp = table.GetIntFromId(_info.itemId, "expball_lv" + _info.itemLevel);
					_class.SortID = table.GetIntFromId(_info.itemId, "sort");
					_class.Category = table.GetIntFromId(_info.itemId, "category");
					_class.Rank = table.GetIntFromId(_info.itemId, "rank");
				}
				else
				{
					// An item missing from itemdatas is still added after the log, with whatever
					// Category the new GoeItemSortClass starts with.
					Debug.LogError("itemdatasにデータがありません @ ID = "+_info.itemId);
				}

				// All princess-accessory categories share key 201, so they form one group in the
				// cache.
				if( GoeGenericFunction.Instance.CheckPrinncessAccseCategory( _class.Category ) ) {
					_class.Category = 201;
				}
				
				if(!masterItemList.ContainsKey(_class.Category))
				{
					masterItemList[_class.Category] = new List<GoeItemSortClass>();
				}
				List<GoeItemSortClass> list = masterItemList[_class.Category];
				list.Add(_class);
				masterItemList[_class.Category] = list;
			}
			
			// The flag is cleared only after a full rebuild; until an inventory change sets it
			// again, callers get the cached dictionary.
			UpdateMasterItemList = false;
		}
		
		return masterItemList;
	}

	public int GetTotalMaxBonusValueFromList( List<GoeItemSortClass> itemList, bool isAtk )
	{
		int bonus = 0;
		for( int i=0; i<itemList.Count; i++ )
		{
			GoeItemSortClass _class = itemList[i];
			// Each item's master bonus is multiplied by its level, and a mastered item counts one
			// extra level. For example, bonus 30 at level 5 gives 180 when mastered and 150
			// otherwise.
			int value = GoeUserStatusManager.Instance.GetItemMasterBonus( _class.itemId, isAtk );
			if( _class.itemMaster == 1 )
			{
				bonus += (value*(_class.itemLevel + 1));
			}
			else
			{
				bonus += (value*_class.itemLevel);
			}
		}

		return bonus;
	}
	//進化ボーナスカテゴリ260に対するAtk＆Hpのボーナス合計値を取得する
	public int GetTotalEvolutionSupporterBonus( bool _isAtk )
	{
		SortedDictionary<int, int[]> data = GetEvolutionSupporterBonusList();

		int total = 0;
		// Adds index 0 (atk) or index 1 (hp) of every rank entry in the cached table.
		foreach( int[] item in data.Values )
		{
			if( _isAtk )	total += item[0];
			else			total += item[1];
		}

		return total;
	}

	public SortedDictionary<int, int[]> GetEvolutionSupporterBonusList()
	{
		// 更新リストが必要なのかチェック
		if(UpdateEvolutionItemList)
		{
			// Unlike the master cache, this dictionary is reused and cleared in place, so
			// references held by callers stay valid.
			if(null == evolutionSupporterBonusList)
			{
				evolutionSupporterBonusList = new SortedDictionary<int, int[]>();
			}
			else
			{
				evolutionSupporterBonusList.Clear();
			}
			
			// 進化ボーナス計算（ID=int[]{atk,hp}）
			Dictionary<int, GoeInventoryInfo> itemList = GoeUserStatusManager.Instance.InventoryInfoDict; // プレイヤーのアイテムリスト
			GoeTableData tableMaster = GoeDataTableManager.Instance.GetTableData("mst_supporter_master_bonus");// サポーターのマスターボーナス
			// If the bonus table is missing, the empty result is returned and
			// UpdateEvolutionItemList stays set, so the next call tries the rebuild again.
			if( null == tableMaster )	return evolutionSupporterBonusList;
			
			GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");	// アイテムマスターデータ
			foreach( GoeInventoryInfo _info in itemList.Values  )
			{
				if(_info.itemId < 10000) continue;			// 例外処理
				if(false == table.ContainsId(_info.itemId)) continue;
				
				int category = table.GetIntFromId(_info.itemId, "category");
				// Only category-260 items contribute. Each distinct owned item id adds its rank's
				// bonus once, whatever its itemNum.
				if( category != 260 )	continue;
				
				int itemrank = table.GetIntFromId(_info.itemId, "rank");
				if(false == evolutionSupporterBonusList.ContainsKey(itemrank))
				{
					evolutionSupporterBonusList[itemrank] = new int[2];
				}
				
				// Bonus rows are keyed 26000 + rank, so a rank-3 item reads row 26003. Two
				// different rank-3 items add that row twice.
				int idKey = 26000 + itemrank;
				int atk_b = tableMaster.GetIntFromId(idKey, "atk_bonus");
				int hp_b = tableMaster.GetIntFromId(idKey, "hp_bonus");
				int[] item = evolutionSupporterBonusList[itemrank];
				item[0] += atk_b;
				item[1] += hp_b;
			}
			
			UpdateEvolutionItemList = false;
		}
		
		return evolutionSupporterBonusList;
	}

	public void SetReadInfoID( int _id )
	{
		// Duplicates are ignored. Once 10000 ids are stored, the oldest at index 0 is dropped
		// before the new one is appended, and the whole list is rewritten and saved.
		if(ReadInfoID.IndexOf(_id) == -1)
		{
			if(ReadInfoID.Count >= 10000)
			{
				ReadInfoID.RemoveAt(0);
			}
			ReadInfoID.Add(_id);
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(ReadInfoID);
			PlayerPrefsX.SetIntArray( "ReadInfoID"+ SelectSlot.ToString (), listarr);
			PlayerPrefs.Save();
		}
	}

	public ArrayList GetReadInfoID()
	{
		return ReadInfoID;
	}

	public bool GetReadInfoID( int _id )
	{
		// A null or empty list means nothing has been read yet, so the answer is false.
		if(ReadInfoID == null || ReadInfoID.Count <= 0){ return false; }

		if(ReadInfoID.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public void DeleteReadInfoID()
	{
		// Deletes the per-slot key, then empties the in-memory list if one exists.
		PlayerPrefs.DeleteKey("ReadInfoID" + SelectSlot.ToString());
		if(null != ReadInfoID)
		{
			ReadInfoID.Clear();
		}
	}

	public void SetDeleateInfoID( int _id )
	{
		// Uses the same 10000-entry cap with oldest-first removal as ReadInfoID, but appends even
		// when _id is already present.
		if(DeleateInfoID.Count >= 10000)
		{
			DeleateInfoID.RemoveAt(0);
		}
		DeleateInfoID.Add(_id);
		int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(DeleateInfoID);
		PlayerPrefsX.SetIntArray( "DeleateInfoID"+ SelectSlot.ToString (), listarr);
		PlayerPrefs.Save();
	}

	public bool GetDeleateInfoID( int _id )
	{
		if(DeleateInfoID == null || DeleateInfoID.Count <= 0){ return false; }

		if(DeleateInfoID.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public void DeleteDeleateInfoID()
	{
		PlayerPrefs.DeleteKey("DeleateInfoID" + SelectSlot.ToString());
		if(null != DeleateInfoID)
		{
			DeleateInfoID.Clear();
		}
	}

	//プレイヤーキャラクターのステータスを計算する
	public void GetPlayerCharacterStatus( out int atk, out int def, out int hp )
	{
		atk = 0;
		def = 0;
		hp  = 0;
		// The player path uses job 0, so only level sums and the collab multiplier apply. After
		// that, weapon power is added to atk and accessory power to hp. No master bonuses are
		// included, unlike SetPlayerDeckCharacterStatus.
		bool isTransmigrationWeapon = GoeGenericFunction.Instance.CheckTransmigrationItem( CharaInfo.weaponItemId );
		GetCharacterBaseStatus( 0, CharaInfo.charaLevel, out atk, out def, out hp, isTransmigrationWeapon );
		int weaponPower = GetItemPower(CharaInfo.weaponItemId);
		int accePower = GetItemPower(CharaInfo.acceItemId);
		atk = atk + weaponPower;
		hp = hp + accePower;
	}

	public void SavePlayerCharacterStatus()
	{
		int ns_atk = 0;
		int ns_def = 0;
		int ns_hp = 0;
		// Recomputes the player stats and copies them into CharaInfo, replacing any values set
		// through SaveAtk, SaveDef or SaveHp.
		GetPlayerCharacterStatus( out ns_atk, out ns_def, out ns_hp );
		CharaInfo.charaAtk = ns_atk;
		CharaInfo.charaDef = ns_def;
		CharaInfo.charaHp = ns_hp;
	}

	//ロードで読込んだアイテム情報を保持する
	public void SaveItemData(Hashtable ht)
	{
		// All six keys must be present; if any is missing, the whole record is ignored. Values are
		// unboxed with int casts, so a value boxed as any other type throws InvalidCastException.
		if (false == ht.ContainsKey("item_id")) {
			return;
		}
		if (false == ht.ContainsKey("item_level")) {
			return;
		}
		if (false == ht.ContainsKey("item_num")) {
			return;
		}
		if (false == ht.ContainsKey("item_exp")) {
			return;
		}
		if (false == ht.ContainsKey("master_flg")) {
			return;
		}
		if (false == ht.ContainsKey("item_gage")) {
			return;
		}

		SaveItemData( (int)ht["item_id"], (int)ht["item_level"], (int)ht["item_num"], (int)ht["item_exp"], (int)ht["master_flg"], (int)ht["item_gage"] );
	}

	public void SaveItemData(int itemid, int itemlevel, int itemnum, int itemexp , int masterflg, int itemGage)
	{
		// Ids of 0 or less are ignored.
		if(itemid > 0)
		{
			GoeInventoryInfo info = null;
			if(InventoryInfoDict.ContainsKey(itemid))
			{
				info = InventoryInfoDict[itemid];
				info.itemId = itemid;
				// For an item already owned, a negative argument keeps the current field. For
				// example, (120001, -1, 5, -1, -1, -1) changes only the count. A change of level,
				// or a master flag of 1, invalidates the master cache.
				if( itemlevel >= 0 )
				{
					// 更新フラグ
					if(info.itemLevel != itemlevel)
						UpdateMasterItemList = true;
					info.itemLevel = itemlevel;
				}
				if( itemnum >= 0 )		info.itemNum = itemnum;
				if( itemexp >= 0 )		info.itemExp = itemexp;
				if( masterflg >= 0 )
				{
					info.itemMaster = masterflg;
					// 更新フラグ
					if(info.itemMaster == 1)
						UpdateMasterItemList = true;
				}
				if( itemGage >= 0 )		info.itemGage = itemGage;
			}
			else
			{
				// For a new item, negative arguments take defaults: a count of 1 and 0 for
				// everything else.
				if( itemlevel < 0 )		itemlevel = 0;
				if( itemnum < 0 )		itemnum = 1;
				if( itemexp < 0 )		itemexp = 0;
				if( masterflg < 0 )		masterflg = 0;
				if( itemGage < 0 )		itemGage = 0;
				info = new GoeInventoryInfo(itemid, itemlevel, itemnum, itemexp , masterflg, itemGage);
				// Only newly added items are flagged as new, and only they invalidate the
				// evolution cache. A levelled or mastered one also invalidates the master cache.
				info.SetItemNewFlg();
				InventoryInfoDict[itemid] = info;
				UpdateEvolutionItemList = true;
				if( itemlevel > 0 || masterflg == 1 )
					UpdateMasterItemList = true;
			}
		}
	}
	
	public void SetOtherCharacterStatus(GoeCharacterInfo cinfo)
	{
		int ns_atk = 0;
		int ns_def = 0;
		int ns_hp = 0;
		// Computes the stats of another character into cinfo. For an NPC job, the weapon,
		// master-item and double-up terms inside GetCharacterBaseStatus come from
		// GoeUserStatusManager's inventory, not from cinfo.
		bool isTransmigrationWeapon = GoeGenericFunction.Instance.CheckTransmigrationItem( cinfo.weaponItemId );
		GetCharacterBaseStatus( cinfo.charaJob, cinfo.charaLevel, out ns_atk, out ns_def, out ns_hp, isTransmigrationWeapon );
		int weaponPower = GetItemPower(cinfo.weaponItemId);//武器の威力
		int accePower = GetItemPower(cinfo.acceItemId);//アクセサリー威力

		cinfo.charaAtk = ns_atk + weaponPower;
		cinfo.charaDef = ns_def;
		cinfo.charaHp = ns_hp + accePower;
	}
	
	//ログインしたPlayerのCHARA情報生成
	public void SetPlayerDeckCharacterStatus( GoeCharacterInfo cinfo )
	{
		// Uses the supporter already equipped on cinfo.
		SetPlayerDeckCharacterStatus( cinfo, cinfo.supporterItemId );
	}
	
	//ログインしたPlayerのCHARA情報生成
	public void SetPlayerDeckCharacterStatus( GoeCharacterInfo cinfo, int _supID )
	{
		int ns_atk = 0;
		int ns_def = 0;
		int ns_hp = 0;
		bool isTransmigrationWeapon = GoeGenericFunction.Instance.CheckTransmigrationItem( cinfo.weaponItemId );
		// Base stats use job 0, the player row. Master bonuses from the whole cache are then added
		// per category: weapon categories give atk, 97 gives hp, and 98 and princess accessories
		// give both.
		GetCharacterBaseStatus( 0, cinfo.charaLevel, out ns_atk, out ns_def, out ns_hp, isTransmigrationWeapon );
		int weaponPower = GetItemPower(cinfo.weaponItemId);
		int accePower = GetItemPower(cinfo.acceItemId);

		SortedDictionary<int, List<GoeItemSortClass>> allItemList = GetAllMasterItemList();
		foreach( var _item in allItemList )
		{
			if( GoeGenericFunction.Instance.WeaponCategoryCheck( _item.Key ) )
			{
				ns_atk += GetTotalMaxBonusValueFromList( _item.Value, true );
			}
			else if( _item.Key == 97 )
			{
				ns_hp += GetTotalMaxBonusValueFromList( _item.Value, false );
			}
			else if( _item.Key == 98 )
			{
				ns_atk += GetTotalMaxBonusValueFromList( _item.Value, true );
				ns_hp += GetTotalMaxBonusValueFromList( _item.Value, false );
			}
			else if( GoeGenericFunction.Instance.CheckPrinncessAccseCategory( _item.Key ) )
			{
				ns_atk += GetTotalMaxBonusValueFromList( _item.Value, true );
				ns_hp += GetTotalMaxBonusValueFromList( _item.Value, false );
			}
		}
		
		// サポーターの倍化、パワーアップ、ナチュラルヘルス追加
		int plusAtk=0;
		int plusHp=0;

		int tempSupID = _supID;
		// A non-zero _supID must be in the inventory, because its level is read from the returned
		// info without a null check. A supporter id of 0 adds nothing.
		if( tempSupID != 0 )
		{
			GoeInventoryInfo tempSupInfo = GoeUserStatusManager.Instance.GetItemInfo(tempSupID);//アイテム取得
			plusAtk = GoeGenericFunction.Instance.GetSupporterPlusParam(tempSupID, tempSupInfo.itemLevel, true, true);
			plusHp = GoeGenericFunction.Instance.GetSupporterPlusParam(tempSupID, tempSupInfo.itemLevel, false, true);
		}

		cinfo.charaAtk = ns_atk + weaponPower + plusAtk;
		cinfo.charaDef = ns_def;
		cinfo.charaHp  = ns_hp + accePower + plusHp;
	}

	#endregion
	#region TutorialsData
	public void SetTutorialsListAll(string list)
	{
		// Parses a hex string into a 32-bit mask, so "1F" sets bits 0–4. Eight digits starting at
		// 8 or above give a negative int, and non-hex text throws FormatException. Nothing is
		// persisted here.
		int bits = System.Convert.ToInt32(list, 16);
		TutorialsList = bits;
	}
	public void SetTutorialsList(int index)
	{
		if(index < 0)	return;
		// index & 31 wraps larger indices, so index 33 sets bit 1. C# also masks int shift counts
		// to 5 bits, so the unmasked read in GetTutorialsList agrees with this.
		TutorialsList |= (1 << (index&31));
	}
	public int GetTutorialsList()
	{
		return TutorialsList;
	}

	public int GetTutorialsList(NorvaLix.TutorialsType2 type)
	{
		int index = (int)type;
		if(index < 0)	return 0;
		// Returns 1 when the tutorial's bit is set and 0 otherwise, including for negative enum
		// values.
		bool flg = ((TutorialsList & (1 << index)) != 0);
		if(flg)
		{
			return 1;
		}
		return 0;
	}

	#endregion
	#region LocalNews
	public void SetLastNewsID(int id)
	{
		LastNewsID = id;
		// Persisted per slot and saved immediately.
		PlayerPrefs.SetInt("LastNewsID" + SelectSlot.ToString(), LastNewsID);
		PlayerPrefs.Save();
	}
	
	public int GetLastNewsID()
	{
		return LastNewsID;
	}
	
	public void DeleteLastNewsID()
	{
		// The key is deleted and then rewritten as 0, so after a reset it still exists with value
		// 0.
		PlayerPrefs.DeleteKey("LastNewsID" + SelectSlot.ToString());
		PlayerPrefs.SetInt("LastNewsID" + SelectSlot.ToString(), 0);
		PlayerPrefs.Save();
		LastNewsID = 0;
	}
	
	public void SetOldNewsID(int id)
	{
		// Memory only; this value is not persisted.
		OldNewsID = id;
	}
	
	public int GetoldNewsID()
	{
		return OldNewsID;
	}
	#endregion
	#region AddFriendData
	public void SetFriendPassCode(string friendPassCode)
	{
		FriendPassCode = friendPassCode;
		// Written encrypted per slot and flushed immediately; DeleteFriendPassCode below deletes
		// the key without flushing.
		GoeCryptPlayerPrefs.Instance.SetStringCrypt("FriendPassCode" + SelectSlot.ToString(), FriendPassCode);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public string GetFriendPassCode()
	{
		return FriendPassCode;
	}
	
	public void DeleteFriendPassCode()
	{
		FriendPassCode = string.Empty;
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt("FriendPassCode" + SelectSlot.ToString());
	}
	
	public void SetGetQuestID()
	{
		GetQuestID = 1;
		// Always stores 1; no method in this class sets it back to 0.
		PlayerPrefs.SetInt("GetQuestID" + SelectSlot.ToString(), GetQuestID);
		PlayerPrefs.Save();
	}
	
	public void SetTempFriendPassCode(string friendPassCode)
	{
		// Kept in memory only, unlike FriendPassCode.
		TempFriendPassCode = friendPassCode;
	}
	
	public string GetTempFriendPassCode()
	{
		return TempFriendPassCode;
	}


	public void SetTotalFriendRequstCount( int num )
	{
		TotalFriendRequstCount = num;
	}
	
	public int GetTotalFriendRequstCount()
	{
		return TotalFriendRequstCount;
	}

	public void DeleteTotalFriendRequstCount()
	{
		// Deletes the key and resets memory, with no PlayerPrefs.Save.
		PlayerPrefs.DeleteKey("TotalFriendRequstCount" + SelectSlot.ToString());
		TotalFriendRequstCount = 0;
	}


	public void DeleteFriendCode()
	{
		FriendCode = 0;
		// Persists 0 rather than deleting the key. GetFriendCode treats 0 as unloaded and simply
		// reads that 0 back.
		PlayerPrefs.SetInt("FriendCode" + SelectSlot.ToString(), FriendCode);
	}
	#endregion



	public void DeleteTechnicalBattleOoenNotice()
	{
		// Each Delete* below removes the per-slot PlayerPrefs key and clears the matching
		// in-memory list, without calling PlayerPrefs.Save.
		PlayerPrefs.DeleteKey("TechnicalBattleOoenNotice" + SelectSlot.ToString());
		TechnicalBattleOoenNotice.Clear();
	}

	public void DeleteUltimateBattleOoenNotice()
	{
		PlayerPrefs.DeleteKey("UltimateBattleOoenNotice" + SelectSlot.ToString());
		UltimateBattleOoenNotice.Clear();
	}


	public void DeleteTrnasJobEffect()
	{
		PlayerPrefs.DeleteKey("PlayerTransmigrationEffectList" + SelectSlot.ToString());
		PlayerTransmigrationEffectList.Clear();

		PlayerPrefs.DeleteKey("MemberTransmigrationEffectList" + SelectSlot.ToString());
		MemberTransmigrationEffectList.Clear();
	}


	public void DeleteCasinoInfo()
	{
		// Casino data is owned by GoeDynamicStatusManager's casinoInfo; this only passes the
		// current slot along.
		GoeDynamicStatusManager.Instance.casinoInfo.Delete( SelectSlot );
		GoeDynamicStatusManager.Instance.casinoInfo.DeleteMini( SelectSlot );
	}


	public void DeleteWorldMapHelp()
	{
		// Removes two per-slot keys with no in-memory counterpart in this class.
		PlayerPrefs.DeleteKey( "wmebih" + SelectSlot.ToString() );
		PlayerPrefs.DeleteKey( "srh" + SelectSlot.ToString() );
	}


	public void DeleteCheckNewAchievementList()
	{
		PlayerPrefs.DeleteKey("CheckNewAchievementList" + SelectSlot.ToString());
		CheckNewAchievementList.Clear();
	}


	public void DeleateTreasureChallengeData() {
		// These entries are overwritten with empty values or 0 rather than deleted, and then
		// flushed.
		GoeCryptPlayerPrefs.Instance.SetStringCrypt("ltotcnot" + SelectSlot.ToString(),string.Empty);
		GoeCryptPlayerPrefs.Instance.SetStringCrypt("nutcnot" + SelectSlot.ToString(), string.Empty);
		GoeCryptPlayerPrefs.Instance.SetIntCrypt("ltotcoaid" + SelectSlot.ToString(), 0);
		GoeCryptPlayerPrefs.Instance.Flash();
	}


	public void DeleateSelectStageIDRank()
	{
		// Removes the saved ChallengedStageIDList but not the in-memory list. It also blanks the
		// encrypted key that SetTapRankofTheStageList writes, while its in-memory Hashtable is
		// left as it is.
		PlayerPrefs.DeleteKey("ChallengedStageIDList" + SelectSlot.ToString());
		GoeCryptPlayerPrefs.Instance.SetString("trotsl" + SelectSlot.ToString(), string.Empty);
	}


	/*
	 * ワールドマップをタップした回数
	 * */
	public void SetTapMoreNum()
	{
		TapMoreNum++;
		// The tap count uses a key with no slot suffix, so every slot shares it.
		PlayerPrefs.SetInt("TapMoreNum", TapMoreNum);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public void ResetTapMoreNum()
	{
		TapMoreNum = 0;
		PlayerPrefs.SetInt("TapMoreNum", TapMoreNum);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public int GetTapMoreNum()
	{
		return TapMoreNum;
	}
	
	
	/*
	 * タイトルバナーのタップされたバナーのIDをローカルに保存
	 * */
	public void SetTapTitleBannerNum(int id, int type)
	{
		// Type 0 selects the H list and any other type the V list. Ids are appended without a
		// duplicate check, and the whole chosen list is rewritten under a key that all slots
		// share.
		if(type == 0)
		{
			TapTitleBannerNum_H.Add( id );
		}
		else
		{
			TapTitleBannerNum_V.Add( id );
		}
		
		if(type == 0)
		{
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(TapTitleBannerNum_H);
			PlayerPrefsX.SetIntArray( "TapTitleBannerNum_H", listarr);
		}
		else
		{
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(TapTitleBannerNum_V);
			PlayerPrefsX.SetIntArray( "TapTitleBannerNum_V", listarr);
		}
		
		PlayerPrefs.Save();
	}
	
	
	
	public void ResetTapTitleBannerNum()
	{
		TapTitleBannerNum_H.Clear();
		// After a reset each list holds a single -1 instead of being empty, so the stored array
		// always has one entry.
		TapTitleBannerNum_H.Add( - 1 );
		TapTitleBannerNum_V.Clear();
		TapTitleBannerNum_V.Add( - 1 );
		
		int[] listarr_H = GoeGenericFunction.Instance.SetDataListForInt( TapTitleBannerNum_H );
		PlayerPrefsX.SetIntArray( "TapTitleBannerNum_H", listarr_H);
		
		int[] listarr_V = GoeGenericFunction.Instance.SetDataListForInt( TapTitleBannerNum_V );
		PlayerPrefsX.SetIntArray( "TapTitleBannerNum_V", listarr_V);
		
		PlayerPrefs.Save();
	}
	
	public ArrayList GetTapTitleBannerNum(int type)
	{
		// Type 0 returns the H list; every other value returns V.
		if(type == 0)
		{
			return TapTitleBannerNum_H;
		}
		return TapTitleBannerNum_V;
	}
	
	
	/*
	 * バトルページのタップされたバナーのIDをローカルに保存
	 * */
	public void SetTapBattleBannerNum(int id, int type)
	{
		// Follows the same H/V rule and rewrite-on-every-add behaviour as the title-banner taps.
		if(type == 0)
		{
			TapBattleBannerNum_H.Add( id );
		}
		else
		{
			TapBattleBannerNum_V.Add( id );
		}
		
		if(type == 0)
		{
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt( TapBattleBannerNum_H );
			PlayerPrefsX.SetIntArray( "TapBattleBannerNum_H", listarr);
		}
		else
		{
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt( TapBattleBannerNum_V );
			PlayerPrefsX.SetIntArray( "TapBattleBannerNum_V", listarr);
		}
		
		PlayerPrefs.Save();
	}
	
	

	public void ResetTapBattleBannerNum()
	{
		TapBattleBannerNum_H.Clear();
		TapBattleBannerNum_H.Add( - 1 );
		TapBattleBannerNum_V.Clear();
		TapBattleBannerNum_V.Add( - 1 );
		
		int[] listarr_H = GoeGenericFunction.Instance.SetDataListForInt( TapBattleBannerNum_H );
		PlayerPrefsX.SetIntArray( "TapBattleBannerNum_H", listarr_H);
		
		int[] listarr_V = GoeGenericFunction.Instance.SetDataListForInt( TapBattleBannerNum_V );
		PlayerPrefsX.SetIntArray( "TapBattleBannerNum_V", listarr_V);
		
		PlayerPrefs.Save();
	}
	
	public ArrayList GetTapBattleBannerNum(int type)
	{
		if(type == 0)
		{
			return TapBattleBannerNum_H;
		}
		return TapBattleBannerNum_V;
	}
	
	
	/*
	 * SNSへの招待回数をカウント
	 * */
	public void SetSNSInviteNum()
	{
		SNSInviteNum++;
		// Incremented, encrypted per slot and flushed on every call.
		GoeCryptPlayerPrefs.Instance.SetIntCrypt("SNSInviteNum" + SelectSlot.ToString(), SNSInviteNum);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public void ResetSNSInviteNum()
	{
		SNSInviteNum = 0;
		GoeCryptPlayerPrefs.Instance.SetIntCrypt("SNSInviteNum" + SelectSlot.ToString(), SNSInviteNum);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public int GetSNSInviteNum()
	{
		return SNSInviteNum;
	}
	
	
	/*
	 * ツイッターへの投稿回数をチェック
	 * */
	public void SetPostTwitterQuestID( ArrayList list )
	{
		// Replaces the list reference; the Add method below deduplicates. Neither persists
		// anything.
		PostTwitterQuestID = list;
	}
	
	public void AddPostTwitterQuestID( int id )
	{
		if( PostTwitterQuestID.IndexOf( id ) == -1 )
		{
			PostTwitterQuestID.Add( id );
		}
	}
	
	public ArrayList GetPostTwitterQuestID()
	{
		return PostTwitterQuestID;
	}
	
	
	/*
	 * フェイスブックへの投稿回数をチェック
	 * */
	public void SetPostFaceBookQuestID( ArrayList list )
	{
		PostFaceBookQuestID = list;
	}
	
	public void AddPostFaceBookQuestID( int id )
	{
		if( PostFaceBookQuestID.IndexOf( id ) == -1 )
		{
			PostFaceBookQuestID.Add( id );
		}
	}
	
	public ArrayList GetPostFaceBookQuestID()
	{
		return PostFaceBookQuestID;
	}
	
	
	/*
	 * レビューをした時のフラグをセットする処理
	 * */
	public void SetPreReviewed()
	{
		// Written only on the first call; afterwards the stored 1 stays.
		if( PreReviewed == 0 )
		{
			PreReviewed = 1;
			PlayerPrefs.SetInt( "PreReviewed" + SelectSlot.ToString(), PreReviewed );
			PlayerPrefs.Save();
		}
	}
	
	public int GetPreReviewed()
	{
		return PreReviewed;
	}

	public void DeletePreReviewed()
	{
		PlayerPrefs.DeleteKey( "PreReviewed" + SelectSlot.ToString() );
		PreReviewed = 0;
	}
	
	
	public void SetReLoginVersion( int _ver )
	{
		ReLoginVersion = _ver;
		// Stored under a key with no slot suffix, so it applies to all slots.
		PlayerPrefs.SetInt("ReLoginVersion", ReLoginVersion);
		PlayerPrefs.Save();
	}
	
	public int GetReLoginVersion()
	{
		return ReLoginVersion;
	}
	
	public void SetTutorialsBonusEffect()
	{
		// A one-time flag: it is set to 1 and saved the first time, and later calls do nothing.
		if(TutorialsBonusEffect == 0)
		{
			TutorialsBonusEffect = 1;
			PlayerPrefs.SetInt("TutorialsBonusEffect"  + SelectSlot.ToString (), TutorialsBonusEffect);
			PlayerPrefs.Save();
		}
	}

	public int GetTutorialsBonusEffect()
	{
		return TutorialsBonusEffect;
	}


	public void DeleteTutorialsBonusEffect()
	{
		PlayerPrefs.DeleteKey( "TutorialsBonusEffect"+SelectSlot.ToString() );
		TutorialsBonusEffect = 0;
	}

	public void DeleteNewQuestIDList() {
		// Appending the int SelectSlot to the string key gives the same text as the ToString()
		// used elsewhere.
		PlayerPrefs.DeleteKey( GoeQuestAchievementManagerParamater.NewQuestIDList + SelectSlot );
	}
	
	public void SetFinishCheckPush( int flg )
	{
		FinishCheckPush = flg;
		PlayerPrefs.SetInt("FinishCheckPush" + SelectSlot.ToString(), FinishCheckPush);
		PlayerPrefs.Save();
	}
	
	public int GetFinishCheckPush()
	{
		return FinishCheckPush;
	}
	
	
	public void SetFinishGcmInit( bool flg )
	{
		// Kept in memory only, so it starts over each time this object is created.
		FinishGcmInit = flg;
	}
	
	public bool GetFinishGcmInit()
	{
		return FinishGcmInit;
	}

	/*
	 * 挑戦型バトルお知らせ済み
	 * */
	public void SetTechnicalBattleOoenNotice(int _id)
	{
		// Duplicates are skipped. A new id rewrites the whole per-slot array and saves it.
		if(TechnicalBattleOoenNotice.IndexOf(_id) == -1)
		{
			TechnicalBattleOoenNotice.Add(_id);

			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(TechnicalBattleOoenNotice);
			PlayerPrefsX.SetIntArray( "TechnicalBattleOoenNotice"+ SelectSlot.ToString (), listarr);
			PlayerPrefs.Save();
		}
	}

	public ArrayList GetTechnicalBattleOoenNotice()
	{
		return TechnicalBattleOoenNotice;
	}

	public bool GetTechnicalBattleOoenNotice(int _id)
	{
		if(TechnicalBattleOoenNotice == null || TechnicalBattleOoenNotice.Count <= 0)
		{
			return false;
		}
		
		if(TechnicalBattleOoenNotice.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/*
	 * 究極挑戦型バトル開放済み
	 * */
	public void SetUltimateBattleOoenNotice(int _id)
	{
		if(UltimateBattleOoenNotice.IndexOf(_id) == -1)
		{
			UltimateBattleOoenNotice.Add(_id);
			
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(UltimateBattleOoenNotice);
			PlayerPrefsX.SetIntArray( "UltimateBattleOoenNotice"+ SelectSlot.ToString (), listarr);
			PlayerPrefs.Save();
		}
	}
	
	public ArrayList GetUltimateBattleOoenNotice()
	{
		return UltimateBattleOoenNotice;
	}
	
	public bool GetUltimateBattleOoenNotice(int _id)
	{
		if(UltimateBattleOoenNotice == null || UltimateBattleOoenNotice.Count <= 0)
		{
			return false;
		}
		
		if(UltimateBattleOoenNotice.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	
	
	//バナーの新規追加確認用IDを記録
	public void SetNewBannerID(int ID)
	{
		NewBannerID = ID;
		// NewBannerID uses a key with no slot suffix.
		PlayerPrefs.SetInt("NewBannerID", NewBannerID);
		PlayerPrefs.Save();
	}
	
	public int GetNewBannerID()
	{
		return NewBannerID;
	}
	
	public bool AllViewedCharacterHelpPreView()
	{
		ArrayList _charaMovieData = GoeDynamicStatusManager.Instance.CharacterMovieList;
		// A missing or empty movie list is logged as an error and treated as "all viewed".
		if( null == _charaMovieData || _charaMovieData.Count <= 0 )
		{
			GoeLogManager.Instance.LogError( "ItemDataError" );
			return true;
		}
		for(int loop=0 ; loop<_charaMovieData.Count; loop++)
		{
			Hashtable characterMovieQue = (Hashtable)_charaMovieData[loop];
			if( null == characterMovieQue )
			{
				continue;
			}
			
			// Entries with enable_flg 0 are skipped; an entry without that key counts as enabled.
			if(characterMovieQue.ContainsKey("enable_flg"))
			{
				if((int)characterMovieQue["enable_flg"] == 0)
				{
					continue;
				}
			}
			
			int movieId = (int)characterMovieQue[ "id" ];
			// The view flag key puts the slot first, unlike most keys here. It returns false at
			// the first enabled movie whose flag is still 0. Each entry must carry an int "id".
			if( PlayerPrefs.GetInt( GoeUserStatusManager.Instance.SelectSlot.ToString() + "CharacterHelp" + movieId.ToString(), 0) == 0 )
			{
				return false;
			}

		}
		
		return true;
	}
	
	
	/*
	 * キャラクター一覧のソートタイプを保存
	 * */
	public void SetSortHelperType(int type)
	{
		SortHelperType = type;
		// Saved per slot immediately.
		PlayerPrefs.SetInt("SortHelperType"  + SelectSlot.ToString (), SortHelperType);
		PlayerPrefs.Save();
	}

	public void SetSortFrendType(int type)
	{
		SortFrendType = type;
		PlayerPrefs.SetInt("SortFrendType"  + SelectSlot.ToString (), SortFrendType);
		PlayerPrefs.Save();
	}

	#region キャンペーンパック
	
	public void SetItemUpgradeCampaignIconFlg(int num)
	{
		ItemUpgradeCampaignIconFlg = num;
		// The campaign icon flags are written per slot without PlayerPrefs.Save.
		PlayerPrefs.SetInt("ItemUpgradeCampaignIconFlg" + SelectSlot.ToString(), ItemUpgradeCampaignIconFlg);
	}
	
	public int GetItemUpgradeCampaignIconFlg()
	{
		return ItemUpgradeCampaignIconFlg;
	}
	
	public void SetSkillUpgradeCampaignIconFlg(int num)
	{
		SkillUpgradeCampaignIconFlg = num;
		PlayerPrefs.SetInt("SkillUpgradeCampaignIconFlg" + SelectSlot.ToString(), SkillUpgradeCampaignIconFlg);
	}
	
	public int GetSkillUpgradeCampaignIconFlg()
	{
		return SkillUpgradeCampaignIconFlg;
	}
	
	public void SetMemberUpgradeCampaignIconFlg(int num)
	{
		MemberUpgradeCampaignIconFlg = num;
		PlayerPrefs.SetInt("MemberUpgradeCampaignIconFlg" + SelectSlot.ToString(), MemberUpgradeCampaignIconFlg);
	}
	
	public int GetMemberUpgradeCampaignIconFlg()
	{
		return MemberUpgradeCampaignIconFlg;
	}

	public void SetPetUpgradeCampaignIconFlg(int num)
	{
		PetUpgradeCampaignIconFlg = num;
		PlayerPrefs.SetInt("PetUpgradeCampaignIconFlg" + SelectSlot.ToString(), PetUpgradeCampaignIconFlg);
	}
	
	public int GetPetUpgradeCampaignIconFlg()
	{
		return PetUpgradeCampaignIconFlg;
	}
	
	public void SetSlotEventCampaignIconFlg(int num)
	{
		SlotEventCampaignIconFlg = num;
		PlayerPrefs.SetInt("SlotEventCampaignIconFlg" + SelectSlot.ToString(), SlotEventCampaignIconFlg);
	}
	
	public void SetisBuyCampaignID(int id)
	{
		// Switching to a different campaign id first resets FirstBillingCampaignInfo to 0, which
		// saves, before the new id is stored and flushed.
		if(isBuyCampaignID != id)
		{
			SetFirstBillingCampaignInfo(0);
		}
		isBuyCampaignID = id;
		GoeCryptPlayerPrefs.Instance.SetInt("isBuyCampaignID" + SelectSlot.ToString(), isBuyCampaignID);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	//product_idがリストに存在しない場合はリストに追加、idをリストに追加（シンクロチケット購入）
	public void SetisBuyCampaignProductID(string product_id, int id)
	{
		// The two lists are deduplicated separately, then both are rewritten encrypted and flushed
		// together.
		if(isBuyCampaignProductID.IndexOf(product_id) == -1)
		{
			isBuyCampaignProductID.Add(product_id);
		}
		
		if(StockBuyCampaignID.IndexOf(id) == -1)
		{
			StockBuyCampaignID.Add(id);
		}
		
		string[] listarr = GoeGenericFunction.Instance.SetDataListForString(isBuyCampaignProductID);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("isBuyCampaignProductID"+ SelectSlot.ToString(),listarr);
		
		int[] arrID = GoeGenericFunction.Instance.SetDataListForInt(StockBuyCampaignID);
		GoeCryptPlayerPrefs.Instance.SetIntArrayCrypt("StockBuyCampaignID"+ SelectSlot.ToString(),arrID);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public void RemoveisBuyCampaignProductID( string product_id)
	{
		// The index of product_id in one list is also used to remove from StockBuyCampaignID, so
		// both lists must hold their matching entries at the same positions.
		int tempIndex = isBuyCampaignProductID.IndexOf(product_id);
		if(tempIndex != -1)
		{
			isBuyCampaignProductID.RemoveAt(tempIndex);
		}
		
		if(tempIndex != -1)
		{
			StockBuyCampaignID.RemoveAt(tempIndex);
		}
		
		string[] listarr = GoeGenericFunction.Instance.SetDataListForString(isBuyCampaignProductID);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("isBuyCampaignProductID"+ SelectSlot.ToString(),listarr);
		
		int[] arrID = GoeGenericFunction.Instance.SetDataListForInt(StockBuyCampaignID);
		GoeCryptPlayerPrefs.Instance.SetIntArrayCrypt("StockBuyCampaignID"+ SelectSlot.ToString(),arrID);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public ArrayList GetisBuyCampaignProductID()
	{
		return isBuyCampaignProductID;
	}
	
	public ArrayList GetStockBuyCampaignID()
	{
		return StockBuyCampaignID;
	}
	
	public int GetisBuyCampaignID()
	{
		return isBuyCampaignID;
	}
	
	
	
	public void SetAccountingCommunication( string product_id )
	{
		// The list is rewritten and flushed even when product_id was already present.
		if( AccountingCommunication.IndexOf( product_id ) == -1 )
		{
			AccountingCommunication.Add( product_id );
		}
		
		string[] listarr = GoeGenericFunction.Instance.SetDataListForString(AccountingCommunication);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("AccountingCommunication"+ SelectSlot.ToString(),listarr);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public void RemoveAccountingCommunication( string product_id )
	{
		int tempIndex = AccountingCommunication.IndexOf( product_id );
		if(tempIndex != -1)
		{
			AccountingCommunication.RemoveAt( tempIndex );
		}
		
		string[] listarr = GoeGenericFunction.Instance.SetDataListForString(AccountingCommunication);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("AccountingCommunication"+ SelectSlot.ToString(),listarr);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public ArrayList GetAccountingCommunication()
	{
		return AccountingCommunication;
	}
	
	public bool GetAccountingCommunication( string product_id )
	{
		if( AccountingCommunication.IndexOf( product_id ) == -1 )
		{
			return false;
		}
		return true;
	}
	
	
	//キャンペーンデータをリセットする（放置復帰等）
	public void ResetTicketCampainData()
	{
		// Clears the product-id and accounting lists and their stored copies. StockBuyCampaignID
		// is left as it is.
		isBuyCampaignProductID.Clear();
		AccountingCommunication.Clear();
		
		string[] listarr = GoeGenericFunction.Instance.SetDataListForString(isBuyCampaignProductID);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("isBuyCampaignProductID"+ SelectSlot.ToString(),listarr);
		
		string[] listarr2 = GoeGenericFunction.Instance.SetDataListForString(AccountingCommunication);
		GoeCryptPlayerPrefs.Instance.SetStringArrayCrypt("AccountingCommunication"+ SelectSlot.ToString(),listarr2);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public int GetSlotEventCampaignIconFlg()
	{
		return SlotEventCampaignIconFlg;
	}
	#endregion
	
	/// <summary>
	/// PlayerPrefs保存
	/// </summary>
	public void PlayerPrefsSave()
	{
		// The many setters that skip PlayerPrefs.Save rely on an explicit save such as this one.
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// 全パーティ中に対象ジョブがどれだけいるか確認する
	/// jobid	 : 0:勇者 1:武道家 2:魔法使い 3:僧侶 4:賢者 5:なし
	/// return	 : int 見つかった数
	/// </summary>
	public int CheckJobInParty(int jobid)
	{
		// A jobid of 0 or less counts as nothing. Otherwise it checks the player's own job plus
		// four partyNpcIds entries, so the result is between 0 and 5. partyNpcIds must have at
		// least four entries.
		if( jobid <= 0 )		return 0;
		int result = 0;
		if( GetJobID() == jobid ) result ++;
		for( int i=0; i<4; i++ )
		{
			if( CharaInfo.partyNpcIds[i] == jobid ) result ++;
		}
		return result;
	}	

	#region	装備中武器保持
	/*
	 * 装備中の武器のアイテムIDのリストをセットする
	 * */
	public void SetEquipItemIDList( int _id )
	{
		// Deduplicated, then the whole per-slot list is rewritten and saved.
		if( EquipItemIDList.IndexOf( _id ) == -1 )
		{
			EquipItemIDList.Add( _id );
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt( EquipItemIDList );
			PlayerPrefsX.SetIntArray( "EquipItemIDList"+ SelectSlot.ToString (), listarr);
			
			PlayerPrefs.Save();
		}
	}
	
	/*
	 * 装備中の武器のアイテムIDのリストをゲット
	 * */
	public ArrayList GetEquipItemIDList()
	{
		return EquipItemIDList;
	}
	
	/*
	 * 装備中の武器のアイテムIDがあるかチェックする
	 * */
	public bool GetEquipItemIDList( int _id )
	{
		if(EquipItemIDList == null || EquipItemIDList.Count <= 0){ return false; }
		
		if( EquipItemIDList.IndexOf( _id ) != -1 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion

	#region　ランクもらった際のクエストクリアをリセットする処理

	/*
	 * クエストをリセットするステージの保存に利用する
	 * */
	public void SetChallengedStageIDList( int _id )
	{
		// Uses the same dedupe-then-rewrite pattern; the list is cleared from prefs by
		// DeleateSelectStageIDRank.
		if( ChallengedStageIDList.IndexOf( _id ) == -1 )
		{
			ChallengedStageIDList.Add( _id );
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt( ChallengedStageIDList );
			PlayerPrefsX.SetIntArray( "ChallengedStageIDList"+ SelectSlot.ToString (), listarr);
			
			PlayerPrefs.Save();
		}
	}

	public bool GetChallengedStageIDList( int _id )
	{
		if(ChallengedStageIDList == null || ChallengedStageIDList.Count <= 0){ return false; }
		
		if( ChallengedStageIDList.IndexOf( _id ) != -1 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion
	
	#region FirstBillingCampaign
	public void SetFirstBillingCampaignInfo( int _id )
	{
		// Saved per slot immediately; SetisBuyCampaignID calls this with 0 whenever the campaign
		// id changes.
		FirstBillingCampaignInfo = _id;
		PlayerPrefs.SetInt("FirstBillingCampaignInfo" + SelectSlot.ToString(), FirstBillingCampaignInfo);
		PlayerPrefs.Save();
	}
	
	public int GetFirstBillingCampaignInfo()
	{
		return FirstBillingCampaignInfo;
	}
	
	#endregion
	
	#region PenaltyTime
	public void SetLimitStageTime(int used, int penalty)
	{
		// Both values are written per slot and saved together.
		LimitStageUsedTime = used;
		LimitSTagePenaltyTime = penalty;
		PlayerPrefs.SetInt("LimitStageUsedTime" + SelectSlot.ToString(), LimitStageUsedTime);
		PlayerPrefs.SetInt("LimitSTagePenaltyTime" + SelectSlot.ToString(), LimitSTagePenaltyTime);
		PlayerPrefs.Save();
	}
	
	public int GetLimitStageUsedTime()
	{
		return LimitStageUsedTime;
	}
	
	public int GetLimitSTagePenaltyTime()
	{
		return LimitSTagePenaltyTime;
	}
	#endregion
	
	//NPC武器ボーナスのための記述
	public void SetNPCWeaponInfo( Hashtable ht )
	{
		// npc_id is one-based, so npc_id 3 writes NPCWeaponInfo[2], and ids below 1 are ignored.
		// The Hashtable must hold both values as boxed ints.
		int _id = (int)ht["npc_id"];
		if(_id >= 1 )
		{
			NPCWeaponInfo[_id-1].Weapon		= (int)ht["npc_weapon"];
		}
		
	}

	public void SetNPCWeaponInfo( int job, int id )
	{
		if(job >= 1 )
		{
			// Same one-based mapping as the Hashtable overload, taking the job and weapon id
			// directly.
			NPCWeaponInfo[job-1].Weapon		= id;
		}		
	}

	public GoeNPCWeaponClass.NPCWeaponStr GetNPCWeaponInfo( int id )
	{
		// Evolved job ids are first mapped to their normal job, then read one-based. Ids of 0 or
		// less return null, which GetCharacterBaseStatus and SetCollabpCharaPowerUpRatio check
		// for.
		if( GoeGenericFunction.Instance.IsEvolvedJob( id ) )	id = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(id);

		if(id >= 1 )
		{
			return NPCWeaponInfo[id-1];
		}
		else
		{
			return null;
		}
	}

	//実績クリアリスト
	public void SetClearAchievementList( ArrayList arr )
	{
		// Rebuilds the list from the ArrayList without duplicates and sorts it ascending. Elements
		// must be boxed ints.
		ClearAchievementList.Clear();
		for( int i=0; i<arr.Count; i++ )
		{
			if(ClearAchievementList.IndexOf((int)arr[i]) == -1)
			{
				ClearAchievementList.Add( (int)arr[i] );
			}
		}
		ClearAchievementList.Sort();
	}

	public void SetClearAchievementList( List<int> list )
	{
		// Adopts the caller's list, which is then sorted in place with duplicates kept. The Clear
		// empties the previous list object, so any other holder of that object sees it empty.
		ClearAchievementList.Clear();
		ClearAchievementList = list;
		ClearAchievementList.Sort();
	}

	public void SetClearAchievementList( int id )
	{
		// Appends without a duplicate check and re-sorts the whole list.
		ClearAchievementList.Add( id );
		ClearAchievementList.Sort();
	}

	public void AddClearAchievementList( List<int> list )
	{
		// Appends every id, duplicates included, then sorts once.
		for( int i=0; i<list.Count; i++ )
		{
			ClearAchievementList.Add( list[i] );
		}
		ClearAchievementList.Sort();
	}
	
	public List<int> GetClearAchievementList()
	{
		return ClearAchievementList;
	}

	public bool GetClearAchievementList( int id )
	{
		int index = ClearAchievementList.IndexOf( id );

		if( index == -1 )
		{
			return false;
		}

		return true;
	}
	
	//Suffix取得
	public string GetPreviewSuffix(int jobId, int equipItemId)
	{
		// Job 5 has no suffix; every other job is resolved by NorvaLixManager.
		if(jobId == 5)
			return string.Empty;
		return NorvaLixManager.Instance.GetSpecialSkillType(jobId, equipItemId);
	}

	//サポーターの最大所持数設定取得
	public void SetMaxSupporterInventoryNum(int num)
	{
		// Kept in memory only.
		MaxSupporterInventoryNum = num;
	}

	public int GetMaxSupporterInventoryNum()
	{
		return MaxSupporterInventoryNum;
	}

	//実績の新着状況
	public void SetCheckNewAchievementList( int _id )
	{
		// Deduplicated, then the per-slot array is rewritten and saved.
		if(CheckNewAchievementList.IndexOf(_id) == -1)
		{
			CheckNewAchievementList.Add(_id);
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(CheckNewAchievementList);
			PlayerPrefsX.SetIntArray( "CheckNewAchievementList"+ SelectSlot.ToString (), listarr);
			PlayerPrefs.Save();
		}
	}
	
	public ArrayList GetCheckNewAchievementList()
	{
		return CheckNewAchievementList;
	}
	
	public bool GetCheckNewAchievementList( int _id )
	{
		if(CheckNewAchievementList == null || CheckNewAchievementList.Count <= 0)
		{
			return false;
		}
		
		if(CheckNewAchievementList.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/*
	 * ローカルプッシュ通知によるログインボーナスの抽選済みIDを保持する
	 * */
	public void SetLoginBonusNotificationID(int type, string _id)
	{
		// Types 0–3 pick one of four deduplicated lists, and any other type is ignored. The keys
		// have no slot suffix, so all slots share these lists.
		if(type == 0)
		{
			if(LoginBonusNotificationIDPremium.IndexOf(_id) == -1)
			{
				LoginBonusNotificationIDPremium.Add(_id);

				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(LoginBonusNotificationIDPremium);
				PlayerPrefsX.SetStringArray( "LoginBonusNotificationIDPremium",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 1)
		{
			if(LoginBonusNotificationIDChallenge.IndexOf(_id) == -1)
			{
				LoginBonusNotificationIDChallenge.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(LoginBonusNotificationIDChallenge);
				PlayerPrefsX.SetStringArray( "LoginBonusNotificationIDChallenge",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 2)
		{
			if(LoginBonusNotificationIDUpgrade.IndexOf(_id) == -1)
			{
				LoginBonusNotificationIDUpgrade.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(LoginBonusNotificationIDUpgrade);
				PlayerPrefsX.SetStringArray( "LoginBonusNotificationIDUpgrade",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 3)
		{
			if(LoginBonusNotificationIDSpporter.IndexOf(_id) == -1)
			{
				LoginBonusNotificationIDSpporter.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(LoginBonusNotificationIDSpporter);
				PlayerPrefsX.SetStringArray( "LoginBonusNotificationIDSpporter",  listarr);
				PlayerPrefs.Save();
			}
		}
	}
	
	public ArrayList GetLoginBonusNotificationID( int type )
	{
		// An unknown type falls back to the premium list rather than returning null.
		if(type == 0)
			return LoginBonusNotificationIDPremium;
		else if(type == 1)
			return LoginBonusNotificationIDChallenge;
		else if(type == 2)
			return LoginBonusNotificationIDUpgrade;
		else if(type == 3)
			return LoginBonusNotificationIDSpporter;
		
		return LoginBonusNotificationIDPremium;
	}

	public void ClearLoginBonusNotificationID( int type )
	{
		// The stored key is overwritten with an empty string through PlayerPrefs.SetString, not
		// removed. Unknown types change nothing except the final save.
		if(type == 0)
		{
			LoginBonusNotificationIDPremium.Clear();
			PlayerPrefs.SetString("LoginBonusNotificationIDPremium", string.Empty);
		}
		else if(type == 1)
		{
			LoginBonusNotificationIDChallenge.Clear();
			PlayerPrefs.SetString("LoginBonusNotificationIDChallenge", string.Empty);
		}
		else if(type == 2)
		{
			LoginBonusNotificationIDUpgrade.Clear();
			PlayerPrefs.SetString("LoginBonusNotificationIDUpgrade", string.Empty);
		}
		else if(type == 3)
		{
			LoginBonusNotificationIDSpporter.Clear();
			PlayerPrefs.SetString("LoginBonusNotificationIDSpporter", string.Empty);
		}
		
		PlayerPrefs.Save();
	}

	public bool GetLoginBonusNotificationID( int type, string _id )
	{
		if(type == 0)
		{
			// A missing or empty list answers false; any type outside 0–3 also returns false.
			if(LoginBonusNotificationIDPremium == null || LoginBonusNotificationIDPremium.Count <= 0){ return false; }
			
			if( LoginBonusNotificationIDPremium.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 1)
		{
			if(LoginBonusNotificationIDChallenge == null || LoginBonusNotificationIDChallenge.Count <= 0){ return false; }
			
			if( LoginBonusNotificationIDChallenge.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 2)
		{
			if(LoginBonusNotificationIDUpgrade == null || LoginBonusNotificationIDUpgrade.Count <= 0){ return false; }
			
			if( LoginBonusNotificationIDUpgrade.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		if(type == 3)
		{
			if(LoginBonusNotificationIDSpporter == null || LoginBonusNotificationIDSpporter.Count <= 0){ return false; }
			
			if( LoginBonusNotificationIDSpporter.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		return false;
	}
	
	
	/*
	 * 復帰プッシュの通知済みIDを保持する
	 * */
	public void SetAutoCamBackNotificationID(string _id)
	{
		GoeCryptPlayerPrefs.Instance.SetString("AutoCamBackNotificationID", _id);
	}
	
	public string GetAutoCamBackNotificationID()
	{
		return AutoCamBackNotificationID;
	}

	public void ClearAutoCamBackNotificationID()
	{
		AutoCamBackNotificationID = string.Empty;
		PlayerPrefs.SetString("AutoCamBackNotificationID", string.Empty);
		PlayerPrefs.Save();
	}


	/*
	 * フリーワードプッシュの通知済みIDを保持する
	 * */
	public void SetFreeWordNotificationID(string _id)
	{
		// Deduplicated; the whole list is rewritten under a key shared across slots and saved.
		if(FreeWordNotificationID.IndexOf(_id) == -1)
		{
			FreeWordNotificationID.Add(_id);

			string[] listarr = GoeGenericFunction.Instance.SetDataListForString(FreeWordNotificationID);
			PlayerPrefsX.SetStringArray( "FreeWordNotificationID",  listarr);
			PlayerPrefs.Save();
		}
	}
	
	public ArrayList GetFreeWordNotificationID()
	{
		return FreeWordNotificationID;
	}
	
	public bool GetFreeWordNotificationID(string _id)
	{
		if(FreeWordNotificationID == null || FreeWordNotificationID.Count <= 0){ return false; }
		
		if( FreeWordNotificationID.IndexOf( _id ) != -1 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	
	/*
	 * イベントステージ開催通知の通知済みIDを保持する
	 * */
	public void SetEventStageNotificationID(string _id, int type)
	{
		// Types 0–5 each select their own deduplicated list and slot-independent key; any other
		// type is ignored.
		if(type == 0)
		{
			if(TreasureBoxAttackNotificationID.IndexOf(_id) == -1)
			{
				TreasureBoxAttackNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(TreasureBoxAttackNotificationID);
				PlayerPrefsX.SetStringArray( "TreasureBoxAttackNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 1)
		{
			if(NightMareHalloweenNotificationID.IndexOf(_id) == -1)
			{
				NightMareHalloweenNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(NightMareHalloweenNotificationID);
				PlayerPrefsX.SetStringArray( "NightMareHalloweenNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 2)
		{
			if(TreasureHouseNotificationID.IndexOf(_id) == -1)
			{
				TreasureHouseNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(TreasureHouseNotificationID);
				PlayerPrefsX.SetStringArray( "TreasureHouseNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 3)
		{
			if(IceLandNotificationID.IndexOf(_id) == -1)
			{
				IceLandNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(IceLandNotificationID);
				PlayerPrefsX.SetStringArray( "IceLandNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 4)
		{
			if(PurpleFlameNotificationID.IndexOf(_id) == -1)
			{
				PurpleFlameNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(PurpleFlameNotificationID);
				PlayerPrefsX.SetStringArray( "PurpleFlameNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 5)
		{
			if(GuerrillaBossNotificationID.IndexOf(_id) == -1)
			{
				GuerrillaBossNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(GuerrillaBossNotificationID);
				PlayerPrefsX.SetStringArray( "GuerrillaBossNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
	}
	
	public ArrayList GetEventStageNotificationID( int type )
	{
		if(type == 0)
			return TreasureBoxAttackNotificationID;
		else if(type == 1)
			return NightMareHalloweenNotificationID;
		else if(type == 2)
			return TreasureHouseNotificationID;
		else if(type == 3)
			return IceLandNotificationID;
		else if(type == 4)
			return PurpleFlameNotificationID;
		else if(type == 5)
			return GuerrillaBossNotificationID;
		// Unlike GetLoginBonusNotificationID, an unknown type returns null here, so callers must
		// check the result.
		return null;
	}
	
	public void ClearEventStageNotificationID( int type )
	{
		// Each cleared list has its key overwritten with an empty string, and one save follows for
		// every type.
		if(type == 0)
		{
			TreasureBoxAttackNotificationID.Clear();
			PlayerPrefs.SetString("TreasureBoxAttackNotificationID", string.Empty);
		}
		else if(type == 1)
		{
			NightMareHalloweenNotificationID.Clear();
			PlayerPrefs.SetString("NightMareHalloweenNotificationID", string.Empty);
		}
		else if(type == 2)
		{
			TreasureHouseNotificationID.Clear();
			PlayerPrefs.SetString("TreasureHouseNotificationID", string.Empty);
		}
		else if(type == 3)
		{
			IceLandNotificationID.Clear();
			PlayerPrefs.SetString("IceLandNotificationID", string.Empty);
		}
		else if(type == 4)
		{
			PurpleFlameNotificationID.Clear();
			PlayerPrefs.SetString("PurpleFlameNotificationID", string.Empty);
		}
		else if(type == 5)
		{
			GuerrillaBossNotificationID.Clear();
			PlayerPrefs.SetString("GuerrillaBossNotificationID", string.Empty);
		}
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Despite its name, this checks whichever of the six event lists the type selects; unknown
	/// types answer false.
	/// </summary>
	public bool GetTreasureBoxAttackNotificationID( string _id, int type )
	{
		if(type == 0)
		{
			if(TreasureBoxAttackNotificationID == null || TreasureBoxAttackNotificationID.Count <= 0){ return false; }
			
			if( TreasureBoxAttackNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 1)
		{
			if(NightMareHalloweenNotificationID == null || NightMareHalloweenNotificationID.Count <= 0){ return false; }
			
			if( NightMareHalloweenNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 2)
		{
			if(TreasureHouseNotificationID == null || TreasureHouseNotificationID.Count <= 0){ return false; }
			
			if( TreasureHouseNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 3)
		{
			if(IceLandNotificationID == null || IceLandNotificationID.Count <= 0){ return false; }
			
			if( IceLandNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 4)
		{
			if(PurpleFlameNotificationID == null || PurpleFlameNotificationID.Count <= 0){ return false; }
			
			if( PurpleFlameNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 5)
		{
			if(GuerrillaBossNotificationID == null || GuerrillaBossNotificationID.Count <= 0){ return false; }
			
			if( GuerrillaBossNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		return false;
	}
	
	
	
	
	/*
	 * その他の通知の通知済みIDを保持する
	 * */
	public void SetOtherNotificationID(string _id, int type)
	{
		// Types 0–2 map to three notification lists with shared keys; other types are ignored.
		if(type == 0)
		{
			if(SearchEndNotificationID.IndexOf(_id) == -1)
			{
				SearchEndNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(SearchEndNotificationID);
				PlayerPrefsX.SetStringArray( "SearchEndNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 1)
		{
			if(TreasureChallengeNotificationID.IndexOf(_id) == -1)
			{
				TreasureChallengeNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(TreasureChallengeNotificationID);
				PlayerPrefsX.SetStringArray( "TreasureChallengeNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
		else if(type == 2)
		{
			if(CPFullNotificationID.IndexOf(_id) == -1)
			{
				CPFullNotificationID.Add(_id);
				
				string[] listarr = GoeGenericFunction.Instance.SetDataListForString(CPFullNotificationID);
				PlayerPrefsX.SetStringArray( "CPFullNotificationID",  listarr);
				PlayerPrefs.Save();
			}
		}
	}
	
	public ArrayList GetOtherNotificationID( int type )
	{
		if(type == 0)
			return SearchEndNotificationID;
		else if(type == 1)
			return TreasureChallengeNotificationID;
		else if(type == 2)
			return CPFullNotificationID;
		// An unknown type returns null.
		return null;
	}
	
	public void ClearOtherNotificationID( int type )
	{
		// Uses the same overwrite-with-empty-string approach as the event-stage clearing.
		if(type == 0)
		{
			SearchEndNotificationID.Clear();
			PlayerPrefs.SetString("SearchEndNotificationID", string.Empty);
		}
		else if(type == 1)
		{
			TreasureChallengeNotificationID.Clear();
			PlayerPrefs.SetString("TreasureChallengeNotificationID", string.Empty);
		}
		else if(type == 2)
		{
			CPFullNotificationID.Clear();
			PlayerPrefs.SetString("CPFullNotificationID", string.Empty);
		}
		
		PlayerPrefs.Save();
	}
	
	public bool GetOtherOtherNotificationID( string _id, int type )
	{
		// Membership test over the list the type selects; empty lists and unknown types answer
		// false.
		if(type == 0)
		{
			if(SearchEndNotificationID == null || SearchEndNotificationID.Count <= 0){ return false; }
			
			if( SearchEndNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 1)
		{
			if(TreasureChallengeNotificationID == null || TreasureChallengeNotificationID.Count <= 0){ return false; }
			
			if( TreasureChallengeNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(type == 2)
		{
			if(CPFullNotificationID == null || CPFullNotificationID.Count <= 0){ return false; }
			
			if( CPFullNotificationID.IndexOf( _id ) != -1 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		return false;
	}



	
	/*
	 * わくわく武器作成ダイアログの表示時間
	 * */
	public void SetItemsCreatedAppealPopupDisplayTime(int _time)
	{
		ItemsCreatedAppealPopupDisplayTime = _time;
		// Stored per slot and saved immediately.
		PlayerPrefs.SetInt("ItemsCreatedAppealPopupDisplayTime" + SelectSlot.ToString(), ItemsCreatedAppealPopupDisplayTime);
		PlayerPrefs.Save();
	}
	
	public int GetItemsCreatedAppealPopupDisplayTime()
	{
		return ItemsCreatedAppealPopupDisplayTime;
	}





	/*
	 * プレイヤー転生エフェクトのためのID保持
	 * */
	public void SetPlayerTransmigrationEffectList( int _id )
	{
		// Deduplicated, then the whole per-slot array is saved; DeleteTrnasJobEffect clears it.
		if(PlayerTransmigrationEffectList.IndexOf(_id) == -1)
		{
			PlayerTransmigrationEffectList.Add(_id);
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(PlayerTransmigrationEffectList);
			PlayerPrefsX.SetIntArray( "PlayerTransmigrationEffectList"+ SelectSlot.ToString (), listarr);
			PlayerPrefs.Save();
		}
	}
	
	public ArrayList GetPlayerTransmigrationEffectList()
	{
		return PlayerTransmigrationEffectList;
	}
	
	public bool GetPlayerTransmigrationEffectList( int _id )
	{
		if(PlayerTransmigrationEffectList == null || PlayerTransmigrationEffectList.Count <= 0){ return false; }
		
		if(PlayerTransmigrationEffectList.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	
	
	
	
	
	/*
	 * 転生後の仲間が登場した時のエフェクトのためにIDを保持
	 * */
	public void SetMemberTransmigrationEffectList( int _id )
	{
		// Same dedupe-and-save pattern as the player transmigration list.
		if(MemberTransmigrationEffectList.IndexOf(_id) == -1)
		{
			MemberTransmigrationEffectList.Add(_id);
			int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(MemberTransmigrationEffectList);
			PlayerPrefsX.SetIntArray( "MemberTransmigrationEffectList"+ SelectSlot.ToString (), listarr);
			PlayerPrefs.Save();
		}
	}
	
	public ArrayList GetMemberTransmigrationEffectList()
	{
		return MemberTransmigrationEffectList;
	}
	
	public bool GetMemberTransmigrationEffectList( int _id )
	{
		if(MemberTransmigrationEffectList == null || MemberTransmigrationEffectList.Count <= 0){ return false; }
		
		if(MemberTransmigrationEffectList.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}










	/*
	 * イベントステージのローカル通知文を保持する
	 * */
	public void SetEventStageLocalNotificationHash(string _hash)
	{
		EventStageLocalNotificationHash = _hash;
		// Stored under a key with no slot suffix, so all slots share one hash.
		PlayerPrefs.SetString("EventStageLocalNotificationHash", _hash);
		PlayerPrefs.Save();
	}
	
	public string GetEventStageLocalNotificationHash()
	{
		return EventStageLocalNotificationHash;
	}
	
	/*
	 * イベントステージのローカル通知文をセットした時間を保持する
	 * */
	public void SetEventStageLocalNotificationHashSetTime(int _time)
	{
		// The set time is also stored globally, next to the hash it belongs to.
		EventStageLocalNotificationHashSetTime = _time;
		PlayerPrefs.SetInt("EventStageLocalNotificationHashSetTime", EventStageLocalNotificationHashSetTime);
		PlayerPrefs.Save();
	}
	
	public int GetEventStageLocalNotificationHashSetTime()
	{
		return EventStageLocalNotificationHashSetTime;
	}
	
	

	/*
	 * ヘルパーの絞り込み条件や、ソート条件を保持する
	 * */
	public void SetItemSortType(int _id)
	{
		ItemSortType = _id;
		// Persisted per slot without PlayerPrefs.Save; the filter setters below do save.
		PlayerPrefs.SetInt("ItemSortType" + SelectSlot.ToString(), ItemSortType);
	}
	
	public int GetItemSortType()
	{
		return ItemSortType;
	}
	
	public void SetItemFilterSettings(ArrayList _id)
	{
		// Keeps the caller's list and immediately persists it as an int array.
		ItemFilterSettings = _id;
		int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(ItemFilterSettings);
		PlayerPrefsX.SetIntArray( "ItemFilterSettings"+ SelectSlot.ToString (), listarr);
		PlayerPrefs.Save();
	}
	
	public ArrayList GetItemFilterSettings()
	{
		return ItemFilterSettings;
	}
	public bool GetItemFilterSettings(int _id)
	{
		// Reports whether _id appears among the stored values; it does not read the list by index.
		if(ItemFilterSettings == null || ItemFilterSettings.Count <= 0){ return false; }
		
		if(ItemFilterSettings.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	
	
	
	//↓強化のとき
	public void SetItemUpGradeSortType(int _id)
	{
		// Same per-slot, unsaved pattern as ItemSortType, for the upgrade screen.
		ItemUpGradeSortType = _id;
		PlayerPrefs.SetInt("ItemUpGradeSortType" + SelectSlot.ToString(), ItemUpGradeSortType);
	}
	
	public int GetItemUpGradeSortType()
	{
		return ItemUpGradeSortType;
	}
	
	public void SetItemUpGrageFilterSettings(ArrayList _id)
	{
		// Same replace-and-save pattern as ItemFilterSettings.
		ItemUpGrageFilterSettings = _id;
		int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(ItemUpGrageFilterSettings);
		PlayerPrefsX.SetIntArray( "ItemUpGrageFilterSettings"+ SelectSlot.ToString (), listarr);
		PlayerPrefs.Save();
	}
	
	public ArrayList GetItemUpGrageFilterSettings()
	{
		return ItemUpGrageFilterSettings;
	}
	public bool GetItemUpGrageFilterSettings(int _id)
	{
		if(ItemUpGrageFilterSettings == null || ItemUpGrageFilterSettings.Count <= 0){ return false; }
		
		if(ItemUpGrageFilterSettings.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	
	
	
	//↓売却のとき
	public void SetItemSellSortType(int _id)
	{
		// Same pattern again, for the sell screen.
		ItemSellSortType = _id;
		PlayerPrefs.SetInt("ItemSellSortType" + SelectSlot.ToString(), ItemSellSortType);
	}
	
	public int GetItemSellSortType()
	{
		return ItemSellSortType;
	}
	
	public void SetItemSellFilterSettings(ArrayList _id)
	{
		// Replaces and saves the sell-screen filter list.
		ItemSellFilterSettings = _id;
		int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(ItemSellFilterSettings);
		PlayerPrefsX.SetIntArray( "ItemSellFilterSettings"+ SelectSlot.ToString (), listarr);
		PlayerPrefs.Save();
	}
	
	public ArrayList GetItemSellFilterSettings()
	{
		return ItemSellFilterSettings;
	}
	public bool GetItemSellFilterSettings(int _id)
	{
		if(ItemSellFilterSettings == null || ItemSellFilterSettings.Count <= 0){ return false; }
		
		if(ItemSellFilterSettings.IndexOf(_id) != -1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	
	public void SetFilterSortAutoHelpFlg(ArrayList _id)
	{
		// Replaces the whole auto-help flag list and saves it.
		FilterSortAutoHelpFlg = _id;
		int[] listarr = GoeGenericFunction.Instance.SetDataListForInt(FilterSortAutoHelpFlg);
		PlayerPrefsX.SetIntArray( "FilterSortAutoHelpFlg"+ SelectSlot.ToString (), listarr);
		PlayerPrefs.Save();
	}

	public void SetFilterSortAutoHelpFlg( int _id, int index )
	{
		// The value comes first and the index second. index must already exist in the list, and
		// the whole list is re-saved after the change.
		FilterSortAutoHelpFlg[ index ] = _id;
		int[] listarr = GoeGenericFunction.Instance.SetDataListForInt( FilterSortAutoHelpFlg );
		PlayerPrefsX.SetIntArray( "FilterSortAutoHelpFlg" + SelectSlot.ToString (), listarr );
		PlayerPrefs.Save();
	}
	
	public ArrayList GetFilterSortAutoHelpFlg()
	{
		return FilterSortAutoHelpFlg;
	}

	public int GetFilterSortAutoHelpFlg( int _id)
	{
		// An empty or null list reports 1. Otherwise _id is used as a position in the list and
		// must be in range.
		if( FilterSortAutoHelpFlg == null || FilterSortAutoHelpFlg.Count <= 0){ return 1; }
		return (int)FilterSortAutoHelpFlg[ _id ];
	}

	/*
	 * ソート・フィルターのセーブデータを全部消す
	 * */
	public void DeleteFilterSortSettings()
	{
		//通常のソートフィルター
		PlayerPrefs.DeleteKey(  "ItemSortType" + SelectSlot.ToString() );	//ソートタイプ
		// Restores defaults in memory: sort types become 0, each filter list becomes twelve 1s and
		// the auto-help list becomes three 0s. The keys are deleted and the defaults are not
		// written back or saved.
		ItemSortType = 0;
		
		PlayerPrefs.DeleteKey( "ItemFilterSettings" + SelectSlot.ToString() );	//ソートの絞込み条件
		ItemFilterSettings.Clear();
		for(int i=0;i<12;i++)
		{
			ItemFilterSettings.Add( 1 );	//リストは1=選択中
		}

		
		//強化のソートフィルター
		PlayerPrefs.DeleteKey(  "ItemUpGradeSortType" + SelectSlot.ToString() );	//ソートタイプ
		ItemUpGradeSortType = 0;

		PlayerPrefs.DeleteKey( "ItemUpGrageFilterSettings" + SelectSlot.ToString() );	//ソートの絞込み条件
		ItemUpGrageFilterSettings.Clear();
		for(int i=0;i<12;i++)
		{
			ItemUpGrageFilterSettings.Add( 1 );	//リストは1=選択中
		}
		
		
		//売却のソートフィルター
		PlayerPrefs.DeleteKey(  "ItemSellSortType" + SelectSlot.ToString() );	//ソートタイプ
		ItemSellSortType = 0;

		PlayerPrefs.DeleteKey( "ItemSellFilterSettings" + SelectSlot.ToString() );	//ソートの絞込み条件
		ItemSellFilterSettings.Clear();
		for(int i=0;i<12;i++)
		{
			ItemSellFilterSettings.Add( 1 );	//リストは1=選択中
		}
		
		
		//ソートでオートヘルプの有効状態
		PlayerPrefs.DeleteKey( "FilterSortAutoHelpFlg" + SelectSlot.ToString() );
		FilterSortAutoHelpFlg.Clear();
		for(int i=0;i<3;i++)
		{
			FilterSortAutoHelpFlg.Add( 0 );
		}
	}
	




	/*
	 * 蓄積経験値
	*/
	public void SetPoolEXP( ArrayList _exp )
	{
		PoolEXP = _exp;
	}
	
	/// <summary>
	/// Indices past the end are ignored. A negative index is not filtered and throws.
	/// </summary>
	public void SetPoolEXP( int _exp, int _index )
	{	
		if( null == PoolEXP || PoolEXP.Count <= 0 || PoolEXP.Count <= _index ){ return; }	
		PoolEXP[ _index ] = _exp;
	}
	
	public ArrayList GetPoolEXP()
	{
		return PoolEXP;
	}
	
	public int GetPoolEXP( int _index )
	{
		// Out-of-range or empty cases read as 0 experience; stored entries must be boxed ints.
		if( null == PoolEXP || PoolEXP.Count <= 0 || PoolEXP.Count <= _index ){ return 0; }	
		return (int)PoolEXP[ _index ];
	}
	
	// Casino Medal.
	public void SetCasinoMedal(long _medal)
	{
		// Kept in memory only; nothing here persists the medal count.
		CasinoMedal = _medal;
	}
	
	public long GetCasinoMedal()
	{
		return CasinoMedal;
	}
	
	
	//ステージランク取得の保持（ステージのID:[ランクの獲得フラグ]）
	public void SetTapRankofTheStageList(int stage, int rank)
	{
		// Each stage keeps a bitmask of the ranks it has earned. For example, stage 12 holding 1,
		// then given rank 2, becomes 1 | 4 = 5. The rank is masked to 0–31.
		if(rank < 0)	return;
		int result = 0;
		if(TapRankofTheStageList.ContainsKey(stage.ToString()))
		{
			result = (int)TapRankofTheStageList[stage.ToString()];
		}
		result |= (1 << (rank&31));
		
		TapRankofTheStageList[stage.ToString()] = result;

		// The whole table is JSON-encoded and stored encrypted per slot, then flushed.
		string list = GoeJsonDecoder.jsonEncode(TapRankofTheStageList);
		GoeCryptPlayerPrefs.Instance.SetString("trotsl"+ SelectSlot.ToString(), list);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public bool GetTapRankofTheStageList(int stage, int rank)
	{
		if(rank < 0) return false;
		
		if(!TapRankofTheStageList.ContainsKey(stage.ToString()))
		{
			return false;
		}
		
		int bits = (int)TapRankofTheStageList[stage.ToString()];
		
		// The shift count is masked to 5 bits by C#, so rank 33 tests bit 1, matching the setter's
		// rank & 31.
		bool flg = ((bits & (1 << rank)) != 0);
		
		return flg;
	}
	
	
	//バトルチュートリアルのデータを削除
	public void DeleateSelectBattleTutorialData()
	{
		// GetFriendCode may load the code from PlayerPrefs as a side effect. With friend code
		// 1234, the keys "TC12340" through "TC12344" are deleted.
		string _key = "TC" + GetFriendCode();

		for (int i = 0; i < 5; i++) {
			PlayerPrefs.DeleteKey( _key+i );
		}
	}


	/// <summary>
	/// デッキ名PlayerPrefsセット用
	/// </summary>
	public void SetDeckNamePlayerPrefs(int id, string name){
		// The key joins the slot and the deck id, so slot 1, deck 2 is "DeckName1_2", and it is
		// saved immediately.
		PlayerPrefs.SetString("DeckName"+SelectSlot.ToString()+"_"+id, name);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// デッキ名PlayerPrefsロード用
	/// </summary>
	public string LoadDeckNamePlayerPrefs(int id){
		// With no saved name, the fallback is the literal prefix followed by id + 1, so deck 0
		// defaults to number 1.
		string deckName = "デッキ名"+(id+1);
		return PlayerPrefs.GetString("DeckName"+SelectSlot.ToString()+"_"+id, deckName);
	}
}
