/*
 * Loads one stage's forced-attribute settings from the "stagedatas" table and returns the positive
 * or negative rate that fits the stage's star rank. InitializeSet clears everything, then reads
 * suddenly_tecnical_flg as the battle type. The six rates are read only when that type is not
 * None, each converted from units of 1/10000. GetPositiveRate and GetNegativeRate choose one of
 * three rank bands. Any rate whose key is missing, and every rate in a normal battle, keeps its
 * default of 1.
 */
using UnityEngine;

/*
 *  @class GoeForcedAttributeBattleData
 *  @brief 属性強制バトル情報 ステージ配布情報テーブルからデータを読み込み取得する
 */
public class GoeForcedAttributeBattleData {
	public int StageId { get; private set; } // ステージID
	/// <summary>
	/// Only the band checks in the Get methods read it; InitializeSet stores whatever is passed.
	/// </summary>
	public int StageRank { get; private set; } // 星1~15

	public float PositiveRateFromStageRank1To5 { get; private set; } // ★１～５のバトル時、属性優位判定に加算する割合
	public float PositiveRateFromStageRank6To10 { get; private set; } // ★６～１０のバトル時、属性優位判定に加算する割合
	public float PositiveRateFromStageRank11To15 { get; private set; } // ★１１～１５のバトル時、属性優位判定に加算する割合

	public float NegativeRateFromStageRank1To5 { get; private set; } // ★１～５のバトル時、属性優位判定から減算する割合
	public float NegativeRateFromStageRank6To10 { get; private set; } // ★６～１０のバトル時、属性優位判定から減算する割合
	public float NegativeRateFromStageRank11To15 { get; private set; } // ★１１～１５のバトル時、属性優位判定から減算する割合

	/// <summary>
	/// Values are cast straight from the table's integer, so 0, 1 and 2 map to these in order.
	/// </summary>
	enum BattleTypes {
		None, // 通常バトル
		ForcedAttribute, // 属性強制
		ForcedAttributeResurrection, // 属性強制復活バトル
	}

	BattleTypes m_BattleType;

	/*
	 *  constructor
	 */
	public GoeForcedAttributeBattleData() {
		Initialize();
	}

	/*
	 *  @fn private void Initialize()
	 *  @brief 変数を初期化する
	 */
	private void Initialize() {
		StageId = 0;
		StageRank = 0;
		// A rate of 1 is the value left when the table supplies none.
		PositiveRateFromStageRank1To5 = 1f;
		PositiveRateFromStageRank6To10 = 1f;
		PositiveRateFromStageRank11To15 = 1f;
		NegativeRateFromStageRank1To5 = 1f;
		NegativeRateFromStageRank6To10 = 1f;
		NegativeRateFromStageRank11To15 = 1f;
		m_BattleType = BattleTypes.None;
	}

	/*
	 *  @fn public void InitializeSet( int stageId, int stageRank )
	 *  @brief バトル開始時に呼び出し、データを取得する
	 *  @param stageId ステージID
	 *  @param stageRank ステージランク
	 */
	public void InitializeSet( int stageId, int stageRank ) {
		Initialize();
		StageId = stageId;
		StageRank = stageRank;
		
		// Without a table manager, the stage row or the keys, all defaults from Initialize remain.
		if( GoeDataTableManager.Instance != null ) {
			GoeTableData table;
			
			// ステージ配布情報テーブル
			table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
			if( table != null && table.ContainsId( StageId ) ) {
				// 属性強制フラグ
				if( table.ContainsKey( "suddenly_tecnical_flg" ) ) {
					// No range check is done: 2 becomes ForcedAttributeResurrection, and an
					// unlisted number such as 3 is still not None, so it counts as forced.
					m_BattleType = (BattleTypes)table.GetIntFromId(StageId, "suddenly_tecnical_flg");
				}

				if (IsForcedAttributeBattle()) {
					// ★１～５のバトル時、属性優位判定に加算する割合
					if (table.ContainsKey("good_point_1_5"))
					{
						// Example: a stored 12000 becomes 1.2 and 5000 becomes 0.5.
						PositiveRateFromStageRank1To5 = table.GetIntFromId(StageId, "good_point_1_5") * 0.0001f;
					}

					// ★６～１０のバトル時、属性優位判定に加算する割合
					if (table.ContainsKey("good_point_6_10"))
					{
						PositiveRateFromStageRank6To10 = table.GetIntFromId(StageId, "good_point_6_10") * 0.0001f;
					}

					// ★１１～１５のバトル時、属性優位判定に加算する割合
					if (table.ContainsKey("good_point_11_15"))
					{
						PositiveRateFromStageRank11To15 = table.GetIntFromId(StageId, "good_point_11_15") * 0.0001f;
					}

					// ★１～５のバトル時、属性優位判定から減算する割合
					if (table.ContainsKey("bad_point_1_5"))
					{
						NegativeRateFromStageRank1To5 = table.GetIntFromId(StageId, "bad_point_1_5") * 0.0001f;
					}

					// ★６～１０のバトル時、属性優位判定から減算する割合
					if (table.ContainsKey("bad_point_6_10"))
					{
						NegativeRateFromStageRank6To10 = table.GetIntFromId(StageId, "bad_point_6_10") * 0.0001f;
					}

					// ★１１～１５のバトル時、属性優位判定から減算する割合
					if (table.ContainsKey("bad_point_11_15"))
					{
						NegativeRateFromStageRank11To15 = table.GetIntFromId(StageId, "bad_point_11_15") * 0.0001f;
					}
				}
			}
		}
	}

	/*
	 *  @fn public float GetPositiveRate()
	 *  @brief バトル時、属性優位判定に加算する割合を取得する
	 *  @return 加算する割合
	 */
	public float GetPositiveRate() {
		// Ranks 11 and above, including any above 15, use the top band; 6 to 10 use the middle
		// band; anything below 6, including 0, uses the 1–5 band.
		if ( StageRank >= 11 ) {
			return PositiveRateFromStageRank11To15;
		}
		else if ( StageRank >= 6 ) {
			return PositiveRateFromStageRank6To10;
		}
		else {
			return PositiveRateFromStageRank1To5;
		}
	}

	/*
	 *  @fn public float GetNegativeRate()
	 *  @brief バトル時、属性優位判定から減算する割合を取得する
	 *  @return 減算する割合
	 */
	public float GetNegativeRate() {
		// Same rank bands as GetPositiveRate.
		if ( StageRank >= 11 ) {
			return NegativeRateFromStageRank11To15;
		}
		else if ( StageRank >= 6 ) {
			return NegativeRateFromStageRank6To10;
		}
		else {
			return NegativeRateFromStageRank1To5;
		}
	}

	/*
	 *  @fn public bool IsForcedAttributeBattle()
	 *  @brief 属性強制バトルかどうか
	 *  @return 属性強制バトルだった場合はtrue
	 */
	public bool IsForcedAttributeBattle()
	{
		// True for both forced types and for any unlisted non-zero value read from the table.
		return m_BattleType != BattleTypes.None;
	}

	/*
	 *  @fn public bool IsForcedAttributeResurrectionBattle()
	 *  @brief 属性強制復活バトルかどうか
	 *  @return 属性強制復活バトルだった場合はtrue
	 */
	public bool IsForcedAttributeResurrectionBattle()
	{
		return m_BattleType == BattleTypes.ForcedAttributeResurrection;
	}

}
