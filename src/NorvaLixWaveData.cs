/*
 * Holds one wave's stage totals, the client's coin and tiara pickup lists and counters, raid
 * damage totals, and a fixed set of ten EnemyPopInfo2 entries. Init must run first: it creates and
 * initialises the ten enemy entries that ResetData, GetDropItemCount, CreateThiefGets and
 * CheckEnemyPop loop over. RemoveCoin and RemoveTiara mark pickups in the client lists and raise
 * their counters. Resume writes everything into a Hashtable under a "wavedata{index}_" prefix and
 * passes that prefix to each enemy, and Recovery reads the same keys back in the same shape.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NorvaLixWaveData
{
	#region PUBLIC MEMBERS
	//! 1WAVEの獲得ステージ経験値
	public int stageExpValue;
	//! 1WAVEの獲得ステージゴールド
	public int stageCoinValue;
	//! 1WAVEの獲得ステージアイテムA総数
	public int stageCoinCountA;
	//! 1WAVEの獲得ステージアイテムB総数
	public int stageCoinCountB;
	//! 1WAVEの敵の出現情報 
	public EnemyPopInfo2[] enemyPops;
	//! 1WAVEのブルーティアラ価格
	public int stageTiaraPrice;
	//! 1WAVEのブルーティアラ枚数
	public int stageTiaraNum;
	//! 1WAVEの有料回復薬配布数
	public int stagePayTicketNumber;
	
	//
	//クライアント
	//

	public long totalCoin;
	public long totalCoinWithoutBuff;
	public int enemyCoin;

	//! 1wave stage に取得できる ｺｲﾝ ドロップ数
	public long stageCoin;

	/// <summary>
	/// Count of coinList entries taken as TypeA, raised only by RemoveCoin; getCoinCountB does the
	/// same for TypeB.
	/// </summary>
	public int getCoinCountA;
	public int getCoinCountB;
	//! 1WAVEの獲得ステージアイテムA
	public NorvaLix.StageCoin[] coinList;
	/// <summary>
	/// Raised by RemoveTiara on each call with an in-range index.
	/// </summary>
	public int getTiaraCount;
	//! 1WAVEのブルーティアラ
	public NorvaLix.StageCoin[] tiaraList;

	//
	//レイド
	//
	//! 1WAVEのHP割合total値(HP割合を判断していくのに使います) 
	public long totalHp;
	//! 今現在HP
	public long nowHp;
	//! 1WAVEのダメージ総数(情報タブでのダメージ量に使っています)
	public long totalDamage;
	//! 1WAVEのダメージ総数(情報タブでのダメージ量に使っています)
	public long totalTureDamage;
	//! 弾発射数
	public int totalShotCount;
	//! 宝箱獲得数
	public int totalCrownCount;
	//! ティアラ獲得数
	public int totalTiaraCount;

	//! 支払ウェーブ選択結果
	public int payWaveSelectResult;
	#endregion // PUBLIC MEMBERS
	//================================================================================


	#region PUBLIC METHODS	
		//--------------------------------------------------------------------------
		/// <summary>
		/// Init
		/// </summary>
		public void Init()
		{
			//! ステージG
			stageCoinValue			= 0;
			//! ステージ アイテムA 総数
			stageCoinCountA			= 0;
			//! ステージ アイテムB 総数
			stageCoinCountB			= 0;
		
			//! 敵データクリア
			enemyPops = new EnemyPopInfo2[10];
			// Creates exactly ten enemy slots and calls each one's Init so their drop arrays
			// exist; the other loops here run to 10 on that basis.
			for (int i = 0; i < 10; i++){
				enemyPops[i] = new EnemyPopInfo2();
				enemyPops[i].Init();
			}
			
			//ブルーティアラ情報
			stageTiaraPrice			= 0;
			stageTiaraNum			= 0;
			
			//有料回復薬配布数
			stagePayTicketNumber	= 0;
			
			//
			// クライアント処理
			//
			coinList = null;
			// While these lists are null, RemoveCoin and RemoveTiara do nothing, and Resume saves
			// an empty string for each.
			tiaraList = null;
	
			
			//
			// レイド専用データ
			//
			totalShotCount = 0;
			totalCrownCount = 0;
			totalTiaraCount = 0;
			
			getCoinCountA = 0;
			getCoinCountB = 0;			
			getTiaraCount = 0;
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// InitTotalHp
		/// </summary>
		public void InitTotalHp()
		{
			// Clears the raid HP and damage totals, which Init and ResetData leave untouched.
			totalHp = 0;
			nowHp = 0;
			totalDamage = 0;
			totalTureDamage = 0;
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// ResetData
		/// </summary>
		public void ResetData()
		{
			// Clears pickup progress and counters for the wave and for each enemy, but keeps the
			// stage totals, the coin and tiara lists, and the enemy drop lists.
			totalCoin = 0;
			totalCoinWithoutBuff = 0;
			enemyCoin = 0;
	
			stageCoin = 0;
	
			getCoinCountA	= 0;
			getCoinCountB	= 0;
			getTiaraCount	= 0;			

			//レイド
			totalShotCount = 0;
			totalCrownCount = 0;
			totalTiaraCount = 0;

			for (int i = 0; i < 10; i++){
				enemyPops[i].ResetData();
			}
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// RemoveCoin
		/// </summary>
		/// <param name="coinIndex">coinIndex</param>
		public void RemoveCoin(int coinIndex)
		{
			if( coinList == null )
			{
				return;
			}
			// Only an untaken TypeA or TypeB entry changes, to GetA or GetB, so a repeated call on
			// the same index counts once; indexes past the list are ignored.
			if( coinIndex < coinList.Length )
			{
				switch( coinList[coinIndex] )
				{
				case NorvaLix.StageCoin.TypeA:
					coinList[coinIndex] = NorvaLix.StageCoin.GetA;
					getCoinCountA++;
					break;
				case NorvaLix.StageCoin.TypeB:
					coinList[coinIndex] = NorvaLix.StageCoin.GetB;
					getCoinCountB++;
					break;
				}
			}
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// RemoveTiara
		/// </summary>
		/// <param name="tiaraIndex">tiaraIndex</param>
		public void RemoveTiara(int tiaraIndex)
		{
			if( tiaraList == null )
			{
				return;
			}
			if( tiaraIndex < tiaraList.Length )
			{
				// The entry is set to GetTiara without checking its prior value, so every in-range
				// call adds one to getTiaraCount.
				tiaraList[tiaraIndex] = NorvaLix.StageCoin.GetTiara;
				getTiaraCount++;
			}
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// ブルーティアラ支払い額
		/// </summary>
		/// <returns>ブルーティアラ支払い額</returns>
		public long GetTiaraPrice()
		{
			// Widens to long before multiplying so that large prices don't overflow int; e.g. a
			// price of 1000 with a bet count of 3 gives 3000.
			return (long)stageTiaraPrice * NorvaLixManager.Instance.GetTiaraTicketBetNum();
		}

		//--------------------------------------------------------------------------
		public int GetDropItemCount()
		{
			int num = 0;
			// Sums the counted drop items of all ten enemies.
			for( int i = 0; i < 10; ++i )
			{
				num += enemyPops[i].GetDropItemCount();
			}
			return num;
		}

		//--------------------------------------------------------------------------
		public System.Collections.Generic.List<int> CreateThiefGets(out int cnt)
		{
			cnt = 0;
			var ret = new System.Collections.Generic.List<int>();						
			// Returns each enemy's thief-box pickups in slot order and their sum in cnt; e.g.
			// counts 0, 2, 1 followed by seven zeros give cnt 3.
			for( int i = 0; i < 10; ++i )
			{
				int t = enemyPops[i].getThiefCount;
				ret.Add( t ); 
				cnt += t;
			}
			return ret;
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// 指定した EnemyId が、このWAVEに出現しているか否か
		/// </summary>
		/// <returns><c>true</c> if this instance check enemy pop the specified enemyId; otherwise, <c>false</c>.</returns>
		/// <param name="enemyId">Enemy identifier.</param>
		public bool CheckEnemyPop( int enemyId )
		{
			// Slots still holding Init's enemyID of 0 also match, so asking for 0 returns true
			// whenever any slot still holds 0.
			for( int i = 0; i < 10; ++i )
			{
				if( enemyPops[i].enemyID == enemyId )
				{
					return true;
				}
			}
			
			return false;
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// Resume
		/// </summary>
		/// <param name="ht">ht</param>
		/// <param name="waveIndex">waveIndex</param>
		public void Resume(Hashtable ht, int waveIndex)
		{
			string s = "wavedata" + waveIndex + "_";
			
			ht[s + "stageCoinCountA"] = stageCoinCountA;
			ht[s + "stageCoinCountB"] = stageCoinCountB;
			ht[s + "totalCoin"] = totalCoin;
			ht[s + "totalCoinWithoutBuff"] = totalCoinWithoutBuff;
			ht[s + "enemyCoin"] = enemyCoin;
			ht[s + "stageCoin"] = stageCoin;
			ht[s + "getCoinCountA"] = getCoinCountA;
			ht[s + "getCoinCountB"] = getCoinCountB;
			ht[s + "getTiaraCount"] = getTiaraCount;
			
			ht[s + "stageTiaraPrice"] = stageTiaraPrice;
			ht[s + "stageTiaraNum"] = stageTiaraNum;
			ht[s + "stagePayTicketNumber"] = stagePayTicketNumber;
			ht[s + "payWaveSelectResult"] = payWaveSelectResult;
			
			// Each list is stored as the comma-joined integer values of its StageCoin entries, so
			// three entries give text like "x,y,z"; a null list is saved as an empty string.
			string temp = string.Empty;
			if(coinList != null){
				for (int i = 0; i < coinList.Length; i++) {
					if (i > 0) {
						temp += ",";
					}
					temp += (int)coinList[i];
				}
			}
			ht[s + "coinList"] = temp;
			
			temp = string.Empty;
			if(tiaraList != null){
				for (int i = 0; i < tiaraList.Length; i++) {
					if (i > 0) {
						temp += ",";
					}
					temp += (int)tiaraList[i];
				}
			}
			ht[s + "tiaraList"] = temp;
			
			ht[s + "totalHp"] = totalHp;
			ht[s + "nowHp"] = nowHp;
			ht[s + "totalDamage"] = totalDamage;
			ht[s + "totalTureDamage"] = totalTureDamage;
			
			ht[s + "totalShotCount"] = totalShotCount;
			ht[s + "totalCrownCount"] = totalCrownCount;
			ht[s + "totalTiaraCount"] = totalTiaraCount;
			
			// Each enemy appends its own "enemy{i}_" part to this prefix, so keys look like
			// "wavedata1_enemy4_getCount".
			if (enemyPops != null) {
				for (int i = 0; i < enemyPops.Length; i++) {
					enemyPops[i].Resume(ht, s, i);
				}
			}
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// Recovery
		/// </summary>
		/// <param name="ht">ht</param>
		/// <param name="waveIndex">waveIndex</param>
		public void Recovery(Hashtable ht, int waveIndex)
		{
			string s = "wavedata" + waveIndex + "_";
			
			// A missing totalCoin key means nothing is restored; once it exists, every other key
			// read below must be present, because unboxing a missing entry throws.
			if (!ht.ContainsKey(s + "totalCoin")) {
				return;
			}
			
			stageCoinCountA = (int)ht[s + "stageCoinCountA"];
			stageCoinCountB = (int)ht[s + "stageCoinCountB"];
			// Long fields go through UtilFunc.ToLong, while int fields are unboxed directly and so
			// must have been stored as int.
			totalCoin = UtilFunc.ToLong(ht[s + "totalCoin"]);
			totalCoinWithoutBuff = UtilFunc.ToLong(ht[s + "totalCoinWithoutBuff"]);
			enemyCoin = (int)ht[s + "enemyCoin"];
			stageCoin = UtilFunc.ToLong(ht[s + "stageCoin"]);
			getCoinCountA = (int)ht[s + "getCoinCountA"];
			getCoinCountB = (int)ht[s + "getCoinCountB"];
			getTiaraCount = (int)ht[s + "getTiaraCount"];
			
			stageTiaraPrice = (int)ht[s + "stageTiaraPrice"];
			stageTiaraNum = (int)ht[s + "stageTiaraNum"];
			stagePayTicketNumber = (int)ht[s + "stagePayTicketNumber"];
			payWaveSelectResult = (int)ht[s + "payWaveSelectResult"];
			
			string temp = (string)ht[s + "coinList"];
			// An empty saved string leaves coinList as it was rather than clearing it; otherwise
			// each part is parsed with int.Parse, which throws on non-numeric text.
			if (!string.IsNullOrEmpty(temp)) {
				string[] idStrs = temp.Split(',');
				
				if (idStrs != null && idStrs.Length > 0) {
					coinList = new NorvaLix.StageCoin[idStrs.Length];
					for (int i = 0; i < idStrs.Length; i++) {
						int n = int.Parse(idStrs[i]);
						coinList[i] = (NorvaLix.StageCoin)n;
					}
				}
			}
			
			temp = (string)ht[s + "tiaraList"];
			if (!string.IsNullOrEmpty(temp)) {
				string[] idStrs = temp.Split(',');
				
				if (idStrs != null && idStrs.Length > 0) {
					tiaraList = new NorvaLix.StageCoin[idStrs.Length];
					for (int i = 0; i < idStrs.Length; i++) {
						int n = int.Parse(idStrs[i]);
						tiaraList[i] = (NorvaLix.StageCoin)n;
					}
				}
			}
			
			totalHp	= UtilFunc.ToLong(ht[s + "totalHp"]);
			nowHp	= UtilFunc.ToLong(ht[s + "nowHp"]);
			totalDamage	= UtilFunc.ToLong(ht[s + "totalDamage"]);
			totalTureDamage	= UtilFunc.ToLong(ht[s + "totalTureDamage"]);

			totalShotCount = (int)ht[s + "totalShotCount"];
			totalCrownCount = (int)ht[s + "totalCrownCount"];
			totalTiaraCount = (int)ht[s + "totalTiaraCount"];
			
			// Enemy entries are restored last, each reading keys under its own "enemy{i}_" part of
			// this prefix.
			if (enemyPops != null) {
				for (int i = 0; i < enemyPops.Length; i++) {
					enemyPops[i].Recovery(ht, s, i);
				}
			}
		}
		//--------------------------------------------------------------------------
	#endregion // PUBLIC METHODS
}
