/*
 * Holds one enemy's drop setup and pickup progress for a wave, plus raid-only values used to
 * restore HP state. Init must run first, because it allocates the 56-slot dropinfo and getinfo
 * arrays. SetEnemyPopInfo then fills the object from a server Hashtable, and GetDropItemType marks
 * slots as obtained and updates the counters as drops are picked up. Resume writes a compact
 * summary into a shared Hashtable under an "enemy{index}_" prefix, and Recovery rebuilds getinfo
 * and the counters from it, so both calls need the same key and enemyIndex. UpdateDataForRecovery
 * copies live HP and drop state from a battle controller before saving.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class EnemyPopInfo2
{
	#region PUBLIC MEMBERS
		//! 出現敵ID
		public int 	enemyID;
		/// <summary>
		/// Filled from the server key "hpdropcount"; deadDropCount and coinValue likewise come from
		/// "deaddropcount" and "dropcoinvalue" in SetEnemyPopInfo.
		/// </summary>
		public int		hpDropCount;
		public int		deadDropCount;
		public int		coinValue;
		//! DropItemの総合配列
		public int[]	dropinfo;
	
		/// <summary>
		/// One byte per dropinfo slot, with the same 56 length; 1 marks the slot's item as obtained
		/// and 0 as not yet. Resume saves only how many of the first 50 are set, not which ones.
		/// </summary>
		public byte[]	getinfo;
		/// <summary>
		/// Number of pickups in the regular slots below DROP_INFO_MAX, counted by GetDropItemType.
		/// </summary>
		public int		getCount;
		/// <summary>
		/// Number of pickups at slots from DROP_INFO_MAX upward whose kind is 10, the ThiefBox
		/// entry of the kind table.
		/// </summary>
		public int		getThiefCount;
		/// <summary>
		/// This flag and getPlatinum are saved together as one number through getDirectDrop.
		/// </summary>
		public bool		getRagBag;
		public bool		getPlatinum;

		/// <summary>
		/// Saved by Resume as 1 or 0, and read back as true for any value above 0.
		/// </summary>
		public bool		deadFlg;
		
		//-----------------------------------------
		// 定数定義
		//--------------------------------------------------------------------------
	//! DROP_INFO_MAX
	public static readonly int	DROP_INFO_MAX           = 50;

		//--------------------------------------------------------------------------
		// 配列定義
		//-----------------------------------------
		// ドロップアイテム取得状況で使用しているテーブル
		//! ドロップ情報入手情報テーブル
		private static readonly NorvaLix.DropItemType[] getInfoKindTable = 
		{
			NorvaLix.DropItemType.None,
			NorvaLix.DropItemType.ExpWeapon,	// 武器
			NorvaLix.DropItemType.ExpAcce,		// アクセサリ
			NorvaLix.DropItemType.ExpPrincess,	// 王女
			NorvaLix.DropItemType.Coin,		// コイン
			NorvaLix.DropItemType.WoodBox,		// 宝箱
			NorvaLix.DropItemType.SilverBox,	// 宝箱
			NorvaLix.DropItemType.GoldBox,		// 宝箱
			NorvaLix.DropItemType.ExpPrincessAcce, // 王女の勲章
			NorvaLix.DropItemType.RainbowBox,
			NorvaLix.DropItemType.ThiefBox,		// シーフ宝箱
			NorvaLix.DropItemType.JewelBox,		// 宝箱
			NorvaLix.DropItemType.RagBag,
			NorvaLix.DropItemType.PlatinumBox,
		};		
	#endregion // PUBLIC MEMBERS
	//================================================================================


	//================================================================================
		//--------------------------------------------------------------------------
		/// <summary>
		/// 直接ドロップの取得状況を返す
		/// </summary>
		/// <value>0:なし 1:RagBag 2:Platinum 3:両方</value>
		public int getDirectDrop
		{
			// Packs the two flags into one number, with RagBag adding 1 and Platinum adding 2, so
			// RagBag alone gives 1 and both give 3.
			get 
			{
				if (getRagBag && getPlatinum)
				{
					return 3;
				}
				else if (getRagBag)
				{
					return 1;
				}
				else
				{
					return (getPlatinum) ? 2 : 0;
				}
			}

			// Unpacks a number made by the getter back into the two flags, e.g. 2 sets getRagBag
			// false and getPlatinum true; Recovery relies on this when it restores the saved
			// value.
			set
			{
				if (0 < value && value <= 3)
				{
					
					switch (value)
					{
					case 0:
						getRagBag = false;
						getPlatinum = false;
						break;
					case 1:
						getRagBag = true;
						getPlatinum = false;
						break;
					case 2:
						getRagBag = false;
						getPlatinum = true;
						break;
					case 3:
						getRagBag = true;
						getPlatinum = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// レイド戦専用: 現在の総HP（割合復元用）
		/// TotalHpではない。残りHPの算出方法が違っているため
		/// </summary>
		/// <value>The total hp for recovery.</value>
		public long TotalHpForRecovery {
			// Init sets this to -1, meaning no value yet; ResumePrivateRaidData writes only values
			// of 0 or more, and the same rule holds for the other recovery properties here.
			get;
			private set;
		}
		/// <summary>
		/// レイド戦専用: 現在のパーツ1のHP値（割合復元用）
		/// </summary>
		/// <value>The now parts1 hp for recovery.</value>
		public int NowParts1HpForRecovery {
			get;
			private set;
		}
		/// <summary>
		/// レイド戦専用: 現在のパーツ2のHP値（割合復元用）
		/// </summary>
		/// <value>The now parts2 hp for recovery.</value>
		public int NowParts2HpForRecovery {
			get;
			private set;
		}
		/// <summary>
		/// レイド戦専用: 現在のパーツ3のHP値（割合復元用）
		/// </summary>
		/// <value>The now parts3 hp for recovery.</value>
		public int NowParts3HpForRecovery {
			get;
			private set;
		}
		/// <summary>
		/// レイド戦専用: 現在の総リバイブ回数（割合復元用）
		/// </summary>
		/// <value>The now revive count for recovery.</value>
		public int NowReviveHpCountForRecovery {
			get;
			private set;
		}
		/// <summary>
		/// レイド戦専用：現在のドロップ数（割合復元用)
		/// </summary>
		/// <value> The now drop count for recovery</value>
		public int NowDropCountForRecovery {
			get;
			private set;
		}

		/// <summary>
		/// レイド戦専用：HPの落とす割合（D26）
		/// </summary>
		/// <value> Drop hp percentages</value>
		public System.Collections.Generic.List<int> DropHpPercentages {
			// Null until SetEnemyPopInfo or RecoveryPrivateRaidData supplies a list;
			// ResumePrivateRaidData saves it only when it is non-null.
			get;
			private set;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Init
		/// </summary>
		public void Init()
		{
			enemyID				= 0;
			hpDropCount			= 0;
			deadDropCount		= 0;

			coinValue			= 0;
			
			// Both arrays have 56 slots: the first DROP_INFO_MAX (50) hold regular drops and the
			// rest hold extra ones, with 53 used for RagBag and 54 for Platinum in GetDropItemType
			// and Recovery. ResetData and SetEnemyPopInfo need these arrays to exist.
			dropinfo			= new int[ 56 ];
			getinfo				= new byte[ 56 ];
			
			deadFlg				= false;
			getCount			= 0;
			getThiefCount		= 0;

			// -1 marks each raid value as not received; SetEnemyPopInfo, UpdateDataForRecovery or
			// RecoveryPrivateRaidData replace it.
			TotalHpForRecovery = -1;
			NowParts1HpForRecovery = -1;
			NowParts2HpForRecovery = -1;
			NowParts3HpForRecovery = -1;
			NowReviveHpCountForRecovery = -1;
			NowDropCountForRecovery = -1;
			DropHpPercentages = null;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// ResetData
		/// </summary>
		public void ResetData()
		{
			// Clears pickup progress but keeps the drop list, the enemy data and the raid values;
			// the fixed 56 matches Init, so getinfo must already be allocated.
			for( int i = 0; i < 56; ++i )
			{
				getinfo[i] = 0;
			}
			
			getCount		= 0;
			getThiefCount	= 0;
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// ドロップアイテム情報の入手情報を取得する
		/// </summary>
		/// <returns>入手情報</returns>
		/// <param name="index">どのドロップ情報のアイテムか</param>
		/// <param name="addcount">入手情報をカウントするか</param>
		/// <param name="isStolen">奪われたアイテムか？</param>
		public NorvaLix.DropItemType GetDropItemType(int index, bool addcount, bool isStolen )
		{
			// An index past the drop list yields None without touching any state.
			if (index >= dropinfo.Length)
			{
				return NorvaLix.DropItemType.None;
			}
			
			int l_item_id = dropinfo[index];

			int kindID;
			int id;
			// Splits the stored drop value into a kind, which picks the entry in getInfoKindTable,
			// and an id, which is used below to recognise empty RagBag and Platinum slots.
			GoeDynamicStatusManager.Instance.DivideDropItemKindAndId( l_item_id, out kindID, out id );

			// Marks the slot as obtained unless it is slot 53 or 54 with id 0; e.g. index 53 with
			// id 0 is skipped, while index 10 is marked whatever its id. Stolen items are never
			// marked.
			if( index != 53 &&
				index != 54 ||
				id != 0 )
			{
				if( !isStolen )
				{
					getinfo[index] = 1;
				}
			}

			// The branches are checked in order, so a slot below 50 counts only toward getCount,
			// and a kind-10 drop at slot 53 or 54 counts as a thief box rather than setting the
			// RagBag or Platinum flag. Stolen items add to no counter.
			if (addcount && !isStolen)
			{
				if (index < DROP_INFO_MAX)
				{
					getCount++;
				}
				else if ( kindID == 10 )
				{
					getThiefCount++;
				}
				else if (index == 53 && id != 0)
				{
					getRagBag = true;
				}
				else if (index == 54 && id != 0)
				{
					getPlatinum = true;
				}
			}

			// Kinds outside the table's 14 entries (0 to 13) return None, even though the slot was
			// already marked and counted above.
			if( kindID < 0 || getInfoKindTable.Length <= kindID )
			{
				return NorvaLix.DropItemType.None;
			}

			return getInfoKindTable[kindID];
		}
		//--------------------------------------------------------------------------
		public int GetDropItemCount()
		{
			int num = 0;
			if( dropinfo != null )
			{
				// Counts every slot whose kind is in the kind table other than None (0) and Coin
				// (4), so other kinds add nothing. A null dropinfo, as before Init, gives 0.
				for( int i = 0; i < dropinfo.Length; ++i )
				{
					int kindID;
					int id;
					GoeDynamicStatusManager.Instance.DivideDropItemKindAndId( dropinfo[i], out kindID, out id );
					
					switch( kindID )
					{
					case 1:	// 武器
					case 2:	// アクセサリ
					case 3:	// 王女
					case 5:	// 宝箱
					case 6:	// 宝箱
					case 7:	// 宝箱
					case 8:	// 王女の勲章
					case 9:
					case 10: // シーフ宝箱
					case 11:	// 宝箱
					case 12:
					case 13:
						++num;
						break;
					}
				}
			}
			return num;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Sets the enemy pop info.
		/// </summary>
		/// <param name="enemyPopInfo">Enemy pop info.</param>
		public void SetEnemyPopInfo( Hashtable enemyPopInfo )
		{
			// A null table changes nothing, and each key is applied only if present, so missing
			// keys keep the values from Init or from an earlier call.
			if( enemyPopInfo != null )
			{
				if( enemyPopInfo.ContainsKey( "enemy_id" ) )
				{
					enemyID = (int)enemyPopInfo["enemy_id"];
				}
				if( enemyPopInfo.ContainsKey( "drop_ids" ) )
				{
					System.Collections.ArrayList rewards = (System.Collections.ArrayList)enemyPopInfo["drop_ids"];
					// The drop list is copied only when it fits in the 56 slots: a longer list is
					// ignored entirely, and a shorter one leaves the later slots unchanged.
					if( rewards != null && rewards.Count <= dropinfo.Length )
					{
						for( int k = 0; k < rewards.Count; k++ )
						{
							dropinfo[k] = (int)rewards[k];
						}
					}
				}
				if(enemyPopInfo.ContainsKey("hpdropcount"))
				{
					hpDropCount = (int)enemyPopInfo["hpdropcount"];
				}

				if(enemyPopInfo.ContainsKey("deaddropcount"))
				{
					deadDropCount = (int)enemyPopInfo["deaddropcount"];
				}

				if(enemyPopInfo.ContainsKey("dropcoinvalue"))
				{
					coinValue = (int)enemyPopInfo["dropcoinvalue"];
				}

				// Each raid value arrives as a string that is passed through DecriptAndRemoveKey
				// and then parsed; if parsing fails, the property keeps its previous value, such
				// as the -1 set by Init.
				if (enemyPopInfo.ContainsKey("now_hp")) {
                    long _value = -1;
					string _serverValue = GoeGenericFunction.Instance.DecriptAndRemoveKey(enemyPopInfo["now_hp"].ToString());
					if (long.TryParse(_serverValue, out _value)) {
						this.TotalHpForRecovery = _value;
					}
				}

				if (enemyPopInfo.ContainsKey("now_parts1_hp")) {
					int _value = -1;
					string _serverValue = GoeGenericFunction.Instance.DecriptAndRemoveKey(enemyPopInfo["now_parts1_hp"].ToString());
					if (int.TryParse(_serverValue, out _value)) {
						this.NowParts1HpForRecovery = _value;
					}
				}

				if (enemyPopInfo.ContainsKey("now_parts2_hp")) {
					int _value = -1;
					string _serverValue = GoeGenericFunction.Instance.DecriptAndRemoveKey(enemyPopInfo["now_parts2_hp"].ToString());
					if (int.TryParse(_serverValue, out _value)) {
						this.NowParts2HpForRecovery = _value;
					}
				}

				if (enemyPopInfo.ContainsKey("now_parts3_hp")) {
					int _value = -1;
					string _serverValue = GoeGenericFunction.Instance.DecriptAndRemoveKey(enemyPopInfo["now_parts3_hp"].ToString());
					if (int.TryParse(_serverValue, out _value)) {
						this.NowParts3HpForRecovery = _value;
					}
				}

				if (enemyPopInfo.ContainsKey("now_revive_hp_count")) {
					int _value = -1;
					string _serverValue = GoeGenericFunction.Instance.DecriptAndRemoveKey(enemyPopInfo["now_revive_hp_count"].ToString());
					if (int.TryParse(_serverValue, out _value)) {
						this.NowReviveHpCountForRecovery = _value;
					}
				}

				if (enemyPopInfo.ContainsKey("now_drop_count")) {
					int _value = -1;
					string _serverValue = GoeGenericFunction.Instance.DecriptAndRemoveKey(enemyPopInfo["now_drop_count"].ToString());
					if (int.TryParse(_serverValue, out _value)) {
						this.NowDropCountForRecovery = _value;
					}
				}

				if (enemyPopInfo.ContainsKey("drop_hp_per")) {
					System.Collections.ArrayList _dropPercentages = (System.Collections.ArrayList)enemyPopInfo["drop_hp_per"];
					if(_dropPercentages != null && _dropPercentages.Count > 0) {
						// ArrayList.ToArray(typeof(int)) copies the entries into an int[] and
						// throws InvalidCastException if any entry is not an int; an empty list
						// leaves DropHpPercentages as it was.
						this.DropHpPercentages = new System.Collections.Generic.List<int>(_dropPercentages.ToArray(typeof(int)) as int[]);
					}
				}
			}
		}

		/// <summary>
		/// EBCから割合復元用のデータを更新する
		/// </summary>
		/// <param name="ebc">Ebc.</param>
		public void UpdateDataForRecovery(GoeEnemyBattleController2 ebc) {
			// A null controller leaves all values unchanged. Part HP values are cast to int and
			// updated only for parts that exist.
			if (ebc != null) {

				if (ebc.partsStatus1 != null) {
					NowParts1HpForRecovery = (int)ebc.partsStatus1.hpPower;
				}
				if (ebc.partsStatus2 != null) {
					NowParts2HpForRecovery = (int)ebc.partsStatus2.hpPower;
				}
				if (ebc.partsStatus3 != null) {
					NowParts3HpForRecovery = (int)ebc.partsStatus3.hpPower;
				}

				// This count later sets where Recovery starts re-marking obtained slots.
				NowDropCountForRecovery = ebc.GetNowDropCount();

				// With a revive controller, the revive count and the total HP it calculates are
				// stored; without one, the count is 0 and the total is the controller's own
				// hpPower cast to int.
				var reviveController = ebc.GetReviveController();
				if (reviveController != null) {
					NowReviveHpCountForRecovery = reviveController.CurrentRevivalCount;
					TotalHpForRecovery = reviveController.CalculateTotalHp( ebc );
				} else {
					NowReviveHpCountForRecovery = 0;
					TotalHpForRecovery = (int)ebc.hpPower;					
				}
			}
		}

		private void DebugPrintGetinfo(string key , byte[] datas) {
			var strBld = new System.Text.StringBuilder();
			// Logs the bytes as key->{a,b}, e.g. key "x" with bytes 1,0 gives x->{1,0}; Remove
			// drops the comma after the last byte.
			strBld.Append( key + "->{" );
			if (datas != null) {
				for (int i = 0; i < datas.Length; i++) {
					strBld.Append( datas[i] + ",");
				}
				strBld.Remove(strBld.Length - 1, 1);
			}
			strBld.Append( "}");
			Debug.LogWarning(strBld.ToString());
		}
		
		//--------------------------------------------------------------------------
		/// <summary>
		/// Resume
		/// </summary>
		/// <param name="ht">ht</param>
		/// <param name="key">key</param>
		/// <param name="enemyIndex">enemyIndex</param>
		public void Resume(Hashtable ht, string key, int enemyIndex)
		{
			// Extends the wave prefix for this enemy, e.g. "wavedata2_" with index 3 gives
			// "wavedata2_enemy3_", so each stored key reads like "wavedata2_enemy3_getCount".
			// Recovery must be given the same key and index.
			key = key + "enemy" + enemyIndex + "_";

			int getInfo = 0;
			if (getinfo != null) {
				// Stores only the number of obtained regular slots, not their positions; slots
				// from 50 upward are restored from getThiefCount and getDirectDrop instead.
				for (int i = 0; i < getinfo.Length && i < DROP_INFO_MAX; i++) {
					if(getinfo[i] > 0) {
						++getInfo;
					}
				}
			}

			ht[key+"getInfo"] = getInfo;
			ht[key+"getCount"] = getCount;
			ht[key+"getThiefCount"] = getThiefCount;
			ht[key+"getDirectDrop"] = getDirectDrop;
			ht[key+"deadFlg"] = (deadFlg) ? 1 : 0;
			
			ResumePrivateRaidData(ht, key);
		}
	//--------------------------------------------------------------------------
	/// <summary>
	/// Recovery
	/// </summary>
	/// <param name="ht">ht</param>
	/// <param name="key">key</param>
	/// <param name="enemyIndex">enemyIndex</param>
		public void Recovery(Hashtable ht, string key, int enemyIndex)
		{
			key = key + "enemy" + enemyIndex + "_";

			if (getinfo != null) {
				// Rebuilds obtained slots as one contiguous run starting at the current
				// NowDropCountForRecovery, or at 0 if unset; e.g. a start of 2 with a saved count
				// of 3 marks slots 2, 3 and 4. The start uses the value already held, because
				// RecoveryPrivateRaidData loads the saved one only at the end.
				int startIndex = NowDropCountForRecovery >= 0 ? NowDropCountForRecovery : 0;
				var getInfo = (int)ht[key + "getInfo"];
				for (int i = startIndex; i < getinfo.Length && i < getInfo + startIndex; i++) {
					getinfo[i] = 1;
				}
			}

			getCount = (int)ht[key + "getCount"];
			getThiefCount = (int)ht[key + "getThiefCount"];
			// Re-marks one thief slot per saved pickup, taking slot positions in order from
			// NorvaLixData2.INDEX_THIEF_BOX; positions past getinfo are skipped.
			for (int i = 0; i < getThiefCount; i++) {
				int index = NorvaLixData2.INDEX_THIEF_BOX[ i ];
				if( index < getinfo.Length )
				{
					getinfo[ index ] = 1;
				}				
			}
			// Restores both direct-drop flags through the setter, then marks their fixed slots 53
			// and 54 to match.
			getDirectDrop = (int)ht[key + "getDirectDrop"];
			if (getRagBag) {
				getinfo[ 53 ] = 1;
			}

			if (getPlatinum) {
				getinfo[ 54 ] = 1;
			}
			deadFlg = ((int)ht[key + "deadFlg"] > 0) ? true : false;

			RecoveryPrivateRaidData(ht, key);
		}
//--------------------------------------------------------------------------
		private void ResumePrivateRaidData(Hashtable hashtable, string key) {
			// Writes only values that have been set, leaving out -1 and null, so
			// RecoveryPrivateRaidData keeps its current values for those keys.
			if (this.TotalHpForRecovery >= 0) {
				hashtable[key+"totalHpForRecovery"] = this.TotalHpForRecovery;
			}
			if (this.NowParts1HpForRecovery >= 0) {
				hashtable[key+"nowParts1HpForRecovery"] = this.NowParts1HpForRecovery;
			}
			if (this.NowParts2HpForRecovery >= 0) {
				hashtable[key+"nowParts2HpForRecovery"] = this.NowParts2HpForRecovery;
			}
			if (this.NowParts3HpForRecovery >= 0) {
				hashtable[key+"nowParts3HpForRecovery"] = this.NowParts3HpForRecovery;
			}
			if (this.NowReviveHpCountForRecovery >= 0) {
				hashtable[key+"nowReviveHpCountForRecovery"] = this.NowReviveHpCountForRecovery;
			}
			if (this.NowDropCountForRecovery >= 0) {
				hashtable[key+"nowDropCountForRecovery"] = this.NowDropCountForRecovery;
			}
			if (this.DropHpPercentages != null) {
				hashtable[key+"dropHpPercentages"] = this.DropHpPercentages.ToArray();
			}
		}

		private void RecoveryPrivateRaidData(Hashtable hashtable, string key) {
			if (hashtable.ContainsKey( key+"totalHpForRecovery")) {
				//long型であるということを判別する
				if (hashtable[key+"totalHpForRecovery"].GetType() == typeof(int)) {
					this.TotalHpForRecovery = (int)hashtable[key+"totalHpForRecovery"];
				}
				else {
					this.TotalHpForRecovery = (long)hashtable[key+"totalHpForRecovery"];
				}
			}
			if (hashtable.ContainsKey( key+"nowParts1HpForRecovery")) {
				this.NowParts1HpForRecovery = (int)hashtable[key+"nowParts1HpForRecovery"];
			}
			if (hashtable.ContainsKey( key+"nowParts2HpForRecovery")) {
				this.NowParts2HpForRecovery = (int)hashtable[key+"nowParts2HpForRecovery"];
			}
			if (hashtable.ContainsKey( key+"nowParts3HpForRecovery")) {
				this.NowParts3HpForRecovery = (int)hashtable[key+"nowParts3HpForRecovery"];
			}
			if (hashtable.ContainsKey( key+"nowReviveHpCountForRecovery")) {
				this.NowReviveHpCountForRecovery = (int)hashtable[key+"nowReviveHpCountForRecovery"];
			}
			if (hashtable.ContainsKey( key+"nowDropCountForRecovery")) {
				this.NowDropCountForRecovery = (int)hashtable[key+"nowDropCountForRecovery"];
			}
			if (hashtable.ContainsKey( key+"dropHpPercentages")) {
				// The list is read back as an ArrayList and converted to ints with
				// ArrayList.ToArray(typeof(int)).
				this.DropHpPercentages = new System.Collections.Generic.List<int>(((System.Collections.ArrayList)hashtable[key+"dropHpPercentages"]).ToArray(typeof(int)) as int[]);
			}
		}
}
