/*
 * Shows a scrollable list of character help entries once character movie data has been fetched
 * over the network. Show starts the request, and only a successful callback runs Show2, which
 * builds the list, enables the second UI camera, hooks the back key and fades in. Tapping an entry
 * opens one skill preview at a time; while it is open, back input and further previews are
 * ignored. Update watches the screen aspect and reopens any open preview with the matching prefab.
 * Leaving fades to black, then Hide recycles the rows and unhooks input before the scene is
 * removed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoeCharacterHelp : BriterenSceneBase
{
    public GameObject CharacterHelpItemPrefab;
    public UIDraggablePanel DraggablePanel;
    public UIGrid Grid;
    public Transform GridTransform;
    public GameObject[] SkillPreViewPrefab;
    public GoeBackButton BackButtonScr;
    private GoeHelpMenu HelpMenu;
    /// <summary>
    /// Index into SkillPreViewPrefab: 0 while the screen is horizontal, 1 while vertical. Update
    /// keeps it in step with the aspect.
    /// </summary>
    private int GUIType = 0;
    private Transform SelfTransform;
    
    /// <summary>
    /// One list row built from a CharacterMovieList entry. Rows are ordered by sortId, and haveFlg
    /// records whether InventoryInfoDict holds ItemId.
    /// </summary>
    public struct CharacterData
    {
        public int  ItemId;
        public bool haveFlg;
        public int  btnTextId;
        public int  sortId;
    };
    
    // 表示されるリストの値
    private List< CharacterData > CharacterDataList;
    /// <summary>
    /// Pooled row objects now on screen. ClearList hands them back to the pool manager.
    /// </summary>
    private List<GameObject> CharaHelpItemList = new List<GameObject>();
    /// <summary>
    /// Non-null while a preview is open. The preview sets it back to null in its own StopPreView,
    /// and it blocks back input and a second preview until then.
    /// </summary>
    public GoeCharacterSkillPreView CurrentSkillPreView = null;
    /// <summary>
    /// Job and BtnTextId keep the last preview's arguments so ReStartSkillPreView can reopen the
    /// same preview.
    /// </summary>
    private int Job;
    private int BtnTextId;
    
    
    public bool DrawCharacterHelp = false;
    /// <summary>
    /// Only ever set to true in this class, so once ChangeScene starts, back taps and new previews
    /// stay ignored.
    /// </summary>
    private bool isMoveScene = false;
    
    
    /// <summary>
    /// Shared with the preview. An item tap resets it to false, and the preview's trans button
    /// toggles it.
    /// </summary>
    public bool JobTransState = false;
    
    // Use this for initialization
    void Awake()
    {
        BackButtonScr.SetTitleLabel( 739000000 );
        SelfTransform = transform;
        JobTransState = false;
    }
    
    /// <summary>
    /// Only starts the network fetch; the list appears later through FinCharacterMovie.
    /// </summary>
    public override void SceneInit()
    {
        Show();
    }
    
    public override void SceneRelease()
    { 
        GoeSceneManager.Instance.FinSceneRelease();
    }
    
    public override void ChangeScreenRotation( GoeSceneManager.SCREEN_ACPECT screenAspect )
    {
    }

    /// <summary>
    /// Waits one fixed update after DrawAddScene so the scene switch settles before the fade-in
    /// begins.
    /// </summary>
    public IEnumerator StartDrawScene()
    {
        DrawAddScene();
        //Scene切り替え待ち
        yield return new WaitForFixedUpdate();
        // フェードイン開始
        GoeFadeSingleton.Instance.FadeIn( GoeDynamicStatusManager.Instance.FadeTime );
    }
    

    public void TapBackButton()
    {
        // Three guards: the list must be shown, no preview may be open, and no exit may be
        // running. A double tap therefore starts only one ChangeScene.
        if ( !DrawCharacterHelp )
        {
            return;
        }
        
        if( CurrentSkillPreView != null ) {
            return;
        }
        
        if( isMoveScene ) {
            return;
        }
        
        StartCoroutine( ChangeScene() );
    }
    
    private IEnumerator ChangeScene()
    {
        // Set before the first yield so input that arrives during the blackout is already refused.
        isMoveScene = true;
        
        // シーン切り替え
        yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut( GoeDynamicStatusManager.Instance.FadeTime ) );
        // Hide and RemoveScene run only after the blackout finishes, so the teardown is never
        // seen.
        Hide();
        GoeSceneManager.Instance.RemoveScene();
    }
    
    
    void Update()
    {   
        // ゲーム起動時の縦横反映
        if( (GUIType == 0) && GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ) {
            GUIType = 1;
            ReStartSkillPreView();
        }
        else if( (GUIType == 1) && GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
            GUIType = 0;
            ReStartSkillPreView();
        }
    }
    
    
    public bool GetDrawCharacterHelp()
    {
        return DrawCharacterHelp;
    }
    
    public void SetDrawCharacterHelp()
    {
        DrawCharacterHelp =  true;
    }

    
    
    // シーン表示
    public void Show()
    {   
        DrawCharacterHelp = true;
        startCharacterMovie();
    }
    
    
    
    // 移動終了コールバック
    private void Show2() {
    
        // Reached only from FinCharacterMovie on s_OK. It resets x and y to zero and keeps z.
        SelfTransform.localPosition = new Vector3( 0.0f, 0.0f, SelfTransform.localPosition.z );
        StartCoroutine( CreateCharacterList() );
        
        GoeSceneManager.Instance.UICamera2.active = true;
        // 「戻るキー入力」
        BriterenInputManager.inputBackButtonEvent += TapBackKey;
        StartCoroutine( StartDrawScene() );
    }
    
    
    // 「戻るキー入力」
    private void TapBackKey()
    {
        // Uses the same guards as TapBackButton and also plays the back sound effect.
        if ( !DrawCharacterHelp )
        {
            return;
        }
    
        if( CurrentSkillPreView != null ) {
            return;
        }
        
        if( isMoveScene ) {
            return;
        }
        
        GoeSoundManager2.Instance.PlayAssetSe( "P_SE01_006", 1.0f, 1.0f );
        
        StartCoroutine( ChangeScene() );
    }
    
    
    // シーン非表示
    public void Hide()
    {   
        DrawCharacterHelp = false;
        // Unhooked before ClearList so the back key cannot act on a list that is being torn down.
        BriterenInputManager.inputBackButtonEvent -= TapBackKey;
        ClearList();
        GoeSceneManager.Instance.UICamera2.active = false;
    }
    
    // characterリストのアイテムを作成する
    private IEnumerator CreateCharacterList()
    {
        // characterリストのデータを作成する
        CreateCharacterListData();

        // Rebuilt from scratch on every call; the pooled objects were already returned in
        // ClearList.
        CharaHelpItemList.Clear();
        
        for (int i = 0; i < CharacterDataList.Count; i++){
            
            // キャラクターデータ
            CharacterData character = CharacterDataList[i];
            
            GameObject charaHelpItem = GoeCharacterHelpItemPoolManager.Instance.CreateHelpItem();
             
            // If the pool returns null, that row is skipped and the remaining rows still appear.
            if (charaHelpItem == null) {
                continue;
            }
            CharaHelpItemList.Add(charaHelpItem);
            
            GoeCharacterHelpItem item = charaHelpItem.GetComponent<GoeCharacterHelpItem>();
            
            // 設定
            item.SetCharacter( character.ItemId, this, character.btnTextId );
            // Grid登録用
            Transform tran = charaHelpItem.transform;
            // Parented under the grid with zero position and unit scale so Grid.Reposition alone
            // decides the layout.
            tran.parent = GridTransform;
            tran.localPosition = Vector3.zero;
            tran.localScale = Vector3.one;
            item.DragPanelContents.draggablePanel = DraggablePanel;
            
            UIPanel panel = charaHelpItem.GetComponent<UIPanel>();
            
            // Any UIPanel on the pooled row is destroyed so the row is not drawn as a separate
            // panel inside the draggable one.
            if ( panel != null ) {
                UnityEngine.Object.Destroy(panel);
            }
            
            // Marks the entry as seen under the key slot + "CharacterHelp" + id, for example
            // "2CharacterHelp222". SetCharacter has already read this key in the same pass, so the
            // NEW sprite reflects the state before this visit.
            PlayerPrefs.SetInt(GoeUserStatusManager.Instance.SelectSlot.ToString() + "CharacterHelp" + character.ItemId.ToString(), 1);
        }
        
        // 整列開始
        Grid.Reposition();
        // The grid is switched off across one end of frame and then on again, so its children are
        // re-enabled after Reposition has run.
        Grid.gameObject.SetActive( false );
        yield return new WaitForEndOfFrame();
        Grid.gameObject.SetActive( true );
    }
    
    
    /// <summary>
    /// characterリストのデータを作成
    /// </summary>
    private void CreateCharacterListData()
    {
        // A new list is made on every call. When the source is null or empty, an error is logged
        // and the list stays empty, so no rows are built.
        CharacterDataList = new List<CharacterData>();
        ArrayList jdata = GoeDynamicStatusManager.Instance.CharacterMovieList;
        if(jdata == null || jdata.Count <= 0)
        {
            GoeLogManager.Instance.LogError("ItemDataError");
            return;
        }
        
        
        for(int i = 0; i < jdata.Count; i++)
        {
            Hashtable h = (Hashtable)jdata[i];
            if(h == null)continue;
            
            // A missing enable_flg counts as enabled; only a stored 0 skips the entry.
            if (h.ContainsKey("enable_flg") && ((int)h["enable_flg"]==0)) continue;
            
        
            // Every enabled entry must hold id, btn_text_id and sort_id as boxed ints. Unboxing a
            // missing key's null throws.
            int itemId   = (int)h["id"]; 
            int btnTextId = (int)h["btn_text_id"];
            int sortId = (int)h["sort_id"];
            CharacterData data = new CharacterData();
            data.ItemId = itemId;
            data.haveFlg = GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey(itemId);
            data.btnTextId = btnTextId;
            data.sortId = sortId;
            
            CharacterDataList.Add(data);

        }   
        
        if(1 < CharacterDataList.Count)
        {
            // Sorts ascending by sortId, for example 3,1,2 becomes 1,2,3. List.Sort is not stable,
            // so rows with equal sortIds may swap.
            CharacterDataList.Sort( (data1, data2) => data1.sortId-data2.sortId );
        }
    }
    
    // CharacterDataのクリア
    private void ClearList()
    {
        for (int i = 0; i < CharaHelpItemList.Count; i++) {
            GoeCharacterHelpItemPoolManager.Instance.RecycleHelpItem(CharaHelpItemList[i]);
        }
       
       // Null-checked because Hide can run before any data was built.
       if (CharacterDataList != null) {
            CharacterDataList.Clear();
            CharacterDataList = null;
       }
    }
    
    // 概要プレビュー実装
    public void ShowSkillPreview(int job, int btnTextId)
    {
        // Refuses while a preview exists or the scene is leaving, so at most one preview object
        // lives under this transform.
        if( CurrentSkillPreView != null ) {
            return;
        }
        
        if( isMoveScene ) {
            return;
        }
        
        // Saved so that a rotation can rebuild the same preview.
        Job = job;
        BtnTextId = btnTextId;
        
        // The prefab is chosen by the current GUIType, so the preview matches the screen aspect.
        GameObject obj = Instantiate( SkillPreViewPrefab[GUIType] );
        obj.transform.parent = SelfTransform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3( 0, 0, -2000 );
        CurrentSkillPreView = obj.GetComponent<GoeCharacterSkillPreView>();

        // SetSkill must run before StartPreView because SetSkill may shift the job id that the
        // preview starts with.
        CurrentSkillPreView.SetSkill(Job, this, btnTextId);
        CurrentSkillPreView.StartPreView();
    }
    
    private void ReStartSkillPreView()
    {
        // StopPreView destroys the old preview. The field is cleared before ShowSkillPreview
        // because that method refuses while it is non-null.
        if( CurrentSkillPreView != null ) {
            CurrentSkillPreView.StopPreView();
            CurrentSkillPreView = null;
            ShowSkillPreview(Job, BtnTextId);
        }
    }
    
    //------------------------------------------------------------------------
    /// <summary>キャラクタームービー情報を取得する</summary>
    private void startCharacterMovie()
    {
        // FinCharacterMovie continues only on s_OK. Any other code leaves DrawCharacterHelp true
        // with no list and no back-key hook.
        CallBack.NetWorkCallBack callback = new CallBack.NetWorkCallBack(FinCharacterMovie);
        GalreBexVariable.Instance.GetCharacterMoive(callback);
    }
    private void FinCharacterMovie(GalreBex.ErrorCode eCode)
    {
        if(eCode == GalreBex.ErrorCode.s_OK)
        {

            Show2();
        }
    }
}
