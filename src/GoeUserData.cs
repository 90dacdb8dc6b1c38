using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//////////////////////////////////////////////////////

[System.Serializable]
public class GoeCharacterInfo
{
    public string charaName;
    public int charaLevel;
    public int charaExp;
    public int charaJob;
    public int weaponItemId;
    public int acceItemId;
    public int princessItemId;
    public int princessItemLv;
    public int supporterItemId;
    /// <summary>
    /// Starts with two slots, the count that SetData, SetFriendData, Resume and Recovery reach
    /// through indexes 0 and 1. Init replaces it with an array of
    /// GoeDynamicStatusManager.Instance.MaxPrincessAcceNum entries, so that value must be at least
    /// 2 or those methods throw IndexOutOfRangeException.
    /// </summary>
    public int[] princessAcceItemId = new int[2];
    public int[] princessAcceItemLv = new int[2];
    /// <summary>
    /// Four party slots by default. Init zeroes an existing array in place rather than replacing
    /// it, so any other reference to this array also sees the reset.
    /// </summary>
    public int[] partyNpcIds = new int[4];
    public int charaAtk;
    public int charaDef;
    public int charaHp;
    public int skillLevel;
    public int titleName;
    /// <summary>
    /// Set only from a numeric flag passed through IsFriend, so only a stored 1 makes it true.
    /// </summary>
    public bool friendFlag;

    public GoeCharacterInfo() { }

    /// <summary>
    /// Resets every field except supporterItemId to zero, empty or false. Both princess accessory
    /// arrays are rebuilt as new arrays sized from GoeDynamicStatusManager.Instance, so that
    /// singleton must exist before the first call. References taken to the old arrays no longer
    /// follow this object after the call.
    /// </summary>
    public void Init(){
        charaName = string.Empty;
        charaLevel = 0;
        charaExp = 0;
        charaJob = 0;
        weaponItemId = 0;
        acceItemId = 0;
        princessItemId = 0;
        princessItemLv = 0;
        princessAcceItemId = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
        princessAcceItemLv = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
        // A present array is cleared in place. A fresh four-entry array is made only when the
        // field is null.
        if (partyNpcIds != null)
        {
            for (int i = 0; i < partyNpcIds.Length; i++)
            {
                partyNpcIds[i] = 0;
            }
        }
        else
        {
            partyNpcIds = new int[4];
        }
        charaAtk = 0;
        charaDef = 0;
        charaHp = 0;
        skillLevel = 0;
        titleName = 0;
        friendFlag = false;
    }

    /// <summary>
    /// Merges a record that uses the chara_ key names into the current values. Each key that is
    /// present overwrites its field, each absent key leaves the old value, and a null table changes
    /// nothing. Unlike SetFriendData, it does not call Init first. Values are unboxed with direct
    /// casts, so a key holding anything other than a boxed int (a long, for example) throws
    /// InvalidCastException. chara_name must hold a string.
    /// </summary>
    public void SetData( Hashtable ht ){
        if( ht != null ){
            if (ht.ContainsKey("chara_name")) { charaName = (string)ht["chara_name"]; }
            if (ht.ContainsKey("chara_level")) { charaLevel = (int)ht["chara_level"]; }
            if (ht.ContainsKey("chara_exp")) { charaExp = (int)ht["chara_exp"]; }
            if (ht.ContainsKey("chara_job")) { charaJob = (int)ht["chara_job"]; }
            if (ht.ContainsKey("chara_weapon")) { weaponItemId = (int)ht["chara_weapon"]; }
            if (ht.ContainsKey("chara_acce")) { acceItemId = (int)ht["chara_acce"]; }
            if (ht.ContainsKey("chara_princess")) { princessItemId = (int)ht["chara_princess"]; }
            if (ht.ContainsKey("chara_princess_lv")) { princessItemLv = (int)ht["chara_princess_lv"]; }
            // Accessory slots 1 and 2 of the payload go to array indexes 0 and 1, and each has a
            // separate _lv key for its level.
            if (ht.ContainsKey("chara_p_acc1")) { princessAcceItemId[0] = (int)ht["chara_p_acc1"]; }
            if (ht.ContainsKey("chara_p_acc1_lv")) { princessAcceItemLv[0] = (int)ht["chara_p_acc1_lv"]; }
            if (ht.ContainsKey("chara_p_acc2")) { princessAcceItemId[1] = (int)ht["chara_p_acc2"]; }
            if (ht.ContainsKey("chara_p_acc2_lv")) { princessAcceItemLv[1] = (int)ht["chara_p_acc2_lv"]; }
            if (ht.ContainsKey("chara_atk")) { charaAtk = (int)ht["chara_atk"]; }
            if (ht.ContainsKey("chara_def")) { charaDef = (int)ht["chara_def"]; }
            if (ht.ContainsKey("chara_hp")) { charaHp = (int)ht["chara_hp"]; }   
            if (ht.ContainsKey("title_name_id")) { titleName = (int)ht["title_name_id"]; }
            if (ht.ContainsKey("chara_skill_lv")) { skillLevel = (int)ht["chara_skill_lv"]; }
        }
    }

    /// <summary>
    /// Loads a friend record that uses a different key set (user_name, level, job_id and so on).
    /// Init runs first, so any missing key ends up zero or empty instead of keeping data from a
    /// previous friend. A null table leaves the object in the reset state.
    /// </summary>
    public void SetFriendData(Hashtable ht)
    {
        Init();

        if (ht != null)
        {
            if (ht.ContainsKey("user_name")) { charaName = (string)ht["user_name"]; }
            if (ht.ContainsKey("level")) { charaLevel = (int)ht["level"]; }
            if (ht.ContainsKey("job_id")) { charaJob = (int)ht["job_id"]; }
            if (ht.ContainsKey("weapon_id")) { weaponItemId = (int)ht["weapon_id"]; }
            if (ht.ContainsKey("acce_id")) { acceItemId = (int)ht["acce_id"]; }
            if (ht.ContainsKey("princess_id")) { princessItemId = (int)ht["princess_id"]; }
            if (ht.ContainsKey("princess_level")) { princessItemLv = (int)ht["princess_level"]; }
            if (ht.ContainsKey("chara_p_acc1")) { princessAcceItemId[0] = (int)ht["chara_p_acc1"]; }
            if (ht.ContainsKey("chara_p_acc1_lv")) { princessAcceItemLv[0] = (int)ht["chara_p_acc1_lv"]; }
            if (ht.ContainsKey("chara_p_acc2")) { princessAcceItemId[1] = (int)ht["chara_p_acc2"]; }
            if (ht.ContainsKey("chara_p_acc2_lv")) { princessAcceItemLv[1] = (int)ht["chara_p_acc2_lv"]; }
            if (ht.ContainsKey("atk")) { charaAtk = (int)ht["atk"]; }
            // Defense is set to 0 whatever the table holds, because no defense key is read from
            // this key set.
            charaDef = 0;
            if (ht.ContainsKey("hp")) { charaHp = (int)ht["hp"]; }
            if (ht.ContainsKey("title_name_id")) { titleName = (int)ht["title_name_id"]; }
            if (ht.ContainsKey("skill_level")) { skillLevel = (int)ht["skill_level"]; }
            // A friend_flg of 1 gives true. A value of 0, 2 or any other number gives false.
            if (ht.ContainsKey("friend_flg")) { friendFlag = IsFriend((int)ht["friend_flg"]); }
            // Init does not reset supporterItemId. If chara_sup is absent, the value from before
            // this call stays.
            if (ht.ContainsKey("chara_sup")) { supporterItemId = (int)ht["chara_sup"]; }
        }
    }

    /// <summary>
    /// Writes the fields back under the same keys that SetFriendData reads. A table filled here and
    /// then passed to SetFriendData restores these values, except that charaDef comes back as 0.
    /// The caller must supply a non-null table. Entries under these keys are overwritten and other
    /// entries are left alone. No chara_sup key is written.
    /// </summary>
    public void RevivalFriendHashData(Hashtable ht)
    {
        ht["user_name"] = charaName;
        ht["level"] = charaLevel;
        ht["job_id"] = charaJob;
        ht["weapon_id"] = weaponItemId;
        ht["acce_id"] = acceItemId;
        ht["princess_id"] = princessItemId;
        ht["princess_level"] = princessItemLv;
        ht["chara_p_acc1"] = princessAcceItemId[0];
        ht["chara_p_acc1_lv"] = princessAcceItemLv[0];
        ht["chara_p_acc2"] = princessAcceItemId[1];
        ht["chara_p_acc2_lv"] = princessAcceItemLv[1];
        ht["atk"] = charaAtk;
        ht["hp"] = charaHp;
        ht["title_name_id"] = titleName;
        ht["skill_level"] = skillLevel;
        // Stored as 1 or 0 so that IsFriend turns it back into the same bool.
        ht["friend_flg"] = (friendFlag?1:0);
    }

    /// <summary>
    /// Saves the character into a shared table under keys formed from headname plus a suffix, so
    /// several characters can share one table. For example, with headname "helper" the level goes
    /// to "helper_charaLevel". Recovery reads exactly these keys. charaExp and charaDef are not
    /// written, so after Recovery they are 0.
    /// </summary>
    public void Resume( string headname, Hashtable ht ){
        // A null or empty name is not stored, and any earlier entry under that key stays in the
        // table. Recovery then reads whatever value the table still holds, or keeps the empty
        // string from Init if there is none.
        if (!(string.IsNullOrEmpty(charaName)))
        {
            ht[headname + "_charaName"] = charaName;
        }
        ht[headname + "_charaLevel"] = charaLevel;
        ht[headname + "_charaJob"] = charaJob;
        ht[headname + "_weaponItemId"] = weaponItemId;
        ht[headname + "_acceItemId"] = acceItemId;
        ht[headname + "_princessItemId"] = princessItemId;
        ht[headname + "_princessItemLv"] = princessItemLv;
        ht[headname + "_chara_p_acc1"] = princessAcceItemId[0];
        ht[headname + "_chara_p_acc1_lv"] = princessAcceItemLv[0];
        ht[headname + "_chara_p_acc2"] = princessAcceItemId[1];
        ht[headname + "_chara_p_acc2_lv"] = princessAcceItemLv[1];
        ht[headname + "_charaAtk"] = charaAtk;
        ht[headname + "_charaHp"] = charaHp;
        ht[headname + "_skillLevel"] = skillLevel;
        ht[headname + "_titleName"] = titleName;
        ht[headname + "_friend_flg"] = (friendFlag ? 1 : 0);
        ht[headname + "_supporterItemId"] = supporterItemId;
    }

    /// <summary>
    /// Reverses Resume for the same headname. Init runs first, then each key that is found
    /// overwrites its field. The table must not be null, because ContainsKey is called on it
    /// directly. A missing key leaves the Init value, except supporterItemId, which Init does not
    /// touch.
    /// </summary>
    public void Recovery( string headname, Hashtable ht ){
        Init();
        if (ht.ContainsKey(headname + "_charaName")) { charaName = (string)ht[headname + "_charaName"]; }
        if (ht.ContainsKey(headname + "_charaLevel")) { charaLevel = (int)ht[headname + "_charaLevel"]; }
        if (ht.ContainsKey(headname + "_charaJob")) { charaJob = (int)ht[headname + "_charaJob"]; }
        if (ht.ContainsKey(headname + "_weaponItemId")) { weaponItemId = (int)ht[headname + "_weaponItemId"]; }
        if (ht.ContainsKey(headname + "_acceItemId")) { acceItemId = (int)ht[headname + "_acceItemId"]; }
        if (ht.ContainsKey(headname + "_princessItemId")) { princessItemId = (int)ht[headname + "_princessItemId"]; }
        if (ht.ContainsKey(headname + "_princessItemLv")) { princessItemLv = (int)ht[headname + "_princessItemLv"]; }
        if (ht.ContainsKey(headname + "_chara_p_acc1")) { princessAcceItemId[0] = (int)ht[headname + "_chara_p_acc1"]; }
        if (ht.ContainsKey(headname + "_chara_p_acc1_lv")) { princessAcceItemLv[0] = (int)ht[headname + "_chara_p_acc1_lv"]; }
        if (ht.ContainsKey(headname + "_chara_p_acc2")) { princessAcceItemId[1] = (int)ht[headname + "_chara_p_acc2"]; }
        if (ht.ContainsKey(headname + "_chara_p_acc2_lv")) { princessAcceItemLv[1] = (int)ht[headname + "_chara_p_acc2_lv"]; }
        if (ht.ContainsKey(headname + "_charaAtk")) { charaAtk = (int)ht[headname + "_charaAtk"]; }
        if (ht.ContainsKey(headname + "_charaHp")) { charaHp = (int)ht[headname + "_charaHp"]; }
        if (ht.ContainsKey(headname + "_skillLevel")) { skillLevel = (int)ht[headname + "_skillLevel"]; }
        if (ht.ContainsKey(headname + "_titleName")) { titleName = (int)ht[headname + "_titleName"]; }
        if (ht.ContainsKey(headname + "_friend_flg")) { friendFlag = IsFriend((int)ht[headname + "_friend_flg"]); }
        if (ht.ContainsKey(headname + "_supporterItemId")) { supporterItemId = (int)ht[headname + "_supporterItemId"]; }
    }

    /// <summary>
    /// Turns the stored 0/1 flag into a bool. Only exactly 1 counts as true.
    /// </summary>
    private bool IsFriend(int friendFlag)
    {
        return (friendFlag == 1);
    }
}


//////////////////////////////////////////////////////

[System.Serializable]
public class GoeDeckInfo
{
    public int DeckID;
    /// <summary>
    /// Filled by SetData from npc_1 through npc_4, which go to indexes 0 through 3.
    /// </summary>
    public int[] NpcIDs = new int[4];
    public int WeaponID;
    public int AccesID;
    public int DressID;
    /// <summary>
    /// Has no initializer, so it stays null until Init runs. SetData writes its indexes 0 and 1, so
    /// calling SetData before Init throws NullReferenceException when the chara_p_acc keys are
    /// present.
    /// </summary>
    public int[] PrincessAccesID;
    public int SupporterID;

    public GoeDeckInfo() { }

    /// <summary>
    /// Resets the deck to zeros. PrincessAccesID is rebuilt with MaxPrincessAcceNum entries from
    /// GoeDynamicStatusManager.Instance. NpcIDs is cleared in place and is rebuilt only when it is
    /// null.
    /// </summary>
    public void Init(){
        DeckID = 0;
        WeaponID = 0;
        AccesID = 0;
        DressID = 0;
        PrincessAccesID = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
        if (NpcIDs != null)
        {
            for (int i = 0; i < NpcIDs.Length; i++)
            {
                NpcIDs[i] = 0;
            }
        }
        else
        {
            NpcIDs = new int[4];
        }
        for( int i = 0 ; i < PrincessAccesID.Length ; i++ ){
            PrincessAccesID[i] = 0;
        }
        SupporterID = 0;
    }

    /// <summary>
    /// Overwrites only the fields whose keys are present and ignores a null table. NpcIDs needs at
    /// least four entries and PrincessAccesID at least two. Every value must be a boxed int for the
    /// casts to succeed.
    /// </summary>
    public void SetData( Hashtable ht ){
        if( ht != null ){
            if (ht.ContainsKey("deck_id")) { DeckID = (int)ht["deck_id"]; }
            if (ht.ContainsKey("npc_1")) { NpcIDs[0] = (int)ht["npc_1"]; }
            if (ht.ContainsKey("npc_2")) { NpcIDs[1] = (int)ht["npc_2"]; }
            if (ht.ContainsKey("npc_3")) { NpcIDs[2] = (int)ht["npc_3"]; }
            if (ht.ContainsKey("npc_4")) { NpcIDs[3] = (int)ht["npc_4"]; }
            if (ht.ContainsKey("weapon")) { WeaponID = (int)ht["weapon"]; }
            if (ht.ContainsKey("acces")) { AccesID = (int)ht["acces"]; }
            if (ht.ContainsKey("dress")) { DressID = (int)ht["dress"]; }
            if (ht.ContainsKey("chara_p_acc1")) { PrincessAccesID[0] = (int)ht["chara_p_acc1"]; }
            if (ht.ContainsKey("chara_p_acc2")) { PrincessAccesID[1] = (int)ht["chara_p_acc2"]; }
            if (ht.ContainsKey("suppo")) { SupporterID = (int)ht["suppo"]; }
        }
    }
}

/// <summary>
/// One inventory entry. This class has no [System.Serializable] attribute, unlike the two classes
/// above, so Unity does not serialize it as a field of a component.
/// </summary>
public class GoeInventoryInfo{
    public int itemId;
    public int itemLevel;
    public int itemNum;
    public int itemExp;
    public int itemMaster;
    public int itemGage;
    public int itemNewFlg;

    /// <summary>
    /// Every new entry starts with itemNewFlg set to 0. Within this class, the flag is raised only
    /// through SetItemNewFlg.
    /// </summary>
    public GoeInventoryInfo( int id, int level, int num, int exp, int master, int gage ){
        itemId = id;
        itemLevel = level;
        itemNum = num;
        itemExp = exp;
        itemMaster = master;
        itemGage = gage;
        itemNewFlg = 0;
    }

    /// <summary>
    /// Sets the flag to 1 and keeps it there, whatever its earlier value was.
    /// </summary>
    public void SetItemNewFlg(){
        itemNewFlg = 1;
    }

}

/// <summary>
/// Holds the player's account, settings and progress state as fields on a Unity component. The
/// class shown here only declares those fields and their starting values.
/// </summary>
public class GoeUserData : MonoBehaviour
{

    /// <summary>
    /// Kept separate from ViewAppVersion, so the two strings can differ, as their starting values
    /// do.
    /// </summary>
    public string AppVersion = "0.0.1";
    public string ViewAppVersion = "5.4.1";
	
	public string DebugLoginID			= string.Empty;
	/// <summary>
	/// -1 falls outside indexes 0 to 2 of the three-entry LoginID and UserName arrays.
	/// </summary>
	public int    SelectSlot		= -1;
    /// <summary>
    /// Three slots, the same length as UserName.
    /// </summary>
    public string[] LoginID			= new string[3]{ string.Empty, string.Empty, string.Empty };

    // ユーザー情報
    public string UIID;
    public NorvaLix.TerminalType TerminalType;
    protected float	TotalPlayTime;
    protected float	OldTotalPlayTime;
    protected int BGM = 1;
    protected int SE = 1;
    protected string[] UserName = new string[3];
    /// <summary>
    /// Has no initializer, so it is null until it is assigned.
    /// </summary>
    protected GoeDeckInfo[] DeckInfo;
    /// <summary>
    /// Declared as long, like MaterialPoint and CasinoMedal, so it can hold values above int's
    /// limit of 2,147,483,647.
    /// </summary>
    protected long Gold;
    protected int ChargedTicketNum;
    protected int FreeTicketNum;
    protected int ContinueTicketNum;
    protected int GoldTicketNum;
    protected int NavigatingTicketNum;
    protected int FriendPoint;
    protected int FriendCode;
    public int UserType = 1;
    protected int TitleNameID;
    protected int FirstPlayEffect;
    /// <summary>
    /// Holds boxed keys and values, so readers must cast what they get back, as the character
    /// classes above do with int.
    /// </summary>
    protected Hashtable StageDataList;
    protected ArrayList FriendDataList;
    protected int MVPBossAppearance;
    protected int TutorialsList;
    protected long MaterialPoint;
    protected int LastNewsID;
    protected int OldNewsID;
    public int GetQuestID;
    protected long CasinoMedal;
    /// <summary>
    /// Created by a field initializer without calling Init. Its accessory arrays start at length 2
    /// and partyNpcIds at length 4 until Init resizes the accessory arrays.
    /// </summary>
    protected GoeCharacterInfo CharaInfo = new GoeCharacterInfo();
    /// <summary>
    /// A Dictionary is not saved by Unity's serializer, so its contents last only as long as this
    /// component instance.
    /// </summary>
    protected Dictionary<int, GoeNPCWeaponClass.NPCWeaponStr> NPCWeaponInfo = new Dictionary<int, GoeNPCWeaponClass.NPCWeaponStr>();
    /// <summary>
    /// Public and mutable, so any caller can add or replace entries directly. Like NPCWeaponInfo,
    /// it is not saved by Unity's serializer.
    /// </summary>
    public Dictionary<int, GoeInventoryInfo> InventoryInfoDict = new Dictionary<int, GoeInventoryInfo>();
    /// <summary>
    /// ArrayList stores elements as object, so each element must be cast back when read. A cast of
    /// the wrong type throws InvalidCastException only at read time, not when the element is added.
    /// </summary>
    protected ArrayList TitleNameList = new ArrayList();
    protected ArrayList NPCList = new ArrayList();
    protected ArrayList SkillLevel = new ArrayList();
    protected ArrayList TSkillLevel = new ArrayList();
    protected int TotalFriendRequstCount;
    protected int TapMoreNum;
    protected int SNSInviteNum;
    protected int PreReviewed;
    protected int ReLoginVersion;
    protected int TutorialsBonusEffect;
    public bool AgeCheckFlag;
    public int FinishCheckPush;
    public bool FinishGcmInit;
    protected int NewBannerID;	// 最新のバナーID
	public int SortHelperType;	// はかせソート変更タイプ
	public int SortFrendType;	// フレンドソート変更タイプ
    public int ItemUpgradeCampaignIconFlg;	// キャンペーンアイコン表示中フラグ
    public int SkillUpgradeCampaignIconFlg;
    public int MemberUpgradeCampaignIconFlg;
    public int SlotEventCampaignIconFlg;
    public int PetUpgradeCampaignIconFlg;
    public bool UseGooglePlayGameService;	// GooglePlayGameServiceを使用するか否か
    protected int FirstBillingCampaignInfo;	// 初回購入キャンペーン情報
    public System.Collections.ArrayList isBuyCampaignProductID = new System.Collections.ArrayList();	// 購入項目制限用商品ID
    public int isBuyCampaignID;	// 購入項目制限用キャンペーンID
    public System.Collections.ArrayList StockBuyCampaignID = new System.Collections.ArrayList();	// ストックされている購入項目制限用キャンペーンIDリスト
    protected int LimitStageUsedTime;	// 制限ステージ利用時間
    protected int LimitSTagePenaltyTime;	// 制限ステージ違反時間
    protected int ItemsCreatedAppealPopupDisplayTime;	// アイテム強化上限解放カウントの最終表示時刻
    protected int ItemSortType;			// アイテム所持画面ソートタイプ
    protected int ItemUpGradeSortType;	// アイテム強化画面ソートタイプ
    protected int ItemSellSortType;		//　アイテム売却画面ソートタイプ
    public System.Collections.ArrayList AccountingCommunication = new System.Collections.ArrayList();	// 集計リスト
    protected int EventStageLocalNotificationHashSetTime;	// 複合化したHashをアプリに保存した時間


    /// <summary>
    /// DefaultTitleID lies inside the range from MinTitleID to MaxTitleID: 9104000 is between
    /// 9100000 and 9108054.
    /// </summary>
    public int MinTitleID = 9100000;
    public int MaxTitleID = 9108054;
    public int DefaultTitleID = 9104000;

    public int MaxSkillLevel = 5;


    /// <summary>
    /// ユーザー情報コンストラクタ
    /// </summary>
    public GoeUserData()
    {
    }

    /// <summary>
    /// Two separate strings, both starting empty rather than null, so string methods can be called
    /// on them without a null check.
    /// </summary>
    protected string FriendPassCode = string.Empty;
    protected string TempFriendPassCode = string.Empty;
    protected ArrayList TapTitleBannerNum_H = new ArrayList();
    protected ArrayList TapTitleBannerNum_V = new ArrayList();
    protected ArrayList TapBattleBannerNum_H = new ArrayList();
    protected ArrayList TapBattleBannerNum_V = new ArrayList();

    //SNS連携関係
    ///<summary>Twitter連携</summary>
    protected string myTwitterID = string.Empty;
    protected string myTwitterName = string.Empty;
    protected string myTwitterScreenName = string.Empty;
    protected ArrayList FollowEachOtherID = new ArrayList();
    protected ArrayList FollowEachOtherName = new ArrayList();
    protected ArrayList FollowEachOtherScreenName = new ArrayList();
    protected ArrayList InviteTwitterID = new ArrayList();
    protected ArrayList PostTwitterQuestID = new ArrayList();

    ///<summary>Facebook連携</summary>
    protected string myFaceBookID = string.Empty;
    protected string myFaceBookName = string.Empty;
    protected ArrayList FaceBookFriendID = new ArrayList();
    protected ArrayList FaceBookFriendName = new ArrayList();
    protected ArrayList InviteFaceBookID = new ArrayList();
    protected ArrayList PostFaceBookQuestID = new ArrayList();

    protected int SelectStageID = 101;
    protected string LastSelectCasino = string.Empty;

    //MVPボス関連
    protected Hashtable MVPBossUID = new System.Collections.Hashtable();
    protected Hashtable MVPBossPosition = new Hashtable();
    protected Hashtable MVPBossEffect = new Hashtable();

    //宝箱関連
    protected Hashtable TreasureShipPosition = new Hashtable();

    //お知らせ
    protected ArrayList ReadInfoID = new ArrayList();
    protected ArrayList DeleateInfoID = new ArrayList();

    //お知らせ時間アップ
    protected ArrayList TechnicalBattleOoenNotice = new ArrayList();
    protected ArrayList UltimateBattleOoenNotice = new ArrayList();

    // チュートリアルかどうか.
    public int StartEventStageID = 9001;

    // プレンセス装備フラグ
    protected ArrayList EquipItemIDList = new ArrayList();

    // チャレンジ済みステージリスト
    protected ArrayList ChallengedStageIDList = new ArrayList();

    /// <summary>
    /// Both flags start true when the component is created.
    /// </summary>
    protected bool UpdateMasterItemList = true;
    protected bool UpdateEvolutionItemList = true;

    /// <summary>
    /// A typed List&lt;int&gt;, so it does not need the element casts that the ArrayList fields
    /// around it require.
    /// </summary>
    protected List<int> ClearAchievementList = new List<int>();

    protected int MaxSupporterInventoryNum = 6;// サポーターアイテム最大所持数


    //未読ニュース通知用
    protected ArrayList CheckNewAchievementList = new ArrayList();



    //ゲーム起動時にログインボーナス通知をセットしておく
    protected ArrayList LoginBonusNotificationIDPremium = new ArrayList();
    protected ArrayList LoginBonusNotificationIDChallenge = new ArrayList();
    protected ArrayList LoginBonusNotificationIDUpgrade = new ArrayList();
    protected ArrayList LoginBonusNotificationIDSpporter = new ArrayList();


    //放置復帰通知ID
    protected string AutoCamBackNotificationID = string.Empty;

    protected ArrayList FreeWordNotificationID = new ArrayList();
    protected ArrayList TreasureBoxAttackNotificationID = new ArrayList();
    protected ArrayList NightMareHalloweenNotificationID = new ArrayList();
    protected ArrayList TreasureHouseNotificationID = new ArrayList();
    protected ArrayList IceLandNotificationID = new ArrayList();
    protected ArrayList PurpleFlameNotificationID = new ArrayList();
    protected ArrayList GuerrillaBossNotificationID = new ArrayList();
    protected ArrayList SearchEndNotificationID = new ArrayList();
    protected ArrayList TreasureChallengeNotificationID = new ArrayList();

    //CPマックス通知ID
    protected ArrayList CPFullNotificationID = new ArrayList();



    protected ArrayList MemberTransmigrationEffectList = new ArrayList();   //異類婚姻レベルアップ演出用
    protected ArrayList PlayerTransmigrationEffectList = new ArrayList();   //異類婚姻レベルアップ演出用



    //アイテムフィルター設定保存用データ
    protected ArrayList ItemFilterSettings = new ArrayList();  // アイテム所持欄
    protected ArrayList ItemUpGrageFilterSettings = new ArrayList();  // アイテム強化欄
    protected ArrayList ItemSellFilterSettings = new ArrayList();  // アイテム売却欄

    protected ArrayList FilterSortAutoHelpFlg = new ArrayList();  // 自動フィルター&ソートヘルプ表示フラグ

    protected string EventStageLocalNotificationHash = string.Empty;	// 複合化した後のHash

    protected ArrayList PoolEXP = new ArrayList();	// メインストーリー取得済み経験値
    /// <summary>
    /// Created empty with the fully qualified Hashtable type. Keys and values are untyped, so
    /// readers must cast them.
    /// </summary>
    protected Hashtable TapRankofTheStageList = new System.Collections.Hashtable();

}
