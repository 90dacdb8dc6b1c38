/*
 * Drives the battle clear result screen: mission stars and texts, kick and crown counts, the coin
 * and per-category experience counters, a coin ranking list, the perfect-clear bonus ticket
 * performance and the next button. Init fills the screen from the stage ranking and battle data
 * held by the status managers, after which StartEvent, UpdateExp, SetCoin and StartStarEvent
 * animate it. While the screen is open, Update moves the player's ranking row up one place
 * whenever its animated coin count passes the row above, and blinks the non-empty experience bonus
 * labels once a second. TapNextButton acts only after EnableNextButton(true, ...) has set the
 * permit flag, and it releases any running ticket performance before reporting the menu choice.
 */
using UnityEngine;
using System.Collections;

public class NorvaLixClearGUI : NorvaLixGUIBase {
    public UISprite Title;
    public UILabel	Mission01;
    public UILabel	Mission02;
    public UILabel	Mission03;
    public UISprite Star01;
    public UISprite Star02;
    public UISprite Star03;
    public BriterenSkillManager2 starSkillManager01;
    public BriterenSkillManager2 starSkillManager02;
    public BriterenSkillManager2 starSkillManager03;
    public string starSkillAssetPath;
    public UILabel NextButtonLabel;

    public UILabel CoinLabel;
    public UISprite CoinIcon;
    public UILabel KickLabel;
    public UILabel CrownLabel;

    public UILabel WeaponPow;
    public UILabel AccsePow;
    public UILabel DressPow;
    public UILabel GoodsPow;

    public GoeNumberAnimationGUI WeaponGUI;
    public GoeNumberAnimationGUI AccseGUI;
    public GoeNumberAnimationGUI DressGUI;
    public GoeNumberAnimationGUI GoodsGUI;
    
    /// <summary>
    /// Kick and crown labels use LabelScaleDefault while their maximum is below 100 and the smaller
    /// LabelScale100over from 100 up, giving three-digit totals a smaller scale.
    /// </summary>
    public Vector3 LabelScaleDefault = new Vector3(30.0f, 30.0f, 1.0f);
    public Vector3 LabelScale100over = new Vector3(25.0f, 25.0f, 1.0f);
    
    public UISprite KickSprite;
    public UISprite TiaraSprite;

    /// <summary>
    /// Sprite names for a lit and an unlit mission star, shared by SetMissionClear, setMissionInfo
    /// and StartStarEvent.
    /// </summary>
    public string enableSpriteName = "ic_mission_star01_b";
    public string disableSpriteName = "ic_mission_star01_a";

    public GameObject battleRankerPrefab;
    public Transform battleRankerTransform;
    private string playerName = null;
    /// <summary>
    /// One-based position of the player's row within rankers; 0 until AddRanker meets the player's
    /// friend code, and Update decrements it as the player overtakes rows.
    /// </summary>
    private int playerRank = 0;
    /// <summary>
    /// Last player coin count Update has seen; a check runs only when the displayed count differs
    /// from it.
    /// </summary>
    private long playerValue = 0;
    /// <summary>
    /// Standalone player row whose animated coin count drives the overtaking in Update;
    /// playerRankingListScr is the player's row inside the ranking list itself.
    /// </summary>
    public NorvaLixRankerGUI playerRankerScr = null;
    public UIGrid playerRankerUIGrid;
    private NorvaLixRankerGUI playerRankingListScr = null;
    /// <summary>
    /// Ranking rows kept in descending coin order by AddRanker; after SetRankerPos the list
    /// position, not the server rank, decides the rank shown.
    /// </summary>
    private ArrayList rankers = null;
    public GoeNumberAnimationGUI coinGUI;
    
    public UISprite ticketSplite;
    public TweenScale ticketTween;
    public UILabel labelTicketClearance;
    public GameObject ticketGetPerformPrefab;
    public int redTicketItemId;
    public int whiteTicketItemId;
    public string redTicketSpriteName;
    public string whiteTicketSpriteName;
    public string continueTicketSpriteName;
    
    public GameObject nextButton;
    public TweenScale nextButtonScaleTween;
    /// <summary>
    /// Gold granted by the perfect-clear bonus; reset by each TicketGetPerform and read through
    /// GetCoinCount.
    /// </summary>
    private int getGoldCount = 0;

    public TweenPosition EndTween;
    public GameObject battleStageBox;

    /// <summary>
    /// Time at which the experience bonus labels next toggle; starting at 0 makes the first open
    /// frame toggle them at once, switching them on.
    /// </summary>
    private float endTime = 0;
    private bool updateFlg = false;
    private float updateTime = 1000;
    
    private BriterenTicketGetPerform TicketGetPeformSrc { get; set; }
    public bool TicketPeformFlag { get; set; }
    /// <summary>
    /// Gate for TapNextButton, always equal to the flag of the last EnableNextButton call.
    /// </summary>
    private bool nextButtonPermitFlag { get; set; }
    private int stageExp = 1;//ステージexp倍率
    
    // Use this for initialization
    void Start () {
        // Registers with the manager while alive; OnDestroy clears the reference so no destroyed
        // instance is left there.
        if (NorvaLixManager.Instance){
            NorvaLixManager.Instance.battleClearGUI = this;
        }
        
        if (ticketTween != null) {
            //予めfromにしておく
            ticketTween.transform.localScale = ticketTween.from;
        }
        
        // The next button starts hidden and untappable until a later EnableNextButton(true, ...)
        // call.
        EnableNextButton(false, false);
        
        WeaponPow.text = string.Empty;
        AccsePow.text = string.Empty;
        DressPow.text = string.Empty;
        GoodsPow.text = string.Empty;
        
        WeaponGUI.SetNumber(0, true);
        AccseGUI.SetNumber(0, true);
        DressGUI.SetNumber(0, true);
        GoodsGUI.SetNumber(0, true);
        
        // The stage experience multiplier is read once here and applied to every UpdateExp call.
        NorvaLixData2 bd = GoeDynamicStatusManager.Instance.BattleData;
        stageExp = bd.GetStageExpValue();
    }
    void OnDestroy() {
        if (NorvaLixManager.Instance != null) {
            NorvaLixManager.Instance.battleClearGUI = null;
        }
    }

    protected override void Update () {
        base.Update ();
    // base.Update runs even while the screen is closed; ranking and blinking only run while it is
    // open.
    if(!IsOpen()) return;
    
        // 自分のスコアを更新
        if(playerRankerScr != null && 1 < playerRank) {
            // Rank 1 cannot climb, so only a player below the top is checked;
            // rankers[playerRank-2] is the row directly above the player and rankers[playerRank-1]
            // the player's own list row.
            long cur = playerRankerScr.GetDispCoinCount();
            if(cur != playerValue) {
                int rankindex = playerRank-2;
                NorvaLixRankerGUI r0 = rankers[rankindex] as NorvaLixRankerGUI;
                NorvaLixRankerGUI r1 = rankers[playerRank-1] as NorvaLixRankerGUI;
                // When the animated count passes the row above, the two entries swap and every
                // rank is renumbered. At most one place is gained per change of the displayed
                // count. Example: playerRank 3 with a count of 450 against 400 at index 1 swaps
                // indices 1 and 2 and leaves playerRank at 2.
                if(cur > r0.GetCoinCount()) {
                    // 前のユーザーとスコアを入れ替え
                    rankers[rankindex] = rankers[rankindex+1];
                    rankers[rankindex+1] = r0;
                    r1.SetRank(playerRank-1);
                    r0.SetRank(playerRank);
                    playerRankerScr.SetRank(playerRank-1);
                    --playerRank;
                    SetRankerPos();
                }
                // Recorded even without a swap, so the next check waits for the displayed count to
                // change again.
                playerValue = cur;
            }
        }
        
        // Each second updateFlg flips and every experience label holding text is shown or hidden
        // with it, making bonus labels blink; empty labels, for which GetPowTxt found no bonus,
        // are left alone.
        if(Time.time > endTime){
            endTime = Time.time + 1.0f;
            if(updateFlg == true){
                updateFlg = false;
            }
            else{
                updateFlg = true;
            }
            
            if(WeaponPow.text.Length > 0){
                WeaponPow.gameObject.SetActive(updateFlg);
            }
            
            if(AccsePow.text.Length > 0){
                AccsePow.gameObject.SetActive(updateFlg);
            }
            
            if(DressPow.text.Length > 0){
                DressPow.gameObject.SetActive(updateFlg);
            }
            
            if(GoodsPow.text.Length > 0){
                GoodsPow.gameObject.SetActive(updateFlg);
            }
        }
	}

    /// <summary>
    /// 画面回転時の再描画
    /// </summary>
    public override void ChangeScreenRotation(ScreenRotation sr)
    {
        // After the base redraw, every child with a ChangeScreenRotationStretch handler recomputes
        // its stretch; a receiver is not required.
        base.ChangeScreenRotation(sr);

        // ストレッチ再計算
        BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
    }
    
    public void TapNextButton () {
        //押下抑制チェック
        if(!nextButtonPermitFlag) return;
        // Any running ticket performance is released before ClearNext is reported.
        EndProcess();
        pushButton(NorvaLix.BattleMenu.ClearNext, 0);
    }
    
    /// <summary>
    /// リザルトを初期化する(Tiara未保有時)
    /// </summary>
    /// <param name="kickCnt">Kicks獲得数</param>
    /// <param name="kickMax">Kicks最大数</param>
    /// <param name="crownCnt">Crowns獲得数</param>
    /// <param name="crownMax">Crowns最大数</param>
    public void Init(int kickCnt, int kickMax, int crownCnt, int crownMax)
    {
        // Same as the five-argument Init with tiara false, which shows the kick icon.
        Init(kickCnt, kickMax, crownCnt, crownMax, false);
    }
    
    /// <summary>
    /// リザルトを初期化する
    /// </summary>
    /// <param name="kickCnt">Kicks獲得数</param>
    /// <param name="kickMax">Kicks最大数</param>
    /// <param name="crownCnt">Crowns獲得数</param>
    /// <param name="crownMax">Crowns最大数</param>
    /// <param name="tiara">true:Tiara false:Kick</param>
    public void Init(int kickCnt, int kickMax, int crownCnt, int crownMax, bool tiara)
    {
        // A fresh list on each call; rows are then rebuilt from
        // GoeDynamicStatusManager.StageRanking.
        rankers = new ArrayList();
        // Example: 12 of 150 kicks gives the text 12/150, shown at LabelScale100over because the
        // maximum is at least 100.
        KickLabel.text = string.Empty + kickCnt + "/" + kickMax;
        CrownLabel.text = string.Empty + crownCnt + "/" + crownMax;
        
        if(kickMax < 100){
            KickLabel.transform.localScale = LabelScaleDefault;
        }
        else{
            KickLabel.transform.localScale = LabelScale100over;
        }
        
        if(crownMax < 100){
            CrownLabel.transform.localScale = LabelScaleDefault;
        }
        else{
            CrownLabel.transform.localScale = LabelScale100over;
        }
        
        // Exactly one of the kick and tiara icons is shown; a missing sprite is skipped.
        if(!tiara)
        {
            if(KickSprite != null)
                KickSprite.gameObject.active = true;
            if(TiaraSprite != null)
                TiaraSprite.gameObject.active = false;
        }
        else
        {
            if(KickSprite != null)
                KickSprite.gameObject.active = false;
            if(TiaraSprite != null)
                TiaraSprite.gameObject.active = true;
        }

        if (coinGUI){
            coinGUI.SetNumber(0, true);
        }

        /** バトル強化情報 */
        GoeResultExpPow resultExpPow = GetResultExpPow();
        
        // Only the label whose type matches the princess item's sub power type, and only with a
        // multiplier above 1, gets text; the rest stay empty and do not blink in Update.
        WeaponPow.text = GetPowTxt(resultExpPow, NorvaLix.PrincessDressSubPowType.WEAPON_EXP_BALL_UP);
        AccsePow.text = GetPowTxt(resultExpPow, NorvaLix.PrincessDressSubPowType.ACCSE_EXP_BALL_UP);
        DressPow.text = GetPowTxt(resultExpPow, NorvaLix.PrincessDressSubPowType.DRESS_EXP_BALL_UP);
        GoodsPow.text = GetPowTxt(resultExpPow, NorvaLix.PrincessDressSubPowType.GOODS_EXP_BALL_UP);

        playerName = GoeUserStatusManager.Instance.getUserName();
        // Cleared so the AddRanker calls below set it again only if a row carries the player's
        // friend code.
        playerRankingListScr = null;
        ArrayList listData = GoeDynamicStatusManager.Instance.StageRanking;
        if(listData != null) {
            // Each entry must hold rank, value, user_name and friend_cd keys, which
            // AddRanker(Hashtable) unboxes by exact type.
            foreach(Hashtable ht in listData) {
                AddRanker(ht);
            }
        }
        int rankerCount = 0;
        // When the player is absent from the server ranking, a zero-coin row is added at the
        // bottom; its friend code matches the player, so AddRanker also sets playerRank and
        // playerRankingListScr.
        if(playerRankingListScr == null) {
            AddRanker(rankers.Count+1, playerName, 0, GoeUserStatusManager.Instance.GetFriendCode(), false);
            ++rankerCount;
        }
        // Placeholder rows with empty set to true are appended, each taking the loop index as its
        // rank, while the counted rows number fewer than five.
        if(rankers.Count+rankerCount<5) {
            for(int i=rankers.Count+rankerCount;i<5;i++) {
                AddRanker(i, string.Empty, 0, 0, true);
            }
        }
        if(0 < rankers.Count) {
            SetRankerPos();
        }
        // The standalone player row is filled last; playerRank is still 0 here only if no row
        // matched the player, and the player is then placed one below the list with zero coins.
        if(playerRankerScr) {
            if(0 < playerRank) {
            } else {
                playerRank = rankers.Count+1;
                playerValue = 0;
            }
            playerRankerScr.Init(playerRank, playerName, playerValue, true, false);
        }
    }
    
    /// <summary>
    /// 星の表示/非表示を設定する
    /// </summary>
    /// <param name="no">アイコン番号(1～3)</param>
    /// <param name="sw">表示状態</param>
    public void SetMissionClear(int no, bool sw)
    {
        // Numbers outside 1 to 3 are ignored; this method is one-based, while setMissionInfo and
        // StartStarEvent take 0 to 2.
        if(no < 1 || no > 3)
            return;
        UISprite ui = null;
        switch(no)
        {
        case 1:
            ui = Star01;
            break;
        case 2:
            ui = Star02;
            break;
        case 3:
            ui = Star03;
            break;
        }
        if(ui)
        {
            if(sw)
                ui.spriteName = enableSpriteName;
            else
                ui.spriteName = disableSpriteName;
        }
    }

    /// <summary>
    /// Fills the three mission slots from BattleData; a star is lit when the matching
    /// oldCompleteMissions entry is positive.
    /// </summary>
    public void SetMissionClear2(int stageid, int stagelv) {
        for(int i = 0; i < 3; i++) {
            int mid = GoeDynamicStatusManager.Instance.BattleData.missions[i];
            int mv = GoeDynamicStatusManager.Instance.BattleData.missionValues[i];
            bool b = false;
            b = GoeDynamicStatusManager.Instance.BattleData.oldCompleteMissions[i] > 0;
            setMissionInfo(mid, mv, i, b);
        }
    }

    public void AddRanker(System.Collections.Hashtable ht) {
        int rank = (int)ht["rank"];
        long rcoin = 0;
        // The value may arrive boxed as int or long, and unboxing needs the exact type, so the
        // check picks the matching cast before widening to long.
        if(ht["value"].GetType() == typeof(int)) {
            rcoin = (int)ht["value"];
        } else {
            rcoin = (long)ht["value"];
        }
        string rname = (string)ht["user_name"];
        int fdcode = (int)ht["friend_cd"];
        AddRanker(rank, rname, rcoin, fdcode, false);
    }
    
    public void AddRanker(int rank, string rname, long rcoin, int fdcode, bool empty) {
        if(battleRankerPrefab) {
            GameObject go = GameObject.Instantiate(battleRankerPrefab);
            NorvaLixRankerGUI rsrc = go.GetComponent<NorvaLixRankerGUI>();
            if(rsrc) {
                bool forPlayer = false;
                // The row is marked as the player's when its friend code equals the player's own.
                if(GoeUserStatusManager.Instance.GetFriendCode() == fdcode) {
                    forPlayer = true;
                }
                // The insertion index is the first row with fewer coins, so the list stays
                // descending and a tie goes after existing rows. Example: rows of 500, 300 and 300
                // place a new 400 at index 1 and a new 300 at index 3.
                int idx = 0;
                if(rankers != null) {
                    foreach(NorvaLixRankerGUI r in rankers) {
                        if(rcoin > r.GetCoinCount()) {
                            break;
                        }
                        ++idx;
                    }
                }
                // The rank passed in is shown at first; SetRankerPos later renumbers every row
                // from its list position.
                rankers.Insert(idx, rsrc);
                rsrc.Init(rank, rname, rcoin, forPlayer, empty);
                if(forPlayer) {
                    playerRankingListScr = rsrc;
                }
                go.BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
            }
            // Player rank and coins are recorded even when the prefab lacks a NorvaLixRankerGUI.
            if(GoeUserStatusManager.Instance.GetFriendCode() == fdcode) {
                playerRank = rank;
                playerValue = rcoin;
            }
            // Rows are parented with zeroed local position and unit scale; SetRankerPos then asks
            // playerRankerUIGrid to reposition.
            go.transform.parent = battleRankerTransform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }
    }
    public void SetRankerPos() {
        // Ranks are assigned 1, 2, 3 and so on by list order, then the grid lays out its children
        // again.
        int rank = 1;
        foreach(NorvaLixRankerGUI ranker in rankers) {
            ranker.SetRank(rank);
            ++rank;
        }
        if(playerRankerUIGrid) {
            playerRankerUIGrid.Reposition();
        }
    }
    
    /// <summary>
    /// コインを表示する
    /// </summary>
    /// <param name="num">コイン数</param>
    public void SetCoin(long num)
    {
        if (coinGUI){
            // Sets the coin counter to num with its animation, whereas StartEvent adds to the
            // current value.
            coinGUI.SetNumberAnime1(num, true);
        }
    }
    
    /// <summary>
    /// 演出を開始する
    /// </summary>
    /// <param name="getcoin">獲得コイン</param>
    /// <param name="addRanking">ランキングに表示するコインを加算するかどうか</param>
    public void StartEvent(long getcoin, long getRankingCoin, bool addRanking)
    {
        if (coinGUI){
            // The counter and the ranking can get different amounts: getcoin goes to the coin
            // counter, getRankingCoin to both player rows when addRanking is set. Growth of the
            // standalone row's displayed count is what Update watches to climb the ranking.
            coinGUI.AddNumberAnime1(getcoin, true);
        }
        
        if(addRanking && playerRankerScr)
            playerRankerScr.AddCoin1(getRankingCoin);
        if(addRanking && playerRankingListScr)
            playerRankingListScr.AddCoin1(getRankingCoin);
    }
    
    /// <summary>
    /// Coroutine: after delay seconds it lights star index 0 to 2 and plays its tween forward; the
    /// skill effect from starSkillAssetPath runs only when that star has both a tweener and a skill
    /// manager. Any other index only waits.
    /// </summary>
    public IEnumerator StartStarEvent(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        UISprite sp = null;
        BriterenSkillManager2 sm = null;
        switch(index)
        {
        case 0:
            sp = Star01;
            sm = starSkillManager01;
            break;
        case 1:
            sp = Star02;
            sm = starSkillManager02;
            break;
        case 2:
            sp = Star03;
            sm = starSkillManager03;
            break;
        }
        
        if(sp)
        {
            sp.spriteName = enableSpriteName;
        
            UITweener tween = sp.GetComponent<UITweener>();
            if(tween)
            {
                tween.Play(true);
                if(sm)
                {
                    sm.ExecMainAssetSkill(starSkillAssetPath);
                }
            }
        }
    }
    
    /// <summary>
    /// ミッションの情報を表示する
    /// </summary>
    /// <param name="missionid">ミッションバトルマスタのID</param>
    /// <param name="missionValue">条件の引数</param>
    /// <param name="index">星のアドレス</param>
    /// <param name="sw">image input switch.</param>
    private void setMissionInfo(int missionid, int missionValue, int index, bool sw)
    {
        UISprite ui = null;
        UILabel lb = null;
        switch(index)
        {
        case 0:
            ui = Star01;
            lb = Mission01;
            break;
        case 1:
            ui = Star02;
            lb = Mission02;
            break;
        case 2:
            ui = Star03;
            lb = Mission03;
            break;
        }
        
        // A mission id of 0 or below marks an empty slot, shown as a dash with an unlit star.
        if(missionid > 0 ){
            //	ミッションテキストを取得
            int id = GoeDataTableManager.Instance.GetIntFromLabel("missions", missionid, "text_id");
            // A positive text id means the mission has text; for a mission other than 1000 whose
            // value is 0 or below, the text ten ids later is used instead.
            if(id > 0){
                // アイテムを取得できなかったときに
                if((missionid != 1000) && (missionValue <= 0)){
                    id = id + 10;
                }
                string txt = GoeDataTableManager.Instance.GetText(id);
                if(lb!=null){
                    // A %d placeholder is replaced by missionValue; for example, Collect %d items
                    // with value 5 becomes Collect 5 items.
                    if(txt.IndexOf("%d") >= 0){
                        txt = txt.Replace("%d", missionValue.ToString());
                    }
                    lb.text = txt;
                }
            }
            else if(lb!=null)
            {
                // A mission without a text id shows a dash but still gets its star set from sw.
                lb.text = "-";
            }
        
            if(ui)
            {
                if(sw)
                    ui.spriteName = enableSpriteName;
                else
                    ui.spriteName = disableSpriteName;
            }
        }
        else
        {
            if(lb!=null)
            {
                lb.text = "-";
            }
            if(ui)
            {
                ui.spriteName = disableSpriteName;
            }
        }
    }

    /// <summary>
    /// Clearing the reference after Release makes repeated calls do nothing.
    /// </summary>
    private void EndProcess()
    {
        //	演出を直ちに終了
        if(TicketGetPeformSrc != null)
        {
            TicketGetPeformSrc.Release();
            TicketGetPeformSrc = null;
        }
    }
    
    /// <summary>
    /// Picks a sprite and count from the bonus item's category, plays the ticket tween, then spawns
    /// the performance prefab under this object and keeps TicketPeformFlag set until the
    /// performance reports its end.
    /// </summary>
    public void TicketGetPerform(int selectStageId, int selectStageLV)
    {
        getGoldCount = 0;
        string ticketSpriteName = null;
        string targetTag = "clearbonus_rank" + selectStageLV;
        int itemCount = 1;
        int clearanceItemId = GoeDynamicStatusManager.Instance.BattleData.itemIdForPerfectClearBonus;
        
        //ミッションクリアボーナス
        if(clearanceItemId == 0){
            Debug.LogWarning("Missoin clear bonus not found! stageId->" + selectStageId + " rank->" + selectStageLV);
            clearanceItemId = whiteTicketItemId;
            ticketSpriteName = whiteTicketSpriteName;
        }
        else{
            // Ticket and continue categories take their count from
            // itemClearanceForPerfectClearBonus; the gold category stores that amount in
            // getGoldCount instead, keeping a count of 1 and no sprite name. Any other category
            // also keeps a count of 1 and falls back to the table icon.
            int clearanceItemType = GoeUserStatusManager.Instance.GetItemCategory(clearanceItemId);
            //ホワイトアクセスチケット
            if(clearanceItemType == 94){
                itemCount = GoeDynamicStatusManager.Instance.BattleData.itemClearanceForPerfectClearBonus;
                ticketSpriteName = whiteTicketSpriteName;
            }
            //レッドアクセスチケット
            else if(clearanceItemType == 95){
                itemCount = GoeDynamicStatusManager.Instance.BattleData.itemClearanceForPerfectClearBonus;
                ticketSpriteName = redTicketSpriteName;
            }
            //コンティニュー
            else if(clearanceItemType == 91){
                itemCount = GoeDynamicStatusManager.Instance.BattleData.itemClearanceForPerfectClearBonus;
                ticketSpriteName = continueTicketSpriteName;
            }
            //ゴールドチケット
            else if(clearanceItemType == 96){
                getGoldCount = GoeDynamicStatusManager.Instance.BattleData.itemClearanceForPerfectClearBonus;
            }
        }
        
        // The multiplier text appears only for two or more items: 3 shows ×3, 1 shows nothing.
        if(itemCount >= 2){
            labelTicketClearance.text = "×" + itemCount;
        }
        else{
            labelTicketClearance.text = string.Empty;
        }
        
        if(ticketSplite != null){
            if(ticketSpriteName != null){
                ticketSplite.spriteName = ticketSpriteName;
            }
            else{
                // Without a fixed sprite name, the icon id comes from the itemdatas table and the
                // tween is moved to x -387 before it plays.
                int clearanceItemIcon = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", clearanceItemId, "icon");
                GoeIconManager2.Instance.ApplyIcon(ticketSplite, clearanceItemIcon);
                if(ticketTween){
                    Vector3 pos = ticketTween.transform.localPosition;
                    pos.x = -387.0f;//バナーの右端
                    ticketTween.transform.localPosition = pos;
                }
            }
        }
        
        // Start set this tween's scale to its from value, so playing forward grows it from there.
        if(ticketTween != null){
            ticketTween.Play(true);
        }
        
        // インスタンス生成
        GameObject instanceOfTicketGetPerform = GameObject.Instantiate(ticketGetPerformPrefab);
        if (instanceOfTicketGetPerform == null){
            return;
        }

        // 位置、姿勢、スケールを親に揃える
        instanceOfTicketGetPerform.transform.parent = transform;
        instanceOfTicketGetPerform.transform.localPosition = Vector3.zero;
        instanceOfTicketGetPerform.transform.localRotation = Quaternion.identity;
        instanceOfTicketGetPerform.transform.localScale = Vector3.one;

        // コンポーネント取得
        TicketGetPeformSrc = instanceOfTicketGetPerform.GetComponent<BriterenTicketGetPerform>();
        // If the prefab has no BriterenTicketGetPerform, the method returns without setting
        // TicketPeformFlag.
        if (TicketGetPeformSrc == null){
            return;
        }
        
        //	演出の終了を通知する
        TicketGetPeformSrc.SetFinishEventReceiver(this.gameObject, "TicketGetPerformEnd");
        //	初期化
        TicketGetPeformSrc.Init(clearanceItemId, true);
        // Set once the performance starts; TicketGetPerformEnd, registered above as the finish
        // receiver, sets it back to false.
        TicketPeformFlag = true;
    }
    
    /// <summary>
    /// Called by name from the ticket performance when it finishes.
    /// </summary>
    public void TicketGetPerformEnd(){
        TicketPeformFlag = false;
    }
    
    /// <summary>
    /// 次のボタンの有効化/無効化を指定します
    /// </summary>
    /// <param name='flag'>
    /// Enable flag.
    /// </param>
    /// <param name='anim'>
    /// Next button animation on.
    /// </param>
    public void EnableNextButton(bool flag, bool anim){
        // SetActiveRecursively shows or hides the button with all its children; the scale tween
        // plays only when anim is requested.
        if(nextButton != null){
            nextButton.SetActiveRecursively(flag);
            if(anim && nextButtonScaleTween != null){
                nextButtonScaleTween.Play(true);
                nextButtonScaleTween.Reset();
            }
        }
        
        // Set even when nextButton is null, so TapNextButton follows this flag alone.
        nextButtonPermitFlag = flag;
    }
    
    /// <summary>
    /// Returns the gold bonus from the last TicketGetPerform, which stays 0 unless the bonus item
    /// is in the gold category; it is not the coin counter's value.
    /// </summary>
    public int GetCoinCount(){
        return getGoldCount;
    }

    public void UpdateExp(NorvaLix.DropItemType type, int count)
    {
        // Example: count 3 with a stage multiplier of 2 adds 6 to the matching counter; drop types
        // other than these four are ignored.
        int exp = count * stageExp;
        if(type == NorvaLix.DropItemType.ExpWeapon){
            //武器
            WeaponGUI.AddNumberAnime1(exp, true);
        }

        if(type == NorvaLix.DropItemType.ExpAcce){
            //アクセ
            AccseGUI.AddNumberAnime1(exp, true);
        }

        if(type == NorvaLix.DropItemType.ExpPrincess){
            //プリンセス着衣
            DressGUI.AddNumberAnime1(exp, true);
        }

        if(type == NorvaLix.DropItemType.ExpPrincessAcce){
            //プリンセス小物
            GoodsGUI.AddNumberAnime1(exp, true);
        }
    }
    
    /// <summary>
    /// バトルリザルトExp強化情報取得
    /// </summary>
    private GoeResultExpPow GetResultExpPow()
    {
        GoeResultExpPow expPow = new GoeResultExpPow();

        GoeCharacterInfo myCharacter = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
        if(myCharacter != null){
            int princessItemId = 0;
            princessItemId = myCharacter.princessItemId;
            // Without a player character or a positive princess item id, the new GoeResultExpPow
            // is returned unchanged.
            if(princessItemId > 0){
                GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
                expPow.mySubType = (NorvaLix.PrincessDressSubPowType)table.GetIntFromId(princessItemId, "sub_pow_type");
                int subPow = table.GetIntFromId(princessItemId, "sub_pow_param");
                // sub_pow_param is in hundredths and rounded to a whole multiplier: 200 gives 2,
                // 300 gives 3.
                float pow = subPow * 0.01f;
                expPow.pow = Mathf.RoundToInt(pow);
            }
        }
        return expPow;
    }

    /// <summary>
    /// バトルリザルトExp強化情報テキスト取得
    /// </summary>
    private string GetPowTxt(GoeResultExpPow expPow, NorvaLix.PrincessDressSubPowType type)
    {
        string powTxt = string.Empty;

        // Text appears only for a multiplier above 1 whose type matches the princess item; pow 2
        // gives x2倍, pow 1 an empty string.
        if(expPow.pow > 1 && type == expPow.mySubType){
            powTxt = "x" + expPow.pow.ToString() + "倍";
        }

        return powTxt;
    }
}
