/*
 * Plays the on-screen sequence for receiving an item: a top message, the item icon with its name
 * and count, a row of rank stars, rank effects and, for new stackable items, extra background
 * effects. Init checks the wired references, shows the mask, locks screen rotation, resets every
 * tweener and starts the startEvent coroutine. That coroutine reads the item row from the
 * "itemdatas" table and steps through timed phases. After the icon phase a touch is accepted; it
 * cuts startEvent short and runs enbdEvent, which notifies eventReceiver and, if auto delete was
 * requested, calls Release to undo the mask and rotation lock and destroy the object. A failed
 * check takes the same notify-and-release path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorvaLix;
using BriterenDefine;

public class BriterenTicketGetPerform : MonoBehaviour
{
    /// <summary>
    /// Row id in the "itemdatas" table; startEvent and the rank effects all look this item up.
    /// </summary>
    public int ticketItemId;                //id

    public UITweener messageItemTweener;
    public UITweener messageGetOfItemTweener;
    public UITweener itemIconTweener;
    public UITweener endMoveTweener;

    public string labelSkillAssetPath;      //上画面ラベルのスキル

    public UISprite messageItemSprite;
    public UISprite messageGetOfItemSprite;
    public GameObject MaskObject;
    public UITweener MaskObjectTween;
    public Transform itemIconPostTransform;
    public UISprite itemIconSprite;
    public UILabel itemNameLabel;
    public UILabel itemClearanceLabel;
    public UISprite SubIcon;

    /// <summary>
    /// One object per possible star; star i is shown only when i is at most Rank, so Rank plus one
    /// stars appear.
    /// </summary>
    public GameObject[] starObjects;        //星のオブジェクト
    /// <summary>
    /// Seconds between star pops in startEvent.
    /// </summary>
    public float starPopInterval_s;         //星演出の間隔
    /// <summary>
    /// Horizontal spacing in local units between adjacent stars; SettingStar centres the row on x =
    /// 0.
    /// </summary>
    public int starDistance;                //星同士の距離
    public string starSkillAssetPath;       //★のresource.assetへのパス
    /// <summary>
    /// Indexed by Rank; an empty entry plays no rank effect.
    /// </summary>
    public string[] rankSkillAssetPath;      //★演出エフェクト代替え
    public float Rank6OverEfcMaskFadeReturnTime = 1.5f; //ランク6以上演出時のマスク明るくなるタイミング
    public BriterenSkillManager2 rankSkillManager;
    public string Rank6SkillAssetPathBG;
    public string Rank7SkillAssetPathBG;
    public string Rank8SkillAssetPathBG;
    public string Rank7SkillAssetPathObj;
    public string Rank8SkillAssetPathObj;
    public float Rank6OverEfcPosZH = -6.8f; 
    public float Rank6OverEfcPosZV = -5f; 
    public string soundEndAssetPath;        //終わり演出時の音
    public float soundEndVolume = 1;        //終わり演出時の音量
    /// <summary>
    /// Receives callWhenFinished through SendMessage when the sequence ends or fails; leaving
    /// either empty sends nothing.
    /// </summary>
    public GameObject eventReceiver;
    public string callWhenFinished;
    public bool debugPlayAutoDelete;

    public TweenScale newSpriteTweener;     //New演出データ

    // ★のパターン
    private byte[,] starPopOrder =  {{1,0,0,0,0,0,0,0},
                                     {1,2,0,0,0,0,0,0},
                                     {2,1,3,0,0,0,0,0},
                                     {2,3,1,4,0,0,0,0},
                                     {3,2,4,1,5,0,0,0},
                                     {3,4,2,5,1,6,0,0},
                                     {4,3,5,2,6,1,7,0},
                                     {4,5,3,6,2,7,1,8}};
    public UISprite[] StarSprite;    // ランク星スプライト
    private int Rank{ get; set; }    //アイテムのランク
    private int Category{ get; set; }//アイテムのカテゴリ
    /// <summary>
    /// True from Init until FinishPerform; IsPlay reports it.
    /// </summary>
    private bool PlayFlag{ get; set; }//演出再生中フラグ
    private bool AutoDeleteFlag{ get; set; }//自動削除フラグ
    /// <summary>
    /// Turned on partway through startEvent; inputTouchDownEvent clears it so only the first touch
    /// ends the sequence.
    /// </summary>
    private bool EnableTap{ get; set; }//Tap可能フラグ

    /// <summary>
    /// Stars that flash in a loop for items of rank 8 or over; Release stops them.
    /// </summary>
    public GoeRank8StarFlash[] Rank8StarFlash;

    void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, which also runs on Destroy, so a
        // released object stops getting touches.
        BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
    }

    void OnDisable()
    {
        BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
    }

    void Awake()
    {
        Rank = 0;
        Category = 0;
        PlayFlag = false;
        AutoDeleteFlag = false;
    }

    #region Public呼び出し
    /// <summary>
    /// Sets the item id and then follows the same path as Init(bool).
    /// </summary>
    public bool Init( int itemId, bool autoDelete){
        ticketItemId = itemId;
        return Init( autoDelete);  
    }

    public bool Init( bool autoDelete ){
        // On a missing reference, ErrorProcess notifies the receiver and destroys this object even
        // when autoDelete is false.
        if(!ErrorCheck()){
            ErrorProcess();
            return false;
        }

        AutoDeleteFlag = autoDelete;    
        PlayFlag = true;
        // Must pair with RestrictionControll(false) in Release, or the mask stays visible and
        // rotation stays locked.
        RestrictionControll( true);
        bool success = StartPerform();
        if(!success){
            ErrorProcess();
            return false;
        }
        return true;
    }

    public void Release(){
        RestrictionControll( false);
        // The loop was started by name, so it can be stopped by name; the star flash and fade
        // effects are then stopped one by one.
        StopCoroutine("loopstartRank8FlashEfefct");
        for(int i = 0 ; i < Rank8StarFlash.Length ; ++i){
            Rank8StarFlash[i].StopFlashEffect();
            Rank8StarFlash[i].StopFadeEffect();
        }
        // Destroy also ends every coroutine on this object, including a running startEvent or
        // enbdEvent.
        Destroy( gameObject);
    }
    
    public void SetFinishEventReceiver( GameObject go, string callMethodName)
    {
        eventReceiver = go;
        callWhenFinished = callMethodName;
    }
    
    public bool IsPlay(){
        return PlayFlag;
    }
    #endregion

    #region 演出開始
    private void RestrictionControll( bool flag){
        if(flag){
            MaskObject.active = true;
            GoeSceneManager.Instance.LockScreenRotation();
        }
        else{
            MaskObject.active = false;
            GoeSceneManager.Instance.UnlockScreenRotation();
        }
    }

    private bool StartPerform(){
        ReSetTweener();
        // Started by string name so inputTouchDownEvent can stop it with
        // StopCoroutine("startEvent").
        StartCoroutine( "startEvent");
        return true;
    }

    private void FinishPerform(){
        PlayFlag = false;
        if(eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) {
            // DontRequireReceiver lets the receiver lack the method without an error; this
            // component is passed as the argument.
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
    }
    #endregion

    #region 演出まとめ
    private IEnumerator startEvent(){
        // An item id missing from the table ends the sequence at once through ErrorProcess.
        if(!SettingStart( ticketItemId)){
            ErrorProcess();
            yield break;
        }

        // The top message plays at 0.5 s, the icon at 1.2 s, the New check at 1.4 s and the stars
        // from 1.7 s. With starPopInterval_s 0.2 and Rank 2 the last star pops at 2.1 s and the
        // rank effect starts at about 2.6 s.
        yield return new WaitForSeconds(0.5f);
        TopMessagePerformStart();
        yield return new WaitForSeconds(0.7f);
        itemIconTweener.Play( true );
        yield return new WaitForSeconds(0.2f);

        // カテゴリの取得
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
        int category = tdata.GetIntFromId(ticketItemId, "category");
        // A stackable item with no inventory entry counts as new, so the New sprite grows in.
        if( GoeGenericFunction.Instance.CheckStackItem(category) )
        {
            // カテゴリがスタックアイテムだった場合
            GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(ticketItemId);
            if( info == null )
            {
                // かつ、未持ちだった場合
                newSpriteTweener.Play(true);
            }
        }

        // From here a touch skips the rest: stars and rank effects not yet started never play.
        EnableTap = true; //演出途中でもタップ可能に
        yield return new WaitForSeconds(0.3f);

        //星演出
        for( byte i = 0; i <= Rank ; ++i){
            // Row Rank of starPopOrder gives the pop sequence; each entry minus 1 indexes
            // starObjects, and i runs from 0 to Rank.
            StarPerformStart( (byte)(starPopOrder[Rank,i]-1));
            yield return new WaitForSeconds(starPopInterval_s);
        }
        
        //ランク効果演出
        yield return new WaitForSeconds(0.3f);

        // Rank also indexes rankSkillAssetPath, so that array needs an entry for every rank that
        // can occur.
        if( rankSkillManager && !string.IsNullOrEmpty( rankSkillAssetPath[Rank] ) ){
              rankSkillManager.ExecParallelAssetSkill( rankSkillAssetPath[Rank] );
        }

        //starRankOver6スキル再生
        starRankOver6SkillEfcPlay(Rank);

        // ランク8以上の場合、★演出エフェクトを再生する
        if (GoeGenericFunction.Instance.CheckItemRankIsOver8( ticketItemId ) )
        {
            // Starts an endless flash loop that only Release or Destroy ends.
            startRank8FlashEfefct();
        }
    }
    #endregion

    #region ランク星演出スキル再生 
    private void starRankOver6SkillEfcPlay(int rank)
    {
        if (rankSkillManager == null)
            return;
                
        //アイテムテーブルに登録されていない場合
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
        // The extra effects use the same test as the New sprite: the item is in the table,
        // stackable and not held yet.
        if (!tdata.ContainsId(ticketItemId))
            return;
        int category = tdata.GetIntFromId(ticketItemId, "category");
        
        //カテゴリがスタックアイテムでは無い場合
        if (!GoeGenericFunction.Instance.CheckStackItem(category))
            return;
        
        // 未所持アイテムの場合
        bool flag = false;
        
        GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(ticketItemId);
        if( info == null )
        {
            flag = true;
        }
        
        if (!flag)
            return;

        bool isRankSE = false;

        // Ranks other than these three return with no effect and no mask change; rank 7 and 8 play
        // a background and an object effect, rank 6 only a background.
        switch ((GoeNewItemGet.RankInfo)rank) {
            case GoeNewItemGet.RankInfo.Rank06:
                Rank6OverEfcPlay(Rank6SkillAssetPathBG);
                isRankSE = true;
                break;
            case GoeNewItemGet.RankInfo.Rank07:
                Rank6OverEfcPlay(Rank7SkillAssetPathBG);
                Rank6OverEfcPlay(Rank7SkillAssetPathObj);
                isRankSE = true;
                break;
            case GoeNewItemGet.RankInfo.Rank08:
                Rank6OverEfcPlay(Rank8SkillAssetPathBG);
                Rank6OverEfcPlay(Rank8SkillAssetPathObj);
                isRankSE = true;
                break;
            default:
                return;
        }

        if(isRankSE){
            if(MaskObjectTween != null){
                // The mask tween plays backward now and forward again after
                // Rank6OverEfcMaskFadeReturnTime seconds (1.5 by default) through Invoke.
                MaskObjectTween.Play(false);
            }
            Invoke( "starRankOver6SkillEfcPlayEnd"
                  , Rank6OverEfcMaskFadeReturnTime );
        }
    }

    private void starRankOver6SkillEfcPlayEnd()
    {
        // If the object was deactivated before the delay ran out, the mask tween is left alone.
        if( !gameObject.active )
        {
            return;
        }

        if(MaskObjectTween != null){
            MaskObjectTween.Play(true);
        }
    }

    private void Rank6OverEfcPlay(string skill_path)
    {
        if(rankSkillManager == null)
            return;

        if (string.IsNullOrEmpty(skill_path))
            return;
        
        // 縦1Pのとき、Zポジションが４で表示される。
        // SceneManagerの方でスクリーンの向きを変更しているのでスクリーンの向きに従うようにする。
        float zPos = Rank6OverEfcPosZH;
        // In vertical layout the effect sits at Rank6OverEfcPosZV (-5 by default) instead of
        // Rank6OverEfcPosZH (-6.8).
        if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL )
        {
            zPos = Rank6OverEfcPosZV;
        }
        
        
        Vector3 pos = Vector3.zero;
        pos.z = zPos;
        Quaternion rot = Quaternion.identity;
        //OverEfcPos
        rankSkillManager.ExecParallelAssetSkill(pos,rot,0,0,skill_path,0,
                                                NorvaLix.AttributeType.None,NorvaLix.PartsType.Body,
                                                false,0,0,10000,0,false);
    }
    #endregion

    #region 星8演出
    private void startRank8FlashEfefct()
    {
         StartCoroutine( "loopstartRank8FlashEfefct");
    }

    private IEnumerator loopstartRank8FlashEfefct()
    {
        // Each cycle starts every star's flash and fade 0.05 s apart, waits 2 s, then stops them
        // all; with 8 stars a cycle lasts about 2.4 s.
        while(true)
        {
            yield return StartCoroutine( startRank8FlashEfefctFunction() );
            yield return new WaitForSeconds(2.0f);

            for( int i=0; i < Rank8StarFlash.Length; i++ )
            {
                Rank8StarFlash[i].StopFlashEffect();
                Rank8StarFlash[i].StopFadeEffect();
            }
        }
    }

    private IEnumerator startRank8FlashEfefctFunction()
    {
        for( int i=0; i < Rank8StarFlash.Length; i++ )
        {
            Rank8StarFlash[i].StartFlashEffect();
            Rank8StarFlash[i].StartFadeEffect();
            yield return new WaitForSeconds(0.05f);
        }
    }
    #endregion

    #region 終わり演出
    private IEnumerator enbdEvent(){
        // The end move plays forward while the mask tween plays backward; the receiver is told
        // after 0.9 s with a mask tween and 0.6 s without.
        endMoveTweener.Play( true );

        if(MaskObjectTween != null){
            MaskObjectTween.Play(false);
            yield return new WaitForSeconds(0.3f);
        }

        yield return new WaitForSeconds(0.6f);
        FinishPerform();
        // Without auto delete the object stays masked and rotation-locked until the caller calls
        // Release.
        if(AutoDeleteFlag){
            Release();
        }
    }
    #endregion

    #region 演出開始に伴う設定
    private bool SettingStart( int itemId){
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
        if( !tdata.ContainsId( itemId ))
        {
            GoeLogManager.Instance.LogError("ItemDataError");
            return false;          
        }

        int iconId = 0;
        // Optional columns fall back: icon 0, an empty name, and Rank keeps its current value when
        // "rank" is absent.
        if( tdata.ContainsKey("icon") )
        {
            iconId = tdata.GetIntFromId( itemId , "icon");
        }

        // 名前の取得
        string itemName = string.Empty;
        if( tdata.ContainsKey("text") )
        {
            int textId = tdata.GetIntFromId( itemId, "text");
            itemName = GoeDataTableManager.Instance.GetText( textId );
        }

        // レアリティの取得
        if( tdata.ContainsKey("rank") )
        {
            Rank = tdata.GetIntFromId( itemId, "rank");
        }

        // 枚数の取得
        string itemClearance = string.Empty;
        int category = tdata.GetIntFromId(itemId, "category");
        // A count is shown only for these three ticket categories and only above 1: clearance 3
        // shows "×3", clearance 1 shows nothing.
        if(category == (int)ItemCategory.ContinueTicket      //カイロ
        || category == (int)ItemCategory.FriendTicket      //ガチャチケ
        || category == (int)ItemCategory.PremiumTicket)//GGチケ
        {
            if( tdata.ContainsKey("clearance") )
            {
                int clearance = tdata.GetIntFromId( itemId, "clearance");
                if( clearance > 1 )
                {
                    itemClearance = "×" + tdata.GetIntFromId( itemId, "clearance");
                }
            }
        }

        SettingTopMessage();
        SettingItemIcon( iconId, itemName, itemClearance );
        SettingStar( Rank );
        return true;
    }
    private void SettingTopMessage(){
        messageItemSprite.enabled = true;
        messageGetOfItemSprite.enabled = true;
    }
    private void SettingItemIcon(int iconId, string itemName, string itemClearance){
        itemIconPostTransform.localPosition = Vector3.zero;
        itemNameLabel.text = itemName;
        itemClearanceLabel.text = itemClearance;
        GoeIconManager2.Instance.ApplyIcon(itemIconSprite, iconId);
        GoeGenericFunction.Instance.UpdateDressSubParamIcon( ticketItemId, SubIcon, 1.8f );
    }
    private void SettingStar(int rank){      //星の左端を決める  
        // Left end of the row so the Rank plus one stars centre on 0. C# integer division
        // truncates, so starDistance 40 and rank 2 give -40, 0, 40, while starDistance 25 and rank
        // 1 give -12 and 13.
        int firstPos = (starDistance * rank ) / -2;

        GoeGenericFunction.Instance.UpdateRankStarSpriteIconBig( rank, StarSprite );

        for( byte i = 0; i < starObjects.Length ; ++i){
            GameObject obj = starObjects[i];
            if( i <= rank){
                EnableStar(obj,firstPos);
                firstPos += starDistance;
            }else{
                DisableStar(obj);
            }
        }
    }
    private void EnableStar(GameObject starObject, int xPosition){
        // Only x changes; y and z keep the star's placed values.
        starObject.transform.localPosition = new Vector3(  xPosition
                                                        ,starObject.transform.localPosition.y
                                                        ,starObject.transform.localPosition.z);
        starObject.active = true;
    }
    private void DisableStar(GameObject starObject){
        starObject.active = false;
    }
    #endregion
    
    #region 各演出
    private void TopMessagePerformStart(){
        messageItemTweener.Play( true );
        messageGetOfItemTweener.Play( true );
        StarSkill( messageItemTweener.gameObject, labelSkillAssetPath);
    }

    private void StarPerformStart( byte index ){
        // Each star must carry a UITweener, which ObjectNullCheck enforces before the sequence
        // starts.
        UITweener starTween = starObjects[ index ].GetComponent<UITweener>();
        starTween.Play( true );
        StarSkill( starObjects[index], starSkillAssetPath);
    }
    #endregion

    #region 演出開始時のTweener位置調整
    private void ReSetTweener(){
        // endMoveTweener and the two message tweeners must be TweenPosition, and the icon, New and
        // star tweeners TweenScale, because the helpers cast to those types.
        ReSetTweenerPosition( endMoveTweener );
        ReSetTweenerPosition( messageItemTweener );
        ReSetTweenerPosition( messageGetOfItemTweener );
        ReSetTweenerScale( itemIconTweener );
        ReSetTweenerScale( newSpriteTweener );

        for( byte i = 0; i < starObjects.Length ; ++i){
            var tweener = starObjects[i].GetComponent<UITweener>();
            ReSetTweenerScale( tweener );
        }
    }

    private void ReSetTweenerPosition( UITweener tweener){
        TweenPosition tween = (TweenPosition)tweener;
        // Snapping to from before Reset makes a replay through DebugReStart start from the same
        // pose as the first run.
        tween.transform.localPosition = tween.from;
        tweener.Reset();
    }

    private void ReSetTweenerScale( UITweener tweener){
        TweenScale tween = (TweenScale)tweener;
        tween.transform.localScale = tween.from;
        tweener.Reset();
    }
    #endregion
    
    #region 演出スキル再生
    private void StarSkill( GameObject go, string skillName){
        BriterenSkillManager2 skill = go.GetComponent<BriterenSkillManager2>();
        // Objects without a skill manager, or an empty skill name, get no effect.
        if( skill && !string.IsNullOrEmpty( skillName ) ){
            skill.ExecParallelAssetSkill( skillName );                                      //演出スキル再生
        }
    }
    #endregion

    #region 演出までスキップする
    private void inputTouchDownEvent( Vector2 pos ){
        // One-shot: the flag drops first so later touches do nothing; the touch position is
        // ignored.
        if(EnableTap){
            EnableTap = false;      
            StopCoroutine("startEvent");
            StartCoroutine("enbdEvent");
            GoeSoundManager2.Instance.PlayAssetSe(soundEndAssetPath ,soundEndVolume, 1f);
        }
    }
    #endregion

    #region エラーチェック
    private bool ErrorCheck(){
        if(!ObjectNullCheck() ){
            Debug.LogError("Object None");
            return false;
        }
        return true;
    }

    private bool ObjectNullCheck(){
        // MaskObjectTween and rankSkillManager are not required here because the code checks them
        // for null where they are used.
        if( messageItemTweener == null        ||  messageGetOfItemTweener == null  ||
            itemIconTweener == null           ||  endMoveTweener == null           ||
            newSpriteTweener == null          ||
            messageItemSprite == null         ||  messageGetOfItemSprite == null   ||
            MaskObject == null                ||  itemIconSprite == null           ||
            itemNameLabel == null             ||  itemClearanceLabel == null       ){
            return false;
        }
        for( byte i = 0; i < starObjects.Length ; ++i){
            if(starObjects[i]==null ){
                return false;
            }
            UITweener tweener = starObjects[i].GetComponent<UITweener>();
            if(tweener == null){
                Debug.LogError("starObject["+ i +"]not UITweener");
                return false;
            }
        }
        return true;
    }

    private void ErrorProcess(){
        // Failure still notifies the receiver before the object is destroyed, so a caller waiting
        // for the callback gets it.
        FinishPerform();
        Release();
    }
    #endregion

    #region DebugUse
    public void DebugReStart(){
        // Replays with the current ticketItemId and the inspector's auto delete flag.
        Init( debugPlayAutoDelete );
    }

    public void TestCallBackCheck()
    {
        Debug.Log("TestCallBackCheck");
    }
    #endregion
}
