/*
 * Loads two lookup tables once per instance from the "poisonadd" and "poisonvalue" data tables,
 * which it gets from GoeDataTableManager, and then answers range queries against them.
 * GetPoisonAdd maps an attack value to the extra poison amount for normal or deadly poison.
 * GetPoisonLevel maps a skill effect value to a 1-based level, which is the position of the
 * matching row. GetPoisonValueFromLevel turns that level back into a row and reads one resist
 * column from it. CreateTable must run before any lookup, because both arrays stay null until it
 * does.
 */
using UnityEngine;

[System.Serializable]
public class NorvaLixPoisonTable
{
	[System.Serializable]
	public class PoisonAdd
	{
		public int atkLow;
		public int atkHi;
		public int poisonAdd;
		public int poisonAddDeadly;
	}
	
	[System.Serializable]
	public class PoisonValue
	{
		public int low;
		public int hi;
		public int[] resistValues;				// 耐性値.
		public int[] resistValuesDeadly;
	}
	
	public enum PoisonType
	{
		NormalPoison,
		DeadlyPoison
	}
	
	#region Public Member Variable.
	// ダメージ毛敵リスト.
	// 上限を追加でアサインする.
	public PoisonAdd[] poisonAddTable;
	// 耐性リスト
	public PoisonValue[] poisonValueTable;
	#endregion
	
	// 初期化されたフラグ. 複数回のCreate呼び出しを防ぐため. 
	private bool initComplete = false;

	public NorvaLixPoisonTable()
	{
	}

	/// <summary>
	/// テーブルデータを作成.
	/// </summary>
	public void CreateTable()
	{
		// 初回以外はスキップ.
		if(initComplete == true)
		{
			// initComplete is set only after both tables are fully built, so every later call
			// returns here without reading the data tables again.
			return ;
		}
		
		// 毒ダメージテーブル.
		GoeTableData dataTable = GoeDataTableManager.Instance.GetTableData( "poisonadd" );
		int dataCount = dataTable.GetDataCount();
		
		poisonAddTable = new PoisonAdd[dataCount];

		int dataIndex = 0;
		for( int i=0; i<dataTable.GetDataCount(); i++ )
		{
			PoisonAdd add = new PoisonAdd();
			
			add.atkLow = dataTable.GetIntFromIndex( i, "atk_low" );
			add.atkHi = dataTable.GetIntFromIndex( i, "atk_hi" );
			add.poisonAdd = dataTable.GetIntFromIndex( i, "poison_add" );
			add.poisonAddDeadly = dataTable.GetIntFromIndex( i, "poison_add_D" );
			
			poisonAddTable[dataIndex] = add;
			
			dataIndex ++;
		}
		
		// 毒耐性テーブル.
		dataTable = GoeDataTableManager.Instance.GetTableData( "poisonvalue" );
		dataCount = dataTable.GetDataCount();
		
		poisonValueTable = new PoisonValue[dataCount];
		
		dataIndex = 0;
		for( int i=0; i<dataTable.GetDataCount(); i++ )
		{
			PoisonValue value = new PoisonValue();
			
			value.low = dataTable.GetIntFromIndex( i, "low" );
			value.hi = dataTable.GetIntFromIndex( i, "hi" );
			
			// Every row gets 10 slots, filled from columns "value0" to "value9" and their "_D"
			// variants. The check is on the table's columns, so the first missing "valueN" ends
			// the loop and leaves that slot and all later slots at 0. A missing "_D" column only
			// leaves that one deadly slot at 0.
			value.resistValues = new int[10];				// スキル数.
			value.resistValuesDeadly = new int[10];			// スキル数.
			
			for(int j=0; j<10; j++)
			{
				// 通常毒耐性値.
				string key = "value"+j;
				
				if( dataTable.ContainsKey( key ) == true )
				{
					value.resistValues[j] = dataTable.GetIntFromIndex( i, key);
				}
				else
				{
					// value(sikrNo) key が無い場合はブレイク.
					break;
				}
				
				// 超過必殺毒 値.
				key += "_D";
				if( dataTable.ContainsKey( key) == true )
				{
					value.resistValuesDeadly[j] = dataTable.GetIntFromIndex( i, key);
				}
			}
			
			poisonValueTable[dataIndex] = value;
			
			dataIndex ++;
		}
		
		// 初期化完了.
		initComplete = true;
	}
	
	/// <summary>
	/// ポイズンに加算する HPを取得. 現状その地点の攻撃力に依存.
	/// </summary>
	/// <returns>The poison add.</returns>
	/// <param name="atk">Atk.</param>
	public int GetPoisonAdd(int atk, PoisonType ptype)
	{
		for(int i=0; i<poisonAddTable.Length; i++)
		{
			PoisonAdd add = poisonAddTable[i];
			
			// The bounds are inclusive and the first matching row wins. With rows [0,99] and
			// [100,199], an atk of 100 picks the second row, and overlapping rows resolve to the
			// earlier one.
			if(atk >= add.atkLow && atk <= add.atkHi)
			{
				switch(ptype)
				{
				case PoisonType.NormalPoison:
					return add.poisonAdd;
				case PoisonType.DeadlyPoison:
					return add.poisonAddDeadly;
				}
			}
		}
		
		// 該当なしの場合は0. 条件がキチンとしていればありえない.
		return 0;
	}
	
	/// <summary>
	/// 毒系スキルの効果を引数として、毒レベルを取得.
	/// </summary>
	/// <returns>毒レベル. ダメージには換算しない.</returns>
	/// <param name="koukaValue">Value of kouka.</param>
	public int GetPoisonLevel(int koukaValue)
	{
		// condition is always i+1, so a match in the third row returns 3. When no row matches, the
		// method also returns 1, the same result as a match in the first row.
		int condition = 1;	
		for(int i=0; i<poisonValueTable.Length; i++)
		{
			PoisonValue value = poisonValueTable[i];
			
			if(koukaValue >= value.low && koukaValue <= value.hi)
			{
				return condition;
			}
			
			condition ++;
		}
		
		// 見つかなかった.
		return 1;
	}
	
	public int GetPoisonValueFromLevel(int poisonLevel, int koukaNo, PoisonType ptype)
	{
		// Level 1 reads row 0, and a level outside the table returns 0. koukaNo is not
		// range-checked and must be 0 to 9, the length of both resist arrays.
		int index = poisonLevel-1;
		
		if(index >= 0 && index < poisonValueTable.Length)
		{
			PoisonValue value = poisonValueTable[index];
			
			switch(ptype)
			{
			case PoisonType.NormalPoison:
				return value.resistValues[koukaNo];
			case PoisonType.DeadlyPoison:
				return value.resistValuesDeadly[koukaNo];
			}
		}
		
		return 0;
	}
}
