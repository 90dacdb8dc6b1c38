/*
 * Builds and drives the screen where a player swaps the weapon of one NPC class, showing owned
 * items as a grid of icons inside a draggable, clipped area. UpdateNPCEquipChange is the entry
 * point: it picks the layout from the screen aspect and fills two item lists from the inventory.
 * It then sets the arrows and starting list and starts the coroutine that lays the icons out.
 * NowIndex chooses which list is shown, and GUIType picks the landscape or portrait entry of every
 * per-layout array. Tapping an icon checks limits and opens a confirm dialog; TapEquipButton or
 * RemoveClick then writes the new weapon id, or 0, to the NPC record and to Parent. Coroutines are
 * started by string name so that StopCoroutine by the same name can cancel them.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Works on fields that are not declared in this class, such as GUIType, NowIndex, the two item
/// lists, Range and Parent, so they are reached through the base class.
/// </summary>
public class GoeNPCEquipChange : BriterenNPCEquipChangeMove
{
    /// <summary>
    /// 初期化
    /// </summary>
	void Awake()
	{
        // Setup runs in Awake, so the equipped-item icon, the optional plate and the range
        // callback exist once the object is instantiated, before the first Update.
        Init();
	}
	
    /// <summary>
    /// スクリーン向きの変更
    /// </summary>
    public void ChangeScreenRotation()
    {
        // GUIType is 0 for landscape and 1 for the vertical aspect, and it is used as the index
        // into PanelClipRange, IconStartPos, ListXnum and ZokuseiPos. It must be set before
        // UpdateObjectPos and the icon coroutine read those arrays.
        GUIType = 0;
        if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ){
            GUIType = 1; 
        }

        // 表示の初期化
        UpdateObjectPos();

        // 横スクロールしたアイテム一覧の中身を再配置
        if ( Parent.GetSceneType() == BriterenNPCUpgradeEquipScene.SCENE_TYPE.EQUIP ){
            // The grid is only rebuilt in the EQUIP scene type, because icon positions depend on
            // GUIType. The coroutine is started by name so that ClearItemIcon can stop it.
            StartCoroutine("ReCreateItemList");
        }

        // 矢印を復帰
        Arrow[0].SetActive( true );
        // Both arrows are switched on here, and UpdateArrow below then decides the final
        // visibility from NotTransItem and NowIndex.
        Arrow[1].SetActive( true );

        // 横幅調整
        BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver );

        // 矢印表示の更新
        UpdateArrow();
    }

    /// <summary>
    /// 基準になるクリップ範囲の変更
    /// </summary>
    void UpdateObjectPos()
    {
        // 範囲の変更
        ListParentPanel.clipRange = PanelClipRange[GUIType];

        // 指定すべき範囲の変更
        Range.rangePos  = new Vector2( PanelClipRange[GUIType].x, PanelClipRange[GUIType].y );
        // The clip range vector holds position in x,y and size in z,w. Range gets the same
        // rectangle so that its drag limits match the visible window for the current layout.
        Range.rangeSize = new Vector2( PanelClipRange[GUIType].z, PanelClipRange[GUIType].w );
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Init()
    {
        // 装備アイテムのアイコンを作成する
        EquipItemIcon = GoeIconPoolManager.Instance.CreateItemIcon( 10000, false, false, 0, -1, -1, false, this.EquipItemIconBase.transform );
        // The equipped-item icon is created once and kept for the object's lifetime.
        // UpdateNowEquipItemStatus later re-initialises it through this cached script instead of
        // creating a new one.
        EquipItemIconScr = EquipItemIcon.GetComponent<GoeItemIcon>();

        // 位置を戻す
        EquipItemIcon.transform.localPosition = Vector3.zero;
        EquipItemIcon.transform.localScale = Vector3.one;

        // The plate is only instantiated when this check passes and tutorials are not being
        // forced. Otherwise ZokuseiPlate stays null, and CreateItemIconList then skips the plate
        // and does not shift icons down.
        if ( GoeGenericFunction.Instance.CheckOpenRank6() &&
             !GoeDynamicStatusManager.Instance.ForcingDrawTutorials ){
            // 属性の描画プレハブを作成する
            openRank6 = true;
            ZokuseiPlate = UnityEngine.Object.Instantiate(ZokuseiPlatePrefab);
            // The plate is parented under Range, the same parent as the item icons, so it moves
            // with the list when it is dragged.
            ZokuseiPlate.transform.parent = this.Range.transform;
            ZokuseiPlate.transform.localScale = Vector3.one;
            ZokuseiPlateScr = ZokuseiPlate.GetComponent<GoeZokuseiPlate>();
        }
        
        // 範囲コールバック関数の登録
        CallBack.RangeCallBack rcb = new CallBack.RangeCallBack( RangeCallBack );
        // Range reports through RangeCallBack, which stops the smooth move in Update whenever a
        // type other than NONE arrives.
        Range.cb = rcb;

        // 範囲制限を一度止める
        Range.StopCheckRange = true;

        // 外したアイコンのクリック判定処理
        RemoveIconScr.SetIconDown(gameObject, "SceneTap");
        // The remove icon routes its press to SceneTap and its click to RemoveClick by method name
        // on this GameObject, so renaming those methods breaks the link silently.
        RemoveIconScr.SetIconClick(gameObject, "RemoveClick");
    } 
    
    /// <summary>
    /// 武器一覧のスクロール表示更新
    /// </summary>
    /// <param name='Class'>
    /// 表示対象クラス 
    /// </param>
    public void UpdateNPCEquipChange( GoeNPCSortClass Class )
    {
        // This layout check repeats the one in ChangeScreenRotation, so the right rectangle and
        // positions are used even if no rotation event has run yet.
        GUIType = 0;
        if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ){
            GUIType = 1;
        }

        // 選択クラス
        SelectClass = Class;

        // 武器情報
        WeaponScr = GoeUserStatusManager.Instance.GetNPCWeaponInfo( Class.JobID );

        // 初期表示インデックスの設定
        NowIndex = 0;

        // 表示の初期化
        UpdateObjectPos();

        // 変更後の装備情報の更新
        UpdateNowEquipItemStatus( false );

        // スクロールに表示するアイテム一覧を作成
        CreateItemList();

        // 存在しないなら押せないよフラグをたてる
        if ( TransItemDataList.Count <= 0 ){
            // NotTransItem is true when the second list (items whose category is Category + 800)
            // is empty. UpdateArrow reads it to hide both arrows.
            NotTransItem = true;
        }
        else {
            NotTransItem = false;
        }

        // The starting list is only chosen when a second list exists. Otherwise NowIndex stays at
        // the 0 set above, and the first list is shown.
        if ( !NotTransItem ){
            // スタートで表示するリストを適切なものにする
            CheckStartListPos();
        }

        // 矢印チェック
        UpdateArrow();

        // キャラチップの描画状態を更新
        SetCharaIconDrawState();

        // アイコンの作成
        StartCoroutine( "CreateItemIconList" );
    }

    /// <summary>
    /// スクロールに表示するアイテム一覧を作成
    /// </summary>
    public void CreateItemList()
    {
        // 一度リストをクリアする
        ItemDataList.Clear();
        // Both lists are cleared first so that repeated calls do not pile up entries. Every early
        // return below therefore leaves them empty, or holding only special items.
        TransItemDataList.Clear();

        // ユーザのインベントリーのデータディクショナリの取得
        Dictionary<int, GoeInventoryInfo> InventoryDict = GoeUserStatusManager.Instance.InventoryInfoDict;

        GoeTableData AllowItemTable = GoeDataTableManager.Instance.GetTableData( "mst_npc_equip_allow_item_categories" );
        // A Category of 0 means the row has no usable value. In that case the item_category_id_2
        // column is tried, and only if the table has that column at all.
        int Category = AllowItemTable.GetIntFromId( SelectClass.JobID, "item_category_id" );
        if ( 0 == Category ){
            // 武器属性が見つからなかったら
            // item_category_id_2 を見る
            int Category_2 = 0;
            if( AllowItemTable.ContainsKey( "item_category_id_2" ) ){
                Category_2 = AllowItemTable.GetIntFromId( SelectClass.JobID, "item_category_id_2" );
            }

            // アリだったら
            if ( 0 != Category_2 ){
                // 取得
                Category = Category_2;
            }
            else{
                // With neither column set, both lists stay empty. The caller then sees
                // NotTransItem as true, and the icon coroutine exits after placing only the remove
                // icon.
                return;
            }
        }

        // 特殊な武器かどうかチェック
        if ( CheckSpecialNPCWeapon( SelectClass.JobID ) ){
            // When the table lists item ids for this job, those items alone fill the list. The
            // category scan below is skipped completely, even if nothing was owned.
            return;
        }

        // 職業属性の変化チェック
        Category = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID( Category );

        // インベントリーのデータへアクセス .
        GoeTableData ItemTableData = GoeDataTableManager.Instance.GetTableData( "itemdatas" );

        // すべての所持アイテムデータをチェック
        foreach( GoeInventoryInfo info in InventoryDict.Values ){

            // インベントリーから要求アイテムのIDのものを取得する
            if ( !ItemTableData.ContainsId( info.itemId ) ){
                // Inventory entries missing from itemdatas are skipped, because every later lookup
                // reads columns from that table.
                continue;
            }

            // インベントリーから要求アイテムのデータの属性を見る
            int DTcategory = ItemTableData.GetIntFromId( info.itemId, "category" );

            // 取得条件の属性と、要求アイテムの属性が違う場合は
            if ( !GoeGenericFunction.Instance.CategoryCheck( DTcategory ) ){
                // Items whose category fails CategoryCheck are dropped before the match below.
                continue;
            }

            // An exact category match goes to the first list, but only if the level limit passes.
            // A category equal to Category + 800 goes to the second list with no level check. For
            // example, with Category 5, an item of category 5 lands in ItemDataList and one of
            // category 805 lands in TransItemDataList.
            if ( Category != DTcategory ){

                // 移行も含めている場合はその武器を
                if ( DTcategory == Category + 800 ){
                    // 作成
                    SetTransItemData( info, info.itemId );
                }
            }else{
                // レベル制限を満たしているかチェック
                if ( !CheckLevelLimit( info.itemId ) ){

                    // 存在しない場合はデータの作成を行わない
                    continue;
                }

                // アイテムデータの取得
                SetItemData( info, info.itemId );
            }
        }
    }

    /// <summary>
    /// 特殊な武器かどうかチェック
    /// </summary>
    /// <returns></returns>
    bool CheckSpecialNPCWeapon( Hashtable ht )
    {
        // Reads one table row passed as a Hashtable. A null row returns false at once.
        bool result = false;

        // リストそのものが無かったらなにもしない
        if ( ht == null ){
            return result;
        }

        // 特殊な武器だった場合は （5，6桁）
        int special = (int)ht[ "item_category_id" ];
        // A nonzero item_category_id is used directly as an item id, and it is added only when it
        // is owned and present in itemdatas. The result is true whenever the value is nonzero,
        // whether or not anything was added.
        if ( special != 0 ){
            GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo( special );
            if ( info != null ){
                if ( GoeDataTableManager.Instance.ContainsId( "itemdatas", special ) ){
                    SetItemData( info, special );
                }
            }
            result = true;
        }

        return result;
    }

    /// <summary>
    /// 特殊な武器かどうかチェック
    /// </summary>
    /// <returns></returns>
    bool CheckSpecialNPCWeapon( int job )
    {
        // Scans every row of the allow table for the given job and reports whether any row carried
        // category values large enough to be treated as item ids.
        bool result = false;

        // 特殊武器テーブルをチェック
        GoeTableData tab = GoeDataTableManager.Instance.GetTableData( "mst_npc_equip_allow_item_categories" );
        if ( tab != null ){
            // Each row is checked, so several matching rows can each add their items. SetItemData
            // adds again for every hit, and an id that appears twice is listed twice.
            for ( int i = 0; i < tab.GetDataCount(); i ++ ){
                // NPCID が 一致するかどうか
                int npc = tab.GetIntFromIndex( i, "npc_id" );
                int cid1 = tab.GetIntFromIndex( i, "item_category_id" );

                // 防具の場合
                int cid2 = 0;
                if ( tab.ContainsKey( "item_category_id_2" ) ){
                    cid2 = tab.GetIntFromIndex( i, "item_category_id_2" );
                }

                // 武器がそもそも五桁一致していない場合は特殊武器でないと判断し、チェックしない
                if ( ( cid1 >= 10000 ) || ( cid2 >= 10000 ) ){
                    // 職業とキャラ職業が一致しているかどうか
                    if ( npc == job ){
                        // 該当する職業が見つかったら その武器と防具をその場に追加する
                        if ( cid1 >= 10000 ){
                            // インベントリーから要求アイテムのIDのものを取得する
                            GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo( cid1 );
                            if ( info != null ){
                                if ( GoeDataTableManager.Instance.ContainsId( "itemdatas", cid1 ) ){
                                    // 特殊武器の追加
                                    SetItemData( info, cid1 );
                                }
                            }
                            // The result is set whether or not the item was owned, so the caller
                            // stops its normal scan even when this adds nothing.
                            result = true;
                        }
                        if ( cid2 >= 10000 ){
                            // インベントリーから要求アイテムのIDのものを取得する
                            GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo( cid2 );
                            if ( info != null ){
                                if ( GoeDataTableManager.Instance.ContainsId( "itemdatas", cid2 ) ){
                                    // 特殊武器の追加
                                    SetItemData( info, cid2 );
                                }
                            }
                            result = true;
                        }
                    }
                }
            }
        }

        return result;
    }
    /// <summary>
    /// 「装備武器の一覧のアイテムデータ」に登録
    /// </summary>
    /// <param name='info'>
    /// アイテムデータ.
    /// </param>
    /// <param name='itemId'>
    /// アイテムのID.
    /// </param>
    void SetItemData( GoeInventoryInfo info, int itemId )
    {
        // Shares its body with SetTransItemData, and only the destination list differs. Changing
        // the fields copied in one without the other makes the two lists hold different data.
        GoeTableData ItemTableData = GoeDataTableManager.Instance.GetTableData( "itemdatas" );

        // Inventory values are copied from info, while table columns are read with the itemId
        // argument. Callers pass the same id that info was looked up by, so the two agree.
        GoeItemClass c = new GoeItemClass();

        // アイテムID
        c.itemId = info.itemId;

        // アイテムLv
        c.itemLevel = info.itemLevel;

        // アイテム個数
        c.itemNum = info.itemNum;

        // 所持経験値
        c.itemExp = info.itemExp;

        // 修理回数
        c.itemMaster = info.itemMaster;

        // 経験値(最大)
        c.itemMaxExp = ItemTableData.GetIntFromId( itemId, "expball_lv" + info.itemLevel );

        // 表示順
        c.SortID = ItemTableData.GetIntFromId( itemId, "sort" );

        // 属性
        c.Category = ItemTableData.GetIntFromId( itemId, "category" );

        // 上限値
        c.Rank = ItemTableData.GetIntFromId( itemId, "rank" );

        // 初期の武器も入れる専用の配列に入れる
        ItemDataList.Add( c );
    }

    /// <summary>
    /// 「装備武器の一覧のアイテムデータ」に登録
    /// </summary>
    /// <param name='info'>
    /// アイテムデータ.
    /// </param>
    /// <param name='itemId'>
    /// アイテムのID.
    /// </param>
    void SetTransItemData( GoeInventoryInfo info, int itemId )
    {
        GoeTableData ItemTableData = GoeDataTableManager.Instance.GetTableData( "itemdatas" );

        GoeItemClass c = new GoeItemClass();

        // アイテムID
        c.itemId = info.itemId;

        // アイテムLv
        c.itemLevel = info.itemLevel;

        // アイテム個数
        c.itemNum = info.itemNum;

        // 所持経験値
        c.itemExp = info.itemExp;

        // 修理回数
        c.itemMaster = info.itemMaster;

        // 経験値(最大)
        c.itemMaxExp = ItemTableData.GetIntFromId( itemId, "expball_lv" + info.itemLevel );

        // 表示順
        c.SortID = ItemTableData.GetIntFromId( itemId, "sort" );

        // 属性
        c.Category = ItemTableData.GetIntFromId( itemId, "category" );

        // 上限値
        c.Rank = ItemTableData.GetIntFromId( itemId, "rank" );

        // 初期の武器は入れない配列に入れる
        TransItemDataList.Add( c );
    }

    /// <summary>
    /// レベル制限をチェックします。
    /// </summary>
    /// <returns><c>true</c>if レベル制限を見ます, <c>false</c> otherwise.</returns>
    /// <param name="itemId">アイテムI.</param>
    bool CheckLevelLimit( int itemId ){
        // チェックチェック
        int level = this.SelectClass.LV;
        // Tests against the currently selected class's level, so SelectClass must be set before
        // CreateItemList or the icon coroutine call this.
        return GoeGenericFunction.Instance.CheckLevelLimit( itemId, level );
    }

    /// <summary>
    /// 挟み込み制限をチェックします。
    /// </summary>
    /// <returns><c>true</c>if 挟み込み制限を見ます, <c>false</c> otherwise.</returns>
    /// <param name="itemId">アイテムI.</param>
    bool CheckDoubleLimit( int itemId ){
        // チェックチェック
        int job = this.SelectClass.JobID;
        // Tests with the selected class's job id rather than the item's category.
        return GoeGenericFunction.Instance.CheckDoubleLimit( itemId, job );
    }

    /// <summary>
    /// 矢印チェック
    /// </summary>
    public void UpdateArrow()
    {
        // Three states are possible. With no second list both arrows are hidden. On list 0 only
        // Arrow[1] shows, and on list 1 only Arrow[0] shows.
        if ( NotTransItem ){
            // どちらもないのであれば有効にしない
            Arrow[0].SetActive( false );
            Arrow[1].SetActive( false );
        }
        else if( NowIndex == 0 ){
            // 引き継ぎ前
            Arrow[0].SetActive( false );
            Arrow[1].SetActive( true );
        }
        else {
            // 引き継ぎ後
            Arrow[0].SetActive( true );
            Arrow[1].SetActive( false );
        }
    }

    /// <summary>
    /// スタートで表示するリストを適切なものにする
    /// </summary>
    void CheckStartListPos()
    {
        if ( NotTransItem ){
            // 引き継ぎしかできないので、引き継ぎ後の方を優先する
            SetIndex( 0, 1 );
            return;
        }
        // 現在のクラスが引き継ぎ前のクラスかどうか
        int job = GoeDataTableManager.Instance.GetIntFromLabel( "mst_npc_equip_allow_item_categories", SelectClass.JobID, "npc_id" );
        // The npc_id of this job's row is compared with MaxOriginalNPCID. For example, with a
        // maximum of 50, an npc_id of 30 picks index 0 and an npc_id of 70 picks index 1, both out
        // of 2.
        if ( job <= GoeDynamicStatusManager.Instance.MaxOriginalNPCID ){
            // 引き継ぎ前
            SetIndex( 0, 2 );
        }
        else{
            // 引き継ぎ後
            SetIndex( 1, 2 );
        }
    }

    /// <summary>
    /// 各アイテムのアイコンを作成する
    /// </summary>
    IEnumerator CreateItemIconList()
    {
        // 一定フレーム後に処理時間の短縮をはかる
        int icnt = 0;

        // 一番左のアイコンを外したアイコンにする
        int i = 0;
        
        // 属性の描画
        int npcCategory = GoeDataTableManager.Instance.GetIntFromLabel( "mst_npc_equip_allow_item_categories", SelectClass.JobID, "npc_id" );
        // The category shown on the plate and title is derived from the row's npc_id. It is first
        // normalised, then raised by 600 for list 1 and by a further 200 at use. For example, a
        // normalised 7 on list 1 becomes 607, and the plate then receives 807.
        npcCategory = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID( npcCategory );

        // 引き継ぎ後のリストの場合は +600 する
        if ( NowIndex == 1 ){
            npcCategory += 600;
        }

        // 属性プレートの表示
        openRank6 = false;
        if ( ZokuseiPlate != null ){
            // The plate is hidden first so that it stays hidden when the check fails. openRank6 is
            // recomputed here, so without a plate it stays false and CreateIconPosition adds no
            // downward shift.
            ZokuseiPlate.SetActiveRecursively( false );

            if ( GoeGenericFunction.Instance.CheckOpenRank6() ){
                openRank6 = true;

                ZokuseiPlate.SetActiveRecursively( true );
                ZokuseiPlate.transform.localPosition = ZokuseiPos[ GUIType ];

                // 今使われている ツールチップから見た属性を指定する
                if( NowIndex == 1 ){
                    ZokuseiPlateScr.SetZokusei( npcCategory + 200 );
                }else {
                    ZokuseiPlateScr.SetZokusei( npcCategory );
                }
            }
        }

        // 職業名の描画
        if( NowIndex == 1 ){
            // The title text id is CategoryTextID plus the same derived category, so list 1 shows
            // the text 200 further on, matching the plate.
            Parent.BackButtonScr.SetTitleLabel( GoeGenericFunction.CategoryTextID + npcCategory + 200 );
        }else {
            Parent.BackButtonScr.SetTitleLabel( GoeGenericFunction.CategoryTextID + npcCategory );
        }

        // Slot 0 always holds the remove icon, so the item icons start at slot 1.
        RemoveIcon.transform.localPosition = CreateIconPosition( i, openRank6 );

        // リスト
        ArrayList List = null;
        if( NowIndex == 0 ){
            List = this.ItemDataList;
        }else {
            List = this.TransItemDataList;
        }

        // リストにカウントを含める
        int count = List.Count + 1;

        // ソート
        List = SortItemList( List );

        // 範囲制限を一度止めて位置を戻す
        Range.StopCheckRange = true;
        // Range checking is paused while its transform is reset and the limits are rebuilt, and
        // resumed once the new limits are set.
        Range.transform.localPosition = Vector3.zero;

        // Dictionaryをクリアして再作成する
        ItemIconScript.Clear();
        // ItemIconScript maps item id to icon script. When two entries share an id, the later icon
        // overwrites the earlier one.
        ItemIconList.Clear();

        // 四隅の位置を算出しておく
        Vector3[] limit = new Vector3[4];

        // The corners span from slot 0, which is unshifted, to the last slot, which uses the plate
        // shift. This keeps the drag limits covering both the remove icon and the final item.
        limit[ 0 ] = CreateIconPosition( 0, false );
        limit[ 1 ] = CreateIconPosition( count - 1, openRank6 );
        limit[ 2 ] = CreateIconPosition( count - 1, openRank6 );
        limit[ 3 ] = CreateIconPosition( 0, false );

        // 制限位置のクリアとセット
        Range.SetLimitClear();
        // The old limits are cleared before the new corners are set, with 100f passed for both
        // margin arguments.
        Range.SetLimitPos( limit, 100f, 100f );

        // 範囲制限を再設定
        Range.StopCheckRange = false;

        // The remove icon and limits are already placed, so an empty list still leaves a usable
        // screen with only the remove option.
        if ( List.Count <= 0 ){
            // 表示するものがなかったら処理を抜ける
            yield break;
        }

        // The loop runs i from 0 to count - 2. List entry i is placed at slot i + 1, after the
        // remove icon.
        while( i < ( count - 1 ) ){
            GoeItemClass Class = (GoeItemClass)List[ i ];
            // アイコン作成
            GameObject Icon = GoeIconPoolManager.Instance.CreateItemIcon( Class.itemId, false, false, Class.itemLevel, Class.itemNum, 0, false, Range.transform );
            if ( Icon != null ){
                Icon.transform.localScale = Vector3.one;
                Icon.transform.localPosition = CreateIconPosition( i + 1, openRank6 );

                // スクリプトの取得
                GoeItemIcon Scr = Icon.GetComponent<GoeItemIcon>();

                // Z見るアイコンを出さないようにする
                Scr.DisableZIcon();
                
                // タップされた時の処理
                Scr.SetIconDown( gameObject, "SceneTap" );
                Scr.SetIconClick( gameObject, "IconClick" );
                Scr.SetDisableUse( true );

                // The NEW mark shows only for items that are not in the equip history list and
                // have both level and exp at 0.
                if ( !GoeUserStatusManager.Instance.GetEquipItemIDList( Class.itemId ) && Class.itemLevel == 0 && Class.itemExp == 0 ){
                    // NEWマークを表示する
                    Scr.DrawNew();
                }

                // 作成したアイコンのスクリプトを登録する
                ItemIconScript[ Class.itemId ] = Scr;
                ItemIconList.Add( Icon );

                // 渡された武器と同じであれば情報チェック
                if ( Class.itemId == WeaponScr.Weapon ){
                    // 装備アイテムチェックを入れる
                    Scr.CheckIconSet( true );
                }
				
				// レベル制限と挟み込み制限のチェックをする
				if (GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(Class.Category))
				{
		                // Greying only applies to categories that pass
		                // MemberTransmigrationCategoryCheck. The colour is set explicitly in both
		                // branches, so the result never depends on the earlier colour of the icon
		                // object.
		                if (!(CheckLevelLimit(Class.itemId) && CheckDoubleLimit(Class.itemId)))
		                {
		                    // 表示をグレーにする
		                    Scr.SetColor(new Color(0.2f, 0.2f, 0.2f, 1.0f));
		                }
		                else
		                {
		                    // 表示を戻す
		                    Scr.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
		                }
				}
            }

            // Icon creation is split into batches. For example, with CreateIconCount at 10 and 25
            // items, the coroutine waits for end of frame after the 10th and 20th icons.
            icnt ++;
            if ( icnt >= GoeDynamicStatusManager.Instance.CreateIconCount ){
                icnt = 0;
                yield return new WaitForEndOfFrame();
            }

            i ++;
        }
    }

    /// <summary>
    /// アイコンを配置する座標を取得する
    /// </summary>
    /// <returns>座標</returns>
    /// <param name="count">渡すアイコンの番号</param>
    Vector3 CreateIconPosition( int count, bool openRank6 )
    {
        // Vector3 is a struct, so Pos is a copy, and changing it leaves IconStartPos unchanged.
        Vector3 Pos = IconStartPos[GUIType];

        // 1プレートのX軸に何個アイコンを配置するか
        int YPoint = count / ListXnum[GUIType];
        // Slots fill row by row. For example, with ListXnum 4, slot 6 gives row 1 and column 2,
        // adding 2 * IconXOffset to x and 1 * IconYOffset to y.
        int XPoint = count % ListXnum[GUIType];

        // 座標を計算
        Pos.x += XPoint * IconXOffset;
        Pos.y += YPoint * IconYOffset;
        
        if( openRank6 ){
            // When the plate is shown, icons are moved down by 65 to leave room for it.
            Pos.y -= 65f;
        }

        return Pos;
    }

    /// <summary>
    /// ソート
    /// </summary>
    /// <returns>ソート後のリスト</returns>
    ArrayList SortItemList( ArrayList _list )
    {
        // If SortType is neither ascending nor descending, the list is returned in its current
        // order.
        if ( BriterenNPCEquipChangeParamater.SORT_TYPE.ASCENDING == SortType ){
            // 昇順にする
            GoeItemSortAscendingOrderClass sortClass = new GoeItemSortAscendingOrderClass();
            _list.Sort( sortClass );
        }else if( BriterenNPCEquipChangeParamater.SORT_TYPE.DESCENDING == SortType ){
            // 降順にする
            GoeItemSortDescendingOrderClass sortClass = new GoeItemSortDescendingOrderClass();
            _list.Sort( sortClass );
        }

        return _list;
    }

    /// <summary>
    /// アイテム一覧の更新
    /// </summary>
    public IEnumerator ReCreateItemList()
    {
        // アイコン作成を止める
        StopCoroutine( "CreateItemIconList" );

        // 動いていたら止める
        vMove = false;

        // 横幅を広くしたときに範囲外のウィンドウパーツがあると
        // 数フレーム遅れて横幅を戻したはずのウィンドウパーツが領域外に出されたままになり
        // かつ 領域外のUIBoxCollider が 出してもらったウィンドウを囲ったBoxColliderに勝ってしまうことがあったので
        // 現在 配置しているウィンドウパーツをすべて表示しない
        yield return new WaitForEndOfFrame();

        // 表示していた部品を削除する
        ClearItemIcon();

        // アイコン作成開始
        StartCoroutine( "CreateItemIconList" );

    }

    /// <summary>
    /// アイテム一覧を削除する
    /// </summary>
    public void ClearItemIcon()
    {
        // 動いてたら止める
        isMoveList = false;

        // 再作成を止める
        StopCoroutine( "ReCreateItemList" );
        
        // アイコン作成を止める
        StopCoroutine( "CreateItemIconList" );

        // 現在のアイコンを削除する
        foreach ( GameObject obj in ItemIconList ){
            // Icons go back through RecycleItemIcon before the list is emptied. ItemIconScript is
            // not cleared here but is cleared when CreateItemIconList runs again.
            GoeIconPoolManager.Instance.RecycleItemIcon( obj );
        }

        // アイコンリストクリア
        ItemIconList.Clear();
    }    

    /// <summary>
    /// プレハブにアイコンを再利用可能な状態に戻す
    /// </summary>
    public void RecyclingIcon()
    {
        // アイコン作成を止める
        StopCoroutine( "CreateItemIconList" );

        // 武器アイコンを削除
        if( EquipItemIcon != null ){
            // Unlike ClearItemIcon, this also releases the equipped-item icon, so the screen needs
            // Init again before it can show that icon.
            GoeIconPoolManager.Instance.RecycleItemIcon( EquipItemIcon );
        }

        // 現在表示しているアイコン削除
        foreach ( GameObject obj in ItemIconList ){
            // The grid icons are released after the equipped icon, and then the list is emptied.
            GoeIconPoolManager.Instance.RecycleItemIcon( obj );
        }

        // アイコンリストクリア
        ItemIconList.Clear();
    }

    /// <summary>
	/// 変更後（外した後）の装備情報の更新
	/// </summary>
	void UpdateNowEquipItemStatus( bool _notTrans )
    {
        // 職業ID
        int id = this.SelectClass.JobID;
        
        // 特殊職業は既にその武器を持っていたらそれにあった通常の職業の武器を渡すように
        if ( _notTrans && ( id >= 600 ) ){
            // Only RemoveClick passes true. A job id of 600 or more is then lowered by 600, so 612
            // shows the weapon of job 12.
            id -= 600;
        }
		
		// 今のレベルで装備している武器のアイテムIDを取得する
		int itemId = GoeGenericFunction.Instance.GetNPCWeapon (id, this.SelectClass.LV);

		// itemdatas
		GoeTableData itemdatasData = GoeDataTableManager.Instance.GetTableData ("itemdatas");

		// インベントリの取得
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo (itemId);

        // NPCの今装備している武器のステータスを取得しておく
        GoeNPCWeaponClass.NPCWeaponStr nowNPCWearEquip = GoeUserStatusManager.Instance.GetNPCWeaponInfo( SelectClass.JobID );

		// The level stays 0 unless the item is owned and the NPC record holds a nonzero weapon.
		// The max-exp and power columns below are read at this level.
		int itemLev = 0;
        if ( itemInfo != null && nowNPCWearEquip != null ){
            if ( nowNPCWearEquip.Weapon != 0 ){
                // 所持していたら外す前のレベルを取る
                itemLev = itemInfo.itemLevel;
            }
		}

        // デフォルトの武器を装備したかどうか
        EquipDefaultWeapon = false;
        if ( nowNPCWearEquip == null || nowNPCWearEquip.Weapon == 0 ){
            // A missing record, or a weapon of 0, counts as the default weapon. This drives the
            // "0" exp text and the hidden max sprite below.
            EquipDefaultWeapon = true;
        }
	   
		// アイテム名
        if ( itemId != 0 ){
			// 装備の名前
			this.ItmeName.text = GoeDataTableManager.Instance.GetText (itemdatasData.GetIntFromId (itemId, "text"));
		} else {
			// なしなので
			this.ItmeName.text = "-";
		}

		// 現在の経験値
		// 完了していない場合は - まで作成しておく
		if ( !itemdatasData.ContainsId (itemId)) {
			// The exp text is chosen in order. An item not in itemdatas gives "-", then the
			// default weapon gives "0", then an owned item gives its exp, then any other nonzero
			// id gives "0", and everything else gives "-".
			this.NowExp.text = "-";
		} else if ( EquipDefaultWeapon ){
            // 外す前にデフォルト武器を装備していた場合は 0 にする
            this.NowExp.text = "0";
        } else if( itemInfo != null ){
			// 所持していたら
			this.NowExp.text = itemInfo.itemExp.ToString ();
		} else if ( itemId != 0 ){
            // An item that is in the table but not owned shows "0" rather than its stored exp.
            this.NowExp.text = "0";
        }else {
			// なしなので
			this.NowExp.text = "-";
		}
		
		// 経験値(最大)
		if ( itemdatasData.ContainsId (itemId) ) {
			// The max exp is read from the column named after itemLev. For example, level 0 reads
			// expball_lv0.
			int maxExpNum = itemdatasData.GetIntFromId( itemId, "expball_lv" + itemLev.ToString () );
			this.MaxExp.text = maxExpNum.ToString ();
		} else {
			this.MaxExp.text = "-";
		}
		
		// 文字数
		int MaxExpLength = MaxExp.text.Length;
		// MaxExp.text is always either a number or "-" here, so its length is at least 1, and the
		// shift is applied.
		if ( 0 < MaxExpLength ){
			// 右寄せの位置調整の処理
			int alignmentPos = ( MaxExpLength - 1 ) * FontSize;
			Vector3 pos = NowExp.transform.localPosition;
			pos.x = NowExpPos - alignmentPos;
			NowExp.transform.localPosition = pos;
			
			pos = Slash.transform.localPosition;
			pos.x = SlashPos - alignmentPos;
			Slash.transform.localPosition = pos;
		}
		
		// アイコン
		if ( itemId != 0 ) {
			// 変更後の状態をセットする
			EquipItemIconScr.gameObject.active = true;
			// The cached icon is re-initialised in place for the new item at itemLev, rather than
			// a new icon being created.
			EquipItemIconScr.Init( itemId, false, false, itemLev, -1, -1, false );
            EquipItemIconScr.changeComit( false );

            // このアイテムは進化属性では表示できないので見るアイコンを出さないようにする
            EquipItemIconScr.DisableZIcon();

            if ( nowNPCWearEquip == null || nowNPCWearEquip.Weapon == 0 ){
                // The max sprite is hidden when the NPC's record is missing or its weapon is 0,
                // the same condition as EquipDefaultWeapon.
                EquipItemIconScr.DisableMaxSprite();
            }

			// 無い武器の表示しない
			NonWeaponIcon.enabled = false;
		} else {
			// デフォルトの武器として描画できないので、表示しない
			EquipItemIconScr.gameObject.active = false;
			
			// 無い武器を表示
			NonWeaponIcon.enabled = true;
		}
		
		// 威力
		if ( itemId != 0 && itemdatasData.ContainsId (itemId) ) {
			// 威力の値を表示する
			int maxExpNum = itemdatasData.GetIntFromId( itemId, "power_lv" + itemLev.ToString () );
			// The power is read from the power_lv column at itemLev and shown with a leading "+".
			this.ItmeParam.text = "+" + maxExpNum.ToString ();
		} else {
			this.ItmeParam.text = "-";
		}
	}
    
    /// <summary>
    /// キャラチップの描画状態を更新
    /// </summary>
    void SetCharaIconDrawState()
    {
        // 描画状態を通常職業武器変更状態にする
        cIcon.SeticonRenderer( true );
        // Sets the character chip for the selected job. The level is hidden, and the attribute is
        // set to -1.
        cIcon.SetDrawLevel( false );
        cIcon.SetAttribute( -1 );
        cIcon.SetIconJob( SelectClass.JobID, true );
    }

    /// <summary>
    /// ボタンが押された時の処理
	/// </summary>
    public void TapSortButton()
    {
        // ボタンを押したときに呼ばれる

        // 昇順降順を変える
        if ( BriterenNPCEquipChangeParamater.SORT_TYPE.ASCENDING == SortType ){
            // The sort order flips between ascending and descending, and any other value is left
            // unchanged.
            SortType = BriterenNPCEquipChangeParamater.SORT_TYPE.DESCENDING;
        }else if ( BriterenNPCEquipChangeParamater.SORT_TYPE.DESCENDING == SortType ){
            SortType= BriterenNPCEquipChangeParamater.SORT_TYPE.ASCENDING;
        }

        // リロードを求める
        StartCoroutine("ReCreateItemList");
    }

    /// <summary>
    /// 渡されたアイテムから属性判断する
    /// </summary>
    public bool ItemCategoryCheck( int id )
    {
        // データテーブルを参照し、武器かどうか判定
        int Cat = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", id, "category" );
        
        // The category is read from itemdatas and passed to WeaponCategoryCheck. Non-weapon ids
        // give false.
        if ( !GoeGenericFunction.Instance.WeaponCategoryCheck( Cat ) ){
            // 武器ではなかった
            return false;
        }

        return true;
    }

    /// <summary>
    /// 装備するアイテムのあるプレートからボタンが押された時の処理
	/// </summary>
    public void TapEquipButton()
    {
        // ボタンを押したときに呼ばれる
        if ( !ItemCategoryCheck( ClickItemID ) ){
            // Returns without changing anything when the clicked item is not a weapon.
            return;
        }

        // 見たいアイテムの前に張り付けられていたデータを消す
        GoeItemIcon scr = null;
        // The weapon worn before this change is found from the job and level, and its icon loses
        // the tick. The null check covers an id that has no icon script.
        int id = GoeGenericFunction.Instance.GetNPCWeapon( SelectClass.JobID, SelectClass.LV );

        // なしじゃなかったら消す
        if ( id != 0 ){
            scr = (GoeItemIcon)ItemIconScript[ id ];
        }

        if ( scr != null ){
            scr.CheckIconSet( false );
        }

        // ボタンを押されたアイコンのスクリプトを取得する
        scr = (GoeItemIcon)ItemIconScript[ ClickItemID ];

        // アイコンがあれば
        if ( scr != null ){
            // 装備アイテムチェックを入れる
            scr.CheckIconSet( true );

            // NEWマークを消しておく
            scr.EraseNew();
        }
        
        // 装備リストに入れる
        GoeUserStatusManager.Instance.SetEquipItemIDList( ClickItemID );

        // NPCが情報をもつようにする

        // インベントリーに渡した武器のステータスを更新しておく
        // NPCの装備している武器情報の更新( 職業の属性調整 )
        int npcId = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID( SelectClass.JobID );
        // The NPC weapon record is looked up by the normalised job id, and the clicked id is
        // written into it before the display is refreshed.
        GoeNPCWeaponClass.NPCWeaponStr NPCWeapon = GoeUserStatusManager.Instance.GetNPCWeaponInfo( npcId );
        NPCWeapon.Weapon = ClickItemID;

        // 現在の装備状態を更新
        UpdateNowEquipItemStatus( false );

        // ここまで変更した武器情報を NPCの変更後武器情報に登録をしなければならない
        Parent.SetChangeNPCWeapon( SelectClass.JobID, ClickItemID );
        // ClickItemID is reset to -1 after the choice is committed, so a later equip press starts
        // from no selection.
        ClickItemID = -1;

        // モードによって処理を変える
        Parent.TapTopBackButton();
		Parent.TapTopBackButton();
    }

    /// <summary>
    /// 武器のプレートをタップされたときの処理
    /// </summary>
    public void IconClick(GameObject gameobj)
    {
        // TapCheck gates the click. When it fails, ClickItemID is left unchanged.
        if (!TapCheck())
        {
            return;
        }

        // タップされてたアイコン
        if (gameobj != null)
        {
            GoeItemIcon icon = gameobj.GetComponent<GoeItemIcon>();

            // 現在選択しているアイテムIDを保存しておく
            ClickItemID = icon.iconId;
			
			// 属性取得
			int cat = GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", icon.iconId, "category" );
			// The two limits are checked only for categories that pass
			// MemberTransmigrationCategoryCheck. The double limit is tested first, so when both
			// fail, dialog text 20000092 is shown rather than 20000091.
			if ( GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck( cat ) ) {
				if ( !CheckDoubleLimit( icon.iconId ) ) {
			        // 固定テキスト
			        CallBack.CallBack back = CloseDialog;
					GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, back, 20000092, null );
			        return;
				}
				if ( !CheckLevelLimit( icon.iconId ) ) {
			        // 固定テキスト
			        CallBack.CallBack back = CloseDialog;
					GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK, back, 20000091, null );
			        return;
				}
			}

            // 選んだ武器のステータス確認ダイアログを出す
            DrawItemConfirmationDialog();
        }

    }
	
    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    void CloseDialog( NorvaLix.CallBackType Type )
    {
        // ダイアログを削除
        GoePopUpManager.Instance.RemoveDialog();
    }
	
    /// <summary>
    /// 外すボタン押された時
    /// </summary>
    public void RemoveClick()
    {
        // この処理が押されたときにする
        float Diff = Vector3.Distance(this.TapListPos, this.Offset.transform.localPosition);
        // A press counts as a tap only if Offset has moved less than ClickCheckVal from
        // TapListPos. A larger move means the list was dragged, so nothing is removed.
        if (Mathf.Abs(Diff) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
        {
            // タップ位置から動いていたら武器を外さない
            return;
        }
		
		// 音を出す
		GoeSoundManager2.Instance.PlayAssetSe( "P_SE01_003", 1f, 1f );

        // 見たいアイテムの前に張り付けられていたデータを消す
        GoeItemIcon scr = null;
        // The old weapon's icon loses its tick. An old id of 0 means no weapon, so no icon is
        // looked up.
        int oldId = GoeGenericFunction.Instance.GetNPCWeapon( SelectClass.JobID, SelectClass.LV );

        // 装備なしじゃなかったら消す
        if ( oldId != 0 ){
            scr = (GoeItemIcon)ItemIconScript[ oldId ];
        }

        if ( scr != null ){
            scr.CheckIconSet( false );
        }

        // NPCが情報をもつようにする

        // インベントリーに渡した武器のステータスを更新しておく
        // NPCの装備している武器情報の更新( 職業の属性調整 )
        int npcId = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID( SelectClass.JobID );
        GoeNPCWeaponClass.NPCWeaponStr NPCWeapon = GoeUserStatusManager.Instance.GetNPCWeaponInfo( npcId );
        // Writing 0 marks the NPC as having no weapon. The refresh is then passed true, which
        // lowers job ids of 600 or more.
        NPCWeapon.Weapon = 0;

        // 現在の装備状態を更新
        UpdateNowEquipItemStatus( true );

        // ここまで変更した武器情報を NPCの変更後武器情報に登録をしなければならない
        Parent.SetChangeNPCWeapon( SelectClass.JobID, 0 );
        ClickItemID = -1;

        // モードによって処理を変える
        Parent.TapTopBackButton();
    }

    /// <summary>
    /// 武器のステータス確認ダイアログを出す
    /// </summary>
    void DrawItemConfirmationDialog()
    {
        // この処理が押されたときにする
        float Diff = Vector3.Distance(this.TapListPos, this.Offset.transform.localPosition);
        // This repeats the drag check used in RemoveClick, so a drag that ends on an icon does not
        // open the dialog.
        if ( Mathf.Abs(Diff) >= GoeDynamicStatusManager.Instance.ClickCheckVal )
        {
            // タップ位置から動いていたらダイアログを出さない
            return;
        }

		// 音を出す
		GoeSoundManager2.Instance.PlayAssetSe( "P_SE01_003", 1f, 1f );
		
        // 選んだ武器情報を見れるようにウィンドウを出す
        UpdateSecondMask( true );
        // The dialog is given ClickItemID, which IconClick stored before this call.
        ItemConfirmationDialog.SetSelectItem( ClickItemID );
    }

    /// <summary>
    /// マスクのアルファ変更用関数を呼び出す
    /// </summary>
    public void UpdateSecondMask( bool _state )
    {
        Parent.WaitBackEffectFunctionFromOther( 0.31f );
        // Passes 0.31f to Parent before changing the mask state.
        Parent.UpdateMask( _state );
    }

    /// <summary>
    /// リストの作成後にクリック範囲を作成する
    /// </summary>
    /// <param name='type'>
    /// 範囲指定挙動ウィンドウプレハブの型
    /// </param>
    public void RangeCallBack( GoeRangeSpecification.TYPE type )
    {
        // 範囲のコールバック処理が来たら
        if ( GoeRangeSpecification.TYPE.NONE == type ){
        }else {
            // Any type other than NONE stops the smooth move, so that Update does not keep moving
            // Offset while Range is acting.
            vMove = false;
        }
    }

    /// <summary>
    /// Returns the class set by the last call to UpdateNPCEquipChange.
    /// </summary>
    public GoeNPCSortClass GetSelectClass()
    {
        return SelectClass;
    }

	/// <summary>
	/// Moves Offset toward MovePos while vMove is set.
	/// </summary>
	void Update()
	{
        // 動いていいのであれば進む
        if ( vMove ){
            // The move is abandoned when Offset is missing or Range.reMove is set.
            if( Offset != null && !Range.reMove ){
                // 場所を移動させる
                Offset.transform.localPosition = Vector3.SmoothDamp( Offset.transform.localPosition, MovePos, ref velocity, 0.1f );
                // SmoothDamp uses a smooth time of 0.1 and keeps velocity across frames. The move
                // ends once Offset is within 0.001 of MovePos.
                if ( Vector3.Distance( Offset.transform.localPosition, MovePos ) <= 0.001f ){
                    // 移動を終了する
                    vMove = false;
                }
            }else {
                vMove = false;
            }
        }
	}
}
