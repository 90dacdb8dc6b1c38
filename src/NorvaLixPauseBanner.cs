/*
 * Builds and shows the scrollable list of active buffs on the pause screen. Init returns any old
 * rows to the pool, then collects buff entries from battle and user status into BuffList (one NONE
 * entry when there are none). Each entry then gets a pooled row, stacked downward under
 * listRootObject. At the end of that frame a coroutine resets Range and gathers the rows' box
 * colliders. Drag and flick events from BriterenInputManager scroll moveObject, with flicks
 * gliding in Update. TapCheck gates all scrolling on the list being active, unobstructed and
 * holding at least ListMoveDatacount entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NorvaLixPauseBanner : MonoBehaviour
{

    /// <summary>
    /// BuffList holds the data and BuffObjectList the pooled rows built from it; rows whose prefab
    /// lacks NorvaLixBuffInfoMenu are not kept, so the two lists can differ in length.
    /// </summary>
    private List<NorvaLixBuffInfo> BuffList = new List<NorvaLixBuffInfo>();
    private List<GameObject> BuffObjectList = new List<GameObject>();

    private Vector3 velocity = Vector3.zero;

    public bool debugListUseFlag;
    public NorvaLixMenuGUI battleMenu;

    public GameObject bannerButtonPrefab;

    public Camera BuffListCamera;
    public GameObject attributePanelPrefab;
    public GameObject ListTitleObjectPrefab;
    public GameObject listRootObject;

    private BoxCollider[] boxs;

    private bool DownInput {
        get;
        set;
    } 

    public Transform moveObject;

    public GoeRangeSpecification Range;
    public float intervalHeight;

    /// <summary>
    /// Lists shorter than this do not scroll: with 3 entries TapCheck returns false.
    /// </summary>
    private int ListMoveDatacount = 4;
    private bool vMove = false;
    private Vector3 MovePos;

    private Vector3 DefaultListPos = new Vector3( -5000, 200, 0 );

    private bool IsMove
    {
        get;
        set;
    }

    private bool InitFlag
    {
        get;
        set;
    }
    private bool ActiveFlag
    {
        get;
        set;
    }
    private bool RangeSetFlag {
        get;
        set;
    }

    /// <summary>
    /// The static input events are subscribed while enabled and removed on disable, so a disabled
    /// or destroyed banner gets no touch callbacks.
    /// </summary>
    private void OnEnable()
    {
        BriterenInputManager.inputTouchMoveDeltaEvent += this.inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchFlickEvent += this.inputTouchFlickEvent;

    }

    private void OnDisable()
    {
        BriterenInputManager.inputTouchMoveDeltaEvent -= this.inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchFlickEvent -= this.inputTouchFlickEvent;
    }

    /// <summary>
    /// Bannerを消す.
    /// </summary>
    public void Recycle() {
        // Rows go back to the pool only while the pool manager exists, but the list is cleared in
        // either case.
        if( NorvaLixBuffInfoMenuPoolManager.Instance != null ) {
            ///戦闘画面破棄時
            for ( int i = 0; i < BuffObjectList.Count; i++ ) {
                NorvaLixBuffInfoMenuPoolManager.Instance.RecycleBattleBuffInfoMenu( BuffObjectList[i] );
            }
        }

        BuffObjectList.Clear();
    }

    public void Init( NorvaLixMenuGUI _battleMenu, bool _recreate ) {
        this.battleMenu = _battleMenu;

        RangeSetFlag = false;

        // Old rows are recycled before rebuilding so a second Init does not stack new rows on top
        // of the previous ones.
        this.Recycle();

        CreateBuffListData();
        CreateBuffList( _recreate );
    }


    /*
     * プリンセスアイテムの詳細を取る
     * */
    private string GetParamText( int id , int val , NorvaLixBuffInfoMenu.BUFFTYPE _type ) {
        string paramText = string.Empty;
        switch( _type ) {
        case NorvaLixBuffInfoMenu.BUFFTYPE.DRESS_MAIN:
        case NorvaLixBuffInfoMenu.BUFFTYPE.GOODS:
        case NorvaLixBuffInfoMenu.BUFFTYPE.FRIEND_DRESS:
            // Dress, accessory and friend dress text comes from the princess table, with %d
            // replaced by val. For example, a text holding "+%d" with val 15 becomes "+15".
            int text = GoeDataTableManager.Instance.GetIntFromLabel( "mst_princess_datas", id, "param_text" );
            paramText = GoeDataTableManager.Instance.GetText( text );
            if( paramText.IndexOf( "%d" ) >= 0 ) {
                paramText = paramText.Replace( "%d", val.ToString() );
            }
            break;
        case NorvaLixBuffInfoMenu.BUFFTYPE.DRESS_SUB:
            // The sub buff ignores val; the number put in for %d is the table's sub_pow_param.
            int sub_text = GoeDataTableManager.Instance.GetIntFromLabel( "mst_princess_datas", id, "sub_param_text" );
            paramText = GoeDataTableManager.Instance.GetText( sub_text );
            int powText = GoeDataTableManager.Instance.GetIntFromLabel( "mst_princess_datas", id, "sub_pow_param" );
            paramText = paramText.Replace( "%d", powText.ToString() );
            break;
        case NorvaLixBuffInfoMenu.BUFFTYPE.MINE_SUPPORTER:
        case NorvaLixBuffInfoMenu.BUFFTYPE.FRIEND_SUPPORTER:
            paramText = GoeGenericFunction.Instance.GetSupporterSkillName( id, val );
            break;
        case NorvaLixBuffInfoMenu.BUFFTYPE.PRINCESS_SKILL:
        case NorvaLixBuffInfoMenu.BUFFTYPE.FRIEND_PRINCESS_SKILL:
            paramText = GoeGenericFunction.Instance.GetPrincessSkillName( id );
            break;
        }
        return paramText;
    }

    private void CreateBuffListData() {

        // Entries are added in a fixed order that sets the row order on screen: main dress, sub,
        // princess skill, accessory, own supporter, special stage dresses, friend dress, friend
        // princess skill, friend supporter, NPCs.
        BuffList.Clear();
        /*
         * メインプリンセスのアイテム
         * */
        GoePrincessEquipItem classItem = GoeDynamicStatusManager.Instance.BattleData.PlayerPrincessBuff.getData();
        if( classItem.MainValue > 0 ){
            string item_text = GetParamText( classItem.ItemId, classItem.MainValue, NorvaLixBuffInfoMenu.BUFFTYPE.DRESS_MAIN );
            NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE.DRESS_MAIN, classItem.ItemId, item_text, false, string.Empty );
            this.BuffList.Add( buffItem );
        }
        /*
         * メインのサブ
         * */
        if( classItem.SubValue > 0 ) {
            string sub_text = GetParamText( classItem.ItemId, classItem.SubValue, NorvaLixBuffInfoMenu.BUFFTYPE.DRESS_SUB );
            NorvaLixBuffInfo buffSub = new NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE.DRESS_SUB, classItem.ItemId, sub_text, false, string.Empty);
            this.BuffList.Add( buffSub );
        }
        /*
         * メインプリンセス専用のＳＰのＮＯ８以降
         * */
        if( GoeGenericFunction.Instance.CheckItemRankIsOver8( classItem.ItemId ) ) {
            string skill_item_text = GetParamText( classItem.ItemId, 0, NorvaLixBuffInfoMenu.BUFFTYPE.PRINCESS_SKILL );
            NorvaLixBuffInfo buffSkillItem = new NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE.PRINCESS_SKILL, classItem.ItemId, skill_item_text, false, string.Empty );
            this.BuffList.Add( buffSkillItem );
        }
        if( GoeDynamicStatusManager.Instance.BattleData.playerPrincessAcceID != 0 && GoeDynamicStatusManager.Instance.BattleData.playerPrincessAcceBuffValue != 0) {
            string val = GetParamText( GoeDynamicStatusManager.Instance.BattleData.playerPrincessAcceID, GoeDynamicStatusManager.Instance.BattleData.playerPrincessAcceBuffValue, NorvaLixBuffInfoMenu.BUFFTYPE.GOODS );
            NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo(NorvaLixBuffInfoMenu.BUFFTYPE.GOODS, GoeDynamicStatusManager.Instance.BattleData.playerPrincessAcceID, val, false, string.Empty );
            this.BuffList.Add( buffItem );
        }
        /*
         * 自分の使っているサポーター
         * */
        if( GoeGenericFunction.Instance.CheckSupporterHaveEffectSkill( GoeUserStatusManager.Instance.GetSupporterItemId() ) ) {
            GoeInventoryInfo inventory = GoeUserStatusManager.Instance.GetItemInfo( GoeUserStatusManager.Instance.GetSupporterItemId() );
            string val = GetParamText( GoeUserStatusManager.Instance.GetSupporterItemId(), inventory.itemLevel, NorvaLixBuffInfoMenu.BUFFTYPE.MINE_SUPPORTER );
            NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE.MINE_SUPPORTER, GoeUserStatusManager.Instance.GetSupporterItemId(), val, false , string.Empty);
            this.BuffList.Add( buffItem );
        }
        /*
         * スペシャルステージプリンセスのアイテム
         * */
        List<GoeSpecialStageDressBuff> battleSpecialStageDressBuffData = GoeDynamicStatusManager.Instance.BattleData.SpecialStageDressBuffs;
        if (battleSpecialStageDressBuffData != null && battleSpecialStageDressBuffData.Count > 0)
        {
            for (int i = 0; i < battleSpecialStageDressBuffData.Count; i++) {
                NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE.SPECIALSTAGEDRESS, battleSpecialStageDressBuffData[i].ItemID, battleSpecialStageDressBuffData[i].GuiText, false, string.Empty );
                this.BuffList.Add( buffItem );
            }
        }

        /*
         * フレンドプリンセスのアイテム
         * */
        GoePrincessEquipItem freindPrincessEquipItem = GoeDynamicStatusManager.Instance.BattleData.FriendPrincessBuff.getData();
        if( freindPrincessEquipItem.MainValue > 0 ) {
            string item_text = GetParamText( freindPrincessEquipItem.ItemId, freindPrincessEquipItem.MainValue, NorvaLixBuffInfoMenu.BUFFTYPE.FRIEND_DRESS );
            NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo(NorvaLixBuffInfoMenu.BUFFTYPE.FRIEND_DRESS, freindPrincessEquipItem.ItemId, item_text, false , string.Empty);
            this.BuffList.Add( buffItem );
        }
        /*
         * フレンドプリンセスのアイテム
         * */
        if( GoeGenericFunction.Instance.CheckItemRankIsOver8( freindPrincessEquipItem.ItemId ) ) {
            string item_text = GetParamText( freindPrincessEquipItem.ItemId, 0, NorvaLixBuffInfoMenu.BUFFTYPE.FRIEND_PRINCESS_SKILL );
            NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo(NorvaLixBuffInfoMenu.BUFFTYPE.FRIEND_PRINCESS_SKILL, freindPrincessEquipItem.ItemId, item_text, false , string.Empty);
            this.BuffList.Add( buffItem );
        }
        /*
         * フレンドの装備しているスキル
         * */
        if( GoeGenericFunction.Instance.CheckSupporterHaveEffectSkill( GoeDynamicStatusManager.Instance.SelectFrinedSupporter ) ) {
            // The text is built with the MINE_SUPPORTER case, which shares its branch in
            // GetParamText with FRIEND_SUPPORTER, while the entry itself is stored as
            // FRIEND_SUPPORTER.
            string text = GetParamText( GoeDynamicStatusManager.Instance.SelectFrinedSupporter, GoeDynamicStatusManager.Instance.SelectFrinedSupporterLV, NorvaLixBuffInfoMenu.BUFFTYPE.MINE_SUPPORTER );
            NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE.FRIEND_SUPPORTER, GoeDynamicStatusManager.Instance.SelectFrinedSupporter, text, false, string.Empty );
            this.BuffList.Add( buffItem );
        }
        /*
       * NPC
       * */
        List<BriterenNpcBuff> NpcBuffData = GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs;
        if( NpcBuffData != null && NpcBuffData.Count > 0 ) {
            for( int idx = 0; idx < NpcBuffData.Count; idx++ ) {
                NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE.NPC, NpcBuffData[idx].JobID, NpcBuffData[idx].GuiText, NpcBuffData[idx].charaNpcFlag , NpcBuffData[idx].charaName );
                this.BuffList.Add( buffItem );
            }
        }
        // An empty list gets a single NONE entry, so BuffList always holds at least one entry
        // after this.
        if( BuffList.Count <= 0 ) {
            NorvaLixBuffInfo buffItem = new NorvaLixBuffInfo( NorvaLixBuffInfoMenu.BUFFTYPE.NONE, 0, string.Empty, false, string.Empty );
            this.BuffList.Add( buffItem );
        }
    }

    private void CreateBuffList( bool _recreate ) {
        // The root is moved back to its default position before rows are placed, so a rebuilt list
        // starts unscrolled.
        listRootObject.transform.localPosition = this.DefaultListPos;
        int c = 0;
        for( int i = 0; i < BuffList.Count; i++ ) {
            GameObject obj = NorvaLixBuffInfoMenuPoolManager.Instance.CreateBattleBuffInfoMenu();
            obj.transform.parent = listRootObject.transform;
            // Row c sits at y = -intervalHeight*c - 70; with intervalHeight 100 the rows go to
            // -70, -170, -270. c counts only rows that are kept, so a rejected row leaves no gap.
            obj.transform.localPosition = new Vector3( 0, -intervalHeight * c - 70, 0 );
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            NorvaLixBuffInfoMenu buff_menu = obj.GetComponent<NorvaLixBuffInfoMenu>();
            if( buff_menu == null ) {
                Debug.LogError( "CreateBanner Not Script" );
                NorvaLixBuffInfoMenuPoolManager.Instance.RecycleBattleBuffInfoMenu( obj );
                continue;
            }
            buff_menu.SetBuff( BuffList[i] );
            BuffObjectList.Add( obj );
            c++;
        }

        // InitFlag is set before the coroutine has run, so boxs and the Range limits are not ready
        // yet at that point.
        StartCoroutine( this.WaitListSetup( _recreate ) );

        InitFlag = true;
    }

    IEnumerator WaitListSetup( bool _recreate ) {
        // Waiting for the end of the frame lets the new rows' positions take effect before Range
        // measures its limits and the colliders are gathered.
        yield return new WaitForEndOfFrame();

        Range.SetLimitClear();
        Range.ResetOriginPos();
        Range.SetLimitPos();
        boxs = listRootObject.GetComponentsInChildren<BoxCollider>();
        // On a first build the list is hidden straight away; a rebuild keeps its current
        // visibility.
        if( !_recreate ) {
            this.Active( false );
        }
    }


    private void ResetSetting() {
        Range.SetLimitClear();
        Range.SetLimitPos();
    }

    void DestroyThisObject() {
        Destroy( this.gameObject );
    }
#region 判定用
    public void SceneTap() {

        if (!TapCheck()) return;

        this.DownInput = true;

    }

    private bool TapCheck() {

        // Scrolling is blocked while moving, while the how-to-play screen or a web view is open,
        // while the list is inactive, or when it has too few entries.
        if (IsMove) return false;

        if ( battleMenu == null || battleMenu.HowToPlayOpenFlag) return false;


        if (!ActiveFlag) return false;

		if (NorvaLixManager.Instance.battleScene.CheckOpenWebView()) return false;

        if ( BuffList.Count < ListMoveDatacount ) return false;

        return true;
    }
#endregion
    void Update()
    {
        if (vMove)
        {

            // Flick glide eases toward MovePos with a 0.1 second smoothing time and stops within
            // 0.001 units. It is cancelled if Range is repositioning or moveObject is missing.
            if ( moveObject != null && !Range.reMove ) {
                moveObject.localPosition = Vector3.SmoothDamp(moveObject.localPosition, MovePos, ref velocity, 0.1f);

                if ( Vector3.Distance( moveObject.localPosition, MovePos ) <= 0.001f ) {
                    vMove = false;
                }
            } else {
                vMove = false;
            }
        }

    }

#region 当たり判定
    private void inputTouchMoveDeltaEvent(Vector2 pos)
    {

        if (!TapCheck()) return;

        // Any drag clears a pending tap, so pressing and then dragging is not treated as a tap.
        if (DownInput) {
            DownInput = false;

        }

        // A drag cancels any flick glide and moves the list by the raw vertical delta.
        vMove = false;
        Vector3 _move = moveObject.localPosition;
        _move.y += pos.y;
        moveObject.localPosition = _move;
    }

    private void inputTouchFlickEvent( Vector2 pos )
    {
        if (!TapCheck()) return;
        vMove = true;
        // The glide target is the current position plus the flick's vertical amount scaled by
        // EquipListFlickRatioY.
        MovePos = moveObject.localPosition;
        MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
    }

#endregion
    public void Active(bool sw)
    {

        // Until WaitListSetup has gathered the colliders this does nothing, ActiveFlag included.
        if (boxs == null) return;

        foreach ( BoxCollider box in boxs ) {
            box.enabled = sw;
        }
        for ( int i = 0; i < BuffObjectList.Count; i++ ) {
            BuffObjectList[i].SetActive( sw );
        }

        // The net effect is that Range checks stop when hidden and run when shown.
        Range.StopCheckRange = true;

        if ( sw ) {
            Range.StopCheckRange = false;
        }

        BuffListCamera.enabled = sw;
        ActiveFlag = sw;

        // Showing or hiding always snaps the root back to its default position and stops any
        // glide.
        listRootObject.transform.localPosition = this.DefaultListPos;
        vMove = false;
    }

    public class NorvaLixPauseBannerInfo
    {
        public int bannerId;
        public int sortId;
        public string pictName;
        public string url;
    }
}
