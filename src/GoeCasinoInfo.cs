/*
 * Keeps one player's casino state: server values such as stamina, bet limits and exchange rates,
 * the slot game data and the prize list. It also stores a resumable game snapshot in encrypted
 * player prefs. Save puts chosen fields and the shared medal count into resumeHt, encodes them as
 * JSON and stores it with an 8-character tag taken from the JSON's MD5. LoadAndConsistency reads
 * both entries, checks the tag, restores the fields, then checks the saved login ID and version.
 * resumeState and resumeHt are shared by these steps and by GetInt/GetString, and Init resets
 * both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Security.Cryptography;

public class GoeCasinoInfo
{

    /// <summary>
    /// Upper clamp used by GetAddCasinoMedal; the medal count itself lives in GoeUserStatusManager,
    /// not in this class.
    /// </summary>
    public static readonly long MAX_CASINO_MEDAL     = 9000000000000000000;    // カジノ持ちメダル最大値

    /// <summary>
    /// SetTherCurrentCasinoScene records which casino screen was open, and
    /// SetSceneOfCasinoReturningFromTheTicketPurchase maps it back to a scene; NONE maps to
    /// nothing.
    /// </summary>
    public enum CHANGE_TYPE
    {
        NONE,                   // なし
        ENTRANCE,               // カジノ入口
        SLOT,                   // スロット
        POKER,                  // ポーカー
        PRIZE,                  // 景品交換所
    }

    // ロード結果
    public enum CASINO_RESUME_STATE
    {
        CRS_INIT,
        CRS_SAVE_OK,
        CRS_SAVE_ERROR,
        CRS_LOAD_OK,
        CRS_LOAD_ERROR,
        CRS_CONSISTENCY_OK,
        CRS_CONSISTENCY_ERROR,
    }
    /// <summary>
    /// Save and Load each set their error state first and switch to the OK state only after their
    /// last step. An early return therefore leaves the error value. CheckConsistency follows the
    /// same pattern, and Init puts the state back to CRS_INIT.
    /// </summary>
    public CASINO_RESUME_STATE resumeState;

    // 通信情報
    public int stamina;                 // スタミナ
    public int maxStamina;              // 最大スタミナ
    public int staminaRecoveryTime;     // スタミナ自動回復間隔
    /// <summary>
    /// Set for Slot by SetGameBetMax and restored by Load; GetNowBETMax returns it for Slot and
    /// maxBetPoker for Poker.
    /// </summary>
    public int maxBet;                  // 現在選択中のゲームのBET最大値(SLOT/POKER)
    public int maxBetPoker;             // ポーカーBET最大値
    public int slotCP;                  // スロットCP
    public int pokerCP;                 // ポーカーCP
    /// <summary>
    /// Any non-zero value counts as present in IsCasinoToken, which gates the abort request in
    /// GoeCasinoNetwork.
    /// </summary>
    public int token;                   // トークン
    /// <summary>
    /// Saved under "ec"; GoeCasinoNetwork sets it to 0 after successful planning and result
    /// responses.
    /// </summary>
    public int executionCount;          // 一度に実行できるゲーム回数
    public int betMedal;                // 現在選択中のBETのメダル
    public int rateIndex;               // 現在選択中のレート(スロットのライン数、ポーカーのイージー/ノーマル/ハード)
    /// <summary>
    /// Start of the current stamina interval. RecoveryStamina moves it forward by whole intervals,
    /// and Save stores it as a yyyyMMddHHmmss string.
    /// </summary>
    public DateTime staminaUpdateTime;  // スタミナ更新日時

    // CP回復間隔短縮券
    public int needStaminaUpdateTicketNum;    // CP回復間隔0.5倍購入時に必要なチケットの数
    // メダル交換レートアップ

    public int MedalExChangeNow;               // カジノ滞在中メダルレートアップ時の現在のレート
    public int MedalExchangeMax;                // カジノ滞在中メダルレートアップ時の最大レート
    public int oneTimeUpgradeMedalExchangeNum;  // カジノ滞在中メダルレートアップ時の一度に上昇させるメダルレート量
    public int needUpgradeMedalExchangeTicketNum;    // カジノ滞在中メダルレートアップ時の必要なチケットNum
    // BET上限
    public int firstMedalExChangeNum;         // 最初のレート

    public int openBetMaxNumSlot;            // 現在の開放下限数(slot)
    public int openBetMaxNumPoker;           // 現在の開放下限数(poker)
    public int oneTimeOpenBetNumSlot;        // 開放一回動に増える開放数(slot)
    public int oneTimeOpenBetNumPoker;       // 開放一回動に増える開放数(poker)
    public int firstBetNumSlot;              // 初期の開放数(slot)
    public int firstBetNumPoker;             // 初期の開放数(poker)
    public int needOpenBetTicketNumSlot;     // BET上限購入時に必要なチケットの数(slot)
    public int needOpenBetTicketNumPoker;    // BET上限購入時に必要なチケットの数(poker)

    public int ExchangeRateCoin;             // 1000メダルで交換できるコイン

    // ゲーム情報
    public BriterenCasinoSlotData casinoSlotData = new BriterenCasinoSlotData( true );
    // 景品交換所
    public List<PrizeInfo> PrizeInfoList = new List<PrizeInfo>();

    /// <summary>
    /// Chooses which fields Save and Load include and which slot-or-poker fields SetGameBetMax and
    /// SetPurchaseInfo write. Load restores it from the snapshot before the consistency check uses
    /// it.
    /// </summary>
    public NorvaLix.CasinoGameType GemeType;

    public bool isResume;                   // ゲームへの再開か
    public CHANGE_TYPE OldSceneType;        // ゲームの遷移元画面

    /// <summary>
    /// Save fills this table before encoding and Load replaces it with the decoded JSON. GetInt and
    /// GetString read whatever the last Save or Load left here.
    /// </summary>
    private Hashtable resumeHt = new Hashtable();

    /// <summary>
    /// Reads the medal count from GoeUserStatusManager rather than from a field, then appends the
    /// slot data's own text.
    /// </summary>
    public override string ToString()
    {
        long medal = GoeUserStatusManager.Instance.GetCasinoMedal();
        string res = "GoeCasinoInfo : medal:" + medal +
            " stamina:" + stamina + " maxStamina:" + maxStamina +
            " staminaRecoveryTime:" + staminaRecoveryTime +
            " maxBet:" + maxBet + " token:" + token +
            " executionCount:" + executionCount + 
            " slotCP:" + slotCP +
            " betMedal:" + betMedal + " rateIndex:" + rateIndex +
            " staminaUpdateTime:" + staminaUpdateTime + " ";

        return res + casinoSlotData.ToString(); 
    }


    // --------------------------------------------------------------------
    /// <summary>
    /// 初期化
    /// </summary>
    // --------------------------------------------------------------------
    public void Init()
    {
        // Only the resume state and snapshot table are reset; all public fields keep their values.
        resumeState = GoeCasinoInfo.CASINO_RESUME_STATE.CRS_INIT;
        resumeHt.Clear();
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// キー作成
    /// </summary>
    // --------------------------------------------------------------------
    private const string dataName = "gci";
    private const string versionName = "100";
    /// <summary>
    /// Plain concatenation, so slot 3 gives "gci1003"; the tag entry uses the same key plus "ss".
    /// </summary>
    public string GetKeyName( int slotNo )
    {
        return dataName + versionName + slotNo;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// カジノのバージョンを返す
    /// </summary>
    // --------------------------------------------------------------------
    public int GetClientCasinoVersion( NorvaLix.CasinoGameType _casinoGameType )
    {
        // Only Slot gets its own startup-data ID. Poker and Other leave the ID at 0 and look that
        // up instead.
        int textStartID = 0;
        switch ( _casinoGameType )
        {
            case NorvaLix.CasinoGameType.Other:
            break;

            case NorvaLix.CasinoGameType.Slot:
            textStartID = 800009910;
            break;
        }
        return GoeDataTableManager.Instance.GetIntFromTextStartupData( textStartID );
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// ゲーム情報データがあるか確認
    /// </summary>
    // --------------------------------------------------------------------
    public bool CheckData(int slotNo)
    {
        // Both the JSON entry and its "ss" tag entry must exist; if either is missing, no data is
        // reported and Delete does nothing.
        string key = GetKeyName(slotNo);
        if (!GoeCryptPlayerPrefs.Instance.HasKeyCrypt(key))
        {
            return false;
        }

        string keyss = key + "ss";
        if (!GoeCryptPlayerPrefs.Instance.HasKeyCrypt(keyss))
        {
            return false;
        }
        return true;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// ゲームロードが成功したか
    /// </summary>
    // --------------------------------------------------------------------
    public bool IsLoadResumeData()
    {
        // True only after LoadAndConsistency passed the tag, login and version checks; a later
        // Save, Init or Delete changes the state and makes this false.
        return (resumeState == GoeCasinoInfo.CASINO_RESUME_STATE.CRS_CONSISTENCY_OK);
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// ゲーム情報の取得、チェック
    /// </summary>
    // --------------------------------------------------------------------
    public bool LoadAndConsistency(int slotNo, string loginID)
    {
        // 読み込み
        Load(slotNo);

        // 読み込み成功ならチェック
        if (resumeState == CASINO_RESUME_STATE.CRS_LOAD_OK)
        {
            // Runs only when Load reached CRS_LOAD_OK; CheckConsistency overwrites resumeState,
            // and only CRS_CONSISTENCY_OK yields true.
            CheckConsistency(slotNo, loginID);

            // 更新
            if (resumeState == CASINO_RESUME_STATE.CRS_CONSISTENCY_OK)
            {
                return true;
            }
        }
        // A missing entry, tag mismatch, login mismatch, older version or Other game type all end
        // here, with resumeState holding the matching error.
        return false;

    }

    /// <summary>
    /// Starts from the error state and moves to OK only if every check passes. It relies on
    /// GemeType as restored by Load, so the version compared belongs to the saved game type.
    /// </summary>
    private void CheckConsistency( int slotNo, string loginID )
    {
        resumeState = GoeCasinoInfo.CASINO_RESUME_STATE.CRS_CONSISTENCY_ERROR;

        // ログイン情報が異なる場合はエラー
        string savedLoginID = GetString( "loginID" );
        // Rejects a missing or empty saved login ID, and any ID that string.CompareTo reports as
        // different from the caller's.
        if( string.IsNullOrEmpty( savedLoginID ) || savedLoginID.CompareTo( loginID ) != 0 )
        {
            return;
        }

        // バージョンが異なる場合はエラー
        int savedVersion = GetInt("version");
        int nowVersion = GetClientCasinoVersion(GemeType);
        // Only an older saved version fails: saved 3 against current 4 fails, while saved 4
        // against current 4 or 3 passes.
        if (savedVersion < nowVersion)
        {
            return;
        }

        // A snapshot saved for the Other type is never resumable, even when login and version
        // match.
        if( GemeType == NorvaLix.CasinoGameType.Other )
        {
            return;
        }

        resumeState = GoeCasinoInfo.CASINO_RESUME_STATE.CRS_CONSISTENCY_OK;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// ゲーム情報の保存
    /// </summary>
    // --------------------------------------------------------------------
    public void Save(int slotNo, string loginID)
    {
        // 変数の初期化
        Init();

        // エラー
        resumeState = GoeCasinoInfo.CASINO_RESUME_STATE.CRS_SAVE_ERROR;

        string key = GetKeyName(slotNo);

        // Stored with the snapshot so CheckConsistency can compare it with the client value when
        // loading.
        int version = GetClientCasinoVersion( GemeType );

        // These short keys must match the GetInt/GetString keys in Load. A key renamed in only one
        // place reads back as 0 or null after resuming.
        resumeHt[ "loginID" ]              = loginID;
        resumeHt[ "version" ]              = version;
        resumeHt[ "gt" ]                   = (int)GemeType;
        resumeHt[ "token" ]                = token;
        resumeHt[ "ec" ]                   = executionCount;
        resumeHt[ "cs" ]                   = stamina;
        resumeHt[ "csms" ]                 = maxStamina;
        resumeHt[ "srt" ]                  = staminaRecoveryTime;
        resumeHt[ "bm" ]                   = betMedal;
        resumeHt[ "ri" ]                   = rateIndex;
        resumeHt[ "maxBet" ]               = maxBet;
        // Turned back into a DateTime in Load through SetStaminaUpdateTime.
        resumeHt[ "sut" ]                  = staminaUpdateTime.ToString("yyyyMMddHHmmss");

        long medal = GoeUserStatusManager.Instance.GetCasinoMedal();
        // Stored as a string; Load reads it with GetString and long.Parse rather than the int-only
        // GetInt.
        resumeHt[ "cm" ]                   = medal.ToString();

        // Slot CP and the slot game data are written only for Slot, and Load reads them under the
        // same condition.
        if ( GemeType == NorvaLix.CasinoGameType.Slot )
        {
            resumeHt[ "scp" ]                  = slotCP;
            // The slot data adds its own entries into the same table, so they are covered by the
            // tag below.
            casinoSlotData.Save( resumeHt );
        }

        // 暗号化
        string json = GoeJsonDecoder.jsonEncode( resumeHt );
        // The tag is the uppercase 32-character hex MD5 of the exact JSON text, cut down by
        // EncryptString to 8 characters. Load recomputes it from the stored JSON, so any change to
        // that text makes the tags differ.
        string key1 = GetMD5String( json ).ToUpper();
        string key2 = EncryptString(key1);
        // The JSON goes under the base key and the tag under key plus "ss", the pair that
        // CheckData, Load and Delete expect.
        GoeCryptPlayerPrefs.Instance.SetStringCrypt( key, json );
        GoeCryptPlayerPrefs.Instance.SetStringCrypt( key + "ss", key2 );
        GoeCryptPlayerPrefs.Instance.Flash();

        // Reached only if nothing above threw; an exception leaves CRS_SAVE_ERROR in place.
        resumeState = GoeCasinoInfo.CASINO_RESUME_STATE.CRS_SAVE_OK;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// ゲーム情報のロード
    /// </summary>
    // --------------------------------------------------------------------
    private void Load(int slotNo)
    {
        // Clears the previous table first, so an early return on missing entries leaves resumeHt
        // empty and GetInt/GetString return 0/null.
        Init();

        // ロード失敗
        resumeState = GoeCasinoInfo.CASINO_RESUME_STATE.CRS_LOAD_ERROR;
        
        string key = GetKeyName(slotNo);
        string key1 = GoeCryptPlayerPrefs.Instance.GetStringCrypt( key, null );
        string key2 = GoeCryptPlayerPrefs.Instance.GetStringCrypt( key + "ss", null );
        // If either entry is missing or empty, the method stops with CRS_LOAD_ERROR and no field
        // changes.
        if ( string.IsNullOrEmpty( key1 ) || string.IsNullOrEmpty( key2 ) )
        {
            return;
        }

        // The table is replaced before the tag check. After a mismatch, GetInt/GetString still
        // read the decoded data, even though no field was assigned.
        resumeHt = ( Hashtable )GoeJsonDecoder.JsonDecode( key1 );
        
        // データが変更されていないかチェック
        string key3 = GetMD5String(key1).ToUpper();
        // Compares the stored 8-character tag with one recomputed from the stored JSON. A mismatch
        // logs and returns with CRS_LOAD_ERROR before any field is overwritten.
        if ( !key2.Equals( EncryptString( key3 ) ) )
        {
            GoeLogManager.Instance.LogError("CasinoDataLoad keyエラー");
            return;
        }
        
        // Restored first because the Slot branch below and the later consistency check both depend
        // on it. Missing int keys set their fields to 0, since GetInt returns 0.
        GemeType            = ( NorvaLix.CasinoGameType )GetInt( "gt" );
        token               = GetInt( "token" );
        executionCount      = GetInt( "ec" );
        stamina             = GetInt( "cs" );
        maxStamina          = GetInt( "csms" );
        staminaRecoveryTime = GetInt( "srt" );
        // A missing "sut" keeps the current staminaUpdateTime, because SetStaminaUpdateTime
        // ignores null or empty input.
        SetStaminaUpdateTime( GetString( "sut" ) );
        betMedal            = GetInt( "bm" );
        rateIndex           = GetInt( "ri" );
        maxBet              = GetInt( "maxBet" );

        string strCasinoMedal = GetString( "cm" );
        // Writes straight into GoeUserStatusManager during Load, before CheckConsistency has
        // decided whether the snapshot is usable; a missing "cm" leaves the count as it was.
        if( !string.IsNullOrEmpty( strCasinoMedal ) )
        {
            GoeUserStatusManager.Instance.SetCasinoMedal( long.Parse( strCasinoMedal ) );
        }

        if ( GemeType == NorvaLix.CasinoGameType.Slot )
        {
            slotCP = GetInt( "scp" );
            casinoSlotData.Load( resumeHt );
        }

        resumeState = GoeCasinoInfo.CASINO_RESUME_STATE.CRS_LOAD_OK;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// ゲーム情報の削除
    /// </summary>
    // --------------------------------------------------------------------
    public void Delete(int slotNo)
    {
        // データがなければ
        if (!CheckData(slotNo))
        {
            return;
        }

        // データ削除
        string key = GetKeyName(slotNo);
        GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt(key);

        string keyss = key + "ss";
        GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt(keyss);
        // After both keys are removed, Init returns resumeState to CRS_INIT, so IsLoadResumeData
        // becomes false.
        GoeCryptPlayerPrefs.Instance.Flash();

        // 変数の初期化
        Init();
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// MD5取得
    /// </summary>
    // --------------------------------------------------------------------
    private string GetMD5String(string jsonval)
    {
        
        // Hashes the UTF-8 bytes of the text, so the same JSON string always gives the same hash.
        Encoding enc = Encoding.GetEncoding("utf-8");
        byte[] widthbuf = enc.GetBytes(jsonval);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        // バイト配列を渡し、ハッシュ値の計算をしてもらう
        byte[] md5val = md5.ComputeHash(widthbuf);

        // 計算されたハッシュ値をStringにする
        StringBuilder rtstr = new StringBuilder();
        // Each of the 16 hash bytes becomes two lowercase hex digits, 32 characters in all;
        // callers uppercase the result.
        for (int idx = 0; idx < md5val.Length; idx++)
        {
            // 16進数値の文字列として連結する
            rtstr.Append(md5val[idx].ToString("x2"));
        }

        string rt = rtstr.ToString();

        // MD5CryptoServiceProviderの必要とするすべてのリソースを解放する
        md5.Clear();

        // Returns the hex string built above; the provider was cleared before returning.
        return rt;

    }

    // --------------------------------------------------------------------
    /// <summary>
    /// キー暗号化
    /// </summary>
    // --------------------------------------------------------------------
    private string EncryptString(string _base)
    {
        // Takes 8 characters at fixed positions from the hex string. The highest position is 25,
        // so the input needs at least 26 characters, which a 32-character MD5 hex string always
        // has.
        StringBuilder sb = new StringBuilder();
        sb.Append(_base[25]);
        sb.Append(_base[8]);
        sb.Append(_base[21]);
        sb.Append(_base[4]);
        sb.Append(_base[16]);
        sb.Append(_base[19]);
        sb.Append(_base[22]);
        sb.Append(_base[12]);

        return sb.ToString();
    }



    /// <summary>
    /// The mini entry uses its own key, "gci_mini100" plus the slot number, and has no tag entry.
    /// </summary>
    private const string dataMiniName = "gci_mini";
    private const string versionMiniName = "100";
    public string GetKeyNameMini(int slotNo)
    {
        return dataMiniName + versionMiniName + slotNo;
    }

    /// <summary>
    /// Checks only the single key, unlike CheckData's pair.
    /// </summary>
    public bool CheckDataMini(int slotNo)
    {
        string key = GetKeyNameMini(slotNo);
        if (!GoeCryptPlayerPrefs.Instance.HasKeyCrypt(key))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Removes the mini entry only when it exists; the full snapshot keys are left alone.
    /// </summary>
    public void DeleteMini(int slotNo){
        if (!CheckDataMini(slotNo))
        {
            return;
        }
        string key = GetKeyNameMini(slotNo);
        GoeCryptPlayerPrefs.Instance.DeleteKeyCrypt(key);
        GoeCryptPlayerPrefs.Instance.Flash();
    }

    public void SaveMini(int slotNo, string loginID)
    {
        string key = GetKeyNameMini(slotNo);

        // This local table hides the field of the same name, so the resume snapshot in the field
        // is not touched. Only login ID, bet medal and rate index are written.
        Hashtable resumeHt = new Hashtable();
        resumeHt["loginID"] = loginID;
        resumeHt["bm"] = betMedal;
        resumeHt["ri"] = rateIndex;

        // 暗号化
        string json = GoeJsonDecoder.jsonEncode(resumeHt);
        GoeCryptPlayerPrefs.Instance.SetStringCrypt(key, json);
        GoeCryptPlayerPrefs.Instance.Flash();
    }

    /// <summary>
    /// Restores bet medal and rate index only when the stored login ID matches the caller's;
    /// otherwise both keep their current values.
    /// </summary>
    public void LoadMini(int slotNo, string loginID)
    {
        if (!CheckDataMini(slotNo))
        {
            return;
        }

        string key = GetKeyNameMini(slotNo);
        string key1 = GoeCryptPlayerPrefs.Instance.GetStringCrypt(key, null);
        if ( string.IsNullOrEmpty( key1 ) )
        {
            return;
        }

        // No tag is checked for the mini entry; the decoded table is used as is.
        Hashtable resumeHt = ( Hashtable )GoeJsonDecoder.JsonDecode( key1 );

        // A missing stored ID stays empty, so it matches only an empty caller ID.
        string resumeLoginID = string.Empty;
        if ( resumeHt.ContainsKey( "loginID" ) )
        {
            resumeLoginID = ( string )resumeHt["loginID"];
        }

        if ( resumeLoginID.CompareTo( loginID ) != 0 )
        {
            return;
        }

        // Each value is applied only if present, so a partial entry leaves the other field
        // unchanged; the stored value must unbox as int.
        if ( resumeHt.ContainsKey( "bm" ) )
        {
            betMedal = ( int )resumeHt["bm"];
        }

        if ( resumeHt.ContainsKey( "ri" ) )
        {
            rateIndex = ( int )resumeHt["ri"];
        }

    }

    // --------------------------------------------------------------------
    /// <summary>
    /// スタミナ更新日時を文字列からセットする
    /// </summary>
    // --------------------------------------------------------------------
    public void SetStaminaUpdateTime( string serverTime )
    {
        // Null or empty input keeps the current time, and so does any string the parser rejects.
        if ( string.IsNullOrEmpty( serverTime ) )
        {
            return;
        }

        int Year, Month, Day, Hour, Min;
        int Sec = 0;
        if( GoeGenericFunction.Instance.GetFreeWordNotificationYMD(
            serverTime, out Year, out Month, out Day, out Hour, out Min, out Sec ) )
        {
            staminaUpdateTime = new System.DateTime( Year, Month, Day, Hour, Min, Sec );
        }
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// keyからintデータを取得する
    /// </summary>
    // --------------------------------------------------------------------
    public int GetInt( string key )
    {
        // Absent keys give 0, so Load resets missing fields instead of keeping old values. A
        // present value must be a boxed int for the cast to succeed.
        if ( !resumeHt.ContainsKey( key ) )
        {
            return 0;
        }
        return ( int )resumeHt[ key ];
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// keyからstringデータを取得する
    /// </summary>
    // --------------------------------------------------------------------
    public string GetString( string key )
    {
        // Absent keys give null; callers test the result with string.IsNullOrEmpty.
        if ( !resumeHt.ContainsKey( key ) )
        {
            return null;
        }
        return ( string )resumeHt[ key ];
    }
    // --------------------------------------------------------------------
    /// <summary>
    /// 計算した値を返す
    /// </summary>
    // --------------------------------------------------------------------
    public long GetAddCasinoMedal( long _addValue )
    {
        // Returns the shared medal total plus the change, clamped to 0..MAX_CASINO_MEDAL, without
        // storing it; SetCasinoMedal does the store. For example, 100 plus -250 is -150 and is
        // returned as 0.
        long casinoMedal = GoeUserStatusManager.Instance.GetCasinoMedal();

        casinoMedal += _addValue;
        // 加算処理
        if ( MAX_CASINO_MEDAL < casinoMedal )
        {
            casinoMedal = MAX_CASINO_MEDAL;
        }
        else if ( 0 > casinoMedal )
        {
            casinoMedal = 0;
        }
        return casinoMedal;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// カジノメダルをセット
    /// </summary>
    // --------------------------------------------------------------------
    public void SetCasinoMedal( long _value )
    {
        GoeUserStatusManager.Instance.SetCasinoMedal( _value );
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// BET最大値を設定する
    /// </summary>
    // --------------------------------------------------------------------
    public void SetGameBetMax( int bm )
    {
        // Writes the slot or poker limit according to GemeType; any other type changes nothing.
        switch ( GemeType )
        {
            case NorvaLix.CasinoGameType.Slot:
                maxBet = bm;
                break;

            case NorvaLix.CasinoGameType.Poker:
                maxBetPoker = bm;
                break;
        }
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// トークンがあるか
    /// </summary>
    // --------------------------------------------------------------------
    public bool IsCasinoToken()
    {
        // A negative token counts as present too; only exactly 0 means none.
        if ( token == 0 )
        {
            return false;
        }
        return true;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// スタミナが最大か
    /// </summary>
    // --------------------------------------------------------------------
    public bool IsMaxStamina()
    {
        // Exact equality: stamina above the maximum reports false.
        if ( stamina == maxStamina )
        {
            return true;
        }
        return false;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// スタミナ回復時間をはんでいるか
    /// </summary>
    // --------------------------------------------------------------------
    public bool IsStaminaRecoveryTime()
    {
        // 現在時刻
        DateTime nowCientTime = GoeGenericFunction.Instance.GetNowClientTime();

        // True once at least one full interval has passed. TotalSeconds is truncated, so 59.9
        // seconds against a 60-second interval is false.
        TimeSpan timeSpan = nowCientTime - staminaUpdateTime;
        if ( staminaRecoveryTime <= ( int )timeSpan.TotalSeconds )
        {
            return true;
        }
        return false;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// 回復時間までの秒数
    /// </summary>
    // --------------------------------------------------------------------
    public int GetStaminaTimeUntilRecovery()
    {
        // 現在時刻
        DateTime nowCientTime = GoeGenericFunction.Instance.GetNowClientTime();

        TimeSpan timeSpan = nowCientTime - staminaUpdateTime;

        // Seconds left in the current interval, floored at 0. With a 300-second interval, 120
        // seconds elapsed gives 180, and 400 elapsed gives 0.
        int second = staminaRecoveryTime - (int)timeSpan.TotalSeconds;
        if ( 0 > second )
        {
            second = 0;
        }

        return second;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// スタミナ調整
    /// </summary>
    // --------------------------------------------------------------------
    public void RecoveryStamina()
    {
        // A zero or negative interval would make the division and modulo below throw, so the
        // method logs and returns with nothing changed.
        if ( 0 >= staminaRecoveryTime )
        {
            Debug.Log( "RecoveryStaminaError : staminaRecoveryTime " + staminaRecoveryTime );
            return;
        }

        // 現在時刻
        DateTime nowCientTime = GoeGenericFunction.Instance.GetNowClientTime();

        // 更新日時からスタミナ更新間隔で割る
        TimeSpan timeSpan = nowCientTime - staminaUpdateTime;
        // A client clock earlier than the update time leaves stamina and the timer unchanged.
        if ( 0 > ( int )timeSpan.TotalSeconds )
        {
            return;
        }

        // Counts whole intervals passed. With a 300-second interval and 750 seconds elapsed, this
        // gives 2, added to stamina and capped at maxStamina.
        int recoveryCount = (int)timeSpan.TotalSeconds / staminaRecoveryTime;

        stamina += recoveryCount;
        if ( maxStamina < stamina )
        {
            stamina = maxStamina;
        }

        // The remainder is the unfinished part of the interval: 150 in the example, so the update
        // time becomes now minus 150 seconds. With no remainder the timer restarts at now. The
        // timer moves even when stamina was already full.
        int recoveryTimeSecond = (int)timeSpan.TotalSeconds % staminaRecoveryTime;
        if ( 0 < recoveryTimeSecond )
        {
            staminaUpdateTime = nowCientTime.AddSeconds( -recoveryTimeSecond );
        }
        else
        {
            staminaUpdateTime = nowCientTime;
        }

    }

    // --------------------------------------------------------------------
    /// <summary>
    /// CP全回復までの時間
    /// </summary>
    // --------------------------------------------------------------------
    public int GetCPFullTime()
    {
        // 1秒足りないことがあるので
        int second = 0;
        // At full stamina, any pending CP notification is cancelled and 0 is returned.
        if( maxStamina == stamina )
        {
            DeleateOtherNotification();
        }
        else
        {
            // Whole intervals still needed after the current one, plus the seconds left in it.
            // With max 10, stamina 7, a 300-second interval and 120 seconds to the next point,
            // this gives 2*300+120 = 720.
            second = ( maxStamina - stamina - 1 ) * staminaRecoveryTime + GetStaminaTimeUntilRecovery();
        }
        return second;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// CP回復最大通知設定
    /// </summary>
    // --------------------------------------------------------------------
    public void SetNoticeCPFull( int sec )
    {
        // すでにあれば
        DeleateOtherNotification();

        // Title and message are read from the text table by fixed IDs.
        string titleText = GoeDataTableManager.Instance.GetText( 2021253 );
        string mesText = GoeDataTableManager.Instance.GetText( 2021254 );

        // 回復最大通知設定
        string notificationId = GoeNotificationManager.SetLocalNotification(
            sec, titleText, mesText );
        // Only a non-empty ID is recorded under the CP category; the earlier delete means the new
        // ID replaces any old one.
        if( !string.IsNullOrEmpty( notificationId ) )
        {
            GoeUserStatusManager.Instance.SetOtherNotificationID(
                notificationId, GoeUserStatusManager.OTHER_NOTIFICATION.CP );
        }
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// CP回復最大通知削除
    /// </summary>
    // --------------------------------------------------------------------
    public void DeleateOtherNotification()
    {
        // Cancels every recorded CP notification ID, then clears the list; a null or empty list
        // goes straight to the clear.
        ArrayList notificationIdList = GoeUserStatusManager.Instance.GetOtherNotificationID( GoeUserStatusManager.OTHER_NOTIFICATION.CP );
        if ( notificationIdList != null &&
            notificationIdList.Count > 0 )
        {
            for ( int i = 0; i < notificationIdList.Count; i++ )
            {
                // 削除
                GoeNotificationManager.CancelLocalNotification( ( string )notificationIdList[i] );
            }
        }
        GoeUserStatusManager.Instance.ClearOtherNotificationID( GoeUserStatusManager.OTHER_NOTIFICATION.CP );
    }


    /// <summary>
    /// Applies server purchase parameters. Here "bm" means the bet limit, not betMedal as in the
    /// snapshot. The bet keys go to slot or poker fields according to GemeType. The exchange,
    /// stamina-ticket and coin keys apply for any type. Absent keys keep previous values.
    /// </summary>
    public void SetPurchaseInfo( Hashtable _ht )
    {
        switch( GemeType )
        {
            case NorvaLix.CasinoGameType.Slot:
                if ( _ht.ContainsKey( "bm" ) )
                {
                    openBetMaxNumSlot = ( int )_ht[ "bm" ];
                }
                if ( _ht.ContainsKey( "bu" ) )
                {
                    oneTimeOpenBetNumSlot = ( int )_ht[ "bu" ];
                }
                if ( _ht.ContainsKey( "bf" ) )
                {
                    firstBetNumSlot = ( int )_ht[ "bf" ];
                }
                if ( _ht.ContainsKey( "btp" ) )
                {
                    needOpenBetTicketNumSlot = ( int )_ht[ "btp" ];
                }
            break;

            case NorvaLix.CasinoGameType.Poker:

                if ( _ht.ContainsKey( "bm" ) )
                {
                    openBetMaxNumPoker = ( int )_ht[ "bm" ];
                }
                if ( _ht.ContainsKey( "bu" ) )
                {
                    oneTimeOpenBetNumPoker = ( int )_ht[ "bu" ];
                }
                if ( _ht.ContainsKey( "bf" ) )
                {
                    firstBetNumPoker = ( int )_ht[ "bf" ];
                }
                if ( _ht.ContainsKey( "btp" ) )
                {
                    needOpenBetTicketNumPoker = ( int )_ht[ "btp" ];
                }
            break;
        }

        // These keys are read whatever the game type, after the switch.
        if ( _ht.ContainsKey( "mef" ) )
        {
            firstMedalExChangeNum = ( int )_ht[ "mef" ];
        }

        if( _ht.ContainsKey( "mem" ) )
        {
            MedalExChangeNow = ( int )_ht[ "mem" ];
        }
        if ( _ht.ContainsKey( "meem" ) )
        {
            MedalExchangeMax = ( int )_ht[ "meem" ];
        }
        if ( _ht.ContainsKey( "meu" ) )
        {
            oneTimeUpgradeMedalExchangeNum = ( int )_ht[ "meu" ];
        }
        if ( _ht.ContainsKey( "metp" ) )
        {
            needUpgradeMedalExchangeTicketNum = ( int )_ht[ "metp" ];
        }

        if ( _ht.ContainsKey( "stp" ) )
        {
            needStaminaUpdateTicketNum = ( int )_ht[ "stp" ];
        }
        if( _ht.ContainsKey( "erc" ) )
        {
            ExchangeRateCoin = ( int )_ht[ "erc" ];
        }
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// 景品所交換リストのセット
    /// </summary>
    // --------------------------------------------------------------------
    public void SetPrizeInfoList( Hashtable _ht )
    {
        // A missing or empty "pil" leaves the current list as it is rather than clearing it.
        if ( !_ht.ContainsKey("pil") )
        {
            return;
        }
        ArrayList infoList = ( ArrayList )_ht["pil"];
        if ( infoList == null ||
            infoList.Count <= 0 )
        {
            return;
        }
        // Cleared only once a non-empty list has arrived, then rebuilt from it.
        PrizeInfoList.Clear();
        for ( int i = 0; i < infoList.Count; i++ )
        {
            Hashtable itemht = ( Hashtable )infoList[i];
            PrizeInfo info = CreatePrizeInfoData( itemht );
            // Entries whose eid or iid is missing or 0 are dropped.
            if ( info.eID != 0 &&
                info.ItemID != 0 )
            {
                PrizeInfoList.Add( info );
            }
        }
        // List.Sort is not stable, so prizes with equal SortID may come out in any order.
        PrizeInfoList.Sort( CompareBySortID );
    }
    /// <summary>
    /// ItemID and eID start at 0 so that a missing key gets the entry rejected; other fields are
    /// assigned only when present.
    /// </summary>
    private PrizeInfo CreatePrizeInfoData( Hashtable h )
    {
        PrizeInfo item;
        item = new PrizeInfo();
        item.ItemID = 0;
        item.eID = 0;

        if ( h.ContainsKey( "eid" ) ) {
            item.eID = ( int )h[ "eid" ];
        }

        if ( h.ContainsKey( "iid" ) ) {
            item.ItemID = ( int )h[ "iid" ];
        }
        if ( h.ContainsKey( "mc" ) ) {
            item.MedalCost = ( int )h[ "mc" ];
        }
        if ( h.ContainsKey( "rn" ) ) {
            item.RemainingNumber= ( int )h[ "rn" ];
        }
        if ( h.ContainsKey( "st" ) ) {
            item.StartTime = ( string )h[ "st" ];
        }
        if ( h.ContainsKey( "et" ) ) {
            item.EndTime = ( string )h[ "et" ];
        }
        if ( h.ContainsKey( "sort" ) ) {
            item.SortID = ( int )h[ "sort" ];
        }
        return item;
    }

    /// <summary>
    /// Orders by ascending SortID; it compares rather than subtracts, so large values cannot
    /// overflow.
    /// </summary>
    private static int CompareBySortID( PrizeInfo x, PrizeInfo y )
    {
        if ( x.SortID < y.SortID )
        {
            return -1;
        }
        else if ( x.SortID > y.SortID )
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// ゲーム名を取得
    /// </summary>
    // --------------------------------------------------------------------
    public string GetCasinoGameName( NorvaLix.CasinoGameType _type )
    {
        // Returns an empty string for any type other than Slot or Poker.
        string name = string.Empty;
        if ( _type == NorvaLix.CasinoGameType.Slot )
        {
            name = GoeDataTableManager.Instance.GetText(2021017);
        }
        else if ( _type == NorvaLix.CasinoGameType.Poker )
        {
            name = GoeDataTableManager.Instance.GetText(2021018);
        }
        return name;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// 現在のゲームのBET最大値を取得
    /// </summary>
    // --------------------------------------------------------------------
    public int GetNowBETMax(NorvaLix.CasinoGameType _type)
    {
        // Like the getters below, returns the slot field for Slot, the poker field for Poker, and
        // 0 for anything else.
        if (_type == NorvaLix.CasinoGameType.Slot)
        {
            return maxBet;
        }
        else if (_type == NorvaLix.CasinoGameType.Poker)
        {
            return maxBetPoker;
        }
        return 0;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// BET上限値を取得
    /// </summary>
    // --------------------------------------------------------------------
    public int GetBETMaxLimit( NorvaLix.CasinoGameType _type )
    {
        if (_type == NorvaLix.CasinoGameType.Slot)
        {
            return openBetMaxNumSlot;
        }
        else if (_type == NorvaLix.CasinoGameType.Poker)
        {
            return openBetMaxNumPoker;
        }
        return 0;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// 一度の購入で増えるBET上限値を取得
    /// </summary>
    // --------------------------------------------------------------------
    public int GetOneTimeOpenBet( NorvaLix.CasinoGameType _type )
    {
        if (_type == NorvaLix.CasinoGameType.Slot)
        {
            return oneTimeOpenBetNumSlot;
        }
        else if (_type == NorvaLix.CasinoGameType.Poker)
        {
            return oneTimeOpenBetNumPoker;
        }
        return 0;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// BET上限の初期値を取得
    /// </summary>
    // --------------------------------------------------------------------
    public int GetFirstBetNum( NorvaLix.CasinoGameType _type )
    {
        if (_type == NorvaLix.CasinoGameType.Slot)
        {
            return firstBetNumSlot;
        }
        else if (_type == NorvaLix.CasinoGameType.Poker)
        {
            return firstBetNumPoker;
        }
        return 0;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// BET上限購入に必要なチケット数を取得
    /// </summary>
    // --------------------------------------------------------------------
    public int GetNeedOpenBetTicketNum( NorvaLix.CasinoGameType _type )
    {
        if (_type == NorvaLix.CasinoGameType.Slot)
        {
            return needOpenBetTicketNumSlot;
        }
        else if (_type == NorvaLix.CasinoGameType.Poker)
        {
            return needOpenBetTicketNumPoker;
        }
        return 0;
    }

    // ----------------------------------------------------------------
    /// <summary>
    /// チケット購入画面から戻ってきたときの遷移元の設定
    /// </summary>
    public void SetSceneOfCasinoReturningFromTheTicketPurchase()
    {

        // NONE, or any unlisted value, leaves NextAddScene unchanged.
        switch( OldSceneType )
        {
            case CHANGE_TYPE.ENTRANCE:
                GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_ENTRANCE;
            break;
            case CHANGE_TYPE.PRIZE:
                GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_PRIZE;
            break;
            case CHANGE_TYPE.SLOT:
                GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_SLOT;
            break;
            case CHANGE_TYPE.POKER:
                GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_POKER;
            break;
        }
    }

    // ----------------------------------------------------------------
    /// <summary>
    /// 現在のシーンから遷移先の設定
    /// </summary>
    public void SetTherCurrentCasinoScene()
    {
        // Any scene other than the four casino screens leaves OldSceneType as it was.
        GoeSceneManager.SCENE currentScene = GoeSceneManager.Instance.GetNowScene();

        if (currentScene == GoeSceneManager.SCENE.CASINO_ENTRANCE)
        {
            OldSceneType = CHANGE_TYPE.ENTRANCE;
        }
        else if(currentScene == GoeSceneManager.SCENE.CASINO_PRIZE)
        {
            OldSceneType = CHANGE_TYPE.PRIZE;
        }
        else if(currentScene == GoeSceneManager.SCENE.CASINO_SLOT)
        {
            OldSceneType = CHANGE_TYPE.SLOT;
        }
        else if(currentScene == GoeSceneManager.SCENE.CASINO_POKER)
        {
            OldSceneType = CHANGE_TYPE.POKER;
        }
    }
}
