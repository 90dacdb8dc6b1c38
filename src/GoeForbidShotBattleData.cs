using UnityEngine;

/*
 *  @class GoeForbidShotBattleData
 *  @brief シュート使用禁止バトル情報 ステージ配布情報テーブルからデータを読み込み取得する
 */
public class GoeForbidShotBattleData {
	public int StageId { get; private set; } // ステージID
	public bool IsForbidShotBattle { get; private set; } // シュート使用禁止バトルかどうか
	public int ForbidShotCount { get; private set; } // シュート使用禁止回数

	/*
	 *  constructor
	 */
	public GoeForbidShotBattleData() {
		Initialize();
	}

	/*
	 *  @fn private void Initialize()
	 *  @brief 変数を初期化する
	 */
	private void Initialize() {
		StageId = 0;
		IsForbidShotBattle = false;
		ForbidShotCount = 0;
	}

	/*
	 *  @fn public void InitializeSet( int stageId )
	 *  @brief バトル開始時に呼び出し、データを取得する
	 *  @param stageId ステージID
	 */
	public void InitializeSet( int stageId ) {
		// Resets first so stale values from a previous stage never remain when the stage row or
		// column is missing.
		Initialize();
		StageId = stageId;

		if( GoeDataTableManager.Instance != null ) {
			GoeTableData table = GoeDataTableManager.Instance.GetTableData( "stagedatas" );
			if( table != null && table.ContainsId( StageId ) ) {
				// 開始時シュート不可回数
				if( table.ContainsKey( "forbid_shot_count" ) ) {
					ForbidShotCount = table.GetIntFromId( StageId, "forbid_shot_count" );

					// Only a positive count from the table marks a shot-ban battle; zero or a
					// negative value leaves shots allowed.
					if( ForbidShotCount > 0 ) {
						IsForbidShotBattle = true;
					}
				}
			}
		}

	}
}
