/*
 * Keeps a battle snapshot in a flat Hashtable of string keys, JSON-encodes it and stores it in
 * encrypted player prefs under a key built from the slot number. Callers fill the table through
 * the Add and Set methods, many of which also hand a key prefix to a controller's own Resume. They
 * then call SettingFinish and Save. On restart, LoadAndConsistency decodes the slot and compares
 * the stored login id with the caller's. The Get and Recovery methods then push the values back
 * into the controllers, and resumeState records the outcome of the last step.
 */
using UnityEngine;
using System.Collections;

public class NorvaLixResume : MonoBehaviour
{	
	/// <summary>
	/// versionName is part of the storage key ("MapSelectData" + "51" + slot). If it changes, data
	/// saved under the old value is no longer found: CheckData returns false and Load ends in
	/// LoadError.
	/// </summary>
	private const string versionName = "51";
	private const string dataName = "MapSelectData";
	
	public enum ResumeState
	{
		Init				= 0,					// 初期状態
		Set					= 1,					// Set開始
		SaveOk				= 2,					// Save成功
		SaveError			= 3,					// Save失敗
		LoadOk				= 4,					// Load成功
		LoadError			= 5,					// Load失敗
		ConsistencyOk		= 6,					// 整合性チェック成功
		ConsistencyError	= 7,					// 整合性チェック失敗
	}
	
	public bool savingForSnapshot = true;	// テレビ版はスナップショットにセーブを許可しなくてはならない
	
	public enum ResumeMode
	{
		None				=    0,					// none.
		BattleRunning		=  100,					// window running.
		BattleEnter			=  200,					// window enter.
		BattleWaveEnter		=  300,					// window waveenter.
		BattleLoseWindow	=  400,					// window lose.
		BattleExBossWindow	=  500,					// window exboss
		BattlePayWaveWindow	=  550,					// window paywave
		BattleWin			=  600,					// window win.
		ResultExp			= 1000,					// result run.
		ResultBox			= 1100,					// result run.
	}
	
	public enum ReopenScene
	{
		Battle = 0,									// BATTLEシーン.
		Result = 1,									// Resultシーン.
	}
	
	// 20000129(リジューム処理におけるエラーキャラクタージョブ不一致)
	public enum ResumeProcessError
	{
		None							= 0,
		/// <summary>
		/// This value doubles as the numeric error code. Only GetPlayerData sets it, when the
		/// stored job differs from the controller's job.
		/// </summary>
		CharacterJobError			= 20000129,	// リジューム処理におけるエラーキャラクタージョブ不一致
	}
	
	private ResumeState resumeState;
	
	/// <summary>
	/// All saved data shares this one table, so per-character data stays apart only through the key
	/// prefixes that callers pass in. Init clears the table, and Load replaces it with the decoded
	/// one.
	/// </summary>
	private Hashtable resumeHt = new Hashtable();
	
	private bool isResumeProcess = false;
	
	private ResumeProcessError resumeProcessError = ResumeProcessError.None;
	
	// シングルトンのヘルパー
	private static NorvaLixResume instance = null;
	public static NorvaLixResume Instance
	{
		get
		{
			// Outside play mode the getter returns null. In play mode it returns the object
			// registered in Awake, or the first one found in the scene, or null if none exists.
			if (!Application.isPlaying)
			{
				return null;
			}
			
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(NorvaLixResume)) as NorvaLixResume;
			}

			return instance;
		}
	}
	
	private void Awake()
	{
		instance = this;
	}
	
	private void OnDestroy()
	{
		instance = null;
	}
	
	public void Init()
	{
		resumeHt.Clear();
		
		resumeState = ResumeState.Init;
	}
	
	public ResumeState GetState()
	{
		return resumeState;
	}
	
	public void Save(int slotNo)
	{
		// Saving needs SettingFinish since the last Init or Load. Any other state, including
		// SaveOk from an earlier save, gives SaveError and writes nothing, so a second save needs
		// another SettingFinish call.
		if (resumeState != ResumeState.Set)
		{
			resumeState = ResumeState.SaveError;
			return;
		}
		
		// The state is set to SaveError before encoding, so it stays SaveError if the encode or
		// the write throws.
		resumeState = ResumeState.SaveError;
		
		string tmpDataName = dataName + versionName + slotNo;

        string saveStr = GoeJsonDecoder.jsonEncode(resumeHt);
		GoeCryptPlayerPrefs.Instance.SetStringCrypt(tmpDataName, saveStr);
		GoeCryptPlayerPrefs.Instance.Flash();
		
		resumeState = ResumeState.SaveOk;
	}
	
	public void Delete(int slotNo)
	{
		string tmpDataName = dataName + versionName + slotNo;
		
		GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt(tmpDataName);
		GoeCryptPlayerPrefs.Instance.Flash();
	}
	
	public bool CheckData(int slotNo)
	{
		string tmpDataName = dataName + versionName + slotNo;

		return GoeCryptPlayerPrefs.Instance.HasKeyCrypt( tmpDataName );
	}
	
	public bool LoadAndConsistency(int slotNo, string loginID)
	{
		// Load calls Init first, so any entries added but not saved are discarded. On a false
		// result, GetState shows which step failed: LoadError or ConsistencyError.
		Load(slotNo);
		
		if (GetState() == ResumeState.LoadOk)
		{
			CheckConsistency(slotNo, loginID);
		
			if (GetState() == ResumeState.ConsistencyOk)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public GoeSceneManager.SCENE GetReopenScene()
	{
		// Modes 100 to 600 reopen BATTLE, and 1000 and 1100 reopen BATTLE_RESULT. Any other value,
		// including 0 when no mode was stored, falls back to STAGE_SELECT.
		int mode = GetResumeMode();
		
		switch( mode )
		{
			case (int)ResumeMode.BattleRunning:
			case (int)ResumeMode.BattleEnter:
			case (int)ResumeMode.BattleWaveEnter:
			case (int)ResumeMode.BattleLoseWindow:
			case (int)ResumeMode.BattleExBossWindow:
			case (int)ResumeMode.BattlePayWaveWindow:
			case (int)ResumeMode.BattleWin:
				return GoeSceneManager.SCENE.BATTLE;
			
			case (int)ResumeMode.ResultBox:
			case (int)ResumeMode.ResultExp:
				return GoeSceneManager.SCENE.BATTLE_RESULT;
				
		}
		
		return GoeSceneManager.SCENE.STAGE_SELECT;
	}

	// リジューム工程か判定.
	public bool IsResumeProcess()
	{
		return isResumeProcess;
	}
	
	// リジューム工程開始.
	public void StartResumeProcess()
	{
		isResumeProcess = true;
		resumeProcessError = ResumeProcessError.None;
	}
	
	public void EndResumeProcess(int slotNo)
	{
		// resumeProcessError is not reset here, so CheckResumeError still reports a job mismatch
		// after the process ends, until StartResumeProcess runs again.
		if( isResumeProcess == true )
		{
			isResumeProcess = false;
		}
	}
	
	public bool CheckResumeError()
	{
		return ( resumeProcessError != ResumeProcessError.None );
	}
	
	// リジューム処理が正しく終えられなかった場合の原因を取得.
	public ResumeProcessError GetResumeError()
	{
		return resumeProcessError;
	}

	private void Load(int slotNo)
	{
		// Init runs first, so a missing slot leaves an empty table with the state LoadError.
		Init();
		resumeState = ResumeState.LoadError;
		
		string tmpDataName = dataName+versionName + slotNo;
		
		string encodeString = GoeCryptPlayerPrefs.Instance.GetStringCrypt( tmpDataName, null);
		
		if( encodeString == null )
		{
			return;
		}
		
		// If the decoded value is not a Hashtable, the cast throws before the state can become
		// LoadOk.
		resumeHt = (Hashtable)GoeJsonDecoder.JsonDecode(encodeString);
				
		resumeState = ResumeState.LoadOk;
	}
	
	public void SettingFinish()
	{
		resumeState = ResumeState.Set;
	}

	private void CheckConsistency(int slotNo, string loginID)
	{
		resumeState = ResumeState.ConsistencyError;
		
		string tmpLoginID;
		string tmpAppVersion;
		
		GetUserInfo(out tmpLoginID, out tmpAppVersion);
		
		// Only the login id is compared. If no id was stored, tmpLoginID is null, CompareTo
		// returns a non-zero value and the state stays ConsistencyError.
		if (loginID.CompareTo(tmpLoginID) != 0)
		{
			return;
		}
		
		resumeState = ResumeState.ConsistencyOk;
	}
	
	public void ResumeIntArray (Hashtable ht, string key, int[] infos)
	{
		// Writes a comma-joined string; for example {3,-1,7} becomes "3,-1,7". A null array and an
		// empty array both store "", and RecoveryIntArray turns "" into an empty array, so a null
		// array comes back as an empty one.
		string tmp = string.Empty;
		
		if (infos != null)
		{
			for (int i = 0; i < infos.Length; i++)
			{
				if (i > 0)
				{
					tmp += ",";
				}
				tmp += infos[i];
			}
		}
		ht[key] = tmp;
	}
	
	/// <summary>
	/// Returns null for a missing key; an empty string gives an empty array.
	/// </summary>
	public int[] RecoveryIntArray (Hashtable ht, string key)
	{
		string tmp = (string)ht[key];
		
		if (tmp != null)
		{
			string[] text = tmp.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
			int[] resumes = new int[text.Length];
			for (int i = 0; i < resumes.Length; i++)
			{
				resumes[i] = int.Parse(text[i]);
			}
			return resumes;
		}
		
		return null;
	}
	
	
	public void SetInt(string key, int i)
	{
		resumeHt[key] = i;
	}
	
	public int GetInt(string key)
	{
		if (resumeHt.ContainsKey(key))
		{
			// This is a direct unboxing cast, so the stored value must be a boxed int. A value put
			// under the same key by SetLong, SetFloat or SetString makes the cast throw.
			return (int) resumeHt[key];
		}
		
		return 0;
	}
	
	public void SetLong(string key, long l)
	{
		resumeHt[key] = l;
	}
	
	public long GetLong(string key)
	{
		if (resumeHt.ContainsKey(key))
		{
			long l = 0L;
			
			// Accepts either a boxed long or a boxed int, so values stored by SetInt can also be
			// read as long. Any other boxed type throws.
			if (resumeHt[key].GetType() == typeof(long))
			{
				l = (long) resumeHt[key];
			}
			else
			{
				l = (int) resumeHt[key];
			}
			
			return l;
		}
		
		return 0L;
	}
	
	public void SetFloat(string key, float f)
	{
		// 10進数文字列で持つ.
		resumeHt[key] = f.ToString();
	}
	
	public float GetFloat(string key)
	{
		if (resumeHt.ContainsKey(key))
		{
			return float.Parse((string)resumeHt[key]);
		}
		
		return 0f;
	}
	
	public void SetString(string key, string s)
	{
		if (s != null)
		{
			resumeHt[key] = s;
		}
		else
		{
			// Null is stored as "", so GetString returns null only when the key is absent and
			// returns "" for a key that was set with null.
			resumeHt[key] = string.Empty;
		}
	}
	
	public string GetString(string key)
	{
		if (resumeHt.ContainsKey(key))
		{
			return (string) resumeHt[key];
		}
		
		return null;
	}
	
	public void SetBool(string key, bool b)
	{
		// Stored as 1 or 0. GetBool treats any positive int as true, and a missing key as false.
		resumeHt[key] = b ? 1 : 0;
	}
	
	public bool GetBool(string key)
	{
		if (resumeHt.ContainsKey(key))
		{
			return (( (int)resumeHt[key] > 0 ) ? true : false );
		}
		return false;
	}
	
	public void AddUserInfo(string loginID, string appVersion)
	{
		resumeHt["login_id"] = loginID;
		resumeHt["version"] = appVersion;
	}
	
	public void GetUserInfo(out string loginID, out string appVersion)
	{
		loginID = GetString("login_id");
		appVersion = GetString("version");
	}
	
	// モード.
	public void AddResumeMode(ResumeMode resumeMode)
	{
		// Stored as a plain int. When the key is absent, GetResumeMode returns 0, which equals
		// ResumeMode.None and sends GetReopenScene to STAGE_SELECT.
		resumeHt["resume_mode"] = (int)resumeMode;
	}
	
	public int GetResumeMode()
	{
		return GetInt("resume_mode");
	}
	// Red ticket count
	public void AddRedTicketCount(int count)
	{
		resumeHt["red_ticket_count"] = count;
	}
	
	public int GetRedTicketCount()
	{
		return GetInt("red_ticket_count");
	}
	
	// 期間限定イベントステージ２かいめのステージで敗退したのかどうか判別
	public void AddEventStageisSecond(bool sw)
	{
		SetBool( "EventStageisSecond", sw );
	}
	
	public bool GetEventStageisSecond()
	{
		return GetBool( "EventStageisSecond" );
	}
	
	
	// 持ちゴールド.
	public void AddGoldCount(long gold)
	{
		// Stored as a long. GetGoldCount reads it through GetLong, which also accepts an int under
		// this key.
		resumeHt["my_gold"] = gold;
	}
	
	public long GetGoldCount()
	{
		return GetLong("my_gold");
	}
	
	public void AddStageInfo (int stageId,
							  int rank,
							  int waveIndex,
							  int battleType,
							  int friendCode,
							  int friendFlag)
	{
		resumeHt["stage_id"] = stageId;
		resumeHt["stage_rank"] = rank;
		resumeHt["wave_index"] = waveIndex;
		resumeHt["battle_type"] = battleType;
		resumeHt["friend_code"] = friendCode;
		resumeHt["friend_flag"] = friendFlag;
	}
	
	public void GetStageInfo (out int stageId,
							  out int rank,
							  out int waveIndex,
							  out int battleType,
							  out int friendCode,
							  out int friendFlag)
	{
		stageId = GetInt("stage_id");
		rank = GetInt("stage_rank");
		waveIndex = GetInt("wave_index");
		battleType = GetInt("battle_type");
		friendCode = GetInt("friend_code");
		friendFlag = GetInt("friend_flag");
	}
	
	public int GetToken()
	{
		return GetInt("token");
	}
	
	public int GetOneTimeRaidToken()
	{
		return GetInt("otr_token");
	}
	
	public void AddDynamicStatusManagerData()
	{
		GoeDynamicStatusManager.Instance.Resume(resumeHt);
	}
	
	public void GetDynamicStatusManagerData()
	{
		GoeDynamicStatusManager.Instance.Recovery(resumeHt);
	}
	
	public void AddStageData (BriterenWaveStage stagescr)
	{
		stagescr.Resume(resumeHt);
	}
	
	public void GetStageData (BriterenWaveStage stagescr)
	{
		stagescr.Recovery(resumeHt);
	}
	
	public void AddBattleManagerData(int battleTurn,
	                                 int shotCount,
									 int totalContinueCount,
	                                 int battleShotCount,
	                                 int battleRetryCount,
	                                 int battleContinueCount,
	                                 int friendTicketCount,
									 int redTicketCount,
									 int clearWaveCount,
									 int totalPayWaveTicketCount,
									 int totalPayWaveContinueTicketCount,
									 int usePremiumTicketNum,
									 int userContinueTicketNum,
									 int usePayWaveTicket,
									 int useTiaraTicketBetNum,
									 int useNavigatingTicket,
									 int battleTurnToaruEndymion)
	{
		resumeHt["battleTurn"] = battleTurn;
		resumeHt["shotCount"] = shotCount;
		resumeHt["totalContinueCount"] = totalContinueCount;
		resumeHt["battleShotCount"] = battleShotCount;
		resumeHt["battleRetryCount"] = battleRetryCount;
		resumeHt["battleContinueCount"] = battleContinueCount;
		resumeHt["friendTicketCount"] = friendTicketCount;
		resumeHt["redTicketCount"] = redTicketCount;
		resumeHt["clearWaveCount"] = clearWaveCount;
		resumeHt["totalPayWaveTicketCount"] = totalPayWaveTicketCount;
		resumeHt["totalPayWaveContinueTicketCount"] = totalPayWaveContinueTicketCount;
		resumeHt["usePremiumTicketNum"] = usePremiumTicketNum;
		resumeHt["userContinueTicketNum"] = userContinueTicketNum;
		resumeHt["usePayWaveTicket"] = usePayWaveTicket;
		resumeHt["useTiaraTicketBetNum"] = useTiaraTicketBetNum;
		resumeHt["useNavigatingTicket"] = useNavigatingTicket;
		// The parameter battleTurnToaruEndymion is stored under the shorter key "battleTurnToaru",
		// and GetBattleManagerData reads that same key.
		resumeHt["battleTurnToaru"] = battleTurnToaruEndymion;
	}

	public void GetBattleManagerData(out int battleTurn,
	                                 out int shotCount,
									 out int totalContinueCount,
	                                 out int battleShotCount,
	                                 out int battleRetryCount,
	                                 out int battleContinueCount,
	                                 out int friendTicketCount,
									 out int redTicketCount,
									 out int clearWaveCount,
									 out	int	totalPayWaveTicketCount,
									 out	int	totalPayWaveContinueTicketCount,
									 out	int	usePremiumTicketNum,
									 out	int	userContinueTicketNum,
									 out	int	usePayWaveTicket,
									 out	int useTiaraTicketBetNum,
									 out	int	useNavigatingTicket,
									 out	int battleTurnToaruEndymion)
	{
		// The out parameters are in the same order as the parameters of AddBattleManagerData. Any
		// key that is missing reads as 0.
		battleTurn = GetInt("battleTurn");
		shotCount = GetInt("shotCount");
		totalContinueCount = GetInt("totalContinueCount");
		battleShotCount = GetInt("battleShotCount");
		battleRetryCount = GetInt("battleRetryCount");
		battleContinueCount = GetInt("battleContinueCount");
		friendTicketCount = GetInt("friendTicketCount");
		redTicketCount = GetInt("redTicketCount");
		clearWaveCount = GetInt("clearWaveCount");
		totalPayWaveTicketCount = GetInt("totalPayWaveTicketCount");
		totalPayWaveContinueTicketCount = GetInt("totalPayWaveContinueTicketCount");
		usePremiumTicketNum = GetInt("usePremiumTicketNum");
		userContinueTicketNum = GetInt("userContinueTicketNum");
		usePayWaveTicket = GetInt("usePayWaveTicket");
		useTiaraTicketBetNum = GetInt("useTiaraTicketBetNum");
		useNavigatingTicket = GetInt("useNavigatingTicket");
		battleTurnToaruEndymion = GetInt("battleTurnToaru");
	}
	
	private void printResumeHashtable(string tag)
	{
		foreach (string key in resumeHt.Keys)
		{
			Debug.Log(tag + " resumeHt[" + key +"]->" + resumeHt[key]);
		}
	}

	public class BattleAbortData
	{
		public int Token{get; private set;}
		public int OtrToken{get; private set;}
		public int BattleRetryCount{get; private set;}
		public int NowWaveIndex{get; private set;}
		public int TotalContinueCount{get; private set;}
		public int ClearWaveCount{get; private set;}
		public int UsePremiumTicketNum{get; private set;}
		public int UserContinueTicketNum{get; private set;}
		public int UsePayWaveTicket{get; private set;}
		public int UseNavigatingTicket{get; private set;}
		public int UseTiaraTicketBetNum{get; private set;}
		public int SelectBattleType{get; private set;}
		/// <summary>
		/// Copies the selected values once, at construction. With a null argument it logs an error
		/// and every property stays 0. SelectBattleType is read from the "SelectBattleType" key,
		/// which is a different key from "battle_type" written by AddStageInfo.
		/// </summary>
		public BattleAbortData(NorvaLixResume battleResume)
		{
			if(battleResume != null)
			{
				Token = battleResume.GetInt( "token" );
				OtrToken = battleResume.GetInt( "otr_token");
				BattleRetryCount = battleResume.GetInt( "battleRetryCount" );
				NowWaveIndex = battleResume.GetInt("wave_index");
				TotalContinueCount = battleResume.GetInt("totalContinueCount");
				ClearWaveCount = battleResume.GetInt("clearWaveCount");
				UsePremiumTicketNum = battleResume.GetInt("usePremiumTicketNum");
				UserContinueTicketNum = battleResume.GetInt("userContinueTicketNum");
				UsePayWaveTicket = battleResume.GetInt("usePayWaveTicket");
				UseNavigatingTicket = battleResume.GetInt("useNavigatingTicket");
				UseTiaraTicketBetNum = battleResume.GetInt("useTiaraTicketBetNum");
				SelectBattleType = battleResume.GetInt("SelectBattleType");
			}
			else
			{
				Debug.LogError("Failed BattleAbortData->BattleAbortData battleResume->" + battleResume);
			}
		}
	}
	
	public BattleAbortData GetBattleAbortData()
	{
		
		// BattleData.Recovery reads the table before the snapshot is built.
		GoeDynamicStatusManager.Instance.BattleData.Recovery(resumeHt);
		
		BattleAbortData data = new BattleAbortData(this);
		
		return data;
	}
	
	public void AddCharaData(string key,
	                         NorvaLixController2 bc,
	                         bool useDirMode)
	{
		// Only y and z are stored. GetCharaData, GetSummonPosition and the item getters rebuild
		// the position with x = 0.
		Vector3 pos = bc.GetTransform().position;
		SetFloat( key+"pos_y", pos.y );
		SetFloat( key+"pos_z", pos.z );
		
		// hpPower is truncated to an int here; for example 0.4 is stored as 0. GetCharaData raises
		// that value back to 1 if the character is restored in a living mode.
		resumeHt[key+"hp"] = (int) bc.hpPower;
		resumeHt[key+"mode"] = (int) bc.GetNowMode();
		resumeHt[key+"turn"] = bc.GetBattleTurn();
		resumeHt[key+"normal_skill_index"] = bc.GetNormalSkillNowIndex();
		resumeHt[key+"atkOrder"] = bc.GetAttackOrder();
		
		
		if (useDirMode)
		{
			SetInt(key + "dirmode", (int) bc.GetDirMode());
			
			// 1 means the character faces +z, or sideways with z exactly 0. 0 means it faces -z.
			// GetCharaData turns this flag back into a rotation.
			int davalue = (bc.myTransform.forward.z >= 0.0f) ? 1 : 0;
			
			SetInt( key+"dirv", davalue );
		}
		
		int buffCount = bc.buffStatus.Count;
		
		SetInt( key+"skill_buff_count", buffCount );
		
		// index always equals i. Each buff writes its own data under a prefix such as
		// key+"skill_buff0_". The stored count tells GetCharaData how many buffs to rebuild.
		int index = 0;
		for( int i=0; i<bc.buffStatus.Count; i++ )
		{
			GoeBuff2 buff = bc.buffStatus[i];
			
			buff.Resume( key+"skill_buff"+index+"_" );
			
			index ++;
		}
		
		SetInt( key+"attribute", (int)bc.attributeType );
	}
	
	public void GetCharaData(string key,
	                         NorvaLixController2 bc, bool useDirMode)
	{
		Vector3 pos = new Vector3(0.0f, GetFloat(key + "pos_y"), GetFloat(key + "pos_z"));
		int hp = GetInt(key + "hp");
		int mode = GetInt(key + "mode");
		int turn = GetInt(key + "turn");
		int atkOrder = GetInt(key+"atkOrder");
		
		bc.GetTransform().position = pos;
		bc.hpPower = hp;
		bc.SetBattleTurn(turn);
		bc.SetAttackOrder(atkOrder);
		
		NorvaLix.CharaMode cMode = NorvaLix.CharaMode.None;
		
		// Several stored modes collapse into one on restore: 2 to 4 and 16 become RouletteWait,
		// and 5 to 10 become Standby. Unlisted values, such as 19, 21 and 23, leave the mode at
		// None.
		switch (mode)
		{
		case 0: cMode = NorvaLix.CharaMode.None; break;
		case 1: cMode = NorvaLix.CharaMode.Enter; break;
		case 2: cMode = NorvaLix.CharaMode.RouletteWait; break;
		case 3: cMode = NorvaLix.CharaMode.RouletteWait; break;
		case 4: cMode = NorvaLix.CharaMode.RouletteWait; break;
		case 5: cMode = NorvaLix.CharaMode.Standby; break;
		case 6: cMode = NorvaLix.CharaMode.Standby; break;
		case 7: cMode = NorvaLix.CharaMode.Standby; break;
		case 8: cMode = NorvaLix.CharaMode.Standby; break;
		case 9: cMode = NorvaLix.CharaMode.Standby; break;
		case 10: cMode = NorvaLix.CharaMode.Standby; break;
		case 11: cMode = NorvaLix.CharaMode.Dead; break;
		case 12: cMode = NorvaLix.CharaMode.Out; break;
		case 13: cMode = NorvaLix.CharaMode.Win; break;
		case 14: cMode = NorvaLix.CharaMode.Lose; break;
		case 15: cMode = NorvaLix.CharaMode.Bullet; break;
		case 16: cMode = NorvaLix.CharaMode.RouletteWait; break;
		case 17: cMode = NorvaLix.CharaMode.DeadOut; break;
		case 18: cMode = NorvaLix.CharaMode.Transform; break;
		case 20: cMode = NorvaLix.CharaMode.Sleep; break;
		case 22: cMode = NorvaLix.CharaMode.LoseAWave;break;
		case 24: cMode = NorvaLix.CharaMode.Runaway;break;
		}
		
		bc.SetNowMode(cMode);
		// The mode is set first so this check uses the restored mode. Every mode except Dead, Out
		// and DeadOut gets at least 1 hp, so a character restored alive never starts at 0 hp.
		switch(bc.GetNowMode())
		{
		case NorvaLix.CharaMode.Dead:
		case NorvaLix.CharaMode.Out:
		case NorvaLix.CharaMode.DeadOut:
			break;
		default:
			if( bc.hpPower < 1.0f )
			{
				bc.hpPower = 1.0f;
			}
			break;
		}
		bc.SetNormalSkillNowIndex(GetInt(key + "normal_skill_index"));
		
		if (useDirMode)
		{
			NorvaLix.DirMode dir = (NorvaLix.DirMode) GetInt(key + "dirmode");
			
			bc.SetDirMode(dir, true);
			
            bool bShot = false;
            
            // Player and enemy units get their stored facing back only in Standby, Dead or Enter.
            // Other units get it back only with the MoveLeftRight, SmoothLeftRight or Free
            // direction modes.
            if (bc.myUnitType == NorvaLix.UnitType.Player || bc.myUnitType == NorvaLix.UnitType.Enemy)
            {
                switch (cMode)
                {
                case NorvaLix.CharaMode.Standby:
                case NorvaLix.CharaMode.Dead:
                case NorvaLix.CharaMode.Enter:
                    bShot = true;
                    break;
                }
            }
            else
            {
                switch (dir)
                {
                case NorvaLix.DirMode.MoveLeftRight:
                case NorvaLix.DirMode.SmoothLeftRight:
                case NorvaLix.DirMode.Free:
                    bShot = true;
                    break;
                }
            }
        
            
            if (bShot)
            {
				int dv = GetInt(key + "dirv");
				
				if (dv > 0)
				{
					bc.myTransform.rotation = Quaternion.identity;
				}
				else
				{
					// The quaternion (0,1,0,0) is a 180-degree turn about the y axis, so the
					// character faces -z; identity faces +z.
					bc.myTransform.rotation = new Quaternion(0.0f, 1.0f, 0.0f, 0.0f);
				}
			}
		}
		
		// This runs whether or not useDirMode is set, so the direction always follows the final
		// rotation.
		Vector3 direction = bc.myTransform.forward.z >= 0.0f ? Vector3.forward : Vector3.back;
		
		bc.SetDir(direction);
		
		int buffCount = GetInt( key+"skill_buff_count" );
		
		// The list is cleared before rebuilding. A missing count reads as 0 and leaves the
		// character with no buffs.
		bc.buffStatus.Clear();
		
		for( int i=0; i<buffCount; i++ )
		{
			GoeBuff2 buff = new GoeBuff2();
			
			buff.Recovery( key+"skill_buff"+i+"_" );
			
			bc.buffStatus.Add( buff );
		}
		
		bc.SetAttribute( (NorvaLix.AttributeType)GetInt( key+"attribute" ) );
	}


	public void AddPlayerData(string key, BriterenPlayerBattleController2 bc)
	{
		key = key + "_";
		
		// The "_" suffix goes on the key before anything is written, so every entry for this
		// player begins with key+"_" and GetPlayerData must rebuild exactly the same prefix.
		SetBool( key+"powerup", bc.CheckPowerUpSweets() );
		
        bc.Resume(key);
		
		AddCharaData(key, bc, true);
        
		SetInt( key + "job", bc.charaJob );
	}
	public void GetPlayerData(string key, BriterenPlayerBattleController2 bc)
	{
		key = key + "_";
		
		// The order of steps is fixed: the power-up effect starts, then the controller's own
		// Recovery runs, then the shared character data is restored, then the job is checked, then
		// RecoveryAfter and LateRecovery run.
		if( GetBool( key+"powerup" ) == true )
		{
			// ミニオーラを発動させる.
			bc.StartBodyScalingIn( NorvaLix.PowerUpType.Recovery, true );
		}
        bc.Recovery(key);

		GetCharaData(key, bc, true);
		
		// ジョブチェック.
		int job = GetInt( key + "job" );
		
		// A job mismatch, including a missing job key that reads as 0, only records
		// CharacterJobError. Restoring continues, and the caller has to check CheckResumeError.
		if( bc.charaJob != job )
		{
			// リジュームエラー発生.
			resumeProcessError = ResumeProcessError.CharacterJobError;
		}
		
		bc.RecoveryAfter();
		
        bc.LateRecovery(key);
	}

	public void AddPetData(string key, GoePetBattleController petBC)
	{
		key = key + "_";

        petBC.Resume(key);

		AddCharaData(key, petBC, true);
	}
	public void GetPetData(string key, GoePetBattleController petBC)
	{
		key = key + "_";

        petBC.Recovery(key);

		GetCharaData(key, petBC, true);
		
		petBC.RecoveryAfter();

        petBC.LateRecovery(key);
	}
	
	public void AddEnemyData(string key, GoeEnemyBattleController2 bc)
	{
		key = key + "_";
		
        bc.Resume(key);
		
		AddCharaData(key, bc, true);
	}
	public void GetEnemyData(string key, GoeEnemyBattleController2 bc)
	{
		key = key + "_";
        
        bc.Recovery(key);

		GetCharaData(key, bc, true);
		
		bc.RecoveryAfter();
		
        bc.LateRecovery(key);
    }
	
	public void AddSupporterData(string key, BriterenSupporterBattleController2 bc)
	{
		key = key + "_";
		
		bc.Resume(key);
		
		AddCharaData(key, bc, true);
	}
	public void GetSupporterData(string key, BriterenSupporterBattleController2 bc)
	{
		key = key + "_";
		
		// Unlike the player, pet and enemy restores, this one has no RecoveryAfter step between
		// the shared data and LateRecovery.
		bc.Recovery(key);
		
		GetCharaData(key, bc, true);

        bc.LateRecovery(key);
	}
	
	public void AddGimmickData(string key, GoeGimmickBattleController2 bc)
	{
		key = key + "_";

        bc.Resume(key);

		// Gimmicks pass false, so no facing flag or direction mode is stored for them and
		// GetGimmickData does not restore one.
		AddCharaData(key, bc, false);
	}
	public void GetGimmickData(string key, GoeGimmickBattleController2 bc)
	{
		key = key + "_";

        bc.Recovery(key);

		GetCharaData(key, bc, false);
		
        bc.LateRecovery(key);
	}
	
	public void AddSummonData(int index, BriterenSummonBattleController2 bc)
	{
		// Summons are keyed by index and not by a caller prefix. For example, index 2 uses
		// "summon2_", the same prefix GetSummonAssetPath and GetSummonPosition read.
		string key = "summon" + index + "_";

        bc.Resume(key);
		
		AddCharaData(key, bc, false);
	}
	public void GetSummonData(int index, BriterenSummonBattleController2 bc)
	{
		string key = "summon" + index + "_";
        
        bc.Recovery(key);

		GetCharaData(key, bc, false);
		
        bc.LateRecovery(key);
    }
	public string GetSummonAssetPath(int index)
	{
		string key = "summon"+index+"_";
		
		return GetString( key+"assetPath" );
	}

	public Vector3 GetSummonPosition(int index)
	{
		// Reads the position AddCharaData stored for that summon, with x = 0, without needing a
		// controller instance.
		string key = "summon"+index+"_";
		
		Vector3 pos;
		pos.x = 0f;
		pos.y = GetFloat(key + "pos_y");
		pos.z = GetFloat(key + "pos_z");
		
		return pos;
	}

	public void AddItemData(int index, GoeItemBattleController2 bc)
	{
		// Stage items are keyed by index, for example "stageItem0_". Only position, type and asset
		// path are kept.
		string key = "stageItem"+index+"_";
		
		Vector3 pos = bc.GetTransform().position;
		SetFloat(key + "pos_y", pos.y);
		SetFloat(key + "pos_z", pos.z);
		
		SetInt(key + "type", (int)bc.itemType );
		
		SetString(key + "assetPath", bc.GetItemAssetPath() );
	}

	public void GetItemData(int index, out Vector3 pos, out int itemType, out string assetName)
	{
		string key = "stageItem"+index+"_";

		pos.x = 0f;
		pos.y = GetFloat(key + "pos_y");
		pos.z = GetFloat(key + "pos_z");
		
		itemType = GetInt(key + "type");
		
		assetName = GetString(key+"assetPath");
	}
	
	public void AddDeadDropItemData(string key, int no, GoeItemBattleController2 bc)
	{
		// The key and number are joined without a separator; key "drop" with no 3 gives "drop3_".
		key = key + no;
		key = key + "_";
		
		// The object's name is stored under "name", and GetDeadDropItemData returns it through
		// assetName.
		SetString(key + "name", bc.name );

		Vector3 pos = bc.GetTransform().position;

		SetFloat(key + "pos_y", pos.y);
		SetFloat(key + "pos_z", pos.z);

		SetInt(key + "type", (int)bc.itemType );
	}
	public void GetDeadDropItemData(string key, int no, out Vector3 pos, out int itemType, out string assetName)
	{
		key = key + no;
		key = key + "_";

		assetName = GetString(key+"name");

		pos.x = 0f;
		pos.y = GetFloat(key + "pos_y");
		pos.z = GetFloat(key + "pos_z");

		itemType = GetInt(key + "type");
	}
}
