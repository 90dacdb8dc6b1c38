/*
 * Holds the state of one battle: its waves, missions, buffs, gambler-slot results and tokens, and
 * derives totals from them for play and for the result screen. Init clears everything for a new
 * battle, and ResetData clears per-run progress while keeping the wave objects. AddWaveData then
 * appends waves one at a time. Most per-wave methods index waveDatas directly, and when exWaveFlag
 * is set they treat its last element as the EX wave, which many totals skip through CheckExWave.
 * Coin pickups go through GetStageCoin and GetDropItemType, which add the summed coin-up buff from
 * GetBuffValue and update each wave's running totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dranoria.Quest;
using System.Linq;
using UnityEngine;

/// <summary>
/// ログイン・ログアウト以外の戦闘処理に成功した時のデータ記憶用。
/// </summary>
[Serializable]
public partial class NorvaLixData2
{
	//受信状態
	public enum DataState
	{
		/// <summary>
		/// IsSuccess compares against Success only, so the in-progress values and both error values
		/// all count as not successful.
		/// </summary>
		None,
		Download,
		Result,

		Success,
		ErrorTimeout,
		ErrorServer,
	}

	/// <summary>
	/// Sets the size of the arrays returned by GetDropGetsList and the other result-count methods,
	/// so at most ten entries are reported.
	/// </summary>
	public const int MAX_WAVE_POP = 10;
	public const int MAX_POP_INFO_INDEX = 56;
	public const int LIMIT_NORMAL_POP_INDEX = 50;
	public const int INDEX_RAG_BAG = 53;
	public const int INDEX_PLATINUM = 54;

	public static readonly int[] INDEX_THIEF_BOX = new int[] {
		50, 51, 52, 55
	};

	/// <summary>
	/// Length of missions, missionValues and both completed-mission arrays as allocated in Init and
	/// ResetData.
	/// </summary>
	public const int MissionMax = 3;
	/// <summary>
	/// Multiplier for a TypeB stage coin over stageCoinValue; with a base of 20, a TypeB coin is
	/// worth 100 before buffs.
	/// </summary>
	public const int CoinTypeBMul = 5;
	public const int AttackOrderMax = 10;

	public const int SLOT_LIMIT = 200;
	public const int LIMIT_SLOT_BOX = 99;
	public const int LIMIT_SLOT_EXP = 999;

	//--- プレイヤーデータ
	public System.Collections.Hashtable BattlePlanningHash;
	public System.Collections.Hashtable BattleResultHash;

	public NorvaLix.BattleStageType battleStageType;

	//--- 報酬条件 ※順番依存
	public int[] missions;
	//--- 報酬条件達成状態
	public int[] missionValues;
	public string resultBgmName;
	public float resultBgmVolume = 0.5f;

	//--- 戦闘情報 ※順番依存
	public bool exWaveFlag;
	/// <summary>
	/// Ordered by wave; when exWaveFlag is true, the last element is the EX wave.
	/// </summary>
	public NorvaLixWaveData[] waveDatas;

	//--- フレンドプリンセス情報
	public GoeCharacterInfo friendInfo;

	//--- 報酬情報
	// 最初にクリアした条件
	public int[] oldCompleteMissions;
	// クリアした条件
	public int[] completeMissions;

	/// <summary>
	/// アクセサリ装備情報のID.
	/// </summary>
	public int playerPrincessAcceID;

	/// <summary>
	/// プレイヤーのお姫様が持ってる装備品（アクセサリ）情報.
	/// </summary>
	public GoePrincessEquipItem.MainEffectType playerPrincessAcceBuff;

	public int playerPrincessAcceBuffValue;


	/// <summary>
	/// PlayerPrincessBuff feeds GetBuffValue with both its main and sub values, FriendPrincessBuff
	/// with its main value only.
	/// </summary>
	public GoePrincessEquipItems PlayerPrincessBuff = new GoePrincessEquipItems();
	public GoePrincessEquipItems FriendPrincessBuff = new GoePrincessEquipItems();

	/// <summary>
	/// NPCのバフを突っ込む場所
	/// </summary>
	public List<BriterenNpcBuff> NpcBuffs = new List<BriterenNpcBuff>();
	/// <summary>
	/// NPCバフを一時停止。コインメタルが画面に来たときだけバフを有効にしたい場合などに使う。アクティベート。
	/// </summary>
	public List<BriterenNpcBuff> PauseNpcBuffs = new List<BriterenNpcBuff>();

	//期間限定衣装が同時に装備したとき
	public List<GoeSpecialStageDressBuff> SpecialStageDressBuffs = new List<GoeSpecialStageDressBuff>();
	//バフ取得画面に出力する期間限定衣装のバフ
	public List<GoeSpecialStageDressBuff> LabelGUISpecialStageDressBuffs = new List<GoeSpecialStageDressBuff>();

	/// <summary>
	/// Returned unchanged by GetStageCoinBuff; nothing in this class changes it after
	/// initialisation.
	/// </summary>
	public int coinBuff = 1;
	public int dropBuff = 1;

	//--- ゲームブラー盤データ（7個の合計）
	public int[] resultGamblerSlot;
	public int IndexGamblerSlot;
	/// <summary>
	/// Seven counters; GetGoldenTimeSum multiplies index 6 by gamblerGoldenTimeValue. Init and
	/// ResetData replace it with a zeroed array.
	/// </summary>
	public int[] summaryGamblerSlot = new int[7];
	/// <summary>
	/// Starts at 1 here, but Init sets it to 0, so golden-time gold stays zero after Init until
	/// something assigns a value.
	/// </summary>
	public int gamblerGoldenTimeValue = 1;
	//gamblerDropInfo[0]==サイコロの目
	//gamblerDropInfo[1]==ドロップ出した個数
	//gamblerDropInfo[2]==ドロップ出したアイテムID
	public int[] gamblerDropInfo = null;
	public int[] gamblerDropInfoEX = null;
	public int[] poolEXP = new int[4];	// カジノチェストで取得したEXP(OVER_XXの後のEXPのみ)
	public GoeGamblerGirlsSlotData GamblerGirlsSlotData = new GoeGamblerGirlsSlotData();

	//受信状態
	public DataState state;
	//戦闘を作った時のトークン
	public int token;
	//戦闘終了時のトークン　+ フレンドトークンが変わったかどうかトークンを使う。成功した時のみクリアする。サーバーに送るのがcheckTokenなので名前間違えると大変
	public int otr_token;
	//EXウェーブを選ばなかった時の選択肢プラス。今何番目のEXプラスかみるために使う。0が何も選択してない状況。
	public int exWaveSelectResult;
	//ベットします画面の表示タイプ。
	public NorvaLix.SkillPreviewType skillPreviewType;
	public UltimateInfo ultimateInfo;


	public int itemIdForPerfectClearBonus;
	public int itemClearanceForPerfectClearBonus;

    //各プリンセスの使用回数を入れておく箱
    public int PlayerPrincessSkillCount;
    public int FriendPrincessSkillCount;

	/// <summary>
	/// プレーヤープリンセスのロケットパンチ使用数。
	/// </summary>
	public int PlayerPrincessKickNum;

	/// <summary>
	/// フレンドプリンセスのロケットパンチ使用数。
	/// </summary>
	public int FriendPrincessKickNum;

	/// <summary>
	/// Adds golden-time gold to the crown gold reported by GamblerGirlsSlotData; 4 golden-time hits
	/// at 250 each plus 300 crown gold gives 1300.
	/// </summary>
	public long GetGoldenTimeSum()
	{
		//金の針盤スロットの正式獲得ゴールド	(クラウンのあたりで獲得したゴールドはない。針盤で獲得したゴールドが正式なゴールド)
		long sum = 0;
        if (summaryGamblerSlot != null)
        {
            int summaryGoldenTimeCount = summaryGamblerSlot[6];
            // The count is cast to long before multiplying, so a large count times a large value
            // does not overflow int.
            sum = (long)summaryGoldenTimeCount * gamblerGoldenTimeValue;
        }
		sum += GamblerGirlsSlotData.GetTotalCrownValue();
		return sum;
	}

	public bool IsSuccess()
	{
		return state == DataState.Success;
	}

	/// <summary>
	/// ログインとログアウト以外
	/// </summary>
	/// <param name='clearFriendInfo'>
	/// フレンド情報を初期化するか.
	/// </param>
	public void Init(bool clearFriendInfo = true)
	{
		// Drops all waves, so waves must be added again with AddWaveData before any per-wave call;
		// the mission arrays are reallocated at MissionMax length.
		exWaveFlag = false;
		waveDatas = null;
		missions = new int[MissionMax];
        missionValues = new int[MissionMax];
        token = 0;
		otr_token = 0;

		// The hashtables are cleared rather than replaced, so any other holder of the same
		// instances sees them emptied.
		if (BattlePlanningHash != null) { BattlePlanningHash.Clear(); }
		if (BattleResultHash != null) { BattleResultHash.Clear(); }

		exWaveSelectResult = 0;

		// An existing friend record is kept only when clearFriendInfo is false; otherwise a fresh
		// one is created, so friendInfo is never null after Init.
		if (friendInfo == null || clearFriendInfo)
		{
			friendInfo = new GoeCharacterInfo();
		}

		//プリンセスバフの初期化
		PlayerPrincessBuff.clear();
		playerPrincessAcceID = 0;
		playerPrincessAcceBuff = GoePrincessEquipItem.MainEffectType.None;
		playerPrincessAcceBuffValue = 0;

		FriendPrincessBuff.clear();
		NpcBuffs.Clear();
		PauseNpcBuffs.Clear();
		SpecialStageDressBuffs.Clear();
		LabelGUISpecialStageDressBuffs.Clear();

		resultGamblerSlot = null;
		summaryGamblerSlot = new int[7];
		IndexGamblerSlot = 0;
		gamblerDropInfo = null;
		gamblerDropInfoEX = null;
		// Golden-time value is zeroed here, not reset to the field's starting value of 1.
		gamblerGoldenTimeValue = 0;
		GamblerGirlsSlotData.Initialize();

		// waveDatas is already null at this point, so ResetData only resets missions, the gambler
		// indexes and the girls' slot data.
		ResetData();

		PlayerPrincessSkillCount = 0;
		FriendPrincessSkillCount = 0;

		PlayerPrincessKickNum = 0;
		FriendPrincessKickNum = 0;
	}

	/// <summary>
	/// 戦闘を登録する(ウェーブを追加)。
	/// </summary>
	public NorvaLixWaveData AddWaveData()
	{
		// Grows the array by one on every call and copies the old references across. It returns
		// the new wave already initialised so the caller can fill it in place.
		int waveNum = 0;
		if(waveDatas != null){ waveNum = waveDatas.Length; }
		waveNum++;

		NorvaLixWaveData[] waves = new NorvaLixWaveData[waveNum];
		if(waveDatas != null)
		{
			for (int i = 0; i < waveDatas.Length; i++)
			{
				waves[i] = waveDatas[i];
			}
		}

		NorvaLixWaveData newWaveData = new NorvaLixWaveData();
		newWaveData.Init();

		waves[waveNum-1] = newWaveData;
		waveDatas = waves;

		return newWaveData;
	}

	/// <summary>
	/// ウェーブ情報を取得する.
	/// </summary>
	/// <returns>The wave data.</returns>
	/// <param name="waveIndex">Wave index.</param>
	public NorvaLixWaveData GetWaveData(int waveIndex)
	{
		// Returns null only when no waves exist; an index outside the array throws.
		if(waveDatas == null){ return null; }
		return waveDatas[waveIndex];
	}

	/// <summary>
	/// ウェーブの総数を取得する.
	/// </summary>
	/// <returns>The wave count.</returns>
	public int GetWaveCount()
	{
		if(waveDatas == null){ return 0; }
		return waveDatas.Length;
	}

	/// <summary>
	/// exウェーブ以外数取得する
	/// </summary>
	/// <returns></returns>
	public int GetWaveCountNotEx()
	{
		if (waveDatas == null) { return 0; }
		// When the EX flag is set, the final wave is not counted, so three waves with EX give 2.
		if (!exWaveFlag) { return waveDatas.Length; }
		return waveDatas.Length - 1;
	}


	/// <summary>
	/// ポップ番号に該当する敵のIDを取得する.
	/// </summary>
	/// <returns>The wave data.</returns>
	/// <param name="waveIndex">ウェーブIndex.</param>
	/// <param name="popid">ポップ番号.</param>
	public int GetEnemyID(int waveIndex, int popid)
	{
		//データが無い時
		if (waveDatas == null || waveIndex >= waveDatas.Length) { return 0; }

		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// Pop numbers are 1-based: popid 1 reads enemyPops[0], and 0 or anything past the pop
		// count returns 0.
		popid--;
		//見つからない時
		if (popid < 0 || popid >= waveData.enemyPops.Length) { return 0; }
		return waveData.enemyPops[popid].enemyID;
	}

	/// <summary>
	/// ウェーブごとのコイントスのコインを付与する.
	/// </summary>
	/// <param name="waveIndex">ウェーブのIndex.</param>
	/// <param name="num">設定する個数.</param>
	public void SetStageCoin(int waveIndex, int num)
	{
		if (waveDatas == null) { return; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// The slot count is raised to at least A+B so every coin fits; slots past A+B stay at the
		// array's default value.
		num = Mathf.Max(num, (waveData.stageCoinCountA + waveData.stageCoinCountB));
		//null
		if (num == 0)
		{
			// No coins and no requested slots leave coinList null, which GetStageCoinType and
			// GetStageCoinPutCount treat as empty.
			waveData.coinList = null;
			return;
		}

		//格納
		waveData.coinList = new NorvaLix.StageCoin[num];
		// Fills TypeA first, then TypeB; with A=3, B=2 and num 5, the list starts as A,A,A,B,B
		// before mixing.
		int count = 0;
		//Aを最初に入れる。
		for (int i = 0; i < waveData.stageCoinCountA; i++)
		{
			waveData.coinList[count] = NorvaLix.StageCoin.TypeA;
			count++;
		}
		//次にBを入れる。
		for (int i = 0; i < waveData.stageCoinCountB; i++)
		{
			waveData.coinList[count] = NorvaLix.StageCoin.TypeB;
			count++;
		}

		//並び換えする為に、.入れ替えを30回する。適当な回数。とりあえず、上に専用コイン、下に一般コインみたいな形になるのを防ぐ。
		for (int i = 0; i < 30; i++)
		{
			// Random.Range with int bounds excludes the upper bound, so both positions fall in
			// 0..num-1; a swap may pick the same slot twice.
			int pos1 = UnityEngine.Random.Range(0, num);
			int pos2 = UnityEngine.Random.Range(0, num);
			NorvaLix.StageCoin tmp = waveData.coinList[pos1];
			waveData.coinList[pos1] = waveData.coinList[pos2];
			waveData.coinList[pos2] = tmp;
		}
	}

	/// <summary>
	/// Uses the same sizing rule as SetStageCoin, with every filled slot set to Tiara and no
	/// mixing, since all entries are alike.
	/// </summary>
	public void SetStageTiara(int waveIndex, int num)
	{
		if (waveDatas == null) { return; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		num = Mathf.Max(num, waveData.stageTiaraNum);

		if (num == 0)
		{
			waveData.tiaraList = null;
			return;
		}

		//格納
		waveData.tiaraList = new NorvaLix.StageCoin[num];
		int count = 0;
		for (int i = 0; i < waveData.stageTiaraNum; i++)
		{
			waveData.tiaraList[count] = NorvaLix.StageCoin.Tiara;
			count++;
		}
	}


	/// <summary>
	/// ステージコインが配置される箇所の数を取得する.
	/// </summary>
	/// <returns>The stage coin count.</returns>
	public int GetStageCoinPutCount(int waveIndex)
	{
		if (waveDatas == null) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];

		int count = 0;
		if (waveData.coinList != null)
		{
			for (int i = 0; i < waveData.coinList.Length; i++)
			{
				// Counts every slot whose value is anything other than None.
				if (waveData.coinList[i] != NorvaLix.StageCoin.None)
				{
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the configured tiara count, not the length of tiaraList.
	/// </summary>
	public int GetStageTiaraPutCount(int waveIndex)
	{
		if (waveDatas == null) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		return waveData.stageTiaraNum;
	}

	/// <summary>
	/// exウェーブか調べる。
	/// </summary>
	/// <returns></returns>
	public bool CheckExWave(int waveIndex)
	{
		if (waveDatas == null) { return false; }
		if (exWaveFlag == false) { return false; }
		// Only the final wave can be EX, and only when exWaveFlag is set.
		if (waveIndex == waveDatas.Length - 1) { return true; }
		return false;
	}

	/// <summary>
	/// 有料ウェーブか確認する。
	/// </summary>
	/// <returns>The pay wave.</returns>
	/// <param name="waveIndex">Wave index.</param>
	public bool CheckPayWave(int waveIndex)
	{
		if (waveDatas == null) { return false; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// A wave counts as paid whenever its base ticket count is above zero.
		return waveData.stagePayTicketNumber > 0;
	}

	/// <summary>
	/// 有料ウェーブで選択したことある場合、その結果を取得する.
	/// </summary>
	/// <returns>0=>無効 1=>無料, 2以上=>有料.</returns>
	/// <param name="waveIndex">Wave index.</param>
	public int GetPayWaveResult(int waveIndex)
	{
		if (waveDatas == null) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		return waveData.payWaveSelectResult;
	}

	/// <summary>
	/// 有料ウェーブで選択した結果を設定する.
	/// </summary>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="result">0=>無効 1=>無料, 2以上=>有料.</param>
	public void SetPayWaveResult(int waveIndex, int result)
	{
		if (waveDatas == null) { return; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		waveData.payWaveSelectResult = result;
	}

	/// <summary>
	/// 指定したウエーブの有料ウエーブの基礎消費チケット数を取得する
	/// </summary>
	public int GetWavePayTicketCount(int waveIndex)
	{
		if (waveDatas == null) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		return waveData.stagePayTicketNumber;
	}

	/// <summary>
	/// このステージの全コインを配置できる数を取得する
	/// </summary>
	public int GetStageCoinPutCount()
	{
		if (waveDatas == null) { return 0; }
		int count = 0;
		int waveIndex = 0;
		for (int i = 0; i < waveDatas.Length; i++)
		{
			// EX waves are left out of the stage-wide coin slot count, while the tiara count below
			// includes every wave.
			if (!CheckExWave(waveIndex))
			{ count += GetStageCoinPutCount(waveIndex); }
			waveIndex++;
		}
		return count;
	}
	public int GetStageTiaraPutCount()
	{
		if (waveDatas == null) { return 0; }
		int count = 0;
		for (int i = 0; i < waveDatas.Length; i++)
		{
			count += GetStageTiaraPutCount(i);
		}
		return count;
	}

	/// <summary>
	/// このステージの全コインの合計金額を求める。ゴールデンタイム達成のゴールドも含める。
	/// </summary>
	/// <returns>The total coin value.</returns>
	public long GetTotalCoinValue()
	{
		if (waveDatas == null) { return 0; }
		long total = 0;
		foreach(NorvaLixWaveData waveData in waveDatas)
		{
			// Sums each wave's buffed total, including the EX wave, and then adds golden-time and
			// crown gold through GetGoldenTimeSum.
			total += waveData.totalCoin;
		}
		//ゴールデンタイム分を足す
		total += GetGoldenTimeSum();
		return total;
	}

	/// <summary>
	/// Removes tiara value from each wave's buffed total; two tiaras at price 500 on a wave with
	/// totalCoin 1600 leave 600. Golden-time gold is not added here.
	/// </summary>
	public long GetTotalCoinValueWithoutTiara()
	{
		if (waveDatas == null) { return 0; }
		long total = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			total += waveData.totalCoin;
			total -= waveData.totalTiaraCount * waveData.GetTiaraPrice();
		}
		return total;
	}

	/// <summary>
	/// このステージの全クラウンの数を取得する
	/// </summary>
	public int GetTotalCrownCount()
	{
		if (waveDatas == null) { return 0; }
		int total = 0;
		int waveIndex = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			// Skips the EX wave; GetTotalCrownCountEx below counts every wave.
			if (!CheckExWave(waveIndex))
			{ total += waveData.totalCrownCount; }
			waveIndex++;
		}
		return total;
	}
	public int GetTotalCrownCountEx()
	{
		if (waveDatas == null) { return 0; }
		int total = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			total += waveData.totalCrownCount;
		}
		return total;
	}
	public int GetTotalCrownCount(int waveIndex)
	{
		if (waveDatas == null) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		return waveData.totalCrownCount;
	}

	public int GetTotalTiaraCount(int waveIndex)
	{
		if (waveDatas == null) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		return waveData.totalTiaraCount;
	}
	/// <summary>
	/// Counts the configured A and B coins across all waves, including EX; GetStageCoinCountNotEx
	/// skips the EX wave.
	/// </summary>
	public int GetStageCoinCount()
	{
		if (waveDatas == null) { return 0; }
		int count = 0;
		foreach(NorvaLixWaveData waveData in waveDatas)
		{
			//コインの最大数
			count += waveData.stageCoinCountA + waveData.stageCoinCountB;
		}
		return count;
	}
	public int GetStageCoinCount(int waveIndex)
	{
		if (waveDatas == null) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		//コインの最大数
		int count = waveData.stageCoinCountA + waveData.stageCoinCountB;
		return count;
	}

	public int GetStageTiaraCount(int waveIndex)
	{
		if (waveDatas == null) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		//ティアラの最大数
		return waveData.stageTiaraNum;
	}

	/// <summary>
	/// このステージの全コインの数を取得する
	/// </summary>
	public int GetStageCoinCountNotEx()
	{
		if (waveDatas == null) { return 0; }
		int count = 0;
		int waveIndex = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			if (!CheckExWave(waveIndex))
			{
				count += waveData.stageCoinCountA + waveData.stageCoinCountB;
			}
			waveIndex++;
		}
		return count;
	}

	/// <summary>
	/// ウェーブ毎のショット回数を増やす.
	/// </summary>
	/// <param name="waveIndex">Wave index.</param>
	public void AddTotalShotCount(int waveIndex)
	{
		if (waveDatas == null) { return; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// The waveIndex is not range-checked once waves exist.
		waveData.totalShotCount++;
	}

	/// <summary>
	/// ウェーブ毎のショット回数を取得する.
	/// </summary>
	/// <returns>Wave index.</returns>
	/// <param name="includeEx">EXを含むか.</param>
	public int GetTotalShotCount(bool includeEx = true)
	{
		if (waveDatas == null) { return 0; }
		
		int total = 0;
		int waveIndex = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			// With includeEx true, every wave counts; with false, the EX wave is skipped.
			if (!CheckExWave(waveIndex) || includeEx)
			{ total += waveData.totalShotCount; }
			waveIndex++;
		}
		return total;
	}

	/// <summary>
	/// 戦闘データをリセットする.
	/// </summary>
	public void ResetData()
	{
		//各ウェーブのデータをリセット
		if (waveDatas != null)
		{
			for (int i = 0; i < waveDatas.Length; i++)
			{
				// HP totals are reinitialised before each wave's own reset; the wave objects are
				// kept, so the stage layout survives a reset.
				waveDatas[i].InitTotalHp();
				waveDatas[i].ResetData();
			}
		}
		//報酬情報をリセット
		completeMissions = new int[MissionMax];
		// The completed-mission arrays are replaced with zeroed ones of MissionMax length.
		oldCompleteMissions = new int[MissionMax];
		//EXウェーブの分岐リセット
		exWaveSelectResult = 0;
		//景品選択リセット
		IndexGamblerSlot = 0;
		// Gambler progress restarts from zero, which also makes GetDropItemCount ignore the
		// gambler summary until IndexGamblerSlot rises above 0.
		summaryGamblerSlot = new int[7];

		GamblerGirlsSlotData.ResetData();
	}

	/// <summary>
	/// ウェーブ毎のトータルHPを追加する.
	/// </summary>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="maxHP">Max H.</param>
	public void AddTotalHp(int waveIndex, int nowHP, int maxHP)
	{
		// A missing or empty wave array makes the call do nothing, but an out-of-range index on a
		// non-empty array throws.
		if (waveDatas == null || waveDatas.Length == 0) { return; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// Adds one enemy's maximum and current HP to the wave pool, so after one call per enemy
		// the pool is their sum.
		waveData.totalHp += maxHP;
		waveData.nowHp += nowHP;
	}

	/// <summary>
	/// ウェーブ毎のトータルHPを減らす.
	/// </summary>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="damage">Damage.</param>
	public void SubTotalHp(int waveIndex, long damage, long turedamage)
	{
		if (waveDatas == null || waveDatas.Length == 0) { return; }
		// damage only accumulates into totalDamage, while turedamage also goes into
		// totalTureDamage and is subtracted from nowHp, clamped to 0..totalHp. For example, nowHp
		// 100 with turedamage 150 ends at 0.
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		//趣味嗜好品ダメージ
		waveData.totalDamage += damage;
		//真のダメージ
		waveData.totalTureDamage += turedamage;
		//現在のHP
		waveData.nowHp = UtilFunc.ClampLong(waveData.nowHp - turedamage,0, waveData.totalHp);
	}

	/// <summary>
	/// ウェーブ毎のトータルHPを回復する.
	/// </summary>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="recovery">Recovery.</param>
	public void RecoveryTotalHp(int waveIndex, int recovery,int turerecovery)
	{
		if (waveDatas == null || waveDatas.Length == 0) { return; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// Only turerecovery changes nowHp; with nowHp 90, turerecovery 30 and totalHp 100, the
		// clamp gives 100.
		waveData.nowHp = UtilFunc.ClampLong(waveData.nowHp + turerecovery, 0, waveData.totalHp);
	}

	/// <summary>
	/// ウェーブ毎のトータルHPを取得する.
	/// </summary>
	/// <returns>The total H p.</returns>
	/// <param name="waveIndex">Wave index.</param>
	public float GetTotalHpPercent(int waveIndex)
	{
		if (waveDatas == null || waveDatas.Length == 0) { return 0; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// A zero HP pool returns 0 instead of dividing by zero; otherwise nowHp 30 of 120 gives
		// 0.25.
		if (waveData.totalHp == 0) { return 0; }

		return Mathf.Clamp(waveData.nowHp / (float)waveData.totalHp, 0f, 1f);
	}

	/// <summary>
	/// 倒したフラグを立てる.
	/// </summary>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="popid">Popid.</param>
	public void SetQuestDeadFlag(int waveIndex, int popid)
	{
		if (waveDatas == null || waveDatas.Length == 0) { return; }
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// Uses the same 1-based pop numbering as GetEnemyID; out-of-range numbers are ignored.
		popid--;
		if (popid < 0 || popid >= waveData.enemyPops.Length) { return; }
		waveData.enemyPops[popid].deadFlg = true;
	}

	/// <summary>
	/// 敵のポップ情報を取得する.
	/// </summary>
	/// <returns>The enemy pop info.</returns>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="popid">Popid.</param>
	public EnemyPopInfo2 GetEnemyPopInfo(int waveIndex, int popid)
	{
		// There is no null or wave-range check here, so waves must already exist.
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		popid--;
		//見つからない時
		if (popid < 0 || popid >= waveData.enemyPops.Length) { return null; }
		return waveData.enemyPops[popid];
	}


	/// <summary>
	/// 敵からのドロップアイテムタイプを取得する.
	/// </summary>
	/// <returns>The drop item type.</returns>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="popid">Popid.</param>
	/// <param name="index">Index.</param>
	public NorvaLix.DropItemType GetDropItemType(int waveIndex, int popid, int index, int coinValue, bool isStolen)
	{
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		popid--;
		if (popid < 0 || popid >= waveData.enemyPops.Length) { return NorvaLix.DropItemType.None; }

		NorvaLix.DropItemType dropItemType = waveData.enemyPops[popid].GetDropItemType(index, true, isStolen);

		if (dropItemType == NorvaLix.DropItemType.Coin && !isStolen)
		{
			// Only coin drops that were not stolen pay out: enemyCoin and totalCoin get the base
			// plus the coin-up buff, and totalCoinWithoutBuff gets the base alone. For example,
			// coinValue 10 with a buff of 2 adds 12, 12 and 10.
			waveData.enemyCoin += coinValue + GetBuffValueByCoinUp();
			waveData.totalCoin += (long)coinValue + GetBuffValueByCoinUp();
			waveData.totalCoinWithoutBuff += coinValue;
		}

		return dropItemType;
	}

	/// <summary>
	/// ステージコインのタイプを取得する。
	/// </summary>
	/// <returns>The drop item type.</returns>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="index">Index.</param>
	public NorvaLix.StageCoin GetStageCoinType(int waveIndex, int index)
	{
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		// A null list or an index outside it yields None rather than throwing.
		if (waveData.coinList == null) { return NorvaLix.StageCoin.None; }

		//indexが存在しない時
		if (index < 0 || waveData.coinList.Length <= index) { return NorvaLix.StageCoin.None; }

		return waveData.coinList[index];
	}

	public NorvaLix.StageCoin GetStageTiaraType(int waveIndex, int index)
	{
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		if (waveData.tiaraList == null) { return NorvaLix.StageCoin.None; }

		if(index < 0 || waveData.tiaraList.Length <= index){ return NorvaLix.StageCoin.None; }

		return waveData.tiaraList[index];
	}

	/// <summary>
	/// ステージ中のコイン金額を取得する.
	/// </summary>
	/// <returns>The stage coin.</returns>
	/// <param name="waveIndex">ウェーブのIndex.</param>
	/// <param name="ctype">コインのタイプ.</param>
	public long GetStageCoin(int waveIndex, NorvaLix.StageCoin ctype)
	{
		NorvaLixWaveData waveData = waveDatas[waveIndex];

		long value = 0;
		long allValue = 0;

		//通常金貨の場合
		if (ctype == NorvaLix.StageCoin.TypeA || ctype == NorvaLix.StageCoin.TypeB)
		{
			// TypeB coins are worth CoinTypeBMul times the base; with a base of 20 and a coin-up
			// buff of 3, TypeA pays 23 and TypeB pays 103.
			value = waveData.stageCoinValue;
			switch (ctype)
			{
				case NorvaLix.StageCoin.TypeB: value *= CoinTypeBMul; break;
			}

			allValue = value + GetBuffValueByCoinUp();
			// Each A or B pickup also counts as one crown in the wave, which GetTotalCrownCount
			// sums later.
			waveData.totalCrownCount++;
		}
		//ティアラ
		else if (ctype == NorvaLix.StageCoin.Tiara)
		{
			value = waveData.GetTiaraPrice();

			// Tiaras take no coin-up buff.
			allValue = value;

			waveData.totalTiaraCount++;
		}
		else
		{
			// Any other type returns 0 and leaves every total unchanged.
			return 0;
		}


		//ステージで増えた金額
		waveData.stageCoin += value;
		//合計金額（バフ込）
		waveData.totalCoin += allValue;
		//合計金額（バフ抜き）
		waveData.totalCoinWithoutBuff += value;

		//獲得額を返す
		return allValue;
	}

	/// <summary>
	/// 指定したステージコイン1枚の値を返す.
	/// </summary>
	/// <returns>The stage coin value.</returns>
	/// <param name="waveIndex">Wave index.</param>
	/// <param name="coinType">Coin type.</param>
	public long GetStageCoinValue(int waveIndex, NorvaLix.StageCoin coinType)
	{
		// Performs the same value calculation as GetStageCoin without touching any totals, so it
		// can be called for display without counting a pickup.
		NorvaLixWaveData waveData = waveDatas[waveIndex];

		long value = 0;
		if (coinType == NorvaLix.StageCoin.TypeA || coinType == NorvaLix.StageCoin.TypeB)
		{
			value = waveData.stageCoinValue;
			if (coinType == NorvaLix.StageCoin.TypeB)
			{
				value *= CoinTypeBMul;
			}
			value += GetBuffValueByCoinUp();
		}
		else if (coinType == NorvaLix.StageCoin.Tiara)
		{
			//値段は元の値段
			value = waveData.GetTiaraPrice();
		}
		return value;
	}

	public int GetStageTiaraValue(int waveIndex)
	{
		// Reads the stored tiara price field directly rather than going through GetTiaraPrice as
		// the other coin methods do.
		NorvaLixWaveData waveData = waveDatas[waveIndex];
		return waveData.stageTiaraPrice;
	}

	//Index未指定はやらない
	public void RemoveStageCoin(int waveIndex, int coinIndex)
	{
		// Delegates to the wave, which decides what removal means for coinList; waveIndex is not
		// range-checked.
		waveDatas[waveIndex].RemoveCoin(coinIndex);
	}
	public void RemoveStageTiara(int waveIndex, int tiaraIndex)
	{
		waveDatas[waveIndex].RemoveTiara(tiaraIndex);
	}

	/// <summary>
	/// 全ウェーブで獲得したステージコインの金額を取得する.
	/// </summary>
	/// <returns>The total stage coin.</returns>
	public long GetTotalStageCoin()
	{
		if (waveDatas == null) { return 0; }
		long total = 0;
		int waveIndex = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			// Sums the unbuffed stage coin and tiara value of every wave, including the EX wave.
			total += waveData.stageCoin;
			waveIndex++;
		}
		return total;
	}

	/// <summary>
	/// 全ウェーブの指定したステージコインの枚数を取得する。
	/// </summary>
	public int GetTotalStageCoin(NorvaLix.StageCoin coinType)
	{
		if (waveDatas == null) { return 0; }
		int total = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			switch (coinType)
			{
			// Only TypeA and TypeB have pickup counters; any other type returns 0.
			case NorvaLix.StageCoin.TypeA: total += waveData.getCoinCountA; break;
			case NorvaLix.StageCoin.TypeB: total += waveData.getCoinCountB; break;
			}
		}
		return total;
	}

	public int GetTotalStageTiara()
	{
		if (waveDatas == null) { return 0; }
		int total = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			total += waveData.getTiaraCount;
		}
		return total;
	}



	/// <summary>
	/// プレイヤープリンセスの装備変更時に使用するアクセサリ装備情報を内部に持っておく.
	/// </summary>
	/// <param name="buffId"></param>
	/// <param name="value"></param>
	public void SetPrincessAcceBuffData(int id, GoePrincessEquipItem.MainEffectType buffId, int value)
	{
		// Only stores the values; nothing here applies them to PlayerPrincessBuff.
		playerPrincessAcceID = id;
		playerPrincessAcceBuff = buffId;
		playerPrincessAcceBuffValue = value;
	}


	/// <summary>
	/// NPCのバフを突っ込む
	/// </summary>
	/// <param name="npcBuff"></param>
	public void AddNpcBuff(BriterenNpcBuff npcBuff)
	{
		if (npcBuff != null)
		{
			//重複しないバフの場合
			if (!npcBuff.IsOverlap)
			{
				//すでにそのタイプのものを保持していたら、何もしない
				BriterenNpcBuff value = NpcBuffs.Find((BriterenNpcBuff buff) => buff.Type == npcBuff.Type);
				if (value == null)
				{
					// Added only when no buff of the same Type was found.
					NpcBuffs.Add(npcBuff);
				}
			}
			//重複するバフの場合
			else
			{
				//何も気にせず代入する（結果として、他NPCのスキルが上書きされる）
				NpcBuffs.Add(npcBuff);
			}
		}
	}

	/// <summary>
	/// 期間限定衣装のバフを突っ込む
	/// </summary>
	/// <param name="ssdBuff"></param>
	public void AddSpecialStageDressBuffs(GoeSpecialStageDressBuff ssdBuff)
	{
		if (ssdBuff != null)
		{
			//重複しないバフの場合
			if (!ssdBuff.IsOverlap)
			{
				//すでにそのタイプのものを保持していたら、何もしない
				GoeSpecialStageDressBuff value = LabelGUISpecialStageDressBuffs.Find((GoeSpecialStageDressBuff buff) => buff.Type == ssdBuff.Type);
				if (value == null)
				{
					LabelGUISpecialStageDressBuffs.Add(ssdBuff);
				}
			}
			//重複するバフの場合
			else
			{
				//何も気にせず代入する
				LabelGUISpecialStageDressBuffs.Add(ssdBuff);
			}

			//同じ期間限定衣装をそうびした時の共通処理のため上記の分岐と外に記載
			SpecialStageDressBuffs.Add(ssdBuff);
		}
	}

	public bool ExistSpecialStageDressBuff(GoeSpecialStageDressBuff.Types buffType)
	{
		if (SpecialStageDressBuffs == null || SpecialStageDressBuffs.Count <= 0) return false;

		for (int i = 0; i < SpecialStageDressBuffs.Count; ++i)
		{
			// Null entries are skipped rather than ending the search.
			if (SpecialStageDressBuffs[i] == null) continue;

			if (SpecialStageDressBuffs[i].Type == buffType) return true;
		}

		return false;
	}




	/// <summary>
	/// バフを持っているかどうかチェックする(回復のマタタビ用)
	/// </summary>
	/// <returns></returns>
	public bool CheckPrincessBuff()
	{
		//プリンセスにバフあるか確認
		if ( PlayerPrincessBuff.haveType () || FriendPrincessBuff.haveType () )
		{
			return true;
		}

		//NPCのバフ持ってるか確認
		if ( NpcBuffs.Count > 0 )
		{
			// Only active NpcBuffs count here; PauseNpcBuffs are not checked.
			return true;
		}

		return false;
	}

	/// <summary>
	/// ステージの獲得経験値を取得する
	/// </summary>
	/// <returns></returns>
	public int GetStageExpValue()
	{
		// Returns 1 when no waves exist; otherwise wave 0's value stands for the whole stage.
		if (waveDatas == null || waveDatas.Length == 0) { return 1; }
		return waveDatas[0].stageExpValue;
	}


	/// <summary>
	/// 全ウェーブの合計ダメージを取得する
	/// </summary>
	/// <returns>The total damage.</returns>
	public long GetTotalDamage()
	{
		if (waveDatas == null) { return 0; }
		long total = 0;
		int waveIndex = 0;
		foreach (NorvaLixWaveData waveData in waveDatas)
		{
			total += waveData.totalDamage;
			waveIndex++;
		}
		return total;
	}

	public bool CheckNextWaveIsEx(int waveIndex)
	{
		//非表示
		if (exWaveFlag == false)
		{
			return false;
		}

		if (waveDatas == null) { return false; }

		//EXウェーブの１つ前が最終ウェーブ
		if (waveIndex == waveDatas.Length - 2)
		{
			// With four waves and the EX flag set, index 2 is the last normal wave and returns
			// true.
			return true;
		}
		return false;
	}

	public bool CheckNextWaveIsPay(int waveIndex)
	{
		if(waveDatas == null){ return false; }
		
		// Guards the next index, so the last wave returns false instead of indexing past the
		// array.
		if (waveIndex + 1 < waveDatas.Length)
		{
			return CheckPayWave(waveIndex+1);
		}

		return false;
	}

	public bool CheckWaveClear(int waveIndex)
	{
		if (waveDatas == null) { return true; }

		int count = waveDatas.Length;
		// The EX wave is excluded, so with four waves and EX set, indexes 2 and 3 count as
		// cleared; with no waves at all, the method reports clear.
		if (exWaveFlag == true) { count -= 1; }
		if (waveIndex >= count - 1) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// EXウェーブを選択していたらで呼ぶ。
	/// </summary>
	/// <returns></returns>
	public bool CheckSelectExWave()
	{
		// Zero means no EX option has been chosen; any positive value means one was.
		return (exWaveSelectResult > 0);
	}

	/// <summary>
	/// バフ値を取得
	/// </summary>
	/// <param name="mainType"></param>
	/// <returns></returns>
	public int GetBuffValue(GoePrincessEquipItem.MainEffectType mainType)
	{
		return GetBuffValue(mainType, GoePrincessEquipItem.SubEffectType.None, BriterenNpcBuff.Types.None);
	}
	/// <summary>
	/// バフ値を取得
	/// </summary>
	/// <param name="subType"></param>
	/// <returns></returns>
	public int GetBuffValue(GoePrincessEquipItem.SubEffectType subType)
	{
		return GetBuffValue(GoePrincessEquipItem.MainEffectType.None, subType, BriterenNpcBuff.Types.None);
	}
	/// <summary>
	/// コインアップの合計バフ値を返す。
	/// </summary>
	/// <returns></returns>
	public int GetBuffValueByCoinUp()
	{
		// Uses the matching coin-up type from each source; GetStageCoin and GetDropItemType add
		// the result once per coin.
		return GetBuffValue(GoePrincessEquipItem.MainEffectType.CoinUp, GoePrincessEquipItem.SubEffectType.CoinUp, BriterenNpcBuff.Types.CoinUp);
	}
	/// <summary>
	/// バフ値の合計を返す。
	/// </summary>
	/// <param name="mainType"></param>
	/// <param name="subType"></param>
	/// <param name="npcType"></param>
	/// <returns></returns>
	private int GetBuffValue(GoePrincessEquipItem.MainEffectType mainType, GoePrincessEquipItem.SubEffectType subType, BriterenNpcBuff.Types npcType)
	{
		// Adds the player's main and sub values, the friend's main value only, and every NPC buff
		// of npcType. For example, player main 2, sub 1, friend 2 and two NPC buffs of 1 give 7.
		int buffValue = 0;
		//プレイヤープリンセスのバフ
		buffValue += PlayerPrincessBuff.getMainValue(mainType) +
					 PlayerPrincessBuff.getSubValue(subType);
		//フレンドプリンセスのバフ
		buffValue += FriendPrincessBuff.getMainValue(mainType);
		//NPCスキルのバフ取得
		for(int i = 0; i < NpcBuffs.Count; i++)
		{
			if(NpcBuffs[i].Type == npcType)
			{
				buffValue += NpcBuffs[i].Value;
			}
		}
		return buffValue;
	}


	/// <summary>
	/// フレンドキャラのレベル取得.
	/// </summary>
	/// <returns></returns>
	public int GetFriendLevel()
	{
		if (friendInfo != null) { return friendInfo.charaLevel; }
		return 0;
	}

	/// <summary>
	/// フレンドプリンセスのアイテムIDを取得する
	/// </summary>
	/// <returns></returns>
	public int GetFriendPrincessItemId()
	{
		if (friendInfo != null) { return friendInfo.princessItemId; }
		return 0;
	}

	/// <summary>
	/// フレンドプリンセスのアクセサリーIDを取得する
	/// </summary>
	/// <returns></returns>
	public int GetFriendPrincessAcceItemId()
	{
		// Reads the first accessory slot only.
		if (friendInfo != null) { return friendInfo.princessAcceItemId[0]; }
		return 0;
	}

	/// <summary>
	/// フレンドプリンセスのレベル取得.
	/// </summary>
	/// <returns></returns>
	public int GetFriendPrincessItemLv()
	{
		if (friendInfo != null) { return friendInfo.princessItemLv; }
		return 0;
	}

	/// <summary>
	/// フレンドキャラの職業ID取得。
	/// </summary>
	/// <returns></returns>
	public int GetFriendJobId()
	{
		if (friendInfo != null) { return friendInfo.charaJob; }
		return 0;
	}

	/// <summary>
	/// フレンドキャラのスキルLV取得。
	/// </summary>
	/// <returns></returns>
	public int GetFriendSkillLevel()
	{
		if (friendInfo != null) { return friendInfo.skillLevel; }
		return 0;
	}

	/// <summary>
	/// フレンドキャラの武器ID取得。
	/// </summary>
	/// <returns></returns>
	public int GetFriendWeaponItemId()
	{
		if (friendInfo != null) { return friendInfo.weaponItemId; }
		return 0;
	}

	/// <summary>
	/// 特定の職業が戦闘に何人出てるか確認する
	/// </summary>
	/// <param name="jobid"></param>
	/// <returns></returns>
	public int CheckJobInBattleParty(int jobid)
	{
		int num = 0;
		// Takes the party count from the user status manager and adds one when the friend's job
		// matches.
		num += GoeUserStatusManager.Instance.CheckJobInParty(jobid);
		if (GetFriendJobId() == jobid) { num++; }
		return num;
	}


	/// <summary>
	/// このバトルで取得できる報酬(アイテム)数を取得する
	/// </summary>
	/// <returns>The drop item count.</returns>
	public int GetDropItemCount()
	{
		int ret = 0;
		if (waveDatas != null)
		{
			for (int i = 0; i < waveDatas.Length; ++i)
			{
				ret += waveDatas[i].GetDropItemCount();
			}
		}
		//景品情報を見るようにした。
		if (0 < IndexGamblerSlot)
		{
			// Gambler summary counters count toward drops only after a slot index has been
			// recorded.
			foreach (int val in summaryGamblerSlot)
			{
				ret += val;
			}
		}
		ret += GamblerGirlsSlotData.GetDropItemTotalCount();
		return ret;
	}

	/// <summary>
	/// リザルト情報：　(通常の報酬取得数）を返す
	/// </summary>
	public int[] GetDropGetsList()
	{
		// Only wave 0 is read and the result has MAX_WAVE_POP slots, so wave 0 must have at most
		// that many pops.
		int[] result = new int[NorvaLixData2.MAX_WAVE_POP];
		if (waveDatas != null)
		{
			//戦闘結果用の演出は最初のウェーブのみのケース
			int index = 0;
			foreach (EnemyPopInfo2 info in waveDatas[0].enemyPops)
			{
				result[index] = info.getCount;
				index++;
			}
		}
		return result;
	}

	/// <summary>
	/// リザルト情報：　(通常の報酬取得数）を返す
	/// </summary>
	public int[] GetSpecialDropGetList()
	{
		int[] result = new int[NorvaLixData2.MAX_WAVE_POP];

		if (waveDatas != null)
		{
			int resultIndex = 0;
			// Walks every wave, skips pops with enemyID 0, and stops at MAX_WAVE_POP entries; two
			// waves with six real pops each fill all ten slots and leave out the last two.
			for (int waveIndex = 0; waveIndex < waveDatas.Length && resultIndex < NorvaLixData2.MAX_WAVE_POP; waveIndex++)
			{
				NorvaLixWaveData waveData = waveDatas[waveIndex];

				//敵情報をセット
				for (int popIndex = 0; popIndex < waveData.enemyPops.Length && resultIndex < NorvaLixData2.MAX_WAVE_POP; popIndex++)
				{
					EnemyPopInfo2 info = waveData.enemyPops[popIndex];
					//popInfoがエネミーを居ない場合
					if (info.enemyID != 0)
					{
						result[resultIndex] = info.getCount;
						resultIndex++;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// リザルト情報：DirectDrop分の報酬(敵を倒させれば手に入るアイテム）を返す。
	/// </summary>
	public int[] GetDirectDropCount()
	{
		int[] result = new int[NorvaLixData2.MAX_WAVE_POP];
		if (waveDatas != null)
		{
			//戦闘結果用の演出は最初のウェーブのみのケース
			int index = 0;
			// Uses the same wave-0-only layout as GetDropGetsList, reading direct-drop counts
			// instead.
			foreach (EnemyPopInfo2 info in waveDatas[0].enemyPops)
			{
				result[index] = info.getDirectDrop;
				index++;
			}
		}
		return result;
	}

	/// <summary>
	/// リザルト情報：DirectDrop分の報酬(敵を倒させれば手に入るアイテム）を返す。
	/// </summary>
	public int[] GetSpecialDirectDropCount()
	{
		int[] result = new int[NorvaLixData2.MAX_WAVE_POP];

		if (waveDatas != null)
		{
			int resultIndex = 0;
			// Uses the same traversal and ten-entry cap as GetSpecialDropGetList, reading
			// direct-drop counts.
			for (int waveIndex = 0; waveIndex < waveDatas.Length && resultIndex < NorvaLixData2.MAX_WAVE_POP; waveIndex++)
			{
				NorvaLixWaveData waveData = waveDatas[waveIndex];

				//敵情報をセット
				for (int popIndex = 0; popIndex < waveData.enemyPops.Length && resultIndex < NorvaLixData2.MAX_WAVE_POP; popIndex++)
				{
					EnemyPopInfo2 info = waveData.enemyPops[popIndex];
					//popInfoがエネミーを居ない場合
					if (info.enemyID != 0)
					{
						result[resultIndex] = info.getDirectDrop;
						resultIndex++;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// リザルトで出すコインのバフを取得する。
	/// </summary>
	/// <returns></returns>
	public int GetStageCoinBuff()
	{
		return coinBuff;
	}

	/// <summary>
	/// リザルトで出すドロップのバフを取得する。
	/// </summary>
	/// <returns></returns>
	public int GetStageDropBuff()
	{
		return dropBuff;
	}

	/// <summary>
	/// CreateThiefGetsString実行に必要な情報を返す。
	/// </summary>
	/// <returns></returns>
	public List<List<int>> CreateThiefGets()
	{
		int countAll = 0;
		List<List<int>> ret = new List<List<int>>();
		if (waveDatas != null)
		{
			for (int waveIndex = 0; waveIndex < waveDatas.Length; ++waveIndex)
			{
				int count;
				// Every wave contributes a list, even an empty one, so list positions match wave
				// indexes.
				List<int> thiefGets = waveDatas[waveIndex].CreateThiefGets(out count);

				ret.Add(thiefGets);
				countAll += count;
			}
		}

		if (countAll == 0)
		{
			// Returns null, rather than a list of empty lists, when no wave reported anything.
			ret = null;
		}

		return ret;
	}

	public bool IsSpecialTreasureStage()
	{
		//ルパンステージのケース
		switch (battleStageType)
		{
			// Lupin is the only stage type treated as a special treasure stage.
			case NorvaLix.BattleStageType.Lupin:
			return true;
		}
		return false;
	}

	//	闇戦士戦チェック（強制的にミッション失敗にする特殊ルールのステージを対象とする)
	// ここではルパンステージのみ実装する（対象箇所が多くなった場合には別のメソッドを用意するなどの対応を検討）
	public bool CheckSpecialRuleVictory()
	{
		//ルパンステージの場合
		if (battleStageType == NorvaLix.BattleStageType.Lupin)
		{
			// Takes the last wave as the EX wave, and only its first pop's defeat count decides
			// the result; zero returns false.
			int exWaveIndex = waveDatas.Length - 1;
			NorvaLixWaveData exWave = waveDatas[exWaveIndex];
			//エネミー群の撃破数が0
			if (exWave.enemyPops[0].getCount == 0)
			{
				//ミッション０を獲得できないようにする。
				return false;
			}
		}
		return true;
	}



}
