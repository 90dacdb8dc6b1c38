/*
 * Builds the help banner list from the "helpdata" table, using an atlas loaded from an asset
 * bundle. Rows are sorted by sort, placed under Offset and given to GoeHelpMenu scripts. Enable
 * and Disable toggle the panel, move Root off screen at x -5000, switch the hit colliders and
 * update each menu. A rotation destroys the rows and rebuilds them after a fixed update, laid out
 * for the new aspect; StartCerateHelpList builds the list and then hides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeHelpList : MonoBehaviour
{
    public class GoeHelpMenuInfo
    {
        public int Id;
        public int sortId;
        public int text_id;
        public string pictName;
        public string url;
    }
    public GameObject HelpMenuPrefab;
    public GameObject Offset;
    public GameObject Root;
    public BoxCollider[] HitBolck;
    public UIPanel HelpListPanel;
    public UIDraggablePanel DraggablePanel;
    public UIGrid Grid;
    public GoeStageSelectManager sManager;
    
    
    /// <summary>
    /// HelpMenuList holds every instantiated row, while HelpMenuScrList holds only rows that have a
    /// sprite, so the two can differ in length.
    /// </summary>
    private ArrayList HelpMenuList = new ArrayList();
    private ArrayList HelpMenuScrList = new ArrayList();
    
    /// <summary>
    /// A row's y is StartYPos + YDiff × index, for example index 2 gives 125 − 440 = −315.
    /// </summary>
    private int  StartYPos = 125;
    private int  YDiff     = -220;
    private int  ZPos      = -40;
    
    
    // 0：横　1：縦
    private int GUIType = 0  ;
    
    private int[] ListNum   = new int[] { 4, 7}; // 1行の表示数（縦＝４、横＝７）
    
    // Use this for initialization
    void Awake() 
    {   
        
        HelpMenuList.Clear();
        HelpMenuScrList.Clear();
        GUIType = 0;
        if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
            GUIType = 1;
        }
    }
       
    public void EnabledHelpList()
    {
        // The object is activated first so the menus below can be enabled.
        gameObject.SetActiveRecursively( true );
        HelpListPanel.enabled = true;
        Root.transform.localPosition = Vector3.zero;
        for (int i = 0; i < HelpMenuScrList.Count; ++i)
        {
            GoeHelpMenu hmenu = (GoeHelpMenu)HelpMenuScrList[i];
            if (hmenu != null)
            {
                hmenu.EnabledEvenstStageList();
            }
        }
        
        for( int i = 0; i < HitBolck.Length; ++i ) {
            HitBolck[i].enabled = true;
        }
    }
    
    public void DisabledHelpList()
    {
        HelpListPanel.enabled = false;
        // Besides disabling the panel, Root is moved far off to the side.
        Root.transform.localPosition = new Vector3(-5000,0.0f, 0.0f);
        for (int i = 0; i < HelpMenuScrList.Count; ++i)
        {
            GoeHelpMenu hmenu = (GoeHelpMenu)HelpMenuScrList[i];
            if (hmenu != null)
            {
                hmenu.DisabledEvenstStageList();
            }
        }
        
        for( int i = 0; i < HitBolck.Length; ++i ) {
            HitBolck[i].enabled = false;
        }
        
        // Deactivated last, after the menus and colliders are switched off.
        gameObject.SetActiveRecursively( false );
    }
    
    public void ChangeScreenRotation() {
        
        GUIType = 0;
        if ( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
            GUIType = 1;
        }
        
        for (int i = 0; i < HelpMenuList.Count; ++i)
        {
            if (HelpMenuList[i] != null)
            {
                // DestroyObject is deferred to the end of the frame; the lists are cleared right
                // away.
                DestroyObject((GameObject)HelpMenuList[i]);
            }
        }
        HelpMenuList.Clear();
        HelpMenuScrList.Clear();
        StartCoroutine( WaitCreateList() );
    }
    
    
    private IEnumerator WaitCreateList() 
    {
        // The one fixed-update wait lets the destroyed rows go before new ones are made.
        Offset.transform.localPosition = Vector3.zero;
        yield return new WaitForFixedUpdate();
        StartCoroutine("CreateHelpList");
    }
    
    private IEnumerator CreateHelpList()
    {
        // Each missing piece (patch manager, atlas prefab, atlas component, table) ends the build
        // with no rows.
        if (BriterenPatchManager.Instance == null)
        {
            yield break;
        }
        
        // アトラスを作成
        string assetPath = "P_HelpListAtlas";
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, assetPath, false));
        GameObject AtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, assetPath) as GameObject;
        if (AtlasPrefab == null)
        {
            yield break;
        }
        UIAtlas Atlas = AtlasPrefab.GetComponent<UIAtlas>();
        if (Atlas == null)
        {
            yield break;
        }
        
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("helpdata"); 
        if(tdata == null)
        {
            GoeLogManager.Instance.Log("攻略情報テーブルが参照できません");
            yield break;
        }
        
        List<GoeHelpMenuInfo> ListInfo = new List<GoeHelpMenuInfo>();
        ListInfo.Clear();
        for(int tindex = 0; tindex < tdata.GetDataCount(); ++tindex)
        {
            GoeHelpMenuInfo Info = new GoeHelpMenuInfo();
            if (Info == null)continue;
       
            // These checks are table-wide, so one missing column yields no rows at all. text_id is
            // read without a check.
            if(!tdata.ContainsKey("id") || !tdata.ContainsKey("sort") || !tdata.ContainsKey("pict_name") || !tdata.ContainsKey("open_url")  ) {
                continue;
            }

            Info.Id                    = tdata.GetIntFromIndex(tindex, "id");
            Info.sortId             = tdata.GetIntFromIndex(tindex, "sort");
            Info.text_id         = tdata.GetIntFromIndex(tindex, "text_id");
            Info.pictName             = tdata.GetStringFromIndex(tindex, "pict_name");
            Info.url = tdata.GetStringFromIndex(tindex, "open_url");
            
            ListInfo.Add(Info);
        }
        
        // Ascending by sort.
        ListInfo.Sort((c1, c2) => c1.sortId - c2.sortId);
        int count = 0;
        foreach (GoeHelpMenuInfo listInfo in ListInfo)
        {
            // ヘルプメニュー
            GameObject HelpMenu = Instantiate(HelpMenuPrefab);                
            HelpMenu.transform.parent = Offset.transform;
            // count grows only for rows with a sprite, so a row without one shares its position
            // with the next row.
            HelpMenu.transform.localPosition = CreateBasePos( count );
            HelpMenu.transform.localScale = Vector3.one;
            HelpMenuList.Add(HelpMenu);

            GoeHelpMenu HelpMenuScr = HelpMenu.GetComponent<GoeHelpMenu>();
        
            UISprite sprite = HelpMenuScr.sprite;
            if (sprite == null)
            {
                Debug.LogError("CreateBanner Not Sprite");
            }
            else
            {
                sprite.atlas = Atlas;
                sprite.spriteName = listInfo.pictName;

                HelpMenuScr.OpenURL = listInfo.url;

                HelpMenuScr.SetMenu(listInfo.text_id, listInfo.Id, sManager);
                HelpMenuScr.DragPanelContents.draggablePanel = DraggablePanel;
                
                HelpMenuScrList.Add(HelpMenuScr);
                count++;
            }
        }
        
        // クリップ都市の設定の変更
        if ( GUIType == 0 ) {
            // The vertical layout gets a taller clip area, 690 against 500.
            HelpListPanel.clipRange = new Vector4(0.0f, 0.0f, 600.0f, 500.0f);
        }
        else 
        {
            HelpListPanel.clipRange = new Vector4(0.0f, 0.0f, 600.0f, 690.0f);
        }
        
        
        // 整列開始
        Grid.Reposition();
    }
    
    // 画面回転用の描画位置を設定
    private Vector3 CreateBasePos( int cnt )
    {
        // Vertical rows sit 75 higher, for example index 0 at 200 instead of 125.
        Vector3 pos = new Vector3(0,StartYPos + (YDiff * cnt),ZPos);
        if ( GUIType == 0 ) {
            pos.y = StartYPos + (YDiff * cnt);
        }
        else {
            pos.y = StartYPos + (YDiff * cnt) + 75;
        }
    
        return pos;
    }
    
    public void StartCerateHelpList()
    {
        // Clears the lists without destroying earlier rows.
        HelpMenuList.Clear();
        HelpMenuScrList.Clear();
        StartCoroutine( WaitCreateHelpList() );
    }
    
    private IEnumerator WaitCreateHelpList()
    {
        // Waits for the build to finish, then starts hidden.
        yield return StartCoroutine("CreateHelpList");
        DisabledHelpList();
    }
}
