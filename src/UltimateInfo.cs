/*
 * Tracks a player's per-stage scoring state and turns it into a total score made of four parts: a
 * character-ratio part, a kick-count part, a coin part and an activity part. LoadScoreRatio must
 * run first, since it fills the attribute multipliers, the stage-by-character ratio table, the
 * tier lists and the activity point values from the startup data table that CalcScore then reads.
 * During play, the Add* counters and the flag properties collect events, and ClearScore resets
 * them between runs. Resume and Recovery write this state to the NorvaLixResume store and read it
 * back under the same keys. GetAttributeAttackPower is a separate combat helper that uses only the
 * attack and defence multipliers.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity's serializer picks up the public int fields; the private counters and flags are not
/// serialized, so Resume and Recovery copy them to and from the resume store by hand.
/// </summary>
[Serializable]
public class UltimateInfo
{
	public int CharacterRatioPoint = 0;	//キャラクター倍率加点
	public int KeriCountPoint = 0;		//ケリ回数加点
	public int CoinPoint = 0;			//コインポイント加点
	public int ActivityPoint = 0;		//アクティビティ加点
	public int TotalScore = 0;			//トータルスコア
	public int HishScore = 0;			//ハイスコア

	/// <summary>
	/// These six multipliers are returned by GetAttributeAttackPower. Attack values are used when
	/// player is true and Def values when it is false. They stay at 1.0 until LoadScoreRatio
	/// replaces them.
	/// </summary>
	float AttackPositiveAttributePower = 1.0f;	//自分の攻撃力の属性補正
	float AttackNormalAttributePower = 1.0f;
	float AttackNegativeAttributePower = 1.0f;
	float DefPositiveAttributePower = 1.0f;		//相手の防御力の属性補正
	float DefNormalAttributePower = 1.0f;
	float DefNegativeAttributePower = 1.0f;

	//アクティビティ用
	private int NoTapNoHitCount = 0;				//TapSkillを使わずに着地(防御判定は別アクション)
	private int NoTapAddHitCount = 0;				//TapSkillを使わずに体あたり
	private int WeakHitCount = 0;					//ボスの弱点に命中
	private int CharacterDeadCount = 0;				//味方の死亡
	private int ContinueCount = 0;					//コンティニュ回数
	private int mCriticalHitCount = 0;				//クリティカル発生回数
	private int mAvoidCount = 0;					//回避判定発生回数

	private bool m_IsTapSkillParallelKill;			//TapSkillのダイレクトブロック攻撃(風切たち)で複数体の敵を同時に倒したかどうか
	/// <summary>
	/// Neither this count nor its enabled flag is written by Resume or reset by Recovery, so after
	/// a recovery both keep whatever values they held in memory.
	/// </summary>
	private int m_TapSkillParallelKillCount;		//一連の流れで倒した敵の数
	private bool m_TapSkillParallelKillCountEnabled;//カウントを開始
	private bool m_IsTapSkillAllKill;				//1ケリ目で敵を全滅したかどうか
	public bool IsTapSkillParallelKill{set{m_IsTapSkillParallelKill = value;}get{return m_IsTapSkillParallelKill;}}
	public int TapSkillParallelKillCount{set{m_TapSkillParallelKillCount = value;}get{return m_TapSkillParallelKillCount;}}
	public bool TapSkillParallelKillCountEnabled{set{m_TapSkillParallelKillCountEnabled = value;}get{return m_TapSkillParallelKillCountEnabled;}}
	public bool IsTapSkillAllKill{set{m_IsTapSkillAllKill = value;}get{return m_IsTapSkillAllKill;}}

	private bool m_IsNoUsePlayerCharacter = true;	//自機を1回も使わなかったか
	public bool IsNoUsePlayerCharacter{set{m_IsNoUsePlayerCharacter = value;}get{return m_IsNoUsePlayerCharacter;}}
	private bool m_IsNoUseFriendCharacter = true;	//友情参戦を使っていないか
	public bool IsNoUseFriendCharacter{set{m_IsNoUseFriendCharacter = value;}get{return m_IsNoUseFriendCharacter;}}
	private bool m_IsNoDamageStageClear = true;		//ノーダメージだったか
	public bool IsNoDamageStageClear{set{m_IsNoDamageStageClear = value;}get{return m_IsNoDamageStageClear;}}

	/// <summary>
	/// Set once LoadScoreRatio has finished. Nothing shown clears it again, so the tables are read
	/// only once for the life of this object.
	/// </summary>
	private bool loadRatio = false;				//係数のロードが終わっているか
	/// <summary>
	/// These three score multipliers are chosen by getAttributeRatio from the character's attribute
	/// against the boss's. They are separate from the combat multipliers above.
	/// </summary>
	private float NegativeAttributeRatio = 0.5f;
	private float NormalAttributeRatio = 1.0f;
	private float PositiveAttributeRatio = 1.5f;
	/// <summary>
	/// Indexed [stageType, characterType]. It stays null until LoadScoreRatio runs, and CalcScore
	/// indexes it without a check.
	/// </summary>
	private float[,] StageCharacterRatio;

	/// <summary>
	/// In CalcScore, slot 0 of the party list uses the player ratio, slot 1 uses the friend or nora
	/// ratio, and NPC slots use 1.0.
	/// </summary>
	private float playerCharacterRatio = 0.5f;
	private float friendCharacterRatio = 0.5f;
	private float noraCharacterRatio = 0.5f;

	/// <summary>
	/// keriPercent and keriScore are parallel lists. CalcScore pays the score of the first tier
	/// whose percent is at or above the measured percent, so the percents need to be in ascending
	/// order.
	/// </summary>
	List<int> keriPercent;						//段階的ケリ倍率一覧
	List<int> keriScore;						//評価加点一覧
	int keriWaveMul = 6;						//Wave数チェックをするのは Stageのwave数 * keriWaveMul - keriMission

	int keriPerfectPoint = 1000;				//鋭すぎるさばきを満たしていたら keriPerfectPointが確定で加算される

	List<int> coinPercent;						//段階的コイン倍率一覧
	List<int> coinScore;						//評価加点一覧

	private string log;

	/// <summary>
	/// These are defaults until LoadScoreRatio overwrites them. Most are divided by the stage's
	/// wave count and then multiplied by the matching counter. ContinueScore is the exception and
	/// is applied per continue with no division.
	/// </summary>
	int NoTapNoHitScore = 3000;
	int NoTapAddHitScore = 2500;
	int WeakHitScore = 500;
	int CharacterDeadScore = 2000;
	int ContinueScore = -1000;					//1回につき加算される(減点の為 "-" をつけてある)
	int mCriticalHitScore = 400;
	int mAvoidScore = 500;
	int m_TapSkillParallelKillScore = 1000;
	int m_TapSkillAllKillScore		= 1500;
	int m_NoUsePlayerAndFriendCharacterScore = 2000;	//自機とフレンドをつかわなかったかどうか
	int m_NoDamageStageClearScore = 2000;				//ノーダメージクリアしたかどうか

	/// <summary>
	/// Writes every score field, counter and flag to the NorvaLixResume store. Bools are stored as
	/// 1 or 0. The ht argument is not read. Each key must match the one Recovery reads.
	/// </summary>
	public void Resume(Hashtable ht)
	{
		NorvaLixResume.Instance.SetInt(
			"u_crp",	CharacterRatioPoint	);
		NorvaLixResume.Instance.SetInt(
			"u_kcp",	KeriCountPoint	);
		NorvaLixResume.Instance.SetInt(
			"u_cp",		CoinPoint	);
		NorvaLixResume.Instance.SetInt(
			"u_ap",		ActivityPoint	);
		NorvaLixResume.Instance.SetInt(
			"u_ts",		TotalScore	);
		NorvaLixResume.Instance.SetInt(
			"u_hs",		HishScore	);
		NorvaLixResume.Instance.SetInt(
			"u_ntnhc",	NoTapNoHitCount	);
		NorvaLixResume.Instance.SetInt(
			"u_ntahc",	NoTapAddHitCount	);
		NorvaLixResume.Instance.SetInt(
			"u_whc",	WeakHitCount	);
		NorvaLixResume.Instance.SetInt(
			"u_cdc",	CharacterDeadCount	);
		NorvaLixResume.Instance.SetInt(
			"u_cc",	ContinueCount	);
		NorvaLixResume.Instance.SetInt(
			"u_chc",	mCriticalHitCount	);
		NorvaLixResume.Instance.SetInt(
			"u_ac",		mAvoidCount	);
		NorvaLixResume.Instance.SetInt(
			"u_itspk",	m_IsTapSkillParallelKill ? 1 : 0	);
		NorvaLixResume.Instance.SetInt(
			"u_itsak",	m_IsTapSkillAllKill ? 1 : 0	);
		NorvaLixResume.Instance.SetInt(
			"u_inupc",	m_IsNoUsePlayerCharacter ? 1 : 0	);
		NorvaLixResume.Instance.SetInt(
			"u_inufc",	m_IsNoUseFriendCharacter ? 1 : 0	);
		NorvaLixResume.Instance.SetInt(
			"u_indsc",	m_IsNoDamageStageClear ? 1 : 0	);
	}

	/// <summary>
	/// Mirrors Resume key for key. Any nonzero stored value becomes true. Per-run tables loaded by
	/// LoadScoreRatio are not restored here, so LoadScoreRatio still has to run before CalcScore.
	/// </summary>
	public void Recovery(Hashtable ht)
	{
		CharacterRatioPoint	= NorvaLixResume.Instance.GetInt(	"u_crp"	);
		KeriCountPoint		= NorvaLixResume.Instance.GetInt(	"u_kcp"	);
		CoinPoint			= NorvaLixResume.Instance.GetInt(	"u_cp"	);
		ActivityPoint		= NorvaLixResume.Instance.GetInt(	"u_ap"	);
		TotalScore			= NorvaLixResume.Instance.GetInt(	"u_ts"	);

		HishScore			= NorvaLixResume.Instance.GetInt(	"u_hs"	);

		NoTapNoHitCount		= NorvaLixResume.Instance.GetInt(	"u_ntnhc"	);
		NoTapAddHitCount	= NorvaLixResume.Instance.GetInt(	"u_ntahc"	);
		WeakHitCount		= NorvaLixResume.Instance.GetInt(	"u_whc"	);
		CharacterDeadCount	= NorvaLixResume.Instance.GetInt(	"u_cdc"	);
		ContinueCount		= NorvaLixResume.Instance.GetInt(	"u_cc"	);
		mCriticalHitCount	= NorvaLixResume.Instance.GetInt(	"u_chc"	);
		mAvoidCount			= NorvaLixResume.Instance.GetInt(	"u_ac"	);

		m_IsTapSkillParallelKill	= NorvaLixResume.Instance.GetInt(	"u_itspk"	) == 0 ? false : true;
		m_IsTapSkillAllKill			= NorvaLixResume.Instance.GetInt(	"u_itsak"	) == 0 ? false : true;
		m_IsNoUsePlayerCharacter	= NorvaLixResume.Instance.GetInt(	"u_inupc"	) == 0 ? false : true;
		m_IsNoUseFriendCharacter	= NorvaLixResume.Instance.GetInt(	"u_inufc"	) == 0 ? false : true;
		m_IsNoDamageStageClear		= NorvaLixResume.Instance.GetInt(	"u_indsc"	) == 0 ? false : true;
	}

	/// <summary>
	/// Resets every counter and score to zero, including the high score. The three "no use / no
	/// damage" flags go back to true, so an event has to set them false to lose those bonuses.
	/// </summary>
	public void ClearScore()
	{
		CharacterRatioPoint = 0;
		KeriCountPoint = 0;
		CoinPoint = 0;
		ActivityPoint = 0;
		TotalScore = 0;
		HishScore = 0;

		NoTapNoHitCount = 0;
		NoTapAddHitCount = 0;
		WeakHitCount = 0;
		CharacterDeadCount = 0;
		ContinueCount = 0;
		mCriticalHitCount = 0;
		mAvoidCount = 0;

		m_IsTapSkillParallelKill = false;
		m_TapSkillParallelKillCount = 0;
		m_TapSkillParallelKillCountEnabled = false;
		m_IsTapSkillAllKill = false;
		m_IsNoUsePlayerCharacter = true;
		m_IsNoUseFriendCharacter = true;
		m_IsNoDamageStageClear = true;
	}

	/// <summary>
	/// Returns the text built by AddLog during the last CalcScore. CalcScore resets it to empty at
	/// the start of each call.
	/// </summary>
	public string GetLog()
	{
		return log;
	}

	//アクティビティ用のパラメータ処理
	public void AddNoTapNoHitCount()
	{
		NoTapNoHitCount++;
	}
	public void AddNoTapAddHitCount()
	{
		NoTapAddHitCount++;
	}
	public void AddWeakHitCount()
	{
		WeakHitCount++;
	}
	public void AddCharacterDeadCount()
	{
		CharacterDeadCount++;
	}
	public void AddContinueCount()
	{
		ContinueCount++;
	}
	public void AddCriticalHitCount()
	{
		mCriticalHitCount++;
	}
	public void AddAvoidCount()
	{
		mAvoidCount++;
	}


	//属性補正の値を取得
	public float GetAttributeAttackPower(bool player, NorvaLix.AttributeType atkAttr, NorvaLix.AttributeType defAttr, bool attributeBreak)
	{
		float attrPower = 1.0f;
		int attrValue = 0;

		// A broken attribute skips the matchup and always returns the positive multiplier for the
		// chosen side.
		if(attributeBreak)
		{
			if(player)
				return AttackPositiveAttributePower;
			else
				return DefPositiveAttributePower;
		}

		if(atkAttr == NorvaLix.AttributeType.Choki)
		{
			if(defAttr == NorvaLix.AttributeType.Par)
				attrValue = 1;
			else if(defAttr == NorvaLix.AttributeType.Goo)
				attrValue = -1;
		}
		else if(atkAttr == NorvaLix.AttributeType.Goo)
		{
			if(defAttr == NorvaLix.AttributeType.Choki)
				attrValue = 1;
			else if(defAttr == NorvaLix.AttributeType.Par)
				attrValue = -1;
		}
		else if(atkAttr == NorvaLix.AttributeType.Par)
		{
			if(defAttr == NorvaLix.AttributeType.Goo)
				attrValue = 1;
			else if(defAttr == NorvaLix.AttributeType.Choki)
				attrValue = -1;
		}

		if(player)
		{
			if(attrValue < 0)
				attrPower = AttackNegativeAttributePower;
			else if(attrValue > 0)
				attrPower = AttackPositiveAttributePower;
			else
				attrPower = AttackNormalAttributePower;
		}
		else
		{
			if(attrValue < 0)
				attrPower = DefNegativeAttributePower;
			else if(attrValue > 0)
				attrPower = DefPositiveAttributePower;
			else
				attrPower = DefNormalAttributePower;
		}


		return attrPower;
	}

	//ボス倍率補正 属性倍率をロードする
	public void LoadScoreRatio()
	{
		if(loadRatio)
			return;

		// The stored integers are in ten-thousandths, so 15000 becomes 1.5.
		AttackPositiveAttributePower = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001316)) * 0.0001f;
		AttackNormalAttributePower = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001317)) * 0.0001f;
		AttackNegativeAttributePower = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001318)) * 0.0001f;
		DefPositiveAttributePower = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001319)) * 0.0001f;
		DefNormalAttributePower = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001320)) * 0.0001f;
		DefNegativeAttributePower = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001321)) * 0.0001f;

		// These are in hundredths, so 150 becomes 1.5.
		NegativeAttributeRatio	= (GoeDataTableManager.Instance.GetIntFromTextStartupData(800000956)) * 0.01f;
		NormalAttributeRatio	= (GoeDataTableManager.Instance.GetIntFromTextStartupData(800000957)) * 0.01f;
		PositiveAttributeRatio	= (GoeDataTableManager.Instance.GetIntFromTextStartupData(800000958)) * 0.01f;

		//属性倍率テーブル
		int charaTypeNum	= (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001300));	//キャラタイプ行数
		int stageTypeNum	= (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001301));	//ステージタイプ数
		StageCharacterRatio = new float[stageTypeNum,charaTypeNum];
		for(int i=0;i<stageTypeNum;i++)
		{
			// Each stage row's ids start 10 apart. If charaTypeNum were more than 10, a row would
			// read ids belonging to the next row.
			int offsetId = 800000960 + (i*10);
			for(int j=0;j<charaTypeNum;j++)
			{
				StageCharacterRatio[i,j] = (GoeDataTableManager.Instance.GetIntFromTextStartupData(offsetId + j)) * 0.01f;
			}
		}

		//ボーナスポイント加算情報
		keriPerfectPoint = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001325));
		keriWaveMul = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001326));

		//鋭すぎるさばき　割合一覧
		int keriRow = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001302));
		keriPercent = new List<int>();
		keriScore = new List<int>();
		for(int i=0;i<keriRow;i++)
		{
			int id = (800001100 + (i * 2));
			int p = GoeDataTableManager.Instance.GetIntFromTextStartupData(id);
			int s = GoeDataTableManager.Instance.GetIntFromTextStartupData(id+1);
			keriPercent.Add(p);
			keriScore.Add(s);
		}

		//さいふのしあわせ　割合一覧
		int populationRow = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001303));
		coinPercent = new List<int>();
		coinScore = new List<int>();
		for(int i=0;i<populationRow;i++)
		{
			int id = (800001200 + (i * 2));
			int p = GoeDataTableManager.Instance.GetIntFromTextStartupData(id);
			int s = GoeDataTableManager.Instance.GetIntFromTextStartupData(id+1);
			coinPercent.Add(p);
			coinScore.Add(s);
		}

		//係数の読み込み
		playerCharacterRatio	= (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001322)) * 0.01f;
		friendCharacterRatio	= (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001323)) * 0.01f;
		noraCharacterRatio		= (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001324)) * 0.01f;

		//アクティビティ得点
		NoTapNoHitScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001311));
		NoTapAddHitScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001312));
		WeakHitScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001313));
		CharacterDeadScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001314));
		ContinueScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001315));
		mCriticalHitScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001327));
		mAvoidScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001328));
		m_TapSkillParallelKillScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001329));
		m_TapSkillAllKillScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001330));
		m_NoUsePlayerAndFriendCharacterScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001331));
		m_NoDamageStageClearScore = (GoeDataTableManager.Instance.GetIntFromTextStartupData(800001332));

		// This is set only after every read has completed, so an exception part-way through leaves
		// the guard open for a retry.
		loadRatio = true;
	}

	//スコアを計算する
	public int CalcScore(int stageId, int keriCount, int keriMission, int coinPer)
	{
		TotalScore = 0;
		CharacterRatioPoint = 0;
		KeriCountPoint = 0;
		CoinPoint = 0;
		ActivityPoint = 0;

		NorvaLix.AttributeType bossAtrributeType = NorvaLix.AttributeType.None;

		log = string.Empty;
		bool isAddLog = false;

		// isAddLog is a local set to false just above, so these AddLog calls and the later ones
		// run only if that line is changed.
		if(isAddLog)
		{
			AddLog("stageId", stageId);
			AddLog("keriCount", keriCount);
			AddLog("keriMission", keriMission);
			AddLog("coinPercent", coinPer);
			AddLog("NoTapNoHitCount", NoTapNoHitCount);
			AddLog("NoTapAddHitCount", NoTapAddHitCount);
			AddLog("WeakHitCount", WeakHitCount);
			AddLog("CharacterDeadCount", CharacterDeadCount);
			AddLog("ContinueCount", ContinueCount);
			AddLog("CriticalHitCount", mCriticalHitCount);
			AddLog("AvoidCount", mAvoidCount);
		}

		//ステージに関するスコア情報
		int waveCount = GoeDataTableManager.Instance.GetIntFromLabel("stagedatas", stageId, "max_wave");
		int stageType = GoeDataTableManager.Instance.GetIntFromLabel("stagedatas", stageId, "stage_type_id");
		if(isAddLog)
		{
			AddLog("waveCount", waveCount);
			AddLog("stageType", stageType);
		}


		bool bossOnly = false;	//ボスしか出ないフラグ
		// A boss id of 0 leaves the boss attribute at None, and getAttributeRatio then gives every
		// character NormalAttributeRatio.
		int bossId = GoeDataTableManager.Instance.GetIntFromLabel("stagedatas", stageId, "stage_boss_id");
		if(bossId != 0)
		{
			int attri = GoeDataTableManager.Instance.GetIntFromLabel("enemys", bossId, "attribute_type");
			bossAtrributeType = (NorvaLix.AttributeType)attri;

			// Wave indices are zero-based here, so the last wave of a 3-wave stage is index 2.
			int bossWave = waveCount - 1;
			if( GoeDynamicStatusManager.Instance.BattleData.GetWaveData(bossWave).CheckEnemyPop(bossId))
			{
				bossOnly = true;
			}
		}

		if(isAddLog)
		{
			AddLog("bossId", bossId);
			AddLog("bossAttribute", (int)bossAtrributeType);
		}


		//キャラ倍率加点を計算
		List<int> pcList = new List<int>();

		//使用キャラの加算情報
		GoeCharacterInfo playerInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		int playerJob = playerInfo.charaJob;
		pcList.Add(playerJob);

		// The friend slot is always added so that index 1 stays the friend position. It is -1 when
		// there is no friend (charaLevel not above 0), and the loop skips it.
		int friendJob = -1;
		if(GoeDynamicStatusManager.Instance.BattleData.friendInfo.charaLevel > 0)
		{
			friendJob = GoeDynamicStatusManager.Instance.BattleData.friendInfo.charaJob;
		}
		pcList.Add(friendJob);

		// Party NPC ids go straight into the list and are used as job ids in the character_ratio
		// lookups.
		for(int i=0;i<playerInfo.partyNpcIds.Length;i++)
		{
			pcList.Add(playerInfo.partyNpcIds[i]);
		}

		bool isNoraFriend = !GoeDynamicStatusManager.Instance.BattleData.friendInfo.friendFlag;


		for(int i=0;i<pcList.Count;i++)
		{
			int jobId = pcList[i];
			if(jobId < 0)
				continue;

			//キャラ選択倍率
			int charaRatio = GoeDataTableManager.Instance.GetIntFromLabel("character_ratio", jobId, "character_ratio");

			//ステージタイプとキャラタイプによる倍率
			int systemTypeId = GoeDataTableManager.Instance.GetIntFromLabel("character_ratio", jobId, "character_type");
			float stageCharaRatio = StageCharacterRatio[stageType,systemTypeId];

			//ボス属性
			NorvaLix.AttributeType charaAttr	 = (NorvaLix.AttributeType)GoeGenericFunction.Instance.GetCharaAttributeID(jobId);
			float bossRatio = getAttributeRatio(charaAttr, bossAtrributeType);

			//使用者補正値
			float selectRatio = 1.0f;
			if(i == 0)		selectRatio = playerCharacterRatio;
			else if(i == 1)
			{
				if(isNoraFriend)	selectRatio = noraCharacterRatio;
				else				selectRatio = friendCharacterRatio;
			}

			//合成
			int score = (int)(charaRatio * stageCharaRatio * bossRatio * selectRatio + 0.001f);

			CharacterRatioPoint += score;


			if(isAddLog)
			{
				string info = string.Empty;
				if(i == 0)	info = " (Player)";
				else if(i == 1)
				{
					if(isNoraFriend)	info = " (Nora)";
					else				info = " (Friend)";
				}
				AddLog("Job["+jobId+"]",
					charaRatio.ToString() + " * " + stageCharaRatio.ToString("#0.00") +
					" * " + bossRatio.ToString("#0.00") + " * " + selectRatio.ToString("#0.00") +
					" *  = " + score + info);
			}
		}

		//ケリ回数
		keriMission = Mathf.Max(keriMission, 0);
		int keriPlus = keriCount - keriMission;
		if( (keriPlus <= 0) || (keriMission == 0) )
		{
			KeriCountPoint = keriPerfectPoint;
			if(isAddLog)			AddLog("keriOverPer", 0);
		}
		else
		{
			int waveMulNum = waveCount * keriWaveMul;
			int upperKeriNum = Mathf.Max(waveMulNum - keriMission, 1);

			// For example, 3 waves * 6 = 18, a mission of 8 gives an upper bound of 10, and 12
			// kicks gives an overshoot of 4, which is 40 percent. The first tier at or above 40
			// pays out. If no tier is that high, the kick-count part is 0.
			int percent = Mathf.Clamp((keriPlus * 100) / upperKeriNum, 0, 100);
			for(int i=0;i<keriPercent.Count;i++)
			{
				if(percent <= keriPercent[i])
				{
					KeriCountPoint += keriScore[i];
					break;
				}
			}
			if(isAddLog)			AddLog("keriOverPer", percent);
		}

		//コイン％
		for(int i=0;i<coinPercent.Count;i++)
		{
			if(coinPer <= coinPercent[i])
			{
				CoinPoint += coinScore[i];
				break;
			}
		}


		//アクティビティ加点
		int sc = (int)((NoTapNoHitScore / (float)waveCount) * NoTapNoHitCount);
		ActivityPoint += sc;
		if(isAddLog)			AddLog("NoTapNoHitScore", sc);
		sc = (int)((NoTapAddHitScore / (float)waveCount) * NoTapAddHitCount);
		ActivityPoint += sc;
		if(isAddLog)			AddLog("NoTapAddHitScore", sc);
		sc = (int)((WeakHitScore / (float)waveCount) * WeakHitCount);
		ActivityPoint += sc;
		if(isAddLog)			AddLog("WeakHitScore", sc);
		sc = (int)((CharacterDeadScore / (float)waveCount) * CharacterDeadCount);
		ActivityPoint += sc;
		if(isAddLog)			AddLog("CharacterDeadScore", sc);
		// Continues are not divided by wave count. With the default of -1000, two continues take
		// 2000 off the activity part.
		sc = ContinueScore * ContinueCount;
		ActivityPoint += sc;
		if(isAddLog)			AddLog("ContinueScore", sc);
		sc = (int)((mCriticalHitScore / (float)waveCount) * mCriticalHitCount);
		ActivityPoint += sc;
		if(isAddLog)			AddLog("CriticalHitScore", sc);
		sc = (int)((mAvoidScore / (float)waveCount) * mAvoidCount);
		ActivityPoint += sc;
		if(isAddLog)			AddLog("AvoidCount", sc);
		sc = m_IsTapSkillParallelKill ? m_TapSkillParallelKillScore : 0;
		ActivityPoint += sc;
		if(isAddLog)			AddLog("TapSkillParallelKillScore", sc);
		sc = m_IsTapSkillAllKill ? m_TapSkillAllKillScore : 0;
		ActivityPoint += sc;
		if(isAddLog)			AddLog("TapSkillAllKillScore", sc);
		// The bonus needs both the player character and the friend to have stayed unused.
		sc = (m_IsNoUsePlayerCharacter && m_IsNoUseFriendCharacter) ? m_NoUsePlayerAndFriendCharacterScore : 0;
		ActivityPoint += sc;
		if(isAddLog)			AddLog("NoUsePlayerCharacterScore", sc);
		sc = (m_IsNoDamageStageClear) ? m_NoDamageStageClearScore : 0;
		ActivityPoint += sc;
		if(isAddLog)			AddLog("NoDamageStageClearScore", sc);


		// Every part can be negative or zero, so TotalScore can come out below zero when continue
		// penalties outweigh the rest.
		TotalScore = CharacterRatioPoint + KeriCountPoint + CoinPoint + ActivityPoint;
		if(isAddLog)
		{
			AddLog("CharacterRatioPoint", CharacterRatioPoint);
			AddLog("KeriCountPoint", KeriCountPoint);
			AddLog("CoinPoint", CoinPoint);
			AddLog("ActivityPoint", ActivityPoint);
			AddLog("TotalScore", TotalScore);

			Debug.Log(log);
		}

		return TotalScore;
	}

	//属性倍率を取得　キャラ属性素の　弱点倍率かどうか
	float getAttributeRatio(NorvaLix.AttributeType charaAttribute, NorvaLix.AttributeType bossAttributeType)
	{
		float ratio = NormalAttributeRatio;	//基本値で設定する

		if(charaAttribute == NorvaLix.AttributeType.Choki)
		{
			if(bossAttributeType == NorvaLix.AttributeType.Goo)
				ratio = NegativeAttributeRatio;	//チョキーーグー
			else if(bossAttributeType == NorvaLix.AttributeType.Par)
				ratio = PositiveAttributeRatio;	//チョキーーパー
		}
		else if(charaAttribute == NorvaLix.AttributeType.Goo)
		{
			if(bossAttributeType == NorvaLix.AttributeType.Par)
				ratio = NegativeAttributeRatio;	//グーーパー
			else if(bossAttributeType == NorvaLix.AttributeType.Choki)
				ratio = PositiveAttributeRatio;	//グーーチョキ
		}
		else if(charaAttribute == NorvaLix.AttributeType.Par)
		{
			if(bossAttributeType == NorvaLix.AttributeType.Choki)
				ratio = NegativeAttributeRatio;	//パーーチョキ
			else if(bossAttributeType == NorvaLix.AttributeType.Goo)
				ratio = PositiveAttributeRatio;	//パーーグー
		}

		return ratio;
	}

	//開発チーム用情報を溜める
	void AddLog(string label, int value)
	{
		log += label + ":" + value + System.Environment.NewLine;
	}
	void AddLog(string label, float value)
	{
		log += label + ":" + value.ToString("#0.00") + System.Environment.NewLine;
	}
	void AddLog(string label, string str)
	{
		log += label + ":" + str + System.Environment.NewLine;
	}

	//最終ステージのアクティビティの文字列を返す
	public string GetTotaleActivityLog()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		int waveCount = GoeDataTableManager.Instance.GetIntFromLabel("stagedatas", NorvaLixManager.Instance.nowStageID, "max_wave");

		int totalScore = 0;
		sb.Append( string.Format("アクティビティPT{0}"		, System.Environment.NewLine	) );
		int sc = (int)((NoTapNoHitScore / (float)waveCount) * NoTapNoHitCount);
		sb.Append( string.Format("TapSkillを使わずに着地->{0}{1}"		, sc	, System.Environment.NewLine	) );	totalScore+=sc;
		sc = (int)((NoTapAddHitScore / (float)waveCount) * NoTapAddHitCount);
		sb.Append( string.Format("TapSkillを使わずに体当たり->{0}{1}"	, sc	, System.Environment.NewLine	) );	totalScore+=sc;
		sc = (int)((WeakHitScore / (float)waveCount) * WeakHitCount);
		sb.Append( string.Format("弱点攻撃->{0}{1}"							, sc	, System.Environment.NewLine	) );	totalScore+=sc;
		sc = (int)((CharacterDeadScore / (float)waveCount) * CharacterDeadCount);
		sb.Append( string.Format("キャラクタの死亡->{0}{1}"					, sc	, System.Environment.NewLine	) );	totalScore+=sc;
		sc = ContinueScore * ContinueCount;
		sb.Append( string.Format("コンティニュ->{0}{1}"						, sc	, System.Environment.NewLine	) );	totalScore+=sc;
		sc = (int)((mCriticalHitScore / (float)waveCount) * mCriticalHitCount);
		sb.Append( string.Format("クリティカル発生->{0}{1}"					, sc	, System.Environment.NewLine	) );	totalScore+=sc;
		sc = (int)((mAvoidScore / (float)waveCount) * mAvoidCount);
		sb.Append( string.Format("回避発生->{0}{1}"							, sc	, System.Environment.NewLine	) );	totalScore+=sc;
		// The four flag lines print True or False rather than points, but the running total still
		// adds each flag's bonus. The final line therefore matches the sum of the numbers shown
		// plus any bonuses that were earned.
		sb.Append( string.Format("タップスキルで2体以上同時に倒した->{0}{1}", m_IsTapSkillParallelKill,	System.Environment.NewLine	) );	totalScore += m_IsTapSkillParallelKill ? m_TapSkillParallelKillScore : 0;
		sb.Append( string.Format("1ケリ目で敵を全滅したか判定->{0}{1}"		, m_IsTapSkillAllKill,	System.Environment.NewLine	) );		totalScore += m_IsTapSkillAllKill ? m_TapSkillAllKillScore : 0;
		sb.Append( string.Format("主人公とフレンドを使わずにクリアした判定->{0}{1}"		, (m_IsNoUsePlayerCharacter && m_IsNoUseFriendCharacter),	System.Environment.NewLine	) );		totalScore += (m_IsNoUsePlayerCharacter && m_IsNoUseFriendCharacter) ? m_NoUsePlayerAndFriendCharacterScore : 0;
		sb.Append( string.Format("ノーダメージクリアした判定->{0}{1}"					, m_IsNoDamageStageClear,	System.Environment.NewLine	) );		totalScore += m_IsNoDamageStageClear ? m_NoDamageStageClearScore : 0;
		sb.Append( string.Format("合計->{0}{1}"					,  totalScore	, System.Environment.NewLine	) );

		return sb.ToString();
	}
}
