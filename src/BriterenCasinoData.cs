/*
 * Holds the state of one slot-and-enemy round, writes it to a resume Hashtable and reads it back,
 * and settles medal rewards and enemy damage once a spin is far enough along. Lists and int arrays
 * are flattened into comma-separated strings for storage and parsed back on load, so Load needs
 * the collections the constructor allocates when _isInit is true. PostCalcResult depends on
 * slotState, the free-game counters and the pending damage, and pays out through the shared casino
 * status; UpdateDefeatInfo pulls enemy stats from the defeat table.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

public abstract class BriterenCasinoDataBase {
	public abstract void Save( Hashtable _resumeHt );
	public abstract void Load( Hashtable _resumeHt );

	/// <summary>
	/// A missing key is logged and yields 0; a present value is unboxed, so it must have been
	/// stored as an int, as Save does.
	/// </summary>
	protected int GetInt( Hashtable _resumeHt, string _key ) {
		if( ! _resumeHt.ContainsKey( _key ) ) {
            UnityEngine.Debug.Log("GetInt Data_None " + _key);
			return 0;
		}
		return (int)_resumeHt[_key];
	}

	/// <summary>
	/// A missing key is logged and yields null, which the string-parsing setters treat as nothing
	/// to load.
	/// </summary>
	protected string GetString( Hashtable _resumeHt, string _key ) {
		if( ! _resumeHt.ContainsKey( _key ) ) {
			UnityEngine.Debug.Log("GetString Data_None " + _key);
			return null;
		}
		return (string)_resumeHt[_key];
	}
}

public class BriterenCasinoSlotData : BriterenCasinoDataBase {
    public enum SLOT_STATE
    {
		SS_BET,
		SS_TAP_MAIN_BUTTON,
		SS_PLAN,
        SS_SPIN_REEL,
		SS_IDLE,
		SS_STOP,
		SS_FREE_GAME_LOT,
		SS_RESULT,
    };

	public SLOT_STATE			slotState;
	public int					freeGameCount;
	public int[]				freeGameLimitCount;
	public List<int>			listBetNumber;
	public List<string>			listSlotResult;
	public int[]				reelStopIndex;

	public int					defeatEventId;
	public int					enemyId;
	public int					enemyHp;
	public int					enemyMaxHp;
	public int					enemyTotalDamage;
	public int					enemyDefeatCount;
	public int					enemyAddDefeatCount;
	public int					enemyCompleteRewardMedal;
	public int					enemyAddDamage;
	public string				strResult;
	public int					addMedal;
	public bool					isEnemyDead;
	public bool					isFreeGameStart;
	public bool					isSendStaminaMax;

	public int					maxDefeatCount;
	public int					enemyLv;

	public bool					isAutoPlay;

	/// <summary>
	/// With _isInit false the collections stay null; such an instance gets them only when Clone
	/// assigns them.
	/// </summary>
	public BriterenCasinoSlotData( bool _isInit ) {
		if( _isInit ) {
			freeGameLimitCount = new int[2];
			listBetNumber  = new List<int>();
			listSlotResult = new List<string>();
			reelStopIndex  = new int[3];
		}
	}

	/// <summary>
	/// Copies every field into _dest; the arrays and lists are assigned by reference, so both
	/// objects then share the same collections and a change made through one shows in the other.
	/// </summary>
	public void Clone( BriterenCasinoSlotData _dest ) {

		_dest.slotState				= slotState;
		_dest.freeGameCount			= freeGameCount;
		
		_dest.defeatEventId					= defeatEventId;
		_dest.enemyId						= enemyId;
		_dest.enemyHp						= enemyHp;
		_dest.enemyMaxHp					= enemyMaxHp;
		_dest.enemyTotalDamage				= enemyTotalDamage;
		_dest.enemyDefeatCount				= enemyDefeatCount;
		_dest.enemyAddDefeatCount			= enemyAddDefeatCount;
		_dest.enemyCompleteRewardMedal		= enemyCompleteRewardMedal;
		_dest.enemyAddDamage				= enemyAddDamage;
		_dest.strResult						= strResult;
		_dest.addMedal						= addMedal;
		_dest.isEnemyDead					= isEnemyDead;
		_dest.isFreeGameStart				= isFreeGameStart;
		_dest.isSendStaminaMax				= isSendStaminaMax;
		_dest.maxDefeatCount				= maxDefeatCount;
		_dest.enemyLv						= enemyLv;

		_dest.isAutoPlay					= isAutoPlay;

		_dest.freeGameLimitCount			= freeGameLimitCount;
		_dest.listBetNumber					= listBetNumber;
		_dest.listSlotResult				= listSlotResult;
		_dest.reelStopIndex					= reelStopIndex;
	}

	public string ToString() {
		string bnStr = GetBetNumberString();
		string srStr = GetSlotResultString();
		string flStr = ConvertIntArrayToString( freeGameLimitCount );
		string rsiStr = ConvertIntArrayToString( reelStopIndex );

		return "slotState:"+ slotState +
			" freeGameCount:" + freeGameCount +
			" freeGameLimitCount:" + flStr +
			" reelStopIndex:" + rsiStr +
			" listBetNumber:" + bnStr +
			" listSlotResult:" + srStr +
			" defeatEventId:" + defeatEventId +
			" enemyId:" + enemyId +
			" enemyHp:" + enemyHp +
			" enemyMaxHp:" + enemyMaxHp +
			" enemyTotalDamage:" + enemyTotalDamage +
			" enemyDefeatCount:" + enemyDefeatCount +
			" enemyAddDefeatCount:" + enemyAddDefeatCount +
			" enemyCompleteRewardMedal:" + enemyCompleteRewardMedal +
			" enemyAddDamage:" + enemyAddDamage +
			" strResult:" + strResult +
			" addMedal:" + addMedal +
			" isEnemyDead:" + isEnemyDead +
			" isFreeGameStart:" + isFreeGameStart +
			" isSendStaminaMax:" + isSendStaminaMax +
			" maxDefeatCount:" + maxDefeatCount +
			" enemyLv:" + enemyLv +
			" isAutoPlay:" + isAutoPlay +
			" "; 
	}

	/// <summary>
	/// Resets the per-spin totals and bets; unlike ResultRecvClear it also zeroes addMedal and
	/// enemyAddDamage and leaves listSlotResult intact.
	/// </summary>
	public void PlanRecvClear() {
		addMedal			= 0;
		enemyTotalDamage	= 0;
		enemyAddDefeatCount	= 0;
		enemyAddDamage		= 0;
		listBetNumber.Clear();
	}


	public void ResultRecvClear() {
		enemyTotalDamage	= 0;
		enemyAddDefeatCount	= 0;
		listBetNumber.Clear();
		listSlotResult.Clear();
	}

	/// <summary>
	/// Booleans are stored as 1 or 0 and collections as comma strings; maxDefeatCount, enemyLv and
	/// isAutoPlay get no key, and UpdateDefeatInfo can recompute the first two from the table.
	/// </summary>
	public override void Save( Hashtable _resumeHt ) {

		_resumeHt["slot_bn"] = GetBetNumberString();
		_resumeHt["slot_sr"] = GetSlotResultString();
		_resumeHt["slot_ss"] = (int)slotState;
		_resumeHt["slot_fgc"] = freeGameCount;
		_resumeHt["slot_fglc"] = ConvertIntArrayToString( freeGameLimitCount );
		_resumeHt["slot_srsi"] = ConvertIntArrayToString( reelStopIndex );

		_resumeHt["slot_dei"] = defeatEventId;
		_resumeHt["slot_ei"] = enemyId;
		_resumeHt["slot_eh"] = enemyHp;
		_resumeHt["slot_emh"] = enemyMaxHp;
		_resumeHt["slot_etd"] = enemyTotalDamage;
		_resumeHt["slot_edc"] = enemyDefeatCount;
		_resumeHt["slot_eadc"] = enemyAddDefeatCount;
		_resumeHt["slot_ecrm"] = enemyCompleteRewardMedal;
		_resumeHt["slot_ead"] = enemyAddDamage;
		_resumeHt["slot_str_result"] = strResult;
		_resumeHt["slot_add_medal"] = addMedal;
		_resumeHt["slot_enemy_dead"] = isEnemyDead ? 1 : 0;
		_resumeHt["slot_free_game_start"] = isFreeGameStart ? 1 : 0;
		_resumeHt["slot_ssm"] = isSendStaminaMax ? 1 : 0;
	}

	public override void Load( Hashtable _resumeHt ) {
        SetBetNumberString( GetString( _resumeHt, "slot_bn" ) );
        SetSlotResultString( GetString( _resumeHt, "slot_sr" ) );
        // The enum is restored from its stored int, so reordering SLOT_STATE members would change
        // what saved values mean.
        slotState = (SLOT_STATE)(GetInt(_resumeHt,"slot_ss") );
		freeGameCount =  GetInt(_resumeHt,"slot_fgc");
		// Parses into the existing arrays in place, so freeGameLimitCount and reelStopIndex must
		// already exist; a missing key leaves them unchanged.
		ConvertStringToIntArray( GetString( _resumeHt, "slot_fglc" ), freeGameLimitCount );
		ConvertStringToIntArray( GetString( _resumeHt, "slot_srsi" ), reelStopIndex );

		defeatEventId = GetInt( _resumeHt, "slot_dei" );
		enemyId = GetInt( _resumeHt, "slot_ei" );
		enemyHp = GetInt( _resumeHt, "slot_eh" );
		enemyMaxHp = GetInt( _resumeHt, "slot_emh" );
		enemyTotalDamage = GetInt( _resumeHt, "slot_etd" );
		enemyDefeatCount = GetInt( _resumeHt, "slot_edc" );
		enemyAddDefeatCount = GetInt( _resumeHt, "slot_eadc" );
		enemyCompleteRewardMedal = GetInt( _resumeHt, "slot_ecrm" );
		enemyAddDamage = GetInt( _resumeHt, "slot_ead" );
		strResult = GetString( _resumeHt, "slot_str_result" );
		addMedal = GetInt( _resumeHt, "slot_add_medal" );
		isEnemyDead = GetInt( _resumeHt, "slot_enemy_dead" ) == 1 ? true : false;
		isFreeGameStart = GetInt( _resumeHt, "slot_free_game_start" ) == 1 ? true : false;
		isSendStaminaMax = GetInt( _resumeHt, "slot_ssm" ) == 1 ? true : false;
		
		// Auto play is not restored from the table; it always comes back off.
		isAutoPlay			= false;
 	}

//	--- Function 

	public string GetBetNumberString() {
		string bnString = string.Empty;
		for( int i = 0; i < listBetNumber.Count; i++ ) {
			if( 0 < i ) {
				bnString += ",";
			}
			bnString += listBetNumber[i];
		}
		return bnString;
	}

	/// <summary>
	/// Null or empty input returns before Clear, so a missing key keeps the current list; otherwise
	/// each comma piece must parse as an int, e.g. "5,10,5" gives [5,10,5].
	/// </summary>
	public void SetBetNumberString( string bnString ) {
		if( string.IsNullOrEmpty( bnString ) ) {
			return;
		}

		listBetNumber.Clear();
		string[] ary = bnString.Split( ',' );
		for( int i = 0; i < ary.Length; i++ ) {
			listBetNumber.Add( int.Parse( ary[i] ) );
		}
	}

	public string GetSlotResultString() {
		string srString = string.Empty;
		for( int i = 0; i < listSlotResult.Count; i++ ) {
			if( 0 < i ) {
				srString += ",";
			}
			srString += listSlotResult[i];
		}
		return srString;
	}

	public void SetSlotResultString( string srString ) {
		if( string.IsNullOrEmpty( srString ) ) {
			return;
		}

		// Repeats until no "KEY" remains, because one removal can join letters into a new one:
		// "KKEYEY" becomes "KEY" after one pass and empty after the next.
		while( true ) {
			if( -1 != srString.IndexOf( "KEY") ) {
				srString = srString.Replace( "KEY", string.Empty );
			} else {
				break;
			}
		}

		string[] ary = srString.Split( ',' );
		listSlotResult.Clear();
		for( int i = 0; i < ary.Length; i++ ) {
			listSlotResult.Add( ary[i] );
		}
	}

	/// <summary>
	/// Ignores null and any count other than two; both entries must be boxed ints.
	/// </summary>
	public void SetFreeGameCountFromServer( ArrayList _arrayList ) {
		if( ( null == _arrayList ) || ( 2 != _arrayList.Count ) ) {
			return;
		}
		freeGameLimitCount[0] = (int)_arrayList[0];
		freeGameLimitCount[1] = (int)_arrayList[1];
	}

	public string ConvertIntArrayToString( int[] _array ) {
		StringBuilder sb = new StringBuilder();
		for( int i = 0; i < _array.Length; i++ ) {
			if( 0 != i ) {
				sb.Append( "," );
			}
			sb.Append( _array[i].ToString() );
		}
		return sb.ToString();
	}

	public void ConvertStringToIntArray( string srString, int[] _array ) {
		if( string.IsNullOrEmpty( srString ) ) {
			return;
		}

		string[] ary = srString.Split( ',' );
		// A length mismatch is only logged; parsing still runs over every piece of the string.
		if( _array.Length != ary.Length ) {
			GoeLogManager.Instance.LogError( "ConvertStringToIntArray " + _array.Length +  " " + ary.Length );
		}

		for( int i = 0; i < ary.Length; i++ ) {
			_array[i] = int.Parse( ary[i] );
		}
	}

	public bool IsFreeGame() {
		return 0 < freeGameCount;
	}

	/// <summary>
	/// True only while at least one more free game follows this one: a count of 2 gives true, and 1
	/// or 0 gives false.
	/// </summary>
	public bool IsNextFreeGame() {
		return 0 < ( freeGameCount - 1 );
	}

	/// <summary>
	/// Returns the HP left after _damage, floored at 0, without changing enemyHp: 30 HP and 50
	/// damage give 0.
	/// </summary>
	public int EnemyAddDamage( int _damage ) {
		int val = enemyHp;
		val -= _damage;
		if( 0 > val ) {
			val = 0;
		}
		return val;
	}

	public void SetEnemyHp( int _value ) {
		enemyHp = _value;
		if( 0 > enemyHp ) {
			enemyHp = 0;
		}
	}

	/// <summary>
	/// Damage equal to the remaining HP counts as dead: 30 HP and 30 damage give true.
	/// </summary>
	public bool IsEnemyDead( int _damage ) {
		return 0 >= ( enemyHp - _damage );
	}

	/// <summary>
	/// Scans every table row for this enemyId. The row whose defeat_count equals enemyDefeatCount
	/// supplies max HP, reward and level, and maxDefeatCount becomes the highest defeat_count seen.
	/// If no row matches, enemyLv stays 1 and the other stats keep their old values.
	/// </summary>
	public void UpdateDefeatInfo() {
		maxDefeatCount = 0;
		enemyLv = 1;
		GoeTableData tableObj = GoeDataTableManager.Instance.GetTableData( "mst_casino_slot_defeat" );
		for( int i = 0; i < tableObj.GetDataCount(); i++ ) {
			int ei = tableObj.GetIntFromIndex( i, "enemy_id" );
			if( enemyId != ei ) {
				continue;
			}
			int dc = tableObj.GetIntFromIndex( i, "defeat_count" );
			if( enemyDefeatCount == dc ) {
				enemyMaxHp              = tableObj.GetIntFromIndex( i, "hp" );
				enemyCompleteRewardMedal= tableObj.GetIntFromIndex( i, "reward" );
				enemyLv                 = tableObj.GetIntFromIndex( i, "enemy_lv" );
			}
			if( maxDefeatCount < dc ) {
				maxDefeatCount = dc;
			}
		}
	}

	/// <summary>
	/// True for the states from SS_SPIN_REEL through SS_RESULT, so BET, TAP_MAIN_BUTTON and PLAN
	/// skip settling.
	/// </summary>
	private bool IsPostCalcResult() {
		if( ( slotState == SLOT_STATE.SS_SPIN_REEL ) ||
			( slotState == SLOT_STATE.SS_IDLE ) ||
			( slotState == SLOT_STATE.SS_STOP ) ||
			( slotState == SLOT_STATE.SS_FREE_GAME_LOT ) ||
			( slotState == SLOT_STATE.SS_RESULT ) )  {

			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds addMedal to the casino medals, then either settles the enemy or uses up one free game.
	/// Example without abort: freeGameCount 3 with isFreeGameStart false takes the decrement branch
	/// and leaves 2; at 1, IsNextFreeGame is false, so the enemy is settled and the count drops to
	/// 0.
	/// </summary>
	public void PostCalcResult( bool _isAbort ) {
		if( false == IsPostCalcResult() ) {
			return;
		}

		long newMedal = GoeDynamicStatusManager.Instance.casinoInfo.GetAddCasinoMedal( addMedal );
		GoeDynamicStatusManager.Instance.casinoInfo.SetCasinoMedal( newMedal );

		// An abort during a run of free games ends them early, so the stored isEnemyDead is
		// overwritten with whether the pending damage alone kills the enemy.
		if( _isAbort && IsNextFreeGame() ) {
			isEnemyDead = IsEnemyDead( enemyAddDamage );
		}

		if( ( false == IsNextFreeGame() && ( false == isFreeGameStart) ) || _isAbort ) {
			if( isEnemyDead ) {

				newMedal = GoeDynamicStatusManager.Instance.casinoInfo.GetAddCasinoMedal( enemyCompleteRewardMedal );
				GoeDynamicStatusManager.Instance.casinoInfo.SetCasinoMedal( newMedal );
				enemyDefeatCount++;
				enemyAddDefeatCount++;

				// Caps the count at the table's highest defeat_count: with a maximum of 5, a sixth
				// defeat stays at 5, so the last row's stats are reused.
				if( maxDefeatCount < enemyDefeatCount ) {
					enemyDefeatCount = maxDefeatCount;
				}
				UpdateDefeatInfo();
				SetEnemyHp( enemyMaxHp );
			} else {
				int nextEnemyHp = EnemyAddDamage( enemyAddDamage );
				SetEnemyHp( nextEnemyHp );
			}
			// Cleared after settling, so the next round starts with no pending damage and no free
			// games.
			enemyAddDamage = 0;
			freeGameCount = 0;
		} else if( false == isFreeGameStart ) {
			freeGameCount--;
		}
	}
}
