/*
 * One row of the character help list. SetCharacter fills the icon, a two-line name and
 * description, a per-item label scale and a NEW marker read from PlayerPrefs. A tap passes the
 * item id and button text id to the owning GoeCharacterHelp to open a skill preview.
 */
using UnityEngine;

public class GoeCharacterHelpItem : MonoBehaviour 
{

    public UISprite IconSpr;
    public UISprite NewSpr;
    public UILabel  NameLabel;
    private GoeCharacterHelp CharacterHelp = null;
    private int    ItemId;
    
    private int btnTextId;
    
    public BoxCollider bCollider;
    public UIDragPanelContents DragPanelContents;
    
    // キャラクター情報設定
    public void SetCharacter(int itemId, GoeCharacterHelp characterHelp, int btnTextId )
    {
        // Stored before the table check, so a tap still opens a preview even when the table has no
        // row for the item.
        this.ItemId    = itemId;
        this.CharacterHelp = characterHelp;
        this.btnTextId = btnTextId;

        // テーブルデータ取得
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
        
        // An unknown id returns early and leaves the icon, label, scale and NEW sprite as they
        // were.
        if (!tdata.ContainsId(itemId))
        {   
            GoeLogManager.Instance.LogError("ItemDataError");
            return;
        }
        int icon    = 0;
        // The icon stays 0 when the table has no icon column.
        if (tdata.ContainsKey("icon") ) icon    = tdata.GetIntFromId(itemId, "icon");
    
        string name    = GoeDataTableManager.Instance.GetText(itemId);
        
        string text = string.Empty;
        
        if (tdata.ContainsKey("text")) {
            int textId = tdata.GetIntFromId(itemId, "text");
            text = GoeDataTableManager.Instance.GetText(textId);
        }
        
        GoeIconManager2.Instance.ApplyIcon(IconSpr, icon);
        NameLabel.text = name + "\n" + text;
        
        // スキル名ごとのフォルト文章位置修正
        if( itemId == 222 || itemId == 257 ) {
            NameLabel.transform.localScale = new Vector3(15.0f, 20f, 20f);
        }
        else if( itemId == 223 ) {
            NameLabel.transform.localScale = new Vector3(16.0f, 20f, 20f);
        }
        else if( itemId == 224 ) {
            NameLabel.transform.localScale = new Vector3(16.0f, 20f, 20f);
        }
        else if( itemId == 225 || itemId == 266 ) {
            NameLabel.transform.localScale = new Vector3(14.0f, 20f, 25f);
        }
        else if( itemId == 226 || itemId == 228 || itemId == 256 ) {
            NameLabel.transform.localScale = new Vector3(12.0f, 20f, 25f);
        }
        else if( itemId == 227 || itemId == 267 ) {
            NameLabel.transform.localScale = new Vector3(17.0f, 20f, 25f);
        }
        else if( itemId == 230 || itemId == 255 ) {
            NameLabel.transform.localScale = new Vector3(14.0f, 20f, 25f);
        }
        else if( itemId == 258  ) {
            NameLabel.transform.localScale = new Vector3(13.0f, 20f, 25f);
        }
        else if( itemId == 238 || itemId == 268 ) {
            NameLabel.transform.localScale = new Vector3(19.0f, 20f, 25f);
        }
        else {
            NameLabel.transform.localScale = new Vector3(20.0f, 20f, 20f);
        }
        
        
        // NEW shows when the key is absent (default 0) or holds 0. CreateCharacterList writes 1
        // under the same key after this call.
        NewSpr.enabled = (PlayerPrefs.GetInt(GoeUserStatusManager.Instance.SelectSlot.ToString() + "CharacterHelp" + ItemId.ToString(), 0) == 0)? true: false;
    }
    
    
    // ItemTapイベント
    private void OnClick() 
    {
        // 通常モード
        CharacterHelp.JobTransState = false;
        // JobTransState is reset before opening, so every tap starts from the non-trans preview.
        CharacterHelp.ShowSkillPreview(ItemId, btnTextId);
        // NEW is hidden even if ShowSkillPreview refused the tap.
        if( NewSpr.enabled ) {
            NewSpr.enabled = false;
        }
    }
    
    /// <summary>
    /// レイヤー設定
    /// </summary>
    /// <param name="_layer"></param>
    public void SetLayer(int _layer)
    {
        // Sets only these four objects, not their children.
        gameObject.layer        = _layer;
        IconSpr.gameObject.layer = _layer;
        NewSpr.gameObject.layer = _layer;
        NameLabel.gameObject.layer = _layer;
    }
    
    
}
